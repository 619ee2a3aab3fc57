/*
 * Plain data containers with public fields and no methods, so nothing here runs logic or needs a
 * call order. PlayerInfo wraps one BasePlayerInfo together with an OtherGuildInfo and two flags.
 * BasePlayerInfo nests a LevelUpVO, a DeckItemVO, an S_PlyaerInfoFix and an array of UnlockDataVO.
 * Each UnlockDataVO holds UnlockCondition entries, which in turn point to UnlockConditionExtra.
 */
using UnityEngine;
using System.Collections.Generic;


public class BasePlayerInfo
{
    /// <summary>
    /// Written as products of 60: 3 * 60 gives 180 here, and 1 * 60 gives 60 for recoverBPSpeed
    /// below.
    /// </summary>
    public int recoverAPSpeed = 3 * 60;
    public int recoverBPSpeed = 1 * 60;
    public int worldId = 1;

    public string uid;
    public string UDID;
    public string name;
    public int createTime;
    public int clan;
    public int exp;
    public int lastExp;
    public int nextExp;
    public int level;
    public int gold;
    public int gems;
    public int curAP;
    public int maxAP;
    public int curBP;
    public int maxBP;
    public int maxCard;
    public int curCard;
    public int curFriend;
    public int maxFriend;
    public int friendPoint;
    public int points;
    public int fte;
    public int rank;
    public string deckRank;
    public int deckATK;
    public int deckHP;
    public int star;
    public int hero;
    public int heroImg;
    /// <summary>
    /// Starts at -1 rather than the int default of 0, so a new instance holds a value below zero
    /// until assigned.
    /// </summary>
    public int newMail = -1;
    public int recoverAP;
    public int recoverBP;
    public int totalCost;
    public int pvewin;
    public int pvpwin;
    public int pvplose;
    public bool arenaLocked = false;
    public int lifeTimeSpent;

    public string lastPurchase;
    public string lastLogin;
    public string countryCode;
    public int longestStreak;
    public int uniqueCards;

    public bool eventCenter = true;

    public int maxSquad;

    public string dateJoined;

    public LevelUpVO levelup;

    public string facebookId;
    public string gamecenterId;

    /// <summary>
    /// These dictionaries and the reference fields below stay null until assigned, so readers must
    /// check for null first.
    /// </summary>
    public Dictionary<string, int> achievments;
    public Dictionary<string, int> leaderboard;

    public DeckItemVO leaderCard;

    public S_PlyaerInfoFix fixData;

    public UnlockDataVO[] unlockData;

    // dragon regal data.
    public int pvp;
    public int wood;
    public int stone;

    public int kingdom;
    public int castlesNumber;
    public int guildStatus;
    public bool firstEventCenterPop;
    public int eventCenterVersion;
};

/// <summary>
/// Pairs an unlock flag and ID with its conditions, each holding a count and a type/subtype extra.
/// </summary>
public class UnlockDataVO
{
    public bool unlock;
    public int unlockID;
    public UnlockCondition[] conditions;
};

public class UnlockCondition
{
    public int count;
    public UnlockConditionExtra extra;
};

public class UnlockConditionExtra
{
    public int type;
    public int subtype;
};

public class LevelUpVO
{
    public int maxCardChange;
    public int pointsChange;
    public int APChange;
    public int BPChange;
    public LevelUpExtraVO rewards;
};

public class LevelUpExtraVO
{
    public LevelUpRewardItemVO[] extra;
};

public class LevelUpRewardItemVO
{
    public int type;
    public int subtype;
    public int count;	
};





public class PlayerInfo
{
    public BasePlayerInfo info;
    public OtherGuildInfo guild;

    public bool isOtherPlayer;
    /// <summary>
    /// Starts true, while isOtherPlayer keeps the bool default of false.
    /// </summary>
    public bool useSpecialBack = true;
};

public class OtherGuildInfo
{
    public string guildName;
    public int crestStyleId;
    public int crestBaseColor;
    public int crestPrimaryColor;
    public int crestEmblem;
};

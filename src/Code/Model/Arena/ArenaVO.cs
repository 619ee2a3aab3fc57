using System.Collections.Generic;

// Reply of "getBigArena": one big arena and its small arenas.
public class BigArenaVO
{
	public int bigArenaId;
	public List<SmallArenaVO> children = new List<SmallArenaVO>();

	public void FixData()
	{
		foreach (SmallArenaVO c in children)
		{
			c.bigArena = bigArenaId;
		}
	}
}

// One small arena: entry data in the lobby, the player's standing inside it.
public class SmallArenaVO
{
	public int bigArena;
	public int childId;
	public string name;
	public int playerCount;
	public int downCount;
	public int arenaStatus;
	public int startDownCount;
	public GDS_Cost[] cost;
	public ArenaRewardsVO rewards;
	public ArenaReqVO[] limit = new ArenaReqVO[0];
	public int points;
	public int rank;
	public int win;
	public int fail;
	public int streak;
	public int streakBonus;
	public int chainEnd;
	public int canRefresh;
	public int refreshTime;
	public int timestamp;
	public int refreshGems;

	public bool isForbidden()
	{
		foreach (ArenaReqVO req in limit)
		{
			if (req.locked) return true;
		}
		return false;
	}
}

public class ArenaRewardsVO
{
	public ArenaRewardVO[] rank;
	public ArenaRewardVO[] might;
}

public class ArenaRewardVO
{
	public ArenaRewardContentVO[] content;
}

public class ArenaRewardContentVO
{
	public DeckItemVO extra;
}

// An entry requirement; locked when the player's arena party does not meet it.
public class ArenaReqVO
{
	public string type;
	public int min;
	public int max;
	public List<string> parameters;
	public bool locked;
}

// Reply of "enterSmallArena" / "refreshSmallArena".
public class FightingRoomVO
{
	public SmallArenaVO smallArena;
	public List<ArenaRivalItemVO> rivals = new List<ArenaRivalItemVO>();

	public void FixData()
	{
		if (rivals == null) rivals = new List<ArenaRivalItemVO>();
	}
}

public class ArenaRivalItemVO
{
	public string uid;
	public string name;
	public int level;
	public int points;
	public string leader;
	public string dsName;
	public GDS_Cost[] cost;
}

public class ArenaRivalItemList
{
	public List<ArenaRivalItemVO> list = new List<ArenaRivalItemVO>();
}

// Reply of "getArenaRankList"; mergeSelfData adds the player at the end unless he is in the list.
public class ArenaRankingListVO
{
	public List<ArenaRankItemVO> list = new List<ArenaRankItemVO>();
	public ArenaRankItemVO self;

	public void mergeSelfData()
	{
		if (self != null && !list.Exists(item => item.uid == self.uid)) list.Add(self);
	}
}

public class ArenaRankItemVO
{
	public string uid;
}

// Lobby list rows (class store "DataStoreArenaEntances").
public class ArenaEntranceDataList
{
	public List<ArenaEntranceData> list = new List<ArenaEntranceData>();
}

public class ArenaEntranceData
{
	public string arenaName;
	public string playerCount;
	public string downCount;
	public int smallArenaID;
	public bool showMask;
}

public class ItemTemplateValue
{
	public static class ItemType
	{
		public const int ITEM = PropertyUtil.TypeItem;
		public const int RES = PropertyUtil.TypeRes;
		public const int ITEM_TICKET = PropertyUtil.arenaTicketID;
	}

	public static class ResType
	{
		public const int GEM = PropertyUtil.SubTypeGems;
		public const int SOUL = PropertyUtil.SubTypeGold;
		public const int HEART = PropertyUtil.streakOneDayItemID;
	}
}

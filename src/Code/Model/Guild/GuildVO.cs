/*
 * These are plain data shapes filled from guild replies, plus a settings type.
 * OptionsSetting.Clone copies the same five fields that IsEqual compares, so a copy taken before
 * editing can later tell whether anything changed. Arrays start empty, so a reply without them
 * still gives a length of 0.
 */
using System.Collections.Generic;

// Guild replies (getGuild, getMembers, lookupGuild, disband, undisband) and the settings the guild screens edit.
public class PlayerGuildInfo
{
	public enum GuildStatus
	{
		GUILD_CLEAN = 1
	}
}

public class GuildVO
{
	public int status;
	public int needLevel;
	public int needGold;
	public GuildInfo guildInfo;
}

public class GuildInfo
{
	public int id;
	public string name;
	public string leader;
	public int rank;
	public int mights;
	public int members;
	public int maxMember;
	public int giftLevel;
	public string announcement;
	public int memberType;
	public int level;
	public int maxLevel;
	public int curMights;
	public int maxMights;
	/// <summary>
	/// Starts empty, so a reply without events still gives an array that can be iterated.
	/// </summary>
	public GuildEvents[] guildEvents = new GuildEvents[0];
	public int crestShapeId;
	public int crestStyleId;
	public int crestEmblem;
	public int crestBaseColor;
	public int crestPrimaryColor;
	public int officers;
	public int maxOfficer;
	/// <summary>
	/// The aliases default to empty rather than null, so comparing or showing them works when a
	/// reply omits them.
	/// </summary>
	public string leaderAlias = string.Empty;
	public string officerAlias = string.Empty;
	public string eliteAlias = string.Empty;
	public string memberAlias = string.Empty;
	public int joinType;
	public string desc;
	public int guildStatus;
	public string disbandExpireTime;
}

public class GuildOptionVO
{
	public int status;
	public GuildInfo guildInfo;
}

public class GuildDisbandVO
{
	public GuildInfo guildInfo;
}

public class GuildUndisbandVO
{
	public GuildInfo guildInfo;
}

public class GuildEvents
{
	public GuildEvent[] events = new GuildEvent[0];
}

public class GuildEvent
{
	public int type;
	public string[] actor;
	public int create;
}

public class GuildMembersVO
{
	public int status;
	/// <summary>
	/// Starts empty, so a reply with no members gives a count of 0 instead of null.
	/// </summary>
	public GuildMemberVO[] allMembers = new GuildMemberVO[0];
}

public class GuildMemberVO
{
	public int uid;
	public int memberType;
	public string name;
	public int level;
	public int mights;
	public int lastLogin;
}

public class GuildLookupVO
{
	public int status;
	public int nextPage;
	/// <summary>
	/// Starts empty, so a page without guilds shows nothing instead of failing on null.
	/// </summary>
	public GuildItem[] guilds = new GuildItem[0];
}

public class GuildItem
{
	public int id;
	public int rank;
	public string name;
	public string leader;
	public string desc;
	public int members;
	public int maxMember;
	public int mights;
	public int level;
	public int joinType;
}

public class OptionsSetting
{
	public int joinType;
	public string leaderAlias;
	public string officerAlias;
	public string eliteAlias;
	public string memberAlias;

	/// <summary>
	/// Compares all five fields by value. String == is ordinal, so null and "" count as different,
	/// and a null other throws.
	/// </summary>
	public bool IsEqual(OptionsSetting other)
	{
		return joinType == other.joinType && leaderAlias == other.leaderAlias && officerAlias == other.officerAlias
			&& eliteAlias == other.eliteAlias && memberAlias == other.memberAlias;
	}

	/// <summary>
	/// Copies every field from other. Strings are immutable, so sharing them does not tie the two
	/// instances together afterwards.
	/// </summary>
	public void Clone(OptionsSetting other)
	{
		joinType = other.joinType;
		leaderAlias = other.leaderAlias;
		officerAlias = other.officerAlias;
		eliteAlias = other.eliteAlias;
		memberAlias = other.memberAlias;
	}
}

public class CreateInfo
{
	public int joinType;
	public string name;
	public string desc;
}

public class CrestShapeList
{
	public List<GDS_CrestShape> list = new List<GDS_CrestShape>();
}

public class CrestStyleList
{
	public List<GDS_CrestStyle> list = new List<GDS_CrestStyle>();
}

public class CrestEmblemList
{
	public List<GDS_CrestEmblem> list = new List<GDS_CrestEmblem>();
}

// Status of a guild summon boss (GuildSummonBossItemDataLink).
public enum GuildSummonBossStatus
{
	CAN_HUNT = 0,
	IN_HUNT = 1,
	IN_ROLL = 2
}

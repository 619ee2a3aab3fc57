/*
 * Static read-only access to the "playerinfo" data store, plus a saved level used to detect
 * level-ups. Each property looks the store up again and falls back to a fixed default when it is
 * absent, so callers never have to check for null. The real-time AP and BP values add the points
 * recovered since the stored timestamp. OnLoginIn or ResetLastLevel must run before IsLevelUp
 * gives a meaningful answer.
 */
using System.Collections.Generic;

using UnityEngine;

using FC;
using FC.DS;

public static class PlayerInfoUtil
{
    // For LevelUp
    static int LastLevel = 0;
    /// <summary>
    /// Takes a snapshot of the current level, which IsLevelUp compares against later.
    /// </summary>
    public static void OnLoginIn()
    {
        LastLevel = level;
	}
    /// <summary>
    /// Stays true until OnLoginIn or ResetLastLevel takes a new snapshot; before any snapshot
    /// LastLevel is 0, so any level above 0 counts as a level-up.
    /// </summary>
    public static bool IsLevelUp()
    {
        if (LastLevel < level)
        {
            return true;
        }
        return false;
    }

    // For UI refach
    public static void ResetLastLevel()
    {
        LastLevel = level;
    }

    /// <summary>
    /// Resolved through the data store manager on every access with no caching, and each getter
    /// below reads it twice.
    /// </summary>
    public static DataStoreJson playerInfoDS
    {
        get
        {
			return Facade.Instance.dataStoreManager.GetDataStore("playerinfo") as DataStoreJson;
        }
    }
    public static Newtonsoft.Json.Linq.JObject playerInfoObject
    {
        get
        {
            if (playerInfoDS != null)
            {
				return playerInfoDS.GetValue(string.Empty) as Newtonsoft.Json.Linq.JObject;
            }
            return null;
        }
    }
	public static int level
	{
		get
		{
			if(playerInfoDS != null)
			{
				return playerInfoDS.GetValue<int>("level");
			}
			return 0;
		}
	}
	public static string name
	{
		get
		{
			if(playerInfoDS != null)
			{
				return playerInfoDS.GetValue<string>("name");
			}
			return string.Empty;
		}
	}
	public static int gold
	{
		get
		{
			if(playerInfoDS != null)
			{
				return playerInfoDS.GetValue<int>("gold");
			}
			return 0;
		}
	}
	public static int gems
	{
		get
		{
			if(playerInfoDS != null)
			{
				return playerInfoDS.GetValue<int>("gems");
			}
			return 0;
		}
	}
	public static int curAP
	{
		get
		{
			if(playerInfoDS != null)
			{
				return playerInfoDS.GetValue<int>("curAP");
			}
			return 0;
		}
	}
	public static int curRealTimeAP
	{
		get
		{
			if (playerInfoDS != null)
			{
				// The local variables shadow the class's curAP and maxAP properties and are read
				// straight from the store.
				int curAP = playerInfoDS.GetValue<int>("curAP");
				int maxAP = playerInfoDS.GetValue<int>("maxAP");
				int recoverAPSpeed = playerInfoDS.GetValue<int>("recoverAPSpeed");
				int playerAPTime = playerInfoDS.GetValue<int>("aptime");
				// Integer division drops partial recovery. For example, curAP 10, aptime 1000, Now
				// 1300 and recoverAPSpeed 60 give 10 + 300/60 = 15, which is then clamped to [0,
				// maxAP]. A recoverAPSpeed of 0 throws DivideByZeroException.
				int result = curAP + (FC.Time.Now - playerAPTime) / recoverAPSpeed;
				return Mathf.Clamp(result, 0, maxAP);
			}
			return 0;
		}
	}
	public static int maxAP
	{
		get
		{
			// When the store is missing the result falls back to 1, not 0; maxBP does the same.
			if(playerInfoDS != null)
			{
				return playerInfoDS.GetValue<int>("maxAP");
			}
			return 1;
		}
	}
	public static int curBP
	{
		get
		{
			if(playerInfoDS != null)
			{
				return playerInfoDS.GetValue<int>("curBP");
			}
			return 0;
		}
	}
	public static int curRealTimeBP
	{
		get
		{
			if (playerInfoDS != null)
            {
				int curBP = playerInfoDS.GetValue<int>("curBP");
                int maxBP = playerInfoDS.GetValue<int>("maxBP");
				int recoverBPSpeed = playerInfoDS.GetValue<int>("recoverBPSpeed");
				int playerBPTime = playerInfoDS.GetValue<int>("bptime");
                // Uses the same recovery formula as curRealTimeAP, applied to the BP fields and
                // bptime.
                int result = curBP + (FC.Time.Now - playerBPTime) / recoverBPSpeed;
                return Mathf.Clamp(result, 0, maxBP);
			}
			return 0;
		}
	}
	public static int maxBP
	{
		get
		{
			if(playerInfoDS != null)
			{
				return playerInfoDS.GetValue<int>("maxBP");
			}
			return 1;
		}
	}
	public static bool arenaLocked
	{
		get
		{
			if(playerInfoDS != null)
			{
				return playerInfoDS.GetValue<bool>("arenaLocked");
			}
			return false;
		}
	}
	/// <summary>
	/// Comes from the quest party's battle cost, not from the playerinfo store.
	/// </summary>
	public static int totalCost
	{
		get
		{
			return PartyUtil.GetTeamBattleCost(DeckProxy.PartyType.QUEST);
		}
	}
	public static int uid
	{
		get
		{
			if(playerInfoDS != null)
			{
				return playerInfoDS.GetValue<int>("uid");
			}
			// When the store is missing the uid falls back to 1.
			return 1;
		}
	}
	public static int points
	{
		get
		{
			if(playerInfoDS != null)
			{
				return playerInfoDS.GetValue<int>("points");
			}
			return 0;
		}
	}
	public static int exp
	{
		get
		{
			if(playerInfoDS != null)
			{
				return playerInfoDS.GetValue<int>("exp");
			}
			return 0;
		}
	}

	public static int race
	{
		get
		{
			if(playerInfoDS != null)
			{
				return playerInfoDS.GetValue<int>("race");
			}
			return 0;
		}
	}

	public static int currCardCount
	{
		get
		{
			if(playerInfoDS != null)
			{
				return playerInfoDS.GetValue<int>("curCard");
			}
			return 0;
		}
	}
	public static int maxCardCount
	{
		get
		{
			if(playerInfoDS != null)
			{
				return playerInfoDS.GetValue<int>("maxCard");
			}
			return 0;
		}
	}
    /// <summary>
    /// Read from the Game Center dialog's cached data; null until that data exists. leaderboard
    /// behaves the same way.
    /// </summary>
    public static Dictionary<string, int> achievments
    {
        get 
        {
            if (GameStateGameCenterDialog.mGameCenterData != null)
            {
                return GameStateGameCenterDialog.mGameCenterData.achievments;
            }
            return null;
        }
    }
    public static Dictionary<string, int> leaderboard
    {
        get
        {
            if (GameStateGameCenterDialog.mGameCenterData != null)
            {
                return GameStateGameCenterDialog.mGameCenterData.leaderboard;
            }
            return null;
        }
    }
		// Get string value by key
	public static string GetValueByKey(string key)
	{
		// Returns the field as a string for any playerinfo key, or an empty string when the store
		// is missing.
		if (playerInfoDS != null)
		{
				return playerInfoDS.GetValue<string>(key);
		}
		return string.Empty;
	}
}

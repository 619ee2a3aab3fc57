/*
 * Builds deck views from the "card" and "deck" data stores. All cards are parsed and keyed by gid,
 * and a deck's id array is resolved against that map. Derived values include summed card fields, a
 * letter rank, and the leader of each four-id group. Rank and leaders are cached per party type
 * until ClearData, while the card array and dictionary are rebuilt on every read.
 */
using FC;
using FC.DS;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

public class RewardVO{
	public int subType;//道具的ID
	public int count;
	public int type;//是否是道具
	public JObject extra;
}

public class DailyBonusVO{
	public int day;
	public JObject[] reward;
	public int qny;
}

public class RewardInterVO{
	public List<DailyBonusVO> gds;
	public int todayGot;
	public DailyBonusVO today;
	public DailyBonusVO tomorrow;
	public int TimeInSecForVIP = -1;
}

public class NewLoginRewardVO{
	public RewardInterVO loginReward;
}

public class PartyUtil
{
	private static Dictionary<int, DeckItemVO> allCardsDictionary_;
	private static DeckItemVO[] allCardsArray_ = null;

	public static DeckItemVO[] allCardsArray
	{
		get
		{
			try
			{
				// Parses the whole card store on every get; if parsing throws, the error is logged
				// and the previously parsed array, or null, is returned.
				allCardsArray_ = JSON.ParseObject<DeckItemVO[]>(Facade.Instance.dataStoreManager.GetDataStore("card").GetValue(string.Empty).ToString());
			}
			catch (Exception e)
			{
				Debug.LogError(" card parse error " + e);
			}
			return allCardsArray_;
		}
	}
	
	public static Dictionary<int, DeckItemVO> allCardsDictionary
	{
		get
		{
			// Reading the property triggers the parse; the loop then uses the backing field so the
			// store is not parsed a second time.
			if(allCardsArray != null)
			{
				allCardsDictionary_ = new Dictionary<int, DeckItemVO>();
				for(int i = 0, len = allCardsArray_.Length; i < len; i++)
				{
					DeckItemVO card = allCardsArray_[i];
					// Indexer assignment lets a later card with the same gid replace an earlier
					// one instead of throwing.
					allCardsDictionary_[card.gid] = card;
				}
			}
			return allCardsDictionary_;
		}
	}
	
	public static int[] GetDeckIdsArray(DeckProxy.PartyType type)
	{
		int[] gids = null;
		switch(type)
		{
		case DeckProxy.PartyType.ARENA:
			try
			{
				gids = JSON.ParseObject<int[]>(Facade.Instance.dataStoreManager.GetDataStore("deck").GetValue("arenaDeck").ToString());
			}
			catch (Exception)
			{
				Debug.LogError(" arenaDeck parse error ");
			}
			break;
		case DeckProxy.PartyType.QUEST:
			try
			{
				gids = JSON.ParseObject<int[]>(Facade.Instance.dataStoreManager.GetDataStore("deck").GetValue("deck").ToString());
			}
			catch (Exception)
			{
				Debug.LogError(" questdeck parse error ");
			}
			break;
		}
		return gids;
	}
	
	public static List<DeckItemVO> GetCardsInDeck(DeckProxy.PartyType type)
	{
		List<DeckItemVO> deckItemVOs = null;
		
		int[] deckIdsArray = GetDeckIdsArray(type);
		Dictionary<int, DeckItemVO> cardsDictionary = allCardsDictionary;
		if(deckIdsArray != null && cardsDictionary != null)
		{
			deckItemVOs = new List<DeckItemVO>();
			for(int i = 0, len = deckIdsArray.Length; i < len; i++)
			{
				DeckItemVO deckItemVO = null;
				// Ids with no matching card are skipped, so the list may be shorter than the deck
				// id array.
				if(cardsDictionary.TryGetValue(deckIdsArray[i], out deckItemVO))
				{
					deckItemVOs.Add(deckItemVO);
				}
			}
		}
		return deckItemVOs;
	}
	
	/// <summary>
	/// 获得卡组物品所有的props属性
	/// </summary>
	public static int GetSumByProperty(string prop, DeckProxy.PartyType type)
	{
		return GetSumByProperty(prop, GetCardsInDeck(type));
	}
	
	public static int GetSumByProperty(string prop, List<DeckItemVO> deckItems)
	{
		int sum = 0;
		// Looks up a public field by name; an unknown name gives a sum of 0, and the value is cast
		// to int.
		FieldInfo fieldInfo = typeof(DeckItemVO).GetField(prop);
		if(fieldInfo != null && deckItems != null)
		{
			foreach(var item in deckItems)
			{
				if(item != null)
				{
					int itemProps = (int)fieldInfo.GetValue(item);
					sum += itemProps;
				}
			}
		}
		return sum;
	}
	
	private static string GetDeckRankByStar(List<DeckItemVO> deckItems)
	{
		int total = 0;
		int starSum = 0;
		int count = 0;
		float power = 1;
		int lv = 0;
		if(deckItems != null && deckItems.Count > 0)
		{
			foreach(var item in deckItems)
			{
				if(item != null)
				{
					count++;
					starSum += item.star;
					total += item.HP;
					total += item.ATK;
					if(item.evolveLevel > 1)
					{
						total += (item.evolveLevel - 1) * 1000;
					}
				}
			}
			if(count > 0)
			{
				// Integer average star; each star above 2 adds 0.1 to the multiplier. Example:
				// HP+ATK of 5000 per card for two cards, one at evolve level 3 (+2000), stars 4
				// and 5: total 12000, average 4, power 1.2, lv = 14400 / 10000 = 1, rank "e".
				int finalStar = starSum / count;
				if(finalStar > 2)
				{
					power += 0.1f * (finalStar - 2);
				}
			}
			lv = (int)((total * power) / 10000);
		}
		return GetRankByStar(lv);
	}
	
	private static Dictionary<DeckProxy.PartyType, string> teamRank;
	
	public static string GetDeckRankByStar(DeckProxy.PartyType type = DeckProxy.PartyType.QUEST, List<DeckItemVO> deckItems = null)
	{
		if(teamRank == null)
		{
			teamRank = new Dictionary<DeckProxy.PartyType, string>();
			teamRank.Add(DeckProxy.PartyType.QUEST, string.Empty);
			teamRank.Add(DeckProxy.PartyType.ARENA, string.Empty);
		}
		// GetRankByStar never returns an empty string, so after the first computation the cached
		// rank is reused, and any deckItems argument is ignored, until ClearData.
		if(string.IsNullOrEmpty(teamRank[type]))
		{
			if(deckItems == null)
			{
				deckItems = GetCardsInDeck(type);
			}
			teamRank[type] = GetDeckRankByStar(deckItems);
		}
		return teamRank[type];
	}
	
	private static string GetRankByStar(int lv)
	{
		string[] rankLvs = new string[]{"e","d","c","b","a","s","ss","sss"};
		int[] minLvs = new int[]{1,2,3,5,10,15,30,40};
		// Scans thresholds from highest down and returns the first one lv reaches; lv 12 passes 10
		// and gives "a", and lv 0 reaches none and falls back to "e".
		for(int i = minLvs.Length - 1; i >= 0; i--)
		{
			if(lv >= minLvs[i])
				return rankLvs[i];
		}
		return rankLvs[0];
	}
	
	private static Dictionary<DeckProxy.PartyType, List<DeckItemVO>> teamAllLeaders;
	
	public static List<DeckItemVO> GetAllLeader(DeckProxy.PartyType type, bool update = false)
	{
		if(teamAllLeaders == null)
		{
			teamAllLeaders = new Dictionary<DeckProxy.PartyType, List<DeckItemVO>>();
			teamAllLeaders.Add(DeckProxy.PartyType.QUEST, new List<DeckItemVO>());
			teamAllLeaders.Add(DeckProxy.PartyType.ARENA, new List<DeckItemVO>());
		}
		// Recomputed when update is set or the cached list is empty, so a deck with no leaders is
		// rebuilt on every call.
		if(update || teamAllLeaders[type].Count <= 0)
		{
			teamAllLeaders[type].Clear();
			int[] deckIdsArray = GetDeckIdsArray(type);
			Dictionary<int, DeckItemVO> cardsDictionary = allCardsDictionary;
			if(deckIdsArray != null && cardsDictionary != null)
			{
				// Ids are read in groups of four, so the array length is expected to be a multiple
				// of four. The first id other than -1 in a group is its leader, and an all -1
				// group adds nothing.
				for(int i = 0, len = deckIdsArray.Length; i < len; i+=4)
				{
					int first = -1;
					for(int j = 0; j < 4; j++)
					{
						first = deckIdsArray[i + j];
						if(first != -1)
							break;
					}
					if(first != -1)
					{
						DeckItemVO deckItemVO = null;
						if(cardsDictionary.TryGetValue(first, out deckItemVO))
						{
							teamAllLeaders[type].Add(deckItemVO);
						}
					}
				}
			}
		}
		return teamAllLeaders[type];
	}
	//检查城堡中的卡片数量
	public static bool CardsPositionFull()
	{
		bool isfull = false;
		
		int levelMax = GDSUtil.gds_GetLevelMaxCard();
		
		// A levelMax of 0 skips the division and reports not full; otherwise 30 cards against a
		// maximum of 30 gives 1 and reports full.
		if(levelMax != 0 && PlayerInfoUtil.currCardCount / levelMax >= 1)
		{
			isfull = true;
		}
		
		return isfull;
	}

	public static int GetTeamBattleCost(DeckProxy.PartyType type)
	{
		int cost = 0;
		
		switch(type)
		{
		case DeckProxy.PartyType.ARENA:
			try
			{
				// A missing store or a failed read is caught and logged, leaving the cost at 0.
				cost = (Facade.Instance.dataStoreManager.GetDataStore("deck") as DataStoreJson).GetValue<int>("arenaDeckCost");
			}
			catch (Exception)
			{
				Debug.LogError(" arenaDeckCost parse error ");
			}
			break;
		case DeckProxy.PartyType.QUEST:
			try
			{
				cost = (Facade.Instance.dataStoreManager.GetDataStore("deck") as DataStoreJson).GetValue<int>("questDeckCost");
			}
			catch (Exception)
			{
				Debug.LogError(" questDeckCost parse error ");
			}
			break;
		}
		return cost;
	}
	
    public static void ClearData()
    {
        // Drops both caches so the next rank and leader calls rebuild from the current stores.
        teamRank = null;
        teamAllLeaders = null;
    }
}

/*
 * Works out how many times a cost can be paid and which icon a cost uses, from the player's
 * inventory and playerinfo stores. A cost is a JObject with type, subType and count; CanPurchase
 * routes it to the item or resource check by type. It also holds the shared type, subtype and
 * item-id constants used by rewards and resource paths.
 */
using FC;
using FC.DS;
using Newtonsoft.Json.Linq;

public static class PropertyUtil {
	/// <summary>
	/// The result is how many times the cost fits into what the player holds. Card costs, unknown
	/// types and arguments that are not a JObject all return 0.
	/// </summary>
	public static int CanPurchase(object cost) {
		JObject p = cost as JObject;
		if (p == null) {
			Debug.LogError("Bad Param in PropertyUtil:CanPurchase");
			return 0;
		}
		int type = p.Value<int>("type");
		int subType = p.Value<int>("subType");
		int count = p.Value<int>("count");
		
		switch (type) {
		case TypeItem:
			return CanPurchaseItem(subType, count);
		case TypeCard:
			break;
		case TypeRes:
			return CanPurchaseRes(subType, count);
		}
		return 0;
	}
	
	/// <summary>
	/// A count of 0 or less is logged and returns 1. Otherwise the result is whole units: 7 items
	/// held at a cost of 3 gives 2.
	/// </summary>
	public static int CanPurchaseItem(int id, int count) {
		if (count <= 0) {
			Debug.LogError("Bad count number in CanPruchaseItem");
			return 1;
		}
		
		int items = GetItemCount(id);
		return items / count;
	}
	
	/// <summary>
	/// For example, 250 gold at a cost of 100 gives 2. Subtypes with no case here, such as exp, the
	/// max values, wood, stone and pvp, return 0.
	/// </summary>
	public static int CanPurchaseRes(int subType, int count) {
		if (count <= 0) {
			Debug.LogError("Bad count number in CanPurchaseRes");
			return 1;
		}
		
		DataStore playerinfoDS = Facade.Instance.dataStoreManager.GetDataStore("playerinfo");
		if (playerinfoDS == null) {
			Debug.LogError("Can not find DataStore playerinfo");
			return 0;
		}
		
		switch (subType) {
		case PLAYER_SUBTYPE.ST_CUR_AP:
			return playerinfoDS.GetValue<int>("curAP") / count;
		case PLAYER_SUBTYPE.ST_CUR_BP:
			return playerinfoDS.GetValue<int>("curBP") / count;
		case PLAYER_SUBTYPE.ST_GOLD:
			return playerinfoDS.GetValue<int>("gold")/ count;
		case PLAYER_SUBTYPE.ST_GEMS:
			return playerinfoDS.GetValue<int>("gems")/ count;
		case PLAYER_SUBTYPE.ST_FRIEND_POINT:
			return playerinfoDS.GetValue<int>("friendPoint") / count;
		case PLAYER_SUBTYPE.ST_LEVEL:
			return playerinfoDS.GetValue<int>("level") / count;
		}
		return 0;
	}
	
	/// <summary>
	/// Any input that is not a JObject counts as not gems rather than being logged.
	/// </summary>
	public static bool IsGems(object cost) {
		JObject p = cost as JObject;
		if (p == null) {
			return false;
		}
		int type = p.Value<int>("type");
		int subType = p.Value<int>("subType");
		if (type == TypeRes && subType == PLAYER_SUBTYPE.ST_GEMS) {
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Builds "prefix.content". For example, type 3 with subtype 4 gives "Resource.gold" and item
	/// 12 gives "Item.12". An unknown type gives ".", and a resource subtype with no case gives
	/// "Resource.".
	/// </summary>
	public static string GetPurchaseIcon(int type, int subType) {
		string prefix = string.Empty;
		string content = string.Empty;
		switch (type) {
		case TypeItem:
			prefix = "Item";
			content = subType.ToString();
			break;
		case TypeCard:
			prefix = "Card";
			content = subType.ToString();
			break;
		case TypeRes:
			prefix = "Resource";
			switch (subType) {
			case PLAYER_SUBTYPE.ST_CUR_AP:
				content = "ap";
				break;
			case PLAYER_SUBTYPE.ST_CUR_BP:
				content = "bp";
				break;
			case PLAYER_SUBTYPE.ST_FRIEND_POINT:
				content = "fp";
				break;
			case PLAYER_SUBTYPE.ST_EXP:
				content = "exp";
				break;
			case PLAYER_SUBTYPE.ST_GEMS:
				content = "gems";
				break;
			case PLAYER_SUBTYPE.ST_GOLD:
				content = "gold";
				break;
			}
			break;
		}
		
		return prefix + "." + content;
	}
	
	public static string GetPurchaseIcon(object cost) {
		JObject p = cost as JObject;
		if (p == null) {
			Debug.LogError("Bad Param in PropertyUtil:GetPurchaseIcon");
			return string.Empty;
		}
		int type = p.Value<int>("type");
        int subType = p.Value<int>("subType");
        return GetPurchaseIcon(type, subType);
	}
	
	/// <summary>
	/// Scans the assets in order and returns the count of the first item entry whose subType
	/// matches. A missing inventory, a missing assets array and an absent item all give 0.
	/// </summary>
	public static int GetItemCount(int id) {
		DataStore inventoryDS = Facade.Instance.dataStoreManager.GetDataStore("inventory");
		if (inventoryDS == null) {
			Debug.LogError("Can not find DataStore(Item)");
			return 0;
		}
		
		JArray assets = inventoryDS.GetValue("assets") as JArray;
		if (assets != null) {
			for (int i = 0; i < assets.Count; i++) {
				if (assets[i].Value<int>("type") == TypeItem && assets[i].Value<int>("subType") == id) {
					return assets[i].Value<int>("count");
				}
			}
		}
		Debug.LogWarning("Can not find Item ID " + id);
		return 0;
	}

	public const int bpItemID				= 1;
	public const int apItemID				= 2;
	public const int arenaTicketID 			= 3;
	public const int gachaTicketID          = 4;
	public const int nameItemID 			= 5;
	public const int streakOneDayItemID 	= 9;
	public const int bossLevelItemId        = 11;
	public const int miniGameTokenID        = 12;
	public const int mistoryBox             = 13;
	public const int crestItemID          	= 14;
	public const int pointResetItemID       = 17;

	/// <summary>
	/// Ties the mini-game item subtype to miniGameTokenID, so both share one value.
	/// </summary>
	public enum ItemSubType { MINIGAMEITEM = miniGameTokenID }
	
	public const int TypeItem = 1;	// 道具类型
	public const int TypeCard = 2;	// 卡牌类型
	public const int TypeRes = 3;	// 消耗类型
	
	/// <summary>
	/// Subtypes used when type is TypeRes; the values 1 through 9 match PLAYER_SUBTYPE.
	/// </summary>
	public const int SubTypeAP = 1;
	public const int SubTypeBP = 2;
	public const int SubTypeExp = 3;
	public const int SubTypeGold = 4;
	public const int SubTypeFP = 5;
	public const int SubTypeGems = 6;
	public const int SubTypeMaxAP = 7;
	public const int SubTypeMaxBP = 8;
	public const int SubTypeLevel = 9;
	public const int SubTypeWood = 10;
	public const int SubTypeStone = 11;
	public const int SubTypePvpPoint = 12;
}

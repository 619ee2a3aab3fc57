/*
 * Reads item records and inventory slot data from the facade's named data stores, and sends
 * item-use requests through the API endpoint. GetItemData scans the "items" array of the "item"
 * store for a matching id. The two use methods build "itemUse" or "inventoryUse" requests. The
 * slot methods combine the "inventory" store with stack limits from the "gds" store.
 */
using FC;
using FC.DS;
using FC.Net;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

// Util function for Item dataStore
public static class ItemUtil {
	public static ItemData GetItemData(int itemID) {
		// Returned unchanged, with default fields, when the store is missing or no entry has the
		// id, so callers get an empty record rather than null.
		ItemData result = new ItemData();
		DataStore itemDataStore = Facade.Instance.dataStoreManager.GetDataStore("item");
		if (itemDataStore == null) {
			Debug.LogError("Can not find DataStore(item)");
			return result;
		}
		
		JArray items = itemDataStore.GetValue("items") as JArray;
		if (items != null) {
			for (int i = 0; i < items.Count; i++) {
				// Linear scan: the first entry whose "id" matches wins, and FixData runs only for
				// that match.
				if (items[i].Value<int>("id") == itemID) {
					JObject item = items[i] as JObject;
					
					result.itemID = itemID;
					result.itemName = item.Value<string>("itemName");
					result.description = item.Value<string>("description");
					result.itemCount = item.Value<int>("itemCount");
					result.baseGem = item.Value<string>("baseGem");
					result.discount = item.Value<int>("discount");
					result.discountCountdown = item.Value<int>("discountCountdown");
					result.downCount = item.Value<int>("downCount");
					result.enable = item.Value<int>("enable");
					result.points = item.Value<int>("points");
					
					result.FixData();
					return result;
				}
			}
		}
		return result;
	}
	
	public static void UseItem(int itemID, Action<Response> callback = null, int battleId  = -1)
	{
		Request request = NetEventsFactory.CreateRequest("itemUse");
		// If the factory returns null, nothing is sent and the callback is never invoked.
		if (request != null) {
			Debug.Log("use item:" + itemID.ToString() + "!");
			request.AddData("itemId", itemID);
			// Only a positive battle id is sent; the default -1 leaves the field out of the
			// request.
			if (battleId > 0)	request.AddData("battleId", battleId);
			Facade.Instance.apiEndPoint.Service(request, callback);
		}
	}
	public static void UseItemInventory(int itemID, Action<Response> callback = null, int battleId  = -1)
	{
		Request request = NetEventsFactory.CreateRequest("inventoryUse");
		if (request != null) {
			Debug.Log("use item Inventory:" + itemID.ToString() + "!");
			request.AddData("itemId", itemID);
			if (battleId > 0)	request.AddData("battleId", battleId);
			Facade.Instance.apiEndPoint.Service(request, callback);
		}
	}
	public static void BuyShopItem(int itemID, Action<Response> callback = null)
	{
	}
	
	// Get current SlotCount
	public static int GetCurrMaxSlotCount()
	{
		DataStore inventoryDs = Facade.Instance.dataStoreManager.GetDataStore("inventory");
		if (inventoryDs == null) {
			return 0;
		}
		
		int itemIndex = 0;
		JArray itemSlotDetail = inventoryDs.GetValue("slotDetail") as JArray;
		// Reads "slotNum" from the first slotDetail entry only.
		int slotCount = itemSlotDetail[itemIndex].Value<int>("slotNum");
		return slotCount;
	}
	
	// Get used slot count (because of item stack)
	public static int GetUsedSlotCount()
	{
		DataStore inventoryDs = Facade.Instance.dataStoreManager.GetDataStore("inventory");
		DataStore gdsDs = Facade.Instance.dataStoreManager.GetDataStore("gds");
		if (inventoryDs == null || gdsDs == null) {
			return 0;
		}
		
		Dictionary<int, int> stackDictionary = new Dictionary<int, int>();
		JArray items = gdsDs.GetValue("item") as JArray;
		if (items != null) {
			for (int i = 0; i < items.Count; i++) {
				int itemId = items[i].Value<int>("itemId");
				int stackCount = items[i].Value<int>("stack");
				stackDictionary.Add(itemId, stackCount);
			}
		}
		
		// Final used slot count
		int result = 0;
		
		JArray inventoryAssets = inventoryDs.GetValue("assets") as JArray;
		for (int i = 0; i < inventoryAssets.Count; i++) {
			int invSubType = inventoryAssets[i].Value<int>("subType");
			int invCount = inventoryAssets[i].Value<int>("count");
			
			// An asset with no gds entry keeps stack 0 and so takes exactly one slot.
			int stackCount = 0;
			if (stackDictionary.ContainsKey(invSubType)) {
				stackCount = stackDictionary[invSubType];
			}
			
			// stackCount may be 0, so not be divisor(IMPORTANT)
			if (invCount > stackCount && stackCount != 0) {
				int overStackCount = invCount / stackCount;
				result += overStackCount;
				
				int remainStackCount = invCount % stackCount;
				if (remainStackCount > 0) {
					result += 1;
				}
			} else {
				// Covers counts at or below the stack size, stack 0, and also a count of 0, each
				// adding one slot.
				result += 1;
			}
		}
		return result;
	}
}

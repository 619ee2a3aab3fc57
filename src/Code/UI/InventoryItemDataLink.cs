/*
 * Binds bag cells and the bag's info panel. Each cell link reads an item or gift object and caches
 * its id, name, description, gift id and time in public fields. It toggles its Empty, ItemIcon and
 * ItemCount children, and forwards clicks and drags to the InventoryDataListLink set through
 * parent. The info panel ignores the data it receives and shows the string its GameInventoryState
 * parent provides.
 */
using FC.UI;
using Newtonsoft.Json.Linq;
using UnityEngine;

// one cell of the bag grid: an item stack {type, subType, count} or a gift {gid, type, subType, count, getTime}
public class InventoryItemDataLink : UIDataLink
{
	InventoryDataListLink parent_;
	bool showSign_;

	public InventoryDataListLink parent { set { parent_ = value; } }
	public int index { get; set; }
	public bool showSignWhenNoting { set { showSign_ = value; } }

	public int itemId;
	public string itemName;
	public string itemDes;
	public int giftGid;
	public int getTime;

	public static InventoryItemDataLink LinkMe(UINode node, string ds, string path, int index)
	{
		InventoryItemDataLink link = node.GetComponent<InventoryItemDataLink>();
		// Listeners are attached only when the component is first added, so relinking a node
		// reuses them instead of adding more.
		if (link == null)
		{
			link = node.gameObject.AddComponent<InventoryItemDataLink>();
			UIEventListener listener = UIEventListener.Get(node.gameObject);
			listener.onClick = link.OnClickItem;
			listener.onDrag = link.OnDragItem;
		}
		link.dataStoreID = ds;
		link.dataPath = path;
		link.index = index;
		return link;
	}

	public void ShowRing(bool show)
	{
		Show("Ring", show);
	}

	public override void OnDataChanged(object data)
	{
		JToken item = data as JToken;
		// Anything that is not a JSON object gets type -1 and is drawn as an empty cell.
		int type = item != null && item.Type == JTokenType.Object ? item.Value<int>("type") : -1;
		itemId = type > 0 ? item.Value<int>("subType") : -1;
		giftGid = type > 0 ? item.Value<int>("gid") : -1;
		getTime = type > 0 ? item.Value<int>("getTime") : 0;
		// String keys follow the type: for example, a card with subType 12 reads "card.name.12".
		string prefix = type == PropertyUtil.TypeCard ? "card" : "item";
		itemName = type > 0 ? StringUtil.GetString(prefix + ".name." + itemId) : string.Empty;
		itemDes = type > 0 ? StringUtil.GetString(prefix + ".desc." + itemId) : string.Empty;
		Show("Empty", type <= 0 && showSign_);
		Show("ItemIcon", type > 0);
		Show("ItemCount", type > 0);
		if (type > 0)
		{
			GetComponent<UINode>().GetUINode("ItemIcon").SetData(PropertyUtil.GetPurchaseIcon(type, itemId));
			GetComponent<UINode>().GetUINode("ItemCount").SetData(item.Value<int>("count"));
		}
	}

	void Show(string name, bool show)
	{
		UINode node = GetComponent<UINode>().GetUINode(name);
		if (node != null)
			node.gameObject.SetActive(show);
	}

	void OnClickItem(GameObject go)
	{
		// Clicks on empty cells (itemId -1) are not forwarded.
		if (parent_ != null && itemId > 0)
			parent_.OnItemClick(index, this);
	}

	void OnDragItem(GameObject go, Vector2 delta)
	{
		if (parent_ != null)
			parent_.OnItemDrag(delta);
	}
}

// the player panel of the bag: shows "used/max" of the current tab
public class InventoryInfoDataLink : UIDataLink
{
	GameInventoryState parent_;

	public GameInventoryState parent { set { parent_ = value; } }

	public static InventoryInfoDataLink Link(UINode node, string ds)
	{
		return Bind<InventoryInfoDataLink>(node, ds, string.Empty, l => { });
	}

	public void SetBagInfo(string info)
	{
		GetComponent<UINode>().SetData(info);
	}

	public override void OnDataChanged(object data)
	{
		// Without a parent set, a data change leaves the label unchanged.
		if (parent_ != null)
			SetBagInfo(parent_.inverntoryInfo);
	}
}

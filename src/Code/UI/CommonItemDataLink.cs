/*
 * Renders one reward or item object onto a node and its named children, and binds grid lists of
 * them. The single-item link accepts a JToken or any object Newtonsoft can convert, and looks up
 * name and icon through ResourcePathConfig. Its name and background flags are kept across data
 * changes. The list link binds each grid cell to one array element and passes its name flag on.
 */
using FC.UI;
using Newtonsoft.Json.Linq;

// Shows a reward or item {type, subType, count} on its node: children ItemIcon, ItemName, ItemCount, ItemBg.
public class CommonItemDataLink : UIDataLink
{
	bool showName_ = true;
	bool showBg_ = true;

	public static CommonItemDataLink Link(UINode node, string dsId, string path, bool showName = true)
	{
		return Bind<CommonItemDataLink>(node, dsId, path, l => l.showName_ = showName);
	}

	public void ShowBg(bool show)
	{
		showBg_ = show;
		UIHelper.Visiable(GetComponent<UINode>().GetUINode("ItemBg"), show);
	}

	public override void OnDataChanged(object data)
	{
		UINode node = GetComponent<UINode>();
		JToken item = data as JToken ?? (data != null ? JToken.FromObject(data) : null);
		// Arrays, scalars and null leave the node showing its previous item.
		if (item == null || item.Type != JTokenType.Object) return;
		int type = item.Value<int>("type");
		// Accepts either the subType or subtype spelling of the key.
		int subType = item["subType"] != null ? item.Value<int>("subType") : item.Value<int>("subtype");
		string name = null, desc = null, icon = null;
		ResourcePathConfig.ItemPathConfig(type, subType, ref name, ref desc, ref icon);
		// Cards take their name from the card string table instead.
		if (type == PropertyUtil.TypeCard) name = StringUtil.GetString("card.name." + subType);
		node.SetData(icon);
		UIHelper.SetData(node.GetUINode("ItemIcon"), icon);
		UINode nameNode = node.GetUINode("ItemName");
		UIHelper.SetData(nameNode, name);
		UIHelper.Visiable(nameNode, showName_);
		UIHelper.SetData(node.GetUINode("ItemCount"), "x" + item.Value<int>("count"));
		UIHelper.Visiable(node.GetUINode("ItemBg"), showBg_);
	}
}

// A list of such items: the list node (a UIGrid) shows one item per element of the array at path.
public class CommonItemListDataLink : UIDataListLink
{
	bool showName_;

	public static CommonItemListDataLink Link(UINode list, string dsId, string path, bool showName)
	{
		return Bind<CommonItemListDataLink>(list, dsId, path, l => l.showName_ = showName);
	}

	public override void LinkListItem(UINode item, int index)
	{
		// Element path: for example, path "rewards" and index 2 give "rewards[2]".
		CommonItemDataLink.Link(item, dataStoreID, dataPath + "[" + index + "]", showName_);
	}
}

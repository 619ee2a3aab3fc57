using FC.UI;
using Newtonsoft.Json.Linq;

// One row of the mail blacklist: shows the blocked player's name.
public class BlockItemDataLink : UIDataLink
{
	public int index;

	public override void OnDataChanged(object data)
	{
		UINode node = GetComponent<UINode>();
		if (node == null) return;
		JToken o = data == null ? null : (data as JToken ?? JToken.FromObject(data));
		UINode label = node.GetUINode("NameLabel") ?? node;
		label.SetData(o is JObject ? (string)o["name"] : (o != null ? o.ToString() : string.Empty));
	}

	public static BlockItemDataLink Link(UINode node, string dsID, string path, int index)
	{
		BlockItemDataLink link = node.GetComponent<BlockItemDataLink>();
		if (link == null) link = node.gameObject.AddComponent<BlockItemDataLink>();
		link.index = index;
		link.dataStoreID = dsID;
		link.dataPath = path;
		link.Sync();
		return link;
	}
}

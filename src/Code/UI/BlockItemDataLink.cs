using FC.UI;
using Newtonsoft.Json.Linq;

// One row of the mail blacklist: shows the blocked player's name.
public class BlockItemDataLink : UIDataLink
{
	public override void OnDataChanged(object data)
	{
		JObject o = data as JObject;
		GetComponent<UINode>().GetUINode("NameLabel").SetData(o != null ? (string)o["name"] : string.Empty);
	}

	public static BlockItemDataLink Link(UINode node, string dsID, string path, int index)
	{
		return Bind<BlockItemDataLink>(node, dsID, path, l => { });
	}
}

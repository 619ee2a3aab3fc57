using FC.UI;
using UnityEngine;

public class DataLinkFaction : UIDataLink
{
	GameStateFaction.FactionInfo info_;

	public static DataLinkFaction Link(UINode node, string ds, string path)
	{
		DataLinkFaction link = node.GetComponent<DataLinkFaction>();
		if (link == null)
			link = node.gameObject.AddComponent<DataLinkFaction>();
		link.dataStoreID = ds;
		link.dataPath = path;
		UIEventListener.Get(node.gameObject).onClick = link.OnClickFaction;
		link.Sync();
		return link;
	}

	public override void OnDataChanged(object data)
	{
		info_ = data as GameStateFaction.FactionInfo;
		GetComponent<UINode>().SetData(info_ != null ? info_.factionName : null);
	}

	void OnClickFaction(GameObject go)
	{
		if (info_ != null)
			actions.Emit("selectFaction", info_);
	}
}

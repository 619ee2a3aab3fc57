using FC.UI;
using UnityEngine;

// One faction of the race choice: its name and its card; a click emits "selectFaction" with the faction.
public class DataLinkFaction : UIDataLink
{
	GameStateFaction.FactionInfo info_;

	public static DataLinkFaction Link(UINode node, string ds, string path)
	{
		return Bind<DataLinkFaction>(node, ds, path, l => UIEventListener.Get(node.gameObject).onClick = l.OnClickFaction);
	}

	public override void OnDataChanged(object data)
	{
		info_ = data as GameStateFaction.FactionInfo;
		UINode node = GetComponent<UINode>();
		node.GetUINode("ID_Name").SetData(info_ != null ? info_.factionName : null);
		UIDataLinkPortrait.Link(node.GetUINode("ID_Card"), dataStoreID, dataPath + ".card");
	}

	void OnClickFaction(GameObject go)
	{
		if (info_ != null)
			actions.Emit("selectFaction", info_);
	}
}

using FC.UI;
using UnityEngine;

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
		GetComponent<UINode>().SetData(info_ != null ? info_.factionName : null);
	}

	void OnClickFaction(GameObject go)
	{
		if (info_ != null)
			actions.Emit("selectFaction", info_);
	}
}

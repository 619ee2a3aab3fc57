/*
 * Fills one lobby row from an ArenaEntranceData: three labels, the selected mask, and a click
 * handler that emits the row's smallArenaID.
 */
using FC.UI;
using UnityEngine;

// One row of the arena lobby list (ArenaEntranceData); a click emits "ClickArenaEntry"(smallArenaID).
public class ArenaEntryItemDataLink : UIDataLink
{
	public int smallArenaID { get; private set; }

	public override void OnDataChanged(object data)
	{
		ArenaEntranceData entry = data as ArenaEntranceData;
		UINode node = GetComponent<UINode>();
		// Data that is not an ArenaEntranceData leaves the row and smallArenaID as they were.
		if (entry == null) return;
		smallArenaID = entry.smallArenaID;
		node.GetUINode("ArenaName").SetData(entry.arenaName);
		node.GetUINode("PlayerCount").SetData(entry.playerCount);
		node.GetUINode("DownCount").SetData(entry.downCount);
		EnableSelectedMask(entry.showMask);
		// Assigned, not added, so rebinding never stacks handlers.
		UIEventListener.Get(gameObject).onClick = OnClick;
	}

	public void EnableSelectedMask(bool enable)
	{
		GetComponent<UINode>().GetUINode("SelectedMask").gameObject.SetActive(enable);
	}

	void OnClick(GameObject go)
	{
		actions.Emit<int>("ClickArenaEntry", smallArenaID);
	}
}

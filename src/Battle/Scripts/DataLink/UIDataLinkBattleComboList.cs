/*
 * Binds a UI node to a data store path, and for each list item attaches or reuses a
 * ComboItemDatalink that points at the indexed element, then syncs it.
 */
using FC;
using FC.DS;
using FC.UI;
using FC.Net;
using Newtonsoft.Json.Linq;

public class UIDataLinkBattleComboList: UICustomListLink 
{

	public override void LinkListItem(UINode node, int index)
	{
		if(customType_==null)
			return;
		
		if(customType!=typeof(ComboItemDatalink))
			return;
		
		ComboItemDatalink link = node.GetComponent(customType_) as ComboItemDatalink;
		if (link == null)
		{
			link = node.gameObject.AddComponent(customType_) as ComboItemDatalink;
		}
		link.dataStoreID = dataStoreID;
		
		// The item path is the list path plus an index, so "combos" with index 2 gives
		// "combos[2]".
		link.dataPath = dataPath_ + "[" + index +"]";
		link.actions = actions;
		link.canClick = false;
		
		link.Sync();
	}
	
	public static UIDataLinkBattleComboList Link<T>(UINode go, string dsID, string path) where T : UIDataLink
	{
		UIDataLinkBattleComboList
			link = go.GetComponent<UIDataLinkBattleComboList>();
		
		if (link == null)
		{
			link = go.gameObject.AddComponent<UIDataLinkBattleComboList>();
		}
		link.customType = typeof(T);
		link.dataStoreID = dsID;
		link.dataPath = path;
		
		// A reused component may still hold earlier actions, so they are cleared before syncing.
		link.actions.Clear();
		
		link.Sync();
		
		return link;
	}
}

/*
 * Shows one crest style choice. For GDS_CrestStyle data it wires a click handler and sets the
 * style sprite inside the referenced item; a click emits the style ID under
 * Event_SelectCrestStyle. Other data only logs a warning.
 */
using UnityEngine;
using FC;
using FC.UI;

public class CrestStyleDataLink : UIDataLink
{
	public const string Event_SelectCrestStyle = "SelectCrestStyle";
	private GDS_CrestStyle styleData; 
	
	public override void OnDataChanged(object data)
	{
		styleData= data as GDS_CrestStyle;
		if (styleData == null) 
		{
			FC.Debug.LogWarning("shit! the guildStyleData is null..from CrestStyleDataLink!!");
			return;
		}
		
		UINode selfNode = GetComponent<UINode>();
		UIEventListener.Get(selfNode.gameObject).onClick = OnClickSelf;
		
		UIReference styleItem = selfNode.GetUINode("styleItem") as UIReference;
		UISpriteAtlas styleAtlas = styleItem.refObject.GetUINode("styleAtlas") as UISpriteAtlas;
		// The sprite name is the style ID as text, so ID 3 selects the sprite "3".
		styleAtlas.spriteName = styleData.CrestStyleID.ToString();
	}
	
	void OnClickSelf(GameObject obj)
	{
		if (styleData == null)
			return;
		
		actions.Emit<int>(Event_SelectCrestStyle, styleData.CrestStyleID);
	}
}

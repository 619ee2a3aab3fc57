/*
 * Shows one crest shape choice. For GDS_CrestShape data it wires a click handler and picks the
 * shape sprite inside the referenced item; a click emits the shape ID under
 * Event_SelectCrestShape. Other data only logs a warning.
 */
using UnityEngine;
using FC;
using FC.UI;

public class CrestShapeDataLink : UIDataLink
{
	public const string Event_SelectCrestShape = "SelectCrestShape";
	private GDS_CrestShape shapeData; 

	public override void OnDataChanged(object data)
	{
		shapeData= data as GDS_CrestShape;
		if (shapeData == null) 
		{
			FC.Debug.LogWarning("shit! the guildShapeData is null..from CrestShapeDataLink!!");
			return;
		}

		UINode selfNode = GetComponent<UINode>();
		UIEventListener.Get(selfNode.gameObject).onClick = OnClickSelf;

		UIReference shapeItem = selfNode.GetUINode("shapeItem") as UIReference;
		UISpriteAtlas shapeAtlas = shapeItem.refObject.GetUINode("shapeAtlas") as UISpriteAtlas;
		// The sprite name is the shape ID as text, so ID 12 selects the sprite "12".
		shapeAtlas.spriteName = shapeData.CrestShapeID.ToString();
	}

	void OnClickSelf(GameObject obj)
	{
		if (shapeData == null)
			return;
		
		actions.Emit<int>(Event_SelectCrestShape, shapeData.CrestShapeID);
	}
}

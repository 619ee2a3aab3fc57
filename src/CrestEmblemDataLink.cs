/*
 * Shows one crest emblem choice. For GDS_CrestEmblem data it wires a click handler and picks the
 * emblem sprite inside the referenced item; a click emits the emblem ID under
 * Event_SelectCrestEmblem. Other data only logs a warning.
 */
using UnityEngine;
using FC;
using FC.UI;

public class CrestEmblemDataLink : UIDataLink
{
	public const string Event_SelectCrestEmblem = "SelectCrestEmblem";
	private GDS_CrestEmblem emblemData;

	public override void OnDataChanged(object data)
	{
		emblemData = data as GDS_CrestEmblem;
		if (emblemData == null)
		{
			FC.Debug.LogWarning("shit! the guildEmblemData is null..from CrestEmblemDataLink!!");
			return;
		}

		UINode selfNode = GetComponent<UINode>();
		UIEventListener.Get(selfNode.gameObject).onClick = OnClickSelf;

		UIReference emblemItem = selfNode.GetUINode("emblemItem") as UIReference;
		UISpriteAtlas emblemAtlas = emblemItem.refObject.GetUINode("emblemAtlas") as UISpriteAtlas;
		// The sprite is looked up by the ID written as text, so ID 7 selects the sprite named "7".
		emblemAtlas.spriteName = emblemData.CrestEmblemID.ToString();
	}

	void OnClickSelf(GameObject obj)
	{
		if (emblemData == null)
			return;

		actions.Emit<int>(Event_SelectCrestEmblem, emblemData.CrestEmblemID);
	}
}

/*
 * Shows one crest colour swatch. When the bound data is a GDS_CrestColor, it tints the "color"
 * sprite from that record, and a click emits the colour's ID and the computed Color under
 * Event_SelectCrestColor.
 */
using UnityEngine;
using FC;
using FC.UI;

public class CrestColorDataLink : UIDataLink
{
	public const string Event_SelectCrestColor = "SelectCrestColor";
	private GDS_CrestColor colorData; 
	private Color curColor = Color.white;

	public override void OnDataChanged(object data)
	{
		colorData = data as GDS_CrestColor;
		if (colorData == null)
			return;

		UINode selfNode = GetComponent<UINode>();
		UISpriteSliced spriteColor = selfNode.GetUINode("color") as UISpriteSliced;
		// Channels are scaled from 0–255 to Unity's 0–1 range, e.g. 255 gives 1.0 and 128 about
		// 0.502; alpha keeps the 1 from the initial white.
		curColor.r = colorData.CrestColorR / 255f;
		curColor.g = colorData.CrestColorG / 255f;
		curColor.b = colorData.CrestColorB / 255f;
		spriteColor.color = curColor;

		UIEventListener.Get(selfNode.gameObject).onClick = OnClickSelf;
	}

	void OnClickSelf(GameObject obj)
	{
		if (colorData == null)
			return;

		actions.Emit<int, Color>(Event_SelectCrestColor, colorData.CrestColorID, curColor);
	}
}

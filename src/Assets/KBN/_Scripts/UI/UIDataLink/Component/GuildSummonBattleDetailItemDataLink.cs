/*
 * Fills one battle detail row from a JSON object: index, point, damage, attack count and name
 * labels, plus a card picture bound to the same store path. Link attaches the component to a node
 * or reuses the one already there, points it at a store and path, clears its actions and syncs it,
 * which fills the row.
 */
using System;
using FC.UI;
using Newtonsoft.Json.Linq;
using UnityEngine;

public class GuildSummonBattleDetailItemDataLink : UIDataLink
{
	public GuildSummonBattleDetailItemDataLink() : base()
	{

	}

	public override void OnDataChanged (object dataChanged)
	{
		JObject data = dataChanged as JObject;
		UINode node = GetComponent<UINode>();
		if (node == null) {
			return;
		}

		UILabel indexLabel	= node.GetUINode("Index") as UILabel;
		UILabel pointLabel	= node.GetUINode("Point") as UILabel;
		UILabel damageLabel	= node.GetUINode("Damage") as UILabel;
		UILabel attackLabel = node.GetUINode("AttackNum") as UILabel;
		UILabel nameLabel	= node.GetUINode("Name") as UILabel;
		UIReference cardIconRef = node.GetUINode("CardIcon") as UIReference;

		// Labels the node lacks are skipped; a non-JSON value leaves the row as it was.
		if (data != null) {
			if (indexLabel != null)
				indexLabel.SetData(data.Value<int>("index"));

			if (pointLabel != null) {
				pointLabel.SetData(data.Value<int>("point"));
			}

			if (damageLabel != null)
				damageLabel.SetData(data.Value<int>("damageNum"));

			if (attackLabel != null)
				attackLabel.SetData(data.Value<int>("attackNum"));

			if (nameLabel != null)
				nameLabel.SetData(data.Value<string>("name"));

			// The picture link reads the same store path as this row, not a child key.
			UIDataLinkPicture.Link(cardIconRef.refObject, dataStoreID, dataPath);
		}

	}

	static public GuildSummonBattleDetailItemDataLink Link(UINode go, string dsID, string path)
	{
		// Reusing the component keeps repeated calls on one node from stacking components, and
		// clearing actions drops handlers bound earlier.
		GuildSummonBattleDetailItemDataLink dataLink = go.GetComponent<GuildSummonBattleDetailItemDataLink>();
		if (dataLink == null) {
			dataLink = go.gameObject.AddComponent<GuildSummonBattleDetailItemDataLink>();
		}
		
		dataLink.dataStoreID = dsID;
		dataLink.dataPath = path;
		dataLink.actions.Clear();
		dataLink.Sync();

		return dataLink;
	}
}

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
		UIReference refLabel = node.GetUINode("CardIcon") as UIReference;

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

			UIDataLinkPicture.Link(refLabel.refObject, dataStoreID, dataPath);
		}

	}

	static public GuildSummonBattleDetailItemDataLink Link(UINode go, string dsID, string path)
	{
		GuildSummonBattleDetailItemDataLink i = go.GetComponent<GuildSummonBattleDetailItemDataLink>();
		if (i == null) {
			i = go.gameObject.AddComponent<GuildSummonBattleDetailItemDataLink>();
		}
		
		i.dataStoreID = dsID;
		i.dataPath = path;
		i.actions.Clear();
		i.Sync();

		return i;
	}
}

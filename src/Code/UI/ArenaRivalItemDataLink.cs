/*
 * Fills one rival row from an ArenaRivalItemVO, links its figure to the rival's own data store,
 * and wires the Battle button to emit the stored rival.
 */
using FC.UI;
using UnityEngine;

// One rival of a small arena (ArenaRivalItemVO): name, level, might, leader figure and cost; "Battle" emits "ClickBattle"(rival).
public class ArenaRivalItemDataLink : UIDataLink
{
	ArenaRivalItemVO rival_;

	public override void OnDataChanged(object data)
	{
		rival_ = data as ArenaRivalItemVO;
		UINode node = GetComponent<UINode>();
		if (rival_ == null) return;
		node.GetUINode("RivalName").SetData(rival_.name);
		node.GetUINode("RivalLevel").SetData(rival_.level);
		node.GetUINode("RivalMight").SetData(rival_.points);
		// Shows the count of the first cost entry, or 0 when GDSUtil reports no cost data.
		node.GetUINode("RivalCost").SetData(GDSUtil.IsHaveCostData(rival_.cost) ? rival_.cost[0].count : 0);
		UIReference card = node.GetUINode("RivalCard") as UIReference;
		// The figure binds to the store named by dsName at its root path.
		UIDataLinkFigure.Link(card.refObject, rival_.dsName, string.Empty);
		UIEventListener.Get(node.GetUINode("Battle").gameObject).onClick = OnClickBattle;
	}

	void OnClickBattle(GameObject go)
	{
		actions.Emit<ArenaRivalItemVO>("ClickBattle", rival_);
	}
}

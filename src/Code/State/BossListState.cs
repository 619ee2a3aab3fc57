/*
 * OnEnter creates the list store, links the list widget to its "bosses" field and requests the
 * list. The reply is stored whole, and its bosses count is kept so that OnItemClick knows how many
 * rows to visit. OnLeave removes the screens and the store.
 */
using FC.State;
using FC.UI;
using Newtonsoft.Json.Linq;
using UnityEngine;

// The DragonKing boss list: asks the server for the bosses, lists them (BossListLink), marks the one chosen and fights it.
public class BossListState : GameState
{
	public const string StateName = "bosslist";
	public const string DataStore_BossList = "DataStore_BossList";

	public int bossCount;
	UIScreen screen_;

	public override string id { get { return StateName; } }

	protected override void OnEnter(object data)
	{
		bossCount = 0;
		CreateDataStoreJson(DataStore_BossList);
		screen_ = CreateScreen(StateName);
		BossListLink.Link(screen_.GetUINode("BossList"), DataStore_BossList, "bosses").SetParent(this);
		UIEventListener.Get(screen_.GetUINode("CloseBtn").gameObject).onClick = OnCloseClick;
		PushScreen(screen_);
		SendBossListMsg();
	}

	protected override void OnLeave()
	{
		ClearScreensCreated();
		DeleteDataStore(DataStore_BossList);
	}

	public override bool OnNetEvent(string id, JToken data)
	{
		// Replies that arrive while the state is hidden are not handled, so the store is left
		// untouched.
		if (id != "getBossList" || !isShow)
		{
			return false;
		}
		JArray bosses = data["bosses"] as JArray;
		bossCount = bosses != null ? bosses.Count : 0;
		GetDataStore(DataStore_BossList).SetValue(string.Empty, data);
		return true;
	}

	public void SendBossListMsg()
	{
		SendRequest(GetRequest("getBossList"));
	}

	public void OnItemClick(int index)
	{
		// For example, index 2 of 4 rows shows mark 2 and hides marks 0, 1 and 3; a row without a
		// mark node is skipped.
		for (int i = 0; i < bossCount; i++)
		{
			UINode mark = screen_.GetUINode("BossList[" + i + "]:boss_selected");
			if (mark != null) mark.gameObject.SetActive(i == index);
		}
	}

	public void OnBossBattle(int battleId)
	{
		GameStateVersus.BattleVersusPVE(battleId, BattleSceneType.CommonBossScene);
	}

	void OnCloseClick(GameObject go)
	{
		PopState();
	}
}

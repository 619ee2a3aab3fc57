/*
 * The dialog opens only when it is not already shown and the pref is 0. Later just pops it, so it
 * can come back. Rate opens the config's app URL and then, like Never, sets the pref to 1, which
 * stops further openings.
 */
using FC.State;
using FC.UI;
using UnityEngine;

// "AppIRater": asks the player to rate the game, at most until they rate it or say never.
public class GameStateRate : GameState
{
	public const string StateName = "AppIRater";
	public const string RATED_PREF = "app_irater_done";

	public override string id { get { return StateName; } }
	public override bool HidePrevious { get { return false; } }

	public void OpenAppIRaterDlg()
	{
		if (!isShow && PlayerPrefs.GetInt(RATED_PREF, 0) == 0) PushState(StateName);
	}

	protected override void OnEnter(object data)
	{
		PushScreen(CreateScreen("ScreenMask"), UIGroup.Dialog);
		UIScreen screen = CreateScreen(StateName);
		screen.GetUINode("RateDesc").SetData(StringUtil.GetString("rate.desc"));
		UIEventListener.Get(screen.GetUINode("RateBtn").gameObject).onClick = OnRate;
		UIEventListener.Get(screen.GetUINode("LaterBtn").gameObject).onClick = go => PopState();
		UIEventListener.Get(screen.GetUINode("NeverBtn").gameObject).onClick = OnNever;
		PushScreen(screen, UIGroup.Dialog);
	}

	protected override void OnLeave()
	{
		ClearScreensCreated();
	}

	void OnRate(GameObject go)
	{
		Application.OpenURL(AppMgr.Instance.GetAppUrl());
		OnNever(go);
	}

	void OnNever(GameObject go)
	{
		PlayerPrefs.SetInt(RATED_PREF, 1);
		PopState();
	}
}

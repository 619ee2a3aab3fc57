/*
 * Shows a dialog for refreshing a small arena, with a countdown, a gem cost and a tip. OnEnter
 * reads the arena data and wires the countdown and buttons. ShowDialogContent then picks the
 * starting tip from the elapsed time. If the wait has already passed, it sends the refresh request
 * straight away, and the dialog screen is not pushed. Either button path ends with the state
 * popped, directly or when the "refreshSmallArena" net event arrives.
 */
using System;
using UnityEngine;
using FC.State;
using FC.UI;
using Newtonsoft.Json.Linq;
using FC.Net;

class GameStateSmallArenaRefresh : GameState
{
	public const string StateName = "SmallArenaRefresh";	
	
	private DownCounting go_timer = null;
	private SmallArenaVO smallArenaData = null;
	private UILabel gemsNum = null;
	private UILabel descTip = null;
	/// <summary>
	/// Set when the wait expired before the dialog opened, so OnEnter skips pushing the dialog
	/// screen; OnLeave resets it.
	/// </summary>
	private bool exitNow = false;
	
	private UIScreen backMaskScreen;
	
	public GameStateSmallArenaRefresh()
	{
	}
	
	public override string id
	{
		get { return StateName; }
	}
	
	public override bool HidePrevious
	{
		get { return false; }
	}
	
	public override void Initialize()
	{
	}
	
	public override void Dispose()
	{
		base.Dispose();
	}
	
	protected override void OnEnter(object data)
	{
		smallArenaData = data as SmallArenaVO;
		
		UIScreen screen = CreateScreen(StateName);
		
		gemsNum = screen.GetUINode("GemNum") as UILabel;
		descTip = screen.GetUINode("TipDesc") as UILabel;
		UIPanel downcount = screen.GetUINode("DownCount") as UIPanel;
		go_timer = downcount.GetComponent<DownCounting>();
		go_timer.updateHandler += OnBeat;
		
		UINode closeBtn = screen.GetUINode("CloseBtn");
		UIEventListener listener = UIEventListener.Get(closeBtn.gameObject);
		listener.onClick = OnClickCloseBtn;
		
		UINode refreshBtn = screen.GetUINode("Refresh");
		listener = UIEventListener.Get(refreshBtn.gameObject);
		listener.onClick = OnClickRefreshBtn;
		
		UILabel LabelRefresh = screen.GetUINode("RefreshValue") as UILabel;
		string refresh =  StringUtil.GetString("confirmDialog.refresh");
		LabelRefresh.SetData(refresh);
		
		ShowDialogContent();
		ShowMask(true);
		
		if(!exitNow)
		{
			PushScreen(screen, UIScreen.Layer.DIALOG);
		}
	}
	
	protected override void OnLeave()
	{
		ClearScreensCreated();
		exitNow = false;
	}
	
	public override bool OnNetEvent(string id, JToken data)
	{	
		switch(id)
		{
		case "refreshSmallArena":
			// The reply to the refresh request closes this dialog.
			PopState();
			return false;
		}
		return false;
	}
	
	private void ShowMask(bool show)
	{
		if (show)
		{	
			backMaskScreen = CreateScreen("ScreenMask");
			PushScreen(backMaskScreen, UIScreen.Layer.DIALOG);
		}
		else
		{
			RemoveScreen("ScreenMask", UIScreen.Layer.DIALOG);
		}
	}
	
	private void OnClickCloseBtn(GameObject obj)
	{ 
		PopState();
	}
	
	private void ShowTip(int tipId)
	{
		string tip = StringUtil.GetString("Arena.refresh.tip."+tipId, go_timer.GetFormatTimer());
		descTip.SetData(tip);
		
		// The gem cost appears only with tip 2, while the countdown is still running; tips 1 and 3
		// show 0.
		gemsNum.SetData(tipId == 2 ? smallArenaData.refreshGems : 0);
	}
	
	public void OnBeat(object sender, SimpleEventArgs args)
	{
		// DownCounting raises this on each tick: tip 2 while seconds remain, tip 3 once the count
		// reaches zero.
		int tipId = go_timer.timeSecs > 0 ? 2 : 3;		
		ShowTip(tipId);
	}
	
	private void OnClickRefreshBtn(GameObject obj)
	{
		// With no time left the refresh is treated as timed out, so RefreshSmallArena skips the
		// gem check.
		RefreshSmallArena(go_timer.timeSecs <= 0);
	}		
	
	private void ShowDialogContent()
	{		
		if(smallArenaData == null)
		{
			return;
		}
		
		if(smallArenaData.refreshTime <= 0)
		{
			ShowTip(1);
			return;
		}			

		DateTime start = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
		// Current Unix time in whole seconds, in the same terms as smallArenaData.timestamp.
		int nowTime = Convert.ToInt32((DateTime.UtcNow - start).TotalSeconds);
		int alreadyTime = nowTime - smallArenaData.timestamp;
		
		if(alreadyTime >= smallArenaData.refreshTime)
		{
			RefreshSmallArena(true);
			exitNow = true;
			return;
		}
			
		// Example: refreshTime 600 with 200 seconds elapsed starts the countdown at 400.
		go_timer.timeSecs = smallArenaData.refreshTime - alreadyTime;
		ShowTip(2);
	}
	
	private void RefreshSmallArena(bool timeOut)
	{
		int gems = PlayerInfoUtil.gems;
						
		// A timed-out refresh is free; otherwise the player must hold at least refreshGems.
		if(timeOut || gems >= smallArenaData.refreshGems)
		{
			Request req = GameState.GetRequest("refreshSmallArena");
			req.AddData("bigArena", smallArenaData.bigArena);
			req.AddData("childArena", smallArenaData.childId);
			GameState.SendRequest(req, null);
		}
		else
		{
			// Too few gems: the dialog closes, a "payouts" request is sent and the buy-gem sound
			// plays.
			PopState();
			
			Request req  = GameState.GetRequest("payouts");
			GameState.SendRequest(req, null);		
			SoundHelper.PlaySFX("UI/BuyGem", 1);		
		}
	}	
}

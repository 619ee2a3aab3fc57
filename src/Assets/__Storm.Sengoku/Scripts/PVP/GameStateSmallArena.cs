/*
 * Runs the small-arena PVP screen as a game state. OnEnter takes a FightingRoomVO, keeps its
 * big-arena id, builds the screen, fills the labels and timers, and fills the rival grid through
 * named data stores. Server responses in OnNetEvent replace the room data and rebuild the middle
 * panel, the rival grid and the top deck info. Menu and button handlers send requests or push
 * other states. OnContinued asks the server for fresh room data whenever the player comes back
 * from one of those states.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using FC;
using FC.DS;
using FC.State;
using FC.Net;
using FC.UI;


public class GameStateSmallArena : GameState
{
	public const string StateName = "smallArena";
	
	/// <summary>
	/// Current room snapshot, replaced by each refresh or enter response; most handlers return
	/// early while it is null.
	/// </summary>
	private FightingRoomVO fightingRoomData = null;
	/// <summary>
	/// Taken from the room data in OnEnter and written back onto every re-parsed room, so later
	/// requests keep using the id the state was entered with.
	/// </summary>
	private int bigArenaID = 0;
	/// <summary>
	/// Highest number of per-rival data stores created so far; it only grows, so
	/// UnregisterDataStore deletes them all. For example, 5 rivals and then a refresh with 3 keeps
	/// it at 5, and stores 0 to 4 are deleted.
	/// </summary>
	private int rivalCardDsNum = 0;
	
	private UIGrid rivalList = null;
	private UISpriteAtlas deckRankSprite = null;
	private UILabel deckATK = null;
	private UILabel deckHP = null;
	private UILabel ticketNum = null;
	
	private UILabel deckRankLabel = null;
	private UILabel arenaName = null;
	private UILabel mightValue = null;
	private UILabel rankValue = null;
	private UILabel victoryValue = null;
	private UILabel defeatValue = null;
	private UILabel streakValue = null;
	private UILabel streakBonus = null;
	private UILabel periodValue = null;
	private UILabel streakTimer = null;
	/// <summary>
	/// go_timer is the DownCounting already on the streak label, while period_Timer is added to the
	/// period label in OnEnter.
	/// </summary>
	private DownCounting go_timer = null;
	private DownCounting period_Timer = null;   

	/// <summary>
	/// Per-rival stores are named DataStore_RivalCards plus the rival's index, such as
	/// "DataStoreRivalCards0".
	/// </summary>
	public string DataStore_ArenaRivals = "DataStoreArenaRivals";
	public string DataStore_RivalCards = "DataStoreRivalCards";
	
	public GameStateSmallArena()
	{
		
	}
	
	public override string id
	{
		get { return StateName; }
	}

	public override void Initialize()
	{
	}

	public override void Dispose()
	{
		base.Dispose();
	}
	
	/// <summary>
	/// Returns true only for the three ids handled here. The refresh case checks for null room
	/// data, while the enter case does not and also shows the rival list again.
	/// </summary>
	public override bool OnNetEvent(string id, Newtonsoft.Json.Linq.JToken data)
	{
		switch(id)
		{
		case "getArenaRankList":
			ArenaRankingListVO rankingListData = JSON.ParseObject<ArenaRankingListVO>(data.ToString());
			rankingListData.mergeSelfData();
			GameState.PushState("PVPRanking", rankingListData); 
			return true;
		case "refreshSmallArena":
			fightingRoomData = JSON.ParseObject<FightingRoomVO>(data.ToString());
			if(fightingRoomData != null)
			{
				fightingRoomData.FixData();
				fightingRoomData.smallArena.bigArena = bigArenaID;
			}
			SetMiddlePanelContent();
			SetAllRivals();
			ShowTopInfo();
			return true;
		case "enterSmallArena":
			fightingRoomData = JSON.ParseObject<FightingRoomVO>(data.ToString());
			fightingRoomData.FixData();
			fightingRoomData.smallArena.bigArena = bigArenaID;
			SetMiddlePanelContent();
			ShowRivalList(true);
			SetAllRivals();
			ShowTopInfo();
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Expects a FightingRoomVO with smallArena set, because the big-arena id is read from it at
	/// once.
	/// </summary>
	protected override void OnEnter(object data)
	{
		SoundHelper.SaveCurrentBG();	
		SoundHelper.PlayBG("MUS/Guild/BossBattle", true, 1);				
		
		fightingRoomData = data as FightingRoomVO;
		bigArenaID = fightingRoomData.smallArena.bigArena;
		
		RegisterDataStore();
		
		// The UI nodes and the period timer must be fetched before SetMiddlePanelContent and
		// ShowTopInfo run, since both write straight into them.
		UIScreen screen = CreateScreen(StateName);
		
		SetMenuAndBg();
		
		PushScreen(screen, UIScreen.Layer.MAIN);
		
		arenaName = screen.GetUINode("ArenaName") as UILabel;
		mightValue = screen.GetUINode("MightValue") as UILabel;
		rankValue = screen.GetUINode("RankValue") as UILabel;
		victoryValue = screen.GetUINode("VictoryValue") as UILabel;
		defeatValue = screen.GetUINode("DefeatValue") as UILabel;
		streakValue = screen.GetUINode("StreakValue") as UILabel;
		streakBonus = screen.GetUINode("StreakBonus") as UILabel;
		periodValue = screen.GetUINode("PeroidValue") as UILabel;
		streakTimer = screen.GetUINode("StreakTimer") as UILabel;
		deckRankLabel = screen.GetUINode("PartyRankLabel") as UILabel;
		go_timer = streakTimer.GetComponent<DownCounting>();
		go_timer.updateHandler += OnChainTimerBeat;
		
		// A new DownCounting is added to the period label each time the state is entered.
		period_Timer = periodValue.gameObject.AddComponent<DownCounting>();
		period_Timer.updateHandler += OnPeriodTimerBeat;
		
		SetMiddlePanelContent();
		
		deckRankSprite = screen.GetUINode("RankValueIcon") as UISpriteAtlas;
		deckHP = screen.GetUINode("HpValue") as UILabel;
		deckATK = screen.GetUINode("AtkValue") as UILabel;
		
		ticketNum = screen.GetUINode("TicketValue") as UILabel;		
		ShowTopInfo();
		
		rivalList = screen.GetUINode("RivalList") as UIGrid;
		
		ShowRivalList(true);
		SetAllRivals();
		
		UINode gotoChromeBtn = screen.GetUINode("GoHomeBtn");
		UIEventListener listener = UIEventListener.Get(gotoChromeBtn.gameObject);
		listener.onClick = OnGotoChrome;
		
		UINode AddStreakOneDay = screen.GetUINode("AddStreak1Day");
		listener = UIEventListener.Get(AddStreakOneDay.gameObject);
		listener.onClick = OnClickAddStreakOneDay;
	}
	
	private void SetMenuAndBg()
	{
		GameStateMenu.MenuData menu = new GameStateMenu.MenuData();
		menu.AddMenuItem("party", "sidebar.chrome.party", null, OnClickParty);
		menu.AddMenuItem("arena_reward", "sidebar.arena.rewards", null, GotoRewardsDialog); 
		menu.AddMenuItem("ladder", "sidebar.arena.ladder", null, GetRankingData); 
		menu.AddMenuItem("refresh", "sidebar.arena.refresh", null, OnGotoRefreshPrompt); 
		menu.AddMenuItem("back", "sidebar.common.back", null, GotoArena);
		
		menu.bShowBuyGems = true;
		
		GameState.ActiveState("menu", menu);
		GameState.ActiveState("Background", "Art/Common/background/common_bg_arena");
	}
	
	private void OnClickParty(GameStateMenu.MenuDataItem item)
	{
		GameState.PushState("MainParty", new GameStateBaseParty.PartyParam(DeckProxy.PartyType.ARENA));
	}
	
	//显示顶部的card信息
	private void ShowTopInfo()
	{
		// Sums HP and ATK over the cards in the arena party, takes the rank sprite name from their
		// stars, and shows the player's ticket count.
		List<DeckItemVO> list = PartyUtil.GetCardsInDeck(DeckProxy.PartyType.ARENA);
		int hp = PartyUtil.GetSumByProperty("HP", list);
		int atk = PartyUtil.GetSumByProperty("ATK", list);
		string rank = PartyUtil.GetDeckRankByStar(DeckProxy.PartyType.ARENA, list);
		
		deckRankSprite.spriteName = rank;
		deckHP.SetData(hp);
		deckATK.SetData(atk);
		
		ItemData item = ItemUtil.GetItemData(ItemTemplateValue.ItemType.ITEM_TICKET);
		ticketNum.SetData(item.itemCount);
	}
	
	/// <summary>
	/// Undoes OnEnter: pops the screen, deletes every data store this state made and turns off the
	/// menu.
	/// </summary>
	protected override void OnLeave()
	{
		SoundHelper.PlayDefaultBG();		
		PopScreen(UIScreen.Layer.MAIN);
		
		UnregisterDataStore();
		
		DisableState("menu");
	}

	/// <summary>
	/// Runs on returning from a pushed state such as party, rewards or ranking. It re-sends
	/// enterSmallArena, and the response rebuilds the whole screen through OnNetEvent.
	/// </summary>
	protected override void OnContinued(string prevID)
	{
		SetMenuAndBg();
		
		SoundHelper.PlayBG("MUS/Guild/BossBattle", true, 1);  		

		if(fightingRoomData != null)
		{
			//刷新	
			Request req = GameState.GetRequest("enterSmallArena");
			req.AddData("bigArena", bigArenaID);
			req.AddData("childArena", fightingRoomData.smallArena.childId);
			GameState.SendRequest(req, null);
		}
	}
	
	//显示list
	private void ShowRivalList(bool beShow)
	{
		if(rivalList)
		{
			rivalList.gameObject.SetActive(beShow);
		}
	}
	
	//destroy之前显示的对手
	private void DestroyAllRivals()
	{		
		if(rivalList == null)
		{
			return;
		}
		
		// Setting count to 0 empties the grid; CreateAllRivals fills it again through the list
		// link.
		rivalList.count = 0;
	}	
	
	//显示对手	
	private void CreateAllRivals()
	{
		if(fightingRoomData == null)
		{
			return;
		}
		
		int count = 0;
		
		ArenaRivalItemList rivalsList = new ArenaRivalItemList();
		
		foreach(ArenaRivalItemVO rival in fightingRoomData.rivals)
		{
			string name = DataStore_RivalCards + count.ToString();			
			
			DataStore dsRes = GetDataStore(name);
			if(dsRes == null)
			{
				CreateDataStoreClass<DeckItemVO>(name);
			}
			
			DeckItemVO card = GDSUtil.GetCard(rival.leader);
			dsRes = GetDataStore(name);
			dsRes.SetValue(string.Empty, card);
			count += 1;
			
			rival.dsName = name;

			rivalsList.list.Add(rival);
		}

		if(count > rivalCardDsNum)
		{
			rivalCardDsNum = count;
		}

		InitDataStore(rivalsList);
		UICustomListLink link = UICustomListLink.Link<ArenaRivalItemDataLink>(rivalList, DataStore_ArenaRivals, "list");
		link.actions.On<ArenaRivalItemVO>("ClickBattle", OnBattle);
	}

	/// <summary>
	/// Clearing must come before creating so the grid never holds old and new rivals at once.
	/// </summary>
	private void SetAllRivals()
	{
		DestroyAllRivals();
		CreateAllRivals();
	}
	
	private void RegisterDataStore()
	{
		CreateDataStoreClass<ArenaRivalItemList>(DataStore_ArenaRivals);
	}
	
	private void UnregisterDataStore()
	{		
		DeleteDataStore(DataStore_ArenaRivals);
		
		for(int i = 0; i < rivalCardDsNum; i++)
		{
			DeleteDataStore(DataStore_RivalCards + i.ToString());
		}
	}
	
	private void InitDataStore(ArenaRivalItemList rivalsList)
    {
		DataStore ds = GetDataStore(DataStore_ArenaRivals);
        ds.SetValue("list", rivalsList.list);
    }
	
	private void GotoRewardsDialog(GameStateMenu.MenuDataItem item)
	{
		GameState.PushState("PVPReward", fightingRoomData.smallArena);
	}
	
	private void GetRankingData(GameStateMenu.MenuDataItem item)
  	{ 
		if(fightingRoomData == null)
		{
			return;
		}
		
		//刷新	
		Request req = GameState.GetRequest("getArenaRankList");
		req.AddData("bigArena", fightingRoomData.smallArena.bigArena);
		req.AddData("childArena", fightingRoomData.smallArena.childId);
		GameState.SendRequest(req, null);
  	}

	private void OnGotoRefreshPrompt(GameStateMenu.MenuDataItem item)
	{
		if(fightingRoomData == null)
		{
			return;
		}
		
		// The refresh screen opens only when canRefresh is exactly 1; any other value makes this
		// menu item do nothing.
		if(fightingRoomData.smallArena.canRefresh == 1)
		{
			GameState.PushState("SmallArenaRefresh", fightingRoomData.smallArena);
		}
	}

	//设置游戏界面内容
	private void SetMiddlePanelContent()
	{
		if(fightingRoomData == null)
		{
			return;
		}

		SmallArenaVO smallArenaData = fightingRoomData.smallArena;
		
		arenaName.SetData(smallArenaData.name);
		mightValue.SetData(smallArenaData.points);
		// Negative ranks are shown as 0, so -1 displays as 0.
		rankValue.SetData(Mathf.Max(0, smallArenaData.rank));
		victoryValue.SetData(smallArenaData.win);
		defeatValue.SetData(smallArenaData.fail);
		String arenaStreak = StringUtil.GetString("Arena.streak") + " " + smallArenaData.streak;
		
		streakValue.SetData(arenaStreak);
		streakBonus.SetData("+" + smallArenaData.streakBonus + "%");
		
		// The formatted text is shown once here; after that the period timer keeps it updated
		// through OnPeriodTimerBeat.
		string timer = DownCounting.FormatDowncount(smallArenaData.downCount, false);
		periodValue.SetData(timer);
		
		String deckRank = StringUtil.GetString("common.deckRank");
		deckRankLabel.SetData(deckRank);
		
		period_Timer.gameObject.SetActive(true);
		period_Timer.timeSecs = smallArenaData.downCount;
		
		// chainEnd decides whether the streak timer is shown and what it counts down from.
		OnUsingItem(smallArenaData.chainEnd);
	}
	
	/// <summary>
	/// Chooses how to start a battle from the rival's cost. With no cost data, the battle starts at
	/// once. Otherwise only the first cost entry is used. For an item, a positive result from
	/// CanPurchaseItem starts the battle, and any other result opens a confirm prompt that starts
	/// it on OK. For a resource, a positive result starts the battle; otherwise gems send a
	/// "payouts" request and souls show a tip dialog.
	/// </summary>
	public void OnBattle(ArenaRivalItemVO rivalData)
	{

		if(fightingRoomData == null || rivalData == null)
		{
			return;
		}
		
		SoundHelper.PlaySFX("UI/Button/Tap", 1);
		string bigArena = fightingRoomData.smallArena.bigArena.ToString();
		string childArena = fightingRoomData.smallArena.childId.ToString();
		
		if(!GDSUtil.IsHaveCostData(rivalData.cost))
		{
			GameStateVersus.BattleVersusPVP(rivalData.uid, bigArena, childArena);
			return;
		}
		
		// type and subType are strings and are parsed as integers here.
		int consumeType = int.Parse(rivalData.cost[0].type);
		int consumeIndex = int.Parse(rivalData.cost[0].subType);
		
		if (consumeType == (int)ItemTemplateValue.ItemType.ITEM)
		{
			int lackCount = PropertyUtil.CanPurchaseItem(consumeIndex, rivalData.cost[0].count);
			
			if(lackCount > 0)
			{
				GameStateVersus.BattleVersusPVP(rivalData.uid, bigArena, childArena);
			}
			else
			{
				UseItemConfirmingData data = new UseItemConfirmingData(consumeIndex, string.Empty, rivalData.cost[0].count, false, delegate(bool ok) {
					if(ok)
					{
						GameStateVersus.BattleVersusPVP(rivalData.uid, bigArena, childArena);
					}
				}, UseItemConfirmingData.UserItemType.NormalType);
				GameState.PushState("UserItemPrompt", data);	
			}
		}
		else if (consumeType == (int)ItemTemplateValue.ItemType.RES)
		{
			int lackCount = PropertyUtil.CanPurchaseRes(consumeIndex, rivalData.cost[0].count);
			
			if(lackCount > 0)
			{
				GameStateVersus.BattleVersusPVP(rivalData.uid, bigArena, childArena);
			} 
			else if(consumeIndex == (int)ItemTemplateValue.ResType.GEM)
			{ 	
				Request req  = GameState.GetRequest("payouts");
				GameState.SendRequest(req, null);			
				SoundHelper.PlaySFX("UI/BuyGem", 1);
			}
			else if(consumeIndex == (int)ItemTemplateValue.ResType.SOUL) //soul
			{
				string contentTip = StringUtil.GetString("common.needMoreGold.Tip");
				ConfirmDialogeData confirmData = new ConfirmDialogeData(contentTip, string.Empty,
				                                                        ConfirmDialogeData.ButtonFlag.OK,
				                                                        null,false, 0);
				GameState.PushState("confirmDialoge", confirmData);		 				
			}		
		}
	}

	private void OnClickAddStreakOneDay(GameObject obj)
	{
		SoundHelper.PlaySFX("UI/Button/Tap", 1);
		// Asks the player to spend 1 HEART, with the confirm forced. On OK it re-sends
		// enterSmallArena so the response refreshes the streak shown.
		UseItemConfirmingData data = new UseItemConfirmingData((int)ItemTemplateValue.ResType.HEART, string.Empty, 1, true, delegate(bool ok) {
			if(ok && fightingRoomData != null)
			{
				Request req = GameState.GetRequest("enterSmallArena");
				req.AddData("bigArena", bigArenaID);
				req.AddData("childArena", fightingRoomData.smallArena.childId);
				GameState.SendRequest(req, null);
			}
		}, UseItemConfirmingData.UserItemType.NormalType);
		data.bForceConfirm = true;
		GameState.PushState("UserItemPrompt", data);
	}

	/// <summary>
	/// Each tick redraws the streak label; at 0 the timer is hidden through OnUsingItem(0).
	/// </summary>
	public void OnChainTimerBeat(object sender, SimpleEventArgs args)
	{	
		_UpdateTimer();
		
		if(go_timer.timeSecs == 0) {
			OnUsingItem(0);
		}
	}
	
	public void OnPeriodTimerBeat(object sender, SimpleEventArgs args)
	{
		if(period_Timer != null)
		{
			periodValue.SetData(period_Timer.GetFormatTimerWithDay());
		}
	}
	
	private void _UpdateTimer()
	{
		if(streakTimer != null)
		{
			streakTimer.SetData(go_timer.GetFormatTimerWithDay());		
			// Under 3600 seconds the label turns red and otherwise cyan, so 3599 is red and 3600
			// is cyan.
			streakTimer.color = go_timer.timeSecs < 3600 ? Color.red : Color.cyan;		
		}
	}
	                            
	/// <summary>
	/// A chainEnd above 0 shows the streak timer and sets it to that many seconds; 0 or a negative
	/// value hides it.
	/// </summary>
	public void OnUsingItem(int chainEnd)
	{
		bool beEffecting = chainEnd > 0;	
		streakTimer.gameObject.SetActive(beEffecting);
		
		if(beEffecting)
		{
			go_timer.timeSecs = chainEnd;
			_UpdateTimer();
		}
	}

	/// <summary>
	/// Reads arenaLock from the "playerinfo" store. A value of 0 shows the locked tip and stops;
	/// any other value sends a getBigArena request.
	/// </summary>
	private void GotoArena(GameStateMenu.MenuDataItem item)
	{
		DataStore ds = GameState.GetDataStore("playerinfo");
		Newtonsoft.Json.Linq.JObject jsDetail = ds.GetValue(string.Empty) as Newtonsoft.Json.Linq.JObject;			
		int arenaLock = jsDetail.Value<int>("arenaLock");		
		if(0 == arenaLock)
		{	
			string contentTip = StringUtil.GetString("pvp.locked.tip");
			ConfirmDialogeData confirmData = new ConfirmDialogeData(contentTip, "Failed",
			                                                        ConfirmDialogeData.ButtonFlag.OK,
			                                                        null,false, 0);
			GameState.PushState("confirmDialoge", confirmData);
			return;				
		}
		
		Request req  = GameState.GetRequest("getBigArena");
		GameState.SendRequest(req, null);
	}
	
	/// <summary>
	/// Plays the tap sound and switches to the chrome state.
	/// </summary>
	private void OnGotoChrome(GameObject obj)
	{
		SoundHelper.PlaySFX("UI/Button/Tap", 1);
		GameState.GotoState("chrome", null, true);
	}
}

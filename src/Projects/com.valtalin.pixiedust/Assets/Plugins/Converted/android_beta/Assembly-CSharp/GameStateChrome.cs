/*
 * Drives the home screen state. On enter it loads the "homepage" scene, builds the chrome UI
 * screen, wires click and press handlers, fills a leaders data store, and activates the menu and
 * chat states; OnLeave undoes these steps. While the screen is shown, OnUpdate sends a throttled
 * "updateSeed" request carrying the highest known mail ids. OnNetEvent reacts to server replies by
 * opening the arena or guild views, refreshing login messages, the beginner-offer button or the
 * mini-game banner. The request timer, the last banner path and whether the beginner offer was
 * auto-shown are static, so they persist across entries to this state.
 */
using FC;
using UnityEngine;
using FC.Net;
using FC.DS;
using FC.UI;
using FC.State;
using FC.Scene;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using Newtonsoft.Json;
using PrivetorLab.ADS;

class GameStateChrome: GameState
{
    /// <summary>
    /// Wrapper put into a data store so the leader portrait link can bind to the path "leaders[0]".
    /// </summary>
    public class Leaders
    {
        public List<DeckItemVO> leaders = new List<DeckItemVO>();
    }

	/// <summary>
	/// Returned by id and used by EmitAllUnreadCound to find this state's registered instance.
	/// </summary>
	public const string StateName = "chrome";
    /// <summary>
    /// Name of the store created in InitDataStore, read by the leader portrait and
    /// ChromeController, and deleted in OnLeave.
    /// </summary>
    public const string DataStoreLeaders = "DataStoreLeaders";
    float curApNum = 0f;
    float curBpNum = 0f;
    float maxApNum = 0f;
    float maxBpNum = 0f;
    /// <summary>
    /// Counts entries made outside the first-time experience; OnEnter compares it with 3.
    /// </summary>
    int enterCount = 0;
    UINode settingNode;
    UINode noticeNode;
    UINode inventoryNode;
    UINode mailNode;
    UINode achievementNode;
    UINode beginnerOfferNode;
    UIReference m_miniGameRef;

    public override string id
    {
        get
        {
            return StateName;
        }
    }
    public override void Initialize()
    {
    }

    /// <summary>
    /// Fetches the registered chrome state through the state manager and refreshes its mail badge,
    /// so other code can update the count without holding this instance.
    /// </summary>
    public static void EmitAllUnreadCound()
    {
        GameStateChrome state = Facade.Instance.stateManager.GetState(StateName) as GameStateChrome;
        state.UpdateCount();
    }

    public override void Dispose()
    {
        base.Dispose();
    }

    /// <summary>
    /// Returns true when the event is consumed here; "globalInfoUpdate" returns false after
    /// updating the button, so the event is not reported as consumed.
    /// </summary>
    public override bool OnNetEvent(string id, JToken data)
    {
        switch (id)
        {
            case "getBigArena":
                BigArenaVO bigArena = JSON.ParseObject<BigArenaVO>(data.ToString());
                bigArena.FixData();
                GameState.GotoState("arenaLobby", bigArena);
                return true;
            case "getMsg":
                // The static update keeps the messages even before the panel link exists; the
                // panel is refreshed only once OnEnter has linked it.
                LoginMessageDataLink.UpdateSysMsg(data);
                if(null != m_LoginMessageDataLink)
                {
                    m_LoginMessageDataLink.RefreshInfo();
                }
                return true;
            case "globalInfoUpdate":
                if (beginnerOfferNode != null)
                {
                    bool haveOffer = GlobalInfoUtil.haveBeginOffer;
                    beginnerOfferNode.gameObject.SetActive(haveOffer);
                    // The click handler is attached here as well, because OnEnter attaches it only
                    // if an offer existed at that moment.
                    UIEventListener.Get(beginnerOfferNode.gameObject).onClick = OnClickBeginnerOffer;
                }
                return false;
            case "getGuild":
                // The guild reply is ignored unless this screen is showing.
                if (!isShow)
                {
                    return false;
                }
                GuildVO vo = JSON.ParseObject<GuildVO>(data.ToString());
                // Any status other than GUILD_CLEAN opens GuildGate; GUILD_CLEAN opens GuildMain.
                if (vo.status != (int)PlayerGuildInfo.GuildStatus.GUILD_CLEAN)
                    GameState.GotoState("GuildGate", vo);
                else
                    GameState.GotoState("GuildMain", vo);
                return true;
            case "getAvailableMiniGame":
                {
                    // A missing or unparsable value becomes 0, which hides the banner.
                    int minigameID = Util.ParseInt( data["available_minigame"], 0 );
                    // Kept statically so OnEnter can show the banner again on a later entry.
                    GameStateMiniGame.miniGameID = minigameID;
                    ShowMiniGameBanner(minigameID);
                }
                return true;
                    
            default:
                return false;
        }

    }
    /// <summary>
    /// Path of the banner last loaded; an equal path skips reloading, and OnLeave clears it so the
    /// next entry reloads the image.
    /// </summary>
    static string s_miniGamePath = string.Empty;

    /// <summary>
    /// Returns early until OnEnter has set the banner reference, or while hidden. Example: id 4
    /// gives "ArtOTA/MiniGame/miniGameAD_4", loaded only if the last path differed; id 0 or less
    /// hides the banner.
    /// </summary>
    void ShowMiniGameBanner(int miniGameID)
    {
        if( null == m_miniGameRef  || !isShow)
        {
            return;
        }

        if (miniGameID > 0)
        {
            UINode bannerNode = m_miniGameRef.refObject.GetUINode("event_tex");
            string bannerPath = "ArtOTA/MiniGame/miniGameAD_" + miniGameID;
            if( s_miniGamePath != bannerPath)
            {
                s_miniGamePath = bannerPath;
                GameStateMiniGame.LoadImage(bannerPath, bannerNode);
            }
        }

        // Runs for every id, so the banner is shown for positive ids even when the image is not
        // reloaded.
        m_miniGameRef.gameObject.SetActive( miniGameID > 0 );

    }
    /// <summary>
    /// Stores the quest-party leaders under DataStoreLeaders; this must happen before the portrait
    /// link and OnSceneStart read that store.
    /// </summary>
    void InitDataStore()
    {
        Leaders l = new Leaders();
        l.leaders = PartyUtil.GetAllLeader(DeckProxy.PartyType.QUEST, false);

        DataStoreClass<Leaders> dataStore = CreateDataStoreClass<Leaders>(DataStoreLeaders);
        dataStore.SetValue("", l);
    }

    protected override void OnEnter(object data)
    {
        InitDataStore();
        SoundHelper.PlayDefaultBG();

        // Sends on entry only if 90 seconds have passed since the last request.
        ReqUpdateSeed();
        GameStateLoading.progress = 1.0f;
		GameStateLoading.smooth = 2.0f;

        // The scene loads asynchronously; OnSceneStart runs when it is ready and uses the leaders
        // store filled above.
        Coroutines.Run(LoadScene("homepage", OnSceneStart));

        UIScreen screen = CreateScreen(StateName);
        
        UINode levelNode = screen.GetUINode("Level");
        UIGeneralNodeLink.Link(levelNode, "playerinfo", "level", null);
      
        settingNode = screen.GetUINode("Settings");
        UIEventListener.Get(settingNode.gameObject).onClick = OnClickSettings;
        UIEventListener.Get(settingNode.gameObject).onPress = OnPressSetting;

        noticeNode = screen.GetUINode("NOTICE");
        UIEventListener.Get(noticeNode.gameObject).onClick = OnClickNotice;
        UIEventListener.Get(noticeNode.gameObject).onPress = OnPressNotice;

        achievementNode = screen.GetUINode("Achievement");
        UIEventListener.Get(achievementNode.gameObject).onClick = OnClickAchievement;
        UIEventListener.Get(achievementNode.gameObject).onPress = OnPressAchievement;

        beginnerOfferNode = screen.GetUINode("BeginnerOffer");

        // Without an offer the button is hidden and gets no handler here; a later
        // "globalInfoUpdate" can show it and attach one.
        if (GlobalInfoUtil.haveBeginOffer)
        {
            beginnerOfferNode.gameObject.SetActive(true);
            UIEventListener.Get(beginnerOfferNode.gameObject).onClick = OnClickBeginnerOffer;
        }
        else
        {
            beginnerOfferNode.gameObject.SetActive(false);
        }

        // Kept in a field so ShowMiniGameBanner can toggle it and reach its "event_tex" node.
        m_miniGameRef = screen.GetUINode("eventRef") as UIReference;

        {
            UINode refNode = m_miniGameRef.refObject;
            UINode eventNode = refNode.GetUINode("miniGameCkick");
            UIEventListener.Get(eventNode.gameObject).onClick = OnOpenMiniGame;
        }

        // Restores the banner from the id saved by an earlier "getAvailableMiniGame" reply.
        ShowMiniGameBanner(GameStateMiniGame.miniGameID);

        DataStoreJson dataStore = Facade.Instance.dataStoreManager.GetDataStore("playerinfo") as DataStoreJson;
        // The mail tip is optional; when it is absent, UpdateCount does nothing.
        m_MailTip = screen.GetUINode("mailTip");
        if (null != m_MailTip)
        {
            m_CountNode = m_MailTip.GetUINode("MailCount");
        }
        UpdateCount();

        UIProgressBar ap = screen.GetUINode("ApBar") as UIProgressBar;
        
        
        // The root value of the "playerinfo" store, read for the AP and BP fields.
        JObject obj = dataStore.GetValue("") as JObject;
        
        curApNum = obj.Value<float>("curAP");
        maxApNum = obj.Value<float>("maxAP");
        
        UIProgressBar bp = screen.GetUINode("BpBar") as UIProgressBar;
        curBpNum = obj.Value<float>("curBP");
        maxBpNum = obj.Value<float>("maxBP");

        UINode apbpNode = screen.GetUINode("ApBpBar");
        ChromeApBpDataLink.Link(apbpNode, "playerinfo", "", true);

        var profilePartNode = screen.GetUINode("ProfilePart");
        
        UIEventListener.Get(profilePartNode.gameObject).onClick = GoToPlayerInfoState;
        UIEventListener.Get(ap.gameObject).onClick = OnClickApBar;
        UIEventListener.Get(bp.gameObject).onClick = OnClickBpBar;
        
        inventoryNode = screen.GetUINode("Chrome_Inventory");
        UIEventListener.Get(inventoryNode.gameObject).onClick = OnClickInventory;
        UIEventListener.Get(inventoryNode.gameObject).onPress = OnPressInventory;

        UIReference leaderRef = screen.GetUINode("LeaderCard") as UIReference;
        UINode leaderNode = leaderRef.refObject;
        // Binds the portrait to the first leader in the store filled by InitDataStore.
        UIDataLinkPortrait.Link (leaderNode, DataStoreLeaders, "leaders[0]", -1);

        mailNode = screen.GetUINode("MAIL");
        UIEventListener.Get(mailNode.gameObject).onClick     = OnClickMail;
        UIEventListener.Get(mailNode.gameObject).onPress     = OnPressMail;

        UIReference loginMessageRef = screen.GetUINode("LoginMessageIReference") as UIReference;
        m_LoginMessageDataLink = LoginMessageDataLink.Link(loginMessageRef.refObject);

        SetMenu();

        PushScreen(screen, UIGroup.Screen);

        // Deferred to the next frame, after the screen has been pushed.
        Coroutines.NextFrame(CheckLoginRewardAndBeginnerOffer);

        SoundHelper.PlayAMB("AMB/Home/Human");

        // Entries during the first-time experience are not counted.
        if (!GameStateFTE.IsInFte)
        {
            enterCount++;
        }

        // The KADS call fires only when the count equals 3.
        if (enterCount == 3)
        {
            KADS.Chartboost();
        }
    }

    /// <summary>
    /// Static, so the automatic offer shows at most once while the process runs; the button still
    /// opens it on request.
    /// </summary>
    static bool beginnerOfferHaveShowed = false;
    void CheckLoginRewardAndBeginnerOffer()
    {
        if (GlobalInfoUtil.haveBeginOffer && !GameStateFTE.IsInFte && !beginnerOfferHaveShowed)
        {
            GameStateBeginnerOffer stateBegin = Facade.Instance.stateManager.GetState("BeginnerOffer") as GameStateBeginnerOffer;
            stateBegin.CheckBeginnerOffer();
            beginnerOfferHaveShowed = true;
        }
    }

    
    /// <summary>
    /// Time of the last updateSeed request in realtimeSinceStartup seconds; the large negative
    /// start makes the first check pass.
    /// </summary>
    static float m_updateSeedTime = -1e8f;
    public override void OnUpdate()
    {
        if (isShow)
        {
            ReqUpdateSeed();
        }
       
    }

    void ReqUpdateSeed()
    {
        if (GameStateFTE.IsInFte)
        {
            return;
        }

        // Example: last send at 100 s; at 150 s the gap is 50 and it returns; at 190.5 s the gap
        // is 90.5 and it sends.
        if (UnityEngine.Time.realtimeSinceStartup - m_updateSeedTime < 90f)
        {
            return;
        }


        // No request is sent while the mini-game state is shown.
        GameState state = Facade.Instance.stateManager.GetState("miniGame");
        if( null != state)
        {
            if (state.isShow )
            {
                return;
            }
        }
	
        // The timer is set before sending, and with needRetry false a failed request is not resent
        // until the next 90-second window.
        m_updateSeedTime = UnityEngine.Time.realtimeSinceStartup;

        Request request = GetRequest("updateSeed");
        request.needRetry = false;
        request.AddData("mailMaxId", MailManager.Instance.GetMaxID(GameStateMail.ECheckType.Messages));
        request.AddData("attachmentMaxId", MailManager.Instance.GetMaxID(GameStateMail.ECheckType.Attachment));
        // maxId is always sent as 0.
        request.AddData("maxId", 0);
        SendRequest(request);


    }
    /// <summary>
    /// Mail badge and its count label, found in OnEnter; UpdateCount skips its work while the badge
    /// is null.
    /// </summary>
    UINode m_MailTip;
    UINode m_CountNode;
    /// <summary>
    /// Zero or less hides the badge. Otherwise the badge pulses between full and 0.9 scale over one
    /// second, and the label shows the count capped as text: 5 shows "5", 12 shows "9+".
    /// </summary>
    void UpdateCount()
    {
        if (null == m_MailTip)
        {
            return;
        }

        int count = MailManager.Instance.GetAllUnreadCount();
        if ( count <= 0 )
        {
            UIHelper.Visiable(m_MailTip, false);
        }else
        {
            UIHelper.Visiable(m_MailTip, true);
            UITweenScale scale = UITweenScale.Begin(m_MailTip.gameObject, 1.0f, new Vector2(0.9f, 0.9f));
            scale.style = UITweener.Style.PingPong;
            string displayTxt = count <= 9 ? count.ToString() : "9+";
            m_CountNode.SetData(displayTxt);
        }
    }
    
    /// <summary>
    /// Arena and guild entries take delegates because they send this state's requests; the others
    /// pass handler names. OnEnter and OnContinued both call it.
    /// </summary>
    void SetMenu()
    {
        GameStateMenu.MenuData menu = new GameStateMenu.MenuData();
        menu.AddMenuItem("summon", "sidebar.chrome.summon", "GotoSummon", null, false, false);
        menu.AddMenuItem("quest", "sidebar.chrome.quest", "GotoQuest", null, false, false);
        menu.AddMenuItem("party", "sidebar.chrome.party", "GotoParty", null, false, false);
        menu.AddMenuItem("arena", "sidebar.chrome.arena", null, GotoArena, false, false);
        menu.AddMenuItem("shop", "sidebar.chrome.shop", "GotoShop", null, false, false);
        menu.AddMenuItem("guild", "sidebar.chrome.guild", null, GotoGuild, false, false);
        menu.bShowBuyGems = true;

        GameState.ActiveState("menu", menu);
        GameState.DisableState("Background");
        GameState.ActiveState("ChatDialoge", null);
    }

    /// <summary>
    /// Reverses OnEnter: unloads the scene, pops the screen, disables the menu and chat states and
    /// deletes the leaders store.
    /// </summary>
    protected override void OnLeave()
    {
        UnloadScene("homepage");

        s_miniGamePath = string.Empty;


        PopScreen(UIGroup.Screen);
 
        GameState.DisableState("menu");
        GameState.DisableState("ChatDialoge");
        
        DeleteDataStore(DataStoreLeaders);
    }

    /// <summary>
    /// ChromeController is added and initialised with the leaders store only when missing, so an
    /// existing controller is not initialised again; ScreenLayerSwing is likewise added only once.
    /// </summary>
    void OnSceneStart(SceneController sc)
    {
        FC.Debug.Log("Loading chrome scene ok");
        ChromeController cc = sc.gameObject.GetComponent<ChromeController>();

        if (cc == null)
        {
            cc = sc.gameObject.AddComponent<ChromeController>();
            cc.InitChrome(sc, GetDataStore(DataStoreLeaders));
        }

        if (sc.gameObject.GetComponent<ScreenLayerSwing>() == null)
        {
            sc.gameObject.AddComponent<ScreenLayerSwing>();
        }
    }

    /// <summary>
    /// Reapplies the menu when control returns from a state that was pushed on top.
    /// </summary>
    protected override void OnContinued(string prevID)
    {
		SetMenu ();
    }

    void GoToPlayerInfoState(GameObject obj)
    {
        SoundHelper.PlaySFX("UI/Button/Tap");
        PlayerInfo playerInfo = new PlayerInfo();
        playerInfo.useSpecialBack = false;
        GameState.GotoState("playerInfo", playerInfo);
    }

    /// <summary>
    /// Reads real-time AP; below the maximum it opens the item prompt with 2, at or above it shows
    /// the stamina confirmation.
    /// </summary>
    void OnClickApBar(GameObject obj)
    {
        SoundHelper.PlaySFX("UI/Button/Tap");
        curApNum = PlayerInfoUtil.curRealTimeAP;
        maxApNum = PlayerInfoUtil.maxAP;
        if (curApNum < maxApNum)
        {
            UseItemConfirmingData data = new UseItemConfirmingData(2);
            GameState.PushState("UserItemPrompt", data);
        }
        else
        {
            string promptMsg = StringUtil.GetString("chrome.stamina.confirmation");
            ConfirmDialogeData data = new ConfirmDialogeData(promptMsg);
            GameState.PushState("confirmDialoge", data);
        }
    }

    /// <summary>
    /// Same flow for BP, passing 1 to the item prompt and showing the mana confirmation.
    /// </summary>
    void OnClickBpBar(GameObject obj)
    {
        SoundHelper.PlaySFX("UI/Button/Tap");
        curBpNum = PlayerInfoUtil.curRealTimeBP;
        maxBpNum = PlayerInfoUtil.maxBP;
        if (curBpNum < maxBpNum)
        {
            UseItemConfirmingData data = new UseItemConfirmingData(1);
            GameState.PushState("UserItemPrompt", data);
        }
	    else
	    {
            string promptMsg = StringUtil.GetString("chrome.mana.confirmation");
            ConfirmDialogeData data = new ConfirmDialogeData(promptMsg);
            GameState.PushState("confirmDialoge", data);
	    }
    }

    void OnClickInventory(GameObject go)
    {
        SoundHelper.PlaySFX("UI/Button/Tap");
        GameState.GotoState("inventory", "fromChrome");
    }


    public static void GetLoginReward()
	{

	}

	void OnOpenMiniGame(GameObject obj)
	{
		GameStateMiniGame.OpenMiniGame();
	}

    /// <summary>
    /// An "arenaLock" value of 0 shows the locked tip; any other value requests "getBigArena",
    /// whose reply OnNetEvent turns into the arena lobby.
    /// </summary>
    public void GotoArena(GameStateMenu.MenuDataItem item)
    {
        DataStore dataStore = GetDataStore("playerinfo");
        JObject playerInfo = dataStore.GetValue("") as JObject;
        int isArenaOpened = playerInfo.Value<int>("arenaLock");

        if (isArenaOpened == 0)
        {
            string promptMsg = StringUtil.GetString("pvp.locked.tip");
            ConfirmDialogeData data = new ConfirmDialogeData(promptMsg, "Failed");
            GameState.PushState("confirmDialoge", data);
        }
        else         
        {
            Request bigArena = GetRequest("getBigArena");
            GameState.SendRequest(bigArena);
        }
    }

    /// <summary>
    /// Checks availability again on click, because the button may still be visible after the offer
    /// ends.
    /// </summary>
    void OnClickBeginnerOffer(GameObject obj)
    {
        if (GlobalInfoUtil.haveBeginOffer)
        {
            SoundHelper.PlaySFX("UI/Button/Tap");
            GameStateBeginnerOffer stateBegin = Facade.Instance.stateManager.GetState("BeginnerOffer") as GameStateBeginnerOffer;
            stateBegin.ShowBeginnerOfferFreely();          
            GameState.PushState("BeginnerOffer", null);

        }
    }

    /// <summary>
    /// Set in OnEnter; null before that, so getMsg and OnClickNotice check it before use.
    /// </summary>
    private LoginMessageDataLink m_LoginMessageDataLink = null;

    void OnClickNotice(GameObject obj)
    {
        SoundHelper.PlaySFX("UI/Button/Tap");
        if(null != m_LoginMessageDataLink)
        {
            m_LoginMessageDataLink.UpdateVisiable();
        }
    }

    private void OnClickMail(GameObject obj)
    {
        SoundHelper.PlaySFX("UI/Button/Tap");
        GameState.GotoState("mail");
    }

    private void OnClickSettings(GameObject obj)
    {
        SoundHelper.PlaySFX("UI/Button/Tap");
        GameState.GotoState("Settings");
    }
    private void OnClickAchievement(GameObject obj)
    {
        SoundHelper.PlaySFX("UI/Button/Tap");
        GameState.GotoState("archievement");
    }

    /// <summary>
    /// Shrinks to 1.1 while pressed and sets 1.2 on release; the mail, notice, inventory and
    /// achievement handlers below follow the same pattern.
    /// </summary>
    void OnPressSetting(GameObject obj, bool pressed)
    {
        if (pressed)
        {
            settingNode.scaleSize = new Vector2(1.1f, 1.1f);
        }
        else
        {
            settingNode.scaleSize = new Vector2(1.2f, 1.2f);
        }
    }

    void OnPressMail(GameObject obj, bool pressed)
    {
        if (pressed)
        {
            mailNode.scaleSize = new Vector2(1.1f, 1.1f);
        }
        else
        {
            mailNode.scaleSize = new Vector2(1.2f, 1.2f);
        }
    }

    void OnPressNotice(GameObject obj, bool pressed)
    {
        if (pressed)
        {
            noticeNode.scaleSize = new Vector2(1.1f, 1.1f);
        }
        else
        {
            noticeNode.scaleSize = new Vector2(1.2f, 1.2f);
        }
    }

    void OnPressInventory(GameObject obj, bool pressed)
    {
        if (pressed)
        {
            inventoryNode.scaleSize = new Vector2(1.1f, 1.1f);
        }
        else
        {
            inventoryNode.scaleSize = new Vector2(1.2f, 1.2f);
        }
    }

    void OnPressAchievement(GameObject obj, bool pressed)
    {
        if (pressed)
        {
            achievementNode.scaleSize = new Vector2(1.1f, 1.1f);
        }
        else
        {
            achievementNode.scaleSize = new Vector2(1.2f, 1.2f);
        }
    }

    

    /// <summary>
    /// Sends only when a request is obtained; the reply is handled in the "getGuild" case.
    /// </summary>
    public void GotoGuild(GameStateMenu.MenuDataItem item)
    {
        Request request = GetRequest("getGuild");
        if (request != null)
            SendRequest(request);
    }
 


}

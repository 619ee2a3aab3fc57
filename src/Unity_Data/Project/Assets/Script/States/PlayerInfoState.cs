/*
 * Shows a profile screen for either the local player or another player, chosen by the PlayerInfo
 * passed to OnEnter. Entry registers a card data store, builds the screen in SetContent and pushes
 * it. OnLeave deletes that store, pops the screen and disables the menu. For the local player,
 * labels are linked to the "playerinfo" data store. For another player, values are copied once
 * from playerInfoData.info. Renaming goes from the edit button, to the input field, to a
 * confirmation prompt, and then to a changeName request or a restored name.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using FC.UI;
using FC.State;
using FC.DS;
using FC.Net;
using PrivetorLab.Util;
using Newtonsoft.Json.Linq;

internal class GameStatePlayerInfo : GameState
{
    public const string StateName = "playerInfo";
    private UIInput nameInput;
    private UILabel playerName;
    /// <summary>
    /// Set in OnEnter. Its isOtherPlayer flag picks the branch in SetContent, the menu layout and
    /// whether the back item pops the state.
    /// </summary>
    private PlayerInfo playerInfoData;

    private UIProgressBar apBar;
    private UIProgressBar bpBar;
    private UIProgressBar expBar;

    private UILabel apValue;
    private UILabel bpValue;
    private UILabel expValue;

    /// <summary>
    /// These are shared by the bar update methods and the bar click handlers. The click handlers
    /// overwrite them with real-time values before comparing.
    /// </summary>
    private float curApNum;
    private float curBpNum;

    private float maxApNum;
    private float maxBpNum;

    /// <summary>
    /// Names the state's own store that holds a DeckItemVO leader card. It is created in OnEnter,
    /// filled by InitDataStore, shown by the card figure link and deleted in OnLeave.
    /// </summary>
    public string DataStore_PlayerInfoCard = "DataStorePlayerInfoCard";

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

    protected override void OnEnter(object data)
    {
        playerInfoData = data as PlayerInfo;
        if (playerInfoData == null)
        {
            // Any data that is not a PlayerInfo ends entry here, before the store or screen are
            // created.
            return;
        }
        // The store must exist before SetContent, which fills it through InitDataStore and links
        // the card figure to it.
        RegisterDataStore();

        UIScreen newScreen = CreateScreen(StateName);
        SetContent(newScreen);
        PushScreen(newScreen, UILayers.Screen);
    }

    protected override void OnShow()
    {
        setMenuAndBackground();
    }

    protected override void OnLeave()
    {
        UnregisterDataStore();
        PopScreen(UILayers.Screen);
        DisableState("menu");
    }

    private void setMenuAndBackground()
    {
		GameStateMenu.MenuData menuData = new GameStateMenu.MenuData();
        // Viewing another player, or a request for the special back, gives a single back item
        // handled by OnClickBack. Otherwise there are four navigation items, and the points item
        // gets PlayerInfoUtil.level <= 10 as its last argument.
        if (playerInfoData.isOtherPlayer || playerInfoData.useSpecialBack)
        {
            menuData.AddMenuItem("back", "sidebar.common.back", null, OnClickBack);
        }
        else
        {
            menuData.AddMenuItem("points", "sidebar.playerInfo.stats", "GotoPoints", null, PlayerInfoUtil.level <= 10);
            menuData.AddMenuItem("party", "sidebar.chrome.party", "GotoParty");
            menuData.AddMenuItem("help", "sidebar.chrome.help", "GotoHelp");
            menuData.AddMenuItem("back", "sidebar.common.back", "GotoChrome");
        }
        ActiveState("menu", menuData);

        ActiveState("Background", "Art/Common/background/common_bg");

        DisableState("ChatDialoge");
    }

    private void OnEditName(GameObject obj)
    {
        if (playerInfoData.isOtherPlayer)
        {
            return;
        }

        nameInput.gameObject.SetActive(true);
        // Making the input the selected object gives it keyboard focus right after it is shown.
        UICamera.selectedObject = nameInput.gameObject;
    }

    private void OnSubmitName(GameObject obj)
    {
        nameInput.gameObject.SetActive(false);
        // The name is not sent here. The prompt calls ChangeNameCallBack, which sends it only when
        // the prompt answers ok.
        UseItemConfirmingData prData = new UseItemConfirmingData( 5, string.Empty, 1, false, new UseItemConfirmingData.ConfirmCallBack( ChangeNameCallBack ), UseItemConfirmingData.UserItemType.NormalType );
        PushState("UserItemPrompt", prData);
    }

    public void ChangeNameCallBack( bool ok )
    {
        if(ok)
        {
            Request request = GetRequest("changeName");
            if (request != null)
            {
                // '~' belong to RTL(right to left), it will can't entry in our game side that is uft8 bug, but also can's save to database,
                // so we filter that sign instead of trim space
                string inputValue = PrivetorLab.Util.KUtil.filterInvalidUTF83Char( nameInput.value );
                request.AddData("name", inputValue);
                FC.Debug.Log( "change name : " + inputValue );
                SendRequest(request);
                return;
            }
        }

        // Reached on a cancel or when no "changeName" request is available, so the label and input
        // go back to the stored name.
        ResetName();
    }

    private void ResetName()
    {
        if (playerName == null || nameInput == null)
        {
            return;
        }
        playerName.text = PlayerInfoUtil.name;
        // The input is overwritten with the label text, so typed but unsent text is discarded.
        nameInput.value = playerName.text;
    }

    private void parseItemPrice(string origiStr, ref int result)
    {
        string[] parts = origiStr.Split(new char[] { ':' });
        int.TryParse(parts[1], out result);
    }

    private void getExpString(out string result)
    {
        DataStore ds = FC.Facade.Instance.dataStoreManager.GetDataStore("playerinfo");
        JObject dataObj = ds.GetValue(string.Empty) as JObject;

        int cur = dataObj.Value<int>("exp");
        int last = dataObj.Value<int>("lastExp");
        int next = dataObj.Value<int>("nextExp");
        int exp = cur - last;
        int nextExp = next - last;

        result = exp.ToString()+"/"+ nextExp.ToString();
    }

    private void getWorldString(out string result)
    {
        DataStore ds = FC.Facade.Instance.dataStoreManager.GetDataStore("login");
        JObject dataObj = ds.GetValue(string.Empty) as JObject;
        
        // The realm shown for the local player comes from the "world" field of the login store's
        // root object, not from "playerinfo".
        result = dataObj.Value<string>("world");
    }

    private void UpDateApBpExpBar(JObject data)
    {
        // apValue stays null when SetContent returned early without a UIInput, so this skips all
        // bar updates in that case.
        if (apValue == null)
            return;

        string curAPStr = data.Value<string>("curAP");
        string maxAPStr = data.Value<string>("maxAP");
        string curBPStr = data.Value<string>("curBP");
        string maxBPStr = data.Value<string>("maxBP");
        string apText = (curAPStr + "/" + maxAPStr);
        string bpText = (curBPStr+ "/" + maxBPStr);
        apValue.SetData(apText);
        bpValue.SetData(bpText);               

        // float to show the ap bar progress drag
        curApNum = float.Parse(curAPStr);
        maxApNum = float.Parse(maxAPStr);
        apBar.SetProgress(curApNum / maxApNum);

        curBpNum = float.Parse(curBPStr);
        maxBpNum = float.Parse(maxBPStr);
        bpBar.SetProgress(curBpNum / maxBpNum);

        float curExpNum = data.Value<float>("exp");
        float lastExp = data.Value<float>("lastExp");
        float nextExp = data.Value<float>("nextExp");
        // Experience is shown relative to the current level. For example, exp 1250, lastExp 1000
        // and nextExp 1500 display "250/500" and fill the bar to 0.5.
        float showCurExp = curExpNum - lastExp;
        float showMaxExp = nextExp - lastExp;
        string expText = showCurExp.ToString() + "/" + showMaxExp.ToString();
        expValue.SetData(expText);
        expBar.SetProgress(showCurExp / showMaxExp);
    }

    /// <summary>
    /// This mirrors UpDateApBpExpBar, but it reads the numbers from playerInfoData.info and passes
    /// them through strings so the same parsing steps apply.
    /// </summary>
    private void updateOtherPlayerApBpExpBar()
    {
        if (playerInfoData == null || apValue == null)
            return;

        string curAPStr = playerInfoData.info.curAP.ToString();
        string maxAPStr = playerInfoData.info.maxAP.ToString();
        string curBPStr = playerInfoData.info.curBP.ToString();
        string maxBPStr = playerInfoData.info.maxBP.ToString();
        string apText = (curAPStr + "/" + maxAPStr);
        string bpText = (curBPStr + "/" + maxBPStr);
        apValue.SetData(apText);
        bpValue.SetData(bpText);

        // float to show the ap bar progress drag
        curApNum = float.Parse(curAPStr);
        maxApNum = float.Parse(maxAPStr);
        apBar.SetProgress(curApNum / maxApNum);

        curBpNum = float.Parse(curBPStr);
        maxBpNum = float.Parse(maxBPStr);
        bpBar.SetProgress(curBpNum / maxBpNum);

        float curExpNum = playerInfoData.info.exp;
        float lastExp = playerInfoData.info.lastExp;
        float nextExp = playerInfoData.info.nextExp;
        float showCurExp = curExpNum - lastExp;
        float showMaxExp = nextExp - lastExp;
        string expText = showCurExp.ToString() + "/" + showMaxExp.ToString();
        expValue.SetData(expText);
        expBar.SetProgress(showCurExp / showMaxExp);
    }

    private void OnClickApBar(GameObject obj)
    {
        // The check uses PlayerInfoUtil's real-time AP, not the displayed value. Below max, the
        // player is offered an item prompt; at max, a dialog with only an OK button opens.
        curApNum = PlayerInfoUtil.curRealTimeAP;
        maxApNum = PlayerInfoUtil.maxAP;
        if (curApNum < maxApNum)
        {
            UseItemConfirmingData prData = new UseItemConfirmingData( 2, string.Empty, 1, true );
            PushState("UserItemPrompt", prData);
        }
        else
        {
            string promptMsg = StringUtil.GetString("chrome.stamina.confirmation");
            ConfirmDialogeData data = new ConfirmDialogeData(promptMsg, string.Empty, ConfirmDialogeData.ButtonFlag.OK);
            PushState("confirmDialoge", data);
        }
    }

    private void OnClickBpBar(GameObject obj)
    {
        // This works like OnClickApBar but uses BP, a different item prompt argument and the mana
        // confirmation text.
        curBpNum = PlayerInfoUtil.curRealTimeBP;
        maxBpNum = PlayerInfoUtil.maxBP;
        if (curBpNum < maxBpNum)
        {
            UseItemConfirmingData prData = new UseItemConfirmingData( 1, string.Empty, 1, true );
            PushState("UserItemPrompt", prData);
        }
        else
        {
            string promptMsg = StringUtil.GetString("chrome.mana.confirmation");
            ConfirmDialogeData data = new ConfirmDialogeData(promptMsg, string.Empty, ConfirmDialogeData.ButtonFlag.OK);
            PushState("confirmDialoge", data);
        }
    }

    /// <summary>
    /// Serves as the input's onValidate. Returning char.MinValue rejects the typed character, so a
    /// character is kept only when the filter leaves it non-empty.
    /// </summary>
    private char validateUseName(string text, int charIndex, char addedChar)
    { 
        string sign = PrivetorLab.Util.KUtil.filterInvalidUTF83Char( addedChar.ToString() );
        if ( sign == string.Empty )
            return char.MinValue;

        return addedChar; 
    }

    private void SetContent(UIScreen root)
    {
        if (playerInfoData == null)
        {
            return;
        }

        UINode levelNode = root.GetUINode("PlayerInfo_Level");
        UINode nameNode = root.GetUINode("PalyerInfo_Name");
        playerName = nameNode as UILabel;

        UINode nameInputNode = root.GetUINode("ForInput");
        nameInput = nameInputNode.GetComponent<UIInput>();

        if (nameInput == null)
            return;
        nameInput.onValidate = validateUseName;

        // The input stays hidden until OnEditName shows it.
        nameInputNode.gameObject.SetActive(false);

        UINode realmNode = root.GetUINode("PlayerInfo_Realm");
        UINode BossWinsNode = root.GetUINode("PlayerInfo_BossWins");
        UINode LSNode = root.GetUINode("PlayerInfo_LS");
        UINode UCCNode = root.GetUINode("PlayerInfo_UCC");
        UINode PRNode = root.GetUINode("RankValue");
        UINode GuildNode = root.GetUINode("GuildName");
        UINode apBarTex = root.GetUINode("apBar_apTex");
        UINode bpBarTex = root.GetUINode("bpBar_BpTex");
        UINode AVALUENode = root.GetUINode("ApValue");
        apValue = AVALUENode as UILabel;
        UINode BVALUENode = root.GetUINode("BpValue");
        bpValue = BVALUENode as UILabel;
        UINode EXPValueNode = root.GetUINode("PlayerExp");
        expValue = EXPValueNode as UILabel;

        apBar = root.GetUINode("ApBar") as UIProgressBar;
        bpBar = root.GetUINode("BpBar") as UIProgressBar;
        expBar = root.GetUINode("levelExpBar") as UIProgressBar;

        UILabel IDNAME = root.GetUINode("ID_NAME") as UILabel;
        IDNAME.SetData(StringUtil.GetString("common.name"));

        UILabel IDWORLD = root.GetUINode("ID_WORLD") as UILabel;
        IDWORLD.SetData(StringUtil.GetString("common.world"));

        UILabel BOSSWINS = root.GetUINode("ID_BOSSWINS") as UILabel;
        BOSSWINS.SetData(StringUtil.GetString("common.bossWins"));

        UILabel LSKS = root.GetUINode("ID_LSKS") as UILabel;
        LSKS.SetData(StringUtil.GetString("common.longeststreak"));

        UILabel UCC = root.GetUINode("ID_UCC") as UILabel;
        UCC.SetData(StringUtil.GetString("common.uniquecardscollected"));

        UILabel PR = root.GetUINode("ID_PR") as UILabel;
        PR.SetData(StringUtil.GetString("common.deckRank"));

        UILabel PF = root.GetUINode("Profile") as UILabel;
        PF.SetData(StringUtil.GetString("profile.title"));

        UINode nameEditBtn = root.GetUINode("NameEditBtn");
        UIEventListener nameEditBtnListener = UIEventListener.Get(nameEditBtn.gameObject);
        nameEditBtnListener.onClick = OnEditName;

        UIEventListener nameSubmitListener = UIEventListener.Get(nameInput.gameObject);
        nameSubmitListener.onSubmit = OnSubmitName;

        // Both the bar and its texture node open the same handler, so a click on either part of
        // the AP or BP bar works.
        UIEventListener apBarListener = UIEventListener.Get(apBar.gameObject);
        apBarListener.onClick = OnClickApBar;

        UIEventListener apBarTexListener = UIEventListener.Get(apBarTex.gameObject);
        apBarTexListener.onClick = OnClickApBar;

        UIEventListener bpBarListener = UIEventListener.Get(bpBar.gameObject);
        bpBarListener.onClick = OnClickBpBar;

        UIEventListener bpBarTexListener = UIEventListener.Get(bpBarTex.gameObject);
        bpBarTexListener.onClick = OnClickBpBar;

        UINode goChrome = root.GetUINode("GoChrome");
        UIEventListener chromeListener = UIEventListener.Get(goChrome.gameObject); 
        chromeListener.onClick = OnGoToChrome;

        if (playerInfoData.isOtherPlayer)
        {
            BasePlayerInfo info = playerInfoData.info;
            (levelNode as UILabel).SetData(info.level);
            playerName.SetData(info.name);
            (realmNode as UILabel).SetData(info.worldId);
            (BossWinsNode as UILabel).SetData(info.pvewin);
            (LSNode as UILabel).SetData(info.longestStreak);
            (UCCNode as UILabel).SetData(info.uniqueCards);
            (PRNode as UISpriteAtlas).spriteName = info.deckRank.ToLower();

            (GuildNode as UILabel).SetData(info.clan);
            
            updateOtherPlayerApBpExpBar();
            
            // The other player's leader card is written into this state's card store, then the
            // card figure is linked to that store.
            InitDataStore(playerInfoData.info.leaderCard);
            UIReference reference = root.GetUINode("Card")as UIReference;
            UINode figureNode = reference.refObject;            
            UIDataLinkFigure.Link( figureNode, DataStore_PlayerInfoCard, string.Empty );
        }
        else
        {
            // For the local player, these labels are linked to the "playerinfo" store rather than
            // set once as in the other-player branch.
            UIGeneralNodeLink.Link(levelNode, "playerinfo", "level");
            UIGeneralNodeLink.Link(playerName, "playerinfo", "name");

            string worldstr = string.Empty;
            getWorldString( out worldstr );
            (realmNode as UILabel).SetData( worldstr );

            UIGeneralNodeLink.Link(BossWinsNode, "playerinfo", "pvewin");
            UIGeneralNodeLink.Link(LSNode, "playerinfo", "longestStreak");
            UIGeneralNodeLink.Link(UCCNode, "playerinfo", "uniqueCards");

            UIGeneralNodeLink.Link(GuildNode, "playerinfo", "clan");
            
            UINode apBpBar = root.GetUINode("ApBpBar");
            ChromeApBpDataLink.Link(apBpBar, "playerinfo", string.Empty);

            // The bars are filled once from the root object of the "playerinfo" store.
            DataStoreJson ds = FC.Facade.Instance.dataStoreManager.GetDataStore("playerinfo") as DataStoreJson;
            JObject dataObj = ds.GetValue(string.Empty) as JObject;
            UpDateApBpExpBar(dataObj);        

            //update the player rank.
            string deckRank = PartyUtil.GetDeckRankByStar( DeckProxy.PartyType.QUEST );
            (PRNode as UISpriteAtlas).spriteName = deckRank;

            List<DeckItemVO> leaders = PartyUtil.GetAllLeader(DeckProxy.PartyType.QUEST );
            // The figure is linked only when the QUEST party has a leader, and the first one in
            // the list is used. With no leader, the card store keeps whatever value it was created
            // with.
            if (leaders.Count > 0)
            {
                InitDataStore(leaders[0]);
                UIReference reference = root.GetUINode("Card")as UIReference;
                UINode figureNode = reference.refObject;
                UIDataLinkFigure.Link(figureNode, DataStore_PlayerInfoCard, string.Empty);
            }
        }

    }

    private void OnGoToChrome(GameObject obj)
    {
        GotoState("chrome", null, true);
        SoundHelper.PlaySFX("UI/Button/Tap");
    }

    private void OnClickBack(GameStateMenu.MenuDataItem item)
    {       
        // This repeats the condition under which setMenuAndBackground attaches this handler, so
        // the state pops only in that layout.
        if(playerInfoData.isOtherPlayer || playerInfoData.useSpecialBack)
        {
            PopState();
        }
    }

    private void RegisterDataStore()
    {
        CreateDataStoreClass<DeckItemVO>(DataStore_PlayerInfoCard);
    }

    private void UnregisterDataStore()
    {
        DeleteDataStore(DataStore_PlayerInfoCard);
    }

    private void InitDataStore(DeckItemVO item )
    {
        DataStore ds = GetDataStore(DataStore_PlayerInfoCard);
        // The empty path replaces the store's whole value with the given card.
        ds.SetValue(string.Empty, item );
    }
};

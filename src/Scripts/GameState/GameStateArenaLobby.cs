/*
 * Runs the lobby screen for one big arena. It lists that arena's child arenas in two tabs, active
 * and expired, and shows the selected child's top reward card, its entry requirements and one of
 * three action panels. OnEnter registers the data stores, looks up the screen nodes and builds the
 * active list. Building a list selects its first entry through OnArenaSelected, which leads to
 * ShowTopCard, ShowRequirements and updateStatus. The enter buttons send an "enterSmallArena"
 * request, and the reply in OnNetEvent moves to the "smallArena" state. A countdown timer keeps
 * the selected pre-open arena's remaining seconds in step and switches it to status 1 when it
 * reaches zero.
 */
using FC.DS;
using FC.Net;
using FC.State;
using FC.UI;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using UnityEngine;

public class GameStateArenaLobby : GameState
{
    /// <summary>
    /// Used both as this state's id and as the screen name passed to CreateScreen in OnEnter.
    /// </summary>
    public const string StateName = "arenaLobby";
    public override string id => StateName;

    /// <summary>
    /// Key of the data store that holds the entry list; CreateArenaEntranceList writes its "list"
    /// path and links the grid to that same path.
    /// </summary>
    public string DataStore_ArenaEntances = "DataStoreArenaEntances";
    public string DataStore_TopCard = "DataStoreTopCard";

    /// <summary>
    /// Set from the object handed to OnEnter; the `as` cast leaves it null when that object is not
    /// a BigArenaVO, and then CreateArenaEntranceList builds nothing.
    /// </summary>
    private BigArenaVO bigArenaData = null;

    private UIGrid arenaEntranceList = null;
    /// <summary>
    /// Child arena whose details are shown; replaced by OnArenaSelected and read by the click
    /// handlers, updateStatus and OnTimerTick.
    /// </summary>
    private SmallArenaVO curSmallArena = null;
    private UINode preOpenPanel = null;
    private UILabel openDownCounting = null;
    /// <summary>
    /// DownCounting component found on the countdown label; OnEnter subscribes OnTimerTick to its
    /// updateHandler.
    /// </summary>
    private DownCounting go_timer = null;
    /// <summary>
    /// The eleven requirement labels, in order; ShowRequirements fills them by index, so at most
    /// eleven requirements can be shown.
    /// </summary>
    private List<UILabel> reqLabels = null;
    private UILabel req1 = null;
    private UILabel req2 = null;
    private UILabel req3 = null;
    private UILabel req4 = null;
    private UILabel req5 = null;
    private UILabel req6 = null;
    private UILabel req7 = null;
    private UILabel req8 = null;
    private UILabel req9 = null;
    private UILabel req10 = null;
    private UILabel req11 = null;
    private UINode ActiveBackTex = null;
    private UINode ActiveCheckTex = null;
    private UINode ExpiredBackTex = null;
    private UINode ExpiredCheckTex = null;
    private UIPanel enterSmallArena = null;
    private UINode enterBackTex = null;
    private UINode EnterCheckTex = null;
    private UINode needPayPanel = null;
    private UINode needPay_enterBackTex = null;
    private UINode needPay_enterCheckTex = null;
    private UILabel needPayPrice = null;
    private UIReference resIcon = null;

    private UISpriteAtlas deckRankSprite;
    private UILabel deckATK;
    private UILabel deckHP;

    private UILabel ticketNum;

    private UINode topCardNode;

    //新制的两个列表, true active, false expired
    private bool activeArenaListSelected = true;

    public override void Initialize()
    {
    }

    public override void Dispose() 
    {
        base.Dispose();
    }

    /// <summary>
    /// Returns true to mark an event as handled; only the reply to the "enterSmallArena" request
    /// sent by the enter buttons is handled here.
    /// </summary>
    public override bool OnNetEvent(string id, JToken data)
    {
        switch (id)
        {
            case "enterSmallArena":
                FightingRoomVO fr = FC.JSON.ParseObject<FightingRoomVO>(data.ToString());
                if (fr != null)
                {
                    fr.FixData();

                    if (fr.smallArena != null)
                    {
                        // Stamps the small arena with this lobby's big arena id before handing the
                        // parsed room to the "smallArena" state.
                        fr.smallArena.bigArena = bigArenaData.bigArenaId;
                        GameState.GotoState("smallArena", fr, false);
                    }
                }
                // The event counts as handled even when parsing gave null or the room has no small
                // arena; in those cases the state stays where it is.
                return true;
            default:
                return false;
        }
    }

    protected override void OnEnter(object data)
    {
        bigArenaData = data as BigArenaVO;

        UIScreen screen = CreateScreen(StateName);
        if (screen == null)
        {
            return;
        }

        // The stores have to exist before CreateArenaEntranceList, further down, writes to them
        // and links the grid to them.
        RegisterDataStore();

        arenaEntranceList = screen.GetUINode("ArenaList") as UIGrid;
        preOpenPanel = screen.GetUINode("PreOpenPanel");
        openDownCounting = screen.GetUINode("DownCountLabel") as UILabel;
        go_timer = openDownCounting.GetComponent<DownCounting>();
        // Each tick calls OnTimerTick, which refreshes the label and writes the remaining seconds
        // back into the selected arena.
        go_timer.updateHandler += OnTimerTick;

        reqLabels = new System.Collections.Generic.List<UILabel>();
        req1 = screen.GetUINode("req1") as UILabel;
        req2 = screen.GetUINode("req2") as UILabel;
        req3 = screen.GetUINode("req3") as UILabel;
        req4 = screen.GetUINode("req4") as UILabel;
        req5 = screen.GetUINode("req5") as UILabel;
        req6 = screen.GetUINode("req6") as UILabel;
        req7 = screen.GetUINode("req7") as UILabel;
        req8 = screen.GetUINode("req8") as UILabel;
        req9 = screen.GetUINode("req9") as UILabel;
        req10 = screen.GetUINode("req10") as UILabel;
        req11 = screen.GetUINode("req11") as UILabel;
        reqLabels.Add(req1);
        reqLabels.Add(req2);
        reqLabels.Add(req3);
        reqLabels.Add(req4);
        reqLabels.Add(req5);
        reqLabels.Add(req6);
        reqLabels.Add(req7);
        reqLabels.Add(req8);
        reqLabels.Add(req9);
        reqLabels.Add(req10);
        reqLabels.Add(req11);
        // All requirement labels start hidden; ShowRequirements turns on only the ones it fills.
        resetAllReqUI();

        UINode enterSmallArenaNode = screen.GetUINode("EnterSmallArena");
        enterSmallArena = enterSmallArenaNode as UIPanel;
        enterBackTex = screen.GetUINode("EnterBackTex");
        UIEventListener eventListener = UIEventListener.Get(enterSmallArenaNode.gameObject);
        // Assigning onClick, rather than adding to it, leaves the listener with just this one
        // handler.
        eventListener.onClick = OnClickEnterSmallArena;

        needPayPanel = screen.GetUINode("NeedPayEnter");
        UIEventListener.Get(needPayPanel.gameObject).onClick = OnClickNeedPayPanel;
        needPay_enterBackTex = screen.GetUINode("EnterBackTex_needPay");
        needPay_enterCheckTex = screen.GetUINode("EnterCheck_needPay");
        needPayPrice = screen.GetUINode("TicketCost") as UILabel;
        resIcon = screen.GetUINode("ResourceIcon") as UIReference;

        UINode activeListNode = screen.GetUINode("ActivePanel");
        eventListener = UIEventListener.Get(activeListNode.gameObject);
        eventListener.onClick = OnClickActveArenaList;

        UINode expiredListNode = screen.GetUINode("ExpiredPanel");
        eventListener = UIEventListener.Get(expiredListNode.gameObject);
        eventListener.onClick = OnClickExpiredArenaList;

        UINode moreRewardsNode = screen.GetUINode("MoreRewards");
        eventListener = UIEventListener.Get(moreRewardsNode.gameObject);
        eventListener.onClick = OnClickReward;

        UINode goHomeNode = screen.GetUINode("GoHomeBtn");
        eventListener = UIEventListener.Get(goHomeNode.gameObject);
        eventListener.onClick = OnGotoChrome;


        UIReference topCardRef = screen.GetUINode("TopCard") as UIReference;
        // ShowTopCard shows or hides this referenced node, depending on whether the selected arena
        // has a reward card.
        topCardNode = topCardRef.refObject;

        ActiveBackTex = screen.GetUINode("ActiveBackTex");
        ActiveCheckTex = screen.GetUINode("ActiveCheckTex");
        ExpiredBackTex = screen.GetUINode("ExpiredBackTex");
        ExpiredCheckTex = screen.GetUINode("ExpiredCheckTex");
        EnterCheckTex = screen.GetUINode("EnterCheck");

        deckRankSprite = screen.GetUINode("RankValueIcon") as UISpriteAtlas;
        deckHP = screen.GetUINode("HpValue") as UILabel;
        deckATK = screen.GetUINode("AtkValue") as UILabel;
        ticketNum = screen.GetUINode("TicketValue") as UILabel;

        //默认状态
        activeArenaListSelected = true;
        // The starting visuals match activeArenaListSelected = true: the active tab is checked and
        // the expired tab shows its back texture. All three action panels stay hidden until
        // updateStatus picks one for the first selected entry.
        ActiveBackTex.gameObject.SetActive(false);
        ActiveCheckTex.gameObject.SetActive(true);
        ExpiredBackTex.gameObject.SetActive(true);
        ExpiredCheckTex.gameObject.SetActive(false);
        enterSmallArena.gameObject.SetActive(false);
        preOpenPanel.gameObject.SetActive(false);
        needPayPanel.gameObject.SetActive(false);
        // Building the active list selects its first entry, which fills the top card, the
        // requirements and the action panel.
        CreateArenaEntranceList(true);

        //hardCode文案替换
        fixHardCodeStr(screen, "PartyRankLabel", "common.deckRank");
        fixHardCodeStr(screen, "ActiveListLabel", "arena.activelist");
        fixHardCodeStr(screen, "ExpiredListLabel", "arena.expirelist");
        fixHardCodeStr(screen, "moreLabel", "arena.more");
        fixHardCodeStr(screen, "TopRewards", "arena.topreward");
        fixHardCodeStr(screen, "requirementLabel", "Arena.listItem.requirements");
        fixHardCodeStr(screen, "EnterLabel", "Arena.listItem.enter");
        fixHardCodeStr(screen, "ArenaNameLabel", "arena.namelist");
        fixHardCodeStr(screen, "PreOpenLabel", "arena.preopen");
        fixHardCodeStr(screen, "EnterLabel_needPay", "Arena.listItem.enter");

        // The deck summary, menu and background are set before PushScreen shows the screen.
        ShowTopInfo();
        SetMenuAndBg();
        PushScreen(screen);
    }

    /// <summary>
    /// Finds the label at nodePath and replaces its text with the localized string for keyStr; the
    /// node has to exist and be a UILabel.
    /// </summary>
    private void fixHardCodeStr(UINode root, string nodePath, string keyStr)
    {
        UILabel label = root.GetUINode(nodePath) as UILabel;
        string replaceStr = StringUtil.GetString(keyStr);
        label.SetData(replaceStr);
    }

    /// <summary>
    /// Sums HP and ATK over the cards in the arena party, sets the rank sprite from that party, and
    /// shows how many ticket items the player holds.
    /// </summary>
    private void ShowTopInfo()
    {
        List<DeckItemVO> cards = PartyUtil.GetCardsInDeck(DeckProxy.PartyType.ARENA);

        int powerHP = PartyUtil.GetSumByProperty("HP", cards);
        int powerATK = PartyUtil.GetSumByProperty("ATK", cards);

        deckRankSprite.spriteName = PartyUtil.GetDeckRankByStar(DeckProxy.PartyType.ARENA, cards);
        deckHP.SetData(powerHP);
        deckATK.SetData(powerATK);

        ItemData itemData = ItemUtil.GetItemData(ItemTemplateValue.ItemType.ITEM_TICKET);
        ticketNum.SetData(itemData.itemCount);
    }

    /// <summary>
    /// Called both on enter and on OnContinued, because a state pushed on top may have replaced the
    /// menu and background. The back item names the "GotoChrome" action.
    /// </summary>
    private void SetMenuAndBg()
    {
        GameStateMenu.MenuData menuData = new GameStateMenu.MenuData();
        menuData.AddMenuItem("back", "sidebar.common.back", "GotoChrome", null, false, false);
        menuData.bShowBuyGems = true;
        GameState.ActiveState("menu", menuData);

        //bg
        GameState.ActiveState("Background", "Art/Common/background/common_bg_arena");
    }

    /// <summary>
    /// Undoes OnEnter: pops the screen, deletes both data stores and disables the menu.
    /// </summary>
    protected override void OnLeave()
    {
        PopScreen();
        UnRegisterDataStore();

        GameState.DisableState("menu");
    }

    protected override void OnContinued(string prevID)
    {
        // game panel pops back up, show the menu
        SetMenuAndBg();
    }

    /// <summary>
    /// Works only while the active tab is selected and an arena is selected; the server's reply
    /// comes back through OnNetEvent.
    /// </summary>
    private void OnClickEnterSmallArena(GameObject obj)
    {
        if (!activeArenaListSelected)
        {
            return;
        }

        if (curSmallArena != null)
        {
            SoundHelper.PlaySFX("UI/Button/Tap");

            var request = GameState.GetRequest("enterSmallArena");
            request.AddData("bigArena", curSmallArena.bigArena);
            request.AddData("childArena", curSmallArena.childId);
            GameState.SendRequest(request);
        }
    }

    /// <summary>
    /// Handler for paid entry. It reads only the first cost entry, so cost must have at least one
    /// element with numeric type and subType strings. Type 1 is checked with CanPurchaseItem and
    /// type 3 with CanPurchaseRes. A positive result sends the entry request at once; any other
    /// type does nothing.
    /// </summary>
    private void OnClickNeedPayPanel(GameObject obj)
    {
        if (!activeArenaListSelected)
        {
            return;
        }

        if (curSmallArena != null && curSmallArena.cost != null)
        {
            int reqType = int.Parse(curSmallArena.cost[0].type);
            int subType = int.Parse(curSmallArena.cost[0].subType);
            if (reqType == 1)
            {
                int canPurIndex = PropertyUtil.CanPurchaseItem(subType, curSmallArena.cost[0].count);
                if (canPurIndex > 0)
                {
                    SoundHelper.PlaySFX("UI/Button/Tap");

                    var request = GameState.GetRequest("enterSmallArena");
                    request.AddData("bigArena", curSmallArena.bigArena);
                    request.AddData("childArena", curSmallArena.childId);
                    GameState.SendRequest(request);
                }
                else
                {
                    // The callback reads the curSmallArena field when the player confirms, not
                    // when they clicked. So the request goes out for whichever arena is selected
                    // at that moment.
                    var userItemData = new UseItemConfirmingData(subType, string.Empty, curSmallArena.cost[0].count, false, ok =>
                    {
                        if (!ok)
                        {
                            return;
                        }
                        SoundHelper.PlaySFX("UI/Button/Tap");

                        var request = GameState.GetRequest("enterSmallArena");
                        request.AddData("bigArena", curSmallArena.bigArena);
                        request.AddData("childArena", curSmallArena.childId);
                        GameState.SendRequest(request);
                    }, UseItemConfirmingData.UserItemType.NormalType);
                    // Entry is requested only if the prompt reports ok; otherwise nothing is sent.
                    GameState.PushState("UserItemPrompt", userItemData);
                }
            }
            else if (reqType == 3)
            {
                int canPurIndex = PropertyUtil.CanPurchaseRes(subType, curSmallArena.cost[0].count);
                if (canPurIndex > 0)
                {
                    SoundHelper.PlaySFX("UI/Button/Tap");

                    var request = GameState.GetRequest("enterSmallArena");
                    request.AddData("bigArena", curSmallArena.bigArena);
                    request.AddData("childArena", curSmallArena.childId);
                    GameState.SendRequest(request);
                }
                else
                {
                    // When the resource check fails, subtype 6 sends a "payouts" request and
                    // subtype 4 opens a confirm dialog with a tip; any other subtype does nothing.
                    if (subType == 6)
                    {
                        var request = GameState.GetRequest("payouts");
                        GameState.SendRequest(request);
                        SoundHelper.PlaySFX("UI/BuyGem");
                    }
                    else if (subType == 4)
                    {
                        string text = StringUtil.GetString("common.needMoreGold.Tip");
                        ConfirmDialogeData confirmDialogeData = new ConfirmDialogeData(text);
                        GameState.PushState("confirmDialoge", confirmDialogeData);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Empties the grid and hides the requirement labels and the pre-open panel. The enter and
    /// need-pay panels are not hidden here; the next updateStatus sets them.
    /// </summary>
    private void ClearArenaEntranceList()
    {
        _destroyAllArenaEntrance();
        foreach (UILabel reqLabel in reqLabels)
        {
            reqLabel.gameObject.SetActive(false);
        }
        // Relies on Unity's object truth test, so a destroyed panel is skipped as well as a null
        // field.
        if (preOpenPanel)
            preOpenPanel.gameObject.SetActive(false);
    }

    private void _destroyAllArenaEntrance()
    {
        // Returns without action before OnEnter has found the grid.
        if (arenaEntranceList == null)
            return;
        arenaEntranceList.count = 0;
    }

    //初始化Small arena list, list分组
    private void CreateArenaEntranceList(bool isActivedList)
    {
        // Without big arena data the list is not rebuilt and curSmallArena keeps its previous
        // value.
        if (bigArenaData == null)
        {
            return;
        }

        ArenaEntranceDataList dataList = new ArenaEntranceDataList();

        // Works as a flag: 0 until the first entry of this tab has been selected, then 1.
        int isLockSelectedItem = 0;

        foreach (var item in bigArenaData.children)
        {
            // Children with status 0 or below appear in neither tab. Statuses 1, 3 and 4 go to the
            // active tab, and any other positive status goes to the expired tab; for example,
            // status 2 is listed only when isActivedList is false.
            if (item.arenaStatus <= 0)
            {
                continue;
            }

            bool isArenaActive = (item.arenaStatus == 1
                || item.arenaStatus == 3
                || item.arenaStatus == 4);
            if (isArenaActive != isActivedList)
            {
                continue;
            }

            var data = InitArenaEntranceData(item);
            // The first entry that passes the filter is masked and selected at once. This happens
            // before the store is filled, so the selection mask loop in OnArenaSelected runs over
            // whatever grid items exist at that point. If no child matches, nothing is selected.
            if (isLockSelectedItem == 0)
            {
                data.showMask = true;//第一个默认选中项
                isLockSelectedItem = 1;
                OnArenaSelected(data.smallArenaID);
            }

            dataList.list.Add(data);
        }

        // Writes the list to the store, then links the grid to its "list" path; an item's
        // "ClickArenaEntry" action passes its id to OnArenaSelected.
        InitDataStore(dataList);
        var dataLink = UICustomListLink.Link<ArenaEntryItemDataLink>(arenaEntranceList, DataStore_ArenaEntances, "list");
        dataLink.actions.On<int>("ClickArenaEntry", OnArenaSelected);
    }

    //List item数据绑定
    private ArenaEntranceData InitArenaEntranceData(SmallArenaVO data)
    {
        var entranceData = new ArenaEntranceData();
        entranceData.arenaName = data.name;
        entranceData.playerCount = data.playerCount.ToString();

        // Turns downCount seconds into days plus zero-padded hours and minutes and drops the
        // seconds. For example, 90061 gives 1 day, (90061/3600)%24 = 1 → "01", and (90061/60)%60 =
        // 1 → "01", so the text is "1" + day suffix + " 01:01".
        int curTime = data.downCount;
        string day = ((curTime/ 86400)) + StringUtil.GetString("arena.listitem.downcount.day");
        string hour = _getFormatString((curTime / 3600)%24);
        string minute = _getFormatString((curTime / 60)%60);
        entranceData.downCount = "" + day + " " +hour + ":" + minute + "";

        entranceData.smallArenaID = data.childId;

        return entranceData;
    }
    
    /// <summary>
    /// Pads a single digit with a leading zero: 5 becomes "05", and 12 stays "12".
    /// </summary>
    string _getFormatString(int t) {
        return t < 10 ? "0" + t.ToString() : t.ToString();
    }

    /// <summary>
    /// Registered in OnEnter and deleted in OnLeave, so both stores live only as long as this state
    /// is entered.
    /// </summary>
    private void RegisterDataStore()
    {
        CreateDataStoreClass<ArenaEntranceDataList>(DataStore_ArenaEntances);
        CreateDataStoreClass<DeckItemVO>(DataStore_TopCard);
    }

    private void UnRegisterDataStore()
    {
        DeleteDataStore(DataStore_ArenaEntances);
        DeleteDataStore(DataStore_TopCard);
    }

    /// <summary>
    /// Only the list is stored; the path must match the "list" path used by the grid link in
    /// CreateArenaEntranceList.
    /// </summary>
    private void InitDataStore(ArenaEntranceDataList dataList)
    {
        var store = GameState.GetDataStore(DataStore_ArenaEntances);
        store.SetValue("list", dataList.list);
    }
    
    /// <summary>
    /// Called for the first entry of each built list and by item clicks. The id is expected to be
    /// the childId of one of bigArenaData's children. Each item's selection mask is turned on only
    /// where its id matches.
    /// </summary>
    public void OnArenaSelected(int id)
    {
        curSmallArena = GetCurSelectedSmallArena(id);

        var items = arenaEntranceList.GetComponentsInChildren<ArenaEntryItemDataLink>();
        for (int i = 0; i < items.Length; i++)
        {
            ArenaEntryItemDataLink item = items[i];
            item.EnableSelectedMask(item.smallArenaID == id);
        }

        ShowSmallArenaInfo(curSmallArena);
    }

    /// <summary>
    /// Linear search; returns the first child with this id, or null when none matches.
    /// </summary>
    private SmallArenaVO GetCurSelectedSmallArena(int id)
    {
        foreach (var smallArenaVO in bigArenaData.children)
        {
            if (smallArenaVO.childId == id)
            {
                return smallArenaVO;
            }
        }

        return null;
    }

    /// <summary>
    /// Order matters: the top card and requirements come first. For a pre-open arena (status 3) the
    /// timer is seeded, and then updateStatus picks the panel. The status is read from
    /// curSmallArena, which is the arena that OnArenaSelected passes in.
    /// </summary>
    private void ShowSmallArenaInfo(SmallArenaVO smallArena)
    {
        ShowTopCard(smallArena);
        ShowRequirements(smallArena);

        if (curSmallArena.arenaStatus == 3)
        {
            // Seeds the timer from the stored remaining seconds. OnTimerTick writes each new value
            // back, so selecting the arena again resumes from the current count.
            go_timer.timeSecs = curSmallArena.startDownCount;
            openDownCounting.text = go_timer.GetFormatTimer();
        }

        updateStatus();
    }

    /// <summary>
    /// Picks the first content item of the first rank reward, then replaces it with the first might
    /// reward's card when one exists, so the might card wins when both are present. Each content
    /// array that is checked must have at least one element.
    /// </summary>
    private void ShowTopCard(SmallArenaVO smallArena)
    {
        DeckItemVO cardToShow = null;
        if (smallArena.rewards != null
            && smallArena.rewards.rank != null
            && smallArena.rewards.rank.Length>0
            && smallArena.rewards.rank[0].content != null
            && smallArena.rewards.rank[0].content[0].extra != null)
        {
            cardToShow = smallArena.rewards.rank[0].content[0].extra;
        }

        if (smallArena.rewards != null
            && smallArena.rewards.might != null
            && smallArena.rewards.might.Length > 0
            && smallArena.rewards.might[0].content != null
            && smallArena.rewards.might[0].content[0].extra != null)
        {
            cardToShow = smallArena.rewards.might[0].content[0].extra;
        }

        if(cardToShow != null && topCardNode != null)
        {
            topCardNode.gameObject.SetActive(true);

            var dataStore = GameState.GetDataStore(DataStore_TopCard);
            // Stores the card at the store's root path (the empty string) and links the figure
            // node to it; clicking the card opens its profile.
            dataStore.SetValue(string.Empty, cardToShow);

            UIDataLinkFigure dataLink = UIDataLinkFigure.Link(topCardNode, DataStore_TopCard, string.Empty);
            dataLink.actions.On<GameObject>("Event_OnClickCard", ShowCardDetail);
        }
        else
        {
            topCardNode.gameObject.SetActive(false);
        }
    }

    private void ShowCardDetail(GameObject obj)
    {
        // The card comes from the parameter of the clicked object's event listener; anything other
        // than a DeckItemVO is ignored.
        DeckItemVO deckItemVO = UIEventListener.Get(obj).parameter as DeckItemVO;
        if (deckItemVO != null)
        {
            FC.Debug.Log("ShowCardDetail  " + deckItemVO.gid + deckItemVO.name);
            CardProfileData cardPorfileData = new CardProfileData();
            cardPorfileData.item = deckItemVO;
            GameState.PushState("CardProfile", cardPorfileData);
        }
    }

    //展示pvp排行条目的top card 卡背弹窗
    private void OnClickReward(GameObject obj)
    {
        // Opens the reward view for the selected arena; the tap sound plays even when no arena is
        // selected.
        if(curSmallArena != null)
        {
            GameState.PushState("PVPReward", curSmallArena);
        }
        SoundHelper.PlaySFX("UI/Button/Tap");
    }

    private void resetAllReqUI()
    {
        foreach (UILabel reqLabel in reqLabels)
        {
            reqLabel.gameObject.SetActive(false);
        }
    }

    //需求信息,根据不同的类型, 显示不同条目
    private void ShowRequirements(SmallArenaVO smallArena)
    {
        // Hiding every label first keeps labels from the previous selection from staying visible
        // when the new one has fewer requirements.
        resetAllReqUI();

        // limit must not be null. Extra requirements are cut off: 13 entries against 11 labels
        // shows only the first 11.
        int reqNum = smallArena.limit.Length;
        int uiNum = reqLabels.Count;
        if(reqNum > uiNum)
        {
            reqNum = uiNum;
        }

        for(int i = 0; i< reqNum; i++)
        {
            UILabel uiLabel = reqLabels[i];
            ArenaReqVO req = smallArena.limit[i];
            string strIndex = null;
            int min = req.min;
            int max = req.max;

            if(req.type == "Clan")
            {
                // For Clan, min is used as a code: 1 and 2 map to keys, and any other value leaves
                // strIndex null so the label stays hidden.
                strIndex = req.min == 1 ? "Arena.req.clan.camelot" : req.min == 2 ? "Arena.req.clan.druid" : null;
            }else if (req.type == "Level")
            {
                strIndex = "Arena.req.level";
            }else if (req.type == "Cost")
            {
                strIndex = "Arena.req.cost";
            }else if (req.type == "Star")
            {
                strIndex = "Arena.req.star";
            }
            else if (req.type == "CardLevel")
            {
                strIndex = "Arena.req.cardLevel";
            }else if (req.type == "CardRarity")
            {
                // Equal min and max uses the single-rarity key; different values use the range
                // key, which is formatted with both bounds.
                if (req.max == req.min) { 
                    strIndex = "Arena.req.rarity";
                    min = req.min;
                }
                else
                    strIndex = "Arena.req.rarityrange";
            }else if(req.type == "Deck")
            {
                strIndex = "arena.req.deckstrength";
            }else if (req.type == "AllBossAllowed")
            {
                strIndex = "arena.req.clan.boss";
            }else if (req.type == "AllBossNotAllowed")
            {
                strIndex = "arena.req.clan.exclude.boss";
            }else
                if (req.type == "CustomBossAllowed")
            {
                strIndex = "arena.req.cards";
            }else if (req.type == "CustomBossNotAllowed")
            {
                strIndex = "arena.req.exclude.card";
            }

            //如果strIndex 不为空
            if (!string.IsNullOrEmpty(strIndex))
            {
                // Numeric requirement types are formatted with min and max. Deck, the AllBoss
                // types and the Custom types are formatted with a comma-joined parameter list
                // instead.
                if (req.type == "Clan" || req.type == "Level" || req.type == "Cost"
                    || req.type == "Star" || req.type == "CardRarity" || req.type == "CardLevel")
                {
                    //根据min max 取具体的值到字符串
                    uiLabel.SetData(StringUtil.GetString(strIndex, min, max));
                }
                else//CustomBossAllowed CustomBossNotAllowed又特殊性, 需要取卡片name
                {
                    string cards = string.Empty;
                    if(req.parameters != null)
                    {
                        foreach (string cardStr in req.parameters)
                        {
                            // Only the Custom types turn parameters into localized card names
                            // through the "card.name." prefix; other types use the raw strings.
                            // For example, ["x","y"] gives "X,Y" once the trailing comma is
                            // removed.
                            if(req.type == "CustomBossAllowed" || req.type == "CustomBossNotAllowed")
                            {
                                cards = cards + StringUtil.GetString("card.name." + cardStr) + ",";
                            }else
                                cards = cards + cardStr + ",";
                        }
                        if (!string.IsNullOrEmpty(cards))
                        {
                            // Drops the trailing comma left by the loop.
                            cards = cards.Remove(cards.Length - 1);
                        }
                    }

                    // When parameters is null the list argument is the empty string.
                    uiLabel.SetData(StringUtil.GetString(strIndex, cards));
                }

                //激活lable
                uiLabel.gameObject.SetActive(true);
                //如果锁定, 就红色, 否则绿色
                uiLabel.color = req.locked ? Color.red : Color.green;
            }
        }
    }

    /// <summary>
    /// Returns true only for a non-null array with at least one element; it counts by walking the
    /// array.
    /// </summary>
    private bool haveCostData(GDS_Cost[] data)
    {
        if (data == null)
        {
            return false;
        }

        int total = 0;
        foreach (var c in data)
        {
            ++total;
        }

        if (total > 0)
        {
            return true;
        }

        return false;
    }

    //预开状体
    void updateStatus()
    {
        // Exactly one of the three panels is shown: pre-open for status 3, paid entry for status
        // 4, and free entry for any other status.
        if (curSmallArena.arenaStatus == 3)//1 活动, 2 结束, 3 预开状态
        {
            enterSmallArena.gameObject.SetActive(false);
            preOpenPanel.gameObject.SetActive(true);
            needPayPanel.gameObject.SetActive(false);
        }
        else if (curSmallArena.arenaStatus == 4)//活动但是需要门票和gold情况
        {
            enterSmallArena.gameObject.SetActive(false);
            preOpenPanel.gameObject.SetActive(false);
            needPayPanel.gameObject.SetActive(true);
            // A forbidden arena keeps the paid panel visible but turns off its click and hides its
            // check texture.
            if (curSmallArena.isForbidden())
            {
                needPayPanel.click = false;
                needPay_enterCheckTex.gameObject.SetActive(false);
            }
            else
            {
                needPayPanel.click = true;
                needPay_enterCheckTex.gameObject.SetActive(true);
            }

            // The price label and the resource icon come from the first cost entry, and the icon
            // name comes from its type and subtype.
            if (GDSUtil.IsHaveCostData(curSmallArena.cost))
            {
                needPayPrice.SetData(curSmallArena.cost[0].count);
                int reqType = int.Parse(curSmallArena.cost[0].type);
                int subType = int.Parse(curSmallArena.cost[0].subType);
                string purchaseIcon = PropertyUtil.GetPurchaseIcon(reqType, subType);
                UISpriteAtlasGroup spriteGroup = resIcon.refObject as UISpriteAtlasGroup;
                spriteGroup.SetData(purchaseIcon);
            }
            else
            {
                FC.Debug.LogError("the arena cost is null!! Check the arena setting!!");
            }
        }
        else
        {
            // Covers every other status, including arenas shown in the expired tab;
            // OnClickEnterSmallArena also ignores clicks while that tab is selected.
            if (curSmallArena.isForbidden())
            {
                enterSmallArena.click = false;
                EnterCheckTex.gameObject.SetActive(false);
            }
            else
            {
                enterSmallArena.click = true;
                EnterCheckTex.gameObject.SetActive(true);
            }
            enterSmallArena.gameObject.SetActive(true);
            preOpenPanel.gameObject.SetActive(false);
            needPayPanel.gameObject.SetActive(false);
        }
    }

    //两个列表, 默认激活列表1
    private void OnClickActveArenaList(GameObject obj)
    {
        // A click on the tab that is already selected is ignored. Otherwise the tab visuals are
        // swapped and the list is rebuilt with the active filter, which also selects its first
        // entry.
        if (activeArenaListSelected)//已编辑, 计入return
        {
            return;
        }
        activeArenaListSelected = true;
        ActiveBackTex.gameObject.SetActive(false);
        ActiveCheckTex.gameObject.SetActive(true);
        ExpiredBackTex.gameObject.SetActive(true);
        ExpiredCheckTex.gameObject.SetActive(false);
        ClearArenaEntranceList();
        CreateArenaEntranceList(true);
        SoundHelper.PlaySFX("UI/Button/Tap");
    }

    /// <summary>
    /// Mirror of OnClickActveArenaList for the expired tab: it rebuilds the list with the filter
    /// set to false.
    /// </summary>
    private void OnClickExpiredArenaList(GameObject obj)
    {
        if (!activeArenaListSelected)//已编辑, 计入return
        {
            return;
        }
        activeArenaListSelected = false;
        ActiveBackTex.gameObject.SetActive(true);
        ActiveCheckTex.gameObject.SetActive(false);
        ExpiredBackTex.gameObject.SetActive(false);
        ExpiredCheckTex.gameObject.SetActive(true);
        ClearArenaEntranceList();
        CreateArenaEntranceList(false);
        SoundHelper.PlaySFX("UI/Button/Tap");
    }

    //预开状态,倒计时函数处理它的时候还游戏没开始, 但是预开状体没变, 我们需要在这里预处理但是依赖于data参数的变量们..
    private void OnTimerTick(object sender, SimpleEventArgs args)
    {
        // Keeps the label and the stored remaining seconds in step on every tick. At zero the
        // arena is set to status 1, so updateStatus swaps the pre-open panel for the enter panel.
        openDownCounting.text = go_timer.GetFormatTimer();
        curSmallArena.startDownCount = go_timer.timeSecs;
        if(go_timer.timeSecs == 0)
        {
            curSmallArena.arenaStatus = 1;//更新状体
            updateStatus();
        }
    }

    //回大厅
    private void OnGotoChrome(GameObject obj)
    {
        // Leaves the lobby for the "chrome" state; the menu's back item names the same
        // "GotoChrome" action.
        SoundHelper.PlaySFX("UI/Button/Tap");
        GameState.GotoState("chrome");
    }
}

/*
 * Runs the guild screen as a game state with four tabs (main, members, leaderboard and options),
 * each filled from server replies that arrive through OnNetEvent. Opening a tab sends a request.
 * The members and leaderboard replies are stored and then start a follow-up getGuild request, and
 * curPageType routes the getGuild reply to the matching page-fill method, so those two tabs need
 * two round trips before they render. The lists reach the UI through three data stores, which are
 * registered in OnEnter, bound to grids by UICustomListLink and deleted in OnLeave. Leaving the
 * main or options tab, or pressing the go-chrome button, sends any edited announcement, titles,
 * join type or description back to the server.
 */
using System;

using UnityEngine;

using FC.UI;
using FC.State;
using FC.Net;
using FC.DS;
using FC;

using Newtonsoft.Json.Linq;

using Debug = FC.Debug;

/// <summary>
/// The open tab and the user's own rank in guildData.guildInfo.memberType decide which controls can
/// be clicked and which actions a selected member row offers. The action-bar code labels memberType
/// 1 to 4 as leader, officer, elite and member.
/// </summary>
internal class GameStateGuildMain : GameState
{
    /// <summary>
    /// Returned by id, and also the name of the screen that OnEnter builds.
    /// </summary>
    public const string StateName = "GuildMain";

    /// <summary>
    /// These are the keys of the stores that hold the event, member and leaderboard lists. Each
    /// store exposes its items under the key "list", which the list links read.
    /// </summary>
    public const string DataStore_GuildEvents = "DataStoreGuildEvents";
    public const string DataStore_GuildMembers = "DataStoreGuildMembers";
    public const string DataStore_GuildLeaderBoard = "DataStore_GuildLeaderBoard";

    /// <summary>
    /// This is the page size sent as count in lookupGuild requests. A leaderboard that holds at
    /// least this many entries gets a show-more row.
    /// </summary>
    public const int LOOKUP_COUNT = 16;
    /// <summary>
    /// Sent unchanged as searchType with every lookupGuild request.
    /// </summary>
    public const int DEFAULT_SERRCH_TYPE = 1;
    /// <summary>
    /// Multiplied by LOOKUP_COUNT to cap the show-more row. From 16 × 50 = 800 entries upward, no
    /// further row is added, so paging stops.
    /// </summary>
    public const int SEEMORE_COUNT = 50;

    #region privateVariables
    /// <summary>
    /// NULL means no tab has been picked yet. A getGuild reply that arrives while the value is NULL
    /// is acknowledged without updating anything.
    /// </summary>
    enum PageType
    {
        MAIN,
        MEMBER,
        LEADER,
        OPTIONS,
        NULL
    }

    /// <summary>
    /// The numeric values are compared directly with the joinType field of the options data and
    /// sent back as the joinType of saveOption.
    /// </summary>
    enum JoinType
    {
        ANY = 1,
        APPROVAL = 2,
        INVITE = 3
    }

    /// <summary>
    /// Holds the latest guild data. Every getGuild reply with status 1 on the main, members or
    /// leaderboard tab replaces it, and the save, member-request and action-bar code read the
    /// user's memberType and guild id from it.
    /// </summary>
    private GuildVO guildData;
    /// <summary>
    /// refreshMemberPage stores this, but it is rendered only when the getGuild reply that follows
    /// arrives on the members tab.
    /// </summary>
    private GuildMembersVO membersData;
    /// <summary>
    /// Stored when the lookupGuild reply arrives. It supplies the guilds to append and nextPage,
    /// which both the reset check and the show-more request use.
    /// </summary>
    private GuildLookupVO leaderBoardData;
    /// <summary>
    /// Parsed from getGuild replies while the options tab is open. It supplies the guild id for
    /// editDesc and the expiry time shown in the disband confirmation.
    /// </summary>
    private GuildOptionVO optionData;
    private GuildDisbandVO disbandData;
    private GuildUndisbandVO undisbandData;

    /// <summary>
    /// Collects leaderboard rows across pages. It is cleared when a reply reports nextPage 1, and
    /// again on leaving the state.
    /// </summary>
    private GuildItemDataList leaderItemList;

    /// <summary>
    /// Snapshot of the options as loaded. saveOptionsSetting sends saveOption only when curSetting,
    /// rebuilt from the controls, differs from this snapshot.
    /// </summary>
    private OptionsSetting preSetting = new OptionsSetting();
    private OptionsSetting curSetting = new OptionsSetting();

    /// <summary>
    /// Uid of the member row selected last, reset to 0 by resetMemberSelection. The kick, promote,
    /// demote, info, mail and fight actions all send this value.
    /// </summary>
    private int selectedPlayerUid = 0;

    /// <summary>
    /// Description as loaded or last sent. If the label text differs from it on save, editDesc is
    /// sent.
    /// </summary>
    private string op_descCache = string.Empty;
    private string selectedPlayerName = string.Empty;
    /// <summary>
    /// Announcement as shown after loading or as last sent. saveAnnucement compares the input value
    /// with it.
    /// </summary>
    private string annouceCache = string.Empty;

    /// <summary>
    /// Reused for every crest preview refresh and refilled from guildInfo in setMainPageContent.
    /// </summary>
    private CrestSetting curCrestSetting = new CrestSetting(); 

    //Main Page UI Elements (screen.MainPage.) 
    private UINode mainCheckBtn;
    /// <summary>
    /// The CheckBtn nodes are the highlights for the active tab. resetUIState hides all four, and
    /// the tab handler shows one again.
    /// </summary>
    private UINode membersCheckBtn;
    private UINode leaderCheckBtn;
    private UINode optionsCheckBtn;

    /// <summary>
    /// These are the tab content roots. After resetUIState and a tab handler run, only the chosen
    /// page is active.
    /// </summary>
    private UINode mainPage;
    private UINode membersPage;
    private UINode leaderPage;
    private UINode optionsPage;

    private UILabel titleGuildName;
    private UIScrollGrid eventList;
    private UIPanel eventPanel;

    private UILabel leaderValue;
    private UILabel rankValue;     
    private UILabel mightValue;
    private UILabel membersValue;
    private UILabel giftLvValue;   

    private UILabel announceValue;
    /// <summary>
    /// This input sits on the announcement label's GameObject, and its value is what saveAnnucement
    /// compares and sends.
    /// </summary>
    private UIInput announceInput;

    private UIProgressBar levelBar;
    private UILabel levelValue;    
    private UILabel mightStateValue; 
    
    /// <summary>
    /// Holds the object behind the mp_crestPreview UIReference. When it is clickable, clicking it
    /// opens crest editing.
    /// </summary>
    private UINode mp_crestPreview;
    private UINode mp_inviteBtn;    

    //Members Page
    private UILabel mem_leaderValue;
    private UILabel mem_membersValue;   

    private UIPanel memberPanel;
    private UIGrid memberList;

    /// <summary>
    /// The action bar for the selected member has six slots. Builders fill them from index 0 and
    /// hide the unused slots at the end, so sprite i and button i are always set together.
    /// </summary>
    private UINode mem_actionBar;
    private UISpriteAtlas mem_action0;
    private UISpriteAtlas mem_action1;
    private UISpriteAtlas mem_action2;
    private UISpriteAtlas mem_action3;
    private UISpriteAtlas mem_action4;
    private UISpriteAtlas mem_action5;

    private UINode actionBar_item0;
    private UINode actionBar_item1;
    private UINode actionBar_item2;
    private UINode actionBar_item3;
    private UINode actionBar_item4;
    private UINode actionBar_item5;

    private UINode action0_btn;
    private UINode action1_btn;
    private UINode action2_btn;
    private UINode action3_btn;
    private UINode action4_btn;
    private UINode action5_btn;

    //LeaderBoard Page
    private UIScrollList LeaderBoardList;
    /// <summary>
    /// The guild's own rank shown on the leaderboard tab. When the first page arrives, the rows are
    /// cleared and LeaderBoardList.count is reset to 0.
    /// </summary>
    private UILabel LeaderPage_RankValue;


    //Options Page
    private UICheckBox checkBox_Any;
    private UICheckBox checkBox_Approval;	
	private UICheckBox checkBox_Invite;		

    private UINode op_leader_bg;	
    private UINode op_office_bg;	
    private UINode op_elite_bg;
    private UINode op_mem_bg;		

    private UILabel op_leaderValue;	
    private	UILabel op_officerValue;	
    private	UILabel op_eliteValue;
    private	UILabel op_memberValue;		

    private UILabel op_descValue;	
    private UIInput op_descInput;		

    /// <summary>
    /// This label sits on a shared button. It reads disband for memberType 1 and leave for anyone
    /// else, matching the handler that setOptionPageContent binds.
    /// </summary>
    private UILabel op_GuildOptionBtnLabel;		
    private UINode op_leaveGuildBtn;	
    /// <summary>
    /// Only one of these two panels is shown at a time. setOptionPageContent and the disband and
    /// undisband replies switch between them.
    /// </summary>
    private UINode op_disbandPanelNode;
    private UINode op_unDisbandPanelNode;
    private UINode op_unDisbandGuildBtn;
    private UILabel op_unDisbandGuildBtnLabel;

    #endregion privateVariables
    private PageType curPageType = PageType.NULL;
    private JoinType curJoinType = JoinType.ANY;
    /// <summary>
    /// A single mail payload reused by every mail action. Its recipient fields are overwritten each
    /// time.
    /// </summary>
    private MailItemVO mailData = new MailItemVO();

    public GameStateGuildMain()
    {

    }

    public override string id { get { return StateName; } } 

    public override void Initialize()
    {
    }

    public override void Dispose()
    {
        base.Dispose();
    }

    /// <summary>
    /// Expects the GuildVO to show. Without it, the state pops itself before creating any UI. The
    /// main page is filled from the passed data, so no request is sent on entry.
    /// </summary>
    protected override void OnEnter(object data)
    {
        guildData = data as GuildVO;

        if (guildData == null)
        {
            Debug.LogWarning("The guildData is null! Cann't enter GuildGate!");
            PopState();
            return;
        }

        // The stores must exist before setMainPageContent writes the event list into
        // DataStore_GuildEvents.
        registerDataStore();

        UIScreen screen = CreateScreen(GameStateGuildMain.StateName);
        if (screen == null)
        {
            return;
        }

        curPageType = PageType.NULL;
        leaderItemList = new GuildItemDataList();
        // Clears a static flag on the crest-editing state each time this state is entered.
        GameStateGuildEditCrest.bFirstTimeEditCrest = false; 
        
        // The node lookups must come before resetUIState and every page fill, because all of them
        // dereference the fields set here.
        initUIElement(screen);
        resetUIState();

        curPageType = PageType.MAIN;
        mainCheckBtn.gameObject.SetActive(true);
        mainPage.gameObject.SetActive(true);

        setMainPageContent(guildData);
        setMenu();      

        PushScreen(screen); 
    }

    /// <summary>
    /// Drops the collected leaderboard rows, so a later entry starts from an empty list. It then
    /// turns off the menu and background states that setMenu activated, pops the screen and finally
    /// deletes the data stores.
    /// </summary>
    protected override void OnLeave()
    {       
        if (leaderItemList != null)
            leaderItemList.list.Clear();

        DisableState("menu");
        DisableState("Background");
        PopScreen();

        unregisterDataStore();
    }

    /// <summary>
    /// Runs when the state resumes. setMenu disables the menu and background states and activates
    /// them again, so they show over this screen once more.
    /// </summary>
    protected override void OnContinued(string prevID)
    {
        setMenu();
    }

    /// <summary>
    /// Returns true for the ids handled here. A getGuild reply goes unhandled (false) while the
    /// screen is not shown. For each parsed reply, a null result is logged and swallowed, and any
    /// status other than 1 pops this state.
    /// </summary>
    public override bool OnNetEvent(string id, JToken data)
    {
        switch (id)
        {
            case "getGuild":
                if (!isShow)
                {
                    return false;
                }

                // One request id serves every tab, so the current tab decides how the reply is
                // read: as a GuildVO for the main, members and leaderboard tabs, and as a
                // GuildOptionVO for options.
                if (curPageType == PageType.MAIN)
                {
                    GuildVO _guildData = JSON.ParseObject<GuildVO>(data.ToString());

                    if (_guildData == null)
                    {
                        Debug.LogWarning("the guildVO data is null.. From GameStateGuildMain..");
                        return true;
                    }
                    if (_guildData.status == 1)
                    {
                        guildData = _guildData;
                        setMainPageContent(guildData);
                    }
                    else
                    {
                        PopState();
                    }
                }
                else if (curPageType == PageType.OPTIONS)
                {
                    optionData = JSON.ParseObject<GuildOptionVO>(data.ToString());

                    if (optionData == null)
                    {
                        Debug.LogWarning("the guildOption data is null.. From GameStateGuildMain..");
                        return true;
                    }
                    if (optionData.status == 1)
                    {
                        setOptionPageContent();
                    }
                    else
                    {
                        PopState();
                    }
                }
                else if (curPageType == PageType.MEMBER)
                {
                    // On the members and leaderboard tabs, this reply is the second step of a
                    // sequence started by getMembers or lookupGuild. The page-fill methods need
                    // both the stored list data and fresh guildData.
                    GuildVO _guildData = JSON.ParseObject<GuildVO>(data.ToString());

                    if (_guildData == null)
                    {
                        Debug.LogWarning("the guildVO data is null.. From GameStateGuildMain..");
                        return true;
                    }
                    if (_guildData.status == 1)
                    {
                        guildData = _guildData;
                        setMembersPageContent();
                    }
                    else
                    {
                        PopState();
                    }
                }
                else if (curPageType == PageType.LEADER)
                {
                    GuildVO _guildData = JSON.ParseObject<GuildVO>(data.ToString());

                    if (_guildData == null)
                    {
                        Debug.LogWarning("the guildVO data is null.. From GameStateGuildMain..");
                        return true;
                    }
                    if (_guildData.status == 1)
                    {
                        guildData = _guildData;
                        setLeaderBoardPageContent();
                    }
                    else
                    {
                        PopState();
                    }
                }

                return true;

            // Stores the member list and chains a getGuild request. Rendering waits for that
            // reply.
            case "getMembers":
                refreshMemberPage(data.ToString());
                return true;

            // Stored here and rendered only after the chained getGuild reply. Any status other
            // than 1 pops the state.
            case "lookupGuild":
                leaderBoardData = JSON.ParseObject<GuildLookupVO>(data.ToString());
                
                if (leaderBoardData == null)
                {
                    Debug.LogWarning("the GuildLeaderBoard data is null.. From GameStateGuildMain..");
                    return true;
                }
                if (leaderBoardData.status == 1)
                {
                    updateGuildInfo();
                }
                else
                {
                    PopState();
                }

                return true;

            // The leave confirmation ends here: a leave reply switches to the chrome state.
            case "leave":
                GameState.GotoState("chrome", null, false);
                return true;

            // When the returned guildInfo has memberType 1, the disband panel is replaced by the
            // undisband panel. Otherwise the panels stay as they are.
            case "GuildService.disband":
                disbandData = JSON.ParseObject<GuildDisbandVO>(data.ToString());

                if (disbandData == null)
                {
                    Debug.LogWarning("the GuildDisband data is null.. From GameStateGuildMain..");
                    return true;
                }

                if (disbandData.guildInfo.memberType == 1)
                {
                    op_disbandPanelNode.gameObject.SetActive(false);
                    op_unDisbandPanelNode.gameObject.SetActive(true);
                }

                return true;

            // The reverse of the disband reply: for memberType 1, the disband panel comes back and
            // the undisband panel is hidden.
            case "GuildService.undisband":
                undisbandData = JSON.ParseObject<GuildUndisbandVO>(data.ToString());

                if (undisbandData == null)
                {
                    Debug.LogWarning("the GuildUnDisband data is null.. From GameStateGuildMain..");
                    return true;
                }

                if (undisbandData.guildInfo.memberType == 1)
                {
                    op_disbandPanelNode.gameObject.SetActive(true);
                    op_unDisbandPanelNode.gameObject.SetActive(false);
                }

                return true;

            // This is the reply to the player-info action. The parsed player is flagged as another
            // player and shown in the pushed playerInfo state.
            case "getOtherInfo":
                PlayerInfo otherPlayerInfo = JSON.ParseObject<PlayerInfo>(data.ToString());
                otherPlayerInfo.isOtherPlayer = true;

                GameState.PushState("playerInfo", otherPlayerInfo);          
                return true;
        }

        return false;
    }    

    /// <summary>
    /// Parses the member reply. On status 1 it asks for guild data and leaves rendering to that
    /// reply. Any other status pops the state, and a null parse is only logged.
    /// </summary>
    private void refreshMemberPage(string memberDataStr)
    {
        membersData = JSON.ParseObject<GuildMembersVO>(memberDataStr);

        if (membersData == null)
        {
            Debug.LogWarning("the GuildMembers data is null.. From GameStateGuildMain..");
            return;
        }

        if (membersData.status == 1)
        {
            updateGuildInfo();
        }
        else
        {
            PopState();
        }
    }

    /// <summary>
    /// Disables the menu first, so ActiveState gets a fresh MenuData that holds a single back item.
    /// It also shows the common background.
    /// </summary>
    private void setMenu()
    {
        DisableState("menu");

        GameStateMenu.MenuData data = new GameStateMenu.MenuData();
        data.AddMenuItem("back", "sidebar.common.back", "GotoChrome", null, false, false);

        ActiveState("menu", data);
        ActiveState("Background", "Art/Common/background/common_bg");
    }

    /// <summary>
    /// Creates the three list stores under the keys that the page-fill methods and list links use.
    /// </summary>
    private void registerDataStore()
    {
        CreateDataStoreClass<GuildEventItemList>(GameStateGuildMain.DataStore_GuildEvents);
        CreateDataStoreClass<GuildMemberItemList>(GameStateGuildMain.DataStore_GuildMembers);
        CreateDataStoreClass<GuildItemDataList>(GameStateGuildMain.DataStore_GuildLeaderBoard);
    }

    private void unregisterDataStore()
    {
        DeleteDataStore(DataStore_GuildEvents);
        DeleteDataStore(DataStore_GuildMembers);
        DeleteDataStore(DataStore_GuildLeaderBoard);
    }

    /// <summary>
    /// Sends getGuild with no extra data, as the second step after a member or leaderboard reply.
    /// If no request is built, nothing is sent and the page is not rendered.
    /// </summary>
    private void updateGuildInfo()
    {
        Request request = GameState.GetRequest("getGuild");

        if (request != null )
        {
            GameState.SendRequest(request, null);
        }
    }

    /// <summary>
    /// Resolves each node by name in the screen and binds the tab, go-chrome, invite and crest
    /// handlers. The leave, disband and undisband handlers are bound later in setOptionPageContent,
    /// because which handler the shared button gets depends on rank.
    /// </summary>
    private void initUIElement(UIScreen root)
    {
        mainCheckBtn = root.GetUINode("MainCheckBtn");
        membersCheckBtn = root.GetUINode("MembersCheckBtn");
        leaderCheckBtn = root.GetUINode("LeaderCheckBtn");
        optionsCheckBtn = root.GetUINode("OptionsCheckBtn");

        mainPage = root.GetUINode("MainPage");
        membersPage = root.GetUINode("MembersPage");
        leaderPage = root.GetUINode("LeaderPage");
        optionsPage = root.GetUINode("OptionsPage");

        titleGuildName = root.GetUINode("Title_GuildName") as UILabel;
        eventList = root.GetUINode("EventList") as UIScrollGrid;
        eventPanel = root.GetUINode("EventPanel") as UIPanel;

        leaderValue = root.GetUINode("LeaderValue") as UILabel;  
        rankValue = root.GetUINode("RankValue") as UILabel;
        mightValue = root.GetUINode("MightValue") as UILabel;
        membersValue = root.GetUINode("MemberValue") as UILabel;
        giftLvValue = root.GetUINode("GiftLvValue") as UILabel;

        announceValue = root.GetUINode("AnnounceLabel") as UILabel;
        // The announcement input lives on the same GameObject as its display label. op_descInput
        // is found the same way.
        announceInput = announceValue.GetComponent<UIInput>();

        levelBar = root.GetUINode("levelExpBar") as UIProgressBar;
        levelValue = root.GetUINode("GuildLevelValue") as UILabel;
        mightStateValue = root.GetUINode("MightStateValue") as UILabel;

        // The crest preview is reached through a UIReference. Preview updates and the click
        // binding both use its refObject.
        UIReference crestPreviewRef = root.GetUINode("mp_crestPreview") as UIReference;
        mp_crestPreview = crestPreviewRef.refObject;

        mem_leaderValue = root.GetUINode("Mem_LeaderValue") as UILabel;  
        mem_membersValue = root.GetUINode("Mem_MemberValue") as UILabel;

        memberPanel = root.GetUINode("ContentPanal_Member") as UIPanel;
        memberList = root.GetUINode("GuildMemberList") as UIGrid;

        mem_actionBar = root.GetUINode("member_ActionBar");
        mem_action0 = root.GetUINode("mem_action0") as UISpriteAtlas;
        mem_action1 = root.GetUINode("mem_action1") as UISpriteAtlas;
        mem_action2 = root.GetUINode("mem_action2") as UISpriteAtlas;
        mem_action3 = root.GetUINode("mem_action3") as UISpriteAtlas;
        mem_action4 = root.GetUINode("mem_action4") as UISpriteAtlas;
        mem_action5 = root.GetUINode("mem_action5") as UISpriteAtlas;

        actionBar_item0 = root.GetUINode("actionBar_item0");
        actionBar_item1 = root.GetUINode("actionBar_item1");
        actionBar_item2 = root.GetUINode("actionBar_item2");
        actionBar_item3 = root.GetUINode("actionBar_item3");
        actionBar_item4 = root.GetUINode("actionBar_item4");
        actionBar_item5 = root.GetUINode("actionBar_item5");

        action0_btn = root.GetUINode("action0_Btn");
        action1_btn = root.GetUINode("action1_Btn");
        action2_btn= root.GetUINode("action2_Btn");
        action3_btn = root.GetUINode("action3_Btn");
        action4_btn = root.GetUINode("action4_Btn");
        action5_btn = root.GetUINode("action5_Btn");


        LeaderBoardList = root.GetUINode("LeaderBoardItemList") as UIScrollList;
        LeaderPage_RankValue = root.GetUINode("LeaderPage_RankValue") as UILabel;

        checkBox_Any = root.GetUINode("op_checkBox_any") as UICheckBox;
        checkBox_Approval = root.GetUINode("op_checkBox_approval") as UICheckBox;
        checkBox_Invite = root.GetUINode("op_checkBox_invite") as UICheckBox;
        op_leader_bg = root.GetUINode("op_leader_bg");
        op_office_bg = root.GetUINode("op_officer_bg");
        op_elite_bg = root.GetUINode("op_elite_bg");
        op_mem_bg = root.GetUINode("op_mem_bg");
        op_leaderValue = root.GetUINode("Op_LeaderValue") as UILabel;
        op_officerValue = root.GetUINode("Op_OfficerValue") as UILabel;
        op_eliteValue = root.GetUINode("Op_EliteValue") as UILabel;
        op_memberValue = root.GetUINode("Op_MemValue") as UILabel;
        op_descValue = root.GetUINode("op_DescValue") as UILabel;
        op_descInput = op_descValue.GetComponent<UIInput>();
        op_GuildOptionBtnLabel = root.GetUINode("GuildOptionBtnLabel") as UILabel;
        op_leaveGuildBtn = root.GetUINode("op_DisbandBtn");
        op_disbandPanelNode = root.GetUINode("DisbandPanel");
        op_unDisbandPanelNode = root.GetUINode("UnDisbandPanel");
        op_unDisbandGuildBtn = root.GetUINode("op_UnDisbandBtn");
        op_unDisbandGuildBtnLabel = root.GetUINode("UnGuildOptionBtnLabel") as UILabel;


        UINode mainBtn = root.GetUINode("MainBtn");
        UIEventListener.Get(mainBtn.gameObject).onClick = onClickMainBtn;

        UINode memberBtn = root.GetUINode("MembersBtn");
        UIEventListener.Get(memberBtn.gameObject).onClick = onClickMemberBtn;

        UINode leaderBtn = root.GetUINode("LeaderBtn");
        UIEventListener.Get(leaderBtn.gameObject).onClick = onClickLeaderBoardBtn;

        UINode optionBtn = root.GetUINode("OptionsBtn");
        UIEventListener.Get(optionBtn.gameObject).onClick = onClickOptionsBtn;

        UINode goChromebtn = root.GetUINode("GoChrome");
        UIEventListener.Get(goChromebtn.gameObject).onClick = onClickGotoChromeBtn;

        mp_inviteBtn = root.GetUINode("InviteBtn");
        UIEventListener.Get(mp_inviteBtn.gameObject).onClick = onClickInviteBtn;

        UIEventListener.Get(mp_crestPreview.gameObject).onClick = onClickEditCrestBtn;
    }

    /// <summary>
    /// Hides all four highlights and all four pages. Every tab switch calls this before showing one
    /// highlight and one page.
    /// </summary>
    private void resetUIState()
    {
        mainCheckBtn.gameObject.SetActive(false);
        membersCheckBtn.gameObject.SetActive(false);
        leaderCheckBtn.gameObject.SetActive(false);
        optionsCheckBtn.gameObject.SetActive(false);

        mainPage.gameObject.SetActive(false);
        membersPage.gameObject.SetActive(false);
        leaderPage.gameObject.SetActive(false);
        optionsPage.gameObject.SetActive(false);
    }

    /// <summary>
    /// Saves pending edits on the open tab (the options, or the announcement) before switching to
    /// chrome. The members and leaderboard tabs have nothing to save.
    /// </summary>
    private void onClickGotoChromeBtn(GameObject obj)
    {
        if (curPageType == PageType.OPTIONS)
        {
            saveOptionsSetting();
        }
        else if (curPageType == PageType.MAIN)
        {
            saveAnnucement();
        }

        GameState.GotoState("chrome");
    }

    /// <summary>
    /// Does nothing when main is already open. The old tab is recorded before curPageType is
    /// overwritten, so its edits can still be saved after the new page is requested.
    /// </summary>
    private void onClickMainBtn(GameObject obj)
    {
        if (curPageType != PageType.MAIN)
        {
            bool checkOpFlag = false;
            if (curPageType == PageType.OPTIONS)
            {
                checkOpFlag = true;
            }

            resetUIState();
            curPageType = PageType.MAIN;

            mainCheckBtn.gameObject.SetActive(true);
            mainPage.gameObject.SetActive(true);
            onOpenMainPage();
            if (checkOpFlag)
            {
                saveOptionsSetting();
            }
        }
    }

    /// <summary>
    /// Leaving main saves the announcement, and leaving options saves the settings. Both flags
    /// record the old tab before curPageType changes.
    /// </summary>
    private void onClickMemberBtn(GameObject obj)
    {
        if (curPageType != PageType.MEMBER)
        {
            bool checkOpFlag = false;
            if (curPageType == PageType.OPTIONS)
            {
                checkOpFlag = true;
            }

            bool checkMainFlag = false;
            if (curPageType == PageType.MAIN)
            {
                checkMainFlag = true;
            }

            resetUIState();
            curPageType = PageType.MEMBER;
            
            membersCheckBtn.gameObject.SetActive(true);
            membersPage.gameObject.SetActive(true);
            onOpenMembersPage();
            if (checkOpFlag)
            {
                saveOptionsSetting();
            }

            if (checkMainFlag)
            {
                saveAnnucement();
            }
        }
    }

    /// <summary>
    /// Follows the same sequence as the members tab: record the old tab, switch, request page 0,
    /// then save what the old tab held.
    /// </summary>
    private void onClickLeaderBoardBtn(GameObject obj)
    {
        if (curPageType != PageType.LEADER)
        {
            bool checkOpFlag = false;
            if (curPageType == PageType.OPTIONS)
            {
                checkOpFlag = true;
            }

            bool checkMainFlag = false;
            if (curPageType == PageType.MAIN)
            {
                checkMainFlag = true;
            }

            resetUIState();
            curPageType = PageType.LEADER;

            leaderCheckBtn.gameObject.SetActive(true);
            leaderPage.gameObject.SetActive(true);
            onOpenLeaderBoardPage();
            if (checkOpFlag)
            {
                saveOptionsSetting();
            }

            if (checkMainFlag)
            {
                saveAnnucement();
            }
        }
    }

    /// <summary>
    /// Since this handler runs only when options is not the open tab, the only edit to save here is
    /// the main tab's announcement.
    /// </summary>
    private void onClickOptionsBtn(GameObject obj)
    {
        if (curPageType != PageType.OPTIONS)
        {
            bool checkMainFlag = false;
            if (curPageType == PageType.MAIN)
            {
                checkMainFlag = true;
            }

            resetUIState();
            curPageType = PageType.OPTIONS;

            optionsCheckBtn.gameObject.SetActive(true);
            optionsPage.gameObject.SetActive(true);
            onOpenOptionPage();

            if (checkMainFlag)
            {
                saveAnnucement();
            }
        }
    }
    /// <summary>
    /// Pushes the GuildInvite state without passing data.
    /// </summary>
    private void onClickInviteBtn(GameObject obj)
    {
        GameState.PushState("GuildInvite", null);
    }

    /// <summary>
    /// Refreshes the main tab. The getGuild reply goes to setMainPageContent because curPageType is
    /// already MAIN when the reply is handled.
    /// </summary>
    private void onOpenMainPage()
    {
        Request request = GameState.GetRequest("getGuild");

        if (request != null)
        {
            GameState.SendRequest(request, null);
        }
    }

    /// <summary>
    /// Requests the first 8 members (page 0) of the guild whose id is read from guildData, so
    /// guildData.guildInfo must be set.
    /// </summary>
    private void onOpenMembersPage()
    {
        Request request = GameState.GetRequest("getMembers");

        if (request != null)
        {
            request.AddData("guildId", guildData.guildInfo.id.ToString());
            request.AddData("page", "0");
            request.AddData("count", "8");
            GameState.SendRequest(request, null);
        }
    }

    /// <summary>
    /// Requests one leaderboard page of LOOKUP_COUNT guilds with an empty prefix. Opening the tab
    /// asks for page 0, and the show-more row asks for leaderBoardData.nextPage.
    /// </summary>
    private void onOpenLeaderBoardPage(int page = 0)
    {
        Request request = GameState.GetRequest("lookupGuild");

        if (request != null)
        {
            request.AddData("prefix", string.Empty);
            request.AddData("page", page);
            request.AddData("count", GameStateGuildMain.LOOKUP_COUNT);
            request.AddData("searchType", GameStateGuildMain.DEFAULT_SERRCH_TYPE);

            GameState.SendRequest(request, null);
        }
    }

    /// <summary>
    /// Sends the same getGuild request as the main tab. With curPageType already set to OPTIONS,
    /// the reply is parsed as option data.
    /// </summary>
    private void onOpenOptionPage()
    {
        Request request = GameState.GetRequest("getGuild");

        if (request != null)
        {
            GameState.SendRequest(request, null);
        }
    }

    /// <summary>
    /// Fills the main tab from one GuildVO: header values, announcement, level progress, the
    /// flattened event list and the crest preview. Rank decides whether the announcement, crest and
    /// invite button can be clicked. Data without guildInfo is ignored.
    /// </summary>
    private void setMainPageContent(GuildVO data)
    {
        if (data == null || data.guildInfo == null)
        {
            return;
        }

        titleGuildName.SetData(data.guildInfo.name);
        leaderValue.SetData(data.guildInfo.leader);
        rankValue.SetData(data.guildInfo.rank.ToString());
        mightValue.SetData(data.guildInfo.mights.ToString());
        membersValue.SetData(data.guildInfo.members.ToString()+"/"+data.guildInfo.maxMember.ToString());
        giftLvValue.SetData(data.guildInfo.giftLevel.ToString());

        // A null or empty announcement shows the localized default text instead.
        if (data.guildInfo.announcement != null && data.guildInfo.announcement.Length > 0)
        {
            announceValue.SetData(data.guildInfo.announcement);
        }
        else
        {
            string ann = StringUtil.GetString("guild.main.announcement");
            announceValue.SetData(ann);
        }

        // Caches the text actually shown, so saveAnnucement sends only when the input differs from
        // it.
        annouceCache = announceValue.text;

        // memberType 3 and 4 get a read-only announcement. This matches saveAnnucement, which
        // sends only for memberType below 3.
        if (data.guildInfo.memberType == 3 || data.guildInfo.memberType == 4)
        {
            announceValue.click = false;
        }
        else
        {
            announceValue.click = true;
        }

        levelValue.SetData("LV" + data.guildInfo.level.ToString());
        // Below the maximum level, the text and bar show curMights over maxMights; for example,
        // 250/1000 gives a progress of 0.25. At the maximum level, the count text is cleared and
        // the bar is set full.
        if (data.guildInfo.level < data.guildInfo.maxLevel)
        {
            mightStateValue.SetData(data.guildInfo.curMights.ToString() + "/" + data.guildInfo.maxMights.ToString());
            float proVal = (float)data.guildInfo.curMights / data.guildInfo.maxMights;
            levelBar.SetProgress(proVal);
        }
        else
        {
            mightStateValue.SetData(string.Empty);
            levelBar.SetProgress(1.0f);
        }

        // Flattens each group's events into a single list, dropping null entries and events of
        // type 8.
        GuildEventItemList events = new GuildEventItemList();

        foreach (GuildEvents e in data.guildInfo.guildEvents)
        {
            foreach (GuildEvent e2 in e.events)
            {
                if (e2 != null)
                {
                    if (e2.type == 8)
                    {
                        continue;
                    }
                    events.list.Add(e2);
                }
            }
        }

        // Writes the flattened list under "list" and binds the event grid to that store key.
        GameState.GetDataStore(DataStore_GuildEvents).SetValue("list", events.list);

        UICustomListLink link = UICustomListLink.Link<GuildEventItemDataLink>(eventList, DataStore_GuildEvents, "list");

        //Update Crest Preview
        curCrestSetting.crestShapeID = data.guildInfo.crestShapeId;
        // Copies the five crest fields into the shared setting and redraws the preview from them.
        curCrestSetting.crestStyleID = data.guildInfo.crestStyleId;
        curCrestSetting.crestEmblemID = data.guildInfo.crestEmblem;
        curCrestSetting.crestBaseColorID = data.guildInfo.crestBaseColor;
        curCrestSetting.crestPrimaryColorID = data.guildInfo.crestPrimaryColor; 
        GuildCrestUtil.UpdateCrestPreview(mp_crestPreview, curCrestSetting);

        // Crest editing can be clicked only for memberType 1. memberType 4 also loses click on the
        // invite button.
        if (data.guildInfo.memberType == 1)
        {
            mp_crestPreview.click = true;
        }
        else//Disable edit crest edit if not leader 
        {
            mp_crestPreview.click = false;
            if (data.guildInfo.memberType == 4)
            {
                mp_inviteBtn.click = false;
            }
        }
    }

    /// <summary>
    /// Needs both the stored member reply and guildData. It shows officer and member counts and
    /// clears any old selection. Each member is wrapped with the guild's four rank aliases, and the
    /// member grid is bound so its ClickGuildMember action calls OnGuildMemberSelected.
    /// </summary>
    private void setMembersPageContent()
    {
        if (membersData == null || guildData == null || guildData.guildInfo == null)
        {
            return;
        }

        // Displayed as officers/maxOfficer, for example 2/5. The member label below uses
        // members/maxMember the same way.
        string officer = guildData.guildInfo.officers.ToString() + "/" + guildData.guildInfo.maxOfficer.ToString();
        mem_leaderValue.SetData(officer);
        mem_membersValue.SetData(guildData.guildInfo.members.ToString() + "/" + guildData.guildInfo.maxMember.ToString());

        resetMemberSelection();

        GuildMemberItemList data = new GuildMemberItemList();

        foreach (GuildMemberVO c in membersData.allMembers)
        {
            GuildMemberItemData memberItemData = new GuildMemberItemData();
            memberItemData.member = c;
            memberItemData.leaderAlias = guildData.guildInfo.leaderAlias;
            memberItemData.memberAlias = guildData.guildInfo.memberAlias;
            memberItemData.officerAlias = guildData.guildInfo.officerAlias;
            memberItemData.eliteAlias = guildData.guildInfo.eliteAlias;

            data.list.Add(memberItemData);
        }

        GameState.GetDataStore(DataStore_GuildMembers).SetValue("list", data.list);

        UICustomListLink link = UICustomListLink.Link<GuildMemberItemDataLink>(memberList, DataStore_GuildMembers, "list");

        link.actions.On<int, int, string>("ClickGuildMember", OnGuildMemberSelected);
    }

    /// <summary>
    /// Appends the stored lookup page to leaderItemList and rebinds the scroll list. A show-more
    /// row is added at the end while the list is within the paging range.
    /// </summary>
    private void setLeaderBoardPageContent()
    {
        if (leaderBoardData == null || guildData == null || guildData.guildInfo == null)
        {
            return;
        }

        LeaderPage_RankValue.SetData(guildData.guildInfo.rank.ToString());

        // nextPage 1 marks the reply to the first page, so older rows and the scroll list count
        // are reset.
        if (leaderBoardData.nextPage == 1)
        {            
            leaderItemList.list.Clear();
            LeaderBoardList.count = 0;
        }

        // Removes the entry at the end, the slot where the previous pass put its show-more row,
        // before the new guilds are appended.
        int oldDataCount = leaderItemList.list.Count;
        if (oldDataCount > 0)
        {
            leaderItemList.list.RemoveAt(oldDataCount - 1);
        }
        foreach (GuildItem item in leaderBoardData.guilds)
        {
            GuildItemData tmpItemData = new GuildItemData();
            tmpItemData.item = item;

            leaderItemList.list.Add(tmpItemData);
        }

        int curDataCount = leaderItemList.list.Count;

        // Adds a show-more row when the list holds 16 to 799 entries. For example, a first page of
        // 16 guilds gives 16 rows plus show-more, which is 17. The next page removes that row to
        // leave 16, adds 16 to reach 32, and appends a new show-more for 33.
        if (curDataCount >= GameStateGuildMain.LOOKUP_COUNT && curDataCount < GameStateGuildMain.SEEMORE_COUNT * GameStateGuildMain.LOOKUP_COUNT)
        {
            GuildItemData tmpItemData = new GuildItemData();
            tmpItemData.showMore = true;

            leaderItemList.list.Add(tmpItemData);
        }

        FC.State.GameState.GetDataStore(DataStore_GuildLeaderBoard).SetValue("list", leaderItemList.list);

        UICustomListLink link = UICustomListLink.Link<GuildLeaderBoardItemDataLink>(LeaderBoardList, DataStore_GuildLeaderBoard, "list");
        // The lambda reads leaderBoardData when the row is clicked, so it requests the nextPage of
        // whichever reply is current at that moment.
        link.actions.On<GuildItem>(GuildLeaderBoardItemDataLink.Event_ClickShowMore, item => onOpenLeaderBoardPage(leaderBoardData.nextPage));
    }

    /// <summary>
    /// Fills the options tab from optionData and decides whether its controls can be edited by
    /// rank. It then seeds both the preSetting and curSetting snapshots from what is shown.
    /// </summary>
    private void setOptionPageContent()
    {
        if (optionData == null)
        {
            return;
        }

        setJoinTypeContent(optionData.guildInfo.joinType);

        // An empty alias falls back to the localized default title. eliteAlias is first turned
        // from null into an empty string; the other aliases are used as they come.
        string title = optionData.guildInfo.leaderAlias.Length > 0 ? optionData.guildInfo.leaderAlias : StringUtil.GetString("guild.title.leader");
        op_leaderValue.SetData(title);

        title = optionData.guildInfo.officerAlias.Length > 0 ? optionData.guildInfo.officerAlias : StringUtil.GetString("guild.title.officer");
        op_officerValue.SetData(title);

        if (optionData.guildInfo.eliteAlias == null)
        {
            optionData.guildInfo.eliteAlias = string.Empty;
        }
        title = optionData.guildInfo.eliteAlias.Length > 0 ? optionData.guildInfo.eliteAlias : StringUtil.GetString("guild.title.elite");
        op_eliteValue.SetData(title);

        title = optionData.guildInfo.memberAlias.Length > 0 ? optionData.guildInfo.memberAlias : StringUtil.GetString("guild.title.member");
        op_memberValue.SetData(title);

        op_descValue.SetData(optionData.guildInfo.desc);
        op_descCache = optionData.guildInfo.desc;      

        // memberType 1 gets an editable description and titles, the disband or undisband panel by
        // guildStatus, and both disband handlers. Any other rank gets read-only controls, join
        // checkboxes that cannot be clicked, and a leave button.
        if (optionData.guildInfo.memberType == 1)
        {
            op_descValue.color = new Color(0.996f, 0.945f, 0.831f, 1f);

            op_descValue.click = true;
            op_leader_bg.click = true;
            op_office_bg.click = true;
            op_elite_bg.click = true;
            op_mem_bg.click = true;

            op_GuildOptionBtnLabel.SetData(StringUtil.GetString("guild.options.disband"));
            op_unDisbandGuildBtnLabel.SetData(StringUtil.GetString("guild.options.unDisband"));

            // guildStatus 1 shows the disband panel; any other value shows the undisband panel.
            if (optionData.guildInfo.guildStatus == 1)
            {
                op_disbandPanelNode.gameObject.SetActive(true);
                op_unDisbandPanelNode.gameObject.SetActive(false);
            }
            else
            {
                op_disbandPanelNode.gameObject.SetActive(false);
                op_unDisbandPanelNode.gameObject.SetActive(true);
            }

            UIEventListener.Get(op_unDisbandGuildBtn.gameObject).onClick = onClickUnDisbandGuildBtn;
            UIEventListener.Get(op_leaveGuildBtn.gameObject).onClick = onClickDisbandGuildBtn;
        }
        else
        {
            op_descValue.color = Color.grey;

            op_descValue.click = false;
            op_leader_bg.click = false;
            op_office_bg.click = false;
            op_elite_bg.click = false;
            op_mem_bg.click = false;
            checkBox_Any.click = false;
            checkBox_Approval.click = false;
            checkBox_Invite.click = false;

            op_disbandPanelNode.gameObject.SetActive(true);
            op_unDisbandPanelNode.gameObject.SetActive(false);

            op_GuildOptionBtnLabel.SetData(StringUtil.GetString("guild.options.leave"));
            UIEventListener.Get(op_leaveGuildBtn.gameObject).onClick = onClickLeaveGuildBtn;
        }

        // Both snapshots start from the titles and join type on display, so a save with no edits
        // finds them equal and sends no saveOption.
        preSetting.joinType = (int)curJoinType;
        preSetting.leaderAlias = op_leaderValue.text;
        preSetting.officerAlias = op_officerValue.text;
        preSetting.eliteAlias = op_eliteValue.text;
        preSetting.memberAlias = op_memberValue.text;

        curSetting.joinType = preSetting.joinType;
        curSetting.leaderAlias = preSetting.leaderAlias;
        curSetting.officerAlias = preSetting.officerAlias;
        curSetting.eliteAlias = preSetting.eliteAlias;
        curSetting.memberAlias = preSetting.memberAlias;
    }

    /// <summary>
    /// Sets the selection to 0, clears the highlight on every member row under the grid and hides
    /// the action bar.
    /// </summary>
    private void resetMemberSelection()
    {
        selectedPlayerUid = 0;

        GuildMemberItemDataLink[] items = memberList.GetComponentsInChildren<GuildMemberItemDataLink>();

        foreach (GuildMemberItemDataLink item in items)
        {
            item.EnableSelectedMask(false);
        }

        mem_actionBar.gameObject.SetActive(false);
    }

    /// <summary>
    /// Called by the member grid's ClickGuildMember action with the row's uid, rank and name. It
    /// records the selection, highlights only the row whose member_uid matches, and rebuilds the
    /// action bar for that rank.
    /// </summary>
    public void OnGuildMemberSelected(int id, int memType, string memName)
    {
        selectedPlayerUid = id;
        selectedPlayerName = memName;

        GuildMemberItemDataLink[] data = memberList.GetComponentsInChildren<GuildMemberItemDataLink>();

        foreach(GuildMemberItemDataLink item in data)
        {
            item.EnableSelectedMask(item.member_uid == id);
        }

        setActionBar(id, memType);
    }

    /// <summary>
    /// Needs guildData. Selecting your own uid hides the bar. Otherwise, all six slots are shown
    /// and the viewer's own memberType (1 to 4) picks the builder that fills them; any other value
    /// picks none.
    /// </summary>
    private void setActionBar(int checkID, int checkMemType)
    {
        if (guildData == null || guildData.guildInfo == null)
        {
            return;
        }
        // Comparing PlayerInfoUtil.uid with the selected uid means the bar never offers actions
        // against the user's own row.
        if (PlayerInfoUtil.uid == checkID)
        {
            mem_actionBar.gameObject.SetActive(false);
            return; 
        }

        resetMemActionsUI();

        int memType = guildData.guildInfo.memberType;

        if (memType == 1)
        {
            setLeaderAction(checkMemType);
        }
        else if (memType == 2)
        {
            setOfficerAction(checkMemType);
        }
        else if (memType == 3)
        {
            setEliteAction(checkMemType);
        }
        else if (memType == 4)
        {
            setMemberAction(checkMemType);
        }
    }

    private void resetMemActionsUI()
    {
        // Shows the bar and all six slots. Each builder then hides the slots it does not use,
        // working back from the end.
        mem_actionBar.gameObject.SetActive(true);

        actionBar_item0.gameObject.SetActive(true);
        actionBar_item1.gameObject.SetActive(true);
        actionBar_item2.gameObject.SetActive(true);
        actionBar_item3.gameObject.SetActive(true);
        actionBar_item4.gameObject.SetActive(true);
        actionBar_item5.gameObject.SetActive(true);

    }

    /// <summary>
    /// For a viewer with memberType 1, officers and elites get all six actions, including both
    /// demote and promote. Members get five, with promote in place of demote and slot 5 hidden. A
    /// second target with memberType 1 only logs an error.
    /// </summary>
    private void setLeaderAction(int checkMemType)
    {
        if (checkMemType == 2)//Officer 
        {
            mem_action0.spriteName = "kick";
            mem_action1.spriteName = "PlayerInfo";
            mem_action2.spriteName = "demote";
            mem_action3.spriteName = "promote";
            mem_action4.spriteName = "mail";
            mem_action5.spriteName = "fight";

            UIEventListener.Get(action0_btn.gameObject).onClick = onClickKickAction;
            UIEventListener.Get(action1_btn.gameObject).onClick = onClickPlayerInfoAction;
            UIEventListener.Get(action2_btn.gameObject).onClick = onClickDemoteAction;
            UIEventListener.Get(action3_btn.gameObject).onClick = onClickPromoteAction;
            UIEventListener.Get(action4_btn.gameObject).onClick = onClickMailAction;
            UIEventListener.Get(action5_btn.gameObject).onClick = onClickFightAction;
        }
        else if (checkMemType == 3)//Elite 
        {
            mem_action0.spriteName = "kick";
            mem_action1.spriteName = "PlayerInfo";
            mem_action2.spriteName = "demote";
            mem_action3.spriteName = "promote";
            mem_action4.spriteName = "mail";
            mem_action5.spriteName = "fight";

            UIEventListener.Get(action0_btn.gameObject).onClick = onClickKickAction;
            UIEventListener.Get(action1_btn.gameObject).onClick = onClickPlayerInfoAction;
            UIEventListener.Get(action2_btn.gameObject).onClick = onClickDemoteAction;
            UIEventListener.Get(action3_btn.gameObject).onClick = onClickPromoteAction;
            UIEventListener.Get(action4_btn.gameObject).onClick = onClickMailAction;
            UIEventListener.Get(action5_btn.gameObject).onClick = onClickFightAction;
        }
        else if (checkMemType == 4)//Member 
        {
            mem_action0.spriteName = "kick";
            mem_action1.spriteName = "PlayerInfo";
            mem_action2.spriteName = "promote";
            mem_action3.spriteName = "mail";
            mem_action4.spriteName = "fight";
            actionBar_item5.gameObject.SetActive(false);

            UIEventListener.Get(action0_btn.gameObject).onClick = onClickKickAction;
            UIEventListener.Get(action1_btn.gameObject).onClick = onClickPlayerInfoAction;
            UIEventListener.Get(action2_btn.gameObject).onClick = onClickPromoteAction;
            UIEventListener.Get(action3_btn.gameObject).onClick = onClickMailAction;
            UIEventListener.Get(action4_btn.gameObject).onClick = onClickFightAction;
        }
        else if (checkMemType == 1)//Leader
        {
            Debug.LogError("the guilddata is wrong! Two leader existed!");
        }
    }

    /// <summary>
    /// For a viewer with memberType 2, elites get demote and members get promote, each alongside
    /// kick, info, mail and fight, using five slots. Any other target gets only info, mail and
    /// fight.
    /// </summary>
    private void setOfficerAction(int checkMemType)
    {
        if (checkMemType == 3)//Elite 
        {
            mem_action0.spriteName = "kick";
            mem_action1.spriteName = "PlayerInfo";
            mem_action2.spriteName = "demote";
            mem_action3.spriteName = "mail";
            mem_action4.spriteName = "fight";
            actionBar_item5.gameObject.SetActive(false);

            UIEventListener.Get(action0_btn.gameObject).onClick = onClickKickAction;
            UIEventListener.Get(action1_btn.gameObject).onClick = onClickPlayerInfoAction;
            UIEventListener.Get(action2_btn.gameObject).onClick = onClickDemoteAction;
            UIEventListener.Get(action3_btn.gameObject).onClick = onClickMailAction;
            UIEventListener.Get(action4_btn.gameObject).onClick = onClickFightAction;
        }
        else if (checkMemType == 4)//Member 
        {
            mem_action0.spriteName = "kick";
            mem_action1.spriteName = "PlayerInfo";
            mem_action2.spriteName = "promote";
            mem_action3.spriteName = "mail";
            mem_action4.spriteName = "fight";
            actionBar_item5.gameObject.SetActive(false);

            UIEventListener.Get(action0_btn.gameObject).onClick = onClickKickAction;
            UIEventListener.Get(action1_btn.gameObject).onClick = onClickPlayerInfoAction;
            UIEventListener.Get(action2_btn.gameObject).onClick = onClickPromoteAction;
            UIEventListener.Get(action3_btn.gameObject).onClick = onClickMailAction;
            UIEventListener.Get(action4_btn.gameObject).onClick = onClickFightAction;
        }
        else//Leader or Officer
        {
            mem_action0.spriteName = "PlayerInfo";
            mem_action1.spriteName = "mail";
            mem_action2.spriteName = "fight";
            actionBar_item3.gameObject.SetActive(false);
            actionBar_item4.gameObject.SetActive(false);
            actionBar_item5.gameObject.SetActive(false);
       
            UIEventListener.Get(action0_btn.gameObject).onClick = onClickPlayerInfoAction;
            UIEventListener.Get(action1_btn.gameObject).onClick = onClickMailAction;
            UIEventListener.Get(action2_btn.gameObject).onClick = onClickFightAction;
        }
    }

    /// <summary>
    /// For a viewer with memberType 3, members get kick, info, mail and fight in four slots. Anyone
    /// else gets only info, mail and fight.
    /// </summary>
    private void setEliteAction(int checkMemType)
    {
        if (checkMemType == 4)//Member 
        {
            mem_action0.spriteName = "kick";
            mem_action1.spriteName = "PlayerInfo";
            mem_action2.spriteName = "mail";
            mem_action3.spriteName = "fight";
            actionBar_item4.gameObject.SetActive(false);
            actionBar_item5.gameObject.SetActive(false);          

            UIEventListener.Get(action0_btn.gameObject).onClick = onClickKickAction;
            UIEventListener.Get(action1_btn.gameObject).onClick = onClickPlayerInfoAction;
            UIEventListener.Get(action2_btn.gameObject).onClick = onClickMailAction;
            UIEventListener.Get(action3_btn.gameObject).onClick = onClickFightAction;
        }
        else//Leader or Officer or Elite
        {
            mem_action0.spriteName = "PlayerInfo";
            mem_action1.spriteName = "mail";
            mem_action2.spriteName = "fight";
            actionBar_item3.gameObject.SetActive(false);
            actionBar_item4.gameObject.SetActive(false);
            actionBar_item5.gameObject.SetActive(false);

            UIEventListener.Get(action0_btn.gameObject).onClick = onClickPlayerInfoAction;
            UIEventListener.Get(action1_btn.gameObject).onClick = onClickMailAction;
            UIEventListener.Get(action2_btn.gameObject).onClick = onClickFightAction;
        }
    }

    /// <summary>
    /// For a viewer with memberType 4, every target gets only info, mail and fight, whatever
    /// checkMemType says.
    /// </summary>
    private void setMemberAction(int checkMemType)
    {
        mem_action0.spriteName = "PlayerInfo";
        mem_action1.spriteName = "mail";
        mem_action2.spriteName = "fight";
        actionBar_item3.gameObject.SetActive(false);
        actionBar_item4.gameObject.SetActive(false);
        actionBar_item5.gameObject.SetActive(false);

        UIEventListener.Get(action0_btn.gameObject).onClick = onClickPlayerInfoAction;
        UIEventListener.Get(action1_btn.gameObject).onClick = onClickMailAction;
        UIEventListener.Get(action2_btn.gameObject).onClick = onClickFightAction;
    }

    /// <summary>
    /// Sends the selected uid as "to". The selection and the bar stay in place. Demote and promote
    /// below work the same way.
    /// </summary>
    private void onClickKickAction(GameObject obj)
    {
        Request request = GameState.GetRequest("kick");

        if (request != null)
        {
            request.AddData("to", selectedPlayerUid);
            GameState.SendRequest(request, null);
        }
    }

    /// <summary>
    /// The reply arrives as getOtherInfo in OnNetEvent, which pushes the playerInfo state. The
    /// selection is cleared right after sending.
    /// </summary>
    private void onClickPlayerInfoAction(GameObject obj)
    {
        Request request = GameState.GetRequest("getOtherInfo");
        request.AddData("other", selectedPlayerUid.ToString());
        GameState.SendRequest(request, null);

        resetMemberSelection();
    }

    private void onClickDemoteAction(GameObject obj)
    {
        Request request = GameState.GetRequest("demote");

        if (request != null)
        {
            request.AddData("to", selectedPlayerUid);
            GameState.SendRequest(request, null);
        }
    }

    private void onClickPromoteAction(GameObject obj)
    {
        Request request = GameState.GetRequest("promote");

        if (request != null)
        {
            request.AddData("to", selectedPlayerUid);
            GameState.SendRequest(request, null);
        }
    }

    /// <summary>
    /// Fills the shared mailData with the selected name and uid, then pushes the newMessage state
    /// and clears the selection.
    /// </summary>
    private void onClickMailAction(GameObject obj)
    {
        if (mailData == null)
        {
            return;
        }
        mailData.sendToName = selectedPlayerName;
        mailData.sendToUid = selectedPlayerUid;

        GameState.PushState("newMessage", mailData);

        resetMemberSelection();
    }

    /// <summary>
    /// Starts a versus battle against the selected uid as a string, then clears the selection.
    /// </summary>
    private void onClickFightAction(GameObject obj)
    {
        GameStateVersus.BattleVersusGuildMember(selectedPlayerUid.ToString());
        resetMemberSelection();
    }

    /// <summary>
    /// Checks exactly one box for 1, 2 or 3 and records the choice in curJoinType. Any other value
    /// changes nothing.
    /// </summary>
    private void setJoinTypeContent(int joinType)
    {
        //1 any //2 approval //3 invite

        if (joinType == (int)JoinType.ANY)
        {
            curJoinType = JoinType.ANY;
            checkBox_Any.isChecked = true;
            checkBox_Approval.isChecked = false;
            checkBox_Invite.isChecked = false;
        }
        else if(joinType == (int)JoinType.APPROVAL)
        {
            curJoinType = JoinType.APPROVAL;
            checkBox_Approval.isChecked = true; 
            checkBox_Any.isChecked = false;           
            checkBox_Invite.isChecked = false;
        }
        else if(joinType == (int)JoinType.INVITE)
        {
            curJoinType = JoinType.INVITE;
            checkBox_Invite.isChecked = true;
            checkBox_Any.isChecked = false;
            checkBox_Approval.isChecked = false;
        }
    }

    /// <summary>
    /// Accepts a title only when every character passes char.IsLetter. "Knight" passes; "Sir 2"
    /// fails on the space and on the digit. An empty string passes because the loop never runs.
    /// </summary>
    public static bool IsValidGuildTitleName(string name)
    {
        foreach (char ch in name.ToCharArray())
        {
            if (char.IsLetter(ch) == false)
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Takes the first checked box in the order any, approval, invite. With no box checked,
    /// curJoinType keeps its last value. The titles are read from the option labels.
    /// </summary>
    private void updateCurOptionsSetting()
    {
        if (checkBox_Any.isChecked)
        {
            curJoinType = JoinType.ANY;
        }
        else if(checkBox_Approval.isChecked)
        {
            curJoinType = JoinType.APPROVAL;
        }
        else if(checkBox_Invite.isChecked)
        {
            curJoinType = JoinType.INVITE;
        }

        curSetting.joinType = (int)curJoinType;
        curSetting.leaderAlias = op_leaderValue.text;
        curSetting.officerAlias = op_officerValue.text;
        curSetting.eliteAlias = op_eliteValue.text;
        curSetting.memberAlias = op_memberValue.text;
    }

    /// <summary>
    /// memberType 3 and 4 return at once and save nothing. Titles are trimmed, then must be letters
    /// only and all different. If a check fails, memberType 1 gets a dialog while memberType 2 gets
    /// nothing and no request is sent. saveOption is sent only for a valid change from preSetting.
    /// </summary>
    private void saveOptionsSetting()
    {
        if (guildData.guildInfo.memberType == 4 || guildData.guildInfo.memberType == 3)
        {
            return;
        }

        updateCurOptionsSetting();

        // Trimming first means spaces at the ends are dropped silently, while spaces inside a
        // title still fail the letter check.
        curSetting.leaderAlias = curSetting.leaderAlias.Trim();
        curSetting.officerAlias = curSetting.officerAlias.Trim();
        curSetting.eliteAlias = curSetting.eliteAlias.Trim();
        curSetting.memberAlias = curSetting.memberAlias.Trim();

        if (!IsValidGuildTitleName(curSetting.leaderAlias) || !IsValidGuildTitleName(curSetting.officerAlias) || !IsValidGuildTitleName(curSetting.memberAlias) || !IsValidGuildTitleName(curSetting.eliteAlias))
        {
            if (guildData.guildInfo.memberType == 1)
            {
                string notice = StringUtil.GetString("guild.options.guildTitleError");
                ConfirmDialogeData confirmData = new ConfirmDialogeData(notice, string.Empty, ConfirmDialogeData.ButtonFlag.OK);
                GameState.PushState("confirmDialoge", confirmData);
            }
        }
        else if (curSetting.leaderAlias == curSetting.officerAlias || curSetting.leaderAlias == curSetting.eliteAlias || curSetting.leaderAlias == curSetting.memberAlias ||
            curSetting.officerAlias == curSetting.memberAlias || curSetting.officerAlias == curSetting.eliteAlias || curSetting.eliteAlias == curSetting.memberAlias)
        {
            if (guildData.guildInfo.memberType == 1)
            {
                string notice = StringUtil.GetString("guild.options.guildTitleDup");
                ConfirmDialogeData confirmData = new ConfirmDialogeData(notice, string.Empty, ConfirmDialogeData.ButtonFlag.OK);
                GameState.PushState("confirmDialoge", confirmData);
            }
        }
        else if (!curSetting.IsEqual(preSetting))
        {
            preSetting.Clone(curSetting);
            Request request = GameState.GetRequest("saveOption");
            request.AddData("joinType", curSetting.joinType.ToString());
            request.AddData("leaderAlias", curSetting.leaderAlias);
            request.AddData("officerAlias", curSetting.officerAlias);
            request.AddData("eliteAlias", curSetting.eliteAlias);
            request.AddData("memberAlias", curSetting.memberAlias);

            GameState.SendRequest(request, null);
        }

        // The description is checked apart from the titles, so an edited description is sent with
        // editDesc even when the title checks fail.
        if (op_descCache != op_descValue.text)
        {
            op_descCache = op_descValue.text;
            Request request = GameState.GetRequest("editDesc"); 
            request.AddData("guildId", optionData.guildInfo.id.ToString());
            request.AddData("desc", op_descValue.text);
            GameState.SendRequest(request, null);
        }
    }

    /// <summary>
    /// Asks for confirmation, and only a yes sends leave. That reply moves to chrome in OnNetEvent.
    /// </summary>
    private void onClickLeaveGuildBtn(GameObject obj)
    {
        string notice = StringUtil.GetString("guild.confirm.leave");

        string title = StringUtil.GetString("guild.options.leave");
        ConfirmDialogeData.ConfirmCallBack callback = delegate(bool yes)
        {
            if (yes)
            {
                Request request = GameState.GetRequest("leave");
                GameState.SendRequest(request, null);
            }
        };

        ConfirmDialogeData confirmData = new ConfirmDialogeData(notice, title, ConfirmDialogeData.ButtonFlag.Both, callback);
        GameState.PushState("confirmDialoge", confirmData);
    }

    /// <summary>
    /// The notice is formatted with disbandExpireTime from the options data. A yes sends disband,
    /// and that reply switches to the undisband panel.
    /// </summary>
    private void onClickDisbandGuildBtn(GameObject obj)
    {
        string notice = StringUtil.GetString("guild.confirm.disband", optionData.guildInfo.disbandExpireTime);

        string title = StringUtil.GetString("guild.options.disband");
        ConfirmDialogeData.ConfirmCallBack callback = delegate(bool yes)
        {
            if (yes)
            {
                Request request = GameState.GetRequest("disband");
                GameState.SendRequest(request, null);
            }
        };

        ConfirmDialogeData confirmData = new ConfirmDialogeData(notice, title, ConfirmDialogeData.ButtonFlag.Both, callback);

        GameState.PushState("confirmDialoge", confirmData);
    }

    /// <summary>
    /// Sends undisband without a confirmation. The reply switches back to the disband panel.
    /// </summary>
    private void onClickUnDisbandGuildBtn(GameObject obj)
    {
        Request request = GameState.GetRequest("undisband");

        GameState.SendRequest(request, null);
    }

    /// <summary>
    /// Sends editAnnouncement only for memberType below 3, and only when the input differs from the
    /// cached text. The cache is updated even if no request was built, so the same text is not sent
    /// again.
    /// </summary>
    private void saveAnnucement()
    {
        if (guildData != null && guildData.guildInfo.memberType < 3 && announceInput.value != annouceCache)
        {
            Request request = GameState.GetRequest("editAnnouncement");
            if (request != null)
            {
                request.AddData("guildId", guildData.guildInfo.id.ToString ());
                request.AddData("announcement", announceInput.value);
                GameState.SendRequest(request, null);            
            }
           
            annouceCache = announceInput.value;
        }
    }
    /// <summary>
    /// Opens crest editing with the current guild data. It can only be reached while the preview is
    /// clickable, which is for memberType 1.
    /// </summary>
    private void onClickEditCrestBtn(GameObject obj)
    {
        GameState.PushState("GuildEditCrest", guildData);
    }
}

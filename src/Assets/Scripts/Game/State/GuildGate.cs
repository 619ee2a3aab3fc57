/*
 * Presents the guild entry screen with create, join and close buttons, but only after a GuildVO
 * was handed in on entry. Create replaces this state with GuildCreate, carrying the same guild
 * data. Join sends a lookupGuild request and waits. When that reply arrives while this state is
 * shown and parses, this state is replaced with GuildJoin, carrying the parsed result. Close jumps
 * to the chrome state. Handlers and texts are wired in OnEnter, so none of this exists unless
 * entry succeeds.
 */
using UnityEngine;
using Newtonsoft.Json.Linq;

using FC.Net;
using FC.UI;
using FC.State;
using FC;
using Newtonsoft.Json;

class GameStateGuildGate : FC.State.GameState
{
    /// <summary>
    /// Search type and page size are static, so they are shared by every gate and sent with each
    /// join lookup; with these defaults a lookup asks for page 0, 2 results, search type 1.
    /// </summary>
    public static int searchType = 1;
    public static int LOOKUP_COUNT = 2;

    public const string StateName = "GuildGate";

    // DATA
    GuildVO guildData;
    // UI
    FC.UI.UINode createBtn;
    FC.UI.UINode limitDesc;
    // Screen
    UIScreen backMaskScreen = null;

    public override string id
    {
        get
        {
            return StateName;
        }
    }

    /// <summary>
    /// Initialize the specified game state, if needed.
    /// </summary>
    public override void Initialize()
    {

    }

    public override void Dispose()
    {
        base.Dispose();
    }

    /// <summary>
    /// Occurs when [enter].
    /// </summary>
    protected override void OnEnter(object data)
    {
        // The cast yields null for a missing or wrong-typed argument; the state then pops itself
        // before any screen is built.
        guildData = data as GuildVO;

        if ( guildData == null ){
            FC.Debug.LogWarning("The guildData is null! Cann't enter GuildGate!");
            PopState();
            return;
        }

        int myLevel = PlayerInfoUtil.level;
        bool show = myLevel >= guildData.needLevel;

        var uiScreen = CreateScreen(GameStateGuildGate.StateName);
        createBtn = uiScreen.GetUINode("CreateBtn");
        
        // Buttons are optional in the layout: a missing node just leaves that action unwired.
        if( createBtn != null ){
        	UIEventListener listener = UIEventListener.Get(createBtn.gameObject);
        	listener.onClick = OnClickCreateBtn;
        }
		
		FC.UI.UINode joinBtn = uiScreen.GetUINode("JoinBtn");
        
        if( joinBtn != null ){
        	UIEventListener listener = UIEventListener.Get(joinBtn.gameObject);
        	listener.onClick = OnClickJoinBtn;
        }
        
        FC.UI.UINode closeBtn = uiScreen.GetUINode("CloseBtn");
        
        if( closeBtn != null ){
        	UIEventListener listener = UIEventListener.Get(closeBtn.gameObject);
        	listener.onClick = OnClickCloseBtn;
        }
        
		// The labels below are used without null checks, so the layout must provide Desc, title,
		// create and join as UILabel nodes.
		string desc = StringUtil.GetString("guild.descriptions.new") ;
		FC.UI.UILabel lb_titleDesc = uiScreen.GetUINode("Desc") as FC.UI.UILabel;
        lb_titleDesc.SetData(desc);
        
        string str_title = StringUtil.GetString("guild.new.createorjoin");
		FC.UI.UILabel lb_title = uiScreen.GetUINode("title") as FC.UI.UILabel;
        lb_title.SetData(str_title);
        
        string str_create = StringUtil.GetString("guild.new.create");
		FC.UI.UILabel lb_create = uiScreen.GetUINode("create") as FC.UI.UILabel;
        lb_create.SetData(str_create);
        
        string str_join = StringUtil.GetString("guild.new.join");
		FC.UI.UILabel lb_join = uiScreen.GetUINode("join") as FC.UI.UILabel;
        lb_join.SetData(str_join);
        
        // Pushed only after all handlers and texts are set.
        PushScreen(uiScreen);
    }

    /// <summary>
    /// Occurs when [leave].
    /// </summary>
    protected override void OnLeave()
    {
        base.PopScreen();
    }

    public override bool OnNetEvent(string id, JToken data)
    {
        switch (id)
        {
            case ("lookupGuild"):
                // Replies arriving while this state is not shown are left unhandled by returning
                // false.
                if (!isShow) {
                    return false;
                }
                GuildLookupVO lookUpVo = JSON.ParseObject<GuildLookupVO>(data.ToString());
                if( lookUpVo == null ){
                    FC.Debug.Log("shit..the GuildLookupData is null..");
                    return false;
                }
                // Popping first makes GuildJoin take this gate's place instead of stacking above
                // it.
                this.PopState();
                GameState.PushState("GuildJoin", lookUpVo);
                return true;
        }

        return false;
    }

    /// <summary>
    /// Pushes a new ScreenMask screen when shown and removes it by that name when hidden; the field
    /// keeps the last mask created.
    /// </summary>
    private void ShowMask(bool show)
    {
        if (show)
        {
            backMaskScreen = CreateScreen("ScreenMask");
            PushScreen(backMaskScreen);
        }
        else
        {
            RemoveScreen("ScreenMask");
        }
    }

    private void OnClickCreateBtn(GameObject obj)
    {
        this.PopState();
        GameState.PushState("GuildCreate", guildData);
    }
    private void OnClickJoinBtn(GameObject obj)
    {
        // The reply comes back through OnNetEvent under the same lookupGuild id.
        var req = GameState.GetRequest("lookupGuild");
        req.AddData("prefix", string.Empty);
        req.AddData("page", "0");
        req.AddData("count", LOOKUP_COUNT.ToString() );
        req.AddData("searchType", searchType.ToString() );

        GameState.SendRequest(req);
    }
    private void OnClickCloseBtn(GameObject obj)
    {
        // Switches straight to chrome rather than popping back to the previous state.
        GameState.GotoState("chrome");
    }


}

/*
 * Shows a guild search screen and lets the player join a guild from the results. OnEnter needs a
 * GuildLookupVO to build the screen, find its labels and buttons, and load the first results.
 * Results go into a data store list, and a UICustomListLink shows that list in a grid. Search and
 * "show more" send lookupGuild requests, and OnNetEvent rebuilds the list from each reply.
 * Clicking an item opens a detail panel whose join button sends a join or request call. A getGuild
 * reply while that panel is open swaps this state for GuildMain.
 */
using UnityEngine;
using FC.UI;

internal class GameStateGuildJoin : FC.State.GameState
{
    public const string StateName = "GuildJoin";
    public const string DataStore_GuildJoin = "DataStoreGuildJoin";
    
    GuildLookupVO		guildLookupData		= null;
    GuildItem			curGuildItem		= null;
    GuildItemDataList	itemDataList;
    /// <summary>
    /// True while the detail panel is open; OnNetEvent only acts on getGuild while this is set.
    /// </summary>
    bool				bDetailInfoShow		= false;
    /// <summary>
    /// Trimmed prefix from the last valid search, sent again by showMoreGuildItem so later pages
    /// use the same search.
    /// </summary>
    string				lastPrefixStr		= string.Empty;

    FC.UI.UIGrid	guildItemGrid		= null;		
    FC.UI.UINode	detailInfoNode		= null;
    FC.UI.UINode	maskNode			= null;
    FC.UI.UINode	joinBtnNode			= null;
    FC.UI.UILabel	guildNameLabel		= null;
    FC.UI.UILabel	leaderLabel			= null;
    FC.UI.UILabel	rankLabel			= null;
    FC.UI.UILabel	mightLabel			= null;
    FC.UI.UILabel	membersLabel		= null;
    FC.UI.UILabel	levelsLabel			= null;
    FC.UI.UILabel	descLabel			= null;
    FC.UI.UILabel	joinBtnLabel		= null;
    FC.UI.UILabel	prefixLabel			= null;
    FC.UI.UIInput	prefixInput			= null;
    FC.UI.UIScreen  backMaskScreen      = null;

    public GameStateGuildJoin():base()
	{
    }

	public override string id 
    { 
        get { return StateName; }
    }
	
	/// <summary>
	/// Accepts only letters, digits and '_'; for example "ab_1" passes and "a b" fails on the
	/// space. An empty string passes because the loop never runs, so an empty search is allowed.
	/// </summary>
	public static bool IsValidGuildString(string name)
	{
		foreach (char c in name.ToCharArray())
		{
			if (c != '_' && !char.IsLetterOrDigit(c)) return false;
		}
		return true;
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
        guildLookupData = data as GuildLookupVO;
       
        // Without lookup data the state pops itself at once and builds no screen.
        if(guildLookupData == null )
        {
            FC.Debug.LogWarning("The guildLookupData is null! Cann't enter GuildJoin!");
            PopState();
            return;
        }

        UIScreen screen =  CreateScreen(StateName);
        detailInfoNode = screen.GetUINode("DetailInfo");
        maskNode = screen.GetUINode( "Mask" );

        guildNameLabel  = screen.GetUINode("detailInfo_title")as UILabel;
        leaderLabel     = screen.GetUINode("value_leader")as UILabel;
        rankLabel       = screen.GetUINode("value_rank")as UILabel;
        mightLabel      = screen.GetUINode("value_might")as UILabel;

        membersLabel    = screen.GetUINode("value_mem")as UILabel;
        levelsLabel     = screen.GetUINode("value_level")as UILabel;
        descLabel       = screen.GetUINode("GuildDescLabel")as UILabel;
        joinBtnLabel    = screen.GetUINode("Join_label")as UILabel;
        prefixLabel     = screen.GetUINode("name")as UILabel;

        guildItemGrid   = screen.GetUINode("GuildItemList") as UIGrid;

        // The data store must exist before CreateGuildItemList, because initDataStore reads it
        // through GetDataStore.
        registerDataStore();
        itemDataList = new GuildItemDataList();
        CreateGuildItemList(); 

        UINode closeBtnNode = screen.GetUINode("CloseBtn");
        if( closeBtnNode != null )
        {
            UIEventListener lis = UIEventListener.Get(closeBtnNode.gameObject);
            lis.onClick = onClickCloseBtn;
        }
        
        FC.UI.UINode detailInfoCloseNode = screen.GetUINode("detailInfo_CloseBtn");
        if( detailInfoCloseNode != null )
        {
            UIEventListener lis = UIEventListener.Get(detailInfoCloseNode.gameObject);
            lis.onClick = onClickDetailInfoCloseBtn;
        }

        joinBtnNode = screen.GetUINode("JoinBtn");
        if( joinBtnNode != null )
        {
            UIEventListener lis = UIEventListener.Get(joinBtnNode.gameObject);
            lis.onClick = onClickJoinBtn;
        }
        
        // Unlike the buttons, this node is not null-checked.
        prefixInput = screen.GetUINode("NameTextBg").GetComponent<UIInput>();
        
        UINode btnNode = screen.GetUINode("CreateBtn");
        if( btnNode != null )
        {
            UIEventListener lis = UIEventListener.Get(btnNode.gameObject);
            lis.onClick = onClickSearchBtn;
        }
        
        PushScreen( screen );
	}

	protected override void OnLeave()
	{
		PopScreen();
        // The list is emptied before the data store is deleted in unregisterDataStore.
        if (itemDataList != null)
            itemDataList.list.Clear();
        unregisterDataStore();
	}
	
    public override bool OnNetEvent ( string id, Newtonsoft.Json.Linq.JToken  data )
    {
        switch(id)
        {
            case "getGuild":

                // Ignored unless this screen is showing and the detail panel is open.
                if( !isShow || !bDetailInfoShow)
                    return false;

                GuildVO vo = FC.JSON.ParseObject<GuildVO>(data.ToString());
                // Pops this state and then pushes GuildMain with the parsed guild.
                PopState();
                PushState("GuildMain", vo);
                return true;

            case "lookupGuild":
                if(!isShow) return false;
                GuildLookupVO lookupVO = FC.JSON.ParseObject<GuildLookupVO>(data.ToString());
                // This checks the stored lookup data, not the reply just parsed; the new reply
                // replaces it only after the check passes.
                if(guildLookupData == null)
                {
                    FC.Debug.Log("shit..the GuildLookupData is null..");
                    return false;
                }
                
                guildLookupData = lookupVO;
                CreateGuildItemList(); 
                return true;

            default:
                return false;
        }
    }

    void CreateGuildItemList() 
    {
        if(guildLookupData == null) return;

        // Drops the list's last entry, which is the show-more row when the previous page came back
        // full, then adds this page's guilds. For example, with 20 guilds plus a more-row and a
        // reply of 3, the list becomes 23 entries. A fresh search clears the list first, so
        // nothing is removed then.
        int count = itemDataList.list.Count;
        if( count > 0 )
        {
            itemDataList.list.RemoveAt(count - 1);
        }
        
        foreach ( GuildItem item in guildLookupData.guilds )
        {
            GuildItemData itemData = new GuildItemData();
            itemData.item = item;
            itemDataList.list.Add( itemData );
        }

        // A full page may have more results behind it, so a show-more row is added. A shorter page
        // ends the list.
        if(guildLookupData.guilds.Length == GameStateGuildGate.LOOKUP_COUNT)
        {
            GuildItemData itemData = new GuildItemData();
            itemData.showMore = true;    
            itemDataList.list.Add(itemData);        
        }

        initDataStore(itemDataList);
        // The grid is linked again and its actions re-registered each time the list is rebuilt.
        UICustomListLink link = UICustomListLink.Link<GuildItemDataLink>( guildItemGrid, DataStore_GuildJoin, "list" );
		link.actions.On<GuildItem>("ClickNormalPal", OnOpenGuildDetailInfo);
        link.actions.On("ClickShowMore", showMoreGuildItem);
    }

    /// <summary>
    /// Pushes the ScreenMask screen or removes it by name.
    /// </summary>
    void ShowMask(bool show) 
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

    void registerDataStore()
    {
        CreateDataStoreClass<GuildItemDataList>( DataStore_GuildJoin );   
    }

    void unregisterDataStore()
    {
        DeleteDataStore( DataStore_GuildJoin);   
    }

    void initDataStore( GuildItemDataList itemList)
    {
        FC.DS.DataStore ds = GetDataStore( DataStore_GuildJoin );
        ds.SetValue("list", itemList.list);
    }

    void onClickCloseBtn(GameObject obj)
    {
        // Closing goes straight to the chrome state instead of popping back.
        GotoState( "chrome");
    }

    void onClickDetailInfoCloseBtn(GameObject obj)
    {
        maskNode.gameObject.SetActive( false );
        detailInfoNode.gameObject.SetActive( false );
        bDetailInfoShow = false;
    }

    public void showMoreGuildItem()
    {
        // Asks for the next page using nextPage from the latest lookup reply. The reply reaches
        // OnNetEvent, and CreateGuildItemList adds the results to the list.
        FC.Net.Request request = GetRequest( "lookupGuild" );
        if (request != null)
        {
            request.AddData("prefix", lastPrefixStr);
            request.AddData("page", guildLookupData.nextPage.ToString());
            request.AddData("count", GameStateGuildGate.LOOKUP_COUNT.ToString());
            request.AddData("searchType", GameStateGuildGate.searchType.ToString());
            SendRequest(request);
        }
    }

    public void OnOpenGuildDetailInfo(GuildItem item)
    {
        maskNode.gameObject.SetActive( true );
        detailInfoNode.gameObject.SetActive(true);
        bDetailInfoShow = true;
        // Kept so onClickJoinBtn knows which guild the panel shows.
        curGuildItem = item;
        setDetailInfoContent(item);
    }

    void setDetailInfoContent(GuildItem item)
    {
        if(item == null) return;

        guildNameLabel.SetData(item.name);
        leaderLabel.SetData(item.leader);
        rankLabel.SetData(item.rank);
        mightLabel.SetData(item.mights);
        membersLabel.SetData(item.members.ToString() + "/" + item.maxMember.ToString());
        levelsLabel.SetData(item.level);
        descLabel.SetData(item.desc);

        // joinType 1 means a direct join, 2 means sending a join request; any other value disables
        // the button and shows the invite-only text. Only the node component is disabled, so the
        // button stays visible.
        if(item.joinType == 1)
        {
            joinBtnNode.enabled = true;
            joinBtnLabel.SetData(StringUtil.GetString("guild.new.join"));
        }
        else if(item.joinType == 2)
        {
            joinBtnNode.enabled = true;
            joinBtnLabel.SetData(StringUtil.GetString("guild.join.request"));
        }
        else
        {
            joinBtnNode.enabled = false;
            joinBtnLabel.SetData(StringUtil.GetString("guild.rule.invite"));
        }
    }

    void onClickJoinBtn(GameObject obj)
    {
        // The action depends on the same joinType values as setDetailInfoContent.
        if( curGuildItem == null) return;

        if(curGuildItem.joinType == 1)
        {
            FC.Net.Request request = GetRequest("join");
            request.AddData("guildId", curGuildItem.id.ToString());
            SendRequest(request);
        }
        else if(curGuildItem.joinType == 2)
        {
            FC.Net.Request request = GetRequest("request");
            request.AddData("guildId", curGuildItem.id.ToString());
            SendRequest(request);
        }

        // The panel closes even when nothing was sent. bDetailInfoShow stays true, so a later
        // getGuild reply still passes the check in OnNetEvent.
        maskNode.gameObject.SetActive(false);
        detailInfoNode.gameObject.SetActive(false);

    }

    void onClickSearchBtn(GameObject obj)
    {
        // Whitespace is trimmed first, so a prefix of only spaces becomes empty and is still
        // accepted.
        string prefixStr = prefixInput.value.Trim();

        if( !IsValidGuildString(prefixStr) )
        {
			string str = StringUtil.GetString("guild.create.nameTip");
            ConfirmDialogeData data = new ConfirmDialogeData(str, string.Empty, ConfirmDialogeData.ButtonFlag.OK, null);
            // An invalid prefix shows a dialog with only an OK button, and no request is sent.
            PushState("confirmDialoge", data);
            return;
        }
        lastPrefixStr = prefixStr;
        // The list is cleared so this search starts fresh; the first reply then has no show-more
        // row to remove.
        itemDataList.list.Clear();

        FC.Net.Request request = GetRequest("lookupGuild");
        if ( request != null)
        {
            request.AddData("prefix", lastPrefixStr);
            // A new search always starts at page 0; later pages use showMoreGuildItem.
            request.AddData("page", "0");
            request.AddData("count", GameStateGuildGate.LOOKUP_COUNT.ToString());
            request.AddData("searchType", GameStateGuildGate.searchType.ToString());
            SendRequest(request);
        }
    }
}

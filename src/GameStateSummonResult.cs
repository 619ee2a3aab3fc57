/*
 * Shows the list of assets from a gacha response. OnEnter stores the response in the
 * DataStoreGachaResult store, which Initialize creates and the animation state also fills. The
 * title shows the asset count, a scroll list binds to "assets", and focusing an entry shows its
 * card name. Tapping a card pushes its profile, and a card of 5 stars or more opens the app rating
 * dialog. The menu and background are set on enter, and again when this state continues after a
 * pushed state returns.
 */
using FC;
using FC.State;
using FC.DS;
using FC.UI;
using FC.Net;
using Newtonsoft.Json.Linq;

public class GameStateSummonResult : GameState
{
    public const string StateName = "summonResult";

    /// <summary>
    /// Shared with GameStateSummonAnimation, which writes the same response here before the reveal
    /// so its figure bindings can read assets.
    /// </summary>
    public const string DataStore_GachaResult = "DataStoreGachaResult";

    public override string id
    {
        get
        {
            return StateName;
        }
    }

    public override void Initialize()
    {
        CreateDataStoreJson( DataStore_GachaResult );
    }


    private UILabel m_StarLabel;
    private UILabel m_NameLabel;
    private UILabel m_TitleLabel;

    //堆栈页面开始加载
    protected override void OnEnter( object data )
    {
        // 存储抽卡结果信息
        GetDataStore( DataStore_GachaResult ).SetValue( "", data );

        UIScreen screen = CreateScreen( StateName );

        m_NameLabel = screen.GetUINode( "ID_Name" ) as UILabel;
        m_TitleLabel = screen.GetUINode( "ID_Title" ) as UILabel;
        m_StarLabel = screen.GetUINode( "ID_Rarity" ) as UILabel;

        // size stays 0 when assets is missing or not an array, so the title is then formatted with
        // 0.
        int size = 0;
        JArray itemsList = GetDataStore( DataStore_GachaResult ).GetValue( "assets" ) as JArray;
        if ( null != itemsList )
            size = itemsList.Count;
        string s = StringUtil.GetString( "gacha.resultTitle", size );
        m_TitleLabel.SetData( s );

        UINode cardList = screen.GetUINode( "Summon_CardList" );
        // Makes one UIDataLinkFigure per asset; Event_OnClickCard hands the tapped object to
        // ShowCardDetail.
        UICustomListLink link =  UICustomListLink.Link<UIDataLinkFigure>( cardList, DataStore_GachaResult, "assets" );
        link.actions.On<UnityEngine.GameObject>( "Event_OnClickCard", this.ShowCardDetail );
        ( cardList as UIScrollList).OnFocus = this.OnScrollListFocus;

        SetMenuAndBackground();

        PushScreen( screen );

        // Runs after the screen is pushed and receives the same array used for the title, which
        // may be null.
        ShowAppIRater( itemsList );
    }

    //离开页面时执行
    protected override void OnLeave()
    {
        PopScreen();
        DisableState( "menu" );
    }

    //当堆栈中的page走出返回时执行
    protected override void OnContinued( string prevID )
    {
        SetMenuAndBackground();
    }

    private void SetMenuAndBackground()
    {
        GameStateMenu.MenuData chromeMenu = new GameStateMenu.MenuData();
        // The back entry pops this state.
        chromeMenu.AddMenuItem("back", "sidebar.common.back", "PopState");
        ActiveState("menu", chromeMenu);
        ActiveState("Background", "Art/Common/background/common_bg");
    }

    /// <summary>
    /// Maps the focused index to a card name. Index 2 reads assets[2].extra.id, and an id of 23005
    /// looks up "card.name.23005". A missing or non-integer id leaves the name label unchanged.
    /// </summary>
    public void OnScrollListFocus( int i )
    {
        string tmpl = "assets[{0}].extra.id";
        string path = string.Format( tmpl, i );
        object obj = GetDataStore( DataStore_GachaResult ).GetValue(path);
        int id = 0;
        if ( null != obj )
        {
            string s = obj.ToString();
            if ( int.TryParse( s, out id ) )
            {
                string p = "card.name." + id;
                string name = StringUtil.GetString( p );
                if (null!=m_NameLabel)
                {
                    m_NameLabel.SetData( name );                    
                }
            }

        }
    }

    /// <summary>
    /// "doGacha" is recognized but not acted on; every id returns false.
    /// </summary>
    public override bool OnNetEvent( string id, JToken data )
    {
        switch ( id )
        {
            //抽卡结果消息
            case "doGacha":
                break;
            default:
                break;
        }
        return false;
    }


    /// <summary>
    /// The tapped object's listener parameter should be the asset JObject. Without that parameter,
    /// or without an extra field, nothing happens. Otherwise extra is parsed into a DeckItemVO and
    /// the profile state is pushed on top.
    /// </summary>
    private void ShowCardDetail(UnityEngine.GameObject obj)
    {
        JToken token = UIEventListener.Get( obj ).parameter as JObject;
        if ( null == token )
            return;
        token = token.SelectToken( "extra" );
        if ( null == token )
            return;
        DeckItemVO item = JSON.ParseObject<DeckItemVO>( token.ToString() );
        if ( null != item )
        {
            Debug.Log( "ShowCardDetail  " + item.gid + item.name );
            CardProfileData data = new CardProfileData( );
            data.item = item;
            PushState( "CardProfile", data );
        }
    }

    /// <summary>
    /// Looks only at card-type assets and checks extra.star against 5, where an unparseable star
    /// counts as 0. It stops at the first match, so the dialog opens at most once per call. Each
    /// element is expected to be a JObject, since Value is called on the cast result.
    /// </summary>
    private void ShowAppIRater(JArray array)
    {
        if (null == array || array.Count == 0)
        {
            return ;
        }
        bool show = false;
		for( int i = 0; i < array.Count; i ++ )
		{
			JObject itemJOb = array[i] as JObject;
			int type  = itemJOb.Value<int>("type");
			if (type == PropertyUtil.TypeCard)
			{
				int star = Util.ParseInt(itemJOb.SelectToken("extra.star"),0);
				if (star >= 5)
				{
					show = true;
					break;
				}
			}
		}
		if (show)
		{
            GameStateRate rate = GetState("AppIRater") as GameStateRate;
            rate.OpenAppIRaterDlg();
		}
    }

}

/*
 * Runs the summon screen. It binds header counters and the gacha list to data stores, sends a
 * "doGacha" request when a list item asks to summon, and on the reply pushes the animation state
 * with the response. OnEnter builds and pushes the screen once, while OnShow sets the side menu
 * and background each time the state is shown. The list is resynced whenever the player's gems
 * change. The ad banner appears only when the "gachaList" store has a non-empty banner array.
 */
using FC.State;
using FC.UI;
using FC;
using FC.DS;
using FC.Net;
using Newtonsoft.Json.Linq;
public class GameStateSummon : GameState
{
    public const string StateName = "summon";
    /// <summary>
    /// Computes the card count text when asked, for example "37/100" when 37 of 100 card slots are
    /// used. OnEnter passes it as the formatter for the card count label.
    /// </summary>
    private static Function<object> cardCountText = () =>
    {
        return PlayerInfoUtil.currCardCount + "/" + PlayerInfoUtil.maxCardCount;
    };
    public override string id
    {
        get
        {
            return GameStateSummon.StateName;
        }
    }
    /// <summary>
    /// Kept so RefreshList can resync the gacha list; it stays null until OnEnter has linked the
    /// list.
    /// </summary>
    private UICustomListLink listLink_;

    public override void Initialize()
    {


    }


    protected override void OnEnter(object data)
    {
        UIScreen screen = CreateScreen(GameStateSummon.StateName);


        UIReference title_ref = screen.GetUINode("TitleRef") as UIReference;
        UINode ref_screen = title_ref.refObject;
        UINode node_charm = ref_screen.GetUINode("ID_Charm");
        UINode node_summonstone = ref_screen.GetUINode("ID_SummonStone");
        UILabel node_cardnum = ref_screen.GetUINode("ID_Card") as UILabel;
        // friendPoint in the playerinfo store drives the charm counter.
        UIGeneralNodeLink.Link(node_charm, "playerinfo", "friendPoint");
       
        DataStore ds = Facade.Instance.dataStoreManager.GetDataStore("item");
        JArray items = ds.GetValue("items") as JArray;

        // Finds the gacha ticket in the item array and binds the summon stone counter to that
        // entry's count path, for example "items[3].itemCount" when the ticket is at index 3. Each
        // matching entry links the node again. With no match, the node stays unbound.
        for (int i = 0; i < items.Count; i++)
        {
			if( items[i].Value<int>( "itemId" ) == PropertyUtil.gachaTicketID  ){
                string summonstone_path = "items[" + i + "].itemCount";
                UIGeneralNodeLink.Link(node_summonstone, "item", summonstone_path);
            }
        }

        UINode node_item = ref_screen.GetUINode("Item_Num");
        if (null != node_item)
        {
            node_item.gameObject.SetActive(false);
        }

        // With an empty path plus cardCountText, the label shows the function's result rather than
        // one field of playerinfo.
        UIGeneralNodeLink.Link(node_cardnum, "playerinfo", string.Empty, cardCountText);
        UINode node_close = screen.GetUINode("close");
        UIEventListener.Get(node_close.gameObject).onClick = this.OnClickClose;

        UIReference ui_ref = screen.GetUINode("BtnRef") as UIReference;
        UINode ref_screen_btn = ui_ref.refObject;
        UINode node_summonbtn = ref_screen_btn.GetUINode("SummonBtn");
        UIEventListener.Get(node_summonbtn.gameObject).onClick = this.OnClickSummon;

        UINode node_shopbtn = ref_screen_btn.GetUINode("ShopBtn");
        UIEventListener.Get(node_shopbtn.gameObject).onClick = this.OnClickShop;
        
        UIButtonSliced node_summonbtn_sprite = node_summonbtn as UIButtonSliced;
        // Both the normal and current slice data take the pressed look, so the summon button is
        // drawn as pressed.
        node_summonbtn_sprite.normalSliceData = node_summonbtn_sprite.pressSliceData;
        node_summonbtn_sprite.slicedData = node_summonbtn_sprite.pressSliceData;
        
        UINode summonItemList = screen.GetUINode("SummonItemGrid");
        // Each entry under "gacha" in the gachaList store becomes a DataLinkSummonItem; its
        // summon-click event passes a gacha id string to DoSummon.
        listLink_ = UICustomListLink.Link<DataLinkSummonItem>( summonItemList, "gachaList", "gacha");
        listLink_.actions.On<string>(DataLinkSummonItem.Event_SummonButtonClick, this.DoSummon);
       
        UIReference ad = screen.GetUINode("gachaAD") as UIReference;
        // Only the first banner's card is bound; with no banners the ad widget is hidden.
        if (hasAD())
        {
            UIDataLinkPortraitAD.Link(ad.refObject, "gachaList", "banner[0].card");
        }
        else
        {
            ad.gameObject.SetActive(false);
        }

        // Resyncs the gacha list whenever gems in playerinfo changes.
        UIGeneralCallbackLink.Link(screen, "playerinfo", "gems", this.RefreshList);

        PushScreen(screen);


    }
    private void RefreshList()
    {
        if (null != listLink_)
        {
            listLink_.Sync();
        }
    }
    //离开页面时执行
    protected override void OnLeave()
    {
        // Removes the screen and turns the menu off; OnShow turns the menu back on when this state
        // is shown again.
        PopScreen();
        
        DisableState("menu");
    }

    //离开页面是执行
    protected override void OnPaused()
    {
    }

    //当堆栈中的page走出返回时执行
    protected override void OnShow()
    {
        SetMenuAndBackground();
    }

    //设置菜单和背景图
    private void SetMenuAndBackground()
    {
        GameStateMenu.MenuData chromeMenu = new GameStateMenu.MenuData();
        chromeMenu.AddMenuItem("party", "sidebar.chrome.party", "GotoParty");
        chromeMenu.AddMenuItem("back", "sidebar.common.back", "GotoChrome");
        chromeMenu.bShowBuyGems = true;
        ActiveState("menu", chromeMenu);

        ActiveState("Background", "Art/Common/background/common_bg");
    }

    public override bool OnNetEvent(string id, JToken data)
    {
        switch (id)
        {
            // The server's reply is handed unchanged to the animation state, which stores it and
            // plays the reveal.
            case "doGacha":
                PushState(GameStateSummonAnimation.StateName, data);
                return true;
            default:
                break;
        }
        return false;
    }

    /// <summary>
    /// In offline FTE mode, the method only emits the DoSummon FTE condition and returns before any
    /// sound or request. Otherwise it plays the button sound and sends "doGacha" with the gacha id;
    /// the reply comes back through OnNetEvent.
    /// </summary>
    public void DoSummon(string summonID)
    {
        //FTE 召唤积分
        if (GameStateFTE.IsOfflineFte)
        {
            GameStateFTE.EmitFTEMsgs(FTEConditionType.DoSummon, FTEEvent_Condition.CommonId);
            return;
        }
        
        SoundHelper.PlaySFX("UI/Summon/Button");

        Request req = GetRequest("doGacha");
        req.AddData("gachaId", summonID);
        SendRequest(req);
    }


    private void OnClickClose( UnityEngine.GameObject obj )
    {
        GotoState( "chrome" );
    }

    private void OnClickSummon( UnityEngine.GameObject obj )
    {
    }

    private void OnClickShop( UnityEngine.GameObject obj )
    {
         GotoState( "shop" );
    }

    /// <summary>
    /// Returns true only when the gachaList store exists and its banner value is a JArray with at
    /// least one entry. A missing store, or a missing or empty banner, gives false.
    /// </summary>
    private bool hasAD()
    {
        DataStore ds = GetDataStore( "gachaList" );
        if ( null == ds )
            return false;
        JArray bannerList = ds.GetValue( "banner" ) as JArray;
        if ( null == bannerList || bannerList.Count <=0 )
        {
            return false;
        }
        return true;
    }
}

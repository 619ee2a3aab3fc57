/*
 * Shows a read-only panel for a guild summon battle: a scrolling list of player rows, the player's
 * own row, and either a drop list or an info text. OnEnter creates a JSON data store, writes a
 * serialized SummonBattleDetail into its root, binds the screen's widgets to paths inside it
 * through InitScreen, then pushes the screen. OnLeave deletes the store and the screens created.
 * InitScreen has to run after the store holds a value, because it reads the root back to choose
 * which panel is visible.
 */
using UnityEngine;
using FC;
using FC.State;
using FC.UI;
using Newtonsoft.Json.Linq;


public class GameStateGuildSummonBattleDetail : GameState {

	public const string StateName = "GuildSummonBattleDetail";
	/// <summary>
	/// Key of the store that every binding in InitScreen reads; it is created in OnEnter and
	/// deleted in OnLeave, so it exists only while this state is active.
	/// </summary>
	private const string DataStore_BattleDetail = "DataStore_BattleDetail";

	private UIScreen screen;

	public override string id {
		get {
			return GameStateGuildSummonBattleDetail.StateName;
		}
	}
	
	public override bool HidePrevious {
		get {
			return false;
		}
	}

	public override void Initialize(){
		
	}
	protected void RegisterDataStore(){
		CreateDataStoreJson( DataStore_BattleDetail );
	}
	protected void UnRegisterDataStore(){
		DeleteDataStore(DataStore_BattleDetail);
	}
	/// <summary>
	/// Binds three paths of the store root: "detail" feeds the row list, "dropList" the drop list,
	/// and "myself" the single referenced row. The root must already be filled, since it is read
	/// back below to decide visibility.
	/// </summary>
	protected void InitScreen(UIScreen screen){
		UIScrollList detailScrollList = screen.GetUINode("DetailScrollList") as UIScrollList;
		UICustomListLink detailCustomListLink = UICustomListLink.Link<GuildSummonBattleDetailItemDataLink>(detailScrollList, DataStore_BattleDetail,"detail");


		UILabel infoLabel = screen.GetUINode("Info") as UILabel;
		infoLabel.SetData(StringUtil.GetString( "guild.boss.state_2" ));
		
		UIScrollList dropScrollList = screen.GetUINode("DropScrollList") as UIScrollList;
		CommonItemListDataLink dropDataLink = CommonItemListDataLink.Link(dropScrollList, DataStore_BattleDetail, "dropList", false);
		JObject detail = GetDataStore(DataStore_BattleDetail).GetValue(string.Empty) as JObject;

		// With a drop list present, the list's parent panel is shown and the info label hidden;
		// otherwise the reverse, so exactly one of the two is visible.
		if(detail.SelectToken("dropList") != null){
			dropScrollList.transform.parent.gameObject.SetActive(true);
			infoLabel.gameObject.SetActive(false);
		} else {
			dropScrollList.transform.parent.gameObject.SetActive(false);
			infoLabel.gameObject.SetActive(true);
		}

		UIReference myselfReference = screen.GetUINode("Myself") as UIReference;
		GuildSummonBattleDetailItemDataLink myselfDataLink = GuildSummonBattleDetailItemDataLink.Link(myselfReference.refObject, DataStore_BattleDetail, "myself");


		UIEventListener closeButtonListener = UIEventListener.Get(screen.GetUINode("CloseButton").gameObject);
		// Close pops this state off the stack.
		closeButtonListener.onClick = this.Close;
	}

	/// <summary>
	/// The store must exist before a value is written, and the value must be written before
	/// InitScreen reads it. The screen is pushed in both branches, but widgets are bound only when
	/// there is data.
	/// </summary>
	protected override void OnEnter(object data){
		RegisterDataStore();
		screen = CreateScreen(GameStateGuildSummonBattleDetail.StateName);

		data = Test();
		if(data != null){
			GetDataStore(DataStore_BattleDetail).SetValue(string.Empty,data);

			InitScreen(screen);
		}

		PushScreen(screen);
	}
	
	
	/// <summary>
	/// Each time this state is shown, the "ChatDialoge" state is disabled.
	/// </summary>
	protected override void OnShow(){
		DisableState("ChatDialoge");
	}
	
	/// <summary>
	/// When paused, the menu state is disabled.
	/// </summary>
	protected override void OnPaused(){
		DisableState("menu");
	}
	
	
	protected override void OnLeave(){
		UnRegisterDataStore();
		ClearScreensCreated();
	}
	
	/// <summary>
	/// Returns true only for "setDeck", which is accepted with no action; any other id returns
	/// false.
	/// </summary>
	public override bool OnNetEvent(string id, Newtonsoft.Json.Linq.JToken data){
		switch( id )
		{
		case "setDeck":
		{
			
		}
			return true;
		}
		return false;
	}

	private void Close(GameObject obj){
		PopState();
	}

    //查询玩家贡献临时测试
    public string Test()
    {
        // Builds fixed sample data and returns it as a JSON string whose fields match the paths
        // InitScreen binds: dropList, detail and myself.
        SummonBattleDetail detail = new SummonBattleDetail();
        detail.dropList = new GameStateGuildSummonBoss.Item[4];
        for (int i = 0; i < 4;i++ )
        {
            detail.dropList[i] = new GameStateGuildSummonBoss.Item();
            // Even indices make item drops and odd ones make card drops. i = 0 gives subType 1 and
            // count 1, and i = 2 gives subType 3 and count 3. i = 1 and i = 3 carry card 23005,
            // with its card data in extra.
            if (i%2 == 0)
            {
                detail.dropList[i].type = PropertyUtil.TypeItem;
                detail.dropList[i].subType = i + 1;
                detail.dropList[i].count = i + 1;
            }
            else
            {
                detail.dropList[i].type = PropertyUtil.TypeCard;
                detail.dropList[i].subType = 23005;
				detail.dropList[i].extra = GDSUtil.GetCard("23005");
            }
        }
        detail.detail = new SummonBattleDetailItem[5];
        for (int i = 0; i < 5;i++ )
        {
            detail.detail[i] = new SummonBattleDetailItem();
            detail.detail[i].index = i + 1;
            detail.detail[i].cardId = 23005;
            detail.detail[i].name = i.ToString();
            // Values scale with position: the row at i = 2 has index 3, attackNum 300, damageNum
            // 3000 and point 30.
            detail.detail[i].attackNum = (i + 1) * 100;
            detail.detail[i].damageNum = (i + 1) * 1000;
            detail.detail[i].point = (i + 1) * 10;
        }
        detail.myself = new SummonBattleDetailItem();
        detail.myself.index = 190;
        detail.myself.cardId = 110070;
        detail.myself.name = "Tester";
        detail.myself.attackNum = 333;
        detail.myself.damageNum = 2224;
        detail.myself.point = 2210;
        return JSON.SerializeObject(detail);
    }
    /// <summary>
    /// Shape of one row, used both for each entry of detail and for myself.
    /// </summary>
    public class SummonBattleDetailItem
    {
        public int index;
        public int cardId;
        public string name;
        public int attackNum;
        public int damageNum;
        public int point;

    }

    /// <summary>
    /// Root object written into the store; its three fields line up with the paths "dropList",
    /// "detail" and "myself" bound in InitScreen.
    /// </summary>
    public class SummonBattleDetail
    {
        public GameStateGuildSummonBoss.Item[] dropList;
        public SummonBattleDetailItem[] detail;
        public SummonBattleDetailItem myself;
    }
}

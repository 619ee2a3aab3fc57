/*
 * Runs the guild boss summon screen, where a boss is picked from a list and its model, drops, cost
 * and battle button are shown. OnEnter registers three data stores, builds the screen, fills the
 * bosses store, binds the list, model and drop links plus the buttons to those stores, and then
 * pushes the screen. A click on a list item reaches ClickBossItem, which writes the chosen boss's
 * card and drop array into the model and drop stores for the bound links to show, and saves bossId
 * and battleId for the battle button. OnLeave deletes the same three stores.
 */
using UnityEngine;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using FC;
using FC.UI;
using FC.State;

public class GameStateGuildSummonBoss : GameState
{
	public class GuildScroll
	{
		public string itemId;
		public int	itemCount;
		public int	itemExist;
	};

	/// <summary>
	/// Shape of one drop or cost entry; ClickBossItem reads count, type and subType of the first
	/// cost entry under these same names.
	/// </summary>
	public class Item
	{
		public int count;
		
		// type 决定了subtype的类型，如1为item，此时subtype为item表的id
		public int type;
		public int subType;
		public object extra;
	}

	/// <summary>
	/// The data links read the boss JSON under these same names: bossId, battleId, memberType,
	/// blood, status, leftTime, drop and cost.
	/// </summary>
	public class GuildBossVO
	{
		public int memberType;
		public int bossId;
		public int battleId;
		public float blood;
		public int status;
		public int leftTime;	// 如果boss状态为正在攻略，则表示剩下的战斗时间，否则非此状态该字段保留

		public Item[] drop;
		public Item[] cost;
	};

	/// <summary>
	/// bosses is the member the list link in InitScreen binds to.
	/// </summary>
	public class GuildBossList
	{
		public string id;
		public int memberType;
		public string guildName;
		public int crestStyleId;
		public int crestBaseColor;
		public int crestPrimaryColor;
		public int crestEmblem;
		public GuildBossVO[] bosses;
		public GuildScroll[] items;
	}

	public const string StateName = "GuildSummonBoss";
	/// <summary>
	/// Names of the three stores: the bosses store holds the whole list, the model store one
	/// DeckItemVO and the drop store the selected boss's drop array.
	/// </summary>
	private const string DataStore_Bosses = "DataStore_Bosses";
	private const string DataStore_BossModel = "DataStore_BossModel";
	private const string DataStore_BossDrop = "DataStore_BossDrop";

	private UIScreen screen;		// 公会召唤boss界面

	private UIButtonSliced battleButton;
	private UIButtonSliced detailButton;
	private UILabel costCountLabel;
	private UIReference costSprite;
	private UILabel battleTipLabel;
	private UIPanel modelPanel;

	/// <summary>
	/// Holds only items that have been clicked at least once, so selection changes reach only those
	/// items.
	/// </summary>
	private Dictionary<string, GuildSummonBossItemDataLink> bossDataLinks;		// 存放多个boss的dataLink对象
	/// <summary>
	/// Both are set on each boss click and read by Battle; they stay 0 until a boss is chosen.
	/// </summary>
	private int bossId;
	private int battleId;

	public override string id	{ get { return StateName; }}

	public override void Initialize()
	{

	}

	protected override void OnEnter (object data)
	{
		// Registration comes first because InitDataStore and the links built in InitScreen look
		// the stores up by name.
		RegisterDataStore();

		screen = CreateScreen(id);

		data = Test();
		InitDataStore(data);

		InitScreen(screen);

		PushScreen(screen);
	}

	protected override void OnShow ()
	{
		ActiveState("Background", "Art/Common/background/common_bg");
		DisableState("ChatDialoge");
	}

	protected override void OnPaused()
	{
		DisableState("menu");
	}

	protected override void OnLeave ()
	{
		// Removes the same three stores RegisterDataStore created.
		UnRegisterDataStore();
		ClearScreensCreated();
	}

	public override bool OnNetEvent(string id, JToken data)
	{
		// Only setDeck is claimed, returning true without acting on it; every other id returns
		// false.
		switch(id)
		{
		case "setDeck":
			return true;
		}
		return false;
	}

	/*
	 * 以下是内部函数
	 */

	protected void RegisterDataStore()
	{
		CreateDataStoreJson(DataStore_Bosses);
		// The model store is typed for DeckItemVO, while the other two hold JSON.
		CreateDataStoreClass<DeckItemVO>(DataStore_BossModel);
		CreateDataStoreJson(DataStore_BossDrop);
	}

	protected void UnRegisterDataStore()
	{
		DeleteDataStore(DataStore_Bosses);
		DeleteDataStore(DataStore_BossModel);
		DeleteDataStore(DataStore_BossDrop);
	}

	protected void InitDataStore(object data)
	{
		// A null value leaves the bosses store empty; otherwise the whole object goes in at the
		// empty path and the list link reads its bosses member.
		if (data != null) {
			GetDataStore(DataStore_Bosses).SetValue(string.Empty, data);
		}
	}

	protected void InitScreen(UIScreen screen)
	{
		// 为boss list赋值
		UIScrollList scrollList = screen.GetUINode<UIScrollList>("BossList");
		// Each element of the bosses array gets a GuildSummonBossItemDataLink, and its click event
		// is routed to ClickBossItem.
		UICustomListLink bossList = UICustomListLink.Link<GuildSummonBossItemDataLink>(scrollList, DataStore_Bosses, "bosses");
		bossList.actions.On<GuildSummonBossItemDataLink>(GuildSummonBossItemDataLink.Event_ItemClick, ClickBossItem);

		// boss容器
		UIReference modelRef = screen.GetUINode<UIReference>("Model");
		// Shows whatever DeckItemVO ClickBossItem last wrote into the model store.
		UIDataLinkFigureEx figure = UIDataLinkFigureEx.Link(modelRef.refObject, DataStore_BossModel, string.Empty, 3f);

		// boss掉落列表
		UIScrollList dropScrollList = screen.GetUINode<UIScrollList>("DropScrollList");
		// Renders the drop array ClickBossItem writes into the drop store.
		CommonItemListDataLink giftInfoLink = CommonItemListDataLink.Link(dropScrollList, DataStore_BossDrop, string.Empty, false);

		// 按钮容器
		battleButton = screen.GetUINode<UIButtonSliced>("BattleButton");
		detailButton = screen.GetUINode<UIButtonSliced>("DetailButton");
		costCountLabel = screen.GetUINode<UILabel>("CostCount");
		costSprite = screen.GetUINode<UIReference>("CostSprite");
		battleTipLabel = screen.GetUINode<UILabel>("BattleTip");

		modelPanel = screen.GetUINode<UIPanel>("ModelPanel");
		modelPanel.gameObject.SetActive(false);

		// 按钮事件绑定
		var listener = UIEventListener.Get(battleButton.gameObject);
		listener.onClick = Battle;

		listener = UIEventListener.Get(detailButton.gameObject);
		listener.onClick = Detail;

		listener = UIEventListener.Get(screen.GetUINode("HomeButton").gameObject);
		listener.onClick = GoHome;

		// 内部变量初始化
		bossDataLinks = new Dictionary<string, GuildSummonBossItemDataLink>();
		if (modelPanel != null) {
			// 默认隐藏掉，当有boss被选中时显示
			modelPanel.gameObject.SetActive(false);
		}
	}

	// boss列表中某boss item点击事件
	private void ClickBossItem(GuildSummonBossItemDataLink dataLink)
	{
		// A null link or an item without JSON changes nothing, and the model panel stays hidden.
		if (dataLink != null) {
			JObject data = dataLink.data;
			if (data == null) {
				return;
			}

			modelPanel.gameObject.SetActive(true);

			// 把顶部箭头移动到点击的boss之上
			SetBossListArrow(dataLink);

			// 设置boss模型，战斗按钮tip，boss掉落物品
			bossId = data.Value<int>("bossId");
			battleId = data.Value<int>("battleId");

			// 设置boss模型
			DeckItemVO card = GDSUtil.GetCard(bossId.ToString());
			GetDataStore(DataStore_BossModel).SetValue(string.Empty, card);

			// 设置boss掉落
			JArray drop = data.SelectToken("drop") as JArray;
			// When the boss has no drop array, the previous boss's drops stay in the store.
			if (drop != null) {
				GetDataStore(DataStore_BossDrop).SetValue(string.Empty, drop);
			}

			// 设置战斗按钮及战斗tip
			int memberType = data.Value<int>("memberType");
			// Only member types 1 and 2 see the raid tip and the battle button's parent; with the
			// Test data bosses 0 and 1 (memberType 1 and 2) show it and boss 2 (memberType 3)
			// hides it.
			if (memberType == 1 || memberType == 2) {
				battleTipLabel.SetData(StringUtil.GetString("guild.boss.raid"));
				battleButton.transform.parent.gameObject.SetActive(true);
			}
			else {
				battleButton.transform.parent.gameObject.SetActive(false);
			}
			
			// 设置召唤boss花费
			JArray cost = data["cost"] as JArray;
			costCountLabel.SetData(cost[0].Value<int>("count"));
			// For any other cost type the sprite keeps what it last showed.
			if (cost[0].Value<int>("type") == PropertyUtil.TypeItem) {
				costSprite.refObject.SetData(cost[0].Value<int>("subType"));
			}
		}
	}

	// 把顶部箭头移动到点击的boss之上
	private void SetBossListArrow(GuildSummonBossItemDataLink dataLink)
	{
		// The node id is the key, so clicking the same item again keeps the entry already stored;
		// that item is then marked selected and every other stored item unselected.
		string key = dataLink.GetComponent<UINode>().id;

		if (!bossDataLinks.ContainsKey(key)) {
			bossDataLinks.Add(key, dataLink);
		}

		foreach (var o in bossDataLinks) {
			if (o.Key.Equals(key)) {
				o.Value.SetItemSelectState(true);
			}
			else {
				o.Value.SetItemSelectState(false);
			}
		}
	}

	// 战斗按钮点击
	private void Battle(GameObject obj)
	{
		// Uses the battleId saved by the last boss click.
		GameStateVersus.BattleVersusPVE(battleId, BattleSceneType.GuildSummonBossScene);
	}

	// 详情按钮点击
	private void Detail(GameObject obj)
	{
		GameState.PushState("GuildSummonBattleDetail");
	}

	// 回home按钮点击
	private void GoHome(GameObject obj)
	{
		GameState.GotoState("chrome");
	}

	// 测试数据
	private string Test()
	{
		GuildBossList list = new GuildBossList();
		list.bosses = new GuildBossVO[3];
		for (int i = 0; i < list.bosses.Length; ++i) {
			list.bosses[i] = new GuildBossVO();
			list.bosses[i].status = i;
			list.bosses[i].leftTime = 100 * i;
			list.bosses[i].bossId = 110020 + i * 10000;
			list.bosses[i].blood = 0.2f * (i + 1);
			list.bosses[i].memberType = i + 1;

			list.bosses[i].drop = new Item[4];
			for (int j = 0; j < 4; ++j) {
				list.bosses[i].drop[j] = new Item();
				list.bosses[i].drop[j].count = i + 1;
				// Odd j (1 and 3) get item drops with subType j, and even j (0 and 2) get card
				// 23005 with its card object as extra, so each boss has two of each.
				if (j % 2 != 0) {
					list.bosses[i].drop[j].type = PropertyUtil.TypeItem;
					list.bosses[i].drop[j].subType = j;
				}
				else {
					list.bosses[i].drop[j].type = PropertyUtil.TypeCard;
					list.bosses[i].drop[j].subType = 23005;
					list.bosses[i].drop[j].extra = GDSUtil.GetCard("23005");
				}
			}

			// Exactly one cost entry, which is the cost[0] that ClickBossItem reads.
			list.bosses[i].cost = new Item[1];
			list.bosses[i].cost[0] = new Item();
			list.bosses[i].cost[0].count = i+1;
			list.bosses[i].cost[0].type = PropertyUtil.TypeItem;
			list.bosses[i].cost[0].subType = i+1;

		}

	
		return FC.JSON.SerializeObject(list);
	}
}

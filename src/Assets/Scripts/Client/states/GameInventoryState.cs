/*
 * Runs the inventory screen, which has two tabs: items from the server's getPrivateInventory
 * reply, and gift cards from the giftbox data store. When the reply arrives through OnNetEvent,
 * ApplyData splits each asset into slots using the stack table built by ApplyItemStack. It pads
 * the result with empty entries up to the slot count and writes it to the inventory_items store
 * that the list link displays. Row clicks come back through InventoryDataListLink into
 * OnItemClick, which fills the detail panel and sets what the use button sends. Switching tabs
 * relinks the same grid to the other store, and OnUpdate ticks the selected card's expiry
 * countdown.
 */
using UnityEngine;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using FC;
using FC.UI;
using FC.DS;
using FC.Net;
using FC.State;

public class GameInventoryState : GameState
{
    public const string StateName = "inventory";
    const string DataStore_Inventory = "inventory";      // 存储inventory状态的界面数据
    const string DataStore_Inventory_Items = "inventory_items";      // 存储服务器返回的所有回包
	
    /// <summary>
    /// Per-item rules loaded from the gds store: stack is the maximum count per slot, and canUse
    /// gates the use button.
    /// </summary>
    public struct ItemInfo
    {
        public int stack;
        public bool canUse;
    }

    private string mFromWhat;   //返回信息

    //滚动窗口
    private InventoryDataListLink mItemList;
    private InventoryInfoDataLink mPlayerInfo;
    private UINode mDragPanel;   
    private UINode mSelectItem;
    private UIScrollGrid mItemRoot;
    //使用
    private UIButtonSliced  mButtonUse;
    private UILabel mUseText;
    //切换卡牌和道具
    private UIButtonSliced mItemButton;
    private UIButtonSliced mCardButton;
    //道具,卡牌最大数量
    private int mCurrentItemNumber;
    /// <summary>
    /// Slot count taken from slotDetail[0].slotNum in the last inventory reply.
    /// </summary>
    private int mCurrentMaxItemNumber;  //--> 当前道具格子数
    private int LastMaxItemNumber;  // 上次道具格子数
    private int mUnLockType;        // 背包稀有货币类型
    private int mUnLockMoney;       // 背包稀有货币数量

    //选中的道具/卡片
    private UILabel mItemName;
    private UILabel mItemDesc;
    private int mCurrentItemID;
    private int mCurrentGiftGid;
    private int mCurrentSelectIndex;
    private int mCurrentCardNumber;
    private int mMaxCardNumber;
    private bool mCanUnLock = true;

    /// <summary>
    /// Filled by ApplyItemStack and keyed by itemId. ApplyData reads it with the asset's subType as
    /// the key.
    /// </summary>
    private Dictionary<int, ItemInfo> mItemStackDic = new Dictionary<int, ItemInfo>();

    //倒记时
    private UILabel hourLabel;      
    private UILabel minuteLabel;     
    private UILabel secondLabel;     
    private UINode mCardTimeNode;   
    /// <summary>
    /// Seconds left until the selected card expires. OnUpdate counts it down only while it is above
    /// zero.
    /// </summary>
    private int mCardLeftTime;        

    //面板显示控制
    private enum CurrentTab
    {
        CT_ITEM,
        CT_CARD
    }
    private CurrentTab mCurrentTab;
    /// <summary>
    /// 7 * 24 * 3600 = 604800 seconds.
    /// </summary>
    public const int Time_Delete = 7 * 24 * 3600; //卡片的存在时间7天
	
	
	//////////////////////////////////////////////////
	
	
	
    public override string id { get { return StateName; } }
    /// <summary>
    /// Gives "used/max" for the active tab. For example, 3 filled slots out of 20 gives "3/20"; on
    /// the card tab, 2 gifts with maxGift 5 gives "2/5".
    /// </summary>
    public string inverntoryInfo
    {
        get
        {
            if (mCurrentTab == CurrentTab.CT_CARD)
                return mCurrentCardNumber.ToString() + "/" + mMaxCardNumber.ToString();
            return mCurrentItemNumber.ToString() + "/" + mCurrentMaxItemNumber.ToString();
        }
    }
    public int currentSelect
    {
        get { return mCurrentSelectIndex; }
    }
	
	//////////////////////////////////////////////////
	
	
    #region GameState
    protected override void OnEnter (object data)
    {
        // The request goes out first. Its reply is handled later in OnNetEvent through ApplyData,
        // which uses the stack table that ApplyItemStack fills at the end of this method.
        SendRequestMsg();
        mCurrentTab = CurrentTab.CT_ITEM;
        UIScreen screen = CreateScreen(id);
        //返回按钮
        UINode node = screen.GetUINode("iv_home");
        UIEventListener.Get(node.gameObject).onClick = OnClickHome;
        //使用按钮
        node = screen.GetUINode("iv_use_button");
        UIEventListener.Get(node.gameObject).onClick = OnUseClick;
        mButtonUse = node as UIButtonSliced;
        mButtonUse.lockDisable = true;
        mUseText = screen.GetUINode("iv_use_text") as UILabel;
        mUseText.text = StringUtil.GetString("sidebar.inventory.use", string.Empty);
        // 金币
        node = screen.GetUINode("iv_info_gold");
        UIGeneralNodeLink.Link(node, "playerinfo", "gold");
        node = screen.GetUINode("iv_info");
        mPlayerInfo = InventoryInfoDataLink.Link(node, "playerinfo");
        mPlayerInfo.parent = this;
        //滚动窗口
        node = screen.GetUINode("iv_item_root");
        // The grid starts on the item tab, bound to inventory_items.items.
        mItemList = InventoryDataListLink.Link(node, DataStore_Inventory_Items, "items");
        mItemRoot = node as UIScrollGrid;
        mItemList.parent = this;
        //item和card详细信息
        mItemDesc = screen.GetUINode("iv_select_intro") as UILabel;
        mItemName = screen.GetUINode("iv_select_name") as UILabel;
        //备用倒记时
        hourLabel = screen.GetUINode("HourValue") as UILabel;
        minuteLabel = screen.GetUINode("MinuteValue") as UILabel;
        secondLabel = screen.GetUINode("SecondValue") as UILabel;
        mCardTimeNode = screen.GetUINode("iv_select_cardtime");
        //页头-页尾滚动条
        UIScrollBar bar = screen.GetUINode("iv_scroll_bar") as UIScrollBar;
        // The scroll bar tracks the item grid. The grid's parent receives drags forwarded from the
        // rows through OnItemDrag.
        bar.SetDocumentTarget(node);
        mDragPanel = node.parent;
        //道具面板按钮
        node = screen.GetUINode("item_tab_btn");
        UIEventListener.Get(node.gameObject).onClick = OnItemButtonClick;
        mItemButton = node as UIButtonSliced;
        mItemButton.SetChecked(true);
        //卡片面板按钮
        node = screen.GetUINode("card_tab_btn");
        UIEventListener.Get(node.gameObject).onClick = OnCardButtonClick;
        mCardButton = node as UIButtonSliced;
        //默认不显示详细信息
        mSelectItem = screen.GetUINode("iv_select_item");
        mSelectItem.gameObject.SetActive(false);
        //初始化
        mCurrentSelectIndex = 0;        // 当前选中的第几个
        // Clears the ring owner so the first click on this visit counts as a change.
        mLastClickNode = null;          // 上个被选中的
        // Any string is accepted. OnReturnClick only checks for "fromShop".
        mFromWhat = data as string;     // 返回信息
        OnMenuChange();
        PushScreen(screen);
        ApplyItemStack();
    }
    protected override void OnLeave ()
    {
        PopScreen();
    }
    protected override void OnPaused ()
    {
    }
    protected override void OnContinued (string prevID)
    {
        OnMenuChange();
    }

    //初始化激活的state，只执行一次
    public override void Initialize()
    {
        // Creates the inventory_items store once, so that every later visit can write into it.
        CreateDataStoreJson(DataStore_Inventory_Items);
    }
    public override bool OnNetEvent (string id, JToken data)
    {
        switch (id)
        {
            // The reply is turned into slot data and written to the item store.
            case "getPrivateInventory":
                ApplyData(data);
                return true;
            // Consumed with no further action.
            case "unLockInventorySlots":
                return true;
            // The giftbox store has already changed; this refreshes the card count and the card
            // tab.
            case "giftUpdate":
                OnGiftBoxChange();
                return true;
        }
        return false;
    }
    #endregion

    #region GameStateMenu
    /// <summary>
    /// Resets the menu state with a back entry only. The card tab uses SetCardTabMenu, which adds
    /// collect-all.
    /// </summary>
    private void SetMenu()
    {
        DisableState("menu");
        GameStateMenu.MenuData mdata = new GameStateMenu.MenuData();
        mdata.AddMenuItem("back", "sidebar.common.back", null, OnReturnClick); //将菜单项添加到菜单栏
        mdata.bShowBuyGems = true;
        ActiveState("menu", mdata);
        ActiveState("Background", "Art/Common/background/common_bg");
    }

    private void SetCardTabMenu()
    {
        DisableState("menu");
        GameStateMenu.MenuData mdata = new GameStateMenu.MenuData();
        mdata.AddMenuItem("recent", "sidebar.giftBox.collect", null, OnCollectAll);
        mdata.AddMenuItem("back", "sidebar.common.back", null, OnReturnClick);
        mdata.bShowBuyGems = true;
        ActiveState("menu", mdata);
        ActiveState("Background", "Art/Common/background/common_bg");
    }

    private void OnItemButtonClick(GameObject go)
    {
        // Clicking the tab that is already active does nothing, so selection and scroll position
        // stay as they are.
        if (mCurrentTab == CurrentTab.CT_ITEM)
            return;
        mItemButton.SetChecked(true);
        mCardButton.SetChecked(false);
        mCurrentTab = CurrentTab.CT_ITEM;
        OnMenuChange();
        OnTabItem();
    }
    private void OnCardButtonClick(GameObject go)
    {
        if (mCurrentTab == CurrentTab.CT_CARD)
            return;
        mItemButton.SetChecked(false);
        mCardButton.SetChecked(true);
        mCurrentTab = CurrentTab.CT_CARD;
        OnMenuChange();
        OnTabCard();
    }
    /// <summary>
    /// Clears the selection, then restores data-store-driven counting. SetDataCount(-1) records "no
    /// explicit count", so a later card-tab count is always seen as a change. Selection index 0
    /// puts the ring back on the first row.
    /// </summary>
    private void OnTabItem()
    {
        OnItemClick(-1, null);
        mLastClickNode = null;
        mItemList.SetDataCount(-1);
        mCurrentSelectIndex = 0;
        mItemList.useDataStoreCount = true;
        mItemRoot.focus = 0;
        // Relinking the same grid switches it back to the item store and path.
        InventoryDataListLink.Link(mItemRoot, DataStore_Inventory_Items, "items");
        mUseText.text = StringUtil.GetString("sidebar.inventory.use", string.Empty);
        if (mPlayerInfo != null)
            mPlayerInfo.Sync();
    }
    /// <summary>
    /// Puts the list into explicit-count mode so the grid shows maxGift slots and not just the
    /// gifts present. The button is unlocked before the giftbox data is read. It is locked again if
    /// the store holds no gifts.
    /// </summary>
    private void OnTabCard()
    {
        OnItemClick(-1, null);
        mLastClickNode = null;
        mCurrentSelectIndex = 0;
        mItemList.useDataStoreCount = false;
        mItemRoot.focus = 0;
        // Sets the count to 0 first, so that the forced count below starts from an empty grid.
        mItemList.SetDataCount(0);
        InventoryDataListLink.Link(mItemRoot, "giftbox", "gifts");
        mUseText.text = StringUtil.GetString("sidebar.inventory.collect", string.Empty);
        mButtonUse.lockDisable = false;
        // An empty path reads the whole giftbox document.
        JToken jtoken = GameState.GetDataStore("giftbox").GetValue(string.Empty) as JToken;
        if (jtoken != null)
        {
            mMaxCardNumber = jtoken.Value<int>("maxGift");
            mItemList.SetDataCount(mMaxCardNumber, true);
            JArray jarray = jtoken.SelectToken("gifts") as JArray;
            if (jarray != null)
                mCurrentCardNumber = jarray.Count;
            if (mPlayerInfo != null)
                mPlayerInfo.Sync();
            if (mCurrentCardNumber <= 0)
            {
                OnItemClick(-1, null);
                mButtonUse.lockDisable = true;
            }
        }
    }
    private void OnReturnClick (GameStateMenu.MenuDataItem obj)
    {
        // Ignored unless this state is at the top of the stack.
        if (!isMyInTop())
            return;
        if (string.IsNullOrEmpty(mFromWhat))
        {
            GameState.GotoState("chrome", null, false);   //sidebar页面
        }
        else if (mFromWhat == "fromShop")
        {
            GameState.GotoState("shop", null, false);   //shop页面
        }
        else
        {
            GameState.GotoState("chrome", null, false);   //sidebar页面
        }
    }

    private void OnRecentClick(GameStateMenu.MenuDataItem obj)
    {

    }
    //领取全部礼包
    private void OnCollectAll(GameStateMenu.MenuDataItem obj)
    {
        // Stops before sending when PartyUtil reports the card positions are full, and shows a
        // single-button notice instead.
        if (PartyUtil.CardsPositionFull())
        {
            string info = StringUtil.GetString("inventory.hero.full");
            ConfirmDialogeData dlgData = new ConfirmDialogeData(info, "", ConfirmDialogeData.ButtonFlag.OK);
            Facade.Instance.stateManager.PushState("confirmDialoge", dlgData);
            return;
        }

        if (mCurrentCardNumber > 0)
        {
            Request msg = GameState.GetRequest("receiveAllGifts");
            if (msg != null)
                GameState.SendRequest(msg);
        }
        else
        {
            FC.Debug.LogError("no card collect!!");
        }
    }
    #endregion

    #region 事件回调
    /// <summary>
    /// On the item tab this sends the selected itemId. On the card tab it sends the selected
    /// giftGid. Both values come from the last OnItemClick, and -1 is stored when nothing is
    /// selected.
    /// </summary>
    private void OnUseClick (GameObject go)
    {
        if (mButtonUse == null || mButtonUse.lockDisable)
            return;
        if (mCurrentTab == CurrentTab.CT_ITEM)      //激活道具
        {
            // The use sound plays before CanItemUse decides, so it is heard even when the request
            // is refused.
            PlayInventorySFX(0, mCurrentItemID);
            if (CanItemUse(mCurrentItemID))
            {
                Request msg = GameState.GetRequest("inventoryUse");
                if (msg != null)
                {
                    msg.AddData("itemId", mCurrentItemID.ToString());
                    GameState.SendRequest(msg);
                }
            }
        }
        else if (mCurrentTab == CurrentTab.CT_CARD)    //收取卡牌
        {
            if (PartyUtil.CardsPositionFull())
            {
                string info = StringUtil.GetString("inventory.hero.full");
                ConfirmDialogeData dlgData = new ConfirmDialogeData(info, "", ConfirmDialogeData.ButtonFlag.OK);
                Facade.Instance.stateManager.PushState("confirmDialoge", dlgData);
                return;
            }
            Request msg = GameState.GetRequest("receiveGift");
            if (msg != null)
            {
                msg.AddData("giftGid", mCurrentGiftGid.ToString());
                GameState.SendRequest(msg);
            }
        }

    }
    private void OnConfimUnLockClick (bool ok)
    {
        if(ok)
        {
            Request msg = GameState.GetRequest("unLockInventorySlots");
            GameState.SendRequest(msg);
        }
    }
    /// <summary>
    /// AP and BP potions are refused when the current value from playerinfo has reached its
    /// maximum, and a notice is shown. If the playerinfo store is missing, the check falls through
    /// to the canUse flag. Ids not in the stack table return false.
    /// </summary>
    bool CanItemUse (int id)
    {
        if (id == PropertyUtil.apItemID)            //精力药水
        {
            DataStoreJson dsj = Facade.Instance.dataStoreManager.GetDataStore("playerinfo") as DataStoreJson;
            if (dsj != null)
            {
                int curv = dsj.GetValue<int>("curAP");
                int maxv = dsj.GetValue<int>("maxAP");
                if (curv < maxv)
                    return true;
                else
                {
                    string info = StringUtil.GetString("inventory.stamina.full");
                    ConfirmDialogeData dlgData = new ConfirmDialogeData(info, "", ConfirmDialogeData.ButtonFlag.OK);
                    Facade.Instance.stateManager.PushState("confirmDialoge", dlgData);
                    return false;
                }
            }
        }
        if (id == PropertyUtil.bpItemID)        //魔力药水
        {
            DataStoreJson dsj = Facade.Instance.dataStoreManager.GetDataStore("playerinfo") as DataStoreJson;
            if (dsj != null)
            {
                int curv = dsj.GetValue<int>("curBP");
                int maxv = dsj.GetValue<int>("maxBP");
                if (curv < maxv)
                    return true;
                else
                {
                    string info = StringUtil.GetString("inventory.energy.full");
                    ConfirmDialogeData dlgData = new ConfirmDialogeData(info, "", ConfirmDialogeData.ButtonFlag.OK);
                    Facade.Instance.stateManager.PushState("confirmDialoge", dlgData);
                    return false;
                }
            }
        }
        if (mItemStackDic.ContainsKey(id))
            return mItemStackDic[id].canUse;

        return false;
    }
    /// <summary>
    /// Same table lookup as CanItemUse but without the AP/BP checks and dialogs. OnItemClick uses
    /// it to enable the button silently on selection.
    /// </summary>
    bool OnlyCanUse (int id)
    {
        if (mItemStackDic.ContainsKey(id))
            return mItemStackDic[id].canUse;

        return false;
    }
    private void OnClickHome (GameObject go)
    {
        GameState.GotoState("chrome", null, false);
    }
    #endregion

    #region 服务器通信
    //服务器通信
    public static void SendRequestMsg ()
    {
        Request msg = GameState.GetRequest("getPrivateInventory");
        if (msg != null)
            GameState.SendRequest(msg);
    }

    // gift change
    private void OnGiftBoxChange()
    {
        // Only acts while the screen is shown. The card count is refreshed on the next tab switch
        // through OnTabCard.
        if (!isShow)
            return;
        JToken jtoken = GameState.GetDataStore("giftbox").GetValue(string.Empty) as JToken;
        if (jtoken != null)
        {
            JArray jarray = jtoken.SelectToken("gifts") as JArray;
            if (jarray != null)
                mCurrentCardNumber = jarray.Count;
            if (mCurrentTab == CurrentTab.CT_CARD)
            {
                if (mCurrentCardNumber <= 0)
                {
                    if (mButtonUse != null)
                    {
                        OnItemClick(-1, null);
                        mButtonUse.lockDisable = true;
                    }
                }
                // Not forced, so the grid is only recounted when the slot count differs from the
                // last one applied.
                if (mMaxCardNumber > 0)
                {
                    mItemList.SetDataCount(mMaxCardNumber);
                }
            }
        }
    }
    #endregion

    #region 数据填充
    /// <summary>
    /// Rebuilds the stack table from gds.item on each visit. Dictionary.Add throws if the same
    /// itemId appears twice in that array.
    /// </summary>
    void ApplyItemStack ()
    {
        DataStore ds = GameState.GetDataStore("gds");
        mItemStackDic.Clear();
        if (ds != null)
        {
            JArray jsonParse = (ds.GetValue("item")) as JArray;
            if (jsonParse != null)
            {
                int count = jsonParse.Count;
                for (int i = 0; i < count; i++)
                {
                    int id = jsonParse[i].Value<int>("itemId");
                    ItemInfo info;
                    info.stack = jsonParse[i].Value<int>("stack");
                    info.canUse = jsonParse[i].Value<bool>("inventoryUse");

                    mItemStackDic.Add(id, info);
                }
            }
        }
    }
    //道具数据展示
    void ApplyData (JToken data)
    {
        // Any exception while parsing, including missing fields, is caught and logged. In that
        // case the data store keeps its previous contents.
        try
        {
            if (data == null)
                return;
            JArray jtoken = data.SelectToken("assets") as JArray;
            JArray jinfo = data.SelectToken("slotDetail") as JArray;
            // If slotDetail is missing, the previous slot count is kept.
            if (jinfo != null && jinfo.Count > 0)
            {
                mCurrentMaxItemNumber = jinfo[0].Value<int>("slotNum");      // 包包的道具格子数量
            }
            else
            {
                FC.Debug.LogError("Inventory not valid server data!!");
            }

            LastMaxItemNumber = mCurrentMaxItemNumber;

            //inventory_items json数据
            string jsondata = "{'items':[";
            int count = jtoken.Count; // 道具占用的格子总数
            mCurrentItemNumber = 0;  // 不为空的道具种类数 
            for (int i = 0; i < count; i++)
            {
                int type = jtoken[i].Value<int>("type");
                int id = jtoken[i].Value<int>("subType");
                // Subtype 12 under TypeItem is skipped entirely and takes no slot.
                if (type == PropertyUtil.TypeItem && id == 12) 
                {
                    // 碎片卡牌不显示在背包里
                    continue;
                }
                int num = jtoken[i].Value<int>("count"); // 此格物品的总数
                // 检测道具类型和道具数量是否需要堆叠
                int stackNum = 0;       // 每格最大堆叠
                if (mItemStackDic.ContainsKey(id))
                    stackNum = mItemStackDic[id].stack;
                // By default the server entry is copied unchanged as one slot. It is split only
                // when count exceeds a nonzero stack limit; ids not in the table have limit 0 and
                // always take one slot.
                string temp = jtoken[i].ToString() + ",";
                // Example: count 25 with stack 10 gives two slots of 10 and one slot of 5, so
                // mCurrentItemNumber grows by 3. Count 7 with stack 10 stays as one slot.
                if (num > stackNum && stackNum != 0)
                {
                    temp = string.Empty;
                    int fullStacks = num / stackNum;    // 需要占用的格子数
                    for (int j = 0; j < fullStacks; j++)
                    {
                        temp += buildItem(type, id, stackNum);   // 生成满堆叠数量的格子数据
                        mCurrentItemNumber++;   // 道具种类数量
                    }

                    int rest = num % stackNum;    // 不足堆叠数量的格子数据
                    if (rest > 0)
                    {
                        temp += buildItem(type, id, rest);
                        mCurrentItemNumber++;   // 道具种类数量
                    }
                }
                else
                {
                    mCurrentItemNumber++;
                }
                jsondata += temp;
            }
            //从服务器返回的所有道具有变化时更新当前选择index-->道具种类有变化时show效果怪异
            if (mCurrentSelectIndex >= mCurrentItemNumber)
            {
                mCurrentSelectIndex = 0;
            }

            //补0
            string zero = buildItem(-1, -1, -1);
            // Fills the remaining slots with type/subType/count -1 placeholders. For example, 3
            // filled slots with slotNum 20 add 17 placeholders. No placeholders are added when the
            // filled slots already reach or exceed slotNum.
            for (int i = mCurrentItemNumber; i < mCurrentMaxItemNumber; i++)
            {
                jsondata += zero;
            }
            jsondata += "]}";
            // Replaces the whole item store with the built document, which is what redraws the
            // list through its link.
            GameState.GetDataStore(DataStore_Inventory_Items).SetValue(string.Empty, JSON.ParseObject(jsondata) as JToken);

            if (mPlayerInfo != null && isShow)
                mPlayerInfo.SetBagInfo(inverntoryInfo);
        }
        catch (System.Exception e)
        {
            FC.Debug.LogError("GameInventoryState errormsg is " + e.Message + " stack is " + e.StackTrace);
        }
    }

    // 生成物品数据
    private string buildItem(int type, int subType, int count)
    {
        string strItem = string.Empty;
        strItem += "{'type':'";
        strItem += type.ToString();
        strItem += "','subType':'";
        strItem += subType.ToString();
        strItem += "','count':'";
        strItem += count.ToString();
        strItem += "'},";
        return strItem;
    }

    void OnMenuChange ()
    {
        // Nothing is changed while the screen is hidden. OnContinued calls this again when the
        // state comes back.
        if (isShow)
        {
            if (mCurrentTab == CurrentTab.CT_CARD)
                SetCardTabMenu();
            else
                SetMenu();
        }
    }
    #endregion

    #region 和InventoryDataListLink交互

    //ondrag时带动scrollgrid移动,view上的事件
    public void OnItemDrag (Vector2 delta)
    {
        // Rows pass their drag deltas up here so that dragging a row scrolls the grid.
        if (mDragPanel != null)
            mDragPanel.SendMessage("OnDrag", delta);
    }
    //记录上次InventoryItemDataLink点击,上次被选中的开始旋转,本次被选中的UI状态改变
    InventoryItemDataLink mLastClickNode = null;
    /// <summary>
    /// A null node or a negative index clears the panel and locks the button. It also stores -1 as
    /// the selection, so no row's ring will match while the list rebuilds.
    /// </summary>
    public void OnItemClick (int index, InventoryItemDataLink node) // 点击道具，需要把对应的item idx传过来
    {
        if (node == null || index < 0)
        {
            mItemDesc.text = string.Empty;
            mItemName.text = string.Empty;
            mCurrentItemID = -1;
            mCurrentGiftGid = -1;
            mCurrentSelectIndex = -1;
            mSelectItem.gameObject.SetActive(false);
            mButtonUse.lockDisable = true;
            mCardTimeNode.gameObject.SetActive(false);
            return;
        }

        //当前选择时音效，id不同时才播声音
        if (mLastClickNode != null && mLastClickNode != node)
            PlayInventorySFX(1, node.itemId);

        // 被点击到才旋转
        if (mLastClickNode != node)
        {
            if (mLastClickNode != null)
                mLastClickNode.ShowRing(false);

            mLastClickNode = node;
            if (mLastClickNode != null)
                mLastClickNode.ShowRing(true);
        }
        //设置被选中的
        mItemDesc.text = node.itemDes;
        mItemName.text = node.itemName;
        mCurrentItemID = node.itemId;
        mCurrentGiftGid = node.giftGid;
        mCurrentSelectIndex = node.index;
        mSelectItem.gameObject.SetActive(true);
        //item被点击
        if (mCurrentTab == CurrentTab.CT_ITEM)
        {
            //UI上被点详细信息，index为数据层次结构相对应的index
            CommonItemDataLink.Link(mSelectItem, DataStore_Inventory_Items, "items[" + index + "]");
            if (OnlyCanUse(mCurrentItemID))
                mButtonUse.lockDisable = false;
            else
                mButtonUse.lockDisable = true;
            mCardTimeNode.gameObject.SetActive(false);
        }
        else//card被点击
        {
            mCardTimeNode.gameObject.SetActive(true);
            // Age is the current time minus the card's getTime. For example, a card received 100
            // seconds ago has 604700 seconds left. An expired card shows 0, and the count stays at
            // 0 so OnUpdate does not tick it.
            mCardLeftTime = Time_Delete - (int)(FC.Time.Now - node.getTime);
            if (mCardLeftTime < 0)
            {
                SetDownCounting(0);
                mCardLeftTime = 0;
            }

            // A zero timestamp makes the next OnUpdate refresh the labels at once rather than
            // waiting a second.
            mLastUpdateTime = 0;
            CommonItemDataLink.Link(mSelectItem, "giftbox", "gifts[" + index + "]");
        }

    }

    private void SetDownCounting (int timeLeft)
    {
        string ts2hsm = GlobalInfoUtil.ts2HSMWithUnit(timeLeft);
        // ","[0] is the comma character. The labels are updated only when the text splits into at
        // least three parts.
        string[] str = ts2hsm.Split(","[0]);
        if (str.Length >= 3)
        {
            hourLabel.SetData(str[0]);
            minuteLabel.SetData(str[1]);
            secondLabel.SetData(str[2]);
        }
    }
    #endregion

    #region 倒记时
    public override void OnUpdate()
    {
        if (mCardLeftTime > 0 && isShow)
        {
            if (FC.Time.realtimeSinceStartup - mLastUpdateTime > 1.0f)
            {
                mLastUpdateTime = FC.Time.realtimeSinceStartup;
                // Shows the current value, then decrements it, about once per second of real time.
                // The countdown stops once the value reaches 0.
                SetDownCounting(mCardLeftTime--);
            }
        }
    }
    #endregion

    #region common func
    /// <summary>
    /// Real time of the last countdown refresh, compared in OnUpdate.
    /// </summary>
    private float mLastUpdateTime;

    /// <summary>
    /// operation 0 selects the use sound and 1 the select sound. Item ids above 1000 share the
    /// chest sound in both cases, and ids with no case of their own get the Other sound.
    /// </summary>
    public static void PlayInventorySFX(int operation, int item)
    {
        string _sfx = string.Empty;

        if (operation == 0) // using
        {
            if (item > 1000)
            {
                _sfx = "UI/Inventory/Chest/Use";
            }
            else
            {
            switch (item)
            {
                case 8:
                        _sfx = "UI/Inventory/GoldPack/Use";
                    break;
                case PropertyUtil.bpItemID:
                        _sfx = "UI/Inventory/Mana/Use";
                    break;
                case PropertyUtil.apItemID:
                        _sfx = "UI/Inventory/Potion/Use";
                    break;
                case PropertyUtil.arenaTicketID:
                        _sfx = "UI/Inventory/Other/Use";
                        break;
                    case PropertyUtil.gachaTicketID:
                        _sfx = "UI/Inventory/SummonStone/Use";
                        break;
                    case PropertyUtil.nameItemID:
                        _sfx = "UI/Inventory/Other/Use";
                        break;
                    default:
                        _sfx = "UI/Inventory/Other/Use";
                        break;
                }
            }
        }
        else if (operation == 1)// last switch to current
        {
            if (item > 1000)
            {
                _sfx = "UI/Inventory/Chest/Select";
            }
            else
            {
                switch (item)
                {
                    case 8:
                        _sfx = "UI/Inventory/GoldPack/Select";
                        break;
                    case PropertyUtil.bpItemID:
                        _sfx = "UI/Inventory/Mana/Select";
                        break;
                    case PropertyUtil.apItemID:
                        _sfx = "UI/Inventory/Potion/Select";
                        break;
                    case PropertyUtil.arenaTicketID:
                        _sfx = "UI/Inventory/Other/Select";
                        break;
                    case PropertyUtil.gachaTicketID:
                        _sfx = "UI/Inventory/SummonStone/Select";
                        break;
                    case PropertyUtil.nameItemID:
                        _sfx = "UI/Inventory/Other/Select";
                        break;
                    default:
                        _sfx = "UI/Inventory/Other/Select";
                        break;
                }
            }
        }

        SoundHelper.PlaySFX(_sfx);
    }
    #endregion
}

/*
 * Fills one summon entry of a scrolled list from its JSON record and handles that entry's summon
 * button. OnDataChanged writes the name, stars, description, icon and cost texts. It also works
 * out whether the player can afford the draw, storing the answer in m_isEnough and the cost icon
 * key in icontype. The click handler reads both fields, so it depends on OnDataChanged having run
 * first. When the player can afford the draw, the click emits the gacha id; otherwise it opens a
 * purchase or notice screen instead.
 */
using UnityEngine;
using FC;
using FC.UI;
using FC.DS;
using FC.Net;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

/// <summary>
///抽卡项的滚动列表数据
/// </summary>
public class DataLinkSummonItem : UIDataLink
{
    //点击召唤按钮事件
    public const string Event_SummonButtonClick = "SummonButtonClick";

    /// <summary>
    /// Set on every data change and read on click to choose between summoning and opening a
    /// purchase screen.
    /// </summary>
    private bool m_isEnough = false;
	/// <summary>
	/// Icon key of the first cost shown; it keeps its old value when the cost list is empty.
	/// </summary>
	private string icontype;

    public override void OnDataChanged(DataStore ds)
    {
        JObject val = ds.GetValue(dataPath_) as JObject;
        UINode node = GetComponent<UINode>();

        string gachaId = val.Value<string>("gachaId");
        int star = val.Value<int>("stars");
        UINode namenode = node.GetUINode("ID_Name");
        namenode.SetData(StringUtil.GetString("gacha.name." + gachaId));
        UIGrid grid = ((node.GetUINode("ID_Stars")) as UIGrid);
        // The sign of stars only picks the description text, so -3 still shows three stars.
        grid.count = Mathf.Abs(star);

        string id_field = "gacha.desc." + gachaId;
        UINode descnode = node.GetUINode("ID_Desc");
        descnode.SetData(StringUtil.GetString(id_field));
        UINode starDespNode = node.GetUINode("ID_StarDesp");

        if (star > 0)
        {
            starDespNode.SetData(StringUtil.GetString("gacha.starsDesc"));
        }
        else
        {
            starDespNode.SetData(StringUtil.GetString("gacha.starsDesc2"));
        }

        //setup icon load
        UISpriteAtlas gachaIcon = node.GetUINode("ID_ICON") as UISpriteAtlas;
        if (null!=gachaIcon)
        {
            gachaIcon.spriteName = "Gacha_" + gachaId;
        }
                
        UINode doSummonButton = node.GetUINode("Do_Summon");
        UIEventListener.Get(doSummonButton.gameObject).onClick = this.OnClickSummonButton;
        // Keeps the DataStore on the button so the click handler can read the same record back.
        UIEventListener.Get(doSummonButton.gameObject).parameter = ds;

        //消耗
        JArray costList = val["cost"] as JArray;
        // Hard casts, so a record missing either field throws here.
        int maxGachaTime = (int)val["maxGachaTime"];
        int isRetail = (int)val["isRetail"];
        List<KeyValuePair<string,int>> itemCountPair = new List<KeyValuePair<string,int>>();
        List<KeyValuePair<string, int>> singleItemCountPair = new List<KeyValuePair<string, int>>();
        m_isEnough = false;
        // 非零售时，判断消耗是否足够抽满最大次数
        if(isRetail == 0)
        {
            // Non-retail case: the cost entries are combined in order until maxGachaTime draws are
            // covered.
            int gachaCountTemp = 0;
            for (int i = 0; i < costList.Count; i++)
            {
                JToken costItem = costList[i];
                if (i == 0)
                {
                    string icon = PropertyUtil.GetPurchaseIcon(costItem);
                    // The red fallback price is the first entry's cost for all draws, for example
                    // 10 draws at 30 each gives 300.
                    singleItemCountPair.Add(new KeyValuePair<string, int>(icon, maxGachaTime * costItem.Value<int>("count")));
                }
                //计算该花费可以抽取次数
                int _gachaCount = PropertyUtil.CanPurchase(costItem);
                if (_gachaCount > 0)
                {
                    if (gachaCountTemp + _gachaCount > maxGachaTime)
                    {
                        // This clamp keeps the total at maxGachaTime. For example, with a maximum
                        // of 10, an entry affording 6 counts fully and the next affording 8 is cut
                        // to 4, which reaches 10.
                        _gachaCount = maxGachaTime - gachaCountTemp;
                    }
                    gachaCountTemp += _gachaCount;
                    string icon = PropertyUtil.GetPurchaseIcon(costItem);
                    itemCountPair.Add(new KeyValuePair<string, int>(icon, _gachaCount * costItem.Value<int>("count")));
                }

            }
            // Enough only when the whole maximum is covered; a partial total still leaves
            // m_isEnough false.
            if (gachaCountTemp >= maxGachaTime)
            {
                m_isEnough = true;
            }
            
        }else
        {
            // Retail case: the same accumulation, but a single affordable draw counts as enough.
            int gachaCountTemp = 0;
            for (int i = 0; i < costList.Count; i++)
            {
                JToken costItem = costList[i];
                if (i == 0)
                {
                    string icon = PropertyUtil.GetPurchaseIcon(costItem);
                    // Price of one draw of the first entry, with no maxGachaTime factor.
                    singleItemCountPair.Add(new KeyValuePair<string, int>(icon, costItem.Value<int>("count")));
                }
                int _gachaCount = PropertyUtil.CanPurchase(costItem);
                if (_gachaCount > 0)
                {
                    if (gachaCountTemp + _gachaCount > maxGachaTime)
                    {
                        _gachaCount = maxGachaTime - gachaCountTemp;
                    }
                    gachaCountTemp += _gachaCount;
                    string icon = PropertyUtil.GetPurchaseIcon(costItem);
                    itemCountPair.Add(new KeyValuePair<string, int>(icon, _gachaCount * costItem.Value<int>("count")));
                }
                
            }
            if (gachaCountTemp > 0)
            {
                m_isEnough = true;
            }
        }
        //当购买范围有钱时
        if (itemCountPair.Count > 0)
        {
			// The icon comes from the first affordable entry, which may differ from the first
			// listed cost.
			icontype = itemCountPair [0].Key;
            UIReference costIcon = (node.GetUINode("ID_ResIcon")) as UIReference;
            costIcon.refObject.SetData(itemCountPair[0].Key);
            UINode costNode = node.GetUINode("ID_Cost");
            if (m_isEnough)
            {
                // Shows the amount for the covered draws from that first affordable entry only.
                costNode.SetData(itemCountPair[0].Value);
                costNode.color = Color.white;
            }else
            {
                //最大钱数
                costNode.SetData(singleItemCountPair[0].Value);
                costNode.color = Color.red;
            }
        }else if (singleItemCountPair.Count > 0)
        {
			// No entry is affordable, so the first listed cost is shown in red.
			icontype = singleItemCountPair [0].Key;
            UIReference costIcon = (node.GetUINode("ID_ResIcon")) as UIReference;
            costIcon.refObject.SetData(singleItemCountPair[0].Key);
            UINode costNode = node.GetUINode("ID_Cost");
            //最大钱数
            costNode.SetData(singleItemCountPair[0].Value);
            costNode.color = Color.red;
        }
    }

    private void OnClickSummonButton(GameObject obj)
    {

        DataStore ds = UIEventListener.Get(obj).parameter as DataStore;
        if(null == ds)
        {
            return ;
        }
       
        JObject val = ds.GetValue(dataPath_) as JObject;
        if(null == val)
        {
            return ;
        }
        // Uses the result stored by the last OnDataChanged, not a fresh check of the player's
        // funds.
        if(!m_isEnough)
        {
            #region 钱不够不能抽
            JArray costList = val["cost"] as JArray;
            bool isShowBuyGem = false;
            // A single matching entry anywhere in the list is enough to choose the store request.
            for (int i = 0; i < costList.Count; i++)
            {
                JToken costItem = costList[i];
                if(PropertyUtil.IsGems(costItem)){
                    isShowBuyGem = true;
                    break;
                }
            }
            if(isShowBuyGem){
                // 显示购买宝石界面
                Request req = FC.Net.NetEventsFactory.CreateRequest("payouts");
                // Sends a "payouts" request through the API endpoint instead of summoning.
                Facade.Instance.apiEndPoint.Service(req);
            }
            else
            {
				//显示召唤券购买界面
				string[] array = icontype.Split('.');

				string message = string.Empty;
				// icontype is split on '.', and its first two parts pick the screen. Any other key
				// pushes nothing, and a key without a dot would throw on array[1].
				if (array[0] == "Item"&&array[1] == 4.ToString()) {
					UseItemConfirmingData useconfirm=new UseItemConfirmingData(4, string.Empty, 1, false, null, UseItemConfirmingData.UserItemType.NormalType);
					Facade.Instance.stateManager.PushState ("UserItemPrompt", useconfirm);
				} else if(array[0] == "Resource" && array[1] == "fp"){
					message = StringUtil.GetString("playerInfo.friendPoint.confirmation");  
					ConfirmDialogeData confirmdata = new ConfirmDialogeData( message, string.Empty, ConfirmDialogeData.ButtonFlag.OK);
					Facade.Instance.stateManager.PushState ("confirmDialoge", confirmdata);
				}
            }
#endregion
            // Returns here so that a draw the player cannot afford never emits the summon event.
            return ;
        }
        string gachaId = val.Value<string>("gachaId");
        // Listeners get only the gacha id, so any summon request has to be built by them.
        actions.Emit(Event_SummonButtonClick, gachaId);
    }
}

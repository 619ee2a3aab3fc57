/*
 * Shows the items from an openChest reply one at a time over a box-opening animation. OnNetEvent
 * saves the reply in the open_chest store, records how many assets it holds and pushes this state.
 * OnEnter shows assets[0] once the box animation ends. Each panel click more than one second after
 * the last item appeared moves to the next asset, and the state pops itself after the last one.
 */
using UnityEngine;
using Newtonsoft.Json.Linq;
using FC;
using FC.State;
using FC.Net;
using FC.UI;
using FC.DS;

public class InventoryEffectState: GameState {
	public const string StateName = "inventoryeffect";
    public const string DataStore_OpenChest = "open_chest";

    UINode mItemRoot;
	UITweenScale mItemScale;
    UINode mBoxRoot;
    /// <summary>
    /// Number of assets in the last openChest reply. mPlayCount is the 1-based position of the
    /// asset on screen.
    /// </summary>
    int mItemCount = 0;
    float mStartTime = 0;
    int mPlayCount = 0;

    public override string id { get {return StateName; } }

    public override void Initialize()
    {
        base.CreateDataStoreJson(DataStore_OpenChest);
    }

    /// <summary>
    /// The item stays hidden until OnAnimationEnd, so the first asset appears only after the box
    /// animation.
    /// </summary>
    protected override void OnEnter (object data = null)
    {
        UIScreen screen = CreateScreen(id);
        //屏幕中心道具和边框
        mItemRoot = screen.GetUINode("itemroot");
        mItemRoot.gameObject.SetActive(false);
        mItemScale = mItemRoot.GetComponent<UITweenScale>();
        UINode node = screen.GetUINode("itempanel");
        UIEventListener.Get(node.gameObject).onClick = OnClickPanel;
        //打开宝箱特效
        node = screen.GetUINode("boxroot");
        mBoxRoot = node;
        UIEventListener.Get(node.gameObject).onAnimationEnd = OnAnimationEnd;

        PushScreen(screen);
        HideMenu();

        CommonItemDataLink link = CommonItemDataLink.Link(mItemRoot, DataStore_OpenChest, "assets[0]");
        link.ShowBg(false);
        // Starts the one-second window in which panel clicks are ignored.
        mStartTime = FC.Time.realtimeSinceStartup;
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
    }
    protected override void OnShow ()
    {
    }

    public override bool OnNetEvent (string id, JToken data)
    {
        if (id == "openChest")
        {
            GameState.GetDataStore(DataStore_OpenChest).SetValue(string.Empty, data);
            JArray jtoken = data.SelectToken("assets") as JArray;
            // If the reply has no assets array, the data is still stored and the reply is still
            // consumed, but the state is not pushed.
            if (jtoken != null)
            {
                mItemCount = jtoken.Count;
				mPlayCount = 1;
                PushState(StateName);
            }
            return true;
        }
        return false;
    }

    void OnClickPanel (GameObject go)
    {
        float t = FC.Time.realtimeSinceStartup;

        if (t - mStartTime < 1.0f)
            return;

        // Example with 3 assets: clicks show assets[1] and then assets[2], and the third click
        // makes mPlayCount 4, which is greater than 3 and pops the state.
        mPlayCount ++;
        if(mPlayCount > mItemCount)
        {
            PopState();
        }
        else
        {
            CommonItemDataLink.Link(mItemRoot, DataStore_OpenChest, "assets[" + (mPlayCount-1) + "]");
            // Resets the tween and sets the scale to zero, so that each new item grows in from
            // nothing.
            mItemScale.ResetToBeginning();
            mItemRoot.scaleSize = Vector2.zero;
            mItemScale.gameObject.SetActive(true);
            mItemScale.PlayForward();
            mStartTime = FC.Time.realtimeSinceStartup;
        }
    }

    void HideMenu()
    {
        DisableState("menu");
        DisableState("Background");
    }

    void OnAnimationEnd (string param)
    {
        mItemRoot.gameObject.SetActive(true);
    }

}

/*
 * Shows the level-up notification. The "levelUP" net event stores its payload in the "ds_levelup"
 * data store. After 0.5 seconds it queues a level-up command with QuestEventMgr, plus an
 * apply-points command when points remain. On enter, the "levelup" screen is pushed over a mask in
 * the Notification group, up to three reward slots are bound, and the point and card changes are
 * read. When the screen's "levelup1" animation ends, the rewards appear one by one through chained
 * tween-finished callbacks, followed by the talent panel and then the unlock panel. Clicking the
 * main node pops the state and reports the action finished. At levels 5 and 10 it also sends an
 * FTE message.
 */
using UnityEngine;
using System.Collections;
using FC.UI;
using FC.State;
using Newtonsoft.Json.Linq;
public class GameStateLevelup : FC.State.GameState
{
    public const string StateName = "levelup";
    private string DataStore_LevelUp = "ds_levelup";
    UINode mAnim;
    /// <summary>
    /// The reward slots. mItemCount picks their layout and the order in which they appear.
    /// </summary>
    UINode[] mItem = new UINode[3];
    UINode mUnlock;
    UINode mTianFu;
    UILabel mTianLabel;
    UILabel mUnLockLabel;
    /// <summary>
    /// Filled from "pointsChange" and "maxCardChange" in the stored payload.
    /// </summary>
    int mTianFuNum;
    int mUnLockUnm;
    int mItemCount = 0;
    public GameStateLevelup()
    {
    }

    ///////////////////////
    // IGameState
    ///////////////////////
    public override string id
    {
        get
        {
            return StateName;
        }
    }

    public override bool HidePrevious
    {
        get
        {
            return false;
        }
    }

    public override void Initialize()
    {
        CreateDataStoreJson(DataStore_LevelUp);
    }


    protected override void OnEnter( object data = null )
    {
        QuestEventMgr.ShowMask(true, UIGroup.Notification);
        UIScreen screen = CreateScreen(id);
        
        UIEventListener.Get(screen.gameObject).onAnimationEnd = this.OnAnimationEnd;

        mAnim = screen.GetUINode("lv_anim_light");

        mUnlock = screen.GetUINode("lv_unlock");

        mTianFu = screen.GetUINode("lv_tianfu");

        mItem[0] = screen.GetUINode("showitem1");
        mItem[1] = screen.GetUINode("showitem2");
        mItem[2] = screen.GetUINode("showitem3");
        // The empty path reads the whole payload that OnNetEvent stored.
        JToken value = GameState.GetDataStore(DataStore_LevelUp).GetValue("") as JToken;
        if(value != null)
        {
            JArray ja = value.SelectToken("rewards") as JArray;
            if(ja != null)
            {
                mItemCount = ja.Count;
                for (int i = 0; i < mItemCount; i++)
                {
                    // Slot i is bound to the path "rewards[i]". For example, the second slot reads
                    // "rewards[1]".
                    CommonItemDataLink.Link(mItem[i], DataStore_LevelUp, "rewards["+i+"]");
                }
            }
       
            mTianFuNum = value.Value<int>("pointsChange");
            mUnLockUnm = value.Value<int>("maxCardChange");
        }
        else
        {
            FC.Debug.LogError("GameStateLevelup Level Data is NULL !!!!");
        }

        UINode node = screen.GetUINode("lv_tianfu_text");
        mTianLabel = node as FC.UI.UILabel;

        node = screen.GetUINode("lv_unlock_num");
        mUnLockLabel = node as FC.UI.UILabel;

        node = screen.GetUINode("lv_level_text");
        UIGeneralNodeLink.Link(node, "playerinfo", "level");

        node = screen.GetUINode("lv_main");
        UIEventListener.Get(node.gameObject).onClick = this.OnClickBK;

        SoundHelper.PlaySFX("SFX/LevelUp");

        PushScreen(screen, UIGroup.Notification);
    }

    protected override void OnLeave()
    {
        QuestEventMgr.ShowMask(false, UIGroup.Notification);
        this.PopScreen(UIGroup.Notification);
    }

    protected override void OnPaused()
    {
    }

    protected override void OnContinued(string prevID)
    {

    }

    public override bool OnNetEvent(string id, JToken data)
    {
        if(id == "levelUP")
        {
            // At level 2, outside the offline FTE, the event is neither stored nor queued.
            if(PlayerInfoUtil.level == 2 && !GameStateFTE.IsOfflineFte)
            {
                return true;
            }

            GameState.GetDataStore(DataStore_LevelUp).SetValue("", data);
            // The payload is stored before the delayed queueing, so OnEnter can read it later.
            Coroutines.Run(this.WaitPush(0.5f, data) );
        }
        return false;
    }
    System.Collections.IEnumerator WaitPush(float sec, JToken data )
    {
        yield return new WaitForSeconds(sec);
        QuestEventMgr.Instance.PushLevelUpCommand(data);
        if(PlayerInfoUtil.points > 0)
        {
            QuestEventMgr.Instance.PushApplyPointCommand();
        }
        yield return 0;
    }
    private void OnClickBK( GameObject go )
    {
        PopState();
        QuestEventMgr.Instance.ActionFinished();
        // Reaching level 5 or 10 sends an FTE message to unlock another squad.
        if(PlayerInfoUtil.level == 5)
        {
            SendEvent("FTE_Event_Msg", "UnlockSecondSquad");
        }

        if(PlayerInfoUtil.level == 10)
        {
            SendEvent("FTE_Event_Msg", "UnlockThirdSquad");
        }
    }

    void OnAnimationEnd(string who)
    {
        if(who == "levelup1")
        {
            PlayItemAnimation();
        }
    }

    void PlayItemAnimation()
    {
        // One item is centred at x 493. Two items sit at 415 and 580, and three at 314, 493 and
        // 668, all at y 270. Only the first item is shown here. With any other count, nothing runs
        // and the talent panel never appears.
        switch(mItemCount)
        {
            case 1:
                mItem[0].gameObject.SetActive(true);
                mItem[0].position = new Vector2(493, 270);
                UITweenScale item0_1 = mItem[0].GetComponent<UITweenScale>();
                if(item0_1 != null)
                {
                    // If a slot has no UITweenScale, the chain stops at that slot.
                    item0_1.finishedFunction = Item3Finish;
                }
                break;
            case 2:
                mItem[0].gameObject.SetActive(true);
                UITweenScale item0_2 = mItem[0].GetComponent<UITweenScale>();
                if(item0_2 != null)
                {
                    item0_2.finishedFunction = Item1Finish;
                }
                mItem[0].position = new Vector2(415, 270);
                mItem[1].position = new Vector2(580, 270);
                break;
            case 3:
                mItem[0].gameObject.SetActive(true);
                UITweenScale item0_3 = mItem[0].GetComponent<UITweenScale>();
                if(item0_3 != null)
                {
                    item0_3.finishedFunction = Item1Finish;
                }
                mItem[0].position = new Vector2(314, 270);
                mItem[1].position = new Vector2(493, 270);
                mItem[2].position = new Vector2(668, 270);
                break;
        }
    }

    /// <summary>
    /// Chains the reveals. With two items the order is item 0, item 1, then Item3Finish. With three
    /// items it is item 0, item 1, item 2, then Item3Finish.
    /// </summary>
    void Item1Finish()
    {
        mItem[1].gameObject.SetActive(true);
        UITweenScale item1 = mItem[1].GetComponent<UITweenScale>();
        if(item1 != null)
        {
            if(mItemCount == 3)
            {
                item1.finishedFunction = Item2Finish;
            }
            else
            {
                item1.finishedFunction = Item3Finish;
            }
        }
    }

    void Item2Finish()
    {
        mItem[2].gameObject.SetActive(true);
        UITweenScale item2 = mItem[2].GetComponent<UITweenScale>();
        if(item2 != null)
        {
            item2.finishedFunction = Item3Finish;
        }
    }

    /// <summary>
    /// Shown after the last reward, with the points change as its label.
    /// </summary>
    void Item3Finish()
    {
        mTianFu.gameObject.SetActive(true);
        mTianLabel.text = mTianFuNum.ToString();
        UITweenPosition ani = mTianFu.GetComponent<UITweenPosition>();
        if(ani != null)
        {
            ani.finishedFunction = OnTianFuAniFinish;
        }
    }

    /// <summary>
    /// The unlock panel and its count appear only when maxCardChange is positive. Otherwise the
    /// finish handler runs at once and does nothing.
    /// </summary>
    void OnTianFuAniFinish()
    {
        if(mUnLockUnm > 0)
        {
            mUnlock.gameObject.SetActive(true);
            mUnLockLabel.text = mUnLockUnm.ToString();
            UITweenPosition ani = mUnlock.GetComponent<UITweenPosition>();
            if(ani != null)
            {
                ani.finishedFunction = OnUnLockAniFinish;
            }
        }
        else
        {
            OnUnLockAniFinish();
        }
    }

    void OnUnLockAniFinish()
    {
        if(mUnLockUnm > 0)
        {
            mUnlock.gameObject.SetActive(true);
        }
    }
}

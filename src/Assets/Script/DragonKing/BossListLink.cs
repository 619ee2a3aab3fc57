/*
 * BossListLink binds a list node to a data-store path and, for each row, attaches a BossItemLink
 * bound to the element path "path[index]". Each row fills its labels from the boss JSON token and
 * runs a countdown to the boss's dieTime. Clicks on the row and on its battle button go to the
 * shared BossListState parent. The parent must be set through SetParent before rows are linked,
 * because the index setter reads mParent.bossCount without a null check. When a row's countdown
 * ends, it blocks battling and asks the parent to resend the boss list message.
 */
using UnityEngine;
using FC.DS;
using FC.UI;
using Newtonsoft.Json.Linq;

public class BossItemLink : UIDataLink 
{
    public BossListState mParent;
    private int mIndex;
    private UILabel mBossName;
    private UITimer mBossTime;
    private UILabel mLevel;
    private UILabel mBattles;
    private int mBattleId;
    /// <summary>
    /// Cleared when the boss is already past dieTime or its timer has run out; OnBattleClick only
    /// forwards while this is true.
    /// </summary>
    private bool mCanBattle = true;

    public int index
    {
        set { 
            mIndex = value;
            // Assigning the index of the last row also selects it, so the newest row starts
            // selected; with bossCount 3, only index 2 triggers the click.
            if (value + 1 == mParent.bossCount)
                OnItemClick( gameObject );
        }
    }

    public override void OnDataChanged(object data)
    {
        JToken boss = data as JToken;
        if( boss != null )
        {
            string bossId = boss.Value<string>("bossId");
            mBossName.text = StringUtil.GetString("boss.name." + bossId, string.Empty);
            mBattleId = boss.Value<int>("battleId");
            mCanBattle = true;
            string downCount = boss.Value<string>("downCount");
            int dieTime = boss.Value<int>("dieTime");
            // A downCount of "-1" shows the undying text and starts no timer, so mCanBattle stays
            // true.
            if ( downCount == "-1")
            {
                mBossTime.text = StringUtil.GetString("boss.downcount.undying", string.Empty);
            }
            else
            {
                // For example, with dieTime 1000 and Now 1005, leftTime is -5, so battling is
                // blocked and the timer is set to 1.
                int leftTime = dieTime - FC.Time.Now;
                if( leftTime <= 0 )
                {
                    mCanBattle = false;
                }
                // The clamp keeps the timer at least 1, so an expired boss still reaches
                // OnTimerEnd and triggers a list refresh.
                leftTime = Mathf.Max( 1, leftTime );
                mBossTime.SetTimer( leftTime );
                mBossTime.timeEndEvent = new OnTimerEnd_( OnTimerEnd );
            }
            mLevel.text = boss.Value<string>("level");
            if( mBattles != null ) // in dragonking the boss list didn't assign the battles, is boss state, 
                mBattles.text = boss.Value<string>("battles");
        }
    }

    public static BossItemLink Link(UINode go, string dsID, string path)
    {
        BossItemLink dataLink = go.GetComponent<BossItemLink>();
        if(dataLink == null)
        {
            dataLink = go.gameObject.AddComponent<BossItemLink>();
        }

        UINode battleBtn = go.GetUINode("boss_battle");
        UIEventListener.Get(battleBtn.gameObject).onClick = dataLink.OnBattleClick;

        UIEventListener clickListener = UIEventListener.Get(go.gameObject);
        clickListener.onClick = dataLink.OnItemClick;

        dataLink.mLevel = go.GetUINode("boss_levelValue") as UILabel;
        dataLink.mBattles = go.GetUINode("boss_battle_val") as UILabel;
        UIDataLinkPicture.Link(go.GetUINode("boss_list_avtar"), dsID, path );
        
        dataLink.mBossName = go.GetUINode("boss_bossname") as UILabel;
        dataLink.mBossTime = go.GetUINode("boss_time") as UITimer;
        dataLink.dataStoreID = dsID;
        dataLink.dataPath = path;
        dataLink.Sync();
        return dataLink;
    }

    private void OnBattleClick( GameObject go )
    {
        if( mParent != null && mCanBattle )
        {
             mParent.OnBossBattle(mBattleId);
        }
    }

    private void OnItemClick(GameObject go)
    {
        if( mParent != null )
        {
            mParent.OnItemClick(mIndex);
        }
    }

    private void OnTimerEnd()
    {
        mCanBattle = false;
        if( mParent != null )
            mParent.SendBossListMsg();
    }
}


public class BossListLink : UIGeneralListLink
{
    private BossListState mParent;

    public void SetParent(BossListState parent)
    {
        mParent = parent;
    }

    public override void LinkListItem(UINode go, int index)
    {
        // The row path indexes into the list path, such as "bosses[2]" when dataPath is "bosses".
        BossItemLink dataLink = BossItemLink.Link(go, dataStoreID, dataPath + "[" + index + "]");
        dataLink.mParent = mParent;
        // mParent is assigned first because the index setter reads mParent.bossCount. Sync runs
        // again once the parent and index are set.
        dataLink.index = index;
        dataLink.Sync();
    }

    public static BossListLink Link(UINode go, string dsID, string path)
    {
        BossListLink dataLink = go.GetComponent<BossListLink>();
        if (dataLink == null)
        {
            dataLink = go.gameObject.AddComponent<BossListLink>();
        }
        dataLink.dataStoreID = dsID;
        dataLink.dataPath= path;
        dataLink.Sync();
        return dataLink;
    }
}

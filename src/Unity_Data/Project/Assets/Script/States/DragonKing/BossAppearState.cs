using Newtonsoft.Json.Linq;

using UnityEngine;
using FC.UI;
using FC.State;
using FC.DS;
using FC.Net;

public class BossAppearState : GameState
{
    public const string StateName = "bossappear";

    UILabel mBossName;
    UILabel mBossDes;
    UIGrid mRewardRoot;

    public override string id
    {
        get { return StateName; }
    }

    protected override void OnEnter(object data = null)
    {
        UIScreen sr = CreateScreen(id);

        UINode btn = sr.GetUINode("closeButton");
        UIEventListener.Get(btn.gameObject).onClick = OnCloseClick;

        btn = sr.GetUINode("battleButton");
        UIEventListener.Get(btn.gameObject).onClick = OnBattleClick;

        btn = sr.GetUINode("guildButon");
        UIEventListener.Get(btn.gameObject).onClick = OnGuildClick;

        mRewardRoot = sr.GetUINode("rewardRoot") as UIGrid;
        mBossDes = sr.GetUINode("bossDes") as UILabel;
        mBossName = sr.GetUINode("bossName") as UILabel;
        PushScreen(sr, UILayers.PopUp );
    }    

    protected override void OnLeave()
    {
    }

    protected override void OnPaused()
    {
    }

    protected override void OnContinued( string prevID )
    {
    }

    protected override void OnShow()
    {
    }

    public override bool OnNetEvent(string id, JToken data)
    {
        return false;
    }

    private void OnCloseClick( GameObject go )
    {
        PopScreen(UILayers.PopUp);
    }

    private void OnBattleClick( GameObject go )
    {
    }

    private void OnGuildClick( GameObject go)
    {
    }
}

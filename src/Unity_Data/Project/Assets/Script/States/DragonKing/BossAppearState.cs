/*
 * Shows the boss-appear pop-up. OnEnter builds the screen named by this state's id and wires the
 * close, battle and guild buttons. It also caches the boss name, description and reward grid
 * nodes, then pushes the screen on the PopUp layer. The close button pops that same layer.
 * OnNetEvent returns false for every event, so this state reports that it handles none.
 */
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
        // The screen is looked up by the "bossappear" name that id returns.
        UIScreen screen = CreateScreen(id);

        UINode btn = screen.GetUINode("closeButton");
        UIEventListener.Get(btn.gameObject).onClick = OnCloseClick;

        btn = screen.GetUINode("battleButton");
        UIEventListener.Get(btn.gameObject).onClick = OnBattleClick;

        btn = screen.GetUINode("guildButon");
        UIEventListener.Get(btn.gameObject).onClick = OnGuildClick;

        mRewardRoot = screen.GetUINode("rewardRoot") as UIGrid;
        mBossDes = screen.GetUINode("bossDes") as UILabel;
        mBossName = screen.GetUINode("bossName") as UILabel;
        // The handlers are attached before the push, so the buttons respond as soon as the pop-up
        // appears.
        PushScreen(screen, UILayers.PopUp );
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

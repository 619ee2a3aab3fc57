/*
 * Plays the summon reveal. OnEnter stores the gacha response in the result store, pushes a screen
 * that catches taps, and loads the "summon" scene. When the scene starts, a coroutine reveals each
 * asset in turn with an effect animation and a figure. It then moves to the result list for
 * several assets, or to the card profile for one. A tap during the effect sets the time scale to
 * 10; the coroutine sets it back to 1 after each figure, and OnLeave does so too.
 */
using FC;
using FC.State;
using FC.UI;
using FC.DS;
using FC.Net;
using FC.Scene;
using System.Collections;
using Newtonsoft.Json.Linq;
using UnityEngine;
public class GameStateSummonAnimation : GameState
{
private JObject data_;    public const string StateName = "summonAnimation";    public override string id
    {
        get
        {
            return GameStateSummonAnimation.StateName;
        }
    }

    public override void Initialize()
    {

    }
    //堆栈页面开始加载
    private bool isEffect = false;
    private SceneController m_sc;
    protected override void OnEnter(object data)
    {
        isEffect = false;
        UIScreen screen = CreateScreen("SummonAni");
        UINode node_click = screen.GetUINode("Click");
        UIEventListener.Get(node_click.gameObject).onClick = this.OnClick;
        // The figure bindings read the result store rather than data_, so the response has to be
        // written there before the scene starts for "assets[i].extra" to resolve.
        data_ = data as JObject;
        // 存储抽卡结果信息
        GetDataStore( GameStateSummonResult.DataStore_GachaResult ).SetValue( "", data );

        PushScreen(screen);
        Coroutines.Run ( LoadScene ( "summon", this.OnSceneStart ) );
    }


    protected override void OnShow()
    {
        SetMenuAndBackground();
    }

    private void SetMenuAndBackground()
    {
        DisableState("Background");
        DisableState("menu");
     
    }
    //当堆栈中的page走出返回时执行
    protected override void OnLeave()
    {
        UnityEngine.Time.timeScale = 1;
        PopScreen();
		UnloadScene( "summon" );
    }

    private void OnSceneStart(SceneController sc)
    {
        m_sc = sc;
        isEffect = true;
        Coroutines.Run( PlayerGachaAnim( sc ) );
    }

    private IEnumerator PlayerGachaAnim(SceneController sc)
    {
        // Waits one frame first. A null response, or a missing or empty assets array, ends the
        // coroutine with no state change.
        yield return null;
        if (null == data_)
            yield break;

        JArray figureList = data_.SelectToken( "assets" ) as JArray;
        if (null == figureList || figureList.Count <= 0)
            yield break;

        GameObject mountPoint = sc.GetMountPoint( "FigureAnim");
        BattleFigure figure = null;
        // For each asset the coroutine plays the first half of Gacha_FX, links a figure to
        // assets[i].extra, plays the rest and holds 0.5 s. Every figure except the last is hidden
        // afterward, so the final one stays on screen.
        for ( int i=0;i<figureList.Count;i++ )
        {
            SoundHelper.PlaySFX("SFX/Summon/Reveal");
            yield return Coroutines.Run(sc.PlayAnimation("Gacha_FX", 0f, null, 0.5f));
            if (null != figure)
            {
                figure.gameObject.SetActive(true);
            }
            figure = BattleFigure.Link(
                mountPoint,
                GameStateSummonResult.DataStore_GachaResult,
                "assets[" + i + "].extra",
                sc.camera,
                1.78f,
                1);

            yield return Coroutines.Run(sc.PlayAnimation("Gacha_FX",0.5f));
            // Resetting here means a tap speeds up only the reveal in progress.
            UnityEngine.Time.timeScale = 1;
            yield return new WaitForSeconds(0.5f);
            if (
                null != figure &&
                i != figureList.Count - 1)
            {
                figure.gameObject.SetActive(false);
            }
        }

        yield return new WaitForSeconds(0.1f);

        UnityEngine.Time.timeScale = 1;
        isEffect = false;
        // With three assets, the coroutine goes to the result state with the full response. With
        // one asset, it opens that card's profile directly, with extra parsed as a DeckItemVO.
        if (figureList.Count > 1)
        {
            GotoState( GameStateSummonResult.StateName, data_ );
        }
        else
        {
            GameStateCardProfile.ShowCardProfile_Goto(new CardProfileData()
            {
                item = JSON.ParseObject<DeckItemVO>(figureList[0]["extra"].ToString()),
                isAnimationEnable = true
            });
        }
    }

    /// <summary>
    /// Taps count only while isEffect is true; it is set when the scene starts and cleared after
    /// the last reveal.
    /// </summary>
    private void OnClick(GameObject obj)
    {
        if (isEffect)
        {
            UnityEngine.Time.timeScale = 10;

        }
    }


}

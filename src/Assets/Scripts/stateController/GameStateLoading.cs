/*
 * Shows a loading screen whose bar and percent text ease toward a static progress value and closes
 * itself once the shown percent reaches 100. Callers write progress, which is clamped to 0..1.
 * Each OnUpdate moves progressAnim_ toward it with SmoothDamp and redraws the screen while it is
 * shown. Changes to isLoadingShow are broadcast as "OnLoading". Leaving resets progress_ but not
 * progressAnim_.
 */
using UnityEngine;
using FC.State;
using FC.UI;
public class GameStateLoading : FC.State.GameState 
{
    public const string StateName = "loading";
    private static bool _isLoadingShow = false;
    /// <summary>
    /// 加载进度
    /// </summary>
    public static float progress_ = 0.0f;
    /// <summary>
    /// 动画使用进度
    /// </summary>
    public static float progressAnim_ = 0.0f;
    private FC.UI.UIScreen uiLoading = null;

    /// <summary>
    /// 用于进度条过渡的速度值
    /// </summary>
    private float speed_;

    public static float smooth_ = 1f;

	public GameStateLoading()
	{
	}

    /// <summary>
    /// 判断加载界面是否显示
    /// </summary>
    public static bool isLoadingShow
    {
        get
        {
            return _isLoadingShow;
        }
        protected set
        {
            // Emits only on a real change, so setting the same value twice sends one event.
            if(_isLoadingShow != value)
            {
                _isLoadingShow = value;
				FC.Facade.Instance.emitter.Emit<bool>("OnLoading", value);
            }
        }
    }

    public static float progress
    {
        get
        {
            return progress_;
        }
        set
        {
            // For example, 1.3 is stored as 1 and -0.2 as 0.
            progress_ = Mathf.Clamp01(value);
        }
    }

    public static float smooth
    {
        get
        {
            return smooth_;
        }
        set
        {
            smooth_ = value;
        }
    }

    /// <summary>
    /// Clears the animated value too, which OnLeave does not.
    /// </summary>
    public static void Reset()
    {
        progress_ = 0;
        progressAnim_ = 0;
    }

	///////////////////////
	// IGameState
	///////////////////////
	public override string id 
	{
		get {
			return StateName;
		}
	}

    public override bool IsStatic
    {
        get
        {
            return true;
        }
    }

	public override void Initialize()
	{
	}

    public override bool OnNetEvent(string id, Newtonsoft.Json.Linq.JToken data)
    {
        return false;
    }

    ///////////////////////
    // LC
    ///////////////////////
    protected override void OnEnter(object data)
    {
        isLoadingShow = true;
        uiLoading = CreateScreen(StateName);
        PushScreen( uiLoading, UIGroup.Loading );
       
        UINode bg =  uiLoading.GetUINode("ID_BG");
        bg.SetData("Loading/common_bg_loading");
        UINode languageNode =  uiLoading.GetUINode("language_id");
        languageNode.SetData(AppMgr.GetAppLang());

        var ad = bg.gameObject.AddComponent<UITextureAdapter>();
        ad.widget = bg as UIWidget;
        ad.Applay();

        // Draws the bar at once on entry instead of waiting for the first update.
        UpdateProgress();
    }

    protected override void OnLeave()
    {
        UINode bg = uiLoading.GetUINode("ID_BG");
        if (bg != null){
            FC.Debug.Log("======Loading size:{0}*{1}"
                , bg.size.x
                , bg.size.y
            );
        }       

        uiLoading = null;
        ClearScreensCreated();
        progress_ = 0;
        
    }

    public override void OnUpdate()
    {
        // speed_ carries the damping velocity between frames; smoothing runs even while the screen
        // is hidden.
        progressAnim_ = Mathf.SmoothDamp( progressAnim_, progress_, ref speed_, 0.5f );
        // SmoothDamp can overshoot its target slightly, so the result is clamped to 0..1.
        progressAnim_ = Mathf.Clamp01(progressAnim_);

        if( !isShow || uiLoading == null)
        {
            return;
        }
        UpdateProgress();
    }

    protected void UpdateProgress()
    {
        UINode uiProgress =  uiLoading.GetUINode("ID_Progress");
        UINode uiProgressText =  uiLoading.GetUINode("ID_ProgressText");
        // For example, a progressAnim_ of 0.996 rounds to 100, which ends loading.
        int percent = Mathf.RoundToInt(progressAnim_ * 100);
        uiProgress.SetData(progressAnim_);
        uiProgressText.SetData(percent.ToString() + "%");  
        
        // OnEnter also calls this, so a progressAnim_ still near 1 from an earlier load closes the
        // screen at once unless Reset was called.
        if(percent >= 100)
        {
            GameState.DisableState(StateName);
            isLoadingShow = false;
        }
    }
}

/*
 * Downloads missing OTA bundles before moving on to another state. The static GotoState and
 * PushState record the target state, its parameter and the bundle list in the shared data_, then
 * activate this state. OnEnter keeps only the bundles that the "default" CoreOTA lacks and starts
 * a coroutine that downloads them one at a time behind a loading screen. Each update eases the
 * shown bar toward the real progress. Once the downloads are done, the state goes to or pushes the
 * target state, then disables itself.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using FC.DownLoad;
using FC.State;
using FC.UI;
using FC;

public class DownloadData
{
    public object nextParam = null;
    /// <summary>
    /// Selects whether the download state finishes with GotoState (true) or PushState (false).
    /// </summary>
    public bool   isGoto = true;
    public string nextState = string.Empty;
    public List<string> otaList = new List<string>();
}

public class GameStateDownload : FC.State.GameState 
{
	public const string StateName = "Download";

	public GameStateDownload()
	{
	}

    /// <summary>
    /// Static, so only one transition can be pending. A second call before the download finishes
    /// overwrites the first.
    /// </summary>
    static DownloadData data_ = new DownloadData();

    /// <summary>
    /// 加载进度
    /// </summary>
   public static float progress_ = 0.0f;

    /// <summary>
    /// 动画使用进度
    /// </summary>
    public static float progressAnim_ = 0.0f;

    public static float smooth_ = 1f;
    FC.UI.UIScreen uiLoading = null;
    float speed_;

    public static float progress
    {
        get
        {
            return progress_;
        }
        set
        {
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

    public static void Reset()
    {
        progress_ = 0;
        progressAnim_ = 0;
    }

    List<string> needDownload = new List<string>();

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

    ///////////////////////
    // API CALLS
    ///////////////////////
    public static void GotoState(string id, object data, List<string> otaList)
    {
        data_.isGoto = true;
        data_.nextState = id;
        data_.nextParam = data;
        data_.otaList   = otaList;
        GameState.ActiveState(StateName);
    }

    public static void PushState(string id, object data, List<string> otaList)
    {
        data_.isGoto = false;
        data_.nextState = id;
        data_.nextParam = data;
        data_.otaList   = otaList;
        GameState.ActiveState(StateName);
    }

    ///////////////////////
    // LC
    ///////////////////////
    protected override void OnEnter(object data)
    {
        needDownload.Clear();
        if(data_ != null && data_.otaList != null)
        {
            foreach(var ota in data_.otaList)
            {
                // Bundles that already exist are skipped. If none are missing, no loading screen
                // is shown.
                bool isExist = CoreOTA.GetInstance("default").ExistBundle(ota, string.Empty);
                if(!isExist)
                {
                    needDownload.Add(ota);
                }
            }
        }

        Coroutines.Run(StartDownload());
    }

    protected override void OnLeave()
    {
        uiLoading = null;
        ClearScreensCreated();
        progress_ = 0;
    }

    public IEnumerator StartDownload()
    {
        int total = needDownload.Count;
        int current = 0;

        if(total > 0)
        {
            uiLoading = this.CreateScreen("OTALoading");
            PushScreen( uiLoading, UIGroup.Loading ); 
            
            UINode bg =  uiLoading.GetUINode("ID_BG");
            bg.SetData("Loading/common_bg_loading");
            UINode languageNode =  uiLoading.GetUINode("language_id");
            languageNode.SetData(AppMgr.GetAppLang());

            var ad = bg.gameObject.AddComponent<UITextureAdapter>();
            ad.widget = bg as UIWidget;
            ad.Applay();
            
            // Zeroes both progress values before the first draw, so the bar starts empty.
            Reset();

            UpdateProgress();

            SetText(string.Empty);
            yield return null;

            foreach(string fName in needDownload)
            {            
                // The text shows the number finished before each download. With 3 bundles it reads
                // "0 / 3", "1 / 3", "2 / 3", and progress becomes 1/3, 2/3 and then 1 after each
                // download.
                SetText(string.Format("{0} / {1}", current, total) );
                // Waits until this bundle's download coroutine ends. Its result is not inspected
                // here.
                yield return Coroutines.Run(CoreOTA.GetInstance("default").DownLoadOTA(fName, string.Empty));
                
                current++;
                progress = current * 1f / total;
            }        
        }

        if(data_ != null)
        {
            if(data_.isGoto)
            {
                // These two-argument calls resolve to the base GameState transitions, not to the
                // static three-argument entry points in this class.
                GotoState(data_.nextState, data_.nextParam);
            }
            else
            {
                PushState( data_.nextState, data_.nextParam );
            }
        }
        GameState.DisableState(StateName);
    }

    public override void OnUpdate()
    {
        if( !isShow || uiLoading == null)
        {
            return;
        }

        // SmoothDamp moves toward progress_ over about 0.5 seconds. speed_ carries the current
        // velocity between frames.
        progressAnim_ = Mathf.SmoothDamp( progressAnim_, progress_, ref speed_, 0.5f );
        progressAnim_ = Mathf.Clamp01(progressAnim_);

        UpdateProgress();
    }

    protected void UpdateProgress()
    {
        UINode progressNode =  uiLoading.GetUINode("ID_Progress");
        progressNode.SetData( progressAnim_ );
    }

    private void SetText( string str )
    {
        UINode descNode =  uiLoading.GetUINode("ID_ProgressText");
        descNode.SetData( str );
    }
}

/*
 * Runs the mini-game screen. A static facade finds the state instance registered under StateName,
 * so other code can read and set its game data. A getMiniGame reply stores the parsed data and
 * queues its art for download, and entering builds the screen, the cost display and the chest
 * options. The chest option link in m_DataLink is created in OnEnter and used later by
 * playMiniGame replies and ResetOpt, so both need the screen to have been entered. Screens are
 * pushed as mask then main, and OnLeave pops twice to remove both.
 */
using FC;
using FC.DS;
using FC.Net;
using FC.State;
using FC.UI;
using FC.DownLoad;
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class GameStateMiniGame : GameState
{
    #region constant
    public const string StateName = "miniGame";
    #endregion

    /// <summary>
    /// Key of the data store that holds the current MiniGameVO; the cost callback and the banner
    /// link bind to it by this name.
    /// </summary>
    public const string MiniGameDataStore = "MiniGameDataStore";
    /// <summary>
    /// Prefix of every art path built here: miniGameID 5 and type 2 give
    /// ArtOTA/MiniGame/miniGameToken_5_2.
    /// </summary>
    public const string MiniGameOTAPath = "ArtOTA/MiniGame/";

    public override string id
    {
        get { return StateName; }
    }
   
    /// <summary>
    /// Kept equal to the mini-game ID as text by the miniGameID setter and appended to string keys,
    /// so ID 5 turns mg.harvestMain.desc into mg.harvestMain.desc5.
    /// </summary>
    string m_suffix = string.Empty;
    int m_nMiniGameID;

    DataStoreClass<MiniGameVO> m_miniGameDS;

    MiniGameVO m_miniGameVO;
    MiniGameOptionDataLink m_DataLink;
    /// <summary>
    /// Set by the cost callback in OnEnter: true only when the player holds too few tokens and also
    /// has fewer gems than the gem price.
    /// </summary>
    bool m_openGems = false;
    UINode m_aniTokenNode;
    UINode m_miniGameToken;
    UINode m_seedNum;
    UITweenScale m_TweenScaleSeedNum ;
	
	bool m_bShowBG = false;
		
    /// <summary>
    /// Start position of the flying token node, saved in OnEnter so each animation can restart from
    /// the same place.
    /// </summary>
    Vector2 m_vAniNodePos;
    Vector2 m_vAniNodeUnifiedPos;
    /// <summary>
    /// Each static member below looks up the state registered under StateName and reads or writes
    /// its fields, so they all share that one instance's data.
    /// </summary>
    public static bool IsOpenGems
    {
        get
        {
            GameStateMiniGame state = Facade.Instance.stateManager.GetState(GameStateMiniGame.StateName) as GameStateMiniGame;
            return state.m_openGems;
        }
    }

    public static void OpenMiniGame()
    {
        GameStateMiniGame state = Facade.Instance.stateManager.GetState(GameStateMiniGame.StateName) as GameStateMiniGame;
        state.ReqMiniGameData();
    }

    public static MiniGameVO miniGameVO {
        get {
            GameStateMiniGame state = Facade.Instance.stateManager.GetState(GameStateMiniGame.StateName) as GameStateMiniGame;
            return state.m_miniGameVO;
        }
        set {
            GameStateMiniGame state = Facade.Instance.stateManager.GetState(GameStateMiniGame.StateName) as GameStateMiniGame;
            state.m_miniGameVO = value;
            MiniGameVO vo = state.m_miniGameVO;
            // Moves the chosen slot's reward to the front by swapping (position is 1-based).
            // Position 3 gives n = 2, so reward[2] and reward[0] trade places, while position 1 or
            // an index past the array leaves the order unchanged. Each assignment swaps the newly
            // parsed object once, so afterwards reward[position - 1] holds the entry that was
            // first.
            int n = vo.position - 1;
            
            if (vo != null && vo.reward != null && n>0 && n< vo.reward.Length) {
                JObject tmpj = vo.reward[n];
                vo.reward[n] = vo.reward[0];
                vo.reward[0] = tmpj;
            }
        }
    }
    public static int miniGameType
    {
        get
        {
            GameStateMiniGame state = Facade.Instance.stateManager.GetState(GameStateMiniGame.StateName) as GameStateMiniGame;
            // Returns 0 while no data has arrived.
            return (state.m_miniGameVO == null) ? 0 : state.m_miniGameVO.type;
        }
    }
    public static int miniGameID {
        get
        {
            GameStateMiniGame state = Facade.Instance.stateManager.GetState(GameStateMiniGame.StateName) as GameStateMiniGame;
            return state.m_nMiniGameID;
        }
        set {
            GameStateMiniGame state = Facade.Instance.stateManager.GetState(GameStateMiniGame.StateName) as GameStateMiniGame;
            state.m_nMiniGameID = value;
            state.m_suffix = value.ToString();
        }
    }

    public static string minisuffix {
        get {
            GameStateMiniGame state = Facade.Instance.stateManager.GetState(GameStateMiniGame.StateName) as GameStateMiniGame;
            return state.m_suffix;
        }
    }

    public static void ResetOpt() {
        GameStateMiniGame state = Facade.Instance.stateManager.GetState(GameStateMiniGame.StateName) as GameStateMiniGame;
        state.m_DataLink.Reset();
    }

    public override void Initialize()
    {
        // Creates the store named MiniGameDataStore, typed for MiniGameVO, which both reply
        // handlers and the confirm state write to.
        this.m_miniGameDS = CreateDataStoreClass<MiniGameVO>(GameStateMiniGame.MiniGameDataStore);
    }

    public override bool HidePrevious
    {
        get { return false; }
    }

    protected override void OnContinued(string prevID)
    {
        // Re-applies the menu and background setup when control comes back to this state from one
        // pushed above it.
        SetMenu();
    }

    public override bool OnNetEvent(string id, JToken data)
    {
        switch (id)
        {
        case "getMiniGame":
            {
                // Assigning through the property also moves the chosen reward to the front of the
                // reward array.
                miniGameVO = JSON.ParseObject<MiniGameVO>(data.ToString());
                // Puts the VO under the store key so that links bound to it, such as the cost
                // callback and the banner, read the new values.
                GameState.GetDataStore(MiniGameDataStore).SetValue(string.Empty, m_miniGameVO);
                List<string> lst = new List<string>();

                // Collects the art this game needs: background, the token for this ID and type,
                // the chest box and, when the reply has banner.imgID, a portrait ad image.
                string path = MiniGameOTAPath + "miniGameBG_" + miniGameID;
                
                lst.Add(path);

                path = MiniGameOTAPath + "miniGameToken_" + miniGameID + "_" + miniGameType;
                lst.Add(path);

                path = MiniGameOTAPath + "miniGameBox_" + miniGameID;
                lst.Add(path);
                JToken token = data.SelectToken("banner");
                if (token != null)
                {
                    if (token.SelectToken("imgID") != null)
                    {
                        int imgid = token.Value<int>("imgID");
                        path = "ArtOTA/PortraitAD/" + imgid;
                        lst.Add(path);
                    }
                }
                
                // Hands the path list to the download state together with this state's name
                // instead of building the screen here.
                GameStateDownload.PushState(StateName,null,lst);
                return true;
            }
        case "playMiniGame":
            {
                miniGameVO = JSON.ParseObject<MiniGameVO>(data.ToString());
                DataStoreClass<MiniGameVO> dcDS = GameState.GetDataStore(MiniGameDataStore) as DataStoreClass<MiniGameVO>;
                dcDS.SetValue(string.Empty, m_miniGameVO);
                // Opens the chest at the reply's position - 1; m_DataLink exists only after
                // OnEnter has run.
                m_DataLink.OnSelecScuess(m_miniGameVO);
                return true;
            }
        }
        // Event IDs not handled here return false.
        return false;
    }

    protected override void OnEnter(object data)
    {
        UIScreen screen = CreateScreen(StateName);
        UINode rootNode = screen.GetUINode("miniGameBK");

		// Uses the same paths that the getMiniGame handler queued for download.
		LoadImage(MiniGameOTAPath + "miniGameBG_" + m_nMiniGameID, rootNode);

        m_miniGameToken = screen.GetUINode("miniGameToken");
        LoadImage(MiniGameOTAPath + "miniGameToken_" + m_nMiniGameID + "_" + miniGameType, m_miniGameToken);
        /*兑换卡*/
        UINode Node_CostToken = screen.GetUINode("miniGameCostToken");
        // The cost token icon shows the same token image as the main token node.
        LoadImage(MiniGameOTAPath + "miniGameToken_" + m_nMiniGameID + "_" + miniGameType, Node_CostToken);
        /*关闭按钮*/
        UINode m_closeBtn = screen.GetUINode("Close_Btn");
        UIEventListener.Get(m_closeBtn.gameObject).onClick = this.OnClose;

        UINode m_tipNode = screen.GetUINode("tipNode");
        m_tipNode.SetData(StringUtil.GetString("mg.harvestMain.desc" + m_suffix));

        UIReference gachaAD = screen.GetUINode("gachaAD") as UIReference;
        // Binds the ad portrait to the banner field of the stored VO.
        UIDataLinkPortraitAD.Link(gachaAD.refObject,MiniGameDataStore,"banner");

        UINode m_costInfo = screen.GetUINode("cose_Info");
        //兑换券使用数量 用"ID_Cost"设置它的Data
        m_seedNum = screen.GetUINode("ID_Cost");
        m_TweenScaleSeedNum = m_seedNum.GetComponent<UITweenScale>();
        UINode m_costNum = screen.GetUINode("cose_num");
        UINode m_iconNode = screen.GetUINode("ID_ResIcon");
        // Registers a callback on the mini-game store, inventory and player info that recomputes
        // the cost line. With enough tokens it shows the token cost and the token icon; otherwise
        // it shows the gem price with the gem icon, in red when gems fall short. Example: token
        // cost 1, 0 held, price 50 gems, 30 held, so it shows 50 in red and m_openGems becomes
        // true.
        UIGeneralCallbackForDSs.Link(m_costInfo, () => {
            if (m_miniGameVO == null)
                return;
            int nHaveCount = PropertyUtil.GetItemCount( (int)PropertyUtil.ItemSubType.MINIGAMEITEM );
            string szinfoKey = (nHaveCount >= m_miniGameVO.token) ? "mg.harvestMain.freeplay" : "mg.harvestMain.oneplay";
            m_costInfo.SetData(StringUtil.GetString(szinfoKey));
            int ncost = m_miniGameVO.gems;
            int nHaveGem = PlayerInfoUtil.gems;
            if (nHaveCount >= m_miniGameVO.token)
            {
                m_costNum.SetData(m_miniGameVO.token.ToString());
                m_openGems = false;
            }    
            else
            {
                m_costNum.SetData(ncost.ToString());
                m_openGems = (nHaveGem < ncost);
            }
            UIHelper.SetLabelColor(m_costNum, (m_openGems) ? "red" : "general");
            if (nHaveCount >= m_miniGameVO.token)
            {
                m_iconNode.gameObject.SetActive(false);
                Node_CostToken.gameObject.SetActive(true);
            }
            else
            {
                m_iconNode.gameObject.SetActive(true);
                Node_CostToken.gameObject.SetActive(false);
                UIReference iconRef = m_iconNode as UIReference;
                iconRef.refObject.SetData(PropertyUtil.GetPurchaseIcon(PropertyUtil.TypeRes, PLAYER_SUBTYPE.ST_GEMS));
            }
            // The held token count goes to the ID_Cost node, whose scale tween TokenAni replays.
            m_seedNum.SetData(nHaveCount);
        }, new string[] { MiniGameDataStore, "inventory", "playerinfo" });

        UINode m_optionNode = screen.GetUINode("ID_Option");
        // Kept so that playMiniGame replies and ResetOpt can reach the chest options.
        m_DataLink = MiniGameOptionDataLink.Link(m_optionNode);        

        m_aniTokenNode = screen.GetUINode("aniToken");
        // Saves the node's start position before hiding it; ResetAniNode restores it before each
        // flight.
        m_vAniNodePos = m_aniTokenNode.position;
        m_vAniNodeUnifiedPos = m_aniTokenNode.unifiedPosition;
        m_aniTokenNode.gameObject.SetActive(false);
        LoadImage(MiniGameOTAPath+"miniGameToken_" + m_nMiniGameID + "_" + miniGameType, m_aniTokenNode);

        SetMenu();

        // The mask goes on first and the main screen on top of it, matching the two pops in
        // OnLeave.
        UIScreen screen_mask = CreateScreen("ScreenMask");
        PushScreen(screen_mask);
        PushScreen(screen);
    }

    /// <summary>
    /// Static entry point used by the confirm state's OK button.
    /// </summary>
    public static void PlayTokenAni() {
        GameStateMiniGame state = Facade.Instance.stateManager.GetState(GameStateMiniGame.StateName) as GameStateMiniGame;
        state.TokenAni();
    }

    /// <summary>
    /// Shows the flying token at full scale at its saved start position.
    /// </summary>
    void ResetAniNode()
    {
        if (null == m_aniTokenNode)
            return;
        m_aniTokenNode.gameObject.SetActive(true);
        m_aniTokenNode.scaleSize = Vector2.one;
        m_aniTokenNode.position = m_vAniNodePos;
        m_aniTokenNode.unifiedPosition = m_vAniNodeUnifiedPos;
    }
    public void TokenAni()
    {
        if (null == m_aniTokenNode || null == m_miniGameToken)
            return;
        ResetAniNode();

        // Flies the token node to the main token's position in 0.3 seconds and scales it by the
        // width ratio, so widths of 60 and 120 give a scale of 0.5.
        UITweenPosition tweenPos = UITweenPosition.Begin(m_aniTokenNode.gameObject, 0.3f,
            new Vector4(m_miniGameToken.position.x, m_miniGameToken.position.y, m_miniGameToken.unifiedPosition.x, m_miniGameToken.unifiedPosition.y));
        float scale = m_miniGameToken.size.x / m_aniTokenNode.size.x;
        UITweenScale tweenScale = UITweenScale.Begin(m_aniTokenNode.gameObject, 0.3f, new Vector2(scale, scale));
        // When the scaling finishes, hides the flying token and restarts the held-count pulse from
        // its first frame.
        tweenScale.finishedFunction = () =>
        {
            m_aniTokenNode.gameObject.SetActive(false);
            
            if (m_TweenScaleSeedNum != null)
            {
                m_TweenScaleSeedNum.ResetToBeginning();
                m_TweenScaleSeedNum.PlayForward();
            }
        };
    }

    void SetMenu()
    {
        GameState chrome = GetState("chrome");
        // Only when the chrome state exists but is hidden does this turn off the menu and chat
        // states and show the common background.
        if (chrome != null && !chrome.isShow)
        {
            DisableState("menu");
            DisableState("ChatDialoge");
            ActiveState("Background", "Art/Common/background/common_bg");
        }
    }

    protected override void OnLeave()
    {
        PopScreen();
        PopScreen();
    }

    void OnClose(GameObject obj)
    {
        GameState chrome = GetState("chrome");
        // Mirrors SetMenu: with a hidden chrome state it moves to chrome instead of popping back.
        if (chrome != null && !chrome.isShow)
        {
            GotoState("chrome", null, true);
        }
        else
        {
            PopState();
        }
    }

    void ReqMiniGameData() {
        // An ID of 0 sends no request.
        if (m_nMiniGameID == 0)
            return;
        Request req = GetRequest("getMiniGame");
        req.AddData("gameId", m_nMiniGameID);
        SendRequest(req, null);
    }

    public void PlayMiniGame(int nSelect)
    {
        Request req = GetRequest("playMiniGame");
        req.AddData("gameId", m_nMiniGameID);
        // nSelect is sent as the position; the reply's position then picks which chest
        // OnSelecScuess opens.
        req.AddData("position", nSelect);
        SendRequest(req, null);
    }
   
    public static void LoadImage(string path, UINode node) {
        // Starts SetImage as a coroutine, so the caller returns before the image is loaded.
        Coroutines.Run(SetImage(path, node));
    }

    public static void LoadPerfab(string path, UINode node, System.Action ac) {
        Coroutines.Run(SetPerfab(path, node, ac));
    }

    public static IEnumerator SetPerfab(string path, UINode node, System.Action ac) {
        if (null == node)
            yield break;
        Node<GameObject> n = new Node<GameObject>();
        // Loads through the default OTA instance into holder n and waits for it. A null node or a
        // null result ends the coroutine with no object and no callback.
        yield return Coroutines.Run(CoreOTA.GetInstance("default").Load<GameObject>(path, string.Empty, n));
        GameObject boxPrefab = n.data;
        if (null == boxPrefab)
            yield break;
        GameObject obj = UnityEngine.Object.Instantiate(boxPrefab);
        
        // Parents the new object under the node and centers it: zero offset at unified position
        // (0.5, 0.5).
        obj.transform.parent = (node).gameObject.transform;
        UINode tempNode = obj.GetComponent<UINode>();
        tempNode.position = Vector2.zero;
        tempNode.unifiedPosition = new Vector2(0.5f, 0.5f);
        tempNode.parent = node;
        // The callback runs only after the object is placed.
        if (ac!=null) {
            ac();
        }
    }
}

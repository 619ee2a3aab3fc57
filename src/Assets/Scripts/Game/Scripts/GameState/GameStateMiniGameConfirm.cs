/*
 * Shows the result of a mini-game round and is entered with a bool: true lists the won reward,
 * false shows how many tokens remain before the next free play. The keep and discard buttons send
 * keepReward and dismissReward requests. Their replies store the new MiniGameVO through
 * GameStateMiniGame's static setter and, while this screen is shown, reset the chest options.
 * Keeping closes this state and opens a notice dialog, discarding switches to the token info view,
 * and OK plays the token flight on the main screen before closing.
 */
using FC;
using FC.Net;
using FC.State;
using FC.UI;
using Newtonsoft.Json.Linq;

public class GameStateMiniGameConfirm : GameState
{
    #region constant
    public const string StateName = "miniGameConfirm";
    #endregion

    public override string id
    {
        get { return StateName; }
    }

    UINode m_rewardNode;
    UINode m_infoNode;
    UINode m_titleNode;
    UINode m_InfoTipNode;
    UIReference m_rewardRef;
    UINode m_Desp;
    UINode m_tokenNode;
    UIGeneralCallbackForDSs m_infoLink;
    public override void Initialize()
    {

    }

    public override bool HidePrevious
    {
        get { return false; }
    }

    public override bool OnNetEvent(string id, JToken data)
    {
        switch (id)
        {
            case "dismissReward"://"04004"报告放弃当前奖励:
                {

                    // The setter moves the chosen reward to slot 0 before the store is updated.
                    GameStateMiniGame.miniGameVO = JSON.ParseObject<MiniGameVO>(data.ToString());
                    GameState.GetDataStore(GameStateMiniGame.MiniGameDataStore).SetValue(string.Empty, GameStateMiniGame.miniGameVO);

                    // Screen changes happen only while this state is shown; the data is stored
                    // either way.
                    if (isShow)
                    {
                        GameStateMiniGame.ResetOpt();
                        ShowAward(false);
                    }
                    return true;
                }
            case "keepReward":
                {
                    GameStateMiniGame.miniGameVO = JSON.ParseObject<MiniGameVO>(data.ToString());
                    GameState.GetDataStore(GameStateMiniGame.MiniGameDataStore).SetValue(string.Empty, GameStateMiniGame.miniGameVO);

                    if (isShow)
                    {
                        // Leaves this state, resets the chests for another round and then tells
                        // the player the reward was kept.
                        PopState();
                        GameStateMiniGame.ResetOpt();
                        string message = StringUtil.GetString("mg.harvestKeep.desc" + GameStateMiniGame.minisuffix);

                        ConfirmDialogeData dlgData = new ConfirmDialogeData(message, string.Empty, ConfirmDialogeData.ButtonFlag.OK, null);
                        GameState.PushState("confirmDialoge", dlgData);
                    }

                    return true;
                }
        }

        return false;
    }

    protected override void OnEnter(object data)
    {
        // data must be a boxed bool; the chest option link pushes this state with true once all
        // chests have opened.
        bool bRward = (bool)data;
        UIScreen screen = CreateScreen("MiniGameConfirm");
        m_tokenNode = screen.GetUINode("miniGameToken");
        m_rewardNode = screen.GetUINode("awardPanel");
        m_infoNode = screen.GetUINode("tipPanel");

        m_titleNode = screen.GetUINode("titleLabel");
        m_InfoTipNode = screen.GetUINode("infotip");
        m_rewardRef = screen.GetUINode("awardref") as UIReference;
        m_Desp = screen.GetUINode("rewardDesp");

        UINode rewardtip = screen.GetUINode("rewardTip");
        rewardtip.SetData(StringUtil.GetString("mg.harvestReceive.disclaimer" + GameStateMiniGame.minisuffix));
        string[] ExDataKey = {GameStateMiniGame.MiniGameDataStore,
                              "inventory"};

        // Computes the tokens still needed as token - (held % token), because % binds first: a
        // cost of 3 with 4 held gives 3 - 1 = 2, and with 3 held gives 3 - 0 = 3.
        UIGeneralCallbackForDSs.Link(m_InfoTipNode, () => {
            if (GameStateMiniGame.miniGameVO == null) {
                return;
            }
            int iHave = PropertyUtil.GetItemCount( (int)PropertyUtil.ItemSubType.MINIGAMEITEM );
            int needed = GameStateMiniGame.miniGameVO.token - iHave % GameStateMiniGame.miniGameVO.token;
            string str = StringUtil.GetString("mg.harvestDismiss.desc" + GameStateMiniGame.minisuffix, new string[]{needed.ToString()});
            m_InfoTipNode.SetData(str);
        }, ExDataKey);
        
        UINode savebtn = screen.GetUINode("savebtn");//keepreward
        UIEventListener.Get(savebtn.gameObject).onClick = this.OnKeepReward;

        UINode cancelbtn = screen.GetUINode("cancelbtn");//dismissReward
        UIEventListener.Get(cancelbtn.gameObject).onClick = this.OnDiscardReward;

        UINode okbtn = screen.GetUINode("okbtn");
        UIEventListener.Get(okbtn.gameObject).onClick = this.OnOK;

        // The mask is created here but pushed after ShowAward, so the screens go on as mask then
        // main; OnLeave pops both.
        UIScreen screen_mask = CreateScreen("ScreenMask");

        ShowAward(bRward);

        PushScreen(screen_mask);
        PushScreen(screen);
    }

    //bRward true 开箱获奖 false 是放弃获奖
    private void ShowAward(bool bRward)
    {
        if (bRward)
        {
            m_rewardNode.gameObject.SetActive(true);
            m_infoNode.gameObject.SetActive(false);

            if (GameStateMiniGame.miniGameVO == null)
                return;
            // A position of 0 or less leaves the reward panel unfilled.
            if (GameStateMiniGame.miniGameVO.position > 0)
            {
                // Binds the reward view by path to the same slot in the stored VO, so position 2
                // gives reward[1].
                CommonItemDataLink.Link(m_rewardRef.refObject,
                    GameStateMiniGame.MiniGameDataStore,
                    "reward[" + (GameStateMiniGame.miniGameVO.position - 1) + "]", false);
                // For positions above 1 that fit the array, the setter's swap means this slot
                // holds the entry the server listed first.
                JObject rewardVO = GameStateMiniGame.miniGameVO.reward[GameStateMiniGame.miniGameVO.position - 1];
                if (rewardVO != null)
                {
                    int nType = rewardVO.Value<int>("type");//receiptType 道具は1　ゴールドは3　ジェムは6　カードは2

                    int nSubType = 0;
                    // The subtype is read from subType first and then from subtype; if neither key
                    // exists it stays 0.
                    if (rewardVO.SelectToken("subType") != null)
                    {
                        nSubType = rewardVO.Value<int>("subType");
                    }
                    else if (rewardVO.SelectToken("subtype") != null)
                    {
                        nSubType = rewardVO.Value<int>("subtype");
                    }

                    if (nType == PropertyUtil.TypeItem)
                    {
                        // Items take their name and description keys from the subtype.
                        m_titleNode.SetData(StringUtil.GetString("item.name." + nSubType));
                        m_Desp.SetData(StringUtil.GetString("item.desc." + nSubType));
                    }
                    else if (nType == PropertyUtil.TypeCard)
                    {
                        m_titleNode.SetData(StringUtil.GetString("card.name." + nSubType));
                        // Cards take their name from the subtype and get a description only when
                        // an extra object is present: a colored skill label, the skill name, a
                        // line break, then the skill description.
                        int nSkillId = 0;
                        JToken ex = rewardVO.SelectToken("extra");
                        if (ex != null)
                        {
                           nSkillId = ex.Value<int>("skillId");
							
							//アビリティを説明文に追加
							string skillLabelColon = "[FDCC90]" + StringUtil.GetString("common.card.skill.labelColon") + "[-]  ";
							string placeholderKey = "skill.name." + nSkillId;
							string description = skillLabelColon + StringUtil.GetString(placeholderKey) + "\n";
							
							placeholderKey = "skill.desc." + nSkillId;
							description += StringUtil.GetString(placeholderKey);
							
							m_Desp.SetData(description);

                        }

                    }
                }
            }
        }
        else
        {
            // Runs the tip callback now, so the needed count is current when the info view
            // appears.
            UIGeneralCallbackForDSs.Sync(m_InfoTipNode);

            m_rewardNode.gameObject.SetActive(false);
            m_infoNode.gameObject.SetActive(true);

            m_titleNode.SetData(StringUtil.GetString("mg.harvestDismiss.title" + GameStateMiniGame.minisuffix));
            // Shows the same token image as the main screen, built from the static ID and type.
            GameStateMiniGame.LoadImage(GameStateMiniGame.MiniGameOTAPath + "miniGameToken_" + GameStateMiniGame.miniGameID + "_" + GameStateMiniGame.miniGameType, m_tokenNode);
        }

    }

    protected override void OnLeave()
    {
        PopScreen();
        PopScreen();
    }

    void OnKeepReward(UnityEngine.GameObject obj)
    {
        // Only sends the request; the screen updates when the keepReward reply arrives.
        Request req = GetRequest("keepReward");
        req.AddData("gameId", GameStateMiniGame.miniGameID);
        SendRequest(req, null);
    }

    void OnDiscardReward(UnityEngine.GameObject obj)
    {
        // Only sends the request; the view switches when the dismissReward reply arrives.
        Request req = GetRequest("dismissReward");
        req.AddData("gameId", GameStateMiniGame.miniGameID);
        SendRequest(req, null);
    }

    void OnOK(UnityEngine.GameObject obj)
    {
        // Starts the token flight on the main screen before this state is popped.
        GameStateMiniGame.PlayTokenAni();
        PopState();
    }

}

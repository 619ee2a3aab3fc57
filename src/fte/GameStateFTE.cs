/*
 * Runs the new-player tutorial as a list of stages, each with ordered steps, built in code by
 * Initialize. A step starts when a game state becomes active whose id matches its triggerState
 * (OnStateActive), or when an FTE_Event message matches its triggerEvent (OnFTEMsg). EnterStep
 * shows the overlays for the step and may tag outgoing API requests with step data. A step ends
 * through a highlight click, a guide click, its finishEvent, autoFinish, or a server
 * "fteStepFinish"; FinishStep marks it done and OnPostLogic then runs its follow-up state change
 * or event. Progress can be restored from server "fteStepData", and in offline mode canned
 * responses from a per-race JSON asset can be replayed as net events.
 */
using System;
using System.Collections.Generic;
using FC;
using FC.Net;
using FC.State;
using FC.UI;
using UnityEngine;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

//新手引导
public class GameStateFTE : GameState
{
    public const bool enableFTE = true;
    public const string StateName = "FTE";
    /// <summary>
    /// Event name on the Facade emitter: OnFTEMsg listens for it, and OnPostLogic sends postEvent
    /// names on it, so one step's post event can trigger the next step.
    /// </summary>
    public const string FTE_Event = "FTE_Event_Msg";
    public const string FTE_NET = "FTE_NET_HANDLE";

    ///<summary>离线模式</summary>
    public static bool m_bOffline = true;
    ///<summary>配置</summary>
    private FTEConfig config_;
    public static int MoveCount = 0;

    /// <summary>
    /// Records a node raised by a step's highLightList, with its original layer and the child nodes
    /// whose click was turned off, so ResetStep can undo both.
    /// </summary>
    private class NodeSave
    {
        public UINode node;
        public int layer;
        public List<UINode> disabled = new List<UINode>();
    }

    /// <summary>
    /// Canned per-stage messages parsed from "config/responeJson&lt;race&gt;" when FTESelectRace is
    /// set; while it is null, HandleFTEStageMsg does nothing.
    /// </summary>
    private FTEStageListVO m_StageMsgsVO;

    private int m_nFTESelectRace;
    /// <summary>
    /// Static access that looks up the registered "FTE" state on each call. Setting it to 2, for
    /// example, loads "config/responeJson2"; if that asset is missing, the previously parsed
    /// messages stay in place.
    /// </summary>
    public static int FTESelectRace
    {
        get
        {
            GameStateFTE state = Facade.Instance.stateManager.GetState(GameStateFTE.StateName) as GameStateFTE;
            return state.m_nFTESelectRace;
        }
        set
        {
            GameStateFTE state = Facade.Instance.stateManager.GetState(GameStateFTE.StateName) as GameStateFTE;
            state.m_nFTESelectRace = value;
            TextAsset txt = Assets.Load<TextAsset>("config/responeJson" + value.ToString());
            if (null != txt)
            {
                state.m_StageMsgsVO = JSON.ParseObject<FTEStageListVO>(txt.text);
            }
        }
    }

    /// <summary>
    /// Static entry point that forwards to the registered state instance, so callers need no
    /// reference to it.
    /// </summary>
    public static void EmitFTEMsgs(int stage, int step)
    {
        GameStateFTE state = Facade.Instance.stateManager.GetState(GameStateFTE.StateName) as GameStateFTE;
        state.HandleFTEStageMsg(stage,step);
    }

    /// <summary>
    /// Stage 0 is ignored. Each token listed for the stage and step is re-emitted as "OnNetEvent",
    /// with a ResponseHead built from the token and the token's "data" field, so listeners handle
    /// it as if the server had sent it.
    /// </summary>
    private void HandleFTEStageMsg(int stage, int step)
    {
        if (m_StageMsgsVO == null || stage == 0)
        {
            return;
        }
        List<JToken> lst = m_StageMsgsVO.GetMsg(stage, step);
        if (lst == null)
        {
            return;
        }
        for (int i = 0; i < lst.Count; i++)
        {
            string id = lst[i].Value<string>("id");
            Facade.Instance.emitter.Emit<ResponseHead, JToken>("OnNetEvent", new ResponseHead(lst[i]), lst[i].Value<JToken>("data"));
        }
    }

    /// <summary>
    /// Returns StateName so that stateManager.GetState("FTE") resolves to this instance in the
    /// static helpers.
    /// </summary>
    public override string id
    {
        get
        {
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

    /// <summary>
    /// Subscribes to state activation and to FTE_Event, then builds the whole tutorial table. Steps
    /// run in list order, because GetNextStep returns the first step not yet done. The step ids
    /// only serve for lookup, and the fteStepData handler marks every step with id &lt;= the
    /// reported step as done, so ids must rise along each list.
    /// </summary>
    public override void Initialize()
    {
        Facade.Instance.stateManager.emitter.On<string>("EventStateActive", OnStateActive);
        Facade.Instance.emitter.On<object>(FTE_Event, OnFTEMsg);

        config_ = new FTEConfig();
        // world 1
        FTEStage stage0 = new FTEStage();
        stage0.id = 1;
        config_.stages.Add(stage0);

        // triggerState is compared with the id of a state that becomes active, triggerEvent and
        // finishEvent with FTE_Event messages, and highLight, drag and guideMsg choose the
        // overlays in EnterStep.
        FTEStep step;
        step = new FTEStep();
        step.id = 40;
        step.triggerState = "chrome";
        step.needServer = false;
        step.stepCommit = false;
        step.canContinue = true;
        step.showGiftCard = false;
        step.guideMsg = "fte.step.40";
        step.highLight = "Menu_List[1]";
        step.sizeOffset = new Vector2( -10f, -10f );
        step.prepare = new FTEPrevStep();
        step.prepare.gotoState = "chrome";
        stage0.steps.Add(step);

        step = new FTEStep();
        step.id = 50;
        step.triggerState = "questmain";
        step.needServer = true;
        step.stepCommit = false;
        step.showGiftCard = false;
        step.guideMsg = "fte.step.50";
        // ShowGuide places the guide panel with x and y as position and z and w as
        // unifiedPosition.
        step.guidePos = new Vector4( 0f, 0f, 0.15f,0.1f );
        step.highLight = "1_1:response_area";
        step.highLightParent = 1;
        stage0.steps.Add(step);

        step = new FTEStep();
        step.id = 60;
        step.triggerEvent = "ShowAreaList";		//QuestAreaListScreen
        step.needServer = true;
        step.stepCommit = false;
        step.showGiftCard = false;
        step.highLight = "quest_level_1_1_0";
        stage0.steps.Add(step);

        step = new FTEStep();
        step.id = 70;
        step.triggerState = "questexplore";
        step.needServer = true;
        // With needServer set and online mode on, every request sent during this step carries
        // fteStepCommit as "True" (the bool's ToString); steps that need the server finish only
        // through "fteStepFinish", because a highlight click ignores them.
        step.stepCommit = true;
        step.showGiftCard = false;
        step.showMask = false;
        step.guideMsg = "fte.step.70";
        step.highLight = "Menu_List[0]";
        step.sizeOffset = new Vector2( -10f, -10f );
        stage0.steps.Add(step);

        // Steps 80 to 110 all wait for "FinishWalking". Only the first step not yet done is
        // checked, so each such event moves forward by exactly one of these steps.
        step = new FTEStep();
        step.id = 80;
        step.triggerState = "questexplore";
        step.triggerEvent = "FinishWalking";
        step.needServer = true;
        step.stepCommit = true;
        step.canContinue = true;
        step.showGiftCard = false;
        step.showMask = false;
        step.guideMsg = "fte.step.80";
        step.highLight = "Menu_List[0]";
        step.sizeOffset = new Vector2( -10f, -10f );
        step.prepare = new FTEPrevStep();
        step.prepare.requestID = "FTERequestQuest";
        stage0.steps.Add(step);

        step = new FTEStep();
        step.id = 90;
        step.triggerState = "questexplore";
        step.triggerEvent = "FinishWalking";
        step.needServer = true;
        step.stepCommit = true;
        step.canContinue = true;
        step.showGiftCard = false;
        step.showMask = false;
        step.guideMsg = "fte.step.90";
        step.highLight = "Menu_List[0]";
        step.sizeOffset = new Vector2( -10f, -10f );
        step.prepare = new FTEPrevStep();
        step.prepare.requestID = "FTERequestQuest";
        stage0.steps.Add(step);

        step = new FTEStep();
        step.id = 100;
        step.triggerState = "questexplore";
        step.triggerEvent = "FinishWalking";
        step.needServer = true;
        step.stepCommit = true;
        step.canContinue = true;
        step.showGiftCard = false;
        step.showMask = false;
        step.guideMsg = "fte.step.100";
        step.highLight = "Menu_List[0]";
        step.sizeOffset = new Vector2( -10f, -10f );
        step.prepare = new FTEPrevStep();
        step.prepare.requestID = "FTERequestQuest";
        stage0.steps.Add(step);

        step = new FTEStep();
        step.id = 110;
        step.triggerState = "questexplore";
        step.triggerEvent = "FinishWalking";
        step.needServer = true;
        step.stepCommit = true;
        step.canContinue = true;
        step.showGiftCard = false;
        step.showMask = false;
        step.guideMsg = "fte.step.110";
        step.highLight = "Menu_List[0]";
        step.sizeOffset = new Vector2( -10f, -10f );
        step.prepare = new FTEPrevStep();
        step.prepare.requestID = "FTERequestQuest";
        stage0.steps.Add(step);

        step = new FTEStep();
        step.id = 120;
        step.triggerState = "Versus";
        step.needServer = true;
        step.stepCommit = true;
        step.canContinue = true;
        step.showGiftCard = false;
        step.guideMsg = "fte.step.120";
        step.highLight = "Menu_List[0]";
        step.sizeOffset = new Vector2( -10f, -10f );
        step.prepare = new FTEPrevStep();
        step.prepare.battleFTE = true;
        stage0.steps.Add(step);

        // No trigger event or finish event and no server need, so a click on the Menu_List[1]
        // highlight finishes this step, and its post step goes to "chrome" and clears the state
        // stack.
        step = new FTEStep();
        step.id = 130;
        step.triggerState = "PVEResult";
        step.needServer = false;
        step.stepCommit = false;
        step.canContinue = false;
        step.showGiftCard = false;
        step.showMask = false;
        step.highLight = "Menu_List[1]";
        step.sizeOffset = new Vector2( -10f, -10f );
        step.postStep = new FTEPostStep();
        step.postStep.gotoState = "chrome";
        step.postStep.clearState = true;

        stage0.steps.Add(step);
        step = new FTEStep();
        step.id = 140;
        step.triggerState = "chrome";
        step.needServer = false;
        step.stepCommit = false;
        step.canContinue = true;
        step.showGiftCard = false;
        step.guideMsg = "fte.step.140";
        step.highLight = "Menu_List[0]";
        step.sizeOffset = new Vector2( -10f, -10f );
        step.prepare = new FTEPrevStep();
        step.prepare.gotoState = "chrome";
        stage0.steps.Add(step);

        step = new FTEStep();
        step.id = 150;
        step.triggerState = "summon";
        step.needServer = true;
        step.stepCommit = true;
        step.showGiftCard = false;
        step.guidePos = new Vector4(0f, 0f, 0.4f, 0.2f);
        step.highLight = "SummonItemGrid[0]:Do_Summon";
        step.highLightParent = 1;
        stage0.steps.Add(step);

        step = new FTEStep();
        step.id = 160;
        step.triggerState = "summon";
        step.needServer = false;
        step.stepCommit = false;
        step.canContinue = false;
        step.showGiftCard = false;
        step.showMask = false;
        // autoFinish makes EnterStep finish the step at once and run its post step, so entering
        // "summon" again sends the player back to "chrome".
        step.autoFinish = true;
        step.postStep = new FTEPostStep();
        step.postStep.gotoState = "chrome";
        step.postStep.clearState = true;
        stage0.steps.Add(step);

        step = new FTEStep();
        step.id = 170;
        step.triggerState = "chrome";
        step.needServer = false;
        step.stepCommit = false;
        step.canContinue = true;
        step.showGiftCard = false;
        step.guideMsg = "fte.step.170";
        step.highLight = "Menu_List[2]";
        step.sizeOffset = new Vector2( -10f, -10f );
        step.prepare = new FTEPrevStep();
        step.prepare.gotoState = "chrome";
        stage0.steps.Add(step);

        step = new FTEStep();
        step.id = 180;
        step.triggerState = "MainParty";
        step.needServer = false;
        step.stepCommit = false;
        step.canContinue = false;
        step.showGiftCard = false;
        step.highLight = "Menu_List[0]";
        step.sizeOffset = new Vector2( -10f, -10f );
        stage0.steps.Add(step);

        step = new FTEStep();
        step.id = 190;
        step.triggerState = "EditParty";
        step.needServer = false;
        step.stepCommit = false;
        step.canContinue = false;
        step.showGiftCard = false;
        step.guideMsg = "fte.step.190";
        // With a drag set, the highlight turns clicks off and dragging on. "DropToList" finishes
        // this step, and in the same OnFTEMsg call step 200 is entered, because its triggerEvent
        // is that same name.
        step.highLight = "DeckColumn[1]";
        step.arrowPos = 0;
        step.drag = new FTEDrag();
        step.drag.dragFrom = "DeckColumn[1]";
        step.drag.dragTarget = "CardList[0]";
        step.finishEvent = "DropToList";
        // EnterStep passes !disableCellInParty to GameStateEditParty.AddRigidbody, so this step
        // passes false; FinishStep restores true.
        step.disableCellInParty = true;
        stage0.steps.Add(step);

        step = new FTEStep();
        step.id = 200;
        step.isDragList = false;
        step.triggerEvent = "DropToList";
        step.needServer = false;
        step.stepCommit = false;
        step.canContinue = false;
        step.showGiftCard = false;
        step.highLight = "CardList[0]";
        step.arrowPos = 0;
        step.drag = new FTEDrag();
        step.drag.dragFrom = "CardList[0]";
        step.drag.dragTarget = "DeckColumn[1]";
        step.finishEvent = "DropToDeck";
        step.disableCellInParty = true;
        stage0.steps.Add(step);

        step = new FTEStep();
        step.id = 210;
        step.triggerEvent = "DropToDeck";
        step.needServer = true;
        step.stepCommit = true;
        step.canContinue = false;
        step.showGiftCard = false;
        step.guideMsg = "fte.step.210";
        step.highLight = "Menu_List[1]";
        step.sizeOffset = new Vector2( -10f, -10f );
        stage0.steps.Add(step);

        step = new FTEStep();
        step.id = 220;
        step.triggerState = "MainParty";
        step.needServer = false;
        step.stepCommit = false;
        step.canContinue = true;
        step.showGiftCard = false;
        step.guideMsg = "fte.step.220";
        step.highLight = "Menu_List[1]";
        step.sizeOffset = new Vector2( -10f, -10f );
        step.prepare = new FTEPrevStep();
        step.prepare.gotoState = "MainParty";
        stage0.steps.Add(step);

        step = new FTEStep();
        step.id = 230;
        step.isDragList = false;
        step.triggerState = "enhanceCard";
        step.needServer = false;
        step.stepCommit = false;
        step.canContinue = false;
        step.showGiftCard = false;
        step.guideMsg = "fte.step.230";
        step.guidePos = new Vector4(0f, 0f, 0.4f, 0.65f);
        step.highLight = "CardList[0]";
        step.arrowPos = 0;
        step.drag = new FTEDrag();
        step.drag.dragFrom = "CardList[0]";
        step.drag.dragTarget = "ID_MainCardPanel";
        step.finishEvent = "DropToEnhance";
        stage0.steps.Add(step);

        step = new FTEStep();
        step.id = 240;
        step.isDragList = false;
        // Trigger and finish both use "DropToEnhance". The first such event finishes 230 and
        // enters 240 in one pass; the second finishes 240 and enters 250.
        step.triggerEvent = "DropToEnhance";
        step.needServer = false;
        step.stepCommit = false;
        step.canContinue = false;
        step.showGiftCard = false;
        step.highLight = "CardList[0]";
        step.arrowPos = 0;
        step.drag = new FTEDrag();
        step.drag.dragFrom = "CardList[0]";
        step.drag.dragTarget = "EnhanceCard_SelectedCardList";
        step.finishEvent = "DropToEnhance";
        stage0.steps.Add(step);

        step = new FTEStep();
        step.id = 250;
        step.triggerEvent = "DropToEnhance";
        step.needServer = true;
        step.stepCommit = true;
        step.canContinue = false;
        step.showGiftCard = false;
        step.guideMsg = "fte.step.250";
        step.guidePos = new Vector4(0f, 0f, 0.4f, 0.4f);
        step.highLight = "EnhanceCard_Enhance";
        step.highLightParent = 1;
        stage0.steps.Add(step);

        step = new FTEStep();
        step.id = 260;
        step.triggerState = "enhanceResult";
        step.needServer = false;
        step.stepCommit = false;
        step.canContinue = false;
        step.showGiftCard = false;
        step.highLight = "Menu_List[0]";
        step.sizeOffset = new Vector2( -10f, -10f );
        step.postStep = new FTEPostStep();
        step.postStep.gotoState = "chrome";
        step.postStep.clearState = true;
        stage0.steps.Add(step);

        step = new FTEStep();
        step.id = 270;
        step.triggerState = "chrome";
        step.needServer = false;
        step.stepCommit = false;
        step.canContinue = true;
        step.showGiftCard = false;
        step.guideMsg = "fte.step.270";
        step.highLight = "Menu_List[1]";
        step.sizeOffset = new Vector2( -10f, -10f );
        step.prepare = new FTEPrevStep();
        step.prepare.gotoState = "chrome";
        stage0.steps.Add(step);

        FTEStage stage1 = new FTEStage();
        stage1.id = 2;
        config_.stages.Add(stage1);

        step = new FTEStep();
        step.id = 1000;
        step.triggerEvent = "UnlockSecondSquad";
        step.needServer = false;
        step.stepCommit = false;
        step.autoFinish = true;
        stage1.steps.Add(step);

        // Has a guide message but no highlight or drag, so OnClickGuide finishes it. The post step
        // pushes "MainParty" without clearing the state stack.
        step = new FTEStep();
        step.id = 1010;
        step.triggerEvent = "FinishWalking";
        step.needServer = false;
        step.stepCommit = false;
        step.guideMsg = "fte.step.1010";
        step.postStep = new FTEPostStep();
        step.postStep.pushState = "MainParty";
        step.postStep.clearState = false;
        stage1.steps.Add(step);

        FTEStage stage2 = new FTEStage();
        stage2.id = 3;
        config_.stages.Add(stage2);

        // Sole step of its stage, finished by a guide click. After that GetNextStep finds nothing,
        // so FinishStep sends completeFTE for stage 3.
        step = new FTEStep();
        step.id = 2000;
        step.triggerEvent = "UnlockThirdSquad";
        step.needServer = false;
        step.stepCommit = false;
        step.guideMsg = "fte.step.2000";
        stage2.steps.Add(step);


        FTEStage stage3 = new FTEStage();
        stage3.id = 4;
        config_.stages.Add(stage3);
        step = new FTEStep();
        step.id = 3000;
        step.triggerEvent = "BeginEnvolveFTE";
        step.needServer = false;
        step.stepCommit = false;
        step.autoFinish = true;
        stage3.steps.Add(step);

        step = new FTEStep();
        step.id = 3010;
        step.triggerEvent = "FinishWalking";
        step.needServer = false;
        step.stepCommit = false;
        step.guideMsg = "fte.step.3010";
        step.postStep = new FTEPostStep();
        step.postStep.pushState = "evolveCard";
        stage3.steps.Add(step);

        step = new FTEStep();
        step.id = 3020;
        step.triggerState = "evolveCard";
        step.needServer = false;
        step.stepCommit = false;
        step.guideMsg = "fte.step.3020";
        stage3.steps.Add(step);

        FTEStage stage4 = new FTEStage();
        stage4.id = 5;
        config_.stages.Add(stage4);

        step = new FTEStep();
        step.id = 4000;
        step.triggerEvent = "BeginArenaFTE";
        step.needServer = false;
        step.stepCommit = false;
        step.autoFinish = true;
        step.postStep = new FTEPostStep();
        step.postStep.gotoState = "chrome";
        step.postStep.clearState = true;
        stage4.steps.Add(step);

        step = new FTEStep();
        step.id = 4010;
        step.triggerState = "chrome";
        step.needServer = false;
        step.stepCommit = false;
        step.guideMsg = "fte.step.4010";
        step.highLight = "Menu_List[3]";
        stage4.steps.Add(step);

        step = new FTEStep();
        step.id = 4020;
        step.triggerState = "arenaLobby";
        step.needServer = false;
        step.stepCommit = false;
        step.guideMsg = "fte.step.4020";
        step.postStep = new FTEPostStep();
        step.postStep.pushState = "MainParty";
        // The param is handed to PushState together with the state name in OnPostLogic.
        step.postStep.param = new GameStateBaseParty.PartyParam(DeckProxy.PartyType.ARENA);
        stage4.steps.Add(step);
        
        FTEStage stage5 = new FTEStage();
        stage5.id = 6;
        config_.stages.Add(stage5);

        step = new FTEStep();
        step.id = 5000;
        step.triggerEvent = "BeginCardProfile";
        step.needServer = false;
        step.stepCommit = false;
        step.guideMsg = "fte.step.5000";
        // highLightList nodes are looked up among the open screens and raised above the overlays;
        // no highLight is set, so the guide click finishes the step, and postEvent "SkillDesc"
        // then enters step 5010.
        step.highLightList.Add("ID_Rarity");
        step.highLightList.Add("Stars");
        step.highLightList.Add("ID_HP");
        step.highLightList.Add("ID_ATK");
        step.highLightList.Add("ID_HP_Icon");
        step.highLightList.Add("ID_ATK_Icon");
        step.highLightList.Add("evolveLevel");
        step.postStep = new FTEPostStep();
        step.postStep.postEvent = "SkillDesc";
        stage5.steps.Add(step);

        step = new FTEStep();
        step.id = 5010;
        step.triggerEvent = "SkillDesc";
        step.needServer = false;
        step.stepCommit = false;
        step.guideMsg = "fte.step.5010";
        step.highLightList.Add("ID_SkillName");
        step.highLightList.Add("ID_SkillDesc");
        step.postStep = new FTEPostStep();
        step.postStep.postEvent = "ComboDesc";
        stage5.steps.Add(step);

        step = new FTEStep();
        step.id = 5020;
        step.triggerEvent = "ComboDesc";
        step.needServer = false;
        step.stepCommit = false;
        step.guideMsg = "fte.step.5020";
        step.guidePos = new Vector4( 0f, 0f, 0.15f, 0.4f );
        step.highLightList.Add("ID_Combo_Panel");
        step.postStep = new FTEPostStep();
        step.postStep.postEvent = "ComboDescSingle";
        stage5.steps.Add(step);

        step = new FTEStep();
        step.id = 5030;
        step.triggerEvent = "ComboDescSingle";
        step.needServer = false;
        step.stepCommit = false;
        step.guideMsg = "fte.step.5030";
        step.guidePos = new Vector4( 0f, 0f, 0.15f, 0.4f );
        step.highLight = "ComboList[0]:ComboPanel";
        step.highLightParent = 2;
        step.sizeOffset = new Vector2( 15f, 15f );
        stage5.steps.Add(step);

        step = new FTEStep();
        step.id = 5040;
        step.triggerState = "ComboInfo";
        step.needServer = false;
        step.stepCommit = false;
        step.guideMsg = "fte.step.5040";
        stage5.steps.Add(step);
    }

    public override void Dispose()
    {
        base.Dispose();
    }

    /// <summary>
    /// Linear search by stage id; returns null before Initialize has run or when no stage has that
    /// id (id 0, for example).
    /// </summary>
    private FTEStage GetStage(int id)
    {
        if (config_ == null)
        {
            return null;
        }
        foreach (var v in config_.stages)
        {
            if (v.id == id)
            {
                return v;
            }
        }
        return null;
    }

    /// <summary>
    /// Finds a step by its id within the given stage; returns null when the stage or the step is
    /// absent.
    /// </summary>
    private FTEStep GetStep(int id, int step)
    {
        if (config_ == null)
        {
            return null;
        }
        FTEStage stage = GetStage(id);
        if (stage == null)
        {
            return null;
        }
        foreach (var v in stage.steps)
        {
            if (v.id == step)
            {
                return v;
            }
        }
        return null;
    }

    /// <summary>
    /// Returns the first step in list order that is not done, or null when the stage is missing,
    /// marked done, or has no step left. IsInFte uses it for stage 1.
    /// </summary>
    public FTEStep GetNextStep(int id)
    {
        if (config_ == null)
        {
            return null;
        }
        FTEStage stage = null;
        foreach (var v in config_.stages)
        {
            if (v.id == id)
            {
                stage = v;
                break;
            }
        }
        if (stage == null)
        {
            return null;
        }
        if (stage.done)
        {
            return null;
        }
        for (int i = 0; i < stage.steps.Count; i++)
        {
            if (stage.steps[i].done)
                continue;
            return stage.steps[i];
        }
        return null;
    }

    /// <summary>
    /// Walks the steps in order and marks each one passed over as done, until it reaches the first
    /// step that is neither done nor continuable. Example: if stage 1 has steps 40 to 120 done, 130
    /// (canContinue false) is marked done and 140 is returned.
    /// </summary>
    private FTEStep GetNextContinueStep(int id)
    {
        if (config_ == null)
        {
            return null;
        }
        FTEStage stage = null;
        foreach (var v in config_.stages)
        {
            if (v.id == id)
            {
                stage = v;
                break;
            }
        }
        if (stage == null)
        {
            return null;
        }
        if (stage.done)
        {
            return null;
        }
        for (int i = 0; i < stage.steps.Count; i++)
        {
            if (stage.steps[i].done == false && stage.steps[i].canContinue)
            {
                return stage.steps[i];
            }
            else
            {
                stage.steps[i].done = true;
            }
        }
        return null;
    }

    UIScreen giftCardScreen;

    /// <summary>
    /// Showing builds the "GiftCard" screen and wires its ID_Battle node to start the battle
    /// tutorial; hiding removes the screen by name from UIGroup.Screen.
    /// </summary>
    private void ShowGiftCard(bool show)
    {
        if (show)
        {
            giftCardScreen = CreateScreen("GiftCard");

            UINode node = giftCardScreen.GetUINode("ID_Battle");
            UIEventListener.Get(node.gameObject).onClick = OnClickBattle;

            PushScreen(giftCardScreen, UIGroup.Screen);
        }
        else
        {
            RemoveScreen("GiftCard", UIGroup.Screen);
            giftCardScreen = null;
        }
    }

    private void OnClickBattle(GameObject obj)
    {
        GameStateVersus.BattleFTE();
    }

    UIScreen fteMaskScreen;

    /// <summary>
    /// The mask and the other tutorial overlays all use layer 20, and each is removed by its screen
    /// name.
    /// </summary>
    private void ShowMask(bool show)
    {
        if (show)
        {
            fteMaskScreen = CreateScreen("ScreenMask");
            PushScreen(fteMaskScreen, 20);
        }
        else
        {
            RemoveScreen("ScreenMask", 20);
        }
    }

    UIScreen guideScreen;
    /// <summary>
    /// guideMsg is resolved through StringUtil.GetString. A null step or an empty resolved text
    /// removes any guide screen instead; otherwise a click anywhere on the guide screen goes to
    /// OnClickGuide.
    /// </summary>
    private void ShowGuide(FTEStep step)
    {
        if (step != null)
        {
            string message = StringUtil.GetString(step.guideMsg);
            if ( !string.IsNullOrEmpty(message) )
            {
                guideScreen = CreateScreen("FTEGuide");
                UINode node = guideScreen.GetUINode("ID_GuideMsg");
                node.SetData( message );

                UINode panel = guideScreen.GetUINode("ID_GuidePanel");
                panel.position = new Vector2( step.guidePos.x, step.guidePos.y );
                panel.unifiedPosition = new Vector2( step.guidePos.z, step.guidePos.w );

                PushScreen(guideScreen, 20);
                UIEventListener.Get(guideScreen.gameObject).onClick = OnClickGuide;
                return;
            }
        }
        RemoveScreen("FTEGuide", 20);
        guideScreen = null;
    }

    /// <summary>
    /// Only pure message steps (a guide text with no highlight and no drag) finish on a guide
    /// click; for the others the click is ignored, so the player must act on the highlight or drag.
    /// The post step runs after the finish.
    /// </summary>
    private void OnClickGuide(GameObject obj)
    {
        if (!string.IsNullOrEmpty(currStep_.guideMsg) && string.IsNullOrEmpty(currStep_.highLight) && currStep_.drag == null )
        {
            FinishStep(currStageID_,currStep_.id);
            OnPostLogic();
        }
    }

    UIScreen guideHighLight;
    /// <summary>
    /// Nodes raised for highLightList, emptied by ResetStep after their layers and clicks are
    /// restored.
    /// </summary>
    List<NodeSave> nodeRecover = new List<NodeSave>();
    /// <summary>
    /// Two independent parts. highLight builds an overlay whose UINodeLockTarget receives the
    /// target id and options; it reports "Event_Click" to OnClickHighLight and "Event_Post_Logic"
    /// to OnPostLogic. highLightList raises existing nodes directly.
    /// </summary>
    private void ShowHighLight(FTEStep step)
    {
        if (step != null && !string.IsNullOrEmpty(step.highLight))
        {
            guideHighLight = CreateScreen("FTEHighLight");
            UINode node = guideHighLight.GetUINode("ID_ClickArea");
            UINodeLockTarget n = node.gameObject.AddComponent<UINodeLockTarget>();
            n.draglist = step.isDragList;
            n.targetID = step.highLight;
            n.arrowPos = step.arrowPos;
            n.highlightParent = step.highLightParent;
            n.sizeOffset = step.sizeOffset;
            n.enableClick = step.drag == null;
            n.enableDrag = step.drag != null;
            n.emmitter.On("Event_Click", OnClickHighLight);
            n.emmitter.On("Event_Post_Logic", OnPostLogic);
            node.click = true;
            PushScreen(guideHighLight, 20);
        }
        else
        {
            RemoveScreen("FTEHighLight", 20);
            guideHighLight = null;
        }
        if (step != null && step.highLightList.Count > 0 )
        {
            UINode target = null;
            foreach (var v in step.highLightList)
            {
                // Each entry is a colon-separated path: the first segment is looked up through
                // screensManager and each later segment as a child of the previous node. Any
                // missing segment leaves the target null, and the entry is skipped.
                string[] path = v.Split(':');
                target = Facade.Instance.screensManager.GetUINode(path[0]);
                for (int p = 1; p < path.Length; p++)
                {
                    if (target != null)
                    {
                        target = target.GetUINode(path[p]);
                    }
                }
                if (target != null)
                {
                    // The original layer is saved before it changes, and only child nodes that
                    // were clickable are switched off and recorded, so ResetStep re-enables
                    // exactly those.
                    NodeSave nd = new NodeSave();
                    nd.node = target;
                    nd.layer = target.layer;
                    nodeRecover.Add( nd );
                    target.layer = 20400 - target.frameLayer;
                    UINode[] childs = target.gameObject.GetComponentsInChildren<UINode>();
                    foreach (var c in childs)
                    {
                        if (c.click)
                        {
                            c.click = false;
                            nd.disabled.Add(c);
                        }
                    }
                }
            }
        }
    }

    UIScreen screenDrag;
    /// <summary>
    /// The arrow component gets the source and target ids of the drag; a null drag removes the
    /// "FTEDrag" screen.
    /// </summary>
    private void ShowDrag(FTEDrag drag)
    {
        if (drag != null)
        {
            screenDrag = CreateScreen("FTEDrag");
            UINode node = screenDrag.GetUINode("ID_Arrow");
            UIFTEDragArrow arrow = node.gameObject.AddComponent<UIFTEDragArrow>();
            arrow.fromID = drag.dragFrom;
            arrow.targetID = drag.dragTarget;
            PushScreen(screenDrag, 20);
        }
        else
        {
            RemoveScreen("FTEDrag", 20);
            screenDrag = null;
        }
    }

    /// <summary>
    /// -1 together with a null currStep_ means no step is active. postStep_ is kept apart because
    /// FinishStep clears currStep_ before OnPostLogic runs, and the post action still needs the
    /// step that just ended.
    /// </summary>
    private int currStageID_ = -1;
    private FTEStep currStep_;
    private FTEStep postStep_;

    /// <summary>
    /// Hides every overlay, strips the three FTE fields from the API endpoint, and restores raised
    /// nodes. Both EnterStep and FinishStep call it first, so no overlay of one step outlives that
    /// step.
    /// </summary>
    private void ResetStep()
    {
        ShowGiftCard(false);
        ShowMask(false);
        ShowGuide(null);
        ShowHighLight(null);
        ShowDrag(null);

        Facade.Instance.apiEndPoint.DelData("fteId");
        Facade.Instance.apiEndPoint.DelData("fteStep");
        Facade.Instance.apiEndPoint.DelData("fteStepCommit");

        foreach (var v in nodeRecover)
        {
            if (v.node != null)
            {
                v.node.layer = v.layer;
                foreach (var c in v.disabled)
                {
                    if (c != null)
                    {
                        c.click = true;
                    }
                }
            }
        }
        nodeRecover.Clear();
    }

    /// <summary>
    /// Entering the current step again (for example when its state is activated twice) is ignored.
    /// Otherwise the step is recorded, overlays are rebuilt from the step, and request tagging is
    /// set for it.
    /// </summary>
    private void EnterStep(int stageID, FTEStep step)
    {
        if ( currStageID_ == stageID && currStep_ == step )
        {
            return;
        }
        FTEMessageRecord.SetFTEStep(stageID, step.id);

        currStageID_ = stageID;
        currStep_ = step;
        postStep_ = step;
        ResetStep();
        ShowGiftCard(step.showGiftCard);
        ShowMask(step.showMask);
        ShowGuide(step);
        ShowHighLight(step);
        ShowDrag(step.drag);

        // Requests are tagged only for steps that need the server while online; fteId is always
        // "1" and fteStepCommit is the bool text "True" or "False".
        if (step.needServer && !m_bOffline)
        {
            Facade.Instance.apiEndPoint.AddData("fteId", "1");
            Facade.Instance.apiEndPoint.AddData("fteStep", step.id.ToString());
            Facade.Instance.apiEndPoint.AddData("fteStepCommit", step.stepCommit.ToString());
        }
        else
        {
            Facade.Instance.apiEndPoint.DelData("fteId");
            Facade.Instance.apiEndPoint.DelData("fteStep");
            Facade.Instance.apiEndPoint.DelData("fteStepCommit");
        }

        GameStateEditParty.AddRigidbody(!step.disableCellInParty);

        // Finishing here means the next state activation or FTE_Event can already start the next
        // step.
        if (step.autoFinish)
        {
            FinishStep(stageID, step.id);
            OnPostLogic();
        }
    }

    /// <summary>
    /// Returns without sending when m_bOffline is false or when no "fteStep" request can be
    /// obtained; the request is sent once, with no retry and no callback.
    /// </summary>
    public void SendFTEBI(int id, int stepID)
    {
        if (!m_bOffline)
        {
            return;
        }
        Request request = GetRequest("fteStep");
        if ( request == null )
        {
            return;
        }
        request.needRetry = false;
        request.AddData("fte", id);
        request.AddData("step", stepID);
        SendRequest(request, null);
    }

    /// <summary>
    /// The order matters: send the record, clear overlays, mark the step done, then check for
    /// remaining steps. When none are left the stage counts as complete; FinishStep does not set
    /// stage.done itself.
    /// </summary>
    private void FinishStep(int id, int stepID)
    {
        // bi
        SendFTEBI(id, stepID);
        // 清状态
        ResetStep();
        // 完成
        FTEStep step = GetStep(id, stepID);
        step.done = true;

        FTEStep nstep = GetNextStep(id);
        if (nstep == null)
        {
            // On completion a completeFTE request goes out with the stage id, plus the chosen race
            // in offline mode; online, the stored step records are flushed, and finishing stage 1
            // also notifies ThirdLoginMgr.
            Facade.Instance.SendDSVersion = true;
            Request request = GetRequest("completeFTE");
            request.AddData("fteId", id);
            if (m_bOffline)
            {
                request.AddData("race", m_nFTESelectRace);
            }
            SendRequest(request, null);
            // 批量上传FTE记录
            if (!m_bOffline)
            {
                FTEMessageRecord.Flush();
            }
            FTEStage stage = GetStage(id);
            if (stage != null && stage.id == 1)
            {
                ThirdLoginMgr.Instance.OnFinishFTE();
            }
        }

        // Clearing the current step lets EnterStep accept the next step, even one with the same
        // stage, and turns party cell rigidbodies back on.
        currStageID_ = -1;
        currStep_ = null;
        GameStateEditParty.AddRigidbody(true);
    }

    /// <summary>
    /// postStep_ is consumed once, so a second "Event_Post_Logic" or guide click after a finish
    /// does nothing. gotoState takes precedence over pushState, and postEvent is sent in addition,
    /// which may enter the next step through OnFTEMsg.
    /// </summary>
    private void OnPostLogic()
    {
        FTEStep step = postStep_;
        postStep_ = null;
        if (step != null && step.postStep != null)
        {
            if (!string.IsNullOrEmpty(step.postStep.gotoState) )
            {
                GotoState(step.postStep.gotoState, step.postStep.param, step.postStep.clearState);
            }
            else if (!string.IsNullOrEmpty(step.postStep.pushState) )
            {
                PushState(step.postStep.pushState, step.postStep.param);
            }
            if (!string.IsNullOrEmpty(step.postStep.postEvent))
            {
                SendEvent(FTE_Event, step.postStep.postEvent);
            }
        }
    }

    /// <summary>
    /// Checks every stage; a stage's next step whose triggerState equals the activated state id is
    /// entered. If several stages match, each EnterStep replaces the overlays of the one before, so
    /// the later stage's step remains current.
    /// </summary>
    private void OnStateActive(string stateID)
    {
        for (int i = 0; i < config_.stages.Count; i++)
        {
            FTEStage stage = config_.stages[i];
            //有下一个FTE
            FTEStep nstep = GetNextStep(stage.id);
            if (nstep != null && nstep.triggerState == stateID)
            {
                EnterStep(stage.id, nstep);
            }
        }

    }

    /// <summary>
    /// For each stage it first finishes the next step if its finishEvent matches, then queries
    /// again and enters the new next step if its triggerEvent matches, so one message can both end
    /// a step and start the next.
    /// </summary>
    public void OnFTEMsg(object msg)
    {
        for (int i = 0; i < config_.stages.Count; i++)
        {
            FTEStage stage = config_.stages[i];
            FTEStep nstep = GetNextStep(stage.id);
            if (nstep != null && nstep.finishEvent == msg.ToString())
            {
                FinishStep(stage.id, nstep.id);
            }
            nstep = GetNextStep(stage.id);
            if (nstep != null && nstep.triggerEvent == msg.ToString())
            {
                EnterStep(stage.id, nstep);
            }
        }
    }

    /// <summary>
    /// Steps that need the server are not finished by a click; they wait for "fteStepFinish". Post
    /// logic arrives separately through "Event_Post_Logic".
    /// </summary>
    private void OnClickHighLight()
    {
        if (!currStep_.needServer)
        {
            FinishStep(currStageID_, currStep_.id);
        }
    }

    /// <summary>
    /// Handles the three FTE responses and always returns false; "fteStepForce" is only logged.
    /// </summary>
    public override bool OnNetEvent(string id, JToken data)
    {
        switch (id)
        {
            case "fteStepFinish":
                {
                    FC.Debug.Log("fteStepFinish_______" + data.ToString());
                    int fte = data.Value<int>("fteId");
                    int stepID = data.Value<int>("fteStep");
                    FinishStep(fte, stepID);
                }
                break;
            case "fteStepForce":
                {
                    FC.Debug.Log("fteStepForce_______" + data.ToString());
                }
                break;
            case "fteStepData":
                {
                    FC.Debug.Log("fteStepData________" + data.ToString());
                    // Expects an array of entries; a missing field leaves 0 or false, and stage id
                    // 0 matches no stage. Online, every step with id <= the reported one is marked
                    // done: stage 1 reported at 120 marks 40 to 120, so 130 comes next. Offline,
                    // steps are marked only when the status is nonzero, and then all of them.
                    JArray ldata = data as JArray;
                    if (ldata != null)
                    {
                        for (int i = 0; i < ldata.Count; i++)
                        {
                            int fte = 0;
                            int stepID = 0;
                            bool done = false;
                            JObject entry = ldata[i] as JObject;
                            if (entry.Property("fteId") != null)
                            {
                                fte = int.Parse(entry["fteId"].ToString());
                            }
                            if (entry.Property("fteStep") != null)
                            {
                                stepID = int.Parse(entry["fteStep"].ToString());
                            }
                            if (entry.Property("fteStatus") != null)
                            {
                                done = int.Parse(entry["fteStatus"].ToString()) != 0;
                            }
                            FTEStage stage = GetStage(fte);
                            if (stage != null)
                            {
                                stage.done = done;
                                if (!m_bOffline)
                                {
                                    foreach (FTEStep step in stage.steps)
                                    {
                                        if (step.id <= stepID)
                                        {
                                            step.done = true;
                                        }
                                    }
                                }
                                else
                                {
                                    if (done)
                                    {
                                        foreach (FTEStep step in stage.steps)
                                        {
                                            step.done = true;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    break;
                }
        }
        return false;
    }

    /// <summary>
    /// True while stage 1 still has a step that is not done.
    /// </summary>
    public static bool IsInFte
    {
        get
        {
            GameStateFTE fte = Facade.Instance.stateManager.GetState(GameStateFTE.StateName) as GameStateFTE;
            return fte.GetNextStep(1) != null;
        }
    }

    public static bool IsOfflineFte
    {
        get
        {
            return IsInFte && m_bOffline;
        }
    }

    /// <summary>
    /// Reads stage.done. Within this class only the fteStepData handler writes it; FinishStep marks
    /// steps, not the stage.
    /// </summary>
    public bool IsStageComplete(int id)
    {
        FTEStage stage = GetStage(id);
        if (stage != null)
        {
            return stage.done;
        }
        return false;
    }

    public static List<string> fteOTAList = new List<string>() 
        { 
            "ArtOTA/Figure/14005",
            "ArtOTA/Figure/24005",
            "ArtOTA/Figure/14004",
            "ArtOTA/Figure/24004"
        };

    protected override void OnEnter(object data)
    {
        
    }

    protected override void OnLeave()
    {
        
    }

    /// <summary>
    /// An account name containing "fte_" in any letter case switches to online mode. A race of 0
    /// sends the player to "StoryBoard" without clearing states, after turning SendDSVersion off in
    /// offline mode, and returns true; otherwise it returns false.
    /// </summary>
    public bool ProcessBrokenFTE() 
    {
        if (GameStateLogin.account.ToLower().Contains("fte_"))
        {
            m_bOffline = false;
        }
	    if (PlayerInfoUtil.race == 0)
	    {
            if (m_bOffline)
            {
                Facade.Instance.SendDSVersion = false;
	        }
		    GameState.GotoState("StoryBoard", null, false);
		    return true;
	    }
	    return false;
    }

}

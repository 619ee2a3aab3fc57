/*
 * Runs the pre-battle versus screen. A static BattleVersus or BattleFTE call sends a getVSInfo or
 * getVSInfoFTE request, and most of them also record the scene name, opponent ids and arena flag
 * in static fields. When the reply arrives, OnNetEvent pushes this state with it, and OnEnter
 * stores the reply in the DataStoreVersus store, loads the battle scene and fills the self and
 * enemy panels. The battle menu item checks battle points where needed, plays a sound and hands
 * off to GameStateBattle with a PVE battle id or the saved PVP ids. OnEnter and OnLeave both read
 * the static scene name, so it must be set before the state is pushed.
 */
using System;
using System.Text;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

using FC;
using FC.Net;
using FC.DS;
using FC.UI;
using FC.State;
using FC.Scene;

using Newtonsoft.Json.Linq;
public class GameStateVersus : GameState
{
    public const string StateName = "Versus";
    public const string DataStoreVersus = "DataStoreVersus";
    public const string CorutineTag = "versus";

    /// <summary>
    /// Set by the last BattleVersus call. OnLeave unloads whatever name it holds at that moment.
    /// </summary>
    public static string battleSceneName = "Battle_darkforest";

    private BattleVersusController vc_;
    private UIAnimation anim_;
    /// <summary>
    /// Opponent and arena ids saved by the PVP and guild calls and passed to
    /// GameStateBattle.BattlePVP when a player battle starts.
    /// </summary>
    private static string opponentPlayerID_;
    private static string bigArenaID_;
    private static string childArenaID_;
    /// <summary>
    /// True only after BattleVersusPVP. It makes OnClickParty open the ARENA party type instead of
    /// QUEST.
    /// </summary>
    private static bool isArena = false;
    public override string id { get { return StateName; } }

    public override void Initialize()
    {
        // Creates the JSON store that OnEnter fills and that the click and battle handlers read
        // back at the empty path.
        CreateDataStoreJson(DataStoreVersus);
    }

    public static void BattleVersusPVE(int battleID, BattleSceneType sceneType = BattleSceneType.CommonBattleScene)
    {
		// When GameStateFTE.IsOfflineFte is true, no request is sent here; FTE messages are
		// emitted and the scene name is set.
		if (GameStateFTE.IsOfflineFte) 
		{
			GameStateFTE.EmitFTEMsgs(1, 105);
			battleSceneName = "Battle_darkforest";
		} 
		else
		{
			FTEMessageRecord.SetFTEStep(1, 105);

			Request req = GetRequest("getVSInfo");
			req.AddData("battleId", battleID);
			SendRequest(req);
			// The three boss types listed first use Battle_plain. Every other type,
			// CommonBossScene included, uses Battle_darkforest.
			switch (sceneType)
			{
			case BattleSceneType.LevelBossScene:
			case BattleSceneType.GuildSummonBossScene:
			case BattleSceneType.GuildQuestBossScene:
				battleSceneName = "Battle_plain";
				break;
			case BattleSceneType.CommonBossScene:
				battleSceneName = "Battle_darkforest";
				break;
			default:
				battleSceneName = "Battle_darkforest";
				break;
			}
		}
        // Cleared on both branches, so party editing uses the QUEST type.
        isArena = false;
    }
    
    public static void BattleVersusPVP(string opponentPlayerID, string bigArenaID, string childArenaID)
    {
        Request req = GetRequest("getVSInfo");
		req.AddData("player", opponentPlayerID);
        req.AddData("bigArena", bigArenaID);
        req.AddData("childArena", childArenaID);
        SendRequest(req);
        opponentPlayerID_ = opponentPlayerID;
        bigArenaID_ = bigArenaID;
        childArenaID_ = childArenaID;
        isArena = true;
        battleSceneName = "Battle_ruins";
    }

    public static void BattleVersusGuildMember(string opponentPlayerID)
    {
		Request req = GetRequest("getVSInfo");
		req.AddData("playerGuild", opponentPlayerID);
		SendRequest(req);
		opponentPlayerID_ = opponentPlayerID;
		// Arena ids are cleared, so if the reply holds a player entry, BattlePVP gets nulls rather
		// than ids left by an earlier arena call.
		bigArenaID_ = null;
		childArenaID_ = null;
		isArena = false;
		battleSceneName = "Battle_ruins";
    }

    /// <summary>
    /// Leaves the scene name and the static ids as earlier calls set them.
    /// </summary>
    public static void BattleFTE()
    {
		Request req = GetRequest("getVSInfoFTE");
		SendRequest(req);
    }

    protected override void OnEnter(object data)
    {
        // The whole reply is stored at the empty path, where OnClickBattle, CheckBP and
        // OnEnterBattle read it back.
        GetDataStore(DataStoreVersus).SetValue(string.Empty, data);
        Coroutines.Run(LoadScene(battleSceneName, OnSceneStart));

        // The coroutine tag constant also serves as the screen name.
        UIScreen screen = CreateScreen(CorutineTag);
        PushScreen(screen, UIGroup.Screen);

        UINode Ally_Name = screen.GetUINode("ID_Name_Self");
        UINode Ally_HPProgress = screen.GetUINode("ID_HP_Progress_Self");
        UINode Ally_HPNumber = screen.GetUINode("ID_HP_Self");
        UINode Ally_Rank = screen.GetUINode("ID_Rank_Self");

        UINode Enemy_Name = screen.GetUINode("ID_Name_Enemy");
        UINode Enemy_HPProgress = screen.GetUINode("ID_HP_Progress_Enemy");
        UINode Enemy_HPNumber = screen.GetUINode("ID_HP_Enemy");

        UINode Enemy_Rank = screen.GetUINode("ID_Rank_Enemy");

        UINode Enemy_Level = screen.GetUINode("ID_LevelPanel");
        UINode Enemy_LevelValue = screen.GetUINode("ID_BossLevel");
        UINode Enemy_CountDown = screen.GetUINode("ID_CountDown");
        UINode Enemy_CountDownValue = screen.GetUINode("ID_Time");

        UINode Enemy_FigureNode = screen.GetUINode("ID_EnemyFigure");

        // 设置自己数据
        JObject versusData = data as JObject;
        // Each panel is filled only when its key is present in the reply.
        if(versusData.Property("self") != null)
        {
            JObject SelfData = versusData["self"] as JObject;
            JObject HeroData = versusData.SelectToken("self.hero") as JObject;

            Ally_Name.SetData(PlayerInfoUtil.name);
            Ally_HPProgress.SetData(1f);
            // The self HP bar starts full, while the number shows the hero's HP from the reply.
            Ally_HPNumber.SetData(HeroData.Value<int>("HP"));
            (Ally_Rank as UIReference).refObject.SetData(SelfData.Value<string>("deckRank").ToLower());
        }
        
        
        // 设置敌人数据
        if(versusData.Property("player") != null)
        {
            // Only the first key found is used, checked in the order player, normalBoss, npcBoss.
            // Each branch links the enemy figure to that key's hero path in the store.
            UIDataLinkFigure.Link(Enemy_FigureNode, DataStoreVersus, "player.hero");

            JObject PlayerData = versusData["player"] as JObject;
            JObject HeroData = versusData.SelectToken("player.hero") as JObject;
            // Player opponents and npc bosses are named from the hero card id, while normal bosses
            // are named from bossId.
            Enemy_Name.SetData(StringUtil.GetString("card.name." + HeroData["id"].ToString()));
            Enemy_HPProgress.SetData(1f);
            Enemy_HPNumber.SetData(HeroData.Value<int>("HP"));
            Enemy_Rank.gameObject.SetActive(true);
            (Enemy_Rank as UIReference).refObject.SetData(PlayerData.Value<string>("deckRank").ToLower());
            Enemy_Level.gameObject.SetActive(false);
            Enemy_CountDown.gameObject.SetActive(false);
        }
        else if(versusData.Property("normalBoss") != null)
        {
            UIDataLinkFigure.Link(Enemy_FigureNode, DataStoreVersus, "normalBoss.hero");

            JObject npcBoss = versusData["normalBoss"] as JObject;
            JObject HeroData = versusData.SelectToken("normalBoss.hero") as JObject;
            Enemy_Name.SetData(StringUtil.GetString("boss.name." + npcBoss["bossId"].ToString()));
            // Bosses can start damaged: HP 300 with maxHP 1200 shows a quarter-full bar.
            Enemy_HPProgress.SetData(HeroData.Value<float>("HP") / HeroData.Value<float>("maxHP"));
            Enemy_HPNumber.SetData(HeroData.Value<int>("HP"));
            Enemy_Rank.gameObject.SetActive(false);
            Enemy_Level.gameObject.SetActive(true);
            Enemy_LevelValue.SetData(npcBoss["level"]);

            int countTime = npcBoss.Value<int>("downCountInt");
            // The countdown panel appears only when downCountInt is positive, and its label shows
            // the separate downCount value.
            Enemy_CountDown.gameObject.SetActive(countTime > 0);
            Enemy_CountDownValue.SetData(npcBoss["downCount"]);
        }
        else if(versusData.Property("npcBoss") != null)
        {
            UIDataLinkFigure.Link(Enemy_FigureNode, DataStoreVersus, "npcBoss.hero");

            JObject npcBoss = versusData["npcBoss"] as JObject;
            JObject HeroData = versusData.SelectToken("npcBoss.hero") as JObject;
            Enemy_Name.SetData(StringUtil.GetString("card.name." + HeroData["id"]));
            Enemy_HPProgress.SetData(HeroData.Value<float>("HP") / HeroData.Value<float>("maxHP"));
            Enemy_HPNumber.SetData(HeroData.Value<int>("HP"));
            Enemy_Rank.gameObject.SetActive(true);
            (Enemy_Rank as UIReference).refObject.SetData(npcBoss.Value<string>("deckRank").ToLower());
            Enemy_Level.gameObject.SetActive(false);
            Enemy_CountDown.gameObject.SetActive(false);
        }

        // OnContinued repeats this setup when a pushed state, such as MainParty, returns.
        SetMenuAndBackground();
    }

    protected override void OnLeave()
    {
        // Teardown follows OnEnter: the scene named by the static field, then the screen, then
        // coroutines tagged versus, such as the battle animation.
        UnloadScene(battleSceneName);
        PopScreen(UIGroup.Screen);
        Coroutines.Stop(CorutineTag);
    }

    protected override void OnPaused()
    {
    }

    protected override void OnContinued(string prevID)
    {
        SetMenuAndBackground();
    }

    void SetMenuAndBackground()
    {
        GameStateMenu.MenuData data = new GameStateMenu.MenuData();
        // Battle and party get callbacks. Retreat gets none and passes "PopState" as its third
        // argument instead.
        data.AddMenuItem("battle", "sidebar.boss.battle", string.Empty, OnClickBattle);
        data.AddMenuItem("party", "sidebar.chrome.party", null, OnClickParty);
        data.AddMenuItem("retreat", "sidebar.boss.retreat", "PopState");
        ActiveState("menu", data);

        DisableState("Background");
    }

    void OnClickParty(GameStateMenu.MenuDataItem item)
    {
        if (isArena)
        {
            PushState("MainParty", new GameStateBaseParty.PartyParam(DeckProxy.PartyType.ARENA));
        }
        else
        {
            PushState("MainParty", new GameStateBaseParty.PartyParam(DeckProxy.PartyType.QUEST));
        }
    }


    public void OnClickBattle(GameStateMenu.MenuDataItem menu)
    {
        JObject versusData = GetDataStore(DataStoreVersus).GetValue(string.Empty) as JObject;
        // Player battles start at once, with no battle point check.
        if (versusData.Property("player") != null)
        {
            SoundHelper.StopAMB();
            Coroutines.Run(PlayBattleAnim(), CorutineTag);
        }
        else if(versusData.Property("normalBoss") != null || versusData.Property("npcBoss") != null)
        {
            // For bosses, enough BP starts the battle. If maxBP is below totalCost, an OK-only tip
            // is shown with no way to continue. Otherwise an item prompt is pushed.
            if (CheckBP())
            {
                Coroutines.Run(PlayBattleAnim(), CorutineTag);
            }
            else if (PlayerInfoUtil.maxBP < PlayerInfoUtil.totalCost)
            {
                string tip = StringUtil.GetString("deck.saveTip.exceed");
                ConfirmDialogeData confirmData = new ConfirmDialogeData(tip, "Tip", 
                    ConfirmDialogeData.ButtonFlag.OK, delegate(bool yes){});
                PushState("confirmDialoge", confirmData);
            }
            else
            {
                // The callback starts the battle only on a yes answer; a no leaves the screen as
                // it was.
                UseItemConfirmingData confirmData = new UseItemConfirmingData(1, string.Empty, 1, true, delegate(bool yes)
                {
                    if (yes)
                    {
                        Coroutines.Run(PlayBattleAnim(), CorutineTag);
                    }
                });
                PushState("UserItemPrompt", confirmData);
            }
        }
    }

    bool CheckBP()
    {
        JObject versusData = GetDataStore(DataStoreVersus).GetValue(string.Empty) as JObject;
        // A positive costLimit lowers the BP required. With costLimit 20 and totalCost 35, 20 BP
        // is enough; with costLimit 0 the full 35 is needed.
        int costLimit = versusData.Value<int>("costLimit");
        if (costLimit > 0)
        {
            return PlayerInfoUtil.curRealTimeBP >= UnityEngine.Mathf.Min(costLimit, PlayerInfoUtil.totalCost);
        }
        return PlayerInfoUtil.curRealTimeBP >= PlayerInfoUtil.totalCost;
    }

    void OnEnterBattle()
    {
        JObject versusData = GetDataStore(DataStoreVersus).GetValue(string.Empty) as JObject;
        // Boss keys are checked here before player, the reverse of OnEnter's order. A reply with
        // none of the three keys starts nothing.
        if (versusData.Property("normalBoss") != null)
        {
            JObject normalBoss = versusData["normalBoss"] as JObject;
            GameStateBattle.BattlePVE(Util.ParseInt(normalBoss["battleId"]));
        }
        else if (versusData.Property("npcBoss") != null)
        {
            JObject npcBoss = versusData["npcBoss"] as JObject;
            GameStateBattle.BattlePVE(Util.ParseInt(npcBoss["battleId"]));
        }
        else if (versusData.Property("player") != null)
        {
            GameStateBattle.BattlePVP(opponentPlayerID_, bigArenaID_, childArenaID_);
        }
    }

    public override bool OnNetEvent(string id, JToken data)
    {
        switch (id)
        {
            case "getVSInfo":
			case "getVSInfoFTE":
                // Both replies push this state with the reply as OnEnter's data, and the event is
                // reported as handled.
                PushState(StateName, data);
                return true;
        }
        return false;
    }

    void OnSceneStart(SceneController sc)
    {
        Debug.Log("Loading versus scene ok");
    }

    IEnumerator PlayBattleAnim()
    {
        SoundHelper.PlaySFX("UI/Battle/Button");
        // Yields once after the button sound before handing off to the battle state.
        yield return null;
        this.OnEnterBattle();
    }

}

/*
 * Plays the new-player tutorial through the harness, starting from a new-player login whose
 * account name picks the mode; "fte_" accounts run online. Helpers click and then step one frame,
 * read label text or node data by name, and give the top state, the GameStateFTE state and the
 * last body sent for a command. Tests go from the story pages to the faction choice and card
 * description, and through race confirmation to home. Guide steps then highlight a node through
 * ID_ClickArea and report each finished step. Dispose resets the static GameStateFTE.m_bOffline,
 * so the mode does not carry over between tests.
 */
using System;
using System.IO;
using System.Linq;
using FC;
using FC.UI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityPlayer;
using Xunit;

namespace Game.Tests
{
	// The tutorial: story, faction choice, card description, guide steps, unlock stages, Back key.
	public class TutorialTests : IDisposable
	{
		/// <summary>
		/// Read once per run from the newplayer folder next to the default server data.
		/// </summary>
		static readonly string newPlayerLogin = File.ReadAllText(Path.Combine(GameServer.Server.defaultDataDir, "..", "newplayer", "login.json"));

		// A new player whose login names this account; the online tutorial runs for "fte_*".
		static GameHarness NewPlayer(string account, params string[] replies)
		{
			JObject login = JObject.Parse(newPlayerLogin);
			// Sets the account in the login reply's first event; this name decides offline or
			// online.
			login["events"].First["data"]["account"] = account;
			// The harness takes command and reply pairs in one flat array; login comes first, then
			// the caller's pairs.
			var game = new GameHarness(new[] { "login", login.ToString() }.Concat(replies).ToArray());
			game.Boot();
			return game;
		}

		// The reply to the online race choice, with the server's record of stage 1 done up to that step.
		static string RaceReply(int doneUpTo)
		{
			// fteStatus 0 with fteStep doneUpTo tells the game where stage 1 stands, followed by
			// the race event itself.
			return "{\"events\":[{\"id\":\"fteStepData\",\"data\":[{\"fteId\":1,\"fteStep\":" + doneUpTo + ",\"fteStatus\":0}]},{\"id\":\"FTESetRace\",\"data\":{}}]}";
		}

		static void Click(string name)
		{
			Player.Click(name);
			// One frame lets the click's effects reach the scene.
			Engine.Step(Player.FrameTime);
		}

		static string Text(string name)
		{
			GameObject go = Player.Find(name);
			return go == null ? null : go.GetComponent<UILabel>().text;
		}

		static object Data(string name)
		{
			return Player.Find(name).GetComponent<UINode>().data;
		}

		static string Top { get { return Facade.Instance.stateManager.GetTopStateName(); } }

		static GameStateFTE Fte { get { return (GameStateFTE)Facade.Instance.stateManager.GetState(GameStateFTE.StateName); } }

		static JToken Sent(GameHarness game, string cmd)
		{
			return game.server.bodies.Last(b => (string)b["cmd"] == cmd);
		}

		static void ToFactions(GameHarness game)
		{
			while (Top != "FactionSelect") Click("StoryBoard");
		}

		// Story, faction, Confirm, then home with the reply handled.
		static void ChooseRace(GameHarness game, string faction)
		{
			ToFactions(game);
			Click(faction);
			Click("Confirm");
			// chrome is the home state; the wait also covers the reply to the race request.
			game.RunUntil(() => Top == "chrome" && Facade.Instance.apiEndPoint.pending == 0);
		}

		public void Dispose()
		{
			GameStateFTE.m_bOffline = true;
		}

		[Fact]
		public void NewPlayerGoesToTheStoryAndLoadingCloses()
		{
			using var game = new GameHarness("login", newPlayerLogin);
			game.Boot();
			Assert.Equal("StoryBoard", Top);
			game.RunUntil(() => Player.Find("loading") == null);
			Assert.NotNull(Player.Find("StoryBoard/ID_StoryString"));
		}

		/// <summary>
		/// Trace: the first tap finishes typing page 1, the next turns to page 2 while it is still
		/// typing, two taps turn to page 3 and finish it, and the last tap opens the faction
		/// choice.
		/// </summary>
		[Fact]
		public void StoryTypesThreePagesATapFinishesOrTurnsThenFactionChoice()
		{
			using var game = NewPlayer("player1");
			Click("StoryBoard");
			Assert.Equal("The old king is gone.", Text("ID_StoryString"));
			Assert.Equal("Art/FTE/bg/01", Data("ID_BackGround"));
			Click("StoryBoard");
			Assert.Equal("Art/FTE/bg/02", Data("ID_BackGround"));
			Assert.NotEqual("Dark armies gather at the border.", Text("ID_StoryString"));
			game.RunUntil(() => Text("ID_StoryString") == "Dark armies gather at the border.");
			Click("StoryBoard");
			Click("StoryBoard");
			Assert.Equal("Choose your people and fight.", Text("ID_StoryString"));
			Assert.Equal("Art/FTE/bg/03", Data("ID_BackGround"));
			Click("StoryBoard");
			Assert.Equal("FactionSelect", Top);
		}

		[Fact]
		public void FactionChoiceShowsFourFactionsWithTheirCardsAndAClickOpensTheDescription()
		{
			using var game = NewPlayer("player1");
			ToFactions(game);
			string[] shown = new[] { "Human", "Dwarf", "Hobbit", "Elf" }.Select(f => Text(f + "/ID_Name") + " " + Data(f + "/ID_Card")).ToArray();
			Assert.Equal(new[] { "Human ArtOTA/Portrait/14005", "Dwarf ArtOTA/Portrait/24005", "Hobbit ArtOTA/Portrait/14004", "Elf ArtOTA/Portrait/24004" }, shown);
			Click("Hobbit");
			Assert.Equal("CardDesc", Top);
			// Hobbit is faction 2; elsewhere Dwarf sends 1, Human 3 and Elf 4.
			Assert.Equal(2, Facade.Instance.dataStoreManager.GetDataStore(GameStateCardDesc.FactionDesc).GetValue("factionID"));
		}

		[Fact]
		public void CardDescriptionShowsTheCardAndCancelGoesBack()
		{
			using var game = NewPlayer("player1");
			ToFactions(game);
			Click("Elf");
			Assert.Equal("ArtOTA/Portrait/24004", Data("ID_Portait/portrait"));
			string[] labels = { "StarLabel", "ManaLabel", "UpgradeLabel", "HpAtkLabel", "CancelLabel", "ConfirmLabel" };
			Assert.Equal(new[] { "Stars", "Cost", "HP and ATK", "Evolve", "Cancel", "Confirm" }, labels.Select(Text));
			Click("Cancel");
			Assert.Equal("FactionSelect", Top);
			// Cancel pops the description state and removes its screen.
			Assert.Null(Player.Find("CardDesc"));
		}

		[Fact]
		public void OfflineConfirmSetsTheRaceAndGoesHomeWithTheTutorialRunning()
		{
			using var game = NewPlayer("player1");
			ChooseRace(game, "Dwarf");
			Assert.Equal(1, GameStateFTE.FTESelectRace);
			// Offline, the race stays local: Dwarf is race 1, the step report is stage 1 step 30,
			// and no FTESetRace is sent.
			Assert.Equal("{\"fte\":1,\"step\":30}", Sent(game, "fteStep")["data"].ToString(Formatting.None));
			Assert.DoesNotContain("FTESetRace", game.server.requests);
			Assert.True(GameStateFTE.IsOfflineFte);
		}

		[Fact]
		public void OnlineConfirmSendsTheRaceAndTheReplyGoesHome()
		{
			using var game = NewPlayer("fte_t");
			ChooseRace(game, "Human");
			Assert.Equal(3, (int)Sent(game, "FTESetRace")["data"]["race"]);
			Assert.True(GameStateFTE.IsInFte);
			Assert.False(GameStateFTE.IsOfflineFte);
		}

		[Fact]
		public void HomeGuideStep40HighlightsQuestAndItsClickFinishesTheStep()
		{
			using var game = NewPlayer("player1");
			ChooseRace(game, "Dwarf");
			Assert.Equal("Tap Quest.", Text("FTEGuide/ID_GuideMsg"));
			// The click area locks onto the quest menu node and passes its click on; quest then
			// tries to open questmain, which is not registered.
			UINodeLockTarget frame = Player.Find("ID_ClickArea").GetComponent<UINodeLockTarget>();
			Assert.Same(Player.Find("Menu_List/quest"), frame.targetNode.gameObject);
			Click("ID_ClickArea");
			game.RunUntil(() => Facade.Instance.apiEndPoint.pending == 0);
			Assert.Equal(40, (int)Sent(game, "fteStep")["data"]["step"]);
			Assert.Contains("GameState not registered: questmain", game.errors);
			Assert.Null(Player.Find("FTEHighLight"));
			// Step 40 is reported, the highlight is gone, and step 50 is next.
			Assert.Equal(50, Fte.GetNextStep(1).id);
		}

		[Fact]
		public void OnlineStepSendsItsParametersAndTheReplyMovesItOn()
		{
			// The server says stage 1 is done up to 140, and its doGacha reply finishes step 150.
			using var game = NewPlayer("fte_t", "FTESetRace", RaceReply(140),
				"doGacha", "{\"events\":[{\"id\":\"fteStepFinish\",\"data\":{\"fteId\":1,\"fteStep\":150}},{\"id\":\"doGacha\",\"data\":{\"assets\":[]}}]}");
			ChooseRace(game, "Human");
			Player.Click("summon");
			UINode item = Facade.Instance.screensManager.GetUINode("SummonItemGrid[0]");
			// The offer's layer is set before the highlight and checked again after the step, so
			// the guided click must leave it at 3.
			item.layer = 3;
			Engine.Step(Player.FrameTime);
			Assert.Equal("SummonItemGrid[0]:Do_Summon", Player.Find("ID_ClickArea").GetComponent<UINodeLockTarget>().targetID);
			Click("ID_ClickArea");
			game.RunUntil(() => Facade.Instance.apiEndPoint.pending == 0);
			Assert.Equal(3, item.layer);
			// The step id and commit flag travel as string params on the doGacha request itself.
			Assert.Equal("{\"fteId\":\"1\",\"fteStep\":\"150\",\"fteStepCommit\":\"True\"}", Sent(game, "doGacha")["params"].ToString(Formatting.None));
			Assert.Equal(160, Fte.GetNextStep(1).id);
		}

		[Fact]
		public void OfflineSummonReplaysTheReplyFromTheFile()
		{
			using var game = NewPlayer("player1");
			ChooseRace(game, "Human");
			Click("summon");
			Click("Do_Summon");
			game.RunUntil(() => Facade.Instance.apiEndPoint.pending == 0);
			// Offline, the reply comes from the file instead of the server, and only step 150 is
			// reported.
			Assert.DoesNotContain("doGacha", game.server.requests);
			Assert.Equal(GameStateSummonAnimation.StateName, Top);
			Assert.Equal(150, (int)Sent(game, "fteStep")["data"]["step"]);
		}

		/// <summary>
		/// A levelUP event at level 5 opens stage 2 at step 1010 with no guide text; at level 10 it
		/// opens stage 3 at 2000 with a message.
		/// </summary>
		[Theory]
		[InlineData(5, 2, 1010, null)]
		[InlineData(10, 3, 2000, "Your third party is open.")]
		public void LevelUpUnlocksStartStages2And3(int level, int stage, int next, string guide)
		{
			using var game = NewPlayer("player1", "levelUpProbe", "{\"events\":[{\"id\":\"levelUP\",\"data\":{\"rewards\":[]}}]}");
			ChooseRace(game, "Elf");
			Facade.Instance.dataStoreManager.GetDataStore("playerinfo").SetValue("level", level);
			Facade.Instance.SendRequest(Facade.Instance.GetRequest("levelUpProbe"));
			game.RunUntil(() => Player.Find("lv_main") != null);
			Click("lv_main");
			Assert.Equal(next, Fte.GetNextStep(stage).id);
			Assert.Equal(guide, Text("FTEGuide/ID_GuideMsg"));
		}

		[Theory]
		[InlineData(true)]
		[InlineData(false)]
		public void BackDoesNothingWhileTheTutorialRuns(bool newPlayer)
		{
			using var game = newPlayer ? NewPlayer("player1") : new GameHarness();
			if (newPlayer) ChooseRace(game, "Dwarf"); else game.Boot();
			game.RunUntil(() => Top == "chrome");
			// Back is ignored while the tutorial runs; otherwise it asks with a confirm dialog.
			Input.Press(KeyCode.Escape);
			Engine.Step(Player.FrameTime);
			Assert.Equal(newPlayer ? "chrome" : "confirmDialoge", Top);
		}

		/// <summary>
		/// Next step after doneUpTo: 130 is triggered by the chrome state and is highlighted at
		/// once, 140 by the summon state, and 50 by the ShowAreaList event.
		/// </summary>
		[Theory]
		[InlineData(130, "chrome", "Menu_List[0]")]
		[InlineData(140, "summon", "SummonItemGrid[0]:Do_Summon")]
		[InlineData(50, "ShowAreaList", "quest_level_1_1_0")]
		public void AStateOrAnEventStartsTheNextStepThatItTriggers(int doneUpTo, string trigger, string highlight)
		{
			using var game = NewPlayer("fte_t", "FTESetRace", RaceReply(doneUpTo));
			ChooseRace(game, "Human");
			Assert.Equal(trigger == "chrome" ? highlight : null, Player.Find("ID_ClickArea")?.GetComponent<UINodeLockTarget>().targetID);
			// Triggers that name a registered state are entered; the others are sent as tutorial
			// events.
			if (Facade.Instance.stateManager.GetState(trigger) != null) FC.State.GameState.GotoState(trigger);
			else Facade.Instance.emitter.Emit<object>(GameStateFTE.FTE_Event, trigger);
			Assert.Equal(highlight, Player.Find("ID_ClickArea").GetComponent<UINodeLockTarget>().targetID);
		}

		[Fact]
		public void AStageFinishesWithItsLastStep()
		{
			using var game = NewPlayer("player1");
			ChooseRace(game, "Elf");
			// This event starts stage 3's last step; tapping the guide completes the stage with
			// race 4 (Elf), and the tutorial remains active.
			Facade.Instance.emitter.Emit<object>(GameStateFTE.FTE_Event, "UnlockThirdSquad");
			Click("FTEGuide");
			game.RunUntil(() => Facade.Instance.apiEndPoint.pending == 0);
			Assert.Equal("{\"fteId\":3,\"race\":4}", Sent(game, "completeFTE")["data"].ToString(Formatting.None));
			Assert.Null(Fte.GetNextStep(3));
			Assert.True(GameStateFTE.IsInFte);
		}

		// An online player who chose a race comes back; the login reply's fteStepData says step 140 of stage 1.
		[Fact]
		public void AReturningOnlinePlayerResumesAfterTheirStep()
		{
			JObject login = JObject.Parse(File.ReadAllText(Path.Combine(GameServer.Server.defaultDataDir, "login.json")));
			login["events"].First["data"]["account"] = "fte_t";
			// Replaces the login reply's second event data with a stage 1 record at step 140.
			login["events"][1]["data"] = JArray.Parse("[{\"fteId\":1,\"fteStep\":140,\"fteStatus\":0}]");
			using var game = new GameHarness("login", login.ToString());
			game.Boot();
			game.RunUntil(() => Top == "chrome" && Facade.Instance.apiEndPoint.pending == 0);
			Assert.False(GameStateFTE.IsOfflineFte);
			Assert.Equal(150, Fte.GetNextStep(1).id);
			// No highlight at home; step 150 waits for the summon screen.
			Assert.Null(Player.Find("ID_ClickArea")?.GetComponent<UINodeLockTarget>().targetID);
			Click("summon");
			Assert.Equal("SummonItemGrid[0]:Do_Summon", Player.Find("ID_ClickArea").GetComponent<UINodeLockTarget>().targetID);
		}

		[Fact]
		public void Stage1CompletingSendsCompleteFTE()
		{
			// Step 260 done leaves only the last step; its click sends completeFTE and fteRecord
			// and ends the tutorial.
			using var game = NewPlayer("fte_t", "FTESetRace", RaceReply(260));
			ChooseRace(game, "Human");
			Assert.Equal("Well done!", Text("FTEGuide/ID_GuideMsg"));
			Click("ID_ClickArea");
			game.RunUntil(() => Facade.Instance.apiEndPoint.pending == 0);
			Assert.Equal("{\"fteId\":1}", Sent(game, "completeFTE")["data"].ToString(Formatting.None));
			Assert.Contains("fteRecord", game.server.requests);
			Assert.False(GameStateFTE.IsInFte);
		}
	}
}

/*
 * Tests the guild-boss selection, its battle ranking, the boss list and the boss-appear popup.
 * Each screen is opened by pushing its state right after boot rather than by clicking through
 * menus. Checks look up UI nodes by screen id through the screens manager and compare their text,
 * data, progress and visibility. Canned getVSInfo and getBossList replies supply the figures, and
 * one test rewrites a reply file on disk so that the next request returns new data.
 */
using System.IO;
using FC;
using FC.State;
using FC.UI;
using UnityPlayer;
using Xunit;

namespace Game.Tests
{
	// The guild boss, its battle ranking, the dragon-king boss list and the boss-appear popup (entered as the host's call does).
	public class GuildBossTests
	{
		/// <summary>
		/// In the versus reply the boss has HP 100 of maxHP 400, which gives the 0.25 enemy bar. A
		/// downCountInt of 0 keeps its countdown hidden.
		/// </summary>
		const string BossVersus = "{\"events\":[{\"id\":\"getVSInfo\",\"data\":{\"self\":{\"deckRank\":\"B\",\"hero\":{\"HP\":4100}},"
			+ "\"normalBoss\":{\"bossId\":120020,\"level\":20,\"battleId\":502,\"downCountInt\":0,\"downCount\":\"\",\"hero\":{\"id\":120020,\"HP\":100,\"maxHP\":400}},\"costLimit\":1}}]}";

		/// <summary>
		/// Ids name a list entry and child, as in "BossList[1]:portrait". These helpers are
		/// internal so that other test classes can reuse them.
		/// </summary>
		internal static UINode Ui(string id) { return Facade.Instance.screensManager.GetUINode(id); }
		internal static string Text(string id) { return ((UILabel)Ui(id)).text; }
		/// <summary>
		/// A missing node reads as not shown, so asserting false passes both for a hidden node and
		/// for an absent one.
		/// </summary>
		internal static bool Shown(string id) { UINode n = Ui(id); return n != null && n.gameObject.activeInHierarchy; }
		/// <summary>
		/// Scopes the lookup to one screen, for ids such as DropScrollList that exist on more than
		/// one screen.
		/// </summary>
		internal static UINode In(string screen, string id) { return Player.Find(screen).GetComponent<UIScreen>().GetUINode(id); }

		static GameHarness Enter(string state, params string[] replies)
		{
			var game = new GameHarness(replies);
			game.Boot();
			// Pushes the state directly after boot, then waits for its requests and one more
			// second of player time so the screen is built.
			GameState.PushState(state);
			game.RunUntil(() => Facade.Instance.apiEndPoint.pending == 0);
			Player.Wait(1f);
			return game;
		}

		[Fact]
		public void GuildBossSelectShowsFigureDropsCostAndBattlesAsVersusPVE()
		{
			using var game = Enter("GuildSummonBoss", "getVSInfo", BossVersus);
			Assert.Equal(new[] { "Frost Drake", "Stone Giant", "Dragon King" }, new[] { Text("BossList[0]:BossName"), Text("BossList[1]:BossName"), Text("BossList[2]:BossName") });
			Assert.Equal("Cards/126_126/120020", Ui("BossList[1]:portrait").data);
			Assert.False(Shown("ModelPanel"));

			// Picking boss[2] opens the model panel with its figure, 4 drops and a cost of 3, but
			// no battle button.
			Player.Click("boss[2]");
			Assert.True(Shown("ModelPanel"));
			Assert.Equal("ArtOTA/Figure/130020", Ui("Model:figure").data);
			Assert.Equal(4, ((UIGrid)Ui("DropScrollList")).count);
			Assert.Equal("3", Text("CostCount"));
			Assert.False(Shown("BattleButton"));

			// Switching to boss[1] moves the arrow, changes the cost to 2 and sets the cost icon's
			// data to 2.
			Player.Click("boss[1]");
			Assert.True(Shown("BossList[1]:Arrow"));
			Assert.False(Shown("BossList[2]:Arrow"));
			Assert.False(Shown("BossList[0]:Selected"));
			Assert.Equal("Raid", Text("BattleTip"));
			Assert.Equal("2", Text("CostCount"));
			Assert.Equal(2, Ui("CostSprite:costIcon").data);

			Player.Click("BattleButton");
			game.RunUntil(() => Player.Find("versus") != null);
			// The battle request for this boss carries battleId 0, even though the reply lists
			// 502.
			Assert.Equal(0, (int)game.server.bodies.FindLast(b => (string)b["cmd"] == "getVSInfo")["data"]["battleId"]);
			Assert.Equal("Battle_plain", GameStateVersus.battleSceneName);
			Assert.Equal("Stone Giant", Text("ID_Name_Enemy"));
			Assert.Equal(0.25f, ((UIProgressBar)Ui("ID_HP_Progress_Enemy")).progress);
			Assert.Equal("20", Text("ID_BossLevel"));
			Assert.False(Shown("ID_CountDown"));

			Player.Click("retreat");
			Player.Click("HomeButton");
			Assert.Equal("chrome", Facade.Instance.stateManager.GetTopStateName());
			Assert.Null(Player.Find("GuildSummonBoss"));
		}

		[Theory]
		[InlineData(0, "Ready", false)]
		[InlineData(1, null, true)]
		[InlineData(2, "00:03:19", false)]
		public void BossStatusShowsTextOrHpBar(int index, string text, bool bar)
		{
			using var game = Enter("GuildSummonBoss");
			string item = "BossList[" + index + "]:";
			Assert.Equal(bar, Shown(item + "BossBlood"));
			Assert.Equal(text != null, Shown(item + "BossStatus"));
			// Row 1's bar is 0.2 × (1 + 1) = 0.4. Rows 0 and 2 show text instead: "Ready" for row
			// 0 and a countdown for row 2.
			if (bar) Assert.Equal(0.2f * (index + 1), ((UIProgressBar)Ui(item + "BossBlood")).progress, 3);
			if (text != null) Assert.StartsWith(text, Text(item + "BossStatus"));
			Assert.Equal(index, Ui(item + "StatusBg").data);
			// After 10 s the "00:03:19" countdown of row 2 must have dropped into "00:03:0x".
			Player.Wait(10f);
			if (index == 2) Assert.StartsWith("00:03:0", Text(item + "BossStatus"));
		}

		[Fact]
		public void BattleRankingShowsRowsMyselfAndDropsAndCloses()
		{
			using var game = Enter("GuildSummonBoss");
			Player.Click("DetailButton");
			Assert.Equal(5, ((UIGrid)Ui("DetailScrollList")).count);
			Assert.Equal("3", Text("DetailScrollList[2]:Index"));
			Assert.Equal("3000", Text("DetailScrollList[2]:Damage"));
			Assert.Equal("Cards/126_126/23005", Ui("DetailScrollList[2]:icon").data);
			Assert.Equal("Tester", Text("Myself:Name"));
			Assert.Equal("2210", Text("Myself:Point"));
			// Uses In because DropScrollList also exists on the GuildSummonBoss screen underneath.
			Assert.Equal(4, ((UIGrid)In("GuildSummonBattleDetail", "DropScrollList")).count);
			Assert.False(Shown("Info"));
			// The ranking opens over the boss screen without replacing it, and closing it leaves
			// GuildSummonBoss on top.
			Assert.NotNull(Player.Find("GuildSummonBoss/BossList"));

			Player.Click("CloseButton");
			Assert.Null(Player.Find("GuildSummonBattleDetail"));
			Assert.Equal("GuildSummonBoss", Facade.Instance.stateManager.GetTopStateName());
		}

		static string BossList(int dieTime)
		{
			// The first boss has downCount "-1" and dieTime 0, which shows as "Undying". The
			// second boss dies at the given dieTime and has level 30.
			return "{\"events\":[{\"id\":\"getBossList\",\"data\":{\"bosses\":["
				+ "{\"bossId\":\"110020\",\"cardId\":110020,\"battleId\":501,\"downCount\":\"-1\",\"dieTime\":0,\"level\":\"10\",\"battles\":\"3\"},"
				+ "{\"bossId\":\"130020\",\"cardId\":130020,\"battleId\":503,\"downCount\":\"60\",\"dieTime\":" + dieTime + ",\"level\":\"30\",\"battles\":\"0\"}]}}]}";
		}

		[Fact]
		public void BossListShowsRowsSelectsTheLastAndBattlesTheChosenBoss()
		{
			// The second boss dies in 3600 s, so its label starts "00:59:". The last row starts
			// out selected.
			using var game = Enter(BossListState.StateName, "getBossList", BossList(FC.Time.Now + 3600));
			Assert.Equal("Frost Drake", Text("BossList[0]:boss_bossname"));
			Assert.Equal("10", Text("BossList[0]:boss_levelValue"));
			Assert.Equal("3", Text("BossList[0]:boss_battle_val"));
			Assert.Equal("Cards/126_126/110020", Ui("BossList[0]:boss_list_avtar").data);
			Assert.Equal("Undying", Text("BossList[0]:boss_time"));
			Assert.StartsWith("00:59:", Text("BossList[1]:boss_time"));
			Assert.True(Shown("BossList[1]:boss_selected"));
			Assert.False(Shown("BossList[0]:boss_selected"));

			Player.Click("boss[0]");
			Assert.True(Shown("BossList[0]:boss_selected"));
			Assert.False(Shown("BossList[1]:boss_selected"));

			Player.Click("boss_battle[1]");
			game.RunUntil(() => Player.Find("versus") != null);
			// The battle button in row 1 sends that boss's battleId, 503.
			Assert.Equal(503, (int)game.server.bodies.FindLast(b => (string)b["cmd"] == "getVSInfo")["data"]["battleId"]);
		}

		[Fact]
		public void EndOfACountdownAsksForTheListAgainAndTheReplyRefreshesIt()
		{
			// The second boss's countdown ends after 3 s. Before that, only one getBossList has
			// been sent.
			using var game = Enter(BossListState.StateName, "getBossList", BossList(FC.Time.Now + 3));
			Assert.Single(game.server.requests.FindAll(r => r == "getBossList"));
			// Replaces the reply on disk so the next getBossList returns level 31 and a 600 s
			// countdown. The label change then proves that the refresh used the new reply.
			File.WriteAllText(Path.Combine(game.server.dataDirs[0], "getBossList.json"), BossList(FC.Time.Now + 600).Replace("\"level\":\"30\"", "\"level\":\"31\""));
			game.RunUntil(() => Text("BossList[1]:boss_levelValue") == "31");
			Assert.Equal(2, game.server.requests.FindAll(r => r == "getBossList").Count);
			// Allows either "00:10:00" or "00:09:5x", depending on how much time passed before the
			// check.
			Assert.Matches("^00:(10:00|09:5)", Text("BossList[1]:boss_time"));
			Player.Click("boss_battle[1]");
			game.RunUntil(() => Player.Find("versus") != null);
		}

		[Fact]
		public void BossAppearPopupShowsAndCloses()
		{
			using var game = new GameHarness();
			game.Boot();
			// Activates the popup over whatever boot left showing. Closing it must leave chrome in
			// place.
			GameState.ActiveState(BossAppearState.StateName);
			Assert.NotNull(Player.Find("bossappear/closeButton"));
			Assert.NotNull(Player.Find("bossappear/battleButton"));
			Player.Click("closeButton");
			Assert.Null(Player.Find("bossappear"));
			Assert.NotNull(Player.Find("chrome"));
		}
	}
}

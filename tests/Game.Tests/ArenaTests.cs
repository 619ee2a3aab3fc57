using System.Collections.Generic;
using System.IO;
using FC;
using FC.DS;
using FC.State;
using FC.UI;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityPlayer;
using Xunit;
using static Game.Tests.GuildBossTests;

namespace Game.Tests
{
	// The arena: lobby, entering, the arena room, the rival refresh and the versus screen.
	public class ArenaTests
	{
		/// <summary>
		/// Splices cost and limit in as raw JSON, so callers pass JSON text such as "null", "[]" or
		/// an array. For example, Arena(1, 4, cost, "[]") gives an arena with childId 1,
		/// arenaStatus 4 and that cost array.
		/// </summary>
		static string Arena(int child, int status, string cost, string limit)
		{
			return "{\"childId\":" + child + ",\"name\":\"Arena " + child + "\",\"playerCount\":9,\"downCount\":3600,\"arenaStatus\":" + status
				+ ",\"cost\":" + cost + ",\"limit\":" + limit + "}";
		}

		/// <summary>
		/// Wraps the given child arenas in a getBigArena event whose big arena id is 1.
		/// </summary>
		static string BigArena(params string[] arenas)
		{
			return "{\"events\":[{\"id\":\"getBigArena\",\"data\":{\"bigArenaId\":1,\"children\":[" + string.Join(",", arenas) + "]}}]}";
		}

		/// <summary>
		/// The room text is inserted inside the smallArena object just before its closing brace, so
		/// it must be empty or start with a comma, as in ",\"chainEnd\":1800". The single rival,
		/// uid 20002 with leader 12001, is what RoomShowsStandingAndRivalsAndItsMenuWorks later
		/// finds in getVSInfo and on the rival card.
		/// </summary>
		static string RoomReply(string room, string rivalCost)
		{
			return "{\"events\":[{\"id\":\"enterSmallArena\",\"data\":{\"smallArena\":{\"childId\":1,\"name\":\"Novice Arena\",\"points\":120,\"rank\":-1,\"win\":5,\"fail\":2,"
				+ "\"streak\":3,\"streakBonus\":15,\"downCount\":90000,\"canRefresh\":1,\"refreshGems\":10" + room + "},"
				+ "\"rivals\":[{\"uid\":\"20002\",\"leader\":\"12001\",\"cost\":" + rivalCost + "}]}}]}";
		}

		static GameHarness Lobby(params string[] replies)
		{
			var game = new GameHarness(replies);
			game.Boot();
			game.RunUntil(() => Player.Find("arena") != null);
			Player.Click("arena");
			game.RunUntil(() => Player.Find("arenaLobby") != null);
			return game;
		}

		/// <summary>
		/// Waits for the endpoint's pending count to reach zero as well as for the smallArena
		/// object. Without this, a test could read the room before the enterSmallArena exchange has
		/// finished.
		/// </summary>
		static GameHarness Room(params string[] replies)
		{
			GameHarness game = Lobby(replies);
			Player.Click("EnterSmallArena");
			game.RunUntil(() => Player.Find("smallArena") != null && Facade.Instance.apiEndPoint.pending == 0);
			return game;
		}

		/// <summary>
		/// Registers a LogState under the given state name and hands back its log. Entering that
		/// state then adds entries, for example one starting "MainParty:enter".
		/// </summary>
		internal static List<string> Record(string state)
		{
			var log = new List<string>();
			Facade.Instance.stateManager.RegisterState(new LogState(state, log));
			return log;
		}

		/// <summary>
		/// Runs on the harness's default data, with no reply overrides.
		/// </summary>
		[Fact]
		public void LobbyListsArenasAndShowsTheSelectedOnesStatus()
		{
			using var game = Lobby();
			Assert.Equal(new[] { "Novice Arena", "Ticket Arena", "Elite Arena" }, new[] { Text("ArenaList[0]:ArenaName"), Text("ArenaList[1]:ArenaName"), Text("ArenaList[2]:ArenaName") });
			Assert.True(Shown("ArenaList[0]:SelectedMask"));
			Assert.False(Shown("ArenaList[1]:SelectedMask"));
			Assert.Equal("Level 1-99", Text("req1"));
			Assert.False(Shown("req2"));
			Assert.Equal("ArtOTA/Figure/24005", Ui("TopCard:card").data);
			Assert.True(Shown("EnterSmallArena"));
			Assert.Equal(new[] { "4300", "2050", "2", "e" }, new[] { Text("HpValue"), Text("AtkValue"), Text("TicketValue"), ((UISpriteAtlas)Ui("RankValueIcon")).spriteName });

			// The [1] index takes the second active GameObject matching the path ArenaList/item.
			// That second arena has a ticket cost, so the free Enter button gives way to
			// NeedPayEnter.
			Player.Click("ArenaList/item[1]");
			Assert.True(Shown("ArenaList[1]:SelectedMask"));
			Assert.False(Shown("EnterSmallArena"));
			Assert.True(Shown("NeedPayEnter"));
			Assert.Equal("1", Text("TicketCost"));
			Assert.Equal("Item.3", Ui("ResourceIcon:icon").data);

			Player.Click("ArenaList/item[2]");
			Assert.True(Shown("PreOpenPanel"));
			Assert.False(Shown("NeedPayEnter"));
			Assert.Equal("01:00:00", Text("DownCountLabel"));
			// Two seconds is 60 fixed frames, which takes the countdown from 01:00:00 to 00:59:58.
			Player.Wait(2f);
			Assert.Equal("00:59:58", Text("DownCountLabel"));

			// Clicking the expired panel replaces the list with a single past arena, "Last
			// Season".
			Player.Click("ExpiredPanel");
			Assert.Equal(1, ((UIGrid)Ui("ArenaList")).count);
			Assert.Equal("Last Season", Text("ArenaList[0]:ArenaName"));
		}

		[Fact]
		public void RequirementsShowRedWhenUnmetAndBarTheEntry()
		{
			// Two requirements: a Clan range of 2 to 2, which the assertions show as met (green),
			// and a locked CustomBossAllowed list, which shows as unmet (red) and blocks entry.
			string limit = "[{\"type\":\"Clan\",\"min\":2,\"max\":2,\"locked\":false},{\"type\":\"CustomBossAllowed\",\"parameters\":[\"14005\",\"24004\"],\"locked\":true}]";
			using var game = Lobby("getBigArena", BigArena(Arena(1, 1, "null", limit)));
			Assert.Equal("Druid only", Text("req1"));
			Assert.Equal(Color.green, Ui("req1").color);
			Assert.Equal("Cards: Sir Aldric,Elf Ranger", Text("req2"));
			Assert.Equal(Color.red, Ui("req2").color);
			Assert.False(Shown("EnterCheck"));
			Player.Click("EnterSmallArena");
			// Once every request has settled, no enterSmallArena must be among them, because the
			// unmet requirement stops the click.
			game.RunUntil(() => Facade.Instance.apiEndPoint.pending == 0);
			Assert.DoesNotContain("enterSmallArena", game.server.requests);
		}

		/// <summary>
		/// Row 0 is the free arena, entered through EnterSmallArena. Row 1 costs a ticket and is
		/// entered through NeedPayEnter. Either way, the request must carry big arena 1 and the
		/// row's childId.
		/// </summary>
		[Theory]
		[InlineData("ArenaList/item[0]", 1)]
		[InlineData("ArenaList/item[1]", 2)]
		public void EnterSendsEnterSmallArenaForAFreeArenaOrOneThePlayerCanPay(string row, int child)
		{
			using var game = Lobby();
			Player.Click(row);
			Player.Click(child == 1 ? "EnterSmallArena" : "NeedPayEnter");
			game.RunUntil(() => Player.Find("smallArena") != null);
			Assert.Equal(1, (int)game.Sent("enterSmallArena")["bigArena"]);
			Assert.Equal(child, (int)game.Sent("enterSmallArena")["childArena"]);
			Assert.Null(Player.Find("arenaLobby"));
		}

		/// <summary>
		/// Each cost is tried both from the lobby and from the room's Battle button. Type 1 with
		/// subType 3, count 5, opens the item prompt, which expects "2/5" owned. Type 3 with
		/// subType 6, count 1000, sends only payouts. Type 3 with subType 4, count 99999, ends in
		/// the "Not enough gold." dialog.
		/// </summary>
		[Theory]
		[InlineData(false, "1", "3", 5, "UserItemPrompt")]
		[InlineData(false, "3", "6", 1000, "payouts")]
		[InlineData(false, "3", "4", 99999, "Not enough gold.")]
		[InlineData(true, "1", "3", 5, "UserItemPrompt")]
		[InlineData(true, "3", "6", 1000, "payouts")]
		[InlineData(true, "3", "4", 99999, "Not enough gold.")]
		public void ACostThePlayerCannotPayGoesToItemPromptGemsOrGoldDialog(bool room, string type, string subType, int count, string expect)
		{
			string cost = "[{\"type\":\"" + type + "\",\"subType\":\"" + subType + "\",\"count\":" + count + "}]";
			using var game = room ? Room("enterSmallArena", RoomReply("", cost)) : Lobby("getBigArena", BigArena(Arena(1, 4, cost, "[]")));
			// Only requests sent after the click are compared, so the requests made by booting and
			// navigating do not count.
			int sent = game.server.requests.Count;
			Player.Click(room ? "Battle" : "NeedPayEnter");
			game.RunUntil(() => Facade.Instance.apiEndPoint.pending == 0);
			List<string> requests = game.server.requests.GetRange(sent, game.server.requests.Count - sent);
			// In none of the cases may the entering or versus request go out, because the cost is
			// not paid yet.
			Assert.DoesNotContain(room ? "getVSInfo" : "enterSmallArena", requests);
			if (expect == "payouts") Assert.Equal(new[] { "payouts" }, requests);
			else if (expect == "UserItemPrompt") Assert.Equal("2/" + count, Text("ItemOwned"));
			else Assert.Equal(expect, Text("ConfirmDialoge_Desc"));
		}

		[Fact]
		public void RoomShowsStandingAndRivalsAndItsMenuWorks()
		{
			// chainEnd 1800 seconds shows as 00:30:00 in red. Rank -1 in the reply is expected to
			// read "0".
			using var game = Room("enterSmallArena", RoomReply(",\"chainEnd\":1800", "[]"));
			Assert.Equal(new[] { "Novice Arena", "120", "0", "5", "2", "Streak 3", "+15%" },
				new[] { Text("ArenaName"), Text("MightValue"), Text("RankValue"), Text("VictoryValue"), Text("DefeatValue"), Text("StreakValue"), Text("StreakBonus") });
			Assert.Equal("00:30:00", Text("StreakTimer"));
			Assert.Equal(Color.red, Ui("StreakTimer").color);
			// downCount 90000 seconds is 1d 01:00:00, so a little over a second later the period
			// label should read 1d 00:59:59.
			Player.Wait(1.1f);
			Assert.Equal("1d 00:59:59", Text("PeroidValue"));
			Assert.Equal("ArtOTA/Figure/12001", Ui("RivalList[0]:card").data);

			Player.Click("Battle");
			game.RunUntil(() => Player.Find("versus") != null);
			// The versus request carries the rival's uid and the room's big and child arena ids.
			Assert.Equal(new[] { "20002", "1", "1" }, new[] { (string)game.Sent("getVSInfo")["player"], (string)game.Sent("getVSInfo")["bigArena"], (string)game.Sent("getVSInfo")["childArena"] });
			Player.Click("retreat");
			Assert.NotNull(Player.Find("smallArena"));

			Player.Click("AddStreak1Day");
			Assert.Equal("Item/9", Ui("ItemIcon").data);
			Player.Click("CancelBtn");
			Player.Click("ladder");
			game.RunUntil(() => game.Sent("getArenaRankList") != null);
			Assert.Equal(1, (int)game.Sent("getArenaRankList")["bigArena"]);
			Player.Click("refresh");
			Assert.NotNull(Player.Find("SmallArenaRefresh"));
			Player.Click("CloseBtn");
			Player.Click("back");
			game.RunUntil(() => Player.Find("arenaLobby") != null);
		}

		[Fact]
		public void FreeRefreshRedrawsTheRoomAndKeepsItsBigArena()
		{
			using var game = Room();
			// the room asks for itself again when the dialog closes: the server now holds the new rivals
			string refreshed = File.ReadAllText(Path.Combine(GameServer.Server.defaultDataDir, "refreshSmallArena.json"));
			// The event id inside the refreshed reply is renamed so the file answers as
			// enterSmallArena. Its path comes from the harness's first data directory.
			File.WriteAllText(Path.Combine(game.server.dataDirs[0], "enterSmallArena.json"), refreshed.Replace("\"refreshSmallArena\"", "\"enterSmallArena\""));
			Player.Click("refresh");
			Assert.Equal("Refresh your rivals for free.", Text("TipDesc"));
			Assert.Equal("0", Text("GemNum"));
			Player.Click("Refresh");
			// Waiting for the first rival's name to become Tristan shows that the room was drawn
			// again from the new reply.
			game.RunUntil(() => Facade.Instance.apiEndPoint.pending == 0 && Text("RivalList[0]:RivalName") == "Tristan");
			Assert.Equal(1, (int)game.Sent("refreshSmallArena")["bigArena"]);
			Assert.Null(Player.Find("SmallArenaRefresh"));
			// The ladder request after the redraw still names big arena 1, which shows the
			// refreshed room kept its big arena.
			Player.Click("ladder");
			game.RunUntil(() => game.Sent("getArenaRankList") != null);
			Assert.Equal(1, (int)game.Sent("getArenaRankList")["bigArena"]);
		}

		[Theory]
		[InlineData(10, "refreshSmallArena")]
		[InlineData(1000, "payouts")]
		public void RefreshBeforeTheCooldownCostsGems(int gems, string sent)
		{
			// The last refresh was 100 seconds ago with a 600-second cooldown. That leaves 500
			// seconds, or 00:08:20; the pattern also accepts :19 in case a second passes before
			// the tip is read.
			string room = ",\"refreshTime\":600,\"timestamp\":" + (FC.Time.Now - 100) + ",\"refreshGems\":" + gems;
			using var game = Room("enterSmallArena", RoomReply(room, "[]"));
			Player.Click("refresh");
			Assert.Matches("^Free refresh in 00:08:(20|19), or pay gems now.$", Text("TipDesc"));
			Assert.Equal(gems.ToString(), Text("GemNum"));
			// With 10 gems, the paid refresh goes through as refreshSmallArena. With 1000 gems,
			// only payouts is sent and the refresh is not.
			int before = game.server.requests.Count;
			Player.Click("Refresh");
			game.RunUntil(() => Facade.Instance.apiEndPoint.pending == 0 && Player.Find("SmallArenaRefresh") == null);
			List<string> requests = game.server.requests.GetRange(before, game.server.requests.Count - before);
			Assert.Contains(sent, requests);
			Assert.DoesNotContain(sent == "payouts" ? "refreshSmallArena" : "payouts", requests);
		}

		/// <summary>
		/// This is only the opening of a getVSInfo reply. Each case appends its enemy object and
		/// closes it with "}}]}". The self deckRank B is expected to show as sprite "b".
		/// </summary>
		const string Self = "{\"events\":[{\"id\":\"getVSInfo\",\"data\":{\"self\":{\"deckRank\":\"B\",\"hero\":{\"HP\":4100}},";

		/// <summary>
		/// The enemy bar is HP over maxHP: 20000/80000 gives 0.25 and 300/600 gives 0.5. The player
		/// case has no maxHP and expects a full bar of 1. Only the normal boss shows a level and a
		/// timer.
		/// </summary>
		[Theory]
		[InlineData("\"player\":{\"deckRank\":\"A\",\"hero\":{\"id\":14005,\"HP\":4600}}", "Sir Aldric", "4600", 1f, true, false, "\"player\": \"20001\"")]
		[InlineData("\"normalBoss\":{\"bossId\":130020,\"level\":30,\"battleId\":503,\"downCountInt\":600,\"downCount\":\"00:10:00\",\"hero\":{\"HP\":20000,\"maxHP\":80000}}", "Dragon King", "20000", 0.25f, false, true, "\"battleId\": 503")]
		[InlineData("\"npcBoss\":{\"deckRank\":\"S\",\"battleId\":504,\"hero\":{\"id\":24004,\"HP\":300,\"maxHP\":600}}", "Elf Ranger", "300", 0.5f, true, false, "\"battleId\": 504")]
		public void VersusShowsBothSidesAndBattleStartsIt(string enemy, string name, string hp, float bar, bool rank, bool level, string started)
		{
			using var game = new GameHarness("getVSInfo", Self + enemy + "}}]}");
			game.Boot();
			List<string> battle = Record(GameStateBattle.StateName);
			List<string> party = Record("MainParty");
			// Both boss cases are opened with id 503, yet the npcBoss case expects battleId 504 in
			// the started battle, so the expected id follows the reply's battleId.
			if (enemy.StartsWith("\"player\"")) GameStateVersus.BattleVersusPVP("20001", "1", "1"); else GameStateVersus.BattleVersusPVE(503);
			game.RunUntil(() => Player.Find("versus") != null);
			Assert.Equal(new[] { "Player", "4100", name, hp }, new[] { Text("ID_Name_Self"), Text("ID_HP_Self"), Text("ID_Name_Enemy"), Text("ID_HP_Enemy") });
			Assert.Equal("b", Ui("ID_Rank_Self:rank").data);
			Assert.Equal(bar, ((UIProgressBar)Ui("ID_HP_Progress_Enemy")).progress);
			Assert.Equal(rank, Shown("ID_Rank_Enemy"));
			Assert.Equal(level, Shown("ID_BossLevel"));
			Assert.Equal(level, Shown("ID_Time"));
			if (level) Assert.Equal("30", Text("ID_BossLevel"));

			Player.Click("party");
			Assert.StartsWith("MainParty:enter", Assert.Single(party));
			// Leaves the party state again, so that the battle button is clicked on the versus
			// screen.
			Facade.Instance.stateManager.PopState();
			Player.Click("battle");
			game.RunUntil(() => battle.Count > 0);
			Assert.Contains(started, battle[0]);
		}

		/// <summary>
		/// The reply sets costLimit 0. With 9 of 15 BP, the battle starts without an item. With 0
		/// of 15, a BP item is offered and accepted through OKBtn. With a maximum of 8, the cost
		/// dialog appears instead.
		/// </summary>
		[Theory]
		[InlineData(9, 15, null)]
		[InlineData(0, 15, "itemUse")]
		[InlineData(0, 8, "Your party costs more BP than your maximum.")]
		public void BossBattleChecksBPAgainstTheTeamCost(int curBP, int maxBP, string expect)
		{
			using var game = new GameHarness("getVSInfo", Self + "\"npcBoss\":{\"deckRank\":\"S\",\"battleId\":504,\"hero\":{\"id\":24004,\"HP\":300,\"maxHP\":600}},\"costLimit\":0}}]}");
			game.Boot();
			DataStore info = GameState.GetDataStore("playerinfo");
			info.SetValue("curBP", curBP);
			info.SetValue("maxBP", maxBP);
			info.SetValue("bptime", FC.Time.Now);
			List<string> battle = Record(GameStateBattle.StateName);
			GameStateVersus.BattleVersusPVE(504);
			game.RunUntil(() => Player.Find("versus") != null);
			Player.Click("battle");
			// Half a second of frames before any OKBtn click, so the item dialog has been opened.
			Player.Wait(0.5f);
			if (expect == "itemUse") Player.Click("OKBtn");
			game.RunUntil(() => Facade.Instance.apiEndPoint.pending == 0);
			// A battle is expected to start in every case except the one whose expected text is
			// the error message ending in a full stop. That includes the item case, once the item
			// is used.
			Assert.Equal(expect != null && expect.EndsWith("."), battle.Count == 0);
			if (expect == "itemUse") Assert.Equal(PropertyUtil.bpItemID, (int)game.Sent("itemUse")["itemId"]);
			else if (expect != null) Assert.Equal(expect, Text("ConfirmDialoge_Desc"));
			else Assert.Null(game.Sent("itemUse"));
		}
	}
}

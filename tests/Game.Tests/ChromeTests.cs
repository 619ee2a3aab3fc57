/*
 * Exercises the home screen ("chrome") end to end through GameHarness. Each test boots a fresh
 * game to home, sometimes with canned server replies given as command and JSON pairs. It then
 * issues host commands such as "click name" or "key escape". Checks read labels by object name,
 * the top state name, the server's request log and the harness's error log. Some tests change the
 * live player-info JSON, PlayerPrefs or engine time, so the next click or timer sees the new
 * values.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using FC;
using FC.UI;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityPlayer;
using Xunit;
using static Game.Tests.GameHarness;

namespace Game.Tests
{
	// Home ("chrome"), its side menu, dialogs, Back key, beginner offer, level-up and background.
	public class ChromeTests
	{
		/// <summary>
		/// Replies come in pairs of command name and reply JSON. The harness writes each pair as a
		/// file that the test server answers with. The returned harness is already at home with its
		/// first updateSeed answered.
		/// </summary>
		static GameHarness Home(params string[] replies) { return new GameHarness(replies).Home(); }
		/// <summary>
		/// Hands back the live player-info object itself. Tests write fields into it directly, so
		/// the next click reads the changed values without a server round trip.
		/// </summary>
		static JObject Info() { return PlayerInfoUtil.playerInfoObject; }
		/// <summary>
		/// Advances engine time in 0.1 s steps, about 910 steps for 91 s, without waiting in real
		/// time. It then runs frames until no request is pending, so any request the timers fired
		/// has been answered.
		/// </summary>
		static void Wait(GameHarness game, float s) { for (float t = 0; t < s; t += 0.1f) Engine.Step(0.1f); game.RunUntil(() => Facade.Instance.apiEndPoint.pending == 0); }

		[Fact]
		public void HomeShowsPlayerBarsBadgeNoticeBannerLeadersAndSeedsEvery90s()
		{
			using var game = Home();
			// Moves aptime 165 s into the past, so AP is no longer full and its countdown appears,
			// starting with "00:00:1".
			PlayerInfoUtil.playerInfoDS.SetValue("aptime", FC.Time.Now - 165);
			Assert.Equal("5", Text("chrome/Level"));
			Assert.Equal("12/20", Text("ApValue"));
			Assert.Equal("15/15", Text("BpValue"));
			Assert.StartsWith("00:00:1", Text("ApCountDownValue"));
			// BP stays at 15/15, so no BP countdown object exists at all.
			Assert.Null(Player.Find("BpCountDownValue"));
			Assert.Equal("3", Text("MailCount"));
			// Takes the Title labels under MsgList in hierarchy order, so the order of the notices
			// counts.
			Assert.Equal(new[] { "Maintenance", "Welcome back!" }, Player.Find("MsgList").GetComponentsInChildren<UILabel>().Where(l => l.name == "Title").Select(l => l.text));
			Assert.NotNull(Player.Find("eventRef/miniGameCkick"));
			Assert.Null(Player.Find("chrome/BeginnerOffer"));
			// Home reaches the click by logging an error about MainParty, and that logged error is
			// the only proof checked here.
			game.Do("click homepage/member1");
			Assert.Contains("GameState not registered: MainParty", game.errors);
			// Home already answered one updateSeed. After 91 s of engine time one more 90 s
			// interval has passed, so there must be exactly two.
			Wait(game, 91);
			Assert.Equal(2, game.server.requests.Count(r => r == "updateSeed"));
		}

		[Fact]
		public void MenuListsItemsAndRunsTheirActions()
		{
			using var game = Home();
			// Only active children of Menu_List count, in hierarchy order, so hidden entries must
			// stay out of the list.
			Assert.Equal(new[] { "summon", "quest", "party", "arena", "shop", "guild" }, Player.Find("Menu_List").transform.Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.name));
			game.Do("click quest");
			Assert.Contains("GameState not registered: questmain", game.errors);
			// BuyGems posts payouts, and the gem count of 150 comes from the default reply to that
			// request.
			game.Do("click BuyGems");
			Assert.Equal("payouts", game.server.requests.Last());
			Assert.Equal(150, PlayerInfoUtil.gems);
			game.Do("click summon");
			Assert.Equal("summon", Top());
		}

		[Theory]
		[InlineData(1, null)]
		[InlineData(0, "The arena is locked.")]
		public void ArenaItemSendsGetBigArenaUnlessLocked(int arenaLock, string dialog)
		{
			using var game = Home();
			// A value of 1 lets the arena click send getBigArena. A value of 0 shows the locked
			// dialog and sends nothing.
			Info()["arenaLock"] = arenaLock;
			game.Do("click arena");
			Assert.Equal(dialog == null, game.server.requests.Contains("getBigArena"));
			// The null-conditional yields null when no dialog exists, which matches the unlocked
			// case.
			Assert.Equal(dialog, Player.Find("ConfirmDialoge_Desc")?.GetComponent<UILabel>().text);
		}

		// The buttons each variant shows; a click calls back with the button pressed and pops unless the data is locked.
		[Theory]
		[InlineData(ConfirmDialogeData.ButtonFlag.OK, "ButtonOK", false, "OK", true, true)]
		[InlineData(ConfirmDialogeData.ButtonFlag.Cancel, "ButtonCancel", false, "Cancel", false, true)]
		[InlineData(ConfirmDialogeData.ButtonFlag.Both, "ButtonCancel", false, "OK Cancel", false, true)]
		[InlineData(ConfirmDialogeData.ButtonFlag.Both, "ButtonOK", true, "OK Cancel", true, false)]
		[InlineData(ConfirmDialogeData.ButtonFlag.Buy, "BuyOrUseBtn", false, "Cancel Buy", true, true)]
		public void ConfirmDialogShowsItsButtonsAndCallsBack(ConfirmDialogeData.ButtonFlag flag, string button, bool locked, string shown, bool answer, bool pops)
		{
			using var game = Home();
			var answers = new List<bool>();
			// Pushes the dialog straight onto the state stack with a callback that records each
			// answer. It passes the locked flag and a price of 40, which only the Buy variant
			// shows.
			Facade.Instance.stateManager.PushState("confirmDialoge", new ConfirmDialogeData("Sure?", "", flag, yes => answers.Add(yes), locked, 40));
			// Builds the button list from whichever panels exist, always checked in the order OK,
			// Cancel, Buy. So the Buy variant reads "Cancel Buy".
			Assert.Equal(shown, string.Join(" ", new[] { "OK", "Cancel", "Buy" }.Where(b => Player.Find("Button" + b + "Panel") != null)));
			Assert.Equal(flag == ConfirmDialogeData.ButtonFlag.Buy ? "40" : null, Player.Find("ItemPrice")?.GetComponent<UILabel>().text);
			game.Do("click " + button);
			Assert.Equal(new[] { answer }, answers);
			// Locked data keeps the dialog on top even after its OK button answers true.
			Assert.Equal(pops ? "chrome" : "confirmDialoge", Top());
		}

		[Fact]
		public void BackPressesTheHighestRegisteredButton()
		{
			using var game = Home();
			// Registers Settings' OnClick at priority 5. The dialog pushed next gets the first
			// escape (its cancel answers false), so its own registration must rank above 5. Once
			// it pops, the second escape reaches Settings.
			EscapeResponseManager.RegisterResponse(Player.Find("Settings"), "OnClick", 5);
			var answers = new List<bool>();
			Facade.Instance.stateManager.PushState("confirmDialoge", new ConfirmDialogeData("Sure?", "", ConfirmDialogeData.ButtonFlag.Both, yes => answers.Add(yes)));
			game.Do("key escape");
			Assert.Equal(new[] { false }, answers);
			Assert.Equal("chrome", Top());
			game.Do("key escape");
			Assert.Contains("GameState not registered: Settings", game.errors);
		}

		[Fact]
		public void BackOnHomeAsksToQuitAndOkEndsTheHost()
		{
			using var game = Home();
			// With nothing else registered, escape on home opens the quit dialog. A second escape
			// cancels it without quitting. Only OK on a reopened dialog sets quitRequested.
			game.Do("key escape");
			Assert.Equal("Quit the game?", Text("ConfirmDialoge_Desc"));
			game.Do("key escape");
			Assert.Equal("chrome", Top());
			Assert.False(Engine.quitRequested);
			game.Do("key escape");
			game.Do("click ButtonOK");
			Assert.True(Engine.quitRequested);
		}

		[Theory]
		[InlineData("ApBar", "aptime", 2)]
		[InlineData("BpBar", "bptime", 1)]
		public void BarOpensThePotionPromptOrSaysFull(string bar, string time, int potion)
		{
			using var game = Home();
			game.Do("click " + bar);
			// In the default data both bars are full, so the first click only shows the "full"
			// dialog.
			Assert.Equal(potion == 2 ? "Your AP is full." : "Your BP is full.", Text("ConfirmDialoge_Desc"));
			game.Do("click ButtonOK");
			var active = new List<string>();
			// Subscribes before the click so the prompt's activation is caught even if it closes
			// again at once.
			Facade.Instance.stateManager.emitter.On<string>("EventStateActive", id => active.Add(id));
			// Setting the refill time to now makes the bar count as not full, so the same click
			// opens the potion prompt.
			Info()[time] = FC.Time.Now;
			game.Do("click " + bar);
			Assert.Contains("UserItemPrompt", active);
			// The prompt may send itemUse by itself or wait for OKBtn, so both paths are accepted.
			game.RunUntil(() => game.server.requests.Contains("itemUse") || Player.Find("UserItemPrompt") != null);
			if (Player.Find("UserItemPrompt") != null) game.Do("click OKBtn");
			// The itemId in the last itemUse body must be 2 for the AP bar and 1 for the BP bar.
			Assert.Equal(potion, (int)game.server.bodies.Last(b => (string)b["cmd"] == "itemUse")["data"]["itemId"]);
		}

		static JObject Offer(JObject info)
		{
			info["haveBeginOffer"] = true;
			// 3725 s is 1 h 2 min 5 s, which is why the countdown labels read "1h" and "02m".
			info["endTime"] = FC.Time.Now + 3725;
			return info;
		}

		[Fact]
		public void BeginnerOfferButtonOpensItWithRewardsAndCountdown()
		{
			// Takes globalinfo from the default login data and adds the offer fields, so only the
			// offer differs from a normal login.
			var info = Offer(JObject.Parse(File.ReadAllText(Path.Combine(GameServer.Server.defaultDataDir, "login.json")))["ds"]["globalinfo"] as JObject);
			// The login itself stays default, so no offer button shows at first. The "offer"
			// command returns the changed globalinfo together with a globalInfoUpdate event.
			using var game = Home("offer", new JObject { ["ds"] = new JObject { ["globalinfo"] = info }, ["events"] = JArray.Parse("[{id:'globalInfoUpdate',data:{}}]") }.ToString());
			Assert.Null(Player.Find("chrome/BeginnerOffer"));
			// Sending "offer" by hand delivers the update after home is already showing.
			Facade.Instance.SendRequest(Facade.Instance.GetRequest("offer"));
			game.RunUntil(() => Player.Find("chrome/BeginnerOffer") != null);
			game.Do("click chrome/BeginnerOffer");
			Assert.Equal("1.  300 Gems 2.  Dwarf King x 1 3.  Arena Ticket x 2 4.  AP Refill x 2 5.  BP Refill x 2 ", Text("itemName").Replace("\n", " "));
			Assert.Equal("1h", Text("HourValue"));
			Assert.Equal("02m", Text("MinuteValue"));
			string second = Text("SecondValue");
			// Waits up to 3 s for the seconds label to change, which proves the countdown ticks.
			game.RunUntil(() => Text("SecondValue") != second, 3);
			// GemShop posts payouts and closes the offer, leaving chrome on top.
			game.Do("click GemShop");
			Assert.Equal("payouts", game.server.requests.Last());
			Assert.Equal("chrome", Top());
			game.Do("click chrome/BeginnerOffer");
			game.Do("click CloseBtn");
			Assert.Equal("chrome", Top());
		}

		// On entering home it shows by itself (the 1st today), then at most 3 times a day.
		[Theory]
		[InlineData(0, 0, true, "1")]
		[InlineData(0, 2, true, "3")]
		[InlineData(0, 3, false, "3")]
		[InlineData(-1, 5, true, "1")]
		public void BeginnerOfferShowsItselfAtMostThreeTimesADay(int dayShift, int count, bool shows, string countAfter)
		{
			JObject login = JObject.Parse(File.ReadAllText(Path.Combine(GameServer.Server.defaultDataDir, "login.json")));
			// Here the login reply itself carries the offer, so entering home shows it without any
			// extra request.
			Offer(login["ds"]["globalinfo"] as JObject);
			using var game = Home("login", login.ToString());
			game.RunUntil(() => Top() == "BeginnerOffer");
			// The day key is the year times 1000 plus the day of the year, so each day gets its
			// own number. The stored pref is "key|count".
			int today = DateTime.Now.Year * 1000 + DateTime.Now.DayOfYear;
			Assert.Equal(today + "|1", PlayerPrefs.GetString("beginner_offer_info", ""));
			Facade.Instance.stateManager.PopState();
			// Rewrites the stored day and count. A past day resets the count, so it shows with
			// count 1. The current day with 2 shown goes up to 3. The current day with 3 already
			// shown is refused and left as is.
			PlayerPrefs.SetString("beginner_offer_info", (today + dayShift) + "|" + count);
			object offer = Facade.Instance.stateManager.GetState("BeginnerOffer");
			// Calls the state's CheckBeginnerOffer through reflection, because the test only holds
			// the state as an object.
			offer.GetType().GetMethod("CheckBeginnerOffer").Invoke(offer, null);
			Assert.Equal(shows ? "BeginnerOffer" : "chrome", Top());
			Assert.Equal(today + "|" + countAfter, PlayerPrefs.GetString("beginner_offer_info", ""));
		}

		[Fact]
		public void LevelUpPopupShowsLevelRewardsPointsAndSlots()
		{
			using var game = Home();
			game.Do("click Chrome_Inventory");
			game.Do("click card_tab_btn");
			// In the default replies, this inventory path leads to a level-up for level 6.
			game.Do("click recent");
			game.RunUntil(() => Player.Find("levelup") != null);
			Assert.Equal("6", Text("lv_level_text"));
			Assert.Null(Player.Find("showitem1"));
			// Ends the first animation stage by hand. The reward rows and the point and slot texts
			// appear only after that.
			Player.Execute("send levelup OnAnimationEnd levelup1");
			game.RunUntil(() => Player.Find("lv_unlock") != null);
			Assert.Equal(new[] { "Gems", "AP Potion", "Gold" }, Enumerable.Range(1, 3).Select(i => Text("showitem" + i + "/ItemName")));
			Assert.Equal("1", Text("lv_tianfu_text"));
			Assert.Equal("5", Text("lv_unlock_num"));
			game.Do("click lv_main");
			Assert.Null(Player.Find("levelup"));
			// Closing the popup moves on to ApplyPoint, which shows up as the logged error.
			Assert.Contains("GameState not registered: ApplyPoint", game.errors);
		}

		static string LevelUps(params int[] points)
		{
			// Builds one levelUP event per value p. Each event carries a single reward whose count
			// is p and a pointsChange of p.
			return new JObject { ["events"] = new JArray(points.Select(p => new JObject { ["id"] = "levelUP", ["data"] = new JObject { ["rewards"] = new JArray(new JObject { ["type"] = 3, ["subType"] = 4, ["count"] = p }), ["pointsChange"] = p } })) }.ToString();
		}

		[Theory]
		[InlineData(5, "UnlockSecondSquad")]
		[InlineData(10, "UnlockThirdSquad")]
		[InlineData(6, null)]
		public void ClosingTheLevelUpSendsTheUnlockEvent(int level, string unlock)
		{
			// The level is set before the request is sent, so the popup reads 5, 10 or 6 when it
			// closes. Only levels 5 and 10 emit an unlock message.
			using var game = Home("lv", LevelUps(1));
			Info()["level"] = level;
			Info()["points"] = 0;
			var sent = new List<object>();
			// Subscribes before sending so every FTE_Event_Msg raised while closing is recorded.
			Facade.Instance.emitter.On<object>("FTE_Event_Msg", e => sent.Add(e));
			Facade.Instance.SendRequest(Facade.Instance.GetRequest("lv"));
			game.RunUntil(() => Player.Find("lv_main") != null);
			game.Do("click lv_main");
			Assert.Equal(unlock == null ? new object[0] : new object[] { unlock }, sent);
		}

		[Fact]
		public void LevelUpsQueueInOrderAndCloseRunsTheNext()
		{
			using var game = Home("lv", LevelUps(1, 2));
			// Points start at 0, so the shown point texts come from the events alone.
			Info()["points"] = 0;
			Facade.Instance.SendRequest(Facade.Instance.GetRequest("lv"));
			var shown = new List<string>();
			// Each pass waits for a popup, finishes its animation, reads its points and closes it.
			// The second popup must appear only after the first closes, and in event order.
			for (int i = 0; i < 2; i++)
			{
				game.RunUntil(() => Player.Find("lv_main") != null);
				Player.Execute("send levelup OnAnimationEnd levelup1");
				game.RunUntil(() => Player.Find("lv_tianfu_text") != null);
				shown.Add(Text("lv_tianfu_text"));
				game.Do("click lv_main");
			}
			Assert.Equal(new[] { "1", "2" }, shown);
			Assert.Equal("chrome", Top());
		}

		[Fact]
		public void ScreensSetTheBackgroundArtAndHomeTakesItAway()
		{
			using var game = Home();
			game.Do("click MAIL");
			// MAIL sets the common background art, and going back home removes the background
			// object entirely.
			Assert.Equal("Art/Common/background/common_bg", Player.Find("background/ID_BackGround").GetComponent<UINode>().data);
			game.Do("click back");
			Assert.Null(Player.Find("background"));
		}
	}
}

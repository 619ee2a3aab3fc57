/*
 * Runs the mini-game from the home banner through its download, chest pick, reward confirmation
 * and close, all inside a game harness. Helpers chain together: Home builds the harness with
 * scripted replies, MiniGame adds the banner reply and opens the game until three chests exist,
 * OpenChests picks a chest and fires each box's clip event, and Confirm waits for the reward
 * panel. Tests set the token count (assets[5]) and gems in the stores to choose between free play,
 * paying gems and the payout request. Results are read from labels, recorded request bodies and
 * the mini-game data store.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using FC;
using FC.UI;
using UnityEngine;
using UnityPlayer;
using Xunit;
using static Game.Tests.GameHarness;

namespace Game.Tests
{
	// The mini-game: banner click, asset download, three chests, keep or dismiss the reward, close.
	public class MiniGameTests
	{
		/// <summary>
		/// An updateSeed reply with available_minigame set to 1, which gives the home screen its
		/// mini-game banner.
		/// </summary>
		const string Banner = "{\"events\":[{\"id\":\"getAvailableMiniGame\",\"data\":{\"available_minigame\":1}}]}";

		static string Played(int position)
		{
			// A playMiniGame reply for the given 1-based position, with three rewards in the order
			// of subTypes 4, 2 and 1.
			return "{\"events\":[{\"id\":\"playMiniGame\",\"data\":{\"status\":1,\"position\":" + position + ",\"gems\":20,\"token\":3,\"type\":1,"
				+ "\"reward\":[{\"type\":1,\"subType\":4,\"count\":2},{\"type\":1,\"subType\":2,\"count\":1},{\"type\":1,\"subType\":1,\"count\":1}]}}]}";
		}

		static GameHarness Home(params string[] replies) { return new GameHarness(replies).Home(); }

		static GameHarness MiniGame(params string[] replies)
		{
			// The banner reply always comes first, followed by the caller's extra command and
			// reply pairs.
			GameHarness game = Home(new[] { "updateSeed", Banner }.Concat(replies).ToArray());
			Player.Click("miniGameCkick");
			// The game is treated as ready once the third chest's clip node exists.
			game.RunUntil(() => Player.Find("playAni[2]") != null);
			return game;
		}

		static int Sent(GameHarness game, string cmd, string key)
		{
			// Reads an integer field from the last body sent for the command, so a repeated
			// command reports its newest value.
			return (int)game.server.bodies.Last(b => (string)b["cmd"] == cmd)["data"][key];
		}

		// Picks a chest; each box's opening clip then gives its event (the host's send), and the reward shows.
		static void OpenChests(GameHarness game, int position = 2)
		{
			// Positions are 1-based, so position 2 clicks ID_Ani[1].
			Player.Click("ID_Ani[" + (position - 1) + "]");
			game.RunUntil(() => Facade.Instance.apiEndPoint.pending == 0);
			// The three clip events are sent by hand in box order once the pick's reply has been
			// handled. Without them the reward does not show.
			for (int i = 0; i < 3; i++) Player.Find("playAni[" + i + "]").SendMessage("OnAniEvent", null);
		}

		static void Confirm(GameHarness game)
		{
			OpenChests(game);
			// OpenChests uses the default position, and the panel may appear some frames later, so
			// the helper waits for it.
			game.RunUntil(() => Player.Find("MiniGameConfirm") != null);
		}

		[Fact]
		public void HomeBannerClickAsksForTheMiniGame()
		{
			using var game = Home("updateSeed", Banner);
			Assert.NotNull(Player.Find("eventRef/miniGameCkick"));
			Player.Click("miniGameCkick");
			game.RunUntil(() => Facade.Instance.apiEndPoint.pending == 0);
			Assert.Equal(1, Sent(game, "getMiniGame", "gameId"));
		}

		[Fact]
		public void MissingArtIsDownloadedWithProgressOnceThenTheMiniGameOpensAtOnce()
		{
			using var game = Home("updateSeed", Banner);
			Player.Click("miniGameCkick");
			var texts = new List<string>();
			float progress = 0;
			game.RunUntil(() =>
			{
				if (Player.Find("OTALoading") != null)
				{
					texts.Add(Text("OTALoading/ID_ProgressText"));
					progress = Mathf.Max(progress, Player.Find("OTALoading/ID_Progress").GetComponent<UIProgressBar>().progress);
				}
				return Player.Find("miniGame") != null;
			});
			// a frame shows the count of files done so far: one frame may see more than one file come
			List<string> shown = texts.Where(t => t.Length > 0).Distinct().ToList();
			Assert.NotEmpty(shown);
			Assert.All(shown, t => Assert.Matches("^[0-3] / 4$", t));
			// All texts are single-digit "n / 4", so a string sort matches numeric order, and the
			// check proves the count never went down.
			Assert.Equal(shown.OrderBy(t => t), shown);
			Assert.True(progress > 0);
			// The downloaded art is kept under persistentDataPath, which is why the second open
			// below needs no loading screen.
			Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "OTA", "default", "ArtOTA/PortraitAD/1")));
			Assert.Null(Player.Find("OTALoading"));
			Player.Click("Close_Btn");
			Player.Click("miniGameCkick");
			bool loading = false;
			game.RunUntil(() =>
			{
				loading |= Player.Find("OTALoading") != null;
				return Player.Find("miniGame") != null;
			});
			Assert.False(loading);
		}

		[Theory]
		[InlineData(4, 150, "Free play", "3", "playMiniGame")]
		[InlineData(0, 150, "Play for gems", "20", "playMiniGame")]
		[InlineData(0, 0, "Play for gems", "20", "payouts")]
		public void ThreeChestsShowTheCostAndAPickPlaysOrAsksForGems(int tokens, int gems, string info, string cost, string sent)
		{
			using var game = MiniGame();
			// assets[5] holds the token count. With 4 tokens the label reads "Free play" at a cost
			// of 3. With none it reads "Play for gems" at 20, and with 0 gems as well the pick
			// sends payouts instead of playMiniGame.
			Facade.Instance.dataStoreManager.GetDataStore("inventory").SetValue("assets[5].count", tokens);
			Facade.Instance.dataStoreManager.GetDataStore("playerinfo").SetValue("gems", gems);
			Assert.Equal(3, Player.Find("ID_Option").GetComponent<UIGrid>().count);
			Assert.Equal(info, Text("cose_Info"));
			Assert.Equal(cost, Text("cose_num"));
			Assert.Equal(tokens.ToString(), Text("ID_Cost"));
			// The resource icon exists only when there are no tokens.
			Assert.Equal(tokens == 0, Player.Find("ID_ResIcon/icon") != null);
			// The pick is only made once some chest's rotation tween is running.
			game.RunUntil(() => Enumerable.Range(0, 3).Any(i => Player.Find("ID_Ani[" + i + "]").GetComponent<UITweenRotation>().enabled));
			OpenChests(game);
			Assert.Equal(sent, game.server.requests.Last());
			// A payouts request ends the case, because no play reply comes back to fill in the
			// rewards.
			if (sent == "payouts") return;
			Assert.Equal(2, Sent(game, "playMiniGame", "position"));
			Assert.Equal(3, Enumerable.Range(0, 3).Count(i => Player.Find("ID_Option/reward[" + i + "]") != null));
		}

		[Theory]
		[InlineData(true)]
		[InlineData(false)]
		public void TheRewardIsKeptOrDismissedForATokenBack(bool keep)
		{
			using var game = MiniGame();
			Confirm(game);
			Assert.Equal("Summon Stone", Text("titleLabel"));
			// The panel describes the first reward of the default reply, 2 Summon Stones.
			Assert.Equal("Pays for a Premium Summon.", Text("rewardDesp"));
			Assert.Contains("ItemCount [UILabel] text=x2", Player.Dump("awardref"));
			Player.Click(keep ? "savebtn" : "cancelbtn");
			game.RunUntil(() => Facade.Instance.apiEndPoint.pending == 0);
			// Each choice sends its own command, with gameId 1.
			Assert.Equal(1, Sent(game, keep ? "keepReward" : "dismissReward", "gameId"));
			if (keep)
			{
				Assert.Null(Player.Find("MiniGameConfirm"));
				Assert.Equal("The reward is yours.", Text("confirmDialoge/ConfirmDialoge_Desc"));
				return;
			}
			Assert.Equal("Reward dismissed", Text("titleLabel"));
			// After a dismiss, the panel changes in place to show the returned token and the
			// tokens still needed.
			Assert.Equal("A token is back. 2 more for your next free play.", Text("infotip"));
			Player.Click("okbtn");
			Assert.Null(Player.Find("MiniGameConfirm"));
			Assert.NotNull(Player.Find("aniToken"));
			// OK closes the panel and starts a token animation. The mini-game stays open once the
			// animation ends.
			game.RunUntil(() => Player.Find("aniToken") == null);
			Assert.NotNull(Player.Find("miniGame"));
		}

		[Theory]
		[InlineData(true)]
		[InlineData(false)]
		public void CloseReturnsHome(bool fromHome)
		{
			using var game = MiniGame();
			if (!fromHome)
			{
				Player.Click("Close_Btn");
				Player.Click("summon");
				game.RunUntil(() => Player.Find("chrome") == null);
				// With fromHome false, the game is left through the summon screen and then opened
				// again by the static call, which checks that close still lands on chrome from
				// there.
				GameStateMiniGame.OpenMiniGame();
				game.RunUntil(() => Player.Find("miniGame") != null);
			}
			Player.Click("Close_Btn");
			game.RunUntil(() => Player.Find("chrome") != null);
			Assert.Null(Player.Find("miniGame"));
			Assert.Null(Player.Find("summon/SummonItemGrid"));
			// In both cases close shows chrome again and leaves no summon grid behind.
			Assert.True(Facade.Instance.stateManager.GetState("chrome").isShow);
		}

		[Theory]
		[InlineData(1, 4)]
		[InlineData(2, 2)]
		[InlineData(3, 1)]
		public void TheWonRewardMovesToThePickedBox(int position, int firstBox)
		{
			using var game = MiniGame("playMiniGame", Played(position));
			OpenChests(game, position);
			var store = Facade.Instance.dataStoreManager.GetDataStore(GameStateMiniGame.MiniGameDataStore);
			// Whichever box was picked ends up holding the won subType 4.
			Assert.Equal(4, (int)((Newtonsoft.Json.Linq.JObject)store.GetValue("reward[" + (position - 1) + "]"))["subType"]);
			// The first box becomes 4 when position 1 is picked, 2 for position 2, and 1 for
			// position 3. All three match swapping the won entry from the front with the picked
			// box.
			Assert.Equal(firstBox, (int)((Newtonsoft.Json.Linq.JObject)store.GetValue("reward[0]"))["subType"]);
		}

		[Theory]
		[InlineData(4, 2)]
		[InlineData(3, 3)]
		[InlineData(0, 3)]
		[InlineData(5, 1)]
		public void ADismissShowsTheTokensStillNeededForTheNextPlay(int tokens, int needed)
		{
			using var game = MiniGame();
			Confirm(game);
			// The token count is set after the panel opens but before the dismiss, so the tip is
			// built from this value.
			Facade.Instance.dataStoreManager.GetDataStore("inventory").SetValue("assets[5].count", tokens);
			Player.Click("cancelbtn");
			game.RunUntil(() => Facade.Instance.apiEndPoint.pending == 0);
			// The cases map 4 tokens to 2 needed, 3 to 3, 0 to 3 and 5 to 1.
			Assert.Equal("A token is back. " + needed + " more for your next free play.", Text("infotip"));
		}
	}
}

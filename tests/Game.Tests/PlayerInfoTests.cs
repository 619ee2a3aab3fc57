/*
 * Checks the profile screen for the own player and for others, along with rename, the item prompt,
 * help and the AP and rank values derived from store data. The local Click helper steps a frame,
 * waits for all requests to be answered and steps once more, so each assertion sees replies
 * already applied to the UI. Tests change the playerinfo, inventory, card and deck stores directly
 * to set up a case, then read labels, sprites and the bodies the harness's server recorded. Top
 * names the top state, which is how tests follow screen changes.
 */
using System.Collections.Generic;
using System.Linq;
using FC;
using FC.UI;
using UnityEngine;
using UnityPlayer;
using Xunit;
using static Game.Tests.GameHarness;

namespace Game.Tests
{
	// Own and other player's profile, rename, the item prompt and help.
	public class PlayerInfoTests
	{

		static void Click(GameHarness game, string name)
		{
			Player.Click(name);
			// The first frame lets the click send its request, the wait lets the reply arrive, and
			// the last frame lets the screen redraw from it.
			Engine.Step(Player.FrameTime);
			game.RunUntil(() => Facade.Instance.apiEndPoint.pending == 0);
			Engine.Step(Player.FrameTime);
		}

		static GameHarness Profile(params string[] replies)
		{
			var game = new GameHarness(replies);
			game.Boot();
			Click(game, "ProfilePart");
			return game;
		}

		static void SetPlayer(string key, object value)
		{
			Facade.Instance.dataStoreManager.GetDataStore("playerinfo").SetValue(key, value);
		}

		[Fact]
		public void OwnProfileShowsThePlayerAndItsMenu()
		{
			using var game = Profile();
			Assert.Equal("playerInfo", Top());
			// The eight labels are read in this order. The expected "120/300" experience also
			// drives the 0.4 progress bar.
			Assert.Equal(new[] { "5", "Player", "1", "12", "4", "6", "0", "120/300" },
				new[] { "PlayerInfo_Level", "PalyerInfo_Name", "PlayerInfo_Realm", "PlayerInfo_BossWins", "PlayerInfo_LS", "PlayerInfo_UCC", "GuildName", "PlayerExp" }.Select(Text));
			Assert.Equal(PartyUtil.GetDeckRankByStar(), Player.Find("RankValue").GetComponent<UISpriteAtlas>().spriteName);
			Assert.Equal("20/20", Text("ApValue"));
			Assert.Equal(0.4f, Player.Find("levelExpBar").GetComponent<UIProgressBar>().progress, 3);
			Assert.Equal("ArtOTA/Figure/14005", Player.Find("Card/Figure").GetComponent<UINode>().data);
			// Only active menu entries count, and they are compared in the order of their
			// transforms.
			Assert.Equal(new[] { "points", "party", "help", "back" }, Player.Find("Menu_List").transform.Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.name));
			Click(game, "menu/back");
			Assert.Equal("chrome", Top());
		}

		[Fact]
		public void RenameUsesTheItemPromptAndTheReplyShowsTheNewName()
		{
			using var game = Profile();
			Click(game, "NameEditBtn");
			Player.Type("ForInput", "Mira");
			Engine.Step(Player.FrameTime);
			// Typing the name closes the input and opens the item prompt for the Rename Scroll.
			Assert.Null(Player.Find("ForInput"));
			Assert.Equal("Rename Scroll", Text("UserItemPrompt/ItemName"));
			Click(game, "OKBtn");
			Assert.Equal("Mira", (string)game.Sent("changeName")["name"]);
			// Renaming with an owned scroll sends changeName alone, with no separate itemUse
			// request.
			Assert.DoesNotContain("itemUse", game.server.requests);
			Assert.Equal("Mira", Text("PalyerInfo_Name"));
			Assert.Null(Player.Find("UserItemPrompt"));
		}

		// With no scroll, OK buys one; the rename goes on only when the reply leaves the player owning it.
		[Theory]
		[InlineData(null, true)]
		[InlineData("{\"events\":[]}", false)]
		public void RenameWithoutAScrollBuysOneAndGoesOnOnlyWhenItIsOwned(string buyReply, bool renamed)
		{
			using var game = buyReply == null ? Profile() : Profile("itemBuy", buyReply);
			// With the scroll count (assets[4]) at 0, the prompt shows a price of 30, and OK first
			// buys one scroll of itemId 5.
			Facade.Instance.dataStoreManager.GetDataStore("inventory").SetValue("assets[4].count", 0);
			Click(game, "NameEditBtn");
			Player.Type("ForInput", "Mira");
			Engine.Step(Player.FrameTime);
			Assert.Equal("30", Text("ItemPrice"));
			Click(game, "OKBtn");
			Assert.Equal("{\"itemId\":5,\"count\":1}", game.Sent("itemBuy").ToString(Newtonsoft.Json.Formatting.None));
			// With the default buy reply the rename follows. An empty events reply leaves the
			// scroll unowned, so no changeName is sent.
			Assert.Equal(renamed, game.server.requests.Contains("changeName"));
		}

		[Fact]
		public void RenameCancelPutsTheOldNameBackAndInvalidCharactersAreRefused()
		{
			using var game = Profile();
			Click(game, "NameEditBtn");
			UIInput input = Player.Find("ForInput").GetComponent<UIInput>();
			input.value = "A\U0001F600\u202EB";
			// The two escaped characters between A and B are removed as soon as the value is set.
			Assert.Equal("AB", input.value);
			Player.Type("ForInput", "Hero");
			Engine.Step(Player.FrameTime);
			Click(game, "CancelBtn");
			// Cancel puts the input's original name back and sends nothing.
			Assert.Equal("Player", input.value);
			Assert.Equal("Player", Text("PalyerInfo_Name"));
			Assert.DoesNotContain("changeName", game.server.requests);
		}

		[Theory]
		[InlineData("ProfilePart", "ApBar", 2, "ApValue", "20/20")]
		[InlineData("ProfilePart", "BpBar", 1, "BpValue", "15/15")]
		[InlineData(null, "ApBar", 2, "ApValue", "20/20")]
		public void RefillBarsGoThroughThePromptAndItemUseRaisesTheValue(string screen, string bar, int item, string value, string full)
		{
			using var game = new GameHarness();
			game.Boot();
			if (screen != null) Click(game, screen);
			// Setting both timers to now gives the bars a value below full before the refill.
			SetPlayer("aptime", FC.Time.Now);
			SetPlayer("bptime", FC.Time.Now);
			Click(game, bar);
			Assert.Equal("UserItemPrompt", Top());
			// The prompt's name and description come from the string table entries for the bar's
			// item: 2 for AP and 1 for BP.
			Assert.Equal(StringUtil.GetString("item.name." + item), Text("ItemName"));
			Assert.Equal(StringUtil.GetString("item.desc." + item), Text("ItemDesc"));
			Assert.StartsWith(PropertyUtil.GetItemCount(item) + "/", Text("ItemOwned"));
			Click(game, "OKBtn");
			Assert.Equal(item, (int)game.server.bodies.Last(b => (string)b["cmd"] == "itemUse")["data"]["itemId"]);
			// Using the item sends its itemId and raises the value to full, here 20/20 for AP or
			// 15/15 for BP.
			Assert.Equal(full, Text(value));
			Assert.NotEqual("UserItemPrompt", Top());
		}

		[Theory]
		[InlineData("OKBtn", true, true)]
		[InlineData("OKBtn", false, true)]
		[InlineData("CancelBtn", true, false)]
		public void PromptCallsBackAfterUsingTheItemWhenAsked(string button, bool useNow, bool answer)
		{
			using var game = new GameHarness();
			game.Boot();
			var calls = new List<string>();
			Facade.Instance.stateManager.PushState("UserItemPrompt", new UseItemConfirmingData(4, "", 1, useNow,
				ok => calls.Add(ok + " " + game.server.requests.Contains("itemUse"))));
			Click(game, button);
			// OK answers true and sends itemUse only when the item is used at once. Cancel answers
			// false and sends nothing.
			Assert.Equal(new[] { answer + " " + (useNow && answer) }, calls);
			Assert.Equal("chrome", Top());
		}

		[Fact]
		public void OtherPlayersProfileShowsTheirValuesAndOnlyBack()
		{
			using var game = new GameHarness();
			game.Boot();
			// A getOtherInfo reply by itself opens the profile with the other player's values.
			Facade.Instance.SendRequest(Facade.Instance.GetRequest("getOtherInfo"));
			game.RunUntil(() => Top() == "playerInfo");
			Assert.Equal(new[] { "Aria", "9", "20", "10/20", "5/15", "200/400" },
				new[] { "PalyerInfo_Name", "PlayerInfo_Level", "PlayerInfo_BossWins", "ApValue", "BpValue", "PlayerExp" }.Select(Text));
			Assert.Equal("b", Player.Find("RankValue").GetComponent<UISpriteAtlas>().spriteName);
			Assert.Equal("ArtOTA/Figure/24004", Player.Find("Card/Figure").GetComponent<UINode>().data);
			Click(game, "NameEditBtn");
			// On another player's profile, the name edit button opens no input.
			Assert.Null(Player.Find("ForInput"));
			Assert.Equal(new[] { "back" }, Player.Find("Menu_List").transform.Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.name));
			Click(game, "menu/back");
			Assert.Equal("chrome", Top());
		}

		[Fact]
		public void HelpShowsTheTableAndTheSupportButtonCallsTheSdk()
		{
			using var game = Profile();
			var log = new List<string>();
			// Log texts are gathered so that the support button's SDK call can be checked by its
			// log line.
			UnityEngine.Debug.onLog += (type, text) => log.Add(text);
			Click(game, "menu/help");
			Assert.Equal("Summoning", Text("TitleLabel"));
			Click(game, "Btn[1]");
			Assert.Equal(new[] { "Parties", "The first card of a party leads it." }, new[] { Text("TitleLabel"), Text("ContentLabel") });
			Click(game, "Btn[3]");
			Assert.Contains("KSDK.OpenSaleForce", log);
			// The support button logs its call and leaves the help page on Parties.
			Assert.Equal("Parties", Text("TitleLabel"));
			Click(game, "close");
			Assert.Equal("chrome", Top());
		}

		[Fact]
		public void HelpLaysOutSectionsThenTheirButtonsDownward()
		{
			using var game = Profile();
			Click(game, "menu/help");
			var rows = Player.Find("Parent").transform.Cast<Transform>().Select(t => t.GetComponent<UINode>())
				.Select(n => (n.GetUINode("Message") ?? n).GetComponent<UILabel>().text + "@" + n.position.y);
			// Each row is read from its Message label, or from its own label when it has none,
			// together with its y position. The y values grow in list order, from 0 for Game to
			// 292 for Contact Us.
			Assert.Equal(new[] { "Game@0", "Summon@45", "Party@117", "Arena@189", "Support@247", "Contact Us@292" }, rows);
		}

		[Theory]
		[InlineData(2, "c")]
		[InlineData(5, "b")]
		public void DeckRankComesFromTheCardsStars(int star, string rank)
		{
			using var game = new GameHarness();
			game.Boot();
			string card = ",\"star\":" + star + ",\"HP\":20000,\"ATK\":900,\"evolveLevel\":1}";
			Facade.Instance.dataStoreManager.GetDataStore("card").SetValue("", "[{\"gid\":1,\"baseId\":1" + card + ",{\"gid\":2,\"baseId\":2" + card + "]");
			// Only gids 1 and 2 are in the deck, and -1 fills the two empty places. Both cards get
			// the case's star count.
			Facade.Instance.dataStoreManager.GetDataStore("deck").SetValue("deck", new[] { 1, 2, -1, -1 });
			Click(game, "ProfilePart");
			// Two-star cards give rank "c" and five-star cards give rank "b".
			Assert.Equal(rank, Player.Find("RankValue").GetComponent<UISpriteAtlas>().spriteName);
		}

		[Theory]
		[InlineData(0, 180, 12)]
		[InlineData(3 * 180 + 179, 180, 15)]
		[InlineData(100, 30, 15)]
		[InlineData(100000, 180, 20)]
		public void RealTimeApGrowsFromApTimeBySpeedUpToMax(int secondsAgo, int speed, int ap)
		{
			using var game = Profile();
			SetPlayer("recoverAPSpeed", speed);
			SetPlayer("aptime", FC.Time.Now - secondsAgo);
			// AP starts at 12 and rises by one for each full speed interval since aptime, up to
			// 20. Examples: 719 seconds at 180 per point gives 3 points, so 15. 100 seconds at 30
			// also gives 3 points, so 15. 100000 seconds stops at the cap of 20.
			Assert.Equal(ap, PlayerInfoUtil.curRealTimeAP);
			Assert.Equal(ap + "/20", Text("ApValue"));
		}
	}
}

/*
 * Drives summoning through the harness: opening the screen, pressing an offer, the reveal
 * animation and the result list. Replies come from the default server data or from a canned
 * doGacha reply. CardProfileProbe registers under the card profile state's name and records what
 * the summon flow hands it. OpenSummon and Summon bundle the clicks and waits the tests share.
 * Theories cover offers the player cannot pay for, the rating prompt after a five-star card, and
 * PropertyUtil's count of draws a cost affords, with its icon name.
 */
using System.Collections.Generic;
using System.Linq;
using FC;
using FC.State;
using FC.UI;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityPlayer;
using Xunit;

namespace Game.Tests
{
	// Stands in for the card profile screen (not in this project): keeps what it is entered with.
	class CardProfileProbe : GameState
	{
		public readonly List<CardProfileData> entered = new List<CardProfileData>();
		public override string id { get { return GameStateCardProfile.StateName; } }
		/// <summary>
		/// Any entry data that is not a CardProfileData is recorded as null.
		/// </summary>
		protected override void OnEnter(object data) { entered.Add(data as CardProfileData); }
	}

	// Summon: the offers, a summon with its reveal and results, the can't-pay branches and the rating prompt.
	public class SummonTests
	{
		/// <summary>
		/// A single three-star card with gid 22; NoFiveStars holds a three-star and a four-star
		/// card, so no rating prompt follows.
		/// </summary>
		const string OneCard = "{\"events\":[{\"id\":\"doGacha\",\"data\":{\"assets\":[{\"type\":2,\"extra\":{\"gid\":22,\"id\":13001,\"star\":3}}]}}]}";
		const string NoFiveStars = "{\"events\":[{\"id\":\"doGacha\",\"data\":{\"assets\":[{\"type\":2,\"extra\":{\"id\":13001,\"star\":3}},{\"type\":2,\"extra\":{\"id\":11001,\"star\":4}}]}}]}";

		static void OpenSummon(GameHarness game)
		{
			Player.Click("summon");
			// The offer grid exists once the summon screen has built its offers.
			game.RunUntil(() => Player.Find("SummonItemGrid") != null);
		}

		static void Summon(GameHarness game, int offer)
		{
			OpenSummon(game);
			// Do_Summon[n] is the button of the nth offer; offer 1 sends gachaId "2".
			Player.Click("Do_Summon[" + offer + "]");
			// The animation state is shown only after the doGacha reply has been handled.
			game.RunUntil(() => Facade.Instance.stateManager.GetState("summonAnimation").isShow);
		}

		[Fact]
		public void SummonScreenShowsCurrenciesOffersAndBanner()
		{
			using var game = new GameHarness();
			game.Boot();
			OpenSummon(game);
			// Player.Dump renders a subtree as text with each node's name, component and fields,
			// and the asserts search that text.
			string title = Player.Dump("TitleRef");
			Assert.Contains("ID_Charm [UILabel] text=350", title);
			Assert.Contains("ID_SummonStone [UILabel] text=6", title);
			Assert.Contains("ID_Card [UILabel] text=6/30", title);
			string offer = Player.Dump("gacha[1]");
			Assert.Contains("ID_Name [UILabel] text=Premium Summon", offer);
			Assert.Contains("ID_Desc [UILabel] text=Summon with a stone or gems.", offer);
			Assert.Equal(3, Player.Find("ID_Stars[1]").GetComponent<UIGrid>().count);
			Assert.Contains("icon [UISprite] spriteName=Item.4", offer);
			Assert.Contains("ID_Cost [UILabel] text=1", offer);
			// White means the player can pay; the can't-pay theory expects red.
			Assert.Equal(Color.white, Player.Find("ID_Cost[1]").GetComponent<UINode>().color);
			Assert.Contains("banner [UIWidget] data=ArtOTA/PortraitAD/24005", Player.Dump("gachaAD"));
			// The shop state is not registered here, so the press leaves only the error behind.
			Player.Click("ShopBtn");
			Assert.Contains("GameState not registered: shop", game.errors);
		}

		[Fact]
		public void SummonSendsDoGachaRevealsEachCardThenListsThem()
		{
			using var game = new GameHarness();
			game.Boot();
			Summon(game, 1);
			Assert.Equal("2", (string)game.server.bodies.Last(b => (string)b["cmd"] == "doGacha")["data"]["gachaId"]);
			var figures = new List<string>();
			// Records the dataPath of each active BattleFigure as it appears; the loop stops after
			// the first card's reveal.
			game.RunUntil(() =>
			{
				BattleFigure figure = (BattleFigure)Object.FindObjectOfType(typeof(BattleFigure));
				if (figure != null && figure.gameObject.activeInHierarchy && !figures.Contains(figure.dataPath)) figures.Add(figure.dataPath);
				return figures.Count == 1;
			});
			// Tapping during the reveal sets the time scale to 10 for the rest of it; at the
			// results it is back to 1.
			Player.Click("Click");
			Assert.Equal(10f, UnityEngine.Time.timeScale);
			game.RunUntil(() =>
			{
				BattleFigure figure = (BattleFigure)Object.FindObjectOfType(typeof(BattleFigure));
				if (figure != null && figure.gameObject.activeInHierarchy && !figures.Contains(figure.dataPath)) figures.Add(figure.dataPath);
				return Player.Find("summonResult") != null;
			});
			Player.Wait(0.1f);
			Assert.Equal(new[] { "assets[0].extra", "assets[1].extra" }, figures);
			Assert.Equal(1f, UnityEngine.Time.timeScale);
			string result = Player.Dump("summonResult");
			Assert.Contains("ID_Title [UILabel] text=2 cards summoned", result);
			Assert.Contains("ID_Name [UILabel] text=Knight", result);
			Assert.Equal(2, Player.Find("Summon_CardList").GetComponent<UIGrid>().count);
			var profile = new CardProfileProbe();
			Facade.Instance.stateManager.RegisterState(profile);
			Player.Click("card[1]");
			// The second card of the default reply has gid 21.
			Assert.Equal(21, profile.entered.Single().item.gid);
		}

		[Fact]
		public void OneCardGoesToTheCardProfile()
		{
			// With one card the result list is skipped: the profile opens with its animation
			// enabled and summonResult is not shown.
			using var game = new GameHarness("doGacha", OneCard);
			game.Boot();
			var profile = new CardProfileProbe();
			Facade.Instance.stateManager.RegisterState(profile);
			Summon(game, 1);
			game.RunUntil(() => profile.entered.Count == 1);
			Assert.Equal(22, profile.entered[0].item.gid);
			Assert.True(profile.entered[0].isAnimationEnable);
			Assert.False(Facade.Instance.stateManager.GetState("summonResult").isShow);
		}

		/// <summary>
		/// With no gems, friend points or stones, every cost turns red and doGacha is not sent.
		/// Offer 0 explains in a dialog, offers 1 and 2 fetch payouts, and offer 3 opens
		/// UserItemPrompt.
		/// </summary>
		[Theory]
		[InlineData(0, "confirmDialoge")]
		[InlineData(1, "payouts")]
		[InlineData(2, "payouts")]
		[InlineData(3, "UserItemPrompt")]
		public void AnOfferThePlayerCannotPayAsksForMore(int offer, string asks)
		{
			using var game = new GameHarness();
			game.Boot();
			Facade.Instance.dataStoreManager.GetDataStore("playerinfo").SetValue("gems", 0);
			Facade.Instance.dataStoreManager.GetDataStore("playerinfo").SetValue("friendPoint", 0);
			// The inventory entry that the offer theory below sets as the stone count.
			Facade.Instance.dataStoreManager.GetDataStore("inventory").SetValue("assets[3].count", 0);
			OpenSummon(game);
			Assert.Equal(Color.red, Player.Find("ID_Cost[" + offer + "]").GetComponent<UINode>().color);
			Player.Click("Do_Summon[" + offer + "]");
			game.RunUntil(() => Facade.Instance.apiEndPoint.pending == 0);
			if (asks == "payouts")
				Assert.Contains("payouts", game.server.requests);
			else
				Assert.NotNull(Player.Find(asks));
			if (asks == "confirmDialoge")
				Assert.Contains("text=Not enough friend points.", Player.Dump("confirmDialoge"));
			Assert.DoesNotContain("doGacha", game.server.requests);
		}

		/// <summary>
		/// The default reply contains a five-star card, so the prompt appears; NoFiveStars gives no
		/// RateBtn.
		/// </summary>
		[Theory]
		[InlineData(null, true)]
		[InlineData(NoFiveStars, false)]
		public void AFiveStarCardOpensTheRatingDialogWhoseOkOpensTheAppUrl(string reply, bool asks)
		{
			using var game = reply == null ? new GameHarness() : new GameHarness("doGacha", reply);
			game.Boot();
			var logs = new List<string>();
			// Catches log text, where the opened URL appears as "Application.OpenURL " followed by
			// the URL.
			System.Action<LogType, string> keep = (type, text) => logs.Add(text);
			UnityEngine.Debug.onLog += keep;
			Summon(game, 1);
			game.RunUntil(() => Player.Find("summonResult") != null);
			Assert.Equal(asks, Player.Find("RateBtn") != null);
			if (!asks) return;
			Player.Click("RateBtn");
			UnityEngine.Debug.onLog -= keep;
			Assert.Contains("Application.OpenURL " + AppMgr.Instance.GetAppUrl(), logs);
			Assert.Null(Player.Find("AppIRater"));
		}

		/// <summary>
		/// Each row gives a cost and the draws the default player can afford. Type 1 names
		/// Item.&lt;subType&gt;, type 2 names Card.&lt;subType&gt; and affords none here, type 3
		/// names a Resource icon per subType, and only type 3 with subType 6 counts as gems.
		/// </summary>
		[Theory]
		[InlineData(1, 4, 1, 6, "Item.4")]
		[InlineData(2, 13001, 1, 0, "Card.13001")]
		[InlineData(3, 1, 4, 3, "Resource.ap")]
		[InlineData(3, 2, 2, 3, "Resource.bp")]
		[InlineData(3, 4, 1000, 5, "Resource.gold")]
		[InlineData(3, 5, 100, 3, "Resource.fp")]
		[InlineData(3, 6, 50, 3, "Resource.gems")]
		public void CanPurchaseCountsTheDrawsACostAffordsAndNamesItsIcon(int type, int subType, int count, int draws, string icon)
		{
			using var game = new GameHarness();
			game.Boot();
			var cost = new JObject { ["type"] = type, ["subType"] = subType, ["count"] = count };
			Assert.Equal(draws, PropertyUtil.CanPurchase(cost));
			Assert.Equal(icon, PropertyUtil.GetPurchaseIcon(cost));
			Assert.Equal(type == 3 && subType == 6, PropertyUtil.IsGems(cost));
		}

		// Offer 1: a stone or 50 gems, one draw; offer 2: 45 gems a draw, ten at once; offer 0: 100 friend points a draw, up to ten.
		[Theory]
		[InlineData(1, 0, "Resource.gems", "50", true)]
		[InlineData(2, 6, "Resource.gems", "450", false)]
		[InlineData(0, 6, "Resource.fp", "300", true)]
		public void AnOfferShowsTheIconAndAmountOfWhatThePlayerCanPay(int offer, int stones, string icon, string amount, bool enough)
		{
			using var game = new GameHarness();
			game.Boot();
			// Offer 1 with no stones falls back to 50 gems. Offer 2 shows 10 x 45 = 450 gems in
			// red. Offer 0 shows 300 because the friend points afford 3 draws, which matches the
			// fp row above.
			Facade.Instance.dataStoreManager.GetDataStore("inventory").SetValue("assets[3].count", stones);
			OpenSummon(game);
			string shown = Player.Dump("gacha[" + offer + "]");
			Assert.Contains("icon [UISprite] spriteName=" + icon, shown);
			Assert.Contains("ID_Cost [UILabel] text=" + amount, shown);
			Assert.Equal(enough ? Color.white : Color.red, Player.Find("ID_Cost[" + offer + "]").GetComponent<UINode>().color);
		}
	}
}

/*
 * Exercises features reached through the player harness: a Facebook login that binds the account
 * only once, the Game Center singleton, the PositionChase follower, and two data-linked widgets
 * built from JSON node trees. Player.Call, Player.Click and Player.Find act on the live scene by
 * object name. game.server records the commands and bodies the game sends, so a test can check
 * both the screen and the traffic.
 */
using System.Linq;
using FC;
using FC.DS;
using FC.UI;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityPlayer;
using Xunit;

namespace Game.Tests
{
	// Facebook binding, Game Center, and the components no screen of the game uses (battle team panel, guild shop row).
	public class SocialTests
	{
		[Fact]
		public void FacebookLoginBindsTheAccountThenSaysAlreadyLoggedIn()
		{
			using var game = new GameHarness();
			game.Boot();
			// The first login binds the account: the game sends getOpenIdInfo with the device
			// naid, the openid the Facebook login returned, and type "facebook".
			Player.Call("KBFacebookMgr.Instance.LoginFacebook");
			// Waits both for the command to go out and for its reply to be handled.
			game.RunUntil(() => game.server.requests.Contains("getOpenIdInfo") && Facade.Instance.apiEndPoint.pending == 0);
			JToken data = game.server.bodies.Last(b => (string)b["cmd"] == "getOpenIdInfo")["data"];
			Assert.Equal(PrivetorLab.Core.KID.naid, (string)data["naid"]);
			Assert.Equal("100000000000001", (string)data["openid"]);
			Assert.Equal("facebook", (string)data["type"]);

			// A second login finds the account bound; it shows the facebook.alreadylogin message
			// and sends no second getOpenIdInfo.
			Player.Call("KBFacebookMgr.Instance.LoginFacebook");
			game.RunUntil(() => Player.Find("confirmDialoge") != null);
			Assert.Equal(StringUtil.GetString("facebook.alreadylogin"), Player.Find("confirmDialoge/ConfirmDialoge_Desc").GetComponent<UILabel>().text);
			Assert.Single(game.server.requests, "getOpenIdInfo");
		}

		[Fact]
		public void GameCenterMakesItsObjectOnce()
		{
			using var game = new GameHarness();
			// The first read makes one AppleGameCenter object, and later reads return that same
			// instance.
			AppleGameCenter first = AppleGameCenter.Instance;
			Assert.Same(first, AppleGameCenter.Instance);
			Assert.Single(Engine.AllObjects(), go => go.name == "AppleGameCenter");
		}

		[Fact]
		public void PositionChaseFollowsSmoothlyAndSnapsWhenDisabled()
		{
			using var game = new GameHarness();
			GameObject target = new GameObject("target");
			target.transform.position = new Vector3(1, 0, 0);
			// The chaser starts at x 0 and keeps the offset it had when the target was assigned: 0
			// - 1 = -1, so a target at 11 gives a rest point of 10.
			PositionChase chase = new GameObject("chaser").AddComponent<PositionChase>();
			chase.smooth = 0.3f;
			chase.target = target;
			target.transform.position = new Vector3(11, 0, 0);
			// With smooth 0.3, a single frame covers only part of the distance.
			Engine.Step();
			float x = chase.transform.position.x;
			Assert.InRange(x, 0.01f, 5f);
			for (int i = 0; i < 60; i++) Engine.Step();
			// Sixty frames later it has kept moving forward without passing 10, and it sits at 10
			// to one decimal place.
			Assert.InRange(chase.transform.position.x, x, 10f);
			Assert.Equal(10f, chase.transform.position.x, 1);

			target.transform.position = new Vector3(21, 5, 0);
			// Disabling jumps straight to the target plus the offset: (21 - 1, 5, 0).
			chase.enabled = false;
			Assert.Equal(new Vector3(20, 5, 0), chase.transform.position);
		}

		/// <summary>
		/// Node tree named the way the team panel looks up its parts; each grid holds one template
		/// child that gets repeated per entry.
		/// </summary>
		const string TeamView = @"{""children"":[
			{""name"":""ID_HpProgress"",""type"":""UIProgressBar""},{""name"":""ID_HpNum"",""type"":""UILabel""},
			{""name"":""ID_TeamID"",""type"":""UILabel""},{""name"":""ID_Level"",""type"":""UILabel""},
			{""name"":""ID_Buff"",""type"":""UIGrid"",""children"":[{""name"":""buff"",""type"":""UISprite""}]},
			{""name"":""ID_Combo"",""type"":""UIGrid"",""children"":[{""name"":""combo"",""type"":""UILabel""}]}]}";

		[Fact]
		public void TeamPanelShowsHpLevelPortraitBuffsAndCombosAndHidesWithoutCards()
		{
			using var game = new GameHarness();
			game.Boot();
			// The effect table uses the string "7", while the team's buff uses the number 7; the
			// lookup still matches them.
			Facade.Instance.dataStoreManager.GetDataStore("gds").SetValue("skillEffect", JArray.Parse("[{'effectId':'7','effectImg':'Buff/atk_up'}]"));
			DataStoreJson battle = Facade.Instance.dataStoreManager.CreateDataStoreJson("battle");
			battle.SetValue("", "{'teams':[{'cards':[{'baseId':14005}],'HP':300,'maxHP':400,'level':12,'buffList':[{'effectId':7}],'combo':[{'comboId':3},{'comboId':4}]}]}");
			UINode team = ScreensManager.CreateNode("team", TeamView);

			// The 2 shows up as the team number; the panel reads the team at teams[0] of the
			// battle store.
			UIDataLinkTeam.Link(team, "battle", "teams[0]", 2, true);
			// 300 HP of 400 gives 0.75, and the portrait path is ArtOTA/Portrait/ followed by the
			// first card's baseId.
			Assert.Equal(0.75f, team.GetUINode("ID_HpProgress").GetComponent<UIProgressBar>().progress);
			Assert.Equal("300", team.GetUINode("ID_HpNum").GetComponent<UILabel>().text);
			Assert.Equal("2", team.GetUINode("ID_TeamID").GetComponent<UILabel>().text);
			Assert.Equal("12", team.GetUINode("ID_Level").GetComponent<UILabel>().text);
			Assert.Equal("ArtOTA/Portrait/14005", team.data);
			Assert.Equal(new[] { "Buff/atk_up" }, team.GetUINode("ID_Buff").GetComponentsInChildren<UISprite>().Select(s => s.spriteName));
			UILabel[] combos = team.GetUINode("ID_Combo").GetComponentsInChildren<UILabel>();
			// One label per combo, with the text combo.name. followed by its comboId.
			Assert.Equal(new[] { "combo.name.3", "combo.name.4" }, combos.Select(l => l.text));
			Assert.All(combos, l => Assert.False(l.click));

			// Emptying the cards hides the whole panel through the same store link.
			battle.SetValue("teams[0].cards", new JArray());
			Assert.False(team.gameObject.activeSelf);
		}

		[Fact]
		public void GuildShopRowCountsUpAndDownToOne()
		{
			using var game = new GameHarness();
			game.Boot();
			Facade.Instance.dataStoreManager.CreateDataStoreJson("shop").SetValue("", "{'items':[{'id':1}]}");
			UINode row = ScreensManager.CreateNode("row", @"{""children"":[{""name"":""buyItemCount"",""type"":""UILabel""},
				{""name"":""BuyItem""},{""name"":""Amount_Plus_Button""},{""name"":""Amount_Minus_Button""}]}");
			GuildShopItemDataLink link = row.gameObject.AddComponent<GuildShopItemDataLink>();
			link.dataStoreID = "shop";
			link.dataPath = "items[0]";
			// Sync runs after the store id and path are set; the count starts at 1.
			link.Sync();
			UILabel count = row.GetUINode("buyItemCount") as UILabel;
			Assert.Equal("1", count.text);
			Player.Click("row/Amount_Plus_Button");
			Player.Click("row/Amount_Plus_Button");
			Assert.Equal("3", count.text);
			Player.Click("row/Amount_Minus_Button");
			Assert.Equal("2", count.text);
			// Minus stops at 1: 2 goes to 1, and the next press leaves it at 1.
			Player.Click("row/Amount_Minus_Button");
			Player.Click("row/Amount_Minus_Button");
			Assert.Equal("1", count.text);
		}
	}
}

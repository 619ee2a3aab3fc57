/*
 * Tests the guild screens by booting to home and clicking the guild entry in chrome's menu. The
 * default getGuild reply has the player in a guild. The noguild reply from the sibling data
 * directory leads to the gate instead. Actions are checked through game.Sent, which returns the
 * data of the last request with a given command. Lists are read with Texts, which walks the
 * indexed copies of a label. Some tests rewrite a reply file between steps so that the next page
 * or search returns different rows.
 */
using System.IO;
using System.Linq;
using FC;
using FC.UI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityPlayer;
using Xunit;
using static Game.Tests.GameHarness;

namespace Game.Tests
{
	// The guild: gate, create, crest editor, join, guild home and its tabs, invite, shop.
	public class GuildTests
	{
		static readonly string dataDir = GameServer.Server.defaultDataDir;
		/// <summary>
		/// The no-guild reply is read from a sibling data directory, and tests patch it with string
		/// Replace.
		/// </summary>
		static readonly string noGuild = File.ReadAllText(Path.Combine(dataDir, "..", "noguild", "getGuild.json"));

		// The default getGuild reply with the viewer's memberType and, if given, other guild info fields.
		static string GetGuild(int memberType, string info = "{}")
		{
			JObject reply = JObject.Parse(File.ReadAllText(Path.Combine(dataDir, "getGuild.json")));
			JObject guild = (JObject)reply["events"][0]["data"]["guildInfo"];
			guild["memberType"] = memberType;
			// Merges extra fields into guildInfo with array replace, so a given guildEvents list
			// replaces the default one instead of merging element by element.
			guild.Merge(JObject.Parse(info), new JsonMergeSettings { MergeArrayHandling = MergeArrayHandling.Replace });
			return reply.ToString();
		}

		// Boots to home, then opens the guild from chrome's menu.
		static GameHarness Guild(params string[] replies)
		{
			var game = new GameHarness(replies);
			game.Boot();
			// Boot only waits for the login. Loading progress is set to 1, and the loop below
			// waits until chrome's guild entry exists and nothing is pending.
			GameStateLoading.progress = 1;
			game.RunUntil(() => Player.Find("menu/guild") != null && Facade.Instance.apiEndPoint.pending == 0);
			Click(game, "menu/guild");
			return game;
		}

		static void Settle(GameHarness game)
		{
			// Steps one frame so typed input is taken in, then waits until every request is
			// answered.
			Engine.Step(Player.FrameTime);
			game.RunUntil(() => Facade.Instance.apiEndPoint.pending == 0);
		}
		static void Click(GameHarness game, string name) { game.Do("click " + name); }
		static void Type(GameHarness game, string name, string text) { Player.Type(name, text); Settle(game); }
		static string[] Texts(string name)
		{
			// Reads name[0], name[1] and so on up to the first missing one, at most 50. So a gap
			// in the indexes cuts the list short.
			return Enumerable.Range(0, 50).Select(i => Player.Find(name + "[" + i + "]")).TakeWhile(go => go != null).Select(go => go.GetComponent<UILabel>().text).ToArray();
		}

		[Fact]
		public void GateOffersCreateOrJoinAndCloseGoesHome()
		{
			using var game = Guild("getGuild", noGuild);
			Assert.Equal("GuildGate", Top());
			Assert.Equal("Create or join a guild", Text("GuildGate/title"));
			Click(game, "GuildGate/CloseBtn");
			Assert.Equal("chrome", Top());
			Click(game, "menu/guild");
			Click(game, "GuildGate/CreateBtn");
			Assert.Equal("GuildCreate", Top());
		}

		[Fact]
		public void CreateShowsThePriceSendsCreateGuildAndOpensTheCrestEditorFirstTime()
		{
			// Raises needGold in the reply to 9000, and the price then shows in red.
			using var game = Guild("getGuild", noGuild.Replace("\"needGold\":1000", "\"needGold\":9000"));
			Click(game, "GuildGate/CreateBtn");
			Assert.Equal("9000", Text("GuildCreate/price"));
			Assert.Equal(Color.red, Player.Find("GuildCreate/price").GetComponent<UILabel>().color);
			Type(game, "NameTextBg", "Newcomers");
			Type(game, "DescTextBg", "Hi all");
			Click(game, "InviteCheckBox");
			Click(game, "createBtn");
			// With the invite box checked, createGuild sends type 3.
			Assert.Equal(JObject.Parse("{name:'Newcomers',description:'Hi all',type:3}"), game.Sent("createGuild"));
			// The first creation opens the crest editor. Closing it still sends editCrest with
			// shape 1 and moves on to GuildMain.
			Assert.Equal("GuildEditCrest", Top());
			Click(game, "GuildEditCrest/CloseBtn");
			Assert.Equal("1", (string)game.Sent("editCrest")["crestShapeId"]);
			Assert.Equal("GuildMain", Top());
		}

		[Theory]
		[InlineData("ab", false)]
		[InlineData("Wolf pack", false)]
		[InlineData("Wolf!", false)]
		[InlineData("abcdefghijklmnopq", false)]
		[InlineData(" Red_Wolves1 ", true)]
		public void GuildNameNeedsThreeToSixteenLettersDigitsOrUnderscores(string name, bool valid)
		{
			using var game = Guild("getGuild", noGuild);
			Click(game, "GuildGate/CreateBtn");
			// "ab" is too short, the inner space and "!" are not allowed, and 17 letters are too
			// many. The name padded with spaces on both ends is accepted.
			Type(game, "NameTextBg", name);
			Click(game, "createBtn");
			Assert.Equal(valid, game.server.requests.Contains("createGuild"));
			Assert.Equal(valid ? "GuildEditCrest" : "confirmDialoge", Top());
			if (!valid) Assert.Equal("Use 3-16 letters, digits or _.", Text("ConfirmDialoge_Desc"));
		}

		[Fact]
		public void CrestEditorListsTheGdsTablesPreviewsAPickAndSaves()
		{
			using var game = Guild();
			Click(game, "mp_crest");
			Assert.Equal("GuildEditCrest", Top());
			// Cells are indexed from zero, so shapeCell[2] picks sprite "3". Probing four color
			// slots finds only three.
			Assert.Equal(new[] { "1", "2", "3" }, Enumerable.Range(0, 3).Select(i => Player.Find("ShapeList/shapeAtlas[" + i + "]").GetComponent<UISpriteAtlas>().spriteName));
			Assert.Null(Player.Find("baseColorList"));
			Click(game, "shapeCell[2]");
			Click(game, "styleCell[1]");
			Click(game, "emblemCell[2]");
			Click(game, "BaseColorEdit");
			Assert.Equal(3, Enumerable.Range(0, 4).Count(i => Player.Find("baseColorList/colorItem[" + i + "]") != null));
			Click(game, "baseColorList/colorItem[1]");
			Click(game, "PrimaryColorEdit");
			Click(game, "primaryColorList/colorItem[2]");
			Assert.Equal("3", Player.Find("CrestPreview/shapeAtlas").GetComponent<UISpriteAtlas>().spriteName);
			Assert.Equal(new Color(40 / 255f, 80 / 255f, 200 / 255f, 1), Player.Find("CrestPreview/styleAtlas").GetComponent<UINode>().color);
			Click(game, "SaveBtn");
			// The shape, style and emblem ids follow the picked cell plus one, but the primary
			// color id does not follow its index.
			Assert.Equal(JObject.Parse("{crestShapeId:'3',crestStyleId:'2',crestBaseColor:'2',crestPrimaryColor:'6',crestEmblem:'3'}"), game.Sent("editCrest"));
			Assert.Equal("GuildMain", Top());
		}

		[Fact]
		public void JoinPagesSearchesAndJoinsOrRequestsByJoinType()
		{
			using var game = Guild("getGuild", noGuild);
			Click(game, "GuildGate/JoinBtn");
			// Each lookup asks for 2 guilds. Showmore asks for page 1 and appends, giving four
			// rows.
			Assert.Equal("2", (string)game.Sent("lookupGuild")["count"]);
			Assert.Equal(new[] { "Wolves", "Ravens" }, Texts("GuildItemList/name"));
			Click(game, "GuildItemList/Showmore");
			Assert.Equal("1", (string)game.Sent("lookupGuild")["page"]);
			Assert.Equal(new[] { "Wolves", "Ravens", "Wolves", "Ravens" }, Texts("GuildItemList/name"));
			// "Ra!" is refused with a dialog. A valid prefix search then replaces the list rather
			// than appending.
			Type(game, "NameTextBg", "Ra!");
			Click(game, "GuildJoin/CreateBtn");
			Assert.Equal("confirmDialoge", Top());
			Click(game, "ButtonOK");
			Type(game, "NameTextBg", "Ra");
			Click(game, "GuildJoin/CreateBtn");
			Assert.Equal("Ra", (string)game.Sent("lookupGuild")["prefix"]);
			Assert.Equal(new[] { "Wolves", "Ravens" }, Texts("GuildItemList/name"));
			// Row 1's join type needs approval, so its button reads Request and sends request. Row
			// 0 joins directly and lands in GuildMain.
			Click(game, "NormalPal[1]");
			Assert.Equal("Request", Text("Join_label"));
			Click(game, "DetailInfo/JoinBtn");
			Assert.Equal("3", (string)game.Sent("request")["guildId"]);
			Click(game, "NormalPal[0]");
			Click(game, "DetailInfo/JoinBtn");
			Assert.Equal("2", (string)game.Sent("join")["guildId"]);
			Assert.Equal("GuildMain", Top());
			Assert.Equal("Wolves", Text("Title_GuildName"));
		}

		[Fact]
		public void MainTabShowsInfoLevelAndFeedAndSavesTheAnnouncementOnLeaving()
		{
			using var game = Guild();
			Assert.Equal("Knights", Text("Title_GuildName"));
			Assert.Equal("LV3", Text("GuildLevelValue"));
			Assert.Equal(0.6f, Player.Find("levelExpBar").GetComponent<UIProgressBar>().progress, 3);
			// Typing alone sends nothing. The announcement is saved only when the main tab is
			// left.
			Type(game, "AnnounceLabel", "Raid tonight");
			Assert.DoesNotContain("editAnnouncement", game.server.requests);
			Click(game, "MembersBtn");
			Assert.Equal(JObject.Parse("{guildId:'1',announcement:'Raid tonight'}"), game.Sent("editAnnouncement"));
		}

		[Fact]
		public void MembersTabActionsSendTheirRequests()
		{
			using var game = Guild();
			Click(game, "MembersBtn");
			Assert.Equal(new[] { "Player", "Aria", "Bram", "Cora" }, Texts("GuildMemberList/PlayerName"));
			Click(game, "member[1]");
			Assert.True(Player.Find("SelectedMask") != null && Player.Find("SelectedMask[1]") == null);
			// Actions 0, 2 and 3 send kick, demote and promote for the selected member id. Action
			// 4 logs an error naming newMessage and closes the action bar.
			Click(game, "action0_Btn");
			Click(game, "action2_Btn");
			Click(game, "action3_Btn");
			Assert.Equal(new[] { 10002, 10002, 10002 }, new[] { "kick", "demote", "promote" }.Select(c => (int)game.Sent(c)["to"]));
			Click(game, "action4_Btn");
			Assert.Contains(game.errors, e => e.Contains("newMessage"));
			Assert.Null(Player.Find("member_ActionBar"));
			Click(game, "member[1]");
			Click(game, "action1_Btn");
			Assert.Equal("10002", (string)game.Sent("getOtherInfo")["other"]);
			Assert.Equal("playerInfo", Top());
			Assert.Equal("Aria", Text("PalyerInfo_Name"));
			Facade.Instance.stateManager.PopState();
			Click(game, "member[1]");
			// Action 5 sends getVSInfo with the member id as playerGuild and leads to the versus
			// screen on the ruins scene.
			Click(game, "action5_Btn");
			Assert.Equal("10002", (string)game.Sent("getVSInfo")["playerGuild"]);
			// Collects what the battle state records, so the battle entry can be checked for the
			// member id.
			var battle = ArenaTests.Record(GameStateBattle.StateName);
			game.RunUntil(() => Player.Find("versus") != null);
			Assert.Equal("Battle_ruins", GameStateVersus.battleSceneName);
			Click(game, "battle");
			game.RunUntil(() => battle.Count > 0);
			Assert.Contains("\"player\": \"10002\"", battle[0]);
		}

		[Theory]
		[InlineData(1, "|kick PlayerInfo demote promote mail fight|kick PlayerInfo demote promote mail fight|kick PlayerInfo promote mail fight")]
		[InlineData(2, "|PlayerInfo mail fight|kick PlayerInfo demote mail fight|kick PlayerInfo promote mail fight")]
		[InlineData(3, "|PlayerInfo mail fight|PlayerInfo mail fight|kick PlayerInfo mail fight")]
		[InlineData(4, "|PlayerInfo mail fight|PlayerInfo mail fight|PlayerInfo mail fight")]
		public void EachRoleGetsItsActionsForEachTarget(int viewer, string expected)
		{
			using var game = Guild("getGuild", GetGuild(viewer));
			Click(game, "MembersBtn");
			string shown = string.Join("|", Enumerable.Range(0, 4).Select(m =>
			{
				Click(game, "member[" + m + "]");
				// Reads the six action slots in order and keeps the sprite names of those that
				// exist. member[0] shows none for any viewer, hence the leading "|".
				return string.Join(" ", Enumerable.Range(0, 6).Select(i => Player.Find("actionBar_item" + i + "/mem_action" + i))
					.Where(go => go != null).Select(go => go.GetComponent<UISpriteAtlas>().spriteName));
			}));
			Assert.Equal(expected, shown);
		}

		[Fact]
		public void EventFeedTextForEachType()
		{
			// Actors for event types 1 to 16, in order. Type 8 produces no line, so 16 events give
			// 15 texts.
			string[] actors = "Player;Aria;Bram;Player,Cora;Player,Bram,3;Player,Aria,4;Player,2;x;Aria,11001;Aria,11002;Player;Player;Bram,1;Aria,110020,;110020,1;Player".Split(';');
			var events = new JArray(Enumerable.Range(1, 16).Select(t => new JObject { ["type"] = t, ["actor"] = new JArray(actors[t - 1].Split(',')), ["create"] = 1700000000 }));
			using var game = Guild("getGuild", GetGuild(1, new JObject { ["guildEvents"] = new JArray(new JObject { ["events"] = events }) }.ToString()));
			Assert.Equal(new[] { "Player created the guild.", "Aria joined.", "Bram left.", "Player removed Cora.", "Player made Bram Elite.",
				"Player made Aria Member.", "Player set the join rule to Approval.", "Aria summoned Footman.", "Aria found Archer.",
				"Player began disbanding the guild.", "Player stopped the disbanding.", "Bram found BP Potion.", "Aria called Frost Drake.",
				"Frost Drake: fell", "Player edited the description." }, Texts("EventList/eventValue").Select(t => t.Substring(t.IndexOf("  ") + 2)));
		}

		static string Lookup(int first, int count, int nextPage)
		{
			// Builds one page with guilds first to first+count−1, each with rank equal to its id,
			// plus the given nextPage.
			var guilds = new JArray(Enumerable.Range(first, count).Select(i => new JObject { ["id"] = i, ["rank"] = i, ["name"] = "G" + i, ["joinType"] = 1 }));
			return new JObject { ["events"] = new JArray(new JObject { ["id"] = "lookupGuild", ["data"] = new JObject { ["status"] = 1, ["nextPage"] = nextPage, ["guilds"] = guilds } }) }.ToString();
		}

		[Fact]
		public void LeaderboardListsTheLookupAndItsShowMoreRowPages()
		{
			using var game = Guild("lookupGuild", Lookup(1, 16, 1));
			Click(game, "LeaderBtn");
			Assert.Equal(JObject.Parse("{prefix:'',page:0,count:16,searchType:1}"), game.Sent("lookupGuild"));
			Assert.Equal(Enumerable.Range(1, 16).Select(i => "G" + i), Texts("LeaderBoardItemList/name"));
			// Rewrites the reply so Showmore returns G17 to G19. These are appended to the first
			// 16.
			File.WriteAllText(Path.Combine(game.server.dataDirs[0], "lookupGuild.json"), Lookup(17, 3, 2));
			Click(game, "LeaderBoardItemList/Showmore");
			Assert.Equal(1, (int)game.Sent("lookupGuild")["page"]);
			Assert.Equal(Enumerable.Range(1, 19).Select(i => "G" + i), Texts("LeaderBoardItemList/name"));
		}

		[Fact]
		public void OptionsTabSavesJoinTypeTitlesAndDescriptionAndDisbandsAfterAConfirm()
		{
			using var game = Guild();
			Click(game, "OptionsBtn");
			Assert.Equal("Elite", Text("Op_EliteValue"));
			// Checking invite turns joinType into '3'. Both saveOption and editDesc are sent when
			// the options tab is left for the main tab.
			Click(game, "op_checkBox_invite");
			Type(game, "Op_EliteValue", "Champion");
			Type(game, "op_DescValue", "Brave");
			Click(game, "MainBtn");
			Assert.Equal(JObject.Parse("{joinType:'3',leaderAlias:'Leader',officerAlias:'Officer',eliteAlias:'Champion',memberAlias:'Member'}"), game.Sent("saveOption"));
			Assert.Equal(JObject.Parse("{guildId:'1',desc:'Brave'}"), game.Sent("editDesc"));
			Click(game, "OptionsBtn");
			// Disband needs a confirm first. After that the button swaps to UnDisband, which sends
			// undisband and swaps back.
			Click(game, "op_DisbandBtn");
			Assert.Equal("Disband the guild? It ends in 24h.", Text("ConfirmDialoge_Desc"));
			Click(game, "ButtonOK");
			Assert.Contains("disband", game.server.requests);
			Assert.NotNull(Player.Find("op_UnDisbandBtn"));
			Click(game, "op_UnDisbandBtn");
			Assert.Contains("undisband", game.server.requests);
			Assert.NotNull(Player.Find("op_DisbandBtn"));
		}

		[Fact]
		public void MemberLeavesAfterAConfirm()
		{
			using var game = Guild("getGuild", GetGuild(4));
			Click(game, "OptionsBtn");
			// For this viewer the options button reads Leave. Cancel sends nothing, and OK sends
			// leave and returns to chrome.
			Assert.Equal("Leave", Text("GuildOptionBtnLabel"));
			Click(game, "op_DisbandBtn");
			Player.Click("ButtonCancel");
			Assert.DoesNotContain("leave", game.server.requests);
			Click(game, "op_DisbandBtn");
			Assert.Equal("Leave the guild?", Text("ConfirmDialoge_Desc"));
			Click(game, "ButtonOK");
			Assert.Contains("leave", game.server.requests);
			Assert.Equal("chrome", Top());
		}

		[Theory]
		[InlineData("Chief", "Officer", null)]
		[InlineData("Chief1", "Officer", "Titles may hold letters only.")]
		[InlineData("Chief", "Chief", "Titles must differ.")]
		public void TitlesMustBeLettersOnlyAndDiffer(string leader, string officer, string dialog)
		{
			using var game = Guild();
			Click(game, "OptionsBtn");
			Type(game, "Op_LeaderValue", leader);
			Type(game, "Op_OfficerValue", officer);
			// A title with a digit, or two equal titles, shows a dialog and blocks saveOption.
			Click(game, "MainBtn");
			Assert.Equal(dialog == null, game.server.requests.Contains("saveOption"));
			if (dialog != null) Assert.Equal(dialog, Text("ConfirmDialoge_Desc"));
		}

		[Theory]
		[InlineData("GuildCreate")]
		[InlineData("GuildEditCrest")]
		[InlineData("GuildJoin")]
		public void EnteredWithoutGuildDataItStepsBack(string state)
		{
			using var game = new GameHarness().Home();
			// Without guild data loaded, each of these states steps straight back to chrome.
			FC.State.GameState.PushState(state);
			Assert.Equal("chrome", Top());
			Assert.NotNull(Player.Find("menu/guild"));
		}

		[Fact]
		public void InviteSendsTheTypedName()
		{
			using var game = Guild();
			Click(game, "InviteBtn");
			Assert.Equal("GuildInvite", Top());
			Type(game, "NameBg", "Aria");
			Click(game, "SendBtn");
			Assert.Equal("Aria", (string)game.Sent("invite")["name"]);
			Click(game, "GuildInvite/CloseBtn");
			Assert.Equal("GuildMain", Top());
		}

		[Fact]
		public void ShopShowsItsScreenMenuAndBackground()
		{
			using var game = Guild();
			// Enters the shop by calling GotoState through the host rather than by a click, then
			// settles.
			Player.Call("FC.State.GameState.GotoState", "GuildShop");
			Settle(game);
			Assert.NotNull(Player.Find("GuildShop"));
			Assert.True(Player.Find("menu/inventory") != null && Player.Find("menu/back") != null);
			Assert.Equal("Art/Common/background/common_bg", Player.Find("ID_BackGround").GetComponent<UINode>().data);
		}
	}
}

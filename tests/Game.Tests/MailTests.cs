/*
 * Tests the mail screen, its data stores and the home badge by driving the game through a harness
 * and reading rows back as strings. Row turns a list row into "from|subject|read|picture", and
 * Restart reboots on the same PlayerPrefs and waits until the new login has been handled. Several
 * tests write to MailManager's per-type mail objects directly, then check what ends up in the
 * ds_mailListRecv or ds_mailListSent stores, in PlayerPrefs, or in the next updateSeed body. A
 * probe state is registered under a detail screen's name so that a row tap can be checked by the
 * data it passed in.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using FC;
using FC.State;
using FC.UI;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityPlayer;
using Xunit;
using static Game.Tests.GameHarness;

namespace Game.Tests
{
	// Stands in for a mail detail screen (not in this project): keeps what it is entered with.
	class MailInfoProbe : GameState
	{
		readonly string name;
		/// <summary>
		/// Holds the data from the most recent OnEnter, so a test can check what a row tap pushed
		/// with.
		/// </summary>
		public object entered;
		public MailInfoProbe(string name) { this.name = name; }
		/// <summary>
		/// Returning the given name lets the probe take the place of whichever detail screen a tab
		/// pushes, once it has been registered.
		/// </summary>
		public override string id { get { return name; } }
		protected override void OnEnter(object data) { entered = data; }
	}

	// The mail screen: tabs, lists, selection, delete, the sent store, updateSeed and the home badge.
	public class MailTests
	{

		// A row as "from|subject|read or unread|picture or logo".
		static string Row(int i)
		{
			GameObject go = Player.Find("MailList/row[" + i + "]");
			// A null result means there is no row at that index, which tests use to assert the
			// length of the list.
			if (go == null) return null;
			UINode row = go.GetComponent<UINode>();
			UILabel from = (UILabel)row.GetUINode("FromeLabel");
			UINode pic = row.GetUINode("uipicRef");
			// Read state comes only from the sender label being gray. The last field is the card
			// picture's sprite name, or "logo" when uipicRef is hidden.
			return from.text + "|" + ((UILabel)row.GetUINode("SubjectLabel")).text + "|" + (from.color.Equals(Color.gray) ? "read" : "unread")
				+ "|" + (pic.gameObject.activeSelf ? pic.GetUINode("pic").GetComponent<UISprite>().spriteName : "logo");
		}

		// A new start of the game on the same device (same PlayerPrefs), run until its login is handled.
		static void Restart(GameHarness game)
		{
			// The logins are counted before the reset, so the wait below can tell the new run's
			// login apart from the earlier ones.
			int logins = game.server.requests.Count(r => r == "login");
			Engine.Reset();
			game.Boot();
			// Waiting for no pending requests as well ensures that the login reply and the calls
			// that follow it have been handled before any assertion.
			game.RunUntil(() => game.server.requests.Count(r => r == "login") > logins && Facade.Instance.apiEndPoint.pending == 0);
		}

		static MailBase Mail(GameStateMail.ECheckType type) { return MailManager.Instance.GetMail(type); }

		/// <summary>
		/// Builds a sent-mail entry with a given id. The default title "t" shows up in the expected
		/// "2:t" strings.
		/// </summary>
		static MailItemVO Vo(int id, string title = "t") { return new MailItemVO { mailId = id, title = title, senderName = "Player" }; }

		[Fact]
		public void HomeBadgeCountsUnreadAndTheMailButtonOpensMail()
		{
			using var game = new GameHarness();
			game.Home();
			// The home badge shows three unread items across all kinds of mail before the screen
			// has been opened.
			Assert.Equal("3", Text("MAIL/mailTip/MailCount"));
			game.Do("click MAIL");
			Assert.Equal("mail", Facade.Instance.stateManager.GetTopStateName());
			Assert.NotNull(Row(1));
			Assert.Null(Player.Find("NoMail"));
		}

		[Theory]
		[InlineData("MessagesTab", "Aria|Join our guild|unread|Cards/126_126/14005", "Bram|Thanks for the help|read|logo")]
		[InlineData("AttachmentTab", "Admin|Your mailbox is full|unread|logo", null)]
		[InlineData("NotificationsTab", "Admin|Aria added you as a friend.|unread|Cards/126_126/14005", "Admin|Bram invited you to Knights.|read|logo")]
		[InlineData("SentTab", null, null)]
		public void EachTabListsItsRows(string tab, string row0, string row1)
		{
			using var game = new GameHarness();
			game.Home();
			game.Do("click MAIL");
			game.Do("click " + tab);
			Assert.Equal(row0, Row(0));
			Assert.Equal(row1, Row(1));
			Assert.Null(Row(2));
			// The NoMail node exists exactly when the tab has no first row.
			Assert.Equal(row0 == null, Player.Find("NoMail") != null);
			// The first message row's time is shown as year-month-day and hour:minute.
			if (tab == "MessagesTab") Assert.Equal("2026-01-02 10:00", Text("MailList/row/TimeLabel"));
		}

		[Theory]
		[InlineData("{\"nid\":3,\"action\":\"friend\",\"actors\":[\"Cid\"]}", "Admin|Cid added you as a friend.")]
		[InlineData("{\"nid\":3,\"subject\":\"mail.bossend.body\",\"actors\":[\"Drake\",\"defeated\"]}", "Admin|Drake: defeated")]
		public void NotificationTextsAreFilledFromTheirActors(string notification, string shown)
		{
			// The reply key "notifiactions" is spelled as the updateSeed data uses it. A "friend"
			// action fills its one actor into a sentence, while the boss subject joins its two
			// actors as "Drake: defeated".
			using var game = new GameHarness("updateSeed", "{\"events\":[{\"id\":\"updateSeed\",\"data\":{\"notifiactions\":[" + notification + "]}}]}");
			game.Home();
			game.Do("click MAIL");
			game.Do("click NotificationsTab");
			Assert.StartsWith(shown + "|", Row(0));
		}

		[Fact]
		public void CheckboxesSelectAndDeleteRemovesTheSelectedFromTheStore()
		{
			using var game = new GameHarness();
			game.Home();
			game.Do("click MAIL");
			Assert.Null(Player.Find("DeleteBtn"));
			// A checkbox toggles: one click shows the tick and the delete button, and a second
			// click hides both again.
			game.Do("click ClickCheckBox[1]");
			Assert.NotNull(Player.Find("CheckOKSprite"));
			Assert.NotNull(Player.Find("DeleteBtn"));
			game.Do("click ClickCheckBox[1]");
			Assert.Null(Player.Find("DeleteBtn"));
			game.Do("click ClickCheckBox[1]");
			game.Do("click DeleteBtn");
			// Deleting checked row 1 removes mailId 1 from the received store, leaving only id 2,
			// and the list redraws with one row.
			Assert.Equal(new[] { 2 }, ((MailListVO)GameState.GetDataStore("ds_mailListRecv").GetValue("")).mails.Select(m => m.mailId));
			Assert.Null(Row(1));
			Assert.Null(Player.Find("DeleteBtn"));
			game.Do("click ClickCheckBox[0]");
			game.Do("click DeleteBtn");
			// Deleting the last row leaves the tab empty, so NoMail appears.
			Assert.NotNull(Player.Find("NoMail"));
		}

		[Theory]
		[InlineData("MessagesTab", "MailMessageInfo", 2)]
		[InlineData("AttachmentTab", "MailAttachment", 5)]
		[InlineData("NotificationsTab", "MailNotificationInfo", 2)]
		public void ATapOnARowPushesItsDetailScreen(string tab, string screen, int id)
		{
			using var game = new GameHarness();
			game.Home();
			var probe = new MailInfoProbe(screen);
			// The probe is registered under the screen's name before the tap, so pushing that name
			// enters the probe and records its data.
			Facade.Instance.stateManager.RegisterState(probe);
			game.Do("click MAIL");
			game.Do("click " + tab);
			game.Do("click MailList/row[0]");
			Assert.Equal(screen, Facade.Instance.stateManager.GetTopStateName());
			// Notification rows pass a NotificationItemDataLink.ParamObj carrying the item's nid,
			// and the other tabs pass a MailItemDataLink.ParamObj carrying its mailId. For the
			// tapped first row, param2 is expected to be 0 in both cases.
			if (probe.entered is NotificationItemDataLink.ParamObj n)
				Assert.Equal((id, 0), (((NotificationItemVO)n.param1).nid, (int)n.param2));
			else
			{
				var p = (MailItemDataLink.ParamObj)probe.entered;
				Assert.Equal((id, 0), (((MailItemVO)p.param1).mailId, (int)p.param2));
			}
		}

		[Fact]
		public void SentMailIsKeptPerUidAndReadBackAfterARestart()
		{
			using var game = new GameHarness();
			game.Boot();
			Mail(GameStateMail.ECheckType.Sent).AddData(Vo(1, "Hi"));
			Mail(GameStateMail.ECheckType.Sent).AddData(Vo(2));
			Mail(GameStateMail.ECheckType.Sent).AddData(Vo(1, "Hi again"));
			// The sent list is stored under a PlayerPrefs key that starts with the uid, here
			// 10001.
			Assert.Contains("Hi again", PlayerPrefs.GetString("10001_SentMailListPref"));

			Restart(game);
			Assert.Equal(2, Mail(GameStateMail.ECheckType.Sent).GetMailCount());
			var sent = (MailListVO)GameState.GetDataStore("ds_mailListSent").GetValue("");
			// Adding id 1 a second time leaves a single entry for it, holding the newer title.
			// After the restart it is listed first, ahead of id 2.
			Assert.Equal(new[] { "2:t", "1:Hi again" }, sent.mails.Select(m => m.mailId + ":" + m.title));

			// The login reply is rewritten to uid 10002, so the next boot looks up a different
			// PlayerPrefs key and finds no sent mail.
			string login = File.ReadAllText(Path.Combine(GameServer.Server.defaultDataDir, "login.json")).Replace("\"uid\": 10001", "\"uid\": 10002");
			File.WriteAllText(Path.Combine(game.server.dataDirs[0], "login.json"), login);
			Restart(game);
			Assert.Equal(0, Mail(GameStateMail.ECheckType.Sent).GetMailCount());
		}

		[Fact]
		public void SentMailKeepsTheNewestHundredNewestFirst()
		{
			using var game = new GameHarness();
			game.Boot();
			MailBase sent = Mail(GameStateMail.ECheckType.Sent);
			sent.AddData(Vo(3));
			sent.AddData(Vo(7));
			sent.AddData(Vo(5));
			// GetMaxID returns the highest id, 7, even though 5 was added last.
			Assert.Equal(7, sent.GetMaxID());
			sent.AppendDataList(new MailListVO { mails = Enumerable.Range(8, 150).Select(i => Vo(i)).ToList() });
			var list = ((MailListVO)GameState.GetDataStore("ds_mailListSent").GetValue("")).mails;
			// The 3 earlier mails plus ids 8 to 157 make 153 entries. Only the 100 highest, 157
			// down to 58, are kept, with the newest first.
			Assert.Equal(Enumerable.Range(58, 100).Reverse(), list.Select(m => m.mailId));
		}

		[Fact]
		public void UpdateSeedCarriesTheHighestMailIdsKnown()
		{
			using var game = new GameHarness();
			game.Home();
			GameHarness.NewRun();
			// The harness starts a new run, and the test waits for its second updateSeed. The
			// first updateSeed went out before any mail was known.
			game.RunUntil(() => game.server.requests.Count(r => r == "updateSeed") == 2);
			var seeds = game.server.bodies.Where(b => (string)b["cmd"] == "updateSeed").Select(b => b["data"]).ToList();
			Assert.Equal((0, 0), ((int)seeds[0]["mailMaxId"], (int)seeds[0]["attachmentMaxId"]));
			// The second seed carries the highest mail id (2) and attachment id (5) from the
			// earlier replies.
			Assert.Equal((2, 5), ((int)seeds[1]["mailMaxId"], (int)seeds[1]["attachmentMaxId"]));
		}

		[Fact]
		public void UnreadCountSumsTheUnreadOfEveryKind()
		{
			// Mails 1 to 10 have status 0 and mails 11 and 12 have status 1. The attachment has
			// status 1 and the notification has status 0.
			var mails = new JArray(Enumerable.Range(1, 12).Select(i => new JObject { ["mailId"] = i, ["status"] = i > 10 ? 1 : 0 }));
			using var game = new GameHarness("updateSeed", new JObject { ["events"] = new JArray(new JObject { ["id"] = "updateSeed", ["data"] = new JObject {
				["mails"] = mails, ["attachments"] = new JArray(new JObject { ["mailId"] = 1, ["status"] = 1 }),
				["notifiactions"] = new JArray(new JObject { ["nid"] = 1, ["status"] = 0 }) } }) }.ToString());
			game.Home();
			Mail(GameStateMail.ECheckType.Sent).AddData(Vo(1));
			// The ten status-0 mails plus the one notification give 11. The sent mail added just
			// before adds nothing.
			Assert.Equal(11, MailManager.Instance.GetAllUnreadCount());
			// The badge caps its text at "9+" once the count goes above nine.
			Assert.Equal("9+", Text("MAIL/mailTip/MailCount"));
			for (int i = 1; i <= 10; i++) Mail(GameStateMail.ECheckType.Messages).SetReaded(i);
			Mail(GameStateMail.ECheckType.Notifications).SetReaded(1);
			game.Do("click MAIL");
			game.Do("click menu/back");
			Assert.NotNull(Player.Find("MAIL"));
			// After mails 1 to 10 and the notification are marked read, opening mail and going
			// back leaves the badge hidden.
			Assert.Null(Player.Find("mailTip"));
		}
	}
}

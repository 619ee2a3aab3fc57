/*
 * Checks the state manager, the request pipeline and the data stores by driving a real Facade
 * inside a GameHarness. LogState appends each hook the state manager calls on it to a shared list,
 * so a test can compare the exact order of enter, leave, pause, continue and net-event calls. One
 * test follows a canned reply through the store update, the event dispatch and the request
 * callback. Another sends a request that fails. The rest cover store path syntax with a linked
 * label, and push, pop, goto and side states.
 */
using System.Collections.Generic;
using FC;
using FC.DS;
using FC.State;
using FC.UI;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// A state that records what the state manager does to it.
	class LogState : GameState
	{
		/// <summary>
		/// Serves as the state id and prefixes every log entry.
		/// </summary>
		readonly string name;
		/// <summary>
		/// When false, the state below keeps running: pushing C logs no B:paused in
		/// PushPopGotoAndSideStates.
		/// </summary>
		readonly bool hidePrevious;
		public readonly List<string> log;
		/// <summary>
		/// The one net event id this state consumes; any other id is passed on to the next state.
		/// </summary>
		public string takes;
		/// <summary>
		/// Kept so a test can see the screen hidden while another state covers this one.
		/// </summary>
		public UIScreen screen;

		public LogState(string name, List<string> log, bool hidePrevious = true)
		{
			this.name = name;
			this.log = log;
			this.hidePrevious = hidePrevious;
		}
		public override string id { get { return name; } }
		public override bool HidePrevious { get { return hidePrevious; } }
		protected override void OnEnter(object data)
		{
			// A null argument prints as nothing, which is why pushes without data log "B:enter "
			// with a trailing space.
			log.Add(name + ":enter " + data);
			screen = CreateScreen("background");
			PushScreen(screen);
		}
		protected override void OnLeave() { log.Add(name + ":leave"); ClearScreensCreated(); }
		protected override void OnPaused() { log.Add(name + ":paused"); }
		protected override void OnContinued(string prevID) { log.Add(name + ":continued " + prevID); }
		public override bool OnNetEvent(string id, JToken data)
		{
			// Reads probe.n at the moment the event arrives; n=7 in the log shows the reply's
			// store section was applied before any event ran.
			log.Add(name + ":" + id + " n=" + Facade.Instance.dataStoreManager.GetValue("probe", "n"));
			return id == takes;
		}
	}

	public class RuleTests
	{
		/// <summary>
		/// Expected trace: top consumes "first", so other never sees it; top declines "second" and
		/// other takes it; the callback runs last and sees both events.
		/// </summary>
		[Fact]
		public void ReplyStoresComeBeforeEventsAndEventsGoInOrderUntilTaken()
		{
			// The harness answers "probe" with this reply: a store section setting probe.n to 7,
			// then two events.
			using var game = new GameHarness("probe", "{\"ds\":{\"probe\":{\"n\":7}},\"events\":[{\"id\":\"first\",\"data\":{}},{\"id\":\"second\",\"data\":{}}]}");
			game.Boot();
			var log = new List<string>();
			var states = Facade.Instance.stateManager;
			states.RegisterState(new LogState("top", log) { takes = "first" });
			states.RegisterState(new LogState("other", log) { takes = "second" });
			states.PushState("top");
			// Drops top's enter entry so that only the request's effects are compared.
			log.Clear();
			Facade.Instance.SendRequest(Facade.Instance.GetRequest("probe"), r => log.Add("callback " + r.events.Count));
			// Steps frames until the reply has been handled.
			game.RunUntil(() => Facade.Instance.apiEndPoint.pending == 0);
			Assert.Equal(new[] { "top:first n=7", "top:second n=7", "other:second n=7", "callback 2" }, log);
		}

		[Fact]
		public void FailedRequestIsLoggedAndEndsTheWait()
		{
			using var game = new GameHarness();
			game.Boot();
			// Sends the request somewhere it cannot succeed; the asserts require no callback, a
			// logged error and the connecting overlay gone.
			Facade.Instance.apiEndPoint.url = "http://127.0.0.1:1/api";
			bool called = false;
			Facade.Instance.SendRequest(Facade.Instance.GetRequest("probe"), r => called = true);
			game.RunUntil(() => Facade.Instance.apiEndPoint.pending == 0);
			Assert.False(called);
			Assert.NotEmpty(game.errors);
			Assert.Null(UnityPlayer.Player.Find("connecting"));
		}

		[Fact]
		public void StorePathsAndChangeNotices()
		{
			using var game = new GameHarness();
			// A fresh Facade without Boot gives empty managers to work on.
			var stores = new Facade().dataStoreManager;
			DataStoreJson json = stores.CreateDataStoreJson("t");
			// An empty path replaces the whole document.
			json.SetValue("", "{\"a\":{\"b\":[{\"c\":5}]},\"list\":[1,2]}");
			Assert.Equal(5, json.GetValue<int>("a.b[0].c"));
			Assert.Equal(2, json.GetValue<int>("list[1]"));
			// A missing path gives null from the untyped getter and 0, the default, from the typed
			// one.
			Assert.Null(json.GetValue("a.missing"));
			Assert.Equal(0, json.GetValue<int>("a.missing"));
			UILabel label = new GameObject("label").AddComponent<UILabel>();
			// The link fills the label at once and refreshes it on each later SetValue on that
			// path.
			UIGeneralNodeLink.Link(label, "t", "a.b[0].c");
			Assert.Equal("5", label.text);
			json.SetValue("a.b[0].c", 6);
			Assert.Equal("6", label.text);
			// The root can also be an array, addressed by a path that starts with an index.
			json.SetValue("", "[4,5]");
			Assert.Equal(5, json.GetValue<int>("[1]"));

			// A class-backed store resolves the same paths through fields and list elements; index
			// 5 of a two-item list gives null.
			var leaders = stores.CreateDataStoreClass<GameStateChromeLeaders>("leaders");
			leaders.SetValue("", new GameStateChromeLeaders { leaders = new List<DeckItemVO> { new DeckItemVO { gid = 1 }, new DeckItemVO { gid = 2 } } });
			Assert.Equal(2, leaders.GetValue("leaders[1].gid"));
			Assert.Null(leaders.GetValue("leaders[5].gid"));
			leaders.SetValue("leaders[1]", new DeckItemVO { gid = 3 });
			Assert.Equal(3, leaders.GetValue("leaders[1].gid"));
		}

		/// <summary>
		/// Trace: B pauses A and hides its screen, C does not pause B, each pop leaves the top and
		/// continues the state below with the id that left, GotoState leaves A for D, a second
		/// ActiveState on S leaves and re-enters it, and an unknown id only logs an error.
		/// </summary>
		[Fact]
		public void PushPopGotoAndSideStates()
		{
			using var game = new GameHarness();
			var log = new List<string>();
			var states = new Facade().stateManager;
			var a = new LogState("A", log);
			foreach (var s in new[] { a, new LogState("B", log), new LogState("C", log, false), new LogState("D", log), new LogState("S", log) }) states.RegisterState(s);
			// EventStateActive fires for each state that enters or is continued, never on a pause.
			states.emitter.On<string>("EventStateActive", id => log.Add("active " + id));

			states.PushState("A", 1);
			states.PushState("B");
			Assert.False(a.screen.gameObject.activeSelf);
			states.PushState("C");
			states.PopState();
			states.PopState();
			Assert.True(a.screen.gameObject.activeSelf);
			states.GotoState("D");
			states.ActiveState("S", 1);
			states.ActiveState("S", 2);
			states.DisableState("S");
			states.PushState("nope");
			Assert.Equal("D", states.GetTopStateName());
			Assert.Equal(new[] {
				"A:enter 1", "active A", "A:paused", "B:enter ", "active B", "C:enter ", "active C",
				"C:leave", "B:continued C", "active B", "B:leave", "A:continued B", "active A",
				"A:leave", "D:enter ", "active D", "S:enter 1", "active S", "S:leave", "S:enter 2", "active S", "S:leave" }, log);
			Assert.Contains("GameState not registered: nope", game.errors);
		}
	}

	/// <summary>
	/// Gives the class-backed store a list to index into.
	/// </summary>
	public class GameStateChromeLeaders
	{
		public List<DeckItemVO> leaders;
	}
}

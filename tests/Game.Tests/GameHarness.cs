using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using FC;
using FC.UI;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
	// Boots the game in the test process, as the host does, against the server stand-in on a free loopback port.
	public sealed class GameHarness : IDisposable
	{
		public readonly GameServer.Server server;
		public readonly List<string> errors = new List<string>();
		readonly string dir;

		/// <param name="replies">pairs of command and reply JSON that this test's server answers.</param>
		public GameHarness(params string[] replies)
		{
			dir = Directory.CreateTempSubdirectory("gametest").FullName;
			// Replies come in command/reply pairs, each saved as "<command>.json"; an odd last
			// entry is ignored.
			for (int i = 0; i + 1 < replies.Length; i += 2) File.WriteAllText(Path.Combine(dir, replies[i] + ".json"), replies[i + 1]);
			Engine.Reset();
			Engine.persistentDataPath = dir;
			UnityPlayer.Player.paced = false;
			UnityEngine.Debug.toConsole = false;
			// onLog is a static event, so Dispose unhooks it; otherwise later tests would keep
			// logging into this list.
			UnityEngine.Debug.onLog += OnLog;
			// Port 0 lets the system pick a free port, and the server reads replies only from this
			// test's folder.
			server = new GameServer.Server(0, new[] { dir });
			server.Start();
		}

		void OnLog(LogType type, string text)
		{
			// Anything other than Log or Warning counts as an error, so tests can assert on
			// failures.
			if (type != LogType.Log && type != LogType.Warning) errors.Add(text);
		}

		/// <summary>Starts AppMgr, points it at this test's server and runs until the login reply is handled.</summary>
		public void Boot()
		{
			GameStateLoading.Reset();
			NewRun();
			new GameObject("AppMgr").AddComponent<AppMgr>();
			Facade.Instance.apiEndPoint.url = server.url;
			// For example, ".../api" becomes ".../ota/".
			AppMgr.Instance.config["otaUrl"] = server.url.Replace("/api", "/ota/");
			// Both are needed: login must have been requested and nothing may still be pending.
			RunUntil(() => server.requests.Contains("login") && Facade.Instance.apiEndPoint.pending == 0);
		}

		/// <summary>Boots, then runs until home shows and its first updateSeed is answered.</summary>
		public GameHarness Home()
		{
			Boot();
			RunUntil(() => server.requests.Contains("updateSeed") && Facade.Instance.apiEndPoint.pending == 0 && UnityPlayer.Player.Find("chrome") != null);
			return this;
		}

		/// <summary>Chrome's once-a-run statics (the 90 s updateSeed timer, the offer shown) start over, as in a new run of the game.</summary>
		public static void NewRun()
		{
			// Found by name, so renaming the type or a field makes GetType or GetField return
			// null, and this throws.
			System.Type chrome = typeof(AppMgr).Assembly.GetType("GameStateChrome");
			chrome.GetField("m_updateSeedTime", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, -1e8f);
			chrome.GetField("beginnerOfferHaveShowed", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
		}

		/// <summary>Runs one host command, then frames until every request is answered.</summary>
		public void Do(string line)
		{
			UnityPlayer.Player.Execute(line);
			RunUntil(() => Facade.Instance.apiEndPoint.pending == 0);
		}

		/// <summary>The data of the last request cmd that the server got, or null.</summary>
		public Newtonsoft.Json.Linq.JToken Sent(string cmd)
		{
			Newtonsoft.Json.Linq.JObject body = server.bodies.FindLast(b => (string)b["cmd"] == cmd);
			return body != null ? body["data"] : null;
		}

		public static string Text(string name) { return UnityPlayer.Player.Find(name).GetComponent<UILabel>().text; }
		public static string Top() { return Facade.Instance.stateManager.GetTopStateName(); }

		public void RunUntil(Func<bool> done, float seconds = 10f)
		{
			var clock = Stopwatch.StartNew();
			while (!done())
			{
				// The condition is checked before each frame, so one that already holds runs no
				// frame. The limit is wall-clock time.
				if (clock.Elapsed.TotalSeconds > seconds) throw new TimeoutException("condition not met");
				Engine.Step(UnityPlayer.Player.FrameTime);
				Thread.Sleep(1);
			}
		}

		public void Dispose()
		{
			UnityEngine.Debug.onLog -= OnLog;
			server.Stop();
			Engine.Reset();
			// The folder goes last, after the server that reads it has stopped.
			Directory.Delete(dir, true);
		}
	}
}

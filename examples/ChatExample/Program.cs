// A short example of ChatSocket (no screen of the game owns it), against the server stand-in's chat relay at
// the chatHost/chatPort of src/Resources/config.json: two users log in, talk in their group, whisper, send a text
// the relay refuses, use the ignore list, and log in again after the connection drops.
using System;
using System.Threading;
using Newtonsoft.Json.Linq;
using PrivetorLab.Core;
using PrivetorLab.Net;
using UnityEngine;

// The socket's owner: connects it (again after a drop), calls LoopUpdate every frame and logs its actions.
public class ChatUser : MonoBehaviour, IActionHandler
{
	public readonly ChatSocket socket = new ChatSocket();
	public string host;
	public int port;
	float retry;

	void Update()
	{
		// Reconnects at most once a second while disconnected, so a dropped connection is retried
		// without flooding Connect.
		if (!socket.IsConnected && Time.time >= retry)
		{
			retry = Time.time + 1f;
			socket.Connect(host, port);
		}
		// LoopUpdate runs every frame, whether or not the socket is connected.
		socket.LoopUpdate();
	}

	public void handleAction(string action, object data, object sender)
	{
		// A string[] is logged comma-joined, e.g. {"a","b"} as "a,b"; any other data is logged as
		// is.
		Debug.Log(name + " " + action + ": " + (data is string[] keys ? string.Join(",", keys) : data));
	}

	public void Show(string group)
	{
		CBasePack pack;
		// Drains every queued pack for the group until PopMsg returns null. A null group is
		// labelled WHISPER_GROUP in the log.
		while ((pack = socket.PopMsg(group)) != null)
		{
			Debug.Log(name + " pops [" + (group ?? ChatSocket.WHISPER_GROUP) + "] type " + pack.type + " from " + pack.recvContent.userInfo.userId + ": \"" + pack.recvContent.msg + "\"");
		}
	}
}

public static class Program
{
	static JObject config;

	public static void Main()
	{
		config = JObject.Parse(Resources.Load<TextAsset>("config").text);
		ChatUser alice = User("alice"), bob = User("bob");

		Debug.Log("== 1. connect and log in");
		Run(() => alice.socket.IsLogIn && bob.socket.IsLogIn);

		Debug.Log("== 2. group message: alice -> guild_1");
		alice.socket.SendGroupMsg("hello guild", "guild_1");
		Run(1f);
		bob.Show("guild_1");
		alice.Show("guild_1");

		Debug.Log("== 3. whisper: alice -> bob");
		alice.socket.SendMsgToUser("psst, bob", "bob", "bob");
		Run(1f);
		bob.Show(null);
		alice.Show(null);

		Debug.Log("== 4. refused text: bob sends an empty message");
		bob.socket.SendGroupMsg("", "guild_1");
		Run(1f);
		bob.Show(null);

		Debug.Log("== 5. ignore list");
		alice.socket.AddIgnoreUser("bob");
		Debug.Log("alice ignores bob: " + alice.socket.ContainIgnoreUser("bob"));
		alice.socket.RemoveIgnoreUser("bob");
		Debug.Log("alice ignores bob: " + alice.socket.ContainIgnoreUser("bob"));

		Debug.Log("== 6. reconnect: alice's connection drops");
		// Close stands for a dropped connection; Update then reconnects and logs in again.
		alice.socket.Close();
		Debug.Log("alice logged in: " + alice.socket.IsLogIn);
		Run(() => alice.socket.IsLogIn);
		Debug.Log("alice logged in: " + alice.socket.IsLogIn);
	}

	static ChatUser User(string id)
	{
		ChatUser user = new GameObject(id).AddComponent<ChatUser>();
		user.host = config.Value<string>("chatHost");
		user.port = config.Value<int>("chatPort");
		user.socket.actionHandler = user;
		// The id is inserted into the JSON unescaped, so it must hold no quote or backslash.
		user.socket.LoginString = "{\"groups\":\"guild_1\",\"userInfo\":{\"userId\":\"" + id + "\"}}";
		return user;
	}

	// runs frames at 30 a second until done (at most 10 s)
	static void Run(Func<bool> done)
	{
		// 300 frames at 1/30 s is about 10 s. It stops early once done is true and returns quietly
		// on timeout.
		for (int i = 0; i < 300 && !done(); i++)
		{
			Engine.Step(1f / 30f);
			// 33 ms of real time per 1/30 s step keeps socket I/O roughly in step with Time.time.
			Thread.Sleep(33);
		}
	}

	static void Run(float seconds)
	{
		// This only ends because Engine.Step advances Time.time.
		float end = Time.time + seconds;
		Run(() => Time.time >= end);
	}
}

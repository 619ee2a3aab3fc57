using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using GameServer;
using PrivetorLab.Core;
using PrivetorLab.Net;
using Xunit;

namespace Game.Tests
{
	// ChatSocket against the server stand-in's chat relay, its owner played by the test.
	public class ChatTests : IActionHandler, IDisposable
	{
		/// <summary>
		/// It is built with port 0, and the sockets connect to whatever relay.port holds once it
		/// has started.
		/// </summary>
		readonly ChatRelay relay = new ChatRelay(0);
		readonly List<ChatSocket> sockets = new List<ChatSocket>();
		readonly List<string> actions = new List<string>();

		public ChatTests()
		{
			UnityEngine.Debug.toConsole = false;
			relay.Start();
		}

		public void Dispose()
		{
			foreach (ChatSocket s in sockets) s.Close();
			relay.Stop();
		}

		/// <summary>
		/// Logs the action with its data joined by commas, as in "ac_groups guild_1,NULL". Data
		/// that is not a string[] makes the cast throw.
		/// </summary>
		void IActionHandler.handleAction(string action, object data, object sender)
		{
			actions.Add(action + " " + string.Join(",", (string[])data));
		}

		ChatSocket LogIn(string userId)
		{
			var socket = new ChatSocket();
			socket.actionHandler = this;
			socket.LoginString = "{\"groups\":\"guild_1\",\"userInfo\":{\"userId\":\"" + userId + "\"}}";
			socket.Connect(IPAddress.Loopback.ToString(), relay.port);
			sockets.Add(socket);
			Assert.True(Pump(() => socket.IsLogIn));
			return socket;
		}

		// calls LoopUpdate on every socket each frame until done
		bool Pump(Func<bool> done, double seconds = 5)
		{
			var clock = Stopwatch.StartNew();
			while (!done())
			{
				if (clock.Elapsed.TotalSeconds > seconds) return false;
				foreach (ChatSocket s in sockets) s.LoopUpdate();
				Thread.Sleep(5);
			}
			return true;
		}

		static string Show(CBasePack pack)
		{
			// Returns null for a null pack, so an Assert.Equal against a missing message fails
			// with a readable value.
			return pack == null ? null : pack.type + " " + pack.recvContent.userInfo.userId + ": " + pack.recvContent.msg;
		}

		[Fact]
		public void TwoSocketsConnectAndLogIn()
		{
			ChatSocket alice = LogIn("alice"), bob = LogIn("bob");
			Assert.True(alice.IsLogIn && bob.IsLogIn);
			Assert.Equal(new[] { "ac_groups guild_1,NULL", "ac_groups guild_1,NULL" }, actions);
			// The relay records each received packet as its type and payload. Login is type 1,
			// carrying the LoginString unchanged.
			Assert.Equal(new[] { "1 {\"groups\":\"guild_1\",\"userInfo\":{\"userId\":\"alice\"}}", "1 {\"groups\":\"guild_1\",\"userInfo\":{\"userId\":\"bob\"}}" }, relay.received);
		}

		[Fact]
		public void GroupMessageReachesTheOtherAndShowsOnceToTheSender()
		{
			ChatSocket alice = LogIn("alice"), bob = LogIn("bob");
			alice.SendGroupMsg("hello guild", "guild_1");
			CBasePack got = null;
			Assert.True(Pump(() => (got = bob.PopMsg("guild_1")) != null));
			Assert.Equal(CPacketType.CHAT_RECEIVE_MESSAGE + " alice: hello guild", Show(got));
			// Gives any extra copies time to arrive, so the null checks below show that the sender
			// got exactly one echo and the receiver exactly one message.
			Pump(() => false, 0.3);
			Assert.Equal(CPacketType.CHAT_SEND_MESSAGE + " alice: hello guild", Show(alice.PopMsg("guild_1")));
			Assert.Null(alice.PopMsg("guild_1"));
			Assert.Null(bob.PopMsg("guild_1"));
		}

		[Fact]
		public void WhisperReachesOnlyItsTargetInTheWhisperChannel()
		{
			ChatSocket alice = LogIn("alice"), bob = LogIn("bob"), carol = LogIn("carol");
			alice.SendMsgToUser("psst", "bob", "Bob");
			CBasePack got = null;
			// PopMsg with no group reads the whisper channel, where the whisper arrives as
			// CHAT_SEND_REQUEST.
			Assert.True(Pump(() => (got = bob.PopMsg()) != null));
			Assert.Equal(CPacketType.CHAT_SEND_REQUEST + " alice: psst", Show(got));
			Pump(() => false, 0.3);
			Assert.Null(carol.PopMsg());
			Assert.Null(carol.PopMsg("guild_1"));
			Assert.Null(bob.PopMsg("guild_1"));
		}

		[Fact]
		public void EmptyMessageComesBackAsInvalidCharacterInTheWhisperChannel()
		{
			ChatSocket bob = LogIn("bob");
			bob.SendGroupMsg("", "guild_1");
			CBasePack got = null;
			Assert.True(Pump(() => (got = bob.PopMsg()) != null));
			Assert.Equal(CPacketType.CHAT_INVALID_CHARACTER, got.type);
		}

		[Fact]
		public void IgnoreListAddsChecksAndRemovesUsers()
		{
			var socket = new ChatSocket();
			socket.AddIgnoreUser("bob");
			socket.AddIgnoreUser(new List<string> { "bob", "carol" });
			Assert.True(socket.ContainIgnoreUser("bob"));
			// Adding "bob" a second time does not list him twice.
			Assert.Equal(new[] { "bob", "carol" }, socket.IgnoreUserList);
			socket.RemoveIgnoreUser("bob");
			Assert.False(socket.ContainIgnoreUser("bob"));
			socket.RemoveAllIgnore();
			Assert.Empty(socket.IgnoreUserList);
		}

		[Fact]
		public void AfterTheConnectionDropsTheSocketLogsInAgainByItself()
		{
			ChatSocket alice = LogIn("alice");
			relay.Drop();
			Assert.True(Pump(() => !alice.IsConnected));
			Assert.False(alice.IsLogIn);
			alice.Connect(IPAddress.Loopback.ToString(), relay.port);
			Assert.True(Pump(() => alice.IsLogIn));
			// Two login packets, one for each connection, show that the reconnect logged in again.
			Assert.Equal(2, relay.received.Count(r => r.StartsWith(CPacketType.ACCOUNT_LOGIN + " ")));
		}

		[Fact]
		public void FrameIsLengthTypeAndUtf8Payload()
		{
			var mgr = new ChatPackMgr();
			var sent = new CBasePack(new CSendContent { msg = "héllo", group = "g" }) { type = CPacketType.CHAT_SEND_MESSAGE };
			byte[] frame = mgr.Encode(sent);
			string json = "{\"msg\":\"héllo\",\"group\":\"g\"}";
			// The frame is a 4-byte total length that includes the 8-byte header, then a 4-byte
			// type, then the JSON as UTF-8. Because é takes two bytes, the byte count is used
			// rather than the string length. BitConverter reads in the machine's byte order.
			Assert.Equal(8 + Encoding.UTF8.GetByteCount(json), BitConverter.ToInt32(frame, 0));
			Assert.Equal(CPacketType.CHAT_SEND_MESSAGE, BitConverter.ToInt32(frame, 4));
			Assert.Equal(json, Encoding.UTF8.GetString(frame, 8, frame.Length - 8));

			byte[] stream = new byte[] { 9, 9, 9 }.Concat(frame).ToArray();
			// Seven bytes from offset 3 are fewer than the 8-byte header, so the length is 0. With
			// all bytes after the three junk bytes, the whole frame length comes back.
			Assert.Equal(0, mgr.GetFrameLength(stream, 3, 7));
			Assert.Equal(frame.Length, mgr.GetFrameLength(stream, 3, stream.Length - 3));
			CBasePack got = mgr.Decode(stream, 3, frame.Length);
			Assert.Equal(CPacketType.CHAT_SEND_MESSAGE, got.type);
			Assert.Null(got.content);
			Assert.Equal("héllo", got.recvContent.msg);
			Assert.Equal("g", got.recvContent.group);

			var peer = new CBasePack("...---...") { type = CPacketType.CHAT_PEER };
			// 17 is the 8-byte header plus the 9 bytes of "...---...". A peer pack keeps its raw
			// data and gets no recvContent. 13 below is 8 plus the 5 bytes of "{oops", which
			// decodes to a null recvContent rather than throwing.
			CBasePack back = mgr.Decode(mgr.Encode(peer), 0, 17);
			Assert.Equal("...---...", back.data);
			Assert.Null(back.recvContent);
			Assert.Null(mgr.Decode(mgr.Encode(new CBasePack("{oops") { type = CPacketType.CHAT_RECEIVE_MESSAGE }), 0, 13).recvContent);
		}

		[Theory]
		[InlineData("sent", true)]
		[InlineData("other", true)]
		[InlineData("me", false)]
		[InlineData("nouser", false)]
		[InlineData("nocontent", false)]
		public void ChannelFilterDropsMyEchoAndIncompletePacks(string kind, bool shown)
		{
			// UID is static, so it is set on every run of this theory.
			KChatChanel.UID = "me";
			var ch = new KChatChanel(2);
			CBasePack pack;
			if (kind == "sent")
			{
				pack = new CBasePack(new CSendContent { msg = "hi", group = "g" });
				pack.CacheSend2Recv(new CUserInfo { userId = "me" });
			}
			else
			{
				pack = new CBasePack("{}");
				if (kind != "nocontent") pack.recvContent = new CBaseContent { msg = "hi", ts = 1, userInfo = kind == "nouser" ? null : new CUserInfo { userId = kind == "me" ? "me" : "other" } };
			}
			ch.Push(pack, kind == "sent" ? 0 : 1);
			// Only another user's message and the sender's own cached copy come out. Its own echo,
			// content without userInfo and a pack without content give null.
			Assert.Equal(shown ? pack : null, ch.Pop(0, true));
		}
	}
}

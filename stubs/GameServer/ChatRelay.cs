// Plain stand-in for the chat server: relays chat frames between the connected clients.
// A frame is int32 LE total length (8-byte header included), int32 LE packet type, UTF-8 JSON payload.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public class ChatRelay
	{
		// the client's CPacketType values
		const int ACCOUNT_LOGIN = 1, ACCOUNT_INFO_UPDATE = 2, CHAT_SEND_MESSAGE = 3, CHAT_RECEIVE_MESSAGE = 4,
			CHAT_SEND_REQUEST = 5, CHAT_INVALID_CHARACTER = 6, CHAT_PEER = 7;

		class Client
		{
			public TcpClient tcp;
			public JToken userInfo;
			public string[] groups = new string[0];
		}

		public int port { get; private set; }
		// "type payload" of every frame received, in order
		public List<string> received { get { lock (clients_) return new List<string>(received_); } }

		readonly List<Client> clients_ = new List<Client>();
		readonly List<string> received_ = new List<string>();
		TcpListener listener_;

		public ChatRelay(int port)
		{
			this.port = port;
		}

		public void Start()
		{
			listener_ = new TcpListener(IPAddress.Loopback, port);
			listener_.Start();
			port = ((IPEndPoint)listener_.LocalEndpoint).Port;
			new Thread(Accept) { IsBackground = true, Name = "ChatRelay" }.Start();
		}

		public void Stop()
		{
			listener_.Stop();
			Drop();
		}

		// drops every connection
		public void Drop()
		{
			lock (clients_)
			{
				foreach (Client c in clients_)
					c.tcp.Close();
				clients_.Clear();
			}
		}

		void Accept()
		{
			while (true)
			{
				Client c;
				try { c = new Client { tcp = listener_.AcceptTcpClient() }; }
				catch (Exception) { return; }
				lock (clients_)
					clients_.Add(c);
				new Thread(() => Serve(c)) { IsBackground = true }.Start();
			}
		}

		void Serve(Client c)
		{
			try
			{
				BinaryReader reader = new BinaryReader(c.tcp.GetStream());
				while (true)
				{
					int length = reader.ReadInt32();
					int type = reader.ReadInt32();
					string text = Encoding.UTF8.GetString(reader.ReadBytes(length - 8));
					Console.WriteLine("chat " + type + " " + text);
					lock (clients_)
					{
						received_.Add(type + " " + text);
						Handle(c, type, text);
					}
				}
			}
			catch (Exception) { }
			lock (clients_)
				clients_.Remove(c);
			c.tcp.Close();
		}

		void Handle(Client c, int type, string text)
		{
			switch (type)
			{
				case ACCOUNT_LOGIN:
				case ACCOUNT_INFO_UPDATE:
					JObject login = JObject.Parse(text);
					c.userInfo = login["userInfo"];
					c.groups = ((string)login["groups"] ?? "").Split(',');
					if (type == ACCOUNT_LOGIN)
						Send(c, ACCOUNT_LOGIN, text);
					break;
				case CHAT_SEND_MESSAGE:
				case CHAT_SEND_REQUEST:
					JObject msg = JObject.Parse(text);
					msg["ts"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
					if (string.IsNullOrEmpty((string)msg["msg"]))
					{
						msg["userInfo"] = new JObject(new JProperty("userId", "system"));
						Send(c, CHAT_INVALID_CHARACTER, msg.ToString(Newtonsoft.Json.Formatting.None));
						break;
					}
					msg["userInfo"] = c.userInfo;
					string relayed = msg.ToString(Newtonsoft.Json.Formatting.None);
					if (type == CHAT_SEND_REQUEST)
					{
						foreach (Client to in clients_.Where(o => o.userInfo != null && (string)o.userInfo["userId"] == (string)msg["targetId"]))
							Send(to, CHAT_SEND_REQUEST, relayed);
						break;
					}
					foreach (Client to in clients_.Where(o => o != c && o.groups.Contains((string)msg["group"])))
						Send(to, CHAT_RECEIVE_MESSAGE, relayed);
					Send(c, CHAT_SEND_MESSAGE, relayed);
					break;
				case CHAT_PEER:
					Send(c, CHAT_PEER, text);
					break;
			}
		}

		static void Send(Client to, int type, string text)
		{
			byte[] payload = Encoding.UTF8.GetBytes(text);
			MemoryStream frame = new MemoryStream();
			BinaryWriter writer = new BinaryWriter(frame);
			writer.Write(8 + payload.Length);
			writer.Write(type);
			writer.Write(payload);
			try { to.tcp.GetStream().Write(frame.ToArray()); }
			catch (Exception) { }
		}
	}
}

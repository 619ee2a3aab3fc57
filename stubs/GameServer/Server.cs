// Plain stand-in for the game's servers: answers api POSTs with data/<cmd>.json ("$NAME" strings filled from the request) and serves data/ota files.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public class Server
	{
		public static readonly string defaultDataDir = Path.Combine(typeof(Server).Assembly
			.GetCustomAttributes<AssemblyMetadataAttribute>().First(a => a.Key == "ProjectDir").Value, "data");

		public int port { get; private set; }
		public string url { get { return "http://127.0.0.1:" + port + "/api"; } }
		public readonly List<string> dataDirs = new List<string>();
		public List<string> requests { get { lock (requests_) return new List<string>(requests_); } }
		public List<JObject> bodies { get { lock (requests_) return new List<JObject>(bodies_); } }

		private readonly List<string> requests_ = new List<string>();
		private readonly List<JObject> bodies_ = new List<JObject>();
		private HttpListener listener_;

		public Server(int port, IEnumerable<string> dataDirs)
		{
			this.port = port;
			foreach (string d in dataDirs)
				this.dataDirs.Add(Path.GetFullPath(d));
			if (!this.dataDirs.Contains(defaultDataDir))
				this.dataDirs.Add(defaultDataDir);
		}

		public void Start()
		{
			if (port == 0)
			{
				TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
				probe.Start();
				port = ((IPEndPoint)probe.LocalEndpoint).Port;
				probe.Stop();
			}
			listener_ = new HttpListener();
			listener_.Prefixes.Add("http://127.0.0.1:" + port + "/");
			listener_.Start();
			new Thread(Loop) { IsBackground = true, Name = "GameServer" }.Start();
		}

		public void Stop()
		{
			listener_.Close();
		}

		private void Loop()
		{
			while (listener_.IsListening)
			{
				HttpListenerContext ctx;
				try { ctx = listener_.GetContext(); }
				catch (Exception) { return; }
				try
				{
					try { Handle(ctx); }
					catch (Exception e) { Console.WriteLine("GameServer error: " + e.Message); ctx.Response.StatusCode = 500; }
					ctx.Response.Close();
				}
				catch (Exception) { } // the server stopped, or the player went away, while answering
			}
		}

		private void Handle(HttpListenerContext ctx)
		{
			string path = ctx.Request.Url.AbsolutePath;
			if (ctx.Request.HttpMethod == "GET")
			{
				Console.WriteLine("GET " + path);
				string file = path.StartsWith("/ota/") ? Find(Path.Combine("ota", Uri.UnescapeDataString(path.Substring(5)))) : null;
				if (file == null)
					ctx.Response.StatusCode = 404;
				else
					Send(ctx, File.ReadAllBytes(file), "application/octet-stream");
				return;
			}
			string text = new StreamReader(ctx.Request.InputStream, Encoding.UTF8).ReadToEnd();
			JObject body = JObject.Parse(text);
			string cmd = (string)body["cmd"];
			lock (requests_)
			{
				requests_.Add(cmd);
				bodies_.Add(body);
			}
			Console.WriteLine(cmd + " " + (body["data"] ?? new JObject()).ToString(Newtonsoft.Json.Formatting.None));
			string reply = Find(cmd + ".json");
			if (reply != null)
				Send(ctx, Encoding.UTF8.GetBytes(Fill(JObject.Parse(File.ReadAllText(reply)), body["data"] as JObject)
					.ToString(Newtonsoft.Json.Formatting.None)), "application/json");
			else
				Send(ctx, Encoding.UTF8.GetBytes(new JObject(new JProperty("events", new JArray(new JObject(
					new JProperty("id", cmd), new JProperty("data", new JObject()))))).ToString(Newtonsoft.Json.Formatting.None)), "application/json");
		}

		// A string "$NAME" in a reply takes the value the request's data sent under NAME, where it sent one.
		private static JObject Fill(JObject reply, JObject data)
		{
			foreach (JValue v in reply.DescendantsAndSelf().OfType<JValue>().ToList())
			{
				string s = v.Value as string;
				JToken sent = s != null && s.StartsWith("$") && data != null ? data[s.Substring(1)] : null;
				if (sent != null)
					v.Replace(sent.DeepClone());
			}
			return reply;
		}

		private string Find(string name)
		{
			foreach (string dir in dataDirs)
			{
				string file = Path.Combine(dir, name);
				if (File.Exists(file))
					return file;
			}
			return null;
		}

		private static void Send(HttpListenerContext ctx, byte[] bytes, string type)
		{
			ctx.Response.ContentType = type;
			ctx.Response.ContentLength64 = bytes.Length;
			ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
		}
	}
}

// Plain stand-in for the game's servers: the console entry (dotnet run --project stubs/GameServer -- --data DIR --port P --chat-port C).
using System;
using System.Collections.Generic;
using System.Threading;

namespace GameServer
{
	public static class Program
	{
		public static void Main(string[] args)
		{
			List<string> dirs = new List<string>();
			int port = 8765;
			int chatPort = 8766;
			for (int i = 0; i + 1 < args.Length; i += 2)
			{
				if (args[i] == "--data")
					dirs.Add(args[i + 1]);
				else if (args[i] == "--port")
					port = int.Parse(args[i + 1]);
				else if (args[i] == "--chat-port")
					chatPort = int.Parse(args[i + 1]);
			}
			Server server = new Server(port, dirs);
			server.Start();
			new ChatRelay(chatPort).Start();
			Console.WriteLine("GameServer " + server.url + " data: " + string.Join(", ", server.dataDirs) + " chat port: " + chatPort);
			Thread.Sleep(Timeout.Infinite);
		}
	}
}

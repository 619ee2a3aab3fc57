// Stand-in for the Unity player's main loop: starts AppMgr, then runs frames at 30 a second and takes one
// command a line from standard input or from --script FILE (see README for the commands).
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;
using UnityEngine;

namespace UnityPlayer
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			TextReader input = Console.In;
			for (int i = 0; i < args.Length - 1; i++) if (args[i] == "--script") input = new StreamReader(args[i + 1]);
			var lines = new BlockingCollection<string>();
			new Thread(() =>
			{
				string line;
				while ((line = input.ReadLine()) != null) lines.Add(line);
				lines.CompleteAdding();
			}) { IsBackground = true }.Start();

			Player.Start();
			while (!Engine.quitRequested)
			{
				if (lines.TryTake(out string line, (int)(Player.FrameTime * 1000)))
				{
					if (!Player.Execute(line)) break;
				}
				else if (lines.IsCompleted) break;
				else Engine.Step(Player.FrameTime);
			}
			return 0;
		}
	}
}

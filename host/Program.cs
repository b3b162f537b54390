// Example host: runs the game's scripts on the engine stand-in at 30 frames a second, taps read from standard input.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		int port = 8080;
		string data = "hostdata";
		for (int i = 0; i + 1 < args.Length; i++)
		{
			if (args[i] == "--port")
				port = int.Parse(args[++i]);
			else if (args[i] == "--data")
				data = args[++i];
		}
		EngineHost.DataFolder = Path.GetFullPath(data);
		Scenes.MapServer("127.0.0.1:" + port);
		Scenes.Register();

		// The keyboard: a background thread queues the lines, the frame loop applies them between frames.
		var lines = new BlockingCollection<string>();
		new Thread(() =>
		{
			for (string line; (line = Console.ReadLine()) != null;)
				lines.Add(line);
		}) { IsBackground = true }.Start();

		Application.LoadLevel(0);
		var clock = System.Diagnostics.Stopwatch.StartNew();
		double next = 0, waitUntil = 0;
		while (true)
		{
			while (clock.Elapsed.TotalSeconds >= waitUntil && lines.TryTake(out var line))
			{
				var w = line.Trim().Split(' ', 2);
				if (w[0] == "quit")
				{
					EngineHost.SendQuit();
					return 0;
				}
				if (w[0] == "wait" && w.Length > 1)
					waitUntil = clock.Elapsed.TotalSeconds + double.Parse(w[1], System.Globalization.CultureInfo.InvariantCulture);
				else if (w[0].Length > 0 && !Taps.Run(line))
					Console.WriteLine("? tap <object> [<message>] | type <object> <text> | drag <object> <dx> <dy> | hold <object> | show <object> | wait <seconds> | list | quit");
			}
			EngineHost.Step(1f / 30f);
			next += 1.0 / 30.0;
			var sleep = next - clock.Elapsed.TotalSeconds;
			if (sleep > 0)
				Thread.Sleep(TimeSpan.FromSeconds(sleep));
		}
	}
}

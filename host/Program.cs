// The start: does the Unity player's part - builds the scenes, runs the frame loop, feeds typed input, prints the screen.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Threading;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		var options = Options.Parse(args);
		if (options == null) return 2;
		options.Apply();
		Scenes.Register();
		Runtime.LoadSceneNow(Scenes.First, false);

		var lines = new BlockingCollection<string>();
		// A script is read whole before the first frame, so one seed and script give one run; typed lines come as they are typed.
		if (options.Script != null)
		{
			foreach (string line in File.ReadAllLines(options.Script)) lines.Add(line);
			lines.CompleteAdding();
		}
		else
		{
			new Thread(() =>
			{
				string line;
				while ((line = Console.In.ReadLine()) != null) lines.Add(line);
				lines.CompleteAdding();
			}) { IsBackground = true }.Start();
		}

		var commands = new Commands();
		var clock = Stopwatch.StartNew();
		double due = 0;
		while (!Runtime.QuitRequested)
		{
			if (commands.Idle)
			{
				if (lines.TryTake(out string line)) commands.Run(line.Trim());
				else if (lines.IsCompleted) Application.Quit();
				if (Runtime.QuitRequested) break;
				if (!commands.Idle || lines.Count > 0) continue;
			}
			// While a network request is under way game time keeps the wall clock's pace, as on a device.
			bool waiting = Runtime.RequestsInFlight > 0;
			Runtime.Frame();
			commands.FrameDone();
			if (waiting) due = Math.Max(due, clock.Elapsed.TotalSeconds);
			due += waiting ? Time.FrameLength : Time.FrameLength / options.Speed;
			double ahead = due - clock.Elapsed.TotalSeconds;
			if (ahead > 0.001) Thread.Sleep(TimeSpan.FromSeconds(ahead));
		}
		Console.Out.Flush();
		return 0;
	}
}

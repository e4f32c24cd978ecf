// The start: does the Unity player's part. It builds the scenes and prefabs (World), runs about 30 frames a second,
// reads one command a line from standard input and prints the screen as text.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using UnityEngine;

public static class Program {
	public static void Main(string[] args) {
		// Without "--android" the platform is left as Host sets it.
		if (Array.IndexOf(args, "--android") >= 0) Host.Platform = RuntimePlatform.Android;
		World.Build();
		Host.LoadLevel("start");
		BlockingCollection<string> lines = new BlockingCollection<string>();
		// Console.ReadLine blocks, so a background thread queues the lines and the frame loop only
		// polls the queue. CompleteAdding at the end of input is what later makes IsCompleted
		// true.
		new Thread(() => {
			string line;
			while ((line = Console.ReadLine()) != null) lines.Add(line);
			lines.CompleteAdding();
		}) { IsBackground = true }.Start();
		Stopwatch clock = Stopwatch.StartNew();
		double last = 0;
		int wait = 0;
		while (!Host.Quitting) {
			string line;
			while (wait == 0 && !Host.Quitting && lines.TryTake(out line)) wait = Command(line.Trim());
			// Once input has ended and no wait is left, the player quits instead of running on
			// with nothing to do.
			if (wait == 0 && lines.IsCompleted && !Host.Quitting) Host.Quit();
			if (Host.Quitting) break;
			if (wait > 0) wait--;
			double now = clock.Elapsed.TotalSeconds;
			// The step is capped at a third of a second, so a long stall does not reach the
			// scripts as one huge frame.
			Host.Frame((float)Math.Min(now - last, 1.0 / 3));
			last = now;
			// Sleeps until 1/30 s after this frame began. If it began at 2.000 s and it is now
			// 2.010 s, rest is about 23 ms; a frame that overran gets no sleep.
			int rest = (int)((last + 1.0 / 30 - clock.Elapsed.TotalSeconds) * 1000);
			if (rest > 0) Thread.Sleep(rest);
		}
	}

	// Returns the frames to wait before the next line is read.
	static int Command(string line) {
		string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		// rest keeps everything after the first space, so "click Join Game" matches a button whose
		// text is "Join Game".
		string rest = w.Length > 1 ? line.Substring(line.IndexOf(' ') + 1) : string.Empty;
		Func<int, float> f = i => float.Parse(w[i], CultureInfo.InvariantCulture);
		switch (w.Length > 0 ? w[0] : string.Empty) {
		case "wait": return int.Parse(w[1]);
		case "click": Host.Click = rest; break;
		case "type": Host.Typed = rest; break;
		case "slide": Host.Slide = f(1); break;
		case "key": Host.Keys.Add(rest); break;
		case "up": Host.Keys.Remove(rest); break;
		case "mouse": Host.MouseX = f(1); Host.MouseY = f(2); break;
		case "touch": Host.Touches.Add(new Touch { position = new Vector2(f(1), f(2)), deltaPosition = w.Length > 4 ? new Vector2(f(3), f(4)) : new Vector2(0, 0) }); break;
		case "show": foreach (string d in Host.Drawn) Console.WriteLine(d); break;
		case "where":
			foreach (GameObject g in Host.Roots) Console.WriteLine(g.name + " " + g.transform.position + (g.name == "Main Camera" ? " facing " + g.transform.eulerAngles : ""));
			break;
		case "quit": Host.Quit(); break;
		case "": break;
		default: Console.WriteLine("unknown command: " + line); break;
		}
		return 0;
	}
}

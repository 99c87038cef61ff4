// The player program: runs the game headless from the command line (see README.md).
using System;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		int frames = 300, every = 0;
		string data = null, save = null;
		var taps = new System.Collections.Generic.List<(int, float, float)>();
		var keys = new System.Collections.Generic.List<(int, KeyCode)>();
		var typed = new System.Collections.Generic.List<(int, string)>();
		for (int i = 0; i < args.Length; i++)
		{
			// v is the value after the option, or "" when the option is last; each option that
			// takes a value skips it with i++.
			string a = args[i], v = i + 1 < args.Length ? args[i + 1] : "";
			switch (a)
			{
				case "--frames": frames = int.Parse(v); i++; break;
				case "--print-every": every = int.Parse(v); i++; break;
				case "--data": data = v; i++; break;
				case "--save": save = v; i++; break;
				case "--tap":
				{
					// A tap is "x,y@frame": "480,320@200" splits into "480,320" and "200", so
					// (480, 320) is tapped at host frame 200.
					string[] at = v.Split('@'), xy = at[0].Split(',');
					taps.Add((int.Parse(at[1]), float.Parse(xy[0]), float.Parse(xy[1]))); i++; break;
				}
				case "--key":
				{
					string[] at = v.Split('@');
					// The key is a KeyCode number or a name in any case; KeyAt's default holds it
					// for one frame.
					KeyCode k = int.TryParse(at[0], out int n) ? (KeyCode)n : Enum.Parse<KeyCode>(at[0], true);
					keys.Add((int.Parse(at[1]), k)); i++; break;
				}
				case "--type":
				{
					// The last '@' separates the frame, so the text may contain '@'; a literal \b
					// becomes Backspace.
					int at = v.LastIndexOf('@');
					typed.Add((int.Parse(v.Substring(at + 1)), v.Substring(0, at).Replace("\\b", "\b"))); i++; break;
				}
				// Exit code 2 keeps a bad command line apart from 1, which means the game threw.
				default: Console.Error.WriteLine("unknown option " + a); return 2;
			}
		}
		Host host = new Host(data, save);
		foreach (var t in taps) host.TapAt(t.Item1, t.Item2, t.Item3);
		foreach (var k in keys) host.KeyAt(k.Item1, k.Item2);
		foreach (var t in typed) host.TypeAt(t.Item1, t.Item2);
		// f counts the frames run, so --print-every 60 reports after frames 60, 120 and so on.
		for (int f = 1; f <= frames; f++)
		{
			host.Frame();
			if (every > 0 && f % every == 0) Console.WriteLine(host.Report());
		}
		// The final report is skipped only when the last frame's periodic report already printed
		// it.
		if (every <= 0 || frames % every != 0) Console.WriteLine(host.Report());
		return PlayerLoopStandIn.Errors.Count == 0 ? 0 : 1;
	}
}

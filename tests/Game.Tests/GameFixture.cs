// Helpers shared by the tests: a fresh host per test, with its own save folder.
using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Boot
{
	/// <summary>A new host with an empty save folder of its own.</summary>
	public static Host NewHost()
	{
		string save = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(save);
		// A fresh process: what the device stand-in recorded for an earlier test is gone.
		Binding.requests.Clear();
		Binding.gcm_stat = false;
		return new Host(null, save);
	}

	/// <summary>Boots to the title menu (gamPha 7) and taps past "tap to start".</summary>
	public static Host ToTitle()
	{
		Host h = NewHost();
		Assert.True(h.RunUntil(() => h.Phase == 7 && h.Find("New Game") != null, 1200), "title not reached: " + h.Report());
		return h;
	}

	/// <summary>Presses a key as a player would (Return held 2 frames, others 4), then runs `after` frames.</summary>
	public static void Press(Host h, KeyCode key, int after = 20)
	{
		h.KeyAt(h.FrameNo, key, key == KeyCode.Return ? 2 : 4);
		h.Run(after);
	}

	/// <summary>Taps the centre of a drawn string.</summary>
	public static void Tap(Host h, string text, int after = 10)
	{
		var p = h.Find(text);
		Assert.True(p.HasValue, "not drawn: " + text + "\n" + h.Report());
		h.Tap(p.Value.x, p.Value.y, after);
	}

	/// <summary>Title, New Game, the licence prompt, a difficulty (Normal unless named; tapped twice), into the field (gamPha 13).</summary>
	public static Host ToField(Host h = null, string level = "Normal")
	{
		h = h ?? ToTitle();
		Assert.True(h.RunUntil(() => h.Phase == 7 && h.Find("New Game") != null, 300), h.Report());
		Tap(h, "New Game");
		Assert.True(h.RunUntil(() => h.Phase == 113 && h.Find("Agree") != null, 120), h.Report());
		Tap(h, "Agree");
		Assert.True(h.RunUntil(() => h.Phase == 57 && h.Find("Normal") != null, 120), h.Report());
		// The first tap selects a difficulty and the second confirms it; Normal starts selected.
		Tap(h, level, 2);
		if (h.Phase == 57) Tap(h, level, 2);
		Assert.True(h.RunUntil(() => h.Phase == 13, 600), "field not reached: " + h.Report());
		return h;
	}
}

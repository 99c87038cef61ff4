// Save/load, title and name entry as a new user meets them: what a save holds comes back after a restart.
using UnityEngine;
using Xunit;

public class SaveQaTests
{
	static void Press(Host h, KeyCode key, int after = 20)
	{
		h.KeyAt(h.FrameNo, key, key == KeyCode.Return ? 2 : 4);
		h.Run(after);
	}

	static void TapSlot(Host h, int n, int after = 10) =>
		h.Tap(gameSystem.sys_button_key[n, 0] + gameSystem.sys_button_key[n, 2] / 2f,
			gameSystem.sys_button_key[n, 1] + gameSystem.sys_button_key[n, 3] / 2f, after);

	/// <summary>The field menu's System entry, Save, Yes: file 1.</summary>
	static void MenuSave(Host h)
	{
		h.KeyAt(h.FrameNo, KeyCode.Menu);
		h.Run(40);
		h.Tap(138 + 2 * 172, 146 + 140, 40);
		Boot.Tap(h, "Save", 20);
		if (h.Find("Save to File 1?") == null) Boot.Tap(h, "Save", 20);
		Assert.True(h.RunUntil(() => h.Find("Save to File 1?") != null, 60), h.Report());
		TapSlot(h, 21);                       // Yes
		Assert.True(h.RunUntil(() => h.Find("Saved to File 1.") != null, 60), h.Report());
	}

	/// <summary>A restart on the same save folder, then Continue, into the field.</summary>
	static Host Continue()
	{
		Host h = new Host(null, Binding.mem_path);
		Assert.True(h.RunUntil(() => h.Phase == 7 && h.Find("Continue") != null, 1200), h.Report());
		Boot.Tap(h, "Continue");
		Assert.True(h.RunUntil(() => h.Phase == 13, 600), h.Report());
		h.Run(30);
		return h;
	}

	[Fact]
	public void AnOverlongTypedNameIsCutToFiveCharactersAndTheSavedNamesComeBack()
	{
		Host h = Boot.ToField();
		var g = h.Game.gameLibWork;
		string second = g.ply_name_tbl[1];
		// The name-entry NPC at (5,9): Right, Down x5, Right, Down (to face it), Return.
		h.Run(30);
		foreach (KeyCode k in new[] { KeyCode.RightArrow, KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.DownArrow,
			KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.RightArrow, KeyCode.DownArrow, KeyCode.Return }) Press(h, k);
		Assert.True(h.RunUntil(() => h.Find("Change your name?") != null, 120), h.Report());
		Press(h, KeyCode.Return, 30);
		Assert.True(h.RunUntil(() => h.Find("5 characters maximum.") != null, 200), h.Report());
		Press(h, KeyCode.Return);             // the edit starts
		h.TypeAt(h.FrameNo, "Bartholomew the Great");
		h.Run(3);
		Press(h, KeyCode.Return);
		Boot.Tap(h, "Confirm");
		Assert.True(h.RunUntil(() => h.Find("Use this name?") != null, 30), h.Report());
		Boot.Tap(h, "Confirm", 100);
		Assert.Equal("Barth", g.ply_name_tbl[0]);
		MenuSave(h);

		var g2 = Continue().Game.gameLibWork;
		Assert.Equal(new[] { "Barth", second }, new[] { g2.ply_name_tbl[0], g2.ply_name_tbl[1] });
		Assert.Empty(PlayerLoopStandIn.Errors);
	}
}

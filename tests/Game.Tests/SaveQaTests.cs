// Save/load, title and name entry as a new user meets them: what a save holds comes back after a restart.
using UnityEngine;
using Xunit;
using static Boot;

public class SaveQaTests
{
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

	[Fact]
	public void TheClearDataContinuedWalkedAndContinuedAgainComesBackWhereTheWalkEnded()
	{
		Host h = Boot.ToField();
		// The end-code-7 NPC at (1,9): Right, Down x5, Left x3, Down (to face it), Return; its line, then the notice.
		h.Run(30);
		foreach (KeyCode k in new[] { KeyCode.RightArrow, KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.DownArrow,
			KeyCode.DownArrow, KeyCode.LeftArrow, KeyCode.LeftArrow, KeyCode.LeftArrow, KeyCode.DownArrow, KeyCode.Return }) Press(h, k);
		Assert.True(h.RunUntil(() => h.Find("The journey ends here.") != null, 120), h.Report());
		for (int i = 0; i < 5 && h.Find("The journey ends here.") != null; i++) h.Tap(480, 320, 40);
		Assert.True(h.RunUntil(() => h.Phase == 44, 900), h.Report());
		for (int i = 0; i < 40 && !(h.Phase == 25 && h.Find("Save") != null); i++) Press(h, KeyCode.Return, 30);
		Boot.Tap(h, "Save");
		Assert.True(h.RunUntil(() => h.Find("Save to File 1?") != null, 60), h.Report());
		Boot.Tap(h, "Yes");
		Assert.True(h.RunUntil(() => h.Find("Saved to File 1.") != null, 60), h.Report());

		// The clear save also wrote the quick save: Continue starts the clear data; a step left autosaves.
		h = Continue();
		var g = h.Game.gameLibWork;
		Assert.Equal((29, 7020), (g.scr_hensu[460], g.gchr_object_x[g.plyIdx]));
		Press(h, KeyCode.LeftArrow, 40);
		var g2 = Continue().Game.gameLibWork;
		Assert.Equal((29, 6960, 480), (g2.scr_hensu[460], g2.gchr_object_x[g2.plyIdx], g2.gchr_object_y[g2.plyIdx]));
		Assert.Empty(PlayerLoopStandIn.Errors);
	}

	[Fact]
	public void AGachaDrawAtTheClerksShopSavesAGameWhoseShopCanBeLeftAfterContinue()
	{
		Host h = PointShopTests.ToShopTop();   // the clerk's shop (message-game 8); its first visit saves to File 1
		Boot.Tap(h, "Summon");
		Boot.Tap(h, "Summon", 20);
		TapSlot(h, 14);                       // a single draw, which saves
		Boot.Tap(h, "Yes", 10);
		Assert.True(h.RunUntil(() => h.Find("Skip") != null, 120), h.Report());
		Boot.Tap(h, "Skip");
		Assert.True(h.RunUntil(() => h.Strings.Exists(s => s.Contains("received!")), 300), h.Report());

		h = Continue();
		var g = h.Game.gameLibWork;
		// The clerk's talk goes on into the shop, which Back leaves for the field, where a step down walks.
		for (int i = 0; i < 4 && h.Find("Buy ALP") == null; i++) h.Tap(480, 320, 40);
		Assert.True(h.RunUntil(() => h.Find("Buy ALP") != null, 60), h.Report());
		Press(h, KeyCode.Escape, 60);
		Assert.Null(h.Find("Return to title?"));
		int y = g.gchr_object_y[g.plyIdx];
		Press(h, KeyCode.DownArrow, 40);
		Assert.Equal(y + 60, g.gchr_object_y[g.plyIdx]);
		Assert.Empty(PlayerLoopStandIn.Errors);
	}
}

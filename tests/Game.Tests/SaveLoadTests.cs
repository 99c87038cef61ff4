// Saving in the field and loading after a restart, through the game's own save screens and record files.
using System.IO;
using UnityEngine;
using Xunit;

public class SaveLoadTests
{
	/// <summary>Centre of touch slot n as the frame registered it.</summary>
	static void TapSlot(Host h, int n, int after = 10)
	{
		h.Tap(gameSystem.sys_button_key[n, 0] + gameSystem.sys_button_key[n, 2] / 2f,
			gameSystem.sys_button_key[n, 1] + gameSystem.sys_button_key[n, 3] / 2f, after);
	}

	static void WalkRight(Host h)
	{
		h.KeyAt(h.FrameNo, KeyCode.RightArrow, 4);
		h.Run(40);
	}

	/// <summary>New game, a step to the right, a flag set, then the quick-menu save into file 1.</summary>
	static (string dir, int x, int y) SaveInTheField()
	{
		Host h = Boot.ToField();
		var g = h.Game.gameLibWork;
		WalkRight(h);
		g.scr_flg[1000] = 7;
		Assert.True(h.RunUntil(() => gameSystem.sys_button_key[9, 0] != -1, 120), h.Report());
		h.Run(10);
		TapSlot(h, 9);                        // the item box opens the quick menu
		TapSlot(h, 36);                       // quick save
		Assert.True(h.RunUntil(() => h.Find("Save") != null, 60), h.Report());
		Boot.Tap(h, "Save");
		Assert.True(h.RunUntil(() => h.Find("Save to File 1?") != null, 60), h.Report());
		TapSlot(h, 21);                       // Yes
		Assert.True(h.RunUntil(() => h.Find("Saved to File 1.") != null, 60), h.Report());
		Assert.True(File.Exists(Binding.mem_path + "savedata2"));
		return (Binding.mem_path, g.gchr_object_x[g.plyIdx], g.gchr_object_y[g.plyIdx]);
	}

	[Fact]
	public void LoadGameAfterARestartBringsBackPositionAndFlags()
	{
		var saved = SaveInTheField();
		Host h = new Host(null, saved.dir);
		Assert.True(h.RunUntil(() => h.Phase == 7 && h.Find("Load Game") != null, 1200), h.Report());
		Boot.Tap(h, "Load Game");
		Boot.Tap(h, "Load Game");
		Assert.True(h.RunUntil(() => h.Phase == 21 && h.Find("Load") != null, 120), h.Report());
		Boot.Tap(h, "Load");
		Assert.True(h.RunUntil(() => h.Find("Load File 1?") != null, 60), h.Report());
		TapSlot(h, 21);                       // Yes
		Assert.True(h.RunUntil(() => h.Phase == 13, 600), h.Report());
		h.Run(30);
		var g = h.Game.gameLibWork;
		Assert.Equal(7, g.scr_flg[1000]);
		Assert.Equal((saved.x, saved.y), ((int)g.gchr_object_x[g.plyIdx], (int)g.gchr_object_y[g.plyIdx]));
		Assert.Empty(PlayerLoopStandIn.Errors);
	}

	[Fact]
	public void ContinueResumesTheQuickSave()
	{
		var saved = SaveInTheField();
		Host h = new Host(null, saved.dir);
		Assert.True(h.RunUntil(() => h.Phase == 7 && h.Find("Continue") != null, 1200), h.Report());
		Boot.Tap(h, "Continue");
		Assert.True(h.RunUntil(() => h.Phase == 13, 600), h.Report());
		h.Run(30);
		var g = h.Game.gameLibWork;
		Assert.Equal(7, g.scr_flg[1000]);
		Assert.Equal((saved.x, saved.y), ((int)g.gchr_object_x[g.plyIdx], (int)g.gchr_object_y[g.plyIdx]));
	}
}

// The ending: the story's ending NPC sets end code 10; the closing scroll, the clear-data notice, the clear save,
// the return to the title and Load Game on the clear data.
using System.IO;
using UnityEngine;
using Xunit;

public class EndingTests
{
	/// <summary>Presses Return every 30 frames until `until` holds.</summary>
	static bool PressUntil(Host h, System.Func<bool> until, int times)
	{
		for (int i = 0; i < times && !until(); i++) { h.KeyAt(h.FrameNo, KeyCode.Return, 2); h.RunUntil(until, 30); }
		return until();
	}

	/// <summary>From the start (3,3): Right, Down x5, Left x2 to (2,8), Down faces the end-code-10 NPC at (2,9); talks and closes its line.</summary>
	static void TalkToTheEndingNpc(Host h)
	{
		h.Run(30);
		foreach (var k in new[] { KeyCode.RightArrow, KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.DownArrow,
			KeyCode.DownArrow, KeyCode.LeftArrow, KeyCode.LeftArrow, KeyCode.DownArrow }) { h.KeyAt(h.FrameNo, k, 4); h.Run(20); }
		h.KeyAt(h.FrameNo, KeyCode.Return, 2);
		Assert.True(h.RunUntil(() => h.Find("The journey ends here.") != null, 120), h.Report());
		for (int i = 0; i < 5 && h.Find("The journey ends here.") != null; i++) h.Tap(480, 320, 40);
	}

	[Fact]
	public void TheEndingSavesTheClearDataAndLoadGameStartsIt()
	{
		Host h = Boot.ToField();
		var g = h.Game.gameLibWork;
		TalkToTheEndingNpc(h);
		Assert.True(h.RunUntil(() => h.Phase == 43 && h.Find("The long journey is over.") != null, 900), "no closing scroll: " + h.Report());
		Assert.True(h.RunUntil(() => h.Phase == 44 && h.Find("Saving the Clear Data") != null, 900), "no notice: " + h.Report());
		Assert.True(PressUntil(h, () => h.Find("A Caution when Saving Clear Data") != null, 40), h.Report());
		Assert.True(PressUntil(h, () => h.Phase == 25 && h.Find("Save") != null, 10), h.Report());
		Boot.Tap(h, "Save");
		Assert.True(h.RunUntil(() => h.Find("Save to File 1?") != null, 60), h.Report());
		Boot.Tap(h, "Yes");
		Assert.True(h.RunUntil(() => h.Find("Saved to File 1.") != null, 60), h.Report());
		Assert.True(File.Exists(Binding.mem_path + "savedata2"));
		h.Tap(480, 320, 20);
		h.KeyAt(h.FrameNo, KeyCode.Escape, 2);
		Assert.True(h.RunUntil(() => h.Find("Return to title?") != null, 60), h.Report());
		Boot.Tap(h, "Press A to confirm.");
		Boot.Tap(h, "Press A to confirm.", 0);
		Assert.True(h.RunUntil(() => h.Phase == 7 && h.Find("Load Game") != null, 1200), "no title: " + h.Report());

		Boot.Tap(h, "Load Game");
		Boot.Tap(h, "Load Game");
		Assert.True(h.RunUntil(() => h.Phase == 21 && h.Find("◆ File 1") != null, 120), h.Report());   // ◆ marks clear data
		Boot.Tap(h, "Load");
		Assert.True(h.RunUntil(() => h.Find("Load File 1?") != null, 60), h.Report());
		Boot.Tap(h, "Yes");
		Assert.True(h.RunUntil(() => h.Phase == 13, 600), h.Report());
		h.Run(30);
		// clear_save_make: map KEY_DIR_15 at (7020, 480), var 371 set; the player walks there.
		Assert.Equal((29, 1), (g.scr_hensu[460], g.scr_hensu[371]));
		Assert.Equal((7020, 480), (g.gchr_object_x[g.plyIdx], g.gchr_object_y[g.plyIdx]));
		h.KeyAt(h.FrameNo, KeyCode.LeftArrow, 4);
		h.Run(40);
		Assert.Equal(6960, g.gchr_object_x[g.plyIdx]);
		Assert.Empty(PlayerLoopStandIn.Errors);
	}
}

// The field: walking on the map through the game's own input and collision code.
using UnityEngine;
using Xunit;

public class FieldTests
{
	static (int x, int y) Pos(Host h)
	{
		var app = h.Game.gameLibWork;
		return (app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx]);
	}

	[Fact]
	public void ArrowKeysWalkAndTheWallStops()
	{
		Host h = Boot.ToField();
		h.Run(30);
		var start = Pos(h);
		h.KeyAt(h.FrameNo, KeyCode.RightArrow, 4);
		h.Run(40);
		var moved = Pos(h);
		Assert.True(moved.x > start.x, $"no step right: {start} -> {moved}");
		Assert.Equal(start.y, moved.y);
		// Walking left far enough ends at the map's wall, not beyond it.
		for (int i = 0; i < 8; i++) { h.KeyAt(h.FrameNo, KeyCode.LeftArrow, 4); h.Run(30); }
		var stopped = Pos(h);
		h.KeyAt(h.FrameNo, KeyCode.LeftArrow, 4);
		h.Run(30);
		Assert.Equal(stopped, Pos(h));
		Assert.True(stopped.x > 0, $"walked into the wall: {stopped}");
		Assert.Empty(PlayerLoopStandIn.Errors);
	}

	/// <summary>Taps the middle of map tile (tx, ty), wherever the view has scrolled.</summary>
	static void TapTile(Host h, int tx, int ty, int frames)
	{
		var app = h.Game.gameLibWork;
		h.Tap(tx * 60 + 30 - app.scr_x, ty * 60 + 30 - app.scr_y, frames);
	}

	[Fact]
	public void WithTouchMovementATapWalksAroundAnNpcAndStopsShortOfAWall()
	{
		Host h = Boot.ToTitle();
		Assert.True(h.RunUntil(() => h.Find("Option") != null, 300), h.Report());
		Boot.Tap(h, "Option");
		Boot.Tap(h, "Option");
		Assert.True(h.RunUntil(() => h.Phase == 19, 60), h.Report());
		h.Tap(516, 500, 30);                   // options page 3: Movement
		h.Tap(694, 190, 5);                    // Pad -> Free Pad
		h.Tap(694, 190, 5);                    // -> Touch
		Assert.Equal(0, h.Game.gameLibWork.sys_save[28]);
		h.KeyAt(h.FrameNo, KeyCode.Escape);
		Assert.True(h.RunUntil(() => h.Phase == 7, 120), h.Report());
		Boot.ToField(h);
		h.Run(30);
		// The villager stands on (5,3), between the start (3,3) and the tapped tile (8,3).
		TapTile(h, 8, 3, 300);
		Assert.Equal((480, 180), Pos(h));
		// A tap on the wall walks to the nearest tile the player can stand on.
		TapTile(h, 8, 0, 300);
		Assert.Equal((480, 60), Pos(h));
		Assert.Empty(PlayerLoopStandIn.Errors);
	}
}

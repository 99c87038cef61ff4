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
}

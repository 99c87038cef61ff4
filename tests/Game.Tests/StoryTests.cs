// The start map's story NPCs (src/Resources/mstr_000, emstr_000): each opens a job a new game could not reach.
using UnityEngine;
using Xunit;

public class StoryTests
{
	static void Press(Host h, KeyCode key, int after = 20)
	{
		h.KeyAt(h.FrameNo, key, key == KeyCode.Return ? 2 : 4);
		h.Run(after);
	}

	/// <summary>From the start (3,3): Right, Down x5 to (4,8), then along row 8 to column x, facing `face`.</summary>
	static void WalkTo(Host h, int x, KeyCode face)
	{
		h.Run(30);
		Press(h, KeyCode.RightArrow);
		for (int i = 0; i < 5; i++) Press(h, KeyCode.DownArrow);
		for (int i = 4; i < x; i++) Press(h, KeyCode.RightArrow);
		for (int i = x; i < 4; i++) Press(h, KeyCode.LeftArrow);
		Press(h, face);
	}

	/// <summary>Talks to the NPC faced and waits for its line.</summary>
	static void Talk(Host h, string line)
	{
		Press(h, KeyCode.Return);
		Assert.True(h.RunUntil(() => h.Find(line) != null, 120), h.Report());
	}

	static void CloseMessage(Host h, string line)
	{
		for (int i = 0; i < 5 && h.Find(line) != null; i++) h.Tap(480, 320, 40);
		Assert.Null(h.Find(line));
	}

	[Fact]
	public void TheProgressNpcOpensTheLockedMenuEntries()
	{
		Host h = Boot.ToField();
		var g = h.Game.gameLibWork;
		WalkTo(h, 4, KeyCode.DownArrow);
		Assert.Equal((240, 480), (g.gchr_x[g.plyIdx], g.gchr_y[g.plyIdx]));
		Talk(h, "The way is open.");
		CloseMessage(h, "The way is open.");
		Assert.Equal(112, g.scr_hensu[1]);
		Assert.Equal(1, g.scr_flg[138]);
		Assert.Empty(PlayerLoopStandIn.Errors);
	}
}

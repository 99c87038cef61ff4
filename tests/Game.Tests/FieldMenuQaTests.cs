// Field and field-menu faults found by playing a new game: each test walks to the fault with keys and taps.
using UnityEngine;
using Xunit;
using static Boot;

public class FieldMenuQaTests
{
	static void Entry(Host h, int i) => h.Tap(138 + (i % 5) * 172, 146 + (i / 5) * 140, 40);

	static void OpenMenu(Host h)
	{
		h.Run(60);
		h.KeyAt(h.FrameNo, KeyCode.Menu);
		h.Run(40);
		Assert.Equal(32, h.Game.gameLibWork.mnuFlg);
	}

	/// <summary>Two steps down to the shopkeeper; buys one Moonlight Sprig (the buy list's first row).</summary>
	static Host WithASprig()
	{
		Host h = Boot.ToField();
		h.Run(30);
		Press(h, KeyCode.DownArrow);
		Press(h, KeyCode.DownArrow);
		Press(h, KeyCode.Return);
		Assert.True(h.RunUntil(() => h.Find("Sell Other") != null, 120), h.Report());
		Press(h, KeyCode.Return, 30);
		Assert.True(h.RunUntil(() => h.Find("Moonlight Sprig") != null, 60), h.Report());
		foreach (var k in new[] { KeyCode.Return, KeyCode.Return }) Press(h, k, 30);
		StoryTests.Answer(h, "Yes", false);
		Press(h, KeyCode.Return, 30);
		Press(h, KeyCode.Escape, 60);
		Assert.Equal(1, h.Game.gameLibWork.scr_flg[744]);
		return h;
	}

	[Fact]
	public void BackFromUseOnWhomDrawsTheItemListAndTheMenu()
	{
		Host h = WithASprig();
		var g = h.Game.gameLibWork;
		OpenMenu(h);
		Entry(h, 0);
		Assert.True(h.RunUntil(() => h.Find("Moonlight Sprig") != null, 60), h.Report());
		for (int i = 0; i < 3 && h.Find("Use on whom?") == null; i++) Press(h, KeyCode.Return, 30);
		Assert.NotNull(h.Find("Use on whom?"));
		Press(h, KeyCode.Escape, 40);
		// The item list again, not a blank screen (the use layer was left on and threw each frame).
		Assert.Null(h.Find("Use on whom?"));
		Assert.NotNull(h.Find("Moonlight Sprig"));
		Press(h, KeyCode.Escape, 40);
		Assert.Equal(32, g.mnuFlg);
		Assert.NotNull(h.Find("Customise"));
		Assert.Empty(PlayerLoopStandIn.Errors);
	}

	[Fact]
	public void TheVillagerTalksWhenFacedFromBelow()
	{
		Host h = Boot.ToField();
		var g = h.Game.gameLibWork;
		h.Run(30);
		// From the start (3,3): Down, Right, Right to (5,4), under the villager (5,3); Up only turns to face him.
		foreach (var k in new[] { KeyCode.DownArrow, KeyCode.RightArrow, KeyCode.RightArrow, KeyCode.UpArrow }) Press(h, k, 24);
		Assert.Equal((300, 240, 1), (g.gchr_x[g.plyIdx], g.gchr_y[g.plyIdx], g.gchr_muki[g.plyIdx]));
		Press(h, KeyCode.Return);
		Assert.True(h.RunUntil(() => h.Find("Hello!") != null, 60), h.Report());
		Assert.Empty(PlayerLoopStandIn.Errors);
	}

	[Fact]
	public void BackFromTheShopsFirstSaveListReturnsToTheShopThenTheFieldMenuDraws()
	{
		Host h = Boot.ToField();
		var g = h.Game.gameLibWork;
		h.Run(60);
		Press(h, KeyCode.LeftArrow);           // the clerk, left of the start
		Press(h, KeyCode.Return);
		Assert.True(h.RunUntil(() => h.Find("Welcome!") != null, 120), h.Report());
		h.Run(30);
		Press(h, KeyCode.Return, 40);
		Boot.Tap(h, "OK", 30);                 // the first visit asks for a save file
		Assert.True(h.RunUntil(() => h.Find("Save Data") != null, 60), h.Report());
		Press(h, KeyCode.Escape, 40);
		Assert.NotNull(h.Find("Summon"));      // the shop's top, not a blank screen
		Press(h, KeyCode.Escape, 40);
		Assert.Null(h.Find("Summon"));
		OpenMenu(h);
		Assert.NotNull(h.Find("Customise"));
		Assert.Empty(PlayerLoopStandIn.Errors);
	}

	[Fact]
	public void AFirstVisitExplanationDrawsItsImage()
	{
		Host h = Boot.ToField();
		OpenMenu(h);
		Entry(h, 4);                           // customisation explains itself with image set1_040
		Assert.True(h.RunUntil(() => h.Find("Weapons can be upgraded here.") != null, 60), h.Report());
		Assert.Contains("set1_040", h.Textures);
	}

	[Fact]
	public void TheFormationCursorMovesBelowTheLeaders()
	{
		Host h = Boot.ToField();
		var g = h.Game.gameLibWork;
		h.Run(30);
		// The progress NPC (4,9) (requests/LAYOUT.md) raises the story to the formation's layout with the leaders' row.
		foreach (var k in new[] { KeyCode.RightArrow, KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.DownArrow }) Press(h, k);
		Press(h, KeyCode.Return);
		Assert.True(h.RunUntil(() => h.Find("The way is open.") != null, 120), h.Report());
		for (int i = 0; i < 5 && h.Find("The way is open.") != null; i++) Press(h, KeyCode.Return, 40);
		OpenMenu(h);
		Entry(h, 3);
		for (int i = 0; i < 3 && h.Find("Please choose a place.") == null; i++) Press(h, KeyCode.Return, 30);
		Assert.NotNull(h.Find("Please choose a place."));
		Press(h, KeyCode.DownArrow, 30);       // to the row below the leaders
		Assert.NotNull(h.Find("Please choose a place."));
		Press(h, KeyCode.UpArrow, 30);
		for (int i = 0; i < 4 && g.mnuFlg != 32; i++) Press(h, KeyCode.Escape, 40);
		Assert.NotNull(h.Find("Customise"));
		Assert.Empty(PlayerLoopStandIn.Errors);
	}
}

// Old keys and hope stones (items 243 and 242): where a new game gets them, and what they open.
using System.Linq;
using UnityEngine;
using Xunit;

public class ItemSourceTests
{
	static void Press(Host h, KeyCode key, int after = 30) { h.KeyAt(h.FrameNo, key, key == KeyCode.Return ? 2 : 4); h.Run(after); }

	[Fact]
	public void AnOldKeyFromThePointShopOpensAChestThatIsNotReady()
	{
		Host h = ChestMapTests.Progressed();
		var app = h.Game.gameLibWork;
		foreach (var k in new[] { KeyCode.UpArrow, KeyCode.UpArrow, KeyCode.UpArrow, KeyCode.UpArrow, KeyCode.UpArrow, KeyCode.LeftArrow }) ChestMapTests.Walk(h, k);
		PointShopTests.ToShopTop(h);
		// eight keys, one a purchase (the longest chest, 8 hours, costs one a started hour): the list's third row,
		// Buy, then Yes in "Exchange for these?"
		for (int n = 1; n <= 8; n++)
		{
			Boot.Tap(h, "Item Shop", 30);
			Assert.NotNull(h.Find("Old Key"));
			foreach (var k in new[] { KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.Return, KeyCode.Return }) Press(h, k);
			StoryTests.Answer(h, "Yes", false);
			Assert.NotNull(h.Find("Made the exchange!"));
			Assert.Equal(n, app.scr_flg[600 + 243 - 220]);
			for (int i = 0; i < 4 && h.Find("Item Shop") == null; i++) Press(h, KeyCode.Escape);
		}
		for (int i = 0; i < 8 && (h.Phase != 13 || app.mnuFlg != 0 || h.Strings.Count > 0); i++) Press(h, KeyCode.Escape, 40);
		foreach (var k in new[] { KeyCode.RightArrow, KeyCode.RightArrow, KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.DownArrow }) ChestMapTests.Walk(h, k);
		int kind = ChestMapTests.ChestFromBattles(h, true);
		ChestMapTests.ChestScreen(h, "Open Now");
		ChestMapTests.Walk(h, KeyCode.Return);     // after taps, the first key only turns key input on
		ChestMapTests.Walk(h, KeyCode.Return);     // "Open Now" of the first space
		int cost = new[] { 1, 2, 4, 8 }[kind - 1];   // its hours to open, just begun
		Assert.True(h.RunUntil(() => h.Find("Use " + cost + " Old Key(s) to open it?") != null, 30), h.Report());
		ChestMapTests.Walk(h, KeyCode.RightArrow);
		ChestMapTests.Walk(h, KeyCode.Return);
		Assert.True(h.RunUntil(() => h.Strings.Any(s => s.EndsWith(" received!")), 600), h.Report());
		Assert.Equal(8 - cost, app.scr_flg[600 + 243 - 220]);
		Assert.Equal(0, app.scr_hensu[3696]);      // the space is empty again
		h.Tap(480, 320, 20);
		ChestMapTests.BackToField(h);
	}

	[Fact]
	public void AHopeStoneFromBattlesUnlocksABondArea()
	{
		Host h = ChestMapTests.Progressed();
		var app = h.Game.gameLibWork;
		// the companion at (4,11) (requests/LAYOUT.md), then back to (4,8)
		foreach (var k in new[] { KeyCode.LeftArrow, KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.RightArrow, KeyCode.DownArrow, KeyCode.Return }) ChestMapTests.Walk(h, k);
		Assert.True(h.RunUntil(() => h.Find("A companion joins you.") != null, 120), h.Report());
		for (int i = 0; i < 5 && h.Strings.Count > 0; i++) h.Tap(480, 320, 40);
		foreach (var k in new[] { KeyCode.LeftArrow, KeyCode.UpArrow, KeyCode.UpArrow, KeyCode.RightArrow }) ChestMapTests.Walk(h, k);
		// after story progress every fifth battle won gives a hope stone (item 242)
		ChestMapTests.ChestFromBattles(h, false, () => app.scr_flg[600 + 242 - 220] > 0);
		h.Run(60);
		h.KeyAt(h.FrameNo, KeyCode.Menu);
		h.Run(40);
		h.Tap(138 + 2 * 172, 146 + 140, 40);       // the system menu
		Boot.Tap(h, "Bonds", 20);
		for (int i = 0; i < 4 && h.Find("Place companions in bond areas.") != null; i++) Press(h, KeyCode.Return);
		Assert.NotNull(h.Find("Unlock"));
		Boot.Tap(h, "Bond Area 1", 30);
		if (h.Find("Learn this formation?") == null) Boot.Tap(h, "Bond Area 1", 30);
		Assert.NotNull(h.Find("Learn this formation?"));
		Boot.Tap(h, "No", 30);                     // backs out: still locked, the stone kept
		Assert.Null(h.Find("Learn this formation?"));
		Assert.Equal(0, app.scr_hensu[1162] & 1);
		Assert.True(app.scr_flg[600 + 242 - 220] > 0);
		Boot.Tap(h, "Bond Area 1", 30);
		Boot.Tap(h, "Yes", 30);
		Assert.NotNull(h.Find("Unlocked 【Bond Area 1】 bond!"));
		Assert.Equal(0, app.scr_flg[600 + 242 - 220]);
		Assert.Equal(1, app.scr_hensu[1162] & 1);  // area 0's unlock bit
		Assert.Empty(PlayerLoopStandIn.Errors);
	}
}

// Timed treasure chests and the world map: the quick menu's two buttons that story progress opens.
using System.Reflection;
using UnityEngine;
using Xunit;

public class ChestMapTests
{
	/// <summary>Centre of touch slot n as the frame registered it.</summary>
	static void Slot(Host h, int n, int after = 20)
	{
		Assert.True(gameSystem.sys_button_key[n, 0] != -1, "slot " + n + " not registered: " + h.Report());
		h.Tap(gameSystem.sys_button_key[n, 0] + gameSystem.sys_button_key[n, 2] / 2f,
			gameSystem.sys_button_key[n, 1] + gameSystem.sys_button_key[n, 3] / 2f, after);
	}

	static int Points(Host h) => (int)typeof(gameSystem).GetMethod("kakin_dat_get", BindingFlags.NonPublic | BindingFlags.Instance)
		.Invoke(h.Game, new object[] { h.Game.gameLibWork });

	internal static void Walk(Host h, KeyCode k) { h.KeyAt(h.FrameNo, k, k == KeyCode.Return ? 2 : 4); h.Run(20); }

	/// <summary>A new game that has talked to the progress NPC at (4,9) from (4,8) (requests/LAYOUT.md).</summary>
	internal static Host Progressed(Host h = null)
	{
		h = h ?? Boot.ToField();
		h.Run(30);
		foreach (var k in new[] { KeyCode.RightArrow, KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.DownArrow,
			KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.Return }) Walk(h, k);
		Assert.True(h.RunUntil(() => h.Find("The way is open.") != null, 120), h.Report());
		for (int i = 0; i < 5 && h.Find("The way is open.") != null; i++) h.Tap(480, 320, 40);
		Assert.Null(h.Find("The way is open."));
		return h;
	}

	/// <summary>The item box opens the quick menu; then the button on touch slot n (17 world map, 18 chests).</summary>
	static void QuickMenu(Host h, int n)
	{
		Assert.True(h.RunUntil(() => gameSystem.sys_button_key[9, 0] != -1, 120), h.Report());
		h.Run(10);
		Slot(h, 9, 10);
		Slot(h, n, 30);
	}

	/// <summary>The chest screen from the quick menu, showing `shown`; a tap closes its first-visit explanation.</summary>
	internal static void ChestScreen(Host h, string shown)
	{
		QuickMenu(h, 18);
		Assert.True(h.RunUntil(() => h.Phase == 83 && h.Find(shown) != null, 60), h.Report());
		h.Tap(480, 320, 20);
	}

	/// <summary>Back (Escape) returns to the field, and nothing threw on the way.</summary>
	internal static void BackToField(Host h)
	{
		h.KeyAt(h.FrameNo, KeyCode.Escape);
		Assert.True(h.RunUntil(() => h.Phase == 13, 60), h.Report());
		Assert.Empty(PlayerLoopStandIn.Errors);
	}

	/// <summary>
	/// Battles in the encounter area until one drops a chest with a timer (kind 2 to 4, timed) or an old
	/// chest (kind 1, which the code lets open at once), set in the first empty space; other chests are
	/// discarded. Returns its kind.
	/// </summary>
	internal static int ChestFromBattles(Host h, bool timed, System.Func<bool> done = null)
	{
		var app = h.Game.gameLibWork;
		for (int battle = 0; battle < 40; battle++)
		{
			// along row 8 into the encounter area (x >= 10), then back and forth there
			for (int steps = 0; steps < 400 && h.Phase == 13; steps++)
			{
				int x = app.gchr_x[app.plyIdx];
				h.KeyAt(h.FrameNo, x < 660 || steps % 2 == 0 ? KeyCode.RightArrow : KeyCode.LeftArrow, 4);
				h.RunUntil(() => h.Phase != 13 || (app.gchr_x[app.plyIdx] != x && app.gchr_x[app.plyIdx] % 60 == 0), 40);
			}
			Assert.True(h.RunUntil(() => h.Phase == 34 && app.btl_pha == 2, 600), "no battle: " + h.Report());
			for (int turn = 0; turn < 20 && app.btl_pha == 2; turn++)
			{
				h.Tap(882, 530);                   // Attack
				Assert.True(h.RunUntil(() => app.btl_pha == 7, 60), h.Report());
				h.Tap(546, 602);                   // the monster
				h.RunUntil(() => app.btl_pha == 2 || app.btl_pha == 19, 600);
			}
			Assert.True(app.btl_pha == 19, "no result: " + h.Report());
			for (int i = 0; i < 40 && h.Phase == 34 && h.Find("Set in Empty Space") == null; i++) h.Tap(480, 320, 20);
			int kind = app.tboxType;
			bool keep = kind != 0 && (kind >= 2) == timed;
			if (h.Find("Set in Empty Space") != null)
			{
				Slot(h, keep && done == null ? 14 : 15);           // Set in Empty Space, or Discard
				Assert.NotNull(h.Find("Yes"));
				Slot(h, 15);                       // Yes
			}
			for (int i = 0; i < 10 && h.Phase == 34; i++) h.Tap(480, 320, 20);
			Assert.True(h.RunUntil(() => h.Phase == 13, 300), h.Report());
			if (done != null ? done() : keep) return kind;
		}
		Assert.Fail("no such chest in 40 battles");
		return 0;
	}

	[Fact]
	public void AChestWithTimeLeftShowsItsTimeAndCannotBeOpenedWithoutKeys()
	{
		Host h = Progressed();
		var app = h.Game.gameLibWork;
		int kind = ChestFromBattles(h, true);
		Assert.Equal(kind, app.scr_hensu[3696]);   // the first space holds it
		ChestScreen(h, "Open Now");
		Assert.NotNull(h.Find("Time to Open: "));
		Assert.Null(h.Find("Obtain Contents"));
		Walk(h, KeyCode.Return);                   // after taps, the first key only turns key input on
		Walk(h, KeyCode.Return);                   // "Open Now" of the first space, where the key cursor starts
		Assert.True(h.RunUntil(() => h.Find("Insufficient Old Keys!") != null, 30), h.Report());
		Assert.Equal(kind, app.scr_hensu[3696]);   // still closed
		h.Tap(480, 320, 20);
		Assert.True(h.RunUntil(() => h.Find("Insufficient Old Keys!") == null, 30), h.Report());
		BackToField(h);
	}

	[Fact]
	public void AnOldChestGivesItsContentsAndALockedAreaIsBoughtWithPoints()
	{
		Host h = Progressed();
		var app = h.Game.gameLibWork;
		ChestFromBattles(h, false);
		ChestScreen(h, "Obtain Contents");
		Assert.Null(h.Find("Open Now"));
		int sprigs = app.scr_flg[720 + 23];
		h.Tap(288, 228, 20);                       // the chest's "Obtain Contents": the opening effect, then the item
		Assert.True(h.RunUntil(() => h.Find("Revival Sprig x1 received!") != null, 600), h.Report());
		Assert.Equal(sprigs + 1, app.scr_flg[720 + 23]);
		Assert.Equal(0, app.scr_hensu[3696]);      // the space is empty again
		h.Tap(480, 320, 20);

		int points = Points(h);
		h.Tap(288, 492, 20);                       // the third space's "Unlock Area"
		Assert.True(h.RunUntil(() => h.Find("Use ALP to unlock this area?") != null, 30), h.Report());
		Boot.Tap(h, "Yes");
		Assert.True(h.RunUntil(() => h.Find("Unlock Area") != null && h.Find("Use ALP to unlock this area?") == null, 30), h.Report());
		Assert.Equal(0, app.sys_save[131]);
		Assert.Equal(points - 100, Points(h));
		BackToField(h);
	}

	[Fact]
	public void TheWorldMapWarpsToTheChosenPlaceAndBackLeavesIt()
	{
		Host h = Progressed();
		var app = h.Game.gameLibWork;
		QuickMenu(h, 17);
		Assert.True(h.RunUntil(() => h.Phase == 41 && h.Find("Starting Plains") != null, 60), h.Report());
		BackToField(h);

		Assert.Equal((240, 480), ((int)app.gchr_x[app.plyIdx], (int)app.gchr_y[app.plyIdx]));   // by the progress NPC
		QuickMenu(h, 17);
		Assert.True(h.RunUntil(() => h.Phase == 41 && h.Find("Warp") != null, 60), h.Report());
		Walk(h, KeyCode.Return);                   // after taps, the first key only turns key input on
		Walk(h, KeyCode.Return);                   // the key cursor starts on Warp
		Assert.True(h.RunUntil(() => h.Find("Travel to Starting Plains?") != null, 30), h.Report());
		Walk(h, KeyCode.RightArrow);               // from No to Yes
		Walk(h, KeyCode.Return);
		Assert.True(h.RunUntil(() => h.Phase == 13 && app.efe_draw_flg == 0, 300), h.Report());
		Assert.Equal((180, 180), ((int)app.gchr_x[app.plyIdx], (int)app.gchr_y[app.plyIdx]));   // the place's tile (3, 3)
		Assert.Empty(PlayerLoopStandIn.Errors);
	}
}

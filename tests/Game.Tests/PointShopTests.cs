// The point shop, opened by the clerk NPC's event: buying points ends unpaid, the Item Shop by taps, and a gacha draw spends points.
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class PointShopTests
{
	static int Points(Host h) => (int)typeof(gameSystem).GetMethod("kakin_dat_get", BindingFlags.NonPublic | BindingFlags.Instance)
		.Invoke(h.Game, new object[] { h.Game.gameLibWork });

	static void TapSlot(Host h, int n, int after = 20) =>
		h.Tap(gameSystem.sys_button_key[n, 0] + gameSystem.sys_button_key[n, 2] / 2f,
			gameSystem.sys_button_key[n, 1] + gameSystem.sys_button_key[n, 3] / 2f, after);

	/// <summary>Talks to the clerk left of the start; on the first visit the shop takes a save file; ends on the shop's top.</summary>
	internal static Host ToShopTop(Host h = null)
	{
		h = h ?? Boot.ToField();
		h.Run(60);
		h.KeyAt(h.FrameNo, KeyCode.LeftArrow, 4); h.Run(20);
		h.KeyAt(h.FrameNo, KeyCode.Return, 2);
		Assert.True(h.RunUntil(() => h.Find("Welcome!") != null, 120), h.Report());
		h.Run(30);
		h.KeyAt(h.FrameNo, KeyCode.Return, 2); h.Run(40);
		Boot.Tap(h, "OK", 30);
		Assert.True(h.RunUntil(() => gameSystem.sys_button_key[18, 0] != -1, 60), h.Report());
		TapSlot(h, 18);
		Boot.Tap(h, "Yes", 20);
		TapSlot(h, 14, 30);
		Assert.True(h.RunUntil(() => h.Find("Buy ALP") != null && h.Find("Summon") != null, 60), h.Report());
		return h;
	}

	[Fact]
	public void BuyingPointsEndsUnpaidAndLeavesTheBalance()
	{
		Host h = ToShopTop();
		int points = Points(h), buys = Binding.priritec_buy_count;
		Boot.Tap(h, "Buy ALP");
		Boot.Tap(h, "Buy ALP");
		Assert.True(h.RunUntil(() => h.Find("You can buy ALP.") != null, 60), h.Report());
		Boot.Tap(h, "Press A to confirm.", 2);
		Assert.True(h.RunUntil(() => Binding.priritec_buy_count == buys + 1, 200), h.Report());
		Assert.True(h.RunUntil(() => h.Find("Buy ALP") != null && h.Find("Summon") != null, 120), h.Report());
		Assert.Equal("priritec_point_buy unpaid", Binding.requests.Last());
		Assert.Equal(points, Points(h));
		h.KeyAt(h.FrameNo, KeyCode.Escape, 2);
		h.Run(40);
		Assert.Equal(13, h.Phase);
		Assert.Null(h.Find("Buy ALP"));
		Assert.Empty(PlayerLoopStandIn.Errors);
	}

	[Fact]
	public void APaidPurchaseAddsWhatTheStoreReports()
	{
		Host h = ToShopTop();
		int points = Points(h);
		// Only a test makes the store stand-in answer paid.
		Binding.paid = true;
		Binding.paid_points = 500;
		try
		{
			Boot.Tap(h, "Buy ALP");
			Boot.Tap(h, "Buy ALP");
			Assert.True(h.RunUntil(() => h.Find("You can buy ALP.") != null, 60), h.Report());
			Boot.Tap(h, "Press A to confirm.", 2);
			Assert.True(h.RunUntil(() => Points(h) == points + 500, 300), h.Report());
		}
		finally { Binding.paid = false; Binding.paid_points = 0; }
	}

	/// <summary>By taps only: Item Shop, the Old Key's row and ＊, the Buy button below the list, Yes, then a tap closes
	/// the done message.</summary>
	[Fact]
	public void TheItemShopGivesAnOldKeyByTaps()
	{
		Host h = ToShopTop();
		var g = h.Game.gameLibWork;
		int points = Points(h);
		Boot.Tap(h, "Item Shop", 30);
		Boot.Tap(h, "Old Key", 20);
		StoryTests.Star(h);
		Boot.Tap(h, "Buy", 20);
		Boot.Tap(h, "Yes", 20);
		Assert.True(h.RunUntil(() => h.Find("Made the exchange!") != null, 60), h.Report());
		Assert.Equal(1, g.scr_flg[600 + 243 - 220]);   // item 243
		Assert.Equal(points - 10, Points(h));
		h.Tap(480, 320, 20);
		Assert.True(h.Find("Made the exchange!") == null && g.shop_sel_flg == 0, h.Report());
		Assert.Empty(PlayerLoopStandIn.Errors);
	}

	[Fact]
	public void ASingleGachaDrawSpendsPointsAndGivesAWeapon()
	{
		Host h = ToShopTop();
		var g = h.Game.gameLibWork;
		int points = Points(h), held = g.scr_hensu[1860];
		Boot.Tap(h, "Summon");
		Boot.Tap(h, "Summon", 20);
		TapSlot(h, 14);                        // a single draw, 100 points
		Boot.Tap(h, "Yes", 10);
		Assert.True(h.RunUntil(() => h.Find("Skip") != null, 120), h.Report());
		Boot.Tap(h, "Skip");
		Assert.True(h.RunUntil(() => h.Strings.Any(s => s.Contains("received!")), 300), h.Report());
		Assert.Equal(points - 100, Points(h));
		Assert.Equal(-1, held);
		Assert.NotEqual(-1, g.scr_hensu[1860]);
		Assert.Empty(PlayerLoopStandIn.Errors);
	}

	/// <summary>From the shop's top: a single summon, Yes, then Skip.</summary>
	internal static void SkipASingleDraw(Host h)
	{
		Boot.Tap(h, "Summon");
		Boot.Tap(h, "Summon", 20);
		TapSlot(h, 14);                        // a single draw
		Boot.Tap(h, "Yes", 10);
		Assert.True(h.RunUntil(() => h.Find("Skip") != null, 120), h.Report());
		Boot.Tap(h, "Skip");
	}

	/// <summary>A single summon skipped while its chain's first step (wait 0) is on screen: the Skip removes the chain's
	/// effects, so none gives back a slot after it cleared req_efe_idx, and the trophy screen opened just after still closes.</summary>
	[Fact]
	public void ASkippedSummonLeavesNoEffectToHoldTheTrophyScreen()
	{
		Host h = ToShopTop();
		var g = h.Game.gameLibWork;
		SkipASingleDraw(h);
		for (int i = 0; i < 5 && h.Find("Summon again?") == null; i++) h.Tap(480, 320, 30);
		Boot.Tap(h, "No", 30);
		for (int i = 0; i < 4 && h.Find("Buy ALP") != null; i++) { h.KeyAt(h.FrameNo, KeyCode.Escape); h.Run(30); }
		h.KeyAt(h.FrameNo, KeyCode.Menu); h.Run(40);
		TapSlot(h, gameSystem.KEY_DIR_22, 40);  // the trophy button
		Assert.True(h.RunUntil(() => h.Find("Rewards can be earned for meeting conditions.") != null, 60), h.Report());
		h.Run(300);                            // past the 5 s of the chain's first step
		Assert.Equal(0, h.Game.req_efe_idx);
		h.KeyAt(h.FrameNo, KeyCode.Escape);
		Assert.True(h.RunUntil(() => g.mnuFlg == 32, 60), h.Report());
		Assert.Empty(PlayerLoopStandIn.Errors);
	}

	[Fact]
	public void ElevenDrawsPlayTheResultAnimationAndGiveElevenWeapons()
	{
		Host h = ToShopTop();
		var g = h.Game.gameLibWork;
		int points = Points(h);
		Boot.Tap(h, "Summon");
		Boot.Tap(h, "Summon", 20);
		TapSlot(h, 15);                        // eleven draws, 1000 points
		Boot.Tap(h, "Yes", 10);
		Assert.Equal(points - 1000, Points(h));
		// The opening effect ends by itself; then the results are laid out for choosing.
		var field = typeof(gameSystem).GetField("GatyaObject", BindingFlags.NonPublic | BindingFlags.Instance);
		gameSystem.Gatya.Object Anim() => (gameSystem.Gatya.Object)field.GetValue(h.Game);
		Assert.True(h.RunUntil(() => Anim() != null && Anim().endAnimation, 900), h.Report());
		Assert.Equal(11, Anim().GetList().Count);
		Assert.Equal(11, Enumerable.Range(1860, 11).Count(i => g.scr_hensu[i] != -1));
		Assert.Empty(PlayerLoopStandIn.Errors);
	}
}

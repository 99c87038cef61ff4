// The start map's story NPCs (src/Resources/mstr_000, emstr_000; map in /work/wt/requests/LAYOUT.md): each opens a
// job a new game could not reach before.
using System.Linq;
using UnityEngine;
using Xunit;
using static Boot;

public class StoryTests
{
	/// <summary>From the start (3,3): Right, Down x5 to (4,8), then along row 8 to column x, then Down to face row 9.</summary>
	static void WalkToRow9(Host h, int x)
	{
		h.Run(30);
		Press(h, KeyCode.RightArrow);
		for (int i = 0; i < 5; i++) Press(h, KeyCode.DownArrow);
		for (int i = 4; i < x; i++) Press(h, KeyCode.RightArrow);
		for (int i = x; i < 4; i++) Press(h, KeyCode.LeftArrow);
		Press(h, KeyCode.DownArrow);
	}

	/// <summary>From (4,8) through the gap at (3,9) to (4,10), then along row 10 to column x, facing row 11.</summary>
	static void WalkToRow11(Host h, int x)
	{
		Press(h, KeyCode.LeftArrow);
		Press(h, KeyCode.DownArrow);
		Press(h, KeyCode.DownArrow);
		for (int i = 3; i < x; i++) Press(h, KeyCode.RightArrow);
		Press(h, KeyCode.DownArrow);
	}

	/// <summary>Talks to the NPC faced, waits for its line and closes it.</summary>
	static void Talk(Host h, string line)
	{
		Press(h, KeyCode.Return);
		Assert.True(h.RunUntil(() => h.Find(line) != null, 120), h.Report());
		for (int i = 0; i < 5 && h.Find(line) != null; i++) Press(h, KeyCode.Return, 40);
		Assert.Null(h.Find(line));
	}

	/// <summary>The quest giver (5,11), then the completer (6,11); ends on (6,10).</summary>
	static void TakeAndClearQuest14(Host h)
	{
		WalkToRow9(h, 4);
		WalkToRow11(h, 5);
		Talk(h, "Please take this quest.");
		Press(h, KeyCode.RightArrow);
		Press(h, KeyCode.DownArrow);
		Talk(h, "Quest complete!");
	}

	static void OpenMenu(Host h)
	{
		h.Run(60);
		h.KeyAt(h.FrameNo, KeyCode.Menu);
		h.Run(40);
		Assert.Equal(32, h.Game.gameLibWork.mnuFlg);
	}

	static void Entry(Host h, int i) => h.Tap(138 + (i % 5) * 172, 146 + (i / 5) * 140, 40);

	/// <summary>Back to the main menu: a tap closes a first-visit explanation, Escape the screen.</summary>
	static void Back(Host h)
	{
		for (int i = 0; i < 4 && h.Game.gameLibWork.mnuFlg != 32; i++) { h.Tap(480, 600, 20); h.KeyAt(h.FrameNo, KeyCode.Escape); h.Run(40); }
		Assert.Equal(32, h.Game.gameLibWork.mnuFlg);
	}

	[Fact]
	public void OnANewGameTheStoryEntriesStayLocked()
	{
		Host h = Boot.ToField();
		OpenMenu(h);
		foreach (int e in new[] { 6, 8, 9 })
		{
			Entry(h, e);
			Assert.Equal(32, h.Game.gameLibWork.mnuFlg);
		}
		Assert.Null(h.Find("Companion List"));
	}

	[Fact]
	public void TheProgressNpcOpensTheLockedMenuEntries()
	{
		Host h = Boot.ToField();
		var g = h.Game.gameLibWork;
		WalkToRow9(h, 4);
		Assert.Equal((240, 480), (g.gchr_x[g.plyIdx], g.gchr_y[g.plyIdx]));
		Talk(h, "The way is open.");
		Assert.Equal(112, g.scr_hensu[1]);
		Assert.Equal(1, g.scr_flg[138]);
		OpenMenu(h);
		Entry(h, 6);                           // companions
		Assert.True(h.RunUntil(() => h.Find("Companion List") != null, 60), h.Report());
		Back(h);
		Entry(h, 8);                           // strategy room
		Assert.NotEqual(32, g.mnuFlg);
		Back(h);
		Entry(h, 9);                           // shop
		Assert.True(h.RunUntil(() => h.Find("Here you can obtain items and ALP.") != null, 60), h.Report());
		Assert.Empty(PlayerLoopStandIn.Errors);
	}

	[Fact]
	public void TheReviewNpcOpensTheStorePageAndTheFieldGoesOn()
	{
		Host h = Boot.ToField();
		var g = h.Game.gameLibWork;
		WalkToRow9(h, 7);
		Press(h, KeyCode.Return);
		Assert.True(h.RunUntil(() => h.Find("Please write a review.") != null, 120), h.Report());
		Press(h, KeyCode.Return, 40);
		Assert.True(h.RunUntil(() => Application.OpenedUrls.Any(u => u.StartsWith("market://details?id=")), 120), h.Report());
		Assert.Equal(1, g.scr_flg[185]);
		Assert.True(h.RunUntil(() => g.scr_hensu[438] == 0 && g.scr_hensu[254] == 0, 120), h.Report());
		Assert.Equal(13, h.Phase);
		Assert.Empty(PlayerLoopStandIn.Errors);
	}

	[Fact]
	public void TheQuestGiverAndCompleterShowInTheQuestScreen()
	{
		Host h = Boot.ToField();
		var g = h.Game.gameLibWork;
		TakeAndClearQuest14(h);
		Assert.Equal(2, g.scr_flg[414]);
		OpenMenu(h);
		Entry(h, 1);
		Assert.True(h.RunUntil(() => h.Find("Quest 14") != null, 60), h.Report());
		Assert.Null(h.Find("No quests accepted yet."));
		Assert.Empty(PlayerLoopStandIn.Errors);
	}

	[Fact]
	public void TheCompanionJoinsThePartyAndTheCompanionList()
	{
		Host h = Boot.ToField();
		var g = h.Game.gameLibWork;
		WalkToRow9(h, 4);
		Talk(h, "The way is open.");
		WalkToRow11(h, 4);
		Talk(h, "A companion joins you.");
		Assert.Equal(new short[] { 0, 1, -1 }, new[] { g.scr_hensu[430], g.scr_hensu[431], g.scr_hensu[432] });
		OpenMenu(h);
		Entry(h, 6);
		Assert.True(h.RunUntil(() => h.Find("Companion List") != null, 60), h.Report());
		h.Tap(480, 600, 30);                   // the first visit's explanation
		// Slot 1's list: companion 0 is named, the ones not met yet are "???".
		for (int i = 0; i < 3 && h.Find("【Companions】") == null; i++) Press(h, KeyCode.Return, 30);
		Assert.True(h.RunUntil(() => h.Find("Kero Suke") != null, 60), h.Report());
		Assert.Empty(PlayerLoopStandIn.Errors);
	}

	static int Gold(gameSystem.GameLib g) => (g.scr_hensu[469] & 0xffff) + g.scr_hensu[470] * 65536;

	static readonly string[] ShopAnswers = { "－　Buy　－", "－　Sell Weapon　－", "－　Sell Other　－" };

	/// <summary>Talks to the shopkeeper below the start and picks answer `answer` of the shop choice: by keys, or by taps
	/// on the field's A button and on the answer (the first tap may only light it).</summary>
	static void ShopChoice(Host h, int answer, bool tap = false)
	{
		if (tap) TapSlot(h, gameSystem.KEY_DIR_SELECT); else Press(h, KeyCode.Return);
		Assert.True(h.RunUntil(() => h.Find("Welcome to my shop!") != null && h.Find("Sell Other") != null, 120), h.Report());
		if (tap) { for (int i = 0; i < 2 && h.Find(ShopAnswers[answer]) != null; i++) Tap(h, ShopAnswers[answer], 30); return; }
		for (int i = 0; i < answer; i++) Press(h, KeyCode.DownArrow);
		Press(h, KeyCode.Return, 30);
	}

	/// <summary>Taps the ＊ that adds one to the chosen row of a shop list, at the centre of its 64x64 image (drawn 14 right
	/// of and 17 below the corner of its touch area, slot KEY_DIR_9): that area reaches into the row below, which the list
	/// reads first.</summary>
	internal static void Star(Host h) =>
		h.Tap(gameSystem.sys_button_key[gameSystem.KEY_DIR_9, 0] + 46, gameSystem.sys_button_key[gameSystem.KEY_DIR_9, 1] + 49, 20);

	[Fact]
	public void TheShopkeeperBuysBackConsumablesCountedOnTheQuantityRoll()
	{
		Host h = Boot.ToField();
		var g = h.Game.gameLibWork;
		h.Run(30);
		Press(h, KeyCode.DownArrow);
		Press(h, KeyCode.DownArrow);
		int gold = Gold(g);
		ShopChoice(h, 0);                      // Buy
		Assert.True(h.RunUntil(() => h.Find("Moonlight Sprig") != null, 60), h.Report());
		Press(h, KeyCode.Return);              // the roll opens at 1
		Assert.True(h.RunUntil(() => h.Find("How many Buy?") != null, 60), h.Report());
		Tap(h, "Cancel", 20);                  // the first tap lights Cancel, the second backs out as Escape does
		Tap(h, "Cancel", 20);
		Assert.True(h.Find("How many Buy?") == null && g.shop_buy_num_list[g.menu_csr] == 0 && Gold(g) == gold, h.Report());
		for (int i = 0; i < 3 && h.Find("How many Buy?") == null; i++) Press(h, KeyCode.Return);   // after taps the first key turns key input on
		Press(h, KeyCode.DownArrow);           // 2
		Press(h, KeyCode.Return);
		Assert.True(h.RunUntil(() => h.Find("Buy this?") != null, 60), h.Report());
		Answer(h, "Yes", false);
		Assert.True(h.RunUntil(() => h.Find("Made the purchase!") != null, 60), h.Report());
		Assert.Equal(2, g.scr_flg[744]);
		Assert.Equal(gold - 200, Gold(g));
		Press(h, KeyCode.Return);
		Press(h, KeyCode.Escape, 60);
		Assert.Equal(0, g.scr_hensu[437]);

		ShopChoice(h, 2);                      // Sell Other
		Assert.Equal(2, g.scr_hensu[448]);
		Assert.True(h.RunUntil(() => h.Find("Moonlight Sprig") != null, 60), h.Report());
		Press(h, KeyCode.Return);
		Assert.True(h.RunUntil(() => h.Find("How many Sell?") != null, 60), h.Report());
		Press(h, KeyCode.DownArrow);           // 2 of 2
		Press(h, KeyCode.Return);
		Assert.True(h.RunUntil(() => h.Find("Sell this?") != null, 60), h.Report());
		Answer(h, "Yes", false);
		Assert.True(h.RunUntil(() => h.Find("Made the sale!") != null, 60), h.Report());
		Assert.Equal(0, g.scr_flg[744]);
		Assert.Equal(gold - 200 + 100, Gold(g));   // sold at half the price
		Press(h, KeyCode.Return);
		Press(h, KeyCode.Escape, 60);
		Assert.Equal(0, g.scr_hensu[448]);
		Assert.Equal(13, h.Phase);
		Assert.Empty(PlayerLoopStandIn.Errors);
	}

	/// <summary>The answer of the open question drawn in the cursor's yellow.</summary>
	static string Lit(Host h) => FrameCapture.Strings.Single(s => (s.Text == "Yes" || s.Text == "No") && s.Color.b == 0f).Text;

	/// <summary>Answers the open question by its label: a tap on it, or Right until it is lit and Return.</summary>
	internal static void Answer(Host h, string label, bool tap)
	{
		if (tap) { Tap(h, label, 20); return; }
		for (int i = 0; i < 2 && Lit(h) != label; i++) Press(h, KeyCode.RightArrow);
		Assert.Equal(label, Lit(h));
		Press(h, KeyCode.Return);
	}

	/// <summary>Buys a sprig and the spear, sells the spear through Sell Weapon and the sprig through Sell Other: each
	/// question backs out on No and deals on Yes, and each done message closes. By keys, or with the shop's choice
	/// tapped and only taps after it.</summary>
	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void TheShopDealsOnYesAndBacksOutOnNo(bool tap)
	{
		Host h = Boot.ToField();
		var g = h.Game.gameLibWork;
		h.Run(30);
		Press(h, KeyCode.DownArrow);
		Press(h, KeyCode.DownArrow);
		int gold = Gold(g);
		// Puts `item` in the basket (keys: `pick`; taps: its row, then its ＊ except on Sell Weapon, where the row's tap
		// marks it), asks `question` (keys: Return, or on Sell Weapon Down to its Sell button; taps: the button below
		// the list), answers No then Yes, and closes `done` (Return; a tap).
		void Deal(int answer, string item, KeyCode[] pick, string question, string done, System.Func<bool> dealt)
		{
			ShopChoice(h, answer, tap);
			Assert.True(h.RunUntil(() => h.Find(item) != null, 60), h.Report());
			if (tap) { Tap(h, item, 20); if (answer != 1) Star(h); }
			else foreach (var k in pick) Press(h, k);
			foreach (var label in new[] { "No", "Yes" })
			{
				for (int i = 0; i < 4 && h.Find(question) == null; i++)
					if (tap) Tap(h, answer == 0 ? "Buy" : "Sell", 20);
					else Press(h, answer == 1 && g.selOdr == 0 ? KeyCode.DownArrow : KeyCode.Return);
				Answer(h, label, tap);
				Assert.Null(h.Find(question));
				Assert.Equal(label == "Yes", dealt());
			}
			Assert.True(h.RunUntil(() => h.Find(done) != null, 60), h.Report());
			if (tap) h.Tap(480, 320, 20); else Press(h, KeyCode.Return);
			Assert.True(h.Find(done) == null && g.shop_sel_flg == 0, h.Report());
			// leaves the list (cptDrw bit 4096 while it is open): the soft key's Back (slot KEY_DIR_SOFT1) or Escape
			for (int i = 0; i < 5 && (g.cptDrw & 4096) != 0; i++)
				if (tap) TapSlot(h, gameSystem.KEY_DIR_SOFT1, 40); else Press(h, KeyCode.Escape, 40);
		}
		Deal(0, "Moonlight Sprig", new KeyCode[0], "Buy this?", "Made the purchase!", () => g.scr_flg[744] == 1 && Gold(g) == gold - 100);
		Deal(0, "Mythril Spear", new[] { KeyCode.DownArrow }, "Buy this?", "Made the purchase!", () => g.scr_hensu[1860] != -1 && Gold(g) == gold - 200);
		Deal(1, "Mythril Spear", new[] { KeyCode.Return }, "Sell the above?", "Made the sale!", () => g.scr_hensu[1860] == -1 && Gold(g) == gold - 150);
		Deal(2, "Moonlight Sprig", new KeyCode[0], "Sell this?", "Made the sale!", () => g.scr_flg[744] == 0 && Gold(g) == gold - 100);
		Assert.Equal(13, h.Phase);
		Assert.Equal(0, g.scr_hensu[437]);
		Assert.Empty(PlayerLoopStandIn.Errors);
	}

	static void TapSlot(Host h, int n, int after = 20) =>
		h.Tap(gameSystem.sys_button_key[n, 0] + gameSystem.sys_button_key[n, 2] / 2f,
			gameSystem.sys_button_key[n, 1] + gameSystem.sys_button_key[n, 3] / 2f, after);

	static int Tickets(Host h) => h.Game.gameLibWork.ticket_hensu[gameSystem.KEY_DIR_3];

	static int Points(Host h) => (int)typeof(gameSystem).GetMethod("kakin_dat_get", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
		.Invoke(h.Game, new object[] { h.Game.gameLibWork });

	[Fact]
	public void AClearedQuestsTrophyGivesATicketThatPaysForASummon()
	{
		Host h = Boot.ToField();
		var g = h.Game.gameLibWork;
		TakeAndClearQuest14(h);
		OpenMenu(h);
		TapSlot(h, gameSystem.KEY_DIR_22, 40);  // the trophy button
		Assert.True(h.RunUntil(() => h.Find("Rewards can be earned for meeting conditions.") != null, 60), h.Report());
		// Goal 0 (one cleared quest) pays item 245; the first key after the screen opens is taken by its opening.
		for (int i = 0; i < 3 && g.farm_efe_set == 0 && Tickets(h) == 0; i++) Press(h, KeyCode.Return, 40);
		Assert.True(h.RunUntil(() => Tickets(h) == 1, 600), h.Report());
		Assert.True(h.RunUntil(() => h.Find("Ticket received as a reward!") != null, 30), h.Report());
		Assert.Equal(1, g.scr_hensu[4710]);
		for (int i = 0; i < 3 && g.dialogFlg != 0; i++) Press(h, KeyCode.Return, 30);   // the reward's dialog
		Assert.NotNull(h.Find("●Next Reward: Ticket"));
		for (int i = 0; i < 3 && g.mnuFlg != 0; i++) { h.KeyAt(h.FrameNo, KeyCode.Escape); h.RunUntil(() => g.mnuFlg == 0 || g.mnuFlg == 32, 60); h.Run(20); }
		Assert.Equal(0, g.mnuFlg);

		// From (6,10) back to the start (3,3): Left x3, Up x2, Left, Up x5, Right; the shop is left of it.
		foreach (var k in new[] { KeyCode.LeftArrow, KeyCode.LeftArrow, KeyCode.LeftArrow, KeyCode.UpArrow, KeyCode.UpArrow, KeyCode.LeftArrow,
			KeyCode.UpArrow, KeyCode.UpArrow, KeyCode.UpArrow, KeyCode.UpArrow, KeyCode.UpArrow, KeyCode.RightArrow }) Press(h, k);
		Assert.Equal((180, 180), (g.gchr_x[g.plyIdx], g.gchr_y[g.plyIdx]));
		PointShopTests.ToShopTop(h);
		int points = Points(h), held = g.scr_hensu[1860];
		PointShopTests.SkipASingleDraw(h);
		Assert.True(h.RunUntil(() => h.Strings.Any(s => s.Contains("received!")), 300), h.Report());
		Assert.Equal(0, Tickets(h));           // the ticket paid, not the points
		Assert.Equal(points, Points(h));
		Assert.Equal(-1, held);
		Assert.NotEqual(-1, g.scr_hensu[1860]);
		Assert.Empty(PlayerLoopStandIn.Errors);
	}

	[Fact]
	public void UsingABoughtSprigFromTheFieldMenuOnAMemberAtFullHpKeepsIt()
	{
		Host h = Boot.ToField();
		var g = h.Game.gameLibWork;
		h.Run(30);
		Press(h, KeyCode.DownArrow);
		Press(h, KeyCode.DownArrow);
		ShopChoice(h, 0);
		Assert.True(h.RunUntil(() => h.Find("Moonlight Sprig") != null, 60), h.Report());
		foreach (var k in new[] { KeyCode.Return, KeyCode.Return }) Press(h, k, 30);
		Answer(h, "Yes", false);
		h.Run(10);
		Assert.Equal(1, g.scr_flg[744]);
		Press(h, KeyCode.Return);
		Press(h, KeyCode.Escape, 60);
		OpenMenu(h);
		Entry(h, 0);                           // items: the consumables tab lists the sprig
		Assert.True(h.RunUntil(() => h.Find("Moonlight Sprig") != null, 60), h.Report());
		for (int i = 0; i < 3 && h.Find("Use on whom?") == null; i++) Press(h, KeyCode.Return, 30);
		Assert.True(h.RunUntil(() => h.Find("Use on whom?") != null, 60), h.Report());
		Assert.Equal(1, g.item_use_mode);
		Boot.Tap(h, "Member 1", 30);
		// A new game's party is at full HP: the heal does not land and the sprig is kept.
		Assert.True(h.RunUntil(() => h.Find("Already at max!") != null, 60), h.Report());
		Assert.Equal(1, g.scr_flg[744]);
		Assert.Empty(PlayerLoopStandIn.Errors);
	}
}

// The message games: the monster lures of the lure field (map 2; modes 11, 12), the arena (mode 5) and the gacha event (mode 10).
using UnityEngine;
using Xunit;
using static Boot;

public class LureArenaTests
{
	static int Gold(gameSystem.GameLib g) => (g.scr_hensu[469] & 0xffff) + g.scr_hensu[470] * 65536;
	static int Coins(gameSystem.GameLib g) => (g.scr_hensu[416] & 0xffff) + g.scr_hensu[417] * 65536;

	/// <summary>Talks to the NPC faced and waits for its line, then taps the line on to its message game.</summary>
	static void Talk(Host h, string line)
	{
		// Right after a message closes the first Return can go unseen; it is pressed again then.
		for (int i = 0; i < 3 && h.Find(line) == null; i++) { Press(h, KeyCode.Return); h.RunUntil(() => h.Find(line) != null, 60); }
		Assert.True(h.Find(line) != null, h.Report());
		h.Run(20);
		h.Tap(480, 560, 20);
	}

	/// <summary>From the start (3,3): Right, Down x5 to (4,8), along row 8 to column x, facing down (the NPCs of row 9).</summary>
	static void ToRow9Npc(Host h, int x)
	{
		h.Run(30);
		Press(h, KeyCode.RightArrow);
		for (int i = 0; i < 5; i++) Press(h, KeyCode.DownArrow);
		for (int i = 4; i < x; i++) Press(h, KeyCode.RightArrow);
		Press(h, KeyCode.DownArrow);
	}

	/// <summary>Attacks the single monster of a battle until it is won: the results are up, or the next battle of a chain loads.</summary>
	static void WinRound(Host h)
	{
		var g = h.Game.gameLibWork;
		Assert.True(h.RunUntil(() => h.Phase == 34 && g.btl_pha == 2, 600), "no battle: " + h.Report());
		h.Tap(882, 530);                       // Attack
		Assert.True(h.RunUntil(() => g.btl_pha == 7, 60), h.Report());
		h.Tap(546, 602);                       // the single monster
		Assert.True(h.RunUntil(() => g.btl_pha == 19 || h.Phase != 34, 600), "no result: " + h.Report());
	}

	/// <summary>Wins the battle, taps through the results; ends back in the field.</summary>
	static void WinBattle(Host h)
	{
		var g = h.Game.gameLibWork;
		WinRound(h);
		Assert.Equal(19, g.btl_pha);
		for (int i = 0; i < 40 && h.Phase == 34; i++) h.Tap(480, 320, 20);
		Assert.True(h.RunUntil(() => h.Phase == 13, 300), h.Report());
	}

	/// <summary>Wins a cup's battles before its last: each win loads the next battle, with no results between.</summary>
	static void WinToLastRound(Host h)
	{
		var g = h.Game.gameLibWork;
		for (int round = 0; round < 2; round++)
		{
			WinRound(h);
			Assert.NotEqual(19, g.btl_pha);
			Assert.Equal(2 - round, g.mayose_btl_num);
			Assert.True(h.RunUntil(() => h.Phase == 34, 600), h.Report());
			Assert.Equal(round + 1, g.mayose_btl_chk);
			Assert.Null(h.Find("You won!"));
		}
	}

	/// <summary>Guards until the party falls, then taps on to the game-over screen.</summary>
	static void LoseBattle(Host h)
	{
		var g = h.Game.gameLibWork;
		Assert.True(h.RunUntil(() => h.Phase == 34 && g.btl_pha == 2, 600), "no battle: " + h.Report());
		while (h.Phase == 34 && !g.zenmetu_flg)
			if (h.RunUntil(() => g.btl_pha == 2 || g.zenmetu_flg, 600) && !g.zenmetu_flg) h.Tap(718, 606);   // Guard
		Assert.True(h.RunUntil(() => g.btl_pha == 5, 600), h.Report());
		h.Tap(480, 320);
		Assert.True(h.RunUntil(() => h.Find("Quit Battle") != null, 120), "no game over: " + h.Report());
	}

	/// <summary>On the game-over screen: the option (first tap moves the cursor onto it, the second picks it), then "Yes".</summary>
	static void GameOverChoice(Host h, string option)
	{
		Boot.Tap(h, option);
		Boot.Tap(h, option);
		Assert.True(h.RunUntil(() => h.Find("Is this okay?") != null, 60), h.Report());
		Boot.Tap(h, "Yes");
		Boot.Tap(h, "Yes");
	}

	/// <summary>To the arena NPC (6,9), cup "Bronze", difficulty "Easy", then the confirm line tapped twice (the
	/// first tap moves the cursor onto it, the second confirms). Returns the coins the cup screen promises.</summary>
	static int EnterBronzeEasy(Host h)
	{
		ToRow9Npc(h, 6);
		Talk(h, "Welcome to the arena.");
		Assert.True(h.RunUntil(() => h.Find("Which are you up for today?") != null, 60), h.Report());
		Boot.Tap(h, "Bronze Cup", 20);
		Boot.Tap(h, "Easy", 20);
		Assert.True(h.RunUntil(() => h.Find("Challenge this difficulty?") != null, 60), h.Report());
		int coins = int.Parse(h.Strings[h.Strings.IndexOf("Coins: ") + 1]);
		Boot.Tap(h, "Press A to confirm.", 20);
		Boot.Tap(h, "Press A to confirm.", 20);
		return coins;
	}

	/// <summary>After an entry: the script's fight line replaces the arena screen; a tap starts the cup's battle.</summary>
	static void StartCupBattle(Host h)
	{
		Assert.True(h.RunUntil(() => h.Find("Round 1. Fight!") != null, 60), h.Report());
		Assert.Null(h.Find("Select a difficulty."));
		h.Run(20);
		h.Tap(480, 560, 40);
	}

	/// <summary>From the start (3,3): Up x2 to (3,1), facing the guide at (2,1), who takes the player to the lure
	/// field (map 2), on its tile (3,3). The guide back stands on the same tile there.</summary>
	static void ToLureField(Host h, int map = 2)
	{
		var g = h.Game.gameLibWork;
		h.Run(30);
		Press(h, KeyCode.UpArrow);
		Press(h, KeyCode.UpArrow);
		Press(h, KeyCode.LeftArrow);
		Press(h, KeyCode.Return);
		Assert.True(h.RunUntil(() => g.scr_hensu[460] == map && h.Phase == 13 && g.gchr_x[g.plyIdx] == 180 && g.gchr_y[g.plyIdx] == 180, 300), h.Report());
	}

	/// <summary>Faces a lure NPC, talks and presses on to its screen.</summary>
	static void OpenLure(Host h)
	{
		Press(h, KeyCode.Return);
		Assert.True(h.RunUntil(() => h.Find("Set the monster lure?") != null, 60), h.Report());
		Press(h, KeyCode.Return, 40);
		Assert.True(h.RunUntil(() => h.Find("Current: ") != null, 60), h.Report());
	}

	/// <summary>Closes "Good hunting." with OK.</summary>
	static void CloseLure(Host h)
	{
		Assert.True(h.RunUntil(() => h.Find("Good hunting.") != null, 60), h.Report());
		Assert.Null(h.Find("Current: "));
		for (int i = 0; i < 5 && h.Find("Good hunting.") != null; i++) Press(h, KeyCode.Return, 40);
		Assert.Null(h.Find("Good hunting."));
	}

	[Fact]
	public void TheGuidesLeadToTheLureFieldAndBack()
	{
		Host h = Boot.ToField();
		ToLureField(h);
		ToLureField(h, 0);
		Assert.Empty(PlayerLoopStandIn.Errors);
	}

	[Fact]
	public void TheLureRaisesTheEncounterRateAndItsBattleReturnsToTheField()
	{
		Host h = Boot.ToField();
		var g = h.Game.gameLibWork;
		ToLureField(h);
		// Along row 3 to (10,3), in the encounter area (x 10..19, lure slot 2), facing the lure NPC at (11,3).
		for (int i = 3; i < 11; i++) Press(h, KeyCode.RightArrow);
		OpenLure(h);
		Assert.NotNull(h.Find("Current: Normal"));
		// At the gauge's start (50) only Half, Normal and Double are open; the cursor starts on Normal.
		Press(h, KeyCode.RightArrow);
		Press(h, KeyCode.Return);
		CloseLure(h);
		Assert.Equal(3, g.scr_hensu[1398]);    // "Double"
		for (int steps = 0; steps < 100 && h.Phase == 13; steps++) Press(h, steps % 2 == 0 ? KeyCode.UpArrow : KeyCode.DownArrow);
		WinBattle(h);
		Assert.Equal((2, 3), (g.scr_hensu[460], g.scr_hensu[1398]));
		Assert.Empty(PlayerLoopStandIn.Errors);
	}

	[Fact]
	public void TheFullLureOpensOnTheCurrentSettingAndItsNoneStopsEncounters()
	{
		Host h = Boot.ToField();
		var g = h.Game.gameLibWork;
		ToLureField(h);
		// Up, along row 2 to (13,2), facing the second lure NPC at (13,3).
		Press(h, KeyCode.UpArrow);
		for (int i = 3; i < 13; i++) Press(h, KeyCode.RightArrow);
		Press(h, KeyCode.DownArrow);
		Assert.Equal(50, g.scr_hensu[1438]);
		OpenLure(h);
		Assert.NotNull(h.Find("The lure gauge is full!"));
		Assert.Equal(100, g.scr_hensu[1438]);
		// All five open now; the cursor starts on the current setting, Normal: two steps left is None.
		Press(h, KeyCode.LeftArrow);
		Press(h, KeyCode.LeftArrow);
		Press(h, KeyCode.Return);
		CloseLure(h);
		Assert.Equal(0, g.scr_hensu[1398]);    // "None"
		// Twice the steps a first encounter takes at Normal, up and down in the encounter area: no battle.
		for (int steps = 0; steps < 60; steps++)
		{
			Press(h, steps % 2 == 0 ? KeyCode.UpArrow : KeyCode.DownArrow);
			Assert.Equal(13, h.Phase);
		}
		// Again: the screen opens on None, so OK at once keeps it.
		Press(h, KeyCode.DownArrow);
		OpenLure(h);
		Assert.NotNull(h.Find("Current: None"));
		Assert.Null(h.Find("The lure gauge is full!"));
		Press(h, KeyCode.Return);
		CloseLure(h);
		Assert.Equal(0, g.scr_hensu[1398]);
		Assert.Empty(PlayerLoopStandIn.Errors);
	}

	/// <summary>Taps the middle of lure button i (0 None .. 4 Triple, touch slot 14 + i).</summary>
	static void TapButton(Host h, int slot) =>
		h.Tap(gameSystem.sys_button_key[slot, 0] + gameSystem.sys_button_key[slot, 2] / 2f, gameSystem.sys_button_key[slot, 1] + gameSystem.sys_button_key[slot, 3] / 2f, 20);

	/// <summary>Taps the middle of map tile (tx, ty), wherever the view has scrolled.</summary>
	static void TapTile(Host h, int tx, int ty, int frames)
	{
		var g = h.Game.gameLibWork;
		h.Tap(tx * 60 + 30 - g.scr_x, ty * 60 + 30 - g.scr_y, frames);
	}

	[Fact]
	public void WithTapsOnlyTheLureTakesATappedTripleWhichTriplesTheRateAndBackLeavesIt()
	{
		// Options, page 3, Movement: Pad -> Free Pad -> Touch; then a new game.
		Host h = Boot.ToTitle();
		Assert.True(h.RunUntil(() => h.Find("Option") != null, 300), h.Report());
		Boot.Tap(h, "Option");
		Boot.Tap(h, "Option");
		Assert.True(h.RunUntil(() => h.Phase == 19, 60), h.Report());
		h.Tap(516, 500, 30);
		h.Tap(694, 190, 5);
		h.Tap(694, 190, 5);
		h.KeyAt(h.FrameNo, KeyCode.Escape);
		Assert.True(h.RunUntil(() => h.Phase == 7, 120), h.Report());
		Boot.ToField(h);
		var g = h.Game.gameLibWork;
		h.Run(30);
		TapTile(h, 2, 1, 200);                 // the guide: to the lure field
		Assert.True(h.RunUntil(() => g.scr_hensu[460] == 2 && h.Phase == 13, 300), h.Report());
		TapTile(h, 13, 3, 300);                // walks next to the second lure NPC and talks
		Assert.True(h.RunUntil(() => h.Find("Set the monster lure?") != null, 60), h.Report());
		h.Tap(480, 560, 40);
		Assert.True(h.RunUntil(() => h.Find("The lure gauge is full!") != null, 60), h.Report());
		TapButton(h, 18);                      // Triple: the cursor moves there and stays
		h.Tap(480, 560, 40);                   // the message window confirms
		Assert.True(h.RunUntil(() => h.Find("Good hunting.") != null, 60), h.Report());
		Assert.Equal(4, g.scr_hensu[1398]);
		h.Tap(480, 560, 40);
		// A step in the encounter area takes three times Normal's 8 off the steps to the next battle.
		int left = g.scr_hensu[1253];
		TapTile(h, 12, 2, 60);
		Assert.Equal(left - 24, g.scr_hensu[1253]);
		// Again: the screen opens on Triple; Half tapped, then the back button keeps Triple.
		TapTile(h, 13, 3, 300);
		Assert.True(h.RunUntil(() => h.Find("Set the monster lure?") != null, 60), h.Report());
		h.Tap(480, 560, 40);
		Assert.True(h.RunUntil(() => h.Find("Current: Triple") != null, 60), h.Report());
		Assert.Equal(4, g.selEqu);
		TapButton(h, 15);
		Assert.Equal(1, g.selEqu);
		TapButton(h, 8);
		Assert.True(h.RunUntil(() => h.Find("Good hunting.") != null, 60), h.Report());
		Assert.Equal(4, g.scr_hensu[1398]);
		Assert.Empty(PlayerLoopStandIn.Errors);
	}

	[Fact]
	public void AnArenaCupTakesItsFeeAndItsWinComesBackToTheScriptWithTheShownCoins()
	{
		Host h = Boot.ToField();
		var g = h.Game.gameLibWork;
		int gold = Gold(g), before = Coins(g);
		int coins = EnterBronzeEasy(h);
		Assert.Equal(10, coins);
		StartCupBattle(h);
		Assert.Equal(gold - 50, Gold(g));
		Assert.Equal(0, g.scr_hensu[269]);
		Assert.Equal(0, g.scr_hensu[270]);
		Assert.Equal(2, g.scr_flg[142]);
		WinToLastRound(h);                     // a cup is three battles
		WinBattle(h);
		// The script reads the result: a won Bronze Easy gives its coins, opens Bronze Normal (scr_flg[120]) and
		// ends the entry.
		Assert.True(h.RunUntil(() => h.Find("You won!") != null, 120), h.Report());
		Assert.Equal(before + coins, Coins(g));
		Assert.Equal(1, g.scr_flg[120]);
		Assert.Equal(0, g.scr_flg[142]);
		Assert.Empty(PlayerLoopStandIn.Errors);
	}

	[Fact]
	public void AnArenaBattleLostAndQuitComesBackToTheScriptAsALoss()
	{
		Host h = Boot.ToField();
		var g = h.Game.gameLibWork;
		EnterBronzeEasy(h);
		StartCupBattle(h);
		// A battle the script survives offers "Quit Battle" where a field battle offers the title.
		LoseBattle(h);
		GameOverChoice(h, "Quit Battle");
		Assert.True(h.RunUntil(() => h.Find("You lost.") != null, 300), h.Report());
		Assert.Equal(13, h.Phase);
		Assert.Equal(0, g.scr_flg[120]);
		Assert.Equal(0, g.scr_flg[142]);
		Assert.Empty(PlayerLoopStandIn.Errors);
	}

	[Fact]
	public void ACupLostInRoundTwoAndRetriedStartsOverAndIsWonInThreeRounds()
	{
		Host h = Boot.ToField();
		var g = h.Game.gameLibWork;
		EnterBronzeEasy(h);
		StartCupBattle(h);
		WinRound(h);
		LoseBattle(h);
		GameOverChoice(h, "Retry");
		// Round 1 again, with the party as before the cup (not as it fell in round 2).
		Assert.True(h.RunUntil(() => h.Phase == 34 && (g.btl_pha == 2 || g.zenmetu_flg), 600), h.Report());
		Assert.False(g.zenmetu_flg);
		Assert.Equal(3, g.mayose_btl_num);
		Assert.Equal(0, g.mayose_btl_chk);
		WinToLastRound(h);
		WinBattle(h);
		Assert.True(h.RunUntil(() => h.Find("You won!") != null, 120), h.Report());
		Assert.Equal(1, g.scr_flg[120]);
		Assert.Empty(PlayerLoopStandIn.Errors);
	}

	[Fact]
	public void WithTooLittleGoldTheArenaRefusesAndLeavingIsNoEntry()
	{
		Host h = Boot.ToField();
		var g = h.Game.gameLibWork;
		// Spends all 3000 gold at the shopkeeper below the start: 30 Moonlight Sprigs at 100 on the quantity roll.
		Press(h, KeyCode.DownArrow);
		Press(h, KeyCode.DownArrow);
		Press(h, KeyCode.Return);
		Assert.True(h.RunUntil(() => h.Find("Welcome to my shop!") != null && h.Find("Sell Other") != null, 120), h.Report());
		Press(h, KeyCode.Return, 30);          // "Buy"
		Assert.True(h.RunUntil(() => h.Find("Moonlight Sprig") != null, 60), h.Report());
		Press(h, KeyCode.Return);
		Assert.True(h.RunUntil(() => h.Find("How many Buy?") != null, 60), h.Report());
		for (int i = 1; i < Gold(g) / 100; i++) Press(h, KeyCode.DownArrow);
		Press(h, KeyCode.Return);
		Assert.True(h.RunUntil(() => h.Find("Buy this?") != null, 60), h.Report());
		StoryTests.Answer(h, "Yes", false);
		Assert.True(h.RunUntil(() => h.Find("Made the purchase!") != null, 60), h.Report());
		Press(h, KeyCode.Return);
		for (int i = 0; i < 3 && h.Find("Moonlight Sprig") != null; i++) Press(h, KeyCode.Escape, 40);
		Assert.Null(h.Find("Moonlight Sprig"));
		Assert.True(Gold(g) < 50, "gold left: " + Gold(g));
		// To the arena NPC: back up to the start, then the usual way.
		Press(h, KeyCode.UpArrow);
		Press(h, KeyCode.UpArrow);
		int gold = Gold(g);
		EnterBronzeEasy(h);
		Assert.True(h.RunUntil(() => h.Find("Not enough gold!") != null, 60), h.Report());
		Assert.Equal(gold, Gold(g));
		Assert.Equal(0, g.scr_flg[142]);
		h.Tap(480, 320, 20);                  // closes the notice: back to the difficulties
		Assert.Null(h.Find("Not enough gold!"));
		Assert.NotNull(h.Find("Select a difficulty."));
		Press(h, KeyCode.Escape);             // back to the cups, then leave
		Press(h, KeyCode.Escape);
		Assert.True(h.RunUntil(() => h.Find("Come again.") != null, 60), h.Report());
		Assert.Equal(99, g.scr_hensu[269]);
		Assert.Equal(gold, Gold(g));
		Assert.Empty(PlayerLoopStandIn.Errors);
	}

	[Fact]
	public void TheGachaEventDrawsOnceForFreeAndIsLeft()
	{
		Host h = Boot.ToField();
		var g = h.Game.gameLibWork;
		ToRow9Npc(h, 8);
		int held = g.scr_hensu[1860];
		Talk(h, "A special summon is on.");
		Assert.True(h.RunUntil(() => h.Find("Certain special weapons and rare companions can") != null, 60), h.Report());
		// The event's top shows no back label (sftKeyChg 0 in msg_game_ctrl): its way out is the draw.
		for (int i = 0; i < 8 && g.scr_hensu[437] != 0; i++) Press(h, KeyCode.Return, 40);
		Assert.Equal(0, g.scr_hensu[437]);
		Assert.Null(h.Find("Certain special weapons and rare companions can"));
		Assert.Equal(-1, held);
		Assert.NotEqual(-1, g.scr_hensu[1860]);   // the drawn weapon
		Assert.Equal(13, h.Phase);
		Assert.Empty(PlayerLoopStandIn.Errors);
	}
}

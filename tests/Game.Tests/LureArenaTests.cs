// The story NPCs' message games: the monster lure (mode 11), the arena (mode 5) and the gacha event (mode 10).
using UnityEngine;
using Xunit;
using static Boot;

public class LureArenaTests
{
	static int Gold(gameSystem.GameLib g) => (g.scr_hensu[469] & 0xffff) + g.scr_hensu[470] * 65536;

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
	/// first tap moves the cursor onto it, the second confirms).</summary>
	static void EnterBronzeEasy(Host h)
	{
		ToRow9Npc(h, 6);
		Talk(h, "Welcome to the arena.");
		Assert.True(h.RunUntil(() => h.Find("Which are you up for today?") != null, 60), h.Report());
		Boot.Tap(h, "Bronze Cup", 20);
		Boot.Tap(h, "Easy", 20);
		Assert.True(h.RunUntil(() => h.Find("Challenge this difficulty?") != null, 60), h.Report());
		Boot.Tap(h, "Press A to confirm.", 20);
		Boot.Tap(h, "Press A to confirm.", 20);
	}

	/// <summary>After an entry: the script's fight line replaces the arena screen; a tap starts the cup's battle.</summary>
	static void StartCupBattle(Host h)
	{
		Assert.True(h.RunUntil(() => h.Find("Round 1. Fight!") != null, 60), h.Report());
		Assert.Null(h.Find("Select a difficulty."));
		h.Run(20);
		h.Tap(480, 560, 40);
	}

	[Fact]
	public void TheLureRaisesTheEncounterRateAndItsBattleReturnsToTheField()
	{
		Host h = Boot.ToField();
		var g = h.Game.gameLibWork;
		h.Run(30);
		// Up, along row 2 to (10,2), Down to (10,3): the lure NPC stands right of it, at (11,3).
		Press(h, KeyCode.UpArrow);
		for (int i = 3; i < 10; i++) Press(h, KeyCode.RightArrow);
		Press(h, KeyCode.DownArrow);
		Press(h, KeyCode.RightArrow);
		Talk(h, "Set the monster lure?");
		Assert.True(h.RunUntil(() => h.Find("How often should monsters appear here?") != null, 60), h.Report());
		Assert.NotNull(h.Find("Current: Normal"));
		// At the gauge's start (50) only Half, Normal and Double are open; the cursor starts on Normal.
		Press(h, KeyCode.RightArrow);
		Press(h, KeyCode.Return);
		Assert.True(h.RunUntil(() => h.Find("Good hunting.") != null, 60), h.Report());
		Assert.Null(h.Find("How often should monsters appear here?"));
		Assert.Equal(3, g.scr_hensu[1396]);    // "Double" for the encounter group the player stands in
		for (int i = 0; i < 5 && h.Find("Good hunting.") != null; i++) h.Tap(480, 560, 40);
		Assert.Null(h.Find("Good hunting."));
		for (int steps = 0; steps < 100 && h.Phase == 13; steps++) Press(h, steps % 2 == 0 ? KeyCode.UpArrow : KeyCode.DownArrow);
		WinBattle(h);
		Assert.Equal(3, g.scr_hensu[1396]);
		Assert.Empty(PlayerLoopStandIn.Errors);
	}

	[Fact]
	public void TheFullLureFillsTheGaugeOnceAndItsNoneStopsEncounters()
	{
		Host h = Boot.ToField();
		var g = h.Game.gameLibWork;
		h.Run(30);
		// Up x2, along row 1 to (13,1), Down to (13,2), facing the second lure NPC at (13,3).
		Press(h, KeyCode.UpArrow);
		Press(h, KeyCode.UpArrow);
		for (int i = 3; i < 13; i++) Press(h, KeyCode.RightArrow);
		Press(h, KeyCode.DownArrow);
		Press(h, KeyCode.DownArrow);
		Assert.Equal(50, g.scr_hensu[1436]);
		Talk(h, "Set the monster lure?");
		Assert.True(h.RunUntil(() => h.Find("The lure gauge is full!") != null, 60), h.Report());
		Assert.Equal(100, g.scr_hensu[1436]);
		// All five open now, from None; the cursor starts on Half.
		Press(h, KeyCode.LeftArrow);
		Press(h, KeyCode.Return);
		Assert.True(h.RunUntil(() => h.Find("Good hunting.") != null, 60), h.Report());
		Assert.Equal(0, g.scr_hensu[1396]);    // "None"
		for (int i = 0; i < 5 && h.Find("Good hunting.") != null; i++) h.Tap(480, 560, 40);
		// Twice the steps a first encounter takes at Normal, up and down in the encounter area: no battle.
		for (int steps = 0; steps < 60; steps++)
		{
			Press(h, steps % 2 == 0 ? KeyCode.UpArrow : KeyCode.DownArrow);
			Assert.Equal(13, h.Phase);
		}
		Press(h, KeyCode.DownArrow);
		// Again: the gauge is already full, so no notice; the back key leaves the setting as it was.
		Talk(h, "Set the monster lure?");
		Assert.True(h.RunUntil(() => h.Find("How often should monsters appear here?") != null, 60), h.Report());
		Assert.NotNull(h.Find("Current: None"));
		Press(h, KeyCode.RightArrow);
		Press(h, KeyCode.Escape);
		Assert.True(h.RunUntil(() => h.Find("Good hunting.") != null, 60), h.Report());
		Assert.Equal(0, g.scr_hensu[1396]);
		Assert.Empty(PlayerLoopStandIn.Errors);
	}

	[Fact]
	public void AnArenaCupTakesItsFeeAndItsBattleResultComesBackToTheScript()
	{
		Host h = Boot.ToField();
		var g = h.Game.gameLibWork;
		int gold = Gold(g);
		EnterBronzeEasy(h);
		StartCupBattle(h);
		Assert.Equal(gold - 50, Gold(g));
		Assert.Equal(0, g.scr_hensu[269]);
		Assert.Equal(0, g.scr_hensu[270]);
		Assert.Equal(2, g.scr_flg[142]);
		WinToLastRound(h);                     // a cup is three battles
		WinBattle(h);
		// The script reads the result: a won Bronze Easy opens Bronze Normal (scr_flg[120]) and ends the entry.
		Assert.True(h.RunUntil(() => h.Find("You won!") != null, 120), h.Report());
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

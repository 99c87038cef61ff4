// The story NPCs' message games: the monster lure (mode 11), the arena (mode 5) and the gacha event (mode 10).
using UnityEngine;
using Xunit;

public class LureArenaTests
{
	static void Press(Host h, KeyCode key, int after = 20)
	{
		h.KeyAt(h.FrameNo, key, key == KeyCode.Return ? 2 : 4);
		h.Run(after);
	}

	static int Gold(gameSystem.GameLib g) => (g.scr_hensu[469] & 0xffff) + g.scr_hensu[470] * 65536;

	/// <summary>Talks to the NPC faced and waits for its line, then taps the line on to its message game.</summary>
	static void Talk(Host h, string line)
	{
		Press(h, KeyCode.Return);
		Assert.True(h.RunUntil(() => h.Find(line) != null, 120), h.Report());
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

	/// <summary>Attacks the single monster until the results are up, taps through them; ends back in the field.</summary>
	static void WinBattle(Host h)
	{
		var g = h.Game.gameLibWork;
		Assert.True(h.RunUntil(() => h.Phase == 34 && g.btl_pha == 2, 600), "no battle: " + h.Report());
		h.Tap(882, 530);                       // Attack
		Assert.True(h.RunUntil(() => g.btl_pha == 7, 60), h.Report());
		h.Tap(546, 602);                       // the single monster
		Assert.True(h.RunUntil(() => g.btl_pha == 19, 600), "no result: " + h.Report());
		for (int i = 0; i < 40 && h.Phase == 34; i++) h.Tap(480, 320, 20);
		Assert.True(h.RunUntil(() => h.Phase == 13, 300), h.Report());
	}

	/// <summary>The arena NPC, cup "Bronze", difficulty "Easy", then the confirm line tapped twice (the first
	/// tap moves the cursor onto it, the second confirms).</summary>
	static void EnterBronzeEasy(Host h)
	{
		Talk(h, "Welcome to the arena.");
		Assert.True(h.RunUntil(() => h.Find("Which are you up for today?") != null, 60), h.Report());
		Boot.Tap(h, "Bronze Cup", 20);
		Boot.Tap(h, "Easy", 20);
		Assert.True(h.RunUntil(() => h.Find("Challenge this difficulty?") != null, 60), h.Report());
		Boot.Tap(h, "Press A to confirm.", 20);
		Boot.Tap(h, "Press A to confirm.", 20);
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
	public void AnArenaCupTakesItsFeeAndItsBattleResultComesBackToTheScript()
	{
		Host h = Boot.ToField();
		var g = h.Game.gameLibWork;
		ToRow9Npc(h, 6);
		int gold = Gold(g);
		EnterBronzeEasy(h);
		Assert.True(h.RunUntil(() => h.Find("Round 1. Fight!") != null, 60), h.Report());
		Assert.Null(h.Find("Select a difficulty."));   // the arena screen is gone
		Assert.Equal(gold - 50, Gold(g));
		Assert.Equal(0, g.scr_hensu[269]);
		Assert.Equal(0, g.scr_hensu[270]);
		Assert.Equal(2, g.scr_flg[142]);
		h.Run(20);
		h.Tap(480, 560, 40);
		WinBattle(h);
		// The script reads the result: a won Bronze Easy opens Bronze Normal (scr_flg[120]) and ends the entry.
		Assert.True(h.RunUntil(() => h.Find("You won!") != null, 120), h.Report());
		Assert.Equal(1, g.scr_flg[120]);
		Assert.Equal(0, g.scr_flg[142]);
		Assert.Empty(PlayerLoopStandIn.Errors);
	}

	[Fact]
	public void WithTooLittleGoldTheArenaRefusesAndLeavingIsNoEntry()
	{
		Host h = Boot.ToField();
		var g = h.Game.gameLibWork;
		// Spends the gold at the shopkeeper below the start, 100 a weapon.
		Press(h, KeyCode.DownArrow);
		Press(h, KeyCode.DownArrow);
		Press(h, KeyCode.Return);
		Assert.True(h.RunUntil(() => h.Find("Welcome to my shop!") != null, 120), h.Report());
		Press(h, KeyCode.Return, 30);          // the shop choice's "Buy"
		Assert.True(h.RunUntil(() => h.Find("Gobrin Sword") != null, 60), h.Report());
		while (Gold(g) >= 100)
		{
			int before = Gold(g);
			for (int i = 0; i < 3 && h.Find("Buy this?") == null; i++) Press(h, KeyCode.Return, 30);
			Assert.NotNull(h.Find("Buy this?"));
			Press(h, KeyCode.RightArrow);
			Press(h, KeyCode.Return);
			Assert.True(h.RunUntil(() => h.Find("Made the purchase!") != null, 60), h.Report());
			Press(h, KeyCode.Return);
			Assert.Equal(before - 100, Gold(g));
		}
		for (int i = 0; i < 3 && h.Find("Gobrin Sword") != null; i++) Press(h, KeyCode.Escape, 40);
		Assert.Null(h.Find("Gobrin Sword"));
		Assert.True(Gold(g) < 50, "gold left: " + Gold(g));
		// To the arena NPC: back up to the start, then the usual way.
		Press(h, KeyCode.UpArrow);
		Press(h, KeyCode.UpArrow);
		ToRow9Npc(h, 6);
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

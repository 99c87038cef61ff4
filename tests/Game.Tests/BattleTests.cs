// Battles: a random encounter in the field, the command buttons, results back to the field, game over and retry.
using System.Linq;
using UnityEngine;
using Xunit;
using static Boot;

public class BattleTests
{
	/// <summary>From the field (a new game on `level`, or `h` back in the encounter area), walks the encounter area (the map's
	/// right half) until a battle's commands are up.</summary>
	static Host ToBattle(Host h = null, string level = "Normal")
	{
		bool fresh = h == null;
		h = h ?? Boot.ToField(null, level);
		var app = h.Game.gameLibWork;
		h.Run(30);
		KeyCode[] path = { KeyCode.UpArrow, KeyCode.UpArrow, KeyCode.RightArrow, KeyCode.RightArrow, KeyCode.RightArrow,
			KeyCode.RightArrow, KeyCode.RightArrow, KeyCode.RightArrow, KeyCode.RightArrow, KeyCode.RightArrow, KeyCode.RightArrow };
		if (fresh) foreach (var k in path) { h.KeyAt(h.FrameNo, k); h.Run(20); }
		for (int steps = 0; steps < 200 && h.Phase == 13; steps++) { h.KeyAt(h.FrameNo, steps % 2 == 0 ? KeyCode.RightArrow : KeyCode.LeftArrow); h.Run(20); }
		Assert.True(h.RunUntil(() => h.Phase == 34 && app.btl_pha == 2, 600), "no battle: " + h.Report());
		return h;
	}

	/// <summary>Attack on the single monster (target box D) until the results, tapped through back to the field; returns the
	/// battle's experience.</summary>
	static int AttackToTheField(Host h)
	{
		var app = h.Game.gameLibWork;
		do {                                   // an attack may miss: attack again on the next turn
			h.Tap(882, 530);                   // Attack
			Assert.True(h.RunUntil(() => app.btl_pha == 7, 60), h.Report());
			h.Tap(546, 602);                   // target box D: the single monster
		} while (h.RunUntil(() => app.btl_pha == 2 || app.btl_pha == 19, 600) && app.btl_pha == 2);
		return ResultsToTheField(h);
	}

	/// <summary>Waits for the results of a won battle and taps them through back to the field; returns the battle's
	/// experience (the results count it away).</summary>
	static int ResultsToTheField(Host h)
	{
		var app = h.Game.gameLibWork;
		Assert.True(h.RunUntil(() => app.btl_pha == 19, 600), "no result: " + h.Report());
		int exp = app.btl_get_exp;
		for (int i = 0; i < 40 && h.Phase == 34; i++) h.Tap(480, 320, 20);
		Assert.True(h.RunUntil(() => h.Phase == 13, 300), h.Report());
		return exp;
	}

	/// <summary>Guards every turn until the party falls ("The party has fallen..." drawn), then taps on to the game-over screen.</summary>
	static void GuardToGameOver(Host h)
	{
		var app = h.Game.gameLibWork;
		while (h.Phase == 34 && !app.zenmetu_flg)
			if (h.RunUntil(() => app.btl_pha == 2 || app.zenmetu_flg, 600) && !app.zenmetu_flg) h.Tap(718, 606);   // Guard
		Assert.True(h.RunUntil(() => app.btl_pha == 5 && h.Find("The party has fallen...") != null, 600), h.Report());
		h.Tap(480, 320);
		Assert.True(h.RunUntil(() => h.Phase == 39 && h.Find("Retry") != null, 120), "no game over: " + h.Report());
	}

	/// <summary>Game over: Retry, Yes, until the battle's commands are up again with the leader's HP full.</summary>
	static void Retry(Host h)
	{
		var app = h.Game.gameLibWork;
		Boot.Tap(h, "Retry");
		Boot.Tap(h, "Retry");
		Assert.True(h.RunUntil(() => h.Find("Is this okay?") != null, 60), h.Report());
		Boot.Tap(h, "Yes");
		Boot.Tap(h, "Yes");
		Assert.True(h.RunUntil(() => h.Phase == 34 && app.btl_pha == 2, 900), "no retried battle: " + h.Report());
		Assert.Equal(app.btl_chr_hp_max[0], app.btl_chr_hp[0]);
	}

	/// <summary>Picks learned skill `s` (its text and "Cost 2" listed), aims it at Rearguard D (with Back once from the
	/// target boxes to the list when `back`) and waits until it fells the 36-HP monster.</summary>
	static void SkillOnTheMonster(Host h, int s, bool back = false)
	{
		var app = h.Game.gameLibWork;
		string name = "Skill " + s;
		Boot.Tap(h, "Skill");
		Assert.True(h.RunUntil(() => h.Find(name) != null && h.Find("Cost 2") != null, 60), h.Report());
		// The first tap moves the cursor onto the entry (its text shows at the top), the second picks it.
		void Pick() {
			for (int i = 0; i < 2 && app.btl_pha == 2; i++) {
				var e = FrameCapture.Strings.Last(d => d.Text == name);
				h.Tap(e.X + 30, e.Y + 10);
			}
			Assert.True(h.RunUntil(() => app.btl_pha == 7 && h.Find("Rearguard D") != null, 60), h.Report());
			Assert.Null(h.Find("Cost 2"));     // the list steps aside for the target boxes
		}
		Pick();
		if (back) {
			h.KeyAt(h.FrameNo, KeyCode.Escape);    // Back brings the list again
			Assert.True(h.RunUntil(() => app.btl_pha == 2 && h.Find("Cost 2") != null, 60), h.Report());
			Pick();
		}
		Boot.Tap(h, "Rearguard D");
		// The skill's power (100%) on the computed damage fells the monster at once.
		Assert.True(h.RunUntil(() => app.btl_chr_hp[1] == 0, 300), name + " dealt no damage: " + h.Report());
	}

	[Fact]
	public void AttackWinsAndResultsReturnToTheField()
	{
		Host h = ToBattle();
		AttackToTheField(h);
		Assert.Empty(PlayerLoopStandIn.Errors);
	}

	[Fact]
	public void TheAttackEffectSpawnsAndEndsOverTheBattleScreen()
	{
		Host h = ToBattle();
		var app = h.Game.gameLibWork;
		// The background and the 2D layer (digits of the HP included) are drawn on the screen, not through the 3D camera.
		Assert.Contains("set_041", h.Textures);
		Assert.All(FrameCapture.Quads, q => Assert.True(q.X > -50 && q.X < 1010 && q.Y > -50 && q.Y < 690, q.ToString()));
		h.Tap(882, 530);
		Assert.True(h.RunUntil(() => app.btl_pha == 7, 60), h.Report());
		h.Tap(546, 602);
		Assert.True(h.RunUntil(() => GameObject.Find("ef004(Clone)") != null, 120), "no attack effect: " + h.Report());
		Assert.True(h.RunUntil(() => GameObject.Find("ef004(Clone)") == null, 600), "the effect never ends");
		Assert.Empty(PlayerLoopStandIn.Errors);
	}

	[Fact]
	public void BackInTargetChoiceReturnsToTheCommands()
	{
		Host h = ToBattle();
		var app = h.Game.gameLibWork;
		h.Tap(882, 530);
		Assert.True(h.RunUntil(() => app.btl_pha == 7, 60), h.Report());
		h.KeyAt(h.FrameNo, KeyCode.Escape);
		Assert.True(h.RunUntil(() => app.btl_pha == 2 && h.Find("Attack") != null, 60), h.Report());
		h.Run(20);
		Assert.Null(h.Find("Return to title?"));
		Assert.Empty(PlayerLoopStandIn.Errors);
	}

	[Fact]
	public void EachLearnedSkillIsListedWithItsTextAndDealsDamageToTheMonsterForItsCost()
	{
		Host h = ToBattle();
		var app = h.Game.gameLibWork;
		AttackToTheField(h);                   // the first win teaches skills 0 to 3, each costing 2 BP
		for (int s = 0; s < 4; s++) {
			ToBattle(h);
			int bp = app.btl_chr_bp_write[0];
			SkillOnTheMonster(h, s, s == 0);
			Assert.Equal(bp - 2, app.btl_chr_bp_write[0]);
			ResultsToTheField(h);
		}
		Assert.Empty(PlayerLoopStandIn.Errors);
	}

	[Fact]
	public void ARetriedBattleSpawnsItsAttackEffectAndALossDrawsItsTextAgain()
	{
		Host h = ToBattle();
		var app = h.Game.gameLibWork;
		GuardToGameOver(h);
		Retry(h);
		h.Tap(882, 530);                       // Attack, at once: the lost battle's effects may not count against it
		Assert.True(h.RunUntil(() => app.btl_pha == 7, 60), h.Report());
		h.Tap(546, 602);
		Assert.True(h.RunUntil(() => GameObject.Find("ef004(Clone)") != null, 120), "no attack effect: " + h.Report());
		ResultsToTheField(h);
		ToBattle(h);
		GuardToGameOver(h);
		Retry(h);
		GuardToGameOver(h);                    // the retried battle draws its text: "The party has fallen..."
		Assert.Empty(PlayerLoopStandIn.Errors);
	}

	[Fact]
	public void OnExpertAttackAndASkillWinAndALostBattleIsRetriedAndWon()
	{
		// On Expert a large monster's stats are checked against groups 150-199 of monster_group_tbl.
		Host h = ToBattle(level: "Expert");
		int exp = AttackToTheField(h);         // the first win teaches skills 0 to 3; level 1 against the level-1 monster
		ToBattle(h);
		SkillOnTheMonster(h, 0);
		// Now level 2 against level 1: outlevelling by less than Expert's 14 levels leaves the reward as it was.
		Assert.Equal(exp, ResultsToTheField(h));
		ToBattle(h);
		GuardToGameOver(h);
		Retry(h);
		AttackToTheField(h);
		Assert.Empty(PlayerLoopStandIn.Errors);
	}

	[Fact]
	public void GuardingUntilThePartyFallsIsGameOverAndBackToTitle()
	{
		Host h = ToBattle();
		GuardToGameOver(h);
		Boot.Tap(h, "Return to Title");
		Boot.Tap(h, "Return to Title");
		Assert.True(h.RunUntil(() => h.Find("Yes") != null, 60), h.Report());
		Boot.Tap(h, "Yes");
		Boot.Tap(h, "Yes");
		Assert.True(h.RunUntil(() => h.Phase == 7 && h.Find("New Game") != null, 600), h.Report());
		Assert.Empty(PlayerLoopStandIn.Errors);
	}

	[Fact]
	public void ItemUsesABoughtConsumableOnAHurtMember()
	{
		Host h = Boot.ToField();
		var app = h.Game.gameLibWork;
		Press(h, KeyCode.DownArrow);           // the shopkeeper (LAYOUT.md): Down, Down, Return
		Press(h, KeyCode.DownArrow);
		Press(h, KeyCode.Return);
		Assert.True(h.RunUntil(() => h.Find("Welcome to my shop!") != null, 120), h.Report());
		Press(h, KeyCode.Return, 30);          // "Buy"
		Assert.True(h.RunUntil(() => h.Find("Moonlight Sprig") != null, 60), h.Report());
		Press(h, KeyCode.Return);              // the sprig, first in the list
		Press(h, KeyCode.Return);
		Assert.True(h.RunUntil(() => h.Find("Buy this?") != null, 60), h.Report());
		StoryTests.Answer(h, "Yes", false);
		Assert.True(h.RunUntil(() => h.Find("Made the purchase!") != null, 60), h.Report());
		Press(h, KeyCode.Return);
		Press(h, KeyCode.Escape, 40);
		Assert.Equal(1, app.scr_flg[720 + 24]);
		Assert.Contains((short)24, Enumerable.Range(1499, app.scr_hensu[1498]).Select(k => app.scr_hensu[k]));
		for (int i = 0; i < 4; i++) Press(h, KeyCode.UpArrow);
		for (int i = 0; i < 9; i++) Press(h, KeyCode.RightArrow);
		ToBattle(h);
		// Guard until the monster has hurt Allen, then the sprig on him.
		while (app.btl_chr_hp[0] == app.btl_chr_hp_max[0]) {
			h.Tap(718, 606);
			Assert.True(h.RunUntil(() => app.btl_pha == 2, 900), h.Report());
		}
		int hp = app.btl_chr_hp[0];
		Boot.Tap(h, "Item");
		Assert.True(h.RunUntil(() => h.Find("Moonlight Sprig") != null, 60), h.Report());
		Boot.Tap(h, "Moonlight Sprig");
		Assert.True(h.RunUntil(() => app.btl_pha == 6, 60), h.Report());
		var box = FrameCapture.Strings.First(d => d.Text == "Allen" && d.Y > 400 && d.X > 300);   // his target box
		h.Tap(box.X + 20, box.Y + 10);
		Assert.True(h.RunUntil(() => app.btl_chr_hp[0] > hp, 900), "no heal: " + h.Report());
		Assert.Equal(0, app.scr_flg[720 + 24]);
		// None left: the stock list (scr_hensu[1498], ids from 1499) drops it.
		Assert.DoesNotContain((short)24, Enumerable.Range(1499, app.scr_hensu[1498]).Select(k => app.scr_hensu[k]));
		Assert.Empty(PlayerLoopStandIn.Errors);
	}

	[Fact]
	public void SwapPutsTheCompanionInTheLeadersPlace()
	{
		Host h = Boot.ToField();
		var app = h.Game.gameLibWork;
		// The companion NPC (LAYOUT.md): Right, Down x5, Left, Down, Down, Right, Down, Return.
		h.Run(30);
		foreach (var k in new[] { KeyCode.RightArrow, KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.DownArrow,
			KeyCode.DownArrow, KeyCode.LeftArrow, KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.RightArrow, KeyCode.DownArrow })
			Press(h, k);
		Press(h, KeyCode.Return);
		Assert.True(h.RunUntil(() => h.Find("A companion joins you.") != null, 120), h.Report());
		for (int i = 0; i < 5 && h.Find("A companion joins you.") != null; i++) h.Tap(480, 320, 40);
		for (int i = 0; i < 7; i++) Press(h, KeyCode.RightArrow);   // along row 10 into the encounter area
		ToBattle(h);
		while (app.btl_act_que_tbl[0] != 0) {  // Allen's turn: he leads (area 0)
			h.Tap(718, 606);
			Assert.True(h.RunUntil(() => app.btl_pha == 2, 900), h.Report());
		}
		Assert.Equal(2, app.btl_ply_max);
		Assert.Equal(0, app.btl_chr_area[0]);
		Boot.Tap(h, "Swap");
		Assert.True(h.RunUntil(() => h.Find("Swap with whom?") != null, 60), h.Report());
		Boot.Tap(h, "Rina");                   // the answer; her name in the status box is drawn after it
		Assert.True(h.RunUntil(() => app.btl_chr_area[1] == 0, 60), h.Report());
		Assert.Equal(1, app.btl_chr_area[0]);
		Assert.Empty(PlayerLoopStandIn.Errors);
	}
}

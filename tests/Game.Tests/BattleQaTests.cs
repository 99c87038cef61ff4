// Battle and gacha faults found playing from the start: the back key in the battle's questions; a summon's
// effect that never ended.
using UnityEngine;
using Xunit;
using static Boot;

public class BattleQaTests
{
	/// <summary>Walks the encounter area until a battle's commands are up (as BattleTests).</summary>
	static Host ToBattle(Host h)
	{
		var app = h.Game.gameLibWork;
		for (int steps = 0; steps < 200 && h.Phase == 13; steps++) { h.KeyAt(h.FrameNo, steps % 2 == 0 ? KeyCode.RightArrow : KeyCode.LeftArrow); h.Run(20); }
		Assert.True(h.RunUntil(() => h.Phase == 34 && app.btl_pha == 2, 600), "no battle: " + h.Report());
		return h;
	}

	/// <summary>With the companion (NPC (4,11)) in the party, Back in the swap and the flee questions
	/// returns to the commands (not the title prompt); then Yes to fleeing ends in the field.</summary>
	[Fact]
	public void BackInTheSwapAndFleeQuestionsReturnsToTheCommandsAndYesFlees()
	{
		Host h = Boot.ToField();
		var app = h.Game.gameLibWork;
		h.Run(30);
		// The companion (LAYOUT.md), then along row 10 into the encounter area.
		foreach (char c in "RDDDDDLDDRD") Press(h, c == 'R' ? KeyCode.RightArrow : c == 'L' ? KeyCode.LeftArrow : KeyCode.DownArrow);
		Press(h, KeyCode.Return);
		Assert.True(h.RunUntil(() => h.Find("A companion joins you.") != null, 120), h.Report());
		for (int i = 0; i < 5 && h.Find("A companion joins you.") != null; i++) h.Tap(480, 320, 40);
		for (int i = 0; i < 7; i++) Press(h, KeyCode.RightArrow);
		ToBattle(h);
		Assert.Equal(2, app.btl_ply_max);
		void Back(string question)
		{
			Assert.True(h.RunUntil(() => h.Find(question) != null, 60), h.Report());
			h.KeyAt(h.FrameNo, KeyCode.Escape);
			Assert.True(h.RunUntil(() => app.btl_pha == 2 && h.Find(question) == null, 60), question + ": " + h.Report());
			h.Run(20);
			Assert.Null(h.Find("Return to title?"));
		}
		Boot.Tap(h, "Swap");
		Back(app.btl_act_que_tbl[0] == 0 ? "Swap with whom?" : "Swap with the hero?");
		Boot.Tap(h, "Flee");
		Back("Flee from battle?");
		Boot.Tap(h, "Flee");
		Boot.Tap(h, "Yes");
		Assert.True(h.RunUntil(() => h.Phase == 13, 600), h.Report());
		Assert.Empty(PlayerLoopStandIn.Errors);
	}

	/// <summary>Single summons at the clerk's point shop, left to play (no Skip): each ends with its reward,
	/// the rarer ones too, whose effect chains (anime_link_tbl rows 2 to 4) show ef5100..ef5104.</summary>
	[Fact]
	public void EverySingleSummonsEffectEndsByItself()
	{
		Host h = PointShopTests.ToShopTop();
		var g = h.Game.gameLibWork;
		Boot.Tap(h, "Summon");
		Boot.Tap(h, "Summon", 20);
		h.Tap(gameSystem.sys_button_key[14, 0] + gameSystem.sys_button_key[14, 2] / 2f,
			gameSystem.sys_button_key[14, 1] + gameSystem.sys_button_key[14, 3] / 2f, 20);   // a single draw
		Boot.Tap(h, "Yes", 10);
		// The rarity is random (time-seeded): draws until a rarer one has played. After nine commons the last Yes
		// starts a tenth draw (the 1000 points), still playing when the loop ends: its effects are waited out below.
		for (int d = 0; d < 9; d++)
		{
			Assert.True(h.RunUntil(() => h.Strings.Exists(s => s.Contains("received!")), 900), "draw " + d + ", rarity " + g.gatya_rare + ": " + h.Report());
			if (g.gatya_rare >= 1) break;
			for (int i = 0; i < 5 && h.Find("Summon again?") == null; i++) h.Tap(480, 320, 30);
			Boot.Tap(h, "Yes");
			if (h.Find("Summon again?") != null) Boot.Tap(h, "Yes");
		}
		Assert.True(h.RunUntil(() => h.Game.req_efe_idx == 0 && h.Strings.Exists(s => s.Contains("received!")), 900), "rarity " + g.gatya_rare + ", req_efe_idx " + h.Game.req_efe_idx + ": " + h.Report());
		Assert.Empty(PlayerLoopStandIn.Errors);
	}
}

// Battle faults found playing from the start: the back key in the battle's questions.
using UnityEngine;
using Xunit;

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

	static void Press(Host h, KeyCode key, int after = 20)
	{
		h.KeyAt(h.FrameNo, key, key == KeyCode.Return ? 2 : 4);
		h.Run(after);
	}

	/// <summary>With the companion (NPC (4,11)) in the party, Back in the swap and the flee questions
	/// returns to the commands (not the title prompt); then Yes to fleeing ends in the field.</summary>
	[Fact]
	public void BackInTheSwapAndFleeQuestionsReturnsToTheCommandsAndYesFlees()
	{
		Host h = Boot.ToField();
		var app = h.Game.gameLibWork;
		h.Run(30);
		foreach (var k in new[] { KeyCode.RightArrow, KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.DownArrow,
			KeyCode.DownArrow, KeyCode.LeftArrow, KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.RightArrow, KeyCode.DownArrow })
			Press(h, k);
		Press(h, KeyCode.Return);
		Assert.True(h.RunUntil(() => h.Find("A companion joins you.") != null, 120), h.Report());
		for (int i = 0; i < 5 && h.Find("A companion joins you.") != null; i++) h.Tap(480, 320, 40);
		for (int i = 0; i < 7; i++) Press(h, KeyCode.RightArrow);   // along row 10 into the encounter area
		ToBattle(h);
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
}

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

	[Fact]
	public void BackInTheFleeQuestionAnswersNoAndYesFleesToTheField()
	{
		Host h = Boot.ToField();
		var app = h.Game.gameLibWork;
		h.Run(30);
		Press(h, KeyCode.UpArrow);
		Press(h, KeyCode.UpArrow);
		for (int i = 0; i < 9; i++) Press(h, KeyCode.RightArrow);
		ToBattle(h);
		Boot.Tap(h, "Flee");
		Assert.True(h.RunUntil(() => h.Find("Flee from battle?") != null, 60), h.Report());
		h.KeyAt(h.FrameNo, KeyCode.Escape);
		Assert.True(h.RunUntil(() => app.btl_pha == 2 && h.Find("Flee from battle?") == null, 60), h.Report());
		h.Run(20);
		Assert.Null(h.Find("Return to title?"));
		Boot.Tap(h, "Flee");
		Boot.Tap(h, "Yes");
		Assert.True(h.RunUntil(() => h.Phase == 13, 600), h.Report());
		Assert.Empty(PlayerLoopStandIn.Errors);
	}
}

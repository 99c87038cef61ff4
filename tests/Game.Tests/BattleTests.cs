// Battles: a random encounter in the field, the command buttons, results back to the field, and game over.
using UnityEngine;
using Xunit;

public class BattleTests
{
	/// <summary>From the field, walks into the encounter area (the map's right half) until a battle's commands are up.</summary>
	static Host ToBattle()
	{
		Host h = Boot.ToField();
		var app = h.Game.gameLibWork;
		h.Run(30);
		KeyCode[] path = { KeyCode.UpArrow, KeyCode.UpArrow, KeyCode.RightArrow, KeyCode.RightArrow, KeyCode.RightArrow,
			KeyCode.RightArrow, KeyCode.RightArrow, KeyCode.RightArrow, KeyCode.RightArrow, KeyCode.RightArrow, KeyCode.RightArrow };
		foreach (var k in path) { h.KeyAt(h.FrameNo, k); h.Run(20); }
		for (int steps = 0; steps < 200 && h.Phase == 13; steps++) { h.KeyAt(h.FrameNo, steps % 2 == 0 ? KeyCode.RightArrow : KeyCode.LeftArrow); h.Run(20); }
		Assert.True(h.RunUntil(() => h.Phase == 34 && app.btl_pha == 2, 600), "no battle: " + h.Report());
		return h;
	}

	[Fact]
	public void AttackWinsAndResultsReturnToTheField()
	{
		Host h = ToBattle();
		var app = h.Game.gameLibWork;
		h.Tap(882, 530);                       // Attack
		Assert.True(h.RunUntil(() => app.btl_pha == 7, 60), h.Report());
		h.Tap(546, 602);                       // target box D: the single monster
		Assert.True(h.RunUntil(() => app.btl_pha == 19, 600), "no result: " + h.Report());
		for (int i = 0; i < 40 && h.Phase == 34; i++) h.Tap(480, 320, 20);
		Assert.True(h.RunUntil(() => h.Phase == 13, 300), h.Report());
		Assert.Empty(PlayerLoopStandIn.Errors);
	}

	[Fact]
	public void GuardingUntilThePartyFallsIsGameOverAndBackToTitle()
	{
		Host h = ToBattle();
		var app = h.Game.gameLibWork;
		while (h.Phase == 34 && !app.zenmetu_flg)
			if (h.RunUntil(() => app.btl_pha == 2 || app.zenmetu_flg, 600) && !app.zenmetu_flg) h.Tap(718, 606);   // Guard
		Assert.True(h.RunUntil(() => app.btl_pha == 5, 600), h.Report());
		h.Tap(480, 320);
		Assert.True(h.RunUntil(() => h.Phase == 39 && h.Find("Retry") != null, 120), "no game over: " + h.Report());
		Boot.Tap(h, "Return to Title");
		Boot.Tap(h, "Return to Title");
		Assert.True(h.RunUntil(() => h.Find("Yes") != null, 60), h.Report());
		Boot.Tap(h, "Yes");
		Boot.Tap(h, "Yes");
		Assert.True(h.RunUntil(() => h.Phase == 7 && h.Find("New Game") != null, 600), h.Report());
		Assert.Empty(PlayerLoopStandIn.Errors);
	}
}

// The quick menu's escape button (touch slot 25): "Return to the entrance?", No stays, Yes warps to the entrance.
using UnityEngine;
using Xunit;
using static Boot;

public class EscapeTests
{
	/// <summary>The item box (slot 9) opens the quick menu; a tap on its escape button (drawn at 876,276, 68 wide) the prompt.</summary>
	static void AskEscape(Host h)
	{
		Assert.True(h.RunUntil(() => gameSystem.sys_button_key[9, 0] != -1, 120), h.Report());
		h.Run(10);
		h.Tap(gameSystem.sys_button_key[9, 0] + gameSystem.sys_button_key[9, 2] / 2f, gameSystem.sys_button_key[9, 1] + gameSystem.sys_button_key[9, 3] / 2f, 10);
		h.Tap(910, 310, 10);
		Assert.True(h.RunUntil(() => h.Find("Return to the entrance?") != null && h.Find("Yes") != null, 30), h.Report());
	}

	[Fact]
	public void TheEscapeButtonAsksNoStaysAndYesReturnsToTheEntrance()
	{
		Host h = MenuTests.Progressed();       // the progress NPC opens the quick menu's buttons
		var app = h.Game.gameLibWork;
		Assert.Null(h.Find("The way is open."));

		AskEscape(h);
		Boot.Tap(h, "No", 20);
		Assert.Null(h.Find("Return to the entrance?"));
		Assert.Equal(0, app.riremito_pha);
		Assert.Equal((240, 480, 0), ((int)app.gchr_x[app.plyIdx], (int)app.gchr_y[app.plyIdx], (int)app.scr_hensu[254]));

		AskEscape(h);
		var yes = h.Find("Yes").Value;
		h.TapAt(h.FrameNo, yes.x, yes.y);
		// Yes queues the escape event (kind 19, as the escape item); the start script's kind-19 line warps
		// to map_escape_tbl row 0: map 0, the entrance tile (3,3)
		Assert.True(h.RunUntil(() => app.scr_hensu[254] == 19 && app.scr_hensu[251] == 1, 15), h.Report());
		Assert.True(h.RunUntil(() => app.gchr_x[app.plyIdx] == 180 && app.gchr_y[app.plyIdx] == 180, 120), h.Report());
		h.Run(20);
		Assert.Equal((0, 0, 0, 0), (app.riremito_pha, (int)app.scr_hensu[254], (int)app.scr_hensu[251], (int)app.scr_hensu[460]));
		Assert.Null(h.Find("Return to the entrance?"));
		// and walks on from there
		Press(h, KeyCode.RightArrow);
		Assert.Equal((240, 180), ((int)app.gchr_x[app.plyIdx], (int)app.gchr_y[app.plyIdx]));
		Assert.Empty(PlayerLoopStandIn.Errors);
	}
}

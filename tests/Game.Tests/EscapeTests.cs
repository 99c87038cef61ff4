// The quick menu's escape button (touch slot 25): "Return to the entrance?", No stays, Yes queues the escape event.
using UnityEngine;
using Xunit;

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
	public void TheEscapeButtonAsksAndYesQueuesTheEscapeEvent()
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
		// Yes queues the escape event (kind 19, as the escape item); the start script's handler then warps
		// to map_escape_tbl row 0 (map 0, tile (3,3)), requests/escape.md
		Assert.True(h.RunUntil(() => app.scr_hensu[254] == 19 && app.scr_hensu[251] == 1, 15), h.Report());
		Assert.Equal(0, app.riremito_pha);
		h.Run(20);
		Assert.Null(h.Find("Return to the entrance?"));
		Assert.Empty(PlayerLoopStandIn.Errors);
	}
}

// The title's other buttons: each runs its own screen through the game's code and ends where the game sends it.
using System.Linq;
using UnityEngine;
using Xunit;

public class TitleJobsTests
{
	static Host Title()
	{
		Host h = Boot.ToTitle();
		// Every test starts here: boot to the title, then wait up to 300 frames for the "Option"
		// button, failing with the host's report.
		Assert.True(h.RunUntil(() => h.Find("Option") != null, 300), h.Report());
		return h;
	}

	[Fact]
	public void OptionChangesBgmVolumeAndKeepsItInTheSystemSave()
	{
		Host h = Title();
		Boot.Tap(h, "Option");
		Boot.Tap(h, "Option");
		Assert.True(h.RunUntil(() => h.Phase == 19, 60), h.Report());
		// The taps must change system save slot 2, and the sound driver's BGM volume must equal
		// that slot divided by 100 to two decimals (for example, 80 gives 0.80).
		int before = h.Game.gameLibWork.sys_save[2];
		h.Tap(480, 500, 30);          // page 2: Cursor, BGM Volume, SE Volume
		h.Tap(300, 323);              // select the BGM row
		h.Tap(694, 323);              // set the gauge
		int after = h.Game.gameLibWork.sys_save[2];
		Assert.NotEqual(before, after);
		Assert.Equal(after / 100f, Slb.SndDrv.bgm_vol, 2);
		// Escape goes back to phase 7, and then byte 2 of savedata0 on disk must hold the same
		// value, so the setting has been written out and not only kept in memory.
		h.KeyAt(h.FrameNo, KeyCode.Escape);
		Assert.True(h.RunUntil(() => h.Phase == 7, 120), h.Report());
		byte[] rec = System.IO.File.ReadAllBytes(Binding.mem_path + "savedata0");
		Assert.Equal(after, rec[2]);
	}

	[Fact]
	public void HelpShowsATopicPageAndReturns()
	{
		Host h = Title();
		Boot.Tap(h, "Help");
		Boot.Tap(h, "Help");
		Assert.True(h.RunUntil(() => h.Phase == 18 && h.Find("Battle") != null, 60), h.Report());
		Boot.Tap(h, "Battle");
		Boot.Tap(h, "Battle");
		// The Battle topic passes only if a drawn string starts with "Meeting enemies"; two
		// Escapes with 20 frames between step back to phase 7.
		Assert.Contains(h.Strings, s => s.StartsWith("Meeting enemies"));
		h.KeyAt(h.FrameNo, KeyCode.Escape); h.Run(20);
		h.KeyAt(h.FrameNo, KeyCode.Escape);
		Assert.True(h.RunUntil(() => h.Phase == 7, 120), h.Report());
	}

	[Fact]
	public void LoadGameAndContinueStayDisabledWithoutASave()
	{
		Host h = Title();
		Boot.Tap(h, "Load Game");
		Boot.Tap(h, "Continue");
		// With no save, neither tap leaves phase 7.
		h.Run(30);
		Assert.Equal(7, h.Phase);
	}

	[Fact]
	public void ReviewOpensTheStorePage()
	{
		Host h = Title();
		Boot.Tap(h, "Review");
		Boot.Tap(h, "Review");
		Assert.True(h.RunUntil(() => h.Phase == 81 && h.Find("Write a Review") != null, 60), h.Report());
		Boot.Tap(h, "Write a Review");
		Assert.True(h.RunUntil(() => h.Phase == 7, 120), h.Report());
		// Tapping the button returns to phase 7 and opens a market details URL.
		Assert.Contains(Application.OpenedUrls, u => u.StartsWith("market://details?id="));
	}

	[Fact]
	public void ContactFacebookAndNotificationsGoToTheDevice()
	{
		Host h = Title();
		Boot.Tap(h, "Help/Contact");
		// Each device action shows up as a Binding request with its own prefix, and the
		// notification step must leave gcm_stat_get true.
		Assert.True(h.RunUntil(() => h.Phase == 7 && Binding.requests.Any(r => r.StartsWith("otoiawase_req")), 120), h.Report());
		h.Tap(94, 27);                // the Facebook icon
		Assert.True(h.RunUntil(() => h.Phase == 7 && Binding.requests.Any(r => r.StartsWith("jump_web_page2")), 200), h.Report());
		Assert.True(h.RunUntil(() => h.Find("Message Settings") != null, 200), h.Report());
		Boot.Tap(h, "Message Settings");
		Assert.True(h.RunUntil(() => h.Phase == 115 && h.Find("Turn notifications on") != null, 60), h.Report());
		Boot.Tap(h, "Turn notifications on");
		Assert.True(h.RunUntil(() => h.Phase == 7, 120), h.Report());
		Assert.True(Binding.gcm_stat_get());
	}

	[Fact]
	public void EscapeOnTheTitleAsksAndQuits()
	{
		Host h = Title();
		h.KeyAt(h.FrameNo, KeyCode.Escape);
		h.Run(10);
		Assert.Contains("End game?", h.Strings);
		// Two taps at the same point answer the prompt and set QuitRequested.
		h.Tap(505, 363);
		h.Tap(505, 363);
		Assert.True(Application.QuitRequested);
	}
}

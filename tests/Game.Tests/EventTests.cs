// Events in the field: the script interpreter runs the start map's NPCs, a message and the item shop.
using UnityEngine;
using Xunit;
using static Boot;

public class EventTests
{
	static int Gold(gameSystem.GameLib g) => (g.scr_hensu[469] & 0xffff) + g.scr_hensu[470] * 65536;

	[Fact]
	public void TalkingToTheVillagerShowsItsMessage()
	{
		Host h = Boot.ToField();
		Press(h, KeyCode.RightArrow);
		h.KeyAt(h.FrameNo, KeyCode.Return, 2);
		Assert.True(h.RunUntil(() => h.Find("Hello!") != null, 120), h.Report());
		// The text types out a few characters a frame.
		Assert.True(h.RunUntil(() => h.Strings.Contains("This is the village where it all begins."), 200), h.Report());
		for (int i = 0; i < 3 && h.Find("Hello!") != null; i++) h.Tap(480, 320, 40);   // a tap closes the window
		Assert.Null(h.Find("Hello!"));
		// The event is over: the player walks again.
		int x = h.Game.gameLibWork.gchr_x[h.Game.gameLibWork.plyIdx];
		Press(h, KeyCode.LeftArrow, 40);
		Assert.NotEqual(x, h.Game.gameLibWork.gchr_x[h.Game.gameLibWork.plyIdx]);
		Assert.Empty(PlayerLoopStandIn.Errors);
	}

	[Fact]
	public void TheShopkeeperSellsAWeaponForGold()
	{
		Host h = Boot.ToField();
		var g = h.Game.gameLibWork;
		Press(h, KeyCode.DownArrow);
		Press(h, KeyCode.DownArrow);
		int gold = Gold(g), held = g.scr_hensu[1860];
		Press(h, KeyCode.Return);
		Assert.True(h.RunUntil(() => h.Find("Welcome to my shop!") != null, 120), h.Report());
		Press(h, KeyCode.Return, 30);          // the shop choice's first answer, "Buy"
		Assert.True(h.RunUntil(() => h.Find("Gobrin Sword") != null, 60), h.Report());
		Press(h, KeyCode.DownArrow);           // past the consumable, the list's first row
		Press(h, KeyCode.Return);
		Press(h, KeyCode.Return);
		Assert.True(h.RunUntil(() => h.Find("Buy this?") != null, 60), h.Report());
		StoryTests.Answer(h, "Yes", false);
		Assert.True(h.RunUntil(() => h.Find("Made the purchase!") != null, 60), h.Report());
		Assert.Equal(gold - 100, Gold(g));
		Assert.Equal(-1, held);
		Assert.Contains((g.scr_hensu[1860] & 0xff) + 80, new[] { 82, 83 });   // the first weapon slot holds what was bought
		Press(h, KeyCode.Return);
		Press(h, KeyCode.Escape, 40);
		Assert.Equal(13, h.Phase);
		Assert.Empty(PlayerLoopStandIn.Errors);
	}
}

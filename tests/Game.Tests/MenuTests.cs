// The field menu: each entry's screen opens through its own init/ctrl/draw and backs out to the main menu.
using UnityEngine;
using Xunit;

public class MenuTests
{
	static Host OpenMenu()
	{
		Host h = Boot.ToField();
		h.Run(200);
		h.KeyAt(h.FrameNo, KeyCode.Menu);
		h.Run(40);
		Assert.Equal(32, h.Game.gameLibWork.mnuFlg);
		return h;
	}

	static void Entry(Host h, int i) => h.Tap(138 + (i % 5) * 172, 146 + (i / 5) * 140, 40);

	[Theory]
	[InlineData(0, "Key Item")]
	[InlineData(1, "Main Quest")]
	[InlineData(2, "Adventurer")]
	[InlineData(3, "Formation")]
	[InlineData(4, "Whose weapon will you upgrade?")]
	[InlineData(5, "Choose a character and the part to change.")]
	[InlineData(7, "Monsters")]
	public void EntryOpensItsScreenAndBacksOut(int entry, string shown)
	{
		Host h = OpenMenu();
		Entry(h, entry);
		if (entry == 4) h.Tap(480, 300, 20);  // customisation opens on an explanation page first
		Assert.True(h.RunUntil(() => h.Find(shown) != null, 60), h.Report());
		h.KeyAt(h.FrameNo, KeyCode.Escape);
		h.Run(40);
		Assert.Null(h.Find(shown));
		Assert.Equal(32, h.Game.gameLibWork.mnuFlg);
		h.KeyAt(h.FrameNo, KeyCode.Escape);
		Assert.True(h.RunUntil(() => h.Game.gameLibWork.mnuFlg == 0, 60), h.Report());
		Assert.Equal(13, h.Phase);
		Assert.Empty(PlayerLoopStandIn.Errors);
	}

	[Theory]
	[InlineData("Monsters", "New Search")]
	[InlineData("Options", "Message Speed")]
	public void SystemSubmenuOpensAndBacksOutToTheSystemMenu(string item, string shown)
	{
		Host h = OpenMenu();
		Entry(h, 7);
		Boot.Tap(h, item, 20);
		Assert.True(h.RunUntil(() => h.Find(shown) != null, 60), h.Report());
		h.KeyAt(h.FrameNo, KeyCode.Escape);
		Assert.True(h.RunUntil(() => h.Find(shown) == null && h.Find(item) != null, 60), h.Report());
		Assert.Empty(PlayerLoopStandIn.Errors);
	}

	[Fact]
	public void SystemTitleAsksAndReturnsToTheTitle()
	{
		Host h = OpenMenu();
		Entry(h, 7);
		Boot.Tap(h, "Title");
		if (h.Find("Return to the title?") == null) Boot.Tap(h, "Title");
		Assert.True(h.RunUntil(() => h.Find("Return to the title?") != null, 60), h.Report());
		Boot.Tap(h, "Yes");
		if (h.Phase == 13 && h.Find("Yes") != null) Boot.Tap(h, "Yes");
		Assert.True(h.RunUntil(() => h.Phase == 7, 300), h.Report());
	}
}

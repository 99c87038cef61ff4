// The start and the title: boot through the game's own start to the title menu, and its buttons.
using System.Linq;
using Xunit;

public class TitleTests
{
	[Fact]
	public void BootsToTitleMenuAndNewGameOpensDifficulty()
	{
		Host h = Boot.ToTitle();
		Assert.True(h.RunUntil(() => h.Strings.Contains("New Game"), 300), h.Report());
		Boot.Tap(h, "New Game");
		// A fresh save asks for the licence agreement first.
		Assert.True(h.RunUntil(() => h.Phase == 113 && h.Find("Agree") != null, 120), h.Report());
		Boot.Tap(h, "Agree");
		Assert.True(h.RunUntil(() => h.Phase == 57, 120), h.Report());
		Assert.True(h.RunUntil(() => h.Strings.Contains("Normal"), 60), h.Report());
	}
}

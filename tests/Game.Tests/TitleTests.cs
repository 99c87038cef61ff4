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
		Vector2Tap(h, "New Game");
		// A fresh save asks for the licence agreement first.
		Assert.True(h.RunUntil(() => h.Phase == 113, 120), h.Report());
		h.Run(10);
		Vector2Tap(h, "Agree");
		Assert.True(h.RunUntil(() => h.Phase == 57, 120), h.Report());
		h.Run(10);
		Assert.Contains("Normal", h.Strings);
	}

	static void Vector2Tap(Host h, string text)
	{
		var p = h.Find(text);
		Assert.True(p.HasValue, "not drawn: " + text + "\n" + h.Report());
		h.Tap(p.Value.x, p.Value.y);
	}
}

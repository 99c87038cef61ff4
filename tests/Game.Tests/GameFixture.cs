// Helpers shared by the tests: a fresh host per test, with its own save folder.
using System;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Boot
{
	/// <summary>A new host with an empty save folder of its own.</summary>
	public static Host NewHost()
	{
		string save = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(save);
		return new Host(null, save);
	}

	/// <summary>Boots to the title menu (gamPha 7) and taps past "tap to start".</summary>
	public static Host ToTitle()
	{
		Host h = NewHost();
		Assert.True(h.RunUntil(() => h.Phase == 7, 1200), "title not reached: " + h.Report());
		return h;
	}
}

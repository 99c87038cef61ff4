// A new game: from the title through the licence prompt and the difficulty screen into the field.
using Xunit;

public class NewGameTests
{
	[Fact]
	public void NewGameReachesTheField()
	{
		Host h = Boot.ToField();
		Assert.Equal(13, h.Phase);
		Assert.Empty(UnityEngine.PlayerLoopStandIn.Errors);
	}
}

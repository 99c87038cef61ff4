// The touch effect: with the option on (as for a new game), a tap spawns the touch particle's effect there.
using System.Linq;
using UnityEngine;
using Xunit;

public class TouchEffectTests
{
	[Fact]
	public void ATapInTheFieldSpawnsTheTouchEffectWhereItTouched()
	{
		Host h = Boot.ToField();
		h.Run(30);
		int before = h.TouchEffects.Length;
		h.Tap(700, 300);
		Transform[] after = h.TouchEffects;
		Assert.True(after.Length > before, h.Report());
		Vector3 p = after[^1].position;
		Assert.Equal((700f, 300f), (p.x, p.y));
		Assert.True(after[^1].GetComponent<ParticleSystem>().IsAlive());
		Assert.Equal(13, h.Phase);
		Assert.Empty(PlayerLoopStandIn.Errors);
	}
}

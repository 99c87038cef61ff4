// The touch effect: with the option on (as for a new game), a tap spawns the touch particle's effect there; it ends by itself.
using System.Linq;
using UnityEngine;
using Xunit;

public class TouchEffectTests
{
	[Fact]
	public void ATapInTheFieldSpawnsTheTouchEffectWhereItTouchedAndItEndsByItself()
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
		Assert.True(h.RunUntil(() => h.TouchEffects.Length == 0, 400), h.Report());   // its particle system's 5 s
		Assert.Equal(0, h.Game.req_efe_idx);   // no effect slot given back that the touch never took
		Assert.Equal(13, h.Phase);
		Assert.Empty(PlayerLoopStandIn.Errors);
	}
}

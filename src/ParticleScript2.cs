using UnityEngine;

/// <summary>
/// Scene script on the object "Particle2" that spawns the particle effect prefabs. The game finds it
/// with GameObject.Find("Particle2").GetComponent("ParticleScript2") (efe_particle_set_sub) and asks for
/// "efe/efNNN". The spawned prefab carries its own scripts (star2-4, cam_set, chr_*, tag_*), which read
/// the request fields gameSystem set just before the call (req_efe_delay, req_efe_size, now_tag_pos ...)
/// through Glb.Wk.game_system. The same component is Glb.Wk.touch_particle, the touch effect.
/// </summary>
public class ParticleScript2 : MonoBehaviour
{
	/// <summary>par_name of effects drawn on the 2D layers (draw_2d_req_draw_sub).</summary>
	const string PAR_NAME_2D = "2D";

	/// <summary>Prefab of the touch effect, set on the scene object. Without one, touches show nothing.</summary>
	public GameObject touch_effect;

	/// <summary>
	/// Instantiates the effect prefab name (Resources path) at (x, y, z), turned rot_y degrees about the
	/// vertical axis. par_name names the new object so the game can find it again (GameObject.Find of
	/// "efe_wait0" and the like); "" keeps Unity's "efNNN(Clone)", which the game also searches for.
	/// "2D" effects take gameSystem.efe_2d_name when the 2D drawer set one ("efe_2d0" ... ), and keep the
	/// clone name otherwise. A prefab that does not exist spawns nothing.
	/// The remaining arguments describe the effect to the prefab's own scripts, which take their values
	/// from Glb.Wk.game_system (sizes, delay, targets), so they are not applied again here.
	/// </summary>
	public void make_particle2(string name, float x, float y, float z, float sx, float sy, float sz,
		float rot_y, float x_vec, Vector3 tag, Vector3 tag2, Vector3 pos, float se_vol, string par_name,
		int mode, bool mo_flg)
	{
		GameObject prefab = Resources.Load(name) as GameObject;
		if (prefab == null)
		{
			return;
		}
		GameObject obj = UnityEngine.Object.Instantiate<GameObject>(prefab, new Vector3(x, y, z), Quaternion.Euler(0f, rot_y, 0f));
		if (par_name == PAR_NAME_2D)
		{
			if (!string.IsNullOrEmpty(Glb.Wk.game_system.efe_2d_name))
			{
				obj.name = Glb.Wk.game_system.efe_2d_name;
			}
		}
		else if (!string.IsNullOrEmpty(par_name))
		{
			obj.name = par_name;
		}
	}

	/// <summary>
	/// Touch effect at the touch point (x, y) in game screen coordinates, the same space as the 2D
	/// effects: instantiates touch_effect there, removed when its particle system's duration is over. It
	/// takes no request slot, so it carries none of star2-4, which give one back (req_efe_idx) as they end.
	/// </summary>
	public void make_particle(int x, int y)
	{
		if (touch_effect == null)
		{
			return;
		}
		GameObject obj = UnityEngine.Object.Instantiate<GameObject>(touch_effect, new Vector3(x, y, 0f), Quaternion.identity);
		UnityEngine.Object.Destroy(obj, obj.GetComponent<ParticleSystem>().duration);
	}
}

// Example: the scripts an effect prefab holds (cam_set, cam_set2, chr_mov, chr_rot, chr_scale, tag_mov, tag_rot,
// star3, star4, clear), run next to the running game. It does the host's part only: it builds the scene's
// actor, target and cameras and a prefab holding each script with a small table of its own (set while the
// prefab is inactive, as the editor's are before Awake), then runs the stand-in's player loop through the
// player's Host and prints what each script changed.
using System;
using System.IO;
using UnityEngine;

public static class Program
{
	static GameObject fx;

	public static int Main()
	{
		string save = Path.Combine(Path.GetTempPath(), "effects-example");
		Directory.CreateDirectory(save);
		Host host = new Host(null, save);
		host.Run(160);                                   // the game boots to its title menu
		gameSystem gs = Glb.Wk.game_system;

		// The scene: actor and target, each with the "body" child the turns look for, and two cameras.
		GameObject actor = Body("actor", new Vector3(1, 0, 0)), target = Body("target", new Vector3(3, 0, 0));
		GameObject camA = new GameObject("camera A"), camB = new GameObject("camera B");
		camA.AddComponent<Camera>();
		camB.AddComponent<Camera>();
		// What the game's effect request sets before it spawns a prefab; star3 and star4 each give back
		// one req_efe_idx2 slot, as counted by effect_request2.
		gs.now_act_ply_obj = actor;
		gs.now_act_ply_pos = actor.transform.position;
		gs.now_act_ply_scale = Vector3.one;
		gs.now_tag_obj = target;
		gs.now_tag_pos = target.transform.position;
		gs.req_efe_delay = 0;
		gs.req_efe_idx2 += 2;

		// The prefab, inactive while its tables are set.
		fx = new GameObject("effect");
		fx.SetActive(false);
		cam_set cs = Part<cam_set>();
		cs.now_cam_obj = camA;
		cs.act_ver = actor.transform.position;
		cs.c_dat = new[] {
			new CamData { camPosX = 0, camPosY = 2, camPosZ = -8, camFov = 30, PosMode = "act", LookPosY = 1, LookMode = "act", moveTime = 0.5f },
			new CamData { PosMode = "end", LookMode = "end", wait = 1, moveTime = 0.5f } };
		cam_set2 cs2 = Part<cam_set2>();
		cs2.now_cam_obj = camB;
		cs2.tag_ver = target.transform.position;
		cs2.c_dat = new[] { new CamData2 { camPosX = 1, camPosY = 3, camPosZ = -6, camFov = 40, PosMode = "tag", LookAngX = 20, LookAngY = -30, LookMode = "ang", wait = 0.5f, moveTime = 0.5f } };
		Part<chr_mov>().mv_dat = new[] { new MoveData { x = 1, z = 3, time = 0.5f }, new MoveData { x = 1, wait = 0.75f, time = 0.25f } };
		Part<chr_rot>().r_dat = new[] { new RotData { y = 1, angle = 90, time = 0.5f }, new RotData { wait = 0.75f, time = 0.25f } };
		Part<chr_scale>().sc_dat = new[] { new ScaleData { x = 2, y = 2, z = 2, time = 0.5f }, new ScaleData { x = 1, y = 1, z = 1, wait = 0.75f, time = 0.25f } };
		Part<tag_mov>().mv_dat = new[] { new TMoveData { x = 3, z = 3, time = 0.5f }, new TMoveData { x = 3, wait = 1, time = 0.5f } };
		Part<tag_rot>().r_dat = new[] { new TRotData { y = 1, angle = 30, time = -3, wait = 0.5f }, new TRotData { wait = 1, time = 0.5f } };
		star3 s3 = Part<star3>();
		s3.gameObject.AddComponent<ParticleSystem>().duration = 0.5f;
		star4 s4 = Part<star4>();
		s4.gameObject.AddComponent<ParticleSystem>().duration = 1f;
		Part<clear>().gameObject.AddComponent<Camera>();
		fx.SetActive(true);                              // Awake for every script, then Start on the next frame

		for (int f = 0; f <= 100; f++)
		{
			if (f == 80) GSYS.pause_draw_cnt = 1;        // nothing in the game sets it (see README)
			if (f % 30 == 0 || f == 100)
			{
				Console.WriteLine($"frame {f} ({f / 60f:F2} s)");
				Console.WriteLine($"  chr_mov    actor position {actor.transform.position}");
				Console.WriteLine($"  chr_rot    actor faces {actor.transform.rotation * Vector3.forward}");
				Console.WriteLine($"  chr_scale  actor scale {actor.transform.localScale}");
				Console.WriteLine($"  tag_mov    target position {target.transform.position}");
				Console.WriteLine($"  tag_rot    target faces {target.transform.rotation * Vector3.forward}");
				Console.WriteLine($"  cam_set    camera A at {camA.transform.position} facing {camA.transform.rotation * Vector3.forward}, fov {camA.GetComponent<Camera>().fieldOfView:F1}");
				Console.WriteLine($"  cam_set2   camera B at {camB.transform.position} facing {camB.transform.rotation * Vector3.forward}, fov {camB.GetComponent<Camera>().fieldOfView:F1}");
				Console.WriteLine($"  (both)     game camera _cam {gs._cam}, field_of_view {gs.field_of_view:F1}");
				Console.WriteLine($"  star3      {(s3 != null ? "alive" : "destroyed itself")}, star4 {(s4 != null ? "alive" : "destroyed itself")}; req_efe_idx2 {gs.req_efe_idx2}");
				Console.WriteLine($"  clear      GSYS.pause_draw_cnt {GSYS.pause_draw_cnt}, last clear colour {GL.LastClearColor}");
			}
			host.Frame();
		}
		GSYS.pause_draw_cnt = 0;
		foreach (Exception e in PlayerLoopStandIn.Errors) Console.WriteLine("error: " + e.Message);
		Console.WriteLine($"exceptions: {PlayerLoopStandIn.Errors.Count}, game phase {host.Phase}");
		return PlayerLoopStandIn.Errors.Count == 0 ? 0 : 1;
	}

	static GameObject Body(string name, Vector3 at)
	{
		GameObject o = new GameObject(name);
		o.transform.position = at;
		GameObject body = new GameObject("body");
		body.transform.SetParent(o.transform);
		body.transform.localPosition = new Vector3(0, 1, 0);
		return o;
	}

	/// <summary>A child of the prefab holding the script T (not awake while the prefab is inactive).</summary>
	static T Part<T>() where T : Component
	{
		GameObject o = new GameObject(typeof(T).Name);
		o.transform.SetParent(fx.transform);
		return o.AddComponent<T>();
	}
}

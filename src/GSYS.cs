using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// The game's system layer between gameSystem and the engine: the 3D model slots, flags the game
/// and the host loop share (resource unloading, battle state, pause), the frame rate, the
/// tap-to-move route search on the field map, the EULA acceptance, and the hand-over of sign-in,
/// achievements and the web view to the platform services.
/// </summary>
public static class GSYS
{
	// ------------------------------------------------------------------
	// 3D model slots
	// ------------------------------------------------------------------

	/// <summary>Number of model slots. Used: 0.. party / field, 8..14 enemies, 15.. sub-objects,
	/// 33..41 companions, 42.. shadows (KEY_DIR_28 + a), 50..55 companion shadows, 59..64 shadows.</summary>
	public const int COBJ_MAX = 100;

	/// <summary>Objects built from the model prefabs, one per slot; null = empty slot.</summary>
	public static GameObject[] cobj_data_obj = new GameObject[COBJ_MAX];
	/// <summary>The prefab each slot's object was built from; null = none loaded.</summary>
	public static GameObject[] gobj3d_tbl = new GameObject[COBJ_MAX];
	/// <summary>Resource name of the model loaded in each slot; "\0" = none.</summary>
	public static string[] keep_read_fbx_name = new string[COBJ_MAX];
	/// <summary>Last animator state requested for each slot.</summary>
	public static string[] cobj_ply_motion_name = new string[COBJ_MAX];

	const string FBX_NAME_NONE = "\0";

	static GSYS()
	{
		for (int i = 0; i < COBJ_MAX; i++)
		{
			keep_read_fbx_name[i] = FBX_NAME_NONE;
			cobj_ply_motion_name[i] = string.Empty;
		}
	}

	/// <summary>
	/// Loads the model prefab res ("cha/bt_cha", "cha/shadow", "mon/bt_mon") through Resources and puts
	/// a new object built from it into slot. A slot that already holds a live object of the same model
	/// keeps it, as the texture loader keeps textures by name; another model in the slot is destroyed
	/// first. A missing prefab leaves the slot empty.
	/// </summary>
	public static void fbx_data_read(int slot, string res)
	{
		gameSystem gs = Glb.Wk.game_system;
		if (cobj_data_obj[slot] != null)
		{
			if (keep_read_fbx_name[slot] == res && !gs.cobj_data_del_flg[slot])
			{
				return;
			}
			UnityEngine.Object.Destroy(cobj_data_obj[slot]);
			gs.cobj_data_del_flg[slot] = false;
		}
		GameObject prefab = Resources.Load(res) as GameObject;
		gobj3d_tbl[slot] = prefab;
		if (prefab == null)
		{
			cobj_data_obj[slot] = null;
			keep_read_fbx_name[slot] = FBX_NAME_NONE;
			return;
		}
		cobj_data_obj[slot] = UnityEngine.Object.Instantiate<GameObject>(prefab, Vector3.zero, Quaternion.identity);
		keep_read_fbx_name[slot] = res;
	}

	/// <summary>
	/// Puts the object of slot child under the transform named bone inside the object of slot parent
	/// (the root when there is no such transform), at the bone's origin.
	/// </summary>
	public static void obj_parent_set(int parent, int child, string bone)
	{
		GameObject p = cobj_data_obj[parent];
		GameObject c = cobj_data_obj[child];
		if (p == null || c == null)
		{
			return;
		}
		Transform target = p.transform;
		Transform[] parts = p.GetComponentsInChildren<Transform>();
		for (int i = 0; i < parts.Length; i++)
		{
			if (parts[i].name == bone)
			{
				target = parts[i];
				break;
			}
		}
		c.transform.SetParent(target);
		c.transform.localPosition = Vector3.zero;
	}

	/// <summary>
	/// Gives the renderers of slot obj materials made by gameSystem.makeMaterial from tex_tbl.
	/// tex -2: two textures, body tex_tbl[x] and weapon tex_tbl[x + 1] (renderers whose name contains
	/// "wep"/"weapon" take the weapon one). Otherwise every renderer takes tex_tbl[tex], and x is
	/// makeMaterial's reset mode (reload the material). dblend is the blend mode, flg the z-write.
	/// </summary>
	public static void set_material(int obj, int tex, int dblend, int flg, int x)
	{
		GameObject go = cobj_data_obj[obj];
		if (go == null)
		{
			return;
		}
		gameSystem gs = Glb.Wk.game_system;
		int body_tex, wep_tex, reset_mode;
		if (tex == -2)
		{
			body_tex = x;
			wep_tex = x + 1;
			reset_mode = 0;
		}
		else
		{
			body_tex = wep_tex = tex;
			reset_mode = x;
		}
		Material body = gs.makeMaterial(0, flg, dblend, 1, 1, 0, 0, body_tex, reset_mode);
		Material wep = (wep_tex == body_tex) ? body : gs.makeMaterial(0, flg, dblend, 1, 1, 0, 0, wep_tex, reset_mode);
		Renderer[] renderers = go.GetComponentsInChildren<Renderer>();
		for (int i = 0; i < renderers.Length; i++)
		{
			string name = renderers[i].name.ToLowerInvariant();
			Material m = (name.Contains("wep") || name.Contains("weapon")) ? wep : body;
			Material[] mats = renderers[i].materials;
			for (int j = 0; j < mats.Length; j++)
			{
				mats[j] = m;
			}
			if (mats.Length == 0)
			{
				mats = new Material[] { m };
			}
			renderers[i].materials = mats;
		}
	}

	/// <summary>
	/// Takes the textures off the materials of party member id's model (slot id), before the caller
	/// frees those textures (deleteTexRec of 100 + id*2 and 101 + id*2).
	/// </summary>
	public static void material_del_tex(int id)
	{
		GameObject go = cobj_data_obj[id];
		if (go == null)
		{
			return;
		}
		Renderer[] renderers = go.GetComponentsInChildren<Renderer>();
		for (int i = 0; i < renderers.Length; i++)
		{
			Material[] mats = renderers[i].materials;
			for (int j = 0; j < mats.Length; j++)
			{
				mats[j].mainTexture = null;
			}
		}
	}

	// ------------------------------------------------------------------
	// Flags shared with the host loop
	// ------------------------------------------------------------------

	/// <summary>Set to 1 when resources were released; the host loop then calls
	/// Resources.UnloadUnusedAssets() and clears it.</summary>
	public static int res_unload_req_flg;
	/// <summary>True while a battle is loaded.</summary>
	public static bool game_btl_flg;
	/// <summary>btl_fbx_tex_release has freed the battle models and textures; btl_fbx_tex_reset rebuilds them.</summary>
	public static bool btl_release_tex_flg;
	/// <summary>Enemy textures must be read again (btl_mon_fbx_road).</summary>
	public static bool btl_release_tex_flg2;
	/// <summary>Enemy textures were read from png.</summary>
	public static bool emy_tex_png_flg;
	/// <summary>Non-zero while the app is being paused (set by the host on pause); while it or
	/// next_pause_wait is non-zero, a pending purchase dialog is not polled and the screen is filled black.</summary>
	public static int next_pause_on;
	/// <summary>Frames still to wait after a resume (set by the host), with the same effect.</summary>
	public static int next_pause_wait;
	/// <summary>While positive, clear.cs clears the screen to black every frame. Nothing in the game sets it.</summary>
	public static int pause_draw_cnt;

	/// <summary>Sets the frame rate the engine aims for (Glb.Def.FPS, Glb.Def.BFPS in battle).</summary>
	public static void set_fps(int fps)
	{
		Application.targetFrameRate = fps;
	}

	// ------------------------------------------------------------------
	// Tap-to-move route search
	// ------------------------------------------------------------------

	/// <summary>Size of a map tile in pixels (map_hit_get takes tile coordinates = pixels / 60).</summary>
	const int ROUTE_CEL = 60;

	/// <summary>Waypoints (pixels) of the stored route; route_idx is the next one to hand out.</summary>
	static readonly List<Pnt.Point2D> route = new List<Pnt.Point2D>();
	static int route_idx;

	/// <summary>Frames to wait before the route drives the player again; counted down by
	/// route_ctrl_exec. The field code clears it when the player can be steered again.</summary>
	public static int route_key_wait;

	/// <summary>Player position recorded by next_map_posi_set_old, in 30-pixel steps (-1 = none).</summary>
	static int old_step_x = -1, old_step_y = -1;
	/// <summary>Player position in pixels recorded by next_map_old_set at the last tap (-1 = none).</summary>
	static int old_pos_x = -1, old_pos_y = -1;

	/// <summary>Discards the stored route. mode 0: tap cancelled or finished; mode 1 (map change,
	/// warp, battle, menu): the recorded player positions are dropped as well.</summary>
	public static void route_ctrl_init(int mode)
	{
		route.Clear();
		route_idx = 0;
		route_key_wait = 0;
		if (mode != 0)
		{
			old_step_x = old_step_y = -1;
			old_pos_x = old_pos_y = -1;
		}
	}

	/// <summary>Route step of every field frame: counts route_key_wait down.</summary>
	public static void route_ctrl_exec()
	{
		if (route_key_wait > 0)
		{
			route_key_wait--;
		}
	}

	/// <summary>Records the player position while it stands on the 30-pixel grid (pixels / 30).</summary>
	public static void next_map_posi_set_old(int x, int y)
	{
		old_step_x = x;
		old_step_y = y;
	}

	/// <summary>Records the player position in pixels when a tap is handled.</summary>
	public static void next_map_old_set(int x, int y)
	{
		old_pos_x = x;
		old_pos_y = y;
	}

	/// <summary>
	/// Plans a route from the player at pixel (x, y) to the tapped tile (tapX, tapY; pixels, multiples
	/// of 60) over the tiles the player can walk (gameSystem.route_tile_chk / route_step_chk, the
	/// field's own hit tests), and stores its waypoints (the start tile when the player is not on it,
	/// every corner, the end) for next_map_posi_ctrl.
	/// talk -1 is a plain move: an unwalkable tile is not entered. Any other talk (a character,
	/// 1000 + warp index, 9999 obstacle) lets the last step go into the tapped tile, so the player
	/// walks up to it and faces it.
	/// Returns the tapped tile when the route reaches it; when it cannot, the reachable tile nearest to
	/// it with both coordinates negated (a target without the tap marker); (-1, -1) when there is
	/// nowhere to go. With no tapped tile (tapX or tapY negative, a target set without marker) the
	/// current target app.ply_next_pos is handed back negated, so the player keeps heading for it.
	/// </summary>
	public static Pnt.Point2D next_map_posi_get(int x, int y, int tapX, int tapY, int talk)
	{
		gameSystem gs = Glb.Wk.game_system;
		gameSystem.GameLib app = gs.gameLibWork;

		route.Clear();
		route_idx = 0;

		if (tapX < 0 || tapY < 0)
		{
			return new Pnt.Point2D(-app.ply_next_pos_x, -app.ply_next_pos_y);
		}

		int w = app.map_size_x;
		int h = app.map_size_y;
		int gx = tapX / ROUTE_CEL;
		int gy = tapY / ROUTE_CEL;
		if (gx >= w || gy >= h)
		{
			return new Pnt.Point2D(-1, -1);
		}

		// Tile states, filled on demand: 0 unknown, 1 walkable, 2 blocked, 3 outside the area.
		sbyte[] cel = new sbyte[w * h];
		int[] dist = new int[w * h];
		for (int i = 0; i < dist.Length; i++)
		{
			dist[i] = -1;
		}

		// The player covers one or two tiles per axis (positions are on a 30-pixel grid); every
		// walkable one is a start. With none walkable, the nearest tile is used anyway.
		Queue<int> queue = new Queue<int>();
		int sx0 = x / ROUTE_CEL, sy0 = y / ROUTE_CEL;
		int sx1 = (x % ROUTE_CEL != 0) ? sx0 + 1 : sx0;
		int sy1 = (y % ROUTE_CEL != 0) ? sy0 + 1 : sy0;
		for (int ty = sy0; ty <= sy1; ty++)
		{
			for (int tx = sx0; tx <= sx1; tx++)
			{
				if (tx < w && ty < h && CelState(gs, app, cel, w, tx, ty) == 1)
				{
					dist[ty * w + tx] = 0;
					queue.Enqueue(ty * w + tx);
				}
			}
		}
		if (queue.Count == 0)
		{
			int nx = (x + ROUTE_CEL / 2) / ROUTE_CEL;
			int ny = (y + ROUTE_CEL / 2) / ROUTE_CEL;
			if (nx >= w || ny >= h)
			{
				return new Pnt.Point2D(-1, -1);
			}
			dist[ny * w + nx] = 0;
			queue.Enqueue(ny * w + nx);
		}

		int goal = gy * w + gx;
		bool goal_enter = CelState(gs, app, cel, w, gx, gy) == 1 || (talk != -1 && cel[goal] != 3);

		// Breadth-first search: the first time a tile is reached is by a shortest walk.
		while (queue.Count > 0 && dist[goal] < 0)
		{
			int c = queue.Dequeue();
			int cx = c % w, cy = c / w;
			for (int d = 0; d < 4; d++)
			{
				int nx = cx + DIR_X[d], ny = cy + DIR_Y[d];
				if (nx < 0 || ny < 0 || nx >= w || ny >= h)
				{
					continue;
				}
				int n = ny * w + nx;
				if (dist[n] >= 0)
				{
					continue;
				}
				if (n == goal)
				{
					if (!goal_enter || (cel[goal] == 1 && !gs.route_step_chk(app, cx, cy, nx, ny)))
					{
						continue;
					}
				}
				else if (CelState(gs, app, cel, w, nx, ny) != 1 || !gs.route_step_chk(app, cx, cy, nx, ny))
				{
					continue;
				}
				dist[n] = dist[c] + 1;
				queue.Enqueue(n);
			}
		}

		// The end: the tapped tile, or else the reached tile nearest to it (then the nearer by walk).
		int end = goal;
		bool reached = dist[goal] >= 0;
		if (!reached)
		{
			int best_d = int.MaxValue;
			for (int i = 0; i < dist.Length; i++)
			{
				if (dist[i] < 0)
				{
					continue;
				}
				int md = System.Math.Abs(i % w - gx) + System.Math.Abs(i / w - gy);
				if (md < best_d || (md == best_d && dist[i] < dist[end]))
				{
					best_d = md;
					end = i;
				}
			}
		}

		// Walk back from the end over tiles one step nearer the start, keeping the direction while
		// possible, so the route turns as seldom as a shortest route can.
		List<int> path = new List<int>();
		int t = end;
		int last_dir = -1;
		path.Add(t);
		while (dist[t] > 0)
		{
			int tx = t % w, ty = t / w;
			int next = -1, next_dir = -1;
			for (int k = 0; k < 4; k++)
			{
				int d = (last_dir >= 0) ? (last_dir + k) % 4 : k;
				int px = tx - DIR_X[d], py = ty - DIR_Y[d];
				if (px < 0 || py < 0 || px >= w || py >= h)
				{
					continue;
				}
				int p = py * w + px;
				if (dist[p] != dist[t] - 1)
				{
					continue;
				}
				// The step into the tapped tile of a talk target needs no walk test.
				if (!(t == goal && cel[goal] != 1) && !gs.route_step_chk(app, px, py, tx, ty))
				{
					continue;
				}
				next = p;
				next_dir = d;
				break;
			}
			t = next;
			last_dir = next_dir;
			path.Insert(0, t);
		}

		// Waypoints: the start tile when the player is not exactly on it, each corner, the end.
		for (int i = 0; i < path.Count; i++)
		{
			int px = path[i] % w * ROUTE_CEL, py = path[i] / w * ROUTE_CEL;
			if (i == 0)
			{
				if (px != x || py != y)
				{
					route.Add(new Pnt.Point2D(px, py));
				}
			}
			else if (i == path.Count - 1 || StepDir(path[i - 1], path[i], w) != StepDir(path[i], path[i + 1], w))
			{
				route.Add(new Pnt.Point2D(px, py));
			}
		}
		if (route.Count == 0)
		{
			return new Pnt.Point2D(-1, -1);
		}

		int ex = end % w * ROUTE_CEL, ey = end / w * ROUTE_CEL;
		if (reached)
		{
			return new Pnt.Point2D(ex, ey);
		}
		return new Pnt.Point2D(-ex, -ey);
	}

	/// <summary>
	/// Next waypoint of the stored route, skipping one the player at (x, y) already stands on;
	/// (-1, -1) when the route is finished or there is none.
	/// </summary>
	public static Pnt.Point2D next_map_posi_ctrl(int x, int y)
	{
		while (route_idx < route.Count)
		{
			Pnt.Point2D p = route[route_idx++];
			if (p.x == x && p.y == y)
			{
				continue;
			}
			return new Pnt.Point2D(p.x, p.y);
		}
		return new Pnt.Point2D(-1, -1);
	}

	/// <summary>Steps right, down, left, up (in this order, so d + 2 is the opposite).</summary>
	static readonly int[] DIR_X = { 1, 0, -1, 0 };
	static readonly int[] DIR_Y = { 0, 1, 0, -1 };

	static int StepDir(int from, int to, int w)
	{
		int dx = to % w - from % w;
		int dy = to / w - from / w;
		for (int d = 0; d < 4; d++)
		{
			if (DIR_X[d] == dx && DIR_Y[d] == dy)
			{
				return d;
			}
		}
		return -1;
	}

	/// <summary>Tile state through gameSystem.route_tile_chk, asked once per tile and search:
	/// 1 walkable, 2 blocked (also a tile a character stands on, gameSystem.chr_hit_chk3),
	/// 3 outside the area.</summary>
	static int CelState(gameSystem gs, gameSystem.GameLib app, sbyte[] cel, int w, int tx, int ty)
	{
		int i = ty * w + tx;
		if (cel[i] == 0)
		{
			int r = gs.route_tile_chk(app, tx, ty);
			if (r > 0 && gs.chr_hit_chk3(app, app.plyIdx, tx * ROUTE_CEL, ty * ROUTE_CEL) >= 0)
			{
				r = 0;
			}
			cel[i] = (sbyte)(r > 0 ? 1 : (r == 0 ? 2 : 3));
		}
		return cel[i];
	}

	// ------------------------------------------------------------------
	// EULA
	// ------------------------------------------------------------------

	/// <summary>Version of the agreement this build asks for.</summary>
	const string EULA_VER = "1.0";
	/// <summary>File under Binding.mem_path holding the version the player accepted.</summary>
	const string EULA_FILE = "eula_ver";

	public static string eulaVer()
	{
		return EULA_VER;
	}

	/// <summary>True when the agreement must be accepted: no version accepted yet, or an older one.</summary>
	public static bool eulaCheck()
	{
		string path = Binding.mem_path + EULA_FILE;
		if (!File.Exists(path))
		{
			return true;
		}
		return File.ReadAllText(path).Trim() != eulaVer();
	}

	/// <summary>Records that the player accepted this version of the agreement.</summary>
	public static void eulaCheckOK()
	{
		File.WriteAllText(Binding.mem_path + EULA_FILE, eulaVer());
	}

	/// <summary>Page with the agreement text (same placeholder site as the other pages of the game).</summary>
	const string EULA_URL = "http://www.publisher.example/eula/eula.html";

	/// <summary>Opens the agreement text in a full-screen page the player closes himself.</summary>
	public static void eulaView()
	{
		WebView.Show(EULA_URL);
	}

	// ------------------------------------------------------------------
	// Sign-in and achievements (Google Play Games), handed on to the platform service
	// ------------------------------------------------------------------

	/// <summary>True while the player is signed in.</summary>
	public static bool gpg_stat_chk()
	{
		return SignIn.IsSignedIn;
	}

	public static void gpg_sign_in()
	{
		SignIn.Authenticate();
	}

	public static void gpg_sign_out()
	{
		SignIn.SignOut();
	}

	/// <summary>Reports progress percent of achievement id.</summary>
	public static void gpg_achievement_set(string id, float percent)
	{
		Achievements.Report(id, percent);
	}

	/// <summary>Shows the achievement list of the service.</summary>
	public static void gpg_achievement_show()
	{
		Achievements.Show();
	}

	// ------------------------------------------------------------------
	// Native web view, handed on to the platform service
	// ------------------------------------------------------------------

	/// <summary>Opens url in a web view over the game, margins in pixels.</summary>
	public static void webViewReq(string url, int marginLeft, int marginTop, int marginRight, int marginBottom)
	{
		WebView.Open(url, marginLeft, marginTop, marginRight, marginBottom);
	}

	public static void webViewExit()
	{
		WebView.Close();
	}

	public static void webViewPageUp()
	{
		WebView.PageUp();
	}

	public static void webViewPageDown()
	{
		WebView.PageDown();
	}
}

/*
 * Loads a saved sign-in state blob, runs the sign-in and achievement buttons, wraps
 * push-notification calls, and drives the layered 2D renderer: up to seven camera/mesh layers,
 * each built from the draw requests queued since the last flush. Requests fill the shared req_*
 * buffers; req_flush sorts them, merges runs that share flags and texture into submeshes, and gets
 * a cached material for each. It then moves on to the next layer. The required order per frame is
 * req_init, then g2d_req_init for a layer, then queued requests, then req_flush; the last three
 * repeat for each layer. Textures live in tex_tbl slots, with slot 199 holding the font atlas that
 * the glyph layout helpers draw from.
 */
using System;
using System.IO;
using System.Text;
using UnityEngine;
using System.Collections.Generic;

// ゲームシステム
public partial class gameSystem
{
	// 変数
	private sbyte[] game_center_save = new sbyte[256 / 32];
	/// <summary>
	/// Filled from bytes 8 to 15 of the save file, while game_center_save takes bytes 0 to 7.
	/// </summary>
	private sbyte[] game_center_save_trans = new sbyte[256 / 32];
	private sbyte[] game_center_save_back = new sbyte[256 / 32];
	private sbyte[] game_center_save_back_trans = new sbyte[256 / 32];
	/// <summary>
	/// Material cache; mtl_dict maps a settings-plus-texture key to a slot here, and mtl_idx hands
	/// out new slots in increasing order.
	/// </summary>
	private Material[] mtl_tbl = new Material[500];
	/// <summary>
	/// Triangle-index count per submesh, filled by the first pass of req_flush and used to size
	/// each submesh's index array.
	/// </summary>
	private int[] mtl_tcnt = new int[5000];
	/// <summary>
	/// Draw flags of each submesh; low bits say whether it is textured, bits 0xf0 pick the blend
	/// mode.
	/// </summary>
	private int[] mtl_flg = new int[5000];
	/// <summary>
	/// Texture slot of each submesh, passed to makeMaterial when the submesh is textured.
	/// </summary>
	private int[] mtl_tno = new int[5000];
	/// <summary>
	/// Sort-key bits 24 to 30 of each submesh; bit 25 selects the zwrite value of its material.
	/// </summary>
	private int[] mtl_s = new int[5000];
	/// <summary>
	/// Submesh index of each request, written in the first pass of req_flush and read in the
	/// second.
	/// </summary>
	private int[] req_mtl = new int[5000];
	/// <summary>
	/// Names of the textures loaded by makeTexture_png_sub, indexed by texture slot, so a repeated
	/// name reuses its slot instead of loading again.
	/// </summary>
	public string[] keep_read_tex_name = new string[200];
	public static int font_reset_flg;
	/// <summary>
	/// Once set, text_font_reload with a nonzero mode is allowed to reload the font.
	/// </summary>
	public static int text_font_start_flg;

	/// <summary>
	/// Tries up to five times to open and fully read mem_path + "gc_save". Returns -1 when every
	/// attempt throws. Otherwise it copies the first 16 bytes into the two 8-byte arrays and
	/// returns KEY_DIR_2, capped at the file length.
	/// </summary>
	private int game_center_data_load()
	{
		FileStream stream = null;
		byte[] buf = null;
		int i;
		int ret, rd_ofs, rd_siz, ret_wk;
		string fname = "gc_save";

		ret_wk = KEY_DIR_2;
		for (i = 0;i < 5;i++)
		{
			int abort_flg = 0;

			try
			{
				// An open or read failure sets abort_flg, so the loop tries again.
				stream = new FileStream(mem_path + fname, FileMode.Open, FileAccess.Read);
				rd_siz = (int)stream.Length;
				if (buf != null)
				{
					buf = null;
				}
				buf = new byte[rd_siz];
				rd_ofs = 0;
				// Read can return fewer bytes than asked for, so the offset and remaining size
				// advance until the whole file is in buf.
				while(true)
				{
					if (rd_siz <= 0)
					{
						break;
					}
					ret = stream.Read(buf,rd_ofs,rd_siz);
					rd_ofs += ret;
					rd_siz -= ret;
				}
			}
			catch (Exception)
			{
				abort_flg = 1;
			}
			finally
			{
				if (stream != null)
				{
					stream.Close();
					stream.Dispose();
				}
			}
			if (abort_flg == 0)
			{
				break;
			}
		}
		// i reaches 5 only when every attempt threw.
		if (i >= 5)
		{
			return -1;
		}

		// 途中でサイズ変更した時対策
		if (ret_wk > buf.Length)
		{
			ret_wk = buf.Length;
		}
		Buffer.BlockCopy(buf, 0, game_center_save, 0, 8);
		Buffer.BlockCopy(buf, 8, game_center_save_trans, 0, 8);

		return ret_wk;
	}

	/// <summary>
	/// Clears the press cooldown and hides the sign-in button.
	/// </summary>
	private void gms_sign_in_btn_ctrl_init()
	{
		gms_sign_in_btn_ctrl_wait = 0;
		gms_sign_in_btn_ctrl_draw = 0;
		gms_sign_in_btn_ctrl_mode = 0;
	}

	/// <summary>
	/// Mode 0 hides the button; any other mode shows it and stores mode - 1.
	/// </summary>
	private void gms_sign_in_btn_ctrl_draw_req(int mode)
	{
		if (mode == 0)
		{
			gms_sign_in_btn_ctrl_draw = 0;
			gms_sign_in_btn_ctrl_mode = 0;
		}
		else
		{
			gms_sign_in_btn_ctrl_draw = 1;
			gms_sign_in_btn_ctrl_mode = mode - 1;
		}
	}

	/// <summary>
	/// Bit 1 of mode registers the key area and handles presses, bit 2 draws the label;
	/// gpg_key_ctrl and gpg_key_draw call it with 1 and 2 respectively.
	/// </summary>
	private void gms_sign_in_btn_ctrl(GameLib app, int mode)
	{
		// キー位置
		int key_dir_num = KEY_DIR_30;	// アチーブメント：KEY_DIR_29
		int pos_x, pos_y;
		int btn_w = 246;
		int btn_h = 84;

		pos_x = -7;
		// Bottom-left placement: 640 - 84 + 13 = 569.
		pos_y = 640 - btn_h + 13;

		// Mask for this key in app.joyTrg.
		long bit = 1L << key_dir_num;
		int str_pos_x;
		int str_pos_y;

		if ((mode & 1) != 0)
		{
			sys_key_req(key_dir_num, pos_x, pos_y, btn_w, btn_h, 1, 1);
		}
		
		if ((mode & 2) != 0)
		{
			// The label sprite follows the current gc_isGameCenterAvailable result: font entry 7
			// when it is false, 10 when it is true.
			if(!gc_isGameCenterAvailable()){
				str_pos_x = 8;
				str_pos_y = 1;
				SprReq(shared_data.sys_tex_font[7],
					str_pos_x + pos_x,
					str_pos_y + pos_y,
					-1,-1,
					-1,-1,
					0,
					0,
					100,
					100,
					0,
					-1,
					0);
			}
			else{
				str_pos_x = 8;
				str_pos_y = 1;
				SprReq(shared_data.sys_tex_font[10],
					str_pos_x + pos_x,
					str_pos_y + pos_y,
					-1,-1,
					-1,-1,
					0,
					0,
					100,
					100,
					0,
					-1,
					0);
			}
		}

		if ((mode & 1) != 0)
		{
			// After a toggle the cooldown is set to 4 and drops by one per call, so the next four
			// calls ignore presses; gc_achivement_ctrl also stays inactive until it is back to 0.
			if (gms_sign_in_btn_ctrl_wait == 0)
			{
				if ((app.joyTrg & bit) != 0)
				{
					snd_req_sub(app, KEY_DIR_10, 1);
					if(!gc_isGameCenterAvailable())
					{
						gc_SignIn();
						app.sys_save[KEY_DIR_ANA_ALL] = 1; //ゲームセンター利用フラグ（ゲームのまとめデータ）
					}
					else
					{
						gc_SignOut();
						app.sys_save[KEY_DIR_ANA_ALL] = 0;
					}
					
					gms_sign_in_btn_ctrl_wait = 4;
					// Persists app.sys_save right after the flag change.
					data_idx_save(app, app.sys_save, 0, 0, 256 + 100 );
				}
			}
			else
			{
				gms_sign_in_btn_ctrl_wait--;
			}

		}
	}

	/// <summary>
	/// The achievement button exists only while gc_isGameCenterAvailable is true. Its key area is
	/// registered only when the sign-in cooldown is 0, and a press sets game_center_access_mode to
	/// 2 and game_center_access to 1.
	/// </summary>
	private void gc_achivement_ctrl(GameLib app, int mode)
	{
		// アチーブメントのキーの部分
		// キー位置
		int key_dir_num = KEY_DIR_29;
		int pos_x, pos_y;
		int btn_w = 110;
		pos_x = 170;
		int btn_h = 84;
		pos_y = 640 - 75;

		long bit = 1L << key_dir_num;


		if ((mode & 1) != 0)
		{
			if (gc_isGameCenterAvailable() && gms_sign_in_btn_ctrl_wait == 0)
			{
				sys_key_req(key_dir_num, pos_x, pos_y, btn_w, btn_h, 1, 1);

				if ((app.joyTrg & bit) != 0)
				{
					snd_req_sub(app, KEY_DIR_10, 1);
					game_center_access_mode = 2;
					game_center_access   = 1;
				}
			}
		}

		if ((mode & 2) != 0)
		{
			if (gc_isGameCenterAvailable())
			{
				// Centres a 90 by 64 sprite in the 110 by 84 button: both offsets are 10, giving
				// (180, 575).
				SprReq(shared_data.sys_tex_font[8],
				       pos_x + (btn_w - 90) / 2,
				       pos_y + (btn_h - 64) / 2, -1, -1, -1, -1, 0, 0, 100, 100, 0, -1, 0);
			}
		}
	}

	private void gpg_key_init(GameLib app)
	{
		gms_sign_in_btn_ctrl_init();
	}

	private void gpg_key_ctrl(GameLib app)
	{
		gms_sign_in_btn_ctrl(app, 1);
		gc_achivement_ctrl(app, 1);
	}

	private void gpg_key_draw(GameLib app)
	{
		gms_sign_in_btn_ctrl(app, 2);
		gc_achivement_ctrl(app, 2);
	}

	//--------- プッシュ ---------//
	private void gcm_start()
	{
		Binding.gcm_start();
	}

	private void gcm_add()
	{
		Binding.gcm_add();
	}

	private void gcm_delete()
	{
		Binding.gcm_delete();
	}

	/// <summary>
	/// Entry 81 of sys_save is the notification setting; a nonzero value registers notifications,
	/// zero removes them.
	/// </summary>
	private void gcm_setting(GameLib app)
	{
		if(app.sys_save[81] != 0)				//通知設定（ゲームのまとめデータ）
		{
			gcm_add();
		}
		else
		{
			gcm_delete();
		}
	}

	private void gcm_alarm(GameLib app)
	{
		if(app.sys_save[81] != 0)				//通知設定（ゲームのまとめデータ）
		{				
			Binding.gcm_alarm();
		}
	}

	// メソッド
	public void g2d_camera_enable()
	{
		// Layers 1 to 7 only; slot 0 is set to null by g2d_init.
		for (int i = 1;i < 8;i++)
		{
			if (gcam_tbl[i] != null)
			{
				gcam_tbl[i].GetComponent<Camera>().enabled = true;
			}
		}
	}

	public void g2d_camera_disable()
	{
		for (int i = 1;i < 8;i++)
		{
			if (gcam_tbl[i] != null)
			{
				gcam_tbl[i].GetComponent<Camera>().enabled = false;
			}
		}
	}

	public void ResetVortex()
	{
		// The Vortex effect is looked up on camera 1 through GetCamera.
		UnityStandardAssets.ImageEffects.Vortex v = GetCamera<UnityStandardAssets.ImageEffects.Vortex>();
		v.angle = 0.0f;
		v.enabled = false;
	}

	public T GetCamera<T>()
	{
		// Always reads layer 1's camera.
		return gcam_tbl[1].GetComponent<T>();
	}

	/// <summary>
	/// Builds seven camera layers. Camera 1 is an existing scene object cleared to black, and
	/// cameras 2 to 7 are created here and clear only depth, so each draws over the layers below.
	/// Every layer gets its own mesh object with shadows, probes and motion vectors off. The method
	/// then preallocates 5000 four-vertex request buffers, the font, and a 10-entry clip stack.
	/// </summary>
	private void g2d_init(int w, int h)
	{
		// A cullingMask of 0 makes the main camera render nothing, leaving all drawing to the
		// layer cameras.
		camera.GetComponent<Camera>().cullingMask = 0;

		gcam_tbl[0] = null;
		for (int i = 1;i < 8;i++)
		{
			if (i == 1)
			{
				// A scene object named "camera 1" must exist, or the next line fails.
				gcam_tbl[i] = GameObject.Find("camera 1");
				gcam_tbl[i].GetComponent<Camera>().clearFlags = CameraClearFlags.SolidColor;
				gcam_tbl[i].GetComponent<Camera>().backgroundColor = new Color(0.0f,0.0f,0.0f);
			}
			else
			{
				gcam_tbl[i] = new GameObject();
				gcam_tbl[i].name = "camera " + i;
				gcam_tbl[i].AddComponent<Camera>();
				gcam_tbl[i].GetComponent<Camera>().clearFlags = CameraClearFlags.Depth;
			}
			gcam_tbl[i].GetComponent<Camera>().allowHDR = false;
			gcam_tbl[i].GetComponent<Camera>().allowMSAA = false;
			gobj2d_tbl[i] = new GameObject();
			gobj2d_tbl[i].name = "mesh " + i;
			gobj2d_tbl[i].AddComponent<MeshFilter>();
			gobj2d_tbl[i].AddComponent<MeshRenderer>();
			MeshRenderer r = gobj2d_tbl[i].GetComponent<MeshRenderer>();
			r.receiveShadows = false;							// Receive Shadows
			r.castShadows = false;								// Cast Shadows
			r.lightProbeUsage = UnityEngine.Rendering.LightProbeUsage.Off;	// Light Probes
			r.reflectionProbeUsage = UnityEngine.Rendering.ReflectionProbeUsage.Off;	// Reflection Probes
			r.motionVectors = false;							// Motion Vectors
			MeshFilter f = gobj2d_tbl[i].GetComponent<MeshFilter>();
			f.mesh = new Mesh();
			layer_zoom[i] = 1.0f;
		}

		mtl_dict = new Dictionary<long, int>();
		mtl_idx = 0;
		for (int i = 0;i < 5000;i++)
		{
			req_vert[i] = new Vector3[4];
			req_uv[i] = new Vector2[4];
			req_col[i] = new Color[4];
		}
		pofs = 0.0f;
		draw_pofs = 0.0f;

		tex_font_init();

		for (int i = 0; i < 10;i++)
		{
			save_clip[i] = new int[4];
		}

		disp_width = w;
		disp_height = h;
		setClip(-screen_ofx,-screen_ofy,screen_width,screen_height);
		save_clip_idx = 0;
		clip_enable_flg = true;
	}

	private void g2d_camera_init(float zoom)
	{
		float minx,miny;
		float view_width, view_height;
		bool appdisp = true;

		// Uses the smaller of the two scale factors so the whole display fits without distortion.
		// For example, a 360 by 640 display on a 1080 by 2400 screen gives scales 3 and 3.75. That
		// picks 3, a 1080 by 1920 view and 240-pixel bands above and below.
		float scale_x = (float)camera.pixelWidth/(float)disp_width;	// 端末のアスペクト比に合わせて歪みをなくす 2013-01-07
		float scale_y = (float)camera.pixelHeight/(float)disp_height;

		gcam.GetComponent<Camera>().depth = cam_layer;
		// Renders only the layer whose number equals cam_layer, matching gobj2d.layer set in
		// g2d_req_init.
		gcam.GetComponent<Camera>().cullingMask = 1 << cam_layer;
		if (scale_x < scale_y)
		{
			view_scale = scale_x;
		}
		else
		{
			view_scale = scale_y;
		}
		view_width = disp_width * view_scale;
		view_height = disp_height * view_scale;
		minx = (camera.pixelWidth - view_width) / 2;		// 表示位置調整
		miny = (camera.pixelHeight - view_height) / 2;		// 表示位置調整
		
		if (appdisp)
		{
			gcam.GetComponent<Camera>().rect = new Rect(
			minx / camera.pixelWidth, 
			miny / camera.pixelHeight, 
			view_width/camera.pixelWidth, 
			view_height/camera.pixelHeight);
			// Zoom 2 halves the visible height, doubling the size of everything.
			gcam.GetComponent<Camera>().orthographicSize = disp_height/2/zoom;
		}
		view_x = minx;
		view_y = miny;
		
		gcam.GetComponent<Camera>().orthographic = true;	// これで正射影になる
		gcam.GetComponent<Camera>().near = 0.3f;
		gcam.GetComponent<Camera>().far = 5001;
		// The camera sits at z 5000 with near 0.3 and far 5001. Requests use their index as z, so
		// up to 5000 requests fall in range. The 0.5 shift lines texel centres up with pixels.
		gcam.GetComponent<Camera>().transform.position = new Vector3(disp_width/2 + 0.5f, disp_height/2 + 0.5f, 5000);

		if (screen_rotate == 0)
		{
			// Quaternion (1,0,0,0) is a 180 degree turn about X, so the camera faces -z and larger
			// y appears lower on screen.
			gcam.GetComponent<Camera>().transform.rotation = new Quaternion(1.0f, 0.0f, 0.0f, 0.0f);	// 180°Ｚ回転
		}
		else
		{
			// Quaternion (0,1,0,0) is a 180 degree turn about Y instead, which keeps y upward and
			// mirrors x.
			gcam.GetComponent<Camera>().transform.rotation = new Quaternion(0.0f, 1.0f, 0.0f, 0.0f);	// 180°Ｙ回転
		}
	}

	/// <summary>
	/// Variant taking an explicit viewport in screen pixels, an ortho height h2 and a view centre
	/// (cx, cy), always using the X-axis flip.
	/// </summary>
	private void g2d_camera_init(float zoom, float x, float y, float w, float h, float w2, float h2, float cx, float cy)
	{
		bool appdisp = true;

		gcam.GetComponent<Camera>().depth = cam_layer;
		gcam.GetComponent<Camera>().cullingMask = 1 << cam_layer;

		if (appdisp)
		{
			gcam.GetComponent<Camera>().rect = new Rect(
					x / camera.pixelWidth, 
					y / camera.pixelHeight, 
					w/camera.pixelWidth, 
					h/camera.pixelHeight);
			gcam.GetComponent<Camera>().orthographicSize = h2/2/zoom;
		}

		gcam.GetComponent<Camera>().orthographic = true;	// これで正射影になる
		gcam.GetComponent<Camera>().near = 0.3f;
		gcam.GetComponent<Camera>().far = 5001;
		gcam.GetComponent<Camera>().transform.position = new Vector3(cx + 0.5f,
				cy + 0.5f, 
				5000);
		gcam.GetComponent<Camera>().transform.rotation = new Quaternion(1.0f, 0.0f, 0.0f, 0.0f);	// 180°Ｚ回転
	}

	/// <summary>
	/// Starts a frame: deactivates every layer and resets both request counters. It also puts
	/// drawing back on layer 1.
	/// </summary>
	public void req_init()
	{
		for (int i = 1;i < 8;i++)
		{
			gcam_tbl[i].SetActiveRecursively(false);
			gobj2d_tbl[i].SetActiveRecursively(false);
		}
		req_cnt = 0;
		g3d_req_cnt = 0;
		cam_layer = 1;
		if (gameLibWork.game_end_flg == 4)
		{
			gameLibWork.game_end_flg = 0;
		}
	}

	/// <summary>
	/// Activates the current layer; req_flush advances cam_layer, so the next call takes the
	/// following layer.
	/// </summary>
	public void g2d_req_init(float zoom)
	{
		gcam = gcam_tbl[cam_layer];
		gobj2d = gobj2d_tbl[cam_layer];
		g2d_camera_init(zoom);
		gobj2d.layer = cam_layer;
		gcam.SetActiveRecursively(true);
		gobj2d.SetActiveRecursively(true);
	}

	public void g2d_req_init(float zoom, float x, float y, float w, float h, float cx, float cy)	// ゆがみを直した組版用 2013-01-07
	{
		gcam = gcam_tbl[cam_layer];
		gobj2d = gobj2d_tbl[cam_layer];
		// Converts a top-origin y into the bottom-origin y a viewport needs; for example, y 100
		// and h 200 become 340.
		y = 640.0f - (y + h);
		g2d_camera_init(zoom, view_x + x * view_scale, view_y + y * view_scale, w * view_scale, h * view_scale, w, h, cx, cy);
		gobj2d.layer = cam_layer;
		gcam.SetActiveRecursively(true);
		gobj2d.SetActiveRecursively(true);
	}
	/// <summary>
	/// Returns 1 when mat_name equals one of the two listed instance names, otherwise 0.
	/// </summary>
	public int KasanMaterialChk(string mat_name)
	{
		int i,len;

		String[] kasan_name = {"mon08_2 (Instance)",
								"mon08_g_2 (Instance)"};
		
		int chk = 0;

		len = kasan_name.Length;
		for (i = 0;i < len;i ++){
			if(kasan_name[i] == mat_name){
				chk = 1;
			}
		}
		return chk;
	}

	/// <summary>
	/// Builds a shader name from the settings; "zw0" appears only when zwrite is 0, and "co" only
	/// for textured materials. For example, zwrite 1, blend 2, bind 1 and combine 0 give
	/// "db2bi1co0". A material is made only for cull 1 with light 0; every other case returns null.
	/// </summary>
	public Material loadMaterial(int properties_idx, int zwrite_idx, int dblend_idx, int cull_idx, int bind_idx, int combine_idx, int light_idx)
	{
		string name = string.Empty;
		Material ret = null;

		if (zwrite_idx == 0)
		{
			name += "zw" + zwrite_idx;
		}
		name += "db" + dblend_idx;
		name += "bi" + bind_idx;
		if (bind_idx == 1)
		{
			name += "co" + combine_idx;
		}

		try
		{
			if (cull_idx == 1 && light_idx == 0)
			{	// 表面のみ描画,ライトなし
				ret = new Material(Shader.Find(name));
			}
		}
		catch (Exception)
		{
		}

		return ret;
	}

	public Material makeMaterial(int properties_idx, int zwrite_idx, int dblend_idx, int cull_idx, int bind_idx, int combine_idx, int light_idx, int tno, int reset_mode)
	{
		Material mat;
		long key;

		// Packs each setting into its own decimal digit and appends the texture slot. For example,
		// zwrite 1, blend 2, cull 1 and bind 1 with texture 5 give 11210 * 1000 + 5 = 11210005.
		key = (long)(properties_idx + zwrite_idx * 10 + dblend_idx * 100 + cull_idx * 1000 + bind_idx * 10000 + combine_idx * 100000 + light_idx * 1000000) * 1000 + tno;
		int idx = -1;

		// A nonzero reset_mode drops the cached entry, keeping its slot index so the material is
		// rebuilt into the same slot.
		if (reset_mode != 0 && mtl_dict.ContainsKey(key))
		{
			idx = mtl_dict[key];
			mtl_tbl[idx] = null;//破棄はおこなっていない
			mtl_dict.Remove(key);
		}

		if (mtl_dict.ContainsKey(key))
		{	// 既にマテリアルで存在するか
			int idx2 = mtl_dict[key];
			mat = mtl_tbl[idx2];
		}
		else
		{
			if (idx == -1)
			{
				// A new key takes the next of the 500 slots.
				mtl_dict.Add(key,mtl_idx);
				mat = mtl_tbl[mtl_idx] = loadMaterial(properties_idx, zwrite_idx, dblend_idx, cull_idx, bind_idx, combine_idx, light_idx);
				mtl_idx++;
			}
			else
			{
				mtl_dict.Add(key,idx);
				mat = mtl_tbl[idx] = loadMaterial(properties_idx, zwrite_idx, dblend_idx, cull_idx, bind_idx, combine_idx, light_idx);
			}
		}

		if (bind_idx == 1)
		{
			// The texture is reassigned on every call, so a cached material follows whatever is
			// currently in that slot.
			mat.mainTexture = tex_tbl[tno];
		}

		return mat;
	}

	/// <summary>
	/// Only marks the object for deletion.
	/// </summary>
	public void deleteGameObjectRec(int no)
	{
		if (GSYS.cobj_data_obj[no] != null)
		{
			cobj_data_del_flg[no] = true;
		}
	}

	/// <summary>
	/// Only marks the texture for deletion; the slot keeps its texture for now.
	/// </summary>
	public void deleteTexRec(int no)
	{
		if (no >= 0 && tex_tbl[no] != null)
		{
			cobj_tex_del_flg[no] = true;
		}
	}	

	private void deleteMaterial()
	{
		for (int i = 0;i < 500;i++)
		{
			if (mtl_tbl[i] != null)
			{
				mtl_tbl[i] = null;//破棄はおこなっていない
			}
		}
	}

	/// <summary>
	/// Turns the queued requests into one mesh for the current layer. In mode 0 requests are sorted
	/// with key bits 0 to 11 holding the index, 12 to 23 the texture, 24 the textured flag and 25
	/// the translucent flag. Untextured then textured, opaque then translucent, and equal textures
	/// end up adjacent. Any other mode keeps submission order.
	/// </summary>
	public void req_flush(int mode)
	{
		int i,j;
		int sort_idx;
		int next_idx = 0;
		int subMeshCount = 0;
		MeshRenderer rend = gobj2d.GetComponent<MeshRenderer>();
		MeshFilter mesh = gobj2d.GetComponent<MeshFilter>();
		Mesh msh = mesh.mesh;
		Vector3[] msh_vertices;
		Vector2[] msh_uv;
		Color[] msh_colors;
		int[][] triangles;
		Material[] mat;
		int tbl_ofs = 0;
		int tbl_cnt = 0;
		int old_material = -1;
		int nidx = 0;
		int num_vert = 0;
		int[] req_vrtnum = new int[1];

		dynamic_font_pos_recalc();

		msh.Clear();

		// メッシュ情報取得
		if (mode == 0)
		{
			req_vrtnum = new int[req_cnt];
			for (i = 0;i < req_cnt;i++)
			{
				int a = 0;
				int draw_flg = (int)(req_flg[i] & KEY_DIR_1);
				int draw_mode = (int)(req_flg[i] & 0xf0);

				for (j = 0;j < req_vcnt[i];j++)
				{
					// Any vertex with alpha below full, or blend mode 16, sets the translucent
					// bit.
					if (req_col[i][j].a != 1.0f)
					{
						a |= 33554432;
						break;
					}
				}
				if (draw_mode == 16)
				{
					a |= 33554432;
				}
				
				if (draw_flg == 1)
				{
					a |= 16777216;
					a |= req_tno[i] << 12;
				}
				a |= i << 0;
				req_vrtnum[i] = a;
			}

			Array.Sort(req_vrtnum);
		}

		// First pass: counts vertices and triangle indices and assigns submeshes. A submesh closes
		// at the last request, when the next request's flags differ, or when a textured request's
		// next has another texture. A quad adds 4 vertices and 6 indices, a triangle 3 and 3.
		for (sort_idx = 0;sort_idx < req_cnt;sort_idx++)
		{
			if (mode == 0)
			{
				i = (req_vrtnum[sort_idx] & 0xfff) >> 0;
				if (sort_idx < req_cnt - 1)
				{
					next_idx = (req_vrtnum[sort_idx + 1] & 0xfff) >> 0;
				}
			}
			else
			{
				i = sort_idx;
				next_idx = sort_idx + 1;
			}

			int draw_flg = (int)(req_flg[i] & KEY_DIR_1);

			req_mtl[i] = subMeshCount;
			tbl_ofs += req_vcnt[i];
			tbl_cnt += (req_vcnt[i] - 2) * 3;
			if (sort_idx == req_cnt - 1 || req_flg[i] != req_flg[next_idx] || (draw_flg == 1 && req_tno[i] != req_tno[next_idx]))
			{
				mtl_tcnt[subMeshCount] = tbl_cnt;
				mtl_flg[subMeshCount] = req_flg[i];
				mtl_tno[subMeshCount] = req_tno[i];
				if (mode == 0)
				{
					// Keeps only the flag bits of the key, dropping index and texture.
					mtl_s[subMeshCount] = req_vrtnum[sort_idx] & 0x7f000000;
				}
				else
				{
					// Unsorted mode treats every submesh as translucent.
					mtl_s[subMeshCount] = 33554432;
				}

				subMeshCount++;
				tbl_cnt = 0;
			}
		}

		msh.subMeshCount = subMeshCount;

		msh_vertices = new Vector3[tbl_ofs];
		msh_uv = new Vector2[tbl_ofs];
		msh_colors = new Color[tbl_ofs];
		triangles = new int[subMeshCount][];
		for (i = 0;i < subMeshCount;i++)
		{
			triangles[i] = new int[mtl_tcnt[i]];
		}
		mat = new Material[subMeshCount];

		for (sort_idx = 0;sort_idx < req_cnt;sort_idx++)
		{
			if (mode == 0)
			{
				i = (req_vrtnum[sort_idx] & 0xfff) >> 0;
			}
			else
			{
				i = sort_idx;
			}

			int draw_flg = (int)(req_flg[i] & KEY_DIR_1);

			// Requests of one submesh are consecutive after the first pass, so the index position
			// restarts only when the submesh changes.
			if (old_material != req_mtl[i])
			{
				num_vert = 0;
				old_material = req_mtl[i];
			}

			for (j = 0;j < req_vcnt[i];j++)
			{
				msh_vertices[nidx + j] = req_vert[i][j];
			}
			// Untextured requests leave their UVs at zero.
			if (draw_flg == 1)
			{
				for (j = 0;j < req_vcnt[i];j++)
				{
					msh_uv[nidx + j] = req_uv[i][j];
				}
			}
			for (j = 0;j < req_vcnt[i];j++)
			{
				msh_colors[nidx + j] = req_col[i][j];
			}

			// Quads are split into triangles (0,1,2) and (2,3,0).
			triangles[old_material][num_vert + 0] = nidx + 0;
			triangles[old_material][num_vert + 1] = nidx + 1;
			triangles[old_material][num_vert + 2] = nidx + 2;
			if (req_vcnt[i] == 4)
			{
				triangles[old_material][num_vert + 3] = nidx + 2;
				triangles[old_material][num_vert + 4] = nidx + 3;
				triangles[old_material][num_vert + 5] = nidx + 0;
			}
			nidx += req_vcnt[i];
			num_vert += (req_vcnt[i] - 2) * 3;
		}
		msh.vertices = msh_vertices;
		msh.uv = msh_uv;
		msh.colors = msh_colors;

		for(i = 0;i < subMeshCount;i++)
		{
			int draw_flg = mtl_flg[i] & KEY_DIR_1;
			int draw_mode = mtl_flg[i] & 0xf0;
			int draw_zcalc = draw_mode >> 4;
			Material spr_mat = null;

			msh.SetTriangles(triangles[i],i);

			int zwrite;
			if ((mtl_s[i] & 33554432) == 0)
			{
				zwrite = 0;
			}
			else
			{
				zwrite = 1;
			}
			if (draw_flg == 1)
			{
				int ld_flg;
				// Slots up to 198 use combine 0; slot 199 and above, where the font atlas lives,
				// use combine 1.
				if (mtl_tno[i] <= 198)
				{
					ld_flg = 0;
				}
				else
				{
					ld_flg = 1;
				}
				spr_mat = makeMaterial(0, zwrite, draw_zcalc, 1, 1, ld_flg, 0, mtl_tno[i], 0);
			}
			else
			{
				spr_mat = makeMaterial(0, zwrite, draw_zcalc, 1, 0, 0, 0, 0, 0);
			}

			mat[i] = spr_mat;
		}

		rend.materials = mat;

		// The layer advances only when something was requested.
		if (req_cnt > 0 || g3d_req_cnt > 0)
		{
			req_cnt = 0;
			g3d_req_cnt = 0;
			cam_layer++;
		}
	}

	/// <summary>
	/// Replaces slot no with an image file decoded through LoadImage. The 4 by 4 size is resized by
	/// the decode. Type 0 uses point filtering and any other type bilinear. Returns no, or -1 if
	/// anything throws.
	/// </summary>
	private int makeTexture(int no, string name, int type)
	{
		int ret = -1;

		try
		{
			deleteTexture(no);
			if (type == 0)
			{
				tex_tbl[no] = new Texture2D(4, 4, TextureFormat.ARGB32, false);
				tex_tbl[no].filterMode = FilterMode.Point;
			}
			else
			{
				tex_tbl[no] = new Texture2D(4, 4, TextureFormat.ARGB32, false);
				tex_tbl[no].filterMode = FilterMode.Bilinear;
			}
			int rd_size;
			tex_tbl[no].LoadImage(sysFile.fread_buff(name, out rd_size, japan));
			cobj_tex_del_flg[no] = false;
			ret = no;

		}
		catch (Exception)
		{
		}
		return ret;
	}

	/// <summary>
	/// Same as the file version but decodes bytes already in memory.
	/// </summary>
	private int makeTexture(int no, byte [] buff, int type)
	{
		int ret = -1;
		
		try
		{
			deleteTexture(no);
			if (type == 0)
			{
				tex_tbl[no] = new Texture2D(4, 4, TextureFormat.ARGB32, false);
				tex_tbl[no].filterMode = FilterMode.Point;
			}
			else
			{
				tex_tbl[no] = new Texture2D(4, 4, TextureFormat.ARGB32, false);
				tex_tbl[no].filterMode = FilterMode.Bilinear;
			}

			tex_tbl[no].LoadImage(buff);
			cobj_tex_del_flg[no] = false;
			ret = no;
		}
		catch (Exception)
		{
		}
		return ret;
	}

	/// <summary>
	/// Reuses the slot of a texture already loaded under tex_name. Otherwise it loads into tex_idx
	/// and records the name, clearing it if the load fails. In both cases the chosen slot is handed
	/// to GSYS.set_material.
	/// </summary>
	private void makeTexture_png_sub(int obj_idx, int tex_idx, string tex_name, int dblend, int flg, int reset_mode)
	{
		int i;
		int find_idx = -1;
		StringBuilder name_sb = new StringBuilder();

		name_sb.Length = 0;
		name_sb.Append(tex_name);
		for (i = 0;i < 200;i++)
		{
			StringBuilder keep_sb = new StringBuilder();
			keep_sb.Append(keep_read_tex_name[i]);
			if (name_sb.Equals(keep_sb))
			{
				find_idx = i;
				break;
			}
		}

		if (find_idx == -1)
		{
			if (makeTexture_png(tex_idx, tex_name, 1) >= 0)
			{
				keep_read_tex_name[tex_idx] = tex_name;
			}
			else
			{
				keep_read_tex_name[tex_idx] = null;
			}
			find_idx = tex_idx;
		}
		GSYS.set_material(obj_idx, find_idx, dblend, flg, reset_mode);
	}

	//-------= AssetBundle対応 =-------//
	private int makeTexture_png(int no, string name, int type)
	{
		int ret = -1;
		// テクスチャアタッチ前に破棄
		try
		{
			deleteTexture2(no);
			//AssetBundle
			string BundlePath = get_data_bundle_name(name);
			if (BundlePath != null)
			{
				AssetBundle bundle = AssetBundle.LoadFromFile(BundlePath);
				tex_tbl[no] = bundle.LoadAsset(name) as Texture2D;
				// Unload(false) frees the bundle but keeps the texture just loaded from it.
				bundle.Unload(false);
				if (tex_tbl[no] == null)
					return -1;
			}
			else
			{
				tex_tbl[no] = Resources.Load(name) as Texture2D;
				if (tex_tbl[no] == null)
					return -1;
			}

			cobj_tex_del_flg[no] = false;
			ret = no;
			
		}
		catch (Exception)
		{
		}
		return ret;
	}

	/// <summary>
	/// For textures made by makeTexture; deleteTexture2 unloads asset-loaded ones instead of
	/// destroying them.
	/// </summary>
	public void deleteTexture(int no)
	{
		if (no >= 0 && tex_tbl[no] != null)
		{
			UnityEngine.Object.Destroy(tex_tbl[no]);
			tex_tbl[no] = null;
		}
	}
	public void deleteTexture2(int no)
	{
		if (no >= 0 && tex_tbl[no] != null)
		{
			Resources.UnloadAsset(tex_tbl[no]);
			tex_tbl[no] = null;
		}
	}
	/// <summary>
	/// Returns 0 for an empty slot or a negative index.
	/// </summary>
	private int tex_getWidth(int no)
	{
		if (no >= 0 && tex_tbl[no] != null)
		{
			return tex_tbl[no].width;
		}
		return 0;
	}

	private int tex_getHeight(int no)
	{
		if (no >= 0 && tex_tbl[no] != null)
		{
			return tex_tbl[no].height;
		}
		return 0;
	}

	private void set_pofs(float ofs)
	{
		pofs = ofs;
	}

	private void set_draw_ofs(float ofx, float ofy)
	{
		draw_ofx = ofx;
		draw_ofy = ofy;
	}

	/// <summary>
	/// With a nonzero mode this does nothing until the font has been started once. Otherwise it
	/// loads font 0 and puts its atlas into texture slot 199.
	/// </summary>
	public void text_font_reload(int mode = 0)
	{
		if (mode != 0 && text_font_start_flg == 0)
		{
			return;
		}
		font_reset_flg = 1;
		text_font_start_flg = 1;
		for (int i = 0;i < 1;i++)
		{
			tex_font_res[i] = null;
			tex_font_res[i] = Resources.Load("font/PixelMplusRegular_" + i) as Font;
			tex_tbl[199 + i] = (Texture2D)tex_font_res[i].material.mainTexture;
		}
	}

	/// <summary>
	/// font_render_flg becomes 1 when 'A' is already in the atlas. While it is 0, the layout
	/// helpers request each character before looking it up.
	/// </summary>
	private void tex_font_init()
	{
		dynamic_font_tex_dict = new Dictionary<int, string>();
		font_str_req_dict = new Dictionary<int, FontStrReqPos>();
		tex_font_st = 0;
		tex_font_ed = 0;

		text_font_reload();

		font_render_flg = 0;
		for (int i = 0; i < 1;i++)
		{
			CharacterInfo fci = new CharacterInfo();
			if (tex_font_res[i].GetCharacterInfo('A',out fci) == true)
			{
				font_render_flg = 1;
				break;
			}
		}
		font_reset_flg = 1;
	}

	private void tex_font_req(string str, float x, float y, Color col)
	{
		int i,j;
		// Glyph sizes are based on 30 units; for example, font_size 24 gives scale 0.8.
		float font_custom_scale = font_size/30.0f;


		// Moves y down to the baseline, 0.9 of a line; at scale 0.8 that is 21.6.
		y += 30.0f * font_custom_scale * 0.9f;

		for (i = 0;i < str.Length;i++)
		{
			if (font_render_flg == 0)
			{
				tex_font_res[0].RequestCharactersInTexture(str.Substring(i,1));
			}

			for (j = 0;j < 1;j++)
			{
				CharacterInfo fci = new CharacterInfo();
				if (tex_font_res[j].GetCharacterInfo(str[i] ,out fci) == true)
				{
					draw_dynamic_str_tex(199, x, y, font_custom_scale,font_custom_scale, col, 0, fci, j);

					// A full-width space (U+3000) advances a whole 30-unit cell instead of its
					// glyph width.
					if (str[i] == 0x3000)
					{
						x += 30.0f * font_custom_scale;
					}
					else
					{
						x += fci.width * font_custom_scale;
					}
					break;
				}
			}
			// j reaches 1 only when no glyph was found, and the pen still advances a full cell.
			if (j >= 1)
			{
				x += 30.0f * font_custom_scale;
			}
		}
	}

	/// <summary>
	/// Sums raw glyph widths, then scales and rounds; characters without glyph info add nothing.
	/// </summary>
	private int str_getWidth(string str)
	{
		int i,j;
		float ret = 0;
		float font_custom_scale = font_size/30.0f;

		for (i = 0;i < str.Length;i++)
		{
			if (font_render_flg == 0)
			{
				tex_font_res[0].RequestCharactersInTexture(str.Substring(i,1));
			}
			for(j = 0;j < 1;j++)
			{
				CharacterInfo fci = new CharacterInfo();
				if (tex_font_res[j].GetCharacterInfo(str[i] ,out fci) == true)
				{
					ret += fci.width;
					break;
				}
			}
		}
		return (int)(ret * font_custom_scale + 0.5f);
	}
	
	private int str_getHeight()
	{
		float font_custom_scale = font_size/30.0f;
		// One line at the current scale; font_size 24 gives 24.
		return (int)(30.0f * font_custom_scale + 0.5f);
	}

	/// <summary>
	/// Adds the draw offset, and sets z to the current request count so later requests sit further
	/// from the camera.
	/// </summary>
	private void set_vert(Vector3[] vert, float x0, float y0, float x1, float y1, float x2, float y2, float x3, float y3)
	{
		vert[0] = new Vector3(x0 + draw_ofx, y0 + draw_ofy, req_cnt);
		vert[1] = new Vector3(x1 + draw_ofx, y1 + draw_ofy, req_cnt);
		vert[2] = new Vector3(x2 + draw_ofx, y2 + draw_ofy, req_cnt);
		vert[3] = new Vector3(x3 + draw_ofx, y3 + draw_ofy, req_cnt);
	}
	
	/// <summary>
	/// Rotates the four vertices by roll degrees around (rcx, rcy) shifted by the draw offset,
	/// keeping z. For example, at roll 90 a point 10 units right of the centre moves to 10 units
	/// lower y.
	/// </summary>
	private void roll_vert(Vector3[] vert, float roll, float rcx, float rcy)
	{
		rcx += draw_ofx;
		rcy += draw_ofy;
		for (int i = 0;i < 4;i++)
		{
			float x = vert[i].x - rcx;
			float y = vert[i].y - rcy;
			float vert_x = (float)(rcx + (x * Math.Cos(toRadians(roll)) + y * Math.Sin(toRadians(roll))));
			float vert_y = (float)(rcy - (x * Math.Sin(toRadians(roll)) - y * Math.Cos(toRadians(roll))));
			vert[i] = new Vector3(vert_x, vert_y, vert[i].z);
		}
	}
}

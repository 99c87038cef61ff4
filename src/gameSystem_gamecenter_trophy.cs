/*
 * Groups the helpers of a game class part: little-endian int packing, Shift-JIS decoding through a
 * table loaded from the "sjis" file, the end and return-to-title dialog, start-screen drawing,
 * screen capture, native plugin calls, and an in-game web view. Achievements are kept as 64-bit
 * arrays (game_center_save for unlocked, game_center_save_trans for reported). trophy_set marks a
 * bit and starts the game_center_ctrl state machine, which reports each pending bit to GSYS and
 * then writes both arrays to a file. notify_ctrl slides queued banners in and out.
 */
using System;
using System.Text;
using System.IO;
using UnityEngine;

public partial class gameSystem
{
	private int get_i_data_buff (byte[] buff, int pos)
	{
		// Reads four bytes at pos as a little-endian int. The top byte is not masked, but it comes
		// from a byte and so is 0..255; shifting it by 24 can set the sign bit. Example: bytes 01
		// 00 00 80 give 0x80000001, which is -2147483647.
		return (int)(((buff [pos    ] & 255)     ) + 
		             ((buff [pos + 1] & 255) <<  8) + 
		             ((buff [pos + 2] & 255) << 16) + 
		             ((buff [pos + 3]      ) << 24));
	}
	private void set_i_data_buff (int data, byte[] buff, int pos)
	{
		// Inverse of get_i_data_buff: writes the low byte first. Example: 0x12345678 is written as
		// 78 56 34 12 at pos..pos+3.
		int i;
		for (i = 0; i < 4; i++) {
			buff [pos + i] = (byte)((data >> (i * 8)) & 255);
		}
	}
	private float toRadians (float f)
	{
		// Converts degrees to radians in double precision before narrowing, so 180 gives PI as a
		// float.
		return (float)((double)(f) * Math.PI / 180);
	}
	private int j_abs (int num)
	{
		if (num < 0) {
			num *= -1; // "<0"チェック //
		}
		return num;
	}

	public void sjis_tbl_set ()
	{
		int i;
		int j = 0;
		int len;
		byte[] tmp;
		StringBuilder sb;
		int sjis = 0;
		char uni_c = '\0';
		

		// The file is read as text of hexadecimal tokens separated by tab, CR or LF. Tokens
		// alternate: a Shift-JIS code, then the Unicode char it maps to, and each pair goes into
		// uni.
		tmp = sysFile.fread_buff ("sjis", out len, true);
		sb = new StringBuilder ();

		for (i = 0; i < len; i++) {
			// Runs of several separators add nothing, because a token is handled only when sb
			// holds text.
			if (tmp [i] != 9 && tmp [i] != 13 && tmp [i] != 10) {
				sb.Append ((char)tmp [i]);
			} else {
				if (sb.Length > 0) {
					if (j == 0) {
						// Convert.ToInt32 with base 16 throws on a token that is not hexadecimal.
						// Example: the tokens "41" then "41" map key 0x41 to 'A'.
						sjis = Convert.ToInt32 (sb.ToString (), 16);
						j = 1;
					} else {
						uni_c = (char)Convert.ToInt32 (sb.ToString (), 16);
						uni.Add (sjis, uni_c);
						j = 0;
					}
					sb.Length = 0;
				}
			}
		}
		// A last token with no separator after it is taken as the Unicode half of a pair with the
		// code read before it.
		if (sb.Length > 0) {
			uni_c = (char)Convert.ToInt32 (sb.ToString (), 16);
			uni.Add (sjis, uni_c);
		}
	}
	private string sjis_to_unicode (sbyte[] buff, int start, int length)
	{
		int i;
		int sjis;
		byte c, c2;
		StringBuilder s;
		string ss;
		s = new StringBuilder ();
		
		// Stops at length bytes or at the end of buff, whichever comes first.
		for (i = 0; i < length && (start + i) < buff.Length; i++) {
			c = (byte)buff [start + i];
			// A lead byte in 0x80-0x9F or 0xE0-0xFF begins a two-byte character, and the next byte
			// is consumed with it. Example: 0x82 then 0xA0 give the key 0x82A0. A code missing
			// from uni is dropped from the output.
			if (c >= 128 && (c < 160 || c >= 224)) {
				//2バイト文字
				c2 = (byte)buff [start + i + 1];
				i++;
				
				sjis = c << 8 | c2;
				if (uni.ContainsKey (sjis)) {
					char a = (char)uni [sjis];
					s.Append (a);
				}
			} else {
				//1バイト文字
				sjis = c;
				if (uni.ContainsKey (sjis)) {
					s.Append (uni [sjis]);
				}
			}
		}
		ss = s.ToString ();
		return ss;
	}




/// -------------------------------------------------- /// 
/// -------------------		終了選択　 -------------- /// 
/// -------------------------------------------------- /// 
private void draw_end_dialog (gameSystem.GameLib app)
{
	int i, x, y, w;
	int yy;
	int rr = 0;

	// game_end_flg steps the dialog. On the frame it is 2, the news window is closed, the cursor
	// starts on index 1 and the flag becomes 3 without drawing. At 3 or 4 the dialog is drawn and
	// handles input. At 5 the exit effect plays.
	if (gameLibWork.game_end_flg == 2) {
		news_window_release ();
		gameLibWork.end_idx = 1;
		icade_key_csr_init ();
	}

	if (gameLibWork.game_end_flg >= 2) {
		app.sysTim++;
		// curTim cycles 0, 1, 2 as sysTim counts frames.
		app.curTim = (sbyte)(app.sysTim % 3);
		if (gameLibWork.game_end_flg > 2) {
			setFont (0, 16);
			__setColor (app, 0);
			_fillRect (0, 0, 960, 640);
			
			w = 150;
			yy = 90;

			window_draw (app, 8, 205, 944, 230, 1, 2, 100, 100);
			
			app.end_idx = (byte)icade_key_csr_get (app.end_idx);
			
			setFont (0, 16);
			__setColor (app, 0xffffff);
			// In phases 5, 6 and 7 the question is whether to end the game, and confirming quits
			// the application. In any other phase it asks whether to return to the title.
			if (app.gamPha == 7 || app.gamPha == 5 || app.gamPha == 6) {
				if (japan) {
					drawString_sub (app, "ゲームを終了しますか？", 480, 220, 8 | 1);
				} else {
					drawString_sub (app, "End game?", 480, 220, 8 | 1);
				}
			} else {
				if (japan) {
					drawString_sub (app, "タイトルに戻りますか？", 480, 220, 8 | 1);
				} else {
					drawString_sub (app, "Return to title?", 480, 220, 8 | 1);
				}
				__setColor (app, 0xff0000);
			}
			
			
			setFont (0, 16);
			// Index 0 is the confirming choice. It is drawn one step of sel_btn_pos_tbl[1,2] to
			// the right of index 1, with label ask_str[1-i] and key tag 14+i.
			for (i = 0; i < 2; i++) {
				x = 1;
				y = 4;
				
				__setColor (app, 0xffffff);
				setHutiColor (app, 0);
				// The highlight shows only on the cursor's button, and only while
				// sys_save[KEY_DIR_17] is nonzero.
				if (i == app.end_idx && app.sys_save [KEY_DIR_17] != 0) {
					x |= 4;
					y |= 0x4000; /* FONT_COL_SEL */
					__setColor (app, 0xffff00);
				}
				sys_key_req_num_tag (i, (byte)1);

				draw_win_cur_area (app,
					8 + sel_btn_pos_tbl [1, 0] + ((1 - i) * sel_btn_pos_tbl [1, 2]),
					328,
					(int)sel_btn_pos_tbl [1, 1],
					70,
					y, 1, 100, 14 + i);

				if (japan) {
					drawString_sub_key (app, ask_str [1 - i], 8 + sel_btn_pos_tbl [1, 0] + (1 - i) * sel_btn_pos_tbl [1, 2] + sel_btn_pos_tbl [1, 1] / 2, 347, x, 14 + i);
				} else {
					drawString_sub_key (app, e_ask_str [1 - i], 8 + sel_btn_pos_tbl [1, 0] + (1 - i) * sel_btn_pos_tbl [1, 2] + sel_btn_pos_tbl [1, 1] / 2, 347, x, 14 + i);
				}
			}
			if (app.game_end_flg != 5) {
				// 49152 is 0xC000, bits 14 and 15 of the released-key mask. get_sc_key_idx turns
				// them into a button index.
				if ((app.joyOldOffTrg & 49152) != 0) {
					i = get_sc_key_idx (app.joyOldOffTrg & 49152);
					if (app.end_idx != (byte)i) {
						app.end_idx = (byte)i;
						icade_key_csr_set (app.end_idx);
						// Outside touch mode, the first press on an unselected button only moves
						// the cursor and plays sound 9; rr then blocks confirmation on that frame.
						// In touch mode rr stays 0, so the same tap also confirms.
						if (touch_mode == 0) {
							snd_req_sub (app, 9, 1);
							rr = 1; /* reqok */					
						}
					}
					if (app.end_idx == i && rr == 0) {
						snd_req_sub (app, 10, 1);
						if (i == 0) {
							// On leaving a battle the frame rate is reset, and btl_shouhi_agp_num
							// is credited back through kakin_dat_add. It is then zeroed so the
							// amount is not credited twice.
							if (app.battle_flg) {
								GSYS.set_fps (Glb.Def.FPS); /* FPSリセット */
								if (app.btl_shouhi_agp_num != 0) {
									kakin_dat_add (app, app.btl_shouhi_agp_num, 1);
									kakin_point_update (app);
									app.btl_shouhi_agp_num = 0;
								}
							}
							if (app.gamPha == 7 || app.gamPha == 5 || app.gamPha == 6) {
								Application.Quit ();
							} else {
								// Returning to title starts effect 14 and sets flag 5. The else
								// branch below then runs the effect until it signals completion.
								efe_set (app, 14, 5, (sbyte)0, (sbyte)0, 0);
								app.game_end_flg = 5;
							}
						} else {
							// Declining sets flag 4. In phase 7 the key work and cursor position
							// are restored.
							app.game_end_flg = 4;
							if (app.gamPha == 7) {
								sys_key_work_init ();
								check_dem_key_csr_pos_set (app.selNum, -1);
							}
						}
					}
				}
			} else {
				disp_efe_ctrl (app);
				// Bit 128 of efe_draw_flg marks the end of the effect. The screen is then cleared
				// to black, the menu is reset if open, and the game goes to phase 5 with flag 4.
				if ((app.efe_draw_flg & 128) != 0) {
					__setColor (app, 0);
					_fillRect (0, 0, 960, 640);
					if (app.mnuFlg != 0) {
						menu_work_init ();
					}
					app.gamPha = 5;
					app.game_end_flg = 4;
					app.efe_draw_flg = 0;
				} else {
					efe_draw (app);
				}
			}
		} else {
			gameLibWork.game_end_flg = 3;
		}
	}
}

	float draw_pofs = 0;
	private void set_draw_pofs( float _pofs )
	{
		draw_pofs = _pofs;
	}

	public void init_start_draw (int mode)
	{
		// A nonzero mode draws texture slot 11 over black, stretched to 1136x768 from (-88,-64).
		// Mode 0 draws the start image over white. Clipping is turned off while drawing so the
		// negative offsets can reach past the game area.
		if (mode != 0) {
			__setColor (gameLibWork, 0);
			_fillRect (0, 0, 960, 640);
			clip_enable_flg = false;
        
			SprReqSubF (shared_data.sys_tex_font[11], -88, -64, -1, -1, -1, -1, 0, 0, 1136f/Iget_image_width(shared_data.sys_tex_font[11]), 768f/Iget_image_height(shared_data.sys_tex_font[11]), 0, -1, 0, 100, 100);
			clip_enable_flg = true;
		} else {
			__setColor (gameLibWork, 0xffffff);
			_fillRect (0, 0, 960, 640);
			clip_enable_flg = false;
        
			SprReqSubF (shared_data.sys_tex_font[SYS_TEXB_START_IMG], -88, 0, -1, -1, -1, -1, 0, 0, 1.109375f, 1.25f, 0, -1, 0, 100, 100);
			clip_enable_flg = true;
		}
	}
	public void init_start_end ()
	{
		// Frees both start textures and sets their slots to -1, the value other code checks as
		// "not loaded".
		deleteTexture2 (shared_data.sys_tex_font [11]);
		shared_data.sys_tex_font [11] = -1;

		deleteTexture2 (shared_data.sys_tex_font [SYS_TEXB_START_IMG]);
		shared_data.sys_tex_font [SYS_TEXB_START_IMG] = -1;
		GSYS.res_unload_req_flg = 1;
	}

	public void play_movie (string fname)
	{
		// mv_req_flg is raised before playback starts. A nonzero mv_nexus_flg chooses Fill, which
		// stretches the movie, over AspectFill. CancelOnInput lets a touch end the movie.
		Glb.Wk.mv_req_flg = 1;

		if (Glb.Wk.mv_nexus_flg == 0) {
			Handheld.PlayFullScreenMovie (fname, Color.black, FullScreenMovieControlMode.CancelOnInput, FullScreenMovieScalingMode.AspectFill);
		} else {
			Handheld.PlayFullScreenMovie (fname, Color.black, FullScreenMovieControlMode.CancelOnInput, FullScreenMovieScalingMode.Fill);
		}
	}

	/////////////////////////////////////////
	///	スクリーンキャプチャ
	/////////////////////////////////////////

	public void screen_capture (  )
	{
		Texture2D tex = new Texture2D( camera.pixelWidth, camera.pixelHeight, TextureFormat.ARGB32, false);

		// ReadPixels copies from the active render target into the new texture. Apply uploads it,
		// and the result replaces tex_tbl[198].
		tex.ReadPixels (new Rect (0, 0, camera.pixelWidth, camera.pixelHeight), 0, 0);
		tex.Apply ();

		tex_tbl [198] = tex;
	}

	////////////////////////////

	public void capture_draw_start (  )
	{
		// Sets gcam to the full viewport. The orthographic size is half the pixel height and the
		// camera sits at the screen center, so one world unit equals one screen pixel while
		// capturing.
		gcam.GetComponent<Camera>().rect = new Rect (0, 0, 1, 1);
		gcam.GetComponent<Camera>().orthographicSize = camera.pixelHeight / 2f;
		gcam.GetComponent<Camera>().transform.position = new Vector3 (camera.pixelWidth / 2f, camera.pixelHeight / 2f, 5000.0f);

		setClip2 (0, 0, camera.pixelWidth, camera.pixelHeight);
	}

	public void capture_draw_end (  )
	{
		float sx, sy, w, h;
		int dx = 0;

		req_flush (1);
		g2d_req_init (layer_zoom [cam_layer]);

		// Restores the letterboxed view: the game area scaled by view_scale and centered. Example:
		// pixelWidth 1136, screen_width 960, view_scale 1 give sx 88 and a viewport x of 88/1136.
		w = screen_width * view_scale;
		h = screen_height * view_scale;

		sx = (camera.pixelWidth - w) / 2;
		sy = (camera.pixelHeight - h) / 2;

		gcam.GetComponent<Camera>().rect = new Rect ((sx / camera.pixelWidth), (sy / camera.pixelHeight), (w / camera.pixelWidth), (h / camera.pixelHeight));
		gcam.GetComponent<Camera>().orthographicSize = Convert.ToSingle (screen_height / 2);
		gcam.GetComponent<Camera>().transform.position = new Vector3 (Convert.ToSingle (screen_width / 2), Convert.ToSingle (screen_height / 2), 5000.0f);

		setClip (dx, 0, screen_width, screen_height);
	}

	public void screen_capture_delete (  )
	{
		tex_tbl [198] = null;
	}
	
	/////////////////////////////////////////
	/// クラック判定
	/////////////////////////////////////////
	private int crack_chk (  )
	{
		int status;
		
		// The plugin session is opened before the check and closed after it. Binding's status is
		// returned unchanged.
		Binding.priritec_plugin_reset ();
		
		status = Binding.crack_chk ();
		
		Binding.priritec_plugin_end ();
		
		return status;
	}
	
	/////////////////////////////////////////
	/// Xplay判定
	/////////////////////////////////////////
	private int xplay_chk (  )
	{
		int flg;
		
		flg = Binding.xplay_chk ();
		
		return flg;
	}
	
	/////////////////////////////////////////
	/// Xplayキー判定
	/////////////////////////////////////////
	private int xplay_key_chk (  )
	{
		int flg;
		
		flg = Binding.xplay_key_chk ();
		
		return flg;
	}
	
	/////////////////////////////////////////
	/// ネットワーク接続チェック
	/////////////////////////////////////////
	
	private bool network_act_chk ( int mode )
	{
		// Only mode 0 asks the plugin again. Any other mode returns the value cached by the last
		// mode-0 call.
		if (mode == 0) {
			network_act = Binding.netWorkCheck ();
		}
		
		return network_act;
	}
	
	/////////////////////////////////////////
	/// ブラウザ通信機能
	/////////////////////////////////////////
	
	private int jump_web_page2 ( string url, string err_url )
	{
		int status;
		
		// Same reset, call, end bracket as crack_chk around the browser jump.
		Binding.priritec_plugin_reset ();
		status = Binding.jump_web_page2 (url, err_url);
		Binding.priritec_plugin_end ();
		
		return status;
	}

	// お問い合わせリクエスト
	private void otoiawase_req()
	{
		Binding.priritec_plugin_reset ();
		Binding.otoiawase_req ("YOUR_INQUIRY_APP_ID");
		Binding.priritec_plugin_end ();
	}
	
	
	// ニュースウィンドウ表示

	private void news_window_init()
	{
		news_flg = 0;
	}

	private void news_window_ctrl()
	{
		// ニュースウィンドウ表示		
		if (news_flg == 0) {
			int ps_x,ps_y;
			ps_x = (int)(view_x + 4);
			// Placed 4 pixels right of view_x and 100 pixels above the bottom of the camera's
			// pixel area.
			ps_y = camera.pixelHeight - 100; // タイトル下に出す
			
			news_flg = 1;
			
			Binding.priritec_plugin_reset ();
			Binding.news_req(ps_x, ps_y);
		}
	}

	public void news_window_release()
	{
		// Does nothing unless a window was opened, so it can be called every time the end dialog
		// opens.
		if (news_flg != 0) {
			Binding.news_release();
			Binding.priritec_plugin_end ();
			news_flg = 0;
		}
	}

	/////////////////////////////////////////
	///	WEB　VIEW表示
	/////////////////////////////////////////

	private int web_view_ctrl( gameSystem.GameLib app )	// 終了リクエストならTRUE
	{
		int wc = 0;

		// Phase 0 is idle. Phase 1 checks the network and opens the view (phase 2) or shows the
		// offline panel (phase 3). Both waiting phases close on SOFT1. The return is 1 only on the
		// frame the view closes.
		switch (web_view_ctrl_pha) {
		case 0:
			break;
		case 1:
			if (network_act_chk (0) == true) {
				GSYS.webViewReq (web_view_url, web_view_ml, web_view_mt, web_view_mr, web_view_md);
				web_view_ctrl_pha = 2;
			} else {
				web_view_ctrl_pha = 3;
			}
			break;
		case 2:
			if ((app.joyTrg & _KEY_DIR_SOFT1) != 0) {
				GSYS.webViewExit ();
				wc = 1;
				web_view_ctrl_pha = 0;

			} else
			if (Input.GetKeyDown(KeyCode.PageUp) || Input.GetKeyDown(KeyCode.UpArrow) ) {
				GSYS.webViewPageUp (  );
			} else
			if (Input.GetKeyDown(KeyCode.PageDown) || Input.GetKeyDown(KeyCode.DownArrow) ) {
				GSYS.webViewPageDown (  );
			}

			break;
		case 3:
			// オフラインエラー 
			if ((app.joyTrg & _KEY_DIR_SOFT1) != 0) {
				GSYS.webViewExit ();
				wc = 1;
				web_view_ctrl_pha = 0;
			}
			break;
		default:
			break;
		}
		return wc;
	}

	private void web_view_ctrl_draw( gameSystem.GameLib app )
	{
		int x,y,w,h;
		int b = 10; // フチ
		// The dark backdrop is 10 pixels larger than the window on each side. 0x99000000 gives it
		// an alpha of 0x99.
		w = web_view_window_w + b*2;
		h = web_view_window_h + b*2;
		x = web_view_window_x - b;
		y = web_view_window_y - b;

		fillRectRGB ( x, y, w, h, unchecked((int)0x99000000), 0, 1 );

		switch (web_view_ctrl_pha) {
		case 3:
			// In the offline phase a white panel covers the window area, and the message is
			// centered 32 pixels above the panel's middle.
			b = 32;
			w = web_view_window_w;
			h = web_view_window_h;
			x = web_view_window_x;
			y = web_view_window_y;
			__setColor (app, 0xffffff);
			fillRect (x, y, w, h);

			__setColor (app, 0);
			drawStringCenter ("通信できませんでした。通信状況をご確認ください。", 960/2, y + h/2 - b);
			break;
		default:
			break;
		}
	}

	private void web_view_req( string url, int mx, int my, int mw, int mh )
	{
		int ml,mt,mr,md, ew,eh;

		float view_bairitu;
		float sw = Glb.Wk.main_camear.pixelWidth;
		float sh = Glb.Wk.main_camear.pixelHeight;
		float zw,zh;
		float sdx,sdy;


		ew = screen_width;
		eh = screen_height;

		view_bairitu = view_scale;

		// Turns a rectangle in game coordinates into pixel margins from each edge of the camera.
		// ml, mt, mr and md are the left, top, right and bottom margins. sdx and sdy are the
		// letterbox offsets, clamped at 0.
		zw = (float)Math.Round( ew * view_bairitu );
		zh = (float)Math.Round( eh * view_bairitu );

		sdx = (sw - zw) / 2;
		if (sdx < 0) sdx = 0;
		sdy = (sh - zh) / 2;
		if (sdy < 0) sdy = 0;

		// mlは640ラインから何ドット目か
		zw = (float)Math.Round( mx * view_bairitu );
		zh = (float)Math.Round( (my + screen_ofy) * view_bairitu );
		ml = (int)(zw + sdx);
		mt = (int)(zh + sdy);
		
		zw = (float)Math.Round( (mx + mw) * view_bairitu );
		zh = (float)Math.Round( (my + mh + screen_ofy) * view_bairitu );
		// Example: a 960x640 game area, view_scale 1.5 and a 1600x960 camera give sdx 80. A
		// rectangle at x 100, y 50, size 200x100 (screen_ofy 0) gives ml 230, mt 75, mr
		// 1600-530=1070 and md 960-225=735.
		mr = (int)(sw - (zw + sdx));
		md = (int)(sh - (zh + sdy));

		web_view_window_x = mx + -screen_ofx;
		web_view_window_y = my;
		web_view_window_w = mw;
		web_view_window_h = mh;

		web_view_url = url;
		web_view_ml = ml;
		web_view_mt = mt;
		web_view_mr = mr;
		web_view_md = md;

		// Phase 1 makes the next web_view_ctrl call check the network and open the view with these
		// margins.
		web_view_ctrl_pha = 1;

	}

	private void web_view_exit (  )
	{
		GSYS.webViewExit (  );
	}

	private void web_view_pageUp (  )
	{
		GSYS.webViewPageUp (  );
	}

	private void web_view_pageDown (  )
	{
		GSYS.webViewPageDown (  );
	}




	
	////////////////////////////////
	/////	ゲームセンター
	////////////////////////////////

	private void game_center_ctrl_init( gameSystem.GameLib app )
	{
		game_center_access = 0;
		game_center_chk_timer = 0;
		gc_authenticateLocalPlayer_result = 0;
		
		code_trophy_num = 0;
		
		// If loading returns 0 or less, the 8 bytes (64 bits) of both arrays are cleared. The back
		// copies then mirror whatever is in use.
		if (game_center_data_load () <= 0) {
			for (int i = 0; i < 256 / 32; i ++) {
				game_center_save [i] = 0;
				game_center_save_trans [i] = 0;
			}
		}

		Buffer.BlockCopy (game_center_save, 0, game_center_save_back, 0, game_center_save.Length);
		Buffer.BlockCopy (game_center_save_trans, 0, game_center_save_back_trans, 0, game_center_save_trans.Length);
		
		// Lets gc_resign_in_chk try one sign-in again after each init.
		gc_signin_chk_flg = 0;
	}
	
	/// <summary>
	/// Advances one step per call and returns 1 while busy. While active, not_flip_cnt is held at
	/// 2. "break" leaves only the switch: when ret is 1 the do-while runs the achievement states
	/// again in the same call.
	/// </summary>
	private int game_center_ctrl( gameSystem.GameLib app )
	{
		int ret;

		do {
			ret = 0;

			if (game_center_access == 0) break;

			app.not_flip_cnt = 2;

			switch (game_center_access) {
			// The extra step delays the availability check by one frame.
			case 1:
				game_center_access = 2;
				return 1;
				
			case 2:
				game_center_chk_timer = 0; // 初回のみのチェック用 //
				game_center_access = 3;
				bool GameCenter_IsAvailable = gc_isGameCenterAvailable ();
				// If the service is unavailable, the error path 6, 7, 5 runs, taking one frame per
				// step before going idle.
				if (GameCenter_IsAvailable == false) {
					// 利用できないプレーヤー
					game_center_access = 6;
				} else {
					gc_authenticateLocalPlayer_result = 1;
				}
				return 1;

			case 3:
				game_center_chk_timer++;
				// A result of -1 is waited on only while the timer is below 2. After that, -1 or 0
				// is treated as failure.
				if (game_center_chk_timer < 2 && gc_authenticateLocalPlayer_result == -1) {
					return 1;
				}
				
				if (gc_authenticateLocalPlayer_result == -1 || gc_authenticateLocalPlayer_result == 0) {
					game_center_access = 6;
				} else {
					game_center_access = 4;
				}
				return 1;

			case 4:
				// Reporting works on the back copies, so the live arrays change only after all 16
				// indices have been handled.
				System.Buffer.BlockCopy (game_center_save, 0, game_center_save_back, 0, game_center_save.Length);
				System.Buffer.BlockCopy (game_center_save_trans, 0, game_center_save_back_trans, 0, game_center_save_trans.Length);
				
				loop_trophy = 0;
				idx_trophy = 0;
				game_center_access = 11;
				return 1;

			case 11:
			case 12:
				if (game_center_access == 11) {
					// Mode 2 returns an ID only when the bit is set in the back save array, and it
					// also marks that bit in the back trans array. With no ID, the result is
					// forced to 1 so the index still moves on.
					string achiveId = trophy_id_chk_trans (game_center_save_back, game_center_save_back_trans, loop_trophy, idx_trophy, 2);
					if (achiveId != null) {
						string ach = achiveId;
						if (ach != null) {
							gc_reportAchievement (100.0f, ach);
						} else {
							game_center_access = 6;
						}
					} else {
						gc_authenticateLocalPlayer_result = 1;
					}
					game_center_access = 12;
				}

				if (gc_authenticateLocalPlayer_result == -1) {
					return 1;
				}

				{
				// Only numbers 0 to 15 under loop_trophy are checked. At 16 the back copies are
				// written back, saved, and the state goes to 8.
				int localPlayer = gc_authenticateLocalPlayer_result;
				if (localPlayer == 1) {
					ret = 1;
					game_center_access = 11;
					idx_trophy ++;
					if (idx_trophy >= 16) {
						System.Buffer.BlockCopy (game_center_save_back, 0, game_center_save, 0, game_center_save.Length);
						System.Buffer.BlockCopy (game_center_save_back_trans, 0, game_center_save_trans, 0, game_center_save_trans.Length);
						game_center_data_save ();
						game_center_access = 8;
						gc_authenticateLocalPlayer_result = 1;
					}
				} else {
					game_center_access = 6;
				}
				}
				break;

			case 8:
				if (gc_authenticateLocalPlayer_result == -1) {
					return 1;
				}
				game_center_access = 10;
				return 1;

			case 10:
			case 9:
				if (game_center_access == 10) {
					game_center_access = 9;
				}
				// access_mode 1 opens the leaderboard and 2 the achievement list. Mode 0, which
				// the notify path sets, shows neither.
				if (gc_authenticateLocalPlayer_result == 1) {
					if (game_center_access_mode == 1) {
						gc_showLeaderboard ();
					} else if (game_center_access_mode == 2) {
						gc_showTrophyboard ();
					}
					game_center_access = 5;
				} else {
					game_center_access = 6;
				}
				return 1;

			case 6:
				game_center_access = 7;
				return 1;

			case 7:
				game_center_access = 5;
				return 1;
				
			case 5:
				game_center_access = 0;
				return 1;
			}
		} while (ret == 1);

		return 0;
	}

	////////////////////////////////
	/////	ゲームセンター（呼び出し変更版）
	////////////////////////////////

	private bool gc_isGameCenterAvailable ()
	{
		return GSYS.gpg_stat_chk ();
	}


	private void gc_resign_in_chk( gameSystem.GameLib app )
	{
		// Runs once per game_center_ctrl_init. If the service is not yet available, one sign-in is
		// started.
		if (gc_signin_chk_flg == 0) {
			gc_signin_chk_flg = 1;
			// サインインチェック
			if (gc_isGameCenterAvailable () == false) {
				// まだログインしてなかったら、リトライしたら成功するかもしれないらしいので連打
				gc_SignIn ();
			}
		}
	}
	

	// サインイン
	private void gc_SignIn () 
	{
		GSYS.gpg_sign_in ();
	}

	// サインインアウト
	private void gc_SignOut () 
	{
		GSYS.gpg_sign_out ();
	}

	// iOSのような選択肢はとりえいないから、GPGSではLeader***はやらない。
	private void gc_reportScore (long score, string category)
	{
	}
	
	private void gc_reportAchievement (float percent, string identifier)
	{
		// Sets gc_authenticateLocalPlayer_result, which states 11 and 12 read: 0 on failure, 1
		// after the achievement is sent at the given percent.
		if (gc_isGameCenterAvailable () == false) {
			gc_authenticateLocalPlayer_result = 0; // エラー
			return;
		}

		GSYS.gpg_achievement_set (identifier, percent);
		gc_authenticateLocalPlayer_result = 1;
	}
	
	private void gc_resetAchievement ()
	{
	}
	
	private void gc_notifyAchievement (string title, string message)
	{
		// title and message are not used. The call only starts the report sequence in mode 0,
		// which shows no board.
		game_center_access_mode = 0;
		game_center_access = 1;
	}
	
	private void gc_showLeaderboard ()
	{
	}
	
	private void gc_showTrophyboard ()
	{
		GSYS.gpg_achievement_show ();
	}
	
	private int bit_data_get (sbyte[] bdat, int num, int len )
	{
		int cnt = 0;
		
		// Bits are stored low bit first in each byte. Example: num 10 is byte 1 with mask 4. Any
		// num at or above len reads as 0.
		if (num < len) {
			int idx = num / 8;
			int bit = (1 << (num & 7));
			
			if ((bdat [idx] & bit) != 0) {
				cnt = 1;
			}
		}

		return cnt;
	}
	
	private void bit_data_set (sbyte[] bdat, int num, int len, int setDat )
	{
		if (num < len) {
			int idx = num / 8;
			int bit = (1 << (num & 7));
			
			if (setDat != 0) {
				// Uses the same bit layout as bit_data_get. For bit 7 the mask is cast to sbyte as
				// -128, which still sets only that bit.
				bdat [idx] |= (sbyte)(bit);
			} else {
				bdat [idx] &= (sbyte)(~bit);
			}
		}
	}

	private int bit_data_cnt_get (sbyte[] bdat, int chk, int len )
	{
		int i, j = 0;
		
		for (i = 0; i < len; i ++) {
			int idx = i / 8;
			int bit = (1 << (i & 7));
			
			// A nonzero chk counts set bits among the first len bits. Zero counts clear bits.
			if (chk != 0) {
				if ((bdat [idx] & bit) != 0) j ++;
			} else {
				if ((bdat [idx] & bit) == 0) j ++;
			}
		}
		return j;
	}


	/////////////////////////////
	// トロフィーセット
	/////////////////////////////

	private void scr_trophy_set( gameSystem.GameLib app, int mode, int num )
	{
		// cs is the constant 1, so every call goes to trophy_set.
		int cs = 1;
		if (cs != 0) {
			trophy_set (app, mode, num);
		}
	}

	private bool trophy_trans_chk (gameSystem.GameLib app )
	{
		int i, j;
		bool ret = false;
		
		// 8*256/32 is 64 bits. The result is true if any achievement is unlocked but not yet
		// marked as reported.
		for (i = 0; i < (8 * 256/32); i ++) {
			j = bit_data_get (game_center_save, i, (8 * 256/32));
			if (j == 1 && bit_data_get (game_center_save_trans, i, (8 * 256/32)) == 0) {
				ret = true;
				break;
			}
		}
		
		return ret;
	}
	
	private void trophy_set( gameSystem.GameLib app , int mode, int num )
	{
		trophy_set_sub (app, mode, num, 0);
		
		// Starts a report sequence only when something is pending, so setting a trophy that is
		// already reported starts nothing.
		if (trophy_trans_chk (app)) {
			game_center_access_mode = 0;
			game_center_access = 1;
		}
	}

	
	private int trophy_set_sub (gameSystem.GameLib app, int mode, int num, int reset)
	{
		int i;
		int mode_start = -1, num_start = -1;

		i = 0;
		
		// Only mode 0 is accepted. Any other mode returns 0 and changes nothing.
		if (mode >= 0 && mode < 1) {
			mode_start = mode;
			num_start = num;
		}

		if (mode_start != -1) {
			// Mode 3 looks the entry up whatever its bit is. A number not in trophy_tbl returns 0.
			if (trophy_id_chk_trans (game_center_save, null, mode, num_start, 3) == null) {
				return i;
			}
			int flg = bit_data_get (game_center_save, num_start, (8 * 256/32));
			// With reset, the bit is cleared, and 1 is returned only if it had been set. Otherwise
			// 1 is always returned.
			if (reset != 0) {
				if (flg != 0) {
					i = 1;
					flg = 0;
				}
			} else {
				i = 1;
				// The banner is requested only on the first unlock, while the bit is still clear.
				if (trophy_id_chk_trans (game_center_save, null, mode, num_start, 0) != null &&
				    flg == 0) {
					string[] NcTitle = new string[1];
					string[] NcMsg = new string[1];
					notify_achievement_msg_get (mode, num_start, NcTitle, NcMsg);
					gc_notifyAchievement (NcTitle [0], NcMsg [0]);
				}
				flg = 1;
			}
			
			bit_data_set (game_center_save, num_start, (8 * 256/32), flg);
			// The file is written only when something counted as a change.
			if (i != 0) {
				game_center_data_save ();
			}
		}

		return i;
	}
	
	private int trophy_tbl_idx_get (int id, int num)
	{
		int i, j = -1;
		
		// Linear search until the -1 sentinel in column 0. Returns the row where both id and num
		// match, or -1.
		for (i = 0; trophy_tbl [i] [0] != -1; i ++) {
			if (trophy_tbl [i] [0] == id &&
			    trophy_tbl [i] [1] == num) {
				j = i;
				break;
			}
		}
		
		return j;
	}
	
	private void notify_achievement_msg_get (int id, int num, string[] title, string[] message)
	{
		// The one-element arrays carry the results back to the caller. An unknown id/num gives
		// ns_msg_null for both.
		int j = trophy_tbl_idx_get (id, num);
		if (j < 0) {
			title [0] = ns_msg_null;
			message [0] = ns_msg_null;
		} else {
			if (japan) {
				title [0] = notify_achievement_tbl [j] [0];
				message [0] = notify_achievement_tbl [j] [1];
			} else {
				title [0] = e_notify_achievement_tbl [j] [0];
				message [0] = e_notify_achievement_tbl [j] [1];
			}
		}
	}

	private string trophy_id_chk_trans (sbyte[] buff, sbyte[] buff_trans, int id, int num, int mode)
	{
		int i;
		
		i = 0;
		
		// all_trophy_cnt counts rows up to the match. It holds the full row count only when
		// nothing matches.
		all_trophy_cnt = 0;
		int flg = bit_data_get (buff, num, (8 * 256/32));
		
		while (trophy_tbl [i] [0] != -1) {
			all_trophy_cnt ++;
			
			// Mode 1 never matches. Modes 0 and 3 match whatever the bit is. Any other mode needs
			// bit num set in buff. On a match, the same bit is set in buff_trans when it is given.
			if (mode != 1 && trophy_tbl [i] [0] == id && trophy_tbl [i] [1] == num) {
				if (mode == 3 || mode == 0 || flg != 0) {
					if (buff_trans != null) {
						bit_data_set (buff_trans, num, (8 * 256/32), 1);
					}
					return achievement_id_tbl [i];
				}
			}
			i ++;
		}

		return null;
	}


/// -------------------------------------------------- ///
/// -------------------	  		通知関係	　-------- ///
/// -------------------------------------------------- ///

private void notify_ctrl_init()
{
	// Empties all 10 slots of the ring buffer and resets its indices, count and phase.
	for (int i = 0; i < 10; i ++) {
		notify_tit [i] = null;
		notify_mes [i] = null;
		notify_lok[i] = false;
	}
	
	notify_draw_idx = 0;
	notify_req_idx = 0;
	notify_req_cnt = 0;
	notify_pha = 0;
	notify_pause = false;
}

private void notify_req(string tit, string mes, bool lok = false)
{
	// Writes at notify_req_idx and wraps at 10. With 10 requests already pending, the next one
	// overwrites the slot that would be shown next.
	notify_tit [notify_req_idx] = tit;
	notify_mes [notify_req_idx] = mes;
	notify_lok [notify_req_idx] = lok;
	
	notify_req_cnt ++;
	
	notify_req_idx ++; if (notify_req_idx >= 10) notify_req_idx = 0;
}

private void notify_ctrl()
{
	gameSystem.GameLib app = gameLibWork;
	
	switch (notify_pha) {
	case 0:
		// Phase 0 waits for a request. Phase 1 loads the next entry. Phase 2 slides the banner
		// down, phase 3 holds it, and phase 4 slides it up.
		if (notify_req_cnt == 0) break;
		goto case 1;
		
	case 1:
		// Slot value -1 means the icon texture is not loaded yet. It is freed in phase 4 once the
		// queue is empty.
		if (shared_data.sys_tex_font [9] == -1) { // notifyで初参照した場合（すでに読んでいる場合もある 
			image_set_tbl (9);
		}
		
		notify_draw_tit = notify_tit [notify_draw_idx];
		notify_draw_mes = notify_mes [notify_draw_idx];
		notify_pause = notify_lok [notify_draw_idx];
		notify_draw_idx ++;
		if (notify_draw_idx >= 10) notify_draw_idx = 0;
		
		// 幅計算 //
		setFont (0, 14);
		// The width is taken from the wider of the title (size 14) and the message (size 10), plus
		// 34 pixels of padding. Example: widths 200 and 150 give notify_w 234, n_icon_x
		// (960-314)/2=323 and notify_x 403.
		int w1 = get_str_width (notify_draw_tit);
		setFont (0, 10);
		int w2 = get_str_width (notify_draw_mes);
		setFont (0, 16);
		if (w2 < w1) w2 = w1;
		
		notify_w = (w2) + 16 * 2 + 2;
		notify_th = 64;
		notify_mh = 16 * 5 / 4;
		// notify_mh is 16*5/4=20, so the banner is 84 pixels tall and starts just above the
		// screen.
		notify_h = notify_th + notify_mh;
		n_icon_w = 80;
		n_icon_x = (960 - (n_icon_w + notify_w)) / 2;
		notify_x = n_icon_x + n_icon_w;
		notify_y = -notify_h;
		notify_dy = 6;
		notify_spd = 6;
		
		notify_wait = 30;

		notify_pha = 2;
		goto case 2;
		
	case 2:
		// Moves 6 pixels per frame. From -84 it reaches the stop at 6 after 15 frames.
		notify_y += notify_spd;
		if (notify_y >= notify_dy) {
			notify_y = notify_dy;
			notify_pha = 3;
		}
		
		break;
		
	case 3:
		// The banner stays at least 30 frames. A locked entry then waits until touch_pos_x[0] is
		// not -1.
		if (notify_wait > 0) {
			notify_wait --;
		} else
		if (notify_pause == false || touch_pos_x [0] != -1) {
			notify_wait = 0;
			
			notify_req_cnt --;
			if (notify_req_cnt > 0) {
				notify_pha = 1;
			} else {
				notify_pha = 4;
			}
		}
		break;
		
	case 4:
		notify_y -= notify_spd;
		if (notify_y <= -notify_h) {
			notify_y = -notify_h;
			notify_pha = 0; // 終わる //
			if (notify_req_cnt == 0 && shared_data.sys_tex_font [9] != -1) { // notifyで初参照した場合（すでに読んでいる場合もある //
				deleteTexture2 (shared_data.sys_tex_font [9]);
				shared_data.sys_tex_font [9] = -1;
			}
		}
		break;
	}
	
	if (notify_pha != 0) {
		// Draws the title band, the lighter message band, the icon block and one outline around
		// both, then the texts and the 16-pixel icon centered in its block.
		__setColor (app, 0xc0c0c0);
		_fillRect (notify_x, notify_y, notify_w, notify_th);
		__setColor (app, 0xf0f0f0);
		_fillRect (notify_x, notify_y + notify_th, notify_w, notify_mh);
		__setColor (app, 0xb1cc3a);
		_fillRect (n_icon_x, notify_y, n_icon_w, notify_h);
		__setColor (app, 0x606060);
		_drawRect (n_icon_x, notify_y, n_icon_w + notify_w, notify_h);
		__setColor (app, 0);
		
		setFont (0, 14);
		drawStringCenter (notify_draw_tit, notify_x + notify_w / 2, notify_y + ((notify_th - 16) / 2));
		setFont (0, 10);
		drawStringCenter (notify_draw_mes, notify_x + notify_w / 2, notify_y + notify_th + ((notify_mh - 16) / 2));
		setFont (0, 16);
		
		SprReq (shared_data.sys_tex_font [9], n_icon_x + (n_icon_w - 16) / 2, notify_y + (notify_h - 16) / 2, -1, -1, -1, -1, 0, 0, 100, 100, 0, -1, 0);
	}
}


	///////////////////////////////
	/// GAMECENTERチート対策　セーブ関連 ///
	///////////////////////////////
	private int game_center_data_save ()
	{
		FileStream fi = null;
		// Writes a 16-byte file named gc_save under mem_path: the 8 save bytes, then the 8 trans
		// bytes.
		byte[] buff = new byte[(256 / 32) * 2];
		int i, err, fsz;
		string fn;
		
		fn = "gc_save";
		fsz = (256 / 32) * 2;
		
		Buffer.BlockCopy (game_center_save, 0, buff, (0), (256 / 32));
		Buffer.BlockCopy (game_center_save_trans, 0, buff, (256 / 32), (256 / 32));
		
		// Tries up to 5 times. A failure while opening, writing or closing counts as a failed
		// attempt.
		for (i = 0; i < 5; i++) {
			err = 0;
			try {
				fi = new FileStream (mem_path + fn, FileMode.OpenOrCreate, FileAccess.Write);
				fi.Write (buff, 0, fsz);
			} catch (Exception) {
				err = 1;
			} finally {
				try {
					if (fi != null) {
						fi.Close ();
						fi.Dispose ();
					}
				} catch (Exception) {
					err = 1;
				}
			}
			if (err == 0)
				break;
		}
		
		// Returns 16 on success and -1 after 5 failed attempts.
		if (i >= 5)
			return (-1);
		return (fsz);
	}
}

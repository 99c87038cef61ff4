/*
 * Part of gameSystem that draws a framed key button with a centred label, sets up the whole
 * application state at start-up, and paints each frame. appCanvas must run first: paint draws
 * nothing until it sets _init_flg, unless an error code is set. paint then either resumes from a
 * suspension, shows the end dialog, handles a pause, or runs paint_sub or the gauge, and finally
 * masks the screen edges.
 */
using UnityEngine;

public partial class gameSystem  {

	/// <summary>
	/// The label is drawn at 100 percent of the font size when japan is set and at 70 percent
	/// otherwise. The button is 0xe2 wide and USER_KEY_BUTTON_MAX high, with sel and act_sel_draw
	/// both 0.
	/// </summary>
	private void draw_ptn_key(GameLib app, string str, int x, int y, int key, int idx, int csr, int win_mode = 0) {
		if (japan) {
			draw_ptn_key_sub(app, str, x, y, 0xe2, USER_KEY_BUTTON_MAX, key, idx, csr, 0, win_mode, 0, 100);
		} else {
			draw_ptn_key_sub(app, str, x, y, 0xe2, USER_KEY_BUTTON_MAX, key, idx, csr, 0, win_mode, 0, 70);
		}
	}


	/// <summary>
	/// Builds window flags from win_mode (4 or 0x800004), draws the window, draws the label centred
	/// in it, and registers the same x, y, w, h rectangle under key.
	/// </summary>
	private void draw_ptn_key_sub(GameLib app, string str, int x, int y, int w, int h, int key, int idx, int csr, int sel, int win_mode, int act_sel_draw = 0, int font_sc = 70) {
		int iFlg, sScale;
		int i_sft = 0;
		sScale = 100;
		if (win_mode == 0) {
			__setColor(app,0x0FFFFFF);
		} else {
			 __setColor(app,0x0FFFFFF);
		}
		setShadowColor(app,0);
		setHutiColor(app,0);
		if (icade_active && csr == idx) {
			if (app.sys_save[KEY_DIR_17] != 0) {
				sScale = icade_col_par_get();
			}
		}

		int fs = 1;
		if (win_mode == 0) {
			iFlg = 4;
		} else {
			iFlg = 0x800004;
		}
		// The cursor highlight needs csr == idx and either sys_save[KEY_DIR_17] set or
		// act_sel_draw nonzero; it adds 0x4000 and turns the colour yellow.
		if (csr == idx) {
			if (app.sys_save[KEY_DIR_17] != 0 || act_sel_draw != 0) {
				iFlg |= 0x4000; 
				__setColor(app,0x0ffff00);
			}
		}
		// This test runs after the cursor case, so when both hold the grey colour replaces the
		// yellow, while both flag bits stay set.
		if (sel != 0) {
			iFlg |= 0x8000;
			__setColor(app,0x0b4b4b4);
		}
		window_draw(app, x + i_sft, y + i_sft, w, h, iFlg, 1, 100, 100);
		setFont(0, KEY_DIR_16);
		if (japan) {
			if (win_mode == 0) {
				drawString_sub(app,str,x + w / 2 + i_sft, y + h / 2- font_size/ 2 + i_sft, fs, font_size * font_sc/100);
			} else {
				drawString_sub(app,str,x + w / 2 + i_sft, y + h / 2- font_size/ 2 + i_sft, fs, font_size * font_sc / 100);
			}
		} else {
			// Outside Japanese mode the label moves right by font_size / 5 and its size rounds up.
			// For font_size 24 and font_sc 70: (1680 + 99) / 100 = 17, where the Japanese path
			// gives 1680 / 100 = 16.
			if (win_mode == 0) {
				drawString_sub(app,str,(font_size / 5) + x + w / 2 + i_sft, y + h / 2- font_size/ 2 + i_sft, fs, (font_size * font_sc + 99)/100);
			} else {
				drawString_sub(app,str,(font_size / 5) + x + w / 2 + i_sft, y + h / 2- font_size/ 2 + i_sft, fs, (font_size * font_sc + 99)/100);
			}
		}
		setFont(0, KEY_DIR_16);
		sys_key_req_num_tag(idx,1);
		sys_key_req(key, x, y, w, h,1,2);

	}



	public void appCanvas (GameLib app) {
		app.init_flg = 0;
		app_mem_init(app);
		gctrl_mem_init(app);
		app.offWidth = app._offwidth;
		app.offHeight = app._offheight;
		app.sftKeyChg = -1;
		app.sftKeyNum = 0;
		_setSoftLabel(app, 0, string.Empty);
		app.sftKeyChg2 = -1;
		app.sftKeyNum2 = 0;
		_setSoftLabel(app, 1, string.Empty);
		app.joy = 0;
		app.joyTrg = 0;
		app.joyOld = 0;
		app.joyCnt = 0;
		app.joyCntPad = 0;
		app.joyCntPadCnt = 0;
		app.joy_wait = 0;
		app.joy_mem = 0;
		app.joyPad = 0;
		app.key_stat = 0;
		// Fixed starting words for the four generator arrays are set before set_seed runs.
		app.srnd_x[0] = 123456789;
		app.srnd_y[0] = 362436069;
		app.srnd_z[0] = 521288629;
		app.srnd_w[0] = 88675123;
		// Millisecond is 0 to 999, so the seed is 1 to 1000 and never zero.
		set_seed(app, 1,(System.DateTime.Now.Millisecond + 1));
		app.sysTim = 0;
		app.gamPha = 0;
		app.gamMod = 0;
		app.errNum = 0;
		app.datIni = 0;
		app.fonty = 0;
		app.fontHeight = KEY_DIR_1;
		app.get_res_mode = 0;
		app.get_res_mode_idx = 0;
		setHutiColor(app,0);
		setFont(0, KEY_DIR_16);
		app.scrn_width = app.width;
		app.scrn_height = app.height;
		app.trans_mode = 0;
		app.nearest_mode = 0;
		app.color_kye_mode = 1;
		app.sync_time = 90;
		for (int n = 0; n < 70; n++) {
			app.img_type_tbl[n] = 0;
		}
		app.intFlg = false;
		app._intEve = false;
		// All 356 entries are cleared first, so any entry not given a default below starts at 0.
		for (int n = 0; n < 356; n++) {
			app.sys_save[n] = 0;
		}
		app.sys_save[2] = KEY_DIR_26;
		app.sys_save[KEY_DIR_12] = 60;
		app.sys_save[KEY_DIR_13] = 0;
		app.sys_save[4] = 0;
		app.sys_save[3] = 1;
		app.sys_save[6] = 1;
		app.sys_save[KEY_DIR_14] = 2;
		app.sys_save[KEY_DIR_5] = 0;
		app.sys_save[KEY_DIR_6] = 0;
		app.sys_save[KEY_DIR_7] = 1;
		app.sys_save[KEY_DIR_8] = 1;
		app.sys_save[KEY_DIR_9] = 0;
		app.sys_save[KEY_DIR_10] = 0;
		app.sys_save[KEY_DIR_11] = 1;
		app.sys_save[KEY_DIR_15] = 0;
		app.sys_save[KEY_DIR_30] = 100;
		app.sys_save[141] = 100;
		app.sys_save[143] = 0;
		app.sys_save[KEY_DIR_MENU] = 1;
		app.sys_save[KEY_DIR_23] = 1;
		app.sys_save[KEY_DIR_ANA_ALL4] = 0;
		app.sys_save[KEY_SENSOR_INIT] = 2;
		app.sys_save[KEY_DIR_ALL] = 1;
		app.sys_save[KEY_DIR_MAX] = 0;
		app.sys_save[65] = 1;
		app.sys_save[USER_KEY_BUTTON_MAX] = 1;
		app.sys_save[88] = 0;
		app.sys_save[61] = 0;
		// Index 1 of each generator array, as it stands after set_seed, is stored as a four-byte
		// field. Together the four fields fill offsets 110 to 125 of sys_save.
		bdat_set(app, app.sys_save, 110, (int) (app.srnd_x[1] & 0x0ffffffff), 4);
		bdat_set(app, app.sys_save, 114, (int) (app.srnd_y[1] & 0x0ffffffff), 4);
		bdat_set(app, app.sys_save, 118, (int) (app.srnd_z[1] & 0x0ffffffff), 4);
		bdat_set(app, app.sys_save, 122, (int) (app.srnd_w[1] & 0x0ffffffff), 4);
		app.sys_save[129] = 0;
		app.sys_save[130] = 0;
		app.sys_save[131] = 1;
		app.sys_save[132] = 1;
		app.sys_save[133] = 1;
		app.sys_save[134] = 1;
		app.sys_save[135] = 1;
		app.sys_save[136] = 1;
		app.sys_save[137] = 1;
		app.sys_save[138] = 1;
		app.sys_save[139] = 1;
		app.sys_save[145] = 3;
		app.sys_save[72] = 1;
		// The language kept in the system record, as game_language_get reads it at the next start (0 Japanese, 1 English).
		app.sys_save[KEY_DIR_27] = (sbyte)(japan ? 0 : 1);
		icade_btn_data_init();
		app._init_flg = 1;
		app.item_chk_cnt = 1;
		app.map_reload_flg = 0;
		app.draw_tex_scale = 100;
		app.enco_chk_flg = 0;
		app.keep_data_chk_start = 0;
		app.gage_disp_flg = 0;
		app.map_op_del_flg = false;
		app.gamPhaMem = 0;
		app.draw_req_alpha = 100;
		kakin_point_henkou = false;
		for (int i = 0; i < SYS_KEY_BUTTON_ON; i++) {
			shared_data.all_img[i] = -1;
			img_load_type[i] = 0;
		}
		font_init();
		app.shadow_use_flg = true;
		app.sys_img_read = false;
		app.map_loop_worp_flg = false;
			// Shadows start enabled and are turned off when hard_shadow_chk(0) returns 0.
			if (hard_shadow_chk(0) == 0) {
				app.shadow_use_flg = false;
			}
		app.efe_end_next_pha = 0;
		app.otomon_zukan_sort_type = 0;
		for (int n = 0; n < 6; n++) {
			if (japan) {
				app.ply_name_tbl[n] = chr_name_tbl[n];
			} else {
				app.ply_name_tbl[n] = e_chr_name_tbl[n];
			}
		}
		movie_loop_cnt = 0;
		back_draw_cnt = 0;
		menu_stat_img_set_flg = 0;
		app.btl_admob_cnt = 0;
		// The plugin is opened only to read mem_path and package_name, then closed again.
		Binding.exe_plugin_init();
		sdcard_path = null;
		mem_path = Binding.mem_path;
		pack_name = Binding.package_name;
		Binding.exe_plugin_end();
		g2d_init(screen_width,screen_height);	
		ios_flg = 0;
		otoiawase_wait = 0;
		news_window_init();
		game_center_ctrl_init(app);
		init_eve_field_map_tbl(app);
		initKakinShop(app, 0);
		initNotifySaveNow(app);
		initImgCtrl();
		initLockJoy();	
		version_data_init();
		utc_time_err = false;
		utc_time_err_msg_flg = false;
		server_utc_time_err_flg = false;
	}


	public void paint (GameLib app) {
		// On resume the paused span (now minus suspendTime, floored at 0) is added to
		// startGameTime. For example, start 1000, suspended at 5000 and now 8000 gives 3000 + 1000
		// = 4000. A negative sum falls back to the old start, or to the current time. Input state
		// is then cleared.
		if (app.startGameTime != 0 && app.suspendTime != 0) {
			long t = currentTimeMillis();
			t-=app.suspendTime;
			if (t<0) {
				t=0;
			}
			t+=app.startGameTime;
			if (t<0) {
				t=app.startGameTime;
				if (t<0) {
					t=currentTimeMillis();
				}
			}
			app.startGameTime=t;
			app.suspendTime=0;
			key_buf_clear();
			app.joy = 0;
			app.joyTrg = 0;
			app.joyOld = 0;
			app.joyCnt = 0;
			app.joyCntPad = 0;
			app.joyCntPadCnt = 0;
			app.joy_wait = 0;
			app.joy_mem = 0;
			app.joyNowTrg = 0;
			app.joyPad = 0;
			app.joyOldOffTrg=0;
		}	
		// Once game_end_flg is past 1, every frame only blacks out the 960 by 640 area and draws
		// the end dialog.
		if (app.game_end_flg > 1) {
			__setColor(app, 0);
			_fillRect(0, 0, 960, 640);
			req_flush(1);
			g2d_req_init(layer_zoom[cam_layer]);
			draw_end_dialog(app);
			return;
		}
		// A pending pause returns early every time. The screen is blacked only when no
		// return-to-title, gauge or dialog is active, and a nonzero ret_title is set to 2.
		if (shared_data.err_code == 0 && app.Pause_flg != 0) {
			app.map_rewrite_flg = 1;
			app.joy_wait = 5;
			app.Pause_flg = 0;
			if (app.gamPha == 10) {
				app.pause_bgm_flg = 1;
			}
			vib_time_set(app, 99);
			if (app.ret_title != 0 || app.draw_gage_flg != 0 || app.dialogFlg != 0) {
				if (app.ret_title != 0) {
					app.ret_title = 2;
				}
				return;
			}
			__setColor(app, 0);
			_fillRect(0, 0, 960, 640);
			return;
		}	
		if (shared_data.err_code==0 && app._init_flg == 0) {
			return;
		}
		if (shared_data.err_code == 0) {
			int old_dialogFlg = app.dialogFlg;
			// An open dialog forces paint_sub even while the gauge is up. paint_sub_flg blocks a
			// nested paint_sub call.
			if (app.dialogFlg != 0 || app.draw_gage_flg == 0) {
				if (app.paint_sub_flg == 0) {
					app.paint_sub_flg = 1;
					paint_sub(app);
					app.paint_sub_flg = 0;
				}
			} else {
				draw_gage(app, app.draw_gage_len);
			}
		} else {
			app.not_flip_cnt = 0;
		}
		// Mode 1 draws the back mesh once, then moves to 2, so later frames take the end-dialog
		// path.
		if (app.game_end_flg == 1) {
			back_mesh_draw(app);
			app.game_end_flg = 2;
		}
		// With clipping off, four black bands about 10 pixels thick are drawn just outside the 960
		// by 640 area, shifted by screen_ofx and screen_ofy. The left band is 11 wide.
		clip_enable_flg = false;
		__setColor(app, 0);
		_fillRect((int) ((-screen_ofx) - 10), (int) ((-screen_ofy) - 10), (int) ((screen_width + 10) + 10), 10);
		_fillRect((int) ((-screen_ofx) - 10), (int) ( 640 + screen_ofy), (int) ((screen_width + 10) + 10), 10);
		_fillRect((int) ((-screen_ofx) - 10), (int) ((-screen_ofy) + 0), (int) 11, (int) (screen_height + 0));
		_fillRect((int) ((960 + screen_ofx) + 0), (int) ((-screen_ofy) + 0), (int) 10, (int) (screen_height + 0));
		clip_enable_flg = true;
	}
}

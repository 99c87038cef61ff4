/*
 * Runs one phase of a battle per frame, selected by app.gamPha. pha_btl_ini3 slides the party in,
 * loads the voices, clears memory and picks the battle music. pha_btl then drives each frame: it
 * runs btl_main, draws the two background passes around the 3D characters, and draws the flashes,
 * the combo counter and the menus. pha_btl_end_ini and then pha_btl_end refill each party member's
 * two scr_hensu stat values to their maximums, restore the saved party order and return to the
 * map. pha_btl_game_over draws the game-over choices and their confirmation prompt and reads the
 * input for them.
 */
using UnityEngine;
using System;

public partial class gameSystem
{
	public byte[] cam_flush_num = new byte[3];
	public byte[] cam_flush_tim = new byte[3];
	public Color[] cam_flush_col = new Color[3];
	/// <summary>
	/// Each row is a pair: column 0 is compared with scr_hensu[478], and column 1 is the music
	/// number requested when they match.
	/// </summary>
	private short[,] btl_bgm_bos_tbl = new short[0, 2];
	/// <summary>
	/// Each row is one layout. Element 0 is the layer count, then each layer has 10 shorts at
	/// 1+i*10: signed frame count, base image, start x/y, end x/y, repeat count, image cycle,
	/// frames per image step and the y-offset direction flag.
	/// </summary>
	private short[][] bt_map_kousei_dat = new short[][] {
		new short[] { 1, 1, 1266, 0, 0, 0, 0, 1, 1, 0, 0 }, new short[] { 1, 1, 1266, 0, 0, 0, 0, 1, 1, 0, 0 }, new short[] { 1, 1, 1266, 0, 0, 0, 0, 1, 1, 0, 0 },
		new short[] { 1, 1, 1266, 0, 0, 0, 0, 1, 1, 0, 0 }, new short[] { 1, 1, 1266, 0, 0, 0, 0, 1, 1, 0, 0 }, new short[] { 1, 1, 1266, 0, 0, 0, 0, 1, 1, 0, 0 },
		new short[] { 1, 1, 1266, 0, 0, 0, 0, 1, 1, 0, 0 }, new short[] { 1, 1, 1266, 0, 0, 0, 0, 1, 1, 0, 0 }, new short[] { 1, 1, 1266, 0, 0, 0, 0, 1, 1, 0, 0 },
		new short[] { 1, 1, 1266, 0, 0, 0, 0, 1, 1, 0, 0 }, new short[] { 1, 1, 1266, 0, 0, 0, 0, 1, 1, 0, 0 }, new short[] { 1, 1, 1266, 0, 0, 0, 0, 1, 1, 0, 0 },
		new short[] { 1, 1, 1266, 0, 0, 0, 0, 1, 1, 0, 0 }, new short[] { 1, 1, 1266, 0, 0, 0, 0, 1, 1, 0, 0 }, new short[] { 1, 1, 1266, 0, 0, 0, 0, 1, 1, 0, 0 },
		new short[] { 1, 1, 1266, 0, 0, 0, 0, 1, 1, 0, 0 }, new short[] { 1, 1, 1266, 0, 0, 0, 0, 1, 1, 0, 0 }, new short[] { 1, 1, 1266, 0, 0, 0, 0, 1, 1, 0, 0 },
		new short[] { 1, 1, 1266, 0, 0, 0, 0, 1, 1, 0, 0 }, new short[] { 1, 1, 1266, 0, 0, 0, 0, 1, 1, 0, 0 }, new short[] { 1, 1, 1266, 0, 0, 0, 0, 1, 1, 0, 0 },
		new short[] { 1, 1, 1266, 0, 0, 0, 0, 1, 1, 0, 0 }, new short[] { 1, 1, 1266, 0, 0, 0, 0, 1, 1, 0, 0 }, new short[] { 1, 1, 1266, 0, 0, 0, 0, 1, 1, 0, 0 },
		new short[] { 1, 1, 1266, 0, 0, 0, 0, 1, 1, 0, 0 }, new short[] { 1, 1, 1266, 0, 0, 0, 0, 1, 1, 0, 0 }, new short[] { 1, 1, 1266, 0, 0, 0, 0, 1, 1, 0, 0 },
		new short[] { 1, 1, 1266, 0, 0, 0, 0, 1, 1, 0, 0 }, new short[] { 1, 1, 1266, 0, 0, 0, 0, 1, 1, 0, 0 }, new short[] { 1, 1, 1266, 0, 0, 0, 0, 1, 1, 0, 0 },
		new short[] { 1, 1, 1266, 0, 0, 0, 0, 1, 1, 0, 0 }, new short[] { 1, 1, 1266, 0, 0, 0, 0, 1, 1, 0, 0 }, new short[] { 1, 1, 1266, 0, 0, 0, 0, 1, 1, 0, 0 },
		new short[] { 1, 1, 1266, 0, 0, 0, 0, 1, 1, 0, 0 }, new short[] { 1, 1, 1266, 0, 0, 0, 0, 1, 1, 0, 0 }, new short[] { 1, 1, 1266, 0, 0, 0, 0, 1, 1, 0, 0 },
		new short[] { 1, 1, 1266, 0, 0, 0, 0, 1, 1, 0, 0 }, new short[] { 1, 1, 1266, 0, 0, 0, 0, 1, 1, 0, 0 }, new short[] { 1, 1, 1266, 0, 0, 0, 0, 1, 1, 0, 0 },
		new short[] { 1, 1, 1266, 0, 0, 0, 0, 1, 1, 0, 0 }, new short[] { 1, 1, 1266, 0, 0, 0, 0, 1, 1, 0, 0 },
	};
	/// <summary>
	/// Each array holds the two row labels of the confirmation prompt, indexed by row 0 and row 1;
	/// ask_str2 is used when japan is set and e_ask_str2 otherwise.
	/// </summary>
	private static string[] ask_str2 = { "はい", "いいえ" };
	private static string[] e_ask_str2 = { "Yes", "No" };

	/// <summary>
	/// Enters phase 34. Without a shortcut (btl_short_cut_num below 16), each party model and up to
	/// three objects attached to it (object 33+id*3+j) are moved 5 units along -x. A transform
	/// request back to the saved position is queued over btl_start_mov_wait frames; object 3 is
	/// handled the same way through request slot 23.
	/// </summary>
	private void pha_btl_ini3(GameLib app)
	{
		app.gamPha = 34;
		if (app.btl_short_cut_num < 16) {
			app.btl_start_mov_wait = 16;
			for (int i = 0; i < app.btl_chr_max; i++) {
				if (i < app.btl_ply_max) {
					// Only party ids whose model object exists get moved.
					if (GSYS.cobj_data_obj [(int)app.scr_hensu [1211 + i]] != null) {
						Transform model = GSYS.cobj_data_obj [(int)app.scr_hensu [1211 + i]].transform;
						Vector3 trans = model.position;
						M_postTranslate2 ((int)app.scr_hensu [1211 + i], trans.x - 5, trans.y, trans.z);
						btl_chr_trans_req_set (app, i, trans, 20, app.btl_start_mov_wait, 0);
						for (int j = 0; j < 3; j++) {
							if (GSYS.cobj_data_obj [33 + app.scr_hensu [1211 + i] * 3 + j] != null) {
								model = GSYS.cobj_data_obj [33 + app.scr_hensu [1211 + i] * 3 + j].transform;
								trans = model.position;
								M_postTranslate2 (33 + (int)app.scr_hensu [1211 + i] * 3 + j, trans.x - 5, trans.y, trans.z);
								btl_chr_trans_req_set (app, 24 + (int)app.scr_hensu [1211 + i] * 3 + j, trans, 20, app.btl_start_mov_wait, 0);
							}
						}
					}
				}
			}
			if (GSYS.cobj_data_obj [3] != null) {
				Transform model = GSYS.cobj_data_obj [3].transform;
				Vector3 trans = model.position;
				M_postTranslate2 (3, trans.x - 5, trans.y, trans.z);
				btl_chr_trans_req_set (app, 23, trans, 20, app.btl_start_mov_wait, 0);
			}
		} else {
			app.btl_start_mov_wait = 0;
		}
		// i2 is shared by the music search and the death check below.
		int i2;
		// On a retry the voice data for this battle is not loaded again.
		if (app.btl_retry_flg == 0) {
			btl_voi_data_set (app, (int)app.scr_hensu [478]);
		}
		app.btl_in_voi_req_flg = false;
		if (app.fuiuchi_flg) {
			app.btl_in_voi_req_flg = true;
		}
		app.btl_gcam_type = -1;
		app._up = new Vector3 (0, 1, 0);
		set_3d_camera (app, 0, 0, 0, 0);
		app.btl_start_mov = true;
		app.gcam_angle = 6f;
		app.gcam_angle_add = -0.01f;
		app.chr_move_flg = false;
		app.kp_ye_cam = new Vector3 (0, 0, 0);
		player_move_flg = 0;
		GSYS.btl_release_tex_flg2 = false;
		btl_chr_icade_reset (app);
		semi_auto_com_chk (app);
		// The second Collect reclaims objects whose finalizers ran during
		// WaitForPendingFinalizers.
		GC.Collect ();
		GC.WaitForPendingFinalizers ();
		GC.Collect ();
		draw_now_loading (app, app.sysTim, b_icade_col_par_get ());
		GSYS.res_unload_req_flg = 1;
		// The music that was playing is saved in bk_bgm2 before the battle music replaces it.
		app.bk_bgm2 = shared_data.bgm_no;
		int len1 = btl_bgm_bos_tbl.GetLength (0);
		// Linear search; when no row matches, i2 ends equal to len1 and music 1 is used. Example:
		// if row 2 matches, the music comes from btl_bgm_bos_tbl[2,1].
		for (i2 = 0; i2 < len1; i2++) {
			if (btl_bgm_bos_tbl [i2, 0] == app.scr_hensu [478]) {
				break;
			}
		}
		if (i2 < len1) {
			bgm_req (app, btl_bgm_bos_tbl [i2, 1]);
			app.keep_bgm_no = (sbyte)btl_bgm_bos_tbl [i2, 1];
		} else {
			bgm_req (app, 1);
			app.keep_bgm_no = 1;
		}
		for (i2 = 0; i2 < app.btl_ply_max; i2++) {
			// Party members in area below 3 who enter with 0 HP are set dead at once.
			if (app.btl_chr_area [i2] < 3 && app.btl_chr_hp [i2] == 0) {
				btl_death_set (app, i2, 3);
			}
		}
		app.now_loading_type = 0;
		// Example: screen_ofy 40 gives a y scale of 1 + 80/640 = 1.125.
		gobj2d_tbl [1].transform.localScale = new Vector3 (1f, 1f + (float)this.screen_ofy * 2f / 640f, 1f);
	}
	/// <summary>
	/// Enters phase 37 and clears the battle flag, showing a black loading screen before
	/// pha_btl_end runs.
	/// </summary>
	private void pha_btl_end_ini(GameLib app)
	{
		app.gamPha = 37;
		__setColor (app, 0);
		_fillRect (0, 0, 960, 640);
		GSYS.game_btl_flg = false;
		draw_now_loading (app, app.sysTim, icade_col_par_get ());
	}
	private void pha_btl_end(GameLib app)
	{
		app.sync_time = 55;
		snd_stop (app, 1);
		app.result_start_flg = false;
		// When scr_hensu[437] is zero the map music is resumed; otherwise the music stops.
		if (app.scr_hensu [437] == 0) {
			app.sftKeyChg = 2;
			app.sftKeyChg2 = 0;
			app.sftKeyChg2 = 5;
			map_bgm_req_set (app);
			app.joy_wait = 12;
		} else {
			app.scr_hensu [437] = 1;
			bgm_stop (app);
		}
		for (int i = app.btl_ply_max; i < app.btl_chr_max; i++) {
			// Enemy effect slots are indexed from 0 for the first enemy, so the character index is
			// offset by btl_ply_max.
			if (app.btl_efe_obj_id_emy [i - app.btl_ply_max] != null) {
				UnityEngine.Object.Destroy (app.btl_efe_obj_id_emy [i - app.btl_ply_max]);
				app.btl_efe_obj_id_emy [i - app.btl_ply_max] = null;
			}
		}
		for (int i = 0; i < app.btl_ply_max; i++) {
			// Parameter 6 is capped at parameter 8. It is written through sint_set2, which spreads
			// the value over entries 555+id and 1276+id.
			if (chr_para_get (app, app.scr_hensu [1211 + i], 6) > chr_para_get (app, app.scr_hensu [1211 + i], 8)) {
				sint_set2 (app, app.scr_hensu, 555 + app.scr_hensu [1211 + i], 1276 + app.scr_hensu [1211 + i], chr_para_get (app, app.scr_hensu [1211 + i], 8));
			}
			// Entry 571+id is capped at the sum of entries 579+id, 715+id and 891+id.
			if (app.scr_hensu [571 + app.scr_hensu [1211 + i]] > app.scr_hensu [579 + app.scr_hensu [1211 + i]] + app.scr_hensu [715 + app.scr_hensu [1211 + i]] + app.scr_hensu [891 + app.scr_hensu [1211 + i]]) {
				app.scr_hensu [571 + app.scr_hensu [1211 + i]] = (short)(app.scr_hensu [579 + app.scr_hensu [1211 + i]] + app.scr_hensu [715 + app.scr_hensu [1211 + i]] + app.scr_hensu [891 + app.scr_hensu [1211 + i]]);
			}
			// A stored value of zero or less is raised to 1 before the refill.
			if (sint_get2 (app, app.scr_hensu, 555 + app.scr_hensu [1211 + i], 1276 + app.scr_hensu [1211 + i]) <= 0) {
				sint_set2 (app, app.scr_hensu, 555 + app.scr_hensu [1211 + i], 1276 + app.scr_hensu [1211 + i], 1);
			}
			int num = 100;
			if (num != 0) {
				// Both values are set to num percent of their maximum. Example: parameter 8 of 350
				// gives 350*100/100 = 350.
				sint_set2 (app, app.scr_hensu, 555 + app.scr_hensu [1211 + i], 1276 + app.scr_hensu [1211 + i], chr_para_get (app, app.scr_hensu [1211 + i], 8) * num / 100);
				app.scr_hensu [571 + app.scr_hensu [1211 + i]] = (short)((app.scr_hensu [579 + app.scr_hensu [1211 + i]] + app.scr_hensu [715 + app.scr_hensu [1211 + i]] + app.scr_hensu [891 + app.scr_hensu [1211 + i]]) * num / 100);
			}
		}
		// The six order slots are restored only after the loop above, because that loop still
		// reads the battle order from 1211+i.
		for (int i = 0; i < 6; i++) {
			app.scr_hensu [430 + i] = app.keep_chr_narabi [i];
			app.scr_hensu [1211 + i] = app.keep_chr_tairetu [i];
		}
		GSYS.res_unload_req_flg = 1;
		btl_chr_img_init (app);
		btl_voi_all_release ();
		// Moves on to phase 71 with genCnt reset to 5.
		app.gamPha = 71;
		app.genCnt = 5;
		app.player_max = (sbyte)player_num_get (app);
		app.battle_end_flg = false;
		// A quick save is requested when flag 142 or flag 198 is set; flag 198 is cleared so it
		// causes only one save.
		if (app.scr_flg [142] != 0 || app.scr_flg [198] != 0) {
			game_q_save_flg = 1;
			app.scr_flg [198] = 0;
		}
		if (app.map_portal_pha != 0) {
			app.map_portal_pha = 0;
		}
		if (app.mayose_btl_flg && app.scr_hensu [1238] >= 220) {
			kakin_dat_add (app, -10, 1);
		}
		// ply_speed is stored minus 1 as an sbyte in sys_save[144].
		app.sys_save [144] = (sbyte)(this.ply_speed - 1f);
		this.gobj2d_tbl [1].transform.localScale = new Vector3 (1f, 1f, 1f);
		__setColor (app, 0);
		_fillRect (0, 0, 960, 640);
		draw_now_loading (app, app.sysTim, icade_col_par_get ());
	}
	/// <summary>
	/// Draws the game-over screen every frame. Once genCnt passes 5 and no question is active, the
	/// selection opens with row 1 preselected.
	/// </summary>
	private void pha_btl_game_over(GameLib app)
	{
		this.shared_data.sys_window_flg = 16;
		app.genCnt++;
		if (app.q_active == 0 && app.genCnt > 5) {
			app.q_active = 1;
			app.selAsk = 0;
			app.q_selAsk = 1;
		}
		__setColor (app, 0);
		_fillRect (0, 0, 960, 640);
		req_flush (1);
		g2d_req_init (1f);
		__setColor (app, 16777215);
		setFont (0, 30);
		if (gameSystem.japan) {
			if (app.q_active2 == 0) {
				_drawStringWidthCenter ("ゲームオーバー", 480, 204 + app.fonty);
			}
			// If item 258 is held, its count is shown; otherwise the sum of kakin_dat_get and
			// btl_shouhi_agp_num is shown.
			if (get_have_item_num (app, 258, 1) > 0) {
				_drawStringWidthCenter ("「全快復活の珠」の所持数：" + get_str_large_num (app, get_have_item_num (app, 258, 1), 1), 480, 489 + app.fonty);
			} else {
				_drawStringWidthCenter ("現在の所持天星石：" + (kakin_dat_get (app) + app.btl_shouhi_agp_num), 480, 489 + app.fonty);
			}
		} else {
			if (app.q_active2 == 0) {
				_drawStringWidthCenter ("Game Over", 480, 204 + app.fonty);
			}
			if (get_have_item_num (app, 258, 1) > 0) {
				_drawStringWidthCenter ("Phoenix Pearl: " + get_str_large_num (app, get_have_item_num (app, 258, 1), 1), 480, 489 + app.fonty);
			} else {
				_drawStringWidthCenter ("Current ALP: " + (kakin_dat_get (app) + app.btl_shouhi_agp_num), 480, 489 + app.fonty);
			}
		}
		if (app.scr_flg [73] != 0) {
			if (gameSystem.japan) {
				_drawStringWidthCenter ("Ｑ．どうして途中から復活できないんですか？", 480, 530 + app.fonty);
				_drawStringWidthCenter ("Ａ．画面の前のダンナなら、まだプリン１０杯はいけるッスよ！", 480, 562 + app.fonty);
			} else {
				_drawStringWidthCenter ("Q: Why can't I revive and resume battle?", 480, 530 + app.fonty);
				_drawStringWidthCenter ("A: The person in front of the screen can still go for another 10 Pudding!", 480, 562 + app.fonty);
			}
		}
		setFont (0, 30);
		if (app.q_active == 1) {
			// The top-level choice is drawn only while no confirmation is open or while an effect
			// is playing.
			if (app.q_active2 == 0 || app.efe_draw_flg != 0) {
				q_select (app);
			}
			// A nonzero q_active2 holds the chosen option, 1 to 3, and a confirmation with its
			// explanation is drawn.
			if (app.q_active2 != 0) {
				setFont (0, 30);
				if (app.q_active2 == 1) {
					if (gameSystem.japan) {
						if (get_have_item_num (app, 258, 1) > 0) {
							_drawStringWidthCenter ("「全快復活の珠」で全回復し、途中から戦闘を再開します。", 480, 126 + app.fonty);
						} else {
							_drawStringWidthCenter ("天星石１２０個で全回復し、途中から戦闘を再開します。", 480, 126 + app.fonty);
						}
					} else {
						if (get_have_item_num (app, 258, 1) > 0) {
							_drawStringWidthCenter ("Resume battle fully restored (Cost: Phoenix Pearl)", 480, 126 + app.fonty);
						} else {
							_drawStringWidthCenter ("Resume battle fully restored (Cost: 120 ALP)", 480, 126 + app.fonty);
						}
					}
				} else {
					if (app.q_active2 == 2) {
						if (gameSystem.japan) {
							_drawStringWidthCenter ("この戦闘の始めから再挑戦します。", 480, 126 + app.fonty);
							__setColor (app, 16711680);
							_drawStringWidthCenter ("※この戦闘で得た経験値やアイテムは全て失われます。", 480, 250 + app.fonty);
						} else {
							_drawStringWidthCenter ("Retry", 480, 126 + app.fonty);
							__setColor (app, 16711680);
							_drawStringWidthCenter ("※All experience and items gained in this battle will be lost.", 480, 250 + app.fonty);
						}
						__setColor (app, 16777215);
					} else {
						if (app.q_active2 == 3) {
							// Option 3 reads as a return to the title when btl_esc_flg is set, or
							// when scr_hensu[437] is nonzero and scr_hensu[438] is not 2;
							// otherwise it reads as quitting the battle.
							if (app.btl_esc_flg || (app.scr_hensu [437] != 0 && app.scr_hensu [438] != 2)) {
								if (gameSystem.japan) {
									_drawStringWidthCenter ("タイトルへ戻ります。", 480, 126 + app.fonty);
									__setColor (app, 16711680);
									_drawStringWidthCenter ("※この戦闘で得た経験値やアイテム全ては失われます。", 480, 250 + app.fonty);
								} else {
									_drawStringWidthCenter ("Return to Title", 480, 126 + app.fonty);
									__setColor (app, 16711680);
									_drawStringWidthCenter ("※All experience and items gained in this battle will be lost.", 480, 250 + app.fonty);
								}
							} else {
								if (gameSystem.japan) {
									_drawStringWidthCenter ("このまま戦闘を終了します。", 480, 126 + app.fonty);
								} else {
									_drawStringWidthCenter ("Quit Battle", 480, 126 + app.fonty);
								}
							}
							__setColor (app, 16777215);
						}
					}
				}
				if (gameSystem.japan) {
					_drawStringWidthCenter ("よろしいですか？", 480, 188 + app.fonty);
				} else {
					_drawStringWidthCenter ("Is this okay?", 480, 188 + app.fonty);
				}
				// Two confirmation rows are drawn. The row equal to q_selAsk gets bit 16384 on its
				// frame, background 3 and font bit 4.
				for (int i = 0; i < 2; i++) {
					int col_wakus = 128;
					int col_bage = 0;
					int font_col = 1;
					__setColor (app, 16777215);
					if (i == app.q_selAsk) {
						col_wakus |= 16384;
						__setColor (app, 16776960);
						col_bage = 3;
						font_col |= 4;
						setHutiColor (app, 0);
					}
					// sys_key_req_hosei_flg is cleared only while the window and cursor area are
					// drawn.
					app.sys_key_req_hosei_flg = 0;
					draw_win_cur_area (app, 80, 312 + i * 82 - 7, 800, 66, col_wakus, col_bage, 100, 14 + i);
					app.sys_key_req_hosei_flg = 1;
					if (gameSystem.japan) {
						drawString_sub_key (app, gameSystem.ask_str2 [i], 480, 322 + i * 82, font_col, 14 + i);
					} else {
						drawString_sub_key (app, gameSystem.e_ask_str2 [i], 480, 322 + i * 82, font_col, 14 + i);
					}
				}
				setFont (0, 30);
				// Input is read only while no effect is playing.
				if (app.efe_draw_flg == 0) {
					int se = 0;
					// Used only when no bit of 1225 is held in joyCnt: releasing a 49152 bit
					// selects the row given by get_sc_key_idx. Releasing on the row already
					// selected confirms (se 1). Releasing on the other row moves the cursor with
					// sound 23 (se 2) and skips confirming this frame.
					if ((app.joyCnt & 1225L) == 0L && (app.joyOldOffTrg & 49152L) != 0L) {
						int	i = (int)app.q_selAsk;
						app.q_selAsk = (sbyte)get_sc_key_idx (app.joyOldOffTrg & 49152L);
						if (i == (int)app.q_selAsk) {
							se = 1;
						} else {
							snd_req_sub (app, 23, 1);
							se = 2;
						}
					}
					if (se != 2) {
						// Confirming plays sound 24. Row 0 starts effect 14, and row 1 closes the
						// confirmation by clearing q_active2.
						if ((app.joyTrg & 1024L) != 0L || se != 0) {
							snd_req_sub (app, 24, 1);
							if (app.q_selAsk == 0) {
								efe_set (app, 14, 5, 0, 0, 0);
							} else {
								app.q_active2 = 0;
							}
						} else {
							if ((app.joyCnt & 9L) != 0L) {
								snd_req_sub (app, 23, 1);
								// Adding 1 and masking with 1 flips the selection between rows 0
								// and 1.
								app.q_selAsk = (sbyte)((int)(app.q_selAsk + 1) & 1);
							}
						}
					}
				}
			}
		}
		cock_waku_draw (app, 1);
		if (app.efe_draw_flg != 0) {
			disp_efe_ctrl (app);
			// While bit 128 of efe_draw_flg is set, the screen is blanked instead of drawing the
			// effect.
			if ((app.efe_draw_flg & 128) != 0) {
				__setColor (app, 0);
				_fillRect (0, 0, 960, 640);
			} else {
				efe_draw (app);
			}
		} else {
			// With no effect playing and any phase except 39, the screen is blanked and
			// scr_flg[59] is cleared.
			if (app.gamPha != 39) {
				__setColor (app, 0);
				_fillRect (0, 0, 960, 640);
				app.scr_flg [59] = 0;
			}
		}
	}

	private void pha_btl(GameLib app)
	{
		app.cptDrw |= 2;
		// btl_main runs, after srnd, unless bit 4 or 8 of btl_moji_flg is set; a retry of either
		// kind forces it to run.
		if ((app.btl_moji_flg & 12) == 0 || app.btl_retry_flg != 0 || (app.mayose_btl_retry_flg == true)) {
			srnd (app);
			this.btl_main (app);
		}
		// If btl_main set game_load_flg, the flag is cleared and this frame draws nothing.
		if (app.game_load_flg != 0) {
			app.game_load_flg = 0;
			return;
		}
		if (app.gamPha != 47) {
			int indi = 100;
			ran_critical_flash_chk (app);
			if ((app.other_flg & 512) != 0 && app.atk_btl_wait == 0) {
				app.other_flg &= -513;
			}
			req_flush (1);
			g2d_req_init (1f);
			app.chr_move_flg = false;
			// indi is the background brightness in percent, with ambient_light_chg_tim counting
			// down from 20. With a skill effect it falls: t=20 gives 100 and t=0 gives 30. Without
			// one it rises: t=20 gives 30 and t=1 gives about 96; at t=0 it stays 100.
			if (app.skl_effect_on == true) {
				float hosei = 1f - ((float)(20 - (int)app.ambient_light_chg_tim)) * 0.035f;
				indi = (int)(hosei * 100f);
				if (app.ambient_light_chg_tim != 0) {
					app.ambient_light_chg_tim -= 1;
				}
			} else {
				if (app.ambient_light_chg_tim != 0) {
					float hosei = 0.3f + ((float)(20 - (int)app.ambient_light_chg_tim)) * 0.035f;
					indi = (int)(hosei * 100f);
					app.ambient_light_chg_tim -= 1;
				}
			}
			// Mode 0 draws the back layers before the 3D scene. The mode 1 call after the
			// characters draws the front layers and advances every layer's frame.
			this.btl_map_draw (app, 0, indi, 0);
			draw3d_start (0, 0, 960, 640);
			draw3d_camera2 (this._cam, this._rot, app._up, this.field_of_view);
			app.chr_move_flg = false;
			// The colour, alpha, move, rotate and scale requests are applied before btl_char_disp,
			// so the models draw with this frame's changes.
			this.btl_chr_color_req_chk (app);
			this.btl_chr_alpha_req_chk (app);
			this.btl_chr_trans_req_chk (app);
			this.btl_chr_rotate_req_chk (app);
			this.btl_chr_scale_req_chk (app);
			this.btl_chr_scale_req_chk2 (app);
			this.btl_obj_animation_chk (app);
			this.btl_char_disp (app);
			this.btl_map_draw (app, 0, indi, 1);
			this.draw_2d_req_draw_sub (app, 3, 0);
			// Example for one slot starting at tim 0 with num 2: tick 0 fills and sets num to 1;
			// ticks 1 to 3 only count; tick 4 fills, num reaches 0 and the flag is cleared.
			for (int i = 0; i < 3; i++) {
				if (cam_flush_flg [i]) {
					if (cam_flush_tim [i] % 4 == 0) {
						__setColor (app, (int)(cam_flush_col [i].r * 255f) << 16 | (int)(cam_flush_col [i].g * 255f) << 8 | (int)(cam_flush_col [i].b * 255f));
						_fillRect (-screen_ofx, -screen_ofy, screen_width, screen_height);
						cam_flush_num [i] -= 1;
					}
					if (cam_flush_num [i] != 0) {
						cam_flush_tim [i] += 1;
					} else {
						cam_flush_flg [i] = false;
					}
				}
			}
			this.efe_control ();
			this.draw_req_effect (0, 500);
			this.dam_draw (app);
			// The shown combo count catches up by at most 2 per frame. Example: a target of 7 from
			// 2 shows 4, 6 and then 7.
			if (app.skl_combo_draw_num_sub > app.skl_combo_draw_num) {
				app.skl_combo_draw_num += 1;
				if (app.skl_combo_draw_num_sub > app.skl_combo_draw_num) {
					app.skl_combo_draw_num += 1;
				}
			}
			// The action queue is drawn only before the result screen, before the battle ends and
			// without a shortcut.
			if (!app.result_start_flg && !app.btl_end_flg && app.btl_short_cut_num < 16) {
				this.que_tbl_move_draw (app);
			}
			app.dram_draw_flg = false;
			if (app.btl_jump != 1) {
				this.btl_cock_draw (app);
			}
		}
		// When btl_pha is 28, the battle text is drawn before the overlays; otherwise it is drawn
		// after the chart further down. Either way it is drawn once per frame when there is no
		// retry.
		if (app.btl_pha == 28 && app.btl_retry_flg == 0) {
			this.btl_moji_disp (app);
		}
		// The English layout uses a wider window shifted left to fit " HIT".
		if (app.skl_combo_draw_num >= 1) {
			__setColor (app, 16777215);
			if (gameSystem.japan) {
				window_draw (app, 852 + this.screen_ofx, 454 - this.screen_ofy, 104, 36, 1, 3, 100, 100);
				this.draw_kazu_img (app, app.skl_combo_draw_num, 1, 852 + screen_ofx + 36, 454 - screen_ofy + 10, 0, 1, 0);
				_drawString("HIT",852 + screen_ofx + 36 + 16,454 - screen_ofy);
			} else {
				window_draw(app,840 + screen_ofx,454 - screen_ofy,116,36,1,3,100,100);
				this.draw_kazu_img(app,app.skl_combo_draw_num,1,844 + screen_ofx + 36,454 - screen_ofy + 10,0,1,0);
				_drawString(" HIT",842 + screen_ofx + 36 + 16, 457 - screen_ofy);
			}
		}
		cock_disp(app);
		cock_waku_draw(app, 1);
		if (app.btl_pha == 38) {
			this.btl_chart_draw(app);
		}
		obj_ani_end_chk(app);
		if (app.btl_pha != 28 && app.btl_retry_flg == 0) {
			this.btl_moji_disp(app);
		}
		// In phase 47 the frame is blanked and btl_eve_work_init runs instead of handling the
		// sound requests.
		if (app.gamPha != 47) {
			snd_req_chk(app);
		} else {
			if (app.gamPha == 47) {
				__setColor(app, 0);
				_fillRect(0,0,960,640);
				btl_eve_work_init(app);
			}
		}
		game_end_chk(app);
		app.btl_pause_flg = 0;
	}
	
	private void btl_skill_item_menu(GameLib app)
	{
		// An item_show_mode of 1 shows the item list; any other value shows the skill and status
		// view.
		if (app.item_show_mode == 1) {
			menu_item_draw(app);
		} else {
			menu_stat_skill_draw(app);
		}
	}
	
	/// <summary>
	/// Draws the layers of layout btbg_kousei_tbl_idx. Mode 0 draws the layers whose frame count is
	/// not negative, and mode 1 draws the negative ones and advances every layer's frame, so mode 1
	/// must be called once per frame.
	/// </summary>
	private void btl_map_draw(GameLib app, int ofs_x, int ab_col, int mode)
	{
		int posx, posy;
		int cnt, banme;
		if (this.cam_shake_flg) {
			// kakudo steps through 0 to 3 every 4 ticks; only the values 0 and 2 change ofs_x.
			int kakudo = (this.cam_shake_time / 4) & 3;
			if (kakudo == 0) {
				ofs_x = 5;
			} else {
				if (kakudo == 2) {
					ofs_x -= 5;
				}
			}
		} else {
			if (this.cam_shake_time2 != 0) {
				// Masking with 2 gives only 0 or 2, alternating every 2 ticks.
				int kakudo2 = (this.cam_shake_time2 / 2) & 2;
				if (kakudo2 == 0) {
					ofs_x = 1;
				} else {
					if (kakudo2 == 2) {
						ofs_x--;
					}
				}
			}
		}
		int banme_cnt = 0;
		int i;
		for (i = 0; i < this.bt_map_kousei_dat[(int)app.btbg_kousei_tbl_idx][0]; i++) {
			// The sign of the frame count only chooses the pass; its absolute value is the length
			// of the movement.
			int n = Math.Abs(this.bt_map_kousei_dat[(int)app.btbg_kousei_tbl_idx][1 + i * 10]);
			if ((mode == 0 && this.bt_map_kousei_dat[(int)app.btbg_kousei_tbl_idx][1 + i * 10] >= 0) || (mode == 1 && this.bt_map_kousei_dat[(int)app.btbg_kousei_tbl_idx][1 + i * 10] < 0)) {
				// At or past the last frame the layer sits at its end position. A count of 0
				// always takes this branch for a frame that isn't negative, so no division by zero
				// happens. Otherwise the position is interpolated: start x 0, end x 100, n 10 and
				// frame 3 give 30.
				if (app.btbg_act_koma[i] >= n - 1) {
					posx = this.bt_map_kousei_dat[(int)app.btbg_kousei_tbl_idx][1 + i * 10 + 4];
					posy = this.bt_map_kousei_dat[(int)app.btbg_kousei_tbl_idx][1 + i * 10 + 5];
				} else {
					float n2 = (float)(this.bt_map_kousei_dat[(int)app.btbg_kousei_tbl_idx][1 + i * 10 + 4] - this.bt_map_kousei_dat[(int)app.btbg_kousei_tbl_idx][1 + i * 10 + 2]) / (float)n;
					float n3 = (float)(this.bt_map_kousei_dat[(int)app.btbg_kousei_tbl_idx][1 + i * 10 + 5] - this.bt_map_kousei_dat[(int)app.btbg_kousei_tbl_idx][1 + i * 10 + 3]) / (float)n;
					posx = this.bt_map_kousei_dat[(int)app.btbg_kousei_tbl_idx][1 + i * 10 + 2] + (int)(n2 * (float)app.btbg_act_koma[i]);
					posy = this.bt_map_kousei_dat[(int)app.btbg_kousei_tbl_idx][1 + i * 10 + 3] + (int)(n3 * (float)app.btbg_act_koma[i]);
				}
				// The direction flag chooses whether screen_ofy moves the layer down or up.
				if (this.bt_map_kousei_dat[(int)app.btbg_kousei_tbl_idx][1 + i * 10 + 9] != 0) {
					posy += screen_ofy;
				} else {
					posy -= screen_ofy;
				}
				if (this.bt_map_kousei_dat[(int)app.btbg_kousei_tbl_idx][1 + i * 10 + 8] == 0) {
					banme = this.bt_map_kousei_dat[(int)app.btbg_kousei_tbl_idx][1 + i * 10 + 1];
				} else {
					// For an animated layer, example: step 4, cycle 3 and frame 13 give 13/4 = 3
					// and 3%3 = 0, so the base image is used.
					banme = this.bt_map_kousei_dat[(int)app.btbg_kousei_tbl_idx][1 + i * 10 + 1] + app.btbg_act_koma[i] / this.bt_map_kousei_dat[(int)app.btbg_kousei_tbl_idx][1 + i * 10 + 8] % this.bt_map_kousei_dat[(int)app.btbg_kousei_tbl_idx][1 + i * 10 + 7];
				}
				// Copies are laid side by side, spaced by the image width all_ptn[banme*4+2].
				for (cnt = 0; cnt < this.bt_map_kousei_dat[(int)app.btbg_kousei_tbl_idx][1 + i * 10 + 6]; cnt++) {
					SprReqSub (shared_data.all_img [(int)app.all_idx [banme]], posx + ofs_x + this.shared_data.btl_scr_ofs_x - banme_cnt + cnt * app.all_ptn [banme * 4 + 2], posy, app.all_ptn [banme * 4], app.all_ptn [banme * 4 + 1], app.all_ptn [banme * 4 + 2], app.all_ptn [banme * 4 + 3], 0, 0, 100, 100, 0, -1, 0, 100, ab_col);
				}
			}
			// Frames advance and wrap at n only in the mode 1 pass.
			if (mode == 1) {
				app.btbg_act_koma[i]++;
				if (app.btbg_act_koma[i] >= n) {
					app.btbg_act_koma[i] = 0;
				}
			}
		}
	}
	
	/// <summary>
	/// Applies the defend action for the character at the head of the action queue. It sets bit 1
	/// of that character's flags and requests animation 3 for its model.
	/// </summary>
	private void def_action_set(GameLib app)
	{
		int scr_hen287 = (int)app.scr_hensu [1211 + (int)app.btl_act_que_tbl [0]];
		int rtCode;
		int flash_num = 0;
		bool flash_req_flg = false;
		app.btl_chr_flg [(int)app.btl_act_que_tbl [0]] |= 1;
		btl_animation_req (scr_hen287, 3, 0f, 0, 0);
		btl_n_animation_req (app, scr_hen287, 3, 0f, 0, -1);
		// Buffs apply only in areas below 3. A stat whose add value is not 25 checks equipment
		// effects 31 to 34. Each buff that applies pushes the next flash 12 later: strength and
		// mind give offsets 0 and 12.
		if (app.btl_chr_area [(int)app.btl_act_que_tbl [0]] < 3) {
			if (app.btl_chr_add_str [(int)app.btl_act_que_tbl [0]] != 25) {
				rtCode = soubi_kouka_chk (app, app.btl_act_que_tbl [0], 31);
				if (rtCode != 0) {
					para_chg_dat_set (app, app.btl_act_que_tbl [0], rtCode, 0, 1, 5, 5, 12, 25, 1);
					flash_req_flg = true;
					flash_num += 12;
				}
			}
			if (app.btl_chr_add_def [(int)app.btl_act_que_tbl [0]] != 25) {
				rtCode = soubi_kouka_chk (app, app.btl_act_que_tbl [0], 32);
				if (rtCode != 0) {
					para_chg_dat_set (app, app.btl_act_que_tbl [0], rtCode, flash_num, 2, 5, 5, 13, 25, 1);
					flash_req_flg = true;
					flash_num += 12;
				}
			}
			if (app.btl_chr_add_mnd [(int)app.btl_act_que_tbl [0]] != 25) {
				rtCode = soubi_kouka_chk (app, app.btl_act_que_tbl [0], 33);
				if (rtCode != 0) {
					para_chg_dat_set (app, app.btl_act_que_tbl [0], rtCode, flash_num, 3, 5, 5, 14, 25, 1);
					flash_req_flg = true;
					flash_num += 12;
				}
			}
			if (app.btl_chr_add_agl [(int)app.btl_act_que_tbl [0]] != 25) {
				rtCode = soubi_kouka_chk (app, app.btl_act_que_tbl [0], 34);
				if (rtCode != 0) {
					para_chg_dat_set (app, app.btl_act_que_tbl [0], rtCode, flash_num, 0, 5, 5, 11, 25, 1);
					flash_req_flg = true;
				}
			}
			// If any of the four stats is not at 25, equipment effect 35 can raise all of them.
			if (app.btl_chr_add_agl [(int)app.btl_act_que_tbl [0]] != 25 || app.btl_chr_add_str [(int)app.btl_act_que_tbl [0]] != 25 || app.btl_chr_add_def [(int)app.btl_act_que_tbl [0]] != 25 || app.btl_chr_add_mnd [(int)app.btl_act_que_tbl [0]] != 25) {
				rtCode = soubi_kouka_chk_sub (app, app.btl_act_que_tbl [0], 35, 1);
				if (rtCode != 0) {
					para_all_up_set (app, app.btl_act_que_tbl [0], rtCode, 0);
					flash_req_flg = true;
				}
			}
			// Formation effect 26 queues two changes of 25, at offsets 0 and 12, for every party
			// member.
			if (jinkei_kouka_chk (app, app.btl_act_que_tbl [0], 26, 0) != 0) {
				for (rtCode = 0; rtCode < app.btl_ply_max; rtCode++) {
					para_chg_dat_set (app, rtCode, 25, 0, 1, 5, 5, 12, 25, 1);
					para_chg_dat_set (app, rtCode, 25, 12, 2, 5, 5, 13, 25, 1);
				}
			}
		}
		// The message appears only for equipment effects; the formation effect alone does not set
		// flash_req_flg.
		if (flash_req_flg) {
			item_kouka_msg_set (app, app.kouka_hatudou_soubi, 1);
		}
		app.not_flip_cnt = 2;
	}
	
	/// <summary>
	/// Returns 2 or 9. Skills 27 to 44 always give 2 without reading the table. Other skills give 2
	/// for field 10 of 118, field 13 of -9 or field 3 of 1. They give 9 for field 3 of 2 or 4, for
	/// field 3 of 9, 10 or 11 with field 2 zero, or for field 10 of 119, and 2 otherwise. Example:
	/// field 3 of 10 with field 2 of 1 gives 2.
	/// </summary>
	private int btl_com_dat_get(GameLib app, int skl_dat)
	{
		int com_dat;
		if (skl_dat >= 27 && skl_dat < 45) {
			com_dat = 2;
		} else {
			if (this.skill_data_tbl [skl_dat] [10] == 118 || this.skill_data_tbl [skl_dat] [13] == -9 || this.skill_data_tbl [skl_dat] [3] == 1) {
				com_dat = 2;
			} else {
				if (this.skill_data_tbl [skl_dat] [3] == 2 || this.skill_data_tbl [skl_dat] [3] == 4) {
					com_dat = 9;
				} else {
					if ((this.skill_data_tbl [skl_dat] [3] == 9 || this.skill_data_tbl [skl_dat] [3] == 11 || this.skill_data_tbl [skl_dat] [3] == 10) && this.skill_data_tbl [skl_dat] [2] == 0) {
						com_dat = 9;
					} else {
						if (this.skill_data_tbl [skl_dat] [10] == 119) {
							com_dat = 9;
						} else {
							com_dat = 2;
						}
					}
				}
			}
		}
		return com_dat;
	}
}

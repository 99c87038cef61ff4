/*
 * Implements the zukan menu's back-key handling, loading and freeing of monster models in object
 * slots 8+idx, companion placement checks against script variables, and two reusable list widgets.
 * item_list_draw and item_list_ctrl_sub form a paged grid list whose selection state lives in
 * app.itemIdx and app.itemIdxSta, and drag_button_* keeps that state in step with dragging.
 * dram_roll_item_draw and dram_item_list_ctrl form a roll list that wraps around, with its
 * per-list tables keyed by drag_id. Both draw methods narrow the 2D clip area with g2d_req_init
 * and clear clip_enable_flg, then restore the full layer and set the flag back to true before they
 * return.
 */
using System;
using UnityEngine;
using UnityEngine.UI;


public partial class gameSystem {
	// ======================================================
	// メニュー
	// ======================================================


	private short[] mon_zukan_atama_tbl2;
	//item_list_ctrl のリスト行 i のタッチキー (タッチ番号 14 + i)。get_sc_key_idx が返す番号 = 行
	private long[] key_def_tbl = { 1L << 14, 1L << 15, 1L << 16, 1L << 17, 1L << 18 };

	// ----------------------------------------------------

	private string[] otomon_zukan_kasira_str = { "仲間", "特別な仲間" };
	/// <summary>
	/// English counterparts of the Japanese heading tables; item_list_draw picks an entry with the
	/// index list[k] * -1 - 2, so a list value of -2 selects entry 0 and -3 selects entry 1.
	/// </summary>
	private string[] e_otomon_zukan_kasira_str = { "Companions", "Special Companions" };
	private string[] otomon_zukan_kasira_str2 = { "加入済み", "未加入" };
	private string[] e_otomon_zukan_kasira_str2 = { "In Party", "Not in Party" };
	/// <summary>
	/// Job headings used when otomon_zukan_sort_type is 1; list values -2 through -7 map to these
	/// six entries.
	/// </summary>
	private string[] nakama_job_name = { "戦士", "魔法使い", "僧侶", "盗賊", "狩人", "その他" };
	private string[] e_nakama_job_name = { "Warrior", "Mage", "Priest", "Thief", "Hunter", "Other" };


	// ----------------------------------------------------
	// メニュー：図鑑
	// ----------------------------------------------------

	private void menu_zukan_ret( gameSystem.GameLib app )
	{
		// The cases are checked in priority order: an open sub menu closes first, then a pending
		// jump return, then (only when no effect is drawing) the selUse state, and only after
		// those does the screen itself exit.
		if( app.selSubMnu != 0 ) {
			app.selSubMnu = 0;
		}
		else if( app.zukan_jump_flg != 0 ) {
			// Zキージャンプ
			app.zukan_jump_flg = 0;

			// 図鑑データ登録
			zukan_data_touroku( app );

			//カーソルを復帰
			app.itemIdx    = app.itemIdxKeep;
			// Restores the cursor and scroll start that were saved before the jump, so the list
			// returns to where it was.
			app.itemIdxSta = app.itemIdxStaKeep;


			// Rebuilds drag slot 0 from the restored itemIdxSta so that the drag bar's scroll
			// position matches the restored cursor.
			drag_button_init( 0, 1, 408, 72, app.have_item_list_max, 6, 1, app.itemIdxSta );
			hard_key_data_init( app, KEY_DIR_2, 6 );

			app.sync_time = KEY_DIR_ALL;
			// Frees image group 1, the same group that menu_zukan_map_ret frees.
			image_delete( app, 1 );
			app.not_flip_cnt = 1;
		}
		else if( app.efe_draw_flg == 0 ) {
			if( app.selUse != 0 ) {
				app.selUse = 0;
			}
			else {
				app.genCnt       = 0;
				app.sftKeyChg2   = 0;
				// When the companion view is open, it returns to menu 6 and puts the hard-key
				// cursor back from hard_key_x_kp/y_kp; otherwise it deletes model 0 and returns to
				// menu 7.
				if( app.otomon_zukan_flg ) {
					//描画を破棄
					image_delete( app, 4 );
					image_delete( app, 5 );

					app.sub_cock_draw_cancel_flg = 0;

					app.selEqu            = 0;
					app.selOdr            = 0;
					app.selOptSta         = 0;
					app.otomon_zukan_flg  = false;
					// ［すべてを表示する］フラグも OFF に戻す
					app.otomon_zukan_all_flg = false;
					app.selMnu            = 6;
					app.itemIdx           = 0;
					app.itemIdxSta        = 0;

					//前回のカーソル復帰
					if( app.otomon_labo_flg ) {
						// Labo mode restores with mode 3, and the normal path restores with mode 1
						// on the leader's position.
						hard_key_init( app, 3, app.hard_key_x_kp, app.hard_key_y_kp, 0, 0 );
					}
					else {
						hard_key_init( app, 1, app.hard_key_x_kp, app.hard_key_y_kp, leader_num_get( app ), 0 );
					}
					// Cleared only after it has picked the restore mode above.
					app.otomon_labo_flg = false;
				}
				else {
					app.sub_cock_draw_cancel_flg = 0;

					// Frees the model that was loaded into object slot 8 with idx 0.
					zukan_mon_img_del( app, 0 );

					app.selMnu = 7;
					sel_ctrl_sub_init( app, 2, app.selSys, 7, 4, 1 );
				}
				kill_menu(  );
			}
		}
		else {
			// While an effect is still drawing the back key is ignored, and only this flag is set.
			menu_ret_snd_cancel_flg = 1;
		}
	}

	/// <summary>
	/// Returns idx minus (the number of leading table entries not greater than idx, minus one). For
	/// example, a table of {0, 5, 12} with idx 7 stops at i = 2 and returns 7 - 1 = 6.
	/// </summary>
	private int zukan_no_get( gameSystem.GameLib app, int idx )
	{
		int i;

		// The scan stops at the first entry greater than idx, so it gives a count of entries at or
		// below idx only when the table is in ascending order.
		for( i = 0 ; i < mon_zukan_atama_tbl2.Length ; i++ ) {
			if( mon_zukan_atama_tbl2[i] > idx ) {
				break;
			}
		}
		return idx - ( i - 1 );
	}


	private void zukan_mon_img_get( gameSystem.GameLib app, int img_no, int idx, float scalex, float scaley, float scalez )
	{
		// A negative img_no passes -1 as the first id. Otherwise the low byte is the first id and
		// bits 8 to 15 are the second, so 0x0203 gives 3 and 2.
		btl_mon_fbx_road( app, img_no < 0 ? -1 : ( img_no & 255 ), ( img_no >> 8 ) & 255, idx, -2 );

		// The model sits in object slot 8 + idx, and it is scaled only when the load actually
		// created an object.
		if( (UnityEngine.Object)GSYS.cobj_data_obj[8 + idx] != (UnityEngine.Object)null ) {
			M_postScale( 8 + idx, scalex, scaley, scalez );
		}
	}



	private void otomon_img_get( gameSystem.GameLib app, int img_no, int pal, float scalex, float scaley, float scalez, int obj_idx )
	{
		// The companion models are requested with an offset of 100 added to img_no, and pal is
		// passed through unchanged.
		btl_mon_fbx_road( app, 100 + img_no, pal, obj_idx, -2 );

		if( (UnityEngine.Object)GSYS.cobj_data_obj[8 + obj_idx] != (UnityEngine.Object)null ) {

			// When hanten_otomo_chk reports the model as flipped, the x scale is negated to mirror
			// it.
			if( hanten_otomo_chk( img_no ) != 0 ) {
				M_postScale( 8 + obj_idx, scalex * -1.0f, scaley, scalez );
			}
			else {
				M_postScale( 8 + obj_idx, scalex, scaley, scalez );
			}
		}

	}



	/// <summary>
	/// Undoes zukan_mon_img_get for the same idx: it deletes object 8 + idx and texture 116 + idx,
	/// resets the texture-name cache and asks for a resource unload.
	/// </summary>
	private void zukan_mon_img_del( gameSystem.GameLib app, int idx )
	{
		deleteGameObjectRec( 8 + idx );
		deleteTexRec( 116 + idx );
		keep_read_tex_name_reset();
		GSYS.res_unload_req_flg = 1;
	}

	/// <summary>
	/// Does the same as zukan_mon_img_del, for models loaded by otomon_img_get.
	/// </summary>
	private void otomon_img_del( gameSystem.GameLib app, int idx )
	{
		deleteGameObjectRec( 8 + idx );
		deleteTexRec( 116 + idx );
		keep_read_tex_name_reset();
		GSYS.res_unload_req_flg = 1;
	}


	// ----------------------------------------------------
	// 図鑑マップ画面
	// ----------------------------------------------------
	private void menu_zukan_map_init( gameSystem.GameLib app )
	{
		// genCnt starts a three-step countdown that menu_zukan_map_ctrl decrements once per
		// control call until it reaches 0.
		world_map_show_init( app );
		app.genCnt = 3;
		app.genFlg = 0;
		app.selOpt = 0;
		app.not_flip_cnt = 1;
		add_menu( new Delegate( menu_zukan_map_ctrl ), new Delegate( menu_zukan_draw ), new Delegate( menu_zukan_map_ret ) );
	}

	private void menu_zukan_map_ctrl( gameSystem.GameLib app )
	{
		if( app.genCnt != 0 ) {
			app.genCnt--;
		}
	}

	private void menu_zukan_map_ret( gameSystem.GameLib app )
	{
		// Frees the map image group and clears the jump flag before the menu is removed, so
		// menu_zukan_ret does not take the jump-return path afterwards.
		image_delete( app, 1 );

		// マップにいる時に、引いたらジャンプ機能を OFF に戻す
		app.zukan_jump_flg = 0;

		kill_menu(  );
	}

	/// <summary>
	/// Returns 1 when any of the six pairs has state 3 at scr_hensu[3690 + i] and holds this
	/// companion at scr_hensu[3696 + i]; otherwise it returns 0.
	/// </summary>
	private int otomon_haken_chk( gameSystem.GameLib app, int otomon_no )
	{
		int i;
		int flg = 0;

		for( i = 0 ; i < 6 ; i++ ) {
			// The slot stores otomon_no + 1, so a stored 0 never matches companion 0.
			if( ( app.scr_hensu[3690 + i] == 3 ) && ( app.scr_hensu[3696 + i] == ( otomon_no + 1 ) ) ) {
				flg = 1;
				break;
			}
		}

		return flg;
	}

	/// <summary>
	/// Same scan as otomon_haken_chk, but it tests for state 2.
	/// </summary>
	private int otomon_haichi_chk( gameSystem.GameLib app, int otomon_no )
	{
		int i;
		int flg = 0;

		for( i = 0 ; i < 6 ; i++ ) {
			if( ( app.scr_hensu[3690 + i] == 2 ) && ( app.scr_hensu[3696 + i] == ( otomon_no + 1 ) ) ) {
				flg = 1;
				break;
			}
		}

		return flg;
	}

	private int otomon_use_chk( gameSystem.GameLib app, int otomon_no, int msg_draw_flg, int chk_slot )
	{
		int ret = 0;
		int use_chk;

		// The party-slot check takes precedence: a companion in a slot returns 1 without checking
		// the strategy placement.
		if( nakama_slot_set_chk( app, otomon_no, chk_slot ) != 0 ) {
			if( japan ) {
				if( msg_draw_flg != 0 ) {
					dialog( app, "この仲間はパーティメンバーに入っています。" );
				}
			}
			else {
				if( msg_draw_flg != 0 ) {
					dialog( app, "This companion is in party." );
				}
			}
			ret = 1;
		}
		else {
			use_chk = nakama_kumiai_set_chk( app, otomon_no );
			if( japan ) {
				if( ( use_chk != 0 ) && ( msg_draw_flg != 0 ) ) {
					dialog( app, "この仲間は戦略会議場に配置中です。" );
				}
			}
			else {
				if( ( use_chk != 0 ) && ( msg_draw_flg != 0 ) ) {
					dialog( app, "This companion is in strategy room." );
				}
			}
			// Returns nakama_kumiai_set_chk's value unchanged, so a caller should test for nonzero
			// rather than for 1.
			ret = use_chk;
		}

		return ret;
	}


	// ----------------------------------------------------
	// 多機能リスト制御 描画
	// ----------------------------------------------------
	private void item_list_draw( gameSystem.GameLib app, int x, int y, int wh, int ht, int xwh, int wht, short[] list, string[] draw_str_tbl, ref int draw_idx_sta, int draw_dip_max, int list_max, int x_line, int now_sel, int stop_sel, int draw_type, int sys_key_st )
	{
		int x_ofs;
		int y_ofs;
		int wh_ofs;
		int i;
		int j;
		int k;
		int l;
		int mx;
		int btn_type;
		int font_sta;
		string str = string.Empty;
		bool clip_keep  = clip_enable_flg;
		int bar_x;
		int bar_y;
		int bgx;
		int bgy;
		int bar_w;
		int bar_h;
		int drag_draw_foudt;
		int bar_scalex = 0;
		int bar_scaley = 0;
		int bxw  = 0;
		int dram_ofs;

		x_ofs = x;
		y_ofs = y;

		// mx keeps the original visible count for the clip height, because draw_dip_max may grow
		// below.
		mx = draw_dip_max;

		// ----------------------------------------------------
		// ドラッグバー
		// ----------------------------------------------------
		i = drag_button_draw_ctrl( 0, ref x, ref y, ref draw_idx_sta );
		// While the bar is being dragged, one more row of x_line cells is drawn (unless the list
		// is already at its end) so that the partly scrolled row is filled, and the highlight is
		// suppressed.
		if( i != 0 ) {
			if( draw_idx_sta < ( list_max - draw_dip_max ) ) {
				draw_dip_max += x_line;
			}
			drag_draw_foudt = 0;
		}
		else {
			drag_draw_foudt = 1;
		}


		bgx = bgy = 100;

		// 商人パネルの広さ調整
		if( ( draw_type == 9 ) || ( draw_type == 10 ) || ( draw_type == 11 ) ) {
			// Draw types 9 to 11 widen the clip area to the left by KEY_DIR_11.
			dram_ofs = KEY_DIR_11;
		}
		else {
			dram_ofs = 0;
		}

		// ----------------------------------------------------
		// リスト描画
		// ----------------------------------------------------

		if( app.list_camera_cancel == 0 ) {
			// 描画範囲設定
			if( xwh != 0 ) {
				wh_ofs = xwh;
			}
			else {
				wh_ofs = wh;
			}

			req_flush( 1 );
			// The clip height is the number of rows times the pitch minus the trailing gap. For
			// example, wht 80, ht 72, mx 6 and x_line 1 give 480 - 8 = 472.
			g2d_req_init( layer_zoom[ cam_layer ], x_ofs - dram_ofs + (float)screen_ofx, y_ofs - screen_ofy, ( wh_ofs * x_line ) + dram_ofs, ( wht * mx / x_line ) - ( wht - ht ) , ( ( wh_ofs * x_line ) + dram_ofs ) / 2, ( ( wht * mx / x_line ) - ( wht - ht ) ) / 2 );

			clip_enable_flg = false;

			// x and y are rebased to the clip origin, so every cell position below is relative to
			// it.
			x = x - ( x_ofs - dram_ofs + screen_ofx );
			y = y - ( y_ofs + screen_ofy );
		}

		// k is the list index of the first visible cell, taken after drag_button_draw_ctrl may
		// have moved draw_idx_sta.
		k = draw_idx_sta;

		// ----------------------------------------------------
		// リスト描画
		// ----------------------------------------------------
		for( i = 0 ; i < draw_dip_max ; i++ ) {
			// Cells fill row by row. For example, with x_line 2, cell i = 3 is at column 1, row 1.
			x_ofs = x + ( i % x_line ) * xwh;
			y_ofs = y + ( i / x_line ) * wht;

			bxw = 100;

			int draw_option;
			int font_option;
			draw_option = ( 2 + 2 );
			__setColor( app, 0xffffff );

			font_option = 0;
			setHutiColor( app, 0 );

			// Only the selected entry is highlighted, and only when the bar is not being dragged
			// and stop_sel is not -2.
			if( ( k == now_sel ) && ( drag_draw_foudt == 1 ) && ( stop_sel != -2 ) ) {
				// && binds tighter than ||, so this reads as (type 9/10 with selGrp 1) or (type 11
				// with hard_key_now 2). Those cases get bit 24 and keep white text, and all other
				// highlights get bit 14 (bit 25 for type 0) and yellow text.
				if( ( ( draw_type == 9 ) || ( draw_type == 10 ) ) && ( app.selGrp == 1 ) ||
					( draw_type == 11 ) && ( app.hard_key_now == 2 ) ) {
					draw_option |= ( 1 << 24 );
				}
				else {
					if( draw_type != 0 ) {
						draw_option |= ( 1 << 14 );
					}
					else {
						draw_option |= ( 1 << 25 );
					}

					__setColor( app, 0xffff00 );
				}
			}

			// In type 0 with selGrp 0, the gray color overrides any yellow highlight set above.
			if(  ( draw_type == 0 ) && ( app.selGrp == 0 ) ) {
				// 選択していない時は落ち着いた色にする
				bxw /= 2;
				__setColor( app, 0x888888 );

			}

			// Cells beyond list_max get an empty frame of style 3, with no text and no touch area.
			if( k >= list_max ) {
				window_draw( app, x_ofs, y_ofs, wh, ht, draw_option, 3, 100, 100 );
			}
			else {
				window_draw( app, x_ofs, y_ofs, wh, ht, draw_option, 1, 100, 100 );

				// Each visible row registers touch area sys_key_st + i; a negative sys_key_st
				// turns this off.
				if( sys_key_st >= 0 ) {
					sys_key_req( sys_key_st + i, x_ofs, y_ofs, wh, ht, 1, 2 );
				}

				if( draw_type == 0 ) {
					// For type 0 each entry owns three consecutive strings. For example, list[k] =
					// 4 uses indices 12, 13 and 14.
					drawString( draw_str_tbl[list[k] * 3 + 0], x_ofs + KEY_DIR_4, y_ofs + 8 );

					if( japan ) {
						drawString_sub( app, draw_str_tbl[list[k] * 3 + 1], x_ofs + 490, y_ofs + 8, 1 );
					}
					else {
						// The English layout shifts the second string left by KEY_DIR_10 and
						// passes one more size argument.
						drawString_sub( app, draw_str_tbl[list[k] * 3 + 1], x_ofs + ( 490 - KEY_DIR_10 ), y_ofs + 8, 1, 14 );
					}

					// The font is changed for the third string and set back to KEY_DIR_16
					// afterwards, so the following cells are unaffected.
					setFont( 0, KEY_DIR_10 );

					if( japan ) {
						drawString_sub( app, draw_str_tbl[list[k] * 3 + 2], x_ofs + ( wh / 2 ), y_ofs + KEY_DIR_MENU, 1 );
					}
					else {
						drawString_sub( app, draw_str_tbl[list[k] * 3 + 2], x_ofs + ( wh / 2 ), y_ofs + KEY_DIR_MENU, 1, KEY_DIR_SC_DN );
					}

					setFont( 0, KEY_DIR_16 );
				}
				else if( draw_type == 11 ) {
					// ソート条件画面のアイテム制御
					drawStringCenter( draw_str_tbl[k], x_ofs + 168, y_ofs + 14 );
				}
				else if( ( draw_type == 9 ) || ( draw_type == 10 ) ) {
					// 仲魔選択画面
					if( list[k] > -1 ) {
						// In types 9 and 10, list[k] >= 0 is a real entry, -1 is an entry not yet
						// obtained, and values of -2 or less are headings.
						if( draw_type == 9 ) {
							drawString_sub( app, draw_str_tbl[k], x_ofs + ( wh / 2 ), y_ofs + KEY_DIR_8, font_option | 1 );
						}
						else {
							// Names longer than 8 characters are drawn in the smaller font, which
							// is then restored.
							if( draw_str_tbl[k].Length <= 8 ) {
								drawString_sub( app, draw_str_tbl[k], x_ofs + 68, y_ofs + KEY_DIR_8, font_option | 0 );
							}
							else {
								setFont( 0, KEY_DIR_10 );
								drawString_sub( app, draw_str_tbl[k], x_ofs + 68, y_ofs + KEY_DIR_8, font_option | 0 );
								setFont( 0, KEY_DIR_16 );
							}
						}

						if( draw_type == 10 ) {
							l = list[k];
							// Values of 300 or more have 300 subtracted and skip the level
							// display. For example, 305 becomes companion 5 with no number, while
							// 5 shows scr_hensu[3764] + 1.
							if( l >= 300 ) {
								l -= 300;
							}
							else {
								draw_ptn( app, 290, x_ofs + 324, y_ofs + 14 + 14 );
								draw_kazu_img( app, app.scr_hensu[3759 + l] + 1, 1, x_ofs + 382, y_ofs + 14 + 14, 0, 1, 0 );
							}

							// The icon pattern is 291 plus the companion's parameter selected by
							// KEY_DIR_6.
							draw_ptn( app, 291 + otomon_para_get( app, l, KEY_DIR_6, -1 ), x_ofs + 8, y_ofs + KEY_DIR_SC_UP );

							// A mark is drawn when the companion is placed in kumiai, or when it
							// sits in a slot: normally this tests slot selCurPos, and in labo mode
							// it tests with -1.
							if( ( nakama_kumiai_set_chk( app, l ) != 0 ) || ( !app.otomon_labo_flg && ( nakama_slot_set_chk( app, l, app.selCurPos ) != 0 ) ) || ( app.otomon_labo_flg && ( nakama_slot_set_chk( app, l, -1 ) != 0 ) ) ) {
								draw_ptn( app, KEY_DIR_2, x_ofs + 8 + 60 - KEY_DIR_9, y_ofs + KEY_DIR_SC_UP + KEY_DIR_MAX - KEY_DIR_9 );
							}
						}

						// shop_price_list is indexed by the list position k, not by list[k].
						if( app.shop_price_list[k] != 0 ) {
							draw_ptn( app, 189, x_ofs + 187, y_ofs + 6 );
						}
					}
					else if( list[k] == -1 ) {
						// Placeholders and headings are positioned from the rebased x, so they are
						// placed relative to the clip origin, not to the cell column.
						if( japan ) {
							// 仲間未確保
							drawString_sub( app, "？？？？？？？？", x + 204, y_ofs + KEY_DIR_8, font_option | 1 );
						}
						else {
							// 仲間未確保
							drawString_sub( app, "???", x + 204, y_ofs + KEY_DIR_8, font_option | 1 );
						}
					}
					else {
						// リスト番号マイナス
						if( draw_type == 9 ) {
							if( japan ) {
								// 精息地点
								if( zukan_list_kaihou_chk( app, list, k, list_max ) != 0 ) {
									// zukan_list_kaihou_chk decides whether the area's name or the
									// undiscovered text is shown.
									str = string.Format( "｢{0}｣", seisoku_point_name[list[k] * -1 - 2] );
								}
								else {
									str = "｢未発見のエリア｣";
								}
							}
							else {
								// 精息地点
								if( zukan_list_kaihou_chk( app, list, k, list_max ) != 0 ) {
									str = string.Format( "【 {0} 】", e_seisoku_point_name[list[k] * -1 - 2] );
								}
								else {
									str = "【 Undiscovered Area 】";
								}
							}
							// Type 9 headings use the smaller font, which is restored after
							// drawing.
							setFont( 0, KEY_DIR_10 );
						}
						else if( app.otomon_zukan_sort_type == 2 ) {
							// レベル仲魔
							if( japan ) {
								// Sort type 2 shows its headings without any release check.
								str = string.Format( "【{0}】", otomon_zukan_kasira_str2[list[k] * -1 - 2] );
							}
							else {
								str = string.Format( "【{0}】", e_otomon_zukan_kasira_str2[list[k] * -1 - 2] );
							}
						}
						else {
							// 五十音順・職業別
							if( otomon_list_kaihou_chk( app, list, k, list_max ) != 0 ) {
								// The heading name appears only when otomon_list_kaihou_chk
								// passes; otherwise the unknown tribe or job text is used.
								if( japan ) {
									if( app.otomon_zukan_sort_type == 0 ) {
										str = string.Format( "【{0}】", otomon_zukan_kasira_str[list[k] * -1 - 2] );
									}
									else if( app.otomon_zukan_sort_type == 1 ) {
										str = string.Format( "【{0}】", nakama_job_name[list[k] * -1 - 2] );
									}
								}
								else {
									if( app.otomon_zukan_sort_type == 0 ) {
										str = string.Format( "【{0}】", e_otomon_zukan_kasira_str[list[k] * -1 - 2] );
									}
									else if( app.otomon_zukan_sort_type == 1 ) {
										str = string.Format( "【{0}】", e_nakama_job_name[list[k] * -1 - 2] );
									}
								}
							}
							else {
								if( japan ) {
									if( app.otomon_zukan_sort_type == 0 ) {
										str = "｢未知の種族｣";
									}
									else {
										str = "｢未知の職業｣";
									}
								}
								else {
									if( app.otomon_zukan_sort_type == 0 ) {
										str = "【 Unknown Tribe 】";
									}
									else {
										str = "【 Unknown Job 】";
									}
								}
                            }
						}
						// Every heading case is drawn by this one call, centered at x + 204.
						drawString_sub( app, str, x + 204, y_ofs + KEY_DIR_8, font_option | 1 );

						if( draw_type == 9 ) {
							setFont( 0, KEY_DIR_16 );
						}
					}

				}
			}
			// k advances for every cell, empty ones included, so cell i always shows entry
			// draw_idx_sta + i.
			k++;
		}

		// ----------------------------------------------------
		// 描画範囲を元に戻す
		// ----------------------------------------------------
		if( app.list_camera_cancel == 0 ) {
			// Restores the full-layer clip and sets clip_enable_flg to true, whatever its value
			// was before the call.
			req_flush( 1 );
			g2d_req_init( layer_zoom[ cam_layer ] );
			clip_enable_flg = true;
		}
	}



	// ----------------------------------------------------
	// 多機能リスト制御 操作
	// ----------------------------------------------------
	private int item_list_ctrl( gameSystem.GameLib app, int now_sel, int sel_sta, int chk_key_str, int chk_key_max, int sel_mode )
	{
		// Uses drag slot 0.
		return item_list_ctrl_sub( app, now_sel, sel_sta, chk_key_str, chk_key_max, sel_mode, 0 );
	}


	private int item_list_ctrl_sub( gameSystem.GameLib app, int now_sel, int sel_sta, int chk_key_str, int chk_key_max, int sel_mode, int slot )
	{
		int idx;
		int i;

		//----------------------------------------------------
		// ドラグバーを動かす
		//----------------------------------------------------
		int move;
		// drag_button_ctrl updates itemIdxSta and itemIdx by ref and returns the touched row
		// offset, or -1 when nothing was touched.
		move = drag_button_ctrl( slot, ref app.itemIdxSta, ref app.itemIdx, true, 10 );
		if( move != -1 ) {
			idx = sel_sta + move;
			// In mode 0 the first tap moves the cursor with a sound and a second tap on the same
			// row confirms by setting SELECT; other modes confirm straight away.
			if( sel_mode == 0 ) {
				if( now_sel != idx ) {
					snd_req_sub( app, KEY_DIR_9, 1 );
					now_sel = idx;
				}
				else {
					app.joyTrg |= _KEY_DIR_SELECT;
				}
			}
			else {
				now_sel = idx;
				app.joyTrg |= _KEY_DIR_SELECT;
			}

			// A drag touch returns here, so the touch keys below are not checked in the same
			// frame.
			return now_sel;
		}

		//----------------------------------------------------
		// ドラグ選択位置が異なったら同期をとる
		//----------------------------------------------------
		if( now_sel != app.itemIdx ) {
			// Takes up any cursor change that dragging wrote into itemIdx.
			now_sel = app.itemIdx;
		}

		//----------------------------------------------------
		// リスト内のボタンを押されたかチェック
		//----------------------------------------------------
		for( i = 0 ; i < chk_key_max ; i++ ) {
			// Touch keys count only while none of joyCnt's bits 1, 8, 64, 128 or 1024 are held,
			// and chk_key_str + chk_key_max must not exceed the table's five entries.
			if( ( app.joyCnt & ( 1 | 8 | 64 | 128 | 1024 ) ) == 0 && ( ( app.joyTrg & ( key_def_tbl[chk_key_str + i] ) ) != 0 ) ) {
				// Makes the key number relative to chk_key_str. For example, with chk_key_str 1
				// and table entry 3 pressed, idx becomes 2 and the target is sel_sta + 2.
				idx = get_sc_key_idx( app.joyTrg & ( key_def_tbl[chk_key_str + i] ) );
				idx -= chk_key_str;

				if( now_sel != sel_sta + idx ) {
					snd_req_sub( app, KEY_DIR_9, 1 );
					now_sel = sel_sta + idx;
				}
				else {
					app.joyTrg |= _KEY_DIR_SELECT;
				}

				// Only the first pressed key in the range is handled.
				break;
			}
		}
		return now_sel;
	}


	// ----------------------------------------------------
	// 多機能ロールリスト制御 描画
	// ----------------------------------------------------
	private void dram_roll_item_draw( gameSystem.GameLib app, int drag_id, int x, int y, ref int draw_idx_sta, int stop_sel, int draw_type )
	{
		string str;
		// Every per-list table (strings, values, icons, sizes, flags) is looked up by drag_id.
		string[] draw_str_tbl = dram_roll_str_list[drag_id];
		int i;
		int j;
		int k;
		int font_option;
		int font_sta;
		int check;
		int w;
		int row_y = 0;
		int count = 0;
		int drag_draw_foudt;
		int font_size_ofs = 75;
		int draw_dip_max = drag_btn_gyo[drag_id];
		int mx = drag_btn_list_all_num[drag_id];
		int sc;
		int ac;
		int bar_x = 0;
		int bar_y = 0;
		int bar_w = 0;
		int bar_h = 0;
		int bar_y_ofs = 0;
		int draw_icon;
		short[] list = dram_roll_list[drag_id];
		short[] icon_list = dram_roll_icon_list[drag_id];

		bool clip_keep = clip_enable_flg;

		setFont( 0, KEY_DIR_16 );

		if( app.sys_save[63] != 0 ) {
			font_size_ofs = 100;
		}
		else {
			font_size_ofs = 75;
		}

		// sc and w keep the original x and y for the frames and the clip area, while y moves down
		// by the list's key-area offset.
		sc = ac = x;
		w       = y;
		y += drag_key_area_ofy[drag_id];

		// ----------------------------------------------------
		// ドラッグバー
		// ----------------------------------------------------
		draw_dip_max = drag_btn_gyo[drag_id];

		// While dragging, one extra row is drawn and the highlight is suppressed.
		i = dram_button_draw_ctrl( drag_id, ref x, ref y, ref draw_idx_sta );
		if( i != 0 ) {
			draw_dip_max++;
			drag_draw_foudt = 0;
		}
		else {
			drag_draw_foudt = 1;
		}

		// When dram_roll_move_flg is 0 the frame surrounds the whole roll; otherwise it surrounds
		// only the selected row.
		if( dram_roll_move_flg[drag_id] == 0 ) {
			check = ( dram_roll_height[drag_id] * KEY_DIR_16 ) / 100;
			window_draw( app, sc - 9, w - 4, dram_roll_width[drag_id] + KEY_DIR_4, dram_roll_height[drag_id] + 8, 4, 0, 100, 100 );
		}
		else {
			window_draw( app, sc - 9, w - 4 + drag_key_area_ofy[drag_id] + ( drag_btn_select_idx[drag_id] * drag_btn_height[drag_id] ), dram_roll_width[drag_id] + KEY_DIR_4, drag_btn_height[drag_id] + 8, 4, 0, 100, 100 );
		}

		// ============================================================
		// 描画範囲設定
		// ============================================================
		if( app.list_camera_cancel == 0 ) {
			req_flush( 1 );
			// The clip area is the roll's width and its height minus 2, starting one pixel below
			// w.
			g2d_req_init( layer_zoom[ cam_layer ], sc, w + 1 - screen_ofy, dram_roll_width[drag_id], dram_roll_height[drag_id] - 2, dram_roll_width[drag_id] / 2, ( dram_roll_height[drag_id] - 2 ) / 2 );
			clip_enable_flg = false;

			x = x - sc;
			y = y - ( w + 1 + screen_ofy );
		}

		//----------------------------------------------------
		// 多機能ロールリスト制御 描画
		//----------------------------------------------------
		for( i = 0, k = draw_idx_sta ; i < draw_dip_max ; i++, k++ ) {
			// フォーカスを当てている時しか描画しない
			if( ( dram_roll_move_flg[drag_id] != 0 ) && ( i != ( draw_dip_max / 2 ) ) ) {
				// With the move flag set, only the middle row is drawn. For example, draw_dip_max
				// 5 draws only row 2.
				continue;
			}

			//----------------------------------------------------
			// 配置
			//----------------------------------------------------
			ac = x;
			row_y = y + i * drag_btn_height[drag_id];

			//----------------------------------------------------
			// 描画リスト参照
			//----------------------------------------------------
			if( k >= mx ) {
				// Wraps k into 0..mx-1 so the roll loops. For example, with mx 10, k 12 becomes 2
				// and k -3 becomes 7.
				for( ; k >= mx ; k -= mx) ;
			}
			else if( k < 0 ) {
				while( k < 0 ) {
					k += mx;
				}
			}

			//============================================================
			// 文字列
			//============================================================
			font_option = 1;
			int alpha = 100;
            int underbar = 0;

			__setColor( app, 0xffffff );
			setShadowColor( app, 0 );
			//カーソルを置いていたら黄色に
			if( ( ( drag_btn_select_idx[drag_id] == -1 ) || ( i == drag_btn_select_idx[drag_id] ) ) &&
				( drag_draw_foudt == 1 ) && ( stop_sel != -2 ) ) {
				// The yellow highlight goes on the selected row, or on every row when
				// drag_btn_select_idx is -1.
				__setColor( app, 0xffff00 );
			}

			// Type 1 draws no row content.
			if( draw_type == 1 ) {
			}
			else if( draw_type == 2 ) {
				//============================================================
				// 購入アイテムリスト
				//============================================================
				if( app.shop_item_list[k] == 1 ) {
					// Entries whose shop_item_list value is 1 are drawn gray with alpha
					// KEY_DIR_ANA_ALL, and that alpha also applies to the icon.
					__setColor( app, 0x949494 );
					alpha = KEY_DIR_ANA_ALL;
				}

				// Type 2 looks up both the string and the icon through list[k], while types 3 and
				// the default index draw_str_tbl by k directly.
				str = draw_str_tbl[list[k]];
				draw_icon = icon_list[list[k]];
				drawString_sub( app, str + "", ac + ( dram_roll_width[drag_id] / 2 ), row_y + ( drag_btn_height[drag_id] / 2 ) - KEY_DIR_SC_DN, font_option );
				draw_ptn_sub2( app, draw_icon, ac + KEY_DIR_16 - 5, row_y + 5, 100, 100, 0, 100, alpha, 0, 0, 0, 0, 0, 0 );
			}
			else if( draw_type == 3 ) {
				//============================================================
				// 文字列
				//============================================================
				drawString_sub( app, draw_str_tbl[k] + "", ac + ( dram_roll_width[drag_id] / 2 ), row_y + ( drag_btn_height[drag_id] / 2 ) - KEY_DIR_SC_DN, font_option );
			}
			else if( draw_type == 4 ) {
				//============================================================
				// 数字表示
				//============================================================
				draw_kazu_str_sub( app, list[k], 1, ac + ( dram_roll_width[drag_id] / 2 ), row_y + ( drag_btn_height[drag_id] / 2 ) - KEY_DIR_SC_DN, 1, font_option, font_size - 1 );
			}
			else {
				//============================================================
				// デフォルト
				//============================================================
				drawString_sub( app, draw_str_tbl[k] + "", ac + ( dram_roll_width[drag_id] / 2 ), row_y + ( drag_btn_height[drag_id] / 2 ) - KEY_DIR_SC_DN, font_option );
			}
		}

		//============================================================
		// 描画範囲を元に戻す
		//============================================================
		if( app.list_camera_cancel == 0 ) {
			req_flush( 1 );
			g2d_req_init( layer_zoom[ cam_layer ] );
			clip_enable_flg = true;
		}

		// Recomputes the selected row's absolute y (no clip offset) for the glow frame drawn after
		// the clip is restored.
		row_y = w + drag_key_area_ofy[drag_id] + ( drag_btn_select_idx[drag_id] * drag_btn_height[drag_id] );

		bar_w = ( ( dram_roll_width[drag_id] + 2 - 61 ) * 65535 ) / 8;
		bar_h = ( ( bar_w * 100 ) + 58982 ) / 65535;

		//============================================================
		// 大枠の光
		//============================================================
		w = sc - KEY_DIR_6;

		// The glow frame gets bit 14 only when selMnu is nonzero and sys_save[KEY_DIR_17] is set.
		if( app.selMnu != 0 && app.sys_save[KEY_DIR_17] != 0 ) {
			window_draw( app, w, row_y - 4, 340, KEY_DIR_ANA_ALL, 4 | ( 1 << 14 ), 11, 100, 100 );
		}
		else {
			window_draw( app, w, row_y - 4, 340, KEY_DIR_ANA_ALL, 4, 11, 100, 100 );
		}

		setFont( 0, KEY_DIR_16 );
	}




	/////////////////////////////
	// 多機能ロールリスト制御 操作
	/////////////////////////////
	private int dram_item_list_ctrl( gameSystem.GameLib app, int drag_id, long key )
	{
		int idx;
		int i;
		int draw_dip_max = drag_btn_gyo[drag_id];
		int real_idx = 0;
		int draw_idx_sta = 0;
		int ret;

		// ----------------------------------------------------
		// ドラグバーを動かす
		// ----------------------------------------------------
		ret = dram_button_ctrl( drag_id, ref real_idx, ref draw_idx_sta, true, key );
		// ret is a row offset from real_idx, and the total is subtracted once to wrap it. For
		// example, with 10 entries, real_idx 8 and ret 3, the result is 11 - 10 = 1.
		if( ret != -1 ) {
			idx = real_idx + ret;
			if( idx >= drag_btn_list_all_num[drag_id] ) {
				idx -= drag_btn_list_all_num[drag_id];
			}
			real_idx = idx;
			app.joyTrg |= _KEY_DIR_SELECT;
			return real_idx;
		}

		// ----------------------------------------------------
		// ロール値を返す
		// ----------------------------------------------------
		real_idx = draw_idx_sta;

		// When nothing was touched, the roll position returned through draw_idx_sta is passed
		// back, and SELECT is not set.
		return real_idx;
	}
}

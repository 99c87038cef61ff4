/*
 * Draws a paged team-slot screen and supplies the helpers it and other menus share. For each
 * visible slot, menu_nakama_draw draws three columns: one per team position, each with a
 * character, three companion cells and a bond-area button. While the page slides, it draws the
 * current slot and its neighbour side by side. A slot past the unlocked count gets an unlock panel
 * with a price instead. The placement helpers search and clear companion indices in app.scr_hensu,
 * in ten 9-entry slot blocks from 4365 and two 6-entry lists from 3483 and 3489. The hard_key_*
 * methods move a cursor over the jagged hard_key_tbl grid, which the draw code compares against
 * app.hard_key_now to highlight cells.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

public partial class gameSystem {
	//!< ナカマスロット画面
private void menu_nakama_draw( GameLib app ) {
	int		i, j, a3, z, d, col;
	short[]	p	= app.scr_hensu;
	// Direction multiplier for the second pass: 1 shows the next slot, and it becomes -1 to show
	// the previous one.
	int		end	= 1;
	int		end2	= 1;
	// Horizontal distance between two slot pages; it equals the full 960-pixel screen width, so a
	// neighbouring page sits exactly one screen away.
	int		add	= 960;
	
	// Number of reachable pages: sys_save[145]+1, capped at 10.
	int		slot_max	= nakama_slot_now_max( app );
	string[] shoki_name	= { "前列", "後列 上", "後列 下" };
	string[] shoki_name2	= { "Vanguard", "T. Rear", "B. Rear" };

		window_draw( app,   0,  0, 960, 640, 1, 0, 100, 100 );
	
		window_draw( app, KEY_DIR_30, 8, 872, 552, 1, 0, 100, 100 );
	// During a flick jump, the page indicator shows the jump target with no slide offset.
	if( app.menu_flick_jump_idx >= 0 ) {
		page_window_draw( app, 480, 530, KEY_DIR_8, KEY_DIR_22, slot_max, app.menu_flick_jump_idx, 0, 960 );
	} else {
		page_window_draw( app, 480, 530, KEY_DIR_8, KEY_DIR_22, slot_max, app.selCurPos, app.menu_pos_add_x, 960 );
	}

	int		scrx=0,scrx2=0;
	int		scry=0,scry2=0;
	
		drag_area_set( 0, -screen_ofx, -screen_ofy, screen_width, screen_height, 0,0,0,0,0,0,0,0 );
	//画面の移動中
	if ( app.menu_pos_add_x != 0 ) {
		//複写画面作成
		req_flush( 1 );
		// While sliding, pending requests are flushed and drawing is restricted to a copy region,
		// so both pages are drawn through it; scrx and scry are shifted so that later coordinates
		// are relative to that region's origin.
		g2d_req_init( layer_zoom[cam_layer], KEY_DIR_SHARP+screen_ofx, KEY_DIR_SC_UP-screen_ofy, 864, 544, 432, 272 );
		scrx-= KEY_DIR_SHARP+screen_ofx;
		scry-= KEY_DIR_SC_UP+screen_ofy;
		// Two passes: the current slot, then the one it is sliding towards.
		end2	= 2;
	}

	z = app.selCurPos;
	for ( i = 0; i < end2; i++ ) {
		scrx2 = scrx + app.menu_pos_add_x;
		// A positive offset means dragging right, so the second page is the previous slot.
		// Example: selCurPos 3 and offset 200 give pass 0 slot 3 at +200, then pass 1 slot 2 at
		// 200-960 = -760. A negative offset gives slot 4 at offset+960.
		if ( i != 0 && app.menu_pos_add_x >0 ) end = -1;
		//連続スライドのスロット表示順序不整合改善
		if ( app.menu_flick_jump_idx >= 0 && i >0 ) {
			z = app.menu_flick_jump_idx;
		} else {
			// Only i = 0 and 1 occur, so z becomes selCurPos and then selCurPos plus or minus 1.
			z += i*end;
		}
		scrx2 += add* (i*end);
		
		scry2 = scry;
		
		// When sys_save[145] is 10, every page is a normal slot. Otherwise the last page (index
		// slot_max-1) is the unlock page. Example: sys_save[145] = 2 gives slot_max 3, so slots 0
		// and 1 are normal and slot 2 is the unlock page.
		if ( app.sys_save[145]==10 || z < slot_max-1 ) {
			//スロット確認
			for ( d = 0; d < 3; d++ ) {
				//ナカマチーム配置
				a3 = p[1211+d];
				
				int x, y;
				// Columns are 284 pixels apart and 272 wide, which leaves a 12-pixel gap.
				x= scrx2+KEY_DIR_30+KEY_DIR_2+d*284;
				y= scry2+8+8;
				
				window_draw( app, x, y, 272, 508, 1, 0, 100, 100 );
				
				    __setColor( app, 0xffff00 );
				_fillRect( x+100, y+196, USER_KEY_BUTTON_MAX, 4 );
				_fillRect( x+130, y+100, KEY_DIR_20, 4 );
				_fillRect( x+130, y+292, KEY_DIR_20, 4 );
				_fillRect( x+130, y+100, 4, 196 );

				   __setColor( app, 0xffffff );
				_fillRect( x+KEY_DIR_2, y+348, 240, 4 );

				//各長方形領域の描画
				
				//枠
				window_draw( app,   x+     8, y+ 8, 124, 60, 128, 0, 100, 100 );	//名前
				window_draw( app,   x+     8, y+154, 88, 88, 128, 0, 100, 100 );//キャラ
				
				//キャラ画像の表示
				if ( a3 != -1 ) {
					// The frame advances with sysTim, wrapping at KEY_DIR_26, so the character
					// animates.
					int a2= chr_pat_get( app, 2+a3, 3, app.sysTim%KEY_DIR_26 );
					gchr_draw_chr( app, 0, x+KEY_DIR_SC_UP+KEY_DIR_28-KEY_DIR_16, y+156+KEY_DIR_MAX-KEY_DIR_16, (short)a2, 100, 100, 0, 0 );
					for ( j = 0; j < 3; j++ ) {
						col = 4;
						// Cells are numbered d*3+j for key highlighting: column 0 uses 0–2, column
						// 1 uses 3–5 and column 2 uses 6–8. Bit 14 marks the cell under the
						// hard-key cursor while sys_save[KEY_DIR_17] is set.
						if ( app.sys_save[KEY_DIR_17]!=0 && app.hard_key_now == d*3+j ) {
							col |= 1<<14;
						}
						// The touch id 14+d*3+j is registered only when the page is still or a
						// dialog is open; 0 is passed otherwise.
						draw_win_cur_area( app, x+168, y+58+j*94, 88, 88, col, (app.menu_pos_add_x==0||app.dialogFlg!=0)? 14+d*3+j : 0 );
						// Each slot holds 9 companion entries, three per character index a3, not
						// per column. Example: z=2, a3=1, j=0 reads 4365+18+3 = 4386. An entry of
						// -1 is empty.
						if ( p[4365+z*9+a3*3+j] != -1 ) {
							int otm_no = otomon_para_get( app, p[4365+z*9+a3*3+j], KEY_DIR_8, -1 );
							a2 = chr_pat_get( app, otm_no, 3, app.sysTim%KEY_DIR_26 );
							gchr_draw_chr( app, chr_ptn_idx_tbl[otm_no][1], x+168+KEY_DIR_28-KEY_DIR_14, y+58+j*94+KEY_DIR_14,(short)a2, 100, 100, 0, 0);
						}
					}
					col = 4;
					// The bond button of each column uses hard-key ids 9, 10 and 11.
					if ( app.sys_save[KEY_DIR_17]!=0 && app.hard_key_now == 9+d ) {
						col |= 1<<14;
					}
					draw_win_cur_area( app, x+     8, y+432, SYS_KEY_BUTTON_ON, 60, col, (app.menu_pos_add_x==0||app.dialogFlg!=0)? KEY_DIR_9+d : 0 );
				} else {
					for ( j = 0; j < 3; j++ ) {
						window_draw( app, x+168, y+58+j*94, 88, 88, 4, 0, 100, 100 );
					}
					window_draw( app, x+     8, y+432, SYS_KEY_BUTTON_ON, 60, 4, 0, 100, 100 );
				}
				
				//テキスト描画
				__setColor( app, 0xffffff );
				if ( japan ) {
					drawString_sub( app,shoki_name[d], x+     8+62, y+8+14, 1);
				} else {
					drawString_sub( app,shoki_name2[d], x+     8+62, y+8+14, 1);
				}
				
				// Below a progress value of 75 in p[1], the bond area and its button show only
				// question marks.
				if ( p[1]>=75 ) {
					//絆エリア
					setFont( 0, KEY_DIR_10 );
					if ( japan ) {
						drawString_sub( app, "現在の絆エリア", x+    8+128, y+364, 1 );
						// Bond area per slot and character, stored three per slot from 4675; -1
						// means none is set.
						if ( a3 >= 0 && p[4675+z*3+a3] != -1 ) {
							drawString_sub( app, jinkei_name_list[p[4675+z*3+a3]], x+    8+128, y+400, 1 );
						} else {
							drawString_sub( app, "なし", x+    8+128, y+400, 1 );
						}
					} else if(japan==false) {
						drawString_sub( app, "Current bond:", x+    8+128, y+364, 1 );
						if ( a3 >= 0 && p[4675+z*3+a3] != -1 ) {
							drawString_sub( app, e_jinkei_name_list[p[4675+z*3+a3]], x+    8+128, y+400, 1 );
						} else {
							drawString_sub( app, "None", x+    8+128, y+400, 1 );
						}
					}
					//絆設定ボタン
					setFont( 0, KEY_DIR_16 );
					__setColor( app, 0xffffff );
					// The button text is grey when the position is empty or btl_tairetu_idx_get2
					// gives -1 for that character.
					if ( a3 == -1 || btl_tairetu_idx_get2( app, a3 ) == -1 ) {
						__setColor( app, 0x888888 );
					}
					if ( japan ) {
						drawString_sub( app, "絆エリア設定", x+    8+128, y+432+14, 1 );
					} else {
						drawString_sub( app, "Bond Settings", x+    8+128, y+432+14, 1 );
					}
				} else {
					setFont( 0, KEY_DIR_10 );
					if ( japan ) {
						drawString_sub( app, "？？？？？", x+    8+128, y+364, 1 );
						drawString_sub( app, "？？？", x+    8+128, y+400, 1 );
						//絆設定ボタン
						setFont( 0, KEY_DIR_16 );
						__setColor( app, 0xffffff );
						drawString_sub( app, "？？？？", x+    8+128, y+432+14, 1 );
					} else {
						drawString_sub( app, "???", x+    8+128, y+364, 1 );
						drawString_sub( app, "???", x+    8+128, y+400, 1 );

						setFont( 0, KEY_DIR_16 );
						__setColor( app, 0xffffff );
						drawString_sub( app, "???", x+    8+128, y+432+14, 1 );
					}
				}
			}
			
			// Bottom buttons are drawn only when the page is not sliding.
			if ( app.menu_pos_add_x == 0 ) {
				__setColor( app, 0xffffff );
				// p[4455] holds the slot used in battle, which nakama_slot_out also checks. The
				// select button appears only for other slots; that slot shows a plain "in use"
				// panel.
				if ( z != p[4455] ) {
					col = 4;
					if ( app.sys_save[KEY_DIR_17]!=0 && app.hard_key_now == KEY_DIR_SC_UP ) {
						col |= 1<<14;
					}
					draw_win_cur_area( app, 100, 568, 352, 60, col, KEY_DIR_12 );
					if ( japan ) {
						drawString_sub( app, "このスロットで戦う", 276, 580, 1 );
					} else {
						drawString_sub( app, "Fight Using Slot", 276, 580, 1 );
					}
				} else {
					window_draw( app, 100, 568, 352, 60, 128, 0, 100, 100 );
					if ( japan ) {
						drawString_sub( app, "戦闘で使用中", 276, 580, 1 );
					} else {
						drawString_sub( app, "In Use", 276, 580, 1 );
					}
				}
				col = 4;
				if ( app.sys_save[KEY_DIR_17]!=0 && app.hard_key_now == KEY_DIR_SC_DN ) {
					col |= 1<<14;
				}
				draw_win_cur_area( app, 508, 568, 352, 60, col, KEY_DIR_13 );
				__setColor( app, 0xffffff );
				if ( japan ) {
					drawString_sub( app, "仲間名簿画面へ", 684, 580, 1 );
				} else {
					drawString_sub( app, "Companion List", 684, 580, 1 );
				}
			}
			
		} else {
			//スロット解放画面
			for ( d = 0; d < 3; d++ ) {
				//ナカマチーム配置
				int x, y;
				x= scrx2+KEY_DIR_30+KEY_DIR_2+d*284;
				y= scry2+8+8;
				
				window_draw( app, x, y, 272, 508, 1, 0, 100, 100 );
				draw_ptn( app, 14, x+108, y+224 );
			}
			
			col = 4;
			// On the unlock page, bit 22 replaces bit 14 while a selection dialog is open.
			if ( app.sys_save[KEY_DIR_17]!=0 && app.hard_key_now == 14 ) {
				if ( app.selSys != 0 ) {
					col |= 1<<22;
				} else {
					col |= 1<<14;
				}
			}
			__setColor( app, 0xffffff );
			// The unlock button takes input only when the page is still and no selection dialog is
			// shown.
			draw_win_cur_area( app, scrx2+100+204, scry2+KEY_DIR_2+396, 352, 94, col, (app.menu_pos_add_x==0 && app.selSys==0)? KEY_DIR_14 : 0 );
			if ( japan ) {
				drawString_sub( app, "このスロットを解放する", scrx2+100+176+204, scry2+KEY_DIR_2+396+14+KEY_DIR_20, 1 );
			} else {
				drawString_sub( app, "Unlock Slot", scrx2+100+176+204, scry2+KEY_DIR_2+396+14+KEY_DIR_20, 1 );
			}
			draw_ptn( app, 192, scrx2+100+176+204-KEY_DIR_22, scry2+KEY_DIR_2+396+14 );
			draw_kazu_img( app, 50, 1, scrx2+100+176+204+KEY_DIR_5, scry2+KEY_DIR_2+396+14+3, 0, 0, 0 );
			if ( app.menu_pos_add_x == 0 ) {
				window_draw( app, 378, 568, 204, 60, 1, 2, 100, 100 );
				draw_ptn( app, 192, 396, 584 );
				// The value from kakin_dat_get is drawn beside pattern 192 in a separate box, only
				// while the page is still.
				draw_kazu_img( app, kakin_dat_get( app ), 1, 530, 588, 0, 0, 0 );
			}
		}
		if ( app.menu_pos_add_x == 0 ) {
			setFont( 0, KEY_DIR_10 );
			__setColor( app, 0xffffff );
			if ( japan ) {
				// Slot numbers are shown one-based.
				drawString( "スロット"+get_str_large_num( app, z+1, 1 ), USER_KEY_BUTTON_MAX, 528 );
			} else {
				drawString( "Slot"+get_str_large_num( app, z+1, 1 ), USER_KEY_BUTTON_MAX, 528 );
			}
			setFont( 0, KEY_DIR_16 );
		}
	}

	// After a slide, the copy region is flushed and full-layer drawing is restored, so the dialog
	// and arrows below are not clipped.
	if ( app.menu_pos_add_x != 0 ) {
		req_flush( 1 );
		g2d_req_init( layer_zoom[cam_layer] );
	}
	
	if ( japan ) {
		if ( app.selSys != 0 ) {
			// While selSys is non-zero, a two-choice window is drawn with selAsk as its cursor.
			// The page arrows show only when no dialog is open and the page is still.
			sel_window_draw( app, 5, 220, menu_sel_str_tbl[KEY_DIR_8], menu_sel_ans_str_tbl[KEY_DIR_8], 2, app.selAsk, KEY_DIR_15, 0 );
		} else if ( app.menu_pos_add_x == 0 ) {
			menu_allow_draw( app, KEY_DIR_2, 920, 254 );
		}
	} else {
		if ( app.selSys != 0 ) {
			sel_window_draw( app, 5, 220, e_menu_sel_str_tbl[KEY_DIR_8], e_menu_sel_ans_str_tbl[KEY_DIR_8], 2, app.selAsk, KEY_DIR_15, 0 );
		} else if ( app.menu_pos_add_x == 0 ) {
			menu_allow_draw( app, KEY_DIR_2, 920, 254 );
		}
	}
	//メニュー説明表示
	if ( menu_chart_check( app, 6 ) ) {
		menu_chart_draw( app );
	}
}

//!< ナカマスロット画面
private void menu_nakama_ret( GameLib app ) {
	int		i;
	short[] p	= app.scr_hensu;

	// For each placed position, the character's stats are re-added and the value from
	// chr_para_get(j, 8) is stored through sint_set2 at 555+j and 1276+j. Then soft keys, cursor
	// and menu selection are reset before the menu is closed.
	for ( i = 0; i < 3; i++ ) {
		int j = p[1211+i];
		if ( j != -1 ) {
			all_stat_add( app, j, 0 );
			sint_set2( app, p, 555+j, 1276+j, chr_para_get( app, j, 8 ) );
		}
	}
	app.sftKeyChg	= 3;
	app.sftKeyChg2	= 0;
	app.sub_cock_draw_cancel_flg = 0;
	app.selCurPos			= 0;
	draw_2d_req_init( app );
	sel_ctrl_sub_init( app, 2, app.selMnu, 10, 5, 1 );
	kill_menu();
}

private int nakama_slot_now_max( GameLib app ) {
	// Example: sys_save[145] = 4 gives 5 slots; 12 is capped to 10.
	int	ret	= app.sys_save[145]+1;
	
	if ( ret > 10 ) ret= 10;
	
	return( ret );
}

//各スロットにナカマ配置チェック
private int nakama_slot_set_chk( GameLib app, int nakama_idx, int chk_slot ) {
	int		ret	= 0;
	int		i, j;
	int		st	= chk_slot;
	int		ed	= st+1;
	
	// Passing -1 checks all ten slots.
	if ( chk_slot == -1 ) {
		st	= 0;
		ed	= 10;
	}
	
	// Returns a count of occurrences, so 0 means the companion is not placed and a value above 1
	// means it is placed more than once.
	for ( j = st; j < ed; j++ ) {
		for ( i = 0; i < 9; i++ ) {
			if ( app.scr_hensu[4365+j*9+i] == nakama_idx ) {
				ret++;
			}
		}
	}
	
	return( ret );
}

//指定スロットからナカマ配置削除
private int nakama_slot_out( GameLib app, int nakama_idx, int chk_slot ) {
	// Returns the cell (0–8) of the last match cleared, or -1 when nothing matched.
	int		ret	= -1;
	int		i, j;
	int		st	= chk_slot;
	int		ed	= st+1;
	
	if ( chk_slot == -1 ) {
		st	= 0;
		ed	= 10;
	}
	
	for ( j = st; j < ed; j++ ) {
		for ( i = 0; i < 9; i++ ) {
			if ( app.scr_hensu[4365+j*9+i] == nakama_idx ) {
				app.scr_hensu[4365+j*9+i] = -1;
				ret	= i;
				
				// If the slot is the battle slot, the two values for that position group are
				// zeroed as well. i/3 maps the cell to its character group; for example, cell 5
				// clears 938 and 946.
				if ( j == app.scr_hensu[4455] ) {
					app.scr_hensu[937+i/3]	= 0;
					app.scr_hensu[945+i/3]	= 0;
				}
			}
		}
	}
	
	return( ret );
}

//各組合設定にナカマ配置チェック
private int nakama_kumiai_set_chk( GameLib app, int nakama_idx ) {
	int	ret = 0;
	int	i;
	// Because of the breaks, the result is only 0 or 1. At each index, the list at 3483 is checked
	// before the one at 3489.
	for ( i = 0; i < 6; i++ ) {
		if ( app.scr_hensu[3483+i] == nakama_idx ) {
			ret++;
			break;
		} else if ( app.scr_hensu[3489+i] == nakama_idx ) {
			ret++;
			break;
		}
	}
	return( ret );
}
//各組合設定からナカマ配置削除
private void nakama_kumiai_out( GameLib app, int nakama_idx ) {
	int	i;
	// Clears only the first match found, in the same order as nakama_kumiai_set_chk.
	for ( i = 0; i < 6; i++ ) {
		if ( app.scr_hensu[3483+i] == nakama_idx ) {
			app.scr_hensu[3483+i] = -1;
			break;
		} else if ( app.scr_hensu[3489+i] == nakama_idx ) {
			app.scr_hensu[3489+i] = -1;
			break;
		}
	}
}

//!< しゅうかくシーン
private void menu_farm_init( GameLib app ) {
}

private void menu_farm_ctrl( GameLib app ) {
}

private void menu_farm_draw( GameLib app ) {
}

private void menu_farm_ret( GameLib app ) {
}

//お宝オプションを持っているか
private int farm_syuukaku_chk( GameLib app ) {
	int	i;
	int	ret = 0;
	// Returns 0 below progress 65. Otherwise it returns the first non-zero takara_op_chk result
	// among indices whose sys_save[129+i] is 0 and whose count at 3696+i is positive.
	if ( app.scr_hensu[1] >= 65 ) {
		for ( i=0; i<6; i++ ) {
			//所持お宝を持っているか
			if (( app.sys_save[129+i] == 0 ) && ( app.scr_hensu[3696+i]>0 )) {
				ret = takara_op_chk( app, i );
				if ( ret != 0 ) break;
			}
		}
	}
	return( ret );
}

//キャラが闘技場に出るモンスターか判定
private int tougijyou_monster_chk( int emy_no ) {
	int i;
	int max = tougijyou_senyou_monster.Length;
	int ret = 0;

	// Linear search; returns 1 on the first match, or 0.
	for ( i=0; i<max; i++ ) {
		if ( tougijyou_senyou_monster[i] == emy_no ) {
			ret = 1;
			break;
		}
	}

	return( ret );
}

//!< 特定Key入力待ちシスメメッセージ
private void dialog_style_msg_draw( GameLib app, string str, int key ) {
	// The background mesh is drawn first so the panel and text sit above it.
	back_mesh_draw( app );
	window_draw( app, 0, 220, 960, 216, 1, 0, 100, 100 );
	__setColor( app, 0xffffff );
	drawString_sub( app, str, 480, 310, 1 );
	// sysTim/4%5 bobs the pattern down 0–4 pixels, one step every 4 ticks.
	draw_ptn( app, 177, 902, 400+app.sysTim/4%5 );
	if ( key != 0 ) {
		// A non-zero key registers a full-screen touch area, so a tap anywhere answers the
		// message.
		sys_key_req( key, -screen_ofx,-screen_ofy,screen_width,screen_height, 1, 2 );
	}
}
private void dialog_style_msg_draw2( GameLib app, string str, string str2, int key ) {
	back_mesh_draw( app );
	window_draw( app, 0, 220, 960, 216, 1, 0, 100, 100 );
	__setColor( app, 0xffffff );
	// The two lines are drawn at 291 and 329, 19 pixels either side of the single-line position
	// 310.
	drawString_sub( app, str, 480, 291, 1 );
	drawString_sub( app, str2, 480, 329, 1 );
	draw_ptn( app, 177, 902, 400+app.sysTim/4%5 );
	if ( key != 0 ) {
		sys_key_req( key, -screen_ofx,-screen_ofy,screen_width,screen_height, 1, 2 );
	}
}

//!< ページ切り替えメニュー拡張ボタン共通
private void menu_allow_draw( GameLib app, int x, int x2, int y ) {
	int scale = get_tap_icon_scale( app, 100, KEY_DIR_SC_UP );
	set_ptn_zoom_ofs( app, 187, 100, scale );
	// The left arrow moves left and the right arrow moves right by 0–3 pixels as sysTim advances.
	draw_ptn_sub2( app, 187, x-app.sysTim/4%4+app.zoom_ofs[0], y+app.zoom_ofs[1], scale, scale, 0, 70, 100, 0, 0, 0, 0, 0, 0 );
	// Each arrow's touch area is 68 by 60 pixels, a little larger than its pattern.
	sys_key_req( KEY_DIR_SC_UP, x-10, y-2, 68, 60, 1, 2 );
	
	scale = get_tap_icon_scale( app, 100, KEY_DIR_SC_DN );
	set_ptn_zoom_ofs( app, 188, 100, scale );

	draw_ptn_sub2( app, 188, x2+app.sysTim/4%4+app.zoom_ofs[0], y+app.zoom_ofs[1], scale, scale, 0, 70, 100, 0, 0, 0, 0, 0, 0 );
	sys_key_req( KEY_DIR_SC_DN, x2, y-2, 68, 60, 1, 2 );
}


//↓ボタンデザイン用
	private int menu_button_draw(GameLib app, int x, int y, int win_width, int win_height, int act_flg, int col, int key, int key_non_chk, string b_str, int btn_mode = 0, int def_font_col = 0xffffff ) {	//btn_mode : 0 明るいボタン, 1 暗いボタン
		int scale = get_tap_icon_scale( app, 100, key );
		// Bit 3 of the window mode selects the dark style when btn_mode is non-zero.
		int wnd_mode = (btn_mode != 0)? 8: 4;
		int width = 192;
		int height = 60;
		int ofs_x = 0;
		int ofs_y = 0;
		
		// A zero width or height keeps the default 192 by 60 size.
		if ( win_width != 0 ) {
			ofs_x = (win_width - width) / 2;
			width = win_width;
		}
		if ( win_height != 0 ) {
			ofs_y = (win_height -  height) / 2;
			height = win_height;
		}
		
		__setColor( app, def_font_col );
		// Text turns yellow when the button is active under key mode (or key_non_chk) and col is
		// above KEY_DIR_ANA_ALL, or whenever the tap scale differs from 100.
		if (( app.sys_save[KEY_DIR_17] != 0 ) || ( key_non_chk != 0 )) {
			if ( act_flg != 0 ) {
				if ( col > KEY_DIR_ANA_ALL ) {
					__setColor( app, 0xffff00 );//黄色
				}
				wnd_mode |= (1<<14);
			} else {
				if ( scale != 100 ) {
					__setColor( app, 0xffff00 );//黄色
				}
			}
		} else {
			if ( scale != 100 ) {
				__setColor( app, 0xffff00 );//黄色
			}
		}
		// A col at or below KEY_DIR_ANA_ALL forces grey text and is passed to window_draw in place
		// of 100.
		if (col <= KEY_DIR_ANA_ALL ){
			__setColor( app, 0x949494 );//灰色
			window_draw( app, x, y, width, height, wnd_mode, 0, col, 100 );
		} else {
			window_draw( app, x, y, width, height, wnd_mode, 0, 100, 100 );
		}
		drawString_sub_font( app, b_str, x + width/2, y + height/2 - font_size/2 - 1, 1, scale );
		if ( key != 0 ) {
			sys_key_req( key, x, y, width, height, 1, 2 );
		}
		
		// The tap scale is returned so callers can react to the same state that coloured the text.
		return scale;
	}


//!< ラボ強化番号取得
private int labo_kyouka_dat_get( GameLib app, int mode ) {
	int	ret = 0;
	// A stored 0 gives 0; otherwise the value plus 1 is returned, so a stored 2 gives 3.
	if ( mode == 1 ) {
		//連れ歩き
		if ( app.scr_hensu[3482] != 0 ) ret = app.scr_hensu[3482]+1;
	} else {
		//基本HP
		if ( app.scr_hensu[3481] != 0 ) ret = app.scr_hensu[3481]+1;
	}
	return( ret );
}

//!< クエストクリア数リセット
private void quest_clear_reset( GameLib app ) {
	int	i;
	// set_quest_list rebuilds have_item_list, so each count must be taken right after its own
	// call.
	set_quest_list( app, 0 );
	app.quest_clear_num = 0;	//1枚
	for ( i = 0; i < app.have_item_list_max; i++ ) {
		if ( app.scr_flg[400 + app.have_item_list[i]] == 2 ) {
			app.quest_clear_num++;
		}
	}
	
	set_quest_list( app, 1 );
	app.quest_clear_num2 = 0;	//2枚
	for ( i = 0; i < app.have_item_list_max; i++ ) {
		if ( app.scr_flg[400 + app.have_item_list[i]] == 3 ) {
			app.quest_clear_num2++;
		}
	}
}

//!< 図鑑表示開放チェック
private int zukan_list_kaihou_chk( GameLib app, short[] list, int idx, int max ) {
	int	ret = 0;
	int	i, j;
	// Negative list entries mark headers: -2 maps to table entry 0, -3 to entry 1, and so on. Each
	// table entry holds three values: type, index and threshold.
	j = list[idx]*-1 - 2;
	
	if ( mon_zukan_kaihou_tbl[j*3] == 0 ) {
		if ( app.scr_hensu[mon_zukan_kaihou_tbl[j*3+1]] >= mon_zukan_kaihou_tbl[j*3+2] ) {
			ret = 1;
		}
	} else if ( mon_zukan_kaihou_tbl[j*3] == 1 ) {
		if ( app.scr_flg[mon_zukan_kaihou_tbl[j*3+1]] >= mon_zukan_kaihou_tbl[j*3+2] ) {
			ret = 1;
		}
	} else if ( mon_zukan_kaihou_tbl[j*3] == 2 ) {
		// Type 2 checks a bit in the packed field at 473, numbered from the table index plus 1.
		if ( sint_bit_get( app, app.scr_hensu, 473, 3, mon_zukan_kaihou_tbl[j*3+1]+1 ) != 0 ) {
			ret = 1;
		}
	} else if ( mon_zukan_kaihou_tbl[j*3] == -1 ) {
		// Type -1 unlocks the header when any non-negative entry follows before the next header
		// (-2 or below). Entries of -1 are passed over.
		for ( i = idx+1; i < max; i++ ) {
			if ( list[i] >= 0 ) {
				ret = 1;
			} else if ( list[i] <= -2 ) {
				break;
			}
		}
	} else {
		// Any other type is always unlocked.
		ret = 1;
	}
	
	return( ret );
}

private int otomon_list_kaihou_chk( GameLib app, short[] list, int list_idx,int list_max ) {
	int	ret = 0;
	int zual_Kaihou_idx = list[list_idx]*-1 - 2;
	// The unlock table is chosen by the current sort type. A 0 entry means the header is open;
	// otherwise it opens when a non-negative entry follows before a value below -1.
	if ( otomon_zukan_kaihou_tbl[app.otomon_zukan_sort_type][zual_Kaihou_idx] == 0 ) {
		ret = 1;
	} else {
		list_idx++;
		do {
			if ( list[list_idx] >= 0 ) {
				ret = 1;
				break;
			}
			list_idx++;
		} while ( list[list_idx] >= -1 && list_idx < list_max );
	}
	return( ret );
}

//!< オトモン保護解放
private void otomon_kaihou_set( GameLib app, int otomon_idx ) {
	// Acts only the first time: once the bit is set, later calls do nothing, so the counter and
	// bonus are applied once.
	if ( sint_bit_get( app, app.scr_hensu, 3751, 8, otomon_idx+1 ) == 0 ) {
		sint_bit_set( app, app.scr_hensu, 3751, 8, otomon_idx+1, 1 );
		Update_Counter( app, 1200, 1 );
		otomon_job_bonus_fast_set( app, otomon_idx );
		SetNextFP( app, otomon_idx );
	}
}

//!< オトモン強化値変更
private void otomon_kyouka_set( GameLib app, int otomon_idx, int add ) {
	app.scr_hensu[4567+otomon_idx] += (short)add;
	// The value is capped at 99, so 95 plus 10 stores 99. The counter receives the capped value.
	if ( app.scr_hensu[4567+otomon_idx] >99 ) app.scr_hensu[4567+otomon_idx] =99;
	Update_Counter( app, 1209, app.scr_hensu[4567+otomon_idx] );
}

//レアリティの星表示
	private void draw_star_ptn( GameLib app, int x, int y, int rare, int s_max, int mode = 0) {
		int i;
		if ( mode == 0 ) {
			for ( i = 0; i < s_max; i++ )  {
				// In mode 0, rare counts half stars, two per position. Example: rare=5, s_max=3
				// draws full, full, then an empty star with a half overlay. In mode 1, rare full
				// stars are spread around x.
				if ( i*2 < rare ) {
					if ( rare - i*2 == 1 ) {
						draw_ptn_sub( app, KEY_DIR_22,x + i*KEY_DIR_12, y, 100, 100, 0 );
						draw_ptn_sub( app, KEY_DIR_21,x + i*KEY_DIR_12, y, 100, 100, 0 );
					} else {
						draw_ptn_sub( app, KEY_DIR_20,x + i*KEY_DIR_12, y, 100, 100, 0 );
					}
				} else {
					draw_ptn_sub( app, KEY_DIR_22, x + i*KEY_DIR_12, y, 100, 100, 0 );
				}
			}
		} else {
			for ( i = 0; i < rare; i++ )  {
				draw_ptn_sub( app, KEY_DIR_20, x - KEY_DIR_SC_UP - (rare-1)*KEY_DIR_2 + i*KEY_DIR_18, y, 100, 100, 0 );
			}
		}
	}

//トロフィー報酬返し
private int trophy_housyuu_hen_get( int hidx ) {
	return( trophy_housyuu_get_hen_tbl[hidx] );
}

//背景メッシュ
private void back_mesh_draw( GameLib app ) {
	int		i;
	int		j;
	// One extra column and row cover partial tiles at the right and bottom edges.
	for ( j = 0; j < (screen_width / KEY_DIR_18) + 1; j++ ) {
		for ( i = 0; i < (screen_height / KEY_DIR_18) + 1; i++ ) {
			draw_ptn( app, 319, -screen_ofx+j*KEY_DIR_18, -screen_ofy+i*KEY_DIR_18 );
		}
	}
}

private void hard_key_data_init( GameLib app, int key_tbl_idx, int key ) {
	int		max_y		= hard_key_tbl[key_tbl_idx].Length;
	int		max_x		= 0;
	int		fast_x;
	int		fast_y;
	int		i;
	int		j;
	
	// max_x becomes the longest row, so the cursor can wrap across a jagged table.
	for ( i = 0; i < max_y; i++ ) {
		if ( max_x < hard_key_tbl[key_tbl_idx][i].Length ) {
			max_x = hard_key_tbl[key_tbl_idx][i].Length;
		}
	}
	
	fast_x = fast_y = 0;
	for ( i = 0; i < max_y; i++ ) {
		for ( j = 0; j < hard_key_tbl[key_tbl_idx][i].Length; j++ ) {
			// The break leaves only the inner loop, so the last row holding the key wins. If the
			// key is absent, the cursor starts at 0,0.
			if ( hard_key_tbl[key_tbl_idx][i][j] == key ) {
				fast_x = j;
				fast_y = i;
				break;
			}
		}
	}
	hard_key_init( app, key_tbl_idx, fast_x, fast_y, max_x, max_y );
}

private void hard_key_init( GameLib app, int key_tbl_idx, int fast_x, int fast_y, int max_x, int max_y ) {
	
	app.hard_key_x	= (sbyte)(fast_x);
	app.hard_key_y	= (sbyte)(fast_y);
	app.hard_key_idx	= (sbyte)(key_tbl_idx);
	
	// A zero maximum falls back to the current row length, or to the table row count.
	if ( max_x != 0 ) {
		app.hard_max_x	= (sbyte)(max_x);
	} else {
		app.hard_max_x	= (sbyte)(hard_key_tbl[app.hard_key_idx][app.hard_key_y].Length);
	}
	if ( max_y != 0 ) {
		app.hard_max_y	= (sbyte)(max_y);
	} else {
		app.hard_max_y	= (sbyte)(hard_key_tbl[app.hard_key_idx].Length);
	}
	
	app.hard_key_now	= hard_key_tbl[app.hard_key_idx][app.hard_key_y][app.hard_key_x];
}

private void hard_key_reset( GameLib app ) {
	// Reapplies the stored position and limits, refreshing hard_key_now after the table changes.
	hard_key_init( app, app.hard_key_idx, app.hard_key_x, app.hard_key_y, app.hard_max_x, app.hard_max_y );
}

private void hard_key_ctrl( GameLib app ) {
	int		ym;
	int		y;
	int		x;
	int		x2;
	int		now;
	
	x = app.hard_key_x;
	y = app.hard_key_y;
	
	// Bit 0x80 moves left, 0x40 right, 0x01 up and 0x08 down. Each loop skips cells equal to the
	// starting value (one button spanning several cells) or -1, wraps at the edge, and stops if it
	// returns to its start.
	if ( (app.joyCnt & 0x80)!=0 ) {
		x2		= app.hard_key_x;
		now	= hard_key_tbl[app.hard_key_idx][app.hard_key_y][app.hard_key_x];
		do {
			app.hard_key_x--;
			if ( app.hard_key_x < 0 ) {
				// Horizontal wrap uses the shorter of hard_max_x and the row's own length.
				if ( app.hard_max_x > hard_key_tbl[app.hard_key_idx][app.hard_key_y].Length ) {
					app.hard_key_x	= (sbyte)(hard_key_tbl[app.hard_key_idx][app.hard_key_y].Length-1);
				} else {
					app.hard_key_x	= (sbyte)(app.hard_max_x-1);
				}
			}
		} while ( x2 != app.hard_key_x &&
				 ( hard_key_tbl[app.hard_key_idx][app.hard_key_y][app.hard_key_x] == now ||
				   hard_key_tbl[app.hard_key_idx][app.hard_key_y][app.hard_key_x] == -1 ) );
	} else if ( (app.joyCnt & 0x40)!=0 ) {
		x2		= app.hard_key_x;
		now	= hard_key_tbl[app.hard_key_idx][app.hard_key_y][app.hard_key_x];
		do {
			app.hard_key_x++;
			if ( app.hard_max_x > hard_key_tbl[app.hard_key_idx][app.hard_key_y].Length ) {
				if ( app.hard_key_x >= hard_key_tbl[app.hard_key_idx][app.hard_key_y].Length ) {
					app.hard_key_x	= 0;
				}
			} else {
				if ( app.hard_key_x >= app.hard_max_x ) {
					app.hard_key_x	= 0;
				}
			}
		} while ( x2 != app.hard_key_x &&
				 ( hard_key_tbl[app.hard_key_idx][app.hard_key_y][app.hard_key_x] == now ||
				   hard_key_tbl[app.hard_key_idx][app.hard_key_y][app.hard_key_x] == -1 ) );
	} else if ( (app.joyCnt & 0x01)!=0 ) {
		ym		= app.hard_key_y;
		now	= hard_key_tbl[app.hard_key_idx][app.hard_key_y][app.hard_key_x];
		do {
			app.hard_key_y--;
			if ( app.hard_key_y < 0 ) {
				app.hard_key_y	= (sbyte)(app.hard_max_y-1);
			}
		} while ( ym != app.hard_key_y &&
				 ( hard_key_tbl[app.hard_key_idx][app.hard_key_y][app.hard_key_x] == now ||
				   hard_key_tbl[app.hard_key_idx][app.hard_key_y][app.hard_key_x] == -1 ) );
	} else if ( (app.joyCnt & 0x08)!=0 ) {
		ym		= app.hard_key_y;
		now	= hard_key_tbl[app.hard_key_idx][app.hard_key_y][app.hard_key_x];
		do {
			app.hard_key_y++;
			if ( app.hard_key_y >= app.hard_max_y ) {
				app.hard_key_y	= 0;
			}
		} while ( ym != app.hard_key_y &&
				 ( hard_key_tbl[app.hard_key_idx][app.hard_key_y][app.hard_key_x] == now ||
				   hard_key_tbl[app.hard_key_idx][app.hard_key_y][app.hard_key_x] == -1 ) );
	}
	
	app.hard_key_now	= hard_key_tbl[app.hard_key_idx][app.hard_key_y][app.hard_key_x];
	// Values of 100 or more redirect to another cell: y=(v-100)/100 and x=v%100, so 305 moves to
	// row 2, column 5. Redirects repeat until a value below 100 is reached.
	while ( app.hard_key_now >= 100 ) {
		app.hard_key_y	= (sbyte)((app.hard_key_now-100)/100);
		app.hard_key_x	= (sbyte)((app.hard_key_now)%100);
		app.hard_key_now	= hard_key_tbl[app.hard_key_idx][app.hard_key_y][app.hard_key_x];
	}
	
	// The sound plays only when the position actually changed.
	if ( x != app.hard_key_x || y != app.hard_key_y ) {
		snd_req_sub( app, KEY_DIR_9, 1 );
	}
}

//メニュー説明表示
private bool menu_chart_check( GameLib app, int mode ) {
	// True while bit mode+1 of the packed field is still clear, meaning the chart has not been
	// marked seen.
	return( sint_bit_get( app, app.scr_hensu, KEY_DIR_3, 2, mode+1 ) == 0 );
}

private void menu_chart_set( GameLib app, int mode ) {
	sint_bit_set( app, app.scr_hensu, KEY_DIR_3, 2, mode+1, 1 );
}

private void menu_chart_init( GameLib app, int mode ) {
	// Starts the chart at page 0 and loads its first image from the table for the current
	// language. The flags set here hide the return soft key and block menu return while the chart
	// is shown.
	app.not_flip_cnt		= 2;
	app.menu_chart_mode		= mode;
	menu_ret_cancel_flg		= 1;
	app.soft_key_ret_hide	= 1;
	app.menu_chart_cnt		= 0;
	if ( japan ) {
		image_ptn_set_name_png( app, "set1", KEY_DIR_16, null, -1, MenuChart[mode][app.menu_chart_cnt].Image, KEY_ALL_WORK_IDX );
	} else {
		image_ptn_set_name_png( app, "set1", KEY_DIR_16, null, -1, e_MenuChart[mode][app.menu_chart_cnt].Image, KEY_ALL_WORK_IDX );
	}
	app.chartWait   = 0;
}
}

/*
 * Each frame menu_zukan_ctrl handles only the first state that applies: world map, dialog or
 * effect wait, picture loading, then the placement question, the power-up question, buttons, and
 * finally cursor movement. A picture change is detected by zukan_sel_img_chk, delayed through
 * genCnt, and loaded by zukan_sel_img_set, which stores the number in now_monster_group_tbl[0] so
 * the check stops firing. shop_price_list serves as the per-row NEW mark and is cleared together
 * with the read bit in scr_flg. Placing a companion writes a scr_hensu slot and asks the menu to
 * return; powering up calls otomon_kyouka_set and item_chk with the chosen count.
 */
using System;

// Monster book / companion book screen: menu_zukan_ctrl, the per-frame input of the screen that
// menu_zukan_init opens (draw: menu_zukan_draw, back: menu_zukan_ret).
//   selGrp    0: the list has the cursor, 1: the buttons have it (hard key cursor)
//   genCnt    frames left before the picture of the chosen entry is loaded ("Now Loading")
//   selUse    1: the companion place confirmation is open (answer in selOdr)
//   selSubMnu 1: choosing how many power-up items to use (count in selItm), 2: yes / no
//   zukan_jump_flg  habitat number + 1 while the world map of the "Location" button is shown
//                   (monster list headers are -2 - habitat number)
// Touch keys (registered by menu_zukan_draw): 20 Location / Skill, 22 NEW search,
// 23 cue search / sort order, 26 Information, 27 Power Up, 28 Confirm / Remove,
// 21 / 22 the answers of a question window, 19 / 20 the count arrows.
public partial class gameSystem
{
	/// <summary>
	/// Item counted by zukan_kyouka_max and passed to item_chk after a power-up.
	/// </summary>
	private const int ZUKAN_POWER_UP_ITEM = 0xf2;

	private void menu_zukan_ctrl( GameLib app ) {
		int i, n, key;

		//出現場所のワールドマップ表示中
		if ( app.zukan_jump_flg != 0 ) {
			world_map_ctrl( app );
			return;
		}
		// No input is read while a dialog or effect is up.
		if ( app.dialogFlg != 0 || app.efe_draw_flg != 0 ) return;

		//選んだ項目の絵を読み込む（読み込み中は "Now Loading"）
		if ( app.genCnt != 0 ) {
			app.genCnt--;
			if ( app.genCnt == 0 ) zukan_sel_img_set( app );
			return;
		}
		// Frame A sets genCnt to 2, frame B counts it to 1, and frame C reaches 0 and loads.
		if ( zukan_sel_img_chk( app ) ) {
			app.genCnt = 2;
			return;
		}
		// Runs on every idle frame, so the row under the cursor loses its NEW mark as soon as it
		// is shown.
		zukan_sel_kidoku( app );

		if ( app.selUse != 0 ) {
			zukan_haichi_ask_ctrl( app );
			return;
		}
		if ( app.selSubMnu != 0 ) {
			zukan_kyouka_ask_ctrl( app );
			return;
		}

		//ボタン（タッチ、またはボタン選択中の決定）
		key = -1;
		if (( app.joyCnt & (1+8+64+128+1024) )==0 ) {
			int[] btn_key = { KEY_DIR_6, KEY_DIR_8, KEY_DIR_9, KEY_DIR_12, KEY_DIR_13, KEY_DIR_14 };
			for ( i = 0; i < btn_key.Length; i++ ) {
				// The lowest listed button whose key is set wins.
				if (( app.joyOldOffTrg & ( 1L << btn_key[i] ) )!=0 ) { key = btn_key[i]; break; }
			}
		}
		if ( key < 0 && app.selGrp == 1 && ( app.joyTrg & _KEY_DIR_SELECT )!=0 ) {
			// The hard key cursor holds the button number, which is touch key number - 14.
			key = app.hard_key_now + 14;
		}
		// Buttons are handled before any cursor movement.
		if ( key >= 0 ) {
			zukan_button_exec( app, key );
			return;
		}

		if ( app.selGrp == 1 ) {
			if (( app.joyCnt & 128 )!=0 && app.hard_key_x == 0 ) {
				//左端から一覧へ戻る
				snd_req_sub( app, KEY_DIR_9, 1 );
				app.selGrp = 0;
			}
			else if (( app.joyCnt & (1+8+64+128) )!=0 ) {
				// Moving between the buttons is left to hard_key_ctrl.
				hard_key_ctrl( app );
			}
			return;
		}

		//一覧
		n = app.itemIdx;
		if (( app.joyCnt & (1+8) )!=0 ) {
			// Up and down wrap in a one-column list with six visible rows, and the drag scroll is
			// synced to the new top.
			item_csr_ctrl( app, 6, app.have_item_list_max, 1 );
			drag_button_idx_chk( 0, app.itemIdxSta );
		}
		else if (( app.joyCnt & 64 )!=0 ) {
			snd_req_sub( app, KEY_DIR_9, 1 );
			app.selGrp = 1;
			hard_key_reset( app );
		}
		else {
			// item_list_ctrl handles touch selection; SELECT on an unchanged row moves to the
			// buttons.
			app.itemIdx = item_list_ctrl( app, app.itemIdx, app.itemIdxSta, 0, 0, 0 );
			if ( n == app.itemIdx && ( app.joyTrg & _KEY_DIR_SELECT )!=0 ) {
				//選んでいる項目をもう一度選んだらボタンへ
				snd_req_sub( app, KEY_DIR_10, 1 );
				app.selGrp = 1;
				hard_key_reset( app );
			}
		}
	}

	//今の項目の絵の読み込みが要るか
	private bool zukan_sel_img_chk( GameLib app ) {
		int n = zukan_sel_img_no( app );
		// A load is needed only when the wanted number differs from the one stored on the last
		// load.
		return ( n >= 0 && app.now_monster_group_tbl[0] != n );
	}

	//今の項目で読み込む絵の番号（読み込まない項目は -1）
	private int zukan_sel_img_no( GameLib app ) {
		int n;
		if ( app.have_item_list_max <= 0 ) return -1;
		n = app.have_item_list[app.itemIdx];
		if ( n < 0 || n == 9999 ) return -1;
		if ( app.otomon_zukan_flg ) {
			// A companion appears either as n or n + 300, and both load picture n.
			if ( n >= 300 ) n -= 300;
			if ( n < 99 ) return -1;		//99未満の仲間はマップキャラで表示する
		}
		return n;
	}

	//今の項目の絵（モンスターは3Dモデルと能力、仲間はバストアップ）を読み込む
	private void zukan_sel_img_set( GameLib app ) {
		int i;
		int n = zukan_sel_img_no( app );
		if ( n < 0 ) return;
		if ( app.otomon_zukan_flg ) {
			nakama_image_get( app, n, 0 );
		} else {
			// Only the first of the four group slots is filled before monster_set; the model scale
			// is a percentage, e.g. 150 gives 1.5.
			for ( i = 0; i < 4; i++ ) app.now_monster_group_tbl[i] = -1;
			app.now_monster_group_tbl[0] = (short)n;
			monster_set( app, 0 );
			zukan_mon_img_del( app, 0 );
			float scale = app.monster_dat_tbl[0][2] / 100f;
			zukan_mon_img_get( app, app.monster_dat_tbl[0][0], 0, scale, scale, scale );
		}
		app.now_monster_group_tbl[0] = (short)n;
	}

	//カーソルのある項目を見たことにする（NEW の印を消す）
	private void zukan_sel_kidoku( GameLib app ) {
		int raw;
		// A zero in shop_price_list means the row is already seen, so the bit is set only once.
		if ( app.have_item_list_max <= 0 || app.shop_price_list[app.itemIdx] == 0 ) return;
		raw = app.have_item_list[app.itemIdx];
		if ( raw < 0 || raw == 9999 ) return;
		// Monsters use bit raw*2+1; companions use bit (raw-300)*2 for 300+ entries and raw*2+1
		// otherwise, e.g. 5 gives bit 11 and 305 gives bit 10.
		if ( !app.otomon_zukan_flg ) byte_bit_set( app, app.scr_flg, 1441, 90, ( raw << 1 ) + 1, 1 );
		else if ( raw >= 300 ) byte_bit_set( app, app.scr_flg, 1531, 28, ( raw - 300 ) << 1, 1 );
		else byte_bit_set( app, app.scr_flg, 1531, 28, ( raw << 1 ) + 1, 1 );
		app.shop_price_list[app.itemIdx] = 0;
	}

	//ボタンの処理 (key:タッチキー番号)
	private void zukan_button_exec( GameLib app, int key ) {
		int i, n, max;
		// -1 stands for an empty list, so every button below ignores it.
		int item = ( app.have_item_list_max > 0 ) ? app.have_item_list[app.itemIdx] : -1;

		if ( key == KEY_DIR_6 ) {
			if ( !app.otomon_zukan_flg ) {
				//出現場所：項目の属する見出し (-2 - 生息地点番号) の地点をワールドマップで見せる
				if ( item >= 0 && item != 9999 ) {
					// Walks back to the nearest header (below -1); header -5 gives habitat 3,
					// stored as 4 so that 0 means no map.
					for ( i = app.itemIdx; i >= 0 && app.have_item_list[i] >= -1; i-- ) { }
					n = ( i >= 0 ) ? -app.have_item_list[i] - 2 : -1;
					if ( n >= 0 && n < seisoku_point_tbl.GetLength( 0 ) ) {
						snd_req_sub( app, KEY_DIR_10, 1 );
						app.zukan_jump_flg = (byte)( n + 1 );
						world_map_show_init( app );
						app.not_flip_cnt = 1;
					}
				}
			} else if ( item >= 0 && item < 300 ) {
				//スキル
				snd_req_sub( app, KEY_DIR_10, 1 );
				// Only companion entries below 300 open the skill screen.
				menu_stat_skill_init( app );
			}
		}
		else if ( key == KEY_DIR_8 ) {
			//ＮＥＷ検索：次の新しい項目へ
			for ( i = 1; i <= app.have_item_list_max; i++ ) {
				// Starts at the next row and wraps, checking the cursor row last; with an empty
				// list the loop does not run, so there is no modulo by zero.
				n = ( app.itemIdx + i ) % app.have_item_list_max;
				if ( app.shop_price_list[n] != 0 ) {
					snd_req_sub( app, KEY_DIR_10, 1 );
					zukan_list_jump( app, n );
					break;
				}
			}
		}
		else if ( key == KEY_DIR_9 ) {
			snd_req_sub( app, KEY_DIR_10, 1 );
			if ( app.otomon_zukan_flg ) {
				//並び順を変える（職業 → 加入 → 種族）
				app.otomon_zukan_sort_type = (byte)( ( app.otomon_zukan_sort_type + 1 ) % 3 );
				// The cursor is reset before the list is rebuilt in the new order.
				app.itemIdx = 0;
				app.itemIdxSta = 0;
				zukan_data_touroku( app );
			} else {
				//頭出し検索：次の見出しへ
				for ( i = 1; i <= app.have_item_list_max; i++ ) {
					n = ( app.itemIdx + i ) % app.have_item_list_max;
					// Headers are the entries below -1.
					if ( app.have_item_list[n] < -1 ) {
						zukan_list_jump( app, n );
						break;
					}
				}
			}
		}
		else if ( key == KEY_DIR_12 ) {
			//人物紹介
			if ( app.otomon_zukan_flg && item != -1 && item != 9999 ) {
				// Headers are negative after this step and are skipped; the text is the row name
				// followed by two memo lines.
				n = ( item >= 300 ) ? item - 300 : item;
				if ( n >= 0 ) {
					snd_req_sub( app, KEY_DIR_10, 1 );
					dialog( app, app.menu_one_page_data[app.itemIdx] + "\n" + otomon_memo_str( n, 0 ) + "\n" + otomon_memo_str( n, 1 ) );
				}
			}
		}
		else if ( key == KEY_DIR_13 ) {
			//強化：使う数を選ぶ
			if ( app.otomon_zukan_flg && item >= 0 && item < 300 ) {
				max = zukan_kyouka_max( app, item );
				if ( max > 0 ) {
					snd_req_sub( app, KEY_DIR_10, 1 );
					// The count starts at 1; the button does nothing when no item can be used.
					app.selItm = 1;
					app.selOdr = 0;
					app.selSubMnu = 1;
				}
			}
		}
		else if ( key == KEY_DIR_14 ) {
			//決定 / 外す
			if ( app.otomon_zukan_flg && !app.otomon_zukan_all_flg && item >= 0 && item < 300 ) {
				snd_req_sub( app, KEY_DIR_10, 1 );
				app.selOdr = 0;
				app.selUse = 1;
			}
		}
	}

	private string otomon_memo_str( int n, int line ) {
		// Each companion has two memo lines, at n*2 and n*2+1.
		if ( japan ) return otomon_memo2[n * 2 + line];
		return e_otomon_memo2[n * 2 + line];
	}

	//一覧の n 番目を選び、見える位置に送る
	private void zukan_list_jump( GameLib app, int n ) {
		app.itemIdx = n;
		app.itemIdxSta = n;
		// Keeps six rows filled, e.g. max 20 and n 18 gives a top of 14.
		if ( app.itemIdxSta + 6 > app.have_item_list_max ) app.itemIdxSta = app.have_item_list_max - 6;
		if ( app.itemIdxSta < 0 ) app.itemIdxSta = 0;
		drag_button_idx_chk( 0, app.itemIdxSta );
	}

	//強化に使える数（所持数と、レベル+1 までの残り の少ない方）
	private int zukan_kyouka_max( GameLib app, int n ) {
		// Value at 3759+n plus one, minus the value at 4567+n, capped by the stock; it can be 0 or
		// below, which callers treat as nothing to use.
		int max = ( app.scr_hensu[3759 + n] + 1 ) - app.scr_hensu[4567 + n];
		int have = get_have_item_num( app, ZUKAN_POWER_UP_ITEM, 0 );
		if ( have < max ) max = have;
		return max;
	}

	//質問窓の答え（タッチ：キー KEY_DIR_7+答え、キー：左右で選んで決定）。答えが決まったら 0/1、まだなら -1
	private int zukan_ask_answer( GameLib app ) {
		int i;
		if (( app.joyCnt & (1+8+64+128+1024) )==0 ) {
			for ( i = 0; i < 2; i++ ) {
				if (( app.joyOldOffTrg & ( 1L << ( KEY_DIR_7 + i ) ) )!=0 ) {
					// A touched answer is also stored in selOdr.
					app.selOdr = i;
					return i;
				}
			}
		}
		if (( app.joyTrg & _KEY_DIR_SELECT )!=0 ) return app.selOdr;
		if (( app.joyCnt & (64+128) )!=0 ) {
			snd_req_sub( app, KEY_DIR_9, 1 );
			// Left or right toggles between answers 0 and 1.
			app.selOdr = ( app.selOdr + 1 ) & 1;
		}
		return -1;
	}

	//仲間をスロットに置く / 外す の確認
	private void zukan_haichi_ask_ctrl( GameLib app ) {
		int ans = zukan_ask_answer( app );
		int n, pos;
		if ( ans < 0 ) return;
		snd_req_sub( app, KEY_DIR_10, 1 );
		// Either answer closes the window; only answer 0 changes anything.
		app.selUse = 0;
		if ( ans != 0 ) return;

		n = app.have_item_list[app.itemIdx];
		if ( app.otomon_labo_flg ) {
			pos = 3483 + app.selCurPos;
		} else {
			// Nine slots per selCurPos and three per member, e.g. selCurPos 1, selPos 4 and member
			// value 2 give 4365 + 9 + 6 + 1 = 4381.
			pos = 4365 + app.selCurPos * 9 + app.scr_hensu[1211 + app.selPos / 3] * 3 + app.selPos % 3;
		}
		// Confirming on the companion already in that slot removes it.
		if ( app.scr_hensu[pos] == n ) {
			app.scr_hensu[pos] = -1;
		} else {
			// The companion leaves the place it had before it is put here.
			if ( nakama_kumiai_set_chk( app, n ) != 0 ) nakama_kumiai_out( app, n );
			if ( app.otomon_labo_flg ) {
				if ( nakama_slot_set_chk( app, n, -1 ) != 0 ) nakama_slot_out( app, n, -1 );
			} else {
				if ( nakama_slot_set_chk( app, n, app.selCurPos ) != 0 ) nakama_slot_out( app, n, app.selCurPos );
			}
			app.scr_hensu[pos] = (short)n;
		}
		//配置画面へ戻る
		menu_ret_snd_cancel_flg = 1;
		// Both answers end here with the request to leave the book.
		menu_ret_req_flg = 1;
	}

	//強化アイテムを使う数と確認
	private void zukan_kyouka_ask_ctrl( GameLib app ) {
		int n = app.have_item_list[app.itemIdx];
		// Recomputed every frame, so the count bounds follow the current stock.
		int max = zukan_kyouka_max( app, n );
		int ans;

		if ( app.selSubMnu == 1 ) {
			//数を選ぶ（左右・矢印）
			int add = 0;
			if (( app.joyCnt & 128 )!=0 || ( app.joyOldOffTrg & ( 1L << KEY_DIR_5 ) )!=0 ) add = -1;
			else if (( app.joyCnt & 64 )!=0 || ( app.joyOldOffTrg & ( 1L << KEY_DIR_6 ) )!=0 ) add = 1;
			if ( add != 0 ) {
				app.selItm += add;
				// Wraps at both ends, e.g. with max 3, left from 1 gives 3.
				if ( app.selItm < 1 ) app.selItm = max;
				else if ( app.selItm > max ) app.selItm = 1;
				snd_req_sub( app, KEY_DIR_9, 1 );
				return;
			}
			if (( app.joyCnt & 8 )!=0 || ( app.joyTrg & _KEY_DIR_SELECT )!=0 ) {
				snd_req_sub( app, KEY_DIR_9, 1 );
				app.selSubMnu = 2;
				return;
			}
			//答えを直接タッチしたとき
			ans = -1;
			// Touching an answer during the count step skips the yes / no step.
			if (( app.joyOldOffTrg & ( 1L << KEY_DIR_7 ) )!=0 ) ans = 0;
			else if (( app.joyOldOffTrg & ( 1L << ( KEY_DIR_7 + 1 ) ) )!=0 ) ans = 1;
			if ( ans < 0 ) return;
		} else {
			// Up goes back to the count step.
			if (( app.joyCnt & 1 )!=0 ) {
				snd_req_sub( app, KEY_DIR_9, 1 );
				app.selSubMnu = 1;
				return;
			}
			ans = zukan_ask_answer( app );
			if ( ans < 0 ) return;
		}

		snd_req_sub( app, KEY_DIR_10, 1 );
		app.selSubMnu = 0;
		if ( ans != 0 || max <= 0 ) return;
		// Acts only on answer 0 with something usable, clamping the count to the current maximum.
		if ( app.selItm > max ) app.selItm = max;
		otomon_kyouka_set( app, n, app.selItm );
		app.item_chk_cnt = app.selItm;
		item_chk( app, ZUKAN_POWER_UP_ITEM, 0 );
		// item_chk runs with item_chk_cnt set to the chosen count, which is then put back to 1.
		app.item_chk_cnt = 1;
	}
}

/*
 * Each piece of equipment lives in a script variable at soubi_idx_tbl[part] + character, and the
 * weapons of characters 0–4 also carry a record number at 1855 + character. item_soubi_sub moves
 * items between that slot and the stock or the weapon list, then recomputes stats with
 * all_stat_add. menu_soubi_draw registers the touch keys of the tabs and rows on each draw, and
 * menu_soubi_ctrl reads them back through joyOldOffTrg; SELECT hands over to menu_soubi_sub_init.
 * The cursor helpers move itemIdx / itemIdxSta or selOpt and play the move sound only when the
 * cursor actually moved.
 */
using System;

// Equipment: putting items on and off (item_soubi / item_soubi_sub), the equipment menu screen
// (menu_soubi_ctrl / menu_soubi_draw, opened by menu_soubi_init; its item list is
// menu_soubi_sub_*), the stat preview of the item list (soubi_param_draw), the value used by the
// best-equipment choice (get_soubi_dat), and the list cursors shared by the menu screens
// (item_csr_ctrl, item_csr_ctrl3, opt_csr_ctrl).
public partial class gameSystem
{
	//装備画面のタッチキー番号（部位の行 5つ、キャラのタブ 6つ）
	private const int SOUBI_ROW_KEY = 14;
	private const int SOUBI_CHR_KEY = 26;

	//***************//
	// 装備の付け外し //
	//***************//

	//装備する
	//mode    : 部位 0:武器 1:防具 2〜4:装飾品 (soubi_idx_tbl の番号)
	//item    : 一覧の値。武器は (記録番号<<16)|アイテム番号、それ以外はアイテム番号。9999 で外す
	//chr     : キャラ番号
	//item_no : アイテム番号を直接渡すとき（初期装備・スクリプト）。-1 なら item を所持品から装備する
	//flg     : item_soubi_sub に渡す (0:通常)
	private void item_soubi( GameLib app, int mode, int item, int chr, int item_no, int flg ) {
		item_soubi_sub( app, mode, item, chr, item_no, 0, flg );
	}

	//装備の付け外し本体
	//keep_flg : 0 所持品と装備の間で出し入れする / 1 装備欄だけ書き換える（試し装備・付け直し）
	//stat_flg : 1 試し装備（HPを最大値に合わせて減らさない） 2 外した装備を捨てる（合成の素材）
	private void item_soubi_sub( GameLib app, int mode, int item, int chr, int item_no, int keep_flg, int stat_flg ) {
		// The old slot value is read first because the slot is cleared below before the old item
		// goes back to the stock.
		int idx = soubi_idx_tbl[mode] + chr;
		int old = app.scr_hensu[idx];
		int old_rec = 0;
		int new_item;
		int new_rec = 0;
		int k;

		// Only weapons of characters 0–4 have a record slot; for any other case old_rec stays 0.
		if ( mode == 0 && chr < 5 ) {
			old_rec = app.scr_hensu[1855 + chr];
		}

		// A direct item_no wins; otherwise 9999 or a negative value means unequip, and the rest is
		// split into low 16 bits = item and bits 16–23 = record, e.g. 0x30052 gives item 82,
		// record 3.
		if ( item_no >= 0 ) {
			new_item = item_no;
		} else if ( item < 0 || item == 9999 ) {
			new_item = -1;
		} else {
			new_item = item & 0xffff;
			new_rec = ( item >> 16 ) & 0xff;
		}

		// With keep_flg 1 this whole stock exchange is skipped and only the slot write below
		// happens.
		if ( keep_flg == 0 ) {
			//新しい装備を所持品から取り出す
			if ( new_item >= 0 ) {
				if ( mode == 0 ) {
					if ( item_no >= 0 ) {
						// A weapon given directly gets a new record, so it can be levelled like
						// any other.
						k = add_have_wep_item( app, new_item, 0 );
						// A negative k means the add failed and new_rec stays 0; otherwise the
						// record sits in bits 8–15 of the list entry, and the entry is then
						// removed again.
						if ( k >= 0 ) {
							new_rec = ( app.scr_hensu[1860 + k] >> 8 ) & 0xff;
							del_have_wep_item( app, k, 1 );
						}
					} else {
						// The weapon list key is record<<8 | (item - 80), so item 82 with record 3
						// is looked up as 0x0302.
						k = get_have_wep_list_idx( app, ( ( new_rec & 0xff ) << 8 ) | ( ( new_item - 80 ) & 0xff ) );
						if ( k >= 0 ) {
							del_have_wep_item( app, k, 1 );
						}
					}
				} else if ( item_no < 0 && item_get( app, new_item ) > 0 ) {
					item_add( app, new_item, -1 );
				}
			}

			//今の装備を所持品に戻す（stat_flg 2 は捨てる）
			app.scr_hensu[idx] = -1;
			if ( mode == 0 && chr < 5 ) {
				app.scr_hensu[1855 + chr] = 0;
			}
			if ( old >= 0 ) {
				if ( mode == 0 ) {
					// Only items 80–139 go back to the weapon list, repacked as record<<16 | item;
					// stat_flg 2 clears the record instead.
					if ( old >= 80 && old < 140 ) {
						if ( stat_flg == 2 ) {
							wep_work_clr( app, old_rec );
						} else {
							add_have_wep_item( app, ( ( old_rec & 0xff ) << 16 ) | ( old & 0xffff ), 1 );
						}
					}
				} else if ( stat_flg != 2 ) {
					item_add( app, old, 1 );
				}
			}
		}

		// Written after the exchange, so with keep_flg 1 this is the only change; the record is
		// kept only while something is equipped.
		app.scr_hensu[idx] = (short)new_item;
		if ( mode == 0 && chr < 5 ) {
			app.scr_hensu[1855 + chr] = (short)( ( new_item >= 0 ) ? new_rec : 0 );
		}

		// Stats are rebuilt last so they reflect the slot just written.
		all_stat_add( app, chr, ( stat_flg == 1 ) ? 1 : 0 );
	}

	//最強装備の比較に使う装備の強さ（空きは0）
	private int get_soubi_dat( GameLib app, int item_no ) {
		int i;
		int ret = 0;
		// Items 80–219 score the sum of their eight stat bonuses; items from 140 also add their
		// defense when amr_def_tbl reaches that far, e.g. item 150 uses row 70 plus
		// amr_def_tbl[10]. Anything else, including -1, scores 0.
		if ( item_no >= 80 && item_no < 220 ) {
			for ( i = 0; i < 8; i++ ) {
				ret += equ_up_stat_tbl[item_no - 80][i];
			}
			if ( item_no >= 140 && item_no - 140 < amr_def_tbl.Length ) {
				ret += amr_def_tbl[item_no - 140];
			}
		}
		return ret;
	}

	//装備一覧で選んでいるアイテムを装備したときの能力の変化 (x,y:枠の左上 chr:キャラ番号)
	private void soubi_param_draw( GameLib app, int x, int y, int chr ) {
		int item;
		int ofs_x = x + 434 - 150;		//枠(幅868)の中央に表示

		// Nothing is drawn for an empty list or while menu_pos_spd_x is nonzero.
		if ( app.have_item_list_max <= 0 || app.menu_pos_spd_x != 0 ) return;
		item = app.have_item_list[app.itemIdx];
		if ( item == 9999 ) return;
		// Weapon rows hold an index into the weapon list at 1860+, whose low byte + 80 is the item
		// number, e.g. low byte 2 means item 82.
		if ( app.selEqu == 0 ) {
			//武器は所持品の位置 +180 で渡す
			soubi_para_draw( app, chr, ( app.scr_hensu[1860 + item] & 0xff ) + 80, ofs_x, y, 180 + item );
		} else {
			soubi_para_draw( app, chr, item, ofs_x, y, app.selEqu );
		}
	}

	//*************//
	// 装備メニュー //
	//*************//

	private void menu_soubi_ctrl( GameLib app ) {
		int i, n;
		int tap_row = -1;
		int tap_chr = -1;

		// Taps count only while no direction key is held, as in the other menu lists.
		if (( app.joyCnt & (1+8+64+128+1024) )==0 ) {
			// The lowest set key wins: rows are keys 14–18, tabs keys 26–31.
			for ( i = 0; i < 5; i++ ) {
				if (( app.joyOldOffTrg & ( 1L << ( SOUBI_ROW_KEY + i ) ) )!=0 ) { tap_row = i; break; }
			}
			for ( i = 0; i < 6; i++ ) {
				if (( app.joyOldOffTrg & ( 1L << ( SOUBI_CHR_KEY + i ) ) )!=0 ) { tap_chr = i; break; }
			}
		}

		// A tab tap ends the frame; tapping the shown tab plays no sound.
		if ( tap_chr >= 0 ) {
			if ( tap_chr != app.show_chr ) {
				snd_req_sub( app, KEY_DIR_9, 1 );
				app.show_chr = (sbyte)tap_chr;
			}
			return;
		}

		// A first tap on a row moves the cursor there; a second tap on it, or SELECT, opens the
		// item list of that part.
		if ( tap_row >= 0 && tap_row != app.selEqu ) {
			snd_req_sub( app, KEY_DIR_9, 1 );
			app.selEqu = tap_row;
			return;
		}
		// Here tap_row can only be the row already selected, since a tap on another row returned
		// above.
		if (( app.joyTrg & _KEY_DIR_SELECT )!=0 || tap_row >= 0 ) {
			snd_req_sub( app, KEY_DIR_10, 1 );
			menu_soubi_sub_init( app );
			return;
		}

		if (( app.joyCnt & 1 )!=0 ) {
			snd_req_sub( app, KEY_DIR_9, 1 );
			// Adding 4 mod 5 steps back one row with wrap, e.g. row 0 goes to 4.
			app.selEqu = ( app.selEqu + 4 ) % 5;
		}
		else if (( app.joyCnt & 8 )!=0 ) {
			snd_req_sub( app, KEY_DIR_9, 1 );
			app.selEqu = ( app.selEqu + 1 ) % 5;
		}
		else if (( app.joyCnt & (64+128) )!=0 ) {
			//パーティにいるキャラだけを順に選ぶ
			n = app.show_chr;
			// Left steps back (+5 mod 6), right forward, stopping at the first filled party slot;
			// after six steps n is back at show_chr, so a lone member gives no sound.
			for ( i = 0; i < 6; i++ ) {
				if (( app.joyCnt & 128 )!=0 ) n = ( n + 5 ) % 6;
				else n = ( n + 1 ) % 6;
				if ( app.scr_hensu[1211 + tairetu_narabi_idx_tbl[n]] >= 0 ) break;
			}
			if ( n != app.show_chr ) {
				snd_req_sub( app, KEY_DIR_9, 1 );
				app.show_chr = (sbyte)n;
			}
		}
	}

	private void menu_soubi_draw( GameLib app ) {
		int i, x, y, atr, chr, item;
		string[] part_str   = { "武器", "防具", "装飾品１", "装飾品２", "装飾品３" };
		string[] e_part_str = { "Weapon", "Armor", "Accessory 1", "Accessory 2", "Accessory 3" };

		// -1 for an empty party slot, which then shows dashes in every row.
		chr = app.scr_hensu[1211 + tairetu_narabi_idx_tbl[app.show_chr]];

		draw_menu_back( app );
		window_draw( app, 0x0010, 8, 928, 92, 0x0020, 0, 100, 100 );
		__setColor( app, 0xffffff );
		setShadowColor( app, 0 );
		if ( japan ) drawString_sub( app, "装備を変更するキャラと部位を選んでください。", 480, KEY_DIR_6, 1 );
		else drawString_sub( app, "Choose a character and the part to change.", 480, KEY_DIR_6, 1 );

		//キャラのタブ
		for ( i = 0; i < 6; i++ ) {
			int c = app.scr_hensu[1211 + tairetu_narabi_idx_tbl[i]];
			if ( c < 0 ) continue;
			// Tabs are 154 pixels apart, e.g. tab 2 starts at x 324.
			x = 16 + i * 154;
			y = 108;
			atr = 4;
			__setColor( app, 0xffffff );
			if ( i == app.show_chr ) {
				atr |= 16384;
				__setColor( app, 0xffff00 );
			}
			window_draw( app, x, y, 148, 60, atr, 0, 100, 100 );
			sys_key_req( SOUBI_CHR_KEY + i, x, y, 148, 60, 1, 2 );
			drawString_sub( app, get_chr_name( app, c ), x + 74, y + 16, 1 );
		}

		//部位と今の装備
		for ( i = 0; i < 5; i++ ) {
			x = 16;
			y = 180 + i * 64;
			atr = 4;
			__setColor( app, 0xffffff );
			if ( i == app.selEqu ) {
				atr |= 16384;
				__setColor( app, 0xffff00 );
			}
			window_draw( app, x, y, 928, 58, atr, 0, 100, 100 );
			sys_key_req( SOUBI_ROW_KEY + i, x, y, 928, 58, 1, 2 );
			if ( japan ) drawString_sub( app, part_str[i], x + 24, y + 14, 0 );
			else drawString_sub( app, e_part_str[i], x + 24, y + 14, 0 );

			item = ( chr >= 0 ) ? app.scr_hensu[soubi_idx_tbl[i] + chr] : -1;
			if ( item < 0 ) {
				drawString_sub( app, "－－－－－", x + 260, y + 14, 0 );
			} else if ( i == 0 && item >= 80 && item < 140 && chr < 5 ) {
				wep_name_draw( app, 180 + chr, x + 260, y + 14, 1, 0 );
			} else if ( japan ) {
				drawString_sub( app, item_nam_tbl[item], x + 260, y + 14, 0 );
			} else {
				drawString_sub( app, e_item_nam_tbl[item], x + 260, y + 14, 0 );
			}
		}
		__setColor( app, 0xffffff );

		party_stat_draw( app, tairetu_narabi_idx_tbl[ app.show_chr ], tairetu_narabi_idx_tbl[ app.show_chr ], 0, 0, 0 ,1 ,1);
	}

	//*************//
	// カーソル制御 //
	//*************//

	//ページ単位の一覧のカーソル (disp_row 行 × retu 列)。ページの外には動かさない
	//動けなかったときは idx を変えないので、呼び出し側がページの端の処理をする
	private void item_csr_ctrl3( GameLib app, int disp_row, int max, int retu, ref int idx, ref int idx_sta ) {
		int old = idx;
		int col;
		if ( max <= 0 || retu <= 0 ) return;
		// col is the column of idx inside the page.
		col = ( idx - idx_sta ) % retu;
		if (( app.joyCnt & 1 )!=0 ) {
			if ( idx - retu >= idx_sta ) idx -= retu;
		}
		else if (( app.joyCnt & 8 )!=0 ) {
			// Down stays on the page and below max, e.g. with 3 rows × 2 columns from idx_sta 0,
			// idx 4 cannot go to 6.
			if ( idx + retu < idx_sta + disp_row * retu && idx + retu < max ) idx += retu;
		}
		else if (( app.joyCnt & 128 )!=0 ) {
			if ( retu > 1 ) {
				if ( col > 0 ) idx--;
				else {
					//行の右端へ
					idx += retu - 1;
					// With retu 2 and max 5, left from idx 4 gives 5, clamped back to 4, so
					// nothing moves and no sound plays.
					if ( idx >= max ) idx = max - 1;
				}
			}
		}
		else if (( app.joyCnt & 64 )!=0 ) {
			if ( retu > 1 ) {
				if ( col < retu - 1 && idx + 1 < max ) idx++;
				else idx -= col;	//行の左端へ
			}
		}
		if ( idx != old ) snd_req_sub( app, KEY_DIR_9, 1 );
	}

	//スクロールする一覧のカーソル (itemIdx / itemIdxSta)。端では反対側へ回る
	private void item_csr_ctrl( GameLib app, int disp_row, int max, int retu ) {
		int old = app.itemIdx;
		if ( max <= 0 || retu <= 0 ) return;
		if (( app.joyCnt & 1 )!=0 ) {
			app.itemIdx -= retu;
			// Up past the first row wraps to the last item; down past the end wraps to 0.
			if ( app.itemIdx < 0 ) app.itemIdx = max - 1;
		}
		else if (( app.joyCnt & 8 )!=0 ) {
			app.itemIdx += retu;
			if ( app.itemIdx >= max ) app.itemIdx = 0;
		}
		else if ( retu > 1 && ( app.joyCnt & 128 )!=0 ) {
			if ( app.itemIdx % retu > 0 ) app.itemIdx--;
		}
		else if ( retu > 1 && ( app.joyCnt & 64 )!=0 ) {
			if ( app.itemIdx % retu < retu - 1 && app.itemIdx + 1 < max ) app.itemIdx++;
		}
		// Without movement there is no scroll and no sound.
		if ( app.itemIdx == old ) return;

		//カーソルが見える位置まで一覧を送る
		if ( app.itemIdx < app.itemIdxSta ) {
			app.itemIdxSta = app.itemIdx - app.itemIdx % retu;
		}
		else if ( app.itemIdx >= app.itemIdxSta + disp_row * retu ) {
			// Scrolls so the cursor sits on the last visible row, e.g. retu 2, 3 rows, itemIdx 9
			// gives (4 - 3 + 1) * 2 = 4, showing 4–9.
			app.itemIdxSta = ( app.itemIdx / retu - disp_row + 1 ) * retu;
		}
		if ( app.itemIdxSta < 0 ) app.itemIdxSta = 0;
		snd_req_sub( app, KEY_DIR_9, 1 );
	}

	//オプション一覧のカーソル。今のページ (selOptSta から draw_max 行、最大 disp_row 行) の中で上下に回る
	private void opt_csr_ctrl( GameLib app, int disp_row, int draw_max ) {
		int rel;
		if ( draw_max > disp_row ) draw_max = disp_row;
		if ( draw_max <= 0 ) return;
		// The wrap is done on the offset inside the page, e.g. selOptSta 4, three rows, up from 4
		// gives selOpt 6.
		rel = app.selOpt - app.selOptSta;
		if (( app.joyCnt & 1 )!=0 ) {
			rel--;
			if ( rel < 0 ) rel = draw_max - 1;
		}
		else if (( app.joyCnt & 8 )!=0 ) {
			rel++;
			if ( rel >= draw_max ) rel = 0;
		}
		else return;
		app.selOpt = app.selOptSta + rel;
		snd_req_sub( app, KEY_DIR_9, 1 );
	}
}

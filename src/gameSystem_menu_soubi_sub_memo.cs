/*
 * Runs two menu screens for gameSystem: a list for choosing the item in one equipment slot of the
 * shown party member, and a quest log with main-quest and subquest tabs. Each init function fills
 * have_item_list and have_item_list_max, resets the cursor (itemIdx), the first shown entry
 * (itemIdxSta) and the flick and page-touch state, then registers a ctrl, draw and ret trio
 * through add_menu. Each frame, ctrl reads joyCnt, joyTrg and joyOldOffTrg and moves those
 * indices, and draw renders from them. menu_flick_ctrl, at the end of each ctrl, applies page
 * scrolls and any pending jump. Screens close through kill_menu.
 */
using System;

public partial class gameSystem {

	//***************//
	// 装備品メニュー //
	//***************//
	private void menu_soubi_ret( GameLib app ) {
		// Back steps out one level at a time: it first clears any set bits of mask 655360 in
		// mnuFlg, then closes an open pick list and hands cursor control back to slot selEqu, and
		// only then leaves the whole menu.
		if (( app.mnuFlg & 655360 )!=0) app.mnuFlg &= ~655360;
		else if (app.show_equ_sel!=0) {
			app.show_equ_sel=0;
			sel_ctrl_init( app, 0, app.selEqu, 4 );
		}
		else {
			app.sftKeyChg2 = 0;
			app.genCnt = 0;
			app.sub_cock_draw_cancel_flg = 0;
			app.show_chr_sel = 0;
			sel_ctrl_sub_init( app, 2, app.selMnu, 10, 5, 1 );
			// Restores the six saved party-order values into scr_hensu[430..435] before leaving,
			// and player_max is recomputed from that restored state.
			for( int i=0;i<6;i++ ) app.scr_hensu[ 430 + i ] = app.keep_chr_narabi[ i ];
			app.player_max = (sbyte)player_num_get( app );
			kill_menu();
		}
	}

	/// <summary>
	/// Linear search of tairetu_narabi_idx_tbl for chr, returning the first matching index; it
	/// returns 0 both when chr sits at index 0 and when chr is absent.
	/// </summary>
	private int narabi_idx_get( GameLib app, int chr ) {
		int i=0;
		
		for( int j=0;j<tairetu_narabi_idx_tbl.Length;j++ ) {
			if ( tairetu_narabi_idx_tbl[ j ]==chr ) { i=j; break; }
		}
		return i;
	}

// ---------
	private void menu_soubi_sub_init( GameLib app ) {
		app.joy_wait = 5;
		app.itemIdx = 0;					// 選択は上から
		app.itemIdxSta = 0;
		app.genCnt = 0;
		app.show_equ_sel=1;
		// scr_hensu[1211 + tairetu_narabi_idx_tbl[show_chr]] gives the character index, and the
		// list is rebuilt for that character and slot selEqu with the cursor at the top.
		soubi_list_set( app, app.scr_hensu[ 1211+ tairetu_narabi_idx_tbl[ app.show_chr ] ], app.selEqu );
		menu_flick_init( app );
		page_window_touch_init( app );
		add_menu( menu_soubi_sub_ctrl, menu_soubi_sub_draw, menu_soubi_sub_ret );
	}

	private void menu_soubi_sub_ctrl( GameLib app ) {
	int i,j,cnt= 0;
	int disp_row = 8;

		// Six entries per page, laid out two per row, which is why later code steps by 2 and uses
		// itemIdx % 2 as the column.
		disp_row = 6;
		// Start index of the last page: with 14 entries (14/6)*6 = 12; with 12 entries that would
		// be an empty page, so it drops back to 6.
		i = ((app.have_item_list_max/disp_row)*disp_row);
		if ( i==app.have_item_list_max ) i -= disp_row;
		// A nonzero result from menu_flick_chk is a flick gesture: 2 scrolls to the first page and
		// 3 to the page at i, and any flick skips touch and key handling below.
		j = menu_flick_chk( app, app.itemIdxSta, i );

		if ( j==0 ) {
			if ( soubi_type_tbl[ app.selEqu ]!=0 ) {
				// The page count rounds up, so 13 entries give (13+5)/6 = 3 pages; the touch row's
				// y is 436 or 442 depending on soubi_type_tbl for the slot.
				j = page_window_touch_ctrl( app, 480, 436, KEY_DIR_8, KEY_DIR_22, ((app.have_item_list_max+(disp_row-1))/disp_row),(app.itemIdxSta/disp_row) );
			}
			else {
				j = page_window_touch_ctrl( app, 480, 442, KEY_DIR_8, KEY_DIR_22, ((app.have_item_list_max+(disp_row-1))/disp_row),(app.itemIdxSta/disp_row) );
			}
			// j is a 1-based page number: touching another page plays a sound and starts a flick
			// to it, while touching the current page only resets the touch state.
			if ( j>0 ) {
				if ( (j-1) != (app.itemIdxSta/disp_row) ) {
					snd_req_sub( app, KEY_DIR_10, 1 );
					menu_flick_set( app, (j-1), app.itemIdxSta, disp_row, 0 );
				}
				else page_window_touch_init( app );
			}
		}
		else if ( j==2 ) {
			menu_flick_set( app, 0, app.itemIdxSta, disp_row, 1 );
		}
		else if ( j==3 ) {
			menu_flick_set( app, (i/disp_row), app.itemIdxSta, disp_row, 1 );
		}

		if ( j==0 ) {
		// キータッチで選択
			if (( app.joyCnt & (1+8+64+128+1024) )==0 && (( app.joyOldOffTrg & (16384+32768+65536+131072+262144+524288+1048576+2097152) )!=0) ) {
				// The released touch key becomes a slot on the visible page, offset by itemIdxSta;
				// the first tap moves the cursor, and tapping the already selected entry sets cnt
				// so it confirms like the select key.
				i = get_sc_key_idx( app.joyOldOffTrg & (16384+32768+65536+131072+262144+524288+1048576+2097152) )+app.itemIdxSta;
				if (app.itemIdx!=i) {
					snd_req_sub( app, KEY_DIR_9, 1 );
					app.itemIdx = i;
				}
				else cnt=1;
			}
			if (( app.joyTrg & _KEY_DIR_SELECT )!=0 || cnt!=0) {
				int soubi_chr_idx = app.scr_hensu[ 1211+ tairetu_narabi_idx_tbl[ app.show_chr ] ];
				if ( app.have_item_list_max>0 ) {
					// Confirm goes ahead only if one of these holds: the entry is 9999 (the remove
					// choice), selEqu is 0 or 1, item_dat_tbl column 2 is nonzero, chr_soubi_chk
					// returns 0, or the item already sits in this slot. Otherwise nothing happens.
					if ( app.have_item_list[ app.itemIdx ]==9999 || app.selEqu<=1 || item_dat_tbl[ app.have_item_list[ app.itemIdx ] ][ 2 ]!=0
						|| chr_soubi_chk( app, tairetu_narabi_idx_tbl[app.show_chr], app.have_item_list[app.itemIdx] )==0 || app.scr_hensu[ soubi_idx_tbl[ app.selEqu ]+soubi_chr_idx ]==app.have_item_list[app.itemIdx] ) {
						i = 0;
						if ( i==0 ) {
							snd_req_sub( app, KEY_DIR_10, 1 );
							i = app.have_item_list[app.itemIdx];
							// For slot 0 the value sent to item_soubi is packed from
							// scr_hensu[1860+item]: low byte plus 80 in the low bits and the
							// second byte in bits 16–23. For example, 0x0305 gives (3<<16)|(5+80)
							// = 0x30055.
							if ( app.selEqu==0 && i!=9999 ) {
								i = (int)( ( ( app.scr_hensu[ 1860 + app.have_item_list[app.itemIdx] ] )&255 ) );
								i = (int)( ( ( ((app.scr_hensu[ 1860 + app.have_item_list[app.itemIdx] ] )>>8)&255 )&255 ) <<16 | (i&255)+80 );
							}
							item_soubi( app, app.selEqu, i, soubi_chr_idx, -1, 0 );
							// The list is rebuilt right after equipping so it reflects the new
							// state, and the stored value at scr_hensu 555+idx and 1276+idx is
							// reset from chr_para_get(idx, 8).
							soubi_list_set( app, soubi_chr_idx, app.selEqu );
							sint_set2( app, app.scr_hensu,   555+soubi_chr_idx, 1276+soubi_chr_idx, chr_para_get( app, soubi_chr_idx, 8 ) );
							// Cursor state is reset before kill_menu so the next opening of the
							// pick list starts at the top.
							app.itemIdx = 0;					// 選択は上から
							app.itemIdxSta = 0;
							app.show_equ_sel=0;
							app.joy_wait = 5;
							kill_menu();
						}
					}
				}
			}
			else {
				// If item_csr_ctrl3 did not move the cursor, bit 1 jumps 4 entries ahead and then
				// steps back by rows of 2 until it fits; with 9 entries, 5+4 = 9 falls back to 7.
				// Bit 8 returns to the top row in the same column.
				i = app.itemIdx;
				item_csr_ctrl3( app, 3, app.have_item_list_max, 2, ref app.itemIdx, ref app.itemIdxSta );
				if (i == app.itemIdx) {
					if (( app.joyCnt & 1 )!=0 ) {
						app.itemIdx += disp_row-2;
						while( app.itemIdx >= app.have_item_list_max ) app.itemIdx-=2;
					}
					else if (( app.joyCnt & 8 )!=0 ) {
						app.itemIdx = app.itemIdxSta + (app.itemIdx%2);
					}
					if ( i!=app.itemIdx ) snd_req_sub( app, KEY_DIR_9, 1 );
				}
			}
		}
		
		// After the scroll step, a pending jump moves both the top and the cursor to the target,
		// or the cursor to menu_flick_jump_csr if that is set. The jump fields are then reset to
		// -1 so the jump is applied once.
		i = app.itemIdxSta;
		j = menu_flick_ctrl( app, ref app.itemIdxSta, disp_row );
		if ( j!=0 ) {
			if ( app.menu_flick_jump_idx>=0 ) {
				app.itemIdx = app.itemIdxSta = app.menu_flick_jump_idx;
				if ( app.menu_flick_jump_csr>=0 ) {
					app.itemIdx = app.menu_flick_jump_csr;
				}
				app.menu_flick_jump_idx = -1;
				app.menu_flick_jump_csr = -1;
			}
			else app.itemIdx += app.itemIdxSta - i;
			if ( app.itemIdx >= app.have_item_list_max ) app.itemIdx = app.have_item_list_max - 1;
		}
	}

	private void menu_soubi_sub_draw( GameLib app ) {
	int i,j,cnt= 0;
	int n;
	int disp_row;
	int[] window_para = new int[8];		// w_ofs,atr,wx,wy,moji,GR,r,g,b,alp

		// n is the character index whose parameters soubi_param_draw shows at the bottom.
		n = app.scr_hensu[ 1211+ tairetu_narabi_idx_tbl[ app.show_chr ] ]; 
		window_draw( app,  0x0010,      8, 928, 92,       0x0020,  0,100,100 );

		window_draw( app,  0x002c,  8+96, 868, 432-4,    0x0001,  0,100,100 );
		window_draw( app,  0x002c,   468, 868,   64, 0x0001,  0,100,100 );

		party_stat_draw( app, tairetu_narabi_idx_tbl[ app.show_chr ], tairetu_narabi_idx_tbl[ app.show_chr ], 0, 0, 0 ,1 ,1);		// エレメントレベルを表示したくないので、1(アイテム毎)


		drag_area_set( 0, -screen_ofx, -screen_ofy, screen_width, screen_height, 0,0,0,0,0,0,0,0 );

		disp_row = 6;
		// While a jump is pending, the page indicator already shows the target page with no slide
		// offset; otherwise it follows the current page and menu_pos_add_x.
		if ( app.menu_flick_jump_idx>=0 ) {
			page_window_draw( app, 480, 442, KEY_DIR_8, KEY_DIR_22, ((app.have_item_list_max+(disp_row-1))/disp_row),(app.menu_flick_jump_idx/disp_row), 0,  960 );
		}
		else {
			page_window_draw( app, 480, 442, KEY_DIR_8, KEY_DIR_22, ((app.have_item_list_max+(disp_row-1))/disp_row),(app.itemIdxSta/disp_row), app.menu_pos_add_x,  960 );
		}
		
		if (japan) {
			item_list_draw2( app, 60, 114, 408, 104, 432,112-2,
				app.have_item_list, item_nam_tbl, app.itemIdxSta,
				disp_row, app.have_item_list_max,
				2, app.itemIdx, 0, 5, 0, 14 );
		}
		else {
			item_list_draw2( app, 60, 114, 408, 104, 432,112-2,
				app.have_item_list, e_item_nam_tbl, app.itemIdxSta,
				disp_row, app.have_item_list_max,
				2, app.itemIdx, 0, 5, 0, 14 );
		}

		// The arrow is drawn only when the list needs more than one page.
		if ( app.have_item_list_max>disp_row ) {
		menu_allow_draw( app, KEY_DIR_2, 920, 256 );

		}


		// The description is hidden while menu_pos_spd_x is nonzero, that is, during a page slide.
		if ( app.have_item_list_max>0 && app.menu_pos_spd_x==0 ) {
			i = app.have_item_list[app.itemIdx];
			// Slot 0 maps to the description index through the same low byte plus 80 used when
			// equipping, without the high byte.
			if ( app.selEqu==0 && i!=9999 ) {
				i = (int)( ( ( app.scr_hensu[ 1860 + app.have_item_list[app.itemIdx] ] )&255 )+80 );
			}

			__setColor( app, 0xffffff );
			setShadowColor( app, 0 );
			if ( i!=9999 ) {
				// Only indices 0–308 have text, with two lines each at (i<<1)+j; for example,
				// index 10 uses entries 20 and 21.
				if ( i>=0 && i<309 ) {
					for( j=0;j<2;j++ ) {
						if (japan) drawString_sub( app, get_quest_setumei_chg( app, item_setumei_tbl[ (i<<1)+j ] ), 480, KEY_DIR_6+j*KEY_DIR_24, 1 );
						else drawString_sub( app, get_quest_setumei_chg( app, e_item_setumei_tbl[ (i<<1)+j ] ), 480, KEY_DIR_6+j*KEY_DIR_24, 1 );
					}
				}
			}
			else {
				if (japan) drawString_sub( app, "装備を外します", 480, KEY_DIR_6, 1 );
				else drawString_sub( app, "Removes current equipment.", 480, KEY_DIR_6, 1 );
			}
		}

		soubi_param_draw( app, 0x002c, 454, n );
		
	}
	
	private void menu_soubi_sub_ret( GameLib app ) {
		// Leaves the pick list without equipping anything; the cursor fields are left as they
		// were.
		app.show_equ_sel=0;
		kill_menu();
	}

	private void menu_memo_init( GameLib app ) {
		app.sftKeyChg = 3;

		app.selSys = 0;
		app.selOpt = 0;
		app.selOptSta = 1;
		app.selPos = 0;
		app.menu_memo_jump = false;
		// With an external button pad counted, focus starts on the tab row (selOptSta 0) instead
		// of the list.
		if ( icade_btn_on_cnt>0 ) app.selOptSta = 0;//ickade
		sel_ctrl_init( app,  1, app.selOpt, 2 );
		// selSys is 0 here, so the main-quest list is loaded first.
		menu_quest_init( app );
		//マズはここ
		app.sub_cock_draw_cancel_flg = 1;
		add_menu( menu_memo_ctrl, menu_memo_draw, menu_memo_ret );
	}

	private void menu_memo_ctrl( GameLib app ) {
	int i,j;
		// Key _KEY_DIR_4 or button 9 saves the cursor, tab and gen fields, opens rireki_init and
		// returns. The next frame without that input restores them once and clears bit 32 of
		// sys_window_flg.
		if ( ( app.joyOldOffTrg & _KEY_DIR_4 )!=0 || Input_GetButtonDown(9)) {
			app.itemIdxKeep3 = app.itemIdx;
			app.selOptKeep = app.selOpt;
			app.itemIdxStaKeep3 = app.itemIdxSta;
			app.genFlgKeep = app.genFlg;
			app.genCntKeep = app.genCnt;
			app.itemIdxKeepFlag = true;
			app.menu_memo_jump = true;
			rireki_init( app );
			app.not_flip_cnt = 2;
			return;
		}
		else {
			if ( app.itemIdxKeepFlag ) {
				app.itemIdx = app.itemIdxKeep3;
				app.selOpt = app.selOptKeep;
				app.itemIdxSta = app.itemIdxStaKeep3;
				app.genFlg = app.genFlgKeep ;
				app.genCnt = app.genCntKeep ;
				app.itemIdxKeepFlag = false;
				app.menu_memo_jump = false;
				app.not_key_zero_cnt_time = 0;
				shared_data.sys_window_flg &= (~(32));
			}
		}
		if ( app.menu_memo_jump ) return;

		i = 0;
		int k = app.selOpt;
		// A touched tab key becomes tab 0 or 1; on a change, i = 1 records that the change came
		// from touch, and focus moves into the list.
		if ( (app.joyCnt&(1+8+64+128+1024))==0 && (( app.joyTrg & (32768+65536+131072))!=0) ) {
			j = get_sc_key_idx( app.joyTrg & (32768+65536+131072) )-1;//ickade
			if ( j!=app.selOpt ) {
				snd_req_sub( app, KEY_DIR_10, 1 );
				app.selOpt = j;
				sel_ctrl_sub_init( app,  1, app.selOpt, 2 ,1 ,1);//ickade
				i = 1;//ickade
				//ここはタッチ
				app.selOptSta = 1;//ickade
			}
		}

		//ickade
		if ( app.selOptSta == 0 || i!=0) {
			// On the tab row, bit 1 or 8 moves focus into the list, with selPos 2 for bit 1 and 1
			// for bit 8; otherwise sel_ctrl moves between tabs unless touch already picked one.
			if (( app.joyCnt & (1+8) )!=0) {
				app.selOptSta = 1;
				app.selPos = 1;
				if ( ( app.joyCnt & 1 ) != 0 ) app.selPos = 2;
			}
			else {
				if (i==0) {
					app.selOpt = sel_ctrl( app );
				}
			}
			// A tab change copies selOpt to selSys and reloads the list; both delegate entries
			// call menu_quest_init, which reads selSys to choose main quests or subquests.
			if ( k!=app.selOpt ) {
				app.selSys = app.selOpt;
				gameSystem.Delegate[] dlg = new gameSystem.Delegate[] { menu_quest_init, menu_quest_init };
				//マズはここ
				app.sub_cock_draw_cancel_flg = 1;
				dlg[ app.selSys ]( app );
			}
			if ( app.selOptSta != 0) {
				// Focus cannot enter a main list of at most one entry or an empty subquest list,
				// so it falls back to the tab row; the sound plays only for key-driven entry.
				if ((app.have_item_list_max <= 1 && app.selOpt == 0)
					||(app.have_item_list_max < 1 && app.selOpt == 1)) {
					app.selOptSta = 0;
				}
				else {
				if ( i==0 ) {
					//ここはキーのみ
					snd_req_sub( app, KEY_DIR_9, 1 );
				}
				}
			}
		}
		else {
			menu_quest_ctrl( app );
		}
	}

	private void menu_memo_draw( GameLib app ) {
	int i,j,k,n,m;
	int y;
	int wy,atr;
	string[] item_msg1 = new string[]{ "メインストーリー", "クエスト" };
	string[] e_item_msg1 = new string[]{ "Main Quest", "Subquest" };
	
		n = app.itemIdx;
		k = app.genCnt ;
		m = app.itemIdxSta;
		
		// During a history jump the saved indices are drawn, and the live ones are put back at the
		// end of draw, so drawing leaves state unchanged.
		if (app.menu_memo_jump) {
			app.itemIdxSta = app.itemIdxStaKeep3;
			app.itemIdx = app.itemIdxKeep3;
			app.genCnt = app.genCntKeep;
		}

		setClipPush();
		setClip( 0, 0, 960, 640 );

		window_draw( app, 0, 0, 960, 532, 1, 2, 100, 100 );

		i =0;

		// The main-quest tab shifts the list windows down 75 pixels, and the subquest tab instead
		// draws two extra windows and a divider.
		if ( app.selOpt==0 ) {
			i = 75;
		}
		else {
			window_draw( app,  0x0060,   0x015c, 0x01e0, 0x008c,   1,2,100,100 );
			window_draw( app,  0x0024c,  0x015c, 0x0114, 0x008c,   1,2,100,100 );
			__setColor( app, 0xffffff );
			_fillRect( 0xa4, 0x01a0, 0x168, 4 );
		}
		
		window_draw( app,  0x0060,   36+i, 0x0300, 0x0034,   0x0020,2,100,100 );
		window_draw( app,  0x0060,         96+i, 0x0300,0x00f4,      1,2,100,100 );
		
		i = draw_win_cur_area( app,  8, 0x00000220, 80, 80, 4,100,100,KEY_DIR_4 );
		draw_ptn_sub2( app, 47+24, KEY_DIR_10, 0x0230, 100, 100,0, 100,100, 0,0,0, 0,0,0 );

		// Two tab buttons, at x 124 and 124+424 = 548, each registered as touch area 15+i.
		for( i=0;i<2;i++ ) {
			j = 124 + i * 424;	// window_draw X
			wy = 0x0210;	// window_draw Y
			y = 100;
			atr = 0x0040;
			__setColor( app, 0xffffff );
			setShadowColor( app, 0 );

			{
				// The selected tab pulses with icade_col_par_get and yellow text when sys_save[31]
				// is set and focus is on the tabs; otherwise attribute bit 25 marks it.
				if ( i == app.selOpt ) {
					if ( (app.sys_save [ 31 ] != 0) && ( app.selOptSta == 0 ) ) {
						y = icade_col_par_get();
						atr |= 0x4000 ;
						__setColor( app, 0xffff00 );
					}
					else {
						atr |= 1 << 25 ;
					}

				}
				window_draw( app, j, wy, 0x011c, 0x0034, atr, 2, y, 100 );
				if ( japan ) drawString_sub( app, item_msg1[ i ], j+142, wy+10, 1 );
				else drawString_sub( app, e_item_msg1[ i ], j+142, wy+10, 1 );


				sys_key_req( 15+i, j, wy, 0x011c, 0x0034, 1, 2 );
			}
			
			
		}		
		
		setClipPop();
			
		menu_quest_draw( app );
		
		
		if(app.menu_memo_jump)
		{
			app.itemIdx = n;
			app.genCnt = k;
			app.itemIdxSta = m;
		}
		
	}

	
	private void menu_memo_ret( GameLib app ) {
		// Cursor control on the main menu is re-initialised only when no world jump is pending;
		// the jump flag is cleared afterwards.
		if( app.world_jump_flg == 0 )	sel_ctrl_sub_init( app, 2, app.selMnu, 10, 5, 1 );
		app.sub_cock_draw_cancel_flg = 0;
		app.genCnt = 0;
		app.world_jump_flg = 0;
		app.not_flip_cnt = 2;
		kill_menu();
	}

	private void menu_quest_init( GameLib app ) {
		app.show_quest = (sbyte)app.selSys;
		app.sftKeyChg = 3;
		app.sftKeyChg2 = 0;
		app.selCurPos = -1;
		// One quest is shown at a time, so itemIdxSta is the entry on screen, not a page start.
		// The main list's count is zeroed before being rebuilt.
		if ( app.show_quest!=1 ) {
			app.itemIdx = 0;								// 選択は上から
			app.itemIdxSta = 0;
			app.have_item_list_max = 0;
			set_quest_list( app, app.selSys );
			// The initial cursor comes from get_top_quest_no, with negative results treated as 0.
			// With 5 entries and a result of 4 the top becomes 4, and a result of 2 gives a top of
			// 2.
			app.itemIdx = get_top_quest_no( app );
			if ( app.itemIdx<0 ) app.itemIdx = 0;
			else if ( app.have_item_list_max>1 && app.itemIdx>=(app.have_item_list_max-1) ) app.itemIdxSta = app.have_item_list_max-1;
			else if ( app.itemIdx>=1 ) app.itemIdxSta = app.itemIdx;
		}
		else {
			set_quest_list( app, app.selSys );
			app.itemIdxSta = 0;								// 選択は上から
			app.itemIdx = get_top_quest_no( app );
			if ( app.itemIdx<0 ) app.itemIdx = 0;
			else if ( app.have_item_list_max>1 && app.itemIdx>=(app.have_item_list_max-1) ) app.itemIdxSta = app.have_item_list_max-1;
			else if ( app.itemIdx>=1 ) app.itemIdxSta = app.itemIdx;
		}
		
		// quest_clear_num counts entries whose scr_flg[400+quest] is 2, and for subquests genCnt
		// counts those equal to 1; selPos 2 and confirm rules depend on genCnt.
		app.quest_clear_num = 0;
		for( int i=0;i<app.have_item_list_max;i++ ) {
			if ( app.scr_flg[ 400 + app.have_item_list[ i ] ]==2 ) app.quest_clear_num++;
		}

		app.genCnt = 0;
		if ( app.show_quest==1 ) {
			for( int i=0;i<app.have_item_list_max;i++ ) {
				if ( app.scr_flg[ 400 + app.have_item_list[ i ] ]==1 ) app.genCnt++;
			}
		}

		menu_flick_init( app );
		page_window_touch_init( app );
		app.sub_cock_draw_cancel_flg = 1;
	}

	private void menu_quest_ctrl( GameLib app ) {
	int i,j,cnt= 0;
	int show_quest = app.show_quest;
		
		// Flicks are bounded by the last entry because each quest is its own page.
		j = menu_flick_chk( app, app.itemIdxSta, app.have_item_list_max-1 );
		if ( j==0 ) {
			// The main-quest indicator groups entries by 10: 23 entries give (23+9)/10 = 3 pages,
			// and touching page 3 flicks to entry 20.
			if ( show_quest!=1 ) {
				j = page_window_touch_ctrl( app, 480, 496, KEY_DIR_8, KEY_DIR_22, (app.have_item_list_max+(10-1))/10,(app.itemIdxSta/10) );
			}
			else {
				j = page_window_touch_ctrl( app, 480, 496, KEY_DIR_8, KEY_DIR_22, app.have_item_list_max, app.itemIdxSta );
			}
			if ( j>0 ) {
				if ( show_quest!=1 ) {
					if ( (j-1)*10!=app.itemIdxSta ) {
						snd_req_sub( app, KEY_DIR_10, 1 );
						menu_flick_set( app, ((j-1)*10), app.itemIdxSta, 1, 0 );
					}
					else page_window_touch_init( app );
				}
				else {
					if ( (j-1)!=app.itemIdxSta ) {
						snd_req_sub( app, KEY_DIR_10, 1 );
						menu_flick_set( app, (j-1), app.itemIdxSta, 1, 0 );
					}
					else page_window_touch_init( app );
				}
			}
		}
		else if ( j==2 ) {
			menu_flick_set( app, 0, app.itemIdxSta, 1, 1 );
		}
		else if ( j==3 ) {
			menu_flick_set( app, app.have_item_list_max-1, app.itemIdxSta, 1, 1 );
		}
		
		if ( j==0 ) {
			i = 0;
			if (( app.joyCnt & (1+8+64+128+1024) )==0 ) {
				// Releasing touch key 16384 acts like confirm, and bit 67108864 opens the
				// subquest's item view (selSubQuest 3 or 4, from SubQuestGetItem(quest-100))
				// unless the subquest's flag is 3.
				if (( app.joyOldOffTrg & (16384) )!=0 ) {
					i=1;
				}//if挿入 191008 ムービーシーン記憶
				else if (( app.joyOldOffTrg & (67108864) )!=0 && show_quest==1 && app.scr_flg[ 400 + app.have_item_list[ app.itemIdx ] ]!=3 ) {
					snd_req_sub( app, KEY_DIR_10, 1 );
					app.selSubQuest = ((SubQuestGetItem( app, app.have_item_list[app.itemIdx]-100 )==true)?3:4);
				}
			}
			if (( app.joyTrg & _KEY_DIR_SELECT )!=0  || i!=0) {
				//クエストのサブイベント画像出しているところ
				//selSubQuest　では、サブクエスト消してる間は処理をスキップ
				if( (app.selSubQuest == 3)||(app.selSubQuest == 4)) {
					app.selSubQuest = 0;
				}
				//if挿入 191008 ムービーシーン記憶
				else if((show_quest==1)&&(app.selPos == 1)&&(app.scr_flg[ 400 + app.have_item_list[app.itemIdx]] != 3))
				{
					snd_req_sub( app, KEY_DIR_10, 1 );
					app.selSubQuest = ((SubQuestGetItem( app, app.have_item_list[app.itemIdx]-100 )==true)?3:4);
				}
				else if ( ( show_quest==0 && app.itemIdx!=app.have_item_list_max-1 ) ||
						( show_quest==1 && ( app.genCnt>=2 ||
						( app.genCnt==1 && app.scr_flg[ 400 + app.have_item_list[ app.itemIdx ] ]!=1 ) ) ) ) {
					// The next target comes from get_quest_no_end_num, and nothing happens if it
					// is negative. Its top is computed as in init and stored as
					// menu_flick_jump_idx, and the indices are restored, so the move happens later
					// in menu_flick_ctrl.
					j = get_quest_no_end_num( app, 0, app.itemIdx, 1 );
					if ( j>=0 ) {
						snd_req_sub( app, KEY_DIR_10, 1 );
						int itemIdxKeep3 = app.itemIdx;
						int itemIdxStaKeep3 = app.itemIdxSta;
						app.itemIdx = j;
						if ( app.have_item_list_max>1 ) {
							if ( app.itemIdx>app.itemIdxSta ) {
								app.itemIdxSta = app.itemIdx;
							}
							else if ( app.itemIdx<app.itemIdxSta ) {
								if ( app.itemIdx<1 ) app.itemIdxSta = 0;//これは使われる
								else app.itemIdxSta = app.itemIdx;
							}
						}
						app.menu_flick_jump_idx = app.itemIdxSta;
						app.menu_pos_add_x = 0;
						app.menu_pos_spd_x = -1;
						app.itemIdx = itemIdxKeep3;//これは使われる(キー操作の時、下ボタン)
						app.itemIdxSta = itemIdxStaKeep3;
					}
				}
			}
			else {
				if (( app.joyCnt & (1+8) )!=0) {
					// For subquests, bits 1 and 8 cycle selPos through 0, 1 and 2. Position 1 is
					// skipped if SubQuestClearCheck fails or the flag is 3, position 2 is skipped
					// under the genCnt rule, and reaching 0 hands focus back to the tab row.
					if ( show_quest==1 ) {
						if (( app.joyCnt & 1 )!=0) {
							snd_req_sub( app, KEY_DIR_9, 1 );
							app.selPos--;
							if ( app.selPos<0 ) app.selPos = 2;
							if ( app.selPos==2 && app.genCnt<2 &&
								(app.genCnt!=1 || app.scr_flg[ 400 + app.have_item_list[ app.itemIdx ] ]==1) ) app.selPos = 0;
							if ( app.selPos==1 ) {// 191008 ムービーシーン記憶
								if(SubQuestClearCheck( app, app.have_item_list[app.itemIdx]-100 )== false || (app.scr_flg[ 400 + app.have_item_list[ app.itemIdx ] ]==3) )
									app.selPos--;
							}
							if ( app.selPos==0 ) {
								app.selOptSta = 0;//ickade
								app.selOpt = app.selSys;
								sel_ctrl_sub_init( app,  1, app.selOpt, 2 ,1 ,1);//ickade
							}
						}
						else if (( app.joyCnt & 8 )!=0) {
							snd_req_sub( app, KEY_DIR_9, 1 );
							app.selPos++;
							if ( app.selPos>2 ) app.selPos = 0;
							if ( app.selPos==1 ) {// 191008 ムービーシーン記憶
								if(SubQuestClearCheck( app, app.have_item_list[app.itemIdx]-100 )== false || (app.scr_flg[ 400 + app.have_item_list[ app.itemIdx ] ]==3) )
									app.selPos++;
							}
							if ( app.selPos==2 && app.genCnt<2 &&
								(app.genCnt!=1 || app.scr_flg[ 400 + app.have_item_list[ app.itemIdx ] ]==1) ) app.selPos = 0;
							if ( app.selPos==0 ) {
								app.selOptSta = 0;//ickade
								app.selOpt = app.selSys;
								sel_ctrl_sub_init( app,  1, app.selOpt, 2 ,1, 1);//ickade
							}
						}
					}
					else {
						app.selOptSta = 0;//ickade
						app.selOpt = app.selSys;
						sel_ctrl_sub_init( app,  1, app.selOpt, 2 , 1, 1);//ickade
					}
				}
				else if ( app.have_item_list_max>1 ) {
					// Up or down starts a one-entry slide through the sign of menu_pos_spd_x; at
					// either end it flicks to the opposite end instead.
					if (( ( app.joyCnt & (128) )!=0)||( ( app.joyTrg & (_KEY_DIR_SC_UP) )!=0)) {//ickade
						snd_req_sub( app, KEY_DIR_9, 1 );
						if ( app.itemIdx>0 ) {
							app.menu_pos_add_x = 0;
							app.menu_pos_spd_x = 1;
						}
						else menu_flick_set( app, app.have_item_list_max-1, app.itemIdxSta, 1, 1 );
					}
					else if (( ( app.joyCnt & (64) )!=0)||( ( app.joyTrg & (_KEY_DIR_SC_DN) )!=0)) {//ickade
						snd_req_sub( app, KEY_DIR_9, 1 );
						if ( app.itemIdx<app.have_item_list_max-1 ) {
							app.menu_pos_add_x = 0;
							app.menu_pos_spd_x = -1;
						}
						else menu_flick_set( app, 0, app.itemIdxSta, 1, 1 );
					}
				}
			}
		}

		// Once a scroll finishes, the cursor equals the shown entry, because the quest log
		// displays one entry at a time.
		j = menu_flick_ctrl( app, ref app.itemIdxSta, 1 );
		if ( j!=0 ) {
			if ( app.menu_flick_jump_idx>=0 ) {
				app.itemIdx = app.itemIdxSta = app.menu_flick_jump_idx;
				app.menu_flick_jump_idx = -1;
			}
			else app.itemIdx = app.itemIdxSta;
		}
	}
}

/*
 * Manages three display slots (pos 0–2) kept in GameLib arrays. bup_set fills a slot from
 * bup_num_tbl, reloads or deletes its image and computes its screen position; bup_clr and bup_init
 * reset slots. The remaining helpers search or rebuild six-entry lists in scr_hensu and saved
 * data.
 */
using UnityEngine;

// ゲームシステムコントロールクラス
public partial class gameSystem
{
	/// <summary>
	/// Per-slot x coordinate that a slot's image is centred on.
	/// </summary>
	private int[] bup_pos_tbl;
	/// <summary>
	/// Rows are picked by num-1 (or KEY_DIR_SC_UP); column 0 is the image number, 2 the bupChr
	/// value, 3 and 4 the x and y offsets.
	/// </summary>
	private short[][] bup_num_tbl;

	// グラフィック関連開始停止
	private void ctl_img_free( GameLib app )
	{
		// Slots are reset first, then image slots 4–6 (one per slot) and 3 are deleted.
		bup_init( app );
		for( int i = 0; i < 3; i++ ) {
			image_delete( app, 4 + i );
		}
		image_delete( app, 3 );
	}

	// BUPKEY全表示中断
	private void bup_init( GameLib app )
	{
		for( int i = 0; i < 3; i++ ) {
			app.bupNum[i] = 0;
			app.bupOldNum[i] = app.bupImg[i] = 0;
			app.bupChr[i] = KEY_DIR_16;
			app.face_type[i] = 0;
			app.mouth_type[i] = 0;
			app.tere_type[i] = 0;
			app.face_sub_type[i] = 0;
			app.mouth_sub_type[i] = 0;
		}
		app.bup_active_num = 99;
		app.bup_active_pos = -1;
	}

	// BUPKEY設定
	private void bup_set( GameLib app, int num, int pos )
	{
		int j, i = 0xff;
		int drx, dry;
		int px, py, old;

		drx = 0;
		dry = 0;

		app.map_rewrite_flg = 1;
		// num 0 clears slot pos; pos 3 clears all three slots.
		if( num != 0 ) {
			j = num - 1;
			old = app.bupNum[pos];
			if( num < KEY_DIR_SC_DN ) {
				app.bupNum[pos] = bup_num_tbl[j][0];
				app.bupChr[pos] = bup_num_tbl[j][2];
				drx = bup_num_tbl[j][3];
				dry = bup_num_tbl[j][4];
				app.bup_active_pos = (short)pos;
			} else {
				app.bupNum[pos] = bup_num_tbl[KEY_DIR_SC_UP][0];
				app.bupChr[pos] = bup_num_tbl[KEY_DIR_SC_UP][2];
				drx = bup_num_tbl[KEY_DIR_SC_UP][3];
				dry = bup_num_tbl[KEY_DIR_SC_UP][4];
				app.bup_active_pos = -1;
			}
			// bupImg holds the last num, so image work and the bupCnt reset happen only when num
			// changes.
			if( app.bupImg[pos] != (sbyte)num ) {
				if( num <= KEY_DIR_SC_UP ) {
					if( old != app.bupNum[pos] ) {
						image_delete( app, 4 + pos );
					}
				} else if( num >= KEY_DIR_SC_DN ) {
					image_ptn_set_name_png(app, "set1", 4, null, -1,
						KEY_DIR_14 + (num - KEY_DIR_SC_DN), KEY_ALL_WORK_IDX);
				}
				app.bupImg[pos] = (sbyte)num;
				app.bupCnt[pos] = 0;
			}
			app.bupOldNum[pos] = (sbyte)num;
			if( num < KEY_DIR_SC_DN ) {
				if( num <= KEY_DIR_SC_UP ) {
					// all_ptn stores four values per image, index 2 width and 3 height, so the
					// image is centred on bup_pos_tbl and bottom-aligned to 640+screen_ofy; e.g.
					// centre 480, width 200, drx 0 gives px 380.
					px = bup_pos_tbl[pos] - (app.all_ptn[app.bupNum[pos] * 4 + 2] / 2 & 0xffff) + drx;
					py = (640 + screen_ofy) - (app.all_ptn[app.bupNum[pos] * 4 + 3] & 0xffff) + dry;
					app.bupPosX[pos] = (short)px;
					app.bupPosY[pos] = (short)py;
				} else {
					app.bupPosY[pos] = USER_KEY_BUTTON_MAX;
				}
			} else {
				px = 480 - (Iget_image_width( 4 ) / 2);
				app.bupPosX[pos] = (short)px;
				app.bupPosY[pos] = 0;
			}
			// bup_clr removes this flag again only once all three slots are empty.
			app.cptDrw = app.cptDrw | SYS_KEY_BUTTON_OFF;
		} else {
			if( pos == 3 ) {
				for( i = 0; i < 3; i++ ) {
					bup_clr(app, i);
				}
			} else {
				bup_clr(app, pos);
			}
		}
	}

	// BUPコントロールクリア
	private void bup_clr( GameLib app, int pos )
	{
		int i;
		app.bupNum[pos] = 0;
		app.bupChr[pos] = KEY_DIR_16;
		app.bupOldNum[pos] = 0;
		app.bupImg[pos] = 0;
		if( app.bup_active_pos == pos ) {
			app.bup_active_pos = -1;
		}
		for( i = 0; i < 3; i++ ) {
			if( app.bupNum[i] != 0 ) {
				return;
			}
		}
		app.cptDrw = app.cptDrw & ~SYS_KEY_BUTTON_OFF;
	}

	private int bup_disp_chk( GameLib app )
	{
		int i;
		int a = 0;

		// Returns 1 only while the script is locked or waiting on a message and some slot is
		// shown.
		if( Scr_lock_chk(app) || app.scr_msg_wait != 0 ) {
			for( i = 0; i < 3; i++ ) {
				if( app.bupNum[i] != 0 ) {
					a = 1;
					break;
				}
			}
		}
		return a;
	}

	private int tairetu_idx_get(GameLib app, int chr)
	{
		int ret, i;
		ret = -1;
		for( i = 0; i < 6; i++ ) {
			// Returns the index within the six entries from 0x4BB, or -1 if chr is absent.
			if( app.scr_hensu[0x4BB + i] == chr ) {
				ret = i;
				break;
			}
		}
		return ret;
	}

	private void hen_player_reset( GameLib app )
	{
		int i, cnt;
		int hnd;
		i = 0;
		// Rebuilds 0x1AE–0x1B3 as a packed copy of the 0x4BB entries that are not -1 and below 5;
		// if 0x4C3 is not in it, it becomes the first entry. With fewer than six copied, a -1 in
		// 0x4C3 matches the trailing fill.
		while( i < 6 ) {
			app.scr_hensu[0x1AE + i] = -1;
			i++;
		}
		i = 0;
		cnt = 0;
		while( i < 6 ) {
			hnd = app.scr_hensu[0x4BB + i];
			if( hnd != -1 && hnd < 5 ) {
				app.scr_hensu[0x1AE + cnt] = (short)(hnd);
				cnt++;
			}
			++i;
		}
		i = 0;
		while( i < 6 ) {
			if( app.scr_hensu[0x1AE + i] == app.scr_hensu[0x4C3] ) {
				break;
			}
			i++;
		}
		if( i == 6 ) {
			app.scr_hensu[0x4C3] = app.scr_hensu[0x1AE];
			fairy_narabi_reset(app);
		}
	}

	private int sav_tairetu_idx_get(GameLib app, int chr, int idx)
	{
		int ret, i;
		ret = -1;
		for( i = 0; i < 6; i++ ) {
			// Same search as tairetu_idx_get, on saved row idx from offset 0x71.
			if( app.sav_tmp_dat[idx][0x71 + i] == chr ) {
				ret = i;
				break;
			}
		}
		return ret;
	}
}

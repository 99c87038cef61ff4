/*
 * Handles several parts of the in-game interface and its support routines. A shop check scans the
 * weapon list for an eligible entry. The save/load list input handler moves the cursor, switches
 * between the two lists and confirms a row. An allocator sets up the inner arrays of the app's
 * jagged work tables. Sound volume setters turn stored percentages into 0 to 1 floats. Pattern
 * drawing helpers clear the draw_cut_bai_flg and draw_pos_bai_flg scaling flags for one call and
 * then restore them. cock_waku_draw renders the on-screen control overlay and return buttons,
 * using the fading cock_draw_alpha shared with get_top_field_menu_icon_alpha. Number formatters
 * build strings from per-digit string tables.
 */
using STD = System.Text.UTF8Encoding;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Xml.Serialization;
using UnityEngine.SceneManagement;

public partial class gameSystem
{
////////////////////////////////////////////////////////////////////
// 全武器売却チェック
////////////////////////////////////////////////////////////////////

		private int all_wep_sell_chk(gameSystem.GameLib app)		// 0: 該当する武器あり / 1: なし
		{
			// buy_f, kind and flg are working values that each loop pass reads and overwrites.
			int i, f_zero;
			int buy_f, kind, flg;

			// f_zero starts at 1 and only drops to 0 at the first eligible entry with a zero buy
			// count. So an empty list (mnuMax 0) also returns 1.
			f_zero = 1;
			for(i=0; i<app.mnuMax; i++){
				// Entries with a negative price are left out of the check entirely.
				if( app.shop_price_list[i] < 0 ) continue;

				// 装備条件確認
				if( app.have_item_list[i] >= 180 ){	// 180以降は別の領域から読み出し
					// Ids from 180 up read the flag straight from scr_hensu starting at 1855, e.g.
					// id 182 reads scr_hensu[1857].
					flg = app.scr_hensu[1855+(app.have_item_list[i]-180)];
				}else{
					// Ids below 180 read a packed value at 1860+id, and the flag is its upper
					// byte, e.g. 0x1234 gives 0x12.
					kind = app.scr_hensu[1860 + app.have_item_list[i]];
					flg = (short)((kind>>8) & 0x00ff);
				}

				// Any weapon whose get_wep_param field 14 is nonzero is skipped, so it can never
				// clear f_zero.
				if( get_wep_param(app, flg, 14) != 0 ){
					continue;
				}

				buy_f = app.shop_buy_num_list[i];
				// The break stops the scan at the first match, so later entries are never read.
				if( buy_f == 0 ){
					f_zero = 0;
					break;
				}
			}

			return f_zero;
		}
		/// <summary>
		/// Draws the optional background, then reads input only when no dialog is open, max is
		/// positive and no horizontal slide is running (menu_pos_spd_x 0). It returns menu_csr on a
		/// confirm and -1 otherwise. Moves and list switches only change app state for later
		/// frames.
		/// </summary>
		private int menu_proc(gameSystem.GameLib app, string[] tbl, int dsp_max, int max, int x, int y, int sizex, int sizey, int bcol, int scol, int ncol, int height, int flg)
		{
			int i, fret;
			int tuch_f = 0;


			// -1 tells the caller that no row was confirmed this frame.
			fret = -1;

			// 背景描画
			if( bcol != -1 ){
				__setColor(app, bcol);
				 _fillRect(x,y,sizex,sizey);
			}


			if(app.dialogFlg == 0 && max > 0 && app.menu_pos_spd_x == 0 ){
				// The touch and switch handling below runs only when none of the joyCnt bits in
				// this mask are held. Otherwise the slide-switch branch runs.
				if((app.joyCnt&(1225)) == 0)
				{
					// A released slot from joyOldOffTrg is mapped by get_sc_key_idx, moved down by
					// 4 and offset by menu_idx_start to get a row. A first tap moves the cursor,
					// and a tap on the current row sets tuch_f, which confirms below.
					if( (app.joyOldOffTrg & (3932160)) != 0){

						i = app.menu_idx_start + get_sc_key_idx(app.joyOldOffTrg & (3932160) ) - 4;
						if( app.menu_csr != i ){
							app.menu_csr = i;
							snd_req_sub(app, KEY_DIR_9, 1);
						}else{
							tuch_f = 1;
						}

					}else
					if(
						((app.gamPha == KEY_DIR_7 || app.gamPha == KEY_DIR_SC_DN || app.gamPha == KEY_DIR_20) &&  app.sys_menu_pha == KEY_DIR_7)||
						((app.gamPha == KEY_DIR_11 || app.gamPha == KEY_DIR_SC_DN) &&  app.sys_menu_pha == KEY_DIR_11)||
						app.gamPha == KEY_DIR_2
					){
						// List switching needs genCnt 0 and a non-kakin shop. In every switch, the
						// ret routine of the list being left runs before the init of the list
						// being entered.
						if( app.genCnt == 0 ){		// 画面遷移中でない
							if( isKakinShop(app) == false ) {
								if( (app.joyTrg & (16777216)) != 0) {
									snd_req_sub(app, KEY_DIR_10, 1);
									if( app.sys_menu_pha == KEY_DIR_7 ){			// セーブ
										menu_load_ret( app);
										menu_save_init( app);
									}else{		// ロード
										menu_save_ret( app);
										menu_load_init( app);
									}
								}
							}
						}
					}
				}else{
					if(
						((app.gamPha == KEY_DIR_7 || app.gamPha == KEY_DIR_SC_DN || app.gamPha == KEY_DIR_20) &&  app.sys_menu_pha == KEY_DIR_7)||
						((app.gamPha == KEY_DIR_11 || app.gamPha == KEY_DIR_SC_DN) &&  app.sys_menu_pha == KEY_DIR_11)||
						app.gamPha == KEY_DIR_2
					){
						// This path also requires genCnt2 nonzero, which the toggle at the end of
						// the method sets.
						if( app.genCnt == 0 && isKakinShop(app) == false && app.genCnt2 != 0 ){		// 画面遷移中でない
							if( (app.joyTrg & (64|128)) != 0) {	// スライド乗り換え
								snd_req_sub(app, KEY_DIR_9, 1);
								// The cursor is saved before the ret/init pair and written back
								// afterwards. menu_idx_start is set to it, so the new list opens
								// scrolled to the same row.
								i = app.menu_csr;
								if( app.sys_menu_pha == KEY_DIR_7 ){
									menu_load_ret( app);
									menu_save_init( app);
								}else{		// ロード
									menu_save_ret( app );
									menu_load_init( app);
								}
								// genCnt2 is forced to 1 so the confirm and hold-scroll checks
								// below stay disabled after the switch.
								app.genCnt2 = 1;
								app.menu_csr = i;
								app.menu_idx_start = app.menu_csr;
								app.not_flip_cnt = 1;
							}
						}
					}
				}

				// && binds tighter than ||. A confirm is either the select key while genCnt2 is 0,
				// or a repeated tap (tuch_f), which works regardless of genCnt2.
				if( (app.joyTrg & (_KEY_DIR_SELECT) ) != 0 && app.genCnt2 == 0 || tuch_f != 0){
					snd_req_sub(app, KEY_DIR_10, 1);
					return app.menu_csr;
				}

				// On row 0, moving up goes through menu_flick_set with 4. Any other row starts a
				// slide with speed 1. The down branch mirrors this, going from row 4 to 0 with
				// speed -1.
				if((app.genCnt2==0 && (app.joyCnt & 128) !=0) || (app.joyTrg&_KEY_DIR_SC_UP) != 0 ){
					snd_req_sub(app, KEY_DIR_9, 1);
					if( app.menu_csr == 0 ){
						menu_flick_set(app, 4, app.menu_csr, 1, 1);
					}else{						// 一項目でず
						app.menu_pos_add_x = 0;
						app.menu_pos_spd_x = 1;
					}
				}else if((app.genCnt2==0 && (app.joyCnt & 64) !=0) || (app.joyTrg&_KEY_DIR_SC_DN) != 0 ){
					snd_req_sub(app, KEY_DIR_9, 1);
					if( app.menu_csr == 4 ){
						menu_flick_set(app, 0, app.menu_csr, 1, 1);
					}else{						// 一項目でず
						app.menu_pos_add_x = 0;
						app.menu_pos_spd_x = -1;
					}

				}else if(app.title_jump == 0 && isKakinShop(app) == false ) {
					if(app.clr_save_flg == 0) {
						if( (app.joyTrg & (1|8) ) != 0){
							snd_req_sub(app, KEY_DIR_9, 1);
							// genCnt2 toggles between 0 and 1: (0+1)&1 is 1 and (1+1)&1 is 0.
							app.genCnt2 = (app.genCnt2 + 1) & 1;
						}
					}
				}
			}

			return fret;
		}
		/// <summary>
		/// Only fills the slots of outer arrays that must already exist with at least these
		/// lengths. It has to run before any code indexes these tables, or they throw on the null
		/// inner arrays.
		/// </summary>
		private void app_mem_init(gameSystem.GameLib app)
		{
			int i, j;


			// 配列の初期化
			for(i=0; i<SYS_KEY_BUTTON_ON; i++){
				// Each of the four map layers gets a square grid of SYS_KEY_BUTTON_ON by
				// SYS_KEY_BUTTON_ON.
				app.map_emy_data[i]=new sbyte[SYS_KEY_BUTTON_ON];
				app.map_ex_data[i]=new short[SYS_KEY_BUTTON_ON];
				app.map_ex2_data[i]=new short[SYS_KEY_BUTTON_ON];
				app.map_ex_data_hit[i]=new short[SYS_KEY_BUTTON_ON];
			}

			for(i=0; i<KEY_DIR_ANA_ALL; i++){
				app.scr_stop[i] = new short[4];
			}

			for(i=0; i<102; i++)
			{
				app.map_worp[i] = new sbyte[11];
			}
			for(i=0; i<5; i++)
			{
				// Five save preview slots, each with 136 shorts and 8 strings.
				app.sav_tmp_dat[i] = new short[136];
				app.sav_tmp_dat_name[i]  = new String[8];
			}


			int zero_tmp;

			// 魔法ＨＰアイテム最大数連絡テーブル
			for(i=0; i < 4; i++){
				app.map_item_max_keep_tbl[i] = new sbyte[2];
				app.lvup_cnt[i] = new sbyte[6];
				app.lvup_ani[i] = new sbyte[6];
				app.nakama_lvup_cnt[i] = new sbyte[3];
				app.nakama_lvup_ani[i] = new sbyte[3];
			}

			for(i=0; i < 4; i++){
				app.monster_dat_tbl[i] = new int[22];	// 0..5 from monster_dat_tbl2, 6..21 from set1_023
				app.btl_mon_ev_cnt[i]=new sbyte[KEY_DIR_6];
				app.steal_end_chk[i] = new bool[7];
				app.btl_mon_ev_chk[i]=new bool[KEY_DIR_6];
				app.btl_emy_skill[i] = new short[5];
			}

			{
				int pl_num;
				pl_num = 300;
				// 300 slots, each holding a two-element size pair.
				for(i=0; i<pl_num; i++){
					app._tex_size[i]=new short[2];
				}
			}

			{
				for(i=0; i< 6; i++){
					app.btl_get_skill[i] = new short[KEY_DIR_16];
					app.btl_get_skill_idx[i] = new short[16];
				}
			}

			for(i=0; i<100; i++){
				app.draw_2d_req_efe_tbl[i] = new int[5];
			}
			// Each of the 3000 damage slots gets 9 shorts, plus 9 three-byte arrays, so
			// btl_dam_moji is 3000 by 9 by 3.
			for(i = 0; i < 3000; i++){
				app.req_dam_tbl[i] = new short[9];
				app.btl_dam_moji[i] = new sbyte[9][];
					for(j = 0; j < 9; j++){
						app.btl_dam_moji[i][j] = new sbyte[3];
					}
			}
			for(i = 0; i < KEY_DIR_SC_UP; i++){
				app.btl_chr_stat_counter[i] = new sbyte[KEY_DIR_25];
				app.btl_stat_chk_start_cnt[i] = new sbyte[KEY_DIR_25];
				app.btl_stat_chk_max_cnt[i] = new sbyte[KEY_DIR_25];
			}
			// Every movement table gets 6 entries per slot, for KEY_DIR_2 slots in total.
			for(i=0; i < KEY_DIR_2; i++){
				app.move_pos_x[i] = new short[6];
				app.move_pos_y[i] = new short[6];
				app.move_spd[i] = new short[6];
				app.move_wait[i] = new short[6];
				app.move_muki[i] = new sbyte[6];
				app.move_jmp[i] = new sbyte[6];
				app.move_pyon_cnt[i] = new sbyte[6];
				app.move_flg_set[i] = new int[6];
				app.move_flg_clr[i] = new int[6];
				app.move_pyon_rot[i] = new sbyte[6];
				app.move_pru_cnt[i] = new sbyte[6];
				app.move_ptn_num[i] = new short[6];
				app.move_ang[i] = new sbyte[6];
				app.move_ang_cnt[i] = new sbyte[6];
				app.move_alpha[i] = new sbyte[6];
				app.move_alpha_time[i] = new sbyte[6];

				app.move_kubifuri_cnt[i] = new short[6];
				app.move_kubifuri_wait[i] = new short[6];
				app.move_kubifuri_img[i] = new short[6];

				app.move_efe_para[i] = new sbyte[6][];
				app.move_snd_para[i] = new sbyte[6][];
				for(j = 0; j < 6; j++){
					app.move_efe_para[i][j] = new sbyte[7];
					app.move_snd_para[i][j] = new sbyte[2];
				}
				// The three-level parameter tables hold one two-element short array per entry.
				// zero_tmp only ever takes the value 0.
				app.move_fset_para[i] = new short[6][][];
				app.move_hset_para[i] = new short[6][][];
				app.move_cmd_para[i] = new short[6][][];
				for(j = 0; j < 6; j++){
					app.move_fset_para[i][j] = new short[1][];
					app.move_hset_para[i][j] = new short[1][];
					app.move_cmd_para[i][j] = new short[1][];
					for (zero_tmp = 0; zero_tmp < 1; zero_tmp++ )
					{
						app.move_fset_para[i][j][zero_tmp] = new short[2];
						app.move_hset_para[i][j][zero_tmp] = new short[2];
						app.move_cmd_para[i][j][zero_tmp] = new short[2];
					}
				}
				app.move_pyon_rot_frame[i] = new sbyte[6];
				app.move_draw_ofx[i] = new sbyte[6];
				app.move_draw_ofy[i] = new sbyte[6];
				app.move_blend_add[i] = new sbyte[6];
				app.move_blend_add_cnt[i] = new sbyte[6];
				app.move_blend_add_time[i] = new sbyte[6];
				app.move_pos_z[i] = new int[6];
				app.move_zspd[i] = new int[6];
			}
			// The wk_ tables repeat the layout of one movement slot: 6 entries, with 7 and 2 bytes
			// and one two-element short array each.
			for(i=0; i< 6; i++)
			{
				app.wk_move_efe_para[i] = new sbyte[7];
				app.wk_move_snd_para[i] = new sbyte[2];
				app.wk_move_fset_para[i] = new short[1][];
				app.wk_move_hset_para[i] = new short[1][];
				app.wk_move_cmd_para[i] = new short[1][];
				for (zero_tmp = 0; zero_tmp < 1; zero_tmp++ )
				{
					app.wk_move_fset_para[i][zero_tmp] = new short[2];
					app.wk_move_hset_para[i][zero_tmp] = new short[2];
					app.wk_move_cmd_para[i][zero_tmp] = new short[2];
				}
			}
			for(i=0; i < KEY_ALL_WORK_IDX; i++){
				app.worp_para[i] = new int[4];
			}
			for(i=0; i < 4; i++){
				app.uin_posi[i] = new short[4];
			}
			{
				for(i=0; i < KEY_DIR_16; i++){
					app.top_msg_tbl[i] = new short[9];
				}
			}
			// key_disp_ofs is filled with 11 fresh KeyOfs objects, and the keyboard draw reads
			// their offsets from index 0.
			for(i=0;i<11;i++) shared_data.key_disp_ofs[i] = new KeyOfs();

			// エフェクトワーク
			effect_work_init();
		}
		private void snd_vol_chg(gameSystem.GameLib app)
		{
			// sys_save[2] is stored as a percentage, e.g. 80 becomes 0.8. The main value is also
			// kept in shared_data.
			shared_data.sound_main_vol = app.sys_save[2]/100f;

			// The two other channels come from sys_save[KEY_DIR_12] and sys_save[KEY_DIR_13],
			// converted the same way.
			Slb.SndDrv.vol_set( shared_data.sound_main_vol, app.sys_save[KEY_DIR_12]/100f, app.sys_save[KEY_DIR_13]/100f );
		}
		private void snd_vol_chg_idx(int idx, float vol)
		{

			// Only the channel picked by idx gets a real value; the other two are passed as -1.
			// idx must be 0 to 2, or indexing v throws IndexOutOfRangeException.
			float[] v = {-1, -1, -1};
			v[idx] = vol/100f;
			Slb.SndDrv.vol_set( v[0], v[1], v[2] );

			// Setting channel 0 to exactly zero also calls se_stop(0).
			if(vol == 0f && idx == 0)Slb.SndDrv.se_stop(0);
		}
		private void draw_ptn2(gameSystem.GameLib app, int ptn, int x, int y)
		{
			int temp_cut_bai, temp_pos_bai;

			// Both flags are saved and cleared around the call and then restored, so the caller's
			// scaling settings survive the draw.
			temp_cut_bai = draw_cut_bai_flg;
			temp_pos_bai = draw_pos_bai_flg;
			draw_cut_bai_flg = 0;
			draw_pos_bai_flg = 0;

			draw_ptn( app, ptn, x, y);

			draw_cut_bai_flg = temp_cut_bai;
			draw_pos_bai_flg = temp_pos_bai;
		}
		private void draw_ptn_center2(gameSystem.GameLib app, int ptn, int x, int y)
		{
			int tmp;

			// all_ptn holds four ints per pattern, and the low 16 bits at offset 2 are used as the
			// width. For width 64 and x 100, the draw starts at 68.
			tmp = ptn * 4;
			x -= (app.all_ptn[tmp+2] & 0xffff) /2;

			draw_ptn2( app, ptn, x, y);
		}
		private void draw_ptn_center3(gameSystem.GameLib app, int ptn, int x, int y, int col)
		{
			int tmp;
			int temp_cut_bai, temp_pos_bai;

			temp_cut_bai = draw_cut_bai_flg;
			temp_pos_bai = draw_pos_bai_flg;

			tmp = ptn * 4;
			// Centres on both axes: the low 16 bits at offset 3 are halved and taken from y the
			// same way the width is taken from x.
			x -= (app.all_ptn[tmp+2] & 0xffff) /2;
			y -= (app.all_ptn[tmp+3] & 0xffff) /2;

			draw_cut_bai_flg = 0;
			draw_pos_bai_flg = 0;

			// col is passed through as the colour value, and every other draw_ptn_sub2 argument is
			// fixed.
			draw_ptn_sub2(app, ptn, x,y,	100, 100, 0, 100, col,	0,0,0, 0, 0,0);

			draw_cut_bai_flg = temp_cut_bai;
			draw_pos_bai_flg = temp_pos_bai;
		}
		private void window_draw3(gameSystem.GameLib app, int x, int y, int wh, int ht, int mode)
		{
			// Forwards to window_draw with the fixed values 2, 100 and 100.
			window_draw(app, x, y, wh, ht, mode, 2, 100, 100);
		}
		/// <summary>
		/// Only type KEY_DIR_27 can be hidden, and only when scr_hensu[254] equals one of the six
		/// listed values. Every other type returns true.
		/// </summary>
		private bool isDrawMenuIcon(int type)
		{
			var app = gameLibWork;

			bool ret = true;
			if (type == KEY_DIR_27)
			{
				if (app.scr_hensu[254] == KEY_DIR_12 || app.scr_hensu[254] == KEY_DIR_13 ||
					app.scr_hensu[254] == KEY_DIR_14 || app.scr_hensu[254] == KEY_DIR_15 ||
					app.scr_hensu[254] == KEY_DIR_25 || app.scr_hensu[254] == KEY_DIR_26)
				{
					ret = false;
				}
			}
			return ret;
		}
		/// <summary>
		/// Draws the virtual pad, the keyboard image, the item box or the open menu buttons, and
		/// registers their touch areas through sys_key_req. It then draws the return button picked
		/// by c_menu_return. draw_f gates the item and return parts. h records whether the closed
		/// item box section was reached, which decides whether c_menu_return can veto the return
		/// buttons.
		/// </summary>
		private void cock_waku_draw(gameSystem.GameLib app, int mode)
		{
				int x, y,  col, draw_mae_flg;
				int	all_key_put_ok;
				int alpha_bai;
				int key_alpha;
				int h;
				int draw_f;
				int wari, i;

				draw_mae_flg = 1;
				all_key_put_ok = 1;
				h = 0;
				draw_f = 1;
				alpha_bai = 100;
				key_alpha = 100;

				x = 0;
				y = 0;

				// The masked check takes the low 7 bits of efe_draw_flg. Values 11 or
				// KEY_DIR_SC_UP, or an active effect wait, hide the item and return parts.
				if(app.efe_wait_pha != 0 || ((app.efe_draw_flg != 0 && (app.efe_draw_flg & 0x7f) == 11) || (app.efe_draw_flg & 0x7f) == KEY_DIR_SC_UP)) {
					draw_f = 0;
				}else if(app.gamPha == KEY_DIR_SC_DN && (app.gchr_flg[app.plyIdx] & SYS_KEY_BUTTON_MOVE_END) != 0){
					draw_f = 0;
					all_key_put_ok = 0;
				}

				// The overlay runs outside phase KEY_DIR_SC_DN. Inside that phase it runs when
				// nothing locks the script and there is no airship offset, or when scr_hensu[254]
				// is 14 or 1, or while an effect wait is active.
				if(app.gamPha != KEY_DIR_SC_DN || (Scr_lock_chk(app) == false && app.scr_msg_wait == 0 && app.air_ship_addy == 0 && app.air_ship_obj_x == 0 && app.air_ship_obj_y == 0)||
						(app.scr_hensu[254] == 14 || app.scr_hensu[254] == 1 || app.efe_wait_pha != 0)){

					// ビジュアルパッド(バトルもしくはスプライト上下左右非表示中には
					if(shared_data.key_spr_not_draw == 0 && (all_key_put_ok != 0) &&
						app.heal_auto_pha == 0 && app.riremito_pha == 0 && app.map_portal_pha == 0 ){

						// システムウィンドウの状態確認
						if( shared_data.syswindow_key_on_wait > 0 ||
							((shared_data.sys_window_flg & ((1<<8)|(1<<0))) == 0 &&
							(((shared_data.sys_window_flg & KEY_DIR_18) == 0 && (shared_data.sys_window_flg & KEY_DIR_2) != 0) ||
							(shared_data.sys_window_flg & KEY_DIR_ASTER) == 0))){

							// While cock_half_wait is below 26, the alpha drops by 10 per call
							// down to 26, e.g. 100, 90 and so on to 30 and then 26. Otherwise it
							// climbs in steps of 10 and is set to 100 once it is no longer below
							// 100.
							if(app.menu_open_flg == 0){
								if(app.cock_half_wait < 26){
									if(app.cock_draw_alpha - 10 > 26){
										app.cock_draw_alpha -= 10;
									}else{
										app.cock_draw_alpha = 26;
									}
									key_alpha = app.cock_draw_alpha;
								}else if(app.cock_draw_alpha != 100){
									if(app.cock_draw_alpha < 100){
										app.cock_draw_alpha += 10;
									}else{
										app.cock_draw_alpha = 100;
									}
									key_alpha = app.cock_draw_alpha;
								}
							}
							// システム設定 透過タブレット表示サイズ
							key_alpha = key_alpha * app.sys_save[30] / 100;

							int typeKeySet = select_btn_typ_get(app);
							if (typeKeySet != 0)
							{
								x = 746 + disp_size_ofs;
								y = 468 + screen_ofy;
								select_btn_draw(app, typeKeySet, x, y, key_alpha);
							}

							// キーボードの表示
							if(app.sys_save[KEY_DIR_14] > 1 && app.sys_save[KEY_DIR_17] == 0){
								x = 30+shared_data.key_disp_ofs[0].ofsX - disp_size_ofs;	// 表示幅変更対応
								y = 340+shared_data.key_disp_ofs[0].ofsY + screen_ofy;
								wari = 100;
								if(app.sys_save[KEY_DIR_14] == 3){
									wari = wari * KEY_ALL_WORK_IDX / 100;
								}
								int imageIdx = 0;

								imageIdx = 2;
								// The two lists are parallel. When analog_key_dir_flg equals one
								// of the eight values, the paired image (3 to 6, each shared by
								// two values) is drawn. imageIdx becomes -1 so the default image 2
								// is skipped.
								if(shared_data.key_deg != -1){
									long[] imgIdList0 = {
										64L
										,65L
										,1L
										,129L
										,128L
										,136L
										,8L
										,72L
									};
									int[] imgIdList = {
										3
										,3
										,4
										,4
										,5
										,5
										,6
										,6
									};
									for(i=0; i<8; i++){
										if(shared_data.analog_key_dir_flg == imgIdList0[i]){
											imageIdx = imgIdList[i];
											SprReqSub(shared_data.sys_tex_font[imageIdx],x,y,-1,-1,-1,-1,0,0,wari,wari, 0,-1, 0, key_alpha, 100);
											imageIdx = -1;
											break;
										}
									}
								}
								if(imageIdx != -1){
									SprReqSub(shared_data.sys_tex_font[2],x,y,-1,-1,-1,-1,0,0,wari,wari, 0,-1, 0, key_alpha, 100);
								}
							}

							// gchr_rinsetu_idx other than -1 forces select button type 1. Touch
							// area 10 is enlarged by KEY_DIR_26 in each dimension.
							if(gchr_rinsetu_idx != -1){
								x = 746 + disp_size_ofs;
								y = 468 + screen_ofy;

								select_btn_draw(app, 1, x, y, key_alpha);

								wari = 100;
								x = 726 + disp_size_ofs;
								y = 448 + screen_ofy;
								sys_key_req(10,x,y,(get_sys_image_size(0,0)+KEY_DIR_26) * wari /100, (get_sys_image_size(0,1)+KEY_DIR_26) * wari/100, 1, 2);
							}
							// The menu icons take their own alpha, scaled by sys_save[141] rather
							// than sys_save[30].
							alpha_bai = get_top_field_menu_icon_alpha(app);

							//アイテム
							if(draw_f != 0){
								// Held movement, or in modes up to 1 an active touch or move
								// target, hides the closed item box (draw_mae_flg 0). This only
								// applies while the menu is closed and none of the listed keys is
								// held or triggered.
								if((app.joy & DEF_KEY_MOVE) != 0 || ( app.sys_save[KEY_DIR_14] <= 1 && (touch_pos_x[0] != -1 || app.ply_next_pos_x != -1 || app.ply_next_pos_y != -1)) ){
									if(app.menu_open_flg == 0 &&
										(app.joy & _KEY_DIR_SOFT1) == 0 && (app.joyTrg & _KEY_DIR_SOFT1) == 0 &&
										(app.joy & 512) == 0 && (app.joyTrg & 512) == 0 &&
										(app.joy & _KEY_DIR_22) == 0 && (app.joyTrg & _KEY_DIR_22) == 0  &&
										(app.joy & _KEY_DIR_20) == 0 && (app.joyTrg & _KEY_DIR_20) == 0 &&
										(app.joy & _KEY_DIR_23) == 0 && (app.joyTrg & _KEY_DIR_23) == 0
									){
										draw_mae_flg = 0;
										app.menu_open_flg = 0;
									}
								}
								if(app.menu_open_flg == 0){
									// The closed box uses pattern 122 and touch area 9. The open
									// layout below uses a wider window, pattern 121 and touch area
									// KEY_DIR_2, plus a 540-square area in keyboard modes 2 and
									// up.
									if(draw_mae_flg != 0 && app.gamPha != KEY_DIR_20 && app.mnuFlg == 0){
										x = 864+screen_ofx;
										y = 280+screen_ofy;
										window_draw(app, x,y,92,156,4, 0, 100, alpha_bai);
										window_draw(app, x+8,y+8,76,KEY_DIR_30,4, 3, 100, alpha_bai);
										// 箱
										draw_ptn_sub2(app, 122, x+8+4,y+8+KEY_DIR_SC_UP,100 , 100 , 0 , alpha_bai , 100 , 0, 0, 0, 0, 0,0);
										sys_key_req(9, x+8, y+8-10, 76, 68, 1, 2);

										if(farm_syuukaku_chk(app) != 0){
											draw_ptn_sub2(app, 194, x+8+KEY_DIR_ANA_ALL,y+8+4,100 , 100 ,  0 , alpha_bai , 100 , 0, 0, 0, 0, 0,0);
										}
									}
								}else{
									x = 784 + screen_ofx;
									y = KEY_ALL_WORK_IDX + screen_ofy;
									window_draw(app, x,y,172,332-16,4, 0, 100, alpha_bai);
									window_draw(app, x+8+80,y+8,76,KEY_DIR_30,4, 3, 100, alpha_bai);
									// 箱
									draw_ptn_sub2(app, 121, x+8+4+80,y+8+KEY_DIR_SC_UP,100 , 100 , 0 , alpha_bai , 100 , 0, 0, 0, 0, 0,0);
									sys_key_req(KEY_DIR_2, x+8+80, y+8-10, 76, 68, 1, 2);
									if(app.sys_save[KEY_DIR_14] >= 2){
										sys_key_req(KEY_DIR_23, -screen_ofx, screen_height - 540, 540, 540, 1, 2);
									}
								}
								icase_joy_act_req(106, 0);

								if( app.menu_open_flg > 0 ){
									x = 876 + screen_ofx;
									y = 196 + screen_ofy;
									// Bit 16384 is added to the window mode only when
									// sys_save[KEY_DIR_17] is on and hard_key_now matches this
									// button's number.
									if(app.sys_save[KEY_DIR_17] != 0 && app.hard_key_now == 8){
										window_draw(app, x,y,68,68, 16384|4, 0, 100, alpha_bai);
									}else{
										window_draw(app, x,y,68,68, 4, 0, 100, alpha_bai);
									}
									menu_ckpt_item_draw(app, 2, x+10,y+10,3, 0, KEY_DIR_22);

									x = 796 + screen_ofx;
									y = 276 + screen_ofy;
									col = 100;
									// With scr_flg[138] at 0, the button is drawn with col
									// KEY_DIR_ANA_ALL and gets no touch area. The check at 582
									// registers it only at col 100.
									if(app.scr_flg[138] == 0){
										col = KEY_DIR_ANA_ALL;
									}
									if(app.sys_save[KEY_DIR_17] != 0 && app.hard_key_now == 3){
										window_draw(app, x,y,68,68, 16384|4, 0, col, alpha_bai);
									}else{
										window_draw(app, x,y,68,68, 4, 0, col, alpha_bai);
									}
									draw_ptn_sub2(app, 317, x+10+0,y+10+0,100 , 100 , 0 , alpha_bai , col , 0, 0, 0, 0, 0,0);
									if(col == 100){
										sys_key_req(KEY_DIR_3, x, y, 68, 68, 1, 2);
									}

									x = 796 + screen_ofx;
									y = 196 + screen_ofy;
									col = 100;
									// This button needs scr_hensu[1] of at least 65 to be enabled.
									if(app.scr_hensu[1] < 65){
										col = KEY_DIR_ANA_ALL;
									}
									if(app.sys_save[KEY_DIR_17] != 0 && app.hard_key_now == 4){
										window_draw(app, x,y,68,68, 16384|4, 0, col, alpha_bai);
									}else{
										window_draw(app, x,y,68,68, 4, 0, col, alpha_bai);
									}
									draw_ptn_sub2(app, 318, x+10+0,y+10+0,100 , 100 , 0 , alpha_bai , col , 0, 0, 0, 0, 0,0);
									if(col == 100){
										sys_key_req(KEY_DIR_4, x, y, 68, 68, 1, 2);
									}

									if(farm_syuukaku_chk(app) != 0){
										draw_ptn_sub2(app, 194, x+KEY_DIR_MENU,y+KEY_DIR_MENU,100 , 100 ,  0 , alpha_bai , 100 , 0, 0, 0, 0, 0,0);
									}

									if(app.map_portal_pha == 0){
										int sikai = monster_group_get(app, app.gchr_x[app.plyIdx]/app.map_cel_size,app.gchr_y[app.plyIdx]/app.map_cel_size, 1);

										x = 876 + screen_ofx;
										y = 276 + screen_ofy;

										// The escape button is enabled when the map_escape_tbl row
										// for scr_hensu[421] starts at 0 or above and
										// scr_hensu[425] is 0. Otherwise it is drawn with col
										// KEY_DIR_ANA_ALL and pattern 95 laid on top.
										if(map_escape_tbl[(int)app.scr_hensu[421]][0] >= 0 && app.scr_hensu[425] == 0){
											if (app.sys_save[KEY_DIR_17] != 0 && app.menu_open_flg != 0 && app.hard_key_now == 11)
											{
												window_draw(app, x, y, 68, 68, 16384 | 4, 0, 100, alpha_bai);
											}
											else
											{
												window_draw(app, x, y, 68, 68, 4, 0, 100, alpha_bai);
											}
											menu_ckpt_item_draw(app, 21, x + 10, y + 10, 3, 0, 25);
										}else{
											if (app.sys_save[KEY_DIR_17] != 0 && app.menu_open_flg != 0 && app.hard_key_now == 11)
											{
												window_draw(app, x, y, 68, 68, 16384 | 4, 0, KEY_DIR_ANA_ALL, alpha_bai);
											}
											else
											{
												window_draw(app, x, y, 68, 68, 4, 0, KEY_DIR_ANA_ALL, alpha_bai);
											}
											menu_ckpt_item_draw(app, 21, x + 10, y + 10, 3, 0, 0);
											draw_ptn_sub2(app, 95, x + 10, y + 10, 100, 100, 0, alpha_bai, 100, 0, 0, 0, 0, 0, 0);
										}
									}
								}
								pad_chg_draw(app, alpha_bai);
							}
							// h becomes 1 only when this section ran with draw_mae_flg still set.
							if(draw_mae_flg != 0){
								h = 1;
							}
						}
					}
					if(app.riremito_pha != 0){
						__setColor(app, 0xffffff);
						if(app.riremito_pha == 1){
							if( japan ){
								sel_window_draw(app, 5,220, menu_sel_str_tbl[KEY_DIR_1],  menu_sel_ans_str_tbl[KEY_DIR_1], 2, (app.selAsk+1)&1, KEY_DIR_5 , 1);
							}else{
								sel_window_draw(app, 5,220, e_menu_sel_str_tbl[KEY_DIR_1],  e_menu_sel_ans_str_tbl[KEY_DIR_1], 2, (app.selAsk+1)&1, KEY_DIR_5 , 1);
							}
						}
					}
				}

				if(h == 0){
					// If the item section was not reached this way, c_menu_return values 2 in slot
					// 0 or 5 in slot 1 suppress the return buttons.
					if(app.c_menu_return[0] == 2 || app.c_menu_return[1] == 5){
						draw_f = 0;
					}
				}

				if(draw_f != 0 && app.air_ship_addy == 0 && app.air_ship_obj_x == 0 && app.air_ship_obj_y == 0) {
					// Evaluated as (no script lock and no message wait) or scr_hensu[254] being
					// neither 12 nor 13.
					if(!Scr_lock_chk(app) && app.scr_msg_wait == 0 || (app.scr_hensu[254] != 12 && app.scr_hensu[254] != 13)){
						if(mode != 1) {
							// Slot 0 picks the button by value. Value 2 also needs
							// twitter_req_stat and reward_req_stat at 0.
							if(app.c_menu_return[0] != 0){
									if(app.gamPha != KEY_DIR_20 || app.mnuFlg != 0) {
										if(app.c_menu_return[0] == 3){
											menu_ckpt_item_draw(app, 0, 882, 556, 2, 0, 8);
										}else if(app.c_menu_return[0] == 2 && twitter_req_stat == 0 && reward_req_stat == 0){
											x = 876 + screen_ofx;
											y = 356 + screen_ofy;
											if(app.sys_save[KEY_DIR_17] != 0 && app.menu_open_flg != 0 && app.hard_key_now == 12){
												window_draw(app, x,y,68,68, 16384|4, 0, 100, alpha_bai);
											}else{
												window_draw(app, x,y,68,68, 4, 0, 100, alpha_bai);
											}
											menu_ckpt_item_draw(app, 1, x+10,y+10,2, 0, 8);
										}else if(app.c_menu_return[0] == 4){
											menu_ckpt_item_draw(app, 0, 882, 556, 0, 0, 8);
										}else if(app.c_menu_return[0] == 9){
											menu_ckpt_item_draw(app, 3, 882, 556, 2, 0, 8);
										}else if(app.c_menu_return[0] == KEY_DIR_3){	// 戦闘ダブルタップで演出スキップ

											// double_touch_init runs only while
											// double_touch_chk_flg is false, and the skip text is
											// drawn every frame.
											if(!double_touch_chk_flg) {	// 画面に触ったフラグ
												double_touch_init(true);
											}

											__setColor(app, 0xffffff);
											if( japan ){
												_drawString("ダブルタップでスキップ",625,6);
											}else{
												_drawString("Double tap to skip",625,6);
											}
										}
									}else{
										// In battle phase KEY_DIR_20 with mnuFlg 0, values 3 and 4
										// draw the same button at the top left.
										if(app.c_menu_return[0] == 3){
											menu_ckpt_item_draw(app, 0, 14 - disp_size_ofs, 6 - screen_ofy, 0, 0, 8);		// 表示幅変更対応
										}else if(app.c_menu_return[0] == 4){
											menu_ckpt_item_draw(app, 0, 14 - disp_size_ofs, 6 - screen_ofy, 0, 0, 8);		// 表示幅変更対応
										}
									}
							}
							if(app.c_menu_return[1] != 0){
								// Value 5 draws nothing while the menu is open.
								if(app.c_menu_return[1] == 5 && app.menu_open_flg > 0){

								}else {
									if(app.c_menu_return[1] == KEY_DIR_27){	// 戦闘戻る
										menu_ckpt_item_draw(app, 5, 1 - screen_ofx, 1 - screen_ofy, 3, 0, 9);	// 表示幅変更対応
									}else if(app.c_menu_return[1] == 6){		// 街マップ
										menu_ckpt_item_draw(app, 7,685, 4, 3, 0, 9);
									}else if(app.c_menu_return[1] == KEY_DIR_2){		// ダンジョン
										menu_ckpt_item_draw(app, 0,685, 4, 3, 0, 9);
									}
								}
							}
						}else { // メッセージ用

							// コック戻る
							if(app.c_menu_return[0] != 0 ){
								if(app.c_menu_return[0] == 3){
									// In message mode, the button shifts by screen_ofx only during
									// battle phase KEY_DIR_20 outside btl_pha 8 and 9.
									if(app.gamPha != KEY_DIR_20 || app.btl_pha == 9 || app.btl_pha == 8) {
											menu_ckpt_item_draw(app, 0, 882, 556, 2, 0, 8);
									} else {
										menu_ckpt_item_draw(app, 0, 882 + screen_ofx, 556, 2, 0, 8);
									}
								}
							}
						}
					}
				}
		}

		/// <summary>
		/// Uses the same condition as the fade in cock_waku_draw, but only reads cock_draw_alpha
		/// and never changes it.
		/// </summary>
		private int get_top_field_menu_icon_alpha(gameSystem.GameLib app)
		{
			int	flick_alpha;

			flick_alpha = 100;
			if(app.cock_half_wait < 26){
				flick_alpha = app.cock_draw_alpha;
			}else if(app.cock_draw_alpha != 100){
				flick_alpha = app.cock_draw_alpha;
			}
			// sys_save[141] is a percentage, e.g. alpha 50 with 80 gives 40.
			flick_alpha = flick_alpha * app.sys_save[141] / 100;
			return flick_alpha;
		}

		//大きい数字を文字列へ変換
		private string get_str_large_num(gameSystem.GameLib app, int data, int zketa)
		{
			int res;
			int fugou;
			System.Text.StringBuilder buf;

			// The sign is stripped first so the digit loop only sees non-negative values.
			fugou = 0;
			if(data<0){
				fugou = 1;
				data *= -1;
			}

			//数値を文字列の左から格納していく
			buf = new System.Text.StringBuilder();
			// Digits come out least significant first and are inserted at the front. The loop runs
			// while digits remain or zketa is nonzero, e.g. 7 with zketa 3 gives 007, and 1234
			// with zketa 2 still gives all four digits. Zero with zketa 0 gives one 0.
			do{
				//左から１桁
				res = data % 10;

				//左から１桁を除去
				data /= 10;

				//文字列を格納
				if( japan ){
					buf.Insert( 0, num_str_large[res] );
				}else{
					buf.Insert( 0, e_num_str_large[res] );
				}

				//０表示桁下げ
				if(zketa!=0)zketa--;

				//１桁なら数値かつ０を格納して終了
			}while(data!=0 || zketa!=0);

			// The minus sign is prepended last, full-width when japan is set and ASCII otherwise.
			if(fugou!=0){
				if( japan ){
					buf.Insert(0, "－" );
				}else{
					buf.Insert(0, "-" );
				}
			}

			return buf.ToString();
		}

		//大きい数字を文字列へ変換
		private string get_str_large_numL(gameSystem.GameLib app, long data, int zketa)
		{
			long res;
			System.Text.StringBuilder buf;

			//数値を文字列の左から格納していく
			buf = new System.Text.StringBuilder();

			// The same digit loop as get_str_large_num, on a long, with no sign step.
			do{
				//左から１桁
				res = data % 10;

				//左から１桁を除去
				data /= 10;

				//文字列を格納
				if( japan ){
					buf.Insert(0, num_str_large[res] );
				}else{
					buf.Insert(0, e_num_str_large[res] );
				}

				//０表示桁下げ
				if(zketa!=0)zketa--;

				//１桁なら数値かつ０を格納して終了
			}while(data!=0  || zketa!=0);

			return buf.ToString();
		}
}

/*
 * Keeps the positions of shuttling objects, warp plates and characters in step, working only
 * through the GameLib app passed in, whose parallel gchr_* arrays are indexed by character number.
 * Shuttling characters (move type 5) are set up from a matching flo_thk_tbl row by mov_flor_init,
 * which loads or seeds a save slot in app.scr_hensu that sp_chr_save later writes back.
 * mov_flor_think then reverses them at each end point, and mov_flor_hit_chk carries the characters
 * standing on them. Objects with no matching row go into the 16-slot kotei_flo table instead.
 * gctrl_chr_idx_search_sub reports which warp or character occupies a position, trying warps
 * before characters.
 */
using UnityEngine;
using System.Security.Cryptography;

public partial class gameSystem : MonoBehaviour {


	/// <summary>
	/// Writes state into app.scr_hensu for reuse by mov_flor_init and the lift helpers. For each
	/// living type-5 character it stores x, y and a packed word, speed &lt;&lt; 8 | move direction
	/// (speed 4, direction 2 gives 0x0402), at 3897/3898/3899 plus flo_start_idx plus the slot in
	/// the row's column 1, the same slot mov_flor_init reads. Once flo_idx_max characters are
	/// stored, later ones are skipped. The second loop repeats the mode-0 save of chr_lift_save,
	/// except that it only takes indexes above zero.
	/// </summary>
	private void sp_chr_save(GameLib app , int map , int pla)
	{
		int i;
		int cnt = 0;
		int d;
		int f;
		int move_cnt;

		move_cnt = this.map_flo_max_tbl [map] [pla];
		if (move_cnt > 0) {
			for (i = 2; i < app.eveChrCnt; i++) {
				if (app.gchr_move_type [i] == 5 && gchr_chk_life (app, i)) {
					if (cnt == app.flo_idx_max) {
						continue;
					}
					d = app.flo_start_idx + this.flo_thk_tbl[app.gchr_think_val[i]][1];
					app.scr_hensu [3897+d] = app.gchr_x [i];
					app.scr_hensu [3898+d] = app.gchr_y [i];
					app.scr_hensu [3899+d] = (short)(app.gchr_spd[i] << 8 | app.gchr_move_muki [i]);
					cnt++;
				}
			}
		}
		// scr_hensu[3896] holds the number of lift slots. Slot f keeps its character index at
		// 3940+f and its x, y, image and facing at 3900+f, 3920+f, 3960+f and 3980+f.
		move_cnt = app.scr_hensu [3896];
		for (i = 0; i < move_cnt; i++) {
			f = i;
			d = app.scr_hensu [3940+f];
			if (d > 0) {
				app.scr_hensu [3900+f] = app.gchr_x [d];
				app.scr_hensu [3920+f] = app.gchr_y [d];
				// Image number and facing keep only their low byte.
				app.scr_hensu [3960+f] = (short)(app.gchr_image_num [d] & 0x00ff);
				app.scr_hensu [3980+f] = (short)(app.gchr_muki [d] & 0x00ff);
			}
		}
	}

	/// <summary>
	/// Copies the current position, image and facing of lift characters into their scr_hensu slots.
	/// With mode 0 every slot with a nonzero index is refreshed. With any other mode only the first
	/// slot whose index equals num is refreshed, and the loop stops there.
	/// </summary>
	private void chr_lift_save(GameLib app , int map , int pla , int num , int mode)
	{
		int i;
		int d;
		int f;
		int move_cnt;

		move_cnt = app.scr_hensu [3896];
		for (i = 0; i < move_cnt; i++) {
			f = i;
			d = app.scr_hensu [3940+f];
			if (mode == 0) {
				if (d != 0) {
					app.scr_hensu [3900+f] = app.gchr_x [d];
					app.scr_hensu [3920+f] = app.gchr_y [d];
					app.scr_hensu [3960+f] = (short)(app.gchr_image_num [d] & 0x00ff);
					app.scr_hensu [3980+f] = (short)(app.gchr_muki [d] & 0x00ff);
				}
			} else if (d != 0 && d == num) {
				app.scr_hensu [3900+f] = app.gchr_x [d];
				app.scr_hensu [3920+f] = app.gchr_y [d];
				app.scr_hensu [3960+f] = (short)(app.gchr_image_num [d] & 0x00ff);
				app.scr_hensu [3980+f] = (short)(app.gchr_muki [d] & 0x00ff);
				break;
			}
		}
	}


	/// <summary>
	/// Returns false if the inclusive box from (x, y) to (x+sizX, y+sizY) touches a stored lift
	/// other than num or the player's box, and true otherwise. Each stored lift is taken as its
	/// saved corner plus 59 on both axes. For example, a lift saved at x 120 covers 120 to 179, so
	/// a box with x 170 and sizX 59 (reaching 229) overlaps it on x.
	/// </summary>
	private bool lift_suc_chk(GameLib app , int num , int x, int y, int sizX, int sizY)
	{
		int i;
		int lift;
		int move_cnt;
		int f;
		int x1 , y1, x2, y2;
		int w1, h1, w2, h2;

		x1 = x;
		y1 = y;
		x2 = x1+sizX;
		y2 = y1+sizY;

		move_cnt = app.scr_hensu[3896];
		for (i = 0; i < move_cnt; i++) {
			f=i;
			lift=app.scr_hensu[3940+f];
			// Slots holding index 0 are empty, and the lift being moved never blocks itself.
			if (lift != 0 && lift != num) {
				w1 = app.scr_hensu[3900+f];
				h1 = app.scr_hensu[3920+f];
				w2 = w1+59;
				h2 = h1+59;
				if (x1 <= w2 && x2 >= w1 && y1 <= h2 && y2 >= h1) {
					return false;		// hit
				}
			}
		}
		// The player is tested only when num is someone else, using the player's size minus one as
		// the far edge.
		if (num != app.plyIdx) {
			w1 = app.gchr_x [app.plyIdx];
			h1 = app.gchr_y [app.plyIdx];
			w2 = w1 + (app.gchr_atr_size_x [app.plyIdx]-1);
			h2 = h1 + (app.gchr_atr_size_y [app.plyIdx]-1);
			if (x1 <= w2 && x2 >= w1 && y1 <= h2 && y2 >= h1) {
				return false;		// hit
			}
		}
		return true;
	}

	/// <summary>
	/// Empties the fixed table: every one of the 16 kotei_flo_num slots is set to -1, which marks a
	/// free slot, and the count goes to zero.
	/// </summary>
	private void kotei_flo_init(GameLib app)
	{
		int i;
		app.kotei_flo_cnt = 0;
		for (i = 0; i < 16; i++) {
			app.kotei_flo_num [i] = -1;
		}
	}

	/// <summary>
	/// Registers num in the fixed table unless it is already there. The scan remembers the first
	/// free slot, but it breaks out as soon as it finds num, so i stays below 16 and nothing is
	/// written. When all 16 slots are taken and num is absent, cnt stays -1 and the call does
	/// nothing.
	/// </summary>
	private void kotei_flo_req(GameLib app , int num)
	{
		int i;
		int cnt;
		int idx;

		cnt = -1;
		for (i = 0; i < 16; i++) {
			if (app.kotei_flo_num [i] == -1 && cnt == -1) {
				cnt = i;
			} else {
				if (app.kotei_flo_num [i] == num) {
					cnt = i;
					break;
				}
			}
		}
		if (i == 16 && cnt != -1) {
			idx = cnt;
			app.kotei_flo_num [idx] = (short)num;
			// Position and size are stored divided by 60, which are the units kotei_flo_chk
			// expects for mx and my.
			app.kotei_flo_x [idx] = (short)(app.gchr_x [num] / 60);
			app.kotei_flo_y [idx] = (short)(app.gchr_y [num] / 60);
			app.kotei_flo_sx [idx] = (short)(app.gchr_atr_size_x [num] / 60);
			app.kotei_flo_sy [idx] = (short)(app.gchr_atr_size_y [num] / 60);
			app.kotei_flo_cnt++;
		}
	}

	/// <summary>
	/// Frees the first slot holding num and lowers the count. If num is not present, nothing
	/// changes. A count that goes below zero resets the whole table.
	/// </summary>
	private void kotei_flo_free(GameLib app , int num)
	{
		int i;
		int cnt;

		cnt = -1;
		for (i = 0; i < 16; i++) {
			if (app.kotei_flo_num[i] == num) {
				cnt = i;
				break;
			}
		}
		if (cnt != -1) {
			app.kotei_flo_num [cnt] = -1;
			app.kotei_flo_cnt--;
			if (app.kotei_flo_cnt < 0) {
				kotei_flo_init (app);
			}
		}
	}

	/// <summary>
	/// Returns 1 when (mx, my) falls in any registered rectangle and 0 otherwise. The test is
	/// half-open: x from kotei_flo_x up to but not including kotei_flo_x + kotei_flo_sx. Counter j
	/// counts only occupied slots that miss, so the scan ends once kotei_flo_cnt occupied slots
	/// have been checked, even if later slots remain.
	/// </summary>
	private int kotei_flo_chk(GameLib app , int mx, int my)
	{
		int i;
		int j;
		int ret;

		ret = 0;
		for (i = 0, j = 0; j < app.kotei_flo_cnt && i < 16; i++) {
			if (app.kotei_flo_num [i] != -1) {
				if (mx >= app.kotei_flo_x [i] && mx < app.kotei_flo_x [i] + app.kotei_flo_sx [i] && my >= app.kotei_flo_y [i] && my < app.kotei_flo_y [i] + app.kotei_flo_sy [i]) {
					ret = 1;
					break;
				} else {
					j++;
				}
			}
		}
		return ret;
	}

	/// <summary>
	/// Sets up num from the flo_thk_tbl row whose column 0 matches the script index and whose
	/// column 1 equals the next slot number, flo_idx_max. That row supplies the think count (column
	/// 5), the base speed (twice column 6), an optional scr_flg gate (column 7, 999 for none), an
	/// axis (column 2) and two end points (columns 3 and 4, in units of 60). When no row matches,
	/// num is registered with kotei_flo_req instead.
	/// </summary>
	private void mov_flor_init(GameLib app, int num)
	{
		int i;
		int flg;
		int muki;
		int move_cnt;
		int idx;
		int scrIdx;
		int scrSpd;

		flg = 0;
		// The script index combines two scr_hensu values. With 460 holding 5 and 461 holding 2, it
		// is (5 << 2) | 2, which is 22.
		scrIdx = (app.scr_hensu [460] & 0x3f) << 2 | app.scr_hensu [461];
		// The table is terminated by a row whose column 0 is -1.
		for (i = 0; this.flo_thk_tbl[i][0] != -1; i++) {
			if (this.flo_thk_tbl[i][0] == scrIdx && this.flo_thk_tbl[i][1] == app.flo_idx_max) {
				flg = 1;
				app.gchr_think_val [num] = (short)i;
				app.gchr_think_cnt [num] = (sbyte)this.flo_thk_tbl[i][5];
				app.gchr_bas_spd [num] = (short)(this.flo_thk_tbl[i][6] * 2);
				app.gchr_flg [num] |= 0x0080;
				app.gchr_spd [num] = app.gchr_bas_spd [num];
				// A gated row starts with speed 0 until its scr_flg is set. mov_flor_flg_chk later
				// restores the base speed.
				if (this.flo_thk_tbl[i][7] != 999 && app.scr_flg [this.flo_thk_tbl[i][7]] == 0) {
					app.gchr_spd [num] = 0;
				}
				// The starting direction points from column 3 toward column 4: 0 (x growing) or 2
				// (x shrinking) on the horizontal axis, and 3 (y growing) or 1 (y shrinking)
				// otherwise. mov_flor_think uses the same meaning for these direction values.
				if ((this.flo_thk_tbl[i][2] & 1) == 0) {
					muki = this.flo_thk_tbl[i][3] <= this.flo_thk_tbl[i][4] ? 0 : 2;
				} else {
					muki = this.flo_thk_tbl[i][3] <= this.flo_thk_tbl[i][4] ? 3 : 1;
				}
				app.gchr_move_muki [num] = (sbyte)muki;
				move_cnt = this.flo_thk_tbl[i][4] * 60;
				idx = app.flo_start_idx + app.flo_idx_max;
				scrSpd = app.scr_hensu [3899+idx] >> 8 & 255;
				// A slot holding -1 or a zero speed byte counts as unsaved, so the current
				// position is stored as the seed. Otherwise the saved position and direction are
				// restored, and if the restored direction is opposite to the start, the target
				// becomes the column 3 end.
				if (app.scr_hensu [3897+idx] == -1 || scrSpd <= 0) {
					app.scr_hensu [3897+idx] = app.gchr_object_x [num];
					app.scr_hensu [3898+idx] = app.gchr_object_y [num];
				} else {
					app.gchr_x [num] = app.gchr_object_x [num] = app.scr_hensu [3897+idx];
					app.gchr_y [num] = app.gchr_object_y [num] = app.scr_hensu [3898+idx];
					app.gchr_move_muki [num] = (sbyte)(app.scr_hensu [3899+idx] & 255);
					app.gchr_think_cnt [num] = 0;
					if (muki != app.gchr_move_muki [num]) {
						move_cnt = this.flo_thk_tbl[i][3] * 60;
					}
				}
				// The target position in pixels (the end point times 60) goes into gchr_bef_x or
				// gchr_bef_y depending on the axis. mov_flor_think reads the same field.
				if (this.flo_thk_tbl[i][2] == 0) {
					app.gchr_bef_x [num] = (short)move_cnt;
				} else {
					app.gchr_bef_y [num] = (short)move_cnt;
				}
				// Advancing flo_idx_max means the next call matches only the row for the next
				// slot.
				app.flo_idx_max++;
				break;
			}
		}
		if (flg == 0) {
			kotei_flo_req (app, num);
		}
	}

	/// <summary>
	/// Restores the base speed and returns 1 on the call where a gated, stopped row first sees its
	/// scr_flg set. Otherwise it returns 0 and leaves the speed as it is.
	/// </summary>
	private int mov_flor_flg_chk(GameLib app, int num)
	{
		int idx;
		int ret;

		ret = 0;
		idx = app.gchr_think_val[num];
		if (this.flo_thk_tbl [idx] [7] != 999 && app.gchr_spd [num] == 0 && app.scr_flg [this.flo_thk_tbl [idx] [7]] != 0) {
			app.gchr_spd [num] = app.gchr_bas_spd [num];
			ret = 1;
		}
		return ret;
	}

	/// <summary>
	/// Finds characters whose foot point lies inside num's inclusive box, which runs from num's own
	/// corner to corner plus 59. The foot point is x+30 and y+60-60/cel_move_cnt, so with
	/// cel_move_cnt 4 it sits 45 below the character's top. With a nonzero mode, the first such
	/// character makes the method return 1. With mode 0 every such character is moved, and the
	/// result is 0.
	/// </summary>
	private int mov_flor_hit_chk(GameLib app , int num, int x, int y, int mode)
	{
		int chr;
		int left1;
		int top1;
		int left2;
		int top2;
		sbyte scrMuki;
		int t;

		scrMuki = app.gchr_move_muki[num];
		left1 = app.gchr_x[num] + 59;
		top1 = app.gchr_y[num] + 59;

		for(chr=app.eveChrCnt-1;chr>=0;chr--) {
			// Skipped: num itself, ply_act_num, other type-5 characters, ply_sub_num unless bit 2
			// of scr_hensu[4084] is set, and character 0 while ply_efe_num is 1 and ply_efe_cnt is
			// positive.
			if (chr != num && chr != app.ply_act_num && app.gchr_move_type [chr] != 5 && (chr != app.ply_sub_num || (app.scr_hensu [4084] & 2) != 0) && (chr != 0 || app.ply_efe_num != 1 || app.ply_efe_cnt <= 0)) {
				if (gchr_chk_life (app, chr) && (app.gchr_flg [chr] & 0x0020) == 0) {
					left2 = app.gchr_x [chr] + (60/2);
					top2 = app.gchr_y [chr] + (60-(60/cel_move_cnt));
					if (left2 >= app.gchr_x [num] && left2 <= left1) {
						if (top2 >= app.gchr_y [num] && top2 <= top1) {
							if (mode != 0) {
								return 1;
							}
							app.now_mov_flg = 4;
							// Flag 0x0080 is set only for the duration of the carrying move, which
							// uses the floor's direction and speed, and is cleared again right
							// after.
							app.gchr_flg[chr] |= 0x0080;
							if( app.plyIdx==chr ) app.flo_ply_sub_flg = 2;
							gctrl_gchr_move(app, chr, scrMuki, app.gchr_spd[num], 4, app.gchr_spd[num], 1);
							app.gchr_flg[chr] &= ~0x0080;
							if (chr == 0 && ply_status_chk (app, 0))
							{
								// The attached ply_act_num is put back on top of character 0: y =
								// 300 - (60-1) + 8 = 249 for character 0 at y 300 with size 60.
								// Its fixed-point copy, shifted left 16, is also refreshed for
								// indexes below 2.
								t = app.gchr_y[chr] - (app.gchr_atr_size_y[app.ply_act_num] - 1)+8;
								app.gchr_x [app.ply_act_num] = app.gchr_object_x[app.ply_act_num] = app.gchr_x[chr];
								app.gchr_y [app.ply_act_num] = app.gchr_object_y[app.ply_act_num] = (short)t;
								if (app.ply_act_num < 2) {
									app.ply_fmov_x [app.ply_act_num] = app.gchr_x [app.ply_act_num] << 16;
									app.ply_fmov_y [app.ply_act_num] = app.gchr_y [app.ply_act_num] << 16;
								}
							}
							if (chr == app.ply_sub_num) {
								app.ply_sub_mov_flg = 1;
							}
						}
					}
				}
			}
		}
		return 0;
	}

	/// <summary>
	/// When the proposed x or y passes the current target in the current direction, num is snapped
	/// onto the target. The next target is the other end of the row: if target/60 equals column 3
	/// it becomes column 4, and otherwise column 3. The think count is then reloaded and the
	/// direction is reversed with (muki+2)&amp;3, so 0 swaps with 2 and 1 swaps with 3. For
	/// example, with ends 2 and 6, arriving at 360 gives 6, so the next target is 120.
	/// </summary>
	private void mov_flor_think(GameLib app , int num, int x, int y)
	{
		int idx;
		sbyte scrMuki;
		int cntX;

		idx = app.gchr_think_val[num];
		scrMuki = app.gchr_move_muki[num];
		if (this.flo_thk_tbl[idx][2] == 0) {
			cntX = app.gchr_bef_x[num];
			if (scrMuki == 2 && x <= cntX || scrMuki == 0 && x >= cntX) {
				app.gchr_x [num] = app.gchr_object_x[num] = (short)cntX;
				cntX = cntX / 60;
				cntX = (cntX == this.flo_thk_tbl[idx][3]? this.flo_thk_tbl[idx][4]: this.flo_thk_tbl[idx][3]);
				app.gchr_think_cnt [num] = (sbyte)this.flo_thk_tbl[idx][5];
				app.gchr_bef_x [num] = (short)(cntX * 60);
				app.gchr_move_muki [num] = (sbyte)((app.gchr_move_muki [num] + 2) & 3);
			}
		} else {
			cntX = app.gchr_bef_y[num];
			if (scrMuki == 1 && y <= cntX || scrMuki == 3 && y >= cntX) {
				app.gchr_y [num] = app.gchr_object_y[num] = (short)cntX;
				cntX = cntX / 60;
				cntX = (cntX == this.flo_thk_tbl[idx][3]? this.flo_thk_tbl[idx][4]: this.flo_thk_tbl[idx][3]);
				app.gchr_think_cnt [num] = (sbyte)this.flo_thk_tbl[idx][5];
				app.gchr_bef_y [num] = (short)(cntX * 60);
				app.gchr_move_muki [num] = (sbyte)((app.gchr_move_muki [num] + 2) & 3);
			}
		}
	}

	/// <summary>
	/// With mod 0, returns 1 when the distance between the two centres, measured by sub_dis_get, is
	/// at most KEY_DIR_2. Each centre is the corner plus half of (size - 1), or plus 30 when the
	/// size is 0 or less (size 60 gives +29). With any other mod, returns 1 when the inclusive
	/// boxes overlap, provided idx is alive and lacks flag 0x0020. Otherwise it returns 0.
	/// </summary>
	private int chr_succes_chk(GameLib app , int num , int idx , int mod)
	{
		int firLen;
		int cirX1;
		int cirY1;
		int cirX2;
		int cirY2;

		if (mod == 0) {
			int base1;
			int base2;

			base1 = app.gchr_atr_size_x [num] <= 0 ? 60 : app.gchr_atr_size_x [num] - 1;
			base2 = app.gchr_atr_size_y [num] <= 0 ? 60 : app.gchr_atr_size_y [num] - 1;
			cirX1 = app.gchr_x [num] + (base1 / 2);
			cirY1 = app.gchr_y [num] + (base2 / 2);
			base1 = app.gchr_atr_size_x [idx] <= 0 ? 60 : app.gchr_atr_size_x [idx] - 1;
			base2 = app.gchr_atr_size_y [idx] <= 0 ? 60 : app.gchr_atr_size_y [idx] - 1;
			cirX2 = app.gchr_x [idx] + (base1 / 2);
			cirY2 = app.gchr_y [idx] + (base2 / 2);
			firLen = sub_dis_get (app, cirX1, cirY1, cirX2, cirY2);
			if (firLen <= KEY_DIR_2) {
				return 1;
			}
		} else {
			int r1x;
			int r1y;
			int r2x;
			int r2y;

			r1x = app.gchr_x [num] + (app.gchr_atr_size_x [num] - 1);
			r1y = app.gchr_y [num] + (app.gchr_atr_size_y [num] - 1);
			if (gchr_chk_life (app, idx) && (app.gchr_flg [idx] & 0x0020) == 0) {
				r2x = app.gchr_x [idx] + (app.gchr_atr_size_x [idx] - 1);
				r2y = app.gchr_y [idx] + (app.gchr_atr_size_y [idx] - 1);
				if (app.gchr_x [num] <= r2x && r1x >= app.gchr_x [idx] && app.gchr_y [num] <= r2y && r1y >= app.gchr_y [idx]) {
					return 1;
				}
			}
		}
		return 0;
	}
		
	/// <summary>
	/// Tests bits of scr_hensu[4084]: flg 0 checks 4 or 8, flg 1 checks 4, flg 2 checks 8, flg 3
	/// checks 2 and flg 4 checks 128. Any other flg returns false.
	/// </summary>
	private bool ply_status_chk(GameLib app , int flg)
	{
		if (flg == 0) {
			if ((app.scr_hensu [4084] & 12) != 0) {
				return true;
			}
		} else if (flg == 1) {
			if ((app.scr_hensu [4084] & 4) != 0) {
				return true;
			}
		} else if (flg == 2) {
			if ((app.scr_hensu [4084] & 8) != 0) {
				return true;
			}
		} else if (flg == 3) {
			if ((app.scr_hensu [4084] & 2) != 0) {
				return true;
			}
		} else if (flg == 4) {
			if ((app.scr_hensu [4084] & 128) != 0) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Returns true when (x, y) lies outside the half-open bounds. The bounds default to 0 up to
	/// the map size. If num is in a v2 view area, that area's scroll limits divided by 60 are used
	/// instead, so a minimum of 120 becomes 2.
	/// </summary>
	private bool map_over_chk(GameLib app , int num, int x, int y)
	{
		int v2_num;
		int xMin;
		int yMin;
		int xMax;
		int yMax;

		xMin = yMin = 0;
		xMax = app.map_size_x;
		yMax = app.map_size_y;
		v2_num = gctrl_v2_chr_view_idx_area_get (app, num);
		if (v2_num >= 0) {
			xMin = app.v2_scr_min_x [v2_num] / 60;
			yMin = app.v2_scr_min_y [v2_num] / 60;
			xMax = app.v2_scr_max_x [v2_num] / 60;
			yMax = app.v2_scr_max_y [v2_num] / 60;
		}
		if (x < xMin || x >= xMax || y < yMin || y >= yMax) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// Returns true when num's centre is within half the plate's width and height of the plate's
	/// centre, and sub_dis_get puts it nearer the centre than the distance spanned by the sum of
	/// the two half-sizes.
	/// </summary>
	private bool worp_area_in_chk(GameLib app , int num , int i)
	{
		bool ret = false;
		int x2;
		int y2;
		int xhit_flg;
		int yhit_flg;
		int xcenter;
		int worpWidth , worpHeight;
		int wTemp , hTemp;
		int x_temp1 , y_temp1;
		int wrpPosX , wrpPosY;
		int dis1 , dis2;
		int beltWalkCenter;
		int walkNum;
		int cnt;
		long tempx , tempy;

		xhit_flg = yhit_flg = 0;

		tempx = x2 = app.gchr_x [num] + (app.gchr_atr_size_x [num] / 2);
		tempy = y2 = app.gchr_y [num] + (app.gchr_atr_size_y [num] / 2);

		// ワーププレートの範囲チェック
		worpWidth = app.worp_atr_size_x [i] / 2;
		worpHeight = app.worp_atr_size_y [i] / 2;
		wTemp = app.gchr_atr_size_x [num] / 2 + worpWidth;
		hTemp = app.gchr_atr_size_y [num] / 2 + worpHeight;
		wrpPosX = app.worp_x [i] + worpWidth;
		wrpPosY = app.worp_y [i] + worpHeight;
		x_temp1 = x2-wrpPosX;
		if (x_temp1 < 0) {
			x_temp1 *= -1;
		}
		y_temp1 = y2-wrpPosY;
		if (y_temp1 < 0) {
			y_temp1 *= -1;
		}
		if (x_temp1 < worpWidth && y_temp1 < worpHeight) {
			dis1 = wTemp;
			dis2 = hTemp;
			dis1 = sub_dis_get(app , 0 , 0 , dis1 , dis2);
			dis2 = sub_dis_get(app , x2 , y2 , wrpPosX , wrpPosY);
			if(dis2 >= 0 && dis2 < dis1) {
				xhit_flg = 1;
				yhit_flg = 1;
			}
		}
		if( xhit_flg==1 && yhit_flg==1 ) {
			ret=true;
		} else if( xhit_flg!=0 && y2==(app.worp_y[i]-KEY_DIR_16) ) {
			walkNum = app.atrWlk[9];
			cnt = app.atrWlkCnt[9];
			if(cnt>0) {
				xcenter = (int)tempx/60;
				beltWalkCenter = (((int)tempy)+60-1)/60;
				dis1 = map_hit_get(app , num , xcenter , beltWalkCenter , 0);
				if(dis1>=walkNum && dis1<walkNum+cnt) {
					ret=true;
				}
			}
		}
		return ret;
	}

	/// <summary>
	/// Scans plates from the highest index down and returns on the first hit. A hit is the point
	/// (x, y) inside the plate grown by KEY_DIR_1 on every side with the extra condition met, or,
	/// in mode 1, any point accepted by worp_hani_chk. Characters of type 1 get the plate index
	/// back at once. Anyone else must pass worp_area_in_chk and gets worp_chr_idx back, after the
	/// warp character has been placed on the plate unless mode is 4. Other characters that are not
	/// the player get -1 straight away.
	/// </summary>
	private int gctrl_worp_hit_chk(GameLib app , int num , short x, short y, int mode)
	{
		int i;
		int j;
		int chr;
		int x2;

		if( num!=app.plyIdx && app.gchr_char_type[num]!=1 ) {			// 人間以外はワーププレートにかかれない
			app.gchr_flg [app.worp_chr_idx] = 17;
			return -1;
		}

		for (i = app.worp_chr_cnt - 1; i >= 0; i--) {
			if (app.worp_flg [i] != 0) {
				if( (x >= app.worp_x [i] - KEY_DIR_1 && x < app.worp_x [i] + app.worp_atr_size_x [i] + KEY_DIR_1 && y >= app.worp_y [i] - KEY_DIR_1 && y < app.worp_y [i] + app.worp_atr_size_y [i] + KEY_DIR_1 &&
					(app.worp_para_cnt [i] == 3 || (app.scr_hensu [4084] & 8) == 0 || app.gchr_char_type [num] == 1) 
					|| (mode==1 && worp_hani_chk(app , x , y , i)))) {

					// 人間はワーププレートを踏むときチェックする
					if( app.gchr_char_type [num]==1 ) {
						return i;
					}
					if (worp_area_in_chk (app , num , i) == false) {
						return -1;
					}

					// 壊れるワーププレートにメカぷれづの頭がかぶっているとき乗らない
					if( num==app.plyIdx && app.scr_flg[KEY_DIR_23]!=0 && app.scr_hensu[4031]>0 ) {
						for(chr=app.eveChrCnt-1;chr>=2;chr--) {
							if( app.gchr_spc[chr]!=2 )		// メカぷれづでない
								continue;
							if( gchr_chk_life(app , chr )!=true )	// 生かされてない
								continue;
							if( (app.gchr_flg[chr]&0x0020)!=0 )	// 当たり判定なしのフラグ
								continue;
							if (x >= app.gchr_x [chr] && x < app.gchr_x [chr] + app.gchr_atr_size_x [chr] && y >= app.gchr_y [chr] && y < app.gchr_y [chr] + app.gchr_atr_size_y [chr]) {
								bool f = false;
								switch( app.gchr_muki[chr]&3 ) {
								case 0:
									if( app.gchr_move_muki[num]==2||app.gchr_move_muki[num]==5||app.gchr_move_muki[num]==6 ) {
										f = true;
									}
									break;
								case 2:
									if( app.gchr_move_muki[num]==0||app.gchr_move_muki[num]==4||app.gchr_move_muki[num]==7 ) {
										f = true;
									}
									break;
								case 3:
									if( app.gchr_move_muki[num]==1||app.gchr_move_muki[num]==5||app.gchr_move_muki[num]==4 ) {
										f = true;
									}
									break;
								case 1:
									if( app.gchr_move_muki[num]==3||app.gchr_move_muki[num]==6||app.gchr_move_muki[num]==7 ) {
										f = true;
									}
									break;
								}
								if( f ) {
									return -1;
								}
								break;
							}
						}
					}

					chr = app.worp_chr_idx;
					app.worp_on_flg = 1;
					app.worp_hit_idx = i;
					// Mode 4 only records worp_on_flg and worp_hit_idx and leaves the warp
					// character untouched.
					if (mode != 4) {
						app.gchr_flg [chr] = 1;
						app.gchr_make_x [chr] = app.gchr_old_x [chr] = app.gchr_object_x [chr] = app.gchr_x [chr] = app.worp_x [i];
						app.gchr_make_y [chr] = app.gchr_old_y [chr] = app.gchr_object_y [chr] = app.gchr_y [chr] = app.worp_y [i];
						app.gchr_muki [chr] = app.worp_muki [i];
						// Facings above 3 are brought back into 0 to 3 by subtracting 4. The same
						// is done for the direction in makParDat[2].
						if (app.gchr_muki [chr] > 3) {
							app.gchr_muki [chr] -= 4;
						}
						if (chr < 2) {
							app.ply_fmov_x [chr] = app.gchr_x [chr] << 16;
							app.ply_fmov_y [chr] = app.gchr_y [chr] << 16;
							app.ply_fmov_muki [chr] = app.gchr_muki [chr];
						}
						for (j = 0; j < 4; j++) {
							app.gchr_height [chr] [j] = app.worp_height [i];
						}
						// プレートの初期化
						app.makParCnt = app.worp_para_cnt [i];
						for (j = 0; j < app.makParCnt; j++) {
							app.makParDat [j] = app.worp_para [i] [j];
						}
						if (app.worp_para [i] [2] > 3) {
							app.makParDat [2] -= 4;
						}
						// Only the first set bit among 2, 4 and 8 applies. Bits 2 and 4 replace
						// the x or y parameter with num's object position divided by 60. Bit 8
						// shifts both parameters through muki_pos_get by a distance of 60, or by
						// half of (target size + 60) when the target is wider than 60 along the
						// facing axis, so a size of 180 gives 120.
						if ((app.worp_flg [i] & 2) != 0) {
							app.makParDat [0] = (app.gchr_object_x [num] / 60);
						} else if ((app.worp_flg [i] & 4) != 0) {
							app.makParDat [1] = (app.gchr_object_y [num] / 60);
						} else if ((app.worp_flg [i] & 8) != 0) {
							if (((app.makParDat [2]) == 2 || (app.makParDat [2]) == 0) && app.worp_target_atr_size_x [i] > 60) {
								x2 = (app.worp_target_atr_size_x [i] + 60) / 2;
							} else {
								if (((app.makParDat [2]) == 1 || (app.makParDat [2]) == 3) && app.worp_target_atr_size_y [i] > 60) {
									x2 = (app.worp_target_atr_size_y [i] + 60) / 2;
								} else {
									x2 = (60);
								}
							}
							app.makParDat [0] = muki_pos_get (app , 0 , (short)app.makParDat [0] , (sbyte)app.makParDat [2] , x2);
							app.makParDat [1] = muki_pos_get (app , 1 , (short)app.makParDat [1] , (sbyte)app.makParDat [2] , x2);
						}
						app.gchr_atr_size_x [chr] = app.worp_atr_size_x [i];
						app.gchr_atr_size_y [chr] = app.worp_atr_size_y [i];
						app.worpPosAddX = app.worp_x_ofs [i];
						app.worpPosAddY = app.worp_y_ofs [i];
						// Stored values are one above the kept value, and zero means none, so 1
						// becomes 0 in worp_name_bk.
						if (app.worp_map_name [i] > 0) {	// マップ移動先
							app.worp_name_bk = (sbyte)(app.worp_map_name [i] - 1);
						}
						if (app.worp_bit_num [i] > 0) {	// ビット情報の登録
							app.worp_bit_bk = app.worp_bit_num [i];
						}
					}
					return chr;
				}
			}
		}
		return -1;
	}

	/// <summary>
	/// Returns 0 only when now_worp_hit is clear and a plate overlaps num at (x, y). That plate
	/// must have worp_muki above 3, no move key may be held in joy, and ply_next_talk_id minus 1000
	/// must not equal the plate index. In every other case it returns -1.
	/// </summary>
	private int gctrl_ex_worp_hit_chk(GameLib app , int num , short x , short y)
	{
		int widx;
		int ret = -1;

		if (app.now_worp_hit != 0) {
			return -1;
		}
		if ((widx = gctrl_worp_idx_search (app , num , x , y)) >= 0) {
			if (app.worp_muki [widx] > 3 &&
				(app.joy & DEF_KEY_MOVE) == 0 &&
				app.ply_next_talk_id - 1000 != widx) {
				ret = 0;
			}
		}
		return ret;
	}
	
	/// <summary>
	/// Returns the highest-index active plate whose rectangle overlaps num's box placed at (x, y),
	/// or -1. The character's far edge counts as inclusive.
	/// </summary>
	private int gctrl_worp_idx_search(GameLib app , int num , short x , short y)
	{
		int i;

		for (i = app.worp_chr_cnt - 1; i >= 0; i--) {
			if (app.worp_flg [i] != 0) {
				if (x + app.gchr_atr_size_x [num] >= app.worp_x [i] && x < app.worp_x [i] + app.worp_atr_size_x [i] && y + app.gchr_atr_size_y [num] >= app.worp_y [i] && y < app.worp_y [i] + app.worp_atr_size_y [i]) {
					return i;
				}
			}
		}
		return -1;
	}

	/// <summary>
	/// Offsets the point by KEY_DIR_16 on both axes before testing it against the half-open
	/// rectangle of each active plate, highest index first. It returns the index of the first plate
	/// hit, or -1.
	/// </summary>
	public int map_worp_chk(GameLib app , short x , short y)
	{
		int i;

		x += KEY_DIR_16;
		y += KEY_DIR_16;
		for (i = app.worp_chr_cnt - 1; i >= 0; i--) {
			if (app.worp_flg [i] != 0) {
				if (x >= app.worp_x [i] && x < app.worp_x [i] + app.worp_atr_size_x [i] && y >= app.worp_y [i] && y < app.worp_y [i] + app.worp_atr_size_y [i]) {
					return i;
				}
			}
		}
		return -1;
	}
	
	private int gctrl_chr_idx_search(GameLib app , int num , short x , short y , int mode)
	{
		return gctrl_chr_idx_search_sub(app , num , x , y , mode , 0);
	}

    /// <summary>
    /// Returns the warp result or the index of the character blocking num at (x, y), or -1. Mode
    /// bit 0x0080 tests the single point (x, y) instead of num's box, and bit 0x0100 skips the warp
    /// check. Mode 1 scans characters upward, while any other mode scans downward. sub is 0 on the
    /// outer call. A nonzero sub is the edge-bit mask used by the recursive call: it nudges x1 and
    /// y1 by one and lets only the strict centre test return.
    /// </summary>
    private int gctrl_chr_idx_search_sub(GameLib app, int num, short x, short y, int mode, int sub)
    {
        int trg;
        int trg_add;
        int trg_end;
        int org_flg = 0;
        int org_mode;
        int x1, y1, wx1, wy1;
        int y_flg = 0;
        int cross_flg;
        int centerx;
        int centery;

        cross_flg = 0;
        org_mode = mode;
        x1 = app.gchr_x[num] + KEY_DIR_16;
        y1 = app.gchr_y[num] + KEY_DIR_16;

        if ((mode & 0x0080) != 0)
        {
            mode &= ~0x0080;
            org_flg = 1;
        }
        if ((mode & 0x0100) != 0)
        {
            mode &= ~0x0100;
            y_flg = 1;
        }

        // Plates are checked first. Any hit sets worp_ret to 1, and a type-1 mover gets 0x0100
        // instead of the index.
        if (sub == 0 && y_flg == 0)
        {
            trg = gctrl_worp_hit_chk(app, num, x, y, 0);
            if (trg >= 0)
            {
                if (app.gchr_char_type[num] == 1)
                {
                    trg = 0x0100;
                }
                app.worp_ret = 1;
                return trg;
            }
        }

        if (mode == 1)
        {
            trg = 0;
            trg_add = 1;
            trg_end = app.eveChrCnt;
        }
        else
        {
            trg = app.eveChrCnt - 1;
            trg_add = -1;
            trg_end = -1;
        }
        wx1 = x;
        wy1 = y;
        if (org_flg == 0)
        {
            wx1 += (app.gchr_atr_size_x[num] - 1);
            wy1 += (app.gchr_atr_size_y[num] - 1);
        }
        centerx = app.gchr_x[num] + (app.gchr_atr_size_x[num] / 2);
        centery = app.gchr_y[num] + (app.gchr_atr_size_y[num] / 2);
        if ((sub & 1) != 0)
        {
            x1 += 1;
        }
        else if ((sub & 2) != 0)
        {
            x1 -= 1;
        }
        if ((sub & 4) != 0)
        {
            y1 += 1;
        }
        else if ((sub & 8) != 0)
        {
            y1 -= 1;
        }
        do
        {
            // Never matched: num itself, ply_act_num, the warp character, dead characters, those
            // with flag 0x0020 and those of type 14.
            if (trg != num && trg != app.ply_act_num && trg != app.worp_chr_idx && gchr_chk_life(app, trg) && (app.gchr_flg[trg] & 0x0020) == 0 && app.gchr_char_type[trg] != 14)
            {
                if (app.gchr_move_type[trg] == 5)
                {
                    // A type-5 target is hit only when num's own centre lies inside its inclusive
                    // box.
                    if (sub == 0 && centerx >= app.gchr_x[trg] && centerx <= (app.gchr_x[trg] + (app.gchr_atr_size_x[trg] - 1)) && centery >= app.gchr_y[trg] && centery <= (app.gchr_y[trg] + (app.gchr_atr_size_y[trg] - 1)))
                    {
                        return trg;
                    }
                }
                else if (app.gchr_char_type[trg] == 2 || app.gchr_char_type[trg] == 9 || app.gchr_char_type[trg] == 11 || app.gchr_char_type[trg] == 12)
                {
                    if (num < 2)
                    {
                        int cirLenY;
                        int cirLenX;
                        int difX;
                        int difY;
                        int haba;
                        int habay;

                        // For num below 2, x1 and y1 are num's current position plus KEY_DIR_16,
                        // not the requested (x, y). The target is hit when they lie strictly
                        // inside half its width and height from its centre.
                        haba = app.gchr_atr_size_x[trg] / 2;
                        cirLenY = app.gchr_x[trg] + haba;
                        difX = cirLenY = (x1 - cirLenY);

                        if (cirLenY < 0)
                        {
                            cirLenY = cirLenY * -1;
                        }

                        habay = app.gchr_atr_size_y[trg] / 2;

                        cirLenX = app.gchr_y[trg] + habay;
                        difY = cirLenX = (y1 - cirLenX);

                        if (cirLenX < 0)
                        {
                            cirLenX = cirLenX * -1;
                        }

                        if (cirLenY < haba && cirLenX < habay)
                        {
                            return trg;
                        }

                        if (sub == 0)
                        {
                            if (cirLenY <= haba && cirLenX <= habay)
                            {
                                // Exactly on an edge, the side is recorded: 1 or 2 for x at or
                                // right of centre versus left, and 4 or 8 for y at or below versus
                                // above. A recursive call then re-tests every target with the
                                // point pushed one unit away. For example, with half width 30,
                                // centre 150 and x1 180, bit 1 is set and the retry uses 181. A
                                // different target found by the retry is returned, and otherwise
                                // the bits are cleared and the scan goes on.
                                if (cirLenY == haba || cirLenX == habay)
                                {
                                    if (cirLenY == haba && cirLenX == habay)
                                    {
                                        if (difX >= 0)
                                        {
                                            cross_flg |= 1;
                                        }
                                        else
                                        {
                                            cross_flg |= 2;
                                        }
                                        if (difY >= 0)
                                        {
                                            cross_flg |= 4;
                                        }
                                        else
                                        {
                                            cross_flg |= 8;
                                        }
                                    }
                                    else if (cirLenY == haba)
                                    {
                                        if (difX >= 0)
                                        {
                                            cross_flg |= 1;
                                        }
                                        else
                                        {
                                            cross_flg |= 2;
                                        }
                                    }
                                    else if (difY >= 0)
                                    {
                                        cross_flg |= 4;
                                    }
                                    else
                                    {
                                        cross_flg |= 8;
                                    }
                                }
                            }
                            if (cross_flg != 0 && sub == 0)
                            {
                                int subIdx;

                                subIdx = gctrl_chr_idx_search_sub(app, num, x, y, org_mode, cross_flg);
                                if (subIdx != -1 && subIdx != trg)
                                {
                                    return subIdx;
                                }
                                cross_flg = 0;
                            }
                        }
                    }
                    else if (sub == 0 && x1 >= app.gchr_x[trg] && x1 <= (app.gchr_x[trg] + (app.gchr_atr_size_x[trg] - 1)) && y1 >= app.gchr_y[trg] && y1 <= (app.gchr_y[trg] + (app.gchr_atr_size_y[trg] - 1)))
                    {
                        return trg;
                    }
                }
                else if (x <= (app.gchr_x[trg] + (app.gchr_atr_size_x[trg] - 1)) && wx1 >= app.gchr_x[trg] && y <= (app.gchr_y[trg] + (app.gchr_atr_size_y[trg] - 1)) && wy1 >= app.gchr_y[trg])
                {
                    if (sub == 0)
                    {
                        return trg;
                    }
                }
            }

            trg += trg_add;
        } while (trg != trg_end);
        return -1;
    }

    /// <summary>
    /// Only when chk's gchr_mtk_cnt and num's gchr_act_cnt are both zero, and their heights at
    /// their own facings match, can this return true. muki 9999 skips the range test, and any other
    /// value asks chr_wid_range_chk with width 8.
    /// </summary>
    private bool char_atr_chk(GameLib app, int num, int muki, int chk)
    {
        bool ret = false;
        sbyte teki = app.gchr_mtk_cnt[chk];

        if (teki == 0 && app.gchr_act_cnt[num] == 0)
        {
            if (app.gchr_height[num][(app.gchr_muki[num] & 0x03)] != app.gchr_height[chk][(app.gchr_muki[chk] & 0x03)])
            {
                return false;
            }
            if (muki == 9999)
            {
                return true;
            }
            if (chr_wid_range_chk(app, num, chk, muki, 8) != 0)
            {
                return true;
            }
        }
        return ret;
    }
    
    /// <summary>
    /// Returns the highest index of a type-1 character other than num, ply_act_num and ply_sub_num
    /// that qualifies. It must be at num's height, inside the area accepted by chk_scr_area, alive,
    /// collidable and within tarDis according to chr_wid_range_chk. When none qualifies the loop
    /// ends with i at -1, which is returned.
    /// </summary>
    private int char_atr_chk2(GameLib app, int num, int tarDis)
    {
        int i;

        for (i = app.eveChrCnt - 1; i >= 0; i--)
        {
            if (app.gchr_char_type[i] != 1 || i == num || i == app.ply_act_num || i == app.ply_sub_num)
            {
                continue;
            }
            if (app.gchr_height[i][(app.gchr_muki[i] & 0x03)] == app.gchr_height[num][(app.gchr_muki[num] & 0x03)] && chk_scr_area(app, i, app.gchr_x[i], app.gchr_y[i], 0, 0) && gchr_chk_life(app, i) && (app.gchr_flg[i] & 0x0020) == 0)
            {
                if (chr_wid_range_chk(app, num, i, 127, tarDis) != 0)
                {
                    break;
                }
            }
        }
        return i;
    }

    private void run_scr_work_clr(GameLib app)
    {
        int x, y;

        app.spd_mul = 0;
        app.gchr_main_sub_flg = 0;

        // Both counters count down to zero and stay there.
        if (app.scr_move_flg > 0)
            app.scr_move_flg--;

        if (app.move_add_lock > 0)
            app.move_add_lock--;

        for (y = 0; y < app.map_size_x; y++)
        {
            for (x = 0; x < app.map_size_y; x++)
            {
                // Bit 0x2000 of a cell is cleared only where the cell's map_atr_cnt is already
                // zero. The count is read before it is zeroed in the next step.
                if ((app.map_data[y][x] & 0x2000) != 0 && app.map_atr_cnt[y][x] == 0)
                {
                    app.map_data[y][x] &= ~0x2000;
                }
                app.map_atr_cnt[y][x] = 0;
            }
        }
        app.map_top_obj_wind_flg = 0;
        this.ship_btn_ctrl_init( app);
    }

    /// <summary>
    /// Returns the direction that points from ply_id toward chr_id. It gives 2 when chr_id lies on
    /// the positive x side and 0 on the negative x side, and 1 or 3 for the positive or negative y
    /// side. When flag 0x0080 is set or the image number is outside 0 to 95, the result is -1.
    /// </summary>
    private int talk_dir_chk(GameLib app , int chr_id , int ply_id)
    {
        int chrX;
        int chrY;
        int sizeX;
        int sizeY;
        int xx;
        int yy;
        int ret = -1;

        if ((app.gchr_flg[chr_id] & 0x0080) == 0 && app.gchr_image_num[chr_id] >= 0 && app.gchr_image_num[chr_id] <= 95)
        {
            sizeX = app.gchr_atr_size_x[chr_id];
            sizeY = app.gchr_atr_size_y[chr_id];
            // Only 60-by-60 characters use the offset rule. Any other size returns the character's
            // own gchr_muki.
            if (sizeX == 60 && sizeY == 60)
            {
                xx = chrX = (app.gchr_x[chr_id] - app.gchr_x[ply_id]);
                yy = chrY = (app.gchr_y[chr_id] - app.gchr_y[ply_id]);
                if (chrX < 0)
                {
                    chrX *= -1;
                }
                if (chrY < 0)
                {
                    chrY *= -1;
                }
                // The smaller axis is zeroed, and equal distances keep y. For example, an offset
                // of (120, 30) gives 2, and (0, 0) leaves -1.
                if (chrX > chrY)
                {
                    yy = 0;
                }
                else
                {
                    xx = 0;
                }
                if (xx > 0)
                {
                    ret = 2;
                }
                else if (xx < 0)
                {
                    ret = 0;
                }
                if (yy > 0)
                {
                    ret = 1;
                }
                else if (yy < 0)
                {
                    ret = 3;
                }
            }
            else
            {
                ret = app.gchr_muki[chr_id];
            }
        }
        return ret;
    }
}

/*
 * Runs scripted character movements frame by frame: a two-phase vertical arc, a table-driven arc,
 * a straight drop and a slide toward an event point that may end in a short sink. It also swaps
 * which of two characters is controlled. ply_act_init stores a mode in app.ply_act_flg and targets
 * in ply_act_mov_pos/ply_act_mov_sub; ply_act_go is then called each frame for the same num and
 * returns 0, 1 or 2; ply_act_end resets the shared state when a mode finishes. Coordination runs
 * through bit flags in scr_hensu[4084] and the fields of app, and x and y for character num sit at
 * slot (num+1)*2 and the next index when num is 0 or 1, and at slot 0 otherwise.
 */
using UnityEngine;

public partial class gameSystem {
	/// <summary>
	/// Per-frame vertical offsets for mode 7, one row per arc length: row ply_act_ach_max-4 is read
	/// at indices 0 to ply_act_ach_max, so each row needs at least ach_max+1 entries.
	/// </summary>
	private int[][] ply_act_ach_tbl;
	/// <summary>
	/// Starts action act for character num; act 4, 5/10, 8, 9 and 11-13 each prepare a different
	/// mode, and any other act only bumps the key wait and resets the timeout.
	/// </summary>
	private void ply_act_init(gameSystem.GameLib app, int num, int act) {
		// Each start adds 4 to the shared key wait, and ply_act_end adds 2 more when the mode
		// finishes.
		this.shared_data.syswindow_key_on_wait += 4;
		int d;
		// d is the slot base into the position arrays: 0 for num 2 and up, 2 for num 0, 4 for num
		// 1.
		if (num >= 2)
		{
			d = 0;
		}
		else
		{
			// Act 10 is skipped for the secondary character while bit 4 of scr_hensu[4084] is set;
			// ply_act_go returns 1 for it under the same condition.
			if (act == 10 && num == app.ply_sub_num && (app.scr_hensu[4084] & 4) != 0)
			{
				return;
			}
			d = (num + 1) * 2;
			if (num == app.plyIdx && app.gchr_hp[num] == 0)
			{
				return;
			}
		}
		// ply_act_go counts frames here and forces every mode to finish once the count passes 40.
		app.ply_act_time_out = 0;
		if (act == 4)
		{
			app.ply_act_flg = act;
			app.ply_act_num = num;
			app.gchr_flg[num] |= 64;
			// Act 4 only records a target y a quarter of num's height above the controlled
			// character and sets gchr_flg bit 64, which ply_act_end clears.
			app.ply_act_mov_pos[d + 1] = (short)((int)app.gchr_object_y[app.plyIdx] - app.gchr_atr_size_y[num] / 4);
		}
		else if (act == 5 || act == 10)
		{
			// Raises the key wait to at least 22 frames, keeping it if it is already higher.
			if (this.shared_data.syswindow_key_on_wait < 22)
			{
				this.shared_data.syswindow_key_on_wait = 22;
			}
			this.snd_req_sub(app, 28, 1);
			int i = (int)app.gchr_muki[app.plyIdx];
			app.throw_ofs = 0;
			// Odd facing values choose mode 6 (rise to an apex, then descend to the target); even
			// values choose mode 7 (table-driven arc).
			if ((i & 1) == 1)
			{
				app.ply_act_flg = 6;
				if (i == 1)
				{
					if (act == 10)
					{
						// Integer division runs first: with cel_move_cnt 6, 60/6*2 is 20, so the
						// apex is 80 above the controlled character's y.
						app.ply_act_mov_sub[d + 1] = (short)((int)app.gchr_y[app.plyIdx] - 60 - 60 / (int)gameSystem.cel_move_cnt * 2);
						app.ply_act_mov_sub[d] = app.gchr_x[app.plyIdx];
						app.gchr_spd_y[num] = -10;
					}
					else if (num == app.ply_sub_num)
					{
						// If the secondary character is already within 8 of its stored target on
						// both axes, it only makes a short hop at -5; otherwise it rises 120 plus
						// one step at -10.
						int g = (int)app.ply_act_mov_pos[(num + 1) * 2] - (int)app.gchr_x[app.plyIdx];
						int h = (int)app.ply_act_mov_pos[(num + 1) * 2 + 1] - (int)app.gchr_y[app.plyIdx];
						if (g < 0)
						{
							g *= -1;
						}
						if (h < 0)
						{
							h *= -1;
						}
						if (g > 8 || h > 8)
						{
							app.ply_act_mov_sub[d + 1] = (short)((int)app.gchr_y[app.plyIdx] - 120 - 60 / (int)gameSystem.cel_move_cnt);
							app.ply_act_mov_sub[d] = app.gchr_x[app.plyIdx];
							app.gchr_spd_y[num] = -10;
						}
						else
						{
							app.ply_act_mov_sub[d] = app.gchr_x[app.plyIdx];
							app.ply_act_mov_sub[d + 1] = (short)((int)app.gchr_y[app.plyIdx] - 60 / (int)gameSystem.cel_move_cnt);
							app.gchr_spd_y[num] = -5;
						}
					}
					else
					{
						app.ply_act_mov_sub[d + 1] = (short)((int)app.gchr_y[app.plyIdx] - 120 - 60 / (int)gameSystem.cel_move_cnt);
						app.ply_act_mov_sub[d] = app.gchr_x[app.plyIdx];
						app.gchr_spd_y[num] = -10;
					}
				}
				else if (i == 3)
				{
					app.ply_act_mov_sub[d] = app.gchr_x[app.plyIdx];
					app.ply_act_mov_sub[d + 1] = (short)((int)app.gchr_y[app.plyIdx] - 60 / (int)gameSystem.cel_move_cnt);
					app.gchr_spd_y[num] = -5;
				}
			}
			else
			{
				// throw_ofs starts as the height gap between the controlled character and num, and
				// ply_act_go shrinks it toward 0 each frame.
				app.throw_ofs = (int)app.gchr_y[app.plyIdx] - (int)app.gchr_y[num];
				app.ply_act_flg = 7;
				app.ply_act_ach_cnt = 0;
				if (num == app.plyIdx)
				{
					app.ply_act_ach_max = 4;
				}
				else
				{
					// Horizontal distance in 60-unit steps picks the arc length: 200 gives 3, so
					// ach_max is 6; 240 or more gives 7; below 180 it stays 5.
					int j = (int)app.gchr_x[num] - (int)app.ply_act_mov_pos[d];
					if (j < 0)
					{
						j *= -1;
					}
					j /= 60;
					app.ply_act_ach_max = 5;
					if (j >= 4)
					{
						app.ply_act_ach_max = 7;
					}
					else if (j >= 3)
					{
						app.ply_act_ach_max = 6;
					}
				}
				// Even split of the horizontal travel: target 300, controlled x 100 and ach_max 5
				// give 40 per frame; any rounding remainder is absorbed by the snap to the target
				// at the end.
				app.gchr_spd_x[num] = (short)(((int)app.ply_act_mov_pos[d] - (int)app.gchr_object_x[app.plyIdx]) / (int)app.ply_act_ach_max);
			}
			// When scr_flg[74] is set, ply_act_go first runs the fairy regrouping phase through
			// fairy_end_flg before any movement.
			if (app.scr_flg[74] != 0)
			{
				app.fairy_end_flg = 1;
			}
		}
		else if (act == 9)
		{
			app.ply_act_flg = act;
		}
		else if (act == 8)
		{
			// Act 8 moves nothing: it saves map code, hp and position of the controlled and
			// secondary characters into scr_hensu slots.
			int k = (int)app.scr_hensu[430 + app.ply_sub_num];
			app.scr_hensu[4084] |= 2;
			// Packs two scr_hensu values into one map code: 460 = 5 and 461 = 2 give (5 << 2) | 2
			// = 22.
			app.scr_hensu[3890 + app.plyIdx] = (short)(((int)app.scr_hensu[460] & 63) << 2 | (int)app.scr_hensu[461]);
			app.scr_hensu[3890 + app.ply_sub_num] = app.scr_hensu[3890 + app.plyIdx];
			// Only index 0 or 1 is written, so an out-of-range value in scr_hensu[430+n] cannot
			// write outside the two hp slots.
			if (k >= 0 && k < 2)
			{
				app.scr_hensu[3878 + k] = app.gchr_hp[app.ply_sub_num];
			}
			app.scr_hensu[3874 + app.ply_sub_num] = app.gchr_object_x[app.ply_sub_num];
			app.scr_hensu[3876 + app.ply_sub_num] = app.gchr_object_y[app.ply_sub_num];
		}
		else if (act >= 11 && act <= 13 && (num != app.ply_act_num || app.ply_act_flg != act))
		{
			// Repeating the same act for the same num is ignored by the condition above, so this
			// setup runs once per new target.
			this.shared_data.sys_key_req_wait = 15;
			// A second character joining while act 11 is running sets bit 4096 instead of playing
			// the sound.
			if (num < 2 && app.ply_act_flg == 11)
			{
				if (num != app.ply_act_num)
				{
					app.scr_hensu[4084] |= 4096;
				}
			}
			else
			{
				this.snd_req_sub(app, 24, 1);
			}
			app.ply_act_mov_pos[d] = app.chr_eve_pos_x;
			app.ply_act_mov_pos[d + 1] = app.chr_eve_pos_y;
			// That joining character is sent to its own stored fall position, which also becomes
			// the shared event target.
			if (num < 2 && app.ply_act_flg == 11 && num != app.ply_act_num)
			{
				app.chr_eve_pos_x = (app.ply_act_mov_pos[d] = app.chr_eve_pos_fall_x[num]);
				app.chr_eve_pos_y = (app.ply_act_mov_pos[d + 1] = app.chr_eve_pos_fall_y[num]);
			}
			app.ply_act_flg = act;
			short s = sub_deg_get(app, (int)app.gchr_x[num], (int)app.gchr_y[num], app.chr_eve_pos_x, app.chr_eve_pos_y);
			// The speed is scaled by 32; ply_act_go divides by 32 again, so each frame moves about
			// 60/cel_move_cnt toward the target.
			this.chr_spd_set(app, num, (short)((int)s), 60 / (int)gameSystem.cel_move_cnt * 32);
			app.draw_chr_zoom = 100;
			app.draw_chr_zoom_fall[0] = (app.draw_chr_zoom_fall[1] = 100);
			app.draw_fall_line = 0;
			app.draw_fall_line_fall[0] = (app.draw_fall_line_fall[1] = 0);
			// Starts at -1 so the first arrival frame increments it to 0 before it is applied.
			app.chr_eve_fal_siz = -1;
			// inhala_dis holds the previous frame's distance; 100 is the bound the first frame
			// must get under, or the slide ends at once.
			app.inhala_dis = 100;
			// Without bit 4096 num becomes the acting character, and bit 8 keeps the previous
			// acting character as the one carried along.
			if ((app.scr_hensu[4084] & 4096) == 0)
			{
				if ((app.scr_hensu[4084] & 8) != 0)
				{
					app.old_ply_act_num = app.ply_act_num;
				}
				else
				{
					app.old_ply_act_num = -1;
				}
				app.ply_act_num = num;
				app.scr_hensu[4084] |= 32;
				return;
			}
			if (num != app.plyIdx)
			{
				app.ply_act_num = num;
				return;
			}
			app.scr_hensu[4084] |= 32;
		}
	}

	/// <summary>
	/// Advances the current mode one frame for num and returns 0, 1 (blocked, or finished with bit
	/// 2 set while bit 16 is set) or 2 (landing started an event); 99 is only used inside as the
	/// landed marker.
	/// </summary>
	private int ply_act_go(gameSystem.GameLib app, int num) {
		int result = 0;
		// While the fairy phase is active nothing else moves: stage 1 sets all three fairy targets
		// on the controlled character, and later stages wait for arrival.
		if (app.fairy_end_flg != 0)
		{
			if (app.fairy_end_flg == 1)
			{
				this.fairy_move_chk(app, (int)app.gchr_spd[app.plyIdx], 0);
				this.fairy_move_chk(app, (int)app.gchr_spd[app.plyIdx], 0);
				this.fairy_move_chk(app, (int)app.gchr_spd[app.plyIdx], 0);
				app.fairy_obj_x[0] = app.gchr_x[app.plyIdx];
				app.fairy_obj_y[0] = app.gchr_y[app.plyIdx];
				app.fairy_obj_x[1] = app.gchr_x[app.plyIdx];
				app.fairy_obj_y[1] = app.gchr_y[app.plyIdx];
				app.fairy_obj_x[2] = app.gchr_x[app.plyIdx];
				app.fairy_obj_y[2] = app.gchr_y[app.plyIdx];
				app.fairy_end_flg = 3;
				return result;
			}
			int arrived = 0;
			if (app.fairy_narabi[0] >= 0)
			{
				for (int i = 0; i < 3; i++)
				{
					if (app.fairy_x[i] == app.fairy_obj_x[i] && app.fairy_y[i] == app.fairy_obj_y[i])
					{
						arrived++;
					}
				}
			}
			else
			{
				arrived = 3;
			}
			// All three fairies must reach their targets, or none are lined up, before scr_flg[74]
			// and the phase are cleared.
			if (arrived >= 3)
			{
				app.scr_flg[74] = 0;
				app.fairy_end_flg = 0;
			}
			return result;
		}
		else
		{
			int pos_idx;
			if (num >= 2)
			{
				pos_idx = 0;
			}
			else
			{
				pos_idx = (num + 1) * 2;
				if (num == app.plyIdx && app.gchr_hp[num] == 0)
				{
					return 1;
				}
			}
			int act_done = 0;
			app.ply_act_time_out++;
			// Characters above index 2 are held while bit 16 is set.
			if (num > 2 && (app.scr_hensu[4084] & 16) != 0)
			{
				return 1;
			}
			// While bit 4096 is set, only the controlled character advances the action.
			if ((app.scr_hensu[4084] & 4096) != 0 && num != app.plyIdx)
			{
				return 1;
			}
			if ((int)app.ply_act_flg == 6)
			{
				if (num == app.ply_sub_num && (app.scr_hensu[4084] & 4) != 0)
				{
					return 1;
				}
				// Either branch lowers throw_ofs by the magnitude of the vertical speed, then the
				// clamp keeps it at 0 or above.
				if (app.throw_ofs > 0)
				{
					if ((int)app.gchr_spd_y[num] > 0)
					{
						app.throw_ofs -= (int)app.gchr_spd_y[num];
					}
					else
					{
						app.throw_ofs += (int)app.gchr_spd_y[num];
					}
				}
				if (app.throw_ofs < 0)
				{
					app.throw_ofs = 0;
				}
				app.gchr_y[num] = (app.gchr_object_y[num] = (short)((int)app.gchr_object_y[num] + (int)app.gchr_spd_y[num]));
				// A nonzero apex in ply_act_mov_sub means the rising phase; clearing it below
				// switches to the descent branch.
				if (app.ply_act_mov_sub[pos_idx + 1] != 0)
				{
					// Horizontal movement toward the target is capped at 16 per frame in either
					// direction.
					int dx = (int)app.ply_act_mov_pos[pos_idx] - (int)app.gchr_x[num];
					if (dx < 0)
					{
						dx *= -1;
						if (dx > 16)
						{
							dx = 16;
						}
						app.gchr_x[num] = (short)((int)app.gchr_x[num] - (int)((short)dx));
						app.gchr_object_x[num] = app.gchr_x[num];
						if (num < 2)
						{
							// ply_fmov_x and ply_fmov_y hold positions in 16.16 fixed point, so
							// every direct move of character 0 or 1 rewrites them.
							app.ply_fmov_x[num] = (int)app.gchr_x[num] * 65536;
						}
					}
					else if (dx > 0)
					{
						if (dx > 16)
						{
							dx = 16;
						}
						app.gchr_x[num] += (short)dx;
						app.gchr_object_x[num] = app.gchr_x[num];
						if (num < 2)
						{
							app.ply_fmov_x[num] = (int)app.gchr_x[num] * 65536;
						}
					}
					if (app.ply_act_time_out > 40 || (int)app.gchr_y[num] <= (int)app.ply_act_mov_sub[pos_idx + 1])
					{
						app.ply_act_time_out = 0;
						app.gchr_y[num] = (app.gchr_object_y[num] = app.ply_act_mov_sub[pos_idx + 1]);
						app.ply_act_mov_sub[pos_idx + 1] = 0;
						// Facing 1 reverses and halves the speed (-10 becomes 5); other facings
						// reverse and double it (-5 becomes 10).
						if ((int)app.gchr_muki[app.plyIdx] == 1)
						{
							app.gchr_spd_y[num] = (short)((int)app.gchr_spd_y[num] * -1 / 2);
						}
						else
						{
							app.gchr_spd_y[num] = (short)((int)app.gchr_spd_y[num] * -1 * 2);
						}
					}
				}
				else
				{
					int dx = (int)app.ply_act_mov_pos[pos_idx] - (int)app.gchr_x[num];
					if (dx < 0)
					{
						dx *= -1;
						if (dx > 16)
						{
							dx = 16;
						}
						app.gchr_x[num] = (short)((int)app.gchr_x[num] - (int)((short)dx));
						app.gchr_object_x[num] = app.gchr_x[num];
						if (num < 2)
						{
							app.ply_fmov_x[num] = (int)app.gchr_x[num] * 65536;
						}
					}
					else if (dx > 0)
					{
						if (dx > 16)
						{
							dx = 16;
						}
						app.gchr_x[num] += (short)dx;
						app.gchr_object_x[num] = app.gchr_x[num];
						if (num < 2)
						{
							app.ply_fmov_x[num] = (int)app.gchr_x[num] * 65536;
						}
					}
					// Landing: y has reached the target or 40 frames passed, so num is snapped
					// exactly onto the target.
					if (app.ply_act_time_out > 40 || (int)app.gchr_y[num] >= (int)app.ply_act_mov_pos[pos_idx + 1])
					{
						app.ply_act_time_out = 0;
						// Flags are read before ply_act_end, which clears bits of scr_hensu[4084].
						int flags = (int)app.scr_hensu[4084];
						app.gchr_x[num] = (app.gchr_object_x[num] = app.ply_act_mov_pos[pos_idx]);
						app.gchr_y[num] = (app.gchr_object_y[num] = app.ply_act_mov_pos[pos_idx + 1]);
						if (num < 2)
						{
							app.ply_fmov_x[num] = (int)app.gchr_x[num] * 65536;
							app.ply_fmov_y[num] = (int)app.gchr_y[num] * 65536;
						}
						result = 99;
						this.ply_act_end(app, num);
						if (app.gchr_char_type[num] != 0)
						{
							if (app.gchr_char_type[num] == 1 && (int)app.gchr_dmg[num] == -1)
							{
								app.gchr_dmg[num] = 0;
							}
						}
						else if ((flags & 16) == 0)
						{
							// A type 0 character landing without bit 16 sets bit 2 and hands
							// control over through ply_main_chg.
							app.scr_hensu[4084] |= 2;
							this.ply_main_chg(app);
						}
						else
						{
							result = 0;
							if ((flags & 2) != 0)
							{
								result = 1;
							}
						}
					}
				}
			}
			else if ((int)app.ply_act_flg == 7)
			{
				if (num == app.ply_sub_num && (app.scr_hensu[4084] & 4) != 0)
				{
					return 1;
				}
				if (app.throw_ofs > 0)
				{
					if ((int)app.gchr_spd_y[num] > 0)
					{
						app.throw_ofs -= (int)app.gchr_spd_y[num];
					}
					else
					{
						app.throw_ofs += (int)app.gchr_spd_y[num];
					}
				}
				if (app.throw_ofs < 0)
				{
					app.throw_ofs = 0;
				}
				// ach_max 4 keeps the default row 0; 5, 6 and 7 select rows 1 to 3.
				int tbl_idx = 0;
				switch (app.ply_act_ach_max)
				{
				case 5:
					tbl_idx = 1;
					break;
				case 6:
					tbl_idx = 2;
					break;
				case 7:
					tbl_idx = 3;
					break;
				}
				app.gchr_x[num] = (app.gchr_object_x[num] = (short)((int)app.gchr_object_x[num] + (int)((short)app.gchr_spd_x[num])));
				app.gchr_y[num] = (app.gchr_object_y[num] = (short)((int)app.gchr_object_y[num] + (int)((short)this.ply_act_ach_tbl[tbl_idx][(int)app.ply_act_ach_cnt])));
				if (num < 2)
				{
					app.ply_fmov_x[num] = (int)app.gchr_x[num] * 65536;
					app.ply_fmov_y[num] = (int)app.gchr_y[num] * 65536;
				}
				app.ply_act_ach_cnt += 1;
				// The counter is checked after incrementing, so ach_max 5 runs 6 frames over table
				// indices 0 to 5.
				if (app.ply_act_time_out > 40 || (int)app.ply_act_ach_cnt > (int)app.ply_act_ach_max)
				{
					app.ply_act_time_out = 0;
					int flags = (int)app.scr_hensu[4084];
					app.gchr_x[num] = (app.gchr_object_x[num] = app.ply_act_mov_pos[pos_idx]);
					app.gchr_y[num] = (app.gchr_object_y[num] = app.ply_act_mov_pos[pos_idx + 1]);
					if (num < 2)
					{
						app.ply_fmov_x[num] = (int)app.gchr_x[num] * 65536;
						app.ply_fmov_y[num] = (int)app.gchr_y[num] * 65536;
					}
					result = 99;
					this.ply_act_end(app, num);
					if (app.gchr_char_type[num] != 0)
					{
						if (app.gchr_char_type[num] == 1 && (int)app.gchr_dmg[num] == -1)
						{
							app.gchr_dmg[num] = 0;
						}
					}
					else if ((flags & 16) == 0)
					{
						app.scr_hensu[4084] |= 2;
						this.ply_main_chg(app);
					}
					else
					{
						result = 0;
						if ((flags & 2) != 0)
						{
							result = 1;
						}
					}
				}
			}
			else if ((int)app.ply_act_flg == 9)
			{
				int fall_spd;
				// A zero speed falls back to 5 per frame.
				if ((int)app.gchr_spd[num] == 0)
				{
					fall_spd = 5;
				}
				else
				{
					fall_spd = (int)app.gchr_spd[num];
				}
				app.gchr_y[num] = (app.gchr_object_y[num] = (short)((int)app.gchr_object_y[num] + (int)((short)fall_spd)));
				// The drop ends on reaching the controlled character's y, snapping to it so
				// overshoot is removed.
				if (app.ply_act_time_out > 40 || (int)app.gchr_y[num] >= (int)app.gchr_object_y[app.plyIdx])
				{
					app.ply_act_time_out = 0;
					app.gchr_y[num] = (app.gchr_object_y[num] = app.gchr_object_y[app.plyIdx]);
					result = 99;
					act_done = 9;
					// Type 0 and type 1 characters clear the result, so only other types save the
					// lift state below and run the landing checks.
					if (app.gchr_char_type[num] == 0)
					{
						result = 0;
					}
					else if (app.gchr_char_type[num] == 1)
					{
						if ((int)app.gchr_dmg[num] == -1)
						{
							app.gchr_dmg[num] = 0;
						}
						result = 0;
					}
					if (result != 0 && (app.scr_hensu[4084] & 8) != 0)
					{
						this.chr_lift_save(app, (int)app.scr_hensu[460], (int)app.scr_hensu[461], num, 0);
					}
					this.ply_act_end(app, num);
				}
			}
			else if ((int)app.ply_act_flg >= 11 && (int)app.ply_act_flg <= 13)
			{
				int dis = sub_dis_get(app, (int)app.gchr_x[num], (int)app.gchr_y[num], (int)app.ply_act_mov_pos[pos_idx], (int)app.ply_act_mov_pos[pos_idx + 1]);
				if (num < 2)
				{
					app.draw_fall_line = app.draw_fall_line_fall[num];
				}
				// The slide ends when within 16, after 40 frames, when the distance stops
				// shrinking (overshoot), or once the sink has begun.
				if (app.ply_act_time_out > 40 || dis <= 16 || dis >= (int)app.inhala_dis || (int)app.draw_fall_line != 0)
				{
					// Only the acting character, or character 0 or 1 under bit 4096, runs the
					// arrival; others just stop advancing here.
					if ((int)app.ply_act_num == num || (num < 2 && (app.scr_hensu[4084] & 4096) != 0))
					{
						int sub_chr = -1;
						if (num == 0)
						{
							// Character 0 carries either the remembered previous actor or, with no
							// previous actor, character 1.
							if ((app.scr_hensu[4084] & 4) != 0 || ((app.scr_hensu[4084] & 8) != 0 && app.old_ply_act_num != -1))
							{
								if (app.old_ply_act_num != -1)
								{
									sub_chr = (int)app.old_ply_act_num;
									if ((int)app.gchr_char_type[sub_chr] == 1)
									{
										if ((int)app.gchr_dmg[sub_chr] == -1)
										{
											app.gchr_dmg[sub_chr] = 0;
										}
										// A carried type 1 character is released instead of moved,
										// and the previous actor is forgotten.
										sub_chr = (app.old_ply_act_num = -1);
									}
								}
								else
								{
									sub_chr = 1;
								}
								if (sub_chr != -1)
								{
									int new_x = (int)app.ply_act_mov_pos[pos_idx];
									// Keeps the carried character's vertical offset from num while
									// moving it onto num's target.
									int new_y = (int)app.gchr_y[sub_chr] - (int)app.gchr_y[num];
									new_y += (int)app.ply_act_mov_pos[pos_idx + 1];
									app.gchr_x[sub_chr] = (app.gchr_object_x[sub_chr] = (short)new_x);
									app.gchr_y[sub_chr] = (app.gchr_object_y[sub_chr] = (short)new_y);
								}
							}
						}
						app.ply_act_time_out = 0;
						app.gchr_x[num] = (app.gchr_object_x[num] = app.ply_act_mov_pos[pos_idx]);
						app.gchr_y[num] = (app.gchr_object_y[num] = app.ply_act_mov_pos[pos_idx + 1]);
						if (num < 2)
						{
							app.ply_fmov_x[num] = (int)app.gchr_x[num] * 65536;
							app.ply_fmov_y[num] = (int)app.gchr_y[num] * 65536;
						}
						// Modes 11 and 12 sink after arrival; mode 13 skips it, so its fall line
						// stays 0 and it ends on the first arrival frame.
						if ((int)app.ply_act_flg != 13)
						{
							app.chr_eve_num = (sbyte)num;
							app.draw_fall_line = (int)app.gchr_y[num] + (int)app.gchr_atr_size_y[num] + 2;
							// Each frame num is reset to the target and lowered by the growing
							// count, so y is target+0, +1 and so on up to +10.
							app.chr_eve_fal_siz++;
							app.gchr_y[num] = (app.gchr_object_y[num] = (short)((int)app.gchr_object_y[num] + (int)app.chr_eve_fal_siz));
							if (sub_chr != -1)
							{
								app.chr_eve_num_sub = (sbyte)sub_chr;
								app.gchr_y[sub_chr] = (app.gchr_object_y[sub_chr] = (short)((int)app.gchr_object_y[sub_chr] + (int)app.chr_eve_fal_siz));
							}
							if (num < 2)
							{
								app.draw_fall_line_fall[num] = app.draw_fall_line;
							}
						}
						// Ends when no sink is drawn or after the count reaches 10, that is 11
						// sinking frames for modes 11 and 12.
						if ((int)app.draw_fall_line == 0 || (int)app.chr_eve_fal_siz >= 10)
						{
							this.ply_act_end(app, num);
							if (num == app.plyIdx)
							{
								app.separate_flg = 1;
							}
							// With bits 2 and 128 both set, saved positions of both characters
							// become their spawn points and a warp to the controlled character's
							// map is requested via scr_hensu[257] = 6.
							if (num < 2 && (app.scr_hensu[4084] & 2) != 0 && (app.scr_hensu[4084] & 128) != 0)
							{
								app.worpPosX = (int)app.scr_hensu[3892 + app.plyIdx];
								app.worpPosY = (int)app.scr_hensu[3894 + app.plyIdx];
								app.scr_hensu[3874 + app.plyIdx] = (app.gchr_make_x[app.plyIdx] = (short)app.worpPosX);
								app.scr_hensu[3876 + app.plyIdx] = (app.gchr_make_y[app.plyIdx] = (short)app.worpPosY);
								app.scr_hensu[3874 + app.ply_sub_num] = (app.gchr_make_x[app.ply_sub_num] = app.scr_hensu[3892 + app.ply_sub_num]);
								app.scr_hensu[3876 + app.ply_sub_num] = (app.gchr_make_y[app.ply_sub_num] = app.scr_hensu[3894 + app.ply_sub_num]);
								this.worp_pos_para_set(app, (int)app.plyIdx);
								app.worpPosX = (int)app.scr_hensu[3892 + app.plyIdx];
								app.worpPosY = (int)app.scr_hensu[3894 + app.plyIdx];
								app.worpMuki = (sbyte)((int)app.gchr_muki[app.plyIdx]);
								app.worpMap = (int)app.scr_hensu[3890 + app.plyIdx];
								app.scr_hensu[257] = 6;
								app.local_map_jmp = -1;
							}
							else
							{
								if (num == app.plyIdx)
								{
									app.mapEV_clr_cansel = 2;
								}
								this.worp_pos_para_set(app, num);
							}
						}
					}
				}
				else
				{
					// Still moving: apply the scaled speed, dropping the 32x factor from
					// chr_spd_set.
					app.gchr_x[num] = (app.gchr_object_x[num] = (short)((int)app.gchr_object_x[num] + (int)((short)((int)app.gchr_spd_x[num] / 32))));
					app.gchr_y[num] = (app.gchr_object_y[num] = (short)((int)app.gchr_object_y[num] + (int)((short)((int)app.gchr_spd_y[num] / 32))));
					if (num < 2)
					{
						app.ply_fmov_x[num] = (int)app.gchr_x[num] * 65536;
						app.ply_fmov_y[num] = (int)app.gchr_y[num] * 65536;
					}
				}
				// Remember this frame's distance so the next frame can detect overshoot.
				app.inhala_dis = (sbyte)dis;
			}
			// Under bit 4 or 8 the acting character rides on num, placed at num's x and 8 below
			// the top of num's height.
			if (num != (int)app.ply_act_num && (app.scr_hensu[4084] & 12) != 0)
			{
				app.gchr_x[(int)app.ply_act_num] = (app.gchr_object_x[(int)app.ply_act_num] = app.gchr_x[num]);
				app.gchr_y[(int)app.ply_act_num] = (app.gchr_object_y[(int)app.ply_act_num] = (short)((int)app.gchr_y[num] - (int)app.gchr_atr_size_y[num] + 8));
				if ((int)app.ply_act_num < 2)
				{
					app.ply_fmov_x[(int)app.ply_act_num] = (int)app.gchr_x[(int)app.ply_act_num] * 65536;
					app.ply_fmov_y[(int)app.ply_act_num] = (int)app.gchr_y[(int)app.ply_act_num] * 65536;
				}
			}
			// Landing checks: an event from a character under num wins, otherwise a talk check
			// runs, and other types that neither triggered nor talked save their lift state.
			if (result == 99)
			{
				result = 0;
				int talked = 0;
				int hit_chr = this.squ_hit_chk(app, num, (int)app.gchr_object_x[num], (int)app.gchr_object_y[num], 2);
				if (hit_chr == (int)app.worp_chr_idx)
				{
					hit_chr = -1;
				}
				// The warp character, characters 0 and 1, and move type 5 never count as a landing
				// hit.
				if (hit_chr < 2 || (hit_chr != -1 && (int)app.gchr_move_type[hit_chr] == 5))
				{
					hit_chr = -1;
				}
				// A single hit character with facing 127 counts only when chr_succes_chk returns
				// nonzero.
				if (hit_chr != -1 && (app.squ_hit_cnt > 1 || (int)app.gchr_muki[hit_chr] != 127 || this.chr_succes_chk(app, num, hit_chr, 0) != 0))
				{
					// A nonzero floor check at the landing spot cancels the event.
					if (this.map_floor_chk(app, num, (int)app.gchr_object_x[num], (int)app.gchr_object_y[num], (int)app.gchr_muki[num], 2) != 0)
					{
						hit_chr = -1;
					}
					else
					{
						if ((int)app.gchr_char_type[num] == 1)
						{
							app.scr_hensu[264] = 4;
						}
						// scr_hensu[262] passes num to the event and is cleared again when no
						// event starts.
						app.scr_hensu[262] = (short)num;
						if (this.Scr_event_go_chk(app, (short)hit_chr))
						{
							result = 2;
						}
						else
						{
							app.scr_hensu[262] = 0;
						}
					}
				}
				else
				{
					int dir_chr;
					// hit_chr is -1 here or a character of index 2 and up; -1 takes the secondary
					// character's facing, any other value takes the controlled character's.
					if (hit_chr <= 1)
					{
						dir_chr = (int)app.ply_sub_num;
					}
					else
					{
						dir_chr = (int)app.plyIdx;
					}
					app.gchr_move_muki[num] = app.gchr_muki[dir_chr];
					// lif_thw_flg is set only for the duration of the talk_chk call.
					app.lif_thw_flg = 1;
					hit_chr = this.talk_chk(app, num, (short)((int)app.gchr_x[num]), (short)((int)app.gchr_y[num]), (sbyte)((int)app.gchr_muki[dir_chr]), 3);
					app.lif_thw_flg = 0;
					if (hit_chr >= 0 && hit_chr <= (int)app.atrWlk[3] && (int)app.gchr_char_type[num] != 1)
					{
						if (num == 1)
						{
							this.ply_efe_draw_clr(app);
							app.map_name_pha = 0;
						}
						talked = 1;
					}
				}
				if (act_done != 9 && (int)app.gchr_char_type[num] != 0 && talked == 0)
				{
					this.chr_lift_save(app, (int)app.scr_hensu[460], (int)app.scr_hensu[461], num, 1);
				}
			}
			return result;
		}
	}
	/// <summary>
	/// Finishes num's action: clears the speeds, mode, gchr_flg bit 64 and warp walk state, and
	/// releases the acting character slot.
	/// </summary>
	private void ply_act_end(gameSystem.GameLib app, int num) {
		this.shared_data.syswindow_key_on_wait += 2;
		if (num == app.plyIdx)
		{
			if ((app.scr_hensu[4084] & 16) != 0)
			{
				app.joy_wait = 3L;
			}
			// For the controlled character clears bits 16 and 32; for others bits 4, 8 and 1024,
			// plus 32 above index 2.
			app.scr_hensu[4084] &= -49;
		}
		else
		{
			app.scr_hensu[4084] &= -1037;
			if (num > 2)
			{
				app.scr_hensu[4084] &= -33;
			}
			app.ply_act_num = -1;
		}
		app.gchr_spd_x[num] = (app.gchr_spd_y[num] = 0);
		this.chr_height_set(app, num);
		// After either arc mode the fairies are reset, and the regrouping phase is armed when they
		// are lined up.
		if (app.ply_act_flg == 6 || app.ply_act_flg == 7)
		{
			this.fairy_init(app);
			if (app.fairy_narabi[0] >= 0)
			{
				app.scr_flg[74] = 1;
			}
		}
		app.gchr_flg[num] &= -65;
		app.ply_act_flg = -1;
		app.worpWalkOld = (app.worpWalk = 0);
	}
	/// <summary>
	/// Hands control to the other of characters 0 and 1; does nothing while scr_hensu[466] is
	/// nonzero.
	/// </summary>
	private void ply_main_chg(gameSystem.GameLib app) {
		int hp_idx = (int)app.scr_hensu[430 + app.plyIdx];
		if (app.scr_hensu[466] == 0)
		{
			// On different maps with continue_flg 0, only the game phase changes to 12 and the
			// swap waits.
			if (app.continue_flg == 0 && (int)app.scr_hensu[3890] != (int)app.scr_hensu[3891])
			{
				app.gamPha = 12;
				app.continue_flg = 2;
				return;
			}
			app.scr_hensu[3890 + app.plyIdx] = (short)(((int)app.scr_hensu[460] & 63) << 2 | (int)app.scr_hensu[461]);
			if (hp_idx >= 0 && hp_idx < 2)
			{
				app.scr_hensu[3878 + hp_idx] = app.gchr_hp[(int)app.plyIdx];
			}
			app.scr_hensu[3874 + app.plyIdx] = app.gchr_object_x[(int)app.plyIdx];
			app.scr_hensu[3876 + app.plyIdx] = app.gchr_object_y[(int)app.plyIdx];
			// Different saved maps for the two characters request a warp to the secondary
			// character's map.
			if ((int)app.scr_hensu[3890] != (int)app.scr_hensu[3891])
			{
				app.scr_hensu[257] = 6;
				app.worpMap = (int)app.scr_hensu[3890 + app.ply_sub_num];
				app.continue_flg = 2;
				app.ply_chg_flg = 1;
				app.ply_sub_mov_flg = 0;
			}
			// Without bit 2 the two characters trade places and facings, so the view stays at the
			// same spot.
			if ((app.scr_hensu[4084] & 2) == 0)
			{
				int old_x = (int)app.gchr_object_x[0];
				int old_y = (int)app.gchr_object_y[0];
				app.gchr_x[0] = (app.gchr_object_x[0] = (app.gchr_old_x[0] = app.gchr_object_x[1]));
				app.gchr_y[0] = (app.gchr_object_y[0] = (app.gchr_old_y[0] = app.gchr_object_y[1]));
				app.gchr_x[1] = (app.gchr_object_x[1] = (app.gchr_old_x[1] = (short)old_x));
				app.gchr_y[1] = (app.gchr_object_y[1] = (app.gchr_old_y[1] = (short)old_y));
				int old_muki = (int)app.gchr_muki[(int)app.plyIdx];
				app.gchr_muki[(int)app.plyIdx] = (app.gchr_move_muki[(int)app.plyIdx] = app.gchr_muki[(int)app.ply_sub_num]);
				app.gchr_muki[(int)app.ply_sub_num] = (app.gchr_move_muki[(int)app.ply_sub_num] = (sbyte)old_muki);
				this.chr_height_set(app, (int)app.ply_sub_num);
				app.ply_fmov_x[0] = (int)app.gchr_x[0] * 65536;
				app.ply_fmov_y[0] = (int)app.gchr_y[0] * 65536;
				app.ply_fmov_muki[0] = (sbyte)((int)app.gchr_muki[0]);
			}
			else
			{
				app.gchr_muki[(int)app.plyIdx] = 3;
			}
			app.gchr_spd[(int)app.ply_sub_num] = (short)(60 / (int)gameSystem.cel_move_cnt);
			// scr_hensu[4085] toggles 0/1: the old value becomes the secondary index and the new
			// one the controlled index.
			app.ply_sub_num = (sbyte)app.scr_hensu[4085];
			app.scr_hensu[4085] = (short)((int)(app.scr_hensu[4085] + 1) & 1);
			if (app.scr_hensu[451] == 0)
			{
				app.scr_hensu[452] = app.scr_hensu[4085];
			}
			else
			{
				// Finds the slot among scr_hensu[452..453] holding the new secondary; if neither
				// slot already holds the new controlled index, that slot, or slot 0, receives it.
				int slot_idx = -1;
				int i;
				for (i = 0; i < 2; i++)
				{
					if (app.scr_hensu[452 + i] == (int)app.ply_sub_num)
					{
						slot_idx = i;
					}
					else if (app.scr_hensu[452 + i] == app.scr_hensu[4085])
					{
						break;
					}
				}
				if (i == 2)
				{
					if (slot_idx == -1)
					{
						slot_idx = 0;
					}
					app.scr_hensu[452 + slot_idx] = app.scr_hensu[4085];
				}
			}
			this.gctrl_char_view_change(app, app.scr_hensu[4085]);
			app.cptDrw |= 2;
			app.plyIdx = (sbyte)app.scr_hensu[4085];
			app.mag_atk_cnt = 0;
			app.not_mag_cnt = 0;
			app.ply_hit_mst = 0;
			app.ply_jmp_cnt = 0;
			// If either saved position lies outside the scroll area, the next scroll is
			// reinitialised.
			int in_area0 = this.scroll_area_chk(app, (int)app.scr_hensu[3874], (int)app.scr_hensu[3876]);
			int in_area1 = this.scroll_area_chk(app, (int)app.scr_hensu[3875], (int)app.scr_hensu[3877]);
			if (in_area0 == 0 || in_area1 == 0)
			{
				app.next_sroll_init = 3;
			}
		}
	}
	/// <summary>
	/// Returns 1 inside the half-open rectangle, min inclusive and max exclusive, else 0.
	/// </summary>
	private int scroll_area_chk(gameSystem.GameLib app, int x, int y) {
		if (x >= app.scr_min_x && x < app.scr_max_x && y >= app.scr_min_y && y < app.scr_max_y)
		{
			return 1;
		}
		return 0;
	}
	private void ply_npc_init(gameSystem.GameLib app) {
		app.ply_npc_num = 0;
		app.ply_npc_img = 0;
		app.ply_npc_muki = 3;
	}
	/// <summary>
	/// Returns ply_npc_num only when it is positive and ply_npc_img equals a positive
	/// scr_hensu[3867], else 0.
	/// </summary>
	private int ply_npc_get(gameSystem.GameLib app) {
		int result = 0;
		if (app.scr_hensu[3867] > 0 && (int)app.ply_npc_num > 0 && app.scr_hensu[3867] == (int)app.ply_npc_img)
		{
			return (int)app.ply_npc_num;
		}
		return result;
	}
	/// <summary>
	/// Same test as ply_npc_get, returned as 1 or 0.
	/// </summary>
	private int ply_npc_chk(gameSystem.GameLib app) {
		int result = 0;
		if (app.scr_hensu[3867] > 0 && (int)app.ply_npc_num > 0 && app.scr_hensu[3867] == (int)app.ply_npc_img)
		{
			result = 1;
		}
		return result;
	}
	/// <summary>
	/// Also requires bit 2 of scr_hensu[4084] to be clear, unless character 0 is controlled.
	/// </summary>
	private int ply_npc_act_chk(gameSystem.GameLib app) {
		int result = 0;
		int num = this.ply_npc_get(app);
		if (num > 0 && ((app.scr_hensu[4084] & 2) == 0 || app.plyIdx == 0))
		{
			result = 1;
		}
		return result;
	}
	/// <summary>
	/// Distance between the centres of two characters' boxes, half sizes rounded down; mod 0 uses
	/// sub_dis_get and any other mod sub_dis_get_light.
	/// </summary>
	private int chr_dis_get(gameSystem.GameLib app, int num1, int num2, int mod) {
		int num3 = (int)app.gchr_object_x[num1] + app.gchr_atr_size_x[num1] / 2;
		int num4 = (int)app.gchr_object_y[num1] + app.gchr_atr_size_y[num1] / 2;
		int result;
		if (mod == 0)
		{
			result = sub_dis_get(app, num3, num4, (int)app.gchr_object_x[num2] + app.gchr_atr_size_x[num2] / 2, (int)app.gchr_object_y[num2] + app.gchr_atr_size_y[num2] / 2);
		}
		else
		{
			result = sub_dis_get_light(app, num3, num4, (int)app.gchr_object_x[num2] + app.gchr_atr_size_x[num2] / 2, (int)app.gchr_object_y[num2] + app.gchr_atr_size_y[num2] / 2);
		}
		return result;
	}
}

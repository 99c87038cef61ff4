/*
 * Applies one status change to the combatant at index tag, with flg choosing which. For flg 4 to 7
 * it passes fixed arguments to para_chg_dat_set and sets ply_stat_draw_flg. For flg 9 to 13 and 15
 * it calls btl_status_set, then reads app.attack_hit_flg, which is cleared on entry. Only on a hit
 * does it set a status counter, fill app.efe_pos and request an effect at that position.
 * btl_skl_act_cha_get returns the head of the action queue.
 */
#define CROSS_FADE_ANIMATION

using UnityEngine;



public partial class gameSystem
{
		/// <summary>
		/// Reads index 0 of btl_act_que_tbl, so the table needs at least one element or the access
		/// throws.
		/// </summary>
		private int btl_skl_act_cha_get(gameSystem.GameLib app)
		{
				int result = app.btl_act_que_tbl[0];
				return result;
		}

		/// <summary>
		/// tag indexes the per-combatant arrays and is passed to effect_request2 as tag + 1. A flg
		/// value with no branch changes nothing except clearing attack_hit_flg.
		/// </summary>
		private void kyoutuu_stat_set(gameSystem.GameLib app, int tag, int flg, int num, int rnd, int wait, int miss_flg)
		{
				int pos_mode = 0;
				bool already = false;
				// Cleared first so a flag left from an earlier call cannot trigger the counter and
				// effect below; only the btl_status_set call in this run sets the outcome.
				app.attack_hit_flg = false;
				if (flg == 4) {
						// kanzen is -25 whichever way the following check goes, and both arms of
						// the btl_com_dat test pass identical arguments, so flg 4 always sends 4,
						// 5, 5, 15, -25.
						int kanzen = -25;
						if (!app.btl_esc_flg && tag >= app.btl_ply_max) {
								kanzen = -25;
						}
						if (app.btl_com_dat == 8) {
								this.para_chg_dat_set(app, tag, num, wait, 4, 5, 5, 15, kanzen, miss_flg);
						} else {
								this.para_chg_dat_set(app, tag, num, wait, 4, 5, 5, 15, kanzen, miss_flg);
						}
						// Each of the flg 4 to 7 branches sets this flag after its parameter
						// change, whether or not anything hit.
						app.ply_stat_draw_flg = 1;
				} else if (flg == 7) {
						int kanzen = -25;
						if (!app.btl_esc_flg && tag >= app.btl_ply_max) {
								kanzen = -25;
						}
						if (app.btl_com_dat == 8) {
								this.para_chg_dat_set(app, tag, num, wait, 7, 5, 5, 18, kanzen, miss_flg);
						} else {
								this.para_chg_dat_set(app, tag, num, wait, 7, 5, 5, 18, kanzen, miss_flg);
						}
						app.ply_stat_draw_flg = 1;
				} else if (flg == 6) {
						int kanzen = -25;
						if (!app.btl_esc_flg && tag >= app.btl_ply_max) {
								kanzen = -25;
						}
						if (app.btl_com_dat == 8) {
								this.para_chg_dat_set(app, tag, num, wait, 6, 5, 5, 17, kanzen, miss_flg);
						} else {
								this.para_chg_dat_set(app, tag, num, wait, 6, 5, 5, 17, kanzen, miss_flg);
						}
						app.ply_stat_draw_flg = 1;
				} else if (flg == 5) {
						int kanzen = -25;
						if (!app.btl_esc_flg && tag >= app.btl_ply_max) {
								kanzen = -25;
						}
						if (app.btl_com_dat == 8) {
								this.para_chg_dat_set(app, tag, num, wait, 5, 5, 5, 16, kanzen, miss_flg);
						} else {
								this.para_chg_dat_set(app, tag, num, wait, 5, 5, 5, 16, kanzen, miss_flg);
						}
						app.ply_stat_draw_flg = 1;
				} else if (flg == 11) {
						this.btl_status_set(app, tag, flg, rnd);
						if (app.attack_hit_flg) {
								// Hit branches keep this order: efe_pos_set fills app.efe_pos
								// before effect_request2 reads elements 0 to 2.
								this.stat_counter_set(app, tag, 4, 3, 3);
								this.efe_pos_set(app, tag, pos_mode);
								this.effect_request2(70, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], tag + 1, wait, this.btl_efe_size_get(app, tag), new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 0f), 1);
						}
				} else if (flg == 15) {
						this.btl_status_set(app, tag, flg, rnd);
						if (app.attack_hit_flg) {
								this.stat_counter_set(app, tag, 5, 3, 3);
								this.efe_pos_set(app, tag, pos_mode);
								this.effect_request2(82, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], tag + 1, wait, this.btl_efe_size_get(app, tag), new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 0f), 1);
						}
				} else if (flg == 13) {
						// The 8192 bit is checked before btl_status_set runs, because that call
						// may change the target's status.
						if (this.btl_stat_chk(app, tag, 8192) != 0) {
								already = true;
						}
						this.btl_status_set(app, tag, flg, rnd);
						if (app.attack_hit_flg) {
								if (!already) {
										// Added only when the target lacked the 8192 bit before
										// this call.
										app.btl_chr_flg[tag] |= 134217728;
								}
								this.stat_counter_set(app, tag, 32, 3, 3);
								this.efe_pos_set(app, tag, pos_mode);
								this.effect_request2(71, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], tag + 1, wait, this.btl_efe_size_get(app, tag), new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 0f), 1);
								// Unlike the flag above, this bit is set on every hit, whatever
								// already holds.
								app.btl_chr_stat[tag] |= 262144;
						}
				} else if (flg == 10) {
						this.btl_status_set(app, tag, flg, rnd);
						if (app.attack_hit_flg) {
								// Counter choice: btl_com_dat 8 gives (2, 3, 3); otherwise rnd 200
								// with num 0 gives (2, 2, 2); any other case gives (2, 3, 3).
								if (app.btl_com_dat == 8) {
										this.stat_counter_set(app, tag, 2, 3, 3);
								} else if (rnd == 200) {
										if (num == 0) {
												this.stat_counter_set(app, tag, 2, 2, 2);
										} else {
												this.stat_counter_set(app, tag, 2, 3, 3);
										}
								} else {
										this.stat_counter_set(app, tag, 2, 3, 3);
								}
								this.efe_pos_set(app, tag, pos_mode);
								this.effect_request2(70, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], tag + 1, wait, this.btl_efe_size_get(app, tag), new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 0f), 1);
						}
				} else if (flg == 12) {
						this.btl_status_set(app, tag, flg, rnd);
						if (app.attack_hit_flg) {
								// With rnd 200 and btl_esc_flg set, the counter becomes (6, 99,
								// 99); every other hit gets (6, 3, 3).
								if (rnd == 200) {
										if (app.btl_esc_flg) {
												this.stat_counter_set(app, tag, 6, 99, 99);
										} else {
												this.stat_counter_set(app, tag, 6, 3, 3);
										}
								} else {
										this.stat_counter_set(app, tag, 6, 3, 3);
								}
								this.efe_pos_set(app, tag, pos_mode);
								this.effect_request2(69, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], tag + 1, wait, this.btl_efe_size_get(app, tag), new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 0f), 1);
						}
				} else if (flg == 9) {
						// Uses counter type 1 but the same effect id, 69, as flg 12.
						this.btl_status_set(app, tag, flg, rnd);
						if (app.attack_hit_flg) {
								this.stat_counter_set(app, tag, 1, 3, 3);
								this.efe_pos_set(app, tag, pos_mode);
								this.effect_request2(69, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], tag + 1, wait, this.btl_efe_size_get(app, tag), new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 0f), 1);
						}
				}
		}
}

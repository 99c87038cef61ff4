/*
 * Runs one frame of a scripted character's behaviour: `gchr_think` first advances whatever is
 * still in progress, then, once the character is idle, reads the next entry of its movement
 * script. In-progress work can be walking toward the target cell, spinning, cycling the angle,
 * pulsing, a jump arc, a height offset, or an alpha or blend fade. Script entries and fade state
 * live in the `move_*` arrays of `app`, indexed by the slot that `move_chr_chk` returns.
 * Per-character state lives in the `gchr_*` arrays indexed by `num`. `move_char_exec_chk` and
 * `move_char_exec` keep an active fade running frame by frame and mark the character as busy
 * meanwhile.
 */
using UnityEngine;

public partial class gameSystem {

	/// <summary>
	/// Returns what `gchr_move_add` reported this frame, or 0 when nothing ran. Returns 2 when a
	/// push ends on another character and `Scr_event_go_chk` starts an event.
	/// </summary>
	private int gchr_think(gameSystem.GameLib app, int num, int flg) {
		int delta;
		int holdFrame;
		int viewIdx;
		int moved;
		int playerDistance;
		int moveIdx;
		// `idle` stays 1 when nothing is in progress, so the script step below can run; the busy
		// branch clears it and only resets it when its work has settled.
		int idle = 1;
		// `moveIdx` is -1 when the character has no script slot, and every script step below is
		// skipped in that case.
		moveIdx = this.move_chr_chk(app, num);
		app.gchr_bef_x[num] = app.gchr_x[num];
		app.gchr_bef_y[num] = app.gchr_y[num];
		moved = 0;

		playerDistance = this.sub_dis_get(app, app.gchr_x[num], app.gchr_y[num], app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx]);
		// The character counts as busy while any of these holds: it is off its target cell, a jump
		// or height offset is pending, it is pulsing, spinning or cycling its angle, or a fade is
		// running.
		if (app.gchr_x[num] != app.gchr_object_x[num] || app.gchr_y[num] != app.gchr_object_y[num] || app.gchr_old_z[num] != 0 || app.gchr_add_pru_cnt[num] != 0 || app.gchr_rot_add[num] != 0 || app.gchr_ang_idx[num] != 0 || this.move_char_exec_chk(app, moveIdx, num) != 0 || app.gchr_add_z[num] != 0) {
			idle = 0;
			moved = this.gchr_move_add(app, num);
			app.gchr_stp_cnt[num] = 0;
			if (num == app.plyIdx) {
				if (moved != 0) {
					if (!this.Scr_lock_chk(app)) {
						if (app.scr_msg_wait == 0) {
							// The player's automatic facing is cleared only on frames that really
							// moved, with no script lock or message wait, and with these direction
							// settings and the select-direction key triggered.
							if (app.sys_save[KEY_DIR_ANA_ALL2] != 0) {
								if (app.sys_save[KEY_DIR_14] > 1) {
									if ((app.joyTrg & _KEY_DIR_SELECT) != 0L) {
										app.jidou_muki = -1;
									}
								}
							}
						}
					}
				}
			}

			// A pushed character that has reached its target is treated as idle at once, so the
			// push-end handling below runs in this same frame.
			if (app.pshChr == num) {
				if (app.gchr_x[num] == app.gchr_object_x[num]) {
					if (app.gchr_y[num] == app.gchr_object_y[num]) {
						this.sp_chr_hensu_set(app, num);
						idle = 1;
					}
				}
			}

			// `gchr_add_pru` alternates between 3 and 0, and the count drops on frames that start
			// at 0. Example: count 2 with pru 3 gives 0, then count 1 with 3, then 0, then count 0
			// with 0. Flag 4096 freezes the pulse.
			if (app.gchr_add_pru_cnt[num] != 0) {
				if ((app.gchr_flg[num] & 4096) == 0) {
					if (app.gchr_add_pru[num] == 0) {
						app.gchr_add_pru_cnt[num]--;
						if (app.gchr_add_pru_cnt[num] == 0) {
							app.gchr_add_pru[num] = 0;
						} else {
							app.gchr_add_pru[num] = 3;
						}
					} else {
						app.gchr_add_pru[num] = 0;
					}
				}
			}

			// Rotation modes 1 and 3 turn with -1 and the others turn with +1.
			if (app.gchr_rot_add[num] != 0) {
				delta = 1;
				if (app.gchr_rot_add[num] == 1 || app.gchr_rot_add[num] == 3) {
					delta = -1;
				}

				holdFrame = 0;
				// With a nonzero `gchr_rot_add_frame` N, the counter holds the facing for N-1
				// frames and turns on the Nth. Example: N=4 turns once every 4 frames.
				if (app.gchr_rot_add_frame[num] != 0) {
					holdFrame = 1;
					app.gchr_rot_add_frame_add[num]++;
					if (app.gchr_rot_add_frame_add[num] >= app.gchr_rot_add_frame[num]) {
						holdFrame = 0;
						app.gchr_rot_add_frame_add[num] = 0;
					}
				}

				if (holdFrame == 0) {
					app.gchr_muki[num] = (sbyte) (app.gchr_muki[num] + delta);
				}
				// The `& 3` keeps facing in 0..3: 3+1 gives 0, and 0-1 gives -1, which masks to 3.
				app.gchr_muki[num] = sbyte.Parse((3 & app.gchr_muki[num]) + "");
				if (app.gchr_talk_flg[num] != -1) {
					app.gchr_talk_flg[num] = app.gchr_muki[num];
				}

				// Modes below 3 stop once the target facing is reached; modes 3 and up keep
				// spinning until a script entry changes them.
				if (app.gchr_muki[num] == app.gchr_rot_muki[num]) {
					if (app.gchr_rot_add[num] < 3) {
						app.gchr_rot_add[num] = 0;
						app.gchr_rot_add_frame[num] = 0;
					}
				}
			}

			// Angle index 1 steps +1 and index 2 steps -1. Each return to angle 0 uses up one
			// turn. Example: a count of 2 going +1 runs 1,2,3,0,1,2,3,0 and then stops.
			if (app.gchr_ang_idx[num] != 0) {
				delta = 1;
				if (app.gchr_ang_idx[num] != 1) {
					delta = -1;
				}

				app.gchr_ang[num] = sbyte.Parse(((app.gchr_ang[num] + delta) & 3) + "");
				if (app.gchr_ang[num] == 0) {
					app.gchr_ang_cnt[num]--;
					if (app.gchr_ang_cnt[num] <= 0) {
						app.gchr_ang_idx[num] = 0;
					}
				}
			}

			// Advances an alpha or blend fade, if one is running, before the height handling
			// below.
			this.move_char_exec(app, moveIdx, num);
			// `gchr_old_z` packs the jump as table index times 10 plus jumps left. Example: 23
			// means `pyon_spd_tbl[2]` with 3 hops. The sign bit of `gchr_flg` pauses the jump.
			if (app.gchr_old_z[num] != 0 && (app.gchr_flg[num] & int.MinValue) == 0) {
				int jumpIdx = app.gchr_old_z[num] / 10;
				int jumpLeft = app.gchr_old_z[num] % 10;
				int stepFrame = 0;
				// The jump advances only when the frame counter is 0, so with `gchr_rot_add_frame`
				// N it takes one physics step every N frames.
				if (app.gchr_rot_add_frame_add[num] == 0) {
					stepFrame = 1;
				}

				app.gchr_rot_add_frame_add[num]++;
				if (app.gchr_rot_add_frame_add[num] >= app.gchr_rot_add_frame[num]) {
					app.gchr_rot_add_frame_add[num] = 0;
				}
				if (stepFrame != 0) {
					// A nonzero `gchr_bef_z` spins the character once per jump step: value 1 turns
					// -1, any other value turns +1.
					if (app.gchr_bef_z[num] != 0) {
						delta = 1;
						if (app.gchr_bef_z[num] == 1) {
							delta = -1;
						}

						app.gchr_muki[num] = (sbyte) (app.gchr_muki[num] + delta);
						app.gchr_muki[num] = sbyte.Parse((3 & app.gchr_muki[num]) + "");
					}

					// `gchr_object_z` acts as vertical speed. Each step subtracts the table's
					// gravity from it and adds it to height `gchr_z`.
					app.gchr_object_z[num] -= this.pyon_spd_tbl[jumpIdx][1];
					app.gchr_z[num] += app.gchr_object_z[num];
					// On landing, height is clamped to 0 and one hop is used up. Remaining hops
					// relaunch with the stored start speed; the last hop clears the packed value
					// to 0, which ends the jump.
					if (app.gchr_z[num] <= 0) {
						app.gchr_z[num] = 0;
						jumpLeft = jumpLeft - 1;
						if (jumpLeft > 0) {
							app.gchr_object_z[num] = app.gchr_make_z[num];
						} else {
							jumpIdx = jumpLeft = 0;
							app.gchr_rot_add_frame_add[num] = 0;
						}
						app.gchr_old_z[num] = jumpIdx * 10 + jumpLeft;
					}
				}
			} else if (app.gchr_add_z[num] != 0) {
				// Moves `gchr_z` by `gchr_add_zspd` per frame until `gchr_add_z` is used up.
				// Example: 10 with speed 4 gives steps of 4, 4 and then 2, because the last step
				// would overshoot and is cut to the remainder.
				int restZ = app.gchr_add_z[num] - app.gchr_add_zspd[num];
				int stepZ = app.gchr_add_zspd[num];
				if (stepZ > 0 && restZ < 0) {
					stepZ = app.gchr_add_z[num];
					restZ = 0;
				} else if (stepZ < 0 && restZ > 0) {
					stepZ = app.gchr_add_z[num];
					restZ = 0;
				}

				app.gchr_z[num] += stepZ;
				app.gchr_add_z[num] = restZ;
			} else if (moveIdx != -1 && app.gchr_x[num] == app.gchr_object_x[num] && app.gchr_y[num] == app.gchr_object_y[num] && app.gchr_add_pru_cnt[num] == 0) {
				if (app.gchr_rot_add[num] == 0 || app.gchr_rot_add[num] >= 3) {
					if (app.gchr_ang_idx[num] == 0) {
						int yukaIdx = this.mov_yuka_ctrl_idx_get(app, num);
						if (yukaIdx != -1) {
							// On a moving floor that has shifted, the current script entry's
							// position is rewritten to the character's target so the script
							// follows the floor.
							if (app.mov_yuka_x[yukaIdx] != 0 || app.mov_yuka_y[yukaIdx] != 0) {
								app.move_pos_x[moveIdx][app.move_pos_idx[moveIdx]] = app.gchr_object_x[num];
								app.move_pos_y[moveIdx][app.move_pos_idx[moveIdx]] = app.gchr_object_y[num];
							}
						}

						if (this.move_char_exec_chk(app, moveIdx, num) == 0) {
							idle = 1;
						}
					}
				}
			}

			if (num == app.plyIdx) {
				if (app.gchr_x[num] == app.gchr_object_x[num]) {
					if (app.gchr_y[num] == app.gchr_object_y[num]) {
						// Encounters are checked only once the player stands on the target cell
						// and is not on a moving floor.
						if (this.mov_yuka_chk(app, app.plyIdx) == 0) {
							this.encounter_chk(app);
						}
					}
				}
			}
		}

		// The script step runs only when idle and `gchr_flg` bit 2 is clear.
		if (!(idle == 0 || ((app.gchr_flg[num] & 2) != 0))) {
			// Move types in this range restart a walk in `gchr_move_muki` on each idle frame.
			if (app.gchr_move_type[num] >= 10 && app.gchr_move_type[num] <= KEY_DIR_SC_DN) {
				this.gctrl_gchr_move(app, num, app.gchr_move_muki[num], 60, 1, app.gchr_spd[num], 60);
			}

			if (app.pshChr == num) {
				if (app.gchr_muki[num] == 1) {
					app.gchr_muki[num] = 0;
				}
				app.pshChr = -1;
				// When a push ends, a character found at the target cell may start an event.
				// `scr_hensu[264]` receives 5 plus the image offset from 117 for special types 5
				// and 6, and 3 otherwise. `scr_hensu[262]` receives the pusher.
				int targetIdx = this.chr_idx_search(app, num, app.gchr_object_x[num], app.gchr_object_y[num], 0);
				if (targetIdx != -1) {
					app.scr_flg[10] = 2;
					if (app.gchr_spc[num] == 5 || app.gchr_spc[num] == 6) {
						int imageOfs = app.gchr_image_num[num] - 117;
						app.scr_hensu[264] = (short) (5 + imageOfs);
					} else {
						app.scr_hensu[264] = 3;
					}
					app.scr_hensu[262] = (short) num;
					if (this.Scr_event_go_chk(app, (short) targetIdx)) {
						return 2;
					}
				}
			}
			// -513 equals ~512, so this clears only bit 512 of the flags.
			app.gchr_flg[num] &= -513;
			if (moveIdx != -1) {
				if (this.mov_yuka_chk(app, num) == 0) {
					// `move_wait_time` holds the script for that many idle frames before the next
					// entry is read.
					if (app.move_wait_time[moveIdx] > 0) {
						app.move_wait_time[moveIdx]--;
					} else {
						if (app.move_pos_idx[moveIdx] < app.move_pos_cnt[moveIdx]) {
							int changed = 0;
							int repeat;
							int waitValue;
							int blendTime;
							int efeParamA;
							int efeParamB;
							// Entries with wait -1 only start a fade and are consumed at once. If
							// they run past the last entry, the frame ends without the
							// end-of-script handling.
							while (true) {
								repeat = 0;
								waitValue = app.move_wait[moveIdx][app.move_pos_idx[moveIdx]];
								if (waitValue == -1) {
									repeat = 1;
									app.gchr_fuk[num] = app.move_alpha[moveIdx][app.move_pos_idx[moveIdx]];
									app.gchr_fuk_mode[num] = -4;
									app.gchr_fuk_move_cnt[num] = KEY_DIR_SC_UP;
									app.gchr_fuk_life_time[num] = app.move_alpha_time[moveIdx][app.move_pos_idx[moveIdx]];
									app.move_pos_idx[moveIdx]++;
									if (app.move_pos_idx[moveIdx] >= app.move_pos_cnt[moveIdx]) {
										repeat = 0;
									}
								}
								if (repeat == 0) { break; }
							}
							if (app.move_pos_idx[moveIdx] >= app.move_pos_cnt[moveIdx]) {
								return moved;
							}

							// The entry's position becomes the new target, which `gchr_move_add`
							// walks toward on later frames.
							app.gchr_object_x[num] = app.move_pos_x[moveIdx][app.move_pos_idx[moveIdx]];
							app.gchr_object_y[num] = app.move_pos_y[moveIdx][app.move_pos_idx[moveIdx]];
							if (num == app.plyIdx) {
								app.ply_old_x = app.gchr_object_x[num];
								app.ply_old_y = app.gchr_object_y[num];
							}
							if (app.gchr_object_x[num] != app.gchr_x[num] || app.gchr_object_y[num] != app.gchr_y[num]) {
								this.msg_bust_clr_flg = 1;
							}

							// A jump entry teleports the character. It clears the draw offsets,
							// saves for the player unless `scr_hensu[422]` is set, and refreshes
							// the view and map name.
							if (app.move_jmp[moveIdx][app.move_pos_idx[moveIdx]] != 0) {
								app.gchr_x[num] = app.move_pos_x[moveIdx][app.move_pos_idx[moveIdx]];
								app.gchr_y[num] = app.move_pos_y[moveIdx][app.move_pos_idx[moveIdx]];
								app.gchr_ofy_tim[num] = 0;
								app.gchr_ofy[num] = app.gchr_ofs_x[num] = app.gchr_ofs_y[num] = 0;
								this.gctrl_play_pos_set(app, num);
								if (num == app.plyIdx) {
									if (app.scr_hensu[422] == 0) {
										app.q_save_flg = true;
									}
								}

								viewIdx = this.v2_chr_view_chk(app, num);
								if (viewIdx != -1) {
									// Leaving the view's bounds clears `scr_flg[KEY_DIR_SC_DN]`
									// before the view is switched.
									if (app.v2_scr_min_x[viewIdx] > app.gchr_x[num] || app.v2_scr_max_x[viewIdx] < app.gchr_x[num] || app.v2_scr_min_y[viewIdx] > app.gchr_y[num] || app.v2_scr_max_y[viewIdx] < app.gchr_y[num]) {
										app.scr_flg[KEY_DIR_SC_DN] = 0;
									}

									this.char_view_change(app, num);
									changed = 1;
								}

								if (num == app.plyIdx) {
									this.map_name_idx2_reset(app);
								}
							}
							app.gchr_spd[num] = app.move_spd[moveIdx][app.move_pos_idx[moveIdx]];
							app.gchr_ang[num] = app.move_ang[moveIdx][app.move_pos_idx[moveIdx]];
							// Facing from the script applies unless flag 128 is set, and bit 8 of
							// `gchr_flg2` overrides that block. The value 127 means "face the new
							// target" and is ignored when the character already stands there.
							if ((app.gchr_flg[num] & 128) == 0 || (app.gchr_flg2[num] & 8) != 0) {
								if (app.move_muki[moveIdx][app.move_pos_idx[moveIdx]] == 127) {
									if (app.gchr_x[num] != app.move_pos_x[moveIdx][app.move_pos_idx[moveIdx]] || app.gchr_y[num] != app.move_pos_y[moveIdx][app.move_pos_idx[moveIdx]]) {
										int direction = this.ptn_sub_deg_get(app, app.gchr_x[num], app.gchr_y[num], app.gchr_object_x[num], app.gchr_object_y[num], app.gchr_muki[num]);
										app.gchr_muki[num] = (sbyte) direction;
										if (app.gchr_talk_flg[num] != -1) {
											app.gchr_talk_flg[num] = app.gchr_muki[num];
										}
										this.gctrl_play_muki_set(app, num);
										changed = 1;
									}
								} else {
									app.gchr_muki[num] = app.move_muki[moveIdx][app.move_pos_idx[moveIdx]];
									if (app.gchr_talk_flg[num] != -1) {
										app.gchr_talk_flg[num] = app.gchr_muki[num];
									}

									this.gctrl_play_muki_set(app, num);
									changed = 1;
								}
							}
							// `changed` records whether this entry started anything visible; it
							// feeds the auto-kill check at the end.
							app.move_wait_time[moveIdx] = app.move_wait[moveIdx][app.move_pos_idx[moveIdx]];
							if (app.move_flg_set[moveIdx][app.move_pos_idx[moveIdx]] != 0) {
								app.gchr_flg[num] |= app.move_flg_set[moveIdx][app.move_pos_idx[moveIdx]];
								// When the added flags include `KEY_DIR_18`, `set_hit_atr` is
								// called with false for the character's old area.
								if ((app.move_flg_set[moveIdx][app.move_pos_idx[moveIdx]] & KEY_DIR_18) != 0) {
									this.set_hit_atr(app, app.gchr_old_x[num], app.gchr_old_y[num], app.gchr_atr_size_x[num], app.gchr_atr_size_y[num], false);
									changed = 1;
								}
							}
							if (app.move_flg_clr[moveIdx][app.move_pos_idx[moveIdx]] != 0) {
								app.gchr_flg[num] &= ~app.move_flg_clr[moveIdx][app.move_pos_idx[moveIdx]];
								changed = 1;
							}
							// A hop count starts a jump. Start speed comes from column 0 of the
							// table, and the spin frame rate defaults to 1.
							if (app.move_pyon_cnt[moveIdx][app.move_pos_idx[moveIdx]] != 0) {
								app.gchr_old_z[num] = app.move_pyon_cnt[moveIdx][app.move_pos_idx[moveIdx]];
								int pyonIdx = app.gchr_old_z[num] / 10;
								app.gchr_object_z[num] = app.gchr_make_z[num] = this.pyon_spd_tbl[pyonIdx][0];
								app.gchr_bef_z[num] = app.move_pyon_rot[moveIdx][app.move_pos_idx[moveIdx]];
								app.gchr_rot_add_frame[num] = 1;
								app.gchr_rot_add_frame_add[num] = 0;
								if (app.move_pyon_rot_frame[moveIdx][app.move_pos_idx[moveIdx]] != 0) {
									app.gchr_rot_add_frame[num] = app.move_pyon_rot_frame[moveIdx][app.move_pos_idx[moveIdx]];
								}

								changed = 1;
							} else {
								// Without hops, a rotation value 1..4 starts spinning and value 5
								// only resets the spin. Either way the character faces its talk
								// direction when it has one.
								if (app.move_pyon_rot[moveIdx][app.move_pos_idx[moveIdx]] != 0) {
									if (app.move_pyon_rot[moveIdx][app.move_pos_idx[moveIdx]] != 5) {
										app.gchr_rot_add[num] = app.move_pyon_rot[moveIdx][app.move_pos_idx[moveIdx]];
									} else {
										app.gchr_rot_add[num] = 0;
									}

									if (app.gchr_talk_flg[num] != -1) {
										app.gchr_rot_muki[num] = app.gchr_talk_flg[num];
										app.gchr_muki[num] = app.gchr_talk_flg[num];
									} else {
										app.gchr_rot_muki[num] = app.gchr_muki[num];
									}

									app.gchr_rot_add_frame[num] = 0;
									if (app.move_pyon_rot_frame[moveIdx][app.move_pos_idx[moveIdx]] != 0) {
										app.gchr_rot_add_frame[num] = app.move_pyon_rot_frame[moveIdx][app.move_pos_idx[moveIdx]];
										// Presetting the counter to the frame count makes the
										// first hold check reach N on its first frame.
										app.gchr_rot_add_frame_add[num] = app.gchr_rot_add_frame[num];
									}

									changed = 1;
								}
							}

							if (app.move_draw_ofx[moveIdx][app.move_pos_idx[moveIdx]] != 0) {
								app.gchr_ofs_x[num] += app.move_draw_ofx[moveIdx][app.move_pos_idx[moveIdx]];
								changed = 1;
							}

							if (app.move_draw_ofy[moveIdx][app.move_pos_idx[moveIdx]] != 0) {
								app.gchr_ofs_y[num] += app.move_draw_ofy[moveIdx][app.move_pos_idx[moveIdx]];
								changed = 1;
							}

							if (app.move_ang_cnt[moveIdx][app.move_pos_idx[moveIdx]] != 0) {
								app.gchr_ang_cnt[num] = app.move_ang_cnt[moveIdx][app.move_pos_idx[moveIdx]];
								app.gchr_ang_idx[num] = 1;
								if (app.move_ang[moveIdx][app.move_pos_idx[moveIdx]] == 3) {
									app.gchr_ang_idx[num] = 2;
								}
								app.gchr_ang[num] = 0;
								changed = 1;
							}

							if (app.move_pru_cnt[moveIdx][app.move_pos_idx[moveIdx]] != 0) {
								app.gchr_add_pru_cnt[num] = app.move_pru_cnt[moveIdx][app.move_pos_idx[moveIdx]];
								app.gchr_add_pru[num] = 3;
								changed = 1;
							}

							// Alpha -1 means no change, and a time of 0 or less sets it instantly.
							// Otherwise both ends are shifted into fixed point and the speed is
							// the difference divided by the time. Example: a difference of 100
							// over 10 frames gives 10 per frame, shifted.
							if (app.move_alpha[moveIdx][app.move_pos_idx[moveIdx]] != -1) {
								sbyte alpha = app.move_alpha[moveIdx][app.move_pos_idx[moveIdx]];
								sbyte alphaTime = app.move_alpha_time[moveIdx][app.move_pos_idx[moveIdx]];
								app.move_alpha_spd[moveIdx] = 0;
								if (alphaTime <= 0) {
									app.gchr_alpha[num] = alpha;
								} else {
									if (app.gchr_alpha[num] != alpha) {
										app.move_alpha_obj[moveIdx] = alpha << KEY_DIR_SC_UP;
										app.move_alpha_now[moveIdx] = app.gchr_alpha[num] << KEY_DIR_SC_UP;
										app.move_alpha_spd[moveIdx] = (app.move_alpha_obj[moveIdx] - app.move_alpha_now[moveIdx]) / alphaTime;
										changed = 1;
									}
								}
							}

							// A blend fade uses the same fixed-point scheme from the current count
							// to the entry's count. The blend number is applied when the fade
							// runs, or at once if time is 0 or less.
							if (app.move_blend_add[moveIdx][app.move_pos_idx[moveIdx]] != -1) {
								app.move_blend_add_base[moveIdx] = app.move_blend_add[moveIdx][app.move_pos_idx[moveIdx]];
								blendTime = app.move_blend_add_time[moveIdx][app.move_pos_idx[moveIdx]];
								app.move_blend_add_cnt_max[moveIdx] = app.move_blend_add_cnt[moveIdx][app.move_pos_idx[moveIdx]] << KEY_DIR_SC_UP;
								app.move_blend_add_cnt_now[moveIdx] = 0;
								app.move_blend_add_spd[moveIdx] = 0;
								if (blendTime <= 0) {
									app.gchr_blend_add_cnt[num] = app.move_blend_add_cnt[moveIdx][app.move_pos_idx[moveIdx]];
									app.gchr_blend_add_num[num] = app.move_blend_add[moveIdx][app.move_pos_idx[moveIdx]];
								} else {
									app.move_blend_add_cnt_now[moveIdx] = app.gchr_blend_add_cnt[num] << KEY_DIR_SC_UP;
									app.move_blend_add_spd[moveIdx] = (app.move_blend_add_cnt_max[moveIdx] - (app.gchr_blend_add_cnt[num] << KEY_DIR_SC_UP)) / blendTime;
									changed = 1;
								}
							}

							// A nonzero height queues a gradual z offset handled in the branch
							// above.
							if (app.move_pos_z[moveIdx][app.move_pos_idx[moveIdx]] != 0) {
								app.gchr_add_z[num] = app.move_pos_z[moveIdx][app.move_pos_idx[moveIdx]];
								app.gchr_add_zspd[num] = app.move_zspd[moveIdx][app.move_pos_idx[moveIdx]];
								changed = 1;
							}

							// Effects are skipped while `scr_flg[136]` is 2. Effect types
							// `KEY_DIR_3`, `KEY_DIR_SC_UP` and 11 pack extra parameter bytes into
							// the two arguments, and other types pass bytes 2 and 3 alone.
							if ((app.move_efe_para[moveIdx][app.move_pos_idx[moveIdx]][0] != 0) && app.scr_flg[136] != 2) {
								if ((app.move_efe_para[moveIdx][app.move_pos_idx[moveIdx]][0] & 255) == KEY_DIR_3) {
									efeParamB = (app.move_efe_para[moveIdx][app.move_pos_idx[moveIdx]][6] & 255) << KEY_DIR_2 | (app.move_efe_para[moveIdx][app.move_pos_idx[moveIdx]][5] & 255) << 8 | app.move_efe_para[moveIdx][app.move_pos_idx[moveIdx]][3] & 255;
									efeParamA = app.move_efe_para[moveIdx][app.move_pos_idx[moveIdx]][2] & 255;
								} else if ((app.move_efe_para[moveIdx][app.move_pos_idx[moveIdx]][0] & 255) == KEY_DIR_SC_UP || (app.move_efe_para[moveIdx][app.move_pos_idx[moveIdx]][0] & 255) == 11) {
									efeParamB = app.move_efe_para[moveIdx][app.move_pos_idx[moveIdx]][3] & 255 | (app.move_efe_para[moveIdx][app.move_pos_idx[moveIdx]][6] & 255) << 8;
									efeParamA = app.move_efe_para[moveIdx][app.move_pos_idx[moveIdx]][2] & 255 | (app.move_efe_para[moveIdx][app.move_pos_idx[moveIdx]][5] & 255) << 8;
								} else {
									efeParamB = app.move_efe_para[moveIdx][app.move_pos_idx[moveIdx]][3] & 255;
									efeParamA = app.move_efe_para[moveIdx][app.move_pos_idx[moveIdx]][2] & 255;
								}

								this.efe_set(app, app.move_efe_para[moveIdx][app.move_pos_idx[moveIdx]][0] & 255, app.move_efe_para[moveIdx][app.move_pos_idx[moveIdx]][1] & 255, efeParamA, efeParamB, app.move_efe_para[moveIdx][app.move_pos_idx[moveIdx]][4] & 255);
							}

							// Sound parameter 99 means "no sound".
							if (app.move_snd_para[moveIdx][app.move_pos_idx[moveIdx]][0] != 99) {
								this.scr_snd_req(app, app.move_snd_para[moveIdx][app.move_pos_idx[moveIdx]][0] & 255, app.move_snd_para[moveIdx][app.move_pos_idx[moveIdx]][1] & 255);
							}

							if (app.move_kubifuri_cnt[moveIdx][app.move_pos_idx[moveIdx]] > 0) {
								app.gchr_image_num[num] = app.move_kubifuri_img[moveIdx][app.move_pos_idx[moveIdx]];
								app.gchr_kubifuri_cnt[num] = app.move_kubifuri_cnt[moveIdx][app.move_pos_idx[moveIdx]];
								app.gchr_kubifuri_wait[num] = app.move_kubifuri_wait[moveIdx][app.move_pos_idx[moveIdx]];
							}

							int i = 0;
							// Each entry carries exactly one flag set, one variable set and one
							// command slot, so these loops run once.
							for (; i < 1; i = i + 1) {
								if (app.move_fset_para[moveIdx][app.move_pos_idx[moveIdx]][i][0] != -1) {
									this.scr_flg_set(app, app.move_fset_para[moveIdx][app.move_pos_idx[moveIdx]][i][0], app.move_fset_para[moveIdx][app.move_pos_idx[moveIdx]][i][1]);
								}

								if (app.move_hset_para[moveIdx][app.move_pos_idx[moveIdx]][i][0] != -1) {
									this.scr_hensu_set(app, app.move_hset_para[moveIdx][app.move_pos_idx[moveIdx]][i][0], app.move_hset_para[moveIdx][app.move_pos_idx[moveIdx]][i][1]);
								}
							}

							i = 0;
							for (; i < 1; i = i + 1) {
								// Command 86 is the only one handled here and sets vibration time.
								if (app.move_cmd_para[moveIdx][app.move_pos_idx[moveIdx]][i][0] != 86) {
									continue;
								}

								this.vib_time_set(app, app.move_cmd_para[moveIdx][app.move_pos_idx[moveIdx]][i][1]);
							}

							app.move_pos_idx[moveIdx]++;
							// A non-looping script whose last entry started nothing, set no wait
							// and leaves the character on its target frees the slot at once.
							if (changed == 0 && app.move_lop_flg[moveIdx] == 0 && app.move_wait_time[moveIdx] == 0) {
								if (app.move_pos_idx[moveIdx] >= app.move_pos_cnt[moveIdx]) {
									if (app.gchr_object_x[num] == app.gchr_x[num]) {
										if (app.gchr_object_y[num] == app.gchr_y[num]) {
											this.move_chr_kill(app, num);
										}
									}
								}
							}
						} else {
							// Past the last entry, a looping script restarts at entry 0, and a
							// non-looping one frees its slot.
							if (app.move_lop_flg[moveIdx] != 0) {
								app.move_pos_idx[moveIdx] = 0;
							} else {
								this.move_chr_kill(app, num);
							}
						}
					}
				}
			}
		}

		return moved;
	}

	/// <summary>
	/// Returns 1 while an alpha or blend fade is in progress for the slot, else 0. This keeps
	/// `gchr_think` in its busy branch until the fade ends.
	/// </summary>
	private int move_char_exec_chk(gameSystem.GameLib app, int moveChrIdx, int num) {
		int result = 0;
		if (moveChrIdx != -1) {
			if (app.move_alpha_spd[moveChrIdx] != 0) {
				result = 1;
			} else if (app.move_blend_add_spd[moveChrIdx] != 0) {
				result = 1;
			}
		}

		return result;
	}

	/// <summary>
	/// Alpha takes priority: a blend fade only advances after any alpha fade has finished.
	/// </summary>
	private void move_char_exec(gameSystem.GameLib app, int moveChrIdx, int num) {
		if (moveChrIdx != -1) {
			if (app.move_alpha_spd[moveChrIdx] != 0) {
				app.move_alpha_now[moveChrIdx] += app.move_alpha_spd[moveChrIdx];
				// The fixed-point value is clamped at its goal and the speed is zeroed, which ends
				// the fade even if the step overshoots.
				if ((app.move_alpha_spd[moveChrIdx] < 0 && app.move_alpha_now[moveChrIdx] <= app.move_alpha_obj[moveChrIdx]) || (app.move_alpha_spd[moveChrIdx] > 0 && app.move_alpha_now[moveChrIdx] >= app.move_alpha_obj[moveChrIdx])) {
					app.move_alpha_now[moveChrIdx] = app.move_alpha_obj[moveChrIdx];
					app.move_alpha_spd[moveChrIdx] = 0;
				}
				// Dividing by 4096 turns the fixed-point value back into the character's alpha.
				app.gchr_alpha[num] = (sbyte) (app.move_alpha_now[moveChrIdx] / 4096.0f);
			} else {
				if (app.move_blend_add_spd[moveChrIdx] != 0) {
					app.move_blend_add_cnt_now[moveChrIdx] += app.move_blend_add_spd[moveChrIdx];
					if ((app.move_blend_add_spd[moveChrIdx] < 0 && app.move_blend_add_cnt_now[moveChrIdx] <= app.move_blend_add_cnt_max[moveChrIdx]) || (app.move_blend_add_spd[moveChrIdx] > 0 && app.move_blend_add_cnt_now[moveChrIdx] >= app.move_blend_add_cnt_max[moveChrIdx])) {
						app.move_blend_add_cnt_now[moveChrIdx] = app.move_blend_add_cnt_max[moveChrIdx];
						app.move_blend_add_spd[moveChrIdx] = 0;
					}

					// The blend count is converted back the same way, and the entry's blend number
					// is reapplied each frame of the fade.
					app.gchr_blend_add_cnt[num] = (sbyte) (app.move_blend_add_cnt_now[moveChrIdx] / 4096.0f);
					app.gchr_blend_add_num[num] = app.move_blend_add_base[moveChrIdx];
				}
			}
		}
	}
}

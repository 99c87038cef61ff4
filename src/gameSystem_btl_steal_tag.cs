/*
 * Resolves the battle actions that pick and act on targets: steal skills taking monster items,
 * normal attacks with their follower animations and extra-damage rolls, staggered per-target
 * request delays, and a yes/no check on the selected command. All state lives on the shared
 * GameLib app and is read and written directly, so results reach other code through its fields:
 * steal_msg and steal_item_no indexed by steal_msg_idx, the hit flags indexed by combatant slot,
 * and the btl_req_wait_time delays. The same three-part test (btl_auto_flg_chg_chk_flg clear,
 * sys_save[22] at least 1, btl_auto_flg clear) recurs throughout and chooses between staggered
 * visual effects and the quicker variant. The reset helpers clear the 12-slot tables that the
 * setters only partly write.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Xml.Serialization;

public partial class gameSystem
{
	/// <summary>
	/// Runs one steal or receive skill against combatant idx, making up to three attempts, and
	/// writes one message slot per attempt. Each attempt can take at most one of the monster's
	/// three item slots (monster_dat_tbl columns 16, 17 and 18). steal_end_chk keeps a slot from
	/// being taken twice, and steal_item_set records the item it takes.
	/// </summary>
	private void skill_steal_set(GameLib app, int idx, int mode)
	{
		// Base success chance per attempt, as a percentage compared against srnd % 100; several
		// skill-table cases below raise it to 100.
		int rate = 80;
		int slot2_border = 95;
		int rare = 0;
		int stolen_item;
		// Passed as the last argument of effect_request2. Once item_steal_efe_req_flg is already
		// set it drops to 0 and stays 0 for the rest of this call.
		int mo_flg = 1;
		// Columns 12 and 13 of the skill row select the rare-slot bias and the steal pattern;
		// steal modes 2, 3 and 4 are handled specially below.
		int rare_bias = skill_data_tbl[app.skillIdxSta][12];
		int steal_mode = skill_data_tbl[app.skillIdxSta][13];
		// Declared outside the attempt loop, so in modes other than 3 and 4 a force set on one
		// attempt also applies to every later one.
		bool force2 = false;
		bool force3 = false;
		bool receive = false;
		// Skill 116 behaves as a receive, which changes only the wording of the messages.
		if (app.skillIdxSta == 116) {
			receive = true;
		}
		int attempts = 1;
		if (skill_data_tbl[app.skillIdxSta][3] == 261) {
			// The % binds before the +, so the index is 1211 plus the queued actor value modulo 3,
			// not (1211 + actor) % 3.
			if (app.scr_hensu[1211 + app.btl_act_que_tbl[0] % 3] == skill_data_tbl[app.skillIdxSta][14]) {
				rate = 100;
			}
		} else if (skill_data_tbl[app.skillIdxSta][14] == 99) {
			rate = 100;
		}
		// Modes 3 and 4 guarantee success, and their attempt counts match the fixed slot order
		// assigned per attempt below.
		if (steal_mode == 4) {
			attempts = 3;
			rate = 100;
		} else if (steal_mode == 3) {
			rate = 100;
			attempts = 2;
		}
		// When column 3 equals 2, the attempt count comes from column 12 and rare_bias is cleared, so
		// there is no extra bias toward the rarer slots.
		if (skill_data_tbl[app.skillIdxSta][3] == 2) {
			attempts = skill_data_tbl[app.skillIdxSta][12];
			rare_bias = 0;
		}
		// stolen_item is reset for each attempt, but rare keeps the slot level of the last
		// successful take.
		for (int i = 0; i < attempts; i++) {
			stolen_item = -1;
			// At most 16 message slots exist; once they are full, the remaining attempts do
			// nothing.
			if (app.steal_msg_idx < 16) {
				// Only targets at or above btl_ply_max are monsters; idx - btl_ply_max is their
				// row in monster_dat_tbl and steal_end_chk.
				if (idx >= app.btl_ply_max) {
					// Goes ahead only while at least one of the three slots has not been taken
					// yet.
					if (!app.steal_end_chk[idx - app.btl_ply_max][0] || !app.steal_end_chk[idx - app.btl_ply_max][1] || !app.steal_end_chk[idx - app.btl_ply_max][2]) {
						if (srnd(app) % 100 < rate) {
							// Drawn before the bias rolls, so the bias can only add forces and
							// never changes roll itself.
							int roll = srnd(app) % 100;
							// rare_bias 1 gives a 25% push to the second slot. rare_bias 2 gives 15% to the
							// third slot, then a fresh 25% roll for the second.
							if (rare_bias == 1) {
								if (srnd(app) % 100 < 25) {
									force2 = true;
								}
							} else if (rare_bias == 2) {
								if (srnd(app) % 100 < 15) {
									force3 = true;
								} else if (srnd(app) % 100 < 25) {
									force2 = true;
								}
							}
							if (steal_mode == 2) {
								force2 = true;
							}
							else if (steal_mode == 3) {
								// Mode 3 clears any bias forces: attempt 0 takes the second slot
								// and attempt 1 the third.
								force2 = (force3 = false);
								if (i == 0) {
									force2 = true;
								} else {
									force3 = true;
								}
							} else if (steal_mode == 4) {
								// Mode 4 takes one slot per attempt in order. roll = 0 sends
								// attempt 0 to the first slot, then attempts 1 and 2 force the
								// second and third.
								force2 = (force3 = false);
								if (i == 0) {
									roll = 0;
								} else if (i == 1) {
									force2 = true;
								} else if (i == 2) {
									force3 = true;
								}
							}
							// -1 means nothing taken; the check after the slot branches reads it
							// to choose between steal_item_set and a failure message.
							app.steal_item_no[app.steal_msg_idx] = -1;
							if (app.item_steal_efe_req_flg) {
								mo_flg = 0;
							}
							// The 0-99 roll splits 80 to the first slot, 15 to the second (below
							// slot2_border = 95) and 5 to the third. force2 forces the second slot, force3
							// the third, and steal_mode == 0 always takes the first.
							if ((roll < 80 || steal_mode == 0) && !force2 && !force3) {
								// When the chosen slot is already taken or holds -1, nothing is
								// taken and there is no fallback to another slot. For example,
								// roll 87 with no force picks the second slot, and if that slot is
								// empty the attempt fails.
								if (!app.steal_end_chk[idx - app.btl_ply_max][0] && app.monster_dat_tbl[idx - app.btl_ply_max][16] != -1) {
									app.steal_item_no[app.steal_msg_idx] = (short)app.monster_dat_tbl[idx - app.btl_ply_max][16];
									stolen_item = app.steal_item_no[app.steal_msg_idx];
									app.steal_end_chk[idx - app.btl_ply_max][0] = true;
									rare = 0;
									efe_pos_set(app, idx, 0);
									// The first-slot effect starts with a delay of 0, while the
									// other two slots stagger by i * 5, so attempt 2 of mode 4
									// starts its effect 10 later.
									effect_request2(drop_item_efe_no_get(app, app.monster_dat_tbl[idx - app.btl_ply_max][16], 0), app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], idx + 1, 0, btl_efe_size_get(app, idx), tag_pos_vec_get(app, idx), tag_pos_vec_get(app, idx), mo_flg);
									// Set only on the final attempt, so earlier attempts in the
									// same call still pass the mo_flg value they began with.
									if (i == attempts - 1) {
										app.item_steal_efe_req_flg = true;
									}
									if (app.btl_auto_flg) {
										app.item_drop_efe_req_flg = true;
									}
								}
							} else if ((roll < slot2_border || force2) && !force3) {
								// Reached for rolls 80 to 94, or with force2 when force3 is clear;
								// force3 always wins over force2.
								if (!app.steal_end_chk[idx - app.btl_ply_max][1] && app.monster_dat_tbl[idx - app.btl_ply_max][17] != -1) {
									app.steal_item_no[app.steal_msg_idx] = (short)app.monster_dat_tbl[idx - app.btl_ply_max][17];
									stolen_item = app.steal_item_no[app.steal_msg_idx];
									app.steal_end_chk[idx - app.btl_ply_max][1] = true;
									rare = 1;
									efe_pos_set(app, idx, 0);
									effect_request2(drop_item_efe_no_get(app, app.monster_dat_tbl[idx - app.btl_ply_max][17], 1), app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], idx + 1, i * 5, btl_efe_size_get(app, idx), tag_pos_vec_get(app, idx), tag_pos_vec_get(app, idx), mo_flg);
									if (i == attempts - 1) {
										app.item_steal_efe_req_flg = true;
									}
									if (app.btl_auto_flg) {
										app.item_drop_efe_req_flg = true;
									}
								}
							} else if (!app.steal_end_chk[idx - app.btl_ply_max][2] && app.monster_dat_tbl[idx - app.btl_ply_max][18] != -1) {
								app.steal_item_no[app.steal_msg_idx] = (short)app.monster_dat_tbl[idx - app.btl_ply_max][18];
								stolen_item = app.steal_item_no[app.steal_msg_idx];
								app.steal_end_chk[idx - app.btl_ply_max][2] = true;
								rare = 2;
								efe_pos_set(app, idx, 0);
								effect_request2(drop_item_efe_no_get(app, app.monster_dat_tbl[idx - app.btl_ply_max][18], 2), app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], idx + 1, i * 5, btl_efe_size_get(app, idx), tag_pos_vec_get(app, idx), tag_pos_vec_get(app, idx), mo_flg);
								if (i == attempts - 1) {
									app.item_steal_efe_req_flg = true;
								}
								if (app.btl_auto_flg) {
									app.item_drop_efe_req_flg = true;
								}
							}
							// A taken item is handed to steal_item_set together with its slot
							// level and the receive flag.
							if (app.steal_item_no[app.steal_msg_idx] != -1) {
								steal_item_set(app, app.steal_item_no[app.steal_msg_idx], idx, rare, receive);
							} else if (steal_mode != 4 && steal_mode != 3) {
								// Failure after a successful rate roll. Modes 3 and 4 always
								// report nothing to steal. Other modes report nothing only when
								// all three monster slots are -1, and otherwise report a failed
								// steal.
								if (app.monster_dat_tbl[idx - app.btl_ply_max][16] == -1 && app.monster_dat_tbl[idx - app.btl_ply_max][17] == -1 && app.monster_dat_tbl[idx - app.btl_ply_max][18] == -1) {
									if (gameSystem.japan) {
										if (!receive) {
											app.steal_msg[app.steal_msg_idx] = $"{emy_name_get(app, idx)}は盗める物がない";
										} else {
											app.steal_msg[app.steal_msg_idx] = $"{emy_name_get(app, idx)}は貰える物がない";
										}
									} else if (!receive) {
										app.steal_msg[app.steal_msg_idx] = $"{emy_name_get(app, idx)} has no items to steal...";
									} else {
										app.steal_msg[app.steal_msg_idx] = $"{emy_name_get(app, idx)} has no items to get...";
									}
								} else if (gameSystem.japan) {
									if (!receive) {
										app.steal_msg[app.steal_msg_idx] = $"{emy_name_get(app, idx)}から盗めなかった";
									} else {
										app.steal_msg[app.steal_msg_idx] = $"{emy_name_get(app, idx)}から貰えなかった";
									}
								} else if (!receive) {
									app.steal_msg[app.steal_msg_idx] = $"Could not steal from {emy_name_get(app, idx)}...";
								} else {
									app.steal_msg[app.steal_msg_idx] = $"{emy_name_get(app, idx)} has no items to get...";
								}
							} else if (gameSystem.japan) {
								if (!receive) {
									app.steal_msg[app.steal_msg_idx] = $"{emy_name_get(app, idx)}は盗める物がない";
								} else {
									app.steal_msg[app.steal_msg_idx] = $"{emy_name_get(app, idx)}は貰える物がない";
								}
							} else if (!receive) {
								app.steal_msg[app.steal_msg_idx] = $"{emy_name_get(app, idx)} has no items to steal...";
							} else {
								app.steal_msg[app.steal_msg_idx] = $"{emy_name_get(app, idx)} has no items to get...";
							}
						} else if (app.monster_dat_tbl[idx - app.btl_ply_max][16] == -1 && app.monster_dat_tbl[idx - app.btl_ply_max][17] == -1 && app.monster_dat_tbl[idx - app.btl_ply_max][18] == -1) {
							// A failed rate roll on a monster with all three slots at -1 marks
							// every slot as taken, so later steals from it skip straight to the
							// nothing-to-steal message.
							app.steal_end_chk[idx - app.btl_ply_max][0] = true;
							app.steal_end_chk[idx - app.btl_ply_max][1] = true;
							app.steal_end_chk[idx - app.btl_ply_max][2] = true;
							if (gameSystem.japan) {
								if (!receive) {
									app.steal_msg[app.steal_msg_idx] = $"{emy_name_get(app, idx)}は盗める物がない";
								} else {
									app.steal_msg[app.steal_msg_idx] = $"{emy_name_get(app, idx)}は貰える物がない";
								}
							} else if (!receive) {
								app.steal_msg[app.steal_msg_idx] = $"{emy_name_get(app, idx)} has no items to steal...";
							} else {
								app.steal_msg[app.steal_msg_idx] = $"{emy_name_get(app, idx)} has no items to get...";
							}
						} else if (gameSystem.japan) {
							if (!receive) {
								app.steal_msg[app.steal_msg_idx] = $"{emy_name_get(app, idx)}から盗めなかった";
							} else {
								app.steal_msg[app.steal_msg_idx] = $"{emy_name_get(app, idx)}から貰えなかった";
							}
						} else if (!receive) {
							app.steal_msg[app.steal_msg_idx] = $"Could not steal from {emy_name_get(app, idx)}...";
						} else {
							app.steal_msg[app.steal_msg_idx] = $"{emy_name_get(app, idx)} has no items to get...";
						}
					} else if (gameSystem.japan) {
						// Every slot has already been taken.
						if (!receive) {
							app.steal_msg[app.steal_msg_idx] = $"{emy_name_get(app, idx)}は盗める物がない";
						} else {
							app.steal_msg[app.steal_msg_idx] = $"{emy_name_get(app, idx)}は貰える物がない";
						}
					} else if (!receive) {
						app.steal_msg[app.steal_msg_idx] = $"{emy_name_get(app, idx)} has no items to steal...";
					} else {
						app.steal_msg[app.steal_msg_idx] = $"{emy_name_get(app, idx)} has no items to get...";
					}
				}
				// Advances once per attempt whatever the outcome, including when idx is not a
				// monster and no message was written.
				app.steal_msg_idx++;
				// With equipment effect 171 on the actor, an item taken by this attempt is added
				// again with its own message. stolen_item stays -1 unless something was taken.
				if (mode == 1 && stolen_item != -1 && soubi_kouka_chk(app, app.btl_act_que_tbl[0], 171) != 0) {
					steal_item_set(app, stolen_item, idx, rare, receive);
					app.steal_msg_idx++;
				}
			}
		}
	}

	private void nor_atk_flg_reset(GameLib app)
	{
		// Clears the hit and critical flags for all 12 combatant slots; nor_atk_tag_set writes
		// only the hit flags of the targets it attacks.
		for (int i = 0; i < 12; i++) {
			app.nor_atk_hit_flg[i] = false;
			app.nor_atk_cri_flg[i] = false;
		}
	}

	/// <summary>
	/// Sets the targets of a normal attack, queues the actor and follower animations, then rolls
	/// hit and extra damage for each target. It returns tag_idx unchanged. nor_atk_num must be at
	/// least 1 on entry, because followers are stored at index nor_atk_num - 1 before it is
	/// incremented.
	/// </summary>
	private int nor_atk_tag_set(GameLib app, int act_chr_idx, int tag_idx)
	{
		bool tuika_dam = false;
		btl_target_reset(app);
		app.nor_atk_all_flg = false;
		// Weapon parameter 20 is the percent chance that the attack is flagged nor_atk_all_flg.
		if (srnd(app) % 100 < get_wep_param_chk(app, app.scr_hensu[1855 + app.scr_hensu[1211 + app.btl_act_que_tbl[0]]], 20)) {
			app.nor_atk_all_flg = true;
		}
		int tag_kind = 0;
		// Checks equipment range changes in the order 1, 0, 2, and the first non-zero check wins
		// (tag kind 12, 7 or 10); with none, kind 0 is passed to skl_target_set.
		if (atk_hani_chg_soubi_chk(app, app.btl_act_que_tbl[0], 1) != 0) {
			tag_kind = 12;
		} else if (atk_hani_chg_soubi_chk(app, app.btl_act_que_tbl[0], 0) != 0) {
			tag_kind = 7;
		} else if (atk_hani_chg_soubi_chk(app, app.btl_act_que_tbl[0], 2) != 0) {
			tag_kind = 10;
		}
		skl_target_set(app, tag_idx, tag_kind);
		// With more than one target slot, atk_btl_wait is cleared.
		if (app.tag_set_idx_max != 1) {
			app.atk_btl_wait = 0;
		}
		if (!app.btl_auto_flg_chg_chk_flg && app.sys_save[22] >= 1 && !app.btl_auto_flg) {
			btl_animation_req(app.scr_hensu[1211 + act_chr_idx], 5, 0.0f, 0, 0);
			for (int i = 0; i < 3; i++) {
				// Each party member has three follower object slots starting at index 33. Only
				// slots holding an object are animated and recorded in atk_nakama_idx.
				if (GSYS.cobj_data_obj[33 + app.scr_hensu[1211 + act_chr_idx] * 3 + i] != null) {
					// Followers start in turn: (i + 1) times 12 / ply_speed truncated, so at
					// ply_speed 1 the delays are 12, 24 and 36 frames.
					btl_animation_req2(app, app.scr_hensu[1211 + act_chr_idx] * 3 + i, 5, 0.0f, 0, (i + 1) * (int)(12.0f / ply_speed), 33);
					app.atk_nakama_idx[app.nor_atk_num - 1] = app.scr_hensu[4365 + app.scr_hensu[4455] * 9 + app.scr_hensu[1211 + act_chr_idx] * 3 + i];
					app.nor_atk_num++;
				}
			}
		} else {
			btl_animation_req(app.scr_hensu[1211 + act_chr_idx], 5, 0.0f, 0, 0);
			for (int j = 0; j < 3; j++) {
				if (GSYS.cobj_data_obj[33 + app.scr_hensu[1211 + act_chr_idx] * 3 + j] != null) {
					if (!app.btl_auto_flg) {
						// In this branch the step is 18 / ply_speed, and in auto battle the
						// followers start with no delay.
						btl_animation_req2(app, app.scr_hensu[1211 + act_chr_idx] * 3 + j, 5, 0.0f, 0, (j + 1) * (int)(18.0f / ply_speed), 33);
					} else {
						btl_animation_req2(app, app.scr_hensu[1211 + act_chr_idx] * 3 + j, 5, 0.0f, 0, 0, 33);
					}
					app.atk_nakama_idx[app.nor_atk_num - 1] = app.scr_hensu[4365 + app.scr_hensu[4455] * 9 + app.scr_hensu[1211 + act_chr_idx] * 3 + j];
					app.nor_atk_num++;
				}
			}
		}
		int tag_cnt = 0;
		for (int k = 0; k < app.tag_set_idx_max; k++) {
			// Empty target slots hold -1 and are skipped.
			if (app.btl_tag_set_tbl[k] != -1) {
				atk_hit_chk(app, act_chr_idx, app.btl_tag_set_tbl[k], 0);
				// attempt_hit_flg is shared state that atk_hit_chk overwrites, so it is copied
				// into this target's slot right after the call.
				app.nor_atk_hit_flg[app.btl_tag_set_tbl[k]] = app.attack_hit_flg;
				if (!app.btl_auto_flg_chg_chk_flg && app.sys_save[22] >= 1 && !app.btl_auto_flg) {
					app.battle_efe_idx = (short)btl_nor_atk_efe_set(app, act_chr_idx, app.btl_tag_set_tbl[k] + 1, 0, Vector3.zero, tag_cnt);
				} else {
					// The effect offset is -7 instead of 0 when the staggered display is off.
					app.battle_efe_idx = (short)btl_nor_atk_efe_set(app, act_chr_idx, app.btl_tag_set_tbl[k] + 1, -7, Vector3.zero, tag_cnt);
				}
				// tag_cnt counts only filled target slots, so -1 gaps do not shift effect order.
				tag_cnt++;
				if (app.nor_atk_hit_flg[app.btl_tag_set_tbl[k]]) {
					// Each extra-damage effect that fires pushes the next one 10 frames later. If
					// the rolls on weapon parameters 11 and 13 succeed, their effects start at 30
					// and 40.
					int tuika_wait = 0;
					tuika_dam = false;
					int wep_param_chk = get_wep_param_chk(app, app.scr_hensu[1855 + app.scr_hensu[1211 + act_chr_idx]], 11);
					// Four independent rolls on weapon parameters 11 to 14 set fa_tuika_dam_flg 1
					// to 4 even when no effect is shown.
					if (srnd(app) % 100 < wep_param_chk) {
						if (!app.btl_auto_flg_chg_chk_flg && app.sys_save[22] >= 1 && !app.btl_auto_flg) {
							efe_pos_set(app, app.btl_tag_set_tbl[k], 0);
							app.battle_efe_idx = (short)effect_request(32, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], app.btl_tag_set_tbl[k] + 1, 30, btl_efe_size_get(app, app.btl_tag_set_tbl[k]), tag_pos_vec_get(app, act_chr_idx), tag_pos_vec_get(app, app.btl_tag_set_tbl[k]), 0, 1);
						}
						app.fa_tuika_dam_flg[1] = true;
						tuika_dam = true;
						tuika_wait += 10;
					}
					wep_param_chk = get_wep_param_chk(app, app.scr_hensu[1855 + app.scr_hensu[1211 + act_chr_idx]], 12);
					if (srnd(app) % 100 < wep_param_chk) {
						if (!app.btl_auto_flg_chg_chk_flg && app.sys_save[22] >= 1 && !app.btl_auto_flg) {
							efe_pos_set(app, app.btl_tag_set_tbl[k], 0);
							app.battle_efe_idx = (short)effect_request(39, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], app.btl_tag_set_tbl[k] + 1, 30 + tuika_wait, btl_efe_size_get(app, app.btl_tag_set_tbl[k]), tag_pos_vec_get(app, act_chr_idx), tag_pos_vec_get(app, app.btl_tag_set_tbl[k]), 0, 1);
						}
						app.fa_tuika_dam_flg[2] = true;
						tuika_dam = true;
						tuika_wait += 10;
					}
					wep_param_chk = get_wep_param_chk(app, app.scr_hensu[1855 + app.scr_hensu[1211 + act_chr_idx]], 13);
					if (srnd(app) % 100 < wep_param_chk) {
						if (!app.btl_auto_flg_chg_chk_flg && app.sys_save[22] >= 1 && !app.btl_auto_flg) {
							efe_pos_set(app, app.btl_tag_set_tbl[k], 0);
							app.battle_efe_idx = (short)effect_request(44, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], app.btl_tag_set_tbl[k] + 1, 30 + tuika_wait, btl_efe_size_get(app, app.btl_tag_set_tbl[k]), tag_pos_vec_get(app, act_chr_idx), tag_pos_vec_get(app, app.btl_tag_set_tbl[k]), 0, 1);
						}
						app.fa_tuika_dam_flg[3] = true;
						tuika_dam = true;
						tuika_wait += 10;
					}
					wep_param_chk = get_wep_param_chk(app, app.scr_hensu[1855 + app.scr_hensu[1211 + act_chr_idx]], 14);
					if (srnd(app) % 100 < wep_param_chk) {
						if (!app.btl_auto_flg_chg_chk_flg && app.sys_save[22] >= 1 && !app.btl_auto_flg) {
							efe_pos_set(app, app.btl_tag_set_tbl[k], 0);
							app.battle_efe_idx = (short)effect_request(50, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], app.btl_tag_set_tbl[k] + 1, 30 + tuika_wait, btl_efe_size_get(app, app.btl_tag_set_tbl[k]), tag_pos_vec_get(app, act_chr_idx), tag_pos_vec_get(app, app.btl_tag_set_tbl[k]), 0, 1);
						}
						app.fa_tuika_dam_flg[4] = true;
						tuika_dam = true;
						tuika_wait += 10;
					}
					// The formation effect 6 chance has 1 subtracted before the roll, so a value
					// of 1 can never trigger; it sets flag 5 without adding to the wait.
					wep_param_chk = jinkei_kouka_chk(app, act_chr_idx, 6, 0);
					if (srnd(app) % 100 < wep_param_chk - 1) {
						if (!app.btl_auto_flg_chg_chk_flg && app.sys_save[22] >= 1 && !app.btl_auto_flg) {
							efe_pos_set(app, app.btl_tag_set_tbl[k], 0);
							app.battle_efe_idx = (short)effect_request(32, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], app.btl_tag_set_tbl[k] + 1, 30 + tuika_wait, btl_efe_size_get(app, app.btl_tag_set_tbl[k]), tag_pos_vec_get(app, act_chr_idx), tag_pos_vec_get(app, app.btl_tag_set_tbl[k]), 0, 1);
						}
						app.fa_tuika_dam_flg[5] = true;
						tuika_dam = true;
					}
					// At most one extra-damage log line per target, however many rolls succeeded.
					if (tuika_dam) {
						if (gameSystem.japan) {
							btl_msg_log_set2(app, "追加ダメージの効果発動！", 56);
						} else {
							btl_msg_log_set2(app, "Extra damage!", 56);
						}
					}
				}
			}
		}
		return tag_idx;
	}

	private void tag_req_wait_reset(GameLib app)
	{
		for (int i = 0; i < 12; i++) {
			// tag_req_wait_set writes delays only when its display check passes, so without this
			// reset older values would remain.
			app.btl_req_wait_time[i] = 0;
		}
	}

	/// <summary>
	/// Assigns staggered start delays to the targets on tag's side, in slot order, 6 apart: three
	/// targets get 0, 6 and 12.
	/// </summary>
	private void tag_req_wait_set(GameLib app, int tag)
	{
		if (!app.btl_auto_flg_chg_chk_flg && app.sys_save[22] >= 1 && !app.btl_auto_flg) {
			for (int i = 0; i < 12; i++) {
				app.btl_req_wait_time_chk[i] = false;
			}
			int sta_idx = 0;
			int end_idx = app.btl_ply_max;
			// Player side covers slots 0 up to btl_ply_max and enemy side covers slots 6 to 11.
			// Skills with column 4 equal to 14 extend the player-side range through slot 11.
			if (tag >= app.btl_ply_max) {
				sta_idx = 6;
				end_idx = 12;
			}
			if (skill_data_tbl[app.skillIdxSta][4] == 14) {
				end_idx = 12;
			}
			int wait = 0;
			for (int j = sta_idx; j < end_idx; j++) {
				int chr_idx = area_emy_idx_get(app, j);
				if (chr_idx == -1) {
					continue;
				}
				for (int k = 0; k < app.tag_set_idx_max; k++) {
					// The check table keeps one delay per character, even when area_emy_idx_get
					// maps several slots to it or it appears twice in the target table.
					if (app.btl_tag_set_tbl[k] == chr_idx && !app.btl_req_wait_time_chk[chr_idx]) {
						app.btl_req_wait_time[chr_idx] = (sbyte)wait;
						app.btl_req_wait_time_chk[chr_idx] = true;
						wait += 6;
						break;
					}
				}
			}
		}
	}

	/// <summary>
	/// Returns 1 by default and 0 when the selected item or skill matches one of the listed cases.
	/// Commands other than items (selBtl 5) and selBtl 1 or 99 always return 1.
	/// </summary>
	private int tag_emy_chr_chg_chk(GameLib app)
	{
		int result = 1;
		if (app.selBtl == 5) {
			// For items, any bit of the mask 0x400B0200 set in column 2 of the item's effect row
			// gives 0.
			if ((item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & 0x400B0200) != 0) {
				result = 0;
			}
		} else if (app.selBtl == 99 || app.selBtl == 1 || app.selBtl == 99) {
			if (app.skillIdxSta >= 18 && app.skillIdxSta < 21) {
				result = 0;
			} else {
				// Skills 0 to 17 with one of the listed column 4 values give 0 only while
				// living_chr_get(app, 0) is at most 1.
				if ((skill_data_tbl[app.skillIdxSta][4] == 13 || skill_data_tbl[app.skillIdxSta][4] == 15 || skill_data_tbl[app.skillIdxSta][4] == 11 || skill_data_tbl[app.skillIdxSta][4] == 8 || skill_data_tbl[app.skillIdxSta][4] == 6 || (skill_data_tbl[app.skillIdxSta][3] == 2 && skill_data_tbl[app.skillIdxSta][4] == 12) || (skill_data_tbl[app.skillIdxSta][3] == 1 && skill_data_tbl[app.skillIdxSta][4] == 12)) && living_chr_get(app, 0) <= 1 && app.skillIdxSta >= 0 && app.skillIdxSta < 18) {
					result = 0;
				} else if (skill_data_tbl[app.skillIdxSta][9] == 22 || skill_data_tbl[app.skillIdxSta][9] == 60 || skill_data_tbl[app.skillIdxSta][9] == 147 || skill_data_tbl[app.skillIdxSta][9] == 176 || skill_data_tbl[app.skillIdxSta][9] == 92 || skill_data_tbl[app.skillIdxSta][9] == 67 || skill_data_tbl[app.skillIdxSta][4] == 2 || skill_data_tbl[app.skillIdxSta][9] == 224 || skill_data_tbl[app.skillIdxSta][9] == 94 || skill_data_tbl[app.skillIdxSta][9] == 37 || skill_data_tbl[app.skillIdxSta][9] == 36 || skill_data_tbl[app.skillIdxSta][9] == 151) {
					result = 0;
				} else if (skill_data_tbl[app.skillIdxSta][4] == 4 || skill_data_tbl[app.skillIdxSta][4] == 6 || skill_data_tbl[app.skillIdxSta][4] == 5) {
					result = 0;
					for (int i = 0; i < app.btl_ply_max; i++) {
						if (app.btl_chr_pos[i] == 0 && app.btl_chr_hp[i] > 0) {
							result = 1;
							break;
						}
					}
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Returns 1 if mon_no appears in mon_no_tbl, otherwise 0; the search stops at the first match.
	/// </summary>
	private int death_cnt_add_mon_no_chk(int mon_no)
	{
		int result = 0;
		for (int i = 0; i < mon_no_tbl.Length; i++) {
			if (mon_no_tbl[i] == mon_no) {
				result = 1;
				break;
			}
		}
		return result;
	}


	/// <summary>
	/// Declared empty, so the search in death_cnt_add_mon_no_chk runs zero times and returns 0.
	/// </summary>
	private int[] mon_no_tbl = { };


}

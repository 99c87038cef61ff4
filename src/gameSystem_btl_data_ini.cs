/*
 * Resets the per-action battle state and provides battle helpers: damage display with overkill
 * tracking, group status ailments, bulk parameter changes, evasion checks and the defeat menu. All
 * state lives on the shared GameLib object, and btl_act_que_tbl[0] is the character about to act.
 * Slots below btl_ply_max are party members; higher slots are enemies, and enemy-only arrays are
 * indexed by slot minus btl_ply_max. While either bcombo_ply_flg or bcombo_ply_flg2 is set,
 * btl_data_ini keeps turn counters, combo counts and the damage tables that dam_draw_req_sub
 * accumulates into, so a continuing combo is not counted as a new turn.
 */
#undef xNET_DEBUG
#define xDEBUG
#undef JPN
#define xENG
#define APP

using UnityEngine;
using System;

public partial class gameSystem {

	/// <summary>
	/// Runs before each action. Bit 4 of the actor's btl_chr_flg and the two combo flags decide
	/// whether turn counters advance and which totals survive.
	/// </summary>
	private void btl_data_ini(GameLib app)
	{
		int idx;
		int i;

		// Restores the auto-battle flag from its kept copy, and calls btl_auto_motion_chg only
		// when the value actually changes.
		bool txt_flg = app.btl_auto_flg;
		app.btl_auto_flg = app.btl_auto_flg_keep;
		if (txt_flg != app.btl_auto_flg) {
			btl_auto_motion_chg(app);
		}

		app.trans_action_time = 0;
		app.trans_chg_flg = false;
		app.ret_btl_pha_idx = 0;

		app.skillIdxSta = 0;

		app.moji_time = 0;
		app.btl_moji_flg = 0;

		app.selBtl = 2;
		app.selBtlBk = 2;
		app.other_flg = 0;

		app.btlemyTime = 0;

		app.itemIdx = 0;
		app.itemIdxSta = 0;

		app.nor_atk_num = 1;

		// With bit 4 clear the action counts as a turn. With it set, turn counters stay as they
		// are, and combo counts reset only when a different character acts than last time.
		if ((app.btl_chr_flg[app.btl_act_que_tbl[0]] & 4) == 0) {
			if (!app.bcombo_ply_flg && !app.bcombo_ply_flg2) {
				app.btl_chr_turn[app.btl_act_que_tbl[0]]++;
				// Enemy actor: for btl_ply_max 4 and actor slot 6, btl_emy_no[2] is checked; if
				// death_cnt_add_mon_no_chk is nonzero, every enemy at 0 HP or below gains a death
				// turn.
				if (app.btl_act_que_tbl[0] >= app.btl_ply_max) {
					if (death_cnt_add_mon_no_chk(app.btl_emy_no[app.btl_act_que_tbl[0] - app.btl_ply_max]) != 0) {
						for (idx = app.btl_ply_max; idx < app.btl_chr_max; idx++) {
							if (app.btl_chr_hp[idx] <= 0)
								app.btl_chr_death_turn[idx - app.btl_ply_max]++;
						}
					}
				} else {
					// A party actor's gauge grows by 1 plus the equipment effect 103 bonus and the
					// formation bonus.
					tr_gauge_add(app, 1 + soubi_kouka_chk_sub(app, app.btl_act_que_tbl[0], 103, 1) + jinkei_kouka_chk(app, app.btl_act_que_tbl[0], KEY_DIR_5, 0), app.btl_act_que_tbl[0], 1);
				}

				app.btl_all_trun++;
				// The previous actor's damage total is compared here, before the reset below, and
				// is only recorded as a high score when that actor was a party member.
				if (app.keep_act_chr_idx < app.btl_ply_max && app.btl_high_total_dam2 < app.btl_total_dam2)
					app.btl_high_total_dam2 = app.btl_total_dam2;

				app.btl_total_dam2 = 0;
				app.cr_rnd_ofs = 0;
				app.skill_kasoku_num = 0;

				for (i = 0; i < 3; i++)
					app.atk_nakama_idx[i] = -1;
			}

			if (!app.skl_combo_num_flg && !app.bcombo_ply_flg && !app.bcombo_ply_flg2) {
				app.skl_combo_draw_num_sub = app.skl_combo_draw_num = app.skl_combo_num = 0;
			}
		} else {
			if (app.keep_act_chr_idx != app.btl_act_que_tbl[0]) {
				if (!app.skl_combo_num_flg && !app.bcombo_ply_flg && !app.bcombo_ply_flg2) {
					app.skl_combo_draw_num_sub = app.skl_combo_draw_num = app.skl_combo_num = 0;
				}
			}
		}

		if (app.btl_code_msg_draw_flg == true)
			btl_msg_log_clear(app);

		// Stored only after the comparisons above, so they see the previous actor rather than the
		// current one.
		app.keep_act_chr_idx = (sbyte)app.btl_act_que_tbl[0];

		for (idx = 0; idx < 6; idx++)
			app.renkei_atk_clr_flg[idx] = false;

		for (idx = 0; idx < 4; idx++) {
			app.fa_tuika_dam_flg2[idx, 0] = false;
			app.fa_tuika_dam_flg2[idx, 1] = false;
			app.fa_tuika_dam_flg2[idx, 2] = false;
			app.fa_tuika_dam_flg2[idx, 3] = false;
		}

		// The per-slot retry, drain and follow-up state is cleared for the first KEY_DIR_SC_UP
		// entries, so each of these arrays must be at least that long.
		for (idx = 0; idx < KEY_DIR_SC_UP; idx++) {
			app.kabau_wait_st[idx] = 0;
			app.kabau_wait_add[idx] = 0;
			app.btl_chr_drain_damage[idx] = 0;
			app.btl_req_wait_time[idx] = 0;

			app.buki_kouka_chk_flg[idx] = false;
			app.tuigeki_chk_flg[idx] = false;
			app.tuigeki_tag_keep[idx] = 0;
		}

		// The damage and overkill tables are cleared only outside a combo, so the damage that
		// dam_draw_req_sub totals carries over across combo hits.
		if (!app.bcombo_ply_flg && !app.bcombo_ply_flg2) {
			for (idx = 0; idx < KEY_DIR_SC_UP; idx++) {
				app.dam_keep_tbl[idx] = 0;
				app.over_kill_num[idx] = 0;
			}

			app.stan_chk_dam_idx = -1;
			app.btl_auto_flg_chg_chk_flg = false;
			app.subsuteyu_flg = false;
			app.skill_act_flg = false;
			app.skl_death_set_flg = false;
			app.bcombo_num_idx = 0;
		} else {
			// During a combo the text and animation timers become 60, or KEY_DIR_16 in auto battle
			// or when sys_save[KEY_DIR_8] is 0.
			app.moji_time = app.btlaniTime = 60;

			if (app.btl_auto_flg || app.sys_save[KEY_DIR_8] == 0)
				app.moji_time = app.btlaniTime = (short)KEY_DIR_16;
		}

		app.emy_attack_flg = false;
		app.btl_damage_point = 0;
		app.battle_efe_idx = -1;
		app.selUse = 0;
		app.damage_wait = 0;
		shared_data.effect_data_num = 0;
		app.reflect_cnt = 0;
		app.reflect_cnt_keep = 0;
		app.double_atk_death_time = -1;

		app.mov_chk_cnt = (sbyte)(app.efe_chk_cnt = 0);
		app.btl_result_end_cnt = 0;
		app.btl_result_end_cnt_set = false;

		app.btl_shouhi_hp = app.btl_shouhi_ep = 0;

		for (idx = 0; idx < KEY_DIR_2; idx++) {
			app.steal_item_no[idx] = -1;
			app.steal_msg[idx] = string.Empty;
		}

		app.kibako_idx = 0;
		app.top_tag_idx = -1;
		app.get_bskill_num = -1;
		app.dam_req_num = 0;
		app.dam_req_idx = -1;
		app.steal_msg_draw_idx = app.steal_msg_idx = 0;
		shared_data.wait_ofs = 0;
		app.ref_dam_pt = 0;
		app.btl_keep_sp = 0;
		app.btl_keep_bp = 0;
		app.stan_button_draw_time = 0;

		app.btl_menu_flg = false;
		app.kaiwa_flg = false;
		app.one_chk_kouka_flg = false;

		app.d_dnt_chk = false;
		app.esc_win_flg = false;
		app.death_set_flg = false;

		app.non_act_flg = false;
		app.chr_hanten_reset_flg = false;
		app.mahi_sleep_flg = false;
		app.rand_dam_req_flg = false;
		app.dam_limit_flg = false;
		app.dam_ref_flg = false;
		app.non_pos_reset_flg = false;
		app.ran_dam_flg = false;
		app.nor_atk_heel_flg = false;
		app.tag_set_flg = false;
		app.nakama_kougeki_flg = false;
		app.steal_msg_flg = false;
		app.semi_auto_flg = false;
		app.trust_skill_flg = false;
		app.she_hit_flg = false;
		app.jyogai_flg = false;
		app.atk_tuigeki_flg = false;
		shared_data.efe_chr_draw_flg = 0;
		app.now_turn_chr = app.btl_act_que_tbl[0];
		app.item_show_mode = 0;

		if (!app.bcombo_ply_flg && !app.bcombo_ply_flg2)
			app.skl_combo_num_flg = false;

		app.skill_miss_flg = false;

		// Only a party actor gets input set up. For scr_hensu[554] = 150 the layout is KEY_DIR_4
		// and the fourth argument is 1; it is 2 only when the value is exactly 100.
		if (app.btl_act_que_tbl[0] < app.btl_ply_max) {
			hard_key_init(app, (app.scr_hensu[554] >= 100) ? KEY_DIR_4 : KEY_DIR_3, 2, (app.scr_hensu[554] != 100) ? 1 : 2, 0, 0);
		}

		// A negative log timer clears the message log, except during a combo.
		if (app.btl_msg_log_time < 0) {
			if (!app.bcombo_ply_flg && !app.bcombo_ply_flg2)
				btl_msg_log_clear(app);
		}

		for (idx = 0; idx < KEY_DIR_21; idx++)
			shared_data.one_draw_efe_idx[idx] = -1;

		app.ply_stat_draw_flg = 1;
		app.dam_ref_cnt = 0;

		app.skill_dam_up_flg = false;
		app.atk_critical_flg = false;
		app.hoshoku_flg = false;
		app.ncall_idx = 0;

		app.btl_counter_use_idx = -1;
		app.btl_emy_sum_damage = 0;
		app.btl_skill_idx_bak = -1;
		app.btl_acm_mov_wait = 0;
		app.death_voi_wait = 0;
		app.atk_hit_draw_flg = app.atk_hit_draw_flg2 = false;
		app.atk_hit_draw_flg_chk = app.atk_hit_draw_flg_chk2 = false;
		app.dam_draw_num = 0;
		app.btl_efe_cam_roll_flg = false;
		app.tag_chg_flg = false;
		app.atk_rot_req_flg = false;
		app.tag_area_draw_wait = 0;
		app.drop_item_msg_idx = 0;
		app.keep_snd_wait = app.keep_atk_wait = 0;
		app.btl_com_pha = 0;
		app.btl_over_kill_max = 0;
		app.btl_damage_max = 0;
		app.btl_item_use_cnt = 0;
		app.kp_tag_lock_idx = -1;
		app.btl_menu_move_set_time = 0;

		app.voice_req_dat = -1;
		app.voice_req_wait = 0;
		app.ran_critical_flash_wait = 0;

		app.learning_skill_no = -1;
		app.learning_msg_wait = 0;

		app.moshasu_chg_idx = 0;
		app.moshasu_wait = 0;
		app.tuigeki_tag_keep_idx = 0;
		app.stat_chk_wait = 0;
		app.btl_menu_move_set_flg = false;
		app.dcounter_end_flg = false;
		app.dcounter_chk_flg = false;
		app.hinshi_hit_flg = false;

		now_act_ply_obj = now_tag_obj = null;
		del_motion_name = string.Empty;
		now_act_ply_pos = now_tag_pos = now_act_ply_scale = Vector3.zero;
		now_ply_motion_name = string.Empty;

		// From the second turn on, voices are released and a full collection runs twice with
		// finalizers drained in between, so objects freed by finalizers are reclaimed in the
		// second pass.
		if (app.btl_all_trun > 1) {
			btl_voi_all_release();
			System.GC.Collect();
			System.GC.WaitForPendingFinalizers();
			System.GC.Collect();
		}

		app.atk_spd_up_flg = false;
		app.efe_req_wait_chk = false;
		app.two_active_flg = false;
		app.kiri_kouka_set_flg = false;
		app.stat_wep_kouka_chk = false;
		app.blvup_efe_req_flg = false;
		app.tap_key_select = false;
		app.ouen_flg = 0;

		app.fa_tuika_dam_flg[0] = false;
		app.fa_tuika_dam_flg[1] = false;
		app.fa_tuika_dam_flg[2] = false;
		app.fa_tuika_dam_flg[3] = false;
		app.fa_tuika_dam_flg[4] = false;
		app.fa_tuika_dam_flg[5] = false;

		app.tuigeki_set_flg = false;
		app.btl_hatudou_motion_end_flg = false;
		app.takara_rare_lv_up_flg = false;
		app.nor_atk_all_flg = false;
		app.pos_change_flg = false;
		app.konran_bousou_flg = false;
		app.btl_act_end_kouka_chk = false;
		app.item_steal_efe_req_flg = false;
		app.item_drop_efe_req_flg = false;
		// Kept as the last step, after all flags it may depend on are reset.
		tag_req_wait_reset(app);
	}

	//-------------------------------------------
	// パーティー内キャラの死亡チェック
	//-------------------------------------------
	private int chr_death_get(GameLib app, int chr)
	{
		// Returns 0 when a living party slot holds character chr according to scr_hensu[1211 +
		// slot]. Otherwise it returns 1, which includes a chr whose slot has 0 HP and a party size
		// of 0.
		int i;
		int chk = 1;

		for (i = 0; i < app.btl_ply_max; i++) {
			if (app.btl_chr_hp[i] <= 0) continue;
			if (app.scr_hensu[1211 + i] == chr) {
				chk = 0;
				break;
			}
		}

		return chk;
	}

	//-------------------------------------------
	// ダメージリクエスト 処理補助
	//-------------------------------------------
	private long dam_draw_req_sub(GameLib app, int idx, long dam, int wait, int dam_flg)
	{
		// The display kind is KEY_DIR_8 unless the caller passes a nonzero dam_flg.
		int flg = KEY_DIR_8;

		if (dam_flg != 0)
			flg = dam_flg;

		// A negative dam is damage. If the target is already overkilled and is a party member, or
		// an enemy other than number 999 while scr_hensu[478] is not 179, a zero popup is shown
		// first. For an enemy the real damage follows KEY_DIR_2 later; a party member gets only
		// the zero popup, and dam is returned unchanged.
		if (app.over_kill_num[idx] != 0 && dam < 0 &&
			((idx >= app.btl_ply_max && app.scr_hensu[478] != 179
			&& app.btl_emy_no[idx-app.btl_ply_max] != 999
			&& app.btl_emy_no[idx-app.btl_ply_max] != 999
			&& app.btl_emy_no[idx-app.btl_ply_max] != 999
			&& app.btl_emy_no[idx-app.btl_ply_max] != 999) || (idx < app.btl_ply_max))) 
		{
			dam_draw_req(app, idx, 0, KEY_DIR_7, KEY_DIR_6, wait);
			if (idx >= app.btl_ply_max)
				dam = dam_draw_req(app, idx, dam, flg, KEY_DIR_14, wait + KEY_DIR_2);
		}else{
			dam = dam_draw_req(app, idx, dam, flg, KEY_DIR_14, wait);
		}

		// Damage is totalled only for enemies that take nonzero damage, pass non_death_chk and use
		// a display kind outside the excluded set.
		if (dam != 0 && non_death_chk(app, idx) == 0) {
			if (flg != 1 && flg != KEY_DIR_13 && flg != KEY_DIR_16 && flg != KEY_DIR_15 && flg != KEY_DIR_14 && flg != KEY_DIR_17 && flg != KEY_DIR_18 && idx >= app.btl_ply_max) {
				// Once overkilled, only further damage is added. For dam -500, dam_keep_tbl grows
				// by 500 and is capped at 99999999.
				if (app.over_kill_num[idx] == 0 || dam < 0) {
					app.dam_keep_tbl[idx] += dam * -1;
					if (app.dam_keep_tbl[idx] > 99999999)
						app.dam_keep_tbl[idx] = 99999999;

					// Enemy number 999, unless kuishibari_chk is set, has its total capped at HP
					// minus 20000; with 50000 HP, at most 30000 counts.
					if (idx >= app.btl_ply_max && app.btl_emy_no[idx-app.btl_ply_max] == 999 
						&& app.dam_keep_tbl[idx] > app.btl_chr_hp[idx]-20000 && app.kuishibari_chk == false) {
						app.dam_keep_tbl[idx] = app.btl_chr_hp[idx] - 20000;
					} else if (flg == 8 && app.over_kill_num[idx] == 0 && app.btl_chr_hp[idx] <= app.dam_keep_tbl[idx]) {
						app.dam_keep_tbl[idx] = app.btl_chr_hp[idx] - 1;
					}

					// Each time the total reaches HP the overkill count rises, except for kinds
					// KEY_DIR_10 and 8.
					if (app.btl_chr_hp[idx] <= app.dam_keep_tbl[idx] && flg != KEY_DIR_10 && flg != 8)
						app.over_kill_num[idx]++;
				}
			}
		}

		return dam;
	}

	//-------------------------------------------
	// ステータス全体確率で付与
	//-------------------------------------------
	private void all_stat_set(GameLib app, int idx, int mode, int rnd, int wait)
	{
		// flg records a successful ailment roll, because the nested status calls can reset
		// attack_hit_flg.
		int flg = 0;
		int stat_wait = 3, stat_cnt_max = 3;

		app.attack_hit_flg = false;

		// Each mode first rolls status 10 at rnd, and on success adds more statuses at 300 with
		// counters (3 waits, 3 max). Modes 1 and 2 add more statuses than mode 0, and other modes
		// apply nothing and leave attack_hit_flg false.
		if (mode == 0) {
			btl_status_set(app, idx, 10, rnd);
			if (app.attack_hit_flg == true) {
				flg = 1;
				stat_counter_set(app, idx, 2, stat_wait, stat_cnt_max);
				btl_status_set(app, idx, 9, 300);
				stat_counter_set(app, idx, 1, stat_wait, stat_cnt_max);
				btl_status_set(app, idx, KEY_DIR_1, 300);
				stat_counter_set(app, idx, 5, stat_wait, stat_cnt_max);
			}
		}else if (mode == 1) {
			btl_status_set(app, idx, 10, rnd);
			if (app.attack_hit_flg == true) {
				flg = 1;
				stat_counter_set(app, idx, 2, stat_wait, stat_cnt_max);
				btl_status_set(app, idx, 9, 300);
				stat_counter_set(app, idx, 1, stat_wait, stat_cnt_max);
				btl_status_set(app, idx, KEY_DIR_SC_UP, 300);
				stat_counter_set(app, idx, 6, stat_wait, stat_cnt_max);
				// Mode 1 calls btl_mini_dat_set for party members, or for anyone when btl_esc_flg
				// is set, provided flg2 bits 0x03000000 are clear.
				if (app.btl_esc_flg == true || idx < app.btl_ply_max) {
					if ((app.btl_chr_flg2[idx] & 0x03000000) == 0)
						btl_mini_dat_set(app, idx, 0);
				}
			}
		}else if (mode == 2) {
			bool shinka_flg = false;

			// Stat 8192 is checked before any new statuses land; bit 0x08000000 is set only if it
			// was absent.
			if(btl_stat_chk(app,idx,8192) !=0)
				shinka_flg = true;

			btl_status_set(app, idx, 10, rnd);
			if (app.attack_hit_flg == true) {
				flg = 1;
				stat_counter_set(app, idx, 2, stat_wait, stat_cnt_max);
				btl_status_set(app, idx, 9, 300);
				stat_counter_set(app, idx, 1, stat_wait, stat_cnt_max);
				btl_status_set(app, idx, KEY_DIR_SC_UP, 300);
				stat_counter_set(app, idx, 6, stat_wait, stat_cnt_max);
				btl_status_set(app, idx, KEY_DIR_SC_DN, 300);
				stat_counter_set(app, idx, KEY_DIR_18, stat_wait, stat_cnt_max);
				if (shinka_flg == false) {
					app.btl_chr_flg[idx] |= 0x08000000;
				}

				btl_status_set(app, idx, 11, 300);
				stat_counter_set(app, idx, 4, stat_wait, stat_cnt_max);

				efe_pos_set(app, idx, 0);
				// rnd 200 always passes para_all_down_set's roll, because srnd % 100 is always
				// below 100.
				para_all_down_set(app, idx, KEY_DIR_11, 200, wait + KEY_DIR_SHARP, 0);
			}
		}

		// Restores the hit result in case the nested calls cleared it.
		if (flg == 1)
			app.attack_hit_flg = true;
	}

	//-------------------------------------------
	// ステータス一気に下げる処理
	//-------------------------------------------
	private int para_all_down_set(GameLib app, int idx, int dat, int rnd, int wait, int mode, int miss_flg = 0)
	{
		int i, txt;
		int max = 0;

		// rnd is a percent chance. If the roll passes, attack_hit_flg becomes true even when no
		// parameter changes.
		if (srnd(app) % 100 < rnd) {
			txt = -25;
			if (app.btl_esc_flg == false && idx >= app.btl_ply_max && rnd != 200)
				txt = -25;

			// Lowers the four parameters by dat with staggered waits, and returns how many of them
			// changed (0 to 4).
			i = dat * -1;
			if (para_chg_dat_set(app, idx, i, wait, 4, 5, 5, KEY_DIR_1, txt, miss_flg) != 0) max++;
			if (para_chg_dat_set(app, idx, i, wait + KEY_DIR_SC_UP, 5, 5, 5, KEY_DIR_2, txt, miss_flg) != 0) max++;
			if (para_chg_dat_set(app, idx, i, wait + KEY_DIR_10, 7, 5, 5, KEY_DIR_4, txt, miss_flg) != 0) max++;
			if (para_chg_dat_set(app, idx, i, wait + KEY_DIR_22, 6, 5, 5, KEY_DIR_3, txt, miss_flg) != 0) max++;
			app.attack_hit_flg = true;
		}

		return max;
	}

	//-------------------------------------------
	// ステータスを一気に上げる属性
	//-------------------------------------------
	private void para_all_up_set(GameLib app, int idx, int dat, int wait)
	{
		// Raises the same four parameters by dat with the same stagger, with no roll and no count.
		para_chg_dat_set(app, idx, dat, wait, 0, 5, 5, 11, KEY_DIR_11, 1);
		para_chg_dat_set(app, idx, dat, wait + KEY_DIR_SC_UP, 1, 5, 5, KEY_DIR_SC_UP, KEY_DIR_11, 1);
		para_chg_dat_set(app, idx, dat, wait + KEY_DIR_10, 2, 5, 5, KEY_DIR_SC_DN, KEY_DIR_11, 1);
		para_chg_dat_set(app, idx, dat, wait + KEY_DIR_22, 3, 5, 5, 14, KEY_DIR_11, 1);
	}

	//-------------------------------------------
	// 攻撃は回避を書き換える必要がある所で呼ぶ
	//-------------------------------------------
	private void target_kaihi_chk(GameLib app)
	{
		int i;

		// Clears the evasion flags for party slots only; enemy slots keep theirs.
		for (i = 0; i < app.btl_ply_max; i++)
			app.btl_kaihi_flg[i] = false;
	}

	//-------------------------------------------
	// 敵全体必中され、シェイド回避チェック
	//-------------------------------------------
	private int ace_shade_chk(GameLib app, int idx, int mode)
	{
		// Returns 1 when the target avoids the attack. Commands 2, 9 and 1 each test their own
		// flags and equipment effects, and a shade avoid also plays effect 74 at the target.
		int m = 0;

		if (app.btl_com_dat == 2) {
			if ((app.btl_chr_flg[idx] & 0x01084000) != 0 || soubi_kouka_chk_sub(app, idx, 65, 1) != 0) {
				m = 1;
				efe_pos_set(app, idx, 0);

				if (idx < app.btl_ply_max) {
					effect_request(74, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], idx + 1, 0, btl_efe_size_get(app, idx), tag_pos_vec_get(app, idx), tag_pos_vec_get(app, idx), 0, 1);
				}else{
					effect_request(74, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], idx + 1, 0, btl_efe_size_get(app, idx), tag_pos_vec_get(app, idx), tag_pos_vec_get(app, idx), 0, 1);
				}
			}else if (app.btl_kaihi_flg[idx] != false) {
				m = 1;
			}
		}else if(app.btl_com_dat==9 || app.btl_com_dat==1){
			// Command 9 with equipment effect 126 avoids only when skillIdxSta is below KEY_DIR_4
			// or at least KEY_DIR_7.
			if ((((app.btl_chr_flg3[idx] & 0x00100000) != 0) && (mode == 0)) || ((app.btl_com_dat==9 ) && (soubi_kouka_chk_sub(app,idx,126,1) !=0) && (( app.skillIdxSta < KEY_DIR_4 ) || ( app.skillIdxSta >= KEY_DIR_7 )))) {
				m = 1;
				efe_pos_set(app, idx, 0);

				if (idx < app.btl_ply_max) {
					effect_request(74, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], idx + 1, 0, btl_efe_size_get(app, idx), tag_pos_vec_get(app, idx), tag_pos_vec_get(app, idx), 0, 1);
				}else{
					effect_request(74, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], idx + 1, 0, btl_efe_size_get(app, idx), tag_pos_vec_get(app, idx), tag_pos_vec_get(app, idx), 0, 1);
				}
			}else if (app.btl_kaihi_flg[idx] != false) {
				m = 1;
			}
		}

		if (mode == 0) {
			if(app.btl_com_dat==2 || app.btl_com_dat==9){
				// A skill whose skill_data_tbl column 3 is at most 9 is avoided once by a target
				// with flg3 bit 0x200000, and that bit is then removed from every party slot.
				if (skill_data_tbl[app.skillIdxSta][3] <= 9 && (app.btl_chr_flg3[idx] & 0x200000) != 0) {
					for (int i = 0; i < app.btl_ply_max; i++)
						app.btl_chr_flg3[i] &= ~0x200000;

					m = 1;
				}
			}
		}

		return m;
	}

	//-------------------------------------------
	// マイナスステータスを0にして抹消する
	//-------------------------------------------
	private void bad_stat_del(GameLib app, int idx)
	{
		// Only negative bonuses are zeroed; positive boosts survive.
		if (app.btl_chr_add_agl[idx] < 0) app.btl_chr_add_agl[idx] = 0;
		if (app.btl_chr_add_str[idx] < 0) app.btl_chr_add_str[idx] = 0;
		if (app.btl_chr_add_def[idx] < 0) app.btl_chr_add_def[idx] = 0;
		if (app.btl_chr_add_mnd[idx] < 0) app.btl_chr_add_mnd[idx] = 0;

		btl_stat_flg_set(app, idx, KEY_DIR_2, 1);
		btl_stat_flg_set(app, idx, KEY_DIR_18, 1);
		btl_stat_flg_set(app, idx, USER_KEY_BUTTON_MAX, 1);
		btl_stat_flg_set(app, idx, 128, 1);
	}

	//-------------------------------------------
	// Q受注選択
	//-------------------------------------------
	private void q_select(GameLib app)
	{
		// A three-row defeat menu: selAsk 0 revives, 1 retries, 2 quits. While efe_draw_flg is 0
		// input is read, bit 0x80 carries out the choice, and the menu draws until q_active2 is
		// set.
		int i, sam;
		int flg = 0;

		if (app.efe_draw_flg == 0) {
			// Touch or shortcut release with none of the joyCnt bits 0x4C9 held: tapping the
			// current row confirms it. Tapping another row only moves the cursor with a sound (flg
			// 2), unless touch_mode confirms it at once.
			if ((app.joyCnt & 0x4C9) == 0 && (app.joyOldOffTrg & 0x1C000) != 0) {
				sam = app.selAsk;

				app.selAsk = get_sc_key_idx(app.joyOldOffTrg & 0x1C000);
				if (sam == app.selAsk) {
					flg = 1;
				}else{
					if (touch_mode == 0) {
						snd_req_sub(app, KEY_DIR_9, 1);

						flg = 2;
					}else{
						flg = 1;
					}
				}
			}

			if (flg != 2) {
				if (((app.joyTrg & _KEY_DIR_SELECT) != 0) || flg != 0) {
					// Retry and quit always confirm. Revive needs item 258, or a point balance
					// plus the pending btl_shouhi_agp_num of at least KEY_ALL_WORK_IDX, with no
					// llboss death and scr_flg[73] at 0.
					if (app.selAsk != 0 || ((get_have_item_num(app, 258, 1) > 0 || kakin_dat_get(app) + app.btl_shouhi_agp_num >= KEY_ALL_WORK_IDX) && app.llboss_death_flg == false && app.scr_flg[73] == 0)) {
						snd_req_sub(app, KEY_DIR_10, 1);

						app.q_active2 = (short)(1 + app.selAsk);
						app.q_selAsk = 1;

						app.joyOldOffTrg &= ~0xC000L;
						app.joyTrg &= ~0x400L;
						app.not_flip_cnt = 2;
					}
				}else{
					// The cursor wraps: moving up from 0 goes to 2, and moving down from 2 goes to
					// 0.
					if ((app.joyCnt & 1) != 0) {
						snd_req_sub(app, KEY_DIR_9, 1);

						app.selAsk--;

						if (app.selAsk < 0)
							app.selAsk = 2;
					}else if ((app.joyCnt & 8) != 0) {
						snd_req_sub(app, KEY_DIR_9, 1);

						app.selAsk++;

						if (app.selAsk >= 3)
							app.selAsk = 0;
					}
				}
			}
		}else if ((app.efe_draw_flg & 0x80) != 0) {
			// Before a retry, any pending point spend is committed and zeroed.
			if(app.selAsk ==1){
				btl_end_fbx_mov_reset(app);

				if (app.btl_shouhi_agp_num != 0) {
					kakin_dat_add(app,app.btl_shouhi_agp_num,1);
					kakin_point_update(app);
					app.btl_shouhi_agp_num =0;
				}

				btl_retry(app);
			}else if(app.selAsk  ==0){
				// The revive conditions are checked again because the pending spend may have
				// changed since confirmation.
				if (get_have_item_num(app, 258, 1) > 0 || kakin_dat_get(app) + app.btl_shouhi_agp_num >= KEY_ALL_WORK_IDX) {
					if (app.llboss_death_flg == false && app.scr_flg[73] == 0) {
						bool auto_flg = app.btl_auto_flg;

						app.gamPha = KEY_DIR_20;
						app.btl_pha = 5;

						btl_end_fbx_mov_reset(app);

						if ((app.btl_chr_flg2[app.btl_act_que_tbl[0]] & 0x00040000) != 0 || app.two_active_flg == true) {
							if (app.action_two_flg[app.btl_act_que_tbl[0]] == false && (app.other_flg & KEY_DIR_2) == 0) {
								app.action_two_flg[app.btl_act_que_tbl[0]] = true;
							}
						}

						// Sets bit 128 of flg3 for each leader slot.
						for(i=0;i<leader_num_get(app );i++)		// 隊長揃い待ち挙げる
							app.btl_chr_flg3[i] |= 128;

						obj_ani_end_set(app, 3, anime_name_tbl[4]);

						app.zenmetu_flg = false;

						app.battle_flg = true;
						app.battle_end_flg = false;
						app.scr_flg[KEY_DIR_24] = 0;

						tr_gauge_add(app,100,0,0);

						if (japan == true) {
							btl_msg_log_set(app, "全回復で復活！！", string.Empty, 60);
						} else {
							btl_msg_log_set(app, "Revived with full HP!", string.Empty, 60);
						}

						app.btl_auto_flg = app.btl_auto_flg_keep = false;

						if (auto_flg != app.btl_auto_flg) {
							btl_auto_motion_chg(app);
						}

						btl_cam_alpha_tra_reset(app, 2);

						// An owned item 258 is used first by decrementing scr_flg[638]. Otherwise
						// 120 is added to the pending spend (0 becomes -120), which is committed
						// later on retry or quit.
						if (get_have_item_num(app, 258, 1) > 0) {
							app.scr_flg[638]--;
						} else {
							app.btl_shouhi_agp_num += (-1) * 120;
						}

						bgm_stop(app);
						bgm_req(app, app.keep_bgm_no);
					}
				}
			}else{
				// Quitting goes to phase 5 after an escape or when scr_hensu[437] is set and
				// scr_hensu[438] is not 2. Otherwise it goes to KEY_DIR_ASTER with HP written
				// back.
				if (app.btl_esc_flg == true || (app.scr_hensu[437] != 0 && (app.scr_hensu[438] != 2))) {
					app.gamPha = 5;
				}else{
					app.gamPha = KEY_DIR_ASTER;
					btl_hp_hensu_set(app);
				}

				app.fade_cnt = 5;

				// Map images that were unloaded are reloaded and the player speed is reset before
				// the map returns.
				if (app.map_op_del_flg == true) {
					image_ptn_set_name_png(app, "set1", KEY_DIR_25, null, -1, KEY_DIR_11, KEY_ALL_WORK_IDX);
					image_ptn_set_name_png(app, "set", KEY_DIR_31, sys02_ptn, 486, KEY_DIR_4, KEY_ALL_WORK_IDX);
					app_image_load();
					map_chr_img_set(app,0);
					ply_speed = 1.0f;
					app.map_op_del_flg = false;
				}

				if (app.btl_shouhi_agp_num != 0) {
					kakin_dat_add(app,app.btl_shouhi_agp_num,1);
					kakin_point_update(app);
					app.btl_shouhi_agp_num =0;
				}
			}

			// Any choice except revive clears rewards and combo counts, destroys enemy effect
			// objects and requests a resource unload.
			if (app.selAsk != 0) {
				app.skl_combo_draw_num_sub = app.skl_combo_draw_num = app.skl_combo_num = 0;

				app.btl_get_exp_bonus = app.btl_get_gold_bonus = app.btl_get_skill_point_bonus = 0;
				app.btl_get_exp = 0;
				app.btl_get_gold = 0;
				app.get_item_cnt = 0;

				for (i = 0; i < app.btl_chr_max;i++) {
					if (i >= app.btl_ply_max && app.btl_efe_obj_id_emy[i - app.btl_ply_max] != null) {
						UnityEngine.Object.Destroy(app.btl_efe_obj_id_emy[i - app.btl_ply_max]);
						app.btl_efe_obj_id_emy[i - app.btl_ply_max] = null;
						GSYS.res_unload_req_flg = 1;
					}
				}

				if (app.lboss_gokou_id != null) {
					UnityEngine.Object.Destroy(app.lboss_gokou_id);
					app.lboss_gokou_id = null;
					GSYS.res_unload_req_flg = 1;
				}

				efe_all_reset(0, 0);
			}

			// Cleared so the chosen action runs only once.
			app.efe_draw_flg = 0;
		}

		if (app.q_active2 == 0) {
			setFont(0, KEY_DIR_12);

			for (i = 0; i < 3; i++) {
				int col = 0;
				int flip = (1 << 7);
				int type = (1 << 0);

				__setColor(app, 0xffffff);

				if (i == app.selAsk) {
					col = 3;
					flip |= (1 << 14);
					__setColor(app, 0xffff00);
					setHutiColor(app, 0);
					type |= (1 << 2);
				}

				if (i == 0) {
					// && binds first: row 0 is greyed when both payment options fail, after an
					// llboss death, or when scr_flg[73] is set, and then it also loses the
					// highlight bit.
					if ((kakin_dat_get(app)+app.btl_shouhi_agp_num) < KEY_ALL_WORK_IDX && get_have_item_num(app,258,1) == 0 || app.llboss_death_flg == true || app.scr_flg[73] != 0) {
						if (i == app.selAsk)
							type &= ~(1 << 2);
						__setColor(app, 0x888888);
					}
				}

				app.sys_key_req_hosei_flg = 0;
				// Rows are 82 pixels apart: row 0 is at y 249 and row 1 at 331; the hosei flag is
				// off only for this call.
				draw_win_cur_area(app, 80, 174 + (i * 82) - 7 + 82, 800, 65, flip, col, 100, 14+i);
				app.sys_key_req_hosei_flg = 1;

				// The escape context uses the retry_str tables and other defeats use retry_str2,
				// with entry 3 replacing row 0 when item 258 is owned.
				if (app.btl_esc_flg == true || (app.scr_hensu[437] != 0 && app.scr_hensu[438] != 2)) {
					if (japan == true) {
						if (get_have_item_num(app, 258, 1) > 0 && i == 0) {
							drawString_sub_key(app, retry_str[3], 480, 186 + i * 82 + 82,type,14 + i);
						} else {
							drawString_sub_key(app, retry_str[i], 480, 186 + i * 82 + 82,type,14 + i);
						}
					} else {
						if (get_have_item_num(app, 258, 1) > 0 && i == 0) {
							drawString_sub_key(app, e_retry_str[3],480,186+i*82+82,type,14+i);
						} else {
							drawString_sub_key(app, e_retry_str[i],480,186+i*82+82,type,14+i);
						}
					}
				} else {
					if (japan == true) {
						if (get_have_item_num(app, 258, 1) > 0 && i == 0) {
							drawString_sub_key(app, retry_str2[3],480,186+i*82+82,type,14+i);
						} else {
							drawString_sub_key(app, retry_str2[i],480,186+i*82+82,type,14+i);
						}
					} else {
						if (get_have_item_num(app, 258, 1) > 0 && i == 0) {
							drawString_sub_key(app, e_retry_str2[3],480,186+i*82+82,type,14+i);
						} else {
							drawString_sub_key(app, e_retry_str2[i],480,186+i*82+82,type,14+i);
						}
					}
				}
			}

			setFont(0, KEY_DIR_16);
		}
	}
}

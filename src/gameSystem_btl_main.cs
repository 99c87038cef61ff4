/*
 * The battle driver and the combatant drawing called by pha_btl (gamPha 34), the screen-layer
 * drawing of every phase (cock_disp) and the field floor damage (party_dmg).
 *
 * btl_main steps app.btl_pha once per frame:
 *   0                  the action times run (que_tbl_move_chk) until a fighter is ready; its
 *                      turn starts (btl_data_ini): a party member gets the command buttons, or
 *                      auto_brain_set in auto battle; an enemy attacks a party member.
 *   2 (take_kiki)      command buttons of btl_cock_draw (b_key_tbl): flee, skill, attack, swap,
 *                      guard, item, plus the speed and auto buttons; an open skill or item list
 *                      (menu_skill_ctrl / menu_item_ctrl) takes the input instead.
 *   6, 7               target boxes of btl_cock_draw (allies / enemies); the chosen action is
 *                      queued by btl_attack_dat_set, btl_skill_use_dat_set or
 *                      btl_item_use_dat_set, which move to phase 4.
 *   4                  the action runs: btl_efe_draw per target for attacks and items, the
 *                      skill step for skills, btl_escape_set for a flight.
 *   KEY_DIR_18 (32)    waits for the damage numbers (dam_draw), then btl_act_end applies them
 *                      and moves to 5.
 *   5                  closes the turn: deaths are staged, a wiped-out party leads to the
 *                      game-over screen (gamPha 38), no enemy left to the results (in a chain
 *                      with battles left, to the next battle: gamPha 49); otherwise back to 0.
 *   KEY_DIR_5 (19)     results (btl_pha_result_ini_set / blt_pha_result_control), which leave
 *                      through gamPha KEY_DIR_ASTER (47).
 *   KEY_DIR_2 (16)     a successful flight: the battle ends (gamPha 47).
 *   KEY_DIR_MOVE (49)  the flee question; KEY_DIR_ANA_ALL2 (51) the leader swap.
 *   38                 a chart dialog (btl_chart_draw restores the phase).
 */
using UnityEngine;

public partial class gameSystem
{
	/// <summary>
	/// Battle driver, called by pha_btl once per battle frame. See the head of this file for the
	/// phases.
	/// </summary>
	private void btl_main(GameLib app)
	{
		// The release button of auto battle (slot KEY_DIR_25, drawn by btl_cock_draw while auto
		// battle is kept) ends auto battle from the next turn on (btl_data_ini).
		if (app.btl_auto_flg_keep && (app.joyTrg & _KEY_DIR_25) != 0L) {
			snd_req_sub(app, 10, 1);
			app.btl_auto_flg_keep = false;
		}
		switch (app.btl_pha) {
		case 0:
			btl_main_wait(app);
			break;
		case btl_phase_t.take_kiki:
			btl_main_command(app);
			break;
		case 4:
			btl_main_action(app);
			break;
		case 5:
			btl_main_turn_end(app);
			break;
		case 6:
		case 7:
			btl_main_target(app);
			break;
		case KEY_DIR_2:
			// Fled (btl_escape_set): the battle ends without results.
			app.gamPha = KEY_DIR_ASTER;
			break;
		case KEY_DIR_5:
			blt_pha_result_control(app);
			// The result layer (cptDrw bit 2048) is dropped once the results are left, so it is
			// not drawn again outside the battle.
			if (app.gamPha == KEY_DIR_ASTER) {
				app.cptDrw &= ~2048;
			}
			break;
		case KEY_DIR_18:
			btl_main_damage(app);
			break;
		case KEY_DIR_MOVE:
			btl_main_escape_ask(app);
			break;
		case KEY_DIR_ANA_ALL2:
			btl_main_swap(app);
			break;
		}
	}

	/// <summary>
	/// Phase 0. Waits for the party to slide in and for the start delay, then runs the action
	/// times one step per frame. The fighter at the head of the queue whose time ran out starts
	/// its turn.
	/// </summary>
	private void btl_main_wait(GameLib app)
	{
		int a;
		if (app.btl_start_mov) {
			// The slide of pha_btl_ini3 takes btl_start_mov_wait frames.
			if (app.btl_start_mov_wait > 0) {
				app.btl_start_mov_wait = (sbyte)(app.btl_start_mov_wait - (int)(1f * ply_speed));
				return;
			}
			app.btl_start_mov_wait = 0;
			app.btl_start_mov = false;
			// The slide ends a retried battle's set-up: from here it draws its text as any other
			// (btl_moji_disp), and pha_btl no longer needs to force btl_main.
			app.btl_retry_flg = 0;
		}
		if (app.command_ini_wait_time > 0) {
			app.command_ini_wait_time--;
			return;
		}
		que_tbl_move_chk(app);
		if (!app.act_chr_flg) {
			return;
		}
		btl_data_ini(app);
		a = app.btl_act_que_tbl[0];
		if (a < app.btl_ply_max) {
			// Guarding (flag bit 0, def_action_set) lasts until the member's own next turn.
			app.btl_chr_flg[a] &= ~1;
			if (app.btl_auto_flg || berserker_chk(app, a) != 0) {
				btl_main_auto_act(app, a);
			} else {
				app.btl_pha = btl_phase_t.take_kiki;
			}
		} else {
			btl_main_emy_act(app, a);
		}
	}

	/// <summary>
	/// A party member acting by itself (auto battle or berserk): auto_brain_set picks and queues
	/// the action. When it queues nothing the turn passes.
	/// </summary>
	private void btl_main_auto_act(GameLib app, int a)
	{
		app.btl_menu_move_set_flg = true;
		app.ret_btl_pha_idx = 0;
		auto_brain_set(app, a);
		if (app.btl_pha == 0 || app.btl_pha == btl_phase_t.take_kiki) {
			app.btl_pha = 5;
		}
	}

	/// <summary>
	/// An enemy's turn: a normal attack on the party member it is locked onto (tag_lock_idx), or
	/// on a random living member on the field. A chest (no agility) does nothing.
	/// </summary>
	private void btl_main_emy_act(GameLib app, int a)
	{
		int e = a - app.btl_ply_max;
		int i, n;
		int tag = app.tag_lock_idx[e];

		if (app.btl_chr_agl[a] == 0) {
			app.btl_pha = 5;
			return;
		}
		if (tag < 0 || tag >= app.btl_ply_max || app.btl_chr_hp[tag] <= 0 || app.btl_chr_area[tag] >= 3) {
			n = 0;
			for (i = 0; i < app.btl_ply_max; i++) {
				if (app.btl_chr_hp[i] > 0 && app.btl_chr_area[i] < 3) {
					n++;
				}
			}
			if (n == 0) {
				app.btl_pha = 5;
				return;
			}
			n = srnd(app) % n;
			for (i = 0; i < app.btl_ply_max; i++) {
				if (app.btl_chr_hp[i] > 0 && app.btl_chr_area[i] < 3) {
					if (n == 0) {
						tag = i;
						break;
					}
					n--;
				}
			}
		}
		app.btl_com_dat = 1;
		app.skillIdxSta = 0;
		app.selUse = tag;
		btl_target_reset(app);
		app.Attack_Target = btl_target_set(app, tag);
		btl_attack_dat_set(app);
		tag = app.Attack_Target;
		atk_hit_chk(app, a, tag, 0);
		app.nor_atk_hit_flg[tag] = app.attack_hit_flg;
		btl_emy_animation_req(e, 1, 0f, 0);
		app.battle_efe_idx = (short)btl_nor_atk_efe_set(app, a, tag + 1, 0, Vector3.zero);
	}

	/// <summary>
	/// Phase 2: the command of the party member at the head of the queue. Buttons (b_key_tbl row
	/// 0, in the order flee, skill, attack, swap, guard, item) are read from the touch slots they
	/// registered; the arrow keys move the highlighted button (selBtlBk) and select presses it.
	/// Row 1 holds the speed and auto buttons.
	/// </summary>
	private void btl_main_command(GameLib app)
	{
		int a = app.btl_act_que_tbl[0];
		int i;
		int cmd = -1;
		long trg = app.joyTrg;

		// An open skill or item list takes the input. Picking an entry moves to phase 6 or 7;
		// back closes the list.
		if (delegate_idx > 0) {
			if ((trg & _KEY_DIR_SOFT1) != 0L) {
				snd_req_sub(app, 10, 1);
				menu_exec(app, 2);
				if (delegate_idx == 0) {
					app.cptDrw &= ~4;
				}
			} else {
				menu_exec(app, 0);
				// The list hides while the target it leads to is chosen (its drag area covers the screen).
				if (app.btl_pha != btl_phase_t.take_kiki) {
					app.cptDrw &= ~4;
				}
			}
			return;
		}
		// Speed button: 1, 2, 3 and back to 1 (sys_save[144] keeps speed - 1).
		if ((trg & (1L << b_key_tbl[1][0])) != 0L) {
			snd_req_sub(app, KEY_DIR_10, 1);
			ply_speed = (float)((int)ply_speed % 3 + 1);
			app.sys_save[144] = (sbyte)(ply_speed - 1f);
			btl_main_anim_speed_set(app);
			return;
		}
		// Auto button: auto battle from this turn on.
		if ((trg & (1L << b_key_tbl[1][1])) != 0L) {
			snd_req_sub(app, KEY_DIR_10, 1);
			app.btl_auto_flg = app.btl_auto_flg_keep = true;
			btl_auto_motion_chg(app);
			btl_main_auto_act(app, a);
			return;
		}
		for (i = 0; i < 6; i++) {
			if ((trg & (1L << b_key_tbl[0][i])) != 0L) {
				cmd = i;
				break;
			}
		}
		if (cmd == -1) {
			if (app.selBtlBk < 0 || app.selBtlBk >= 6) {
				app.selBtlBk = 2;
			}
			if ((trg & _KEY_DIR_LEFT) != 0L) {
				snd_req_sub(app, KEY_DIR_9, 1);
				app.selBtlBk = app.selBtlBk / 3 * 3 + (app.selBtlBk + 2) % 3;
			} else if ((trg & _KEY_DIR_RIGHT) != 0L) {
				snd_req_sub(app, KEY_DIR_9, 1);
				app.selBtlBk = app.selBtlBk / 3 * 3 + (app.selBtlBk + 1) % 3;
			} else if ((trg & (_KEY_DIR_UP | _KEY_DIR_DOWN)) != 0L) {
				snd_req_sub(app, KEY_DIR_9, 1);
				app.selBtlBk = (app.selBtlBk + 3) % 6;
			} else if ((trg & _KEY_DIR_SELECT) != 0L) {
				cmd = app.selBtlBk;
			}
			if (cmd == -1) {
				return;
			}
		}
		// Greyed buttons (btl_cock_draw mode 50) cannot be pressed.
		if ((cmd == 0 && !app.btl_esc_flg) || (cmd == 3 && app.btl_ply_max == 1)) {
			return;
		}
		app.selBtlBk = cmd;
		snd_req_sub(app, KEY_DIR_10, 1);
		switch (cmd) {
		case 0:
			app.ret_btl_pha[app.ret_btl_pha_idx++] = app.btl_pha;
			app.genFlg = 0;
			app.btl_pha = KEY_DIR_MOVE;
			break;
		case 1:
			btl_main_skill_menu(app, a);
			break;
		case 2:
			app.btl_com_dat = 1;
			app.skillIdxSta = 0;
			app.tag_set_flg = false;
			app.ret_btl_pha[app.ret_btl_pha_idx++] = app.btl_pha;
			app.btl_pha = 7;
			fast_tag_set(app, 1);
			if ((trg & _KEY_DIR_SELECT) != 0L) {
				app.tap_key_select = true;
			}
			break;
		case 3:
			app.ret_btl_pha[app.ret_btl_pha_idx++] = app.btl_pha;
			app.genFlg = 0;
			app.btl_pha = KEY_DIR_ANA_ALL2;
			break;
		case 4:
			app.btl_menu_move_set_flg = true;
			def_action_set(app);
			app.btl_pha = 5;
			break;
		case 5:
			btl_main_item_menu(app);
			break;
		}
	}

	/// <summary>
	/// Opens the battle skill list of party member a, run by menu_skill_ctrl and drawn through
	/// btl_skill_item_menu (cptDrw bit 4): the first tab lists its own skills
	/// (use_skill_list_set mode 5, as menu_skill_ctrl does in battle).
	/// </summary>
	private void btl_main_skill_menu(GameLib app, int a)
	{
		int team = app.scr_hensu[1211 + a];
		int tabs = 1;

		app.sftKeyChg = 3;
		app.sftKeyChg2 = 0;
		app.show_chr = (sbyte)a;
		app.show_chr_sel = 0;
		app.selPos = 0;
		app.selGrp = 0;
		app.selSys = 0;
		app.selSubMnu = 0;
		app.itemIdx = 0;
		app.itemIdxSta = 0;
		use_zoku_set(app, team, 2);
		use_skill_list_set(app, 0, team, 5);
		app.item_show_mode = 3;
		menu_flick_init(app);
		page_window_touch_init(app);
		if (app.have_item_list_max > 0) {
			app.selSys = 1;
		}
		if (app.scr_hensu[1] >= 90) {
			tabs++;
		}
		sel_ctrl_init(app, 1, app.selGrp, app.use_zoku_max + nakama_kazu_get(app, team) + tabs);
		add_menu(new Delegate(menu_skill_ctrl), new Delegate(menu_skill_draw), new Delegate(menu_skill_ret));
		app.cptDrw |= 4;
	}

	/// <summary>
	/// Opens the battle item list (menu_item_init); cptDrw bit 4 draws it through
	/// btl_skill_item_menu.
	/// </summary>
	private void btl_main_item_menu(GameLib app)
	{
		menu_item_init(app);
		app.item_show_mode = 1;
		app.cptDrw |= 4;
	}

	/// <summary>
	/// Puts the animation speed of every battle model to ply_speed after the speed button.
	/// </summary>
	private void btl_main_anim_speed_set(GameLib app)
	{
		int i, j, obj;
		for (i = 0; i < app.btl_chr_max; i++) {
			if (i < app.btl_ply_max) {
				obj = app.scr_hensu[1211 + i];
				if (obj < 0) {
					continue;
				}
				if (GSYS.cobj_data_obj[obj] != null) {
					GSYS.cobj_data_obj[obj].GetComponent<Animator>().speed = 1f * ply_speed;
				}
				for (j = 0; j < 3; j++) {
					if (GSYS.cobj_data_obj[KEY_DIR_19 + obj * 3 + j] != null) {
						GSYS.cobj_data_obj[KEY_DIR_19 + obj * 3 + j].GetComponent<Animator>().speed = 1f * ply_speed;
					}
				}
			} else if (GSYS.cobj_data_obj[8 + i - app.btl_ply_max] != null) {
				GSYS.cobj_data_obj[8 + i - app.btl_ply_max].GetComponent<Animator>().speed = 1f * ply_speed;
			}
		}
		btl_jyou_efe_speed_reset(app);
	}

	/// <summary>
	/// Back to the phase saved on ret_btl_pha (the command input when none is saved).
	/// </summary>
	private void btl_main_ret_pha(GameLib app)
	{
		if (app.ret_btl_pha_idx > 0) {
			app.ret_btl_pha_idx--;
			app.btl_pha = app.ret_btl_pha[app.ret_btl_pha_idx];
		} else {
			app.btl_pha = btl_phase_t.take_kiki;
		}
	}

	/// <summary>
	/// Phases 6 (allies) and 7 (enemies): the target of the attack, skill or item chosen in
	/// phase 2. The boxes of btl_cock_draw register slots 14 + area (allies) and KEY_DIR_5 +
	/// 0, 1, 3, 4 (enemies); the arrow keys step through the fighters and select confirms the
	/// current one (selUse). Back returns to the command.
	/// </summary>
	private void btl_main_target(GameLib app)
	{
		int a = app.btl_act_que_tbl[0];
		int[] box_slot = { 0, 1, 3, 4 };
		long trg = app.joyTrg;
		int i, m;
		int tag = -1;

		// Back is the soft key labelled "戻る", as in the lists (key_ctrl).
		app.sftKeyChg = 3;
		if ((trg & _KEY_DIR_SOFT1) != 0L) {
			snd_req_sub(app, 10, 1);
			btl_target_reset(app);
			btl_chr_icade_reset(app);
			btl_main_ret_pha(app);
			if (delegate_idx > 0) {
				app.cptDrw |= 4;
			}
			return;
		}
		if (app.btl_pha == 7) {
			for (i = 0; i < 4; i++) {
				if ((trg & (1L << (KEY_DIR_5 + box_slot[i]))) != 0L) {
					m = area_emy_idx_get(app, b_chk_area[i]);
					if (m >= app.btl_ply_max && m < app.btl_chr_max && app.btl_chr_hp[m] > 0) {
						app.selUse = m - app.btl_ply_max;
						tag = m;
					}
					break;
				}
			}
			if (tag == -1 && (trg & (_KEY_DIR_LEFT | _KEY_DIR_RIGHT | _KEY_DIR_UP | _KEY_DIR_DOWN)) != 0L) {
				for (i = 1; i < app.btl_emy_max; i++) {
					m = (app.selUse + ((trg & (_KEY_DIR_LEFT | _KEY_DIR_UP)) != 0L ? app.btl_emy_max - i : i)) % app.btl_emy_max;
					if (app.btl_chr_hp[m + app.btl_ply_max] > 0) {
						snd_req_sub(app, KEY_DIR_9, 1);
						app.selUse = m;
						break;
					}
				}
				return;
			}
			if (tag == -1 && (trg & _KEY_DIR_SELECT) != 0L) {
				tag = app.selUse + app.btl_ply_max;
			}
		} else {
			for (i = 0; i < 6; i++) {
				if ((trg & (1L << (14 + i))) != 0L) {
					m = btl_area_chr_get(app, i);
					if (m >= 0 && m < app.btl_ply_max) {
						app.selUse = m;
						tag = m;
					}
					break;
				}
			}
			if (tag == -1 && (trg & (_KEY_DIR_LEFT | _KEY_DIR_RIGHT | _KEY_DIR_UP | _KEY_DIR_DOWN)) != 0L) {
				for (i = 1; i < app.btl_ply_max; i++) {
					m = (app.selUse + ((trg & (_KEY_DIR_LEFT | _KEY_DIR_UP)) != 0L ? app.btl_ply_max - i : i)) % app.btl_ply_max;
					if (app.btl_chr_area[m] < 3) {
						snd_req_sub(app, KEY_DIR_9, 1);
						app.selUse = m;
						break;
					}
				}
				return;
			}
			if (tag == -1 && (trg & _KEY_DIR_SELECT) != 0L) {
				tag = app.selUse;
			}
		}
		if (tag == -1) {
			return;
		}
		snd_req_sub(app, KEY_DIR_10, 1);
		app.btl_menu_move_set_flg = true;
		app.ret_btl_pha_idx = 0;
		kill_menu_all();
		app.cptDrw &= ~4;
		switch (app.btl_com_dat) {
		case 1:
			app.selBtl = 2;
			btl_main_char_cmd_keep(app, a, app.selBtl, 0, tag, 0, 0);
			app.selBtl = 99;
			btl_main_char_cmd_keep(app, a, app.selBtl, 0, tag, 0, 0);
			// During a combo btl_main_char_cmd_keep asks for the next command first.
			if (app.btl_pha == btl_phase_t.take_kiki) {
				break;
			}
			app.Attack_Target = (short)tag;
			btl_attack_dat_set(app);
			app.Attack_Target = (short)nor_atk_tag_set(app, a, app.Attack_Target);
			break;
		case 2:
			btl_main_char_cmd_keep(app, a, 1, app.skillIdxSta, tag, app.have_item_list3[app.itemIdx], app.itemIdx);
			if (app.btl_pha == btl_phase_t.take_kiki) {
				break;
			}
			btl_target_reset(app);
			skl_target_set(app, tag, skill_data_tbl[app.skillIdxSta][4]);
			app.Attack_Target = (short)tag;
			btl_skill_use_dat_set(app, app.itemIdx, tag);
			break;
		case 3:
			btl_item_use_dat_set(app, app.itemIdx, 1, tag);
			break;
		default:
			btl_main_ret_pha(app);
			break;
		}
	}

	/// <summary>
	/// Phase 4: the queued action runs. A flight counts down in btl_escape_set. Attacks and items
	/// resolve on every target through btl_efe_draw once btlaniTime has run down (after
	/// atk_btl_wait); skills through btl_main_skill_step. The step ends by moving to KEY_DIR_18.
	/// </summary>
	private void btl_main_action(GameLib app)
	{
		int a = app.btl_act_que_tbl[0];
		int i;
		int n = 0;

		if ((app.btl_chr_flg[a] & KEY_DIR_10) != 0) {
			btl_escape_set(app, 0);
			return;
		}
		if (app.atk_btl_wait > 0) {
			app.atk_btl_wait--;
			return;
		}
		if (app.btl_effect == KEY_DIR_10) {
			btl_main_skill_step(app, a);
			return;
		}
		for (i = 0; i < app.tag_set_idx_max; i++) {
			if (app.btl_tag_set_tbl[i] != -1) {
				btl_efe_draw(app, app.btl_tag_set_tbl[i]);
				n++;
			}
		}
		if (app.btl_pha != 4) {
			return;
		}
		if (n == 0 && app.btlaniTime == 0) {
			app.btl_pha = KEY_DIR_18;
			return;
		}
		app.btlaniTime -= (short)(1f * ply_speed);
		if (app.btlaniTime < 0) {
			app.btlaniTime = 0;
		}
	}

	/// <summary>
	/// A skill queued by btl_skill_use_dat_set (btl_effect KEY_DIR_10). After the charge time
	/// (btlaniTime) the cost is paid (BP for skills below KEY_DIR_4, SP otherwise) and every
	/// target gets its number: support skills (column 3 of 10 or 11) heal by the skill power,
	/// the others deal btl_damage_get times the power percent (bskill_pw_get). The damage
	/// numbers then run as for an attack.
	/// </summary>
	private void btl_main_skill_step(GameLib app, int a)
	{
		int sk = app.skillIdxSta;
		int i, t, cost, pw;
		long dam;

		if (app.btlaniTime > 0) {
			app.btlaniTime -= (short)(1f * ply_speed);
			if (app.btlaniTime < 0) {
				app.btlaniTime = 0;
			}
			return;
		}
		if (a < app.btl_ply_max) {
			cost = ace_shouhi_sp_get(app, a, skill_data_tbl[sk][0], sk);
			if (sk >= 0 && sk < KEY_DIR_4) {
				app.btl_chr_bp_write[a] -= cost;
				if (app.btl_chr_bp_write[a] < 0) {
					app.btl_chr_bp_write[a] = 0;
				}
			} else {
				app.btl_chr_sp[a] -= cost;
				if (app.btl_chr_sp[a] < 0) {
					app.btl_chr_sp[a] = 0;
				}
				app.btl_chr_sp_write[a] = app.btl_chr_sp[a];
				app.scr_hensu[571 + app.scr_hensu[1211 + a]] = (short)app.btl_chr_sp[a];
			}
			// The charge effect made by btl_skill_use_dat_set ends with the skill.
			if (app.btl_efe_obj_id[app.scr_hensu[1211 + a]] != null) {
				UnityEngine.Object.Destroy(app.btl_efe_obj_id[app.scr_hensu[1211 + a]]);
				app.btl_efe_obj_id[app.scr_hensu[1211 + a]] = null;
			}
		}
		if (app.tag_set_idx_max == 0) {
			skl_target_set(app, app.Attack_Target, skill_data_tbl[sk][4]);
		}
		pw = bskill_pw_get(app, a < app.btl_ply_max ? app.scr_hensu[1211 + a] : -1, sk, skl_pw_data_get(app, sk, a, app.k_nakama_idx, 0), 0);
		for (i = 0; i < app.tag_set_idx_max; i++) {
			t = app.btl_tag_set_tbl[i];
			if (t == -1) {
				continue;
			}
			if (skill_data_tbl[sk][3] == 10 || skill_data_tbl[sk][3] == 11) {
				if (pw > 0 && app.btl_chr_hp[t] > 0) {
					dam_draw_req(app, t, pw, 0, KEY_DIR_14, 0);
				}
			} else if (app.btl_chr_hp[t] > 0) {
				dam = btl_damage_get(app, a, t, 1, -1) * pw / 100;
				if (dam < 1 && app.btl_chr_def[t] > -1) {
					dam = 1;
				}
				dam_draw_req_sub(app, t, dam * -1, 0, 0);
			}
		}
		app.btl_pha = KEY_DIR_18;
	}

	/// <summary>
	/// Phase KEY_DIR_18: the damage numbers are drawn by dam_draw until their time runs out (and
	/// the hit animation time dam_ani_time), then btl_act_end applies them and moves to 5.
	/// </summary>
	private void btl_main_damage(GameLib app)
	{
		if (app.dam_ani_time > 0) {
			app.dam_ani_time -= (int)(1f * ply_speed);
			if (app.dam_ani_time < 0) {
				app.dam_ani_time = 0;
			}
		}
		if (app.draw_dam_num_chk || app.dam_ani_time > 0 || app.sensei_msg_wait > 0) {
			return;
		}
		btl_act_end(app, 0);
	}

	/// <summary>
	/// Phase 5: closes the turn. Revives the members marked by the game-over screen (flg3 bit
	/// 128), fades out the enemies that fell (flag 0x20 of btl_death_set) during btldeathTime,
	/// then checks for a wiped-out party (game over after a tap) and for victory (results).
	/// Otherwise the actor's time starts again and the next turn is awaited in phase 0.
	/// </summary>
	private void btl_main_turn_end(GameLib app)
	{
		int i, a;

		// A wiped-out party: btl_cock_draw registers the whole screen as slot KEY_DIR_5 while
		// zenmetu_flg is set; a tap there (or select) opens the game-over screen.
		if (app.zenmetu_flg) {
			if ((app.joyTrg & (_KEY_DIR_5 | _KEY_DIR_SELECT)) != 0L) {
				app.gamPha = 38;
			}
			return;
		}
		for (i = 0; i < app.btl_ply_max; i++) {
			if ((app.btl_chr_flg3[i] & 128) != 0) {
				if (app.btl_chr_hp[i] <= 0 && app.btl_chr_area[i] < 3) {
					revival_set(app, i, 100);
				}
				app.btl_chr_flg3[i] &= ~128;
			}
		}
		for (i = app.btl_ply_max; i < app.btl_chr_max; i++) {
			if ((app.btl_chr_flg[i] & 0x20) != 0) {
				app.btl_chr_flg[i] &= ~0x20;
				btl_chr_alpha_req_set(app, i, 0, app.btldeathTime > 0 ? app.btldeathTime : 1, 0);
			}
		}
		if (app.btldeathTime > 0) {
			app.btldeathTime -= (short)(1f * ply_speed);
			if (app.btldeathTime < 0) {
				app.btldeathTime = 0;
			}
			return;
		}
		if (app.draw_dam_num_chk) {
			return;
		}
		if (living_chr_get(app, 0) == 0) {
			app.zenmetu_flg = true;
			app.battle_flg = false;
			app.battle_end_flg = true;
			// The party-fallen flag a script reads after a battle it survives (mode 2); reviving
			// clears it again with the three above.
			app.scr_flg[KEY_DIR_24] = 1;
			app.btl_menu_move_set_flg = true;
			if (japan) {
				btl_msg_log_set(app, string.Empty, "全滅した…", 60);
			} else {
				btl_msg_log_set(app, string.Empty, "The party has fallen...", 60);
			}
			return;
		}
		emy_zenmetu_chk(app);
		if (app.btl_mst_max - app.takara_num <= 0) {
			btl_main_win(app);
			return;
		}
		a = app.now_turn_chr;
		if (app.act_chr_flg) {
			if (a >= 0 && a < app.btl_chr_max && app.btl_chr_hp[a] > 0) {
				app.btl_act_que_time_cnt[a] = app.btl_act_stn_time * KEY_DIR_26;
			}
			app.act_chr_flg = false;
		}
		btl_cam_alpha_tra_reset(app, 0);
		que_tbl_reset(app);
		app.btl_pha = 0;
	}

	/// <summary>
	/// No enemy left: the battle is over and the results start (btl_pha KEY_DIR_5). cptDrw bit
	/// 2048 draws the result layer (btl_pha_result_draw) and hides the battle buttons.
	/// </summary>
	private void btl_main_win(GameLib app)
	{
		// A chained battle with battles left goes on to the next (pha_btl_retry_ini, gamPha 49),
		// keeping the party and the totals; the results come after the last. A retried chain's
		// next battle is no retry (pha_btl_ini_map2 counts it on, the groups are drawn anew).
		if (app.mayose_btl_num > 1) {
			app.mayose_btl_num--;
			app.btl_mayose_next_btl_flg = 1;
			app.btl_retry_flg = 0;
			app.gamPha = 49;
			return;
		}
		app.battle_flg = false;
		app.battle_end_flg = true;
		app.btl_end_flg = true;
		app.result_start_flg = true;
		app.act_chr_flg = false;
		app.btl_menu_move_set_flg = true;
		btl_target_reset(app);
		btl_msg_log_clear(app);
		// The reward rates, which btl_pha_result_ini_set multiplies by (rate + rate2 - 1), are 1
		// here as for a skipped battle (pha_btl_ini2).
		app.get_exp_late = app.get_gold_late = app.get_exp_late2 = app.get_gold_late2 = 1;
		app.cptDrw |= 2048;
		btl_pha_result_ini_set(app);
	}

	/// <summary>
	/// Phase KEY_DIR_MOVE: the flee question of btl_cock_draw (answers in slots KEY_DIR_4 "yes"
	/// and KEY_DIR_4 + 1 "no"; genFlg bit 0 is the cursor). Yes starts btl_escape_set and runs it
	/// in phase 4.
	/// </summary>
	private void btl_main_escape_ask(GameLib app)
	{
		long trg = app.joyTrg;
		int ans = -1;

		// Back (the soft key "戻る", as in the target choice) answers no.
		app.sftKeyChg = 3;
		if ((trg & _KEY_DIR_4) != 0L) {
			ans = 0;
		} else if ((trg & (1L << (KEY_DIR_4 + 1))) != 0L || (trg & _KEY_DIR_SOFT1) != 0L) {
			ans = 1;
		} else if ((trg & _KEY_DIR_SELECT) != 0L) {
			ans = app.genFlg & 1;
		} else if ((trg & (_KEY_DIR_LEFT | _KEY_DIR_RIGHT | _KEY_DIR_UP | _KEY_DIR_DOWN)) != 0L) {
			snd_req_sub(app, KEY_DIR_9, 1);
			app.genFlg = (sbyte)((app.genFlg + 1) & 1);
		}
		if (ans == 0) {
			snd_req_sub(app, KEY_DIR_10, 1);
			app.ret_btl_pha_idx = 0;
			app.btl_menu_move_set_flg = true;
			app.btl_pha = 4;
			btl_escape_set(app, 0);
		} else if (ans == 1) {
			snd_req_sub(app, 10, 1);
			btl_main_ret_pha(app);
		}
	}

	/// <summary>
	/// Phase KEY_DIR_ANA_ALL2: swapping places with the leader (area 0). The leader picks one of
	/// the members in areas 1.. (answers in slots KEY_DIR_4 + n, in area order as btl_cock_draw
	/// lists them); another member answers yes (KEY_DIR_4) or no. The swap takes the turn.
	/// </summary>
	private void btl_main_swap(GameLib app)
	{
		int a = app.btl_act_que_tbl[0];
		long trg = app.joyTrg;
		int sel = -1;
		int other;

		app.sftKeyChg = 3;
		if ((trg & _KEY_DIR_SOFT1) != 0L) {
			snd_req_sub(app, 10, 1);
			btl_main_ret_pha(app);
			return;
		}
		if ((trg & _KEY_DIR_4) != 0L) {
			sel = 0;
		} else if ((trg & (1L << (KEY_DIR_4 + 1))) != 0L) {
			sel = 1;
		} else if ((trg & _KEY_DIR_SELECT) != 0L) {
			sel = app.genFlg & 1;
		} else if ((trg & (_KEY_DIR_LEFT | _KEY_DIR_RIGHT | _KEY_DIR_UP | _KEY_DIR_DOWN)) != 0L) {
			snd_req_sub(app, KEY_DIR_9, 1);
			app.genFlg = (sbyte)((app.genFlg + 1) & 1);
		}
		if (sel == -1) {
			return;
		}
		if (app.btl_chr_area[a] == 0) {
			other = btl_area_chr_get(app, sel + 1);
		} else {
			if (sel != 0) {
				snd_req_sub(app, 10, 1);
				btl_main_ret_pha(app);
				return;
			}
			other = btl_area_chr_get(app, 0);
		}
		if (other < 0 || other >= app.btl_ply_max || other == a) {
			return;
		}
		snd_req_sub(app, KEY_DIR_10, 1);
		position_change_set(app, a, other);
		app.btl_jinkei_type = app.scr_hensu[4675 + app.scr_hensu[4455] * 3 + app.scr_hensu[1211 + btl_area_chr_get(app, 0)]];
		app.ret_btl_pha_idx = 0;
		app.btl_menu_move_set_flg = true;
		app.btl_pha = 5;
	}

	/// <summary>
	/// Draws the combatants between draw3d_start and the front background layers of pha_btl:
	/// each party member on the field with its three companions, object 3 and every enemy still
	/// standing or fading (emy_draw_ptn_sub), and works out their screen points
	/// (btl_chr_2d_pos_set); then ends the 3D pass. During the battle the target markers
	/// (tag_sel_draw) and the enemy HP gauges (emy_hp_bar_draw) follow on the 2D layer.
	/// </summary>
	private void btl_char_disp(GameLib app)
	{
		int i, j, obj;

		for (i = 0; i < app.btl_ply_max; i++) {
			obj = app.scr_hensu[1211 + i];
			if (obj < 0) {
				continue;
			}
			btl_chr_2d_pos_set(app, i, obj);
			if (app.btl_chr_area[i] >= 3 || app.btl_chr_alpha[i] == 0) {
				continue;
			}
			g3d_req(GSYS.cobj_data_obj[obj]);
			for (j = 0; j < 3; j++) {
				g3d_req(GSYS.cobj_data_obj[KEY_DIR_19 + obj * 3 + j]);
			}
		}
		g3d_req(GSYS.cobj_data_obj[3]);
		for (i = app.btl_ply_max; i < app.btl_chr_max; i++) {
			btl_chr_2d_pos_set(app, i, 8 + i - app.btl_ply_max);
			if (app.btl_chr_hp[i] > 0 || app.btl_chr_alpha[i] > 0) {
				emy_draw_ptn_sub(app, i, 0, 0, app.btl_chr_down_x[i], app.btl_chr_down_y[i], 0, 0);
			}
		}
		draw3d_end();
		if (app.result_start_flg || app.btl_end_flg || app.btl_short_cut_num >= 16) {
			return;
		}
		tag_sel_draw(app);
		for (i = app.btl_ply_max; i < app.btl_chr_max; i++) {
			if (app.btl_chr_hp[i] > 0) {
				emy_hp_bar_draw(app, i);
			}
		}
	}

	/// <summary>
	/// Draws the screen layers requested in cptDrw (battle status, menus, results, message
	/// window and texts; see cock_wrt).
	/// </summary>
	private void cock_disp(GameLib app)
	{
		cock_wrt(app, app.cptDrw);
	}

	/// <summary>
	/// Floor damage on the field: party member idx (-1 every leader, the first three slots) loses
	/// dmg HP, never going below 1. Members already at 1 HP or less are left. Returns 1 when
	/// anyone lost HP.
	/// </summary>
	private int party_dmg(GameLib app, int idx, int dmg)
	{
		int i, chr, hp;
		int ret = 0;

		for (i = 0; i < 3; i++) {
			if (idx != -1 && i != idx) {
				continue;
			}
			chr = app.scr_hensu[1211 + i];
			if (chr < 0) {
				continue;
			}
			hp = sint_get2(app, app.scr_hensu, 555 + chr, 1276 + chr);
			if (hp <= 1) {
				continue;
			}
			hp -= dmg;
			if (hp < 1) {
				hp = 1;
			}
			sint_set2(app, app.scr_hensu, 555 + chr, 1276 + chr, hp);
			ret = 1;
		}
		return ret;
	}
}

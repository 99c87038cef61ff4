/*
 * Sets up combatants at the start of a battle. btl_init clears the per-battle arrays, counters and
 * flags on the GameLib. Player slots and reward totals survive when btl_mayose_next_btl_flg is
 * set, and some treasure and effect state survives a retry. Each btl_chr_make call then appends
 * one combatant at index btl_chr_max. For enemies it scales stats from emy_stat_tbl, clamps them
 * and loads a model through btl_emy_model_set. btl_chr_pos_set finally assigns a row to each
 * combatant, assuming players fill slots 0..btl_ply_max-1 and enemies follow them.
 */
using UnityEngine;

public partial class gameSystem
{
	
	/// <summary>
	/// Enemy stat base table. The row is the enemy level after any size bonus, and there are only
	/// ten rows, so the level must stay within 0..9. The column is the stat: 0 hp, 1 str, 2 def, 3
	/// mnd, 4 mdef, 5 agl, 6 experience and 7 gold.
	/// </summary>
	private short[][] emy_stat_tbl = new short[][] {
		new short[] {
			100,
			120,
			80,
			120,
			80,
			80,
			100,
			100
		},
		new short[] {
			120,
			140,
			90,
			140,
			90,
			90,
			100,
			100
		},
		new short[] {
			140,
			160,
			100,
			160,
			100,
			100,
			100,
			100
		},
		new short[] {
			150,
			170,
			130,
			170,
			130,
			120,
			100,
			100
		},
		new short[] {
			160,
			180,
			150,
			180,
			150,
			130,
			100,
			100
		},
		new short[] {
			170,
			190,
			160,
			190,
			160,
			140,
			100,
			100
		},
		new short[] {
			180,
			200,
			170,
			230,
			170,
			150,
			100,
			100
		},
		new short[] {
			190,
			210,
			190,
			280,
			190,
			170,
			100,
			100
		},
		new short[] {
			190,
			230,
			200,
			300,
			200,
			180,
			100,
			100
		},
		new short[] {
			190,
			240,
			210,
			320,
			210,
			190,
			100,
			100
		}
	};
	
	/// <summary>
	/// Base width and height per enemy image number, the low byte of the img code. btl_chr_make
	/// scales these by btl_chr_scale relative to 8. With 18 rows, an enemy's image number must be
	/// 0..17.
	/// </summary>
	private float[][] btl_mon_size_tbl = new float[][] {
		new float[] {
			68f,
			55f
		},
		new float[] {
			70f,
			60f
		},
		new float[] {
			100f,
			100f
		},
		new float[] {
			40f,
			40f
		},
		new float[] {
			100f,
			100f
		},
		new float[] {
			120f,
			120f
		},
		new float[] {
			70f,
			70f
		},
		new float[] {
			110f,
			110f
		},
		new float[] {
			100.72815f,
			102.68604f
		},
		new float[] {
			70f,
			70f
		},
		new float[] {
			160f,
			200f
		},
		new float[] {
			68f,
			56f
		},
		new float[] {
			50f,
			50f
		},
		new float[] {
			80f,
			75f
		},
		new float[] {
			100f,
			100f
		},
		new float[] {
			54.70627f,
			50f
		},
		new float[] {
			72.75783f,
			70f
		},
		new float[] {
			68f,
			60f
		}
	};
	
	/// <summary>
	/// Packed img/colour codes, with the image in the low byte and the colour in the next byte, for
	/// the boss texture swap. As initialised it is empty, so btl_boss_tex_chg_emy_chk finds no
	/// match.
	/// </summary>
	private short[] boss_tex_chg_monster = { };
	
	/// <summary>
	/// Pairs of (packed img/colour code, texture number) searched by btl_kachin_tex_chg_emy_chk. It
	/// is empty as initialised.
	/// </summary>
	private short[] kachin_tex_chg_monster = { };
	
	/// <summary>
	/// Pairs of (packed img/colour code, texture number) searched by btl_taichou_tex_chg_emy_chk.
	/// It is empty as initialised.
	/// </summary>
	private short[] taichou_tex_chg_monster = { };
	
	/// <summary>
	/// Enemy animation names. Only entry 0 is used here, as the motion name set before the boss
	/// wait particle is spawned.
	/// </summary>
	private string[] emy_anime_name_tbl = new string[] {
		"efe_wait",
		"efe_att",
		"efe_damagem",
		"efe_damagel",
		"efe_down",
		"efe_auto",
		"efe_box"
	};
	
	/// <summary>
	/// Must run before the battle's btl_chr_make calls, because it zeroes btl_chr_max and
	/// btl_emy_max, the counters those calls append with. btl_ply_max is reset only for a fresh
	/// battle, near the end of this method.
	/// </summary>
	private void btl_init (gameSystem.GameLib app)
	{
		short chr_idx;
		// A slot is cleared unless this is a follow-on battle (btl_mayose_next_btl_flg nonzero)
		// and the slot is a player slot. btl_ply_max here still holds the previous battle's count,
		// because it is reset later. For example, a follow-on battle with btl_ply_max 3 keeps
		// slots 0..2 and clears the rest.
		for (chr_idx = 0; chr_idx < KEY_DIR_SC_UP; chr_idx++) {
			if (app.btl_mayose_next_btl_flg == 0 || chr_idx >= app.btl_ply_max) {
				app.btl_chr_hp_max [(int)chr_idx] = 0;
				app.btl_chr_hp [(int)chr_idx] = 0;
				app.btl_chr_hp_write [(int)chr_idx] = 0;
				app.btl_chr_sp [(int)chr_idx] = 0;
				app.btl_chr_sp_write [(int)chr_idx] = 0;
				app.btl_chr_sp_max [(int)chr_idx] = 0;
				app.btl_chr_str [(int)chr_idx] = 0;
				app.btl_chr_atk2 [(int)chr_idx] = 0;
				app.btl_chr_def [(int)chr_idx] = 0;
				app.btl_chr_def2 [(int)chr_idx] = 0;
				app.btl_chr_agl [(int)chr_idx] = 0;
				app.btl_chr_agl2 [(int)chr_idx] = 0;
				app.btl_chr_mnd [(int)chr_idx] = 0;
				app.btl_chr_mnd2 [(int)chr_idx] = 0;
				app.btl_chr_mdef [(int)chr_idx] = 0;
				app.btl_chr_mdef2 [(int)chr_idx] = 0;
				app.btl_chr_str_keep [(int)chr_idx] = 0;
				app.btl_chr_def_keep [(int)chr_idx] = 0;
				app.btl_chr_mnd_keep [(int)chr_idx] = 0;
				app.btl_chr_mdef_keep [(int)chr_idx] = 0;
				app.btl_chr_agl_keep [(int)chr_idx] = 0;
				app.btl_chr_stat [(int)chr_idx] = 0;
				app.btl_chr_size [(int)chr_idx] = 0;
				app.btl_chr_area [(int)chr_idx] = 0;
				app.btl_chr_pos [(int)chr_idx] = 0;
				app.btl_act_que_time_cnt [(int)chr_idx] = 0;
				app.btl_act_que_tbl [(int)chr_idx] = 0;
				app.btl_chr_turn [(int)chr_idx] = 0;
				app.btl_ref_draw_time [(int)chr_idx] = 0;
				app.btl_chr_vector [(int)chr_idx] = 0;
				app.over_kill_num [(int)chr_idx] = 0;
				app.renkei_atk_chr_idx [(int)chr_idx] = 0;
				app.btl_chr_lv [(int)chr_idx] = 0;
				app.skl_count [(int)chr_idx] = 0;
				btl_chr_clear (app, (int)chr_idx);
				app.btl_chr_flg2 [(int)chr_idx] = 0;
				app.btl_chr_flg3 [(int)chr_idx] = 0;
				app.nor_atk_hit_flg [(int)chr_idx] = false;
				app.nor_atk_cri_flg [(int)chr_idx] = false;
				app.renkei_atk_hit_flg [(int)chr_idx] = false;
				app.renkei_atk_clr_flg [(int)chr_idx] = false;
				app.action_two_flg [(int)chr_idx] = false;
				app.btl_chr_drain_damage [(int)chr_idx] = 0L;
				// Resets the colour multiplier to white. btl_emy_model_set later passes it to
				// g3d_col_set_chr.
				app.btl_chr_col [(int)chr_idx, 0] = 1f;
				app.btl_chr_col [(int)chr_idx, 1] = 1f;
				app.btl_chr_col [(int)chr_idx, 2] = 1f;
				app.btl_up_damage [(int)chr_idx] = 0;
				app.madmaddo_idx [(int)chr_idx] = 0;
				app.btl_kaihi_flg [(int)chr_idx] = false;
				app.btl_efe_obj_id_ijou [(int)chr_idx] = null;
				// These two battle-wide values sit inside the slot loop, so they are reset
				// whenever any slot is cleared.
				app.tbox_boss = 0;
				app.item_chk_cnt = 1;
			}
		}
		int efe_idx;
		// Only drops the references to the eight effect objects; nothing is destroyed here.
		for (efe_idx = 0; efe_idx < 8; efe_idx++) {
			app.btl_efe_obj_id [efe_idx] = null;
		}
		// Fresh battle only: clears the level-up counters and skill cool times, and snapshots the
		// formation from script variables 430+i and 1211+i for six party positions.
		if (app.btl_mayose_next_btl_flg == 0) {
			for (int i = 0; i < 6; i++) {
				app.lvup_cnt [0] [i] = 0;
				app.lvup_cnt [1] [i] = 0;
				app.lvup_cnt [2] [i] = 0;
				app.lvup_cnt [3] [i] = 0;
				app.lvup_ani [0] [i] = 0;
				app.lvup_ani [1] [i] = 0;
				app.lvup_ani [2] [i] = 0;
				app.lvup_ani [3] [i] = 0;
				app.keep_chr_narabi [i] = app.scr_hensu [430 + i];
				app.keep_chr_tairetu [i] = (sbyte)app.scr_hensu [1211 + i];
				app.death_dam_req_flg [i] = false;
				app.brain_action_time [i] = 0;
				app.auto_brain_hosei_chk [i] = 0;
				app.btl_ply_zoku [i] = 0;
				for (int j = 0; j < 5; j++) {
					for (int k = 0; k < 6; k++) {
						app.skill_cool_time [i, j, k] = 0;
					}
				}
			}
		}
		// Per enemy slot (four): all five enemy skill entries start at -120, and the target lock
		// is -1.
		for (int i = 0; i < 4; i++) {
			app.btl_emy_skill [i] [0] = -120;
			app.btl_emy_skill [i] [1] = -120;
			app.btl_emy_skill [i] [2] = -120;
			app.btl_emy_skill [i] [3] = -120;
			app.btl_emy_skill [i] [4] = -120;
			app.btl_mst_skl_tbl_no [i] = (sbyte)0;
			app.btl_chr_death_turn [i] = 0;
			app.skill_fore_use_flg [i] = (sbyte)0;
			app.btl_tame_hp_max [i] = 0;
			app.btl_tame_hp_write [i] = 0;
			app.btl_tame_skill [i] = 0;
			app.tag_lock_idx [i] = -1;
			app.btl_emy_atk_tag [i] = 0;
			app.takara_spd [i] = 0;
			app.takara_item_idx [i, 0] = -1;
			app.takara_item_idx [i, 1] = -1;
			app.takara_kara_flg [i] = false;
			app.dam_bar_write_flg [i] = false;
			for (int j = 0; j < 7; j++) {
				app.steal_end_chk [i] [j] = false;
			}
			app.kibako_open_chr_flg [i] = false;
			app.btl_mon_name [i] = string.Empty;
			app.keep_death_hp [i] = 0;
			app.stat_icon_draw_time [i] = 0;
			app.btl_efe_obj_id_emy [i] = null;
			// Each enemy has three treasure keep entries. A fresh battle that is neither a retry
			// nor a qualifying mayose retry skips them, clearing them too unless it is a follow-on
			// battle. A qualifying mayose retry is one where mayose_btl_chk_keep is not below
			// mayose_btl_chk. When the entries are kept, a stored 248 is turned into 0 in both
			// tables.
			for (int j = 0; j < 3; j++) {
				if (app.btl_retry_flg == 0) {
					if (!app.mayose_btl_retry_flg || app.mayose_btl_chk_keep < app.mayose_btl_chk) {
						if (app.btl_mayose_next_btl_flg == 0) {
							app.takara_item_idx_kp [i, j] = -1;
							app.takara_item_idx_kp2 [i, j] = -1;
							app.takara_kara_flg_kp [i, j] = false;
						}
						continue;
					}
				}
				if (app.takara_item_idx_kp [i, j] == 248) {
					app.takara_item_idx_kp [i, j] = 0;
					app.takara_item_idx_kp2 [i, j] = 0;
				}
			}
		}
		// All nine area slots start with no enemy (-1).
		for (int l = 0; l < 9; l++) {
			app.area_emy_idx_tbl [l] = (sbyte)-1;
		}
		for (int l = 0; l < KEY_DIR_16; l++) {
			app.btbg_act_koma [l] = 0;
		}
		// On a retry, lboss_gokou_id and the ten target effect objects are kept.
		if (app.btl_retry_flg == 0) {
			app.lboss_gokou_id = null;
			for (int j = 0; j < 10; j++) {
				app.btl_efe_obj_id_tag [j] = null;
			}
		}
		for (int l = 0; l < KEY_DIR_6; l++) {
			for (int j = 0; j < 4; j++) {
				app.btl_mon_ev_cnt [j] [l] = (sbyte)((short)0);
				app.btl_mon_ev_chk [j] [l] = false;
			}
		}
		get_skill_tbl_clear (app);
		for (int j = 0; j < KEY_DIR_8; j++) {
			for (int i = 0; i < 4; i++) {
				app.monster_dat_tbl [i] [j] = 0;
			}
		}
		// Resets all 3000 damage request entries: columns 0, 3 and 6 take -1 and the other reset
		// columns take 0. The per-entry damage-text cells become (-1, -1, 0).
		for (int l = 0; l < 3000; l++) {
			app.req_dam_tbl [l] [0] = -1;
			app.req_dam_tbl_num [l] = 0L;
			app.req_dam_tbl [l] [2] = 0;
			app.req_dam_tbl [l] [3] = -1;
			app.req_dam_tbl [l] [6] = -1;
			app.req_dam_tbl [l] [4] = 0;
			app.req_dam_tbl [l] [5] = 0;
			app.req_dam_tbl [l] [7] = 0;
			app.btl_tag_set_tbl [l] = (sbyte)-1;
			for (int j = 0; j < 9; j++) {
				app.btl_dam_moji [l] [j] [0] = -1;
				app.btl_dam_moji [l] [j] [1] = -1;
				app.btl_dam_moji [l] [j] [2] = 0;
			}
		}
		// Allocates a fresh ObjAniReq for each slot every battle. obj_idx -1 marks it unused, and
		// chr_ani_end_req gets the matching -1 marker.
		for (int l = 0; l < KEY_DIR_MOVE; l++) {
			app.btl_obj_ani_req [l] = null;
			app.btl_obj_ani_req [l] = new gameSystem.ObjAniReq ();
			app.btl_obj_ani_req [l].obj_idx = (short)-1;
			app.btl_obj_ani_req [l].mode = (sbyte)0;
			app.btl_obj_ani_req [l].wait = 0;
			app.btl_obj_ani_req [l].fade_time = 0f;
			app.btl_obj_ani_req [l].ani_name = string.Empty;
			app.chr_ani_end_req [l, 0] = (sbyte)((short)-1);
			app.chr_ani_end_req [l, 1] = (sbyte)0;
			app.chr_ani_end_req [l, 2] = 0;
		}
		// The alpha, colour and scale request tables use -1 for "no request"; the float scale
		// table uses zero vectors.
		for (int l = 0; l < KEY_DIR_16; l++) {
			for (int j = 0; j < 5; j++) {
				app.btl_chr_alpha_req [l, j] = -1;
			}
		}
		for (int l = 0; l < KEY_DIR_16; l++) {
			for (int j = 0; j < 7; j++) {
				app.btl_chr_color_req [l, j] = -1;
			}
		}
		for (int l = 0; l < KEY_DIR_16; l++) {
			for (int j = 0; j < 6; j++) {
				app.btl_chr_scale_req [l, j] = -1;
			}
		}
		for (int l = 0; l < KEY_DIR_16; l++) {
			for (int j = 0; j < 4; j++) {
				app.btl_chr_scale_req2 [l, j] = -1;
			}
		}
		for (int l = 0; l < KEY_DIR_16; l++) {
			for (int j = 0; j < 2; j++) {
				app.btl_chr_scale_req2f [l, j] = Vector3.zero;
			}
		}
		// Resets the 2D draw requests, movement/rotation requests, message log and all effects
		// before the scalar state below.
		this.draw_2d_req_init (app);
		this.mov_rol_req_reset (app);
		this.btl_msg_log_clear (app);
		efe_all_reset (0, 0);
		app.req_sound [0] = (sbyte)((short)-1);
		app.req_sound [1] = (sbyte)((short)0);
		app.btl_ply_death = 0;
		// Party count and reward totals carry over into a follow-on battle and are cleared only
		// for a fresh one.
		if (app.btl_mayose_next_btl_flg == 0) {
			app.btl_ply_max = 0;
			app.btl_get_exp = 0;
			app.btl_get_gold = 0;
			app.btl_get_skill_point = 0;
			app.btl_get_exp_bonus = (app.btl_get_gold_bonus = (app.btl_get_skill_point_bonus = 0));
			app.btl_high_total_dam2 = 0L;
			app.skl_combo_draw_num_max = (sbyte)0;
			app.get_item_cnt = 0;
			app.btl_shouhi_agp_num = 0;
			app.btl_mst_death_cnt = 0;
		}
		app.a_dam_jojo_up = 0;
		// btl_chr_max is always zeroed, so the next btl_chr_make writes slot 0.
		app.btl_emy_max = 0;
		app.btl_chr_max = 0;
		app.btl_mst_max = 0;
		app.btl_chr_death = 0;
		app.btlemyTime = 0;
		app.btlaniTime = 0;
		app.btldeathTime = 0;
		app.btl_moji_flg = (sbyte)0;
		app.btl_act_stn_time = (sbyte)1;
		app.btl_damage_point = 0L;
		app.forward_cnt = 0;
		app.back_cnt = 0;
		app.other_flg = 0;
		app.Attack_Target = 0;
		app.efe_draw_flg = 0;
		app.battle_efe_idx = (short)-1;
		app.moji_time = 0;
		app.dam_ani_time = 0;
		app.loop_exp_point = 0;
		app.rare_percentage_up = 0;
		this.shared_data.alpha_mode = 0;
		app.dam_draw_position = 0;
		app.reflect_cnt = 0;
		app.reflect_cnt_keep = 0;
		app.skl_combo_num = 0;
		app.skl_combo_draw_num = (app.skl_combo_draw_num_sub = 0);
		app.double_atk_death_time = -1;
		app.atk_dam_late = 1;
		app.result_wait = 0;
		app.get_item_wait = 0;
		app.btl_all_trun = 0;
		app.use_zoku_max = 0;
		this.shared_data.btl_scr_ofs_x = 0;
		this.shared_data.btl_scr_ofs_spd = 0;
		this.shared_data.btl_scr_ofs_x_sub = 0;
		app.btl_scr_mode = 0;
		app.keep_bgm_wait = 0;
		app.get_bskill_num = (sbyte)-1;
		app.tag_set_idx_max = (app.dam_req_idx_max = 0);
		app.draw_req_alpha = 100;
		app.result_phase = 0;
		app.takara_op_ani_wait = 0;
		app.takara_op_end = false;
		app.btl_menu_flg = false;
		app.btl_esc_flg = false;
		app.btl_all_esc_flg = false;
		app.btl_end_flg = false;
		app.ncall_flg = false;
		this.shared_data.back_shake = 0;
		app.attack_hit_flg = false;
		app.draw_dam_num_chk = false;
		app.battle_flg = true;
		// The auto-battle toggle and its kept copy are cleared only when mayose_btl_num is 0.
		if (app.mayose_btl_num == 0) {
			app.btl_auto_flg = (app.btl_auto_flg_keep = false);
		}
		app.battle_end_flg = false;
		this.shared_data.now_effect_draw_flg = 0;
		app.chr_move_flg = false;
		app.flash_req_flg = false;
		app.btl_ranaway_flg = false;
		app.btl_auto_flg_chg_chk_flg = false;
		app.kaiwa_flg = false;
		app.auto_moji_non_kasoku_flg = false;
		// The sensei and fuiuchi flags survive a retry.
		if (app.btl_retry_flg == 0) {
			app.sensei_flg = (app.fuiuchi_flg = false);
		}
		app.kakuri_chk_flg = false;
		app.act_chr_flg = false;
		app.btl_result_flg = false;
		app.res_bonus_end_flg = false;
		app.btl_skl_msg_flg = false;
		app.bcombo_ply_flg = false;
		app.bcombo_ply_flg2 = false;
		app.bcombo_ply_flg2_end = false;
		app.hoshoku_flg = false;
		app.repeat_flg = false;
		app.repeat_end_flg = false;
		app.zenmetu_flg = false;
		app.skill_eisyou_flg = false;
		app.dam_ref_cnt = 0;
		app.auto_lock_flg = false;
		app.skill_dam_up_flg = false;
		app.atk_critical_flg = false;
		app.btl_turn_cnt = 0;
		app.command_ini_wait_time = 0;
		app.btl_act_chr_idx = -1;
		app.ncall_idx = 0;
		app.btl_counter_use_idx = -1;
		app.btl_emy_sum_damage = 0;
		app.btl_skill_idx_bak = -1;
		app.btl_exp_up_flg = (app.btl_exp_up_flg2 = false);
		app.btl_gold_up_flg = (app.btl_gold_up_flg2 = false);
		app.btl_sp_up_flg = (app.btl_sp_up_flg2 = false);
		app.btl_emy_efe_idx = -1;
		app.emy_draw_add_cnt = 0;
		app.ambient_light_chg_tim = 0;
		app.skl_effect_on = false;
		app.boss_cam_flg = false;
		app.bcombo_num_idx = 0;
		app.b_menu_act_time_now = (app.b_menu_act_time = 0);
		GSYS.emy_tex_png_flg = false;
		app.effect_set_flg = false;
		app.stan_button_draw_time = 0;
		app.btl_total_dam = 0L;
		app.btl_toppa_klv = 0;
		app.btl_get_kp = 0;
		app.draw_stat_str_chg_tim = 0;
		app.emy_draw_stat_str_chg_tim = 0;
		app.btl_total_dam2 = 0L;
		app.voice_req_dat = -1;
		app.voice_req_wait = 0;
		app.auto_chg_wait = 0;
		app.rupi_dam_goukei = 0L;
		app.all_hit_count = 0;
		app.moshasu_chr_idx = -1;
		app.com_set_selUse = -1;
		app.com_set_area_check = -1;
		app.scale_pow = 0;
		app.renzoku_koudou_cnt = -1;
		app.sensei_msg_wait = (sbyte)0;
		app.koudou_nyuuryoku_idx = 0;
		app.koudou_use_idx = -1;
		int rnd = this.srnd (app) % 100;
		if (rnd < KEY_DIR_ANA_ALL) {
			rnd = 0;
		} else if (rnd < 85) {
			rnd = 1;
		} else {
			rnd = 2;
		}
		app.limit_burst_efe [0] = null;
		app.chr_hanten_reset_flg = false;
		app.stan_moji_draw_flg = false;
		app.non_tex_load_flg = false;
		app.battle_kyousei_end_flg = false;
		app.resist_flg = false;
		app.ijyou_fuyo_flg = false;
		app.non_escape_flg = false;
		app.stat_msg_set = false;
		app.kiri_msg_draw_flg = false;
		app.llboss_death_flg = false;
		app.btl_tw_flg_set = false;
		app.btl_shokai_chart_flg = false;
		app.exp_up_item_use = false;
		app.exp_up_item_use2 = false;
		app.sp_up_item_use = false;
		app.sp_up_item_use2 = false;
		app.gold_up_item_use = false;
		app.gold_up_item_use2 = false;
		app.gold_up_item_use2 = false;
		app.btl_damage_flg = false;
		app.btl_fever_sel_flg = false;
		app.btl_fever_mode_flg = false;
		app.kuishibari_chk = (app.kuishibari_on_flg = false);
		app.miryou_kaisetu_flg = false;
		app.fast_pos_set_flg = false;
		// The item-drop confirmation flag is raised only when drop_item_use_time_chk returns
		// nonzero.
		btl_main_char_cmd_reset (app);
		app.btl_drop_kakutei_flg = false;
		if (this.drop_item_use_time_chk (app) != 0) {
			app.btl_drop_kakutei_flg = true;
		}
	}
	
	/// <summary>
	/// Returns table value × stat_percent / 100 in 64-bit arithmetic, truncated toward zero. lv
	/// picks the row (0..9) and get_mode the column (0..7). Example: lv 3, get_mode 1 (170) and
	/// stat_percent 150 give 170*150/100 = 255.
	/// </summary>
	private int btl_emy_stat_get (long stat_percent, int lv, int get_mode)
	{
		return (int)((long)this.emy_stat_tbl [lv] [get_mode] * stat_percent / 100L);
	}
	
	/// <summary>
	/// Returns 1 when script variable 478 is in 100..109 or 190..198, and 0 otherwise. For example,
	/// 105 gives 1 and 110 gives 0.
	/// </summary>
	private int otameshi_group_chk (gameSystem.GameLib app)
	{
		int result = 0;
		if (app.scr_hensu [478] >= 100 && app.scr_hensu [478] <= 109 || (app.scr_hensu [478] >= 190 && app.scr_hensu [478] <= 198)) {
			result = 1;
		}
		return result;
	}
	
	/// <summary>
	/// Appends one combatant at slot btl_chr_max and increments it at the end; chr_flg 0 marks a
	/// player. Player stats are stored as given. Enemy stats are percentages of emy_stat_tbl row
	/// lv. Players must be made before enemies, because enemy object slots are computed as idx -
	/// btl_ply_max.
	/// </summary>
	private void btl_chr_make (gameSystem.GameLib app, int chr_flg, int hpmax, int hp, int spmax, int sp, int str, int def, int mnd, int mdef, int agl, int img, int ptn, int stat, int size, int area, int lv, int flg)
	{
		int chr_idx = app.btl_chr_max;
		if (chr_flg == 0) {
			app.btl_ply_max++;
		} else {
			app.btl_emy_max++;
			// Random size bonus, applied only with exactly three players, outside the otameshi
			// group and with btl_esc_flg set. rnd 0..69 gives level +0 at 100%, 70..89 gives +1 at
			// 100%, 90..96 gives +2 at 105%, and 97..99 gives +3 at 110%. Example: rnd 93 stops at
			// i=2, multiplies the slot's existing scale by 1.05 and adds 2 to lv.
			if (app.btl_ply_max == 3 && this.otameshi_group_chk (app) == 0 && app.btl_esc_flg) {
				int[] rate_tbl = new int[] {
					70,
					90,
					97,
					100
				};
				float[] scale_tbl = new float[] {
					100f,
					100f,
					105f,
					110f
				};
				int rnd = this.srnd (app) % 100;
				for (int i = 0; i < rate_tbl.Length; i++) {
					if (rnd < rate_tbl [i]) {
						app.btl_chr_scale [chr_idx, 0] = app.btl_chr_scale [chr_idx, 0] * scale_tbl [i] / 100f;
						app.btl_chr_scale [chr_idx, 1] = app.btl_chr_scale [chr_idx, 1] * scale_tbl [i] / 100f;
						lv += i;
						break;
					}
				}
			}
			// def -1 keeps hpmax and def as raw values instead of table percentages, with hp
			// starting full. The lower clamp below only lifts def when it is exactly 0, so a -1
			// def reaches btl_chr_def unchanged.
			if (def == -1) {
				hpmax = hpmax;
				hp = hpmax;
				def = def;
			} else {
				hpmax = this.btl_emy_stat_get ((long)hpmax, lv, 0);
				hp = hpmax;
				def = this.btl_emy_stat_get ((long)def, lv, 2);
			}
			// The other four enemy stats are always table-scaled, whatever def is.
			str = this.btl_emy_stat_get ((long)str, lv, 1);
			mnd = this.btl_emy_stat_get ((long)mnd, lv, 3);
			mdef = this.btl_emy_stat_get ((long)mdef, lv, 4);
			agl = this.btl_emy_stat_get ((long)agl, lv, 5);
		}
		// agl, str, mnd and mdef are raised to at least 1. The upper limits of 32000 keep the
		// short casts below in range, and hp is capped at 9999999.
		if (agl <= 0) {
			agl = 1;
		}
		if (str <= 0) {
			str = 1;
		}
		if (def == 0) {
			def = 1;
		}
		if (mnd <= 0) {
			mnd = 1;
		}
		if (mdef <= 0) {
			mdef = 1;
		}
		if (agl >= 32000) {
			agl = 32000;
		}
		if (str >= 32000) {
			str = 32000;
		}
		if (def >= 32000) {
			def = 32000;
		}
		if (mnd >= 32000) {
			mnd = 32000;
		}
		if (mdef >= 32000) {
			mdef = 32000;
		}
		if (hpmax >= 9999999) {
			hpmax = 9999999;
		}
		if (hp >= 9999999) {
			hp = 9999999;
		}
		if (spmax >= 32000) {
			spmax = 32000;
		}
		if (sp >= 32000) {
			sp = 32000;
		}
		app.btl_chr_hp_max [chr_idx] = hpmax;
		app.btl_chr_hp [chr_idx] = hp;
		app.btl_chr_hp_write [chr_idx] = hp;
		app.btl_chr_sp_max [chr_idx] = spmax;
		app.btl_chr_sp [chr_idx] = sp;
		app.btl_chr_sp_write [chr_idx] = sp;
		app.btl_chr_str [chr_idx] = (short)str;
		app.btl_chr_def [chr_idx] = (short)def;
		app.btl_chr_mnd [chr_idx] = (short)mnd;
		app.btl_chr_mdef [chr_idx] = (short)mdef;
		app.btl_chr_agl [chr_idx] = (short)agl;
		// The _keep arrays hold the stats as created, separate from the live values.
		app.btl_chr_str_keep [chr_idx] = app.btl_chr_str [chr_idx];
		app.btl_chr_def_keep [chr_idx] = app.btl_chr_def [chr_idx];
		app.btl_chr_mnd_keep [chr_idx] = app.btl_chr_mnd [chr_idx];
		app.btl_chr_mdef_keep [chr_idx] = app.btl_chr_mdef [chr_idx];
		app.btl_chr_agl_keep [chr_idx] = app.btl_chr_agl [chr_idx];

		app.btl_chr_size [chr_idx] = (short)size;
		app.btl_chr_area [chr_idx] = (short)area;
		app.btl_chr_lv [chr_idx] = (sbyte)lv;

		this.btl_chr_clear (app, chr_idx);
		app.btl_chr_stat [chr_idx] = (short)stat;
		// img packs the image number in its low byte and the colour in the next byte. Example: 773
		// gives image 5 and colour 3. A negative img gives image -1 and loads no model.
		app.btl_chr_img_no [chr_idx] = (short)((img < 0) ? -1 : (img & 255));
		app.btl_chr_col_no [chr_idx] = (short)((img >> 8) & 255);
		if (img >= 0) {
			// The model is loaded only while btl_short_cut_num is below KEY_DIR_2.
			if (app.btl_short_cut_num < KEY_DIR_2) {
				this.btl_emy_model_set (app, chr_idx, area, flg);
			}	
		}
		int chr_area = area;
		if (chr_flg != 0) {
			// Size is base + base*(scale-8)/8, that is base*scale/8. Example: image 0 (width 68)
			// at scale 10 gives 68 + 68*2/8 = 85. Enemies therefore need an image number that
			// indexes btl_mon_size_tbl.
			app.btl_chr_width [chr_idx] = (short)(this.btl_mon_size_tbl [(int)app.btl_chr_img_no [chr_idx]] [0] + this.btl_mon_size_tbl [(int)app.btl_chr_img_no [chr_idx]] [0] * (app.btl_chr_scale [chr_idx, 0] - 8f) / 8f);
			app.btl_chr_height [chr_idx] = (short)(this.btl_mon_size_tbl [(int)app.btl_chr_img_no [chr_idx]] [1] + this.btl_mon_size_tbl [(int)app.btl_chr_img_no [chr_idx]] [1] * (app.btl_chr_scale [chr_idx, 1] - 8f) / 8f);
			app.btl_chr_pos_ofsz [chr_idx] = 0f;
		} else {
			// Players get a fixed 70×114 box. Their bp value is read through the formation entry
			// at script variable 1211+area.
			app.btl_chr_width [chr_idx] = 70;
			app.btl_chr_height [chr_idx] = 114;
			app.btl_chr_pos_ofsz [chr_idx] = 0f;
			app.btl_chr_bp_write [chr_idx] = app.scr_hensu [961 + app.scr_hensu [1211 + chr_area]];
		}
		app.btl_chr_max++;
	}
	
	/// <summary>
	/// Linear search of boss_tex_chg_monster. Returns 1 on the first code whose image and colour
	/// both match, and 0 otherwise.
	/// </summary>
	private int btl_boss_tex_chg_emy_chk (gameSystem.GameLib app, int img_no, int col_no)
	{
		int result = 0;
		int count;
		int i;
		int chk_img;
		int chk_col;
		for (count = this.boss_tex_chg_monster.Length, i = 0; i < count; i++) {
			chk_img = ((this.boss_tex_chg_monster [i] < 0) ? -1 : (this.boss_tex_chg_monster [i] & 255));
			chk_col = ((int)this.boss_tex_chg_monster [i] >> 8 & 255);
			if (chk_img == img_no && chk_col == col_no) {
				result = 1;
				break;
			}
		}
		return result;
	}
	
	/// <summary>
	/// Searches the pairs and returns the texture number of the first matching code. It returns 0
	/// when nothing matches, so a stored texture number of 0 looks the same as no match.
	/// </summary>
	private int btl_kachin_tex_chg_emy_chk (gameSystem.GameLib app, int img_no, int col_no)
	{
		int result = 0;
		int count;
		int i;
		int chk_img;
		int chk_col;
		for (count = this.kachin_tex_chg_monster.Length / 2, i = 0; i < count; i++) {
			chk_img = ((this.kachin_tex_chg_monster [i * 2] < 0) ? -1 : (this.kachin_tex_chg_monster [i * 2] & 255));
			chk_col = ((int)this.kachin_tex_chg_monster [i * 2] >> 8 & 255);
			if (chk_img == img_no && chk_col == col_no) {
				result = (int)this.kachin_tex_chg_monster [i * 2 + 1];
				break;
			}
		}
		return result;
	}
	
	/// <summary>
	/// The same pair search over taichou_tex_chg_monster, returning 0 when nothing matches.
	/// </summary>
	private int btl_taichou_tex_chg_emy_chk (gameSystem.GameLib app, int img_no, int col_no)
	{
		int result = 0;
		int count;
		int i;
		int chk_img;
		int chk_col;
		for (count = this.taichou_tex_chg_monster.Length / 2, i = 0; i < count; i++) {
			chk_img = ((this.taichou_tex_chg_monster [i * 2] < 0) ? -1 : (this.taichou_tex_chg_monster [i * 2] & 255));
			chk_col = ((int)this.taichou_tex_chg_monster [i * 2] >> 8 & 255);
			if (chk_img == img_no && chk_col == col_no) {
				result = (int)this.taichou_tex_chg_monster [i * 2 + 1];
				break;
			}
		}
		return result;
	}
	
	/// <summary>
	/// Chooses the texture argument for btl_mon_fbx_road by btl_chr_flg2 bits, in priority order:
	/// 134217728 (kachin table, else KEY_DIR_13), int.MinValue (KEY_DIR_17), 4194304 with a boss
	/// table match (KEY_DIR_14), 67108864 (taichou table, else the colour number), and otherwise
	/// the colour number. The enemy-relative slot idx - btl_ply_max and area - 6 are passed along.
	/// </summary>
	private void btl_emy_model_set (gameSystem.GameLib app, int idx, int area, int flg)
	{
		int tex_no = 0;
		if ((app.btl_chr_flg2 [idx] & 134217728) != 0) {
			tex_no = this.btl_kachin_tex_chg_emy_chk (app, (int)app.btl_chr_img_no [idx], (int)app.btl_chr_col_no [idx]);
			if (tex_no == 0) {
				this.btl_mon_fbx_road (app, (int)app.btl_chr_img_no [idx], KEY_DIR_13, idx - app.btl_ply_max, area - 6);
			} else {
				this.btl_mon_fbx_road (app, (int)app.btl_chr_img_no [idx], tex_no, idx - app.btl_ply_max, area - 6);
			}
		} else if ((app.btl_chr_flg2 [idx] & int.MinValue) != 0) {
			this.btl_mon_fbx_road (app, (int)app.btl_chr_img_no [idx], KEY_DIR_17, idx - app.btl_ply_max, area - 6);
		} else if ((app.btl_chr_flg2 [idx] & 4194304) != 0 && this.btl_boss_tex_chg_emy_chk (app, (int)app.btl_chr_img_no [idx], (int)app.btl_chr_col_no [idx]) != 0) {
			app.btl_chr_col [idx, 0] = 1f;
			app.btl_chr_col [idx, 1] = 1f;
			app.btl_chr_col [idx, 2] = 1f;
			this.btl_mon_fbx_road (app, (int)app.btl_chr_img_no [idx], KEY_DIR_14, idx - app.btl_ply_max, area - 6);
		} else if ((app.btl_chr_flg2 [idx] & 67108864) != 0) {
			tex_no = this.btl_taichou_tex_chg_emy_chk (app, (int)app.btl_chr_img_no [idx], (int)app.btl_chr_col_no [idx]);
			if (tex_no != 0) {
				app.btl_chr_col [idx, 0] = 1f;
				app.btl_chr_col [idx, 1] = 1f;
				app.btl_chr_col [idx, 2] = 1f;
				this.btl_mon_fbx_road (app, (int)app.btl_chr_img_no [idx], tex_no, idx - app.btl_ply_max, area - 6);
			} else {
				this.btl_mon_fbx_road (app, (int)app.btl_chr_img_no [idx], (int)app.btl_chr_col_no [idx], idx - app.btl_ply_max, area - 6);
			}
		} else {
			this.btl_mon_fbx_road (app, (int)app.btl_chr_img_no [idx], (int)app.btl_chr_col_no [idx], idx - app.btl_ply_max, area - 6);
		}
		// The colour is applied after loading, so the white reset from the boss and taichou
		// branches takes effect here.
		this.g3d_col_set_chr (app, (int)app.btl_chr_area [idx], app.btl_chr_col [idx, 0], app.btl_chr_col [idx, 1], app.btl_chr_col [idx, 2], 1f, 0);
		// Boss-bit enemies also get particle 382. The now_act_ply_* fields are filled first with
		// this enemy's object (slot 8 plus the enemy-relative index), its position (efe_pos
		// divided by 100), the wait motion and its scale. The effect object is then looked up by
		// the unique name "efe_wait"+idx.
		if ((app.btl_chr_flg2 [idx] & 4194304) != 0) {
			int startseq = 382;
			string text = "efe_wait" + idx;
			efe_pos_set (app, idx, 1);

			now_act_ply_obj_idx = (byte)(8 + (idx - app.btl_ply_max));
			now_act_ply_obj = GSYS.cobj_data_obj [8 + (idx - app.btl_ply_max)];
			now_act_ply_pos = new Vector3 (app.efe_pos [0] / 100f, app.efe_pos [1] / 100f, app.efe_pos [2] / 100f);
			now_ply_motion_name = this.emy_anime_name_tbl [0];
			now_act_ply_scale = new Vector3 (app.btl_chr_scale [idx, 0], app.btl_chr_scale [idx, 1], app.btl_chr_scale [idx, 2]);

			efe_particle_set (startseq, app.efe_pos [0] / 100f, app.efe_pos [1] / 100f, app.efe_pos [2] / 100f, 0f, 1f, 1f, 0f, new Vector3 (0f, 0f, 0f), new Vector3 (0f, 0f, 0f), text);
			app.btl_efe_obj_id_emy [idx - app.btl_ply_max] = GameObject.Find (text);
		}

		// Starts the Animator at a random time of (srnd % 60)/60 seconds, from 0 up to 59/60. For
		// example, srnd 95 gives 35/60 ≈ 0.58. The null check skips enemies with no loaded object.
		if (GSYS.cobj_data_obj [8 + (idx - app.btl_ply_max)] != null) {
			Animator component = GSYS.cobj_data_obj [8 + (idx - app.btl_ply_max)].GetComponent<Animator> ();
			component.PlayInFixedTime (0, -1, this.srnd (app) % 60 / 60f);
		}
	}
	
	/// <summary>
	/// Needs btl_ply_max and btl_emy_max from the btl_chr_make calls. Players get row 0 when script
	/// variable 699 + their formation entry is 0, and row 1 otherwise. Enemies get row 0 for area ≤
	/// 8, row 1 for 9..11 and row 2 above that; for example, area 10 gives row 1.
	/// </summary>
	private void btl_chr_pos_set (gameSystem.GameLib app)
	{
		for (int i = 0; i < app.btl_ply_max; i++) {
			if (app.scr_hensu [699 + app.scr_hensu [1211 + i]] == 0) {
				app.btl_chr_pos [i] = 0;
			} else {
				app.btl_chr_pos [i] = 1;
			}
		}
		for (int i = 0; i < app.btl_emy_max; i++) {
			if (app.btl_chr_area [i + app.btl_ply_max] <= 8) {
				app.btl_chr_pos [i + app.btl_ply_max] = 0;
			} else if (app.btl_chr_area [i + app.btl_ply_max] <= 11) {
				app.btl_chr_pos [i + app.btl_ply_max] = 1;
			} else {
				app.btl_chr_pos [i + app.btl_ply_max] = 2;
			}
		}
	}
}

/*
 * Brings a fallen battle character back to life and decides whether a skill may be used.
 * revival_set restores HP, trims flag bits, clears status and puts the index back into both action
 * queues, then runs either party-member or monster restoration. skill_use_chk returns 0 when the
 * skill is usable, 1 when blocked, and 2 for an SP shortfall outside mode 1.
 */
using UnityEngine;
using UnityEngine.UI;

public partial class gameSystem {
	
	void revival_set(GameLib app, int idx, int dat)
	{
		if (dat > 0)
		{
			// dat is a percentage of max HP, truncated by integer division: max 250 with dat 40
			// gives 100, and max 3 with dat 10 gives 0.
			app.btl_chr_hp[idx] = app.btl_chr_hp_max[idx] * dat / 100;
		}
		else
		{
			// A non-positive dat revives with 1 HP, lowered to the maximum if that is smaller.
			app.btl_chr_hp[idx] = 1;
			if (app.btl_chr_hp[idx] > app.btl_chr_hp_max[idx])
			{
				app.btl_chr_hp[idx] = app.btl_chr_hp_max[idx];
			}
		}
		app.btl_chr_hp_write[idx] = app.btl_chr_hp[idx];
		// Each AND mask keeps only its listed bits, so every other flag from before death is
		// cleared.
		app.btl_chr_flg[idx] &= 33554432;
		app.btl_chr_flg2[idx] &= -1925184512;
		app.btl_chr_flg3[idx] &= 148;
		app.btl_chr_stat[idx] = 0;
		app.btl_act_que_time_cnt[idx] = app.btl_act_stn_time * KEY_DIR_26;
		app.btl_chr_death--;
		// The slot is computed after the death count drops: with btl_chr_max 8 and death going
		// from 3 to 2, idx goes into slot 5.
		app.btl_act_que_tbl[app.btl_chr_max - app.btl_chr_death - 1] = (short)idx;
		if (idx < app.btl_ply_max)
		{
			if (app.btl_efe_obj_id_ijou[idx] != null)
			{
				app.btl_efe_obj_id_ijou[idx].active = false;
			}
			int obj_idx = app.scr_hensu[1211 + idx];
			obj_ani_end_set(app, 2, obj_idx, 1);
			obj_nakama_ani_end_set(app, 2, obj_idx, 1);
			app.btl_ply_death--;
			if (app.btl_chr_area[idx] == 0)
			{
				app.btl_jinkei_type = app.scr_hensu[4675 + app.scr_hensu[4455] * 3 + app.scr_hensu[1211 + idx]];
			}
			// A matching formation effect overrides the revival percentage with full HP.
			if (jinkei_kouka_chk(app, idx, KEY_DIR_3, 0) != 0)
			{
				app.btl_chr_hp_write[idx] = (app.btl_chr_hp[idx] = app.btl_chr_hp_max[idx]);
			}
			jskill_chk(app, idx, 0);
		}
		else
		{
			if (app.btl_chr_vector[idx] != 0)
			{
				app.btl_chr_vector[idx] = 0;
			}
			// Each axis is the table size value times the per-axis default size, divided by 100.
			app.btl_chr_scale[idx, 0] = (float)app.monster_dat_tbl[idx - app.btl_ply_max][2] * btl_mon_def_size_get(app, idx - app.btl_ply_max, 0) / 100f;
			app.btl_chr_scale[idx, 1] = (float)app.monster_dat_tbl[idx - app.btl_ply_max][2] * btl_mon_def_size_get(app, idx - app.btl_ply_max, 1) / 100f;
			// A nonzero flip check mirrors the monster by negating its x scale.
			if (hanten_emy_chk(app.monster_dat_tbl[idx - app.btl_ply_max][0] < 0 ? -1 : app.monster_dat_tbl[idx - app.btl_ply_max][0] & 0xFF) != 0)
			{
				app.btl_chr_scale[idx, 0] *= -1f;
			}
			M_postScale(8 + idx - app.btl_ply_max, app.btl_chr_scale[idx, 0], app.btl_chr_scale[idx, 1], app.btl_chr_scale[idx, 2]);
			app.btl_mst_max++;
			app.btl_chr_death_turn[idx - app.btl_ply_max] = 0;
			app.btl_mst_zoku[idx - app.btl_ply_max] = (sbyte)app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_SC_DN];
			area_emy_idx_set(app, app.btl_chr_area[idx], idx, app.btl_chr_size[idx]);
			for (int i = 0; i < KEY_DIR_6; i++)
			{
				app.btl_mon_ev_cnt[idx - app.btl_ply_max][i] = 0;
				app.btl_mon_ev_chk[idx - app.btl_ply_max][i] = false;
			}
			if ((app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_7] & KEY_DIR_2) != 0)
			{
				app.btl_chr_flg2[idx] |= 262144;
			}
		}
		// Uses the same slot as the main queue because btl_chr_death has not changed since.
		app.btl_act_que_tbl_back[app.btl_chr_max - app.btl_chr_death - 1] = (short)idx;
	}

	int skill_use_chk(GameLib app, int chr, int skill_no, int skill_tbl_idx, int skill_chr_idx, int sp, int mode)
	{
		int result = 0;
		int shouhi_sp = 0;
		int blocked = 1;
		// Once a skill selection is set, any other skill is refused at once.
		if (app.btl_skl_use_select != -1 && app.btl_skl_use_select != (short)skill_no)
		{
			return blocked;
		}
		if (result == 0)
		{
			if (mode == 1)
			{
				int chrNum = btl_tidx_get(app, chr);
				if (!app.bcombo_ply_flg2 && skill_data_tbl[skill_no][10] == 91 && skill_use_item_chk(app, skill_data_tbl[skill_no][KEY_DIR_SC_DN]) == 0)
				{
					result = blocked;
				}
				else if (skill_data_tbl[skill_no][10] == 272 && app.btl_chr_area[chrNum] < 3)
				{
					result = blocked;
				}
				else if (skill_data_tbl[skill_no][9] == 66 && app.scr_hensu[440] != 0)
				{
					result = blocked;
				}
				else if (skill_no >= KEY_DIR_4 && skill_no < KEY_DIR_7)
				{
					if (!app.bcombo_ply_flg2)
					{
						result = blocked;
					}
				}
				else
				{
					// The SP cost is checked first, then the rule needing more than one living
					// character, then cooldown, which combo or fever mode bypasses.
					shouhi_sp = ace_shouhi_sp_get(app, chrNum, skill_data_tbl[skill_no][0], skill_no);
					if (sp < shouhi_sp)
					{
						result = blocked;
					}
					else if (skill_data_tbl[skill_no][KEY_DIR_SC_UP] == -6 && living_chr_get(app, 0) <= 1 && skill_data_tbl[skill_no][9] != KEY_DIR_8)
					{
						result = blocked;
					}
					else if (skill_cool_time_get(app, chrNum, skill_no, skill_tbl_idx, skill_chr_idx) == 0 && !app.bcombo_ply_flg2 && !app.btl_fever_mode_flg)
					{
						result = blocked;
					}
				}
			}
			else if (skill_data_tbl[skill_no][3] != 10 && skill_data_tbl[skill_no][3] != KEY_DIR_SC_UP && skill_data_tbl[skill_no][9] != 250 && skill_data_tbl[skill_no][10] != 250 && skill_data_tbl[skill_no][9] != 133 && skill_data_tbl[skill_no][10] != 133)
			{
				result = blocked;
			}
			else if (sp < ace_shouhi_sp_get(app, btl_tidx_get(app, chr), skill_data_tbl[skill_no][0], skill_no))
			{
				result = 2;
			}
		}
		return result;
	}
}

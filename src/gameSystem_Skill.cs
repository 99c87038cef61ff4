/*
 * Battle and item helper routines for the gameSystem partial class. They read and write the shared
 * GameLib state passed in as app, mostly its scr_hensu and scr_flg arrays and its per-character
 * btl_ arrays. Party members are found through the six-slot table starting at scr_hensu[1211],
 * where -1 marks an empty slot; btl_tidx_get and btl_tidx_get2 convert between slot numbers and
 * packed positions that skip empty slots. Equipment effect totals come from soubi_kouka_chk_sub,
 * which several checks here call. Difficulty scaling uses the three percent tables held as fields,
 * indexed by scr_flg[140].
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public partial class gameSystem
{
	/// <summary>
	/// Jagged table of command codes; btl_com_idx_get searches row 1 + koudou_nyuuryoku_idx and
	/// returns the matching column.
	/// </summary>
	private short[][] btl_com_tbl;
	/// <summary>
	/// Each row lists the item numbers a skill needs; their held counts sit at scr_flg[720 + item],
	/// which skill_use_item_shouhi_set decrements.
	/// </summary>
	private short[][] skill_use_item_list;
	/// <summary>
	/// Percent multipliers indexed by the difficulty value scr_flg[140], so that value must stay
	/// within 0 to 3; with every entry at 100 the scaling in btl_nanido_param_get leaves results at
	/// 100.
	/// </summary>
	private int[] game_lv_late = { 100, 100, 100, 100 };
	private int[] game_lv_def_late = { 100, 100, 100, 100 };
	private int[] game_lv_spd_late = { 100, 100, 100, 100 };
	/// <summary>
	/// Model numbers matched by hanten_emy_chk and hanten_otomo_chk; while these arrays are empty
	/// both checks return 0.
	/// </summary>
	private short[] hanten_emy_model_tbl = { };
	private short[] hanten_otomo_model_tbl = { };

	/// <summary>
	/// Returns 1 when the item may be used and 0 when not. Bits of column 2 of item_effect_no_tbl
	/// are tested in a fixed order and only the first matching bit's rule applies; a column 0 value
	/// of -1 rejects the item before any bit is tested.
	/// </summary>
	int exp_up_item_use_chk(GameLib app, int item_no)
	{
		int sts = 1;

		if (item_effect_no_tbl[item_no][0] == -1)
		{
			sts = 0;
		}
		else if ((item_effect_no_tbl[item_no][2] & 0x00100000) != 0)
		{
			// Items with this bit are rejected whenever drop_item_use_time_chk reports nonzero.
			if (drop_item_use_time_chk(app) != 0)
			{
				sts = 0;
			}
		}
		else if ((item_effect_no_tbl[item_no][2] & 0x00000100) != 0)
		{
			// With this bit, a nonzero drop check still allows use if any of three entries below
			// qualifies.
			if (drop_item_use_time_chk(app) != 0)
			{
				int ii;
				for (ii = 0; ii < 3; ii++)
				{
					// The entries start at 4365 + scr_hensu[4455]*9 + (slot value of the acting
					// character)*3. For example, scr_hensu[4455] = 1 and character 2 give entries
					// 4380 to 4382. An entry of -1 is skipped, and an entry qualifies when
					// scr_hensu[4567 + entry] is below 99.
					if (app.scr_hensu[(4365 + app.scr_hensu[4455] * 9) + app.scr_hensu[(1211 + app.btl_act_que_tbl[0])] * 3 + ii] != -1
						&& app.scr_hensu[(4567 + app.scr_hensu[(4365 + app.scr_hensu[4455] * 9) + app.scr_hensu[(1211 + app.btl_act_que_tbl[0])] * 3 + ii])] < 99
						)
					{
						break;
					}
				}
				// ii reaching 3 means the loop never broke, so no entry qualified.
				if (ii == 3)
				{
					sts = 0;
				}
			}
		}
		else if ((item_effect_no_tbl[item_no][2] & 0x800) != 0)
		{
			// Items with bit 0x800 are refused for the listed scr_hensu[478] values or when
			// scr_flg[142] is set. Otherwise column 3 picks a pair of item numbers, and each item
			// is refused once its own app flag is already set.
			if (app.scr_hensu[478] == 170
				|| app.scr_hensu[478] == 173
				|| app.scr_hensu[478] == 999
				|| app.scr_hensu[478] == 999
				|| app.scr_hensu[478] == 150
				|| app.scr_flg[142] != 0
				)
			{
				sts = 0;
			}
			else if (item_effect_no_tbl[item_no][3] == 0)
			{
				if (item_no == 57 && app.exp_up_item_use)
				{
					sts = 0;
				}
				else if (item_no == 58 && app.exp_up_item_use2)
				{
					sts = 0;
				}
			}
			else if (item_effect_no_tbl[item_no][3] == 1)
			{
				if (item_no == 59 && app.sp_up_item_use)
				{
					sts = 0;
				}
				else if (item_no == 60 && app.sp_up_item_use2)
				{
					sts = 0;
				}
			}
			else if (item_effect_no_tbl[item_no][3] == 2)
			{
				if (item_no == 61 && app.gold_up_item_use)
				{
					sts = 0;
				}
				else if (item_no == 62 && app.gold_up_item_use2)
				{
					sts = 0;
				}
			}
		}
		else if ((item_effect_no_tbl[item_no][2] & 0x20000000) != 0)
		{
			// This bit requires scr_hensu[1] to be at least 90.
			if (app.scr_hensu[1] < 90)
			{
				sts = 0;
			}
		}

		return sts;
	}

	/// <summary>
	/// Returns 0 for skills that must not be repeated: skill numbers 18 to 20, skills whose column
	/// 3 is 9 or 11, and skills whose column 9 or 10 equals any code in unreplay_skl. All other
	/// skills return 1.
	/// </summary>
	int non_repeat_skill_chk(GameLib app, int skill_no)
	{
		int sts = 1;
		short[] unreplay_skl = new short[]{84,32,202,92,60,31,99,159,147,156,178,150,227,139,103,41,75,22,19,182,20,64,259,262,263};

		if (skill_no >= (18) && skill_no < (21))
		{
			sts = 0;
		}
		else if (skill_data_tbl[skill_no][3] == 9 || skill_data_tbl[skill_no][3] == 11)
		{
			sts = 0;
		}
		else
		{
			for (int max = unreplay_skl.Length, idx = 0; idx < max; idx++)
			{
				if (skill_data_tbl[skill_no][9] == unreplay_skl[idx] || skill_data_tbl[skill_no][10] == unreplay_skl[idx])
				{
					sts = 0;
					break;
				}
			}
		}
		return sts;
	}

	int soubi_kouka_chk(GameLib app, int idx, int chk_kouka)
	{
		return soubi_kouka_chk_sub(app, idx, chk_kouka, 0);
	}

	/// <summary>
	/// Sums the values of equipment effects equal to chk_kouka over the chosen character's equipped
	/// items, or over all six slots when idx is -1. Each item number minus 80 selects a
	/// soubi_kouka_tbl row: column 0 or 1 names an effect and column 2 or 3 gives its value. Column
	/// 0 is tested first, so each item adds at most once. As a side effect, kouka_hatudou_soubi
	/// holds the last matching item number.
	/// </summary>
	int soubi_kouka_chk_sub(GameLib app, int idx, int chk_kouka, int mode)
	{
		int kouka_kazu = 0;
		int sts_flg = 0;
		int int_idx = idx;
		int int_max = idx + 1;

		// During battle an index at or beyond btl_ply_max is on the enemy side and yields 0,
		// unless mode is 3.
		if (app.battle_flg && idx >= app.btl_ply_max && mode != 3)
		{
			return (0);
		}

		// Mode 4 skips the scan and returns 0.
		if (mode != 4)
		{
			if (mode == 2)
			{
				if (app.skillIdxSta >= (0) && app.skillIdxSta < (0))
				{
					mode = 1;
				}
				else
				{
					mode = 0;
				}
			}
			if (idx == -1)
			{
				int_idx = 0;
				int_max = 6;
			}
			else if (app.battle_flg || app.battle_end_flg)
			{
				if (mode != 3)
				{
					int_idx = idx;
					int_max = idx + 1;
				}
			}
			// Mode 3 only bypasses the enemy-side guard above; after that it acts as mode 0.
			if (mode == 3)
			{
				mode = 0;
			}

			for (int chr_idx = int_idx; chr_idx < int_max; chr_idx++)
			{
				// Only character numbers 0 to 4 have equipment read; -1 marks an empty slot.
				int chr_no = app.scr_hensu[(1211 + chr_idx)];

				if (chr_no < 5 && chr_no != -1)
				{
					int soubi_add;

					// Three equipment slots sit at 675 + chr with a stride of 8, and two more sit
					// at 627 + chr and 755 + chr.
					int soubi1 = app.scr_hensu[(675 + chr_no)];
					int soubi2 = app.scr_hensu[(675 + chr_no) + 1 * 8];
					int soubi3 = app.scr_hensu[(675 + chr_no) + 2 * 8];

					int soubi4_0 = app.scr_hensu[(627 + chr_no)];
					int soubi5_0 = app.scr_hensu[(755 + chr_no)];

					// Subtracting 80 turns item numbers into table rows; for example, item 83
					// becomes row 3. Values below 80 become negative and are skipped by the checks
					// that follow.
					soubi1 -= 80;
					soubi2 -= 80;
					soubi3 -= 80;
					soubi4_0 -= 80;
					soubi5_0 -= 80;

					soubi_add = 0;
					if (soubi1 >= 0)
					{
						if (soubi_kouka_tbl[soubi1][0] == chk_kouka)
						{
							soubi_add += soubi_kouka_tbl[soubi1][2];
							app.kouka_hatudou_soubi = (short)(soubi1 + 80);
							sts_flg = 1;
						}
						else if (soubi_kouka_tbl[soubi1][1] == chk_kouka)
						{
							soubi_add += soubi_kouka_tbl[soubi1][3];
							app.kouka_hatudou_soubi = (short)(soubi1 + 80);
							sts_flg = 1;
						}
					}
					if (soubi2 >= 0)
					{
						if (soubi_kouka_tbl[soubi2][0] == chk_kouka)
						{
							soubi_add += soubi_kouka_tbl[soubi2][2];
							app.kouka_hatudou_soubi = (short)(soubi2 + 80);
							sts_flg = 1;
						}
						else if (soubi_kouka_tbl[soubi2][1] == chk_kouka)
						{
							soubi_add += soubi_kouka_tbl[soubi2][3];
							app.kouka_hatudou_soubi = (short)(soubi2 + 80);
							sts_flg = 1;
						}
					}
					if (soubi3 >= 0)
					{
						if (soubi_kouka_tbl[soubi3][0] == chk_kouka)
						{
							soubi_add += soubi_kouka_tbl[soubi3][2];
							app.kouka_hatudou_soubi = (short)(soubi3 + 80);
							sts_flg = 1;
						}
						else if (soubi_kouka_tbl[soubi3][1] == chk_kouka)
						{
							soubi_add += soubi_kouka_tbl[soubi3][3];
							app.kouka_hatudou_soubi = (short)(soubi3 + 80);
							sts_flg = 1;
						}
					}
					if (soubi4_0 >= 0)
					{
						if (soubi_kouka_tbl[soubi4_0][0] == chk_kouka)
						{
							soubi_add += soubi_kouka_tbl[soubi4_0][2];
							app.kouka_hatudou_soubi = (short)(soubi4_0 + 80);
							sts_flg = 1;
						}
						else if (soubi_kouka_tbl[soubi4_0][1] == chk_kouka)
						{
							soubi_add += soubi_kouka_tbl[soubi4_0][3];
							app.kouka_hatudou_soubi = (short)(soubi4_0 + 80);
							sts_flg = 1;
						}
					}
					if (soubi5_0 >= 0)
					{
						if (soubi_kouka_tbl[soubi5_0][0] == chk_kouka)
						{
							soubi_add += soubi_kouka_tbl[soubi5_0][2];
							app.kouka_hatudou_soubi = (short)(soubi5_0 + 80);
							sts_flg = 1;
						}
						else if (soubi_kouka_tbl[soubi5_0][1] == chk_kouka)
						{
							soubi_add += soubi_kouka_tbl[soubi5_0][3];
							app.kouka_hatudou_soubi = (short)(soubi5_0 + 80);
							sts_flg = 1;
						}
					}
					kouka_kazu += soubi_add;
				}
			}

			// A match whose value is 0 still returns 1. For example, one matching item with value
			// 0 returns 1, so callers that test for nonzero see the effect as present.
			if (sts_flg != 0 && kouka_kazu == 0)
			{
				kouka_kazu = 1;
			}
		}

		return (kouka_kazu);
	}

	/// <summary>
	/// Returns 1 when model_no appears in hanten_emy_model_tbl, otherwise 0.
	/// </summary>
	int hanten_emy_chk(int model_no)
	{
		int sts_flg = 0;

		for (int max = hanten_emy_model_tbl.Length, idx = 0; idx < max; idx++)
		{
			if (model_no == hanten_emy_model_tbl[idx])
			{
				sts_flg = 1;
				break;
			}
		}

		return sts_flg;
	}

	/// <summary>
	/// Returns 1 when model_no appears in hanten_otomo_model_tbl, otherwise 0.
	/// </summary>
	int hanten_otomo_chk(int model_no)
	{
		int sts_flg = 0;

		for (int max = hanten_otomo_model_tbl.Length, idx = 0; idx < max; idx++)
		{
			if (model_no == hanten_otomo_model_tbl[idx])
			{
				sts_flg = 1;
				break;
			}
		}

		return sts_flg;
	}

	int bonus_kibako_chk(GameLib app)
	{
		int sts_flg = 0;

		return sts_flg;
	}

	/// <summary>
	/// Enemies take battle indices btl_ply_max to btl_chr_max - 1, while btl_emy_no is indexed from
	/// 0, hence the subtraction. Returns 1 when any enemy with number emy_no has positive
	/// btl_chr_hp_write.
	/// </summary>
	int living_emy_chk(GameLib app, int emy_no)
	{
		int sts_flg = 0;

		for (int mon_idx = app.btl_ply_max; mon_idx < app.btl_chr_max; mon_idx++)
		{
			if (app.btl_emy_no[mon_idx - app.btl_ply_max] == emy_no && app.btl_chr_hp_write[mon_idx] > 0)
			{
				sts_flg = 1;
			}
		}

		return (sts_flg);
	}
	int tag_energy_get(GameLib app, int team_idx)
	{
		int team_eng = -1;

		return (team_eng);
	}
	/// <summary>
	/// Returns the first of the 12 battle indices whose area equals area, or -1 if none does.
	/// </summary>
	int btl_area_chr_get(GameLib app, int area)
	{
		int chr_idx = -1;

		for (int idx = 0; idx < 12; idx++)
		{
			if (app.btl_chr_area[idx] == area)
			{
				chr_idx = idx;
				break;
			}
		}
		return (chr_idx);
	}

	/// <summary>
	/// Converts a character number to its packed position among occupied slots. For example, with
	/// slots {3, -1, 5, ...}, character 5 gives 1. Returns -1 if the character is not found.
	/// </summary>
	int btl_tidx_get(GameLib app, int chr)
	{
		int tidx = -1;

		for (int i = 0, j = 0; i < 6; i++)
		{
			if (app.scr_hensu[(1211 + i)] == chr)
			{
				tidx = j;
				break;
			}
			else if (app.scr_hensu[(1211 + i)] != -1)
			{
				j += 1;
			}
		}
		return (tidx);
	}
	/// <summary>
	/// Inverse of btl_tidx_get: maps a packed position back to its slot number. For example, with
	/// slots {3, -1, 5, ...}, packed position 1 gives slot 2. Returns -1 when idx is out of range.
	/// </summary>
	int btl_tidx_get2(GameLib app, int idx)
	{
		int i, j;
		int tidx = -1;

		for (i = 0, j = 0; i < 6; i++)
		{
			if (app.scr_hensu[1211 + i] != -1)
			{
				if (j == idx)
				{
					tidx = i;
					break;
				}
				j += 1;
			}
		}
		return (tidx);
	}

	/// <summary>
	/// Party members whose area is 3 or above report 0; enemies always report their value.
	/// btl_chr_hpw_get and btl_chr_hpmax_get below apply the same rule.
	/// </summary>
	int btl_chr_hp_get(GameLib app, int idx)
	{
		int hp = 0;
		if (app.btl_chr_area[idx] < 3 || idx >= app.btl_ply_max)
		{
			hp = app.btl_chr_hp[idx];
		}
		return (hp);
	}

	int btl_chr_hpw_get(GameLib app, int idx)
	{
		int hp = 0;
		if (app.btl_chr_area[idx] < 3 || idx >= app.btl_ply_max)
		{
			hp = app.btl_chr_hp_write[idx];
		}
		return (hp);
	}

	int btl_chr_hpmax_get(GameLib app, int idx)
	{
		int hp = 0;
		if (app.btl_chr_area[idx] < 3 || idx >= app.btl_ply_max)
		{
			hp = app.btl_chr_hp_max[idx];
		}
		return (hp);
	}

	/// <summary>
	/// Writes battle HP back to the script variables for the first leader_num_get slots whose area
	/// is below 3. The damage taken (max minus current) is subtracted from chr_para_get field 8.
	/// For example, max 120, current 90 and a field value of 120 write 90 through sint_set2 at 555
	/// + chr and 1276 + chr.
	/// </summary>
	void btl_hp_hensu_set(GameLib app)
	{
		int max = leader_num_get(app);
		int chr_no;
		int hp_dif;
		int n_hp;

		for (int idx = 0; idx < max; idx++)
		{
			chr_no = app.scr_hensu[1211 + idx];
			if (app.btl_chr_area[idx] < 3)
			{
				hp_dif = app.btl_chr_hp_max[idx] - app.btl_chr_hp[idx];
				n_hp = chr_para_get(app, chr_no, 8);
				sint_set2(app, app.scr_hensu, 555 + chr_no, 1276 + chr_no, n_hp - hp_dif);
			}
		}
	}

	int btl_coudou_data_idx_get(GameLib app, int idx)
	{
		int coudou_dat_idx = 0;

		return (coudou_dat_idx);
	}

	/// <summary>
	/// Stores one command in row koudou_nyuuryoku_idx of main_koudou_data. Note that the column
	/// order is idx, cmd_type, tag, dat, nakama_idx, nskl_idx, so tag is stored before dat.
	/// </summary>
	void btl_main_char_cmd_keep( GameLib app, int idx, int cmd_type, int dat, int tag, int nakama_idx, int nskl_idx)
	{
		app.main_koudou_data[(int)app.koudou_nyuuryoku_idx, 0] = (short)idx;
		app.main_koudou_data[(int)app.koudou_nyuuryoku_idx, 1] = (short)cmd_type;
		app.main_koudou_data[(int)app.koudou_nyuuryoku_idx, 2] = (short)tag;
		app.main_koudou_data[(int)app.koudou_nyuuryoku_idx, 3] = (short)dat;
		app.main_koudou_data[(int)app.koudou_nyuuryoku_idx, 4] = (short)nakama_idx;
		app.main_koudou_data[(int)app.koudou_nyuuryoku_idx, 5] = (short)nskl_idx;

		// In combo mode, until the row index reaches nakama_kazu_get for the acting character,
		// this advances to the next row and sends the phase back to take_kiki so another command
		// can be entered. It also clears bit 4 of the actor's flags and resets skillIdxSta.
		if (app.bcombo_ply_flg2 && app.koudou_nyuuryoku_idx != nakama_kazu_get(app, app.scr_hensu[1211 + app.btl_act_que_tbl[0]]))
		{
			app.koudou_nyuuryoku_idx++;
			app.ret_btl_pha_idx = 0;
			app.btl_pha = btl_phase_t.take_kiki;
			app.btl_chr_flg[app.btl_act_que_tbl[0]] &= ~4;
			app.skillIdxSta = 0;
		}
	}

	/// <summary>
	/// Clears all six columns of the four command rows that btl_main_char_cmd_keep fills.
	/// </summary>
	void btl_main_char_cmd_reset(GameLib app)
	{
		for(int i = 0; i < 4; i++)
		{
			app.main_koudou_data[i,0] = 0;
			app.main_koudou_data[i,1] = 0;
			app.main_koudou_data[i,2] = 0;
			app.main_koudou_data[i,3] = 0;
			app.main_koudou_data[i,4] = 0;
			app.main_koudou_data[i,5] = 0;
		}
	}

	/// <summary>
	/// Returns 1 when btl_chr_vector is nonzero.
	/// </summary>
	int btl_vector_flg_chk( GameLib app, int idx)
	{
		int sts_flg = 0;

		if (app.btl_chr_vector[idx] != 0)
		{
			sts_flg = 1;
		}
		return (sts_flg);
	}

	/// <summary>
	/// Returns 1 when any bit of flg is set in btl_chr_stat[idx].
	/// </summary>
	int btl_stat_chk( GameLib app, int idx, int flg)
	{
		int sts_flg = 0;
		int yuusen_idx = -1;

		if ((app.btl_chr_stat[idx] & flg) != 0)
		{
			sts_flg++;
		}
		if (yuusen_idx != -1 && (app.btl_chr_stat[yuusen_idx] & flg) != 0)
		{
			sts_flg++;
		}
		return (sts_flg);
	}

	/// <summary>
	/// mode selects the flag array: 0 or 1 uses btl_chr_flg, 2 uses btl_chr_flg2 and 3 uses
	/// btl_chr_flg3. Any other mode returns 0.
	/// </summary>
	int btl_flg_chk(GameLib app, int idx, int flg, int mode)
	{
		int sts_flg = 0;
		int yuusen_idx = -1;

		if (mode == 0 || mode == 1)
		{
			if ((app.btl_chr_flg[idx] & flg) != 0)
			{
				sts_flg++;
			}
			if (yuusen_idx != -1 && (app.btl_chr_flg[yuusen_idx] & flg) != 0)
			{
				sts_flg++;
			}
		}
		else if (mode == 2)
		{
			if ((app.btl_chr_flg2[idx] & flg) != 0)
			{
				sts_flg++;
			}
			if (yuusen_idx != -1 && (app.btl_chr_flg2[yuusen_idx] & flg) != 0)
			{
				sts_flg++;
			}
		}
		else if (mode == 3)
		{
			if ((app.btl_chr_flg3[idx] & flg) != 0)
			{
				sts_flg++;
			}
			if (yuusen_idx != -1 && (app.btl_chr_flg3[yuusen_idx] & flg) != 0)
			{
				sts_flg++;
			}
		}
		return (sts_flg);
	}

	void sub_chr_effect_req_chk(GameLib app, int draw_efe, int act_idx, int target, int wait, int mode, int efe_mode)
	{
	}
	int partner_zoku_get(GameLib app, int act_idx)
	{
		int zoku_no = -1;

		return (zoku_no);
	}

	/// <summary>
	/// Returns 1 when idx is at the head of the action queue.
	/// </summary>
	int act_chr_chk(GameLib app, int idx)
	{
		int sts_flg = 0;

		if (idx == app.btl_act_que_tbl[0])
		{
			sts_flg = 1;
		}
		return (sts_flg);
	}

	/// <summary>
	/// Returns the column of com in the current input row. A missing code also returns 0, which
	/// looks the same as a match in column 0.
	/// </summary>
	int btl_com_idx_get(GameLib app, int com)
	{
		int com_area = 0;

		for (int msg_idx = 0, msg_max = btl_com_tbl[(1 + app.koudou_nyuuryoku_idx)].Length; msg_idx < msg_max; msg_idx++)
		{
			if (com == btl_com_tbl[(1 + app.koudou_nyuuryoku_idx)][msg_idx])
			{
				com_area = msg_idx;
				break;
			}
		}
		return (com_area);
	}
	int btl_main_chr_get(GameLib app, int idx)
	{
		return (idx);
	}

	/// <summary>
	/// Counts party members among the first leader_num_get slots that have HP above 0 and stat bit
	/// 0x2000 set.
	/// </summary>
	int btl_ply_rock_cnt_get(GameLib app)
	{
		int rock_kazu = 0;
		int max = leader_num_get(app);

		for (int idx = 0; idx < max; idx++)
		{
			if (app.btl_chr_hp[idx] > 0 && (app.btl_chr_stat[idx] & 0x2000) != 0)
			{
				rock_kazu++;
			}
		}

		return (rock_kazu);
	}

	/// <summary>
	/// tag_idx must be an enemy index, since monster_dat_tbl is indexed by tag_idx - btl_ply_max.
	/// For types 2 and 8, efe_pos_set and efe_pos_hosei_chk fill efe_pos, and y is lowered by
	/// efe_pos[1]/100. x moves back by 1 + (width*105/100)/200. For example, width 200 gives
	/// 210/200 = 1.05, so x drops by 2.05. x is floored at -6.36 and z is raised by 14.
	/// </summary>
	public Vector3 btl_chr_ippo_temae_get(GameLib app, Vector3 vec, int tag_idx)
	{
		if (app.monster_dat_tbl[tag_idx - app.btl_ply_max][1] == 2 ||
			app.monster_dat_tbl[tag_idx - app.btl_ply_max][1] == 8)
		{
			efe_pos_set(app, tag_idx, 1);
			efe_pos_hosei_chk(app, tag_idx, -1);
			vec.y -= (app.efe_pos[1] / 100f);
		}
		vec.x -= (1 + (((app.btl_chr_width[tag_idx] * 105) / 100) / 200f));
		if (vec.x < -6.36f)
		{
			vec.x = -6.36f;
		}
		vec.z += 14;

		return (vec);
	}

	int btl_support_skl_chk(GameLib app)
	{
		int tag_idx = -1;

		return (tag_idx);
	}

	/// <summary>
	/// Only when flg2 has either bit of 0x42000000 and no equipment gives effect 195: both bits are
	/// cleared, the position is reset, and a scale request restores btl_chr_scale_kp[idx,0]*100.
	/// </summary>
	void stat_mini_reset(GameLib app, int idx)
	{
		if ((app.btl_chr_flg2[idx] & 0x42000000) != 0)
		{
			if ((soubi_kouka_chk_sub(app, idx, 195, 1)) == 0)
			{
				app.btl_chr_flg2[idx] &= ~0x42000000;
				btl_mini_pos_reset(app, idx);
				btl_chr_scale_req_set(app, idx, (int)(app.btl_chr_scale_kp[idx, 0] * 100), 60, 20);
			}
		}
	}

	/// <summary>
	/// With btl_auto_flg on, party characters get animation 11 and enemies get animation 5. With it
	/// off, those same animations are ended. Enemy objects are numbered 8 + enemy offset.
	/// </summary>
	void btl_auto_motion_chg(GameLib app)
	{
		int chr;

		for (int chr_idx = 0; chr_idx < app.btl_ply_max; chr_idx++)
		{
			chr = app.scr_hensu[1211 + chr_idx];
			if (app.btl_auto_flg)
			{
				btl_animation_req(chr, 11, 0f, 0, 0);
				btl_n_animation_req(app, chr, 11, 0f, 0, -1);
			}
			else
			{
				obj_ani_end_set(app, chr, anime_name_tbl[11]);
				obj_nakama_ani_end_set(app, chr, anime_name_tbl[11]);
			}
		}

		for (int idx = app.btl_ply_max; idx < app.btl_chr_max; idx++)
		{
			if (app.btl_auto_flg)
			{
				btl_emy_animation_req(idx - app.btl_ply_max, 5, 0f, 0);
			}
			else
			{
				obj_ani_end_set(app, 8 + (idx - app.btl_ply_max), emy_anime_name_tbl[5]);
			}
		}
	}

	/// <summary>
	/// Sets Animator speed to ply_speed on each party character object, on its three attached
	/// objects at 33 + chr*3 + n, on object 3 and on every enemy object at 8 + offset. Null slots
	/// are skipped.
	/// </summary>
	void btl_auto_motion_reset(GameLib app)
	{
		int chr;
		int ties_idx;

		for (int chr_idx = 0; chr_idx < app.btl_ply_max; chr_idx++)
		{
			chr = app.scr_hensu[(1211 + chr_idx)];
			if (GSYS.cobj_data_obj[chr] != null)
			{
				Animator animt = GSYS.cobj_data_obj[chr].GetComponent<Animator>();
				animt.speed = 1f * ply_speed;
			}
			for (ties_idx = 0; ties_idx < 3; ties_idx++)
			{
				if (GSYS.cobj_data_obj[33 + chr * 3 + ties_idx] != null)
				{
					Animator animt = GSYS.cobj_data_obj[33 + chr * 3 + ties_idx].GetComponent<Animator>();
					animt.speed = 1f * ply_speed;
				}
			}
		}

		if (GSYS.cobj_data_obj[3] != null)
		{
			Animator animt = GSYS.cobj_data_obj[3].GetComponent<Animator>();
			animt.speed = 1f * ply_speed;
		}
		for (int idx = app.btl_ply_max; idx < app.btl_chr_max; idx++)
		{
			if (GSYS.cobj_data_obj[8 + (idx - app.btl_ply_max)] != null)
			{
				Animator animt = GSYS.cobj_data_obj[8 + (idx - app.btl_ply_max)].GetComponent<Animator>();
				if (app.btl_chr_img_no[idx] < 28)
				{
					animt.speed = 1f * ply_speed;
				}
				else
				{
					animt.speed = 1f * ply_speed;
				}
			}
		}
	}

	/// <summary>
	/// Returns 8 by default, or 16 for monster types 8, 2, 4 and 3, or when column 0 is
	/// non-negative with a low byte of 33. For example, column 0 = 0x121 gives 16.
	/// </summary>
	float btl_mon_def_size_get(GameLib app, int mon_idx, int mode)
	{
		float def_size = 8f;

		if (app.monster_dat_tbl[mon_idx][1] == 8 || (app.monster_dat_tbl[mon_idx][0] >= 0 && (app.monster_dat_tbl[mon_idx][0] & 0xFF) == 33))
		{
			def_size = 16f;
		}
		else if (app.monster_dat_tbl[mon_idx][1] == 2)
		{
			def_size = 16f;
			if (mode != 0)
			{
				def_size = 16;
			}
		}
		else if (app.monster_dat_tbl[mon_idx][1] == 4)
		{
			def_size = 16f;
		}
		else if (app.monster_dat_tbl[mon_idx][1] == 3)
		{
			def_size = 16f;
		}

		return (def_size);
	}

	/// <summary>
	/// Uses the skill's column 2 by default. For an enemy whose command data is 9 and whose
	/// btl_mst_zoku is nonzero, this is replaced by a single bit: subtraction binds tighter than
	/// the shift, so zoku 3 gives 1 &lt;&lt; 2 = 4.
	/// </summary>
	int btl_emy_skill_zoku_get(GameLib app, int emy_idx, int skill_idx)
	{
		int zoku_flg;

		zoku_flg = skill_data_tbl[skill_idx][2];
		if (emy_idx >= app.btl_ply_max)
		{
			if (btl_com_dat_get(app, skill_idx) == 9 && app.btl_mst_zoku[emy_idx - app.btl_ply_max] != 0)
			{
				zoku_flg = 1 << app.btl_mst_zoku[emy_idx - app.btl_ply_max] - 1;
			}
		}

		return (zoku_flg);
	}

	/// <summary>
	/// The running hit total is capped at 9999.
	/// </summary>
	void total_hit_add(GameLib app, int add)
	{
		app.all_hit_count += add;
		if (app.all_hit_count > 9999)
		{
			app.all_hit_count = 9999;
		}
	}

	void f_turn_bg_heal(GameLib app, int idx)
	{
		int healHp;
		int chr = app.scr_hensu[(1211 + idx)];

		healHp = 2;
		healHp += soubi_kouka_chk_sub(app, btl_main_chr_get(app, idx), 150, 1);
	}

	/// <summary>
	/// Looks up scene objects named ef plus three zero-padded digits plus (Clone); for example, 238
	/// gives ef238(Clone) and 0x6 gives ef006(Clone). Each object found is destroyed. Returns 1
	/// when anything was found on this call, so callers can repeat the call until it returns 0.
	/// </summary>
	int next_btl_efe_delete_wait()
	{
		int idx;
		int sts = 0;
		GameObject g_obj;
		int[] efe_list = new int[] { 238, 239, 240, 238, 239, 240, 238, 239, 240, 0x6 };

		for (idx = 0; idx < efe_list.Length; idx++)
		{
			g_obj = (GameObject.Find("ef" + string.Format("{0:D3}", efe_list[idx]) + "(Clone)"));
			if (g_obj != null)
			{
				UnityEngine.Object.Destroy(g_obj);
				sts = 1;
			}
		}
		return (sts);
	}

	/// <summary>
	/// Applies only when scr_flg[140] is 3 and size is above 1; otherwise it returns 0. In that
	/// case it returns 1 unless mon_no appears in any of the four member slots of monster_group_tbl
	/// rows 150 to 199.
	/// </summary>
	int btl_mon_stat_uwanose_chk(GameLib app, int size, int mon_no)
	{
		int sts = 1;

		if (app.scr_flg[(180 - 40)] == 3 && size > 1)
		{
			for (int kumi_idx = 150; kumi_idx < 200; kumi_idx++)
			{
				int mon_idx;

				for (mon_idx = 0; mon_idx < 4; mon_idx++)
				{
					if (monster_group_tbl[kumi_idx][mon_idx] == mon_no)
					{
						sts = 0;
						break;
					}
				}
				// An inner break leaves mon_idx below 4, so the outer loop stops too.
				if (mon_idx != 4)
				{
					break;
				}
			}
		}
		else
		{
			sts = 0;
		}
		return (sts);
	}

	/// <summary>
	/// Returns a percent for scaling enemies. g_mode 0 uses game_lv_late, 1 uses game_lv_spd_late
	/// and 2 uses game_lv_def_late; any other g_mode returns 100. Enemy level is capped at 25.
	/// </summary>
	int btl_nanido_param_get(GameLib app, int emy_lv, int g_mode, int uwanose_flg)
	{
		int nanido_par = 100;
		int nanido_hosei = 0;

		if (emy_lv > 25)
		{
			emy_lv = 25;
		}

		if (g_mode == 0)
		{
			// For difficulty above 1, enemies below level 3 keep 100. Levels 3 to 14 are raised to
			// 15, and the result is game_lv_late[1] + (table[d] - table[1])*lv/25. For example,
			// table[1] = 100, table[3] = 150 and lv 20 give 140. The uwanose bonus applies only at
			// level 15.
			if (app.scr_flg[(180 - 40)] > 1)
			{
				if (emy_lv >= 3)
				{
					if (emy_lv < 15)
					{
						emy_lv = 15;
					}
					nanido_par = game_lv_late[1];
					nanido_par += ((game_lv_late[(int)app.scr_flg[(180 - 40)]] - game_lv_late[1]) * emy_lv / 25);
					if (emy_lv == 15 && uwanose_flg != 0)
					{
						nanido_par += 100;
					}
				}
			}
			else
			{
				nanido_par = game_lv_late[(int)app.scr_flg[(180 - 40)]];
			}
		}
		else if (g_mode == 1)
		{
			if (app.scr_flg[(180 - 40)] > 1)
			{
				if (emy_lv >= 3)
				{
					if (emy_lv < 15)
					{
						emy_lv = 15;
					}
					nanido_par = game_lv_late[1];
					nanido_par += ((game_lv_spd_late[(int)app.scr_flg[(180 - 40)]] - game_lv_spd_late[1]) * emy_lv / 25);
					if (emy_lv == 15 && uwanose_flg != 0)
					{
						nanido_par += 50;
					}
				}
			}
			else
			{
				nanido_par = game_lv_spd_late[(int)app.scr_flg[(180 - 40)]];
			}
		}
		else if (g_mode == 2)
		{
			if (app.scr_flg[(180 - 40)] > 1)
			{
				if (emy_lv >= 3)
				{
					if (emy_lv < 15)
					{
						emy_lv = 15;
					}
					nanido_par = game_lv_late[1];
					nanido_par += ((game_lv_def_late[(int)app.scr_flg[(180 - 40)]] - game_lv_def_late[1]) * emy_lv / 25);
					if (emy_lv == 15 && uwanose_flg != 0)
					{
						nanido_par += 75;
					}
				}
			}
			else
			{
				nanido_par = game_lv_def_late[(int)app.scr_flg[(180 - 40)]];
			}
		}
		return (nanido_par);
	}

	/// <summary>
	/// Draws a framed button with an icon and centred text, registers a key area when key is
	/// nonzero, and returns the icon scale from get_tap_icon_scale. When sys_save[31] and act_flg
	/// are both nonzero, the text turns yellow and act_win_chg chooses which extra mask bit the
	/// frame gets.
	/// </summary>
	int btl_button_draw(GameLib app, int x, int y, int w, int h, int act_flg, int col, int key, int btn_icon, string msg, int act_win_chg = 0)
	{
		int img_scale;
		int act_win_msk;

		img_scale = get_tap_icon_scale(app, 100, key);

		act_win_msk = 4;

		setColor(0xFFFFFF);
		if (app.sys_save[31] != 0 && act_flg != 0)
		{
			setColor(0xFFFF00);
			if (act_win_chg == 0)
			{
				act_win_msk |= 0x4000;
			}
			else
			{
				act_win_msk |= 0x4000000;
			}
		}
		window_draw(app, x, y, w, h, act_win_msk, 3, col, 100);

		set_ptn_zoom_ofs(app, btn_icon, 100, img_scale);
		// The icon is offset by zoom_ofs, which set_ptn_zoom_ofs fills on the line above, so those
		// two calls must stay in this order.
		draw_ptn_sub2(app, btn_icon,
			x + 5 + app.zoom_ofs[0],
			y + 10 + app.zoom_ofs[1],
			img_scale,
			img_scale,
			0, 100, col, 0, 0, 0, 0, 0, 0);
		drawStringCenter(msg, x + 100, y + 22);
		if (key != 0)
		{
			sys_key_req(key, x, y, w, h, 1, 2);
		}

		return (img_scale);
	}

	/// <summary>
	/// Returns 1 when scr_flg[142] is set and scr_hensu[269]*3 + scr_hensu[270] is 7 or 8 (for
	/// example, 2 and 2 give 8), or when the character's equipment has effect 84.
	/// </summary>
	int btl_count_down_non_clear_chk(GameLib app, int idx)
	{
		int sts = 0;


		if (app.scr_flg[(180 - 38)] != 0)
		{
			if (app.scr_hensu[269] * 3 + app.scr_hensu[270] == 8 ||
				app.scr_hensu[269] * 3 + app.scr_hensu[270] == 7)
			{
				sts = 1;
			}
		}

		if (soubi_kouka_chk_sub(app, idx, 84, 1) != 0)
		{
			sts = 1;
		}
		return (sts);
	}
	/// <summary>
	/// Returns 1 when party slot idx holds character chr.
	/// </summary>
	int tag_chr_chk(GameLib app, int idx, int chr)
	{
		int sts = 0;

		if (app.scr_hensu[1211 + idx] == chr)
		{
			sts = 1;
		}
		return (sts);
	}
	/// <summary>
	/// Sums otomon_para_get field 6 over the six members stored at 3483 + labo_idx*6, skipping -1
	/// entries.
	/// </summary>
	int labo_exp_get(GameLib app, int labo_idx)
	{
		int exp = 0;

		for (int idx = 0; idx < 6; idx++)
		{
			if (app.scr_hensu[(3483 + labo_idx * 6 + idx)] != -1)
			{
				exp += otomon_para_get(app, app.scr_hensu[(3483 + labo_idx * 6 + idx)], 6, -1);
			}
		}
		return (exp);
	}

	/// <summary>
	/// Runs only when scr_hensu[1] is at least 112. For each of the two labo entries, the counter
	/// at 3495 + idx is reduced. While it is 0 or below, the level at 3481 + idx rises and
	/// ply_next_skill_lv[new level]*2 is added back. labo_levelup ends as 0 for none, 1 for the
	/// first, 2 for the second or 3 for both.
	/// </summary>
	void labo_exp_up(GameLib app)
	{
		app.labo_levelup = 0;
		short[] levelup = new short[2];

		if (app.scr_hensu[1] >= 112)
		{
			for (int idx = 0; idx < 2; idx++)
			{
				// The reduction is 1.5 times the experience by integer arithmetic plus the jinkei
				// bonus; for example, experience 7 gives 7*15/10 = 10.
				app.scr_hensu[3495 + idx] -= (short)((int)labo_exp_get(app, idx) * 15 / 10 + jinkei_kouka_chk(app, app.btl_act_que_tbl[0], 25, 0));

				while (app.scr_hensu[3495 + idx] <= 0)
				{
					if (app.scr_hensu[(3481 + idx)] >= 99)
					{
						app.scr_hensu[3495 + idx] = 0;
						break;
					}
					else
					{
						app.scr_hensu[(3481 + idx)] += 1;
						levelup[idx] = (short)(idx+1);
						// At level 99 nothing is added back, so the next loop pass takes the cap
						// branch and zeroes the counter.
						if (app.scr_hensu[(3481 + idx)] < 99)
						{
							app.scr_hensu[3495 + idx] += (short)(ply_next_skill_lv[(int)app.scr_hensu[(3481 + idx)]] * 2);
						}
					}
				}
			}
		}
		app.labo_levelup = (short)(levelup[0]+levelup[1]);
	}

	/// <summary>
	/// Swaps the six position values and the area, down and centre values between two battle
	/// indices, then moves both character objects to their swapped positions. The object id comes
	/// from scr_hensu[1211 + idx], so both indices must be party slots 0 to 5.
	/// </summary>
	void position_change_set(GameLib app, int idx, int idx2)
	{
		int i;
		float f_tmp;
		int i_tmp;

		for (i = 0; i < 6; i++)
		{
			f_tmp = app.btl_chr_pos_dat[idx, i];
			app.btl_chr_pos_dat[idx, i] = app.btl_chr_pos_dat[idx2, i];
			app.btl_chr_pos_dat[idx2, i] = f_tmp;
		}
		i_tmp = app.btl_chr_area[idx];
		app.btl_chr_area[idx] = app.btl_chr_area[idx2];
		app.btl_chr_area[idx2] = (short)i_tmp;

		i_tmp = app.btl_chr_down_x[idx];
		app.btl_chr_down_x[idx] = app.btl_chr_down_x[idx2];
		app.btl_chr_down_x[idx2] = (short)i_tmp;

		i_tmp = app.btl_chr_down_y[idx];
		app.btl_chr_down_y[idx] = app.btl_chr_down_y[idx2];
		app.btl_chr_down_y[idx2] = (short)i_tmp;

		i_tmp = app.btl_chr_cen_x[idx];
		app.btl_chr_cen_x[idx] = app.btl_chr_cen_x[idx2];
		app.btl_chr_cen_x[idx2] = (short)i_tmp;

		i_tmp = app.btl_chr_cen_y[idx];
		app.btl_chr_cen_y[idx] = app.btl_chr_cen_y[idx2];
		app.btl_chr_cen_y[idx2] = (short)i_tmp;

		i_tmp = app.btl_chr_cen_xd[idx];
		app.btl_chr_cen_xd[idx] = app.btl_chr_cen_xd[idx2];
		app.btl_chr_cen_xd[idx2] = (short)i_tmp;

		M_postTranslate2(app.scr_hensu[(1211 + idx)], app.btl_chr_pos_dat[idx, 0] + app.btl_chr_pos[idx] * 0, app.btl_chr_pos_dat[idx, 1], app.btl_chr_pos_dat[idx, 2]);
		M_postTranslate2(app.scr_hensu[(1211 + idx2)], app.btl_chr_pos_dat[idx2, 0] + app.btl_chr_pos[idx2] * 0, app.btl_chr_pos_dat[idx2, 1], app.btl_chr_pos_dat[idx2, 2]);
	}

	/// <summary>
	/// Cycles the damage draw position through 0 to 6.
	/// </summary>
	void draw_pos_add(GameLib app)
	{
		app.dam_draw_position++;
		if (app.dam_draw_position >= 7)
		{
			app.dam_draw_position = 0;
		}
	}
	/// <summary>
	/// For narabi_idx 0, the skill number wraps by the character's skill count; for example, 10 mod
	/// 4 gives 2. Otherwise the companion is found through k_nakama_idx - 1 and the skill is
	/// located among its parameters.
	/// </summary>
	int chr_skl_idx_get(GameLib app, int chr, int narabi_idx, int skl_no)
	{
		int skl_idx;

		if (narabi_idx == 0)
		{
			skl_idx = skl_no % (int)skl_max_tbl[chr];
		}
		else
		{
			skl_idx = nakama_skl_idx_get(app, nakama_no_get(app, chr, (int)app.k_nakama_idx - 1, (int)0), skl_no);
		}
		return (skl_idx);
	}
	/// <summary>
	/// Searches parameters 7 to 12 and returns the match position 0 to 5. A skill that is not found
	/// also returns 0.
	/// </summary>
	int nakama_skl_idx_get(GameLib app, int nakama_idx, int skl_no)
	{
		int skl_idx = 0;

		for (int idx = 7; idx <= 12; idx++)
		{
			if (otomon_para_get(app, nakama_idx, idx, (int)0) == skl_no)
			{
				skl_idx = idx - 7;
				break;
			}
		}
		return (skl_idx);
	}

	/// <summary>
	/// Takes a roll of 0 to 99 and returns 0 below 70, 1 below 90, 2 below 97 and 3 otherwise,
	/// giving shares of 70, 20, 7 and 3 percent.
	/// </summary>
	int mon_lv_rand_get(GameLib app)
	{
		int lv_ra_per;
		int str_idx;
		int[] hirate_per = new int[] { 70, 90, 97, 100 };

		lv_ra_per = (int)(srnd(app) % 100);
		for (str_idx = 0; str_idx < hirate_per.Length; str_idx++)
		{
			if (lv_ra_per < hirate_per[str_idx])
			{
				break;
			}
		}
		return (str_idx);
	}

	int eru_skill_kaihou_kazu_get(GameLib app)
	{
		int kirari_kaihou_max;

		// Computes 2 plus one for every 15 recruits, capped at 6. For example, 40 recruits give 4,
		// and 60 or more give 6.
		kirari_kaihou_max = (int)(2 + nakama_kanyuu_kazu_get(app) / 15);
		if (kirari_kaihou_max > 6)
		{
			kirari_kaihou_max = 6;
		}

		return (kirari_kaihou_max);
	}

	/// <summary>
	/// Returns the smallest held count among the row's items. The start value of 99 caps the
	/// result, and an empty row returns 99.
	/// </summary>
	int skill_use_item_num_get(GameLib app, int chk_list_idx)
	{
		int yaku_kazu;
		int use_get_kazu_sa = 99;

		for (int idx = 0, max = skill_use_item_list[chk_list_idx].Length; idx < max; idx++)
		{
			if (use_get_kazu_sa > get_have_item_num(app, skill_use_item_list[chk_list_idx][idx], 0))
			{
				use_get_kazu_sa = (int)(get_have_item_num(app, skill_use_item_list[chk_list_idx][idx], 0));
			}
		}

		yaku_kazu = use_get_kazu_sa;
		return (yaku_kazu);
	}

	/// <summary>
	/// Outside combo mode, returns 1 only when every listed item is held at least once; an empty
	/// row also returns 1.
	/// </summary>
	int skill_use_item_chk(GameLib app, int chk_list_idx)
	{
		int sts = 0;

		if (app.bcombo_ply_flg2)
		{
			// 組み合わせ連打でスキルを使うならアイテム不足で使わないという状態はスルーすることとした。
			return 1;
		}
		int max = skill_use_item_list[chk_list_idx].Length;
		int idx;
		for (idx = 0; idx < max; idx++)
		{
			if (get_have_item_num(app, skill_use_item_list[chk_list_idx][idx], 0) == 0)
			{
				break;
			}
		}
		if (idx == max)
		{
			sts = 1;
		}

		return sts;
	}

	/// <summary>
	/// Decrements scr_flg[720 + item] once per list entry, so an item listed twice loses two.
	/// </summary>
	void skill_use_item_shouhi_set(GameLib app, int chk_list_idx)
	{
		for (int idx = 0, max = skill_use_item_list[chk_list_idx].Length; idx < max; idx++)
		{
			app.scr_flg[(720 + skill_use_item_list[chk_list_idx][idx])]--;
		}
	}
}

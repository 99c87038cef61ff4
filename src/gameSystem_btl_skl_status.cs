/*
 * Battle helpers for skill effects and status ailments: reading a combatant's zoku bitmask,
 * clearing flag bits, applying pending damage to the acting combatant, getting a combatant's
 * effect position as a Vector3, deciding hit counts and rolling ailments. Indices below
 * app.btl_ply_max are party members. Indices at or above it are enemies, whose per-enemy tables
 * are read at idx - btl_ply_max. The acting combatant is always app.btl_act_que_tbl[0].
 * btl_status_set passes its chance through btl_status_rnd_get before rolling it against srnd %
 * 100.
 */
using UnityEngine;
public partial class gameSystem
{
	private int target_zoku_get(gameSystem.GameLib app, int idx)
	{
		int zoku = 0;
		if (idx < app.btl_ply_max)
		{
			zoku = (int)app.btl_ply_zoku[idx];
		}
		else
		{
			// Subtraction binds tighter than <<, so the shift is by the table value minus one; a
			// value of 3 gives 1 << 2 = 4.
			zoku = 1 << (int)app.btl_mst_zoku[idx - app.btl_ply_max] - 1;
		}
		return zoku;
	}
	private void ref_ere_del(gameSystem.GameLib app, int idx)
	{
		// ANDing with these fixed masks clears selected bits in each of the three flag words and
		// keeps every other bit.
		app.btl_chr_flg[idx] &= -541089793;
		app.btl_chr_flg2[idx] &= -81921;
		app.btl_chr_flg3[idx] &= 2118123263;
	}
	private void ref_dam_set(gameSystem.GameLib app, int idx)
	{
		// Each branch sets dam_ref_flg, so calls made while it stays true change nothing.
		if (!app.dam_ref_flg)
		{
			if ((int)this.skill_data_tbl[app.skillIdxSta][10] == 82)
			{
				// The damage is 1/50 of the actor's max HP: 10000 gives 200, while 60000 gives
				// 1200, which becomes 950 plus srnd % 100 minus 50. A result of zero is raised to
				// 1.
				int dam = (int)app.btl_chr_hp_max[(int)app.btl_act_que_tbl[0]] / 50;
				if (dam > 950)
				{
					dam = 950 + this.srnd(app) % 100 - 50;
				}
				else if (dam <= 0)
				{
					dam = 1;
				}
				if ((int)app.btl_act_que_tbl[0] >= app.btl_ply_max)
				{
					this.dam_draw_req_sub(app, (int)app.btl_act_que_tbl[0], dam * -1, 3, 8);
				}
				else
				{
					// A party actor with equipment effect 98 takes that percent of max HP instead;
					// a rate of 10 on 5000 HP gives 500.
					int rate = this.soubi_kouka_chk(app, (int)app.btl_act_que_tbl[0], 98);
					if (rate != 0)
					{
						dam = (int)app.btl_chr_hp_max[(int)app.btl_act_que_tbl[0]] * rate / 100;
					}
					this.dam_draw_req_sub(app, (int)app.btl_act_que_tbl[0], dam, 3, 0);
				}
				app.dam_ref_flg = true;
			}
			if (app.ref_dam_pt != 0L)
			{
				// The pending amount is negated, passed through damage_counter_stop, negated back
				// and drawn once, then zeroed so it is not applied again.
				app.ref_dam_pt = this.damage_counter_stop(app, app.ref_dam_pt * -1L, 0) * -1L;
				this.dam_draw_req_sub(app, (int)app.btl_act_que_tbl[0], app.ref_dam_pt, 3, 8);
				app.dam_ref_flg = true;
				app.ref_dam_pt = 0L;
			}
		}
	}
	private Vector3 tag_pos_vec_get(gameSystem.GameLib app, int idx)
	{
		// efe_pos_set overwrites the shared app.efe_pos, so the caller's position is saved here
		// and restored after the read.
		int[] saved_pos = new int[3];
		saved_pos[0] = app.efe_pos[0];
		saved_pos[1] = app.efe_pos[1];
		saved_pos[2] = app.efe_pos[2];
		this.efe_pos_set(app, idx, 0);
		// Positions are stored as integers times 100, so 250 becomes 2.5f.
		Vector3 pos = new Vector3((float)app.efe_pos[0] / 100f, (float)app.efe_pos[1] / 100f, (float)app.efe_pos[2] / 100f);
		app.efe_pos[0] = saved_pos[0];
		app.efe_pos[1] = saved_pos[1];
		app.efe_pos[2] = saved_pos[2];
		return pos;
	}
	private int skl_atk_num_get(gameSystem.GameLib app, int skl_no, int hp, int sp, int mode, int chr_idx)
	{
		int atk_num = (int)this.skill_data_tbl[skl_no][12];
		if ((int)this.skill_data_tbl[skl_no][9] == 120 || (int)this.skill_data_tbl[skl_no][10] == 120 || (int)this.skill_data_tbl[skl_no][9] == 114)
		{
			// Mode 0 rolls the count: a column-14 value of 99 gives 3 + srnd % 3, otherwise srnd %
			// (column 14 + 1) is added. Mode 1 gives 3 for 99, and other modes give 5 or base plus
			// column 14; base 2 with column 14 = 2 gives 4.
			if (mode == 0)
			{
				if ((int)this.skill_data_tbl[skl_no][14] == 99)
				{
					atk_num = 3 + this.srnd(app) % 3;
				}
				else
				{
					atk_num += this.srnd(app) % ((int)this.skill_data_tbl[skl_no][14] + 1);
				}
			}
			else if (mode == 1)
			{
				if ((int)this.skill_data_tbl[skl_no][14] == 99)
				{
					atk_num = 3;
				}
			}
			else if ((int)this.skill_data_tbl[skl_no][14] == 99)
			{
				atk_num = 5;
			}
			else
			{
				atk_num += (int)this.skill_data_tbl[skl_no][14];
			}
			if ((int)this.skill_data_tbl[skl_no][9] == 114)
			{
				// Half of a script variable chosen through chr_idx is added, capped at column 13.
				atk_num += (int)app.scr_hensu[899 + (int)app.scr_hensu[1211 + chr_idx]] / 2;
				if (atk_num > (int)this.skill_data_tbl[skl_no][13])
				{
					atk_num = (int)this.skill_data_tbl[skl_no][13];
				}
			}
		}
		else if ((int)this.skill_data_tbl[skl_no][9] == 172)
		{
			// Column 12 picks a digit of hp. For hp 1234, selector 0 gives 4, selector 1 gives 3,
			// selector 2 gives 30, selector 8 gives 20, and the default gives 4. Results of zero
			// or less become 1.
			if ((int)this.skill_data_tbl[skl_no][12] == 0)
			{
				atk_num = hp % 10;
			}
			else if ((int)this.skill_data_tbl[skl_no][12] == 1)
			{
				atk_num = hp % 100 / 10;
			}
			else if ((int)this.skill_data_tbl[skl_no][12] == 2)
			{
				atk_num = hp % 100 / 10 * 10;
			}
			else if ((int)this.skill_data_tbl[skl_no][12] == 3)
			{
				atk_num = hp % 100 / 10 * 20;
			}
			else if ((int)this.skill_data_tbl[skl_no][12] == 4)
			{
				atk_num = hp % 100 / 10 + (int)this.skill_data_tbl[skl_no][14];
			}
			else if ((int)this.skill_data_tbl[skl_no][12] == 5)
			{
				atk_num = hp % 100 / 10;
			}
			else if ((int)this.skill_data_tbl[skl_no][12] == 6)
			{
				atk_num = hp % 10 * 2;
			}
			else if ((int)this.skill_data_tbl[skl_no][12] == 7)
			{
				atk_num = hp % 100 / 10 * 6;
			}
			else if ((int)this.skill_data_tbl[skl_no][12] == 8)
			{
				atk_num = hp % 1000 / 100 * 10;
			}
			else
			{
				atk_num = hp % 1000 / 100 * 2;
			}
			if (atk_num <= 0)
			{
				atk_num = 1;
			}
		}
		else if ((int)this.skill_data_tbl[skl_no][9] == 188)
		{
			// This takes the tens digit of sp, so 57 gives 5.
			atk_num = sp % 100 / 10;
		}
		// A zero count becomes 1.
		if (atk_num == 0)
		{
			atk_num = 1;
		}
		return atk_num;
	}
	private int btl_status_rnd_get(gameSystem.GameLib app, int idx, int status_idx, int rnd)
	{
		// A chance of 200 skips the resistance reductions below.
		if (rnd != 200)
		{
			if (idx >= app.btl_ply_max)
			{
				if ((status_idx == 10 && (app.btl_chr_flg3[idx] & 8192u) != 0u) || (status_idx == 9 && (app.btl_chr_flg3[idx] & 4096u) != 0u) || (status_idx == 11 && (app.btl_chr_flg3[idx] & 524288u) != 0u) || (status_idx == 12 && (app.btl_chr_flg3[idx] & 33554432u) != 0u) || (status_idx == 26 && (app.btl_chr_flg3[idx] & 536870912u) != 0u) || (status_idx == 15 && (app.btl_chr_flg3[idx] & 268435456u) != 0u) || (status_idx == 13 && (app.btl_chr_flg3[idx] & 1073741824u) != 0u))
				{
					rnd = 0;
				}
			}
			if (idx < app.btl_ply_max)
			{
				// Equipment percentages cut the chance: 60 with effect 70 at 25 gives 60 - 15 =
				// 45. Effect 111 then halves it.
				rnd -= rnd * this.soubi_kouka_chk_sub(app, idx, 70, 1) / 100;
				if (this.soubi_kouka_chk_sub(app, idx, 111, 1) != 0)
				{
					rnd /= 2;
				}
				if (status_idx == 9)
				{
					rnd -= rnd * (this.soubi_kouka_chk_sub(app, idx, 52, 1) + this.soubi_kouka_chk_sub(app, idx, 202, 1) + this.soubi_kouka_chk_sub(app, idx, 148, 1)) / 100;
				}
				else if (status_idx == 11)
				{
					rnd -= rnd * (this.soubi_kouka_chk_sub(app, idx, 202, 1) + this.soubi_kouka_chk_sub(app, idx, 148, 1)) / 100;
				}
				else if (status_idx == 10 || status_idx == 12)
				{
					rnd -= rnd * (this.soubi_kouka_chk_sub(app, idx, 147, 1) + this.soubi_kouka_chk_sub(app, idx, 148, 1)) / 100;
				}
				else if (status_idx == 13)
				{
					rnd -= rnd * (this.soubi_kouka_chk_sub(app, idx, 57, 1) + this.soubi_kouka_chk_sub(app, idx, 148, 1)) / 100;
				}
				else if (status_idx == 15)
				{
					rnd -= rnd * (this.soubi_kouka_chk_sub(app, idx, 260, 1) + this.soubi_kouka_chk_sub(app, idx, 148, 1)) / 100;
				}
				else
				{
					rnd -= rnd * this.soubi_kouka_chk_sub(app, idx, 148, 1) / 100;
				}
			}
		}
		if (idx >= app.btl_ply_max)
		{
			// Unless btl_esc_flg is set, an enemy's chance is halved (a chance of 200 is kept
			// whole) and status 13 is zeroed.
			if (!app.btl_esc_flg)
			{
				if (rnd != 200)
				{
					rnd /= 2;
				}
				if (status_idx == 13)
				{
					rnd = 0;
				}
			}
			// Bit 256 of monster column 21 zeroes the chance when the enemy number is not 999. The
			// next check zeroes it for 999.
			if ((app.monster_dat_tbl[idx - app.btl_ply_max][21] & 256) != 0 && (int)app.btl_emy_no[idx - app.btl_ply_max] != 999 && ((int)app.btl_emy_no[idx - app.btl_ply_max] < 999 || (int)app.btl_emy_no[idx - app.btl_ply_max] >= 999))
			{
				rnd = 0;
			}
			if ((int)app.btl_emy_no[idx - app.btl_ply_max] == 999 || (int)app.btl_emy_no[idx - app.btl_ply_max] == 999 || (int)app.btl_emy_no[idx - app.btl_ply_max] == 999 || (int)app.btl_emy_no[idx - app.btl_ply_max] == 999)
			{
				rnd = 0;
			}
		}
		// The actor's effect 49 raises the chance by its percent: 40 with 50 gives 60. Status 9
		// also adds effect 188.
		int kouka = this.soubi_kouka_chk(app, (int)app.btl_act_que_tbl[0], 49);
		if (kouka != 0)
		{
			rnd += rnd * kouka / 100;
		}
		if (status_idx == 9)
		{
			kouka = this.soubi_kouka_chk(app, (int)app.btl_act_que_tbl[0], 188);
			if (kouka != 0)
			{
				rnd += rnd * kouka / 100;
			}
		}
		if (this.soubi_kouka_chk_sub(app, idx, 60, 1) != 0)
		{
			rnd = 0;
		}
		// The chance is zeroed when the target has matching status or flag bits for this ailment.
		if ((status_idx == 10 && (app.btl_chr_stat[idx] & 1024) != 0) || (status_idx == 9 && (app.btl_chr_stat[idx] & 512) != 0) || (status_idx == 11 && (app.btl_chr_stat[idx] & 2048) != 0) || (status_idx == 12 && (app.btl_chr_stat[idx] & 4096) != 0) || (status_idx == 26 && (app.btl_chr_flg2[idx] & 33554432) != 0))
		{
			rnd = 0;
		}
		if ((app.btl_chr_flg3[idx] & 1) != 0)
		{
			rnd = 0;
		}
		return rnd;
	}
	private void btl_status_set(gameSystem.GameLib app, int idx, int status_idx, int rnd)
	{
		rnd = this.btl_status_rnd_get(app, idx, status_idx, rnd);
		// On success the ailment bit is set and attack_hit_flg is raised. A miss leaves the hit
		// flag unchanged.
		if (this.srnd(app) % 100 < rnd)
		{
			this.btl_stat_flg_set(app, idx, 1 << status_idx, 0);
			app.attack_hit_flg = true;
		}
	}
	private int drop_item_efe_no_get(gameSystem.GameLib app, int item_no, int rare)
	{
		int[] efe_no_tbl = new int[]
		{
			238,
			239,
			240,
			238,
			239,
			240,
			238,
			239,
			240
		};
		int type = 0;
		if (item_no >= 80 && item_no < 220)
		{
			type = 1;
		}
		// The index is 3 * rare + type, and type is 1 only for items 80 to 219. Rare 1 with item
		// 100 gives index 4, which is 239. The nine entries cover rare values 0 to 2.
		return efe_no_tbl[3 * rare + type];
	}
}

/*
 * Battle damage and status helpers that share all state through the GameLib passed as app, indexed
 * by battle slot: slots below btl_ply_max are party members and the rest are monsters at slot
 * minus btl_ply_max. One method scales a single hit's damage through a chain of flag- and
 * rate-driven boosts and then caps it. Another draws and totals linked hits on one target. The
 * remaining methods undo stored position offsets or apply the shrink status with its scale change.
 */
using UnityEngine;

public partial class gameSystem : MonoBehaviour {


	/// <summary>
	/// Each boost adds total*rate/100, so boosts compound: 100 with rates 20 then 50 gives 120,
	/// then 180. Integer division drops fractions.
	/// </summary>
	private long nor_atk_dam_chk_chk(gameSystem.GameLib app, int idx, int tag, long damage, int atk_num)
	{
		long org_damage;
		long total;
		// org_damage keeps the input so that a nonzero hit is never reduced to 0 by the final cap.
		total = (org_damage = damage);
		if ((app.btl_chr_flg2[idx] & 8192) != 0)
		{
			total *= 4L;
		}
		if (idx < app.btl_ply_max)
		{
			long rate = this.soubi_kouka_chk(app, idx, 134);
			if (rate != 0L)
			{
				total += total * rate / 100L;
			}
			rate = this.soubi_kouka_chk(app, idx, 134);
			// rate/100 is the percent chance here, so rate 150 rolls srnd%100 < 1, a 1% chance,
			// and on success adds 1.5 times total.
			if (this.srnd(app) % 100 < rate / 100L)
			{
				total += total * rate / 100L;
			}
			rate = this.soubi_kouka_chk(app, idx, 243);
			if (rate != 0L)
			{
				// Effect 243 only switches this on; the percentage comes from app.a_dam_jojo_up,
				// not from rate.
				total += total * app.a_dam_jojo_up / 100L;
			}
			if (atk_num == 0)
			{
				// Applies only to the first hit (atk_num 0); a return of -1 means the parameter is
				// absent.
				rate = this.get_wep_param_chk(app, app.scr_hensu[1855 + app.scr_hensu[1211 + idx]], 19);
				if (rate != -1L)
				{
					total += total * rate / 100L;
				}
			}
			if (app.btl_chr_area[idx] < 3)
			{
				rate = this.soubi_kouka_chk(app, idx, 183);
				if (rate != 0L)
				{
					total += total * rate / 100L;
				}
			}
			rate = this.labo_kyouka_dat_get(app, 0);
			if (rate != 0L)
			{
				total += total * rate / 100L;
			}
		}
		else if (app.scr_flg[142] != 0 && app.scr_hensu[269] * 3 + app.scr_hensu[270] == 2)
		{
			// For a monster attacker, adding total*10 makes the damage 11 times larger.
			total += total * 10L;
		}
		if (tag >= app.btl_ply_max)
		{
			if ((app.btl_chr_flg2[tag] & 4194304) != 0)
			{
				long rate = this.soubi_kouka_chk(app, idx, 12);
				if (rate != 0L)
				{
					total += total * rate / 100L;
				}
			}
			if (app.btl_mst_zoku[tag - app.btl_ply_max] == 0)
			{
				long rate = this.jinkei_kouka_chk(app, idx, 44, 0);
				if (rate != 0L)
				{
					total += total * rate / 100L;
				}
			}
		}
		if ((app.other_flg & 8) != 0)
		{
			long rate = this.soubi_kouka_chk(app, idx, 11);
			if (rate != 0L)
			{
				total += total * rate / 100L;
			}
		}
		if (this.soubi_kouka_chk(app, idx, 96) != 0)
		{
			// Multiplies by the last digit of btl_chr_hp_write, so 1234 gives 4 times the damage;
			// a last digit of 0 would zero the damage, hence the floor of 1.
			total *= (long)(app.btl_chr_hp_write[idx] % 10);
			if (total == 0L)
			{
				total = 1L;
			}
		}
		if (this.btl_flg_chk(app, idx, 1107296256, 2) != 0)
		{
			long rate = this.soubi_kouka_chk(app, idx, 170);
			if (rate != 0L)
			{
				total += total * rate / 100L;
			}
		}
		if ((app.btl_chr_flg2[tag] & -2147483648) != 0)
		{
			long rate = this.soubi_kouka_chk(app, idx, 169);
			if (rate != 0L)
			{
				total += total * rate / 100L;
			}
		}
		damage = this.damage_counter_stop(app, total, 0);
		if (org_damage != 0L && damage <= 0L)
		{
			damage = 1L;
		}
		return damage;
	}

	/// <summary>
	/// Checks every party slot flagged 524288 that targets tag, skipping act_idx. Each one's damage
	/// is queued for drawing with a growing wait so the numbers appear one after another. Returns 1
	/// if any of them hit.
	/// </summary>
	private int renkei_dam_set(gameSystem.GameLib app, int tag, int act_idx)
	{
		int hit = 0;
		app.dam_draw_position = 1;
		int wait = 12;
		if (!app.btl_auto_flg_chg_chk_flg && app.sys_save[22] >= 1 && !app.btl_auto_flg)
		{
			wait = 6;
		}
		for (int i = 0; i < app.btl_ply_max; i++)
		{
			if ((app.btl_chr_flg2[i] & 524288) != 0 && app.renkei_atk_chr_idx[i] == tag && i != act_idx)
			{
				long damage = this.btl_damage_get(app, i, tag, 0, -1);
				int repeat_num = 1;
				if (!app.renkei_atk_hit_flg[i])
				{
					// A miss is still drawn, with 0 damage.
					damage = 0L;
				}
				else
				{
					if (damage <= 0L)
					{
						damage = 1L;
					}
					hit = 1;
				}
				int dam_flg = 2;
				if (app.renkei_atk_clr_flg[i])
				{
					dam_flg = 6;
				}
				long keep_damage = damage;
				for (int j = 0; j < repeat_num; j++)
				{
					// Damage is passed negated; a nonzero return adds to the combo of the current
					// actor in btl_act_que_tbl[0].
					damage = this.dam_draw_req_sub(app, tag, damage * -1L, wait, dam_flg);
					if (damage != 0L)
					{
						this.skl_combo_num_add(app, app.btl_act_que_tbl[0]);
					}
					if (!app.btl_auto_flg_chg_chk_flg && app.sys_save[22] >= 1 && !app.btl_auto_flg)
					{
						wait += 10;
					}
					else
					{
						wait += 5;
					}
					this.draw_pos_add(app);
					// The draw call's return overwrote damage, so it is restored before any
					// further repeat; repeat_num is 1, so the loop runs once.
					damage = keep_damage;
				}
			}
		}
		return hit;
	}

	/// <summary>
	/// Zeroes the child object's local position (42 + character number for party members, 59 +
	/// monster offset otherwise). It then lowers the main object by the stored y offset and clears
	/// that offset, so a second call does not move it again.
	/// </summary>
	private void btl_fuyuu_pos_reset(gameSystem.GameLib app, int chr_idx)
	{
		int chr_no = app.scr_hensu[1211 + chr_idx];
		int cg_no;
		if (chr_idx < app.btl_ply_max)
		{
			cg_no = chr_no;
			GSYS.cobj_data_obj[42 + chr_no].transform.localPosition = new Vector3(0f, 0f, 0f);
		}
		else
		{
			cg_no = 8 + (chr_idx - app.btl_ply_max);
			GSYS.cobj_data_obj[59 + (chr_idx - app.btl_ply_max)].transform.localPosition = new Vector3(0f, 0f, 0f);
		}
		Vector3 position = GSYS.cobj_data_obj[cg_no].transform.position;
		position.y -= app.kp_add_fuyuu_ofs_y[chr_idx];
		this.M_postTranslate2(cg_no, position.x, position.y, position.z);
		app.kp_add_fuyuu_ofs_y[chr_idx] = 0f;
	}

	private void btl_mini_pos_reset(gameSystem.GameLib app, int chr_idx)
	{
		int chr_no = app.scr_hensu[1211 + chr_idx];
		int cg_no;
		if (chr_idx < app.btl_ply_max)
		{
			cg_no = chr_no;
			if (app.scr_hensu[1211 + chr_idx] >= 5)
			{
				// Party characters numbered 5 or above also clear app.scale_pow.
				app.scale_pow = 0;
			}
		}
		else
		{
			cg_no = 8 + (chr_idx - app.btl_ply_max);
		}
		Vector3 position = GSYS.cobj_data_obj[cg_no].transform.position;
		// Takes the stored x offset back off the object's current position.
		position.x -= app.kp_add_mini_ofs_x[chr_idx];
		this.M_postTranslate2(cg_no, position.x, position.y, position.z);
	}

	private void btl_mini_dat_set(gameSystem.GameLib app, int idx, int mode)
	{
		// Auto battle shortens the scale change to 6 instead of 60.
		int scale_time = 60;
		if (app.btl_auto_flg)
		{
			scale_time = 6;
		}
		if (mode == 0)
		{
			this.stat_counter_set(app, idx, 27, 3, 3);
			if (japan)
			{
				if (app.btl_act_que_tbl[0] >= app.btl_ply_max)
				{
					this.btl_msg_log_set(app, "体が小さくなってしまった・・・", string.Empty, 60);
				}
				else
				{
					this.btl_msg_log_set(app, "体を小さくさせた", string.Empty, 60);
				}
			}
			else if (app.btl_act_que_tbl[0] >= app.btl_ply_max)
			{
				this.btl_msg_log_set(app, "Shrunk down...", string.Empty, 60);
			}
			else
			{
				this.btl_msg_log_set(app, "Shrunk down!", string.Empty, 60);
			}
		}
		else
		{
			// Modes other than 0 set the counters to 99, show no message and scale at once.
			this.stat_counter_set(app, idx, 27, 99, 99);
		}
		this.btl_chr_flg_set2(app, idx, 1107296256);
		if (idx < app.btl_ply_max && app.scr_hensu[1211 + idx] >= 5)
		{
			app.scale_pow = 0;
		}
		if (mode == 0)
		{
			if (this.btl_vector_flg_chk(app, idx) == 0)
			{
				// Monsters whose monster_dat_tbl entry [1] is 2 use factor 60 (0.6) instead of 30
				// (0.3).
				if (idx >= app.btl_ply_max && app.monster_dat_tbl[idx - app.btl_ply_max][1] == 2)
				{
					this.btl_chr_scale_req_set(app, idx, (int)(app.btl_chr_scale_kp[idx, 0] * 60f), scale_time, 0);
				}
				else
				{
					this.btl_chr_scale_req_set(app, idx, (int)(app.btl_chr_scale_kp[idx, 0] * 30f), scale_time, 0);
				}
			}
			else if (idx >= app.btl_ply_max && app.monster_dat_tbl[idx - app.btl_ply_max][1] == 2)
			{
				this.btl_chr_scale_req_set2(app, idx, app.btl_chr_scale_kp[idx, 0] * 0.6f * -1f, app.btl_chr_scale_kp[idx, 1] * 0.6f, app.btl_chr_scale[idx, 2], scale_time, 0);
			}
			else
			{
				this.btl_chr_scale_req_set2(app, idx, app.btl_chr_scale_kp[idx, 0] * 0.3f * -1f, app.btl_chr_scale_kp[idx, 1] * 0.3f, app.btl_chr_scale[idx, 2], scale_time, 0);
			}
		}
		else
		{
			// Only x and y are scaled to 30%; z keeps its value.
			app.btl_chr_scale[idx, 0] = app.btl_chr_scale[idx, 0] * 0.3f;
			app.btl_chr_scale[idx, 1] = app.btl_chr_scale[idx, 1] * 0.3f;
			this.M_postScale(app.scr_hensu[1211 + idx], app.btl_chr_scale[idx, 0], app.btl_chr_scale[idx, 1], app.btl_chr_scale[idx, 2]);
		}
	}
}

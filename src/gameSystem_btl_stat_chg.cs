/*
 * Battle status display and upkeep for each combatant index. btl_stat_ptn_draw lays out ailment
 * icons, a marker icon and animated stat-change arrows from the stat bitmask and the btl_chr_flg,
 * btl_chr_flg2 and btl_chr_flg3 words. para_chg_dat_set applies clamped agility, strength, defence
 * or mind changes, sets the up/down flag pair, arms a duration counter through stat_counter_set
 * and queues a damage-number draw. stat_counter_reset ticks that counter and clears a status on a
 * random roll that gets more likely each tick. A two-line message log is set, counted down by
 * ply_speed each frame, drawn and cleared.
 */
using System;
using System.IO.Compression;
using UnityEngine;
using UnityEngine.Video;
using UnityEngine.UI;

public partial class gameSystem
{
	public const Int32 KEY_DIR_22 = 36;
	public const Int32 KEY_DIR_25 = 39;
	public const Int32 KEY_DIR_ALL = 55;
	/// <summary>
	/// 512 is also passed as a stat_flg to stat_counter_reset, where it selects flg3 bit 12 for
	/// enemies.
	/// </summary>
	public const Int32 SYS_KEY_BUTTON_ON = 256;
	public const Int32 SYS_KEY_BUTTON_OFF = 512;
	/// <summary>
	/// 64 doubles as the defence-down bit, matching stat_down_flg_list[2].
	/// </summary>
	public const Int32 USER_KEY_BUTTON_MAX = 64;
	/// <summary>
	/// Modulus for sysTim: 120 ticks split into two 60-tick halves that alternate icons and arrows
	/// in btl_stat_ptn_draw.
	/// </summary>
	public const Int32 KEY_ALL_WORK_IDX = 120;
	/// <summary>
	/// Parallel to stat_down_flg_list and stat_icon_list, in the order agility, strength, defence,
	/// mind, the order para_chg_dat_set uses for modes 0–3 and 4–7.
	/// </summary>
	private Int32[] stat_up_flg_list = { 1, 2, 4, 8 };
	private Int32[] stat_down_flg_list = { 16, 32, 64, 128 };
	private Int32[] stat_icon_list = { 11, 12, 13, 14 };
	/// <summary>
	/// Index i here matches index i of stat_darw_icon_tbl, stat_taisei_darw_icon_tbl and
	/// stat_taisei_darw_list, so those tables must keep the same order and stay no longer than
	/// these seven entries.
	/// </summary>
	private Int32[] stat_darw_list = { 256, 512, 1024, 2048, 4096, 8192, 32768 };
	private Int16[] stat_darw_icon_tbl = { 150, 151, 152, 153, 154, 155, 156 };
	private Int16[] stat_taisei_darw_icon_tbl = { 157, 158, 159, 160, 161, 162, 163 };

	/// <summary>
	/// flg counts icons placed so far and sets the horizontal step. wari starts as the count of
	/// rows below and drops by 6 after every sixth icon. For enemies that wraps the layout into
	/// rows of six, 25 px apart.
	/// </summary>
	private void btl_stat_ptn_draw(GameLib app,Int32 idx,Int32 x,Int32 y,Int32 stat)
	{
		Int32 i;
		Int32 num;
		Int32 wari;
		Int32 flg;
		Int32 next;
		Int32 this_num;
		Int32 num_idx;
		Int32 ofs;
		Int32 ofs2;
		Int32 pos_x;
		Int32 pos_y;
		Int32 alpha;
		Int32 okasi_f;
		Int32 darw_max;
		Int32[] add_tbl = new Int32[] {Math.Abs(app.btl_chr_add_agl[idx] / KEY_DIR_11),
						 Math.Abs(app.btl_chr_add_str[idx] / KEY_DIR_11),
						 Math.Abs(app.btl_chr_add_def[idx] / KEY_DIR_11),
						 Math.Abs(app.btl_chr_add_mnd[idx] / KEY_DIR_11)};
		flg = 0;
		// num counts arrows to draw, and next sums two other icon counts; both steer the offsets
		// below.
		num = st_icon_draw_num_get(app,stat,0,idx);
		next = st_icon_draw_num_get(app,stat,1,idx);
		next += st_icon_draw_num_get(app,stat,2,idx);
		okasi_f = 1;
		wari = next;
		ofs = 0;
		// pos_y holds the icon spacing here, not a y coordinate, until the arrow section reuses
		// it.
		pos_y = KEY_DIR_10;
		if(idx >= app.btl_ply_max)
		{
			pos_y = KEY_DIR_10;
		}
		else if(app.btl_pha == 9 || app.btl_pha == 8)
		{
			// Players in phases 8 and 9 shift left 12 px per counted icon, so a row ends near x
			// instead of starting there.
			ofs = next * 12;
		}
		ofs2 = 0;
		if(num == 0)
		{
			// With no arrows, player icons move down 9 px into the space the arrows would use.
			ofs2 = 9;
		}
		// okasi_f is set to 1 above, so this section runs on every call whatever the sysTim half.
		if(okasi_f == 1 || (num == 0 && next != 0 || (app.sysTim % KEY_ALL_WORK_IDX) < 60))
		{
			darw_max = (Int32)stat_taisei_darw_list.Length;
			for(i = 0;i < darw_max;i++)
			{
				if((app.btl_chr_flg3[idx] & stat_taisei_darw_list[i]) != 0)
				{
					// A bit-29 entry counts only while flg2 bit 25 is clear. Any other entry
					// counts only while its matching stat_darw_list bit is absent from stat, so
					// the active icon at the same index takes priority.
					if(stat_taisei_darw_list[i] == (0x1 << 29) &&
					   (app.btl_chr_flg2[idx] & (0x1 << 25)) == 0 ||
					   stat_taisei_darw_list[i] != (0x1 << 29) &&
					   (stat & stat_darw_list[i]) == 0)
					{
						if(idx >= app.btl_ply_max)
						{
							// Enemies get the icon with a half-size pattern 95 overlaid 1 px up
							// and left. Players draw nothing here but still advance flg, which
							// leaves a gap for the icon.
							draw_ptn_sub(app,(Int32)stat_taisei_darw_icon_tbl[i],x - wari * 12 + flg * pos_y,y,100,100,0);
							draw_ptn_sub2(app, 95, x - wari*12 + flg * pos_y -1 , y -1 , 50 ,50 ,0 ,100 ,100 ,0 ,0 ,0,0 ,0, 0);
						}
						flg++;
						if(flg % 6 == 0)
						{
							wari -= 6;
						}
					}
				}
			}
			darw_max = stat_darw_list.Length;
			for(i = 0;i < darw_max;i++)
			{
				if((stat & stat_darw_list[i]) != 0)
				{
					if(idx >= app.btl_ply_max)
					{
						draw_ptn_sub(app,(Int32)stat_darw_icon_tbl[i],x - wari * 12 + flg * pos_y,y,100,100,0);
					}
					else
					{
						// Player icons use the phase offset ofs and the num == 0 drop ofs2 rather
						// than the wari row offset.
						draw_ptn_sub(app,(Int32)stat_darw_icon_tbl[i],x - ofs + flg * pos_y, y + ofs2,100,100,0);
					}
					flg++;
					if(flg % 6 == 0)
					{
						wari -= 6;
					}
				}
			}
		}
		num_idx = 0;
		if((app.sysTim % KEY_ALL_WORK_IDX) < 60 || okasi_f == 1 || (num == 0 && next != 0))
		{
			// One marker icon (347) stands for any of these flag groups. The first group takes
			// precedence over the else-if group, so only one 347 is drawn.
			if((app.btl_chr_flg[idx] & 0x40404000) != 0 || (app.btl_chr_flg2[idx] & 0x108080) != 0 ||
			   (app.btl_chr_flg3[idx] & 0x81F00140) != 0 ||
			   (idx >= app.btl_ply_max && (app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_7] & 0x2000) != 0))
			{
				if(idx >= app.btl_ply_max)
				{
					// While wari < 6, enemy icons start from x - wari * 13. For example flg = 7
					// puts the icon in column 1 of row 1, at y + 24.
					if(wari < 6)
					{
						draw_ptn_sub(app,347,x - wari * 13 + (flg % 6) * pos_y, y - 1 + (flg / 6) * 25,100,100,0);
					}
					else
					{
						draw_ptn_sub(app,347,x - ofs + (flg % 6) * pos_y, y - 1 + (flg / 6) * 25,100,100,0);
					}
				}
				else
				{
					draw_ptn_sub(app,347,x - ofs + flg * pos_y, y + ofs2,100,100,0);
				}
				flg++;
				if(flg % 6 == 0)
				{
					wari -= 6;
				}
			}
			else if((app.btl_chr_flg[idx] & 0x20002000) != 0 ||
					(app.btl_chr_flg2[idx] & 0x14000) != 0 ||
					(app.btl_chr_flg3[idx] & 0x8000) != 0)
			{
				if(idx >= app.btl_ply_max)
				{
					if(wari < 6)
					{
						draw_ptn_sub(app,347,x - wari * 13 + (flg % 6) * pos_y,y - 1 + (flg / 6) * 25, 100, 100, 0);
					}
					else
					{
						draw_ptn_sub(app,347,x - ofs + (flg % 6) * pos_y,y - 1 + (flg / 6) * 25, 100, 100, 0);
					}
				}
				else
				{
					// The second flag group is drawn at 75% scale for players only. Enemies keep
					// full size.
					draw_ptn_sub(app,347,x - ofs + flg * pos_y,y + ofs2, 75, 75, 0);
				}
				flg++;
				if(flg % 6 == 0)
				{
					wari -= 6;
				}
			}
			// Icon 331 is independent of 347 and can appear beside it.
			if((app.btl_chr_flg[idx] & (0x1 << 25)) != 0 || (app.btl_chr_flg3[idx] & 0x14) != 0)
			{
				if(idx >= app.btl_ply_max)
				{
					if(wari < 6)
					{
						draw_ptn_sub(app,331,x - wari * 13 + (flg % 6) * pos_y,y - 1 + (flg / 6) * 25,100,100,0);
					}
					else
					{
						draw_ptn_sub(app,331,x - ofs + (flg % 6) * pos_y,y - 1 + (flg / 6) * 25,100,100,0);
					}
				}
				else
				{
					draw_ptn_sub(app,331,x - ofs + flg * pos_y,y + ofs2,100,100,0);
				}
				flg++;
				if(flg % 6 == 0)
				{
					wari -= 6;
				}
			}
		}
		if((app.sysTim % KEY_ALL_WORK_IDX) >= 60 || okasi_f == 1 || (num != 0 && next == 0))
		{
			alpha = 0;
			ofs2 = 0;
			if(app.btl_pha == 9 || app.btl_pha == 8 || idx >= app.btl_ply_max)
			{
				// Arrow rows are shifted left 16 px per arrow (num * 16), which centres them on x
				// for enemies and during phases 8 and 9.
				ofs = num * 16;
			}
			for(i = 0;i < 4;i++)
			{
				// Each of the four stats gets one arrow if either its up or down bit is set. If
				// both are set, the down pattern wins.
				if((stat & (stat_up_flg_list[i] | stat_down_flg_list[i])) != 0)
				{
					this_num = 167;
					if((stat & stat_down_flg_list[i]) != 0)
					{
						this_num = 170;
					}
					// Arrows are 32 px apart in the order they appear. Player arrows sit 22 px
					// below y, or 8 px below when next is 0. Enemy arrows sit at y, or 22 px below
					// when next is non-zero.
					pos_x = x + 9 - ofs + num_idx * 32;
					pos_y = y + 22;
					if(next == 0)
					{
						pos_y -= 14;
					}
					if(idx >= app.btl_ply_max)
					{
						pos_y = y;
						if(next != 0)
						{
							pos_y += 22;
						}
					}
					if(idx < app.btl_ply_max)
					{
						// (sysTim % 60) / 20 gives frames 0, 1, 2, so up arrows cycle patterns
						// 167–169 and down arrows 170–172. The stat icon is drawn 2 px to the
						// right on top.
						draw_ptn_sub(app,this_num + (app.sysTim % 60) / 20,pos_x + alpha, pos_y + ofs2, 100, 100, 0);
						draw_ptn_sub(app,stat_icon_list[i],pos_x + alpha + 2,pos_y + ofs2,100,100,0);
					}
					else
					{
						draw_ptn_sub(app,this_num + (app.sysTim % 60) / 20,pos_x + alpha,pos_y + ofs2,100,100,0);
						draw_ptn_sub(app,stat_icon_list[i],pos_x + alpha + 2,pos_y + ofs2,100,100,0);
					}
					num_idx++;
				}
			}
		}
	}

	/// <summary>
	/// Returns 1 when idx passes every check for the current skillIdxSta or selected item, and 0
	/// otherwise. Each nested test narrows the pass, so a failure at any level leaves ret at 0.
	/// </summary>
	private Int32 zen_tag_chk(GameLib app,Int32 idx)
	{
		Int32 ret;
		ret = 0;
		// First gate: the character is alive and is not the kibako_idx slot while kibako_open_flg
		// is set, unless column 9 is 22, which instead requires hp <= 0. Column 9 equal to 92, or
		// an item command (btl_com_dat 3) with category 39 or 27, also passes.
		if((app.btl_chr_hp[idx] > 0 &&
			(!app.kibako_open_flg || app.kibako_idx != idx) &&
			skill_data_tbl[app.skillIdxSta][9] != 22) ||
		   (app.btl_chr_hp[idx] <= 0 &&
			skill_data_tbl[app.skillIdxSta][9] == 22) ||
		   skill_data_tbl[app.skillIdxSta][9] == 92 ||
		   (app.btl_com_dat == 3 &&
			(item_dat_tbl[app.have_item_list[app.itemIdx]][2] == 39 ||
			 item_dat_tbl[app.have_item_list[app.itemIdx]][2] == 27)))
		{
			// The acting character, as reported by act_chr_chk, is excluded when skill column 12
			// is -6, or for item category 27 under an item command.
			if((app.btl_com_dat != 3 &&
				(skill_data_tbl[app.skillIdxSta][12] != -6 ||
				 act_chr_chk(app,idx) == 0)) ||
			   (app.btl_com_dat == 3 &&
				(item_dat_tbl[app.have_item_list[app.itemIdx]][2] != 27 ||
				 act_chr_chk(app,idx) == 0)))
			{
				// flg bit 24 rules the character out entirely. flg bit 19 rules it out only for
				// skills whose column 3 is 10 or 11 or column 4 is 14 or 15.
				if((app.btl_chr_flg[idx] & (0x1 << 24)) == 0)
				{
					if((app.btl_chr_flg[idx] & (0x1 << 19)) == 0 ||
					   (skill_data_tbl[app.skillIdxSta][3] != 11 &&
						skill_data_tbl[app.skillIdxSta][3] != 10 &&
						skill_data_tbl[app.skillIdxSta][4] != 14 &&
						skill_data_tbl[app.skillIdxSta][4] != 15))
					{
						// For skillIdxSta below 18 with the listed column 4 values, the character
						// at the head of btl_act_que_tbl is excluded unless column 3 is 11.
						if(app.skillIdxSta < 18)
						{
							if(skill_data_tbl[app.skillIdxSta][4] == 13 ||
							   skill_data_tbl[app.skillIdxSta][4] == 11 ||
							   skill_data_tbl[app.skillIdxSta][4] == 8 ||
							   skill_data_tbl[app.skillIdxSta][4] == 6 ||
							   (skill_data_tbl[app.skillIdxSta][3] == 2 &&
								skill_data_tbl[app.skillIdxSta][4] == 12) ||
							   (skill_data_tbl[app.skillIdxSta][3] == 1 &&
								skill_data_tbl[app.skillIdxSta][4] == 12))
							{
								if(skill_data_tbl[app.skillIdxSta][3] == 11 ||
								   idx != app.btl_act_que_tbl[0])
								{
									ret = 1;
								}
							}
							else
							{
								ret = 1;
							}
						}
						else
						{
							ret = 1;
						}
					}
				}
			}
		}
		return ret;
	}

	/// <summary>
	/// Returns 1 and clears the status when the roll succeeds. When max is 99 the counter is
	/// frozen. Example: start 2, max 4 gives wari 33. At count 2, per is 67 (a 33% clear chance);
	/// at count 3, per is 34; at count 4, per is 1.
	/// </summary>
	private Int32 stat_counter_reset(GameLib app,Int32 idx,Int32 cnt_flg, Int32 stat_flg, Int32 mode)
	{
		Int32 ret,per,wari;
		ret = 0;
		per = -1;
		if(app.btl_stat_chk_max_cnt[idx][cnt_flg] != 99)
		{
			app.btl_chr_stat_counter[idx][cnt_flg]++;
		}
		if(app.btl_chr_stat_counter[idx][cnt_flg] >= app.btl_stat_chk_start_cnt[idx][cnt_flg])
		{
			wari = 100 / (app.btl_stat_chk_max_cnt[idx][cnt_flg] - 
						  app.btl_stat_chk_start_cnt[idx][cnt_flg] + 1);
			per = 100 - (app.btl_chr_stat_counter[idx][cnt_flg] + 1 -
						 app.btl_stat_chk_start_cnt[idx][cnt_flg]) * wari;
			// per of 95 or more becomes 100, which the 1–100 roll can never exceed, so that tick
			// never clears the status.
			if(per >= 95)
			{
				per = 100;
			}
		}
		// per stays -1 until the counter reaches the start count, so no roll happens before then.
		if((per != -1) && ((srnd(app) % 100 + 1) > per))
		{
			// mode selects where stat_flg is cleared: 0 goes through btl_statu_reset, and 1–3 mask
			// it out of flg, flg2 or flg3 directly.
			if(mode == 0)
			{
				btl_statu_reset(app,idx,stat_flg);
			}
			else if(mode == 1)
			{
				app.btl_chr_flg[idx] &= ~stat_flg;
			}
			else if(mode == 2)
			{
				app.btl_chr_flg2[idx] &= ~stat_flg;
			}
			else if(mode == 3)
			{
				app.btl_chr_flg3[idx] &= ~stat_flg;
			}
			// Zeroing start and max afterwards means later ticks on this slot roll against per =
			// 100 - (counter + 1) * 100 and clear at once.
			stat_counter_set(app,idx,cnt_flg,0,0);
			// For enemies, each recognised stat_flg leaves a matching marker bit set in flg3 after
			// the status is cleared.
			if(idx >= app.btl_ply_max)
			{
				if(stat_flg == SYS_KEY_BUTTON_MOVE_END)
				{
					app.btl_chr_flg3[idx] |= (0x1 << 13);
				}
				else if(stat_flg == SYS_KEY_BUTTON_OFF)
				{
					app.btl_chr_flg3[idx] |= (0x1 << 12);
				}
				else if(stat_flg == (0x1 << 11))
				{
					app.btl_chr_flg3[idx] |= (0x1 << 19);
				}
				else if(stat_flg == (0x1 << 12))
				{
					app.btl_chr_flg3[idx] |= (0x1 << 25);
				}
				else if(stat_flg == (0x1 << 15))
				{
					app.btl_chr_flg3[idx] |= (0x1 << 28);
				}
				else if(stat_flg == (0x1 << 13))
				{
					app.btl_chr_flg3[idx] |= (0x1 << 30);
				}
				else if(stat_flg == ((0x1 << 30) | (0x1 << 25)))
				{
					app.btl_chr_flg3[idx] |= (0x1 << 29);
				}
			}
			ret = 1;
		}
		return ret;
	}

	private Int32 fusegu_chk(GameLib app,Int32 idx)
	{
		Int32 ret = 1;
		ret = 0;
		return ret;
	}

	/// <summary>
	/// Returns 1 when idx is alive and has a queued req_dam_tbl entry with column 3 not -1, column
	/// 4 equal to 0 and a negative req_dam_tbl_num. The scan covers the first dam_req_idx_max
	/// entries and stops at the first match.
	/// </summary>
	private Int32 dam_draw_now_chk(GameLib app,Int32 idx,Int32 mode)
	{
		Int32 i, flg;
		flg = 0;
		if(app.btl_chr_hp[idx] <= 0)
		{
			return 0;
		}
		for(i = 0;i < app.dam_req_idx_max;i++)
		{
			if(app.req_dam_tbl[i][0] == idx &&
			   app.req_dam_tbl[i][3] != -1 &&
			   app.req_dam_tbl[i][4] == 0 &&
			   app.req_dam_tbl_num[i] < 0)
			{
				flg = 1;
				break;
			}
		}
		return flg;
	}

	private void stat_counter_set(GameLib app, Int32 idx,Int32 cnt_idx,Int32 chk_start_time,Int32 chk_end_time)
	{
		// Only enemy counters 0–6 are rewritten. Non-zero start and end become 2 outside
		// btl_esc_flg or when flg2 bit 26 or 22 is set, and 3 for the skill with column 9 = 101
		// and column 13 = 200. Zero values stay zero.
		if(idx >= app.btl_ply_max && cnt_idx <= 6)
		{
			if(!app.btl_esc_flg)
			{
				if(chk_start_time != 0)
				{
					chk_start_time = 2;
				}
				if(chk_end_time != 0)
				{
					chk_end_time = 2;
				}
			}
			else if((app.btl_chr_flg2[idx] & ((0x1 << 26) | (0x1 << 22))) != 0)
			{
				if(chk_start_time != 0)
				{
					chk_start_time = 2;
				}
				if(chk_end_time != 0)
				{
					chk_end_time = 2;
				}
			}
			else if(skill_data_tbl[app.skillIdxSta][9] == 101 &&
					skill_data_tbl[app.skillIdxSta][13] == 200)
			{
				if(chk_start_time != 0)
				{
					chk_start_time = 3;
				}
				if(chk_end_time != 0)
				{
					chk_end_time = 3;
				}
			}
		}
		// The counter always restarts at 0, so stat_counter_reset measures from this call. Start
		// and end are narrowed to SByte.
		app.btl_chr_stat_counter[idx][cnt_idx] = 0;
		app.btl_stat_chk_start_cnt[idx][cnt_idx] = (SByte)chk_start_time;
		app.btl_stat_chk_max_cnt[idx][cnt_idx] = (SByte)chk_end_time;
	}

	/// <summary>
	/// Modes 0–3 raise agility, strength, defence or mind, with max as a ceiling. Modes 4–7 lower
	/// them, with max as a floor. Returns 1 when a damage draw was queued.
	/// </summary>
	private Int32 para_chg_dat_set(GameLib app,Int32 idx,
								   Int32 chg_num,Int32 wait,Int32 mode,
								   Int32 s_tim, Int32 e_tim, Int32 d_flg,
								   Int32 max, Int32 miss_flg)
	{
		Int32 ret = 1;
		Int32 ret2;
		ret2 = 0;
		app.attack_hit_flg = false;
		// Equipment effect 0x37 blocks every change. Effects 0x3c and 0xc7, and flg3 bit 8, block
		// only negative changes.
		if(soubi_kouka_chk_sub(app,idx,0x37,1) != 0)
		{
			ret = 0;
		}
		else if(chg_num < 0)
		{
			if(soubi_kouka_chk_sub(app,idx,0x3c,1) != 0 ||
			   (app.btl_chr_flg3[idx] & (0x1 << 8)) != 0 ||
			   soubi_kouka_chk_sub(app,idx,0xc7,1) != 0)
			{
				ret = 0;
			}
		}
		// A btl_chr_def of -1 skips the change; only a miss display for modes 4–7 can still be
		// queued.
		if(app.btl_chr_def[idx] != -1 && ret != 0)
		{
			if(mode == 0)
			{
				// Clamp example: add_agl 3, chg_num 4, max 5 gives 3 + 4 - 5 = 2 over, so chg_num
				// becomes 2 and add_agl ends at 5. A chg_num of 0 or less after clamping applies
				// nothing and leaves attack_hit_flg false.
				if(app.btl_chr_add_agl[idx] + chg_num > max)
				{
					chg_num -= (app.btl_chr_add_agl[idx] + chg_num - max);
				}
				if(chg_num > 0)
				{
					app.btl_chr_add_agl[idx] += (Int16)chg_num;
					app.attack_hit_flg = true;
					// The sign of the new total picks the flag pair: positive passes 0 to the up
					// bit and 1 to the down bit, negative does the reverse, and zero passes 1 to
					// both.
					if(app.btl_chr_add_agl[idx] > 0)
					{
						btl_stat_flg_set(app,idx,1,0);
						btl_stat_flg_set(app,idx,16,1);
					}
					else if(app.btl_chr_add_agl[idx] < 0)
					{
						btl_stat_flg_set(app,idx,1,1);
						btl_stat_flg_set(app,idx,16,0);
					}
					else
					{
						btl_stat_flg_set(app,idx,1,1);
						btl_stat_flg_set(app,idx,16,1);
					}
					// Each stat has its own counter slot: agility 10, strength 8, defence 9, mind
					// 11.
					stat_counter_set(app,idx,10,s_tim,e_tim);
				}
			}
			else if(mode == 1)
			{
				if(app.btl_chr_add_str[idx] + chg_num > max)
				{
					chg_num -= (app.btl_chr_add_str[idx] + chg_num - max);
				}
				if(chg_num > 0)
				{
					app.btl_chr_add_str[idx] += (Int16)chg_num;
					app.attack_hit_flg = true;
					if(app.btl_chr_add_str[idx] > 0)
					{
						btl_stat_flg_set(app,idx,2,0);
						btl_stat_flg_set(app,idx,32,1);
					}
					else if(app.btl_chr_add_str[idx] < 0)
					{
						btl_stat_flg_set(app,idx,2,1);
						btl_stat_flg_set(app,idx,32,0);
					}
					else
					{
						btl_stat_flg_set(app,idx,2,1);
						btl_stat_flg_set(app,idx,32,1);
					}
					stat_counter_set(app,idx,8,s_tim,e_tim);
				}
			}
			else if(mode == 2)
			{
				if(app.btl_chr_add_def[idx] + chg_num > max)
				{
					chg_num -= (app.btl_chr_add_def[idx] + chg_num - max);
				}
				if(chg_num > 0)
				{
					app.btl_chr_add_def[idx] += (Int16)chg_num;
					app.attack_hit_flg = true;
					if(app.btl_chr_add_def[idx] > 0)
					{
						btl_stat_flg_set(app,idx,4,0);
						btl_stat_flg_set(app,idx,USER_KEY_BUTTON_MAX,1);
					}
					else if(app.btl_chr_add_def[idx] < 0)
					{
						btl_stat_flg_set(app,idx,4,1);
						btl_stat_flg_set(app,idx,USER_KEY_BUTTON_MAX,0);
					}
					else
					{
						btl_stat_flg_set(app,idx,4,1);
						btl_stat_flg_set(app,idx,USER_KEY_BUTTON_MAX,1);
					}
					stat_counter_set(app,idx,9,s_tim,e_tim);
				}
			}
			else if(mode == 3)
			{
				if(app.btl_chr_add_mnd[idx] + chg_num > max)
				{
					chg_num -= (app.btl_chr_add_mnd[idx] + chg_num - max);
				}
				if(chg_num > 0)
				{
					app.btl_chr_add_mnd[idx] += (Int16)chg_num;
					app.attack_hit_flg = true;
					if(app.btl_chr_add_mnd[idx] > 0)
					{
						btl_stat_flg_set(app,idx,8,0);
						btl_stat_flg_set(app,idx,128,1);
					}
					else if(app.btl_chr_add_mnd[idx] < 0)
					{
						btl_stat_flg_set(app,idx,8,1);
						btl_stat_flg_set(app,idx,128,0);
					}
					else
					{
						btl_stat_flg_set(app,idx,8,1);
						btl_stat_flg_set(app,idx,128,1);
					}
					stat_counter_set(app,idx,11,s_tim,e_tim);
				}
				// Magic defence follows the mind bonus on every mode-3 call, even when nothing was
				// applied.
				app.btl_chr_add_mdef[idx] = app.btl_chr_add_mnd[idx];
			}
			else if(mode == 4)
			{
				// For lowering, max acts as a floor. Example: add_agl -1, chg_num -4, max -3 gives
				// -5, which is 2 below the floor, so chg_num becomes -2 and add_agl ends at -3.
				if(app.btl_chr_add_agl[idx] + chg_num < max)
				{
					chg_num -= (app.btl_chr_add_agl[idx] + chg_num - max);
				}
				if(chg_num < 0)
				{
					app.btl_chr_add_agl[idx] += (Int16)chg_num;
					app.attack_hit_flg = true;
					if(app.btl_chr_add_agl[idx] > 0)
					{
						btl_stat_flg_set(app,idx,1,0);
						btl_stat_flg_set(app,idx,16,1);
					}
					else if(app.btl_chr_add_agl[idx] < 0)
					{
						btl_stat_flg_set(app,idx,1,1);
						btl_stat_flg_set(app,idx,16,0);
					}
					else
					{
						btl_stat_flg_set(app,idx,1,1);
						btl_stat_flg_set(app,idx,16,1);
					}
					stat_counter_set(app,idx,10,s_tim,e_tim);
					if(!app.btl_esc_flg)
					{
						// Outside btl_esc_flg a lowered stat's start and max counts become count /
						// 3 + 1. For example 2 becomes 1 and 3 becomes 2, so debuffs wear off
						// sooner.
						app.btl_stat_chk_start_cnt[idx][10] = (SByte)(app.btl_stat_chk_start_cnt[idx][10] / 3 + 1);
						app.btl_stat_chk_max_cnt[idx][10] = (SByte)(app.btl_stat_chk_max_cnt[idx][10] / 3 + 1);
					}
				}
			}
			else if(mode == 5)
			{
				if(app.btl_chr_add_str[idx] + chg_num < max)
				{
					chg_num -= (app.btl_chr_add_str[idx] + chg_num - max);
				}
				if(chg_num < 0)
				{
					app.btl_chr_add_str[idx] += (Int16)chg_num;
					app.attack_hit_flg = true;
					if(app.btl_chr_add_str[idx] > 0)
					{
						btl_stat_flg_set(app,idx,2,0);
						btl_stat_flg_set(app,idx,32,1);
					}
					else if(app.btl_chr_add_str[idx] < 0)
					{
						btl_stat_flg_set(app,idx,2,1);
						btl_stat_flg_set(app,idx,32,0);
					}
					else
					{
						btl_stat_flg_set(app,idx,2,1);
						btl_stat_flg_set(app,idx,32,1);
					}
					stat_counter_set(app,idx,8,s_tim,e_tim);
					if(!app.btl_esc_flg)
					{
						app.btl_stat_chk_start_cnt[idx][8] = (SByte)(app.btl_stat_chk_start_cnt[idx][8] / 3 + 1);
						app.btl_stat_chk_max_cnt[idx][8] = (SByte)(app.btl_stat_chk_max_cnt[idx][8] / 3 + 1);
					}
				}
			}
			else if(mode == 6)
			{
				if(app.btl_chr_add_def[idx] + chg_num < max)
				{
					chg_num -= (app.btl_chr_add_def[idx] + chg_num - max);
				}
				if(chg_num < 0)
				{
					app.btl_chr_add_def[idx] += (Int16)chg_num;
					app.attack_hit_flg = true;
					if(app.btl_chr_add_def[idx] > 0)
					{
						btl_stat_flg_set(app,idx,4,0);
						btl_stat_flg_set(app,idx,USER_KEY_BUTTON_MAX,1);
					}
					else if(app.btl_chr_add_def[idx] < 0)
					{
						btl_stat_flg_set(app,idx,4,1);
						btl_stat_flg_set(app,idx,USER_KEY_BUTTON_MAX,0);
					}
					else
					{
						btl_stat_flg_set(app,idx,4,1);
						btl_stat_flg_set(app,idx,USER_KEY_BUTTON_MAX,1);
					}
					stat_counter_set(app,idx,9,s_tim,e_tim);
					if(!app.btl_esc_flg)
					{
						app.btl_stat_chk_start_cnt[idx][9] = (SByte)(app.btl_stat_chk_start_cnt[idx][9] / 3 + 1);
						app.btl_stat_chk_max_cnt[idx][9] = (SByte)(app.btl_stat_chk_max_cnt[idx][9] / 3 + 1);
					}
				}
			}
			else if(mode == 7)
			{
				if(app.btl_chr_add_mnd[idx] + chg_num < max)
				{
					chg_num -= (app.btl_chr_add_mnd[idx] + chg_num - max);
				}
				if(chg_num < 0)
				{
					app.btl_chr_add_mnd[idx] += (Int16)chg_num;
					app.attack_hit_flg = true;
					if(app.btl_chr_add_mnd[idx] > 0)
					{
						btl_stat_flg_set(app,idx,8,0);
						btl_stat_flg_set(app,idx,128,1);
					}
					else if(app.btl_chr_add_mnd[idx] < 0)
					{
						btl_stat_flg_set(app,idx,8,1);
						btl_stat_flg_set(app,idx,128,0);
					}
					else
					{
						btl_stat_flg_set(app,idx,8,1);
						btl_stat_flg_set(app,idx,128,1);
					}
					stat_counter_set(app,idx,11,s_tim,e_tim);
					if(!app.btl_esc_flg)
					{
						app.btl_stat_chk_start_cnt[idx][11] = (SByte)(app.btl_stat_chk_start_cnt[idx][11] / 3 + 1);
						app.btl_stat_chk_max_cnt[idx][11] = (SByte)(app.btl_stat_chk_max_cnt[idx][11] / 3 + 1);
					}
				}
				app.btl_chr_add_mdef[idx] = app.btl_chr_add_mnd[idx];
			}
			// A failed change shows a miss (d_flg 0) only when miss_flg is set and mode is 4 or
			// higher; raises that fail stay silent.
			if(!app.attack_hit_flg)
			{
				if(miss_flg != 0 && mode >= 4)
				{
					dam_draw_req(app,idx,0,0,0x14,wait);
					ret2 = 1;
				}
			}
			else
			{
				dam_draw_req(app,idx,0,d_flg,0x14,wait);
				ret2 = 1;
				if(idx >= app.btl_ply_max)
				{
					// Enemy slots also get a 100-tick icon display timer indexed from the first
					// enemy.
					app.stat_icon_draw_time[idx - app.btl_ply_max] = 100;
				}
			}
		}
		else if(miss_flg != 0 && mode >= 4)
		{
			dam_draw_req(app,idx,0,0,0x14,wait);
			ret2 = 1;
		}
		return ret2;
	}

	/// <summary>
	/// Returns 1 when idx appears among the first tag_set_idx_max entries of btl_tag_set_tbl.
	/// </summary>
	private Int32 target_set_chk(GameLib app,Int32 idx)
	{
		Int32 i;
		Int32 ret;
		ret = 0;
		for(i = 0;i < app.tag_set_idx_max;i++)
		{
			if(app.btl_tag_set_tbl[i] == idx)
			{
				ret = 1;
				break;
			}
		}
		return ret;
	}

	private Int32 pos_x_get(GameLib app, Int32 idx, Int32 x)
	{
		return x;
	}

	private Int32 pos_y_get(GameLib app, Int32 idx, Int32 y)
	{
		return y;
	}

	/// <summary>
	/// Reinserts idx into btl_act_que_tbl, ordered by non-increasing btl_act_que_time_cnt, after
	/// btl_que_chr_del takes it out. Characters with hp below 0 are left untouched, but hp 0 is
	/// still sorted.
	/// </summary>
	private void btl_que_chr_sort(GameLib app, Int32 idx)
	{
		Int32 i,num;
		if(app.btl_chr_hp[idx] < 0)
		{
			return;
		}
		i = que_tbl_pos_get(app,idx);
		btl_que_chr_del(app,idx);
		// The scan runs from the last live slot, btl_chr_max - btl_chr_death - 1, shifting entries
		// one place back. It stops at the old slot i at latest, so idx can only move forward or
		// stay put.
		for(num = (app.btl_chr_max - app.btl_chr_death) - 1;num >= 0;num--)
		{
			if(num == 0 || num == i ||
			   app.btl_act_que_time_cnt[idx] <= app.btl_act_que_time_cnt[app.btl_act_que_tbl[num - 1]])
			{
				app.btl_act_que_tbl[num] = (Int16)idx;
				break;
			}
			app.btl_act_que_tbl[num] = app.btl_act_que_tbl[num - 1];
		}
	}

	/// <summary>
	/// Applies one randomly chosen ailment from four (namida_max is 1). cnt_flg guards against
	/// picking the same one twice if namida_max is raised.
	/// </summary>
	private void rand_ijyou_set(GameLib app, Int32 idx, Int32 mode, Int32 wait)
	{
		Int32 i,ret,cnt,namida_max,stat_num;
		Boolean debu_flg;
		Boolean[] cnt_flg = new Boolean[5];
		for(i = 0;i < cnt_flg.Length;i++)
		{
			cnt_flg[i] = false;
		}
		cnt = 4;
		namida_max = 1;
		ret = 0;
		i = idx;
		// The effect position is computed once before the loop, and every effect_request2 call
		// reuses efe_pos.
		efe_pos_set(app,idx,0);
		stat_num = 0;
		while(stat_num < namida_max)
		{
			ret = srnd(app) % cnt;
			if(cnt_flg[ret])
			{
				continue;
			}
			// Cleared before each btl_status_set so the test afterwards reflects only this
			// attempt. The counter and effect are set only when it landed.
			app.attack_hit_flg = false;
			if(ret == 0)
			{
				btl_status_set(app,i,10,100);
				if(app.attack_hit_flg)
				{
					stat_counter_set(app,i,2,3,3);
					effect_request2(70,app.efe_pos[0],app.efe_pos[1],app.efe_pos[2],i + 1,wait,
									btl_efe_size_get(app,i),new UnityEngine.Vector3(0,0,0),new UnityEngine.Vector3(0,0,0),1);
				}
			}
			else if(ret == 1)
			{
				btl_status_set(app,i,15,100);
				if(app.attack_hit_flg)
				{
					stat_counter_set(app,i,5,3,3);
					effect_request2(82,app.efe_pos[0],app.efe_pos[1],app.efe_pos[2],i + 1,wait,
									btl_efe_size_get(app,i),new UnityEngine.Vector3(0,0,0),new UnityEngine.Vector3(0,0,0),1);
				}
			}
			else if(ret == 2)
			{
				btl_status_set(app,i,9,100);
				if(app.attack_hit_flg)
				{
					stat_counter_set(app,i,1,3,3);
					effect_request2(69,app.efe_pos[0],app.efe_pos[1],app.efe_pos[2],i + 1,wait,
									btl_efe_size_get(app,i),new UnityEngine.Vector3(0,0,0),new UnityEngine.Vector3(0,0,0),1);
				}
			}
			else if(ret == 3)
			{
				debu_flg = false;
				// debu_flg records whether status 13 was already present, so flg bit 27 is added
				// only on a fresh infliction.
				if(btl_stat_chk(app,i,(0x1 << 13)) != 0)
				{
					debu_flg = true;
				}
				btl_status_set(app,i,13,100);
				if(app.attack_hit_flg)
				{
					if(!debu_flg)
					{
						app.btl_chr_flg[i] |= (0x1 << 27);
					}
					stat_counter_set(app,i,32,3,3);
					effect_request2(71,app.efe_pos[0],app.efe_pos[1],app.efe_pos[2],i + 1,wait,
									btl_efe_size_get(app,i),new UnityEngine.Vector3(0,0,0),new UnityEngine.Vector3(0,0,0),1);
				}
			}
			cnt_flg[ret] = true;
			stat_num++;
		}
	}

	/// <summary>
	/// Fills the first log line. A positive time gains 10 extra ticks, and moji_time is set to time
	/// + 10 regardless of sign.
	/// </summary>
	private void btl_msg_log_set(GameLib app, String msg, String msg2, Int32 time)
	{
		app.btl_msg_log_tbl = string.Format("{0}{1}",msg,msg2);
		app.btl_msg_log_time = (Int16)time;
		if(time > 0)
		{
			app.btl_msg_log_time += 10;
		}
		app.btl_skl_msg_flg = false;
		app.moji_time = time + 10;
	}

	private void btl_msg_log_set2(GameLib app, String msg, Int32 time)
	{
		// In auto battle the second line is not used; the message replaces the whole log on line
		// one.
		if(app.btl_auto_flg)
		{
			btl_msg_log_clear(app);
			btl_msg_log_set(app,msg,string.Empty,time);
			return;
		}
		app.btl_msg_log_tbl2 = msg;
		app.btl_msg_log_time2 = (Int16)time;
		if(time > 0)
		{
			app.btl_msg_log_time2 += 10;
		}
		app.moji_time = time = time + 10;
	}

	private void btl_msg_log_ctrl(GameLib app)
	{
		if(app.btl_msg_log_time > 0)
		{
			// Each call subtracts ply_speed truncated to Int16. Reaching 0 or below empties the
			// line, and for line one also clears btl_skl_msg_flg.
			app.btl_msg_log_time -= (Int16)(1f * ply_speed);
			if(app.btl_msg_log_time <= 0)
			{
				app.btl_msg_log_time = 0;
				app.btl_msg_log_tbl = string.Empty;
				app.btl_skl_msg_flg = false;
			}
		}
		if(app.btl_msg_log_time2 > 0)
		{
			app.btl_msg_log_time2 -= (Int16)(1f * ply_speed);
			if(app.btl_msg_log_time2 <= 0)
			{
				app.btl_msg_log_time2 = 0;
				app.btl_msg_log_tbl2 = string.Empty;
			}
		}
	}

	private void btl_msg_log_draw(GameLib app)
	{
		Int32 ofs;
		Int32 ofs2;
		Int32 col;
		Int32 fonto;
		ofs2 = KEY_DIR_22;
		ofs = -screen_ofx;
		// The black band behind the log is KEY_DIR_22 tall, or taller by KEY_DIR_16 when both
		// lines show. req_col2 is saved and restored so setColor(0) does not leak into later
		// drawing.
		if(app.btl_msg_log_time != 0 || app.btl_msg_log_time2 != 0)
		{
			if(app.btl_msg_log_time != 0 && app.btl_msg_log_time2 != 0)
			{
				ofs2 += KEY_DIR_16;
			}
			var c = req_col2;
			setColor(0);
			_fillRect(ofs,72 - screen_ofy - 3,960 + screen_ofx * 2,ofs2);
			req_col2 = c;
		}
		if(app.btl_msg_log_time != 0)
		{
			fonto = 1;
			// Skill messages flagged by btl_skl_msg_flg use font 6 instead of 1.
			if((app.btl_skl_msg_flg))
			{
				fonto = 6;
			}
			ofs2 = 0;
			_code_drawString2(app,app.btl_msg_log_tbl,480,72 - screen_ofy + 2 + ofs2,fonto,1,0);
		}
		if(app.btl_msg_log_time2 != 0)
		{
			ofs2 = 0;
			// Line two moves down by KEY_DIR_18 only when line one is also visible; otherwise it
			// takes line one's place.
			if(app.btl_msg_log_time != 0)
			{
				ofs2 = KEY_DIR_18;
			}
			fonto = 1;
			_code_drawString2(app,app.btl_msg_log_tbl2,480,72 - screen_ofy + 2 + ofs2,fonto,1,0);
		}
	}

	/// <summary>
	/// Resets both log lines, their timers and the related message and auto-text flags in one call.
	/// </summary>
	private void btl_msg_log_clear(GameLib app)
	{
		app.btl_msg_log_tbl = string.Empty;
		app.btl_msg_log_time = 0;
		app.btl_msg_log_tbl2 = string.Empty;
		app.btl_msg_log_time2 = 0;
		app.btl_skl_msg_flg = false;
		app.btl_code_msg_draw_flg = false;
		app.auto_moji_non_kasoku_flg = false;
	}
}

/*
 * Fixed-point angle, distance and square-root helpers sit beside a 200-slot effect request buffer,
 * 2D drawing wrappers and sound gates. effect_request and effect_request2 go through
 * effect_request_sub. It either fills one slot with efe_req or, for ids from 5100 up, lets
 * ani_link_req expand a table row into several efe_req calls. Each claimed slot keeps its own
 * coordinates, wait and a snapshot of the current actor. draw_req_effect counts the waits down and
 * fires ready slots through efe_particle_set_sub. efe_control frees occupied slots through
 * efe_kill once the req_efe_idx and req_efe_idx2 counters allow it.
 */
using System;

using UnityEngine;

public partial class gameSystem
{
	/// <summary>
	/// pi is the result for the negative x axis, and half of it for the y axis. Results run from
	/// -pi to pi and are negative below the x axis.
	/// </summary>
	public int _atan2(int y, int x)
	{
		int ang = 0;
		int pi = search_fixpi;
		if (x == 0 && y == 0)
		{
			ang = 0;
		}
		else if (x == 0)
		{
			if (y > 0)
			{
				ang = pi / 2;
			}
			else
			{
				ang = -pi / 2;
			}
		}
		else if (y == 0 && x < 0)
		{
			ang = pi;
		}
		else
		{
			// Every quadrant but the first is built from _atan of the fixed-point ratio, shifted
			// by pi or negated so that the result keeps the sign of y. A positive x with y == 0
			// lands in the final branch and returns -_atan(0).
			int ratio = fix_div(y, x);
			if (y > 0 && x > 0)
			{
				ang = _atan(ratio);
			}
			else if (y > 0 && x < 0)
			{
				ang = _atan(ratio) + pi;
			}
			else if (y < 0 && x < 0)
			{
				ang = -(_atan(-ratio) + pi);
			}
			else
			{
				ang = -_atan(-ratio);
			}
		}
		return ang;
	}

	public int search_deg4096(int x1, int y1, int x2, int y2)
	{
		int deg;
		int ang;
		int scale = 100;
		// step is the input angle per output step, scaled by scale = 100 so that integer division
		// keeps precision.
		int step = search_fixpi * scale / 128 / KEY_DIR_2;
		// Both differences are scaled by 10 in int arithmetic before _atan2 sees them.
		ang = _atan2((y2 - y1) * 10, (x2 - x1) * 10);
		// Negative angles are wrapped up by a full turn, and step / 2 rounds to the nearest step.
		// The clamp keeps the result within 0..4095.
		if (ang < 0)
		{
			ang = search_fixpi * 2 + ang;
		}
		deg = (ang * scale + step / 2) / step;
		if (deg >= 4096)
		{
			deg = 4095;
		}
		return deg;
	}

	public int get_distance(int x1, int y1, int x2, int y2)
	{
		// The squares are summed in int and only widened to long when passed to get_sqrt.
		return get_sqrt((x1 - x2) * (x1 - x2) + (y1 - y2) * (y1 - y2));
	}

	public int get_sqrt(long r)
	{
		// Newton steps run toward sqrt(r - 1), starting from r, and stop at the first step that
		// does not shrink; that step's value is returned. For r = 10 the steps are 5, 3, 3, giving
		// 3. For r = 16 they are 8, 4, 3, 4, giving 4. Inputs of 1 or less skip the loop and come
		// back unchanged.
		long num = r - 1;
		if (num > 0)
		{
			long prev;
			do
			{
				prev = r;
				r = (num / r + r) / 2;
			}
			while (prev > r);
		}
		return (int)r;
	}

	private void btl_chr_work_init()
	{
		// Clears the first KEY_DIR_SC_UP entries of each per-character battle array, then the
		// shared element centre.
		for (int i = 0; i < KEY_DIR_SC_UP; i++)
		{
			gameLibWork.btl_chr_pos[i] = 0;
			gameLibWork.btl_chr_down_x[i] = 0;
			gameLibWork.btl_chr_down_y[i] = 0;
			gameLibWork.btl_chr_cen_x[i] = 0;
			gameLibWork.btl_chr_cen_y[i] = 0;
		}
		gameLibWork.btl_elm_cen_x = 0;
		gameLibWork.btl_elm_cen_y = 0;
	}

	private int pos_x_get(int idx, int x)
	{
		// Only indices below btl_ply_max whose btl_chr_pos is 2 are shifted by KEY_DIR_29; every
		// other x is returned as given.
		if (idx < gameLibWork.btl_ply_max && gameLibWork.btl_chr_pos[idx] == 2)
		{
			x += KEY_DIR_29;
		}
		return x;
	}

	private int pos_y_get(int idx, int y)
	{
		return y;
	}

	private void camera_ofs_set(int ofs_x, int spd)
	{
		shared_data.btl_scr_ofs_x_sub = ofs_x;
		shared_data.btl_scr_ofs_spd = spd;
		// A zero speed is stored as 1; any other value, negative included, is kept.
		if (shared_data.btl_scr_ofs_spd == 0)
		{
			shared_data.btl_scr_ofs_spd = 1;
		}
	}

	private void efe_init(int buff_no)
	{
		// An efe_no of -1 marks the slot free, which efe_req searches for and the other loops
		// skip. mk_wait, the two target vectors, the flag and the actor snapshot are not touched
		// here; efe_req writes them when it claims the slot.
		shared_data.efe_buff_data_efe_no[buff_no] = -1;
		shared_data.efe_buff_data_x[buff_no] = 0;
		shared_data.efe_buff_data_y[buff_no] = 0;
		shared_data.efe_buff_data_z[buff_no] = 0;
		efe_buff_data_mode[buff_no] = 0;
		efe_buff_data_act_mode[buff_no] = 0;
		efe_buff_data_mo_flg[buff_no] = 1;
		efe_buff_data_efe_file_no[buff_no] = -1;
		efe_buff_data_size[buff_no] = 1.0f;
	}

	private void efe_all_reset(int bmp_st, int cut_st)
	{
		// 200 is the slot count that every loop over the effect buffer uses.
		for (int i = 0; i < 200; i++)
		{
			efe_init(i);
		}
		shared_data.effect_req_cnt = 0;
		shared_data.efe_req_idx_start = 0;
	}

	private void effect_req_cnt_reset()
	{
		shared_data.effect_req_cnt = 0;
	}

	private int efe_req(int efe_file_no, int efe_no, int x, int y, int z, int mode, int wait, int pal, float size, Vector3 tag, Vector3 tag2, int mo_flg = 1)
	{
		int start = shared_data.efe_req_idx_start;
		// The start offset is consumed and reset at once, so only this call searches from it.
		// ani_link_req writes it back before each of its entries. When no free slot exists from
		// start to 199, -1 is returned and slots below start are not searched.
		shared_data.efe_req_idx_start = 0;
		for (int i = start; i < 200; i++)
		{
			if (shared_data.efe_buff_data_efe_no[i] == -1)
			{
				efe_init(i);
				// The int arguments are narrowed to short or sbyte, so values outside those ranges
				// wrap when stored.
				shared_data.efe_buff_data_efe_no[i] = (short)efe_no;
				shared_data.efe_buff_data_x[i] = (short)x;
				shared_data.efe_buff_data_y[i] = (short)y;
				shared_data.efe_buff_data_z[i] = (short)z;
				efe_buff_data_mode[i] = (sbyte)mode;
				efe_buff_data_efe_file_no[i] = (short)efe_file_no;
				efe_buff_data_mk_wait[i] = (short)wait;
				efe_buff_hatudou_pos[i] = tag;
				efe_buff_target_pos[i] = tag2;
				efe_buff_data_size[i] = size;
				efe_buff_data_act_mode[i] = (sbyte)pal;
				efe_buff_data_mo_flg[i] = (sbyte)mo_flg;
				shared_data.efe_buff_data_flg[i] = 0;
				shared_data.effect_req_cnt++;
				// The current actor is captured per slot so that draw_req_effect can restore it
				// when the effect fires, frames later.
				kp_now_act_ply_obj_idx[i] = now_act_ply_obj_idx;
				kp_now_act_ply_obj[i] = now_act_ply_obj;
				kp_now_ply_motion_name[i] = now_ply_motion_name;
				kp_now_act_ply_pos[i] = now_act_ply_pos;
				kp_now_act_ply_scale[i] = now_act_ply_scale;
				// Only ids under 5000 raise req_efe_idx, the counter that efe_control and
				// draw_req_effect check.
				if (efe_no < 5000)
				{
					req_efe_idx++;
				}
				return i;
			}
		}
		return -1;
	}

	private void efe_kill(int buff_no)
	{
		// -1, the value efe_req returns on failure, is ignored. The live count is not allowed to
		// go below 0.
		if (buff_no != -1)
		{
			efe_init(buff_no);
			if (shared_data.effect_req_cnt > 0)
			{
				shared_data.effect_req_cnt--;
			}
		}
	}

	private void efe_control()
	{
		// efe_chr_draw_flg is cleared here and not set again in this method.
		shared_data.now_effect_draw_flg = 0;
		shared_data.efe_chr_draw_flg = 0;
		for (int i = 0; i < 200; i++)
		{
			if (shared_data.efe_buff_data_efe_no[i] == -1)
			{
				continue;
			}
			// With no pending req_efe_idx, a positive req_efe_idx2 keeps slots alive and only
			// clears battle_efe_idx. Otherwise the slot is killed and req_efe_idx2 is zeroed.
			// Because both counters are rewritten inside the loop, once one slot is killed every
			// later occupied slot in the same pass is killed too. For example, with both counters
			// at 0, all occupied slots are freed in one call.
			if (req_efe_idx <= 0)
			{
				if (req_efe_idx2 > 0)
				{
					Glb.Wk.game_system.gameLibWork.battle_efe_idx = -1;
				}
				else
				{
					efe_kill(i);
					req_efe_idx2 = 0;
				}
				req_efe_idx = 0;
			}
			else
			{
				shared_data.now_effect_draw_flg = 1;
			}
		}
	}

	private int effect_request2(int efe_no, int x, int y, int z, int mode, int wait, float size, Vector3 tag, Vector3 tag2, int mo_flg = 1)
	{
		int result = effect_request_sub(efe_no, x, y, z, mode, wait, size, 0, tag, tag2, 0, mo_flg);
		// This moves the request from req_efe_idx to req_efe_idx2. For a single efe_req with an id
		// under 5000 the net change to req_efe_idx is zero, and efe_control keeps the slots while
		// req_efe_idx2 stays positive.
		req_efe_idx--;
		req_efe_idx2++;
		return result;
	}

	private int effect_request(int efe_no, int x, int y, int z, int mode, int wait, float size, Vector3 tag, Vector3 tag2, int a_tag = 0, int mo_flg = 1)
	{
		return effect_request_sub(efe_no, x, y, z, mode, wait, size, 0, tag, tag2, a_tag, mo_flg);
	}

	private int effect_request_sub(int efe_no, int x, int y, int z, int mode, int wait, float size, int act_mode, Vector3 tag, Vector3 tag2, int a_tag, int mo_flg)
	{
		// When efe_pos_hosei_chk returns nonzero for actor mode - 1, the caller's coordinates are
		// replaced by gameLibWork.efe_pos.
		if (Glb.Wk.game_system.efe_pos_hosei_chk(gameLibWork, mode - 1, efe_no) != 0)
		{
			x = gameLibWork.efe_pos[0];
			y = gameLibWork.efe_pos[1];
			z = gameLibWork.efe_pos[2];
		}
		efe_cam_idx = -1;
		efe_cam_time = 2;
		efe_cam_idx_off_flg = false;
		// effect_data_num restarts at 0 each request and ends as 1 for a direct request or as one
		// per table entry in ani_link_req.
		shared_data.effect_data_num = 0;
		// Ids from 5100 up name rows of anime_link_tbl (row = id - 5100). Direct requests pass
		// file number 0, which is not -1, so draw_req_effect will fire them.
		if (efe_no >= 5100)
		{
			return ani_link_req(efe_no, x, y, z, mode, wait, size, tag, tag2, a_tag, mo_flg);
		}
		shared_data.effect_data_num++;
		return efe_req(0, efe_no, x, y, z, mode, wait, 0, size, tag, tag2, mo_flg);
	}

	private void draw_req_effect(int mode, int z_mode)
	{
		// These saved values are written back after slots whose act_mode is nonzero.
		// now_act_ply_scale is not saved, and after a slot with act_mode 0 fires, the
		// current-actor fields keep that slot's snapshot.
		byte keep_obj_idx = now_act_ply_obj_idx;
		GameObject keep_obj = now_act_ply_obj;
		string keep_motion_name = now_ply_motion_name;
		Vector3 keep_pos = now_act_ply_pos;
		// Occlusion culling stays off while either request counter is nonzero.
		if (req_efe_idx != 0 || req_efe_idx2 != 0)
		{
			gcam.GetComponent<Camera>().useOcclusionCulling = false;
		}
		else
		{
			gcam.GetComponent<Camera>().useOcclusionCulling = true;
		}
		gameLibWork.efe_req_wait_chk = false;
		for (int i = 0; i < 200; i++)
		{
			// A fired slot gets file number -1 but keeps its efe_no, so it fires only once yet
			// stays occupied until efe_kill frees it.
			if (shared_data.efe_buff_data_efe_no[i] == -1 || efe_buff_data_efe_file_no[i] == -1)
			{
				continue;
			}
			// Waits of 0 or below fire now. A negative wait is passed on as a positive particle
			// delay in seconds: mk_wait -150 gives 1.5f.
			if (efe_buff_data_mk_wait[i] <= 0)
			{
				now_act_ply_obj_idx = kp_now_act_ply_obj_idx[i];
				now_act_ply_obj = kp_now_act_ply_obj[i];
				now_ply_motion_name = kp_now_ply_motion_name[i];
				now_act_ply_pos = kp_now_act_ply_pos[i];
				now_act_ply_scale = kp_now_act_ply_scale[i];
				if (efe_buff_data_act_mode[i] != 0)
				{
					now_act_ply_obj_idx = now_act_ply_obj_idx2;
					now_act_ply_obj = now_act_ply_obj2;
					now_ply_motion_name = now_ply_motion_name2;
					now_act_ply_pos = now_act_ply_pos2;
				}
				int motion_on = 1;
				// The actor's motion is turned off when that actor still has a battle wait time,
				// or when the request asked for no motion.
				if ((efe_buff_data_mode[i] > 0 && gameLibWork.btl_req_wait_time[efe_buff_data_mode[i] - 1] != 0) || efe_buff_data_mo_flg[i] == 0)
				{
					motion_on = 0;
				}
				// Player actors (mode 1 to btl_ply_max) whose id is not in efe_non_hanten_chk get
				// rotation 0 and x direction -1. All others get 180 and +1. Stored positions are
				// hundredths, so x = 250 becomes 2.5f.
				if (efe_buff_data_mode[i] - 1 < gameLibWork.btl_ply_max && efe_buff_data_mode[i] != 0 && efe_non_hanten_chk(shared_data.efe_buff_data_efe_no[i]) == 0)
				{
					efe_particle_set_sub(shared_data.efe_buff_data_efe_no[i], (float)shared_data.efe_buff_data_x[i] / 100f, (float)shared_data.efe_buff_data_y[i] / 100f, (float)shared_data.efe_buff_data_z[i] / 100f, 0f, -1f, efe_buff_data_size[i], efe_buff_data_mk_wait[i] / -100f, efe_buff_hatudou_pos[i], efe_buff_target_pos[i], "", efe_buff_data_mode[i], motion_on == 1);
				}
				else
				{
					efe_particle_set_sub(shared_data.efe_buff_data_efe_no[i], (float)shared_data.efe_buff_data_x[i] / 100f, (float)shared_data.efe_buff_data_y[i] / 100f, (float)shared_data.efe_buff_data_z[i] / 100f, 180f, 1f, efe_buff_data_size[i], efe_buff_data_mk_wait[i] / -100f, efe_buff_hatudou_pos[i], efe_buff_target_pos[i], "", efe_buff_data_mode[i], motion_on == 1);
				}
				if (efe_buff_data_act_mode[i] != 0)
				{
					now_act_ply_obj_idx = keep_obj_idx;
					now_act_ply_obj = keep_obj;
					now_ply_motion_name = keep_motion_name;
					now_act_ply_pos = keep_pos;
				}
				efe_buff_data_efe_file_no[i] = -1;
				continue;
			}
			// Positive waits drop by ply_speed per call, truncated to short, and are clamped at 0.
			// The slot then fires on the next call, and efe_req_wait_chk reports that something is
			// still waiting.
			efe_buff_data_mk_wait[i] -= (short)(1.0f * ply_speed);
			if (efe_buff_data_mk_wait[i] <= 0)
			{
				efe_buff_data_mk_wait[i] = 0;
			}
			gameLibWork.efe_req_wait_chk = true;
		}
		shared_data.draw_counter = 0;
	}

	private int efe_non_hanten_chk(int efe_no)
	{
		// Returns 1 when efe_no is listed. The repeated entry only means the last element matches
		// the same id twice.
		int[] efe_tbl = new int[4] { 101, 102, 103, 103 };
		int found = 0;
		int i = 0;
		int len = efe_tbl.Length;
		for (; i < len; i++)
		{
			if (efe_tbl[i] == efe_no)
			{
				found = 1;
				break;
			}
		}
		return found;
	}

	private void effect_work_init()
	{
		efe_all_reset(0, 0);
	}

	private void one_draw_efe_no_set(int no, int wait)
	{
		// one_draw_efe_idx holds KEY_DIR_3 pairs of (id, wait). The pair goes into the first slot
		// whose id is -1 and is dropped when none is free.
		for (int i = 0; i < KEY_DIR_3; i++)
		{
			if (shared_data.one_draw_efe_idx[i * 2] == -1)
			{
				shared_data.one_draw_efe_idx[i * 2] = (short)no;
				shared_data.one_draw_efe_idx[i * 2 + 1] = (short)wait;
				break;
			}
		}
	}

	private int one_draw_efe_chk(int no, int wait)
	{
		int i;
		int found = 0;
		for (i = 0; i < KEY_DIR_3; i++)
		{
			// A match needs both the id and the wait to be equal.
			if (shared_data.one_draw_efe_idx[i * 2] == no && shared_data.one_draw_efe_idx[i * 2 + 1] == wait)
			{
				found = 1;
				break;
			}
		}
		return found;
	}

	private void pos_mov_efe_chk(int efe_idx, int tag, int[] epos)
	{
		// tag is a 1-based actor number, and 0 or below leaves epos as given. Only the first
		// mov_efe_tbl row whose id matches is applied. A matching row with an unknown kind, or no
		// matching row, leaves epos unchanged. Positions are written in hundredths.
		if (tag <= 0)
		{
			return;
		}
		tag--;
		int i;
		int len = mov_efe_tbl.Length;
		for (i = 0; i < len; i++)
		{
			if (mov_efe_tbl[i][0] != efe_idx)
			{
				continue;
			}
			if (mov_efe_tbl[i][1] == 0)
			{
				if (tag >= gameLibWork.btl_ply_max)
				{
					// A monster's area is reduced to a table row. For kind 0, area 10 gives (10 -
					// 6) / 3 * 3 = 3; for kind 1, area 10 gives (10 - 6) % 3 = 1.
					int pos_idx = (gameLibWork.btl_chr_area[tag] - 6) / 3 * 3;
					epos[0] = (int)(btl_mon_pos_dat[pos_idx, 0] * 100f);
					epos[1] = (int)(btl_mon_pos_dat[pos_idx, 1] * 100f);
					epos[2] = (int)(btl_mon_pos_dat[pos_idx, 2] * 100f);
				}
				else
				{
					// For a player under kind 0, only y and z are cleared and x is kept.
					epos[1] = 0;
					epos[2] = 0;
				}
			}
			else if (mov_efe_tbl[i][1] == 1)
			{
				if (tag >= gameLibWork.btl_ply_max)
				{
					int pos_idx = (gameLibWork.btl_chr_area[tag] - 6) % 3;
					epos[0] = (int)(btl_mon_pos_dat[pos_idx, 0] * 100f);
					epos[1] = (int)(btl_mon_pos_dat[pos_idx, 1] * 100f);
					epos[2] = (int)(btl_mon_pos_dat[pos_idx, 2] * 100f);
				}
				else
				{
					epos[0] = (int)(gameLibWork.btl_chr_pos_dat[tag, 0] * 100f);
					epos[1] = (int)(gameLibWork.btl_chr_pos_dat[tag, 1] * 100f);
					epos[2] = (int)(gameLibWork.btl_chr_pos_dat[tag, 2] * 100f);
				}
			}
			else if (mov_efe_tbl[i][1] == 2)
			{
				epos[0] = -530;
				epos[1] = 0;
				epos[2] = 0;
			}
			else if (mov_efe_tbl[i][1] == 3)
			{
				// Kinds 3 and 4 use the same two x values with the player and monster cases
				// swapped.
				if (tag < gameLibWork.btl_ply_max)
				{
					epos[0] = -770;
					epos[1] = 0;
					epos[2] = 0;
				}
				else
				{
					epos[0] = -350;
					epos[1] = 0;
					epos[2] = 0;
				}
			}
			else if (mov_efe_tbl[i][1] == 4)
			{
				if (tag >= gameLibWork.btl_ply_max)
				{
					epos[0] = -770;
					epos[1] = 0;
					epos[2] = 0;
				}
				else
				{
					epos[0] = -350;
					epos[1] = 0;
					epos[2] = 0;
				}
			}
			break;
		}
	}

	private int ani_link_req(int ani_no, int x, int y, int z, int mode, int wait, float size, Vector3 tag, Vector3 tag2, int a_tag, int mo_flg)
	{
		int ret = -1;
		// Each row is a list of (effect code, wait) pairs that ends where a code is -1.
		int row = ani_no - 5100;
		int ent = 0;
		int[] epos = new int[3];
		int org_mode = mode;
		int idx_start = shared_data.efe_req_idx_start;
		for (ent = 0; anime_link_tbl[row][ent * 2] != -1; ent++)
		{
			int efe_no = (int)anime_link_tbl[row][ent * 2];
			// A negative code marks a once-only entry. The absolute value is the id, and the (id,
			// wait) pair is recorded so that later calls skip it while it stays recorded.
			if (efe_no < 0)
			{
				efe_no *= -1;
			}
			if (one_draw_efe_chk(efe_no, (int)anime_link_tbl[row][ent * 2 + 1]) == 0)
			{
				if ((int)anime_link_tbl[row][ent * 2] < 0)
				{
					one_draw_efe_no_set(efe_no, (int)anime_link_tbl[row][ent * 2 + 1]);
					// This indexes by mode - 1, so once-only entries need mode of 1 or more.
					gameLibWork.btl_req_wait_time[mode - 1] = 0;
				}
				mode = org_mode;
				epos[0] = x;
				epos[1] = y;
				epos[2] = z;
				// A nonzero a_tag replaces mode as the actor whose position the entry may move to.
				if (a_tag == 0)
				{
					pos_mov_efe_chk(efe_no, mode, epos);
				}
				else
				{
					pos_mov_efe_chk(efe_no, a_tag, epos);
				}
				// Codes of 8192 and above carry id = code - 8192 and are skipped when actor mode -
				// 1 is first in btl_act_que_tbl.
				if ((int)anime_link_tbl[row][ent * 2] >= 8192)
				{
					efe_no = anime_link_tbl[row][ent * 2] - 8192;
					if (mode - 1 != gameLibWork.btl_act_que_tbl[0])
					{
						// Table wait t plus wait scaled by 100/60 is stored negated, so the slot
						// fires on the next draw with a delay. t = 30 and wait = 6 give -(30 + 10)
						// = -40, which is 0.4 seconds. A negative t, as in the middle branch,
						// gives a positive count-down instead: -20 and 5 give 25.
						ret = efe_req(0, efe_no, epos[0], epos[1], epos[2], mode, (anime_link_tbl[row][1 + ent * 2] + wait * 100 / 60) * -1, 0, size, tag, tag2, mo_flg);
					}
				}
				else if (anime_link_tbl[row][1 + ent * 2] < 0)
				{
					ret = efe_req(0, efe_no, epos[0], epos[1], epos[2], mode, anime_link_tbl[row][1 + ent * 2] * -1 + wait, 0, size, tag, tag2, mo_flg);
				}
				else
				{
					ret = efe_req(0, efe_no, epos[0], epos[1], epos[2], mode, (anime_link_tbl[row][1 + ent * 2] + wait * 100 / 60) * -1, 0, size, tag, tag2, mo_flg);
				}
			}
			// The search start is restored after every entry so that each efe_req looks from the
			// same slot, and it is cleared once the row ends. ret holds the result of the last
			// efe_req made, or -1 if none was made.
			shared_data.efe_req_idx_start = (short)idx_start;
			shared_data.effect_data_num++;
		}
		shared_data.efe_req_idx_start = 0;
		return ret;
	}

	private void efe_particle_set(int no, float x, float y, float z, float rot_y, float x_vec, float size, float wait, Vector3 tag, Vector3 tag2, string par_name)
	{
		efe_particle_set_sub(no, x, y, z, rot_y, x_vec, size, wait, tag, tag2, par_name, 0, mo_flg: true);
	}

	private void efe_particle_set_sub(int no, float x, float y, float z, float rot_y, float x_vec, float size, float wait, Vector3 tag, Vector3 tag2, string par_name, int mode, bool mo_flg)
	{
		Vector3 pos = new Vector3(x, y, z);
		// Outside the Japanese build, ids of 500 and up are swapped through the paired tables.
		// Setting i to 9999 stops the loop at the first match.
		if (!japan && no >= 500)
		{
			for (int i = 0; i < jpn_efe_chgtbl.Length; i++)
			{
				if (jpn_efe_chgtbl[i] == no)
				{
					no = eng_efe_chgtbl[i];
					i = 9999;
				}
			}
		}
		req_efe_delay = wait;
		req_efe_size = 1f * size;
		// With an actor given, the target position is converted from hundredths to units. Players
		// take their object through scr_hensu and their area. Monsters use index 8 + (mode - 1 -
		// btl_ply_max): with btl_ply_max 3, mode 5 gives 9.
		if (mode > 0)
		{
			Glb.Wk.game_system.efe_pos_set(gameLibWork, mode - 1, 0);
			now_tag_pos = new Vector3(gameLibWork.efe_pos[0] / 100f, gameLibWork.efe_pos[1] / 100f, gameLibWork.efe_pos[2] / 100f);
			if (mode - 1 < gameLibWork.btl_ply_max)
			{
				now_tag_obj = GSYS.cobj_data_obj[(int)gameLibWork.scr_hensu[1211 + gameLibWork.btl_chr_area[mode - 1]]];
			}
			else
			{
				now_tag_obj = GSYS.cobj_data_obj[8 + (mode - 1) - gameLibWork.btl_ply_max];
			}
		}
		// GameObject.Find runs on every call and needs an active object named Particle2.
		ParticleScript2 component = (ParticleScript2)GameObject.Find("Particle2").GetComponent("ParticleScript2");
		// The asset name is the id padded to three digits, so id 7 loads "efe/ef007".
		component.make_particle2("efe/ef" + $"{no:D3}", x, y, z, 1f * size, 1f * size, 1f * size, rot_y, x_vec, tag, tag2, pos, gameLibWork.sys_save[KEY_DIR_12] / 100f, par_name, mode, mo_flg);
	}

	private void _setColor(int col)
	{
		setColor(col);
	}

	private void _setColor(int col, int a)
	{
		setColor(col, a);
	}

	private void java__drawImageNum(int idx, int x, int y)
	{
		// Positions are doubled first and the 2D offset is added afterwards; the whole texture is
		// drawn.
		if (draw_pos_bai_flg != 0)
		{
			x *= 2;
			y *= 2;
		}
		x += shared_data.sys_2d_ofs_x;
		y += shared_data.sys_2d_ofs_y;
		if (shared_data.all_img[idx] != -1)
		{
			Color color = new Color(1f, 1f, 1f, 1f);
			drawImage(shared_data.all_img[idx], x, y, 0f, 0f, tex_getWidth(shared_data.all_img[idx]), tex_getHeight(shared_data.all_img[idx]), 1f, 1f, 0f, 0, 0, color, color, color, color, 0, shared_data.sprite_hanten_flg);
		}
	}

	private void fillRoundRect(int x, int y, int sx, int sy, int aw, int ah)
	{
	}

	private void fillRect(int x1, int y1, int sx, int dankai_sz)
	{
		__fillRect(x1, y1, sx, dankai_sz);
	}

	private int cos_get(int ang)
	{
		// Cosine is read as sine of 90 - ang. cos_get(120) gives -30, then 330, and sin_get
		// returns -sin90_tbl[30].
		ang = 90 - ang;
		if (ang < 0)
		{
			ang += 360;
		}
		return sin_get(ang);
	}

	private int sin_get(int ang)
	{
		int ret = 1;
		// Only one wrap is applied, so the input must lie between -360 and 719. Angles above 180
		// lose 180 and flip the sign: 200 gives -sin90_tbl[20], and 270 gives -sin90_tbl[90].
		if (ang < 0)
		{
			ang += 360;
		}
		else if (ang >= 360)
		{
			ang -= 360;
		}
		if (ang > 180)
		{
			ang -= 180;
			ret = -1;
		}
		if (ang <= 90)
		{
			ret *= (int)sin90_tbl[ang];
		}
		else if (ang <= 180)
		{
			ret *= (int)sin90_tbl[180 - ang];
		}
		return ret;
	}

	private void _fillRect(int x, int y, int sx, int sy)
	{
		// A rectangle of exactly 960 by 640 at the origin counts as full screen and is widened to
		// the real screen on each axis that has an offset.
		if (x == 0 && y == 0 && sx == 960 && sy == 640)
		{
			if (screen_ofx != 0)
			{
				x = -screen_ofx;
				sx = screen_width;
			}
			if (screen_ofy != 0)
			{
				y = -screen_ofy;
				sy = screen_height;
			}
		}
		if (draw_pos_bai_flg != 0)
		{
			x *= 2;
			y *= 2;
			sx *= 2;
			sy *= 2;
		}
		x += shared_data.sys_2d_ofs_x;
		y += shared_data.sys_2d_ofs_y;
		__fillRect(x, y, sx, sy);
	}

	private void _drawLine(int sx, int sy, int ex, int ey)
	{
		drawLine(sx, sy, ex, ey);
	}

	private int file_read(String fname, sbyte[] data, int sta_idx, int data_size)
	{
		int f_size;
		byte[] file_data = sysFile.fread_buff(fname, out f_size, japan);
		// A size of 0 from fread_buff means failure and returns -1. Otherwise at most f_size bytes
		// are copied raw into data from sta_idx, and the count is returned.
		if (f_size == 0)
		{
			return -1;
		}
		if (data_size > f_size)
		{
			data_size = f_size;
		}
		Buffer.BlockCopy(file_data, 0, data, sta_idx, data_size);
		file_data = null;
		return data_size;
	}

	private int _drawStringWidthCenter(String str, int x, int y)
	{
		if (draw_pos_bai_flg != 0)
		{
			x *= 2;
			y *= 2;
		}
		x += shared_data.sys_2d_ofs_x;
		y += shared_data.sys_2d_ofs_y;
		_drawStringCenter(str, x, y);
		return 0;
	}

	private void _drawStringWidth(String str, int x, int y)
	{
		if (draw_pos_bai_flg != 0)
		{
			x *= 2;
			y *= 2;
		}
		x += shared_data.sys_2d_ofs_x;
		y += shared_data.sys_2d_ofs_y;
		drawString(str, x, y);
	}

	private void drawAtPointMapBuff_Write(int tex_idx, int x, int y, int wx, int wy, int szx, int szy, int mode)
	{
		// Destination doubling follows draw_pos_bai_flg and source-rectangle doubling follows
		// draw_cut_bai_flg. Only a nonzero mode adds the 2D offset and offwidth/offheight.
		if (draw_pos_bai_flg != 0)
		{
			x *= 2;
			y *= 2;
		}
		if (draw_cut_bai_flg != 0)
		{
			wx *= 2;
			wy *= 2;
			szx *= 2;
			szy *= 2;
		}
		if (mode != 0)
		{
			x += shared_data.sys_2d_ofs_x + shared_data.offwidth;
			y += shared_data.sys_2d_ofs_y + shared_data.offheight;
		}
		if (tex_idx != -1)
		{
			Color color = new Color(1f, 1f, 1f, 1f);
			drawImage(tex_idx, x, y, wx, wy, szx, szy, 1f, 1f, 0f, 0, 0, color, color, color, color, 0, 0);
		}
	}

	private void drawAtPointMapBuff_WriteScale(int tex_idx, int x, int y, int wx, int wy, int szx, int szy, int dsx, int dsy, int mode)
	{
		if (draw_pos_bai_flg != 0)
		{
			x *= 2;
			y *= 2;
		}
		if (draw_cut_bai_flg != 0)
		{
			wx *= 2;
			wy *= 2;
			szx *= 2;
			szy *= 2;
		}
		if (mode != 0)
		{
			x += shared_data.sys_2d_ofs_x + shared_data.offwidth;
			y += shared_data.sys_2d_ofs_y + shared_data.offheight;
		}
		if (tex_idx == -1)
		{
			return;
		}
		float scale_x = 1f;
		float scale_y = 1f;
		// The scale compares the source size after doubling with the destination size as given.
		// szx 32 with cut doubling on becomes 64, so dsx 64 gives scale 1; with doubling off the
		// scale is 2.
		if (szx != dsx || szy != dsy)
		{
			scale_x = (float)dsx / (float)szx;
			scale_y = (float)dsy / (float)szy;
		}
		Color color = new Color(1f, 1f, 1f, 1f);
		drawImage(tex_idx, x, y, wx, wy, szx, szy, scale_x, scale_y, 0f, 0, 0, color, color, color, color, 0, 0);
	}

	private void fillRectPolyAng(int x, int y, int z, int wh, int ht, int color, int flg, int ang)
	{
		if (flg == 1)
		{
			// The low three colour bytes are repacked with flag bits ORed above them. flg 1 sets
			// only the top bit. flg 2 sets the whole top byte and switches alpha_mode to 1 for
			// this call, so fillRectRGB blends additively.
			fillRectRGB(x, y, wh, ht, (color & 0xFF) & 0xFF | (((color >> 8 & 0xFF) & 0xFF) << 8) | (((color >> KEY_DIR_2 & 0xFF) & 0xFF) << KEY_DIR_2) | int.MinValue, 0, 1);
		}
		else if (flg == 2)
		{
			shared_data.alpha_mode = 1;
			fillRectRGB(x, y, wh, ht, (color & 0xFF) & 0xFF | (((color >> 8 & 0xFF) & 0xFF) << 8) | (((color >> KEY_DIR_2 & 0xFF) & 0xFF) << KEY_DIR_2) | -16777216, 0, 1);
			shared_data.alpha_mode = 0;
		}
	}

	private void drawPoly_col(int x, int y, int szx, int szy, int deg, int[] col, int col_cnt, int blend_mode)
	{
		if (blend_mode == 1)
		{
			// Only col[0] is used, packed as in fillRectPolyAng.
			fillRectRGB(x, y, szx, szy, (col[0] & 0xFF) & 0xFF | (((col[0] >> 8 & 0xFF) & 0xFF) << 8) | (((col[0] >> KEY_DIR_2 & 0xFF) & 0xFF) << KEY_DIR_2) | int.MinValue, 0, 1);
		}
		else if (blend_mode == 2)
		{
			shared_data.alpha_mode = 1;
			fillRectRGB(x, y, szx, szy, (col[0] & 0xFF) & 0xFF | (((col[0] >> 8 & 0xFF) & 0xFF) << 8) | (((col[0] >> KEY_DIR_2 & 0xFF) & 0xFF) << KEY_DIR_2) | -16777216, 0, 1);
			shared_data.alpha_mode = 0;
		}
	}

	private void drawTriangle_col(int[] point, int point_cnt, int deg, int[] col, int col_cnt, int blend_mode)
	{
		if (draw_pos_bai_flg != 0)
		{
			// The caller's point array is doubled in place, and only its first six values are
			// drawn.
			for (int i = 0; i < point_cnt; i++)
			{
				point[i] *= 2;
			}
		}
		int alpha = 100;
		int mode = Glb.Def.SPR_BLEND_NORMAL;
		if (blend_mode == 1)
		{
			// blend_mode 1 lowers alpha to KEY_DIR_ANA_ALL percent, and blend_mode 2 keeps full
			// alpha but blends additively.
			alpha = KEY_DIR_ANA_ALL;
		}
		else if (blend_mode == 2)
		{
			mode = Glb.Def.SPR_BLEND_ADD;
		}
		Color color = new Color((float)(col[0] >> KEY_DIR_2 & 0xFF) / 255f, (float)(col[0] >> 8 & 0xFF) / 255f, (float)(col[0] & 0xFF) / 255f, (float)alpha / 100f);
		fillTriangle(point[0], point[1], point[2], point[3], point[4], point[5], mode, color, color, color);
	}

	private void setColor(int r, int g, int b, int a)
	{
		setColor((r & 0xFF) << KEY_DIR_2 | (g & 0xFF) << 8 | (b & 0xFF));
	}

	public long currentTimeMillis()
	{
		return (long)(Time.realtimeSinceStartup * 1000f);
	}

	private int setFont(int fno, int size)
	{
		// 999 keeps the current size, and a negative size is relative: 20 with -4 gives 16. The
		// previous size is returned so that callers can restore it.
		if (size == 999)
		{
			size = old_font_size;
		}
		else if (size < 0)
		{
			size = old_font_size + size;
		}
		int result = old_font_size;
		old_font_size = size;
		set_font_type2(size);
		return result;
	}

	private void _setSoftLabel(GameLib app, int mode, String msg)
	{
		int i;
		// Mode 0 sets label 0 and any other mode sets label 1. c_menu_return gets the index of the
		// matching sftKeyTbl entry and keeps its old value when nothing matches.
		if (mode == 0)
		{
			app.soft_label[0] = msg;
			for (i = 0; i < KEY_DIR_28; i++)
			{
				if (msg == sftKeyTbl[i])
				{
					app.c_menu_return[0] = (sbyte)i;
					break;
				}
			}
			return;
		}
		app.soft_label[1] = msg;
		for (i = 0; i < KEY_DIR_28; i++)
		{
			if (msg == sftKeyTbl[i])
			{
				app.c_menu_return[1] = (sbyte)i;
				break;
			}
		}
	}

	private void snd_req_sub(GameLib app, int no, int ch)
	{
		int sw_idx = 2;
		// BGM follows the sys_save[2] switch and every other channel follows sys_save[KEY_DIR_12].
		// Either plays only while sys_save[KEY_DIR_6] is 0.
		if (ch != Slb.AudioTable.CH_BGM)
		{
			sw_idx = KEY_DIR_12;
		}
		if (app.sys_save[sw_idx] != 0 && app.sys_save[KEY_DIR_6] == 0)
		{
			Slb.SndDrv.se_req(no, ch);
		}
	}

	public void fillRectRGB(int sx, int sy, int szx, int szy, int col, int pri, int buff_mode)
	{
		if (sx == 0 && sy == 0 && szx == 960 && szy == 640)
		{
			if (screen_ofx != 0)
			{
				sx = -screen_ofx;
				szx = screen_width;
			}
			if (screen_ofy != 0)
			{
				sy = -screen_ofy;
				szy = screen_height;
			}
		}
		if (draw_pos_bai_flg != 0)
		{
			sx *= 2;
			sy *= 2;
			szx *= 2;
			szy *= 2;
		}
		sx += shared_data.sys_2d_ofs_x;
		sy += shared_data.sys_2d_ofs_y;
		// The low 24 bits are the colour and the bits above KEY_DIR_10 supply alpha; alpha_mode 1
		// selects additive blending.
		if (shared_data.alpha_mode == 1)
		{
			fillRect_halfRGB(sx, sy, szx, szy, col & 0xFFFFFF, (col >> KEY_DIR_10) & 0xFF, Glb.Def.SPR_BLEND_ADD);
		}
		else
		{
			fillRect_halfRGB(sx, sy, szx, szy, col & 0xFFFFFF, (col >> KEY_DIR_10) & 0xFF, Glb.Def.SPR_BLEND_NORMAL);
		}
	}

	private void fillRectGradationRGB(int sx, int sy, int szx, int szy, int rgb0, int rgb1, int alpha0, int alpha1, int vec)
	{
		// Unlike fillRectRGB, the 960 by 640 full-screen case is not widened here. alpha_mode 3
		// selects the YOKO blend.
		if (draw_pos_bai_flg != 0)
		{
			sx *= 2;
			sy *= 2;
			szx *= 2;
			szy *= 2;
		}
		sx += shared_data.sys_2d_ofs_x;
		sy += shared_data.sys_2d_ofs_y;
		if (shared_data.alpha_mode == 1)
		{
			fill_gradation(sx, sy, szx, szy, rgb0, rgb1, alpha0, alpha1, Glb.Def.SPR_BLEND_ADD, vec);
		}
		else if (shared_data.alpha_mode == 3)
		{
			fill_gradation(sx, sy, szx, szy, rgb0, rgb1, alpha0, alpha1, Glb.Def.SPR_BLEND_YOKO, vec);
		}
		else
		{
			fill_gradation(sx, sy, szx, szy, rgb0, rgb1, alpha0, alpha1, Glb.Def.SPR_BLEND_NORMAL, vec);
		}
	}

	private void java_string_field_get(String field_name, int static_flg, String data)
	{
	}

	private void snd_stop(GameLib app, int ch)
	{
		Slb.SndDrv.se_stop(ch);
	}

	private void bgm_req(GameLib app, int no)
	{
		if (app.sys_save[2] != 0 && app.sys_save[KEY_DIR_6] == 0)
		{
			Slb.SndDrv.bgm_req(no);
		}
		// bgm_no is recorded even when playback is switched off.
		shared_data.bgm_no = no;
	}

	private void jingle_play_chk()
	{
		if (gameLibWork.sys_save[KEY_DIR_12] != 0 && gameLibWork.sys_save[KEY_DIR_6] == 0)
		{
			Slb.SndDrv.jingle_play_chk();
		}
	}

	private void voi_stop(GameLib app)
	{
	}

	private void voice_req_trans(String name, int no)
	{
	}

	private int boss_voi_tbl_idx_get(int boss_idx)
	{
		return -1;
	}

	private void voice_req(int no)
	{
	}

	private void btl_voi_all_release()
	{
	}

	private void btl_voi_data_set(GameLib app, int btl_no)
	{
	}
}

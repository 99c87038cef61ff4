/*
 * Moves characters across two kinds of special floor tile and also holds several unrelated game
 * helpers. In the first kind, tiles in a pattern range push a character one 60-unit cell at a time
 * in a fixed direction. In the second kind, a single pattern keeps a character sliding in its
 * facing direction until it is blocked. Both kinds keep a per-slot velocity in mov_yuka_x/y and a
 * grid-snapped target in gchr_object_x/y, and use gchr_flg bits to mark a step in progress.
 * ice_yuka_mov_chk only asks for a new slide step once a character has reached its target. The
 * helpers cover skill-cost adjustment, time display, equipment validation against a saved copy,
 * capped stat and gold sums, per-map item counts, a quick-save snapshot and follower movement.
 */
using UnityEngine;

public partial class gameSystem
{
	/// <summary>
	/// Sixteen rows of sixteen animation entries. fairy_ctrl reads row image_ptn[2] and column
	/// fairy_muki[0] * 4 + fairy_cnt / 10, so both must stay below 16; an entry of -1 restarts the
	/// frame counter.
	/// </summary>
	private short[][] chr_ptn_tbl = {
		new short[16], new short[16], new short[16], new short[16], new short[16], new short[16], new short[16], new short[16],
		new short[16], new short[16], new short[16], new short[16], new short[16], new short[16], new short[16], new short[16],
	};

	/// <summary>
	/// Samples the tile under the centre of character cidx on layer MyukaTbl[tblIdx][2]. Patterns
	/// from [0] to [1] push, and the offsets 0, 1, 2 and 3 from [0] mean +x, -y, -x and +y. It
	/// stores the push in slot midx and advances the target one cell.
	/// </summary>
	private void jidou_yuka_mov_chk_sub(GameLib app, int cidx, int midx)
	{
		int ptnNo = 0;
		int tblIdx = 0;
		int canMove = 0;
		sbyte forceMove = 0;
		// Everything works in 60-unit cells, and the tile is sampled at the character's centre,
		// +30 on each axis.
		int cell = 60;
		tblIdx = gctrl_map_png_idx_get(app);
		// A value of -1 means the current map has no table row, so no tile can push.
		if (tblIdx == -1)
		{
			return;
		}
		ptnNo = map_ptn_no_get(app, app.gchr_x[cidx] + cell / 2, app.gchr_y[cidx] + cell / 2, MyukaTbl[tblIdx][2]);
		// Work starts either on a push tile (while the table row is enabled) or when the slot is
		// already moving. The second case lets the code see the end of a push after the character
		// leaves the tiles.
		if (((int)MyukaTbl[tblIdx][0] != -1 && ptnNo >= (int)MyukaTbl[tblIdx][0] && ptnNo <= (int)MyukaTbl[tblIdx][1]) || (app.mov_yuka_x[midx] != 0 || app.mov_yuka_y[midx] != 0))
		{
			GSYS.route_ctrl_init(1);
			ply_next_pos_init(app);
			canMove = 0;
			// A push only starts once the character lies on the grid line across the push
			// direction. For example, a vertical push needs gchr_x % 60 == 0.
			if (app.mov_yuka_x[midx] == 0 && app.mov_yuka_y[midx] == 0)
			{
				if (ptnNo == (int)MyukaTbl[tblIdx][0] || ptnNo == MyukaTbl[tblIdx][0] + 2)
				{
					// Snaps the target across the push axis to the nearest cell: y = 95 gives (95
					// + 30) / 60 * 60 = 120.
					app.gchr_object_y[cidx] = (short)((app.gchr_y[cidx] + cell / 2) / cell * cell);
				}
				else if (ptnNo == MyukaTbl[tblIdx][0] + 1 || ptnNo == MyukaTbl[tblIdx][0] + 3)
				{
					app.gchr_object_x[cidx] = (short)((app.gchr_x[cidx] + cell / 2) / cell * cell);
				}
				if (((ptnNo == MyukaTbl[tblIdx][0] + 1 || ptnNo == MyukaTbl[tblIdx][0] + 3) && app.gchr_x[cidx] % cell == 0) || ((ptnNo == MyukaTbl[tblIdx][0] || ptnNo == MyukaTbl[tblIdx][0] + 2) && app.gchr_y[cidx] % cell == 0))
				{
					canMove = 1;
				}
			}
			else
			{
				canMove = 1;
			}
			if (canMove != 0)
			{
				// Sets the slot velocity and facing (0 right, 1 up, 2 left, 3 down). If bit 2048
				// is already set, forceMove lets the step below run anyway.
				if (ptnNo == (int)MyukaTbl[tblIdx][0])
				{
					app.mov_yuka_x[midx] = 60;
					app.mov_yuka_y[midx] = 0;
					app.gchr_move_muki[cidx] = 0;
					if ((app.gchr_flg[cidx] & 2048) != 0)
					{
						forceMove = 1;
					}
				}
				else if (ptnNo == MyukaTbl[tblIdx][0] + 1)
				{
					app.mov_yuka_x[midx] = 0;
					app.mov_yuka_y[midx] = -60;
					app.gchr_move_muki[cidx] = 1;
					if ((app.gchr_flg[cidx] & 2048) != 0)
					{
						forceMove = 1;
					}
				}
				else if (ptnNo == MyukaTbl[tblIdx][0] + 2)
				{
					app.mov_yuka_x[midx] = -60;
					app.mov_yuka_y[midx] = 0;
					app.gchr_move_muki[cidx] = 2;
					if ((app.gchr_flg[cidx] & 2048) != 0)
					{
						forceMove = 1;
					}
				}
				else if (ptnNo == MyukaTbl[tblIdx][0] + 3)
				{
					app.mov_yuka_x[midx] = 0;
					app.mov_yuka_y[midx] = 60;
					app.gchr_move_muki[cidx] = 3;
					if ((app.gchr_flg[cidx] & 2048) != 0)
					{
						forceMove = 1;
					}
				}
				else if ((app.gchr_flg[cidx] & SYS_KEY_BUTTON_MOVE_END) != 0)
				{
					app.mov_yuka_x[midx] = 0;
					app.mov_yuka_y[midx] = 0;
					app.gchr_flg[cidx] &= ~(SYS_KEY_BUTTON_MOVE_END | 64);
					if (app.fairy_narabi[0] >= 0 && app.scr_flg[KEY_DIR_23] == 0)
					{
						app.scr_flg[74] = 1;
						fairy_init(app);
					}
				}
				// Gives the followers staggered negative counters of -4, -8 and -12. fairy_ctrl
				// counts them up and turns at 2, so each follower starts turning later than the
				// one before.
				if ((app.gchr_flg[cidx] & SYS_KEY_BUTTON_MOVE_END) == 0)
				{
					app.genCnt = 0;
					if (app.mov_yuka_x[midx] != 0 || app.mov_yuka_y[midx] != 0)
					{
						if (cidx == app.plyIdx && app.scr_flg[74] != 0)
						{
							for (int slot = 2; slot >= 0; slot--)
							{
								if (app.fairy_narabi[slot] >= 0)
								{
									app.fairy_rot_cnt[slot] = (sbyte)((slot + 1) * -4);
								}
							}
						}
					}
				}
			}
		}
		// Bit 2048 normally blocks a new step; forceMove lifts that block for one push step.
		if ((app.gchr_flg[cidx] & 2048) == 0 || forceMove == 1)
		{
			if (app.mov_yuka_x[midx] != 0 || app.mov_yuka_y[midx] != 0)
			{
				// Advances the target by the slot velocity and snaps it to a cell. From 120 with
				// +60: (180 + 30) / 60 * 60 = 180.
				app.gchr_object_x[cidx] += (short)app.mov_yuka_x[midx];
				app.gchr_object_y[cidx] += (short)app.mov_yuka_y[midx];
				app.gchr_object_x[cidx] = (short)((app.gchr_object_x[cidx] + cell / 2) / cell * cell);
				app.gchr_object_y[cidx] = (short)((app.gchr_object_y[cidx] + cell / 2) / cell * cell);
				// The move speed is twice the per-frame step of 60 / cel_move_cnt.
				app.gchr_spd[cidx] = (short)(60 / cel_move_cnt * 2);
				if ((app.gchr_flg[cidx] & SYS_KEY_BUTTON_MOVE_END) == 0)
				{
					// mov_yuka_wait stays 1 only while followers are active (scr_flg[74]); in that
					// case fairy_end_flg = 1 makes fairy_ctrl realign them.
					app.mov_yuka_wait = 1;
					if (app.scr_flg[74] != 0)
					{
						app.fairy_end_flg = 1;
					}
					else
					{
						app.mov_yuka_wait = 0;
					}
				}
				// Marks a step in progress. The end-of-push branch above clears these bits again
				// once the tiles run out.
				app.gchr_flg[cidx] |= SYS_KEY_BUTTON_MOVE_END | 64;
				if (cidx == app.plyIdx)
				{
					app.sftKeyChg = 0;
					app.sftKeyChg2 = 0;
					app.jidou_muki = -1;
				}
			}
		}
	}

	/// <summary>
	/// Turns a diagonal direction (4: +x-y, 7: +x+y, 5: -x-y, 6: -x+y) into a straight one for the
	/// player. It tests the x part first, and then the y part only if x is free. A blocked x keeps
	/// the vertical part (4 and 5 become 1, 7 and 6 become 3). A free x with a blocked y keeps the
	/// horizontal part (4 and 7 become 0, 5 and 6 become 2). Any other value, or no block at all,
	/// returns mvc unchanged.
	/// </summary>
	private int ice_yuka_mov_chk(GameLib app, int mvc)
	{
		int hit;
		int moveX = 0;
		int moveY = 0;
		if (mvc == 4)
		{
			moveX = 60;
			moveY = -60;
		}
		else if (mvc == 7)
		{
			moveX = 60;
			moveY = 60;
		}
		else if (mvc == 5)
		{
			moveX = -60;
			moveY = -60;
		}
		else if (mvc == 6)
		{
			moveX = -60;
			moveY = 60;
		}
		hit = 0;
		for (int i = 0; i < (int)cel_move_cnt; i++)
		{
			hit = mov_hit_chk(app, app.plyIdx, (short)(app.gchr_x[app.plyIdx] + moveX), app.gchr_y[app.plyIdx], app.gchr_move_muki[app.plyIdx], 0);
			// A probe counts as blocked when mov_hit_chk returns at least atrWlk[1] or has bit
			// 8192 set. Every collision test in this file uses the same rule.
			if (hit >= (int)app.atrWlk[1] || (hit & 8192) != 0)
			{
				hit = 1;
			}
			else
			{
				hit = 0;
				break;
			}
		}
		if (hit == 0)
		{
			for (int i = 0; i < (int)cel_move_cnt; i++)
			{
				hit = mov_hit_chk(app, app.plyIdx, app.gchr_x[app.plyIdx], (short)(app.gchr_y[app.plyIdx] + moveY), app.gchr_move_muki[app.plyIdx], 0);
				if (hit >= (int)app.atrWlk[1] || (hit & 8192) != 0)
				{
					hit = 2;
				}
				else
				{
					hit = 0;
					break;
				}
			}
		}
		if (hit != 0)
		{
			if (mvc == 4)
			{
				if (hit == 1)
				{
					mvc = 1;
				}
				else
				{
					mvc = 0;
				}
			}
			else if (mvc == 7)
			{
				if (hit == 1)
				{
					mvc = 3;
				}
				else
				{
					mvc = 0;
				}
			}
			else if (mvc == 5)
			{
				if (hit == 1)
				{
					mvc = 1;
				}
				else
				{
					mvc = 2;
				}
			}
			else if (mvc == 6)
			{
				if (hit == 1)
				{
					mvc = 3;
				}
				else
				{
					mvc = 2;
				}
			}
		}
		return mvc;
	}

	/// <summary>
	/// Returns 1 when either tracked character stands on the sliding pattern KyukaTbl[tblIdx][0];
	/// otherwise it returns 0. Nothing is checked while scr_hensu[460] &lt;= 0 or while menu bit
	/// KEY_DIR_18 is set.
	/// </summary>
	private int ice_yuka_chk(GameLib app)
	{
		if (app.scr_hensu[460] <= 0)
		{
			return 0;
		}
		if ((app.mnuFlg & KEY_DIR_18) != 0)
		{
			return 0;
		}
		for (int i = 0; i < 2; i++)
		{
			int chr = app.mov_yuka_chk_chr[i];
			// The value 200 marks an empty tracking slot.
			if (chr != 200)
			{
				// The player is skipped when scr_hensu[465] is nonzero or equipment effect 204 is
				// active.
				if (chr != app.plyIdx || (app.scr_hensu[465] == 0 && soubi_kouka_chk(app, -1, 204) == 0))
				{
					int tblIdx = gctrl_map_png_idx_get(app);
					int ptnNo = map_ptn_no_get(app, app.gchr_x[chr] + KEY_DIR_16, app.gchr_y[chr] + KEY_DIR_16, (int)KyukaTbl[tblIdx][1]);
					if (((int)KyukaTbl[tblIdx][0] != -1 || app.mov_yuka_x[i] != 0 || app.mov_yuka_y[i] != 0) && ptnNo == (int)KyukaTbl[tblIdx][0])
					{
						return 1;
					}
				}
			}
		}
		return 0;
	}

	/// <summary>
	/// Runs the slide logic for each tracked character, under the same gating as ice_yuka_chk. It
	/// only does so when the character's position equals its target, so a new step is decided only
	/// between steps.
	/// </summary>
	private void ice_yuka_mov_chk(GameLib app)
	{
		if (app.scr_hensu[460] <= 0)
		{
			return;
		}
		for (int i = 0; i < 2; i++)
		{
			int chr = app.mov_yuka_chk_chr[i];
			if (chr != 200)
			{
				if (chr != app.plyIdx || (app.scr_hensu[465] == 0 && soubi_kouka_chk(app, -1, 204) == 0))
				{
					if ((int)app.gchr_object_x[chr] == (int)app.gchr_x[chr] && (int)app.gchr_object_y[chr] == (int)app.gchr_y[chr])
					{
						ice_yuka_mov_chk_sub(app, chr, i);
					}
				}
			}
		}
	}

	/// <summary>
	/// The character keeps sliding in its facing direction while it is on the sliding pattern. A
	/// blocked slide is shortened, or a blocked diagonal turned straight; a slide blocked the whole
	/// way stops.
	/// </summary>
	private void ice_yuka_mov_chk_sub(GameLib app, int cidx, int midx)
	{
		if ((app.mnuFlg & KEY_DIR_18) != 0)
		{
			return;
		}
		int ptnNo = 0;
		int moveX = 0;
		int moveY = 0;
		int hit = 0;
		int stepX = 0;
		int stepY = 0;
		int vertMuki = 0;
		int horzMuki = 0;
		int cell = 60;
		if (app.scr_hensu[460] <= 0)
		{
			return;
		}
		int tblIdx = gctrl_map_png_idx_get(app);
		if (tblIdx == -1)
		{
			return;
		}
		ptnNo = map_ptn_no_get(app, app.gchr_x[cidx] + cell / 2, app.gchr_y[cidx] + cell / 2, (int)KyukaTbl[tblIdx][1]);
		int ptnNo2 = 0;
		int ptnNo3 = 0;
		int ptnNo4 = 0;
		// With the table row disabled and the slot idle, there is nothing to continue.
		if ((int)KyukaTbl[tblIdx][0] == -1 && app.mov_yuka_x[midx] == 0 && app.mov_yuka_y[midx] == 0)
		{
			return;
		}
		if (ptnNo == (int)KyukaTbl[tblIdx][0] || ptnNo2 == (int)KyukaTbl[tblIdx][0] || ptnNo3 == (int)KyukaTbl[tblIdx][0] || ptnNo4 == (int)KyukaTbl[tblIdx][0])
		{
			moveX = (moveY = 0);
			GSYS.route_ctrl_init(1);
			ply_next_pos_init(app);
			// Facing values 0 to 3 are straight moves and 4 to 7 are the diagonals, using the same
			// vector table as the direction resolver above.
			if (app.gchr_move_muki[cidx] == 0)
			{
				moveX = 60;
				moveY = 0;
			}
			else if (app.gchr_move_muki[cidx] == 1)
			{
				moveX = 0;
				moveY = -60;
			}
			else if (app.gchr_move_muki[cidx] == 2)
			{
				moveX = -60;
				moveY = 0;
			}
			else if (app.gchr_move_muki[cidx] == 3)
			{
				moveX = 0;
				moveY = 60;
			}
			else if (app.gchr_move_muki[cidx] == 4)
			{
				moveX = 60;
				moveY = -60;
			}
			else if (app.gchr_move_muki[cidx] == 7)
			{
				moveX = 60;
				moveY = 60;
			}
			else if (app.gchr_move_muki[cidx] == 5)
			{
				moveX = -60;
				moveY = -60;
			}
			else if (app.gchr_move_muki[cidx] == 6)
			{
				moveX = -60;
				moveY = 60;
			}
			hit = 0;
			// Tests the whole remaining vector and shrinks each nonzero part by 60 / cel_move_cnt
			// after every blocked try. With cel_move_cnt = 6 it tries 60, 50, 40, 30, 20 and 10;
			// the first free length is kept and hit becomes 0. If every try is blocked, hit ends
			// as 1.
			for (int i = 0; i < (int)cel_move_cnt; i++)
			{
				hit = mov_hit_chk(app, cidx, (short)(app.gchr_x[cidx] + moveX), (short)(app.gchr_y[cidx] + moveY), app.gchr_move_muki[cidx], 0);
				if (hit >= (int)app.atrWlk[1] || (hit & 8192) != 0)
				{
					hit = 1;
				}
				else
				{
					hit = 0;
					break;
				}
				if (hit != 0)
				{
					if (moveX != 0)
					{
						if (moveX > 0)
						{
							moveX -= 60 / cel_move_cnt;
						}
						else
						{
							moveX += 60 / cel_move_cnt;
						}
					}
					if (moveY != 0)
					{
						if (moveY > 0)
						{
							moveY -= 60 / cel_move_cnt;
						}
						else
						{
							moveY += 60 / cel_move_cnt;
						}
					}
				}
			}
			// A diagonal that is blocked at every length tries one small step on x alone, then on
			// y alone. The first free axis becomes the new straight facing, and the other part of
			// the vector is dropped before probing again.
			if (hit != 0 && app.gchr_move_muki[cidx] >= 4 && app.gchr_move_muki[cidx] <= 7)
			{
				hit = 0;
				if (app.gchr_move_muki[cidx] == 4)
				{
					moveX = 60;
					moveY = -60;
					stepX = 60 / cel_move_cnt;
					stepY = -(60 / cel_move_cnt);
					vertMuki = 1;
					horzMuki = 0;
				}
				else if (app.gchr_move_muki[cidx] == 7)
				{
					moveX = 60;
					moveY = 60;
					stepX = 60 / cel_move_cnt;
					stepY = 60 / cel_move_cnt;
					vertMuki = 3;
					horzMuki = 0;
				}
				else if (app.gchr_move_muki[cidx] == 5)
				{
					moveX = -60;
					moveY = -60;
					stepX = -(60 / cel_move_cnt);
					stepY = -(60 / cel_move_cnt);
					vertMuki = 1;
					horzMuki = 2;
				}
				else
				{
					moveX = -60;
					moveY = 60;
					stepX = -(60 / cel_move_cnt);
					stepY = 60 / cel_move_cnt;
					vertMuki = 3;
					horzMuki = 2;
				}
				hit = mov_hit_chk(app, cidx, (short)(app.gchr_x[cidx] + stepX), app.gchr_y[cidx], app.gchr_move_muki[cidx], 0);
				if (hit >= (int)app.atrWlk[1] || (hit & 8192) != 0)
				{
					hit = mov_hit_chk(app, cidx, app.gchr_x[cidx], (short)(app.gchr_y[cidx] + stepY), app.gchr_move_muki[cidx], 0);
					if (hit >= (int)app.atrWlk[1] || (hit & 8192) != 0)
					{
						hit = 1;
					}
					else
					{
						hit = 0;
						app.gchr_move_muki[cidx] = (sbyte)vertMuki;
						moveX = 0;
					}
				}
				else
				{
					hit = 0;
					app.gchr_move_muki[cidx] = (sbyte)horzMuki;
					moveY = 0;
				}
				if (hit == 0)
				{
					for (int i = 0; i < (int)cel_move_cnt; i++)
					{
						hit = mov_hit_chk(app, cidx, (short)(app.gchr_x[cidx] + moveX), (short)(app.gchr_y[cidx] + moveY), app.gchr_move_muki[cidx], 0);
						if (hit >= (int)app.atrWlk[1] || (hit & 8192) != 0)
						{
							hit = 1;
						}
						else
						{
							hit = 0;
							break;
						}
						if (hit != 0)
						{
							if (moveX != 0)
							{
								if (moveX > 0)
								{
									moveX -= 60 / cel_move_cnt;
								}
								else
								{
									moveX += 60 / cel_move_cnt;
								}
							}
							if (moveY != 0)
							{
								if (moveY > 0)
								{
									moveY -= 60 / cel_move_cnt;
								}
								else
								{
									moveY += 60 / cel_move_cnt;
								}
							}
						}
					}
				}
			}
			// A diagonal that reaches this point still has a free path, and it continues as a
			// horizontal slide: 4 and 7 become right, 5 and 6 become left.
			if (app.gchr_move_muki[cidx] == 4)
			{
				moveY = 0;
				app.gchr_move_muki[cidx] = 0;
			}
			else if (app.gchr_move_muki[cidx] == 7)
			{
				moveY = 0;
				app.gchr_move_muki[cidx] = 0;
			}
			else if (app.gchr_move_muki[cidx] == 5)
			{
				moveY = 0;
				app.gchr_move_muki[cidx] = 2;
			}
			else if (app.gchr_move_muki[cidx] == 6)
			{
				moveY = 0;
				app.gchr_move_muki[cidx] = 2;
			}
			if (hit == 0)
			{
				app.mov_yuka_x[midx] = (short)moveX;
				app.mov_yuka_y[midx] = (short)moveY;
			}
			else
			{
				// Fully blocked: the slide stops and clears the step bits so the character can act
				// again.
				GSYS.route_key_wait = 0;
				app.mov_yuka_x[midx] = 0;
				app.mov_yuka_y[midx] = 0;
				app.gchr_flg[cidx] &= ~(2048 | 64);
			}
		}
		else if ((app.gchr_flg[cidx] & 2048) != 0)
		{
			app.mov_yuka_x[midx] = 0;
			app.mov_yuka_y[midx] = 0;
			app.gchr_flg[cidx] &= ~(2048 | 64);
			app.ply_old_x = (short)app.gchr_object_x[cidx];
			app.ply_old_y = (short)app.gchr_object_y[cidx];
		}
		// Only the axis of travel is snapped, to the nearest cell. A shortened move of 40 from 120
		// gives 160, which snaps to 180; a move of 20 gives 140, which snaps back to 120.
		if ((app.gchr_flg[cidx] & SYS_KEY_BUTTON_MOVE_END) == 0 && (app.mov_yuka_x[midx] != 0 || app.mov_yuka_y[midx] != 0))
		{
			app.gchr_object_x[cidx] += (short)app.mov_yuka_x[midx];
			app.gchr_object_y[cidx] += (short)app.mov_yuka_y[midx];
			if (app.gchr_move_muki[cidx] == 0 || app.gchr_move_muki[cidx] == 2)
			{
				app.gchr_object_x[cidx] = (short)((app.gchr_object_x[cidx] + cell / 2) / cell * cell);
			}
			else if (app.gchr_move_muki[cidx] == 1 || app.gchr_move_muki[cidx] == 3)
			{
				app.gchr_object_y[cidx] = (short)((app.gchr_object_y[cidx] + cell / 2) / cell * cell);
			}
			app.gchr_flg[cidx] |= 2048 | 64;
			app.sftKeyChg = 0;
			app.sftKeyChg2 = 0;
		}
	}

	/// <summary>
	/// With sp == -1 it returns the character's current pool instead of a cost. In battle that is
	/// the SP or BP write value, and outside battle it is a stored stat. Otherwise it adjusts cost
	/// sp by equipment percentages and caps it at 999.
	/// </summary>
	private int ace_shouhi_sp_get(GameLib app, int idx, int sp, int skl_idx)
	{
		if (sp == -1)
		{
			if (app.battle_flg)
			{
				sp = (int)app.btl_chr_sp_write[idx];
				if (skl_idx >= 0 && skl_idx < KEY_DIR_4)
				{
					sp = (int)app.btl_chr_bp_write[idx];
				}
			}
			else
			{
				sp = (int)app.scr_hensu[571 + app.scr_hensu[1211 + btl_tidx_get2(app, idx)]];
			}
			return sp;
		}
		// Skills in [KEY_DIR_4, KEY_DIR_7), and any skill while otomon_zukan_flg is set, keep
		// their cost unchanged and skip the 999 cap.
		if ((skl_idx >= KEY_DIR_4 && skl_idx < KEY_DIR_7) || app.otomon_zukan_flg)
		{
			return sp;
		}
		if ((skl_idx >= 0 && skl_idx < KEY_DIR_4) || (skl_idx >= KEY_DIR_13 && btl_com_dat_get(app, skl_idx) == 9))
		{
			// Effect 1 cuts the cost by a percentage. The result is floored at 0 only during
			// battle.
			sp -= sp * soubi_kouka_chk(app, idx, 1) / 100;
			if (app.battle_flg && sp < 0)
			{
				sp = 0;
			}
		}
		else if (skl_idx < 0 || (skl_idx >= KEY_DIR_13 && btl_com_dat_get(app, skl_idx) == 2))
		{
			// The percentages apply one after another to the running value, with integer division.
			// For example, sp 50 with +20, -10 and 0 gives 60, then 54, then 54.
			sp += sp * soubi_kouka_chk(app, idx, 99) / 100;
			sp -= sp * soubi_kouka_chk(app, idx, 135) / 100;
			sp -= sp * soubi_kouka_chk(app, idx, 63) / 100;
			if (sp < 0)
			{
				sp = 0;
			}
		}
		if (sp > 999)
		{
			sp = 999;
		}
		return sp;
	}

	/// <summary>
	/// Returns chr unchanged.
	/// </summary>
	private int get_wep_type(GameLib app, int chr, int mode)
	{
		return chr;
	}

	/// <summary>
	/// Draws hours, minutes and seconds ending at x, with seconds at x, minutes at x-57 and hours
	/// at x-114. Mode 0 first draws a window and moves x right by 170. An hour of -1 draws dashes
	/// in place of all three numbers, using full-width glyphs when japan is set.
	/// </summary>
	private void time_draw(GameLib app, int x, int y, int mode, int hour, int minute, int second)
	{
		if (mode == 0)
		{
			window_draw(app, x, y, 212, KEY_SENSOR_INIT, SYS_KEY_BUTTON_OFF, 0, 100, 100);
			x += 170;
		}
		__setColor(app, 16777215);
		if (hour == -1)
		{
			if (japan)
			{
				int i = 0;
				while (i < 3)
				{
					drawString_sub(app, "－", x - 114 - i * KEY_DIR_5, y + 14, 8);
					i++;
				}
			}
			else
			{
				for (int i = 0; i < 3; i++)
				{
					drawString_sub(app, "-", x - 114 - i * KEY_DIR_5, y + 14, 8);
				}
			}
		}
		else
		{
			draw_kazu_str_sub(app, hour, 1, x - 114, y + 14, 1, 8, (int)(font_size - 3));
		}
		if (japan)
		{
			drawString_sub(app, "：", x - 95, y + 14, 8);
			if (hour == -1)
			{
				int i = 0;
				while (i < 2)
				{
					drawString_sub(app, "－", x - 57 - i * KEY_DIR_5, y + 14, 8);
					i++;
				}
			}
			else
			{
				draw_kazu_str_sub(app, minute, 2, x - 57, y + 14, 1, 8, (int)(font_size - 3));
			}
			drawString_sub(app, "：", x - KEY_DIR_24, y + 14, 8);
		}
		else
		{
			drawString_sub(app, ": ", x - 95, y + 14, 8);
			if (hour == -1)
			{
				int i = 0;
				while (i < 2)
				{
					drawString_sub(app, "-", x - 57 - i * KEY_DIR_5, y + 14, 8);
					i++;
				}
			}
			else
			{
				draw_kazu_str_sub(app, minute, 2, x - 57, y + 14, 1, 8, (int)(font_size - 3));
			}
			drawString_sub(app, ": ", x - KEY_DIR_24, y + 14, 8);
		}
		if (hour == -1)
		{
			if (japan)
			{
				int i = 0;
				while (i < 2)
				{
					drawString_sub(app, "－", x - i * KEY_DIR_5, y + 14, 8);
					i++;
				}
				return;
			}
			for (int i = 0; i < 2; i++)
			{
				drawString_sub(app, "-", x - i * KEY_DIR_5, y + 14, 8);
			}
			return;
		}
		else
		{
			draw_kazu_str_sub(app, second, 2, x, y + 14, 1, 8, (int)(font_size - 3));
		}
	}

	/// <summary>
	/// For each of five characters it checks the equipment in five groups against each group's
	/// valid id range. A set value (&gt;= 0) that falls outside the range is restored from the copy
	/// saved by chr_soubi_keep, or cleared to -1.
	/// </summary>
	private void ijyou_soubi_chk(GameLib app)
	{
		for (int i = 0; i < 5; i++)
		{
			// Weapons must be in 80..139; the saved copy is used only if it is in that range too.
			if (app.scr_hensu[675 + i] >= 0 && (app.scr_hensu[675 + i] < 80 || app.scr_hensu[675 + i] >= 140))
			{
				if (app.keep_wep_tbl[i] >= 80 && app.keep_wep_tbl[i] < 140)
				{
					app.scr_hensu[675 + i] = app.keep_wep_tbl[i];
				}
				else
				{
					app.scr_hensu[675 + i] = -1;
				}
			}
			// Armor must be in 140..189.
			if (app.scr_hensu[683 + i] >= 0 && (app.scr_hensu[683 + i] < 140 || app.scr_hensu[683 + i] >= 190))
			{
				if (app.keep_amr_tbl[i] >= 140 && app.keep_amr_tbl[i] < 190)
				{
					app.scr_hensu[683 + i] = app.keep_amr_tbl[i];
				}
				else
				{
					app.scr_hensu[683 + i] = -1;
				}
			}
			// This slot rejects 80..189 and anything from 220 up. It accepts only a saved value in
			// 190..219.
			if (app.scr_hensu[691 + i] >= 0 && ((app.scr_hensu[691 + i] >= 80 && app.scr_hensu[691 + i] < 190) || app.scr_hensu[691 + i] >= 220))
			{
				if (app.keep_ace_tbl[i] >= 190 && app.keep_ace_tbl[i] < 220)
				{
					app.scr_hensu[691 + i] = app.keep_ace_tbl[i];
				}
				else
				{
					app.scr_hensu[691 + i] = -1;
				}
			}
			if (app.scr_hensu[627 + i] >= 0 && ((app.scr_hensu[627 + i] >= 80 && app.scr_hensu[627 + i] < 190) || app.scr_hensu[627 + i] >= 220))
			{
				// These two groups fall back to the saved value unless the saved value is also in
				// a rejected range.
				if ((app.keep_ace2_tbl[i] >= 80 && app.keep_ace2_tbl[i] < 190) || app.keep_ace2_tbl[i] >= 220)
				{
					app.scr_hensu[627 + i] = -1;
				}
				else
				{
					app.scr_hensu[627 + i] = app.keep_ace2_tbl[i];
				}
			}
			if (app.scr_hensu[755 + i] >= 0 && ((app.scr_hensu[755 + i] >= 80 && app.scr_hensu[755 + i] < 190) || app.scr_hensu[755 + i] >= 220))
			{
				if ((app.keep_ace3_tbl[i] >= 80 && app.keep_ace3_tbl[i] < 190) || app.keep_ace3_tbl[i] >= 220)
				{
					app.scr_hensu[755 + i] = -1;
				}
				else
				{
					app.scr_hensu[755 + i] = app.keep_ace3_tbl[i];
				}
			}
		}
	}

	/// <summary>
	/// Snapshot read by ijyou_soubi_chk, which restores from it. It must run before that check to
	/// have anything to fall back to.
	/// </summary>
	private void chr_soubi_keep(GameLib app)
	{
		for (int i = 0; i < 5; i++)
		{
			app.keep_wep_tbl[i] = app.scr_hensu[675 + i];
			app.keep_amr_tbl[i] = app.scr_hensu[683 + i];
			app.keep_ace_tbl[i] = app.scr_hensu[691 + i];
			app.keep_ace2_tbl[i] = app.scr_hensu[627 + i];
			app.keep_ace3_tbl[i] = app.scr_hensu[755 + i];
		}
	}

	/// <summary>
	/// Sums a stat from three stored parts per character, selected by mode. Modes 0 and 1 also add
	/// equipment: the weapon's attack, and amr_def_tbl[id - 140] for the two slots holding ids of
	/// 140 or more. Modes 6 and 8 cap at 9999 and every other mode caps at 999; there is no lower
	/// bound.
	/// </summary>
	private int chr_para_get(GameLib app, int chr, int mode)
	{
		int value = 0;
		if (mode == 6)
		{
			value = sint_get2(app, app.scr_hensu, 555 + chr, 1276 + chr);
		}
		else if (mode == 8)
		{
			value = sint_get2(app, app.scr_hensu, 563 + chr, 1284 + chr) + sint_get2(app, app.scr_hensu, 707 + chr, 1292 + chr) + sint_get2(app, app.scr_hensu, 883 + chr, 1300 + chr);
		}
		else if (mode == 7)
		{
			value = (int)app.scr_hensu[571 + chr];
		}
		else if (mode == 9)
		{
			value = (int)(app.scr_hensu[579 + chr] + app.scr_hensu[715 + chr] + app.scr_hensu[891 + chr]);
		}
		else if (mode == 0 || mode == 2)
		{
			value = (int)(app.scr_hensu[635 + chr] + app.scr_hensu[723 + chr] + app.scr_hensu[1097 + chr]);
			if (mode == 0 && app.scr_hensu[675 + chr] >= 80)
			{
				value += get_equ_wep_atk(app, chr, 3);
			}
		}
		else if (mode == 1 || mode == 3)
		{
			value = (int)(app.scr_hensu[651 + chr] + app.scr_hensu[731 + chr] + app.scr_hensu[1105 + chr]);
			if (mode == 1)
			{
				if (app.scr_hensu[683 + chr] >= 140)
				{
					value += (int)amr_def_tbl[app.scr_hensu[683 + chr] - 140];
				}
				if (app.scr_hensu[691 + chr] >= 140)
				{
					value += (int)amr_def_tbl[app.scr_hensu[691 + chr] - 140];
				}
			}
		}
		else if (mode == 4)
		{
			value = (int)(app.scr_hensu[659 + chr] + app.scr_hensu[747 + chr] + app.scr_hensu[1121 + chr]);
		}
		else if (mode == 5)
		{
			value = (int)(app.scr_hensu[667 + chr] + app.scr_hensu[739 + chr] + app.scr_hensu[1113 + chr]);
		}
		if (mode == 2 || mode == 3 || mode == 4 || mode == 5)
		{
			if (value > 999)
			{
				value = 999;
			}
		}
		else if (mode == 6 || mode == 8)
		{
			if (value > 9999)
			{
				value = 9999;
			}
		}
		else if (value > 999)
		{
			value = 999;
		}
		return value;
	}

	/// <summary>
	/// Uses four entries of [place, count]. The first entry that is free (place 0) or already holds
	/// the place is claimed and its count raised. A place of -1 means the current place
	/// scr_hensu[421]. If all four hold other places, nothing is recorded.
	/// </summary>
	private void map_item_max_add(GameLib app, int tbox_pla_no, int tbox_idx)
	{
		for (int i = 0; i < 4; i++)
		{
			if (app.map_item_max_keep_tbl[i][0] == 0 || (int)app.map_item_max_keep_tbl[i][0] == (tbox_pla_no == -1 ? (int)app.scr_hensu[421] : tbox_pla_no))
			{
				if (tbox_pla_no == -1)
				{
					tbox_pla_no = (int)app.scr_hensu[421];
				}
				app.tbox_map_idx_tbl[tbox_idx] = (sbyte)tbox_pla_no;
				app.map_item_max_keep_tbl[i][0] = (sbyte)tbox_pla_no;
				app.map_item_max_keep_tbl[i][1]++;
				break;
			}
		}
	}

	/// <summary>
	/// Returns the count stored for the place, or 0 if no entry holds it.
	/// </summary>
	private int map_item_max_get(GameLib app, int sav_pla_no)
	{
		int result = 0;
		for (int i = 0; i < 4; i++)
		{
			if ((int)app.map_item_max_keep_tbl[i][0] == sav_pla_no)
			{
				result = (int)app.map_item_max_keep_tbl[i][1];
				break;
			}
		}
		return result;
	}

	/// <summary>
	/// Adds gold and caps the total at 99999999. A negative amount also floors the total at 0 and
	/// adds the amount actually spent to the running total at 1166, which has the same cap. For
	/// example, holding 300 and adding -500 leaves 0 and counts 300 spent.
	/// </summary>
	private void hen_gold_add(GameLib app, int gold)
	{
		int total = sint_get(app, app.scr_hensu, 469);
		total += gold;
		if (total >= 99999999)
		{
			total = 99999999;
		}
		if (gold < 0)
		{
			if (total <= 0)
			{
				total = 0;
				gold = sint_get(app, app.scr_hensu, 469) * -1;
			}
			sint_add(app, app.scr_hensu, 1166, gold * -1);
			if (sint_get(app, app.scr_hensu, 1166) > 99999999)
			{
				sint_set(app, app.scr_hensu, 1166, 99999999);
			}
			trophy_data_chk(app, 1166);
		}
		sint_set(app, app.scr_hensu, 469, total);
	}

	/// <summary>
	/// Long version, so a large amount cannot overflow the sum before it is capped. The spent
	/// amount is cast back to int when it is added.
	/// </summary>
	private void hen_gold_addL(GameLib app, long gold)
	{
		long total = sint_get(app, app.scr_hensu, 469);
		total += gold;
		if (total >= 99999999L)
		{
			total = 99999999L;
		}
		if (gold < 0L)
		{
			if (total <= 0L)
			{
				total = 0L;
				gold = sint_get(app, app.scr_hensu, 469) * -1;
			}
			sint_add(app, app.scr_hensu, 1166, (int)(gold * -1));
			if (sint_get(app, app.scr_hensu, 1166) > 99999999)
			{
				sint_set(app, app.scr_hensu, 1166, 99999999);
			}
			trophy_data_chk(app, 1166);
		}
		sint_set(app, app.scr_hensu, 469, (int)total);
	}

	/// <summary>
	/// Sets bit index mon_num * 2 in the scr_flg region passed to byte_bit_set.
	/// </summary>
	private void mon_zukan_set(GameLib app, int mon_num, int flg)
	{
		byte_bit_set(app, app.scr_flg, 1441, 90, mon_num * 2, 1);
	}

	/// <summary>
	/// Copies the first 7000 flags and 6000 variables into the quick-save buffers. It then
	/// overwrites the position (455, 456) and facing (1271) in the copy, so the snapshot holds the
	/// given values and not the live ones.
	/// </summary>
	private void q_save(GameLib app, int x, int y, int muki)
	{
		for (int i = 0; i < 7000; i++)
		{
			app.mem_flg_q[i] = (sbyte)((int)app.scr_flg[i]);
		}
		for (int i = 0; i < 6000; i++)
		{
			app.mem_hensu_q[i] = (short)((int)app.scr_hensu[i]);
		}
		app.mem_hensu_q[455] = (short)((int)((short)x));
		app.mem_hensu_q[456] = (short)((int)((short)y));
		app.mem_hensu_q[1271] = (short)((int)((short)muki));
	}

	/// <summary>
	/// Runs only while followers are active (scr_flg[74]). When a realign is pending (fairy_end_flg
	/// 1 or 2) and all three followers have reached their targets, it shifts the direction log back
	/// one entry and plans new targets. Flag 2 is cleared to 0 once planning leaves all three
	/// already in place.
	/// </summary>
	private void fairy_ctrl(GameLib app)
	{
		if (app.scr_flg[74] == 0)
		{
			return;
		}
		if (app.fairy_end_flg != 0 && app.fairy_end_flg != 3)
		{
			int arrived = 0;
			for (int i = 0; i < 3; i++)
			{
				if ((int)app.fairy_x[i] == (int)app.fairy_obj_x[i] && (int)app.fairy_y[i] == (int)app.fairy_obj_y[i])
				{
					arrived++;
				}
			}
			if (arrived >= 3)
			{
				for (int i = 2; i >= 0; i--)
				{
					app.fairy_vec_log[i + 1] = app.fairy_vec_log[i];
				}
				app.fairy_vec_log[0] = -1;
				fairy_move_chk(app, app.gchr_spd[app.plyIdx], ply_move_size);
				if (app.fairy_end_flg == 2)
				{
					arrived = 0;
					for (int i = 0; i < 3; i++)
					{
						if ((int)app.fairy_x[i] == (int)app.fairy_obj_x[i] && (int)app.fairy_y[i] == (int)app.fairy_obj_y[i])
						{
							arrived++;
						}
					}
					if (arrived >= 3)
					{
						app.fairy_end_flg = 0;
					}
				}
			}
		}
		for (int i = 0; i < 3; i++)
		{
			// fairy_stat is one value shared by all three followers, so they move together or not
			// at all.
			short stat = app.fairy_stat;
			if (stat == 4)
			{
				fairy_move(app, i);
				if ((app.gchr_flg[app.plyIdx] & SYS_KEY_BUTTON_MOVE_END) != 0 || app.fairy_end_flg == 2)
				{
					int turn = 1;
					// During a step, each follower turns a quarter every third frame (0, 1, 2,
					// turn), wrapping its facing with & 3.
					if (app.fairy_rot_cnt[i] >= 2)
					{
						app.fairy_disp_muki[i] += (sbyte)turn;
						app.fairy_disp_muki[i] = (sbyte)((int)app.fairy_disp_muki[i] & 3);
						app.fairy_rot_cnt[i] = 0;
					}
					else
					{
						app.fairy_rot_cnt[i]++;
					}
				}
			}
		}
		// The frame counter wraps at KEY_DIR_26 and also resets when the next table entry is -1.
		app.fairy_cnt = (sbyte)(((int)app.fairy_cnt + 1) % KEY_DIR_26);
		if (chr_ptn_tbl[(int)app.image_ptn[2]][(int)(app.fairy_muki[0] * 4 + app.fairy_cnt / 2 / 5)] == -1)
		{
			app.fairy_cnt = 0;
		}
	}

	/// <summary>
	/// Moves follower num toward its target by at most fairy_move_spd on each axis, handling the
	/// axes separately. For example, with speed 8, a gap of 30 moves 8 and a gap of 3 moves exactly
	/// 3, so the follower lands on the target without overshooting.
	/// </summary>
	private void fairy_move(GameLib app, int num)
	{
		if ((int)app.fairy_obj_x[num] != (int)app.fairy_x[num] || (int)app.fairy_obj_y[num] != (int)app.fairy_y[num])
		{
			short diffX = (short)(app.fairy_obj_x[num] - app.fairy_x[num]);
			int signX = (int)diffX;
			int stepX = (int)diffX;
			short diffY = (short)(app.fairy_obj_y[num] - app.fairy_y[num]);
			int signY = (int)diffY;
			int stepY = (int)diffY;
			if (stepX < 0)
			{
				stepX *= -1;
			}
			if (stepY < 0)
			{
				stepY *= -1;
			}
			if (stepX > (int)app.fairy_move_spd)
			{
				stepX = (int)app.fairy_move_spd;
			}
			if (stepY > (int)app.fairy_move_spd)
			{
				stepY = (int)app.fairy_move_spd;
			}
			if (signX < 0)
			{
				stepX *= -1;
			}
			if (signY < 0)
			{
				stepY *= -1;
			}
			app.fairy_x[num] += (short)stepX;
			app.fairy_y[num] += (short)stepY;
		}
	}
}

public partial class gameSystem
{
	/// <summary>
	/// Per-direction list of box corners to test, indexed by the direction value. Corner codes, as
	/// the switches below apply them: 0 is the top-left (x, y), 1 adds the width to x, 2 adds the
	/// height to y, and 3 adds both. The same code also indexes a character's four stored corner
	/// heights in gchr_height.
	/// </summary>
	private sbyte[][] move_point_tbl = new sbyte[][]{new sbyte[]{1, 3}, new sbyte[]{0, 3}, new sbyte[]{0, 2}, new sbyte[]{2, 1}, new sbyte[]{0, 1, 2, 3}, new sbyte[]{0, 2}, new sbyte[]{1, 3}, new sbyte[]{2, 3}, new sbyte[]{3, 0}, new sbyte[]{3, 1}, new sbyte[]{0, 1}, new sbyte[]{1, 2}};
	/// <summary>
	/// Four-corner test order per direction, indexed with vec &amp; 3, for the scans that check
	/// every corner of the box.
	/// </summary>
	private sbyte[][] move_point_tbl2 = new sbyte[][]{new sbyte[]{3, 1, 0, 2}, new sbyte[]{0, 3, 1, 2}, new sbyte[]{0, 2, 1, 3}, new sbyte[]{1, 2, 0, 3}, new sbyte[]{0, 1, 2, 3}};
	/// <summary>
	/// Offsets in whole 60-unit cells, indexed by direction. ply_jump_chk_sub adds them to the base
	/// position when probing ahead for the second corner. Rows 4 to 7 add nothing.
	/// </summary>
	private short[][] jmp_chk_hosei_tbl = new short[][]{new short[]{0, -1*60}, new short[]{60, 0}, new short[]{0, 60}, new short[]{-1*60, 0}, new short[]{0, 0}, new short[]{0, 0}, new short[]{0, 0}, new short[]{0, 0}, new short[]{-1*60, -1*60}, new short[]{60, -1*60}, new short[]{-1*60, 60}, new short[]{60, 60}};
	/// <summary>
	/// Indexed by the first two recorded corner codes, both below 4. It gives the edge that
	/// talk_chk_sub snaps the event position to. A value of 4 matches no case there, so the
	/// position is left unsnapped.
	/// </summary>
	private short[][] chr_ver_chk_tbl = new short[][]{new short[]{0, 0, 4, 4}, new short[]{0, 1, 2, 4}, new short[]{2, 3, 2, 4}, new short[]{0, 3, 4, 4}, new short[]{4, 4, 4, 4}};

	/// <summary>
	/// Returns 1 if num's inclusive box, grown by siz on the sides picked by vec, overlaps trg's
	/// box. Otherwise it returns 0. vec 0 grows right, 1 up, 2 left, 3 down, 4 to 7 grow two sides,
	/// and any other value grows all four. For example, num at x=0 with width 60 has right=59; vec
	/// 0 with siz 10 makes it 69, so a target at x=60 overlaps in x.
	/// </summary>
	private int chr_wid_range_chk(gameSystem.GameLib app, int num, int trg, int vec, int siz)
	{
		int left = app.gchr_x[num];
		int top = app.gchr_y[num];
		int trgLeft;
		int trgTop;
		int right = app.gchr_x[num] + (app.gchr_atr_size_x[num] - 1);
		int bottom = app.gchr_y[num] + (app.gchr_atr_size_y[num] - 1);
		if (vec == 0)
		{
			right += siz;
		}
		else if (vec == 1)
		{
			top -= siz;
		}
		else if (vec == 2)
		{
			left -= siz;
		}
		else if (vec == 3)
		{
			bottom += siz;
		}
		else if (vec == 4)
		{
			right += siz;
			top -= siz;
		}
		else if (vec == 5)
		{
			left -= siz;
			top -= siz;
		}
		else if (vec == 6)
		{
			left -= siz;
			bottom += siz;
		}
		else if (vec == 7)
		{
			right += siz;
			bottom += siz;
		}
		else
		{
			left -= siz;
			top -= siz;
			right += siz;
			bottom += siz;
		}
		trgLeft = app.gchr_x[trg];
		trgTop = app.gchr_y[trg];
		int trgRight = app.gchr_x[trg] + (app.gchr_atr_size_x[trg] - 1);
		int trgBottom = app.gchr_y[trg] + (app.gchr_atr_size_y[trg] - 1);
		// The tests are strict, so boxes whose edges only meet at the same coordinate, such as
		// right == trgLeft, are not counted as touching.
		if (((left < trgRight && right > trgLeft) && top < trgBottom) && bottom > trgTop)
		{
			return 1;
		}
		return 0;
	}

	/// <summary>
	/// Tests whether num's box can move to (x, y) heading vec, corner by corner. It returns the map
	/// hit value, with bit 8192 marking a block found by a character, warp or type rule. It returns
	/// 63 when passable corners disagree on height. When mod is 0 and the move passes, the new
	/// corner heights are saved.
	/// </summary>
	private int mov_hit_chk(gameSystem.GameLib app, int num, short x, short y, sbyte vec, int mod)
	{
		int idx;
		int chkX;
		int chkY;
		int oldX;
		int oldY;
		int pointCnt;
		int mapX;
		int mapY;
		int sizeX;
		int sizeY;
		int noHeight;
		int hit;
		int height;
		int chrIdx;
		int[] pointHit = new int[3];
		int[] pointHeight = new int[3];
		// Move type 5 skips every collision and height test.
		if (app.gchr_move_type[num] == 5)
		{
			return 0;
		}
		// Straight moves (vec 0 to 3) test two corners and diagonals test three.
		pointCnt = 2;
		if (vec >= 4)
		{
			pointCnt = 3;
		}
		sizeX = app.gchr_atr_size_x[num] - 1;
		sizeY = app.gchr_atr_size_y[num] - 1;
		hit = noHeight = 0;
		// Move type 11 ignores height differences between corners and cells.
		if (app.gchr_move_type[num] == 11)
		{
			noHeight = 1;
		}
		idx = 0;
		for (; idx < pointCnt; idx++)
		{
			chkX = x;
			chkY = y;
			// oldX and oldY get the same corner offset as chkX and chkY, so each pair covers the
			// path of one corner. This pair feeds the climb case and the hedge and L sub-checks.
			oldX = app.gchr_object_x[num];
			oldY = app.gchr_object_y[num];
			int baseHit;
			sbyte point = move_point_tbl[vec][idx];
			switch (point)
			{
				case 1:
				{
					chkX += sizeX;
					oldX += sizeX;
					break;
				}
				case 2:
				{
					chkY += sizeY;
					oldY += sizeY;
					break;
				}
				case 3:
				{
					chkX += sizeX;
					chkY += sizeY;
					oldX += sizeX;
					oldY += sizeY;
					break;
				}
			}
			mapX = chkX / 60;
			mapY = chkY / 60;
			// The negative test must come before the division, because integer division truncates
			// toward zero. For example, chkX = -30 gives mapX 0 and would pass as a real cell.
			if (chkX < 0 || chkY < 0 || map_over_chk(app, num, mapX, mapY))
			{
				hit = app.atrWlk[1];
				break;
			}
			hit = pointHit[idx] = map_hit_get(app, num, mapX, mapY, 0);
			// baseHit is re-read after each map_hit_get call, including the one for the old cell
			// below.
			baseHit = app.map_hit_base;
			height = app.map_dat_height[mapX][mapY] & KEY_DIR_1;
			pointHeight[idx] = app.gchr_height[num][move_point_tbl[vec][idx]];
			// The corner's stored height is compared with the target cell's height. Only a
			// difference of exactly 1 is allowed, and only over a cell that toti_kaidan_chk
			// accepts. For example, with corner height 1 and cell height 2, the difference is -1,
			// so the old cell's attribute is what gets checked. Any other difference blocks with
			// atrWlk[1].
			if (pointHeight[idx] != height && noHeight == 0)
			{
				height = pointHeight[idx] - height;
				if (height < 0)
				{
					pointHit[idx] = map_hit_get(app, num, oldX / 60, oldY / 60, 0);
					baseHit = app.map_hit_base;
					height *= -1;
				}
				if (height != 1 || !toti_kaidan_chk(app, pointHit[idx]))
				{
					hit = app.atrWlk[1];
					baseHit = hit;
				}
				else
				{
					// A permitted step takes on the new cell's height. It is saved only later,
					// when mod is 0.
					pointHeight[idx] = (sbyte)(app.map_dat_height[mapX][mapY] & KEY_DIR_1);
				}
			}
			// For character type 4, any attribute below atrWlk[KEY_DIR_9] blocks, whether it is
			// the new value or the base value.
			if (app.gchr_char_type[num] == 4)
			{
				if (hit < app.atrWlk[KEY_DIR_9] || baseHit < app.atrWlk[KEY_DIR_9])
				{
					hit |= 8192;
					break;
				}
			}
			// Values above atrWlk[KEY_DIR_8] are partial-cell obstacles, checked in bands: hedges
			// up to hedgeMax, L shapes up to atrWlk[KEY_DIR_1], and corner blocks up to
			// atrWlk[KEY_DIR_5]. When a sub-check returns -1, hit &= 8192 clears everything but
			// the block flag. This normally leaves 0, so the corner passes.
			if (hit > app.atrWlk[KEY_DIR_8])
			{
				// The hedge upper bound is atrWlk[11], falling back to atrWlk[10] and then
				// atrWlk[9] when those are zero. It stays 0 if all three are zero.
				int hedgeMax = app.atrWlk[11];
				if (hedgeMax == 0)
				{
					for (int k = 10; hedgeMax == 0 && k > 8; k--)
					{
						hedgeMax = app.atrWlk[k];
					}
				}
				if (hit <= hedgeMax && app.atrCnt_hedge_hit > 0)
				{
					if (hedge_hit_chk(app, hit, move_point_tbl[vec][idx], oldX, oldY, chkX, chkY, mapX, mapY) < 0)
					{
						hit &= 8192;
					}
				}
				else if (hit <= app.atrWlk[KEY_DIR_1] && app.atrCnt_L_hit > 0)
				{
					if (L_hit_chk(app, hit, move_point_tbl[vec][idx], oldX, oldY, chkX, chkY, mapX, mapY) < 0)
					{
						hit &= 8192;
					}
				}
				else if (hit <= app.atrWlk[KEY_DIR_5] && app.atrCnt_blk_hit > 0 && blk_hit_chk(app, hit, move_point_tbl[vec][idx], x, y, sizeX, sizeY, mapX, mapY) < 0)
				{
					hit &= 8192;
				}
			}
			// For character type 0 on a straight move whose first corner hits plain terrain, the
			// second corner is also probed. A character there sets ply_hit_mst and replaces hit
			// with 8192. A 0 from gctrl_ex_worp_hit_chk adds the block flag.
			if (hit >= app.atrWlk[1] || (hit & 8192) != 0)
			{
				if (app.gchr_char_type[num] == 0 && (hit & 8192) == 0 && idx == 0 && vec <= 3)
				{
					chkX = x;
					chkY = y;
					switch (move_point_tbl[vec][1])
					{
						case 1:
						{
							chkX += sizeX;
							break;
						}
						case 2:
						{
							chkY += sizeY;
							break;
						}
						case 3:
						{
							chkX += sizeX;
							chkY += sizeY;
							break;
						}
					}
					if (chr_hit_chk(app, num, (short)chkX, (short)chkY, 0) > 0)
					{
						app.ply_hit_mst = 1;
						hit = 8192;
					}
					else if (gctrl_ex_worp_hit_chk(app, num, (short)chkX, (short)chkY) == 0)
					{
						hit |= 8192;
					}
				}
				break;
			}
			// Mode 2 returns a character index, and -1 when there is none. A type-1 character
			// touched by the player sets ply_hit_mst.
			if ((chrIdx = chr_hit_chk(app, num, (short)chkX, (short)chkY, 2)) >= 0)
			{
				if (num == app.plyIdx && app.gchr_char_type[chrIdx] == 1)
				{
					app.ply_hit_mst = 1;
				}
				hit |= 8192;
				break;
			}
			if (gctrl_ex_worp_hit_chk(app, num, (short)chkX, (short)chkY) == 0)
			{
				hit |= 8192;
				break;
			}
		}
		// Even when every corner passes, a solid-range attribute (at least atrWlk[KEY_DIR_9]) on
		// corner 0 and another corner with differing heights rejects the move as 63.
		if (hit < app.atrWlk[1] && (hit & 8192) == 0)
		{
			idx = 1;
			for (; idx < pointCnt; idx++)
			{
				if (pointHit[0] >= app.atrWlk[KEY_DIR_9] && pointHit[idx] >= app.atrWlk[KEY_DIR_9] && pointHeight[0] != pointHeight[idx])
				{
					return 63;
				}
			}
			if (mod == 0)
			{
				idx = 0;
				for (; idx < pointCnt; idx++)
				{
					app.gchr_height[num][move_point_tbl[vec][idx]] = (sbyte)pointHeight[idx];
				}
			}
		}
		// -16385 is ~16384, so only bit 16384 is cleared. The 8192 flag survives into the result.
		return hit & -16385;
	}

	/// <summary>
	/// Sets all four corner heights of num to the height of the cell that holds (x, y). This brings
	/// the per-corner heights back in line after a placement.
	/// </summary>
	private void gchr_hig_get(gameSystem.GameLib app, int num, short x, short y)
	{
		int idx;
		sbyte height = (sbyte)(app.map_dat_height[x / 60][y / 60] & KEY_DIR_1);
		for (idx = 0; idx < 4; idx++)
		{
			app.gchr_height[num][idx] = height;
		}
	}

	/// <summary>
	/// Runs talk_chk_sub with no excluded character and with the distance limit derived from the
	/// box sizes. On a hit for character 0 or 1, outside mode 99, it copies the shared chr_eve_pos
	/// into that character's fall position.
	/// </summary>
	private int talk_chk(gameSystem.GameLib app, int num, short x, short y, sbyte vec, int mode)
	{
		int ret = talk_chk_sub(app, num, x, y, vec, mode, -1, -1);
		if (mode != 99 && ret > 0 && num < 2)
		{
			app.chr_eve_pos_fall_x[num] = app.chr_eve_pos_x;
			app.chr_eve_pos_fall_y[num] = app.chr_eve_pos_y;
		}
		return ret;
	}

	/// <summary>
	/// Collects up to four candidates at the box corners, keeps the one whose centre is nearest
	/// within minLen, then applies mode rules. Modes 3 and 99 look at map attributes and return the
	/// attribute value. Other modes look for characters and return an index. When nothing qualifies
	/// it returns -1.
	/// </summary>
	private int talk_chk_sub(gameSystem.GameLib app, int num, short x, short y, sbyte vec, int mode, int not_chk, int dist)
	{
		int hitType;
		int idx;
		int chkX;
		int chkY;
		int target;
		int verCnt;
		int mapX;
		int mapY;
		int cenX;
		int cenY;
		int sizeX;
		int sizeY;
		int worpCnt;
		int floorCnt;
		int effectOn;
		int found;
		int len;
		int minLen;
		int pointCnt;
		int point;
		int floorDis;
		int[][] hits = new int[4][];
		int disX;
		int disY;
		sbyte[] verPoints = new sbyte[4];
		int trgW;
		int trgH;
		int buttonFlg = 0;
		idx = 0;
		for (; idx < 4; idx++)
		{
			hits[idx] = new int[4];
		}
		sizeX = app.gchr_atr_size_x[num] - 1;
		sizeY = app.gchr_atr_size_y[num] - 1;
		int init = 0;
		effectOn = init;
		verCnt = init;
		floorCnt = init;
		worpCnt = init;
		found = init;
		floorDis = -1;
		pointCnt = 2;
		// The button flag is stripped so the mode comparisons below see the bare mode. It is
		// passed back into the character search through buttonFlg.
		if ((mode & SYS_KEY_BUTTON_ON) != 0)
		{
			mode &= -257;
			buttonFlg = SYS_KEY_BUTTON_ON;
		}
		// Mode 1 first moves the probe point by the character's speed along vec.
		if (mode == 1)
		{
			x = muki_pos_get2(app, 0, x, vec, app.gchr_spd[num]);
			y = muki_pos_get2(app, 1, y, vec, app.gchr_spd[num]);
		}
		if (num == 0 && app.ply_efe_num == 1 && app.ply_efe_cnt > 0)
		{
			effectOn = 1;
		}
		// Mode 3 and above, character flag 32768, or an active effect 1 on character 0 each switch
		// to a four-corner scan along the facing (gchr_muki & 3). In those cases floorDis is also
		// computed.
		if (mode >= 3 || (app.gchr_flg[num] & 32768) != 0 || effectOn != 0)
		{
			pointCnt = 4;
			vec = (sbyte)(app.gchr_muki[num] & 3);
			floorDis = mov_flo_dis_chk(app, num, 0, 0);
		}
		else if (vec >= 4 && mode != 0)
		{
			pointCnt = 3;
		}
		idx = 0;
		for (; idx < pointCnt; idx++)
		{
			chkX = x;
			chkY = y;
			// -1 in hits[idx][0] means no candidate at this point, and 4 in verPoints means no
			// corner was recorded.
			hits[idx][0] = -1;
			verPoints[idx] = 4;
			point = pointCnt != 4 ? move_point_tbl[vec][idx] : move_point_tbl2[vec & 3][idx];
			switch (point)
			{
				case 1:
				{
					chkX += sizeX;
					break;
				}
				case 2:
				{
					chkY += sizeY;
					break;
				}
				case 3:
				{
					chkX += sizeX;
					chkY += sizeY;
					break;
				}
			}
			mapX = chkX / 60;
			mapY = chkY / 60;
			if (mapX < 0 || mapX >= app.map_size_x || mapY < 0 || mapY >= app.map_size_y)
			{
				continue;
			}
			if (mode == 3 || mode == 99)
			{
				target = map_hit_get(app, num, mapX, mapY, 0);
				if (target > 0)
				{
					if (target >= app.atrWlk[KEY_DIR_7] && target <= app.atrWlk[7] || app.atrWlk[7] == 0 && (target >= app.atrWlk[KEY_DIR_7] && (target <= app.atrWlk[3] || target <= app.atrWlk[5])))
					{
						if (mode != 99)
						{
							// The reference point is the box centre pushed down by a quarter of
							// the height. For example, a height of 60 gives y + 30 + 15. Mode 99
							// measures from the probe position instead of the character.
							cenX = app.gchr_x[num] + (sizeX + 1) / 2;
							cenY = app.gchr_y[num] + (sizeY + 1) / 2;
						}
						else
						{
							cenX = x + (sizeX + 1) / 2;
							cenY = y + (sizeY + 1) / 2;
						}
						cenY += (sizeY + 1) / 4;
						int cenMapY = mapY * 60 + KEY_DIR_16;
						disX = sub_dis_get2(app, cenX, 0, mapX * 60 + KEY_DIR_16, 0);
						disY = sub_dis_get2(app, 0, cenY, 0, cenMapY);
						// Warp tiles set worp_on_flg. A positive floorDis stops the scan.
						// Otherwise a corner counts only near the cell centre, with the range
						// shrunk by one move step while num 0 or 1 is moving. After one warp
						// corner is accepted, later ones skip the distance test.
						if (target <= app.atrWlk[3])
						{
							app.worp_on_flg = 1;
							if (idx == 1 && floorCnt > 0)
							{
								hits[0][0] = -1;
							}
							if (floorDis > 0)
							{
								break;
							}
							int rangeX;
							int rangeY;
							if (num < 2)
							{
								if (app.now_mov_flg > 0)
								{
									rangeX = KEY_DIR_16 - 60 / cel_move_cnt;
									rangeY = KEY_DIR_16 - 60 / cel_move_cnt;
								}
								else
								{
									rangeX = KEY_DIR_16;
									rangeY = KEY_DIR_16;
								}
							}
							else
							{
								rangeX = rangeY = KEY_DIR_16;
							}
							if (disX <= rangeX && disY <= rangeY || worpCnt > 0)
							{
								verPoints[verCnt] = (sbyte)point;
								verCnt++;
								hits[idx][0] = target;
								hits[idx][1] = mapX;
								hits[idx][2] = mapY;
								hits[idx][3] = 0;
								found = 1;
								worpCnt++;
								// When the player's first warp hit is at a later point, worpCnt is
								// bumped to 2.
								if (num == app.plyIdx && idx > 0 && worpCnt < 2)
								{
									worpCnt++;
								}
							}
						}
						else if (target <= app.atrWlk[5])
						{
							if (idx == 0 && pointCnt != 4)
							{
								if (vec >= 4)
								{
									vec = (sbyte)(app.gchr_muki[num] & 3);
								}
								pointCnt = 4;
								idx = -1;
							}
							else if (idx == 0 || floorCnt > 0)
							{
								hits[idx][0] = target;
								hits[idx][1] = mapX;
								hits[idx][2] = mapY;
								hits[idx][3] = 0;
								found = 1;
								floorCnt++;
							}
							else
							{
								if (worpCnt == 0)
								{
									found = 0;
								}
								floorCnt = 0;
							}
						}
						else if (target <= app.atrWlk[7])
						{
							if (mode == 3 && warp_chk_flg != 0)
							{
								if (disX <= KEY_DIR_10 && disY <= KEY_DIR_26)
								{
									hits[idx][0] = target;
									hits[idx][1] = mapX;
									hits[idx][2] = mapY;
									hits[idx][3] = 0;
									found = 1;
									break;
								}
							}
							else if (disX <= KEY_DIR_2 && disY <= KEY_DIR_2)
							{
								hits[idx][0] = target;
								hits[idx][1] = mapX;
								hits[idx][2] = mapY;
								hits[idx][3] = 0;
								found = 1;
								break;
							}
						}
					}
				}
			}
			else if (mode != 99)
			{
				// worp_ret is reset before each point, so a value other than -1 afterwards comes
				// from the calls made for this point.
				app.worp_ret = -1;
				if (mode == 0 || (app.map_data[mapX][mapY] & 8192) != 0)
				{
					target = gctrl_chr_idx_search(app, num, (short)chkX, (short)chkY, 128 | buttonFlg | mode);
					if (target != -1)
					{
						// Mode 0 accepts only character types 2, 9, 11 and KEY_DIR_SC_UP. Other
						// modes accept only the remaining types. In both cases the target must
						// pass chk_scr_area.
						if (mode != 0 && app.gchr_char_type[target] != 2 && app.gchr_char_type[target] != 9 && app.gchr_char_type[target] != 11 && app.gchr_char_type[target] != KEY_DIR_SC_UP || mode == 0 && (app.gchr_char_type[target] == 2 || app.gchr_char_type[target] == 9 || app.gchr_char_type[target] == 11 || app.gchr_char_type[target] == KEY_DIR_SC_UP))
						{
							if (chk_scr_area(app, target, app.gchr_x[target], app.gchr_y[target], 0, 0))
							{
								found = 1;
								// hits[idx][3] is 1 for a character and 2 for the character that
								// is the current worp target.
								hits[idx][3] = 1;
								if (app.worp_ret != -1 && app.worp_chr_idx == target)
								{
									hits[idx][3] = 2;
								}
								hits[idx][0] = target;
								hits[idx][1] = chkX;
								hits[idx][2] = chkY;
							}
						}
					}
				}
				else if ((target = chr_hit_chk_sub(app, num, (short)chkX, (short)chkY, 0, 0, not_chk)) > 0)
				{
					found = 1;
					hits[idx][3] = 1;
					if (app.worp_ret != -1 && app.worp_chr_idx == target)
					{
						hits[idx][3] = 2;
					}
					hits[idx][0] = target;
					hits[idx][1] = chkX;
					hits[idx][2] = chkY;
				}
			}
		}
		if (found <= 0)
		{
			return -1;
		}
		// When dist is -1, the limit is set from the first candidate. It is the distance across
		// the two half-sizes, so for two 60-wide boxes it is sub_dis_get(0, 0, 60, 60).
		minLen = dist;
		target = -1;
		hitType = -1;
		cenX = app.gchr_x[num] + app.gchr_atr_size_x[num] / 2;
		cenY = app.gchr_y[num] + app.gchr_atr_size_y[num] / 2;
		idx = 0;
		for (; idx < pointCnt; idx++)
		{
			int hitIdx = hits[idx][0];
			if (hitIdx == -1)
			{
				continue;
			}
			// Map candidates are measured as a whole 60-unit cell at index × 60. Characters are
			// measured by their object position and attribute size.
			if (mode == 99 || mode == 3 || hits[idx][3] == 0)
			{
				chkX = hits[idx][1] * 60;
				chkY = hits[idx][2] * 60;
				trgW = 60;
				trgH = 60;
			}
			else
			{
				chkX = app.gchr_object_x[hitIdx];
				chkY = app.gchr_object_y[hitIdx];
				trgW = app.gchr_atr_size_x[hitIdx];
				trgH = app.gchr_atr_size_y[hitIdx];
			}
			if (minLen == -1)
			{
				int baseW = app.gchr_atr_size_x[num] / 2 + trgW / 2;
				int baseH = app.gchr_atr_size_y[num] / 2 + trgH / 2;
				minLen = sub_dis_get(app, 0, 0, baseW, baseH);
			}
			len = sub_dis_get(app, cenX, cenY, chkX + trgW / 2, chkY + trgH / 2);
			// The comparison is strict, so on a tie the earlier point wins. Mode 3 records the
			// winning cell origin as the event position.
			if (len >= 0 && len < minLen)
			{
				minLen = len;
				target = hitIdx;
				hitType = hits[idx][3];
				if (mode == 3)
				{
					app.chr_eve_pos_x = (short)chkX;
					app.chr_eve_pos_y = (short)chkY;
				}
			}
		}
		if (mode == 3 || mode == 99)
		{
			// For warps in mode 3, with four or more hits the event position is the character
			// itself. With two recorded corners, one axis is snapped to a cell edge. For example,
			// corners 0 and 1 give table value 0, and x=100 with sizeX 59 snaps to 159/60*60 =
			// 120.
			if (target <= app.atrWlk[3])
			{
				if (mode == 3)
				{
					if (worpCnt >= 4)
					{
						app.chr_eve_pos_x = app.gchr_x[num];
						app.chr_eve_pos_y = app.gchr_y[num];
					}
					else if (worpCnt > 1 && verPoints[0] < 4 && verPoints[1] < 4)
					{
						app.chr_eve_pos_x = app.gchr_x[num];
						app.chr_eve_pos_y = app.gchr_y[num];
						point = chr_ver_chk_tbl[verPoints[0]][verPoints[1]];
						switch (point)
						{
							case 0:
							{
								app.chr_eve_pos_x = (short)((app.gchr_x[num] + sizeX) / 60 * 60);
								break;
							}
							case 1:
							{
								app.chr_eve_pos_y = (short)(app.gchr_y[num] / 60 * 60);
								break;
							}
							case 2:
							{
								app.chr_eve_pos_x = (short)(app.gchr_x[num] / 60 * 60);
								break;
							}
							case 3:
							{
								app.chr_eve_pos_y = (short)((app.gchr_y[num] + sizeY) / 60 * 60);
								break;
							}
						}
					}
				}
			}
			else if (target <= app.atrWlk[5])
			{
				// Floors need all four corners when facing 0 or 2, and at least two corners
				// otherwise.
				if (vec == 2 || vec == 0)
				{
					if (floorCnt < 4)
					{
						target = -1;
					}
				}
				else if (floorCnt < 2)
				{
					target = -1;
				}
			}
		}
		else if (target != -1 && hitType > 0)
		{
			if (app.gchr_char_type[target] == 2 || app.gchr_char_type[target] == 9 || app.gchr_char_type[target] == 11 || app.gchr_char_type[target] == KEY_DIR_SC_UP)
			{
				// Touching a move-type-5 target sets flag 32768 on the player. That flag forces
				// the four-corner scan on later calls.
				if (app.gchr_move_type[target] == 5)
				{
					if (num == app.plyIdx)
					{
						app.gchr_flg[num] |= 32768;
					}
				}
				else if (hitType == 2)
				{
					int diffX;
					int diffY;
					int trgCenX;
					int trgCenY;
					int halfW = app.gchr_atr_size_x[target] / 2;
					int halfH = app.gchr_atr_size_y[target] / 2;
					trgCenX = app.gchr_x[target] + halfW;
					trgCenY = app.gchr_y[target] + halfH;
					diffX = cenX - trgCenX;
					if (diffX < 0)
					{
						diffX *= -1;
					}
					diffY = cenY - trgCenY;
					if (diffY < 0)
					{
						diffY *= -1;
					}
					// A worp target is kept only when num's centre lies within the target's
					// half-width and half-height.
					if (diffX > halfW || diffY > halfH)
					{
						target = -1;
					}
				}
			}
			else if (app.gchr_char_type[target] != 1 && ((minLen > app.gchr_atr_size_x[target] + 60 / cel_move_cnt / 2 && minLen > app.gchr_atr_size_y[target] + 60 / cel_move_cnt / 2) && app.gchr_weight[target] % 10 == 0))
			{
				target = -1;
			}
		}
		return target;
	}

	/// <summary>
	/// Checks the four corners at (x, y) in the vec &amp; 3 order against map attributes. With flg
	/// 1 it returns 1 once four floor corners are counted. With flg 2 it returns 1 at the first
	/// attribute above the floor band up to atrWlk[7]. Otherwise it returns 0.
	/// </summary>
	private int map_floor_chk(gameSystem.GameLib app, int num, int x, int y, int vec, int flg)
	{
		int idx;
		int chkX;
		int chkY;
		int floorCnt = 0;
		int atr;
		int sizeX = app.gchr_atr_size_x[num] - 1;
		int sizeY = app.gchr_atr_size_y[num] - 1;
		for (idx = 0; idx < 4; idx++)
		{
			chkX = x;
			chkY = y;
			switch (move_point_tbl2[vec & 3][idx])
			{
				case 1:
				{
					chkX += sizeX;
					break;
				}
				case 2:
				{
					chkY += sizeY;
					break;
				}
				case 3:
				{
					chkX += sizeX;
					chkY += sizeY;
					break;
				}
			}
			// & 4095 keeps only the attribute part of the map cell and drops the higher flag bits.
			atr = app.map_data[chkX / 60][chkY / 60] & 4095;
			if (atr >= app.atrWlk[KEY_DIR_7] && atr <= app.atrWlk[7] || app.atrWlk[7] == 0 && atr >= app.atrWlk[KEY_DIR_7] && atr <= app.atrWlk[3])
			{
				if (atr <= app.atrWlk[3])
				{
					continue;
				}
				if (atr <= app.atrWlk[5])
				{
					floorCnt++;
					if (flg == 1 && floorCnt >= 4)
					{
						return 1;
					}
				}
				else if ((sbyte)app.atrWlk[7] != -1 && atr <= app.atrWlk[7] && flg == 2)
				{
					return 1;
				}
			}
		}
		return 0;
	}

	/// <summary>
	/// Tests a corner's path against a thin hedge strip in the cell. Bands 8 to 11 place the strip
	/// at the top, bottom, left or right edge. It returns -1 when the path misses the strip and the
	/// corner side or distance rule allows passing, and toti when the corner is blocked. In the
	/// point bits, 2 means a bottom corner and 1 means a right corner.
	/// </summary>
	private int hedge_hit_chk(gameSystem.GameLib app, int toti, int point, int souX, int souY, int disX, int disY, int mapX, int mapY)
	{
		int tmp;
		// Swapping makes sou the low end and dis the high end of the span swept on each axis,
		// whichever way the corner moved.
		if (souX > disX)
		{
			tmp = disX;
			disX = souX;
			souX = tmp;
		}
		if (souY > disY)
		{
			tmp = disY;
			disY = souY;
			souY = tmp;
		}
		// Turns the cell indices into the cell's origin in position units.
		mapX *= 60;
		mapY *= 60;
		if (toti <= app.atrWlk[8] && app.atrWlkCnt[8] > 0)
		{
			if (souY > mapY + 60 / cel_move_cnt || disY < mapY)
			{
				if ((point & 2) == 0 || souY - (mapY + 60 / cel_move_cnt) > 60)
				{
					return -1;
				}
			}
		}
		else if (toti <= app.atrWlk[9] && app.atrWlkCnt[9] > 0)
		{
			if (souY > mapY + 60 || disY < mapY + (60 - 60 / cel_move_cnt * 2))
			{
				if ((point & 2) == 2 || mapY + (60 - 60 / cel_move_cnt * 2) - souY > 60)
				{
					return -1;
				}
			}
		}
		else if (toti <= app.atrWlk[10] && app.atrWlkCnt[10] > 0)
		{
			if (souX > mapX + 60 / cel_move_cnt || disX < mapX)
			{
				if ((point & 1) == 0 || souX - (mapX + 60 / cel_move_cnt) > 60)
				{
					return -1;
				}
			}
		}
		else if (toti <= app.atrWlk[11] && app.atrWlkCnt[11] > 0)
		{
			if (souX > mapX + 60 || disX < mapX + (60 - 60 / cel_move_cnt * 2))
			{
				if ((point & 1) == 1 || mapX + (60 - 60 / cel_move_cnt * 2) - souX > 60)
				{
					return -1;
				}
			}
		}
		return toti;
	}

	/// <summary>
	/// An L-shaped obstacle joins a horizontal strip with a vertical one. The top or bottom strip
	/// is chosen by band, and the left or right strip by atrWlk[KEY_DIR_SC_UP] or atrWlk[14]. The
	/// corner passes with -1 only when the rules of both strips let it pass.
	/// </summary>
	private int L_hit_chk(gameSystem.GameLib app, int toti, int point, int souX, int souY, int disX, int disY, int mapX, int mapY)
	{
		int tmp;
		if (souX > disX)
		{
			tmp = disX;
			disX = souX;
			souX = tmp;
		}
		if (souY > disY)
		{
			tmp = disY;
			disY = souY;
			souY = tmp;
		}
		mapX *= 60;
		mapY *= 60;
		if (toti <= app.atrWlk[KEY_DIR_SC_DN] && app.atrWlkCnt[KEY_DIR_SC_DN] > 0)
		{
			if (souY > mapY + 60 / cel_move_cnt || disY < mapY)
			{
				if ((point & 2) == 0 || souY - (mapY + 60 / cel_move_cnt) > 60)
				{
					if (toti <= app.atrWlk[KEY_DIR_SC_UP])
					{
						if (souX > mapX + 60 / cel_move_cnt || disX < mapX)
						{
							if ((point & 1) == 0 || souX - (mapX + 60 / cel_move_cnt) > 60)
							{
								return -1;
							}
						}
					}
					else if (souX > mapX + 60 || disX < mapX + (60 - 60 / cel_move_cnt * 2))
					{
						if ((point & 1) == 1 || mapX + (60 - 60 / cel_move_cnt * 2) - souX > 60)
						{
							return -1;
						}
					}
				}
			}
		}
		else if (toti <= app.atrWlk[KEY_DIR_1] && app.atrWlkCnt[KEY_DIR_1] > 0)
		{
			if (souY > mapY + 60 || disY < mapY + (60 - 60 / cel_move_cnt * 2))
			{
				if ((point & 2) == 2 || mapY + (60 - 60 / cel_move_cnt * 2) - souY > 60)
				{
					if (toti <= app.atrWlk[14])
					{
						if (souX > mapX + 60 / cel_move_cnt || disX < mapX)
						{
							if ((point & 1) == 0 || souX - (mapX + 60 / cel_move_cnt) > 60)
							{
								return -1;
							}
						}
					}
					else if (souX > mapX + 60 || disX < mapX + (60 - 60 / cel_move_cnt * 2))
					{
						if ((point & 1) == 1 || mapX + (60 - 60 / cel_move_cnt * 2) - souX > 60)
						{
							return -1;
						}
					}
				}
			}
		}
		return toti;
	}

	/// <summary>
	/// Tests the whole moved box, from x to x+sizX and y to y+sizY, against a small square in one
	/// cell corner picked by band. It returns -1 when they do not overlap and toti otherwise.
	/// </summary>
	private int blk_hit_chk(gameSystem.GameLib app, int toti, int point, int x, int y, int sizX, int sizY, int mapX, int mapY)
	{
		mapX *= 60;
		mapY *= 60;
		if (toti <= app.atrWlk[KEY_DIR_2] && app.atrWlkCnt[KEY_DIR_2] > 0)
		{
			if (((x > mapX + 60 / cel_move_cnt || x + sizX < mapX) || y > mapY + 60 / cel_move_cnt) || y + sizY < mapY)
			{
				return -1;
			}
		}
		else if (toti <= app.atrWlk[KEY_DIR_3] && app.atrWlkCnt[KEY_DIR_3] > 0)
		{
			if (((x > mapX + 60 || x + sizX < mapX + (60 - 60 / cel_move_cnt * 2)) || y > mapY + 60 / cel_move_cnt) || y + sizY < mapY)
			{
				return -1;
			}
		}
		else if (toti <= app.atrWlk[KEY_DIR_4] && app.atrWlkCnt[KEY_DIR_4] > 0)
		{
			if (((x > mapX + 60 / cel_move_cnt || x + sizX < mapX) || y > mapY + 60) || y + sizY < mapY + (60 - 60 / cel_move_cnt * 2))
			{
				return -1;
			}
		}
		else if (toti <= app.atrWlk[KEY_DIR_5] && app.atrWlkCnt[KEY_DIR_5] > 0)
		{
			if (((x > mapX + 60 || x + sizX < mapX + (60 - 60 / cel_move_cnt * 2)) || y > mapY + 60) || y + sizY < mapY + (60 - 60 / cel_move_cnt * 2))
			{
				return -1;
			}
		}
		return toti;
	}

	/// <summary>
	/// In mode 0, jumps are only checked toward direction 3.
	/// </summary>
	private int ply_jump_chk(gameSystem.GameLib app, int x, int y, sbyte vec)
	{
		return ply_jump_chk_sub(app, x, y, vec, 0);
	}

	/// <summary>
	/// Checks whether the player can jump from (x, y) along vec. It returns 1 to jump over a
	/// climbable obstacle to a lower landing, and 2 when both corners drop at an equal height. It
	/// returns -1 for no jump, -2 for a wall or the map edge, and -3 when a character is in the
	/// path. On success in mode 0, it stores the landing position for the player.
	/// </summary>
	public int ply_jump_chk_sub(gameSystem.GameLib app, int x, int y, sbyte vec, int mode)
	{
		int idx;
		int step;
		int chkX;
		int chkY;
		int jmpX;
		int jmpY;
		int sizeX;
		int sizeY;
		int mapX;
		int mapY;
		int atr;
		int height;
		int stepCnt;
		int jmpStep;
		int ret;
		int[] heights = new int[2];
		ret = -1;
		if (mode == 0 && vec != 3)
		{
			return -1;
		}
		if (app.plyIdx == 0 && app.ply_efe_num >= 0)
		{
			return -1;
		}
		sizeX = app.gchr_atr_size_x[app.plyIdx] - 1;
		sizeY = app.gchr_atr_size_y[app.plyIdx] - 1;
		jmpStep = 0;
		stepCnt = 0;
		for (idx = 0; idx < 2; idx++)
		{
			chkX = x;
			chkY = y;
			// Both step and jmpStep reset for each corner, so jmpStep reflects only the corner
			// that set ret to 1. It stays 1 for the drop case.
			step = jmpStep = 1;
			switch (move_point_tbl[vec][idx])
			{
				case 1:
				{
					chkX += sizeX;
					break;
				}
				case 2:
				{
					chkY += sizeY;
					break;
				}
				case 3:
				{
					chkX += sizeX;
					chkY += sizeY;
					break;
				}
			}
			mapX = chkX / 60;
			mapY = chkY / 60;
			jmpX = chkX;
			jmpY = chkY;
			if (chkX < 0 || chkY < 0 || map_over_chk(app, app.plyIdx, mapX, mapY))
			{
				break;
			}
			atr = app.map_data[mapX][mapY] & 4095;
			// The jump is refused as -2 when the threshold equals 1499, when the attribute is
			// above atrWlk[KEY_DIR_6], or when an even direction meets a blocking attribute.
			if (app.atrWlk[KEY_DIR_6] == 1499 || atr > app.atrWlk[KEY_DIR_6] || (vec & 1) == 0 && atr >= app.atrWlk[1])
			{
				ret = -2;
				break;
			}
			height = app.map_dat_height[mapX][mapY] & KEY_DIR_1;
			heights[idx] = app.gchr_height[app.plyIdx][move_point_tbl[vec][idx]];
			if (heights[idx] != height)
			{
				height = heights[idx] - height;
				if (height < 0)
				{
					if ((vec & 1) == 1 && atr >= app.atrWlk[1] && atr <= app.atrWlk[KEY_DIR_6])
					{
						// Probes one cell ahead, then two. For the second corner, the
						// jmp_chk_hosei_tbl shift is added. Obstacle cells up to atrWlk[KEY_DIR_6]
						// extend the probe, and a third obstacle ends it with -2. A landing lower
						// than the corner adds 1 to stepCnt.
						while (true)
						{
							ret = 0;
							int baseX = app.gchr_object_x[app.plyIdx];
							int baseY = app.gchr_object_y[app.plyIdx];
							if (idx > 0)
							{
								baseX += jmp_chk_hosei_tbl[vec][0];
								baseY += jmp_chk_hosei_tbl[vec][1];
							}
							jmpX = muki_pos_get(app, 0, (short)baseX, vec, 60 * step);
							jmpY = muki_pos_get(app, 1, (short)baseY, vec, 60 * step);
							mapX = jmpX / 60;
							mapY = jmpY / 60;
							if (jmpX < 0 || jmpY < 0 || map_over_chk(app, app.plyIdx, mapX, mapY))
							{
								ret = -2;
							}
							else
							{
								atr = map_data_get(app, mapX, mapY);
								if (atr >= app.atrWlk[1])
								{
									if (atr <= app.atrWlk[KEY_DIR_6])
									{
										step++;
										if (step <= 2)
										{
											continue;
										}
									}
									ret = -2;
								}
								else if (heights[idx] - (app.map_dat_height[mapX][mapY] & KEY_DIR_1) > 0)
								{
									stepCnt++;
								}
								else
								{
									ret = -1;
								}
							}
							break;
						}
						if (ret < 0)
						{
							break;
						}
						jmpX = muki_pos_get(app, 0, (short)chkX, vec, 60 * (step - 1));
						jmpY = muki_pos_get(app, 1, (short)chkY, vec, 60 * (step - 1));
						// stepCnt counts landings in its units digit and drops in its tens. A
						// units value of 2 means both corners found a landing, for example 1 then
						// 2.
						if (stepCnt % 10 == 2)
						{
							jmpStep = step;
							ret = 1;
						}
					}
					else
					{
						ret = -1;
						break;
					}
				}
				else
				{
					// When the first corner drops, stepCnt becomes 10. The second drop sees 10/10
					// == 1 and sets ret to 2.
					if (stepCnt / 10 == 1)
					{
						ret = 2;
					}
					stepCnt += 10;
				}
			}
			step = 0;
			// Steps along the path in increments of 60/cel_move_cnt, covering one cell. Any
			// character hit aborts the jump with -3.
			for (; step < 60 / (60 / cel_move_cnt); step++)
			{
				chkX = muki_pos_get(app, 0, (short)jmpX, vec, 60 / cel_move_cnt * step);
				chkY = muki_pos_get(app, 1, (short)jmpY, vec, 60 / cel_move_cnt * step);
				if (chr_hit_chk(app, app.plyIdx, (short)chkX, (short)chkY, 0) >= 0)
				{
					ret = -3;
					break;
				}
			}
			if (ret == -3)
			{
				break;
			}
		}
		// A two-corner drop is refused when the corners' stored heights differ.
		if (ret == 2 && heights[0] != heights[1])
		{
			ret = -1;
		}
		if (ret > 0 && mode == 0)
		{
			// ply_act_mov_pos holds x,y pairs. A player's pair is at (plyIdx + 1) * 2.
			app.ply_act_mov_pos[(app.plyIdx + 1) * 2] = muki_pos_get(app, 0, app.gchr_object_x[app.plyIdx], vec, 60 * jmpStep);
			app.ply_act_mov_pos[(app.plyIdx + 1) * 2 + 1] = muki_pos_get(app, 1, app.gchr_object_y[app.plyIdx], vec, 60 * jmpStep);
		}
		return ret;
	}

	/// <summary>
	/// On a result of 1 from chr_throw_chk_sub, copies the checked throw position into
	/// ply_act_mov_pos. num 0 or 1 use their own pair, and every other character writes the first
	/// pair.
	/// </summary>
	private int chr_throw_chk(gameSystem.GameLib app, int num, int masu, int ofsy)
	{
		int ret = chr_throw_chk_sub(app, num, masu, ofsy, app.plyIdx);
		if (ret == 1)
		{
			if (num < 2)
			{
				app.ply_act_mov_pos[(num + 1) * 2] = app.throw_chk_pos[0];
				app.ply_act_mov_pos[(num + 1) * 2 + 1] = app.throw_chk_pos[1];
			}
			else
			{
				app.ply_act_mov_pos[0] = app.throw_chk_pos[0];
				app.ply_act_mov_pos[1] = app.throw_chk_pos[1];
			}
		}
		return ret;
	}
}

/*
 * Decides whether the player may get off a flying vehicle, keeps a list of enclosing characters
 * and tests points against it, and carries out one movement step for a character. The two landing
 * checks share one procedure: pick a 60-pixel cell, then pass land, character and talk checks,
 * then check the base tile and the overlay tile against a range table. The kakoi functions share
 * app.kakoi_cnt and app.kakoi_num: kakoi_init empties the list, kakoi_req appends to it, and the
 * two hit checks scan it. gctrl_gchr_move normalizes direction and speed, works out a target,
 * resolves collisions and slides, and then commits the move, reacts by move type, or handles
 * talking and pushing for the player.
 */
using UnityEngine;
using UnityEngine.UI;

public partial class gameSystem {
	// 飛空挺降りる判定
	// mode : 1 通常判定、2 長方形判定
	int airship_oriru_chk(GameLib app, int mode) {
		// ans stays 0 unless every nested check below passes; 1 means landing is allowed.
		int ans = 0;
		short j, k;
		int hit, i, w3, w4;
		sbyte bak;

		// 着陸可能なマップチップ
		int[,] tchipTbl = new int[,] {
			{0, 1,   3},    // 水
			{0, 5,   5},    // 草原
			{0, 7,  14},    // 草原
		    {0, 31, 60},    // 砂漠 ~ 雪原
	        {0, 62, 62},    // 珊瑚城
			{0, 64, 64},    // 残骸
			{0, 82, 82},    // マスルバリー船
	        {0, 85, 93},    // マスルバリー船
	        {0,155,156},    // 岩山、地下
	        {0,159,160},    // 砂漠の湖
	        {0,188,189},    // 月の神殿
	        {0,191,191},    // 下層
	        {0,194,194},    // 下層
	        {0,197,197},    // 下層
	        {1,  2,  2},    // 浅瀬
	        {1,  4,  5},    // 草原
	        {1,  7,  7},    // 草原
	        {1,  9, 10},    // 砂漠 ~ 雪原
	        {1,153,154}     // 岩山
	    };

		// The flag is zeroed only for the land_hit_chk call and restored straight after, so
		// callers see it unchanged.
		bak = app.scr_flg [KEY_DIR_23];
		app.scr_flg [KEY_DIR_23] = 0;

		j = app.gchr_x[app.plyIdx];
		k = app.gchr_y[app.plyIdx];
		if (mode == 2) {
			// Mode 2 uses the cell under the player's centre: x=130 with width 60 gives
			// (130+30)/60*60 = 120, the left edge of that cell.
			j = (short) ((app.gchr_x[app.plyIdx] + (app.gchr_atr_size_x[app.plyIdx] / 2)) / 60 * 60);
			k = (short) ((app.gchr_y[app.plyIdx] + (app.gchr_atr_size_y[app.plyIdx] / 2)) / 60 * 60);
		}

		// The tile tests run only if land_hit_chk is nonzero and both chr_hit_chk2 and talk_chk
		// return -1.
		hit = land_hit_chk (app, app.plyIdx, j, k);
		app.scr_flg [KEY_DIR_23] = bak;
        if (hit != 0) {
			hit = chr_hit_chk2 (app, app.plyIdx, j, k);
			if (hit == -1) {
				hit = talk_chk (app, app.plyIdx, j, k, app.gchr_move_muki [app.plyIdx], 0);
				if (hit == -1) {
					// Pixel position becomes cell indices; map_data_put is indexed [x][y], and
					// only its low 16 bits are compared.
					w3 = j / 60; w4 = k / 60;
					hit = app.map_data_put [w3][w4] & 0xffff;
					// Only rows whose first column is 0 apply to the base tile, with inclusive
					// bounds. A match is signalled by setting i to -1 before break; with no match
					// i ends at the row count and the next test fails. Example: tile 8 matches
					// {0,7,14}.
					for (i = 0; i < tchipTbl.GetLength(0); i++) {
						if (tchipTbl [i, 0] == 0) {
							if (hit >= tchipTbl [i, 1] && hit <= tchipTbl [i, 2]) {
								i = -1;
								break;
							}
						}
					}
					if (i == -1) {
						// The overlay tile passes at once if it is -1, otherwise only through a
						// row whose first column is 1. Example: overlay 3 matches no such row, so
						// ans stays 0 even though the base tile matched.
						hit = app.map_ex_data [w3][w4];
						for (i = 0; i < tchipTbl.GetLength(0); i++) {
							if (hit == -1) {
								i = -1;
								break;
							} else {
								if (tchipTbl [i, 0] == 1) {
									if (hit >= tchipTbl [i, 1] && hit <= tchipTbl [i, 2]) {
										i = -1;
										break;
									}
								}
							}
						}
						if (i == -1) {
							ans = 1;
						}
					}
				}
			}
		}

		return ans;
	}

	// リッカ旗降りる判定
	int rikka_oriru_chk(GameLib app, int mode) {
		// Same procedure as airship_oriru_chk; only the range table differs, and some of its
		// bounds are named constants.
		int ans = 0;
		short j, k;
		int hit, i, w3, w4;
		sbyte bak;
		int[,] tchipTbl = new int[,] {
			{0, KEY_DIR_2, KEY_DIR_21},
			{0, KEY_DIR_ANA_ALL4, KEY_DIR_ANA_ALL4},
			{0, 75, 101},
			{0,112,112},
			{0,114,115},
			{0,117,117},
			{0,KEY_ALL_WORK_IDX,KEY_ALL_WORK_IDX},
			{0,122,123},
			{0,125,125},
			{1,KEY_DIR_21,KEY_DIR_22}
		};

		bak = app.scr_flg [KEY_DIR_23];
		app.scr_flg [KEY_DIR_23] = 0;

		j = app.gchr_x[app.plyIdx];
		k = app.gchr_y[app.plyIdx];
		if (mode == 2) {
			j = (short) ((app.gchr_x[app.plyIdx] + (app.gchr_atr_size_x[app.plyIdx] / 2)) / 60 * 60);
			k = (short) ((app.gchr_y[app.plyIdx] + (app.gchr_atr_size_y[app.plyIdx] / 2)) / 60 * 60);
		}

		hit = land_hit_chk (app, app.plyIdx, j, k);
		app.scr_flg [KEY_DIR_23] = bak;
		if (hit != 0) {
			hit = chr_hit_chk2 (app, app.plyIdx, j, k);
			if (hit == -1) {
				hit = talk_chk (app, app.plyIdx, j, k, app.gchr_move_muki [app.plyIdx], 0);
				if (hit == -1) {
					w3 = j / 60; w4 = k / 60;
					hit = app.map_data_put [w3][w4] & 0xffff;
					for (i = 0; i < tchipTbl.GetLength(0); i++) {
						if (tchipTbl [i, 0] == 0) {
							if (hit >= tchipTbl [i, 1] && hit <= tchipTbl [i, 2]) {
								i = -1;
								break;
							}
						}
					}
					if (i == -1) {
						hit = app.map_ex_data [w3][w4];
						for (i = 0; i < tchipTbl.GetLength(0); i++) {
							if (hit == -1) {
								i = -1;
								break;
							} else {
								if (tchipTbl [i, 0] == 1) {
									if (hit >= tchipTbl [i, 1] && hit <= tchipTbl [i, 2]) {
										i = -1;
										break;
									}
								}
							}
						}
						if (i == -1) {
							ans = 1;
						}
					}
				}
			}
		}

		return ans;
	}

	// 飛空挺タイプを取得する
	int airship_typ_get (GameLib app) {
		// Returns 2 for every call; app is not read.
		int typ = 2;

		return typ;
	}

    void kakoi_init (GameLib app)
    {
	    // Old entries in kakoi_num are left in place, but every scan stops at kakoi_cnt, so they
	    // are ignored.
	    app.kakoi_cnt = 0; 
    }

    void kakoi_req (GameLib app, int num)
    {
        int a;

        // Appends at the current count, so kakoi_init must run first for entries to start at index
        // 0; a duplicate num is stored twice.
        a = app.kakoi_cnt;
        app.kakoi_num[a] = num;
        app.kakoi_cnt++;
    }

    // app	ＡＰＰデータへの参照
    // num	キャラNO
    int kakoi_hit_chk (GameLib app, int num)
    {
        int i, ans, px, py, n;

        // Returns the first registered character whose pixel rectangle holds num's top-left point,
        // or -1. Left and top edges count, right and bottom do not: x=120 with width 180 covers px
        // 120 to 299.
        ans = -1;
        px = app.gchr_x[num];
        py = app.gchr_y[num];
        for (i = 0; i < app.kakoi_cnt; i++) {
            n = app.kakoi_num[i];
            if (px >= app.gchr_x[n] && px < app.gchr_x[n] + app.gchr_atr_size_x[n] &&
                py >= app.gchr_y[n] && py < app.gchr_y[n] + app.gchr_atr_size_y[n]) {
                ans = n;
                break;
            }
        }
        return ans;
    }

	// mx	マップＸ
	// my	マップＹ
	int kakoi_wlk_chk (GameLib app, int mx, int my)
	{
		int i;
		int n, x, y, x2, y2, ans;

		// Works in cells. Returns -1 if no enclosure covers (mx,my), 0 if one does, and 1 for the
		// cell one right and two down from its top-left. Example: an enclosure at (240,120) sized
		// 180x180 covers cells x 4–6, y 2–4, and cell (5,4) gives 1. Sizes under 60 give zero
		// width and never match.
		ans = -1;
		for (i = 0; i < app.kakoi_cnt; i++) {
			n = app.kakoi_num [i];
			x = app.gchr_x [n] / 60;
			y = app.gchr_y [n] / 60;
			x2 = app.gchr_atr_size_x [n] / 60;
			y2 = app.gchr_atr_size_y [n] / 60;

			if (mx >= x && mx < (x + x2) && my >= y && my < (y + y2)) {
				ans = 0;
				if (mx == (x + 1) && my == (y + 2)) {
					ans = 1;
				}
				break;
			}
		}
		return ans;
	}


	// 飛行船移動開始位置補正
	void airship_ori_pos_hosei (GameLib app)
	{
		int num;

		// A talk_chk result above 0 (so neither -1 nor 0) snaps the vehicle to the cell under the
		// player's centre. Otherwise it snaps only when the flag is 5, and in all other cases the
		// position is left as it was.
		num = talk_chk (app, app.plyIdx, app.gchr_x [app.plyIdx], app.gchr_y [app.plyIdx], app.gchr_move_muki [app.plyIdx], 256);
		if (num > 0) {
			app.air_ship_obj_x = (short)((app.gchr_x [app.plyIdx] + (app.gchr_atr_size_x [app.plyIdx] / 2)) / 60 * 60);
			app.air_ship_obj_y = (short)((app.gchr_y [app.plyIdx] + (app.gchr_atr_size_y [app.plyIdx] / 2)) / 60 * 60);
		} else {
			if (app.scr_flg [KEY_DIR_23] == 5) {
				app.air_ship_obj_x = (short)((app.gchr_x [app.plyIdx] + (app.gchr_atr_size_x [app.plyIdx] / 2)) / 60 * 60);
				app.air_ship_obj_y = (short)((app.gchr_y [app.plyIdx] + (app.gchr_atr_size_y [app.plyIdx] / 2)) / 60 * 60);
			}
		}
	}

	// 飛行船の上にいるかどうか
	bool airship_top_chk (GameLib app, int num)
	{
		// True only for the player index, when the flag is 2 and air_ship_ofy is at least
		// KEY_DIR_SHARP.
		bool ans = false;

		if (num == app.plyIdx) {
			if (app.scr_flg [KEY_DIR_23] == 2 && app.air_ship_ofy >= KEY_DIR_SHARP) {
				ans = true;
			}
		}

		return ans;
	}

	// タッチ移動をマス移動にするかどうか
	int touch_mov_cel_chk (GameLib app, int num, int movflg)
	{
		// Returns 1 only when sys_save[KEY_DIR_14] is 0, num is 0 or 1, movflg is not 4, no
		// message wait is pending, and both next-position coordinates are set.
		int ret = 0;

		if (app.sys_save [KEY_DIR_14] != 0) {
			return 0;
		}

		if (num < 2) {
			if (movflg != 4) {
				if (app.scr_msg_wait == 0) {
					if (app.ply_next_pos_x != -1 && app.ply_next_pos_y != -1) {
						ret = 1;
					}
				}
			}
		}
		return ret;
	}

	// キャラクター移動制御
	//   --------
	//   code    : 移動方向
	//             0:右へ   1:上へ   2:左へ   3:下へ   4:右上へ
	//             5:左上へ 6:左下へ 7:右下へ
	//             -1   : 前回記録方向を使用
	//             -2   : 移動無し
	//   movesize: 移動量
	//   flg     : 特殊ビット
	//             0 : 通常
	//             2 : 無条件移動
	//             3 : 抜け移動
	//   speed   : 移動速度(1〜)
	// chrSiz : キャラクタのサイズ(幅)
	int gctrl_gchr_move (GameLib app, int num, sbyte code, short movesize, int flg, int speed, int chrSiz) {
		int da, da_insatu, da2, da3, da4, dx2, dy2, nuru, talk_num, talk_muki;
		short nx, ny, hx, hy;
		sbyte a2;
		// r_code keeps the requested direction, including diagonals 4–7, because code is later
		// folded to 0 or 2. Hit and slide checks use r_code.
		sbyte r_code = code;
		int tileOld;
		// unit_pos is the pixel length of one sub-step within a 60-pixel cell (cel_move_cnt 4
		// gives 15). cel_move_cnt must be nonzero.
		int unit_pos = 60 / cel_move_cnt;
		int walk_cnt = 0;

		if (num == 0) {
			move_time_cnter_w = move_time_cnter;
		}

		da_insatu = 0;
		// Bit 3 or bit 10 of gchr_flg makes the target snap to the sub-step grid after it is
		// offset.
		if ((app.gchr_flg [num] & (1 << 3 | 1 << 10)) != 0) {
			da_insatu = 1;
		}

		if (num < 2) {
			player_move_flg = 1;
		}
		da4 = 0;
		if (num < 2) {
			if (app.chr_ptn_lock_wait [num] == -1) {
				app.chr_ptn_lock_wait [num] = 6;
			}
		}

		// -1 and -2 both reuse gchr_old_move; -2 also zeroes size and speed, so the call only
		// refreshes state.
		if (code < 0) {
			if (code == -2) {
				movesize = 0;
				speed = 0;
			}
			code = app.gchr_old_move [num];
			r_code = code;
		}

		app.gchr_spd [num] = (short) speed;
		app.gchr_move_muki [num] = (sbyte) (code & KEY_DIR_1);
		nx = app.gchr_x [num]; ny = app.gchr_y [num];
		// In touch-cell mode the step becomes KEY_DIR_16, and the start point is floored to a
		// multiple of it.
		if (touch_mov_cel_chk (app, num, 0) != 0) {
			movesize = KEY_DIR_16;
			nx = (short)((int) nx / KEY_DIR_16 * KEY_DIR_16);
			ny = (short)((int) ny / KEY_DIR_16 * KEY_DIR_16);
		}
		// tileOld is the tile attribute at the start, offset by KEY_DIR_16 and converted to cells.
		// It is compared later with atrWlk thresholds.
		tileOld = map_hit_get (app, num, (nx + KEY_DIR_16) / 60, (ny + KEY_DIR_16) / 60, 0);
		app.now_worp_hit = 0;
		if (num == app.plyIdx) {
			if (gctrl_ex_worp_hit_chk (app, num, nx, ny) == 0) {
				app.now_worp_hit = 1;
			}
		}
		// nuru_xw and nuru_yw are reset to -1 so that only a slide in this call fills them.
		dx2 = dy2 = 0; app.nuru_yw = app.nuru_xw = -1;
		nuru = 0;
		// A zero in either one zeroes both. When they are equal, both are rounded up to a multiple
		// of unit_pos: 20 with unit 15 becomes 30.
		if (speed == 0 || movesize == 0) {
			movesize = 0;
			speed = 0;
		}
		else if (da4 == 0 && flg != 4 && movesize == speed) {
			speed = movesize = (short)((movesize + unit_pos - 1) / (unit_pos) * (unit_pos));
		}

		// For a speed that is not a multiple of unit_pos, the step count is ceil(movesize/speed),
		// and speed is reset to divide the step evenly. Example: unit 15, speed 20:
		// movesize=(20+14)/15*15=30, count=(30+19)/20=2, speed=30/2=15.
		if (app.move_masu_flg == 0 && flg != 4 && touch_mov_cel_chk (app, num, 0) == 0) {
			if (speed % (unit_pos) != 0) {
				movesize = (short)((speed + unit_pos - 1) / (unit_pos) * (unit_pos));
				speed = (int)((movesize + speed - 1) / speed);
				speed = movesize / speed;
			} else {
				movesize = (short) speed;
			}
		}

		if ((code & KEY_DIR_2) == 0) {
			if (num < 2) {
				// For the sub player, a nonzero ply_spd_chg replaces size and speed only when
				// scr_hensu[4084] has both bits 2 and 128.
				app.ply_fmov_muki [num] = code;
			    if (num == app.ply_sub_num) {
				    if (app.ply_spd_chg [num] != 0) {
					    if ((app.scr_hensu [4084] & (2 | 128)) == (2 | 128)) {
						    movesize = app.ply_spd_chg [num];
						    speed = app.ply_spd_chg [num];
					    }
				    }
			    }
			}

			// Cases 0–3 advance a full cell of 60, or movesize under route_move. Diagonals 4–7 add
			// movesize on both axes and fold code to 0 or 2, so facing stays horizontal. Snapping
			// rounds up on an increasing axis and down otherwise: in case 0, nx=125 with unit 15
			// becomes 135.
			switch (code) {
			case 0:
				if (route_move != 0) {	// 数歩進む特殊移動
				    nx += movesize;
				    dx2 += movesize;
				} else {
				    nx += 60;
				    dx2 += 60;
				}
				if (da_insatu != 0 || (app.move_masu_flg == 2 && num < 2) || (da4 != 0 && num == app.plyIdx)) {
					nx = (short)((nx + (unit_pos) - 1) / (unit_pos) * (unit_pos));
				    ny = (short)((ny) / (unit_pos) * (unit_pos));
				}
				break;
			case 1:
				if (route_move != 0) {	// 数歩進む特殊移動
					ny -= movesize;
					dy2 -= movesize;
				} else {
					ny -= 60;
					dy2 -= 60;
				}
				if (da_insatu != 0 || (app.move_masu_flg == 2 && num < 2) || (da4 != 0 && num == app.plyIdx)) {
					nx = (short)((nx) / (unit_pos) * (unit_pos));
					ny = (short)((ny) / (unit_pos) * (unit_pos));
				}
				break;
			case 2:
				if (route_move != 0) {	// 数歩進む特殊移動
					nx -= movesize;
					dx2 -= movesize;
				} else {
					nx -= 60;
					dx2 -= 60;
				}
				if (da_insatu != 0 || (app.move_masu_flg == 2 && num < 2) || (da4 != 0 && num == app.plyIdx)) {
					nx = (short)((nx) / (unit_pos) * (unit_pos));
					ny = (short)((ny) / (unit_pos) * (unit_pos));
				}
				break;
			case 3:
				if (route_move != 0) {	// 数歩進む特殊移動
					ny += movesize;
					dy2 += movesize;
				} else {
					ny += 60;
					dy2 += 60;
				}
				if (da_insatu != 0 || (app.move_masu_flg == 2 && num < 2) || (da4 != 0 && num == app.plyIdx)) {
					nx = (short)((nx) / (unit_pos) * (unit_pos));
					ny = (short)((ny + (unit_pos) - 1) / (unit_pos) * (unit_pos));
				}
				break;
			case 4:
				nx += movesize;
				ny -= movesize;
				dx2 += movesize;
				dy2 -= movesize;
				code = 0;

				if (da_insatu != 0 || (app.move_masu_flg == 2 && num < 2) || (da4 != 0 && num == app.plyIdx)) {
					nx = (short)((nx + (unit_pos) - 1) / (unit_pos) * (unit_pos));
					ny = (short)((ny) / (unit_pos) * (unit_pos));
				}
				break;
			case 5:
				nx -= movesize;
				ny -= movesize;
				dx2 -= movesize;
				dy2 -= movesize;
				code = 2;

				if (da_insatu != 0 || (app.move_masu_flg == 2 && num < 2) || (da4 != 0 && num == app.plyIdx)) {
					nx = (short)((nx) / (unit_pos) * (unit_pos));
					ny = (short)((ny) / (unit_pos) * (unit_pos));
				}
				break;
			case 6:
				nx -= movesize;
				ny += movesize;
				dx2 -= movesize;
				dy2 += movesize;
				code = 2;

				if (da_insatu != 0 || (app.move_masu_flg == 2 && num < 2) || (da4 != 0 && num == app.plyIdx)) {
					nx = (short)((nx) / (unit_pos) * (unit_pos));
					ny = (short)((ny + (unit_pos) - 1) / (unit_pos) * (unit_pos));
				}
				break;
			case 7:
				nx += movesize;
				ny += movesize;
				dx2 += movesize;
				dy2 += movesize;
				code = 0;

				if (da_insatu != 0 || (app.move_masu_flg == 2 && num < 2) || (da4 != 0 && num == app.plyIdx)) {
					nx = (short)((nx + (unit_pos) - 1) / (unit_pos) * (unit_pos));
					ny = (short)((ny + (unit_pos) - 1) / (unit_pos) * (unit_pos));
				}
				break;
			}
		}

		if (num < 2 && app.ply_spd_chg [num] != 0) {
			if (speed % (unit_pos) != 0) {
				// With a speed change active and a speed off the grid, both coordinates are
				// rounded up to the sub-step grid.
				nx = (short)((nx + unit_pos - 1) / (unit_pos) * (unit_pos));
				ny = (short)((ny + unit_pos - 1) / (unit_pos) * (unit_pos));
			}
		}
		if (movesize != speed) {
			if (movesize % (unit_pos) != 0) {
				movesize = (short)(movesize / (unit_pos) * (unit_pos));
			}
		}
		// Only a target aligned on both axes gets a collision test; a misaligned one keeps da2=0,
		// which counts as passable.
		da = 1;
		if ((nx % (unit_pos)) != 0 || (ny % (unit_pos)) != 0) {
			da = 0;
		}
		if ((app.gchr_flg [num] & (1 << 7)) == 0) {
			app.gchr_muki [num] = (sbyte) (code & (KEY_DIR_1));
		}

		// da2 below atrWlk[1] is passable; bit 0x2000 marks a forced block that later branches
		// treat separately.
		if ((code & KEY_DIR_2) == 0 && speed != 0) {
			int x, y;
			if (da == 0) {
				da2 = 0;
			} else {
				da2 = mov_hit_chk (app, num, nx, ny, r_code, 0);

				// ３歩に一歩足りない分を補完する
				if (speed > unit_pos && tileOld > app.atrWlk [KEY_DIR_8] && da2 < app.atrWlk [1]) {
					// For multi-unit speeds leaving a tile above atrWlk[KEY_DIR_8], this also
					// probes the first nuru_chk_tbl offset for r_code, snapped to the grid. A
					// blocked probe marks the move with 0x2000.
					x = (int)(app.gchr_x [num] + nuru_chk_tbl[r_code][0][0]) / (unit_pos) * (unit_pos);
					y = (int)(app.gchr_y [num] + nuru_chk_tbl[r_code][0][1]) / (unit_pos) * (unit_pos);
					da2 = mov_hit_chk (app, num, (short)x, (short)y, r_code, 0);
					if (da2 >= app.atrWlk [1]) {
						da2 = 0x2000;
					}
				}
			}
			if (da2 >= app.atrWlk [1] || (da2 & 0x2000) != 0) {
				// When the player has ply_hit_mst set, a blocked step only clears it. Otherwise a
				// successful chr_nuru_move_chk redirects the target to nuru_xw/yw with da2=3
				// (passable), or 0x2000 when it returns 2. A start tile between atrWlk[3] and
				// atrWlk[5] refuses the slide.
				if (num == app.plyIdx && app.ply_hit_mst != 0) {
					app.ply_hit_mst = 0;
				} else {
					if (da4 != 2 || num >= 2) {
						if (da4 == 0 || num != app.plyIdx) {
							if ((nuru = chr_nuru_move_chk (app, num, r_code, speed)) != 0) {
								if (tileOld <= app.atrWlk [3] || tileOld > app.atrWlk [5]) {
									if ((app.scr_hensu [4084] & KEY_DIR_SC_UP) != 0) {
										dx2 = ply_mov_add_get (app, (app.nuru_xw - app.gchr_x [num]), speed);
										dy2 = ply_mov_add_get (app, (app.nuru_yw - app.gchr_y [num]), speed);
									}

									nx = app.nuru_xw;
									ny = app.nuru_yw;
									if (speed > unit_pos && num < 2) {
										if (da2 >= app.atrWlk [1]) {
											// walk_cnt 2 is handed to gctrl_gchr_move_add in place
											// of 0 for this slide.
											walk_cnt = 2;
										}
									}

									app.move_add_muki = (sbyte) app.nuru_vec;
									if ((app.gchr_flg [num] & ((1 << 3) | (1 << 7) | (1 << 10))) == 0) {
										app.gchr_muki [num] = (sbyte) (app.nuru_vec & 3);
									}
									da2 = 3;
									if (nuru == 2) {
										da2 = 0x2000;
									}
								} else {
									// 扉系はだめ
									da2 = 0x2000;
								}
							}
						}
					}
				}
			}
			// Characters of type 1 are blocked by a target holding SYS_KEY_BUTTON_ON or a
			// character of type 2, 9, 11 or 12. This sets da2 to atrWlk[1] without 0x2000, so the
			// move-type reactions below apply rather than the talk/push branch.
			if (app.gchr_char_type [num] == 1 && app.gchr_move_type [num] != 14 && (da2 & 0x2000) == 0) {
				da3 = gctrl_chr_idx_search (app, num, nx, ny, 0);
				if (da3 == SYS_KEY_BUTTON_ON || (da3 != -1
						&& (app.gchr_char_type [da3] == 2
							|| app.gchr_char_type [da3] == 9
							|| app.gchr_char_type [da3] == 11
							|| app.gchr_char_type [da3] == 12))) {
					da2 = app.atrWlk [1];
				}
			}
			// The outer test lets force-blocked moves through for flg 2 and mover types 2, 9, 11
			// and 12. The inner test commits when passable, when gchr_flg bit 18 is set, or when
			// flg is 3.
			if ((da2 & 0x2000) == 0 || flg == 2
				|| app.gchr_char_type [num] == 2
				|| app.gchr_char_type [num] == 9
				|| app.gchr_char_type [num] == 11
				|| app.gchr_char_type [num] == 12) {
				if (da2 < app.atrWlk [1] || (app.gchr_flg [num] & (1 << 18)) != 0 || flg == 3) {
					if (app.gchr_move_type [num] == 0
						 && app.plyIdx == num) {
						app.ply_old_x = app.gchr_x [num];
						app.ply_old_y = app.gchr_y [num];
						app.ply_now_x = nx;
						app.ply_now_y = ny;
					}
					if (app.gchr_move_type [num] == 5) {
						mov_flor_hit_chk (app, num, app.gchr_x [num], app.gchr_y [num], 0);
					}

					// Commits the target to gchr_object_x/y and leaves gchr_x/y untouched here;
					// gctrl_gchr_move_add gets walk_cnt. Move type 5 checks the floor at the old
					// position before this and thinks at the new target after it.
					app.gchr_old_move [num] = code;
					app.gchr_object_x [num] = nx;
					app.gchr_object_y [num] = ny;
					chr_height_set (app, num);
					gctrl_gchr_move_add (app, num, walk_cnt, -1);
					if (app.gchr_move_type [num] == 5) {
						mov_flor_think (app, num, nx, ny);
					}
				} else if (app.gchr_move_type [num] == 10) {
					// Move type 10 walks backwards cell by cell from its object position until
					// hit_chk reaches atrWlk[2], reading each next cell from hitX/hitY, and places
					// the character there.
					a2 = (sbyte) ((app.gchr_move_muki [num] + 2) & 3);
					hx = app.gchr_object_x [num]; hy = app.gchr_object_y [num];
					while (true) {
						if (hit_chk (app, hx, hy, a2, 60) >= app.atrWlk [2]) {
							break;
						}
						hx = app.hitX;
						hy = app.hitY;
					}
					app.gchr_x [num] = app.gchr_object_x [num] = hx;
					app.gchr_y [num] = app.gchr_object_y [num] = hy;
					app.genCnt = gctrl_chr_idx_search (app, num, hx, hy, 1);
				} else if (app.gchr_move_type [num] == 11) {
					// 壁に当たったら方向転換
					app.gchr_move_muki [num] = (sbyte) ((app.gchr_move_muki [num] + 2) & 3);
				} else if (app.gchr_move_type [num] == 12) {
					// Move type 12 sets bit 4 and asks for the map to be redrawn.
					app.gchr_flg [num] |= (1 << 4);
					app.map_rewrite_flg = 1;
				} else if (app.gchr_move_type [num] == 13) {
					// Move type 13 becomes type 1 with atr_type 2 and hp 0, and bits 25 and 7 are
					// cleared.
					app.gchr_atr_type [num] = 2;
					app.gchr_move_type [num] = 1;
					app.gchr_hp [num] = 0;
					app.gchr_flg [num] &= ~((1 << 25) | (1 << 7));
				} else {
					// Blocked steps are counted and capped at 80.
					if (app.gchr_stp_cnt [num] < 80) {
						app.gchr_stp_cnt [num] += 1;
					}
					if (num == app.plyIdx) {
						app.movKey = 0;
						if (app.worpWalk != 0) {
							app.worpWalk = 1;
							app.worpWalkOld = 1;
							app.player_walk_end_flg |= 4;
						} else if ((app.scr_hensu[4084] & KEY_DIR_2) == 0) {
							// The counter goes 0→1→2 over blocked calls, so a jump is tried on the
							// third one and the counter is reset whether or not it succeeds.
							if (app.ply_jmp_cnt > 1) {
								int jmp_muki = app.gchr_muki [num] & 3;
								app.ply_jmp_cnt = 0;
								if (ply_jump_chk (app, nx, ny, (sbyte) jmp_muki) > 0) {
									app.gchr_muki [num] = (sbyte) jmp_muki;
									app.scr_hensu [4084] |= KEY_DIR_2;
									app.gchr_flg [num] |= USER_KEY_BUTTON_MAX;
									if ((app.scr_hensu [4084] & 0x4) != 0) {
										app.gchr_muki [app.ply_act_num] = app.gchr_move_muki [app.ply_act_num] = app.gchr_muki [num];
									}
									app.ply_sub_jmp_vec = app.gchr_muki [num];
									ply_status_init (app);
									ply_act_init (app, app.plyIdx, 10);
								}
							} else {
								app.ply_jmp_cnt++;
							}
						}
					} else if ((app.gchr_flg [num] & (1 << 24)) != 0) {
						// For a non-player with bit 24 set, a blocked step clears bits 26, 24, 19
						// and 6 and resets damage and mst_mov_typ. out_cnt is set only when the
						// move type is not 9 and bit 26 was clear.
						if (app.gchr_move_type [num] != 9
							&& (app.gchr_flg [num] & (1 << 26)) == 0) {
							app.gchr_out_cnt [num] = KEY_DIR_2;
						}
						app.gchr_flg [num] &= ~((1 << 26) | (1 << 24) | (1 << 19) | (1 << 6));
						app.gchr_dam_acm [num] = 0;
						app.mst_mov_typ [num] = 0;
					}
				}
			} else if (app.gchr_hp [num] > 0) {
				if (app.gchr_stp_cnt [num] < 80) {
					app.gchr_stp_cnt [num] += 1;
				}

				if (num == app.plyIdx) {
					app.movKey = 0;
					if ((da2 & 0x2000) != 0 && app.worpWalk > 0) {
						app.worpWalk = 0;
						app.worpWalkOld = 0;
					}

					// Uses the slide direction when the slide returned 2, and the move direction
					// otherwise.
					talk_muki = nuru != 2 ? app.gchr_move_muki [num] : app.nuru_vec;
					talk_num = talk_chk (app, app.plyIdx, app.gchr_x [app.plyIdx], app.gchr_y [app.plyIdx], (sbyte) talk_muki, 1);

					if (talk_num != -1 && (app.gchr_flg [app.plyIdx] & ((1 << 6) | (1 << 7))) == 0) {
						if (app.gchr_char_type [talk_num] == 1 && app.gchr_hp [talk_num] > 0) {
							if (num == 0) {
								if ((app.scr_hensu [4084] & KEY_DIR_SC_UP) != 0
									|| !char_atr_chk (app, num, talk_muki, talk_num)) {
									if (app.gchr_stp_cnt [talk_num] != 0
										 && app.gchr_out_cnt [talk_num] == 0
										 && app.gchr_move_type [talk_num] != 9) {
										// Turns the blocking character one step left or right of
										// the player's facing, chosen at random, and resets its
										// step counter.
										app.gchr_muki [talk_num] = (sbyte) (app.gchr_muki [app.plyIdx]
												+ (((srnd (app) & 1) == 0) ? -1 : 1) & 3);
										app.gchr_flg [talk_num] |= SYS_KEY_BUTTON_MOVE_END;
										app.gchr_stp_cnt [talk_num] = 0;
									}
								}
							}
						} else if (num == 0
							&& app.ply_efe_num < 0
							&& (app.scr_hensu [4084] & KEY_DIR_SC_UP) == 0
							&& app.gchr_move_muki [num] < 4
							&& app.gchr_char_type [talk_num] == 4
							&& app.gchr_muki [talk_num] != 0) {
							// 押しているキャラが移動中じゃなければ
							if (app.pshChr == -1 || app.pshChr == talk_num) {
								// Pushing is capped at one sub-step per frame. A blocked next cell
								// for the pushed character, or a failed psh_chk, ends any push in
								// progress.
								if (speed > unit_pos) {
									speed = unit_pos;
								}
								nx = muki_pos_get (app, 0, app.gchr_x [talk_num], code, speed);
								ny = muki_pos_get (app, 1, app.gchr_y [talk_num], code, speed);
								da2 = mov_hit_chk (app, talk_num, nx, ny, code, 0);
								if (da2 >= app.atrWlk [1] || (da2 & 0x2000) != 0 || !psh_chk (app, talk_num)) {
									if (app.pshChr >= 0) {
										app.pshChr = app.pshCnt = -1;
									}
								} else {
									short px, py;
									short h2x, h2y;

									// h2 is the pushed character one cell ahead, p is the player
									// one cell ahead, and h is the player advanced by speed. On
									// the axis that does not move, all are forced to the pushed
									// position, so both stay on one line.
									h2x = muki_pos_get (app, 0, app.gchr_x [talk_num], code, 60);
									h2y = muki_pos_get (app, 1, app.gchr_y [talk_num], code, 60);
									px = muki_pos_get (app, 0, app.gchr_x [num], code, 60);
									py = muki_pos_get (app, 1, app.gchr_y [num], code, 60);
									hx = muki_pos_get (app, 0, app.gchr_x [num], code, speed);
									hy = muki_pos_get (app, 1, app.gchr_y [num], code, speed);
									if ((code & 1) == 0) {
										hy = h2y = py = ny;
									} else {
										hx = h2x = px = nx;
									}
									if (app.pshChr == -1) {
										snd_req_sub (app, KEY_DIR_7, 1);
									}
									app.player_walk_end_flg |= 2;
									app.gchr_old_move [num] = code;
									app.gchr_object_x [num] = px;
									app.gchr_object_y [num] = py;
									// Positions are written at once only under these sys_save
									// settings; ply_fmov holds them scaled by 65536.
									if (app.sys_save [KEY_DIR_14] >= 1 || app.sys_save [KEY_DIR_17] != 0) {
										app.gchr_x [num] = hx; app.gchr_y [num] = hy;
										app.ply_fmov_x [num] = hx * 65536;
										app.ply_fmov_y [num] = hy * 65536;
									}
									app.gchr_think_cnt [num] = 1;
									app.gchr_spd [num] = (short) speed;
									app.pshChr = talk_num;	// 押しキャラ
									app.gchr_old_move [app.pshChr] = code;
									if (app.sys_save [KEY_DIR_14] >= 1 || app.sys_save [KEY_DIR_17] != 0) {
										app.gchr_x [app.pshChr] = nx;
										app.gchr_y [app.pshChr] = ny;
									}
									app.gchr_object_x [app.pshChr] = h2x;
									app.gchr_object_y [app.pshChr] = h2y;
									app.gchr_think_cnt [app.pshChr] = 1;
									app.gchr_spd [app.pshChr] = (short) speed;
									chr_height_set (app, num);
									chr_height_set (app, app.pshChr);
									// On the first push, pshCnt becomes 60/speed, at least 1:
									// speed 15 gives 4.
									if (app.pshCnt < 0) {
										if (speed > 0) {
											app.pshCnt = 60 / speed;
										}
										if (app.pshCnt < 1) {
											app.pshCnt = 1;
										}
									}
									if (app.sys_save [KEY_DIR_14] >= 1 || app.sys_save [KEY_DIR_17] != 0) {
										fairy_move_chk(app, app.gchr_spd [app.plyIdx], speed);
									}
								}
							} else {
								if (app.pshChr >= 0) {
									app.pshChr = app.pshCnt = -1;
								}
							}
						}
					}
				} else if ((app.gchr_flg [num] & (1 << 24)) != 0) {
					// Same flag clearing as the non-player case above, but gchr_dam_acm is left
					// unchanged.
					if (app.gchr_move_type [num] != 9
						&& (app.gchr_flg [num] & (1 << 26)) == 0) {
						app.gchr_out_cnt [num] = KEY_DIR_2;
					}
					app.gchr_flg [num] &= ~((1 << 26) | (1 << 24) | (1 << 19) | (1 << 6));
					app.mst_mov_typ [num] = 0;
				} else if (app.gchr_move_type [num] >= 10 && app.gchr_move_type [num] <= 13) {
					// Force-blocked movers of types 10–13 set worp_on_flg and look for a character
					// at the target. Hitting a type 4 ends the mover, and a live one starts an
					// event via scr_hensu[262]. Type 13 always ends here.
					app.worp_on_flg = 1;

					app.genCnt = gctrl_chr_idx_search (app, num, nx, ny, 1);
					if (app.genCnt != -1) {
						if (app.gchr_char_type [app.genCnt] == 4) {
							app.gchr_move_type [num] = 1;
							app.gchr_hp [num] = 0;
							app.gchr_flg [num] &= ~((1 << 25) | (1 << 7));
						}

						if (app.gchr_hp [app.genCnt] > 0) {
							app.scr_hensu [262] = (short) app.genCnt;
							Scr_event_go_chk (app, (short) num);
						}
					}
					if (app.gchr_move_type [num] == 13) {
						app.gchr_move_type [num] = 1;
						app.gchr_hp [num] = 0;
						app.gchr_flg [num] &= ~((1 << 25) | (1 << 7));
					}
				}
			}
		}

		// Returns 0 in every case; results are only left in app's fields.
		return 0;
	}
}

/*
 * Moves map characters toward target positions, checks those moves against map attributes, other
 * characters and warp zones, drives the per-frame script and character update, and draws
 * characters in depth order. All shared state is held in the per-character arrays of `app`,
 * indexed by character number. `gchr_move` turns a direction code into a target
 * (`gchr_object_x/y`) once the hit checks pass, and `gchr_move_add` walks `gchr_x/y` toward that
 * target by at most `gchr_spd` per call. `run_scr` runs once per frame: it clears each character's
 * old footprint, advances it, then re-marks the footprint at its target. Warp zones are found
 * through `chr_idx_search`, which calls `worp_hit_chk` and then `worp_hit_para_set`; `char_disp`
 * sorts single-cell sprites and fairies by y before drawing.
 */
using System;
using UnityEngine;
 
 

public partial class gameSystem
{

        /// <summary>
        /// Reset to -1 at the start of every `char_disp`, then set to each visible character of
        /// special type 1 or 2 that is within 60 units of the player on both axes. The descending
        /// loop leaves the lowest such index here.
        /// </summary>
        private int gchr_rinsetu_idx;


        
        //001C5C70
        private void gchr_move( GameLib app,  int num,   sbyte code,  Int16 movesize,  int flg,  int speed,  int chrSiz )
        {
	        int hit=0,atr = 0,atr_work = 0;
	        int chrFnd=-1;
	        int i;
	        Int16 x,y,x_ed=0,y_ed=0;
	        Int16 old_x,old_y;



			
	        // A negative code repeats the last direction in `gchr_old_move`. A code of -2 also
	        // zeroes the distance and speed, so only the facing is refreshed and the collision
	        // block below is skipped.
	        if (code < 0){
		        if (code == -2)
		        {
			        movesize = 0;
			        speed = 0;
		        }
		        code = app.gchr_old_move[num];
	        }
	        app.gchr_spd[num] = ( Int16 )speed ;
	        x = app.gchr_x[num];
	        y = app.gchr_y[num];
	        // Direction codes 0 to 3 move along one axis: 0 adds to x, 1 subtracts from y, 2
	        // subtracts from x and 3 adds to y, the same order `muki_pos_get` uses. Codes 4 to 7
	        // move both axes, then collapse the code to 0 or 2 so the character keeps a horizontal
	        // facing.
	        if ((code & KEY_DIR_2) == 0)//240224
	        {
		        atr_work = code & KEY_DIR_1;//斜め方向チェック用
		        switch( code & KEY_DIR_1 ){
				        case 0:
                            
					        x += movesize;
					        x_ed = (Int16)(x + movesize);
					        atr_work = movesize;
					        break;
				        case 1:
					        y -= movesize;
					        y_ed = y;
					        atr_work = -movesize;
					        break;
				        case 2:
					        x -= movesize;
					        x_ed = x;
					        atr_work = -movesize;
					        break;
				        case 3:
					        y += movesize;
					        y_ed = (Int16)(y + movesize);
					        atr_work = movesize;
					        break;
				        case 4:
					        x += movesize;
					        y -= movesize;
					        code = 0;
					        chrFnd = -1;
					        break;
				        case 5:
					        x -= movesize;
					        y -= movesize;
					        code = 2;
					        chrFnd = -1;
					        break;
				        case 6:
					        x -= movesize;
					        y += movesize;
					        code = 2;
					        chrFnd = 1;
					        break;
				        case 7:
					        x += movesize;
					        y += movesize;
					        code = 0;
					        chrFnd = 1;
					        break;
		        }
	        }


	        // For a diagonal move this stores 0 or 2, since the code was collapsed in the switch
	        // above.
	        app.gchr_move_muki[num] = ( sbyte )(code & KEY_DIR_1);

	        // When flag bit 128 is set the character moves without turning.
	        if((app.gchr_flg[num] & 128) == 0)//240224
	        {
		        app.gchr_muki[num] = ( sbyte )(code & KEY_DIR_1);
	        }
	        //　移動方向と向きとのチェック
	        sbyte mukiChk = app.gchr_muki[num];
	        if((app.gchr_flg[num] & 0xc00) != 0)//240224
	        {
		        mukiChk = app.gchr_move_muki[num];
	        }

	        // Collisions are resolved only for a plain direction with nonzero speed. With code -2,
	        // speed is 0, so the character just turns.
	        if ((code & KEY_DIR_2) == 0 && speed != 0)//240224
	        {
		        code &= KEY_DIR_1;//240224
		        // For `chrSiz` above 1, `hit` and `atr` stay 0, so the tests below let the move
		        // through.
		        if (chrSiz > 1)//キャラの大きさに応じて
		        {
		        }
		        else
		        {
			        /*キャラの当たり判定をする*/
			        x_ed = x;
			        y_ed = y;

			        if (app.gchr_move_muki[num] == 0)
			        {
				        x_ed = (Int16)(x + movesize);
			        }
			        else if (app.gchr_move_muki[num] == 3)
			        {
				        y_ed = (Int16)(y + movesize);
			        }
			        // `hit_chk` reads the attribute of the target cell. `get_muki_atr` then
			        // extracts the 4-bit field that applies to the direction of travel.
			        hit = hit_chk(app, x, y, 0, 0);//ヒット情報をもらう
			        atr = get_muki_atr(app, hit, app.gchr_move_muki[num]);//マップデータから事件属性を取得

			        // While `scr_flg[KEY_DIR_23]` is set, the player is checked against the raw
			        // map values instead. Setting `hit` to 85 turns on the bits that the `(hit &
			        // 85)` test below treats as blocking.
			        if (num == app.plyIdx && app.scr_flg[KEY_DIR_23] != 0)//240224
			        {
				        // In state 1 the move is allowed only if the target holds no character, or
				        // a character of type 2, 11 or `KEY_DIR_SC_UP`, and its map value lies in
				        // `KEY_DIR_ASTER`..136.
				        if (app.scr_flg[KEY_DIR_23] == 1)
				        {
					        int chr = chr_idx_search(app, app.plyIdx, x, y, 0);//240224

					        if (chr == -1 || app.gchr_char_type[chr] == 2 || app.gchr_char_type[chr] == 11 || app.gchr_char_type[chr] == KEY_DIR_SC_UP) {//240218
						        hit = hit_chk2(app, x, y, 0, 0);
						        if (hit >= KEY_DIR_ASTER && hit <= 136) {
							        hit = atr = 0;
						        } else {
							        hit = 85;
						        }
					        }
					        else
					        {
						        hit = 85;
					        }
				        }
				        else
				        {
					        // In the other states, only map value 60 blocks.
					        hit = hit_chk2(app, x, y, 0, 0);
					        if (hit >= 60 && hit <= 60)//240216
					        {
						        hit = 85;
					        }
					        else
					        {
						        hit = atr = 0;
					        }
				        }
			        }
			        /*キャラの当たり判定をする*/
			        if (app.gchr_char_type[num] == 1 && ( hit & (32 + 8 + 128 + 2) ) == 0)//240221
			        {
				        i = chr_idx_search(app, num, x, y, 0);//240109
				        if (i == SYS_KEY_BUTTON_ON || (i != -1 && (app.gchr_char_type[i] == 2 || app.gchr_char_type[i] == KEY_DIR_SC_UP)))
				        {//240224
					        hit |= 170;
				        }
			        }
		        }


		        // A move gets this far when the direction field has neither bit 2 nor bit 8, or
		        // when the move is script-driven (`run_scr` passes `flg` 2), or when the mover is
		        // of type 2, 9, 11 or `KEY_DIR_SC_UP`.
		        if ( ( atr & 10 ) == 0 ||
			        flg == 2 ||
			        app.gchr_char_type[num] == 2 ||
			        app.gchr_char_type[num] == 9 ||
			        app.gchr_char_type[num] == 11 ||
			        app.gchr_char_type[num] == KEY_DIR_SC_UP)//240224
		        {
			        // The cell must also lack bits 1, 4, 16 and 64. Flag bit 262144 lets the
			        // character ignore the cell bits.
			        if ((hit & 85) == 0 || (app.gchr_flg[num] & 262144) != 0)//240223
			        {

				        // `hit_chk` returns this value when the target lies off the map, so the
				        // character neither moves nor counts a blocked step.
				        if (hit == SYS_KEY_BUTTON_ON)
				        {
					        return;
				        }
				        else
				        {
					        if (num == app.plyIdx)
					        {
						        // Bit 2 marks that a move started, and `gchr_move_add` adds bit 4
						        // on arrival. `run_scr` compares the whole value with 7.
						        app.player_walk_end_flg |= 2;
					        }

					        // Only the target is set here; the visible position catches up through
					        // `gchr_move_add`.
					        app.gchr_old_move[num] = code;/*最後に動いた方向を記録*/
					        app.gchr_object_x[num] = x;
					        app.gchr_object_y[num] = y;
					        if (app.gchr_char_type[num] != 2 && app.gchr_char_type[num] != 11 && app.gchr_char_type[num] != KEY_DIR_SC_UP)//240224
					        {
						        // This reserves the footprint at the target so other movers see it
						        // occupied. Types 2, 11 and `KEY_DIR_SC_UP` never write
						        // footprints.
						        set_hit_atr(app, app.gchr_object_x[num],
							        app.gchr_object_y[num], app.gchr_atr_size_x[num],
							        app.gchr_atr_size_y[num], true); 
					        }

					        // The first step is taken at once rather than on the next frame.
					        gchr_move_add(app, num);

					        // The encounter check runs only if this first step already reached the
					        // target, for example when `speed` is at least `movesize`, and
					        // `mov_yuka_chk` reports 0.
					        if (num == app.plyIdx && app.gchr_x[num] == app.gchr_object_x[num]
						        && app.gchr_y[num] == app.gchr_object_y[num] && mov_yuka_chk(app, app.plyIdx) == 0)//240224
					        {
						        encounter_chk(app);
					        }
				        }
			        }
			        else
			        {
				        // A blocked move counts a failed step, capped at 80. For the player it
				        // also clears the held key and ends a warp walk.
				        if (app.gchr_stp_cnt[num] < 80)
				        {
					        app.gchr_stp_cnt[num]++;
				        }

				        if (num == app.plyIdx)
				        {
					        app.movKey = 0;
					        if (app.worpWalk != 0)//240224
					        {
						        app.worpWalk = 1;
						        app.player_walk_end_flg |= 4;
					        }
				        }
			        }
		        }
		        else
		        {
			        // The direction field blocked the move. Only living characters count the step,
			        // and only the player can push.
			        if (app.gchr_hp[num] > 0)//240224
			        {
				        if (app.gchr_stp_cnt[num] < 80)
				        {
					        app.gchr_stp_cnt[num]++;
				        }

				        if (num == app.plyIdx)
				        {
					        app.movKey = 0;
					        // Mode 1 looks one 60-unit cell ahead of the player's facing for a
					        // character standing on a cell with bit 2, 8, 32 or 128 set.
					        chrFnd = talk_chk(app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx],
						        app.gchr_muki[app.plyIdx], 1);

					        // Pushing needs player flag bits 64 and 128 clear. A living type-1
					        // target is never pushed; a type-4 target is pushed only when its own
					        // facing is nonzero.
					        if (chrFnd != -1 && (app.gchr_flg[app.plyIdx] & 192) == 0)//240224
					        {
						        if (app.gchr_char_type[chrFnd] == 1 && app.gchr_hp[chrFnd] > 0)
						        {
						        }
						        else
						        {
							        if (app.gchr_char_type[chrFnd] == 4 && app.gchr_muki[chrFnd] != 0)
							        {

								        // Sum of the axis distances. A value of 60 or less means
								        // the two are in neighbouring cells; a diagonal neighbour
								        // (60 + 60 = 120) fails.
								        old_x = ( Int16 )(app.gchr_x[chrFnd] - app.gchr_x[app.plyIdx]);
								        if (old_x < 0)
								        {
									        old_x *= -1;
								        }
								        old_y = ( Int16 )(app.gchr_y[chrFnd] - app.gchr_y[app.plyIdx]);
								        if (old_y < 0)
								        {
									        old_y *= -1;
								        }
								        old_x += old_y;
								        if (old_x <= 60)
								        {
									        // Both the player's next cell and the pushed
									        // character's next cell are taken one cell along
									        // `code`. The push happens only if the cell beyond the
									        // pushed character reads 0.
									        Int16 plyNextX = muki_pos_get(app, 0,
											        app.gchr_x[app.plyIdx],
											        code, 60);
									        Int16 plyNextY = muki_pos_get(app, 1,
										        app.gchr_y[app.plyIdx],
										        code, 60);

									        x = muki_pos_get(app, 0,
											        app.gchr_x[chrFnd],
											        code, 60);
									        y = muki_pos_get(app, 1,
										        app.gchr_y[chrFnd],
										        code, 60);

									        hit = hit_chk(app, x, y, 0, 0);
									        if (hit == 0)//240224
									        {
										        app.player_walk_end_flg |= 2;

										        app.gchr_old_move[num] = code;/*最後に動いた方向を記録*/
										        app.gchr_object_x[num] = plyNextX;
										        app.gchr_object_y[num] = plyNextY;
										        set_hit_atr(app, app.gchr_object_x[num],
											        app.gchr_object_y[num], app.gchr_atr_size_x[num],
											        app.gchr_atr_size_y[num], true);

										        // `think_cnt` 1 makes `gchr_move_add` skip one call
										        // for `pshChr`, so the pushed character starts
										        // moving a frame later.
										        app.gchr_think_cnt[num] = 1;

										        app.pshChr = chrFnd;
										        app.gchr_think_cnt[app.pshChr] = 1;
										        // The speed is one cell divided by `cel_move_cnt`;
										        // if that were 6, the character would move 10 units
										        // per step and finish in 6 steps.
										        app.gchr_spd[app.pshChr] = ( Int16 )((sbyte)60 / cel_move_cnt);
										        app.gchr_ang[app.pshChr] = 0;
										        app.gchr_old_move[app.pshChr] = code;/*最後に動いた方向を記録*/
										        app.gchr_object_x[app.pshChr] = x;
										        app.gchr_object_y[app.pshChr] = y;
										        // The pushed character's footprint uses the player's
										        // footprint size, `gchr_atr_size_x/y[num]`.
										        set_hit_atr(app, app.gchr_object_x[app.pshChr],
											        app.gchr_object_y[app.pshChr], app.gchr_atr_size_x[num],
											        app.gchr_atr_size_y[num], true);
									        }
								        }
							        }
						        }
					        }
				        }
			        }
		        }
	        }
        }

        //001BB8D0
        private int gchr_move_add( GameLib app,  int num )
        {
	        // Returns 255 while the character is still travelling or held, and 2 once it stands on
	        // its target.
	        Int16 xb,yb;
	        Int16 xp,yp;
	        int i = 2;//240224

	        // While the pushed character has a pending think count, one count is used up and the
	        // character does not move.
	        if (app.pshChr == num && app.gchr_think_cnt[num] != 0)
	        {
		        app.gchr_think_cnt[num]--;
		        return 255;
	        }

	        //移動距離計算
	        xb = xp = ( Int16 )(app.gchr_object_x[num] - app.gchr_x[num]);
	        yb = yp = ( Int16 )(app.gchr_object_y[num] - app.gchr_y[num]);

	        if (xp < 0)
	        {
		        xp *= -1;
	        }

	        if (yp < 0)
	        {
		        yp *= -1;
	        }

	        if (xp > app.gchr_spd[num])
	        {
		        xp = app.gchr_spd[num];
	        }

	        if (yp > app.gchr_spd[num])//240219
	        {
		        yp = app.gchr_spd[num];
	        }

	        if (xb < 0)//240224
	        {
		        xp *= -1;
	        }

	        if (yb < 0)
	        {
		        yp *= -1;
	        }

	        app.gchr_x[num] += xp;
	        app.gchr_y[num] += yp;

	        // `gctrl_play_pos_set` runs after every step, before the arrival test.
	        gctrl_play_pos_set(app, num);

	        if (app.gchr_x[num] != app.gchr_object_x[num]
		        || app.gchr_y[num] != app.gchr_object_y[num])
	        {
		        i = 255;//240224
	        }

	        // On arrival the player's walk flag gets bit 4; with bit 2 from `gchr_move`, that
	        // completes the mask `run_scr` checks.
	        if (i == 2)//240224
	        {
		        if (num == app.plyIdx)
		        {
			        app.player_walk_end_flg |= 4;
		        }
		        else
		        {
			        if (app.gchr_char_type[num] == 4)
			        {
			        }

		        }

	        }
	        return i;//240224
        }

        /// <summary>
        /// Each cell attribute packs edge bits for the four directions. Direction 3 takes bits 0-3
        /// and direction 1 takes bits 4-7. Direction 0 combines bits 0-1 with bits 4-5 moved down
        /// to 2-3. Direction 2 combines bits 2-3 moved to 0-1 with bits 6-7 moved to 2-3. For
        /// example, hit 0x30 with direction 0 gives 12. Any other direction gives 0. Callers then
        /// test bits 1 and 3 (mask 10).
        /// </summary>
        private int get_muki_atr( GameLib app,  int hit,  int muki )
        {
	        int atr = 0;//240224
	        switch (muki)
	        {
		        case 0:
			        atr = (hit >> 2) & (4 + 8) | (hit & (1 + 2));
			        break;
		        case 1:
			        atr = (hit >> 4) & (1 + 2 + 4 + 8);
			        break;
		        case 2:
			        atr = ((hit >> 4) & (4 + 8)) | ((hit >> 2) & (1 + 2));
			        break;
		        case 3:
			        atr = hit & (1 + 2 + 4 + 8);
			        break;
	        }
	        return atr;
        }

        //001BBD20
        private void set_hit_atr( GameLib app,  Int16 x,  Int16 y,  int sizX,  int sizY,  bool flg )
        {
        }

        //001BBEC0
        private int hit_chk2( GameLib app,  Int16 x,  Int16 y,  sbyte muki,  Int16 chrDis )
        {
	        //仮想チップの判定
	        x = muki_pos_get(app, 0, ( Int16 )(x / app.map_cel_size), muki, ( Int16 )(chrDis / app.map_cel_size));
	        // Pixel coordinates become map cells of `map_cel_size`, then move `chrDis` cells
	        // toward `muki`. Division truncates toward zero, so small negative coordinates land in
	        // cell 0.
	        y = muki_pos_get(app, 1, ( Int16 )(y / app.map_cel_size), muki, ( Int16 )(chrDis / app.map_cel_size));

	        // `hitX`/`hitY` keep the pixel origin of the checked cell for later callers.
	        app.hitX = ( Int16 )(x * app.map_cel_size);
	        app.hitY = ( Int16 )(y * app.map_cel_size);

	        // Off-map cells read as 255. Cells on the map return the low byte of `map_data`, which
	        // is indexed `[x][y]`.
	        if (x < 0 || x >= app.map_size_x || y < 0 || y >= app.map_size_y)
	        {
		        return (255);
	        }
	        else
	        {
		         return (app.map_data[x][y] & 0xff);
	        }
        }

        //001BBF70
        private int hit_chk( GameLib app,  Int16 x,  Int16 y,  sbyte muki,  Int16 chrDis )
        {
	        //仮想チップの判定
	        x = muki_pos_get(app, 0, ( Int16 )(x / 60), muki, ( Int16 )(chrDis / 60));
	        // Same as `hit_chk2`, but with fixed 60-unit cells on a grid twice `map_size` in each
	        // axis.
	        y = muki_pos_get(app, 1, ( Int16 )(y / 60), muki, ( Int16 )(chrDis / 60));

	        app.hitX = ( Int16 )(x * 60);
	        app.hitY = ( Int16 )(y * 60);

	        // Off-grid cells return `SYS_KEY_BUTTON_ON`, the value `gchr_move` treats as "do not
	        // move and do not count a step".
	        if (x < 0 || x >= app.map_size_x * 2 || y < 0 || y >= app.map_size_y * 2)
	        {
		        return (SYS_KEY_BUTTON_ON);
	        }
	        else
	        {
		         int atr = get_atr_data(app, x * 60, y * 60);
                return (atr);
	        }
        }

        //001BC540
        private Int16 get_atr_data( GameLib app, int x, int y )
        {
            return 0;
        }

        //001BC370
        private int map_ptn_chk( GameLib app,  int x,  int y,  int size_x,  int size_y,  int ptn,  int mode )
        {
	        Int16 i,j;
	        // `x` and `y` become cell indices, and the loops run over `size*2` cells from there.
	        x /= app.map_cel_size;
	        y /= app.map_cel_size;

	        // Mode 0 steps x by 2 and y by 1, so size 1 by 1 checks cells (x,y) and (x,y+1). The
	        // other mode steps both axes by 2 and checks only (x,y) for that size.
	        if (mode == 0)
	        {
		        for (i = 0; i < size_x * 2; i += 2)
		        {
			        for (j = 0; j < size_y * 2; j++)
			        {
				        if ((app.map_data[x + i][y + j] & 0xff) == ptn)
				        {
					        return 1;
				        }
			        }
		        }
	        }
	        else
	        {
		        for (i = 0; i < size_x * 2; i += 2)
		        {
			        for (j = 0; j < size_y * 2; j += 2)
			        {
				        if ((app.map_data[x + i][y + j] & 0xff) == ptn)
				        {
					        return 1;
				        }
			        }
		        }
	        }
	        // Reached only when no checked cell's low byte equals `ptn`.
	        return 0;
        }

        private int talk_chk( GameLib app,  Int16 x,  Int16 y,  sbyte muki,  int mode )
        {
	        // Modes 0 and 3 check the given position; every other mode first moves one 60-unit
	        // cell toward `muki`.
	        switch (mode)
	        {
		        case 0:
		        case 3:
			        break;
		        default:
			        x = muki_pos_get(app, 0, x, muki, 60);
			        y = muki_pos_get(app, 1, y, muki, 60);
			        break;
	        }

	        int hit = hit_chk(app, x, y, 0, 0);

            switch (mode)//240224
	        {
		        case 0:
		        case 3:
		        case 5:
			        break;
		        default:
			        // Except in modes 0, 3 and 5, the cell must have bit 2, 8, 32 or 128 set, or
			        // no character is looked for.
			        if ((hit & (32 + 128 + 8 + 2)) == 0)//240224
			        {
				        return -1;
			        }
			        break;
	        }
	        int chrFnd = chr_idx_search(app, app.plyIdx, x, y, mode);

            if (chrFnd != -1)//240224
	        {
		        // Types 2, 11, 9 and `KEY_DIR_SC_UP` count as blocking. Modes 0 and 3 return only
		        // blocking characters; the other modes return only non-blocking ones.
		        bool block = app.gchr_char_type[chrFnd] == 2
			        || app.gchr_char_type[chrFnd] == 11
			        || app.gchr_char_type[chrFnd] == 9
			        || app.gchr_char_type[chrFnd] == KEY_DIR_SC_UP;
		        switch (mode)
		        {
			        case 0:
			        case 3:
				        if (block)
				        {
					        return chrFnd;
				        }
				        break;
			        default:
				        if (!block)
				        {
					        return chrFnd;
				        }
				        break;
		        }
	        }
	        return -1;
        }

        //001BCAF0
        private bool worp_hani_chk( GameLib app,  int x,  int y,  int i )
        {
	        int work1,work2;

	        // The warp's origin minus the position must lie strictly between -24 and `KEY_DIR_10`
	        // on both axes.
	        work1 = app.worp_x[i] - x;
	        work2 = app.worp_y[i] - y;
	        if (work1 > -24 && work1 < KEY_DIR_10 && work2 > -24 && work2 < KEY_DIR_10)//240218
	        {
		        return true;
	        }
	        return false;
        }

        //001BC9E0
        //240224
        private int worp_hit_chk(GameLib app,  int num,  Int16 x,  Int16 y,  int mode )
        {
	        // Characters that are neither the player nor type 1, and the player while
	        // `scr_flg[KEY_DIR_23]` is set, never trigger warps. In that case the warp character's
	        // flag is set to `KEY_DIR_3`.
	        if ((num != app.plyIdx && app.gchr_char_type[num] != 1)
		        || (num == app.plyIdx && app.scr_flg[KEY_DIR_23] != 0))//240224
	        {
		        app.gchr_flg[app.worp_chr_idx] = KEY_DIR_3;
		        return -1;
	        }

	        for (int i = 0; i < app.worp_chr_cnt; i++)
	        {
		        if (app.worp_flg[i] != 0)
		        {
			        // A warp is hit when the mover's footprint lies wholly inside the active
			        // warp's box. In mode 1, being near the warp's origin (`worp_hani_chk`) also
			        // counts.
			        if ((x >= app.worp_x[i]
				        && (x + app.gchr_atr_size_x[num]) <= (app.worp_x[i] + app.worp_atr_size_x[i])
				        && y >= app.worp_y[i]

				        && (y + app.gchr_atr_size_y[num]) <= (app.worp_y[i] + app.worp_atr_size_y[i]))
				        || (mode == 1 && worp_hani_chk(app, x, y, i)))
			        {
				        // Type 1 gets the warp index itself. Any other mover gets the warp
				        // character's slot, and the warp index is kept in `worp_hit_idx` for
				        // `worp_hit_para_set`.
				        if (app.gchr_char_type[num] == 1)
				        {
					        return i;
				        }

				        app.worp_hit_idx = i;
				        return app.worp_chr_idx;
			        }
		        }
	        }
	        return -1;
        }

        //001BCB10
        private void worp_hit_para_set( GameLib app)
        {
	        // Needs `worp_hit_idx` set by a prior `worp_hit_chk` hit.
	        int work = app.worp_hit_idx;

	        app.gchr_flg[app.worp_chr_idx] = 1;
	        // Every position array of the warp character is set to the warp origin, so it has no
	        // travel left and its old and target footprints match.
	        app.gchr_make_x[app.worp_chr_idx] = app.gchr_old_x[app.worp_chr_idx]
		        = app.gchr_object_x[app.worp_chr_idx]
		        = app.gchr_x[app.worp_chr_idx]
		        = app.worp_x[work];
	        app.gchr_make_y[app.worp_chr_idx] = app.gchr_old_y[app.worp_chr_idx]
		        = app.gchr_object_y[app.worp_chr_idx]
		        = app.gchr_y[app.worp_chr_idx]
		        = app.worp_y[work];
	        app.gchr_muki[app.worp_chr_idx] = app.worp_muki[work];
	        app.gchr_atr_size_x[app.worp_chr_idx] = app.worp_atr_size_x[work];
	        app.gchr_atr_size_y[app.worp_chr_idx] = app.worp_atr_size_y[work];

	        app.worp_snd_flg = 1;
	        // The warp's parameters are copied into `makParDat`, and `makParCnt` gives how many
	        // are valid.
	        app.makParCnt = app.worp_para_cnt[work];
	        int i;
	        for (i = 0; i < app.makParCnt; i++)
	        {
		        app.makParDat[i] = app.worp_para[work][i];
	        }

	        // The stored map name is one above the value kept in `scr_hensu[421]`; 0 means no
	        // name. The copy into `scr_hensu[1275]` happens only for values from 1 up to
	        // `KEY_DIR_SC_UP`.
	        if (app.worp_map_name[work] > 0)
	        {
		        app.scr_hensu[421] = ( Int16 )(app.worp_map_name[work] - 1);
		        if (app.scr_hensu[421] <= KEY_DIR_SC_UP || app.scr_hensu[421] == KEY_DIR_SC_UP)
		        {
			        if (app.scr_hensu[421] > 0)
			        {
				        app.scr_hensu[1275] = app.scr_hensu[421];//240224
			        }
		        }
	        }

	        // The warp's bit number is recorded, and its bit in the `scr_hensu` bitfield at 473 is
	        // set only if it is still clear.
	        if (app.worp_bit_num[work] > 0)
	        {
		        app.scr_hensu[429] = app.worp_bit_num[work];

		        if (sint_bit_get(app, app.scr_hensu, 473, 3, app.worp_bit_num[work]) == 0)
		        {
			        sint_bit_set(app, app.scr_hensu, 473, 3, app.worp_bit_num[work], 1);
		        }
	        }
        }

        //001BBA00
        private void worp_chr_clr( GameLib app)
        {
	        // Only slots 1 through 189 are flagged.
	        if (app.worp_chr_idx > 0 && app.worp_chr_idx < 190)
	        {
		        app.gchr_flg[app.worp_chr_idx] |= KEY_DIR_2;
	        }
        }

        //001BB170
        private int chr_idx_search( GameLib app,  int my,  Int16 x,  Int16 y,  int mode )
        {
	        int start,increment,end,i,siz;
	        int hitCheck = -1;
	        // Modes 0 and 4 check warp zones first. A type-1 searcher on a warp gets
	        // `SYS_KEY_BUTTON_ON`, which `gchr_move` treats as blocked.
	        if (mode == 0 || mode == 4)
	        {
		        hitCheck = worp_hit_chk(app, my, x, y, 0);
		        if (hitCheck >= 0 && app.gchr_char_type[my] == 1)
		        {
			        return (SYS_KEY_BUTTON_ON);
		        }
	        }

	        // Modes 0, 3 and 4 scan from the last character down, and the others scan up from 0.
	        // When more than one character matches, the scan order decides which is returned.
	        switch (mode)
	        {
		        case 0:
		        case 3:
			        start = app.eveChrCnt - 1;
			        increment = -1;
			        end = -1;
			        break;
		        default:
			        if (mode != 4)
			        {
				        start = 0;
				        increment = 1;
				        end = app.eveChrCnt;
				        break;
			        }
			        start = app.eveChrCnt - 1;
			        increment = -1;
			        end = -1;
			        break;
	        }
	        do
	        {
		        bool inside = false;
		        if (mode <= 1 || mode == 3 || mode == 4)
		        {
			        // A warp hit for a non-type-1 searcher is returned when the scan reaches the
			        // warp character's slot. `worp_hit_para_set` runs except in mode 4 or when
			        // that slot is already `ply_atr_now_eve`.
			        if (hitCheck >= 0 && start == hitCheck)
			        {
				        if (mode != 4 && hitCheck != app.ply_atr_now_eve)
				        {
					        worp_hit_para_set(app);
				        }
				        return hitCheck;
			        }

                        // Modes 0, 1, 3 and 4 require the searcher's footprint at (x,y) to fit
                        // wholly inside the candidate's target footprint.
                        inside = (x >= app.gchr_object_x[start] && x + app.gchr_atr_size_x[my] <= app.gchr_object_x[start] + app.gchr_atr_size_x[start] &&
				        y >= app.gchr_object_y[start] && y + app.gchr_atr_size_y[my] <= app.gchr_object_y[start] + app.gchr_atr_size_y[start]);
		        }
		        else
		        {
			        // Other modes compare points offset by `KEY_DIR_16` and accept a `sub_dis_get`
			        // distance under 60.
			        siz = sub_dis_get(app, x + KEY_DIR_16, y + KEY_DIR_16,
				        app.gchr_x[start] + KEY_DIR_16, app.gchr_y[start] + KEY_DIR_16);
			        if (siz < 60)
			        {
				        inside = true;
			        }
		        }
		        // The searcher itself, characters failing `gchr_chk_life`, and those with flag
		        // `KEY_DIR_18` are skipped.
		        if (start != my && gchr_chk_life(app, start) && (app.gchr_flg[start] & KEY_DIR_18) == 0)//240224
		        {
			        if (inside)
			        {
				        return start;
			        }
		        }
		        start += increment;
	        }
	        while (start != end);
	        return -1;
        }

        //001BCB00
        private Int16 muki_pos_get( GameLib app,  int cod,  Int16 pos,  sbyte muki,  int size )
        {
	        // Odd directions move the y axis (`cod` 1) and even directions move x (`cod` 0).
	        // `(muki+1)&2` is 0 for directions 0 and 3, which add, and 2 for directions 1 and 2,
	        // which subtract. For example, direction 1 with `cod` 1, pos 120 and size 60 gives 60.
	        if ((muki & 1) == cod)
	        {
		        if (((muki + 1) & 2) == 0)
		        {
			        pos += ( Int16 )size;
		        }
		        else
		        {
			        pos -= ( Int16 )size;
		        }
	        }
	        return (pos);
        }

        //240224
        private void run_scr( GameLib app )
        {
	        int i;

	        // The script step runs before anything else, so its results apply in the same frame.
	        run_scr_work_clr(app);
	        scr_go(app, 0);
	        if (app.eveChrCnt == 0)
	        {
		        return;
	        }

	        // While an effect wait is running, only the effect advances. Phase 2 moves it on to
	        // phase 3.
	        if (app.efe_wait_pha != 0)
	        {
		        if (app.efe_wait_pha == 2)
		        {
			        efe_wait_set(app, 3);
		        }
		        disp_efe_ctrl(app);
		        app.map_rewrite_flg = 1;
		        return;
	        }

	        // Conveyor and ice floors push characters only when no message is showing and no menu
	        // is open.
	        if (app.scr_msg_idx == -1 && app.scr_msg_wait == 0 && app.mnuFlg == 0)
	        {
		        jidou_yuka_mov_chk(app);
		        ice_yuka_mov_chk(app);
		        if (app.scr_flg[177] == 3)
		        {
			        app.scr_flg[177] = 0;
		        }
	        }

	        // A pending NPC event is handed to the script variables only when the player stands on
	        // its target, no script event is running (`scr_hensu[251]` is 0), and the walk flag is
	        // not 7.
	        if (app.npc_eve_req != -1 && app.scr_hensu[251] == 0 && app.player_walk_end_flg != 7
		        && app.gchr_x[app.plyIdx] == app.gchr_object_x[app.plyIdx]
		        && app.gchr_y[app.plyIdx] == app.gchr_object_y[app.plyIdx])
	        {
		        app.scr_hensu[254] = 0;
		        app.scr_hensu[261] = 200;
		        app.scr_hensu[262] = ( Int16 )app.npc_eve_req;
		        app.scr_hensu[251] = 4;
		        app.scr_flg[KEY_DIR_22] = 1;
		        app.npc_eve_req = -1;
	        }

	        fukidasi_ctrl(app, 100);

	        // A script lock or an open menu resets route control, the zoom target and the player's
	        // next position.
	        if (Scr_lock_chk(app) || app.mnuFlg != 0)
	        {
		        GSYS.route_ctrl_init(1);
		        zoom_tx = zoom_ty = -1;
		        ply_next_pos_init(app);
	        }

	        if (!Scr_lock_chk(app))
	        {
		        if (app.encounter_init_flg != 0)
		        {
			        if (app.map_emy_flg != 0)
			        {
				        encounter_init(app);
			        }
			        app.encounter_init_flg = 0;
		        }

		        // With a menu open, the counters of active characters without `KEY_DIR_SHARP`
		        // still advance, but nothing moves. Control then goes to `menu_ctrl`.
		        if (app.mnuFlg != 0)
		        {
			        for (i = 0; i < app.eveChrCnt; i++)
			        {
				        if (app.gchr_flg[i] != 0 && (app.gchr_flg[i] & KEY_DIR_SHARP) == 0)
				        {
					        gchr_cnt_ctrl(app, i);
				        }
			        }
			        if (app.mnuFlg == KEY_DIR_18)
			        {
				        app.map_rewrite_flg = 1;
			        }
			        menu_ctrl(app);
			        return;
		        }

		        // A map effect runs until `disp_efe_ctrl` sets bit 128 of `efe_draw_flg`. On that
		        // frame, effect mode 1 switches `gamPha` and the effect state is cleared.
		        if (app.scr_msg_wait == 0 && app.efe_draw_flg != 0 && (app.efe_draw_flg & 128) == 0)
		        {
			        disp_efe_ctrl(app);
			        app.map_rewrite_flg = 1;
			        app.cptDrw &= ~8;
			        if ((app.efe_draw_flg & 128) != 0)
			        {
				        switch (app.map_effect_mode)
				        {
					        case 1:
						        app.gamPha = KEY_DIR_18;
						        break;
					        case 2:
						        break;
				        }
				        app.map_effect_mode = 0;
				        app.efe_draw_flg = 0;
			        }
			        return;
		        }

		        // A nonzero `scr_hensu[462]` selects a shop, and the shop screen replaces the
		        // player update.
		        if (app.scr_hensu[462] != 0)
		        {
			        if (app.shop_sel_flg < KEY_DIR_7)
			        {
				        app.sftKeyChg = 3;
			        }
			        select_shop_item(app, app.scr_hensu[462]);
			        return;
		        }

		        gctrl_player_main(app);
		        if (app.scr_msg_wait != 0)
		        {
			        ply_next_pos_init(app);
		        }
	        }
	        else
	        {
		        ply_next_pos_init(app);
		        if (app.scr_hensu[460] <= 0)
		        {
			        shared_data.key_spr_not_draw = 0;
		        }
	        }

	        if (app.mnuFlg != 0)
	        {
		        return;
	        }

	        int think;
	        app.map_rewrite_flg = 1;
	        bool lockFlg = Scr_lock_chk(app);
	        view_scrl_ctrl(app);

	        // Each active character either thinks or takes the next movement from its script. A
	        // script move gives either an absolute target or a direction passed to `gchr_move`
	        // with `flg` 2, which ignores the direction field.
	        for (i = 0; i < app.eveChrCnt; i++)
	        {
		        if (app.gchr_flg[i] != 0)
		        {
			        think = 0;
			        // The player thinks only while the script is locked or `move_play_chk` allows
			        // it; other characters always reach the think step.
			        if (i != app.plyIdx || lockFlg || move_play_chk(app, i))
			        {
				        think = 1;
				        if (move_char_chk(app, i) || (app.scr_msg_idx == -1 && app.scr_msg_wait == 0))
				        {
					        think = gchr_think(app, i, 0);
					        if (i == app.plyIdx)
					        {
						        app.map_rewrite_flg = 1;
					        }
				        }
			        }

			        if (think == 0 && chr_mov_code_get(app, i))
			        {
				        if (app.chr_mov_x != -1 && app.chr_mov_y != -1)
				        {
					        app.gchr_object_x[i] = app.chr_mov_x;
					        app.gchr_object_y[i] = app.chr_mov_y;
					        app.gchr_spd[i] = app.chr_mov_spd;
				        }
				        else
				        {
					        gchr_move(app, i, app.chr_mov_cod, app.chr_mov_dis, 2, app.chr_mov_spd, 1);
				        }
				        if (i == app.plyIdx && app.scr_hensu[254] == KEY_DIR_27)
				        {
					        fairy_move_chk(app, app.chr_mov_spd, app.chr_mov_dis);
				        }
			        }

			        // The old footprint is cleared before `gchr_cnt_ctrl` and the target footprint
			        // is set after it, so the hit map follows each character's current target.
			        if ((app.gchr_flg[i] & KEY_DIR_SHARP) == 0)
			        {
				        if (app.gchr_char_type[i] != 2 && app.gchr_char_type[i] != 11 && app.gchr_char_type[i] != KEY_DIR_SC_UP)
				        {
					        set_hit_atr(app, app.gchr_old_x[i], app.gchr_old_y[i],
						        app.gchr_atr_size_x[i], app.gchr_atr_size_y[i], false);
				        }

				        gchr_cnt_ctrl(app, i);

				        if (app.gchr_char_type[i] != 2 && app.gchr_char_type[i] != 11 && app.gchr_char_type[i] != KEY_DIR_SC_UP
					        && (app.gchr_flg[i] & KEY_DIR_SHARP) == 0)
				        {
					        // A footprint is re-marked if `scr_flg[KEY_DIR_1]` is set, the
					        // character lacks flag bit 8, or it still has hp.
					        if (app.scr_flg[KEY_DIR_1] != 0 || (app.gchr_flg[i] & 8) == 0 || app.gchr_hp[i] > 0)
					        {
						        set_hit_atr(app, app.gchr_object_x[i], app.gchr_object_y[i],
							        app.gchr_atr_size_x[i], app.gchr_atr_size_y[i], true);
					        }
				        }
			        }
			        // Remembering the target here lets the next frame clear exactly the footprint
			        // set now.
			        app.gchr_old_x[i] = app.gchr_object_x[i];
			        app.gchr_old_y[i] = app.gchr_object_y[i];
		        }
	        }
	        fairy_ctrl(app);
        }
        private bool tnk_act_chk( GameLib app,  int num )
        {
	        bool chk = false;

	        // The action counter counts down once per call, stopping at 0.
	        if (app.gchr_act_cnt[num] != 0)
	        {
		        app.gchr_act_cnt[num]--;
	        }

	        // With flag bit 16384 a character at 0 hp never acts. Flag bit 8192 makes the
	        // character act on every call; otherwise it acts when the counter is 0 and no script
	        // lock is active.
	        if ((app.gchr_flg[num] & 16384) != 0 && app.gchr_hp[num] == 0)
	        {
		        return chk;
	        }

	        if ((app.gchr_flg[num] & 8192) != 0 || (app.gchr_act_cnt[num] == 0 && !Scr_lock_chk(app)))
	        {
		        chk = true;
	        }

	        return chk;
        }


        //001C0870
        private void char_disp_sub( GameLib app)
        {
	        int i = 0;//240224

	        for (int num = app.eveChrCnt - 1; num >= 0; num--)
	        {
		        // Draws only the player, and only while `scr_flg[KEY_DIR_23]` is 2, which is the
		        // case `char_disp` skips.
		        if (num == app.plyIdx && app.scr_flg[KEY_DIR_23] == 2)
		        {
			        if (gchr_chk_life(app, num) && chk_scr_area(app, num, app.gchr_x[num], app.gchr_y[num], 0, 0))
			        {
				        gchr_disp(app,num);
			        }

		        }
	        }
        }

        //001C0920
        private void char_disp_sub2( GameLib app)
        {
	        int i;

	        for (int num = app.eveChrCnt - 1; num >= 0; num--)
	        {
		        // Draws the `KEY_DIR_1` type characters that `char_disp` leaves out.
		        if (app.gchr_char_type[num] == KEY_DIR_1 && gchr_chk_life(app,num) 
			        && chk_scr_area(app, num, app.gchr_x[num], app.gchr_y[num], 0, 0))
		        {
			        gchr_disp(app, num);
		        }
	        }
        }

        //001682E0
        private void chara_worp( GameLib app,  Int16 chipx,  Int16 chipy,  sbyte muki )
        {
	        // `q_save_flg` is set whenever `scr_hensu[422]` is 0, before the effect check.
	        if (app.scr_hensu[422] == 0)
	        {
		        app.q_save_flg = true;
	        }

	        // During effect wait phase 1 the destination is only stored, and the warp is not
	        // carried out on this call.
	        if (app.efe_wait_pha == 1)
	        {
		        app.efe_wait_worp_x = chipx;
		        app.efe_wait_worp_y = chipy;
		        app.efe_wait_worp_muki = muki;
		        return;
	        }

	        gctrl_chara_worp(app, app.plyIdx, chipx, chipy, muki);
	        ply_next_pos_init(app);
	        fairy_init(app);
	        app.scr_flg[KEY_DIR_14] = KEY_DIR_2;
        }

        //001BE4C0
        private void worp_pos_para_set( GameLib app)
        {
	        // Packs the player's spawn x, y and facing as three creation parameters.
	        app.makParCnt = 3;
	        app.makParDat[0] = app.gchr_make_x[app.plyIdx];
	        app.makParDat[1] = app.gchr_make_y[app.plyIdx];
	        app.makParDat[2] = app.gchr_make_muki[app.plyIdx];
        }

        //001BE060
        private void paint_scr( GameLib app)
        {
	        int i;
	        int[] view = { 1, 0 };
	        // With no characters loaded, the screen is filled with either all 24 colour bits set
	        // or 0, depending on `scr_flg[101]`.
	        if (app.eveChrCnt == 0)
	        {
		        if (app.scr_flg[101] == 2)
		        {
			        __setColor(app, (1 << 24) - 1);
		        }
		        else
		        {
			        __setColor(app, 0);
		        }
		        _fillRect(0, 0, 960, 640);
		        return;
	        }

	        gctrl_v2_ctrl_draw(app);

	        // If `msg_game_ctrl` returns 0, only the cockpit is drawn.
	        int mwc = msg_game_ctrl(app);

	        // The draw order is effects then cockpit, reversed while a menu is open so the cockpit
	        // draws first.
	        if (mwc != 0)
	        {
		        if (app.mnuFlg != 0)
		        {
			        view[0] = 0;
			        view[1] = 1;
		        }
		        for (i = 0; i < 2; i++)
		        {
			        if (view[i] == 0)
			        {
				        cock_disp(app);
			        }
			        else
			        {
				        efe_control();
				        shared_data.draw_3d_flg = 0;
				        draw_req_effect(0, 500);
				        draw_req_effect(3, 500); 
				        shared_data.draw_counter = 0;
			        }
		        }
	        }
	        else
	        {
		        cock_disp(app);
	        }
        }

        //001C08C0 
        private int rinsetu_chk( GameLib app,  int gchridx,  int size )
        {
	        // Returns `gchridx` when the player is within `size` on both axes, and 0 otherwise.
	        // `char_disp` reads 0 as "not adjacent".
	        int work = 0;

	        work = app.gchr_x[app.plyIdx] - app.gchr_x[gchridx];
	        if (work < 0)
	        {
		        work *= -1;
	        }
	        if (work > size)
	        {
		        return 0;
	        }
	        work = app.gchr_y[app.plyIdx] - app.gchr_y[gchridx];
	        if (work < 0)
	        {
		        work *= -1;
	        }
	        if (work > size)
	        {
		        return 0;
	        }
	        return gchridx;
        }

        private void char_disp( GameLib app)
        {
	        int i,j,k,l,ni,li;
	        // Holds one entry per sorted sprite. Fairies are stored as 9999 plus their index so
	        // they can share the array with character indices.
	        Int16[] charwork = new Int16[192 + 1];

	        j = 0;
	        gchr_rinsetu_idx = -1;

	        for (k = app.eveChrCnt - 1; k >= 0; k--)
	        {
		        // Characters are collected only if they are alive, on screen, and not of type
		        // `KEY_DIR_1`. The player is left out while `scr_flg[KEY_DIR_23]` is 2.
		        if (gchr_chk_life(app, k) && chk_scr_area(app, k, app.gchr_x[k], app.gchr_y[k], 0, 0)
			        && app.gchr_char_type[k] != KEY_DIR_1)
		        {
			        if (!(k == app.plyIdx && app.scr_flg[KEY_DIR_23] == 2))
			        {
				        switch (app.gchr_spc_type[k])
				        {
					        case 1:
						        if (rinsetu_chk(app, k, 60) != 0)//240224
						        {
							        gchr_rinsetu_idx = k;
						        }
						        break;
					        case 2:
						        goto case 1;
				        }
				        // Single-cell characters of ordinary types are depth-sorted. Larger ones
				        // and types 2, 11, 14 and `KEY_DIR_SC_UP` are drawn at once, under the
				        // sorted sprites.
				        if (app.gchr_atr_size_x[k] / 60 == 1 && app.gchr_char_type[k] != 2 &&
					        app.gchr_char_type[k] != KEY_DIR_SC_UP && app.gchr_char_type[k] != 11 
					        && app.gchr_char_type[k] != 14)
				        {
					        // When `scr_flg[74]` is set, each fairy with a place in `fairy_narabi`
					        // is queued just before the player.
					        if (k == app.plyIdx && app.scr_flg[74] != 0)//240115
					        {
						        for (i = 2; i >= 0; i--)
						        {//0:リジュア 1:セレネ 2:ルビー
							        if (app.fairy_narabi[i] >= 0)
							        {
								        charwork[j++] = ( Int16 )(9999 + i);
							        }
						        }
					        }
					        charwork[j++] = ( Int16 )k;
				        }
				        else
				        {
					        gchr_disp(app, k);//240224
				        }
			        }
		        }
	        }

	        // Bubble sort by ascending y. Entries with equal y keep their order, and those further
	        // down the screen are drawn later, on top.
	        for (i = 0; i < j - 1; i++)
	        {
		        for (l = j - 1; l > i; l--)//240224
		        {
			        if (charwork[l] >= 9999)
			        {
				        li = app.fairy_y[charwork[l] - 9999];
			        }
			        else
			        {
				        li = app.gchr_y[charwork[l]];
			        }
			        if (charwork[l - 1] >= 9999)
			        {
				        ni = app.fairy_y[charwork[l - 1] - 9999];
			        }
			        else
			        {
				        ni = app.gchr_y[charwork[l - 1]];
			        }
			        if (li < ni)
			        {
				        k = charwork[l];
				        charwork[l] = charwork[l - 1];
				        charwork[l - 1] = ( Int16 )k;
			        }
		        }
	        }

	        for (i = 0; i < j; i++)
	        {
		        if (charwork[i] >= 9999)
		        {
			        fairy_draw(app, charwork[i] - 9999);
		        }
		        else
		        {
			        gchr_disp(app,charwork[i]);
		        }
	        }
        }
}

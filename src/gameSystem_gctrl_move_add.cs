/*
 * Moves characters each frame across a map laid out in 60-pixel cells, and holds the collision
 * probes that this movement uses. gctrl_gchr_move_add handles player-only work first: it counts
 * down the route timer and keeps two fairies following. It then calls gctrl_gchr_move_add_sub,
 * which steps a character toward gchr_object_x/y and returns 255 while still moving, 2 on arrival
 * and 0 when a continued step is refused. The player's position is also kept in 16.16 fixed point
 * in ply_fmov_x/y, so leftover movement can carry on into the next cell. route_move,
 * fairy_rechk_dir and fairy_rechk_distance persist between calls and tie these steps together.
 */
using UnityEngine;

public partial class gameSystem{

	//プレイヤー移動！
	int gctrl_gchr_move_add(GameLib app,int num,int mode,int eve)
	{
		int vec,cnt;
		int x,y,object_x,object_y;
		int h_num;
		
		vec = 0;
		cnt = y = 0;
		object_x = object_y = 0;
		x = app.gchr_x[num];
		y = app.gchr_y[num];
		object_x = app.gchr_object_x[num];
		object_y = app.gchr_object_y[num];

		// Each player call first decrements route_move. While KEY_DIR_14 is 0 and a route target
		// exists, it is then reset to 3, so it stays at 3 while the target is set and falls 2, 1,
		// 0 over the three calls after both target coordinates return to -1.
		if(num == app.plyIdx){
			if(route_move > 0){
				route_move--;
			}
			if(app.sys_save[KEY_DIR_14] == 0){
				if(app.ply_next_pos_x != -1 || app.ply_next_pos_y != -1){
					route_move = 3;
				}
			}
		}
		
		if(num == app.plyIdx){
			h_num = 0;
			int sa = 0;
			if(route_move != 0){
				// sa is the remaining distance to the route target along the axis of travel only:
				// directions 1 and 3 measure it along y, and 0 and 2 along x.
				int muki = chk_ply_move_dir(app);
				switch(muki){
					default:
						break;
					case 1:
					case 3:
						sa = (y - app.ply_next_pos_y);
					break;
					case 0:
					case 2:
						sa = (x - app.ply_next_pos_x);
					break;
				}

				// -1 means no direction has been recorded yet. Any later change of direction
				// forces a fairy retarget through h_num.
				if(fairy_rechk_dir != -1 && fairy_rechk_dir != chk_ply_move_dir(app)){
					h_num = 1;
				}
				fairy_rechk_dir = chk_ply_move_dir(app);

				if(sa < 0){
					sa *= -1;
				}
			}

			// Reaching the target, or stopping through SYS_KEY_BUTTON_MOVE_END while on a route,
			// clears the recheck state so the next route starts fresh.
			if(app.ply_next_pos_x == app.gchr_x[num] && app.ply_next_pos_y == app.gchr_y[num]){
				fairy_rechk_distance = -1;
				fairy_rechk_dir = -1;
			}

			if((app.gchr_flg[num] & SYS_KEY_BUTTON_MOVE_END) != 0 && route_move > 0){
				fairy_rechk_distance = -1;
				fairy_rechk_dir = -1;
			}

			// Fairy targets are refreshed when any of these holds: the direction changed; there is
			// no route, the player is on a 60-pixel cell corner and a move target is pending; the
			// route target differs from the one last used; or the remaining distance has shrunk to
			// fairy_rechk_distance.
			if((app.gchr_flg[num] & SYS_KEY_BUTTON_MOVE_END) == 0){
				if(h_num != 0
				|| (route_move == 0 && x % 60 == 0 && y % 60 == 0 &&
				   (app.gchr_object_x[num] != app.gchr_x[num] 
				 || app.gchr_object_y[num] != app.gchr_y[num]))
				|| (route_move > 0 &&
					((app.ply_next_pos_x != -1 && app.ply_next_pos_x != app.ply_next_pos_before_x)
				   || 
				     (app.ply_next_pos_y != -1 && app.ply_next_pos_y != app.ply_next_pos_before_y)))
				|| (fairy_rechk_distance != -1 && sa <= fairy_rechk_distance)
				){		    
					if(route_move != 0){
						
						// Only the axis of travel is kept, and it is capped at one cell, with the
						// excess saved as the next recheck distance. Example: x=300, target 480,
						// direction 0 gives f_x=180, so fairy_move_chk gets 60 and
						// fairy_rechk_distance is 120; once sa is 120 or less the condition above
						// fires again.
						int f_x = (x - app.ply_next_pos_x);;
						int f_y = (y - app.ply_next_pos_y);;
						if(f_x < 0){
							f_x *= -1;
						}
						if(f_y < 0){
							f_y *= -1;
						}

						fairy_rechk_distance = -1;

						switch(chk_ply_move_dir(app)){
							default:
								break;
							case 1:
							case 3:
								f_x = 0;
							break;
							case 0:
							case 2:
								f_y = 0;
							break;
						}
						
						if(f_x != 0 || f_y != 0){

							if(f_x != 0){
								if(f_x > 60){
									fairy_rechk_distance = f_x - 60;
									f_x = 60;
								}else{
									fairy_rechk_distance = 0;
								}
							}else if(f_y != 0){
								if(f_y > 60){
									fairy_rechk_distance = f_y - 60;
									f_y = 60;
								}else{
									fairy_rechk_distance = 0;
								}
							}

							if(f_x + f_y == 0){
								fairy_rechk_distance = -1;
							}else{
								// The fairy chain is rebuilt: slot 0 follows the player's pixel
								// position, slot 1 follows fairy 0, and slot 2 follows fairy 1.
								fairy_move_chk(app,app.gchr_spd[app.plyIdx],(f_x + f_y));
								app.fairy_obj_x[0] = app.gchr_x[num];
								app.fairy_obj_y[0] = app.gchr_y[num];
								app.fairy_obj_x[1] = app.fairy_x[0];
								app.fairy_obj_y[1] = app.fairy_y[0];
								app.fairy_obj_x[2] = app.fairy_x[1];
								app.fairy_obj_y[2] = app.fairy_y[1];
							}
							
						}
						// Remembering the target used stops the "target changed" test from firing
						// again on every call.
						app.ply_next_pos_before_x = app.ply_next_pos_x;
						app.ply_next_pos_before_y = app.ply_next_pos_y;
					}else{
						// Without a route, fairies are always moved a whole cell.
						fairy_move_chk(app,app.gchr_spd[app.plyIdx],60);
						app.fairy_obj_x[0] = app.gchr_x[num];
						app.fairy_obj_y[0] = app.gchr_y[num];
						app.fairy_obj_x[1] = app.fairy_x[0];
						app.fairy_obj_y[1] = app.fairy_y[0];
						app.fairy_obj_x[2] = app.fairy_x[1];
						app.fairy_obj_y[2] = app.fairy_y[1];
					}
				}else if(route_move == 0 && x % 60 == 0 && y % 60 == 0){
					fairy_move_chk(app,app.gchr_spd[app.plyIdx],60);
					app.fairy_obj_x[0] = app.gchr_x[num];
					app.fairy_obj_y[0] = app.gchr_y[num];
					app.fairy_obj_x[1] = app.fairy_x[0];
					app.fairy_obj_y[1] = app.fairy_y[0];
					app.fairy_obj_x[2] = app.fairy_x[1];
					app.fairy_obj_y[2] = app.fairy_y[1];
				}
			}else if(route_move == 0 && x % 60 == 0 && y % 60 == 0){
					fairy_move_chk(app,app.gchr_spd[app.plyIdx],60);
					app.fairy_obj_x[0] = app.gchr_x[num];
					app.fairy_obj_y[0] = app.gchr_y[num];
					app.fairy_obj_x[1] = app.fairy_x[0];
					app.fairy_obj_y[1] = app.fairy_y[0];
					app.fairy_obj_x[2] = app.fairy_x[1];
					app.fairy_obj_y[2] = app.fairy_y[1];
			}
		}

		// The movement itself happens for every character, player or not, after the fairy
		// bookkeeping.
		vec = gctrl_gchr_move_add_sub(app,num,mode,eve);

		return vec;
	}
	int gctrl_gchr_move_add_sub(GameLib app,int num,int mode,int eve)
	{
		int vec,w,hit_g;
		short xw,yw,save_xw,save_yw;
		int xw2,yw2,x_vec,y_vec;
		
		int f_x = 0;
		int f_y = 0;
		int a,b;
		int x_v = 0;
		int y_v = 0;
		int m = 0;
		int n = 0;
		int xx,yy;
		int mov_save;
		int bk_num,bk_type,bk_no;
		int buf;
		int x2;
		int t_num;
		int lp;
		
		a = 0;
		b = 0;
		xx = 0;
		yy = 0;
		mov_save = 0;
		bk_num = 0;
		bk_type = 0;
		bk_no = 0;
		buf = 0;
		x2 = 0;
		t_num = 0;
		lp = 0;
		
		if(eve == -1 && num == app.plyIdx){
			player_old_mov = 2;
		}
		
		vec = w = xw = yw = 0;
		x_vec = y_vec = 0;
		// w is this call's step size in pixels. The overrides below apply only to ordinary (eve ==
		// -1) moves.
		w = app.gchr_spd[num];
		
		if(eve == -1){
			if(app.plyIdx == num){
				app.old_speed = w;
			}
			
			// The companion copies the speed stored by the player's call when the screen is not
			// locked, no characters are moving and the low two bits of scr_hensu[4084] are clear.
			// If old_speed is -1 it uses half a sub-cell instead: cel_move_cnt 4 would give
			// (60/4)/2 = 7.
			if(app.ply_sub_num == num){
				if(Scr_lock_chk(app) == false){
					if(app.move_chr_cnt == 0 && (app.scr_hensu[4084] & 3) == 0){
						if(app.old_speed != -1){
							w = app.old_speed;
						}else{
							w = (60 / cel_move_cnt) / 2;
						}
					}
				}
			}
			
			if(num < 2){
				if(app.ply_spd_chg[num] != 0){
					w = app.ply_spd_chg[num];
				}
			}
			
		}
		
		
		// The default of 2 means "arrived". Any path that still has distance left sets 255.
		vec = 2;
		// The signed deltas are saved so their signs can be restored after the absolute value is
		// clamped to w.
		save_xw = xw = (short)(app.gchr_object_x[num] - app.gchr_x[num]);
		save_yw = yw = (short)(app.gchr_object_y[num] - app.gchr_y[num]);
		
		if(xw < 0){
			xw *= -1;
		}
		
		if(yw < 0){
			yw *= -1;
		}
		
		
		// The character in pshChr waits while its think counter runs. Each call burns one count
		// and reports 255 without moving.
		if(app.pshChr == num && app.gchr_think_cnt[num] != 0){
			app.gchr_think_cnt[num]--;
			return 255;
		}
		
		if(num == app.plyIdx && eve == -1){
			// lw/lw2 are the target in 16.16 fixed point; f_x/lw3 and f_y/lw4 are the remaining
			// signed distance in the same units.
			int lw = app.gchr_object_x[num] * 65536;
			int lw2 = app.gchr_object_y[num] * 65536;
			m = app.ply_fmov_x[num];
			n = app.ply_fmov_y[num];
			int lw3 = f_x = lw - app.ply_fmov_x[num];
			int lw4 = f_y = lw2 - app.ply_fmov_y[num];
			int p_spd;//ダッシュ
			// A nonzero ply_fmov_spd is already in fixed point. Otherwise the pixel speed w is
			// scaled by 65536.
			if(app.ply_fmov_spd[num] != 0){
				p_spd = app.ply_fmov_spd[num];
			}else{
				p_spd = w * 65536;
			}
			
			if(app.chg_key_flg != 0 || (app.ply_efe_num >= 3 && 
			   app.ply_efe_num <= 5) && app.ply_efe_cnt >= 0){
				//演出関連の処理はパスする
			}else{
				// When both axes still have distance, the speed is multiplied by 49152 and divided
				// by _KEY_DIR_2, using a long so the product cannot overflow int. It is floored at
				// 49152, which is 0.75 pixel per call.
				if(lw3 != 0 && lw4 != 0){
					long lw4w = p_spd;
					int lw4a = 196608 / 4;//4分の3に
					lw4w *= lw4a;
					lw4w /= _KEY_DIR_2;
					p_spd = (int)lw4w;
					
					if(p_spd < lw4a){
						p_spd = lw4a;
					}

					app.ply_buf_chk = 0;
				}	
			}
			
			if(lw3 > 0){
				x_v = p_spd;
			}else if(lw3 < 0){
				x_v = p_spd * -1;
			}
			
			if(lw4 > 0){
				y_v = p_spd;
			}else if(lw4 < 0){
				y_v = p_spd * -1;
			}
			
			// ply_fmov is advanced by the full step even if that passes the target. The drawn
			// position below uses m/n, which are clamped to the remaining distance, so ply_fmov
			// can run ahead of gchr_x/y.
			app.ply_fmov_x[num] += x_v;
			app.ply_fmov_y[num] += y_v;
			
			if(lw3 < 0){
				lw3 *= -1;
			}
			if(lw4 < 0){
				lw4 *= -1;
			}
			
			if(lw3 > p_spd){
				lw3 = p_spd;
			}
			if(lw4 > p_spd){
				lw4 = p_spd;
			}
			
			if(f_x < 0){
				lw3 *= -1;
			}
			if(f_y < 0){
				lw4 *= -1;
			}
			
			m += lw3;
			n += lw4;
			
			// Integer division drops the fraction, so the pixel position lags the fixed-point one
			// by less than one pixel.
			app.gchr_x[num] = (short)(m / 65536);
			app.gchr_y[num] = (short)(n / 65536);
			
			
			if(m != lw || n != lw2){
				shared_data.sys_window_flg |= KEY_DIR_2;
				vec = 255;
				
				// A tile value above atrWlk[3] and up to atrWlk[5] under the player triggers
				// srip_spc_key_set unless spike_chk reports true. The same test is repeated after
				// a continued step and in mode 1.
				if(app.atrWlk[5] > 0){
					bk_num = talk_chk(app,num,app.gchr_x[num],app.gchr_y[num],(sbyte)app.ply_fmov_muki[num],3);
					if(bk_num > app.atrWlk[3] && bk_num <= app.atrWlk[5] &&
						spike_chk(app) == false){
						srip_spc_key_set(app);
					}
				}
			}else{
				// In mode 2 the overshoot is thrown away on arrival by snapping the fixed-point
				// position back to the pixel.
				if(mode == 2){
					app.ply_fmov_x[num] = app.gchr_x[num] * 65536;
					app.ply_fmov_y[num] = app.gchr_y[num] * 65536;
				}
				if(app.chg_key_flg != 0){
					app.chg_key_flgw = -1;
				}
			}
			
		}else{
			//-------------------------
			// キャラ移動主処理
			if(xw > w){
				xw = (short)w;
			}
			if(yw > w){
				yw = (short)w;
			}
			
			// The sign is put back after the clamp. Example: a delta of -45 with w 8 gives 45,
			// then 8, then -8.
			if(save_xw < 0){
				xw *= (short)-1;
			}
			if(save_yw < 0){
				yw *= (short)-1;
			}	
			
			
			app.gchr_x[num] += xw;
			app.gchr_y[num] += yw;
			
			// While the character is still short of its target, a moving companion also clears
			// old_speed, so the next call uses its own speed again.
			if(app.gchr_x[num] != app.gchr_object_x[num] ||
		   		app.gchr_y[num] != app.gchr_object_y[num]){
				if(num == app.ply_sub_num && eve == -1){
					app.old_speed = -1;
				}
				vec = 255;
			}
			
			// Indices 0 and 1 keep their fixed-point mirror in step with the pixel position, so a
			// later player-path call starts from the right place.
			if(num < 2){
				app.ply_fmov_x[num] = app.gchr_x[num] * 65536;
				app.ply_fmov_y[num] = app.gchr_y[num] * 65536;
			}
		}
		
		
		// Event-driven moves return here and skip all arrival handling.
		if(eve != -1){
			return vec;
		}
		
		
		
		if(vec == 2){
			if(num == app.plyIdx){
				//--------------------------------------------
				// 押している方向キーの取得
				
				int muki,muki2,muki3;
				int vec_x2,vec_y2,move_h_num;
				int cel_size = 60 / cel_move_cnt;
				
				// Bit 4 marks the walk as ended. It is cleared again if a continued step is
				// accepted below.
				app.player_walk_end_flg |= 4;
				
				if(app.scr_hensu[465] == 0 && Scr_lock_chk(app) == false){
					if(app.scr_msg_wait == 0 && app.gchr_x[app.plyIdx] % 60 == 0 &&
						app.gchr_y[app.plyIdx] % 60 == 0){
						app.dmg_yuka_chk = 1;
					}
				}
				
				// A continued step is tried only when the unclamped fixed-point step went past the
				// target. Landing exactly or standing still leaves m/n equal to ply_fmov and skips
				// it.
				if(m != app.ply_fmov_x[num] || n != app.ply_fmov_y[num]){
					
					muki = -1; 
					// Held move keys, or KEY_DIR_14 above 1, take the direction from the pad and
					// drop any route target. Otherwise the route supplies a key.
					if((app.gchr_flg[num] & SYS_KEY_BUTTON_MOVE_END) == 0){
						if(app.sys_save[KEY_DIR_14] > 1 || (app.joy & DEF_KEY_MOVE) != 0){
							muki = key_vect_get(app.joy);
							if(app.ply_next_pos_x != -1 || app.ply_next_pos_y != -1){
								ply_next_pos_init(app);	
							}
						}else{
							muki = key_vect_get(ply_next_pos_key_get(app));
						}
					}
					
					// Only a direction equal to the current facing continues smoothly. Any other
					// direction stops at the cell.
					if(muki == app.ply_fmov_muki[num]){
						
						bool b_flg;
						int xw3,yw3,xw3bk,yw3bk;
						int xw4,yw4;
						
						// xw2/yw2 probe one more step ahead; xw3bk/yw4 are the current fixed-point
						// position in pixels. Both are rounded to a sub-cell in the direction of
						// travel. With cel_size 15, moving right from 62 gives 75 and moving left
						// gives 60.
						xw3bk = xw3 = app.ply_fmov_x[num];
						if(x_v != 0){
							xw3 += x_v;
							xw2 = xw3 / 65536;
						}
						else
						{
							xw2 = xw3 / 65536;
						}
						
						xw3bk = xw3bk / 65536;
						
						if(f_x > 0){
							xw2 = ((xw2 + (cel_size - 1)) / cel_size) * cel_size;
							xw3bk = ((xw3bk + (cel_size - 1)) / cel_size) * cel_size;
						}
						else if(f_x < 0){
							xw2 = (xw2 / cel_size) * cel_size;
							xw3bk = (xw3bk / cel_size) * cel_size;
						}
						
						yw4 = yw3 = app.ply_fmov_y[num];
						if(y_v != 0){
							yw3 = app.ply_fmov_y[num];
							yw3 += y_v;
							yw2 = yw3 / 65536;
						}
						else
						{
							yw2 = yw3 / 65536;
						}
						
						yw4 = yw4 / 65536;
						
						if(f_y > 0){
							yw2 = ((yw2 + (cel_size - 1)) / cel_size) * cel_size;
							yw4 = ((yw4 + (cel_size - 1)) / cel_size) * cel_size;
						}
						else if(f_y < 0){
							yw2 = (yw2 / cel_size) * cel_size;
							yw4 = (yw4 / cel_size) * cel_size;
						}
						
						// b_flg means the step is refused. A character at the probe cell refuses
						// it if its move type is KEY_DIR_2, and otherwise Scr_event_go_chk_sub
						// decides. With nobody there, bk_talk_id becomes -1 and makParCnt is
						// reset.
						b_flg = false;
						bk_num = talk_chk(app,num,(short)xw2,(short)yw2,(sbyte)muki,0);
						if(bk_num != -1){
							if(app.gchr_move_type[bk_num] == KEY_DIR_2){
								b_flg = true;
							}
							else
							{
								b_flg = Scr_event_go_chk_sub(app,(short)bk_num,1);
							}	
						}else{
							app.bk_talk_id = bk_num;
							app.makParCnt = 0;
						}
						
						// A nonzero map_fal_chk refuses the step, and so does a mode-99 talk_chk
						// result from 0 to atrWlk[3] when atrWlk[3] is positive.
						if(b_flg == false){
							if(map_fal_chk(app,num) != 0){
								b_flg = true;
							}
							else
							{
								bk_num = talk_chk(app,num,(short)xw2,(short)yw2,(sbyte)muki,99);
								if(bk_num >= 0){
									if(app.atrWlk[3] > 0 && bk_num <= app.atrWlk[3]){
										b_flg = true;
									}
								}
							}
						}
						
						if(b_flg == false){
							// A result is passable when it is below atrWlk[1] and bit 0x2000 is
							// clear. If the facing has bit 4 set, a second probe at the first
							// nuru_chk_tbl offset must also pass, or bit 0x2000 is forced so the
							// step is refused.
							bk_num = mov_hit_chk(app,num,(short)xw2,(short)yw2,app.ply_fmov_muki[num],0);
							if((app.ply_fmov_muki[num] & 4) != 0 && bk_num < app.atrWlk[1] &&
							   (bk_num & 0x2000) == 0)
							{
								int move_save_x,move_save_y;
								
								muki2 = app.ply_fmov_muki[num];
								
								move_save_x = ((app.gchr_x[num] + nuru_chk_tbl[muki2][0][0]) / (60 / cel_move_cnt) ) * (60 / cel_move_cnt);
								move_save_y = ((app.gchr_y[num] + nuru_chk_tbl[muki2][0][1])/ (60 / cel_move_cnt) ) * (60 / cel_move_cnt);
								
								bk_num = mov_hit_chk(app,num,(short)move_save_x,(short)move_save_y,(sbyte)muki2,0);
								
								if(bk_num >= app.atrWlk[1]){
									bk_num = 0x2000;
								}
							}	
							
							// The step is accepted: the pixel position follows the overshot
							// fixed-point value and the new target is the rounded current cell, so
							// motion carries on without stopping. vec 255 skips the snap below.
							if(bk_num < app.atrWlk[1] && (bk_num & 0x2000) == 0){
								app.gchr_x[num] = (short)(app.ply_fmov_x[num] / 65536);
								app.gchr_y[num] = (short)(app.ply_fmov_y[num] / 65536);
								app.gchr_object_x[num] = (short)(xw3bk);
								app.gchr_object_y[num] = (short)(yw4);
								app.player_walk_end_flg &= ~4;
								shared_data.sys_window_flg |= KEY_DIR_2;

								vec = 255;
								
								if(app.atrWlk[5] > 0){
									bk_num = talk_chk(app,num,(short)xw2,(short)yw2,app.ply_fmov_muki[num],3);
									if(bk_num > app.atrWlk[3] && bk_num <= app.atrWlk[5] &&
										spike_chk(app) == false){
										srip_spc_key_set(app);
									}
								}
								boots_ctrl(app);
							}
						}else{
							// Refusal by an event or a fall returns 0 instead of 2.
							vec = 0;
						}
						
					}
				}
				
				
				// No continuation took place, so the leftover fraction is dropped. Only mode 1
				// runs the tile effect and boots_ctrl here.
				if(vec != 255){
					app.ply_fmov_x[num] = app.gchr_x[num] * 65536;;
					app.ply_fmov_y[num] = app.gchr_y[num] * 65536;;
					if(mode == 1){
						if(app.atrWlk[5] > 0){
							bk_num = talk_chk(app,num,app.gchr_x[num],app.gchr_y[num],app.ply_fmov_muki[num],3);
							if(bk_num > app.atrWlk[3] && bk_num <= app.atrWlk[5] &&
								spike_chk(app) == false){
								srip_spc_key_set(app);
							}
						}
						boots_ctrl(app);
					}
				}
				//--------------------------------------------
			}else{
				// A type-4 character that arrives with flag 0x2000000 set on a tile at or above
				// atrWlk[5] gets move type 1, HP 0, and flags 0x2000000 and 0x80 cleared.
				if(app.gchr_char_type[num] == 4 && (app.gchr_flg[num] & 0x2000000) != 0){
					bk_num = hit_chk(app,app.gchr_x[num],app.gchr_y[num],0,0);
					if(bk_num >= app.atrWlk[5]){
						app.gchr_move_type[num] = 1;
						app.gchr_hp[num] = 0;
						app.gchr_flg[num] &= ~0x2000080;
					}
				}
			}
		}
		
		// Speed and facing are recorded only while both bits 2 and 128 of scr_hensu[4084] are set.
		if(vec == 255 && num == app.plyIdx && 
			(app.scr_hensu[4084] & (2 | 128)) == (2 | 128)){
			app.chr_ind_spd = w;
			app.chr_ind_muki = (sbyte)((int)app.ply_fmov_muki[num]);
		}
		
		if(app.gchr_move_type[num] == 0 && num == app.plyIdx){
			app.ply_buf_chk = 0;
		}

		return vec;
	}
	//------------------------------------------
	// ニヌル（名前間違えてた）
	
	int chr_nuru_move_chk(GameLib app,int num,int vec,int speed)
	{
		int hit_ret,hit_flg,hit_num;
		int xw,yw;
		int f;
		
		hit_ret = 0;
		hit_flg = 0;
		hit_num = 0;
		f = 0;
		
		
		/*急stop中である || ぬる列xo || イベント中は除く*/
		if((app.sys_save[KEY_DIR_14] == 0 && app.ply_next_pos_x != -1) || app.gchr_char_type[num] != 0 || ((app.gchr_flg[num] & SYS_KEY_BUTTON_MOVE_END) != 0 || app.worpWalkOld > 0)){
			// Returns 0 for no effect, 1 when the table walk ends on a passable or empty probe,
			// and 2 when the player touches a type-1 character accepted by char_atr_chk. Any
			// non-type-0 character leaves at once.
			return hit_ret;
		}else if(app.gchr_char_type[num] == 0 && ((app.ply_fal_flg >= 2 || (app.scr_hensu[4084] & 128) != 0))){
			return hit_ret;
		}
		
		if((app.gchr_flg[num] & 0x00040000) != 0){
			return hit_ret;
		}
		
		// The first early return already leaves when KEY_DIR_14 is 0 and ply_next_pos_x is set.
		// This block therefore runs only when ply_next_pos_x is -1 and ply_next_pos_y is not.
		if(app.sys_save[KEY_DIR_14] == 0 && (app.ply_next_pos_x != -1 || app.ply_next_pos_y != -1)){
			
			app.nuru_vec = 0;
			int disc;
			hit_num = 0;
			int cel_size = 60 / cel_move_cnt;
			
			// Speeds above one sub-cell start at row 0 of the table; slower ones start at row 2.
			if(speed > cel_size){
				disc = 0;
			}else{
				disc = 2;
			}
			
			// The loop ends only through break, so each nuru_chk_tbl[vec] row must reach a -1
			// marker whose second value is -1, or a probe that breaks.
			while(true){
				if(hit_num == 0){
					
					// Each entry holds a pixel offset and a direction. The probe is snapped down
					// to a sub-cell, and the snapped point is kept in nuru_xw/yw for the -2 marker
					// test.
					xw = app.nuru_xw = (short)(((app.gchr_x[num] + nuru_chk_tbl[vec][disc][0]) / cel_size) * cel_size);
					yw = app.nuru_yw = (short)(((app.gchr_y[num] + nuru_chk_tbl[vec][disc][1]) / cel_size) * cel_size);
					app.nuru_vec = nuru_chk_tbl[vec][disc][2];
					
					if(disc > 0){
						if(app.gchr_move_muki[num] <= 3){
							xw = muki_pos_get(app,0,app.nuru_xw,app.gchr_move_muki[num],cel_size);
							yw = muki_pos_get(app,1,app.nuru_yw,app.gchr_move_muki[num],cel_size);
						}
						
						if(land_hit_chk(app,num,xw,yw) != 0){
							hit_num = squ_hit_chk(app,num,xw,yw,0);
							// squ_hit_chk returns -1 when nobody overlaps. In that case a zero
							// result from gctrl_ex_worp_hit_chk ends the walk with 0.
							if(hit_num == -1){
								f = gctrl_ex_worp_hit_chk(app,num,(short)(xw),(short)yw);
								if(f == 0){
									break;
								}
							}
							
							if(hit_num >= 0){
								if(app.gchr_char_type[hit_num] != 4 && app.scr_flg[KEY_DIR_1] == 0){
									// Only characters with image_num 1 stop the walk. Others are
									// ignored by resetting hit_num to 0.
									if(app.gchr_image_num[hit_num] == 1){
										if(app.gchr_char_type[num] == 0 && app.gchr_char_type[hit_num] == 1){
											if(char_atr_chk(app,app.plyIdx,app.nuru_vec,hit_num)){
												hit_ret = 2;
												break;
											}
										}
										break;
									}else{
										hit_num = 0;
									}
								}else{
									break;
								}
							}
						}
					}
				}
				disc++;	
				// A first value of -1 marks a control entry. With -2 the last snapped probe is
				// checked with mov_hit_chk, and the walk skips on when that probe is blocked or
				// returns 1 when it is passable.
				if(nuru_chk_tbl[vec][disc][0] == -1){
					if(nuru_chk_tbl[vec][disc][1] == -2){
						if(hit_num == 0){
							hit_num = mov_hit_chk(app,num,app.nuru_xw,app.nuru_yw,(sbyte)(vec & 3),0);
						}
						if(hit_num < 0 || hit_num >= app.atrWlk[1] || (hit_num & 0x2000) != 0){
							disc++;
							hit_num = 0;
							continue;
						}else{
							hit_ret = 1;
							break;
						}
					}else if(hit_num < 0){
						hit_ret = 1;
						break;
					}else if(nuru_chk_tbl[vec][disc][1] == -1){
						break;
					}else{
						disc++;
						hit_num = 0;
						continue;
					}
				}
			}//while
		}

		return hit_ret;
	}
	//川二キャラ当たり判定
	int squ_hit_chk(GameLib app,int num,int x,int y,int mod)
	{
		int cnt,bk_num;
		int hit_sz_x,hit_sz_y,hit_sz_xx,hit_sz_yy;
		int x2,y2,x3,y3;
		bk_num = -1;
		
		// The mover's box is shrunk by one pixel on each side: x+1 up to x+size-2. Example: size
		// 60 at x=100 spans 101..158, so a character at x=158 overlaps and one at 159 does not.
		x3 = x + (app.gchr_atr_size_x[num] - 2);
		y3 = y + (app.gchr_atr_size_y[num] - 2);
		
		x2 = x + 1;
		y2 = y + 1;
		
		x = y = -22222;
		int h_floor = 0;
		if(num == app.plyIdx && (app.scr_hensu[4084] & 12) != 0){
			h_floor = 1;
		}
		
		app.squ_hit_cnt = 0;
		
		// The scan runs from the highest index down, so the first hit found is the
		// highest-numbered character. With no hit the loop leaves cnt at -1, which is returned.
		for(cnt = app.eveChrCnt - 1; cnt >= 0; cnt--){
			if(cnt == num || cnt == app.ply_act_num
				|| cnt == app.ply_sub_num || app.gchr_char_type[cnt] == 14){
				continue;
			}
			
			hit_sz_x = x3;
			hit_sz_y = y3;
			
			
			if(chk_scr_area(app,cnt,app.gchr_x[cnt],app.gchr_y[cnt],0,0)){
			if(gchr_chk_life(app,cnt)){
			if((app.gchr_flg[cnt] & KEY_DIR_18) == 0)
			{
				// Mode 0 ignores types 2, 9, 11 and 12 entirely. In other modes those types count
				// as a full 60-pixel cell.
				if(mod == 0)
				{
					if(app.gchr_char_type[cnt] == 2 || app.gchr_char_type[cnt] == 9
					|| app.gchr_char_type[cnt] == 11 || app.gchr_char_type[cnt] == 12)
					{
						continue;
					}
				}
					
				x = app.gchr_x[cnt];
				y = app.gchr_y[cnt];
				
				if(app.gchr_char_type[cnt] != 2 && app.gchr_char_type[cnt] != 9 &&
					 app.gchr_char_type[cnt] != 11 && app.gchr_char_type[cnt] != 12){
					hit_sz_xx = app.gchr_x[cnt] + (app.gchr_atr_size_x[cnt] - 1);
					hit_sz_yy = app.gchr_y[cnt] + (app.gchr_atr_size_y[cnt] - 1);
				}else{
					hit_sz_xx = app.gchr_x[cnt] + (60 - 1);
					hit_sz_yy = app.gchr_y[cnt] + (60 - 1);
				}
				
				if(x2 <= hit_sz_xx && hit_sz_x >= x && y2 <= hit_sz_yy && hit_sz_y >= y){
					// Mode 2 counts every overlap in squ_hit_cnt and returns the first (highest)
					// index. Other modes stop at the first overlap.
					if(mod == 2)
					{
						if(app.squ_hit_cnt == 0){
							bk_num = cnt;
						}
						app.squ_hit_cnt++;
					}else{
						break;
					}
				}
			}
			}
			}
		}
		
		if(mod == 2)
		{
			cnt = bk_num;
		}

		
		return cnt;
	}
	int spc_land_hit_chk(GameLib app,int num,int x,int y)
	{
		int ret,wall;
		int hit_ret;
		ret = 0;
		
		//水場か？
		if((app.map_dat_height[x][y] & KEY_DIR_1) == KEY_DIR_1){
			return 2;
		}

		wall = map_hit_get(app,0,x,y,1);
			if(wall >= app.atrWlk[1]){
				return 1;
			}		
		return 0;
	}
	//軌月キャラ接地判定
	int land_hit_chk(GameLib app,int num,int x,int y)
	{
		int x2,y2;
		int xx,yy,x2x,y2y;
		int xw,yw;
		int sz_x,sz_y;
		int lp;
		int hit_ret;
		int high,toti,hit;
		int hit_2;
		
		high = 0;
		
		toti = 0;
		
		int x_x,y_y;
		
		x_x = y_y = 0;
		
		sz_x = app.gchr_atr_size_x[num] - 1;
		sz_y = app.gchr_atr_size_y[num] - 1;
		x2 = app.gchr_muki[num] & 3;
		
		// Four corner points chosen by move_point_tbl2 for the facing are tested: 1 adds width, 2
		// adds height and 3 adds both. Each is tested at the candidate x,y and at the character's
		// current position.
		for(lp = 0;lp < 4;lp++){
			
			x_x = x;
			y_y = y;
			
			xx = app.gchr_x[num];
			yy = app.gchr_y[num];
			
			switch(move_point_tbl2[x2][lp]){
				case 1:
					x_x += sz_x;
					xx += sz_x;
					break;
				case 2:
					y_y += sz_y;
					yy += sz_y;
					break;
				case 3:
					x_x += sz_x;
					y_y += sz_y;
					xx += sz_x;
					yy += sz_y;
				break;
			}
			
			xw = x_x / 60;
			yw = y_y / 60;
			
			// Points off the map or at negative pixels count as a wall.
			if(x_x < 0 || y_y < 0 ||
				map_over_chk(app,num,xw,yw)){
				hit = app.atrWlk[1];
				break;
			}
			
			hit = map_hit_get(app,num,xw,yw,0);
			
			hit_2 = app.map_dat_height[xw][yw] & KEY_DIR_1;
			
			if(hit_2 == KEY_DIR_1){
				high = 1;
			}

			hit_ret = map_hit_get(app,num,xx / 60,yy / 60,0);
			// Moving between two tiles at or above atrWlk[KEY_DIR_9] is refused when the target's
			// height bit differs from the height stored for that corner.
			if(hit_ret >= app.atrWlk[KEY_DIR_9] && hit >= app.atrWlk[KEY_DIR_9] && hit_2 != app.gchr_height[num][move_point_tbl2[x2][lp]]){
				hit = app.atrWlk[1];
				break;
			}else if(hit > app.atrWlk[KEY_DIR_8] && hit_2 < KEY_DIR_1){
				if(hit <= app.atrWlk[11]){
					if(hedge_hit_chk(app,hit,move_point_tbl2[x2][lp],xx,yy,x_x,y_y,xw,yw) < 0){
						hit = 0;
					}
				}else if(hit <= app.atrWlk[KEY_DIR_1]){
					if(L_hit_chk(app,hit,move_point_tbl2[x2][lp],xx,yy,x_x,y_y,xw,yw) < 0){
						hit = 0;
					}
				}else if(hit <= app.atrWlk[KEY_DIR_5]){
					if(blk_hit_chk(app,hit,move_point_tbl2[x2][lp],x,y,sz_x,sz_y,xw,yw) < 0){
						hit = 0;
					}

				}
			}else if(hit_2 >= KEY_DIR_1){
				if(toti_kaidan_chk(app,hit)){
					toti = 1;	
				}
			}
			
			if(hit >= app.atrWlk[1]){
				break;
			}
		}
		
		// The answer is 1 or 2 only if all four points passed: 2 when any point had the height
		// bit, and 0 if a stair tile was seen.
		if(lp == 4){
			if(toti != 0){
				return 0;
			}
			
			if(high != 0){
				return 2;
			}else{
				return 1;
			}
		}
		
		return 0;
	}
	//------------------------------------
	//生活範囲値をかえす
	int presence_chk(GameLib app,int num)
	{
		int x,y;
		
		// Returns 1 when the cell one full step ahead in the facing direction is walkable and
		// holds no character.
		x = muki_pos_get(app,0,app.gchr_x[num],app.gchr_muki[num],60);
		
		y = muki_pos_get(app,1,app.gchr_y[num],app.gchr_muki[num],60);
		
		if(land_hit_chk(app,num,x,y) != 0)
		{
			if(squ_hit_chk(app,num,x,y,0) < 0)
			{
				return 1;
			}
		}
		
		return 0;
	}
	
	int ply_mov_add_get(GameLib app,int pos,int spd){
		int xw,w;
		
		xw = w = pos;
		if(xw < 0){
			xw *= -1;
		}
		
		// Clamps the magnitude to spd and keeps the sign: pos -25 with spd 8 gives -8.
		if(xw > spd){
			xw = spd;
		}
		
		if(w < 0){
			xw *= -1;
		}
		return xw;
	}
	
	void ply_status_set(GameLib app,int pidx,int mode)
	{
		int set_id = app.scr_hensu[430 + pidx];
		// For characters with flag bit 1 set, HP is copied into one of two slots chosen by
		// scr_hensu[430+pidx], and any value outside 0..1 skips it. The companion's position is
		// saved while bit 2 of scr_hensu[4084] is set.
		if((app.gchr_flg[pidx] & 1) != 0){
			if(set_id >= 0 && set_id < 2){
				app.scr_hensu[3878 + set_id] = app.gchr_hp[pidx];
			}
			
			if(pidx == app.ply_sub_num && (app.scr_hensu[4084] & 2) != 0){
				app.scr_hensu[3874 + pidx] = app.gchr_x[pidx];
				app.scr_hensu[3876 + pidx] = app.gchr_y[pidx];
				app.ply_sub_mov_flg = 0;
			}
		}
	}
	
	int gchr_shadow_disp(GameLib app,int num,int ChrX,int ChrY)
	{
		/*影は必要としない*/
		return 1;
	}
	
}

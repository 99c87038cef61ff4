/*
 * Processes the death of one battle participant. btl_death_set zeroes its HP, wipes its per-battle
 * state through btl_chr_clear and removes it from both action queues through btl_que_chr_del. It
 * then branches on whether idx is below btl_ply_max, meaning a party member, or above it, meaning
 * an enemy. For enemies it adds experience, gold and skill points to app totals and rolls item
 * drops, which item_drop_set appends to the shared getItem arrays. When mode is not 3, chosen flag
 * bits are saved before the clear and written back afterwards.
 */
using UnityEngine;

public partial class gameSystem {

	/// <summary>
	/// Rows are read by column: 1 is an scr_flg index that must equal 1, 4 is the enemy number to
	/// match, 3 is the scr_flg index of the kill counter, and 2 is its cap.
	/// </summary>
	short[,] sub_quest_mon_cnt = new short[0, 5];
	/// <summary>
	/// Each row pairs an scr_hensu index in column 0 with an enemy number in column 1; killing that
	/// enemy sets the variable to 1.
	/// </summary>
	short[,] mon_count = new short[0, 2];
	/// <summary>
	/// Indexed by scr_flg[140]. Column 0 is the percent threshold for a rare-1 drop on the escape
	/// path, and column 1 is the threshold for choosing rare 2 over rare 0.
	/// </summary>
	byte[][] btl_drop_rnd_tbl = { new byte[] { 0, 0 }, new byte[] { 0, 0 }, new byte[] { 0, 0 }, new byte[] { 0, 0 } };

/* btl_death_set */
	void btl_death_set( GameLib app, int idx, int mode )
	{
		// Mode 3 skips both the flag save and the flag restore. Mode 0 lets an unopened chest
		// enemy open instead of dying. Mode 2 skips enemy death animations, rewards and drops.
		int i,j;
		long exp,gold,bonus;
		int b_exp_p = 1,b_gold_p = 1;

		int iItem=0;
		// Set once any drop is recorded. The later fallback drop tiers run only while no drop has
		// been recorded yet.
		bool iLitem = false;

		// These capture flag bits before btl_chr_clear zeroes flg and flg3 and masks flg2, so the
		// bits survive the death when they are restored at the end.
		bool tmp_okata = false;
		bool tmp_shouki = false;
		bool tmp_sakotsu=false;
		bool tmp_sakotsu2=false;
		bool tmp_nemunai = false;
		bool tmp_nemunai2 = false;
		bool tmp_ui = false;
		Animator anm;

		if( mode != 3 ){
			// Enemies keep this bit through the restore step, which also sets stat bit 0x4000.
			// Party members instead get btl_fuyuu_pos_reset.
			if( (app.btl_chr_flg2[idx] & 0x00000004) != 0 ){
				if (idx >= app.btl_ply_max){
					tmp_sakotsu = true;
				}else{
					btl_fuyuu_pos_reset(app,idx);
				}
			}

			if( (app.btl_chr_flg2[idx] & 0x02000000) != 0 ){
				tmp_sakotsu2 = true;
			}
			// The dying character is at the head of the action queue, so the pending combo is
			// cancelled. When the second combo flag is also set, combo input is reset, the
			// limit-burst effect object is destroyed and an animation is requested.
			if(idx == app.btl_act_que_tbl[0]){
				app.other_flg |= 0x0010;
				app.bcombo_ply_flg = false;
				if(app.bcombo_ply_flg2){
					app.koudou_nyuuryoku_idx = 0;
					app.bcombo_ply_flg2 = false;
					app.scr_hensu[554] = 0;
					Update_Counter(app, 1236, 1);
					if(app.limit_burst_efe[0] != null){
						GameObject.Destroy(app.limit_burst_efe[0]);
						app.limit_burst_efe[0] = null;	
					}
					btl_animation_req( 3, 7, 0, 0, 0 );
				}
			}

			if( (app.btl_chr_flg[idx] & 0x02000000) != 0 ){
				tmp_okata = true;
			}
			if( (app.btl_chr_flg3[idx] & 0x0080) != 0 ){
				tmp_nemunai = true;
			}
			if( (app.btl_chr_flg3[idx] & 0x0010) != 0 ){
				tmp_ui = true;
			}
			if( (app.btl_chr_flg3[idx] & 0x0004) != 0 ){
				tmp_nemunai2 = true;
			}
			if( (app.btl_chr_flg2[idx] & 0x00000008) != 0 ){
				tmp_shouki = true;
			}
			//宝箱
			if ( mode == 0 && idx >= app.btl_ply_max && (app.monster_dat_tbl[idx - app.btl_ply_max][21] & 0x0100) != 0) {
				if (app.btl_emy_no[idx - app.btl_ply_max] < 999
					||
					app.btl_emy_no[idx - app.btl_ply_max] >= 999
					) {
					
					if (!app.kibako_open_chr_flg[idx- app.btl_ply_max]) {
						get_takara_set(app, idx, 0);
						app.btl_chr_hp[idx] = 1;
						app.kibako_open_flg = true;
						app.kibako_open_chr_flg[idx-app.btl_ply_max] = true;
						app.kibako_set_flg = false;
						app.kibako_idx =(sbyte)idx;
						app.takara_num--;
						if (app.com_set_selUse == idx - app.btl_ply_max)
						{
							app.com_set_selUse = -1;
							app.com_set_area_check = -1;
						}
						btl_obj_animation_req(8 + (idx - app.btl_ply_max), emy_anime_name_tbl[1], 0, 0);
						return;
					}
					
				}
				else
				{
					hako_break_chk( app, idx );
				}
			}
			// Clears this character's 0x4000 bit. Every character whose madmaddo_idx points at idx
			// has that link reset and loses bit 0x40000.
			if( (app.btl_chr_flg3[idx] & 0x4000) != 0 ){
				app.btl_chr_flg3[idx] &= ~0x4000;
				for( i = 0; i < app.btl_chr_max; i++ ){
					if( app.madmaddo_idx[i] == idx ){
						app.madmaddo_idx[i] = 0;
						app.btl_chr_flg3[i] &= ~0x40000; 
					}
				}
			}
			// For party members, restores the stored scale on the model at scr_hensu[1211+idx] and
			// on its up to three sub-objects at KEY_DIR_19 + model*3 + i.
			if( btl_vector_flg_chk( app,idx ) != 0 ){
				app.btl_chr_vector[idx] = 0;
				if( idx < app.btl_ply_max ){
					M_postScale( app.scr_hensu[1211+idx], app.btl_chr_scale[idx,0], app.btl_chr_scale[idx,1], app.btl_chr_scale[idx,2] );
					for( i = 0; i < 3; i++ ){
						if( GSYS.cobj_data_obj[KEY_DIR_19+app.scr_hensu[1211+idx]*3+i] != null ){
							btl_nakama_scale_reset( app, app.scr_hensu[1211+idx] * 3 + i, idx,app.btl_chr_scale[idx,0],app.btl_chr_scale[idx,1],app.btl_chr_scale[idx,2] );
						}
					}
				}
			}

			if( idx >= app.btl_ply_max )
				app.keep_death_hp[idx-app.btl_ply_max] = app.btl_chr_hp[idx];		//倒したキャラのＨＰ
		}
		app.btl_chr_hp[idx] = 0;
		app.btl_chr_hp_write[idx] = 0;

		// btl_que_chr_del must run before btl_chr_death is incremented at 143. Its shift bound
		// btl_chr_max - btl_chr_death has to still count this character as live.
		btl_chr_clear(app,idx);
		btl_que_chr_del(app,idx);

		// btl_chr_clear keeps the sign bit of flg2, so it is read here and then stripped by the
		// int.MaxValue mask.
		if( !app.death_set_flg ){
			if ((app.btl_chr_flg2[idx] & int.MinValue) != 0)
				iItem = 1;
			app.btl_chr_flg2[idx] &= int.MaxValue;
		}

		if( app.btl_efe_obj_id_ijou[idx] != null ){	//状態異常エフェクト
			GameObject.Destroy(app.btl_efe_obj_id_ijou[idx]);
			app.btl_efe_obj_id_ijou[idx] = null;
			GSYS.res_unload_req_flg = 1;
		}
		app.btl_chr_death ++;
		if( idx < app.btl_ply_max ){
			// Resets the animator speed of the main model and its sub-objects to ply_speed.
			if( GSYS.cobj_data_obj[(int)app.scr_hensu[1211+idx]] != null ){
				anm = GSYS.cobj_data_obj[(int)app.scr_hensu[1211+idx]].GetComponent<Animator>();
				anm.speed = (1.0f*ply_speed);
			}
			for( i = 0; i < 3; i++ ){
				if( GSYS.cobj_data_obj[KEY_DIR_19+app.scr_hensu[1211+idx]*3+i] != null ){
					anm = GSYS.cobj_data_obj[KEY_DIR_19+app.scr_hensu[1211+idx]*3+i].GetComponent<Animator>();
					anm.speed =  (1.0f * ply_speed);
				}
			}
			app.btl_ply_death ++;

			// tag_lock_idx is indexed by enemy slot. Any enemy locked onto this member is unlocked
			// with -1.
			for( i = app.btl_ply_max; i < app.btl_chr_max; i++ ){
				if( app.tag_lock_idx[i-app.btl_ply_max] == idx )
					app.tag_lock_idx[i-app.btl_ply_max] = -1;
			}

			if( soubi_kouka_chk( app, idx, 243 ) != 0 ){
				app.a_dam_jojo_up = 0;
			}

			// Stops running animations and clears queued requests before requesting death
			// animation 2, so the death animation is not overridden.
			chr_btl_animation_all_stop( app, app.scr_hensu[1211+idx],-1);
			btl_obj_animation_req_clear( app, app.scr_hensu[1211+idx] );
			btl_animation_req( app.scr_hensu[1211+idx], 2, 0, 0, 0 );

			for( i = 0; i < 3; i++ ){
				if( GSYS.cobj_data_obj[KEY_DIR_19+app.scr_hensu[1211+idx]*3+i] != null ){
					nakama_btl_animation_all_stop( app, app.scr_hensu[1211+idx]*3+i,-1);
					btl_obj_animation_req_clear( app,KEY_DIR_19 + app.scr_hensu[1211+idx]*3+i );
				}
			}

			btl_n_animation_req( app, app.scr_hensu[1211+idx], 2, 0, 0,-1);

			if( app.btl_chr_area[idx] == 0 )
				app.btl_jinkei_type = -1;

			if( app.btl_efe_obj_id[(int)app.scr_hensu[1211+idx]] != null ){	//ヒントエフェクト
				GameObject.Destroy(app.btl_efe_obj_id[(int)app.scr_hensu[1211+idx]]);
				app.btl_efe_obj_id[(int)app.scr_hensu[1211+idx]] = null;
				GSYS.res_unload_req_flg = 1;
			}

			// Caps SP max at the sum of three scr_hensu entries for this model. For example,
			// 30+5+0 caps a max of 40 at 35. The current SP is then clamped to that cap and copied
			// into btl_chr_sp.
			if(app.btl_chr_sp_max[idx] > app.scr_hensu[579+app.scr_hensu[1211+idx]]  +  app.scr_hensu[715+app.scr_hensu[1211+idx]]  +  app.scr_hensu[891+app.scr_hensu[1211+idx]]){
				app.btl_chr_sp_max[idx] = app.scr_hensu[579+app.scr_hensu[1211+idx]]  +  app.scr_hensu[715+app.scr_hensu[1211+idx]]  +  app.scr_hensu[891+app.scr_hensu[1211+idx]];
			}
			if(app.btl_chr_sp_write[idx] > app.btl_chr_sp_max[idx]){
				app.btl_chr_sp_write[idx] = app.btl_chr_sp_max[idx];
			}
			app.btl_chr_sp[idx] = app.btl_chr_sp_write[idx];

			if( tmp_sakotsu2 ){
				// The kept scale is converted to a percent, so 1.2 becomes 120.
				btl_chr_scale_req_set(app,idx,(int)(app.btl_chr_scale_kp[idx,0]*100),60, 20);
			}
		} else {
			// Enemy models sit at object slot 8 plus the enemy slot.
			if( GSYS.cobj_data_obj[8 + idx - app.btl_ply_max] != null ){
				anm = GSYS.cobj_data_obj[8 + idx - app.btl_ply_max].GetComponent<Animator>();
				anm.speed = (1.0f*ply_speed);
			}

			if( app.com_set_selUse == idx - app.btl_ply_max ){
				app.com_set_selUse = -1;
				app.com_set_area_check = -1;
			}
			if(mode != 2){
				if(app.btl_emy_no[idx - app.btl_ply_max] < 999
					||
					(app.btl_emy_no[idx - app.btl_ply_max] >= 999
					&& app.btl_emy_no[idx - app.btl_ply_max] < 999
					||
					app.btl_emy_no[idx - app.btl_ply_max] >= 1005)
					){
						btl_emy_animation_req( idx  - app.btl_ply_max, 1, 0, 0 );
						btl_emy_animation_req( idx - app.btl_ply_max, 2, 0, 0 );
				}
			}
			// One fewer living enemy. The defeat count saturates at 100.
			app.btl_mst_max--;
			app.btl_mst_death_cnt++;		//倒した敵数
			if(app.btl_mst_death_cnt > 100){
				app.btl_mst_death_cnt = 100;
			}

			area_data_del( app,idx );
			// Rewards and drops are skipped when hoshoku_flg is set or mode is 2.
			if(app.hoshoku_flg == false && mode != 2){
				int a;
				a = 0;
				// The level offset a is 0, 7 or 14 depending on scr_flg[140], which also scales
				// rewards below.
				if( app.scr_flg[140] == 2 ){
					a = 7;
				} else if( app.scr_flg[140] == 3 ) {
					a = 14;
				}

				int get_p;

				get_p = 100;
				// Lowers the reward percent by 10 per level that the party average exceeds the
				// enemy level plus a, down to a floor of 50. For example, average 20, enemy level
				// 12 and a = 0 give 100 - 80 = 20, clamped to 50. With a = 7 the result is 90.
				if(app.btl_chr_lv_ave > app.btl_chr_lv[idx]+a){
					get_p -= 10 * ((app.btl_chr_lv_ave) - (app.btl_chr_lv[idx]+a));
					if(get_p < 50){
						get_p = 50;
					}
				}

				exp = gold = 0;

				exp = btl_emy_stat_get( 100   *   app.monster_dat_tbl[idx-app.btl_ply_max][14]    /100   , app.btl_chr_lv[idx],6 );
				gold = btl_emy_stat_get( 100   *   app.monster_dat_tbl[idx-app.btl_ply_max][15]    /100   , app.btl_chr_lv[idx],7 );

				// When escaping with flg2 bit 0x00400000 set, experience and gold are multiplied
				// by 4. btl_chr_clear preserves this bit.
				if( app.btl_esc_flg && (app.btl_chr_flg2[idx] & 0x00400000) != 0 ){
					exp     = (exp     * 4) / 1;
					gold    = (gold    * 4) / 1;
				}
				if( app.scr_flg[140] == 2 ){
					exp = exp * 125 / 100;
					gold = gold * 125 / 100;
				} else if( app.scr_flg[140] == 3 ) {
					exp = exp * 150 / 100;
					gold = gold * 150 / 100;
				}

				// Example: exp 37 at scr_flg[140] = 3 becomes 55, then 55*90/100 = 49. Experience
				// is floored at 1, but gold may reach 0.
				exp = exp * get_p / 100;
				if( exp == 0 ){
					exp = 1;
				}

				gold = gold * get_p / 100;

				// Each kill beyond the first adds 5 percent as a bonus. For example, over_kill_num
				// 3 and exp 49 give 49*10/100 = 4. Each bonus is at least 1.
				if(app.over_kill_num[idx] > 1){
					bonus = exp * (5 * (app.over_kill_num[idx]-1)) / 100;
					if( bonus <= 0 ){
						bonus = 1;
					}
					app.btl_get_exp_bonus+=(int)bonus;
					bonus = gold * (5 * (app.over_kill_num[idx]-1)) / 100;
					if( bonus <= 0 ){
						bonus = 1;
					}
					app.btl_get_gold_bonus+=(int)bonus;
				}

				app.btl_get_exp += (int)exp;
				app.btl_get_gold += (int)gold;

				app.btl_get_exp_bonus     += (int)(exp     * (b_exp_p - 1));
				app.btl_get_gold_bonus    += (int)(gold    * (b_gold_p - 1));

				// Each running total saturates at 9999999.
				if(app.btl_get_exp > 9999999)
				{
					app.btl_get_exp = 9999999;
				}

				if(app.btl_get_gold > 9999999)
				{
					app.btl_get_gold = 9999999;
				}

				if(app.btl_get_exp_bonus > 9999999)
				{
					app.btl_get_exp_bonus = 9999999;
				}

				if(app.btl_get_gold_bonus > 9999999)
				{
					app.btl_get_gold_bonus = 9999999;
				}

				// Picks the skill-point base from the first set bit of monster column 21 (0x01,
				// 0x02 or 0x04). Otherwise the base is 15 when not escaping, or 1 + level/10 when
				// escaping, multiplied by 3 or 5 for certain sizes. For example, level 20 with bit
				// 0x02 gives 15, and scr_flg[140] = 3 makes it 22.
				if( ( app.monster_dat_tbl[idx-app.btl_ply_max][21] & 0x01 ) != 0 )
					j = 5   +   app.btl_chr_lv[idx]/4;
				else if( ( app.monster_dat_tbl[idx-app.btl_ply_max][21] & 0x02 ) != 0 )
					j = 10   +   app.btl_chr_lv[idx]/4;
				else if( ( app.monster_dat_tbl[idx-app.btl_ply_max][21] & 0x04 ) != 0 )
					j = 30   +   app.btl_chr_lv[idx]/4;
				else if( !app.btl_esc_flg )
					j = 15   +   app.btl_chr_lv[idx]/4;
				else{
					j = 1   +   app.btl_chr_lv[idx]/10;
					if( app.btl_chr_size[idx] == 4 || app.btl_chr_size[idx] == 3 || app.btl_chr_size[idx] == 6 )
						j = j * 3;
					else if( app.btl_chr_size[idx] == 2 )
						j = j * 5;
				}
				if( app.btl_esc_flg && (app.btl_chr_flg2[idx] & 0x00400000) != 0 ){
					j = (j * 8) / 1;
					Update_Counter( app, 924, 1 );
				}
				if( app.scr_flg[140] == 2 ){
					j = j * 125 / 100;
				} else if( app.scr_flg[140] == 3 ) {
					j = j * 150 / 100;
				}
				// Overkill adds one bonus skill point per extra kill.
				if( app.over_kill_num[idx] > 0 ){
					app.btl_get_skill_point_bonus += app.over_kill_num[idx]-1; 
				}
				app.btl_get_skill_point += j * 100 / 100;

				// Both skill-point totals saturate at 9999.
				if(app.btl_get_skill_point >= 9999)
				{
					app.btl_get_skill_point = 9999;
				}

				if(app.btl_get_skill_point_bonus >= 9999)
				{
					app.btl_get_skill_point_bonus = 9999;
				}

				// Drops are rolled only while the getItem arrays have room, scr_hensu[478] is not
				// one of the listed values, and scr_flg[142] is zero.
				if(app.get_item_cnt < KEY_DIR_10
				   && app.scr_hensu[478] != 170
				   && app.scr_hensu[478] != 173
				   && app.scr_hensu[478] != 999
				   && app.scr_hensu[478] != 999
				   && app.scr_flg[142] == 0){
					if( !app.btl_esc_flg ){
						// Columns 18, 17 and 16 are checked independently here. One enemy can
						// therefore add up to three entries, and -1 marks an empty column.
						if( app.scr_flg[140] == 3 && app.monster_dat_tbl[idx-app.btl_ply_max][18] != -1 ){
							item_drop_set( app, idx, 2 );
							iLitem = true;
						}
						if( app.monster_dat_tbl[idx-app.btl_ply_max][17] != -1 ){
							item_drop_set( app, idx, 1 );
							iLitem = true;
						}
						if( app.scr_flg[140] >= 2 && app.monster_dat_tbl[idx-app.btl_ply_max][16] != -1 ){
							item_drop_set( app, idx, 0 );
							iLitem = true;
						}
					} else {
						// On escape, the drop chance is 20 percent plus one per extra kill. A
						// 50/50 roll then picks the rare-1 path or the rare-2/rare-0 path, each
						// gated by btl_drop_rnd_tbl.
						j = 20;
						if(app.over_kill_num[idx] > 1){
							j += app.over_kill_num[idx]-1;
						}
						if( srnd(app)%100 < j ){
							if( srnd(app)%100 < 50 ){
								if( srnd(app)%100 < btl_drop_rnd_tbl[(int)app.scr_flg[140]][0] && app.monster_dat_tbl[idx-app.btl_ply_max][17] != -1 ){
									item_drop_set( app, idx, 1 );
									iLitem = true;
								}
							} else {
								if( srnd(app)%100 < btl_drop_rnd_tbl[(int)app.scr_flg[140]][1] ){
									if( app.monster_dat_tbl[idx-app.btl_ply_max][18] != -1 ){
										item_drop_set( app, idx, 2 );
										iLitem = true;
									}
								} else {
									if( app.monster_dat_tbl[idx-app.btl_ply_max][16] != -1 ){
										item_drop_set( app, idx, 0 );
										iLitem = true;
									}
								}
							}
						}
					}
					if( !iLitem  && app.get_item_cnt < KEY_DIR_10){
						// The chance is the sum of equipment effect 92 and formation effect 34, in
						// percent. A 66 percent roll picks rare 1, otherwise rare 2.
						j = soubi_kouka_chk( app, -1, 92 ) + jinkei_kouka_chk( app, app.keep_act_chr_idx, 34,0 );
						if( srnd(app)%100 < j ){
							if( srnd(app)%100 < 66 ){
								if( app.monster_dat_tbl[idx-app.btl_ply_max][17] != -1 ){
									item_drop_set( app, idx, 1 );
									iLitem = true;
								}
							} else {
								if( app.monster_dat_tbl[idx-app.btl_ply_max][18] != -1 ){
									item_drop_set( app, idx, 2 );
									iLitem = true;
								}
							}
						}
					}
					if( !iLitem  && app.get_item_cnt < KEY_DIR_10){
						// The guaranteed-drop flag forces a 100 percent chance. The roll j in 0–99
						// picks rare 0 below 70, rare 1 below 95, and rare 2 otherwise. A -1
						// column falls through, so j = 80 with column 17 empty tries column 18.
						if( app.btl_drop_kakutei_flg ){
							app.rare_percentage_up = 100;
						}
						if( srnd(app)%100 < app.rare_percentage_up ){
							j = srnd(app)%100;
							if( app.monster_dat_tbl[idx-app.btl_ply_max][16] != -1 && j < 70 ){
								item_drop_set( app, idx, 0 );
								iLitem = true;
							} else if( app.monster_dat_tbl[idx-app.btl_ply_max][17] != -1 && j < 95 ){
								item_drop_set( app, idx, 1 );
								iLitem = true;
							} else if( app.monster_dat_tbl[idx-app.btl_ply_max][18] != -1 ){
								item_drop_set( app, idx, 2 );
								iLitem = true;
							}
						}
					}
					// Gives item 223 an extra 33 percent chance while fewer than two are held.
					if( !iLitem && app.monster_dat_tbl[idx-app.btl_ply_max][16] == 223 && get_have_item_num( app, 223, 0 ) < 2 ){
						if ( srnd(app)%100 < 33 ){
							item_drop_set( app, idx, 0 );
							iLitem = true;
						}
					}
					// The rare boost applies to one enemy's roll only.
					app.rare_percentage_up = 0;
				}
				Update_Counter( app, 1260, 1 );
			}
			// Set after btl_chr_clear zeroed flg, so this bit is the only flg bit left besides a
			// restored 0x02000000.
			app.btl_chr_flg[idx] |= 0x0020;
			app.btldeathTime = 21;
			if(app.btl_emy_no[idx  - app.btl_ply_max] == 999){
				app.btldeathTime = 42;
			}

			// Enemy 999 takes down every other enemy that still has HP through recursive mode-0
			// calls. Each call zeroes that enemy's HP, so the loop never revisits it.
			if(app.btl_emy_no[idx  - app.btl_ply_max] == 999){

				for(j = app.btl_ply_max; j < app.btl_chr_max; j++ ){
					if(app.btl_chr_hp[j] > 0){
						btl_death_set( app, j, 0);
					}
				}
			}else if(app.scr_hensu[478] == 999){
				app.btl_act_que_time_cnt[app.btl_ply_max+1] = 0;
			}

			for( j=0;j<mon_count.GetLength(0);j++ ){
				if( app.btl_emy_no[idx-app.btl_ply_max] == mon_count[j,1] ){
					app.scr_hensu[ (int)mon_count[j,0] ] = 1;
				}
			}

			// Only the first matching row is counted, because of the break. The counter stops
			// rising at the cap in column 2.
			for( j=0;j<sub_quest_mon_cnt.GetLength(0);j++ ){
				if( app.scr_flg[ (int)sub_quest_mon_cnt[j,1] ] == 1 && app.btl_emy_no[idx-app.btl_ply_max] == sub_quest_mon_cnt[j,4] ){
					if( app.scr_flg[ (int)sub_quest_mon_cnt[j,3] ] < sub_quest_mon_cnt[j,2] ){
						app.scr_flg[ (int)sub_quest_mon_cnt[j,3] ]++;
					}
					break;
				}
			}

			if( app.btl_efe_obj_id_emy[idx-app.btl_ply_max] != null ){	//ヒントエフェクト
				GameObject.Destroy(app.btl_efe_obj_id_emy[idx-app.btl_ply_max]);
				app.btl_efe_obj_id_emy[idx-app.btl_ply_max] = null;
				GSYS.res_unload_req_flg = 1;
			}
			// Any enemy death requests deletion of this object while it is non-null. The field is
			// not cleared here.
			if( app.lboss_gokou_id != null ){
				g3d_del_req(app.lboss_gokou_id);
			}
		}
		// Writes back the flag bits captured at the start.
		if( mode != 3 ){
			if( tmp_okata ){
				app.btl_chr_flg[idx] |= 0x02000000;
			}
			if( tmp_nemunai ){
				app.btl_chr_flg3[idx] |= 0x0080;
			}
			if( tmp_ui ){
				app.btl_chr_flg3[idx] |= 0x0010;
			}
			if( tmp_nemunai2 ){
				app.btl_chr_flg3[idx] |= 0x0004;
			}
			if( tmp_shouki ){
				app.btl_chr_flg2[idx] |= 0x00000008;
			}
			if( tmp_sakotsu ){
				app.btl_chr_flg2[idx] |= 0x00000004;
				app.btl_chr_stat[idx] |= 0x4000;
			}
			// Reports extra kills of enemies to counter 1170, then resets the overkill count for
			// the next death.
			if(app.over_kill_num[idx] > 1 && idx >= app.btl_ply_max ){
				Update_Counter( app, 1170, app.over_kill_num[idx] - 1 );
			}
			app.over_kill_num[idx] = 0;
		}
	}

/* item_drop_set */
	void item_drop_set( GameLib app, int idx, int rare )
	{
		// The first drop requests its effect with d_ef 1, and later drops use 0. Nothing in this
		// method clears item_drop_efe_req_flg again.
		int d_ef = 1;
		if( app.item_drop_efe_req_flg ){
			d_ef = 0;
		}
		// rare 0, 1 and 2 select monster columns 16, 17 and 18. Enemy level, rare level, weapon
		// offset and item id share one get_item_cnt slot, which the post-increment advances. Any
		// other rare value records nothing.
		if ( rare == 0 ){
			app.getItemEmyLv[app.get_item_cnt] = app.btl_chr_lv[idx];
			app.getItemRareLv[app.get_item_cnt] = 0;
			app.getItemWepOfs[app.get_item_cnt] = 
				(short)jinkei_kouka_chk( app, app.keep_act_chr_idx, 33, 0 );
			app.getItem[app.get_item_cnt++] = (short)app.monster_dat_tbl[idx-app.btl_ply_max][16];
			efe_pos_set( app, idx ,0 );
			effect_request2( drop_item_efe_no_get( app,app.monster_dat_tbl[idx-app.btl_ply_max][16],0 ),app.efe_pos[0],app.efe_pos[1],app.efe_pos[2],idx+1,0,btl_efe_size_get( app, idx ),tag_pos_vec_get( app, idx ),tag_pos_vec_get( app, idx ), d_ef );
			app.item_drop_efe_req_flg = true;
		} else if( rare == 1 ){
			app.getItemEmyLv[app.get_item_cnt] = app.btl_chr_lv[idx];
			app.getItemRareLv[app.get_item_cnt] = 1;
			app.getItemWepOfs[app.get_item_cnt] = 
				(short)jinkei_kouka_chk( app, app.keep_act_chr_idx, 33, 0 );
			app.getItem[app.get_item_cnt++] = (short)app.monster_dat_tbl[idx-app.btl_ply_max][17];
			efe_pos_set( app, idx ,0 );
			effect_request2( drop_item_efe_no_get( app,app.monster_dat_tbl[idx-app.btl_ply_max][17],1 ),app.efe_pos[0],app.efe_pos[1],app.efe_pos[2],idx+1,0,btl_efe_size_get( app, idx ),tag_pos_vec_get( app, idx ),tag_pos_vec_get( app, idx ), d_ef );
			app.item_drop_efe_req_flg = true;
		} else if( rare == 2 ){
			app.getItemEmyLv[app.get_item_cnt] = app.btl_chr_lv[idx];
			app.getItemRareLv[app.get_item_cnt] = 2;
			app.getItemWepOfs[app.get_item_cnt] = 
				(short)jinkei_kouka_chk( app, app.keep_act_chr_idx, 33, 0 );
			app.getItem[app.get_item_cnt++] = (short)app.monster_dat_tbl[idx-app.btl_ply_max][18];
			efe_pos_set( app, idx ,0 );
			effect_request2( drop_item_efe_no_get( app,app.monster_dat_tbl[idx-app.btl_ply_max][18],2 ),app.efe_pos[0],app.efe_pos[1],app.efe_pos[2],idx+1,0,btl_efe_size_get( app, idx ),tag_pos_vec_get( app, idx ),tag_pos_vec_get( app, idx ), d_ef );
			app.item_drop_efe_req_flg = true;
		}
	}

/* btl_que_chr_del */
	void btl_que_chr_del( GameLib app, int idx )
	{
		int i;

		// Shifts entries after the found position left by one within the live range. The last live
		// slot keeps a duplicate. For example, [3,5,1,4] with 4 live and idx 5 becomes [3,1,4,4].
		i = que_tbl_pos_get( app,idx );

		for( i = i+1; i < app.btl_chr_max-app.btl_chr_death; i++ ){
			app.btl_act_que_tbl[i-1] = app.btl_act_que_tbl[i];
		}

		// Applies the same shift to the backup queue, which may hold a different order.
		i = que_tbl_pos_get2( app,idx );

		for( i = i+1; i < app.btl_chr_max-app.btl_chr_death; i++ ){
			app.btl_act_que_tbl_back[i-1] = app.btl_act_que_tbl_back[i];
		}
	}

/* que_tbl_pos_get */
	int que_tbl_pos_get( GameLib app, int idx )
	{
		int i;

		// Linear scan that returns the first matching slot, or KEY_DIR_SC_UP when idx is absent.
		for( i = 0; i < KEY_DIR_SC_UP && app.btl_act_que_tbl[i] != idx; i++ ){
		}

		return i;
	}

/* que_tbl_pos_get2 */
	int que_tbl_pos_get2( GameLib app, int idx )
	{
		int i;

		for( i = 0; i < KEY_DIR_SC_UP && app.btl_act_que_tbl_back[i] != idx; i++ ){
		}

		return i;
	}

/* btl_que_chr_pos_set */
	void btl_que_chr_pos_set( GameLib app, int idx, int set_idx )
	{
		int i;

		// Zero HP passes this check. Only negative HP returns.
		if( app.btl_chr_hp[idx] < 0 )
			return;
		i = que_tbl_pos_get( app, idx );
		
		if( i >= KEY_DIR_SC_UP )
			return;
		// After removal, walks from the last live slot downward, shifting right until reaching
		// set_idx, and writes idx there. For example, [3,1,4,4] with set_idx 1 becomes [3,5,1,4].
		// A set_idx past the end lands in the last live slot.
		btl_que_chr_del( app, idx );
		for( i = app.btl_chr_max-app.btl_chr_death-1; i >= 0; i-- ){
			if( i <= set_idx ){
				app.btl_act_que_tbl[i] = (short)idx;
				break;
			} else if( i > 0 ){
				app.btl_act_que_tbl[i] = app.btl_act_que_tbl[i-1];
			}
		}
		// In the tutorial, every queue time counter restarts at zero.
		if( app.btl_tut_flg != 0 ){
			for( i = 0; i < KEY_DIR_SC_UP; i++ ){
				app.btl_act_que_time_cnt[i] = 0;
			}
		}

	}

/* btl_que_chr_pos_ini_init */
	void btl_que_chr_pos_ini_init( GameLib app )
	{
		for( int i = 0; i < KEY_DIR_SC_UP; i++ ){
			// -1 marks the slot as having no recorded initial position.
			app.btl_que_chr_pos_ini[i] = -1;
		}
	}
/* btl_chr_clear */
	void btl_chr_clear( GameLib app, int idx )
	{
		app.btl_chr_flg[idx] = 0;
		app.btl_chr_flg2[idx] &= unchecked((int)0x8D400400);
		app.btl_chr_flg3[idx] = 0;
		app.btl_chr_stat[idx] = 0;
		app.btl_chr_add_str[idx] = 0;
		app.btl_chr_add_def[idx] = 0;
		app.btl_chr_add_agl[idx] = 0;
		app.btl_chr_add_mnd[idx] = 0;
		app.btl_chr_add_mdef[idx] = 0;
		app.btl_chr_add_str2[idx] = 0;
		app.btl_chr_add_def2[idx] = 0;
		app.btl_chr_add_agl2[idx] = 0;
		app.btl_chr_add_mnd2[idx] = 0;
		app.btl_chr_add_mdef2[idx] = 0;
		app.btl_chr_atk2[idx] = 0;
		app.btl_chr_mnd2[idx] = 0;
		app.btl_chr_mdef2[idx] = 0;
		app.btl_chr_alpha[idx] = 100;
		app.btl_chr_alpha_now[idx] = 1.0f;
		// Battle stats return to their kept base values, undoing temporary buffs.
		app.btl_chr_str[idx] = app.btl_chr_str_keep[idx];
		app.btl_chr_def[idx] = app.btl_chr_def_keep[idx];
		app.btl_chr_mnd[idx] = app.btl_chr_mnd_keep[idx];
		app.btl_chr_mdef[idx] = app.btl_chr_mdef_keep[idx];
		app.btl_chr_agl[idx] = app.btl_chr_agl_keep[idx];
		app.kp_add_fuyuu_ofs_y[idx] = 0;
		app.kp_add_mini_ofs_x[idx] = 0;
		app.btl_up_damage[idx] = 0;

		//state counter
		for( int i = 0; i < KEY_DIR_25; i++ ){
			// Zeroes each of the KEY_DIR_25 state counters.
			stat_counter_set( app, idx, i, 0, 0 );
		}
	}




}

/*
 * Settles a won battle and drives the result screen. btl_pha_result_ini_set runs once at the
 * start. It scales and caps the experience, gold and skill-point rewards, pays the gold, grants
 * the dropped items and counter-based extras, and may roll a treasure box. blt_pha_result_control
 * then runs every frame. It moves through the bits of result_phase: reward count-down, level-up
 * and skill screens, the item list, the treasure-box dialog, and finally the exit. The tbox_
 * helpers choose a box's type and contents, open it at once or park it in one of four slots in
 * scr_hensu, and mirror those slots to sys_save.
 */
using UnityEngine;
using UnityEngine.UI;

public partial class gameSystem
{


    //[宝箱の種類-1] {アイテム番号, 個数, 確率 (1000分率)} の組。どの箱も 23 番を種類に応じた個数
    short[][] takara_tbl = {
        new short[] { 23, 1, 1000 }, new short[] { 23, 2, 1000 }, new short[] { 23, 3, 1000 }, new short[] { 23, 5, 1000 },
    };


	/// <summary>
	/// One-time setup on entering the result phase. The reward totals written back to app here are
	/// the starting values that blt_pha_result_control counts down.
	/// </summary>
	void btl_pha_result_ini_set( GameLib app )
	{

		// The player speed is stored as speed minus one and restored at the end as 1 +
		// sys_save[144]. For example, 2.0 is saved as 1 and later read back as 2.0. The result
		// screen itself always runs at speed 1.
		app.sys_save[ 144 ] = (sbyte)( this.ply_speed - 1.0f );
		this.ply_speed = (float)1;
		btl_auto_motion_reset( app );

		btl_jyou_efe_speed_reset( app );

		int 	ii, base_num, us;
		int		key_base, jj;
		int		oy;


		long	exp_cnt 	= app.btl_get_exp;
		long	exp_cnt2	= app.btl_get_exp_bonus;

		long	gld_cnt 	= app.btl_get_gold;
		long	gld_cnt2	= app.btl_get_gold_bonus;

		long	sp_cnt		= app.btl_get_skill_point;
		long	sp_cnt2		= app.btl_get_skill_point_bonus;

		app.sftKeyChg		= (sbyte)( 0 );
		app.sftKeyChg2		= (sbyte)( 0 );

		app.btl_pha			= KEY_DIR_5;
		btl_eve_work_init( app );

		// Each rate pair acts as a multiplier equal to their sum minus one. Rates of 1 and 1 give
		// ×1; rates of 2 and 1 give ×2. The debug factors below multiply again by the flag value
		// plus one.
		exp_cnt				*= (long)( ( app.get_exp_late + app.get_exp_late2 ) - 1 );
		gld_cnt				*= (long)( ( app.get_gold_late + app.get_gold_late2 ) - 1 );

		exp_cnt				*= (long)( app.debExpFlg + 1 );
		sp_cnt				*= (long)( app.debSklExpFlg + 1 );

		gld_cnt				*= (long)( app.debGldNum + 1 );

		// The base values are capped before their halves feed the bonuses. Otherwise the gold-up
		// and skill-point-up bonuses could grow from uncapped totals.
		if( exp_cnt > 9999999 ) exp_cnt = ( 9999999 );
		if( gld_cnt > 9999999 ) gld_cnt = ( 9999999 );
		if( sp_cnt > 9999 	) sp_cnt = ( 9999 );

		if( app.btl_gold_up_flg ) gld_cnt2 += gld_cnt / (long)2;
		if( app.btl_sp_up_flg 	) sp_cnt2 += sp_cnt / (long)2;

		draw_2d_req_init( app );

		btl_hp_hensu_set( app );


		// Only this progress value decides whether a box may drop. Below it, the box state is
		// cleared so a stale box from an earlier battle cannot appear.
		if( app.scr_hensu[ 1 ] >= 65 )
		{

			tbox_DropCheck( app );
		}
		else
		{

			app.tboxType = 0;
			app.tbox_rewardCheck = false;
			app.tbox_rewardErrFlg = false;
		}

		if( exp_cnt > 9999999 )		exp_cnt = ( 9999999 );
		if( gld_cnt > 9999999 )		gld_cnt = ( 9999999 );
		if( exp_cnt2 > 9999999 )		exp_cnt2 = ( 9999999 );

		if( sp_cnt2 > 9999 )		sp_cnt2 = ( 9999 );
		if( gld_cnt2 > 9999999 )	gld_cnt2 = ( 9999999 );

		long us_cnt;

		// Percentage effects add base × percent / 100 to the bonus. For example, 1000 experience
		// with a 20 result adds 200. Most checks treat -1 as "no effect", but the KEY_DIR_28 and
		// jinkei 5 checks skip only on 0.
		us_cnt = soubi_kouka_chk( app, -1, KEY_DIR_28 );
		if( us_cnt != 0 )	exp_cnt2 += (long)( (long)( exp_cnt * us_cnt ) / (long)100 );

		us_cnt = jinkei_kouka_chk( app, -1, KEY_DIR_16, 0 );
		if( us_cnt != -1 )	exp_cnt2 += (long)(  (long)( exp_cnt * us_cnt ) / (long)100 );

		us_cnt = soubi_kouka_chk( app, -1, KEY_DIR_30 );
		if( us_cnt != -1 )	sp_cnt2 += (long)( (long)( sp_cnt * us_cnt ) / (long)100 );

		us_cnt = soubi_kouka_chk( app, -1, KEY_DIR_MENU );
		if( us_cnt != -1 )	sp_cnt2 += (long)( us_cnt );

		us_cnt = jinkei_kouka_chk( app, -1, KEY_DIR_14, 0 );
		if( us_cnt != -1 )	sp_cnt2 += (long)( us_cnt );

		us_cnt = soubi_kouka_chk( app, -1, KEY_DIR_29 );
		if( us_cnt != -1 )	gld_cnt2 += (long)( (long)( gld_cnt * us_cnt ) / (long)100 );

		us_cnt = jinkei_kouka_chk( app, -1, 5, 0 );
		if( us_cnt != 0 )	gld_cnt2 += (long)( (long)( gld_cnt * us_cnt ) / (long)100 );

		if( exp_cnt > 9999999 )		exp_cnt = ( 9999999 );
		if( gld_cnt > 9999999 )		gld_cnt = ( 9999999 );
		if( exp_cnt2 > 9999999 )		exp_cnt2 = ( 9999999 );

		if( sp_cnt2 > 9999 )		sp_cnt2 = ( 9999 );
		if( gld_cnt2 > 9999999 )	gld_cnt2 = ( 9999999 );

		if( get_have_item_num( app, 250, 1 ) > 0 )
		{
			// The bonus is multiplied first and then the base is added n times. The combined total
			// becomes (base + bonus) × (n + 1). For example, base 100, bonus 50 and one item 250
			// give a bonus of 200, for a total of 300.
			exp_cnt2 += (long)(exp_cnt2 * (long)( (long)get_have_item_num( app, 250, 1 ) ) );
			exp_cnt2 += (long)( ( ( exp_cnt ) * (long)( get_have_item_num( app, 250, 1 ) ) ) );
		}
		if( get_have_item_num( app, 251, 1 ) > 0 )
		{
			sp_cnt2 += (long)( (long)( sp_cnt2 * (long)( (long)get_have_item_num( app, 251, 1 ) ) ) );
			sp_cnt2 += (long)( (long)( ( sp_cnt ) * (long)( get_have_item_num( app, 251, 1 ) ) ) );
		}
		if( get_have_item_num( app, 252, 1 ) > 0 )
		{
			gld_cnt2 += (long)( (long)( ( gld_cnt2 ) * (long)( get_have_item_num( app, 252, 1 ) ) ) );
			gld_cnt2 += (long)( ( ( gld_cnt ) * (long)( get_have_item_num( app, 252, 1 ) ) ) );
		}
		if( get_have_item_num( app, 259, 1 ) > 0 )
		{
			// Item 259 adds a quarter of the bonus and then a quarter of the base. For example,
			// gold 100 and bonus 40 become 40 + 10 + 25 = 75.
			gld_cnt2 += (long)( ( ( gld_cnt2 ) ) / (long)4 );
			gld_cnt2 += (long)( ( ( gld_cnt ) ) / (long)4 );
		}



		if( exp_cnt > 9999999 )		exp_cnt = ( 9999999 );
		if( gld_cnt > 9999999 )		gld_cnt = ( 9999999 );
		if( sp_cnt >= 9999 )		sp_cnt = ( 9999 );

		if( exp_cnt2 > 9999999 )		exp_cnt2 = ( 9999999 );
		if( gld_cnt2 > 9999999 )	gld_cnt2 = ( 9999999 );
		if( sp_cnt2 >= 9999 )		sp_cnt2 = ( 9999 );

		// After the final caps, every value is at most 9,999,999, so the narrowing casts to int
		// keep it.
		app.btl_get_exp 			= (int)exp_cnt;
		app.btl_get_exp_bonus 		= (int)exp_cnt2;

		app.btl_get_gold 			= (int)gld_cnt;
		app.btl_get_gold_bonus 		= (int)gld_cnt2;

		app.btl_get_skill_point 		= (int)sp_cnt;
		app.btl_get_skill_point_bonus 	= (int)sp_cnt2;

		// oy counts how many powers of ten, starting at 10, fit under exp_cnt / 2. For example,
		// 500 exp gives 500/20 = 25 and 500/200 = 2, then stops at 500/2000 = 0, so oy is 2. That
		// yields 8·1·2 + 6 = 22, while exp below 20 gives oy 0 and the value 6.
		oy = 0; us = 10;
		for( ii = 0; ii < 4; ii++ ){
			if( (long)( exp_cnt / (long)( us * 2 ) ) == 0 ) break;
			oy++;
			us *= 10;
		}



		 	app.loop_exp_point = (short)((8 * (oy - 1) * oy) + 6);

			// Walks the six party slots; -1 marks an empty slot. For each member whose value at
			// 555/1276 is positive, a negative value stored at 907 + 2·id is reset to zero.
			for( oy = 0; oy < 6; oy++ )
			{
				ii = app.scr_hensu[ 1211 + oy ];

				if( ii == -1 ) continue;
					{ if( sint_get2( app, app.scr_hensu, 555 + ii, 1276 + ii ) > 0 && sint_get( app, app.scr_hensu, 907 + ( ii << 1 ) ) < 0 ){

						sint_set( app, app.scr_hensu, 907 + ( ii << 1 ), 0 );


			        } }
			}

		for( ii = 0; ii < app.get_item_cnt; ii++ )
		{
			if( app.getItem[ ii ] >= 0 )
			{
				// IDs 80 to 139 go through btl_wep_get while weapon storage has room. If storage
				// is full, getWepSetIdx is set to -1 and no weapon is added. Every other ID is
				// added only while fewer than 99 are held.
				if( app.getItem[ ii ] >= 80 && app.getItem[ ii ] < 140 )
				{
					if( get_have_wep_num( app ) < get_now_wep_have_max( app ) )
					{
						app.getWepSetIdx[ ii ] = (short)btl_wep_get( app, app.getItem[ ii ] , app.getItemEmyLv[ ii ], app.getItemRareLv[ ii ], 0, app.getItemWepOfs[ ii ] );
					}
					else
					{
						app.getWepSetIdx[ ii ] = (short)( -1 );
					}
				}
				else
				{
					if( get_have_item_num( app, app.getItem[ ii ], 0 ) < 99 ) item_chk( app, app.getItem[ ii ], (int)1 );
				}
			}
		}


		// Base gold and bonus gold are paid separately, each taken from the capped totals.
		hen_gold_add( app, (int)app.btl_get_gold );
		hen_gold_add( app, (int)app.btl_get_gold_bonus );

		app.eat_gem_no = (sbyte)( 0 );


		app.genCnt	= (sbyte)( 0 );
		app.result_phase = (sbyte)( 0 );
		app.btl_result_flg = true;
		app.btl_result_end_cnt = 0;
		app.btl_result_end_cnt_set = false;
		app.result_end_flg = false;
		app.result_lvup_short_cut_flg = false;

		// A mayose battle runs the counter block three times, so every counter below can advance
		// or pay out up to three times.
		base_num = 1;
		if( app.mayose_btl_flg ) base_num = 3;

		for( ii = 0; ii < base_num; ii++ )
		{
			if( app.scr_hensu[ 1 ] >= 90 )
			{
				app.scr_hensu[ 1270 ]++;
				if( app.scr_hensu[ 1270 ] >= 10 )
				{
					// Every tenth qualifying battle grants one item whose ID is 39 plus srnd
					// modulo 6 (40% of the time) or modulo 5. The new ID is appended to getItem so
					// the item list shows it.
					if( srnd( app ) % 100 < 40 ) app.getItem[ app.get_item_cnt ] = (short)( 39 + srnd( app ) % 6 );
					else app.getItem[ app.get_item_cnt ] = (short)( 39 + srnd( app ) % 5 );
					app.scr_hensu[ 1270 ] = (short)( 0 );

					if( get_have_item_num( app, app.getItem[ app.get_item_cnt ], 0 ) < 99 ) item_chk( app, app.getItem[ app.get_item_cnt ], (int)1 );
					app.get_item_cnt++;

				}
			}


			if( (int)app.btl_short_cut_num < KEY_DIR_2 )
			{
				// Every third battle adds to the kakin data: 10 with item 262 held, otherwise 1.
				// The matching ID, 249 or 248, is appended only for display; item_chk is not
				// called for it.
				app.sys_save[ KEY_DIR_ANA_ALL3 ]++;
				if( app.sys_save[ KEY_DIR_ANA_ALL3 ] >= 3 )
				{

					app.sys_save[ KEY_DIR_ANA_ALL3 ] = (sbyte)0;

					if( get_have_item_num( app, 262, 1 ) > 0 )
					{
						kakin_dat_add( app, 10, 1 );
					}
					else
					{
						kakin_dat_add( app, 1, 1 );
					}
					kakin_point_update( app );

					if( get_have_item_num( app, 262, 1 ) > 0 )	(app.getItem)[ app.get_item_cnt++ ] = (short)( 249 );
					else 												(app.getItem)[ app.get_item_cnt++ ] = (short)( 248 );
				}

				app.sys_save[ 68 ]++;
				if( app.sys_save[ 68 ] >= KEY_DIR_1 )		// 15抽出撃を成功させたら武器リセットされる
				{
					shop_random_wep_reset( app );
					app.sys_save[ 68 ] = (sbyte)0;
				}

				if( app.scr_hensu[ 1 ] >= KEY_DIR_ALL )
				{
					app.sys_save[ 69 ]++;
					if( app.sys_save[ 69 ] >= 6 )
					{
						app.getItem[ app.get_item_cnt ] = (short)( 244 );
						app.sys_save[ 69 ] = (sbyte)0;

						if( get_have_item_num( app, app.getItem[ app.get_item_cnt ], 0 ) < 99 ) item_chk( app, app.getItem[ app.get_item_cnt ], (int)1 );
						app.get_item_cnt++;
					}
				}

				if( app.scr_hensu[ 1 ] >= KEY_DIR_ALL )
				{
					// Every fifth battle grants item 242, three copies if item 260 is held. Each
					// copy is checked separately against the 99 limit.
					app.sys_save[ 147 ]++;
					if( app.sys_save[ 147 ] >= 5 )
					{
						key_base = 1;

						if( get_have_item_num( app, 260, 1 ) > 0 )	key_base = 3;

						for( jj = 0; jj < key_base; jj++ )
						{
							app.getItem[ app.get_item_cnt ] = (short)( 242 );

							if( get_have_item_num( app, app.getItem[ app.get_item_cnt ], 0 ) < 99 ) item_chk( app, app.getItem[ app.get_item_cnt ], (int)1 );
							app.get_item_cnt++;
						}
						app.sys_save[ 147 ] = (sbyte)0;
					}

				}
			}
		}

		labo_exp_up( app );
	}


	/// <summary>
	/// Per-frame handler for the result screen. result_phase bits are checked in this order:
	/// KEY_DIR_18 (exit), 128, SYS_KEY_BUTTON_ON (box dialog), 2 (item list), no 4 (level-up wait),
	/// and otherwise 4 (skill list).
	/// </summary>
	void blt_pha_result_control( GameLib app )
	{
		int	ii, base_num;
		int	okiba_flg = 0;
		// These locals hold the totals from before this frame. Comparing them with app after the
		// skip logic below gives the amount to hand out this frame.
		int	exp_cnt 	= app.btl_get_exp;
		int	sp_cnt		= app.btl_get_skill_point;
		int	exp_cnt2 	= app.btl_get_exp_bonus;
		int	sp_cnt2		= app.btl_get_skill_point_bonus;

		if( ( app.result_phase & KEY_DIR_18 ) != 0 )
		{
			if( app.efe_draw_flg != 0 ) disp_efe_ctrl( app );

			// The exit waits until the battle effect has finished. It then waits for
			// btl_result_end_cnt, which drops by ply_speed per frame and is clamped at 0. After
			// that, it requests the KEY_DIR_SC_UP effect once, or leaves the battle when bit 128
			// of efe_draw_flg is set.
			if( app.battle_efe_idx == -1 || this.shared_data.efe_buff_data_efe_no[ app.battle_efe_idx ] == -1 )
			{
				if( app.btl_result_end_cnt_set && app.btl_result_end_cnt == 0 )
				{
					if( app.efe_draw_flg == 0 || ( app.efe_draw_flg & 128 ) != 0 )
					{
						if( ( app.efe_draw_flg & 128 ) != 0 )
						{
							app.result_phase = (sbyte)( 0 );
							this.ply_speed = (float)( 1 + app.sys_save[ 144 ] );
							app.gamPha = KEY_DIR_ASTER;
							btl_end_fbx_mov( app );
							efe_all_reset( 0, 0 );

							app.scr_flg[ 59 ] = (sbyte)0;
						}
						else
						{
							efe_set( app, KEY_DIR_SC_UP, 5, 9999, 9999, 0 );

						}
					}
				}
				else
				{
					app.btl_result_end_cnt -= (short)( 1 * this.ply_speed );
					if( app.btl_result_end_cnt < 0 ) app.btl_result_end_cnt = 0;
				}
			}

		}
		else
		{
			if( app.btl_get_exp > 0 || app.btl_get_exp_bonus > 0 || app.btl_get_skill_point > 0 || app.btl_get_skill_point_bonus > 0 )
			{
				if( app.result_wait >= 10 )
				{
					// A press after the first ten frames sets result_wait to KEY_DIR_SC_UP. On the
					// next frame all remaining rewards are zeroed at once. The difference check
					// below then grants the whole remainder.
					if( app.result_wait == KEY_DIR_SC_UP )
					{
						if( app.btl_get_exp > 0 || app.btl_get_exp_bonus > 0 )
						{
							app.btl_get_exp_bonus = (int)0;
							app.btl_get_exp = (int)0;
						}
						if( app.btl_get_skill_point > 0 || app.btl_get_skill_point_bonus > 0 )
						{
							app.btl_get_skill_point_bonus = (int)0;
							app.btl_get_skill_point = (int)0;
							app.result_phase = (sbyte)( 1 );			// 経験値表示終わり
						}
					}
					else if( (app.joyTrg & ( _KEY_DIR_SELECT + _KEY_DIR_0 ) ) != 0 )
					{
						app.result_wait = (sbyte)( KEY_DIR_SC_UP );
					}
				}
				else app.result_wait++;
			}

			if( exp_cnt2 != app.btl_get_exp_bonus )
			{
				// The change is given in full to every battle slot. For example, skipping with 300
				// experience left calls exp_dat_set with 300 for each of btl_ply_max members.
				base_num = exp_cnt2 - app.btl_get_exp_bonus;

				for( ii = 0; ii < app.btl_ply_max; ii++ )
				{
					exp_dat_set( app, ii, base_num );

				}
			}
			if( exp_cnt 	!= app.btl_get_exp )
			{
				base_num = exp_cnt - app.btl_get_exp;

				for( ii = 0; ii < app.btl_ply_max; ii++ )
				{
					exp_dat_set( app, ii, base_num );

				}
			}
			if( sp_cnt2 != 		app.btl_get_skill_point_bonus )
			{
				base_num = sp_cnt2 - app.btl_get_skill_point_bonus;

				for( ii = 0; ii < app.btl_ply_max; ii++ )
				{
					// Skill points go only to members with HP above zero, but the labo always
					// receives the amount.
					if( btl_chr_hp_get( app, ii ) > 0 )	nakama_level_dat_set( app, ii, base_num );
				}
				nakama_labo_set_exp( app, base_num );
			}
			if( sp_cnt 	!= 		app.btl_get_skill_point )
			{
				base_num = sp_cnt - app.btl_get_skill_point;
				for( ii = 0; ii < app.btl_ply_max; ii++ )
				{
					if( btl_chr_hp_get( app, ii ) > 0 )	nakama_level_dat_set( app, ii, base_num );
				}
				nakama_labo_set_exp( app, base_num );

			}

			if( ( app.result_phase & 128 ) != 0 )
			{
				okiba_flg = 1;

			}
			else if( ( app.result_phase & SYS_KEY_BUTTON_ON ) != 0 )
			{
				// Input is handled only while no reward error is pending. tbox_dialogFlg values: 0
				// means choosing an action, 1 means confirming it, 2 means the box has been
				// opened.
				if( app.tbox_rewardErrFlg == false )
				{
				hard_key_ctrl( app );	// キー操作制御

				if( ( app.joyTrg & _KEY_DIR_SOFT1 ) != 0 )
				{
					if( app.tbox_dialogFlg == 1 )
					{
						app.tbox_dialogFlg = 0;
						hard_key_init( app, KEY_DIR_5, 0, 0, 0, 0);
					}
				}
				else if( ( app.joyTrg & _KEY_DIR_SELECT ) != 0 ) app.joyOldOffTrg |= sc_key_tbl[ app.hard_key_now ];

				if( app.tbox_dialogFlg == 0 )
				{
					// A key in the 0x1C000 mask chooses the action in tboxSelect; opening (2)
					// requires enough keys. A key in the 0x1E0000 mask chooses action 0 with a
					// storage slot. get_sc_key_idx's result minus 3 becomes that slot.
					if( ( app.joyOldOffTrg & 0x1C000 ) != 0 )
					{
						app.tboxSelect = (short)get_sc_key_idx( app.joyOldOffTrg & 0x1C000 );
						app.tboxAkiSelect = (short)( -1 );


						if( app.tboxSelect == 2 && tbox_koukoku( app ) )
						{
							snd_req_sub( app, KEY_DIR_10, (int)1 );
							app.tbox_reward = true;
							app.tbox_rewardErrFlg = true;
							reward_req( app );
						}
						else
						{
							if( app.tboxSelect != 2 || tbox_CheckKeyNum( app ) == true )
							{
								snd_req_sub( app, KEY_DIR_10, (int)1 );
								app.tbox_dialogFlg = 1;
								hard_key_init( app, KEY_DIR_6, 0, 0, 0, 0);
							}
						}
					}
					else if( ( app.joyOldOffTrg & 0x1E0000 ) != 0 )
					{
						snd_req_sub( app, KEY_DIR_10, (int)1 );
						app.tboxSelect = (short)0;
						app.tboxAkiSelect = (short)( get_sc_key_idx( app.joyOldOffTrg & 0x1E0000 ) - 3 );
						app.tbox_dialogFlg = 1;
						hard_key_init( app, KEY_DIR_6, 0, 0, 0, 0);
					}
				}
				else
				{
					if( app.tbox_dialogFlg == 1 )
					{
						if( ( app.joyOldOffTrg & _KEY_DIR_1 ) != 0 )
						{
							switch( app.tboxSelect )
							{
								// Action 0 parks the box in the chosen slot, or in the first free
								// slot when tboxAkiSelect is -1. Action 1 ends without keeping the
								// box. Action 2 opens it and waits in dialog state 2.
								case	0:
									snd_req_sub( app, KEY_DIR_10, (int)1 );
									tbox_SetArea( app, (int)app.tboxAkiSelect );
									app.get_item_wait = (int)0;
									app.joyTrg |= _KEY_DIR_SELECT;
									app.tbox_reward = false;
									app.tbox_rewardErrFlg = false;
									okiba_flg = 1;
									app.result_end_flg = true;
									app.result_phase = 128;
									break;
								case	1:
									snd_req_sub( app, KEY_DIR_10, (int)1 );
									app.get_item_wait = (int)0;
									app.joyTrg |= (int)_KEY_DIR_SELECT;
									app.tbox_reward = false;
									app.tbox_rewardErrFlg = false;
									okiba_flg = 1;
									app.result_end_flg = true;
									app.result_phase = 128;
									break;
								case	2:
									snd_req_sub( app, KEY_DIR_10, (int)1 );
							 		tbox_OpenBox( app );
									app.tbox_dialogFlg = 2;
									break;
							}
						}
						else if( ( app.joyOldOffTrg & _KEY_DIR_0 ) != 0 )
						{
							snd_req_sub( app, KEY_DIR_10, (int)1 );
							app.tbox_dialogFlg = 0;
							hard_key_init( app, KEY_DIR_5, 0, 0, 0, 0);
						}
					}
					else if( app.tbox_dialogFlg == 2 )
					{
						if( ( app.joyOldOffTrg & _KEY_DIR_0 ) != 0 || ( app.joyTrg & _KEY_DIR_SELECT ) != 0 )
						{
							snd_req_sub( app, KEY_DIR_10, (int)1 );
							app.get_item_wait = (int)0;
							app.joyTrg |= (int)_KEY_DIR_SELECT;
							app.tbox_reward = false;
							app.tbox_rewardErrFlg = false;
							okiba_flg = 1;
							app.result_end_flg = true;
							app.result_phase = 128;
						}
					}
				}
				}
			}
			else if( ( app.result_phase & 2 ) != 0 )
			{
				if( app.result_end_flg == true )
				{
					okiba_flg = 1;
				}
				else
				{
					// The item list accepts a press only when btlaniTime equals 8. It then opens
					// the box dialog if a box dropped, or ends otherwise.
					if( app.btlaniTime == 8 && ( app.joyTrg & ( _KEY_DIR_SELECT + _KEY_DIR_0 ) ) != 0 )
					{
						if( app.tboxType != 0)
						{
							tbox_DropInit( app );
						}
						else
						{
							okiba_flg = 1;
							app.result_end_flg = true;
						}
					}
				}
			}
			else if( ( app.result_phase & 4 ) == 0 )
			{
				if( app.btl_get_exp == 0 && app.btl_get_exp_bonus == 0 && app.btl_get_skill_point == 0 && app.btl_get_skill_point_bonus == 0 )
				{
					// Once all level-up animations have ended, skill mastery is checked for every
					// member with a positive value and flag bit 0x80000 clear. The next phase is
					// then chosen: skills, item list, box dialog, or exit wait.
					if( party_lvup_ani_end_chk( app, -1 ) == 0 )
					{
						for( ii = 0; ii < app.btl_ply_max; ii++ )
						{
							if( sint_get2( app, app.scr_hensu, 555 + app.scr_hensu[ 1211 + ii ], 1276 + app.scr_hensu[ 1211 + ii ] ) > 0 && ( app.btl_chr_flg[ ii ] & 0x80000 ) == 0 )
							{
								bskill_master_chk( app, ii, (int)0 );
							}
						}


						if( party_skill_get_chk( app, 0 ) != 0 )
						{
							app.result_phase = (sbyte)( 4 );
						}
						else
						{
							okiba_flg = 1;
							if( app.get_item_cnt != 0 || app.labo_levelup != 0 )
							{
								app.btlaniTime = (int)( 0 );
								okiba_flg = 0;
								app.result_phase = (sbyte)( 2 );
								app.get_item_wait = (int)( KEY_DIR_SC_UP );
							}
							else
							{
								if( app.tboxType != 0 )
								{
									okiba_flg = 0;
									app.result_phase = SYS_KEY_BUTTON_ON;
									tbox_DropInit( app );
								}
							}
						}
					}
					else
					{
						// A press during level-up animations sets the shortcut flag instead of
						// advancing the phase.
						if( ( app.joyTrg & ( _KEY_DIR_SELECT + _KEY_DIR_0 ) ) != 0 ) app.result_lvup_short_cut_flg = true;
					}
				}
			}
			else
			{
				if( ( app.joyTrg & ( _KEY_DIR_SELECT + _KEY_DIR_0 ) ) != 0 )
				{
					base_num = 0;
					if( party_skill_get_chk( app, 0 ) != 0 )
					{
						base_num = 1;
			       		if( party_lvup_ani_end_chk( app, KEY_DIR_2 ) != 0 )
						{
							for( ii = 0; ii < app.btl_ply_max; ii++ )
							{
								// Each press moves every member whose lvup_ani is KEY_DIR_2 to the
								// next learned skill. The index is clamped to now_get_skill_max.
								// The phase advances once no skills are pending or every member
								// reports done.
								if( app.lvup_ani[ 0 ][ ii ] == KEY_DIR_2 )
								{
						       		app.get_skill_tbl_idx[ ii ]++;
						       		if( app.get_skill_tbl_idx[ ii ] > now_get_skill_max( app, ii ) ) app.get_skill_tbl_idx[ ii ] = (sbyte)now_get_skill_max( app, ii );
						       		app.lvup_ani[ 0 ][ ii ] = 0;
								}
							}
						}
					}
					if( base_num == 0 || party_skill_get_chk( app, 1 ) == app.btl_ply_max )
					{
						if( app.get_item_cnt != 0 || app.labo_levelup != 0 )
						{
							app.not_flip_cnt = (int)( 0 );
							app.btlaniTime = (int)( 0 );
							app.result_phase = (sbyte)( 2 );

							app.get_item_wait = (int)( KEY_DIR_SC_UP );
						}
			       		else
			       		{
							if( app.tboxType != 0 )
							{
								app.result_phase = SYS_KEY_BUTTON_ON;
								tbox_DropInit( app );
							}
							else
							{
								app.result_phase = KEY_DIR_18;
								app.btl_result_end_cnt = (short)( 6 );
								app.btl_result_end_cnt_set = true;
								app.not_flip_cnt = (int)( 0 );
							}
						}
					}
				}
			}

			if( okiba_flg != 0 )
			{
				// get_item_wait counts down one per frame. Presses are ignored until it reaches
				// zero, so the press that opened a screen does not also close it.
				if( ( app.joyTrg & ( _KEY_DIR_SELECT + _KEY_DIR_0 ) ) != 0 && app.get_item_wait == 0 )
				{
					if( app.battle_efe_idx == -1 || this.shared_data.efe_buff_data_efe_no[ app.battle_efe_idx ] == -1 )
					{
						app.result_phase = KEY_DIR_18;
						app.btl_result_end_cnt_set = true;
					}
				}
				if( app.get_item_wait != 0 ) app.get_item_wait--;
			}
		}
	}

	bool tbox_koukoku( GameLib app )
	{
		if( app.tboxType == 1) return false;

		return false;
	}
	/// <summary>
	/// Shows the opened-box sprite (109 to 112 for types 1 to 4) and grants the contents. Item 245
	/// goes through the ticket counter, item 247 through kakin_dat_add with the count, and any
	/// other ID through item_chk. item_chk_cnt carries the count and is set back to 1 afterwards.
	/// </summary>
	void tbox_OpenBox( GameLib app )
	{

			int	[] tboxOpenTbl = { 109,110,111,112 };

		draw_2d_req( app, tboxOpenTbl[ app.tboxType-1 ], screen_ofx +480, screen_ofy +320, 0, 1 );
		req_efe_idx++;


		app.item_chk_cnt = (short)( app.tboxNum );
		if( app.tboxItemID == 245 )
		{
			AddTicket( app, app.item_chk_cnt );
			item_dat_set2( app, 245, GetTicket( app ) );
		}
		else if( app.tboxItemID == 247 )
		{
			kakin_dat_add( app, app.item_chk_cnt, 1 );
		}
		else
		{
			item_chk( app, app.tboxItemID, (int)1 );
		}

		// Keys of item 243 are passed to item_chk in mode 0, using the type's key count. This
		// happens only when tbox_rewardCheck is false; the flag is then cleared for the next box.
		if( app.tbox_rewardCheck == false )
		{
			app.item_chk_cnt = (short)tbox_GetKeyNum( app );
			if( app.item_chk_cnt != 0 )
			{
				item_chk( app, 243, (int)0 );
			}
		}
		app.item_chk_cnt = (sbyte)( 1 );
		app.tbox_rewardCheck = false;

		Update_Counter( app, 1198, 1 );
		Update_Counter( app, 1210, 1 );
	}

	/// <summary>
	/// Grants the box stored in slot pos in the same way tbox_OpenBox does. It then zeroes the
	/// slot's type, item and count, which marks the slot free for tbox_SetArea and tbox_DropCheck.
	/// </summary>
	void tbox_SetItem( GameLib app, int pos )
	{
		app.item_chk_cnt = (short)app.scr_hensu[ 3708 + pos ];
		short itemID = (short)app.scr_hensu[ 3702 + pos ];
		if( itemID == 245 )
		{
			AddTicket( app, app.item_chk_cnt );
			item_dat_set2( app, 245, GetTicket( app ) );
		}
		else if( itemID == 247 )
		{
			kakin_dat_add( app, app.item_chk_cnt, 1 );
		}
		else
		{
			item_chk( app, itemID, (int)1 );
		}

		app.item_chk_cnt = (sbyte)( 1 );

		app.scr_hensu[ 3696 + pos ] = (short)( 0 );
		app.scr_hensu[ 3702 + pos ] = (short)( 0 );
		app.scr_hensu[ 3708 + pos ] = (short)( 0 );

		Update_Counter( app, 1198, 1 );
		Update_Counter( app, 1210, 1 );
	}
	bool tbox_CheckKeyNum( GameLib app )
	{
		return tbox_GetKeyNum( app ) <= get_have_item_num( app, 243, (int)1 );
	}

	/// <summary>
	/// With idx -1, the first slot whose type and sys_save[129 + slot] are both zero is used. For
	/// example, with slots 0 and 1 taken, the box goes to slot 2. The slot is then timed and
	/// persisted.
	/// </summary>
	void tbox_SetArea( GameLib app, int idx = -1 )
	{
		if( idx == -1 )
		{

			for( int ii = 0; ii < 4; ii++ )
			{
				if( app.scr_hensu[ 3696 + ii ] == 0 && app.sys_save[ 129 + ii ] == 0 )
				{
					idx = ii;
					break;
				}
			}
		}

		app.scr_hensu[ 3696 + idx ] = (short)app.tboxType;
		app.scr_hensu[ 3702 + idx ] = (short)app.tboxItemID;
		app.scr_hensu[ 3708 + idx ] = (short)app.tboxNum;
		set_ueki_time( app, idx );
		tbox_SysSet( app );
	}

	/// <summary>
	/// Packs the four slots into sys_save and saves them. Type and count are stored as sbyte, so
	/// they must stay within -128 to 127. The other seven values take two bytes each through
	/// bdat_set. The offsets must match tbox_SysGet exactly.
	/// </summary>
	void tbox_SysSet( GameLib app )
	{
		for( int ii = 0; ii < 4; ii++ )
		{
			app.sys_save[ 260 + ii ] = (sbyte)app.scr_hensu[ 3696 + ii ];
			bdat_set( app, app.sys_save, 264 + ii*2, app.scr_hensu[ 3702 + ii ], 2 );
			app.sys_save[ 272 + ii ] = (sbyte)app.scr_hensu[ 3708 + ii ];
			bdat_set( app, app.sys_save, 276 + ii*2, app.scr_hensu[ 3714 + ii ], 2 );
			bdat_set( app, app.sys_save, 284 + ii*2, app.scr_hensu[ 3720 + ii ], 2 );
			bdat_set( app, app.sys_save, 292 + ii*2, app.scr_hensu[ 3726 + ii ], 2 );
			bdat_set( app, app.sys_save, 300 + ii*2, app.scr_hensu[ 3732 + ii ], 2 );
			bdat_set( app, app.sys_save, 308 + ii*2, app.scr_hensu[ 3738 + ii ], 2 );
			bdat_set( app, app.sys_save, 316 + ii*2, app.scr_hensu[ 3744 + ii ], 2 );
		}

		data_idx_save( app, app.sys_save, 0, 0, 356 );
	}
	/// <summary>
	/// Inverse of tbox_SysSet: it rebuilds the slot arrays in scr_hensu from sys_save at the same
	/// offsets.
	/// </summary>
	void tbox_SysGet( GameLib app )
	{
		for( int ii = 0; ii < 4; ii++ )
		{
			app.scr_hensu[ 3696 + ii ] = app.sys_save[ 260 + ii ];
			app.scr_hensu[ 3702 + ii ] = (short)bdat_get( app, app.sys_save, 264 + ii*2, 2 );
			app.scr_hensu[ 3708 + ii ] = app.sys_save[ 272 + ii ];
			app.scr_hensu[ 3714 + ii ] = (short)bdat_get( app, app.sys_save, 276 + ii*2, 2 );
			app.scr_hensu[ 3720 + ii ] = (short)bdat_get( app, app.sys_save, 284 + ii*2, 2 );
			app.scr_hensu[ 3726 + ii ] = (short)bdat_get( app, app.sys_save, 292 + ii*2, 2 );
			app.scr_hensu[ 3732 + ii ] = (short)bdat_get( app, app.sys_save, 300 + ii*2, 2 );
			app.scr_hensu[ 3738 + ii ] = (short)bdat_get( app, app.sys_save, 308 + ii*2, 2 );
			app.scr_hensu[ 3744 + ii ] = (short)bdat_get( app, app.sys_save, 316 + ii*2, 2 );
		}

	}

    /// <summary>
    /// Rolls for a box drop. No drop is possible without a free slot, and in that case the pity
    /// counter does not move.
    /// </summary>
    bool tbox_DropCheck( GameLib app )
	{
		app.tboxType = 0;
	   	app.tbox_rewardCheck = false;
		app.tbox_rewardErrFlg = false;





		int	haveTBoxNum = 0;

		int	ii;
		for( ii = 0; ii < 4; ii++ )
		{
			if( app.scr_hensu[ 3696 + ii ] == 0 && app.sys_save[ 129 + ii ] == 0 ) haveTBoxNum++;
		}





		if( haveTBoxNum == 0 )
		{

			return false;
		}


		// The pity counter at scr_hensu[1274] guarantees a drop once it reaches 10. It is cleared
		// on every drop.
		if( app.scr_hensu[ 1274 ] >= 10 )
		{
			app.scr_hensu[ 1274 ] = (short)0;
			tbox_DropSet( app );
			return true;
		}


		int	rate = srnd( app ) % 100;

		// Chance in percent is 10 + 5 × counter, plus the jinkei bonus and tbox_boss. For example,
		// a counter of 4 with no bonuses gives rate < 30, a 30% chance. Each miss raises the
		// counter, to at most 10.
		if( rate < 10 + ( app.scr_hensu[ 1274 ] * 5 ) + jinkei_kouka_chk( app, -1, KEY_DIR_17, (int)0 ) + app.tbox_boss )
		{
			app.scr_hensu[ 1274 ] = (short)0;
			tbox_DropSet( app );
			return true;
		}


		if( app.scr_hensu[ 1274 ] < 10 ) app.scr_hensu[ 1274 ]++;

		return false;
	}
	/// <summary>
	/// Picks the box type from the cumulative row selected by scr_flg[140], which must be 0 to 3.
	/// For example, rate 60 in row 0 passes 49 and stops at 74, giving type 2. With item 261, a 33%
	/// roll forces rate to 99, giving type 4.
	/// </summary>
	void tbox_DropSet( GameLib app )
	{
		int	rate = srnd( app ) % 100;

		int[][] tboxRate =
		{
			//ノーマル宝箱	(1) //銀箱(2)           //銅箱(3)			//鉄箱(4)
			new int[]{ 50, 		75, 				95, 				100 },
			new int[]{ 50, 		75, 				95, 				100 },
			new int[]{ 45, 		75, 				93, 				100 },
			new int[]{ 40, 		75, 				90, 				100 },
		};
		int questTableNo;

		questTableNo = app.scr_flg[ 140 ];
		if( get_have_item_num( app, 261, 1 ) > 0 )
		{
			if( srnd( app ) % 100 < 33 )	rate = tboxRate[ questTableNo ][ 3 ] - 1;		// 昇華の鍵を持っている状態で、鍵が当選した



		}

		for( int ii = 0; ii < 4; ii++ )
		{
			if( rate <= tboxRate[ questTableNo ][ ii ] - 1 )
			{
				app.tboxType = (short)( ii + 1 );
				int itemIdx = tbox_GetOpenItemID( app, ii );


				// The chosen table entry holds the item ID, and the entry after it holds the
				// count. With type 2, this gives item 23 with a count of 2.
				app.tboxItemID = takara_tbl[ (int)ii ][ itemIdx ];
				app.tboxNum = takara_tbl[ (int)ii ][ itemIdx + 1 ];
				break;
			}
		}
	}

	/// <summary>
	/// Returns the offset of the item triple whose cumulative per-mille range covers a roll of 0 to
	/// 999. Each row has one triple weighted 1000, so every roll falls below 1000 and offset 0 is
	/// returned.
	/// </summary>
	int tbox_GetOpenItemID( GameLib app, int tBoxType )
	{

		int	rate   = srnd( app ) % 1000;
		short	idxbase = (short)( 0 );

		for( int ii = 0; ii < takara_tbl[ tBoxType ].Length; ii++ )
		{
			if( rate < takara_tbl[tBoxType][ii * 3 + 2] + idxbase )
			{
				return ii * 3;
			}
			idxbase += (short)( takara_tbl[tBoxType][ii * 3 + 2] );
		}

		return 0;
	}

	void tbox_DropInit( GameLib app )
	{
		hard_key_init( app, KEY_DIR_5, 0, 0, 0, 0);
		app.tbox_dialogFlg = 0;
		app.tboxSelect = 0;
		app.result_phase |= SYS_KEY_BUTTON_ON;
	}

	string tbox_GetItemStr( GameLib app )
	{

		// The Japanese table is used when japan is set and the English one otherwise. The count
		// appears only when it is above one.
		string	name = item_nam_tbl[ app.tboxItemID ];
		string	e_name = e_item_nam_tbl[ app.tboxItemID ];



		if( japan )
		{
			if( app.tboxNum > 1 ) return string.Format( "{0}を{1}個手に入れました。", name, app.tboxNum );
			else return string.Format( "{0}を手に入れました。", name );
		}
		else
		{
			if( app.tboxNum > 1 ) return string.Format( "Found {0} x{1}!", e_name, app.tboxNum );
			else return string.Format("Found {0}!", e_name);
		}
	}

	/// <summary>
	/// Number of item 243 keys needed to open a box: 0 for type 1, 1 for type 2, 3 for type 3, 6
	/// for type 4, and 1 for any other type. tbox_CheckKeyNum compares this with the number held.
	/// </summary>
	int tbox_GetKeyNum( GameLib app )
	{
		switch( app.tboxType )
		{
		case 1: return 0;
		case 2: return 1;
		case 3: return 3;
		case 4: return 6;

		default: return 1;
		}
	}
}

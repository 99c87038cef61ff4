/*
 * Sets up map characters in the 190 gchr slots, tracks which treasure boxes are open, and queues
 * character sprites for a later draw pass. gchr_init clears the per-map state, then each
 * gchr_Chara call turns one map record into a live slot. Along the way it restores the player from
 * saved scr_hensu values, opens boxes already recorded as opened, and marks the mini map. Box
 * state is one bit per box, packed 16 to an scr_hensu entry from 481 on, at an offset taken from
 * map_item_max_sum. top_draw_chr_req fills a queue that top_draw_chr_disp replays through draw_chr
 * and draw_chr_alpha, and the small helpers pack multi-byte values into sbyte and short arrays.
 */
using UnityEngine;

public partial class gameSystem  {




	// The BGM of map n at [n - 1], one row per map (KEY_DIR_19); the data has one tune a map: 0, as on map 0.
	private short[] map_bgm_tbl = new short[KEY_DIR_19];
	private int[] map_item_max_sum;

	/// <summary>
	/// Writes the low siz bytes of dat little-endian from idx up, e.g. dat 0x1234 with siz 2 gives
	/// bdat[idx] = 0x34 and bdat[idx+1] = 0x12; bytes beyond the fourth are 0 or sign bits of dat.
	/// </summary>
	void bdat_set(GameLib app, sbyte[] bdat , int idx , int dat , int siz) // bit_width_set_byte_bytes_dat
	{
		for( int i = 0 ; i < siz ; i ++ )
		{
			bdat[idx] = (sbyte)(dat & 0xff) ;
			idx ++ ;
			dat >>= 8 ;
		}
	}

	/// <summary>
	/// Addresses bit num counting from byte idx of scr_flg, so num 11 is bit 3 of byte idx+1; a
	/// nonzero bit sets it, zero clears it.
	/// </summary>
	void bflg_set(GameLib app, int idx , int num , int bit ) // bit_width_set_flg
	{
		int 	tmp ;

		tmp = num / 8 ;
		num %= 8 ;
		
		if( bit != 0 )
		{
			app.scr_flg[idx + tmp] |= (sbyte)(1 << num) ;
		}
		else
		{
			app.scr_flg[idx + tmp] &= (sbyte)~(1 << num) ;
		}
	}

	/// <summary>
	/// Uses the same bit addressing as bflg_set and returns 1 or 0.
	/// </summary>
	int bflg_chk(GameLib app, int idx , int num )
	{
		int 	tmp ;

		tmp = num / 8 ;
		num %= 8 ;
		
		if( (app.scr_flg[idx + tmp] & (1 << num)) != 0 )	
			return 1 ;
		else
			return 0 ;
	}

	/// <summary>
	/// Joins three shorts little-endian into one unsigned 48-bit value; the 0xffff masks stop a
	/// negative short from sign-extending, so {-1, 1, 0} reads as 0x1ffff.
	/// </summary>
	long slong_get(GameLib app, short[] sdat , int idx )
	{
		long	tmp ;
		long[] a=new long[3];
		
		a[0]=(sdat[idx] );			// short
		a[1]=(sdat[ idx + 1]);		// short
		a[2]=(sdat[ idx + 2]);		// short

		tmp =   ( a[0] & 0xffff )			|
				( ( a[1] & 0xffff) << 16)	|
				( ( a[2] & 0xffff) << 32) ;
		return tmp ;
	}

	/// <summary>
	/// Inverse of slong_get: only the low 48 bits of dat are kept.
	/// </summary>
	void slong_set(GameLib app, short[] sdat , int idx , long dat )
	{
		sdat[idx  ]		= (short)(dat & 0xffff) ;
		sdat[idx + 1]	= (short)((dat >> 16) & 0xffff) ;
		sdat[idx + 2]	= (short)((dat >> 32) & 0xffff) ;
	}

	/// <summary>
	/// Read, add and write back as in slong_get and slong_set, so the total wraps modulo 2^48, e.g.
	/// 0 plus -1 reads back as 2^48 - 1.
	/// </summary>
	void slong_add(GameLib app, short[] sdat , int idx , int add )
	{
		long	tmp ;
		long[] a=new long[3];

		a[0] = 	sdat[idx] ;
		a[1] = 	sdat[idx + 1] ;
		a[2] = 	sdat[idx + 2] ;

		tmp =   ( a[0] & 0xffff )			|
				( ( a[1] & 0xffff) << 16)	|
				( ( a[2] & 0xffff) << 32) ;

		tmp += add ;

		sdat[idx  ]		= (short)(tmp & 0xffff) ;
		sdat[idx + 1]	= (short)((tmp >> 16) & 0xffff) ;
		sdat[idx + 2]	= (short)((tmp >> 32) & 0xffff) ;
	}

	/// <summary>
	/// Builds an unsigned 16-bit value from two bytes that need not be adjacent, idx low and idx2
	/// high, and subtracts chk; bytes 0x10 and 0x01 give 272, so chk 300 returns -28.
	/// </summary>
	int bdat_cmp2(GameLib app, sbyte[] sdat , int idx , int idx2 , int chk )
	{
		int	a = (sdat[idx] & 0xff) | ( (sdat[idx2] & 0xff) << 8 ) ;
		
		a -= chk ;

		return a ;
	}

	int bdat_get2(GameLib app, sbyte[] bdat , int idx , int idx2 )
	{
		int 	tmp ;

		tmp = (bdat[idx] & 0xff) | ( (bdat[idx2] & 0xff) << 8 ) ;

		return tmp ;
	}

	/// <summary>
	/// Inverse of bdat_get2; bits of dat above 16 are dropped.
	/// </summary>
	void bdat_set2(GameLib app, sbyte[] bdat , int idx , int idx2 , int dat ) // bit_width_set_byte_bytes_dat
	{
		bdat[idx] = (sbyte)( dat & 0xff) ;
		bdat[idx2] = (sbyte) ( ( dat >> 8 ) & 0xff) ;
	}

	/// <summary>
	/// gchr_init sets this back to 0.
	/// </summary>
	static int gchr_tbox_flg = 0;

	/// <summary>
	/// Vibrates only when sys_save[3] is nonzero; time only matters as 99, which suppresses it.
	/// </summary>
	void vib_time_set(GameLib app, int time )
	{
		if( app.sys_save[3] != 0 )
		{
			if( time != 99 )
				vib_set() ;
		}
	}

	int warp_use_chk(GameLib app, int chr )
	{
		int ret = 0 ;
	
		return ret ;
	}

	/// <summary>
	/// scr_hensu[271] holds a one-shot tune request; negative means none, so the map tune is
	/// chosen.
	/// </summary>
	void map_bgm_req_set(GameLib app)
	{
		if( app.scr_hensu[271] < 0 )
		{
			// Flag 75 forces tune 1; otherwise map 0 gets tune 0 and map n reads map_bgm_tbl[n-1].
			if( app.scr_flg[75] != 0 )
				bgm_req(app, 1) ;
			else if( app.scr_hensu[460] == 0 )	
				bgm_req(app, 0) ;
			else
				bgm_req(app, map_bgm_tbl[(app.scr_hensu[460] - 1)] ) ;
		}
		else
		{
			// 99 means stop the BGM; any other value is played as the tune number.
			if( app.scr_hensu[271] == 99 )
				bgm_stop(app) ;
			else
				bgm_req(app, app.scr_hensu[271] ) ;
			// Cleared to -1 so the request is applied once.
			app.scr_hensu[271] = -1;
		}
	}

	/// <summary>
	/// Clears per-map state before the gchr_Chara calls for a new map, so the values below act as
	/// start points for them.
	/// </summary>
	void gchr_init(GameLib app)
	{
		itemNumTbxTblMax = 0;

		gchr_tbox_flg = 0 ;

		gchr_rinsetu_idx = -1;

		app.mag_atk_cnt		= 0 ;
		app.ply_atr_now_eve	= -1 ;

		app.quick_save_flg	= 0 ;
		app.magTrg = app.movKey = 0 ;
		app.scr_flg[KEY_DIR_1] = 0 ;
		app.iniMesFlg = 0 ;
		app.selSys = app.selMnu = app.selItm = 0 ;
		app.cptDrw = 0 ;
		app.mnuFlg = 0 ;

		int i;
		for( i = 0 ; i < 190 ; i ++ )
		{
			app.gchr_flg[i] =	0 ;
			app.gchr_flg2[i] =	0 ;
		}

		for( i = 0 ; i < 4 ; i ++ )
		{
			app.map_item_max_keep_tbl[i][0] = 0;
			app.map_item_max_keep_tbl[i][1] = 0;
		}

		for( i = 0 ; i < KEY_DIR_18 ; i ++ )
		{
			app.tbox_map_idx_tbl[i] = 0;
		}

		app.pshChr = -1;

		app.player_walk_end_flg = 0 ;
		app.eveChrCnt = 0;

		// With -1, the first treasure box that gchr_Chara meets becomes the base slot for
		// numbering boxes.
		app.tboxIdx		= -1 ;
		app.map_tbox_idx = -1 ;

		app.mov_vec = app.mov_joy_old = 0 ;
		move_chr_init(app) ;

		for( i = 0 ; i < KEY_ALL_WORK_IDX ; i ++ )
		{
			app.worp_flg[i] = 0 ;
		}

		app.worp_chr_idx = -1 ;
		app.worp_snd_flg = 0 ;

		// 190 is one past the last slot, so the first slot gchr_Chara finds for these roles is
		// always lower and replaces it.
		app.mst_chr_idx = app.obj_chr_idx = 190 ;

		fukidasi_ctrl(app, -1) ;

		kakoi_init(app) ;

		kotei_flo_init(app) ;

		ship_btn_ctrl_init(app) ;

		app.jidou_muki = -1 ;

		app.heal_auto_pha = 0 ;

		app.riremito_pha = 0 ;

		eat_data_init(app) ;

		app.tbox_wep_param[0] = 0 ;
		app.ply_next_move_not_cnt = 0 ;
	
		app.map_full_flg = 0 ;

		app.efe_end_next_pha = 0 ;

		app.tbox_wep_idx = 0 ;
	}

	/// <summary>
	/// Builds slot num from one map record; nums of 190 or more are ignored. Positions arrive in
	/// tiles and are stored in pixels at 60 per tile.
	/// </summary>
	void gchr_Chara( GameLib app, int num , short x , short y , short image_num , sbyte muki , sbyte char_type ,
					sbyte move_type , short char_hp , short char_str , short char_def1 , short char_def2 , 
					short char_spd , sbyte char_think , sbyte char_dam , sbyte char_alp , short char_eve ,
					sbyte char_ang )
	{
		int a, b ;
		int warpFlg = 0;

		short tmp_x , tmp_y;

		if( num >= 190 )
			return ;

		x *= 60 ;
		y *= 60 ;

		// The player spawning through a warp keeps the map's spawn point in 1272/1273/477. If
		// worpPosX is set, the warp target replaces it. Flags 2 and 4 drop the walk-in and request
		// quick save mode 2, and flag 1 resets the map name at the end.
		if( (num == app.plyIdx) && (app.worpFlg != 0) )
		{
			app.scr_hensu[ 1272 ] = x ;
			app.scr_hensu[ 1273 ] = y ;
			app.scr_hensu[ 477 ] = muki ;

			if( app.worpPosX >= 0 )
			{
				x = (short)app.worpPosX ;
				y = (short)app.worpPosY ;
				muki = app.worpMuki ;
			}

			if( app.worpFlg == 2 || app.worpFlg == 4 )
			{
				app.worpWalk = 0 ;
				app.quick_save_flg =  2 ;
			}
			else if( app.worpFlg == 1 )
			{
				warpFlg = 1 ;
			}

			app.worpFlg = 0 ;
		}

		app.gchr_spc[num] = -1 ;
		// char_type 5 stores move_type in gchr_spc; move types 5 and 6 become char_type 4, so
		// unless an earlier branch below matches they reach sp_chr_req.
		if( char_type == 5 )
		{
			app.gchr_spc[num] = move_type ;
			switch(move_type)
			{
			case 5:		case 6:
				char_type = 4 ;
				move_type = 1;
				break;
			}
		}

		app.gchr_eve[num] =  (sbyte)char_eve ;
		app.gchr_flg[num] |= 0x01 ;
		app.gchr_image_num[num] = (short)(image_num & 0xff) ;

		app.gchr_ofs_x[num] = 0 ;
		app.gchr_ofs_y[num] = 0 ;

		// Image 110 keeps char_hp in para1. For others char_def2 and char_spd above 100 become
		// draw offsets minus 100, and smaller values shift the position, e.g. 130 gives ofs_x 30,
		// while 20 adds 20 to x.
		if( image_num == 110 ){ 
			app.gchr_para1[num] = char_hp ;		
		}
		else
		{
			if( char_def2 > 100 )
				app.gchr_ofs_x[num] = (sbyte)(char_def2 - 100);
			else
				x += char_def2 ;

			if( char_spd > 100 )
				app.gchr_ofs_y[num] = (sbyte)( char_spd - 100);
			else
				y += char_spd ;
		}

		app.gchr_make_x[num] = tmp_x = x ;
		app.gchr_make_y[num] = tmp_y = y ;
		app.gchr_make_muki[num]	= app.gchr_muki[num] = app.gchr_move_muki[num] = muki ;
		app.gchr_make_ang[num] = app.gchr_ang[num] = char_ang ;

		app.gchr_move_type[num] = move_type ;
		app.gchr_ptn_cnt[num] = 0 ;
		app.gchr_think_cnt[num] = 0 ;
		app.gchr_muki_chg[num] = app.gchr_act_cnt[num] = app.gchr_stp_cnt[num] = 0 ;
		app.gchr_old_x[num] = app.gchr_object_x[num] = app.gchr_x[num] = x ;
		app.gchr_old_y[num] = app.gchr_object_y[num] = app.gchr_y[num] = y ;

		app.gchr_char_type[num] = char_type ;
		app.gchr_atr_type[num] = 1;

		// Collision size is char_str by char_def1 tiles, except image 110 which is fixed at one
		// tile.
		if( image_num == 110 ){
			app.gchr_atr_size_x[num] = 60;
			app.gchr_atr_size_y[num] = 60;
		}
		else
		{
			app.gchr_atr_size_x[num] = char_str	*  60 ;
			app.gchr_atr_size_y[num] = char_def1 * 60 ;
		}

		// char_think 1 to 8 selects a pair of bits to OR into gchr_flg and gchr_flg2; values
		// outside 0 to 8 index past the table.
		if( char_think != 0 )
		{
			int[][] tbl = new int[][]{new int[]{USER_KEY_BUTTON_MAX,0}/*1*/ , new int[]{SYS_KEY_BUTTON_ON,0}/*2*/ , 
											  new int[]{128,0}/*3*/ , new int[]{128,8}/*4*/ ,  new int[]{192,8}/*5*/ ,
											  new int[]{USER_KEY_BUTTON_MAX<<15,0}/*6*/ , new int[]{USER_KEY_BUTTON_MAX<<16,0}/*7*/ , new int[]{USER_KEY_BUTTON_MAX<<17,0}/*8*/} ;
			app.gchr_flg[num] |= tbl[char_think - 1][0];
			app.gchr_flg2[num] |= tbl[char_think - 1][1] ;
		}

		// Read as an unsigned byte, an alpha above 100 sets bit 0x40000000 and loses 100, e.g.
		// byte 150 becomes 50.
		if( char_alp != 0 )
		{
			a = char_alp & 0xff ;
			if( a > 100 )
			{
				char_alp = (sbyte)(a-100) ;
				app.gchr_flg[num] |= 0x40000000 ;
			}
		}

		// After that, 0 and values out of 1 to 100 become 100, and 1 becomes 0.
		if( ( char_alp <= 0 ) || ( char_alp > 100 ) )
			char_alp = 100 ;
		else if( char_alp == 1 )
			char_alp = 0 ;

		app.gchr_alpha[num] = char_alp ;

		// Image 110 gets 1 HP; for others char_hp is reused as gchr_spc_type and HP starts at 0.
		if( image_num == 110 )
		{	
			app.gchr_hp[num]		= 1 ;
			app.gchr_hp_max[num]	= 1 ;
			app.gchr_spc_type[num]	= 0 ;
		}
		else
		{	
			app.gchr_hp[num]		= app.gchr_hp_max[num]	= 0 ;
			app.gchr_spc_type[num]	= (sbyte)char_hp ;
		}

		app.gchr_spd[num] = KEY_DIR_SC_UP ;
		app.gchr_bas_spd[num] =  8 ;

		app.gchr_make_z[num] = app.gchr_old_z[num] = app.gchr_object_z[num] = app.gchr_z[num] = app.gchr_bef_z[num] = 0 ;
		app.gchr_add_pru[num] = 0 ;
		app.gchr_add_pru_cnt[num] = app.gchr_rot_add[num] = app.gchr_rot_add_frame[num] = 0 ;
		app.gchr_talk_flg[num] = -1 ;
		app.gchr_ang_idx[num] = 0 ;
		app.gchr_blend_add_cnt[num] = 0 ;

		if( num == app.plyIdx )
		{
			app.con_mst_flg	= 0 ;
			// On continue, the saved position, spawn point and facing replace the map's values and
			// the angle is zeroed; continue_flg is cleared so this happens once.
			if( app.continue_flg != 0 )
			{
				app.gchr_old_x[num]	=  app.gchr_object_x[num] = app.gchr_x[num] = x = app.scr_hensu[455] ;
				app.gchr_old_y[num]	=  app.gchr_object_y[num] = app.gchr_y[num] = y = app.scr_hensu[456] ;

				tmp_x	= app.scr_hensu[457] ;
				tmp_y	= app.scr_hensu[458] ;
				app.gchr_make_muki[num]	=  app.gchr_muki[num] = app.gchr_move_muki[num] 
											= muki = (sbyte)app.scr_hensu[1271] ;
				app.gchr_make_ang[num] = app.gchr_ang[num] = char_ang = 0 ;

				app.con_mst_flg	= 1 ;
				app.continue_flg = 0;
				app.quick_save_cansel = 0;

				app.ply_old_x = x ;
				app.ply_old_y = y ;
			}
			else if( app.worpWalk != 0 )
			{
				// Walk-in after a warp: even facings move along x by (muki-1) steps and odd ones
				// along y by (2-muki), with steps of worpWalk/4 tiles, e.g. muki 0 and worpWalk 8
				// gives x - 120.
				if( (muki & 1) == 0 )
				{
					x += (short)((muki - 1) * (app.worpWalk / 4) * 60) ;
					app.gchr_old_x[num]	= app.gchr_object_x[num] = app.gchr_x[num] = x ;
				}
				else
				{
					y += (short)((2 - muki) * (app.worpWalk / 4) * 60) ;
					app.gchr_old_y[num]	= app.gchr_object_y[num] = app.gchr_y[num] = y ;
				}
			}

			// On map 0 or below, the position is also kept in 412/413.
			if( app.scr_hensu[460] <= 0 )
			{
				app.scr_hensu[412] = app.gchr_x[app.plyIdx] ;
				app.scr_hensu[413] = app.gchr_y[app.plyIdx] ;
			}

			app.gchr_hp[num]		= 1 ;
			app.gchr_hp_max[num]	= 1 ;

			// Stores position, spawn point and facing where the continue branch above reads them
			// back.
			app.scr_hensu[455] = x ;
			app.scr_hensu[456] = y ;

			app.scr_hensu[ 457 ] =  app.gchr_make_x[app.plyIdx] = tmp_x ;
			app.scr_hensu[ 458 ] =  app.gchr_make_y[app.plyIdx] = tmp_y ;
			app.scr_hensu[ 1271 ] = muki ;

			chara_worp(app , app.gchr_object_x[app.plyIdx] , app.gchr_object_y[app.plyIdx] , app.gchr_muki[app.plyIdx] ) ;

			app.gchr_flg[num] |= 0x6000 ;
			app.gchr_atr_type[num] = 1;

			app.scr_hensu[404] = app.gchr_muki[app.plyIdx];

			gctrl_play_make(app , num);
		}
		else if( (num == 1) && (app.gchr_image_num[num] == 154) )
		{
			app.gchr_make_x[num]	= app.gchr_old_x[num] 
									= app.gchr_object_x[num] = app.gchr_x[num] 
									= world_ride_pos_get(app, 0 , 0 ) ;
			app.gchr_make_y[num]	= app.gchr_old_y[num] 
									= app.gchr_object_y[num] = app.gchr_y[num]
									= world_ride_pos_get(app, 0 , 1 ) ;
			app.gchr_make_muki[num]		= app.gchr_muki[num] = app.gchr_move_muki[num]
					= (sbyte)world_ride_pos_get(app, 0 , 2 ) ;
			app.gchr_make_ang[num] = app.gchr_ang[num] = char_ang = 0 ;
		}
		else if( (num == 2) && (app.gchr_image_num[num] == 155) )
		{
			app.gchr_make_x[num]	= app.gchr_old_x[num] 
									= app.gchr_object_x[num] = app.gchr_x[num] 
									= world_ride_pos_get(app, 1 , 0 ) ;
			app.gchr_make_y[num]	= app.gchr_old_y[num] 
									= app.gchr_object_y[num] = app.gchr_y[num]
									= world_ride_pos_get(app, 1 , 1 ) ;
			app.gchr_make_muki[num]		= app.gchr_muki[num] = app.gchr_move_muki[num]
					= (sbyte)world_ride_pos_get(app, 1 , 2 ) ;
			app.gchr_make_ang[num] = app.gchr_ang[num] = char_ang = 0 ;

			app.gchr_flg[num] |= USER_KEY_BUTTON_MAX ;
		}
		else if( image_num == 110 || image_num == 112 )
		{
			if( app.tboxIdx == -1 )
				app.tboxIdx = num ;

			// a is the box's slot distance from the first box slot, so box numbers match only if
			// box slots are consecutive; b is the map's item count.
			a = num - app.tboxIdx ;
			b = get_map_item_cnt(app, app.scr_hensu[460] , app.scr_hensu[461] ) ;

			// Boxes recorded as opened switch to the open image and mark the mini map with -1.
			// Others take the closed image from the per-slot table when one exists and mark 3.
			if( ( a < KEY_DIR_18 ) && ( a < b ) && ( tbox_open_chk(app , app.scr_hensu[460] , a ) != 0 ) )
			{	
				tbx_open_set(app , num) ;
				mini_map_point_set(app, x ,y , app.gchr_atr_size_x[num] , app.gchr_atr_size_y[num] , -1) ;
			}
			else
			{	
				ItemTbxPicChangeTbl tbx_data = getClassItemTbxPicChangeTbl(app, num, 0);
				if (tbx_data != null)
				{
					app.gchr_image_num[num] = (short)tbx_data.picCl;
				}

				mini_map_point_set(app, x ,y , app.gchr_atr_size_x[num] , app.gchr_atr_size_y[num] , 3) ;
			}
			// Called for every box, opened or not.
			map_item_max_add(app, char_dam - 1 , a );
		}
		else if( char_type == 12 )
		{
			mini_map_point_set(app, app.gchr_x[num] , app.gchr_y[num] , app.gchr_atr_size_x[num] , app.gchr_atr_size_y[num] , 2) ;
		}
		else if( char_type == KEY_DIR_SC_DN )
		{
			// Move type 0 records the warp character and types 1 and 2 keep the lowest slot seen;
			// all three become char_type 2, move 1 with KEY_DIR_2 set, while type 3 is left as is.
			app.gchr_flg2[num] = 2;

			switch(move_type)
			{
			case 0:
				app.worp_chr_idx = num ;
				app.gchr_flg[num] |= KEY_DIR_2 ;
				app.gchr_char_type[num] = 2 ;
				app.gchr_move_type[num] = 1 ;
				break;
			case 1:
				if( app.mst_chr_idx > num )
					app.mst_chr_idx = num ;
				app.gchr_flg[num] |= KEY_DIR_2 ;
				app.gchr_char_type[num] = 2 ;
				app.gchr_move_type[num] = 1 ;
				break;
			case 2:
				if( app.obj_chr_idx > num )
					app.obj_chr_idx = num ;
				app.gchr_flg[num] |= KEY_DIR_2 ;
				app.gchr_char_type[num] = 2 ;
				app.gchr_move_type[num] = 1 ;
				break;
			case 3:
				break;
			}
		}
		else if( char_type == 4 )
		{
			sp_chr_req(app , num) ;
		}
		else if( move_type == 5 )
		{
			mov_flor_init( app , num ) ;
		}
		else if( move_type >= 10 && move_type <= 13 )
		{
			app.gchr_hp[num] = 1 ;
			app.gchr_spd[num] = app.gchr_bas_spd[num] = 6 ;
		}

		// Uses the final position, after any player or vehicle override.
		gchr_hig_get(app, num , app.gchr_x[num] , app.gchr_y[num] ) ;
		if( warpFlg != 0 )
			map_name_idx2_reset(app) ;
	}

	/// <summary>
	/// Switches the slot to its opened image: picOp from the per-slot table if present, else the
	/// pairs 110 to 111 and 112 to 113, with -1 ending the search; an image found in neither gets
	/// 0.
	/// </summary>
	void tbx_open_set(GameLib app, int num)
	{
		sbyte[][]tbl = new sbyte[][]{new sbyte[]{110,111},new sbyte[]{112,113},new sbyte[]{-1,0}};

		int a = 0;
		sbyte b = 0 ;
	
		ItemTbxPicChangeTbl tbx_data = getClassItemTbxPicChangeTbl(app, num, 0);
		if (tbx_data != null)
		{
			b = (sbyte)tbx_data.picOp;
		}
		else
		{
			for (; tbl[a][0] != -1; a++)
			{
				if (app.gchr_image_num[num] == tbl[a][0])
				{
					b = tbl[a][1];
					break;
				}
			}
		}
		app.gchr_image_num[num] = (short)(b & 0xff) ;
		app.gchr_flg[num] |= 0x20000000 ;
	}

	/// <summary>
	/// Box bit = map_item_max_sum[map_num] + cnt, e.g. 30 + 5 = 35 sets bit 3 of scr_hensu[483];
	/// maps with sum -1 and cnt past the map's count are skipped.
	/// </summary>
	void tbox_open(GameLib app, int map_num, int cnt )
	{
		if( map_item_max_sum[map_num] != -1 )
		{
			if( map_item_max_tbl[map_num] > cnt )
			{
				int a = 481 ;

				int b = cnt + map_item_max_sum[map_num] ;
				int c = b % 16;
				int d = b / 16 ;

				app.scr_hensu[(a + d)] = (short)( ( app.scr_hensu[(a + d)] & 0xffff ) | (1 << c )   );
			}
		}
	}

	/// <summary>
	/// Clears every box bit for maps 0 to 99, so map_item_max_tbl needs at least 100 entries.
	/// </summary>
	void tbox_all_close(GameLib app)
	{
		get_map_item_init(app) ;
		int a, b;
		for (a = 0; a < 100; a++)
		{
			for (b = 0; b < map_item_max_tbl[a]; b++)
				tbox_close(app, a, b);
		}
	}

	void tbox_close(GameLib app , int map_num , int cnt )
	{
		if( map_item_max_sum[map_num] != -1 )
		{
			if( map_item_max_tbl[map_num] > cnt )
			{
				int a = 481 ;

				int b = cnt + map_item_max_sum[map_num] ;
				int c = b % 16 ;
				int d = b / 16;
				app.scr_hensu[(a + d)] = (short) ( ( app.scr_hensu[(a + d)] & 0xffff ) 
										& ~( 1 << c ) & 0xffff ) ;
			}
		}
	}

	/// <summary>
	/// Returns 1 when the box bit is set, and 0 for maps with sum -1 or cnt past the count.
	/// </summary>
	int tbox_open_chk(GameLib app , int map_num , int cnt )
	{
		get_map_item_init(app) ;
		if(	map_item_max_sum[map_num] == -1 )
			return 0 ;

		// A nonzero scr_hensu[480] asks for all boxes to be closed; it is done here once and the
		// request cleared.
		if( app.scr_hensu[(480)] != 0 )
		{
			tbox_all_close(app);
			app.scr_hensu[(480)] = 0 ;
		}

		if( map_item_max_tbl[map_num] <= cnt )
			return 0 ;

		int a ;
		int b ;
		int c ;
		int d = 481 ;

		a = cnt + map_item_max_sum[map_num] ;
		c = a % 16 ;
		b = a / 16 ;

		if( app.scr_hensu[(480)] != 0 )
			tbox_all_close(app) ;
		if ( ( ( ( app.scr_hensu[( d + b)] & 0xffff ) & ( 1 << c ) ) ) != 0 )
			return 1 ;
		else
			return 0 ;
	}

	/// <summary>
	/// Counts the set box bits among the map's map_item_max_tbl entries.
	/// </summary>
	int tbx_open_num_get(GameLib app , int map_num )
	{
		int a;
		int ret = 0 ;
		get_map_item_init(app) ;

		for( a = 0 ; a < map_item_max_tbl[map_num] ; a ++ )
		{
			if( tbox_open_chk(app , map_num , a ) != 0 )
				ret ++ ;
		}
		return ret ;
	}

	bool gchr_chk_life(GameLib app , int num)
	{
		// True only when, under the KEY_DIR_3 mask, bit 0 is set and every other masked bit is
		// clear.
		if( ( app.gchr_flg[num] & KEY_DIR_3 ) == 0x01 )
			return true ;
		else
			return false ;
	}

	void gchr_Reset(GameLib app , int num )
	{
		// Clears the hit area at the current position first, since it is tied to the old object
		// position.
		set_hit_atr(app , app.gchr_object_x[num] , app.gchr_object_y[num] , 
				app.gchr_atr_size_x[num] , app.gchr_atr_size_y[num] , false ) ;

		app.gchr_old_x[num]	= app.gchr_object_x[num] = app.gchr_x[num] = app.gchr_make_x[num] ;
		app.gchr_old_y[num]	= app.gchr_object_y[num] = app.gchr_y[num] = app.gchr_make_y[num] ;
		app.gchr_muki[num] = app.gchr_move_muki[num]	= app.gchr_make_muki[num] ;
		app.gchr_ang[num] = app.gchr_make_ang[num] ;
	}

	void top_draw_chr_init(GameLib app)
	{
		app.top_draw_cnt = 0 ;
	}

	/// <summary>
	/// Entries past USER_KEY_BUTTON_MAX/32 are dropped; the current trans_mode is stored with each
	/// so the replay can restore it.
	/// </summary>
	void top_draw_chr_req(GameLib app, int idx, int x, int y, short pat, int alpha, int rgb_alpha, int kage , int img_mode )
	{
		int	tmp ;

		if( app.top_draw_cnt >= USER_KEY_BUTTON_MAX/32 )
			return ;

		tmp = app.top_draw_cnt ;
		app.top_draw_idx[tmp] = idx ;
		app.top_draw_x[tmp] = x ;
		app.top_draw_y[tmp] = y ;
		app.top_draw_pat[tmp] = pat ;
		app.top_draw_alpha[tmp] = alpha ;
		app.top_draw_rgb_alpha[tmp] = rgb_alpha ;
		app.top_draw_kage[tmp] = kage ;
		app.top_draw_mode[tmp] = app.trans_mode ;

		app.top_draw_img_mode[tmp] = (short)img_mode;

		app.top_draw_cnt ++ ;
	}

	/// <summary>
	/// Replays the queue in request order. Image modes 0 and 2 go through the character drawers,
	/// with mode 0 set to half scale for that call only. Other modes draw the pattern directly with
	/// draw_ptn_sub2. The queue is emptied only by top_draw_chr_init.
	/// </summary>
	void top_draw_chr_disp(GameLib app)
	{
		int	a ;
		for( a = 0 ; a < app.top_draw_cnt ; a ++ )
		{
			app.trans_mode = app.top_draw_mode[a] ;

			if( app.top_draw_alpha[a] != 100 || app.top_draw_rgb_alpha[a] != 100 )
			{
				if( app.top_draw_img_mode[a] == 0 || app.top_draw_img_mode[a] == 2 )
				{
					if( app.top_draw_img_mode[a] == 0 )
						chr_draw_scale_half_flg = 1 ;

					draw_chr_alpha(app, app.top_draw_idx[a] , app.top_draw_x[a] , app.top_draw_y[a] , app.top_draw_pat[a] , 
											app.top_draw_alpha[a] , app.top_draw_rgb_alpha[a] , app.top_draw_kage[a] , 0 ) ;
					chr_draw_scale_half_flg = 0 ;
				}
				else
				{
					draw_ptn_sub2(app, app.top_draw_pat[a], app.top_draw_x[a], app.top_draw_y[a],
						100, 100, 0, app.top_draw_alpha[a], app.top_draw_rgb_alpha[a], 0, 0, 0, 0, 0, 0 );
				}
			}
			else
			{
				if( app.top_draw_img_mode[a] == 0 || app.top_draw_img_mode[a] == 2 )
				{
					if( app.top_draw_img_mode[a] == 0 )
						chr_draw_scale_half_flg = 1 ;
					draw_chr(app, app.top_draw_idx[a] , app.top_draw_x[a] , app.top_draw_y[a] , app.top_draw_pat[a] , app.top_draw_kage[a], 0 ) ;
					chr_draw_scale_half_flg = 0 ;
				}
				else
				{
					draw_ptn_sub2(app, app.top_draw_pat[a], app.top_draw_x[a], app.top_draw_y[a],
						100, 100, 0, app.top_draw_alpha[a], app.top_draw_rgb_alpha[a], 0, 0, 0, 0, 0, 0);
				}
			}
		}
		// Resets trans_mode so the last entry's mode does not reach later drawing.
		app.trans_mode = 0 ;
	}

	void draw_chr_alpha(GameLib app, int idx , int x , int y , short pat , int alpha , int rgb_alpha , int kage , int kage_ofy )
	{ 
		int a,b,c,d ;
			
		int src_b , src_h ;
		int view_x_min;
		int view_x_max;
		int spr_angle ;
		int scale;
		int scale_x=100 ;
		int scale_y=100 ;

		// chr_ptn holds 6 values per pattern: entries 0 and 1 go to the sprite call as source, 2
		// is width, 3 height, and 4 and 5 are subtracted from x and y.
		pat *= 6;

		b = chr_ptn[pat + 3] ; 
		c = chr_ptn[pat + 4] ;
		d = chr_ptn[pat + 5] ;
		a = chr_ptn[pat + 2] ;

		view_x_min = -screen_ofx ;
		view_x_max = app.scr_put_dot_size_x;

		// When zoomed, the visible range widens by half the screen width on each side.
		if( layer_zoom[1] != 1.0f || zoom_normal_flg != 0 )
		{
			view_x_min = -screen_ofx - screen_width/2;
			view_x_max = app.scr_put_dot_size_x + screen_width/2;
		}

		// Culls on the right edge x - c + a; the shortened a only decides the early return, since
		// SprReqSub reads width from chr_ptn again.
		if(( x - c + a ) > view_x_max)
		{
			a =  view_x_max - (x-c) ;
			if( a <= 0 )
				return ;
		}
		else if(( x - c + a ) <= view_x_min)
		{
			return ;
		}

		x += app.scr_ofs_x ;
		y += app.scr_ofs_y ;

		if( kage != 0 )
		{
			int tmp_a ;
			// The shadow (pattern 241) is drawn at 70% of alpha, e.g. alpha 50 gives 35.
			tmp_a = 70 * alpha /100 ;

			draw_ptn_sub2(app, 241, x + 5 - c , y + KEY_DIR_21 + kage_ofy, 100, 100,0 , tmp_a , 100, 0, 0,0,0,0,0) ;
		}

		// trans_mode 4 mirrors the sprite; the flag is cleared after the call.
		if( app.trans_mode == 4 )
			shared_data.sprite_hanten_flg = 1 ;

		src_b = src_h = 0 ;

		// The low two bits of trans_mode turn the sprite in 90 degree steps about half its width
		// and height, e.g. mode 2 gives 180.
		spr_angle = app.trans_mode & 3 ;
		if( spr_angle != 0 )
		{
			a = chr_ptn[pat + 2] ;
			spr_angle *= 90 ;
			src_b = a / 2 ;
			src_h = b / 2 ;
		}

		scale = 0 ;
		if( shared_data.alpha_mode == 1 )
			scale = 1 << 12;

		// Half-scale flag 1 uses KEY_DIR_ANA_ALL and 2 uses KEY_DIR_16, the same on both axes.
		if( chr_draw_scale_half_flg != 0)
		{
			scale_x = KEY_DIR_ANA_ALL;
			if (chr_draw_scale_half_flg == 2)
				scale_x = KEY_DIR_16;
			scale_y = scale_x;
		}

		SprReqSub( shared_data.all_img[idx] , 
			x - c , y - d ,
			chr_ptn[ pat ] ,
			chr_ptn[ pat + 1 ] ,
			chr_ptn[ pat + 2 ],
			b , src_b , src_h , scale_x , scale_y , spr_angle , -1 , scale ,
			alpha , rgb_alpha ) ;

		shared_data.sprite_hanten_flg = 0 ;
	}

	void draw_chr( GameLib app, int idx , int x , int y , short pat , int kage , int kage_ofy )
	{ 
		int a,b,c,d ;
		int[] src_tmp=new int[4] ;

		int src_x , src_y , src_w , src_h ;
		int view_x_min ;
		int view_x_max ;

		pat *= 6;
		b = chr_ptn[pat + 3] ;
		c = chr_ptn[pat + 4] ;
		d = chr_ptn[pat + 5] ;

		a = chr_ptn[pat + 2] ;

		// With title_jump set, culling and the scroll offset are skipped and x, y are used as
		// given.
		if( app.title_jump == 0 )
		{
			view_x_min = -screen_ofx;
			view_x_max = app.scr_put_dot_size_x;
			if( layer_zoom[1] != 1.0f || zoom_normal_flg != 0 )
			{	
				view_x_min = -screen_ofx - screen_width/2;
				view_x_max = app.scr_put_dot_size_x + screen_width/2;
			}

			if( ( x - c + a ) > view_x_max )
			{
				a =  view_x_max - (x-c) ;
				if( a <= 0 )
					return;
			}
			else if( ( x - c + a ) <= view_x_min )
			{				
				return ;
			}
			
			x += app.scr_ofs_x ;
			y += app.scr_ofs_y ;
		}

		if( kage != 0 )
		{
			// Unlike draw_chr_alpha, the shadow here always uses alpha 100.
			draw_ptn_sub2(app, 241, x + 5 - c , y + KEY_DIR_21 + kage_ofy, 100, 100,0 , 100, 100, 0, 0,0,0,0,0) ;
		}

		if( app.trans_mode == 4 )
		{
			shared_data.sprite_hanten_flg = 1 ;
		}

		if (app.img_type_tbl[idx] == 1)
		{
			IdrawImageNumCut(idx, x - c, y - d,
				chr_ptn[pat],
				chr_ptn[pat + 1],
				chr_ptn[pat + 2], b );
		}
		else if (app.img_type_tbl[idx] == 2)
		{
			src_x = x - c;
			src_y = y - d;
			src_tmp[0] = chr_ptn[pat + 0];
			src_tmp[1] = chr_ptn[pat + 1];
			src_w = a;
			src_h = b;

			if (src_x < 0)
			{
				src_w += src_x;
				src_x = 0;
			}

			if (src_y < 0)
			{
				src_h += src_y;
				src_y = 0;
			}

			if (src_w > 0 && src_h > 0)
			{
				src_tmp[2] = chr_ptn[pat + 2];
				src_tmp[3] = chr_ptn[pat + 3];
			}
		}

		shared_data.sprite_hanten_flg = 0 ;
	}
}

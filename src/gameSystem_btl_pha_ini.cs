/*
 * Sets up a battle in five stages. First it builds the party combatants from script variables,
 * unless a chained battle continues, in which case the previous party counts are restored. Next it
 * picks the enemy group and places each enemy on an area cell, maybe promoting one to an enlarged,
 * red-tinted variant. It then builds the enemy combatants with percentage-scaled stats. After that
 * it settles the turn order (preemptive, ambush or normal) and applies party start-of-battle
 * effects. If the short-cut counter reaches its threshold, all enemies are killed at once and the
 * battle jumps to phase 5; otherwise it ends by switching gamPha to 77 and drawing the loading
 * screen.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.Sprites;

/*==============================================================================*/
/*  戦闘画面  初期化                                                            */
/*==============================================================================*/
public partial class gameSystem
{

	/// <summary>
	/// Maps a btl_mst_thk value to a row of btl_mon_tag_thk_tbl; the only row is { 0 }.
	/// </summary>
	private short[][]	btl_mon_thk_tbl = { new short[] { 0 } };
	/// <summary>
	/// Each row is a run of (chance, value) pairs. With the single pair { 100, 0 }, the first roll
	/// always picks value 0 whenever srnd returns a non-negative number.
	/// </summary>
	private SByte[][]	btl_mon_tag_thk_tbl = { new SByte[] { 100, 0 } };

	/// <summary>
	/// Reads party, group and retry state from app and writes every battle table it sets up back
	/// onto app. It must run before any battle phase uses btl_chr_*, que or area data.
	/// </summary>
	private void pha_btl_ini2(gameSystem.GameLib app)
	{
		int i;
		int j;
		int chrNo;
		int idx;
		int groupNo;
		int monIdx;
		int monCount;
		int area;
		int maxLv;
		int lvSum;
		bool bigEmySet = false;
		bool noAmbush;

		narabi_chk( app );

		// A non-zero btl_mayose_next_btl_flg keeps the party combatants from the previous chained
		// battle, so only their counts are copied back in the else branch.
		if( app.btl_mayose_next_btl_flg == 0 )
		{
			int atk, def, spd, spdBase, mgc;
			atk = def = spd = spdBase = mgc = 0;
			app.nor_atk_num = 1;
			// Walks six party slots; a slot value of -1 is empty, and stats are computed only for
			// character numbers below 5.
			for( i = 0; i < 6; i++ )
			{
				chrNo = app.scr_hensu[1211 + i];
				if( chrNo != -1 )
				{
					idx = btl_tidx_get( app, chrNo );
					if( chrNo < 5 )
					{
						// Each stat is the sum of several script-variable columns offset by chrNo,
						// clamped to 999 below, e.g. 600 + 300 + 100 + 50 = 1050 becomes 999.
						int atkBase = app.scr_hensu[635 + chrNo] + app.scr_hensu[723 + chrNo] + app.scr_hensu[1097 + chrNo] + app.scr_hensu[1129 + chrNo];
						atk = atkBase;
						spd = spdBase = app.scr_hensu[659 + chrNo] + app.scr_hensu[747 + chrNo] + app.scr_hensu[1121 + chrNo];
						int defBase;
						def = defBase = app.scr_hensu[651 + chrNo] + app.scr_hensu[731 + chrNo] + app.scr_hensu[1105 + chrNo] + app.scr_hensu[1137 + chrNo];
						mgc = app.scr_hensu[667 + chrNo] + app.scr_hensu[739 + chrNo] + app.scr_hensu[1113 + chrNo];
						if( 999 < def )
						{
							def = defBase = 999;
						}
						if( 999 < atk )
						{
							atk = atkBase = 999;
						}
						if( 999 < spd )
						{
							spd = 999;
							spdBase = 999;
						}
						// The slot index becomes the character's area only when mayose_btl_chk is
						// 0; otherwise the existing btl_chr_area entry is reused.
						if( app.mayose_btl_chk == 0 )
						{
							app.btl_chr_area[idx] = (short)i;
						}
						// Formation rates are percentages: spd 200 with rate 10 gives 220. spdBase
						// is not raised, so it keeps the unboosted speed.
						int rate = jinkei_kouka_chk( app, idx, 2, 1 );
						if( rate != 0 )
						{
							spd += spd * rate / 100;
						}
						rate = jinkei_kouka_chk( app, idx, 3, 1 );
						if( rate != 0 )
						{
							// defBase and atkBase are raised together with def and atk, so the
							// halving below works on the boosted value.
							defBase += defBase * rate / 100;
							def = defBase;
						}
						rate = jinkei_kouka_chk( app, idx, KEY_DIR_SC_UP, 1 );
						if( rate != 0 )
						{
							atkBase += atkBase * rate / 100;
							atk = atkBase;
							mgc += mgc * rate / 100;
						}
						// Equipment effect 74 moves half of defence into attack: def 300 and atk
						// 400 become def 150 and atk 550.
						if( soubi_kouka_chk_sub( app, idx, 74, 3 ) != 0 )
						{
							def = defBase = defBase / 2;
							atk += defBase;
						}
						// A weapon value of 80 or more adds the weapon's attack, plus effect 236's
						// percentage of that attack again.
						if( 80 <= app.scr_hensu[675 + chrNo] )
						{
							atk += get_equ_wep_atk( app, chrNo, 3 );
							rate = soubi_kouka_chk_sub( app, idx, 236, 3 );
							if( rate != 0 )
							{
								atk += get_equ_wep_atk( app, chrNo, 3 ) * rate / 100;
							}
						}
						// Armor values from 140 up index amr_def_tbl from 0, so 142 reads entry 2.
						// Both armor columns add independently.
						if( 140 <= app.scr_hensu[683 + chrNo] )
						{
							def += amr_def_tbl[app.scr_hensu[683 + chrNo] - 140];
						}
						if( 140 <= app.scr_hensu[691 + chrNo] )
						{
							def += amr_def_tbl[app.scr_hensu[691 + chrNo] - 140];
						}
					}
					int hp = chr_para_get( app, chrNo, 8 );
					int hpMax = chr_para_get( app, chrNo, 6 );
					int mp = app.scr_hensu[579 + chrNo] + app.scr_hensu[715 + chrNo] + app.scr_hensu[891 + chrNo];
					int mpMax = app.scr_hensu[571 + chrNo];
					// Party combatants are created with side 0 and id -(1 + chrNo), e.g. chrNo 2
					// gives -3. Enemies instead pass monster_dat_tbl[emy][0].
					btl_chr_make( app, 0, hp, hpMax, mp, mpMax, atk, def, spd, spdBase, mgc, -(1 + chrNo), 0, app.scr_hensu[1201 + chrNo], 1, app.btl_chr_area[idx],
						app.scr_hensu[899 + chrNo], 0 );
					// Party sprites start at scale 4, 4, 1, and the same values go into the _kp
					// copy used later as the reference scale.
					app.btl_chr_scale[idx,0] = app.btl_chr_scale_kp[idx,0] = 4f;
					app.btl_chr_scale[idx,1] = app.btl_chr_scale_kp[idx,1] = 4f;
					app.btl_chr_scale[idx,2] = app.btl_chr_scale_kp[idx,2] = 1f;
					if( 5 <= chrNo )
					{
						// Characters numbered 5 and above may be mirrored by negating the x scale
						// in both the live and the kept arrays.
						if( hanten_otomo_chk( app.scr_hensu[409 + (chrNo - 5)] ) != 0 )
						{
							app.btl_chr_scale[idx,0] *= -1f;
							app.btl_chr_scale_kp[idx,0] = app.btl_chr_scale[idx,0];
						}
					}
					else
					{
						// Element is stored as a single bit: an ini_ply_data value of 3 gives 1 <<
						// 3 = 8.
						app.btl_ply_zoku[idx] = (SByte)(1 << (ini_ply_data[chrNo][1]));
					}
				}
			}
			// Runs only after every party combatant exists.
			btl_brain_set( app );
		}
		else
		{
			app.btl_chr_max = app.btl_ply_max;
			app.btl_chr_death = app.btl_ply_death;
		}

		groupNo = app.scr_hensu[478];
		area = 0;
		// A retried chained battle restores the saved group for this step, a fresh battle rolls a
		// new group, and a plain retry keeps the current table.
		if( app.mayose_btl_retry_flg && app.mayose_btl_chk_keep >= app.mayose_btl_chk )
		{
			for( i = 0; i < 4; i++ )
			{
				app.now_monster_group_tbl[i] = app.now_monster_group_keep_tbl[i, app.mayose_btl_chk];
			}
		}
		else if( app.btl_retry_flg == 0 )
		{
			now_monster_set( app, groupNo );
		}
		monster_set( app, groupNo );
		btl_mon_name_get( app, groupNo );
		area_data_del( app, -1 );

		monIdx = 0;
		monCount = 0;
		app.wlong_emy_num = 0;
		// monCount counts non-empty group entries and later decides the lone-enemy placement at
		// area 10.
		for( i = 0; i < 4; i++ )
		{
			if( app.now_monster_group_tbl[i] != -1 )
			{
				monCount++;
			}
		}
		maxLv = 0;
		app.leader_kouka = -1;
		app.middle_emy_flg = false;
		app.leader_emy_flg = app.emy_taru_iwa_flg = app.emy_heni_flg = app.big_emy_flg = false;
		// monIdx advances only for enemies actually placed, so emy indexes placed enemies
		// compactly even when group entries are skipped.
		for( i = 0; i < 4; i++ )
		{
			if( app.mayose_btl_flg )
			{
				app.now_monster_group_keep_tbl[i, app.mayose_btl_chk] = app.now_monster_group_tbl[i];
			}
			if( app.now_monster_group_tbl[i] < 0 )
			{
				continue;
			}

			int keepNo = 0;
			if( app.mayose_btl_flg )
			{
				keepNo = app.mayose_btl_chk;
			}
			int emy = monIdx;
			// This "fresh roll" condition (no retry, and no chained retry of an already-played
			// step) recurs below. Only on a fresh roll are the kept per-enemy records cleared.
			if( app.btl_retry_flg == 0 &&
				( !app.mayose_btl_retry_flg || app.mayose_btl_chk_keep < app.mayose_btl_chk ) )
			{
				app.kp_mon_set_area_tbl[emy, keepNo] = -1;
				app.kp_leader_emy_flg[emy, keepNo] = false;
				app.kp_big_emy_flg[emy, keepNo] = false;
				app.kp_kachin_emy_flg[emy, keepNo] = false;
				app.kp_bom_emy_flg[emy, keepNo] = false;
			}

			// Groups below 150 get random placement; 150 and above use fixed cells 6 + {0, 1, 3,
			// 4, 6, 7}[i].
			if( app.scr_hensu[478] < 150 )
			{
				if( app.btl_retry_flg == 0 &&
					( !app.mayose_btl_retry_flg || app.mayose_btl_chk_keep < app.mayose_btl_chk ) )
				{
					int tries = 0;
					// If area_free_chk returns 0, the enemy is skipped without being placed or
					// counted.
					if( area_free_chk( app, app.monster_dat_tbl[emy][1], monCount, emy ) == 0 )
					{
						continue;
					}
					// Type 4 draws from 6 to 11 but rejects column 2 and any row other than 0,
					// leaving 6 or 7. Area + 3 (9 or 10) must also be empty.
					if( app.monster_dat_tbl[emy][1] == 4 )
					{
						do
						{
							area = 6 + ( srnd( app ) % 6 );
							tries++;
							if( 199 < tries )
							{
								break;
							}
						} while( (area - 6) % 3 == 2 || (area - 6) / 3 != 0 || area_chr_chk( app, area, 1 ) != 0 || area_chr_chk( app, area + 3, 1 ) != 0 );
					}
					else if( app.monster_dat_tbl[emy][1] == 3 )
					{
						do
						{
							area = 10;
							tries++;
							if( 199 < tries )
							{
								break;
							}
						} while( area_chr_chk( app, area, 1 ) != 0 || area_chr_chk( app, area - 1, 1 ) != 0 );
					}
					else if( emy == 0 )
					{
						area = 6 + ( srnd( app ) % 2 );
					}
					else
					{
						// Others draw from 6 to 14, excluding column 2 (8, 11, 14) and row 2 (12,
						// 13, 14), leaving 6, 7, 9 or 10, which must be free.
						do
						{
							area = 6 + ( srnd( app ) % 9 );
							tries++;
							if( 199 < tries )
							{
								break;
							}
						} while( (area - 6) % 3 == 2 || (area - 6) / 3 == 2 || area_chr_chk( app, area, 1 ) != 0 );
					}

					// A lone enemy in slot 0 is moved to area 10, overriding the cell drawn above.
					if( monCount < 2 && i == 0 )
					{
						area = 10;
					}

					// After 200 failed draws the enemy is skipped and monIdx does not advance.
					if( 199 < tries )
					{
						continue;
					}
				}
				else
				{
					// Replays reuse the stored area; a negative stored area means the enemy was
					// skipped originally, so it is skipped again.
					if( app.mayose_btl_flg )
					{
						app.mon_set_area_tbl[emy] = app.kp_mon_set_area_tbl[emy, keepNo];
					}
					if( 0 <= app.mon_set_area_tbl[emy] )
					{
						area = app.mon_set_area_tbl[emy];
					}
					else
					{
						continue;
					}
				}
			}
			else
			{
				int[] fixedArea = new int[]{0, 1, 3, 4, 6, 7};
				area = 6 + fixedArea[i];
			}
			app.big_emy_flg2 = app.big_emy_flg = false;
			app.mon_set_area_tbl[emy] = (short)area;
			// Scale is the monster's size percentage times the default size: size 120 with default
			// 2 gives 2.4.
			app.btl_chr_scale[emy + app.btl_ply_max, 0] = app.monster_dat_tbl[emy][2] * btl_mon_def_size_get( app, emy, 0 ) / 100f;
			app.btl_chr_scale[emy + app.btl_ply_max, 1] = app.monster_dat_tbl[emy][2] * btl_mon_def_size_get( app, emy, 1 ) / 100f;
			app.btl_chr_scale[emy + app.btl_ply_max, 2] = 1f;
			area_emy_idx_set( app, area, emy + app.btl_ply_max, app.monster_dat_tbl[emy][1] );

			if( app.btl_retry_flg == 0 )
			{
				if( !app.mayose_btl_retry_flg || app.mayose_btl_chk_keep < app.mayose_btl_chk )
				{
					app.kp_mon_set_area_tbl[emy, keepNo] = app.mon_set_area_tbl[emy];
				}
			}

			// At most one enemy per battle can be enlarged; bigEmySet blocks later ones, and a
			// group entry of 999 is never eligible.
			if( app.btl_esc_flg && 100 <= app.scr_hensu[1] && app.now_monster_group_tbl[i] != 999 && !bigEmySet )
			{
				bool forced = false;
				if( app.btl_retry_flg == 0 &&
					( !app.mayose_btl_retry_flg || app.mayose_btl_chk_keep < app.mayose_btl_chk ) )
				{
					// Equipment effect 85 is a percentage chance to force enlargement, rolled only
					// on a fresh roll.
					if( srnd( app ) % 100 < soubi_kouka_chk( app, -1, 85 ) )
					{
						forced = true;
					}
				}
				// The random chance is 1 in bigRange for a non-negative srnd; bigRange shrinks by
				// 5 when scr_flg[140] is 3 or more.
				int bigRange = KEY_DIR_6;
				if( 3 <= app.scr_flg[140] )
				{
					bigRange -= 5;
				}
				// Enlargement happens on a winning fresh roll, on a replay whose kept flag was
				// set, or when forced.
				if( ( srnd( app ) % bigRange <= 0 && app.btl_retry_flg == 0 &&
						( !app.mayose_btl_retry_flg || app.mayose_btl_chk_keep < app.mayose_btl_chk ) )
					|| ( ( app.btl_retry_flg != 0 || ( app.mayose_btl_retry_flg && app.mayose_btl_chk_keep >= app.mayose_btl_chk ) )
						&& app.kp_big_emy_flg[emy, keepNo] )
					|| forced )
				{
					bigEmySet = true;
					// Enlargement lowers the short-cut count by 5, sets flag bit 0x400000, tints
					// the sprite to (1, 0.35, 0.35) and scales it by 1.05 for types 1 to 4,
					// otherwise by 1.1.
					app.btl_short_cut_num -= 5;
					app.btl_chr_flg2[emy + app.btl_ply_max] |= 0x400000;
					app.btl_chr_col[emy + app.btl_ply_max,0] = 1f;
					app.btl_chr_col[emy + app.btl_ply_max,1] = 0.35f;
					app.btl_chr_col[emy + app.btl_ply_max,2] = 0.35f;
					if( app.monster_dat_tbl[emy][1] == 1 )
					{
						app.btl_chr_scale[emy + app.btl_ply_max,0] *= 1.05f;
						app.btl_chr_scale[emy + app.btl_ply_max,1] *= 1.05f;
					}
					else if( app.monster_dat_tbl[emy][1] == 4 || app.monster_dat_tbl[emy][1] == 3 )
					{
						app.btl_chr_scale[emy + app.btl_ply_max,0] *= 1.05f;
						app.btl_chr_scale[emy + app.btl_ply_max,1] *= 1.05f;
					}
					else if( app.monster_dat_tbl[emy][1] == 2 )
					{
						app.btl_chr_scale[emy + app.btl_ply_max,0] *= 1.05f;
						app.btl_chr_scale[emy + app.btl_ply_max,1] *= 1.05f;
					}
					else
					{
						app.btl_chr_scale[emy + app.btl_ply_max,0] *= 1.1f;
						app.btl_chr_scale[emy + app.btl_ply_max,1] *= 1.1f;
					}
					app.big_emy_flg = true;
					app.emy_heni_flg = true;
					app.kp_big_emy_flg[emy, keepNo] = true;
				}
			}
			// The kept scale is copied after any enlargement so it matches the final size.
			app.btl_chr_scale_kp[emy + app.btl_ply_max,0] = app.btl_chr_scale[emy + app.btl_ply_max,0];
			app.btl_chr_scale_kp[emy + app.btl_ply_max,1] = app.btl_chr_scale[emy + app.btl_ply_max,1];
			app.btl_chr_scale_kp[emy + app.btl_ply_max,2] = app.btl_chr_scale[emy + app.btl_ply_max,2];
			if( maxLv < app.btl_emy_lv[monIdx] )
			{
				maxLv = app.btl_emy_lv[monIdx];
			}
			monIdx++;
		}
		app.takara_num = 0;
		// Adds the party count minus the placed enemy count, e.g. 3 members against 2 enemies adds
		// 1.
		app.btl_short_cut_num += (short)(app.btl_ply_max - monIdx);
		lvSum = 0;
		// The average counts only slots with character numbers below 5, each as level + 1: stored
		// 9 and 11 give 22 / 2 = 11.
		for( i = 0; i < 6; i++ )
		{
			if( app.scr_hensu[1211 + i] != -1 && app.scr_hensu[1211 + i] < 5 )
			{
				lvSum += app.scr_hensu[899 + app.scr_hensu[1211 + i]] + 1;
			}
		}
		app.btl_chr_lv_ave = (short)(lvSum / player_num_get( app ));
		// slv_late is a percentage indexed by scr_flg[140].
		app.btl_emy_max_lv = (short)(maxLv * slv_late[app.scr_flg[140]] / 100);

		// The short-cut count survives only when btl_esc_flg and save bit 1 are set outside a
		// chained battle, and then gains the level gap; otherwise it is reset to 0.
		if( app.btl_esc_flg && (app.sys_save[KEY_DIR_31] & 1) != 0 && !app.mayose_btl_flg )
		{
			app.btl_short_cut_num += (short)(app.btl_chr_lv_ave - app.btl_emy_max_lv);
		}
		else
		{
			app.btl_short_cut_num = 0;
		}

		app.fast_emy_num = 0;
		// Enemies are built in placement order; emy is btl_chr_max - btl_ply_max, the next enemy
		// not yet created, and the just-made enemy is then addressed as btl_chr_max - 1.
		for( i = 0; i < 4; i++ )
		{
			if( app.now_monster_group_tbl[i] < 0 || app.mon_set_area_tbl[app.btl_chr_max - app.btl_ply_max] < 0 )
			{
				continue;
			}
			int emy = app.btl_chr_max - app.btl_ply_max;
			long hpBase = app.monster_dat_tbl[emy][6];
			int mpBase = app.monster_dat_tbl[emy][7];
			int mgcBase = app.monster_dat_tbl[emy][KEY_DIR_SC_UP];
			area = app.mon_set_area_tbl[emy];
			int type = app.monster_dat_tbl[emy][1];
			if( monCount < 2 && i == 0 && type != 8 )
			{
				area = 10;
			}
			// Rates are percentages starting at 100 and adjusted in order: difficulty, variant
			// bits, formation, then overrides that replace earlier results.
			int spdRate = 100;
			int mgcRate = 100;
			int hpRate = 100;
			int defRate = 100;
			int atkRate = 100;
			int uwanose = btl_mon_stat_uwanose_chk( app, app.monster_dat_tbl[emy][1], app.now_monster_group_tbl[i] );
			spdRate = spdRate * btl_nanido_param_get( app, app.monster_dat_tbl[emy][3], 0, uwanose ) / 100;
			mgcRate = mgcRate * btl_nanido_param_get( app, app.monster_dat_tbl[emy][3], 1, uwanose ) / 100;
			hpRate = hpRate * btl_nanido_param_get( app, app.monster_dat_tbl[emy][3], 0, uwanose ) / 100;
			defRate = defRate * btl_nanido_param_get( app, app.monster_dat_tbl[emy][3], 2, uwanose ) / 100;
			atkRate = atkRate * btl_nanido_param_get( app, app.monster_dat_tbl[emy][3], 2, uwanose ) / 100;
			// Bit 0x400000 (set on enlargement above) gives spd ×2, mgc ×0.75, hp ×3, def ×2, atk
			// ×2 and turns type 0 into 1; 0x1000000 alone gives def 75% and mgc 200%.
			if( (app.btl_chr_flg2[emy + app.btl_ply_max] & 0x1400000) != 0 )
			{
				if( (app.btl_chr_flg2[emy + app.btl_ply_max] & 0x400000) != 0 )
				{
					spdRate = spdRate * 200 / 100;
					mgcRate = mgcRate * 75 / 100;
					hpRate = hpRate * 300 / 100;
					defRate = defRate * 200 / 100;
					atkRate = atkRate * 200 / 100;
					if( type == 0 )
					{
						type = 1;
					}
				}
				else
				{
					defRate = defRate * 75 / 100;
					mgcRate = mgcRate * 200 / 100;
				}
			}
			// The formation penalty cuts each rate by its percentage: 150 with down 20 gives 120.
			int down = jinkei_kouka_chk( app, -1, KEY_DIR_26, 0 );
			if( down != 0 )
			{
				spdRate -= spdRate * down / 100;
				mgcRate -= mgcRate * down / 100;
				hpRate -= hpRate * down / 100;
				defRate -= defRate * down / 100;
				atkRate -= atkRate * down / 100;
			}
			// Replaces all rates with 100 + 8 × scr_hensu[270], e.g. 3 gives 124.
			if( app.scr_flg[142] != 0 && app.scr_hensu[478] != 215 )
			{
				spdRate = mgcRate = hpRate = defRate = atkRate = 100;
				spdRate += app.scr_hensu[270] * 8;
				mgcRate += app.scr_hensu[270] * 8;
				hpRate += app.scr_hensu[270] * 8;
				defRate += app.scr_hensu[270] * 8;
				atkRate += app.scr_hensu[270] * 8;
			}
			// For group 999 every rate but attack returns to 100, and a zero base HP becomes
			// 9999999.
			if( app.scr_hensu[478] == 999 )
			{
				defRate = hpRate = mgcRate = spdRate = 100;
				if( hpBase == 0 )
				{
					hpBase = 9999999;
				}
			}
			if( app.scr_flg[KEY_DIR_15] != 0 && 0 < app.scr_hensu[478] && app.scr_hensu[478] < KEY_DIR_ANA_ALL )
			{
				spdRate = 1000000;
				mgcRate = 1000000;
				hpRate = 2000000;
				defRate = 10000;
				atkRate = 100000;
			}
			// Adds scaled shares of scr_hensu[925] to each rate on top of earlier results.
			if( app.scr_hensu[478] == 215 && app.scr_flg[140] == 3 )
			{
				spdRate += app.scr_hensu[925] * 60 / 100;
				mgcRate += app.scr_hensu[925] * 75 / 100;
				hpRate += app.scr_hensu[925] * 60 / 100;
				defRate += app.scr_hensu[925] * 68 / 100;
				atkRate += app.scr_hensu[925] * 60 / 100;
			}
			if( app.monster_dat_tbl[emy][9] == -1 )
			{
				defRate = 100;
			}
			mon_zukan_set( app, app.now_monster_group_tbl[i], 1 );
			// The mirror check uses the low 8 bits of a non-negative id, or -1 for a negative one.
			if( hanten_emy_chk( app.monster_dat_tbl[emy][0] < 0 ? -1 : app.monster_dat_tbl[emy][0] & 255 ) != 0 )
			{
				app.btl_chr_scale[emy + app.btl_ply_max,0] *= -1f;
			}
			app.btl_chr_scale_kp[emy + app.btl_ply_max,0] = app.btl_chr_scale[emy + app.btl_ply_max,0];
			app.btl_chr_scale_kp[emy + app.btl_ply_max,1] = app.btl_chr_scale[emy + app.btl_ply_max,1];
			app.btl_chr_scale_kp[emy + app.btl_ply_max,2] = app.btl_chr_scale[emy + app.btl_ply_max,2];
			// hpBase is long, so hpBase * hpRate is computed in 64 bits; 9999999 × 2000000 would
			// overflow an int.
			btl_chr_make( app, 1, (int)(hpBase * hpRate / 100), (int)(hpBase * hpRate / 100), mpBase * spdRate / 100, mpBase * spdRate / 100,
				app.monster_dat_tbl[emy][8] * atkRate / 100, app.monster_dat_tbl[emy][9] * defRate / 100,
				app.monster_dat_tbl[emy][10] * spdRate / 100, app.monster_dat_tbl[emy][11] * spdRate / 100,
				mgcBase * mgcRate / 100, app.monster_dat_tbl[emy][0],
				0, 0, type, area, app.monster_dat_tbl[emy][3], app.monster_dat_tbl[emy][KEY_DIR_7] );
			// Only enemies without bit 0x400000 get entry 3 of steal_end_chk set to true.
			if( (app.btl_chr_flg2[app.btl_chr_max - 1] & 0x400000) == 0 )
			{
				app.steal_end_chk[app.btl_chr_max - 1 - app.btl_ply_max][3] = true;
			}

			area_emy_idx_set( app, area, app.btl_chr_max - 1, app.monster_dat_tbl[emy][1] );
			app.btl_emy_no[emy] = app.now_monster_group_tbl[i];
			// The skill column is 1-based, and 0 means no skill.
			int skillNo = app.monster_dat_tbl[emy][KEY_DIR_6] - 1;
			if( app.monster_dat_tbl[emy][KEY_DIR_6] != 0 )
			{
				monster_skill_tbl_set( app, emy, skillNo, 5 );
			}
			// For enemies with this bit: an item is set, or takara_kara_flg for group id 999.
			// Animation 6 is requested, agility moves into takara_spd and is zeroed, and
			// takara_num counts them.
			if( (app.monster_dat_tbl[emy][KEY_DIR_7] & SYS_KEY_BUTTON_ON) != 0 )
			{
				if( app.btl_emy_no[emy] != 999 )
				{
					get_kibako_item_set( app, emy );
				}
				else
				{
					app.takara_kara_flg[emy] = true;
				}
				btl_emy_animation_req( app.btl_chr_max - 1 - app.btl_ply_max, 6, 0f, 0 );
				app.takara_spd[emy] = app.btl_chr_agl[app.btl_chr_max - 1];
				app.btl_chr_agl[app.btl_chr_max - 1] = 0;
				app.takara_num++;
				app.emy_taru_iwa_flg = true;
			}
			app.btl_mst_thk[emy] = (short)app.monster_dat_tbl[emy][KEY_DIR_5];
			int tagIdx = 0;
			// Walks (chance, value) pairs two entries at a time until a roll falls under a chance,
			// then stores the value that follows that chance.
			while( true )
			{
				int chance = btl_mon_tag_thk_tbl[btl_mon_thk_tbl[app.btl_mst_thk[emy]][0]][tagIdx];
				if( srnd( app ) % 100 < chance )
				{
					break;
				}
				tagIdx += 2;
			}
			app.btl_mst_tag_thk[emy] = btl_mon_tag_thk_tbl[btl_mon_thk_tbl[app.btl_mst_thk[emy]][0]][tagIdx + 1];
			app.btl_mst_zoku[emy] = (SByte)app.monster_dat_tbl[emy][KEY_DIR_SC_DN];
			jskill_chk( app, emy + app.btl_ply_max, 1 );
			app.btl_mst_max++;
			app.fast_emy_num++;
		}
		efe_pos_hosei_data_init( app, -1 );
		// When scr_flg[142] is set and scr_hensu[269] × 3 + scr_hensu[270] equals 1, every enemy
		// gets para_all_up_set.
		if( app.scr_flg[142] != 0 && app.scr_hensu[269] * 3 + app.scr_hensu[270] == 1 )
		{
			for( i = app.btl_ply_max; i < app.btl_chr_max; i++ )
			{
				para_all_up_set( app, i, KEY_DIR_11, 0 );
			}
		}

		btl_chr_pos_set( app );
		obj_size_set( app );
		btl_cam_alpha_tra_reset( app, 0 );
		que_tbl_fset( app, 0, 0, app.btl_chr_max );
		// Start time is the mean agility of the first and last queue entries; each counter starts
		// at that value times KEY_DIR_26, and srnd is advanced once per combatant.
		app.btl_act_stn_time = (short)((app.btl_chr_agl[app.btl_act_que_tbl[0]] + app.btl_chr_agl[app.btl_act_que_tbl[app.btl_chr_max - 1]]) / 2);
		for( i = 0; i < app.btl_chr_max; i++ )
		{
			app.btl_act_que_time_cnt[i] = app.btl_act_stn_time * KEY_DIR_26;
			srnd( app );
		}
		// With border 10, a roll below 10 gives a preemptive strike and 10 to 14 an ambush. Effect
		// 2 plus the formation chance sets border to roll + 1, which guarantees a preemptive
		// strike.
		noAmbush = false;
		int roll = srnd( app ) % 100;
		int border;
		if( app.btl_esc_flg && app.btl_retry_flg == 0 && app.btl_mayose_next_btl_flg == 0 && app.btl_short_cut_num < KEY_DIR_2 )
		{
			border = 10;
			if( srnd( app ) % 100 < soubi_kouka_chk( app, -1, 2 ) + jinkei_kouka_chk( app, 0, KEY_DIR_SC_DN, 0 ) )
			{
				border = roll + 1;
			}
			if( soubi_kouka_chk( app, -1, 223 ) != 0 )
			{
				noAmbush = true;
			}
		}
		else
		{
			// A border of -200 rules out both outcomes whenever roll is non-negative.
			border = -200;
		}
		// Retries replay the previous outcome. sensei_flg forces a roll under the border;
		// fuiuchi_flg forces border + 1, which still needs the ambush conditions below.
		if( app.btl_retry_flg != 0 )
		{
			if( app.sensei_flg )
			{
				roll = border - 1;
			}
			else if( app.fuiuchi_flg )
			{
				roll = border + 1;
			}
		}
		if( roll < border )
		{
			btl_que_tbl_set( app, 1 );
			if (japan)
			{
				btl_msg_log_set( app, string.Empty, "先制攻撃！", KEY_DIR_26 );
			}
			else
			{
				btl_msg_log_set( app, string.Empty, "Preemptive strike!", KEY_DIR_26 );
			}
			app.sensei_flg = true;
			app.sensei_msg_wait = KEY_DIR_26;
		}
		else if( roll < border + 5 && !app.big_emy_flg && player_num_get( app ) >= 2 && app.scr_flg[140] != 0 && !noAmbush )
		{
			btl_que_tbl_set( app, 2 );
			if (japan)
			{
				btl_msg_log_set(app, string.Empty, "不意をつかれた！", KEY_DIR_26);
			}
			else
			{
				btl_msg_log_set(app, string.Empty, "Caught off guard!", KEY_DIR_26);
			}
			app.fuiuchi_flg = true;
			app.sensei_msg_wait = KEY_DIR_26;
		}
		else
		{
			btl_que_tbl_set( app, 0 );
		}
		// Marks up to two different party members with bit KEY_DIR_2, stopping at two marks, at
		// party size or after 100 tries.
		if( jinkei_kouka_chk( app, 0, KEY_DIR_8, 0 ) != 0 )
		{
			int setCount = 0;
			int tries = 0;
			do
			{
				idx = srnd( app ) % app.btl_ply_max;
				if( (app.btl_chr_flg3[idx] & KEY_DIR_2) == 0 )
				{
					app.btl_chr_flg3[idx] |= KEY_DIR_2;
					setCount++;
				}
				tries++;
			} while( setCount < 2 && setCount < app.btl_ply_max && tries < 100 );
		}
		// Start-of-battle effects cover only the first three slots.
		for( i = 0; i < 3; i++ )
		{
			if( app.scr_hensu[1211 + i] == -1 )
			{
				continue;
			}
			if( app.btl_mayose_next_btl_flg == 0 )
			{
				jskill_chk( app, i, 1 );
				if( soubi_kouka_chk_sub( app, i, 82, 1 ) != 0 )
				{
					app.btl_chr_flg[i] |= 0x2000000;
				}
				if( soubi_kouka_chk_sub( app, i, 83, 1 ) != 0 )
				{
					app.btl_act_que_time_cnt[i] = 0;
				}
				if( jinkei_kouka_chk( app, -1, KEY_DIR_24, 0 ) != 0 )
				{
					for( j = 0; j < 3; j++ )
					{
						if( app.scr_hensu[1211 + j] != -1 )
						{
							para_all_up_set( app, j, KEY_DIR_11, 5 );
						}
					}
				}
			}
			if( app.scr_flg[142] != 0 )
			{
				// The combined value 5 applies a status, and 10 turns the character around and
				// mirrors its up to three linked objects at KEY_DIR_19 + chr × 3 + j.
				if( app.scr_hensu[269] * 3 + app.scr_hensu[270] == 5 )
				{
					kyoutuu_stat_set( app, i, KEY_DIR_1, 0, 100, 0, 0 );
				}
				else if( app.scr_hensu[269] * 3 + app.scr_hensu[270] == 10 )
				{
					app.btl_chr_vector[i] = 1;
					M_postScale( app.scr_hensu[1211 + i], -app.btl_chr_scale[i,0], app.btl_chr_scale[i,1], app.btl_chr_scale[i,2] );
					for( j = 0; j < 3; j++ )
					{
						if( GSYS.cobj_data_obj[KEY_DIR_19 + app.scr_hensu[1211 + i] * 3 + j] != null )
						{
							btl_nakama_scale_reset( app, app.scr_hensu[1211 + i] * 3 + j, area, -app.btl_chr_scale[i,0], app.btl_chr_scale[i,1], app.btl_chr_scale[i,2] );
						}
					}
				}
			}
			// Animation 4 plays for any status in mask 0xbf00, or for non-zero HP under a fifth of
			// max, e.g. below 100 of 500.
			if( (app.btl_chr_stat[i] & 0xbf00) != 0 ||
				(app.btl_chr_hp[i] != 0 && app.btl_chr_hp[i] < app.btl_chr_hp_max[i] / 5) )
			{
				btl_animation_req( app.scr_hensu[1211 + i], 4, 0f, 0, 0 );
				btl_n_animation_req( app, app.scr_hensu[1211 + i], 4, 0f, 0, -1 );
			}
		}
		app.result_start_flg = false;
		app.btl_menu_move_time = app.btl_menu_move_time2 = 0;
		app.btl_pha = 0;

		// Once the short-cut count reaches KEY_DIR_2, the battle resolves at once: every enemy is
		// killed, flags 0x20 are cleared, the log and chests are reset, rates are set to 1 and
		// btl_pha becomes 5.
		if( app.btl_short_cut_num >= KEY_DIR_2 )
		{
			btl_data_ini(app);
			for( i = app.btl_ply_max; i < app.btl_chr_max; i++ )
			{
				btl_death_set(app, i, 1);
				app.btl_chr_flg[i] &= ~0x20;
				app.btl_chr_flg3[i] &= ~0x20;
			}
			app.btldeathTime = 0;
			shared_data.btl_scr_ofs_x = 0;
			shared_data.btl_scr_ofs_spd = 0;
			app.btl_pha = 5;
			btl_msg_log_clear(app);
			app.kibako_set_flg = false;
			app.kibako_open_flg = false;
			app.takara_num = 0;
			app.sftKeyChg2 = 0;
			app.get_exp_late = app.get_gold_late = app.get_exp_late2 = app.get_gold_late2 = 1;
		}

		// Hands off to game phase 77 after filling the 960×640 screen and drawing the loading
		// indicator.
		app.sync_time = 80;
		app.command_ini_wait_time = 8;
		GSYS.res_unload_req_flg = 1;
		app.gamPha = 77;
		__setColor(app, 0);
		_fillRect(0, 0, 960, 640);
		draw_now_loading(app, app.sysTim, b_icade_col_par_get());
	}
}

/*
 * Builds battle encounters and handles several battle-time side jobs: picking which monsters
 * appear, loading their stats, naming them, rolling stolen weapons with a bonus and random
 * parameter slots, timing skill effects and multi-hit damage, and choosing targets under
 * confusion. now_monster_set fills app.now_monster_group_tbl from monster_group_tbl. That array
 * then drives both monster_set (stats from monster_dat_tbl2 plus 32-bit values read from the
 * set1_023 data file) and btl_mon_name_get. Both skip empty slots in the same order, so entry n of
 * app.monster_dat_tbl, app.btl_emy_lv and app.btl_mon_name describe the same monster. Most state
 * lives on the GameLib passed as app, and srnd(app) is the random source; slot_param_mode_rnd_tbl
 * is an instance table whose used flags btl_wep_get rewrites on each call.
 */
using UnityEngine.UI;
using UnityEngine;
using System.Text;

public partial class gameSystem
{
#pragma warning disable 0219
	
	/// <summary>
	/// Row tbl_idx is read by monster_skill_tbl_set, which copies its skill numbers to one enemy;
	/// it is assigned outside this file.
	/// </summary>
	short[][] monster_skill_tbl;
    //[group] {monsters 1-4 (-1: none), count min, max, limited monster, its limit}; groups 1-199 hold no monster
    //(on Expert, btl_mon_stat_uwanose_chk scans groups 150-199)
    short[][] monster_group_tbl = { new short[] { 0, 0, 0, 0, 1, 1, -1, -1 },
		new short[] { -1, -1, -1, -1, 0, 0, -1, -1 }, new short[] { -1, -1, -1, -1, 0, 0, -1, -1 }, new short[] { -1, -1, -1, -1, 0, 0, -1, -1 }, new short[] { -1, -1, -1, -1, 0, 0, -1, -1 }, new short[] { -1, -1, -1, -1, 0, 0, -1, -1 },
		new short[] { -1, -1, -1, -1, 0, 0, -1, -1 }, new short[] { -1, -1, -1, -1, 0, 0, -1, -1 }, new short[] { -1, -1, -1, -1, 0, 0, -1, -1 }, new short[] { -1, -1, -1, -1, 0, 0, -1, -1 }, new short[] { -1, -1, -1, -1, 0, 0, -1, -1 },
		new short[] { -1, -1, -1, -1, 0, 0, -1, -1 }, new short[] { -1, -1, -1, -1, 0, 0, -1, -1 }, new short[] { -1, -1, -1, -1, 0, 0, -1, -1 }, new short[] { -1, -1, -1, -1, 0, 0, -1, -1 }, new short[] { -1, -1, -1, -1, 0, 0, -1, -1 },
		new short[] { -1, -1, -1, -1, 0, 0, -1, -1 }, new short[] { -1, -1, -1, -1, 0, 0, -1, -1 }, new short[] { -1, -1, -1, -1, 0, 0, -1, -1 }, new short[] { -1, -1, -1, -1, 0, 0, -1, -1 }, new short[] { -1, -1, -1, -1, 0, 0, -1, -1 },
		new short[] { -1, -1, -1, -1, 0, 0, -1, -1 }, new short[] { -1, -1, -1, -1, 0, 0, -1, -1 }, new short[] { -1, -1, -1, -1, 0, 0, -1, -1 }, new short[] { -1, -1, -1, -1, 0, 0, -1, -1 }, new short[] { -1, -1, -1, -1, 0, 0, -1, -1 },
		new short[] { -1, -1, -1, -1, 0, 0, -1, -1 }, new short[] { -1, -1, -1, -1, 0, 0, -1, -1 }, new short[] { -1, -1, -1, -1, 0, 0, -1, -1 }, new short[] { -1, -1, -1, -1, 0, 0, -1, -1 }, new short[] { -1, -1, -1, -1, 0, 0, -1, -1 },
		new short[] { -1, -1, -1, -1, 0, 0, -1, -1 }, new short[] { -1, -1, -1, -1, 0, 0, -1, -1 }, new short[] { -1, -1, -1, -1, 0, 0, -1, -1 }, new short[] { -1, -1, -1, -1, 0, 0, -1, -1 }, new short[] { -1, -1, -1, -1, 0, 0, -1, -1 },
		new short[] { -1, -1, -1, -1, 0, 0, -1, -1 }, new short[] { -1, -1, -1, -1, 0, 0, -1, -1 }, new short[] { -1, -1, -1, -1, 0, 0, -1, -1 }, new short[] { -1, -1, -1, -1, 0, 0, -1, -1 }, new short[] { -1, -1, -1, -1, 0, 0, -1, -1 },
		new short[] { -1, -1, -1, -1, 0, 0, -1, -1 }, new short[] { -1, -1, -1, -1, 0, 0, -1, -1 }, new short[] { -1, -1, -1, -1, 0, 0, -1, -1 }, new short[] { -1, -1, -1, -1, 0, 0, -1, -1 }, new short[] { -1, -1, -1, -1, 0, 0, -1, -1 },
		new short[] { -1, -1, -1, -1, 0, 0, -1, -1 }, new short[] { -1, -1, -1, -1, 0, 0, -1, -1 }, new short[] { -1, -1, -1, -1, 0, 0, -1, -1 }, new short[] { -1, -1, -1, -1, 0, 0, -1, -1 }, new short[] { -1, -1, -1, -1, 0, 0, -1, -1 },
		new short[] { -1, -1, -1, -1, 0, 0, -1, -1 }, new short[] { -1, -1, -1, -1, 0, 0, -1, -1 }, new short[] { -1, -1, -1, -1, 0, 0, -1, -1 }, new short[] { -1, -1, -1, -1, 0, 0, -1, -1 }, new short[] { -1, -1, -1, -1, 0, 0, -1, -1 },
		new short[] { -1, -1, -1, -1, 0, 0, -1, -1 }, new short[] { -1, -1, -1, -1, 0, 0, -1, -1 }, new short[] { -1, -1, -1, -1, 0, 0, -1, -1 }, new short[] { -1, -1, -1, -1, 0, 0, -1, -1 }, new short[] { -1, -1, -1, -1, 0, 0, -1, -1 },
		new short[] { -1, -1, -1, -1, 0, 0, -1, -1 }, new short[] { -1, -1, -1, -1, 0, 0, -1, -1 }, new short[] { -1, -1, -1, -1, 0, 0, -1, -1 }, new short[] { -1, -1, -1, -1, 0, 0, -1, -1 }, new short[] { -1, -1, -1, -1, 0, 0, -1, -1 },
		new short[] { -1, -1, -1, -1, 0, 0, -1, -1 }, new short[] { -1, -1, -1, -1, 0, 0, -1, -1 }, new short[] { -1, -1, -1, -1, 0, 0, -1, -1 }, new short[] { -1, -1, -1, -1, 0, 0, -1, -1 }, new short[] { -1, -1, -1, -1, 0, 0, -1, -1 },
		new short[] { -1, -1, -1, -1, 0, 0, -1, -1 }, new short[] { -1, -1, -1, -1, 0, 0, -1, -1 }, new short[] { -1, -1, -1, -1, 0, 0, -1, -1 }, new short[] { -1, -1, -1, -1, 0, 0, -1, -1 }, new short[] { -1, -1, -1, -1, 0, 0, -1, -1 },
		new short[] { -1, -1, -1, -1, 0, 0, -1, -1 }, new short[] { -1, -1, -1, -1, 0, 0, -1, -1 }, new short[] { -1, -1, -1, -1, 0, 0, -1, -1 }, new short[] { -1, -1, -1, -1, 0, 0, -1, -1 }, new short[] { -1, -1, -1, -1, 0, 0, -1, -1 },
		new short[] { -1, -1, -1, -1, 0, 0, -1, -1 }, new short[] { -1, -1, -1, -1, 0, 0, -1, -1 }, new short[] { -1, -1, -1, -1, 0, 0, -1, -1 }, new short[] { -1, -1, -1, -1, 0, 0, -1, -1 }, new short[] { -1, -1, -1, -1, 0, 0, -1, -1 },
		new short[] { -1, -1, -1, -1, 0, 0, -1, -1 }, new short[] { -1, -1, -1, -1, 0, 0, -1, -1 }, new short[] { -1, -1, -1, -1, 0, 0, -1, -1 }, new short[] { -1, -1, -1, -1, 0, 0, -1, -1 }, new short[] { -1, -1, -1, -1, 0, 0, -1, -1 },
		new short[] { -1, -1, -1, -1, 0, 0, -1, -1 }, new short[] { -1, -1, -1, -1, 0, 0, -1, -1 }, new short[] { -1, -1, -1, -1, 0, 0, -1, -1 }, new short[] { -1, -1, -1, -1, 0, 0, -1, -1 }, new short[] { -1, -1, -1, -1, 0, 0, -1, -1 },
		new short[] { -1, -1, -1, -1, 0, 0, -1, -1 }, new short[] { -1, -1, -1, -1, 0, 0, -1, -1 }, new short[] { -1, -1, -1, -1, 0, 0, -1, -1 }, new short[] { -1, -1, -1, -1, 0, 0, -1, -1 }, new short[] { -1, -1, -1, -1, 0, 0, -1, -1 },
		new short[] { -1, -1, -1, -1, 0, 0, -1, -1 }, new short[] { -1, -1, -1, -1, 0, 0, -1, -1 }, new short[] { -1, -1, -1, -1, 0, 0, -1, -1 }, new short[] { -1, -1, -1, -1, 0, 0, -1, -1 }, new short[] { -1, -1, -1, -1, 0, 0, -1, -1 },
		new short[] { -1, -1, -1, -1, 0, 0, -1, -1 }, new short[] { -1, -1, -1, -1, 0, 0, -1, -1 }, new short[] { -1, -1, -1, -1, 0, 0, -1, -1 }, new short[] { -1, -1, -1, -1, 0, 0, -1, -1 }, new short[] { -1, -1, -1, -1, 0, 0, -1, -1 },
		new short[] { -1, -1, -1, -1, 0, 0, -1, -1 }, new short[] { -1, -1, -1, -1, 0, 0, -1, -1 }, new short[] { -1, -1, -1, -1, 0, 0, -1, -1 }, new short[] { -1, -1, -1, -1, 0, 0, -1, -1 }, new short[] { -1, -1, -1, -1, 0, 0, -1, -1 },
		new short[] { -1, -1, -1, -1, 0, 0, -1, -1 }, new short[] { -1, -1, -1, -1, 0, 0, -1, -1 }, new short[] { -1, -1, -1, -1, 0, 0, -1, -1 }, new short[] { -1, -1, -1, -1, 0, 0, -1, -1 }, new short[] { -1, -1, -1, -1, 0, 0, -1, -1 },
		new short[] { -1, -1, -1, -1, 0, 0, -1, -1 }, new short[] { -1, -1, -1, -1, 0, 0, -1, -1 }, new short[] { -1, -1, -1, -1, 0, 0, -1, -1 }, new short[] { -1, -1, -1, -1, 0, 0, -1, -1 }, new short[] { -1, -1, -1, -1, 0, 0, -1, -1 },
		new short[] { -1, -1, -1, -1, 0, 0, -1, -1 }, new short[] { -1, -1, -1, -1, 0, 0, -1, -1 }, new short[] { -1, -1, -1, -1, 0, 0, -1, -1 }, new short[] { -1, -1, -1, -1, 0, 0, -1, -1 }, new short[] { -1, -1, -1, -1, 0, 0, -1, -1 },
		new short[] { -1, -1, -1, -1, 0, 0, -1, -1 }, new short[] { -1, -1, -1, -1, 0, 0, -1, -1 }, new short[] { -1, -1, -1, -1, 0, 0, -1, -1 }, new short[] { -1, -1, -1, -1, 0, 0, -1, -1 }, new short[] { -1, -1, -1, -1, 0, 0, -1, -1 },
		new short[] { -1, -1, -1, -1, 0, 0, -1, -1 }, new short[] { -1, -1, -1, -1, 0, 0, -1, -1 }, new short[] { -1, -1, -1, -1, 0, 0, -1, -1 }, new short[] { -1, -1, -1, -1, 0, 0, -1, -1 }, new short[] { -1, -1, -1, -1, 0, 0, -1, -1 },
		new short[] { -1, -1, -1, -1, 0, 0, -1, -1 }, new short[] { -1, -1, -1, -1, 0, 0, -1, -1 }, new short[] { -1, -1, -1, -1, 0, 0, -1, -1 }, new short[] { -1, -1, -1, -1, 0, 0, -1, -1 }, new short[] { -1, -1, -1, -1, 0, 0, -1, -1 },
		new short[] { -1, -1, -1, -1, 0, 0, -1, -1 }, new short[] { -1, -1, -1, -1, 0, 0, -1, -1 }, new short[] { -1, -1, -1, -1, 0, 0, -1, -1 }, new short[] { -1, -1, -1, -1, 0, 0, -1, -1 }, new short[] { -1, -1, -1, -1, 0, 0, -1, -1 },
		new short[] { -1, -1, -1, -1, 0, 0, -1, -1 }, new short[] { -1, -1, -1, -1, 0, 0, -1, -1 }, new short[] { -1, -1, -1, -1, 0, 0, -1, -1 }, new short[] { -1, -1, -1, -1, 0, 0, -1, -1 }, new short[] { -1, -1, -1, -1, 0, 0, -1, -1 },
		new short[] { -1, -1, -1, -1, 0, 0, -1, -1 }, new short[] { -1, -1, -1, -1, 0, 0, -1, -1 }, new short[] { -1, -1, -1, -1, 0, 0, -1, -1 }, new short[] { -1, -1, -1, -1, 0, 0, -1, -1 }, new short[] { -1, -1, -1, -1, 0, 0, -1, -1 },
		new short[] { -1, -1, -1, -1, 0, 0, -1, -1 }, new short[] { -1, -1, -1, -1, 0, 0, -1, -1 }, new short[] { -1, -1, -1, -1, 0, 0, -1, -1 }, new short[] { -1, -1, -1, -1, 0, 0, -1, -1 }, new short[] { -1, -1, -1, -1, 0, 0, -1, -1 },
		new short[] { -1, -1, -1, -1, 0, 0, -1, -1 }, new short[] { -1, -1, -1, -1, 0, 0, -1, -1 }, new short[] { -1, -1, -1, -1, 0, 0, -1, -1 }, new short[] { -1, -1, -1, -1, 0, 0, -1, -1 }, new short[] { -1, -1, -1, -1, 0, 0, -1, -1 },
		new short[] { -1, -1, -1, -1, 0, 0, -1, -1 }, new short[] { -1, -1, -1, -1, 0, 0, -1, -1 }, new short[] { -1, -1, -1, -1, 0, 0, -1, -1 }, new short[] { -1, -1, -1, -1, 0, 0, -1, -1 }, new short[] { -1, -1, -1, -1, 0, 0, -1, -1 },
		new short[] { -1, -1, -1, -1, 0, 0, -1, -1 }, new short[] { -1, -1, -1, -1, 0, 0, -1, -1 }, new short[] { -1, -1, -1, -1, 0, 0, -1, -1 }, new short[] { -1, -1, -1, -1, 0, 0, -1, -1 }, new short[] { -1, -1, -1, -1, 0, 0, -1, -1 },
		new short[] { -1, -1, -1, -1, 0, 0, -1, -1 }, new short[] { -1, -1, -1, -1, 0, 0, -1, -1 }, new short[] { -1, -1, -1, -1, 0, 0, -1, -1 }, new short[] { -1, -1, -1, -1, 0, 0, -1, -1 }, new short[] { -1, -1, -1, -1, 0, 0, -1, -1 },
		new short[] { -1, -1, -1, -1, 0, 0, -1, -1 }, new short[] { -1, -1, -1, -1, 0, 0, -1, -1 }, new short[] { -1, -1, -1, -1, 0, 0, -1, -1 }, new short[] { -1, -1, -1, -1, 0, 0, -1, -1 }, new short[] { -1, -1, -1, -1, 0, 0, -1, -1 },
		new short[] { -1, -1, -1, -1, 0, 0, -1, -1 }, new short[] { -1, -1, -1, -1, 0, 0, -1, -1 }, new short[] { -1, -1, -1, -1, 0, 0, -1, -1 }, new short[] { -1, -1, -1, -1, 0, 0, -1, -1 }, new short[] { -1, -1, -1, -1, 0, 0, -1, -1 },
		new short[] { -1, -1, -1, -1, 0, 0, -1, -1 }, new short[] { -1, -1, -1, -1, 0, 0, -1, -1 }, new short[] { -1, -1, -1, -1, 0, 0, -1, -1 }, new short[] { -1, -1, -1, -1, 0, 0, -1, -1 } };


    // Type (column 1) 2: a large monster, filling the enemy grid (area_emy_idx_set), which every
    // target type reaches, front-row skills included; a lone monster otherwise stands in the rear.
    short[][] monster_dat_tbl2 = { new short[] { 0, 2, 8, 1, 0, 0 } };

    /// <summary>
    /// Each row: [0] skill index matched against app.skillIdxSta, [1] effect number for
    /// effect_request, [2] delay subtracted from the caller's wait, [3] timing mode, where 1 passes
    /// the delay as given and any other value converts it with *100/60 and negates it.
    /// </summary>
    short[][] ran_efe_draw_tbl;
	/// <summary>
	/// Same four-column layout as ran_efe_draw_tbl and read only on a skill's last hit, except that
	/// column 2 is added to the wait instead of subtracted.
	/// </summary>
	short[][] ran_end_efe_draw_tbl;

	/// <summary>
	/// Rows keyed by skill index in column 0; if column 1 is -1, columns 2 and 3 are a base wait
	/// and a per-hit step, otherwise columns 1 onward list one wait per hit, as
	/// skill_draw_dam_wait_get reads them.
	/// </summary>
	short[][] ran_dam_draw_wait;


	/// <summary>
	/// btl_wep_get scans this in order and the first roll that passes sets the count, so 0 to 4
	/// filled slots come out at 50%, 25%, 12.5%, 6.25% and 6.25%; the final 100 guarantees a stop.
	/// </summary>
	int[] slot_rnd_tbl = { 50, 50, 50, 50, 100 };	//[filled slots] chance (%) to stop at that many
	/// <summary>
	/// Thresholds rise by 10 to 210 and btl_wep_get rolls below the last one, so each of the 21
	/// types is equally likely; the used flags are cleared per call and set once a type is taken,
	/// so one weapon never gets a type twice.
	/// </summary>
	int[] slot_param_mode_rnd_tbl = { 10,0, 20,0, 30,0, 40,0, 50,0, 60,0, 70,0, 80,0, 90,0, 100,0, 110,0, 120,0, 130,0, 140,0, 150,0, 160,0, 170,0, 180,0, 190,0, 200,0, 210,0 };	//[slot type 1..21 - 1] {running threshold, used}, all alike

    /// <summary>
    /// Holds entry 0 only, so any other tbl_idx given to one_btl_mon_name_get falls outside the
    /// array.
    /// </summary>
    static readonly string[] monster_name_tbl = { "モンスター" };
	static readonly string[] e_monster_name_tbl = { "Monster" };

	/// <summary>
	/// Indexed by btl_emy_no minus 999 for enemy numbers 999 to 1004 in emy_name_get_sub; all six
	/// entries hold the same word.
	/// </summary>
	string[] hako_name_tbl = { "宝箱", "宝箱", "宝箱", "宝箱", "宝箱", "宝箱" };
	string[] e_hako_name_tbl = { "Chest", "Chest", "Chest", "Chest", "Chest", "Chest" };

	/// <summary>
	/// Indexed by sp_idx in btl_msg_set; filled outside this file.
	/// </summary>
	string[] btl_msg_tbl;

	/// <summary>
	/// Rolls a bonus value and up to four distinct parameter slots with levels, then passes them to
	/// add_have_wep_item when mode is 0 or to shop_wep_data_set otherwise, returning that call's
	/// result. rare indexes drs_bns_tbl, so it must be 0, 1 or 2; it raises the bonus, the slot
	/// levels and the minimum slot count.
	/// </summary>
	int btl_wep_get( 
		GameLib	app,
		int		item_no,
		int		emy_lv,
		int		rare,
		int		mode=0, 
		int		wep_kyouka=0
		)
	{
		int			lv;
		int			slot_lv;
		int			rate;
		int			rnd;

		int			param_mode;
		int			poss_mode;
		int			idx=0;
		int			i, max;

		int			rtn = -1;
		int drs_idx;

		int bns_rnd;
		// Flat bonus per rarity: 0, 2 and 5 for rare 0, 1 and 2.
		int[]	drs_bns_tbl = {0,2,5};

		// Unfilled slots are passed on as mode 0, level 0 because of this reset.
		for ( i=0;i<4;i++ ) {
			app.slot_param_mode[i] = 0;
			app.slot_param_lv[i] = 0;
		}

		drs_idx = -1;

		// Half the enemy level bounds every random level step below; an emy_lv of 0 or 1 gives 0,
		// which is raised to 1, and values above KEY_DIR_ANA_ALL are clamped to it.
		lv = emy_lv / 2;
		bns_rnd = 0;

		if ( lv > KEY_DIR_ANA_ALL ) {
			lv = KEY_DIR_ANA_ALL;
		}
		else if ( lv == 0 ) {
			lv = 1;
		}

		// 20% of weapons get a random bonus: each pass draws v from 1 to lv and keeps it only when
		// a second roll modulo v is 0, so v survives with a chance of about 1/v and small bonuses
		// dominate; a rejected v is discarded, not accumulated.
		if ( srnd(app) % 100 < 20 ) {
			while( true ) {
				bns_rnd += srnd(app) % lv +1;
				if ( srnd(app) % bns_rnd <= 0 ) break;
				bns_rnd = 0;
			}
		}
		// Example: random part 3, rare 2 and wep_kyouka 1 give 3 + 5 + 1 = 9, the first value
		// passed on below.
		bns_rnd = bns_rnd + drs_bns_tbl[rare] + wep_kyouka;

		max = slot_rnd_tbl.Length;

		for ( i=0;i<max;i++ ) {
			if ( srnd(app) % 100 < slot_rnd_tbl[i] ) {
				idx = i;
				break;
			}
		}

		// A roll that stopped at index idx leaves 4 - idx slots closed (poss_mode), so idx is the
		// number of filled slots; idx 0 gives 4 closed.
		if ( idx > 0 ) {
			poss_mode = 4 - idx;
		}
		else {
			poss_mode = 4;
		}

		// From here idx is the slot total, so idx - poss_mode is the number of slots to fill.
		idx = 4;

		// レアリティがEだったら4-Eけっかく
		if ( 4 - poss_mode < rare ) {
			// Rarity sets a minimum number of filled slots: rare 2 with a roll of 0 slots gives
			// poss_mode 2, so two slots are filled.
			poss_mode = 4 - rare;
		}

		// The table is a shared field, so without this reset types taken by earlier calls would
		// stay blocked.
		max = slot_param_mode_rnd_tbl.Length/2;
		for ( i=0;i<max;i++ ) {
			slot_param_mode_rnd_tbl[i*2+1] = 0;
		}

		drs_idx = -1;
		// 210, the last threshold, so rnd covers every type's band.
		rate = slot_param_mode_rnd_tbl[slot_param_mode_rnd_tbl.Length-2];
		// i is the slot being filled; a repeated type steps i back, so the same slot is rolled
		// again until it gets an unused type.
		for ( i=0;i<idx-poss_mode;i++ ) {
			rnd = srnd(app) % rate;

			for ( param_mode=0;param_mode<max;param_mode++ ) {
				// Picks the first type whose threshold exceeds rnd: rnd 47 selects index 4, stored
				// as slot type 5.
				if ( rnd < slot_param_mode_rnd_tbl[param_mode*2] || drs_idx == param_mode ) {
					drs_idx = -1;
					if ( slot_param_mode_rnd_tbl[param_mode*2] != -1 && slot_param_mode_rnd_tbl[param_mode*2+1] == 0 ) {
						app.slot_param_mode[i] = (short)(1+param_mode);
						// Repeats until a level is accepted. Types 8 and 21 quarter the sum and
						// accept with a chance of about 1/(slot_lv - 1); others accept with about
						// 1/(slot_lv - 10). Example: lv 5, rare 0 and a draw of 3 give 13,
						// accepted about 1 time in 3; as type 8 it becomes 3, accepted about 1
						// time in 2. slot_lv starts at 11 or more, so neither divisor drops below
						// 1.
						while(true) {
							slot_lv = 10;
							slot_lv += srnd(app) % lv +1;
							slot_lv += rare*2;
							if ( app.slot_param_mode[i] == 8 || app.slot_param_mode[i] == 21 ) {
								slot_lv /= 4;
								if ( srnd(app) % (slot_lv -1) <= 0 ) break;
							}
							else {
								if ( srnd(app) % (slot_lv -10) <= 0 ) break;
							}
						}

						// Caps are 25 for types 8 and 21 and 50 for the rest.
						if ( app.slot_param_mode[i] == 8 || app.slot_param_mode[i] == 21 ) {
							if ( slot_lv > 25 ) slot_lv = 25;
						}
						else {
							if ( slot_lv > 50 ) slot_lv = 50;
						}

						app.slot_param_lv[i] = (short)slot_lv;
						slot_param_mode_rnd_tbl[param_mode*2+1] = 1;
					}
					else {
						i--;
					}
					break;
				}
			}
		}

		// Other modes are mapped with mode * -1 - 1, so mode -1 gives 0 and mode -2 gives 1.
		if ( mode == 0 ) {
			if ( idx == 0 ) {
				rtn = add_have_wep_item( app, item_no, 0, new short[]{(short)bns_rnd} );
			}
			else if ( idx == 1 ) {
				rtn = add_have_wep_item( app, item_no, 0, new short[]{(short)bns_rnd,app.slot_param_mode[0],app.slot_param_lv[0]} );
			}
			else if ( idx == 2 ) {
				rtn = add_have_wep_item( app, item_no, 0, new short[]{(short)bns_rnd,app.slot_param_mode[0],app.slot_param_lv[0],app.slot_param_mode[1],app.slot_param_lv[1]} );
			}
			else if ( idx == 3 ) {
				rtn = add_have_wep_item( app, item_no, 0, new short[]{(short)bns_rnd,app.slot_param_mode[0],app.slot_param_lv[0],app.slot_param_mode[1],app.slot_param_lv[1],app.slot_param_mode[2],app.slot_param_lv[2]} );
			}
			else if ( idx == 4 ) {
				// idx is 4 at this point, so this is the call made: the bonus followed by four
				// type and level pairs, with unfilled pairs at 0, 0.
				rtn = add_have_wep_item( app, item_no, 0, new short[]{(short)bns_rnd,app.slot_param_mode[0],app.slot_param_lv[0],app.slot_param_mode[1],app.slot_param_lv[1],app.slot_param_mode[2],app.slot_param_lv[2],app.slot_param_mode[3],app.slot_param_lv[3]} );
			}
		}
		else {
			if ( idx == 0 ) {
				rtn = shop_wep_data_set( app, item_no, mode * -1 -1, new short[]{(short)bns_rnd} );
			}
			else if ( idx == 1 ) {
				rtn = shop_wep_data_set( app, item_no, mode * -1 -1, new short[]{(short)bns_rnd,app.slot_param_mode[0],app.slot_param_lv[0]} );
			}
			else if ( idx == 2 ) {
				rtn = shop_wep_data_set( app, item_no, mode * -1 -1, new short[]{(short)bns_rnd,app.slot_param_mode[0],app.slot_param_lv[0],app.slot_param_mode[1],app.slot_param_lv[1]} );
			}
			else if ( idx == 3 ) {
				rtn = shop_wep_data_set( app, item_no, mode * -1 -1, new short[]{(short)bns_rnd,app.slot_param_mode[0],app.slot_param_lv[0],app.slot_param_mode[1],app.slot_param_lv[1],app.slot_param_mode[2],app.slot_param_lv[2]} );
			}
			else if ( idx == 4 ) {
				// Same nine-value layout as the add_have_wep_item call above.
				rtn = shop_wep_data_set( app, item_no, mode * -1 -1, new short[]{(short)bns_rnd,app.slot_param_mode[0],app.slot_param_lv[0],app.slot_param_mode[1],app.slot_param_lv[1],app.slot_param_mode[2],app.slot_param_lv[2],app.slot_param_mode[3],app.slot_param_lv[3]} );
			}
		}

		// Result of the called function, or -1 if neither ran.
		return rtn;
	}
	
	/// <summary>
	/// Zeroes the battle event flags, locks and blink counters held on app and resets queue
	/// character positions through btl_que_chr_pos_ini_init.
	/// </summary>
	void btl_eve_work_init( GameLib	app )
	{
		app.btl_tut_flg = app.btl_last_flg = 0;
		app.scr_btl_sakusen_lock = 0;

		app.unipar_tenmetu_cnt = app.unipar_tenmetu_flg = 0;

		app.gpst_disp_flg = 0;

		btl_que_chr_pos_ini_init( app );
		app.que_irekae_lock = app.efe_tame_lock = 0;
	}
	
	/// <summary>
	/// Empties the four wait-condition slots, with counters, characters and data set to 0 and
	/// labels set to -1. It also sets the skill selection, battle end character and event target to
	/// -1 and all 12 toki_btl_skl_use_select entries to -1.
	/// </summary>
	void btl_wait_jyoken_reset( GameLib	app )
	{
		int i;

		app.scr_btl_wait_idx = -1;
		for(i=0;i<4;i++){
			app.scr_btl_wait[i]=0;
			app.scr_btl_wait_chr[i]=0;
			app.scr_btl_wait_dat[i]=0;
			app.scr_btl_wait_label[i]=-1;
		}
		app.btl_skl_use_select = -1;
		app.btl_chr_no_death = 0;
		app.btl_chr_one_death = 0;
		app.btl_end_chr = -1;

		app.btl_menu_sel_chr = 0;

		app.btl_eve_target = -1;

		for ( i=0;i<12;i++ ) {
			app.toki_btl_skl_use_select[i] = -1;
		}
	}

	/// <summary>
	/// Maps a script character code to a battle slot using the six entries from scr_hensu[1211];
	/// codes below 210 give 0.
	/// </summary>
	int btl_chr_idx_get( GameLib app, int num )
	{
		int i;
		int no;
		int tag=0;

		// Codes from 220 count the entries before the first negative one and add the offset: two
		// filled entries and num 221 give 3.
		if ( num >= 220 ) {
			for ( i=0;i<6;i++ ) {
				if ( app.scr_hensu[1211+i] < 0 ) break;
			}
			
			tag = i + (num - 220);
		}

		// This test also holds for codes of 220 and up, so they also search for num - 210 and are
		// overwritten only on a match. For 210 to 219 the slot is the entry equal to num - 210; if
		// none matches, tag keeps its earlier value.
		if ( num >= 210 ) {
			no = num - 210;
			
			for ( i=0;i<6;i++ ) {
				if ( app.scr_hensu[1211+i] == no ) {
					tag = (short)i;
					break;
				}
			}
			
			// Results of 6 or more, which only the 220 path can give, fall back to slot 0.
			if ( tag >= 6 ) {
				tag = 0;
			}
		}

		return tag;
	}

	/// <summary>
	/// スキルランダムエフェクトセット
	/// </summary>
	/// <param name="app">App.</param>
	/// <param name="wait">Wait.</param>
	void skl_ran_efe_req( GameLib app, int wait, int tag, int atk_num, int max_atk_num )
	{
		// Starts the visual effects for one hit of skill app.skillIdxSta on target tag, using only
		// the first matching table row. The acting character is the head of btl_act_que_tbl.
		// Nothing is drawn in auto battle or when sys_save[22] is below 1.
		if ( app.btl_auto_flg == true || app.sys_save[22] < 1 ) return;

		int i;
		int que = app.btl_act_que_tbl[0];
		float size = 1.0f;

		// Raised only while effects are requested here and cleared at the end; the early return
		// above leaves it untouched.
		app.effect_set_flg = true;

		// Fills app.efe_pos, whose three values position each request below.
		efe_pos_set( app, tag, 0 );

		int max = ran_efe_draw_tbl.Length;
		for ( i=0;i<max;i++ ) {
			if ( ran_efe_draw_tbl[i][0] == app.skillIdxSta ) {
				// Skill indices below 0 or from KEY_DIR_7 up scale the effect to the target
				// through btl_efe_size_get; others keep 1.0.
				if ( app.skillIdxSta < 0 || app.skillIdxSta >= KEY_DIR_7 ) {
					size = btl_efe_size_get( app, tag );
				}

				if ( ran_efe_draw_tbl[i][3] == 1 ) {
					app.battle_efe_idx = (short)effect_request( ran_efe_draw_tbl[i][1], app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], tag+1, wait - ran_efe_draw_tbl[i][2], size, tag_pos_vec_get( app, que ), tag_pos_vec_get( app, tag ) );
					// sub_chr_effect_req_chk receives the same effect and delay as the request
					// above.
					sub_chr_effect_req_chk( app, ran_efe_draw_tbl[i][1], que, tag, wait - ran_efe_draw_tbl[i][2], 1, 1 );
				}
				else {
					// With wait 30 and offset 0, the delay is 30 * 100 / 60 = 50, passed as -50.
					// Integer math multiplies first, so wait 31 gives 51.
					app.battle_efe_idx = (short)effect_request( ran_efe_draw_tbl[i][1], app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], tag+1, (wait - ran_efe_draw_tbl[i][2]) * 100 / 60 * -1, size, tag_pos_vec_get( app, que ), tag_pos_vec_get( app, tag ) );
					sub_chr_effect_req_chk( app, ran_efe_draw_tbl[i][1], que, tag, (wait - ran_efe_draw_tbl[i][2]) * 100 / 60 * -1, 1, 1 );
				}
				break;
			}
		}

		// End effects play only when atk_num equals max_atk_num - 1, and their size always comes
		// from btl_efe_size_get.
		if ( max_atk_num - 1 == atk_num ) {
			max = ran_end_efe_draw_tbl.Length;
			for ( i=0;i<max;i++ ) {
				if ( ran_end_efe_draw_tbl[i][0] == app.skillIdxSta ) {
					if ( ran_end_efe_draw_tbl[i][3] == 1 ) {
						app.battle_efe_idx = (short)effect_request( ran_end_efe_draw_tbl[i][1], app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], tag+1, wait + ran_end_efe_draw_tbl[i][2] , btl_efe_size_get( app, tag ), tag_pos_vec_get( app, que ), tag_pos_vec_get( app, tag ) );
						sub_chr_effect_req_chk( app, ran_end_efe_draw_tbl[i][1], que, tag, wait + ran_end_efe_draw_tbl[i][2], 1, 1 );
					}
					else {
						app.battle_efe_idx = (short)effect_request( ran_end_efe_draw_tbl[i][1], app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], tag+1, (wait + ran_end_efe_draw_tbl[i][2]) * 100 / 60 * -1, btl_efe_size_get( app, tag ), tag_pos_vec_get( app, que ), tag_pos_vec_get( app, tag ) );
						sub_chr_effect_req_chk( app, ran_end_efe_draw_tbl[i][1], que, tag, (wait + ran_end_efe_draw_tbl[i][2]) * 100 / 60 * -1, 1, 1 );
					}
					break;
				}
			}
		}

		app.effect_set_flg = false;
	}

	/// <summary>
	/// Returns the frame at which hit wait_idx of skill skl_idx shows its damage, taken from the
	/// first matching ran_dam_draw_wait row; with no matching row it returns 0.
	/// </summary>
	int skill_draw_dam_wait_get( GameLib app, int skl_idx, int wait_idx, int max )
	{
		int i;
		int j=0;

		int tbl_max = ran_dam_draw_wait.Length;

		for ( i=0;i<tbl_max;i++ ) {
			if ( ran_dam_draw_wait[i][0] == skl_idx ) {
				// Linear form: row {s, -1, 10, 4} with wait_idx 2 gives 10 + 4 * 2 = 18, plus
				// shared_data.wait_ofs.
				if ( ran_dam_draw_wait[i][1] == -1 ) {
					return ran_dam_draw_wait[i][2] + (ran_dam_draw_wait[i][3] * wait_idx) + shared_data.wait_ofs;
				}
				else {
					// A hit past the listed waits returns 0, without wait_ofs.
					if ( ran_dam_draw_wait[i].Length <= 1 + wait_idx ) {
						return 0;
					}
					else {
						return ran_dam_draw_wait[i][1+wait_idx] + shared_data.wait_ofs;
					}
				}
			}
		}

		return j;
	}

	/// <summary>
	/// Returns 1 when equipment effect 94 applies to idx, or when idx is a player slot and
	/// scr_hensu[478] equals 999; otherwise 0.
	/// </summary>
	int non_death_chk( GameLib app, int idx )
	{
		int rtn = 0;

		if ( soubi_kouka_chk_sub( app, idx, 94, 1 ) != 0 ) {
			rtn = 1;
		}
		else {
			if ( idx < app.btl_ply_max && app.scr_hensu[478] == 999 ) {
				rtn = 1;
			}
		}

		return rtn;
	}

	/// <summary>
	/// プレイヤーキャラクターのダメージ表示
	/// </summary>
	/// <param name="app">App.</param>
	void plu_hit_dam_set( GameLib app, int idx, long dam, int wait, int max, int mode, int use_idx, int flg )
	{
		// Shows max hits of damage on character idx and totals the damage dealt in
		// app.all_damage_point. flg 99 skips every hit and sets only keep_snd_wait; any other flg
		// resets the total, runs each hit and sets keep_atk_wait.
		int i;
		long org_dam = dam;

		if ( flg != 99 ) {
			app.all_damage_point = 0;
		}

		for ( i=0;i<max;i++ ) {
			if ( flg != 99 ) {
				dam = org_dam;
				// Unless dam_non_hendou is set, a nonzero dam is resized per hit: mode 0 halves
				// it, other modes divide it by max, and no hit drops below 1. Example: 100 over 3
				// hits is 50 each with mode 0 and 33 each otherwise.
				if ( org_dam != 0 ) {
					if ( app.dam_non_hendou == false ) {
						if ( mode == 0 ) dam >>= 1;
						else dam /= max;
						if ( dam <= 0 ) dam = 1;
					}
				}

				// When btl_chr_def[idx] is -1, each hit has a 50% chance to be cancelled, except
				// with flg 6 or when equipment effect 112 applies to idx.
				if ( app.btl_chr_def[idx] == -1 ) {
					if ( flg != 6 ) {
						if ( soubi_kouka_chk( app, idx, 112 ) == 0 ) {
							if ( srnd( app ) % 100 < 50 ) {
								dam = 0;
							}
						}
					}
				}

				// Damage goes in negated, with hits spaced 2 frames apart from wait; the returned
				// value, negated back, feeds the total and decides whether the combo count grows.
				dam = dam_draw_req_sub( app, idx, dam * -1, wait + (i*2), flg );
				app.all_damage_point += dam * -1;

				if ( dam != 0 ) {
					skl_combo_num_add( app, use_idx );
				}

				draw_pos_add( app );
			}
		}

		if ( flg != 99 ) {
			// After the loop i equals max, so this is the last hit's wait: wait 10 with 3 hits
			// gives 14.
			app.keep_atk_wait = (sbyte)(wait + ((i-1)*2));
		}
		else {
			app.keep_snd_wait = (sbyte)(wait + ((i-1)*2));
		}
	}

	void chr_non_draw_req( GameLib app, int skl_no, int chr_no )
	{
	}

	void dam_sound_req( GameLib app, int skl_idx, int num, int wait )
	{
	}

	/// <summary>
	/// Appends rather than replaces, after get_pname_chg; btl_mon_name_get clears the builder
	/// before each call.
	/// </summary>
	void one_btl_mon_name_get( GameLib app, int tbl_idx, StringBuilder name )
	{
		if ( japan == true ) {
			name.Append( get_pname_chg( app, monster_name_tbl[tbl_idx] ) );
		}
		else {
			name.Append( get_pname_chg( app, e_monster_name_tbl[tbl_idx] ) );
		}
	}

	/// <summary>
	/// Writes names for the filled slots of now_monster_group_tbl into btl_mon_name, packed from
	/// index 0. It skips -1 slots in the same order as monster_set, so name n matches
	/// monster_dat_tbl[n].
	/// </summary>
	void btl_mon_name_get( GameLib app, int tbl_idx )
	{
		int i, num;
		StringBuilder name = new StringBuilder();

		num = 0;
		for ( i=0;i<4;i++ ) {
			if ( i < 4 ) {
				if ( app.now_monster_group_tbl[i] >= 0 ) {
					name.Length = 0;
					one_btl_mon_name_get( app, app.now_monster_group_tbl[i], name );
					app.btl_mon_name[num] = name.ToString();
					num++;
				}
			}
		}
	}

	/// <summary>
	/// Copies max skill numbers from row tbl_idx into enemy chr_idx; any number at or past the
	/// length of the active language's skill name table becomes KEY_ALL_WORK_IDX.
	/// </summary>
	void monster_skill_tbl_set( GameLib app, int chr_idx, int tbl_idx, int max )
	{
		int i;
		int j;

		if ( japan == true ) {
			j = skill_name_tbl.Length;
		}
		else {
			j = e_skill_name_tbl.Length;
		}

		for ( i=0;i<max;i++ ) {
			app.btl_emy_skill[chr_idx][i] = monster_skill_tbl[tbl_idx][i];
			if ( app.btl_emy_skill[chr_idx][i] >= j ) {
				app.btl_emy_skill[chr_idx][i] = KEY_ALL_WORK_IDX;
			}
		}
	}

	/// <summary>
	/// Chooses the monsters for the next encounter into now_monster_group_tbl, which has four slots
	/// where -1 means empty. Each distinct monster chosen is recorded in mst_no_keep_tbl. Groups
	/// below 150 are rolled, and groups from 150 are copied as they stand.
	/// </summary>
	void now_monster_set( GameLib app, int tbl_idx )
	{
		int i, j, k, l, num, val, val2;
		sbyte save_num=0;

		short mon_group_up = 10;
		short haifu = 0;

		// Base 10% chance per extra entry from haichi_kibako_idx, raised by equipment effect 90
		// and formation effect 35.
		mon_group_up += (short)( soubi_kouka_chk( app, -1, 90 ) + jinkei_kouka_chk( app, -1, 35, 0 ) );
		haifu += (short)soubi_kouka_chk( app, -1, 91 );

		// テスト用コード
		if ( app.scr_hensu[478] == 99 || app.scr_hensu[478] == 99 ) {
			// scr_hensu[478] at 99 forces the chance to 100, which also lifts the two-monster
			// requirement further down.
			mon_group_up = 100;
		}
		else if ( app.scr_hensu[478] == 99 || app.scr_hensu[478] == 99 ) {
			haifu = 100;
		}

		for ( i=0;i<4;i++ ) {
			app.mst_no_keep_tbl[i] = 0;
		}

		for ( i=0;i<4;i++ ) {
			app.now_monster_group_tbl[i] = -1;
			app.mon_set_area_tbl[i] = -1;
		}
		
		l = 0;
		// The count is fixed when min and max match and otherwise uniform between them: min 1 and
		// max 3 give srnd % 3 + 1.
		if ( tbl_idx < 150 ) {
			if ( monster_group_tbl[tbl_idx][5] == monster_group_tbl[tbl_idx][4] ) {
				num = monster_group_tbl[tbl_idx][5];
			}
			else {
				num = (srnd( app ) % (monster_group_tbl[tbl_idx][5] - monster_group_tbl[tbl_idx][4]+1))+monster_group_tbl[tbl_idx][4];
			}
		
			val2 = monster_group_tbl[tbl_idx][6];
		
			val = 0;
			k = 0;
			// Each pass rolls a column: 0 for 40%, 1 for 26%, 2 for 24% and 3 for 10%. A -1 pick,
			// or the limited monster once val reaches its limit, is rolled again without advancing
			// i.
			for ( i=0;i<num; ) {
				j = srnd( app ) % 100;
				if ( j < 40 ) {
					app.now_monster_group_tbl[i+l] = monster_group_tbl[tbl_idx][0];
				}
				else if ( j < 66 ) {
					app.now_monster_group_tbl[i+l] = monster_group_tbl[tbl_idx][1];
				}
				else if ( j < 90 ) {
					app.now_monster_group_tbl[i+l] = monster_group_tbl[tbl_idx][2];
				}
				else {
					app.now_monster_group_tbl[i+l] = monster_group_tbl[tbl_idx][3];
				}
				
				// An accepted monster number not yet in mst_no_keep_tbl is appended there, and
				// save_num counts these entries.
				if ( app.now_monster_group_tbl[i+l] != -1 ) {
					if ( val2 != -1 && monster_group_tbl[tbl_idx][7] != -1 && val2 == app.now_monster_group_tbl[i+l] ) {
						if ( val < monster_group_tbl[tbl_idx][7] ) {
							for ( j=0;j<4;j++ ) {
								if ( app.mst_no_keep_tbl[j] == app.now_monster_group_tbl[i+l] ) break;
							}
							if ( j == 4 ) app.mst_no_keep_tbl[save_num++] = app.now_monster_group_tbl[i+l];
							val++;
							i++;
						}
					}
					else {
						for ( j=0;j<4;j++ ) {
							if ( app.mst_no_keep_tbl[j] == app.now_monster_group_tbl[i+l] ) break;
						}
						if ( j == 4 ) app.mst_no_keep_tbl[save_num++] = app.now_monster_group_tbl[i+l];
						i++;
					}
				}

				// k counts every pass. After 201 passes the next slot is set to monster 30 and
				// filling stops, so a group with a nonzero count whose columns are all -1 still
				// ends.
				k++;
				if ( k > 200 ) {
					app.now_monster_group_tbl[i+l] = 30;
					i++;
					break;
				}
			}
			
			// Extra entries are tried only while fewer than 4 slots and 4 distinct entries are
			// used, and only after at least two monsters, unless the chance is 100 or more.
			// haichi_kibako_idx(app, 0) gives the number of tries, and each try succeeds with
			// mon_group_up percent, taking the next free slot; negative results are skipped.
			if ( i < 4 && save_num < 4 ) {
				if ( ( i > 1 ) || ( mon_group_up >= 100 ) ) {
					app.emy_takara_num = (sbyte)haichi_kibako_idx( app, 0 );
					
					for ( j=0;j<app.emy_takara_num;j++ ) {
						if( srnd(app) % 100 < mon_group_up ) {
							k = haichi_kibako_idx( app, 1 );
							if ( k >= 0 && i < 4 ) {
								app.now_monster_group_tbl[i+l] = (short)k;
								i++;
								save_num++;
							}
						}
					}
				}
			}
		}
		else {
			// Groups from 150 copy every value of the row into the slots from 0, with no random
			// choice.
			val = monster_group_tbl[tbl_idx].Length;
			for ( i=0;i<val;i++ ) {
				app.now_monster_group_tbl[i+l] = monster_group_tbl[tbl_idx][i];
			}
		}
	}

	/// <summary>
	/// 召喚モンスターのセット
	/// </summary>
	/// <param name="app">App.</param>
	/// <param name="mon_no">Mon no.</param>
	void shoukan_mon_set( GameLib app, int mon_no )
	{
		// Loads monster mon_no for a summon into monster_dat_tbl_uni: six columns from
		// monster_dat_tbl2, then values from the set1_023 file.
		string file_name = string.Format("set1_{0:D3}", 23);
		int size;
		int val;

		size = file_read( file_name, app.any_buff, 0, 524288 );

		// The file starts with two little-endian 16-bit counts, the second being how many 32-bit
		// values each monster has; those values start at byte 4, one monster after another.
		int chr_dat_num = (app.any_buff[1] & 0xff) << 8 | (app.any_buff[0] & 0xff);
		int chr_num = (app.any_buff[3] & 0xff) << 8 | (app.any_buff[2] & 0xff);

		int num1 = mon_no;
		// mon_no must be a row of monster_dat_tbl2, which holds only row 0.
		for (int i = 0; i <= 5; i++)
		{
			app.monster_dat_tbl_uni [i] = monster_dat_tbl2 [num1] [i];
		}
		for (int i = 0; i < chr_num; i++)
		{
			// 実datファイル中身セット
			val = 4 + (num1 * chr_num + i) * 4;//ファイルからデータを読み込む位置の算出
			// With chr_num 20, value 3 of monster 0 starts at byte 4 + 3 * 4 = 16 and is assembled
			// low byte first.
			app.monster_dat_tbl_uni [6 + i] = (app.any_buff [val + 3] & 0xff) << 24 | (app.any_buff [val + 2] & 0xff) << 16 | (app.any_buff [val + 1] & 0xff) << 8 | (app.any_buff [val] & 0xff);//ファイルから敵のデータを読み込む
		}
	}

	/// <summary>
	/// Loads stats for every filled slot of now_monster_group_tbl, so now_monster_set must run
	/// first. Results go into monster_dat_tbl and btl_emy_lv, packed from index 0 with empty slots
	/// skipped.
	/// </summary>
	void monster_set( GameLib app, int tbl_idx )
	{
		int	i, j, num, size, val;
		int val2;
		string file_name = string.Format ("set1_{0:D3}", 23);

		size = file_read( file_name, app.any_buff, 0, 524288 );

		int chr_dat_num = (app.any_buff[1] & 0xff) << 8 | (app.any_buff[0] & 0xff);
		int chr_num = (app.any_buff[3] & 0xff) << 8 | (app.any_buff[2] & 0xff);
		
		val2 = 0;
		for ( i=0;i<4;i++ ) {
			num = app.now_monster_group_tbl[i];
			if ( num >= 0 ) {
				//	モンスターチームのステータスなどをセットする
				for ( j=0;j<=5;j++ ) {
					app.monster_dat_tbl[val2][j] = monster_dat_tbl2[num][j];
				}

				// The level is column 3 of the monster's row plus mon_lv_rand_get.
				app.btl_emy_lv[val2] = (short)(monster_dat_tbl2[num][3] + mon_lv_rand_get(app));

				// 実mdatファイル中身セット
				for ( j=0;j<chr_num;j++ ) {
					// Same file layout as in shoukan_mon_set, keyed by the monster number num
					// rather than the packed index val2.
					val = 4 + (num * chr_num + j) * 4;
					app.monster_dat_tbl[val2][6+j] = (app.any_buff[val+3]&0xff) << 24 | (app.any_buff[val+2]&0xff) << 16 | (app.any_buff[val+1]&0xff) << 8 | (app.any_buff[val]&0xff);
				}
				val2++;
			}
		}
	}

	/// <summary>
	/// 戦闘用のメッセージセット
	/// </summary>
	/// <param name="app">App.</param>
	/// <param name="sp_idx">チーム特殊メッセージ番号</param>
	/// <param name="time">Time.</param>
	void btl_msg_set( GameLib app, int sp_idx, int time )
	{
		// Logs message sp_idx from btl_msg_tbl after get_pname_chg, with an empty first argument.
		btl_msg_log_set( app, "", get_pname_chg( app, btl_msg_tbl[sp_idx] ), time );
	}

	/// <summary>
	/// Returns 0 on every path. When btl_com_dat is 2 the test reads skill_data_tbl at
	/// app.skillIdxSta, so that index must then be a valid row.
	/// </summary>
	int reflect_chk( GameLib app, int idx )
	{
		int rtn = 0;

		if ( ( app.btl_com_dat == 2 && ( (skill_data_tbl[app.skillIdxSta][9] == 41) || (skill_data_tbl[app.skillIdxSta][9] == 135) ) ) || ( app.skillIdxSta >= 0 && app.skillIdxSta < 18 ) ) {
			return rtn;
		}

		return rtn;
	}

	void emy_draw_ptn_sub( GameLib app, int idx, int ptn, int ptn2, int x, int y, int flg, int kage_flg )
	{
		// Requests the 3D draw of enemy idx, a battle index where players come first, through
		// cobj_data_obj[8 + enemy slot], and runs its animation when allowed; nothing is drawn
		// when that object is null.
		int i;
		int g;
		int size_val = 1;

		size_val += app.emy_draw_add_cnt;

		int	arf = flg;
		float zoom = 0;

		int rate = emy_draw_rate_get( app, idx );
		int dp_ofs;

		int no = dp_ofs = 0;
		int idx2;
		int y_ofs = dp_ofs = 0;;

		// 完全に表示しきっているのにスクロール中などで完全表示が崩れるのを防ぐ
		flg = arf;
		// flg 0 becomes 1 for an enemy whose btl_chr_flg2 carries SYS_KEY_BUTTON_MOVE_END.
		if ( flg == 0 ) {
			if ( (app.btl_chr_flg2[idx] & SYS_KEY_BUTTON_MOVE_END) != 0 ) {
				flg = 1;
			}
		}

		if ( GSYS.cobj_data_obj[ 8+idx-app.btl_ply_max ] != null ) {
			g3d_req( GSYS.cobj_data_obj[ 8+idx-app.btl_ply_max ]);
			// Animation is skipped only when all three hold: SYS_KEY_BUTTON_ON is set in column 21
			// of the enemy's data, btl_emy_no is at least 999, and btl_chr_agl is 0.
			if ( (app.monster_dat_tbl[idx-app.btl_ply_max][21] & SYS_KEY_BUTTON_ON ) == 0 || app.btl_emy_no[idx-app.btl_ply_max] < 999 || app.btl_chr_agl[idx] != 0 ) {
				btl_emy_ani_ctrl( app, idx-app.btl_ply_max, -1 );
			}
		}

		// trans_mode is left at 0 after every call.
		app.trans_mode = 0;
	}

	/// <summary>
	/// Returns 100 for every idx.
	/// </summary>
	int emy_draw_rate_get( GameLib app, int idx )
	{
		int val = 100;

		return val;
	}

	/// <summary>
	/// Calls with mode 1, so the level suffix rules in emy_name_get_sub apply.
	/// </summary>
	string emy_name_get( GameLib app, int idx )
	{
		return emy_name_get_sub( app, idx, 1 );
	}

	/// <summary>
	/// Builds an enemy's display name, using idx - btl_ply_max as the enemy slot; player indices
	/// give an empty string.
	/// </summary>
	string emy_name_get_sub( GameLib app, int idx, int mode )
	{
		string rtn = "";

		if( idx >= app.btl_ply_max ) {
			// A prefix is added when btl_esc_flg is set and btl_chr_flg2 matches mask 4194304.
			if ( app.btl_esc_flg == true && (app.btl_chr_flg2[idx] & 4194304) != 0 ) {
				if( japan == true ) {
					rtn = "デカ";
				}
				else {
					rtn = "Titan ";
				}
			}

			// Enemy numbers 999 to 1004 with btl_chr_agl 0 take the hako_name_tbl word; all others
			// use the name btl_mon_name_get stored.
			if ( app.btl_emy_no[idx-app.btl_ply_max] >= 999 && app.btl_emy_no[idx-app.btl_ply_max] < (999+6) && app.btl_chr_agl[idx] == 0 ) {
				if( japan == true ) {
					rtn += hako_name_tbl[app.btl_emy_no[idx-app.btl_ply_max]-999];
				}
				else {
					rtn += e_hako_name_tbl[app.btl_emy_no[idx-app.btl_ply_max]-999];
				}
			}
			else {
				rtn += app.btl_mon_name[idx - app.btl_ply_max];
			}

			if ( mode != 0 ) {
				// With scr_hensu[478] at 999, a level is appended for any enemy whose number is
				// not 999, so btl_toppa_klv 4 shows as level 5. With 215 and scr_flg[140] equal to
				// 3, the level shown is scr_hensu[925] + 1.
				if ( app.scr_hensu[478] == 999 || app.scr_hensu[478] == 999 || app.scr_hensu[478] == 999 || app.scr_hensu[478] == 999 ) {
					if ( app.btl_emy_no[idx-app.btl_ply_max] != 999 && app.btl_emy_no[idx-app.btl_ply_max] != 999 && app.btl_emy_no[idx-app.btl_ply_max] != 999 && app.btl_emy_no[idx-app.btl_ply_max] != 999 ) {
						if( japan == true ) {
							rtn += "ＬＶ" + get_str_large_num( app, app.btl_toppa_klv + 1, 1 );
						}
						else {
							rtn += "Lv. " + get_str_large_num( app, app.btl_toppa_klv + 1, 1 );
						}
					}
				}
				else if ( app.scr_hensu[478] == 215 && app.scr_flg[140] == 3 ) {
					if( japan == true ) {
						rtn += "ＬＶ" + get_str_large_num( app, app.scr_hensu[925]+1, 1 );
					}
					else {
						rtn += "Lv. " + get_str_large_num( app, app.scr_hensu[925]+1, 1 );
					}
				}
			}
		}

		return rtn;
	}

	/// <summary>
	/// Returns the value of equipment effect 72 for idx.
	/// </summary>
	int datk_rand_get( GameLib app, int idx )
	{
		int val=0;

		val = soubi_kouka_chk_sub( app, idx, 72, 1 );
		return val;
	}

	/// <summary>
	/// Returns 1 when target tag has none of the bits of mask 17432576 set in btl_chr_flg,
	/// otherwise 0.
	/// </summary>
	int btl_atk_chk( GameLib app, int tag )
	{
		int rtn = 0;

		int i = atk_hani_chg_soubi_chk( app, app.btl_act_que_tbl[0], -1 );

		if ( app.btl_com_dat != 1 ) {
			i = 0;
		}

		if ( (app.btl_chr_flg[tag] & 17432576) == 0 ) {
			rtn = 1;
		}

		return rtn;
	}
	
	
	/// <summary>
	/// Returns app.get_item_cnt directly.
	/// </summary>
	int get_item_draw_height( GameLib app )//獲得したアイテムの高さ
	{
		int val = app.get_item_cnt;
		return val;
	}

	/// <summary>
	/// Picks the target for a confused actor idx. Under commands 2 and 9, a skill whose column 12
	/// is -2 returns idx itself. Otherwise tag is kept 20% of the time, and in the remaining cases
	/// the target may switch sides.
	/// </summary>
	int konran_skl_tag_chk( GameLib app, int idx, int tag, int skl_idx )
	{
		int i;
		int tag_chg_flg = 0;

		if ( app.btl_com_dat == 2 || app.btl_com_dat == 9 ) {
			if ( skill_data_tbl[skl_idx][12] == -2 ) {
				return idx;
			}
		}

// 敵モンスターが自分を通常攻撃するコードは入れない
		if ( srnd( app ) % 100 < 20 ) {
			return tag;
		}

		// This side roll comes before tag_emy_chr_chg_chk, so it uses a random number even when
		// that check keeps tag.
		if ( srnd( app ) % 100 < 50 ) {//５０％で混乱する
			tag_chg_flg = 1;
		}

		if ( tag_emy_chr_chg_chk( app ) == 0 ) {
			return tag;
		}
		
		// Flag 0 moves enemy targets to a random player and flag 1 moves player targets to a
		// random enemy; targets already on that side stay. With 4 players, 3 enemies and flag 1,
		// the candidate is 4 to 6 and passes through target_reset.
		if ( tag_chg_flg == 0 ) {
			if ( tag >= app.btl_ply_max ) {
				i = srnd( app ) % app.btl_ply_max;
				tag = target_reset( app, i, 1 );
			}
		}
		else {
			if ( tag < app.btl_ply_max ) {
				i = srnd( app ) % app.btl_emy_max + app.btl_ply_max;
				tag = target_reset( app, i, 1 );
			}
		}

		return tag;
	}

	/// <summary>
	/// Gives an item taken or received during battle and writes the message to
	/// steal_msg[steal_msg_idx], which this method does not advance. skl_msg picks the received
	/// wording over the stolen wording.
	/// </summary>
	void steal_item_set( GameLib	app, int item_no, int idx, int rare, bool skl_msg )
	{
		// Items 80 to 139 are weapons. When there is room, they are rolled through btl_wep_get at
		// character idx's level with mode 0, so rare must be 0 to 2.
		if ( item_no >= 80 && item_no < 140 ) {
			if ( get_have_wep_num( app ) < get_now_wep_have_max( app ) ) {
				// The stored value is add_have_wep_item's result, which then names the weapon in
				// the message.
				app.steal_wep_set_idx[app.steal_msg_idx] = (short)
					btl_wep_get( app, item_no, app.btl_chr_lv[idx], rare );
				
				if ( japan == true ) {
					if ( skl_msg == false ) {
						app.steal_msg[app.steal_msg_idx] = string.Format( "{0}を盗んだ", get_have_wep_name_code( app, app.steal_wep_set_idx[app.steal_msg_idx], 2 ) );
					}
					else {
						app.steal_msg[app.steal_msg_idx] = string.Format( "{0}を貰った", get_have_wep_name_code( app, app.steal_wep_set_idx[app.steal_msg_idx], 2 ) );
					}
				}
				else {
					if ( skl_msg == false ) {
						app.steal_msg[app.steal_msg_idx] = string.Format( "Stole {0}!", get_have_wep_name_code( app, app.steal_wep_set_idx[app.steal_msg_idx], 2 ) );
					}
					else {
						app.steal_msg[app.steal_msg_idx] = string.Format( "{0} received!", get_have_wep_name_code( app, app.steal_wep_set_idx[app.steal_msg_idx], 2 ) );
					}
				}
			}
			else {
				if( japan == true ) {
					if ( skl_msg == false ) {
						app.steal_msg[app.steal_msg_idx] = string.Format("{0}を盗んだが持ちきれない", item_nam_tbl[item_no]);
					}
					else {
						app.steal_msg[app.steal_msg_idx] = string.Format("{0}を貰ったが持ちきれない", item_nam_tbl[item_no]);
					}
				}
				else {
					if ( skl_msg == false ) {
						app.steal_msg[app.steal_msg_idx] = string.Format("Stole {0}, but cannot carry anymore...", e_item_nam_tbl[item_no]);
					}
					else {
						app.steal_msg[app.steal_msg_idx] = string.Format("{0} received, but cannot carry anymore...", e_item_nam_tbl[item_no]);
					}
				}
			}
		}
		else {
			// Other items are capped at 99: below that item_chk is called with 1, and otherwise
			// only the message is set. When the current skill's column 9 is 204, the dropped
			// wording is used in place of either skl_msg wording.
			if ( get_have_item_num( app, item_no, 0 ) < 99 ) {
				item_chk(app,item_no,1);
				if ( japan == true ) {
					if ( skill_data_tbl[app.skillIdxSta][9] == 204 ) {
						app.steal_msg[app.steal_msg_idx] = string.Format("{0}を落とした", item_nam_tbl[item_no]);
					}
					else {
						if ( skl_msg == false ) {
							app.steal_msg[app.steal_msg_idx] = string.Format("{0}を盗んだ", item_nam_tbl[item_no]);
						}
						else {
							app.steal_msg[app.steal_msg_idx] = string.Format("{0}を貰った", item_nam_tbl[item_no]);
						}
					}
				}
				else {
					if ( skill_data_tbl[app.skillIdxSta][9] == 204 ) {
						app.steal_msg[app.steal_msg_idx] = string.Format("{0} dropped!", e_item_nam_tbl[item_no]);
					}
					else {
						if ( skl_msg == false ) {
							app.steal_msg[app.steal_msg_idx] = string.Format("Stole {0}!", e_item_nam_tbl[item_no]);
						}
						else {
							app.steal_msg[app.steal_msg_idx] = string.Format("{0} received!", e_item_nam_tbl[item_no]);
						}
					}
				}
			}
			else {
				if ( japan == true ) {
					if ( skill_data_tbl[app.skillIdxSta][9] == 204 ) {
						app.steal_msg[app.steal_msg_idx] = string.Format("{0}を落としたが持ちきれない", item_nam_tbl[item_no]);
					}
					else {
						if ( skl_msg == false ) {
							app.steal_msg[app.steal_msg_idx] = string.Format("{0}を盗んだが持ちきれない", item_nam_tbl[item_no]);
						}
						else {
							app.steal_msg[app.steal_msg_idx] = string.Format("{0}を貰ったが持ちきれない", item_nam_tbl[item_no]);
						}
					}
				}
				else {
					if ( skill_data_tbl[app.skillIdxSta][9] == 204 ) {
						app.steal_msg[app.steal_msg_idx] = string.Format("{0} dropped, but cannot carry anymore...", e_item_nam_tbl[item_no]);
					}
					else {
						if ( skl_msg == false ) {
							app.steal_msg[app.steal_msg_idx] = string.Format("Stole {0}, but cannot carry anymore...", e_item_nam_tbl[item_no]);
						}
						else {
							app.steal_msg[app.steal_msg_idx] = string.Format("{0} received, but cannot carry anymore...", e_item_nam_tbl[item_no]);
						}
					}
				}
			}
		}
	}
}

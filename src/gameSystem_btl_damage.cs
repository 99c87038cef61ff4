/*
 * Battle routines on the shared GameLib state. They apply battle-start traits to each battler,
 * compute skill and attack damage, roll hit and critical chances, trigger linked follow-up
 * attacks, re-pick a target that is down, and build the action order sorted by agility.
 * Per-battler arrays hold players at indices below btl_ply_max and monsters from btl_ply_max
 * upward. On a battle retry, random outcomes are replayed from keep arrays indexed by battle
 * number instead of being re-rolled. atk_hit_chk can start renkei_set, which calls atk_hit_chk
 * back with mode 2, so chaining stops after one level. btl_damage_get reads the critical flags
 * those checks leave behind.
 */
using UnityEngine;
using UnityEngine.UI;

public partial class gameSystem
{
    /// <summary>
    /// Seven flag masks. Its Length bounds the random pick in jskill_chk, and entry a is the flag
    /// granted when mon_taisei_set[a] matches.
    /// </summary>
    private int[] stat_taisei_darw_list = { 0x1000, 0x2000, 0x1000000, 0x2000000, 0x10000000, 0x20000000, 0x40000000 };
    /// <summary>
    /// Masks tested against column 21 of a monster's data row; entry a is paired by position with
    /// stat_taisei_darw_list[a], so this array must not be longer than that list.
    /// </summary>
    private int[] mon_taisei_set = { };
    /// <summary>
    /// Rows of at least three entries read by zoku_hosei_chk: the attack attribute, the target
    /// attribute that takes a quarter more damage, and the one that takes a quarter less.
    /// </summary>
    private sbyte[][] zoku_pw_chk = { };

    // 特技チェック
    private void jskill_chk(gameSystem.GameLib app, int idx, int mode = 0)
    {
        // Applies battle-start traits to battler idx: players are checked for equipment effects 84
        // and 195, monsters for bits in their data row and flag words. With mode nonzero, rolled
        // dance counts are stored or replayed through btl_keep_d_count. jskl_set_flg stays true
        // for the whole call, which has no early return.
        int a;
        int b;
        int c = 0;
        // 魔法の戦い
        if (app.mayose_btl_flg)
        { // 戦い番号
            // Keep-array column; outside mayose battles column 0 is used.
            c = app.mayose_btl_chk;
        }
        app.jskl_set_flg = true;
        if (idx < app.btl_ply_max)
        {// プレイヤーのみ判定
            a = app.scr_hensu[1211 + idx];
            if (soubi_kouka_chk_sub(app, idx, 84, 1) != 0)
            { // トレジャーダンサー
                // Count is 3 plus srnd % 3, so a roll of 7 gives 4; srnd is called even when the
                // value is replaced below, which keeps the random sequence advancing the same way
                // on retries.
                a = 3 + srnd(app) % 3;
                if (mode != 0)
                {
                    if (app.btl_retry_flg == 0)
                    {
                        // A fresh roll is kept when not retrying, or when a mayose retry has moved
                        // past the stored battle number; otherwise the stored count is replayed so
                        // the retried fight matches.
                        if (app.mayose_btl_retry_flg == false ||
                            app.mayose_btl_chk_keep < app.mayose_btl_chk)
                        {
                            app.btl_keep_d_count[idx, c] = (sbyte)a;
                        }
                        else
                        {
                            a = app.btl_keep_d_count[idx, c];
                        }
                    }
                    else
                    {
                        // On a general battle retry the stored count always replaces the roll.
                        a = app.btl_keep_d_count[idx, c];
                    }
                }
                dcount_dat_set(app, idx, a, 0, 1);
            }
            if (soubi_kouka_chk_sub(app, idx, 195, 1) != 0)
            { // アイドル
                btl_mini_dat_set(app, idx, 1);
            }
        }
        else
        {// モンスターのみ判定
            // Monster data rows start at zero, so with btl_ply_max 4 battler 5 reads row 1.
            if ((app.monster_dat_tbl[idx - app.btl_ply_max][21] & 16) != 0)
            { // クールダンサー
                app.btl_chr_flg2[idx] |= 262144;
            }
            if ((app.monster_dat_tbl[idx - app.btl_ply_max][21] & 32) != 0)
            { // ビーストダンサー
                app.btl_chr_flg[idx] |= 8192; // ミラー
                stat_counter_set(app, idx, 7, 99, 99);
            }
            if ((app.monster_dat_tbl[idx - app.btl_ply_max][21] & 64) != 0)
            { // ドラゴンダンサー
                app.btl_chr_flg[idx] |= 536870912; // カットー
                stat_counter_set(app, idx, 7, 99, 99);
            }
            if ((app.btl_chr_flg2[idx] & int.MinValue) != 0)
            { // ダンサー
                // Monster count is 2 plus srnd % 2, giving 2 or 3.
                a = 2 + srnd(app) % 2;
                if (mode != 0)
                {
                    if (app.btl_retry_flg == 0)
                    {
                        if (app.mayose_btl_retry_flg == false ||
                            app.mayose_btl_chk_keep < app.mayose_btl_chk)
                        {
                            app.btl_keep_d_count[idx, c] = (sbyte)a;
                        }
                        else
                        {
                            a = app.btl_keep_d_count[idx, c];
                        }
                    }
                    else
                    {
                        a = app.btl_keep_d_count[idx, c];
                    }
                }
                dcount_dat_set(app, idx, (int)a, 0, 1);
            }
            // Two independent picks from 0 to 6 add flags to btl_chr_flg3; both can land on the
            // same bit, and picks 0 and 2, 1 and 3, 4 and 6 share a bit. This block runs
            // regardless of mode.
            if ((app.btl_chr_flg2[idx] & 4194304) != 0)
            { // テイサイ
                if (app.btl_retry_flg == 0)
                {
                    if (app.mayose_btl_retry_flg == false ||
                        app.mayose_btl_chk_keep < app.mayose_btl_chk)
                    {
                        int[] nary = new int[2];
                        int nmax = stat_taisei_darw_list.Length;
                        nary[0] = srnd(app) % nmax;
                        nary[1] = srnd(app) % nmax;
                        for (a = 0; a < 2; a++)
                        {
                            if (nary[a] == 0)
                            { // ダンサー
                                app.btl_chr_flg3[idx] |= 8192;
                            }
                            else if (nary[a] == 1)
                            { // クールダンサー
                                app.btl_chr_flg3[idx] |= 4096;
                            }
                            else if (nary[a] == 2)
                            { // ビーストダンサー
                                app.btl_chr_flg3[idx] |= 8192;
                            }
                            else if (nary[a] == 3)
                            { // ドラゴンダンサー
                                app.btl_chr_flg3[idx] |= 4096;
                            }
                            else if (nary[a] == 4)
                            { // テラーのりゅうば
                                app.btl_chr_flg3[idx] |= 0x10000000;
                            }
                            else if (nary[a] == 5)
                            { // テラーのうごき
                                app.btl_chr_flg3[idx] |= 0x40000000;
                            }
                            else if (nary[a] == 6)
                            { // テラーのりゅうば
                                app.btl_chr_flg3[idx] |= 0x10000000;
                            }
                        }
                        // The whole flag word is saved, so the restore at a retry overwrites
                        // btl_chr_flg3 entirely with the earlier result.
                        app.kp_btl_chr_flg3[idx, c] = app.btl_chr_flg3[idx];
                    }
                    else
                    {
                        app.btl_chr_flg3[idx] = app.kp_btl_chr_flg3[idx, c];
                    }
                }
                else
                {
                    app.btl_chr_flg3[idx] = app.kp_btl_chr_flg3[idx, c];
                }
            }
            // Grants the flag paired with each mon_taisei_set mask found in the monster's column
            // 21.
            b = mon_taisei_set.Length;
            for (a = 0; a < b; a++)
            {
                if ((app.monster_dat_tbl[idx - app.btl_ply_max][21] & mon_taisei_set[a]) != 0)
                {
                    app.btl_chr_flg3[idx] |= stat_taisei_darw_list[a];
                }
            }
        }
        app.jskl_set_flg = false;
    }

    // 憑依スキルのダメージ計算用
    private long btl_damage_get(gameSystem.GameLib app, int use_idx, int target_idx, int mode, int nakama_idx = -1)
    {
        // Returns the damage use_idx deals to target_idx for the current command btl_com_dat and
        // skill skillIdxSta. Mode 0 uses attack squared over defence (d*d/a), and nonzero uses
        // mind squared over magic defence (b*b/c). Skill types in column 9 of skill_data_tbl can
        // return early with fixed, percentage or miss results. For example, attack 200 against
        // defence 100 gives 400 before corrections.
        int a = app.btl_chr_def[target_idx] + app.btl_chr_def2[target_idx];
        int b = app.btl_chr_mnd[use_idx] + app.btl_chr_mnd2[use_idx];
        int c = app.btl_chr_mdef[target_idx] + app.btl_chr_mdef2[target_idx];
        int d;
        int e, f, g;
        int h = 0;
        int i;
        long l = 0;
		// Battleの計算
        d = app.btl_chr_str[use_idx] + app.btl_chr_atk2[use_idx];
        // A companion's values from otomon_para_get 17 and 19 are raised by percent bonuses. For
        // example, 300 with g 20 becomes 360. In combos or selBtl 2 they replace the user's attack
        // and mind; otherwise a tenth of them is added, here +36.
        if (nakama_idx != -1)
        {
            e = otomon_para_get(app, nakama_idx, 17, 0);
            f = otomon_para_get(app, nakama_idx, 19, 0);
            g = soubi_kouka_chk(app, use_idx, 261) + jinkei_kouka_chk(app, use_idx, 50, 0);
            if (otomon_para_get(app, nakama_idx, 20, 0) == 5)
            {
                g = g + jinkei_kouka_chk(app, use_idx, 49, 0);
            }
            if (g != 0)
            {
                e = e + (e * g) / 100;
            }
            if (otomon_para_get(app, nakama_idx, 20, 0) == 5)
            {
                g = jinkei_kouka_chk(app, use_idx, 49, 0);
                if (g != 0)
                {
                    f = f + (f * g) / 100;
                }
            }
            // f / 5 is a 20% raise.
            if (soubi_kouka_chk(app, use_idx, 262) != 0)
            {
                f = f + f / 5;
            }
            if (app.bcombo_ply_flg2 || app.selBtl == 2)
            {
                d = e;
                b = f;
            }
            else
            {
                d = d + e / 10;
                b = b + f / 10;
            }
        }
        // Flag 0x100 adds 40%: d 200 becomes 280.
        if ((app.btl_chr_flg2[use_idx] & 0x100) != 0)
            d = d + (d * 4) / 10;
        // For commands 9 or 2 with a skill index of 18 or more, the mode is recomputed. Column 10
        // equal to 118, column 13 equal to -9, or command 2 selects the magic formula.
        if (app.btl_com_dat == 9 || app.btl_com_dat == 2)
        {
            if (app.skillIdxSta >= 18)
            {
                mode = 0;
                if (skill_data_tbl[app.skillIdxSta][10] == 118
                    || skill_data_tbl[app.skillIdxSta][13] == -9 || app.btl_com_dat == 2)
                    mode = 1;
            }
        }
        if (mode == 0)
        {
            // Physical attack on a target whose defence is -1 or less. Equipment effect 48
            // (command 1) or skill type 79 returns a fixed value. Without any critical flag or
            // effect 112, type 235 continues with a = 100; otherwise the result is 0 on a 70% miss
            // or 1 on a hit. Effect 67 forces 1 for command 1.
            if (app.btl_chr_def[target_idx] <= -1)
            {
                if (app.btl_com_dat == 1)
                {
                    l = soubi_kouka_chk(app, use_idx, 48);
                    if (l != 0)
                        return l;
                }
                if (skill_data_tbl[app.skillIdxSta][9] == 79)
                {
                    l = skill_data_tbl[app.skillIdxSta][8];
                    return l;
                }
                if ((app.other_flg & 0x100) == 0 && app.renkei_atk_clr_flg[use_idx] == false
                    && app.nor_atk_cri_flg[target_idx] == false && app.atk_critical_flg == false
                    && soubi_kouka_chk(app, use_idx, 112) == 0)
                {
                    if (skill_data_tbl[app.skillIdxSta][9] == 235)
                    {
                        a = 100;
                    }
                    else
                    {
                        e = 1;
                        if (srnd(app) % 100 < 70)
                        {
                            app.attack_hit_flg = false;
                            e = 0;
                        }
                        if (app.btl_com_dat == 1 && soubi_kouka_chk(app, use_idx, 67) != 0)
                            e = 1;
                        return e;
                    }
                }
                else a = 100;
            }
        }
        else
        {
            // The magic formula checks only for defence exactly -1. Unless effect 112 or a
            // critical applies, it returns 0 (70%) or 1, and c is left as it was.
            if (app.btl_chr_def[target_idx] == -1)
            {
                if (soubi_kouka_chk(app, use_idx, 112) == 0 && app.atk_critical_flg == false)
                {
                    e = 1;
                    if (srnd(app) % 100 < 70)
                    {
                        app.attack_hit_flg = false;
                        e = 0;
                    }
                    return e;
                }
            }
        }
        // Type 38 deals a percentage of the target's btl_chr_hp_write when btl_esc_flg is set or
        // the target is a player. Column 13 replaces column 12 for players with
        // scr_hensu[1211+idx] of 5 or more. HP 800 at 25% gives 200, then 100 or 50 after guard
        // halving.
        if (skill_data_tbl[app.skillIdxSta][9] == 38)
        {
            if (app.btl_esc_flg == true || target_idx < app.btl_ply_max)
            {
                long n = skill_data_tbl[app.skillIdxSta][12];
                if (use_idx < app.btl_ply_max
                    && app.scr_hensu[1211 + use_idx] >= 5)
                {
                    n = skill_data_tbl[app.skillIdxSta][13];
                }
                i = app.btl_chr_hp_write[target_idx];
                n = (i * n) / 100;
                n = damage_counter_stop(app, n, 0);
                // A player target with flag bit 1 takes half if btl_flg_chk returns 1, otherwise a
                // quarter; the same rule closes the normal path.
                if ((app.btl_chr_flg[target_idx] & 1) != 0
                    && target_idx < app.btl_ply_max)
                {
                    if (btl_flg_chk(app, target_idx, (1), 0) == 1)
                    {
                        n = n / 2;
                    }
                    else
                    {
                        n = n / 4;
                    }
                }
                return n;
            }
        }
        // Type 291 multiplies column 12 by all_hit_count: 3 hits at 50 give 150.
        if (skill_data_tbl[app.skillIdxSta][9] == 291)
        {
            long n = skill_data_tbl[app.skillIdxSta][12];
            n = app.all_hit_count * n;
            n = damage_counter_stop(app, n, 0);
            if ((app.btl_chr_flg[target_idx] & 1) != 0
                && target_idx < app.btl_ply_max)
            {
                if (btl_flg_chk(app, target_idx, (1), 0) == 1)
                {
                    n = n / 2;
                }
                else
                {
                    n = n / 4;
                }
            }
            return n;
        }
        // Type 51 returns the user's own btl_chr_hp_write, skipping damage_counter_stop.
        if (skill_data_tbl[app.skillIdxSta][9] == 51)
        {
            return app.btl_chr_hp_write[use_idx];
        }
        // Type 44 returns fixed values chosen by column 12 and, for value 3, by scr_flg[140]; none
        // pass through damage_counter_stop.
        if (skill_data_tbl[app.skillIdxSta][9] == 44)
        {
            app.dam_limit_flg = true;
            if (skill_data_tbl[app.skillIdxSta][12] == 0)
                return 5000;
            if (skill_data_tbl[app.skillIdxSta][12] == 2)
                return 9999;
            if (skill_data_tbl[app.skillIdxSta][12] == 3)
            {
                if (app.scr_flg[140] == 0)
                    return 99999;
                if (app.scr_flg[140] == 1)
                    return 200000;
                if (app.scr_flg[140] == 2)
                    return 999999;
                return 2000000;
            }
            return 99999;
        }
        // Type 70: with column 12 as percent chance, the damage leaves the target at 1 HP. The
        // message is skipped when the chance is 100. A failed roll falls through to the normal
        // formula.
        if (skill_data_tbl[app.skillIdxSta][9] == 70)
        {
            if (srnd(app) % 100 < skill_data_tbl[app.skillIdxSta][12])
            {
                if (app.btl_esc_flg == true || target_idx < app.btl_ply_max)
                {
                    app.dam_limit_flg = true;
                    app.hinshi_hit_flg = true;
                    e = app.btl_chr_hp_write[target_idx] - 1;
                    if (japan)
                    {
                        if (skill_data_tbl[app.skillIdxSta][12] != 100)
                            btl_msg_log_set(app, "急所に当たった！！", string.Empty, 60);
                    }
                    else
                    {
                        if (skill_data_tbl[app.skillIdxSta][12] != 100)
                            btl_msg_log_set(app, "Critical!", string.Empty, 60);
                    }
                    return e;
                }
            }
        }
        // 通常計算
        app.dam_limit_flg = true;
        if (mode != 0)
        {
            l = ((b * b) / c);
            l = add_para_hosei_dam_get(app, use_idx, target_idx, l, mode);
        }
        else
        {
            l = ((d * d) / a);
            l = add_para_hosei_dam_get(app, use_idx, target_idx, l, mode);
        }
        // A player attacker gains 20% from area 0 and deals a quarter to a player target: 400
        // becomes 480 and then 120. For a monster attacker, the target's area 0 gives the 20%.
        if (use_idx < app.btl_ply_max)
        {
            h = app.scr_hensu[1211 + use_idx];
            if (app.btl_chr_area[use_idx] == 0)
                l = l + l / 5;
            if (target_idx < app.btl_ply_max)
                l = l / 4;
        }
        else
        {
            if (app.btl_chr_area[target_idx] == 0)
                l = l + l / 5;
        }
        // The attribute comes from column 2. A monster using a command-9 skill with a nonzero
        // btl_mst_zoku k uses bit 1 << (k-1), so k 3 gives 4.
        if (app.btl_com_dat == 9 || app.btl_com_dat == 2 || mode != 0)
        {
            int n = skill_data_tbl[app.skillIdxSta][2];
            if (use_idx >= app.btl_ply_max)
            {
                if (btl_com_dat_get(app, app.skillIdxSta) == 9)
                {
                    if (app.btl_mst_zoku[use_idx - app.btl_ply_max] != 0)
                    {
                        n = 1 << (app.btl_mst_zoku[use_idx - app.btl_ply_max] - 1);
                    }
                }
            }
            l = zoku_hosei_chk(app, use_idx, target_idx, l, n);
        }
        // On any critical marker, damage gains 50%, or equipment effect 180's percent, plus 50
        // more for type 258. 400 becomes 600, or 800 for type 258.
        if ((app.other_flg & 0x100) != 0 || (app.renkei_atk_clr_flg[use_idx] == true)
            || (app.nor_atk_cri_flg[target_idx] == true) || (app.atk_critical_flg == true))
        {
            int n = 0;
            if (skill_data_tbl[app.skillIdxSta][9] == 258)
            {
                n = 50;
            }
            g = soubi_kouka_chk(app, use_idx, 180);
            if (g != 0)
                l = l + (l * (g + n)) / 100;
            else
                l = l + (l * (50 + n)) / 100;
            // Spread of plus or minus a tenth: for 600, srnd % 121 - 60 gives -60 to +60 when srnd
            // is non-negative.
            l = l + ((srnd(app) % ((l / 10 * 2) + 1)) - l / 10);
            // The critical popup is requested for command 1, or when skill columns 4 and 3 hold
            // none of the listed values.
            if (app.btl_com_dat == 1
                || (skill_data_tbl[app.skillIdxSta][04] != 13
                && skill_data_tbl[app.skillIdxSta][04] != 15
                && skill_data_tbl[app.skillIdxSta][04] != 11
                && skill_data_tbl[app.skillIdxSta][04] != 8
                && skill_data_tbl[app.skillIdxSta][04] != 6
                && skill_data_tbl[app.skillIdxSta][03] != 2
                && skill_data_tbl[app.skillIdxSta][03] != 1))
            {
                dam_draw_req(app, target_idx, 0, 3, 8, 0);
            }
        }
        else
        {
            // Same tenth spread without the critical raise.
            l = l + ((srnd(app) % ((l / 10 * 2) + 1)) - l / 10);
        }
        if ((app.btl_chr_flg[target_idx] & 1) != 0
            && target_idx < app.btl_ply_max)
        {
            if (btl_flg_chk(app, target_idx, (1), 0) == 1)
            {
                l >>= 1;
            }
            else
            {
                l >>= 2;
            }
        }
        // Every normal-path result passes through damage_counter_stop last.
        l = damage_counter_stop(app, l, 0);
        return l;
    }

    // 属性補正を調べてダメージへ反映
    private long zoku_hosei_chk(gameSystem.GameLib app, int use_idx, int target_idx, long damage, int zoku)
    {
        // Adjusts damage by attribute zoku. It is skipped when zoku is 0 or jinkei effect 27 is
        // active. Each matching row adds or subtracts a quarter of the original damage held in
        // keep_num, so the changes do not compound. For example, 400 with two favourable rows
        // becomes 600.
        int a;
        int b;
        int nmax;
        long keep_num;
        if (zoku != 0)
        {
            if (jinkei_kouka_chk(app, use_idx, 27, 0) == 0)
            { // にしんせん
                nmax = zoku_pw_chk.Length;
                keep_num = damage;
                for (a = 0; a < nmax; a++)
                {
                    if (zoku == zoku_pw_chk[a][0])
                    {
                        b = target_zoku_get(app, target_idx);
                        if (b == zoku_pw_chk[a][1])
                        {
                            if (target_idx < app.btl_ply_max)
                            {
                                damage = damage + (keep_num / 4) + 0;
                            }
                            else
                            {
                                damage = damage + (keep_num / 4) + 0;
                            }
                        }
                        else if (b == zoku_pw_chk[a][2])
                        {
                            if (target_idx < app.btl_ply_max)
                            {
                                damage = damage - (keep_num / 4) - 0;
                            }
                            else
                            {
                                damage = damage - (keep_num / 4) - 0;
                            }
                        }
                    }
                }
            }
        }
        return damage;
    }

	// 連携攻撃チェック
	private int renkei_set(gameSystem.GameLib app, int act_idx, int tag, int mode, int atk_chr_idx)
	{
		// Tries linked follow-up attacks by players against tag, returning how many joined.
		// act_idx -1 checks all players; otherwise only act_idx is checked. mode nonzero skips the
		// eligibility test and the 50% roll. other_flg and atk_btl_wait are saved because the
		// nested atk_hit_chk calls change other_flg.
		int idx, max, nakama_num;  
		int rtn = 0;
		short ofg   = app.other_flg;
		sbyte abwork = app.atk_btl_wait;
		nakama_num = 0;
		max = app.btl_ply_max;
		if (act_idx != -1)
		{
			nakama_num    = act_idx;
			max           = nakama_num + 1;
		}
		for (idx = nakama_num; idx < max; idx++)
		{
			if   (mode != 0
				|| (act_chr_chk(app, idx) == 0
				    && btl_chr_hp_get(app, idx) > 0
				    && btl_stat_chk(app, idx,   0x2400) == 0
				    && soubi_kouka_chk(app, idx,   79)  != 0
				    && btl_flg_chk(app, idx,   1107296256, 2) == 0
				    && (app.btl_chr_flg2[idx] & 0x80000) == 0  
				    && tag != idx 
				    && btl_vector_flg_chk(app, idx) == 0  
				    && (app.btl_chr_flg[idx] & 17432580) == 0))
			{
				// A player joins on a 50% roll, or always with equipment effect 108.
				if (mode != 0 || srnd(app) % 100 < 50 || soubi_kouka_chk(app, idx, 108) != 0)
				{  
					app.btl_chr_flg2[idx] |= 0x80000; // 連携している時に立つ
					// The critical bit is cleared so each joiner's marker reflects only its own
					// roll made next with mode 2, which cannot recurse back here.
					app.other_flg &= ~0x100;
					atk_hit_chk(app, idx, tag, 2); // こちらの命中率計算
					app.renkei_atk_hit_flg[idx] = app.attack_hit_flg;
					app.renkei_atk_clr_flg[idx] = false;
					if ((app.other_flg & 0x100) != 0)
					{
						app.renkei_atk_clr_flg[idx] = true; // クリティカルのしるし
					}
					app.renkei_atk_chr_idx[idx] = (sbyte)tag; // 連携攻撃時の相手index保持
					rtn++;
				}
			}
		}
		// other_flg is restored before the check below, so the attacker's marker reflects the
		// caller's own critical bit.
		app.other_flg      = ofg;
		// The joiners' rolls overwrote attack_hit_flg, so the original attack is treated as a hit.
		app.attack_hit_flg = true; 
		if (rtn != 0)
		{ 
			app.btl_chr_flg[atk_chr_idx]  &= ~2;
			app.btl_chr_flg2[atk_chr_idx] |= 0x80000;
			app.renkei_atk_clr_flg[atk_chr_idx] = false;
			if ((app.other_flg & 0x100) != 0)
			{
				app.renkei_atk_clr_flg[atk_chr_idx] = true;
			}
			if (mode == 0)
			{
				// The normal attack effect plays only in mode 0, with the target passed as tag +
				// 1.
				app.battle_efe_idx = (short)btl_nor_atk_efe_set(app,
					atk_chr_idx, (tag + 1), 0, Vector3.zero, 0);
			}
			app.other_flg &= ~0x100;
		}   
		app.atk_btl_wait = abwork;
		return rtn;
	}

	// クリティカルチェック
	private void skl_critical_chk(gameSystem.GameLib app, int idx, int tag)
	{ 
		// Rolls atk_critical_flg for a skill from idx on tag, starting at 3%. Players with
		// scr_hensu[1211+idx] below 5, outside a pending combo, add the weapon's parameter 0xA and
		// jinkei effect 48, skipping -1. For example, 3 + 5 + 2 = 10 crits when the 0–99 roll is
		// below 10.
		int per = 3; //加算値
		app.atk_critical_flg = false;
		if (idx   < app.btl_ply_max
			&& app.scr_hensu[1211 + idx] < 5)
		{
			if (app.bcombo_ply_flg2 == false
                || app.koudou_use_idx >= app.koudou_nyuuryoku_idx)
			{
				int num = get_wep_param_chk(app,
					app.scr_hensu[1855 + app.scr_hensu[1211 + idx]], 0xA);
				if (num != -1)
					per += num;
                num = jinkei_kouka_chk(app, idx, 48, 0);
				if (num  != -1)
				{
					per += num;
				}
			}
		}
		// Flag 0x200 sets 100, so later additions still guarantee a critical.
		if ((app.btl_chr_flg2[idx] & 0x200) != 0)
			per = 100; 
		if ((app.btl_chr_flg2[tag] & 0x8000000) != 0
			|| app.btl_chr_def[tag] <= -1)
		{
			if (skill_data_tbl[app.skillIdxSta][9] == 256)
			{
				per += skill_data_tbl[app.skillIdxSta][12];
			}
		}
		// Type 0x101 adds column 12 for any target; type 256 adds it only against a flagged or
		// negative-defence target.
		if (skill_data_tbl[app.skillIdxSta][9] == 0x101)
		{
			per += skill_data_tbl[app.skillIdxSta][12];
		}
		if (srnd(app) % 100 < per)
		{
			app.atk_critical_flg = true;
			vib_time_set(app, 0x6);
		}
	}
	// 命中計算用
	private void atk_hit_chk(gameSystem.GameLib app, int idx, int target, int mode)
	{
		// Sets attack_hit_flg and the critical bit 0x100 of other_flg for idx attacking target.
		// per is the critical chance and per2 the miss chance. Any bit of 0x20200 on the attacker
		// forces a critical on a hit.
		int per = 3 + app.cr_rnd_ofs; //加算値
		int per2 = 2; //減算値
		if ((app.btl_chr_flg2[idx] & 0x20200) != 0)
			per = 100;
		if (idx < app.btl_ply_max && app.scr_hensu[1211 + idx] < 5)
		{
			int num = get_wep_param_chk(app, app.scr_hensu[1855 + app.scr_hensu[1211 + idx]], 0xA);
			if (num != -1)
				per += num;
			num = jinkei_kouka_chk(app, idx, 48, 0);
			if (num != -1)
				per += num;
		}
		if (target >= app.btl_ply_max)
		{
			if ((app.btl_chr_flg2[target] & 0x8000000) != 0
				|| app.btl_chr_def[target] == -1)
			{
				per += soubi_kouka_chk(app, idx, 86);
			}
		}
		// Effect 67 removes the base miss chance; the target's effect 144 then adds its own.
		if (soubi_kouka_chk(app, idx, 67) != 0)
		{
			per2 = 0;
		}
		per2 += soubi_kouka_chk_sub(app, target, 144, 1);
		app.other_flg &= ~0x100;
		app.nor_atk_hit_flg[target] = false;
		app.nor_atk_cri_flg[target] = false;
		app.attack_hit_flg = true;
		// In a tutorial the call returns with a hit and no critical.
		if (app.btl_tut_flg != 0)
			return;
		// The miss roll comes first; the critical is rolled only on a hit. A miss forced back to a
		// hit by target status 0x2500 therefore never carries a critical.
		if (srnd(app) % 100 < per2)
		{
			app.attack_hit_flg = false;
		}
		else
		{
			if (srnd(app) % 100 < per)
			{
				app.other_flg |= 0x100;
			}
		}
		if (btl_stat_chk(app, target, 0x2500) != 0)
		{
			app.attack_hit_flg = true;
		}
		// A player's normal attack (mode 0) that hits a monster, with other_flg bit 8 clear,
		// offers a linked attack to all players, with btl_act_que_tbl[0] as the leading attacker.
		if (idx < app.btl_ply_max && (app.other_flg & 8) == 0
			&& mode == 0 && app.attack_hit_flg == true)
		{
			if (target >= app.btl_ply_max)
			{
				if (renkei_set(app, -1, target, 0,
					app.btl_act_que_tbl[0]) != 0)
				{  
				} 
			}
		}
	}

	// ターゲットをリセットする時用
	private short target_reset(gameSystem.GameLib app, int idx, int mode)
	{
		// Returns idx unchanged if that battler is alive and lacks flag 0x1000000; otherwise picks
		// a replacement on the same side. Players span 0 to btl_ply_max and monsters span
		// btl_ply_max to btl_chr_max.
		int a = 0;
		int b = 0;
		int d = 0;
		int e = 6;
		int g = e + 10 - 1;
		int i;
		// 死んでたら対象になるやつに変える
		if (app.btl_chr_hp[idx] <= 0 || (app.btl_chr_flg[idx] & 0x1000000) != 0)
		{
			a = app.btl_ply_max;
			b = app.btl_chr_max;
			if (idx < app.btl_ply_max)
			{
				a = 0;
				b = app.btl_ply_max;
			}
			i = a;
			// Mode 3 takes the first usable battler whose position is neither 1 nor 2; if none
			// exists it falls to the random pick, since mode 3 is not 0.
			if (mode == 3)
			{
				for (a = a; a < b; a++)
				{
					if (app.btl_chr_hp[a] > 0
						&& (app.btl_chr_flg[a] & 0x1000000) == 0
						&& app.btl_chr_pos[a] != 2 && app.btl_chr_pos[a] != 1)
					{
						break;
					}
				}
				if (a != b)
					return (short)a;
				a = i;
			}
			// Mode 0 takes the first usable battler. For monsters, areas 6 to 14 (g is 15) are
			// searched in order, and the first area holding a usable monster wins. If nobody
			// qualifies the result is 0.
			if (mode == 0)
			{
				idx = 0;
				for (a = a; a < b; a++)
				{
					d = a;
					if (i == app.btl_ply_max)
					{
						for (; ; )
						{
							for (d = i; d < b; d++)
							{
								if (e == app.btl_chr_area[d]
									&& app.btl_chr_hp[d] > 0
									&& (app.btl_chr_flg[d] & 0x1000000) == 0)
								{
									break;
								}
							}
							if (d != b)
								break;
							++e;
							if (e >= g)
							{
								if (i == app.btl_ply_max)
									e = 6;
								else
									e = 0;
								d = i;
								break;
							}
						}
					}
					if (app.btl_chr_hp[d] > 0
						&& (app.btl_chr_flg[d] & 0x1000000) == 0)
					{
						idx = d;
						break;
					}
				}
			}
			else
			{
				// Other modes walk the side repeatedly, taking each usable battler with 50%
				// chance. With three candidates the first is taken 50%, the second 25% and the
				// third 12.5% on a pass, and the walk repeats otherwise. If none is usable it
				// returns the side's first index.
				for (; ; )
				{
					idx = -1;
					a = i;
					d = 0;
					for (a = a; a < b; a++)
					{
						if (app.btl_chr_hp[a] > 0
							&& (app.btl_chr_flg[a] & 0x1000000) == 0)
						{
							d += 1;
							if (srnd(app) % 100 < 50)
							{
								idx = a;
								break;
							}
						}
					}
					if (idx != -1)
						break;
					if (d == 0)
					{
						idx = i;
						break;
					}
				}
			}
		}
		return (short)idx;
	}

	// バトルの行動順テーブル設定用
	private void btl_que_tbl_set(gameSystem.GameLib app, int mode)
	{
		// Builds btl_act_que_tbl. Mode 1 sorts players then monsters as separate blocks, and mode
		// 2 puts monsters first. Any other mode sorts all battlers together and resets the
		// animation and text timers. Each block's first slot is seeded before que_tbl_fset because
		// that routine starts inserting from its second element.
		app.moji_time = 12;
		if (mode == 1)
		{
			app.btl_moji_flg |= 0x4;
			app.btl_act_que_tbl[0] = 0;
			que_tbl_fset(app, 0, 0, app.btl_ply_max);
			app.btl_act_que_tbl[app.btl_ply_max] = app.btl_ply_max;
			que_tbl_fset(app, app.btl_ply_max, app.btl_ply_max, app.btl_emy_max);
			act_time_ini(app, 2);
		}
		else if (mode == 2)
		{
			app.btl_moji_flg |= 0x8;
			app.btl_act_que_tbl[0] = app.btl_ply_max;
			que_tbl_fset(app, 0, app.btl_ply_max, app.btl_emy_max);
			app.btl_act_que_tbl[app.btl_emy_max] = 0;
			que_tbl_fset(app, app.btl_emy_max, 0, app.btl_ply_max);
			act_time_ini(app, 3);
		}
		else
		{
			app.btlaniTime = 0;
			app.moji_time = 0;
			app.btl_act_que_tbl[0] = 0;
			que_tbl_fset(app, 0, 0, app.btl_chr_max);
			act_time_ini(app, 0);
			act_time_ini(app, 1);
		}
	}

	// バトルの行動順テーブル設定用
	private void que_tbl_fset(gameSystem.GameLib app, int str_idx, int min_idx, int max)
	{
		// Insertion sort by descending btl_chr_agl into btl_act_que_tbl from str_idx, inserting
		// battlers min_idx+1 to min_idx+max-1. Equal agility stops the shift, so the earlier
		// battler stays ahead. For example, agilities 10, 30 and 20 produce the order 1, 2, 0.
		int idx, val, nxt_idx;
		for (idx = 1; idx < max; idx++)
		{
			for (nxt_idx = idx - 1; nxt_idx >= 0; nxt_idx--)
			{
				val = app.btl_chr_agl[app.btl_act_que_tbl[nxt_idx + str_idx]];
				if (val < app.btl_chr_agl[idx + min_idx])
				{
					// The index expression reduces to nxt_idx + 1 + str_idx, moving a slower entry
					// one place back.
					app.btl_act_que_tbl[(idx - (idx - (nxt_idx + 1))) + str_idx]
						= app.btl_act_que_tbl[nxt_idx + str_idx];
				}
				else
				{
					break;
				}
			}
			app.btl_act_que_tbl[nxt_idx + 1 + str_idx] = (short)(idx + min_idx);
		}
	}

}

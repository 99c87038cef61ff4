/*
 * Resolves one battle action against the character in slot idx, chosen by app.btl_effect. Case 14
 * applies the effect of the item at app.have_item_list[app.itemIdx], picked from bit flags in
 * column 2 of item_effect_no_tbl, with columns 3 and 4 as amounts or selectors. Cases 13 and 20
 * run a normal attack: per-hit damage, then equipment and weapon effects on the target. Both
 * branches read and write shared state on app, including btl_damage_point, all_damage_point,
 * dam_draw_position and btl_pha, and pass the local prm as an offset to damage-display and
 * parameter-change calls. The step that finishes the action sets app.btl_pha to KEY_DIR_18; while
 * app.btlaniTime is nonzero, both branches leave the phase alone.
 */
using System;
using UnityEngine;

public partial class gameSystem
{
    private void btl_efe_draw(GameLib app, int idx)
    {
        // mkey_x and mkey_y hold a point on idx's sprite, set from its down position before the
        // switch.
        int mkey_x;
        int mkey_y;
        int pow1;
        // In the attack branch fly_cnt is the attacking slot and eff_eno the slot being hit; both
        // default to 0 until that case sets them.
        int fly_cnt = 0;
        int eff_eno = 0;
        int eff_para_up_cnt = 0;
        // prm is a running offset handed to dam_draw_req, dam_draw_req_sub, plu_hit_dam_set and
        // para_chg_dat_set. It starts from app.keep_atk_wait and is raised after each queued
        // display, so later displays in the same call get larger offsets.
        int prm = app.keep_atk_wait;
        int dam_type = 0;
        int per;
        int anime_time1;
        int para_num;
        long bak_dam;
        long drain_dam;
        // chg_flg records whether any hit in the attack loop got past the miss and immunity
        // checks; it later decides whether attack_hit_flg is cleared.
        bool chg_flg = false;
        // The body runs if any one of these holds, so it is skipped only when all fail at once:
        // btlemyTime nonzero, the acting slot at or above btl_ply_max, idx with HP at or below 0,
        // idx itself at or above btl_ply_max, auto battle off, and sys_save[KEY_DIR_8] nonzero.
        if (app.btlemyTime == 0 || app.btl_act_que_tbl[0] < app.btl_ply_max || app.btl_chr_hp[idx] > 0 || idx < app.btl_ply_max || app.btl_auto_flg || app.sys_save[KEY_DIR_8] == 0)
        {
            mkey_x = app.btl_chr_down_x[idx];
            // Shifting right by one halves the height, so the y point sits half the sprite height
            // above the down position; for example a height of 40 with down y 200 gives 180.
            mkey_y = app.btl_chr_down_y[idx] - (app.btl_chr_height[idx] >> 1);
            // Only effects 14, 13 and 20 have a case; any other value falls through the switch and
            // the method just returns.
            switch (app.btl_effect)
            {
                case 14:
                    // Item effects are applied only once the animation timer has reached zero; on
                    // earlier calls this case does nothing.
                    if (app.btlaniTime == 0)
                    {
                        // Proceeds only when there is no buffered effect (battle_efe_idx is -1) or
                        // the buffered entry has efe_no -1.
                        if (app.battle_efe_idx == -1 || shared_data.efe_buff_data_efe_no[app.battle_efe_idx] == -1)
                        {
                            app.attack_hit_flg = true;
                            // A target whose btl_chr_def is -1 takes no item effect unless column
                            // 2 has bit 0x800000; it just gets a zero display and the phase ends.
                            if (app.btl_chr_def[idx] == -1 && ((item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & 0x800000) == 0))
                            {
                                // The zero display is suppressed when column 3 of the current
                                // skill's skill_data_tbl row is 1 or 2.
                                if (skill_data_tbl[app.skillIdxSta][3] != 2 && skill_data_tbl[app.skillIdxSta][3] != 1)
                                {
                                    dam_draw_req(app, idx, 0, 0, KEY_DIR_6, 0);
                                }
                                app.btl_pha = KEY_DIR_18;
                            }
                            else if (app.btl_chr_hp[idx] > 0)
                            {
                                // Living target: dam_draw_position is reset so displays start from
                                // the base position.
                                app.dam_draw_position = 0;
                                // btl_damage_point of -1 with none of the bits in 0x40480000 marks
                                // a non-damage item. The following else-if chain fires only the
                                // first matching bit group, in this order: SYS_KEY_BUTTON_OFF,
                                // 0xf000, 0x10000000, 0x10000, 0x200000, SYS_KEY_BUTTON_ON,
                                // USER_KEY_BUTTON_MAX, KEY_DIR_18, 0x4, 0x800, 0x100000, then a
                                // default status reset.
                                if (app.btl_damage_point == -1 && (item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & 0x40480000) == 0)
                                {
                                    app.btl_pha = KEY_DIR_18;
                                    // An item carrying SYS_KEY_BUTTON_OFF has no effect on a
                                    // living target; the same bit revives a target at 0 HP in the
                                    // branch further down.
                                    if ((item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & SYS_KEY_BUTTON_OFF) != 0)
                                    {
                                    }
                                    else if ((item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & 0xf000) != 0)
                                    {
                                        // Column 3 gives the amount. prm is reset to 0 so the
                                        // raises stack from offset 0: with bits 0x1000 and 0x4000
                                        // set, the first call gets offset 0 and the second
                                        // KEY_DIR_2.
                                        pow1 = item_effect_no_tbl[app.have_item_list[app.itemIdx]][3]; prm = 0;
                                        if ((item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & 0x1000) != 0)
                                        {
                                            para_chg_dat_set(app, idx, pow1, prm, 1, 5, 5, KEY_DIR_SC_UP, KEY_DIR_11, 1); prm += KEY_DIR_2;
                                        }
                                        if ((item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & 0x2000) != 0)
                                        {
                                            para_chg_dat_set(app, idx, pow1, prm, 2, 5, 5, KEY_DIR_SC_DN, KEY_DIR_11, 1); prm += KEY_DIR_2;
                                        }
                                        if ((item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & 0x4000) != 0)
                                        {
                                            para_chg_dat_set(app, idx, pow1, prm, 0, 5, 5, 11, KEY_DIR_11, 1); prm += KEY_DIR_2;
                                        }
                                        if ((item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & 0x8000) != 0)
                                        {
                                            // This is the last possible raise, so prm is not
                                            // advanced after it.
                                            para_chg_dat_set(app, idx, pow1, prm, 3, 5, 5, 14, KEY_DIR_11, 1);
                                        }
                                    }
                                    else if ((item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & 0x10000000) != 0)
                                    {
                                        // Bit 0x10000000 raises all parameters by column 3 through
                                        // para_all_up_set.
                                        pow1 = item_effect_no_tbl[app.have_item_list[app.itemIdx]][3];
                                        para_all_up_set(app, idx, pow1, 0);
                                    }
                                    else if ((item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & 0x10000) != 0)
                                    {
                                        // Bit 0x10000 adds column 3 to rare_percentage_up and
                                        // clamps it to 100; 90 plus 25 gives 115, stored as 100.
                                        app.rare_percentage_up += (Int16)(item_effect_no_tbl[app.have_item_list[app.itemIdx]][3]);
                                        if (app.rare_percentage_up > 100)
                                        {
                                            app.rare_percentage_up = 100;
                                        }
                                        btl_target_reset(app);
                                    }
                                    else if ((item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & 0x200000) != 0)
                                    {
                                        // Bit 0x200000 walks a 5 by 6 block of idx's
                                        // skill_cool_time. Only entries above 0 are lowered, by
                                        // column 3 cast to sbyte, and a negative result is floored
                                        // at 0; a cooldown of 3 lowered by 5 gives -2, stored as
                                        // 0.
                                        for (pow1 = 0; pow1 < 5; pow1++)
                                        {
                                            for (prm = 0; prm < 6; prm++)
                                            {
                                                if (app.skill_cool_time[idx, pow1, prm] > 0)
                                                {
                                                    app.skill_cool_time[idx, pow1, prm] -= (sbyte)item_effect_no_tbl[app.have_item_list[app.itemIdx]][3];
                                                    if (app.skill_cool_time[idx, pow1, prm] < 0)
                                                    {
                                                        app.skill_cool_time[idx, pow1, prm] = 0;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    else if ((item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & SYS_KEY_BUTTON_ON) != 0)
                                    {
                                        // Column 3 is the amount added to up to three scr_hensu
                                        // counters for idx.
                                        prm = item_effect_no_tbl[app.have_item_list[app.itemIdx]][3];
                                        for (pow1 = 0; pow1 < 3; pow1++)
                                        {
                                            // The slot index is 4365 + scr_hensu[4455]*9 +
                                            // scr_hensu[1211+idx]*3 + pow1; with values 1 and 2
                                            // and pow1 0 that is 4365+9+6 = 4380. A stored -1
                                            // means the slot is empty and is skipped.
                                            if (app.scr_hensu[4365 + app.scr_hensu[4455] * 9 + app.scr_hensu[1211 + idx] * 3 + pow1] != -1)
                                            {
                                                // The slot's value is an offset from 4567, and the
                                                // counter there is raised by prm and capped at 99.
                                                app.scr_hensu[4567 + app.scr_hensu[4365 + app.scr_hensu[4455] * 9 + app.scr_hensu[1211 + idx] * 3 + pow1]] += (Int16)prm;
                                                if (app.scr_hensu[4567 + app.scr_hensu[4365 + app.scr_hensu[4455] * 9 + app.scr_hensu[1211 + idx] * 3 + pow1]] > 99)
                                                {
                                                    app.scr_hensu[4567 + app.scr_hensu[4365 + app.scr_hensu[4455] * 9 + app.scr_hensu[1211 + idx] * 3 + pow1]] = 99;
                                                }
                                            }
                                        }
                                    }
                                    else if ((item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & USER_KEY_BUTTON_MAX) != 0)
                                    {
                                        // A USER_KEY_BUTTON_MAX item runs stat_mini_reset on idx.
                                        stat_mini_reset(app, idx);
                                    }
                                    else if ((item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & KEY_DIR_18) != 0)
                                    {
                                        // A KEY_DIR_18 item calls btl_statu_reset with the fixed
                                        // mask 0x2000.
                                        btl_statu_reset(app, idx, 0x2000);
                                    }
                                    else if ((item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & 0x4) != 0)
                                    {
                                        // For bit 0x4, column 3 selects one of three cases (262,
                                        // 263 or 266). Each clears via ref_ere_del, sets a
                                        // different btl_chr_flg_set3 bit pattern and sets counter
                                        // 7 to 99, 99. Any other column 3 value does nothing.
                                        if (item_effect_no_tbl[app.have_item_list[app.itemIdx]][3] == 262)
                                        {
                                            ref_ere_del(app, idx);
                                            btl_chr_flg_set3(app, idx, 0x400000);
                                            stat_counter_set(app, idx, 7, 99, 99);
                                        }
                                        else if (item_effect_no_tbl[app.have_item_list[app.itemIdx]][3] == 263)
                                        {
                                            ref_ere_del(app, idx);
                                            btl_chr_flg_set3(app, idx, 0x800000);
                                            stat_counter_set(app, idx, 7, 99, 99);
                                        }
                                        else if (item_effect_no_tbl[app.have_item_list[app.itemIdx]][3] == 266)
                                        {
                                            ref_ere_del(app, idx);
                                            btl_chr_flg_set3(app, idx, 0xc00000);
                                            stat_counter_set(app, idx, 7, 99, 99);
                                        }
                                    }
                                    else if ((item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & 0x800) != 0)
                                    {
                                        // For bit 0x800, column 3 picks the bonus (0 EXP, 1 FP, 2
                                        // gold) and column 4 is the amount added to the battle's
                                        // bonus total. A Japanese or English log line follows,
                                        // chosen by japan.
                                        if (item_effect_no_tbl[app.have_item_list[app.itemIdx]][3] == 0)
                                        {
                                            app.btl_get_exp_bonus += item_effect_no_tbl[app.have_item_list[app.itemIdx]][4];
                                            // The EXP total is capped at 9999999.
                                            if (app.btl_get_exp_bonus > 9999999)
                                            {
                                                app.btl_get_exp_bonus = 9999999;
                                            }
                                            if (japan)
                                            {
                                                btl_msg_log_set2(app, "ボーナスＥＸＰが増加した！", KEY_DIR_MAX);
                                            }
                                            else
                                            {
                                                btl_msg_log_set2(app, "EXP bonus!", KEY_DIR_MAX);
                                            }
                                            // Item 57 sets exp_up_item_use; any other item with
                                            // this effect sets exp_up_item_use2. The FP and gold
                                            // cases below use items 59 and 61 the same way.
                                            if (app.have_item_list[app.itemIdx] == 57)
                                            {
                                                app.exp_up_item_use = true;
                                            }
                                            else
                                            {
                                                app.exp_up_item_use2 = true;
                                            }
                                        }
                                        else if (item_effect_no_tbl[app.have_item_list[app.itemIdx]][3] == 1)
                                        {
                                            app.btl_get_skill_point_bonus += item_effect_no_tbl[app.have_item_list[app.itemIdx]][4];
                                            // The FP cap uses >=, so a total of exactly 9999 is
                                            // rewritten to itself; the result is the same as the
                                            // EXP and gold caps.
                                            if (app.btl_get_skill_point_bonus >= 9999)
                                            {
                                                app.btl_get_skill_point_bonus = 9999;
                                            }
                                            if (japan)
                                            {
                                                btl_msg_log_set2(app, "ボーナスＦＰが増加した！", KEY_DIR_MAX);
                                            }
                                            else
                                            {
                                                btl_msg_log_set2(app, "FP bonus!", KEY_DIR_MAX);
                                            }
                                            if (app.have_item_list[app.itemIdx] == 59)
                                            {
                                                app.sp_up_item_use = true;
                                            }
                                            else
                                            {
                                                app.sp_up_item_use2 = true;
                                            }
                                        }
                                        else if (item_effect_no_tbl[app.have_item_list[app.itemIdx]][3] == 2)
                                        {
                                            app.btl_get_gold_bonus += item_effect_no_tbl[app.have_item_list[app.itemIdx]][4];
                                            if (app.btl_get_gold_bonus > 9999999)
                                            {
                                                app.btl_get_gold_bonus = 9999999;
                                            }
                                            if (japan)
                                            {
                                                btl_msg_log_set2(app, "ボーナスＧＯＬＤが増加した！", KEY_DIR_MAX);
                                            }
                                            else
                                            {
                                                btl_msg_log_set2(app, "Gold bonus!", KEY_DIR_MAX);
                                            }
                                            if (app.have_item_list[app.itemIdx] == 61)
                                            {
                                                app.gold_up_item_use = true;
                                            }
                                            else
                                            {
                                                app.gold_up_item_use2 = true;
                                            }
                                        }
                                        // btl_target_reset runs for every 0x800 item, even when
                                        // column 3 matches none of the three bonus kinds.
                                        btl_target_reset(app);
                                    }
                                    else if ((item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & 0x100000) != 0)
                                    {
                                        // Bit 0x100000 calls drop_item_use_time_save and then sets
                                        // btl_drop_kakutei_flg.
                                        drop_item_use_time_save(app);
                                        app.btl_drop_kakutei_flg = true;
                                    }
                                    else
                                    {
                                        // Default case: column 3 is passed to btl_statu_reset as
                                        // the mask of statuses to clear.
                                        btl_statu_reset(app, idx, item_effect_no_tbl[app.have_item_list[app.itemIdx]][3]);
                                    }
                                    // After any non-damage item effect, bit 0x10000000 is cleared
                                    // on the acting slot (head of btl_act_que_tbl), not on idx.
                                    app.btl_chr_flg[app.btl_act_que_tbl[0]] &= ~0x10000000;
                                }
                                else
                                {
                                    // Damage or healing branch, taken when btl_damage_point is not
                                    // -1 or a bit in 0x40480000 is set. Bit 0x2 shows
                                    // btl_damage_point as a recovery display (type 1).
                                    if ((item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & 0x2) != 0)
                                    {
                                        if ((item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & 0x1) != 0)
                                        {
                                            // With bit 0x1 as well, a second amount from
                                            // item_heal_hmp_add_tbl[0] is shown first, but only
                                            // for btl_chr_area below 3. The index is column 2 of
                                            // the item's item_dat_tbl row minus 14, so a value of
                                            // 14 reads entry 0.
                                            if (app.btl_chr_area[idx] < 3)
                                            {
                                                dam_draw_req(app, idx, item_heal_hmp_add_tbl[0][item_dat_tbl[app.have_item_list[app.itemIdx]][2] - 14], 0, KEY_DIR_6, 0);
                                            }
                                            // Resetting dam_draw_position before the second
                                            // display, which passes KEY_DIR_2 as its last
                                            // argument, keeps it at the base position.
                                            app.dam_draw_position = 0;
                                            dam_draw_req(app, idx, app.btl_damage_point, 1, KEY_DIR_26, KEY_DIR_2);
                                        }
                                        else
                                        {
                                            dam_draw_req(app, idx, app.btl_damage_point, 1, KEY_DIR_26, 0);
                                        }
                                    }
                                    else if ((item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & 0x20000000) != 0)
                                    {
                                        // Bit 0x20000000 adds btl_damage_point to the acting
                                        // slot's gauge through tr_gauge_add. one_chk_kouka_flg
                                        // lets this happen once; later calls skip it while the
                                        // flag stays set.
                                        if (!app.one_chk_kouka_flg)
                                        {
                                            tr_gauge_add(app, (int)app.btl_damage_point, app.btl_act_que_tbl[0], 0);
                                            if (japan)
                                            {
                                                btl_msg_log_set2(app, "バーストストライクゲージが回復した！", KEY_DIR_MAX);
                                            }
                                            else
                                            {
                                                btl_msg_log_set2(app, "Burst gauge restored!", KEY_DIR_MAX);
                                            }
                                            app.one_chk_kouka_flg = true;
                                        }
                                    }
                                    else if ((item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & 0x40080000) != 0)
                                    {
                                        // Bit group 0x40080000 clears statuses with mask 0xbf00
                                        // and runs stat_mini_reset. bad_stat_del is called only
                                        // when bit 0x80000 is set.
                                        btl_statu_reset(app, idx, 0xbf00);
                                        stat_mini_reset(app, idx);
                                        if ((item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & 0x80000) != 0)
                                        {
                                            bad_stat_del(app, idx);
                                        }
                                        // The full-HP display (btl_chr_hp_max) is shown only for
                                        // btl_chr_area below 3.
                                        if (app.btl_chr_area[idx] < 3)
                                        {
                                            dam_draw_req(app, idx, app.btl_chr_hp_max[idx], 0, KEY_DIR_6, 0);
                                        }
                                        app.dam_draw_position = 0;
                                    }
                                    else if ((item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & 0xf000000) != 0)
                                    {
                                        // Bits 0xf000000 lower parameters. pow1 is negated and -25
                                        // is passed to para_chg_dat_set, and prm steps by
                                        // KEY_DIR_2 between changes, matching the raise branch
                                        // above.
                                        app.attack_hit_flg = true;
                                        pow1 = item_effect_no_tbl[app.have_item_list[app.itemIdx]][3]; prm = 0;
                                        if ((item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & 0x1000000) != 0)
                                        {
                                            para_chg_dat_set(app, idx, pow1 * -1, prm, 5, 5, 5, KEY_DIR_2, -25, 1); prm += KEY_DIR_2;
                                        }
                                        if ((item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & 0x2000000) != 0)
                                        {
                                            para_chg_dat_set(app, idx, pow1 * -1, prm, 6, 5, 5, KEY_DIR_3, -25, 1); prm += KEY_DIR_2;
                                        }
                                        if ((item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & 0x4000000) != 0)
                                        {
                                            para_chg_dat_set(app, idx, pow1 * -1, prm, 4, 5, 5, KEY_DIR_1, -25, 1); prm += KEY_DIR_2;
                                        }
                                        if ((item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & 0x8000000) != 0)
                                        {
                                            para_chg_dat_set(app, idx, pow1 * -1, prm, 7, 5, 5, KEY_DIR_4, -25, 1);
                                        }
                                    }
                                    else if (app.btl_chr_area[idx] < 3)
                                    {
                                        dam_draw_req(app, idx, app.btl_damage_point, 0, KEY_DIR_26, 0);
                                    }
                                    // Every damage or healing item ends the phase here, whichever
                                    // of the branches above ran.
                                    app.btl_pha = KEY_DIR_18;
                                }
                            }
                            else if ((item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & SYS_KEY_BUTTON_OFF) != 0)
                            {
                                pow1 = item_effect_no_tbl[app.have_item_list[app.itemIdx]][3];
                                revival_set(app, idx, pow1);
                            }
                            else if ((item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & 0x40080000) != 0)
                            {
                                revival_set(app, idx, 100);
                            }
                            else
                            {
                                app.btl_pha = KEY_DIR_18;
                            }
                        }
                    }
                    break;
                case 13:
                case 20:
                    // Default roles: the head of btl_act_que_tbl attacks and idx is hit.
                    fly_cnt = app.btl_act_que_tbl[0];
                    eff_eno = idx;
                    // With other_flg bit 0x8 the roles swap: Attack_Target attacks the queue head.
                    // The case is abandoned early, with no phase change, unless that attacker
                    // equals btl_counter_use_idx.
                    if ((app.other_flg & 0x8) != 0)
                    {
                        fly_cnt = app.Attack_Target;
                        eff_eno = app.btl_act_que_tbl[0];
                        if (fly_cnt != app.btl_counter_use_idx)
                        {
                            break;
                        }
                    }
                    // Bit 0x200 of other_flg is cleared on every pass that gets this far.
                    app.other_flg &= ~0x200;
                    // On a hit-draw frame, or when a slot at or above btl_ply_max attacks and
                    // btlaniTime equals KEY_DIR_SC_UP, a critical (SYS_KEY_BUTTON_ON in other_flg
                    // or nor_atk_cri_flg on the target) sets SYS_KEY_BUTTON_OFF in other_flg. For
                    // attackers below btl_ply_max this also clears atk_critical_flg.
                    if (app.atk_hit_draw_flg || app.atk_hit_draw_flg2 || (fly_cnt >= app.btl_ply_max && app.btlaniTime == KEY_DIR_SC_UP))
                    {
                        if ((app.other_flg & SYS_KEY_BUTTON_ON) != 0 || app.nor_atk_cri_flg[eff_eno])
                        {
                            app.other_flg |= SYS_KEY_BUTTON_OFF;
                            if (fly_cnt < app.btl_ply_max && app.atk_critical_flg)
                            {
                                app.atk_critical_flg = false;
                            }
                        }
                    }
                    // Damage is resolved when the animation timer is zero or on a second hit-draw
                    // frame (atk_hit_draw_flg2).
                    if (app.btlaniTime == 0 || app.atk_hit_draw_flg2)
                    {
                        // Hit count comes from nor_atk_num but is forced to 2 when the attacker
                        // has equipment effect 7. per, the percent chance for the effect rolled
                        // after the hits, defaults to KEY_DIR_19.
                        int atk_num = app.nor_atk_num;
                        int hit;
                        int wep_per = 0;
                        int kouka = 0;
                        per = KEY_DIR_19;
                        if (soubi_kouka_chk(app, fly_cnt, 7) != 0)
                        {
                            atk_num = 2;
                        }
                        for (hit = 0; hit < atk_num; hit++)
                        {
                            // The first hit passes -1 to btl_damage_get; later hits pass
                            // atk_nakama_idx[hit - 1], so with three hits hit 1 uses entry 0 and
                            // hit 2 entry 1.
                            if (hit == 0)
                            {
                                app.btl_damage_point = btl_damage_get(app, fly_cnt, eff_eno, 0, -1);
                            }
                            else
                            {
                                app.btl_damage_point = btl_damage_get(app, fly_cnt, eff_eno, 0, app.atk_nakama_idx[hit - 1]);
                            }
                            app.atk_dam_late = 1;
                            // Damage is zeroed when the stored hit flag for the target is false,
                            // the target has a bit of 0x1080000 set, or ace_shade_chk reports
                            // nonzero.
                            if (!app.nor_atk_hit_flg[eff_eno] || (app.btl_chr_flg[eff_eno] & 0x1080000) != 0 || ace_shade_chk(app, eff_eno, 0) != 0)
                            {
                                app.btl_damage_point = 0;
                            }
                            else
                            {
                                chg_flg = true;
                                // Otherwise chg_flg is set and a landed hit on a target whose
                                // btl_chr_def is not -1 deals at least 1.
                                if (app.btl_damage_point <= 0 && app.btl_chr_def[eff_eno] > -1)
                                {
                                    app.btl_damage_point = 1;
                                }
                            }
                            // Only damage above 1 goes through nor_atk_dam_chk_chk.
                            // damage_counter_stop is then applied only if, after that call, the
                            // hit flag or the 0x1080000 bits now rule out the hit.
                            if (app.btl_damage_point > 1)
                            {
                                app.btl_damage_point = nor_atk_dam_chk_chk(app, fly_cnt, eff_eno, app.btl_damage_point, hit);
                                if (!app.nor_atk_hit_flg[eff_eno] || (app.btl_chr_flg[eff_eno] & 0x1080000) != 0)
                                {
                                    app.btl_damage_point = damage_counter_stop(app, app.btl_damage_point, 0);
                                }
                            }
                            app.dam_non_hendou = false;
                            // Base display: animation time 2 and type 0. Criticals and
                            // renkei_atk_clr_flg raise these to a vibration of 6, animation time 6
                            // and type KEY_DIR_2.
                            anime_time1 = 2;
                            dam_type = 0;
                            if ((app.other_flg & SYS_KEY_BUTTON_ON) != 0 || app.renkei_atk_clr_flg[fly_cnt] || app.nor_atk_cri_flg[eff_eno])
                            {
                                vib_time_set(app, 6);
                                anime_time1 = 6;
                                dam_type += KEY_DIR_2;
                            }
                            // Second and later hits with damage: draw_pos_add moves the display
                            // position, and in auto battle prm restarts at 0.
                            if (hit != 0 && app.btl_damage_point >= 1)
                            {
                                draw_pos_add(app);
                                // Equipment effect 81 routes the hit through plu_hit_dam_set.
                                // Damage must exceed the effect value (or dam_non_hendou be set)
                                // to count, else 0 is passed: with an effect value of 100, 250
                                // damage passes as 250 and 80 damage passes as 0.
                                kouka = soubi_kouka_chk(app, fly_cnt, 81);
                                if (app.btl_auto_flg)
                                {
                                    prm = 0;
                                }
                                if (kouka != 0)
                                {
                                    if (app.btl_damage_point > kouka || app.dam_non_hendou)
                                    {
                                        plu_hit_dam_set(app, eff_eno, app.btl_damage_point, prm + dam_type, kouka, 1, fly_cnt, anime_time1);
                                    }
                                    else
                                    {
                                        app.btl_damage_point = 0;
                                        plu_hit_dam_set(app, eff_eno, app.btl_damage_point, prm + dam_type, kouka, 1, fly_cnt, anime_time1);
                                    }
                                }
                                else
                                {
                                    // dam_draw_req_sub takes the damage negated and returns a
                                    // value that is negated back into btl_damage_point and copied
                                    // to all_damage_point. Attackers at or above btl_ply_max add
                                    // 10 to the type. The combo counter rises only for a nonzero
                                    // result.
                                    if (fly_cnt < app.btl_ply_max)
                                    {
                                        app.btl_damage_point = dam_draw_req_sub(app, eff_eno, app.btl_damage_point * -1, prm + dam_type, anime_time1);
                                    }
                                    else
                                    {
                                        app.btl_damage_point = dam_draw_req_sub(app, eff_eno, app.btl_damage_point * -1, prm + dam_type + 10, anime_time1);
                                    }
                                    prm += KEY_DIR_4;
                                    app.btl_damage_point = app.btl_damage_point * -1;
                                    app.all_damage_point = app.btl_damage_point;
                                    if (app.btl_damage_point != 0)
                                    {
                                        skl_combo_num_add(app, fly_cnt);
                                    }
                                }
                            }
                            else if (app.btl_damage_point >= 1)
                            {
                                // First hit with damage: swoon_flg records that the swoon effect
                                // replaced the normal damage.
                                bool swoon_flg = false;
                                // Weapon effects are read only for the first hit of an attacker
                                // below btl_ply_max whose scr_hensu[1211 + fly_cnt] is below 5.
                                // The weapon is found through scr_hensu[1855 + that value].
                                if (fly_cnt < app.btl_ply_max && hit == 0 && app.scr_hensu[1211 + fly_cnt] < 5)
                                {
                                    // Weapon parameter 9 is a percent chance compared against
                                    // srnd(app) % 100. skillIdxSta is set to 123 before
                                    // skill_steal_set runs.
                                    wep_per = get_wep_param_chk(app, app.scr_hensu[1855 + app.scr_hensu[1211 + fly_cnt]], 9);
                                    if (srnd(app) % 100 < wep_per)
                                    {
                                        app.skillIdxSta = 123;
                                        skill_steal_set(app, eff_eno, 1);
                                        if (japan)
                                        {
                                            btl_msg_log_set2(app, "武器の盗む効果が発動した！", KEY_DIR_MAX);
                                        }
                                        else
                                        {
                                            btl_msg_log_set2(app, "Stole!", KEY_DIR_MAX);
                                        }
                                    }
                                    // Weapon parameter 8 replaces wep_per as the swoon chance.
                                    // Other attackers keep wep_per at 0, so the roll below needs
                                    // srnd(app) % 100 under 0.
                                    wep_per = get_wep_param_chk(app, app.scr_hensu[1855 + app.scr_hensu[1211 + fly_cnt]], 8);
                                }
                                if (srnd(app) % 100 < wep_per && hit == 0)
                                {
                                    // Swoon applies only when btl_esc_flg is set or the target is
                                    // below btl_ply_max, and only when the target's btl_chr_def is
                                    // not -1.
                                    if (app.btl_esc_flg || eff_eno < app.btl_ply_max)
                                    {
                                        if (app.btl_chr_def[eff_eno] != -1)
                                        {
                                            // The target's current HP is added to dam_keep_tbl and
                                            // hp_write is zeroed. over_kill_num rises when the
                                            // stored total reaches the HP; a total of 0 before the
                                            // swoon plus 500 HP gives 500 ≥ 500.
                                            app.btl_chr_flg2[eff_eno] |= 0x200000;
                                            app.btl_chr_hp_write[eff_eno] = 0;
                                            app.dam_keep_tbl[eff_eno] += app.btl_chr_hp[eff_eno];
                                            if (app.btl_chr_hp[eff_eno] <= app.dam_keep_tbl[eff_eno])
                                            {
                                                app.over_kill_num[eff_eno]++;
                                            }
                                            // For a target at or above btl_ply_max, its damage bar
                                            // (indexed from btl_ply_max) is marked for redraw.
                                            if (eff_eno >= app.btl_ply_max)
                                            {
                                                app.dam_bar_write_flg[eff_eno - app.btl_ply_max] = true;
                                            }
                                            if (japan)
                                            {
                                                btl_msg_log_set(app, "武器の気絶効果が発動した！", string.Empty, KEY_DIR_MAX);
                                            }
                                            else
                                            {
                                                btl_msg_log_set(app, "Swoon!", string.Empty, KEY_DIR_MAX);
                                            }
                                            // per is set to 0, which rules out the later
                                            // KEY_DIR_26 roll for this call. swoon_flg skips the
                                            // normal damage and extra hits below.
                                            per = 0;
                                            swoon_flg = true;
                                        }
                                    }
                                }
                                if (!swoon_flg)
                                {
                                    // Same equipment effect 81 and dam_draw_req_sub path as for
                                    // later hits, here for a first hit that did not swoon.
                                    kouka = soubi_kouka_chk(app, fly_cnt, 81);
                                    if (kouka != 0)
                                    {
                                        if (app.btl_damage_point > kouka || app.dam_non_hendou)
                                        {
                                            plu_hit_dam_set(app, eff_eno, app.btl_damage_point, prm + dam_type, kouka, 1, fly_cnt, anime_time1);
                                        }
                                        else
                                        {
                                            app.btl_damage_point = 0;
                                            plu_hit_dam_set(app, eff_eno, app.btl_damage_point, prm + dam_type, kouka, 1, fly_cnt, anime_time1);
                                        }
                                    }
                                    else
                                    {
                                        if (fly_cnt < app.btl_ply_max)
                                        {
                                            app.btl_damage_point = dam_draw_req_sub(app, eff_eno, app.btl_damage_point * -1, prm + dam_type, anime_time1);
                                        }
                                        else
                                        {
                                            app.btl_damage_point = dam_draw_req_sub(app, eff_eno, app.btl_damage_point * -1, prm + dam_type + 10, anime_time1);
                                        }
                                        prm += KEY_DIR_4;
                                        app.btl_damage_point = app.btl_damage_point * -1;
                                        app.all_damage_point = app.btl_damage_point;
                                        if (app.btl_damage_point != 0)
                                        {
                                            skl_combo_num_add(app, fly_cnt);
                                        }
                                    }
                                    // bak_dam keeps the main hit's result so the extra hits below
                                    // can reuse btl_damage_point; it is put back afterwards.
                                    bak_dam = app.btl_damage_point;
                                    // Extra hits are added only on the first hit, and only when it
                                    // did damage or the target has flag2 bit 0x10000.
                                    if (app.btl_damage_point != 0 || (app.btl_chr_flg2[eff_eno] & 0x10000) != 0)
                                    {
                                        if (hit == 0)
                                        {
                                            // Each fa_tuika_dam_flg entry 1 to 4 adds a hit of
                                            // twice the base damage, adjusted by zoku_hosei_chk
                                            // with masks 1, 2, 4 and 8. Base damage of 300 becomes
                                            // 600 before that adjustment and damage_counter_stop.
                                            if (app.fa_tuika_dam_flg[1])
                                            {
                                                draw_pos_add(app);
                                                app.btl_damage_point = btl_damage_get(app, fly_cnt, eff_eno, 0, -1) * 2;
                                                app.btl_damage_point = damage_counter_stop(app, zoku_hosei_chk(app, fly_cnt, eff_eno, app.btl_damage_point, 1), 0);
                                                dam_draw_req_sub(app, eff_eno, app.btl_damage_point * -1, prm + KEY_DIR_16, 0);
                                                if (app.btl_damage_point != 0)
                                                {
                                                    skl_combo_num_add(app, fly_cnt);
                                                }
                                                // Each extra hit shown moves prm up by 10, except in
                                                // auto battle.
                                                if (!app.btl_auto_flg)
                                                {
                                                    prm += 10;
                                                }
                                            }
                                            if (app.fa_tuika_dam_flg[2])
                                            {
                                                draw_pos_add(app);
                                                app.btl_damage_point = btl_damage_get(app, fly_cnt, eff_eno, 0, -1) * 2;
                                                app.btl_damage_point = damage_counter_stop(app, zoku_hosei_chk(app, fly_cnt, eff_eno, app.btl_damage_point, 2), 0);
                                                dam_draw_req_sub(app, eff_eno, app.btl_damage_point * -1, prm + KEY_DIR_16, 0);
                                                if (app.btl_damage_point != 0)
                                                {
                                                    skl_combo_num_add(app, fly_cnt);
                                                }
                                                if (!app.btl_auto_flg)
                                                {
                                                    prm += 10;
                                                }
                                            }
                                            if (app.fa_tuika_dam_flg[3])
                                            {
                                                draw_pos_add(app);
                                                app.btl_damage_point = btl_damage_get(app, fly_cnt, eff_eno, 0, -1) * 2;
                                                app.btl_damage_point = damage_counter_stop(app, zoku_hosei_chk(app, fly_cnt, eff_eno, app.btl_damage_point, 4), 0);
                                                dam_draw_req_sub(app, eff_eno, app.btl_damage_point * -1, prm + KEY_DIR_16, 0);
                                                if (app.btl_damage_point != 0)
                                                {
                                                    skl_combo_num_add(app, fly_cnt);
                                                }
                                                if (!app.btl_auto_flg)
                                                {
                                                    prm += 10;
                                                }
                                            }
                                            if (app.fa_tuika_dam_flg[4])
                                            {
                                                draw_pos_add(app);
                                                app.btl_damage_point = btl_damage_get(app, fly_cnt, eff_eno, 0, -1) * 2;
                                                app.btl_damage_point = damage_counter_stop(app, zoku_hosei_chk(app, fly_cnt, eff_eno, app.btl_damage_point, 8), 0);
                                                dam_draw_req_sub(app, eff_eno, app.btl_damage_point * -1, prm + KEY_DIR_16, 0);
                                                if (app.btl_damage_point != 0)
                                                {
                                                    skl_combo_num_add(app, fly_cnt);
                                                }
                                                if (!app.btl_auto_flg)
                                                {
                                                    prm += 10;
                                                }
                                            }
                                            // Entry 5 sets skillIdxSta to KEY_DIR_13 and
                                            // btl_com_dat to 2, takes btl_damage_get in mode 1 and
                                            // scales it by bskill_pw_get percent; 400 at 150 gives
                                            // 400 * 150 / 100 = 600.
                                            if (app.fa_tuika_dam_flg[5])
                                            {
                                                draw_pos_add(app);
                                                app.skillIdxSta = KEY_DIR_13;
                                                app.btl_com_dat = 2;
                                                app.btl_damage_point = btl_damage_get(app, fly_cnt, eff_eno, 1, -1);
                                                app.btl_damage_point = app.btl_damage_point * bskill_pw_get(app, app.scr_hensu[1211 + fly_cnt], app.skillIdxSta, skill_data_tbl[app.skillIdxSta][8], 0) / 100;
                                                app.btl_damage_point = damage_counter_stop(app, app.btl_damage_point, 0);
                                                // Like the other extra hits, this one is drawn on
                                                // eff_eno.
                                                dam_draw_req_sub(app, eff_eno, app.btl_damage_point * -1, prm + KEY_DIR_16, 0);
                                                // btl_com_dat is set back to 1, the value tested
                                                // right after; skillIdxSta stays KEY_DIR_13 and prm
                                                // is not advanced for this hit.
                                                app.btl_com_dat = 1;
                                            }
                                        }
                                    }
                                    // btl_damage_point is restored to the main hit's result, and
                                    // the display position moves on.
                                    app.btl_damage_point = bak_dam;
                                    draw_pos_add(app);
                                }
                                // Follow-up effects run only when btl_com_dat is 1 and
                                // all_damage_point, the last main hit's damage, is nonzero.
                                if (app.btl_com_dat == 1 && app.all_damage_point != 0)
                                {
                                    // Equipment effect KEY_DIR_ASTER adds random hits: srnd %
                                    // KEY_DIR_14 + 3 when its value is 1, srnd % KEY_DIR_24 + 3
                                    // otherwise. Both combo counters are capped at 999.
                                    kouka = soubi_kouka_chk(app, fly_cnt, KEY_DIR_ASTER);
                                    if (kouka != 0)
                                    {
                                        if (kouka == 1)
                                        {
                                            eff_para_up_cnt = srnd(app) % KEY_DIR_14 + 3;
                                        }
                                        else
                                        {
                                            eff_para_up_cnt = srnd(app) % KEY_DIR_24 + 3;
                                        }
                                        app.skl_combo_draw_num_sub += (Int16)eff_para_up_cnt;
                                        app.skl_combo_num += (Int16)eff_para_up_cnt;
                                        if (app.skl_combo_num > 999)
                                        {
                                            app.skl_combo_num = 999;
                                        }
                                        if (app.skl_combo_draw_num_sub > 999)
                                        {
                                            app.skl_combo_draw_num_sub = 999;
                                        }
                                        total_hit_add(app, eff_para_up_cnt);
                                        if (japan)
                                        {
                                            // The log names the item at kouka_hatudou_soubi in
                                            // Japanese or English item tables.
                                            btl_msg_log_set2(app, item_nam_tbl[app.kouka_hatudou_soubi] + "の効果でヒット数が増加！", KEY_DIR_ANA_ALL);
                                        }
                                        else
                                        {
                                            btl_msg_log_set2(app, e_item_nam_tbl[app.kouka_hatudou_soubi] + "'s effects increased combo!", KEY_DIR_ANA_ALL);
                                        }
                                        app.attack_hit_flg = true;
                                        app.skl_combo_num_flg = true;
                                    }
                                    // Parameter lowering needs a target whose btl_chr_def is not
                                    // -1. The return value of each call, times KEY_DIR_2, advances
                                    // prm for the next display.
                                    if (app.btl_chr_def[eff_eno] != -1)
                                    {
                                        para_num = -25;
                                        kouka = soubi_kouka_chk(app, fly_cnt, 95);
                                        if (kouka != 0)
                                        {
                                            prm += para_all_down_set(app, eff_eno, kouka, 100, prm + 2, 0, 0) * KEY_DIR_2;
                                        }
                                        // Equipment effect KEY_DIR_24 lowers three parameters by
                                        // its value, at offsets prm+2, prm+2+KEY_DIR_2 and
                                        // prm+2+KEY_DIR_18, each computed after prm has taken the
                                        // previous call's advance.
                                        kouka = soubi_kouka_chk(app, fly_cnt, KEY_DIR_24);
                                        if (kouka != 0)
                                        {
                                            prm += para_chg_dat_set(app, eff_eno, kouka * -1, prm + 2, 7, 5, 5, KEY_DIR_4, para_num, 0) * KEY_DIR_2;
                                            prm += para_chg_dat_set(app, eff_eno, kouka * -1, prm + 2 + KEY_DIR_2, 6, 5, 5, KEY_DIR_3, para_num, 0) * KEY_DIR_2;
                                            prm += para_chg_dat_set(app, eff_eno, kouka * -1, prm + 2 + KEY_DIR_18, 4, 5, 5, KEY_DIR_1, para_num, 0) * KEY_DIR_2;
                                        }
                                        // Status effects from gear apply only for attackers below
                                        // btl_ply_max, after efe_pos_set on the target.
                                        if (fly_cnt < app.btl_ply_max)
                                        {
                                            efe_pos_set(app, eff_eno, 0);
                                            if (app.scr_hensu[1211 + fly_cnt] < 5 && hit == 0)
                                            {
                                                // Weapon parameters 6 and 7 give status kinds 9 and
                                                // 10, set to the parameter plus 1; -1 means the
                                                // weapon has none. These are read only on the first
                                                // hit, for the same scr_hensu[1211 + fly_cnt] below
                                                // 5 rule.
                                                wep_per = get_wep_param_chk(app, app.scr_hensu[1855 + app.scr_hensu[1211 + fly_cnt]], 6);
                                                if (wep_per != -1)
                                                {
                                                    kyoutuu_stat_set(app, eff_eno, 9, 0, wep_per + 1, 0, 0);
                                                }
                                                wep_per = get_wep_param_chk(app, app.scr_hensu[1855 + app.scr_hensu[1211 + fly_cnt]], 7);
                                                if (wep_per != -1)
                                                {
                                                    kyoutuu_stat_set(app, eff_eno, 10, 0, wep_per + 1, 0, 0);
                                                }
                                            }
                                            // Equipment effects 224 and 225 give the same status
                                            // kinds 9 and 10, using the effect value as is.
                                            wep_per = soubi_kouka_chk(app, fly_cnt, 224);
                                            if (wep_per != 0)
                                            {
                                                kyoutuu_stat_set(app, eff_eno, 9, 0, wep_per, 0, 0);
                                            }
                                            wep_per = soubi_kouka_chk(app, fly_cnt, 225);
                                            if (wep_per != 0)
                                            {
                                                kyoutuu_stat_set(app, eff_eno, 10, 0, wep_per, 0, 0);
                                            }
                                            // Equipment effect 238 sets status KEY_DIR_1 at 100
                                            // only on a target at or above btl_ply_max whose
                                            // btl_mst_zoku is 4.
                                            if (eff_eno >= app.btl_ply_max && soubi_kouka_chk(app, fly_cnt, 238) != 0 && app.btl_mst_zoku[eff_eno - app.btl_ply_max] == 4)
                                            {
                                                kyoutuu_stat_set(app, eff_eno, KEY_DIR_1, 0, 100, 0, 0);
                                            }
                                        }
                                    }
                                    // Equipment effect 3 drains a percent of all_damage_point,
                                    // with a minimum of 1: 250 at 10 gives 25, and 5 at 10 gives
                                    // 0, raised to 1. It is shown on btl_main_chr_get for the
                                    // attacker, offset by prm + 2 + hit * KEY_DIR_4.
                                    kouka = soubi_kouka_chk(app, fly_cnt, 3);
                                    if (kouka != 0)
                                    {
                                        drain_dam = app.all_damage_point * kouka / 100;
                                        if (drain_dam <= 0)
                                        {
                                            drain_dam = 1;
                                        }
                                        dam_draw_req(app, btl_main_chr_get(app, fly_cnt), drain_dam, 0, KEY_DIR_14, prm + 2 + hit * KEY_DIR_4);
                                        prm += KEY_DIR_4;
                                    }
                                    // Turn delay uses equipment effect 14. For a target at or
                                    // above btl_ply_max with flag2 bit 31 (int.MinValue) set,
                                    // effect 174 is used instead.
                                    kouka = soubi_kouka_chk(app, fly_cnt, 14);
                                    if (eff_eno >= app.btl_ply_max && (app.btl_chr_flg2[eff_eno] & int.MinValue) != 0)
                                    {
                                        kouka = soubi_kouka_chk(app, fly_cnt, 174);
                                    }
                                    if (kouka != 0)
                                    {
                                        // Targets at or above btl_ply_max with btl_emy_no 999 are
                                        // never delayed.
                                        if (eff_eno < app.btl_ply_max || app.btl_emy_no[eff_eno - app.btl_ply_max] != 999)
                                        {
                                            // The delay is a percent of btl_act_stn_time *
                                            // KEY_DIR_26, halved for such targets when btl_esc_flg
                                            // is off. The counter is capped at that full value;
                                            // with a full value of 1000 and effect 30, 300 is
                                            // added, or 150 when halved.
                                            eff_para_up_cnt = app.btl_act_stn_time * KEY_DIR_26 * kouka / 100;
                                            if (eff_eno >= app.btl_ply_max && !app.btl_esc_flg)
                                            {
                                                eff_para_up_cnt /= 2;
                                            }
                                            app.btl_act_que_time_cnt[eff_eno] += eff_para_up_cnt;
                                            if (app.btl_act_que_time_cnt[eff_eno] >= app.btl_act_stn_time * KEY_DIR_26)
                                            {
                                                app.btl_act_que_time_cnt[eff_eno] = app.btl_act_stn_time * KEY_DIR_26;
                                            }
                                            if (japan)
                                            {
                                                btl_msg_log_set(app, "行動順番を遅らせた", string.Empty, KEY_DIR_31);
                                            }
                                            else
                                            {
                                                btl_msg_log_set(app, "Delayed turn!", string.Empty, KEY_DIR_31);
                                            }
                                        }
                                    }
                                    // per (KEY_DIR_19, or 0 after a swoon) is the chance for
                                    // equipment effect KEY_DIR_26. That effect also needs
                                    // btl_esc_flg set or a target below btl_ply_max, and target
                                    // flag bit 0x4000000 clear.
                                    if (srnd(app) % 100 < per)
                                    {
                                        if (app.btl_esc_flg || eff_eno < app.btl_ply_max)
                                        {
                                            if ((app.btl_chr_flg[eff_eno] & 0x4000000) == 0)
                                            {
                                                kouka = soubi_kouka_chk(app, fly_cnt, KEY_DIR_26);
                                                if (kouka != 0)
                                                {
                                                    dcount_dat_set(app, eff_eno, kouka, 0, 0);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Zero or negative damage on any hit is still sent to
                                // dam_draw_req_sub, with KEY_DIR_16 added to the type for
                                // attackers at or above btl_ply_max. This path skips the combo
                                // counter and all follow-up effects.
                                if (fly_cnt < app.btl_ply_max)
                                {
                                    app.btl_damage_point = dam_draw_req_sub(app, eff_eno, app.btl_damage_point * -1, prm, anime_time1);
                                }
                                else
                                {
                                    app.btl_damage_point = dam_draw_req_sub(app, eff_eno, app.btl_damage_point * -1, prm + KEY_DIR_16, anime_time1);
                                }
                                prm += KEY_DIR_4;
                                app.btl_damage_point = app.btl_damage_point * -1;
                                app.all_damage_point = app.btl_damage_point;
                            }
                            // Between hits the hit check is rerun and stored in nor_atk_hit_flg,
                            // so the next hit can miss independently. No check follows the last
                            // hit.
                            if (hit + 1 < atk_num)
                            {
                                atk_hit_chk(app, fly_cnt, eff_eno, 1);
                                app.nor_atk_hit_flg[eff_eno] = app.attack_hit_flg;
                            }
                            // other_flg bit 0x100 is cleared after each hit unless the attacker's
                            // flag2 has a bit of 0x20200.
                            if ((app.btl_chr_flg2[fly_cnt] & 0x20200) == 0)
                            {
                                app.other_flg &= ~0x100;
                            }
                        }
                        // Equipment effect 243 raises a_dam_jojo_up once per resolution, capped at
                        // 200.
                        kouka = soubi_kouka_chk(app, fly_cnt, 243);
                        if (kouka != 0)
                        {
                            app.a_dam_jojo_up += (Int16)kouka;
                            if (app.a_dam_jojo_up > 200)
                            {
                                app.a_dam_jojo_up = 200;
                            }
                        }
                        if (app.btl_chr_hp[eff_eno] > 0)
                        {
                            // If the target survived and a hit landed on a target whose
                            // btl_chr_def is not -1, attack_hit_flg is cleared for attackers below
                            // btl_ply_max.
                            if (chg_flg && app.btl_chr_def[eff_eno] != -1 && fly_cnt < app.btl_ply_max)
                            {
                                app.attack_hit_flg = false;
                            }
                            app.dam_draw_position = 0;
                        }
                        // When this resolution ran on a hit-draw frame before the timer hit zero,
                        // dam_draw_position becomes 1 and the hit check is rerun for the next
                        // frame. Otherwise renkei_dam_set runs for an attacker below btl_ply_max
                        // with flag2 bit 0x80000.
                        if (app.btlaniTime != 0)
                        {
                            app.dam_draw_position = 1;
                            atk_hit_chk(app, fly_cnt, eff_eno, 1);
                            app.nor_atk_hit_flg[eff_eno] = app.attack_hit_flg;
                        }
                        else if (fly_cnt < app.btl_ply_max && (app.btl_chr_flg2[fly_cnt] & 0x80000) != 0 && app.btlaniTime == 0)
                        {
                            renkei_dam_set(app, eff_eno, fly_cnt);
                        }
                        // The target is remembered in Attack_Target; for targets at or above
                        // btl_ply_max, selUse gets its index counted from btl_ply_max.
                        app.Attack_Target = (Int16)eff_eno;
                        if (eff_eno >= app.btl_ply_max)
                        {
                            app.selUse = eff_eno - app.btl_ply_max;
                        }
                    }
                    // At timer zero the phase ends. dam_ani_time is set to 8 only when the target
                    // was hit and btl_effect is not KEY_DIR_SC_DN.
                    if (app.btlaniTime == 0)
                    {
                        if (app.btl_effect != KEY_DIR_SC_DN && app.nor_atk_hit_flg[eff_eno])
                        {
                            app.dam_ani_time = 8;
                        }
                        app.btl_pha = KEY_DIR_18;
                    }
                    break;
            }
            return;
        }
    }
}

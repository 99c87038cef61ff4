public partial class gameSystem
{
    /// <summary>
    /// Adjusts one damage or heal value for the target's flags, equipment effects and current
    /// command, then queues it in the first free slot of req_dam_tbl. It returns the adjusted
    /// value, so the caller learns what was actually queued. Negative and positive values take
    /// separate paths, and zero passes through both unchanged. If all 3000 slots are in use,
    /// nothing is queued, but the adjusted value is still returned.
    /// </summary>
    private long dam_draw_req(GameLib app, int idx, long damage, int flg, int time, int wait)
    {
        int i;
        int attacker;
        bool covered = false;
        // The source index defaults to the head of btl_act_que_tbl, and Attack_Target replaces it
        // when bit 8 of other_flg is set. This index is stored in slot column 1 and also receives
        // the amounts returned below.
        attacker = (int)app.btl_act_que_tbl[0];
        if ((app.other_flg & 8u) != 0)
        {
            attacker = app.Attack_Target;
        }
        if (damage < 0L)
        {
            // flg 26 and 8 skip every adjustment in this branch and keep the value as passed,
            // except for the btl_damage_flg check further down.
            if (flg != 26 && flg != 8)
            {
                // damage_counter_stop is given the magnitude and its result is negated back, so
                // -120 goes in as 120 and comes out negative again.
                damage = damage_counter_stop(app, damage * -1L, 0) * -1L;
                // flg 25, 29 and 32 skip redirection and the guard chains, but they still reach
                // the sign-flip switch and damage_counter_stop2 below.
                if (damage < 0L && flg != 25 && flg != 29 && flg != 32)
                {
                    // Redirection is tried only for party members, meaning idx is below
                    // btl_ply_max and btl_chr_flg2 bit 1048576 is clear.
                    if (damage != 0L && idx < app.btl_ply_max && (app.btl_chr_flg2[idx] & 1048576u) == 0)
                    {
                        // A candidate found through btl_chr_flg3 bit 67108864 takes the hit at
                        // half value. When halving rounds to zero the value is forced back to -1,
                        // so the hit still registers: -1/2 gives 0 and then -1, while -301/2 gives
                        // -150.
                        int coverIdx = d_flg_chr_get(app, idx, 67108864, 3);
                        if (coverIdx != -1)
                        {
                            idx = coverIdx;
                            damage /= 2;
                            if (damage == 0L)
                            {
                                damage = -1L;
                            }


                            covered = true;
                        }
                        else
                        {
                            // A candidate found through bit 2048 must also have kabau_idx set to
                            // the original target, and it takes the full value.
                            coverIdx = d_flg_chr_get(app, idx, 2048, 3);
                            if (coverIdx != -1)
                            {
                                idx = coverIdx;
                                covered = true;
                            }
                        }

                        // From here idx refers to the covering character, so every later check
                        // uses its flags. The first cover stores the incoming wait as a base, and
                        // each further cover adds 10. With a base of 5, successive covers wait 15
                        // and then 25.
                        if (covered)
                        {
                            if (app.kabau_wait_st[idx] == 0)
                            {
                                app.kabau_wait_st[idx] = (short)wait;
                            }
                            app.kabau_wait_add[idx] = (short)(app.kabau_wait_add[idx] + 10);
                            wait = app.kabau_wait_st[idx] + app.kabau_wait_add[idx];
                        }
                    }

                    // A non-party target with btl_chr_flg bit 1 set has its value reduced to -1.
                    if ((app.btl_chr_flg[idx] & 1u) != 0 && idx >= app.btl_ply_max)
                    {
                        damage = -1L;
                    }

                    // btl_com_dat 1 and 9 share one chain and 2 has another; in each chain the
                    // first matching condition wins. Calls to dam_draw_req_sub with flag 24 send
                    // the amount to btl_main_chr_get of the source index. Requests with flg 24 or
                    // 7 are excluded, so a returned amount is not returned again.
                    if (app.btl_com_dat == 1 || app.btl_com_dat == 9)
                    {
                        if ((app.btl_chr_flg2[idx] & 65536u) != 0 && flg != 24 && flg != 7)
                        {
                            dam_draw_req_sub(app, btl_main_chr_get(app, attacker), damage, wait, 24);
                            damage = 0L;
                        }
                        else if ((app.btl_chr_flg[idx] & 536870912u) != 0 && flg != 24 && flg != 7)
                        {
                            dam_draw_req_sub(app, btl_main_chr_get(app, attacker), damage, wait, 24);
                            // The mask clears bits 536870912 and 8192, so this branch fires once
                            // per setting.
                            app.btl_chr_flg[idx] &= -536879105;
                            damage = 0L;
                        }
                        else if (btl_flg_chk(app, idx, -2139095040, 3) != 0 || (idx >= app.btl_ply_max && (app.monster_dat_tbl[idx - app.btl_ply_max][21] & 0x2000) != 0))
                        {
                            // The mask clears bits 4194304 and 8388608 of btl_chr_flg3.
                            app.btl_chr_flg3[idx] &= -12582913;
                            damage = 0L;
                        }
                        else if ((app.btl_chr_flg2[idx] & 0x80) != 0)
                        {
                            damage = -1L;
                        }
                        else if (app.btl_com_dat == 9)
                        {
                            if (soubi_kouka_chk_sub(app, idx, 181, 1) != 0 && skill_data_tbl[app.skillIdxSta][10] == 137)
                            {
                                damage = -1L;
                            }
                        }
                        else if (app.btl_com_dat == 1)
                        {
                            if ((app.btl_chr_flg3[idx] & 0x8000) != 0 && flg != 24 && flg != 7)
                            {
                                dam_draw_req_sub(app, btl_main_chr_get(app, attacker), damage, wait, 24);
                                damage = 0L;
                            }
                            else if (idx < app.btl_ply_max && soubi_kouka_chk_sub(app, idx, 143, 1) != 0 && flg != 24 && flg != 7)
                            {
                                // Unlike the sibling branches, damage is not zeroed here, so the
                                // target is still hit in full alongside the returned copy.
                                dam_draw_req_sub(app, btl_main_chr_get(app, attacker), damage, wait, 24);
                            }
                        }
                        // A tenth is split off and sent to the raw source index, without
                        // btl_main_chr_get. Integer division means values from -9 to 9 split
                        // nothing, while -250 sends -25 and keeps -225.
                        if (damage != 0L && soubi_kouka_chk_sub(app, idx, 235, 1) != 0 && flg != 24 && flg != 7)
                        {
                            dam_draw_req_sub(app, attacker, damage / 10, wait, 24);
                            damage -= damage / 10;
                        }
                    }
                    else if (app.btl_com_dat == 2)
                    {
                        if ((app.btl_chr_flg[idx] & 8192) != 0 && flg != 24 && flg != 7)
                        {
                            dam_draw_req_sub(app, btl_main_chr_get(app, attacker), damage, wait, 24);
                            app.btl_chr_flg[idx] &= -536879105;
                            damage = 0L;
                        }
                        else if ((app.btl_chr_flg2[idx] & 0x4000) != 0 && flg != 24 && flg != 7)
                        {
                            dam_draw_req_sub(app, btl_main_chr_get(app, attacker), damage, wait, 24);
                            damage = 0L;
                        }
                        else if (btl_flg_chk(app, idx, -2143289344, 3) != 0)
                        {
                            // The same mask as the command-1 chain clears bits 4194304 and
                            // 8388608.
                            app.btl_chr_flg3[idx] &= -12582913;
                            damage = 0L;
                        }
                        else if (soubi_kouka_chk_sub(app, idx, 135, 1) != 0 && btl_chr_hpw_get(app, idx) < btl_chr_hpmax_get(app, idx) / 5)
                        {
                            damage = 0L;
                        }
                        else if ((app.btl_chr_flg2[idx] & 0x8000) != 0)
                        {
                            damage = -1L;
                        }
                        else if (soubi_kouka_chk_sub(app, idx, 181, 1) != 0 && skill_data_tbl[app.skillIdxSta][10] == 137)
                        {
                            damage = -1L;
                        }
                        else if ((soubi_kouka_chk_sub(app, idx, 246, 1) != 0 && skill_data_tbl[app.skillIdxSta][2] == 1) || (soubi_kouka_chk_sub(app, idx, 247, 1) != 0 && skill_data_tbl[app.skillIdxSta][2] == 2) || (soubi_kouka_chk_sub(app, idx, 248, 1) != 0 && skill_data_tbl[app.skillIdxSta][2] == 4) || (soubi_kouka_chk_sub(app, idx, 249, 1) != 0 && skill_data_tbl[app.skillIdxSta][2] == 8))
                        {
                            damage = -1L;
                        }
                    }

                    // Either bit of 0x40400000 overrides every earlier result with zero.
                    if ((app.btl_chr_flg[idx] & 0x40400000) != 0)
                    {
                        damage = 0L;
                    }

                    switch (flg)
                    {
                        case 25:
                        case 27:
                        case 28:
                        case 29:
                        case 32:
                        case 20:
                        case 1:
                        case 30:
                        case 31:
                            break;
                        default:
                            // Outside the listed flg values, a nonzero amount becomes minus the
                            // full max HP when the target has stat bit 0x2000 and lacks
                            // btl_chr_flg bit 0x8000000.
                            if (damage != 0L && (app.btl_chr_stat[idx] & 0x2000) != 0 && (app.btl_chr_flg[idx] & 0x8000000) == 0)
                            {
                                damage = app.btl_chr_hp_max[idx] * -1;
                            }
                            break;
                    }
                }
                switch (flg)
                {
                    case 25:
                    case 27:
                    case 28:
                    case 29:
                    case 32:
                    case 20:
                    case 1:
                    case 30:
                    case 31:
                        break;
                    default:
                        {
                            // btl_chr_flg2 bit 1048576 inverts the sign and resets flg to 0, so
                            // the queued entry carries flg 0. When flg is 2, nor_atk_heel_flg is
                            // raised as well.
                            if ((app.btl_chr_flg2[idx] & 1048576) != 0)
                            {
                                if (flg == 2)
                                {
                                    app.nor_atk_heel_flg = true;
                                }
                                damage *= -1L;
                                flg = 0;
                            }

                            break;
                        }
                }
                // damage_counter_stop2 works on the signed value after the flip, whereas
                // damage_counter_stop above was given the magnitude.
                damage = damage_counter_stop2(app, damage, 1);
            }

            // btl_damage_flg is raised only for a negative final value on a non-party target while
            // scr_hensu[478] is 179.
            if (app.scr_hensu[478] == 179 && damage < 0L && idx >= app.btl_ply_max)
            {
                app.btl_damage_flg = true;
            }
        }
        else if (damage > 0L)
        {
            // The percentage returned for effect 128 on the source raises the value before
            // damage_counter_stop; at a rate of 25, 200 becomes 250.
            int rate = soubi_kouka_chk_sub(app, attacker, 128, 1);
            if (rate != 0)
            {
                damage += damage * rate / 100;
            }

            damage = damage_counter_stop(app, damage, 1);
            if ((app.btl_chr_stat[idx] & 0x8000u) != 0)
            {
                damage = 0L;
            }

            // Unlike the negative path, flg 8 is in the skip list here and flg is not reset after
            // the flip.
            switch (flg)
            {
                case 8:
                case 25:
                case 27:
                case 28:
                case 29:
                case 32:
                case 20:
                case 1:
                case 30:
                case 31:
                    break;
                default:
                    {
                        if ((app.btl_chr_flg2[idx] & 1048576) != 0)
                        {
                            damage *= -1L;
                        }

                        break;
                    }
            }
        }

        // A slot is free when column 0 is -1. dam_req_idx_max is kept at one past the highest slot
        // ever filled.
        for (i = 0; i < 3000; i++)
        {
            if (app.req_dam_tbl[i][0] == -1)
            {
                app.req_dam_tbl[i][0] = (short)idx;
                app.req_dam_tbl_num[i] = damage;
                app.req_dam_tbl[i][2] = (short)flg;
                app.req_dam_tbl[i][3] = (short)time;
                // Column 6 starts as a copy of the display time in column 3.
                app.req_dam_tbl[i][6] = app.req_dam_tbl[i][3];
                // Column 4 combines the request wait with the target's btl_req_wait_time.
                app.req_dam_tbl[i][4] = (short)(wait + app.btl_req_wait_time[idx]);
                app.req_dam_tbl[i][5] = app.dam_draw_position;
                app.req_dam_tbl[i][1] = (short)attacker;
                app.req_dam_tbl[i][7] = 0;
                // In auto mode a non-negative combined wait becomes 0, and a negative one is made
                // positive and halved, so -9 becomes 4. Outside auto mode a negative wait is only
                // made positive.
                if (app.btl_auto_flg)
                {
                    if (app.req_dam_tbl[i][4] >= 0)
                    {
                        app.req_dam_tbl[i][4] = 0;
                    }
                    else
                    {
                        app.req_dam_tbl[i][4] = (short)(app.req_dam_tbl[i][4] * -1 / 2);
                    }
                }
                else
                {
                    if (app.req_dam_tbl[i][4] < 0)
                    {
                        app.req_dam_tbl[i][4] = (short)(app.req_dam_tbl[i][4] * -1);
                    }
                    // damage_bunkai_set fills the slot from the value and returns a count. At 4 or
                    // more, the time is extended by the count minus 2, so a count of 5 adds 3, and
                    // column 6 is updated to match. This step is skipped in auto mode.
                    int digitCount = damage_bunkai_set(app, i, damage);
                    if (digitCount >= 4)
                    {
                        app.req_dam_tbl[i][3] = (short)(app.req_dam_tbl[i][3] + (digitCount - 2));
                        app.req_dam_tbl[i][6] = app.req_dam_tbl[i][3];
                    }
                }

                if (app.dam_req_idx_max < i + 1)
                {
                    app.dam_req_idx_max = (short)(i + 1);
                }

                break;
            }
        }

        // The returned value reflects every adjustment, including cover halving, the sign flips
        // and the split tenth.
        return damage;
    }
    /// <summary>
    /// Returns the lowest party index other than tag_idx whose btl_chr_flg3 shares any bit with
    /// flg_chk, or -1 if none does. Only mode 3 can match, so any other mode returns -1. For
    /// flg_chk 2048, a candidate also needs kabau_idx equal to tag_idx.
    /// </summary>
    private int d_flg_chr_get(GameLib app, int tag_idx, int flg_chk, int mode)
    {
        int result = -1;
        for (int i = 0; i < app.btl_ply_max; i++)
        {
            if (i == tag_idx || mode != 3 || ((uint)app.btl_chr_flg3[i] & (uint)flg_chk) == 0)
            {
                continue;
            }
            if (flg_chk == 2048)
            {
                if (app.kabau_idx[i] != tag_idx)
                {
                    continue;
                }
            }
            result = i;
            break;
        }
        return result;
    }
}

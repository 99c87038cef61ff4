/*
 * Picks the first target for a battle command and draws what shows a selection: target markers,
 * dimmed characters that cannot be chosen, and each enemy's gauge block with element, level and an
 * extra bar. fast_tag_set_sub searches the party areas itself, or the enemy areas from area 6
 * through fast_area_tag_get. It stores the choice in selUse and area_check, then applies it with
 * skl_target_set or btl_target_set. tag_sel_draw branches on btl_pha to restore base colours, dim,
 * and mark each entry of btl_tag_set_tbl. On the party side selUse is a full character index; on
 * the enemy side it counts from btl_ply_max, so enemy code adds btl_ply_max before indexing
 * btl_chr_* arrays. The critical-flash pair is a countdown: a request arms it, and each check call
 * steps it and fires at zero.
 */
using UnityEngine;
using UnityEngine.UI;

public partial class gameSystem
{

    /// <summary>
    /// Scans areas 6 up to KEY_DIR_4 in order and returns the character index of the first occupant
    /// that meets three tests. Bit 0x00020000 must be clear. The HP test must pass: hp_chk_mode 0
    /// wants HP above 0, 1 wants HP at or below 0, and any other value matches nothing. When
    /// forward_chk_flg is nonzero, btl_chr_pos must be 0. Mode 0 returns -1. With no match the
    /// result is btl_ply_max, so a caller that subtracts btl_ply_max lands on enemy slot 0.
    /// </summary>
    private int fast_area_tag_get(GameLib app, int mode, int hp_chk_mode, int forward_chk_flg)
    {
        int emy;
        int i;
        int ret = -1;

        switch (mode)
        {
            case 0:
                break;
            default:
                ret = app.btl_ply_max;

                for (i = 6; i < KEY_DIR_4; ++i)
                {
                    emy = area_emy_idx_get(app, i);

                    if ((emy != -1) && ((app.btl_chr_flg[emy] & 0x00020000) == 0))
                    {
                        if (((hp_chk_mode == 0) && (app.btl_chr_hp[emy] > 0)) ||
                        ((hp_chk_mode == 1) && (app.btl_chr_hp[emy] <= 0)))
                        {
                            if ((forward_chk_flg == 0) || (app.btl_chr_pos[emy] == 0))
                            {
                                ret = emy;

                                break;
                            }
                        }
                    }
                }

                break;
        }

        return ret;
    }

    /// <summary>
    /// Usual entry: an automatic search (sel_mode 0) with the target type from column 4 of
    /// skill_data_tbl.
    /// </summary>
    private void fast_tag_set(GameLib app, int mode)
    {
        fast_tag_set_sub(app, mode, 0, skill_data_tbl[app.skillIdxSta][4]);
    }

    /// <summary>
    /// Mode 0 works on party-side areas; any other mode works on enemies with selUse relative to
    /// btl_ply_max. sel_mode 0 searches for a target; any other value keeps the current selUse and
    /// only re-applies the target. Targets are cleared and area_check is zeroed first, so the
    /// search starts at area 0.
    /// </summary>
    private void fast_tag_set_sub(GameLib app, int mode, int sel_mode, int target)
    {
        // The occupant of area 0 seeds the first pass; max, from leader_num_get, bounds how many
        // areas the party scan visits.
        int emy = btl_area_chr_get(app, 0);
        int max = leader_num_get(app);
        
        btl_target_reset(app);
        app.area_check = 0;

        switch (mode)
        {
            case 0:
                if (sel_mode == 0)
                {
                    // The first pass walks the areas from 0 and stops at the first occupant that
                    // suits the command; each exit that finds one sets selUse and leaves the loop.
                    while (true)
                    {
                        /*周りを選ぶとき*/
                        if ((target == 2) || (skill_data_tbl[app.skillIdxSta][KEY_DIR_SC_UP] == -2))
                        {
                            // Target type 2, or -2 in skill column KEY_DIR_SC_UP, chooses the
                            // acting character at the head of btl_act_que_tbl and its area.
                            app.selUse = (sbyte)app.btl_act_que_tbl[0];
                            app.area_check = (sbyte)app.btl_chr_area[app.btl_act_que_tbl[0]];

                            break;
                        }

                        // In this pass, occupants with bit 0x00080000 or 0x01000000 are skipped
                        // outright.
                        if ((emy >= 0) && ((app.btl_chr_flg[emy] & (0x00080000 | 0x01000000)) == 0))
                        {
                            // The item whose column 2 equals KEY_DIR_10 + 15 takes the occupant
                            // whatever its HP.
                            if ((app.btl_com_dat == 3) && (item_dat_tbl[app.have_item_list[app.itemIdx]][2] == KEY_DIR_10 + 15))
                            {/*特殊アイテム*/
                                app.selUse = emy;

                                break;
                            }
                            else if (((app.btl_com_dat == 3) && ((item_dat_tbl[app.have_item_list[app.itemIdx]][2] == KEY_DIR_13) ||
                                (item_dat_tbl[app.have_item_list[app.itemIdx]][2] == KEY_DIR_14))) ||
                                (((app.btl_com_dat == 2) || (app.btl_com_dat == 10)) &&
                                (skill_data_tbl[app.skillIdxSta][8 + 1] == KEY_DIR_8)))
                            {/*蘇生*/
                                // Revival (items KEY_DIR_13 or KEY_DIR_14, or commands 2 and 10
                                // with skill column 9 equal to KEY_DIR_8) wants a character at or
                                // below 0 HP.
                                if ((app.btl_chr_hp[emy] <= 0) && ((app.btl_chr_flg[emy] & 0x00080000) == 0))
                                {
                                    app.selUse = emy;

                                    break;
                                }
                            }
                            else
                            {
                                if (app.btl_chr_hp[emy] > 0)
                                {
                                    // Target types 4, 5 and 6 accept only btl_chr_pos 0; other
                                    // types take any living occupant.
                                    if ((target == 4) || (target == 6) || (target == 5))
                                    {
                                        if (app.btl_chr_pos[emy] == 0)
                                        {
                                            app.selUse = emy;

                                            break;
                                        }
                                    }
                                    else
                                    {
                                        app.selUse = emy;

                                        break;
                                    }
                                }
                            }
                        }

                        // With no match, step to the next area. On reaching max, a second pass
                        // restarts at 0 with looser rules: no position test, no special-item case,
                        // and a revive test that checks only bit 0x00080000. If that pass also
                        // fails, this method does not assign selUse, and the outer loop still
                        // ends.
                        ++app.area_check;

                        if (app.area_check >= max)
                        {
                            app.area_check = 0;

                            while (app.area_check < max)
                            {
                                emy = btl_area_chr_get(app, app.area_check);

                                if (emy >= 0)
                                {
                                    if (((app.btl_com_dat == 3) && ((item_dat_tbl[app.have_item_list[app.itemIdx]][2] == KEY_DIR_13) ||
                                        (item_dat_tbl[app.have_item_list[app.itemIdx]][2] == KEY_DIR_14))) ||
                                        (((app.btl_com_dat == 2) || (app.btl_com_dat == 10)) &&
                                        (skill_data_tbl[app.skillIdxSta][8 + 1] == KEY_DIR_8)))
                                    {/*蘇生*/
                                        if ((app.btl_chr_hp[emy] <= 0) && ((app.btl_chr_flg[emy] & 0x00080000) == 0))
                                        {
                                            app.selUse = emy;

                                            break;
                                        }
                                    }
                                    else if ((app.btl_chr_hp[emy] > 0) && ((app.btl_chr_flg[emy] & (0x00080000 | 0x01000000)) == 0))
                                    {
                                        app.selUse = emy;

                                        break;
                                    }
                                }

                                ++app.area_check;
                            }

                            break;
                        }

                        // Fetch the next area's occupant; a negative value fails the emy >= 0 test
                        // above.
                        emy = btl_area_chr_get(app, app.area_check);
                    }
                }

                // The same command tests used in the search decide how the choice is applied:
                // special items and revival go through btl_target_set, and everything else goes
                // through skl_target_set with the target type.
                if ((app.btl_com_dat == 3) && (item_dat_tbl[app.have_item_list[app.itemIdx]][2] == KEY_DIR_10 + 15))
                {/*特殊アイテム*/
                    btl_target_set(app, app.selUse);
                }
                else if (((app.btl_com_dat == 3) && ((item_dat_tbl[app.have_item_list[app.itemIdx]][2] == KEY_DIR_13) ||
                        (item_dat_tbl[app.have_item_list[app.itemIdx]][2] == KEY_DIR_14))) ||
                        (((app.btl_com_dat == 2) || (app.btl_com_dat == 10)) &&
                        (skill_data_tbl[app.skillIdxSta][8 + 1] == KEY_DIR_8)))
                {/*蘇生*/
                    btl_target_set(app, app.selUse);
                }
                else
                {/*通常*/
                    skl_target_set(app, app.selUse, target);
                }

                // area_check is rebuilt from selUse, so with a nonzero sel_mode it follows
                // whatever selUse held on entry.
                app.area_check = (sbyte)app.btl_chr_area[app.selUse];

                break;
            default:
                // A stored selection (com_set_selUse not -1) is reused as is, area included.
                if (app.com_set_selUse != -1)
                {
                    app.selUse = app.com_set_selUse;
                    app.area_check = app.com_set_area_check;
                }
                else
                {
                    if (sel_mode == 0)
                    {
                        // Target types 4 and 6 ask fast_area_tag_get for an enemy at btl_chr_pos
                        // 0. Unlike the party-side search, type 5 is not position-checked here.
                        // Subtracting btl_ply_max gives the enemy-relative index.
                        if ((target == 4) || (target == 6))
                        {
                            app.selUse = fast_area_tag_get(app, 1, 0, 1) - app.btl_ply_max;
                        }
                        else
                        {
                            app.selUse = fast_area_tag_get(app, 1, 0, 0) - app.btl_ply_max;
                        }
                    }

                    // Enemy areas are numbered from 6, so area_check drops 6: an enemy in area 8
                    // gives area_check 2. A negative selUse falls back to enemy 0 and area 0.
                    if (app.selUse >= 0)
                    {
                        app.area_check = (sbyte)(app.btl_chr_area[app.selUse + app.btl_ply_max] - 6);
                    }
                    else
                    {
                        app.selUse = 0;
                        app.area_check = 0;
                    }
                }

                // Items with effect bit 0x00800000 re-aim at particular enemies. When effect
                // column 3 is 1 and the current choice is not a living, unflagged enemy with
                // btl_emy_no from 999 to 1004, the first enemy that qualifies becomes the target.
                // not_flip_cnt is set to 1 in that case.
                if ((app.btl_com_dat == 3) && ((item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & 0x00800000)!= 0))
                {
                    int i;

                    if (item_effect_no_tbl[app.have_item_list[app.itemIdx]][3] == 1)
                    {
                        if ((app.btl_emy_no[app.selUse] < 999) ||
                            (app.btl_emy_no[app.selUse] >= 999 + 6) ||
                            (app.btl_chr_hp[app.selUse + app.btl_ply_max] <= 0) ||
                            ((app.btl_chr_flg[app.selUse + app.btl_ply_max] & (0x00080000 | 0x01000000)) != 0))
                        {
                            for (i = app.btl_ply_max; i < app.btl_chr_max; ++i)
                            {
                                if ((app.btl_emy_no[i - app.btl_ply_max] >= 999) &&
                                    (app.btl_emy_no[i - app.btl_ply_max] < 999 + 6) &&
                                    (app.btl_chr_hp[i] > 0) &&
                                    ((app.btl_chr_flg[i] & (0x00080000 | 0x01000000)) == 0))
                                {
                                    app.selUse = i - app.btl_ply_max;
                                    app.area_check = (sbyte)(app.btl_chr_area[app.selUse + app.btl_ply_max] - 6);
                                    app.not_flip_cnt = 1;

                                    break;
                                }
                            }
                        }
                    }
                    else
                    {
                        // Otherwise the scan takes the first living enemy, with neither flag bit
                        // set, whose btl_emy_no is exactly 999. If none qualifies, the earlier
                        // choice stays.
                        if ((((app.btl_emy_no[app.selUse] != 999) &&
                            (app.btl_emy_no[app.selUse] < 999))) ||
                            ((app.btl_emy_no[app.selUse] >= 999) ||
                            (app.btl_chr_hp[app.selUse + app.btl_ply_max] <= 0) ||
                            ((app.btl_chr_flg[app.selUse + app.btl_ply_max] & (0x00080000 | 0x01000000)) != 0)))
                        {
                            for (i = app.btl_ply_max; i < app.btl_chr_max; ++i)
                            {
                                if (((app.btl_emy_no[i - app.btl_ply_max] >= 999) &&
                                    (app.btl_emy_no[i - app.btl_ply_max] < 999)) ||
                                    (app.btl_emy_no[i - app.btl_ply_max] == 999))
                                {
                                    if ((app.btl_chr_hp[i] > 0) &&
                                        ((app.btl_chr_flg[i] & (0x00080000 | 0x01000000)) == 0))
                                    {
                                        app.selUse = i - app.btl_ply_max;
                                        app.area_check = (sbyte)(app.btl_chr_area[app.selUse + app.btl_ply_max] - 6);
                                        app.not_flip_cnt = 1;

                                        break;
                                    }
                                }
                            }
                        }
                    }
                }

                // The enemy-side choice is applied with the absolute character index.
                skl_target_set(app, app.selUse + app.btl_ply_max, target);

                break;
        }
    }

    /// <summary>
    /// Draws selection feedback for the current btl_pha. Phase 6 handles party-side choice, phase 7
    /// handles enemy-side choice, and phases 4 and 23 mark every btl_tag_set_tbl entry. Phase 2
    /// marks the stored enemy choice only when the acting character lacks bit 0x00000004. Other
    /// phases draw nothing, and tag_set_flg is set to true after every call.
    /// </summary>
    private void tag_sel_draw(GameLib app)
    {
        switch (app.btl_pha)
        {
            case 6:
                btl_pha_com_sel_chr_set(app);

                break;
            case 7:
                btl_pha_com_sel_emy_set(app);

                break;
            case 4:
            case 23:
                tag_area_draw_sub(app, 0);

                break;
            case 2:
                if ((app.com_set_selUse != -1) && ((app.btl_chr_flg[app.btl_act_que_tbl[0]] & 0x00000004) == 0))
                {
                    btl_chr_icade_reset(app);
                    tag_area_draw(app, app.com_set_selUse + app.btl_ply_max, 0);
                }

                break;
            default:
                
                break;
        }

        app.tag_set_flg = true;
    }

    /// <summary>
    /// Rebuilds the party-side target from selUse as a full character index. The target type comes
    /// from item effect column 1 for items (btl_com_dat 3) and from skill column 4 otherwise.
    /// Targets and colours are reset first, so a previous choice leaves no marker or tint.
    /// </summary>
    private void btl_pha_com_sel_chr_set(GameLib app)
    {
        btl_target_reset(app);
        btl_chr_icade_reset(app);

        if (app.btl_com_dat == 3)
        {
            skl_target_set(app, app.selUse, item_effect_no_tbl[app.have_item_list[app.itemIdx]][1]);
            tag_area_draw_sub(app, 0);
        }
        else
        {
            skl_target_set(app, app.selUse, skill_data_tbl[app.skillIdxSta][4]);
            tag_area_draw_sub(app, 0);
        }
    }

    /// <summary>
    /// The order matters: base colours are restored, enemies that cannot be chosen are tinted to
    /// half RGB, and then tag_area_draw_sub gives full colour back to the chosen targets.
    /// </summary>
    private void btl_pha_com_sel_emy_set(GameLib app)
    {
        btl_target_reset(app);
        btl_chr_icade_reset(app);

        int emy;

        if (app.btl_com_dat == 3)
        {
            for (emy = app.btl_ply_max; emy < app.btl_chr_max; ++emy)
            {
                // For items with target type 4 to 6, enemies whose btl_chr_size is not 2 and whose
                // btl_chr_pos is not 0 are dimmed.
                if ((app.btl_chr_size[emy] != 2) && (item_effect_no_tbl[app.have_item_list[app.itemIdx]][1] >= 4) &&
                    (item_effect_no_tbl[app.have_item_list[app.itemIdx]][1] <= 6) && (app.btl_chr_pos[emy] != 0))
                {
                    g3d_col_set_chr(
                        app,
                        app.btl_chr_area[emy],
                        app.btl_chr_col[emy, 0] * 0.5f,
                        app.btl_chr_col[emy, 1] * 0.5f,
                        app.btl_chr_col[emy, 2] * 0.5f,
                        app.btl_chr_alpha_now[emy],
                        0);
                }
            }

            skl_target_set(app, app.selUse + app.btl_ply_max, item_effect_no_tbl[app.have_item_list[app.itemIdx]][1]);
        }
        else
        {
            for (emy = app.btl_ply_max; emy < app.btl_chr_max; ++emy)
            {
                // For attacks (command 1) or type-5 skills, enemies for which btl_atk_chk returns
                // 0 are dimmed. For other commands with type 4 or 6, enemies not of size 2 and not
                // at position 0 are dimmed.
                if (
                    (((app.btl_com_dat == 1) || (skill_data_tbl[app.skillIdxSta][4] == 5)) && btl_atk_chk(app, emy) == 0) ||
                    ((app.btl_com_dat != 1) && (app.btl_chr_size[emy] != 2) &&
                    ((skill_data_tbl[app.skillIdxSta][4] == 4) || (skill_data_tbl[app.skillIdxSta][4] == 6)) &&
                    (app.btl_chr_pos[emy] != 0)))
                {
                    g3d_col_set_chr(
                        app,
                        app.btl_chr_area[emy],
                        app.btl_chr_col[emy, 0] * 0.5f,
                        app.btl_chr_col[emy, 1] * 0.5f,
                        app.btl_chr_col[emy, 2] * 0.5f,
                        app.btl_chr_alpha_now[emy],
                        0);
                }
            }

            skl_target_set(app, app.selUse + app.btl_ply_max, skill_data_tbl[app.skillIdxSta][4]);
        }   

        tag_area_draw_sub(app, 0);
    }

    /// <summary>
    /// Marks each btl_tag_set_tbl entry below tag_set_idx_max; entries holding -1 are skipped.
    /// </summary>
    private void tag_area_draw_sub(GameLib app, int mode)
    {
        int i;

        for (i = 0; i < app.tag_set_idx_max; ++i)
        {
            if (app.btl_tag_set_tbl[i] != -1)
            {
                tag_area_draw(app, app.btl_tag_set_tbl[i], mode);
            }
        }
    }

    /// <summary>
    /// Restores each character's base colour with its current alpha. Once btl_short_cut_num reaches
    /// 16, only party characters (indices below btl_ply_max) are restored, and enemies keep their
    /// present tint.
    /// </summary>
    private void btl_chr_icade_reset(GameLib app)
    {
        int idx;
        
        for (idx = 0; idx < app.btl_chr_max; ++idx)
        {
            if ((app.btl_short_cut_num < 16) || (idx < app.btl_ply_max))
            {
                g3d_col_set_chr(
                    app,
                    app.btl_chr_area[idx],
                    app.btl_chr_col[idx, 0],
                    app.btl_chr_col[idx, 1],
                    app.btl_chr_col[idx, 2],
                    app.btl_chr_alpha_now[idx],
                    0);
            }
        }
    }

    /// <summary>
    /// Marks character idx: in the marker phases it draws pattern 177 above the character, and it
    /// restores the character's base colour. Drawing offsets are zeroed for the call and set back
    /// to screen_ofx and screen_ofy at the end, so the marker ignores the screen shift. In phase 4
    /// with btl_moji_flg bit 0x00000800, only the colour is restored.
    /// </summary>
    private void tag_area_draw(GameLib app, int idx, int mode)
    {
        set_draw_ofs(0, 0);

        if ((app.btl_pha == 7) || (app.btl_pha == KEY_DIR_9) || (app.btl_pha == 2) ||
            ((app.btl_pha == 6) && (skill_data_tbl[app.skillIdxSta][KEY_DIR_SC_UP] != -2) && (skill_data_tbl[app.skillIdxSta][6 - 2] != 2)) ||
            ((app.btl_pha == 4) && ((app.btl_moji_flg & 0x00000800) != 0)))
        {
            int x = pos_x_get(app, idx, app.btl_chr_down_x[idx]);
            int y = pos_y_get(app, idx, app.btl_chr_down_y[idx]);
            int r;
            float brightness = 1f;

            // Mode 0 also records idx as Attack_Target.
            if (mode == 0)
            {
                app.Attack_Target = (sbyte)idx;
            }

            if ((app.btl_pha == 7) || (app.btl_pha == KEY_DIR_9) || (app.btl_pha == 6) || (app.btl_pha == 2))
            {
                // With text bits 0x00002000 and 0x01000000 clear, this sets SYS_KEY_BUTTON_OFF in
                // btl_moji_flg and sets moji_time to 1. Phase KEY_DIR_9 and any nonzero mode skip
                // this.
                if (((app.btl_moji_flg & (0x00002000 | 0x01000000)) == 0) && (app.btl_pha != KEY_DIR_9) && (mode == 0))
                {
                    app.btl_moji_flg |= SYS_KEY_BUTTON_OFF;
                    app.moji_time = 1;
                }

                // Party markers sit btl_chr_height plus 35 above the point from pos_y_get.
                if (idx < app.btl_ply_max)
                {
                    y = y - app.btl_chr_height[idx] - 35;
                }
                else
                {
                    // Enemy markers start at the sprite's left edge. That is half the width scaled
                    // by the emy_draw_rate_get percentage, plus the scroll and per-image offsets,
                    // lifted by the z offset times 90. Adding (width + r) / 2 centres the marker:
                    // with rate 100, width 80 and r 0, x ends at btl_chr_down_x plus the scroll
                    // and column 0 offsets.
                    x = app.btl_chr_down_x[idx] - (app.btl_chr_width[idx] >> 1) * emy_draw_rate_get(app, idx) / 100 +
                        shared_data.btl_scr_ofs_x + btl_mon_tap_aera_ofs_tbl[app.btl_chr_img_no[idx]][0];
                    y = app.btl_chr_down_y[idx] - app.btl_chr_height[idx] * emy_draw_rate_get(app, idx) / 100 +
                        btl_mon_tap_aera_ofs_tbl[app.btl_chr_img_no[idx]][1];
                    r = btl_mon_tap_aera_ofs_tbl[app.btl_chr_img_no[idx]][2];
                    y = y - (int)(app.btl_chr_pos_ofsz[idx] * 90f);

                    if ((app.btl_chr_flg2[idx] & 0x00400000) != 0)
                    {
                        y = y + btl_mon_tap_aera_ofs_tbl[app.btl_chr_img_no[idx]][4];
                    }

                    x = x + (app.btl_chr_width[idx] + r) / 2;
                    // The marker is placed 25 above that point.
                    y = y - 11 - 10 - 4;
                }

                // y is clamped to at least 93; the marker is then drawn 18 left of x, with curTim2
                // added to y.
                if (y < 93)
                {
                    y = 93;
                }

                draw_ptn_sub(app, 177, x - 18, y + app.curTim2, 100, 100, 0);
            }

            // brightness stays 1, so the base colour returns, which undoes the half-RGB dimming
            // from btl_pha_com_sel_emy_set.
            g3d_col_set_chr(
                app,
                app.btl_chr_area[idx],
                app.btl_chr_col[idx, 0] * brightness,
                app.btl_chr_col[idx, 1] * brightness,
                app.btl_chr_col[idx, 2] * brightness,
                app.btl_chr_alpha_now[idx],
                0);
        }

        set_draw_ofs(screen_ofx, screen_ofy);
    }

    /// <summary>
    /// Draws one enemy's gauge block at (x, y). It shows an element icon, a level icon, an HP gauge
    /// of num over num_max, and, when btl_chr_flg3 bit 0x00010000 is set, an extra bar filled from
    /// btl_tame_hp_write over btl_tame_hp_max. A negative x is first clamped to 0.
    /// </summary>
    private void stat_emy_hp_draw(GameLib app, int num, int num_max, int zoku, int x, int y, int idx)
    {
        int ofsx;
        int gaugeSizeX = 25;
        int opacity = 100;
        int scale = 100;

        ofsx = 12 + 12;

        if (x < 0)
        {
            x = 0;
        }

        // The element icon is pattern 75 + zoku - 1 at scale 50 (24 + 13 + 13). With zoku 0 no
        // icon is drawn and gaugeSizeX drops to 0, so the level icon is not moved 25 to the left.
        if (zoku != 0)
        {
            draw_ptn_sub(app, 75 + zoku - 1, x, y - 4, 24 + 13 + 13, 24 + 13 + 13, 0);
        }
        else
        {
            gaugeSizeX = 0;
        }

        // The level icon uses the difference between btl_chr_lv and column 3 of monster_dat_tbl: a
        // difference of 1 draws pattern 324, and 2 draws 325.
        if (app.btl_chr_lv[idx] - app.monster_dat_tbl[idx - app.btl_ply_max][3] != 0)
        {
            draw_ptn_sub(app, 324 + app.btl_chr_lv[idx] - app.monster_dat_tbl[idx - app.btl_ply_max][3] - 1, x - gaugeSizeX, y - 4, 100, 100, 0);
        }

        stat_gage_draw_sub(app, num, num_max, x + ofsx, y + 3, 0, opacity, scale);

        // Everything after the HP gauge is placed 24 to the right of and 12 above the given point.
        x += ofsx;
        y -= (12 + 12) / 2;

        if ((app.btl_chr_flg3[idx] & 0x00010000) != 0)
        {
            draw_ptn_sub(app, 20, x, y, 100, 100, 0);
            draw_ptn_sub(app, 24, x + 20, y, 277, 100, 0);
            draw_ptn_sub(app, 26, x + 90 - 20, y, 100, 100, 0);

            // Fill width is out of 84, computed in long so that 84 times a large value cannot
            // overflow int. A full bar is forced to 84, and any nonzero value to at least 2. For
            // example, 50 of 200 gives 21, drawn at scale 100 * 21 / 32 = 65.
            ofsx = (int)(84L * app.btl_tame_hp_write[idx - app.btl_ply_max] / app.btl_tame_hp_max[idx - app.btl_ply_max]);

            if (app.btl_tame_hp_write[idx - app.btl_ply_max] == app.btl_tame_hp_max[idx - app.btl_ply_max])
            {
                ofsx = 84;
            }
            else if ((app.btl_tame_hp_write[idx - app.btl_ply_max] != 0) && (ofsx < 2))
            {
                ofsx = 2;
            }

            draw_ptn_sub(app, 21, x + 3, y + 2, 100 * ofsx / 32, 100, 0);
        }
    }

    /// <summary>
    /// Places an enemy's gauge block and status icons over its sprite, from the same anchor as the
    /// enemy marker in tag_area_draw.
    /// </summary>
    private void emy_hp_bar_draw(GameLib app, int idx)
    {
        int x;
        int y;
        int r;
        int ofsx;
        float size_x, size_y;

        x = app.btl_chr_down_x[idx] - (app.btl_chr_width[idx] >> 1) * emy_draw_rate_get(app, idx) / 100 +
            shared_data.btl_scr_ofs_x + btl_mon_tap_aera_ofs_tbl[app.btl_chr_img_no[idx]][0];
        y = app.btl_chr_down_y[idx] - app.btl_chr_height[idx] * emy_draw_rate_get(app, idx) / 100 +
            btl_mon_tap_aera_ofs_tbl[app.btl_chr_img_no[idx]][1];
        r = btl_mon_tap_aera_ofs_tbl[app.btl_chr_img_no[idx]][2];
        size_x = btl_mon_def_size_get(app, idx - app.btl_ply_max, 0) * -1f;
        size_y = btl_mon_def_size_get(app, idx - app.btl_ply_max, 1);

        // At or above the negated default size from btl_mon_def_size_get, only the z offset lifts
        // the bar, which spans width + r. Below it, x and y shift by half the extra size given by
        // the scale difference, and the span grows by the same ratio. Only this branch adds the
        // column 4 offset for bit 0x00400000.
        if (app.btl_chr_scale[idx, 0] >= size_x)
        {
            y -= (int)(app.btl_chr_pos_ofsz[idx] * 90f);
            ofsx = app.btl_chr_width[idx] + r;
        }
        else
        {
            if ((app.btl_chr_flg2[idx] & 0x00400000) != 0)
            {
                y = y + btl_mon_tap_aera_ofs_tbl[app.btl_chr_img_no[idx]][4];
            }
            x -= (int)((app.btl_chr_scale[idx, 0] - size_x) * app.btl_chr_width[idx]) / 2;
            y -= (int)((app.btl_chr_scale[idx, 1] - size_y) * app.btl_chr_height[idx]) / 2 + (int)(app.btl_chr_pos_ofsz[idx] * 90f);
            ofsx = app.btl_chr_width[idx] + r + (int)((app.btl_chr_scale[idx, 0] - size_x) * (app.btl_chr_width[idx] + r));
        }

        // x moves 46 left of the span's centre; btl_stat_ptn_draw later gets x + 46, back on the
        // centre line, and 20 lower. y is clamped to at least 115.
        x = x + ofsx / 2 - 23 - 23;

        if (y < 115)
        {
            y = 115;
        }

        // With flg2 bit 0x00200000 or flg bit 0x00020000 set, the gauge shows 0 instead of
        // btl_chr_hp_write. The 0x00020000 bit also makes fast_area_tag_get skip the enemy.
        if (((app.btl_chr_flg2[idx] & 0x00200000) != 0) || ((app.btl_chr_flg[idx] & 0x00020000) != 0))
        {
            stat_emy_hp_draw(app, 0, app.btl_chr_hp_max[idx], app.btl_mst_zoku[idx - app.btl_ply_max], x, y, idx);
        }
        else
        {
            stat_emy_hp_draw(app, app.btl_chr_hp_write[idx], app.btl_chr_hp_max[idx], app.btl_mst_zoku[idx - app.btl_ply_max], x, y, idx);
        }

        btl_stat_ptn_draw(app, idx, x + 46, y + 20, app.btl_chr_stat[idx]);
    }

    private void cha_btl_trans_obj_reset(GameLib app, int chr)
    {

    }

    /// <summary>
    /// Returns 1 when flg2 bit 0x00000100 or 0x00000800 is set, when konran_bousou_flg is true, or
    /// when soubi_kouka_chk(app, idx, KEY_DIR_8) is nonzero; otherwise returns 0.
    /// </summary>
    private int berserker_chk(GameLib app, int idx)
    {
        int ret = 0;

        if (((app.btl_chr_flg2[idx] & (0x00000100 | 0x00000800)) != 0) || app.konran_bousou_flg ||
            (soubi_kouka_chk(app, idx, KEY_DIR_8) != 0))
        {
            ret = 1;
        }

        return ret;
    }

    private int supporter_chk(GameLib app, int idx)
    {
        int ret = 0;
        
        return ret;
    }

    /// <summary>
    /// Arms the countdown. The cast to byte keeps only the low 8 bits, so 256 becomes 0 and nothing
    /// is pending.
    /// </summary>
    private void ran_critical_flash_req(GameLib app, int wait)
    {
        app.ran_critical_flash_wait = (byte)wait;
    }

    /// <summary>
    /// Each call counts one step while a wait is pending. The call that reaches 0 sets
    /// SYS_KEY_BUTTON_OFF in other_flg and a vibration of 3; with a wait of 3, that is the third
    /// call. Later calls do nothing until a new request.
    /// </summary>
    private void ran_critical_flash_chk(GameLib app)
    {
        if (app.ran_critical_flash_wait != 0)
        {
            app.ran_critical_flash_wait--;

            if (app.ran_critical_flash_wait == 0)
            {
                app.other_flg |= SYS_KEY_BUTTON_OFF;
                vib_time_set(app, 3);
            }
        }
    }

}

/*
 * Handles gameSystem's item inventory and its screen-transition effects. item_chk adds, removes or
 * tests an item against counts reached through item_get and item_set. It also writes the item's
 * name and packed kind into script variables and leaves a 0/1/2 level in scr_flg[2]. efe_set
 * starts an effect in the primary slot or, while a blocking effect runs, in a second fade slot.
 * disp_efe_ctrl advances both slots and efe_draw paints them; the fade slot is swapped into the
 * primary fields for each call and swapped back afterwards.
 */
using UnityEngine;

using RdStd = gameSystem;

public partial class gameSystem
{



    //システム
    int[] col_tbl = {	// 0xRRGGBB: 0 = 通常の文字, 1..9 = 強調, 15 = ボイス中
        0xffffff, 0xff4040, 0x40ff40, 0x4080ff, 0xffff00, 0xff80ff, 0x40ffff, 0xff8000,
        0xc0c0c0, 0x808080, 0x000000, 0xffffff, 0xffffff, 0xffffff, 0xffffff, 0xa0e0ff,
    };

    short[] item_base_tbl = { 0, 80, 140, 190, 220, 285 };	//種類ごとの先頭アイテム番号: 道具, 武器, 防具, 装飾品, 大事なもの, (終わり)

    /// <summary>
    /// flg selects the job: 1 and 4 add app.item_chk_cnt of the item, 0 removes that many, and 2
    /// and 3 only test. The same status tail runs for every mode. Returns 0 when none is held
    /// afterwards, or in test modes when too few are held; otherwise 1. Weapons 80..139 are judged
    /// by the whole weapon stock, not per number.
    /// </summary>
    private int item_chk(GameLib app, int num, int flg)
    {
        int i;
        int item_cnt = -1;
        int item_num = num;
        int max;
        int ret_flg = 1;
        int have_sum = 0;
        int sc_sum = 0;
        // Stack cap per item number: adds and removes clamp the stored count to it, and a count at
        // it reports status 2.
        int _const = 99;
            short[] bw_tmp = new short[8];
                            short[] bw_tmp2 = new short[10];

        max = 720;
        if (flg == 1 || flg == 4)
        {
            // In add modes an item number of 0 means take it from script variable 463, which is
            // cleared so a later call does not reuse it.
            if (num == 0)
            {
                num = app.scr_hensu[463];
                item_num = num;
                app.scr_hensu[463] = 0;
            }
        }

        _const = 99;
        if (num >= 220)
        {
            max = 600;
            num = num - 220;

        }
        if (flg == 1 || flg == 4)
        {
            // A count of 0 or less skips the add, but the name and status work below still runs.
            if (app.item_chk_cnt > 0)
            {
                // Tools (below 80) and key items (220 up) go into the held-item list when none is
                // held yet or have_item_list_chk returns 0; equipment is not listed here.
                if ((item_get(app, item_num) == 0) || (have_item_list_chk(app, item_num) == 0))
                {
                    if ((item_num < 80) || (item_num >= 220))
                    {
                        have_item_list_add(app, item_num);
                    }
                }

                // Each weapon is stored as its own stock entry, so units are added one by one
                // after trimming to the free space: 3 asked with 28 of 30 held gives add_num 2. If
                // no space is left the loop does not run.
                if ((item_num >= 80) && (item_num < 140))
                {
                    int add_num = app.item_chk_cnt;

                    if ((get_have_wep_num(app) + add_num) > get_now_wep_have_max(app))
                    {
                        add_num = get_now_wep_have_max(app) - get_have_wep_num(app);
                    }

                    // The parameters are saved and restored before each add, so every piece gets
                    // the same values even if add_have_wep_item changes tbox_wep_param.
                    for (i = 0; i < app.tbox_wep_param.Length; i++)
                    {
                        bw_tmp2[i] = app.tbox_wep_param[i];
                    }
                    for (int ii = 0; ii < add_num; ii++)
                    {
                        for (i = 0; i < 8; i++)
                        {
                            bw_tmp[i] = 0;
                        }
                        for (i = 0; i < app.tbox_wep_param.Length; i++)
                        {
                            app.tbox_wep_param[i] = bw_tmp2[i];
                        }
                        if (app.tbox_wep_param[0] != 0)
                        {
                            for (i = 0; i < 8; i++)
                            {
                                bw_tmp[i] = app.tbox_wep_param[2 + i];
                            }
                        }
                        // A nonzero first entry marks supplied parameters and entries 1..9 are
                        // passed on; otherwise the weapon is added with an empty list.
                        if (app.tbox_wep_param[0] != 0)
                        {
                            item_cnt = add_have_wep_item(app, item_num, 0, new short[]
                                                                        {
                                        app.tbox_wep_param[1]
                                        , app.tbox_wep_param[2]
                                        , app.tbox_wep_param[3]
                                        , app.tbox_wep_param[4]
                                        , app.tbox_wep_param[5]
                                        , app.tbox_wep_param[6]
                                        , app.tbox_wep_param[7]
                                        , app.tbox_wep_param[8]
                                        , app.tbox_wep_param[9]
                                    });
                        }
                        else
                        {
                            item_cnt = add_have_wep_item(app, item_num, 0, new short[] { });
                        }
                    }
                    // Clearing the marker makes later adds start without parameters. tbox_wep_idx
                    // becomes the last slot returned plus one, or 0 when nothing was added because
                    // item_cnt stayed -1.
                    app.tbox_wep_param[0] = 0;

                    app.tbox_wep_idx = (short)(item_cnt + 1);
                }
                else
                {
                    // Other kinds add to the stored count with the cap: holding 95 and adding 10
                    // stores 99.
                    int item_sum = item_get(app, item_num) + app.item_chk_cnt;
                    if (item_sum > _const)
                    {
                        item_sum = _const;
                    }
                    item_set(app, item_num, item_sum);
                }
            }
        }
        else if (flg == 0)
        {
            // Removal skips weapons; the condition reduces to a positive count on a non-weapon
            // number.
            if ((app.item_chk_cnt > 0)
                && (!((app.item_chk_cnt > 0) && (item_num >= 80) && (item_num < 140))))
            {
                // Reaching zero or below stores 0 and, for tools and key items, also calls
                // have_item_list_reset.
                int item_sum = item_get(app, item_num) - app.item_chk_cnt;
                if (item_sum <= 0)
                {
                    item_set(app, item_num, 0);
                    if ((item_num < 80) || (item_num >= 220))
                    {
                        have_item_list_reset(app);
                    }
                }
                else
                {
                    if (item_sum > _const)
                    {
                        item_sum = _const;
                    }
                    item_set(app, item_num, item_sum);
                }
            }
        }

        // Test modes 2 and 3 leave the message buffers alone. The other modes put the item's name
        // into code_put_work_str[0] and its packed kind and offset into scr_hensu[449].
        if ((flg != 2) && (flg != 3))
        {
            app.chrMakChk = true;
            if ((item_num >= 80) && (item_num < 140))
            {
                // A weapon's name comes from the stock slot just added, so a weapon remove or an
                // add with no space leaves code_put_work_str[0] as it was.
                if (item_cnt >= 0)
                {
                    app.code_put_work_str[0] = get_have_wep_name_code(app, item_cnt, 1);
                }
            }
            else
            {
                // The japan flag picks between the two name tables, both indexed by the raw item
                // number.
                if (japan)
                {
                    app.code_put_work_str[0] = item_nam_tbl[item_num];
                }
                else
                {
                    app.code_put_work_str[0] = e_item_nam_tbl[item_num];
                }
            }
            // Finds the first base above the item; the kind is the entry before it. Only five
            // bases are compared, so numbers from 220 up, including 285 and above, end with i = 5
            // and kind 4.
            for (i = 0; i < 5; i++)
            {
                if (item_num < item_base_tbl[i])
                {
                    break;
                }
            }
            // Kind goes in the high byte and the offset within the kind in the low byte. Item 150
            // stops at base 190 (i = 3), giving (2 << 8) | 10 = 522.
            app.scr_hensu[449] = (short)(((i - 1) << 8) | (item_num - item_base_tbl[i - 1]));
        }

        // Status tail: sc_sum is 2 when full, 1 when some are held and 0 when none are. For
        // weapons, full means the whole stock has reached get_now_wep_have_max.
        if ((item_num >= 80) && (item_num < 140))
        {
            int ws = get_have_wep_num(app);
            if (ws >= get_now_wep_have_max(app))
            {
                sc_sum = 2;
            }
            else if (ws > 0)
            {
                sc_sum = 1;
            }
            else
            {
                ret_flg = 0;
            }
            have_sum = ws;
            // Both test modes fail when fewer weapons are held in total than item_chk_cnt.
            if ((flg == 2) || (flg == 3))
            {
                if (have_sum < app.item_chk_cnt)
                {
                    ret_flg = 0;
                }
            }
        }
        else
        {
            if (item_get(app, item_num) >= _const)
            {
                sc_sum = 2;
            }
            else if (item_get(app, item_num) > 0)
            {
                sc_sum = 1;
            }
            else
            {
                ret_flg = 0;
            }
            have_sum = item_get(app, item_num);
            // Mode 2 fails when fewer than item_chk_cnt are held. Mode 3 does not fail on count
            // but reports full when adding item_chk_cnt would pass 99: 97 held and 5 asked gives
            // sc_sum 2.
            if ((flg == 2) && (have_sum < app.item_chk_cnt))
            {
                ret_flg = 0;
            }
            else if ((flg == 3) && (item_get(app, item_num) + app.item_chk_cnt > _const))
            {
                sc_sum = 2;
            }
        }
        app.scr_flg[2] = (sbyte)(sc_sum);
        // item_chk_cnt drops back to 1 after every call, so a caller must set it again before each
        // multi-unit call.
        app.item_chk_cnt = 1;
        return ret_flg;
    }
    /// <summary>
    /// Writes only the low byte of dat into the same scr_flg box slot that item_set and item_get
    /// use: 600 + (num - 220) from 220 up, else 720 + num. The second index that bdat_set2 receives
    /// is not written here.
    /// </summary>
    private void item_dat_set2(GameLib app, int num, int dat)
    {
        int rw;

        if (num >= 220)
        {
            rw = 600 + (num - 220);
        }
        else
        {
            rw = 720 + num;
        }
        app.scr_flg[rw] = (sbyte)(dat & 0xff);
    }
    /// <summary>
    /// Maps an item number to a box index in scr_flg plus a second index passed along to bdat_set2.
    /// Item 5 gives 725 and 2065; item 230 gives 610 and 2010. item_add and item_get repeat this
    /// mapping, so all three must change together.
    /// </summary>
    private void item_set(GameLib app, int item_no, int num)
    {
        int idx_num, idx_box;

        if (item_no < 220)
        {
            idx_num = item_no;
            idx_box = 720 + idx_num;
            idx_num += 2060;
        }
        else
        {
            idx_num = item_no - 220;
            idx_box = 600 + idx_num;
            idx_num += 2000;
        }
        bdat_set2(app, app.scr_flg, idx_box, idx_num, num);
    }
    /// <summary>
    /// Reads the current value through bdat_get2 and writes the sum back; unlike item_chk, no cap
    /// at 99 is applied.
    /// </summary>
    private void item_add(GameLib app, int item_no, int num)
    {
        int idx_num, idx_box;

        if (item_no < 220)
        {
            idx_num = item_no;
            idx_box = 720 + idx_num;
            idx_num += 2060;
        }
        else
        {
            idx_num = item_no - 220;
            idx_box = 600 + idx_num;
            idx_num += 2000;
        }

        num = bdat_get2(app, app.scr_flg, idx_box, idx_num) + num;

        bdat_set2(app, app.scr_flg, idx_box, idx_num, num);
    }
    /// <summary>
    /// Returns what bdat_get2 yields for the mapped slots; item_chk treats it as the held count.
    /// </summary>
    private int item_get(GameLib app, int item_no)
    {
        int idx_num, idx_box;
        if (item_no < 220)
        {
            idx_num = item_no;
            idx_box = 720 + idx_num;
            idx_num += 2060;
        }
        else
        {
            idx_num = item_no - 220;
            idx_box = 600 + idx_num;
            idx_num += 2000;
        }
        return bdat_get2(app, app.scr_flg, idx_box, idx_num);
    }




    /// <summary>
    /// Returns the group of the first bound above the number: 100 gives 1, 200 gives 2 and 250
    /// gives 4. Group 3 never comes out, 190..219 share group 2 with 140..189, and numbers of 309
    /// and up keep the default 0.
    /// </summary>
    int get_item_group(GameLib app, int item_no)
    {
        int i, ret = 0;
        int[,] item_group_tbl = { { 0, 80 }, { 1, 140 }, { 2, 220 }, { 4, 300 + 9 } };

        for (i = 0; i < item_group_tbl.GetLength(0); i++)
        {
            if (item_no < item_group_tbl[i, 1])
            {
                ret = item_group_tbl[i, 0];
                break;
            }
        }
        return ret;
    }

    /// <summary>
    /// The gauge in scr_hensu[554] moves only while scr_hensu[1] is at least 90, and is clamped to
    /// 0..100 after the add. For example, 95 plus 10 stores 100.
    /// </summary>
    private void tr_gauge_add(GameLib app, int add, int idx, int mode = 0)
    {
        if (app.scr_hensu[1] >= 90)
        {
            app.scr_hensu[554] += (short)add;
            if (app.scr_hensu[554] > 100)
            {
                app.scr_hensu[554] = 100;
            }
            else if (app.scr_hensu[554] < 0)
            {
                app.scr_hensu[554] = 0;
            }

        }
    }

    /// <summary>
    /// Sends the item to a check by range: up to 139 compares the weapon slot, 140..189 the armor
    /// slot, and higher numbers go to ace_soubi_chk. Returns that check's count, which is 0 or 1
    /// for the first two.
    /// </summary>
    private int chr_soubi_chk(GameLib app, int idx, int item_no)
    {
        int ret = 0;
        if (item_no < 140)
        {
            ret = chr_wep_chk(app, idx, item_no);
        }
        else if (item_no < 190)
        {
            ret = chr_amr_chk(app, idx, item_no);
        }
        else
        {
            ret = ace_soubi_chk(app, idx, item_no);
        }
        return ret;
    }

    private int chr_wep_chk(GameLib app, int idx, int wep_no)
    {
        int chk_idx;
        int ret = 0;

        // Outside battle any idx is checked; in battle only indices below btl_ply_max are checked
        // and the rest return 0.
        if (!app.battle_flg || (idx < app.btl_ply_max))
        {
            // The character number comes from scr_hensu[1211 + btl_tidx_get2(idx)], and that
            // character's weapon number sits at 675 plus it.
            chk_idx = 675 + app.scr_hensu[1211 + btl_tidx_get2(app, idx)];
            if (app.scr_hensu[chk_idx] == wep_no)
            {
                ret++;
            }
        }
        return ret;
    }
    private int chr_amr_chk(GameLib app, int idx, int amr_no)
    {
        int chk_idx;
        int ret = 0;

        if (!app.battle_flg || (idx < app.btl_ply_max))
        {
            // Same lookup as chr_wep_chk, with armor numbers kept from 683 on.
            chk_idx = 683 + app.scr_hensu[1211 + btl_tidx_get2(app, idx)];
            if (app.scr_hensu[chk_idx] == amr_no)
            {
                ret++;
            }
        }
        return ret;
    }

    /// <summary>
    /// Starts effect type flg. time is doubled before storing, and spd and bg mean different things
    /// per type: speed, colour index, bar height, window edge or zoom target.
    /// </summary>
    private void efe_set(GameLib app, int flg, int time, int spd, int bg, int key_wait)
    {
time *= 2;

        // For these types spd and bg are the left and top edges of a window. 9999 picks 480 and
        // 320; 9998 uses the followed character's position minus the scroll origin.
        if (flg == KEY_DIR_SC_UP || flg == 11)
        {
            if (spd == 9999)
            {
                spd = 480;
            }
            else if (spd == 9998)
            {
                spd = app.gchr_x[app.v2_scr_chr] - app.scr_now_x;
            }
            if (bg == 9999)
            {
                bg = 320;
            }
            else if (bg == 9998)
            {
                bg = app.gchr_y[app.v2_scr_chr] - app.scr_now_y;
            }
        }

        // A new effect goes to the fade slot while a primary effect runs whose flag lacks bit 0x80
        // and is not one of the four listed types. The slot keeps only the flag, the times and
        // next_bg; spd, key_wait and the per-type setup below are not applied to it.
        if ((app.efe_draw_flg != 0)
            && ((app.efe_draw_flg & 0x80) == 0) 
            && (app.efe_draw_flg != KEY_DIR_1) 
            && (app.efe_draw_flg != KEY_DIR_SC_DN) 
            && (app.efe_draw_flg != KEY_DIR_2)
            && (app.efe_draw_flg != 14))
        {
            app.efe_fade_draw_flg = flg;
            app.efe_fade_draw_st_time = app.efe_fade_draw_time = time;
            app.efe_fade_draw_next_bg = bg;
        }
        else
        {
            app.efe_draw_flg = flg;
            app.efe_draw_st_time = app.efe_draw_time = time;
            app.efe_draw_spd = spd;
            app.efe_draw_next_bg = bg;
            // A bg of 9 is replaced by script variable 1251.
            if (bg == 9)
            {
                app.efe_draw_next_bg = app.scr_hensu[1251];
            }
            app.efe_draw_key_wait = key_wait;

            // Each of the KEY_DIR_18 rows gets a random start left of the screen. Its speed is
            // scaled by KEY_DIR_18 so that start + steps * speed / KEY_DIR_18 reaches about 1048
            // (1323 - 275) when time has run out.
            if ((flg == 5) || (flg == 4))
            {
                for (int i = 0; i < KEY_DIR_18; i++)
                {
                    app.efe_draw_slide_x[i] = (short)(-(KEY_DIR_26 + ((srnd(app) % KEY_DIR_16) * 5)));
                    app.efe_draw_slide_spd[i] = (short)((1323 - 275 - app.efe_draw_slide_x[i]) * KEY_DIR_18 / time);
                }
            }
            else if ((flg == KEY_DIR_6) || (flg == KEY_DIR_5))
            {
                // Rows below KEY_DIR_2 start 8 px further left each; the rest start at -128 and
                // step 8 px right. All rows share the speed 1440 / time.
                for (int i = 0; i < KEY_DIR_2; i++)
                {
                    app.efe_draw_slide_x[i] = (short)(-(8 * (i)));
                    app.efe_draw_slide_spd[i] = (short)(1440 / time);
                }
                for (int i = KEY_DIR_2; i < KEY_DIR_18; i++)
                {
                    app.efe_draw_slide_x[i] = (short)(-128 + (8 * (i - KEY_DIR_2)));
                    app.efe_draw_slide_spd[i] = (short)(1440 / time);
                }
            }

            else if (flg == KEY_DIR_SC_UP || flg == 11)
            {
                // These types keep their data only in efe_para_fix, so spd and next_bg are
                // cleared. time is raised to at least 1 for the divisions below.
                app.efe_draw_spd = app.efe_draw_next_bg = 0;

                if (time <= 0)
                {
                    time = 1;
                }

                // Per-step growth of each bar, shifted left by KEY_DIR_SC_UP: [0] top from bg, [1]
                // bottom with the rest of the height, [2] left from spd, [3] right. efe_draw_sub
                // multiplies by the step count and divides by 4096, so this shift and that divisor
                // set the scale together.
                app.efe_para_fix[0] = (bg << KEY_DIR_SC_UP) / time;
                // With a vertical screen offset the bottom bar is measured against screen_height
                // past the offset; otherwise it uses the 640-high frame. The width below follows
                // the same rule with 960.
                if (screen_ofy != 0)
                {
                    app.efe_para_fix[1] = ((screen_height - (bg + screen_ofy)) << KEY_DIR_SC_UP) / time;
                }
                else
                {
                    app.efe_para_fix[1] = ((640 - bg) << KEY_DIR_SC_UP) / time;
                }

                app.efe_para_fix[2] = (spd << KEY_DIR_SC_UP) / time;
                if (screen_ofx != 0)
                {
                    app.efe_para_fix[3] = ((screen_width - (spd + screen_ofx)) << KEY_DIR_SC_UP) / time;
                }
                else
                {
                    app.efe_para_fix[3] = ((960 - spd) << KEY_DIR_SC_UP) / time;
                }
            }
            else if (flg == KEY_DIR_7)
            {
                // next_bg holds the per-step change from the current layer_zoom[1] to spd / 100 in
                // 16.16 fixed point, and efe_para_fix[0] holds the start. Going from 1.0 to spd
                // 150 over time 20 gives 1638 per step, ending near 1.4999.
                app.efe_draw_next_bg = (int)(((spd / 100f) - layer_zoom[1]) * (1 << 16) / time);
                app.efe_para_fix[0] = (int)(layer_zoom[1] * (1 << 16));
            }
        }
    }

    /// <summary>
    /// Draws the fade slot by swapping its flag, times and next_bg into the primary fields, calling
    /// efe_draw_sub and swapping back. While it draws, efe_draw_spd, the slide arrays and
    /// efe_para_fix still hold the primary's values.
    /// </summary>
    private void efe_fade(GameLib app)
    {
        if (app.efe_fade_draw_flg != 0)
        {
            int bw = app.efe_draw_flg;
            int bw2, bw3, bw4;
            int bw5;

            bw5 = app.efe_draw_flg = app.efe_fade_draw_flg;
            bw2 = app.efe_draw_st_time;
            bw3 = app.efe_draw_time;
            bw4 = app.efe_draw_next_bg;
            app.efe_draw_st_time = app.efe_fade_draw_st_time;
            app.efe_draw_time = app.efe_fade_draw_time;
            app.efe_draw_next_bg = app.efe_fade_draw_next_bg;
            efe_draw_sub(app);
            int bw6;
            if (app.efe_draw_flg == KEY_DIR_1 || app.efe_draw_flg == KEY_DIR_SC_DN)
            {
                bw6 = 255 / app.efe_draw_st_time * app.efe_draw_time;
            }
            else
            {
                bw6 = app.efe_draw_st_time - app.efe_draw_time;
                bw6 = 255 / app.efe_draw_st_time * bw6;
                if (bw6 > 255)
                {
                    bw6 = 255;
                }
            }
            // The slot's values are stored back, and the slot is dropped once its flag carries bit
            // 0x80, before the primary fields are restored.
            app.efe_fade_draw_next_bg = app.efe_draw_next_bg;
            app.efe_fade_draw_st_time = app.efe_draw_st_time;
            app.efe_fade_draw_time = app.efe_draw_time;
            app.efe_fade_draw_flg = app.efe_draw_flg;
            if ((app.efe_fade_draw_flg & 0x80) != 0)
            {
                app.efe_fade_draw_flg = 0;
            }
            app.efe_draw_flg = bw;
            app.efe_draw_next_bg = bw4;
            app.efe_draw_st_time = bw2;
            app.efe_draw_time = bw3;
        }
    }

    /// <summary>
    /// The primary effect is painted first and the fade slot over it.
    /// </summary>
    private void efe_draw(GameLib app)
    {
        if (app.efe_draw_flg != 0)
        {
            efe_draw_sub(app);
        }
        if (app.efe_fade_draw_flg != 0)
        {
            efe_fade(app);
        }
    }

    /// <summary>
    /// Paints one frame of the effect in efe_draw_flg. Progress is read as efe_draw_st_time -
    /// efe_draw_time (elapsed steps) or as efe_draw_time alone (remaining steps). Types that divide
    /// by efe_draw_st_time need it nonzero.
    /// </summary>
    private void efe_draw_sub(GameLib app)
    {
        int i, ii, bw;
        const int MAC_WID = 960;
        int efe_ofx = 0;
        int efe_ofy = 0;

        int efe_tbl_idx;

        int efe_wid = MAC_WID;
        int efe_height = 640;

        // With a screen offset, painting starts at minus the offset and spans the full screen size
        // so the margins are covered too; otherwise the 960 by 640 frame is used.
        if (screen_ofx != 0)
        {
            efe_ofx = -screen_ofx;
            efe_wid = screen_width;
        }
        if (screen_ofy != 0)
        {
            efe_ofy = -screen_ofy;
            efe_height = screen_height;
        }

        switch (app.efe_draw_flg)
        {
            case 10:
                break;
            // Flash: fills with col_tbl[next_bg] while (time / 2) mod (2 * spd) is 0 or 1. With
            // spd 3 that is two of every six values of time / 2.
            case 1:
                if (app.efe_draw_time / 2 % (app.efe_draw_spd * 2) < 2)
                {
                    __setColor(app, col_tbl[app.efe_draw_next_bg]);
                    _fillRect(efe_ofx, efe_ofy, efe_wid, screen_height);
                }
                app.map_rewrite_flg = 1;
                break;
            // Black top and bottom bars shrink from half the height to 0. With height 640, st 20
            // and 5 steps elapsed, each is 320 - 320 * 5 / 20 = 240. A nonzero next_bg fixes the
            // bar height instead.
            case 0x2:
                __setColor(app, 0);

                bw = efe_height / 2 - (efe_height / 2 * (app.efe_draw_st_time - app.efe_draw_time) / app.efe_draw_st_time);
                if (bw < 0)
                {
                    bw = 0;
                }
                if (app.efe_draw_next_bg != 0)
                {
                    bw = app.efe_draw_next_bg;
                }
                _fillRect(efe_ofx, efe_ofy, efe_wid, bw);
                _fillRect(efe_ofx, 640 + this.screen_ofy - bw, efe_wid, bw);
                app.map_rewrite_flg = 1;
                break;
            case 3:
                __setColor(app, 0);
                // The reverse: the bars grow from 1 to half the height plus 1, so the screen is
                // fully closed at the end.
                bw = efe_height / 2 * (app.efe_draw_st_time - app.efe_draw_time) / app.efe_draw_st_time + 1;
                if (bw < 0)
                {
                    bw = 0;
                }
                if (app.efe_draw_next_bg != 0)
                {
                    bw = app.efe_draw_next_bg;
                }
                _fillRect(efe_ofx, efe_ofy, efe_wid, bw);
                _fillRect(efe_ofx, 640 + this.screen_ofy - bw, efe_wid, bw);
                app.map_rewrite_flg = 1;

                break;
            // Each row, KEY_DIR_6 high, gets solid black from its start out to the leading edge
            // ii, plus a stepped tip at ii. The black sweeps right over the screen.
            case 5:
                for (i = 0; i < KEY_DIR_18; i++)
                {
                    __setColor(app, 0);

                    ii = (app.efe_draw_slide_x[i]) + 8 + (app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[i] / KEY_DIR_18;
                    _fillRect(efe_ofx + ii, i * KEY_DIR_6, 8, 2);
                    _fillRect(efe_ofx + ii, i * KEY_DIR_6 + 2, KEY_DIR_2, 3);
                    _fillRect(efe_ofx + ii, i * KEY_DIR_6 + 5, KEY_DIR_10, 3);
                    _fillRect(efe_ofx + ii, i * KEY_DIR_6 + 8, KEY_DIR_18, 4);
                    _fillRect(efe_ofx + ii, i * KEY_DIR_6 + KEY_DIR_SC_UP, KEY_DIR_10, 3);
                    _fillRect(efe_ofx + ii, i * KEY_DIR_6 + KEY_DIR_1, KEY_DIR_2, 3);
                    _fillRect(efe_ofx + ii, i * KEY_DIR_6 + KEY_DIR_4, 8, 2);

                    _fillRect(efe_ofx + app.efe_draw_slide_x[i], i * KEY_DIR_6, 8 + (app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[i] / KEY_DIR_18, KEY_DIR_6);
                }
                break;
            // Rows are 8 high, with black from the leading edge to the right side and a tip
            // pointing left, so the black moves right and uncovers the screen. The width is
            // clamped at 0 once ii passes efe_wid.
            case 4:
                for (i = 0; i < KEY_DIR_18; i++)
                {
                    __setColor(app, 0);

                    ii = (app.efe_draw_slide_x[i]) + (app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[i] / KEY_DIR_18;
                    _fillRect(efe_ofx + ii - 8, i * 8, 8, 1);
                    _fillRect(efe_ofx + ii - KEY_DIR_2, i * 8 + 1, KEY_DIR_2, 1);
                    _fillRect(efe_ofx + ii - KEY_DIR_10, i * 8 + 2, KEY_DIR_10, 1);
                    _fillRect(efe_ofx + ii - KEY_DIR_18, i * 8 + 3, KEY_DIR_18, 1);
                    _fillRect(efe_ofx + ii - KEY_DIR_10, i * 8 + 4, KEY_DIR_10, 1);
                    _fillRect(efe_ofx + ii - KEY_DIR_2, i * 8 + 5, KEY_DIR_2, 1);
                    _fillRect(efe_ofx + ii - 8, i * 8 + 6, 8, 1);

                    _fillRect(efe_ofx + ii, i * 8, (efe_wid - ii) < 0 ? 0 : (efe_wid - ii), 8);
                }
                break;
            case 6:
                __setColor(app, 0);

                // Strips come in from top and bottom. Strip i appears once i steps have elapsed
                // and grows by 2 per step up to KEY_DIR_6. At step 3, strips 0..3 are 7, 5, 3 and
                // 1 high before the cap, and all strips shift up by the steps, at most 14 px.
                ii = (screen_height + KEY_DIR_25) / KEY_DIR_26;
                for (i = 0; i < ii; i++)
                {
                    if ((1 + (app.efe_draw_st_time - app.efe_draw_time)) <= i)
                    {
                        break;
                    }

                    efe_tbl_idx = 1 + ((1 + (app.efe_draw_st_time - app.efe_draw_time) - i - 1) * 2);
                    if (efe_tbl_idx > KEY_DIR_6)
                    {
                        efe_tbl_idx = KEY_DIR_6;
                    }
                    bw = 1 + (app.efe_draw_st_time - app.efe_draw_time) - 1;
                    if (bw > 14)
                    {
                        bw = 14;
                    }
                    _fillRect(efe_ofx, -this.screen_ofy + 14 + (i * KEY_DIR_6) - bw, efe_wid, efe_tbl_idx);
                    _fillRect(efe_ofx, 640 + this.screen_ofy - 6 - (i * KEY_DIR_6) - bw, efe_wid, efe_tbl_idx);
                }
                break;
            // A black frame whose thickness falls from 120 to 0 with efe_draw_time: st 40 and time
            // 10 give 10 * (120 * 65536 / 40) / 65536 = 30. The side bars fill only between the
            // top and bottom bars.
            case 8:
                __setColor(app, 0);

                efe_tbl_idx = (app.efe_draw_time * (120 * (1 << 16) / app.efe_draw_st_time)) / (1 << 16);
                for (i = 0; i < 2; i++)
                {
                    _fillRect(efe_ofx, 0, efe_wid, efe_tbl_idx);
                    _fillRect(efe_ofx, 640 - efe_tbl_idx, efe_wid, efe_tbl_idx);
                }
                for (i = 0; i < 2; i++)
                {
                    _fillRect(efe_ofx, efe_tbl_idx, efe_tbl_idx, 640 - (efe_tbl_idx * 2));
                    _fillRect(efe_ofx + efe_wid - efe_tbl_idx, efe_tbl_idx, efe_tbl_idx, 640 - (efe_tbl_idx * 2));
                }
                app.map_rewrite_flg = 1;
                break;
            // The same frame, growing from 0 toward 120 with elapsed steps.
            case 9:
                __setColor(app, 0);

                efe_tbl_idx = ((app.efe_draw_st_time - app.efe_draw_time) * (120 * (1 << 16) / app.efe_draw_st_time)) / (1 << 16);
                for (i = 0; i < 2; i++)
                {
                    _fillRect(efe_ofx, 0, efe_wid, efe_tbl_idx);
                    _fillRect(efe_ofx, 640 - efe_tbl_idx, efe_wid, efe_tbl_idx);
                }
                for (i = 0; i < 2; i++)
                {
                    _fillRect(efe_ofx, efe_tbl_idx, efe_tbl_idx, 640 - (efe_tbl_idx * 2));
                    _fillRect(efe_ofx + efe_wid - efe_tbl_idx, efe_tbl_idx, efe_tbl_idx, 640 - (efe_tbl_idx * 2));
                }
                app.map_rewrite_flg = 1;
                break;
            // Window bars are sized from efe_set's four rates times a step count. Flags other than
            // KEY_DIR_SC_UP use remaining steps and KEY_DIR_SC_UP uses elapsed ones, plus one so
            // the first step already draws.
            case 12:
            case 11:
                __setColor(app, 0);

                bw = (app.efe_draw_flg != KEY_DIR_SC_UP) ? app.efe_draw_time : (app.efe_draw_st_time - app.efe_draw_time);
                bw++;
                ii = (int)((app.efe_para_fix[1] * bw / 4096f));
                efe_tbl_idx = (int)((app.efe_para_fix[3] * bw / 4096f));
                _fillRect(efe_ofx, efe_ofy, efe_wid, (int)(app.efe_para_fix[0] * bw / 4096f));
                _fillRect(efe_ofx, efe_height - ii, efe_wid, ii);
                _fillRect(efe_ofx, efe_ofy, (int)(app.efe_para_fix[2] * bw / 4096f), efe_height);
                _fillRect(efe_ofx + (efe_wid - efe_tbl_idx), efe_ofy, efe_tbl_idx, efe_height);
                break;
            // Black overlay with alpha: KEY_DIR_SC_DN uses the remaining time and the other type
            // the elapsed steps. 255 / st is taken first as an integer, so st 20 gives steps of 12
            // that top out at 240. alpha_mode is set only around the fill.
            case 14:
            case 13:
                if (app.efe_draw_flg == KEY_DIR_SC_DN)
                {
                    bw = 255 / app.efe_draw_st_time * app.efe_draw_time;
                }
                else
                {
                    ii = app.efe_draw_st_time - app.efe_draw_time;
                    bw = 255 / app.efe_draw_st_time * ii;
                    if (bw > 255)
                    {
                        bw = 255;
                    }
                }
                shared_data.alpha_mode = 2;
                // A nonzero next_bg limits the overlay to that height from the top.
                if (app.efe_draw_next_bg != 0)
                {
                    efe_height = app.efe_draw_next_bg;
                }
                fillRectRGB(efe_ofx, efe_ofy, efe_wid, efe_height, 0x00000000 | (bw & 0xff) << KEY_DIR_10, 0, 1);
                shared_data.alpha_mode = 0;
                break;
            // Same as the black overlay but white, with alpha_mode 1, and here KEY_DIR_1 is the
            // type that uses the remaining time.
            case 16:
            case 15:

                if (app.efe_draw_flg == KEY_DIR_1)
                {
                    bw = 255 / app.efe_draw_st_time * app.efe_draw_time;
                }
                else
                {
                    ii = app.efe_draw_st_time - app.efe_draw_time;
                    bw = 255 / app.efe_draw_st_time * ii;
                    if (bw > 255)
                    {
                        bw = 255;
                    }
                }
                shared_data.alpha_mode = 1;
                if (app.efe_draw_next_bg != 0)
                {
                    efe_height = app.efe_draw_next_bg;
                }
                fillRectRGB(efe_ofx, efe_ofy, efe_wid, efe_height, 0xffffff | (bw & 0xff) << KEY_DIR_10, 0, 1);
                shared_data.alpha_mode = 0;
                break;
            // Pulse: the angle runs from 0 toward 180, with 180 / st taken first as an integer.
            // sin_get of it times efe_draw_spd, divided by 1 << 16, gives an alpha that rises and
            // falls once.
            case 18:
            case 17:
                bw = 180 / app.efe_draw_st_time * (app.efe_draw_st_time - app.efe_draw_time);
                bw = app.efe_draw_spd * sin_get(bw) / (1 << 16);
                int bw2;
                if (app.efe_draw_flg == KEY_DIR_3)
                {
                    shared_data.alpha_mode = 2;
                    // The masks keep the low three bytes of next_bg as the colour, with the alpha
                    // above them; the other type always uses white.
                    bw2 = ((app.efe_draw_next_bg & 0xffffff) & 0xff)
                                                    | (((app.efe_draw_next_bg >> 8) & 0xffff) & 0xff) << 8
                                                    | (((app.efe_draw_next_bg >> (2 * 8)) & 0xffff) & 0xff) << (2 * 8)
                                                    | (bw & 0xff) << KEY_DIR_10;
                }
                else
                {
                    shared_data.alpha_mode = 1;
                    bw2 = 0xffffff
                                                    | (bw & 0xff) << KEY_DIR_10;
                }

                fillRectRGB(efe_ofx, efe_ofy, efe_wid, efe_height, bw2, 0, 1);
                shared_data.alpha_mode = 0;
                break;
            // Bars close in from both sides: even rows from the left and odd rows from the right.
            // Widths grow by efe_draw_slide_spd per step, counting one step at the start. Rows
            // from KEY_DIR_2 on are tapered the opposite way.
            case 20:

                __setColor(app, 0);
                for (i = 0; i < KEY_DIR_18; i += 2)
                {
                    if (i < KEY_DIR_2)
                    {
                        _fillRect(app.efe_draw_slide_x[i], efe_ofx +  i * KEY_DIR_6, (app.efe_draw_st_time - app.efe_draw_time + 1) * app.efe_draw_slide_spd[i] + 8, 7);
                        _fillRect(app.efe_draw_slide_x[i], efe_ofx +  i * KEY_DIR_6 + 7, (app.efe_draw_st_time - app.efe_draw_time + 1) * app.efe_draw_slide_spd[i] + 4, 7);
                        _fillRect(app.efe_draw_slide_x[i], efe_ofx +  i * KEY_DIR_6 + 14, (app.efe_draw_st_time - app.efe_draw_time + 1) * app.efe_draw_slide_spd[i], 6);
                    }
                    else
                    {
                         _fillRect(app.efe_draw_slide_x[i], efe_ofx +  i * KEY_DIR_6, (app.efe_draw_st_time - app.efe_draw_time + 1) * app.efe_draw_slide_spd[i], 6);
                        _fillRect(app.efe_draw_slide_x[i], efe_ofx +  i * KEY_DIR_6 + 6, (app.efe_draw_st_time - app.efe_draw_time + 1) * app.efe_draw_slide_spd[i] + 4, 7);
                        _fillRect(app.efe_draw_slide_x[i], efe_ofx +  i * KEY_DIR_6 + KEY_DIR_SC_DN, (app.efe_draw_st_time - app.efe_draw_time + 1) * app.efe_draw_slide_spd[i] + 8, 7);
                    }
                }
                for (i = 1; i < KEY_DIR_18; i += 2)
                {
                    if (i < KEY_DIR_2)
                    {
                        _fillRect(efe_ofx + efe_wid + app.efe_draw_slide_x[i] * -1 - (app.efe_draw_st_time - app.efe_draw_time + 1) * app.efe_draw_slide_spd[i] - 8, i * KEY_DIR_6, (app.efe_draw_st_time - app.efe_draw_time + 1) * app.efe_draw_slide_spd[i] + 8, 7);
                        _fillRect(efe_ofx + efe_wid + app.efe_draw_slide_x[i] * -1 - (app.efe_draw_st_time - app.efe_draw_time + 1) * app.efe_draw_slide_spd[i] - 4, i * KEY_DIR_6 + 7, (app.efe_draw_st_time - app.efe_draw_time + 1) * app.efe_draw_slide_spd[i] + 4, 7);
                        _fillRect(efe_ofx + efe_wid + app.efe_draw_slide_x[i] * -1 - (app.efe_draw_st_time - app.efe_draw_time + 1) * app.efe_draw_slide_spd[i], i * KEY_DIR_6 + 14, (app.efe_draw_st_time - app.efe_draw_time + 1) * app.efe_draw_slide_spd[i], 6);
                    }
                    else
                    {
                        _fillRect(efe_ofx + efe_wid + app.efe_draw_slide_x[i] * -1 - (app.efe_draw_st_time - app.efe_draw_time + 1) * app.efe_draw_slide_spd[i], i * KEY_DIR_6, (app.efe_draw_st_time - app.efe_draw_time + 1) * app.efe_draw_slide_spd[i], 6);
                        _fillRect(efe_ofx + efe_wid + app.efe_draw_slide_x[i] * -1 - (app.efe_draw_st_time - app.efe_draw_time + 1) * app.efe_draw_slide_spd[i] - 4, i * KEY_DIR_6 + 6, (app.efe_draw_st_time - app.efe_draw_time + 1) * app.efe_draw_slide_spd[i] + 4, 7);
                        _fillRect(efe_ofx + efe_wid + app.efe_draw_slide_x[i] * -1 - (app.efe_draw_st_time - app.efe_draw_time + 1) * app.efe_draw_slide_spd[i] - 8, i * KEY_DIR_6 + KEY_DIR_SC_DN, (app.efe_draw_st_time - app.efe_draw_time + 1) * app.efe_draw_slide_spd[i] + 8, 7);
                    }
                }
                break;
            // The reverse of the closing bars: widths start past the screen, by KEY_ALL_WORK_IDX
            // for even rows and from 1080 for odd rows, and shrink by efe_draw_slide_spd per step.
            case 19:
                __setColor(app, 0);

                for (i = 0; i < KEY_DIR_18; i += 2)
                {
                    if (i < KEY_DIR_2)
                    {
                        _fillRect(efe_ofx + app.efe_draw_slide_x[i], i * KEY_DIR_6, efe_wid + KEY_ALL_WORK_IDX - (app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[i] + 8, 7);
                        _fillRect(efe_ofx + app.efe_draw_slide_x[i], i * KEY_DIR_6 + 7, efe_wid + KEY_ALL_WORK_IDX - (app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[i] + 4, 7);
                        _fillRect(efe_ofx + app.efe_draw_slide_x[i], i * KEY_DIR_6 + 14, efe_wid + KEY_ALL_WORK_IDX - (app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[i], 6);
                    }
                    else
                    {
                        _fillRect(efe_ofx + app.efe_draw_slide_x[i], i * KEY_DIR_6, efe_wid + KEY_ALL_WORK_IDX - (app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[i], 6);
                        _fillRect(efe_ofx + app.efe_draw_slide_x[i], i * KEY_DIR_6 + 6, efe_wid + KEY_ALL_WORK_IDX - (app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[i] + 4, 7);
                        _fillRect(efe_ofx + app.efe_draw_slide_x[i], i * KEY_DIR_6 + KEY_DIR_SC_DN, efe_wid + KEY_ALL_WORK_IDX - (app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[i] + 8, 7);
                    }
                }
                for (i = 1; i < KEY_DIR_18; i += 2)
                {
                    if (i < KEY_DIR_2)
                    {
                        _fillRect(efe_ofx - KEY_ALL_WORK_IDX + app.efe_draw_slide_x[i] * -1 + (app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[i], i * KEY_DIR_6, 1080 - (app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[i], 7);
                        _fillRect(efe_ofx - KEY_ALL_WORK_IDX + app.efe_draw_slide_x[i] * -1 + (app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[i] + 4, i * KEY_DIR_6 + 7, 1080 - (app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[i] - 4, 7);
                        _fillRect(efe_ofx - KEY_ALL_WORK_IDX + app.efe_draw_slide_x[i] * -1 + (app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[i] + 8, i * KEY_DIR_6 + 14, 1080 - (app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[i] - 8, 6);
                    }
                    else
                    {
                        _fillRect(efe_ofx - KEY_ALL_WORK_IDX + app.efe_draw_slide_x[i] * -1 + (app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[i] + 8, i * KEY_DIR_6, 1080 - (app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[i] - 8, 6);
                        _fillRect(efe_ofx - KEY_ALL_WORK_IDX + app.efe_draw_slide_x[i] * -1 + (app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[i] + 4, i * KEY_DIR_6 + 6, 1080 - (app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[i] - 4, 7);
                        _fillRect(efe_ofx - KEY_ALL_WORK_IDX + app.efe_draw_slide_x[i] * -1 + (app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[i], i * KEY_DIR_6 + KEY_DIR_SC_DN, 1080 - (app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[i], 7);
                    }
                }
                break;
            // Sets layer_zoom[1] to the 16.16 start plus the 16.16 per-step change times the
            // elapsed steps.
            case 21:
                layer_zoom[1] = (app.efe_para_fix[0] / (float)(1 << 16)) + (app.efe_draw_next_bg / (float)(1 << 16)) * (app.efe_draw_st_time - app.efe_draw_time);
                break;
            // Sprite sequence at one frame per two steps: nothing for the first 3, then frames
            // 0..7 from all_img[KEY_DIR_25] in two columns of 128-high rows, stretched over the
            // area. After that the screen is solid black. Elapsed 12 gives step 6, frame 3, column
            // 1, row 1.
            case 22:
                    if ((app.efe_draw_st_time - app.efe_draw_time) / 2 < (3))
                    {
                    }
                    else if ((app.efe_draw_st_time - app.efe_draw_time) / 2 < (16 - (3 + 2)))
                    {
                        int dc = ((app.efe_draw_st_time - app.efe_draw_time) / 2) - (3);
                        SprReqSubF(shared_data.all_img[KEY_DIR_25], efe_ofx, efe_ofy, (dc % 2) * SYS_KEY_BUTTON_ON, (dc / 2) * 128, SYS_KEY_BUTTON_ON, 128, 0, 0, (efe_wid + 2) / 256.0f, (efe_height + 2) / 128.0f, 0, -1, 0, 100, 100);
                    }
                    else
                    {
                        // This black fill uses the fixed 960 by 640 frame at the origin, not the
                        // offset area.
                        __setColor(app, 0);
                        _fillRect(0, 0, MAC_WID, 640);
                    }

				break;
        }
    }

    /// <summary>
    /// Steps the primary slot through disp_efe_ctrl_sub, then the fade slot with its flag and times
    /// swapped in; next_bg is not swapped here. The slot's updated flag and times are copied back
    /// afterwards. Returns true if either call returned true.
    /// </summary>
    private bool disp_efe_ctrl(GameLib app)
    {
        bool dm_sound_req_chk, dm_sound_req_chk2;
        dm_sound_req_chk = dm_sound_req_chk2 = false;

        dm_sound_req_chk = disp_efe_ctrl_sub(app);
        if (app.efe_fade_draw_flg != 0)
        {
            // A fade-slot flag carrying bit 0x80 is dropped without another step.
            if ((app.efe_fade_draw_flg & 0x80) != 0)
            {
                app.efe_fade_draw_flg = 0;
            }
            else
            {
                int bw = app.efe_draw_flg;
                int bw2 = app.efe_draw_st_time;
                int bw3 = app.efe_draw_time;

                app.efe_draw_flg = app.efe_fade_draw_flg;
                app.efe_draw_st_time = app.efe_fade_draw_st_time;
                app.efe_draw_time = app.efe_fade_draw_time;
                dm_sound_req_chk2 = disp_efe_ctrl_sub(app);
                app.efe_fade_draw_st_time = app.efe_draw_st_time;
                app.efe_fade_draw_time = app.efe_draw_time;
                app.efe_fade_draw_flg = app.efe_draw_flg;
                app.efe_draw_flg = bw;
                app.efe_draw_st_time = bw2;
                app.efe_draw_time = bw3;
            }
        }
        if (dm_sound_req_chk || dm_sound_req_chk2)
        {
            return true;
        }
        return false;
    }
}

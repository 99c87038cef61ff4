/*
 * Draws menu icons and their tap areas, turns tap key bitmasks into indices, maps analog
 * scroll-bar positions to list start indices, and moves the player toward a tapped spot. Each
 * frame, touch_pos_chg_key resolves the tapped cell from touch or zoom state, snapped to a 60-unit
 * grid, and looks up what is there. It gets a route point from GSYS, stores it through
 * ply_next_pos_set, and then fills mjoy with ply_next_pos_key_get, which returns a direction bit:
 * 128 left, 64 right, 1 up, 8 down. The app.ply_next_* fields carry this state between calls, -1
 * marks them as unset, and ply_next_pos_init clears them. When sys_save[KEY_DIR_14] is 1, set,
 * init, key_get and touch_pos_chg_key all hand off to their "2" variants.
 */
using UnityEngine;

public partial class gameSystem
{



    /// <summary>
    /// Pattern tables that menu_bup_img_set passes to image_ptn_set_name_png, in order 00 to 03.
    /// </summary>
    short[] st_bup00_ptn;
    short[] st_bup01_ptn;
    short[] st_bup02_ptn;
    short[] st_bup03_ptn;

    /// <summary>
    /// Read in pairs by get_sys_image_size: entry idx*2 for the ordinary size and idx*2+1 when
    /// size_flg is 1. With three pairs, idx must be 0..2.
    /// </summary>
    int[] image_file_size = { 128, 128, 128, 128, 200, 200 };

    /// <summary>
    /// Returns the number of decimal digits in data. The loop stops at the first limit that data
    /// does not exceed, and the result is that index plus one. Example: 100 fails against 9 and 99,
    /// stops at 999 (index 2) and returns 3. Values of 0..9, and any negative value, return 1.
    /// </summary>
    int get_num_keta(GameLib app, int data)
    {
        int[] bairitu = new int[] {
		    9,
		    99,
		    999,
		    9999,
		    99999,
		    999999
	    };

        int n_keta;
        // The bound is Length - 1, so any value above 99999 leaves the loop at index 5 and gives
        // 6, even when it has seven or more digits.
        for (n_keta = 0; n_keta < bairitu.Length - 1; n_keta++)
        {
            if (data <= bairitu[n_keta])
            {
                break;
            }
        }
        n_keta++;
        return n_keta;
    }
    /// <summary>
    /// Returns the scale unchanged, so callers keep the scale they passed in.
    /// </summary>
    int get_tap_icon_scale(GameLib app, int scale, int key_req)
    {
        return scale;
    }

    /// <summary>
    /// Stores in app.zoom_ofs the shift that keeps a pattern centred when it is drawn at
    /// after_scale in place of def_scale: half the difference of the two scaled sizes. Example:
    /// width 80, def 100, after 90 gives (80 - 72) / 2 = 4. Equal scales leave both offsets at 0,
    /// so a stale offset is never reused.
    /// </summary>
    void set_ptn_zoom_ofs(GameLib app, int ptn, int def_scale, int after_scale)
    {
        app.zoom_ofs[0] = 0;
        app.zoom_ofs[1] = 0;
        if (def_scale != after_scale)
        {
            int def_w = get_ptn_width(app, ptn);
            int def_h = get_ptn_height(app, ptn);
            app.zoom_ofs[0] = (def_w * def_scale / 100 - def_w * after_scale / 100) / 2;
            app.zoom_ofs[1] = (def_h * def_scale / 100 - def_h * after_scale / 100) / 2;
        }
    }

    /// <summary>
    /// Draws one menu entry chosen by menu_item and, in most branches only when key_req is nonzero,
    /// registers its tap rectangle with sys_key_req. Items 0/3, 21, 2, 5 and 8/9 have their own
    /// branches. Item 1 is the last branch, and every other item number uses the generic
    /// table-driven branch.
    /// </summary>
    void menu_ckpt_item_draw(GameLib app, int menu_item, int x, int y, int menu_item_type, int menu_item_sel, int key_req)
    {
        // Every entry is -1, so the generic branch draws no type pattern. menu_item_type still has
        // to be 0..5 to index this array.
        int[] type_ptn = new int[6]
		    { -1, -1, -1, -1, -1, -1 }
        ;

        // One row per menu_item, 34 rows. Columns 0 and 1 are the patterns for menu_item_sel & 1
        // equal to 0 and 1, column 2 is a sftKeyTbl index for a text label, and -1 means none.
        int[][] sel_item_ptn = {
		    new int[4] { -1, -1, 3, -1 },
		    new int[4] { -1, -1, -1, -1 },
		    new int[4] { 199, 199, -1, -1 },
		    new int[4] { -1, -1, -1, -1 },
		    new int[4] { -1, -1, -1, -1 },
		    new int[4] { 71, 71, KEY_DIR_27, -1 },
		    new int[4] { 316, 316, -1, -1 },
		    new int[4] { -1, -1, -1, -1 },
		    new int[4] { 70, 70, KEY_DIR_SC_UP, -1 },
		    new int[4] { 61, 61, KEY_DIR_SC_DN, -1 },
		    new int[4] { -1, -1, -1, -1 },
		    new int[4] { -1, -1, -1, -1 },
		    new int[4] { -1, -1, -1, -1 },
		    new int[4] { -1, -1, -1, -1 },
		    new int[4] { -1, -1, -1, -1 },
		    new int[4] { -1, -1, -1, -1 },
		    new int[4] { -1, -1, -1, -1 },
		    new int[4] { -1, -1, -1, -1 },
		    new int[4] { -1, -1, -1, -1 },
		    new int[4] { -1, -1, -1, -1 },
		    new int[4] { -1, -1, -1, -1 },
		    new int[4] { -1, -1, -1, -1 },
		    new int[4] { -1, -1, -1, -1 },
		    new int[4] { -1, -1, -1, -1 },
		    new int[4] { -1, -1, -1, -1 },
		    new int[4] { -1, -1, -1, -1 },
		    new int[4] { -1, -1, -1, -1 },
		    new int[4] { -1, -1, -1, -1 },
		    new int[4] { -1, -1, -1, -1 },
		    new int[4] { -1, -1, -1, -1 },
		    new int[4] { -1, -1, -1, -1 },
		    new int[4] { -1, -1, -1, -1 },
		    new int[4] { -1, -1, -1, -1 },
		    new int[4] { -1, -1, -1, -1 }
	    }
        ;

        int r, g, b, rgb_alpha;
        int width, height;
        int iy1 = 0;
        int ix1 = 0;

        // Shared alpha value for several branches below.
        rgb_alpha = get_top_field_menu_icon_alpha(app);

        int scale = 100;
        scale = get_tap_icon_scale(app, scale, key_req);

        // Items 0 and 3 draw a window and an animated pattern 69, but only while soft_key_ret_hide
        // is 0. Otherwise they draw nothing and register no tap area.
        if ((menu_item == 0) || (menu_item == 3))
        {
            if (app.soft_key_ret_hide == 0)
            {
                // The window sits up and to the left of x,y by KEY_DIR_2 and is 80 by 80.
                window_draw(app, x + ix1 - KEY_DIR_2, y + iy1 - KEY_DIR_2, 80, 80, 4, 0, 100, 100);
                if (scale != 100)
                {
                    width = get_ptn_width(app, 69);
                    height = get_ptn_height(app, 69);

                    ix1 = (width - (width * scale / 100)) / 2;
                    iy1 = (height - (height * scale / 100)) / 2;
                }
                b = 100;
                // sprite_hanten_flg is raised just for this one draw and lowered right after it,
                // so later draws do not inherit it.
                shared_data.sprite_hanten_flg = 1;
                // The x position gains a multiple of 4 that changes with sysTim % 60, so the icon
                // moves in steps along a cycle that repeats every 60 sysTim ticks.
                draw_ptn_sub2(app, 69, (x + ix1) - 2 + (app.sysTim % 60) / KEY_DIR_16 * 4, y + iy1, scale, scale, 0, 100, b, 0, 0, 0, 0, 0, 0);
                shared_data.sprite_hanten_flg = 0;
                width = get_ptn_width(app, 69);
                height = get_ptn_height(app, 69);
                if (key_req != 0)
                {
                    // The tap area starts at the window's corner and is 160 wide, twice the
                    // window's width.
                    sys_key_req(key_req, x + ix1 - KEY_DIR_2, y + iy1 - KEY_DIR_2, 160, 80, 1, 2);
                }
            }
        }
        else if (menu_item == 21)
        {
            // Item 21 keeps a changed scale only while menu_open_flg is 1.
            if (app.menu_open_flg != 1)
            {
                scale = 100;
            }
            if (scale != 100)
            {
                width = get_ptn_width(app, 316);
                height = get_ptn_height(app, 316);
            }

            // With a key request, the pattern is drawn with 100 in the same argument that item 2
            // fills with hitOnAlpha, and a USER_KEY_BUTTON_MAX square, 10 up and to the left,
            // becomes tappable. Without one, KEY_DIR_ANA_ALL goes in that argument.
            if (key_req != 0)
            {
                draw_ptn_sub2(app, 316, x + ix1, y + iy1, 100, 100, 0, rgb_alpha, 100, 0, 0, 0, 0, 0, 0);
                sys_key_req(key_req, x - 10, y - 10, USER_KEY_BUTTON_MAX, USER_KEY_BUTTON_MAX, 1, 2);
            }
            else
            {
                draw_ptn_sub2(app, 316, x + ix1, y + iy1, 100, 100, 0, rgb_alpha, KEY_DIR_ANA_ALL, 0, 0, 0, 0, 0, 0);
            }
        }
        else if ((menu_item == 2))
        {
            if (scale != 100)
            {
                width = get_ptn_width(app, sel_item_ptn[menu_item][0]);
                height = get_ptn_height(app, sel_item_ptn[menu_item][0]);
            }
            int hitOnAlpha = 100;
            // Item 2 takes KEY_DIR_ANA_ALL in place of 100 when scr_flg[KEY_DIR_1], scr_hensu[422]
            // or btl_jump is set, or when sys_save[KEY_DIR_ALL] is 0. Because the tap check below
            // needs 100, the item is then not tappable.
            if (app.scr_flg[KEY_DIR_1] != 0 || app.scr_hensu[422] != 0 || app.btl_jump != 0 ||
                app.sys_save[KEY_DIR_ALL] == 0)
            {
                hitOnAlpha = KEY_DIR_ANA_ALL;
            }

            draw_ptn_sub2(app, sel_item_ptn[menu_item][0], x, y, 100, 100, 0, rgb_alpha, hitOnAlpha, 0, 0, 0, 0, 0, 0);

            if (key_req != 0 && hitOnAlpha == 100)
            {
                sys_key_req(key_req, x - 10, y - 10, USER_KEY_BUTTON_MAX, USER_KEY_BUTTON_MAX, 1, 2);
            }

        }
        else if (menu_item == 5)
        {
            if (scale != 100)
            {
                width = get_ptn_width(app, sel_item_ptn[menu_item][0]);
                height = get_ptn_height(app, sel_item_ptn[menu_item][0]);
                ix1 = (width - (width * scale / 100)) / 2;
                iy1 = (height - (height * scale / 100)) / 2;
            }
            // Because the arithmetic is integer, 100 * v / 100 equals v, so the alpha comes
            // straight from sys_save[141]. The tap area is a fixed 90 by 90 at x,y.
            draw_ptn_sub2(app, sel_item_ptn[menu_item][0], x + ix1, y + iy1, scale, scale, 0, 100 * app.sys_save[141] / 100, 100, 0, 0, 0, 0, 0, 0);

            if (key_req != 0)
            {
                sys_key_req(key_req, x, y, 90, 90, 1, 2);
            }
        }
        else if ((menu_item == 9) || (menu_item == 8))
        {
            // For items 8 and 9 the tap area has exactly the pattern's size.
            draw_ptn_sub2(app, sel_item_ptn[menu_item][0], x, y, 100, 100, 0, rgb_alpha, 100, 0, 0, 0, 0, 0, 0);

            if (key_req != 0)
            {
                sys_key_req(key_req, x, y, get_ptn_width(app, sel_item_ptn[menu_item][0]), get_ptn_height(app, sel_item_ptn[menu_item][0]), 1, 2);
            }
        }
        else if (menu_item != 1)
        {
            // r and g hold the size of the last pattern drawn. If neither table gives a pattern,
            // they stay 0 and the tap area has zero size.
            r = g = 0;

            if (type_ptn[menu_item_type] >= 0)
            {
                draw_ptn(app, type_ptn[menu_item_type], x, y);
                r = get_ptn_width(app, type_ptn[menu_item_type]);
                g = get_ptn_height(app, type_ptn[menu_item_type]);
            }

            // Only the low bit of menu_item_sel picks the column, so 2 acts like 0 and 3 like 1.
            if (sel_item_ptn[menu_item][menu_item_sel & 1] >= 0)
            {
                draw_ptn(app, sel_item_ptn[menu_item][menu_item_sel & 1], x, y);

                // The label is drawn with __setColor 0xFFFFFF and setHutiColor 0x000000, offset
                // from x,y by KEY_DIR_ANA_ALL and KEY_DIR_14.
                if (sel_item_ptn[menu_item][2] >= 0)
                {
                    __setColor(app, 0xFFFFFF);
                    setHutiColor(app, 0x000000);
                    drawString_sub(app, sftKeyTbl[sel_item_ptn[menu_item][2]], x + KEY_DIR_ANA_ALL, y + KEY_DIR_14, 9);
                }

                r = get_ptn_width(app, sel_item_ptn[menu_item][menu_item_sel & 1]);
                g = get_ptn_height(app, sel_item_ptn[menu_item][menu_item_sel & 1]);
            }

            if (key_req != 0)
            {
                sys_key_req(key_req, x, y, r, g, 1, 2);
            }
        }
        else
        {
            // Item 1 draws pattern 87. If the trophy check or SubQuestClearCheck passes, it
            // overlays pattern 194; otherwise it calls quest_clear_reset.
            if (scale != 100)
            {
                width = get_ptn_width(app, 87);
                height = get_ptn_height(app, 87);
            }

            draw_ptn_sub2(app, 87, x, y, 100, 100, 0, rgb_alpha, 100, 0, 0, 0, 0, 0, 0);
            if (trophy_jyouken_clear_chk(app) != 0 || SubQuestClearCheck(app))
            {
                if (scale != 100)
                {
                    width = get_ptn_width(app, 194);
                    height = get_ptn_height(app, 194);

                    ix1 = (width - (width * scale / 100)) / 2;
                    iy1 = (height - (height * scale / 100)) / 2;
                }
                draw_ptn_sub2(app, 194, x + 10 + ix1 + KEY_DIR_13, y + 10 + iy1 + KEY_DIR_9, scale, scale, 0, rgb_alpha, 100, 0, 0, 0, 0, 0, 0);
            }
            else
            {
                quest_clear_reset(app);
            }

            // Item 1 registers key 8 on every call, whatever key_req holds.
            sys_key_req(8, x - 10, y - 10, USER_KEY_BUTTON_MAX, USER_KEY_BUTTON_MAX, 1, 2);
        }
    }

    /// <summary>
    /// all_ptn keeps four values per pattern, starting at ptn * 4, and the width is the third.
    /// Example: pattern 69 starts at 276, so its width is at 278. The result is 0 when the image
    /// slot that all_idx names for the pattern is -1 in shared_data.all_img.
    /// </summary>
    int get_ptn_width(GameLib app, int ptn)
    {
        int adr = ptn << 2;
        int idx = app.all_idx[ptn];

        if (shared_data.all_img[idx] == -1)
        {
            return 0;
        }

        return app.all_ptn[adr + 2];
    }

    /// <summary>
    /// Same lookup as get_ptn_width, but the height is the fourth value of the pattern's block.
    /// </summary>
    int get_ptn_height(GameLib app, int ptn)
    {
        int adr = ptn << 2;
        int idx = app.all_idx[ptn];

        if (shared_data.all_img[idx] == -1)
        {
            return 0;
        }

        return app.all_ptn[adr + 3];
    }

    /// <summary>
    /// Draws a window and makes exactly that rectangle tappable. All three overloads return ofs,
    /// which is always 0. This one fixes col and alpha at 100; the next takes them as arguments,
    /// and the third also moves the tap area by key_ofsx/key_ofsy.
    /// </summary>
    int draw_win_cur_area(GameLib app, int x, int y, int wh, int ht, int mode, int key_req)
    {
        int ofs = 0;

        window_draw(app, x + ofs, y + ofs, wh, ht, mode, 100, 100, 100);

        if (key_req != 0)
        {
            // sys_key_req_hosei_flg is cleared only around this call and then set to 1, not back
            // to its earlier value.
            app.sys_key_req_hosei_flg = 0;
            sys_key_req(key_req, x, y, wh, ht, 1, 2);
            app.sys_key_req_hosei_flg = 1;
        }

        return ofs;
    }

    int draw_win_cur_area(GameLib app, int x, int y, int wh, int ht, int mode, int col, int rgb_alpha, int key_req)
    {
        int ofs = 0;

        window_draw(app, x + ofs, y + ofs, wh, ht, mode, col, rgb_alpha, 100);

        if (key_req != 0)
        {
            app.sys_key_req_hosei_flg = 0;
            sys_key_req(key_req, x, y, wh, ht, 1, 2);
            app.sys_key_req_hosei_flg = 1;
        }

        return ofs;
    }

    int draw_win_cur_area(GameLib app, int x, int y, int wh, int ht, int key_ofsx, int key_ofsy, int mode, int col, int rgb_alpha, int key_req)
    {
        int ofs = 0;

        window_draw(app, x + ofs, y + ofs, wh, ht, mode, col, rgb_alpha, 100);

        if (key_req != 0)
        {
            app.sys_key_req_hosei_flg = 0;
            sys_key_req(key_req, x + key_ofsx, y + key_ofsy, wh, ht, 1, 2);
            app.sys_key_req_hosei_flg = 1;
        }

        return ofs;
    }


    int get_sc_key_idx(long key)
    {
        int i;
        int r_key = -1;

        // Index i is user-key slot 14 + i (sc_key_tbl of gameSystem_menu_skill.cs maps hard keys, not slots).
        for (i = 0; 14 + i < KEY_ALL_WORK_IDX; i++)
        {
            // The lowest matching slot wins. Example: a key with slots 15 and 17 set returns 1.
            // The result is -1 if no slot matches.
            if ((key & key_idx_flg_tbl[14 + i]) != 0)
            {
                r_key = i;
                break;
            }
        }

        return r_key;
    }

    /// <summary>
    /// Index 0 matches user-key slot 14, so keySta must be at least 14. keySta-14+keyCnt
    /// must not pass the table end. Example: keySta 16, keyCnt 3 ORs entries 2..4.
    /// </summary>
    long tap_key_get(int keySta, int keyCnt)
    {
        int i;

        keySta -= 14;

        long key = 0;
        // If keyCnt is 0 or negative, no entry is ORed and the result is 0.
        for (i = keySta; i < keySta + keyCnt; i++)
            key |= key_idx_flg_tbl[14 + i];

        return key;
    }

    // TAPキー情報から、該当するキーの要素番号を返す
    // keySta/keyCntは、「ユーザキー割り当て」での、該当するキー群の先頭要素番号と数
    int get_tap_key_idx(long trg, int keySta, int keyCnt)
    {
        int idx;

        // Masking trg first means keys outside the group are ignored. Example: keySta 16, keyCnt
        // 3, with slot 17 in trg: get_sc_key_idx gives 3, minus 2 is 1. With no match the result
        // is -1 - (keySta - 14), so "none" is -1 only when keySta is 14 and is lower than -1
        // otherwise.
        idx = get_sc_key_idx((long)(trg & tap_key_get(keySta, keyCnt)));
        idx -= (keySta - 14);

        return idx;
    }

    /// <summary>
    /// Soft-key labels by number (app.sftKeyChg / sftKeyChg2, KEY_DIR_28 entries). _setSoftLabel
    /// looks a label up by text to get its number (c_menu_return), so the labels in use differ from
    /// each other; unused numbers are blank. key_ctrl maps "戻る", "やめる" and "BACK" to the back key.
    /// </summary>
    public static string[] sftKeyTbl = {
		"", "", "メニュー", "戻る", "やめる", "マップ",	// [ 0]
		"街マップ", "タイトル", "", "クリア", "", "",	// [ 6]
		"上へ", "下へ", "", "", "ダンジョン", "スキップ",	// [12]
		"次へ", "", "タイトルへ", "決定", "", "",	// [18]
		"", "", "", "ログ", "", "",	// [24]
		"購入", "目次", "", "", "", "",	// [30]
		"", "", "", "", "", "BACK",	// [36]
    };

    int get_sys_image_size(int idx, int size_flg)
    {
        int ans = 0;

        // Any size_flg other than 1 selects the first entry of the pair. Example: idx 2 with
        // size_flg 1 reads entry 5, which is 200.
        if (size_flg == 1)
        {
            ans = 1;
        }

        return image_file_size[(idx << 1) + ans];
    }

    void menu_bup_img_set(GameLib app)
    {
        // Each call passes "set1", one pattern table, one of 577..580 paired with one of 7..10,
        // and KEY_ALL_WORK_IDX, so the four tables sit in consecutive slots.
        image_ptn_set_name_png(app,
            "set1",
            KEY_DIR_21,
            st_bup00_ptn,
            577,
            7,
            KEY_ALL_WORK_IDX);

        image_ptn_set_name_png(app,
            "set1",
            KEY_DIR_22,
            st_bup01_ptn,
            578,
            8,
            KEY_ALL_WORK_IDX);

        image_ptn_set_name_png(app,
            "set1",
            KEY_DIR_MENU,
            st_bup02_ptn,
            579,
            9,
            KEY_ALL_WORK_IDX);

        image_ptn_set_name_png(app,
            "set1",
            KEY_DIR_ASTER,
            st_bup03_ptn,
            580,
            10,
            KEY_ALL_WORK_IDX);
    }

    /// <summary>
    /// The tap rectangle is registered from key_x/key_y/key_wh/key_ht on its own, so it can differ
    /// from the drawn area. Only when menu_idx is -1 and a key is requested does the tap scale
    /// apply, with a centring offset from set_ptn_zoom_ofs.
    /// </summary>
    void draw_menu_icon_button(
        GameLib app,
        int ptn, int x, int y,
        int scale, int key_req, int alpha,
        int rgb_alpha, int menu_idx,
        int key_x, int key_y, int key_wh, int key_ht
    )
    {
        int after_scale = scale;
        // app.zoom_ofs is shared state that set_ptn_zoom_ofs also writes, so it is reset here to
        // stop an earlier call's offset from shifting this draw.
        app.zoom_ofs[0] = 0;
        app.zoom_ofs[1] = 0;

        if (key_req != 0)
        {
            int key_w = key_wh;
            int key_h = key_ht;
            sys_key_req(key_req, key_x, key_y, key_w, key_h, 1, 2);

            if (menu_idx == -1)
            {
                after_scale = get_tap_icon_scale(app, scale, key_req);
                set_ptn_zoom_ofs(app, ptn, scale, after_scale);
                scale = after_scale;
            }
        }
        if (menu_idx != -1)
        {
            draw_ptn_sub2(app, ptn, x + app.zoom_ofs[0], y + app.zoom_ofs[1], scale, scale, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
        }
        else
        {
            draw_ptn_sub2(app, ptn, x + app.zoom_ofs[0], y + app.zoom_ofs[1], scale, scale, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
        }
    }

    int get_analog_item_bar_cur_pos(GameLib app, int start, int dist, int mode, int ana_key_idx)
    {
        int now_pos;

        // Mode 0 reads the gauge's y coordinate and any other mode reads x. The bar's start and
        // the screen offset are subtracted to give a position along the bar.
        if (mode == 0)
        {
            now_pos = shared_data.analog_gage_y_w[ana_key_idx] - start - screen_ofy;
        }
        else
        {
            now_pos = shared_data.analog_gage_x_w[ana_key_idx] - start - screen_ofx;
        }

        // The clamp keeps the result within 0..dist.
        if (now_pos < 0)
        {
            now_pos = 0;
        }
        else if (now_pos > dist)
        {
            now_pos = dist;
        }

        return now_pos;
    }

    void draw_item_bar_analog(GameLib app, int x, int y, int all_ht, int base_ht, int disp_ht, int now_pos)
    {
        // The bar is drawn as a top cap, a bottom cap and a middle pattern stretched to fit. Knob
        // and fill appear only when the content (base_ht) is taller than the view (disp_ht).
        int bar_ht = all_ht - 8;

        draw_ptn(app, KEY_DIR_ASTER, x, y);
        draw_ptn(app, KEY_DIR_MOVE, x, y + all_ht - 8 - 1);
        draw_ptn_sub(app, KEY_DIR_SHARP, x, y + 8, 100, ((all_ht - KEY_DIR_2) * 100) / 4, 0);
        if (base_ht > disp_ht)
        {
            // The position is worked out in 16-bit fixed point. Example: base 400, disp 200,
            // now_pos 100, all_ht 108 gives bar_ht 100. 100 * 65535 / 200 = 32767, times 100 =
            // 3276700, divided by 65535 = 49, so the knob sits 49 below y.
            int cur_pos = ((now_pos * 65535) / (base_ht - disp_ht));

            cur_pos *= bar_ht;
            // The fill scale is taken from the whole part of the knob offset, with the same divide
            // by 4 used for the other strips.
            draw_ptn_sub(app, KEY_DIR_ANA_ALL, x + 4, y + 4, 100, (100 * (cur_pos / 65535)) / 4, 0);
            draw_ptn(app, 206, x - KEY_DIR_SC_UP, y + cur_pos / 65535);
            // The bar is tappable only while it can scroll.
            sys_key_req(KEY_DIR_ANA_ALL3, x - KEY_DIR_SC_UP, y - KEY_DIR_SC_UP, KEY_DIR_11, bar_ht + KEY_DIR_10, 1, 2);
        }
        else
        {
            draw_ptn_sub(app, KEY_DIR_ANA_ALL, x + 4, y + 4, 100, ((all_ht - 8) * 100) / 4, 0);
        }
    }

    /// <summary>
    /// Turns the bar position into the first visible list index, always a whole number of rows of
    /// retu items. dist, retu and next_dist must be nonzero because each is a divisor.
    /// </summary>
    void analog_item_start_idx_move(GameLib app, int ana_key_idx, int start, int dist,
        int next_dist, int mode, int list_max, int disp_max, int retu,
        ref int idx_start)
    {
        int now_pos;

        now_pos = get_analog_item_bar_cur_pos(app, start, dist, mode, ana_key_idx);

        // Maps 0..dist onto 0..65535.
        now_pos = (now_pos * 65535) / dist;

        int wala;

        // wala counts the items past the first screen minus one row. It is never below 0, so a
        // short list leaves idx_start at 0.
        wala = list_max - (disp_max - retu);
        if (wala < 0)
        {
            wala = 0;
        }

        // Example: list_max 20, disp_max 6, retu 2, next_dist 30, bar at its end. wala = 16,
        // giving 8 rows, so now_pos = 240 and idx_start = 16.
        now_pos = (((wala / retu) * next_dist) * now_pos) / 65535;

        idx_start = (now_pos / next_dist) * retu;

        // The last page is kept full. In the example, 16 + 6 > 20, so idx_start becomes ((20 + 1)
        // / 2) * 2 - 6 = 14. A list smaller than a page floors at 0.
        if (idx_start + disp_max > list_max)
        {
            idx_start = ((list_max + (retu - 1)) / retu) * retu - disp_max;
            if (idx_start < 0)
            {
                idx_start = 0;
            }
        }
    }

    void key_pos_chg(int ofx, int ofy)
    {
        // 9999 leaves that axis unchanged. Any other value is cut to short.
        if (ofx != 9999)
        {
            shared_data.key_disp_ofs[0].ofsX = (short)ofx;
        }
        if (ofy != 9999)
        {
            shared_data.key_disp_ofs[0].ofsY = (short)ofy;
        }
    }

    void key_pos_save(GameLib app, int x, int y)
    {
        // x and y are each stored as a low byte then a high byte, so only the low 16 bits survive.
        // Example: x = 300 stores 44 and 1. The sbyte casts turn bytes above 127 negative, e.g.
        // 200 is stored as -56.
        app.sys_save[200] = (sbyte)(x & 255);
        app.sys_save[201] = (sbyte)((x >> 8) & 255);
        app.sys_save[202] = (sbyte)(y & 255);
        app.sys_save[203] = (sbyte)((y >> 8) & 255);

        // Called only after all four bytes are in sys_save, with 200 + 156 as the last argument.
        data_idx_save(app, app.sys_save, 0, 0, 200 + 156);
    }

    short view_in_hosei_get(GameLib app, short pos, sbyte muki)
    {
        short cul;
        short wa = 0;

        // Returns (screen size - 240) / 2 for the axis being tested. Directions 0 and 3 check
        // whether pos lies 60 or more before the view's start; 2 and 1 check whether it is at or
        // past the view's end. Example: a size of 960 gives 360. Otherwise, and for any other
        // muki, the result is 0.
        switch (muki)
        {
            case 0:

                cul = (short)(app.scr_x - 60);
                if (pos <= cul)
                {
                    wa = (short)((app.scr_put_dot_size_x - 240) / 2);
                }
                break;
            case 2:

                cul = (short)(app.scr_x + app.scr_put_dot_size_x);
                if (pos >= cul)
                {
                    wa = (short)((app.scr_put_dot_size_x - 240) / 2);
                }
                break;
            case 3:

                cul = (short)(app.scr_y - 60);
                if (pos <= cul)
                {
                    wa = (short)((app.scr_put_dot_size_y - 240) / 2);
                }
                break;
            case 1:

                cul = (short)(app.scr_y + app.scr_put_dot_size_y);
                if (pos >= cul)
                {
                    wa = (short)((app.scr_put_dot_size_y - 240) / 2);
                }
                break;
        }


        return wa;
    }

    void menu_stat_img_set(GameLib app, int chr)
    {
    }

    void get_nakama_per_up(GameLib app, int chr, int[] base_per)
    {
        int n, i, j;
        // Slot 1 is -1, so base_per[1] gets nothing added. The other five slots add one
        // otomon_para_get value per equipment type.
        int[] eq_work =
		{
			(int) shared_data.get_eq_type.bukiA,
			-1,
			(int) shared_data.get_eq_type.atama,
			(int) shared_data.get_eq_type.karada,
			(int) shared_data.get_eq_type.tekubi,
			(int) shared_data.get_eq_type.accessory,

		};
        int[] eq_wa_real = new int[6];

        for (i = 0; i < 6; i++)
        {
            eq_wa_real[i] = 0;
        }

        for (j = 0; j < 3; j++)
        {
            // Each scr_hensu[4455] value selects a block of nine entries, three per chr. Example:
            // scr_hensu[4455] = 1 and chr 2 read 4380..4382. Entries of -1 are skipped.
            if (app.scr_hensu[4365 + app.scr_hensu[4455] * 9 + chr * 3 + j] != -1)
            {
                for (i = 0; i < 6; i++)
                {
                    if (eq_work[i] != -1)
                    {
                        eq_wa_real[i] += otomon_para_get(app, (short)(app.scr_hensu[4365 + app.scr_hensu[4455] * 9 + chr * 3 + j]), eq_work[i], 0);
                    }
                }
            }
        }

        for (i = 0; i < 6; i++)
        {
            // The totals are added to base_per, not written over it, and base_per needs at least
            // six entries.
            base_per[i] += eq_wa_real[i];
        }
    }

    int get_party_idx(GameLib app, int chr)
    {
        int i;
        int ret_val;

        ret_val = -1;

        // Searches scr_hensu[430..435] and returns the first slot holding chr, or -1.
        for (i = 0; i < 6; i++)
        {
            if (app.scr_hensu[430 + i] == chr)
            {
                ret_val = i;

                break;
            }
        }

        return ret_val;
    }

    void ply_next_pos_set(GameLib app, int x, int y, int talk_id)
    {
        if (app.sys_save[KEY_DIR_14] == 1)
        {
            ply_next_pos_set2(app, x, y, talk_id);
            return;
        }
        // -3 is the reset request. It clears the target and the touch memory and restarts route
        // control, but leaves talk id, before_x/y and route_move to ply_next_pos_init.
        if (talk_id == -3)
        {
            app.ply_next_pos_x = -1;
            app.ply_next_pos_y = -1;
            app.ply_next_pos_start_x = -1;
            app.ply_next_pos_start_y = -1;
            app.ply_next_pos_old_x = -1;
            app.ply_next_pos_old_y = -1;
            app.ply_next_key_dir = -1;
            app.ply_next_pos_disp_x = -1;
            app.ply_next_pos_disp_y = -1;
            app.ply_next_hosei_x = -1;
            app.ply_next_hosei_y = -1;
            last_touch_pos_x[0] = last_touch_pos_y[0] = -1;
            GSYS.route_ctrl_init(0);
            return;
        }
        // Only for the first target: the player position rounded to the nearest 30, e.g. (100, 44)
        // becomes (90, 30), becomes the correction point. start holds the target minus that point.
        if (app.ply_next_pos_x == -1)
        {
            app.ply_next_hosei_x = (short)(((app.gchr_x[app.plyIdx] + 15) / 30) * 30);
            app.ply_next_hosei_y = (short)(((app.gchr_y[app.plyIdx] + 15) / 30) * 30);

            app.ply_next_pos_start_x = (short)(x - ((app.gchr_x[app.plyIdx] + 15) / 30) * 30);
            app.ply_next_pos_start_y = (short)(y - ((app.gchr_y[app.plyIdx] + 15) / 30) * 30);

            /*先に近い方のキーから判定させるための処理*/
            int star_wa = app.ply_next_pos_start_x;
            int star_warc = app.ply_next_pos_start_y;

            if (star_wa < 0)
            {
                star_wa *= -1;
            }
            if (star_warc < 0)
            {
                star_warc *= -1;
            }

            // The longer axis goes first: 0 means x, 1 means y, and a tie picks y. Example: target
            // (300, 60) from (90, 30) gives offsets 210 and 30, so x goes first.
            if (star_wa > star_warc)
            {
                app.ply_next_key_dir = 0;
            }
            else
            {
                app.ply_next_key_dir = 1;
            }
            app.ply_next_key_dir_cnt = 0;
        }

        // A tap on the stored target counts as a repeat. If a marker is showing, the player
        // advances to GSYS's next route point. Either way talk_id becomes -2, so the marker and
        // talk id are kept.
        if (app.ply_next_pos_x == (short)x &&
            app.ply_next_pos_y == (short)y
        )
        {
            /*連続タップなら進む*/
            if (app.ply_next_pos_disp_x != -1)
            {
                Pnt.Point2D tal_point = new Pnt.Point2D(0, 0);
                tal_point = GSYS.next_map_posi_ctrl(app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx]);
                if (tal_point.x != -1)
                {
                    x = tal_point.x;
                    y = tal_point.y;
                }
            }
            talk_id = -2;
        }

        app.ply_next_pos_x = (short)x;
        app.ply_next_pos_y = (short)y;

        // -2 updates only the movement target.
        if (talk_id != -2)
        {
            app.ply_next_pos_disp_x = (short)x;
            app.ply_next_pos_disp_y = (short)y;
            app.ply_next_talk_id = (short)talk_id;
        }
    }

    void ply_next_pos_init(GameLib app)
    {
        if (app.sys_save[KEY_DIR_14] == 1)
        {
            ply_next_pos_init2(app);
            return;
        }
        // Fuller than the -3 reset in ply_next_pos_set: it also clears before_x/y, talk id, the
        // stored key and route_move.
        route_move = 0;

        app.ply_next_pos_before_x = -1;
        app.ply_next_pos_before_y = -1;
        app.ply_next_pos_x = -1;
        app.ply_next_pos_y = -1;
        app.ply_next_pos_start_x = -1;
        app.ply_next_pos_start_y = -1;
        app.ply_next_key_dir = -1;
        app.ply_next_pos_old_x = -1;
        app.ply_next_pos_old_y = -1;
        app.ply_next_pos_disp_x = -1;
        app.ply_next_pos_disp_y = -1;
        app.ply_next_talk_id = -1;

        app.ply_next_pos_key = 0;
        app.ply_next_hosei_x = -1;
        app.ply_next_hosei_y = -1;

        GSYS.route_ctrl_init(0);
    }

    int ply_next_pos_key_get(GameLib app)
    {
        if (app.sys_save[KEY_DIR_14] == 1)
        {
            return ply_next_pos_key_get2(app);
        }
        Pnt.Point2D tap_pos = new Pnt.Point2D(0, 0);
        int key = 0;
        int spd = app.gchr_spd[app.plyIdx];

        int wax, absx, wax2abs;
        int way, absy, wax2ay;

        absx = absy = 0;

        wax = way = 0;

        key = 0;
        spd = app.gchr_spd[app.plyIdx];

        // First phase: move the player onto the 30-grid correction point, finishing x before
        // trying y. Once both gaps are 0, the point is cleared.
        if (app.ply_next_hosei_x != -1 &&
            app.ply_next_hosei_y != -1
        )
        {
            int hosei_keisan;
            hosei_keisan = (app.ply_next_hosei_x - app.gchr_x[app.plyIdx]);

            absx = hosei_keisan;

            if (absx < 0)
            {
                absx *= -1;
            }

            int hosei_keisan_y = (app.ply_next_hosei_y - app.gchr_y[app.plyIdx]);

            absy = hosei_keisan_y;

            if (absy < 0)
            {
                absy *= -1;
            }

            // A gap that is nonzero but smaller than spd gives no key, and the code drops through
            // to the target phase below.
            if (absx != 0)
            {
                if (hosei_keisan <= -spd)
                {
                    wax = -1;
                    key |= 128;
                }
                else if (hosei_keisan >= spd)
                {
                    wax = 1;
                    key |= 64;
                }
            }
            else if (absy != 0)
            {
                if (hosei_keisan_y <= -spd)
                {
                    way = -1;
                    key |= 1;
                }
                else if (hosei_keisan_y >= spd)
                {
                    way = 1;
                    key |= 8;
                }
            }
            else
            {
                app.ply_next_hosei_x = -1;
                app.ply_next_hosei_y = -1;
            }
        }

        // A correction key takes priority over moving toward the target.
        if (key != 0)
        {
            return key;
        }

        wax = way = 0;

        if (app.ply_next_pos_x != -1 && app.ply_next_pos_y != -1)
        {
            spd = app.gchr_spd[app.plyIdx];
            int p_x, p_y;
            p_x = app.ply_next_pos_start_x;
            p_y = app.ply_next_pos_start_y;

            int hoge = (app.ply_next_pos_x - app.gchr_x[app.plyIdx]);
            int hogeemp = (app.ply_next_pos_y - app.gchr_y[app.plyIdx]);

            if (p_x < 0)
            {
                p_x *= -1;
            }
            if (p_y < 0)
            {
                p_y *= -1;
            }

            if (hoge != 0 || hogeemp != 0)
            {
                // An unchanged position since the last call means the last key did not move the
                // player. The preferred axis swaps, and after 5 such calls in a row the target is
                // dropped and 0 is returned.
                if (app.ply_next_pos_old_x == app.gchr_x[app.plyIdx] &&
                    app.ply_next_pos_old_y == app.gchr_y[app.plyIdx]
                )
                {
                    app.ply_next_key_dir++;
                    app.ply_next_key_dir = (short)(app.ply_next_key_dir % 2);
                    app.ply_next_key_dir_cnt++;
                    if (app.ply_next_key_dir_cnt >= 5)
                    {
                        key = 0;
                        ply_next_pos_init(app);
                        return key;
                    }
                }
                else
                {
                    app.ply_next_key_dir_cnt = 0;
                }
            }
            else
            {
                app.ply_next_key_dir_cnt = 0;
            }
            // Updated on every call, so the stall test always compares consecutive calls.
            app.ply_next_pos_old_x = app.gchr_x[app.plyIdx];
            app.ply_next_pos_old_y = app.gchr_y[app.plyIdx];

            absx = hoge;

            if (absx < 0)
            {
                absx *= -1;
            }

            absy = hogeemp;

            if (absy < 0)
            {
                absy *= -1;
            }

            wax2ay = wax2abs = 0;

            // A target coordinate of -1 gives no key on that axis.
            if (absx != 0 && app.ply_next_pos_x >= 0)
            {
                if (hoge <= -spd)
                {
                    // KEY_LEFT
                    wax2abs = 128;
                    wax = -1;
                }
                else if (hoge >= spd)
                {
                    // KEY_RIGHT
                    wax = 1;
                    wax2abs = 64;
                }
            }

            if (absy != 0 && app.ply_next_pos_y >= 0)
            {
                if (hogeemp <= -spd)
                {
                    // KEY_UP
                    way = -1;
                    wax2ay = 1;
                }
                else if (hogeemp >= spd)
                {
                    // KEY_DOWN
                    way = 1;
                    wax2ay = 8;
                }
            }
            // With no gap of at least spd on either axis, the target counts as reached and the
            // state is reset. Both bits are 0, so the call returns 0.
            if (wax2ay == 0 && wax2abs == 0)
            {
                ply_next_pos_init(app);
            }

            // The preferred axis is tried first and the other one only as a fallback. Example:
            // key_dir 1 with dx -90, dy 0 and spd 6 returns 128.
            if (app.ply_next_key_dir == 0 && wax2abs != 0)
            {
                return wax2abs;
            }
            else if (app.ply_next_key_dir == 1 && wax2ay != 0)
            {
                return wax2ay;
            }

            if (wax2abs != 0)
            {
                return wax2abs;
            }
            else if (wax2ay != 0)
            {
                return wax2ay;
            }
        }

        return key;
    }

    void touch_pos_chg_key(GameLib app, ref int mjoy, int spd)
    {
        int a;
        int tap_x = -1, tap_y = -1, wa_talk = -1;

        if (app.sys_save[KEY_DIR_14] == 1)
        {
            touch_pos_chg_key2(app, ref mjoy, spd);
            return;
        }

        Pnt.Point2D t = new Pnt.Point2D(0, 0);
        // While the player sits exactly on the KEY_DIR_16 grid, GSYS is given the current cell.
        if (app.gchr_x[app.plyIdx] % KEY_DIR_16 == 0 && app.gchr_y[app.plyIdx] % KEY_DIR_16 == 0)
        {
            GSYS.next_map_posi_set_old(app.gchr_x[app.plyIdx] / KEY_DIR_16, app.gchr_y[app.plyIdx] / KEY_DIR_16);
        }

        app.ply_next_pos_key = 0;

        // After a flick with no live touch, the last touch position is reused as a tap.
        if (flick_end_flg != 0 && touch_pos_x[0] == -1 && last_touch_pos_x[0] != -1)
        {
            touch_pos_x[0] = last_touch_pos_x[0];
            touch_pos_y[0] = last_touch_pos_y[0];
        }

        // A tap is processed when zoom is back at 1.0 with a tap still pending, or when a touch is
        // present that did not start a flick.
        if ((layer_zoom[1] == 1.0f && zoom_tx != -1) || (touch_pos_x[0] != -1 && flick_start_x[0] == -1))
        {
            if (touch_pos_x[0] != -1 && flick_start_x[0] == -1)
            {
                // A fresh touch discards a pending zoomed tap.
                zoom_tx = zoom_ty = -1;
            }
            // A pending tap is used only once zoom is 1.0. A pending x of 0 counts as none.
            if (zoom_tx != -1 && zoom_tx != 0)
            {
                if (layer_zoom[1] == 1.0f)
                {
                    tap_x = zoom_tx;
                    tap_y = zoom_ty;
                    zoom_tx = -1;
                    zoom_ty = -1;
                    app.ply_next_pos_set_wait = 0;
                    GSYS.route_key_wait = 0;
                }
            }
            else
            {
                // The layer zoom is undone around (480, 320), the scroll is added, and the result
                // is rounded down to the 60 grid. Example: zoom 2.0, touch (580, 320), no scroll
                // gives g_x 530, so tap (480, 300). While zoomed, the tap is also kept for use
                // once zoom returns to 1.0.
                float g_x, g_y;
                g_x = (float)(touch_pos_x[0] - 480);
                g_y = (float)(touch_pos_y[0] - 320);
                g_x = g_x / layer_zoom[1] + 480.0f;
                g_y = g_y / layer_zoom[1] + 320.0f;
                tap_x = ((int)g_x + app.scr_x) / 60 * 60;
                tap_y = ((int)g_y + app.scr_y) / 60 * 60;

                if (layer_zoom[1] != 1.0f)
                {
                    zoom_tx = tap_x;
                    zoom_ty = tap_y;
                }
            }

            a = map_hit_get(app, app.plyIdx, (int)tap_x / 60, (int)tap_y / 60, 0);

            // Tap target codes: a box hit comes first, then a character hit. On a walkable cell
            // with no character, a warp gives 1000 + index. A blocked cell gives -1, and character
            // result 1 with scr_hensu[460] <= 0 also gives -1. When scr_flg[KEY_DIR_23] is set,
            // only a blocked cell is marked.
            if (app.scr_flg[KEY_DIR_23] == 0)
            {
                wa_talk = chr_box_hit_chk(app, app.plyIdx, (short)(tap_x / 60 * 60), (short)(tap_y / 60 * 60));
                if (wa_talk == -1)
                {
                    wa_talk = chr_hit_chk(app, app.plyIdx, (short)(tap_x / 60 * 60), (short)(tap_y / 60 * 60), 0);
                    if (wa_talk < 0)
                    {
                        if (a >= app.atrWlk[1])
                        {
                            wa_talk = -1;
                        }
                        else
                        {
                            int box_idx = gctrl_worp_idx_search(app, app.plyIdx, (short)(tap_x / 60 * 60), (short)(tap_y / 60 * 60));
                            if (box_idx >= 0)
                            {
                                wa_talk = 1000 + box_idx;
                            }
                        }
                    }
                    else if (app.scr_hensu[460] <= 0 && wa_talk == 1)
                    {
                        if (a >= app.atrWlk[1])
                        {
                            wa_talk = -1;
                        }
                        else
                        {
                            wa_talk = -1;
                        }
                    }
                }
            }
            else if (a >= app.atrWlk[1])
            {
                wa_talk = 9999;     //障害物判定
            }

            GSYS.next_map_old_set(app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx]);


            // New routes are requested only while ply_next_pos_set_wait is 0 or below. Accepting
            // one sets it to 8.
            if (app.ply_next_pos_set_wait <= 0)
            {
                Pnt.Point2D t_point = new Pnt.Point2D(0, 0);
                t_point = GSYS.next_map_posi_get(app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], tap_x, tap_y, wa_talk);
                if (t_point.x != -1 && t_point.y != -1 && app.ply_next_pos_wait == 0)
                {
                    // A negative point means the same target with its signs flipped, but with no
                    // marker shown.
                    if (t_point.x < 0)
                    {
                        t_point.x *= -1;
                        t_point.y *= -1;
                        ply_next_pos_set(app, t_point.x, t_point.y, wa_talk);
                        app.ply_next_pos_disp_x = -1;
                        app.ply_next_pos_disp_y = -1;
                    }
                    else
                    {
                        ply_next_pos_set(app, t_point.x, t_point.y, wa_talk);
                    }

                    tap_x = t_point.x;
                    tap_y = t_point.y;
                    // The next route step is set at once with -2, which keeps the marker and talk
                    // id just stored.
                    t = GSYS.next_map_posi_ctrl(app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx]);
                    if (t.x != -1)
                    {
                        ply_next_pos_set(app, t.x, t.y, -2);
                    }
                    app.ply_next_pos_wait = 0;
                    app.ply_next_pos_set_wait = 8;

                }
                else
                {
                    // With no route, both current and last touch are cleared so the tap is not
                    // tried again after a flick.
                    touch_pos_x[0] = touch_pos_y[0] = last_touch_pos_x[0] = last_touch_pos_y[0] = -1;
                }
            }

            if (app.ply_next_pos_wait != 0)
            {
                GSYS.route_ctrl_init(0);
                touch_pos_x[0] = -1;
                touch_pos_y[0] = -1;
            }
        }

        // && binds tighter than ||: the test is "no target and on the grid" or "already at the
        // target". GSYS then gives the next step; if it has none, -3 resets everything.
        if ((app.ply_next_pos_x == -1 || app.ply_next_pos_y == -1) &&
            (app.gchr_x[app.plyIdx] % KEY_DIR_16 == 0 && app.gchr_y[app.plyIdx] % KEY_DIR_16 == 0)
            || (app.ply_next_pos_x == app.gchr_x[app.plyIdx] && app.ply_next_pos_y == app.gchr_y[app.plyIdx])
        )
        {
            /*連続タップなら進む*/
            t = GSYS.next_map_posi_ctrl(app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx]);
            if (t.x != -1)
            {
                // The step is set only when it differs from the player's current grid cell.
                if (t.x != app.gchr_x[app.plyIdx] / KEY_DIR_16 * KEY_DIR_16 ||
                    t.y != app.gchr_y[app.plyIdx] / KEY_DIR_16 * KEY_DIR_16)
                {
                    ply_next_pos_set(app, t.x, t.y, -2);
                }
            }
            else
            {
                ply_next_pos_set(app, t.x, t.y, -3);
            }
        }

        // Tap movement supplies the key only when mjoy has no manual key and no wait is set. A
        // manual key or a wait cancels tap movement and restarts route control with 1.
        if (mjoy == 0 && app.ply_next_pos_wait == 0)
        {
            mjoy = ply_next_pos_key_get(app);
        }
        else if (app.ply_next_pos_x != -1 || app.ply_next_pos_y != -1)
        {
            ply_next_pos_init(app);
            GSYS.route_ctrl_init(1);
        }

        // With no target, the marker and talk id are cleared; otherwise the key chosen this frame
        // is recorded.
        if (app.ply_next_pos_x == -1 && app.ply_next_pos_y == -1)
        {
            app.ply_next_pos_disp_x = -1;
            app.ply_next_pos_disp_y = -1;
            app.ply_next_talk_id = -1;
        }
        else
        {
            app.ply_next_pos_key = mjoy;
        }
    }

    /// <summary>
    /// Alternate mode: target, marker and talk id are stored as given, with no reset code, grid
    /// correction or repeat-tap handling.
    /// </summary>
    void ply_next_pos_set2(GameLib app, int x, int y, int talk_id)
    {
        app.ply_next_pos_x = (short)x;
        app.ply_next_pos_y = (short)y;
        app.ply_next_pos_disp_x = app.ply_next_pos_x;
        app.ply_next_pos_disp_y = app.ply_next_pos_y;
        app.ply_next_talk_id = (short)talk_id;
    }
}

/*
 * Draws and drives two settings screens and sets up the help menu. menu_option_draw shows up to
 * four option rows per page, in the display order given by opt_dat_idx. It looks up each row's
 * label, description and value text in the tables below and reads current values from
 * app.sys_save. The pad screen is a ctrl/draw/ret trio that menu_setting_init registers with
 * add_menu. On that screen app.selEqu and app.genCnt hold the pad's x and y offsets, app.selAsk
 * the focused control (0 Confirm, 1 Redo, 2 and 3 the two transparencies) and app.selItm whether
 * the arrow keys move the pad.
 */
using UnityEngine;
using System;
using System.Security.Cryptography;
using System.Xml.Serialization;



public partial class gameSystem
{
    /// <summary>
    /// Labels are indexed by the table index opt_dat_idx[j], not by the row position j, so display
    /// order can differ from table order. The Japanese and English tables must keep the same length
    /// and order because the same index reads whichever one japan selects.
    /// </summary>
    public string[] opt_idx_str = { "ＢＧＭ音量", "効果音音量", "オート戦闘", "難易度", "カーソル表示", "メッセージ速度", "戦闘アニメ", "クイックメニュー", "移動操作", "詳細設定" };
    public string[] e_opt_idx_str = { "BGM Volume", "SE Volume", "Auto Battle", "Difficulty", "Cursor", "Message Speed", "Battle Animation", "Quick Menu", "Movement", "More Settings" };

    // Three lines per option.
    string[] opt_setumei_tbl = {
        "ＢＧＭの音量を変更します。", "", "",
        "効果音の音量を変更します。", "", "",
        "オート戦闘の速さを変更します。", "", "",
        "敵の強さを変更します。", "", "",
        "カーソルの表示を切り替えます。", "", "",
        "メッセージの表示速度を変更します。", "", "",
        "戦闘アニメーションの表示を切り替えます。", "", "",
        "クイックメニューの表示を切り替えます。", "", "",
        "移動の操作方法を変更します。", "", "",
        "その他の設定を変更します。", "", "",
    };
    /// <summary>
    /// Must mirror opt_setumei_tbl entry for entry, since both are read at opt_dat_idx[selOpt] * 3
    /// + i. For table index 3 the lines are entries 9, 10 and 11, and empty strings draw as blank
    /// lines.
    /// </summary>
    string[] e_opt_setumei_tbl = {
        "Changes the BGM volume.", "", "",
        "Changes the sound effect volume.", "", "",
        "Changes the speed of auto battle.", "", "",
        "Changes the strength of enemies.", "", "",
        "Turns the cursor on or off.", "", "",
        "Changes the message speed.", "", "",
        "Turns battle animations on or off.", "", "",
        "Turns the quick menu on or off.", "", "",
        "Changes how you move.", "", "",
        "Changes other settings.", "", "",
    };

    // Value names per option (volumes have none).
    public static string[][] opt_dat_str = {
        new string[] { "" },
        new string[] { "" },
        new string[] { "ふつう", "はやい" },
        new string[] { "よわい", "ふつう", "つよい", "とてもつよい" },
        new string[] { "ＯＦＦ", "ＯＮ" },
        new string[] { "ふつう", "はやい", "一瞬" },
        new string[] { "ＯＦＦ", "ＯＮ" },
        new string[] { "ＯＦＦ", "ＯＮ" },
        new string[] { "タッチ", "タッチ２", "パッド", "パッド自由" },
        new string[] { "ひらく" },
    };
    /// <summary>
    /// Inner arrays are indexed by the value stored in app.sys_save at slot sys_sav_tbl[table
    /// index]; for example, a stored 2 on the four-name entry at index 3 picks its third name. Each
    /// inner array needs as many names as the setting has values, since a larger stored value would
    /// index past the end.
    /// </summary>
    public static string[][] e_opt_dat_str = {
        new string[] { "" },
        new string[] { "" },
        new string[] { "Normal", "Fast" },
        new string[] { "Easy", "Normal", "Hard", "Expert" },
        new string[] { "OFF", "ON" },
        new string[] { "Normal", "Fast", "Instant" },
        new string[] { "OFF", "ON" },
        new string[] { "OFF", "ON" },
        new string[] { "Touch", "Touch 2", "Pad", "Free Pad" },
        new string[] { "Open" },
    };

    /// <summary>
    /// Draws the option frame, the page indicator, the selected option's description, and the rows
    /// of the current page; during a horizontal slide it also draws the neighbouring page. It then
    /// draws the version line and, when app.selSubMnu is 1, a yes/no prompt. While drawing it
    /// registers the touch keys for rows and for the version line.
    /// </summary>
    private void menu_option_draw(GameLib app)
    {
        int i;
        int j;
        int k;
        int pageX;
        int pageY;
        int l;
        int num3;
        int valX;
        int valY;
        int valIdx;
        int num12;
        string text = string.Empty;
        int passCount = 1;
        int selOptSta;
        int baseX = 0;
        int baseY = 0;
        int rowCount;
        int dir = 1;
        // num12 first holds the option count for the page indicator and is later reused as each
        // row's table index.
        num12 = opt_dat_idx.Length;
        selOptSta = app.selOptSta;
        window_draw(app, 0, 0, 960, 536, 1, 0, 100, 100);
        window_draw(app, KEY_DIR_2, 8, 928, 128, KEY_DIR_18, 0, 100, 100);
        window_draw(app, KEY_DIR_MAX, 144, 848, 380, 1, 0, 100, 100);
        if (app.menu_flick_jump_idx >= 0)
        {
            // Page count is ceil(count / 4): 10 options give (10 + 3) / 4 = 3 pages, and start
            // index 5 is on page 5 / 4 = 1. During a flick jump the target page is shown with no
            // slide offset.
            page_window_draw(app, 480, 488, KEY_DIR_8, KEY_DIR_22, (num12 + 4 - 1) / 4, app.menu_flick_jump_idx / 4, 0, 960);
        }
        else
        {
            page_window_draw(app, 480, 488, KEY_DIR_8, KEY_DIR_22, (num12 + 4 - 1) / 4, app.selOptSta / 4, app.menu_pos_add_x, 960);
        }
        __setColor(app, 16777215);
        setShadowColor(app, 0);
        setFont(0, KEY_DIR_10);
        // The description is drawn only while the list is at rest. Priority goes to the EULA text
        // when the EULA button is focused, then to the title-screen notice for option 3, then to
        // the normal three-line description.
        if (app.menu_pos_add_x == 0)
        {
            if (app.selEula != 0)
            {
                drawString_sub(app, "エンドユーザライセンス同意書（ＥＵＬＡ）の内容と", 480, KEY_DIR_10, 1);
                drawString_sub(app, "プライバシーポリシーが確認できます。", 480, 58, 1);
            }
            else if (app.selOpt == 3 && app.title_jump != 0)
            {
                if (japan)
                {
                    drawString_sub(app, "タイトルでは変更できません。", 480, KEY_DIR_10, 1);
                }
                else
                {
                    drawString_sub(app, "Cannot change from title screen.", 480, KEY_DIR_10, 1);
                }
            }
            else if (japan)
            {
                for (i = 0; i < 3; i++)
                {
                    drawString_sub(app, opt_setumei_tbl[opt_dat_idx[app.selOpt] * 3 + i], 480, KEY_DIR_10 + i * KEY_DIR_20, 1);
                }
            }
            else
            {
                for (i = 0; i < 3; i++)
                {
                    drawString_sub(app, e_opt_setumei_tbl[opt_dat_idx[app.selOpt] * 3 + i], 480, KEY_DIR_10 + i * KEY_DIR_20, 1);
                }
            }
        }
        setFont(0, KEY_DIR_16);
        bgm_req(app, app.bk_bgm);
        drag_area_set(0, -screen_ofx, -screen_ofy, screen_width, screen_height, 0, 0, 0, 0, 0, 0, 0, 0);
        if (app.menu_pos_add_x != 0)
        {
            // Pending draws are flushed before the clip is set, so only the sliding list is
            // clipped to the 840x372 window at (60,148). baseX and baseY then move row positions
            // into that window's local coordinates.
            req_flush(1);
            g2d_req_init(layer_zoom[cam_layer], 60 + screen_ofx, 148 - screen_ofy, 840f, 372f, 420f, 186f);
            baseX -= 60 + screen_ofx;
            baseY -= 148 + screen_ofy;
            passCount = 2;
        }
        // At rest one pass draws the current page. During a slide a second pass draws the
        // neighbour 960 pixels away. Example: selOptSta 4 and menu_pos_add_x 300 make dir -1, so
        // pass two draws page start 0 at x offset baseX + 300 - 960 = baseX - 660.
        for (k = 0; k < passCount; k++)
        {
            pageX = baseX + app.menu_pos_add_x;
            if (k != 0 && app.menu_pos_add_x > 0)
            {
                dir = -1;
            }
            if (app.menu_flick_jump_idx >= 0 && k > 0)
            {
                selOptSta = app.menu_flick_jump_idx;
            }
            else
            {
                selOptSta += 4 * k * dir;
            }
            pageX += 960 * (k * dir);
            pageY = baseY;
            rowCount = 4;
            // A page starting at 4 shows three rows, so rows 5 and 6 land at l = 1 and 2, giving y
            // 176 + 84 = 260 and 344. Those are the y values used for their fixed drag keys.
            if (selOptSta == 4)
            {
                rowCount = 3;
            }
            int optCount = opt_dat_idx.Length;
            // Rows on the last partial page = count % 4. With 10 options, lastPageStart = 8, so a page
            // starting at 8 shows 2 rows.
            int lastPageStart = optCount / 4 * 4;
            if (lastPageStart == optCount)
            {
                lastPageStart -= 4;
            }
            else if (selOptSta >= lastPageStart)
            {
                rowCount = optCount % 4;
            }
            for (l = 0; l < rowCount; l++)
            {
                j = selOptSta + l;
                num12 = opt_dat_idx[j];
                num3 = 3;
                if (app.selOpt == j && app.selEula == 0 && (app.selGrp != 0 || app.title_jump != 0))
                {
                    num3 = 0;
                }
                int rowOfsY = 0;
                // Rows for indices 4 to 7 are pushed down by KEY_DIR_28. The volume key rectangles
                // and gauges add the same rowOfsY.
                if (j >= 4 && j <= 7)
                {
                    rowOfsY = KEY_DIR_28;
                }
                int winMode = 4;
                int keyId = 0;
                // Touch keys are assigned only while the list is at rest and no sub-menu is open.
                // Rows 5 and 6 get wide drag keys over the gauge: when selected the key covers x
                // 476 to 912, otherwise the full 960 width. Other rows get key KEY_DIR_2 + l.
                if (app.menu_pos_add_x == 0 && app.selSubMnu == 0)
                {
                    if (j == 5)
                    {
                        keyId = KEY_DIR_ANA_ALL2;
                        if (app.selOpt == j && app.selEula == 0)
                        {
                            sys_key_req(keyId, 476, 260 + rowOfsY, 436, KEY_DIR_28, 1, 2);
                        }
                        else
                        {
                            sys_key_req(keyId, 0, 260 + rowOfsY, 960, KEY_DIR_28, 1, 2);
                        }
                    }
                    else if (j == 6)
                    {
                        keyId = KEY_DIR_ANA_ALL3;
                        if (app.selOpt == j && app.selEula == 0)
                        {
                            sys_key_req(keyId, 476, 344 + rowOfsY, 436, KEY_DIR_28, 1, 2);
                        }
                        else
                        {
                            sys_key_req(keyId, 0, 344 + rowOfsY, 960, KEY_DIR_28, 1, 2);
                        }
                    }
                    else
                    {
                        keyId = KEY_DIR_2 + l;
                    }
                }
                __setColor(app, 16777215);
                setShadowColor(app, 0);
                num3 = 100;
                // Option 3 is greyed out during a battle jump or from the title. Its value shows
                // as dashes, and keyId is cleared so it gets no touch key.
                if (j == 3 && (app.btl_jump != 0 || app.title_jump != 0))
                {
                    __setColor(app, 9737364);
                    num3 = KEY_DIR_ANA_ALL;
                }
                if (japan)
                {
                    if (j >= 5 && j <= 6)
                    {
                        drawString_sub(app, opt_idx_str[num12], pageX + KEY_DIR_MAX + KEY_DIR_22, pageY + 176 + 84 * l + rowOfsY, 8);
                    }
                    else
                    {
                        drawString_sub(app, opt_idx_str[num12], pageX + KEY_DIR_MAX + KEY_DIR_22, pageY + 176 + 84 * l + rowOfsY, 8);
                    }
                }
                else if (j >= 5 && j <= 6)
                {
                    drawString_sub(app, e_opt_idx_str[num12], pageX + KEY_DIR_MAX + KEY_DIR_22, pageY + 176 + 84 * l + rowOfsY, 8);
                }
                else
                {
                    drawString_sub(app, e_opt_idx_str[num12], pageX + KEY_DIR_MAX + KEY_DIR_22, pageY + 176 + 84 * l + rowOfsY, 8);
                }
                num3 = 1;
                setHutiColor(app, 0);
                // Only the selected row is highlighted, and only when the EULA button is not
                // focused and the list has focus (selGrp nonzero) or was opened from the title. It
                // gets the highlight colour, string flag 4 and window mode bit 16384; that bit
                // also gates the moving arrow on gauge rows.
                if (app.selOpt == j && app.selEula == 0)
                {
                    if (app.selGrp != 0 || app.title_jump != 0)
                    {
                        __setColor(app, 16776960);
                        num3 |= 4;
                        winMode |= 16384;
                    }
                }
                else
                {
                    __setColor(app, 16777215);
                }
                if (j == 3 && (app.btl_jump != 0 || app.title_jump != 0))
                {
                    __setColor(app, 8947848);
                    keyId = 0;
                }
                // Rows other than 5 and 6 show value text. sys_sav_tbl maps the table index to a
                // sys_save slot; a negative entry leaves valIdx at 0, so the first name is shown.
                if (j < 5 || j > 6)
                {
                    valX = 694;
                    valY = 176 + 84 * l + rowOfsY;
                    valIdx = 0;
                    if (sys_sav_tbl[num12] >= 0)
                    {
                        valIdx = app.sys_save[(int)sys_sav_tbl[num12]];
                    }
                    draw_win_cur_area(app, pageX + 496, pageY + 160 + l * 84 + rowOfsY, 396, 64, winMode, 1, 100, keyId);
                    if (j == 3 && (app.btl_jump != 0 || app.title_jump != 0))
                    {
                        drawString_sub(app, "－－－", pageX + valX, pageY + valY, num3);
                    }
                    else if (japan)
                    {
                        drawString_sub_key(app, opt_dat_str[num12][valIdx], pageX + valX, pageY + valY, num3, keyId);
                    }
                    else
                    {
                        drawString_sub_key(app, e_opt_dat_str[num12][valIdx], pageX + valX, pageY + valY, num3, keyId);
                    }
                }
                else if ((winMode & 16384) != 0)
                {
                    // The arrow beside a selected gauge row shifts 0 to 3 pixels left, changing
                    // every 4 ticks: sysTim 13 gives 13 / 4 % 4 = 3.
                    draw_ptn(app, 216, pageX + 496 - KEY_DIR_6 - KEY_DIR_21 - app.sysTim / 4 % 4, pageY + 160 + l * 84 + rowOfsY);
                }
                // Gauge rows read their value straight from sys_save slots 2 and KEY_DIR_12
                // instead of through sys_sav_tbl. Their y values match the row text positions for
                // l = 1 and 2 on the page starting at 4.
                if (j == 5)
                {
                    vol_gage_draw(app, app.sys_save[2], 100, pageX + 500, pageY + 260 + rowOfsY, 388);
                }
                else if (j == 6)
                {
                    vol_gage_draw(app, app.sys_save[KEY_DIR_12], 100, pageX + 500, pageY + 260 + 84 + rowOfsY, 388);
                }
            }
        }
        // Ends the clipped section begun before the passes, flushing the sliding rows and
        // resetting g2d_req_init with only the zoom before the arrows and version line are drawn.
        if (app.menu_pos_add_x != 0)
        {
            req_flush(1);
            g2d_req_init(layer_zoom[cam_layer]);
        }
        if (app.selEula == 0)
        {
            menu_allow_draw(app, KEY_DIR_10, 912, 316);
        }
        __setColor(app, 16777215);
        setShadowColor(app, 0);
        if (shared_data.crack_flg != 0)
        {
            text += "a";
        }
        string verLine;
        int verX = KEY_DIR_26;
        int verY = 609;
        int pad = 10;
        // app.selEqu chooses between ver_str, plus any suffix collected in text, and a fixed build
        // string. menu_option_ret and menu_setting_ret both clear selEqu on exit.
        if (app.selEqu == 0)
        {
            verLine = ver_str + text;
        }
        else
        {
            verLine = "Build:2018/05/23 11:30";
        }
        drawString_sub(app, verLine, verX, verY, 8);
        // The version line's touch key is padded by pad on every side. Its width is the string
        // width + 20 and its height is font_size + 20.
        sys_key_req(KEY_DIR_11, verX - pad, verY - pad, get_str_width(verLine) + pad * 2, font_size + pad * 2, 1, 2);
        // selSubMnu 1 shows a yes/no prompt over back_mesh_draw's background. It uses question set
        // 8 when row 4 is selected and set 9 otherwise. The cursor argument (selAsk + 1) & 1 swaps
        // 0 and 1, so selAsk 0 draws cursor position 1.
        if (app.selSubMnu != 0 && app.selSubMnu == 1)
        {
            back_mesh_draw(app);

            if (japan)
            {
                if (app.selOpt == 4 && app.selEula == 0)
                {
                    sel_window_draw(app, 5, 220, menu_sel_str_tbl[8], menu_sel_ans_str_tbl[8], 2, app.selAsk + 1 & 1, KEY_DIR_1);
                }
                else
                {
                    sel_window_draw(app, 5, 220, menu_sel_str_tbl[9], menu_sel_ans_str_tbl[9], 2, app.selAsk + 1 & 1, KEY_DIR_1);
                }
            }
            else if (app.selOpt == 4 && app.selEula == 0)
            {
                sel_window_draw(app, 5, 220, e_menu_sel_str_tbl[8], e_menu_sel_ans_str_tbl[8], 2, app.selAsk + 1 & 1, KEY_DIR_1);
            }
            else
            {
                sel_window_draw(app, 5, 220, e_menu_sel_str_tbl[9], e_menu_sel_ans_str_tbl[9], 2, app.selAsk + 1 & 1, KEY_DIR_1);
            }
        }
        drawButtonEula(app, app.selEula);
    }

    /// <summary>
    /// Back handler for the option menu. With no sub-menu open it stores sys_save through
    /// data_idx_save, applies vibration and text speed, and copies sys_save[KEY_DIR_11] into
    /// scr_flg[140]. It then resets the selection fields and returns to menu 7 before kill_menu.
    /// With a sub-menu open it only closes the sub-menu.
    /// </summary>
    private void menu_option_ret(GameLib app)
    {
        if (app.selSubMnu == 0)
        {
            data_idx_save(app, app.sys_save, 0, 0, 356);
            vib_time_set(app, 99);
            txt_spd_chg(app);
            app.scr_flg[140] = app.sys_save[KEY_DIR_11];
            app.chrMakChk = true;
            app.selMnu = 7;
            sel_ctrl_sub_init(app, 2, app.selSys, 7, 4, 1);
            app.sub_cock_draw_cancel_flg = 0;
            app.selGrp = 0;
            app.selOpt = 0;
            app.genCnt = 0;
            app.selEqu = 0;
            kill_menu();
            return;
        }
        app.selSubMnu = 0;
    }

    /// <summary>
    /// Resets the pad screen's focus and movement state, and loads the stored pad offset from
    /// shared_data.key_disp_ofs[0] into selEqu (x) and genCnt (y). When opened from the title it
    /// only sets sub_menu_flg and registers no delegates, so leaving is handled in
    /// menu_setting_ctrl's title branch.
    /// </summary>
    private void menu_setting_init(GameLib app)
    {
        app.selAsk = 0;
        app.genFlg = 0;
        app.selEqu = shared_data.key_disp_ofs[0].ofsX;
        app.genCnt = shared_data.key_disp_ofs[0].ofsY;
        app.selItm = 0;
        app.selUse = 0;
        if (app.title_jump != 0)
        {
            app.sub_menu_flg = 1;
            return;
        }
        add_menu(new gameSystem.Delegate(menu_setting_ctrl), new gameSystem.Delegate(menu_setting_draw), new gameSystem.Delegate(menu_setting_ret));
    }

    /// <summary>
    /// Per-frame input for the pad screen, skipped while menu_act_time is nonzero. With focus, a
    /// touch drag or held arrows in move mode (selItm) move the pad, clamped to the placement
    /// square. Otherwise select or a tap runs the focused control, the left arrow enters move mode,
    /// and up/down cycle selAsk.
    /// </summary>
    private void menu_setting_ctrl(GameLib app)
    {
        int tapSelect = 0;
        int padBaseX = KEY_DIR_30;
        int padBaseY = 340;
        if (app.menu_act_time == 0 && app.title_menu_end_flg == 0)
        {
            if (app.selGrp != 0 || app.title_jump != 0)
            {
                // A touch released on one of the on-screen buttons, with none of the mask 1225
                // keys held, picks that button. In touch mode, or when the button is already
                // selected, tapSelect = 1 also fires it this frame, as if select were pressed.
                if ((app.joyCnt & 1225L) == 0L && (app.joyOldOffTrg & 245760L) != 0L)
                {
                    int sc_key_idx = get_sc_key_idx(app.joyOldOffTrg & 245760L);
                    if (sc_key_idx != app.selAsk)
                    {
                        app.selAsk = sc_key_idx;
                        if (touch_mode == 0)
                        {
                            snd_req_sub(app, KEY_DIR_9, 1);
                        }
                        else
                        {
                            tapSelect = 1;
                        }
                    }
                    else
                    {
                        tapSelect = 1;
                    }
                }
                if ((app.joy & _KEY_DIR_ANA_ALL2) != 0L || (app.selItm != 0 && (app.joy & DEF_KEY_MOVE) != 0L))
                {
                    // The pad size comes from get_sys_image_size and is scaled to 120% under the
                    // same two sys_save conditions that menu_setting_draw uses for padZoom, so
                    // clamping matches the drawn size.
                    int sys_image_size = get_sys_image_size(2, 0);
                    int sys_image_size2 = get_sys_image_size(2, 1);
                    if (app.sys_save[KEY_DIR_14] == 3 || app.sys_save[KEY_DIR_28] == 1)
                    {
                        sys_image_size = sys_image_size * 120 / 100;
                        sys_image_size2 = sys_image_size2 * 120 / 100;
                    }
                    if ((app.joy & _KEY_DIR_ANA_ALL2) != 0L)
                    {
                        // Dragging centres the pad on the touch point: offset = touch − half the
                        // image size − origin (padBaseX, padBaseY).
                        app.selEqu = shared_data.analog_gage_x_w[1] - sys_image_size / 2 - padBaseX;
                        app.genCnt = shared_data.analog_gage_y_w[1] - sys_image_size2 / 2 - padBaseY - this.screen_ofy * 2;
                    }
                    else
                    {
                        // Each held arrow moves the pad 10 + selUse pixels and then raises selUse,
                        // capped at 10, so holding gives steps of 10, 11 and so on up to 20 per
                        // frame. Several arrows held together each add to selUse in the same
                        // frame.
                        if ((app.joy & 1L) != 0L)
                        {
                            app.genCnt -= 10 + app.selUse;
                            app.selUse++;
                            if (app.selUse > 10)
                            {
                                app.selUse = 10;
                            }
                        }
                        if ((app.joy & 8L) != 0L)
                        {
                            app.genCnt += 10 + app.selUse;
                            app.selUse++;
                            if (app.selUse > 10)
                            {
                                app.selUse = 10;
                            }
                        }
                        if ((app.joy & 128L) != 0L)
                        {
                            app.selEqu -= 10 + app.selUse;
                            app.selUse++;
                            if (app.selUse > 10)
                            {
                                app.selUse = 10;
                            }
                        }
                        if ((app.joy & 64L) != 0L)
                        {
                            app.selEqu += 10 + app.selUse;
                            app.selUse++;
                            if (app.selUse > 10)
                            {
                                app.selUse = 10;
                            }
                        }
                    }
                    // Keeps the pad's edges between KEY_DIR_16 and 470 on x and between 170 and
                    // 610 on y. With padBaseY 340 and a pad 100 high, genCnt is held between -170
                    // and 170.
                    if (padBaseX + app.selEqu < KEY_DIR_16)
                    {
                        app.selEqu = KEY_DIR_16 - padBaseX;
                    }
                    else if (padBaseX + app.selEqu + sys_image_size > 470)
                    {
                        app.selEqu = 470 - padBaseX - sys_image_size;
                    }
                    if (padBaseY + app.genCnt < 170)
                    {
                        app.genCnt = 170 - padBaseY;
                    }
                    else if (padBaseY + app.genCnt + sys_image_size2 > 610)
                    {
                        app.genCnt = 610 - padBaseY - sys_image_size2;
                    }
                }
                else
                {
                    // In move mode without a tap, select is ignored; the frame only resets the
                    // step acceleration once no arrow is held.
                    if (app.selItm != 0 && tapSelect != 1)
                    {
                        if ((app.joy & DEF_KEY_MOVE) == 0L)
                        {
                            app.selUse = 0;
                        }
                    }
                    else if ((app.joyTrg & _KEY_DIR_SELECT) != 0L || tapSelect == 1)
                    {
                        snd_req_sub(app, KEY_DIR_10, 1);
                        // Confirm sets genFlg so the position is kept. From the title it applies
                        // and saves the position and sys_save at once, then leaves through
                        // sub_menu_flg. Otherwise menu_setting_ret does the saving and closes the
                        // menu.
                        if (app.selAsk == 0)
                        {
                            app.genFlg = 1;
                            if (app.title_jump != 0)
                            {
                                app.genFlg = 0;
                                app.sub_menu_flg = 0;
                                app.selItm = 0;
                                app.selUse = 0;
                                key_pos_chg(app.selEqu, app.genCnt);
                                key_pos_save(app, app.selEqu, app.genCnt);
                                data_idx_save(app, app.sys_save, 0, 0, 356);
                            }
                            else
                            {
                                app.selItm = 0;
                                app.selUse = 0;
                                menu_setting_ret(app);
                            }
                        }
                        else if (app.selAsk == 1)
                        {
                            // Redo restores offset 0,0 and both transparencies to 100 without
                            // saving. With the enlarged pad the y offset puts its bottom edge on
                            // 610: for size 100 that is 610 - (340 + 120) = 150.
                            app.selEqu = 0;
                            app.genCnt = 0;
                            app.sys_save[KEY_DIR_30] = 100;
                            app.sys_save[141] = 100;
                            if (app.sys_save[KEY_DIR_14] == 3 || app.sys_save[KEY_DIR_28] == 1)
                            {
                                app.genCnt = 610 - (padBaseY + get_sys_image_size(2, 1) * 120 / 100);
                            }
                        }
                        else if (app.selAsk == 2)
                        {
                            // Transparency steps by 10 and wraps past 100 to 10, so it cycles 10
                            // to 100: 90 becomes 100 and 100 becomes 10. Each change is saved
                            // immediately.
                            app.sys_save[KEY_DIR_30] += 10;
                            if (app.sys_save[KEY_DIR_30] > 100)
                            {
                                app.sys_save[KEY_DIR_30] = 10;
                            }
                            data_idx_save(app, app.sys_save, 0, 0, 356);
                        }
                        else
                        {
                            app.sys_save[141] += 10;
                            if (app.sys_save[141] > 100)
                            {
                                app.sys_save[141] = 10;
                            }
                            data_idx_save(app, app.sys_save, 0, 0, 356);
                        }
                    }
                    else if ((app.joyCnt & 128L) != 0L)
                    {
                        // The left arrow enters move mode; from then on the arrows move the pad
                        // instead of changing focus.
                        snd_req_sub(app, KEY_DIR_9, 1);
                        app.selItm = 1;
                    }
                    else if ((app.joyCnt & 9L) != 0L)
                    {
                        snd_req_sub(app, KEY_DIR_9, 1);
                        if ((app.joyCnt & 8L) != 0L)
                        {
                            // Down increments and up decrements selAsk, wrapping 3 to 0 and 0 to
                            // 3.
                            app.selAsk++;
                            if (app.selAsk > 3)
                            {
                                app.selAsk = 0;
                            }
                        }
                        else
                        {
                            app.selAsk--;
                            if (app.selAsk < 0)
                            {
                                app.selAsk = 3;
                            }
                        }
                    }
                }
            }
        }
        // From the title this screen has no registered ret handler, so leaving happens here. When
        // title_menu_end_flg is set, control passes to menu_option_ctrl after clearing the pad
        // state. Soft key 1 first leaves move mode; pressed again, it closes with genFlg cleared,
        // so nothing is applied.
        if (app.title_jump != 0 && app.menu_act_time == 0)
        {
            if (app.title_menu_end_flg != 0)
            {
                app.sub_menu_flg = 0;
                app.genFlg = 0;
                app.genCnt = 0;
                menu_option_ctrl(app);
            }
            else if ((app.joyTrg & _KEY_DIR_SOFT1) != 0L)
            {
                snd_req_sub(app, KEY_DIR_10, 1);
                if (app.selItm != 0)
                {
                    app.selItm = 0;
                }
                else
                {
                    app.genFlg = 0;
                    app.genCnt = 0;
                    app.selEqu = 0;
                    app.sub_menu_flg = 0;
                }
            }
        }
    }

    /// <summary>
    /// Draws the pad screen: the placement square, the pad sprite at base (KEY_DIR_30, 340) plus
    /// the offsets with alpha sys_save[KEY_DIR_30], and a button preview with alpha sys_save[141].
    /// It also draws two percentage boxes and the Confirm/Redo buttons, registering touch keys for
    /// the square, the boxes and the buttons.
    /// </summary>
    private void menu_setting_draw(GameLib app)
    {
        int padX;
        int padY;
        int padZoom;
        string[] btnStr = new string[] { "決\u3000定", "やりなおし" };
        string[] e_btnStr = new string[] { "Confirm", "Redo" };
        window_draw(app, -screen_ofx, -screen_ofy, screen_width, screen_height, 1, 0, 100, 100);
        window_draw(app, 0, 0, 960, 96, KEY_DIR_18, 0, 100, 100);
        window_draw(app, 476, 96, 474, 438, 1, 0, 100, 100);
        fillRectRGB(KEY_DIR_16 - this.disp_size_ofs, 170 + this.screen_ofy, 440, 440, -855694593, 0, 1);
        padX = KEY_DIR_30 + app.selEqu - this.disp_size_ofs;
        padY = 340 + app.genCnt + this.screen_ofy;
        padZoom = 100;
        // Uses the same condition and 120% arithmetic as the clamps in menu_setting_ctrl, so the
        // drawn and clamped sizes agree.
        if (app.sys_save[KEY_DIR_14] == 3 || app.sys_save[KEY_DIR_28] == 1)
        {
            padZoom = padZoom * 120 / 100;
        }
        SprReqSub(this.shared_data.sys_tex_font[2], padX, padY, -1, -1, -1, -1, 0, 0, padZoom, padZoom, 0, -1, 0, (int)app.sys_save[KEY_DIR_30], 100);
        sys_key_req(KEY_DIR_ANA_ALL2, KEY_DIR_16 - this.disp_size_ofs, 170 + this.screen_ofy, 440, 440, 1, 2);
        draw_ptn_sub2(app, 71, KEY_DIR_30, 96, 100, 100, 0, (int)app.sys_save[141], 100, 0, 0, 0, 0, 0, 0);
        __setColor(app, 16777215);
        setShadowColor(app, 0);
        int btnX;
        int btnY;
        if (japan)
        {
            drawString_sub(app, "操作パッド、ボタンの透明度設定", 710, 116, 1);
            drawString_sub(app, "その他のボタンの透明度設定", 710, 232, 1);
        }
        else
        {
            drawString_sub(app, "Gamepad Transparency", 710, 116, 1);
            drawString_sub(app, "Other Button Transparency", 710, 232, 1);
        }
        int winMode = 4;
        int strType = 1;
        __setColor(app, 16777215);
        // A control is highlighted only when selAsk points at it, sys_save[KEY_DIR_17] is nonzero
        // and move mode is off.
        if (app.selAsk == 2 && app.sys_save[KEY_DIR_17] != 0 && app.selItm == 0)
        {
            winMode |= 16384;
            __setColor(app, 16776960);
            strType |= 4;
        }
        draw_win_cur_area(app, 614, 151, 208, 70, winMode, 1, 100, KEY_DIR_2);
        drawString_sub_key(app, string.Empty + get_str_large_num(app, (int)app.sys_save[KEY_DIR_30], 1) + "%", 718, 174, strType, KEY_DIR_2);
        winMode = 4;
        strType = 1;
        __setColor(app, 16777215);
        if (app.selAsk == 3 && app.sys_save[KEY_DIR_17] != 0 && app.selItm == 0)
        {
            winMode |= 16384;
            __setColor(app, 16776960);
            strType |= 4;
        }
        draw_win_cur_area(app, 614, 268, 208, 70, winMode, 1, 100, KEY_DIR_3);
        drawString_sub_key(app, string.Empty + get_str_large_num(app, (int)app.sys_save[141], 1) + "%", 718, 290, strType, KEY_DIR_3);
        __setColor(app, 16777215);
        if (japan)
        {
            drawString_sub(app, "画面左下の操作パッドをタップ、もしくはドラッグしてください。", 480, KEY_DIR_SC_UP, 9);
            drawString_sub(app, "左の四角いエリア内であればどこでも自由に配置できます。", 480, KEY_DIR_ANA_ALL2, 9);
        }
        else
        {
            drawString_sub(app, "This can be adjusted as needed by simply tapping or dragging", 480, KEY_DIR_SC_UP, 9);
            drawString_sub(app, "anywhere in the specified area on the left.", 480, KEY_DIR_ANA_ALL2, 9);
        }
        // Button i is highlighted when selAsk equals i, so index 0 is Confirm and 1 is Redo,
        // matching the selAsk cases in menu_setting_ctrl.
        for (int i = 0; i < 2; i++)
        {
            btnX = 564;
            btnY = 343 + i * 80 + KEY_DIR_10;
            winMode = 4;
            strType = 1;
            __setColor(app, 16777215);
            if (i == app.selAsk && app.sys_save[KEY_DIR_17] != 0 && app.selItm == 0)
            {
                winMode |= 16384;
                __setColor(app, 16776960);
                strType |= 4;
            }
            draw_win_cur_area(app, btnX, btnY, 310, 70, winMode, 1, 100, 14 + i);
            if (japan)
            {
                drawString_sub_key(app, btnStr[i], btnX + 155, btnY + KEY_DIR_9, strType, 14 + i);
            }
            else
            {
                drawString_sub_key(app, e_btnStr[i], btnX + 155, btnY + KEY_DIR_9, strType, 14 + i);
            }
        }
    }

    /// <summary>
    /// Back handler for the pad screen. In move mode it only leaves move mode. Otherwise it applies
    /// and saves the pad position if Confirm set genFlg, then clears the offsets and pops the menu.
    /// Clearing selEqu also returns menu_option_draw's version line to ver_str.
    /// </summary>
    private void menu_setting_ret(GameLib app)
    {
        if (app.selItm != 0)
        {
            app.selItm = 0;
            return;
        }
        if (app.genFlg != 0)
        {
            key_pos_chg(app.selEqu, app.genCnt);
            key_pos_save(app, app.selEqu, app.genCnt);
        }
        app.genFlg = 0;
        app.genCnt = 0;
        app.selEqu = 0;
        kill_menu();
    }

    /// <summary>
    /// Starts the help screen at index 0 with selGrp 3 and sets GSYS.res_unload_req_flg. In game it
    /// registers the help ctrl/draw/ret trio and sets sub_cock_draw_cancel_flg. From the title it
    /// instead sets sftKeyChg2 to 31 and gamPha to 18. Both paths then initialise the selection and
    /// set help_idx_ana_y to -1.
    /// </summary>
    private void menu_help_init(GameLib app)
    {
        app.sftKeyChg = 3;
        app.sftKeyChg2 = 0;
        app.help_sub_idx = 0;
        app.help_idx = app.help_sub_idx;
        app.help_idx_sta = 0;
        app.selGrp = 3;
        GSYS.res_unload_req_flg = 1;
        if (app.title_jump == 0)
        {
            add_menu(new gameSystem.Delegate(menu_help_ctrl), new gameSystem.Delegate(menu_help_draw), new gameSystem.Delegate(menu_help_ret));
            app.sub_cock_draw_cancel_flg = 1;
        }
        else
        {
            app.sftKeyChg2 = 31;
            app.gamPha = 18;
        }
        sel_ctrl_sub_init(app, 2, app.help_sub_idx, 10, 2, 1);
        app.sys_menu_pha = 0;
        app.help_idx_ana_y = -1;
        app.help_idx_ana_spd = 0;
        app.genCnt = 0;
    }
}

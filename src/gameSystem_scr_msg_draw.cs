/*
 * Draws the script message layer and applies script writes to flags and variables. scr_name_draw
 * and scr_msg_draw run while drawing. The name plate puts the speaker into now_scr_msg[0]. The
 * message window reveals text by scr_msg_put_cnt, plays a typing sound through the static
 * snd_msg_req and old_all_msg_put_cnt counters, and lays out shop, money, quest and choice panels;
 * uin_cnt_copy carries the choice count from one call into the next. scr_msg_code_set passes the
 * same lines through _code_drawString with other count limits. scr_flg_set and scr_hensu_set are
 * guarded write paths that keep the old value for a change check, and scr_hensu_set index 9999
 * sets scr_unprotect_flg, which lifts the index limits of both.
 */
using System;
using UnityEngine;
using System.Resources;

public partial class gameSystem
{
    //----　ユーザー変数、ワークの文字列 --------

    //---　クエスト名 リスト　-----
    // Quest numbers 0..199 (flags scr_flg[400..599]).
    private string[] quest_name_tbl = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Select(System.Linq.Enumerable.Range(0, 200), n => "クエスト" + n));

    /// <summary>
    /// English counterpart of quest_name_tbl, indexed by the same quest number (script variable 249
    /// minus one); japan picks which table is read.
    /// </summary>
    private string[] e_quest_name_tbl = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Select(System.Linq.Enumerable.Range(0, 200), n => "Quest " + n));

    //---　クエスト説明文 リスト　-----
    // Main quests (below 100): one line, shown in the save slot list; 100..124: the eight entries below;
    // from 125: six condition entries.
    private string[][] quest_setumei_tbl = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Select(System.Linq.Enumerable.Range(0, 200), n =>
        n < 100 ? new string[] { "クエスト" + n + "の内容" } :
        n < 125 ? new string[] { "依頼主", "場所", "クエスト" + n + "の内容", "", "", "報酬", "", "" } :
        new string[] { "条件", "", "", "", "", "" }));

    /// <summary>
    /// Description rows per quest, indexed like the Japanese table. Below quest 125, entry 0 is the
    /// client, 1 the location, 2 and 3 the text lines (read only when the row has at least five
    /// entries) and 5 the reward (at least eight). From 125 up, entries 0 to 5 are joined in pairs
    /// into three condition lines.
    /// </summary>
    private string[][] e_quest_setumei_tbl = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Select(System.Linq.Enumerable.Range(0, 200), n =>
        n < 100 ? new string[] { "Details of quest " + n } :
        n < 125 ? new string[] { "Client", "Location", "Details of quest " + n, "", "", "Reward", "", "" } :
        new string[] { "Condition", "", "", "", "", "" }));

    //歴史向けで並び替えが必要になる項目のリスト


    //---------------------------------

    //---　キャラ名　色の設定テーブル　-----

    private int[] chr_name_col;//TBL
    //---------------------------------

    //---　返答メニュー と 会話ログのテーブル　-----

    /// <summary>
    /// [scr_hensu[250]][kind] the shop choice's first line: kind 0 inn (not drawn), 1 item shop
    /// (scr_hensu[464] 0), 2 weapon shop (464 1), 3 any other.
    /// </summary>
    private string[,] shop_sel_msg_tbl = { { "", "いらっしゃいませ！", "いらっしゃいませ！", "いらっしゃいませ！" } };

    /// <summary>
    /// English counterpart with the same rows and columns.
    /// </summary>
    private string[,] e_shop_sel_msg_tbl = { { "", "Welcome to my shop!", "Welcome to my shop!", "Welcome to my shop!" } };

    //---　ユーザー指定の値範囲テーブル　-----
    private short[] hensu_min_max_chk_tbl;

    /// <summary>
    /// Typing sound request shared by all instances. While it is nonzero, a change in a line's draw
    /// count plays one sound and resets it to zero; otherwise each scr_msg_draw call counts it down
    /// by one.
    /// </summary>
    private static int snd_msg_req;
    /// <summary>
    /// Last all_msg_put_cnt seen per message line (slots 0 to 2), so the sound fires only when a
    /// line's count moves.
    /// </summary>
    private static int[] old_all_msg_put_cnt = new int[4];
    /// <summary>
    /// Reset to zero before each line is drawn in scr_msg_draw and compared afterwards, so any
    /// change comes from that _code_drawString call.
    /// </summary>
    private static int all_msg_put_cnt;
    /********************************************************/
    /*		メッセージウィンドウ(人名ウィンドウ)の描画				*/
    /********************************************************/
    private void scr_name_draw(gameSystem.GameLib app)
    {
        // Draws the speaker name plate at (0, 448 + screen_ofy) and records the speaker for the
        // message log.
        int x, y;
        int sa_x = 0;
        int sa_y = 448 + screen_ofy;
        // A name_win_cod of 999 suppresses the plate; nothing is drawn and now_scr_msg[0] keeps
        // its previous value.
        if (app.name_win_cod != 999)
        {
            // The plate is drawn when no effect is active, when mov_next_flg is set, or when the
            // effect mode in the low seven bits of efe_draw_flg is anything but 1, 2 or 3. Masking
            // with 127 keeps bit 0x80 out of the mode test.
            if (app.efe_draw_flg == 0 || (app.mov_next_flg | ((app.efe_draw_flg & 127) != 2 && (app.efe_draw_flg & 127) != 3 && (app.efe_draw_flg & 127) != 1)))
            {
                // The plate is held back while effect_req_cnt exceeds tefe_lock_cnt, unless gamPha
                // equals KEY_DIR_MAX.
                if (shared_data.effect_req_cnt <= app.tefe_lock_cnt || (app.gamPha == KEY_DIR_MAX))
                {
                    name_window_draw(app, sa_x, sa_y);
                    setFont(0, KEY_DIR_16);
                    // The name text sits 178 right of and 9 below the plate origin.
                    x = sa_x + 178;
                    y = sa_y + 9;
                    if (app.name_win_idx < 11)
                    {
                        __setColor(app, chr_name_col[app.name_win_idx]);
                    }
                    else
                    {
                        __setColor(app, chr_name_col[11]);//名無し
                    }
                    setShadowColor(app, 0);
                    drawString_sub(app, get_chr_name(app, app.name_win_idx), x, y, 9);
                    // The speaker name goes into log slot 0. It is blanked while the speaker
                    // equals keep_scr_name_idx, so the name is not recorded again for that
                    // speaker.
                    app.now_scr_msg[0] = get_chr_name(app, app.name_win_idx);//システムメッセージ　会話ログ
                    if (app.name_win_idx == app.keep_scr_name_idx)
                    {
                        app.now_scr_msg[0] = string.Empty;
                    }
                    setFont(0, KEY_DIR_16);
                }
            }
        }
    }

    /****************************************************/
    /*	スクリプトのメッセージウィンドウ描画処理			*/
    /****************************************************/
    private void scr_msg_draw(gameSystem.GameLib app)
    {
        int sx;
        int sx_wk;
        int sa_x = 0;
        int sa_y = 0;
        int x, y;
        int tx, ty = KEY_DIR_11;
        sbyte up_flg;
        int user_x;
        short uin_max;

        msg_bust_clr_flg = 0;

        int sa_max;
        int sa_y_wk = -1;
        int line, count;
        int ity;
        int idx;
        int center_y;
        int scr_y;
        int line_hei;
        int px = 0;
        int sinc;
        int izw_tmp;
        int izw_tmp2;
        int work;
        int win_flg;
        int quest_no;
        int quest_ofy;
        //演出Ｐ用
        msg_show_flg = 4;//演出Ｐの文字描画が正常位置にあるかどうか

        app.scr_msg_draw_cnt++;
        // Per-line keep markers are cleared on every call. The log buffers now_scr_msg and
        // save_now_scr_msg, all four slots, are wiped only when scr_msg_draw_chk is 100 or more.
        for (x = 0; x < 4; x++)
        {
            app.scr_keep_msg_line[x] = 0;
            if (app.scr_msg_draw_chk >= 100)
            {
                app.now_scr_msg[x] = "";
                app.save_now_scr_msg[x] = "";
            }
        }
        setFont(0, KEY_DIR_16);

        // The caller's up flag and user x are saved here and written back once the text position
        // is worked out, so the backup values loaded just below only shape this call's layout.
        up_flg = app.scr_msg_up_flg;
        user_x = app.scr_msg_user_x;

        //---戦闘マップ内でのメッセージボックスのＹ座標を保存しておくための処理---ここから

        if (app.scr_msg_shop_msg_flg == 0)
        {
            if (app.yad_plate_flg == 0 || app.yad_plate_flg == 2)
            {
                // Right after a wait ends (scr_msg_wait 0 following 1) with a valid message index,
                // no shop, and yad_plate_flg 0 or 2, the position saved with the previous message
                // is loaded so its replayed lines appear where they were.
                if (app.scr_msg_wait == 0 && app.old_scr_msg_wait == 1 && app.scr_msg_idx != -1)
                {
                    app.scr_msg_up_flg = app.bk_scr_msg_up_flg;
                    app.scr_msg_user_x = app.bk_scr_msg_user_x;
                    app.scr_msg_user_y = app.bk_scr_msg_user_y;
                }
            }
        }

        // For a raised window, the base offset KEY_DIR_11 moves up by 10 when uin_cnt_max is 2,
        // otherwise by KEY_DIR_6.
        if (app.scr_msg_up_flg != 0)
        {
            if (app.uin_cnt_max == 2)
            {
                ty -= 10;
            }
            else
            {
                ty -= KEY_DIR_6;
            }
        }

        // Default left edge of the text; replaced only when the script supplies its own x.
        sx = KEY_ALL_WORK_IDX;

        // 80 is the row step for choice rows. scr_y takes it only in the choice branch below;
        // otherwise rows are KEY_DIR_24 apart.
        sinc = 80;
        px = 0;

        // All text rows are measured from y = 480 + screen_ofy. ty0 seeds three separate bases:
        // izw_tmp2 for the current message, ity for the shop prompt and idx for replayed backup
        // lines.
        int l480ofy = 480 + screen_ofy;
        int ty0 = l480ofy + ty + sa_y;
        izw_tmp2 = ty0;
        ity = ty0;
        idx = ty0;
        // English text is drawn 6 pixels lower on every base.
        if (!japan)
        {

            idx += 6;

            izw_tmp2 += 6;
            ity += 6;
        }
        line_hei = scr_y = KEY_DIR_24;
        izw_tmp = 0;

        // Choice mode. The choice rows start at 195 when there are exactly two choices and at 180
        // otherwise, spaced 80 apart; uin_cnt_copy / 2 is the choice count, so a copy of 4 gives
        // two choices and 195. sa_y_wk records the base from before this change, and the replay
        // loop below draws from sa_y_wk whenever it is set.
        if (app.scr_msg_wait == 2)
        {
            int win_ofy = KEY_DIR_11;
            if (app.bk_scr_msg_up_flg != 0)
            {
                win_ofy -= KEY_DIR_6;
            }
            sa_y_wk = idx;
            idx = l480ofy + win_ofy + sa_x;
            if (app.uin_cnt_copy / 2 == 2)
            {
                izw_tmp2 = 195;
            }
            else
            {
                izw_tmp2 = 180;
            }
            scr_y = sinc;
        }
        else if (app.scr_msg_user_x >= 0)
        {
            // A script-given position overrides both the x and the first row y, measured from 480
            // + screen_ofy.
            sx = app.scr_msg_user_x;
            izw_tmp2 = l480ofy + app.scr_msg_user_y;
        }
        else if (app.scr_tbox_msg_flg != 0)
        {
            // Text box mode centres the block on 331: each line moves the first row up by half a
            // row step, and the box's own up flag lifts it one more full step. When backup lines
            // are being replayed, count is the number of non-empty backup lines instead of
            // scr_msg_line + 1.
            count = app.scr_msg_line + 1;
            if (app.scr_msg_shop_msg_flg == 0)
            {
                if (app.yad_plate_flg == 0 || app.yad_plate_flg == 2)
                {
                    if (app.scr_msg_wait == 0 && app.old_scr_msg_wait == 1 && app.scr_msg_idx != -1)
                    {
                        count = 0;
                        line = 0;
                        for (; line < 3; line++)
                        {
                            if (app.bk_scr_msg[line] != null && app.bk_scr_msg[line].Length > 0)
                            {
                                count++;
                            }
                        }
                    }
                }
            }
            izw_tmp2 = 331 - (scr_y / 2 * count);
            if (app.tbox_scr_msg_up_flg != 0)
            {
                izw_tmp2 -= scr_y;
            }
            setFont(0, KEY_DIR_16);

        }
        /////////////////////////////////////////////////////////////////////////
        //メッセージ表示用branch
        /////////////////////////////////////////////////////////////////////////

        app.scr_msg_up_flg = up_flg;
        app.scr_msg_user_x = user_x;

        // Set to 9999 while the choice section is drawn, then to 1 before the text loop, which
        // adds one per drawn line.
        app.scr_keep_msg_idx2 = 9999;
        // Choice section, entered when choices are open and the selected entry's third uin_posi
        // value is nonzero. In str_tbl, row 1 holds buy and the two sell labels, row 2 holds
        // exchange, and rows 0 and 3 carry no label text, so buttons taken from them show no
        // label.
        if (app.scr_msg_wait == 2 && app.uin_posi[app.sel_idx][2] != 0)
        {
            string[][] str_tbl = new string[][] { new string[] { "", "", "" }, 
                                                  new string[] { "－　買　う　－", "－　武器を売る　－", "－　武器以外を売る　－" },
                                                  new string[] { "－　交　換　－", "" }, new string[] { "", "", "" } };

            string[][] e_str_tbl = new string[][] { new string[] { "", ", ", "" }, 
                                                    new string[] { "－　Buy　－", "－　Sell Weapon　－", "－　Sell Other　－" },
                                                    new string[] { "－　Exchange　－", "" }, new string[] { "", ", ", "" } };

            // Shop money panel in the top right corner: pattern 191 with variable 416 when
            // variable 464 is 3, otherwise pattern 190 with variable 469.
            if (app.scr_msg_shop_msg_flg != 0)
            {
                setFont(0, KEY_DIR_16);
                __setColor(app, 0xffffff);
                if (app.scr_hensu[464] == 3)
                {
                    /* ウィンドウ */
                    tx = 757;
                    ty = -screen_ofy;
                    window_draw(app, tx, ty, 203, KEY_DIR_28, 4, 2, 100, 100);
                    /* 持ち金 */
                    draw_ptn(app, 191, tx + 5, ty + 6);
                    draw_kazu_str_sub(app, sint_get(app, app.scr_hensu, 416), 1, tx + 122 + KEY_DIR_ANA_ALL3, ty + 4, 0, 8, font_size / 2 + 1);
                }
                else
                {
                    /* ウィンドウ */
                    tx = 757;
                    ty = -screen_ofy;
                    window_draw(app, tx, ty, 203, KEY_DIR_28, 1, 2, 100, 100);
                    /* 持ち金 */
                    draw_ptn(app, 190, tx + 5, ty + 6);
                    draw_kazu_str_sub(app, sint_get(app, app.scr_hensu, 469), 1, tx + 122 + KEY_DIR_ANA_ALL3, ty + 4, 0, 8, font_size / 2 + 1);

                }
                setFont(0, KEY_DIR_16);
            }
            else if (app.yad_plate_flg == 0)
            {
                back_mesh_draw(app);
            }
            // Quest panel for the quest in variable 249 minus one. Quests from 125 up are drawn 79
            // pixels lower and have no reward box; below 125 a reward box with a white divider is
            // added.
            if (app.mes_quest_data_draw != 0)
            {
                quest_no = app.scr_hensu[249] - 1;
                quest_ofy = 0;
                if (quest_no >= 125)
                {
                    quest_ofy = 79;
                }
                //背景------------
                window_draw(app, 0, 0, 960, 482, 1, 2, 100, 100);
                window_draw(app, 96, KEY_DIR_2 + quest_ofy, SYS_KEY_BUTTON_MOVE, KEY_DIR_ANA_ALL3, KEY_DIR_18, 2, 100, 100);
                window_draw(app, 96, 76 + quest_ofy, SYS_KEY_BUTTON_MOVE, 244, 1, 2, 100, 100);

                if (quest_no < 125)
                {
                    window_draw(app, 240, 328, 480, 140, 1, 2, 100, 100);
                    __setColor(app, 0xffffff);
                    _fillRect(308, 396, 360, 4);
                }

                __setColor(app, 0xffffff);
                // Below 125 the header shows the quest's ordinal from quest_narabi_tbl, formatted
                // by get_str_large_num with 2; from 125 up it shows the quest name in brackets.
                if (japan)
                {
                    string strloc;
                    if (quest_no < 125)
                    {
                        strloc = string.Format("クエスト{0}", get_str_large_num(app, System.Array.IndexOf(quest_narabi_tbl, (short)quest_no) + 1 - 82, 2));
                    }
                    else
                    {
                        strloc = string.Format("『{0}』", quest_name_tbl[quest_no]);
                    }
                    drawString_sub(app, strloc, 480, KEY_DIR_14 + quest_ofy, 1);
                }
                else
                {
                    string strloc;
                    if (quest_no < 125)
                    {
                        strloc = string.Format("Quest {0}", get_str_large_num(app, System.Array.IndexOf(quest_narabi_tbl, (short)quest_no) + 1 - 82, 2));
                    }
                    else
                    {
                        strloc = string.Format("【{0}】", e_quest_name_tbl[quest_no]);
                    }
                    drawString_sub(app, strloc, 480, KEY_DIR_14 + quest_ofy, 1);
                }
                tx = 96;
                ty = 96 + quest_ofy - KEY_DIR_6;
                if (quest_no < 125)/* 通常クエと歴史クエでは説明文が違うので */
                {
                    if (japan)
                    {
                        drawString_sub(app, get_pname_chg(app, quest_name_tbl[quest_no]), 480, ty + KEY_DIR_10, 1);
                    }
                    else
                    {
                        drawString_sub(app, get_pname_chg(app, e_quest_name_tbl[quest_no]), 480, ty + KEY_DIR_10, 1);
                    }
                    // Each part checks the row length first, so a short row leaves that part blank
                    // instead of indexing past its end.
                    if ((japan && quest_setumei_tbl[quest_no].Length >= 2) || ((!japan) && e_quest_setumei_tbl[quest_no].Length >= 2))
                    {
                        __setColor(app, 0xffc400);
                        if (japan)
                        {
                            drawString_sub(app, "■依頼主", tx + 219, ty + USER_KEY_BUTTON_MAX, 1);
                            drawString_sub(app, "■場所", tx + 549, ty + USER_KEY_BUTTON_MAX, 1);
                            __setColor(app, 0xffffff);
                            drawString_sub(app, get_pname_chg(app, quest_setumei_tbl[quest_no][0]), tx + 219, ty + USER_KEY_BUTTON_MAX + KEY_DIR_26, 1);
                            drawString_sub(app, quest_setumei_tbl[quest_no][1], tx + 549, ty + USER_KEY_BUTTON_MAX + KEY_DIR_26, 1);
                        }
                        else
                        {
                            drawString_sub(app, "■Client", tx + 219, ty + USER_KEY_BUTTON_MAX, 1);
                            drawString_sub(app, "■Location", tx + 549, ty + USER_KEY_BUTTON_MAX, 1);
                            __setColor(app, 0xffffff);
                            drawString_sub(app, get_pname_chg(app, e_quest_setumei_tbl[quest_no][0]), tx + 219, ty + USER_KEY_BUTTON_MAX + KEY_DIR_26, 1);
                            drawString_sub(app, e_quest_setumei_tbl[quest_no][1], tx + 549, ty + USER_KEY_BUTTON_MAX + KEY_DIR_26, 1);
                        }
                    }
                    if (japan)
                    {
                        if (quest_setumei_tbl[quest_no].Length >= 5)
                        {
                            for (line = 0; line < 2; line++)
                            {
                                drawString_sub(app, get_quest_setumei_chg(app, quest_setumei_tbl[quest_no][line + 2]), 480, ty + 144 + line * KEY_DIR_26, 1);
                            }
                        }
                    }
                    else
                    {
                        if (e_quest_setumei_tbl[quest_no].Length >= 5)
                        {
                            for (line = 0; line < 2; line++)
                            {
                                drawString_sub(app, get_quest_setumei_chg(app, e_quest_setumei_tbl[quest_no][line + 2]), 480, ty + 144 + line * KEY_DIR_26, 1);
                            }
                        }
                    }
                    // The reward label goes in the box drawn at (240, 328); its value is row entry
                    // 5.
                    tx = 240;
                    ty = 328;
                    __setColor(app, 0xffc400);
                    if (japan)
                    {
                        drawString_sub(app, "報酬", tx + 240, ty + 8 + KEY_DIR_8, 1);
                        if (quest_setumei_tbl[quest_no].Length >= 8)
                        {
                            __setColor(app, 0xffffff);
                            drawString_sub(app, get_quest_setumei_chg(app, quest_setumei_tbl[quest_no][5]), tx + 240, ty + KEY_SENSOR_INIT + KEY_DIR_8, 1);
                        }
                    }
                    else
                    {
                        drawString_sub(app, "Reward", tx + 240, ty + 8 + KEY_DIR_8, 1);
                        if (e_quest_setumei_tbl[quest_no].Length >= 8)
                        {
                            __setColor(app, 0xffffff);
                            drawString_sub(app, get_quest_setumei_chg(app, e_quest_setumei_tbl[quest_no][5]), tx + 240, ty + KEY_SENSOR_INIT + KEY_DIR_8, 1);
                        }
                    }
                }
                else/* 歴史クエは説明文をすべて右側にまとめて表示する */
                {
                    // Each of the three condition lines joins two consecutive entries (0+1, 2+3,
                    // 4+5), so rows for these quests must hold at least six entries; no length
                    // check is made on this path.
                    __setColor(app, 0xffc400);
                    if (japan)
                    {
                        drawString_sub(app, "■加入条件", 480, ty + KEY_DIR_10, 1);
                        __setColor(app, 0xffffff);
                        for (line = 0; line < 3; line++)
                        {
                            drawString_sub(app, get_quest_setumei_chg(app, quest_setumei_tbl[quest_no][line * 2]) + get_quest_setumei_chg(app, quest_setumei_tbl[quest_no][line * 2 + 1]), 480, ty + KEY_DIR_10 + KEY_DIR_26 + line * KEY_DIR_26, 1);
                        }
                    }
                    else
                    {
                        drawString_sub(app, "■Condition to join: ", 480, ty + KEY_DIR_10, 1);
                        __setColor(app, 0xffffff);
                        for (line = 0; line < 3; line++)
                        {
                            drawString_sub(app, get_quest_setumei_chg(app, e_quest_setumei_tbl[quest_no][line * 2]) + get_quest_setumei_chg(app, e_quest_setumei_tbl[quest_no][line * 2 + 1]), 480, ty + KEY_DIR_10 + KEY_DIR_26 + line * KEY_DIR_26, 1);
                        }
                    }
                }
                setFont(0, KEY_DIR_16);

                // Moves the choice rows 312 pixels down so they sit below the quest panel.
                izw_tmp2 += 312;
            }
            // When yad_plate_flg is set, the money panel shows variable 469 with pattern 190,
            // whatever variable 464 holds.
            if (app.yad_plate_flg != 0)
            {
                /* ウィンドウ */
                tx = 757;
                ty = -screen_ofy;
                window_draw(app, tx, ty, 203, KEY_DIR_28, 1, 2, 100, 100);
                /* 持ち金 */
                draw_ptn(app, 190, tx + 5, ty + 6);
                __setColor(app, 0xffffff);
                setFont(0, KEY_DIR_16);
                draw_kazu_str_sub(app, sint_get(app, app.scr_hensu, 469), 1, tx + 122 + KEY_DIR_ANA_ALL3, ty + 4, 0, 0, font_size / 2 + 1);
                setFont(0, KEY_DIR_16);
            }



            // Shop buttons are 88 apart. sx_wk moves them down by KEY_DIR_22 for each button fewer
            // than four, so three buttons start one step lower than four would.
            sx_wk = (4 - app.uin_cnt_copy / 2) * KEY_DIR_22;
            izw_tmp = 0;
            // English fonts larger than KEY_DIR_16 add the size difference to every row step.
            if (!japan && font_size != KEY_DIR_16)
            {
                izw_tmp = font_size - KEY_DIR_16;
            }

            for (x = 0; x < app.uin_cnt_copy / 2; x++)
            {

                // Shop-type buttons (variable 464 of 0, 1 or 3) use the label table and skip the
                // generic choice window through continue; other values fall through to it.
                if (app.scr_msg_shop_msg_flg == 1)
                {
                    /* ハイ・いいえ・何々屋に分ける */
                    if (app.scr_hensu[464] == 0 || app.scr_hensu[464] == 1 || app.scr_hensu[464] == 3)
                    {
                        work = 100;/* ウィンドウの横幅 */
                        line = 0;/* 選んだ需要に従って使う配列の1次元先を決める */
                        // Row 1 is used for 0 or 1, but row 3 instead when variable 448 is
                        // nonzero, which leaves those buttons without labels; row 2 is used for 3.
                        if (app.scr_hensu[464] == 0 ||
                           app.scr_hensu[464] == 1)
                        {
                            line = 1;
                            if (app.scr_hensu[448] != 0)
                            {
                                line = 3;
                            }
                        }
                        if (app.scr_hensu[464] == 3)
                        {
                            line = 2;
                        }

                        __setColor(app, 0xffffff);
                        win_flg = 4;
                        center_y = 1; /* 中央 */
                        setHutiColor(app, 0);
                        //選ばれている時の色
                        if (x == app.sel_idx && app.sys_save[KEY_DIR_17] != 0)
                        {
                            // The selected button is highlighted and blinks only while
                            // sys_save[KEY_DIR_17] is nonzero.
                            win_flg |= 0x4000;
                            center_y |= 4; /* 点滅 */
                            __setColor(app, 0xffff00);
                        }
                        // The last argument, 14 + x, is the same key id the generic path registers
                        // for choice x.
                        draw_win_cur_area(app, 0, 136 + sx_wk + x * 88, 960, 60, win_flg, work, 100, 14 + x);
                        if (japan)
                        {
                            drawString_sub_key(app, str_tbl[line][x], 480, 148 + sx_wk + x * 88, center_y, 14 + x);
                        }
                        else
                        {
                            drawString_sub_key(app, e_str_tbl[line][x], 480, 148 + sx_wk + x * 88, center_y, 14 + x);
                        }
                        continue;
                    }
                }

                // Generic choice window. The selected one gets 0x4000, or 0x84000 while
                // scr_msg_sel_wait is above zero.
                win_flg = 4;
                if (x == app.sel_idx)
                {
                    if (app.scr_msg_sel_wait > 0)
                    {
                        win_flg |= 0x84000;
                    }
                    else
                    {
                        win_flg |= 0x4000;
                    }
                }
                line = app.uin_cnt_max - 2;
                window_draw(app, KEY_DIR_26, izw_tmp2 - 10 + x * (scr_y + izw_tmp), 880, KEY_SENSOR_INIT, win_flg, 2, 100, 100);

                {
                    if (app.rireki_disp_flg == 0)
                    {
                        //--------------------
                        quest_no = app.scr_hensu[249] - 1;
                        if ((x != 0 || quest_no < 125 || app.mes_quest_data_draw == 0 || SubQuestClearCheck(app, quest_no - 100) != false))
                        {
                            sys_key_req(14 + x, 0, izw_tmp2 - 10 + x * (scr_y + izw_tmp) - 4, 960, 62, 1, 2);
                        }
                    }
                }
            }
            // Replays the previous message's lines above the choices. uin_cnt_max is set to 0 for
            // each draw and put back afterwards, and cur_msg_len adds an item icon when the line
            // holds C7 or %Y.
            if (app.scr_msg_shop_msg_flg == 0)
            {
                if (app.yad_plate_flg == 0 || app.yad_plate_flg == 2)
                {
                    if (app.scr_tbox_msg_flg == 0 && app.mes_quest_data_draw == 0)
                    {
                        for (x = 0; x < 3; x++)
                        {
                            if (app.bk_scr_msg[x] != null && app.bk_scr_msg[x].Length > 0)
                            {
                                uin_max = app.uin_cnt_max;
                                app.uin_cnt_max = 0;
                                app.cur_msg_len = (short)get_str_width(app.bk_a_msg[x]);
                                if (app.bk_scr_msg[x].IndexOf("C7") >= 0 || app.bk_scr_msg[x].IndexOf("%Y") >= 0)
                                {
                                    app.cur_msg_len += (short)getItemIconSize();
                                }
                                izw_tmp = 0;
                                if (!japan && font_size != KEY_DIR_16)
                                {
                                    izw_tmp = font_size - KEY_DIR_16;
                                }
                                if (sa_y_wk != -1)
                                {
                                    idx = sa_y_wk;
                                }
                                if (japan)
                                {
                                    _code_drawString(app, app.bk_scr_msg[x], 0, 65535, sx, idx + x * (line_hei + izw_tmp), 0, 65533, 0, 0);
                                }
                                else
                                {
                                    _code_drawString(app, app.bk_scr_msg[x], 0, 65535, sx, idx + 1 + x * (line_hei + izw_tmp), 0, 65533, 0, 0);
                                }
                                app.uin_cnt_max = uin_max;
                            }
                        }
                    }
                }

            }
            // Bit KEY_DIR_18 marks that a choice menu was drawn. The plain message path sets bit 1
            // instead, and wait state 5 sets neither.
            shared_data.sys_window_flg |= KEY_DIR_18;
        }
        else if (app.scr_msg_wait != 5)
        {

            shared_data.sys_window_flg |= 1;
            if (app.scr_msg_shop_msg_flg == 0)
            {
                if (app.yad_plate_flg == 0 || app.yad_plate_flg == 2)
                {
                    if (app.scr_msg_wait == 0 && app.old_scr_msg_wait == 1 && app.scr_msg_idx != -1)
                    {
                        // While the previous message is replayed, its saved voice request flag is
                        // swapped in for the draw and the current one put back afterwards. The
                        // saved flag is then cleared, so it serves a single replay.
                        work = app.scr_voice_req_flg;
                        app.scr_voice_req_flg = app.scr_voice_req_flg_bk;
                        for (x = 0; x < 3; x++)
                        {
                            if (app.bk_scr_msg[x] != null && app.bk_scr_msg[x].Length > 0)
                            {
                                app.cur_msg_len = (short)get_str_width(app.bk_a_msg[x]);
                                if (app.bk_scr_msg[x].IndexOf("C7") >= 0 || app.bk_scr_msg[x].IndexOf("%Y") >= 0)
                                {
                                    app.cur_msg_len += (short)getItemIconSize();
                                }
                                if (font_size != KEY_DIR_16)
                                {
                                    izw_tmp = font_size - KEY_DIR_16;
                                }
                                if (japan)
                                {
                                    _code_drawString(app, app.bk_scr_msg[x], 0, 65535, sx, izw_tmp2 + x * (scr_y + izw_tmp), 0, 65533, 0, 0);
                                }
                                else
                                {
                                    _code_drawString(app, app.bk_scr_msg[x], 0, 65535, sx, izw_tmp2 + 2 + x * (scr_y + izw_tmp), 0, 65533, 0, 0);
                                }
                            }
                        }
                        app.scr_voice_req_flg = (short)work;
                        app.scr_voice_req_flg_bk = 0;
                    }
                }
            }

        }

        count = app.scr_msg_put_cnt / 6;
        sa_max = 0;
        app.scr_keep_msg_idx2 = 1;

        int end_count = 0;
        int real_wait = 0;
        // uin_cnt starts from zero and is copied to uin_cnt_copy after the loop. The choice layout
        // at the top of this method reads that copy, so it uses the value from the previous call.
        app.uin_cnt = 0;
        for (line = 0; line < 3 && line <= app.scr_msg_line; line++)
        {
            if ((line == 0 || count > sa_max))
            {
                real_wait++;
                y = count - sa_max;
                if (y >= app.scr_msg_cnt[line])
                {
                    y = app.scr_msg_cnt[line];
                    end_count++;
                }

                if (line == 0)
                {
                    if (app.scr_msg_shop_msg_flg != 0 || app.yad_plate_flg == 1 || app.scr_hensu[438] == 5)
                    {
                        if (app.yad_plate_flg != 0)
                        {
                            work = 0;
                        }
                        else if (app.scr_hensu[464] == 0)
                        {
                            work = 1;
                        }
                        else if (app.scr_hensu[464] == 1)
                        {
                            work = 2;
                        }
                        else
                        {
                            work = 3;
                        }
                        if (app.yad_plate_flg == 0)
                        {
                            if (japan)
                            {
                                _code_drawString(app, shop_sel_msg_tbl[app.scr_hensu[250], work], 0, 65535, sx, ity, 0, 65535, 0, 0);
                            }
                            else
                            {
                                _code_drawString(app, e_shop_sel_msg_tbl[app.scr_hensu[250], work], 0, 65535, sx, ity, 0, 65535, 0, 0);
                            }
                        }
                    }
                }
                app.cur_msg_len = (short)get_str_width("" + app.a_msg[line]);
                if (app.scr_msg[line].IndexOf("%C7") >= 0 || app.scr_msg[line].IndexOf("%Y") >= 0)
                {
                    app.cur_msg_len += (short)getItemIconSize();
                }
                if (font_size != KEY_DIR_16 && app.scr_msg_wait != 2)
                {
                    izw_tmp = font_size - KEY_DIR_16;
                }

                int scr_idx = app.scr_hensu[249] - 1;
                if (line != 0 || scr_idx < 125 || app.mes_quest_data_draw == 0 || SubQuestClearCheck(app, scr_idx - 100))
                {
                    app.quest_gray_flg = false;
                }
                else
                {
                    app.quest_gray_flg = true;
                }

                all_msg_put_cnt = 0;
                if (japan)
                {
                    _code_drawString(app, app.scr_msg[line], 0, 65535, sx + px, izw_tmp2 + line * (scr_y + izw_tmp), 0, y, 0, 0);
                }
                else
                {
                    _code_drawString(app, app.scr_msg[line], 0, 65535, sx + px, 1 + izw_tmp2 + line * (scr_y + izw_tmp), 0, y, 0, 0);
                }
                // The typing sound KEY_DIR_13 plays when this line's draw count moved since it was
                // last recorded, a request is pending, and the shown length y is a multiple of 3
                // (0, 3, 6 ...). Playing it records the count and clears the request.
                if (all_msg_put_cnt != old_all_msg_put_cnt[line] && snd_msg_req != 0 && (y % 3) == 0)
                {
                    old_all_msg_put_cnt[line] = all_msg_put_cnt;
                    snd_req_sub(app, KEY_DIR_13, 1);
                    snd_msg_req = 0;
                }
                app.quest_gray_flg = false;
                // Advances the running total and re-reads the reveal count for the next line.
                sa_max += app.scr_msg_cnt[line];
                count = app.scr_msg_put_cnt / 6;
                app.scr_keep_msg_idx2++;
            }

            // Once every character is out, a countdown above 4 is cut to 4, so logging follows
            // within four more calls. Values of 900 and up, or negative values, pass the test only
            // when every drawn line is complete.
            if (app.scr_msg_put_cnt >= app.scr_msg_cnt_max)
            {
                if ((app.scr_msg_draw_chk >= 0 && app.scr_msg_draw_chk < 900) || (end_count == real_wait))
                {
                    if (app.scr_msg_draw_chk != 0)
                    {
                        if (app.scr_msg_draw_chk > 4)
                        {
                            app.scr_msg_draw_chk = 4;
                        }
                    }
                }
            }
        }
        app.uin_cnt_copy = app.uin_cnt;
        // The request counts down one per call, so one left unused expires.
        if (snd_msg_req > 0)
        {
            snd_msg_req--;
        }
        // The page-end marker (pattern 177) appears only when the message waits for input,
        // variable 258 is 0, the full text is out and mov_next_flg is clear. During an effect with
        // bit 0x80 set, it also shows when msg_null_flg is 0 or efe_draw_key_wait is 2.
        if (app.scr_msg_wait == 1 && app.scr_hensu[258] == 0)
        {
            if (app.efe_draw_flg == 0 ||
                ((app.msg_null_flg == 0 && ((app.efe_draw_flg & 0x80)) != 0) ||
                 ((app.efe_draw_flg & 0x80) != 0 && app.efe_draw_key_wait == 2)
                )
               )
            {
                if (!app.mov_next_flg && app.scr_msg_put_cnt == app.scr_msg_cnt_max)
                {
                    if (app.scr_tbox_msg_flg == 0)
                    {
                        // sysTim / 4 % 5 bobs the marker through offsets 0 to 4, moving one pixel
                        // every 4 ticks: sysTim 0 to 3 gives 0, 16 to 19 gives 4, and 20 wraps
                        // back to 0.
                        draw_ptn(app, 177, 904, 480 + screen_ofy + 116 + sa_y - KEY_DIR_SC_UP + (app.sysTim / 4 % 5));
                    }
                    else
                    {
                        draw_ptn(app, 177, 825, 388 + (app.sysTim / 4 % 5));
                    }
                }
            }
        }

        mes_chr_make_chk(app);


        // A positive scr_msg_draw_chk counts down once per call. When it reaches 0, the current
        // log lines are copied into save_now_scr_msg before msg_rireki_set runs; then both buffers
        // are emptied and the draw counters reset. A negative value never counts down here.
        if (app.scr_msg_draw_chk != 0)
        {
            if (app.scr_msg_draw_chk > 0)
            {
                app.scr_msg_draw_chk--;
                if (app.scr_msg_draw_chk == 0)
                {
                    for (x = 0; x < 4; x++)
                    {
                        app.save_now_scr_msg[x] = app.now_scr_msg[x];
                    }
                    msg_rireki_set(app);
                    for (x = 0; x < 4; x++)
                    {
                        app.save_now_scr_msg[x] = app.now_scr_msg[x] = string.Empty;
                    }
                    app.scr_msg_draw_flg_cnt = 0;
                    app.scr_msg_draw_flg_cnt_max = 0;
                }
            }
        }
        setFont(0, KEY_DIR_16);

    }

    /***********************************************/
    /*	スクリプトのメッセージ表示処理				*/
    /***********************************************/
    private void scr_msg_code_set(gameSystem.GameLib app)
    {
        int i;

        // Resets the per-message counters, then passes each line (up to three, no further than
        // scr_msg_line) through _code_drawString at scr_msg_x and scr_msg_y, one font height per
        // line.
        int kai_cnt = 0;
        app.mes_fuki_cnt = 0;//フキダシ位置保持用
        app.mes_flg_cnt = app.mes_hen_cnt =
            app.mes_befe_cnt = app.item_set_cnt = app.item_clr_cnt =
                app.top_msg_set_cnt = app.tefe_set_cnt = 0;
        for (i = 0; i < 3 && i <= app.scr_msg_line; i++)
        {
            // A pending wait time pushes i past the limit, so no line is processed on that call.
            if (app.scr_msg_wait_time > 0)
            {
                i = 3;
            }
            else
            {
                // cur_msg_len is set before each draw and includes the item icon width when the
                // line holds %C7 or %Y.
                app.cur_msg_len = (short)(get_str_width("" + app.a_msg[i]));
                if ((app.scr_msg[i].IndexOf("%C7") >= 0) || (app.scr_msg[i].IndexOf("%Y") >= 0))
                {
                    app.cur_msg_len += (short)getItemIconSize();
                }

                // The first call for a non-empty line sets scr_keep_msg_code_flg[i] and passes
                // 1048575 as the count; every later call, and every empty line, passes 65534.
                if ((kai_cnt == 0) && (app.scr_keep_msg_code_flg[i] == 0) && (app.scr_msg[i].Length > 0))
                {
                    app.scr_keep_msg_code_flg[i] = 1;
                    _code_drawString(app, app.scr_msg[i], 0, 65535, app.scr_msg_x,
                        app.scr_msg_y + i * app.fontHeight, 0, 1048575, 0, 0);
                }
                else
                {
                    _code_drawString(app, app.scr_msg[i], 0, 65535, app.scr_msg_x,
                                     app.scr_msg_y + i * app.fontHeight, 0, 65534, 0, 0);
                }
            }
        }
    }

    //---１ジャンプ対応フラグ立て用チェック処理------
    //
    private void scr_flg_set_analytics_achivement_chk(gameSystem.GameLib app, int idx, int fmem)
    {
        int i;
        // Compares the low byte of the new value with the low byte saved before the write; nothing
        // happens when the write left it unchanged.
        int work = (app.scr_flg[idx] & 0xff);

        if (work != fmem)
        {
            // Flags 500 to 524 form a set of 25. When one of them newly becomes 3 and all 25 hold
            // 3, trophy KEY_DIR_11 is awarded through scr_trophy_set. Writing 3 again doesn't
            // repeat it, because the value did not change.
            if (idx >= 500 && idx <= 524 && work == 3)
            {
                //カラークリア
                bool ret = true;
                for (i = 500; i <= 524; i++)
                {
                    if (app.scr_flg[i] != 3)
                    {
                        ret = false;
                        break;
                    }
                }

                if (ret)
                {
                    scr_trophy_set(app, 0, KEY_DIR_11);
                }

            }

        }
    }
    
    private void scr_flg_set(gameSystem.GameLib app, int idx, int data)
    {
        // Writes are accepted for indices KEY_DIR_ANA_ALL4 to 599, for KEY_DIR_13, or for any
        // index while scr_unprotect_flg is 1. Any other write is dropped without a side effect.
        if ((idx >= KEY_DIR_ANA_ALL4 && idx <= 599) || idx == KEY_DIR_13 || app.scr_unprotect_flg == 1)
        {
            // The old low byte is kept for the change check at the end.
            int fmem = (app.scr_flg[idx] & 0xFF);

            // Stored as sbyte, so data outside -128 to 127 keeps only its low 8 bits; for example,
            // 300 becomes 44.
            app.scr_flg[idx] = (sbyte)data;


            // Setting flag 62 to 2 while variable 460 is 0 or less switches to walking: flags 62
            // and 58 are cleared, flag KEY_DIR_23 is set to 2, air_ship_ofy becomes 96 and ride
            // map kind 2 is updated with 0. Otherwise, of flags 62 to 65, only 65 reaches
            // world_flg_ride_map_set (kind 3).
            if ((idx == 65) || (idx == 64) || (idx == 63) || (idx == 62))
            {
                if ((idx == 62) && (app.scr_flg[62] == 2) && app.scr_hensu[460] <= 0)
                {
                    {
                        app.air_ship_ofy = 96;
                        app.scr_flg[62] = 0;
                        app.scr_flg[KEY_DIR_23] = 2;//徒歩
                        app.scr_flg[58] = 0;
                        world_flg_ride_map_set(app, 2, 0);
                    }
                }
                else
                {
                    if (idx == 65)
                    {
                        world_flg_ride_map_set(app, 3, data);
                        if (data == 1)//飛竜を使用する状態の場合は乗り物を徒歩を徒歩から飛竜にセット状態にする
                        {
                            app.scr_flg[KEY_DIR_17] = 2;
                        }
                    }
                }
            }
            else
            {
                // A nonzero value for flag 74 calls fairy_init; zero does nothing here. Flags 58
                // and 54 forward their value to ride map kinds 2 and 1.
                switch (idx)
                {
                    case 74:
                        if (data != 0)
                        {
                            fairy_init(app);
                        }
                        break;

                    case 58:
                        world_flg_ride_map_set(app, 2, data);
                        break;
                    case 54:
                        world_flg_ride_map_set(app, 1, data);
                        break;


                    default:
                        break;
                }
            }


            // Runs for every accepted write, after the side effects above.
            scr_flg_set_analytics_achivement_chk(app, idx, fmem);
        }
    }

    /***********************************************/
    //---１ジャンプ対応ワーク立て用チェック処理------
    //
    private void scr_hensu_set_analytics_achivement_chk(gameSystem.GameLib app, int idx, int hmem)
    {

        int work = app.scr_hensu[idx];

        if (work != hmem)
        {
        }
    }

    private void scr_hensu_set(gameSystem.GameLib app, int idx, int data)
    {
        // in_5820s marks indices 5820 to 5859, which are writable even while protected.
        int in_5820s = 0;

        //5820番台であること。
        if (idx >= 5820 && idx < 5860)
        {
            in_5820s = 1;
        }

        //スクリプトワーク　パーティフラグ専用
        if (idx == 5821)
        {
            // Index 5821 is handled on its own: it is stored unless data is 99, set_party_work is
            // always called with data, and the method returns before the general write, so no
            // change check runs.
            if (data != 99)
            {
                app.scr_hensu[5821] = (short)data;
            }
            set_party_work(app, data);
            return;
        }

        // These indices act as commands, not storage. 5999 raises not_flip_cnt to data when data
        // is larger and never lowers it. 4080 stores the trophy number and 4081 awards it, so 4080
        // must be written first. 9999 sets scr_unprotect_flg, which opens every index here and
        // every flag in scr_flg_set while it stays 1.
        if (idx == 5999) /* __not_flip_cnt */
        {
            if (app.not_flip_cnt < data)
                app.not_flip_cnt = (short)data;
        }
        else if (idx == 4080)/* __code_hottry_num */  /* シナリオ側が利用 */
            code_trophy_num = data;
        else if (idx == 4081 )/* __scr_trophy_set */ /* シナリオ側が利用 */
            scr_trophy_set(app, code_trophy_num, data);

        else if (idx == 9999)/* __scr_unprotect_flg */
            app.scr_unprotect_flg = (sbyte)data;
        else if (idx >= 0 && idx <= 429 || app.scr_unprotect_flg == 1 || in_5820s == 1)
        {
            // General write for indices 0 to 429, the 5820 block, or any index while unprotected;
            // && binds tighter than ||, so the range test is grouped. The cast to short keeps the
            // low 16 bits, so 70000 becomes 4464.
            int hmem = app.scr_hensu[idx];
            {
                app.scr_hensu[idx] = (short)data;
                scr_hensu_set_analytics_achivement_chk(app, idx, hmem);
            }
        }
    }

    /*************************************************************************/
    //	**	スクリプト追加

    //     wk_move_cmd_para(X, i, 0)に'V'の文字コードを
    //     wk_move_cmd_para(X, i, 1)たちに戦闘終了時イベント番号
    //     を設置
    /*************************************************************************/

    private void scr_eve_move_para_set(gameSystem.GameLib app, string menustr, string cp_str, char cod, int pcnt
        , int idxcnt, int pmax)
    {
        // Parses the comma-separated numbers after str_num_idx, up to a ')', into the parameter
        // array chosen by cod; j is the slot index.
        int j = 0;
        // 'V' stores its own character code in slot 0, so its parameters start at slot 1; pmax
        // grows by one to keep the same number of parameters.
        if (cod == 'V')
        {
            app.wk_move_cmd_para[pcnt][idxcnt][j] = (short)cod;
            j++;	//	１つ後ろからパラメータが入る
            pmax++;
        }

        // Steps past the opening character. str_end_cod is cleared so the loop runs at least once;
        // only str_num_get can change it inside the loop, and the loop ends when it holds ')'.
        app.str_num_idx++;
        app.str_end_cod = '\0';
        for (; app.str_end_cod != ')'; j++)
        {
            int n = str_num_get(app, menustr, app.str_num_idx, ",)", 0);
            // Numbers past pmax are still read, which advances str_num_idx, but they are not
            // stored.
            if (j < pmax)
            {		//	誤って蹴ってしまうのを防ぐ
                switch (cod)
                {
                    // 'E' writes into wk_move_efe_para[pcnt] without idxcnt, with the low byte in
                    // slot j; slot 0 holds the effect type that the later checks read. For type
                    // KEY_DIR_3, parameter 3 also puts bits 8 to 15 in slot 5 and bits 16 to 23 in
                    // slot 6, so 0x012345 gives 0x45 in slot 3, 0x23 in slot 5 and 0x01 in slot 6.
                    // Types KEY_DIR_SC_UP and 11 put bits 8 to 15 of parameter 2 in slot 5 and of
                    // parameter 3 in slot 6.
                    case 'E':
                        if (j == 3 && app.wk_move_efe_para[pcnt][0] == KEY_DIR_3)
                        {
                            app.wk_move_efe_para[pcnt][5] = (sbyte)((n >> 8) & 0xff);
                            app.wk_move_efe_para[pcnt][6] = (sbyte)((n >> 16) & 0xff);
                        }
                        else if (app.wk_move_efe_para[pcnt][0] == KEY_DIR_SC_UP ||
                            app.wk_move_efe_para[pcnt][0] == 11)
                        {
                            if (j == 2)
                            {
                                app.wk_move_efe_para[pcnt][5] = (sbyte)((n >> 8) & 0xff);
                            }
                            else if (j == 3)
                            {
                                app.wk_move_efe_para[pcnt][6] = (sbyte)((n >> 8) & 0xff);
                            }
                        }
                        app.wk_move_efe_para[pcnt][j] = (sbyte)n;
                        break;
                    case 'D':
                    case 'F':
                    case 'U':
                        app.wk_move_fset_para[pcnt][idxcnt][j] = (short)n;
                        break;
                    case 'H':
                        app.wk_move_hset_para[pcnt][idxcnt][j] = (short)n;
                        break;
                    // Only slot 1 is filled, since j starts at 1 here and the test stops at 2.
                    case 'V':
                        if (j < 2)
                        {
                            app.wk_move_cmd_para[pcnt][idxcnt][j] = (short)n;
                        }
                        break;
                }
            }
        }

        // The character after the ')' is recorded, then skipped along with it.
        app.str_end_cod = cp_str[app.str_num_idx];

        app.str_num_idx++;		//	"
        // 'D' and 'U' append a marker (0 or 1) in the slot just past the last number read; for
        // them j starts at 0, so j equals the count of numbers.
        switch (cod)
        {
            case 'D':
                app.wk_move_fset_para[pcnt][idxcnt][j] = 0;
                break;
            case 'U':
                app.wk_move_fset_para[pcnt][idxcnt][j] = 1;
                break;
        }
    }


    /*------------------------------------------------------------------------------*/
    //	ユーザー毎の値のリストに従って、マイナスやプラスの最大値を超えない値や

    //	マイナス方向へと引っ張る値を確認する

    /*------------------------------------------------------------------------------*/
    private int hensu_min_max_chk(int hikisu, int hiki)
    {
        // Clamps hiki to the range listed for variable hikisu; the first matching triple decides
        // and the search stops there. With an entry {7, 0, 99}, a hiki of -5 returns 0, 120
        // returns 99 and 50 returns 50. An unlisted variable returns hiki unchanged.
        int i;
        int max_data = hensu_min_max_chk_tbl.Length / 3;//３つ分の項目がひとつの配列の中で扱われるので
        for (i = 0; i < max_data; i++)
        {
            if (hensu_min_max_chk_tbl[i * 3] == hikisu)
            {
                // The lower bound is checked first, so a triple whose minimum is above its maximum
                // returns the minimum for low values.
                if (hensu_min_max_chk_tbl[i * 3 + 1] > hiki)
                {
                    hiki = hensu_min_max_chk_tbl[i * 3 + 1];
                }
                else if (hensu_min_max_chk_tbl[i * 3 + 2] < hiki)
                {
                    hiki = hensu_min_max_chk_tbl[i * 3 + 2];
                }
                break;
            }
        }

        return hiki;
    }
}

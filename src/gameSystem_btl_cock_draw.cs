/*
 * Queues 2D effect requests in a 100-slot table on `app` and plays each one when its wait count
 * runs out. It also draws the battle input screens: command buttons, party swap, flee
 * confirmation, ally and enemy target selection and the auto-cancel button, and it runs down the
 * battle message timer. `draw_2d_req` fills free slots, where column 0 holds -1, and
 * `draw_2d_req_draw_sub` counts each slot down once per call, spawns it and frees it again.
 * `draw_2d_req_init` has to run before any request, since it is what writes the -1 free markers.
 * `btl_cock_draw` picks one screen from `app.btl_pha` and eases the command buttons in and out
 * with `app.btl_menu_move_time`.
 */
using UnityEngine;

public partial class gameSystem
{


    /// <summary>
    /// Each row holds pairs of effect number and wait count, ending in -1 at an even index. The row
    /// index is the requested number minus 5100, so only 5100 to 5104 have rows. For example, 5103
    /// uses row 3 and queues 5100 with wait 120 and 5101 with wait 0. The numbers inside a row are
    /// stored as they are and are not expanded again.
    /// </summary>
    int[][] anime_link_tbl  =
    {
        new int[] { 5106,240,5107,130,5108,0,-1 },
        new int[] { 5106,210,5107,110,5108,0,-1 },
        new int[] { 5104,130,5106,240,5107,130,5108,0,-1 },
        new int[] { 5100,120,5101,0,-1 },
        new int[] { 5102,140,5103,0,5106,120,5108,0,-1 },
    };

    /// <summary>
    /// Key codes matched by index to the buttons in btl_button_pos_1. Row 0 goes with the six
    /// command buttons and row 1 with the speed and auto buttons.
    /// </summary>
    int[][] b_key_tbl =  // 連打カウンターの札ごとのキーコード
    {
        new int[] { KEY_DIR_8, KEY_DIR_14, KEY_DIR_ANA_ALL, KEY_DIR_27, KEY_DIR_16, KEY_DIR_22, KEY_DIR_10 },
        new int[] { KEY_DIR_24, KEY_DIR_MAX },
    };
    /// <summary>
    /// Area numbers of enemy slots A to D in display order, looked up through area_emy_idx_get
    /// during enemy target selection.
    /// </summary>
    int[] b_chk_area    = { 6, 7, 9, 10 };




    /// <summary>
    /// The two answers of the flee confirmation, with e_esc_ask_str as the English set chosen when
    /// japan is false.
    /// </summary>
    static string[] esc_ask_str =
    {
        "はい", "いいえ"
    };
    static string[] e_esc_ask_str =
    {
        "Yes", "No"
    };

    /// <summary>
    /// Numbers below 5100 take the first free slot with the given wait and mo_flg. Numbers of 5100
    /// and up are expanded into their chain, and each pair takes its own slot with the same x, y
    /// and mo_flg. In a chain, the table's wait replaces the wait argument. When all 100 slots are
    /// in use, a request or chain entry is dropped without notice.
    /// </summary>
    void draw_2d_req(GameLib app, int efe_no, int x, int y, int wait = 0, int mo_flg = 1)
    {
        int i;

        if (efe_no >= 5100)
        {
            int j, ptn;

            ptn = efe_no - 5100;
            // Steps through the pairs until the -1 terminator, which always sits at an even index.
            for (i = 0; anime_link_tbl[ptn][i * 2] != -1; i++)
            {
                efe_no = anime_link_tbl[ptn][i * 2];
                // A negative number in a row would be stored as positive; the rows shown hold
                // none.
                if (efe_no < 0)
                {
                    efe_no *= -1;
                }

                // Linear search for the first slot whose column 0 is -1.
                for (j = 0; j < 100; j++)
                {
                    if (app.draw_2d_req_efe_tbl[j][0] == -1)
                    {
                        app.draw_2d_req_efe_tbl[j][0] = efe_no;
                        app.draw_2d_req_efe_tbl[j][1] = x;
                        app.draw_2d_req_efe_tbl[j][2] = y;
                        // Waits are counted down together, one per draw call. In row 0, 5108
                        // spawns on the first draw, 5107 after 130 calls and 5106 after 240.
                        app.draw_2d_req_efe_tbl[j][3] = anime_link_tbl[ptn][1 + i * 2];
                        app.draw_2d_req_efe_tbl[j][4] = mo_flg;
                        // req_efe_idx counts queued chain entries only; the plain path below
                        // leaves it unchanged.
                        req_efe_idx++;
                        break;
                    }
                }
            }
        }
        else
        {
            // Same free-slot search for a single effect; the caller's wait and mo_flg are stored
            // as given.
            for (i = 0; i < 100; i++)
            {
                if (app.draw_2d_req_efe_tbl[i][0] == -1)
                {
                    app.draw_2d_req_efe_tbl[i][0] = efe_no;
                    app.draw_2d_req_efe_tbl[i][1] = x;
                    app.draw_2d_req_efe_tbl[i][2] = y;
                    app.draw_2d_req_efe_tbl[i][3] = wait;
                    app.draw_2d_req_efe_tbl[i][4] = mo_flg;
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Column 0 set to -1 is what marks a slot free for draw_2d_req, so this must run before
    /// requests are made. New slots get wait 0 and the MO flag 1. The effect name counter and
    /// request indices are reset along with the table.
    /// </summary>
    void draw_2d_req_init(GameLib app)
    {
        int i, j;

        for (i = 0; i < 100; i++)
        {
            for (j = 0; j < 5; j++)
            {
                app.draw_2d_req_efe_tbl[i][0] = -1;
                app.draw_2d_req_efe_tbl[i][1] = -1;
                app.draw_2d_req_efe_tbl[i][2] = -1;
                app.draw_2d_req_efe_tbl[i][3] = 0;
                app.draw_2d_req_efe_tbl[i][4] = 1;     // MO描画フラグ
            }
        }
        efe_2d_name = string.Empty;
        req_efe_idx = 0;
        req_efe_idx2 = 0;
        efe_2d_name_idx = 0;
        req_star3_efe_delete = false;
    }

    /// <summary>
    /// Draws queued effects on camera layer 2, with name_set_mode 0 so efe_2d_name stays empty.
    /// </summary>
    void draw_2d_req_draw(GameLib app)
    {
        draw_2d_req_draw_sub(app, 2);
    }

    /// <summary>
    /// cam_layer is switched to the given layer for the effect calls and restored at the end. Each
    /// occupied slot either spawns and is freed when its wait is 0, or has its wait lowered by one.
    /// An entry with wait w therefore spawns on call w+1; for example, wait 2 becomes 1, then 0,
    /// then spawns on the third call.
    /// </summary>
    void draw_2d_req_draw_sub(GameLib app, int layer, int name_set_mode = 0)
    {
        int i;
        int hold_layer = cam_layer;

        cam_layer = layer;
        // Cleared on each call so that a name from an earlier call does not carry over when
        // name_set_mode is 0.
        efe_2d_name = string.Empty;

        for (i = 0; i < 100; i++)
        {
            if (app.draw_2d_req_efe_tbl[i][0] != -1)
            {
                if (app.draw_2d_req_efe_tbl[i][3] == 0)
                {
                    if (name_set_mode != 0)
                    {
                        // Each effect spawned in naming mode gets the next name from efe_2d0 to
                        // efe_2d99, and the counter wraps to 0 at 100.
                        efe_2d_name = "efe_2d" + efe_2d_name_idx;
                        efe_2d_name_idx++;
                        if (efe_2d_name_idx >= 100)
                        {
                            efe_2d_name_idx = 0;
                        }
                    }
                    // MO描画フラグが立っていなければ efe_particle_set_sub で表示
                    if (app.draw_2d_req_efe_tbl[i][4] == 0)
                    {
                        efe_particle_set_sub(app.draw_2d_req_efe_tbl[i][0],
                             app.draw_2d_req_efe_tbl[i][1], app.draw_2d_req_efe_tbl[i][2],
                            0f, 0f, 1f, 1f, 0f, Vector3.zero, Vector3.zero, "2D", 0, true);
                    }
                    else
                    {
                        efe_particle_set(app.draw_2d_req_efe_tbl[i][0],
                            app.draw_2d_req_efe_tbl[i][1], app.draw_2d_req_efe_tbl[i][2],
                            0f, 0f, 1f, 1f, 0f, Vector3.zero, Vector3.zero, "2D");
                    }

                    // Freeing the slot makes each request spawn exactly once and lets draw_2d_req
                    // reuse the slot.
                    app.draw_2d_req_efe_tbl[i][0] = -1;
                }
                else
                {
                    // Not yet due; counts down by one per draw call.
                    app.draw_2d_req_efe_tbl[i][3]--;
                }
            }
        }

        // Restores the caller's layer so later drawing is not moved onto the effect layer.
        cam_layer = hold_layer;
    }


    void semi_auto_com_chk(GameLib app)
    {

    }

    void semi_auto_msg_get(GameLib app, int idx)
    {
    }



    /// <summary>
    /// Draws the input screen for the current battle phase while auto battle is off. Phase 2 gives
    /// the command buttons, KEY_DIR_ANA_ALL2 the party swap, KEY_DIR_MOVE the flee question, and 6
    /// and 7 ally and enemy targets. The cancel-auto button is added while auto is on. A
    /// full-screen key area is added while a message waits or zenmetu_flg is set.
    /// </summary>
    void btl_cock_draw(GameLib app)
    {
        int i;
        int j, m_wk, sel_wk, sign;
        int mode;
        int mpos_x = 0;
        int mpos_y = 0;

        // Triples of id value, x and y, rebuilt each call because they depend on screen_ofx and
        // screen_ofy. Row 0 holds six command buttons in two lines of three, and row 1 holds the
        // speed and auto buttons at the top corners. The id values 67, KEY_DIR_29 and 201 are
        // compared below to find the flee, swap and speed buttons.
        int[][] btl_button_pos_1 =
        {
          new int[]{ 
            67,/*逃げる*/ 476, 496+screen_ofy,
            65,/*スキル*/ 640, 496+screen_ofy,
            63,/*戦う*/ 804, 496+screen_ofy,
            
            KEY_DIR_29,/*並び替え*/ 476, 572+screen_ofy,
            66,/*防御*/ 640, 572+screen_ofy,
            61,/*アイテム*/ 804, 572+screen_ofy
          },

          new int[]{
            201,/*速度*/ -screen_ofx, -screen_ofy,
            74,/*オート*/ 808+screen_ofx, -screen_ofy,
          },
        };

        // Labels aligned by index with the position rows; the speed button has an empty label.
        string[][] btl_button_str_1 =
        {
            new string[]{"逃\u3000走", "スキル", "戦\u3000う", "並び替え", "防\u3000御", "アイテム"},
            new string[]{"", "オート"},
        };
        string[][] e_btl_button_str_1 =
        {
            new string[]{"Flee", "Skill", "Attack", "Swap", "Guard", "Item"},
            new string[]{"", "Auto"},
        };

        // When bit 2048 of cptDrw is set, nothing in this method is drawn or updated.
        if ((app.cptDrw & 2048) != 0)
        {
            return;
        }

        if (!app.btl_auto_flg)
        {
            // コマンド
            if (app.btl_pha == 2 && !app.bcombo_ply_flg && !app.btl_start_mov)
            {
                // Handles only an acting unit, the head of btl_act_que_tbl, for which
                // berserker_chk returns 0 and bcombo_ply_flg2 is off. Otherwise the menu slide
                // timer is reset to 0.
                if (berserker_chk(app, app.btl_act_que_tbl[0]) == 0 && !app.bcombo_ply_flg2)
                {
                    // The acting unit must be a player index below btl_ply_max without flag bit 4.
                    // If not, no buttons are drawn, but the slide timer is still updated.
                    if (app.btl_act_que_tbl[0] < app.btl_ply_max && (app.btl_chr_flg[app.btl_act_que_tbl[0]] & 4) == 0)
                    {
                        // With sys_save[61] set, the buttons shift left by 475 + screen_ofx, so
                        // flee lands at x 1 when screen_ofx is 0. They are also drawn in reverse
                        // order with last argument 1. With it clear, they shift right by
                        // screen_ofx.
                        if (app.sys_save[61] != 0)
                        {
                            sign = -475 - screen_ofx;
                        }
                        else
                        {
                            sign = screen_ofx;
                        }

                        // j is the number of command buttons and m_wk the position row being used.
                        j = 6; m_wk = 0;
                        setFont(0, KEY_DIR_10);
                        // A type of -1 means no bond area, and then the banner is skipped. The
                        // window is right-aligned to 960 + screen_ofx: its left edge is that minus
                        // the text width and KEY_DIR_11, and its width is the text width plus
                        // KEY_DIR_ANA_ALL.
                        if (app.btl_jinkei_type != -1)
                        {
                            if (japan)
                            {
                                window_draw(app, 960 + screen_ofx -
                                    str_getWidth(jinkei_name_list[app.btl_jinkei_type]) - KEY_DIR_11, 72 - screen_ofy - 2,
                                    str_getWidth(jinkei_name_list[app.btl_jinkei_type]) + KEY_DIR_ANA_ALL, KEY_DIR_22, 1, 0);
                                __setColor(app, 0xffffff);
                                drawString_sub(app, jinkei_name_list[app.btl_jinkei_type],
                                    960 + screen_ofx - str_getWidth(jinkei_name_list[app.btl_jinkei_type]) - 5,
                                    72 - screen_ofy + 2 - 2 + 3, 0);
                            }
                            else
                            {
                                // English text is drawn three units smaller than the value setFont
                                // returns, and that value is set back afterwards.
                                int prev = setFont(0, 999);
                                setFont(0, prev-3);

                                window_draw(app, 960 + screen_ofx -
                                    str_getWidth(e_jinkei_name_list[app.btl_jinkei_type]) - KEY_DIR_11, 72 - screen_ofy - 2,
                                    str_getWidth(e_jinkei_name_list[app.btl_jinkei_type]) + KEY_DIR_ANA_ALL, KEY_DIR_22, 1, 0);
                                __setColor(app, 0xffffff);
                                drawString_sub(app, e_jinkei_name_list[app.btl_jinkei_type],
                                    960 + screen_ofx - str_getWidth(e_jinkei_name_list[app.btl_jinkei_type]) - 5 - 3,
                                    2 + (72 - screen_ofy + 2 - 2) + 3, 0);

                                setFont(0, prev);
                            }
                        }

                        // Vertical slide offset for the command buttons. btl_menu_move_time stays
                        // between 0 and 6, so the offset ranges from 0 to 6 * KEY_DIR_10.
                        sel_wk = app.btl_menu_move_time * KEY_DIR_10;
                        if (app.sys_save[61] == 0)
                        {
                            for (i = 0; i < j; i++)
                            {
                                mode = 100;
                                // Mode 100 is active and 50 is dimmed. Swap is dimmed with only
                                // one party member, and flee is dimmed while btl_esc_flg is false.
                                // A dimmed button gets key code 0. A button is shown selected only
                                // when selBtlBk equals its index and fever selection is off.
                                if (btl_button_pos_1[m_wk][i * 3] == KEY_DIR_29 && app.btl_ply_max == 1)
                                {
                                    mode = 50;
                                }
                                else if (btl_button_pos_1[m_wk][i * 3] == 67 && !app.btl_esc_flg)
                                {
                                    mode = 50;
                                }

                                if (japan)
                                {
                                    btl_button_draw(app, btl_button_pos_1[m_wk][i * 3 + 1] + sign, btl_button_pos_1[m_wk][i * 3 + 2] + sel_wk, 156, 68,
                                        ((app.selBtlBk != i) || (app.btl_fever_sel_flg) ? 0 : 1), mode, (mode == 100 ? b_key_tbl[m_wk][i] : 0),
                                         btl_button_pos_1[m_wk][i * 3], btl_button_str_1[m_wk][i], 0);
                                }
                                else
                                {
                                    btl_button_draw(app, btl_button_pos_1[m_wk][i * 3 + 1] + sign, btl_button_pos_1[m_wk][i * 3 + 2] + sel_wk, 156, 68,
                                        ((app.selBtlBk != i) || (app.btl_fever_sel_flg) ? 0 : 1), mode, (mode == 100 ? b_key_tbl[m_wk][i] : 0),
                                         btl_button_pos_1[m_wk][i * 3], e_btl_button_str_1[m_wk][i], 0);
                                }
                            }
                        }
                        else
                        {
                            // Reverse-order pass used with sys_save[61] set, applying the same
                            // dimming rules.
                            for (i = j - 1; i >= 0; i--)
                            {
                                mode = 100;
                                if (btl_button_pos_1[m_wk][i * 3] == KEY_DIR_29 && app.btl_ply_max == 1)
                                {
                                    mode = 50;
                                }
                                else if (btl_button_pos_1[m_wk][i * 3] == 67 && !app.btl_esc_flg)
                                {
                                    mode = 50;
                                }

                                if (japan)
                                {
                                    btl_button_draw(app, btl_button_pos_1[m_wk][i * 3 + 1] + sign, btl_button_pos_1[m_wk][i * 3 + 2] + sel_wk, 156, 68,
                                          ((app.selBtlBk != i) || (app.btl_fever_sel_flg) ? 0 : 1), mode, (mode == 100 ? b_key_tbl[m_wk][i] : 0),
                                           btl_button_pos_1[m_wk][i * 3], btl_button_str_1[m_wk][i], 1);
                                }
                                else
                                {
                                    btl_button_draw(app, btl_button_pos_1[m_wk][i * 3 + 1] + sign, btl_button_pos_1[m_wk][i * 3 + 2] + sel_wk, 156, 68,
                                          ((app.selBtlBk != i) || (app.btl_fever_sel_flg) ? 0 : 1), mode, (mode == 100 ? b_key_tbl[m_wk][i] : 0),
                                           btl_button_pos_1[m_wk][i * 3], e_btl_button_str_1[m_wk][i], 1);
                                }
                            }
                        }

                        // 速度・オートボタン
                        sel_wk = app.btl_menu_move_time * KEY_DIR_4 * -1;
                        m_wk = 1;
                        // These buttons use selection indices 6 and 7, following the six commands,
                        // and are narrower at 148. They ignore the sign shift, and only the speed
                        // button (201) passes 1 as the last argument.
                        for (i = 0; i < 2; i++)
                        {
                            mode = 100;
                            if (japan)
                            {
                                btl_button_draw(app, btl_button_pos_1[m_wk][i * 3 + 1], btl_button_pos_1[m_wk][i * 3 + 2], 148, 68,
                                      ((app.selBtlBk != i + 6) || (app.btl_fever_sel_flg) ? 0 : 1), mode, (mode == 100 ? b_key_tbl[m_wk][i] : 0),
                                       btl_button_pos_1[m_wk][i * 3], btl_button_str_1[m_wk][i], (btl_button_pos_1[m_wk][i * 3] == 201 ? 1 : 0));
                            }
                            else
                            {
                                btl_button_draw(app, btl_button_pos_1[m_wk][i * 3 + 1], btl_button_pos_1[m_wk][i * 3 + 2], 148, 68,
                                      ((app.selBtlBk != i + 6) || (app.btl_fever_sel_flg) ? 0 : 1), mode, (mode == 100 ? b_key_tbl[m_wk][i] : 0),
                                       btl_button_pos_1[m_wk][i * 3], e_btl_button_str_1[m_wk][i], (btl_button_pos_1[m_wk][i * 3] == 201 ? 1 : 0));
                            }

                            // 速度表示
                            if (btl_button_pos_1[m_wk][i * 3] == 201)
                            {
                                // ply_speed must be 1, 2 or 3, which selects pattern 344, 345 or
                                // 346; it is truncated to int before indexing.
                                int[] ptn = { 344, 345, 346 };
                                draw_ptn_sub(app, ptn[(int)(ply_speed - 1)], btl_button_pos_1[m_wk][i * 3 + 1] + 80, btl_button_pos_1[m_wk][i * 3 + 2] + KEY_DIR_5, 100, 100, 0);
                            }
                        }
                        // Restores the font size changed at the start of the command menu.
                        setFont(0, KEY_DIR_16);
                    }

                    // Slide animation: the timer falls by one per call toward 0 while
                    // btl_menu_move_set_flg is off, and rises by one up to 6 while it is on.
                    // Starting from 0 with the flag on, it takes six calls to reach 6.
                    if (!app.btl_menu_move_set_flg)
                    {
                        app.btl_menu_move_time -= (app.btl_menu_move_time != 0) ? (sbyte)1 : (sbyte)0;
                    }
                    else if (app.btl_menu_move_time < 6)
                    {
                        app.btl_menu_move_time++;
                    }
                }
                else
                {
                    app.btl_menu_move_time = 0;
                }
            }
            else if (app.btl_pha == KEY_DIR_ANA_ALL2)
            {   // パーティー入れ替え
                // Fixed frame layout: bottom choice bar, title bar, and two panels for the current
                // bond area and the area after the swap.
                window_draw(app, 0, 385, 960, 98, 1, 0);
                window_draw(app, 180, 8, 600, KEY_DIR_MAX, 1, 0);
                window_draw(app, KEY_DIR_2, 72, 928, 130, KEY_DIR_18, 0);
                window_draw(app, KEY_DIR_2, 246, 928, 130, KEY_DIR_18, 0);

                // Bobbing marker: y moves through 212 to 216, one step every 4 sysTim ticks,
                // repeating every 20 ticks.
                draw_ptn_sub(app, 177, 462, 212 + (app.sysTim / 4) % 5, 100, 100, 0);

                // A unit in area 0 picks a partner from the list. A unit in any other area answers
                // the two-choice question of the else branch.
                if (app.btl_chr_area[app.btl_act_que_tbl[0]] == 0)
                {   // 主人公
                    string[] btl_wk = new string[2];
                    int[] mem_wk = new int[2];
                    // Collects the members in areas 1 to btl_ply_max - 1. The arrays hold two
                    // entries, so at most three players fit.
                    for (i = 1, j = 0; i < app.btl_ply_max; i++)
                    {
                        m_wk = btl_area_chr_get(app, i);
                        btl_wk[j] = get_chr_name(app, app.scr_hensu[1211 + m_wk]);
                        mem_wk[j] = app.scr_hensu[1211 + m_wk];
                        j++;
                    }
                    if (japan)
                    {
                        sel_window_draw_sub(app, 5, 369, menu_sel_str_tbl[KEY_DIR_30], btl_wk, null, app.btl_ply_max - 1, app.genFlg & 1, KEY_DIR_4, 0, 1, 0, 0, 2);
                    }
                    else
                    {
                        sel_window_draw_sub(app, 5, 369, e_menu_sel_str_tbl[KEY_DIR_30], btl_wk, null, app.btl_ply_max - 1, app.genFlg & 1, KEY_DIR_4, 0, 1, 0, 0, 2);
                    }

                    // Preview of the bond area after the swap, read from scr_hensu[4675 +
                    // scr_hensu[4455] * 3 + member id], where -1 means none. With scr_hensu[4455]
                    // = 2 and member 1 under the cursor, this reads index 4682.
                    sel_wk = app.scr_hensu[4675 + app.scr_hensu[4455] * 3 + mem_wk[app.genFlg & 1]];
                }
                else
                {
                    if (japan)
                    {
                        sel_window_draw_sub(app, 5, 369, menu_sel_str_tbl[KEY_DIR_27], menu_sel_ans_str_tbl[KEY_DIR_27], null, 2, app.genFlg & 1, KEY_DIR_4, 0, 0, 0, 0, 2);
                    }
                    else
                    {
                        sel_window_draw_sub(app, 5, 369, e_menu_sel_str_tbl[KEY_DIR_27], e_menu_sel_ans_str_tbl[KEY_DIR_27], null, 2, app.genFlg & 1, KEY_DIR_4, 0, 0, 0, 0, 2);
                    }

                    // Outside area 0, the preview uses the acting unit's own member id instead of
                    // the cursor choice.
                    sel_wk = app.scr_hensu[4675 + app.scr_hensu[4455] * 3 + app.scr_hensu[1211 + app.btl_act_que_tbl[0]]];
                }

                __setColor(app, 0xffffff);
                if (japan)
                {
                    drawString_sub(app, "入れ替え後の絆エリア", 480, KEY_DIR_6, 1);
                    // With no resulting area, only the "none" text is drawn. Otherwise the name is
                    // drawn with two description lines taken from indices type*2 and type*2+1,
                    // each one KEY_DIR_24 lower than the last.
                    if (sel_wk == -1)
                    {
                        drawString_sub(app, "なし", 480, 296, 1);
                    }
                    else
                    {
                        drawString_sub(app, "『" + jinkei_name_list[sel_wk] + "』", 480, 258, 1);
                        for (j = 0; j < 2; j++)
                        {
                            drawString_sub(app, get_quest_setumei_chg(app, jinkei_setumei_list[sel_wk * 2 + j]), 480, 258 + j * KEY_DIR_24 + KEY_DIR_24, 1);
                        }
                    }
                }
                else
                {
                    drawString_sub(app, "Bond area after swap.", 480, KEY_DIR_6, 1);
                    if (sel_wk == -1)
                    {
                        drawString_sub(app, "None", 480, 296, 1);
                    }
                    else
                    {
                        int prev = setFont(0, 999);
                        setFont(0, prev - 3);

                        drawString_sub(app, "【" + e_jinkei_name_list[sel_wk] + "】", 480, 258, 1);
                        for (j = 0; j < 2; j++)
                        {
                            drawString_sub(app, get_quest_setumei_chg(app, e_jinkei_setumei_list[sel_wk * 2 + j]), 477, 260 + (j * KEY_DIR_24) + KEY_DIR_24, 1);
                        }

                        setFont(0, prev );
                    }
                }
                // Current bond area panel, using the same layout rules as the preview but with
                // btl_jinkei_type.
                if (app.btl_jinkei_type == -1)
                {
                    if (japan)
                    {
                        drawString_sub(app, "なし", 480, 122, 1);
                    }
                    else
                    {
                        drawString_sub(app, "None", 480, 122, 1);
                    }
                }
                else
                {
                    if (japan)
                    {
                        drawString_sub(app, "『" + jinkei_name_list[(int)app.btl_jinkei_type] + "』", 480, 84, 1);
                        for (j = 0; j < 2; j++)
                        {
                            drawString_sub(app, get_quest_setumei_chg(app, jinkei_setumei_list[app.btl_jinkei_type * 2 + j]), 480, 84 + (j * KEY_DIR_24) + KEY_DIR_24, 1);
                        }
                    }
                    else
                    {
                        int prev = setFont(0, 999);
                        setFont(0, prev - 3);

                        drawString_sub(app, "【" + e_jinkei_name_list[(int)app.btl_jinkei_type] + "】", 480, 84, 1);
                        for (j = 0; j < 2; j++)
                        {
                            drawString_sub(app, get_quest_setumei_chg(app, e_jinkei_setumei_list[app.btl_jinkei_type * 2 + j]), 477, 86 + (j * KEY_DIR_24) + KEY_DIR_24, 1);
                        }
                        setFont(0, prev);
                    }
                }
            }
            else if (app.btl_pha == KEY_DIR_MOVE)
            {
                // The flee question has an empty second line and two answers, and the cursor comes
                // from bit 0 of genFlg.
                string[] btl_wk = new string[2];
                if (japan)
                {
                    btl_wk[0] = "戦闘から離脱しますか？";
                    btl_wk[1] = "";
                }
                else
                {
                    btl_wk[0] = "Flee from battle?";
                    btl_wk[1] = "";
                }
                if (japan)
                {
                    sel_window_draw(app, 5, 220, btl_wk, esc_ask_str, 2, app.genFlg & 1, KEY_DIR_4, 0);
                }
                else
                {
                    sel_window_draw(app, 5, 220, btl_wk, e_esc_ask_str, 2, app.genFlg & 1, KEY_DIR_4, 0);
                }
            }
            else if (app.btl_pha == 6 && app.selBtl != 99)
            {   // 味方対象選択
                // With sys_save[61] set, the ally panels shift left by 467 + 2 * screen_ofx.
                sign = 0;
                if (app.sys_save[61] != 0)
                {
                    sign = -467 - screen_ofx * 2;
                }
                setFont(0, KEY_DIR_10);
                for (i = 0; i < app.btl_ply_max; i++)
                {
                    mode = 100;
                    m_wk = i;
                    int drw_wk = 4;
                    // Slots whose member id is -1 get no panel.
                    if (app.scr_hensu[1211 + m_wk] != -1)
                    {
                        // Panel position from the battle area: the column is (area+1)/2. Area 0
                        // lands at (496, 530), area 1 at (692, 492), area 2 at (692, 568), area 3
                        // at (888, 530) and area 4 at (888, 606), before the offsets.
                        mpos_x = 496 + screen_ofx + sign + (app.btl_chr_area[m_wk] + 1) / 2 * 196;
                        mpos_y = 530 + screen_ofy + (app.btl_chr_area[m_wk] + 1) / 2 * -38 + app.btl_chr_area[m_wk] / 2 * 76;

                        if (app.btl_com_dat != 3 || item_dat_tbl[(int)app.have_item_list[app.itemIdx]][2] != KEY_DIR_25)
                        {  // 復活じゃない
                            // Item category KEY_DIR_13 or KEY_DIR_14, or skill column 9 equal to
                            // KEY_DIR_8, allows only units at 0 HP without flag 0x80000.
                            // Otherwise, units at 0 HP are dimmed unless skill column 9 is 92.
                            if ((app.btl_com_dat == 3 && (item_dat_tbl[(int)app.have_item_list[app.itemIdx]][2] == KEY_DIR_13 || item_dat_tbl[(int)app.have_item_list[app.itemIdx]][2] == KEY_DIR_14)) ||
                             (app.btl_com_dat != 3 && skill_data_tbl[app.skillIdxSta][9] == KEY_DIR_8))
                            {
                                if (app.btl_chr_hp[m_wk] > 0 || (app.btl_chr_flg[m_wk] & 0x00080000) != 0)
                                {
                                    mode = 50;
                                }
                            }
                            else if (app.btl_chr_hp[m_wk] <= 0 &&
                             skill_data_tbl[app.skillIdxSta][9] != 92)
                            {
                                mode = 50;
                            }
                            else if (skill_data_tbl[app.skillIdxSta][KEY_DIR_SC_UP] == -6 &&
                             act_chr_chk(app, m_wk) != 0)
                            {
                                mode = 50;
                            }
                        }
                        else if ((app.btl_chr_flg[m_wk] & 0x00080000) != 0)
                        {
                            mode = 50;
                        }

                        // A selectable unit that target_set_chk reports adds 16384 to the window
                        // flags.
                        if (mode == 100 && target_set_chk(app, m_wk) != 0)
                        {
                            drw_wk |= 16384;
                        }

                        window_draw(app, mpos_x, mpos_y, 164, 68, drw_wk, 3, mode);
                        __setColor(app, 0xffffff);
                        if (mode == 100)
                        {
                            // Only selectable panels get a key area, with code 14 plus the unit's
                            // area, and yellow text. Dimmed panels are grey.
                            sys_key_req(14 + app.btl_chr_area[m_wk], mpos_x, mpos_y, 164, 68, 1, 2);
                            __setColor(app, 0xffff00);
                        }
                        else if (mode == 50)
                        {
                            __setColor(app, 0x888888);
                        }
                        drawStringCenter(get_chr_name(app, app.scr_hensu[1211 + m_wk]), mpos_x + 82, mpos_y + KEY_DIR_8);
                    }
                }
                setFont(0, KEY_DIR_16);
            }
            else if (app.btl_pha == 7 && app.selBtl != 99)
            {   // 敵対象選択
                int w_flg;
                string[] btl_wk = { "前列Ａ", "前列Ｂ", "後列Ｃ", "後列Ｄ" };
                string[] e_btl_wk = { "Vanguard A", "Vanguard B", "Rearguard C", "Rearguard D" };
                // Maps display slot to key offset: slots 0 to 3 send KEY_DIR_5 plus 0, 1, 3 or 4.
                int[] mem_wk = { 0, 1, 3, 4 };
                sign = 0;
                if (app.sys_save[61] != 0)
                {
                    sign = -433 - screen_ofx * 2;
                }
                setFont(0, KEY_DIR_10);
                for (i = 0; i < 4; i++)
                {
                    w_flg = 4;
                    // Columns move 196 to the left for every two slots, and odd slots sit 76
                    // lower. Slot 2 is drawn at (464, 492) and slot 3 at (464, 568), before the
                    // offsets.
                    mpos_x = 660 + screen_ofx + sign - i / 2 * 196;
                    mpos_y = 492 + screen_ofy + i % 2 * 76;
                    m_wk = area_emy_idx_get(app, b_chk_area[i]);
                    __setColor(app, 0xffffff);
                    // Only a living enemy gets a label and key area, in yellow when target_set_chk
                    // is nonzero. An empty or defeated slot shows dashes and accepts no input.
                    if (m_wk != -1 && app.btl_chr_hp[m_wk] > 0)
                    {
                        if (target_set_chk(app, m_wk) != 0)
                        {
                            w_flg |= 16384;
                            __setColor(app, 0xffff00);
                        }
                        window_draw(app, mpos_x, mpos_y, 164, 68, w_flg, 3);
                        if (japan)
                        {
                            drawStringCenter(btl_wk[i], mpos_x + 82, mpos_y + KEY_DIR_8);
                        }
                        else
                        {
                            drawStringCenter(e_btl_wk[i], mpos_x + 82, mpos_y + KEY_DIR_8);
                        }
                        sys_key_req(KEY_DIR_5 + mem_wk[i], mpos_x, mpos_y, 164, 68, 1, 2);
                    }
                    else
                    {
                        window_draw(app, mpos_x, mpos_y, 164, 68, w_flg, 3);
                        drawStringCenter("－－－", mpos_x + 82, mpos_y + KEY_DIR_8);
                    }
                }
                setFont(0, KEY_DIR_16);
            }
        }

        // Needs auto on, no message waiting for a click, auto_chg_wait at 0, and the battle
        // running and not ended.
        if (app.btl_auto_flg && (app.btl_moji_flg & 0x20400) == 0 && app.auto_chg_wait == 0 && app.battle_flg && !app.battle_end_flg)
        {   // オート設定連打キーつくる
            // Outside phase 5 the button is always allowed. In phase 5 it needs the message time
            // at 0, or every steal message drawn with kibako_set_flg off.
            if (app.btl_pha != 5 || app.moji_time == 0 || (app.steal_msg_idx == app.steal_msg_draw_idx && !app.kibako_set_flg))
            {
                if (app.btl_auto_flg_keep)
                {
                    window_draw(app, 808 + screen_ofx, -screen_ofy, 148, 68, 4, 0);
                    SprReqSub(shared_data.all_img[app.all_idx[USER_KEY_BUTTON_MAX]], (808 + screen_ofx) + 5, (-screen_ofy) + 10, app.all_ptn[SYS_KEY_BUTTON_ON],
                        app.all_ptn[257], app.all_ptn[258], app.all_ptn[259], 0, 0, 100, 100, 0, -1, 0, 100, b_icade_col_par_get());
                    // The cancel key area covers the same rectangle as the auto button, and the
                    // button is only drawn while btl_auto_flg_keep is set.
                    sys_key_req(KEY_DIR_25, 808 + screen_ofx, -screen_ofy, 148, 68, 1, 2);
                    setFont(0, KEY_DIR_10); __setColor(app, 0xffffff);
                    if (japan)
                    {
                        drawStringCenter("解\u3000除", ((808 + screen_ofx) + 100), ((-screen_ofy) + KEY_DIR_8));
                    }
                    else
                    {
                        drawStringCenter("Manual", ((808 + screen_ofx) + 100), ((-screen_ofy) + KEY_DIR_8));
                    }
                    setFont(0, KEY_DIR_16);
                }
            }
        }

        if ((app.btl_moji_flg & 0x20400) != 0 || app.zenmetu_flg)
        {   // 画面全体のキー
            // Whole-screen key area, with the same code that enemy slot A sends, offset by
            // -screen_ofx and -screen_ofy to cover the full display.
            sys_key_req(KEY_DIR_5, -screen_ofx, -screen_ofy, screen_width, screen_height, 1, 2);
        }
    }


    /// <summary>
    /// Runs only before the result screen. It draws and updates the message log, then counts
    /// moji_time down by ply_speed each call. When the count reaches 0 or below, both the time and
    /// all btl_moji_flg bits are cleared.
    /// </summary>
    void btl_moji_disp(GameLib app)
    {
        int mode = 0;
        int mode_wk = 0;

        if (!app.result_start_flg)
        {
            setFont(0, KEY_DIR_10);
            btl_msg_log_draw(app);
            btl_msg_log_ctrl(app);
            if (app.moji_time != 0)
            {
                // The target name is shown while bit 0x200 is set and bit 0x1000000 is clear.
                if ((app.btl_moji_flg & 0x200) != 0 && (app.btl_moji_flg & 0x1000000) == 0)
                {         // ターゲット名表示
                    if (app.btl_com_dat == 3)
                    {
                        // For the item command, the target kind comes from column 1 of the item's
                        // effect entry.
                        skill_target_name_draw(app, item_effect_no_tbl[(int)app.have_item_list[app.itemIdx]][1]);
                    }
                    else
                    {
                        if ((app.btl_chr_flg[app.btl_act_que_tbl[0]] & 0x200000) != 0 &&
                            (app.btl_pha == 7 || app.btl_pha == 6))
                        {  // 対象選択中は対象選択スキルを使ったことにする
                            skill_target_name_draw(app, 0);
                        }
                        else
                        {
                            skill_target_name_draw(app, skill_data_tbl[app.skillIdxSta][4]);
                        }
                    }
                }
                // ply_speed is truncated to short, so a speed of 2 removes 2 per call.
                app.moji_time -= (short)(1f * ply_speed);
                // 以下表示時間秒数短縮
                if (app.moji_time <= 0)
                {
                    app.moji_time = 0;
                    app.btl_moji_flg = 0;
                }
                // In auto mode, outside conversation and without auto_moji_non_kasoku_flg, the
                // remaining time is capped at 8 after the decrement. For example, 60 at speed 2
                // becomes 58 and then 8, followed by 6, 4, 2 and 0.
                if (app.btl_auto_flg && app.kaiwa_flg == false && app.auto_moji_non_kasoku_flg == false && app.moji_time > 8)
                {
                    app.moji_time = 8;
                }
                // クリック待ち三角表示
                if ((app.btl_moji_flg & 0x20400) != 0)
                {
                    // Bobs like the swap marker. It is skipped on the call where the time runs
                    // out, because the flags were cleared just before.
                    draw_ptn_sub(app, 177, 898, 72 - screen_ofy - 3 + (app.sysTim / 4) % 5, 100, 100, 0);
                }
            }
            setFont(0, KEY_DIR_16);
        }
    }
}

public partial class gameSystem {
    private void rireki_draw(GameLib app) {
        int itemStart, cnt0, cnt1, startP;
        int item_x = 92;
        int item_y = 382;
        app.not_key_zero_cnt_time = 3;
        app.key_zero_cnt_time = 0;
        app.scr_msg_draw_cnt_old = app.scr_msg_draw_cnt = 0;
        shared_data.sys_window_flg &= -2;
        shared_data.sys_window_flg |= KEY_DIR_18;
        back_mesh_draw(app);
        window_draw(app, 96, KEY_DIR_6, SYS_KEY_BUTTON_MOVE, 568, 1, 0, 100, 100);
        // The scroll offset in pixels is itemIdxSta plus the uncommitted drag delta itemIdx;
        // dividing by the line pitch KEY_DIR_18 gives cnt0, the first visible message, and the
        // remainder cnt1 is how far that line is scrolled out of view. For an offset of
        // 2*KEY_DIR_18+5, cnt0 is 2 and cnt1 is 5.
        cnt0 = (app.itemIdxSta + app.itemIdx) / KEY_DIR_18;
        cnt1 = (app.itemIdxSta + app.itemIdx) % KEY_DIR_18;
        startP = KEY_DIR_3;
        // When the top line is only partly visible, one extra line is drawn so the bottom edge is
        // not left empty.
        if (cnt1 != 0) {
            startP++;
        }
        // Message text is drawn inside a pushed clip rectangle, which is popped before the scroll
        // bar and the other widgets are drawn.
        setClipPush();
        setClip(KEY_ALL_WORK_IDX, KEY_DIR_14, 800, 552);
        {
            // The setFont return value is kept so the font size can be set back after the loop;
            // for non-Japanese text it is first lowered by 8.
            int old_font = setFont(0, 999);
            if (japan == false) {
                old_font = setFont(0, old_font - 8);
            }
            for (itemStart = 0; itemStart < startP; itemStart++) {
                // The loop stops at the number of kept messages, so a short log draws only the
                // lines it holds.
                if (itemStart >= app.scr_keep_msg_idx || cnt0 < 0) {
                    break;
                }
                __setColor(app, 16777215);
                // Lines whose scr_keep_name_idx entry is not -1 are drawn in a second colour.
                if (app.scr_keep_name_idx[itemStart + cnt0] != -1) {
                    __setColor(app, 16776960);
                }
                // Subtracting cnt1 shifts every line up by the partial offset, which makes
                // scrolling smooth at pixel level.
                _drawString(app.scr_keep_msg[itemStart + cnt0], 124, KEY_DIR_14 + itemStart * KEY_DIR_18 - cnt1);
            }
            if (japan == false) {
                old_font = setFont(0, old_font);
            }
            setClipPop();
            // The scroll bar and the drag area are set up only when there are at least KEY_DIR_3
            // messages.
            if (app.scr_keep_msg_idx >= KEY_DIR_3) {
                draw_item_bar_analog(app, 892, item_x, item_y, app.scr_keep_msg_idx * KEY_DIR_18, 544, (app.itemIdxSta + app.itemIdx));
                drag_area_set(0, -screen_ofx, -screen_ofy, 860 + screen_ofx, screen_height, 0, 0, 0, 0, 0, 0, 0, 0);
            }
            draw_win_cur_area(app, 8, 544, 80, 80, 4, 100, 100, 10);
            // eru_anime_time is a countdown started at 100 by the select key. Values 100 to 90 (11
            // frames) draw the animated, flipped sprite; 89 to 60 (30 frames) draw pattern 336; 59
            // to 1 (59 frames) draw pattern 337. At 0 the idle animation runs again.
            if (app.eru_anime_time == 0) {
                shared_data.sprite_hanten_flg = 1;
                draw_ptn(app, 334 + app.sysTim % KEY_DIR_16 / KEY_DIR_1, KEY_DIR_7, 552);
                shared_data.sprite_hanten_flg = 0;
            } else {
                if (app.eru_anime_time >= 90) {
                    shared_data.sprite_hanten_flg = 1;
                    draw_ptn(app, 334 + app.sysTim % KEY_DIR_16 / KEY_DIR_1, KEY_DIR_7, 552);
                    shared_data.sprite_hanten_flg = 0;
                } else if (app.eru_anime_time >= 60) {
                    draw_ptn(app, 336, KEY_DIR_7, 552);
                } else {
                    draw_ptn(app, 337, KEY_DIR_7, 552);
                }
                app.eru_anime_time--;
            }
            app.sftKeyChg = 3;
            // Soft key 1 closes the view by clearing rireki_disp_flg. If itemIdxKeepFlag is set
            // and menu_memo_jump is false, genFlg is restored from genFlgKeep.
            if ((app.joyTrg & _KEY_DIR_SOFT1) != 0) {
                snd_req_sub(app, KEY_DIR_10, 1);
                app.rireki_disp_flg = 0;
                if (Scr_lock_chk(app)) {
                    app.sftKeyChg = 0;
                    app.sftKeyChg2 = KEY_DIR_27;
                }
                if (app.itemIdxKeepFlag == true) {
                    if (app.menu_memo_jump == false) {
                        app.genFlg = app.genFlgKeep;
                        app.itemIdxKeepFlag = false;
                    }
                }
            } else if ((app.joyTrg & _KEY_DIR_SELECT) != 0) {
                // The select key is ignored while the countdown is running, so it cannot restart
                // the animation partway through.
                if (app.eru_anime_time == 0) {
                    snd_req_sub(app, KEY_DIR_10, 1);
                    app.eru_anime_time = 100;
                }
            } else {
                if (app.scr_keep_msg_idx < KEY_DIR_3) {
                    drag_wait[0] = 1;
                }
                int ret = drag_ctrl(0, out int dx, out int dy, out int ax, out int ay, out int lvl, true, 7, 6);
                // genCnt is a scroll velocity in fixed point with a scale of 65535 pixels per
                // frame; a nonzero value means an inertial scroll is running.
                if (dy != 0 || app.genCnt != 0) {
                    if (app.genCnt != 0) {
                        // A drag that has started (drag_start_y is not -1) cancels the inertial
                        // scroll.
                        if (drag_start_y[0] != -1) {
                            app.genCnt = 0;
                        } else {
                            // The offset moves by the velocity, and the velocity then decays to
                            // 85%. For example, 20*65535 moves the view 20 pixels up and leaves a
                            // velocity of 17*65535. Once the velocity falls within ±5 pixels per
                            // frame it is stopped.
                            app.itemIdxSta += app.genCnt * -1 / 65535;
                            app.genCnt = app.genCnt * 85 / 100;
                            if (app.genCnt / 65535 <= 5 && app.genCnt / 65535 >= -5) {
                                app.genCnt = 0;
                            }
                        }
                        // The offset is clamped to the range 0 to (message count times KEY_DIR_18)
                        // minus 544, with 544 used as the visible height. Reaching either end also
                        // stops the velocity and resets the drag start.
                        if (app.itemIdxSta + app.itemIdx < 0) {
                            app.itemIdxSta = 0;
                            app.itemIdx = 0;
                            app.genCnt = 0;
                            drag_ctrl_start_pos_set(0, 0, 0);
                        } else {
                            if (app.itemIdxSta + app.itemIdx + 544 > app.scr_keep_msg_idx * KEY_DIR_18) {
                                app.itemIdxSta = app.scr_keep_msg_idx * KEY_DIR_18 - 544;
                                app.itemIdx = 0;
                                app.genCnt = 0;
                                drag_ctrl_start_pos_set(0, 0, 0);
                            }
                        }
                    } else {
                        // dy is negated, so dragging downward reduces the offset. While the drag
                        // is in progress the delta stays in itemIdx and is not yet committed.
                        dy *= -1;
                        app.itemIdx = (short)dy;
                        // When drag_ctrl returns 0, the drag delta is added to itemIdxSta and the
                        // result is clamped.
                        if (ret == 0) {
                            app.itemIdxSta += app.itemIdx;
                            app.itemIdx = 0;
                            if (app.itemIdxSta < 0) {
                                app.itemIdxSta = 0;
                            } else {
                                if (app.itemIdxSta + 544 > app.scr_keep_msg_idx * KEY_DIR_18) {
                                    app.itemIdxSta = app.scr_keep_msg_idx * KEY_DIR_18 - 544;
                                }
                            }
                        } else {
                            // When drag_ctrl returns 1, only the combined offset is clamped at the
                            // edges; the pending delta is kept unless an edge is hit.
                            if (ret == 1) {
                                if (app.itemIdxSta + app.itemIdx < 0) {
                                    app.itemIdxSta = 0;
                                    app.itemIdx = 0;
                                    drag_ctrl_start_pos_set(0, 0, 0);
                                }
                                else if (app.itemIdxSta + app.itemIdx + 544 > app.scr_keep_msg_idx * KEY_DIR_18) {
                                    app.itemIdxSta = app.scr_keep_msg_idx * KEY_DIR_18 - 544;
                                    app.itemIdx = 0;
                                    drag_ctrl_start_pos_set(0, 0, 0);
                                }
                            }
                            else if (ret >= 6 && ret <= 9) {
                                app.genCnt = -(KEY_DIR_6 + (ret - 6) * 10) * 65535;
                                app.itemIdxSta += app.itemIdx;
                                app.itemIdx = 0;
                            }
                            else if (ret >= 14 && ret <= KEY_DIR_3) {
                                app.genCnt = (KEY_DIR_6 + (ret - 14) * 10) * 65535;
                                app.itemIdxSta += app.itemIdx;
                                app.itemIdx = 0;
                            }
                        }
                    }
                } else if ((app.joy & _KEY_DIR_ANA_ALL3) != 0) {
                    // The cursor position on the analog bar, out of item_y-65 pixels, is scaled to
                    // a 0 to 65535 fraction and then onto the scrollable range. A position of 317
                    // gives the full fraction and scrolls to the last page.
                    int len = get_analog_item_bar_cur_pos(app, item_x + KEY_DIR_18, item_y - 65, 0, 2);
                    int pos;
                    pos = len * 65535 / (item_y - 65);
                    app.itemIdxSta = (app.scr_keep_msg_idx - KEY_DIR_3) * KEY_DIR_18 * pos / 65535;
                    if (app.itemIdxSta < 0) {
                        app.itemIdxSta = 0;
                    }
                } else if (app.scr_keep_msg_idx > KEY_DIR_3) {
                    // Joypad bit 1 steps up one line and wraps to the end when already at the top;
                    // bit 8 steps down one line and wraps to the top when exactly at the end.
                    if ((app.joyCnt & 1) != 0) {
                        if (app.itemIdxSta > 0) {
                            app.itemIdxSta -= KEY_DIR_18;
                            if (app.itemIdxSta < 0) {
                                app.itemIdxSta = 0;
                            }
                        } else {
                            app.itemIdxSta = (app.scr_keep_msg_idx - KEY_DIR_3) * KEY_DIR_18;
                            if (app.itemIdxSta < 0) {
                                app.itemIdxSta = 0;
                            }
                        }
                        app.itemIdx = 0;
                    } else if ((app.joyCnt & 8) != 0) {
                        if (app.itemIdxSta + 544 == app.scr_keep_msg_idx * KEY_DIR_18) {
                            app.itemIdxSta = 0;
                        } else {
                            app.itemIdxSta += KEY_DIR_18;
                            if (app.itemIdxSta + 544 > app.scr_keep_msg_idx * KEY_DIR_18) {
                                app.itemIdxSta = app.scr_keep_msg_idx * KEY_DIR_18 - 544;
                            }
                        }
                        app.itemIdx = 0;
                    }
                }
            }
            cock_waku_draw(app, 0);
        }
    }

    /// <summary>
    /// Returns 10 when kakin_gatya_flg is 1, and 11 otherwise.
    /// </summary>
    private int gacha_renzoku_max_get(GameLib app) {
        int max = 11;
        if (app.kakin_gatya_flg == 1) {
            max = 10;
        }
        return max;
    }

    /// <summary>
    /// Calls sel_ctrl_init with slot 0 and a fixed item count of 4; sel is passed through as the
    /// starting selection.
    /// </summary>
    private void kakin_sel_ctrl_init(GameLib app, int sel) {
        int max = 4;
        sel_ctrl_init(app, 0, sel, max);
    }

    public void DrawInit2D(GameLib app) {
        draw_2d_req_init(app);
    }

    /// <summary>
    /// Calls draw_2d_req with the same arguments plus a final argument of 1; wait defaults to 0.
    /// </summary>
    public void Draw2D(GameLib app, int efe_no, int x, int y, int wait = 0) {
        draw_2d_req(app, efe_no, x, y, wait, 1);
    }
}

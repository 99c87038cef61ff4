public partial class gameSystem {
    /// <summary>
    /// Each of the KEY_DIR_19 rows refers to the same four-element array, because Enumerable.Repeat
    /// yields one reference repeatedly, so writing an element through any row changes every row.
    /// The table is indexed by scr_hensu[421] when an item of kind 40 is used, and a negative
    /// element 0 there makes that use fail.
    /// </summary>
    private short[][] map_escape_tbl = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Repeat(new short[] { 0, 3, 3, -1 }, KEY_DIR_19));
    /// <summary>
    /// Indexed by selGrp. The values 1 and 2 move the page indicator to y 443 in both control and
    /// drawing. The value 2 also merges a second list kind into the tab through
    /// item_list_make_sub(app, 3).
    /// </summary>
    private int[] item_grp_tbl = { 0, 1, 2, 4 };	//[タブ] item_list_make の種類: 消費, 武器, 防具(と装飾品), 貴重品

    /// <summary>
    /// Per-frame input for the item menu, run in one of two modes. While mnuFlg bit 134217728 is
    /// set, it runs the two-choice discard prompt and then the result message. Otherwise, if
    /// neither bit of 268435584 is set and item_chg_flg is 0, it handles the tab row, the list,
    /// page flicks and item use. Groups and items are read through have_item_list, itemIdx and
    /// itemIdxSta, which menu_item_draw shows with the same page size.
    /// </summary>
    private void menu_item_ctrl(gameSystem.GameLib app) {
        int num;
        int tapAction = 0;
        int grpTapped = 0;
        // Must match the pageSize chosen in menu_item_draw, or taps and cursor moves would address
        // rows other than the ones drawn.
        int pageSize = 8;
        if(app.selGrp == 1 || app.selGrp == 2) {
            pageSize = 6;
        }

        if((app.mnuFlg & 134217728) != 0) {
            // genCnt 0 means the question is showing. genCnt 1 means the discard has run and its
            // result message is showing.
            if(app.genCnt == 0) {
                // A tap is taken on release (joyOldOffTrg) and only while no joyCnt bit of 1225 is
                // held. Tapping the choice that is already highlighted confirms it. With
                // touch_mode nonzero, a tap on the other choice also confirms at once.
                if((app.joyCnt & 1225L) == 0L && (app.joyOldOffTrg & 49152L) != 0L) {
                    num = get_sc_key_idx(app.joyOldOffTrg & 49152L);
                    if(app.selAsk != num) {
                        app.selAsk = num;
                        if(this.touch_mode == 0) {
                            this.snd_req_sub(app, 23, 1);
                        } else {
                            tapAction = 1;
                        }
                    } else {
                        tapAction = 1;
                    }
                }

                if((app.joyTrg & 1024L) != 0L || tapAction != 0) {
                    this.snd_req_sub(app, 24, 1);
                    // selAsk 1 performs the discard; any other choice just closes the prompt.
                    if(app.selAsk == 1) {
                        app.genCnt = 1;

                        int i;
                        // Rows marked in shop_price_list (toggled during list input) are removed
                        // one by one through their shop_item_list entry, followed by a single call
                        // with -1 and 1.
                        for(i = 0; i < app.have_item_list_max; ++i) {
                            if(app.shop_price_list[i] != 0) {
                                del_have_wep_item_list(app, app.shop_item_list[i], 0);
                            }
                        }

                        del_have_wep_item_list(app, -1, 1);
                        app.have_item_list_max = 0;

                        // Rebuilds the list from the 150 slots at scr_hensu[1860..2009]. The index
                        // of every slot not equal to -1 is appended to shop_item_list, and the
                        // result is sorted.
                        for(i = 0; i < 150; ++i) {
                            if(app.scr_hensu[1860 + i] != -1) {
                                short[] list = app.shop_item_list;
                                short pos = app.have_item_list_max;
                                app.have_item_list_max = (short)(app.have_item_list_max + 1);
                                list[pos] = (short)i;
                            }
                        }

                        wep_sort_list(app, app.shop_item_list, 0, app.have_item_list_max);

                        for(i = 0; i < app.have_item_list_max; ++i) {
                            // The displayed id is the slot's low byte plus 80. For example, a slot
                            // value of 259 gives 3 + 80 = 83, which falls inside the 80..139 range
                            // the draw code accepts for group 1. Marks are cleared here as well.
                            app.have_item_list[i] = (short)(((short)(app.scr_hensu[1860 + app.shop_item_list[i]] & 255)) + 80);
                            app.shop_price_list[i] = 0;
                        }

                        // Keeps the page start valid for the six-row layout after rows were
                        // removed. For example, with 12 items left and itemIdxSta 12: 12 / 6 * 6 =
                        // 12 equals the count, so the start drops to 6.
                        if(app.have_item_list_max <= 6) {
                            app.itemIdxSta = 0;
                        } else if(app.itemIdxSta + 6 > app.have_item_list_max) {
                            app.itemIdxSta = app.have_item_list_max / 6 * 6;
                            if(app.itemIdxSta == app.have_item_list_max) {
                                app.itemIdxSta -= 6;
                                --app.itemIdx;
                            }
                        }

                        // Pulls the cursor back onto the last remaining row. An empty list leaves
                        // itemIdx untouched.
                        while(app.have_item_list_max > 0 && app.itemIdx >= app.have_item_list_max) {
                            --app.itemIdx;
                        }
                    } else {
                        app.mnuFlg &= -134217729;
                        app.use_item_num = -1;
                    }
                } else if((app.joyTrg & 192L) != 0L) {
                    this.snd_req_sub(app, 23, 1);
                    // Addition binds tighter than &, so this toggles selAsk between 0 and 1.
                    app.selAsk = app.selAsk + 1 & 1;
                }
            } else if((app.joyTrg & 17408L) != 0L) {
                this.snd_req_sub(app, 24, 1);
                app.mnuFlg &= -134217729;
                app.use_item_num = -1;
                app.genCnt = 0;
                if(app.have_item_list_max <= 0) {
                    app.selSys = 0;
                    sel_ctrl_init(app, 1, app.selGrp, 4);
                }
            }
        } else if((app.mnuFlg & 268435584) == 0 && app.item_chg_flg == 0) {
            // Touch input is ignored while a joyCnt bit of 1225 is held or the page is sliding
            // horizontally.
            if((app.joyCnt & 1225L) == 0L && app.menu_pos_add_x == 0) {
                // A tab tap on a new group rebuilds the list and resets the cursor to row 0 of
                // page 0. It moves focus into the list only if the list is non-empty.
                // item_dust_flg 1 turns on the discard icon for group 1 only.
                if((app.joyTrg & 507904L) != 0L) {
                    num = get_sc_key_idx(app.joyTrg & 507904L);
                    if(app.selGrp != num) {
                        this.snd_req_sub(app, 23, 1);
                        app.selGrp = num;
                        app.itemIdx = 0;
                        app.itemIdxSta = 0;
                        item_list_make(app, this.item_grp_tbl[app.selGrp]);
                        if(this.item_grp_tbl[app.selGrp] == 2) {
                            item_list_make_sub(app, 3);
                        }

                        sel_ctrl_init(app, 1, app.selGrp, 4);
                        app.selSys = 0;
                        if(app.have_item_list_max > 0) {
                            app.selSys = 1;
                        }

                        app.item_dust_flg = 0;
                        if(app.selGrp == 1) {
                            app.item_dust_flg = 1;
                        }
                    } else if(app.selSys == 0 && app.have_item_list_max > 0) {
                        this.snd_req_sub(app, 24, 1);
                        app.selSys = 1;
                    }

                    // Skips the key and page handling below for the rest of this frame.
                    grpTapped = 1;
                } else if((app.joyOldOffTrg & 133693440L) != 0L) {
                    // Subtracting 5 from the key index gives the row on the page, and adding
                    // itemIdxSta gives the list index. A second tap on the highlighted row sets
                    // tapAction 1, which acts as a select.
                    num = get_sc_key_idx(app.joyOldOffTrg & 133693440L) - 5 + app.itemIdxSta;
                    if(app.itemIdx != num) {
                        this.snd_req_sub(app, 23, 1);
                        app.itemIdx = num;
                    } else {
                        tapAction = 1;
                    }

                    app.selSys = 1;
                } else if((app.joyOldOffTrg & 134217728L) != 0L) {
                    // tapAction 2 requests the discard prompt in the handler further down.
                    tapAction = 2;
                }
            }

            if(grpTapped == 0) {
                int ret;
                int lastSta;
                // Focus is on the tab row. A group change rebuilds the list as the tap path does,
                // but leaves selSys at 0.
                if(app.selSys == 0 && app.menu_pos_add_x == 0) {
                    num = sel_ctrl(app);
                    if(num != app.selGrp) {
                        app.selGrp = num;
                        app.itemIdx = 0;
                        app.itemIdxSta = 0;
                        item_list_make(app, this.item_grp_tbl[app.selGrp]);
                        if(this.item_grp_tbl[app.selGrp] == 2) {
                            item_list_make_sub(app, 3);
                        }
                        app.item_dust_flg = 0;
                        if(app.selGrp == 1) {
                            app.item_dust_flg = 1;
                        }
                    } else if(app.have_item_list_max > 0) {
                        if((app.joyTrg & 1L) != 0L) {
                            this.snd_req_sub(app, 23, 1);
                            app.selSys = 1;
                            // Enters the list on the last row pair of the page, keeping the column
                            // and stepping back two at a time. For example, pageSize 8, itemIdxSta
                            // 8 and 11 items give 14, then 12, then 10.
                            app.itemIdx = app.itemIdxSta + pageSize - 2;

                            while(app.itemIdx >= app.have_item_list_max) {
                                app.itemIdx -= 2;
                            }
                        } else if((app.joyTrg & 8L) != 0L) {
                            this.snd_req_sub(app, 23, 1);
                            app.selSys = 1;
                            // With discard mode on, this key focuses the discard icon (flag 2)
                            // instead of the first row.
                            if(app.item_dust_flg == 1) {
                                app.item_dust_flg = 2;
                            } else {
                                app.itemIdx = app.itemIdxSta;
                            }
                        }
                    }
                } else {
                    // Start index of the last page. 16 items on 8-row pages give 16, which equals
                    // the count, so the result is 8. 17 items give 16.
                    lastSta = app.have_item_list_max / pageSize * pageSize;
                    if(lastSta == app.have_item_list_max) {
                        lastSta -= pageSize;
                    }

                    // A return of 0 means no flick is in progress. Returns 2 and 3 jump to the
                    // first or the last page.
                    ret = menu_flick_chk(app, app.itemIdxSta, lastSta);
                    if(ret == 0) {
                        if(app.battle_flg) {
                            // The page indicator's y must match menu_item_draw: 437 in battle and
                            // for tabs whose item_grp_tbl value is not 1 or 2, otherwise 443. The
                            // page count is rounded up, so 17 items on 8-row pages give 3.
                            ret = page_window_touch_ctrl(app, 480, 437, 22, 36, (app.have_item_list_max + pageSize - 1) / pageSize, app.itemIdxSta / pageSize);
                        } else if(this.item_grp_tbl[app.selGrp] != 1 && this.item_grp_tbl[app.selGrp] != 2) {
                            ret = page_window_touch_ctrl(app, 480, 437, 22, 36, (app.have_item_list_max + pageSize - 1) / pageSize, app.itemIdxSta / pageSize);
                        } else {
                            ret = page_window_touch_ctrl(app, 480, 443, 22, 36, (app.have_item_list_max + pageSize - 1) / pageSize, app.itemIdxSta / pageSize);
                        }

                        // A positive ret is a 1-based page number. Tapping the current page only
                        // resets the indicator's touch state.
                        if(ret > 0) {
                            if(ret - 1 != app.itemIdxSta / pageSize) {
                                this.snd_req_sub(app, 24, 1);
                                menu_flick_set(app, ret - 1, app.itemIdxSta, pageSize, 0);
                            } else {
                                page_window_touch_init(app);
                            }
                        }
                    } else if(ret == 2) {
                        menu_flick_set(app, 0, app.itemIdxSta, pageSize, 1);
                    } else if(ret == 3) {
                        menu_flick_set(app, lastSta / pageSize, app.itemIdxSta, pageSize, 1);
                    }

                    if(ret == 0) {
                        int pos;
                        // Select is ignored for the key while the discard icon has focus (flag 2),
                        // but a row tap still works and returns focus from the icon.
                        if((app.item_dust_flg != 2 && (app.joyTrg & 1024L) != 0L) || tapAction == 1) {
                            if(app.item_dust_flg >= 2) {
                                app.item_dust_flg = 1;
                            }

                            if(app.have_item_list_max > 0) {
                                if(app.selGrp == 0) {
                                    app.joy_wait = 3L;
                                    app.team_use_mode = 0;
                                    if(app.battle_flg) {
                                        // In battle, an item whose kind (element 2) is 27 is
                                        // refused when living_chr_get plus jyogai_chk equals
                                        // btl_ply_max.
                                        if(this.item_dat_tbl[app.have_item_list[app.itemIdx]][2] != 27 || this.item_dat_tbl[app.have_item_list[app.itemIdx]][2] == 39 || living_chr_get(app, 0) + jyogai_chk(app, 0) != app.btl_ply_max) {
                                            if(exp_up_item_use_chk(app, app.have_item_list[app.itemIdx]) != 0) {
                                                // Switches to battle phase 6, or phase 7 for kind
                                                // 29. The cursor is saved in the Keep fields, and
                                                // the previous phase is pushed onto ret_btl_pha so
                                                // it can be restored afterwards.
                                                num = app.btl_pha;
                                                app.btl_pha = 6;
                                                app.btl_com_dat = 3;
                                                app.tag_set_flg = false;
                                                app.not_flip_cnt = 1;
                                                app.itemIdxKeep = app.itemIdx;
                                                app.itemIdxStaKeep = app.itemIdxSta;
                                                if(this.item_dat_tbl[app.have_item_list[app.itemIdx]][2] == 29) {
                                                    app.area_check = 0;
                                                    app.btl_pha = 7;
                                                    fast_tag_set_sub(app, 1, 0, this.item_effect_no_tbl[app.have_item_list[app.itemIdx]][1]);
                                                } else {
                                                    fast_tag_set_sub(app, 0, 0, this.item_effect_no_tbl[app.have_item_list[app.itemIdx]][1]);
                                                    btl_alpha_pos_reset(app);
                                                }

                                                if((app.joyTrg & 1024L) != 0L) {
                                                    app.tap_key_select = true;
                                                }

                                                this.snd_req_sub(app, 24, 1);
                                                int[] phaList = app.ret_btl_pha;
                                                pos = app.ret_btl_pha_idx;
                                                app.ret_btl_pha_idx = app.ret_btl_pha_idx + 1;
                                                phaList[pos] = num;
                                            }
                                        }
                                    } else {
                                        // Outside battle, the usable flag for id n is scr_flg[720
                                        // + n], or scr_flg[600 + n - 220] for ids of 220 and up.
                                        // For example, id 225 reads scr_flg[605]. Bit 16 of
                                        // element 0 must also be set.
                                        int flgBase = 720;
                                        int flgNo = app.have_item_list[app.itemIdx];
                                        if(app.have_item_list[app.itemIdx] >= 220) {
                                            flgBase = 600;
                                            flgNo = app.have_item_list[app.itemIdx] - 220;
                                        }

                                        if(app.scr_flg[flgBase + flgNo] != 0 && (this.item_dat_tbl[app.have_item_list[app.itemIdx]][0] & 16L) != 0) {
                                            num = this.item_dat_tbl[app.have_item_list[app.itemIdx]][2];
                                            this.snd_req_sub(app, 24, 1);
                                            app.sftKeyChg2 = 0;
                                            app.max_use_flg = 0;
                                            // These kinds need a target. Kinds 31..37, 70, 71, 74
                                            // and 75 pick among player_max members. All others
                                            // pick among leader_num_get entries with team_use_mode
                                            // 1.
                                            if(num != 38 && num != 40 && num != 41 && num != 62 && num != 77 && (num < 6 || num > 8) && (num < 18 || num > 19) && this.item_dat_tbl[app.have_item_list[app.itemIdx]][0] != 20) {
                                                app.item_use_mode = 1;
                                                app.selUse = 0;
                                                if(num >= 31 && num < 38 || num == 74 || num == 75 || num == 37 || num == 71 || num == 70) {
                                                    sel_ctrl_init(app, 1, app.selUse, app.player_max);
                                                } else {
                                                    sel_ctrl_init(app, 1, app.selUse, leader_num_get(app));
                                                    app.team_use_mode = 1;
                                                }

                                                // Either bit blocks list input at the mode test
                                                // above until the use is finished.
                                                if(num == 70) {
                                                    app.mnuFlg |= 268435456;
                                                } else {
                                                    app.mnuFlg |= 128;
                                                }

                                                if(num <= 19 || (num >= 31 && num <= 36) || (num >= 66 && num <= 69) || num == 37 || num == 71 || num == 74 || num == 75) {
                                                    app.max_use_flg = 1;
                                                }
                                            } else if((num == 40 && (this.map_escape_tbl[app.scr_hensu[421]][0] < 0 || app.scr_hensu[425] != 0)) || (num == 41 && app.scr_hensu[1250] != 0) || (num == 38 && app.scr_flg[183] != 0)) {
                                                app.sftKeyChg = 0;
                                                app.dialogFlg = 2;
                                                if(japan) {
                                                    dialog(app, "使用できませんでした。");
                                                } else {
                                                    dialog(app, "Cannot use.");
                                                }
                                            } else {
                                                // The remaining kinds take no target and open a
                                                // two-choice selection (item_use_mode 2).
                                                app.item_use_mode = 2;
                                                app.selUse = 0;
                                                sel_ctrl_init(app, 1, app.selUse, 2);
                                                app.mnuFlg |= 128;
                                                if(num <= 19 && this.item_dat_tbl[app.have_item_list[app.itemIdx]][0] != 20 && num != 77) {
                                                    app.max_use_flg = 1;
                                                }
                                            }

                                            // Recorded on all three paths, including a refused
                                            // use.
                                            app.use_item_num = app.have_item_list[app.itemIdx];
                                            app.use_item_wait_cnt = 0;
                                            app.last_cur_col = app.cur_col;
                                            app.max_use_mode = 0;
                                        }
                                    }
                                } else if(app.selGrp == 1) {
                                    this.snd_req_sub(app, 24, 1);
                                    // Bit 64 of element 0 marks a weapon that cannot be discarded.
                                    // Any other weapon has its mark in shop_price_list toggled
                                    // between 0 and 1.
                                    if((this.item_dat_tbl[app.have_item_list[app.itemIdx]][0] & 64) != 0) {
                                        app.sftKeyChg = 0;
                                        app.dialogFlg = 2;
                                        if(japan) {
                                            dialog(app, "このアイテムは捨てられません。");
                                        } else {
                                            dialog(app, "Cannot discard.");
                                        }
                                    } else {
                                        app.shop_price_list[app.itemIdx] = app.shop_price_list[app.itemIdx] + 1 & 1;
                                    }
                                }
                            }
                        } else if(app.selGrp == 1 && app.selSys == 1 && app.have_item_list_max > 0 && ((app.item_dust_flg == 2 && (app.joyTrg & 1024L) != 0L) || tapAction == 2)) {
                            for(num = 0; num < app.have_item_list_max && app.shop_price_list[num] == 0; ++num) {
                            }

                            if(num < app.have_item_list_max) {
                                this.snd_req_sub(app, 24, 1);
                                app.mnuFlg |= 134217728;
                                app.use_item_num = app.have_item_list[app.itemIdx];
                                app.selAsk = 0;
                            }
                        } else {
                            // The list is drawn as two columns of pageSize / 2 rows. If
                            // item_csr_ctrl3 did not move the cursor, the key pressed ran into an
                            // edge and is handled below.
                            num = app.itemIdx;
                            if(app.item_dust_flg != 2) {
                                this.item_csr_ctrl3(app, pageSize / 2, app.have_item_list_max, 2, ref app.itemIdx, ref app.itemIdxSta);
                            }

                            if(num == app.itemIdx) {
                                if(!app.battle_flg) {
                                    // Outside battle, an edge key moves focus through tabs, list
                                    // and discard icon. Flag 2 goes back to the tabs, flag 1 goes
                                    // to the icon, and with no icon the key returns to the tabs.
                                    if((app.joyCnt & 1L) != 0L) {
                                        this.snd_req_sub(app, 23, 1);
                                        if(app.item_dust_flg == 2) {
                                            app.item_dust_flg = 1;
                                            app.selSys = 0;
                                        } else if(app.item_dust_flg == 1) {
                                            app.item_dust_flg = 2;
                                        } else {
                                            app.selSys = 0;
                                        }
                                    } else if((app.joyCnt & 8L) != 0L) {
                                        this.snd_req_sub(app, 23, 1);
                                        if(app.item_dust_flg == 2) {
                                            app.item_dust_flg = 1;
                                            app.itemIdx = app.itemIdxSta;
                                        } else {
                                            app.selSys = 0;
                                        }
                                    } else if(app.item_dust_flg == 2 && (app.joyCnt & 192L) != 0L) {
                                        this.snd_req_sub(app, 23, 1);
                                        app.item_dust_flg = 1;
                                        app.selSys = 0;
                                    }
                                } else if((app.joyCnt & 1L) != 0L) {
                                    this.snd_req_sub(app, 23, 1);
                                    app.itemIdx = app.itemIdx + pageSize - 2;

                                    while(app.itemIdx >= app.have_item_list_max) {
                                        app.itemIdx -= 2;
                                    }
                                } else if((app.joyCnt & 8L) != 0L) {
                                    this.snd_req_sub(app, 23, 1);
                                    // Jumps to the first row of the page, keeping the column. For
                                    // example, itemIdx 13 with itemIdxSta 8 gives 9.
                                    app.itemIdx = app.itemIdxSta + app.itemIdx % 2;
                                }
                            }
                        }
                    }

                    // A nonzero return means the flick moved itemIdxSta. A pending jump target
                    // replaces the cursor and is then cleared to -1. Otherwise the cursor shifts
                    // by the same amount as the page start, for example from 3 to 11 when the
                    // start goes from 0 to 8.
                    ret = app.itemIdxSta;
                    lastSta = menu_flick_ctrl(app, ref app.itemIdxSta, pageSize);
                    if(lastSta != 0) {
                        if(app.menu_flick_jump_idx >= 0) {
                            app.itemIdx = app.itemIdxSta = app.menu_flick_jump_idx;
                            if(app.menu_flick_jump_csr >= 0) {
                                app.itemIdx = app.menu_flick_jump_csr;
                            }

                            app.menu_flick_jump_idx = -1;
                            app.menu_flick_jump_csr = -1;
                        } else {
                            app.itemIdx += app.itemIdxSta - ret;
                        }

                        // Clamps to the last item, so a short final page never leaves the cursor
                        // past the list.
                        if(app.itemIdx >= app.have_item_list_max) {
                            app.itemIdx = app.have_item_list_max - 1;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Draws the item menu from the state menu_item_ctrl keeps: frames, tab row, the group 1
    /// discard icon and weapon count, page indicator, the selected item's description, the list
    /// with its cursor, scroll arrows, and the discard prompt overlay. Tap zones for tabs and the
    /// icon are registered here, so the control code can read them on the next frame.
    /// </summary>
    private void menu_item_draw(gameSystem.GameLib app) {
        int pageSize = 8;
        int listMode = 0;
        string[] grpNames = new string[]{"消費", "武器", "防具", "貴重品"};
        string[] eGrpNames = new string[]{"Item", "Weapon", "Armor", "Key Item"};
        this.window_draw(app, 16, 8, 928, 92, 32, 0, 100, 100);
        this.window_draw(app, 44, 104, 868, 368, 1, 0, 100, 100);
        int listX = 72;
        int listY = 116;
        int listW = 396;
        int listH = 72;
        int listNumX = 420;
        int listNumW = 80;
        int listOfsY = 0;
        // Groups 1 and 2 use six taller rows. listMode 9 applies to the weapon list only.
        if(app.selGrp == 1 || app.selGrp == 2) {
            if(app.selGrp == 1) {
                listMode = 9;
            }

            pageSize = 6;
            listX = 60;
            listY = 114;
            listW = 408;
            listH = 104;
            listNumX = 432;
            listNumW = 110;
        }

        int idx;
        int alpha;
        int scale;
        int pos;
        int winFlg;
        // In battle, only the first tab's label is shown and no tab tap zones are registered.
        if(app.battle_flg) {
            this.window_draw(app, 382, 468, 196, 56, 64, 0, 100, 100);
            if(japan) {
                this.drawStringCenter(grpNames[0], 480, 480);
            } else {
                this.drawStringCenter(eGrpNames[0], 480, 480);
            }
        } else {
            int grpMax;
            if(japan) {
                grpMax = grpNames.Length;
            } else {
                grpMax = eGrpNames.Length;
            }

            for(idx = 0; idx < grpMax; ++idx) {
                scale = 100;
                winFlg = 64;
                this.__setColor(app, 16777215);
                // The selected tab gets the focus frame bit 16384 while the tabs have focus, and
                // 33554432 otherwise. It is tinted with 16776960 only when sys_save[31] is
                // nonzero.
                if(idx == app.selGrp) {
                    if(app.sys_save[31] != 0 && app.selSys == 0) {
                        this.__setColor(app, 16776960);
                    }

                    if(app.selSys == 0) {
                        winFlg |= 16384;
                    } else {
                        winFlg |= 33554432;
                    }
                }

                this.window_draw(app, 84 + idx * 200, 468, 184, 56, winFlg, 0, scale, 100);
                if(japan) {
                    this.drawStringCenter(grpNames[idx], 84 + idx * 200 + 92, 480);
                } else {
                    this.drawStringCenter(eGrpNames[idx], 84 + idx * 200 + 92, 480);
                }

                // Tab tap zones exist only when no mode in mask 403710080 is active, no dialog is
                // open and the page is not sliding.
                if((app.mnuFlg & 403710080) == 0 && app.dialogFlg == 0 && app.menu_pos_spd_x == 0) {
                    this.sys_key_req(14 + idx, 62 + idx * 212, 480, 196, 56, 1, 2);
                }
            }

            // The discard icon gets tap key 27 outside the prompt. When no row is marked it is
            // dimmed to alpha 50 and gets no tap zone.
            if(app.selGrp == 1 && app.item_dust_flg != 0) {
                idx = 0;
                alpha = scale = 100;
                if((app.mnuFlg & 134217728) == 0) {
                    idx = 27;
                }

                for(pos = 0; pos < app.have_item_list_max && app.shop_price_list[pos] == 0; ++pos) {
                }

                if(pos >= app.have_item_list_max) {
                    idx = 0;
                    alpha = 50;
                }

                // Cleared first, so the icon is zoomed only when a tap zone was registered this
                // frame.
                app.zoom_ofs[0] = app.zoom_ofs[1] = 0;
                if(idx != 0) {
                    this.sys_key_req(idx, 24, 556, this.get_ptn_width(app, 215), this.get_ptn_height(app, 215), 1, 2);
                    scale = this.get_tap_icon_scale(app, 100, idx);
                    this.set_ptn_zoom_ofs(app, 215, 100, scale);
                }

                pos = 4;
                if(app.item_dust_flg == 2) {
                    pos |= 16384;
                }

                this.window_draw(app, 8, 544, 80, 80, pos, 0, alpha, 100);
                this.draw_ptn_sub2(app, 215, 24, 560, scale, scale, 0, 100, alpha, 0, 0, 0, 0, 0, 0);
                // Weapon count box showing get_now_wep_have_max and get_have_wep_num.
                this.window_draw(app, 883, 468, 77, 66, 1, 0, 100, 100);
                this.draw_kazu_img(app, this.get_now_wep_have_max(app), 1, 940, 508, 0, 1, 0);
                this.draw_ptn(app, 284, 890, 490);
                this.draw_kazu_img(app, this.get_have_wep_num(app), 1, 916, 476, 0, 1, 0);
            }
        }

        if(this.item_grp_tbl[app.selGrp] != 1 && this.item_grp_tbl[app.selGrp] != 2) {
            // During a page jump the indicator shows the target page with no slide offset.
            if(app.menu_flick_jump_idx >= 0) {
                this.page_window_draw(app, 480, 437 + listOfsY, 22, 36, (app.have_item_list_max + pageSize - 1) / pageSize, app.menu_flick_jump_idx / pageSize, 0, 960);
            } else {
                this.page_window_draw(app, 480, 437 + listOfsY, 22, 36, (app.have_item_list_max + pageSize - 1) / pageSize, app.itemIdxSta / pageSize, app.menu_pos_add_x, 960);
            }
        } else if(app.menu_flick_jump_idx >= 0) {
            this.page_window_draw(app, 480, 443 + listOfsY, 22, 36, (app.have_item_list_max + pageSize - 1) / pageSize, app.menu_flick_jump_idx / pageSize, 0, 960);
        } else {
            this.page_window_draw(app, 480, 443 + listOfsY, 22, 36, (app.have_item_list_max + pageSize - 1) / pageSize, app.itemIdxSta / pageSize, app.menu_pos_add_x, 960);
        }

        this.drag_area_set(0, -this.screen_ofx, -this.screen_ofy, this.screen_width, this.screen_height, 0, 0, 0, 0, 0, 0, 0, 0);
        idx = -1;
        int line;
        // Picks the item whose description is shown. A non-weapon item must pass the same usable
        // flag as the control code, and a weapon must be an id from 80 to 139. While mnuFlg bit
        // 128 is set, the item being used is shown instead.
        if((app.mnuFlg & 134217728) == 0) {
            if(app.have_item_list_max > 0) {
                if(app.selGrp != 1 && (app.have_item_list[app.itemIdx] < 220 && app.scr_flg[720 + app.have_item_list[app.itemIdx]] != 0 || app.have_item_list[app.itemIdx] >= 220 && app.scr_flg[600 + app.have_item_list[app.itemIdx] - 220] != 0) || app.selGrp == 1 && app.have_item_list[app.itemIdx] >= 80 && app.have_item_list[app.itemIdx] < 140) {
                    if((app.mnuFlg & 128) == 0) {
                        idx = app.have_item_list[app.itemIdx];
                    } else {
                        idx = app.use_item_num;
                    }
                }
            } else if(app.use_item_num > 0) {
                idx = app.use_item_num;
            }
        } else if(app.have_item_list_max > 0) {
            idx = app.have_item_list[app.itemIdx];
        }

        // Each item has two description lines, at table entries idx * 2 and idx * 2 + 1. While the
        // discard icon has focus, a discard hint replaces them.
        if(idx >= 0 && idx < 309 && app.selSys != 0 && app.menu_pos_spd_x == 0) {
            this.__setColor(app, 16777215);
            this.setShadowColor(app, 0);
            if(app.item_dust_flg == 2) {
                if(japan) {
                    this.drawString_sub(app, "選択した武器を捨てます。", 480, 12, 9);
                } else {
                    this.drawString_sub(app, "Discards selected weapons.", 480, 12, 9);
                }
            } else {
                for(line = 0; line < 2; ++line) {
                    if(japan) {
                        this.drawString_sub(app, this.get_quest_setumei_chg(app, item_setumei_tbl[(idx << 1) + line]), 480, 20 + line * 38, 9);
                    } else {
                        this.drawString_sub(app, this.get_quest_setumei_chg(app, e_item_setumei_tbl[(idx << 1) + line]), 480, 20 + line * 38, 9);
                    }
                }
            }
        }

        int csrMode = 0;
        // csrMode 2 while a use, a 1048576 mode or the prompt (with sys_save[31] at 0) is active.
        // csrMode 1 while focus is on the tabs or the discard icon. Otherwise 0.
        if((app.mnuFlg & 128) != 0 || (app.mnuFlg & 1048576) != 0 || (app.mnuFlg & 134217728) != 0 && app.sys_save[31] == 0) {
            csrMode = 2;
        } else if(app.selSys == 0 || app.item_dust_flg == 2) {
            csrMode = 1;
        }

        if(japan) {
            this.item_list_draw2(app, listX, listY + listOfsY, listW, listH, listNumX, listNumW, app.have_item_list, item_nam_tbl, app.itemIdxSta, pageSize, app.have_item_list_max, 2, app.itemIdx, csrMode, listMode, 0, 19);
        } else {
            this.item_list_draw2(app, listX, listY + listOfsY, listW, listH, listNumX, listNumW, app.have_item_list, e_item_nam_tbl, app.itemIdxSta, pageSize, app.have_item_list_max, 2, app.itemIdx, csrMode, listMode, 0, 19);
        }

        // Arrows appear only when there is more than one page and no overlay or icon focus is
        // active.
        if(app.have_item_list_max > pageSize && (app.mnuFlg & 402653312) == 0 && app.item_chg_flg == 0 && app.selSys != 0 && app.item_dust_flg != 2) {
            this.menu_allow_draw(app, 16, 916, 256 + listOfsY);
        }

        if((app.mnuFlg & 134217728) != 0) {
            this.back_mesh_draw(app);
            // Mirrors genCnt in menu_item_ctrl: the question while it is 0, the result message
            // once the discard has run.
            if(app.genCnt == 0) {
                if(japan) {
                    this.sel_window_draw(app, 5, 220, this.menu_sel_str_tbl[24], this.menu_sel_ans_str_tbl[24], 2, app.selAsk, 14, 0);
                } else {
                    this.sel_window_draw(app, 5, 220, this.e_menu_sel_str_tbl[24], this.e_menu_sel_ans_str_tbl[24], 2, app.selAsk, 14, 0);
                }
            } else if(japan) {
                this.dialog_style_msg_draw(app, "武器を捨てました。", 14);
            } else {
                this.dialog_style_msg_draw(app, "Discarded.", 14);
            }
        }

    }

    /// <summary>
    /// Back handler. Outside the discard prompt it resets the menu state, requests a resource
    /// unload and closes the menu. Inside the prompt it dismisses only the prompt, like the
    /// result-message path in menu_item_ctrl, and sends focus to the tabs if the list is now empty.
    /// </summary>
    private void menu_item_ret(gameSystem.GameLib app) {
        if((app.mnuFlg & 134217728) == 0) {
            app.selSys = 0;
            sel_ctrl_sub_init(app, 2, app.selMnu, 10, 5, 1);
            app.sftKeyChg2 = 0;
            app.item_dust_flg = 0;
            GSYS.res_unload_req_flg = 1;
            this.kill_menu();
        } else {
            app.mnuFlg &= -134217729;
            app.use_item_num = -1;
            app.genCnt = 0;
            if(app.have_item_list_max <= 0) {
                app.selSys = 0;
                sel_ctrl_init(app, 1, app.selGrp, 4);
            }
        }

    }

    /// <summary>
    /// Resets selection state for the custom menu, starts the character selector over player_max
    /// members, and clears flick and page-touch state. It then registers the custom menu's control,
    /// draw and return delegates together through add_menu, and starts the chart only when
    /// menu_chart_check(app, 0) is true.
    /// </summary>
    private void menu_custom_init(gameSystem.GameLib app) {
        app.sftKeyChg = 3;
        app.sftKeyChg2 = 0;
        app.show_chr_sel = 1;
        app.show_chr = 0;
        app.selEqu = 0;
        app.selGrp = 0;
        app.selOdr = 0;
        app.selOptSta = 1;
        sel_ctrl_init(app, 1, app.show_chr, app.player_max);
        menu_flick_init(app);
        page_window_touch_init(app);
        app.sub_cock_draw_cancel_flg = 1;
        this.add_menu(new gameSystem.Delegate(this.menu_custom_ctrl), new gameSystem.Delegate(this.menu_custom_draw), new gameSystem.Delegate(this.menu_custom_ret));
        if(menu_chart_check(app, 0)) {
            menu_chart_init(app, 0);
        }

    }
}

public partial class gameSystem {
    // Shop notice, three messages.
    private string[] kakinShopMessageTable = { "ここではアイテムや天星石を手に入れられます。", "天星石は召喚やアイテムの購入に使えます。", "ごゆっくりご覧ください。" };
    /// <summary>
    /// English counterpart of the shop notice table, used when japan is false. The shop info dialog
    /// in menu_save_draw reads indexes 0 to 2 from whichever table applies, so both tables need at
    /// least three entries in matching order.
    /// </summary>
    private string[] e_kakinShopMessageTable = { "Here you can obtain items and ALP.", "ALP can be used to summon and to buy items.", "Please take your time." };
    /// <summary>
    /// Draws the save screen each frame. It shows the save/load tabs (except in the shop or during
    /// a clear save), the slot list with its page indicator, and the shop Info button and dialog.
    /// It then adds one overlay chosen by sys_menu_pha: the return-to-title prompt, the save
    /// confirmation, the failure notice or the completion notice. It also registers key areas
    /// through sys_key_req along the way.
    /// </summary>
    private void menu_save_draw(gameSystem.GameLib app) {
        string[] message = new string[2];
        string[] jpTabNames = new string[]{"データセーブ", "データロード"};
        string[] enTabNames = new string[]{"Save Data", "Load Data"};
        // Entries 0 and 1 are the window flags for the save and load tabs. Entries 2 and 3 are the
        // alternates used when sys_save[KEY_DIR_17] and genCnt2 are both nonzero. menu_load_draw
        // holds the same values with the two tabs swapped.
        int[] tabWindowFlags = new int[]{33554496, USER_KEY_BUTTON_MAX, 16448, USER_KEY_BUTTON_MAX};
        // Per-tab colors, applied only in the alternate case. Tab 0 (save) takes the first entry
        // and tab 1 (load) the second; menu_load_draw swaps them.
        int[] tabColors = new int[]{16776960, 16777215};
        // pageCount becomes 2 while the list is dragged, so the neighbouring item is drawn beside
        // the current one. baseX and baseY then follow the negated screen offset.
        int pageCount = 1;
        int baseX = 0;
        int baseY = 0;
        int itemX = 0;
        int itemY = 0;
        int pageDir = 1;
        int itemIdx = app.menu_csr;
        this.setFont(0, KEY_DIR_16);
        // The tabs are skipped in the shop and during a clear save, so those flows show only the
        // slot list.
        if (!this.isKakinShop(app) && app.clr_save_flg == 0) {
            this.window_draw(app, 0, 0, 960, 476, 1, 0, 100, 100);
            int tab =0;
            // Tab 0 is save and tab 1 is load. Each is 204 wide at x = 164 + tab*424, which gives
            // 164 and 588. Each label is centred at +102, so at 266 and 690.
            while (tab < 2) {

                if (app.sys_save[KEY_DIR_17] != 0 && app.genCnt2 != 0) {
                    this.__setColor(app, tabColors[tab]);
                    this.window_draw(app, 164 + tab * 424, 472, 204, KEY_DIR_ANA_ALL3, tabWindowFlags[(tab + 2)], 0, 100, 100);
                }
                else {
                    this.__setColor(app, 16777215);
                    this.window_draw(app, 164 + tab * 424, 472, 204, KEY_DIR_ANA_ALL3, tabWindowFlags[tab], 0, 100, 100);
                }
                if (japan) {
                    this.drawString_sub(app, jpTabNames[tab], 164 + tab * 424 + 102, 482, 1);
                }
                else {
                    this.drawString_sub(app, enTabNames[tab], 164 + tab * 424 + 102, 482, 1);
                }
                ++tab;
            }
        }
        // Registers key KEY_DIR_10 over the load tab (x 588, width 204). This happens only in list
        // phase KEY_DIR_11 within the listed game phases, or in gamPha KEY_DIR_2, and never while
        // genCnt is nonzero or in the shop.
        if ((app.gamPha == KEY_DIR_11 || app.gamPha == KEY_DIR_SC_DN) && app.sys_menu_pha == KEY_DIR_11 || app.gamPha == KEY_DIR_2) {
            if (app.genCnt == 0 && !this.isKakinShop(app)) {
                this.sys_key_req(KEY_DIR_10, 588, 472, 204, KEY_DIR_ANA_ALL3, 1, 2);
            }
        }
        this.setFont(0, KEY_DIR_16);
        this.window_draw(app, 128, KEY_DIR_SC_UP, 700, KEY_DIR_MAX, KEY_DIR_18, 0, 100, 100);
        this.window_draw(app, KEY_DIR_MAX, 80, 848, 268, KEY_DIR_18, 0, 100, 100);
        // While a flick jump is pending, the indicator shows the jump target with no drag offset.
        // Otherwise it follows menu_csr and the current drag offset.
        if (app.menu_flick_jump_idx >= 0) {
            this.page_window_draw(app, 480, 444, KEY_DIR_8, KEY_DIR_22, app.selEqu, app.menu_flick_jump_idx, 0, 960);
        }
        else {
            this.page_window_draw(app, 480, 444, KEY_DIR_8, KEY_DIR_22, app.selEqu, app.menu_csr, app.menu_pos_add_x, 960);
        }
        // Drag area 0 covers the whole visible screen, starting at the negated screen offset.
        this.drag_area_set(0, -this.screen_ofx, -this.screen_ofy, this.screen_width, this.screen_height, 0, 0, 0, 0, 0, 0, 0, 0);
        // While dragging, pending drawing is flushed, the 2D transform is reinitialised with the
        // screen offset and clip_enable_flg is cleared. The block after both item passes flushes
        // again, resets the transform and sets the flag back, so the two blocks stay paired on the
        // same condition.
        if (app.menu_pos_add_x != 0) {
            this.req_flush(1);
            this.g2d_req_init(this.layer_zoom[this.cam_layer], (float)(baseX + this.screen_ofx), (float)(baseY - this.screen_ofy), 960, 640, 480, 320);
            this.clip_enable_flg = false;
            baseX = baseX - this.screen_ofx;
            baseY = baseY - this.screen_ofy;
            pageCount = 2;
        }
        this.__setColor(app, 16777215);
        // Separator bar, 792 wide and 4 high, placed relative to the list's top edge and shifted
        // with baseX/baseY.
        this._fillRect(baseX + KEY_DIR_MAX + KEY_DIR_14, baseY + 92 - KEY_DIR_SC_UP + USER_KEY_BUTTON_MAX, 792, 4);
        int page =0;
        // Draws the current item, plus its neighbour while dragging. With menu_csr 2 and
        // menu_pos_add_x 300, page 0 shows item 2 at base+KEY_DIR_MAX+300, and page 1 sets pageDir
        // to -1 and shows item 1 at 960 further left. With a drag of -300, pageDir stays 1 and
        // page 1 shows item 3 at +960. A pending flick jump replaces the neighbour with the jump
        // target.
        while (page < pageCount) {

            itemX = baseX + KEY_DIR_MAX + app.menu_pos_add_x;
            if (page != 0 && app.menu_pos_add_x > 0) {
                pageDir = -1;
            }
            if (app.menu_flick_jump_idx >= 0 && page > 0) {
                itemIdx = app.menu_flick_jump_idx;
            }
            else {
                itemIdx = itemIdx + page * pageDir;
            }
            itemX = itemX + 960 * (page * pageDir);
            itemY = baseY + 92 - KEY_DIR_SC_UP;
            this.save_item_draw(app, itemIdx, itemX, itemY, itemIdx, 0);
            ++page;
        }
        // The second pass starts again from the cursor. Page 0 multiplies pageDir by zero, so the
        // value kept from the first pass does not change it.
        itemIdx = app.menu_csr;
        // Draws the same items again with a final argument of 1, this time clipped to the 848×268
        // list window. The clip is pushed first and popped only after the drag state has been
        // restored.
        this.setClipPush();
        this.setClip(baseX + KEY_DIR_MAX, baseY + 92 - KEY_DIR_SC_UP, 848, 268);
        page =0;
        while (page < pageCount) {

            itemX = baseX + KEY_DIR_MAX + app.menu_pos_add_x;
            if (page != 0 && app.menu_pos_add_x > 0) {
                pageDir = -1;
            }
            if (app.menu_flick_jump_idx >= 0 && page > 0) {
                itemIdx = app.menu_flick_jump_idx;
            }
            else {
                itemIdx = itemIdx + page * pageDir;
            }
            itemX = itemX + 960 * (page * pageDir);
            itemY = baseY + 92 - KEY_DIR_SC_UP;
            this.save_item_draw(app, itemIdx, itemX, itemY, itemIdx, 1);
            ++page;
        }
        if (app.menu_pos_add_x != 0) {
            this.req_flush(1);
            this.g2d_req_init(this.layer_zoom[this.cam_layer]);
            this.clip_enable_flg = true;
        }
        this.setClipPop();
        this.menu_allow_draw(app, KEY_DIR_2, 920, 194);
        // In the shop, an Info button is drawn top right with its key area registered as
        // KEY_DIR_9. It gets the extra window flag 16384 and the other color only when
        // sys_save[KEY_DIR_17] is set, genCnt2 is 0 and ShopSaveSelPos is 1.
        if (this.isKakinShop(app)) {
            this.__setColor(app, 16777215);
            int infoFlags =4;
            if (app.sys_save[KEY_DIR_17] != 0 && app.genCnt2 == 0 && app.ShopSaveSelPos == 1) {
                infoFlags = infoFlags | 16384;
                this.__setColor(app, 16776960);
            }
            this.window_draw(app, 826, 10, KEY_ALL_WORK_IDX, 60, infoFlags, 0, 100, 100);
            if (japan) {
                this.drawString_sub(app, "説明", 886, KEY_DIR_11, 1);
            }
            else {
                this.drawString_sub(app, "Info", 886, KEY_DIR_11, 1);
            }
            this.sys_key_req(KEY_DIR_9, 810, 14, KEY_ALL_WORK_IDX, 60, 1, 2);
            this.__setColor(app, 16777215);
            // The dialog draws the three notice lines centred at x 480, spaced by three line
            // heights plus 10. With font_size 20, lineHeight is 22 and lineStep is 76, so the
            // lines sit at y 173, 249 and 325. A full-screen key area KEY_DIR_7 is registered
            // while the dialog is open.
            if (app.ShopSaveDialogFlag) {
                this.back_mesh_draw(app);
                this.window_draw(app, USER_KEY_BUTTON_MAX, 115, 805, 410, 1, 0, 100, 100);
                int drawWidth =65535;
                int lineHeight =this.font_size + 2;
                int lineStep =lineHeight * 3 + 10;
                int putFlg =this.get_put_flg(1, 0, 0, 0);
                if (japan) {
                    this._code_drawString(app, this.kakinShopMessageTable[0], 0, 65535, 480, 173 + lineStep * 0, putFlg, 65535, lineHeight, drawWidth);
                    this._code_drawString(app, this.kakinShopMessageTable[1], 0, 65535, 480, 173 + lineStep, putFlg, 65535, lineHeight, drawWidth);
                    this._code_drawString(app, this.kakinShopMessageTable[2], 0, 65535, 480, 173 + lineStep * 2, putFlg, 65535, lineHeight, drawWidth);
                }
                else {
                    this._code_drawString(app, this.e_kakinShopMessageTable[0], 0, 65535, 480, 173 + lineStep * 0, putFlg, 65535, lineHeight, drawWidth);
                    this._code_drawString(app, this.e_kakinShopMessageTable[1], 0, 65535, 480, 173 + lineStep, putFlg, 65535, lineHeight, drawWidth);
                    this._code_drawString(app, this.e_kakinShopMessageTable[2], 0, 65535, 480, 173 + lineStep * 2, putFlg, 65535, lineHeight, drawWidth);
                }
                this.sys_key_req(KEY_DIR_7, -this.screen_ofx, -this.screen_ofy, this.screen_width, this.screen_height, 1, 2);
            }
        }
        // The overlay is chosen by sys_menu_pha. KEY_DIR_11 is the list, with the return-to-title
        // prompt when genCnt is 1. KEY_DIR_12 is the save confirmation and KEY_DIR_14 the failure
        // notice. Any other phase shows the completion notice.
        if (app.sys_menu_pha == KEY_DIR_11) {
            if (app.genCnt != 0 && app.genCnt == 1) {
                if (japan) {
                    message[0] = "タイトルに戻りますか？";
                    message[1] = string.Empty;
                }
                else {
                    message[0] = "Return to title?";
                    message[1] = string.Empty;
                }
                this.back_mesh_draw(app);
                if (japan) {
                    // app.genFlg + 1 & 1 parses as (genFlg + 1) & 1, because + binds tighter than
                    // &. A genFlg of 0 therefore passes 1, and 1 passes 0. The selAsk calls below
                    // use the same pattern.
                    this.sel_window_draw(app, 5, 220, message, ask_str, 2, app.genFlg + 1 & 1, KEY_DIR_8, 1);
                }
                else {
                    this.sel_window_draw(app, 5, 220, message, e_ask_str, 2, app.genFlg + 1 & 1, KEY_DIR_8, 1);
                }
            }
        }
        else if (app.sys_menu_pha == KEY_DIR_12) {
            // Answer strings come from row 6 of the answer table, or row USER_KEY_BUTTON_MAX in
            // the shop. In the shop the question asks to choose the slot as the save location
            // rather than save into it.
            int answerIdx =6;
            if (this.isKakinShop(app)) {
                answerIdx = USER_KEY_BUTTON_MAX;
                if (japan) {
                    message[0] = string.Format("データ．{0}をセーブ場所にしますか？", this.get_str_large_num(app, app.menu_sel + 1, 1));
                }
                else {
                    message[0] = string.Format("Use File {0} as a save space?", this.get_str_large_num(app, app.menu_sel + 1, 1));
                }
            }
            else if (japan) {
                // A nonzero first element of the slot's sav_tmp_dat switches to the overwrite
                // wording. The shown number is menu_sel + 1, so menu_sel 0 reads as 1.
                if (app.sav_tmp_dat[app.menu_sel][0] != 0) {
                    message[0] = string.Format("データ．{0}を上書きしてセーブしますか？", this.get_str_large_num(app, app.menu_sel + 1, 1));
                }
                else {
                    message[0] = string.Format("データ．{0}にセーブしますか？", this.get_str_large_num(app, app.menu_sel + 1, 1));
                }
            }
            else if (app.sav_tmp_dat[app.menu_sel][0] != 0) {
                message[0] = string.Format("Overwrite File {0}?", this.get_str_large_num(app, app.menu_sel + 1, 1));
            }
            else {
                message[0] = string.Format("Save to File {0}?", this.get_str_large_num(app, app.menu_sel + 1, 1));
            }
            message[1] = string.Empty;
            this.back_mesh_draw(app);
            if (japan) {
                this.sel_window_draw(app, 5, 220, message, this.menu_sel_ans_str_tbl[answerIdx], 2, app.selAsk + 1 & 1, KEY_DIR_8, 1);
            }
            else {
                this.sel_window_draw(app, 5, 220, message, this.e_menu_sel_ans_str_tbl[answerIdx], 2, app.selAsk + 1 & 1, KEY_DIR_8, 1);
            }
            // When kakin_gatya_flg is set, an extra line below the prompt notes that this slot is
            // saved automatically on each play.
            if (app.kakin_gatya_flg != 0) {
                this.__setColor(app, 16776960);
                if (japan) {
                    this.drawString_sub(app, "（挑戦１回ごとに、このデータに自動でセーブされます）", 480, 266, 9);
                }
                else {
                    this.drawString_sub(app, "(With each play, the game will be auto-saved.)", 480, 266, 9);
                }
            }
        }
        else if (app.sys_menu_pha == KEY_DIR_14) {
            this.back_mesh_draw(app);
            this.window_draw(app, 0, 220, 960, 216, 1, 0, 100, 100);
            this.__setColor(app, 16777215);
            if (japan) {
                message[0] = string.Format("データ．{0}にセーブできませんでした。", this.get_str_large_num(app, app.menu_sel + 1, 1));
                this.drawString_sub(app, message[0], 480, 305, 1);
                this.drawString_sub(app, "空き容量や設定等をご確認ください。", 480, 335, 1);
            }
            else {
                message[0] = string.Format("Cannot save to File {0}.", this.get_str_large_num(app, app.menu_sel + 1, 1));
                this.drawString_sub(app, message[0], 480, 305, 1);
                this.drawString_sub(app, "Please check available space or device settings.", 480, 335, 1);
            }
            // The prompt icon and a full-screen key area with id 14 appear only once dialogFlg is
            // 0. The icon frame is 350 + (sysTim/4)%5, cycling five patterns held four ticks each:
            // sysTim 0–3 gives 350, 4–7 gives 351, and 20 wraps back to 350.
            if (app.dialogFlg == 0) {
                this.draw_ptn(app, 177, 902, 350 + app.sysTim / 4 % 5);
                this.sys_key_req(14, -this.screen_ofx, -this.screen_ofy, this.screen_width, this.screen_height, 1, 2);
            }
        }
        else {
            // Completion notice. The shop reports the slot as the chosen save location, and a
            // normal save shows one line at y 320. A save with kakin_gatya_flg set moves that line
            // up to y 290 and adds two note lines below it.
            this.back_mesh_draw(app);
            this.window_draw(app, 0, 220, 960, 216, 1, 0, 100, 100);
            this.__setColor(app, 16777215);
            if (this.isKakinShop(app)) {
                if (japan) {
                    message[0] = string.Format("データ．{0}をセーブ場所にしました。", this.get_str_large_num(app, app.menu_sel + 1, 1));
                    this.drawString_sub(app, message[0], 480, 320, 1);
                }
                else {
                    message[0] = string.Format("Used File {0} as save space.", this.get_str_large_num(app, app.menu_sel + 1, 1));
                    this.drawString_sub(app, message[0], 480, 320, 1);
                }
            }
            else if (app.kakin_gatya_flg == 0) {
                if (japan) {
                    message[0] = string.Format("データ．{0}にセーブしました。", this.get_str_large_num(app, app.menu_sel + 1, 1));
                    this.drawString_sub(app, message[0], 480, 320, 1);
                }
                else {
                    message[0] = string.Format("Saved to File {0}.", this.get_str_large_num(app, app.menu_sel + 1, 1));
                    this.drawString_sub(app, message[0], 480, 320, 1);
                }
            }
            else {
                if (japan) {
                    message[0] = string.Format("データ．{0}にセーブしました。", this.get_str_large_num(app, app.menu_sel + 1, 1));
                    this.drawString_sub(app, message[0], 480, 290, 1);
                }
                else {
                    message[0] = string.Format("Saved to File {0}.", this.get_str_large_num(app, app.menu_sel + 1, 1));
                    this.drawString_sub(app, message[0], 480, 290, 1);
                }
                this.__setColor(app, 16742006);
                if (japan) {
                    this.drawString_sub(app, "（召喚に１回挑戦するたびにセーブが行われます。データ破損を防ぐため、", 480, 320, 9);
                    this.drawString_sub(app, "召喚中は電源を切ったりしないようお願いします）", 480, 350, 9);
                }
                else {
                    this.drawString_sub(app, "(With each play, the game will be auto-saved.)", 480, 320, 9);
                    this.drawString_sub(app, "To prevent data corruption, do not turn off the device while playing.)", 480, 350, 9);
                }
            }
            // Unlike the failure case, this also waits for save_admob_req_wait to reach 0.
            // menu_save_ret likewise does nothing further while that value is nonzero.
            if (app.save_admob_req_wait == 0 && app.dialogFlg == 0) {
                this.draw_ptn(app, 177, 902, 350 + app.sysTim / 4 % 5);
                this.sys_key_req(14, -this.screen_ofx, -this.screen_ofy, this.screen_width, this.screen_height, 1, 2);
            }
        }
    }
    /// <summary>
    /// Handles backing out of the save menu. Shop flag 2 or 3, or a positive kakin_gatya_flg, first
    /// sets bit 67108864 in cptDrw. Everything else waits until save_admob_req_wait is 0. From the
    /// list phase KEY_DIR_11, the method restores the selection state, routes back to the shop, the
    /// gacha selection or selMnu 7/9, and closes the menu. From the confirmation phase KEY_DIR_12,
    /// it only returns to the list.
    /// </summary>
    private void menu_save_ret(gameSystem.GameLib app) {
        this.kakin_point_henkou = false;
        if (app.kakin_shop_flg == 2 || app.kakin_shop_flg == 3 || app.kakin_gatya_flg > 0) {
            app.cptDrw |= 67108864;
        }
        if (app.save_admob_req_wait == 0) {
            if (app.sys_menu_pha == KEY_DIR_11) {
                // Restores the selection state held in the bk_ fields before rebuilding the
                // selection control with sel_ctrl_sub_init.
                app.selNum = app.bk_selNum;
                app.selVec = app.bk_selVec;
                app.selMax = app.bk_selMax;
                app.selXlen = app.bk_selXlen;
                app.selLoopMode = app.bk_selLoopMode;
                this.sel_ctrl_sub_init(app, 2, app.selSys, 7, 4, 1);
                app.sub_cock_draw_cancel_flg = 0;
                // With kakin_shop_flg 2, a menu_func_exec_idx of 2 hands over to menu_kakin_ret.
                // Any other index drops back to shop state 1 and restores the shop selection from
                // selOpt, selUse and selSubMnu.
                if (app.kakin_shop_flg == 2 && this.menu_func_exec_idx == 2) {
                    this.menu_kakin_ret(app);
                    app.review_flg = 0;
                    app.kakin_jump_flg = 0;
                }
                else if (app.kakin_shop_flg == 2) {
                    app.kakin_shop_flg = 1;
                    app.sftKeyChg = 3;
                    app.sftKeyChg2 = 0;
                    app.review_flg = 0;
                    app.kakin_jump_flg = 0;
                    app.map_rewrite_flg = 1;
                    app.selSys = app.selOpt;
                    app.selGrp = app.selUse;
                    app.selAsk = app.selSubMnu;
                    this.kakin_sel_ctrl_init(app, app.selGrp);
                }
                else if (app.review_flg == 0) {
                    // When review_flg is 0, a gacha return restores the gacha selection and clears
                    // kakin_gatya_flg if the restored selSys is 0. Otherwise selMnu is set to 7,
                    // or 9 for shop state 3, and not_flip_cnt and ply_next_pos_wait are set to 4
                    // and 5.
                    if (app.kakin_gatya_flg > 0) {
                        app.selSys = app.selOpt;
                        app.selGrp = app.selUse;
                        if (app.selSys == 0) {
                            app.kakin_gatya_flg = 0;
                        }
                        this.kakin_sel_ctrl_init(app, app.selGrp);
                    }
                    else {
                        app.selMnu = 7;
                        if (app.kakin_shop_flg == 3) {
                            app.selMnu = 9;
                        }
                        app.not_flip_cnt = 4;
                        app.ply_next_pos_wait = 5;
                    }
                }
                // kill_menu runs for every list-phase return once the wait is over, after
                // whichever branch was taken.
                this.kill_menu();
            }
            else if (app.sys_menu_pha == KEY_DIR_12) {
                // Leaving the confirmation returns to the list phase. During a clear save,
                // sftKeyChg is also set to 9.
                app.sys_menu_pha = KEY_DIR_11;
                if (app.clr_save_flg != 0) {
                    app.sftKeyChg = 9;
                }
                app.sftKeyChg2 = 0;
            }
        }
    }
    /// <summary>
    /// Opens the load menu. It copies the selection state into the bk_ fields, which menu_load_ret
    /// or the title exit in menu_load_ctrl restore. It starts the cursor at sys_save[4] and builds
    /// the slot list. From the title (title_jump set), no menu is pushed and gamPha becomes
    /// KEY_DIR_7; otherwise add_menu registers the ctrl/draw/ret trio.
    /// </summary>
    private void menu_load_init(gameSystem.GameLib app) {
        app.bk_selNum = app.selNum;
        app.bk_selVec = app.selVec;
        app.bk_selMax = app.selMax;
        app.bk_selXlen = app.selXlen;
        app.bk_selLoopMode = app.selLoopMode;
        app.menu_csr = app.sys_save[4];
        app.selSys = 1;
        app.menu_idx_start = app.menu_csr;
        this.save_item_make(app);
        this.push_btn_mode_init(app);
        app.sftKeyChg = 3;
        app.genFlg = 0;
        app.selGrp = 1;
        app.loadAsk = 0;
        app.genCnt2 = 0;
        if (app.title_jump == 0) {
            this.add_menu(new gameSystem.Delegate(this.menu_load_ctrl), new gameSystem.Delegate(this.menu_load_draw), new gameSystem.Delegate(this.menu_load_ret));
            app.sub_cock_draw_cancel_flg = 1;
        }
        else {
            app.sftKeyChg2 = 0;
            app.gamPha = KEY_DIR_7;
        }
        // selEqu is 5 items. A stored cursor of 5 or more is reset to 0, together with
        // menu_idx_start, so menu_csr stays within 0–4.
        app.selEqu = 5;
        if (app.menu_csr >= app.selEqu) {
            app.menu_csr = 0;
            app.menu_idx_start = 0;
        }
        this.menu_flick_init(app);
        this.page_window_touch_init(app);
        // The load menu always starts in list phase KEY_DIR_7.
        app.sys_menu_pha = KEY_DIR_7;
    }
    /// <summary>
    /// Runs each frame while menu_act_time is 0 and no title exit is pending. Phase KEY_DIR_7
    /// handles paging and slot choice, and KEY_DIR_8 handles the yes/no prompt and the load itself.
    /// handled records that a SOFT1 or select press was consumed in the prompt this frame.
    /// </summary>
    private void menu_load_ctrl(gameSystem.GameLib app) {
        int touchedAnswer =0;
        int decided =0;
        int handled = 0;
        if (app.menu_act_time == 0 && app.title_menu_end_flg == 0) {
            if (app.sys_menu_pha == KEY_DIR_7) {
                // A menu_flick_chk result of 0 means no flick, so a tap on the page indicator is
                // tried. page_window_touch_ctrl returns item + 1, so a return of 3 targets item 2.
                // A flick result of 2 jumps to item 0, and 3 jumps to the last item, selEqu - 1 =
                // 4.
                int result =this.menu_flick_chk(app, app.menu_csr, app.selEqu - 1);
                if (result == 0) {
                    result = this.page_window_touch_ctrl(app, 480, 444, KEY_DIR_8, KEY_DIR_22, app.selEqu, app.menu_csr);
                    if (result > 0) {
                        // Tapping the item already shown resets the touch state instead of
                        // starting a flick.
                        if (result - 1 != app.menu_idx_start) {
                            this.snd_req_sub(app, KEY_DIR_10, 1);
                            this.menu_flick_set(app, result - 1, app.menu_idx_start, 1, 0);
                        }
                        else {
                            this.page_window_touch_init(app);
                        }
                    }
                }
                else if (result == 2) {
                    this.menu_flick_set(app, 0, app.menu_idx_start, 1, 1);
                }
                else if (result == 3) {
                    this.menu_flick_set(app, app.selEqu - 1, app.menu_idx_start, 1, 1);
                }
                // menu_sel is -1 (no pick) while genCnt is nonzero, or when selGrp is 0 outside a
                // title jump.
                if (app.genCnt == 0) {
                    if (app.selGrp != 0 || app.title_jump != 0) {
                        app.menu_sel = this.menu_proc(app, app.menu_one_page_data, app.selEqu, app.selEqu, -1, -1, 95, 0, -1, app.cur_col, -1, USER_KEY_BUTTON_MAX, 3);
                    }
                    else {
                        app.menu_sel = -1;
                    }
                }
                else {
                    app.menu_sel = -1;
                }
                // menu_flick_ctrl moves menu_csr by reference. Once it returns nonzero, the shown
                // item becomes menu_idx_start, taking a pending jump target first and then
                // resetting it to -1.
                result = this.menu_flick_ctrl(app, ref app.menu_csr, 1);
                if (result != 0) {
                    if (app.menu_flick_jump_idx >= 0) {
                        app.menu_csr = app.menu_idx_start = app.menu_flick_jump_idx;
                        app.menu_flick_jump_idx = -1;
                    }
                    else {
                        app.menu_idx_start = app.menu_csr;
                    }
                }
                if (app.selGrp != 0 || app.title_jump != 0) {
                    // A slot is picked only if menu_proc returned one, joyTrg has neither bit of
                    // 768 this frame, and the slot's first sav_tmp_dat element is nonzero. Empty
                    // slots therefore never open the prompt. The prompt starts on answer 0.
                    if (app.menu_sel != -1 && (app.joyTrg & 768) == 0 && app.sav_tmp_dat[app.menu_sel][0] != 0) {
                        app.selAsk = 0;
                        this.sel_ctrl_init(app, 1, app.selAsk, 2);
                        app.sys_menu_pha = KEY_DIR_8;
                        app.sftKeyChg2 = 0;
                    }
                }
            }
            else if (app.sys_menu_pha == KEY_DIR_8) {
                // A released on-screen answer key (bits within 6291456) maps to an answer index
                // through get_sc_key_idx minus 7. Touching a different answer moves the selection:
                // with touch_mode 0 it only plays a sound and needs a second touch, otherwise it
                // decides at once. Touching the current answer decides.
                if ((app.joyOldOffTrg & 6291456) != 0) {
                    touchedAnswer = this.get_sc_key_idx(app.joyOldOffTrg & 6291456) - 7;
                    if (app.selAsk != touchedAnswer) {
                        app.selAsk = touchedAnswer;
                        this.sel_ctrl_init(app, 1, app.selAsk, 2);
                        if (this.touch_mode == 0) {
                            this.snd_req_sub(app, KEY_DIR_9, 1);
                        }
                        else {
                            decided = 1;
                        }
                    }
                    else {
                        decided = 1;
                    }
                }
                else {
                    app.selAsk = this.sel_ctrl(app);
                }
                // SOFT1 returns to the list. Select, or a touch decision, applies selAsk: 1 also
                // returns to the list, and 0 loads.
                if ((app.joyTrg & _KEY_DIR_SOFT1) != 0) {
                    this.snd_req_sub(app, KEY_DIR_10, 1);
                    app.sys_menu_pha = KEY_DIR_7;
                    handled = 1;
                    app.sftKeyChg2 = 0;
                }
                else if ((app.joyTrg & _KEY_DIR_SELECT) != 0 || decided != 0) {
                    this.snd_req_sub(app, KEY_DIR_10, 1);
                    handled = 1;
                    if (app.selAsk == 1) {
                        app.sys_menu_pha = KEY_DIR_7;
                        app.sftKeyChg2 = 0;
                    }
                    else {
                        // Before loading, sync_time is set, sound 0 is stopped and image_delete
                        // runs for 1, 2, 9, 3 and 10. If btl_jump is set with a pending
                        // btl_shouhi_agp_num, that amount is passed to kakin_dat_add and
                        // kakin_point_update runs. The count is then cleared so it is added only
                        // once.
                        app.sync_time = KEY_DIR_ALL;
                        this.snd_stop(app, 0);
                        this.image_delete(app, 1);
                        this.image_delete(app, 2);
                        this.image_delete(app, 9);
                        this.image_delete(app, 3);
                        this.image_delete(app, 10);
                        if (app.btl_jump != 0 && app.btl_shouhi_agp_num != 0) {
                            this.kakin_dat_add(app, app.btl_shouhi_agp_num, 1);
                            this.kakin_point_update(app);
                            app.btl_shouhi_agp_num = 0;
                        }
                        // Items 0–2 load slots 0–2, and items 3–4 load slots 4–5, so this call
                        // never passes 3. For example, menu_sel 3 loads slot 4.
                        if (app.menu_sel < 3) {
                            this.game_load(app, app.menu_sel);
                        }
                        else {
                            this.game_load(app, app.menu_sel + 1);
                        }
                        // From the title, only the load happens here; otherwise every menu is
                        // closed with kill_menu_all.
                        app.not_flip_cnt = 1;
                        if (app.title_jump == 0) {
                            this.kill_menu_all();
                        }
                    }
                }
            }
        }
        // Title-jump exit. SOFT1 in the list phase sets title_menu_end_flg. On a later frame with
        // menu_act_time 0, the bk_ selection state, gamPha and bgm are restored, sftKeyChg2
        // becomes 7, and both title flags are cleared.
        if (app.title_jump != 0 && app.menu_act_time == 0) {
            if (app.title_menu_end_flg != 0) {
                app.selNum = app.bk_selNum;
                app.selVec = app.bk_selVec;
                app.selMax = app.bk_selMax;
                app.selXlen = app.bk_selXlen;
                app.selLoopMode = app.bk_selLoopMode;
                app.gamPha = app.bk_gamPha;
                this.bgm_req(app, app.bk_bgm);
                app.sftKeyChg = 3;
                app.sftKeyChg2 = 0;
                if (app.title_jump != 0) {
                    app.sftKeyChg2 = 0;
                    app.sftKeyChg2 = 7;
                }
                this.sel_ctrl_sub_init(app, 2, app.selSys, 7, 4, 1);
                app.map_rewrite_flg = 1;
                app.title_jump = 0;
                app.title_menu_end_flg = 0;
            }
            else if (handled == 0 && app.sys_menu_pha == KEY_DIR_7 && app.genCnt == 0 && (app.joyTrg & _KEY_DIR_SOFT1) != 0) {
                this.snd_req_sub(app, KEY_DIR_10, 1);
                app.title_menu_end_flg = 1;
                app.sftKeyChg = 0;
            }
        }
    }
    /// <summary>
    /// Draws the load screen with the same list layout as menu_save_draw. From the title, only a
    /// centred Load tab is shown. Otherwise both tabs are drawn with colors and flags swapped
    /// relative to the save screen. The only overlay is the load confirmation in phase KEY_DIR_8.
    /// </summary>
    private void menu_load_draw(gameSystem.GameLib app) {
        string[] message = new string[2];
        string[] jpTabNames = new string[]{"データセーブ", "データロード"};
        string[] enTabNames = new string[]{"Save Data", "Load Data"};
        int[] tabWindowFlags = new int[]{USER_KEY_BUTTON_MAX, 33554496, USER_KEY_BUTTON_MAX, 16448};
        int[] tabColors = new int[]{16777215, 16776960};
        int pageCount = 1;
        int baseX = 0;
        int baseY = 0;
        int itemX = 0;
        int itemY = 0;
        int pageDir = 1;
        int itemIdx = app.menu_csr;
        this.setFont(0, KEY_DIR_16);
        this.window_draw(app, 0, 0, 960, 476, 1, 0, 100, 100);
        if (app.title_jump != 0) {
            // Single tab at x 376, width 204, with its label centred at 376 + 102 = 478.
            this.window_draw(app, 376, 472, 204, KEY_DIR_ANA_ALL3, 16448, 0, 100, 100);
            this.__setColor(app, 16776960);
            if (japan) {
                this.drawString_sub(app, jpTabNames[1], 478, 482, 1);
            }
            else {
                this.drawString_sub(app, enTabNames[1], 478, 482, 1);
            }
        }
        else {
            int tab =0;
            while (tab < 2) {

                if (app.sys_save[KEY_DIR_17] != 0 && app.genCnt2 != 0) {
                    this.__setColor(app, tabColors[tab]);
                    this.window_draw(app, 164 + tab * 424, 472, 204, KEY_DIR_ANA_ALL3, tabWindowFlags[(tab + 2)], 0, 100, 100);
                }
                else {
                    this.__setColor(app, 16777215);
                    this.window_draw(app, 164 + tab * 424, 472, 204, KEY_DIR_ANA_ALL3, tabWindowFlags[tab], 0, 100, 100);
                }
                if (japan) {
                    this.drawString_sub(app, jpTabNames[tab], 164 + tab * 424 + 102, 482, 1);
                }
                else {
                    this.drawString_sub(app, enTabNames[tab], 164 + tab * 424 + 102, 482, 1);
                }
                ++tab;
            }
            // Key KEY_DIR_10 over the save tab at x 164, mirroring the load-tab key on the save
            // screen. It is never registered from the title, because this branch is skipped then.
            if ((app.gamPha == KEY_DIR_7 || app.gamPha == KEY_DIR_SC_DN || app.gamPha == KEY_DIR_20) && app.sys_menu_pha == KEY_DIR_7 || app.gamPha == KEY_DIR_2) {
                if (app.genCnt == 0 && !this.isKakinShop(app)) {
                    this.sys_key_req(KEY_DIR_10, 164, 472, 204, KEY_DIR_ANA_ALL3, 1, 2);
                }
            }
        }
        this.setFont(0, KEY_DIR_16);
        this.window_draw(app, 128, KEY_DIR_SC_UP, 700, KEY_DIR_MAX, KEY_DIR_18, 0, 100, 100);
        this.window_draw(app, KEY_DIR_MAX, 80, 848, 268, KEY_DIR_18, 0, 100, 100);
        if (app.menu_flick_jump_idx >= 0) {
            this.page_window_draw(app, 480, 444, KEY_DIR_8, KEY_DIR_22, app.selEqu, app.menu_flick_jump_idx, 0, 960);
        }
        else {
            this.page_window_draw(app, 480, 444, KEY_DIR_8, KEY_DIR_22, app.selEqu, app.menu_csr, app.menu_pos_add_x, 960);
        }
        this.drag_area_set(0, -this.screen_ofx, -this.screen_ofy, this.screen_width, this.screen_height, 0, 0, 0, 0, 0, 0, 0, 0);
        if (app.menu_pos_add_x != 0) {
            this.req_flush(1);
            this.g2d_req_init(this.layer_zoom[this.cam_layer], (float)(baseX + this.screen_ofx), (float)(baseY - this.screen_ofy), 960, 640, 480, 320);
            this.clip_enable_flg = false;
            baseX = baseX - this.screen_ofx;
            baseY = baseY - this.screen_ofy;
            pageCount = 2;
        }
        this.__setColor(app, 16777215);
        this._fillRect(baseX + KEY_DIR_MAX + KEY_DIR_14, baseY + 92 - KEY_DIR_SC_UP + USER_KEY_BUTTON_MAX, 792, 4);
        int page =0;
        while (page < pageCount) {

            itemX = baseX + KEY_DIR_MAX + app.menu_pos_add_x;
            if (page != 0 && app.menu_pos_add_x > 0) {
                pageDir = -1;
            }
            if (app.menu_flick_jump_idx >= 0 && page > 0) {
                itemIdx = app.menu_flick_jump_idx;
            }
            else {
                itemIdx = itemIdx + page * pageDir;
            }
            itemX = itemX + 960 * (page * pageDir);
            itemY = baseY + 92 - KEY_DIR_SC_UP;
            this.save_item_draw(app, itemIdx, itemX, itemY, itemIdx, 0);
            ++page;
        }
        itemIdx = app.menu_csr;
        this.setClipPush();
        this.setClip(baseX + KEY_DIR_MAX, baseY + 92 - KEY_DIR_SC_UP, 848, 268);
        page =0;
        while (page < pageCount) {

            itemX = baseX + KEY_DIR_MAX + app.menu_pos_add_x;
            if (page != 0 && app.menu_pos_add_x > 0) {
                pageDir = -1;
            }
            if (app.menu_flick_jump_idx >= 0 && page > 0) {
                itemIdx = app.menu_flick_jump_idx;
            }
            else {
                itemIdx = itemIdx + page * pageDir;
            }
            itemX = itemX + 960 * (page * pageDir);
            itemY = baseY + 92 - KEY_DIR_SC_UP;
            this.save_item_draw(app, itemIdx, itemX, itemY, itemIdx, 1);
            ++page;
        }
        if (app.menu_pos_add_x != 0) {
            this.req_flush(1);
            this.g2d_req_init(this.layer_zoom[this.cam_layer]);
            this.clip_enable_flg = true;
        }
        this.setClipPop();
        // The page arrow is hidden while genCnt2 is nonzero.
        if (app.genCnt2 == 0) {
            this.menu_allow_draw(app, KEY_DIR_2, 920, 194);
        }
        // The second line warns that current progress will be lost, but only outside a title jump;
        // from the title it is empty. Answers come from row 7 of the answer table.
        if (app.sys_menu_pha == KEY_DIR_8) {
            if (japan) {
                message[0] = string.Format("データ．{0}をロードしますか？", this.get_str_large_num(app, app.menu_sel + 1, 1));
                if (app.title_jump == 0) {
                    message[1] = "注意：現在のプレイ状況は失われます！";
                }
                else {
                    message[1] = string.Empty;
                }
            }
            else {
                message[0] = string.Format("Load File {0}?", this.get_str_large_num(app, app.menu_sel + 1, 1));
                if (app.title_jump == 0) {
                    message[1] = "Warning: The current game data will be lost!";
                }
                else {
                    message[1] = string.Empty;
                }
            }
            this.back_mesh_draw(app);
            if (japan) {
                this.sel_window_draw(app, 5, 220, message, this.menu_sel_ans_str_tbl[7], 2, app.selAsk + 1 & 1, KEY_DIR_8, 1);
            }
            else {
                this.sel_window_draw(app, 5, 220, message, this.e_menu_sel_ans_str_tbl[7], 2, app.selAsk + 1 & 1, KEY_DIR_8, 1);
            }
        }
    }
    /// <summary>
    /// Backing out of the list phase restores the selection state, clears title_jump, sets selMnu
    /// to 7 and closes this menu. Backing out of the prompt only returns to the list.
    /// </summary>
    private void menu_load_ret(gameSystem.GameLib app) {
        if (app.sys_menu_pha == KEY_DIR_7) {
            app.selNum = app.bk_selNum;
            app.selVec = app.bk_selVec;
            app.selMax = app.bk_selMax;
            app.selXlen = app.bk_selXlen;
            app.selLoopMode = app.bk_selLoopMode;
            this.sel_ctrl_sub_init(app, 2, app.selSys, 7, 4, 1);
            app.title_jump = 0;
            app.sub_cock_draw_cancel_flg = 0;
            app.selMnu = 7;
            this.kill_menu();
        }
        else if (app.sys_menu_pha == KEY_DIR_8) {
            app.sys_menu_pha = KEY_DIR_7;
        }
    }
}

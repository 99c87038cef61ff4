/*
 * Runs one pass of shop input for the partial gameSystem class, reading the trigger, held and
 * release bits on app (joyTrg, joyCnt, joyOldOffTrg) and advancing a state machine kept in
 * app.shop_sel_flg. At state 0 the player browses a paged list and builds per-row counts in
 * shop_buy_num_list, with a running total in shop_all_price. States 1 to 10 run a quantity roll
 * that is set up with dram_roll_init and read back through dram_item_list_ctrl. States from 11 up
 * to KEY_DIR_7 ask a yes/no question; on yes they grant or remove items and move currency by
 * shop_all_price. Higher states wait for a press before returning to 0. app.shop_mode selects the
 * currency, item caps and page layout, and the soft key backs out one step or leaves the shop.
 */
using UnityEngine;
using UnityEngine.UI;

    public partial class gameSystem
    {
        /// <summary>
        /// Works only by changing fields on app and calling the sound, dialog, roll, list and page
        /// helpers; nothing is returned. Every branch is chosen by app.shop_mode, app.shop_sel_flg,
        /// app.selOdr and app.tap_key_select, so one call handles exactly one step of whichever
        /// screen is active.
        /// </summary>
        private void select_shop_item(GameLib app, int mode)
        {
            // num and num2 are scratch values reused throughout for key indexes, loop counters,
            // item ids and parameter indexes, so a value set in one branch is never read in
            // another.
            int num;
            int num2;
            int oldCsr;
            // pageRows is the number of list entries on one page; every page start, page count and
            // jump to the bottom row below divides or offsets by it.
            int pageRows = 8;
            int num14;
            // tapSelect records a touch confirmation found early in this pass: 1 for a second tap
            // on the same row or option, 10 for a group key on the type 0 sell list; later select
            // handling treats any nonzero value like the select key.
            int tapSelect = 0;
            int num16;
            // lastPageStart is the first index of the last page and is computed only in the
            // browsing state.
            int lastPageStart;
            // pageWidth and pageOfx are passed only to page_window_touch_ctrl.
            int pageWidth = KEY_DIR_8;
            int pageOfx = KEY_DIR_22;
            // Mode 1 with a nonzero shop_sell_type keeps 8 rows but uses KEY_DIR_2 and KEY_DIR_12
            // for the page window; mode 1 with shop_sell_type 0, and mode 0 with scr_hensu[464]
            // equal to 1, drop to 6 rows.
            if (app.shop_mode == 1)
            {
                if (app.shop_sell_type != 0)
                {
                    pageWidth = KEY_DIR_2;
                    pageOfx = KEY_DIR_12;
                }
                else
                {
                    pageRows = 6;
                }
            }
            else
            {
                if (app.shop_mode == 0 && app.scr_hensu[464] == 1)
                {
                    pageRows = 6;
                }
            }

            // Bit 4096 of cptDrw is set on every pass through this method and is cleared here only
            // when the soft key leaves the shop from state 0.
            app.cptDrw |= 4096;
            // While dialogFlg is nonzero, as set for the cannot-sell message, no shop input is
            // handled at all.
            if (app.dialogFlg == 0)
            {
                //カーソル移動
                if ((app.joyCnt & 1225L) == 0L)
                {
                    // Taps are read only while none of the joyCnt bits in mask 1225 are held. In
                    // the browsing state with menu_pos_spd_x at 0, the type 0 sell list turns a
                    // trigger in mask 50331648 into a group: the get_sc_key_idx result minus 10
                    // becomes selGrp.
                    if (app.shop_sel_flg == 0 && app.menu_pos_spd_x == 0)
                    {
                        if (app.shop_mode == 1 && app.shop_sell_type == 0 && (app.joyTrg & 50331648L) != 0L)
                        {
                            num = get_sc_key_idx(app.joyTrg & 50331648L) - 10;
                            if (app.selGrp != num)
                            {
                                app.selGrp = num;
                                // Both paths set tapSelect to 10, whether or not the group
                                // changed, so the select handling below treats the tap like a
                                // press on the selOdr row.
                                tapSelect = 10;
                            }
                            else
                            {
                                tapSelect = 10;
                            }
                        }

                    }
                    else if (app.shop_sel_flg < 11)
                    {
                        // States 1 to 10 are the quantity step: a released tap in mask 51539607552
                        // picks option selMnu from its key index minus KEY_DIR_6, and
                        // sel_ctrl_init moves the highlight.
                        if ((app.joyOldOffTrg & 51539607552L) != 0L)
                        {
                            num = get_sc_key_idx(app.joyOldOffTrg & 51539607552L) - KEY_DIR_6;
                            if (app.selMnu != num)
                            {
                                app.selMnu = num;
                                sel_ctrl_init(app, 1, app.selMnu, 2);
                                // With touch_mode 0 a new option only moves the highlight, with a
                                // sound; otherwise the same tap also sets tapSelect, so one tap
                                // both picks and confirms.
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
                                // Tapping the option that is already highlighted confirms it.
                                tapSelect = 1;
                            }
                        }
                    }
                    else if (app.shop_sel_flg < KEY_DIR_7)
                    {
                        // In the yes/no step the released tap writes selAsk and confirms at once;
                        // there is no separate highlight tap.
                        if ((app.joyOldOffTrg & 51539607552L) != 0L)
                        {
                            app.selAsk = get_sc_key_idx(app.joyOldOffTrg & 51539607552L) - KEY_DIR_6;
                            tapSelect = 1;
                        }

                    }
                }
                // 右ソフトキー
                if ((app.joyTrg & _KEY_DIR_SOFT1) != 0L && app.menu_pos_spd_x == 0)
                {
                    // The soft key (mask _KEY_DIR_SOFT1) backs out one step and is ignored while
                    // menu_pos_spd_x is nonzero. The select sound is requested before any state
                    // changes.
                    snd_req_sub(app, KEY_DIR_10, 1);
                    if (app.shop_sel_flg < KEY_DIR_7)
                    {
                        // From state 0 the soft key leaves the shop. Each exit branch writes its
                        // own scr_hensu slots and not_flip_cnt, and afterwards all of them raise
                        // map_rewrite_flg and clear bit 4096 of cptDrw.
                        if (app.shop_sel_flg == 0)
                        {
                            // Mode 8 returns through returnKakinTopMenu with sftKeyChg 3, and puts
                            // selMnu on entry 9 when kakin_shop_flg is set.
                            if (app.shop_mode == 8)
                            {

                                returnKakinTopMenu(app);
                                app.sftKeyChg = 3;
                                if (app.kakin_shop_flg != 0)
                                {
                                    app.selMnu = 9;
                                }
                            }
                            else
                            {
                                // A value of 3 in scr_hensu[437] is checked before the mode: it is
                                // set back to 1, slot 462 is cleared, and not_flip_cnt becomes 1
                                // rather than 3.
                                if (app.scr_hensu[437] == 3)
                                {
                                    app.scr_hensu[462] = 0;
                                    app.scr_hensu[437] = 1;
                                    app.not_flip_cnt = 1;
                                }
                                else if (app.shop_mode == 4 || app.shop_mode == 5 || app.shop_mode == 6 || app.shop_mode == 7 || app.shop_mode == 3 || app.shop_mode == 2)
                                {
                                    // Modes 2 to 7 write KEY_DIR_18 into scr_hensu[254]; every
                                    // other mode except 8 writes KEY_DIR_11 and also sets
                                    // shop_sel_wait to 3 and clears scr_flg[KEY_DIR_12].
                                    app.scr_hensu[254] = KEY_DIR_18;
                                    app.scr_hensu[251] = 1;
                                    app.not_flip_cnt = 3;
                                }
                                else
                                {
                                    app.scr_hensu[254] = KEY_DIR_11;
                                    app.scr_hensu[251] = 1;
                                    app.not_flip_cnt = 3;
                                    app.shop_sel_wait = 3;
                                    app.scr_flg[KEY_DIR_12] = 0;
                                }
                            }
                            app.map_rewrite_flg = 1;
                            app.cptDrw &= -4097;
                        }
                        else if ((app.shop_mode != 1 || app.shop_sell_type != 0) && app.shop_sel_flg >= 11 && app.shop_sel_flg < KEY_DIR_7 && app.tap_key_select)
                        {
                            // In the yes/no step, touch-driven shops go back to the quantity step
                            // they came from by undoing the +10 that entered the yes/no step. The
                            // type 0 sell list is excluded because it enters its confirmation
                            // straight from browsing.
                            app.shop_sel_flg -= 10;
                        }
                        else
                        {
                            // Otherwise the soft key returns to browsing. Touch-driven shops other
                            // than the type 0 sell list also drop the current row's count and the
                            // total, while key-driven shops keep them.
                            app.selOdr = 0;
                            app.shop_sel_flg = 0;

                            if (app.shop_mode != 1 || app.shop_sell_type != 0)
                            {
                                if (app.tap_key_select)
                                {
                                    app.shop_buy_num_list[app.menu_csr] = 0;
                                    app.shop_all_price = 0;
                                }

                            }
                        }

                    }
                    else
                    {
                        // States at or above KEY_DIR_7 simply return to browsing.
                        app.shop_sel_flg = 0;
                    }
                }
                else
                {
                    // num16 is the unit step for the current row: 1 by default, or
                    // kakin_item_para[menu_csr, 3] in mode 8 while menu_pos_spd_x is 0. It scales
                    // the mode 8 quantity roll and that roll's price.
                    num16 = 1;
                    if (app.shop_mode == 8)
                    {
                        if (app.menu_pos_spd_x == 0)
                        {
                            num16 = kakin_item_para[app.menu_csr, 3];
                        }
                    }

                    // A nonzero shop_sel_flg means a roll, a question or a result screen is
                    // active, so the list itself does not move.
                    if (app.shop_sel_flg != 0)
                    {
                        if (app.shop_sel_flg < KEY_DIR_7)
                        {

                            if (app.shop_sel_flg < 11)
                            {
                                // The roll receives joyCnt only while selMnu is nonzero. Its
                                // returned index picks a count from have_item_list2, which the
                                // select branch filled when it opened the roll, and that count
                                // becomes the row's pending count and sets the total.
                                app.itemIdx = dram_item_list_ctrl(app, 2, (app.selMnu != 0) ? app.joyCnt : 0);
                                if (app.shop_mode == 8)
                                {
                                    // Mode 8 roll entries are multiples of num16, so the total
                                    // charges one shop price per num16 units. Example: num16 10,
                                    // roll entry 30, price 120 gives a count of 30 and a total of
                                    // 120*(30/10) = 360.
                                    app.shop_buy_num_list[app.menu_csr] = app.have_item_list2[(int)app.itemIdx];
                                    app.shop_all_price = app.shop_price_list[app.menu_csr] * (app.have_item_list2[(int)app.itemIdx] / num16);
                                }
                                else
                                {
                                    app.shop_buy_num_list[app.menu_csr] = app.have_item_list2[app.itemIdx];
                                    app.shop_all_price = app.shop_price_list[app.menu_csr] * app.have_item_list2[app.itemIdx];
                                }

                                // Select on option 0 cancels, clearing the row count, the total
                                // and the state. On option 1 it adds 10 to reach the yes/no step
                                // with selAsk starting at 0; the soft key later undoes that +10.
                                if ((app.joyTrg & _KEY_DIR_SELECT) != 0L || tapSelect != 0)
                                {
                                    snd_req_sub(app, KEY_DIR_10, 1);
                                    if (app.selMnu == 0)
                                    {
                                        app.shop_buy_num_list[app.menu_csr] = 0;
                                        app.shop_all_price = 0;
                                        app.shop_sel_flg = 0;
                                    }
                                    else
                                    {
                                        app.shop_sel_flg += 10;
                                        app.selAsk = 0;
                                    }
                                }
                                else
                                {
                                    //カーソル移動（上・下）
                                    num = app.selMnu;
                                    // Only trigger bits 128 and 64 switch between the two options,
                                    // and the cursor sound plays only when selMnu actually
                                    // changed.
                                    if ((app.joyTrg & 128L) != 0L)
                                    {
                                        app.selMnu = 0;
                                        sel_ctrl_init(app, 1, app.selMnu, 2);
                                    }
                                    else if ((app.joyTrg & 64L) != 0L)
                                    {
                                        app.selMnu = 1;
                                        sel_ctrl_init(app, 1, app.selMnu, 2);
                                    }
                                    if (num != app.selMnu)
                                    {
                                        snd_req_sub(app, KEY_DIR_9, 1);
                                    }
                                }
                            }
                            else if ((app.joyTrg & _KEY_DIR_SELECT) != 0L || tapSelect != 0)
                            {
                                // Yes/no step: a negative selAsk ignores the press, 1 commits, and
                                // 0 steps back.
                                if (app.selAsk >= 0)
                                {
                                    snd_req_sub(app, KEY_DIR_10, 1);
                                    if (app.selAsk == 1)
                                    {
                                        // shop_cheat_flag is cleared before each commit and set
                                        // only when ShopCheatCheck returns true in mode 8. That
                                        // path grants nothing, zeroes every count and the total,
                                        // and moves to state KEY_DIR_10.
                                        app.shop_cheat_flag = false;
                                        if (app.shop_mode == 8 && ShopCheatCheck(app))
                                        {
                                            app.shop_cheat_flag = true;
                                            app.shop_sel_flg = KEY_DIR_10;
                                            app.shop_all_price = 0;
                                            for (num = 0; num < app.shop_buy_num_list.Length; num++)
                                            {
                                                app.shop_buy_num_list[num] = 0;
                                            }
                                        }
                                        else
                                        {
                                            // In modes 0, 4 and 8 the total is made negative so
                                            // that the currency calls below subtract it; mode 1
                                            // leaves it positive so it is added.
                                            if (app.shop_mode == 0 || app.shop_mode == 4 || app.shop_mode == 8)
                                            {
                                                app.shop_all_price *= -1;
                                            }
                                            int num20;
                                            // Every row up to mnuMax with a positive count is
                                            // applied and then zeroed, so pending counts on
                                            // several rows all commit in this one loop.
                                            for (num = 0 ; num < app.mnuMax ; num++)
                                            {
                                                if (app.shop_buy_num_list[num] > 0)
                                                {
                                                    // Modes 0, 4, 6 and 8 add items. num20 multiplies
                                                    // the count given to item_chk: it is 1 except in
                                                    // mode 8 without tap_key_select, where it is
                                                    // kakin_item_para[num, 3].
                                                    if (app.shop_mode == 0 || app.shop_mode == 4 || app.shop_mode == 6 || app.shop_mode == 8)
                                                    {
                                                        num20 = 1;
                                                        if (app.shop_mode == 8)
                                                        {
                                                            if (app.tap_key_select)
                                                            {
                                                                num20 = 1;
                                                            }
                                                            else
                                                            {
                                                                num20 = kakin_item_para[num, 3];
                                                            }
                                                        }
                                                        // In mode 0 an entry of 150 or more is granted
                                                        // through add_have_wep_item instead of item_chk.
                                                        // wepIdx = entry - 150 picks scr_hensu[2010 +
                                                        // wepIdx], whose bits 8 to 15 are the parameter
                                                        // index used for the nine get_wep_param values.
                                                        if (app.shop_mode == 0 && app.have_item_list[num] >= 150)
                                                        {
                                                            int param_pointS;
                                                            int wepIdx = app.have_item_list[num] - 150;
                                                            param_pointS = (int)(app.scr_hensu[2010 + wepIdx] >> 8 & 255);
                                                            add_have_wep_item(app, app.shop_item_list[num], 0, new short[] {(short)get_wep_param(app, param_pointS, 1), (short)get_wep_param(app, param_pointS, 10), (short)get_wep_param(app, param_pointS, 2), (short)get_wep_param(app, param_pointS, 11), (short)get_wep_param(app, param_pointS, 3), (short)get_wep_param(app, param_pointS, KEY_DIR_SC_UP), (short)get_wep_param(app, param_pointS, 4), (short)get_wep_param(app, param_pointS, KEY_DIR_SC_DN), (short)get_wep_param(app, param_pointS, 5)});
                                                            // Sets the entry's bit in a table that packs three
                                                            // entries into each scr_hensu word from 4320.
                                                            // Example: wepIdx 7 sets 1 << 1 in scr_hensu[4322].
                                                            // The select check later refuses the row while this
                                                            // bit is set, and the count cap for such an entry is
                                                            // 1.
                                                            app.scr_hensu[4320 + wepIdx / 3] |= (short)(1 << wepIdx % 3);
                                                        }
                                                        else
                                                        {
                                                            // item_chk takes its quantity from app.item_chk_cnt,
                                                            // so that field is written right before each call;
                                                            // the last argument is 1 here and 0 in the removing
                                                            // modes below.
                                                            app.item_chk_cnt = app.shop_buy_num_list[num] * num20;
                                                            item_chk(app, (int)app.shop_item_list[num], 1);
                                                        }
                                                    }
                                                    else if (app.shop_mode == 1 || app.shop_mode == 5 || app.shop_mode == 7)
                                                    {
                                                        // Modes 1, 5 and 7 remove items. The type 0 sell
                                                        // list deletes through del_have_wep_item_list with
                                                        // the row's owned-slot index and flag 0, and the
                                                        // call with -1 and flag 1 follows once after the
                                                        // whole loop.
                                                        if (app.shop_mode == 1 && app.shop_sell_type == 0)
                                                        {
                                                            del_have_wep_item_list(app, (int)app.have_item_list[num], 0);
                                                        }
                                                        else
                                                        {
                                                            app.item_chk_cnt = app.shop_buy_num_list[num];
                                                            item_chk(app, (int)app.shop_item_list[num], 0);
                                                        }
                                                    }

                                                    // Zeroing each committed row keeps stale counts from
                                                    // being applied again on the next commit.
                                                    app.shop_buy_num_list[num] = 0;
                                                }
                                            }
                                            // Currency: modes outside 4 to 8 use hen_gold_add,
                                            // modes 4 and 6 use the sint at scr_hensu slot 416,
                                            // and mode 8 uses kakin_dat_add; modes 5 and 7 change
                                            // no currency here.
                                            if (app.shop_mode != 4 && app.shop_mode != 5 && app.shop_mode != 6 && app.shop_mode != 7 && app.shop_mode != 8)
                                            {
                                                hen_gold_add(app, app.shop_all_price);
                                            }
                                            else
                                            {
                                                if (app.shop_mode == 4 || app.shop_mode == 6)
                                                {
                                                    sint_add(app, app.scr_hensu, 416, app.shop_all_price);
                                                    // Only a negative total, which after the negation
                                                    // above comes from mode 4, adds its size to the sint
                                                    // at slot 1168, and that value is held at no more
                                                    // than 99999999.
                                                    if (app.shop_all_price < 0)
                                                    {
                                                        sint_add(app, app.scr_hensu, 1168, app.shop_all_price * -1);
                                                        if (sint_get(app, app.scr_hensu, 1168) > 99999999)
                                                        {
                                                            sint_set(app, app.scr_hensu, 1168, 99999999);
                                                        }
                                                    }
                                                }
                                                else if (app.shop_mode == 8)
                                                {
                                                    // The mode 8 amount was made negative above, so
                                                    // kakin_dat_add receives the spend as a negative
                                                    // value.
                                                    kakin_dat_add(app, app.shop_all_price, 0);
                                                }
                                            }
                                            if (app.shop_mode == 8)
                                            {
                                                // Mode 8 requests a save right after its currency
                                                // and item changes.
                                                requestSaveKakinShop(app, false);
                                            }
                                            // The total is cleared only after all item and
                                            // currency calls have used it.
                                            app.selOdr = 0;
                                            app.shop_all_price = 0;
                                            // Next state depends on the mode: KEY_DIR_7 for mode
                                            // 0, KEY_DIR_10 for mode 4 and KEY_DIR_14 for mode 8.
                                            // Mode 1 rebuilds its list first and then goes to
                                            // KEY_DIR_8.
                                            if (app.shop_mode == 0)
                                            {
                                                // 購入したのでリストを更新
                                                app.shop_sel_flg = KEY_DIR_7;
                                            }
                                            else if (app.shop_mode == 1)
                                            {
                                                // For the type 0 sell list, del_have_wep_item_list
                                                // runs once with -1 and flag 1, after all the
                                                // per-row calls with flag 0.
                                                if (app.shop_mode == 1 && app.shop_sell_type == 0)
                                                {
                                                    del_have_wep_item_list(app, -1, 1);
                                                }
                                                // The list is rebuilt from scratch: mnuMax restarts
                                                // at 0 and each entry written below replaces the old
                                                // one at that position.
                                                have_item_list_reset(app);
                                                app.mnuMax = 0;
                                                // Type 0 list: each owned slot below
                                                // get_now_wep_have_max whose word scr_hensu[1860 +
                                                // slot] is not -1 is listed by slot number, and the
                                                // slots are then ordered with wep_sort_list.
                                                if (app.shop_sell_type == 0)
                                                {
                                                    for (num = 0 ; num < get_now_wep_have_max(app) ; num++)
                                                    {
                                                        if (app.scr_hensu[1860 + num] != -1)
                                                        {
                                                            app.have_item_list[(int)app.mnuMax++] = (short)num;
                                                        }

                                                    }
                                                    wep_sort_list(app, app.have_item_list, 0, (int)app.mnuMax);
                                                    for (num = 0 ; num < app.mnuMax ; num++)
                                                    {
                                                        // The low byte of the slot word plus 80 is the item
                                                        // id used for the price lookup. The price is half
                                                        // the table price plus 5 percent per slot counted by
                                                        // get_wep_slot_num on the high byte. Example: table
                                                        // 1000 with 2 slots gives 500 + 500*10/100 = 550.
                                                        num2 = (int)((short)(app.scr_hensu[1860 + (int)app.have_item_list[num]] & 255) + 80);
                                                        app.shop_item_list[num] = (short)num2;
                                                        if (item_price_tbl[num2] >= 0)
                                                        {
                                                            app.shop_price_list[num] = item_price_tbl[num2] / 2;
                                                            app.shop_price_list[num] += app.shop_price_list[num] * (get_wep_slot_num(app, (int)((short)(app.scr_hensu[1860 + (int)app.have_item_list[num]] >> 8 & 255))) * 5) / 100;
                                                        }
                                                        else
                                                        {
                                                            // A negative table price lists the row at -1, and
                                                            // the select key then shows the cannot-sell dialog
                                                            // for it.
                                                            app.shop_price_list[num] = -1;
                                                        }
                                                        app.shop_buy_num_list[num] = 0;
                                                    }
                                                    app.selOdr = 0;
                                                }
                                                else
                                                {
                                                    // Other sell types: ids 0 to 219 come from
                                                    // scr_flg[720 + id] with bit 0 of
                                                    // item_dat_tbl[id][0] clear. Names follow the japan
                                                    // flag, and the price is half the table price. Only
                                                    // a non-negative price advances mnuMax, so a row
                                                    // written for an unpriced item is overwritten by the
                                                    // next one.
                                                    for (num = 0 ; num < 220 ; num++)
                                                    {
                                                        if (app.scr_flg[720 + num] != 0 && (item_dat_tbl[num][0] & 1) == 0)
                                                        {
                                                            if (japan)
                                                            {
                                                                app.menu_one_page_data[(int)app.mnuMax] = item_nam_tbl[num];
                                                            }
                                                            else
                                                            {
                                                                app.menu_one_page_data[(int)app.mnuMax] = e_item_nam_tbl[num];
                                                            }
                                                            app.shop_item_list[(int)app.mnuMax] = (short)num;
                                                            if (item_price_tbl[num] >= 0)
                                                            {
                                                                app.shop_price_list[(int)app.mnuMax] = item_price_tbl[num] / 2;
                                                                app.shop_buy_num_list[(int)app.mnuMax] = 0;
                                                                app.mnuMax++;
                                                            }

                                                        }

                                                    }
                                                    // Ids 220 to 308 come from scr_flg[600 + n], with
                                                    // the id n + 220 and the same pricing rule. Example:
                                                    // scr_flg[605] set adds item id 225 at position
                                                    // mnuMax.
                                                    for (num = 0 ; num < 89 ; num++)
                                                    {
                                                        if (app.scr_flg[600 + num] != 0)
                                                        {
                                                            app.shop_item_list[(int)app.mnuMax] = (short)(num + 220);
                                                            if (japan)
                                                            {
                                                                app.menu_one_page_data[(int)app.mnuMax] = item_nam_tbl[(int)app.shop_item_list[(int)app.mnuMax]];
                                                            }
                                                            else
                                                            {
                                                                app.menu_one_page_data[(int)app.mnuMax] = e_item_nam_tbl[(int)app.shop_item_list[(int)app.mnuMax]];
                                                            }
                                                            if (item_price_tbl[(int)app.shop_item_list[(int)app.mnuMax]] >= 0)
                                                            {
                                                                app.shop_price_list[(int)app.mnuMax] = item_price_tbl[(int)app.shop_item_list[(int)app.mnuMax]] / 2;
                                                                app.shop_buy_num_list[(int)app.mnuMax] = 0;
                                                                app.mnuMax++;
                                                            }

                                                        }

                                                    }
                                                }
                                                // Keeps the page start valid after the list shrank:
                                                // a short list starts at 0, and an overhanging start
                                                // moves to the last page.
                                                if (app.mnuMax <= pageRows)
                                                {
                                                    app.menu_idx_start = 0;
                                                }
                                                else if (app.menu_idx_start + pageRows > app.mnuMax)
                                                {
                                                    // Example: pageRows 6, mnuMax 12, old start 12:
                                                    // 12/6*6 = 12, which equals mnuMax and would show an
                                                    // empty page, so the start drops to 6 and the cursor
                                                    // moves back one.
                                                    app.menu_idx_start = app.mnuMax / pageRows * pageRows;
                                                    if (app.menu_idx_start == app.mnuMax)
                                                    {
                                                        app.menu_idx_start -= pageRows;
                                                        app.menu_csr -= 1;
                                                    }

                                                }
                                                // Pulls the cursor back onto the last entry; an
                                                // empty list leaves it unchanged.
                                                while (app.mnuMax > 0 && app.menu_csr >= app.mnuMax)
                                                {
                                                    app.menu_csr -= 1;
                                                }
                                                // 売却したのでリストを更新
                                                app.shop_sel_flg = KEY_DIR_8;
                                            }
                                            else if (app.shop_mode == 4)
                                            {
                                                // Mode 4 does not rebuild its list here.
                                                app.shop_sel_flg = KEY_DIR_10;
                                            }
                                            else if (app.shop_mode == 8)
                                            {
                                                app.shop_sel_flg = KEY_DIR_14;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // A no answer mirrors the soft key: touch-driven shops
                                        // other than the type 0 sell list return to their quantity
                                        // step, and everything else returns to browsing with
                                        // selOdr cleared.
                                        if ((app.shop_mode != 1 || app.shop_sell_type != 0) && app.tap_key_select)
                                        {
                                            app.shop_sel_flg -= 10;
                                        }
                                        else
                                        {
                                            app.selOdr = 0;
                                            app.shop_sel_flg = 0;
                                        }
                                    }
                                }
                            }
                            else if ((app.joyTrg & 192L) != 0L)
                            {
                                // Trigger bits 192 flip selAsk between the two answers: (1+1)&1 =
                                // 0 and (0+1)&1 = 1.
                                app.selAsk = (app.selAsk + 1) & 1;
                                snd_req_sub(app, KEY_DIR_9, 1);
                            }

                        }
                        else if ((app.joyTrg & _KEY_DIR_SELECT) != 0L || (app.joyOldOffTrg & _KEY_DIR_20) != 0L)
                        {
                            // In states at or above KEY_DIR_7, the select key or a release in
                            // _KEY_DIR_20 returns to browsing and restores sftKeyChg 3.
                            app.sftKeyChg = 3;
                            snd_req_sub(app, KEY_DIR_10, 1);
                            app.shop_sel_flg = 0;

                        }

                    }
                    else
                    {
                        // Browsing: sftKeyChg is 0 while menu_pos_spd_x is nonzero and 3
                        // otherwise.
                        if (app.menu_pos_spd_x != 0)
                        {
                            app.sftKeyChg = 0;
                        }
                        else
                        {
                            app.sftKeyChg = 3;
                        }
                        // Example: 20 entries with 8 rows gives 16; exactly 16 entries gives 16
                        // and then 8, because a page starting at mnuMax would be empty.
                        lastPageStart = app.mnuMax / pageRows * pageRows;
                        if (lastPageStart == app.mnuMax)
                        {
                            lastPageStart -= pageRows;
                        }
                        // menu_flick_chk is given the current and last page starts. A result of 0
                        // falls through to the page buttons and taps, 2 jumps to the first page
                        // and 3 to the last; any other value skips both.
                        int flick = menu_flick_chk(app, app.menu_idx_start, lastPageStart);
                        if (flick == 0)
                        {
                            // ページカーソル押下
                            flick = page_window_touch_ctrl(app, 480, 130, pageWidth, pageOfx, (int)((app.mnuMax + (short)pageRows - 1) / pageRows), app.menu_idx_start / pageRows);
                            if (flick > 0)
                            {
                                if (flick - 1 != app.menu_idx_start / pageRows)
                                {
                                    snd_req_sub(app, KEY_DIR_10, 1);
                                    // The last argument is 0 for a page-button jump and 1 for a
                                    // flick to either end.
                                    menu_flick_set(app, flick - 1, app.menu_idx_start, pageRows, 0);
                                }
                                else
                                {
                                    // Tapping the page already shown only resets the page window.
                                    page_window_touch_init(app);
                                }
                            }
                        }
                        else if (flick == 2)
                        {
                            // フリック先頭
                            menu_flick_set(app, 0, app.menu_idx_start, pageRows, 1);
                        }
                        else if (flick == 3)
                        {
                            // フリック最終
                            menu_flick_set(app, lastPageStart / pageRows, app.menu_idx_start, pageRows, 1);
                        }

                        // Row taps, count keys and cursor movement run only when no page change
                        // was started in this pass.
                        if (flick == 0)
                        {
                            //カーソル移動（タップ）
                            if ((app.joyCnt & 1225L) == 0L)
                            {
                                // A released row key becomes a list index by adding
                                // menu_idx_start. The first tap moves the cursor, and a second tap
                                // on the same row sets tapSelect.
                                if ((app.joyOldOffTrg & 4177920L) != 0L)
                                {
                                    num = get_sc_key_idx(app.joyOldOffTrg & 4177920L) + app.menu_idx_start;
                                    if (app.menu_csr != num)
                                    {
                                        snd_req_sub(app, KEY_DIR_9, 1);
                                        app.menu_csr = num;
                                    }
                                    else
                                    {
                                        tapSelect = 1;
                                    }

                                }
                                else if ((app.joyCnt & _KEY_DIR_8) != 0L)
                                {
                                    //１．アイテムの「＊」ボタンを押し、「＊」の数を１減らす

                                    if (app.shop_buy_num_list[app.menu_csr] > 0)
                                    {
                                        // _KEY_DIR_8 held: a nonzero count drops by one and its
                                        // price is taken off the total; a zero count jumps to the
                                        // largest count the checks below allow.
                                        snd_req_sub(app, KEY_DIR_10, 1);
                                        app.shop_buy_num_list[app.menu_csr] -= 1;
                                        app.shop_all_price -= app.shop_price_list[app.menu_csr];
                                    }
                                    else
                                    {
                                        // num23 is the row's cap: 99 by default,
                                        // kakin_item_para[row, 4] in mode 8, and 1 for a mode 0
                                        // entry of 150 or more.
                                        long num23 = 99L;
                                        int num24 = 0;
                                        if (app.shop_mode == 8)
                                        {
                                            num23 = (long)kakin_item_para[app.menu_csr, 4];
                                        }
                                        else
                                        {
                                            if (app.shop_mode == 0 && app.have_item_list[app.menu_csr] >= 150)
                                            {
                                                num23 = 1L;
                                            }
                                        }
                                        // Outside mode 1, units are added one at a time until the
                                        // cap test fails or the comparison for the next unit is
                                        // negative.
                                        if (app.shop_mode != 1)
                                        {
                                            // The comparison uses slot 416 in mode 4,
                                            // kakin_dat_cmp in mode 8 and slot 469 otherwise,
                                            // always against the total including one more price;
                                            // num25 scales counts only in mode 8.
                                            while (true)
                                            {
                                                int num25 = 1;
                                                if (app.shop_mode == 4)
                                                {
                                                    num24 = sint_cmp(app, app.scr_hensu, 416, app.shop_all_price + app.shop_price_list[app.menu_csr]);
                                                }
                                                else if (app.shop_mode == 8)
                                                {
                                                    num24 = kakin_dat_cmp(app, app.shop_all_price + app.shop_price_list[app.menu_csr]);
                                                    num25 = kakin_item_para[app.menu_csr, 3];
                                                }
                                                else
                                                {
                                                    num24 = sint_cmp(app, app.scr_hensu, 469, app.shop_all_price + app.shop_price_list[app.menu_csr]);
                                                }
                                                if (num24 < 0)
                                                {
                                                    break;
                                                }
                                                // A unit passes in one of three ways. An item with
                                                // bit 0 of item_dat_tbl clear needs owned plus
                                                // count*num25 below the cap. A bit-0 item with the
                                                // default cap needs get_have_wep_num plus count
                                                // below get_now_wep_have_max. A bit-0 item with its
                                                // own cap needs count*num25 below that cap.
                                                if ((item_dat_tbl[(int)app.shop_item_list[app.menu_csr]][0] & 1) == 0 && (long)(get_have_item_num(app, app.shop_item_list[app.menu_csr], 0) + (int)app.shop_buy_num_list[app.menu_csr] * num25) < num23 || ((item_dat_tbl[(int)app.shop_item_list[app.menu_csr]][0] & 1) != 0 && num23 == 99L && (long)(get_have_wep_num(app) + (int)app.shop_buy_num_list[app.menu_csr]) < (long)get_now_wep_have_max(app)) || ((item_dat_tbl[(int)app.shop_item_list[app.menu_csr]][0] & 1) != 0 && num23 != 99L && (long)((int)app.shop_buy_num_list[app.menu_csr] * num25) < num23))
                                                {
                                                    app.shop_buy_num_list[app.menu_csr] += 1;
                                                    app.shop_all_price += app.shop_price_list[app.menu_csr];
                                                }
                                                else
                                                {
                                                    break;
                                                }
                                            }

                                        }
                                        else
                                        {
                                            // Mode 1 sets the count straight to get_have_item_num
                                            // with flag 1 and adds that many prices to the total.
                                            app.shop_buy_num_list[app.menu_csr] = (short)get_have_item_num(app, app.shop_item_list[app.menu_csr], 1);
                                            app.shop_all_price += (int)(app.shop_price_list[app.menu_csr] * app.shop_buy_num_list[app.menu_csr]);
                                        }
                                        // The select sound plays only when the fill produced a
                                        // count.
                                        if (app.shop_buy_num_list[app.menu_csr] != 0)
                                        {
                                            snd_req_sub(app, KEY_DIR_10, 1);
                                        }
                                    }
                                }
                                else if ((app.joyCnt & _KEY_DIR_9) != 0L)
                                {
                                    // _KEY_DIR_9 held adds one unit per press, using the same cap
                                    // and price tests as the fill loop, and wraps to zero at the
                                    // cap.
                                    long num26 = 99L;
                                    int num27 = 0;
                                    int num28 = 1;
                                    if (app.shop_mode != 1)
                                    {
                                        if (app.shop_mode == 4)
                                        {

                                            num27 = sint_cmp(app, app.scr_hensu, 416, app.shop_all_price + app.shop_price_list[app.menu_csr]);
                                        }
                                        else
                                        {
                                            if (app.shop_mode == 8)
                                            {
                                                num26 = (long)kakin_item_para[app.menu_csr, 4];
                                                num28 = kakin_item_para[app.menu_csr, 3];
                                                num27 = kakin_dat_cmp(app, app.shop_all_price + app.shop_price_list[app.menu_csr]);
                                            }
                                            else
                                            {
                                                if (app.shop_mode == 0 && app.have_item_list[app.menu_csr] >= 150)
                                                {
                                                    num26 = 1L;
                                                    num27 = sint_cmp(app, app.scr_hensu, 469, app.shop_all_price + app.shop_price_list[app.menu_csr]);
                                                }
                                                else
                                                {
                                                    num27 = sint_cmp(app, app.scr_hensu, 469, app.shop_all_price + app.shop_price_list[app.menu_csr]);
                                                }
                                            }
                                        }
                                    }

                                    // Unlike the fill, this path requests the sound before knowing
                                    // whether the count changes.
                                    snd_req_sub(app, KEY_DIR_10, 1);
                                    // Example: cap 99, 97 owned, count 1 gives 97+1 < 99, so the
                                    // count becomes 2; the next press fails 97+2 < 99, so the
                                    // count returns to 0 and both prices are removed. In mode 1
                                    // num27 stays 0 and the first clause skips this test.
                                    if (app.shop_mode != 1 && num27 >= 0 && ((item_dat_tbl[(int)app.shop_item_list[app.menu_csr]][0] & 1) == 0 && (long)(get_have_item_num(app, app.shop_item_list[app.menu_csr], 0) + (int)app.shop_buy_num_list[app.menu_csr] * num28) < num26 || ((item_dat_tbl[(int)app.shop_item_list[app.menu_csr]][0] & 1) != 0 && num26 == 99L && (long)(get_have_wep_num(app) + (int)app.shop_buy_num_list[app.menu_csr]) < (long)get_now_wep_have_max(app)) || ((item_dat_tbl[(int)app.shop_item_list[app.menu_csr]][0] & 1) != 0 && num26 != 99L && (long)((int)app.shop_buy_num_list[app.menu_csr] * num28) < num26)))
                                    {
                                        app.shop_buy_num_list[app.menu_csr] += 1;
                                        app.shop_all_price += app.shop_price_list[app.menu_csr];
                                    }
                                    else
                                    {

                                        // Mode 1 keeps adding while the owned count is above the
                                        // pending count; past that the count wraps to 0.
                                        if (app.shop_mode == 1 && (long)get_have_item_num(app, app.shop_item_list[app.menu_csr], 1) > app.shop_buy_num_list[app.menu_csr])
                                        {
                                            app.shop_buy_num_list[app.menu_csr] += 1;
                                            app.shop_all_price += (int)app.shop_price_list[app.menu_csr];
                                        }
                                        else
                                        {
                                            // The total is reduced by the whole row before the
                                            // count is cleared, because the subtraction needs the
                                            // old count.
                                            app.shop_all_price -= app.shop_buy_num_list[app.menu_csr] * app.shop_price_list[app.menu_csr];
                                            app.shop_buy_num_list[app.menu_csr] = 0;
                                        }
                                    }
                                }
                                else if ((app.joyOldOffTrg & 67108864L) != 0L && app.shop_all_price != 0)
                                {
                                    //３．キーマップの「決定」を押す
                                    snd_req_sub(app, KEY_DIR_10, 1);
                                    // A release in mask 67108864 with a nonzero total opens the
                                    // yes/no step straight from the list, at state 11 or at
                                    // KEY_DIR_SC_UP in mode 1, with selAsk 0, selGrp 0 and selOdr
                                    // 1.
                                    app.shop_sel_flg = 11;
                                    if (app.shop_mode == 1)
                                    {
                                        app.shop_sel_flg = KEY_DIR_SC_UP;
                                    }
                                    app.selAsk = 0;
                                    app.selGrp = 0;
                                    app.selOdr = 1;
                                }
                            }
                            //<Ent・左ソフトキー押下>

                            if ((app.joyTrg & _KEY_DIR_SELECT) != 0L || tapSelect != 0)
                            {
                                // Select or tapSelect acts only on a non-empty list.
                                if (app.mnuMax > 0)
                                {
                                    // On the type 0 sell list, a row tap (tapSelect 1) first
                                    // leaves the selOdr row so that the row itself is handled.
                                    if (tapSelect == 1)
                                    {
                                        if (app.shop_mode == 1 && app.shop_sell_type == 0)
                                        {
                                            if (app.selOdr != 0)
                                            {
                                                app.selOdr = 0;
                                            }
                                        }
                                    }
                                    // From the selOdr row, or after a group tap, group 0 with a
                                    // positive total opens the sell confirmation at KEY_DIR_SC_UP
                                    // with option 1 highlighted.
                                    if (app.shop_mode == 1 && app.shop_sell_type == 0 && (app.selOdr != 0 || tapSelect == 10))
                                    {
                                        //売却-選択中に選択ボタンを押下
                                        //1．売却を選択
                                        if (app.selGrp == 0 && app.shop_all_price > 0)
                                        {
                                            app.shop_sel_flg = KEY_DIR_SC_UP;
                                            snd_req_sub(app, KEY_DIR_10, 1);
                                            app.selMnu = 1;
                                            sel_ctrl_init(app, 1, app.selMnu, 2);
                                        }
                                    }
                                    else if (app.shop_mode == 8 && app.selOdr != 0 && (app.selGrp == 1 && !app.tap_key_select || app.selGrp == 0 && app.tap_key_select))
                                    {
                                        // In mode 8 on the selOdr row, the group matching
                                        // tap_key_select sets bit 17592186044416 in joyTrg, so
                                        // code that reads joyTrg after this sees that bit as
                                        // triggered.
                                        app.joyTrg |= 17592186044416L;
                                    }
                                    else if ((app.shop_mode == 0 && sint_cmp(app, app.scr_hensu, 469, app.shop_price_list[app.menu_csr]) >= 0 && ((item_dat_tbl[(int)app.shop_item_list[app.menu_csr]][0] & 1) == 0 && get_have_item_num(app, app.shop_item_list[app.menu_csr], 0) < 99 || ((item_dat_tbl[(int)app.shop_item_list[app.menu_csr]][0] & 1) != 0 && get_have_wep_num(app) < get_now_wep_have_max(app) && (app.have_item_list[app.menu_csr] < 150 || (app.have_item_list[app.menu_csr] >= 150 && (app.scr_hensu[4320 + (app.have_item_list[app.menu_csr] - 150) / 3] & 1 << (app.have_item_list[app.menu_csr] - 150) % 3) == 0))))) || app.shop_mode == 1 && app.shop_price_list[app.menu_csr] >= 0)
                                    {
                                        // Mode 0 needs one unit affordable against slot 469 and
                                        // room to own it: fewer than 99 of a plain item, or, for a
                                        // bit-0 item, get_have_wep_num below get_now_wep_have_max
                                        // and, for an entry of 150 or more, its bit in the table
                                        // from scr_hensu[4320] still clear. Mode 1 needs only a
                                        // non-negative price.
                                        num = 0;
                                        // The type 0 sell list toggles a row between counts 0 and
                                        // 1 instead of opening a roll.
                                        if (app.shop_mode == 1 && app.shop_sell_type == 0)
                                        {
                                            // The parameter index comes from scr_hensu[1855 +
                                            // entry - 180] for entries of 180 or more, and
                                            // otherwise from the high byte of scr_hensu[1860 +
                                            // entry].
                                            if (app.have_item_list[app.menu_csr] >= 180)
                                            {
                                                num2 = (int)app.scr_hensu[1855 + (app.have_item_list[app.menu_csr] - 180)];
                                            }
                                            else
                                            {
                                                num2 = (int)((short)(app.scr_hensu[1860 + (int)app.have_item_list[app.menu_csr]] >> 8 & 255));
                                            }

                                            // The row toggles only when get_wep_param index 14 for
                                            // that parameter is 0; otherwise the press does
                                            // nothing.
                                            if (get_wep_param(app, (int)((short)num2), 14) == 0)
                                            {
                                                snd_req_sub(app, KEY_DIR_10, 1);
                                                if (app.shop_buy_num_list[app.menu_csr] == 0)
                                                {
                                                    app.shop_buy_num_list[app.menu_csr] = 1;
                                                    app.shop_all_price += app.shop_price_list[app.menu_csr];
                                                }
                                                else
                                                {
                                                    app.shop_buy_num_list[app.menu_csr] = 0;
                                                    app.shop_all_price -= app.shop_price_list[app.menu_csr];
                                                }
                                            }

                                        }
                                        else
                                        {
                                            // Opens the quantity roll with a count of 1, a total
                                            // of one price and option 1 highlighted.
                                            snd_req_sub(app, KEY_DIR_10, 1);
                                            app.shop_buy_num_list[app.menu_csr] = 1;
                                            app.shop_all_price = app.shop_price_list[app.menu_csr];
                                            app.selMnu = 1;
                                            sel_ctrl_init(app, 1, app.selMnu, 2);
                                            if (app.shop_mode == 0)
                                            {
                                                // Mode 0 counts how many units fit, stopping at the
                                                // first one that is unaffordable or would break a
                                                // cap. An entry of 150 or more stays at 1 because
                                                // num already starts at 1.
                                                app.shop_sel_flg = 1;
                                                num14 = app.shop_all_price;
                                                num = (int)app.shop_buy_num_list[app.menu_csr];
                                                while (sint_cmp(app, app.scr_hensu, 469, num14 + app.shop_price_list[app.menu_csr]) >= 0 && (app.have_item_list[app.menu_csr] < 150 || num == 0) && ((item_dat_tbl[(int)app.shop_item_list[app.menu_csr]][0] & 1) == 0 && get_have_item_num(app, app.shop_item_list[app.menu_csr], 0) + num < 99 || ((item_dat_tbl[(int)app.shop_item_list[app.menu_csr]][0] & 1) != 0 && get_have_wep_num(app) + num < get_now_wep_have_max(app))))
                                                {
                                                    num++;
                                                    num14 += app.shop_price_list[app.menu_csr];
                                                }
                                                app.have_item_list_max2 = (short)num;
                                            }
                                            else if (app.shop_mode == 1)
                                            {
                                                // Mode 1 offers up to the owned count at state 2.
                                                app.shop_sel_flg = 2;
                                                app.have_item_list_max2 = (short)get_have_item_num(app, app.shop_item_list[app.menu_csr], 1);
                                            }
                                            // have_item_list2 becomes 1 up to have_item_list_max2;
                                            // these are the values the roll shows and the quantity
                                            // step reads back.
                                            num = 0 ;
                                            while ((short)num < app.have_item_list_max2)
                                            {
                                                app.have_item_list2[num] = (short)(num + 1);
                                                num++;
                                            }
                                            app.itemIdxSta = 0;
                                            app.itemIdx = 0;
                                            // itemIdx and itemIdxSta are reset before the roll is
                                            // rebuilt, so the quantity step first reads
                                            // have_item_list2[0], which is 1.
                                            dram_roll_init(2, 1, 300, 232, app.have_item_list2, null, null, 300, KEY_DIR_26, (int)app.have_item_list_max2, 5, -2, 2);
                                        }
                                    }
                                    else if (app.shop_mode == 1 && app.shop_price_list[app.menu_csr] < 0)
                                    {
                                        // A row priced -1 plays the select sound and opens the
                                        // dialog; dialogFlg 3 stops all shop input until dialogFlg
                                        // is 0 again.
                                        snd_req_sub(app, KEY_DIR_10, 1);
                                        app.dialogFlg = 3;
                                        if (japan)
                                        {
                                            dialog(app, "このアイテムは売却できません！");
                                        }
                                        else
                                        {
                                            dialog(app, "Cannot sell!");
                                        }
                                    }
                                    else if (app.shop_mode == 4 && sint_get(app, app.scr_hensu, 416) >= app.shop_price_list[app.menu_csr] && get_have_item_num(app, app.shop_item_list[app.menu_csr], 0) < 99)
                                    {
                                        // Mode 4 compares sint_get on slot 416 directly. Example:
                                        // 500 in slot 416, price 120 and none owned: count 1
                                        // (total 120), then 240, 360 and 480 all fit, and 600 does
                                        // not, so the roll offers 1 to 4.
                                        num = 0;
                                        app.shop_sel_flg = 4;
                                        snd_req_sub(app, KEY_DIR_10, 1);
                                        app.selMnu = 1;
                                        sel_ctrl_init(app, 1, app.selMnu, 2);
                                        app.shop_buy_num_list[app.menu_csr] = 1;
                                        app.shop_all_price = app.shop_price_list[app.menu_csr];
                                        num14 = app.shop_all_price;
                                        num = (int)app.shop_buy_num_list[app.menu_csr];
                                        // A bit-0 item is limited by get_have_wep_num against
                                        // get_now_wep_have_max instead of the 99 cap.
                                        while (sint_get(app, app.scr_hensu, 416) >= num14 + app.shop_price_list[app.menu_csr] && ((item_dat_tbl[(int)app.shop_item_list[app.menu_csr]][0] & 1) == 0 && get_have_item_num(app, app.shop_item_list[app.menu_csr], 0) + num < 99 || ((item_dat_tbl[(int)app.shop_item_list[app.menu_csr]][0] & 1) != 0 && get_have_wep_num(app) + num < get_now_wep_have_max(app))))
                                        {
                                            num++;
                                            num14 += app.shop_price_list[app.menu_csr];
                                        }
                                        app.have_item_list_max2 = (short)num;
                                        num = 0;
                                        while ((short)num < app.have_item_list_max2)
                                        {
                                            app.have_item_list2[num] = (short)(num + 1);
                                            num++;
                                        }
                                        app.itemIdxSta = 0;
                                        app.itemIdx = 0;
                                        dram_roll_init(2, 1, 300, 232, app.have_item_list2, null, null, 300, KEY_DIR_26, (int)app.have_item_list_max2, 5, -2, 2);
                                    }
                                    else if (app.shop_mode == 8 && kakin_dat_get(app) >= app.shop_price_list[app.menu_csr] && get_have_item_num(app, app.shop_item_list[app.menu_csr], 0) < kakin_item_para[app.menu_csr, 4])
                                    {
                                        // Mode 8 proceeds only if scr_hensu[371] is nonzero or
                                        // menu_csr is below the row count of kakin_item_para; the
                                        // roll starts at num16 units for one price.
                                        if (app.scr_hensu[371] != 0 || app.menu_csr < kakin_item_para.GetLength(0))
                                        {
                                            app.shop_sel_flg = 8;
                                            snd_req_sub(app, KEY_DIR_10, 1);
                                            app.selMnu = 1;
                                            sel_ctrl_init(app, 1, (int)app.selMnu, 2);
                                            app.shop_buy_num_list[app.menu_csr] = (short)num16;
                                            app.shop_all_price = app.shop_price_list[app.menu_csr];
                                            num14 = app.shop_all_price;
                                            num = (int)app.shop_buy_num_list[app.menu_csr];
                                            // Each pass adds num16 units and one price. Example:
                                            // num16 10, cap 50, none owned and everything
                                            // affordable: num goes 10, 20, 30, 40, 50 and stops
                                            // because 50 is not below 50.
                                            while (kakin_dat_cmp(app, num14 + app.shop_price_list[app.menu_csr]) >= 0 && (long)(get_have_item_num(app, app.shop_item_list[app.menu_csr], 0) + num) < (long)kakin_item_para[app.menu_csr, 4])
                                            {
                                                num += num16;
                                                num14 += app.shop_price_list[app.menu_csr];
                                            }
                                            // In that example have_item_list_max2 is 50/10 = 5 and
                                            // the roll shows 10 to 50, which the quantity step
                                            // converts back to one price per 10 units.
                                            app.have_item_list_max2 = (short)(num / num16);
                                            num = 0;
                                            while ((short)num < app.have_item_list_max2)
                                            {
                                                app.have_item_list2[num] = (short)((num + 1) * num16);
                                                num++;
                                            }
                                            app.itemIdxSta = 0;
                                            app.itemIdx = 0;
                                            dram_roll_init(2, 1, 300, 232, app.have_item_list2, null, null, 300, KEY_DIR_26, (int)app.have_item_list_max2, 5, -2, 2);
                                        }
                                    }
                                }
                            }
                            else if (app.shop_mode == 1 && app.shop_sell_type == 0 && app.selOdr != 0)
                            {
                                //<右・左キー押下>
                                if ((app.joyCnt & 128L) != 0L)
                                {
                                    //売却-出力順選択カーソルの移動（左）
                                    if (app.selGrp > 0)
                                    {
                                        // Type 0 sell list on the selOdr row: bits 128 and 64 move
                                        // selGrp, while bits 1 and 8 leave the row and play the
                                        // cursor sound.
                                        app.selGrp -= 1;
                                        snd_req_sub(app, KEY_DIR_9, 1);
                                    }

                                }
                                else if ((app.joyCnt & 64L) != 0L)
                                {
                                    //売却-出力順選択カーソルの移動（右）
                                    if (app.selGrp < 0)
                                    {
                                        app.selGrp += 1;
                                        snd_req_sub(app, KEY_DIR_9, 1);
                                    }

                                }
                                else if ((app.joyCnt & 1L) != 0L)
                                {
                                    app.selOdr = 0;
                                    snd_req_sub(app, KEY_DIR_9, 1);
                                    // Leaving with bit 1 puts the cursor at start + pageRows - 2
                                    // and steps back by two past the list end, which keeps the
                                    // same parity. Example: start 6 and pageRows 6 give 10; with 9
                                    // entries it becomes 8.
                                    app.menu_csr = (int)(app.menu_idx_start + (short)pageRows - 2);
                                    while (app.menu_csr >= (int)app.mnuMax)
                                    {
                                        app.menu_csr -= 2;
                                    }
                                }
                                else if ((app.joyCnt & 8L) != 0L)
                                {
                                    // Leaving with bit 8 puts the cursor on the first entry of the
                                    // page.
                                    app.selOdr = 0;
                                    snd_req_sub(app, KEY_DIR_9, 1);
                                    app.menu_csr = app.menu_idx_start;
                                }

                            }
                            else
                            {
                                // Mode 8 on the selOdr row handles bit 128 like the sell list, and
                                // bits 1 and 8 leave the row in the same way.
                                if (app.shop_mode == 8 && app.selOdr != 0)
                                {
                                    //<右・左キー押下>
                                    if ((app.joyCnt & 128L) != 0L)
                                    {
                                        if (app.selGrp > 0)
                                        {
                                            app.selGrp -= 1;
                                            snd_req_sub(app, KEY_DIR_9, 1);
                                        }

                                    }
                                    else if ((app.joyCnt & 64L) != 0L)
                                    {
                                    }
                                    else if ((app.joyCnt & 1L) != 0L)
                                    {
                                        // Same jump as the sell list: start + pageRows - 2, pulled
                                        // back by two until it is inside the list.
                                        app.selOdr = 0;
                                        snd_req_sub(app, KEY_DIR_9, 1);
                                        app.menu_csr = (int)(app.menu_idx_start + (short)pageRows - 2);
                                        while (app.menu_csr >= (int)app.mnuMax)
                                        {
                                            app.menu_csr -= 2;
                                        }
                                    }
                                    else if ((app.joyCnt & 8L) != 0L)
                                    {
                                        app.selOdr = 0;
                                        snd_req_sub(app, KEY_DIR_9, 1);
                                        app.menu_csr = app.menu_idx_start;
                                    }

                                }
                                else if (app.selOdr != 0)
                                {
                                    //＜アップ・ダウン押下＞
                                    if ((app.joyCnt & 1L) != 0L)
                                    {
                                        //売却-出力順選択カーソルの移動（上）
                                        app.selOdr = 0;
                                        // Any other mode on the selOdr row only leaves it, with
                                        // bit 1 to the lower part of the page and bit 8 to the
                                        // page start.
                                        snd_req_sub(app, KEY_DIR_9, 1);
                                        app.menu_csr = (int)(app.menu_idx_start + (short)pageRows - 2);
                                        while (app.menu_csr >= (int)app.mnuMax)
                                        {
                                            app.menu_csr -= 2;
                                        }
                                    }
                                    else if ((app.joyCnt & 8L) != 0L)
                                    {
                                        //売却-出力順選択カーソルの移動（下）
                                        app.selOdr = 0;
                                        // menu_idx_start is the first entry of the page, so the
                                        // cursor lands on the first row.
                                        snd_req_sub(app, KEY_DIR_9, 1);
                                        app.menu_csr = app.menu_idx_start;
                                    }


                                }
                                else
                                {
                                    //カーソル移動（タップしない）
                                    oldCsr = app.menu_csr;
                                    // item_csr_ctrl3 moves menu_csr and may move menu_idx_start
                                    // through ref. It is given 3 under the same condition that set
                                    // pageRows to 6, and 4 otherwise.
                                    if (app.shop_mode == 1 && app.shop_sell_type == 0 || (app.shop_mode == 0 && app.scr_hensu[464] == 1))
                                    {
                                        item_csr_ctrl3(app, 3, (int)app.mnuMax, 2, ref app.menu_csr, ref app.menu_idx_start);
                                    }
                                    else
                                    {

                                        item_csr_ctrl3(app, 4, (int)app.mnuMax, 2, ref app.menu_csr, ref app.menu_idx_start);
                                    }
                                    if (app.shop_mode == 1 && app.shop_sell_type == 0)
                                    {
                                        // If the cursor stayed put while bit 1 or 8 of joyCnt was
                                        // held, focus passes to the selOdr row with selGrp 0 and
                                        // the cursor kept where it was.
                                        if (app.mnuMax > 0 && (app.joyCnt & 9L) != 0L && oldCsr == app.menu_csr)
                                        {
                                            if (oldCsr == app.menu_csr)
                                            {
                                                snd_req_sub(app, KEY_DIR_9, 1);
                                            }
                                            app.selOdr = 1;
                                            app.selGrp = 0;
                                            app.menu_csr = oldCsr;
                                        }
                                    }
                                    else
                                    {
                                        // Key-driven lists in mode 8 and in the other modes move
                                        // to the selOdr row under the same condition.
                                        if (!app.tap_key_select)
                                        {
                                            if (app.shop_mode == 8)
                                            {
                                                if (app.mnuMax > 0 && (app.joyCnt & 9L) != 0L && oldCsr == app.menu_csr && !app.tap_key_select)
                                                {
                                                    if (oldCsr == app.menu_csr)
                                                    {
                                                        snd_req_sub(app, KEY_DIR_9, 1);
                                                    }
                                                    app.selOdr = 1;
                                                    app.selGrp = 0;
                                                    app.menu_csr = oldCsr;
                                                }
                                            }
                                            else
                                            {
                                                if (app.mnuMax > 0 && (app.joyCnt & 9L) != 0L && oldCsr == app.menu_csr)
                                                {
                                                    if (oldCsr == app.menu_csr)
                                                    {
                                                        snd_req_sub(app, KEY_DIR_9, 1);
                                                    }
                                                    app.selOdr = 1;
                                                    app.selGrp = 0;
                                                    app.menu_csr = oldCsr;
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // Touch-driven lists instead wrap within the page when
                                            // the cursor could not move.
                                            if (oldCsr == app.menu_csr && app.mnuMax > 0)
                                            {
                                                // Example: pageRows 8, start 8, cursor 9: bit 1
                                                // gives 15, or 13 with 14 entries.
                                                if ((app.joyCnt & 1L) != 0L)
                                                {
                                                    snd_req_sub(app, KEY_DIR_9, 1);
                                                    app.menu_csr = (int)(app.menu_csr + (short)pageRows - 2);
                                                    while (app.menu_csr >= (int)app.mnuMax)
                                                    {
                                                        app.menu_csr -= 2;
                                                    }
                                                }
                                                else if ((app.joyCnt & 8L) != 0L)
                                                {
                                                    // Bit 8 returns to the page start plus menu_csr % 2.
                                                    // Example: cursor 15 with start 8 gives 9.
                                                    snd_req_sub(app, KEY_DIR_9, 1);
                                                    app.menu_csr = (int)(app.menu_idx_start + (short)(app.menu_csr % 2));
                                                }
                                            }
                                        }
                                    }
                                }
                            }

                        }
                        // After input, menu_flick_ctrl may scroll menu_idx_start through ref; num
                        // keeps the old start so the cursor can follow.
                        num = app.menu_idx_start;
                        flick = menu_flick_ctrl(app, ref app.menu_idx_start, pageRows);
                        if (flick != 0)
                        {
                            // A pending jump, meaning a non-negative menu_flick_jump_idx, sets
                            // both start and cursor to it, lets menu_flick_jump_csr override the
                            // cursor, and resets both back to -1 so the jump is applied once.
                            if (app.menu_flick_jump_idx >= 0)
                            {
                                app.menu_csr = app.menu_idx_start = app.menu_flick_jump_idx;
                                if (app.menu_flick_jump_csr >= 0)
                                {
                                    app.menu_csr = app.menu_flick_jump_csr;
                                }
                                app.menu_flick_jump_idx = -1;
                                app.menu_flick_jump_csr = -1;
                            }
                            else
                            {
                                // Otherwise the cursor moves by the same distance as the start.
                                // Example: start 0 to 8 with cursor 3 gives 11.
                                app.menu_csr += app.menu_idx_start - num;
                            }
                            // The cursor is then held at the last entry. Example: 11 with 10
                            // entries becomes 9.
                            if (app.menu_csr >= app.mnuMax)
                            {
                                app.menu_csr = app.mnuMax - 1;
                            }
                        }
                    }
                }

            }

        }
    }

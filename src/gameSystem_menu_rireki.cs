/*
 * Runs two menu screens. The first is a goal-history screen that shows 28 goals on 7 pages of 4
 * and pays out up to three staged rewards per goal. The second is a bond-area screen that unlocks
 * areas and assigns them to a team. On the history screen, rireki_hen_dat_get reads a goal's
 * current value and quest_clear_dankai_get turns it into a reached stage. A claim first queues an
 * effect, and the reward is paid on a later frame once req_efe_idx is back to 0;
 * rireki_trophy_housyuu_add then advances the claimed count. The claimed count per goal lives in
 * scr_hensu at trophy_housyuu_hen_get(idx), and once-per-all-saves flags live in sys_save;
 * rireki_trophy_housyuu_init brings the two into line.
 */
using System;
using UnityEngine;

public partial class gameSystem {
    //[3 + goal] {label size %, label y offset, then (threshold, label pattern) per reward stage}; rows 0..2 alike
    private int[][] gauge_memori_tbl = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Repeat(new int[] { 100, 0, 1, 194, 5, 194, 10, 194 }, 3 + 28));
    //[goal] {source slot, read mode, 99 = sys_save, shown maximum}: every goal counts the cleared quests (60)
    private int[][] rireki_hen_tbl = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Repeat(new int[] { 60, 0, 0, 0 }, 28));
    /// <summary>
    /// Indexed by goal * 3 + stage. The claim and draw code treat 245 as tickets: they are paid
    /// through AddTicket and counted with 枚 rather than 個.
    /// </summary>
    private int[] trophy_housyuu_tbl = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Repeat(245, 28 * 3));	//どの報酬もギフトチケット
    /// <summary>
    /// Flat table of two shorts per (goal, stage), found at (goal * 3 + stage) * 2. The first is
    /// the reward count; the second is a sys_save slot whose flag limits the reward to once across
    /// all saves, with 0 meaning no such limit. For example, goal 2 stage 1 uses entries 14 and 15.
    /// </summary>
    private short[] trophy_housyuu_num_tbl = make_trophy_housyuu_num_tbl( 28 );
    //[絆エリア番号] {解放に使うプレート (アイテム242) の数, 星の数}
    private short[][] jinkei_data_tbl = {
        new short[] { 1, 1 }, new short[] { 1, 1 }, new short[] { 1, 1 }, new short[] { 1, 1 },
    };
    //[目標] 履歴画面の目標名 (rireki_hen_tbl と同じ 28 行、どれもクエストのクリア数)
    string[] rireki_str_tbl = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Repeat("クエストをクリアする", 28));
    /// <summary>
    /// English goal names; when not japan, the draw code takes its row count from this array's
    /// Length, so it must stay as long as rireki_str_tbl.
    /// </summary>
    string[] e_rireki_str_tbl = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Repeat("Clear quests", 28));
    //[絆エリア番号] 名前 (scr_hensu[4675 + 組 * 3 + キャラ] と btl_jinkei_type もこの番号)
    string[] jinkei_name_list = { "絆エリア1", "絆エリア2", "絆エリア3", "絆エリア4" };
    /// <summary>
    /// English area names, indexed the same way as jinkei_name_list and the rows of
    /// jinkei_data_tbl.
    /// </summary>
    string[] e_jinkei_name_list = { "Bond Area 1", "Bond Area 2", "Bond Area 3", "Bond Area 4" };

    /// <summary>
    /// Per-frame input handler for the history screen. It runs in one of two modes: paying out a
    /// reward whose effect was queued by an earlier claim, or handling page flicks, row selection
    /// and claim presses.
    /// </summary>
    private void menu_rireki_ctrl(GameLib app) {
        int result;
        int tapSelect = 0;
        int pageMax = 7;
        // farm_efe_set is raised by a claim press below. Payout happens on the first frame where
        // req_efe_idx is 0 again, so the reward lands after the queued effect rather than on the
        // press itself.
        if (app.farm_efe_set != 0) {
            if (this.req_efe_idx == 0) {
                string rewardName;
                // Goal index from page and row; for example, selGrp 2 and selOpt 1 give goal 9.
                // The current claimed count is the stage being paid, so with 1 claimed, this reads
                // trophy entry 28 and count entries 56 and 57.
                int idx = app.selGrp * 4 + app.selOpt;
                // A non-zero once-flag slot means this reward counts across all saves, so the
                // dialog gets a subtitle saying so.
                if (this.trophy_housyuu_num_tbl[(idx * 3 + app.scr_hensu[trophy_housyuu_hen_get(idx)]) * 2 + 1] != 0) {
                    if (japan) {
                        app.diaSubStr = "※この報酬は全セーブデータで１度だけ受け取れます";
                    } else {
                        app.diaSubStr = "※This reward can only be received once for all save data.";
                    }
                }
                if (japan){
                    rewardName = item_nam_tbl[this.trophy_housyuu_tbl[idx * 3 + app.scr_hensu[trophy_housyuu_hen_get(idx)]]];
                } else {
                    rewardName = e_item_nam_tbl[this.trophy_housyuu_tbl[idx * 3 + app.scr_hensu[trophy_housyuu_hen_get(idx)]]];
                }
                // The count goes into item_chk_cnt, which the payout calls below rely on. A suffix
                // is added to the name only when the count is not 1.
                app.item_chk_cnt = this.trophy_housyuu_num_tbl[(idx * 3 + app.scr_hensu[trophy_housyuu_hen_get(idx)]) * 2];
                if (app.item_chk_cnt != 1) {
                    if (japan){
                        if (this.trophy_housyuu_tbl[idx * 3 + app.scr_hensu[trophy_housyuu_hen_get(idx)]] == 245) {
                            rewardName = rewardName + this.get_str_large_num(app, app.item_chk_cnt, 1) + "枚";
                        } else {
                            rewardName = rewardName + this.get_str_large_num(app, app.item_chk_cnt, 1) + "個";
                        }
                    } else {
                        if (this.trophy_housyuu_tbl[idx * 3 + app.scr_hensu[trophy_housyuu_hen_get(idx)]] == 245) {
                            rewardName = rewardName + " " + this.get_str_large_num(app, app.item_chk_cnt, 1);
                        } else {
                            rewardName = rewardName + " " + this.get_str_large_num(app, app.item_chk_cnt, 1);
                        }
                    }
                }
                if (japan){
                    this.dialog(app, rewardName + "　を報酬として受け取った！");
                } else {
                    this.dialog(app, rewardName + " received as a reward!");
                }
                // Three payout paths: 245 adds tickets, 247 goes through kakin_dat_add, and any
                // other item goes through item_chk.
                if (this.trophy_housyuu_tbl[idx * 3 + app.scr_hensu[trophy_housyuu_hen_get(idx)]] == 245) {
                    this.AddTicket(app, app.item_chk_cnt);
                    // After adding, the GetTicket total is passed to item_dat_set2 for item 245.
                    this.item_dat_set2(app, 245, this.GetTicket(app));
                } else if (this.trophy_housyuu_tbl[idx * 3 + app.scr_hensu[trophy_housyuu_hen_get(idx)]] == 247) {
                    this.kakin_dat_add(app, app.item_chk_cnt, 1);
                } else {
                    this.item_chk(app, this.trophy_housyuu_tbl[idx * 3 + app.scr_hensu[trophy_housyuu_hen_get(idx)]], 1);
                }
                // Must come after every lookup above, because they all use the claimed count from
                // before this call advances it.
                this.rireki_trophy_housyuu_add(app, idx);
                // Resets item_chk_cnt to 1 and clears farm_efe_set so that this payout runs only
                // once.
                app.item_chk_cnt = 1;
                app.farm_efe_set = 0;
            }
        } else {
            int stepNum;
            // menu_flick_chk returns 0 when no flick is in progress, and 2 or 3 to wrap to the
            // first or last page.
            result = this.menu_flick_chk(app, app.selGrp, pageMax - 1);
            if (result == 0) {
                // A tap on the page indicator returns the page number plus 1. Tapping the current
                // page only resets the indicator's touch state.
                result = this.page_window_touch_ctrl(app, 480, 534, KEY_DIR_8, KEY_DIR_22, pageMax, app.selGrp);
                if (result > 0) {
                    if (result - 1 != app.selGrp) {
                        this.snd_req_sub(app, KEY_DIR_10, 1);
                        this.menu_flick_set(app, result - 1, app.selGrp, 1, 0);
                    } else {
                        this.page_window_touch_init(app);
                    }
                }
            } else if (result == 2) {
                this.menu_flick_set(app, 0, app.selGrp, 1, 1);
            } else if (result == 3) {
                this.menu_flick_set(app, pageMax - 1, app.selGrp, 1, 1);
            }
            if (result == 0) {
                // Touch rows are read only while none of the cursor and page bits in 1225 are
                // held. These are the 1, 8, 64 and 128 bits that the branches below use.
                if ((app.joyCnt & 1225L) == 0L) {
                    if ((app.joyTrg & 2031616L) != 0L) {
                        // A press moves the cursor with a sound, a release on a row selects it by
                        // setting tapSelect, and a hold only moves the cursor silently.
                        stepNum = this.get_sc_key_idx(app.joyTrg & 2031616L) - 2;
                        if (app.selOpt != stepNum) {
                            app.selOpt = stepNum;
                            this.snd_req_sub(app, KEY_DIR_9, 1);
                        }
                    } else if ((app.joyOldOffTrg & 65011712L) != 0L) {
                        app.selOpt = this.get_sc_key_idx(app.joyOldOffTrg & 65011712L) - 7;
                        tapSelect = 1;
                    } else if ((app.joy & 65011712L) != 0L) {
                        stepNum = this.get_sc_key_idx(app.joy & 65011712L) - 7;
                        if (app.selOpt != stepNum) {
                            app.selOpt = stepNum;
                        }
                    }
                }
                if ((app.joyTrg & _KEY_DIR_SELECT) != 0L || tapSelect != 0) {
                    this.snd_req_sub(app, KEY_DIR_10, 1);
                    long questValue = this.rireki_hen_dat_get(app, app.selGrp * 4 + app.selOpt);
                    // The stage can exceed the claimed count only when at least one reward is
                    // waiting, so this comparison decides between claiming and an explanatory
                    // dialog.
                    stepNum = this.quest_clear_dankai_get(app, app.selGrp * 4 + app.selOpt, questValue);
                    if (app.scr_hensu[trophy_housyuu_hen_get(app.selGrp * 4 + app.selOpt)] < stepNum) {
                        // The effect pattern depends on the reward being claimed: 0, 1 or 2
                        // claimed gives 109, 110 or 111. The claimed count is below the stage,
                        // which is at most 3, so the index stays in range.
                        int[] effectPtn = new int[]{109, 110, 111};
                        this.draw_2d_req_init(app);
                        this.draw_2d_req(app, effectPtn[app.scr_hensu[trophy_housyuu_hen_get(app.selGrp * 4 + app.selOpt)]], this.screen_ofx + 466, this.screen_ofy + 320, 0, 1);
                        this.req_efe_idx++;
                        app.farm_efe_set = 1;
                    } else {
                        app.dialogFlg = 2;
                        if (japan){
                            // A claimed count of 3 means every reward has been received. Otherwise
                            // the stage equals the claimed count, meaning the next threshold has
                            // not been reached.
                            if (app.scr_hensu[trophy_housyuu_hen_get(app.selGrp * 4 + app.selOpt)] == 3) {
                                this.dialog(app, "既に全ての報酬を受け取っている項目です。");
                            } else {//クリアしてない
                                this.dialog(app, "まだ報酬条件に達していません。");
                            }
                        } else {
                            if (app.scr_hensu[trophy_housyuu_hen_get(app.selGrp * 4 + app.selOpt)] == 3) {
                                this.dialog(app, "All rewards for this category have been received!");
                            } else {//クリアしてない
                                this.dialog(app, "Not yet met the conditions for this reward!");
                            }
                        }
                    }
                } else if ((app.joyCnt & 128L) != 0L || (app.joyTrg & _KEY_DIR_SC_UP) != 0L) {
                    this.snd_req_sub(app, KEY_DIR_9, 1);
                    // Away from the first page, this starts a slide by setting menu_pos_spd_x. On
                    // the first page it wraps to the last page through menu_flick_set instead.
                    if (app.selGrp > 0) {
                        app.menu_pos_add_x = 0;
                        app.menu_pos_spd_x = 1;
                    } else {
                        this.menu_flick_set(app, pageMax - 1, app.selGrp, 1, 1);
                    }
                } else if ((app.joyCnt & 64L) != 0L || (app.joyTrg & _KEY_DIR_SC_DN) != 0L) {
                    this.snd_req_sub(app, KEY_DIR_9, 1);
                    if (app.selGrp < pageMax - 1) {
                        app.menu_pos_add_x = 0;
                        app.menu_pos_spd_x = -1;
                    } else {
                        this.menu_flick_set(app, 0, app.selGrp, 1, 1);
                    }
                } else if ((app.joyCnt & 1L) != 0L) {
                    this.snd_req_sub(app, KEY_DIR_9, 1);
                    // The row cursor wraps within 0..3; for example, moving left from row 0 lands
                    // on row 3.
                    app.selOpt--;
                    if (app.selOpt < 0) {
                        app.selOpt = 3;
                    }
                } else if ((app.joyCnt & 8L) != 0L) {
                    this.snd_req_sub(app, KEY_DIR_9, 1);
                    app.selOpt++;
                    if (app.selOpt >= 4) {
                        app.selOpt = 0;
                    }
                } else {
                    // With no menu key active, input falls through to gpg_key_ctrl.
                    this.gpg_key_ctrl(app);
                }
            }
            // Advances the page slide. A pending jump index, set when a flick wraps, overrides
            // selGrp once the slide reports a result, and is then cleared to -1.
            result = this.menu_flick_ctrl(app, ref app.selGrp, 1);
            if (result != 0 && app.menu_flick_jump_idx >= 0) {
                app.selGrp = app.menu_flick_jump_idx;
                app.menu_flick_jump_idx = -1;
            }
        }
    }

    /// <summary>
    /// Advances the claimed count for goal idx by at least one. It sets and saves the once-flag of
    /// each reward it passes, and keeps going through following rewards whose once-flag is already
    /// set. Example: with a claimed count of 0, stage 1 already flagged and stage 2 having no flag
    /// slot, it flags stage 0, steps to 1, re-flags stage 1, steps to 2 and stops, leaving 2.
    /// </summary>
    private void rireki_trophy_housyuu_add(GameLib app, int idx) {
        int step;
        int henIdx = trophy_housyuu_hen_get(idx);
        for (step = app.scr_hensu[henIdx]; step < 3; ++step) {
            if (this.trophy_housyuu_num_tbl[(idx * 3 + app.scr_hensu[henIdx]) * 2 + 1] != 0) {
                app.sys_save[this.trophy_housyuu_num_tbl[(idx * 3 + app.scr_hensu[henIdx]) * 2 + 1]] = 1;
                // Writes sys_save whenever a once-flag changes, so the flag outlives this save
                // slot.
                this.data_idx_save(app, app.sys_save, 0, 0, 356);
            }
            app.scr_hensu[henIdx]++;
            // Stops at 3, or when the next reward has no once-flag, or when the next reward's flag
            // is not yet set.
            if (app.scr_hensu[henIdx] >= 3 || this.trophy_housyuu_num_tbl[(idx * 3 + app.scr_hensu[henIdx]) * 2 + 1] == 0 || app.sys_save[this.trophy_housyuu_num_tbl[(idx * 3 + app.scr_hensu[henIdx]) * 2 + 1]] == 0) break;
        }
    }

    /// <summary>
    /// Brings each goal's claimed count up to date with the once-flags. Counting from the current
    /// claimed count, every following reward whose flag is already set in sys_save is treated as
    /// claimed; the loop stops at the first reward that has no flag slot or an unset flag.
    /// </summary>
    private void rireki_trophy_housyuu_init(GameLib app) {
        for (int i = 0; i < KEY_DIR_11; ++i) {
            for (int j = app.scr_hensu[trophy_housyuu_hen_get(i)]; j < 3; ++j) {
                if (this.trophy_housyuu_num_tbl[(i * 3 + j) * 2 + 1] == 0 || app.sys_save[this.trophy_housyuu_num_tbl[(i * 3 + j) * 2 + 1]] == 0) break;
                app.scr_hensu[trophy_housyuu_hen_get(i)]++;
            }
        }
    }

    /// <summary>
    /// Returns a goal's current value according to its rireki_hen_tbl row. Slots 60 and 61 read the
    /// two quest-clear counters, and a 99 in column 2 reads sys_save. Otherwise column 1 picks how
    /// scr_hensu is read: 0 reads it plainly, 1 goes through sint_get, 2 adds 1, and anything else
    /// passes three consecutive slots to sint_get2. Every row in the table above takes the first
    /// branch.
    /// </summary>
    private long rireki_hen_dat_get(GameLib app, int idx) {
        long value;
        if (this.rireki_hen_tbl[idx][0] == 60) {
            value = app.quest_clear_num;
        } else if (this.rireki_hen_tbl[idx][0] == 61) {
            value = app.quest_clear_num2;
        } else if (this.rireki_hen_tbl[idx][2] == 99) {
            value = app.sys_save[this.rireki_hen_tbl[idx][0]];
        } else if (this.rireki_hen_tbl[idx][1] == 0) {
            value = app.scr_hensu[this.rireki_hen_tbl[idx][0]];
        } else if (this.rireki_hen_tbl[idx][1] == 1) {
            value = this.sint_get(app, app.scr_hensu, this.rireki_hen_tbl[idx][0]);
        } else if (this.rireki_hen_tbl[idx][1] == 2) {
            value = app.scr_hensu[this.rireki_hen_tbl[idx][0]] + 1;
        } else {
            value = this.sint_get2(app, app.scr_hensu, this.rireki_hen_tbl[idx][0], this.rireki_hen_tbl[idx][0] + 1, this.rireki_hen_tbl[idx][0] + 2);
        }
        return value;
    }

    /// <summary>
    /// Draws the history screen: the frame, the page indicator, four goal rows per page with gauges
    /// and claim buttons, and the details of the selected row's rewards. It also registers the
    /// touch areas that menu_rireki_ctrl reads.
    /// </summary>
    private void menu_rireki_draw(GameLib app) {
        int row;
        int stage;
        int rowCount;
        int pass;
        int baseIdx;
        int reward;
        int strCount = this.rireki_str_tbl.Length;
        int alpha;
        int gaugeFlag;
        int windowFlag;
        int baseX;
        int baseY;
        int offsetX;
        int offsetY;
        int x;
        int y;
        int passCount = 1;
        int group;
        int dir = 1;
        int stageMax;
        int scale;
        long value = 0L;
        string text;
        if (!japan) {
            strCount = this.e_rireki_str_tbl.Length;
        }
        this.window_draw(app, 0, 0, 960, 572, 1, 2, 100, 100);
        this.window_draw(app, KEY_DIR_2, 8, 928, 92, KEY_DIR_18, 0, 100, 100);
        if (app.menu_flick_jump_idx >= 0) {
            // While a wrap jump is pending, the indicator shows the target page rather than the
            // page being left.
            this.page_window_draw(app, 480, 534, KEY_DIR_8, KEY_DIR_22, 7, app.menu_flick_jump_idx, 0, 960);
        } else {
            this.page_window_draw(app, 480, 534, KEY_DIR_8, KEY_DIR_22, 7, app.selGrp, app.menu_pos_add_x, 960);
        }
        this.__setColor(app, 0xFFFFFF);
        if (japan) {
            this.drawString_sub(app, "条件突破で報酬が獲得できます。", 480, KEY_DIR_6, 1);
        } else {
            this.drawString_sub(app, "Rewards can be earned for meeting conditions.", 480, KEY_DIR_6, 1);
        }
        offsetX = baseX = 0;
        offsetY = baseY = 0;
        this.drag_area_set(0, -this.screen_ofx, 100, this.screen_width, 472, 0, 0, 0, 0, 0, 0, 0, 0);
        // During a page slide, both the page being left and the page coming in are drawn. Pending
        // requests are flushed and the 2D transform is shifted first, and baseY is moved to match,
        // so row positions stay unchanged.
        if (app.menu_pos_add_x != 0) {
            this.req_flush(1);
            this.g2d_req_init(this.layer_zoom[this.cam_layer], baseX, baseY - this.screen_ofy * 2, 960f, 640f, 480f, 320f);
            baseY -= this.screen_ofy * 2;
            passCount = 2;
        }
        this.setClipPush();
        this.setClip(4, 0, 952, 640);
        group = app.selGrp;
        for (pass = 0; pass < passCount; ++pass) {
            offsetX = baseX + app.menu_pos_add_x;
            // A positive slide offset means the earlier page enters from the left. The second pass
            // then draws group - 1, placed 960 to the left.
            if (pass != 0 && app.menu_pos_add_x > 0) {
                dir = -1;
            }
            if (app.menu_flick_jump_idx >= 0 && pass > 0) {
                group = app.menu_flick_jump_idx;
            } else {
                group = group + pass * dir;
            }
            offsetX = offsetX + 960 * (pass * dir);
            offsetY = baseY;
            baseIdx = 4 * group;
            rowCount = 4;
            // Trims the last page to the rows that exist; for example, 26 names would leave 2 rows
            // on page 6. With 28 names, every page has 4 rows.
            if (baseIdx + rowCount > strCount) {
                rowCount = strCount % 4;
            }
            for (row = 0; row < rowCount; ++row) {
                x = 72 + (offsetX - baseX);
                y = 116 + row * 104 + (offsetY - baseY);
                value = this.rireki_hen_dat_get(app, baseIdx + row);
                stage = this.quest_clear_dankai_get(app, baseIdx + row, value);
                this.__setColor(app, 0xFFFFFF);
                windowFlag = 4;
                // The reward strip at the top is drawn only for the selected row and only while no
                // slide is running.
                if (app.menu_pos_add_x == 0 && row == app.selOpt) {
                    this.setFont(0, KEY_DIR_10);
                    for (reward = 0; reward < 3; ++reward) {
                        // Uses the unclaimed icon when this reward is at or above the claimed
                        // count and has not been taken through a once-flag. Otherwise it uses the
                        // received icon.
                        if (app.scr_hensu[trophy_housyuu_hen_get(baseIdx + row)] <= reward && (this.trophy_housyuu_num_tbl[((baseIdx + row) * 3 + reward) * 2 + 1] == 0 || app.sys_save[this.trophy_housyuu_num_tbl[((baseIdx + row) * 3 + reward) * 2 + 1]] == 0)) {
                            this.draw_ptn(app, KEY_DIR_22, KEY_DIR_31 + reward * 300, 61);
                        } else {
                            this.draw_ptn(app, KEY_DIR_20, KEY_DIR_31 + reward * 300, 61);
                        }
                        if (japan) {
                            text = item_nam_tbl[this.trophy_housyuu_tbl[(baseIdx + row) * 3 + reward]];
                        } else {
                            text = e_item_nam_tbl[this.trophy_housyuu_tbl[(baseIdx + row) * 3 + reward]];
                        }
                        if (this.trophy_housyuu_num_tbl[((baseIdx + row) * 3 + reward) * 2] != 1) {
                            if (japan){
                                if (this.trophy_housyuu_tbl[(baseIdx + row) * 3 + reward] == 245) {
                                    text = text + this.get_str_large_num(app, this.trophy_housyuu_num_tbl[((baseIdx + row) * 3 + reward) * 2], 1) + "枚";
                                } else {
                                    text = text + this.get_str_large_num(app, this.trophy_housyuu_num_tbl[((baseIdx + row) * 3 + reward) * 2], 1) + "個";
                                }
                            } else if (this.trophy_housyuu_tbl[(baseIdx + row) * 3 + reward] == 245) {
                                text = text + this.get_str_large_num(app, this.trophy_housyuu_num_tbl[((baseIdx + row) * 3 + reward) * 2], 1) + " ";
                            } else {
                                text = text + this.get_str_large_num(app, this.trophy_housyuu_num_tbl[((baseIdx + row) * 3 + reward) * 2], 1) + " ";
                            }
                        }
                        if (japan){
                            this.drawString(text, 75 + reward * 300, 61);
                        } else {
                            this.drawString(text, 75 + reward * 300, 61);
                        }
                    }
                    this.setFont(0, KEY_DIR_16);
                    // Adds the highlight flag so that the selected row's window stands out.
                    windowFlag |= 16384;
                }
                this.window_draw(app, x, y, 668, 96, windowFlag, 0, 100, 100);
                // Each gauge row holds a size, an offset and then pairs, so with 8 entries there
                // are 3 stages.
                stageMax = (this.gauge_memori_tbl[3 + baseIdx + row].Length - 2) / 2;
                // Below the last stage, shows the value over the next threshold. Past it, shows
                // the value over genCnt for slot 1267, over the table maximum if one is set, or
                // the value alone.
                if (stage < stageMax) {
                    this.draw_kazu_img(app, value, 1, x + 540 - 14, y + 70, 0, 1, 0);
                    this.draw_ptn(app, KEY_DIR_SC_UP, x + 540, y + 70);
                    this.draw_kazu_img(app, this.gauge_memori_tbl[3 + baseIdx + row][2 + stage * 2], 1, x + 540 + 84, y + 70, 0, 1, 0);
                } else if (this.rireki_hen_tbl[baseIdx + row][0] == 1267) {
                    this.draw_kazu_img(app, value, 1, x + 540 - 14, y + 70, 0, 1, 0);
                    this.draw_ptn(app, KEY_DIR_SC_UP, x + 540, y + 70);
                    this.draw_kazu_img(app, app.genCnt, 1, x + 540 + 84, y + 70, 0, 1, 0);
                } else if (this.rireki_hen_tbl[baseIdx + row][3] != 0) {
                    this.draw_kazu_img(app, value, 1, x + 540 - 14, y + 70, 0, 1, 0);
                    this.draw_ptn(app, KEY_DIR_SC_UP, x + 540, y + 70);
                    this.draw_kazu_img(app, this.rireki_hen_tbl[baseIdx + row][3], 1, x + 540 + 84, y + 70, 0, 1, 0);
                } else {
                    this.draw_kazu_img(app, value, 1, x + 540, y + 70, 0, 1, 1);
                }
                this.__setColor(app, 0xFFFFFF);
                if (japan){
                    this._drawString(this.rireki_str_tbl[baseIdx + row], x + KEY_DIR_SC_UP, y + KEY_DIR_2);
                } else {
                    this._drawString(this.e_rireki_str_tbl[baseIdx + row], x + KEY_DIR_SC_UP, y + KEY_DIR_2);
                }
                this.setFont(0, KEY_DIR_10);
                if (japan) {
                    text = "●次回報酬：";
                } else {
                    text = "●Next Reward: ";
                }
                // Stage 3 means no further reward, so a dashed line replaces the reward name.
                if (stage < 3) {
                    if (this.trophy_housyuu_num_tbl[((baseIdx + row) * 3 + stage) * 2] != 1) {
                        if (japan){
                            if (this.trophy_housyuu_tbl[(baseIdx + row) * 3 + stage] == 245) {
                                text = string.Format("{0}{1}{2}枚", text, item_nam_tbl[this.trophy_housyuu_tbl[(baseIdx + row) * 3 + stage]], this.get_str_large_num(app, this.trophy_housyuu_num_tbl[((baseIdx + row) * 3 + stage) * 2], 1));
                            } else {
                                text = string.Format("{0}{1}{2}個", text, item_nam_tbl[this.trophy_housyuu_tbl[(baseIdx + row) * 3 + stage]], this.get_str_large_num(app, this.trophy_housyuu_num_tbl[((baseIdx + row) * 3 + stage) * 2], 1));
                            }
                        } else {
                            if (this.trophy_housyuu_tbl[(baseIdx + row) * 3 + stage] == 245) {
                                text = string.Format("{0}{1} x{2}", text, e_item_nam_tbl[this.trophy_housyuu_tbl[(baseIdx + row) * 3 + stage]], this.get_str_large_num(app, this.trophy_housyuu_num_tbl[((baseIdx + row) * 3 + stage) * 2], 1));
                            } else {
                                text = string.Format("{0}{1} x{2}", text, e_item_nam_tbl[this.trophy_housyuu_tbl[(baseIdx + row) * 3 + stage]], this.get_str_large_num(app, this.trophy_housyuu_num_tbl[((baseIdx + row) * 3 + stage) * 2], 1));
                            }
                        }
                    } else {
                        if (japan){
                            text = string.Format("{0}{1}", text, item_nam_tbl[this.trophy_housyuu_tbl[(baseIdx + row) * 3 + stage]]);
                        } else {
                            text = string.Format("{0}{1}", text, e_item_nam_tbl[this.trophy_housyuu_tbl[(baseIdx + row) * 3 + stage]]);
                        }
                    }
                } else {
                    text = text + "－－－－－－－－";
                }
                this._drawString(text, x + KEY_DIR_SC_UP, y + 58);
                this.setFont(0, KEY_DIR_16);
                gaugeFlag = 0;
                // The claim button is drawn while rewards remain unclaimed. It is half transparent
                // when nothing is claimable, meaning the claimed count has reached the stage.
                if (app.scr_hensu[trophy_housyuu_hen_get(baseIdx + row)] < 3) {
                    alpha = 100;
                    if (app.scr_hensu[trophy_housyuu_hen_get(baseIdx + row)] >= stage) {
                        alpha /= 2;
                    }
                    scale = 100;
                    app.zoom_ofs[0] = app.zoom_ofs[1] = 0;
                    if (app.menu_pos_add_x == 0 && row == app.selOpt) {
                        // The selected row's button scales with its tap animation, and
                        // set_ptn_zoom_ofs supplies the offset that keeps it centred.
                        scale = this.get_tap_icon_scale(app, 100, KEY_DIR_7 + row);
                        this.set_ptn_zoom_ofs(app, 240, 100, scale);
                    }
                    this.window_draw(app, x + 680, y + 10, 140, 68, 4, 0, 100, 100);
                    this.draw_ptn_sub2(app, 240, x + 680 + 70 - 60 + app.zoom_ofs[0], y + 10 + 14 + app.zoom_ofs[1], scale, scale, 0, 100, alpha, 0, 0, 0, 0, 0, 0);
                    // The row and button touch areas are registered only while no dialog is shown,
                    // so taps cannot reach the list behind a dialog.
                    if (app.dialogFlg == 0) {
                        this.sys_key_req(KEY_DIR_2 + row, x, y, 668, 96, 1, 2);
                        this.sys_key_req(KEY_DIR_7 + row, x + 680, y + 10, 140, 68, 1, 2);
                    }
                } else {
                    // Once everything is claimed, only the row remains tappable. A stamp is drawn
                    // if the value has reached the last threshold, which is entry Length - 2, or
                    // 10 with the current table.
                    this.sys_key_req(KEY_DIR_2 + row, x, y, 668, 96, 1, 2);
                    if (value >= this.gauge_memori_tbl[3 + baseIdx + row][this.gauge_memori_tbl[3 + baseIdx + row].Length - 2]) {
                        this.window_draw(app, x + 680, y + 10, 140, 68, 1, 0, 100, 100);
                        this.draw_ptn(app, 239, x + 680 + 73 - 69, y + 10 + 14);
                    }
                }
                this.memori_gauge_draw(app, x + 436, y + KEY_DIR_MAX, 208, value, 3 + baseIdx + row, gaugeFlag);
            }
        }
        // Restores the normal 2D transform after a slide, before the effect layer and arrows are
        // drawn.
        if (app.menu_pos_add_x != 0) {
            this.req_flush(1);
            this.g2d_req_init(this.layer_zoom[this.cam_layer]);
        }
        this.setClipPop();
        // Draws the effect queued by a claim press; the side arrow is hidden until that effect has
        // finished.
        this.draw_2d_req_draw_sub(app, 3, 0);
        if (this.req_efe_idx == 0) {
            this.menu_allow_draw(app, KEY_DIR_2, 920, 288);
        }
        if (app.menu_pos_add_x == 0) {
            this.gpg_key_draw(app);
        }
    }

    /// <summary>
    /// Leaving is ignored while a claim effect is pending, so a reward cannot be skipped by backing
    /// out before it is paid.
    /// </summary>
    private void menu_rireki_ret(GameLib app) {
        if (this.req_efe_idx == 0) {
            app.sub_cock_draw_cancel_flg = 0;
            app.genCnt = 0;
            app.selMnu = 7;
            this.kill_menu();
        }
    }

    /// <summary>
    /// Returns the first stage whose threshold the value has not reached, but never less than the
    /// claimed count. Example: value 6 with 0 claimed passes thresholds 1 and 5 and stops at 10,
    /// giving 2. Value 0 with 1 claimed cannot stop at stage 0 and returns 1.
    /// </summary>
    private int quest_clear_dankai_get(GameLib app, int quest_idx, long quest_dat) {
        int stage;
        int stageMax = (this.gauge_memori_tbl[3 + quest_idx].Length - 2) / 2;
        stage = 0;
        while (stage < stageMax) {
            if (quest_dat < this.gauge_memori_tbl[3 + quest_idx][2 + stage * 2] && app.scr_hensu[trophy_housyuu_hen_get(quest_idx)] <= stage) break;
            stage++;
        }
        return stage;
    }

    /// <summary>
    /// Returns 1 plus the first goal with a claimable reward, or 0 if there is none, checking
    /// KEY_DIR_11 goals in order.
    /// </summary>
    private int trophy_jyouken_clear_chk(GameLib app) {
        int idx;
        int stage;
        int result = 0;
        for (idx = 0; idx < KEY_DIR_11; ++idx) {
            long value = this.rireki_hen_dat_get(app, idx);
            stage = this.quest_clear_dankai_get(app, idx, value);
            if (app.scr_hensu[trophy_housyuu_hen_get(idx)] < stage) {
                result = idx + 1;
                break;
            }
        }
        return result;
    }

    /// <summary>
    /// Sets up the bond-area screen. The tab count starts at 5 and drops to 4 when group 4's list
    /// is empty. The list for group 0 is then loaded, and the cursor starts inside the list when
    /// that list is non-empty and sys_save[KEY_DIR_17] is 0.
    /// </summary>
    private void menu_kizuna_init(GameLib app) {
        app.sftKeyChg = 3;
        app.sftKeyChg2 = 0;
        app.selSys = 0;
        app.selGrp = 0;
        app.itemIdx = 0;
        app.itemIdxSta = 0;
        this.menu_flick_init(app);
        this.page_window_touch_init(app);
        app.jinkei_type_max = 5;
        this.jinkei_list_set(app, 4);
        if (app.have_item_list_max == 0) app.jinkei_type_max--;
        sel_ctrl_init(app, 1, app.selGrp, app.jinkei_type_max);
        this.jinkei_list_set(app, 0);
        if (app.have_item_list_max > 0 && app.sys_save[KEY_DIR_17] == 0) {
            app.selSys = 1;
        }
        this.add_menu(new Delegate(this.menu_kizuna_ctrl), new Delegate(this.menu_kizuna_draw), new Delegate(this.menu_kizuna_ret));
        // If the tutorial chart for this screen is due, it starts here and then takes over the
        // control handler until it finishes.
        if (this.menu_chart_check(app, 3)) this.menu_chart_init(app, 3);
    }

    /// <summary>
    /// Per-frame input handler for the bond screen. selSys 0 means the tab row, 1 the area list (2
    /// columns, 6 per page), and 2 the unlock confirmation. Nothing runs while a dialog is open.
    /// </summary>
    private void menu_kizuna_ctrl(GameLib app) {
        int work;
        int tapSelect = 0;
        int grpChanged = 0;
        if (this.menu_chart_check(app, 3)) {
            this.menu_chart_ctrl(app, 3);
            return;
        }
        if (app.dialogFlg == 0) {
            if (app.selSys == 2) {
                if ((app.joyOldOffTrg & 1610612736L) != 0L) {
                    // A release on one of the two answer buttons picks the answer and confirms it
                    // in the same frame.
                    app.selAsk = this.get_sc_key_idx(app.joyOldOffTrg & 1610612736L) - KEY_DIR_1;
                    tapSelect = 1;
                }
                if ((app.joyTrg & _KEY_DIR_SELECT) != 0L || tapSelect == 1) {
                    this.snd_req_sub(app, KEY_DIR_10, 1);
                    if (app.selAsk != 0) {
                        // On yes, the area's unlock bit is set in scr_hensu (area + 1). The list
                        // entry is turned from its locked code into the area number. item_chk is
                        // then called for item 242 with the area's plate count from
                        // jinkei_data_tbl in item_chk_cnt.
                        this.sint_bit_set(app, app.scr_hensu, 1162, 4, app.have_item_list[app.itemIdx] - 500 + 1, 1);
                        app.have_item_list[app.itemIdx] = (short)(app.have_item_list[app.itemIdx] - 500);
                        app.item_chk_cnt = this.jinkei_data_tbl[app.have_item_list[app.itemIdx]][0];
                        this.item_chk(app, 242, 0);
                        if (japan){
                            this.dialog(app, "絆エリア『" + this.jinkei_name_list[app.have_item_list[app.itemIdx]] + "』を解放した！");
                        } else {
                            this.dialog(app, "Unlocked 【" + this.e_jinkei_name_list[app.have_item_list[app.itemIdx]] + "】 bond!");
                        }
                        this.Update_Counter(app, 927, 1);
                        app.selItm = 0;
                        app.not_flip_cnt = 2;
                    }
                    // Either answer returns the cursor to the list.
                    app.selSys = 1;
                } else if ((app.joyCnt & 192L) != 0L) {
                    // Up or down flips selAsk between 0 and 1.
                    app.selAsk = app.selAsk + 1 & 1;
                    this.snd_req_sub(app, KEY_DIR_9, 1);
                }
            } else {
                int newIdx;
                // Touch input is taken only while no direction bits in 1225 are held and no slide
                // is running.
                if ((app.joyCnt & 1225L) == 0L && app.menu_pos_add_x == 0) {
                    if ((app.joyTrg & 507904L) != 0L) {
                        newIdx = this.get_sc_key_idx(app.joyTrg & 507904L);
                        // Tapping another tab reloads its list and puts the cursor in the list if
                        // the list is non-empty. Tapping the current tab only moves into its list.
                        // grpChanged stops the keyboard branch below from acting on the same
                        // frame.
                        if (app.selGrp != newIdx) {
                            this.snd_req_sub(app, KEY_DIR_9, 1);
                            app.selGrp = newIdx;
                            app.itemIdx = 0;
                            app.itemIdxSta = 0;
                            this.jinkei_list_set(app, app.selGrp);
                            sel_ctrl_init(app, 1, app.selGrp, app.jinkei_type_max);
                            app.selSys = 0;
                            if (app.have_item_list_max > 0) {
                                app.selSys = 1;
                            }
                        } else if (app.selSys == 0 && app.have_item_list_max > 0) {
                            app.selSys = 1;
                        }
                        grpChanged = 1;
                    } else if ((app.joyOldOffTrg & 132120576L) != 0L) {
                        // The list slot tapped is relative to the page start. A second tap on the
                        // slot that is already current selects it.
                        newIdx = this.get_sc_key_idx(app.joyOldOffTrg & 132120576L) - 7 + app.itemIdxSta;
                        if (app.itemIdx != newIdx) {
                            this.snd_req_sub(app, KEY_DIR_9, 1);
                            app.itemIdx = newIdx;
                        } else {
                            tapSelect = 1;
                        }
                        app.selSys = 1;
                    }
                }
                if (grpChanged == 0) {
                    if (app.selSys == 0 && app.menu_pos_add_x == 0) {
                        newIdx = sel_ctrl(app);
                        if (newIdx != app.selGrp) {
                            app.selGrp = newIdx;
                            app.itemIdx = 0;
                            app.itemIdxSta = 0;
                            this.jinkei_list_set(app, app.selGrp);
                        } else if (app.have_item_list_max > 0) {
                            if ((app.joyTrg & 1L) != 0L) {
                                this.snd_req_sub(app, KEY_DIR_9, 1);
                                app.selSys = 1;
                                // Entering from the right side lands on slot 4 of the page,
                                // stepping back by 2 while past the end. For example, with 3 items
                                // and page start 0, it moves 4 → 2.
                                app.itemIdx = app.itemIdxSta + 6 - 2;
                                while (app.itemIdx >= app.have_item_list_max) {
                                    app.itemIdx -= 2;
                                }
                            } else if ((app.joyTrg & 8L) != 0L) {
                                this.snd_req_sub(app, KEY_DIR_9, 1);
                                app.selSys = 1;
                                app.itemIdx = app.itemIdxSta;
                            }
                        }
                    } else {
                        // Start index of the last page; for example, 12 items give 6 and 13 items
                        // give 12.
                        work = app.have_item_list_max / 6 * 6;
                        if (work == app.have_item_list_max) {
                            work -= 6;
                        }
                        int flick = this.menu_flick_chk(app, app.itemIdxSta, work);
                        if (flick == 0) {
                            // Page count rounds up; for example, 7 items give 2 pages.
                            flick = this.page_window_touch_ctrl(app, 480, 184, KEY_DIR_8, KEY_DIR_22, (app.have_item_list_max + 6 - 1) / 6, app.itemIdxSta / 6);
                            if (flick > 0) {
                                if (flick - 1 != app.itemIdxSta / 6) {
                                    this.snd_req_sub(app, KEY_DIR_10, 1);
                                    this.menu_flick_set(app, flick - 1, app.itemIdxSta, 6, 0);
                                } else {
                                    this.page_window_touch_init(app);
                                }
                            }
                        } else if (flick == 2) {
                            this.menu_flick_set(app, 0, app.itemIdxSta, 6, 1);
                        } else if (flick == 3) {
                            this.menu_flick_set(app, work / 6, app.itemIdxSta, 6, 1);
                        }
                        if (flick == 0) {
                            if (((app.joyTrg & _KEY_DIR_SELECT) != 0L || tapSelect != 0) && app.have_item_list_max > 0) {
                                // The 9999 entry clears the slot currently being edited by setting
                                // it to -1, then closes the menu.
                                if (app.have_item_list[app.itemIdx] == 9999) {
                                    app.scr_hensu[4675 + app.selCurPos * 3 + app.scr_hensu[1211 + app.selOdr]] = -1;
                                    app.selSys = 0;
                                    app.nakama_jump_flg = false;
                                    this.kill_menu();
                                } else if (app.have_item_list[app.itemIdx] >= 500) {
                                    this.snd_req_sub(app, KEY_DIR_10, 1);
                                    if (app.have_item_list[app.itemIdx] >= 900) {
                                        app.dialogFlg = 2;
                                        if (japan){
                                            this.dialog(app, "まだ解放条件を満たしていません。");
                                        } else {
                                            this.dialog(app, "Conditions to unlock have not been met!");
                                        }
                                    } else if (this.get_have_item_num(app, 242, 0) >= this.jinkei_data_tbl[app.have_item_list[app.itemIdx] - 500][0]) {
                                        app.selSys = 2;
                                        app.selAsk = 0;
                                    } else {
                                        app.dialogFlg = 2;
                                        if (japan){
                                            this.dialog(app, "解放に必要な希望石の個数が足りません。");
                                        } else {
                                            this.dialog(app, "Hope Stones to unlock are insufficient!");
                                        }
                                    }
                                } else if (app.nakama_jump_flg && app.have_item_list[app.itemIdx] >= 0) {
                                    this.snd_req_sub(app, KEY_DIR_10, 1);
                                    // The area is assigned only if none of the three slots of this
                                    // group already holds it.
                                    if (app.scr_hensu[4675 + app.selCurPos * 3] != app.have_item_list[app.itemIdx] && app.scr_hensu[4676 + app.selCurPos * 3] != app.have_item_list[app.itemIdx] && app.scr_hensu[4677 + app.selCurPos * 3] != app.have_item_list[app.itemIdx]) {
                                        app.scr_hensu[4675 + app.selCurPos * 3 + app.scr_hensu[1211 + app.selOdr]] = app.have_item_list[app.itemIdx];
                                        app.selSys = 0;
                                        app.nakama_jump_flg = false;
                                        this.kill_menu();
                                    } else if (app.scr_hensu[4675 + app.selCurPos * 3 + app.scr_hensu[1211 + app.selOdr]] != app.have_item_list[app.itemIdx]) {
                                        app.dialogFlg = 2;
                                        if (japan){
                                            this.dialog(app, "別のチームが使用中です。");
                                        } else {
                                            this.dialog(app, "In use by another team!");
                                        }
                                    } else {
                                        app.dialogFlg = 2;
                                        if (japan){
                                            this.dialog(app, "現在使用中の絆エリアです。");
                                        } else {
                                            this.dialog(app, "Current bonds in use.");
                                        }
                                    }
                                }
                            } else {
                                // Moves the list cursor. If the cursor did not move and left or
                                // right is held, the cursor goes back to the tab row.
                                work = app.itemIdx;
                                this.item_csr_ctrl3(app, 3, app.have_item_list_max, 2, ref app.itemIdx, ref app.itemIdxSta);
                                if (work == app.itemIdx && (app.joyCnt & 9L) != 0L) {
                                    this.snd_req_sub(app, KEY_DIR_9, 1);
                                    app.selSys = 0;
                                }
                            }
                        }
                        // After a page slide, the cursor keeps its offset within the page. A
                        // pending jump instead sets the page start and, if given, the cursor. The
                        // result is then clamped to the last item.
                        work = app.itemIdxSta;
                        flick = this.menu_flick_ctrl(app, ref app.itemIdxSta, 6);
                        if (flick != 0) {
                            if (app.menu_flick_jump_idx >= 0) {
                                app.itemIdx = app.itemIdxSta = app.menu_flick_jump_idx;
                                if (app.menu_flick_jump_csr >= 0) {
                                    app.itemIdx = app.menu_flick_jump_csr;
                                }
                                app.menu_flick_jump_idx = -1;
                                app.menu_flick_jump_csr = -1;
                            } else {
                                app.itemIdx = app.itemIdx + (app.itemIdxSta - work);
                            }
                            if (app.itemIdx >= app.have_item_list_max) {
                                app.itemIdx = app.have_item_list_max - 1;
                            }
                        }
                    }
                }
            }
        }
    }
}

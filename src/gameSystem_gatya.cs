/*
 * Runs the lottery draws and the paid-point balance, and tracks the overlay objects drawn on top
 * of the map. gatya_item_generate rolls one result from the weight and item tables into a short
 * array; weapon/point draws and seed draws lay that array out differently. gatya_play calls it
 * once or in a batch, grants each result, charges points or tickets, builds the reveal list and
 * saves the game. Results with IDs 272–278 go through the nakama helpers, which join, strengthen
 * or turn a party member into tickets. The map-overlay helpers share the slot arrays on GameLib,
 * where -1 in map_top_obj_use marks a free slot.
 */
using System;
using UnityEngine;

public partial class gameSystem
{
    /// <summary>
    /// Row scr_hensu[460]-1 is read by map_top_obj_chk: element 0 is the overlay type and elements
    /// from 1 on are stop-area indices that switch the overlay on. Enumerable.Repeat puts one and
    /// the same array in every one of the KEY_DIR_19 slots, so writing an element through one row
    /// changes every row.
    /// </summary>
    private short[][] top_obj_make_area_tbl = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Repeat(new short[] { 0 }, KEY_DIR_19));

    /// <summary>
    /// Points charged for a single draw. Point mode indexes it by selOpt and seed mode uses index
    /// 3. The cost is only taken when no event is running and no ticket is left.
    /// </summary>
    private short[] gatya_price_tbl = { 100, 100, 100, 100 };

    /// <summary>
    /// Batch costs. [0] is loaded into item_chk_cnt before item_chk on item 244 in a ticket batch.
    /// [1] is subtracted from points in a point batch, and [2] in a seed batch.
    /// </summary>
    private short[] gatya_10_price_tbl = { 10, 1000, 1000 };

    /// <summary>
    /// The first index picks the roll: [0] item rarity, [1] option tier, [2] option level slot, [3]
    /// seed rarity. The second index is the rank. Each row holds weights that are taken off the
    /// roll one by one until the roll falls inside a weight. A row with the single weight 100
    /// yields index 0 for any roll under 100.
    /// </summary>
    private short[][][] gatya_rare_tbl = {
        new short[][] { new short[] { 70, 25, 5 }, new short[] { 70, 25, 5 }, new short[] { 70, 25, 5 }, new short[] { 70, 25, 5 } },
        new short[][] { new short[] { 60, 30, 10 }, new short[] { 60, 30, 10 }, new short[] { 60, 30, 10 }, new short[] { 60, 30, 10 } },
        new short[][] { new short[] { 100 }, new short[] { 100 }, new short[] { 100 }, new short[] { 100 } },
        new short[][] { new short[] { 100 }, new short[] { 100 }, new short[] { 100 }, new short[] { 100 } },
    };

    /// <summary>
    /// Read as gatya_atk_tbl[rank][rare] and written into wep_data[1] of a weapon result.
    /// </summary>
    private short[][] gatya_atk_tbl = { new short[] { 1, 2, 3 }, new short[] { 1, 2, 3 }, new short[] { 1, 2, 3 }, new short[] { 1, 2, 3 } };	//[rank][rarity] 攻撃値

    //[rank][tier 0..2] 付与される効果 (add_para_name の番号 + 1)。効果は付けない
    private short[][][] gatya_op_tbl = {
        new short[][] { new short[0], new short[0], new short[0] }, new short[][] { new short[0], new short[0], new short[0] },
        new short[][] { new short[0], new short[0], new short[0] }, new short[][] { new short[0], new short[0], new short[0] },
    };

    /// <summary>
    /// With every entry 0, the option loop in gatya_item_generate never runs, so op_cnt stays 0.
    /// </summary>
    private short[] gatya_op_num_tbl = { 0, 0, 0, 0 };	//[rank] 付与される効果の数

    /// <summary>
    /// The column k comes from the gatya_rare_tbl[2] roll. Each rank has only column 0.
    /// </summary>
    private short[][] gatya_op_lv_tbl = { new short[] { 1 }, new short[] { 1 }, new short[] { 1 }, new short[] { 1 } };	//[rank][k] 効果の数値

    /// <summary>
    /// Indexed [rank][wep_type][rare] and gives the candidate item numbers for that rarity. Each
    /// rank holds only wep_type 0, with two candidates per rarity.
    /// </summary>
    private short[][][][] gatya_item_tbl = {
        new short[][][] { new short[][] { new short[] { 82, 86 }, new short[] { 83, 84 }, new short[] { 93, 95 } } },
        new short[][][] { new short[][] { new short[] { 82, 86 }, new short[] { 83, 84 }, new short[] { 93, 95 } } },
        new short[][][] { new short[][] { new short[] { 82, 86 }, new short[] { 83, 84 }, new short[] { 93, 95 } } },
        new short[][][] { new short[][] { new short[] { 82, 86 }, new short[] { 83, 84 }, new short[] { 93, 95 } } },
    };

    /// <summary>
    /// Indexed [rank][rare][entry]. Each entry is a flat list of (item number, count) pairs that
    /// gatya_item_generate copies into wep_data from index 2.
    /// </summary>
    private short[][][][] gatya_seed_item_tbl = {
        new short[][][] { new short[][] { new short[] { 23, 1 } } }, new short[][][] { new short[][] { new short[] { 23, 1 } } },
        new short[][][] { new short[][] { new short[] { 23, 1 } } }, new short[][][] { new short[][] { new short[] { 23, 1 } } },
    };



    /// <summary>
    /// Opening effect of a weapon series: [0] point draw, [1] ticket draw (ef401 / ef400, the first
    /// effects of the point and ticket rows the result skip removes).
    /// </summary>
    public static int[] gatya_start_effect = { 401, 400 };



    /// <summary>
    /// Sends the player to the store page and records that the review prompt was acted on. The
    /// record goes through sys_save[KEY_DIR_18], and the in-game flags are only touched when
    /// title_jump is 0.
    /// </summary>
    private void review_jump_set(GameLib app)
    {
        // The URL is built from pack_name.
        Application.OpenURL("market://details?id=" + pack_name);
        // Clearing review_flg undoes the value 1 that kakin_menu_save_init sets when called with
        // mode 0.
        app.review_flg = 0;
        back_draw_cnt = 3;
        if (app.title_jump == 0)
        {
            app.scr_flg[185] = 1;
        }

        app.sys_save[KEY_DIR_18] = 1;
        // Writes sys_save through data_idx_save with the arguments 0, 0, 356, so the KEY_DIR_18
        // flag set just above is persisted.
        data_idx_save(app, app.sys_save, 0, 0, 356);
        if (app.title_jump == 0)
        {
            // Only when scr_hensu[438] holds 9 are 437 and 438 moved to 1 and 0.
            if (app.scr_hensu[438] == 9)
            {
                app.scr_hensu[437] = 1;
                app.scr_hensu[438] = 0;
            }

            // Clears bit 26 of cptDrw and leaves the other bits as they are.
            app.cptDrw &= ~(1 << 26);
        }
    }

    /// <summary>
    /// Backs up the current menu selection and opens the paid-point menu. The mode decides which
    /// flag is raised: 0 is the review prompt, and any other value is stored in kakin_jump_flg,
    /// with 3 also setting kakin_point_henkou.
    /// </summary>
    private void kakin_menu_save_init(GameLib app, short mode)
    {
        // These copies must come before the resets below: selSys is zeroed further down and selGrp
        // is cleared, so doing them later would save zeros.
        app.selOpt = app.selSys;
        app.selUse = app.selGrp;
        app.selSubMnu = app.selAsk;
        if (mode == 0)
        {
            app.review_flg = 1;
        }
        else
        {
            app.kakin_jump_flg = mode;
            if (mode == 3)
            {
                kakin_point_henkou = true;
            }
        }

        // kakin_shop_flg 0 means the call comes from the field. In that case the player's position
        // and facing, and scr_hensu 437/438/258, are kept before the menu state is reset. When the
        // flag is set, only menu_save_init runs and the flag becomes 2.
        if (app.kakin_shop_flg == 0)
        {
            app.selMnu = 7;
            app.selSys = 0;
            app.not_flip_cnt = 2;
            app.scr_hensu[455] = app.gchr_object_x[app.plyIdx];
            app.scr_hensu[456] = app.gchr_object_y[app.plyIdx];
            app.scr_hensu[1271] = app.gchr_muki[app.plyIdx];
            app.keep_msg_game[0] = app.scr_hensu[437];
            app.keep_msg_game[1] = app.scr_hensu[438];
            app.keep_msg_game[2] = app.scr_hensu[258];
            app.mnuFlg = 48;
            app.player_max = (sbyte)player_num_get(app);
            app.map_name_pha = 0;
            app.itemIdxSta = 0;
            app.itemIdx = 0;
            app.show_stat_sel = 0;
            app.show_chr = 0;
            app.selGrp = 0;
            app.selCurPos = -1;
            app.selCurSubPos = -1;
            app.item_use_mode = 0;
            app.use_item_num = -1;
            app.use_item_chr = -1;
            app.sub_cock_draw_cancel_flg = 0;
            menu_save_init(app);
            app.sftKeyChg = 0;
        }
        else
        {
            menu_save_init(app);
            app.kakin_shop_flg = 2;
        }
    }

    /// <summary>
    /// Only positive amounts are added; zero or negative setPoint leaves the balance alone.
    /// </summary>
    private void kakin_point_set(GameLib app, int setPoint)
    {
        if (setPoint > 0)
        {
            this.kakin_point_add(app, setPoint);
        }
    }

    /// <summary>
    /// Adds to the stored balance and caps it at 99999, then persists it and pushes it to Binding.
    /// For example, 99950 plus 100 gives 100050, which is stored as 99999. The sum is not checked
    /// against a lower bound.
    /// </summary>
    private void kakin_point_add(GameLib app, int addPoint)
    {
        var point = kakin_dat_get(app);
        point += addPoint;
        if (point > 99999)
        {
            point = 99999;
        }

        kakin_dat_set(app, point, 1);
        this.kakin_point_update(app);
    }

    /// <summary>
    /// Re-reads the stored balance through kakin_dat_get and passes it to
    /// Binding.user_priritec_point_update, so the outside view matches what was saved.
    /// </summary>
    private void kakin_point_update(GameLib app)
    {
        var point = kakin_dat_get(app);
        Binding.user_priritec_point_update(point);
    }

    /// <summary>
    /// Fills wep_data with one draw result and returns its rarity. When kakin_gatya_mode is 0 the
    /// layout is [0] item number, [1] attack, [2] option count, then (option id, level) pairs from
    /// index 3, with -1 in unused pairs. Otherwise the layout is [0] pair count, [1] a flat entry
    /// index across rarities, then (item, count) pairs from index 2. gatya_play relies on both
    /// layouts.
    /// </summary>
    private int gatya_item_generate(GameLib app, int wep_type, int rank, short[] wep_data)
    {
        int i;
        int j;
        int k;
        int idx;
        int rnd;
        int rare;
        short item_no;
        short atk;
        short op_cnt;
        short op_id;
        short tmp;
        // Holds up to four options as (id, level). It starts all zero, so a level that no roll
        // sets stays 0.
        var op_data = new short[4, 2];
        // One pool of option ids for each of the three tiers, padded with -1 up to KEY_DIR_6
        // slots. op_pool_cnt holds the live length of each pool.
        var op_pool = new short[3, KEY_DIR_6];
        var op_pool_cnt = new int[3];
        rnd = srnd_i(app, 1, 100L);
        if (app.kakin_gatya_mode == 0)
        {
            rare = 0;
            // Works as a cumulative pick. With weights {70, 25, 5} and rnd 80, the first weight is
            // passed (80 ≥ 70) and rnd becomes 10. Since 10 < 25 the loop stops at rare 1.
            while (rare < this.gatya_rare_tbl[0][rank].Length && rnd >= this.gatya_rare_tbl[0][rank][rare])
            {
                rnd -= this.gatya_rare_tbl[0][rank][rare];
                rare++;
            }

            // An event forces the lowest rarity whatever the roll gave.
            if (app.gatya_event_flg != 0)
            {
                rare = 0;
            }

            // The item is drawn from that rarity's candidate list, using srnd_i bounded by the
            // list length.
            int max = this.gatya_item_tbl[rank][wep_type][rare].Length;
            rnd = srnd_i(app, 1, max);
            item_no = this.gatya_item_tbl[rank][wep_type][rare][rnd];
            atk = this.gatya_atk_tbl[rank][rare];
            // Rebuilds the three tier pools from gatya_op_tbl[rank] on every call, so removals
            // made during one draw never carry into the next.
            for (i = 0; i < 3; i++)
            {
                max = this.gatya_op_tbl[rank][i].Length;
                op_pool_cnt[i] = 0;
                for (j = 0; j < KEY_DIR_6; j++)
                {
                    if (j < max)
                    {
                        op_pool[i, j] = this.gatya_op_tbl[rank][i][j];
                        op_pool_cnt[i]++;
                    }
                    else
                    {
                        op_pool[i, j] = -1;
                    }
                }
            }

            op_cnt = 0;
            // Each pass rolls a tier with the gatya_rare_tbl[1] weights. If the roll is larger
            // than every weight, the inner loop ends without adding an option, so a pass can add
            // nothing.
            for (j = 0; j < this.gatya_op_num_tbl[rank]; j++)
            {
                rnd = srnd_i(app, 1, 100L);
                for (i = 0; i < this.gatya_rare_tbl[1][rank].Length; i++)
                {
                    if (rnd >= this.gatya_rare_tbl[1][rank][i])
                    {
                        rnd -= this.gatya_rare_tbl[1][rank][i];
                        continue;
                    }

                    // Takes one option id from the chosen tier's live pool.
                    idx = srnd_i(app, 1, op_pool_cnt[i]);
                    op_data[op_cnt, 0] = op_pool[i, idx];
                    op_id = op_pool[i, idx];
                    k = 0;
                    // Removes the chosen id from all three pools so the same option cannot be
                    // drawn twice. The match is set to -1 and swapped down to the end, and the
                    // count then shrinks. For example, {5, 8, 9} with 8 removed becomes {5, 9, -1}
                    // with a count of 2.
                    while (k < 3)
                    {
                        idx = 0;
                        while (idx < op_pool_cnt[k] && op_pool[k, idx] != op_id)
                        {
                            idx++;
                        }

                        if (idx < op_pool_cnt[k])
                        {
                            op_pool[k, idx] = -1;
                            while (idx < op_pool_cnt[k] - 1)
                            {
                                tmp = op_pool[k, idx];
                                op_pool[k, idx] = op_pool[k, idx + 1];
                                op_pool[k, idx + 1] = tmp;
                                idx++;
                            }

                            op_pool_cnt[k]--;
                        }

                        k++;
                    }

                    // The level slot is rolled with the gatya_rare_tbl[2] weights and the level is
                    // read from gatya_op_lv_tbl. If the roll exceeds every weight, the level stays
                    // at the zero it started with.
                    rnd = srnd_i(app, 1, 100L);
                    for (k = 0; k < this.gatya_rare_tbl[2][rank].Length; k++)
                    {
                        if (rnd < this.gatya_rare_tbl[2][rank][k])
                        {
                            op_data[op_cnt, 1] = this.gatya_op_lv_tbl[rank][k];
                            break;
                        }

                        rnd -= this.gatya_rare_tbl[2][rank][k];
                    }

                    // Options 8 and 21 get a quarter of the level, with a floor of 1. Level 10
                    // becomes 2, and level 3 becomes 0 and is then raised to 1.
                    if (op_data[op_cnt, 0] == 8 || op_data[op_cnt, 0] == 21)
                    {
                        op_data[op_cnt, 1] = (short)(op_data[op_cnt, 1] / 4);
                        if (op_data[op_cnt, 1] == 0)
                        {
                            op_data[op_cnt, 1] = 1;
                        }
                    }

                    op_cnt++;
                    // Ends the tier scan, so each pass of the outer loop adds at most one option.
                    break;
                }
            }

            wep_data[0] = item_no;
            wep_data[1] = atk;
            wep_data[2] = op_cnt;
            j = 0;
            // Pairs start at index 3 with a stride of 2. Because i+1 is written as well, wep_data
            // needs an odd length. A length of 11 holds four pairs, which matches the most that
            // gatya_play reads.
            for (i = 3; i < wep_data.Length; i += 2)
            {
                if (j < op_cnt)
                {
                    wep_data[i] = op_data[j, 0];
                    wep_data[i + 1] = op_data[j, 1];
                    j++;
                    continue;
                }

                wep_data[i] = -1;
                wep_data[i + 1] = -1;
            }
        }
        else
        {
            // A seed draw rolls rarity with the gatya_rare_tbl[3] weights instead of [0].
            rare = 0;
            while (rare < this.gatya_rare_tbl[3][rank].Length && rnd >= this.gatya_rare_tbl[3][rank][rare])
            {
                rnd -= this.gatya_rare_tbl[3][rank][rare];
                rare++;
            }

            if (app.gatya_event_flg != 0)
            {
                rare = 0;
            }

            int max = this.gatya_seed_item_tbl[rank][rare].Length;
            item_no = (short)srnd_i(app, 1, max);
            // Clears the whole array first, so slots beyond the copied pairs read as 0 rather than
            // keeping an earlier result.
            for (i = 0; i < wep_data.Length; i++)
            {
                wep_data[i] = 0;
            }

            // Halves the entry length because each entry stores (item, count) pairs.
            wep_data[0] = (short)(this.gatya_seed_item_tbl[rank][rare][item_no].Length / 2);
            j = 0;
            // Adds up the entry counts of all lower rarities, which turns the pick into one index
            // across rarities. For example, with 3 entries at rarity 0, 2 at rarity 1, and item_no
            // 1 at rarity 2, the result is 3 + 2 + 1 = 6.
            for (i = 0; i < rare; i++)
            {
                j += this.gatya_seed_item_tbl[rank][i].Length;
            }

            wep_data[1] = (short)(j + item_no);
            for (i = 0; i < this.gatya_seed_item_tbl[rank][rare][item_no].Length; i++)
            {
                wep_data[2 + i] = this.gatya_seed_item_tbl[rank][rare][item_no][i];
            }
        }

        return rare;
    }

    /// <summary>
    /// Performs a draw and returns the highest rarity obtained. When test_flg is set, it only
    /// generates into generate_data and grants nothing; ret_wep_idx is then -1. Otherwise it
    /// grants, charges and saves, either for a batch (gatya_renzoku_flg) or for a single draw. Mode
    /// 1 uses wep_type 0 and rank 0; other modes use selOdr and selOpt+1. Party members that are
    /// already maxed are turned into tickets at the end.
    /// </summary>
    private short gatya_play(GameLib app, byte mode, out int ret_wep_idx, bool test_flg)
    {
        short rare = 0;
        if (!test_flg)
        {
            int i;
            app.gatya_ticket_num = GetTicket(app);
            // set_gatya_nakama raises these counters during the draw, and the conversion at the
            // end reads them.
            app.gatya_nakama_max_cnt = 0;
            app.gatya_nakama_max_flg = 0;
            if (app.gatya_renzoku_flg != 0)
            {
                int wep_set;
                app.gatya_renzoku_idx = 1;
                app.gatya_rare_cnt = 0;
                draw_2d_req_init(app);
                int idx;
                short max_rare = 0;
                // In point/ticket mode, the reveal object is created with the opening effect from
                // gatya_start_effect: [1] for mode 1 and [0] for any other mode.
                if (app.kakin_gatya_mode == 0)
                {
                    if (mode == 1)
                    {
                        GatyaObject = Gatya.Object.Init(480 + screen_ofx, 320 + screen_ofy, gatya_start_effect[1]);
                    }
                    else
                    {
                        GatyaObject = Gatya.Object.Init(480 + screen_ofx, 320 + screen_ofy, gatya_start_effect[0]);
                    }

                    // gacha_renzoku_max_get sets the batch size. Every result lands in
                    // generate_data and is copied into the renzoku_* arrays before the next draw
                    // overwrites it.
                    for (i = 0; i < gacha_renzoku_max_get(app); i++)
                    {
                        if (mode == 1)
                        {
                            app.renzoku_wep_rare_save[i] = (short)gatya_item_generate(app, 0, 0, app.generate_data);
                        }
                        else
                        {
                            app.renzoku_wep_rare_save[i] =
                                (short)gatya_item_generate(app, app.selOdr, app.selOpt + 1, app.generate_data);
                        }

                        max_rare = (max_rare < app.renzoku_wep_rare_save[i])
                            ? app.renzoku_wep_rare_save[i]
                            : max_rare;
                        app.gatya_icon_show_flg[i] = true;
                        // IDs from 272 to 278 are party members. IDs from 140 up are counted as
                        // items, and anything lower is added as a weapon along with its options.
                        if (gatya_nakama_item_check(app.generate_data[0]))
                        {
                            app.renzoku_wep_idx_save[i] = app.generate_data[0];
                            set_gatya_nakama(app, app.generate_data[0], i);
                        }
                        else if (app.generate_data[0] >= 140)
                        {
                            app.renzoku_wep_idx_save[i] = app.generate_data[0];
                            item_chk(app, app.renzoku_wep_idx_save[i], 1);
                            if (japan)
                            {
                                app.code_put_work_str[0] = item_nam_tbl[app.renzoku_wep_idx_save[i]];
                            }
                            else
                            {
                                app.code_put_work_str[0] = e_item_nam_tbl[app.renzoku_wep_idx_save[i]];
                            }
                        }
                        else if (app.generate_data[2] == 1)
                        {
                            app.renzoku_wep_idx_save[i] = add_have_wep_item(app, app.generate_data[0], 0,
                                new[] { app.generate_data[1], app.generate_data[3], app.generate_data[4] });
                        }
                        else if (app.generate_data[2] == 2)
                        {
                            app.renzoku_wep_idx_save[i] = add_have_wep_item(app, app.generate_data[0], 0,
                                new[]
                                {
                                    app.generate_data[1], app.generate_data[3], app.generate_data[4],
                                    app.generate_data[5], app.generate_data[6]
                                });
                        }
                        else if (app.generate_data[2] == 3)
                        {
                            app.renzoku_wep_idx_save[i] = add_have_wep_item(app, app.generate_data[0], 0,
                                new[]
                                {
                                    app.generate_data[1], app.generate_data[3], app.generate_data[4],
                                    app.generate_data[5], app.generate_data[6], app.generate_data[7],
                                    app.generate_data[8]
                                });
                        }
                        else
                        {
                            app.renzoku_wep_idx_save[i] = add_have_wep_item(app, app.generate_data[0], 0,
                                new[]
                                {
                                    app.generate_data[1], app.generate_data[3], app.generate_data[4],
                                    app.generate_data[5], app.generate_data[6], app.generate_data[7],
                                    app.generate_data[8], app.generate_data[9], app.generate_data[10]
                                });
                        }

                        // Ticket draws show the rarity as it is, while point draws show it one
                        // step higher. Rarity 1 therefore displays as 1 for a ticket draw and 2
                        // for a point draw.
                        int rank = ((mode == 1) ? app.renzoku_wep_rare_save[i] : (app.renzoku_wep_rare_save[i] + 1));
                        var itm = new Gatya.Item(rank, app.renzoku_wep_idx_save[i]);
                        if (gatya_nakama_item_check(itm.ItemID))
                        {
                            itm.text = app.code_put_work_str[0];
                        }
                        else if (itm.ItemID >= 140)
                        {
                            if (japan)
                            {
                                // For items, the DEF value comes from amr_def_tbl at ItemID - 140.
                                itm.text = string.Format("{0}を手に入れました！防御値{1}", app.code_put_work_str[0],
                                    get_str_large_num(app, amr_def_tbl[itm.ItemID - 140], 1));
                            }
                            else
                            {
                                itm.text = string.Format("{0} received! DEF {1}", app.code_put_work_str[0],
                                    get_str_large_num(app, amr_def_tbl[itm.ItemID - 140], 1));
                            }
                        }
                        else
                        {
                            // scr_hensu[1860 + ItemID] packs two bytes. The low byte plus 80 is
                            // the weapon index, and the next byte is the status passed to the name
                            // and attack helpers. For example, 0x0305 gives wep_idx 85 and
                            // wep_sta_r 3.
                            int wep_idx = (app.scr_hensu[1860 + itm.ItemID] & 0xFF) + 80;
                            short wep_sta_r = (short)((app.scr_hensu[1860 + itm.ItemID] >> 8) & 0xFF);
                            if (japan)
                            {
                                itm.text = string.Format("{0}を手に入れました！攻撃値{1}",
                                    get_wep_name_code(app, wep_idx, get_wep_param(app, wep_sta_r, 1),
                                        get_wep_slot_num(app, wep_sta_r), 0),
                                    get_str_large_num(app, get_wep_atk(app, wep_idx, wep_sta_r, 3, 0), 1));
                            }
                            else
                            {
                                itm.text = string.Format("{0} received! ATK {1}",
                                    get_wep_name_code(app, wep_idx, get_wep_param(app, wep_sta_r, 1),
                                        get_wep_slot_num(app, wep_sta_r), 0),
                                    get_str_large_num(app, get_wep_atk(app, wep_idx, wep_sta_r, 3, 0), 1));
                            }
                        }

                        GatyaObject.SetItemList(itm);

                        // Results of rarity 2 or higher are counted in gatya_rare_cnt.
                        if (app.renzoku_wep_rare_save[i] >= 2)
                        {
                            app.gatya_rare_cnt++;
                        }
                    }

                    rare = max_rare;
                    ret_wep_idx = app.renzoku_wep_idx_save[0];
                    // A ticket batch loads gatya_10_price_tbl[0] into item_chk_cnt and calls
                    // item_chk on item 244 with flag 0. A point batch instead subtracts
                    // gatya_10_price_tbl[1] from the points. The two paths pass 10 and 11 to
                    // Update_Counter.
                    if (mode == 1)
                    {
                        app.item_chk_cnt = gatya_10_price_tbl[0];
                        item_chk(app, 244, 0);
                        Update_Counter(app, 1234, 10);
                    }
                    else
                    {
                        kakin_dat_add(app, gatya_10_price_tbl[1] * -1, 0);
                        Update_Counter(app, 1234, 11);
                    }

                    GatyaObject.StartAnimation();
                }
                else
                {
                    // A seed batch uses effect 400 and always makes 11 draws, whatever
                    // gacha_renzoku_max_get returns.
                    GatyaObject = Gatya.Object.Init(480 + screen_ofx, 320 + screen_ofy, 400);
                    for (i = 0; i < 11; i++)
                    {
                        if (mode == 1)
                        {
                            app.renzoku_wep_rare_save[i] = (short)gatya_item_generate(app, 0, 0, app.generate_data);
                        }
                        else
                        {
                            app.renzoku_wep_rare_save[i] =
                                (short)gatya_item_generate(app, 0, app.selOpt + 1, app.generate_data);
                        }

                        max_rare = (max_rare < app.renzoku_wep_rare_save[i])
                            ? app.renzoku_wep_rare_save[i]
                            : max_rare;
                        if (app.renzoku_wep_rare_save[i] >= 2)
                        {
                            app.gatya_rare_cnt++;
                        }

                        // In seed mode generate_data[0] is the pair count, so the saved value here
                        // is a count, not an item number.
                        app.renzoku_wep_idx_save[i] = app.generate_data[0];
                        wep_set = 1;
                        // Grants each (item, count) pair through item_chk, with item_chk_cnt set
                        // to the count. wep_set and the name text are left at the last pair, and
                        // that pair supplies the icon and caption.
                        for (idx = 0; idx < app.generate_data[0]; idx++)
                        {
                            app.renzoku_item_no_save[i, idx] = app.generate_data[2 + idx * 2];
                            app.renzoku_item_num_save[i, idx] = app.generate_data[3 + idx * 2];
                            app.item_chk_cnt = app.generate_data[3 + idx * 2];
                            item_chk(app, app.generate_data[2 + idx * 2], 1);
                            if (japan)
                            {
                                app.code_put_work_str[0] = item_nam_tbl[app.generate_data[2 + idx * 2]];
                            }
                            else
                            {
                                app.code_put_work_str[0] = e_item_nam_tbl[app.generate_data[2 + idx * 2]];
                            }

                            wep_set = app.generate_data[2 + idx * 2];
                        }

                        int rank = ((mode == 1) ? app.renzoku_wep_rare_save[i] : (app.renzoku_wep_rare_save[i] + 1));
                        var itm = new Gatya.Item(rank, wep_set);
                        itm.text = app.code_put_work_str[0];
                        GatyaObject.SetItemList(itm);
                    }

                    rare = max_rare;
                    ret_wep_idx = 0;
                    // Seed batches always charge gatya_10_price_tbl[2]; tickets are not consulted.
                    kakin_dat_add(app, gatya_10_price_tbl[2] * -1, 0);
                }

                GatyaObject.StartAnimation();
                long now = now_get_game_time(app);
                ticket_zero = false;
                app.startGameTime = currentTimeMillis();
                // Opened from an event (kakin_shop_flg 0), the saves hold the field, not the event, as the menu save's do.
                short[] keep = { app.scr_hensu[437], app.scr_hensu[438], app.scr_hensu[258] };
                if (app.kakin_shop_flg == 0) { app.scr_hensu[437] = 0; app.scr_hensu[438] = 0; app.scr_hensu[258] = 1; }
                // Saves to slot sys_save[4] when it is below 3 and to the next slot otherwise,
                // then always to slot 3 as well. A value of 1 writes slots 1 and 3; a value of 3
                // writes slots 4 and 3.
                if (app.sys_save[4] < 3)
                {
                    game_save(app, now, app.sys_save[4]);
                }
                else
                {
                    game_save(app, now, app.sys_save[4] + 1);
                }

                game_save(app, now, 3);
                // Puts the event values back after both saves, so the running game keeps its own
                // values.
                app.scr_hensu[437] = keep[0]; app.scr_hensu[438] = keep[1]; app.scr_hensu[258] = keep[2];
                // The paid-point block kakin_hensu is written separately at offset 6, followed by
                // the push to Binding and the save notice.
                data_idx_save_short(app, app.kakin_hensu, 6, 0, app.kakin_hensu.Length);
                kakin_point_update(app);
                requestNotifySaveNow(app, false);
            }
            else
            {
                draw_2d_req_init(app);
                if (app.kakin_gatya_mode == 0)
                {
                    if (mode == 1)
                    {
                        rare = (short)gatya_item_generate(app, 0, 0, app.generate_data);
                        item_chk(app, 244, 0);
                        Update_Counter(app, 1234, 1);
                    }
                    else
                    {
                        rare = (short)gatya_item_generate(app, app.selOdr, app.selOpt + 1, app.generate_data);
                        // A point single draw only costs points when no event is running and no
                        // ticket is held. With tickets left, the charge falls to the ticket taken
                        // further down.
                        if (app.gatya_event_flg == 0 && GetTicket(app) <= 0)
                        {
                            kakin_dat_add(app, gatya_price_tbl[app.selOpt] * -1, 0);
                        }

                        Update_Counter(app, 1234, 1);
                    }

                    // The reveal sprite is 5100 plus the rarity when kakin_gatya_flg is 1, and one
                    // higher otherwise. Seed draws use base 5106 in the same way.
                    if (app.kakin_gatya_flg == 1)
                    {
                        draw_2d_req(app, 5100 + rare, 480 + screen_ofx, 320 + screen_ofy, 0, 1);
                    }
                    else
                    {
                        draw_2d_req(app, 5100 + rare + 1, 480 + screen_ofx, 320 + screen_ofy, 0, 1);
                    }

                    app.gatya_icon_show_flg[0] = true;
                    // Grants the result the same way as the batch does. For party members and
                    // items, ret_wep_idx is 0; for weapons, it is the index from
                    // add_have_wep_item.
                    if (gatya_nakama_item_check(app.generate_data[0]))
                    {
                        ret_wep_idx = 0;
                        app.renzoku_wep_idx_save[0] = app.generate_data[0];
                        set_gatya_nakama(app, app.generate_data[0], 0);
                    }
                    else if (app.generate_data[0] >= 140)
                    {
                        ret_wep_idx = 0;
                        app.renzoku_wep_idx_save[0] = app.generate_data[0];
                        item_chk(app, app.renzoku_wep_idx_save[0], 1);
                    }
                    else
                    {
                        if (app.generate_data[2] == 1)
                        {
                            ret_wep_idx = add_have_wep_item(app, app.generate_data[0], 0,
                                new[] { app.generate_data[1], app.generate_data[3], app.generate_data[4] });
                        }
                        else if (app.generate_data[2] == 2)
                        {
                            ret_wep_idx = add_have_wep_item(app, app.generate_data[0], 0,
                                new[]
                                {
                                    app.generate_data[1], app.generate_data[3], app.generate_data[4],
                                    app.generate_data[5], app.generate_data[6]
                                });
                        }
                        else if (app.generate_data[2] == 3)
                        {
                            ret_wep_idx = add_have_wep_item(app, app.generate_data[0], 0,
                                new[]
                                {
                                    app.generate_data[1], app.generate_data[3], app.generate_data[4],
                                    app.generate_data[5], app.generate_data[6], app.generate_data[7],
                                    app.generate_data[8]
                                });
                        }
                        else
                        {
                            ret_wep_idx = add_have_wep_item(app, app.generate_data[0], 0,
                                new[]
                                {
                                    app.generate_data[1], app.generate_data[3], app.generate_data[4],
                                    app.generate_data[5], app.generate_data[6], app.generate_data[7],
                                    app.generate_data[8], app.generate_data[9], app.generate_data[10]
                                });
                        }

                        app.renzoku_wep_idx_save[0] = ret_wep_idx;
                    }
                }
                else
                {
                    if (mode != 1)
                    {
                        rare = (short)gatya_item_generate(app, 0, 1, app.generate_data);
                        if (app.gatya_event_flg == 0 && GetTicket(app) <= 0)
                        {
                            kakin_dat_add(app, gatya_price_tbl[3] * -1, 0);
                        }
                    }

                    if (app.kakin_gatya_flg == 1)
                    {
                        draw_2d_req(app, 5106 + rare, 480 + screen_ofx, 320 + screen_ofy, 0, 1);
                    }
                    else
                    {
                        draw_2d_req(app, 5106 + rare + 1, 480 + screen_ofx, 320 + screen_ofy, 0, 1);
                    }

                    // Grants every (item, count) pair. renzoku_wep_idx_save[0] is left holding the
                    // last pair's item.
                    for (i = 0; i < app.generate_data[0]; i++)
                    {
                        app.item_chk_cnt = app.generate_data[3 + i * 2];
                        item_chk(app, app.generate_data[2 + i * 2], 1);
                        app.renzoku_wep_idx_save[0] = app.generate_data[2 + i * 2];
                    }

                    ret_wep_idx = 0;
                }

                // Nothing is saved and no ticket is used during an event draw.
                if (app.gatya_event_flg == 0)
                {
                    long save_time = now_get_game_time(app);
                    app.startGameTime = currentTimeMillis();
                    short[] keep = { app.scr_hensu[437], app.scr_hensu[438], app.scr_hensu[258] };
                    if (app.kakin_shop_flg == 0) { app.scr_hensu[437] = 0; app.scr_hensu[438] = 0; app.scr_hensu[258] = 1; }
                    if (app.sys_save[4] < 3)
                    {
                        game_save(app, save_time, app.sys_save[4]);
                    }
                    else
                    {
                        game_save(app, save_time, app.sys_save[4] + 1);
                    }

                    game_save(app, save_time, 3);
                    app.scr_hensu[437] = keep[0]; app.scr_hensu[438] = keep[1]; app.scr_hensu[258] = keep[2];
                    ticket_zero = false;
                    // A ticket is used only when one is held and kakin_gatya_flg is not 1. In that
                    // case item 245 is checked with flag 0, and ticket_zero is set once the last
                    // ticket is gone. When no ticket is taken, the point block is saved instead.
                    if (GetTicket(app) > 0 && app.kakin_gatya_flg != 1 && app.gatya_event_flg == 0)
                    {
                        AddTicket(app, -1);
                        app.gatya_ticket_num--;
                        item_chk(app, 245, 0);
                        if (GetTicket(app) == 0)
                        {
                            ticket_zero = true;
                        }
                    }
                    else
                    {
                        data_idx_save_short(app, app.kakin_hensu, 6, 0, app.kakin_hensu.Length);
                    }

                    kakin_point_update(app);
                    requestNotifySaveNow(app, false);
                }
            }

            // Each maxed party member counted during the draw becomes one ticket. The counter is
            // reset, and item 245 is set to the new ticket total.
            if (app.gatya_nakama_max_flg != 0)
            {
                AddTicket(app, app.gatya_nakama_max_cnt);
                app.gatya_nakama_max_cnt = 0;
                item_dat_set2(app, 245, GetTicket(app));
            }
        }
        else if (app.kakin_gatya_mode == 0)
        {
            // Test path: results are generated with the same arguments as a real single draw, with
            // no grant, charge or save. In seed mode, mode 1 generates nothing and leaves rarity
            // at 0.
            rare = mode != 1
                ? (short)gatya_item_generate(app, app.selOdr, app.selOpt + 1, app.generate_data)
                : (short)gatya_item_generate(app, 0, 0, app.generate_data);
            ret_wep_idx = -1;
        }
        else if (mode != 1)
        {
            rare = (short)gatya_item_generate(app, 0, 1, app.generate_data);
            ret_wep_idx = -1;
        }
        else
        {
            ret_wep_idx = -1;
        }

        return rare;
    }

    /// <summary>
    /// True only for IDs from 272 to 278 inclusive.
    /// </summary>
    private bool gatya_nakama_item_check(int id)
    {
        if (id >= 272)
        {
            return id <= 278;
        }

        return false;
    }

    /// <summary>
    /// Returns 0 when the member has not joined and 2 when scr_hensu[4567 + id] has reached 99 or
    /// more. Any other case returns 1. These three values are the cases that get_gatya_nakama_str
    /// and set_gatya_nakama switch on.
    /// </summary>
    private int get_gatya_nakama_mode(GameLib app, int id)
    {
        if (get_nakama_flg(app, id) == 0)
        {
            return 0;
        }

        if (app.scr_hensu[4567 + id] >= 99)
        {
            return 2;
        }

        return 1;
    }

    /// <summary>
    /// Builds the result text from the member's state before the grant. The three messages are
    /// joined, limit raised by 10, and limit maxed so turned into item 245.
    /// </summary>
    private string get_gatya_nakama_str(GameLib app, int item)
    {
        int id = get_gatya_nakama_id(item);
        if (japan)
        {
            switch (get_gatya_nakama_mode(app, id))
            {
                case 0:
                    return string.Format("{0}が仲間になりました！", item_nam_tbl[item]);
                case 1:
                    return string.Format("{0}の限界値を＋１０しました。", item_nam_tbl[item]);
                case 2:
                    return string.Format("{0}の限界突破値が最大だったため、\n{1}に変換されました。", item_nam_tbl[item], item_nam_tbl[245]);
            }
        }
        else
        {
            switch (get_gatya_nakama_mode(app, id))
            {
                case 0:
                    return string.Format("{0} joined the party!", e_item_nam_tbl[item]);
                case 1:
                    return string.Format("{0}'s limit increased by 10!", e_item_nam_tbl[item]);
                case 2:
                    return string.Format("{0}'s limit maxed out, \nso changed to {1}.", e_item_nam_tbl[item], e_item_nam_tbl[245]);
            }
        }
        return string.Empty;
    }

    private void set_gatya_nakama(GameLib app, int item, int index)
    {
        int id = get_gatya_nakama_id(item);
        // The text is built before the switch changes any state, so it describes the state the
        // draw started from. The mode read again below is the same one, because building the text
        // changes nothing.
        app.gatya_nakama_str = (app.code_put_work_str[0] = get_gatya_nakama_str(app, item));
        switch (get_gatya_nakama_mode(app, id))
        {
            case 0:
                // Marks the member as joined at scr_hensu[227 + id - 100]. Item 274 gives id 102,
                // so index 229 is set.
                app.scr_hensu[227 + (id - 100)] = 1;
                this.otomon_kaihou_set(app, id);
                break;
            case 1:
                this.otomon_kyouka_set(app, id, 10);
                break;
            case 2:
                app.gatya_nakama_max_flg = 1;
                app.gatya_nakama_max_cnt++;
                // A maxed member's icon is hidden, and gatya_play later pays out the counted
                // tickets.
                app.gatya_icon_show_flg[index] = false;
                break;
        }
    }

    /// <summary>
    /// Maps item IDs 272–278 to member ids 100–106.
    /// </summary>
    private int get_gatya_nakama_id(int id)
    {
        return 100 + (id - 272);
    }

    /// <summary>
    /// Sets the sideways drift of the map overlay. vec 0 and 2 get a size of 4, or 8 when
    /// scr_flg[37] is set, if scr_hensu[460] is 0 or less, and 5 otherwise. vec 0 turns the value
    /// negative, and any other vec gives 0. For example, vec 0 with the flag set gives -8.
    /// </summary>
    private void map_top_obj_wind_set(GameLib app, int vec)
    {
        app.map_top_obj_wind = 0;
        if (vec == 0 || vec == 2)
        {
            if (app.scr_hensu[460] <= 0)
            {
                app.map_top_obj_wind = ((sbyte)((app.scr_flg[37] != 0) ? 8 : 4));
            }
            else
            {
                app.map_top_obj_wind = 5;
            }

            if (vec == 0)
            {
                app.map_top_obj_wind *= -1;
            }
        }
    }

    /// <summary>
    /// Returns the first stop area whose rectangle holds the point, with the right and bottom edges
    /// excluded. It returns 0 when none holds it, so a miss looks the same as area 0.
    /// map_stop_area_chk2 returns -1 for a miss instead.
    /// </summary>
    private int map_stop_area_chk(GameLib app, int x, int y)
    {
        int i;
        int result = 0;
        for (i = 0; i < app.scr_stop_cnt; i++)
        {
            if (x >= app.scr_stop[i][0] && x < app.scr_stop[i][2] && y >= app.scr_stop[i][1] &&
                y < app.scr_stop[i][3])
            {
                result = i;
                break;
            }
        }

        return result;
    }

    private int map_stop_area_chk2(GameLib app, int x, int y)
    {
        int i;
        int result = -1;
        for (i = 0; i < app.scr_stop_cnt; i++)
        {
            if (x >= app.scr_stop[i][0] && x < app.scr_stop[i][2] && y >= app.scr_stop[i][1] &&
                y < app.scr_stop[i][3])
            {
                result = i;
                break;
            }
        }

        return result;
    }

    /// <summary>
    /// Marks all 400 slots free with -1 and resets the timers, then decides at once whether
    /// overlays are on. Speed, time and alpha are only set when a slot is claimed in
    /// map_top_obj_make.
    /// </summary>
    private void map_top_obj_init(GameLib app)
    {
        app.map_top_obj_on = 0;
        app.map_top_obj_make_time = 0;
        app.map_top_obj_make_time_max = 0;
        app.map_top_obj_type = 0;
        app.map_top_obj_mode = 0;
        app.map_top_obj_sub_time = 0;
        for (int i = 0; i < 400; i++)
        {
            app.map_top_obj_use[i] = -1;
            app.map_top_obj_x[i] = 0;
            app.map_top_obj_y[i] = 0;
            app.map_top_obj_ptn[i] = -1;
        }

        map_top_obj_chk(app);
    }

    /// <summary>
    /// Claims the first free slot and returns its index, or -1 when all 400 are in use. The type is
    /// stored as an sbyte, and -1 already means free.
    /// </summary>
    private int map_top_obj_make(GameLib app, int type, int x, int y, int ptn, int spdx, int spdy)
    {
        int i;
        for (i = 0; i < 400 && app.map_top_obj_use[i] != -1; i++)
        {
        }

        if (i < 400)
        {
            app.map_top_obj_use[i] = (sbyte)type;
            app.map_top_obj_x[i] = x;
            app.map_top_obj_y[i] = y;
            app.map_top_obj_ptn[i] = ptn;
            app.map_top_obj_spdx[i] = spdx;
            app.map_top_obj_spdy[i] = spdy;
            app.map_top_obj_time[i] = 0;
            app.map_top_obj_alpha[i] = 100;
            app.map_top_obj_work[i] = 0;
            return i;
        }

        return -1;
    }

    /// <summary>
    /// A zero or negative scr_hensu[460] always turns overlays on with type 0. Otherwise the
    /// player's stop area is looked up in row scr_hensu[460] - 1, and a match sets the type from
    /// that row's element 0.
    /// </summary>
    private void map_top_obj_chk(GameLib app)
    {
        int i;
        int on = 0;
        if (app.scr_hensu[460] <= 0)
        {
            app.map_top_obj_on = 1;
            app.map_top_obj_type = 0;
            return;
        }

        int area = map_stop_area_chk(app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx]);
        for (i = 1; i < this.top_obj_make_area_tbl[app.scr_hensu[460] - 1].Length; i++)
        {
            if (this.top_obj_make_area_tbl[app.scr_hensu[460] - 1][i] == area)
            {
                on = 1;
                app.map_top_obj_type = this.top_obj_make_area_tbl[app.scr_hensu[460] - 1][0];
                break;
            }
        }

        app.map_top_obj_on = (sbyte)on;
    }
}

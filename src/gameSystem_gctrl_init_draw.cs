/*
 * Draws the field screen for one or two character views, keeps each view's scroll state in
 * per-view arrays, resets character and player state, and provides sprite helpers that clip
 * character patterns to the current view. gctrl_v2_ctrl_draw makes one pass per view: v2_scr_push
 * loads that view, the map layers and character sprites are drawn in a fixed order, and v2_scr_pop
 * stores the view back. After all views, the mini map, a divider bar and the top overlays are
 * drawn once. scr_hensu[451] holds the last view index, and scr_hensu[452 + view] holds the
 * character each view follows. The draw helpers read chr_ptn as four values per pattern (source x,
 * source y, width, height, each in half units and doubled on use). They queue sprites whose sort
 * priority comes from the pri rules in draw_chr_sub_sub and draw_chr_cut.
 */
using UnityEngine;

public partial class gameSystem {
    //--------------------------------------------------------------------------------
    //	描画用グローバル変数
    //--------------------------------------------------------------------------------

    //--------------------------------------------------------------------------------
    //	共有クラスインスタンス　生成
    //--------------------------------------------------------------------------------

    //--------------------------------------------------------------------------------
    //	キャラクターチップ情報
    //--------------------------------------------------------------------------------
    private short[] chr_ptn = { 0, 102, 34, 46, 70, 102, 34, 45, 140, 102, 34, 46 };

    //--------------------------------------------------------------------------------
    //	敵印情報
    //--------------------------------------------------------------------------------
    private int[] mark_alpha_tbl = {
	/****************		α値	*/
        /* 0 */		51,
	/* 1 */		51 + 9 * 1,
	/* 2 */		51 + 9 * 2,
	/* 3 */		51 + 9 * 3,
	/* 4 */		51 + 9 * 4,
	/* 5 */		51 + 9 * 5,
	/* 6 */		51 + 9 * 4,
	/* 7 */		51 + 9 * 3,
	/* 8 */		51 + 9 * 2,
	/* 9 */		51 + 9 * 1,
    };

    /****************		システム画面描画	********************/
    private void gctrl_v2_ctrl_draw(GameLib app) {

        /*------	キャラ裏画面描画	--------------------------------*/
        top_draw_chr_init(app);
        // The loop runs scr_hensu[451] + 1 times, once per view; each pass publishes the view
        // index and its followed character in v2_scr_idx and v2_scr_chr before anything else reads
        // them.
        for (int i = 0; i <= app.scr_hensu[451]; i++) {
            app.v2_scr_idx = i;
            app.v2_scr_chr = app.scr_hensu[452 + i];

            // v2_scr_pop at the end of the pass takes the same index, so every early branch inside
            // must still reach it.
            v2_scr_push(app, i);
            // Clipping is switched off only while this view draws under layer zoom or
            // zoom_normal_flg, and the same test turns it back on after the pass.
            if (layer_zoom[1] != 1.0f || zoom_normal_flg != 0) {
                clip_enable_flg = false;
            }     
            /*------	スクロール取得	------------------------------------*/
            if (app.scr_hensu[451] == 0) {		//キャラ１人
                // With one view, the scroll is computed over the whole screen from (0, 0).
                gctrl_scroll_map(app, app.gchr_x[app.v2_scr_chr], app.gchr_y[app.v2_scr_chr], 0, 0,
                                  screen_width, screen_height, 0);
            } else {				//キャラ２人
                // With two views, the call gets screen_width / 2 where the single view gets 0 and
                // screen_width.
                gctrl_scroll_map(app, app.gchr_x[app.v2_scr_chr], app.gchr_y[app.v2_scr_chr], screen_width / 2, 0,
                                     screen_width / 2, screen_height, 0);
            }
            // Keeps the mini map position from before this pass, because the drawn branch resets
            // mini_map_posi to -1 at its end.
            mini_map_posi_w = mini_map_posi;

            // When scr_flg[59] is set, the view skips all map and character drawing and only a 1x1
            // black fill is issued.
            if (app.scr_flg[59] == 0) {

                // Layer order matters for overlap: back layer 0, then map layer 2, then mask layer
                // 1, then front layer 3, with character passes placed between them.
                gctrl_scr_map_write(app, app.v2_scr_ofs_x[i], app.v2_scr_ofs_y[i], 0);	//裏背景

                char_disp_sub2(app);
                gctrl_scr_map_write(app, app.v2_scr_ofs_x[i], app.v2_scr_ofs_y[i], 2);	//マップ
                // Sprites queued so far are sorted and transferred here, so the image effect and
                // everything queued later land above them.
                SprReqSort(0, this.shared_data.spr_req_cnt);
                SprReqTrans(0, this.shared_data.spr_req_cnt, 1);
                ImageEffect.Draw();

                /*------	マスク背景	----------------------------------------*/
                char_disp(app);
                gctrl_scr_map_write(app, app.v2_scr_ofs_x[i], app.v2_scr_ofs_y[i], 1);	//背景（マスク）
                /*------	キャラ表面描画	------------------------------------*/
                gctrl_scr_map_write(app, app.v2_scr_ofs_x[i], app.v2_scr_ofs_y[i], 3);	//表背景
                char_disp_sub(app);
                // The next-position marker is drawn only when both display coordinates are
                // non-negative and a talk id other than 9999 is pending.
                if (app.ply_next_pos_disp_x >= 0 && app.ply_next_pos_disp_y >= 0
                     && app.ply_next_talk_id != 9999) {
                    // Converts the map position to view space by subtracting the scroll and adding
                    // the write offsets; only x also adds map_stop_err_ofx.
                    int tmp_x = app.ply_next_pos_disp_x - app.scr_x + app.map_write_ofx
                                 + app.map_stop_err_ofx - screen_ofx;
                    int tmp_y = app.ply_next_pos_disp_y - app.scr_y + app.map_write_ofy - screen_ofy;

                    // The table value changes every 4 ticks of sysTim and repeats every 40 ticks,
                    // rising from 51 to 96 and falling back; the argument is 100 minus it, so it
                    // moves between 49 (entry 0) and 4 (entry 5).
                    draw_ptn_sub2(app, 135, tmp_x + 3, tmp_y + 10, 100, 100, 0,
                                       100 - mark_alpha_tbl[(app.sysTim / 4) % 10], 100, 0, 0, 0, 0, 0,
                                 0);
                }
                // The queue is sorted and transferred while shared_data.sys_flag_3gs reads 0, and
                // the saved value is put back afterwards so later code still sees it.
                if (this.shared_data.sys_flag_3gs != 0) {
                    int sys_flag_3gs = this.shared_data.sys_flag_3gs;
                    this.shared_data.sys_flag_3gs = 0;
                    SprReqSort(0, this.shared_data.spr_req_cnt);
                    SprReqTrans(0, this.shared_data.spr_req_cnt, 1);
                    this.shared_data.sys_flag_3gs = sys_flag_3gs;
                }
                // Speech bubbles are queued after that flush and before the top-object check, so
                // they belong to the final sort of this view.
                fukidasi_draw(app);		//吹き出し(キャラ絡み)
                map_top_obj_chk(app);	//上書き判定		
                /*------	上書きオブジェ描画	------------------------------------*/
                map_top_obj_draw(app);
                /*------	キャラ表面描画	------------------------------------*/
                top_draw_chr_disp(app);
                // The last sort and transfer covers bubbles, top objects and top character sprites
                // queued since the previous flush.
                SprReqSort(0, this.shared_data.spr_req_cnt);
                SprReqTrans(0, this.shared_data.spr_req_cnt, 1);
                // Reset only in the drawn branch; a blacked-out view leaves mini_map_posi as it
                // was.
                mini_map_posi = -1;
            } else {
                /*------	黒にしてスルー	----------------------------------*/
                __setColor(app, 0x000000);
                _fillRect(0, 0, 1, 1);
            }
            if (layer_zoom[1] != 1.0f || zoom_normal_flg != 0) {
                clip_enable_flg = true;
            }
            v2_scr_pop(app, i);
        }
        // The mini map is drawn only outside game phase KEY_DIR_27 and only when the menu test and
        // the script-lock test below pass.
        if (app.gamPha != KEY_DIR_27) {
            if ((app.mnuFlg == 0 && app.scr_flg[KEY_DIR_MAX] == 0) || app.gamPha != KEY_DIR_SC_DN) {
                // && binds tighter than ||, so this passes when scr_hensu[462] is 0 and either the
                // script is unlocked with no message wait, or scr_hensu[254] is one of the four
                // listed values.
                if (app.scr_hensu[462] == 0 && (!Scr_lock_chk(app) && app.scr_msg_wait == 0 ||
                    (app.scr_hensu[254] == KEY_DIR_25 || app.scr_hensu[254] == KEY_DIR_26 ||
                    app.scr_hensu[254] == KEY_DIR_12 || app.scr_hensu[254] == KEY_DIR_13))) {

                    // With two views, each view is loaded again from the last index down to 0, and
                    // the mini map is drawn only inside the view whose character is the player.
                    if (app.scr_hensu[451] > 0) {
                        for (int i = app.scr_hensu[451]; i >= 0; i--) {
                            app.v2_scr_idx = i;
                            app.v2_scr_chr = app.scr_hensu[452 + i];
                            v2_scr_push(app, i);
                            if (app.v2_scr_chr == app.plyIdx)
                                mini_map_draw(app);
                            v2_scr_pop(app, i);
                        }
                    } else {
                        mini_map_draw(app);
                    }
                }
            }
        }
        // With two views, a white bar 2 pixels wide, as tall as view 1, is drawn starting one
        // pixel left of view 1's x offset, which divides the screen.
        if (app.scr_hensu[451] != 0) {
            __setColor(app, 0xFFFFFF);
            _fillRect(app.v2_scr_ofs_x[1] - 1, app.v2_scr_ofs_y[1], 2, app.v2_scr_put_dot_size_y[1]);
        }
        // Queued requests are flushed, and the 2D request state is reset with the camera layer's
        // zoom before the overlays drawn once for the whole screen.
        req_flush(1);
        g2d_req_init(layer_zoom[cam_layer]);
        /*------	上書きオブジェ描画	------------------------------------------------*/
        map_top_obj_draw2(app);
        top_half_draw(app);
    }

    /****************		スクロール関連	********************/
    //２画面スクロールポジションプッシュ
    private void gctrl_v2_scr_push(GameLib app, int idx) {
        // Copies the stored state of view idx into the shared scroll fields that the map and
        // sprite code read; gctrl_v2_scr_pop writes the same fields back.
        app.add_scr_x = app.v2_add_scr_x[idx];
        app.add_scr_y = app.v2_add_scr_y[idx];
        app.scr_x = app.scr_y = -1;
        // The current scroll comes from v2_scr_x/v2_scr_y, which pop fills from
        // scr_now_x/scr_now_y.
        app.scr_now_x = app.v2_scr_x[idx];
        app.scr_now_y = app.v2_scr_y[idx];
        app.scr_x = app.v2_old_scr_x[idx];
        app.scr_y = app.v2_old_scr_y[idx];
        app.scr_min_x = app.v2_scr_min_x[idx];
        app.scr_min_y = app.v2_scr_min_y[idx];
        app.scr_max_x = app.v2_scr_max_x[idx];
        app.scr_max_y = app.v2_scr_max_y[idx];
        app.scr_put_size_x = app.v2_scr_put_size_x[idx];
        app.scr_put_size_y = app.v2_scr_put_size_y[idx];
        app.scr_put_dot_size_x = app.v2_scr_put_dot_size_x[idx];
        app.scr_put_dot_size_y = app.v2_scr_put_dot_size_y[idx];
        app.scr_ofs_x = app.v2_scr_ofs_x[idx];
        app.scr_ofs_y = app.v2_scr_ofs_y[idx];
    }
    //２画面スクロールポジションポップ
    private void gctrl_v2_scr_pop(GameLib app, int idx) {
        // Stores the shared scroll fields back into view idx; scr_now is written both to
        // v2_scr_x/v2_scr_y, which push reads, and to v2_scr_now_x/v2_scr_now_y.
        app.v2_old_scr_x[idx] = app.scr_x;
        app.v2_old_scr_y[idx] = app.scr_y;
        app.v2_scr_x[idx] = app.scr_now_x;
        app.v2_scr_y[idx] = app.scr_now_y;
        app.v2_add_scr_x[idx] = app.add_scr_x;
        app.v2_add_scr_y[idx] = app.add_scr_y;
        app.v2_scr_now_x[idx] = app.scr_now_x;
        app.v2_scr_now_y[idx] = app.scr_now_y;
        app.v2_scr_min_x[idx] = app.scr_min_x;
        app.v2_scr_min_y[idx] = app.scr_min_y;
        app.v2_scr_max_x[idx] = app.scr_max_x;
        app.v2_scr_max_y[idx] = app.scr_max_y;
        app.v2_scr_put_size_x[idx] = app.scr_put_size_x;
        app.v2_scr_put_size_y[idx] = app.scr_put_size_y;
        app.v2_scr_put_dot_size_x[idx] = app.scr_put_dot_size_x;
        app.v2_scr_put_dot_size_y[idx] = app.scr_put_dot_size_y;
        app.v2_scr_ofs_x[idx] = app.scr_ofs_x;
        app.v2_scr_ofs_y[idx] = app.scr_ofs_y;
    }

    //２画面スクロール停止エリア指定
    private void gctrl_v2_scr_stop_set(GameLib app, int idx, int min_x, int min_y, int max_x, int max_y) {
        // Only records the limits for view idx; they reach the shared scroll fields on the next
        // push of that view.
        app.v2_scr_min_x[idx] = min_x;
        app.v2_scr_min_y[idx] = min_y;
        app.v2_scr_max_x[idx] = max_x;
        app.v2_scr_max_y[idx] = max_y;
    }

    //２画面スクロールデータセット
    private void gctrl_v2_scr_data_set(GameLib app, int idx, int chr, int ofs_x, int ofs_y,
                                       int put_x, int put_y, int put_dot_x, int put_dot_y) {
        //イベント中の画面揺れはCLEARまで持ち越し
        if (app.map_continue_flg != 0 || (app.scr_hensu[4084] & 2048) == 0) {
            // Character, sizes and offsets of the view are replaced only when map_continue_flg is
            // set or bit 2048 of scr_hensu[4084] is clear; otherwise the previous layout is kept.
            app.scr_hensu[452 + idx] = (short)chr;
            app.v2_scr_put_size_x[idx] = put_x;
            app.v2_scr_put_size_y[idx] = put_y;
            app.v2_scr_put_dot_size_x[idx] = put_dot_x;
            app.v2_scr_put_dot_size_y[idx] = put_dot_y;
            app.v2_scr_ofs_x[idx] = ofs_x;
            app.v2_scr_ofs_y[idx] = ofs_y;
        }
        // The view's scroll position is always moved to the character's current position,
        // whichever branch above was taken.
        app.v2_scr_x[idx] = app.gchr_x[chr];
        app.v2_scr_y[idx] = app.gchr_y[chr];
    }

    //キャラの視点インデックス取得
    private int gctrl_v2_chr_view_idx_get(GameLib app, int chr) {
        // Returns 1 only when chr follows view 1 and not view 0; every other character, including
        // one followed by no view, gives 0, and the view count is not checked.
        if (app.scr_hensu[453] == chr && app.scr_hensu[452] != chr)
            return 1;
        return 0;
    }

    //エリア内にキャラがいるかどうか
    private int gctrl_v2_chr_view_idx_area_get(GameLib app, int chr) {
        int a;
        int x1 = app.gchr_x[chr];
        int y1 = app.gchr_y[chr];
        int x2 = app.gchr_atr_size_x[chr];
        int y2 = app.gchr_atr_size_y[chr];

        // Returns the first view whose rectangle, widened by 60 to the left and top, overlaps the
        // character's box, or -1 if none does.
        for (a = 0; a <= app.scr_hensu[451]; a++) {
            // Example: a character at x 100 with width 60 overlaps a view starting at x 150,
            // because 160 > 90 and 100 < 150 plus the view width.
            if (x1 + x2 > app.v2_scr_x[a] - 60 && x1 < app.v2_scr_x[a] + app.v2_scr_put_dot_size_x[a] &&
                y1 + y2 > app.v2_scr_y[a] - 60 && y1 < app.v2_scr_y[a] + app.v2_scr_put_dot_size_y[a])
                return a;
        }
        return -1;
    }
    //視点切り替え
    private void gctrl_char_view_change(GameLib app, int num) {

        // The scr_min/scr_max values copied into the view below are whatever app holds after this
        // call and gctrl_scroll_base_pos_get.
        gctrl_map_stop_set(app, app.gchr_x[num], app.gchr_y[num]);
        // With one view, view 0 is reassigned to the character num.
        if (app.scr_hensu[451] == 0) {
            gctrl_scroll_base_pos_get(app, app.gchr_x[num], app.gchr_y[num]);
            app.v2_scr_x[0] = app.scr_now_x;
            app.v2_scr_y[0] = app.scr_now_y;
            app.scr_hensu[452] = (short)num;
            gctrl_v2_scr_stop_set(app, 0, app.scr_min_x, app.scr_min_y, app.scr_max_x, app.scr_max_y);
        } else {
            // With two views, only a view already following num is moved; if neither does, no view
            // data changes.
            for (int a = 0; a < 2; a++) {
                if (app.scr_hensu[452 + a] == num) {
                    gctrl_scroll_base_pos_get(app, app.gchr_x[num], app.gchr_y[num]);
                    app.v2_scr_x[a] = app.scr_now_x;
                    app.v2_scr_y[a] = app.scr_now_y;
                    gctrl_v2_scr_stop_set(app, a, app.scr_min_x, app.scr_min_y, app.scr_max_x, app.scr_max_y);
                    break;
                }
            }
        }
        // next_sroll_init is raised by 5 on every call, whichever branch ran.
        app.next_sroll_init += 5;
    }
    //視点はあるかどうか
    private int gctrl_v2_chr_view_chk(GameLib app, int chr) {

        // Returns the view that follows chr: 0 for view 0, 1 for view 1 only when two views exist,
        // otherwise -1.
        if (app.scr_hensu[452] == chr)
            return 0;
        if (app.scr_hensu[451] == 1 && app.scr_hensu[453] == chr)
            return 1;
        return -1;
    }

    /****************		キャラ処理	********************/
    //初期化
    private void gctrl_gchr_init(GameLib app) {
        // Resets character, player, menu and event state; cleared indexes use -1 and counters use
        // 0.
        gchr_rinsetu_idx = -1;
        app.move_masu_flg = 0;
        app.chr_disp_off_x = app.chr_disp_off_y = 0;
        app.omori_wit_old = app.omori_wit = -1;
        app.not_worp_dialog_flg = 0;
        ply_efe_draw_clr(app);
        app.movKey = app.magTrg = app.play_lock_cnt = 0;
        app.lif_idx_max = app.sikake_idx_max = 0;	//キャラ関連の描画セット用の最大数
        app.mst_idx_sta = 0;
        app.mst_idx_max = -1;
        app.brk_idx_sta = 0;
        app.brk_idx_max = -1;
        app.flo_idx_max = 0;
        app.flo_ply_sub_flg = 0;
        app.scr_flg[KEY_DIR_1] = 0;
        app.iniMesFlg = 0;
        app.selSys = app.selMnu = app.selItm = app.selEqu = 0;
        app.mnuFlg = 0;
        app.plyDth = 0;
        app.magSelFlg = 0;
        app.squ_hit_cnt = 0;		//攻撃とヒットした回数
        app.brkChrIdx = -1;		//破壊予定の個人が見れるようにインデックス格納
        app.item_chk_cnt = 1;		//宝箱の表示位置調整用のフレーム数

        for (int a = 0; a < 2; a++) {
            app.ply_rep_pos_flg[a] = 0;
        }
        // Clears both flag words for the first 190 character slots.
        for (int a = 0; a < 190; a++)
        {
            app.gchr_flg[a] = 0;
            app.gchr_flg2[a] = 0;
        }

        app.draw_chr_zoom = 100;
        // Rounds the screen height up to a multiple of 60, for example 1000 becomes 1020;
        // draw_chr_sub_sub and draw_chr_cut use this line as the bottom clip.
        app.draw_chr_line = (short)(((screen_height + 59) / 60) * 60);
        app.draw_fall_line = 0;
        app.draw_chr_line_fall[0] = app.draw_chr_line_fall[1] = (short)(((screen_height + 59) / 60) * 60);
        app.draw_chr_zoom_fall[0] = app.draw_chr_zoom_fall[1] = 100;
        app.draw_chr_zoom_idx = app.draw_chr_zoom_idx_sub = -1;
        app.draw_fall_line_fall[0] = app.draw_fall_line_fall[1] = 0;

        app.pshChr = app.pshCnt = -1;
        app.eveChrCnt = 0;
        app.tboxIdx = -1;
        app.mov_vec = app.mov_joy_old = 0;

        move_chr_init(app);	//移動情報初期化			
        // The saved walk-end flag becomes the live flag once, and the copy is cleared.
        app.player_walk_end_flg = app.player_walk_end_flg_bk;
        app.player_walk_end_flg_bk = 0;

        /*------	上書きフラグリセット	----------------------------*/
        for (int y = 0; y < app.map_size_x; y++) {
            // Clears bit 0x2000 in each map cell the two loops visit; the outer bound is
            // map_size_x and the inner is map_size_y.
            for (int x = 0; x < app.map_size_y; x++) {
                app.map_data[y][x] &= ~0x2000;
            }
        }
        // Scroll position -9999 with next_sroll_init 2 and map_jamp_flg set marks the scroll as
        // not yet placed.
        app.next_sroll_init = 2;
        app.scr_x = app.scr_y = -9999;
        app.map_jamp_flg = true;
        app.add_scr_x = app.add_scr_y = 0;

        app.ply_sub_jmp_flg_wait = 0;
        // The chained assignment sets all these player flags to 0, including ply_sub_num and
        // ply_sub_jmp_flg.
        app.ply_buf_chk = app.ply_sub_mov_flg =
        app.ply_sub_jmp_vec = app.ply_chg_flg = app.ply_ent_flg =
        app.ply_srp_flg = app.ply_sub_srp_flg = (sbyte)(app.ply_sub_num = app.ply_sub_jmp_flg = 0);
        app.ply_act_flg = app.ply_act_num = -1;
        app.old_ply_act_num = -1;
        app.ply_efe_dis = 0;
        app.chr_eve_num = app.chr_eve_num_sub = -1;			//調査中のオブジェ番号
        app.ply_jmp_cnt = 0;			//ジャンプカウント
        app.ply_hit_mst = 0;
        app.ply_srp_cnt = app.ply_sub_srp_cnt = app.ply_wit_cnt = 0;
        app.chr_eve_fal_siz = 0;
        // A running effect number 5 keeps its counter, level and direction across this reset.
        if (app.ply_efe_num != 5) {
            app.ply_efe_num = app.ply_efe_cnt = -1;
            app.ply_efe_level = app.ply_efe_vec = 0;
        }

        app.mag_atk_cnt = 0;
        app.not_mag_cnt = 0;
        app.worp_chr_idx = -1;
        app.ship_chr_idx = -1;		//破壊予定中の乗り物インデックス
        app.ship_ori_idx = -1;		//船を破壊して降りる場合の向いている方向
        app.flo_start_idx = get_map_item_num2(app, app.scr_hensu[460], app.scr_hensu[461], 0);//フロアのキャラ開始位置
        app.lif_thw_flg = 0;		//丸太投げ確認処理中だと丸太を投げないための処理
        app.mst_eve_cnt = app.mst_eve_suc = 0;		//魔族のイベント遷移用

        for (int i = 0; i < KEY_DIR_6; i++)
            app.mst_eve_pat[i] = 0;	//魔族イベント用の遷移パターン格納(forで初期化)

        for (int i = 0; i < 10; i++) {
            app.brk_hit_atr[i] = app.brk_hit_cnt[i] = 0;	//壊してはいけない状態のものの初期化
        }

        for (int i = 0; i < KEY_ALL_WORK_IDX; i++)
            app.worp_flg[i] = 0;

        app.bk_talk_id = -1;
        app.now_hit_worp_idx = -1;
        app.now_hit_chr_num = -1;
        app.worpMukiSub = -1;
        app.worpPosXSub = app.worpPosYSub = -1;
        app.worpPosAddX = app.worpPosAddY = 0;

        ply_npc_init(app);			//NPC初期化
        app.worp_name_bk = -1;
        app.worp_bit_bk = -1;

        /*------	次の位置を求めるのに使う配列の初期化	----------------*/
        ply_next_pos_init(app);
        app.top_chg_flg = 0;
        app.top_chg_x = -1;
        app.top_chg_y = -1;
        app.yuka_dam_posx = -1;			//壊した床格納用座標
        app.yuka_dam_posy = -1;
        app.yuka_dam_ptn = -1;			//壊した床格納用ﾊﾟﾀｰﾝ
        // A pending broken-floor record in scr_hensu[1243..1245] is loaded, and 1243 is zeroed so
        // it is applied only once.
        if (app.scr_hensu[1243] > 0) {
            app.yuka_dam_posx = app.scr_hensu[1244];
            app.yuka_dam_posy = app.scr_hensu[1245];
            app.yuka_dam_ptn = app.scr_hensu[1243];
            app.scr_hensu[1243] = 0;
        }

        app.mov_yuka_wait = 0;

        // The active talk slot is marked -1 before the talk id itself is cleared.
        if (app.gchr_talk_id != -1) {
            app.gchr_talk_flg[app.gchr_talk_id] = -1;
            app.gchr_talk_id = -1;
        }
        cntPlayMoveStop = 0;
    }

    //ゲーム中始め
    private void gctrl_game_init(GameLib app) {
        // Resets dialog control and the map-entry values used when the game scene starts.
        sys_dialog_ctrl_init(app);

        app.mst_lok_fall = 0;
        app.map_png_num = -1;
        app.worpMuki2 = 3;
        app.local_map_jmp = 0;

        app.chr_make_pos_typ = 0;	//キャラクター作る位置のタイプ

    }

    //キャラの作成位置
    private void gctrl_play_make(GameLib app, int num) {
        // The new position comes from the character itself, or from worpPos when chr_make_pos_typ
        // is 1; the type is then reset to 0, so the choice lasts one call.
        int tmp_x = app.gchr_x[num];
        int tmp_y = app.gchr_y[num];

        if (app.chr_make_pos_typ == 1) {
            tmp_x = app.worpPosX;
            tmp_y = app.worpPosY;
        }
        app.chr_make_pos_typ = 0;

        // Snaps to a grid of 60 / cel_move_cnt; for example with cel_move_cnt 4 the step is 15,
        // and x 128 becomes 120.
        tmp_x = tmp_x / (60 / cel_move_cnt) * (60 / cel_move_cnt);
        tmp_y = tmp_y / (60 / cel_move_cnt) * (60 / cel_move_cnt);
        // Old, object, current and spawn positions all get the snapped value, so no movement is
        // seen from the previous position.
        app.gchr_old_x[num] = app.gchr_object_x[num] = app.gchr_x[num] = app.gchr_make_x[num] = (short) tmp_x;
        app.gchr_old_y[num] = app.gchr_object_y[num] = app.gchr_y[num] = app.gchr_make_y[num] = (short) tmp_y;

        if (num == app.plyIdx)	//主人公の場合は出て来た場所に合わせて描画
            app.ply_sub_num = 189;

        /****************		ワープフラグセット	********************/
        app.ply_fmov_x[num] = app.gchr_x[num] * 0x10000;
        // The fixed-point positions are the pixel position times 0x10000.
        app.ply_fmov_y[num] = app.gchr_y[num] * 0x10000;
        app.ply_fmov_muki[num] = app.gchr_muki[num];
        // Packs the low 6 bits of scr_hensu[460], shifted left by 2, with scr_hensu[461]; for
        // example 5 and 2 give 22.
        int tty = (app.scr_hensu[460] & 63) << 2 | app.scr_hensu[461];
        // The three records are two entries apart, so num 0 and 1 each get their own slot.
        app.scr_hensu[3890 + num] = (short) tty;
        app.scr_hensu[3892 + num] = app.gchr_x[num];
        app.scr_hensu[3894 + num] = app.gchr_y[num];
    }

    //ワープ後の座標更新
    private void gctrl_play_pos_set(GameLib app, int num) {

        // Only characters 0 and 1 have fixed-point positions updated here, and their height is
        // looked up again afterwards.
        if (num < 2) {
            app.ply_fmov_x[num] = app.gchr_x[num] * 0x10000;
            app.ply_fmov_y[num] = app.gchr_y[num] * 0x10000;
            gchr_hig_get(app, num, app.gchr_x[num], app.gchr_y[num]);
        }
    }

    //ワープ後の座標更新
    private void gctrl_play_muki_set(GameLib app, int num) {
        // As with the position update, only characters 0 and 1 take the new direction.
        if (num < 2) {
            app.ply_fmov_muki[num] = app.gchr_muki[num];
        }
    }

    //主人公が出て来る
    private void worp_char_make_set(GameLib app) {
        // The next gctrl_play_make uses worpPosX/worpPosY instead of the character's stored
        // position.
        app.chr_make_pos_typ = 1;		//主人公の出てくる位置設定

        GSYS.route_ctrl_init(1);
        ply_next_pos_init(app);
    }

    private short muki_pos_get2(GameLib app, int cod, short pos, sbyte muki, int size) {

        // Moves pos by size according to direction bits: when bit 0 equals cod, the sign comes
        // from bit 1 of muki + 1; otherwise, with bit 2 set, bit 1 of muki picks the sign;
        // otherwise pos is unchanged.
        if ((muki & 1) == cod) {
            // Examples with cod 0: muki 0 adds size, muki 2 subtracts it, muki 5 subtracts it,
            // muki 7 adds it, and muki 1 leaves pos unchanged.
            if ((muki + 1 & 0x02) == 0) {
                pos += (short) size;
            } else {
                pos -= (short) size;
            }
        } else if ((muki & 0x04) != 0) {
            if ((muki & 0x02) == 0) {
                pos -= (short) size;
            } else {
                pos += (short) size;
            }
        }
        return pos;
    }

    //xy座標からﾏﾝﾊｯﾀﾝ距離を求めて返す
    private int sub_dis_get2(GameLib app, int x1, int y1, int x2, int y2) {
        // Adds the absolute x and y differences; for example (1, 2) and (4, 0) give 3 + 2 = 5.
        int dis = x1 - x2;
        if (dis < 0) {
            dis *= -1;
        }

        int dis2 = y2 - y1;
        if (dis2 < 0) {
            dis2 *= -1;
        }
        return dis + dis2;
    }

    //方向と速度からｘｙ速度設定
    private void chr_spd_set(GameLib app, int num, short deg, int spd) {
        // Splits spd by the angle deg into x and y parts with mulFX; the y part is negated and
        // stored as a short.
        app.gchr_spd_x[num] = mulFX(app, spd, cos_get(deg));
        app.gchr_spd_y[num] = (short)(mulFX(app, spd, sin_get(deg)) * -1);
    }
 
    /****************		描画	********************/
    //キャラ描画
    private void draw_chr(GameLib app, int idx, int x, int y, int pat, int pri) {
        // Draws at full alpha and 100 percent zoom.
        draw_chr_sub(app, idx, x, y, pat, pri, 100, 100);
    }

    //キャラ描画センター指定
    private void draw_chr_center(GameLib app, int idx, int x, int y, int pat, int pri, int alpha, int zoom) { 
        int tmp_x, tmp_y;
        int patt = pat * 4;
        // The & 0xFF reads the width and height as unsigned bytes, doubled; for pattern 1 that is
        // 68 by 90, so the sprite is moved 34 left and 45 up.
        tmp_x = (chr_ptn[patt + 2] & 0xFF) * 2;		//画像横幅
        tmp_y = (chr_ptn[patt + 3] & 0xFF) * 2;		//画像縦幅
        x = x - (tmp_x / 2);
        y = y - (tmp_y / 2);
        draw_chr_sub_sub(app, idx, x, y, pat, pri, alpha, zoom, zoom, 0);
    }

    //キャラ描画拡張
    private void draw_chr_sub(GameLib app, int idx, int x, int y, int pat, int pri, int alpha, int zoom) {
        draw_chr_sub_sub(app, idx, x, y, pat, pri, alpha, zoom, zoom, 0);
    }

    //キャラ描画拡張
    private void draw_chr_sub_sub(GameLib app, int idx, int x, int y, int pat, int pri, int alpha, int zoomX, int zoomY, int zoomFlg) {

        int sizeX, sizeY;	//画像のサイズ
        int cutX = 0, cutY = 0;	//画像の切れ目
        int x_ofs = app.chr_disp_off_x;
        int y_ofs = app.chr_disp_off_y;	//キャラ表示用オフセット
        int draw_chr_line = app.draw_chr_line;

        // Priority rules: below -10000 becomes -1, 0 becomes the y position before clipping, a
        // positive value gets 9216 added, and -10000 to -1 stays as given.
        if (pri < -10000) {
            pri = -1;
        } else if (pri >= 0) {
            if (pri == 0)
                pri = y;
            else
                pri += 9216;
        }

        pat = pat * 4;
        sizeX = chr_ptn[pat + 2] * 2;
        // Clipping applies only when zoomFlg is 0; with any other value the pattern is queued
        // unclipped.
        if (zoomFlg == 0) {
            // Right-edge clip: x 600 with width 68 in a 640-wide view keeps 40.
            if (x + sizeX > app.scr_put_dot_size_x) {
                //画面外(右)
                sizeX = app.scr_put_dot_size_x - x;
                if (sizeX <= 0)
                    return;
            } else if (x + sizeX <= 0) {
                //画面外(左)
                return;
            }

            cutX = 0;
            // A sprite past the left edge keeps its on-screen part: cutX skips the hidden source
            // pixels and x moves to 0.
            if (x < 0) {
                //左端を超えている
                cutX = -x;
                x = 0;
            }
        }

        sizeY = chr_ptn[pat + 3] * 2;
        if (zoomFlg == 0) {
            // The bottom limit is draw_chr_line, not the view height.
            if (y + sizeY > draw_chr_line) {
                //画面外(下)
                sizeY = draw_chr_line - y;
                if (sizeY <= 0)
                    return;
            } else if (y + sizeY <= 0) {
                //画面外(上)
                return;
            }

            cutY = 0;
            if (y < 0) {
                //上端を超えている
                cutY = -y;
                y = 0;
            }
        }
        // Clipping is done in view space; the view's screen offset is added only now.
        x += app.scr_ofs_x;
        y += app.scr_ofs_y;

        // Below 100 percent zoom the sprite is anchored at its bottom centre; zoom 50 on a 68 by
        // 90 sprite with no cut moves it 17 right and 45 down.
        if (zoomX < 100 || zoomY < 100) {		//ズーム用 下中央基準で描画
            if (zoomX < 1 || zoomY < 1)			//倍率0は描画しない
                return;
            if (zoomFlg == 0) {
                x += sizeX / 2 - (sizeX / 2 - cutX) * zoomX / 100;
                y += sizeY - (sizeY - cutY) * zoomY / 100;
            }
        }
        // A sprite is queued only if more than one pixel remains on each axis and idx maps to a
        // loaded image.
        if (cutX >= 0 && cutY >= 0 && sizeY - cutY > 1 && sizeX - cutX > 1 && idx >= 0
             && shared_data.all_img[idx] != -1) {
            // Source position and size are halved back into the table's half units, and the zoom
            // is doubled.
            SprReqSub(shared_data.all_img[idx], x, y, (chr_ptn[pat] * 2 + cutX + x_ofs) / 2,
                              (chr_ptn[pat + 1] * 2 + cutY + y_ofs) / 2, (sizeX - cutX) / 2, (sizeY - cutY) / 2,
                              0, 0, zoomX * 2, zoomY * 2, 0, pri, 0, alpha, 100);
        }
    }

    //キャラ描画切り抜き
    private void draw_chr_cut(GameLib app, int idx, int x, int y, int sx, int sy, int sizX, int sizY,
                              int ofsx, int ofsy, int pri, int alpha, int zoom) {
        // The source offset is subtracted before clipping, so the clip tests apply to the shifted
        // position.
        x -= ofsx;
        y -= ofsy;
        int sizeX, sizeY;	//画像のサイズ
        int cutX, cutY;	//画像の切れ目
        int draw_chr_line = app.draw_chr_line;

        // Unlike draw_chr_sub_sub, every value other than -1 that is -10000 or more is rewritten;
        // for example -5 becomes 9211.
        if (pri < -10000) {
            pri = -1;
        } else if (pri != -1) {
            if (pri == 0)
                pri = y;
            else
                pri += 9216;
        }

        // The same edge clipping as draw_chr_sub_sub is always applied here, using the sizes
        // passed in instead of chr_ptn.
        if (x + sizX > app.scr_put_dot_size_x) {
            sizX = app.scr_put_dot_size_x - x;		//画面外(右)
            if (sizX <= 0)
                return;
        } else if (x + sizX <= 0) {				//画面外(左)
            return;
        }
        cutX = 0;
        if (x < 0) {
            cutX = -x;
            x = 0;
        }

        if (y + sizY > draw_chr_line) {
            sizY = draw_chr_line - y;			//画面外(下)
            if (sizY <= 0)
                return;
        } else if (y + sizY <= 0) {				//画面外(上)
            return;
        }
        cutY = 0;
        if (y < 0) {
            cutY = -y;
            y = 0;
        }
        x += app.scr_ofs_x;
        y += app.scr_ofs_y;
        if (zoom < 100) {		//ズーム用 下中央基準で描画
            if (zoom < 1)			//倍率0は描画しない
                return;
            x += sizX / 2 - (sizX / 2 - cutX) * zoom / 100;
            y += sizY - (sizY - cutY) * zoom / 100;
        }

        if (cutX >= 0 && cutY >= 0 && sizY - cutY > 1 && sizX - cutX > 1 && idx >= 0
         && shared_data.all_img[idx] != -1) {
            // The source comes from sx/sy plus the cut, halved, and no alpha is passed.
            SprReq(shared_data.all_img[idx], x, y, (sx + cutX) / 2, (sy + cutY) / 2,
                                (sizX - cutX) / 2, (sizY - cutY) / 2, 0, 0, zoom * 2, zoom * 2, 0, pri, 0);
        }
    }

    //アクション中のオブジェは描画しない
    private bool obj_draw_chk(GameLib app, int num) {

        //主人公が乗らないでも描画するアクション中
        if ((num == app.ply_act_num && app.ply_act_flg != 4 && app.ply_act_flg != 11)
             || (app.ply_efe_cnt >= 0 && num != 1 && (app.ply_efe_num == 3 || app.ply_efe_num == 4)))
        {
            // The object is hidden when it is the player's action object and the action flag is
            // neither 4 nor 11, or while effect 3 or 4 runs for any character other than 1.
            return false;
        }
        return true;
    }

    //主人公かどうか
    private int ply_disp_chk(GameLib app, int num) {
        // Returns 1 only for a character with flag bit 0 set and type 1, otherwise -1.
        if ((app.gchr_flg[num] & 1) == 0 || app.gchr_char_type[num] != 1)
            return -1;
        return 1;
    }
    //画面内にいるかどうか
    private bool chk_scr_area(GameLib app, int num, int x, int y, int ofs, int mod) {
        int sx, sy;
        /********イベント中のNPCは画面内の何処から回ってくるかわからないので描画したい********/
        if (mod == 0) {
            // In mode 0, characters 0 and 1 during scr_flg[KEY_DIR_1], the player's action object,
            // and characters with flag 0x2000 always count as on screen.
            if ((num < 2 && app.scr_flg[KEY_DIR_1] != 0)
                 || app.ply_act_num == num
                 || (app.gchr_flg[num] & 0x2000) != 0) {
                return true;
            }
            sx = app.gchr_atr_size_x[num];
            sy = app.gchr_atr_size_y[num];
            // A character with no width set is treated as 60 by 60.
            if (sx <= 0) {
                sx = sy = 60;
            }
        } else {
            // Any mode other than 0 tests a point instead of a box.
            sx = 0;
            sy = 0;
        }
        for (int i = 0; i <= app.scr_hensu[451]; i++) {
            // Each view's rectangle is widened by ofs on every side and by 60 more on the left and
            // top; the first view that overlaps returns true.
            if (x + sx > app.v2_scr_x[i] - ofs - 60 && x < app.v2_scr_x[i] + ofs + app.v2_scr_put_dot_size_x[i]
                 && y + sy > app.v2_scr_y[i] - ofs - 60 && y < app.v2_scr_y[i] + ofs + app.v2_scr_put_dot_size_y[i])
                return true;
        }
        return false;
    }
    private void ply_efe_draw_clr(GameLib app) {
        // Clearing the counter resets palette drawing; gctrl_gchr_init calls this while resetting
        // characters.
        app.ply_plt_cnt = 0;		//ＰＡＬ描画初期化
    }
}

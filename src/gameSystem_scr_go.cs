/*
 * Advances scripted message text and filters player input while it is shown. next_msg_set clears
 * the sound requests and message animation flags. When a page is waiting, it clears the message.
 * If scr_msg_idx is -1, it also closes the message window and restores map, character, cursor and
 * save state. cptDraw_clr strips the message bits from cptDrw. scr_go wraps scr_go_sub each call:
 * it zeroes joyTrg and joyCnt while any of several countdowns run, runs scr_go_sub, updates the
 * skip-wait and record flags, and then restores the saved input. State is shared through GameLib
 * fields and msg_skip_wait.
 */
using UnityEngine;
using UnityEngine.UI;

public partial class gameSystem
{

    /***********************************************************************/
    /*      次の文章をセット                                                  */
    /*              (gtDat2.c, gtDat3.c)                            */
    /***********************************************************************/
    private void next_msg_set(GameLib app, int snd_flg)
    {
        /* リクエスト初期化 */
        app.scr_voice_req_flg_bk = app.scr_voice_req_flg;
        app.scr_snd_req_flg = app.scr_bgm_req_flg = app.scr_voice_req_flg = 0;

        /* アニメフラグ初期化 */
        app.mes_vib_flg = 0;
        app.mes_gold_flg = 0;
        app.mes_medal_flg = 0;
        app.mes_clear_save_flg = 0;                 //2013.04.28 Sun
        app.mes_kakin_point_flg = 0;                //2013.08.26
        app.bup_not_clr = false;
        isDisableMessageSound = false;
        isGetItemTbox = false;

        if (app.efe_draw_flg == 0 && snd_flg != 0)
        {
        }

        // 動いて終了時の場合はaft_cmd値を引き継ぐ
        if (!app.mov_next_flg)
        {
            // When mov_next_flg is set, both effect draw fields keep their values; otherwise they
            // restart at zero.
            app.efe_draw_flg = 0;
            app.efe_draw_key_wait = 0;
        }

        // msg_skip_wait only counts down in scr_go while msg_null_flg is 0, so setting it to 1
        // here pauses that countdown.
        app.msg_null_flg = 1;

        if (app.scr_msg_wait != 0)										//	次の文章へ
        {
            // In the KEY_DIR_SC_DN phase, joy_wait is set to 3; in every other phase, not_flip_cnt
            // is set to 2 instead.
            if (app.gamPha == KEY_DIR_SC_DN)
            {
                app.joy_wait = 3;
            }
            else
            {
                app.not_flip_cnt = 2;
            }
            app.mes_fuki_bit = 0;
            app.mes_flg_bit = app.mes_hen_bit = app.mes_befe_bit = app.item_set_flg = app.item_clr_flg = app.top_msg_set_flg = app.tefe_set_flg = 0;
            app.mes_flg_hen_rnd_bit = app.mes_flg_hen_rnd_cnt = 0;

            app.old_scr_msg_wait = 1;
            int savTmp = app.scr_msg_wait_mode;
            scr_msg_clr(app, 0);
            app.scr_msg_wait_mode = savTmp;       //object1のおかげで消されると困る
            // An index of -1 closes the message sequence rather than only turning a page, so
            // window, bust-up, balloon and map state are all reset below.
            if (app.scr_msg_idx == -1)
            {
                app.scr_hensu[261] =
                    app.scr_hensu[262] = -1;
                app.cptDrw &= ~app.msgFlg;
                // The map is flagged for a redraw only when scr_hensu[258] is zero.
                if (app.scr_hensu[258] == 0) app.map_rewrite_flg = 1;

                app.name_win_cod = 999;
                bup_set(app, 0, 3);

                app.yad_plate_flg = 0;
                app.scr_msg_disp_up_flg = 0;
                app.scr_msg_win_put_flg = 0;
                fukidasi_ctrl(app, 253);
                app.scr_msg_fuki_cancel_flg = 0;
                app.scr_msg_fuki_pos_x = 0;

                // An event character that is not the player, has neither bit of 0xC0 set and uses
                // an image number from 0 to 95 turns back to its gchr_make_muki facing.
                if (app.eve_chr_num != app.plyIdx && (app.gchr_flg[app.eve_chr_num] & 0xC0) == 0 &&
                    app.gchr_image_num[app.eve_chr_num] >= 0 && app.gchr_image_num[app.eve_chr_num] <= 95)
                {
                    app.gchr_muki[app.eve_chr_num] = app.gchr_make_muki[app.eve_chr_num];
                }

                if (app.gamPha == 10)
                {
                    app.not_flip_cnt = 3;
                    image_delete(app, 4);
                }
                else if (app.gamPha == KEY_DIR_SC_DN)
                {
                    ctl_img_free(app);
                    if (shared_data.all_img[KEY_DIR_20] != -1)
                    {
                        image_delete(app, KEY_DIR_20);
                    }
                }

                // While characters still move, scr_msg_wait becomes 3 and the cursor flag is left
                // alone. For example, move_chr_cnt 1 with move_aft_eve 5 takes the else branch,
                // while move_chr_cnt 2 always takes this one.
                if (app.move_chr_cnt > 0 && (app.move_aft_eve == -1 || app.move_chr_cnt > 1))
                {
                    app.scr_msg_wait = 3;
                }
                else
                {
                    if (app.scr_flg[KEY_DIR_SC_DN] != 0) app.scr_flg[KEY_DIR_SC_DN] = 0; // カーソル表示許可
                }

                app.scr_unprotect_flg = 0;
                shared_data.sys_window_flg &= ~0x20;
                app.ply_next_pos_wait = 5;
                app.scr_hensu[479] = 0;
                // A mode-3 save runs only when sp_chr_save_chk returns nonzero and scr_hensu[422]
                // is zero.
                if (sp_chr_save_chk(app) != 0 && app.scr_hensu[422] == 0)
                {
                    game_q_save_flg = 0;
                    game_save(app, now_get_game_time(app), 3);
                }
                app.player_walk_end_flg_bk = 0;
                app.player_walk_end_flg = 0;
                // bk_talk_id holds the talk_chk result for the player's current tile and move
                // direction.
                app.bk_talk_id = talk_chk(app, app.plyIdx, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], app.gchr_move_muki[app.plyIdx], 0);

                app.scr_voice_req_flg = 0;
                app.scr_tbox_msg_flg = 0; //2013.11.13 追加
                app.mini_map_draw_wait = 3;
                
                
                clearUpdateBustupPosition();
                clearUpdateBustupPosition();
            }

            mes_worp_chk(app);
            msg_jmp_chk(app);
            app.scr_now_chk_msg = -1;
            app.tbox_wep_idx = 0;
        }

        else if (app.scr_msg_spd > 0)								//早送り速度リセット
        {
            app.scr_msg_spd = 0;
        }
    }

    /// <summary>
    /// cptDrw の MSG_BIT? をクリアする
    /// </summary>
    /// <param name="bupNotClr">0x200 をセットする場合は true</param>
    private void cptDraw_clr(GameLib app, bool bupNotClr)
    {
        // msgFlg bits are cleared first, so SYS_KEY_BUTTON_OFF ends up set when bupNotClr is true,
        // even if msgFlg covered it.
        app.cptDrw &= ~app.msgFlg;

        if (bupNotClr)
        {
            app.cptDrw |= SYS_KEY_BUTTON_OFF;	//バストアップは消さない
        }
    }

    /* -------------------------------------------------------------------- */
    /* 文章表示関数                                                          */
    /*      (object##.c)                                                    */
    /* -------------------------------------------------------------------- */
    private int scr_go(GameLib app, int mode)
    {
        // On the first call that draws text after a call that drew none, input is blanked for the
        // next three calls.
        if (app.scr_msg_draw_cnt_old == 0 && app.scr_msg_draw_cnt != 0)
        {
            app.spc_key_zero_cnt_time = 3;
        }

        int	ret;

        // Input is saved so that the masking below affects only scr_go_sub; it is restored before
        // returning.
        long	joyTrgBk = app.joyTrg;
        long	joyCntBk = app.joyCnt;

        if (app.not_key_zero_cnt_time > 0)
        {
            app.not_key_zero_cnt_time--;

            //早送りのページ表示後、全部出していない状態で、
            //何も表示させない状態にすると、一文字キー押しっぱなしになる問題
            //どうするか困った

            if (app.scr_msg_draw_cnt_old == 0 && app.not_key_zero_cnt_time > 10) app.not_key_zero_cnt_time = 10;

        }

        // Counts consecutive calls with no drawn text, stopping at 2.
        if (app.scr_msg_draw_cnt_old == 0)
        {
            if (app.not_scr_msg_draw_cnt < 2)
            {
                app.not_scr_msg_draw_cnt++;
            }
        }
        else
        {
            app.not_scr_msg_draw_cnt = 0;
        }


        int scr_msg_put_cnt_bk = app.scr_msg_put_cnt;

        // key_zero_cnt_time is armed at 2 when no characters have been put yet, the not-key timer
        // is idle and text was drawn within the last two calls.
        if (app.scr_msg_put_cnt <= 0 && app.not_key_zero_cnt_time == 0 && app.not_scr_msg_draw_cnt < 2)
        {
            app.key_zero_cnt_time = 2;
        }

        if (app.key_zero_cnt_time > 0 || (app.scr_msg_draw_flg_cnt != 0 && app.scr_msg_draw_flg_cnt_max > 0))
        {
            if (app.scr_msg_draw_flg_cnt_max > 0) app.scr_msg_draw_flg_cnt_max--;
            app.key_zero_cnt_time--;
            app.joyTrg = 0;
            app.joyCnt = 0;
        }

        if (app.spc_key_zero_cnt_time > 0)
        {
            app.spc_key_zero_cnt_time--;
            app.joyTrg = 0;
            app.joyCnt = 0;
        }

        // Each active timer blanks input independently, so the longest one decides how many calls
        // are ignored.
        if (app.msg_null_flg==0 && msg_skip_wait > 0)
        {
            msg_skip_wait--;
            app.joyTrg = 0;
            app.joyCnt = 0;
        }

        ret = scr_go_sub(app, mode);

        // When this call completes the message (put count reaches scr_msg_cnt_max), two more
        // input-free calls are queued once msg_null_flg is 0.
        if (scr_msg_put_cnt_bk != app.scr_msg_cnt_max && app.scr_msg_put_cnt == app.scr_msg_cnt_max)
        {
            msg_skip_wait += 2;
        }

        // Once the full message is visible and scr_msg_draw_chk is 0, scr_msg_record becomes 1 and
        // scr_msg_draw_chk becomes 999, so this runs only once per message.
        if (app.scr_msg_record == 0 || scr_msg_put_cnt_bk != app.scr_msg_cnt_max)
        {
            if (app.scr_msg_put_cnt != 0 && app.scr_msg_put_cnt == app.scr_msg_cnt_max && app.scr_msg_draw_chk == 0)
            {
                app.scr_msg_record = 1;
                app.scr_msg_draw_chk = 999;
            }
        }

        app.joyTrg = joyTrgBk;
        app.joyCnt = joyCntBk;

        // The draw count is moved into the old value and zeroed, so the next call's checks compare
        // against this call's count.
        app.scr_msg_draw_cnt_old = app.scr_msg_draw_cnt;
        app.scr_msg_draw_cnt = 0;

        return ret;
    }

}

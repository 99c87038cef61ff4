/*
 * Draws the field characters, their speech bubbles and the flag carried by the player, and
 * advances their per-frame animation state. gchr_disp works out a character's screen position,
 * changes its facing, shake, head-turn and bounce state, and picks a pattern through chr_pat_get.
 * It then draws through gchr_draw_chr, which picks the plain or alpha path. gchr_ptn_add moves the
 * frame counter that chr_pat_get_sub reads. fukidasi_ctrl ages the per-character bubble timers
 * that fukidasi_draw and check_up_ptn read. The routines share state through the GameLib arrays
 * and through app.trans_mode and shared_data.alpha_mode, which are set before a draw and reset to
 * 0 after it.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

using EX_INT = System.Int32;
using size_t = System.Int32;
using Language = System.Int32;

public partial class gameSystem {
    /// <summary>
    /// Bubble pattern table read as [bubble number - 1, column]. Column 0 is the pattern to draw;
    /// column 1 is a second pattern to alternate with, or -1 for a still bubble.
    /// </summary>
    private int [,]hukidasi_ptn_tbl;
    /// <summary>
    /// Bounce speed rows. The tens digit of gchr_old_z picks the row, and element [1] is taken from
    /// the vertical speed each frame.
    /// </summary>
    private int [][]pyon_spd_tbl;



    /// <summary>
    /// tbl holds the source cut in [0..3] and an anchor in [4],[5], which is subtracted from x,y so
    /// the sprite is placed by its anchor. flg 8 sets sprite_hanten_flg for the length of this call
    /// only; it is cleared at the end on every path.
    /// </summary>
    private void draw_chr_trans(GameLib app, int idx, int x, int y, short []tbl, int flg, int alpha) {
        int org_h, org_x, org_y;
        int []tmp_tbl = new int[4];

        org_h = tbl[3];
        org_x = tbl[4];
        org_y = tbl[5];


        if(flg == 8) {
            shared_data.sprite_hanten_flg = 1;
        }
        switch(app.img_type_tbl[idx]) {
        case 1:
            IdrawImageNumCut(idx, x -org_x, y -org_y, tbl[0], tbl[1], tbl[2], org_h);
            break;
        case 2:
            // Each single-bit flag 1,2,4,...,64 maps to trans_mode 1..7, and any other value gives
            // 0. For example, flg 16 gives mode 5.
            switch(flg) {
            case 1:
                app.trans_mode = 1;
                break;
            case 2:
                app.trans_mode = 2;
                break;
            case 4:
                app.trans_mode = 3;
                break;
            case 8:
                app.trans_mode = 4;
                break;
            case 16:
                app.trans_mode = 5;
                break;
            case 32:
                app.trans_mode = 6;
                break;
            case 64:
                app.trans_mode = 7;
                break;
            default:
                app.trans_mode = 0;
                break;
            }
            int dx = x - org_x;
            int dy = y - org_y;
            tmp_tbl[0] = tbl[0];
            tmp_tbl[1] = tbl[1];
            int dw = tbl[2];
            tmp_tbl[2] = dw;
            int dh = tbl[3];
            tmp_tbl[3] = dh;

            // Clips the cut to the left and top screen edges. For example, dx = -5 with width 20
            // leaves width 15 starting at 0.
            if(dx < 0) {
                dw += dx;
                dx = 0;
            }
            if(dy < 0) {
                dh += dy;
                dy = 0;
            }
            // The odd modes 1, 3, 5 and 7 swap width and height.
            if(app.trans_mode == 1 || app.trans_mode == 3
                || app.trans_mode == 5 || app.trans_mode == 7) {
                int swap = dw;
                dw = dh;
                dh = swap;
            }

            if(dw > 0 && dh > 0) {
                app.trans_mode = 0;
            }
            app.trans_mode = 0;
            break;
        }
        shared_data.sprite_hanten_flg = 0;
    }

    private void draw_chr_tbl(GameLib app, int idx, int x, int y, short []tbl) {
        int org_h, org_x, org_y;
        int []tmp_tbl = new int[4];

        org_h = tbl[3];
        org_x = tbl[4];
        org_y = tbl[5];

        // Image type 1 is drawn as a numbered cut at the target point minus the anchor.
        switch(app.img_type_tbl[idx]) {
        case 1:
            IdrawImageNumCut(idx, x - org_x, y - org_y, tbl[0], tbl[1], tbl[2], org_h);
            break;
        case 2:
            int dx = x - org_x;
            int dy = y - org_y;
            tmp_tbl[0] = tbl[0];
            tmp_tbl[1] = tbl[1];
            int dw = tbl[2];
            tmp_tbl[2] = dw;
            int dh = tbl[3];
            tmp_tbl[3] = dh;

            if(dx < 0) {
                dw += dx;
                dx = 0;
            }
            if(dy < 0) {
                dh += dy;
                dy = 0;
            }
            break;
        }
    }

    /* キャラ画像のパターン反映 */
    private int chr_pat_get(GameLib app, int chr, int muki, int cnt) {
        // image_ptn maps a character number to either a pattern-table row or a fixed pattern.
        int pat = app.image_ptn[chr];

        pat = chr_pat_get_sub(app, pat, muki, cnt);

        return pat;
    }

    private int chr_pat_get_sub(GameLib app, int pat, int muki, int cnt) {
        // With bit 0x8000 clear, pat is a row of chr_ptn_tbl, and the column is muki*4 + cnt/10,
        // giving four frames per facing. For example, muki 2 and cnt 37 give column 8 + 3 = 11.
        // With the bit set, the low 15 bits are the fixed pattern, so 0x8005 gives 5.
        if((pat & 0x8000) == 0) {
            pat = chr_ptn_tbl[pat][muki * 4 + cnt / 2 / 5];
        } else {
            pat &= 0x7fff;
        }
        return pat;
    }

    /* キャラ表示 */
    private void gchr_draw_chr(GameLib app, int idx, int x, int y, short pat, int alpha, int rgb_alpha, int kage, int kage_ofy) {
        // The plain path is taken only when both alphas are 100 and additive mode is off. Any
        // other case goes through the alpha drawer.
        if(alpha == 100 && rgb_alpha == 100 && shared_data.alpha_mode != 1) {
            // 通常
            draw_chr(app, idx, x, y, pat, kage, kage_ofy);
        } else {
            draw_chr_alpha(app, idx, x, y, pat, alpha, rgb_alpha, kage, kage_ofy);
        }
    }

    /* キャラ表示 */
    private void gchr_disp(GameLib app, int num) {
        int i, j, dx, dy, kage, kobito, pat, alpha, rgb_alpha, id;
        int dmy = 0;
        int ano_use_num = 0;
        int bno_use_num = app.gchr_image_num[num];

        // Nothing is drawn when the KEY_DIR_18 flag bit is set or the image number is 0. A
        // character at exactly (0,0) is also skipped.
        if((app.gchr_flg[num] & KEY_DIR_18) == 0 && bno_use_num != 0) {
            if(app.gchr_x[num] == 0 && app.gchr_y[num] == 0) return;

            // With this flag bit set, the character is skipped on even sysTim values, so it blinks
            // every other frame.
            if((app.gchr_flg[num] & SYS_KEY_BUTTON_ON) != 0 && (app.sysTim & 1) == 0) return;

            alpha = app.gchr_alpha[num] & 0xff;
            rgb_alpha = 100;

            /* キャラ画面位置 */
            dx = app.gchr_x[num] - app.scr_x + app.map_write_ofx + app.map_stop_err_ofx - screen_ofx;
            // Converts the map position to the screen by subtracting the scroll and adding the map
            // write offsets.
            dy = app.gchr_y[num] - app.scr_y + app.map_write_ofy - screen_ofy;
            // gchr_z is fixed point with 4096 per pixel, so z = 8192 lifts the sprite 2 pixels.
            // The timed offset gchr_ofy is still applied on the frame its timer reaches zero.
            dy -= (int)(app.gchr_z[num]/4096.0f) + app.gchr_ofy[num];
            if(app.gchr_ofy_tim[num] > 0) {
                app.gchr_ofy_tim[num]--;
                if(app.gchr_ofy_tim[num] == 0) {
                    app.gchr_ofy[num] = 0;
                }
            }

            dx += app.gchr_ofs_x[num];
            dy += app.gchr_ofs_y[num];
            // The height in whole pixels is passed on as the shadow offset, so the shadow stays on
            // the ground while the sprite rises.
            id = (int)(app.gchr_z[num] / 4096.0f);

            if(app.gchr_add_pru_cnt[num] != 0) {
                dx += app.gchr_add_pru[num];
            }
            // With bit 0x400000 set, alpha starts at 10 and grows with layer zoom. At zoom 1.2 it
            // becomes 10 + 40 = 50, and from about 1.45 upward it is capped at 100. Below 1.05 it
            // stays at 10.
            if((app.gchr_flg[num] & 0x400000) != 0) {
                alpha = 10;
                if(layer_zoom[1] >= 1.05f) {
                    alpha += (int)((layer_zoom[1] - 1.0f) * 200);
                    if(alpha > 100) alpha = 100;
                }
            }
            // Numbers 110 and up are objects. They are drawn without a shadow and without the
            // facing, shake or bounce handling below, and the method returns after drawing them.
            if(bno_use_num >= 110) {
                kobito = chr_ptn_idx_tbl[bno_use_num][1];  /* 使用する画像識別子 */

                pat = chr_pat_get(app, bno_use_num, app.gchr_muki[num], app.gchr_ptn_cnt[num]);
                // Only number 116 passes this test. It is tiled in 60-pixel steps over its
                // attribute size, so a size of 120x60 draws two copies, at offsets (0,0) and
                // (60,0).
                if((bno_use_num >= 116) && (bno_use_num <= 116)) {
                    for(i = 0; i < app.gchr_atr_size_x[num]; i += 60) {
                        for(j = 0; j < app.gchr_atr_size_y[num]; j += 60) {
                            gchr_draw_chr(app, kobito, dx + i, dy + j, (short)pat, alpha, rgb_alpha, 0, 0);
                        }
                    }
                } else {
                    app.trans_mode = 0;
                    if(app.gchr_ang[num] != 0) {
                        app.trans_mode = app.gchr_ang[num];
                    }
                    // Object 154 facing 0 uses transform 4, or 4 plus the angle when an angle is
                    // set.
                    if(bno_use_num == 154 && app.gchr_muki[num] == 0) {
                        app.trans_mode = 4;
                        if(app.gchr_ang[num] != 0) {
                            app.trans_mode = (short)(app.gchr_ang[num] + 4);
                        }
                    }
                    if(dmy == 0) {
                        gchr_draw_chr(app, kobito, dx, dy, (short)pat, alpha, rgb_alpha, 0, 0);
                        chr_draw_scale_half_flg = 0;
                    }
                    app.trans_mode = 0;
                }
                // Extra passes in additive mode brighten the sprite. Each pass uses alpha
                // blend_add_num*alpha/100, so 50 with alpha 80 draws at 40. alpha_mode is reset
                // afterwards so later draws are not additive.
                if(app.gchr_blend_add_cnt[num] != 0) {
                    shared_data.alpha_mode = 1;
                    app.trans_mode = 0;
                    if(app.gchr_ang[num] != 0) {
                        app.trans_mode = app.gchr_ang[num];
                    }
                    for(i = 0; i < app.gchr_blend_add_cnt[num]; i++) {
                        gchr_draw_chr(app, kobito, dx, dy, (short)pat, app.gchr_blend_add_num[num] * alpha / 100, rgb_alpha, 0, 0);
                    }
                    app.trans_mode = 0;
                    shared_data.alpha_mode = 0;
                }
                return;
            }
            // Numbers 106 to 109 draw nothing.
            if(bno_use_num >= 106) { // キャラ以外
                return;
            }

            kobito = chr_ptn_idx_tbl[bno_use_num][1];  /* 使用する画像識別子 */
            int dat_org_muki = app.gchr_muki[num];
            kage = 0;
            // A talk facing other than -1 overrides the stored facing for pattern choice, without
            // changing gchr_muki.
            if(app.gchr_talk_flg[num] != -1) {
                ano_use_num = app.gchr_talk_flg[num];
            } else {
                ano_use_num = dat_org_muki;
            }

            /* 向き毎０から連番を送る */
            if((app.gchr_flg[num] & 0x800000) != 0) {
                // With bit 0x800000 set, the facing spins forward through 0..3 once per call,
                // wrapping from 3 to 0.
                app.gchr_muki[num]++;
                if(app.gchr_muki[num] > 3) {
                    app.gchr_muki[num] = 0;
                }
                ano_use_num = app.gchr_muki[num];
            }

            // Head-turn: while the count is above zero, the frame counter is pinned to
            // gchr_kubifuri_ptn. Every 10 calls the pinned value swaps between 0 and KEY_DIR_16
            // and one count is used up. When the count runs out, the image number is set to 1.
            if(app.gchr_kubifuri_cnt[num] > 0) {
                app.gchr_ptn_cnt[num] = (sbyte)app.gchr_kubifuri_ptn[num];
                app.gchr_kubifuri_wait[num]--;
                if(app.gchr_kubifuri_wait[num] <= 0) {
                    app.gchr_kubifuri_cnt[num]--;
                    if(app.gchr_kubifuri_cnt[num] <= 0) {
                        app.gchr_image_num[num] = 1;
                    } else {
                        app.gchr_kubifuri_ptn[num] = ((app.gchr_kubifuri_ptn[num] != 0) ? (short)0 : (short)KEY_DIR_16);
                        app.gchr_kubifuri_wait[num] = 10;
                    }
                }
            }

            /* ムキムキ逆に向きを戻す */
            if((app.gchr_flg[num] & 0x10000000) != 0) {
                // With bit 0x10000000 set, the facing spins the other way, wrapping from 0 to 3.
                app.gchr_muki[num]--;
                if(app.gchr_muki[num] < 0) {
                    app.gchr_muki[num] = 3;
                }
                ano_use_num = app.gchr_muki[num];
            }

            /* プルプル */
            if((app.gchr_flg[num] & 0x1000) != 0) {
                // With bit 0x1000 set, gchr_add_pru swaps between 0 and 3 each call, and
                // gchr_add_pru_cnt is cleared.
                app.gchr_add_pru_cnt[num] = 0;
                if(app.gchr_add_pru[num] == 0) {
                    app.gchr_add_pru[num] = 3;
                } else {
                    app.gchr_add_pru[num] = 0;
                }
            }

            /* プヨーン */
            if((app.gchr_flg[num] & int.MinValue) != 0) {
                // gchr_old_z packs two digits. The tens digit picks the pyon_spd_tbl row and the
                // ones digit is read as old_z; 23 gives row 2 and digit 3. Each call lowers the
                // vertical speed by the table step and adds that speed to z.
                int target_z = app.gchr_old_z[num] / 10;
                int old_z = app.gchr_old_z[num] % 10;

                app.gchr_object_z[num] -= pyon_spd_tbl[target_z][1];

                app.gchr_z[num] += app.gchr_object_z[num];
                // On landing, z is clamped to 0. A nonzero ones digit reloads the speed from
                // gchr_make_z so the character bounces again. Otherwise both digits and
                // gchr_rot_add_frame_add are cleared, which ends the bounce.
                if(app.gchr_z[num] <= 0) {
                    app.gchr_z[num] = 0;
                    if(old_z > 0) {
                        app.gchr_object_z[num] = app.gchr_make_z[num];
                    } else {
                        target_z = old_z = 0;
                        app.gchr_rot_add_frame_add[num] = 0;
                    }
                    app.gchr_old_z[num] = target_z * 10 + old_z;
                }
            }

            pat = chr_pat_get(app, bno_use_num, ano_use_num, app.gchr_ptn_cnt[num]);

            /* 旗を持つ */
            if(num == app.plyIdx && app.scr_flg[KEY_DIR_23] != 0 && app.scr_hensu[460] <= 0) {
                app.trans_mode = 0;
                if(ano_use_num == 0) {
                    app.trans_mode = 4;
                }
                if(app.scr_flg[KEY_DIR_23] == 1) {
                    /* 下向きのみ 流星デバイス持ち */
                    int no = 154;
                    kobito = 11;
                    pat = chr_pat_get(app, no, ano_use_num, app.gchr_ptn_cnt[num]);
                    // This call goes straight to draw_chr, so alpha and shadow are ignored for
                    // this pose.
                    draw_chr(app, kobito, dx, dy, (short)pat, 0, 0);
                } else if(app.scr_flg[KEY_DIR_23] == 2) {
                    /* フルセット（向き固定） */
                    int no = 155;
                    int no2 = 241;
                    int xp = 3, yp = 0;
                    // When the lift is over 36 pixels, the flag switches to pattern 242 and moves
                    // to offset (10,4) instead of (3,0).
                    if(app.air_ship_ofy > 36) {
                        no2 = 242;
                        xp = 10;
                        yp = 4;
                    }
                    kobito = 11;
                    pat = chr_pat_get(app, no, ano_use_num, app.gchr_ptn_cnt[num]);
                    // When airship_top_chk is true, both parts are queued with top_draw_chr_req
                    // instead of being drawn at once. The character is raised by air_ship_ofy in
                    // both branches.
                    if(airship_top_chk(app, num)) {
                        top_draw_chr_req(app, KEY_DIR_17,  dx + xp, dy + yp + 36, (short)no2, 70, 100, 0, 1);
                        top_draw_chr_req(app, kobito,  dx, dy - app.air_ship_ofy, (short)pat, alpha, 100, 0, (chr_draw_scale_half_flg != 0) ? 0 : 2);
                    } else {
                        /* 旗 */
                        draw_ptn_sub2(app, no2,  dx + xp, dy + yp + 36, 100, 100, 0, 70, 100, 0, 0, 0, 0, 0, 0);
                        gchr_draw_chr(app, kobito,  dx, dy - app.air_ship_ofy, (short)pat, alpha, rgb_alpha, 0, 0);
                    }
                    chr_draw_scale_half_flg = 0;
                }
                app.trans_mode = 0;
            } else {
                int org_bNo = bno_use_num;
                // For bodies below 96 and for 97, the equipment check on KEY_ALL_WORK_IDX+97
                // switches the body to 11 and takes priority over the one on +65, which switches
                // it to 79. The image and pattern are then looked up again for the new body.
                if(bno_use_num < 96 || bno_use_num == 97) {
                    //装備品チェック
                    if(all_chr_soubi_chk(app, KEY_ALL_WORK_IDX + 97, 0) != 0) {
                        if(bno_use_num != 11) {
                            bno_use_num = 11;
                        }
                    } else if(all_chr_soubi_chk(app, KEY_ALL_WORK_IDX + 65, 0) != 0) {
                        bno_use_num = 79;
                    }
                    kobito = chr_ptn_idx_tbl[bno_use_num][1];  /* 使用する画像識別子 */
                    pat = chr_pat_get(app, bno_use_num, ano_use_num, app.gchr_ptn_cnt[num]);
                } else if(org_bNo != bno_use_num) {
                    kobito = chr_ptn_idx_tbl[bno_use_num][1];  /* 使用する画像識別子 */
                    pat = chr_pat_get(app, bno_use_num, ano_use_num, app.gchr_ptn_cnt[num]);
                }
                app.trans_mode = 0;
                if(app.gchr_ang[num] != 0) {
                    app.trans_mode = app.gchr_ang[num];
                }
                // Characters 1..105 facing 0 use transform 4, or 4 plus the angle, the same rule
                // object 154 uses above.
                if(ano_use_num == 0 && bno_use_num >= 1 && bno_use_num <= 105) {
                    app.trans_mode = 4;
                    if(app.gchr_ang[num] != 0) {
                        app.trans_mode = (short)(app.gchr_ang[num] + 4);
                    }
                }
                if(bno_use_num <= 0) {
                    // For body numbers of 0 or less, the pattern comes from image_ptn[bno_use_num]
                    // + KEY_DIR_2 in either of two cases. The first is a character standing on its
                    // target point, when its image is not 1 or the mini map wait is 0. The second
                    // is any of flag bits 0x840 being set.
                    if((app.gchr_x[num] == app.gchr_object_x[num]
                       && app.gchr_y[num] == app.gchr_object_y[num]
                       && (app.gchr_image_num[num] != 1 || app.mini_map_wait == 0))
                       || (app.gchr_flg[num] & 0x840) != 0) {
                        pat = chr_pat_get_sub(app, app.image_ptn[bno_use_num] + gameSystem.KEY_DIR_2, ano_use_num, app.gchr_ptn_cnt[num]);
                    }
                }
                if((bno_use_num >= 1 && bno_use_num <= 105) || bno_use_num == 98 || bno_use_num == 100 || bno_use_num == 105) {
                    // Bodies 1..104 get a shadow unless flag bit 0x40000000 is set. Body 105 never
                    // gets one.
                    if(bno_use_num != 105 && (app.gchr_flg[num] & 0x40000000) == 0) {
                        kage = 1;
                    }
                }

                gchr_draw_chr(app, kobito, dx, dy, (short)pat, alpha, rgb_alpha, kage, id);

                // Same additive extra passes as for objects. Here trans_mode keeps the value
                // chosen above for the body.
                if(app.gchr_blend_add_cnt[num] != 0) {
                    shared_data.alpha_mode = 1;
                    for(i = 0; i < app.gchr_blend_add_cnt[num]; i++) {
                        gchr_draw_chr(app, kobito, dx, dy, (short)pat, app.gchr_blend_add_num[num] * alpha / 100, rgb_alpha, 0, 0);
                    }
                    shared_data.alpha_mode = 0;
                }
                app.trans_mode = 0;
            }
        }
    }

    /* キャラのパターン進行 */
    private void gchr_cnt_ctrl(GameLib app, int num) {
        // Frames do not advance while the KEY_DIR_18 bit is set, the same bit that stops gchr_disp
        // from drawing.
        if((app.gchr_flg[num] & KEY_DIR_18) == 0) {
            gchr_ptn_add(app, num, 1);
        }
    }

    private void gchr_ptn_add(GameLib app, int num, int add) {
        int pat = app.image_ptn[app.gchr_image_num[num]];
        // Fixed patterns (bit 0x8000) have no frames to advance, and the USER_KEY_BUTTON_MAX flag
        // bit also freezes them.
        if((pat & 0x8000) == 0 && (app.gchr_flg[num] & USER_KEY_BUTTON_MAX) == 0) {
            if((app.gchr_flg[num] & 0x1000000) != 0) {
                add *= 2;
            }
            // The counter wraps at 40, which keeps cnt/10 in 0..3. Flag bit 0x1000000 doubles the
            // step, so 38 + 2 gives 0.
            app.gchr_ptn_cnt[num] = (sbyte)((app.gchr_ptn_cnt[num] + add) % 40);
            // A -1 in the table marks the end of a shorter loop. For example, if the counter
            // reaches 20 and column muki*4+2 holds -1, it restarts at 0.
            if(chr_ptn_tbl[app.image_ptn[app.gchr_image_num[num]]][app.gchr_muki[num] * 4 + app.gchr_ptn_cnt[num] /2/5] == -1) {
                app.gchr_ptn_cnt[num] = 0;
            }
        }
    }

    /* 吹き出し制御 */
    private void fukidasi_ctrl(GameLib app, int mode) {
        // All 190 slots are scanned. mode -1 clears every bubble, and any other mode clears the
        // bubbles whose gchr_fuk_mode equals it.
        for(int i = 0; i < 190; i++) {
            if(app.gchr_fuk_mode[i] == (sbyte)mode || mode == -1) {
                app.gchr_fuk[i] = -1;
                app.gchr_fuk_move_cnt[i] = 0;
            } else if(mode == 100 && app.gchr_fuk[i] != -1) {
                if(app.gchr_fuk_mode[i] < 100) {
                    // Modes whose low byte is 254 or 253 are never counted down. Other modes count
                    // down, and past zero the bubble is removed.
                    if((short)(app.gchr_fuk_mode[i] & 0xff) != 254 &&
                       (short)(app.gchr_fuk_mode[i] & 0xff) != 253) { /*残り時間と常駐*/
                        app.gchr_fuk_mode[i]--;
                        if(app.gchr_fuk_mode[i] < 0) {
                            app.gchr_fuk_mode[i] = -1;
                            app.gchr_fuk[i] = -1;
                        }
                    }
                    if(app.gchr_fuk_move_cnt[i] > 0) {
                        app.gchr_fuk_move_cnt[i]--;
                    }
                }
            }
        }
    }

    /* 吹き出し表示 */
    private void fukidasi_draw(GameLib app) {
        int ptn, pat, i, px , py;
        // parena_ptn_ofs has five rows so that talk pattern 4 has an entry. Only row 2 shifts the
        // sprite, by 4 pixels up.
        int []parena_ptn = new int[] {0,1,2,3};
        int [,]parena_ptn_ofs = new int[,] {{0,0},{0,0},{0,4},{0,0},{0,0}};
        int []talk_ptn = new int[]{3,4,3,2};
        // Scans from the highest character index down to 0, drawing only live characters inside
        // the scroll area.
        for(i = app.eveChrCnt - 1; i >= 0; i--) {  /* 大きいNOにキャラだけ入っていることを想定 */
            if(gchr_chk_life(app, i)) {
                if(chk_scr_area(app, i, app.gchr_x[i], app.gchr_y[i], 0, 0)) {
                    if((app.gchr_flg[i] & KEY_DIR_18) == 0) {
                        if(app.gchr_image_num[i] != 0) {
                            ptn = check_up_ptn(app, i);
                            if(ptn != -1) {
                                // The bubble sits 3 pixels right of the character's screen x, and
                                // 5*KEY_DIR_SC_UP pixels above the raised position.
                                px = app.gchr_x[i] - app.scr_x + app.map_write_ofx + app.map_stop_err_ofx - screen_ofx + 3;
                                py = app.gchr_y[i] - app.scr_y + app.map_write_ofy - screen_ofy;
                                py -= (int)(app.gchr_z[i]/4096.0f);
                                int offset = 0;
                                draw_ptn(app, 217, px, py - KEY_DIR_SC_UP * 5 - offset);
                                if(app.gchr_fuk_move_cnt[i] == 0) {
                                    // A two-pattern bubble alternates every 4 ticks of sysTim. The
                                    // symbol is hidden while gchr_fuk_move_cnt is nonzero.
                                    pat = hukidasi_ptn_tbl[ptn - 1, 0];
                                    if(hukidasi_ptn_tbl[ptn - 1, 1] != -1) {
                                        pat = hukidasi_ptn_tbl[ptn - 1, app.sysTim / 4 % 2];
                                    }
                                    draw_ptn(app, pat, px + 1, py - KEY_DIR_SC_UP * 5 - offset);
                                }
                            }
                        }
                        // Characters with bit 0x200000 show a talk prompt. This happens only when
                        // the player is closer than KEY_ALL_WORK_IDX, no script lock is on and no
                        // message is waiting.
                        if((app.gchr_flg[i] & 0x200000) != 0 && !Scr_lock_chk(app) && app.scr_msg_wait == 0) {
                            if(get_distance(app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], app.gchr_x[i], app.gchr_y[i]) < KEY_ALL_WORK_IDX) {
                                // The counter starts at KEY_DIR_SC_UP and counts down. On reaching
                                // zero it is set to -1, which marks the opening animation as done
                                // so it does not restart.
                                if(app.gchr_fuk_move_cnt[i] == 0) {
                                    app.gchr_fuk_move_cnt[i] = KEY_DIR_SC_UP;
                                } else if(app.gchr_fuk_move_cnt[i] > 0) {
                                    app.gchr_fuk_move_cnt[i]--;
                                    if(app.gchr_fuk_move_cnt[i] == 0) {
                                        app.gchr_fuk_move_cnt[i] = -1;
                                    }
                                }
                                px = app.gchr_x[i] - app.scr_x + app.map_write_ofx + app.map_stop_err_ofx - screen_ofx;
                                py = app.gchr_y[i] - app.scr_y + app.map_write_ofy - screen_ofy;
                                py -= (int)(app.gchr_z[i]/4096.0f);
                                if(app.gchr_fuk_move_cnt[i] > 0) {
                                    // During the opening, the frame is 3 - (cnt/4 % 4). For
                                    // example, cnt 12 gives frame 0 and cnt 4 gives frame 2.
                                    ptn = parena_ptn[3 - ((app.gchr_fuk_move_cnt[i] / 4 % 4))];
                                    draw_ptn(app, 217 + ptn, px - parena_ptn_ofs[ptn,0], py - KEY_DIR_SC_UP * 5 - parena_ptn_ofs[ptn,1]);
                                } else {
                                    // After the opening, the prompt alternates between frames 3
                                    // and 4 every 4 ticks.
                                    ptn = talk_ptn[app.sysTim / 4 % 2];
                                    draw_ptn(app, 217 + ptn, px - parena_ptn_ofs[ptn,0], py - KEY_DIR_SC_UP * 5 - parena_ptn_ofs[ptn,1]);
                                }
                                if(ptn >= 3 || app.gchr_fuk_move_cnt[i] <= 0) {
                                    draw_ptn(app, 218, px, py - KEY_DIR_SC_UP * 5);
                                }
                            } else {
                                // Moving out of range resets the counter, so the opening plays
                                // again on the next approach.
                                app.gchr_fuk_move_cnt[i] = 0;
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns a 1-based bubble number, or -1 for none. The event-driven value from scr_hensu[272 +
    /// event - 1] is overridden by an explicit gchr_fuk, and gchr_rinsetu_idx matching this
    /// character forces 1 over both.
    /// </summary>
    private int check_up_ptn(GameLib app, int chr_num) {
        int ptn = -1;
        if(chr_num >= 0) {
            if(app.gchr_eve[chr_num] != 0) {
                ptn = app.scr_hensu[272 + app.gchr_eve[chr_num] - 1];
                // A 0 in the script variable means no bubble.
                if(ptn == 0) {
                    ptn = -1;
                }
            }
            /* 吹き出し指定機能 */
            if(app.gchr_fuk[chr_num] != -1) {
                ptn = app.gchr_fuk[chr_num];
            }
            if(gchr_rinsetu_idx == chr_num) {
                ptn = 1;
            }
        }
        return ptn;
    }
}

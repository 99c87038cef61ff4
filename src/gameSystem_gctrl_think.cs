public partial class gameSystem
{
    /// <summary>
    /// Set to -1 together with fairy_last_jump_flg being cleared, on every call of gctrl_gchr_think
    /// that finds route_move exactly zero.
    /// </summary>
    private int fairy_rechk_distance;
    /// <summary>
    /// Receives the same -1 reset as fairy_rechk_distance when route_move reaches zero.
    /// </summary>
    private int fairy_rechk_dir;

    /// <summary>
    /// Per-call update for character num. Early exits return 1 when the character is culled, dead,
    /// or shut out while a player action runs. Otherwise it returns d: the result of ply_act_go or
    /// gctrl_gchr_move_add, 0 after a character switch, or 1 when the player completes a cell step
    /// under the move-end flag. Once the character sits on its target (n nonzero), the next step of
    /// the route that move_chr_chk selects is applied.
    /// </summary>
    private int gctrl_gchr_think(gameSystem.GameLib app, int num, int flg)
    {
        sbyte a;
        int b;
        int c;
        int d;
        int e;
        int f;
        int g;
        int h;
        int l;
        int m;
        // n nonzero means the character is settled at its target and may take its next route step
        // this call; the still-moving branch clears it.
        int n = 1;
        // Positive values count down once per call, zero resets the fairy tracking, and negative
        // values leave everything alone. If route_move is armed at 3 and the re-arm condition then
        // stops holding, the next calls see 3→2, 2→1 and 1→0, and the fourth call performs the
        // reset.
        if (route_move > 0)
        {
            route_move--;
        }
        else if (route_move == 0)
        {
            fairy_rechk_distance = -1;
            fairy_rechk_dir = -1;
            fairy_last_jump_flg = 0;
        }

        // The re-arm happens after the countdown. While sys_save[KEY_DIR_14] is zero and either
        // next-position coordinate is not -1, route_move is held at 3 and the fairy reset is
        // postponed.
        if (app.sys_save[KEY_DIR_14] == 0)
        {
            if (app.ply_next_pos_x != -1 || app.ply_next_pos_y != -1)
            {
                route_move = 3;
            }
        }

        // m == 1 means skip this character this call. It is set for non-player characters (num >=
        // 2) of char type 1 that are not the acting character and for which scroll_area_chk
        // returns 0.
        m = 0;
        if (num >= 2 && app.gchr_move_type[num] != 9 && app.gchr_char_type[num] == 1 && app.ply_act_num != num && scroll_area_chk(app, app.gchr_x[num], app.gchr_y[num]) == 0)
        {
            m = 1;
        }

        // Off-screen characters that are not type 9, lack flag 65536 and are not atr type 1 are
        // thinned to every other call by parity. For num 5 (odd), the call is skipped when
        // game_think_cnt is odd and processed (m = -1) when it is even. This overwrites the m
        // chosen above.
        if (app.gchr_move_type[num] != 9 && (app.gchr_flg[num] & 65536) == 0 && app.gchr_atr_type[num] != 1 && !chk_scr_area(app, num, app.gchr_x[num], app.gchr_y[num], KEY_ALL_WORK_IDX, 0))
        {
            if ((app.game_think_cnt & 1) == (num & 1))
            {
                m = 1;
            }
            else
            {
                m = -1;
            }

        }

        // l indexes the move_* route tables for this character; -1 means it has no route.
        l = move_chr_chk(app, num);
        // Skip when culled, when gchr_chk_life fails, or when the character is off screen, lacks
        // flag 8192, has no route and is not type 5. m == -1 does not force processing; it only
        // prevents the m == 1 skip.
        if (m == 1 || !gchr_chk_life(app, num) || (app.gchr_flg[num] & 8192) == 0 && l == -1 && app.gchr_move_type[num] != 5 && !chk_scr_area(app, num, app.gchr_x[num], app.gchr_y[num], KEY_ALL_WORK_IDX, 0))
        {
            // A pending out count is converted before leaving: flag 16 is set, think_cnt becomes
            // KEY_ALL_WORK_IDX and the count is cleared, so this happens once.
            if (app.gchr_out_cnt[num] > 0)
            {
                app.gchr_flg[num] = app.gchr_flg[num] | 16;
                app.gchr_think_cnt[num] = KEY_ALL_WORK_IDX;
                app.gchr_out_cnt[num] = 0;
            }

            return 1;
        }

        // Type 5 characters keep their earlier bef position; they move through gctrl_gchr_move
        // further down instead of the target-chasing branch.
        if (app.gchr_move_type[num] != 5)
        {
            app.gchr_bef_x[num] = app.gchr_x[num];
            app.gchr_bef_y[num] = app.gchr_y[num];
        }

        d = 0;
        // f is passed as the last argument of gctrl_gchr_move. It becomes 2 for large characters
        // (image number below 110 and width over 60) and stays 1 otherwise.
        f = 1;
        if (app.gchr_image_num[num] < 110 && app.gchr_atr_size_x[num] > 60)
        {
            f = 2;
        }

        // While a player action runs, most characters are skipped with 1. With flag 10, any num >=
        // 2 other than ply_act_num is skipped. If scr_hensu[4084] has the KEY_DIR_SHARP bit set,
        // and the flag is not 11 with num < 2, only ply_act_num and plyIdx continue. Otherwise
        // only ply_act_num continues (unless flag 11 coincides with move_masu_flg 2), and flag 11
        // skips every num >= 2.
        if (app.ply_act_flg > 0)
        {
            if (app.ply_act_flg == 10 && num >= 2 && app.ply_act_num != num)
            {
                return 1;
            }

            if ((app.ply_act_flg != 11 || num >= 2) && (app.scr_hensu[4084] & KEY_DIR_SHARP) != 0)
            {
                if (num != app.ply_act_num && num != app.plyIdx)
                {
                    return 1;
                }
            }
            else
            {
                if (app.ply_act_flg != 11 || app.move_masu_flg != 2)
                {
                    if (num != app.ply_act_num)
                    {
                        return 1;
                    }
                }

                if (app.ply_act_flg == 11 && num >= 2)
                {
                    return 1;
                }
            }

            // Survivors run the action step; its result becomes the return value, and n stays 1 so
            // route handling below still runs.
            d = ply_act_go(app, num);
        }
        else
        {
            // During player effects 3 to 5 with a non-negative counter, every character except the
            // player is skipped. The player takes no movement branch here but still reaches the
            // arrival handling below.
            if (app.ply_efe_num >= 3 && app.ply_efe_num <= 5 && app.ply_efe_cnt >= 0)
            {
                if (num != app.plyIdx)
                {
                    return 1;
                }
            }
            else if (app.gchr_move_type[num] == 5)
            {
                // Type 5 moves only while the player is alive. With positive speed it steps along
                // gchr_move_muki once think_cnt has counted down to 0, and the count is floored at
                // 0. With zero or negative speed it runs mov_flor_flg_chk instead.
                if (app.plyDth == 0)
                {
                    g = app.gchr_spd[num];
                    if (g > 0)
                    {
                        if (app.gchr_think_cnt[num] == 0)
                        {
                            gctrl_gchr_move(app, num, app.gchr_move_muki[num], (short)g, 3, app.gchr_spd[num], f);
                        }
                        else
                        {
                            app.gchr_think_cnt[num]--;
                            if (app.gchr_think_cnt[num] < 0)
                            {
                                app.gchr_think_cnt[num] = 0;
                            }
                        }
                    }
                    else
                    {
                        mov_flor_flg_chk(app, num);
                    }
                }
            }
            else if (num == app.plyIdx && (app.ply_fmov_x[num] != app.gchr_object_x[num] * 65536 || app.ply_fmov_y[num] != app.gchr_object_y[num] * 65536) || (num != app.plyIdx && (app.gchr_x[num] != app.gchr_object_x[num] || app.gchr_y[num] != app.gchr_object_y[num]) || (app.gchr_old_z[num] != 0 || app.gchr_add_pru_cnt[num] != 0 || app.gchr_rot_add[num] != 0)))
            {
                // This branch runs while the character is still away from its target or has motion
                // pending. The player compares its 16.16 fixed-point ply_fmov position with object
                // * 65536, others compare integer positions, and a pending hop, pru count or
                // rotation also qualifies. Clearing n blocks the next route step unless everything
                // finishes within this call.
                n = 0;
                // Within one speed step of the next-position target on an axis, that axis's key
                // bits are dropped: &= -193 clears bits 64 and 128 for x, and &= -10 clears bits 1
                // and 8 for y. Example: target x 103, x 100, speed 4 gives p = 3 < 4, so the x
                // bits are cleared.
                if (num == app.plyIdx && app.sys_save[KEY_DIR_14] <= 1 && app.ply_next_pos_key != 0L)
                {
                    int p = app.ply_next_pos_x - app.gchr_x[num];
                    int r = app.ply_next_pos_y - app.gchr_y[num];
                    if (p < 0)
                    {
                        p *= -1;
                    }

                    if (r < 0)
                    {
                        r *= -1;
                    }

                    if (p < app.gchr_spd[num])
                    {
                        app.ply_next_pos_key &= -193L;
                    }

                    if (r < app.gchr_spd[num])
                    {
                        app.ply_next_pos_key &= -10L;
                    }
                }

                // Advances the character toward its target; the result becomes the return value
                // unless the key switch below overrides it.
                d = gctrl_gchr_move_add(app, num, 1, l);
                app.gchr_stp_cnt[num] = 0;
                // Runs once while chg_key_flgw is -1, because both paths set it to 6. With a key
                // bit in mask 549453824 and scr_hensu[430] and [431] both 0 or 1, the controlled
                // character is switched, unless scr_hensu[4084] & 76 or scr_flg[1652] blocks it.
                // Otherwise only the joystick state is cleared.
                if (num == app.plyIdx && app.chg_key_flgw == -1L)
                {
                    if ((app.chg_key_flg & 549453824L) != 0L && app.scr_hensu[430] >= 0 && app.scr_hensu[430] < 2 && app.scr_hensu[431] >= 0 && app.scr_hensu[431] < 2)
                    {
                        app.chg_key_flgw = 6L;
                        app.chg_key_flg = 0L;
                        app.last_sepa_cnt = 6;
                        if ((app.scr_hensu[4084] & 76) == 0 && app.scr_flg[1652] == 0)
                        {
                            ply_main_chg(app);
                            // When continue_flg is 2, sp_chr_save is not called and last_sepa_cnt
                            // is set to KEY_DIR_6 instead.
                            if (app.continue_flg != 2)
                            {
                                sp_chr_save(app, app.scr_hensu[460], app.scr_hensu[461]);
                            }
                            else
                            {
                                app.last_sepa_cnt = KEY_DIR_6;
                            }

                            // All four input words are zeroed after the switch so no held or
                            // triggered key is seen again by later reads this frame.
                            app.joyTrg = app.joy = app.joyAdd = app.joyAddTrg = 0L;
                            snd_req_sub(app, KEY_DIR_10, 1);
                            d = 0;
                        }
                    }
                    else
                    {
                        app.chg_key_flgw = 6L;
                        app.joy = app.joyTrg = 0L;
                        d = 0;
                    }
                }

                app.gchr_stp_cnt[num] = 0;
                // The pru value alternates between 3 and 0, and the count drops on each call that
                // finds it at 0. Count 2 with pru 3 runs: pru 0; count 1 with pru 3; pru 0; count
                // 0 with pru left at 0.
                if (app.gchr_add_pru_cnt[num] != 0)
                {
                    if (app.gchr_add_pru[num] == 0)
                    {
                        app.gchr_add_pru_cnt[num]--;
                        if (app.gchr_add_pru_cnt[num] == 0)
                        {
                            app.gchr_add_pru[num] = 0;
                        }
                        else
                        {
                            app.gchr_add_pru[num] = 3;
                        }
                    }
                    else
                    {
                        app.gchr_add_pru[num] = 0;
                    }
                }

                // The last decimal digit of rot_add is the delay in calls between quarter turns,
                // and values below KEY_DIR_6 turn by -1 instead of +1. Each time the low byte of
                // rot_cnt reaches the delay, facing steps and wraps into 0..3. The rotation ends
                // when facing returns to rot_muki, which route setup stores as the starting
                // facing, so a full turn is four steps. Example: rot_add 20 gives delay 0, one
                // step per call.
                if (app.gchr_rot_add[num] != 0)
                {
                    int u = app.gchr_rot_add[num] % 10;
                    h = 1;
                    if (app.gchr_rot_add[num] < KEY_DIR_6)
                    {
                        h = -1;
                    }

                    if ((app.gchr_rot_cnt[num] & 255) >= u)
                    {
                        app.gchr_muki[num] += (sbyte)h;
                        app.gchr_muki[num] &= 3;
                        if (app.gchr_muki[num] == app.gchr_rot_muki[num])
                        {
                            app.gchr_rot_add[num] = 0;
                        }

                        app.gchr_rot_cnt[num] = 0;
                    }
                    else
                    {
                        app.gchr_rot_cnt[num]++;
                    }
                }

                // Hop physics: object_z works as vertical velocity, lowered by SYS_KEY_BUTTON_ON
                // each call and added to z. A nonzero bef_z also spins facing one step per call,
                // -1 when it is 1 and +1 otherwise. On landing (z <= 0), z is clamped, one hop is
                // consumed, and velocity restarts from make_z while hops remain.
                if (app.gchr_old_z[num] != 0)
                {
                    if (app.gchr_bef_z[num] != 0)
                    {
                        h = 1;
                        if (app.gchr_bef_z[num] == 1)
                        {
                            h = -1;
                        }

                        app.gchr_muki[num] += (sbyte)h;
                        app.gchr_muki[num] &= 3;
                    }

                    app.gchr_object_z[num] -= SYS_KEY_BUTTON_ON;
                    app.gchr_z[num] += app.gchr_object_z[num];
                    if (app.gchr_z[num] <= 0)
                    {
                        app.gchr_z[num] = 0;
                        app.gchr_old_z[num]--;
                        if (app.gchr_old_z[num] > 0)
                        {
                            app.gchr_object_z[num] = app.gchr_make_z[num];
                        }
                    }
                }
                else if (l != -1 && app.gchr_x[num] == app.gchr_object_x[num] && app.gchr_y[num] == app.gchr_object_y[num] && app.gchr_old_z[num] == 0 && app.gchr_add_pru_cnt[num] == 0 && app.gchr_rot_add[num] == 0)
                {
                    // When every pending motion has finished within this call and a route exists,
                    // n is set again so the next route step is applied immediately instead of one
                    // call later.
                    n = 1;
                }
            }
            else if (app.ply_act_num == num && ply_status_chk(app, 0))
            {
                // The acting character is pinned on top of the player. x is copied, and y is the
                // player's y minus (height - 1) plus 8; player y 300 with height 60 gives 300 - 59
                // + 8 = 249. For ply_act_num 1, facing is also copied.
                if (app.ply_act_num == 1)
                {
                    app.gchr_muki[num] = app.gchr_move_muki[num] = app.gchr_muki[app.plyIdx];
                }

                b = app.gchr_y[app.plyIdx] - (app.gchr_atr_size_y[app.ply_act_num] - 1) + 8;
                app.gchr_x[app.ply_act_num] = app.gchr_object_x[app.ply_act_num] = app.gchr_x[app.plyIdx];
                app.gchr_y[app.ply_act_num] = app.gchr_object_y[app.ply_act_num] = (short)b;
                // Indices below 2 also keep 16.16 fixed-point positions, which must track the
                // integer position or the still-moving test above would fire.
                if (app.ply_act_num < 2)
                {
                    app.ply_fmov_x[app.ply_act_num] = app.gchr_x[app.ply_act_num] * 65536;
                    app.ply_fmov_y[app.ply_act_num] = app.gchr_y[app.ply_act_num] * 65536;
                }
            }
        }

        // Arrival handling, skipped for characters with flag 2; bit 512 is cleared first (&=
        // -513).
        if (n != 0 && (app.gchr_flg[num] & 2) == 0)
        {
            app.gchr_flg[num] &= -513;
            // With the move-end flag, bits 64 and 128 are set and the character takes a step of 60
            // / cel_move_cnt units facing the opposite way ((muki + 2) & 3); cel_move_cnt must be
            // nonzero. Example: cel_move_cnt 4 gives a step of 15.
            if ((app.gchr_flg[num] & SYS_KEY_BUTTON_MOVE_END) != 0)
            {
                c = -1;
                app.gchr_flg[num] = app.gchr_flg[num] | 192;
                a = (sbyte)(app.gchr_muki[num] + 2 & 3);
                e = 60 / cel_move_cnt;
                gctrl_gchr_move(app, num, a, (short)e, 1, e, f);
                if (num == app.plyIdx)
                {
                    // Only the player probes the tile ahead. Results from 0 to atrWlk[3] cause no
                    // change. Results above that, up to atrWlk[5], start ply_srp with a count of
                    // 8.
                    c = talk_chk(app, num, app.gchr_x[num], app.gchr_y[num], app.gchr_muki[num], 3);
                    if (app.atrWlk[3] > 0 && c >= 0 && c <= app.atrWlk[3])
                    {
                    }
                    else if (app.atrWlk[5] > 0 && c >= 0 && c <= app.atrWlk[5])
                    {
                        app.ply_srp_flg = 1;
                        app.ply_srp_cnt = 8;
                    }

                    d = 1;
                }

                // c stays -1 for non-players. -1049793 is ~1049792 and clears bits 1048576, 1024,
                // 128 and 64. With bit 1048576 set and no probe result, the clear waits until
                // gchr_stp_cnt is positive. Otherwise it clears at once, re-aligns move_muki
                // unless ply_srp is active, and caps dam_cnt at 6.
                if (c < 0 && (app.gchr_flg[num] & 1048576) != 0)
                {
                    if (app.gchr_stp_cnt[num] > 0)
                    {
                        app.gchr_flg[num] &= -1049793;
                    }
                }
                else
                {
                    app.gchr_flg[num] &= -1049793;
                    if (app.ply_srp_flg == 0)
                    {
                        app.gchr_move_muki[num] = app.gchr_muki[num];
                    }

                    if (app.gchr_dam_cnt[num] > 6)
                    {
                        app.gchr_dam_cnt[num] = 6;
                    }
                }
            }
            else if (app.gchr_out_cnt[num] != 0)
            {
                // A character with an out count turns one direction step whenever the count's low
                // two bits are zero, which happens once per multiple of 4.
                if ((app.gchr_out_cnt[num] & 3) == 0)
                {
                    app.gchr_muki[num] = app.gchr_move_muki[num] = (sbyte)(app.gchr_muki[num] + 1 & 3);
                }
            }

            // Route stepping. A positive wait is counted down first; a step is then taken while
            // move_pos_idx < move_pos_cnt; at the end the route either restarts at 0 (loop flag)
            // or the character is removed.
            if (l != -1)
            {
                if (app.move_wait_time[l] > 0)
                {
                    app.move_wait_time[l]--;
                    // While waiting, holding _KEY_DIR_SELECT with scr_flg[59] set raises
                    // shared_data.frate_high to 200; this applies to character 0 only.
                    if ((app.joy & _KEY_DIR_SELECT) != 0L && app.scr_flg[59] != 0 && num == 0)
                    {
                        shared_data.frate_high = 200;
                    }
                }
                else if (app.move_pos_idx[l] < app.move_pos_cnt[l])
                {
                    int x = 0;
                    int y;
                    int z = 0;
                    // The step's point becomes the new target; the still-moving branch walks there
                    // on later calls unless a jump places the character directly.
                    app.gchr_object_x[num] = app.move_pos_x[l][app.move_pos_idx[l]];
                    app.gchr_object_y[num] = app.move_pos_y[l][app.move_pos_idx[l]];
                    // Jump kind 2 places the character directly for anyone. Any other nonzero kind
                    // records a warp for the player (position, facing, map, local_map_jmp 2,
                    // scr_hensu[257] = 6, and a quick-save request when scr_hensu[422] is 0)
                    // without moving it here. Other characters are placed directly and have their
                    // view re-evaluated.
                    if (app.move_jmp[l][app.move_pos_idx[l]] == 2)
                    {
                        app.gchr_x[num] = app.move_pos_x[l][app.move_pos_idx[l]];
                        app.gchr_y[num] = app.move_pos_y[l][app.move_pos_idx[l]];
                        if (num < 2)
                        {
                            app.ply_fmov_x[num] = app.gchr_x[num] * 65536;
                            app.ply_fmov_y[num] = app.gchr_y[num] * 65536;
                        }
                    }
                    else if (app.move_jmp[l][app.move_pos_idx[l]] != 0)
                    {
                        if (app.plyIdx == num)
                        {
                            app.player_walk_end_flg_bk = app.player_walk_end_flg;
                            app.worpPosX = app.move_pos_x[l][app.move_pos_idx[l]];
                            app.worpPosY = app.move_pos_y[l][app.move_pos_idx[l]];
                            app.worpMuki = app.gchr_muki[num];
                            app.worpMap = app.mapNum;
                            app.local_map_jmp = 2;
                            app.scr_hensu[257] = 6;
                            if (app.scr_hensu[422] == 0)
                            {
                                app.q_save_flg = true;
                            }
                        }
                        else
                        {
                            app.gchr_x[num] = app.move_pos_x[l][app.move_pos_idx[l]];
                            app.gchr_y[num] = app.move_pos_y[l][app.move_pos_idx[l]];
                            if (num < 2)
                            {
                                app.ply_fmov_x[num] = app.gchr_x[num] * 65536;
                                app.ply_fmov_y[num] = app.gchr_y[num] * 65536;
                            }
                            c = v2_chr_view_chk(app, num);
                            if (c != -1)
                            {
                                gctrl_char_view_change(app, num);
                            }
                        }
                        // z marks that this step jumped; it gates copying the sub character's warp
                        // position below.
                        z = 1;
                    }

                    // Speed comes from the step and is used by the movement code on following
                    // calls.
                    app.gchr_spd[num] = app.move_spd[l][app.move_pos_idx[l]];
                    // Facing from the route applies unless flag 128 is set without flg2 bit 8. A
                    // muki of 127 means "face the target". The angle from sub_deg_get plus
                    // KEY_DIR_31 is divided into 90-degree sectors and wrapped into 0..3; facing
                    // is left unchanged when the character already stands on the point.
                    if ((app.gchr_flg[num] & 128) == 0 || (app.gchr_flg2[num] & 8) != 0)
                    {
                        if (app.move_muki[l][app.move_pos_idx[l]] == 127)
                        {
                            if (app.gchr_x[num] != app.move_pos_x[l][app.move_pos_idx[l]] || app.gchr_y[num] != app.move_pos_y[l][app.move_pos_idx[l]])
                            {
                                short i;
                                i = sub_deg_get(app, app.gchr_x[num], app.gchr_y[num], app.gchr_object_x[num], app.gchr_object_y[num]);
                                app.gchr_move_muki[num] = app.gchr_muki[num] = (sbyte)((i + KEY_DIR_31) / 90 & 3);
                                if (num == app.plyIdx)
                                {
                                    app.worpMuki = app.gchr_move_muki[num];
                                }

                                app.gchr_talk_flg[num] = -1;
                                if (num < 2)
                                {
                                    app.ply_fmov_muki[num] = app.gchr_move_muki[num];
                                }

                                x = 1;
                            }
                        }
                        else
                        {
                            app.gchr_move_muki[num] = app.gchr_muki[num] = app.move_muki[l][app.move_pos_idx[l]];
                            if (num == app.plyIdx)
                            {
                                app.worpMuki = app.gchr_move_muki[num];
                                // Setting an explicit facing for the player ends any running talk,
                                // clearing both that partner's talk flag and gchr_talk_id.
                                if (app.gchr_talk_id != -1)
                                {
                                    app.gchr_talk_flg[app.gchr_talk_id] = -1;
                                    app.gchr_talk_id = -1;
                                }
                            }

                            if (num < 2)
                            {
                                app.ply_fmov_muki[num] = app.gchr_move_muki[num];
                            }

                            x = 1;
                        }
                    }

                    if (z != 0 && num == app.ply_sub_num)
                    {
                        app.worpMukiSub = app.gchr_move_muki[num];
                        app.worpPosXSub = app.gchr_x[num];
                        app.worpPosYSub = app.gchr_y[num];
                    }

                    // If ply_npc_get reports this character (a positive index), its new facing is
                    // mirrored into ply_npc_muki.
                    int ad = ply_npc_get(app);
                    if (ad > 0 && ad == num)
                    {
                        app.ply_npc_muki = app.gchr_muki[num];
                    }

                    // This wait is loaded after the step is applied, so the next step is delayed
                    // by that many calls.
                    app.move_wait_time[l] = app.move_wait[l][app.move_pos_idx[l]];
                    if (app.move_flg_set[l][app.move_pos_idx[l]] != 0)
                    {
                        // Flag bits are OR-ed in and AND-ed out per step; the clear is applied
                        // after the set, so a bit named in both ends cleared.
                        app.gchr_flg[num] |= app.move_flg_set[l][app.move_pos_idx[l]];
                        if ((app.move_flg_set[l][app.move_pos_idx[l]] & KEY_DIR_18) != 0)
                        {
                            x = 1;
                        }
                    }

                    if (app.move_flg_clr[l][app.move_pos_idx[l]] != 0)
                    {
                        app.gchr_flg[num] &= ~app.move_flg_clr[l][app.move_pos_idx[l]];
                        x = 1;
                    }

                    // A hop count starts hops with launch velocity 576, using pyon_rot as the spin
                    // direction. Without hops, a nonzero pyon_rot instead starts a facing rotation
                    // from its low byte, where values under 10 are scaled by 10. Example: 3
                    // becomes 30, whose last digit 0 means one step per call; 25 stays 25 with a
                    // delay of 5.
                    if (app.move_pyon_cnt[l][app.move_pos_idx[l]] != 0)
                    {
                        app.gchr_old_z[num] = app.move_pyon_cnt[l][app.move_pos_idx[l]];
                        app.gchr_object_z[num] = app.gchr_make_z[num] = 576;
                        app.gchr_bef_z[num] = app.move_pyon_rot[l][app.move_pos_idx[l]];
                        x = 1;
                    }
                    else if (app.move_pyon_rot[l][app.move_pos_idx[l]] != 0)
                    {
                        int ae = app.move_pyon_rot[l][app.move_pos_idx[l]] & 255;
                        if (ae < 10)
                        {
                            ae *= 10;
                        }

                        app.gchr_rot_add[num] = (sbyte)ae;
                        app.gchr_rot_cnt[num] = 0;
                        app.gchr_rot_muki[num] = app.gchr_muki[num];
                        x = 1;
                    }

                    if (app.move_pru_cnt[l][app.move_pos_idx[l]] != 0)
                    {
                        app.gchr_add_pru_cnt[num] = app.move_pru_cnt[l][app.move_pos_idx[l]];
                        app.gchr_add_pru[num] = 3;
                        x = 1;
                    }

                    // A positive kubifuri count swaps the image and loads the count and wait from
                    // the step.
                    if (app.move_kubifuri_cnt[l][app.move_pos_idx[l]] > 0)
                    {
                        app.gchr_image_num[num] = app.move_kubifuri_img[l][app.move_pos_idx[l]];
                        app.gchr_kubifuri_cnt[num] = app.move_kubifuri_cnt[l][app.move_pos_idx[l]];
                        app.gchr_kubifuri_wait[num] = app.move_kubifuri_wait[l][app.move_pos_idx[l]];
                    }

                    // Each step carries one command slot. Element 0 is the command code and
                    // elements 1 to 5 are its arguments. Codes 68, 70 and 85 all set a script
                    // flag, and codes not listed do nothing.
                    for (y = 0; y < 1; y++)
                    {
                        switch (app.move_cmd_para[l][app.move_pos_idx[l]][y][0])
                        {
                            case 69:
                                efe_set(app, app.move_cmd_para[l][app.move_pos_idx[l]][y][1], app.move_cmd_para[l][app.move_pos_idx[l]][y][2], app.move_cmd_para[l][app.move_pos_idx[l]][y][3], app.move_cmd_para[l][app.move_pos_idx[l]][y][4], app.move_cmd_para[l][app.move_pos_idx[l]][y][5]);
                                break;
                            case 77:
                                scr_snd_req(app, app.move_cmd_para[l][app.move_pos_idx[l]][y][1], app.move_cmd_para[l][app.move_pos_idx[l]][y][2]);
                                break;
                            case 68:
                            case 70:
                            case 85:
                                scr_flg_set(app, app.move_cmd_para[l][app.move_pos_idx[l]][y][1], app.move_cmd_para[l][app.move_pos_idx[l]][y][2]);
                                break;
                            case 72:
                                scr_hensu_set(app, app.move_cmd_para[l][app.move_pos_idx[l]][y][1], app.move_cmd_para[l][app.move_pos_idx[l]][y][2]);
                                break;
                            case 86:
                                vib_time_set(app, app.move_cmd_para[l][app.move_pos_idx[l]][y][1]);
                                break; 
                            default:
                                continue;
                        }
                    }

                    // The step index advances before the end test. A non-looping route removes the
                    // character right away when this was the last step, no wait is set, it stands
                    // on the target and nothing is pending; otherwise removal happens on a later
                    // arrival.
                    app.move_pos_idx[l]++;
                    if (app.move_lop_flg[l] == 0 && app.move_wait_time[l] == 0 && app.move_pos_idx[l] >= app.move_pos_cnt[l] && app.gchr_object_x[num] == app.gchr_x[num] && app.gchr_object_y[num] == app.gchr_y[num] && app.gchr_old_z[num] == 0 && app.gchr_add_pru_cnt[num] == 0 && app.gchr_rot_add[num] == 0)
                    {
                        move_chr_kill(app, num);
                    }
                }
                else if (app.move_lop_flg[l] != 0)
                {
                    app.move_pos_idx[l] = 0;
                }
                else
                {
                    move_chr_kill(app, num);
                }
            }
            else if (tnk_act_chk(app, num) && muki_chg_chk(app, num))
            {
                // Characters without a route act only when tnk_act_chk passes and no facing-change
                // delay remains; muki_chg_chk consumes one count of that delay per call. Types
                // KEY_DIR_3 and KEY_DIR_5 get their own handlers.
                if (app.gchr_move_type[num] == KEY_DIR_3)
                {
                    switch_on_chr_chk(app, num);
                }
                else if (app.gchr_move_type[num] == KEY_DIR_5)
                {
                    tbox_tmp_think(app, num);
                }
                else
                {
                    if (app.gchr_move_type[num] > 1 && (app.gchr_flg[num] & SYS_KEY_BUTTON_OFF) == 0 && app.worpWalkOld == 0)
                    {
                        e = g = 0;
                        if (app.gchr_move_type[num] >= 10 && app.gchr_move_type[num] <= KEY_DIR_SC_UP)
                        {
                            var arr = app.gchr_spd[num];
                            g = arr;
                            e = arr;
                        }
                        else if (app.gchr_move_type[num] <= KEY_DIR_SC_DN)
                        {
                            e = KEY_DIR_SC_UP;
                        }
                    }
                }
            }

        }

        // Keeps the fairies with the player whenever the move-end flag disagrees with
        // fairy_last_jump_flg. fairy_move_chk is run three times, the three fairy objects are
        // snapped onto the player, and the flag is updated, so this happens once per change of the
        // move-end flag.
        if (num == app.plyIdx)
        {
            if ((app.gchr_flg[num] & SYS_KEY_BUTTON_MOVE_END) == 0 && fairy_last_jump_flg != 0)
            {
                fairy_move_chk(app, app.gchr_spd[app.plyIdx], 0);
                fairy_move_chk(app, app.gchr_spd[app.plyIdx], 0);
                fairy_move_chk(app, app.gchr_spd[app.plyIdx], 0);
                app.fairy_obj_x[0] = app.gchr_x[num];
                app.fairy_obj_y[0] = app.gchr_y[num];
                app.fairy_obj_x[1] = app.gchr_x[num];
                app.fairy_obj_y[1] = app.gchr_y[num];
                app.fairy_obj_x[2] = app.gchr_x[num];
                app.fairy_obj_y[2] = app.gchr_y[num];
                fairy_last_jump_flg = 0;
            }
            else if ((app.gchr_flg[num] & SYS_KEY_BUTTON_MOVE_END) != 0 && fairy_last_jump_flg == 0)
            {
                fairy_move_chk(app, app.gchr_spd[app.plyIdx], 0);
                fairy_move_chk(app, app.gchr_spd[app.plyIdx], 0);
                fairy_move_chk(app, app.gchr_spd[app.plyIdx], 0);
                app.fairy_obj_x[0] = app.gchr_x[num];
                app.fairy_obj_y[0] = app.gchr_y[num];
                app.fairy_obj_x[1] = app.gchr_x[num];
                app.fairy_obj_y[1] = app.gchr_y[num];
                app.fairy_obj_x[2] = app.gchr_x[num];
                app.fairy_obj_y[2] = app.gchr_y[num];
                fairy_last_jump_flg = 1;
            }
        }

        // d stays 0 unless a branch above assigned it.
        return d;
    }
    /// <summary>
    /// Delay gate: a nonzero gchr_muki_chg is decremented and false returned, so a count of 2 gives
    /// false, false, then true.
    /// </summary>
    private bool muki_chg_chk(gameSystem.GameLib app, int num)
    {
        if (app.gchr_muki_chg[num] != 0)
        {
            app.gchr_muki_chg[num]--;
            return false;
        }
        else
        {
            return true;
        }
    }

    /// <summary>
    /// Returns one less than atrWlk[1], floored at 0, as the value map_hit_get substitutes for
    /// cells it forces to be walkable. Example: 40 gives 39, 0 gives 0.
    /// </summary>
    private int move_ok_hit_get(gameSystem.GameLib app)
    {
        int a = app.atrWlk[1] - 1;
        if (a < 0)
        {
            a = 0;
        }

        return a;
    }
    /// <summary>
    /// Tests hit against the half-open range [atrWlkStiStart, atrWlk[KEY_DIR_9]). If that fails, it
    /// retries with map_hit_base, the base-layer value stored by the last map_data_get, so that
    /// call must have been made for the same cell.
    /// </summary>
    public bool toti_kaidan_chk(gameSystem.GameLib app, int hit)
    {
        bool a = false;
        if (hit >= app.atrWlkStiStart && hit < app.atrWlk[KEY_DIR_9])
        {
            a = true;
        }
        else if (hit != app.map_hit_base)
        {
            hit = app.map_hit_base;
            if (hit >= app.atrWlkStiStart && hit < app.atrWlk[KEY_DIR_9])
            {
                a = true;
            }
        }

        return a;
    }
    /// <summary>
    /// Returns the hit value of cell (mx, my), merging the base layer with the extra layer. Cells
    /// outside the map return atrWlk[1]. As side effects it stores the base value in map_hit_base
    /// and sets map_hit_umi, which map_hit_get and toti_kaidan_chk read afterwards.
    /// </summary>
    public int map_data_get(gameSystem.GameLib app, int mx, int my)
    {
        int a;
        if (mx < 0 || my < 0 || mx >= app.map_size_x || my >= app.map_size_y)
        {
            a = app.atrWlk[1];
            return a;
        }

        // Only the low 12 bits carry the hit value (mask 4095).
        a = app.map_data[mx][my] & 4095;
        int b = -1;
        // The extra layer counts when map_ex_data is not -1. Its value is dropped when it falls in
        // the atrWlkCnt[KEY_DIR_10] entries ending at atrWlk[KEY_DIR_10]. Example: atrWlk 100 with
        // count 5 drops 96 to 100.
        if (app.map_ex_data[mx][my] != -1)
        {
            b = app.map_ex_data_hit[mx][my] & 4095;
            if (app.atrWlkCnt[KEY_DIR_10] > 0 && b > app.atrWlk[KEY_DIR_10] - app.atrWlkCnt[KEY_DIR_10] && b <= app.atrWlk[KEY_DIR_10])
            {
                b = -1;
            }
        }

        app.map_hit_base = a;
        app.map_hit_umi = 0;
        // map_hit_umi is 1 when either layer lies in (atrWlk[1], atrWlk[3]] and atrWlkCnt[3] is
        // positive.
        if (app.atrWlkCnt[3] > 0 && a > app.atrWlk[1] && a <= app.atrWlk[3])
        {
            app.map_hit_umi = 1;
        }
        else if (b != -1 && app.atrWlkCnt[3] > 0 && b > app.atrWlk[1] && b <= app.atrWlk[3])
        {
            app.map_hit_umi = 1;
        }

        // The extra layer wins when the base is below atrWlk[1] or umi is set, or when its own
        // value is below atrWlk[1]. With atrWlk[1] 40: base 10, extra 50 gives 50; base 45, extra
        // 12 gives 12; base 45, extra 50 gives 45.
        if (a < app.atrWlk[1] || app.map_hit_umi != 0)
        {
            if (b != -1)
            {
                a = app.map_ex_data_hit[mx][my] & 4095;
                return a;
            }
        }


        if (!(b == -1) & (b < app.atrWlk[1] || app.map_hit_umi != 0))
        {
            a = b;
        }

        return a;
    }

    /// <summary>
    /// Non-player characters get the raw merged value. For the player, fixed floors and enclosure
    /// checks can override it, and when scr_flg[KEY_DIR_23] is nonzero with mode 0, ship rules
    /// remap it. Those rules read map_hit_umi, set by the map_data_get call just made.
    /// </summary>
    public int map_hit_get(gameSystem.GameLib app, int num, int mx, int my, int mode = 0)
    {
        int a;
        a = map_data_get(app, mx, my);
        if (num == app.plyIdx)
        {
            if (kotei_flo_chk(app, mx, my) != 0)
            {
                a = move_ok_hit_get(app);
            }

            // kakoi_wlk_chk returns -1 for no effect, nonzero to force walkable, and 0 to force
            // atrWlk[1].
            if (mode != 0 || app.scr_flg[KEY_DIR_23] == 0)
            {
                int b;
                b = kakoi_wlk_chk(app, mx, my);
                if (b != -1)
                {
                    if (b != 0)
                    {
                        a = move_ok_hit_get(app);
                    }
                    else
                    {
                        a = app.atrWlk[1];
                    }
                }
            }
            else if (app.ship_chk_cancel == 0)
            {
                // Mode 2 makes every cell walkable. Mode 5 makes the [KEY_DIR_7, 3] and [8,
                // KEY_DIR_5] ranges walkable, plus any cell whose map_data_put low 16 bits equal
                // 128.
                if (app.scr_flg[KEY_DIR_23] == 2)
                {
                    a = move_ok_hit_get(app);
                }
                else if (app.scr_flg[KEY_DIR_23] == 5)
                {
                    int c;
                    c = app.map_data_put[mx][my] & 65535;
                    if (a >= app.atrWlk[KEY_DIR_7] && a <= app.atrWlk[3] || (a >= app.atrWlk[8] && a <= app.atrWlk[KEY_DIR_5] || c == 128))
                    {
                        a = move_ok_hit_get(app);
                    }
                }
                else if (a >= app.atrWlk[KEY_DIR_7] && a <= app.atrWlk[3])
                {
                    a = move_ok_hit_get(app);
                }
                else if (app.map_hit_umi != 0 && a > app.atrWlk[3] && a <= app.atrWlk[KEY_DIR_5])
                {
                    a = map_toti_hanten(app, a);
                }
                else if (a < app.atrWlk[1] || a > app.atrWlk[1] && app.map_hit_umi == 0)
                {
                    a = app.atrWlk[1];
                }
            }
        }

        return a;
    }

    /// <summary>
    /// Maps hit to its partner range: 8↔9, 10↔11, 1↔2, SC_UP↔5, SC_DN↔4 and 14↔3, with KEY_DIR_8
    /// mapping to atrWlk[1]. Each test is only an upper bound with a positive-count guard, so the
    /// first listed entry whose bound reaches hit wins, and the order of the chain matters. If no
    /// entry matches, hit is returned unchanged.
    /// </summary>
    private int map_toti_hanten(gameSystem.GameLib app, int hit)
    {
        if (hit <= app.atrWlk[KEY_DIR_8] && app.atrWlkCnt[KEY_DIR_8] > 0)
        {
            hit = app.atrWlk[1];
        }
        else if (hit <= app.atrWlk[8] && app.atrWlkCnt[8] > 0)
        {
            hit = app.atrWlk[9];
        }
        else if (hit <= app.atrWlk[9] && app.atrWlkCnt[9] > 0)
        {
            hit = app.atrWlk[8];
        }
        else if (hit <= app.atrWlk[10] && app.atrWlkCnt[10] > 0)
        {
            hit = app.atrWlk[11];
        }
        else if (hit <= app.atrWlk[11] && app.atrWlkCnt[11] > 0)
        {
            hit = app.atrWlk[10];
        }
        else if (hit <= app.atrWlk[KEY_DIR_SC_UP] && app.atrWlkCnt[KEY_DIR_SC_UP] > 0)
        {
            hit = app.atrWlk[KEY_DIR_5];
        }
        else if (hit <= app.atrWlk[KEY_DIR_SC_DN] && app.atrWlkCnt[KEY_DIR_SC_DN] > 0)
        {
            hit = app.atrWlk[KEY_DIR_4];
        }
        else if (hit <= app.atrWlk[14] && app.atrWlkCnt[14] > 0)
        {
            hit = app.atrWlk[KEY_DIR_3];
        }
        else if (hit <= app.atrWlk[KEY_DIR_1] && app.atrWlkCnt[KEY_DIR_1] > 0)
        {
            hit = app.atrWlk[KEY_DIR_2];
        }
        else if (hit <= app.atrWlk[KEY_DIR_2] && app.atrWlkCnt[KEY_DIR_2] > 0)
        {
            hit = app.atrWlk[KEY_DIR_1];
        }
        else if (hit <= app.atrWlk[KEY_DIR_3] && app.atrWlkCnt[KEY_DIR_3] > 0)
        {
            hit = app.atrWlk[14];
        }
        else if (hit <= app.atrWlk[KEY_DIR_4] && app.atrWlkCnt[KEY_DIR_4] > 0)
        {
            hit = app.atrWlk[KEY_DIR_SC_DN];
        }
        else if (hit <= app.atrWlk[KEY_DIR_5] && app.atrWlkCnt[KEY_DIR_5] > 0)
        {
            hit = app.atrWlk[KEY_DIR_SC_UP];
        }

        return hit;
    }

    /// <summary>
    /// Returns 1 when the player may leave the ship onto the cell 60 units ahead in its facing.
    /// That needs land_hit_chk nonzero, no character there (or only char type 11), and no table
    /// range matched. ship_chk_cancel is held at 1 during the checks and restored to 0 before
    /// returning.
    /// </summary>
    private int ship_oriru_chk(gameSystem.GameLib app)
    {
        app.ship_chk_cancel = 1;
        int a = 0;
        int b = app.plyIdx;
        int c;
        int d = muki_pos_get(app, 0, app.gchr_x[b], app.gchr_muki[b], 60);
        int e = muki_pos_get(app, 1, app.gchr_y[b], app.gchr_muki[b], 60);
        if (land_hit_chk(app, b, d, e) != 0)
        {
            c = chr_idx_search(app, b, (short)d, (short)e, 1);
            if (c < 0 || app.gchr_char_type[c] == 11)
            {
                int f;
                // Each row is {layer, low, high}. Layer 0 tests the low 16 bits of map_data_put, 1
                // tests map_ex_data, and 2 tests map_ex2_data. A value inside a row's inclusive
                // range forbids landing.
                int[,] g = new int[,] { { 0, 59, 59 }, { 2, KEY_DIR_27, KEY_DIR_27 } };
                a = 1;
                // d / 60 and e / 60 convert the probe position into cell indices; muki_pos_get
                // used the same 60-unit cell size.
                f = app.map_data_put[d / 60][e / 60] & 65535;
                c = 0;
                for (; c < g.GetLength(0); c++)
                {
                    if (g[c, 0] == 0 && f >= g[c, 1] && f <= g[c, 2])
                    {
                        a = 0;
                        break;
                    }
                }

                if (a != 0)
                {
                    f = app.map_ex_data[d / 60][e / 60];
                    c = 0;
                    for (; c < g.GetLength(0); c++)
                    {
                        if (g[c, 0] == 1 && f >= g[c, 1] && f <= g[c, 2])
                        {
                            a = 0;
                            break;
                        }
                    }

                    if (a != 0)
                    {
                        f = app.map_ex2_data[d / 60][e / 60];
                        c = 0;
                        for (; c < g.GetLength(0); c++)
                        {
                            if (g[c, 0] == 2 && f >= g[c, 1] && f <= g[c, 2])
                            {
                                a = 0;
                                break;
                            }
                        }
                    }
                }
            }
        }

        app.ship_chk_cancel = 0;
        return a;
    }
}

/*
 * Runs one frame of field control for the controlled character on a GameLib instance and returns
 * 10 after ply_main_chg has switched control, otherwise 0. The work is a cascade of early exits: a
 * queued name message, a scripted move, airship travel, a frozen floor wait and a leader-change
 * hop each use up the frame and return before input is read. Otherwise the key words joy, joyTrg,
 * joyAdd and joyAddTrg are rewritten, matched against menus, party actions and talk targets, and
 * turned into a direction for gctrl_gchr_move. A final pass hurts the party on floor patterns
 * listed in map_dmg_ptn_tbl. Several flags set in one call are read only in the next, so state
 * passes between frames through fields on app and on this class.
 */
using System;

public partial class gameSystem
{

    /// <summary>
    /// Expects one call per frame. chg_key_flgw, now_mov_flg, last_sepa_cnt, ply_next_pos_wait and
    /// similar counters drop by one per call, so calling it more often shortens every one of those
    /// waits. The return value is read by the caller; only the character-change branch sets it to
    /// 10.
    /// </summary>
    private int gctrl_player_main(GameLib app)
    {
        // eat_keep_data is used as a stack. Each call shows only the entry at eat_keep_max - 1,
        // pops it and returns, so N queued entries take N frames and nothing else in this method
        // runs until the stack is empty. Column 0 chooses the table and column 1 the index.
        if (app.eat_keep_max != 0)
        {
            // Cleared before the choice, so a value of 1 marks only an entry whose index is
            // negative.
            app.scr_hensu[1256] = 0;
            // A non-negative index in column 1 names something to show. Column 0 equal to 0 picks
            // the item tables and any other value picks the skill tables; japan chooses between
            // the two name sets. Example: the entry {0, 5} puts item name 5 into
            // code_put_work_str[0].
            if (app.eat_keep_data[app.eat_keep_max - 1, 1] >= 0)
            {
                if (app.eat_keep_data[app.eat_keep_max - 1, 0] == 0)
                {
                    if (japan)
                    {
                        app.code_put_work_str[0] = item_nam_tbl[app.eat_keep_data[app.eat_keep_max - 1, 1]];
                    }
                    else
                    {
                        app.code_put_work_str[0] = e_item_nam_tbl[app.eat_keep_data[app.eat_keep_max - 1, 1]];
                    }
                }
                else
                {
                    if (japan)
                    {
                        app.code_put_work_str[0] = skill_name_tbl[app.eat_keep_data[app.eat_keep_max - 1, 1]];
                    }
                    else
                    {
                        app.code_put_work_str[0] = e_skill_name_tbl[app.eat_keep_data[app.eat_keep_max - 1, 1]];
                    }
                }
            }
            else
            {
                // A negative index shows no name: both work strings are emptied and
                // scr_hensu[1256] is raised instead.
                app.code_put_work_str[0] = String.Empty;
                app.code_put_work_str[1] = String.Empty;
                app.scr_hensu[1256] = 1;
            }
            // Writing a code into scr_hensu[254] and setting scr_hensu[251] to 1 is the request
            // form used all through this method. Here the code is KEY_DIR_24, and the stack is
            // popped only after the strings are in place.
            app.eve_chr_num = 0;
            app.scr_hensu[254] = KEY_DIR_24;
            app.scr_hensu[251] = 1;
            app.eat_keep_max--;
            return 0;
        }
        // Clamps the wait into 0..8 and counts it down once per call. Example: a value of 20
        // becomes 8 and then 7 on this same call; a negative value is reset to 0.
        if (app.ply_next_pos_set_wait > 8)
        {
            app.ply_next_pos_set_wait = 8;
        }
        if (app.ply_next_pos_set_wait > 0)
        {
            app.ply_next_pos_set_wait--;
        }
        if (app.ply_next_pos_set_wait < 0)
        {
            app.ply_next_pos_set_wait = 0;
        }

        // The short locals are shared by several unrelated steps: i is the chosen move direction
        // (-1 for none), l the move length, v the per-frame step, r the current talk or event
        // target, t the index picked for a key action, and o and p hold touch or cell values
        // depending on the block.
        bool wf_ok;
        int i, j, k, l, m, n, o, p, net, r, t, u, v, d, e;
        // wf becomes 1 when the moving floor distance check succeeds, and it then blocks the fall
        // action under the change keys. wc, wd and we gate the slide and alternate paths further
        // down.
        sbyte wc = 0, wd = 0, we = 0, wf = 0;
        // r starts at -1 so that the idle talk search runs unless the step-end block found a
        // target or set -2. t starts at -1 so the key-action fallback can tell whether a target
        // was picked.
        r = t = -1;
        int retVal = 0;
        j = k = 0;

        // Advanced on every call, including calls that return early. The input branch compares it
        // with game_synch_timer_old.
        game_synch_timer++;
        app.map_top_obj_wind = 0;
        app.dmg_yuka_chk = 0;
        if (old_select_out_flg > 0)
        {
            old_select_out_flg = 0;
        }
        // Turns the select key into a count of finished presses. A trigger sets mag_trg_flg, and
        // the first frame with select neither held nor triggered uses up the flag and raises
        // mag_trg_cnt, capped at 2. Example: press and release gives 1, a second press and release
        // gives 2, and later presses leave it at 2.
        if (((app.joyTrg | app.joy) & _KEY_DIR_SELECT) == 0L)
        {
            if (mag_trg_flg != 0)
            {
                mag_trg_flg = 0;
                mag_trg_cnt++;
                if (mag_trg_cnt > 1)
                {
                    mag_trg_cnt = 2;
                }
            }
        }
        else if ((app.joyTrg & _KEY_DIR_SELECT) != 0L)
        {
            mag_trg_flg = 1;
        }
        // chg_key_flgw is a countdown. While it is positive, chg_key_flg is left alone. At zero,
        // the flag is cleared only once chg_not_cnt and last_sepa_cnt have also run out. A
        // negative value counts as finished at once.
        if (app.chg_key_flgw == 0)
        {
            if (app.chg_not_cnt == 0 && app.last_sepa_cnt == 0)
            {
                app.chg_key_flg = 0;
            }
        }
        else if (app.chg_key_flgw > 0)
        {
            app.chg_key_flgw--;
        }
        else
        {
            app.chg_key_flgw = 0;
            app.chg_key_flg = 0;
        }
        // Counts down to 0 and never stays negative. While it is positive, the blocked-move wait
        // further down uses a base of 1 frame instead of 6 or 7.
        if (app.now_mov_flg > 0)
        {
            app.now_mov_flg--;
        }
        else
        {
            app.now_mov_flg = 0;
        }
        // first_suberi_flg only counts down to zero here.
        if (app.first_suberi_flg > 0)
        {
            app.first_suberi_flg--;
        }
        // Cleared every frame, so the sub-character move in the think-handled branch happens only
        // when a call in between sets chr_ind_spd.
        app.chr_ind_spd = 0;
        app.move_masu_flg = 0;
        // When bits 2 and 128 of scr_hensu[4084] are both set, move_masu_flg is 2 for this frame.
        // The same test later moves the sub character with the player's direction and distance.
        if ((app.scr_hensu[4084] & 2) != 0 && (app.scr_hensu[4084] & 128) != 0)
        {
            app.move_masu_flg = 2;
        }
        if ((app.joy & _KEY_DIR_SELECT) == 0L)
        {
            app.select_cnt = 0;
        }
        app.map_rewrite_flg = 1;
        if (app.last_sepa_cnt > 0)
        {
            app.last_sepa_cnt--;
        }

        // ply_next_pos_wait counts down by one per frame; closing the yes/no dialog sets it to 5.
        if (app.ply_next_pos_wait > 0)
        {
            app.ply_next_pos_wait--;
        }

        // plyIdx is reloaded from scr_hensu[4085] on every call, so every per-character array
        // below is indexed by the character chosen there.
        app.plyIdx = (sbyte)app.scr_hensu[4085];
        // v is the distance of one move frame, 60 / cel_move_cnt; for example 15 units when
        // cel_move_cnt is 4. It is replaced by the slide distance when the player coasts.
        v = 60 / cel_move_cnt;
        // ctChk is nonzero in a town or when either special check passes. It is read only in the
        // think-handled branch, where it blocks magTrg.
        int ctChk = app.town_in_flg;
        if (chk_ply_spc(app, app.plyIdx, 0) != 0 || chk_ply_spc(app, app.plyIdx, 4) != 0)
        {
            ctChk = 1;
        }
        // A scripted move of the player uses up the whole frame.
        if (move_play_chk(app, app.plyIdx))
        {
            return retVal;
        }
        // While an after-move event is pending and exactly one character is moving, message wait
        // states 3 and 9 also hold the player.
        if (app.move_aft_eve != -1 && app.move_chr_cnt == 1)
        {
            if (app.scr_msg_wait == 3 || app.scr_msg_wait == 9)
            {
                return retVal;
            }
        }
        if (app.scr_flg[59] != 0)
        {
            app.scr_flg[59] = 0;
        }

        // Runs once after the flag is raised. The character found at the player's spot is stored
        // in now_hit_chr_num, and the step-end check below drops r when it equals that value, so
        // this character does not fire again until the player has left it.
        if (app.ply_atr_now_eve_set_flg == true)
        {
            int hitChr;
            hitChr = gctrl_chr_idx_search(app, app.plyIdx, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], 4);
            // When the first match is the character in worp_chr_idx, the current hit index is
            // recorded and a second search with the extra argument 1 looks for another character
            // on the same spot.
            if (hitChr == app.worp_chr_idx)
            {
                app.now_hit_worp_idx = (short)app.worp_hit_idx;
                hitChr = gctrl_chr_idx_search_sub(app, app.plyIdx, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], 4, 1);
            }
            // makParCnt is reset only when a character is found. A failed search leaves the
            // earlier now_hit_chr_num in place.
            if (hitChr >= 0)
            {
                app.now_hit_chr_num = (short)hitChr;
                app.makParCnt = 0;
            }
            app.ply_atr_now_eve_set_flg = false;
        }

        // Any nonzero airship target or vertical speed puts the player under airship control. The
        // frame moves toward air_ship_obj_x and air_ship_obj_y, then changes air_ship_ofy, and
        // returns without reading input. A target value of 0 means no pending target on that axis.
        if (app.air_ship_addy != 0 || app.air_ship_obj_x != 0 || app.air_ship_obj_y != 0)
        {
            app.sftKeyChg = 0;
            app.sftKeyChg2 = 0;
            if (app.air_ship_obj_x != 0)
            {
                // Moves at most one step per frame toward the target and faces along the axis: 2
                // toward smaller x, 0 toward larger x. When the rest of the distance fits in one
                // step, the position snaps to the target and the target is cleared. Example with a
                // step of 15: from 270 toward 300 the player goes to 285, then snaps to 300.
                int diffX = app.air_ship_obj_x - app.gchr_x[app.plyIdx];
                int distX = diffX;
                int stepX = 60 / cel_move_cnt;
                if (distX < 0)
                {
                    distX *= -1;
                    stepX *= -1;
                    app.gchr_muki[app.plyIdx] = 2;
                }
                else if (distX > 0)
                {
                    app.gchr_muki[app.plyIdx] = 0;
                }
                int nextX;
                if (distX <= 60 / cel_move_cnt)
                {
                    nextX = app.air_ship_obj_x;
                    app.air_ship_obj_x = 0;
                }
                else
                {
                    nextX = app.gchr_x[app.plyIdx] + stepX;
                }
                app.gchr_x[app.plyIdx] = app.gchr_object_x[app.plyIdx] = (short)nextX;
                // ply_fmov_x holds the position scaled by 65536, so it is kept in step with the
                // whole-unit position written on the line above.
                app.ply_fmov_x[app.plyIdx] = nextX * 65536;
            }
            if (app.air_ship_obj_y != 0)
            {
                // Same stepping on y: facing 1 toward smaller y and 3 toward larger y. x is
                // handled first, so when both axes move in one frame the y facing is the one that
                // stays.
                int diffY = app.air_ship_obj_y - app.gchr_y[app.plyIdx];
                int distY = diffY;
                int stepY = 60 / cel_move_cnt;
                if (distY < 0)
                {
                    distY *= -1;
                    stepY *= -1;
                    app.gchr_muki[app.plyIdx] = 1;
                }
                else if (distY > 0)
                {
                    app.gchr_muki[app.plyIdx] = 3;
                }
                int nextY;
                if (distY <= 60 / cel_move_cnt)
                {
                    nextY = app.air_ship_obj_y;
                    app.air_ship_obj_y = 0;
                }
                else
                {
                    nextY = app.gchr_y[app.plyIdx] + stepY;
                }
                app.gchr_y[app.plyIdx] = app.gchr_object_y[app.plyIdx] = (short)nextY;
                app.ply_fmov_y[app.plyIdx] = nextY * 65536;
            }
            // The vertical phase starts only after both targets are reached. air_ship_ofy changes
            // by air_ship_addy each frame and is clamped to 0..96 (12 * 8).
            if (app.air_ship_obj_x == 0 && app.air_ship_obj_y == 0)
            {
                d = app.air_ship_ofy;
                app.air_ship_ofy += app.air_ship_addy;
                // On reaching the ground, airship_oriru_chk decides. A zero answer reverses the
                // motion by setting air_ship_addy to KEY_DIR_SC_UP, so the craft climbs again. A
                // nonzero answer stops the motion and issues the landing request.
                if (app.air_ship_ofy <= 0)
                {
                    app.air_ship_ofy = 0;
                    int landOk = airship_oriru_chk(app, 0);
                    if (landOk == 0)
                    {
                        app.air_ship_addy = KEY_DIR_SC_UP;
                    }
                    else
                    {
                        app.air_ship_addy = 0;
                        // scr_flg[KEY_DIR_23] is the ride state tested throughout this method.
                        // State 5 gets its own request code. Any other state stores the landing
                        // spot in scr_hensu[405] and [406], in gchr_x[2] and gchr_y[2], and
                        // through world_ride_pos_set, and then calls map_bgm_req_set.
                        if (app.scr_flg[KEY_DIR_23] == 5)
                        {
                            app.scr_hensu[254] = KEY_DIR_26;
                            app.scr_hensu[251] = 1;
                        }
                        else
                        {
                            app.scr_hensu[254] = KEY_DIR_15;
                            app.scr_hensu[251] = 1;
                            app.scr_hensu[405] = app.gchr_x[2] = app.gchr_x[app.plyIdx];
                            app.scr_hensu[406] = app.gchr_y[2] = app.gchr_y[app.plyIdx];
                            world_ride_pos_set(app, 1, 0, app.scr_hensu[405]);
                            world_ride_pos_set(app, 1, 1, app.scr_hensu[406]);
                            map_bgm_req_set(app);
                        }
                        // encounter_init runs on every accepted landing, whatever the ride state.
                        encounter_init(app);
                    }
                }
                else if (app.air_ship_ofy >= 12 * 8)
                {
                    // At 96 the climb stops with air_ship_addy at 0. That ends airship control
                    // from the next frame unless a target is still set.
                    app.air_ship_ofy = 12 * 8;
                    app.air_ship_addy = 0;
                }
            }

            return retVal;
        }
        // State 2 of fairy_end_flg holds the player still for the whole frame.
        if (app.fairy_end_flg == 2)
        {
            return retVal;
        }
        // A nonzero mov_yuka_wait freezes player control. This block only drives the fairy ending
        // steps and then returns; mov_yuka_wait is cleared here only once the fairies have
        // gathered.
        if (app.mov_yuka_wait != 0)
        {
            if (app.fairy_end_flg != 0)
            {
                // With scr_flg[74] clear there is no ending to run, so the state is dropped but
                // the wait stays.
                if (app.scr_flg[74] == 0)
                {
                    app.fairy_end_flg = 0;
                }
                else if (app.fairy_end_flg == 1)
                {
                    // State 1 advances the fairies three moves at the player's speed, sets all
                    // three targets to the player's position and moves to state 3.
                    fairy_move_chk(app, app.gchr_spd[app.plyIdx], 0);
                    fairy_move_chk(app, app.gchr_spd[app.plyIdx], 0);
                    fairy_move_chk(app, app.gchr_spd[app.plyIdx], 0);
                    app.fairy_obj_x[0] = app.gchr_x[app.plyIdx];
                    app.fairy_obj_y[0] = app.gchr_y[app.plyIdx];
                    app.fairy_obj_x[1] = app.gchr_x[app.plyIdx];
                    app.fairy_obj_y[1] = app.gchr_y[app.plyIdx];
                    app.fairy_obj_x[2] = app.gchr_x[app.plyIdx];
                    app.fairy_obj_y[2] = app.gchr_y[app.plyIdx];
                    app.fairy_end_flg = 3;
                }
                else
                {
                    // State 3 counts the fairies standing on their targets. When fairy_narabi[0]
                    // is negative, the count is taken as complete. With all three in place,
                    // scr_flg[74], the state and mov_yuka_wait are cleared together, so normal
                    // control resumes next frame.
                    int dx = 0;
                    if (app.fairy_narabi[0] >= 0)
                    {
                        d = 0;
                        for (; d < 3; d++)
                        {
                            if (app.fairy_x[d] == app.fairy_obj_x[d] && app.fairy_y[d] == app.fairy_obj_y[d])
                            {
                                dx++;
                            }
                        }
                    }
                    else
                    {
                        dx = 3;
                    }
                    if (dx >= 3)
                    {
                        app.scr_flg[74] = 0;
                        app.fairy_end_flg = 0;
                        app.mov_yuka_wait = 0;
                    }
                }
            }
            return retVal;
        }
        // A hop that changes the leading party member, started further down by a second tap on the
        // player. top_chg_flg counts frames from 1. z is updated on frames up to 3 and again from
        // KEY_DIR_SC_UP onward, and the hop ends once z is back at 0.
        if (app.top_chg_flg != 0)
        {
            app.top_chg_flg++;
            if (app.top_chg_flg <= 3 || app.top_chg_flg >= KEY_DIR_SC_UP)
            {
                // gchr_object_z acts as the vertical speed: it loses pyon_spd_tbl[5][1] on each
                // updated frame and is added to gchr_z. gchr_z is clamped so it never goes below
                // 0.
                app.gchr_object_z[app.plyIdx] -= pyon_spd_tbl[5][1];
                app.gchr_z[app.plyIdx] += app.gchr_object_z[app.plyIdx];
                if (app.gchr_z[app.plyIdx] <= 0)
                {
                    app.gchr_z[app.plyIdx] = 0;
                }
            }
            // Frames 4 to 11 turn the player one quarter each, wrapping 0 to 3. Eight frames make
            // two full turns, so the facing ends where it began.
            if (app.top_chg_flg >= 4 && app.top_chg_flg <= 11)
            {
                app.gchr_muki[app.plyIdx]--;
                if (app.gchr_muki[app.plyIdx] < 0)
                {
                    app.gchr_muki[app.plyIdx] = 3;
                }
            }
            // Halfway through the spin, scr_hensu[1219] moves to the next member in the order
            // stored from scr_hensu[430]. The index wraps to 0 when it reaches player_num_get.
            // Example with three members and the current one at index 2: 3 wraps to 0, so
            // scr_hensu[430] is taken. The fairy order and image pattern 1 then follow the new
            // member.
            if (app.top_chg_flg == 7)
            {
                int nextIdx = btl_narabi_idx_get(app, app.scr_hensu[1219]);
                nextIdx++;
                if (nextIdx >= player_num_get(app))
                {
                    nextIdx = 0;
                }
                app.scr_hensu[1219] = app.scr_hensu[430 + nextIdx];
                fairy_narabi_reset(app);
                app.image_ptn[1] = get_ply_ptn(app, app.scr_hensu[1219]);
            }
            // The hop ends only when z is exactly 0, which the clamp above gives once the fall
            // passes the ground. Frames 4 up to KEY_DIR_SC_UP - 1 leave z unchanged.
            if (app.gchr_z[app.plyIdx] == 0)
            {
                app.top_chg_flg = 0;
                app.gchr_object_z[app.plyIdx] = 0;
            }

            return retVal;
        }
        // When the player has none of the 3072 flag bits and no heal or dialog phase is active,
        // the soft keys are set for field play. scr_flg[219] turns sftKeyChg back off.
        if ((app.gchr_flg[app.plyIdx] & 3072) == 0 && app.heal_auto_pha == 0 && app.riremito_pha == 0)
        {
            app.sftKeyChg = 2;
            app.sftKeyChg2 = 0;
            app.sftKeyChg2 = 5;
            if (app.scr_flg[219] != 0)
            {
                app.sftKeyChg = 0;
            }
        }
        // In auto-direction mode, holding select while no script lock or message is active cancels
        // the stored auto direction.
        if (!Scr_lock_chk(app) && app.scr_msg_wait == 0 && app.sys_save[KEY_DIR_ANA_ALL2] != 0 && app.sys_save[KEY_DIR_14] > 1 && (app.joy & _KEY_DIR_SELECT) != 0L)
        {
            app.jidou_muki = -1;
        }
        // While menu_open_flg is set, hard_key_ctrl runs before any of the key words below are
        // read.
        if (app.menu_open_flg != 0)
        {
            hard_key_ctrl(app);
        }
        // The main branch runs only when gctrl_gchr_think reports 0 for the player and the player
        // still has hp. Otherwise the else branch near the end takes the frame.
        if (gctrl_gchr_think(app, app.plyIdx, 1) == 0 && app.gchr_hp[app.plyIdx] > 0)
        {
            // A key word queued in next_key_trg replaces both the held and trigger words for this
            // frame only, and is cleared right after.
            if (app.next_key_trg != -1)
            {
                app.joy = app.joyTrg = app.next_key_trg;
            }
            app.next_key_trg = -1;
            // While scr_hensu[460] is not positive, the player position is copied into
            // scr_hensu[412] and [413] every frame.
            if (app.scr_hensu[460] <= 0)
            {
                app.scr_hensu[412] = app.gchr_x[app.plyIdx];
                app.scr_hensu[413] = app.gchr_y[app.plyIdx];
            }
            // The mask clears the 192 bits (0xC0) of the player's flags, the same bits that are
            // set below while coasting.
            if (app.ply_efe_cnt < 0)
            {
                app.gchr_flg[app.plyIdx] &= unchecked((int)(0xffffff3f));
            }
            // scr_flg[10] holds plyIdx plus 1.
            app.scr_flg[10] = (sbyte)(1 + app.plyIdx);
            // Starts each frame at 0, so a nonzero value in the fall checks below was set by calls
            // made after this line.
            app.ply_fal_flg = 0;
            // A pending opening message takes the frame. Value 1 requests code 4; any other value
            // requests KEY_DIR_8 and runs eve_msg_go_chk. The flag is cleared so it fires only
            // once.
            if (app.iniMesFlg != 0)
            {
                if (app.iniMesFlg == 1)
                {
                    app.scr_hensu[254] = 4;
                }
                else
                {
                    app.scr_hensu[254] = KEY_DIR_8;
                    eve_msg_go_chk(app);
                }
                app.scr_hensu[251] = 1;
                app.iniMesFlg = 0;
                return retVal;
            }
            // With moving floors present and status check 2 passing, a positive moving floor
            // result sets wf and clears sftKeyChg2. wf later stops the change key from starting
            // the fall action.
            if (app.flo_idx_max > 0 && ply_status_chk(app, 2))
            {
                n = mov_flo_dis_chk(app, app.plyIdx, 0, 0);
                if (n > 0)
                {
                    wf = 1;
                    app.sftKeyChg2 = 0;
                }
            }
            // When map_fal_chk reports a fall and a fall flag has been raised, fall state 2 is set
            // and SYS_KEY_BUTTON_ON is ORed into scr_hensu[4084], unless bit 2 is already set. A
            // fall report without the flag only runs the moving floor check again.
            if (map_fal_chk(app, app.plyIdx) != 0)
            {
                if (app.ply_fal_flg != 0)
                {
                    app.ply_fal_flg = 2;
                    if ((app.scr_hensu[4084] & 2) == 0)
                    {
                        app.scr_hensu[4084] |= SYS_KEY_BUTTON_ON;
                    }
                }
                else
                {
                    mov_flo_dis_chk(app, app.plyIdx, 0, 0);
                }
            }
            else if (app.ply_fal_flg != 0 || (app.ply_slw_cnt[app.plyIdx] <= 0 && app.scr_flg[KEY_DIR_3] != 0))
            {
                // A pending fall, or the stopped-slide state, snaps the player back onto the step
                // grid by dropping the remainder. Example with a step of 15: x = 127 gives o = 7,
                // so gchr_x and gchr_object_x both become 120.
                o = app.gchr_x[app.plyIdx] % (60 / cel_move_cnt);
                p = app.gchr_y[app.plyIdx] % (60 / cel_move_cnt);
                if (o != 0)
                {
                    app.gchr_x[app.plyIdx] = app.gchr_object_x[app.plyIdx] -= (short)o;
                }
                if (p != 0)
                {
                    app.gchr_y[app.plyIdx] = app.gchr_object_y[app.plyIdx] -= (short)p;
                }
            }
            // Once the slide count is spent in that state, scr_flg[2] is cleared.
            if (app.ply_slw_cnt[app.plyIdx] <= 0 && app.scr_flg[KEY_DIR_3] != 0)
            {
                app.scr_flg[2] = 0;
            }
            // worpWalkOld keeps last frame's forced-walk count before this frame changes it.
            app.worpWalkOld = app.worpWalk;
            // Runs once when a step has just ended and no character is being pushed (pshChr is
            // -1). It counts down the forced walk, clears the end flag and decides whether
            // touching a character starts an event.
            if (app.pshChr == -1 && (app.player_walk_end_flg & 4) != 0)
            {
                if (app.worpWalk != 0)
                {
                    // A forced walk is cut to 2 remaining when touch_mov_cel_chk reports, so after
                    // the decrement only one more step is taken. Example: worpWalk 5 becomes 2 and
                    // then 1.
                    if (touch_mov_cel_chk(app, app.plyIdx, 0) != 0 && app.worpWalk > 2)
                    {
                        app.worpWalk = 2;
                    }
                    app.worpWalk--;
                }
                // The end flag is cleared before the hp test, so a player with no hp still
                // finishes the step but skips the contact checks.
                app.player_walk_end_flg = 0;
                if (app.gchr_hp[app.plyIdx] <= 0)
                {
                    return retVal;
                }
                app.worp_on_flg = 0;
                // A positive ms_lock_cnt turns off contact events for this step.
                if (app.ms_lock_cnt > 0)
                {
                    r = -1;
                }
                else
                {
                    // The contact search looks in the move direction. Type 11 characters count
                    // only in ride states 2 and 5, every other type counts only outside those
                    // states, and characters with move type KEY_DIR_3 never count.
                    r = talk_chk(app, app.plyIdx, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], app.gchr_move_muki[app.plyIdx], 0);
                    if (r > 0)
                    {
                        if (app.scr_flg[KEY_DIR_23] != 2 && app.scr_flg[KEY_DIR_23] != 5 && app.gchr_char_type[r] == 11)
                        {
                            r = -1;
                        }
                        else
                        {
                            if ((app.scr_flg[KEY_DIR_23] == 2 || app.scr_flg[KEY_DIR_23] == 5) && app.gchr_char_type[r] != 11)
                            {
                                r = -1;
                            }
                            else if (app.gchr_move_type[r] == KEY_DIR_3)
                            {
                                r = -1;
                            }
                        }
                    }
                }
                // net keeps the raw search result. r is dropped below while the player still
                // stands on the character recorded in now_hit_chr_num, and the record is cleared
                // as soon as the result is something else, so the same character fires again on
                // the next separate contact.
                net = r;

                // For the character in worp_chr_idx, a match with the same hit index as recorded
                // is ignored. Any other result clears the recorded hit index unless it is still
                // now_hit_chr_num.
                if (r == app.worp_chr_idx)
                {
                    if (app.now_hit_worp_idx == app.worp_hit_idx)
                    {
                        r = -1;
                    }
                }
                else if (net < 0 || net != app.now_hit_chr_num)
                {
                    app.now_hit_worp_idx = -1;
                }
                // The same rule for now_hit_chr_num: a repeat is dropped, and the record survives
                // a different result only while the player is still on the recorded warp hit.
                if (r == app.now_hit_chr_num)
                {
                    r = -1;
                }
                else if (net < 0 || net != app.worp_chr_idx || app.now_hit_worp_idx != app.worp_hit_idx)
                {
                    app.now_hit_chr_num = -1;
                }
                // bk_talk_id tracks the last contact. With no contact it takes the negative r. A
                // real contact sets scr_move_flg to 4, which later skips the blocked-move probe. A
                // contact equal to bk_talk_id, or paired with it by swt_on_off_chr_chk, is
                // dropped.
                if (r < 0)
                {
                    app.bk_talk_id = r;
                    app.makParCnt = 0;
                }
                else
                {
                    app.scr_move_flg = 4;
                    if (r == app.bk_talk_id || swt_on_off_chr_chk(app, r, app.bk_talk_id) != 0)
                    {
                        r = -1;
                    }
                }
                // Only a fresh contact gets here. A move type 5 character whose image is not 8
                // never starts an event; if it is moving, flo_ply_sub_flg becomes 2.
                if (r != -1 && r != app.bk_talk_id)
                {
                    app.bk_talk_id = r;
                    if (app.gchr_move_type[r] == 5 && app.gchr_image_num[r] != 8)
                    {
                        if (app.gchr_spd[r] > 0)
                        {
                            app.flo_ply_sub_flg = 2;
                        }
                        r = app.bk_talk_id = -1;
                    }
                    else
                    {
                        // map_floor_chk in mode 2, at the player's spot and facing, can veto the
                        // event.
                        if (map_floor_chk(app, app.plyIdx, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], app.gchr_muki[app.plyIdx], 2) != 0)
                        {
                            r = app.bk_talk_id = -1;
                        }
                        else
                        {
                            // Move type KEY_DIR_2 characters go through request 58, with the
                            // character index in scr_hensu[261]. Other characters start only if
                            // Scr_event_go_chk agrees, and then further messages are locked and
                            // the auto direction is cleared.
                            app.scr_hensu[262] = (short)app.plyIdx;
                            if (app.gchr_move_type[r] == KEY_DIR_2)
                            {
                                app.scr_hensu[261] = (short)r;
                                app.scr_hensu[254] = 58;
                                app.scr_hensu[251] = 1;
                            }
                            else if (Scr_event_go_chk(app, (short)r))
                            {
                                app.msg_next_lock = 1;
                                app.ply_plt_cnt = 0;
                                app.map_name_pha = 0;
                                app.jidou_muki = -1;
                                // scr_eve_move_suikomi_req is skipped for the worp_chr_idx
                                // character, and bk_talk_id is reset for it, so touching it again
                                // later is not filtered out as a repeat.
                                if (r != app.worp_chr_idx)
                                {
                                    scr_eve_move_suikomi_req(app, r, app.plyIdx);
                                }
                                if (r == app.worp_chr_idx)
                                {
                                    app.bk_talk_id = -1;
                                }
                            }
                            else
                            {
                                // A refused event clears r and bk_talk_id together.
                                r = app.bk_talk_id = -1;
                            }
                        }
                    }
                }
                else if (app.ply_fal_flg == 2)
                {
                    // With no contact, fall state 2 starts action 9 when bits 1 and 4 of
                    // scr_hensu[4084] read exactly 4, or when bit 8 is set. r becomes -2 so the
                    // idle talk search below is skipped this frame.
                    if ((app.scr_hensu[4084] & 5) == 4 || (app.scr_hensu[4084] & 8) != 0)
                    {
                        ply_act_init(app, app.plyIdx, 9);
                        r = -2;
                    }
                }
                else
                {
                    // For an ordinary step end, bit 0x8000 of the player flags is cleared. With no
                    // action running (ply_act_flg -1), the encounter check runs, and standing
                    // exactly on a 60-unit cell arms the floor damage pass at the end with value
                    // 1.
                    e = talk_chk(app, app.plyIdx, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], app.gchr_muki[app.plyIdx], 3);
                    app.gchr_flg[app.plyIdx] &= ~0x8000;
                    if (app.ply_act_flg == -1)
                    {
                        encounter_chk(app);
                        if (app.gchr_x[app.plyIdx] % 60 == 0 && app.gchr_y[app.plyIdx] % 60 == 0)
                        {
                            app.dmg_yuka_chk = 1;
                        }
                    }
                }
                // Every fifth step end calls spc_key_set in mode 2: the counter runs 1, 2, 3, 4,
                // and at 5 it is reset to 0 with the call.
                app.not_srip_cnt++;
                if (app.not_srip_cnt > 4)
                {
                    app.not_srip_cnt = 0;
                    spc_key_set(app, 0L, 0, 2);
                }
                // o and p become the centre of the player's hit box at step end; for example x =
                // 120 with a width of 60 gives 150.
                o = app.gchr_x[app.plyIdx] + app.gchr_atr_size_x[app.plyIdx] / 2;
                p = app.gchr_y[app.plyIdx] + app.gchr_atr_size_y[app.plyIdx] / 2;
                boots_ctrl(app);
            }
            // While the KEY_DIR_SHARP bits are set or a sub jump runs, input is not read this
            // frame, and ply_buf_chk is cleared unless KEY_DIR_18 is also set.
            if ((app.scr_hensu[4084] & KEY_DIR_SHARP) != 0 || app.ply_sub_jmp_flg != 0)
            {
                if ((app.scr_hensu[4084] & KEY_DIR_18) == 0)
                {
                    app.ply_buf_chk = 0;
                }
            }
            else if (we != 0)
            {
                // A nonzero we records the player position in chr_eve_pos_x and chr_eve_pos_y and
                // starts action 11.
                app.chr_eve_pos_x = app.gchr_x[app.plyIdx];
                app.chr_eve_pos_y = app.gchr_y[app.plyIdx];
                ply_act_init(app, app.plyIdx, 11);
            }
            else if (r == -1 && app.map_effect_mode == 0)
            {
                // Normal input runs only when no event started at step end (r still -1, not -2 and
                // not a target) and no map effect is playing. First the last talk partner is
                // released by clearing its talk flag.
                if (app.gchr_talk_id != -1)
                {
                    app.gchr_talk_flg[app.gchr_talk_id] = -1;
                    app.gchr_talk_id = -1;
                }
                // The talk target comes from gchr_rinsetu_idx when one is set, otherwise from a
                // search in the move direction. With no slide running, a second search uses the
                // facing direction, which can differ after a turn.
                if (gchr_rinsetu_idx == -1)
                {
                    r = talk_chk(app, app.plyIdx, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], app.gchr_move_muki[app.plyIdx], 1);
                }
                else
                {
                    r = gchr_rinsetu_idx;
                }
                if (app.ply_srp_cnt == 0 && r == -1)
                {
                    r = talk_chk(app, app.plyIdx, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], app.gchr_muki[app.plyIdx], 1);
                }
                // ship_btn_ctrl gets the target, or, when there is none, a search in
                // SYS_KEY_BUTTON_ON mode.
                if (r == -1)
                {
                    ship_btn_ctrl(app, talk_chk(app, app.plyIdx, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], app.gchr_move_muki[app.plyIdx], SYS_KEY_BUTTON_ON));
                }
                else
                {
                    ship_btn_ctrl(app, r);
                }
                // Input is read when the think counter is 0, or when tnk_act_chk passes and
                // nothing is being pushed.
                if (app.gchr_think_cnt[app.plyIdx] == 0 || (tnk_act_chk(app, app.plyIdx) && app.pshChr == -1))
                {
                    // While a looping character runs and the message wait is in state 3 or 9,
                    // select on that same character ends its loop. genFlg 0 keeps the player from
                    // walking this frame.
                    if (app.move_lop_chr >= 0 && (app.scr_msg_wait == 3 || app.scr_msg_wait == 9) && (app.joyTrg & _KEY_DIR_SELECT) != 0L)
                    {
                        r = chr_touch_chk(app, app.plyIdx, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx]);
                        if (r == app.move_lop_chr)
                        {
                            move_lop_end_set(app, app.move_lop_chr);
                        }
                        app.genFlg = 0;
                    }
                    else if (app.scr_msg_wait == 0 && app.play_lock_cnt == 0 && wc == 0 && app.ply_efe_cnt < 0 && wd == 0)
                    {
                        // Full input handling happens only with no message, play lock, slide (wc),
                        // wd state or running effect. The window flag KEY_DIR_2 is raised for the
                        // frame.
                        shared_data.sys_window_flg |= KEY_DIR_2;
                        // game_synch_timer_old is updated only here. A gap bigger than 1 means
                        // earlier calls skipped this branch, and the timer gets one extra tick.
                        // Example: old 100 and timer 103 give 3, so the timer becomes 104 and old
                        // becomes 104.
                        int synchDiff = (int)(game_synch_timer - game_synch_timer_old);
                        if (synchDiff > 1)
                        {
                            game_synch_timer++;
                        }
                        game_synch_timer_old = game_synch_timer;
                        app.genFlg = 0;
                        // For character 1, either of the 201326592 bits, with moves unlocked,
                        // becomes a _KEY_DIR_17 trigger and resets the skill button counter.
                        if (app.plyIdx == 1 && (app.joyTrg & 201326592L) != 0L && app.move_add_lock == 0)
                        {
                            app.ply_nor_skill_button = 0;
                            app.joyTrg |= _KEY_DIR_17;
                        }
                        // With sys_save[KEY_DIR_SC_DN] at 0, the 67108864 key tells a tap from a
                        // hold. While it is held, the 201326592 bits are removed from all four key
                        // words and ply_up_cnt counts up; reaching KEY_DIR_6 outside ride states
                        // injects 16777216 once. On release with a positive count, the count is
                        // reset and character 0 gets 67108864 back as a fresh trigger.
                        if (app.sys_save[KEY_DIR_SC_DN] == 0)
                        {
                            if ((app.joy & 67108864L) != 0L || (app.joyTrg & 67108864L) != 0L || (app.joyAddTrg & 67108864L) != 0L || (app.joyAdd & 67108864L) != 0L)
                            {
                                app.joy &= -201326593L;
                                app.joyTrg &= -201326593L;
                                app.joyAddTrg &= -201326593L;
                                app.joyAdd &= -201326593L;
                                if (app.ply_up_cnt < KEY_DIR_6)
                                {
                                    app.ply_up_cnt++;
                                    if (app.ply_up_cnt == KEY_DIR_6 && app.scr_flg[KEY_DIR_23] == 0)
                                    {
                                        app.joy |= 16777216L;
                                        app.joyTrg |= 16777216L;
                                        app.joyAddTrg |= 16777216L;
                                        app.joyAdd |= 16777216L;
                                    }
                                }
                            }
                            else
                            {
                                if (app.ply_up_cnt > 0)
                                {
                                    app.ply_up_cnt = 0;
                                    if (app.plyIdx == 0)
                                    {
                                        app.joyTrg |= 67108864L;
                                        app.joy |= 67108864L;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // With the option set, the 67108864 bit is stripped and rebuilt from
                            // other keys instead: a 134217728 trigger yields 67108864, and a
                            // _KEY_DIR_14 trigger yields 16777216.
                            app.joy &= -67108865L;
                            app.joyTrg &= -67108865L;
                            app.joyAddTrg &= -67108865L;
                            app.joyAdd &= -67108865L;
                            if ((app.joyTrg & 134217728L) != 0L)
                            {
                                app.joy |= 67108864L;
                                app.joyTrg |= 67108864L;
                                app.joyAddTrg |= 67108864L;
                                app.joyAdd |= 67108864L;
                            }
                            else if ((app.joyTrg & _KEY_DIR_14) != 0L)
                            {
                                app.joy |= 16777216L;
                                app.joyTrg |= 16777216L;
                                app.joyAddTrg |= 16777216L;
                                app.joyAdd |= 16777216L;
                            }
                        }
                        // For character 0 with the KEY_DIR_SC_UP bit of scr_hensu[4084] set, a
                        // select trigger is converted: bit 1024 is removed (-1025 is its
                        // complement) and 67108864 is set.
                        if (app.plyIdx == 0 && (app.joyTrg & _KEY_DIR_SELECT) != 0L && (app.scr_hensu[4084] & KEY_DIR_SC_UP) != 0)
                        {
                            app.joyTrg &= -1025L;
                            app.joyTrg |= 67108864L;
                        }
                        // In the states tested here, the 566231040 bits (the same mask the
                        // change-key branch reads) are removed from the trigger and add words, and
                        // chg_not_cnt is set to 5. The next block keeps removing them until
                        // chg_not_cnt runs out, five more frames after the state ends.
                        if ((app.scr_hensu[4084] & 76) != 0 || app.ply_act_flg == 3 || app.ply_act_flg == 2 || app.scr_flg[1652] != 0)
                        {
                            app.joyTrg &= -566231041L;
                            app.joyAddTrg &= -566231041L;
                            app.joyAdd &= -566231041L;
                            app.chg_not_cnt = 5;
                        }
                        if (app.chg_not_cnt > 0)
                        {
                            app.joyTrg &= -566231041L;
                            app.joyAddTrg &= -566231041L;
                            app.joyAdd &= -566231041L;
                        }
                        if (app.chg_not_cnt > 0)
                        {
                            app.chg_not_cnt--;
                        }
                        // With no move key, no forced walk and no direction held, menuKeyChk is
                        // set to _KEY_DIR_SOFT1.
                        if (app.movKey == 0 && app.worpWalk == 0 && (app.joy & DEF_KEY_MOVE) == 0L)
                        {
                            shared_data.menuKeyChk = _KEY_DIR_SOFT1;
                        }
                        // While layer 1 is zoomed, any 230144 trigger resets the zoom through
                        // efe_set and is used up.
                        if (layer_zoom[1] != 1f && (app.joyTrg & 230144L) != 0L)
                        {
                            efe_set(app, KEY_DIR_7, 3, 100, 0, 0);
                            pinch_flg = 0;
                            app.joyTrg &= -230145L;
                        }
                        // With the overlay open, select is rerouted to the key that sc_key_tbl
                        // gives for hard_key_now, and bit 1024 is dropped.
                        if (app.menu_open_flg != 0 && (app.joyTrg & _KEY_DIR_SELECT) != 0L)
                        {
                            app.joyTrg |= sc_key_tbl[(int)app.hard_key_now];
                            app.joy |= sc_key_tbl[(int)app.hard_key_now];
                            app.joyTrg &= -1025L;
                        }
                        // riremito_pha is a yes/no dialog that takes all input. The 192 bits of
                        // joyCnt flip selAsk between 0 and 1 ((x + 1) & 1), a 263424 trigger
                        // closes it, and _KEY_DIR_5 cancels it in phase 1.
                        if (app.riremito_pha != 0)
                        {
                            if ((app.joyCnt & 192L) != 0L)
                            {
                                snd_req_sub(app, KEY_DIR_9, 1);
                                app.selAsk = (app.selAsk + 1) & 1;
                            }
                            else if ((app.joyTrg & 263424L) != 0L)
                            {
                                shared_data.key_spr_not_draw = 0;
                                // Closing in phase 1 without _KEY_DIR_SOFT1 accepts when
                                // _KEY_DIR_4 is pressed or selAsk is 0: request 19 is issued and
                                // the soft keys are cleared. If the map_escape_tbl row for
                                // scr_hensu[421] starts negative and scr_hensu[425] is 0, 425 is
                                // set to 2. Only when 425 is still 0 are ply_atr_now_eve and
                                // bk_talk_id reset.
                                if ((app.joyTrg & _KEY_DIR_SOFT1) == 0L && app.riremito_pha == 1)
                                {
                                    snd_req_sub(app, KEY_DIR_10, 1);
                                    app.riremito_pha = 0;
                                    if ((app.joyTrg & _KEY_DIR_4) != 0L || app.selAsk == 0)
                                    {
                                        app.scr_hensu[254] = 19;
                                        app.scr_hensu[251] = 1;
                                        app.scr_hensu[258] = 0;
                                        app.map_rewrite_flg = 1;
                                        app.sftKeyChg = 0;
                                        app.sftKeyChg2 = 0;
                                        app.not_flip_cnt = 2;
                                        if (map_escape_tbl[(int)app.scr_hensu[421]][0] < 0 && app.scr_hensu[425] == 0)
                                        {
                                            app.scr_hensu[425] = 2;
                                        }
                                        if (app.scr_hensu[425] == 0)
                                        {
                                            app.ply_atr_now_eve = -1;
                                            app.bk_talk_id = -1;
                                        }
                                    }
                                }
                                else
                                {
                                    snd_req_sub(app, KEY_DIR_10, 1);
                                    app.riremito_pha = 0;
                                }
                            }
                            else if (app.riremito_pha == 1 && (app.joyTrg & _KEY_DIR_5) != 0L)
                            {
                                snd_req_sub(app, KEY_DIR_10, 1);
                                app.riremito_pha = 0;
                                shared_data.key_spr_not_draw = 0;
                            }
                            // Once the dialog is closed by any path, the field soft keys return,
                            // and ply_next_pos_wait = 5 delays touch movement for five frames.
                            if (app.riremito_pha == 0)
                            {
                                app.sftKeyChg = 2;
                                app.sftKeyChg2 = 5;
                                app.ply_next_pos_wait = 5;
                            }
                        }
                        else
                        {
                            // The branches below are tried in order and at most one runs. Most
                            // need movKey 0 and no pending touch target (ply_next_pos_x and
                            // ply_next_pos_y both -1). Held bits choose the branch and trigger
                            // bits act, so holding a key without a new trigger still keeps later
                            // branches from running.
                            if (app.movKey == 0 && app.ply_next_pos_x == -1 && app.ply_next_pos_y == -1 && ((app.joy & _KEY_DIR_SOFT1) != 0L || (app.joyTrg & 1099511628032L) != 0L) && app.scr_flg[219] == 0)
                            {
                                // Opening the main menu saves the player position in
                                // scr_hensu[455] and [456] and the facing in [1271], resets every
                                // selection index, closes the overlay and clears the touch target.
                                if ((app.joyTrg & 1099511628032L) != 0L)
                                {
                                    snd_req_sub(app, KEY_DIR_10, 1);
                                    app.mnuFlg = KEY_DIR_18;
                                    app.sftKeyChg2 = 0;
                                    app.sftKeyChg = 0;
                                    app.scr_hensu[258] = 1;
                                    app.selMnu = 0;
                                    draw_2d_req_init(app);
                                    syuukaku_time_err_chk(app);
                                    sel_ctrl_sub_init(app, 2, app.selMnu, 10, 5, 1);
                                    app.scr_hensu[455] = app.gchr_object_x[app.plyIdx];
                                    app.scr_hensu[456] = app.gchr_object_y[app.plyIdx];
                                    app.scr_hensu[1271] = app.gchr_muki[app.plyIdx];
                                    app.cur_col = 0;
                                    app.show_stat_sel = 0;
                                    app.show_chr = 0;
                                    app.show_skill_flg = 0;
                                    app.show_chr_sel = 0;
                                    app.sub_menu_flg = 0;
                                    app.item_chg_flg = 0;
                                    app.player_max = (sbyte)player_num_get(app);
                                    app.map_name_pha = 0;
                                    app.show_item_sel = 0;
                                    app.show_quest_sel = 0;
                                    app.jidou_muki = -1;
                                    app.genCnt = 0;
                                    app.menu_open_flg = 0;
                                    app.not_flip_cnt = 1;
                                    app.menu_act_time = 0;
                                    app.sub_cock_draw_cancel_flg = 0;
                                    shared_data.key_spr_not_draw = 1;
                                    cock_half_wait_init(app);
                                    ply_next_pos_init(app);
                                    sp_chr_save(app, app.scr_hensu[460], app.scr_hensu[461]);
                                    wep_work_err_chk(app);
                                    app.top_change_menu_flg = 0;
                                    app.trophy_menu_flg = 0;
                                }
                            }
                            else if (app.movKey == 0 && app.ply_next_pos_x == -1 && app.ply_next_pos_y == -1 && (app.joy & 137439019520L) != 0L && app.sys_save[KEY_DIR_ALL] != 0)
                            {
                                // Held 137439019520 bits, with sys_save[KEY_DIR_ALL] on, toggle
                                // the overlay: state 0 opens it at state 1 on item 4, and state 1
                                // closes it and resets the system keys. pad_chg_wait becomes 5
                                // either way.
                                if ((app.joyTrg & 66048L) != 0L || (app.joy & _KEY_DIR_23) != 0L)
                                {
                                    app.pad_chg_wait = 5;
                                    ply_next_pos_init(app);
                                    if (app.menu_open_flg == 0)
                                    {
                                        snd_req_sub(app, KEY_DIR_10, 1);
                                        app.selMnu = 4;
                                        app.menu_open_flg = 1;
                                        app.cock_draw_alpha = 100;
                                        app.not_flip_cnt = 1;
                                        hard_key_init(app, KEY_DIR_7, 1, 2, 0, 0);
                                    }
                                    else if (app.menu_open_flg == 1)
                                    {
                                        snd_req_sub(app, KEY_DIR_10, 1);
                                        app.menu_open_flg = 0;
                                        sys_key_req_init();
                                        shared_data.key_spr_not_draw = 0;
                                    }
                                }
                            }
                            else if (app.movKey == 0 && app.ply_next_pos_x == -1 && app.ply_next_pos_y == -1 && (app.joy & _KEY_DIR_22) != 0L)
                            {
                                // The KEY_DIR_SHARP menu opens only with scr_flg[KEY_DIR_1],
                                // scr_hensu[422] and btl_jump all clear. It starts at item 10,
                                // with use_item_num and use_item_chr at -1 and the overlay closed.
                                if (app.scr_flg[KEY_DIR_1] == 0 && app.scr_hensu[422] == 0 && app.btl_jump == 0 && (app.joyTrg & _KEY_DIR_22) != 0L)
                                {
                                    snd_req_sub(app, KEY_DIR_10, 1);
                                    app.mnuFlg = KEY_DIR_SHARP;
                                    app.sftKeyChg2 = 0;
                                    app.scr_hensu[258] = 1;
                                    app.scr_hensu[455] = app.gchr_object_x[app.plyIdx];
                                    app.scr_hensu[456] = app.gchr_object_y[app.plyIdx];
                                    app.scr_hensu[1271] = app.gchr_muki[app.plyIdx];
                                    app.selMnu = 10;
                                    app.selSys = 0;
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
                                    app.selEqu = 0;
                                    app.selUse = 0;
                                    app.selSubMnu = 0;
                                    app.jidou_muki = -1;
                                    app.menu_act_time = -1;
                                    app.sub_cock_draw_cancel_flg = 0;
                                    app.scut_save_flg = 1;
                                    shared_data.key_spr_not_draw = 1;
                                    cock_half_wait_init(app);
                                    draw_2d_req_init(app);
                                    ply_next_pos_init(app);
                                    menu_save_init(app);
                                    app.sftKeyChg = 0;
                                    app.menu_open_flg = 0;
                                    sys_key_req_init();
                                }
                            }
                            else if (app.movKey == 0 && app.ply_next_pos_x == -1 && app.ply_next_pos_y == -1 && app.menu_open_flg == 1 && (app.joy & _KEY_DIR_3) != 0L)
                            {
                                // With the overlay open, these keys switch gamPha and keep the old
                                // phase in bk_gamPha: _KEY_DIR_3 needs scr_flg[138] and goes to
                                // KEY_DIR_26, and _KEY_DIR_4 needs scr_hensu[1] of at least 65 and
                                // goes to 82.
                                if ((app.joyTrg & _KEY_DIR_3) != 0L && app.scr_flg[138] != 0)
                                {
                                    snd_req_sub(app, KEY_DIR_10, 1);
                                    app.bk_gamPha = app.gamPha;
                                    app.gamPha = KEY_DIR_26;
                                    app.jidou_muki = -1;
                                    app.not_flip_cnt = 1;
                                    app.menu_open_flg = 0;
                                }
                            }
                            else if (app.movKey == 0 && app.ply_next_pos_x == -1 && app.ply_next_pos_y == -1 && app.menu_open_flg == 1 && (app.joy & _KEY_DIR_4) != 0L)
                            {
                                if ((app.joyTrg & _KEY_DIR_4) != 0L && app.scr_hensu[1] >= 65)
                                {
                                    snd_req_sub(app, KEY_DIR_10, 1);
                                    app.bk_gamPha = app.gamPha;
                                    app.gamPha = 82;
                                    app.jidou_muki = -1;
                                    app.not_flip_cnt = 1;
                                    app.menu_open_flg = 0;
                                }
                            }
                            else if (app.movKey == 0 && app.ply_next_pos_x == -1 && app.ply_next_pos_y == -1 && app.menu_open_flg == 1 && (app.joy & _KEY_DIR_24) != 0L)
                            {
                                // With the overlay open, _KEY_DIR_24 only cancels the touch
                                // target.
                                if ((app.joyTrg & _KEY_DIR_24) != 0L)
                                {
                                    ply_next_pos_init(app);
                                }
                            }
                            else if (app.movKey == 0 && app.ply_next_pos_x == -1 && app.ply_next_pos_y == -1 && (app.joy & _KEY_DIR_20) != 0L)
                            {
                                // Flips sys_save[65]: 1 becomes 2 and any other value becomes 1.
                                // data_idx_save then writes sys_save. Needs a nonzero map size and
                                // a loaded all_img[KEY_DIR_MAX].
                                if (app.map_size_x != 0 && shared_data.all_img[KEY_DIR_MAX] != -1 && (app.joyTrg & _KEY_DIR_20) != 0L)
                                {
                                    snd_req_sub(app, KEY_DIR_10, 1);
                                    if (app.sys_save[65] == 1)
                                    {
                                        app.sys_save[65] = 2;
                                    }
                                    else
                                    {
                                        app.sys_save[65] = 1;
                                    }
                                    data_idx_save(app, app.sys_save, 0, 0, 356);
                                }
                            }
                            else if (app.movKey == 0 && (app.scr_hensu[4084] & 1) == 0 && app.scr_hensu[430] >= 0 && app.scr_hensu[430] < 2 && app.scr_hensu[431] >= 0 && app.scr_hensu[431] < 2 && app.ply_fal_flg != 2 && app.last_sepa_cnt == 0 && ((app.joyAddTrg | app.joyAdd) & 16777216L) == 16777216L)
                            {
                                // Joins or separates the two leads. It needs scr_hensu[430] and
                                // [431] each 0 or 1, no fall state, no cooldown and 16777216 in
                                // the add words. When joined (bit 2) with the sub closer than 60,
                                // they separate; when not joined, action 8 starts and the sub
                                // faces 3; joined but 60 or more apart changes only the cooldown
                                // and key flags below. last_sepa_cnt 7 is the cooldown, counted
                                // down at the top of each call.
                                if ((app.scr_hensu[4084] & 2) != 0 && chr_dis_get(app, app.plyIdx, app.ply_sub_num, 0) < 60)
                                {
                                    app.scr_hensu[4084] &= ~2;
                                    app.ply_sub_mov_flg = 0;
                                    app.last_sepa_cnt = 7;
                                    snd_req_sub(app, KEY_DIR_10, 1);
                                }
                                else if ((app.scr_hensu[4084] & 2) == 0)
                                {
                                    ply_act_init(app, app.plyIdx, 8);
                                    app.gchr_muki[app.ply_sub_num] = 3;
                                    app.last_sepa_cnt = 7;
                                    snd_req_sub(app, KEY_DIR_10, 1);
                                }
                                app.chg_key_flg = 0;
                                app.chg_key_flgw = 7;
                            }
                            else if (app.movKey == 0 && (app.joyTrg & _KEY_DIR_MENU) != 0L)
                            {
                                // _KEY_DIR_MENU sets magSelFlg, clears player effects and clears
                                // bit 16 of sys_window_flg (-17 is its complement).
                                snd_req_sub(app, KEY_DIR_9, 1);
                                app.magSelFlg = 1;
                                ply_efe_draw_clr(app);
                                app.map_name_pha = 0;
                                app.sftKeyChg = 3;
                                app.sftKeyChg2 = 0;
                                shared_data._selNum = -1;
                                shared_data.syswindow_key_on_wait = 1;
                                shared_data.sys_window_flg &= -17;
                            }
                            else if (app.movKey == 0 && app.ply_next_pos_x == -1 && app.ply_next_pos_y == -1 && app.menu_open_flg == 1 && (app.joy & _KEY_DIR_11) != 0L)
                            {
                                // Opens the yes/no dialog above in phase 1, only when the
                                // map_escape_tbl row for scr_hensu[421] starts non-negative,
                                // scr_hensu[425] is 0 and no dialog is running.
                                if ((app.joyTrg & _KEY_DIR_11) != 0L && map_escape_tbl[(int)app.scr_hensu[421]][0] >= 0 && app.scr_hensu[425] == 0 && app.riremito_pha == 0)
                                {
                                    snd_req_sub(app, KEY_DIR_10, 1);
                                    app.riremito_pha = 1;
                                    app.selAsk = 0;
                                    ply_next_pos_init(app);
                                    app.sftKeyChg = 3;
                                    app.sftKeyChg2 = 0;
                                    app.map_name_pha = 0;
                                    shared_data.key_spr_not_draw = 1;
                                    app.menu_open_flg = 0;
                                }
                            }
                            else if (app.movKey == 0 && app.worpWalk == 0 && app.last_sepa_cnt == 0 && ((app.joyAddTrg & 566231040L) == _KEY_DIR_8 || (app.joyAddTrg & 566231040L) == _KEY_DIR_9 || (app.joyAddTrg & 566231040L) == _KEY_DIR_15))
                            {
                                // The change keys count only when exactly one of _KEY_DIR_8,
                                // _KEY_DIR_9 or _KEY_DIR_15 is among the 566231040 bits of
                                // joyAddTrg.
                                app.chg_key_flg = 0;
                                app.chg_key_flgw = 5;
                                if ((app.scr_hensu[4084] & USER_KEY_BUTTON_MAX) == 0 && app.scr_hensu[430] >= 0 && app.scr_hensu[430] < 2 && app.scr_hensu[431] >= 0 && app.scr_hensu[431] < 2 && app.scr_flg[1652] == 0)
                                {
                                    // In the fall condition also tested at step end, a 16777216
                                    // trigger starts action 9 instead, unless wf blocks it. All
                                    // key words are zeroed so nothing else reacts this frame.
                                    if ((app.joyTrg & 16777216L) != 0L && ((app.scr_hensu[4084] & 5) == 4 || (app.scr_hensu[4084] & 8) != 0))
                                    {
                                        if (wf == 0)
                                        {
                                            app.last_sepa_cnt = 6;
                                            ply_act_init(app, app.plyIdx, 9);
                                            snd_req_sub(app, KEY_DIR_10, 1);
                                            app.joyTrg = app.joy = app.joyAdd = app.joyAddTrg = 0L;
                                        }
                                    }
                                    else if ((app.scr_hensu[4084] & 1) == 0)
                                    {
                                        // && binds tighter than ||, so this reads: character 0
                                        // with _KEY_DIR_9, or character 1 with _KEY_DIR_8, or
                                        // _KEY_DIR_15 for either. ply_main_chg switches control,
                                        // and retVal 10 reports it to the caller.
                                        if (app.plyIdx == 0 && (app.joyAddTrg & _KEY_DIR_9) != 0L || (app.plyIdx == 1 && (app.joyAddTrg & _KEY_DIR_8) != 0L || (app.joyAddTrg & _KEY_DIR_15) != 0L))
                                        {
                                            app.last_sepa_cnt = 6;
                                            ply_main_chg(app);
                                            // When continue_flg is 2, the cooldown becomes
                                            // KEY_DIR_6 and sp_chr_save is skipped.
                                            if (app.continue_flg != 2)
                                            {
                                                sp_chr_save(app, app.scr_hensu[460], app.scr_hensu[461]);
                                            }
                                            else
                                            {
                                                app.last_sepa_cnt = KEY_DIR_6;
                                            }
                                            app.joyTrg = app.joy = app.joyAdd = app.joyAddTrg = 0L;
                                            snd_req_sub(app, KEY_DIR_10, 1);
                                            retVal = 10;
                                        }
                                    }
                                }
                            }
                            else if (app.movKey == 0 && ((app.joyTrg & 2348810240L) != 0L || (app.joy & _KEY_DIR_SELECT) != 0L || (app.ply_next_talk_id != -1 && app.ply_next_talk_id == r && app.gchr_x[app.plyIdx] % 60 == 0 && app.gchr_y[app.plyIdx] % 60 == 0 || (app.magTrg != 0 || app.mag_atk_cnt != 0))))
                            {
                                // Action keys are any 2348810240 trigger, held select, a queued
                                // talk to the current target while on a 60-unit cell, or a pending
                                // magTrg or mag_atk_cnt. While zoomed, the press only resets the
                                // zoom and any touch target.
                                if (layer_zoom[1] != 1f)
                                {
                                    efe_set(app, KEY_DIR_7, 3, 100, 0, 0);
                                    pinch_flg = 0;
                                    if (app.ply_next_pos_x != -1 || app.ply_next_pos_y != -1)
                                    {
                                        ply_next_pos_init(app);
                                    }
                                }
                                else
                                {
                                    // genFlg 1 lets the walk code below run unless an event
                                    // starts; wf_ok records whether one did.
                                    wf_ok = false;
                                    app.genFlg = 1;
                                    app.chg_key_flg = 0;
                                    app.chg_key_flgw = 5;
                                    // A 67108864 trigger by character 0 puts r into t when its
                                    // type is 3, 8 or 10, or type 1 without flag 8 and with
                                    // gchr_dmg -1, and gchr_weight % 10 is positive. Example:
                                    // weight 25 gives 5 and qualifies; weight 30 gives 0 and does
                                    // not.
                                    if ((app.joyTrg & 67108864L) != 0L)
                                    {
                                        if (r != -1 && app.plyIdx == 0)
                                        {
                                            if (app.gchr_char_type[r] == 3 || app.gchr_char_type[r] == 8 || app.gchr_char_type[r] == 10 || (app.gchr_char_type[r] == 1 && (app.gchr_flg[r] & 8) == 0 && app.gchr_dmg[r] == -1))
                                            {
                                                if (app.gchr_weight[r] % 10 > 0)
                                                {
                                                    t = r;
                                                    wf_ok = false;
                                                }
                                            }
                                        }
                                    }
                                    else if (((app.joyNowTrg & _KEY_DIR_SELECT) != 0L && app.menu_open_flg == 0) || app.ply_next_talk_id != -1 && app.ply_next_talk_id == r)
                                    {
                                        // A new select press with the overlay closed, or a queued
                                        // talk that matches r, talks. The auto direction is
                                        // cancelled either way.
                                        app.jidou_muki = -1;
                                        if (r != -1 && app.scr_flg[KEY_DIR_23] == 0)
                                        {
                                            // A preset adjacent character of spc type 2 turns the
                                            // player toward r; type 1 keeps the facing. The preset
                                            // is used once and cleared.
                                            if (r != -1 && gchr_rinsetu_idx != -1)
                                            {
                                                sbyte ht = app.gchr_spc_type[gchr_rinsetu_idx];
                                                switch (ht)
                                                {
                                                    case 1:
                                                        break;
                                                    case 2:
                                                        app.gchr_muki[app.plyIdx] = (sbyte)talk_dir_chk(app, app.plyIdx, r);
                                                        break;
                                                }
                                                gchr_rinsetu_idx = -1;
                                            }
                                            app.scr_hensu[262] = (short)app.plyIdx;
                                            // If the event starts, walking stops, r becomes
                                            // gchr_talk_id, and gchr_talk_flg[r] is the direction
                                            // from r to the player. The player turns the opposite
                                            // way with (d + 2) & 3; for example 1 gives 3 and 2
                                            // gives 0. Without a direction, the facing is worked
                                            // out from both positions by move_muki_get.
                                            wf_ok = Scr_event_go_chk(app, (short)r);
                                            if (wf_ok)
                                            {
                                                app.genFlg = 0;
                                                app.gchr_talk_id = r;
                                                app.gchr_talk_flg[r] = (sbyte)talk_dir_chk(app, r, app.plyIdx);
                                                if (app.gchr_talk_flg[r] != -1)
                                                {
                                                    app.gchr_muki[app.plyIdx] = (sbyte)((app.gchr_talk_flg[r] + 2) & 3);
                                                }
                                                else if (app.gchr_move_muki[app.plyIdx] != app.gchr_muki[app.plyIdx])
                                                {
                                                    sbyte id2 = move_muki_get(app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], app.gchr_x[r], app.gchr_y[r]);
                                                    app.gchr_move_muki[app.plyIdx] = app.gchr_muki[app.plyIdx] = id2;
                                                }
                                                app.map_name_pha = 0;
                                            }
                                        }
                                        else
                                        {
                                            // With no target, or while riding, select works the
                                            // vehicle by ride state. State 0 boards types 2 or 3
                                            // when world_flg_ride_map_get allows it and starts the
                                            // climb at KEY_DIR_SC_UP. State 1 leaves the ship
                                            // where ship_oriru_chk allows it and stores the spot
                                            // in scr_hensu[414] and [415], gchr slot 1 and
                                            // world_ride_pos_set. States 2 and 5 start a descent
                                            // of -12 per frame that the airship block finishes.
                                            if (app.scr_hensu[460] <= 0)
                                            {
                                                if (app.scr_flg[KEY_DIR_23] == 0)
                                                {
                                                    d = 0;
                                                    r = talk_chk(app, app.plyIdx, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], app.gchr_move_muki[app.plyIdx], SYS_KEY_BUTTON_ON);
                                                    if (r == 2 && world_flg_ride_map_get(app, 2) != 0)
                                                    {
                                                        app.scr_hensu[254] = KEY_DIR_14;
                                                        app.scr_hensu[251] = 1;
                                                        app.air_ship_ofy = 0;
                                                        app.air_ship_addy = KEY_DIR_SC_UP;
                                                        app.jidou_muki = -1;
                                                    }
                                                    else if (r == 3 && world_flg_ride_map_get(app, 3) != 0)
                                                    {
                                                        app.scr_hensu[254] = KEY_DIR_25;
                                                        app.scr_hensu[251] = 1;
                                                        app.air_ship_ofy = 0;
                                                        app.air_ship_addy = KEY_DIR_SC_UP;
                                                        app.jidou_muki = -1;
                                                    }
                                                }
                                                else if (app.scr_flg[KEY_DIR_23] == 1)
                                                {
                                                    if (ship_oriru_chk(app) != 0)
                                                    {
                                                        app.scr_hensu[254] = KEY_DIR_13;
                                                        app.scr_hensu[251] = 1;
                                                        app.scr_hensu[414] = app.gchr_x[1] = app.gchr_x[app.plyIdx];
                                                        app.scr_hensu[415] = app.gchr_y[1] = app.gchr_y[app.plyIdx];
                                                        world_ride_pos_set(app, 0, 0, app.scr_hensu[414]);
                                                        world_ride_pos_set(app, 0, 1, app.scr_hensu[415]);
                                                        app.jidou_muki = -1;
                                                    }
                                                }
                                                else if (app.scr_flg[KEY_DIR_23] == 2)
                                                {
                                                    if (airship_oriru_chk(app, 2) != 0)
                                                    {
                                                        airship_ori_pos_hosei(app);
                                                        app.air_ship_addy = -12;
                                                        app.jidou_muki = -1;
                                                    }
                                                }
                                                else if (app.scr_flg[KEY_DIR_23] == 5)
                                                {
                                                    if (rikka_oriru_chk(app, 2) != 0)
                                                    {
                                                        airship_ori_pos_hosei(app);
                                                        app.air_ship_addy = -12;
                                                        app.jidou_muki = -1;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    // When no event started and fall state 2 is not active, t
                                    // takes ply_act_num if it is positive, or ply_sub_num if no
                                    // target was picked. spCnt is reset.
                                    if (!wf_ok && app.ply_fal_flg != 2)
                                    {
                                        if (app.ply_act_num > 0)
                                        {
                                            t = app.ply_act_num;
                                        }
                                        else if (t < 0)
                                        {
                                            t = app.ply_sub_num;
                                        }
                                        app.spCnt = 0;
                                    }
                                }
                            }
                            else if ((app.gchr_flg[app.plyIdx] & SYS_KEY_BUTTON_MOVE_END) == 0)
                            {
                                // With no action key, walking is allowed unless
                                // SYS_KEY_BUTTON_MOVE_END is set on the player, and a pending
                                // quick save is written once at the current spot.
                                app.genFlg = 1;
                                if (app.q_save_flg)
                                {
                                    q_save(app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], app.gchr_muki[app.plyIdx]);
                                    app.q_save_flg = false;
                                }
                            }
                        }
                    }
                    else
                    {
                        // Under a message or lock, the walk step still runs, and the quick save is
                        // written only with no play lock, slide, wd state or move key.
                        app.genFlg = 1;
                        if ((app.gchr_flg[app.plyIdx] & 3072) == 0 && app.play_lock_cnt == 0)
                        {
                            if (wc == 0 || app.ply_srp_cnt == 0)
                            {
                                if (wd == 0 && app.movKey == 0 && app.q_save_flg)
                                {
                                    q_save(app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], app.gchr_muki[app.plyIdx]);
                                    app.q_save_flg = false;
                                }
                            }
                        }
                    }
                    // Walk step: i stays -1 until a direction is found, and l is the move length
                    // from chr_mov_spd_get. With the overlay open, every key word is zeroed, so
                    // the overlay's keys cannot also start a walk.
                    if (app.genFlg == 1)
                    {
                        app.gchr_think_cnt[app.plyIdx] = 0;
                        i = -1;
                        l = chr_mov_spd_get(app);
                        if (app.menu_open_flg != 0)
                        {
                            app.joy = app.joyTrg = app.joyOld = app.joyCnt = app.joyCntPad = app.joyCntPadCnt = app.joy_wait = app.joy_mem = app.joyNowTrg = app.joyPad = app.joyOldOffTrg = 0L;
                        }
                        if (wc == 0)
                        {
                            app.ply_srp_cnt = 0;
                        }
                        // A forced walk keeps the current facing and holds joy_wait at 3 or more.
                        if (app.worpWalk != 0)
                        {
                            i = app.gchr_muki[app.plyIdx];

                            if (app.joy_wait < 3)
                            {
                                app.joy_wait = 3;
                            }
                        }
                        else
                        {
                            if (app.play_lock_cnt == 0)
                            {
                                if (wc == 0 || app.ply_srp_cnt == 0)
                                {
                                    // Direction input is read only with no play lock, slide, wd
                                    // state, move key or pinch, and none of the 0xc400 keys held.
                                    if (wd == 0 && app.movKey == 0 && pinch_flg == 0 && (app.joy & 0xc400) == 0)
                                    {
                                        app.itemIdx = app.itemIdxSta = 0;
                                        app.player_walk_end_flg_bk = 0;
                                        chk_ply_spc_ctrl(app);
                                        shared_data.sys_window_flg |= KEY_DIR_2;
                                        // Taps on the player: a first tap while standing arms a
                                        // leader change by storing the spot in top_chg_x and
                                        // top_chg_y. A later tap, read from last_touch_pos, that
                                        // lands within KEY_DIR_16 of the player's centre at that
                                        // same spot starts the hop handled near the top. Any
                                        // movement disarms it with -1.
                                        if (app.top_chg_x != app.gchr_x[app.plyIdx] || app.top_chg_y != app.gchr_y[app.plyIdx])
                                        {
                                            o = first_touch_pos_x[0];
                                            p = first_touch_pos_y[0];
                                        }
                                        else
                                        {
                                            o = last_touch_pos_x[0];
                                            p = last_touch_pos_y[0];
                                        }
                                        // m holds only the move keys newly pressed this frame.
                                        // Example: mov_joy_old 64 and joy 65 give (65 ^ 64) & 65 =
                                        // 1 before the DEF_KEY_MOVE mask.
                                        if (app.sys_save[KEY_DIR_14] > 1)
                                        {
                                            m = (int)((app.joy ^ app.mov_joy_old) & app.joy & DEF_KEY_MOVE);
                                        }
                                        else
                                        {
                                            // In touch mode, a new key press cancels a pending
                                            // touch target and clears the key words; otherwise
                                            // route_move is reset. touch_pos_chg_key may then turn
                                            // a touch into move bits using l.
                                            m = (int)((app.joy ^ app.mov_joy_old) & app.joy & DEF_KEY_MOVE);
                                            if (m != 0)
                                            {
                                                if (app.ply_next_pos_x != -1 || app.ply_next_pos_y != -1)
                                                {
                                                    m = 0;
                                                    app.joy = 0;
                                                    app.mov_joy_old = 0;
                                                }
                                                else
                                                {
                                                    route_move = 0;
                                                }
                                            }
                                            touch_pos_chg_key(app, ref m, l);
                                            if (app.ply_next_pos_x != -1 || app.ply_next_pos_y != -1)
                                            {
                                                app.jidou_muki = -1;
                                            }
                                        }
                                        if (m != 0 || app.ply_next_pos_x != -1 || app.ply_next_pos_y != -1)
                                        {
                                            app.top_chg_x = -1;
                                            app.top_chg_y = -1;
                                        }
                                        else
                                        {
                                            app.top_chg_flg = 0;
                                            if (app.top_chg_x != app.gchr_x[app.plyIdx] || app.top_chg_y != app.gchr_y[app.plyIdx])
                                            {
                                                if (o != -1 && player_num_get(app) > 1 && get_distance(app.gchr_x[app.plyIdx] + KEY_DIR_16, app.gchr_y[app.plyIdx] + KEY_DIR_16, o + app.scr_x, p + app.scr_y) < KEY_DIR_16)
                                                {
                                                    app.top_chg_x = app.gchr_x[app.plyIdx];
                                                    app.top_chg_y = app.gchr_y[app.plyIdx];
                                                }
                                            }
                                            else
                                            {
                                                if (o != -1)
                                                {
                                                    if (get_distance(app.gchr_x[app.plyIdx] + KEY_DIR_16, app.gchr_y[app.plyIdx] + KEY_DIR_16, o + app.scr_x, p + app.scr_y) < KEY_DIR_16)
                                                    {
                                                        app.top_chg_flg = 1;
                                                        app.gchr_object_z[app.plyIdx] = pyon_spd_tbl[5][0];
                                                    }
                                                    app.top_chg_x = -1;
                                                    app.top_chg_y = -1;
                                                }
                                            }
                                        }
                                        // A move while zoomed only resets the zoom and the touch
                                        // target. A move with the overlay open only closes the
                                        // overlay.
                                        if ((m != 0 || (app.sys_save[KEY_DIR_14] <= 1 && touch_pos_x[0] != -1)) && layer_zoom[1] != 1f)
                                        {
                                            m = 0;
                                            app.joy = 0;
                                            efe_set(app, KEY_DIR_7, 3, 100, 0, 0);
                                            pinch_flg = 0;
                                            if (app.ply_next_pos_x != -1 || app.ply_next_pos_y != -1)
                                            {
                                                ply_next_pos_init(app);
                                            }
                                        }
                                        else if ((m != 0 || (app.sys_save[KEY_DIR_14] <= 1 && touch_pos_x[0] != -1)) && app.menu_open_flg > 0)
                                        {
                                            app.menu_open_flg = 0;
                                        }
                                        else if ((m & DEF_KEY_MOVE) == 0 && (app.joy & DEF_KEY_MOVE) != 0 && (app.mov_joy_old & DEF_KEY_MOVE) == (app.joy & DEF_KEY_MOVE))
                                        {
                                            // When the same keys stay held and nothing new is
                                            // pressed, last frame's direction in mov_vec is kept.
                                            i = app.mov_vec;
                                            k = 1;
                                        }
                                        else
                                        {
                                            // keyBits joins held and new move keys. Key pairs give
                                            // codes 5 (128 with 1), 6 (128 with 8), 4 (64 with 1)
                                            // and 7 (64 with 8), each passed through
                                            // ice_yuka_mov_chk on ice. A single new key gives 2,
                                            // 0, 1 or 3.
                                            int keyBits = (int)((app.mov_joy_old & app.joy | m) & DEF_KEY_MOVE);
                                            bool onIce = false;
                                            if (ice_yuka_chk(app) != 0)
                                            {
                                                onIce = true;
                                            }
                                            k = 1;
                                            if ((keyBits & 128L) != 0L && (keyBits & 1L) != 0L)
                                            {
                                                i = 5;
                                                if (onIce)
                                                {
                                                    i = ice_yuka_mov_chk(app, i);
                                                }
                                            }
                                            else if ((keyBits & 128L) != 0L && (keyBits & 8L) != 0L)
                                            {
                                                i = 6;
                                                if (onIce)
                                                {
                                                    i = ice_yuka_mov_chk(app, i);
                                                }
                                            }
                                            else if ((keyBits & 64L) != 0L && (keyBits & 1L) != 0L)
                                            {
                                                i = 4;
                                                if (onIce)
                                                {
                                                    i = ice_yuka_mov_chk(app, i);
                                                }
                                            }
                                            else if ((keyBits & 64L) != 0L && (keyBits & 8L) != 0L)
                                            {
                                                i = 7;
                                                if (onIce)
                                                {
                                                    i = ice_yuka_mov_chk(app, i);
                                                }
                                            }
                                            else if ((m & 128L) != 0L)
                                            {
                                                i = 2;
                                            }
                                            else if ((m & 64L) != 0L)
                                            {
                                                i = 0;
                                            }
                                            else if ((m & 1L) != 0L)
                                            {
                                                i = 1;
                                            }
                                            else if ((m & 8L) != 0L)
                                            {
                                                i = 3;
                                            }
                                            // Codes that are still diagonal collapse to a
                                            // horizontal direction: 5 and 6 to 2, 4 and 7 to 0.
                                            // Example on plain floor: 128 with 1 gives 5, which
                                            // becomes 2.
                                            switch (i)
                                            {
                                                case 5:
                                                case 6:
                                                    i = 2;
                                                    break;
                                                case 4:
                                                case 7:
                                                    i = 0;
                                                    break;
                                            }
                                            // Quick save timing: a moving frame raises
                                            // game_q_save_flg and sets the wait to 1. The first
                                            // idle frame uses up the wait, and the second saves
                                            // with game_save mode 3 if scr_hensu[422] is 0, then
                                            // clears the flag.
                                            if (i == -1)
                                            {
                                                if (game_q_save_wait > 0)
                                                {
                                                    game_q_save_wait--;
                                                }
                                                else if (game_q_save_flg > 0 && app.scr_hensu[422] == 0)
                                                {
                                                    game_q_save_flg = 0;
                                                    game_save(app, now_get_game_time(app), 3);
                                                }
                                            }
                                            else
                                            {
                                                game_q_save_flg += 1;
                                                game_q_save_wait = 1;
                                            }
                                        }

                                        // With no direction from new keys, key_vect_get reads the
                                        // held bits. The key word and direction are stored for the
                                        // next frame's comparison.
                                        if (i == -1)
                                        {
                                            i = key_vect_get(app.joy);
                                        }
                                        app.mov_joy_old = (int)app.joy;
                                        app.mov_vec = i;
                                    }
                                }
                            }
                        }
                        // In auto-direction mode, the stored jidou_muki keeps the player walking
                        // without keys.
                        if (i == -1 && app.sys_save[KEY_DIR_ANA_ALL2] != 0)
                        {
                            i = app.jidou_muki;
                        }
                        if (i >= 0)
                        {
                            if (app.scr_flg[KEY_DIR_2] != 0)
                            {
                                app.movKey = 1;
                            }
                            app.ply_srp_flg = 0;
                            // Fall state 2 folds codes 4 to 7 onto 0 to 3. In either state,
                            // scr_hensu[254] equal to KEY_DIR_MENU or a set ply_ent_flg cancels
                            // the move.
                            if (app.ply_fal_flg == 2)
                            {
                                if (i > 3)
                                {
                                    i -= 4;
                                }
                                if (app.scr_hensu[254] == KEY_DIR_MENU || app.ply_ent_flg != 0)
                                {
                                    i = -1;
                                }
                            }
                            else
                            {
                                if (app.scr_hensu[254] == KEY_DIR_MENU || app.ply_ent_flg != 0)
                                {
                                    i = -1;
                                }
                                else
                                {
                                    // On a change of direction, the move direction takes i and the
                                    // facing takes its four-way form u (4 and 7 to 0, 5 and 6 to
                                    // 2). With player_old_mov 0, that frame only turns the player
                                    // and clears movKey.
                                    if (app.gchr_move_muki[app.plyIdx] != i)
                                    {
                                        u = i;
                                        if (i > 3)
                                        {
                                            switch (i)
                                            {
                                                case 4:
                                                case 7:
                                                    u = 0;
                                                    break;
                                                case 5:
                                                case 6:
                                                    u = 2;
                                                    break;
                                            }
                                        }
                                        app.ply_fmov_muki[app.plyIdx] = app.gchr_move_muki[app.plyIdx] = (sbyte)i;
                                        app.gchr_muki[app.plyIdx] = (sbyte)u;
                                        if (player_old_mov == 0)
                                        {
                                            i = -1;
                                            app.movKey = 0;
                                        }
                                    }
                                }
                            }
                            // The direction is kept for auto mode only when no touch target is
                            // pending.
                            if (app.sys_save[KEY_DIR_ANA_ALL2] != 0 && app.ply_next_pos_x == -1 && app.ply_next_pos_y == -1)
                            {
                                app.jidou_muki = (sbyte)i;
                            }
                        }
                        else
                        {
                            // With no direction, the player keeps going when movKey is set or a
                            // slide is active. k becomes 0, the 192 bits are set on the player,
                            // and j becomes 1 so ply_srp_cnt drops by one at the end. mov_srp_chk
                            // returns the distance that is then used as both v and l.
                            if (app.movKey == 1 || (wc != 0 && app.ply_srp_cnt > 0 || wd != 0))
                            {
                                k = 0;
                                app.gchr_flg[app.plyIdx] |= 192;
                                j = 1;
                                // When wc is set, the slide follows the move direction at double
                                // length, and the facing snaps to it unless it already points
                                // along it or against it. Example: move direction 1 with facing 0
                                // (neither 1 nor 3) turns the facing to 1.
                                if (wc != 0)
                                {
                                    l = 60 / cel_move_cnt;
                                    i = app.gchr_move_muki[app.plyIdx];
                                    l *= 2;
                                    if (app.gchr_move_muki[app.plyIdx] <= 3)
                                    {
                                        u = (sbyte)((app.gchr_move_muki[app.plyIdx] + 2) & 3);
                                        if (app.gchr_muki[app.plyIdx] != app.gchr_move_muki[app.plyIdx] && app.gchr_muki[app.plyIdx] != u)
                                        {
                                            app.gchr_muki[app.plyIdx] = app.gchr_move_muki[app.plyIdx];
                                        }
                                    }
                                }
                                else
                                {
                                    i = app.gchr_muki[app.plyIdx];
                                    l = 60 / cel_move_cnt;
                                }
                                v = mov_srp_chk(app, app.plyIdx, l, wc != 0 ? 0 : 1);
                                l = v;
                            }
                            app.gchr_stp_cnt[app.plyIdx] = 0;
                            app.ply_jmp_cnt = 0;
                        }
                        app.scr_hensu[404] = app.gchr_muki[app.plyIdx];
                        if (i >= 0)
                        {
                            // player_walk_end_flg 1 marks a step in progress. mh and ms keep the
                            // start position so the result can be compared and restored.
                            app.player_walk_end_flg = 1;
                            if (app.ply_fal_flg == 0 && wc == 0)
                            {
                                ply_pos_correct(app, app.plyIdx, l);
                            }
                            int lv;
                            int mh = app.gchr_x[app.plyIdx];
                            int ms = app.gchr_y[app.plyIdx];
                            app.move_add_muki = (sbyte)i;
                            // A zero return from gctrl_gchr_move is the case that gets the
                            // follow-up checks; any other result only resets ply_hit_mv_cnt.
                            lv = gctrl_gchr_move(app, app.plyIdx, (sbyte)i, (short)v, 0, l, 1);
                            if (lv == 0)
                            {

                                // When the player did not move, spc_key_set mode 4 runs each
                                // frame, and on the fourth still frame in a row chr_height_set
                                // runs once, because the counter stops at 4.
                                if (app.gchr_x[app.plyIdx] == mh && app.gchr_y[app.plyIdx] == ms)
                                {
                                    spc_key_set(app, 0L, 0, 4);
                                    if (cntPlayMoveStop < 4)
                                    {
                                        cntPlayMoveStop++;
                                        if (cntPlayMoveStop == 4)
                                        {
                                            chr_height_set(app, app.plyIdx);
                                        }
                                    }
                                }
                                else
                                {
                                    cntPlayMoveStop = 0;
                                }
                                // map_top_obj_wind_flg stores i + 1 when x changed, so direction 0
                                // still gives a nonzero value.
                                if (app.gchr_x[app.plyIdx] != mh)
                                {
                                    app.map_top_obj_wind_flg = (sbyte)(i + 1);
                                }
                                // In touch mode, six still frames in a row drop the touch target
                                // and restart the count.
                                if (app.sys_save[KEY_DIR_14] == 1 && app.gchr_x[app.plyIdx] == mh && app.gchr_y[app.plyIdx] == ms)
                                {
                                    app.ply_next_move_not_cnt++;
                                    if (app.ply_next_move_not_cnt > 5)
                                    {
                                        ply_next_pos_init(app);
                                        app.ply_next_move_not_cnt = 0;
                                    }
                                }
                                else
                                {
                                    app.ply_next_move_not_cnt = 0;
                                }
                                // With no event this frame, the target cell is probed. The
                                // position is set to gchr_object_x and gchr_object_y, the speed is
                                // set by direction for talk_chk mode 99 and then restored, and the
                                // hit value is compared with atrWlk.
                                if (app.scr_move_flg == 0)
                                {
                                    if (app.ply_fal_flg != 2 || app.ply_act_flg == 11)
                                    {
                                        int keepX;
                                        int keepY;
                                        int oldSpd = app.gchr_spd[app.plyIdx];
                                        keepX = app.gchr_x[app.plyIdx];
                                        app.gchr_x[app.plyIdx] = app.gchr_object_x[app.plyIdx];
                                        keepY = app.gchr_y[app.plyIdx];
                                        app.gchr_y[app.plyIdx] = app.gchr_object_y[app.plyIdx];
                                        int chkSpd;
                                        int chkDir = i;
                                        // Directions 6 and 7 probe with three steps; every other
                                        // direction uses two.
                                        switch (app.move_add_muki)
                                        {
                                            case 3:
                                                chkSpd = app.gchr_spd[app.plyIdx] = (short)(60 / cel_move_cnt * 2);
                                                break;
                                            case 6:
                                            case 7:
                                                chkSpd = app.gchr_spd[app.plyIdx] = (short)(60 / cel_move_cnt * 3);
                                                break;
                                            case 4:
                                            case 5:
                                            default:
                                                chkSpd = app.gchr_spd[app.plyIdx] = (short)(60 / cel_move_cnt * 2);
                                                break;
                                        }
                                        int hitAtr;
                                        hitAtr = talk_chk(app, app.plyIdx, app.gchr_object_x[app.plyIdx], app.gchr_object_y[app.plyIdx], (sbyte)chkDir, 99);
                                        app.gchr_spd[app.plyIdx] = (short)oldSpd;
                                        if (hitAtr >= 0)
                                        {
                                            // A hit within atrWlk[3] holds the player at the start
                                            // until ply_hit_mv_cnt reaches waitMax, then forces a
                                            // one-cell move at twice chkSpd with move_masu_flg 1.
                                            // The waitMax base is 1 while now_mov_flg is positive,
                                            // otherwise 6 or 7 by japan; 10 is added while
                                            // spc_key_info is nonzero, and the total is doubled.
                                            // Example: japan, no recent move, no special key gives
                                            // 12 frames.
                                            if (app.atrWlk[3] > 0 && hitAtr <= app.atrWlk[3])
                                            {
                                                int waitMax;
                                                if (app.now_mov_flg > 0)
                                                {
                                                    if (japan)
                                                    {
                                                        waitMax = 1;
                                                    }
                                                    else
                                                    {
                                                        waitMax = 1;
                                                    }
                                                }
                                                else
                                                {
                                                    if (japan)
                                                    {
                                                        waitMax = 6;
                                                    }
                                                    else
                                                    {
                                                        waitMax = 7;
                                                    }
                                                }
                                                if (spc_key_info(app) != 0)
                                                {
                                                    waitMax += 10;
                                                }
                                                app.gchr_x[app.plyIdx] = (short)mh;
                                                app.gchr_y[app.plyIdx] = (short)ms;
                                                app.ply_fmov_x[app.plyIdx] = mh * 65536;
                                                app.ply_fmov_y[app.plyIdx] = ms * 65536;
                                                waitMax *= 2;
                                                // While waiting, above KEY_DIR_SC_UP frames and when
                                                // srnd(app) & KEY_DIR_1 is 0, spc_key_set mode 4
                                                // runs; otherwise, above 6 frames, spc_key_chk runs.
                                                // If either one clears the special key, 10 is taken
                                                // off the counter, but never below 0.
                                                if (app.ply_hit_mv_cnt < waitMax)
                                                {
                                                    app.ply_hit_mv_cnt++;
                                                    if (app.ply_hit_mv_cnt > KEY_DIR_SC_UP && (srnd(app) & KEY_DIR_1) == 0)
                                                    {
                                                        if (spc_key_info(app) != 0)
                                                        {
                                                            spc_key_set(app, 0L, 0, 4);
                                                            if (spc_key_info(app) == 0)
                                                            {
                                                                app.ply_hit_mv_cnt -= 10;
                                                            }
                                                            if (app.ply_hit_mv_cnt < 0)
                                                            {
                                                                app.ply_hit_mv_cnt = 0;
                                                            }
                                                        }
                                                    }
                                                    else
                                                    {
                                                        if (app.ply_hit_mv_cnt > 6)
                                                        {
                                                            if (spc_key_info(app) != 0)
                                                            {
                                                                spc_key_chk(app);
                                                                if (spc_key_info(app) == 0)
                                                                {
                                                                    app.ply_hit_mv_cnt -= 10;
                                                                }
                                                                if (app.ply_hit_mv_cnt < 0)
                                                                {
                                                                    app.ply_hit_mv_cnt = 0;
                                                                }
                                                            }
                                                        }
                                                    }
                                                    // The object position is pinned to the start, so the
                                                    // blocked move does not finish while the wait runs.
                                                    app.gchr_object_x[app.plyIdx] = (short)mh;
                                                    app.gchr_object_y[app.plyIdx] = (short)ms;
                                                }
                                                else
                                                {
                                                    app.gchr_object_x[app.plyIdx] = (short)mh;
                                                    app.gchr_object_y[app.plyIdx] = (short)ms;
                                                    int ox = app.move_masu_flg;
                                                    app.move_masu_flg = 1;
                                                    lv = gctrl_gchr_move(app, app.plyIdx, (sbyte)chkDir, (short)(chkSpd * 2), 0, 60 / cel_move_cnt, 1);
                                                    // move_masu_flg is put back to its frame value after
                                                    // the forced move, and the wait counter restarts.
                                                    app.move_masu_flg = ox;
                                                    app.ply_hit_mv_cnt = 0;
                                                }
                                            }
                                            else
                                            {
                                                // A hit within atrWlk[5] starts the special key run
                                                // with the held move bits and a length of
                                                // KEY_ALL_WORK_IDX / step, unless one is already
                                                // running or spike_chk passes. The moved position is
                                                // kept.
                                                if (app.atrWlk[5] > 0 && hitAtr <= app.atrWlk[5])
                                                {
                                                    if (app.spc_key_on == 0 && !spike_chk(app))
                                                    {
                                                        spc_key_set(app, app.joy & DEF_KEY_MOVE, KEY_ALL_WORK_IDX / (60 / cel_move_cnt), 1);
                                                    }
                                                    app.ply_hit_mv_cnt = 0;
                                                    app.gchr_x[app.plyIdx] = (short)keepX;
                                                    app.gchr_y[app.plyIdx] = (short)keepY;
                                                }
                                                else
                                                {
                                                    app.ply_hit_mv_cnt = 0;
                                                    app.gchr_x[app.plyIdx] = (short)keepX;
                                                    app.gchr_y[app.plyIdx] = (short)keepY;
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // With no hit, the moved position is kept and
                                            // mini_map_wait is set.
                                            app.ply_hit_mv_cnt = 0;
                                            app.gchr_x[app.plyIdx] = (short)keepX;
                                            app.gchr_y[app.plyIdx] = (short)keepY;
                                            app.mini_map_wait = KEY_DIR_2;
                                        }
                                    }
                                    else
                                    {
                                        app.ply_hit_mv_cnt = 0;
                                    }
                                }
                                else
                                {
                                    // During an event, the counter resets, and a player who moved
                                    // refreshes mini_map_wait.
                                    app.ply_hit_mv_cnt = 0;
                                    if (app.gchr_x[app.plyIdx] != mh || app.gchr_y[app.plyIdx] != ms)
                                    {
                                        app.mini_map_wait = KEY_DIR_2;
                                    }
                                }
                            }
                            else
                            {
                                app.ply_hit_mv_cnt = 0;
                            }
                            // Joined with bit 128 set, the sub character follows with the same
                            // direction, step and length.
                            if ((app.scr_hensu[4084] & 2) != 0 && (app.scr_hensu[4084] & 128) != 0)
                            {
                                gctrl_gchr_move(app, app.ply_sub_num, (sbyte)i, (short)v, 0, l, 1);
                            }
                        }
                        else
                        {
                            cntPlayMoveStop = 0;
                        }
                        // && binds tighter than ||: character 0 counts the skill button down only
                        // when ply_nor_skill is 0, and other characters count down whenever it is
                        // set. It never goes below 0.
                        if (app.ply_nor_skill == 0 && app.ply_nor_skill_button != 0 && app.plyIdx == 0 || (app.ply_nor_skill_button != 0 && app.plyIdx != 0))
                        {
                            if (app.ply_nor_skill_button > 0)
                            {
                                app.ply_nor_skill_button--;
                            }
                        }
                    }
                }
            }
            // magTrg is cleared here after use. The think-handled branch sets it, and the action
            // key test reads it on a later frame.
            app.magTrg = 0;
            // Standing exactly on a 60-unit cell, with the object position equal, no script lock
            // or message and scr_hensu[465] at 0, arms the floor damage check with value 2 on
            // every such frame.
            if (app.scr_hensu[465] == 0 && !Scr_lock_chk(app) && app.scr_msg_wait == 0 && app.gchr_x[app.plyIdx] == app.gchr_object_x[app.plyIdx] && app.gchr_y[app.plyIdx] == app.gchr_object_y[app.plyIdx] && app.gchr_x[app.plyIdx] % 60 == 0 && app.gchr_y[app.plyIdx] % 60 == 0)
            {
                app.dmg_yuka_chk = 2;
            }
            // Unless bit 2 or 4 of scr_hensu[4084] is set (mask 6), the sub's 192 bits are
            // cleared. oy is the sub's slot among 0 and 1 and ps is the other; for example, sub 1
            // gives oy 1 and ps 0. If ps has flag 8, oy gets the 192 bits and copies ps's facing.
            if ((app.scr_hensu[4084] & 6) == 0)
            {
                app.gchr_flg[app.ply_sub_num] &= ~192;
                int oy = app.ply_sub_num & 1;
                int ps = (oy + 1) & 1;
                if ((app.gchr_flg[ps] & 8) != 0)
                {
                    app.gchr_flg[oy] |= 192;
                    app.gchr_muki[oy] = app.gchr_muki[ps];
                }
                if (app.ply_srp_cnt > 0 || wd != 0)
                {
                    app.gchr_flg[app.ply_sub_num] |= 192;
                }
            }
        }
        else
        {
            // When the think routine took the frame, a select trigger at step end outside towns
            // and special spots sets magTrg for the next frame.
            if (ctChk == 0 && app.player_walk_end_flg != 0 && (app.joyTrg & _KEY_DIR_SELECT) != 0L)
            {
                app.magTrg = 1;
            }
            // The sub character moves by chr_ind_spd in chr_ind_muki only when something in this
            // frame set a speed.
            if (app.chr_ind_spd != 0)
            {
                gctrl_gchr_move(app, app.ply_sub_num, app.chr_ind_muki, (short)app.chr_ind_spd, 0, app.chr_ind_spd, 1);
            }
            if (app.scr_flg[KEY_DIR_23] != 0)
            {
                ship_btn_ctrl(app, talk_chk(app, app.plyIdx, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], app.gchr_move_muki[app.plyIdx], SYS_KEY_BUTTON_ON));
            }
        }
        // j is set only in the coasting branch, so only coasting frames use up the slide count.
        if (j != 0 && app.ply_srp_cnt > 0)
        {
            app.ply_srp_cnt--;
        }
        // Floor damage: d picks the map_dmg_ptn_tbl row for the current map image, column 2 is
        // passed to map_ptn_no_get, and patterns from column 0 to column 1 inclusive hurt. Ride
        // state 2 is exempt. The cell is the position divided by 60; for example x 185 gives cell
        // 3.
        if (app.dmg_yuka_chk != 0)
        {
            int onDmg = 0;
            int dmgX = 0;
            int dmgY = 0;
            d = gctrl_map_png_idx_get(app);
            o = -1;
            if (d != -1 && map_dmg_ptn_tbl[d, 0] != -1)
            {
                o = map_ptn_no_get(app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], map_dmg_ptn_tbl[d, 2]);
                if (o >= map_dmg_ptn_tbl[d, 0] && o <= map_dmg_ptn_tbl[d, 1])
                {
                    if (app.scr_flg[KEY_DIR_23] != 2)
                    {
                        onDmg = 1;
                        dmgX = app.gchr_x[app.plyIdx] / 60;
                        dmgY = app.gchr_y[app.plyIdx] / 60;
                    }
                }
            }
            if (onDmg != 0)
            {
                // The first hit deals party_dmg with KEY_DIR_1. On success, it plays the sound and
                // effect and records the pattern and the cell.
                if (app.yuka_dam_ptn == -1)
                {
                    if (party_dmg(app, -1, KEY_DIR_1) != 0)
                    {
                        snd_req_sub(app, KEY_DIR_2, 1);
                        efe_set(app, 1, 1, 1, 2, 0);
                        app.yuka_dam_ptn = (short)o;
                        app.yuka_dam_posx = (short)dmgX;
                        app.yuka_dam_posy = (short)dmgY;
                    }
                }
                else
                {
                    // Once a cell is recorded, staying on it deals no more damage. Moving onto
                    // another damaging cell clears the record, deals party_dmg 5 and records the
                    // new cell. Example: standing on cell (3, 4) for many frames hurts once;
                    // stepping to (4, 4) hurts again.
                    onDmg = 0;
                    if (app.yuka_dam_posx == app.gchr_x[app.plyIdx] / 60 && app.yuka_dam_posy == app.gchr_y[app.plyIdx] / 60)
                    {
                        if (app.scr_flg[KEY_DIR_23] != 2)
                        {
                            onDmg = 1;
                        }
                    }
                    if (onDmg == 0)
                    {
                        app.yuka_dam_posx = -1;
                        app.yuka_dam_posy = -1;
                        app.yuka_dam_ptn = -1;
                    }
                    if (onDmg == 0 && party_dmg(app, -1, 5) != 0)
                    {
                        snd_req_sub(app, KEY_DIR_2, 1);
                        efe_set(app, 1, 1, 1, 2, 0);
                        app.yuka_dam_ptn = (short)o;
                        app.yuka_dam_posx = (short)dmgX;
                        app.yuka_dam_posy = (short)dmgY;
                    }
                }
            }
            else
            {
                // Leaving damaging floor clears the record, so the next damaging cell counts as a
                // first hit again.
                app.yuka_dam_ptn = -1;
                app.yuka_dam_posx = -1;
                app.yuka_dam_posy = -1;
            }
            // Cleared so the check runs only on frames that arm it again.
            app.dmg_yuka_chk = 0;
        }
        // retVal is still 0 on every path except the one after ply_main_chg, which sets 10.
        return retVal;
    }
}

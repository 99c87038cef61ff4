/*
 * Moves and draws a trail of up to three fairy followers behind the player, and prepares and reads
 * the script bytecode in scr_data. fairy_init seeds the followers at the player and clears the
 * four-entry move log. fairy_move_chk then pushes the player's steps into that log and gives each
 * follower the step one place older. fairy_draw places each follower using the order built by
 * fairy_narabi_reset. scr_init must run before get_scr_code, because it fills scr_label, the table
 * that get_scr_code uses to follow label references. chk_hensu and chk_flg turn script comparison
 * codes into 1 or 0.
 */
using UnityEngine;
using UnityEngine.Scripting;
using UnityEngine.SceneManagement;

public partial class gameSystem {

  /// <summary>
  /// Indexed by scr_hensu[258] in scr_msg_clr, like the orix and oriy arrays there, so that value
  /// must be 0 or 1.
  /// </summary>
  private short[] msgDrw = { 8 | SYS_KEY_BUTTON_OFF | SYS_KEY_BUTTON_MOVE_END, 8 | SYS_KEY_BUTTON_OFF | SYS_KEY_BUTTON_MOVE_END };

  /// <summary>
  /// Does nothing while scr_flg[74] is zero. Log slot 0 holds the newest player step. Follower i is
  /// driven by slot i+1, so each follower trails one step further behind.
  /// </summary>
  void fairy_move_chk(GameLib app, int spd, int move_size) {
    if (app.scr_flg[74] == 0) return;
    if ((app.scr_flg[KEY_DIR_23] == 0 && (app.ply_old_x != app.gchr_object_x[app.plyIdx] || app.ply_old_y != app.gchr_object_y[app.plyIdx]))
      || (app.sys_save[KEY_DIR_14] == 0 && cel_move_cnt == 2) || app.fairy_end_flg != 0) {
      if (app.fairy_end_flg == 0) {
        // Shifts from the top down so that no entry is overwritten before it is copied. The oldest
        // entry, in slot 3, is dropped.
        for (int i = 2; i >= 0; --i) {
          app.fairy_vec_log[i + 1] = app.fairy_vec_log[i];
          app.fairy_vec_dis[i + 1] = app.fairy_vec_dis[i];
          app.fairy_log_x[i + 1] = app.fairy_log_x[i];
          app.fairy_log_y[i + 1] = app.fairy_log_y[i];
        }
        app.fairy_log_x[0] = app.gchr_object_x[app.plyIdx];
        app.fairy_log_y[0] = app.gchr_object_y[app.plyIdx];
        app.fairy_vec_log[0] = (sbyte)chk_ply_move_dir(app);
        app.fairy_vec_dis[0] = move_size;
      }
      app.fairy_move_spd = (short)spd;
      for (int i = 0; i < 3; ++i) {
        // Slots still at -1 from fairy_init are skipped until enough steps have been logged.
        if (app.fairy_vec_log[1 + i] >= 0) {
          move_size = app.fairy_vec_dis[i + 1];
          // The distance is zeroed once it is used, so a later call cannot apply the same step
          // again.
          app.fairy_vec_dis[i + 1] = 0;
          if (move_size != 0) {
            // Direction codes: 0 adds to x, 1 subtracts from y, 2 subtracts from x and 3 adds to
            // y. For example, a logged step of direction 0 and distance 4 sets fairy_obj_x[i] to
            // fairy_x[i]+4.
            switch (app.fairy_vec_log[1 + i]) {
              case 0:
                app.fairy_obj_x[i] = (short)((int)app.fairy_x[i] + move_size);
                break;

              case 1:
                app.fairy_obj_y[i] = (short)((int)app.fairy_y[i] - move_size);
                break;

              case 2:
                app.fairy_obj_x[i] = (short)((int)app.fairy_x[i] - move_size);
                break;

              case 3:
                app.fairy_obj_y[i] = (short)((int)app.fairy_y[i] + move_size);
                break;
            }
          } else if (app.fairy_log_x[i + 1] != -1) {
            app.fairy_obj_x[i] = (short)app.fairy_log_x[i + 1];
            app.fairy_obj_y[i] = (short)app.fairy_log_y[i + 1];
          }
          app.fairy_muki[i] = app.fairy_vec_log[1 + i];
          // The displayed facing is held while the player's gchr_flg has the
          // SYS_KEY_BUTTON_MOVE_END bit set, or while fairy_end_flg is 2.
          if ((app.gchr_flg[app.plyIdx] & SYS_KEY_BUTTON_MOVE_END) == 0 && app.fairy_end_flg != 2) {
            app.fairy_disp_muki[i] = app.fairy_muki[i];
          }
        }
      }
    }
  }

  /// <summary>
  /// Converts world coordinates to screen coordinates by subtracting the scroll and adding the map
  /// and screen offsets.
  /// </summary>
  void fairy_draw(GameLib app, int num) {
    int x, y, pat, pat_idx;
    int color = 1;
    int alpha = 100;
    int saveIdx;

    int muki = app.fairy_disp_muki[num];

    if (app.scr_flg[74] == 0) return;

    x = app.fairy_x[num] - app.scr_x + app.map_write_ofx + app.map_stop_err_ofx - screen_ofx;
    y = app.fairy_y[num] - app.scr_y + app.map_write_ofy - screen_ofy;
    // gchr_z is a fixed-point height with 4096 per pixel, so a z of 8192 raises the sprite by 2
    // pixels.
    y -= (int)(((float)app.gchr_z[app.plyIdx]) / 4096f);
    x += app.gchr_ofs_x[app.plyIdx];
    y += app.gchr_ofs_y[app.plyIdx];
    app.trans_mode = 0;
    // While top_chg_flg is set, every follower faces the same way as the player.
    if (app.top_chg_flg != 0) {
      muki = app.gchr_muki[app.plyIdx];
    }

    // The pattern index is the follower's fairy_narabi value plus 2, so a value of 3 gives 5. A
    // nonzero all_chr_soubi_chk result for 217 overrides this with 11; otherwise a nonzero result
    // for 185 gives 79.
    saveIdx = app.fairy_narabi[num];
    saveIdx += 2;
    if (all_chr_soubi_chk(app, 217, 0) != 0) {
      saveIdx = 11;
    }
    else if (all_chr_soubi_chk(app, 185, 0) != 0) {
      saveIdx = 79;
    }
    pat_idx = chr_ptn_idx_tbl[saveIdx][1];

    pat = chr_pat_get(app, saveIdx, muki, app.gchr_ptn_cnt[app.plyIdx]);
    // trans_mode 4 applies only to followers facing 0. It is reset to 0 after the draw so that
    // later draws are not affected.
    if (muki == 0) {
      app.trans_mode = 4;
    }
    gchr_draw_chr(app, pat_idx, x, y, (short)pat, alpha, 100, color, (int)(((float)app.gchr_z[app.plyIdx]) / 4096f));
    app.trans_mode = 0;
  }

  /// <summary>
  /// Places all three followers at the player's gchr position with the player's facing. The
  /// fairy_stat and fairy_cnt assignments repeat on each pass of the loop but leave the same
  /// values.
  /// </summary>
  void fairy_init(GameLib app) {
    // local variables
    int i;

    for (i = 0;i < 3;++i) {
      app.fairy_obj_x[i] = app.fairy_x[i] = app.gchr_x[app.plyIdx];
      app.fairy_obj_y[i] = app.fairy_y[i] = app.gchr_y[app.plyIdx];
      app.fairy_disp_muki[i] = app.fairy_muki[i] = app.gchr_muki[app.plyIdx];
      app.fairy_stat = 4;
      app.fairy_cnt = 0;
      app.fairy_rot_cnt[i] = 0;
    }

    // Sets every log slot to -1, which fairy_move_chk treats as empty.
    for (i = 0; i < 4; i++) {
      app.fairy_vec_log[i] = -1;
      app.fairy_vec_dis[i] = -1;
      app.fairy_log_x[i] = -1;
      app.fairy_log_y[i] = -1;
    }

    app.ply_old_x = app.gchr_x[0];
    app.ply_old_y = app.gchr_y[0];
    fairy_narabi_reset(app);
  }

  /// <summary>
  /// Starts with every slot at -1. It then walks the scr_hensu[430+n] list cyclically, starting at
  /// the member found through scr_hensu[1219].
  /// </summary>
  void fairy_narabi_reset(GameLib app) {
    int i;
    int rest;
    int plyIdx;
    int narabi_cnt;

    for (i = 0; i < 3; ++i) {
      app.fairy_narabi[i] = -1;
    }
    if (btl_narabi_idx_get2(app, 0) != -1) {
      narabi_cnt = player_num_get(app) + 1 - 1;
    }
    else {
      narabi_cnt = player_num_get(app) - 1;
    }
    rest = 0;
    i = 0;
    plyIdx = btl_narabi_idx_get(app, app.scr_hensu[1219]);
    // When the current entry is 0, a 3 is placed right after it, so a 0 entry fills two slots.
    if (app.scr_hensu[430 + plyIdx] == 0) {
      app.fairy_narabi[rest] = 3;
      ++rest;
    }
    while (rest < narabi_cnt) {
      ++plyIdx;
      // Wraps back to index 0 after the last of player_num_get members.
      if (plyIdx >= player_num_get(app)) {
        plyIdx = 0;
      }
      app.fairy_narabi[rest] = (short)app.scr_hensu[430 + plyIdx];
      ++rest;
      if (app.scr_hensu[430 + plyIdx] == 0) {
        app.fairy_narabi[rest] = 3;
        ++rest;
      }
    }
  }

  int chk_ply_move_dir(GameLib app) {
    return app.ply_fmov_muki[app.plyIdx];
  }

  /// <summary>
  /// Counts the entries in scr_hensu[430..435] up to the first negative one.
  /// </summary>
  void narabi_chk(GameLib app) {
    // local variables
    int i;
    int cnt = 0;

    for (i = 0; i < 6; ++i) {
      if (app.scr_hensu[430 + i] < 0) break;
    }
    cnt = i;
    for (i = 0; i < cnt; ++i) {
      // Each listed value v caps scr_hensu[699+v] at 2. For example, 5 becomes 2, while 0 and 1
      // are left as they are.
      if (app.scr_hensu[699 + app.scr_hensu[430 + i]] >= 2) {
        app.scr_hensu[699 + app.scr_hensu[430 + i]] = 2;
      }
    }
  }

  bool isPlayMessageSound(int wCntOld)
  {
    GameLib app = gameLibWork;
    bool bPlay = false;
    // Plays only when sound is not disabled and sys_save[6] is not 2. wCntOld must lie strictly
    // between 0 and scr_msg_cnt_max, and at least 0.24 seconds must have passed since time_f.
    if (!isDisableMessageSound && app.sys_save[6] != 2 && wCntOld > 0
       && wCntOld < app.scr_msg_cnt_max && Time.time - app.time_f >= 0.24f)
    {
      bPlay = true;
    }
    // The timer restarts only when a sound plays as the full message count has been put.
    if (bPlay && app.scr_msg_put_cnt == app.scr_msg_cnt_max)
    {
      app.time_f = Time.time;
    }
    return bPlay;
  }

  /// <summary>
  /// Only ever sets the flag. scr_init is what clears it.
  /// </summary>
  void checkDisableMessageSound()
  {
    GameLib app = gameLibWork;
    if (app.scr_flg[2] == 0 || app.scr_flg[2] == 1) {
      isDisableMessageSound = true;
    }
  }

  void checkGetItemTbox()
  {
    GameLib app = gameLibWork;
    // Recomputed on every call, so the flag drops back to false when scr_flg[2] is neither 0 nor
    // 1.
    isGetItemTbox = false;
    if (app.scr_flg[2] == 0 || app.scr_flg[2] == 1) {
      isGetItemTbox = true;
    }
  }

  void scr_init(GameLib app, int datIdx, int scr_size) {
    int i;
    int j;
    int k;
    int size;

    init_name_bust_up();
    msg_show_flg = 0;
    msg_bust_clr_flg = 0;
    isDisableMessageSound = false;
    isGetItemTbox = false;
    app.short_menu_dis = 0;
    app.msg_not_clr_cnt = 0;
    sys_msg_key_wait_req = 0;
    scr_msg_clr(app);
    app.scr_msg_wait_time = 0;
    // The chained assignment sets every counter and index in it to 0.
    app.uin_sindo = (short)(app.sel_idx = app.uin_cnt = app.uin_cnt_max = (app.uin_cnt_copy = 0));
    app.scr_idx = -1;
    app.scr_msg_idx_mem = -1;
    app.scr_msg_idx = -1;
    app.scr_msg_wait_cnt = 0;
    app.scr_msg_wait = app.old_scr_msg_wait = 0;
    app.scr_msg_wait_mode = 0;
    app.scr_msg_spd = 0;
    app.mes_fuki_bit = app.mes_fuki_cnt = (app.mes_flg_bit = (app.mes_hen_bit = (app.mes_befe_cnt = (app.item_set_cnt = (app.item_clr_cnt = (app.top_msg_set_cnt = (app.tefe_set_cnt = 0)))))));
    app.mes_flg_cnt = (app.mes_hen_cnt = (app.mes_befe_bit = (app.item_set_flg = (app.item_clr_flg = (app.top_msg_set_flg = (app.tefe_set_flg = 0))))));
    app.mes_flg_hen_rnd_bit = (app.mes_flg_hen_rnd_cnt = 0);
    app.mes_vib_flg = (app.mes_medal_flg = (app.mes_gold_flg = 0));
    app.scr_snd_req_flg = (app.scr_bgm_req_flg = (app.scr_voice_req_flg = (app.scr_voice_req_flg_bk = 0)));
    app.mes_clear_save_flg = 0;
    app.mes_kakin_point_flg = 0;
    app.wk_scr_ofs_x = 0;
    app.wk_scr_ofs_y = 0;
    app.wk_scr_ofs_chr = 0;
    // The gosub counters start at -1.
    app.wk_scr_gosub_cnt = 0 + (-1);
    app.wk_scr_gosub_chr = 0 + (-1);
    app.wk_scr_gosub_ret_key = 0;
    for (i = 0;i < 200;++i) {
      app.tefe_lock_tbl[i] = -1;
    }
    app.tefe_lock_cnt = 0;
    for (i = 0;i < 30;++i) {
      app.top_msg_tbl[i][0] = 9999;
      app.top_msg[i] = string.Empty;
    }
    app.top_msg_tbl_cnt = 0;
    app.top_msg_flg = 0;
    app.top_msg_id = 0;
    app.mes_worp_flg = 0;
    app.msg_null_flg = 1;
    app.mini_map_wait = 0;
    txt_spd_chg(app);
    size = scr_size;
    // Labels must be cleared before the scan, because only labels found in this script are
    // written.
    for (i = 0;i < 200;++i) {
      app.scr_label[i] = 0;
    }

    for (i = 0;i < 4;++i) {
      app.now_scr_msg[i] = string.Empty;
      app.save_now_scr_msg[i] = string.Empty;
      app.scr_keep_msg_line[i] = 0;
    }
    app.scr_keep_msg_idx2 = 0;
    i = j = 0;
    // Stops three bytes before the end so that reading i+2 stays in range.
    while (i < size - 3) {
      // A label is the byte pair 255, 252, followed by its number. For example, the bytes 255,
      // 252, 7 at i=10 set scr_label[7]=13, the offset of the first byte after the label.
      if ((app.scr_data[i] & 255) == 255
        && (app.scr_data[i + 1] & 255) == 252) {
        k = ((app.scr_data[i + 1] & 3) << 8) + (app.scr_data[i + 2] & 255);
        app.scr_label[k] = i + 3;
        // The first label found becomes the start point of the script.
        if (app.scr_idx == -1) {
          app.scr_idxw = app.scr_idx = i + 3;
        }
        // Together with the ++i below, this skips the rest of the three-byte label.
        i += 2;
      }
      ++i;
    }
    app.chrMakChk = false;
    app.mov_next_chk = false;
    app.mov_next_flg = false;
    app.bup_not_clr = false;
    app.ret_cnt = 0;
    app.scr_flg[KEY_DIR_22] = (app.scr_flg[0] = (app.scr_flg[KEY_DIR_SC_DN] = (app.scr_flg[KEY_DIR_2] = (app.scr_flg[KEY_DIR_3] = 0))));
    for (i = 6;i <= 9;++i) {
      app.scr_flg[i] = (sbyte)0;
    }
    app.scr_hensu[251] = 0;
    app.scr_hensu[257] = 0;
    app.scr_hensu[258] = 0;
    app.scr_hensu[439] = 9999;
    app.makParCnt = 0;
    app.set_par_flg = 0;
    app.name_win_cod = 999;
    app.yad_plate_flg = 0;
    app.scr_tbox_msg_flg = 0;
    app.scr_msg_disp_up_flg = 0;
    app.scr_msg_win_put_flg = 0;
    app.msg_jmp_flg = 0;
    app.msg_if_jyoken = -1;
    app.msg_jmp_x = app.msg_jmp_y = app.msg_jmp_muki = -1;
    app.ply_atr_now_eve_set_flg = true;
    app.scr_msg_fuki_cancel_flg = 0;
    app.scr_msg_fuki_pos_x = 0;
    app.scr_hensu[250] = 0;
    app.scr_unprotect_flg = 0;
    app.scr_work32 = 0;
    app.scr_hensu[479] = 0;
    app.data_FlgHalfDrawAlphaWait = 0;
    app.rireki_disp_flg = 0;
    initScrSub(app);
    delete_eve_field_map_tbl(app);
  }

  /// <summary>
  /// Writes num as two bytes, low byte first, so 0x1234 stores 0x34 and then 0x12. Readers mask
  /// each byte with 255 to undo the signed sbyte storage.
  /// </summary>
  void set_scr_work(GameLib app, int idx, int num) {
    app.scr_data[idx] = (sbyte)(num & 255);
    app.scr_data[idx + 1] = (sbyte)(num >> 8 & 255);
  }

  /// <summary>
  /// Reads the first two bytes at idx without their sign. A first byte from 252 to 254 is a label
  /// reference, with label number ((b0&amp;3)&lt;&lt;8)+b1. For example, the bytes 253, 5 refer to
  /// label 261. The results also stay in get_w, get_w2 and get_lidx.
  /// </summary>
  int get_scr_code(GameLib app, int idx, int mode) {
    app.get_w = app.scr_data[idx] & 255;
    app.get_w2 = app.scr_data[idx + 1] & 255;
    // Mode 0 returns 255 at a label marker, the byte at a referenced label's position, or
    // otherwise the single byte.
    if (mode == 0) {
      if (app.get_w == 255 && app.get_w2 == 252) {
        return 255;
      }
      if (app.get_w != 255 && app.get_w >= 252) {
        app.get_lidx = ((app.get_w & 3) << 8) + app.get_w2;
        app.get_w = app.scr_data[app.scr_label[app.get_lidx]] & 255;
      }
    } else {
      // The other modes return 16-bit little-endian values, read through a reference when there is
      // one. Mode 3 never follows references. Mode 2 returns the label's offset, or -1 when there
      // is no reference.
      if (app.get_w != 255 && app.get_w >= 252 && mode != 3) {
        app.get_lidx = ((app.get_w & 3) << 8) + app.get_w2;
        if (mode == 2) {
          return app.scr_label[app.get_lidx];
        }
        app.get_w = app.scr_data[app.scr_label[app.get_lidx]] & 255;
        app.get_w += ((app.scr_data[app.scr_label[app.get_lidx] + 1] & 255) << 8);
        app.get_w &= 65535;
      } else {
        if (mode == 2) {
          return -1;
        }
        app.get_w += (app.get_w2 << 8);
        app.get_w &= 65535;
      }
    }
    return app.get_w;
  }

  /// <summary>
  /// Returns the byte as 0 to 255. The initial -1 is always overwritten.
  /// </summary>
  int get_byte_code(GameLib app, int idx) {
    int result = -1;
    result = app.scr_data[idx] & 255;
    return result;
  }

  void scr_msg_clr(GameLib app, int mode = 0) {
    int i;
    // Indexed by scr_hensu[258], which must be 0 or 1.
    int[] orix = new[] {64, 76};
    int[] oriy = new[] {186, 191};
    app.bk_scr_msg_up_flg = 0;
    app.bk_scr_msg_user_x = -1;
    app.bk_scr_msg_user_y = -1;
    msg_skip_wait = 5;
    app.scr_msg_draw_cnt_old = (app.scr_msg_draw_cnt = (app.scr_msg_record = (app.scr_msg_draw_chk = (app.scr_msg_draw_flg_cnt = (app.scr_msg_draw_flg_cnt_max = 0)))));
    for (i = 0;i < 4;++i) {
      old_all_msg_put_cnt[i] = 0;
      app.scr_keep_msg_code_flg[i] = 0;
      app.now_scr_msg[i] = string.Empty;
      app.save_now_scr_msg[i] = string.Empty;
      app.scr_keep_msg_line[i] = 0;
      app.scr_msg_draw_flg[i] = 0;
    }
    snd_msg_req = 0;
    for (i = 0;i < 3;++i) {
      app.bk_scr_msg[i] = string.Empty;
      app.bk_a_msg[i] = string.Empty;
      // Only non-null lines are backed up, together with the window position and flag that belong
      // to them, before every line is emptied.
      if (app.scr_msg[i] != null) {
        app.bk_scr_msg[i] = app.scr_msg[i];
        app.bk_a_msg[i] = ((object)app.a_msg[i]).ToString();
        app.bk_scr_msg_up_flg = app.scr_msg_up_flg;
        app.bk_scr_msg_user_x = app.scr_msg_user_x;
        app.bk_scr_msg_user_y = app.scr_msg_user_y;
      }
      app.scr_msg[i] = string.Empty;
      app.scr_msg_cnt[i] = 0;
    }
    fukidasi_ctrl(app, 254);
    app.scr_msg_put_cnt = (app.scr_msg_cnt_max = 0);
    app.rnd_line_sta = 10;
    app.rnd_line_end = 0;
    app.rnd_idx = -1;
    app.can_idx = -1;
    app.mes_quest_data_draw = app.kaiwa_sel_flg = ((sbyte)(app.sel_cnt = 0));
    app.sel_idx = (app.uin_cnt = (app.uin_cnt_max = 0));
    app.scr_msg_wait_cnt = 0;
    app.scr_msg_wait = 0;
    app.scr_msg_wait_mode = 0;
    app.scr_msg_line = 0;
    app.scr_msg_x = orix[app.scr_hensu[258]];
    app.scr_msg_y = oriy[app.scr_hensu[258]];
    app.uin_posi[0][2] = 0;
    app.msgFlg = msgDrw[app.scr_hensu[258]];
    app.cur_ofs_x = 0;
    app.cur_msg_len = 0;
    app.msg_null_flg = 1;
    app.scr_msg_up_flg = 0;
    app.tbox_scr_msg_up_flg = 0;
    // Setting Length to 0 empties each a_msg buffer in place.
    app.a_msg[0].Length = 0;
    app.a_msg[1].Length = 0;
    app.a_msg[2].Length = 0;
    app.sync_time = 90;
    app.scr_yad_flg = 0;
    app.scr_tp_add_flg = 0;
    app.scr_font_size = -1;
    app.scr_msg_user_x = -1;
    app.scr_work32 = (app.scr_msg_sel_wait = 0);
    for (i = 0;i < app.tbox_wep_param.Length;++i) {
      app.tbox_wep_param[i] = 0;
    }
    app.bup_all_clr_flg = 0;
    // Raised to 1 only from zero, so a larger count is left as it is.
    if (app.not_flip_cnt == 0) {
      app.not_flip_cnt = 1;
    }
  }

  /// <summary>
  /// Returns scr_hensu[hensu_no] unless the variable number has a computed case below. The num
  /// argument is used only by case 403.
  /// </summary>
  int hensu_chk_data_get(GameLib app, int hensu_no, int num) {
    int i;
    int j;
    int d = app.scr_hensu[hensu_no];

    switch (hensu_no) {
      case 403:
        d = -1;
        // Returns num if it appears in any of the six slots of scr_hensu[430..435], and -1
        // otherwise.
        for (i = 0; i < 6; ++i) {
          if (app.scr_hensu[430 + i] == num) {
            d = num;
            break;
          }
        }
        break;

      case 404:
        if (d != app.gchr_muki[app.plyIdx]) {
          d = app.gchr_muki[app.plyIdx] & 255;
        }
        break;

      case 14:
        d = 0;
        // Gives 1 once the held weapon count reaches the current maximum.
        if (get_have_wep_num(app) >= get_now_wep_have_max(app)) {
          d = 1;
        }
        break;

      case 12:
        d = 1;
        break;

      case 5820:
        d = get_party_cnt(app);
        break;

      case 24:
        int w, lvl = 85;
        int[] idxs = new[] {0, 1, 2, 3, 4};
        // Bubble-sorts the indices 0 to 4 by scr_hensu[KEY_DIR_5+index], largest first. Swaps
        // happen only on a strict less-than, so ties keep the lower index first.
        for (i = 0, w = idxs.Length; i < w - 1; i++) {
          for (j = w - 1; j > i; j--) {
            int x = app.scr_hensu[KEY_DIR_5 + idxs[j]];
            int x2 = app.scr_hensu[KEY_DIR_5 + idxs[j - 1]];

            if (x2 < x) {
              int tmp = idxs[j];
              idxs[j] = idxs[j - 1];
              idxs[j - 1] = (short)tmp;
            }
          }
        }
        if (app.scr_flg[187] != 0) {
          lvl = 100;
        }
        // The top value must reach 85, or 100 while scr_flg[187] is set. For example, the values
        // 40, 90, 90, 10, 0 give 1. If the top value falls short, the result is 99.
        if (app.scr_hensu[KEY_DIR_5 + idxs[0]] >= lvl) {
          d = idxs[0];
        }
        else {
          d = 99;
        }
        break;

      case 447:
        d = 0;
        break;
    }
    return d;
  }

  int chk_hensu(GameLib app, int hensu_no, int num, int mode) {
    int v = hensu_chk_data_get(app, hensu_no, num);
    // Mode codes: 251 is >=, 250 is <=, 249 is >, 248 is <, 247 is == and 246 is !=. Any other
    // mode gives 0. For example, v=3, num=5 and mode 248 gives 1.
    switch (mode) {
      case 251:
        if ((bool)(v >= num)) {
          return 1;
        }
        break;

      case 250:
        if ((bool)(v <= num)) {
          return 1;
        }
        break;

      case 249:
        if ((bool)(v > num)) {
          return 1;
        }
        break;

      case 248:
        if ((bool)(v < num)) {
          return 1;
        }
        break;

      case 247:
        if (v == num) {
          return 1;
        }
        break;

      case 246:
        if (v != num) {
          return 1;
        }
        break;
    }
    return 0;
  }

  int chk_data(GameLib app, int chk_code, int param, int cnt) {
    int sw = 0;
    // Stores cnt in item_chk_cnt before calling item_chk with mode 2. Returns 1 when that result
    // equals param.
    app.item_chk_cnt = cnt;
    if (item_chk(app, chk_code, 2) == param) {
      sw = 1;
    }
    return sw;
  }

  int flg_chk_data_get(GameLib app, int flg_no, int num) {
    // The flag is read as a signed byte, -128 to 127. The num argument is not used.
    int d = (sbyte)app.scr_flg[ flg_no ];
    return d;
  }

  int chk_flg(GameLib app, int flg_no, int num, int mode) {
    int d = (sbyte)app.scr_flg[ flg_no ];
    // Uses the same six comparisons as chk_hensu, under the codes 245 down to 240 in the same
    // order.
    switch (mode) {
      case 245:
        if ((bool)(d >= num)) {
          return 1;
        }
        break;

      case 244:
        if ((bool)(d <= num)) {
          return 1;
        }
        break;

      case 243:
        if ((bool)(d > num)) {
          return 1;
        }
        break;

      case 242:
        if (d < num) {
          return 1;
        }
        break;

      case 241:
        if (d == num) {
          return 1;
        }
        break;

      case 240:
        if (d != num) {
          return 1;
        }
        break;
    }
    return 0;
  }

  /// <summary>
  /// Forwards the call to scr_action_chk_sub with 0 as its final argument.
  /// </summary>
  int scr_action_chk(GameLib app, int start_idx, int base_size, int makFlg) {
    return scr_action_chk_sub(app, start_idx, base_size, makFlg, 0);
  }
}

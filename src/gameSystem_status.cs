public partial class gameSystem {
    // [group] first skill of each group; group n ends where group n + 1 starts. Group = character
    // (use_skill_list_set mode 18, zoku = character) or skill tab (modes 9..13). Each character's
    // group holds the one skill the skill tab ties to it, KEY_DIR_4 + character (18 + n).
    private int[] skill_start_tbl = { 18, 19, 20, 21, 22, 23, 24, 25, 26 };
    /// <summary>
    /// Turns a change in a progress counter into trophy awards. ach_tbl pairs a watched index with
    /// the first trophy of a run of consecutive trophies; the {-1, -1} row can never match, because
    /// the outer test skips an index of -1. When the count read from scr_flg differs from
    /// trppy_data_ana_ach_fmem and is positive, trophies below the last one are awarded only if
    /// their bit in game_center_save is still clear. The trophy for the count itself is always
    /// sent. For example, row {1258, 10} with a count of 3 checks trophies 10 and 11, then sets
    /// trophy 12.
    /// </summary>
    private void tropy_data_achivement_exec(GameLib app) {
        int[][] ach_tbl = { new int[] { 1258, 10 }, new int[] { 1267, 13 }, new int[] { 1173, 16 }, new int[] { 1264, KEY_DIR_5 }, new int[] { 1239, KEY_DIR_8 }, new int[] { -1, -1 } };
        if (trppy_data_ana_ach_hidx != -1) {
            for (int i = 0; i < ach_tbl.Length; i++) {
                if (ach_tbl[i][0] == trppy_data_ana_ach_hidx) {
                    // Masking with 255 keeps only the low byte, so a stored value that reads as
                    // negative becomes 128..255 rather than a negative count.
                    int ana_cnt = app.scr_flg[trppy_data_ana_ach_fidx] & 255;
                    if (trppy_data_ana_ach_fmem != ana_cnt && ana_cnt > 0) {
                        // The trophy for the current count is first + count - 1, so a count of 1
                        // maps to the row's first trophy and the loop below does nothing.
                        int ana_ach_del = ach_tbl[i][1] + ana_cnt - 1;
                        for (int j = 0; j < ana_cnt - 1; j++) {
                            if (bit_data_get(game_center_save, ach_tbl[i][1] + j, KEY_DIR_17) == 0) {
                                scr_trophy_set(app, 0, ach_tbl[i][1] + j);
                            }
                        }
                        // Only the first matching row is processed; the break stops the search
                        // once its trophies have been sent.
                        scr_trophy_set(app, 0, ana_ach_del);
                        break;
                    }
                }
            }
        }
    }
    /// <summary>
    /// Rebuilds app.have_item_list from zero for character chr. Each entry is a skill index, or
    /// that index + 500 for a skill that is shown but not yet usable. In the modes that write it,
    /// have_item_list3 holds the owner at the same position: 0 for the character itself, or a
    /// companion slot + 1. The modes that do not write it leave its old values in place. If chr is
    /// negative, or in the chr &gt;= 5 branch, nothing is added and the list stays empty.
    /// </summary>
    private void use_skill_list_set(GameLib app, int zoku, int chr, int mode) {
        int i, j, k;
        int[] zoku_lv = { -1, -1, -1, -1, -1 };
        app.have_item_list_max = 0;
        if (chr >= 0 && chr < 5) {
            // Modes up to 2 add nothing to the list. They only fill the local zoku_lv from the
            // character's three zoku slots at 1025..1027 + chr * 4, where -1 means an empty slot.
            if (mode <= 2) {
                if (app.scr_hensu[1025 + chr * 4] != -1) {
                    // The level comes from the zoku_lv_idx table for that zoku, offset by chr, and
                    // is then raised by one. A zoku value must be 0..4 to index zoku_lv.
                    zoku_lv[app.scr_hensu[1025 + chr * 4]] = app.scr_hensu[zoku_lv_idx[app.scr_hensu[1025 + chr * 4]] + chr];
                    ++zoku_lv[app.scr_hensu[1025 + chr * 4]];
                }
                if (app.scr_hensu[1026 + chr * 4] != -1) {
                    zoku_lv[app.scr_hensu[1026 + chr * 4]] = app.scr_hensu[zoku_lv_idx[app.scr_hensu[1026 + chr * 4]] + chr];
                    ++zoku_lv[app.scr_hensu[1026 + chr * 4]];
                    // The second slot is capped by the value at 1009 + chr when its zoku differs
                    // from the first slot, or when that value exceeds the first slot's value at
                    // 1001 + chr. For example, with the same zoku in both slots, 1001 + chr = 3,
                    // 1009 + chr = 5 and a computed level of 7, the level becomes 5.
                    if (app.scr_hensu[1026 + chr * 4] != app.scr_hensu[1025 + chr * 4] || app.scr_hensu[1009 + chr] > app.scr_hensu[1001 + chr]) {
                        if (zoku_lv[app.scr_hensu[1026 + chr * 4]] > app.scr_hensu[1009 + chr]) {
                            zoku_lv[app.scr_hensu[1026 + chr * 4]] = app.scr_hensu[1009 + chr];
                        }
                    }
                }
                if (app.scr_hensu[1027 + chr * 4] != -1) {
                    zoku_lv[app.scr_hensu[1027 + chr * 4]] = app.scr_hensu[zoku_lv_idx[app.scr_hensu[1027 + chr * 4]] + chr];
                    ++zoku_lv[app.scr_hensu[1027 + chr * 4]];
                    // && binds tighter than ||. The third slot is therefore capped by 1017 + chr
                    // when its zoku matches neither earlier slot, or matches the first slot with
                    // 1017 > 1001, or matches the second slot with 1017 > 1009.
                    if (app.scr_hensu[1027 + chr * 4] != app.scr_hensu[1026 + chr * 4] && app.scr_hensu[1027 + chr * 4] != app.scr_hensu[1025 + chr * 4] || (app.scr_hensu[1027 + chr * 4] == app.scr_hensu[1025 + chr * 4] && app.scr_hensu[1017 + chr] > app.scr_hensu[1001 + chr] || app.scr_hensu[1027 + chr * 4] == app.scr_hensu[1026 + chr * 4] && app.scr_hensu[1017 + chr] > app.scr_hensu[1009 + chr])) {
                        if (zoku_lv[app.scr_hensu[1027 + chr * 4]] > app.scr_hensu[1017 + chr]) {
                            zoku_lv[app.scr_hensu[1027 + chr * 4]] = app.scr_hensu[1017 + chr];
                        }
                    }
                }
            } else {
                if (mode == 4) {
                    for (i = 0; i < KEY_DIR_4; ++i) {
                        // A skill counts as learned when bit i + 1 is set in the character's bit
                        // block at 763 + chr * KEY_DIR_1. Skills whose skill_data_tbl type column
                        // is KEY_DIR_SC_UP or higher are left out.
                        if (sint_bit_get(app, app.scr_hensu, 763 + chr * KEY_DIR_1, KEY_DIR_1, i + 1) != 0 && skill_data_tbl[i][3] < KEY_DIR_SC_UP) {
                            app.have_item_list3[app.have_item_list_max] = (short)(0);
                            app.have_item_list[app.have_item_list_max++] = (short)(i);
                        }
                    }
                    // Companion skills follow the character's own skills. Entries are tagged with
                    // the companion's position k + 1, so 0 still means the character.
                    for (k = 0; k < nakama_kazu_get(app, chr); ++k) {
                        j = nakama_no_get(app, chr, k, -1);
                        if (j != -1) {
                            for (i = 7; i <= KEY_DIR_SC_UP; ++i) {
                                // Companion skill entries 7..KEY_DIR_SC_UP unlock in order. The
                                // companion's value at 3759 + j, plus one, must reach the matching
                                // otomon_skill_kaihou_lv_tbl threshold. The first unmet threshold
                                // ends the loop, so later entries are never checked even if their
                                // thresholds are lower.
                                if ((app.scr_hensu[3759 + j] + 1) >= otomon_skill_kaihou_lv_tbl[i - 7]) {
                                    app.have_item_list3[app.have_item_list_max] = (short)(k + 1);
                                    app.have_item_list[app.have_item_list_max++] = (short)(otomon_para_get(app, j, i, 0));
                                } else {
                                    break;
                                }
                            }
                        }
                    }
                } else if (mode == 5) {
                    // Mode 5 is the first half of mode 4, the character's own filtered skills
                    // without any companion entries.
                    for (i = 0; i < KEY_DIR_4; ++i) {
                        if (sint_bit_get(app, app.scr_hensu, 763 + chr * KEY_DIR_1, KEY_DIR_1, i + 1) != 0 && skill_data_tbl[i][3] < KEY_DIR_SC_UP) {
                            app.have_item_list3[app.have_item_list_max] = (short)(0);
                            app.have_item_list[app.have_item_list_max++] = (short)(i);
                        }
                    }
                } else if (mode >= 9 && mode <= KEY_DIR_SC_DN) {
                    // Modes 9 and up pick one group of skill_start_tbl. The group index mode - 9
                    // must stay below the table's last entry. For example, mode 9 scans only skill
                    // 18, because the next group starts at 19. have_item_list3 is not written in
                    // this branch.
                    for (i = skill_start_tbl[mode - 9]; i < skill_start_tbl[mode - 9 + 1]; ++i) {
                        if (sint_bit_get(app, app.scr_hensu, 763 + chr * KEY_DIR_1, KEY_DIR_1, i + 1) != 0) {
                            app.have_item_list[app.have_item_list_max++] = (short)(i);
                        }
                    }
                } else if (mode == 14 || mode == KEY_DIR_7) {
                    // Here zoku is a companion position, not a skill group, and it is stored back
                    // as zoku + 1 in have_item_list3.
                    j = nakama_no_get(app, chr, zoku, -1);
                    if (j != -1) {
                        for (i = 7; i <= KEY_DIR_SC_UP; ++i) {
                            if ((app.scr_hensu[3759 + j] + 1) >= otomon_skill_kaihou_lv_tbl[i - 7]) {
                                app.have_item_list3[app.have_item_list_max] = (short)(zoku + 1);
                                app.have_item_list[app.have_item_list_max++] = (short)(otomon_para_get(app, j, i, 0));
                            } else if (mode == KEY_DIR_7) {
                                app.have_item_list3[app.have_item_list_max] = (short)(zoku + 1);
                                app.have_item_list[app.have_item_list_max++] = (short)(otomon_para_get(app, j, i, 0) + 500);
                            } else {
                                break;
                            }
                        }
                    }
                } else if (mode == KEY_DIR_4) {
                    // zoku picks a skill_start_tbl group here, and zoku + 1 must still index the
                    // table. Every skill in the group is listed, and unlearned ones are listed as
                    // index + 500.
                    for (i = skill_start_tbl[zoku]; i < skill_start_tbl[zoku + 1]; ++i) {
                        if (sint_bit_get(app, app.scr_hensu, 763 + chr * KEY_DIR_1, KEY_DIR_1, i + 1) != 0) {
                            app.have_item_list[app.have_item_list_max++] = (short)(i);
                        } else {
                            app.have_item_list[app.have_item_list_max++] = (short)(i + 500);
                        }
                    }
                } else {
                    // Any other mode lists every learned skill below KEY_DIR_4, without the type
                    // filter used by modes 4 and 5.
                    for (i = 0; i < KEY_DIR_4; ++i) {
                        if (sint_bit_get(app, app.scr_hensu, 763 + chr * KEY_DIR_1, KEY_DIR_1, i + 1) != 0) {
                            app.have_item_list[app.have_item_list_max++] = (short)(i);
                        }
                    }
                }
            }
        } else if (chr >= 5) {
            for (i = 7; i <= KEY_DIR_SC_UP; ++i) {
            }
        }
    }
    private string get_pname_chg(GameLib app, string name) {
        System.Text.StringBuilder ret = new System.Text.StringBuilder();
        string name2, name3;
        int chr_no;
        int i;
        int length;
        int digit_flg = 0;
        name2 = string.Empty;
        chr_no = -1;
        if (name != string.Empty) {
            length = name.Length;
            for (i = 0; i < length; ++i) {
                name3 = name.Substring(i, 1);
                // digit_flg changes only on characters other than "%". It records whether the last
                // such character was a digit, so a "%" straight after a digit is copied literally.
                // For example, "5%P1" comes out unchanged.
                if (name3 != "%") {
                    try {
                        // int.Parse on one character throws for anything that is not a digit, and
                        // the catch treats that as "not a digit".
                        if (int.Parse(name.Substring(i, 1)) >= 0) {
                            digit_flg = 1;
                        } else {
                            digit_flg = 0;
                        }
                    } catch (System.Exception) {
                        digit_flg = 0;
                    }
                }
                if (digit_flg == 0 && name3 == "%") {
                    ++i;
                    if (name[i] == 'P') {
                        ++i;
                        chr_no = int.Parse(name.Substring(i, 1));
                        if (chr_no < 8) {
                            name3 = app.ply_name_tbl[chr_no];
                        }
                    } else if (name[i] == 'I') {
                        ++i;
                        chr_no = int.Parse(name.Substring(i, 1));
                        if (chr_no < app.player_max) {
                            chr_no = app.scr_hensu[430 + chr_no];
                            name3 = app.ply_name_tbl[chr_no];
                        }
                    } else {
                        // For "%" followed by a letter other than P or I, stepping back makes the
                        // letter be read again normally, so only the "%" is emitted.
                        --i;
                    }
                }
                ret.Append(name3);
            }
            name2 = ret.ToString();
        }
        return name2;
    }
    /// <summary>
    /// A smaller form of get_pname_chg for save-slot previews. It only handles %P and takes names
    /// from sav_tmp_dat_name[slot] instead of the live table. There is no digit check, so "%" is
    /// treated as a placeholder even right after a digit.
    /// </summary>
    private string get_sav_pname_chg(GameLib app, string name, int slot) {
        System.Text.StringBuilder ret = new System.Text.StringBuilder();
        string name2 = string.Empty;
        string name3;
        int chr_no = -1;
        if (name != string.Empty) {
            int length = name.Length;
            for (int i = 0; i < length; ++i) {
                name3 = name.Substring(i, 1);
                if (name3 == "%") {
                    ++i;
                    if (name[i] == 'P') {
                        ++i;
                        chr_no = int.Parse(name.Substring(i, 1));
                        if (chr_no < 8) {
                            name3 = app.sav_tmp_dat_name[slot][chr_no];
                        }
                    } else {
                        --i;
                    }
                }
                ret.Append(name3);
            }
            name2 = ret.ToString();
        }
        return name2;
    }
    /// <summary>
    /// Picks a display name by character number. Numbers 0..3 come straight from ply_name_tbl. In
    /// battle, numbers 5 and up are monsters, whose table index comes from scr_hensu[409 + (chr_no
    /// - 5)]. Every other number, including 4 and 5 and up outside battle, uses chr_name_tbl. The
    /// japan flag chooses between the Japanese and English tables, and table text goes through
    /// get_pname_chg so that it can contain player-name placeholders.
    /// </summary>
    private string get_chr_name(GameLib app, int chr_no) {
        if (chr_no < 3) {
            return app.ply_name_tbl[chr_no];
        }
        if (chr_no >= 5 && app.battle_flg) {
            if (japan) {
                return get_pname_chg(app, otomon_name[app.scr_hensu[409 + (chr_no - 5)]]);
            } else {
                return get_pname_chg(app, e_otomon_name[app.scr_hensu[409 + (chr_no - 5)]]);
            }
        }
        if (chr_no == 3) {
            return app.ply_name_tbl[3];
        }
        string name;
        if (japan) {
            name = get_pname_chg(app, chr_name_tbl[chr_no]);
        } else {
            name = get_pname_chg(app, e_chr_name_tbl[chr_no]);
        }
        return name;
    }
    /// <summary>
    /// Reads the name stored by name_data_set: a length cell at 1272 + chr_no * KEY_DIR_6, followed
    /// by that many UTF-8 bytes. Because the length comes back through a signed byte, a stored name
    /// must stay at or below 127 bytes for the array size to be valid.
    /// </summary>
    private void name_str_set(GameLib app, int chr_no) {
        app.ply_name_tbl[chr_no] = string.Empty;
        int i;
        byte[] name = new byte[app.scr_flg[1272 + chr_no * KEY_DIR_6]];
        for (i = 0; i < name.Length; ++i) {
            // Casting each signed cell back to byte restores values 128..255, which multi-byte
            // UTF-8 characters need.
            name[i] = (byte)(app.scr_flg[1272 + chr_no * KEY_DIR_6 + 1 + i]);
        }
        app.ply_name_tbl[chr_no] = System.Text.Encoding.UTF8.GetString(name);
    }
    /// <summary>
    /// Writes name as a length-prefixed UTF-8 block into scr_flg, the layout name_str_set reads.
    /// Each byte is stored as a signed cell. Cells after the new length are not cleared, but the
    /// reader ignores them because it trusts the length cell. The block must fit within KEY_DIR_6
    /// cells, since the next character's block starts there.
    /// </summary>
    private void name_data_set(GameLib app, string name, int chr_no) {
        int i = 0;
        int data_no = 0;
        byte[] buf = System.Text.Encoding.UTF8.GetBytes(name);
        if (buf != null) {
            app.scr_flg[1272 + chr_no * KEY_DIR_6] = (sbyte)(buf.Length);
            for (i = 0; i < buf.Length; ++i) {
                app.scr_flg[1272 + chr_no * KEY_DIR_6 + 1 + i] = (sbyte)(buf[i] & 0xFF);
            }
        }
    }
    /// <summary>
    /// Expands placeholders in quest descriptions. Unlike get_pname_chg, any "%" not preceded by a
    /// digit is replaced, and the character after it is consumed. With %P and digit d, the name is
    /// ply_name_tbl[d], or "？？？"/"???" when d is 8 or more. With any other letter, the last %P
    /// digit is reused, starting at 0. For example, "%P9" becomes "???", and "%X" becomes
    /// ply_name_tbl[0] with the X dropped.
    /// </summary>
    private string get_quest_setumei_chg(GameLib app, string name) {
        string name2, name3;
        int chr_no;
        int i;
        int length;
        System.Text.StringBuilder ret = new System.Text.StringBuilder();
        name2 = string.Empty;
        chr_no = 0;
        if (name != string.Empty) {
            int digit_flg = 0;
            length = name.Length;
            for (i = 0; i < length; ++i) {
                name3 = name.Substring(i, 1);
                if (name3 != "%") {
                    try {
                        if (int.Parse(name.Substring(i, 1)) >= 0) {
                            digit_flg = 1;
                        } else {
                            digit_flg = 0;
                        }
                    } catch (System.Exception) {
                        digit_flg = 0;
                    }
                }
                if (digit_flg == 0 && name3 == "%") {
                    ++i;
                    if (name[i] == 'P') {
                        ++i;
                        chr_no = int.Parse(name.Substring(i, 1));
                    }
                    if (chr_no < 8) {
                        name3 = app.ply_name_tbl[chr_no];
                    } else if (japan) {
                        name3 = "？？？";
                    } else {
                        name3 = "???";
                    }
                }
                ret.Append(name3);
            }
            name2 = ret.ToString();
        }
        return name2;
    }
    /// <summary>
    /// Per-frame mini-map entry point. It does nothing while a screenshot timer runs or a portal
    /// phase is active. Otherwise it takes the whole scroll area from scr_min to scr_max as the map
    /// window and limits its cell count to what the area holds. It counts down the two mini-map
    /// wait timers, then draws through mini_map_write only when sys_save[65] is nonzero, no effect
    /// is being drawn and mini_map_draw_wait has reached zero.
    /// </summary>
    private void mini_map_draw(GameLib app) {
        if (screen_shot_timer > 0 || screen_shot_timer2 > 0 || app.map_portal_pha != 0) {
            return;
        }
        int i, j;
        int[][] map_tex_cel_size = { new int[] { 12, 148 }, new int[] { 12, 148 }, new int[] { 12, 148 }, new int[] { 12, 148 } };
        int[][] data = { new int[] { -1, 0, 3, -1 }, new int[] { 3, 2, -1, -1 }, new int[] { 1, -1, -1, 2 }, new int[] { -1, -1, 1, 0 } };
        int x, y;
        int mini_map_disp_w, mini_map_disp_h;
        int mini_map_disp_cell_w, mini_map_disp_cell_h;
        x = (app.scr_x - (((screen_width + 59) / 60) / 2 * 60));
        y = (app.scr_y - (((screen_height + 59) / 60) / 2 * 60));
        mini_map_disp_w = (((screen_width + 59) / 60) / 2 * 4 * 60);
        mini_map_disp_h = (((screen_height + 59) / 60) / 2 * 4 * 60);
        mini_map_disp_cell_w = (((screen_width + 59) / 60) / 2 * 4);
        mini_map_disp_cell_h = (((screen_height + 59) / 60) / 2 * 4);
        if (screen_shot_timer > 0 || screen_shot_timer2 > 0) {
            return;
        }
        x = app.scr_min_x;
        y = app.scr_min_y;
        mini_map_disp_w = app.scr_max_x - x;
        mini_map_disp_h = app.scr_max_y - y;
        mini_map_disp_cell_w = mini_map_disp_w / 60;
        mini_map_disp_cell_h = mini_map_disp_h / 60;
        // These clamps keep the window origin within scr_min and scr_max minus the window size.
        // When the area is smaller than the window, the origin falls back to scr_min.
        if (x < app.scr_min_x) {
            x = app.scr_min_x;
        } else if (x > app.scr_max_x - mini_map_disp_w) {
            if (app.scr_max_x - mini_map_disp_w < 0) {
                x = app.scr_min_x;
            } else if (app.scr_max_x - mini_map_disp_w < app.scr_min_x) {
                x = app.scr_min_x;
            } else {
                x = (app.scr_max_x - mini_map_disp_w);
            }
        }
        if (y < app.scr_min_y) {
            y = app.scr_min_y;
        } else if (y > app.scr_max_y - mini_map_disp_h) {
            if (app.scr_max_y - mini_map_disp_h < 0) {
                y = app.scr_min_y;
            } else if (app.scr_max_y - mini_map_disp_h < app.scr_min_y) {
                y = app.scr_min_y;
            } else {
                y = (app.scr_max_y - mini_map_disp_h);
            }
        }
        i = j = 0;
        int total_cell_w = mini_map_disp_cell_w;
        int total_cell_h = mini_map_disp_cell_h;
        if ((((app.scr_max_x - app.scr_min_x) / app.map_cel_size) < total_cell_w)) {
            total_cell_w = (((app.scr_max_x - app.scr_min_x) / app.map_cel_size));
        }
        if ((((app.scr_max_y - app.scr_min_y) / app.map_cel_size) < total_cell_h)) {
            total_cell_h = (((app.scr_max_y - app.scr_min_y) / app.map_cel_size));
        }
        // Both timers count down on every call that gets this far, even on frames where drawing is
        // then skipped.
        if (app.mini_map_wait > 0) {
            app.mini_map_wait--;
        }
        if (app.mini_map_draw_wait > 0) {
            app.mini_map_draw_wait--;
        }
        if ((app.sys_save[65] == 0) || (app.efe_draw_flg != 0) || (app.mini_map_draw_wait > 0)) {
            return;
        }
        // The mini-map is passed the negated screen offset as its pixel origin and 0 for both cell
        // offsets. mini_map_write later adds screen_ofx back, which cancels this offset in its
        // scrolling mode.
        mini_map_write(app, app.map_rewrite_flg, x, y, total_cell_w, total_cell_h, -screen_ofx, -screen_ofy, i, j);
        if (app.map_size_x != 0 && shared_data.all_img[KEY_DIR_MAX] != -1) {
            sys_key_req(KEY_DIR_20, -screen_ofx, -screen_ofy, 80, 80, 1, 2);
        }
    }
    /// <summary>
    /// Draws a filled rectangle for every active warp point and for every event character whose
    /// type is KEY_DIR_SC_UP. The caller's mini-map rectangle (sx, sy, size_x, size_y) is in
    /// mini-map pixels, at 4 pixels per map cell. Rectangles outside it are skipped, and those
    /// partly inside are trimmed. The result is shifted to the screen position ofx, ofy.
    /// </summary>
    private void mini_map_parts_set(GameLib app, int sx, int sy, int size_x, int size_y, int map_px, int map_py, int ofx, int ofy) {
        int i;
        int x, y;
        int width;
        int height;
        int dst_x;
        int dst_y;
        int dst_w;
        int dst_h;
        int screen_scale = 4;
        for (i = 0; i < app.worp_chr_cnt; ++i) {
            if (app.worp_flg[i] != 0) {
                // World pixels become mini-map pixels as pos / map_cel_size * 4. A warp point not
                // aligned to a cell is moved one mini-map pixel further. For example, with
                // 60-pixel cells, x = 130 gives 2 * 4 + 1 = 9.
                x = app.worp_x[i] / app.map_cel_size * screen_scale;
                y = app.worp_y[i] / app.map_cel_size * screen_scale;
                if (app.worp_x[i] % app.map_cel_size != 0) {
                    x++;
                }
                if (app.worp_y[i] % app.map_cel_size != 0) {
                    y++;
                }
                width = app.worp_atr_size_x[i] / app.map_cel_size * screen_scale;
                height = app.worp_atr_size_y[i] / app.map_cel_size * screen_scale;
                // The overlap test uses >=, so a rectangle whose far edge just touches the
                // window's near edge is still drawn, with a zero width after trimming.
                if ((x + width >= sx) && (x < sx + size_x) && (y + height >= sy) && (y < sy + size_y)) {
                    // Only one side is trimmed per axis. The near side takes priority because of
                    // the else-if.
                    if (x < sx) {
                        dst_x = sx - x;
                        x = x + dst_x;
                        width = width - dst_x;
                    } else if ((x + width) > (sx + size_x)) {
                        dst_x = (x + width) - (sx + size_x);
                        width = width - dst_x;
                    }
                    if (y < sy) {
                        dst_y = sy - y;
                        y = y + dst_y;
                        height = height - dst_y;
                    } else if ((y + height) > (sy + size_y)) {
                        dst_y = (y + height) - (sy + size_y);
                        height = height - dst_y;
                    }
                    // The coordinates are made relative to the window origin before the screen
                    // offset is added.
                    x = x - sx + ofx;
                    y = y - sy + ofy;
                    int mini_map_color = 0xFF00;
                    __setColor(app, mini_map_color);
                    _fillRect(x, y, width, height);
                }
            }
        }
        for (i = 0; i < app.eveChrCnt; ++i) {
            if ((app.gchr_flg[i] != 0) && (app.gchr_char_type[i] == KEY_DIR_SC_UP)) {
                // Event characters are not rounded up like warp points, so a partly covered cell
                // is dropped.
                x = app.gchr_x[i] / app.map_cel_size * screen_scale;
                y = app.gchr_y[i] / app.map_cel_size * screen_scale;
                width = app.gchr_atr_size_x[i] / app.map_cel_size * screen_scale;
                height = app.gchr_atr_size_y[i] / app.map_cel_size * screen_scale;
                if ((x + width >= sx) && (x < sx + size_x) && (y + height >= sy) && (y < sy + size_y)) {
                    if (x < sx) {
                        dst_x = sx - x;
                        x = x + dst_x;
                        width = width - dst_x;
                    } else if ((x + width) > (sx + size_x)) {
                        dst_x = (x + width) - (sx + size_x);
                        width = width - dst_x;
                    }
                    if (y < sy) {
                        dst_y = sy - y;
                        y = y + dst_y;
                        height = height - dst_y;
                    } else if ((y + height) > (sy + size_y)) {
                        dst_y = (y + height) - (sy + size_y);
                        height = height - dst_y;
                    }
                    x = x - sx + ofx;
                    y = y - sy + ofy;
                    int mini_map_color = 0xFF00;
                    __setColor(app, mini_map_color);
                    _fillRect(x, y, width, height);
                }
            }
        }
    }

    /// <summary>
    /// Draws the mini-map image with its markers. sys_save[65] == 2 shows the whole scroll area at
    /// a fixed place. Any other nonzero value shows a window the size of two screens, centred on
    /// the scroll character and clamped to the area. Both paths request the map texture through
    /// SprReqSub, then overlay warp and event markers with mini_map_parts_set. Last, they draw a 4
    /// x 4 blinking marker for the character at app.v2_scr_chr. It returns at once when the map has
    /// no width or the mini-map image handle is -1.
    /// </summary>
    private void mini_map_write(GameLib app, int mode, int sx_base, int sy_base, int sizex, int sizey, int map_px, int map_py, int ofx, int ofy) {
        int alpha = 0x1F2;
        int map_z = 0x16;
        int map_windaw_zoom = app.scr_hensu[371];
        int[] cellSize = new int[2];
        int cell_x, cell_y;
        int dot_x, dot_y;
        int screen_scale = 4;
        int del_rate = 2;
        int disp_x, disp_y, disp_w, disp_h;
        int px2, py2;
        if ((app.map_size_x == 0) || (shared_data.all_img[KEY_DIR_MAX] == -1)) {
            return;
        }
        // The window origin is split into whole cells and the remaining pixels. Each cell is 4
        // mini-map pixels, and the remainder adds one pixel per 15 world pixels.
        cell_x = sx_base / app.map_cel_size;
        cell_y = sy_base / app.map_cel_size;
        dot_x = sx_base % app.map_cel_size;
        dot_y = sy_base % app.map_cel_size;
        int total_cell_x = (((screen_width + 59) / 60) / 2) * 4;
        int total_cell_y = (((screen_height + 59) / 60) / 2) * 4;
        total_cell_x = ((app.scr_max_x - app.scr_min_x) / 60);
        total_cell_y = ((app.scr_max_y - app.scr_min_y) / 60);
        int total_cell_w = total_cell_x;
        int total_cell_h = total_cell_y;
        if ((app.sys_save[65] == 2)) {
            // Trims the cell count so that the window ends at the last whole cell before scr_max.
            if ((cell_x + total_cell_w) > (app.scr_max_x / app.map_cel_size)) {
                total_cell_w = (app.scr_max_x / app.map_cel_size) - cell_x;
            }
            if ((cell_y + total_cell_h) > (app.scr_max_y / app.map_cel_size)) {
                total_cell_h = (app.scr_max_y / app.map_cel_size) - cell_y;
            }
            disp_x = map_px + ofx * screen_scale;
            disp_y = map_py + ofy * screen_scale;
            disp_w = total_cell_w * screen_scale;
            disp_h = total_cell_h * screen_scale;
            // Source position in mini-map pixels. For example, sx_base = 130 with 60-pixel cells
            // gives cell 2, remainder 10, so px2 = 8 + 10 / 15 = 8.
            px2 = (cell_x * screen_scale) + (dot_x / (60 / screen_scale));
            py2 = (cell_y * screen_scale) + (dot_y / (60 / screen_scale));
            SprReqSub(shared_data.all_img[KEY_DIR_MAX], disp_x, disp_y, px2 / del_rate, py2 / del_rate, disp_w / del_rate, disp_h / del_rate, 0, 0, 100 * del_rate, 100 * del_rate, 0, -1, 0, 0x41, 100);
            mini_map_parts_set(app, px2, py2, disp_w, disp_h, 0, 0, disp_x, disp_y);
            // sysTim / 8 & 1 alternates every 8 ticks, so the marker blinks between a colour and
            // white.
            if ((app.sysTim / 8 & 1) == 0) {
                int mini_map_chr_color = 0xFF432E;
                __setColor(app, mini_map_chr_color);
            } else {
                int mini_map_chr_color = 0xFFFFFF;
                __setColor(app, mini_map_chr_color);
            }
            // The marker offset is taken in half-cell steps at 2 mini-map pixels each. For
            // example, a character 95 pixels right of sx_base with 60-pixel cells gives 95 / 30 =
            // 3 steps, or 6 pixels.
            _fillRect(map_px + ofx * screen_scale + ((app.gchr_x[app.v2_scr_chr] - sx_base) / (app.map_cel_size / 2)) * screen_scale / 2, map_py + ofy * screen_scale + ((app.gchr_y[app.v2_scr_chr] - sy_base) / (app.map_cel_size / 2)) * screen_scale / 2, screen_scale, screen_scale);
        } else {
            // The scrolling window is twice the screen's cell count (width rounded up to 60-pixel
            // cells) at 4 pixels per cell. For example, a width of 1280 gives 22 cells, so 176
            // pixels.
            total_cell_w = (((screen_width + 59) / 60) * 2) * screen_scale;
            total_cell_h = (((screen_height + 59) / 60) * 2) * screen_scale;
            // add_num is the character's mini-map x position, from which half the window is
            // subtracted below to centre it. When the caller passes map_px as -screen_ofx, the
            // screen offset cancels.
            int add_num = map_px + screen_ofx
                + ofx * screen_scale
                + ((app.gchr_x[app.v2_scr_chr] - sx_base) / app.map_cel_size) * screen_scale
                + ((app.gchr_x[app.v2_scr_chr] - sx_base) % app.map_cel_size) / (60 / screen_scale);
            int add_num2 = map_py + screen_ofy
                + ofy * screen_scale
                + ((app.gchr_y[app.v2_scr_chr] - sy_base) / app.map_cel_size) * screen_scale
                + ((app.gchr_y[app.v2_scr_chr] - sy_base) % app.map_cel_size) / (60 / screen_scale);
            add_num = add_num - (((screen_width + 59) / 60) * screen_scale);
            add_num2 = add_num2 - (((screen_height + 59) / 60) * screen_scale);
            // The clamp to the far edge is applied before the clamp to zero, so a map smaller than
            // the window ends up anchored at 0. For example, a character 600 pixels in gives 40 -
            // 88 = -48, which becomes 0.
            if (add_num + (((screen_width + 59) / 60) * 2) * screen_scale > ((app.scr_max_x - sx_base) / app.map_cel_size) * screen_scale) {
                add_num = ((app.scr_max_x - sx_base) / app.map_cel_size) * screen_scale - (((screen_width + 59) / 60) * 2) * screen_scale;
            }
            if (add_num2 + (((screen_height + 59) / 60) * 2) * screen_scale > ((app.scr_max_y - sy_base) / app.map_cel_size) * screen_scale) {
                add_num2 = ((app.scr_max_y - sy_base) / app.map_cel_size) * screen_scale - (((screen_height + 59) / 60) * 2) * screen_scale;
            }
            if (add_num < 0) {
                add_num = 0;
            }
            if (add_num2 < 0) {
                add_num2 = 0;
            }
            if (total_cell_w > ((app.scr_max_x - app.scr_min_x) / app.map_cel_size) * screen_scale) {
                total_cell_w = ((app.scr_max_x - app.scr_min_x) / app.map_cel_size) * screen_scale;
            }
            if (total_cell_h > ((app.scr_max_y - app.scr_min_y) / app.map_cel_size) * screen_scale) {
                total_cell_h = ((app.scr_max_y - app.scr_min_y) / app.map_cel_size) * screen_scale;
            }
            disp_x = map_px;
            disp_y = map_py;
            disp_w = total_cell_w;
            disp_h = total_cell_h;
            px2 = ((cell_x * screen_scale) + (dot_x / (60 / screen_scale)) + add_num);
            py2 = ((cell_y * screen_scale) + (dot_y / (60 / screen_scale)) + add_num2);
            SprReqSub(shared_data.all_img[KEY_DIR_MAX], disp_x, disp_y, px2 / del_rate, py2 / del_rate, disp_w / del_rate, disp_h / del_rate, 0, 0, 100 * del_rate, 100 * del_rate, 0, -1, 0, 0x4b, 100);
            mini_map_parts_set(app, px2, py2, disp_w, disp_h, 0, 0, disp_x, disp_y);
            if ((app.sysTim / 8 & 1) == 0) {
                int mini_map_chr_color = 0x1010E0;
                __setColor(app, mini_map_chr_color);
            } else {
                int mini_map_chr_color = 0xFFFFFF;
                __setColor(app, mini_map_chr_color);
            }
            // Subtracting add_num converts the character's position within the whole map into a
            // position inside the shifted window.
            _fillRect(map_px - add_num + ((app.gchr_x[app.v2_scr_chr] - sx_base) / (app.map_cel_size / 2)) * screen_scale / 2, map_py - add_num2 + ((app.gchr_y[app.v2_scr_chr] - sy_base) / (app.map_cel_size / 2)) * screen_scale / 2, screen_scale, screen_scale);
        }
    }
    private void mini_map_point_set(GameLib app, int x, int y, int size_x, int size_y, int mode) {
    }
    /// <summary>
    /// Draws num copies of pattern 282 or 283, chosen by mode (0 or 1), moving left by ofs pixels
    /// each time from x.
    /// </summary>
    private void minus_draw_img(GameLib app, int x, int y, int num, int mode, int ofs) {
        int i;
        int[] id = { 282, 283 };
        for (i = 0; i < num; i++) {
            draw_ptn(app, id[mode], x - i * ofs, y);
        }
    }
    /// <summary>
    /// The text form of minus_draw_img. In Japanese, mode 1 uses the full-width minus; in English,
    /// both modes use an ASCII hyphen.
    /// </summary>
    private void minus_draw_str(GameLib app, int x, int y, int num, int mode, int type, int ofs) {
        int i;
        string[] str = { "-", "－" };
        string[] e_str = { "-", "-" };
        for (i = 0; i < num; i++) {
            if (japan) {
                drawString_sub(app, str[mode], x - i * ofs, y, type);
            } else {
                drawString_sub(app, e_str[mode], x - i * ofs, y, type);
            }
        }
    }

    /// <summary>
    /// Counts how many status icons a battler needs, so the caller can lay them out. Mode 0 counts
    /// four flag pairs, each pair at most once, so 1 | 16 gives 1 and 1 | 32 gives 2, up to a
    /// maximum of 4. Mode 1 counts the stat_darw_list entries that share any bit with stat. Mode 2
    /// counts resistances for battler idx and adds up to two more icons from fixed flag groups.
    /// </summary>
    private int st_icon_draw_num_get(GameLib app, int stat, int mode, int idx) {
        int add_cnt = 0;
        if (mode == 0) {
            if ((stat & (1 | 16)) != 0) {
                add_cnt++;
            }
            if ((stat & (2 | 32)) != 0) {
                add_cnt++;
            }
            if ((stat & (4 | 64)) != 0) {
                add_cnt++;
            }
            if ((stat & (8 | 128)) != 0) {
                add_cnt++;
            }
        } else if (mode == 1) {
            int i;
            int vol = stat_darw_list.Length;
            for (i = 0; i < vol; ++i) {
                if ((stat & stat_darw_list[i]) != 0) {
                    ++add_cnt;
                }
            }
        } else if (mode == 2) {
            int k;
            int vol = stat_taisei_darw_list.Length;
            for (k = 0; k < vol; ++k) {
                // Each resistance entry in btl_chr_flg3 counts only when the status at the same
                // position k in stat_darw_list is not active. The two lists are read in parallel,
                // so stat_darw_list must be at least as long. Entry 0x20000000 instead checks
                // btl_chr_flg2 bit 0x02000000.
                if ((app.btl_chr_flg3[idx] & stat_taisei_darw_list[k]) != 0) {
                    if (stat_taisei_darw_list[k] == 0x20000000) {
                        if ((app.btl_chr_flg2[idx] & 0x02000000) == 0) {
                            ++add_cnt;
                        }
                    } else {
                        if ((stat & stat_darw_list[k]) == 0) {
                            ++add_cnt;
                        }
                    }
                }
            }
            // Enemy battlers, those at idx >= btl_ply_max, also count a bit from their
            // monster_dat_tbl row. This group and the following else-if group add at most one icon
            // between them.
            if (((app.btl_chr_flg[idx] & (0x4000 | 0x400000 | 0x40000000)) != 0)
                || ((app.btl_chr_flg2[idx] & (0x80 | 0x8000 | 0x100000)) != 0)
                || ((app.btl_chr_flg3[idx] & (0x40 | 0x100 | 0x100000 | 0x200000 | 0x400000 | 0x800000 | 0x1000000 | 0x80000000u)) != 0)
                || (idx >= app.btl_ply_max
                    && (app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_7] & 0x2000) != 0)) {
                ++add_cnt;
            } else if (((app.btl_chr_flg[idx] & (0x2000 | 0x20000000)) != 0)
                || ((app.btl_chr_flg2[idx] & (0x4000 | 0x10000)) != 0)
                || ((app.btl_chr_flg3[idx] & 0x8000) != 0)) {
                ++add_cnt;
            }
            // This group adds its own icon, independent of the two groups above.
            if (((app.btl_chr_flg[idx] & 0x02000000) != 0) || ((app.btl_chr_flg3[idx] & 0x14) != 0)) {
                ++add_cnt;
            }
        }
        return add_cnt;
    }
    /// <summary>
    /// Returns the first position within the first have_item_list_max entries that holds item_idx.
    /// It returns -1 when the item is absent or the list is empty.
    /// </summary>
    private int have_item_list_idx_get(GameLib app, int item_idx) {
        int i;
        int item_list_idx = -1;
        for (i = 0; i < app.have_item_list_max; ++i) {
            if (app.have_item_list[i] == item_idx) {
                item_list_idx = i;
                break;
            }
        }
        return item_list_idx;
    }

    /// <summary>
    /// Sums chr_soubi_chk over each party member, visiting them in the order given by
    /// btl_tairetu_idx_get.
    /// </summary>
    private int all_chr_soubi_chk(GameLib app, int item_no, int mode) {
        int i;
        int cnt = 0, party_max;
        party_max = player_num_get(app);
        for (i = 0; i < party_max; ++i) {
            cnt = cnt + chr_soubi_chk(app, btl_tairetu_idx_get(app, i), item_no);
        }
        return cnt;
    }

    /// <summary>
    /// Counts how many of a character's three equipment slots hold item_no, giving 0..3. The slots
    /// are found at 691, 627 and 755 plus the character number taken from scr_hensu[1211 +
    /// btl_idx]. In battle, enemy indices return 0.
    /// </summary>
    private int ace_soubi_chk(GameLib app, int idx, int item_no) {
        int cnt = 0, btl_idx;
        if ((!app.battle_flg) || (idx < app.btl_ply_max)) {
            btl_idx = btl_tidx_get2(app, idx);
            if ((app.scr_hensu[691 + app.scr_hensu[1211 + btl_idx]] == item_no)) {
                ++cnt;
            }
            if ((app.scr_hensu[627 + app.scr_hensu[1211 + btl_idx]] == item_no)) {
                ++cnt;
            }
            if ((app.scr_hensu[755 + app.scr_hensu[1211 + btl_idx]] == item_no)) {
                ++cnt;
            }
        }
        return cnt;
    }

    /// <summary>
    /// Builds the three equipment slots of the character at party position chr_idx, in the same
    /// base order as ace_soubi_chk. It then places soubi_item into slot soubi_idx, which must be
    /// 0..2. flg starts at 1 and is returned unchanged.
    /// </summary>
    private int ring_soubi_ok_chk(GameLib app, int chr_idx, int soubi_idx, int soubi_item) {
        int flg = 1;
        short[] item = new short[3];
        int chr_no = app.scr_hensu[430 + chr_idx];
        item[0] = app.scr_hensu[691 + chr_no];
        item[1] = app.scr_hensu[627 + chr_no];
        item[2] = app.scr_hensu[755 + chr_no];
        item[soubi_idx] = (short)(soubi_item);
        return flg;
    }
}

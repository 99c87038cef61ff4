/*
 * Turns screen taps into walking targets for the player character, runs the character-naming
 * screens, and draws a four-slot timed-box panel. A tap is snapped to a 60-pixel map cell and
 * stored as a target position with an interaction id. Each frame, while no real direction key is
 * pressed, the gap between the character and that target is turned into direction bits, and each
 * axis is cleared once the character is within one step of it. Naming is a small state machine in
 * the static TextInput.Mode: 0 picks a character, 1 edits the text and 2 confirms it. The init,
 * ctrl and draw routines coordinate only through GameLib fields (selPos, selUse, selGrp, show_chr,
 * cptDrw) and TextInput.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using UnityEngine.Rendering;
using System.Diagnostics;
using Debug = UnityEngine.Debug;

public partial class gameSystem
{
    // Refused in a name: the mark TextInput.CheckString puts in place of a character the font lacks.
    private string[] checkName = { "？" };

    /// <summary>
    /// Moves the target and its display copy by the same offset so the shown marker stays on the
    /// destination; with ofx = 60 both x values advance one map cell. Results are narrowed to
    /// short.
    /// </summary>
    private void ply_next_pos_add(GameLib app, int ofx, int ofy) {
        app.ply_next_pos_x += (short)ofx;
        app.ply_next_pos_y += (short)ofy;
        app.ply_next_pos_disp_x += (short)ofx;
        app.ply_next_pos_disp_y += (short)ofy;
    }

    /// <summary>
    /// Every target field goes back to -1, the "no target" value the other routines test with &gt;=
    /// 0 or == -1. The synthesized key and the stalled-move counter are cleared as well.
    /// </summary>
    private void ply_next_pos_init2(GameLib app) {
        route_move = 0;
        app.ply_next_pos_before_x = -1;
        app.ply_next_pos_before_y = -1;
        app.ply_next_pos_x = -1;
        app.ply_next_pos_y = -1;
        app.ply_next_pos_disp_x = -1;
        app.ply_next_pos_disp_y = -1;
        app.ply_next_talk_id = -1;
        app.ply_next_pos_key = 0L;
        app.ply_next_move_not_cnt = 0;
    }

    /// <summary>
    /// Reads the direction toward the target without changing any state: 0x80 left, 0x40 right, 1
    /// up, 8 down. A gap strictly inside (-spd, spd) sets no bit. For example, with spd 4 a dx of
    /// 10 gives 0x40 and a dx of 3 gives nothing.
    /// </summary>
    private int ply_next_pos_key_get2(GameLib app) {
        int bits = 0;
        int spd = app.gchr_spd[app.plyIdx];
        if (app.ply_next_pos_x >= 0) {
            int dx = (int)app.ply_next_pos_x - (int)app.gchr_x[app.plyIdx];
            if (dx <= -spd) {
                bits |= 0x80;
            } else if (dx >= spd) {
                bits |= 0x40;
            }
        }
        if (app.ply_next_pos_y >= 0) {
            int dy = (int)app.ply_next_pos_y - (int)app.gchr_y[app.plyIdx];
            if (dy <= -spd) {
                bits |= 1;
            } else if (dy >= spd) {
                bits |= 8;
            }
        }
        return bits;
    }

    /// <summary>
    /// mjoy comes in holding the real key bits. On return it carries the synthesized direction when
    /// no key was held. ply_next_pos_key is zeroed first, so it is set only on frames that are
    /// actually steering toward a target.
    /// </summary>
    private void touch_pos_chg_key2(GameLib app, ref int mjoy, int spd) {
        int num2;
        int talk_id = -1;
        app.ply_next_pos_key = 0L;
        // After a flick ends the live touch is already -1, so the last touched point is reused and
        // the release still sets a target.
        if (((int)this.flick_end_flg != 0) && ((this.touch_pos_x[0] == -1) && (this.last_touch_pos_x[0] != -1))) {
            this.touch_pos_x[0] = this.last_touch_pos_x[0];
            this.touch_pos_y[0] = this.last_touch_pos_y[0];
        }
        // A new target is taken only from a touch that is not part of a flick in progress.
        if ((this.touch_pos_x[0] != -1) && ((int)this.flick_start_x[0] == -1)) {
            // Adds the scroll offset and rounds down to a 60-pixel cell. Touch x 125 with scr_x 50
            // gives 175, which becomes 120, map column 2.
            int x = ((this.touch_pos_x[0] + app.scr_x) / 60) * 60;
            int y = ((this.touch_pos_y[0] + app.scr_y) / 60) * 60;
            int atrb = this.map_hit_get(app, app.plyIdx, (short)(x / 60), (short)(y / 60), 0);
            // When scr_flg[0x25] is zero, characters and warps are looked up at the cell.
            // Otherwise only the attribute test can set an id.
            if (app.scr_flg[0x25] == 0) {
                talk_id = this.chr_hit_chk(app, app.plyIdx, (short)x, (short)y, 0);
                if (talk_id < 0) {
                    // With no character at the cell, an attribute at or above atrWlk[1] gives id
                    // 0x270f (9999). Otherwise a warp index n becomes id 1000 + n, so warp 2 gives
                    // 1002.
                    if (atrb >= app.atrWlk[1]) {
                        talk_id = 0x270f;
                    } else {
                        num2 = this.gctrl_worp_idx_search(app, app.plyIdx, (short)x, (short)y);
                        if (num2 >= 0) {
                            talk_id = 0x3e8 + num2;
                        }
                    }
                } else if ((app.scr_hensu[460] <= 0) && (talk_id == 1)) {
                    if (atrb >= app.atrWlk[1]) {
                        talk_id = 0x270f;
                    } else {
                        talk_id = -1;
                    }
                }
            } else if (atrb >= app.atrWlk[1]) {
                talk_id = 0x270f;
            }
            // While ply_next_pos_wait is nonzero the tap is thrown away instead of becoming a
            // target.
            if (app.ply_next_pos_wait == 0) {
                this.ply_next_pos_set(app, x, y, talk_id);
            } else {
                this.touch_pos_x[0] = -1;
                this.touch_pos_y[0] = -1;
            }
        }
        // With no real key held, each axis steers until it is within spd, then that axis is
        // cleared to -1. Any real key input drops the whole target through ply_next_pos_init2.
        if (mjoy == 0) {
            if (app.ply_next_pos_x >= 0) {
                num2 = ((int)app.ply_next_pos_x) - app.gchr_x[app.plyIdx];
                if (num2 <= -spd) {
                    mjoy |= 0x80;
                } else if (num2 >= spd) {
                    mjoy |= 0x40;
                } else {
                    app.ply_next_pos_x = -1;
                }
            }
            if (app.ply_next_pos_y >= 0) {
                num2 = ((int)app.ply_next_pos_y) - app.gchr_y[app.plyIdx];
                if (num2 <= -spd) {
                    mjoy |= 1;
                } else if (num2 >= spd) {
                    mjoy |= 8;
                } else {
                    app.ply_next_pos_y = -1;
                }
            }
        } else if ((app.ply_next_pos_x != -1) || (app.ply_next_pos_y != -1)) {
            this.ply_next_pos_init2(app);
        }
        // Once both axes are cleared, the marker and the interaction id are cleared too. Otherwise
        // the steering bits are recorded in ply_next_pos_key.
        if ((app.ply_next_pos_x == -1) && (app.ply_next_pos_y == -1)) {
            app.ply_next_pos_disp_x = -1;
            app.ply_next_pos_disp_y = -1;
            app.ply_next_talk_id = -1;
        } else {
            app.ply_next_pos_key = mjoy;
        }
    }

    /// <summary>
    /// A name passes only if TextInput accepts it and it contains none of the checkName strings.
    /// The string overload of Contains compares ordinally.
    /// </summary>
    public bool CheckString(string str) {
        if (!TextInput.CheckString(str)) {
            return false;
        }

        foreach (string name in checkName) {
            if (str.Contains(name)) {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// A chr below 3 is mapped through btl_narabi_idx_get before it is shown, while selGrp keeps
    /// the raw value. With selGrp -1 the selection cursor is set up over player_max entries and the
    /// screen starts in mode 0. Any other value opens the text editor (mode 1) at once.
    /// </summary>
    private void name_input_init(GameLib app, int chr) {
        app.sftKeyChg = (short)3;
        if (chr < 3) {
            app.show_chr = (sbyte)this.btl_narabi_idx_get(app, chr);
        } else {
            app.show_chr = (sbyte)chr;
        }
        TextInput.Init(get_chr_name(app, app.show_chr));

        app.name_input_end_chk = 0;
        app.selPos = 0;
        app.selGrp = chr;
        app.selEqu = 0;
        app.selUse = 0;
        app.name_menu_input_mode = false;
        app.player_max = (sbyte)this.player_num_get(app);
        if (app.selGrp == -1) {
            sel_ctrl_init(app, 1, app.selEqu, app.player_max);
        }
        TextInput.Mode = app.selGrp == -1 ? 0 : 1;
        this.menu_stat_img_set_flg = 20;
    }

    /// <summary>
    /// Same setup for the menu path, but chr is used directly. The ctrl, draw and ret delegates are
    /// registered with add_menu. Setting name_menu_input_mode makes ctrl0 and ctrl2 name selGrp
    /// instead of show_chr.
    /// </summary>
    private void menu_name_input_init(GameLib app, int chr) {
        app.sftKeyChg = (short)3;

        TextInput.Init(get_chr_name(app, chr));

        app.name_input_end_chk = 0;
        app.selPos = 0;
        app.selGrp = chr;
        app.selEqu = 0;
        app.selUse = 0;
        app.player_max = (sbyte)this.player_num_get(app);
        TextInput.Mode = app.selGrp == -1 ? 0 : 1;
        app.name_menu_input_mode = true;
        this.add_menu(new gameSystem.Delegate(this.menu_name_input_ctrl), new gameSystem.Delegate(this.menu_name_input_draw), new gameSystem.Delegate(this.menu_name_input_ret));
    }

    /// <summary>
    /// input_mode 0 sets cptDrw bit 0x10000. On confirm, ctrl2 tests this bit to finish in place
    /// instead of closing a menu, and ctrl0's cancel clears it.
    /// </summary>
    private void name_input_ctrl(GameLib app, int input_mode) {
        if (input_mode == 0) {
            app.cptDrw |= 65536;
        }
        switch (TextInput.Mode) {
            case 0:
                this.name_input_ctrl0(app, input_mode);
                break;

            case 1:
                this.name_input_ctrl1(app);
                break;

            case 2:
                this.name_input_ctrl2(app);
                break;
        }
    }

    /// <summary>
    /// Same dispatch as name_input_ctrl, but the 0x10000 bit is not set, so a confirm ends through
    /// menu_name_input_ret.
    /// </summary>
    private void menu_name_input_ctrl(GameLib app) {
        switch (TextInput.Mode) {
            case 0:
                this.name_input_ctrl0(app, 0);
                break;

            case 1:
                this.name_input_ctrl1(app);
                break;

            case 2:
                this.name_input_ctrl2(app);
                break;
        }
    }

    private void name_input_draw(GameLib app, int input_mode) {
        switch (TextInput.Mode) {
            case 0:
                this.name_input_draw0(app, input_mode);
                break;

            case 1:
                this.name_input_draw1(app);
                break;

            case 2:
                this.name_input_draw2(app);
                break;
        }
    }

    private void menu_name_input_draw(GameLib app) {
        switch (TextInput.Mode) {
            case 0:
                this.name_input_draw0(app, 0);
                break;

            case 1:
                this.name_input_draw1(app);
                break;

            case 2:
                this.name_input_draw2(app);
                break;
        }
    }

    /// <summary>
    /// Tears down the menu path: TextInput is deleted, then kill_menu runs. ctrl2 also calls this
    /// when the 0x10000 bit is clear.
    /// </summary>
    private void menu_name_input_ret(GameLib app) {
        app.sftKeyChg = (short)3;
        app.sftKeyChg2 = (short)0;
        app.not_flip_cnt = (sbyte)1;
        TextInput.Delete();
        this.kill_menu();
    }

    /// <summary>
    /// Mode 0 lets the player choose whose name to edit. scr_hensu[430 + slot] holds the character
    /// for each slot.
    /// </summary>
    private void name_input_ctrl0(GameLib app, int input_mode) {
        int disp_chr = 0;
        // Fires on release of a key in the 0x7c000 group (507904) while none of the 0x4c9 bits is
        // held. Tapping a different character selects it, with a sound only outside touch mode. In
        // touch mode, or when tapping the character already shown, disp_chr opens the editor at
        // once.
        if (((app.joyCnt & 0x4c9L) == 0L) && ((app.joyOldOffTrg & 0x7c000L) != 0L)) {
            int idx = get_sc_key_idx(app.joyOldOffTrg & 507904L);
            if (app.scr_hensu[430 + idx] != ((int)app.show_chr)) {
                app.show_chr = (sbyte)app.scr_hensu[430 + idx];
                if (this.touch_mode == 0) {
                    this.snd_req_sub(app, 23, 1);
                } else {
                    disp_chr = 1;
                }
            } else {
                disp_chr = 1;
            }
        }
        // Cancel leaves naming: cptDrw bit 0x10000 is cleared (-65537 is its complement) and
        // TextInput is deleted.
        if ((app.joyTrg & 0x100L) != 0L) {
            this.snd_req_sub(app, 24, 1);
            app.scr_hensu[437] = 1;
            app.scr_hensu[438] = 0;
            app.not_flip_cnt = (sbyte)1;
            this.shared_data.key_spr_not_draw = 0;
            app.cptDrw &= -65537;
            TextInput.Delete();
        } else if (((app.joyTrg & 0x400L) != 0L) || (disp_chr == 1)) {
            this.snd_req_sub(app, 24, 1);
            app.selPos = (short)1;
            TextInput.Mode = 1;
            if (app.genFlg == 0 && !app.name_menu_input_mode) {
                TextInput.DefaultText = get_chr_name(app, app.show_chr);
            } else {
                TextInput.DefaultText = get_chr_name(app, app.selGrp);
            }
            app.name_input_end_chk = (sbyte)1;
            this.menu_stat_img_set_flg = 20;
        } else if (app.player_max > 1) {
            app.show_chr = (sbyte)app.scr_hensu[430 + this.sel_ctrl(app)];
        }
    }

    private void name_input_draw0(GameLib app, int input_mode) {
        this.back_mesh_draw(app);
        this.party_stat_draw(app, -1, -1, 0, 0, 0, 1, 0);
        if (japan) {
            this.sel_window_draw(app, 5, 220, this.menu_sel_str_tbl[30], this.menu_sel_ans_str_tbl[30], (short)app.player_max, (short)app.selNum, 0xe, 0);
        } else {
            this.sel_window_draw(app, 5, 220, this.e_menu_sel_str_tbl[30], this.e_menu_sel_ans_str_tbl[30], (short)app.player_max, (short)app.selNum, 14, 0);
        }
    }

    /// <summary>
    /// Mode 1 edits the name. selUse 1 means the unsupported-character warning is up and the text
    /// field is inactive; the first cancel or 0x4000 release closes the warning and reactivates the
    /// field.
    /// </summary>
    private void name_input_ctrl1(GameLib app) {
        bool touched = false;
        int selPos = app.selPos;
        if (((app.joyCnt & 0x4c9L) == 0L) && ((app.joyOldOffTrg & 0xc000L) != 0L)) {
            selPos = get_sc_key_idx(app.joyOldOffTrg & 49152L);
            touched = true;
        }
        // Cancel checks the text first. A valid name moves on to mode 2 (or back to mode 0 when
        // selGrp is -1), and an invalid one raises the warning.
        if ((app.joyTrg & 0x100L) != 0L) {
            this.snd_req_sub(app, 24, 1);
            if (app.selUse == 1) {
                app.selUse = 0;
                TextInput.Active = true;
            } else {
                if (this.CheckString(TextInput.InputText)) {
                    TextInput.Mode = app.selGrp == -1 ? 0 : 2;
                } else {
                    app.selUse = 1;
                    TextInput.Active = false;
                }
            }
        } else if (touched) {
            if ((app.joyOldOffTrg & 0x4000L) != 0L) {
                this.snd_req_sub(app, 24, 1);
                if (app.selUse == 1) {
                    app.selUse = 0;
                    TextInput.Active = true;
                } else {
                    TextInput.OnInputField();
                }
            } else if ((app.joyOldOffTrg & 0x8000L) != 0L) {
                this.snd_req_sub(app, 24, 1);
                TextInput.Mode = 2;
            }
        } else if ((app.joyTrg & 0x400L) != 0L) {
            this.snd_req_sub(app, 24, 1);

            // selPos 0 opens the field. selPos 1 goes to confirm only when CheckString passes;
            // otherwise the press just plays the sound.
            switch (app.selPos) {
                case 0:
                    TextInput.OnInputField();
                    break;

                case 1: {
                        if (this.CheckString(TextInput.InputText)) {
                            TextInput.Mode = 2;
                        }
                        break;
                    }
            }
        } else if (((app.joyTrg & 1L) != 0L) || ((app.joyTrg & 8L) != 0L)) {
            // Toggles between 0 and 1 (1 becomes 0, 0 becomes 1). Closing the field means a cursor
            // move never leaves the keyboard open.
            app.selPos = (app.selPos + 1) > 1 ? (short)0 : (short)1;
            this.snd_req_sub(app, 23, 1);
            TextInput.OffInputField();
        }
    }

    /// <summary>
    /// The frames, bust image and animated sprite are always drawn; the sprite frame cycles with
    /// sysTim % 40. Everything below depends on Mode being 1, so when draw2 reuses this routine
    /// only the frames and sprite appear.
    /// </summary>
    private void name_input_draw1(GameLib app) {
        this.back_mesh_draw(app);
        this.window_draw(app, 0x11e, 0x80, 0x18c, 0x180, 1, 2, 0x64, 100);
        this.window_draw(app, 0x18c, 0xd8, 0xa8, 140, 0x20, 2, 0x64, 100);
        this.menu_bup_draw_sub(app, 400, 220, app.selGrp, 10, 0, 100, 0, -1, 0, 0, 0, 0);
        int pat = this.chr_pat_get(app, 2 + app.selGrp, 3, app.sysTim % 40);
        this.gchr_draw_chr(app, 0, 0x13c, 0x10c, (short)pat, 100, 100, 0, 0);
        if (TextInput.Mode == 1) {
            if ((int)app.selPos == 0 && ((int)app.sys_save[0x1f] != 0)) {
                this.window_draw(app, 0x174, 0x166, 0xda, 0x4a, 0x4000, 2, 0x64, 100);
            }
            this.setFont(0, 30);
            this.__setColor(app, 0xffffff);
            int mult = 100;
            // A valid name shows the prompt and a normal Confirm button; sys_save[0x1f] nonzero
            // turns on the cursor highlight. An invalid name shows the warning instead and halves
            // the button's mult to 50.
            if (CheckString(TextInput.InputText)) {
                if (japan) {
                    this.drawString_sub(app, "名前を入力してください", 480, 140, 1);
                    this.drawString_sub(app, "※最大５文字まで", 480, 0xb0, 1);
                } else {
                    this.drawString_sub(app, "Please enter a name.", 480, 140, 1);
                    this.drawString_sub(app, "※5 characters maximum.", 480, 0xb0, 1);
                }
                this.__setColor(app, 0xffffff);
                if ((int)app.selPos == 1 && ((int)app.sys_save[0x1f] != 0)) {
                    mult = this.icade_col_par_get();
                    this.__setColor(app, 0xffff00);
                }
                this.setFont(0, 30);
                if (japan) {
                    this.menu_button_draw(app, 0x180, 0x1b4, 0, 0, (int)app.selPos != 1 ? 0 : 1, mult, 15, 0, "決\u3000定", 0, 0xffffff);
                } else {
                    this.menu_button_draw(app, 0x180, 0x1b4, 0, 0, (int)app.selPos != 1 ? 0 : 1, mult, 15, 0, "Confirm", 0, 0xffffff);
                }
            } else {
                if (japan) {
                    this.__setColor(app, 0xffff00);
                    this.drawString_sub(app, "対応していない文字が", 480, 0x8d, 1);
                    this.drawString_sub(app, "含まれています", 480, 0xaf, 1);
                    mult /= 2;
                    this.__setColor(app, 0xffffff);
                    this.setFont(0, 30);
                    this.menu_button_draw(app, 0x188, 0x1b4, 0, 0, (int)app.selPos != 1 ? 0 : 1, mult, 0, 0, "決\u3000定", 0, 0xffffff);
                } else {
                    this.__setColor(app, 0xffff00);
                    this.drawString_sub(app, "Uses unsupported characters.", 480, 0x8d, 1);
                    this.drawString_sub(app, string.Empty, 480, 0xaf, 1);
                    mult /= 2;
                    this.__setColor(app, 0xffffff);
                    this.setFont(0, 30);
                    this.menu_button_draw(app, 0x188, 0x1b4, 0, 0, (int)app.selPos != 1 ? 0 : 1, mult, 0, 0, "Confirm", 0, 0xffffff);
                }
            }
            // The modal warning is drawn over a fresh background mesh. Its arrow steps through
            // five patterns every 4 ticks: sysTim 13 gives 0x175 + 3.
            if ((int)app.selUse == 1) {
                this.back_mesh_draw(app);
                this.window_draw(app, 0, 0xcd, 960, 0xd8, 1, 0, 0x64, 100);
                this.__setColor(app, 0xffff00);
                if (japan) {
                    this.drawString_sub(app, "対応していない文字が", 480, 0x122, 5);
                    this.drawString_sub(app, "含まれています", 480, 0x144, 5);
                } else {
                    this.drawString_sub(app, "Uses unsupported characters.", 480, 0x122, 5);
                    this.drawString_sub(app, string.Empty, 480, 0x144, 5);
                }
                this.draw_ptn(app, 0xb1, 860, 0x175 + ((app.sysTim / 4) % 5));
                this.sys_key_req(14, -this.screen_ofx, -this.screen_ofy, this.screen_width, this.screen_height, 1, 2);
            }
            this.req_flush(1);
            this.g2d_req_init(this.layer_zoom[this.cam_layer]);
            this.req_flush(1);
            this.g2d_req_init(this.layer_zoom[this.cam_layer]);
            // Runs once per TextInput setup: its root Canvas gets the game camera and every child
            // object moves to cam_layer, so the input UI renders in that camera's layer. InitFlag
            // stops this from repeating.
            if (!TextInput.InitFlag) {
                Camera component = this.gcam.GetComponent<Camera>();
                TextInput.Object.transform.root.GetComponent<Canvas>().worldCamera = component;
                foreach (Transform transform in TextInput.Object.transform.root.GetComponentsInChildren<Transform>()) {
                    transform.gameObject.layer = this.cam_layer;
                }
                TextInput.InitFlag = true;
            }
        }
    }

    /// <summary>
    /// Mode 2 confirms the name. A released 0x4000 key or cancel goes back to editing. A released
    /// 0x8000 key, or OK with selPos 1, commits the name.
    /// </summary>
    private void name_input_ctrl2(GameLib app) {
        bool touched = false;
        int selPos = app.selPos;
        bool decided = false;
        if (((app.joyCnt & 0x4c9L) == 0L) && ((app.joyOldOffTrg & 0xc000L) != 0L)) {
            selPos = get_sc_key_idx(app.joyOldOffTrg & 49152L);
            touched = true;
        }
        if (touched) {
            if ((app.joyOldOffTrg & 0x4000L) != 0L) {
                this.snd_req_sub(app, 24, 1);
                TextInput.Mode = 1;
                app.selPos = (short)1;
            } else if ((app.joyOldOffTrg & 0x8000L) != 0L) {
                this.snd_req_sub(app, 24, 1);
                decided = true;
            }
        } else if ((app.joyTrg & 0x100L) != 0L) {
            this.snd_req_sub(app, 24, 1);
            TextInput.Mode = 1;
        } else if ((app.joyTrg & 0x400L) != 0L) {
            this.snd_req_sub(app, 24, 1);
            switch (app.selPos) {
                case 1: {
                        decided = true;
                        break;
                    }

                case 0: {
                        TextInput.Mode = 1;
                        break;
                    }
            }
        } else if (((app.joyTrg & 0x80L) != 0L) || ((app.joyTrg & 0x40L) != 0L)) {
            // Left/right toggles between Cancel (0) and Confirm (1), matching the order of the two
            // buttons draw2 lays out.
            app.selPos = (app.selPos + 1) > 1 ? (short)0 : (short)1;
            this.snd_req_sub(app, 23, 1);
        }
        // With a real character group, the name is stored on show_chr, or on selGrp for the menu
        // path and nonzero genFlg, then naming ends. XOR clears 0x10000 here because the branch
        // runs only when that bit is set. With selGrp -1 the name goes to show_chr and control
        // returns to mode 0 so another character can be chosen, and TextInput stays alive.
        if (decided) {
            if (app.selGrp != -1) {
                app.name_input_end_chk = (sbyte)1;
                if (app.genFlg == 0 && !app.name_menu_input_mode) {
                    this.name_data_set(app, TextInput.InputText, (int)app.show_chr);
                    this.name_str_set(app, app.show_chr);
                } else {
                    this.name_data_set(app, TextInput.InputText, app.selGrp);
                    this.name_str_set(app, app.selGrp);
                }
                app.not_flip_cnt = 1;
                if ((app.cptDrw & 0x10000) != 0) {
                    app.scr_hensu[437] = 1;
                    app.scr_hensu[438] = 0;
                    this.shared_data.key_spr_not_draw = 0;
                    TextInput.Delete();
                    app.sftKeyChg = 0;
                    app.cptDrw ^= 0x10000;
                } else {
                    this.menu_name_input_ret(app);
                }
            } else {
                this.name_data_set(app, TextInput.InputText, (int)app.show_chr);
                this.name_str_set(app, app.show_chr);
                TextInput.Mode = 0;
            }
        }
    }

    /// <summary>
    /// Buttons sit at x 0x124 + i * 0xc0, so Cancel is at 292 and Confirm at 484. They get key ids
    /// 14 and 15, and the one at selPos is drawn selected.
    /// </summary>
    private void name_input_draw2(GameLib app) {
        this.name_input_draw1(app);
        this.setFont(0, 30);
        this.__setColor(app, 0xffffff);
        if (japan) {
            this.drawString_sub(app, "この名前に決定しますか？", 480, 140, 1);
        } else {
            this.drawString_sub(app, "Use this name?", 480, 140, 1);
        }

        string[] strArray = new string[] { "キャンセル", "決\u3000定" };
        string[] strArray2 = new string[] { "Cancel", "Confirm" };
        for (int i = 0; i < 2; i++) {
            int mult = 100;
            this.__setColor(app, 0xffffff);
            if ((i == ((int)app.selPos) && ((int)app.sys_save[0x1f] != 0))) {
                mult = this.icade_col_par_get();
                this.__setColor(app, 0xffff00);
            }
            this.setFont(0, 30);
            if (japan) {
                this.menu_button_draw(app, 0x124 + (i * 0xc0), 0x1b4, 0, 0, (int)app.selPos != i ? 0 : 1, mult, 14 + i, 0, strArray[i], 0, 0xffffff);
            } else {
                this.menu_button_draw(app, 0x124 + (i * 0xc0), 0x1b4, 0, 0, (int)app.selPos != i ? 0 : 1, mult, 14 + i, 0, strArray2[i], 0, 0xffffff);
            }
        }
        this.req_flush(1);
        this.g2d_req_init(this.layer_zoom[this.cam_layer]);
        this.req_flush(1);
        this.g2d_req_init(this.layer_zoom[this.cam_layer]);
    }

    /// <summary>
    /// Four slots in a 2x2 grid. Slot i sits at x = 0x68 + (i % 2) * 0x184 and y = 0x70 + (i / 2) *
    /// 0x108 - 100, so slot 3 lands at (492, 276). Each slot is highlighted when sys_save[0x1f] is
    /// nonzero and hard_key_now equals 4 + i.
    /// </summary>
    private void takara_draw(GameLib app) {
        this.window_draw(app, 0, 0, 960, 640, 1, 0, 100, 100);
        for (int i = 0; i < 4; i++) {
            int dst_x = 0x68 + ((i % 2) * 0x184);
            int dst_y = 0x70 + (((i / 2) * 0x108) - 100);
            this.window_draw(app, dst_x, dst_y, 0x16c, 0xfc, 1, 0, 100, 100);
            int hilite = 0;
            int win_tmap_tbl_idx = 1;
            this.__setColor(app, 0xffffff);
            if ((((int)app.sys_save[0x1f]) != 0) && (app.hard_key_now == (4 + i))) {
                hilite |= 0x4000;
                this.__setColor(app, 0xffff00);
            }
            // sys_save[0x81 + i] zero draws the timer layout. Any other value draws the unlock
            // layout with a fixed 100 price.
            if (((int)app.sys_save[0x81 + i]) == 0) {
                this.window_draw(app, dst_x + 8, dst_y + 12, 0xec, 0x30, 0x20, 0, 100, 100);
                this.window_draw(app, dst_x + 0xf8, dst_y + 12, 0x6c, 0x30, 1, 0, 100, 100);
                // scr_hensu[0xe70 + i] above zero means the slot is filled. The value minus one
                // picks the image, and the value itself sets the star count. The action button
                // gets key id 18 + i unless a sub-menu or dialog is open, in which case it gets 0.
                if (app.scr_hensu[0xe70 + i] > 0) {
                    int hours = this.ueki_time_get(app, i, 0);
                    int mins = this.ueki_time_get(app, i, 1);
                    int secs = this.ueki_time_get(app, i, 2);
                    this.draw_win_cur_area(app, dst_x + 0x34, dst_y + 0xbc, 0x108, 0x38, 4 | hilite, 100, 100, ((((int)app.selSubMnu) != 0) || (app.dialogFlg != 0)) ? 0 : (18 + i));
                    if (((hours != 0) || (mins != 0)) || (secs != 0)) {
                        this.draw_ptn_sub(app, 0xf5 + (app.scr_hensu[0xe70 + i] - 1), dst_x + 0x7d, dst_y + 0x4b, 150, 150, 0);
                        // The open-now price is the hour count rounded up by any leftover minutes
                        // or seconds: 2:00:05 costs 3, while 2:00:00 costs 2.
                        int cost = hours;
                        if ((mins != 0) || (secs != 0)) {
                            cost++;
                        }
                        if (japan) {
                            this.drawString_sub(app, "すぐに開ける", (dst_x + 0x34) + 0x65, (dst_y + 0xbc) + 12, win_tmap_tbl_idx);
                        } else {
                            this.drawString_sub(app, "Open Now", (dst_x + 0x34) + 0x65, (dst_y + 0xbc) + 12, win_tmap_tbl_idx);
                        }
                        this.draw_ptn(app, 0x77, (dst_x + 0x34) + 0xca, (dst_y + 0xbc) + 12);
                        this.draw_kazu_img(app, (long)cost, 1, (dst_x + 0x34) + 0xec, (dst_y + 0xbc) + 20, 0, 1, 0);
                    } else {
                        // When all three time parts are zero, the ready image (0x138 range) and
                        // the obtain label replace the price.
                        this.draw_ptn_sub(app, 0x138 + (app.scr_hensu[0xe70 + i] - 1), dst_x + 0x7d, (dst_y + 0x4b) - 10, 150, 150, 0);
                        if (japan) {
                            this.drawString_sub(app, "中身を取得する", (dst_x + 0x34) + 0x84, (dst_y + 0xbc) + 12, win_tmap_tbl_idx);
                        } else {
                            this.drawString_sub(app, "Obtain Contents", (dst_x + 0x34) + 0x84, (dst_y + 0xbc) + 12, win_tmap_tbl_idx);
                        }
                    }
                    this.draw_star_ptn(app, dst_x + 0xb6, dst_y + 0xa4, (int)((uint)app.scr_hensu[0xe70 + i]), 4, 1);
                    this.draw_kazu_img(app, (long)this.ueki_time_get(app, i, 0), 1, (dst_x + 0xf9) + 4, (dst_y + 12) + 0xe, 0, 1, 0);
                    this.draw_ptn(app, 11, (dst_x + 0xf9) + 0x12, (dst_y + 12) + 0xe);
                    this.draw_kazu_img(app, (long)this.ueki_time_get(app, i, 1), 2, (dst_x + 0xf9) + 0x3c, (dst_y + 12) + 0xe, 0, 1, 0);
                    this.draw_ptn(app, 11, (dst_x + 0xf9) + 0x4a, (dst_y + 12) + 0xe);
                    this.draw_kazu_img(app, (long)this.ueki_time_get(app, i, 2), 2, (dst_x + 0xf9) + 0x58, (dst_y + 12) + 0xe, 0, 1, 0);
                } else {
                    // An empty slot shows a zeroed clock and a plain button with no key id.
                    this.draw_kazu_img(app, 0L, 1, (dst_x + 0xf9) + 5, (dst_y + 12) + 0xe, 0, 1, 0);
                    this.draw_ptn(app, 11, (dst_x + 0xf9) + 0x13, (dst_y + 12) + 0xe);
                    this.draw_kazu_img(app, 0L, 2, (dst_x + 0xf9) + 0x3d, (dst_y + 12) + 0xe, 0, 1, 0);
                    this.draw_ptn(app, 11, (dst_x + 0xf9) + 0x4b, (dst_y + 12) + 0xe);
                    this.draw_kazu_img(app, 0L, 2, (dst_x + 0xf9) + 0x59, (dst_y + 12) + 0xe, 0, 1, 0);
                    this.window_draw(app, dst_x + 0x34, dst_y + 0xbc, 0x108, 0x38, 1 | hilite, 0, 100, 100);
                    if (japan) {
                        this.drawString_sub(app, "空き", (dst_x + 0x34) + 0x84, (dst_y + 0xbc) + 12, win_tmap_tbl_idx);
                    } else {
                        this.drawString_sub(app, "Empty", (dst_x + 0x34) + 0x84, (dst_y + 0xbc) + 12, win_tmap_tbl_idx);
                    }
                }
                this.__setColor(app, 0xffffff);
                if (japan) {
                    this.drawString_sub(app, "開封までの時間", dst_x + 8 + 0x76, (dst_y + 12) + 8, 1);
                } else {
                    this.drawString_sub(app, "Time to Open: ", dst_x + 8 + 0x76, (dst_y + 12) + 8, 1);
                }
            } else {
                this.window_draw(app, dst_x + 0x2c, dst_y + 12, 0x114, 0x30, 0x20, 0, 100, 100);
                this.draw_ptn(app, 14, dst_x + 0x9a, (dst_y + 0x50) + 0xd);
                this.__setColor(app, 0xffffff);
                if (japan) {
                    this.drawString_sub(app, "エリアを解放する", dst_x + 0x2c + 0x8a, (dst_y + 12) + 8, 1);
                } else {
                    this.drawString_sub(app, "Unlock Area", dst_x + 0x2c + 0x8a, (dst_y + 12) + 8, 1);
                }
                this.draw_win_cur_area(app, dst_x + 0x34, dst_y + 0xbc, 0x108, 0x38, 4 | hilite, 100, 100, ((((int)app.selSubMnu) != 0) || (app.dialogFlg != 0)) ? 0 : (18 + i));
                this.draw_ptn(app, 0xc0, (dst_x + 0x34) + 0x54, (dst_y + 0xbc) + 14);
                this.draw_kazu_img(app, 100L, 1, (dst_x + 0x34) + 0x9c, (dst_y + 0xbc) + 20, 0, 1, 0);
            }
        }
        // Two counters sit along the bottom: the held count of item 0xf3 and the value from
        // kakin_dat_get.
        int win_x = 0x100;
        int win_y = 0x22a;
        this.window_draw(app, win_x, win_y, 0xcc, 60, 1, 2, 100, 100);
        this.draw_ptn(app, 0x77, win_x + 18, win_y + 14);
        this.draw_kazu_img(app, this.get_have_item_num(app, 0xf3, 0), 1, win_x + 0x98, win_y + 20, 0, 1, 1);
        win_x = 0x1f4;
        win_y = 0x22a;
        this.window_draw(app, win_x, win_y, 0xcc, 60, 1, 2, 100, 100);
        this.draw_ptn(app, 0xc0, win_x + 18, win_y + 0x10);
        this.draw_kazu_img(app, this.kakin_dat_get(app), 1, win_x + 0x98, win_y + 20, 0, 0, 0);
        // selSubMnu picks an overlay. 1 is a two-answer question from table 0x35. 2 fills
        // ticket_num_keep into the first line of table 0x34. 3 is a one-line dialog when
        // sys_msg[1] is empty, otherwise a two-line one.
        if (((int)app.selSubMnu) == 1) {
            if (japan) {
                this.sel_window_draw(app, 5, 220, this.menu_sel_str_tbl[0x35], this.menu_sel_ans_str_tbl[0x35], 2, (short)app.selAsk, 14, 0);
            } else {
                this.sel_window_draw(app, 5, 220, this.e_menu_sel_str_tbl[0x35], this.e_menu_sel_ans_str_tbl[0x35], 2, (short)app.selAsk, 14, 0);
            }
        } else if (((int)app.selSubMnu) == 2) {
            string[] strArray;
            if (japan) {
                strArray = new string[] { string.Format(this.menu_sel_str_tbl[0x34][0], (int)app.ticket_num_keep), this.menu_sel_str_tbl[0x34][1] };
                this.sel_window_draw(app, 5, 220, strArray, this.menu_sel_ans_str_tbl[0x34], 2, (short)app.selAsk, 14, 0);
            } else {
                strArray = new string[] { string.Format(this.e_menu_sel_str_tbl[0x34][0], (int)app.ticket_num_keep), this.e_menu_sel_str_tbl[0x34][1] };
                this.sel_window_draw(app, 5, 220, strArray, this.e_menu_sel_ans_str_tbl[0x34], 2, (short)app.selAsk, 14, 0);
            }
        } else if (((int)app.selSubMnu) == 3) {
            if (app.sys_msg[1] == string.Empty) {
                this.dialog_style_msg_draw(app, app.sys_msg[0], 14);
            } else {
                this.dialog_style_msg_draw2(app, app.sys_msg[0], app.sys_msg[1], 14);
            }
        }
        this.draw_2d_req_draw_sub(app, 2, 0);
        this.menu_chart_draw(app);
    }
}

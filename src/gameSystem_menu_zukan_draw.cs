/*
 * Draws one frame of a two-mode browser screen: a scrolling list on the left and a detail panel
 * for the row under the cursor on the right, with app.otomon_zukan_flg choosing between the mode
 * that uses otomon_para_get and scr_hensu and the mode that uses monster_dat_tbl row 0. The frame
 * is built in a fixed order: background windows, a preview picture or loading text, the detail
 * panel (full values when the entry's flag bit is set, placeholders otherwise), then, when selUse
 * is 0, the buttons, list, scroll bar and drag area, and last any selection dialog, so the dialog
 * is drawn over everything else. All inputs come from fields of app and tables on this class. The
 * values it writes back are app.itemIdxSta, passed by ref to item_list_draw, and the drag area,
 * which is set through drag_area_set or cleared through drag_area_reset.
 */
using System;

public partial class gameSystem {
    /// <summary>
    /// Called once per frame. The method keeps no state of its own between calls, so what appears
    /// on screen depends only on the app fields at the moment of the call.
    /// </summary>
    void menu_zukan_draw(GameLib app){
		// While zukan_jump_flg is nonzero, world_map_show replaces the whole screen and the method
		// returns at once. In that frame nothing below runs, so the drag area is neither set nor
		// reset.
		if(app.zukan_jump_flg != 0){
			this.world_map_show(app);
			return;
		}
		
		int num;
		int tairyou;
		int base_x;
		int base_y;
		int mon_ex_get;
		int mon_gold_get;
		int i_size;
		long mon_hp_max;
		
		// Stays -1 when no comparison entry applies. That is the case in the non-otomon mode, and
		// in otomon mode when otomon_zukan_all_flg is set and otomon_labo_flg is not. Later tests
		// read -1 as meaning no comparison column and no side window.
		int otomon_idx = -1;
		
		int i_num;
		
		// The cursor row's value drives almost every branch. 9999 is kept out of every detail and
		// preview branch. -1 reaches only the placeholder panel. Values below -1 get neither the
		// preview nor any detail text.
		i_num = app.have_item_list[app.itemIdx];
		
		// The full-screen window is drawn first so that the later windows, pictures and text are
		// layered on top of it.
		this.window_draw(app, 0, 0, 960, 640, 1, 0, 100, 100);
		if(app.otomon_zukan_flg){
			// In otomon mode, values of 300 and above are reduced by 300 so that they index the
			// same parameter tables; for example, 305 becomes 5. 9999 is excluded so its special
			// handling below still applies. Only the local copy changes: later checks on
			// app.have_item_list still see 305, which is how the Skill button knows to dim.
			if (i_num != 9999 && i_num >= 300) {
                i_num = i_num - 300;
            }
			if (app.otomon_labo_flg) {
                // With otomon_labo_flg set, the comparison entry comes from one scr_hensu slot per
                // selCurPos, starting at 3483.
                otomon_idx = app.scr_hensu[3483 + app.selCurPos];
            }
            else {
                if (!app.otomon_zukan_all_flg) {
                    // Nine slots per selCurPos, arranged as groups of three. The index is 4365 +
                    // selCurPos*9 + scr_hensu[1211 + selPos/3]*3 + selPos%3. For example,
                    // selCurPos 1, selPos 4 and scr_hensu[1212] = 2 give 4365 + 9 + 6 + 1 = 4381.
                    otomon_idx = app.scr_hensu[(4365 + (app.selCurPos * 9)) + (app.scr_hensu[(1211 + (app.selPos / 3))] * 3) + (app.selPos % 3)];
                }
            }
			// The wide left window is drawn only when no comparison is shown. When a comparison is
			// shown, the known-entry branch draws a narrower window of its own in that place.
			if ((app.selUse == 0) || (otomon_idx == -1)) {
                this.window_draw(app, KEY_DIR_2, KEY_DIR_22, 440, 496, 1, 0, 100, 100);
            }
            this.window_draw(app, 520, KEY_DIR_22, 424, 496, 1, 0, 100, 100);
            this.window_draw(app, 544, KEY_DIR_SHARP, 168, 140, KEY_DIR_18, 0, 100, 100);
		} else {
			// The non-otomon layout uses a large backing window plus three windows: the list, the
			// detail panel at x 508, and a smaller box at x 536.
			this.window_draw(app, KEY_DIR_6, 10, 920, 620, KEY_DIR_18, 0, 100, 100);
			this.window_draw(app, KEY_DIR_2, KEY_DIR_22, 440, 496, 1, 0, 100, 100);
			this.window_draw(app, 508, KEY_DIR_22, 436, 500, 1, 0, 100, 100);
			this.window_draw(app, 536, KEY_DIR_ANA_ALL3, 380, 232, 1, 0, 100, 100);
		}
		
		// The preview is drawn only for a real entry. Both -1 and 9999 skip it, which leaves that
		// area empty.
		if ((i_num > -1) && (i_num != 9999)) {
            // While app.genCnt is nonzero, a loading message replaces the preview. The detail text
            // below is still drawn in that frame.
            if (app.genCnt == 0) {
                if (!app.otomon_zukan_flg) {
					// The 3D path opens a full-screen draw region and sets the camera. The
					// orthographic size is 3 plus screen_ofy/100, so a screen_ofy of 50 gives 3.5.
					// The model is requested only when cobj_data_obj[8] is not null, but
					// draw3d_end is always called to close the region that draw3d_start opened.
					draw3d_start(0, 0, 960, 640);
                    draw3d_camera2(_cam, _rot, app._up, field_of_view);
                    gcam.GetComponent<UnityEngine.Camera>().orthographicSize = 3.0f + (screen_ofy / 100.0f);
					if(GSYS.cobj_data_obj[8] != null){
						g3d_req(GSYS.cobj_data_obj[8]);
					}
                    draw3d_end();
                } else if (i_num >= 99) {
                    if (otomon_idx != app.have_item_list[app.itemIdx]) {
                        this.menu_bup_draw(app, 548, KEY_DIR_ANA_ALL3, 5, 0, 0, 100);
                    } else {
                        this.menu_bup_draw(app, 548, KEY_DIR_ANA_ALL3, 6, 0, 0, 100);
                    }
                } else {
                    // Below 99, the sprite index comes from otomon_para_get with KEY_DIR_8. The
                    // frame index is taken from sysTim % KEY_DIR_26, so the animation cycles with
                    // the system timer.
                    num = this.otomon_para_get(app, i_num, KEY_DIR_8, -1);
                    tairyou = this.chr_pat_get(app, num, 3, app.sysTim % KEY_DIR_26);
                    this.gchr_draw_chr(app, chr_ptn_idx_tbl[num][1], 598, 100, (short) tairyou, 100, 100, 0, 0);
                }
            } else {
                // In otomon mode the loading text uses font size KEY_DIR_10 and then switches back
                // to KEY_DIR_16, so the detail text drawn afterwards keeps the larger size.
                __setColor(app, 0xffffff);
                if (japan) {
                    if (!app.otomon_zukan_flg) {
                        this.drawStringCenter("Now Loading", 726, 156);
                    } else {
                        this.setFont(0, KEY_DIR_10);
                        this.drawStringCenter("Now Loading", 628, 108);
                        this.setFont(0, KEY_DIR_16);
                    }
                } else if (!app.otomon_zukan_flg) {
                    drawStringCenter("Loading...", 726, 156);
                } else {
                    this.setFont(0, KEY_DIR_10);
                    this.drawStringCenter("Loading...", 628, 108);
                    this.setFont(0, KEY_DIR_16);
                }
            }
        }
		
		// base_x and base_y anchor every detail-panel coordinate below. Only x differs between the
		// modes (520 against 508), matching the detail windows drawn above.
		if (app.otomon_zukan_flg) {
            base_x = 520;
            base_y = KEY_DIR_22;
        } else {
            base_x = 508;
            base_y = KEY_DIR_22;
        }
		
		__setColor(app, 0xffffff);
        setShadowColor(app, 0);
		// Decides whether full details or placeholders are shown. The non-otomon mode tests bit
		// i_num << 1 through byte_bit_get on scr_flg from 1441. Otomon mode tests bit i_num + 1
		// through sint_bit_get on scr_hensu from 3751. For i_num 5 those are bits 10 and 6.
		bool known = (i_num > -1) && (i_num != 9999) &&
			((!app.otomon_zukan_flg && (this.byte_bit_get(app, app.scr_flg, 1441, 90, i_num << 1) != 0)) ||
			(app.otomon_zukan_flg && (this.sint_bit_get(app, app.scr_hensu, 3751, 8, i_num + 1) != 0)));
		if (known) {
			if(app.otomon_zukan_flg){
				int col;
				int col_max = 1;
				int ofs_x;
				int stat_up;
				// The Japanese and English arrays are parallel, so the same otomon_para_get result
				// selects the matching label in either language.
				string[] tribes = {"コモン", "オーガ", "エルフ", "アニマ", "天の民", "魔族", "？？？"};
				String[] e_tribes = {"Human", "Ogre", "Elf", "Anima", "Itherian", "Monster", "???"};
				string[] genders = {"男", "女", "？"};
				String[] e_genders = {"Male", "Female", "?"};
				// Comparison mode is used while a selection is open and a comparison entry exists.
				// It draws the comparison entry's window and picture on the left, then sets
				// col_max to 2 so the stat loop below runs a second time for it.
				if((app.selUse != 0) && (otomon_idx != -1)){
					this.window_draw(app, KEY_DIR_2, KEY_DIR_22, 424, 496, 1, 0, 100, 100);
                    this.window_draw(app, KEY_DIR_26, KEY_DIR_SHARP, 168, 140, KEY_DIR_18, 0, 100, 100);

					// The comparison entry uses the same rule as the main preview: 99 and above
					// gets a bust picture, anything lower gets an animated sprite from
					// chr_ptn_idx_tbl.
					if (otomon_idx >= 99) {
                        this.menu_bup_draw(app, KEY_DIR_30, KEY_DIR_ANA_ALL3, 6, 0, 0, 100);
                    } else {
                        num = this.otomon_para_get(app, otomon_idx, KEY_DIR_8, -1);
                        tairyou = this.chr_pat_get(app, num, 3, app.sysTim % KEY_DIR_26);
                        this.gchr_draw_chr(app, chr_ptn_idx_tbl[num][1], 94, 100, (short) tairyou, 100, 100, 0, 0);
                    }
                    __setColor(app, 0xffffff);
                    this._fillRect(KEY_DIR_ANA_ALL3, 400, 356, 4);
					// Two arrows are drawn when nakama_kumiai_set_chk returns 0, labo mode is off
					// and nakama_slot_set_chk finds the entry for selCurPos. Otherwise one arrow
					// is drawn at a different height. The x position steps through 0..3 pixels,
					// advancing every 4 ticks of sysTim, so the arrows sway.
					if ((this.nakama_kumiai_set_chk(app, i_num) == 0) && !app.otomon_labo_flg && (this.nakama_slot_set_chk(app, i_num, app.selCurPos) != 0)) {
                        this.draw_ptn(app, KEY_DIR_9, 464 - app.sysTim / 4 % 4, 215);
                        this.draw_ptn(app, KEY_DIR_8, 464 + app.sysTim / 4 % 4, 265);
                    } else {
                        this.draw_ptn(app, KEY_DIR_8, 464 - app.sysTim / 4 % 4, 262);
                    }
					col_max = 2;
				}
				// Column 0 always shows i_num at the panel anchor. Column 1 shows otomon_idx
				// shifted 504 pixels left, so with base_x 520 it starts at x 16, inside the left
				// window.
				for(col = 0; col < col_max; ++col){
					ofs_x = col * -504;
					if (col == 0) {
                        num = i_num;
                    } else {
                        num = otomon_idx;
                    }
					__setColor(app, 0xffffff);
                    this.setFont(0, KEY_DIR_16);

					if (japan) {
                        // The level shown is scr_hensu[3759 + num] + 1, so a stored 0 displays as
                        // 1. Both languages draw the same number and differ only in the label.
                        this.drawString_sub(app, "LV", base_x + 268 + ofs_x - KEY_DIR_10, base_y + 14, 1);
                        this.draw_kazu_img(app, app.scr_hensu[3759 + num] + 1, 1, base_x + 362 + ofs_x - KEY_DIR_10, base_y + KEY_DIR_6, 0, 1, 0);
                    }
                    else {
                        this.drawString_sub(app, "Lv: ", base_x + 268 + ofs_x - KEY_DIR_10, base_y + 14, 1);
                        this.draw_kazu_img(app, app.scr_hensu[3759 + num] + 1, 1, base_x + 362 + ofs_x - KEY_DIR_10, base_y + KEY_DIR_6, 0, 1, 0);
                    }
					// A nonzero extra value is drawn beside the stat after pattern 10, in colour
					// 0xff00. A zero value draws nothing, which leaves the plain stat on its own.
					stat_up = app.scr_hensu[4567 + num];
                    if (stat_up != 0) {
                        this.draw_ptn_sub_rgb(app, 10, base_x + 362 + ofs_x - KEY_DIR_10 + 14, base_y + KEY_DIR_6, 100, 100, 100, 0xff00);
                        this.draw_kazu_img_sub(app, stat_up, 1, base_x + 362 + ofs_x - KEY_DIR_10 + KEY_DIR_MAX, base_y + KEY_DIR_6, 100, 100, 8, 1, 0, 0, 0);
                    }
					if (japan) {
                        this.drawString_sub(app, "腕力", base_x + 268 + ofs_x - KEY_DIR_10, base_y + 14 + KEY_DIR_24, 1);
                    } else {
                        this.drawString_sub(app, "Power: ", base_x + 268 + ofs_x - KEY_DIR_10, base_y + 14 + KEY_DIR_24, 1);
                    }
                    this.draw_kazu_img(app, this.otomon_para_get(app, num, KEY_DIR_3, -1), 1, base_x + 362 + ofs_x - KEY_DIR_10, base_y + KEY_DIR_6 + KEY_DIR_24, 0, 1, 0);
                    // otomon_para_get is called twice per stat: with last argument -1 for the
                    // value shown, and with 1 for the extra value. The extra value is drawn only
                    // when it is nonzero.
                    stat_up = this.otomon_para_get(app, num, KEY_DIR_3, 1);
                    if (stat_up != 0) {
                        this.draw_ptn_sub_rgb(app, 10, base_x + 362 + ofs_x - KEY_DIR_10 + 14, base_y + KEY_DIR_6 + KEY_DIR_24, 100, 100, 100, 0xff00);
                        this.draw_kazu_img_sub(app, stat_up, 1, base_x + 362 + ofs_x - KEY_DIR_10 + KEY_DIR_MAX, base_y + KEY_DIR_6 + KEY_DIR_24, 100, 100, 8, 1, 0, 0, 0);
                    }
					if (japan) {
                        this.drawString_sub(app, "魔力", base_x + 268 + ofs_x - KEY_DIR_10, base_y + 14 + 76, 1);
                    } else {
                        this.drawString_sub(app, "Magic: ", base_x + 268 + ofs_x - KEY_DIR_10, base_y + 14 + 76, 1);
                    }

					this.draw_kazu_img(app, this.otomon_para_get(app, num, KEY_DIR_5, -1), 1, base_x + 362 + ofs_x - KEY_DIR_10, base_y + KEY_DIR_6 + 76, 0, 1, 0);
                    stat_up = this.otomon_para_get(app, num, KEY_DIR_5, 1);
                    if (stat_up != 0) {
                        this.draw_ptn_sub_rgb(app, 10, base_x + 362 + ofs_x - KEY_DIR_10 + 14, base_y + KEY_DIR_6 + 76, 100, 100, 100, 0xff00);
                        this.draw_kazu_img_sub(app, stat_up, 1, base_x + 362 + ofs_x - KEY_DIR_10 + KEY_DIR_MAX, base_y + KEY_DIR_6 + 76, 100, 100, 8, 1, 0, 0, 0);
                    }

					this.drawString_sub(app, "Next FP", base_x + 268 + ofs_x, base_y + 14 + 114, 1);
					// Next FP shows scr_hensu[4459 + num] while the displayed level is below 99.
					// At 99 a dash is drawn instead, so a stored level of 98, which displays as
					// 99, shows the dash.
					if ((app.scr_hensu[3759 + num] + 1) < 99) {
                        this.draw_kazu_img(app, app.scr_hensu[4459 + num], 1, base_x + 362 + KEY_DIR_SC_UP + ofs_x, base_y + KEY_DIR_6 + 114, 0, 1, 0);
                    } else {
                        this.minus_draw_img(app, base_x + 362 + KEY_DIR_SC_UP + ofs_x, base_y + KEY_DIR_6 + 114, 3, 0, 14);
                    }
					if (japan) {
                        // Sort type 1 with num below 100 shows the tribe line. Any other sort
                        // type, or num of 100 and above, shows the job line. The gender comes from
                        // parameter 0 in both cases.
                        if ((app.otomon_zukan_sort_type != 1) || (num >= 100)) {
                            this.drawString("職業:" + nakama_job_name[this.otomon_para_get(app, num, 14, -1)] + "(" + genders[this.otomon_para_get(app, num, 0, -1)] + ")", base_x + KEY_DIR_18 + ofs_x, base_y + 180);
                        } else {
                            this.drawString("種族:" + tribes[this.otomon_para_get(app, num, KEY_DIR_6, -1)] + "(" + genders[this.otomon_para_get(app, num, 0, -1)] + ")", base_x + KEY_DIR_18 + ofs_x, base_y + 180);
                        }
                        // otomon_memo2 holds two traits per entry, side by side: entry 7 uses
                        // indices 14 and 15.
                        this.drawString("特徴１:" + otomon_memo2[num * 2], base_x + KEY_DIR_18 + ofs_x, base_y + 180 + KEY_DIR_24);
                        this.drawString("特徴２:" + otomon_memo2[(num * 2) + 1], base_x + KEY_DIR_18 + ofs_x, base_y + 180 + 76);
                        this.drawString("[配置効果]", base_x + KEY_DIR_18 + ofs_x, base_y + 374);
					} else {
                        if ((app.otomon_zukan_sort_type != 1) || (num >= 100)) {
                            this.drawString("Job: " + e_nakama_job_name[this.otomon_para_get(app, num, 14, -1)] + "(" + e_genders[this.otomon_para_get(app, num, 0, -1)] + ")", base_x + KEY_DIR_18 + ofs_x, base_y + 180);
                        } else {
                            this.drawString("Tribe: " + e_tribes[this.otomon_para_get(app, num, KEY_DIR_6, -1)] + "(" + e_genders[this.otomon_para_get(app, num, 0, -1)] + ")", base_x + KEY_DIR_18 + ofs_x, base_y + 180);
                        }
                        this.drawString("Trait 1: " + e_otomon_memo2[num * 2], base_x + KEY_DIR_18 + ofs_x, base_y + 180 + KEY_DIR_24);
                        this.drawString("Trait 2: " + e_otomon_memo2[(num * 2) + 1], base_x + KEY_DIR_18 + ofs_x, base_y + 180 + 76);
                        this.drawString("Team Effects:", base_x + KEY_DIR_18 + ofs_x, base_y + 374);
					}

					// The stat grid uses two columns 180 pixels apart. HP sits alone in the right
					// column, STR and INT are on the left, VIT and SPD are on the right, and the
					// second row is KEY_DIR_26 lower. Each value is drawn 14 pixels left of a
					// KEY_DIR_SC_DN pattern.
					this.drawString_sub(app, "HP", base_x + 70 + 180 + ofs_x, base_y + 374, 1);
                    this.draw_ptn(app, KEY_DIR_SC_DN, base_x + 154 + 180 + ofs_x, base_y + 380);
                    this.draw_kazu_img_fugou(app, this.otomon_para_get(app, num, 1, -1), 1, base_x + 154 + 180 - 14 + ofs_x, base_y + 380, 0, 1);
                    stat_up = this.otomon_para_get(app, num, 1, 1);
                    if (stat_up != 0) {
                        this.draw_ptn_sub_rgb(app, 10, base_x + 154 + 180 + ofs_x + 14, base_y + 380, 100, 100, 100, 0xff00);
                        this.draw_kazu_img_sub(app, stat_up, 1, base_x + 154 + 180 + ofs_x + KEY_DIR_28, base_y + 380, 100, 100, 8, 1, 0, 0, 0);
                    }

					this.drawString_sub(app, "STR", base_x + 70 + ofs_x, base_y + 412, 1);
                    this.draw_ptn(app, KEY_DIR_SC_DN, base_x + 154 + ofs_x, base_y + 418);
                    this.draw_kazu_img_fugou(app, this.otomon_para_get(app, num, 2, -1), 1, base_x + 154 - 14 + ofs_x, base_y + 418, 0, 1);
                    stat_up = this.otomon_para_get(app, num, 2, 1);
                    if (stat_up != 0) {
                        this.draw_ptn_sub_rgb(app, 10, base_x + 154 + ofs_x + 14, base_y + 418, 100, 100, 100, 0xff00);
                        this.draw_kazu_img_sub(app, stat_up, 1, base_x + 154 + ofs_x + KEY_DIR_28, base_y + 418, 100, 100, 8, 1, 0, 0, 0);
                    }
					this.drawString_sub(app, "VIT", base_x + 70 + 180 + ofs_x, base_y + 412, 1);
                    this.draw_ptn(app, KEY_DIR_SC_DN, base_x + 154 + 180 + ofs_x, base_y + 418);
                    this.draw_kazu_img_fugou(app, this.otomon_para_get(app, num, 3, -1), 1, base_x + 154 + 180 - 14 + ofs_x, base_y + 418, 0, 1);
                    stat_up = this.otomon_para_get(app, num, 3, 1);
                    if (stat_up != 0) {
                        this.draw_ptn_sub_rgb(app, 10, base_x + 154 + 180 + ofs_x + 14, base_y + 418, 100, 100, 100, 0xff00);
                        this.draw_kazu_img_sub(app, stat_up, 1, base_x + 154 + 180 + ofs_x + KEY_DIR_28, base_y + 418, 100, 100, 8, 1, 0, 0, 0);
                    }
					this.drawString_sub(app, "INT", base_x + 70 + ofs_x, base_y + 412 + KEY_DIR_26, 1);
                    this.draw_ptn(app, KEY_DIR_SC_DN, base_x + 154 + ofs_x, base_y + 418 + KEY_DIR_26);
                    this.draw_kazu_img_fugou(app, this.otomon_para_get(app, num, 4, -1), 1, base_x + 154 - 14 + ofs_x, base_y + 418 + KEY_DIR_26, 0, 1);
                    stat_up = this.otomon_para_get(app, num, 4, 1);
                    if (stat_up != 0) {
                        this.draw_ptn_sub_rgb(app, 10, base_x + 154 + ofs_x + 14, base_y + 418 + KEY_DIR_26, 100, 100, 100, 0xff00);
                        this.draw_kazu_img_sub(app, stat_up, 1, base_x + 154 + ofs_x + KEY_DIR_28, base_y + 418 + KEY_DIR_26, 100, 100, 8, 1, 0, 0, 0);
                    }
					this.drawString_sub(app, "SPD", base_x + 70 + 180 + ofs_x, base_y + 412 + KEY_DIR_26, 1);
                    this.draw_ptn(app, KEY_DIR_SC_DN, base_x + 154 + 180 + ofs_x, base_y + 418 + KEY_DIR_26);
                    this.draw_kazu_img_fugou(app, this.otomon_para_get(app, num, 5, -1), 1, base_x + 154 + 180 - 14 + ofs_x, base_y + 418 + KEY_DIR_26, 0, 1);
                    stat_up = this.otomon_para_get(app, num, 5, 1);
                    if (stat_up != 0) {
                        this.draw_ptn_sub_rgb(app, 10, base_x + 154 + 180 + ofs_x + 14, base_y + 418 + KEY_DIR_26, 100, 100, 100, 0xff00);
                        this.draw_kazu_img_sub(app, stat_up, 1, base_x + 154 + 180 + ofs_x + KEY_DIR_28, base_y + 418 + KEY_DIR_26, 100, 100, 8, 1, 0, 0, 0);
                    }
					// The star row comes from otomon_para_tbl[num][6]. The divider bar is drawn at
					// a fixed x of 556, not shifted by ofs_x, so both loop passes draw it in the
					// same place.
					this.draw_star_ptn(app, base_x + KEY_DIR_30 + ofs_x, base_y + 152, this.otomon_para_tbl[num][6], 5, 0);
                    __setColor(app, 0xffffff);
                    this._fillRect(556, 400, 356, 4);
				}
			} else {
				// In the non-otomon panel, base_y moves up by KEY_DIR_6 and the number size is set
				// to half of font_size. The local copy of base_y is not used again after the
				// detail panel.
				base_y -= KEY_DIR_6;
				i_size = font_size / 2;
				// Only row 0 of monster_dat_tbl is read for the figures. When
				// tougijyou_monster_chk returns 0, HP is scaled by a percentage from
				// btl_nanido_param_get: a result of 120 turns 5000 into 6000. mon_hp_max is a
				// long, so the product is not limited to the int range.
				mon_hp_max = this.btl_emy_stat_get(app.monster_dat_tbl[0][6], app.monster_dat_tbl[0][3], 0);
                if (this.tougijyou_monster_chk(app.now_monster_group_tbl[0]) == 0) {
					int btl_juh = 100;
					btl_juh = btl_juh * this.btl_nanido_param_get(app, app.monster_dat_tbl[0][3], 0, this.btl_mon_stat_uwanose_chk(app, app.monster_dat_tbl[0][1], i_num)) / 100;
                    mon_hp_max = mon_hp_max * btl_juh / 100L;
                }
				// The displayed HP is capped at 9999999, so larger values still fit the number
				// area.
				if (mon_hp_max > 9999999L) {
                    mon_hp_max = 9999999L;
                }
				this.drawStringCenter("HP", base_x + 165, base_y + 296);
				// Entry 231 shows the infinity sign in place of the HP number.
				if(i_num == 231){
					drawString("∞", base_x + 165 + KEY_DIR_23, base_y + 296);
				} else {
					this.draw_kazu_str_sub(app, mon_hp_max, 1, base_x + 269, base_y + 296, 0, 0, i_size);
				}
				// EXP and gold are taken from columns 14 and KEY_DIR_1. A result that rounds down
				// to 0 is raised to 1 whenever the base value is nonzero, so a small reward never
				// shows as a dash.
				mon_ex_get = this.btl_emy_stat_get(app.monster_dat_tbl[0][14] * 100 / 100, app.monster_dat_tbl[0][3], 6);
                if ((mon_ex_get == 0) && (app.monster_dat_tbl[0][14] != 0)) {
                    mon_ex_get = 1;
                }
                mon_gold_get = this.btl_emy_stat_get(app.monster_dat_tbl[0][KEY_DIR_1] * 100 / 100, app.monster_dat_tbl[0][3], 7);
                if ((mon_gold_get == 0) && (app.monster_dat_tbl[0][KEY_DIR_1] != 0)) {
                    mon_gold_get = 1;
                }
                // scr_flg[140] equal to 2 scales both rewards by 125/100, and 3 scales them by
                // 150/100. The division truncates: 10 becomes 12 or 15. Any other value leaves
                // them unchanged. The scaling runs after the raise to 1, and 1*125/100 truncates
                // back to 1.
                if (app.scr_flg[140] == 2) {
                    mon_ex_get = (mon_ex_get * 0x7d) / 100;
                    mon_gold_get = (mon_gold_get * 0x7d) / 100;
                } else if (app.scr_flg[140] == 3) {
                    mon_ex_get = (mon_ex_get * 150) / 100;
                    mon_gold_get = (mon_gold_get * 150) / 100;
                }
				this.drawStringCenter("EXP", base_x + 81, base_y + 336);
				// A reward of 0 is shown as a dash through minus_draw_str, not as the digit 0.
				if (mon_ex_get != 0) {
                    this.draw_kazu_str_sub(app, mon_ex_get, 1, base_x + 81 + 136, base_y + 336, 0, 0, i_size);
                } else {
                    this.minus_draw_str(app, base_x + 81 + 136, base_y + 336, 6, 0, 0, i_size);
                }
				if (japan) {
                    this.drawString("GOLD", base_x + 81 + 190, base_y + 336);
                } else {
                    this.drawString("Gold", base_x + 81 + 190, base_y + 336);
                }
                if (mon_gold_get != 0) {
                    this.draw_kazu_str_sub(app, mon_gold_get, 1, base_x + 81 + 136 + 190, base_y + 336, 0, 0, i_size);
                } else {
                    this.minus_draw_str(app, base_x + 81 + 136 + 190, base_y + 336, 6, 0, 0, i_size);
                }
				// Row n gets n+1 star patterns spaced KEY_DIR_SC_UP apart. Its name is looked up
				// in item_nam_tbl at monster_dat_tbl[0][KEY_DIR_2 + n]. When column KEY_DIR_2
				// alone is -1, all three rows show the "none" text.
				for(int line = 0; line < 3; ++line){
					this.draw_ptn(app, KEY_DIR_11, base_x + KEY_DIR_ANA_ALL3, base_y + 376 + (line * KEY_DIR_26));
					for(int star = 0; star < line + 1; ++star){
						this.draw_ptn(app, KEY_DIR_20, base_x + 83 + (star * KEY_DIR_SC_UP), base_y + 378 + (line * KEY_DIR_26));
					}
					if(japan){
						if(app.monster_dat_tbl[0][KEY_DIR_2] == -1){
							this.drawString("なし", base_x + 144, base_y + 376 + (line * KEY_DIR_26));
						} else {
							this.drawString(item_nam_tbl[app.monster_dat_tbl[0][KEY_DIR_2 + line]], base_x + 144, base_y + 376 + (line * KEY_DIR_26));
						}
					}else{
						if(app.monster_dat_tbl[0][KEY_DIR_2] == -1){
							this.drawString("None", base_x + 144, base_y + 376 + (line * KEY_DIR_26));
						} else {
							this.drawString(e_item_nam_tbl[app.monster_dat_tbl[0][KEY_DIR_2 + line]], base_x + 144, base_y + 376 + (line * KEY_DIR_26));
						}
					}
				}
			}
		} else if ((i_num >= -1) && (i_num != 9999)) {
            if (app.otomon_zukan_flg) {
                if (japan) {
                    this.drawString_sub(app, "LV", base_x + 268 - KEY_DIR_10, base_y + 14, 1);
                    this.drawString_sub(app, "？？", base_x + 362 - 66 + KEY_DIR_MAX + KEY_DIR_SC_UP, base_y + 14, 1);
                    this.drawString_sub(app, "腕力", base_x + 268 - KEY_DIR_10, base_y + 14 + KEY_DIR_24, 1);
                    this.drawString_sub(app, "？？", base_x + 362 - 66 + KEY_DIR_MAX + KEY_DIR_SC_UP, base_y + 14 + KEY_DIR_24, 1);
                    this.drawString_sub(app, "魔力", base_x + 268 - KEY_DIR_10, base_y + 14 + 76, 1);
                    this.drawString_sub(app, "？？", base_x + 362 - 66 + KEY_DIR_MAX + KEY_DIR_SC_UP, base_y + 14 + 76, 1);
                    this.drawString_sub(app, "Next FP", base_x + 268, base_y + 14 + 114, 1);
                    this.drawString_sub(app, "？？", base_x + 362 - 66 + KEY_DIR_MAX + KEY_DIR_SC_UP, base_y + 14 + 114, 1);
                } else {
                    this.drawString_sub(app, "Lv: ", base_x + 268 - KEY_DIR_10, base_y + 14, 1);
                    this.drawString_sub(app, "???", base_x + 362 - 66 + KEY_DIR_MAX + KEY_DIR_SC_UP, base_y + 14, 1);
                    this.drawString_sub(app, "Power: ", base_x + 268 - KEY_DIR_10, base_y + 14 + KEY_DIR_24, 1);
                    this.drawString_sub(app, "???", base_x + 362 - 66 + KEY_DIR_MAX + KEY_DIR_SC_UP, base_y + 14 + KEY_DIR_24, 1);
                    this.drawString_sub(app, "Magic: ", base_x + 268 - KEY_DIR_10, base_y + 14 + 76, 1);
                    this.drawString_sub(app, "???", base_x + 362 - 66 + KEY_DIR_MAX + KEY_DIR_SC_UP, base_y + 14 + 76, 1);
                    this.drawString_sub(app, "Next FP", base_x + 268, base_y + 14 + 114, 1);
                    this.drawString_sub(app, "???", base_x + 362 - 66 + KEY_DIR_MAX + KEY_DIR_SC_UP, base_y + 14 + 114, 1);
                }
				// i_num >= 0 is tested first so that -1 never reaches sint_bit_get. When bit i_num
				// + 1 from 4297 is set, the join condition is shown in place of the placeholder
				// stats.
				if((i_num >= 0) && (this.sint_bit_get(app, app.scr_hensu, 4297, 8, i_num + 1) != 0)){
					this.draw_star_ptn(app, base_x + KEY_DIR_30, base_y + 152, this.otomon_para_tbl[i_num][6], 5, 0);
                    __setColor(app, 0xffff00);
					if (japan) {
                        this.drawString_sub(app, "『加入条件』", base_x + 212, base_y + 180, 1);
                    } else {
                        this.drawString_sub(app, "Condition to join: ", base_x + 212, base_y + 180, 1);
                    }
					
					__setColor(app, 0xffffff);
                    // A nonzero quest_no prints six lines from quest_setumei_tbl, each passed
                    // through get_quest_setumei_chg. A zero quest_no picks one of three fixed
                    // two-line texts by i_num: KEY_DIR_3, 0x44, or any other entry.
                    int quest_no = this.otomon_para_tbl[i_num][KEY_DIR_SC_DN];
					if(quest_no != 0){
						if(japan){
							for(int line = 0; line < 6; ++line){
								this.drawString_sub(app, this.get_quest_setumei_chg(app, quest_setumei_tbl[quest_no][line]), base_x + 212, base_y + 180 + (line * KEY_DIR_24) + KEY_DIR_24, 1);
							}
						}else{
							for(int line = 0; line < 6; ++line){
								this.drawString_sub(app, this.get_quest_setumei_chg(app, e_quest_setumei_tbl[quest_no][line]), base_x + 212, base_y + 180 + (line * KEY_DIR_24) + KEY_DIR_24, 1);
							}
						}
					} else if (i_num == KEY_DIR_3) {
                        if (japan) {
                            this.drawString_sub(app, "戦って勝つと", base_x + 212, base_y + 180 + KEY_DIR_24, 1);
                            this.drawString_sub(app, "仲間になってくれる。", base_x + 212, base_y + 180 + KEY_DIR_24 + KEY_DIR_24, 1);
                        } else {
                            this.drawString_sub(app, "Fight and defeat to", base_x + 212, base_y + 180 + KEY_DIR_24, 1);
                            this.drawString_sub(app, "make a companion.", base_x + 212, base_y + 180 + KEY_DIR_24 + KEY_DIR_24, 1);
                        }
                    } else if (i_num == 0x44) {
                        if (japan) {
                            this.drawString_sub(app, "追いかけて見つけると", base_x + 212, base_y + 180 + KEY_DIR_24, 1);
                            this.drawString_sub(app, "仲間になってくれる。", base_x + 212, base_y + 180 + KEY_DIR_24 + KEY_DIR_24, 1);
                        } else {
                            this.drawString_sub(app, "Chase and find to", base_x + 212, base_y + 180 + KEY_DIR_24, 1);
                            this.drawString_sub(app, "make a companion.", base_x + 212, base_y + 180 + KEY_DIR_24 + KEY_DIR_24, 1);
                        }
                    } else if (japan) {
                        this.drawString_sub(app, "話しかけると", base_x + 212, base_y + 180 + KEY_DIR_24, 1);
                        this.drawString_sub(app, "仲間になってくれる。", base_x + 212, base_y + 180 + KEY_DIR_24 + KEY_DIR_24, 1);
                    } else {
                        this.drawString_sub(app, "Speak with to make", base_x + 212, base_y + 180 + KEY_DIR_24, 1);
                        this.drawString_sub(app, "a companion.", base_x + 212, base_y + 180 + KEY_DIR_24 + KEY_DIR_24, 1);
                    }
                    this.window_draw(app, base_x + 212 - 128, base_y + 180 + 266 - 7, SYS_KEY_BUTTON_ON, KEY_DIR_30, 1, 0, 100, 100);
                    // The condition counts as met when quest_no is below 100, or when
                    // SubQuestClearCheck succeeds for quest_no - 100. For example, 105 checks 5,
                    // and quest_no 0 counts as met.
                    if ((quest_no < 100) || this.SubQuestClearCheck(app, quest_no - 100)) {
                        __setColor(app, 0xffff00);
                        if (japan) {
                            this.drawString_sub(app, "加入条件達成済み", base_x + 212, base_y + 180 + 266, 1);
                        } else {
                            this.drawString_sub(app, "Condition Met", base_x + 212, base_y + 180 + 266, 1);
                        }
                    } else if (japan) {
                        this.drawString_sub(app, "加入条件未達成", base_x + 212, base_y + 180 + 266, 1);
                    } else {
                        this.drawString_sub(app, "Condition Not Met", base_x + 212, base_y + 180 + 266, 1);
                    }
				} else {
					// Without the condition bit, the labels are drawn with question-mark values
					// and every stat shows 0. The right stat column here is offset 206, while the
					// known-entry grid uses 180.
					if(japan){
						if(app.otomon_zukan_sort_type != 1){
							this.drawString("職業:？？？", base_x + KEY_DIR_18, base_y + 180);
						} else {
							this.drawString("種族:？？？", base_x + KEY_DIR_18, base_y + 180);
						}
						this.drawString("特徴１:？？？", base_x + KEY_DIR_18, base_y + 180 + KEY_DIR_24);
						this.drawString("特徴２:？？？", base_x + KEY_DIR_18, base_y + 180 + 76);
						this.drawString("[配置効果]", base_x + KEY_DIR_18, base_y + 374);
					} else {
						if(app.otomon_zukan_sort_type != 1){
							this.drawString("Job: ???", base_x + KEY_DIR_18, base_y + 180);
						} else {
							this.drawString("Tribe: ???", base_x + KEY_DIR_18, base_y + 180);
						}
						this.drawString("Trait 1: ???", base_x + KEY_DIR_18, base_y + 180 + KEY_DIR_24);
						this.drawString("Trait 2: ???", base_x + KEY_DIR_18, base_y + 180 + 76);
						this.drawString("Team Effects:", base_x + KEY_DIR_18, base_y + 374);
					}
					this.drawString_sub(app, "HP", base_x + 70 + 206, base_y + 374, 1);
					this.draw_ptn(app, KEY_DIR_SC_DN, base_x + 154 + 206, base_y + 380);
					this.draw_kazu_img_fugou(app, 0L, 1, base_x + 154 + 206 - 14, base_y + 380, 0, 1);
                    this.drawString_sub(app, "STR", base_x + 70, base_y + 412, 1);
                    this.draw_ptn(app, KEY_DIR_SC_DN, base_x + 154, base_y + 418);
                    this.draw_kazu_img_fugou(app, 0L, 1, base_x + 154 - 14, base_y + 418, 0, 1);
					
					this.drawString_sub(app, "VIT", base_x + 70 + 206, base_y + 412, 1);
                    this.draw_ptn(app, KEY_DIR_SC_DN, base_x + 154 + 206, base_y + 418);
                    this.draw_kazu_img_fugou(app, 0L, 1, base_x + 154 + 206 - 14, base_y + 418, 0, 1);
					
					this.drawString_sub(app, "INT", base_x + 70, base_y + 412 + KEY_DIR_26, 1);
					this.draw_ptn(app, KEY_DIR_SC_DN, base_x + 154, base_y + 418 + KEY_DIR_26);
                    this.draw_kazu_img_fugou(app, 0L, 1, base_x + 154 - 14, base_y + 418 + KEY_DIR_26, 0, 1);
					
					this.drawString_sub(app, "SPD", base_x + 70 + 206, base_y + 412 + KEY_DIR_26, 1);
                    this.draw_ptn(app, KEY_DIR_SC_DN, base_x + 154 + 206, base_y + 418 + KEY_DIR_26);
                    this.draw_kazu_img_fugou(app, 0L, 1, base_x + 154 + 206 - 14, base_y + 418 + KEY_DIR_26, 0, 1);
					__setColor(app, 0xffffff);
					this._fillRect(556, 400, 356, 4);
				}
			} else {
				// In the non-otomon placeholder, every figure is drawn as 0 instead of a dash. The
				// EXP number sits at offset 128, while the known branch uses 136.
				base_y -= KEY_DIR_6;
				i_size = font_size / 2;
				this.drawStringCenter("HP", base_x + 165, base_y + 296);
				this.draw_kazu_str_sub(app, 0L, 1, base_x + 269, base_y + 296, 0, 0, i_size);
				this.drawStringCenter("EXP", base_x + 81, base_y + 336);
				this.draw_kazu_str_sub(app, 0L, 1, base_x + 128, base_y + 336, 0, 0, i_size);
				if (japan) {
                    this.drawString("GOLD", base_x + 81 + 190, base_y + 336);
                    this.draw_kazu_str_sub(app, 0L, 1, base_x + 81 + 128 + 190, base_y + 336, 0, 0, i_size);
                } else {
                    this.drawString("Gold", base_x + 81 + 190, base_y + 336);
                    this.draw_kazu_str_sub(app, 0L, 1, base_x + 81 + 128 + 190, base_y + 336, 0, 0, i_size);
                }
				for(int line = 0; line < 3; ++line){
					this.draw_ptn(app, KEY_DIR_11, base_x + KEY_DIR_ANA_ALL3, base_y + 376 + (line * KEY_DIR_26));
					for(int star = 0; star < line + 1; ++star){
						this.draw_ptn(app, KEY_DIR_20, base_x + 83 + (star * KEY_DIR_SC_UP), base_y + 378 + (line * KEY_DIR_26));
					}
					if(japan){
						this.drawString("？？？？？？", base_x + 144, base_y + 376 + (line * KEY_DIR_26));
					}else{
						this.drawString("???", base_x + 144, base_y + 376 + (line * KEY_DIR_26));
					}
				}
			}
		}
		
		// The buttons, sort buttons and list arrows are drawn only while no selection is open.
		if(app.selUse == 0){
			int btn_c;
			int pow_c;
			int loc_c;
			// These checks read the raw list value, not the reduced i_num, so values of 300 and
			// above are still visible as such here.
			if(app.have_item_list[app.itemIdx] >= -1){
				if (app.otomon_zukan_flg) {
                    if (app.have_item_list[app.itemIdx] != 9999) {
                        btn_c = 100;
                        pow_c = 100;
                        __setColor(app, 0xffffff);
                        // The Skill button is dimmed, with weight 50 and grey text, for negative
                        // values and for values of 300 and above. btn_c is then reset to 100, and
                        // the Information button is dimmed only for -1.
                        if ((app.have_item_list[app.itemIdx] < 0) || (app.have_item_list[app.itemIdx] >= 300)) {
                            btn_c /= 2;
                            __setColor(app, 0x949494);
                        }
                        if (japan) {
                            // For every button, the seventh argument is 1 when selGrp is 1 and
                            // hard_key_now equals that button's number. The ninth argument is the
                            // button's key value only while selSubMnu and dialogFlg are both 0,
                            // and 0 otherwise.
                            this.menu_button_draw(app, 0x214, 0x234, 0x7c, 60, ((app.selGrp == 1) && (app.hard_key_now == 6)) ? 1 : 0, btn_c, ((app.selSubMnu == 0) && (app.dialogFlg == 0)) ? KEY_DIR_6 : 0, 0, "スキル", 0, 0xffffff);
                        } else {
                            this.menu_button_draw(app, 532, 564, 0x7c, 60, ((app.selGrp == 1) && (app.hard_key_now == 6)) ? 1 : 0, btn_c, ((app.selSubMnu == 0) && (app.dialogFlg == 0)) ? KEY_DIR_6 : 0, 0, "Skill", 0, 0xffffff);
                        }
                        btn_c = 100;
                        __setColor(app, 0xffffff);
                        if (app.have_item_list[app.itemIdx] == -1) {
                            btn_c /= 2;
                            __setColor(app, 0x949494);
                        }
                        if (japan) {
                            this.menu_button_draw(app, 0x2a4, 0x234, 0xac, 60, ((app.selGrp == 1) && (app.hard_key_now == KEY_DIR_SC_UP)) ? 1 : 0, btn_c, ((app.selSubMnu == 0) && (app.dialogFlg == 0)) ? KEY_DIR_12 : 0, 0, "人物紹介", 0, 0xffffff);
                        } else {
                            this.menu_button_draw(app, 676, 564, 0xac, 60, ((app.selGrp == 1) && (app.hard_key_now == KEY_DIR_SC_UP)) ? 1 : 0, btn_c, ((app.selSubMnu == 0) && (app.dialogFlg == 0)) ? KEY_DIR_12 : 0, 0, "Information", 0, 0xffffff);
                        }
                        __setColor(app, 0xffffff);
                        if ((app.have_item_list[app.itemIdx] != -1) && (app.have_item_list[app.itemIdx] < 300)) {
                            // Power Up is dimmed when get_have_item_num for 0xf2 returns 0, or
                            // when scr_hensu[4567 + v] is at least the shown level scr_hensu[3759
                            // + v] + 1. For example, a stored level of 4 (shown as 5) with 5 at
                            // 4567 + v dims it. A dimmed button gets key value 0.
                            if ((this.get_have_item_num(app, 0xf2, 0) == 0) || (app.scr_hensu[4567 + app.have_item_list[app.itemIdx]] >= (app.scr_hensu[3759 + app.have_item_list[app.itemIdx]] + 1))) {
                                pow_c /= 2;
                            }
                            // Outside all mode, Power Up moves 90 left and a second button sits at
                            // base_x + 220, so with base_x 520 they land at 556 and 740. That
                            // button reads Remove when otomon_idx equals the raw value, and
                            // Confirm otherwise.
                            if (!app.otomon_zukan_all_flg) {
                                if (pow_c != 100) {
                                    __setColor(app, 0x949494);
                                }
                                if (japan) {
                                    this.menu_button_draw(app, (base_x + 126) - 90, base_y + 300, 0xac, 60, ((app.selGrp == 1) && (app.hard_key_now == KEY_DIR_SC_DN)) ? 1 : 0, pow_c, ((app.selSubMnu == 0) && (pow_c == 100) && (app.dialogFlg == 0)) ? KEY_DIR_13 : 0, 0, "　で強化", 0, 0xffffff);
                                    this.draw_ptn(app, 0xcf, ((base_x + 126) - 90) + KEY_DIR_12, base_y + 300 + KEY_DIR_4);
                                } else {
                                    this.menu_button_draw(app, (base_x + 126) - 90, base_y + 300, 0xac, 60, ((app.selGrp == 1) && (app.hard_key_now == KEY_DIR_SC_DN)) ? 1 : 0, pow_c, ((app.selSubMnu == 0) && (pow_c == 100) && (app.dialogFlg == 0)) ? KEY_DIR_13 : 0, 0, "　Power Up", 0, 0xffffff);
                                    this.draw_ptn(app, 0xcf, ((base_x + 126) - 90) + KEY_DIR_12, base_y + 300 + KEY_DIR_4);
                                }
                                __setColor(app, 0xffffff);
                                if (btn_c != 100) {
                                    __setColor(app, 0x949494);
                                }
                                if (japan) {
                                    if (otomon_idx == app.have_item_list[app.itemIdx]) {
                                        this.menu_button_draw(app, (((base_x + 126) + 0x56) + 8), base_y + 300, 0xac, 60, ((app.selGrp == 1) && (app.hard_key_now == 14)) ? 1 : 0, btn_c, ((app.selSubMnu == 0) && (btn_c == 100) && (app.dialogFlg == 0)) ? KEY_DIR_14 : 0, 0, "外す", 0, 0xffffff);
                                    } else {
                                        this.menu_button_draw(app, (((base_x + 126) + 0x56) + 8), base_y + 300, 0xac, 60, ((app.selGrp == 1) && (app.hard_key_now == 14)) ? 1 : 0, btn_c, ((app.selSubMnu == 0) && (btn_c == 100) && (app.dialogFlg == 0)) ? KEY_DIR_14 : 0, 0, "決定", 0, 0xffffff);
                                    }
                                } else if (otomon_idx == app.have_item_list[app.itemIdx]) {
                                    this.menu_button_draw(app, (((base_x + 126) + 0x56) + 8), base_y + 300, 0xac, 60, ((app.selGrp == 1) && (app.hard_key_now == 14)) ? 1 : 0, btn_c, ((app.selSubMnu == 0) && (btn_c == 100) && (app.dialogFlg == 0)) ? KEY_DIR_14 : 0, 0, "Remove", 0, 0xffffff);
                                } else {
                                    this.menu_button_draw(app, (((base_x + 126) + 0x56) + 8), base_y + 300, 0xac, 60, ((app.selGrp == 1) && (app.hard_key_now == 14)) ? 1 : 0, btn_c, ((app.selSubMnu == 0) && (btn_c == 100) && (app.dialogFlg == 0)) ? KEY_DIR_14 : 0, 0, "Confirm", 0, 0xffffff);
                                }
                            } else {
                                // In all mode only Power Up is drawn, at base_x + 126, with its
                                // pattern 0xcf drawn KEY_DIR_12 to the right.
                                if (pow_c != 100) {
                                    __setColor(app, 0x949494);
                                }
                                if (japan) {
                                    this.menu_button_draw(app, base_x + 126, base_y + 300, 0xac, 60, ((app.selGrp == 1) && (app.hard_key_now == KEY_DIR_SC_DN)) ? 1 : 0, pow_c, ((app.selSubMnu == 0) && (pow_c == 100) && (app.dialogFlg == 0)) ? KEY_DIR_13 : 0, 0, "　で強化", 0, 0xffffff);
                                } else {
                                    this.menu_button_draw(app, base_x + 126, base_y + 300, 0xac, 60, ((app.selGrp == 1) && (app.hard_key_now == KEY_DIR_SC_DN)) ? 1 : 0, pow_c, ((app.selSubMnu == 0) && (pow_c == 100) && (app.dialogFlg == 0)) ? KEY_DIR_13 : 0, 0, "　Power up", 0, 0xffffff);
                                }
                                this.draw_ptn(app, 0xcf, base_x + 126 + KEY_DIR_12, base_y + 300 + KEY_DIR_5);
                            }
                        }
                    }
                } else {
                    // The non-otomon mode has one Location button, dimmed only for -1. Its key
                    // value depends on selSubMnu alone, not on dialogFlg.
                    loc_c = 100;
                    if (app.have_item_list[app.itemIdx] == -1) {
                        loc_c /= 2;
                        __setColor(app, 0x949494);
                    }
                    if (japan) {
                        this.menu_button_draw(app, 524, 552, 0x13c, 60, ((app.selGrp == 1) && (app.hard_key_now == 6)) ? 1 : 0, loc_c, (app.selSubMnu == 0) ? KEY_DIR_6 : 0, 0, "出現場所", 0, 0xffffff);
                    } else {
                        this.menu_button_draw(app, 524, 552, 0x13c, 60, ((app.selGrp == 1) && (app.hard_key_now == 6)) ? 1 : 0, loc_c, (app.selSubMnu == 0) ? KEY_DIR_6 : 0, 0, "Location", 0, 0xffffff);
                    }
                }
			}
			// Otomon mode picks the label row by otomon_zukan_sort_type. The cast to int means the
			// value must stay within rows 0..3. The non-otomon mode always uses row 3.
			string[,] b_search = new string[,] { { "ＮＥＷ検索", "職業順に" }, { "ＮＥＷ検索", "加入･未加入" }, { "ＮＥＷ検索", "種族順に" }, { "ＮＥＷ検索", "頭出し検索" } };
            String[,] b_search_e = new string[,] { { "New Search", "Job" }, { "New Search", "In/Not in Party" }, { "New Search", "Tribe" }, { "New Search", "Cue Search" } };
			// The two sort buttons sit 0xd0 pixels apart and answer to hard_key_now 8 and 9, with
			// key values KEY_DIR_8 and KEY_DIR_8 + 1.
			for(int i = 0; i < 2; ++i){
				int menu_c = 100;
				if(japan){
					if (app.otomon_zukan_flg) {
                        this.menu_button_draw(app, KEY_DIR_22 + (i * 0xd0), 0x234, 0, 0, ((app.selGrp == 1) && (app.hard_key_now == (8 + i))) ? 1 : 0, menu_c, ((app.zukan_jump_flg == 0) && (app.selSubMnu == 0) && (app.dialogFlg == 0)) ? KEY_DIR_8 + i : 0, 0, b_search[(int) app.otomon_zukan_sort_type, i], 0, 0xffffff);
                    } else {
                        this.menu_button_draw(app, KEY_DIR_22 + (i * 0xd0), 0x234, 0, 0, ((app.selGrp == 1) && (app.hard_key_now == (8 + i))) ? 1 : 0, menu_c, ((app.zukan_jump_flg == 0) && (app.selSubMnu == 0) && (app.dialogFlg == 0)) ? KEY_DIR_8 + i : 0, 0, b_search[3, i], 0, 0xffffff);
                    }
                } else if (app.otomon_zukan_flg) {
                    this.menu_button_draw(app, KEY_DIR_22 + (i * 0xd0), 0x234, 0, 0, ((app.selGrp == 1) && (app.hard_key_now == (8 + i))) ? 1 : 0, menu_c, ((app.zukan_jump_flg == 0) && (app.selSubMnu == 0) && (app.dialogFlg == 0)) ? KEY_DIR_8 + i : 0, 0, b_search_e[(int) app.otomon_zukan_sort_type, i], 0, 0xffffff);
                } else {
                    this.menu_button_draw(app, KEY_DIR_22 + (i * 0xd0), 0x234, 0, 0, ((app.selGrp == 1) && (app.hard_key_now == (8 + i))) ? 1 : 0, menu_c, ((app.zukan_jump_flg == 0) && (app.selSubMnu == 0) && (app.dialogFlg == 0)) ? KEY_DIR_8 + i : 0, 0, b_search_e[3, i], 0, 0xffffff);
                }
			}
			// The up and down arrows move apart by twice curTim2, so they pulse in opposite
			// directions.
			this.draw_ptn(app, 0x85, 222, KEY_DIR_2 - app.curTim2 * 2);
			this.draw_ptn(app, 0x86, 222, 532 + app.curTim2 * 2);
		}
		// The list and its counter are drawn when no comparison is shown: either no selection is
		// open, or otomon_idx is -1.
		if ((app.zukan_jump_flg == 0) && ((app.selUse == 0) || (otomon_idx == -1))) {
            if (app.otomon_zukan_flg && (app.have_item_list[app.itemIdx] >= -1)) {
                // The counter shows zukan_taisuu_max and the number of rows from 0 through itemIdx
                // whose value is at least -1. For example, values 5, -2, 7 with itemIdx 2 give 2.
                // An extra star is drawn when nakama_kanyuu_kazu_get returns 0x6c.
                this.draw_kazu_img(app, app.zukan_taisuu_max, 1, 0x1a4, KEY_DIR_SC_UP, 0, 1, 0);
                this.draw_ptn(app, KEY_DIR_SC_UP, 0x17a, KEY_DIR_SC_UP);
                int count = 0;
                for(int i = 0; i < app.itemIdx + 1; ++i){
					if(app.have_item_list[i] >= -1){
						++count;
					}
				}
                this.draw_kazu_img(app, count, 1, 0x16c, KEY_DIR_SC_UP, 0, 1, 0);
                if (this.nakama_kanyuu_kazu_get(app) == 0x6c) {
                    this.draw_star_ptn(app, 0x1b4, 7, 2, 1, 0);
                }
            }
            base_x = KEY_DIR_2;
            base_y = KEY_DIR_22;
            int bar_max;
            if (app.otomon_zukan_flg) {
                bar_max = app.have_item_list_max - 5;
            } else {
                bar_max = app.have_item_list_max - 5;
            }
            // The scroll range is the list length minus 5, floored at 0, so a list of 3 rows gives
            // a range of 0 and a list of 20 gives 15. Both the range and itemIdxSta are scaled by
            // KEY_DIR_MAX.
            if (bar_max < 0) {
                bar_max = 0;
            }
            this.draw_item_bar_analog(app, 476, 88, 0x148, bar_max * KEY_DIR_MAX, KEY_DIR_MAX, app.itemIdxSta * KEY_DIR_MAX);
            // The drag area is registered only while no selection and no sub menu are open. If
            // selSubMnu is nonzero in this frame, the area is neither set nor reset and keeps its
            // earlier state.
            if ((app.selUse == 0) && (app.selSubMnu == 0)) {
                if (app.otomon_zukan_flg) {
                    this.drag_area_set(0, base_x, base_y, 440, 504, KEY_DIR_2, KEY_DIR_SC_UP, 6, 1, 408, 72, 0, 80);
                } else {
                    this.drag_area_set(0, base_x, base_y, 440, 504, KEY_DIR_2, KEY_DIR_SC_UP, 6, 1, 408, 72, 0, 80);
                }
            }
            if (!app.otomon_zukan_flg) {
                // itemIdxSta is passed by ref, so item_list_draw can change the scroll start after
                // the scroll bar above has already been drawn from the old value. The two modes
                // differ only in the argument 9 against 10.
                this.item_list_draw(app, base_x + KEY_DIR_2, base_y + KEY_DIR_SC_UP, 408, 72, 0, 80, app.have_item_list, app.menu_one_page_data, ref app.itemIdxSta, 6, app.have_item_list_max, 1, app.itemIdx, -1, 9, -1);
            } else {
                this.item_list_draw(app, base_x + KEY_DIR_2, base_y + KEY_DIR_SC_UP, 408, 72, 0, 80, app.have_item_list, app.menu_one_page_data, ref app.itemIdxSta, 6, app.have_item_list_max, 1, app.itemIdx, -1, 10, -1);
            }
        } else {
            this.drag_area_reset();
        }
		// The dialog question is picked by the first check that passes. nakama_kumiai_set_chk
		// nonzero gives row 0x3a. Outside labo, nakama_slot_set_chk for selCurPos gives
		// KEY_DIR_ALL. Inside labo, the same check with -1 gives 0x3d. Otherwise the row is
		// KEY_DIR_31. The Japanese and English tables use the same indices.
		if ((app.selUse != 0) && app.otomon_zukan_flg){
			this.window_draw(app, 0x71, 0x217, 0x2de, 98, 1, 0, 100, 100);
            if (japan) {
				if (this.nakama_kumiai_set_chk(app, i_num) != 0) {
                    this.sel_window_draw_sub(app, 5, 0x207, menu_sel_str_tbl[0x3a], menu_sel_ans_str_tbl[0x3a], null, 2, app.selOdr, KEY_DIR_7, 0, 0, 0, 0, 2);
                } else if (!app.otomon_labo_flg && (this.nakama_slot_set_chk(app, i_num, app.selCurPos) != 0)) {
                    this.sel_window_draw_sub(app, 5, 0x207, menu_sel_str_tbl[KEY_DIR_ALL], menu_sel_ans_str_tbl[KEY_DIR_ALL], null, 2, app.selOdr, KEY_DIR_7, 0, 0, 0, 0, 2);
                } else if (app.otomon_labo_flg && (this.nakama_slot_set_chk(app, i_num, -1) != 0)) {
                    this.sel_window_draw_sub(app, 5, 0x207, menu_sel_str_tbl[0x3d], menu_sel_ans_str_tbl[0x3d], null, 2, app.selOdr, KEY_DIR_7, 0, 0, 0, 0, 2);
                } else {
                    this.sel_window_draw_sub(app, 5, 0x207, menu_sel_str_tbl[KEY_DIR_31], menu_sel_ans_str_tbl[KEY_DIR_31], null, 2, app.selOdr, KEY_DIR_7, 0, 0, 0, 0, 2);
                }
            } else if (this.nakama_kumiai_set_chk(app, i_num) != 0) {
                this.sel_window_draw_sub(app, 5, 0x207, e_menu_sel_str_tbl[0x3a], e_menu_sel_ans_str_tbl[0x3a], null, 2, app.selOdr, KEY_DIR_7, 0, 0, 0, 0, 2);
            } else if (!app.otomon_labo_flg && (this.nakama_slot_set_chk(app, i_num, app.selCurPos) != 0)) {
                this.sel_window_draw_sub(app, 5, 0x207, e_menu_sel_str_tbl[KEY_DIR_ALL], e_menu_sel_ans_str_tbl[KEY_DIR_ALL], null, 2, app.selOdr, KEY_DIR_7, 0, 0, 0, 0, 2);
            } else if (app.otomon_labo_flg && (this.nakama_slot_set_chk(app, i_num, -1) != 0)) {
                this.sel_window_draw_sub(app, 5, 0x207, e_menu_sel_str_tbl[0x3d], e_menu_sel_ans_str_tbl[0x3d], null, 2, app.selOdr, KEY_DIR_7, 0, 0, 0, 0, 2);
            } else {
                this.sel_window_draw_sub(app, 5, 0x207, e_menu_sel_str_tbl[KEY_DIR_31], e_menu_sel_ans_str_tbl[KEY_DIR_31], null, 2, app.selOdr, KEY_DIR_7, 0, 0, 0, 0, 2);
            }
		} else if(app.selSubMnu != 0){
			// The sub menu dims the screen with back_mesh_draw and then shows the KEY_DIR_15
			// dialog. One argument is -1 unless selSubMnu is 2.
			this.back_mesh_draw(app);
            if (japan) {
                this.sel_window_draw_sub(app, 5, 220, menu_sel_str_tbl[KEY_DIR_15], menu_sel_ans_str_tbl[KEY_DIR_15], null, 2, app.selOdr, KEY_DIR_7, 0, (app.selSubMnu != 2) ? -1 : 0, 0, 0, 0);
            } else {
                this.sel_window_draw_sub(app, 5, 220, e_menu_sel_str_tbl[KEY_DIR_15], e_menu_sel_ans_str_tbl[KEY_DIR_15], null, 2, app.selOdr, KEY_DIR_7, 0, (app.selSubMnu != 2) ? -1 : 0, 0, 0, 0);
            }
            this.window_draw(app, 360, 452, 0xf0, 80, 1, 0, 100, 100);
            __setColor(app, 0xffffff);
            if (japan) {
                this.drawString_sub(app, "現在の所持数", 480, 462, 1);
            } else {
                this.drawString_sub(app, "Stock: ", 480, 462, 1);
            }
            // The stock number's x moves 7 pixels right for each count above 1 returned by
            // kazu_keta_get, so a result of 3 puts it at 487.
            this.draw_kazu_img(app, app.selItm, 1, 473 + ((this.kazu_keta_get(app, app.selItm) - 1) * 7), 0x11b, 0, 1, 0);
            // The side arrows are drawn only when selSubMnu is 1, swaying with the same sysTim/4%4
            // step as the comparison arrows.
            if (app.selSubMnu == 1) {
                this.draw_ptn_sub2(app, 0xbb, 0x196 - app.sysTim / 4 % 4, 0x115, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
                this.draw_ptn_sub2(app, 0xbc, 0x212 + app.sysTim / 4 % 4, 0x115, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
            }
            // Two key areas are requested at x 406 and 530. The owned count of item 0xf2, the same
            // item the Power Up check reads, is drawn beside pattern 0xcf.
            this.sys_key_req(KEY_DIR_5, 406, 277, KEY_DIR_22, KEY_DIR_22, 1, 2);
            this.sys_key_req(KEY_DIR_6, 530, 277, KEY_DIR_22, KEY_DIR_22, 1, 2);
            this.draw_ptn(app, 0xcf, 452, 0x1f2);
            this.draw_kazu_img(app, this.get_have_item_num(app, 0xf2, 0), 1, 494, 500, 0, 1, 1);
		}
	}
}

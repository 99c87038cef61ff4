/*
 * Draws and drives a two-panel "labo" screen and a companion slot screen, plus the shared helpers
 * they use: skill count text, star rows and a row of page tabs with touch picking. Each screen's
 * init resets cursor and soft-key state and registers its ctrl, draw and ret methods through
 * add_menu. When menu_chart_check reports a chart for the screen's id (4 or 6), ctrl hands the
 * frame to menu_chart_ctrl and does nothing else. Choices arrive as bits in joyOldOffTrg, are
 * turned into an index by get_sc_key_idx, and lead to menu_zukan_init or menu_kizuna_init after
 * app flags are set. page_window_touch_ctrl keeps its state in page_window_touch_id and
 * page_window_touch_idx across frames, so page_window_touch_init must run before it is first used.
 */
using System;

public partial class gameSystem
{
	
	/// <summary>
	/// Returns get_cool_time(...,1) minus the count stored in skill_cool_time for this character,
	/// group and skill slot. When skill_data_tbl column 9 is 66 and scr_hensu[440] is nonzero, it
	/// returns 0 whatever the stored count is.
	/// </summary>
	private int skill_cool_time_get(GameLib app, int show_chr, int skill_no, int skill_idx, int sel_grp) {
		int tmp = 0;
		// Example: a maximum of 5 with 2 stored gives tmp = 3.
		tmp = this.get_cool_time(app, show_chr, skill_no, 1) - (int)app.skill_cool_time[show_chr, sel_grp, skill_idx];
		if (app.scr_flg[142] != 0) {
			// The pair scr_hensu[269]*3 + scr_hensu[270] picks the case: 7 caps the stored value
			// at max-2 when more than 2 remain, and 8 caps it at max-1 when more than 1 remains.
			// tmp is not recomputed, so this call still returns the value from before the write.
			if (tmp > 2 && app.scr_hensu[269] * 3 + app.scr_hensu[270] == 7) {
				app.skill_cool_time[show_chr, sel_grp, skill_idx] = (sbyte)(this.get_cool_time(app, show_chr, skill_no, 1) - 2);
			} else if (tmp > 1 && app.scr_hensu[269] * 3 + app.scr_hensu[270] == 8) {
				app.skill_cool_time[show_chr, sel_grp, skill_idx] = (sbyte)(this.get_cool_time(app, show_chr, skill_no, 1) - 1);
			}
		}
		if (((int)skill_data_tbl[skill_no][9] == 66) && (app.scr_hensu[440] != 0)) {
			tmp = 0;
		}
		return tmp;
	}

	/// <summary>
	/// Draws one skill row: an optional small count line at (xw+176, yw+60), the skill name at
	/// xw+66, and the icon tinted with rgb_col. With option 1 the count is the remaining value from
	/// skill_cool_time_get. Without it, the count is the maximum from get_cool_time or, in zukan
	/// mode, column 1 of skill_data_tbl. When no count line is drawn, diff_h moves the name 19
	/// pixels lower.
	/// </summary>
	private void skill_data_draw(GameLib app, int xw, int yw, int show_chr, int skill_no, int skill_idx, int rgb_col, int option, int str_mode, int sel_grp) {
		int skill_icon_idx;
		int my_chr = (int)app.scr_hensu[1211 + show_chr];
		int diff_h = 0;
		int tmp = 0;
		skill_icon_idx = skill_no;
		if (option == 1) {
			// tmp is filled only for option 1, and only the option 1 branches read it.
			tmp = this.skill_cool_time_get(app, show_chr, skill_no, skill_idx, sel_grp);
		}
		if (!app.otomon_zukan_flg) {
			if (option == 1) {
				// The count line is skipped when a combo or fever flag is set or skill_no lies in
				// [KEY_DIR_4, KEY_DIR_7). The exception is a column 9 value of 66 with
				// scr_hensu[440] set, which always shows its line.
				if ((app.bcombo_ply_flg2 || app.btl_fever_mode_flg || (skill_no >= KEY_DIR_4 && skill_no < KEY_DIR_7)) &&
					(((int)skill_data_tbl[skill_no][9] != 66) || (app.scr_hensu[440] == 0))) {
					diff_h += 19;
				} else {
					// The count line uses the small KEY_DIR_10 font, and the font is set back to
					// KEY_DIR_16 before the name is drawn.
					this.setFont(0, KEY_DIR_10);
					if (app.bcombo_ply_flg2 && (((int)skill_data_tbl[skill_no][9] != 66) || (app.scr_hensu[440] == 0))) {
						if (japan) {
							this.drawString_sub(app, "残り使用回数∞", xw + 176, yw + 60, str_mode);
						} else {
							this.drawString_sub(app, "Times left: ∞", xw + 176, yw + 60, str_mode);
						}
					} else if (skill_data_tbl[skill_no][10] == 91) {
						int item2skill_num = this.skill_use_item_num_get(app, skill_data_tbl[skill_no][13]);
						// The smaller limit is shown. For example, 2 items with 3 uses left shows
						// the item count 2, while 4 items with 3 uses left shows the use count.
						if (item2skill_num <= tmp) {
							if (japan) {
								this.drawString_sub(app, "残りアイテム数", xw + 176, yw + 60, str_mode);
								this.draw_kazu_img(app, item2skill_num, 1, xw + 382, yw + 64, 0, 1, 0);
							} else {
								this.drawString_sub(app, "Items left: ", xw + 176, yw + 60, str_mode);
								this.draw_kazu_img(app, item2skill_num, 1, xw + 382, yw + 64, 0, 1, 0);
							}
						} else {
							if (japan) {
								this.drawString_sub(app, "残り使用回数", xw + 176, yw + 60, str_mode);
								// The numbers are right-placed: the maximum at x+382, pattern 12
								// at x+354, and the remaining count at x+340, just left of it.
								this.draw_kazu_img(app, this.get_cool_time(app, show_chr, skill_no, 1), 1, xw + 382, yw + 64, 0, 1, 0);
								this.draw_ptn(app, 12, xw + 382 - 28, yw + 64);
								this.draw_kazu_img(app, tmp, 1, xw + 382 - 42, yw + 64, 0, 1, 0);
							} else {
								this.drawString_sub(app, "Times left: ", xw + 176, yw + 60, str_mode);
								this.draw_kazu_img(app, this.get_cool_time(app, show_chr, skill_no, 1), 1, xw + 382, yw + 64, 0, 1, 0);
								this.draw_ptn(app, 12, xw + 382 - 28, yw + 64);
								this.draw_kazu_img(app, tmp, 1, xw + 382 - 42, yw + 64, 0, 1, 0);
							}
						}
					} else {
						if (japan) {
							this.drawString_sub(app, "残り使用回数", xw + 176, yw + 60, str_mode);
							this.draw_kazu_img(app, this.get_cool_time(app, show_chr, skill_no, 1), 1, xw + 382, yw + 64, 0, 1, 0);
							this.draw_ptn(app, 12, xw + 382 - 28, yw + 64);
							this.draw_kazu_img(app, tmp, 1, xw + 382 - 42, yw + 64, 0, 1, 0);
						} else {
							this.drawString_sub(app, "Times left: ", xw + 176, yw + 60, str_mode);
							this.draw_kazu_img(app, this.get_cool_time(app, show_chr, skill_no, 1), 1, xw + 382, yw + 64, 0, 1, 0);
							this.draw_ptn(app, 12, xw + 382 - 28, yw + 64);
							this.draw_kazu_img(app, tmp, 1, xw + 382 - 42, yw + 64, 0, 1, 0);
						}
					}
					this.setFont(0, KEY_DIR_16);
				}
			} else if (skill_no < KEY_DIR_7 || skill_no >= KEY_DIR_13) {
				this.setFont(0, KEY_DIR_10);
				if (japan) {
					this.drawString_sub(app, "使用可能回数", xw + 176, yw + 60, str_mode);
				} else {
					this.drawString_sub(app, "Times can use: ", xw + 176, yw + 60, str_mode);
				}
				this.draw_kazu_img(app, this.get_cool_time(app, show_chr, skill_no, 1), 1, xw + 382, yw + 64, 0, 1, 0);
				this.setFont(0, KEY_DIR_16);
			} else {
				diff_h += 19;
			}
			if (japan) {
				this.drawString_sub(app, skill_name_tbl[skill_icon_idx], xw + 66, yw + KEY_DIR_4 + diff_h, str_mode);
			} else {
				this.drawString_sub(app, e_skill_name_tbl[skill_icon_idx], xw + 66, yw + KEY_DIR_4 + diff_h, str_mode);
			}
		} else {
			if (skill_no < KEY_DIR_4 || skill_no >= KEY_DIR_7) {
				this.setFont(0, KEY_DIR_10);
				if (japan) {
					this.drawString_sub(app, "使用可能回数", xw + 176, yw + 60, str_mode);
				} else {
					this.drawString_sub(app, "Times can use: ", xw + 176, yw + 60, str_mode);
				}
				// In zukan mode the same column 9 == 66 with scr_hensu[440] case shows 0 instead
				// of the table's column 1 value.
				if (((int)skill_data_tbl[skill_no][9] == 66) && (app.scr_hensu[440] != 0)) {
					this.draw_kazu_img(app, 0, 1, xw + 382, yw + 64, 0, 1, 0);
				} else {
					this.draw_kazu_img(app, (int)skill_data_tbl[skill_no][1], 1, xw + 382, yw + 64, 0, 1, 0);
				}
				this.setFont(0, KEY_DIR_16);
			} else {
				diff_h += 19;
			}
			if (japan) {
				this.drawString_sub(app, skill_name_tbl[skill_icon_idx], xw + 66, yw + KEY_DIR_4 + diff_h, str_mode);
			} else {
				this.drawString_sub(app, e_skill_name_tbl[skill_icon_idx], xw + 66, yw + KEY_DIR_4 + diff_h, str_mode);
			}
		}
		// The icon is drawn last, so it is drawn over any text placed at the same spot.
		this.draw_ptn_sub2(app, this.get_skill_icon(app, skill_icon_idx), xw + 8, yw + KEY_DIR_14, 100, 100, 0, 100, rgb_col, 0, 0, 0, 0, 0, 0);
	}

	/// <summary>
	/// Draws max tab patterns (160) in a row centred on x, ofx apart, each stretched horizontally
	/// to width pixels by scale = width*100 / pattern width. Example: x 480, width 8, ofx 20, max 3
	/// gives tab left edges at 456, 476 and 496, so the middle tab covers 476..484 around x.
	/// </summary>
	private void page_window_draw(GameLib app, int x, int y, int width, int ofx, int max, int sel, int add, int dist) {
		int i;
		int scale = width * 100 / this.get_ptn_width(app, 160);
		for (i = 0; i < max; i++) {
			this.draw_ptn_sub2(app, 160, x - width / 2 - (max - 1) * (ofx / 2) + i * ofx, y, scale, 100, 0, 100, (int)0x64, (int)0x00, (int)0x00, (int)0x00, 0, 0, 0);
			// While add is 0, the highlight pattern 161 sits on the sel tab. During a slide it is
			// drawn once after the loop instead.
			if (i == sel && add == 0) {
				this.draw_ptn_sub2(app, 161, x - width / 2 - (max - 1) * (ofx / 2) + i * ofx, y, scale, 100, 0, 100, (int)0x64, (int)0x00, (int)0x00, (int)0x00, 0, 0, 0);
			}
		}
		if (add != 0) {
			// The highlight moves left of sel by ofx*add/dist, with 65535 scaling before the
			// divide by dist. Example: ofx 20, dist 4, add 1 gives 20*65535/4 = 327675, then
			// *1/65535 = 5 pixels.
			this.draw_ptn_sub2(app, 161, x - width / 2 - (max - 1) * (ofx / 2) + sel * ofx - ofx * 65535 / dist * add / 65535, y, scale, 100, 0, KEY_DIR_ANA_ALL, 100, (int)0x00, (int)0x00, (int)0x00, 0, 0, 0);
		}
	}

	/// <summary>
	/// -1 in both fields means no finger is tracked and no tab is held.
	/// </summary>
	private void page_window_touch_init(GameLib app) {
		page_window_touch_id = -1;
		page_window_touch_idx = -1;
	}

	/// <summary>
	/// Returns 0, or a tab index plus 1 when a tracked press on a tab is followed by a frame where
	/// that finger's previous position is still on the same tab. Up to 3 touch points are scanned.
	/// Hit tests use the page_window_draw layout, KEY_DIR_14 pixels tall, with strict bounds, so a
	/// touch exactly on an edge misses.
	/// </summary>
	private int page_window_touch_ctrl( GameLib app, int x, int y, int width, int ofx, int max, int sel )
	{
		int i;
		int q = 0;
		int x2;
		int res = 0;
		// Screen offsets are added so the layout coordinates can be compared with the touch
		// coordinates.
		x += screen_ofx;
		y += screen_ofy;
		for (i = 0; i < 3; i++)
		{
			// Only touches that are down now but were up on the previous frame, meaning new
			// presses, are considered here.
			if ((int)touch_pos_x[i] != -1 && (int)last_touch_pos_x[i] == -1)
			{
				if (page_window_touch_id == -1 || page_window_touch_id == i)
				{
					for (q = 0; q < max; q++)
					{
						x2 = x - width / 2 - (max - 1) * (ofx / 2) + q * ofx;
						if (first_touch_pos_x[i] > x2 && first_touch_pos_x[i] < x2 + width &&
							first_touch_pos_y[i] > y && first_touch_pos_y[i] < y + KEY_DIR_14)
						{
							break;
						}
						else if (page_window_touch_id != -1 && 
								 touch_pos_x[i] > x2 && touch_pos_x[i] < x2 + width &&
								 touch_pos_y[i] > y && touch_pos_y[i] < y + KEY_DIR_14)
						{
							break;
						}
					}
					// q < max means the inner loop stopped on a hit, so the outer scan stops with
					// i on that finger.
					if (q < max)
					{
						break;
					}
				}
			}
		}
		if (i < 3)
		{
			// The first hit records the finger and tab. A later hit on a different tab clears the
			// tab index, and nothing is returned until the state is reset.
			if (page_window_touch_id == -1)
			{
				page_window_touch_id = i;
				page_window_touch_idx = q;
			}
			else if (page_window_touch_idx != -1 && page_window_touch_idx != q)
			{
				page_window_touch_idx = -1;
			}
		}
		else
		{
			// With no new press on a tab this frame, only a held tab can produce a result: the
			// tracked finger's previous-frame position must lie inside that same tab.
			if (page_window_touch_idx != -1)
			{
				for (i = 0; i < 3; i++)
				{
					if ( (int)last_touch_pos_x[i] != -1 && page_window_touch_id == i)
					{
						for (q = 0; q < max; q++)
						{
							x2 = x - width / 2 - (max - 1) * (ofx / 2) + q * ofx;
							if (last_touch_pos_x[i] > x2 && last_touch_pos_x[i] < x2 + width &&
								last_touch_pos_y[i] > y && last_touch_pos_y[i] < y + KEY_DIR_14)
							{
								break;
							}
						}
						if (q < max)
						{
							if (page_window_touch_idx == q)
							{
								break;
							}
						}
					}
				}
				if (i < 3)
				{
					res = page_window_touch_idx + 1;
				}
			}
			// Both fields are reset on every frame without a new tab hit, whether a result was
			// produced or not.
			page_window_touch_id = -1;
			page_window_touch_idx = -1;
		}
		return res;
	}

	private void menu_madou_labo_init( GameLib app )
	{
		// The current selSys is kept in show_quest, narrowed to sbyte, before the cursor fields
		// are reset.
		app.show_quest = (sbyte)app.selSys;
		app.sftKeyChg = 3;
		app.sftKeyChg2 = 0;
		app.selCurPos = 0;
		app.sub_cock_draw_cancel_flg = 1;
		this.hard_key_init(app, 3, 0, 0, 0, 0);
		this.draw_2d_req_init(app);
		this.add_menu(new gameSystem.Delegate(menu_madou_labo_ctrl), new gameSystem.Delegate(menu_madou_labo_draw), new gameSystem.Delegate(menu_madou_labo_ret));
		// Chart id 4 belongs to this screen and is checked again on each ctrl call.
		if (this.menu_chart_check(app, 4))
		{
			this.menu_chart_init(app, 4);
		}
	}

	private void  menu_madou_labo_ctrl( GameLib app )
	{
		int func = 0;
		if (this.menu_chart_check(app, 4))
		{
			this.menu_chart_ctrl(app, 4);
			return;
		}
		// Choices are read only while no move key is held. Otherwise hard_key_ctrl moves the
		// cursor.
		if ((app.joyCnt & DEF_KEY_MOVE) == (long)0)
		{
			if ((app.joyTrg & _KEY_DIR_SELECT) != (long)0)
			{
				// SELECT turns the hard-key cursor into its shortcut bit through sc_key_tbl, so
				// pad and touch picks share the same test below.
				app.joyOldOffTrg |= gameSystem.sc_key_tbl[(int)app.hard_key_now];
			}
			if ((app.joyOldOffTrg & _KEY_DIR_NUM) != (long)0)
			{
				int idx = this.get_sc_key_idx(app.joyOldOffTrg & _KEY_DIR_NUM);
				if ((int)app.selCurPos != idx)
				{
					app.selCurPos = (short)idx;
				}
				func = 1;
			}
			if (func != 0)
			{
				this.snd_req_sub(app, KEY_DIR_10, 1);
				if (func == 1)
				{
					// labo_flg set with otachidai_flg cleared selects which zukan variant
					// menu_zukan_init opens, as opposed to the companion screen's call.
					app.otomon_labo_flg = true;
					app.otomon_otachidai_flg = false;
					app.otomon_zukan_flg = true;
					this.menu_zukan_init(app);
				}
			}
		}
		else
		{
			this.hard_key_ctrl(app);
		}
	}

	/// <summary>
	/// Draws two panels (s = 0, 1), each with 6 slots in 2 columns of 3. Slot i sits in column i/3,
	/// 224 px apart, and row i%3, 104 px apart. scr_hensu[3483+s*6+i] holds a slot's member or -1,
	/// scr_hensu[3481+s] the level shown plus 1, and scr_hensu[3495+s] the next-exp figure.
	/// Example: s 1, i 4 reads index 3493, column 1, row 1.
	/// </summary>
	private void menu_madou_labo_draw(GameLib app) {
		int i, w, h, xw, yw, idx, s;
		int ofs = font_size / 2;
		String[] str00 = {"物理戦略会議場", "魔法戦略会議場"};
		String[] str01 = { "威力：", "魔力：" };
		String[] e_str00 = {"P. Strategy Room", "M. Strategy Room"};
		String[] e_str01 = { "STR: ", "FCE: " };
		this.window_draw(app, 0, 0, 960, 640, 1, 0, 100, 100);
		this.window_draw(app, KEY_DIR_2, 8, 928, 92, KEY_DIR_18, 0, 100, 100);
		this.__setColor(app, 0xFFFFFF);
		if (japan) {
			this.drawString_sub(app, "会議場に仲間を配置して戦闘を行うと、会議レベルがアップし、", 480, KEY_DIR_6, 9);
			this.drawString_sub(app, "攻撃で敵に与えるダメージや、回復スキルの癒力が増加します。", 480, 58, 9);
		} else {
			this.drawString_sub(app, "Companions in strategy room during battle will cause it to level up,", 480, KEY_DIR_6, 9);
			this.drawString_sub(app, "damage dealt increases, and restorative skills become more powerful.", 480, 58, 9);
		}
		for (s = 0; s < 2; s++) {
			this.setFont(0, KEY_DIR_10);
			xw = 72 + s * 420;
			yw = 152;
			this.window_draw(app, xw, yw, 396, 376, 1, 2, 100, 100);
			this.window_draw(app, 132 + s * 420, 536, 264, KEY_DIR_ANA_ALL3, 1, 0, 100, 100);
			for (i = 0; i < 6; i++) {
				w = xw + KEY_DIR_30 + (i / 3) * 224;
				h = yw + KEY_DIR_26 + (i % 3) * 104;
				int csr = 4;
				// hard_key_now counts slots 0..11 across both panels, and a match adds the 0x4000
				// bit to the cursor style when sys_save[KEY_DIR_17] is set.
				if ((int)app.sys_save[KEY_DIR_17] != 0 && (int)app.hard_key_now == s * 6 + i) {
					csr |= 0x4000;
				}
				this.draw_win_cur_area(app, w, h, 84, 92, csr, 14 + s * 6 + i);
				int trans_mode;
				if (i / 3 == 0) {
					trans_mode = 3;
					app.trans_mode = 4;
				} else {
					trans_mode = 3;
				}
				// -1 marks an empty slot, which gets only its frame.
				if (app.scr_hensu[3483 + s * 6 + i] != -1) {
					idx = this.otomon_para_get(app, app.scr_hensu[3483 + s * 6 + i], KEY_DIR_8, -1);
					// The animation frame comes from sysTim modulo KEY_DIR_26, so it loops with
					// the system timer.
					int ptn = this.chr_pat_get(app, idx, trans_mode, (int)app.sysTim % KEY_DIR_26);
					this.gchr_draw_chr(app, (int)chr_ptn_idx_tbl[idx][1], w + KEY_DIR_28 - KEY_DIR_16, h + KEY_DIR_MENU - KEY_DIR_4, (short)ptn, 100, 100, 0, 0);
					app.trans_mode = 0;
					this.nakama_star_draw(app, w + KEY_DIR_27, h + 74, this.otomon_para_get(app, app.scr_hensu[3483 + s * 6 + i], 6, -1), 0);
				}
				// trans_mode is cleared after every slot, so a value set for the first column does
				// not carry into later draws.
				app.trans_mode = 0;
			}
			this.draw_ptn_sub(app, 244, xw + 138, yw + KEY_DIR_30, 200, 200, 0);
			if (japan) {
				this.drawString("会議レベル：", xw + 16, yw + 8);
				this.draw_kazu_img(app, app.scr_hensu[3481 + s] + 1, 1, xw + 170 + KEY_DIR_SC_UP, yw + KEY_DIR_SC_DN, 0, 1, 0);
			} else {
				this.drawString("Strategy Level: ", xw + 16, yw + 8);
				this.draw_kazu_img(app, app.scr_hensu[3481 + s] + 1, 1, xw + 170 + KEY_DIR_SC_UP + KEY_DIR_4, yw + KEY_DIR_SC_DN - 1, 0, 1, 0);
			}
			if (japan) {
				this.drawString(str01[s], xw + 248, yw + 8);
			} else {
				this.drawString(e_str01[s], xw + 248, yw + 8);
			}
			// Level 0 shows a flat 100. Higher levels show 100 plus labo_kyouka_dat_get for that
			// panel.
			if ((int)app.scr_hensu[3481 + s] == 0) {
				this.draw_kazu_img(app, 100, 1, xw + 344, yw + KEY_DIR_SC_DN, 0, 1, 0);
			} else {
				this.draw_kazu_img(app, 100 + this.labo_kyouka_dat_get(app, s), 1, xw + 344, yw + KEY_DIR_SC_DN, 0, 1, 0);
			}
			this.drawString_sub(app, "％", xw + 344 + KEY_DIR_2, yw + 8, 8);
			if (japan) {
				this.drawString("Next Exp：", xw + KEY_DIR_SC_UP, yw + 345);
			} else {
				this.drawString("Next Exp: ", xw + KEY_DIR_SC_UP, yw + 345);
			}
			// At level 99 or above, minus_draw_img is drawn in place of the next-exp number.
			if ((int)app.scr_hensu[3481 + s] >= 99) {
				this.minus_draw_img(app, xw + 148 + KEY_DIR_SC_UP, yw + 349, 3, 0, 14);
			} else {
				this.draw_kazu_img(app, (int)app.scr_hensu[3495 + s], 1, xw + 148 + KEY_DIR_SC_UP, yw + 349, 0, 1, 0);
			}
			this.setFont(0, KEY_DIR_16);
			this.__setColor(app, 0xFFFFFF);
			if (japan) {
				this.drawStringCenter(str00[s], 132 + s * 420 + 132, 547);
			} else {
				this.drawStringCenter(e_str00[s], 132 + s * 420 + 132, 547);
			}
		}
		// The chart is drawn last, over both panels.
		this.menu_chart_draw(app);
	}

	/// <summary>
	/// Restores the parent menu state with selMnu 8, rebuilds its selection, removes this menu and
	/// requests a resource unload. It then collects garbage, waits for finalizers and collects
	/// again, so objects released by finalizers are also reclaimed.
	/// </summary>
	private void menu_madou_labo_ret(GameLib app) {
		app.sftKeyChg = 3;
		app.sftKeyChg2 = 0;
		app.selMnu = 8;
		app.sub_cock_draw_cancel_flg = 0;
		app.selCurPos = 0;
		this.draw_2d_req_init(app);
		this.sel_ctrl_sub_init(app, 2, app.selMnu, 10, 5, 1);
		this.kill_menu();
		GSYS.res_unload_req_flg = 1;
		System.GC.Collect();
		System.GC.WaitForPendingFinalizers();
		System.GC.Collect();
	}

	/// <summary>
	/// star_num counts half stars. In mode 0, full pattern 263 (worth 2) and a trailing half
	/// pattern 264 are centred on x, 14 px apart. Example: 5 gives offs (2+1)*7 = 21 and draws at
	/// x-21, x-7 and x+7. Any other mode always draws 5 left-aligned places, KEY_DIR_12 apart, each
	/// full, half or empty.
	/// </summary>
	private void nakama_star_draw(GameLib app, int x, int y, int star_num, int mode = 0) {
		int i;
		if (mode == 0) {
			int offs = (star_num / 2 + star_num % 2) * 7;
			for (i = 0; i < star_num / 2; i++) {
				this.draw_ptn(app, 263, x - offs + i * 14, y);
			}
			if ((star_num % 2) != 0) {
				this.draw_ptn(app, 264, x - offs + i * 14, y);
			}
		} else {
			for (i = 0; i < 5; i++) {
				if ((i * 2) < star_num) {
					// Exactly one half left draws the empty pattern with the half pattern on top.
					// Example: 7 gives full, full, full, half, empty.
					if (star_num - (i * 2) == 1) {
						this.draw_ptn_sub(app, KEY_DIR_22, x + i * KEY_DIR_12, y, 100, 100, 0);
						this.draw_ptn_sub(app, KEY_DIR_21, x + i * KEY_DIR_12, y, 100, 100, 0);
					} else {
						this.draw_ptn_sub(app, KEY_DIR_20, x + i * KEY_DIR_12, y, 100, 100, 0);
					}
				} else {
					this.draw_ptn_sub(app, KEY_DIR_22, x + i * KEY_DIR_12, y, 100, 100, 0);
				}
			}
		}
	}

	private void menu_nakama_init(GameLib app) {
		app.sftKeyChg = 3;
		app.sftKeyChg2 = 0;
		// The cursor starts on the slot stored in scr_hensu[4455], and the selection range is the
		// current nakama_slot_now_max.
		app.selCurPos = app.scr_hensu[4455];
		app.selPos = 0;
		app.selSys = 0;
		app.selOdr = 0;
		app.sub_cock_draw_cancel_flg = 1;
		this.sel_ctrl_sub_init(app, 1, app.selCurPos, this.nakama_slot_now_max(app), 1, 1);
		this.hard_key_init(app, 1, 0, 0, this.leader_num_get(app), 0);
		this.menu_flick_init(app);
		this.page_window_touch_init(app);
		this.draw_2d_req_init(app);
		app.sub_cock_draw_cancel_flg = 1;
		this.add_menu(new gameSystem.Delegate(menu_nakama_ctrl), new gameSystem.Delegate(menu_nakama_draw), new gameSystem.Delegate(menu_nakama_ret));
		if (this.menu_chart_check(app, 6)) {
			this.menu_chart_init(app, 6);
		}
	}

	/// <summary>
	/// selSys 0 browses slots with flicks, page tabs and shortcut keys. selSys 1 is a yes/no prompt
	/// driven by selAsk. app.itemIdxSta carries the new slot, and selCurPos is copied from it at
	/// the end, which may change the hard-key layout.
	/// </summary>
	private void menu_nakama_ctrl(GameLib app) {
		if (this.menu_chart_check(app, 6)) {
			this.menu_chart_ctrl(app, 6);
			return;
		}
		int func = 0;
		int t = 0;
		int ret;
		int slot_max = this.nakama_slot_now_max(app);
		int preCsr = (int)app.selCurPos;
		if ((int)app.selSys == 0) {
			// A flick takes priority. Results 2 and 3 jump to the first or last slot.
			ret = this.menu_flick_chk(app, (int)app.selCurPos, slot_max - 1);
			if (ret == 0) {
				ret = this.page_window_touch_ctrl(app, 480, 530, KEY_DIR_8, KEY_DIR_22, slot_max, (int)app.selCurPos);
				if (ret > 0) {
					// A tab tap returns index+1. Tapping the current slot only resets the touch
					// state.
					if (ret - 1 != (int)app.selCurPos) {
						this.snd_req_sub(app, KEY_DIR_10, 1);
						this.menu_flick_set(app, ret - 1, (int)app.selCurPos, 1, 0);
					} else {
						this.page_window_touch_init(app);
					}
				}
			} else {
				if (ret == 2) {
					this.menu_flick_set(app, 0, (int)app.selCurPos, 1, 1);
				} else if (ret == 3) {
					this.menu_flick_set(app, slot_max - 1, (int)app.selCurPos, 1, 1);
				}
			}
			if (ret == 0 && (app.joyCnt & DEF_KEY_MOVE) == (int)0) {
				if ((app.joyTrg & _KEY_DIR_SELECT) != (int)0) {
					app.joyOldOffTrg |= gameSystem.sc_key_tbl[(int)app.hard_key_now];
				}
				// Each bit group picks an action: 0x007FC000 opens zukan at that index, 0x03800000
				// opens menu_kizuna_init but only when scr_hensu[1] is at least 75, 0x04000000
				// saves the current slot, 0x08000000 opens the full zukan, and _KEY_DIR_14 enters
				// the prompt.
				if ((app.joyOldOffTrg & (int)0x007FC000) != (int)0) {
					int idx = this.get_sc_key_idx((int)app.joyOldOffTrg & (int)0x007FC000);
					if ((int)app.selPos != idx) {
						app.selPos = (short)idx;
					}
					func = 1;
					t = 1;
				} else if ((app.joyOldOffTrg & (int)0x03800000) != (int)0) {
					if ((int)app.scr_hensu[1] >= 75) {
						// The second group's key index is shifted down by 9 to give selOdr.
						app.selOdr = this.get_sc_key_idx((int)app.joyOldOffTrg & (int)0x03800000) - 9;
						func = 2;
						t = 1;
					}
				} else if ((app.joyOldOffTrg & 0x04000000) != 0) {
					func = 3;
					t = 1;
				} else if ((app.joyOldOffTrg & 0x08000000) != 0) {
					func = 4;
					t = 1;
				} else if ((app.joyOldOffTrg & _KEY_DIR_14) != 0) {
					func = 5;
					t = 1;
				}
				if (func != 0) {
					this.snd_req_sub(app, KEY_DIR_10, 1);
					if (func == 1) {
						app.otomon_labo_flg = false;
						app.otomon_otachidai_flg = false;
						app.otomon_zukan_flg = true;
						this.menu_zukan_init(app);
						return;
					} else if (func == 2) {
						app.nakama_jump_flg = true;
						this.menu_kizuna_init(app);
						return;
					} else if (func == 3) {
						// The current slot becomes the saved one, the hard-key cursor moves one
						// column, and scr_hensu 937..939 and 945..947 are cleared.
						app.scr_hensu[4455] = app.selCurPos;
						app.hard_key_x++;
						this.hard_key_init(app, 1, (int)app.hard_key_x, (int)app.hard_key_y, this.leader_num_get(app), 0);
						int a;
						for (a = 0; a < 3; a++) {
							app.scr_hensu[937 + a] = 0;
							app.scr_hensu[945 + a] = 0;
						}
					} else if (func == 4) {
						app.otomon_labo_flg = false;
						app.otomon_otachidai_flg = false;
						app.otomon_zukan_flg = true;
						app.otomon_zukan_all_flg = true;
						this.menu_zukan_init(app);
						return;
					} else if (func == 5) {
						app.selSys = 1;
					}
				}
			} else {
				this.hard_key_ctrl(app);
			}
			// Paging wraps around: going up from slot 0 or down from the last slot jumps through
			// menu_flick_set. Otherwise a scroll speed of +1 or -1 starts the slide.
			if ((app.joyTrg & _KEY_DIR_SC_UP) != (int)0 || Input_GetButtonDown(9)) {
				this.snd_req_sub(app, KEY_DIR_9, 1);
				if ((int)app.selCurPos > 0) {
					app.menu_pos_add_x = 0;
					app.menu_pos_spd_x = 1;
				} else {
					this.menu_flick_set(app, this.nakama_slot_now_max(app) - 1, (int)app.selCurPos, 1, 1);
				}
			} else if ((app.joyTrg & _KEY_DIR_SC_DN) != (int)0 || Input_GetButtonDown(8)) {
				this.snd_req_sub(app, KEY_DIR_9, 1);
				if ((int)app.selCurPos < this.nakama_slot_now_max(app) - 1) {
					app.menu_pos_add_x = 0;
					app.menu_pos_spd_x = -1;
				} else {
					this.menu_flick_set(app, 0, (int)app.selCurPos, 1, 1);
				}
			}
			app.itemIdxSta = (int)app.selCurPos;
			// menu_flick_ctrl advances itemIdxSta by reference. A pending flick jump index
			// replaces it and is then cleared.
			ret = this.menu_flick_ctrl(app, ref app.itemIdxSta, 1);
			if (ret != 0 && (int)app.menu_flick_jump_idx >= 0) {
				app.itemIdxSta = (int)app.menu_flick_jump_idx;
				app.menu_flick_jump_idx = -1;
				app.menu_flick_jump_csr = -1;
			}
		} else if ((app.joyCnt & DEF_KEY_MOVE) == (int)0) {
			if ((app.joyOldOffTrg & (int)0x60000000) != (int)0) {
				// The key index is shifted by KEY_DIR_1 to give the prompt answer.
				app.selAsk = this.get_sc_key_idx((int)app.joyTrg & (int)0x60000000) - KEY_DIR_1;
				func = 1;
				t = 1;
			}
			if (func != 0 || (app.joyTrg & _KEY_DIR_SELECT) != (int)0) {
				this.snd_req_sub(app, KEY_DIR_10, 1);
				app.selSys = 0;
				// A nonzero selAsk is the yes answer. It needs kakin_dat_get to be at least
				// KEY_DIR_ANA_ALL, then increments and saves sys_save[145], deducts 50 and reports
				// slot selCurPos+1.
				if ((int)app.selAsk != 0) {
					if (this.kakin_dat_get(app) >= KEY_DIR_ANA_ALL) {
						app.sys_save[145]++;
						this.data_idx_save(app, app.sys_save, 0, 0, (int)0x164);
						this.kakin_dat_add(app, -50, 1);
						this.kakin_point_update(app);
						this.sel_ctrl_sub_init(app, 1, (int)app.selCurPos, this.nakama_slot_now_max(app), 1, 1);
						this.hard_key_init(app, 0, 0, 0, this.leader_num_get(app), 0);
						if (japan) {
							this.dialog(app, "スロット" + this.get_str_large_num(app, (int)app.selCurPos + 1, 1) + "を解放しました。");
						} else {
							this.dialog(app, "Slot: " + this.get_str_large_num(app, (int)app.selCurPos + 1, 1) + " unlocked!");
						}
					} else {
						if (japan) {
							this.dialog(app, "天星石が足りませんでした。");
						} else {
							this.dialog(app, "Insufficient ALP!");
						}
					}
				}
			}
		} else if ((app.joyCnt & (long)0xC0) != 0) {
			this.snd_req_sub(app, KEY_DIR_9, 1);
			app.selAsk = (app.selAsk + 1) & 1;
		}
		app.selCurPos = (short)app.itemIdxSta;
		if (preCsr != (int)app.selCurPos) {
			slot_max = this.nakama_slot_now_max(app);
			// On a slot change the hard-key layout is rebuilt: layout 2 for the last slot when the
			// count is not 9, layout 1 for the saved slot, and layout 0 otherwise.
			if ((int)slot_max != 9 && (int)app.selCurPos == slot_max - 1) {
				this.hard_key_init(app, 2, 0, 0, 0, 0);
			} else if ((int)app.scr_hensu[4455] != (int)app.selCurPos) {
				this.hard_key_init(app, 0, 0, 0, this.leader_num_get(app), 0);
			} else if ((int)app.scr_hensu[4455] == (int)app.selCurPos) {
				this.hard_key_init(app, 1, 0, 0, this.leader_num_get(app), 0);
			}
		}
	}
}

/*
 * Draws one frame of the post-battle result screen and also advances its animations, so it changes
 * game state as well as drawing. It first draws the totals header, the hit-count box and an
 * optional countdown. Inside a clip region it draws one panel per party member with that member's
 * companions, then runs the skill slide-in and level-up counters, which apply pending level-ups.
 * Depending on the bits of result_phase, it then draws either the chest dialog or the item-drop
 * window that opens over several frames. It ends by flushing the queued 2D effects and clearing
 * the shared draw counter. It relies on per-character arrays that are indexed by battle slot and
 * kept in sync across frames.
 */
using System.Text;

public partial class gameSystem
{
	void btl_pha_result_draw(GameLib app)
	{
		int chr;
		int col;
		int mem_mx;
		int i, k, tbl_idx;
		string skill_name;

		// Set by the first level-up effect requested this frame, so that only that request passes
		// 1 as the last argument to draw_2d_req and every later one passes 0.
		bool lvup_efe_req = false;
		// Horizontal and vertical nudges applied to the header labels and numbers; the vertical
		// one differs by language so both fonts line up.
		int uv_offset = 0;
		int uv_offset2 = 0;
		
		// Party member count; battle slots at or past this index are drawn with the alternate x
		// offsets in the skill panels below.
		mem_mx = leader_num_get(app);

		// The window flag bit is cleared in one game phase and set in every other phase, on every
		// frame this screen is drawn.
		if(app.gamPha == KEY_DIR_ASTER)
		{
			shared_data.sys_window_flg &= ~32;
		}
		else
		{
			shared_data.sys_window_flg |= KEY_DIR_18;
		}

		// Registers input region 14 over the whole screen, shifted by the screen offset so it also
		// covers the margins.
		sys_key_req(14, -screen_ofx, -screen_ofy, screen_width, screen_height, 1, 2);

		window_draw(app, 136, 0, 688, 88, KEY_DIR_18, 1, 100, 100);

		int expOffX = 130;
		int expY = 0;
		
		set_font_type2(KEY_DIR_16);

		__setColor(app, 0xFFFFFF);

		if(japan)
		{
			uv_offset = KEY_DIR_6;
			uv_offset2 = -4;

			drawString_sub(app, "獲得 EXP", uv_offset + expOffX + KEY_DIR_SC_UP, expY + 10, 0);
			drawString_sub(app, "ＦＰ", uv_offset + expOffX + 280, expY + 10, 0);
			drawString_sub(app, "お金", uv_offset + expOffX + 460, expY + 10, 0);
			drawString_sub(app, "ボーナス", uv_offset + expOffX + KEY_DIR_SC_UP, expY + KEY_DIR_SHARP, 0);
		}
		else
		{
			//Default English
			uv_offset = KEY_DIR_6;
			uv_offset2 = -5;
			drawString_sub(app, "EXP Earned: ", uv_offset + expOffX + KEY_DIR_SC_UP, expY + 10, 0);
			drawString_sub(app, "FP: ", uv_offset + expOffX + 280, expY + 10, 0);
			drawString_sub(app, "Gold: ", uv_offset + expOffX + 460, expY + 10, 0);
			drawString_sub(app, "Bonus: ", uv_offset + expOffX + KEY_DIR_SC_UP, expY + KEY_DIR_SHARP, 0);
		}

		int hit_count_offset = 0;

		// When script slot 4308 is 1, a countdown box is drawn at the bottom left, and the
		// hit-count box is moved 287 pixels left to make room for it.
		if(app.scr_hensu[4308] == 1)
		{
			hit_count_offset = -287;
			window_draw(app, 392, 584, 550, KEY_DIR_ANA_ALL3, 1, 0, 100, 100);
			if(japan)
			{
				drawString_sub(app, "ドロップの秘宝　残り時間", 408, 594, 0);
			}
			else
			{
				drawString_sub(app, "Secret Drop - Time Left: ", 408, 594, 0);
			}

			long now_server_time = (long)now_get_game_time(app) / 1000L;
			// Slots 4305 to 4307 hold hours, minutes and seconds, folded into seconds here. The
			// countdown runs one hour (3600 s) from that moment. Example: a stored 10:00:00 gives
			// 36000, and a game time of 38100 s leaves 36000 + 3600 - 38100 = 1500 s, shown as
			// 00:25:00.
			long get_time = (long)app.scr_hensu[4305] * 3600L + app.scr_hensu[4306] * 60L + (long)app.scr_hensu[4307];
			long left_time = get_time + 3600L - now_server_time;
			long hour = left_time / 3600L;
			long minute = left_time % 3600L / 60L;
			long second = left_time % 60L;
			// After expiry left_time is negative and C# division truncates toward zero. For -30 s,
			// hour and minute come out as 0 while second is -30, so each part is clamped
			// separately and the display reads 00:00:00.
			if(hour < 0L)
			{
				hour = 0L;
			}
			if(minute < 0L)
			{
				minute = 0L;
			}
			if(second < 0L)
			{
				second = 0L;
			}

			draw_kazu_img(app, hour, 2, 792, 602, 0, 1, 0);
			draw_kazu_img(app, minute, 2, 838, 602, 0, 1, 0);
			draw_kazu_img(app, second, 2, 890, 602, 0, 1, 0);
			// Pattern 11 is drawn twice as the separators between the hour, minute and second
			// digits.
			draw_ptn_sub(app, 11, 808, 602, 100, 100, 0);
			draw_ptn_sub(app, 11, 856, 602, 100, 100, 0);
		}

		window_draw(app, 320 + hit_count_offset, 584, 320, KEY_DIR_ANA_ALL3, 1, 0, 100, 100);
		if (japan)
		{
			drawString_sub(app, "最大HIT数", 340 + hit_count_offset, 594, 0);
			drawString_sub(app, "HIT", 576 + hit_count_offset, 594, 0);
			draw_kazu_img(app, (long)app.skl_combo_draw_num_max, 1, 548 + hit_count_offset, 602, 0, 1, 0);
		}
		else
		{
			drawString_sub(app, "Max Hit Count: ", 340 + hit_count_offset, 594, 0);
			drawString_sub(app, "HIT", 576 + hit_count_offset, 594, 0);
			draw_kazu_img(app, (long)app.skl_combo_draw_num_max, 1, 548 + hit_count_offset, 600, 0, 1, 0);
		}

		// Both branches draw the same numbers at the same positions; only the labels above differ
		// by language.
		if(japan)
		{
			draw_kazu_img(app, (long)app.btl_get_exp, 1, uv_offset + 136 + 244, uv_offset2 + KEY_DIR_6, 0, 1, 0);
			draw_kazu_img(app, (long)app.btl_get_skill_point, 1, uv_offset + 136 + 412, uv_offset2 + KEY_DIR_6, 0, 1, 0);
			draw_kazu_img(app, (long)app.btl_get_gold, 1, uv_offset + 136 + 624, uv_offset2 + KEY_DIR_6, 0, 1, 0);
		}
		else
		{
			draw_kazu_img(app, (long)app.btl_get_exp, 1, uv_offset + 136 + 244, uv_offset2 + KEY_DIR_6, 0, 1, 0);
			draw_kazu_img(app, (long)app.btl_get_skill_point, 1, uv_offset + 136 + 412, uv_offset2 + KEY_DIR_6, 0, 1, 0);
			draw_kazu_img(app, (long)app.btl_get_gold, 1, uv_offset + 136 + 624, uv_offset2 + KEY_DIR_6, 0, 1, 0);
		}



		// Bonus amounts are drawn in yellow on the row below the base totals.
		__setColor(app, 0xFFF000);

		if(japan)
		{
			draw_kazu_img(app, (long)app.btl_get_exp_bonus, 1, uv_offset + 136 + 244, uv_offset2 + 8 + KEY_DIR_SHARP, 0, 1, 0);
			draw_kazu_img(app, (long)app.btl_get_skill_point_bonus, 1, uv_offset + 136 + 412, uv_offset2 + 8 + KEY_DIR_SHARP, 0, 1, 0);
			draw_kazu_img(app, (long)app.btl_get_gold_bonus, 1, uv_offset + 136 + 624, uv_offset2 + 8 + KEY_DIR_SHARP, 0, 1, 0);
		}
		else
		{
			draw_kazu_img(app, (long)app.btl_get_exp_bonus, 1, uv_offset + 136 + 244, uv_offset2 + 14 + KEY_DIR_SHARP, 0, 1, 0);
			draw_kazu_img(app, (long)app.btl_get_skill_point_bonus, 1, uv_offset + 136 + 412, uv_offset2 + 14 + KEY_DIR_SHARP, 0, 1, 0);
			draw_kazu_img(app, (long)app.btl_get_gold_bonus, 1, uv_offset + 136 + 624, uv_offset2 + 14 + KEY_DIR_SHARP, 0, 1, 0);
		}

		// Begin Clip

		setClipPush();
		// The clip is 952 pixels wide starting at x = 4, and extends screen_ofy above and below
		// the screen. Panels that slide in from the sides are therefore cut at the frame edges. It
		// stays active through all three per-character loops and is popped after them.
		setClip(4, -screen_ofy, 952, 640 + screen_ofy * 2);

		// First pass: the static panel for each battle slot. Rows are 160 px apart from y = 100,
		// so slot 2 starts at y = 420.
		for(chr = 0; chr < app.btl_ply_max; chr++)
		{
			int draw_x;
			int draw_y;

			draw_x = 4;
			draw_y = 100 + 160 * chr;

			window_draw(app, draw_x, draw_y, 952, 152, 1, 0, 100, 100);

			// A member with no companions has the portrait block moved right by 274 so it sits
			// near the middle. Otherwise a two-pixel vertical divider is drawn between the member
			// block and the companion block.
			if(nakama_kazu_get(app, app.scr_hensu[1211 + chr]) <= 0)
			{
				draw_x += 274;
			}
			else
			{
				drawLinePoly(draw_x + 356 - KEY_DIR_8, draw_y + KEY_DIR_SC_UP, draw_x + 356 - KEY_DIR_8, draw_y + KEY_DIR_SC_UP + 128, 0, 0xD2C290, 0);
				drawLinePoly(draw_x + 357 - KEY_DIR_8, draw_y + KEY_DIR_SC_UP, draw_x + 357 - KEY_DIR_8, draw_y + KEY_DIR_SC_UP + 128, 0, 0xD2C290, 0);
			}

			tbl_idx = app.scr_hensu[1211 + chr];

			// anim 
			int[] char_anim_ids = new int[]{298,304,302,300}; 
			// The table has only four entries, so the member's table index from slot 1211 + chr
			// must be 0 to 3, or this lookup throws.
			int anim_id = char_anim_ids[tbl_idx];
			// Picks anim_id for the first KEY_DIR_16 ticks of each 60-tick cycle and anim_id + 1
			// for the rest, giving a two-frame idle loop. The icon near the top right uses the
			// same timing.
			int char_anim = ((app.sysTim % 60) >= KEY_DIR_16) ? anim_id + 1 : anim_id;
			draw_ptn_sub(app, char_anim, draw_x + KEY_DIR_2, draw_y + KEY_DIR_16,
				 100, 100, 0);

			col = 0xFFFFFF;

			// Names of members whose battle HP is 0 or less are drawn grey; the colour is reset to
			// white right after the name.
			if(btl_chr_hp_get(app, chr) <= 0)
			{
				col = 0x949494;
			}

			__setColor(app, col);

			drawString_sub(app, get_chr_name(app, tbl_idx), draw_x + 98, draw_y + KEY_DIR_4, 0);

			col = 0xFFFFFF;

			__setColor(app, col);

			if(japan)
			{
				drawString_sub(app, "HP", draw_x + 98, draw_y + 106, 0);
				// Unlike the English branch, the Japanese branch does not add uv_offset to the
				// current-HP x position.
				draw_kazu_img(app, app.btl_chr_hp[chr], 1, draw_x + 240 - 70, draw_y + 117 - 3, 0, 1, 0);
			}
			else
			{
				drawString_sub(app, "HP: ", draw_x + 98, draw_y + 106, 0);
				draw_kazu_img(app, app.btl_chr_hp[chr], 1, uv_offset + draw_x + 240 - 70, draw_y + 117 - 3, 0, 1, 0);
			}

			//ＨＰ最大値
			if(japan)
			{
				draw_ptn(app, KEY_DIR_SC_UP, draw_x + 240 - KEY_DIR_MAX, draw_y + 117 - 2);
				draw_kazu_img(app, app.btl_chr_hp_max[chr], 1, draw_x + 240, draw_y + 117 - 4, 0, 1, 0);
			}
			else
			{
				draw_ptn(app, KEY_DIR_SC_UP, uv_offset + draw_x + 240 - KEY_DIR_MAX, draw_y + 117 - 2);
				draw_kazu_img(app, app.btl_chr_hp_max[chr], 1, uv_offset + draw_x + 240, draw_y + 117 - 4, 0, 1, 0);
			}

			//レベル
			if(japan)
			{
				drawString_sub(app, "Lv", draw_x + 260, draw_y + KEY_DIR_6, 0);
				// Stored levels are zero-based, so the display adds 1.
				draw_kazu_img(app, (long)(app.scr_hensu[899 + tbl_idx] + 1), 1, draw_x + 306, draw_y + KEY_DIR_16 - 2, 0, 1, 0);
			}
			else
			{
				drawString_sub(app, "Lv. ", draw_x + 260, draw_y + KEY_DIR_6, 0);
				draw_kazu_img(app, (long)(app.scr_hensu[899 + tbl_idx] + 1), 1, draw_x + 306 + 4, -2 + draw_y + KEY_DIR_16 - 2, 0, 1, -1);
			}


			//次のレベルまで
			if(japan)
			{
				drawString_sub(app, "Next EXP", draw_x + 98, draw_y + 62, 0);
				// The remaining EXP is read by sint_get from two consecutive script slots per
				// member, starting at slot 907.
				draw_kazu_img(app, (long)sint_get(app, app.scr_hensu, 907 + tbl_idx * 2), 1, draw_x + 304, draw_y + KEY_DIR_10 + KEY_DIR_MENU - 2, 0, 1, 0);
			}
			else
			{
				drawString_sub(app, "Next EXP: ", draw_x + 98, draw_y + 62, 0);
				draw_kazu_img(app, (long)sint_get(app, app.scr_hensu, 907 + tbl_idx * 2), 1, draw_x + 304, draw_y + KEY_DIR_10 + KEY_DIR_MENU - 2, 0, 1, 0);
			}

			int nakama_idx = nakama_kazu_get(app, app.scr_hensu[1211 + chr]);

			if(nakama_idx > 0)
			{
				for(k = 0; k < 3; k++)
				{
					// Slot 4455 selects a block of 9 companion entries, 3 per member table index.
					// Each entry is a companion number or -1 for an empty slot.
					int smitten = app.scr_hensu[4365 + app.scr_hensu[4455] * 9 + (app.scr_hensu[1211 + chr] * 3 + k)];
					int[] nakama_x_inc = new int[]{0, 302, -302};
					int[] nakama_y_inc = new int[]{0, KEY_DIR_22, KEY_DIR_22};

					// The offsets add up across iterations: slot 0 sits at the base, slot 1 at 302
					// px right and KEY_DIR_22 down, and slot 2 back at the base x and 2 ×
					// KEY_DIR_22 down. They are applied before the empty check, so an empty slot
					// still moves the next one.
					draw_x += nakama_x_inc[k];
					draw_y += nakama_y_inc[k];

					if(smitten == -1)
					{
						continue;
					}
					// The icon pattern is 291 plus a value read from the companion's parameters by
					// otomon_para_get.
					draw_ptn(app, 291 + otomon_para_get(app, smitten, KEY_DIR_6, -1), draw_x + 340, draw_y + KEY_DIR_4);

					if(japan)
					{
						drawString_sub(app, otomon_name[smitten], draw_x + 424 - KEY_DIR_14, draw_y + KEY_DIR_SC_UP, 0);
						drawString_sub(app, "Lv", draw_x + 424 - KEY_DIR_14, draw_y + KEY_DIR_30, 0);
						draw_kazu_img(app, (long)(app.scr_hensu[3759 + smitten] + 1), 1, draw_x + 472 - KEY_DIR_14, draw_y + KEY_DIR_ANA_ALL3, 0, 1, 0);

						drawString_sub(app, "Next FP", draw_x + 498 - KEY_DIR_14, draw_y + KEY_DIR_30, 0);
						// Companion levels are zero-based, so the Next FP amount is shown only
						// below display level 99. A companion at level 99 shows 0 instead.
						if(app.scr_hensu[3759 + smitten] + 1 < 99)
						{
							draw_kazu_img(app, (long)app.scr_hensu[4459 + smitten], 1, draw_x + 622 + KEY_DIR_SC_UP - KEY_DIR_14, draw_y + KEY_DIR_ANA_ALL3, 0, 1, 0);
						}
						else
						{
							draw_kazu_img(app, 0L, 1, draw_x + 622 + KEY_DIR_SC_UP - KEY_DIR_14, draw_y + KEY_DIR_ANA_ALL3, 0, 1, 0);
						}
					}
					else
					{
						//English otomon(pixie) stats
						drawString_sub(app, e_otomon_name[smitten], draw_x + 424 - KEY_DIR_14, draw_y + KEY_DIR_SC_UP, 0);
						drawString_sub(app, "Lv. ", draw_x + 424 - KEY_DIR_14, draw_y + KEY_DIR_30, 0);
						draw_kazu_img(app, (long)(app.scr_hensu[3759 + smitten] + 1), 1, draw_x + 472 - KEY_DIR_14 + 2 + 2, draw_y + KEY_DIR_ANA_ALL3, 0, 1, -1);
						drawString_sub(app, "Next FP: ", draw_x + 498 - KEY_DIR_14, draw_y + KEY_DIR_30, 0);
						if(app.scr_hensu[3759 + smitten] + 1 < 99)
						{
							draw_kazu_img(app, (long)app.scr_hensu[4459 + smitten], 1, draw_x + 622 + KEY_DIR_SC_UP - KEY_DIR_14 + 4, draw_y + KEY_DIR_ANA_ALL3, 0, 1, -1);
						}
						else
						{
							draw_kazu_img(app, 0L, 1, draw_x + 622 + KEY_DIR_SC_UP - KEY_DIR_14 + 4, draw_y + KEY_DIR_ANA_ALL3, 0, 1, -1);
						}
					}
				}
			}
		}
		
		// Small framed icon at the top right, using the same 60-tick two-frame toggle as the
		// portraits.
		window_draw(app, 850, 8, 80, 80, 1, 0, 100, 100);
		draw_ptn_sub(app, (((app.sysTim % 60) >= KEY_DIR_16) ? 337 : 336), 864, KEY_DIR_1, 100, 100, 0);

		// Second pass: the settled skill banner for members whose MOVE_END flag the third pass has
		// set. Slots are placed by btl_chr_area: the column is area / 3 at 460 px steps and the
		// row is area % 3 at 160 px steps from y = 82. For example, area 4 gives column 1 and row
		// 1, y = 242.
		for(chr = 0; chr < app.btl_ply_max; chr++)
		{
			int draw_x2;
			int draw_y2;
			string skill_string;
			tbl_idx = app.scr_hensu[1211 + chr];

			draw_x2 = KEY_DIR_6 + app.btl_chr_area[chr] / 3 * 460;
			draw_y2 = 82 + app.btl_chr_area[chr] % 3 * 160;

			if((app.btl_chr_flg[chr] & SYS_KEY_BUTTON_MOVE_END) != 0)
			{
				int lvup_nakama_x_offset = 0;
				if(chr >= mem_mx)
				{
					lvup_nakama_x_offset = KEY_DIR_ANA_ALL;
				}
				skill_string = string.Empty;
				// Once the slide counter has reached KEY_DIR_2, the banner shows the skill at the
				// current index. Before that it shows the previous index, if one exists, so a
				// banner does not go blank while the next one slides in.
				if(app.lvup_ani[0][chr] >= KEY_DIR_2)
				{
					if(japan)
					{
						// Skill numbers in btl_get_skill are one-based, hence the - 1 when
						// indexing the name table and the icon lookup.
						skill_string = GetSkillSyutokuName(app, chr, app.get_skill_tbl_idx[chr], skill_name_tbl[app.btl_get_skill[chr][(int)app.get_skill_tbl_idx[chr]] - 1]);
					}
					else
					{
						skill_string = GetSkillSyutokuName(app, chr, app.get_skill_tbl_idx[chr], e_skill_name_tbl[app.btl_get_skill[chr][(int)app.get_skill_tbl_idx[chr]] - 1]);
					}
					window_draw(
						app,
					draw_x2 + lvup_nakama_x_offset,
					draw_y2 + 116,
					840, KEY_DIR_ANA_ALL3, 1, 3, 100, 100);

					draw_ptn_sub2(
						app,
						get_skill_icon(app, app.btl_get_skill[chr][(int)app.get_skill_tbl_idx[chr]] - 1),
						draw_x2 + KEY_DIR_14 + lvup_nakama_x_offset,
						draw_y2 + 116 + 7,
						75, 75, 0, 100, 100, 0, 0,
						0, 0, 0, 0);
					__setColor(app, 0xFFFF00);
					drawString_sub(app, skill_string, draw_x2 + 81 + lvup_nakama_x_offset, draw_y2 + 116 + 8, 0);
				}
				else if(app.get_skill_tbl_idx[chr] - 1 != -1)
				{
					if(japan)
					{
						skill_string = GetSkillSyutokuName(app, chr, app.get_skill_tbl_idx[chr] - 1, skill_name_tbl[app.btl_get_skill[chr][app.get_skill_tbl_idx[chr] - 1] - 1]);
					}
					else
					{
						skill_string = GetSkillSyutokuName(app, chr, app.get_skill_tbl_idx[chr] - 1, e_skill_name_tbl[app.btl_get_skill[chr][app.get_skill_tbl_idx[chr] - 1] - 1]);
					}
					window_draw(app,
					draw_x2 + lvup_nakama_x_offset,
					draw_y2 + 116,
					840, KEY_DIR_ANA_ALL3, 1, 3, 100, 100);

					draw_ptn_sub2(
						app,
						get_skill_icon(app, app.btl_get_skill[chr][app.get_skill_tbl_idx[chr] - 1] - 1),
						draw_x2 + KEY_DIR_14 + lvup_nakama_x_offset,
						draw_y2 + 116 + 7,
						75, 75, 0, 100, 100, 0, 0, 0, 0, 0, 0);

					__setColor(app, 0xFFFF00);
					drawString_sub(app, skill_string, draw_x2 + 81 + lvup_nakama_x_offset, draw_y2 + 116 + 8, 0);
				}
			}
		}

		for(chr = 0; chr < app.btl_ply_max; chr++)
		{
			int draw_x3;
			int draw_y3;
			int skill_string_lvup_x_offset;
			tbl_idx = app.scr_hensu[1211 + chr];

			//width spacing between people
			draw_x3 = KEY_DIR_6 + app.btl_chr_area[chr] / 3 * 460;
			draw_y3 = 82 + app.btl_chr_area[chr] % 3 * 160;
			// Third pass: runs the slide-in while result_phase bit 4 is set and this member still
			// has skill entries below now_get_skill_max. It also runs level-ups and companion
			// level-ups.
			if((app.result_phase & 4) != 0 && app.get_skill_tbl_idx[chr] < now_get_skill_max(app, chr))
			{
				// For members below mem_mx the banner starts 320 px left of its final place, and
				// the offset shrinks by KEY_DIR_6 each frame as lvup_ani[0] grows. Other members
				// start from KEY_DIR_ANA_ALL + 320 and move the other way.
				skill_string_lvup_x_offset = (320 - app.lvup_ani[0][chr] * KEY_DIR_6) * -1;
				if(chr >= mem_mx)
				{
					skill_string_lvup_x_offset = KEY_DIR_ANA_ALL + (320 - app.lvup_ani[0][chr] * KEY_DIR_6);
				}
				//skill found
				if(app.btl_get_skill[chr][(int)app.get_skill_tbl_idx[chr]] != -1 && app.lvup_ani[0][chr] < KEY_DIR_2)
				{
					if(japan)
					{
						skill_name = GetSkillSyutokuName(app, chr, app.get_skill_tbl_idx[chr], skill_name_tbl[(int)app.btl_get_skill[chr][(int)app.get_skill_tbl_idx[chr]] - 1]);
					}
					else
					{
						skill_name = GetSkillSyutokuName(app, chr, app.get_skill_tbl_idx[chr], e_skill_name_tbl[(int)app.btl_get_skill[chr][(int)app.get_skill_tbl_idx[chr]] - 1]);
					}

					window_draw(
						app,
						draw_x3 + skill_string_lvup_x_offset,
						draw_y3 + 116,
						840, KEY_DIR_ANA_ALL3, 1, 3, 100, 100);

					draw_ptn_sub2(
						app,
						get_skill_icon(app, app.btl_get_skill[chr][(int)app.get_skill_tbl_idx[chr]] - 1),
						draw_x3 + KEY_DIR_14 + skill_string_lvup_x_offset,
						draw_y3 + 116 + 7,
						75, 75, 0, 100, 100, 0, 0, 0, 0,
						0, 0);

					__setColor(app, 0xFFFF00);
					drawString_sub(app,
					skill_name,
					draw_x3 + 81 + skill_string_lvup_x_offset,
					draw_y3 + 116 + 8, 0);
				}
				// lvup_ani[0] is also incremented by the level-up block below in the same
				// iteration, so a member with pending level-ups advances this counter twice per
				// frame.
				app.lvup_ani[0][chr]++;

				if(app.lvup_ani[0][chr] >= KEY_DIR_2)
				{
					// On the frame the counter first reaches KEY_DIR_2, the second animation
					// counter is reset and MOVE_END is set, which lets the second pass draw this
					// banner on the next frame. The counter is then held at KEY_DIR_2.
					if(app.lvup_ani[0][chr] == KEY_DIR_2)
					{
						app.lvup_ani[1][chr] = 0;
						app.btl_chr_flg[chr] |= SYS_KEY_BUTTON_MOVE_END;
					}
					app.lvup_ani[0][chr] = KEY_DIR_2;
				}
			}

			// lvup_cnt[0] holds the number of level-ups still to show. Each time the counter
			// passes KEY_DIR_2, one is consumed, effect 299 is queued at this member's row, and
			// the counter restarts at 0.
			if(app.lvup_cnt[0][chr] > 0)
			{
				app.lvup_ani[0][chr]++;
				// With the shortcut flag set, the counter is forced to KEY_DIR_3. Once that passes
				// the threshold, the do-while below applies every remaining level-up in a single
				// frame instead of one per cycle.
				if(app.result_lvup_short_cut_flg)
				{
					app.lvup_ani[0][chr] = KEY_DIR_3;
				}

				if(app.lvup_ani[0][chr] > KEY_DIR_2)
				{
					draw_2d_req(app, 299, screen_ofx + 308, screen_ofy + 200 + 160 * chr, 0, lvup_efe_req ? 0 : 1);
					lvup_efe_req = true;
					req_efe_idx++;

					if(!app.result_lvup_short_cut_flg)
					{
						app.lvup_cnt[0][chr]--;
						app.lvup_ani[0][chr] = 0;
						app.btl_chr_flg[chr] |= USER_KEY_BUTTON_MAX;
						// Only table indexes below 5 have their stored level raised and FP, skill
						// mastery and level data refreshed. SetNextFP, bskill_master_chk and
						// lvup_dat_set run after the increment, so they see the new level.
						if(tbl_idx < 5)
						{
							app.scr_hensu[899 + tbl_idx]++;
							SetNextFP(app);
							bskill_master_chk(app, chr, 0);
							lvup_dat_set(app, tbl_idx, 1);
						}
					}
					else
					{
						do
						{
							app.lvup_cnt[0][chr]--;
							app.lvup_ani[0][chr] = 0;
							app.btl_chr_flg[chr] |= USER_KEY_BUTTON_MAX;
							if(tbl_idx < 5)
							{
								app.scr_hensu[899 + tbl_idx]++;
								SetNextFP(app);
								bskill_master_chk(app, chr, 0);
								lvup_dat_set(app, tbl_idx, 1);
							}
						} while(app.lvup_cnt[0][chr] > 0);
					}
				}
			}

			// Companion level-ups use their own counters per member and slot, with the same
			// threshold and shortcut rules. They only queue effects and do not change stored
			// levels here.
			for(k = 0; k < 3; k++)
			{
				if(app.nakama_lvup_cnt[chr][k] > 0)
				{
					app.nakama_lvup_ani[chr][k]++;
					if(app.result_lvup_short_cut_flg)
					{
						app.nakama_lvup_ani[chr][k] = KEY_DIR_3;
					}

					if(app.nakama_lvup_ani[chr][k] > KEY_DIR_2)
					{
						// Effect position: x = 454 for slots 0 and 2 and 704 for slot 1, and y
						// moves down by KEY_DIR_12 per slot within the member's 160 px row.
						int pos_x = 450 + 4;
						if(k == 1)
						{
							pos_x += 250;
						}
						int pos_y = 200 + 160 * chr + KEY_DIR_12 * k;
						draw_2d_req(app, 299, screen_ofx + pos_x, screen_ofy + pos_y, 0, lvup_efe_req ? 0 : 1);
						lvup_efe_req = true;
						req_efe_idx++;

						if(!app.result_lvup_short_cut_flg)
						{
							app.nakama_lvup_cnt[chr][k]--;
							app.nakama_lvup_ani[chr][k] = 0;
						}
						else
						{
							// With the shortcut flag, every pending companion level-up is dropped
							// at once rather than consumed one per cycle.
							app.nakama_lvup_cnt[chr][k] = 0;
							app.nakama_lvup_ani[chr][k] = 0;
						}
					}
				}
			}
		}

		// End Clip
		setClipPop();

		// The chest screen takes precedence: when this bit of result_phase is set, the item-drop
		// window in the else branch is not drawn.
		if((app.result_phase & SYS_KEY_BUTTON_ON) != 0)
		{

			back_mesh_draw(app);

			window_draw(app, 0, 144, 960, 336, 1, 3, 100, 100);

			window_draw(app, 180, 118, 600, KEY_DIR_MAX, KEY_DIR_18, 3, 100, 100);

			__setColor(app, 0xFFFFFF);

			if(japan)
			{
				drawString_sub(app, "古の宝箱を手に入れました！", 480 + 2, 130, 1);
				drawString_sub(app, "現在の状況", 180 + 12, 184, 1);
			}
			else
			{
				drawString_sub(app, "Found Old Chest!", 480 + 2, 130, 1);
				drawString_sub(app, "Status: ", 180 + 12, 184, 1);
			}

			window_draw(app, USER_KEY_BUTTON_MAX, 224, SYS_KEY_BUTTON_ON, 240, KEY_DIR_18, 3, 100, 100);

			int[] ey = {245, 246, 247, 248};
			int[] hp = {312, 313, 314, 315};
			window_draw(app, 832, KEY_DIR_18, 128, USER_KEY_BUTTON_MAX, 1, 3, 100, 100);

			draw_ptn_sub(app, 119, 852, KEY_DIR_SHARP, 100, 100, 0);
			// Shows the owned count of item 243 next to pattern 119, which is drawn again beside
			// the key count on the third option.
			draw_kazu_img(app, get_have_item_num(app, 243, 1), 1, 902, KEY_DIR_MAX, 0, 1, 0);

			// Four chest slots in a 2 × 2 grid, 116 px apart. A save flag of 1 marks a slot
			// locked, a script slot value of 0 marks it empty, and any other value is a chest type
			// 1 to 4 used to index ey.
			for(chr = 0; chr < 4; chr++)
			{
				int cx = USER_KEY_BUTTON_MAX + 116 * (chr % 2);
				int cy = 224 + 116 * (chr / 2);

				window_draw(app, cx + KEY_DIR_2, cy + 8, 108, 108, 1, 3, 100, 100);

				if(app.sys_save[129 + chr] == 1)
				{
					if(japan)
					{
						drawString_sub(app, "未解放", cx + 72, cy + KEY_DIR_SHARP, 1);
					}
					else
					{
						drawString_sub(app, "Locked", cx + 72, cy + KEY_DIR_SHARP, 1);
					}
				}
				else if(app.scr_hensu[3696 + chr] == 0)
				{
					if(japan)
					{
						drawString_sub(app, "空き", cx + 72, cy + KEY_DIR_SHARP, 1);
						// Only empty slots register an input region, with ids KEY_DIR_3 + slot, so
						// locked and occupied slots cannot be picked.
						sys_key_req(KEY_DIR_3 + chr, cx + KEY_DIR_2, cy + 8, 108, 108, 1, 2);
					}
					else
					{
						drawString_sub(app, "Empty", cx + 72, cy + KEY_DIR_SHARP, 1);
						sys_key_req(KEY_DIR_3 + chr, cx + KEY_DIR_2, cy + 8, 108, 108, 1, 2);
					}
				}
				else
				{
					draw_ptn_sub(app, ey[app.scr_hensu[3696 + chr] - 1], cx + KEY_DIR_18, cy + KEY_DIR_22, 100, 100, 0);
				}
			}

			window_draw(app, 384, 252, 192, 172, SYS_KEY_BUTTON_OFF, 3, 100, 100);

			// Dialog state 2 shows the opened form of the chest from hp, and any other state shows
			// the closed form from ey. tboxType must be 1 to 4 for either lookup.
			if(app.tbox_dialogFlg == 2)
			{
				draw_ptn_sub(app, hp[app.tboxType - 1], 404, 239, 200, 200, 0);
			}
			else
			{
				draw_ptn_sub(app, ey[app.tboxType - 1], 404, 286, 200, 200, 0);
			}

			// Draws tboxType copies of pattern KEY_DIR_20, KEY_DIR_18 apart, with the row shifted
			// left by (tboxType - 1) × KEY_DIR_2.
			for(chr = 0; chr < app.tboxType; chr++)
			{
				int sx = chr * KEY_DIR_18;
				sx -= (app.tboxType - 1) * KEY_DIR_2;

				draw_ptn_sub(app, KEY_DIR_20, 470 + sx, 392, 100, 100, 0);
			}

			string[] dc_str = new string[] {
				"空きに配置する",
				"破棄する",
				"すぐに開ける"
			};

			string[] dc_estr = new string[] {
				"Set in Empty Space",
				"Discard",
				"Open Now"
			};

			for(chr = 0; chr < 3; chr++)
			{
				__setColor(app, 0xFFFFFF);
				int draw_offset = 0;
				int y = 240 + chr * 76;
				int cur_id = 4;

				// An option is highlighted, with yellow text and flag 0x4000 on the cursor id,
				// only when no dialog is open, the cursor is on it, save flag KEY_DIR_17 is set
				// and tbox_reward is false.
				if(app.tbox_dialogFlg == 0 && chr == app.hard_key_now && app.sys_save[KEY_DIR_17] != 0 && !app.tbox_reward)
				{
					__setColor(app, 0xFFFF00);
					cur_id |= 0x4000;
				}
				draw_win_cur_area(app, 632, y, 288, KEY_DIR_ANA_ALL3, cur_id, 3, 100, 14 + chr);

				if(chr == 2)
				{
					// The third option shows either pattern 349, when tbox_koukoku is true, or the
					// key icon and key count. The count is greyed when tbox_CheckKeyNum fails.
					// Both cases move the label 24 px left.
					if(tbox_koukoku(app))
					{
						draw_ptn_sub(app, 349, 847, 394, 100, 100, 0);
						draw_offset = -24;
					}
					else
					{
						draw_ptn_sub(app, 119, 868, 404, 100, 100, 0);
						draw_kazu_img(app, tbox_GetKeyNum(app), 1, 893, 412, 0, 1, 0);
						draw_offset = -24;

						if(!tbox_CheckKeyNum(app))
						{
							__setColor(app, 0x888888);
						}
					}
				}

				if(japan)
				{
					drawString_sub(app, dc_str[chr], 774 + draw_offset, y + 10, 1);
				}
				else
				{
					drawString_sub(app, dc_estr[chr], 774 + draw_offset, y + 10, 1);
				}
			}

			// State 1 is a yes/no confirmation for the option chosen in tboxSelect, which must be
			// 0 to 2. The No and Yes buttons sit 252 px apart and are highlighted from
			// hard_key_now.
			if(app.tbox_dialogFlg == 1)
			{
				string[] dd_str = new string[] {
					"空きに配置しますか？",
					"破棄しますか？",
					"鍵を使って、開けますか？"
				};

				string[] dd_str2 = new string[] {
					"いいえ",
					"はい"
				};

				string[] dd_estr = new string[] {
					"Set in empty space?",
					"Discard?",
					"Use Key and open?",
				};

				string[] dd_estr2 = new string[] {
					"No",
					"Yes"
				};
				__setColor(app, 0xFFFFFF);
				window_draw(app, KEY_DIR_29, 490, 862, 134, 1, 3, 100, 100);
				if(japan)
				{
					drawString_sub(app, dd_str[(int)app.tboxSelect], 480 + 6, 503, 1);
				}
				else
				{
					drawString_sub(app, dd_estr[(int)app.tboxSelect], 480 + 6, 503, 1);
				}

				for(chr = 0; chr < 2; chr++)
				{
					__setColor(app, 0xFFFFFF);

					int ox = chr * 252;
					int cur_id = 4;

					if(chr == app.hard_key_now && app.sys_save[KEY_DIR_17] != 0)
					{
						__setColor(app, 0xFFFF00);
						cur_id |= 0x4000;
					}
					
					draw_win_cur_area(app, 265 + ox, 552, 152, KEY_DIR_ANA_ALL3, cur_id, 3, 100, 14 + chr);
					if(japan)
					{
						drawString_sub(app, dd_str2[chr], 343 + ox, 562, 1);
					}
					else
					{
						drawString_sub(app, dd_estr2[chr], 343 + ox, 562, 1);
					}
				}
			}
			else if(app.tbox_dialogFlg == 2)
			{
				// State 2 shows the received item text with a single OK button, which is
				// highlighted whenever save flag KEY_DIR_17 is set.
				window_draw(app, KEY_DIR_29, 490, 862, 134, 1, 3, 100, 100);
				__setColor(app, 0xFFFFFF);
				if(japan)
				{
					drawString_sub(app, tbox_GetItemStr(app), 483 + 40, 510, 1);
				}
				else
				{
					drawString_sub(app, tbox_GetItemStr(app), 483 - 3, 510, 1);
				}

				int cur_id = 4;

				if(app.sys_save[KEY_DIR_17] != 0)
				{
					__setColor(app, 0xFFFF00);
					cur_id |= 0x4000;
				}
				draw_win_cur_area(app, 403, 548, 152, 58, cur_id, 3, 100, 14);
				if(japan)
				{
					drawString_sub(app, "ＯＫ", 479, 560, 1);
				}
				else
				{
					drawString_sub(app, "OK", 479, 560, 1);
				}
			}

		}
		else if((app.result_phase & 2) != 0)
		{
			// The drop window is drawn only when there are items or a strategy room level-up, and
			// only while no battle effect is active: either battle_efe_idx is -1 or its buffer
			// slot holds -1.
			if(app.get_item_cnt > 0 || app.labo_levelup > 0)
			{
				const short ITEM_H = 32;
				int lineCount = 0;
				int aniOffY = 68;
				int itemY2 = 0;
				back_mesh_draw(app);

				if(app.battle_efe_idx == -1 ||
					shared_data.efe_buff_data_efe_no[(int)app.battle_efe_idx] == -1)
				{
					int niceStupid = 0;
					if(app.btlaniTime != 0)
					{
						// One row holds two entries, so a draw height of 5 gives 3 rows, and a
						// level-up adds 3 more. With no items, niceStupid trims 2 × KEY_DIR_14
						// from the height and drops the top down by KEY_DIR_14.
						lineCount = (get_item_draw_height(app) + 1) / 2;
						if(app.labo_levelup != 0)
						{
							lineCount += 3;
						}
						if(app.labo_levelup != 0)
						{
							itemY2 += KEY_DIR_14;
						}
						if(app.get_item_cnt == 0)
						{
							niceStupid = KEY_DIR_14;
						}
						// The window grows over frames 1 to 8 of btlaniTime. Each frame short of 8
						// removes TEASER_CALC, one eighth of the extra height, so the window
						// reaches full height on frame 8. On frame 0 nothing is drawn; the counter
						// only advances.
						int TEASER_CALC = (KEY_DIR_25 + (lineCount * KEY_DIR_18) - (niceStupid * 2)) / (8);
						aniOffY -= (lineCount - 1) * KEY_DIR_2;

						// SLIDE DOWN FILL IN ANIMATION
						window_draw(app, 80, 226 + aniOffY + niceStupid, 800, 63 + (lineCount * KEY_DIR_18) - (niceStupid * 2) - (TEASER_CALC * (8 - app.btlaniTime)) + itemY2, KEY_DIR_18, 1, 100, 100);
						if(app.get_item_cnt != 0)
						{
							set_font_type2(KEY_DIR_16);
							__setColor(app, 0xFFFF00);
							if(japan)
							{
								drawStringCenter("おたからドロップ", 480, 240 + aniOffY);
							}
							else
							{
								drawStringCenter("Treasure Drop:", 480, 240 + aniOffY);
							}
						}
						set_font_type2(KEY_DIR_10);
					}

					// Item names and the level-up text appear only once the window is fully open.
					if(app.btlaniTime == 8)
					{
						int lineNumb = 0;
						int hw3 = 0;
						string hstr = string.Empty;
						StringBuilder r_stringBuilder = new StringBuilder();
						StringBuilder r_stringBuilder2 = new StringBuilder();
						StringBuilder r_stringBuilder3 = new StringBuilder();
						__setColor(app, 0xFFFFFF);
						const int ITEM_W = 320;
						for(i = 0; i < app.get_item_cnt; i++)
						{
							// Items 80 to 139 are weapons. They are named from the weapon set
							// entry, or get a carry-limit message when getWepSetIdx is negative.
							if(app.getItem[i] >= 80 && app.getItem[i] < 140)
							{
								if(app.getWepSetIdx[i] >= 0)
								{
									hstr = get_have_wep_name_code(app, app.getWepSetIdx[i], 0);
								}
								else if(japan)
								{
									hstr = "武器の所持限界です";
								}
								else
								{
									hstr = "Cannot carry anymore weapons!";
								}
							}
							else if(japan)
							{
								hstr = item_nam_tbl[(int)app.getItem[i]];
							}
							else
							{
								hstr = e_item_nam_tbl[(int)app.getItem[i]];
							}
							// The three builders are cleared for each item. del_com_str fills the
							// first one from the third, and that result gives the width used to
							// center coded weapon names.
							r_stringBuilder.Length = (r_stringBuilder2.Length = (r_stringBuilder3.Length = 0));
							r_stringBuilder3.Append(hstr);

							// Entries fill two columns centered at x = 320 and 640, with rows 32
							// px apart. When the count is odd, the last entry is centered at 480
							// instead. For example, with 3 items, items 0 and 1 share row 0 and
							// item 2 is centered on row 1.
							if(app.get_item_cnt % 2 == 0 || app.get_item_cnt - lineNumb != 1)
							{
								if(app.getItem[i] < 80 || app.getItem[i] >= 140)
								{
									_drawString(hstr, ITEM_W + ITEM_W * (lineNumb % 2) - str_getWidth(hstr) / 2 + KEY_DIR_1, 282 + (lineNumb / 2) * ITEM_H + aniOffY);
									draw_ptn_sub(app, get_item_icon(app.getItem[i]),
									ITEM_W + ITEM_W * (lineNumb % 2) - str_getWidth(hstr) / 2 - KEY_DIR_1,
									283 + (lineNumb / 2) * ITEM_H + aniOffY,
									KEY_DIR_ANA_ALL, KEY_DIR_ANA_ALL, 0);
								}
								else
								{
									del_com_str(app, r_stringBuilder, r_stringBuilder2, r_stringBuilder3);
									hw3 = (short)get_str_width(r_stringBuilder.ToString());
									_code_drawString2(app, hstr, ITEM_W + ITEM_W * (lineNumb % 2) - (hw3 >> 1) + KEY_DIR_1, 282 + (lineNumb / 2) * ITEM_H + aniOffY, 0, 0, 0);
									draw_ptn_sub(app, get_item_icon(app.getItem[i]),
									ITEM_W + ITEM_W * (lineNumb % 2) - (hw3 >> 1) - KEY_DIR_1,
									283 + (lineNumb / 2) * ITEM_H + aniOffY,
									KEY_DIR_ANA_ALL, KEY_DIR_ANA_ALL, 0);
								}
							}
							else if(app.getItem[i] < 80 || app.getItem[i] >= 140)
							{
								_drawString(hstr, 480 - str_getWidth(hstr) / 2 + KEY_DIR_1, 282 + (lineNumb / 2) * ITEM_H + aniOffY);
								draw_ptn_sub(app, get_item_icon(app.getItem[i]),
								480 - str_getWidth(hstr) / 2 - KEY_DIR_1,
								283 + (lineNumb / 2) * ITEM_H + aniOffY,
								KEY_DIR_ANA_ALL, KEY_DIR_ANA_ALL, 0);
							}
							else
							{
								del_com_str(app, r_stringBuilder, r_stringBuilder2, r_stringBuilder3);
								hw3 = (short)get_str_width(r_stringBuilder.ToString());
								_code_drawString2(app, hstr, 480 - (hw3 >> 1) + KEY_DIR_1, 282 + (lineNumb / 2) * ITEM_H + aniOffY, 0, 0, 0);
								draw_ptn_sub(app, get_item_icon(app.getItem[i]),
								480 - (hw3 >> 1) - KEY_DIR_1,
								283 + (lineNumb / 2) * ITEM_H + aniOffY,
								KEY_DIR_ANA_ALL, KEY_DIR_ANA_ALL, 0);
							}
							lineNumb++;
						}

						if(app.labo_levelup != 0)
						{
							// Rounds an odd line count up so the level-up heading starts on a
							// fresh row. The detail line then goes one row lower and KEY_DIR_SC_UP
							// further down.
							if(lineNumb % 2 != 0)
							{
								lineNumb++;
							}
							set_font_type2(KEY_DIR_16);
							__setColor(app, 0xFFFF00);
							if(japan)
							{
								drawStringCenter("戦略会議場レベルアップ", 480, 276 + (lineNumb / 2) * ITEM_H + aniOffY + itemY2 - niceStupid);
							}
							else
							{
								drawStringCenter("Strategy room level up!", 480, 276 + (lineNumb / 2) * ITEM_H + aniOffY + itemY2 - niceStupid);
							}
							set_font_type2(KEY_DIR_10);
							__setColor(app, 0xFFFFFF);
							aniOffY += KEY_DIR_SC_UP;
							lineNumb += 2;
							if(japan)
							{
								short num2 = app.labo_levelup;
								// labo_levelup 1 shows the physical room, 2 the magic room and 3
								// both. Each stored level is zero-based and shown with + 1, and
								// any other value draws no detail line.
								switch(num2)
								{
								case 1:
									drawStringCenter(string.Format("物理戦略会議場Lv{0}", app.scr_hensu[3481] + 1), 480, 276 + (lineNumb / 2) * ITEM_H + aniOffY + itemY2 - niceStupid);
									break;
								case 2:
									drawStringCenter(string.Format("魔法戦略会議場Lv{0}", app.scr_hensu[3482] + 1), 480, 276 + (lineNumb / 2) * ITEM_H + aniOffY + itemY2 - niceStupid);
									break;
								case 3:
									drawStringCenter(string.Format("物理戦略会議場Lv{0}　　　魔法戦略会議場Lv{1}", app.scr_hensu[3481] + 1, app.scr_hensu[3482] + 1), 480, 276 + (lineNumb / 2) * ITEM_H + aniOffY + itemY2 - niceStupid);
									break;
								}
							}
							else
							{
								short num3 = app.labo_levelup;
								switch(num3)
								{
								case 1:
									drawStringCenter(string.Format("P. Strategy Room - Lv {0}", app.scr_hensu[3481] + 1), 480, 276 + (lineNumb / 2) * ITEM_H + aniOffY + itemY2 - niceStupid);
									break;
								case 2:
									drawStringCenter(string.Format("M. Strategy Room - Lv {0}", app.scr_hensu[3482] + 1), 480, 276 + (lineNumb / 2) * ITEM_H + aniOffY + itemY2 - niceStupid);
									break;
								case 3:
									drawStringCenter(string.Format("P. Strategy Room - Lv {0} M. Strategy Room - Lv {1}", app.scr_hensu[3481] + 1, app.scr_hensu[3482] + 1), 480, 276 + (lineNumb / 2) * ITEM_H + aniOffY + itemY2 - niceStupid);
									break;
								}
							}
						}
					}
					// The open counter advances each frame this branch runs and stays at 8 from
					// then on.
					app.btlaniTime++;
					if(app.btlaniTime > 8)
					{
						app.btlaniTime = 8;
					}
				}
				set_font_type2(KEY_DIR_16);
			}
		}
		// Draws the 2D effects queued this frame, including the level-up effects requested above,
		// after the rest of the screen so they appear on top.
		draw_2d_req_draw_sub(app, 3, 0);
		shared_data.draw_counter = 0;
	}
}

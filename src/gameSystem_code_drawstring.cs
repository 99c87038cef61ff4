/*
 * Interprets a script message string one character at a time: printable characters are gathered
 * into a pending line and drawn through code_string_draw, and each '%' starts an embedded command.
 * These commands change colour, style or centering, set flags and variables, choose conditional or
 * direct jumps, move characters, start sounds, effects and views, and edit party data. The put_cnt
 * argument picks the pass. When it is 65534, nothing is drawn and only the commands act. From
 * 65534 upward, commands that change state are allowed to run. Below 65534, only the first put_cnt
 * printable characters are shown. Many one-shot commands test and set a bit chosen by a running
 * counter kept on app (for example mes_flg_bit with mes_flg_cnt), so a command whose bit is
 * already set does nothing. The result is 1 when an effect or top-message command was met, -1 when
 * reading reached the end of the string, and 0 when it stopped earlier.
 */
using System;
using UnityEngine;

public partial class gameSystem
{
	/// <summary>
	/// Reads menustr from index start. len caps the number of loop iterations, and a whole command
	/// counts as one iteration however many characters it spans. x and y are the pen position.
	/// put_flg packs style, colour and centering. put_cnt selects the pass or the reveal count.
	/// addH is the line step, and 0 means the font height. strW, when positive, is the line width
	/// that triggers a wrap. Returns 1 after %E, %e or %T. Otherwise it returns -1 when menustr was
	/// read to the end and 0 when it stopped early.
	/// </summary>
	private int _code_drawString(gameSystem.GameLib app, string menustr, int start, int len, int x, int y, int put_flg, int put_cnt, int addH = 0, int strW = 0)
	{
		int pos;
		int count;
		int work;
		int digits;
		int startX;
		int length;
		int style;
		int color;
		int center;
		int result;
		// Counts the printable characters added to line so far. The reveal check after the switch
		// compares it with put_cnt to show text one character at a time.
		int drawCount = 0;
		// Added to y on every draw in this method. Only %@ writes to it, and it writes 0, so draws
		// stay on the base y.
		int lineOffset = 0;
		// Becomes 1 only when put_cnt arrives as 1048575. Several commands act only in that mode:
		// %v, %l, %a, the wait form of %mw, the creation of %m movement, and starting a new %E
		// effect.
		int autoMode;
		// nameMode is set by %v. When it is set, %l passes face and mouth values to
		// req_name_bust_up instead of storing them in the app arrays. nameCode holds the
		// three-digit code of the last %N, and -1 means none was read.
		int nameMode = 0;
		int nameCode = -1;
		// These bust-up values start at -1, which marks them as not given. %l fills in the ones it
		// finds before calling req_name_bust_up.
		int bustPos = -1;
		int bustChr = -1;
		int tereMode = -1;
		int faceSub = -1;
		int mouthSub = -1;
		int faceNo = -1;
		int mouthNo = -1;
		// line holds printable characters that have been read but not yet drawn. It is flushed by
		// a newline, by %C, %Y and %B, by the reveal check after each character, and by the final
		// draw after the loop.
		string line;
		string text;
		char code;
		// A single builder is reused for every append and emptied by setting Length to 0, so
		// building line character by character does not create a new builder each time.
		System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
		// Set by %G. It makes the first printable character after that command recompute x from
		// app.cur_msg_len, which centres the text.
		bool centerPending = false;
		// Set when the pending line reaches strW. On the next iteration the same character is read
		// again as a forced newline.
		bool wrapPending = false;
		// When the caller gives no line step, the font height from app is used.
		if (addH == 0)
		{
			addH = app.fontHeight;
		}
		autoMode = 0;
		// 1048575 is a sentinel value. It turns on autoMode and then carries on exactly like a
		// 65534 pass, where commands run and nothing is drawn.
		if (put_cnt == 1048575)
		{
			autoMode = 1;
			put_cnt = 65534;
		}
		// A len of 0 is replaced by SYS_KEY_BUTTON_OFF as the iteration cap.
		if (len == 0)
		{
			len = SYS_KEY_BUTTON_OFF;
		}
		result = 0;
		// startX is taken before the centering shift below. Because of that, every line after a
		// newline restarts at the uncentered x.
		startX = x;
		// put_flg packs three fields. Style is bits 12–14 (mask 0x7000) shifted right by
		// KEY_DIR_SC_UP. The centre flag is the low byte. Colour is bits 8–11 (mask 0xF00 shifted
		// by 8). For example, put_flg 0x8301 gives center 1 and colour 3.
		style = (put_flg & 28672) >> KEY_DIR_SC_UP;
		center = put_flg & 255;
		color = (put_flg & 3840) >> 8;
		// After decoding, put_flg keeps only bit 15. When that bit is nonzero, each character is
		// drawn as soon as it is read (see the check after the switch). %C, %Y and %B set it back
		// to 32768 after flushing.
		put_flg &= 32768;
		line = string.Empty;
		digits = 0;
		// In immediate mode with centering, the text starts half the measured width to the left of
		// x. For example, a width of 200 at x 480 starts at 380. The width is measured over the
		// whole of menustr.
		if (put_flg > 0 && center != 0)
		{
			x -= get_str_width(menustr) >> 1;
		}
		length = menustr.Length;
		text = menustr;
		pos = start;
		// The loop stops at the end of the text or after len iterations. Commands move pos forward
		// themselves, and the loop's pos++ then steps past the last character they used.
		for (count = 0; pos < length && count < len; pos++, count++)
		{
			code = text[pos];
			// pos is stepped back, so the character that caused the wrap is read again on the next
			// iteration, after the new line has begun.
			if (wrapPending)
			{
				wrapPending = false;
				pos--;
				code = '\n';
			}
			switch (code)
			{
			// A newline draws the pending text, unless this is a no-draw pass. It then moves down
			// by addH and returns x to startX. Any text already flushed by the reveal check is not
			// drawn twice.
			case '\n':
				if (put_cnt != 65534 && line.Length > 0)
				{
					this.code_string_draw(app, line, x, y, color, center, style);
				}
				y += addH;
				x = startX;
				line = string.Empty;
				break;
			case '%':
			{
				// The letter after '%' selects the command. param is the single digit right after
				// the letter, converted by subtracting KEY_DIR_SHARP, and it is 0 when that
				// character is not a digit.
				pos++;
				code = text[pos];
				int param;
				if (text.Length > pos + 1 && text[pos + 1] >= '0' && text[pos + 1] <= '9')
				{
					param = text[pos + 1] - KEY_DIR_SHARP;
				}
				else
				{
					param = 0;
				}
				// This leaves pos on the character after the letter, and the loop's increment then
				// skips it. A command that takes no digit must step pos back by one. Fixed-width
				// commands add the rest of their width.
				pos++;
				switch (code)
				{
				// %v only switches on name mode, and only in autoMode. pos-- gives back the
				// character that follows the letter, because %v takes no digit.
				case 'v':
					if (autoMode != 0)
					{
						nameMode = 1;
					}
					pos--;
					break;
				// %@ records where a selectable item begins, and it does this only in draw passes.
				// Each row of uin_posi holds two x,y pairs: even uin_cnt values write the first
				// pair and odd values write the second.
				case '@':
					if (put_cnt != 65534)
					{
						lineOffset = 0;
						// For example, uin_cnt 3 writes row 1 at indices 2 and 3. The x stored is
						// the end of the pending text, which is x plus the width of line.
						int posiIdx = (app.uin_cnt & 1) * 2;
						app.uin_posi[app.uin_cnt / 2][posiIdx] = (short)(this.get_str_width(line) + x);
						app.uin_posi[app.uin_cnt / 2][posiIdx + 1] = (short)y;
						// When an item's first marker belongs to the selected row, the style
						// switches to 2 for the text that follows.
						if (app.uin_cnt % 2 == 0 && app.sel_idx == app.uin_cnt / 2)
						{
							style = 2;
						}
						app.uin_cnt++;
						// In this branch put_cnt is never 65534, so the test picks out partial
						// reveal passes. The message count is set to its maximum, and put_cnt
						// becomes 1980 so the following characters are no longer held back.
						if (put_cnt < 65535)
						{
							app.scr_msg_put_cnt = app.scr_msg_cnt_max;
							put_cnt = 1980;
						}
					}
					// %@ takes no digit, so the character after the letter is given back.
					pos--;
					break;
				// %~ changes nothing. It consumes the three characters after its letter: the two
				// added here plus the loop's own increment.
				case '~':
					pos += 2;
					break;
				// Flag commands take parenthesised numbers. %F and %f take (index,value), and %D
				// and %U take (index). %D writes 0, %U writes 1, %F writes the value, and %f adds
				// the value to the flag.
				case 'D':
				case 'F':
				case 'U':
				case 'f':
				{
					// str_num_get reads a number from app.str_num_idx and moves that index past
					// the number and its terminator. That is why back-to-back calls return
					// successive arguments and pos is then re-synced to str_num_idx - 1.
					app.str_num_idx = pos + 1;
					int flgValue = 0;
					if (code == 'F' || code == 'f')
					{
						param = this.str_num_get(app, menustr, app.str_num_idx, ",)", 0);
						flgValue = this.str_num_get(app, menustr, app.str_num_idx, ",)", 0);
					}
					else
					{
						param = this.str_num_get(app, menustr, app.str_num_idx, ")", 0);
					}
					pos = app.str_num_idx - 1;
					// Each flag command is a one-shot keyed by the running mes_flg_cnt. It acts
					// only in command passes and only while the bit for the current count is
					// clear, and it then sets that bit and moves the count on.
					if (put_cnt >= 65534 && (app.mes_flg_bit & 1 << app.mes_flg_cnt) == 0)
					{
						// For example, %f(10,2) with scr_flg[10] at 3 stores 5. For %D, flgValue
						// stays at 0, so the flag is cleared. chrMakChk is raised after every
						// change made here.
						if (code == 'U')
						{
							flgValue = 1;
						}
						else if (code == 'f')
						{
							flgValue += app.scr_flg[param];
						}
						this.scr_flg_set(app, param, flgValue);
						app.chrMakChk = true;
						app.mes_flg_bit |= 1 << app.mes_flg_cnt;
						app.mes_flg_cnt++;
					}
					break;
				}
				// Variable commands take (index,value). %H stores the value as given. %A adds it
				// to the current value first and passes the sum through hensu_min_max_chk. The
				// one-shot bits are mes_hen_bit and mes_hen_cnt.
				case 'A':
				case 'H':
				{
					app.str_num_idx = pos + 1;
					param = this.str_num_get(app, menustr, app.str_num_idx, ",)", 0);
					int hensuValue = this.str_num_get(app, menustr, app.str_num_idx, ",)", 0);
					pos = app.str_num_idx - 1;
					if (put_cnt >= 65534 && (app.mes_hen_bit & 1 << app.mes_hen_cnt) == 0)
					{
						// For example, %A(20,5) with scr_hensu[20] at 7 gives 12, which is then
						// clamped by hensu_min_max_chk for index 20.
						if (code == 'A')
						{
							hensuValue += app.scr_hensu[param];
							hensuValue = this.hensu_min_max_chk(param, hensuValue);
						}
						this.scr_hensu_set(app, param, hensuValue);
						app.chrMakChk = true;
						app.mes_hen_bit |= 1 << app.mes_hen_cnt;
						app.mes_hen_cnt++;
					}
					break;
				}
				// %W appends the number from code_put_work[param] to the pending text as formatted
				// by NumKeta. digits is always 0 in this method.
				case 'W':
					stringBuilder.Append(line);
					stringBuilder.Append(this.NumKeta(app, app.code_put_work[param], digits));
					line = stringBuilder.ToString();
					stringBuilder.Length = 0;
					break;
				// %w appends the string from code_put_work_str[param]. A digit of 2 or more
				// selects slot param - 2 and skips the centering shift below, so %w3 uses slot 1
				// without moving x.
				case 'w':
				{
					work = 0;
					if (param >= 2)
					{
						param -= 2;
						work = 1;
					}
					stringBuilder.Append(line);
					stringBuilder.Append(this.StrKeta(app, app.code_put_work_str[param], digits));
					line = stringBuilder.ToString();
					stringBuilder.Length = 0;
					if (work == 0)
					{
						x -= this.get_str_width(line) >> 1;
					}
					// In draw passes, when scr_hensu[479] is nonzero, the text takes the item
					// colour. If a weapon slot is selected, its options are also drawn at x 409 -
					// (slotNum - 1) * 84, so slotNum 2 draws at 325.
					if (app.scr_hensu[479] != 0 && put_cnt != 65534)
					{
						color = app.item_col_idx;
						if (app.tbox_wep_idx > 0)
						{
							int slotNum = this.get_wep_slot_num(app, (short)(app.scr_hensu[1860 + app.tbox_wep_idx - 1] >> 8 & 255));
							if (slotNum > 0)
							{
								this.wep_option_draw(app, 409 - (slotNum - 1) * 84, 336, (short)(app.scr_hensu[1860 + app.tbox_wep_idx - 1] >> 8 & 255), 3, 100);
							}
						}
					}
					break;
				}
				// %C changes the colour. The text read so far is first drawn in the old colour. If
				// centering is pending, x is first placed so that a span of cur_msg_len is centred
				// on 480.
				case 'C':
				{
					// A flush happens only in draw passes when immediate mode is off and there is
					// pending text. x then advances by the width drawn, so the next colour
					// continues on the same line.
					if (put_cnt != 65534 && put_flg == 0 && line.Length > 0)
					{
						if (center != 0)
						{
							// For %C7 with no item icon, the icon's width is removed from
							// cur_msg_len before centering, because no icon will be drawn.
							if (param == 7 && app.item_col_idx2 == -1)
							{
								app.cur_msg_len -= (short)this.getItemIconSize();
							}
							// For example, a cur_msg_len of 300 gives x 330. cur_msg_len and
							// center are then cleared, so centering happens once per %G.
							x = 480 - app.cur_msg_len / 2;
							if (app.scr_msg_disp_up_flg == 0 && app.scr_msg_wait == 2)
							{
								x = 480 - app.cur_msg_len / 2;
							}
							app.cur_msg_len = 0;
							center = 0;
						}
						this.code_string_draw(app, line, x, y + lineOffset, color, center, style);
						x += this.get_str_width(line);
						line = string.Empty;
					}
					else if (center != 0)
					{
						if (param == 7 && app.item_col_idx2 == -1)
						{
							app.cur_msg_len -= (short)this.getItemIconSize();
						}
						center = 0;
						x = 480 - app.cur_msg_len / 2;
						if (app.scr_msg_disp_up_flg == 0 && app.scr_msg_wait == 2)
						{
							work = app.uin_cnt_max - 2;
							if (work >= 0)
							{
								// x is the column start, plus the row step for this button, plus
								// half the button width, minus the text length. For example, row
								// values 100, 200 and 300 with uin_cnt 2 and length 80 give 100 +
								// 300 + 100 - 40 - 40, which is 420.
								x = sel_btn_pos_tbl[work, 0] + app.uin_cnt / 2 * sel_btn_pos_tbl[work, 2] + sel_btn_pos_tbl[work, 1] / 2 - app.cur_msg_len / 2 - app.cur_msg_len / 2;
							}
						}
						app.cur_msg_len = 0;
					}
					// %C7 uses the item colour. In draw passes with an icon, it draws
					// item_col_idx2 at x + cur_ofs_x, 3 pixels up, at size 80, and then advances x
					// by KEY_DIR_31 or KEY_DIR_26 depending on scr_hensu[479].
					if (param == 7)
					{
						if (put_cnt != 65534 && app.item_col_idx2 != -1)
						{
							if (app.scr_hensu[479] == 0)
							{
								this.draw_ptn_sub(app, app.item_col_idx2, x + app.cur_ofs_x, y + lineOffset - 3, 80, 80, 0);
								x += KEY_DIR_31;
							}
							else
							{
								this.draw_ptn_sub(app, app.item_col_idx2, x + app.cur_ofs_x, y + lineOffset - 3, 80, 80, 0);
								x += KEY_DIR_26;
							}
						}
						color = app.item_col_idx;
					}
					else
					{
						color = param;
					}
					// Immediate mode is turned on, so the text that follows the colour change is
					// drawn character by character by the check after the switch.
					put_flg = 32768;
					break;
				}
				// %Y flushes and centres in the same way as %C. In draw passes, digit 0 or 1 then
				// places pattern 191 or 192 inline and advances x by KEY_DIR_31. Other digits draw
				// nothing.
				case 'Y':
				{
					if (put_cnt != 65534 && put_flg == 0 && line.Length > 0)
					{
						if (center != 0)
						{
							x = 480 - app.cur_msg_len / 2;
							if (app.scr_msg_disp_up_flg == 0 && app.scr_msg_wait == 2)
							{
								x = 480 - app.cur_msg_len / 2;
							}
							app.cur_msg_len = 0;
							center = 0;
						}
						this.code_string_draw(app, line, x, y + lineOffset, color, center, style);
						x += this.get_str_width(line);
						line = string.Empty;
					}
					else if (center != 0)
					{
						center = 0;
						x = 480 - app.cur_msg_len / 2;
						if (app.scr_msg_disp_up_flg == 0 && app.scr_msg_wait == 2)
						{
							work = app.uin_cnt_max - 2;
							if (work >= 0)
							{
								x = sel_btn_pos_tbl[work, 0] + app.uin_cnt / 2 * sel_btn_pos_tbl[work, 2] + sel_btn_pos_tbl[work, 1] / 2 - app.cur_msg_len / 2 - app.cur_msg_len / 2;
							}
						}
						app.cur_msg_len = 0;
					}
					if (param == 0 && put_cnt != 65534)
					{
						this.draw_ptn_sub(app, 191, x, y + lineOffset, 100, 100, 0);
						x += KEY_DIR_31;
					}
					else if (param == 1 && put_cnt != 65534)
					{
						this.draw_ptn_sub(app, 192, x, y + lineOffset, 100, 100, 0);
						x += KEY_DIR_31;
					}
					put_flg = 32768;
					break;
				}
				// %G starts a centred block. x is set to 480, immediate mode is turned off so text
				// collects in line, and centerPending lets the first printable character compute
				// the real start from cur_msg_len.
				case 'G':
					x = 480;
					if (app.scr_msg_disp_up_flg == 0 && app.scr_msg_wait == 2)
					{
						x = 480;
					}
					put_flg = 0;
					center = 1;
					centerPending = true;
					// In a partial reveal under wait mode 2, %G0 shows the whole message at once
					// and cancels the pending recentering.
					if (put_cnt < 65534 && param == 0 && app.scr_msg_wait == 2)
					{
						app.scr_msg_put_cnt = app.scr_msg_cnt_max;
						centerPending = false;
					}
					break;
				// %B flushes the pending text in the current style and then makes the digit the
				// style for the text that follows.
				case 'B':
					if (put_cnt != 65534 && put_flg == 0 && line.Length > 0)
					{
						this.code_string_draw(app, line, x, y + lineOffset, color, center, style);
						x += this.get_str_width(line);
						line = string.Empty;
					}
					style = param;
					put_flg = 32768;
					break;
				// %K(n) adds n to the value held at scr_hensu index 416, through sint_add. It acts
				// once per pass, guarded by mes_medal_flg, and only in command passes.
				case 'K':
				{
					char next = text[pos];
					if (next == '(')
					{
						app.str_num_idx = pos + 1;
						param = this.str_num_get(app, menustr, app.str_num_idx, ",)", 0);
						pos = app.str_num_idx - 1;
						if (put_cnt >= 65534 && app.mes_medal_flg == 0)
						{
							this.sint_add(app, app.scr_hensu, 416, param);
							// A positive n is added again for each item 254 held. For example, n 5
							// with two held adds 5 and then 10, which is 15 in all.
							if (param > 0 && this.get_have_item_num(app, 254, 1) > 0)
							{
								this.sint_add(app, app.scr_hensu, 416, param * this.get_have_item_num(app, 254, 1));
							}
							// The total is clamped to the range 0–99999 after both additions.
							if (this.sint_get(app, app.scr_hensu, 416) >= 99999)
							{
								this.sint_set(app, app.scr_hensu, 416, 99999);
							}
							else if (this.sint_get(app, app.scr_hensu, 416) < 0)
							{
								this.sint_set(app, app.scr_hensu, 416, 0);
							}
							// For a negative n, its size is also added to the value at index 1168,
							// which is capped at 99999999.
							if (param < 0)
							{
								this.sint_add(app, app.scr_hensu, 1168, param * -1);
								if (this.sint_get(app, app.scr_hensu, 1168) > 99999999)
								{
									this.sint_set(app, app.scr_hensu, 1168, 99999999);
								}
							}
							app.mes_medal_flg = 1;
						}
					}
					break;
				}
				// %h changes bust-up positions in command passes. changeBustupPosition reads the
				// slot and character from the text at pos. A result of -1 in either means nothing
				// is done.
				case 'h':
				{
					if (put_cnt >= 65534)
					{
						int slot = -1;
						int chrNo = -1;
						this.changeBustupPosition(app, menustr, pos, ref slot, ref chrNo);
						// Slot 3 clears all three positions, and only once per pass, guarded by
						// bup_all_clr_flg. Slots above 3 map back onto a position.
						if (slot != -1 && chrNo != -1 && (slot != 3 || app.bup_all_clr_flg == 0))
						{
							if (slot == 3)
							{
								for (work = 0; work < 3; work++)
								{
									app.face_type[work] = 0;
									app.mouth_type[work] = 0;
									app.tere_type[work] = 0;
								}
								app.bup_all_clr_flg = 1;
							}
							else
							{
								// For example, slot 5 gives (5 - 4) % 3, which is position 1. That
								// position's face, mouth and tere values are reset to 0.
								work = slot;
								if (work > 3)
								{
									work -= 4;
									work %= 3;
								}
								app.face_type[work] = 0;
								app.mouth_type[work] = 0;
								app.tere_type[work] = 0;
							}
							// Slots 4 to 6 also mark tere type 1 on position slot - 4.
							if (slot > 3)
							{
								slot -= 4;
								app.tere_type[slot] = 1;
							}
							// A new or changed character is loaded through bup_set. The same
							// character only requests a redraw through cptDrw, and it may become
							// the active position when its number is nonzero and below
							// KEY_DIR_SC_DN.
							if (slot == 3 || app.bupOldNum[slot] != chrNo)
							{
								this.bup_set(app, chrNo, slot);
							}
							else
							{
								app.cptDrw |= 513;
								if (app.bupOldNum[slot] != 0 && app.bupOldNum[slot] < KEY_DIR_SC_DN)
								{
									app.bup_active_pos = (short)slot;
								}
							}
						}
					}
					// %h is fixed width. This skip plus the loop's increment consumes three
					// characters after the letter.
					pos += 2;
					break;
				}
				// %l works like %h, with two-digit face and mouth fields at pos+3 and pos+5, but
				// acts only in autoMode. Slots 4–6 set tere type 1. Slots 7 and up set tere type 2
				// and split each field into a tens digit (the sub type) and a ones digit.
				case 'l':
				{
					if (autoMode != 0)
					{
						int slot = -1;
						int chrNo = -1;
						this.changeBustupPosition(app, menustr, pos, ref slot, ref chrNo);
						if (slot != -1 && chrNo != -1 && (slot != 3 || app.bup_all_clr_flg == 0))
						{
							if (slot == 3)
							{
								for (work = 0; work < 3; work++)
								{
									app.face_type[work] = 0;
									app.mouth_type[work] = 0;
									app.tere_type[work] = 0;
									app.face_sub_type[work] = 0;
									app.mouth_sub_type[work] = 0;
								}
								app.bup_all_clr_flg = 1;
							}
							else
							{
								work = slot;
								if (work > 3)
								{
									work -= 4;
									work %= 3;
								}
								app.face_type[work] = 0;
								app.mouth_type[work] = 0;
								app.tere_type[work] = 0;
								app.face_sub_type[work] = 0;
								app.mouth_sub_type[work] = 0;
								// In name mode the fields are kept in locals for req_name_bust_up,
								// and the app's face and mouth arrays stay at the zeros just
								// written.
								if (nameMode != 0)
								{
									faceNo = (sbyte)int.Parse(menustr.Substring(pos + 3, 2));
									mouthNo = (sbyte)int.Parse(menustr.Substring(pos + 5, 2));
								}
								else
								{
									app.face_type[work] = (sbyte)int.Parse(menustr.Substring(pos + 3, 2));
									app.mouth_type[work] = (sbyte)int.Parse(menustr.Substring(pos + 5, 2));
								}
							}
							// For example, a slot of 8 with face field 23 gives position 1, face
							// sub type 2 and face 3. Slots 0–2 also record the character for the
							// request. The other values stay at -1 unless set here.
							if (nameMode != 0)
							{
								if (slot > 3)
								{
									if (slot >= 7)
									{
										slot -= 7;
										bustPos = slot;
										tereMode = 2;
										faceSub = (sbyte)(faceNo / 10);
										mouthSub = (sbyte)(mouthNo / 10);
										faceNo %= 10;
										mouthNo %= 10;
									}
									else
									{
										slot -= 4;
										bustPos = slot;
										tereMode = 1;
									}
								}
								else
								{
									bustPos = slot;
									bustChr = chrNo;
								}
								this.req_name_bust_up(app, nameCode, bustChr, bustPos, faceNo, mouthNo, tereMode, faceSub, mouthSub);
							}
							else
							{
								// Outside name mode the split is applied to the app arrays in
								// place, using the same rules as the name-mode branch.
								if (slot > 3)
								{
									if (slot >= 7)
									{
										slot -= 7;
										app.tere_type[slot] = 2;
										app.face_sub_type[slot] = (sbyte)(app.face_type[slot] / 10);
										app.mouth_sub_type[slot] = (sbyte)(app.mouth_type[slot] / 10);
										app.face_type[slot] %= 10;
										app.mouth_type[slot] %= 10;
									}
									else
									{
										slot -= 4;
										app.tere_type[slot] = 1;
									}
								}
								// For a new character, the expression is requested before bup_set
								// loads it. The same character only triggers a redraw.
								if (slot == 3 || app.bupOldNum[slot] != chrNo)
								{
									this.req_name_bust_up(app, nameCode, chrNo, slot, app.face_type[slot], app.mouth_type[slot], app.tere_type[slot], app.face_sub_type[slot], app.mouth_sub_type[slot]);
									this.bup_set(app, chrNo, slot);
								}
								else
								{
									app.cptDrw |= 513;
									if (app.bupOldNum[slot] != 0 && app.bupOldNum[slot] < KEY_DIR_SC_DN)
									{
										app.bup_active_pos = (short)slot;
									}
								}
							}
						}
					}
					// %l is seven characters wide after its letter. This skip of 6 plus the loop's
					// increment covers them.
					pos += 6;
					break;
				}
				// %E always makes the method return 1. In autoMode with no effect showing, it
				// starts an effect from five numbers. Otherwise it advances the current effect and
				// only skips the arguments.
				case 'E':
				{
					result = 1;
					char next = text[pos];
					if (autoMode != 0 && app.efe_draw_flg == 0)
					{
						if (next == '(')
						{
							app.str_num_idx = pos + 1;
							int efeArg1 = this.str_num_get(app, menustr, app.str_num_idx, ",)", 0);
							int efeArg2 = this.str_num_get(app, menustr, app.str_num_idx, ",)", 0);
							int efeArg3 = this.str_num_get(app, menustr, app.str_num_idx, ",)", 0);
							int efeArg4 = this.str_num_get(app, menustr, app.str_num_idx, ",)", 0);
							int efeArg5 = this.str_num_get(app, menustr, app.str_num_idx, ",)", 0);
							pos = app.str_num_idx - 1;
							if (put_cnt >= 65534)
							{
								this.efe_set(app, efeArg1, efeArg2, efeArg3, efeArg4, efeArg5);
							}
						}
						else
						{
							// In the fixed-width form, a one-digit first argument is followed by
							// four two-digit ones, which is 9 characters. pos += 8 plus the loop's
							// increment consumes them.
							if (put_cnt >= 65534)
							{
								param = int.Parse(menustr.Substring(pos, 1));
								this.efe_set(app, param, int.Parse(menustr.Substring(pos + 1, 2)), int.Parse(menustr.Substring(pos + 3, 2)), int.Parse(menustr.Substring(pos + 5, 2)), int.Parse(menustr.Substring(pos + 7, 2)));
							}
							pos += 8;
						}
						// After an effect is set, a next background of 99 becomes 0, and a value
						// of 9 is replaced by scr_hensu[1251].
						if (put_cnt >= 65534)
						{
							if (app.efe_draw_next_bg == 99)
							{
								app.efe_draw_next_bg = 0;
							}
							else if (app.efe_draw_next_bg == 9)
							{
								app.efe_draw_next_bg = app.scr_hensu[1251];
							}
						}
					}
					else
					{
						// While bit 128 of efe_draw_flg is clear, disp_efe_ctrl runs once per
						// command pass. If that call sets the bit while a key wait is pending, the
						// key wait moves to state 2.
						if (put_cnt >= 65534 && (app.efe_draw_flg & 128) == 0)
						{
							this.disp_efe_ctrl(app);
							if ((app.efe_draw_flg & 128) != 0 && app.efe_draw_key_wait != 0)
							{
								app.efe_draw_key_wait = 2;
							}
						}
						if (next == '(')
						{
							app.str_num_idx = pos + 1;
							this.str_num_get(app, menustr, app.str_num_idx, ")", 0);
							pos = app.str_num_idx - 1;
						}
						else
						{
							pos += 8;
						}
					}
					break;
				}
				// %M plays a sound. It takes a one-digit type and a two-digit number, read in
				// command passes. pos += 2 plus the loop's increment consumes all three digits in
				// every pass.
				case 'M':
				{
					if (put_cnt >= 65534)
					{
						int sndType = int.Parse(menustr.Substring(pos, 1));
						int sndNo = int.Parse(menustr.Substring(pos + 1, 2));
						// Number 97 stores the last sound played by SndDrv. Number 96 plays the
						// stored number back. For example, %M097 followed later by %M096 plays the
						// same number again.
						if (sndNo == 97)
						{
							scr_snd_memo = Slb.SndDrv.last_snd_no;
						}
						else
						{
							if (sndNo == 96)
							{
								sndNo = scr_snd_memo;
							}
							// Type 0 is requested only while scr_bgm_req_flg is clear. Every other
							// type is gated by scr_snd_req_flg. Each flag is set after its
							// request.
							if (sndType == 0)
							{
								if (app.scr_bgm_req_flg == 0)
								{
									this.scr_snd_req(app, sndType, sndNo);
									app.scr_bgm_req_flg = 1;
								}
							}
							else if (app.scr_snd_req_flg == 0)
							{
								this.scr_snd_req(app, sndType, sndNo);
								app.scr_snd_req_flg = 1;
							}
						}
					}
					pos += 2;
					break;
				}
				// %N selects the name window from a three-digit code. pos += 2 plus the loop's
				// increment consumes the digits. The window changes only outside name mode, when
				// msg_not_clr_cnt is 0 and the code differs from the current one.
				case 'N':
					if (put_cnt >= 65534)
					{
						param = int.Parse(menustr.Substring(pos, 3));
						nameCode = param;
						if (nameMode == 0 && app.msg_not_clr_cnt == 0 && app.name_win_cod != param)
						{
							app.name_win_cod = (short)param;
							// Code 999 clears the active bust-up number to -1 and sets up no
							// bust-up. Codes below 11 become the active number, and any other code
							// uses KEY_DIR_SC_DN.
							if (app.name_win_cod != 999)
							{
								app.name_win_idx = app.name_win_cod;
								if (app.name_win_cod < 11)
								{
									app.bup_active_num = app.name_win_cod;
								}
								else
								{
									app.bup_active_num = KEY_DIR_SC_DN;
								}
							}
							else
							{
								app.bup_active_num = -1;
							}
							if (nameCode != 999)
							{
								this.set_name_bust_up(app, nameCode);
							}
						}
					}
					pos += 2;
					break;
				// %i(category,number[,count]) checks an item through item_chk with mode 1. The
				// item id is item_base_tbl[category] + number, and count defaults to 1 when the
				// list ends after two values.
				case 'i':
				{
					char next = text[pos];
					if (next == '(')
					{
						app.str_num_idx = pos + 1;
						int category = this.str_num_get(app, menustr, app.str_num_idx, ",)", 0);
						param = this.str_num_get(app, menustr, app.str_num_idx, ",)", 0);
						int itemCnt = 1;
						if (app.str_end_cod != ')')
						{
							itemCnt = this.str_num_get(app, menustr, app.str_num_idx, ",)", 0);
						}
						pos = app.str_num_idx - 1;
						// This is a one-shot keyed by item_set_cnt, and it acts only in command
						// passes.
						if (put_cnt >= 65534 && (app.item_set_flg & 1 << app.item_set_cnt) == 0)
						{
							// The icon pattern and colour come from the item. When the colour
							// table has no entry (-1), the colour falls back to 10 + category, so
							// category 2 gives 12.
							app.item_col_idx2 = this.item_icon_ptn_get(app, item_base_tbl[category] + param);
							app.item_col_idx = this.getColIdxItemTbxPicChangeTbl(app, item_base_tbl[category] + param, 1);
							if (app.item_col_idx == -1)
							{
								app.item_col_idx = 10 + category;
							}
							app.item_chk_cnt = itemCnt;
							// The result of item_chk is stored in scr_flg[1], where flag
							// conditions can read it.
							app.scr_flg[1] = (sbyte)this.item_chk(app, item_base_tbl[category] + param, 1);
							app.item_set_flg |= 1 << app.item_set_cnt;
							app.item_set_cnt++;
						}
					}
					else
					{
						// The short form takes a two-digit item id with no category. pos++ plus
						// the loop's increment consumes both digits.
						if (put_cnt >= 65534 && (app.item_set_flg & 1 << app.item_set_cnt) == 0)
						{
							param = int.Parse(menustr.Substring(pos, 2));
							app.scr_flg[1] = (sbyte)this.item_chk(app, param, 1);
							app.item_set_flg |= 1 << app.item_set_cnt;
							app.item_set_cnt++;
						}
						pos++;
					}
					break;
				}
				case 'I':
				{
					char next = text[pos];
					if (next == '(')
					{
						app.str_num_idx = pos + 1;
						int category = this.str_num_get(app, menustr, app.str_num_idx, ",)", 0);
						param = this.str_num_get(app, menustr, app.str_num_idx, ",)", 0);
						int itemCnt = 1;
						if (app.str_end_cod != ')')
						{
							itemCnt = this.str_num_get(app, menustr, app.str_num_idx, ",)", 0);
						}
						pos = app.str_num_idx - 1;
						if (put_cnt >= 65534 && (app.item_clr_flg & 1 << app.item_clr_cnt) == 0)
						{
							app.item_col_idx2 = this.item_icon_ptn_get(app, item_base_tbl[category] + param);
							app.item_col_idx = this.getColIdxItemTbxPicChangeTbl(app, item_base_tbl[category] + param, 1);
							if (app.item_col_idx == -1)
							{
								app.item_col_idx = 10 + category;
							}
							app.item_chk_cnt = itemCnt;
							app.scr_flg[1] = (sbyte)this.item_chk(app, item_base_tbl[category] + param, 0);
							app.item_clr_flg |= 1 << app.item_clr_cnt;
							app.item_clr_cnt++;
						}
					}
					else
					{
						// In the short form, the bit is tested only inside the command pass, and
						// the digits are skipped in every pass.
						if (put_cnt >= 65534)
						{
							param = int.Parse(menustr.Substring(pos, 2));
							if ((app.item_clr_flg & 1 << app.item_clr_cnt) == 0)
							{
								app.scr_flg[1] = (sbyte)this.item_chk(app, param, 0);
								app.item_clr_flg |= 1 << app.item_clr_cnt;
								app.item_clr_cnt++;
							}
						}
						pos++;
					}
					break;
				}
				// %j evaluates a conditional jump in this shape: conditions joined by '&', then
				// ':', then one or two labels. Any condition that fails sets branch to 1, so the
				// first label is taken when all conditions pass and the second label otherwise.
				// '#' starts another condition group.
				case 'j':
				{
					app.str_num_idx = pos + 1;
					app.str_end_cod = '\0';
					int branch = 0;
					int labelMode = 0;
					int category;
					int itemNo;
					// A condition is evaluated only in command passes and only while no earlier %j
					// has chosen a branch (msg_if_jyoken -1). Otherwise the whole argument list is
					// skipped.
					if (put_cnt >= 65534 && app.msg_if_jyoken == -1)
					{
						app.msg_if_jmp_cnt = 0;
						while (app.str_end_cod != ')')
						{
							if (labelMode == 0)
							{
								// msg_cmd_get reads a command name into msg_cmd_str and its
								// numbers into msg_num, with the count of numbers in msg_num_cnt.
								// A name with no numbers leaves branch unchanged.
								this.msg_cmd_get(app, menustr, app.str_num_idx, "&:,)");
								if (app.msg_num_cnt > 0)
								{
									// FON needs bit 0 of the flag to be set, and FOF or FOFF needs
									// it to be clear. FEQ needs the flag to equal the value. FDE
									// fails when the flag is below the value, so it requires at
									// least the value. FSE requires at most the value.
									if (app.msg_cmd_str == "FON")
									{
										if ((app.scr_flg[app.msg_num[0]] & 1) == 0)
										{
											branch = 1;
										}
									}
									else if (app.msg_cmd_str == "FOF" || app.msg_cmd_str == "FOFF")
									{
										if ((app.scr_flg[app.msg_num[0]] & 1) != 0)
										{
											branch = 1;
										}
									}
									else if (app.msg_cmd_str == "FEQ")
									{
										if (app.scr_flg[app.msg_num[0]] != app.msg_num[1])
										{
											branch = 1;
										}
									}
									else if (app.msg_cmd_str == "FDE")
									{
										if (app.scr_flg[app.msg_num[0]] < app.msg_num[1])
										{
											branch = 1;
										}
									}
									else if (app.msg_cmd_str == "FSE")
									{
										if (app.scr_flg[app.msg_num[0]] > app.msg_num[1])
										{
											branch = 1;
										}
									}
									else if (app.msg_cmd_str == "HEQ")
									{
										// The H conditions compare a variable read through
										// hensu_chk_data_get, after hen_calc_chk refreshes it. The
										// tests are equal, not equal, at least and at most, in the
										// same way as the flag conditions.
										this.hen_calc_chk(app, app.msg_num[0]);
										if (this.hensu_chk_data_get(app, app.msg_num[0], app.msg_num[1]) != app.msg_num[1])
										{
											branch = 1;
										}
									}
									else if (app.msg_cmd_str == "HNE")
									{
										this.hen_calc_chk(app, app.msg_num[0]);
										if (this.hensu_chk_data_get(app, app.msg_num[0], app.msg_num[1]) == app.msg_num[1])
										{
											branch = 1;
										}
									}
									else if (app.msg_cmd_str == "HDE")
									{
										this.hen_calc_chk(app, app.msg_num[0]);
										if (this.hensu_chk_data_get(app, app.msg_num[0], app.msg_num[1]) < app.msg_num[1])
										{
											branch = 1;
										}
									}
									else if (app.msg_cmd_str == "HSE")
									{
										this.hen_calc_chk(app, app.msg_num[0]);
										if (this.hensu_chk_data_get(app, app.msg_num[0], app.msg_num[1]) > app.msg_num[1])
										{
											branch = 1;
										}
									}
									else if (app.msg_cmd_str == "HBIT")
									{
										// HBIT passes only when the bit field selected by the
										// three numbers is nonzero.
										this.hen_calc_chk(app, app.msg_num[0]);
										if (this.sint_bit_get(app, app.scr_hensu, app.msg_num[0], app.msg_num[1], app.msg_num[2] + 1) == 0)
										{
											branch = 1;
										}
									}
									else if (app.msg_cmd_str == "IEQ2")
									{
										// The conditions ending in 2 compare the held count of
										// item item_base_tbl[category] + number with the third
										// number.
										category = app.msg_num[0];
										itemNo = item_base_tbl[category] + app.msg_num[1];
										if (this.get_have_item_num(app, (short)itemNo, 0) != app.msg_num[2])
										{
											branch = 1;
										}
									}
									else if (app.msg_cmd_str == "IDE2")
									{
										category = app.msg_num[0];
										itemNo = item_base_tbl[category] + app.msg_num[1];
										if (this.get_have_item_num(app, (short)itemNo, 0) < app.msg_num[2])
										{
											branch = 1;
										}
									}
									else if (app.msg_cmd_str == "ISE2")
									{
										category = app.msg_num[0];
										itemNo = item_base_tbl[category] + app.msg_num[1];
										if (this.get_have_item_num(app, (short)itemNo, 0) > app.msg_num[2])
										{
											branch = 1;
										}
									}
									else if (app.msg_cmd_str == "IEQ")
									{
										// IEQ, IDE and ISE read the low byte of a flag mapped from
										// the item id. Ids below 220 use 720 + id, and others use
										// 600 + id - 220, so id 230 reads flag 610.
										category = app.msg_num[0];
										if (item_base_tbl[category] + app.msg_num[1] < 220)
										{
											itemNo = 720 + item_base_tbl[category] + app.msg_num[1];
										}
										else
										{
											itemNo = 600 + item_base_tbl[category] + app.msg_num[1] - 220;
										}
										if ((app.scr_flg[itemNo] & 255) != app.msg_num[2])
										{
											branch = 1;
										}
									}
									else if (app.msg_cmd_str == "IDE")
									{
										category = app.msg_num[0];
										if (item_base_tbl[category] + app.msg_num[1] < 220)
										{
											itemNo = 720 + item_base_tbl[category] + app.msg_num[1];
										}
										else
										{
											itemNo = 600 + item_base_tbl[category] + app.msg_num[1] - 220;
										}
										if ((app.scr_flg[itemNo] & 255) < app.msg_num[2])
										{
											branch = 1;
										}
									}
									else if (app.msg_cmd_str == "ISE")
									{
										category = app.msg_num[0];
										if (item_base_tbl[category] + app.msg_num[1] < 220)
										{
											itemNo = 720 + item_base_tbl[category] + app.msg_num[1];
										}
										else
										{
											itemNo = 600 + item_base_tbl[category] + app.msg_num[1] - 220;
										}
										if ((app.scr_flg[itemNo] & 255) > app.msg_num[2])
										{
											branch = 1;
										}
									}
									else if (app.msg_cmd_str == "GEQ")
									{
										// The G conditions compare the value at scr_hensu index
										// 469, read through sint_get, with the first number.
										if (this.sint_get(app, app.scr_hensu, 469) != app.msg_num[0])
										{
											branch = 1;
										}
									}
									else if (app.msg_cmd_str == "GDE")
									{
										if (this.sint_get(app, app.scr_hensu, 469) < app.msg_num[0])
										{
											branch = 1;
										}
									}
									else if (app.msg_cmd_str == "GSE")
									{
										if (this.sint_get(app, app.scr_hensu, 469) > app.msg_num[0])
										{
											branch = 1;
										}
									}
									else if (app.msg_cmd_str == "SKLCHK" && this.sint_bit_get(app, app.scr_hensu, 763 + app.msg_num[0] * KEY_DIR_1, KEY_DIR_1, app.msg_num[1] + 1) == 0)
									{
										branch = 1;
									}
									// A ':' ends the condition list. What follows is read as jump
									// targets.
									if (app.str_end_cod == ':')
									{
										labelMode = 1;
									}
								}
							}
							else
							{
								// A leading quote marks the target as a label address. A single
								// number is a label on the current map (scr_hensu[460]). A ','
								// after the first number switches to map,x,y,direction,label.
								app.msg_if_jmp_lavel_adr[app.msg_if_jmp_cnt] = 0;
								if (menustr[app.str_num_idx] == '\'')
								{
									app.msg_if_jmp_lavel_adr[app.msg_if_jmp_cnt] = 1;
								}
								int jmpMap = app.scr_hensu[460];
								int jmpLabel = this.str_num_get(app, menustr, app.str_num_idx, "#:,)", 0);
								int jmpX = -1;
								int jmpY = -1;
								int jmpMuki = -1;
								if (app.str_end_cod == ',')
								{
									jmpMap = jmpLabel;
									jmpX = this.str_num_get(app, menustr, app.str_num_idx, ",)", 0);
									jmpY = this.str_num_get(app, menustr, app.str_num_idx, ",)", 0);
									jmpMuki = this.str_num_get(app, menustr, app.str_num_idx, ",)", 0);
									jmpLabel = this.str_num_get(app, menustr, app.str_num_idx, "#:,)", 0);
								}
								app.msg_if_jmp_map[app.msg_if_jmp_cnt] = jmpMap;
								app.msg_if_jmp_lavel[app.msg_if_jmp_cnt] = jmpLabel;
								app.msg_if_jmp_x[app.msg_if_jmp_cnt] = jmpX;
								app.msg_if_jmp_y[app.msg_if_jmp_cnt] = jmpY;
								app.msg_if_jmp_muki[app.msg_if_jmp_cnt] = jmpMuki;
								app.msg_if_jmp_cnt++;
								// At '#', a passing group keeps its first label: count becomes 1
								// and the rest of the list is skipped. A failing group, or a first
								// label of 0, resets branch, mode and count, and the next group is
								// tried.
								if (app.str_end_cod == '#')
								{
									if (branch == 0)
									{
										if (app.msg_if_jmp_lavel[branch] != 0)
										{
											this.str_num_get(app, menustr, app.str_num_idx, ")", 0);
											app.msg_if_jmp_cnt = 1;
										}
										else
										{
											branch = 0;
											labelMode = 0;
											app.msg_if_jmp_cnt = 0;
										}
									}
									else
									{
										branch = 0;
										labelMode = 0;
										app.msg_if_jmp_cnt = 0;
									}
								}
							}
						}
						// branch is 0 or 1 and indexes the recorded targets. For example, %j(FON
						// 5:10,20) picks label 10 when flag 5 is set and label 20 when it is
						// clear. A chosen label of 0 cancels the jump.
						if (branch < app.msg_if_jmp_cnt)
						{
							if (app.msg_if_jmp_lavel[branch] != 0)
							{
								app.msg_if_jyoken = branch;
							}
							else
							{
								app.msg_if_jmp_cnt = 0;
							}
						}
					}
					else
					{
						this.str_num_get(app, menustr, app.str_num_idx, ")", 0);
					}
					// pos follows the argument reader in every pass, so the whole parenthesised
					// list is consumed.
					pos = app.str_num_idx - 1;
					break;
				}
				// %z(n) acts in command passes. n 0 or 2 calls fairy_init, and 2 also copies the
				// player's facing into fairy_vec_log[0]. scr_flg[74] becomes 1 when the first
				// fairy_narabi entry is set. Any other n sets fairy_end_flg, but only while
				// scr_flg[74] is nonzero.
				case 'z':
				{
					char next = text[pos];
					if (next == '(')
					{
						app.str_num_idx = pos + 1;
						param = this.str_num_get(app, menustr, app.str_num_idx, ",)", 0);
						if (put_cnt >= 65534)
						{
							if (param != 0 && param != 2)
							{
								if (app.scr_flg[74] != 0)
								{
									app.fairy_end_flg = 1;
								}
							}
							else
							{
								this.fairy_init(app);
								if (param == 2)
								{
									app.fairy_vec_log[0] = app.gchr_muki[app.plyIdx];
								}
								if (app.fairy_narabi[0] >= 0)
								{
									app.scr_flg[74] = 1;
								}
							}
						}
						pos = app.str_num_idx - 1;
					}
					break;
				}
				// %J, %R and %Z request a jump in the form (label) or (map,...). Only one request
				// is made per pass, guarded by msg_jmp_flg. The argument is read in every pass, so
				// pos stays in step.
				case 'J':
				case 'R':
				case 'Z':
				{
					int indirect = 0;
					char next = text[pos];
					// An 'H' right after '(' makes the call indirect: the argument is a variable
					// index, and the label becomes the low 16 bits of that variable.
					if (pos + 1 < text.Length && text[pos + 1] == 'H')
					{
						indirect++;
						pos++;
					}
					if (next == '(')
					{
						int labelJump = 0;
						app.str_num_idx = pos + 1;
						int jmpMap = app.scr_hensu[460];
						// A quote before the first number marks a label address, and %J and %R
						// then use jump flag 3.
						if (menustr[app.str_num_idx] == '\'')
						{
							labelJump = 1;
						}
						param = this.str_num_get(app, menustr, app.str_num_idx, ",)", 0);
						int jmpX = -1;
						int jmpY = -1;
						int jmpMuki = -1;
						// In the long form, the first number becomes the map. For %J and %R, it is
						// followed by x, y, direction and the label.
						if (app.str_end_cod == ',')
						{
							jmpMap = param;
							if (code != 'Z')
							{
								jmpX = this.str_num_get(app, menustr, app.str_num_idx, ",)", 0);
								jmpY = this.str_num_get(app, menustr, app.str_num_idx, ",)", 0);
								jmpMuki = this.str_num_get(app, menustr, app.str_num_idx, ",)", 0);
								param = this.str_num_get(app, menustr, app.str_num_idx, ",)", 0);
							}
							else
							{
								// %Z takes up to two optional numbers after the map. A read that
								// returns the default -1 rewinds str_num_idx to where it began, so
								// the text there is read again by the closing scan.
								int savedIdx = app.str_num_idx;
								jmpX = this.str_num_get(app, menustr, app.str_num_idx, ",)", -1);
								if (jmpX == -1)
								{
									app.str_num_idx = savedIdx;
								}
								else
								{
									savedIdx = app.str_num_idx;
									jmpY = this.str_num_get(app, menustr, app.str_num_idx, ",)", -1);
									if (jmpY == -1)
									{
										app.str_num_idx = savedIdx;
									}
								}
							}
						}
						pos = app.str_num_idx - 1;
						if (put_cnt >= 65534 && app.msg_jmp_flg == 0)
						{
							if (indirect != 0)
							{
								param = app.scr_hensu[param] & 65535;
							}
							// %Z sets jump flag 4 for label 0 and flag 5 for any other label. It
							// also blocks the message clear and a flip, and sets wait state 6.
							if (code == 'Z')
							{
								if (param == 0)
								{
									app.msg_jmp_flg = 4;
									app.msg_not_clr_cnt = 1;
									app.not_flip_cnt++;
								}
								else
								{
									app.msg_jmp_flg = 5;
									app.msg_not_clr_cnt = 1;
									app.not_flip_cnt++;
								}
								// The first optional number replaces the gosub character only when
								// one was given or no gosub level is active (wk_scr_gosub_cnt
								// below 0). The second number always becomes the return key, and
								// -1 means it was absent.
								if (app.wk_scr_gosub_cnt < 0 || jmpX != -1)
								{
									app.wk_scr_gosub_chr = jmpX;
								}
								app.wk_scr_gosub_ret_key = jmpY;
								app.msg_jmp_lavel = param;
								app.scr_msg_wait = 6;
							}
							else
							{
								// A direct jump records its kind (3 for a quoted label, 2 for %R,
								// 1 for %J) together with the label, map, x, y and direction. -1
								// means a value was not given.
								if (labelJump != 0)
								{
									app.msg_jmp_flg = 3;
								}
								else if (code == 'R')
								{
									app.msg_jmp_flg = 2;
								}
								else
								{
									app.msg_jmp_flg = 1;
								}
								app.msg_jmp_lavel = param;
								app.msg_jmp_map = jmpMap;
								app.msg_jmp_x = jmpX;
								app.msg_jmp_y = jmpY;
								app.msg_jmp_muki = jmpMuki;
							}
						}
					}
					break;
				}
				// %c runs a comma-separated list of named sub-commands until ')'. Each sub-command
				// acts only in command passes and only when it carries at least one number.
				// ace_soubi_hensu_chk runs after each one.
				case 'c':
				{
					int slot;
					int member;
					app.str_num_idx = pos + 1;
					app.str_end_cod = '\0';
					while (app.str_end_cod != ')')
					{
						this.msg_cmd_get(app, menustr, app.str_num_idx, ",)");
						if (put_cnt >= 65534 && app.msg_num_cnt > 0)
						{
							// YAD refreshes each party member's values from the four-slot range
							// that starts at scr_hensu[430]. With no extra numbers, every member
							// is refreshed. Otherwise only the listed members are. scr_yad_flg
							// limits this to once.
							if (app.msg_cmd_str == "YAD")
							{
								if (app.scr_yad_flg == 0)
								{
									if (app.msg_num_cnt == 1)
									{
										for (slot = 0; slot < 6; slot++)
										{
											member = app.scr_hensu[430 + slot];
											if (member >= 0)
											{
												// The value pair at 555+m and 1276+m takes
												// chr_para_get(m, 8). scr_hensu[571+m] becomes the
												// sum of three stored values, and bit 0x4000 of
												// scr_hensu[1201+m] is cleared (-16385 is ~0x4000).
												this.sint_set2(app, app.scr_hensu, 555 + member, 1276 + member, this.chr_para_get(app, member, 8));
												app.scr_hensu[571 + member] = (short)(app.scr_hensu[579 + member] + app.scr_hensu[715 + member] + app.scr_hensu[891 + member]);
												app.scr_hensu[1201 + member] &= -16385;
											}
										}
									}
									else
									{
										for (int argIdx = 1; argIdx < app.msg_num_cnt; argIdx++)
										{
											for (slot = 0; slot < 6; slot++)
											{
												member = app.scr_hensu[430 + slot];
												if (member >= 0 && member == app.msg_num[argIdx])
												{
													this.sint_set2(app, app.scr_hensu, 555 + member, 1276 + member, this.chr_para_get(app, member, 8));
													app.scr_hensu[571 + member] = (short)(app.scr_hensu[579 + member] + app.scr_hensu[715 + member] + app.scr_hensu[891 + member]);
													app.scr_hensu[1201 + member] &= -16385;
												}
											}
										}
									}
									app.scr_yad_flg = 1;
								}
							}
							else if (app.msg_cmd_str == "TWIRL")
							{
								// Each image-effect sub-command creates a wrapper around the
								// matching camera effect component, passes all of msg_num to its
								// Init, and adds it to ImageEffect._list.
								gameSystem.Twirl twirl = new gameSystem.Twirl();
								twirl.effect = this.GetCamera<UnityStandardAssets.ImageEffects.Twirl>();
								twirl.Init(app.msg_num);
								gameSystem.ImageEffect._list.Add(twirl);
							}
							else if (app.msg_cmd_str == "VORTEX")
							{
								gameSystem.Vortex vortex = new gameSystem.Vortex();
								vortex.effect = this.GetCamera<UnityStandardAssets.ImageEffects.Vortex>();
								vortex.Init(app.msg_num);
								gameSystem.ImageEffect._list.Add(vortex);
							}
							else if (app.msg_cmd_str == "VIGNETTE")
							{
								gameSystem.Vignette vignette = new gameSystem.Vignette();
								vignette.effect = this.GetCamera<UnityStandardAssets.ImageEffects.VignetteAndChromaticAberration>();
								vignette.Init(app.msg_num);
								gameSystem.ImageEffect._list.Add(vignette);
							}
							else if (app.msg_cmd_str == "SEPIA")
							{
								gameSystem.SepiaTone sepiaTone = new gameSystem.SepiaTone();
								sepiaTone.effect = this.GetCamera<UnityStandardAssets.ImageEffects.SepiaTone>();
								sepiaTone.Init(app.msg_num);
								gameSystem.ImageEffect._list.Add(sepiaTone);
							}
							else if (app.msg_cmd_str == "BLOOM")
							{
								gameSystem.Bloom bloom = new gameSystem.Bloom();
								bloom.effect = this.GetCamera<UnityStandardAssets.ImageEffects.Bloom>();
								bloom.Init(app.msg_num);
								gameSystem.ImageEffect._list.Add(bloom);
							}
							else if (app.msg_cmd_str == "PARTICLE")
							{
								// PARTICLE draws request msg_num[0] at the screen centre, offset
								// by the next two numbers. A draw mode of 0 is replaced by 2.
								this.draw_2d_req_init(app);
								this.draw_2d_req(app, app.msg_num[0], UnityEngine.Screen.width / 2 + app.msg_num[1], UnityEngine.Screen.height / 2 + app.msg_num[2], 0, 1);
								int drawMode = app.msg_num[3];
								if (drawMode == 0)
								{
									drawMode = 2;
								}
								this.draw_2d_req_draw_sub(app, drawMode, 0);
							}
							else if (app.msg_cmd_str == "CSTC")
							{
								// CSTC clears scr_hensu[1201+m] only when member m is in the
								// party.
								for (slot = 0; slot < 6; slot++)
								{
									if (app.scr_hensu[430 + slot] == app.msg_num[0])
									{
										app.scr_hensu[1201 + app.msg_num[0]] = 0;
										break;
									}
								}
							}
							else if (app.msg_cmd_str == "PRSET")
							{
								this.tairetu_koritu_chk(app);
							}
							else if (app.msg_cmd_str == "COF")
							{
								// COF removes member m. When m is found, its formation entry is
								// cleared, later members shift down one slot, and the last slot
								// becomes -1. For example, 2,0,5,-1,-1,-1 without member 0 becomes
								// 2,5,-1,-1,-1,-1.
								for (slot = 0; slot < 6; slot++)
								{
									if (app.scr_hensu[430 + slot] == app.msg_num[0])
									{
										break;
									}
								}
								if (slot < 6)
								{
									app.scr_hensu[1211 + this.tairetu_idx_get(app, app.scr_hensu[430 + slot])] = -1;
									for (member = slot; member < 5; member++)
									{
										app.scr_hensu[430 + member] = app.scr_hensu[430 + member + 1];
									}
									app.scr_hensu[430 + member] = -1;
									// downCnt counts the members whose value pair is 0 or less.
									// When every remaining member is counted, the first member's
									// value is set to 1.
									int downCnt = 0;
									for (slot = 0; slot < 6; slot++)
									{
										if (app.scr_hensu[430 + slot] < 0)
										{
											break;
										}
										if (this.sint_get2(app, app.scr_hensu, 555 + app.scr_hensu[430 + slot], 1276 + app.scr_hensu[430 + slot]) <= 0)
										{
											downCnt++;
										}
									}
									if (slot == downCnt)
									{
										this.sint_set2(app, app.scr_hensu, 555 + app.scr_hensu[430], 1276 + app.scr_hensu[430], 1);
									}
									// When btl_narabi_idx_get2 finds the member in
									// scr_hensu[1219], that index is moved to the first party slot
									// and fairy_narabi_reset runs.
									if (this.btl_narabi_idx_get2(app, app.scr_hensu[1219]) != -1)
									{
										app.scr_hensu[1219] = app.scr_hensu[430];
										this.fairy_narabi_reset(app);
									}
								}
								else if (app.msg_num[0] >= 5)
								{
									// A member not in the party, numbered 5 or higher, only loses
									// its formation entry. Then tairetu_tandoku_chk and
									// hen_player_reset run.
									if (this.tairetu_idx_get(app, app.msg_num[0]) != -1)
									{
										app.scr_hensu[1211 + this.tairetu_idx_get(app, app.msg_num[0])] = -1;
									}
									this.tairetu_tandoku_chk(app);
									this.hen_player_reset(app);
								}
							}
							else if (app.msg_cmd_str == "CON")
							{
								// CON adds member m below 5 to the first free party slot. Finding
								// m already in the party sets slot to 6, so nothing is added.
								// hen_player_reset runs in every case.
								for (slot = 0; slot < 6; slot++)
								{
									if (app.scr_hensu[430 + slot] == app.msg_num[0])
									{
										slot = 6;
										break;
									}
									if (app.scr_hensu[430 + slot] < 0)
									{
										break;
									}
								}
								if (slot < 6 && app.msg_num[0] < 5)
								{
									app.scr_hensu[430 + slot] = (short)app.msg_num[0];
									// For each of the three equipment entries of the member,
									// item_chk with mode 0 is called when get_have_item_num
									// reports more than 99 of that item.
									for (slot = 0; slot < 3; slot++)
									{
										if (app.scr_hensu[soubi_idx_tbl[slot] + app.msg_num[0]] >= 0 && this.get_have_item_num(app, app.scr_hensu[soubi_idx_tbl[slot] + app.msg_num[0]], 0) > 99)
										{
											this.item_chk(app, app.scr_hensu[soubi_idx_tbl[slot] + app.msg_num[0]], 0);
										}
									}
									// The member also takes the first formation entry that is -1,
									// in the six entries starting at 1211.
									for (member = 0; member < 6; member++)
									{
										if (app.scr_hensu[1211 + member] == -1)
										{
											app.scr_hensu[1211 + member] = (short)app.msg_num[0];
											break;
										}
									}
								}
								this.hen_player_reset(app);
							}
							else if (app.msg_cmd_str == "S_SOUBI")
							{
								// S_SOUBI equips the starting items from ini_ply_data rows 8–10.
								// Column 4 fills equipment part 0 and column 5 fills part 1, and
								// negative entries are skipped.
								for (slot = 0; slot < 3; slot++)
								{
									if (ini_ply_data[8 + slot][4] >= 0)
									{
										this.item_soubi(app, 0, -1, slot, ini_ply_data[8 + slot][4], 0);
									}
									if (ini_ply_data[8 + slot][5] >= 0)
									{
										this.item_soubi(app, 1, -1, slot, ini_ply_data[8 + slot][5], 0);
									}
								}
							}
							else if (app.msg_cmd_str == "PSAV")
							{
								// PSAV 0 copies the party slots, the formation and the per-member
								// values into the scr_flg ranges and a few more variables,
								// narrowing each to sbyte. PSAV 1 copies them back and resets the
								// fairy order.
								if (app.msg_num[0] == 0)
								{
									app.scr_hensu[1220] = app.scr_hensu[1219];
									for (slot = 0; slot < 6; slot++)
									{
										app.scr_flg[KEY_DIR_27 + slot] = (sbyte)app.scr_hensu[430 + slot];
										app.scr_flg[KEY_DIR_5 + slot] = (sbyte)app.scr_hensu[1211 + slot];
										if (app.scr_hensu[430 + slot] >= 0)
										{
											app.scr_flg[KEY_DIR_ASTER + slot] = (sbyte)app.scr_hensu[699 + app.scr_hensu[430 + slot]];
										}
									}
									app.scr_flg[KEY_DIR_11] = (sbyte)app.scr_hensu[704];
									app.scr_flg[KEY_DIR_20] = (sbyte)app.scr_hensu[705];
									app.scr_flg[57] = (sbyte)app.scr_hensu[706];
									app.scr_hensu[1233] = app.scr_hensu[1161];
								}
								else if (app.msg_num[0] == 1)
								{
									app.scr_hensu[1219] = app.scr_hensu[1220];
									for (slot = 0; slot < 6; slot++)
									{
										app.scr_hensu[430 + slot] = (short)app.scr_flg[KEY_DIR_27 + slot];
										app.scr_hensu[1211 + slot] = (short)app.scr_flg[KEY_DIR_5 + slot];
										if (app.scr_hensu[430 + slot] >= 0)
										{
											app.scr_hensu[699 + app.scr_hensu[430 + slot]] = (short)app.scr_flg[KEY_DIR_ASTER + slot];
										}
									}
									app.scr_hensu[704] = app.scr_flg[KEY_DIR_11];
									app.scr_hensu[705] = app.scr_flg[KEY_DIR_20];
									app.scr_hensu[706] = app.scr_flg[57];
									app.scr_hensu[1161] = app.scr_hensu[1233];
									this.fairy_narabi_reset(app);
								}
							}
							else if (app.msg_cmd_str == "CSET")
							{
								// CSET chooses the player image. 99 uses the character stored at
								// scr_hensu[5821], numbers below 8 are used directly, and anything
								// else uses the current leader in scr_hensu[1219].
								if (app.msg_num[0] == 99)
								{
									app.image_ptn[1] = this.get_ply_ptn(app, app.scr_hensu[5821]);
								}
								else if (app.msg_num[0] < 8)
								{
									app.image_ptn[1] = this.get_ply_ptn(app, app.msg_num[0]);
								}
								else
								{
									app.image_ptn[1] = this.get_ply_ptn(app, app.scr_hensu[1219]);
								}
							}
							else if (app.msg_cmd_str == "VLOCK")
							{
								// VLOCK acts only when the lock flag differs from the argument,
								// and it then flips the flag. Locking copies the current scroll
								// position into the view position and the view target.
								if (app.scr_flg[KEY_DIR_SC_DN] != (sbyte)app.msg_num[0])
								{
									if (app.scr_flg[KEY_DIR_SC_DN] == 0)
									{
										app.scr_flg[KEY_DIR_SC_DN] = 1;
										app.view_object_x = (app.view_x = app.scr_x);
										app.view_object_y = (app.view_y = app.scr_y);
									}
									else
									{
										app.scr_flg[KEY_DIR_SC_DN] = 0;
									}
								}
							}
							else if (app.msg_cmd_str == "VCHAR")
							{
								// VCHAR points view n at character c; n defaults to 0 when only
								// one number is given. The scroll base is recomputed for the
								// character's position and stored for that view. The view's stop
								// limits are then reset to the full scroll range.
								int view = 0;
								if (app.msg_num_cnt >= 2)
								{
									view = app.msg_num[1];
								}
								if (app.scr_hensu[452 + view] != (short)app.msg_num[0])
								{
									int chrNo = app.msg_num[0];
									this.gctrl_scroll_base_pos_get(app, app.gchr_x[chrNo], app.gchr_y[chrNo]);
									app.v2_scr_x[view] = app.scr_x;
									app.v2_scr_y[view] = app.scr_y;
									app.v2_mini_scr_x[view] = app.mini_scr_x;
									app.v2_mini_scr_y[view] = app.mini_scr_y;
									app.scr_hensu[452 + view] = (short)chrNo;
									this.v2_scr_stop_set(app, 0, app.scr_min_x, app.scr_min_y, app.scr_max_x, app.scr_max_y);
								}
							}
							else if (app.msg_cmd_str == "LSET")
							{
								// LSET sets the stored level of character msg_num[0], which must
								// be below 8. msg_num[1] selects how the new value is found from
								// msg_num[2]. A result of -1 changes nothing.
								if (app.msg_num[0] < 8)
								{
									int level = app.msg_num[2];
									if (app.msg_num[1] == 0)
									{
										// Mode 0 takes the highest value among the character and
										// the party members and adds the amount, capped at 98. It
										// applies only when that highest value is above the
										// character's own. For example, own 10, party best 15 and
										// amount 2 give 17.
										int maxLevel = app.scr_hensu[899 + app.msg_num[0]];
										for (member = 0; member < 6; member++)
										{
											if (app.scr_hensu[430 + member] >= 0 && maxLevel < app.scr_hensu[899 + app.scr_hensu[430 + member]])
											{
												maxLevel = app.scr_hensu[899 + app.scr_hensu[430 + member]];
											}
										}
										if (maxLevel > app.scr_hensu[899 + app.msg_num[0]])
										{
											maxLevel += level;
											if (maxLevel <= app.scr_hensu[899 + app.msg_num[0]])
											{
												maxLevel = -1;
											}
											else if (maxLevel >= 98)
											{
												maxLevel = 98;
											}
											level = maxLevel;
										}
										else
										{
											level = -1;
										}
									}
									else if (app.msg_num[1] == 1)
									{
										// Mode 1 copies the value of character msg_num[2], but
										// only when it is not below the target's current value.
										level = app.scr_hensu[899 + level];
										if (level < app.scr_hensu[899 + app.msg_num[0]])
										{
											level = -1;
										}
									}
									else
									{
										// Any other mode stores msg_num[2] - 1, but only when that
										// is not below the current value.
										level--;
										if (level < app.scr_hensu[899 + app.msg_num[0]])
										{
											level = -1;
										}
									}
									if (level >= 0)
									{
										app.scr_hensu[899 + app.msg_num[0]] = (short)level;
										this.lvup_dat_set(app, app.msg_num[0], 2);
									}
								}
							}
							else if (app.msg_cmd_str == "YDPLT")
							{
								app.yad_plate_flg = (sbyte)app.msg_num[0];
							}
							else if (app.msg_cmd_str == "MWIN")
							{
								if (app.scr_msg_disp_up_flg != app.msg_num[0])
								{
									app.scr_msg_disp_up_flg = (sbyte)app.msg_num[0];
								}
							}
							else if (app.msg_cmd_str == "MBIT")
							{
								this.sint_bit_set(app, app.scr_hensu, 473, 3, app.msg_num[0], 1);
							}
							else if (app.msg_cmd_str == "CLRSAV")
							{
								// CLRSAV snapshots all 7000 flags and 6000 variables into mem_flg
								// and mem_hensu, once per mes_clear_save_flg. It then edits only
								// the snapshot.
								if (app.mes_clear_save_flg == 0)
								{
									for (slot = 0; slot < 7000; slot++)
									{
										app.mem_flg[slot] = app.scr_flg[slot];
									}
									for (slot = 0; slot < 6000; slot++)
									{
										app.mem_hensu[slot] = app.scr_hensu[slot];
									}
									for (slot = 0; slot < 8; slot++)
									{
										// For each of 8 characters in the snapshot, the value pair
										// at 555/1276 becomes the sum of three other pairs. The
										// matching single values are summed into 571+slot,
										// 961+slot is set to 100, and bit 0x4000 at 1201+slot is
										// cleared.
										this.sint_set2(app, app.mem_hensu, 555 + slot, 1276 + slot, this.sint_get2(app, app.mem_hensu, 563 + slot, 1284 + slot) + this.sint_get2(app, app.mem_hensu, 707 + slot, 1292 + slot) + this.sint_get2(app, app.mem_hensu, 883 + slot, 1300 + slot));
										app.mem_hensu[571 + slot] = (short)(app.mem_hensu[579 + slot] + app.mem_hensu[715 + slot] + app.mem_hensu[891 + slot]);
										app.mem_hensu[961 + slot] = 100;
										app.mem_hensu[1201 + slot] &= -16385;
									}
									app.mem_hensu[254] = 0;
									app.mem_hensu[251] = 0;
									app.mem_hensu[253] = 0;
									app.mem_flg[KEY_DIR_22] = 0;
									app.mem_hensu[261] = 200;
									app.mem_hensu[262] = 200;
									app.mem_hensu[258] = 1;
									app.mem_hensu[455] = 780;
									app.mem_hensu[456] = 4920;
									app.mem_hensu[1271] = 1;
									app.mem_hensu[371] = 1;
									app.mes_clear_save_flg = 1;
								}
							}
							else if (app.msg_cmd_str == "TKSAV")
							{
								// TKSAV takes the same snapshot, but skips the per-character sums.
								// It then writes its own fixed values and shares the same
								// once-only flag.
								if (app.mes_clear_save_flg == 0)
								{
									for (slot = 0; slot < 7000; slot++)
									{
										app.mem_flg[slot] = app.scr_flg[slot];
									}
									for (slot = 0; slot < 6000; slot++)
									{
										app.mem_hensu[slot] = app.scr_hensu[slot];
									}
									app.mem_hensu[254] = 0;
									app.mem_hensu[251] = 0;
									app.mem_hensu[253] = 0;
									app.mem_flg[KEY_DIR_22] = 0;
									app.mem_hensu[261] = 200;
									app.mem_hensu[262] = 200;
									app.mem_hensu[258] = 1;
									app.mem_hensu[455] = 1620;
									app.mem_hensu[456] = 1380;
									app.mem_hensu[1271] = 0;
									app.mes_clear_save_flg = 1;
								}
							}
							else if (app.msg_cmd_str == "SKLSET")
							{
								// SKLSET sets the bit that SKLCHK tests, only when that bit is
								// still clear.
								if (this.sint_bit_get(app, app.scr_hensu, 763 + app.msg_num[0] * KEY_DIR_1, KEY_DIR_1, app.msg_num[1] + 1) == 0)
								{
									this.sint_bit_set(app, app.scr_hensu, 763 + app.msg_num[0] * KEY_DIR_1, KEY_DIR_1, app.msg_num[1] + 1, 1);
								}
							}
							else if (app.msg_cmd_str == "EQU_SET")
							{
								// EQU_SET equips a character below 8. Kind 1–3 maps to part 0–2,
								// and any other kind does nothing. The item is item_base_tbl[kind]
								// + number, and the number 9999 removes the item instead.
								int chrNo = app.msg_num[0];
								if (chrNo < 8)
								{
									int equipNo = app.msg_num[2];
									int kind = app.msg_num[1];
									int part = -1;
									if (kind == 1)
									{
										part = 0;
									}
									else if (kind == 2)
									{
										part = 1;
									}
									else if (kind == 3)
									{
										part = 2;
									}
									if (part != -1)
									{
										if (equipNo != 9999)
										{
											equipNo = item_base_tbl[kind] + app.msg_num[2];
											this.item_soubi(app, part, -1, chrNo, equipNo, 0);
										}
										else
										{
											this.item_soubi(app, part, equipNo, chrNo, -1, 0);
										}
									}
								}
							}
							else if (app.msg_cmd_str == "MSG_UP")
							{
								app.scr_msg_up_flg = 1;
							}
							else if (app.msg_cmd_str == "MON_SET")
							{
								// MON_SET with a second number of 1 sets bit n + 1 in the 8-wide
								// field at 4297. Any other value calls otomon_kaihou_set.
								if (app.msg_num[1] == 1)
								{
									if (this.sint_bit_get(app, app.scr_hensu, 4297, 8, app.msg_num[0] + 1) == 0)
									{
										this.sint_bit_set(app, app.scr_hensu, 4297, 8, app.msg_num[0] + 1, 1);
									}
								}
								else
								{
									this.otomon_kaihou_set(app, app.msg_num[0]);
								}
							}
							else if (app.msg_cmd_str == "MON_HAI")
							{
								// MON_HAI stores a value in the first -1 entry of three. The
								// entries start at 4365 + scr_hensu[4455] * 9 + n * 3, so n 2 with
								// a stored 1 begins at 4380.
								for (slot = 0; slot < 3; slot++)
								{
									if (app.scr_hensu[4365 + app.scr_hensu[4455] * 9 + app.msg_num[0] * 3 + slot] == -1)
									{
										app.scr_hensu[4365 + app.scr_hensu[4455] * 9 + app.msg_num[0] * 3 + slot] = (short)app.msg_num[1];
										break;
									}
								}
							}
							else if (app.msg_cmd_str == "JIN_SET")
							{
								this.jinkei_set(app, app.msg_num[0]);
							}
							else if (app.msg_cmd_str == "HALF")
							{
								// HALF acts only when its arguments differ from the stored state.
								// A nonzero mode stores msg_num[1] at 423 and the alpha, clamped
								// to 0–100. A mode of 0 with a wait value fades the current alpha
								// out.
								if (app.scr_flg[KEY_DIR_MAX] != app.msg_num[0] || (app.msg_num_cnt >= 2 && app.msg_num[0] >= 1 && (this.sint_cmp(app, app.scr_hensu, 423, app.msg_num[1]) != 0 || app.scr_flg[USER_KEY_BUTTON_MAX] != app.msg_num[2])) || (app.msg_num[0] >= 1 && this.sint_cmp(app, app.scr_hensu, 423, app.msg_num[1]) != 0))
								{
									app.data_FlgHalfDrawAlphaWait = 0;
									app.scr_flg[KEY_DIR_MAX] = (sbyte)app.msg_num[0];
									if (app.scr_flg[KEY_DIR_MAX] != 0)
									{
										this.sint_set(app, app.scr_hensu, 423, app.msg_num[1]);
										if (app.msg_num_cnt > 2)
										{
											app.scr_flg[USER_KEY_BUTTON_MAX] = (sbyte)app.msg_num[2];
											if (app.scr_flg[USER_KEY_BUTTON_MAX] < 0)
											{
												app.scr_flg[USER_KEY_BUTTON_MAX] = 0;
											}
											else if (app.scr_flg[USER_KEY_BUTTON_MAX] > 100)
											{
												app.scr_flg[USER_KEY_BUTTON_MAX] = 100;
											}
											app.data_FlgHalfDrawAlphaObj = app.scr_flg[USER_KEY_BUTTON_MAX];
											if (app.msg_num_cnt > 4)
											{
												// With five numbers the alpha fades from its current
												// value to msg_num[3] over msg_num[4] steps, in
												// fixed point shifted by KEY_DIR_SC_UP. For example,
												// 20 to 80 over 30 steps adds 2 shifted per step. A
												// wait of 0 or less applies no fade.
												app.data_FlgHalfDrawAlphaWork = app.data_FlgHalfDrawAlphaObj << KEY_DIR_SC_UP;
												app.data_FlgHalfDrawAlphaObj = app.msg_num[3];
												if (app.data_FlgHalfDrawAlphaObj < 0)
												{
													app.data_FlgHalfDrawAlphaObj = 0;
												}
												else if (app.data_FlgHalfDrawAlphaObj > 100)
												{
													app.data_FlgHalfDrawAlphaObj = 100;
												}
												app.data_FlgHalfDrawAlphaAdd = (app.data_FlgHalfDrawAlphaObj << KEY_DIR_SC_UP) - app.data_FlgHalfDrawAlphaWork;
												app.data_FlgHalfDrawAlphaWait = app.msg_num[4];
												if (app.data_FlgHalfDrawAlphaWait > 0)
												{
													app.data_FlgHalfDrawAlphaAdd /= app.data_FlgHalfDrawAlphaWait;
												}
												else
												{
													app.data_FlgHalfDrawAlphaWait = 0;
												}
											}
										}
										else if (app.scr_flg[KEY_DIR_MAX] == 1)
										{
											app.scr_flg[USER_KEY_BUTTON_MAX] = KEY_DIR_ANA_ALL;
										}
										else
										{
											app.scr_flg[USER_KEY_BUTTON_MAX] = 100;
										}
									}
									else if (app.msg_num_cnt > 1)
									{
										app.data_FlgHalfDrawAlphaWait = app.msg_num[1];
										if (app.data_FlgHalfDrawAlphaWait > 0)
										{
											// The fade-out keeps the mode at 1 and steps from the
											// current alpha to 0. For example, 60 over 20 steps
											// removes 3 shifted per step.
											app.data_FlgHalfDrawAlphaWork = (app.scr_flg[USER_KEY_BUTTON_MAX] & 255) << KEY_DIR_SC_UP;
											app.data_FlgHalfDrawAlphaObj = 0;
											app.data_FlgHalfDrawAlphaAdd = -app.data_FlgHalfDrawAlphaWork / app.data_FlgHalfDrawAlphaWait;
											app.scr_flg[KEY_DIR_MAX] = 1;
										}
										else
										{
											app.data_FlgHalfDrawAlphaWait = 0;
										}
									}
								}
							}
							else if (app.msg_cmd_str == "WIN_PUT")
							{
								if (app.scr_msg_win_put_flg != app.msg_num[0])
								{
									app.scr_msg_win_put_flg = (sbyte)app.msg_num[0];
								}
							}
							else if (app.msg_cmd_str == "SH_MSG")
							{
								// SH_MSG stores its flag. Turning it on sets not_flip_cnt to 2,
								// and while it stays on, every pass shows the whole message.
								if (app.scr_msg_shop_msg_flg != (sbyte)app.msg_num[0])
								{
									app.scr_msg_shop_msg_flg = (sbyte)app.msg_num[0];
									if (app.scr_msg_shop_msg_flg != 0)
									{
										app.not_flip_cnt = 2;
									}
								}
								if (app.scr_msg_shop_msg_flg != 0)
								{
									app.scr_msg_put_cnt = app.scr_msg_cnt_max;
								}
							}
							else if (app.msg_cmd_str == "ENC_LOK")
							{
								if (app.scr_hensu[1249] != app.msg_num[0])
								{
									app.scr_hensu[1249] = (short)app.msg_num[0];
								}
							}
							else if (app.msg_cmd_str == "TRE_LOK")
							{
								if (app.scr_hensu[1250] != app.msg_num[0])
								{
									app.scr_hensu[1250] = (short)app.msg_num[0];
								}
							}
							else if (app.msg_cmd_str == "ESCNUM")
							{
								if (app.scr_hensu[429] != app.msg_num[0])
								{
									app.scr_hensu[429] = (short)app.msg_num[0];
								}
							}
							else if (app.msg_cmd_str == "B_OFF")
							{
								// B_OFF acts only while ride state 1 or 2 is set. It puts the
								// ridden object at the player's position and facing, records that
								// in the world ride data, then clears the ride state and restores
								// the leader's image.
								if (app.scr_flg[KEY_DIR_23] != 0)
								{
									switch (app.scr_flg[KEY_DIR_23])
									{
									case 1:
										app.scr_flg[KEY_SENSOR_INIT] = 1;
										app.scr_flg[KEY_DIR_25] = app.gchr_muki[app.plyIdx];
										app.gchr_x[1] = (app.scr_hensu[414] = app.gchr_x[app.plyIdx]);
										app.gchr_y[1] = (app.scr_hensu[415] = app.gchr_y[app.plyIdx]);
										this.world_flg_ride_map_set(app, 1, 1);
										this.world_ride_pos_set(app, 0, 0, app.scr_hensu[414]);
										this.world_ride_pos_set(app, 0, 1, app.scr_hensu[415]);
										this.world_ride_pos_set(app, 0, 2, app.scr_flg[KEY_DIR_25]);
										break;
									case 2:
										app.air_ship_ofy = 0;
										app.scr_flg[58] = 1;
										app.scr_flg[KEY_DIR_26] = app.gchr_muki[app.plyIdx];
										app.gchr_x[2] = (app.scr_hensu[405] = app.gchr_x[app.plyIdx]);
										app.gchr_y[2] = (app.scr_hensu[406] = app.gchr_y[app.plyIdx]);
										this.world_flg_ride_map_set(app, 2, 1);
										this.world_ride_pos_set(app, 1, 0, app.scr_hensu[405]);
										this.world_ride_pos_set(app, 1, 1, app.scr_hensu[406]);
										this.world_ride_pos_set(app, 1, 2, app.scr_flg[KEY_DIR_26]);
										break;
									}
									app.scr_flg[KEY_DIR_23] = 0;
									app.image_ptn[1] = this.get_ply_ptn(app, app.scr_hensu[1219]);
									app.chrMakChk = true;
								}
							}
							else if (app.msg_cmd_str == "FUKI")
							{
								if ((app.mes_fuki_bit & 1 << app.mes_fuki_cnt) == 0)
								{
									// FUKI resolves codes 249–255 to characters. 255 is the gosub
									// character. 249–254 read scr_hensu[5822 + k], and a stored 99
									// falls back to scr_hensu[5828 + k] while any other value
									// indexes scr_hensu[5828 + value]. For example, 250 with 5823
									// holding 2 reads 5830.
									int target = app.msg_num[0];
									switch (target)
									{
									case 255:
										target = app.wk_scr_gosub_chr;
										break;
									case 249:
										target = app.scr_hensu[5822];
										if (target != 99)
										{
											target = app.scr_hensu[5828 + target];
										}
										else
										{
											target = app.scr_hensu[5828];
										}
										break;
									case 250:
										target = app.scr_hensu[5823];
										if (target != 99)
										{
											target = app.scr_hensu[5828 + target];
										}
										else
										{
											target = app.scr_hensu[5829];
										}
										break;
									case 251:
										target = app.scr_hensu[5824];
										if (target != 99)
										{
											target = app.scr_hensu[5828 + target];
										}
										else
										{
											target = app.scr_hensu[5830];
										}
										break;
									case 252:
										target = app.scr_hensu[5825];
										if (target != 99)
										{
											target = app.scr_hensu[5828 + target];
										}
										else
										{
											target = app.scr_hensu[5831];
										}
										break;
									case 253:
										target = app.scr_hensu[5826];
										if (target != 99)
										{
											target = app.scr_hensu[5828 + target];
										}
										else
										{
											target = app.scr_hensu[5832];
										}
										break;
									case 254:
										target = app.scr_hensu[5827];
										if (target != 99)
										{
											target = app.scr_hensu[5828 + target];
										}
										else
										{
											target = app.scr_hensu[5833];
										}
										break;
									}
									// Only a resolved index below 190 receives the bubble type and
									// mode. The one-shot bit is spent either way.
									if (target < 190)
									{
										app.gchr_fuk[target] = (sbyte)app.msg_num[1];
										app.gchr_fuk_mode[target] = (sbyte)app.msg_num[2];
										app.gchr_fuk_move_cnt[target] = KEY_DIR_SC_UP;
									}
									app.mes_fuki_bit |= 1 << app.mes_fuki_cnt;
									app.mes_fuki_cnt++;
								}
							}
							else if (app.msg_cmd_str == "MCKL")
							{
								// MCKL stops the move of character n when it has one and clears
								// move_aft_eve if that pointed at n. It also brings the object
								// target back to the character's current position and drops any
								// height.
								if (app.move_chr_cnt > 0 && this.move_chr_chk(app, app.msg_num[0]) != -1)
								{
									if (app.move_aft_eve == app.msg_num[0])
									{
										app.move_aft_eve = -1;
									}
									this.move_chr_kill(app, app.msg_num[0]);
									if (app.gchr_object_x[app.msg_num[0]] != app.gchr_x[app.msg_num[0]])
									{
										app.gchr_object_x[app.msg_num[0]] = app.gchr_x[app.msg_num[0]];
									}
									if (app.gchr_object_y[app.msg_num[0]] != app.gchr_y[app.msg_num[0]])
									{
										app.gchr_object_y[app.msg_num[0]] = app.gchr_y[app.msg_num[0]];
									}
									if (app.gchr_old_z[app.msg_num[0]] != 0)
									{
										app.gchr_old_z[app.msg_num[0]] = 0;
										app.gchr_z[app.msg_num[0]] = 0;
										app.gchr_object_z[app.msg_num[0]] = app.gchr_make_z[app.msg_num[0]];
									}
								}
							}
							else if (app.msg_cmd_str == "MYCS")
							{
								if (this.mov_yuka_ctrl_idx_get(app, app.msg_num[0]) == -1)
								{
									this.mov_yuka_ctrl_chr_set(app, app.msg_num[0]);
								}
							}
							else if (app.msg_cmd_str == "MYCC")
							{
								if (this.mov_yuka_ctrl_idx_get(app, app.msg_num[0]) != -1)
								{
									this.mov_yuka_ctrl_chr_clr(app, app.msg_num[0]);
								}
							}
							else if (app.msg_cmd_str == "MSG_F_POS")
							{
								// MSG_F_POS turns an x above 240 into a cancel flag. Otherwise it
								// stores the x as the bubble position.
								if (app.msg_num[0] > 240)
								{
									app.scr_msg_fuki_cancel_flg = 1;
								}
								else
								{
									app.scr_msg_fuki_cancel_flg = 0;
									app.scr_msg_fuki_pos_x = (short)app.msg_num[0];
								}
							}
							else if (app.msg_cmd_str == "PTRST")
							{
								app.gchr_ptn_cnt[app.msg_num[0]] = app.gchr_ptn_cnt[app.msg_num[1]];
							}
							else if (app.msg_cmd_str == "ICH")
							{
								int chrNo = app.msg_num[0];
								int imageNo = app.msg_num[1];
								if (app.gchr_image_num[chrNo] != imageNo)
								{
									app.gchr_image_num[chrNo] = (short)imageNo;
								}
							}
							else if (app.msg_cmd_str == "KP_ADD")
							{
								if (app.mes_kakin_point_flg == 0)
								{
									this.kakin_dat_add(app, app.msg_num[0], 1);
									this.kakin_point_update(app);
									app.mes_kakin_point_flg = 1;
								}
							}
							else if (app.msg_cmd_str == "FRND" || app.msg_cmd_str == "HRND")
							{
								// FRND and HRND call flg_hen_rnd_set with type 0 and -1
								// respectively, once per bit. A nonzero fourth number also raises
								// chrMakChk.
								if ((app.mes_flg_hen_rnd_bit & 1 << app.mes_flg_hen_rnd_cnt) == 0)
								{
									this.flg_hen_rnd_set(app, (app.msg_cmd_str == "FRND") ? 0 : -1, app.msg_num[0], app.msg_num[1], app.msg_num[2]);
									if (app.msg_num[3] != 0)
									{
										app.chrMakChk = true;
									}
									app.mes_flg_hen_rnd_bit |= 1 << app.mes_flg_hen_rnd_cnt;
									app.mes_flg_hen_rnd_cnt++;
								}
							}
							else if (app.msg_cmd_str == "ENC_RESET")
							{
								if (app.encounter_init_flg == 0)
								{
									app.encounter_init_flg = 1;
								}
							}
							else if (app.msg_cmd_str == "MBITCLR")
							{
								this.sint_bit_set(app, app.scr_hensu, 473, 3, app.msg_num[0], 0);
							}
							else if (app.msg_cmd_str == "SAVPOS")
							{
								// SAVPOS stores the player's x, y and facing in 426–428. %t reads
								// these back in its return-position cases.
								app.scr_hensu[426] = app.gchr_x[app.plyIdx];
								app.scr_hensu[427] = app.gchr_y[app.plyIdx];
								app.scr_hensu[428] = app.gchr_muki[app.plyIdx];
							}
							else if (app.msg_cmd_str == "MAPOBJCLR")
							{
								this.map_top_obj_init(app);
							}
							// Runs after every sub-command that acted, whatever its name.
							this.ace_soubi_hensu_chk(app);
						}
					}
					// pos follows the argument reader in every pass, so the whole list is skipped
					// even when nothing runs.
					pos = app.str_num_idx - 1;
					break;
				}
				// %V starts vibration for a two-digit time, once per mes_vib_flg and only in
				// command passes. pos++ plus the loop's increment consumes both digits.
				case 'V':
					if (put_cnt >= 65534)
					{
						param = int.Parse(menustr.Substring(pos, 2));
						if (app.mes_vib_flg == 0)
						{
							this.vib_time_set(app, param);
							app.mes_vib_flg = 1;
						}
					}
					pos++;
					break;
				case 'X':
				{
					// %X0 splits the screen into two views, (a,b) by default 0 and 1. Any other
					// digit shows one view, (n) by default 0. Nothing is rebuilt when the views
					// already match scr_hensu[451–453].
					param = int.Parse(menustr.Substring(pos, 1));
					char next = text[pos + 1];
					if (param == 0)
					{
						int[] views = new int[2];
						views[0] = 0;
						views[1] = 1;
						if (next == '(')
						{
							app.str_num_idx = pos + 2;
							views[0] = this.str_num_get(app, menustr, app.str_num_idx, ",)", 0);
							views[1] = this.str_num_get(app, menustr, app.str_num_idx, ",)", 0);
							pos = app.str_num_idx - 1;
						}
						if (app.scr_hensu[451] == 0 || app.scr_hensu[452] != views[0] || app.scr_hensu[453] != views[1])
						{
							this.v2_scr_cnt_set(app, 1);
							// Each half is half the width count rounded up, where the count is the
							// screen width divided by 60 and rounded up. For example, 960 wide
							// gives 16 and then 8. The second view begins at 140.
							this.v2_scr_data_set(app, 0, views[0], 0, 0, ((short)((screen_width + 59) / 60) + 1) / 2, (short)((screen_height + 59) / 60));
							this.v2_scr_data_set(app, 1, views[1], 140, 0, ((short)((screen_width + 59) / 60) + 1) / 2, (short)((screen_height + 59) / 60));
							this.char_view_change(app, views[0]);
							this.char_view_change(app, views[1]);
							app.scr_flg[KEY_DIR_SC_DN] = 0;
							app.map_rewrite_flg = 1;
						}
					}
					else
					{
						int view = 0;
						if (next == '(')
						{
							app.str_num_idx = pos + 2;
							view = this.str_num_get(app, menustr, app.str_num_idx, ",)", 0);
							pos = app.str_num_idx - 1;
						}
						if (app.scr_hensu[451] != 0 || app.scr_hensu[452] != view)
						{
							this.v2_scr_cnt_set(app, 0);
							this.v2_scr_data_set(app, 0, view, 0, 0, (short)((screen_width + 59) / 60), (short)((screen_height + 59) / 60));
							this.char_view_change(app, view);
							app.map_rewrite_flg = 1;
						}
					}
					break;
				}
				// %e manages locked effects and always makes the method return 1. Of its five
				// numbers, the first and fifth are used: effect 9999 kills the effect locked in
				// slot lockNo (counted from 1), and otherwise a positive lockNo records
				// battle_efe_idx in that slot.
				case 'e':
				{
					result = 1;
					char next = text[pos];
					if (next == '(')
					{
						app.str_num_idx = pos + 1;
						int efeNo = this.str_num_get(app, menustr, app.str_num_idx, ",)", 0);
						this.str_num_get(app, menustr, app.str_num_idx, ",)", 0);
						this.str_num_get(app, menustr, app.str_num_idx, ",)", 0);
						this.str_num_get(app, menustr, app.str_num_idx, ",)", 0);
						int lockNo = this.str_num_get(app, menustr, app.str_num_idx, ",)", 0);
						pos = app.str_num_idx - 1;
						if (put_cnt >= 65534 && (app.tefe_set_flg & 1 << app.tefe_set_cnt) == 0)
						{
							if (efeNo == 9999)
							{
								if (app.tefe_lock_tbl[lockNo - 1] >= 0)
								{
									this.efe_kill(app.tefe_lock_tbl[lockNo - 1]);
									shared_data.back_shake = 0;
									app.tefe_lock_tbl[lockNo - 1] = -1;
									app.tefe_lock_cnt--;
								}
							}
							else if (lockNo > 0)
							{
								app.tefe_lock_tbl[lockNo - 1] = app.battle_efe_idx;
								app.tefe_lock_cnt++;
							}
							app.tefe_set_flg |= 1 << app.tefe_set_cnt;
							app.tefe_set_cnt++;
						}
					}
					break;
				}
				// %t requests a warp. Items follow until ')': X and Y take positions in 60-unit
				// steps with an optional fraction, R/U/L/D set the facing to 0–3, and "0x" sets
				// the map. The defaults are map 207 and the player's current position and facing.
				case 't':
				{
					app.str_num_idx = pos + 1;
					int map = 207;
					int tileX = app.gchr_x[app.plyIdx] / 60;
					int tileY = app.gchr_y[app.plyIdx] / 60;
					int fracX = 0;
					int fracY = 0;
					int dir = app.gchr_muki[app.plyIdx];
					app.str_end_cod = '\0';
					while (app.str_end_cod != ')')
					{
						app.str_end_cod = text[app.str_num_idx];
						app.str_num_idx++;
						switch (app.str_end_cod)
						{
						case 'X':
							tileX = this.str_num_get(app, menustr, app.str_num_idx, ",)", 0);
							// The fractional digits become a share of 60. With str_num_dec 5 and
							// str_num_car 10 that is 30, so X3.5 lands on 3 * 60 + 30, which is
							// 210.
							fracX = app.str_num_dec * 60 / app.str_num_car;
							break;
						case 'Y':
							tileY = this.str_num_get(app, menustr, app.str_num_idx, ",)", 0);
							fracY = app.str_num_dec * 60 / app.str_num_car;
							break;
						case 'R':
							dir = 0;
							app.str_end_cod = text[app.str_num_idx];
							app.str_num_idx++;
							break;
						case 'U':
							dir = 1;
							app.str_end_cod = text[app.str_num_idx];
							app.str_num_idx++;
							break;
						case 'L':
							dir = 2;
							app.str_end_cod = text[app.str_num_idx];
							app.str_num_idx++;
							break;
						case 'D':
							dir = 3;
							app.str_end_cod = text[app.str_num_idx];
							app.str_num_idx++;
							break;
						case '0':
						{
							char next = text[app.str_num_idx];
							// The number is read from the '0' itself. It is kept as the map only
							// when the next character is 'x'.
							int mapNo = this.str_num_get(app, menustr, app.str_num_idx - 1, ",)", 0);
							if (next == 'x')
							{
								map = mapNo;
							}
							break;
						}
						}
					}
					pos = app.str_num_idx - 1;
					// The warp is stored once per mes_worp_flg and only in command passes. warpFlg
					// 2 marks a normal warp.
					if (put_cnt >= 65534 && app.mes_worp_flg == 0)
					{
						app.worpPosX = tileX * 60 + fracX;
						app.worpPosY = tileY * 60 + fracY;
						app.worpMuki = (sbyte)dir;
						app.worpMap = map;
						app.worpFlg = 2;
						app.mes_worp_flg = 1;
						// When scr_flg[KEY_DIR_ANA_ALL4] is 1, the target comes from
						// map_escape_tbl for the area in scr_hensu[421]. Map numbers are shifted
						// left by two, as is scr_hensu[460] in the fallback. The warp flag then
						// becomes 4 and that flag becomes 2.
						if (app.scr_flg[KEY_DIR_ANA_ALL4] == 1)
						{
							// A 9999 entry defers to the extension table. The entry used is the
							// one whose index plus one equals scr_hensu[429]. When none matches,
							// the player stays in place on the current map.
							if (this.map_escape_tbl[app.scr_hensu[421]][0] == 9999)
							{
								int exBase = this.map_escape_tbl[app.scr_hensu[421]][1];
								int exNo;
								for (exNo = 0; exNo < this.map_escape_tbl[app.scr_hensu[421]][2]; exNo++)
								{
									if (this.map_escape_ex_idx_tbl[exBase + exNo] + 1 == app.scr_hensu[429])
									{
										break;
									}
								}
								if (exNo < this.map_escape_tbl[app.scr_hensu[421]][2])
								{
									app.worpMap = this.map_escape_ex_tbl[exBase + exNo][0] << 2;
									app.worpPosX = this.map_escape_ex_tbl[exBase + exNo][1] * 60;
									app.worpPosY = this.map_escape_ex_tbl[exBase + exNo][2] * 60;
									if (this.map_escape_ex_tbl[exBase + exNo][3] >= 0)
									{
										app.scr_hensu[421] = (short)this.map_escape_ex_tbl[exBase + exNo][3];
										if (app.scr_hensu[421] <= KEY_DIR_SC_UP || app.scr_hensu[421] == KEY_DIR_SC_UP)
										{
											if (app.scr_hensu[421] > 0)
											{
												app.scr_hensu[1275] = app.scr_hensu[421];
											}
										}
									}
								}
								else
								{
									app.worpPosX = app.gchr_x[app.plyIdx];
									app.worpPosY = app.gchr_y[app.plyIdx];
									app.worpMuki = (sbyte)app.gchr_muki[app.plyIdx];
									app.worpMap = app.scr_hensu[460] << 2;
								}
							}
							else
							{
								app.worpMap = this.map_escape_tbl[app.scr_hensu[421]][0] << 2;
								app.worpPosX = this.map_escape_tbl[app.scr_hensu[421]][1] * 60;
								app.worpPosY = this.map_escape_tbl[app.scr_hensu[421]][2] * 60;
								if (this.map_escape_tbl[app.scr_hensu[421]][3] >= 0)
								{
									app.scr_hensu[421] = (short)this.map_escape_tbl[app.scr_hensu[421]][3];
									if (app.scr_hensu[421] <= KEY_DIR_SC_UP || app.scr_hensu[421] == KEY_DIR_SC_UP)
									{
										if (app.scr_hensu[421] > 0)
										{
											app.scr_hensu[1275] = app.scr_hensu[421];
										}
									}
								}
							}
							app.worpFlg = 4;
							app.scr_flg[KEY_DIR_ANA_ALL4] = 2;
						}
						else if (app.scr_flg[62] != 0)
						{
							app.worpPosX = app.scr_hensu[426];
							app.worpPosY = app.scr_hensu[427];
							app.worpMuki = (sbyte)app.scr_hensu[428];
							app.scr_flg[KEY_DIR_ANA_ALL4] = 3;
						}
						else if (app.scr_flg[KEY_DIR_13] != 0)
						{
							app.worpPosX = app.scr_hensu[426];
							app.worpPosY = app.scr_hensu[427];
							app.worpMuki = (sbyte)app.scr_hensu[428];
							app.scr_flg[KEY_DIR_13] = 0;
						}
						// Unless scr_hensu[436] holds 9999, the event it names is raised through
						// flg_eve_sys_set.
						if (app.scr_hensu[436] != 9999)
						{
							this.flg_eve_sys_set(app, app.scr_hensu[436]);
						}
					}
					break;
				}
				// %a(c,y,t) sets character c's drawing y offset and its time. %at(c,y) starts a
				// hop instead, skipping two characters before the numbers. Missing numbers read as
				// -9999, and nothing happens unless c was given and autoMode is on.
				case 'a':
				{
					int jump = 0;
					app.str_num_idx = pos + 1;
					char next = text[app.str_num_idx];
					int ofyTime = 0;
					if (next == 't')
					{
						jump = 1;
						app.str_num_idx += 2;
					}
					int chrNo = this.str_num_get(app, menustr, app.str_num_idx, ",)", -9999);
					int ofy = this.str_num_get(app, menustr, app.str_num_idx, ",)", -9999);
					if (jump == 0)
					{
						ofyTime = this.str_num_get(app, menustr, app.str_num_idx, ",)", -9999);
					}
					if (autoMode != 0)
					{
						if (chrNo != -9999)
						{
							if (jump != 0)
							{
								// A hop sets the old z to KEY_DIR_19, uses a tenth of that as the
								// row of pyon_spd_tbl for the starting z speed, and resets the
								// rotation frames.
								app.gchr_old_z[chrNo] = KEY_DIR_19;
								int spdIdx = app.gchr_old_z[chrNo] / 10;
								app.gchr_object_z[chrNo] = (app.gchr_make_z[chrNo] = this.pyon_spd_tbl[spdIdx][0]);
								app.gchr_bef_z[chrNo] = 0;
								app.gchr_rot_add_frame[chrNo] = 1;
								app.gchr_rot_add_frame_add[chrNo] = 0;
							}
							else
							{
								app.gchr_ofy[chrNo] = (short)ofy;
								app.gchr_ofy_tim[chrNo] = (sbyte)ofyTime;
							}
						}
					}
					pos = app.str_num_idx - 1;
					break;
				}
				// %m(...)+(...) builds a route of waypoints for one character. Each parenthesised
				// group is one point, adjusted by letter sub-commands. The route is copied into
				// the move tables only in autoMode, and only when at least one real point was
				// made.
				case 'm':
				{
					int withPlayer = 0;
					int btlIdx = 0;
					int[] paraCnt = new int[2];
					int setAftEve = 0;
					int chained = 0;
					int cmdCnt = 0;
					int offsetOnly = 0;
					int faceMode = 0;
					app.str_num_idx = pos;
					int loopFlg = 0;
					int actFlg = 0;
					int pointCnt = 0;
					// %mw(n) is a separate form. It sets the message wait time in autoMode and is
					// skipped in every other pass.
					if (app.str_num_idx + 1 < len && menustr.Substring(app.str_num_idx + 1, 1) == "w")
					{
						app.str_num_idx += 2;
						if (autoMode != 0)
						{
							app.scr_msg_wait_time = this.str_num_get(app, menustr, app.str_num_idx, ")", 0);
						}
						pos = app.str_num_idx - 1;
					}
					else
					{
						// The target number comes before '('. Codes 249–255 resolve as for FUKI.
						// 256 resolves like 249 and also queues the player (character 0) to
						// receive the same route.
						int target = this.str_num_get(app, menustr, app.str_num_idx, "(", 0);
						switch (target)
						{
						case 256:
							withPlayer = 1;
							target = app.scr_hensu[5822];
							if (target != 99)
							{
								target = app.scr_hensu[5828 + target];
							}
							else
							{
								target = app.scr_hensu[5828];
							}
							break;
						case 255:
							target = app.wk_scr_gosub_chr;
							break;
						case 249:
							target = app.scr_hensu[5822];
							if (target != 99)
							{
								target = app.scr_hensu[5828 + target];
							}
							else
							{
								target = app.scr_hensu[5828];
							}
							break;
						case 250:
							target = app.scr_hensu[5823];
							if (target != 99)
							{
								target = app.scr_hensu[5828 + target];
							}
							else
							{
								target = app.scr_hensu[5829];
							}
							break;
						case 251:
							target = app.scr_hensu[5824];
							if (target != 99)
							{
								target = app.scr_hensu[5828 + target];
							}
							else
							{
								target = app.scr_hensu[5830];
							}
							break;
						case 252:
							target = app.scr_hensu[5825];
							if (target != 99)
							{
								target = app.scr_hensu[5828 + target];
							}
							else
							{
								target = app.scr_hensu[5831];
							}
							break;
						case 253:
							target = app.scr_hensu[5826];
							if (target != 99)
							{
								target = app.scr_hensu[5828 + target];
							}
							else
							{
								target = app.scr_hensu[5832];
							}
							break;
						case 254:
							target = app.scr_hensu[5827];
							if (target != 99)
							{
								target = app.scr_hensu[5828 + target];
							}
							else
							{
								target = app.scr_hensu[5833];
							}
							break;
						}
						bool parsing = true;
						while (parsing)
						{
							// The first point starts from the target's own state. 210–219 take the
							// battle centre of the member at that formation place, and 220–223
							// take battle index target - 220. 200 and 201 take the scroll of view
							// 0, and anything else takes the character's position and base speed.
							if (pointCnt == 0)
							{
								if (target >= 210 && target <= 223)
								{
									if (target < 220)
									{
										btlIdx = this.btl_narabi_idx_get(app, target - 210);
									}
									else
									{
										btlIdx = target - 220;
									}
									app.wk_move_pos_x[pointCnt] = app.btl_chr_cen_x[btlIdx];
									app.wk_move_pos_y[pointCnt] = app.btl_chr_cen_y[btlIdx];
									app.wk_move_spd[pointCnt] = 8;
								}
								else if (target == 200 || target == 201)
								{
									// The view's current scroll also becomes its view position and
									// target, so the move starts from where the camera is. Speed
									// is 60 / cel_move_cnt.
									short scrX = (short)app.v2_scr_x[0];
									app.wk_move_pos_x[pointCnt] = scrX;
									app.view_object_x = scrX;
									app.view_x = scrX;
									short scrY = (short)app.v2_scr_y[0];
									app.wk_move_pos_y[pointCnt] = scrY;
									app.view_object_y = scrY;
									app.view_y = scrY;
									app.wk_move_spd[pointCnt] = (short)(60 / cel_move_cnt);
								}
								else
								{
									app.wk_move_pos_x[pointCnt] = app.gchr_x[target];
									app.wk_move_pos_y[pointCnt] = app.gchr_y[target];
									app.wk_move_spd[pointCnt] = app.gchr_bas_spd[target];
								}
							}
							else
							{
								// Later points start where the previous point ended and keep its
								// speed, so relative moves add up.
								app.wk_move_pos_x[pointCnt] = app.wk_move_pos_x[pointCnt - 1];
								app.wk_move_pos_y[pointCnt] = app.wk_move_pos_y[pointCnt - 1];
								app.wk_move_spd[pointCnt] = app.wk_move_spd[pointCnt - 1];
							}
							// Every option of the point is reset before parsing. A facing of 127
							// is the default, and alpha, blend and pattern number start at -1.
							app.wk_move_muki[pointCnt] = 127;
							app.wk_move_ang[pointCnt] = 0;
							app.wk_move_wait[pointCnt] = 0;
							app.wk_move_jmp[pointCnt] = 0;
							app.wk_move_flg_clr[pointCnt] = (app.wk_move_flg_set[pointCnt] = 0);
							app.wk_move_pyon_cnt[pointCnt] = 0;
							app.wk_move_pyon_rot[pointCnt] = 0;
							app.wk_move_pyon_rot_frame[pointCnt] = 0;
							app.wk_move_draw_ofx[pointCnt] = 0;
							app.wk_move_draw_ofy[pointCnt] = 0;
							app.wk_move_ang_cnt[pointCnt] = 0;
							app.wk_move_pru_cnt[pointCnt] = 0;
							app.wk_move_efe_para[pointCnt][0] = 0;
							app.wk_move_snd_para[pointCnt][0] = 99;
							app.wk_move_alpha[pointCnt] = -1;
							app.wk_move_alpha_time[pointCnt] = 0;
							app.wk_move_blend_add[pointCnt] = -1;
							app.wk_move_blend_add_cnt[pointCnt] = 0;
							app.wk_move_blend_add_time[pointCnt] = 0;
							app.wk_move_pos_z[pointCnt] = 0;
							app.wk_move_zspd[pointCnt] = 1;
							app.wk_move_kubifuri_cnt[pointCnt] = 0;
							app.wk_move_kubifuri_wait[pointCnt] = 0;
							app.wk_move_kubifuri_img[pointCnt] = 0;
							for (int paraIdx = 0; paraIdx < 1; paraIdx++)
							{
								app.wk_move_fset_para[pointCnt][paraIdx][0] = -1;
								app.wk_move_hset_para[pointCnt][paraIdx][0] = -1;
							}
							for (int paraIdx = 0; paraIdx < 2; paraIdx++)
							{
								paraCnt[paraIdx] = 0;
							}
							for (int paraIdx = 0; paraIdx < 1; paraIdx++)
							{
								app.wk_move_cmd_para[pointCnt][paraIdx][0] = 0;
							}
							cmdCnt = 0;
							app.wk_move_ptn_num[pointCnt] = -1;
							// A chained point (after PC or PD) is a jump to 0,0. str_end_cod is
							// kept as it is, so a ')' already read leaves this point with no
							// options of its own.
							if (chained != 0)
							{
								chained = 0;
								app.wk_move_pos_x[pointCnt] = 0;
								app.wk_move_pos_y[pointCnt] = 0;
								app.wk_move_jmp[pointCnt] = 1;
							}
							else
							{
								app.str_end_cod = '\0';
							}
							while (app.str_end_cod != ')')
							{
								// Each letter reads its value from str_num_idx. Letters that read
								// no number take the following separator themselves, so the loop
								// can see ')'.
								char ch = text[app.str_num_idx];
								app.str_num_idx++;
								int value;
								char sub;
								switch (ch)
								{
								// AL sets alpha and AS its time. AAN, AAC and AAS set the additive
								// blend amount, count and time. Amounts are clamped to 0–100 and
								// the others to 0 and up.
								case 'A':
									sub = text[app.str_num_idx];
									if (sub == 'L')
									{
										app.str_num_idx++;
										value = this.str_num_get(app, menustr, app.str_num_idx, ",)", 0);
										if (value > 100)
										{
											value = 100;
										}
										else if (value < 0)
										{
											value = 0;
										}
										app.wk_move_alpha[pointCnt] = (sbyte)value;
									}
									else if (sub == 'S')
									{
										app.str_num_idx++;
										value = this.str_num_get(app, menustr, app.str_num_idx, ",)", 0);
										if (value < 0)
										{
											value = 0;
										}
										app.wk_move_alpha_time[pointCnt] = (sbyte)value;
									}
									else if (sub == 'A')
									{
										app.str_num_idx++;
										sub = text[app.str_num_idx];
										if (sub == 'N')
										{
											app.str_num_idx++;
											value = this.str_num_get(app, menustr, app.str_num_idx, ",)", 0);
											if (value > 100)
											{
												value = 100;
											}
											else if (value < 0)
											{
												value = 0;
											}
											app.wk_move_blend_add[pointCnt] = (sbyte)value;
										}
										else if (sub == 'C')
										{
											app.str_num_idx++;
											value = this.str_num_get(app, menustr, app.str_num_idx, ",)", 0);
											if (value < 0)
											{
												value = 0;
											}
											app.wk_move_blend_add_cnt[pointCnt] = (sbyte)value;
										}
										else if (sub == 'S')
										{
											app.str_num_idx++;
											value = this.str_num_get(app, menustr, app.str_num_idx, ",)", 0);
											if (value < 0)
											{
												value = 0;
											}
											app.wk_move_blend_add_time[pointCnt] = (sbyte)value;
										}
									}
									break;
								// BU sets a head shake of n + 2 with wait 10 and image 98, but
								// only when no character has item 185 or 217 equipped. A plain B
								// sets the x offset to n * 60 and makes this group offset-only.
								case 'B':
									sub = text[app.str_num_idx];
									if (sub == 'U')
									{
										app.str_num_idx++;
										value = this.str_num_get(app, menustr, app.str_num_idx, ",)", 0) + 2;
										if (this.all_chr_soubi_chk(app, 185, 0) == 0 && this.all_chr_soubi_chk(app, 217, 0) == 0)
										{
											app.wk_move_kubifuri_cnt[pointCnt] = (short)value;
											app.wk_move_kubifuri_wait[pointCnt] = 10;
											app.wk_move_kubifuri_img[pointCnt] = 98;
										}
									}
									else
									{
										app.wk_scr_ofs_x = (short)this.str_num_get(app, menustr, app.str_num_idx, ",)", 0) * 60;
										offsetOnly = 1;
									}
									break;
								// C, H, Q and T each set or clear one bit in the point's flag
								// masks. A value of 1 sets the bit, and any other value clears it.
								case 'C':
									value = this.str_num_get(app, menustr, app.str_num_idx, ",)", 0);
									if (value == 1)
									{
										app.wk_move_flg_set[pointCnt] |= KEY_DIR_18;
									}
									else
									{
										app.wk_move_flg_clr[pointCnt] |= KEY_DIR_18;
									}
									break;
								// D, U, L and R followed by a number move by n * 60 plus the
								// fraction. Without a number they only set the facing: R is 0, U
								// is 1, L is 2 and D is 3.
								case 'D':
									if (text[app.str_num_idx] != ',' && text[app.str_num_idx] != ')')
									{
										value = this.str_num_get(app, menustr, app.str_num_idx, ",)", 0);
										app.wk_move_pos_y[pointCnt] += (short)(value * 60);
										app.wk_move_pos_y[pointCnt] += (short)(app.str_num_dec * 60 / app.str_num_car);
									}
									else
									{
										app.wk_move_muki[pointCnt] = 3;
										app.str_end_cod = text[app.str_num_idx];
										app.str_num_idx++;
									}
									break;
								// F returns to the position and facing stored at 1272, 1273 and
								// 477, as a jump. It also requests a quick save and, for view
								// targets, a map jump.
								case 'F':
									app.wk_move_pos_x[pointCnt] = (short)(app.scr_hensu[1272] - (short)app.wk_scr_ofs_x);
									app.wk_move_pos_y[pointCnt] = (short)(app.scr_hensu[1273] - (short)app.wk_scr_ofs_y);
									app.wk_move_muki[pointCnt] = (sbyte)app.scr_hensu[477];
									app.wk_move_jmp[pointCnt] = 1;
									app.str_end_cod = text[app.str_num_idx];
									app.str_num_idx++;
									app.quick_save_flg = 2;
									if (target == 200 || target == 201)
									{
										app.map_jamp_flg = true;
									}
									break;
								// G sets the angle. R, U, L and D give 1, 0, 3 and 2, and MR, MU,
								// ML and MD give 5, 4, 7 and 6. An optional number sets how many
								// times the angle applies.
								case 'G':
									sub = text[app.str_num_idx];
									app.str_num_idx++;
									if (sub == 'R')
									{
										app.wk_move_ang[pointCnt] = 1;
									}
									else if (sub == 'U')
									{
										app.wk_move_ang[pointCnt] = 0;
									}
									else if (sub == 'L')
									{
										app.wk_move_ang[pointCnt] = 3;
									}
									else if (sub == 'M')
									{
										sub = text[app.str_num_idx];
										app.str_num_idx++;
										if (sub == 'R')
										{
											app.wk_move_ang[pointCnt] = 5;
										}
										else if (sub == 'U')
										{
											app.wk_move_ang[pointCnt] = 4;
										}
										else if (sub == 'L')
										{
											app.wk_move_ang[pointCnt] = 7;
										}
										else if (sub == 'D')
										{
											app.wk_move_ang[pointCnt] = 6;
										}
									}
									else if (sub == 'D')
									{
										app.wk_move_ang[pointCnt] = 2;
									}
									if (text[app.str_num_idx] != ',' && text[app.str_num_idx] != ')')
									{
										app.wk_move_ang_cnt[pointCnt] = (sbyte)this.str_num_get(app, menustr, app.str_num_idx, ",)", 0);
									}
									else
									{
										app.str_end_cod = text[app.str_num_idx];
										app.str_num_idx++;
									}
									break;
								case 'H':
									value = this.str_num_get(app, menustr, app.str_num_idx, ",)", 0);
									if (value == 1)
									{
										app.wk_move_flg_set[pointCnt] |= 1073741824;
									}
									else
									{
										app.wk_move_flg_clr[pointCnt] |= 1073741824;
									}
									break;
								// J makes this point a jump and requests a quick save. For view
								// targets it also flags a map jump.
								case 'J':
									app.wk_move_jmp[pointCnt] = 1;
									app.str_end_cod = text[app.str_num_idx];
									app.str_num_idx++;
									app.quick_save_flg = 2;
									if (target == 200 || target == 201)
									{
										app.map_jamp_flg = true;
									}
									break;
								// KO is the head shake with image 100, under the same equipment
								// rule as BU. A plain K sets the hop rotation.
								case 'K':
									sub = text[app.str_num_idx];
									if (sub == 'O')
									{
										app.str_num_idx++;
										value = this.str_num_get(app, menustr, app.str_num_idx, ",)", 0) + 2;
										if (this.all_chr_soubi_chk(app, 185, 0) == 0 && this.all_chr_soubi_chk(app, 217, 0) == 0)
										{
											app.wk_move_kubifuri_cnt[pointCnt] = (short)value;
											app.wk_move_kubifuri_wait[pointCnt] = 10;
											app.wk_move_kubifuri_img[pointCnt] = 100;
										}
									}
									else
									{
										app.wk_move_pyon_rot[pointCnt] = (sbyte)this.str_num_get(app, menustr, app.str_num_idx, ",)", 0);
									}
									break;
								case 'L':
									if (text[app.str_num_idx] != ',' && text[app.str_num_idx] != ')')
									{
										value = this.str_num_get(app, menustr, app.str_num_idx, ",)", 0);
										app.wk_move_pos_x[pointCnt] -= (short)(value * 60);
										app.wk_move_pos_x[pointCnt] -= (short)(app.str_num_dec * 60 / app.str_num_car);
									}
									else
									{
										app.wk_move_muki[pointCnt] = 2;
										app.str_end_cod = text[app.str_num_idx];
										app.str_num_idx++;
									}
									break;
								case 'O':
									app.wk_move_draw_ofx[pointCnt] = (sbyte)this.str_num_get(app, menustr, app.str_num_idx, ",)", 0);
									break;
								// PT sets the pattern number and PR the pru count. P<n> sets the
								// hop count.
								case 'P':
									sub = text[app.str_num_idx];
									if (sub == 'T')
									{
										app.str_num_idx++;
										app.wk_move_ptn_num[pointCnt] = (short)this.str_num_get(app, menustr, app.str_num_idx, ",)", 0);
									}
									else if (sub == 'C' || sub == 'D')
									{
										chained = 1;
										if (text[app.str_num_idx + 1] == 'N')
										{
											app.str_num_idx++;
										}
										else if (sub == 'C')
										{
											app.wk_move_pos_x[pointCnt] = (short)(app.gchr_x[app.plyIdx] - (short)app.wk_scr_ofs_x);
											app.wk_move_pos_y[pointCnt] = (short)(app.gchr_y[app.plyIdx] - (short)app.wk_scr_ofs_y);
											app.wk_move_muki[pointCnt] = (sbyte)this.pos_vec_get(app.gchr_x[target + app.wk_scr_ofs_chr], app.gchr_y[target + app.wk_scr_ofs_chr], app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], app.gchr_muki[app.eve_chr_num]);
										}
										else if (sub == 'D')
										{
											int chrIdx = app.scr_hensu[5822];
											if (chrIdx == 99)
											{
												chrIdx = app.scr_hensu[5828];
											}
											else
											{
												chrIdx = app.scr_hensu[5828 + chrIdx];
											}
											app.wk_move_pos_x[pointCnt] = (short)(app.gchr_x[chrIdx] - (short)app.wk_scr_ofs_x);
											app.wk_move_pos_y[pointCnt] = (short)(app.gchr_y[chrIdx] - (short)app.wk_scr_ofs_y);
											app.wk_move_muki[pointCnt] = (sbyte)this.pos_vec_get(app.gchr_x[target + app.wk_scr_ofs_chr], app.gchr_y[target + app.wk_scr_ofs_chr], app.gchr_x[chrIdx], app.gchr_y[chrIdx], app.gchr_muki[app.eve_chr_num]);
										}
										app.str_num_idx++;
										app.str_end_cod = text[app.str_num_idx];
										app.str_num_idx++;
									}
									else if (sub == 'O')
									{
										app.wk_move_pos_x[pointCnt] = (short)(app.gchr_x[app.plyIdx] - (short)app.wk_scr_ofs_x);
										app.wk_move_pos_y[pointCnt] = (short)(app.gchr_y[app.plyIdx] - (short)app.wk_scr_ofs_y);
										app.wk_move_muki[pointCnt] = app.gchr_muki[app.plyIdx];
										app.wk_move_jmp[pointCnt] = 1;
										app.str_num_idx++;
										app.str_end_cod = text[app.str_num_idx];
										app.str_num_idx++;
									}
									else if (sub == 'R')
									{
										app.str_num_idx++;
										app.wk_move_pru_cnt[pointCnt] = (sbyte)this.str_num_get(app, menustr, app.str_num_idx, ",)", 0);
									}
									else
									{
										app.wk_move_pyon_cnt[pointCnt] = (sbyte)this.str_num_get(app, menustr, app.str_num_idx, ",)", 0);
									}
									break;
								case 'Q':
									value = this.str_num_get(app, menustr, app.str_num_idx, ",)", 0);
									if (value == 1)
									{
										app.wk_move_flg_set[pointCnt] |= USER_KEY_BUTTON_MAX;
									}
									else
									{
										app.wk_move_flg_clr[pointCnt] |= USER_KEY_BUTTON_MAX;
									}
									break;
								case 'R':
									if (text[app.str_num_idx] != ',' && text[app.str_num_idx] != ')')
									{
										value = this.str_num_get(app, menustr, app.str_num_idx, ",)", 0);
										app.wk_move_pos_x[pointCnt] += (short)(value * 60);
										app.wk_move_pos_x[pointCnt] += (short)(app.str_num_dec * 60 / app.str_num_car);
									}
									else
									{
										app.wk_move_muki[pointCnt] = 0;
										app.str_end_cod = text[app.str_num_idx];
										app.str_num_idx++;
									}
									break;
								case 'S':
									app.wk_move_spd[pointCnt] = (short)this.str_num_get(app, menustr, app.str_num_idx, ",)", 0);
									break;
								case 'T':
									value = this.str_num_get(app, menustr, app.str_num_idx, ",)", 0);
									if (value == 1)
									{
										app.wk_move_flg_set[pointCnt] |= SYS_KEY_BUTTON_ON;
									}
									else
									{
										app.wk_move_flg_clr[pointCnt] |= SYS_KEY_BUTTON_ON;
									}
									break;
								case 'U':
									if (text[app.str_num_idx] != ',' && text[app.str_num_idx] != ')')
									{
										value = this.str_num_get(app, menustr, app.str_num_idx, ",)", 0);
										app.wk_move_pos_y[pointCnt] -= (short)(value * 60);
										app.wk_move_pos_y[pointCnt] -= (short)(app.str_num_dec * 60 / app.str_num_car);
									}
									else
									{
										app.wk_move_muki[pointCnt] = 1;
										app.str_end_cod = text[app.str_num_idx];
										app.str_num_idx++;
									}
									break;
								// V places the point past an edge of the visible area. R is the
								// right edge plus n * 60, L is 60 left of the left edge minus n *
								// 60, and U and D behave the same way vertically.
								case 'V':
									sub = text[app.str_num_idx];
									app.str_num_idx++;
									value = this.str_num_get(app, menustr, app.str_num_idx, ",)", 0);
									switch (sub)
									{
									case 'R':
										app.wk_move_pos_x[pointCnt] = (short)(app.scr_x + app.scr_put_dot_size_x);
										app.wk_move_pos_x[pointCnt] += (short)(value * 60);
										app.wk_move_pos_x[pointCnt] += (short)(app.str_num_dec * 60 / app.str_num_car);
										break;
									case 'U':
										app.wk_move_pos_y[pointCnt] = (short)(app.scr_y - 60);
										app.wk_move_pos_y[pointCnt] -= (short)(value * 60);
										app.wk_move_pos_y[pointCnt] -= (short)(app.str_num_dec * 60 / app.str_num_car);
										break;
									case 'L':
										app.wk_move_pos_x[pointCnt] = (short)(app.scr_x - 60);
										app.wk_move_pos_x[pointCnt] -= (short)(value * 60);
										app.wk_move_pos_x[pointCnt] -= (short)(app.str_num_dec * 60 / app.str_num_car);
										break;
									case 'D':
										app.wk_move_pos_y[pointCnt] = (short)(app.scr_y + app.scr_put_dot_size_y);
										app.wk_move_pos_y[pointCnt] += (short)(value * 60);
										app.wk_move_pos_y[pointCnt] += (short)(app.str_num_dec * 60 / app.str_num_car);
										break;
									}
									break;
								case 'W':
									app.wk_move_wait[pointCnt] = (short)this.str_num_get(app, menustr, app.str_num_idx, ",)", 0);
									break;
								// X sets an absolute x of n * 60 plus the fraction. For battle
								// targets the number is a raw x, and 255 means the battle centre.
								// 255 means the player's x, SYS_KEY_BUTTON_ON the x and facing of
								// the character chosen by scr_hensu[5822], and 257 the centre of
								// the event character.
								case 'X':
									value = this.str_num_get(app, menustr, app.str_num_idx, ",)", 0);
									if (target >= 210 && target <= 223)
									{
										if (value != 255)
										{
											app.wk_move_pos_x[pointCnt] = (short)value;
										}
										else
										{
											app.wk_move_pos_x[pointCnt] = (short)(app.btl_chr_cen_x[btlIdx] - (short)app.wk_scr_ofs_x);
										}
									}
									else if (value == 257)
									{
										// 257 rounds the event character's centre down to a
										// multiple of 60. faceMode counts the axes that line up
										// with the player, from 1 when only set up to 3 when both
										// line up.
										int tile = app.gchr_x[app.eve_chr_num] / 60 + app.gchr_atr_size_x[app.eve_chr_num] / 60 / 2;
										tile *= 60;
										app.wk_move_pos_x[pointCnt] = (short)tile;
										if (faceMode == 0)
										{
											faceMode = 1;
										}
										if (tile == app.gchr_x[app.plyIdx])
										{
											faceMode++;
										}
									}
									else if (value == SYS_KEY_BUTTON_ON)
									{
										int chrIdx = app.scr_hensu[5822];
										if (chrIdx == 99)
										{
											chrIdx = app.scr_hensu[5828];
										}
										else
										{
											chrIdx = app.scr_hensu[5828 + chrIdx];
										}
										app.wk_move_pos_x[pointCnt] = (short)(app.gchr_x[chrIdx] - (short)app.wk_scr_ofs_x);
										app.wk_move_muki[pointCnt] = app.gchr_muki[chrIdx];
									}
									else if (value != 255)
									{
										app.wk_move_pos_x[pointCnt] = (short)(value * 60);
										app.wk_move_pos_x[pointCnt] += (short)(app.str_num_dec * 60 / app.str_num_car);
									}
									else
									{
										app.wk_move_pos_x[pointCnt] = (short)(app.gchr_x[app.plyIdx] - (short)app.wk_scr_ofs_x);
									}
									// For target 0 following the player, x is rounded down to a
									// multiple of 60. For example, 250 becomes 240.
									if (target == 0 && value == 255)
									{
										app.wk_move_pos_x[pointCnt] = (short)(app.wk_move_pos_x[pointCnt] / 60 * 60);
									}
									break;
								// Y mirrors X on the vertical axis.
								case 'Y':
									value = this.str_num_get(app, menustr, app.str_num_idx, ",)", 0);
									if (target >= 210 && target <= 223)
									{
										if (value != 255)
										{
											app.wk_move_pos_y[pointCnt] = (short)value;
										}
										else
										{
											app.wk_move_pos_y[pointCnt] = (short)(app.btl_chr_cen_y[btlIdx] - (short)app.wk_scr_ofs_y);
										}
									}
									else if (value == 257)
									{
										int tile = app.gchr_y[app.eve_chr_num] / 60 + app.gchr_atr_size_y[app.eve_chr_num] / 60 / 2;
										tile *= 60;
										app.wk_move_pos_y[pointCnt] = (short)tile;
										if (faceMode == 0)
										{
											faceMode = 1;
										}
										if (tile == app.gchr_y[app.plyIdx])
										{
											faceMode++;
										}
									}
									else if (value == SYS_KEY_BUTTON_ON)
									{
										int chrIdx = app.scr_hensu[5822];
										if (chrIdx == 99)
										{
											chrIdx = app.scr_hensu[5828];
										}
										else
										{
											chrIdx = app.scr_hensu[5828 + chrIdx];
										}
										app.wk_move_pos_y[pointCnt] = (short)(app.gchr_y[chrIdx] - (short)app.wk_scr_ofs_y);
										app.wk_move_muki[pointCnt] = app.gchr_muki[chrIdx];
									}
									else if (value != 255)
									{
										app.wk_move_pos_y[pointCnt] = (short)(value * 60);
										app.wk_move_pos_y[pointCnt] += (short)(app.str_num_dec * 60 / app.str_num_car);
									}
									else
									{
										app.wk_move_pos_y[pointCnt] = (short)(app.gchr_y[app.plyIdx] - (short)app.wk_scr_ofs_y);
									}
									if (target == 0 && value == 255)
									{
										app.wk_move_pos_y[pointCnt] = (short)(app.wk_move_pos_y[pointCnt] / 60 * 60);
									}
									break;
								// b sets the y offset in 60-unit steps and c sets the character
								// offset. Like B, each makes this group offset-only.
								case 'b':
									app.wk_scr_ofs_y = (short)this.str_num_get(app, menustr, app.str_num_idx, ",)", 0) * 60;
									offsetOnly = 1;
									break;
								case 'c':
									app.wk_scr_ofs_chr = (short)this.str_num_get(app, menustr, app.str_num_idx, ",)", 0);
									offsetOnly = 1;
									break;
								// f(a[,t]) fades to alpha a over t. The time defaults to
								// KEY_DIR_SC_UP, and the wait becomes -1. Nothing happens when a
								// is missing.
								case 'f':
								{
									int fadeTime = -1;
									app.str_num_idx++;
									int fadeAlpha = this.str_num_get(app, menustr, app.str_num_idx, ",)", -9999);
									if (fadeAlpha != -9999)
									{
										fadeTime = this.str_num_get(app, menustr, app.str_num_idx, ",)", -9999);
									}
									if (fadeAlpha != -9999)
									{
										if (fadeTime == -9999)
										{
											fadeTime = KEY_DIR_SC_UP;
										}
										app.wk_move_wait[pointCnt] = -1;
										app.wk_move_alpha[pointCnt] = (sbyte)fadeAlpha;
										app.wk_move_alpha_time[pointCnt] = (sbyte)fadeTime;
									}
									break;
								}
								case 'k':
									app.wk_move_pyon_rot_frame[pointCnt] = (sbyte)this.str_num_get(app, menustr, app.str_num_idx, ",)", 0);
									break;
								case 'o':
									app.wk_move_draw_ofy[pointCnt] = (sbyte)this.str_num_get(app, menustr, app.str_num_idx, ",)", 0);
									break;
								// pr sets or clears bit 4096 and stores the count only when the
								// value is 1. A bare p followed by a nonzero value sets the sign
								// bit and the hop count, and 0 clears that bit.
								case 'p':
									sub = text[app.str_num_idx];
									if (sub == 'r')
									{
										app.str_num_idx++;
										value = this.str_num_get(app, menustr, app.str_num_idx, ",)", 0);
										if (value == 1)
										{
											app.wk_move_flg_set[pointCnt] |= 4096;
											app.wk_move_pru_cnt[pointCnt] = (sbyte)value;
										}
										else
										{
											app.wk_move_flg_clr[pointCnt] |= 4096;
										}
									}
									else
									{
										app.str_num_idx++;
										value = this.str_num_get(app, menustr, app.str_num_idx, ",)", 0);
										if (value != 0)
										{
											app.wk_move_flg_set[pointCnt] |= int.MinValue;
											app.wk_move_pyon_cnt[pointCnt] = (sbyte)value;
										}
										else
										{
											app.wk_move_flg_clr[pointCnt] |= int.MinValue;
										}
									}
									break;
								// r with 2 sets bit 0x10000000, with 1 sets bit 0x800000, and with
								// any other value clears both.
								case 'r':
									value = this.str_num_get(app, menustr, app.str_num_idx, ",)", 0);
									if (value == 2)
									{
										app.wk_move_flg_set[pointCnt] |= 268435456;
									}
									else if (value == 1)
									{
										app.wk_move_flg_set[pointCnt] |= 8388608;
									}
									else
									{
										app.wk_move_flg_clr[pointCnt] |= 8388608;
										app.wk_move_flg_clr[pointCnt] |= 268435456;
									}
									break;
								// za and zs set the z position and z speed in fixed point shifted
								// by KEY_DIR_SC_UP, with the fraction scaled the same way.
								case 'z':
									sub = text[app.str_num_idx];
									app.str_num_idx++;
									if (sub == 'a')
									{
										app.wk_move_pos_z[pointCnt] = this.str_num_get(app, menustr, app.str_num_idx, ",)", 0) << KEY_DIR_SC_UP;
										app.wk_move_pos_z[pointCnt] += (app.str_num_dec << KEY_DIR_SC_UP) / app.str_num_car;
									}
									else if (sub == 's')
									{
										app.wk_move_zspd[pointCnt] = this.str_num_get(app, menustr, app.str_num_idx, ",)", 0) << KEY_DIR_SC_UP;
										app.wk_move_zspd[pointCnt] += (app.str_num_dec << KEY_DIR_SC_UP) / app.str_num_car;
									}
									break;
								// '*' adds extra parameters. E sets effect data, D, U and F fill
								// the next f-parameter slot, H fills the next h-parameter slot,
								// and V appends a command.
								case '*':
									sub = text[app.str_num_idx];
									app.str_num_idx++;
									switch (sub)
									{
									case 'E':
										this.scr_eve_move_para_set(app, menustr, text, sub, pointCnt, 0, 5);
										break;
									case 'M':
										// *M splits a number into two parts: the hundreds and
										// above, and the last two digits. For example, 1203 gives
										// 12 and 3.
										value = this.str_num_get(app, menustr, app.str_num_idx, ",)", 0);
										app.wk_move_snd_para[pointCnt][0] = (sbyte)(value / 100 & 255);
										app.wk_move_snd_para[pointCnt][1] = (sbyte)(value % 100 & 255);
										break;
									case 'D':
									case 'U':
										this.scr_eve_move_para_set(app, menustr, text, sub, pointCnt, paraCnt[0], 1);
										paraCnt[0] += 1;
										break;
									case 'F':
										this.scr_eve_move_para_set(app, menustr, text, sub, pointCnt, paraCnt[0], 2);
										paraCnt[0] += 1;
										break;
									case 'H':
										this.scr_eve_move_para_set(app, menustr, text, sub, pointCnt, paraCnt[1], 2);
										paraCnt[1]++;
										break;
									case 'V':
										value = this.str_num_get(app, menustr, app.str_num_idx, ",)", 0);
										app.wk_move_cmd_para[pointCnt][cmdCnt][0] = (short)sub;
										app.wk_move_cmd_para[pointCnt][cmdCnt][1] = (short)value;
										cmdCnt++;
										break;
									}
									break;
								}
							}
							// When a character target has to move but its speed is still 0, the
							// speed becomes KEY_DIR_SC_UP.
							if (target < 190)
							{
								if (app.wk_move_pos_x[pointCnt] != app.gchr_x[target] || app.wk_move_pos_y[pointCnt] != app.gchr_y[target])
								{
									if (app.wk_move_spd[pointCnt] == 0)
									{
										app.wk_move_spd[pointCnt] = KEY_DIR_SC_UP;
									}
								}
							}
							// Once any group sets offsetOnly, it stays set for the rest of this
							// command. No later group is counted as a point, and no route is
							// created.
							if (offsetOnly == 0)
							{
								pointCnt++;
							}
							bool scanning = true;
							while (scanning)
							{
								if (chained != 0)
								{
									scanning = false;
								}
								else if (app.str_num_idx >= length)
								{
									parsing = false;
									scanning = false;
								}
								else
								{
									char ch = text[app.str_num_idx];
									if (ch == '+')
									{
										// After a group, '+(' opens the next point. '+E' and '+A'
										// mark actions, and '+E' also names this target as the
										// after-move event. '+L' makes the route loop. Each of
										// these three skips four characters. Anything else ends
										// the route.
										switch (text[app.str_num_idx + 1])
										{
										case '(':
											app.str_num_idx += 2;
											scanning = false;
											break;
										case 'E':
											setAftEve = 1;
											app.str_num_idx += 4;
											actFlg = 1;
											break;
										case 'A':
											app.str_num_idx += 4;
											actFlg = 1;
											break;
										case 'L':
											app.str_num_idx += 4;
											loopFlg = 1;
											break;
										}
									}
									else
									{
										parsing = false;
										scanning = false;
									}
								}
							}
						}
						pos = app.str_num_idx - 1;
						// A route is copied only in autoMode and only when the target has a move
						// slot. The do-while runs a second time for the player when the target was
						// 256.
						if (autoMode != 0 && offsetOnly == 0)
						{
							int moveIdx = this.move_chr_make_idx_get(app, target + app.wk_scr_ofs_chr);
							if (moveIdx >= 0)
							{
								int nextChr = -1;
								do
								{
									if (nextChr != -1)
									{
										moveIdx = this.move_chr_make_idx_get(app, nextChr + app.wk_scr_ofs_chr);
									}
									nextChr = -1;
									if (withPlayer != 0)
									{
										nextChr = 0;
									}
									withPlayer = 0;
									if (setAftEve != 0)
									{
										app.move_aft_eve = target;
									}
									app.move_act_flg |= actFlg;
									app.move_lop_flg[moveIdx] = loopFlg;
									if (loopFlg != 0)
									{
										app.move_lop_chr = target;
									}
									app.move_wait_time[moveIdx] = 0;
									app.move_pos_idx[moveIdx] = 0;
									app.move_pos_cnt[moveIdx] = pointCnt;
									// A view target sets the scroll-follow flag. A character
									// target below 190 saves its current speed.
									if (target == 200 || target == 201)
									{
										app.scr_flg[KEY_DIR_SC_DN] = 1;
									}
									else if (target + app.wk_scr_ofs_chr < 190)
									{
										app.move_chr_spd_mem[moveIdx] = app.gchr_spd[target];
									}
									for (int point = 0; point < pointCnt; point++)
									{
										// Points were stored with the scroll offsets removed, so
										// the offsets are added back when the point is copied into
										// the move slot.
										app.move_pos_x[moveIdx][point] = (short)(app.wk_move_pos_x[point] + (short)app.wk_scr_ofs_x);
										app.move_pos_y[moveIdx][point] = (short)(app.wk_move_pos_y[point] + (short)app.wk_scr_ofs_y);
										app.move_spd[moveIdx][point] = app.wk_move_spd[point];
										app.move_ang[moveIdx][point] = app.wk_move_ang[point];
										app.move_ang_cnt[moveIdx][point] = app.wk_move_ang_cnt[point];
										// When both axes line up with the player, every point
										// takes the event character's facing. When only one axis
										// or none lines up, no facing is set (127). Without 257
										// targets, each point keeps its own facing.
										if (faceMode == 3)
										{
											app.move_muki[moveIdx][point] = app.gchr_muki[app.eve_chr_num];
										}
										else if (faceMode != 0)
										{
											app.move_muki[moveIdx][point] = 127;
										}
										else
										{
											app.move_muki[moveIdx][point] = app.wk_move_muki[point];
										}
										app.move_wait[moveIdx][point] = app.wk_move_wait[point];
										app.move_jmp[moveIdx][point] = app.wk_move_jmp[point];
										app.move_flg_set[moveIdx][point] = app.wk_move_flg_set[point];
										app.move_flg_clr[moveIdx][point] = app.wk_move_flg_clr[point];
										app.move_pyon_cnt[moveIdx][point] = app.wk_move_pyon_cnt[point];
										app.move_pyon_rot[moveIdx][point] = app.wk_move_pyon_rot[point];
										app.move_pyon_rot_frame[moveIdx][point] = app.wk_move_pyon_rot_frame[point];
										app.move_draw_ofx[moveIdx][point] = app.wk_move_draw_ofx[point];
										app.move_draw_ofy[moveIdx][point] = app.wk_move_draw_ofy[point];
										app.move_pru_cnt[moveIdx][point] = app.wk_move_pru_cnt[point];
										app.move_ptn_num[moveIdx][point] = app.wk_move_ptn_num[point];
										app.move_alpha[moveIdx][point] = app.wk_move_alpha[point];
										app.move_alpha_time[moveIdx][point] = app.wk_move_alpha_time[point];
										app.move_blend_add[moveIdx][point] = app.wk_move_blend_add[point];
										app.move_blend_add_cnt[moveIdx][point] = app.wk_move_blend_add_cnt[point];
										app.move_blend_add_time[moveIdx][point] = app.wk_move_blend_add_time[point];
										app.move_pos_z[moveIdx][point] = app.wk_move_pos_z[point];
										app.move_zspd[moveIdx][point] = app.wk_move_zspd[point];
										app.move_kubifuri_cnt[moveIdx][point] = app.wk_move_kubifuri_cnt[point];
										app.move_kubifuri_wait[moveIdx][point] = app.wk_move_kubifuri_wait[point];
										app.move_kubifuri_img[moveIdx][point] = app.wk_move_kubifuri_img[point];
										for (int paraIdx = 0; paraIdx < 7; paraIdx++)
										{
											app.move_efe_para[moveIdx][point][paraIdx] = app.wk_move_efe_para[point][paraIdx];
										}
										for (int paraIdx = 0; paraIdx < 2; paraIdx++)
										{
											app.move_snd_para[moveIdx][point][paraIdx] = app.wk_move_snd_para[point][paraIdx];
										}
										for (int setIdx = 0; setIdx < 1; setIdx++)
										{
											for (int paraIdx = 0; paraIdx < 2; paraIdx++)
											{
												app.move_fset_para[moveIdx][point][setIdx][paraIdx] = app.wk_move_fset_para[point][setIdx][paraIdx];
											}
											for (int paraIdx = 0; paraIdx < 2; paraIdx++)
											{
												app.move_hset_para[moveIdx][point][setIdx][paraIdx] = app.wk_move_hset_para[point][setIdx][paraIdx];
											}
										}
										for (int setIdx = 0; setIdx < 1; setIdx++)
										{
											for (int paraIdx = 0; paraIdx < 2; paraIdx++)
											{
												app.move_cmd_para[moveIdx][point][setIdx][paraIdx] = app.wk_move_cmd_para[point][setIdx][paraIdx];
											}
										}
									}
								}
								while (nextChr != -1);
							}
						}
					}
					break;
				}
				case 'y':
				{
					// %y(n) adds n through hen_gold_add, once per mes_gold_flg and only in command
					// passes.
					char next = text[pos];
					if (next == '(')
					{
						app.str_num_idx = pos + 1;
						param = this.str_num_get(app, menustr, app.str_num_idx, ",)", 0);
						pos = app.str_num_idx - 1;
						if (put_cnt >= 65534 && app.mes_gold_flg == 0)
						{
							this.hen_gold_add(app, param);
							app.mes_gold_flg = 1;
						}
					}
					break;
				}
				// %T always makes the method return 1. It reads eight numbers and drops the third,
				// and the eighth is optional. In command passes it fills a free top_msg_tbl row
				// once per bit.
				case 'T':
				{
					result = 1;
					char next = text[pos];
					if (next == '(')
					{
						app.str_num_idx = pos + 1;
						int topArg1 = this.str_num_get(app, menustr, app.str_num_idx, ",)", 0);
						int topArg2 = this.str_num_get(app, menustr, app.str_num_idx, ",)", 0);
						this.str_num_get(app, menustr, app.str_num_idx, ",)", 0);
						int topArg4 = this.str_num_get(app, menustr, app.str_num_idx, ",)", 0);
						int topArg5 = this.str_num_get(app, menustr, app.str_num_idx, ",)", 0);
						int topArg6 = this.str_num_get(app, menustr, app.str_num_idx, ",)", 0);
						int topArg7 = this.str_num_get(app, menustr, app.str_num_idx, ",)", 0);
						pos = app.str_num_idx - 1;
						// A missing or non-positive eighth number rewinds the reader to just after
						// the seventh, so the text after it is read normally.
						int topArg8 = this.str_num_get(app, menustr, app.str_num_idx, ",)", 0);
						if (topArg8 > 0)
						{
							pos = app.str_num_idx - 1;
						}
						else
						{
							app.str_num_idx = pos + 1;
						}
						if (put_cnt >= 65534 && (app.top_msg_set_flg & 1 << app.top_msg_set_cnt) == 0)
						{
							int msgIdx = this.get_top_msg_idx(app);
							if (msgIdx >= 0)
							{
								app.top_msg_tbl[msgIdx][0] = (short)topArg1;
								app.top_msg_tbl[msgIdx][1] = (short)topArg2;
								// Column 2 holds the row's own index, and columns 6 and 7 both
								// start at the seventh number. The key timers are reset when a row
								// is added.
								app.top_msg_tbl[msgIdx][2] = (short)msgIdx;
								app.top_msg_tbl[msgIdx][3] = (short)topArg4;
								app.top_msg_tbl[msgIdx][4] = (short)topArg5;
								app.top_msg_tbl[msgIdx][5] = (short)topArg6;
								app.top_msg_tbl[msgIdx][6] = (app.top_msg_tbl[msgIdx][7] = (short)topArg7);
								app.top_msg_tbl[msgIdx][8] = (short)topArg8;
								app.top_msg_tbl_cnt++;
								app.top_msg_set_flg |= 1 << app.top_msg_set_cnt;
								app.top_msg_set_cnt++;
								app.key_zero_cnt_time = 0;
								app.not_key_zero_cnt_time = 200;
							}
						}
					}
					break;
				}
				case 'd':
					// %d sets the game phase to 5.
					app.gamPha = 5;
					break;
				case 'O':
				{
					char next = text[pos];
					if (next == '(')
					{
						app.str_num_idx = pos + 1;
						param = this.str_num_get(app, menustr, app.str_num_idx, ",)", 0);
						if (put_cnt != 65534)
						{
							// %O(n) sets font n in draw passes only.
							this.setFont(0, param);
						}
						pos = app.str_num_idx - 1;
					}
					break;
				}
				case 'L':
				{
					char next = text[pos];
					if (next == '(')
					{
						app.str_num_idx = pos + 1;
						param = this.str_num_get(app, menustr, app.str_num_idx, ",)", 0);
						if (put_cnt != 65534)
						{
							// %L(n) stores -n as cur_ofs_x. %C7 uses it to place the item icon.
							app.cur_ofs_x = (short)(param * -1);
						}
						pos = app.str_num_idx - 1;
					}
					break;
				}
				case 'p':
				{
					char next = text[pos];
					if (next == '(')
					{
						// %p(x,y) places the message at x, and y at 480 + screen_ofy + y. It also
						// moves the pen there, but only in passes from 65534 upward.
						app.str_num_idx = pos + 1;
						param = this.str_num_get(app, menustr, app.str_num_idx, ",)", 0);
						int userY = this.str_num_get(app, menustr, app.str_num_idx, ",)", 0);
						if (put_cnt >= 65534)
						{
							app.scr_msg_user_x = param;
							app.scr_msg_user_y = userY;
							x = param;
							y = 480 + screen_ofy + userY;
						}
						pos = app.str_num_idx - 1;
					}
					break;
				}
				case 'o':
				{
					char next = text[pos];
					if (next == '(')
					{
						app.str_num_idx = pos + 1;
						param = this.str_num_get(app, menustr, app.str_num_idx, ",)", 0);
						if (put_cnt >= 65534 && app.scr_voice_req_flg == 0)
						{
							// %o(n) requests voice n with the prefix "evoi", once per
							// scr_voice_req_flg.
							this.voice_req_trans("evoi", param);
							app.scr_voice_req_flg = 1;
						}
						pos = app.str_num_idx - 1;
					}
					break;
				}
				}
				break;
			}
			// Any other character is printable text. It is added to line and counted in drawCount.
			default:
				// The first character after %G fixes x for centering. If the string contains "C7"
				// but there is no item icon, the icon's width is removed from cur_msg_len first.
				if (center != 0 && centerPending)
				{
					center = 0;
					if (menustr.IndexOf("C7") >= 0 && app.item_col_idx2 == -1)
					{
						app.cur_msg_len -= (short)this.getItemIconSize();
					}
					x = 480 - app.cur_msg_len / 2;
					centerPending = false;
				}
				stringBuilder.Append(line);
				stringBuilder.Append(code);
				line = stringBuilder.ToString();
				stringBuilder.Length = 0;
				drawCount++;
				if (strW > 0)
				{
					int lineWidth = this.get_str_width(line) + font_size;
					if (lineWidth >= strW)
					{
						wrapPending = true;
					}
				}
				break;
			}
			// In immediate mode, or during a partial reveal, while not centering, the pending text
			// is drawn at once and x advances by its width.
			if ((put_flg > 0 && center == 0) || (put_cnt < 65534 && center == 0))
			{
				if (put_cnt != 65534 && line.Length > 0)
				{
					// For example, with put_cnt 5 the fifth character is drawn and the loop stops
					// there, so the string is left unfinished. 65535 draws every character.
					if (put_cnt == 65535 || drawCount <= put_cnt)
					{
						this.code_string_draw(app, line, x, y + lineOffset, color, center, style);
						x += this.get_str_width(line);
						line = string.Empty;
						if (put_cnt != 65535 && drawCount == put_cnt)
						{
							break;
						}
					}
					else if (drawCount > put_cnt)
					{
						line = string.Empty;
						break;
					}
				}
			}
		}
		// Whatever is still pending is drawn, as long as this is not the no-draw pass.
		if (put_cnt != 65534 && line.Length > 0)
		{
			this.code_string_draw(app, line, x, y + lineOffset, color, center, style);
		}
		// A command result takes priority. Otherwise -1 means every character was read, and 0
		// means the loop stopped early.
		if (result != 0)
		{
			return result;
		}
		if (pos >= length)
		{
			return -1;
		}
		return 0;
	}
}

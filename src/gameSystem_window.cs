using UnityEngine;
using System;

/// <summary>
/// Windows and gauges shared by every screen: the window frame (window_draw), the question window
/// with its answer buttons (sel_window_draw / sel_window_draw_sub), the message and name windows,
/// the status and volume gauges. They draw through the game's own 2D calls (fillRectRGB,
/// drawString_sub, sys_key_req); the frame art itself is not in the project, so frames are plain
/// filled rectangles with a border.
/// </summary>
public partial class gameSystem
{
	/// <summary>
	/// Window frame at (x, y), wh x ht.
	/// mode: the window kind in the low bits (1 plain window, 4 / 8 / 64 button, 32 header band,
	/// 128 sub box, 512 full dark backdrop) plus state flags: 0x4000 cursor (yellow border),
	/// 0x8000 chosen / unavailable (grey body), 0x80000 decided (the cursor border blinks),
	/// 0x800000 alternate button body, 0x2000000 the selected option of a pair.
	/// type: the frame style of the original art; all styles are drawn the same here.
	/// col: brightness in percent (50 dims a disabled window); alpha: opacity in percent.
	/// The current drawing colour is not changed, so callers may set the text colour first.
	/// </summary>
	private void window_draw(GameLib app, int x, int y, int wh, int ht, int mode = 1, int type = 0, int col = 100, int alpha = 100)
	{
		int body;
		int body_alpha;
		int frame = 0xffffff;
		int frame_w = 2;

		if (wh <= 0 || ht <= 0) {
			return;
		}

		if ((mode & SYS_KEY_BUTTON_OFF) != 0) {
			body = 0x000000;
			body_alpha = 70;
			frame_w = 0;
		} else if ((mode & KEY_DIR_18) != 0) {
			body = 0x102448;
			body_alpha = 90;
		} else if ((mode & 128) != 0) {
			body = 0x1c2c50;
			body_alpha = 90;
		} else if ((mode & (4 | 8 | USER_KEY_BUTTON_MAX)) != 0) {
			body = 0x284a7c;
			body_alpha = 90;
		} else {
			body = 0x101a34;
			body_alpha = 85;
		}
		if ((mode & 0x800000) != 0) {
			body = 0x3a5c8c;
		}
		if ((mode & 0x2000000) != 0) {
			body = 0x4a70b0;
		}
		if ((mode & 0x8000) != 0) {
			body = 0x505050;
		}
		if ((mode & 0x4000) != 0) {
			frame = 0xffff00;
			frame_w = 3;
			// A decided entry blinks: the border turns white every other 4 ticks.
			if ((mode & 0x80000) != 0 && (app.sysTim / 4) % 2 != 0) {
				frame = 0xffffff;
			}
		}

		body = window_rgb_scale(body, col);
		frame = window_rgb_scale(frame, col);
		int a_body = (255 * body_alpha / 100) * alpha / 100;
		int a_frame = 255 * alpha / 100;

		fillRectRGB(x, y, wh, ht, (a_body << 24) | body, 0, 0);
		if (frame_w > 0 && wh > frame_w * 2 && ht > frame_w * 2) {
			int c = (a_frame << 24) | frame;
			fillRectRGB(x, y, wh, frame_w, c, 0, 0);
			fillRectRGB(x, y + ht - frame_w, wh, frame_w, c, 0, 0);
			fillRectRGB(x, y + frame_w, frame_w, ht - frame_w * 2, c, 0, 0);
			fillRectRGB(x + wh - frame_w, y + frame_w, frame_w, ht - frame_w * 2, c, 0, 0);
		}
	}

	/// <summary>Scales each channel of an RGB value by per percent (100 = unchanged).</summary>
	private int window_rgb_scale(int rgb, int per)
	{
		if (per >= 100) {
			return rgb & 0xffffff;
		}
		if (per < 0) {
			per = 0;
		}
		int r = ((rgb >> 16) & 0xff) * per / 100;
		int g = ((rgb >> 8) & 0xff) * per / 100;
		int b = (rgb & 0xff) * per / 100;
		return (r << 16) | (g << 8) | b;
	}

	/// <summary>
	/// Question window with num answer buttons; see sel_window_draw_sub. mode 1 registers the
	/// buttons' touch slots downwards from key (button i gets key - i) instead of upwards.
	/// </summary>
	private void sel_window_draw(GameLib app, int x, int y, string[] str, string[] ans, int num, int sel, int key, int mode = 0)
	{
		sel_window_draw_sub(app, x, y, str, ans, null, num, sel, key, mode, 0, 0, 0, 0);
	}

	/// <summary>
	/// Question window: the lines of str (empty lines keep their place) in a window from x to
	/// 960 - x starting at y, and below them the answers ans[0 .. num-1] as buttons, three to a row.
	/// Button i gets touch slot key + i (mode 1: key - i), so a tap sets bit (key +/- i) in
	/// joyOldOffTrg as the callers test; key below 1 registers no touch area. The shop's questions
	/// pass KEY_DIR_18, but select_shop_item reads their answers on KEY_DIR_20 + i, so that key
	/// registers from KEY_DIR_20. The button of sel is
	/// highlighted while the cursor is shown (sys_save[KEY_DIR_17]) unless csr_mode is negative.
	/// dspend[i] != 0 greys answer i. win_type 2 leaves out the frame (the caller has drawn its own
	/// window around it). Empty answers are skipped but keep their index. opt3 and opt4 are passed
	/// by some callers but change nothing in this drawing.
	/// </summary>
	private void sel_window_draw_sub(GameLib app, int x, int y, string[] str, string[] ans, int[] dspend, int num, int sel, int key, int mode, int csr_mode, int opt3 = 0, int opt4 = 0, int win_type = 0)
	{
		int i;
		int lines = 0;
		int fs = font_size;
		int line_h = fs + 8;
		int btn_w = 260;
		int btn_h = (win_type == 2) ? 48 : 60;
		int gap = 16;
		int cols;
		int rows;
		int msg_h;
		int win_h;
		int save_col = shared_data.now_col;

		if (ans == null) {
			num = 0;
		} else if (num > ans.Length) {
			num = ans.Length;
		}
		if (num < 0) {
			num = 0;
		}
		if (key == KEY_DIR_18) {
			key = KEY_DIR_20;
		}
		if (str != null) {
			for (i = 0; i < str.Length; i++) {
				if (str[i] != null && str[i].Length > 0) {
					lines = i + 1;
				}
			}
		}
		cols = (num < 3) ? num : 3;
		rows = (num + 2) / 3;
		msg_h = (lines > 0) ? (16 + lines * line_h) : 8;
		win_h = msg_h + rows * (btn_h + gap) + 8;

		if (win_type != 2) {
			window_draw(app, x, y, 960 - x * 2, win_h, 1, 0, 100, 100);
		}

		setShadowColor(app, 0);
		__setColor(app, 0xffffff);
		for (i = 0; i < lines; i++) {
			if (str[i] != null && str[i].Length > 0) {
				drawString_sub(app, str[i], 480, y + 12 + i * line_h, 9);
			}
		}

		for (i = 0; i < num; i++) {
			if (ans[i] == null || ans[i].Length == 0) {
				continue;
			}
			int row = i / 3;
			int in_row = (row == rows - 1) ? (num - row * 3) : cols;
			int bx = 480 - (in_row * btn_w + (in_row - 1) * gap) / 2 + (i % 3) * (btn_w + gap);
			int by = y + msg_h + row * (btn_h + gap);
			int flg = 4;
			int txt_col = 0xffffff;
			if (dspend != null && i < dspend.Length && dspend[i] != 0) {
				flg |= 0x8000;
				txt_col = 0xb4b4b4;
			}
			if (i == sel && csr_mode >= 0 && app.sys_save[KEY_DIR_17] != 0) {
				flg |= 0x4000;
				txt_col = 0xffff00;
			}
			window_draw(app, bx, by, btn_w, btn_h, flg, 1, 100, 100);
			__setColor(app, txt_col);
			drawString_sub(app, ans[i], bx + btn_w / 2, by + btn_h / 2 - fs / 2, 9);
			if (key > 0) {
				int k = (mode == 1) ? (key - i) : (key + i);
				if (k > 0) {
					sys_key_req(k, bx, by, btn_w, btn_h, 1, 2);
				}
			}
		}
		__setColor(app, save_col);
	}

	/// <summary>
	/// The message window across the bottom of the screen: 960 x 160 from (x, y). mode other than
	/// 0 is passed on as the window kind.
	/// </summary>
	private void msg_window_draw(GameLib app, int x, int y, int mode)
	{
		window_draw(app, x, y, 960, 160, (mode != 0) ? mode : 1, 0, 100, 100);
	}

	/// <summary>
	/// The speaker's name plate: 356 x 44 from (x, y). The caller draws the name centred at
	/// x + 178, y + 9.
	/// </summary>
	private void name_window_draw(GameLib app, int x, int y)
	{
		window_draw(app, x, y, 356, 44, 1, 0, 100, 100);
	}

	/// <summary>Status gauge of num out of max at (x, y); see stat_gage_draw_sub.</summary>
	private void stat_gage_draw(GameLib app, int num, int max, int x, int y, int mode)
	{
		stat_gage_draw_sub(app, num, max, x, y, mode, 100, 100);
	}

	/// <summary>
	/// Status gauge of num out of max at (x, y): a white frame, a black inside and a bar.
	/// mode 0 is the HP gauge (84 px: green, yellow under half, red under a fifth); mode 2 is the
	/// 0..100 gauge of the battle panel (56 px: orange, yellow when full). alpha is the opacity in
	/// percent and scale the size in percent. A max of 0 or less draws an empty gauge.
	/// </summary>
	private void stat_gage_draw_sub(GameLib app, int num, int max, int x, int y, int mode, int alpha, int scale)
	{
		int w = ((mode == 2) ? 56 : 84) * scale / 100;
		int h = 8 * scale / 100;
		int a = (255 * alpha / 100) << 24;
		int len = 0;
		int rgb;

		if (num < 0) {
			num = 0;
		}
		if (max > 0) {
			if (num > max) {
				num = max;
			}
			len = (int)((long)w * num / max);
			// Any value above zero shows at least 2 pixels.
			if (num > 0 && len < 2) {
				len = 2;
			}
		}
		if (mode == 2) {
			rgb = (max > 0 && num >= max) ? 0xffff00 : 0xff8000;
		} else if (max > 0 && num * 5 < max) {
			rgb = 0xe02020;
		} else if (max > 0 && num * 2 < max) {
			rgb = 0xe0e020;
		} else {
			rgb = 0x20d040;
		}
		fillRectRGB(x - 2, y - 2, w + 4, h + 4, a | 0xffffff, 0, 0);
		fillRectRGB(x - 1, y - 1, w + 2, h + 2, a | 0x000000, 0, 0);
		if (len > 0) {
			fillRectRGB(x, y, len, h, a | rgb, 0, 0);
		}
	}

	/// <summary>
	/// Volume gauge of the options screen: vol out of max as a bar width pixels wide and 16 high at
	/// (x, y), with a marker at the current value.
	/// </summary>
	private void vol_gage_draw(GameLib app, int vol, int max, int x, int y, int width)
	{
		int h = 16;
		int len = 0;
		if (vol < 0) {
			vol = 0;
		}
		if (max > 0) {
			if (vol > max) {
				vol = max;
			}
			len = (width - 4) * vol / max;
		}
		fillRectRGB(x, y, width, h, (0xff << 24) | 0xffffff, 0, 0);
		fillRectRGB(x + 1, y + 1, width - 2, h - 2, (0xff << 24) | 0x000000, 0, 0);
		if (len > 0) {
			fillRectRGB(x + 2, y + 2, len, h - 4, (0xff << 24) | 0x3080ff, 0, 0);
		}
		fillRectRGB(x + 2 + len - 2, y - 4, 4, h + 8, (0xff << 24) | 0xffff00, 0, 0);
	}

	/// <summary>
	/// Width taken off the right of the battle status panel (468 px wide at full size). The panel
	/// is always drawn at full width here, so the offset is 0.
	/// </summary>
	private int btl_stat_window_ofw_get(GameLib app)
	{
		return 0;
	}
}

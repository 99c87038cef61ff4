/*
 * Advances the game's script and message engine by one step for each call to scr_go_sub. While a
 * message is active or a wait is pending, it reads Shift_JIS text with embedded backslash and
 * percent codes from app.scr_data into at most three display lines. In mode 0 it then handles page
 * waits, choice input, the backlog and skip shortcuts, and the gradual reveal of the text.
 * Otherwise it runs the event bytecode at app.scr_idx, executing flag, variable, jump, call, warp,
 * treasure and sound opcodes until one starts a message or ends the run. Both halves share state
 * only through app and the class's fields, and the scr_msg_wait value left by one call picks the
 * branch and wait handler of the next.
 */
using Slb;
using System;
using System.Text;
using UnityEngine;

// gameSystem メッセージを処理する系
public partial class gameSystem
{
	// ● scr_go_sub
	// mode
	//		0 : 本体
	//		1 : 高速
	private int scr_go_sub(GameLib app, int mode)
	{
		// In the message half these single letters are per-pass markers. l stays nonzero until a
		// visible character is added, m is set once a percent code is seen, and v records whether
		// that code's letter was j, Z or R. n and x note that a character was consumed this call,
		// o is raised by a backslash digit code, and a tracks the top-message state. In the script
		// half the same letters are reused for opcode operands.
		int a, b, c, d, e, f, g, h, i, l, m, n;
		int o = 0;
		int p, r;
		// Scratch builder for joining strings; it is emptied with Length = 0 after each use so the
		// next join starts clean.
		StringBuilder t = new StringBuilder();
		string u;
		int v, w;

		int x = 0;
		byte[] y = new byte[16];

		int z;
		int aw, bg, by, cb, ch, cw;
		string cx, cy, dy;

		// h stays 0 only when the bytecode branch runs; every path through the message branch
		// returns 1.
		h = 0;
		// The message branch runs while a message index is set or any wait state is pending. This
		// is how a page that has finished reading still gets its wait handled on later calls.
		if (app.scr_msg_idx != -1 || app.scr_msg_wait != 0)
		{
			// While a map-name phase is showing (and flag 71 is clear), only the effect is
			// advanced and text reading is deferred. A set 0x80 bit on efe_draw_flg means the
			// effect is over, so the flag is dropped.
			if (app.map_name_pha != 0 && app.scr_flg[71] == 0)
			{
				if (app.efe_draw_flg != 0)
				{
					if ((app.efe_draw_flg & 0x80) == 0)
					{
						disp_efe_ctrl(app);
					}
					else
					{
						app.efe_draw_flg = 0;
					}
				}
				return 1;
			}
			// A plain frame delay: each call consumes one tick and nothing else happens until it
			// reaches 0.
			if (app.scr_msg_wait_time > 0)
			{
				app.scr_msg_wait_time--;
				return 1;
			}

			// The outer loop repeats only when a wait of 6 was resolved at its end, so reading
			// continues in the same call without a frame's gap.
			do
			{
				// Per-pass markers start in the "nothing seen yet" state, so a page made only of
				// codes still counts as having no text.
				v = 1;
				l = 1;
				m = 0;
				n = 0;
				a = 0;
				x = 0;

				// One character or code is handled per pass. In mode 1, or at message speed 0 with
				// no wait and no wait count, the loop keeps going until the message index becomes
				// -1 or a wait is set.
				do
				{
					if (app.scr_msg_idx != -1)
					{
						c = app.scr_data[app.scr_msg_idx] & 0xff;

						// A 0xff byte followed by 0xfc or higher ends the message. The position is
						// kept in scr_msg_idx_mem before the index is cleared, so the end point
						// stays known after the index becomes -1.
						if (c == 0xff && (app.scr_data[app.scr_msg_idx + 1] & 0xff) >= 0xfc)
						{
							if (app.old_scr_msg_wait == 0)
							{
								app.scr_msg_wait_mode = 0;
								app.scr_msg_wait = 1;
							}
							app.scr_msg_idx_mem = app.scr_msg_idx;
							app.scr_msg_idx = -1;
						}
						// The end check above may have just cleared the index, so the text is
						// processed only if it is still set and no wait was raised.
						if (app.scr_msg_idx != -1 && app.scr_msg_wait == 0)
						{
							x = 1;
							n = 1;

							// This count is lowered once per character read. The loop condition
							// for speed 0 needs it back at 0, so a \W code holds instant display
							// until it drains.
							if (app.scr_msg_wait_cnt != 0) app.scr_msg_wait_cnt--;
							// A 0 byte is a line break.
							if (c == 0)
							{
								if (app.old_scr_msg_wait == 0)
								{
									// At most three lines (0 to 2) are filled; a break after the
									// third sets wait 1 instead of opening a fourth line.
									if (app.scr_msg_line < 3)
									{
										if (app.scr_msg[app.scr_msg_line] != "" && o == 0)
										{
											app.scr_msg_line++;
										}
										else
										{
											app.scr_msg[app.scr_msg_line] = string.Empty;
											app.a_msg[app.scr_msg_line].Length = 0;
											app.scr_msg_cnt[app.scr_msg_line] = 0;

											if (app.scr_msg_line == 0)
											{
												l = 1;
												m = 0;
												n = 0;
												v = 1;
												app.scr_msg_cnt_max = 0;
											}
										}
									}
									else
									{
										app.scr_msg_wait_mode = 0;
										app.scr_msg_wait = 1;
									}
								}
								app.scr_msg_idx++;
								o = 0;
							}
							else
							{
								u = string.Empty;
								p = 0;

								// r keeps the start of this character so the top-message logic
								// below can rewind and read it again on the next page.
								r = app.scr_msg_idx;
								app.scr_msg_idx++;

								d = app.scr_data[app.scr_msg_idx] & 0xff;

								// Lead bytes 0x80 to 0x9F and 0xE0 to 0xFF start a two-byte
								// Shift_JIS character. It is decoded as a pair, the index moves
								// past the second byte, and it counts as one visible character (p
								// = 1).
								if ((c >= 0x80 && (c < 0xA0 || c >= 0xE0)))
								{
									u = sjis_to_unicode(app.scr_data, app.scr_msg_idx - 1, 2);

									app.scr_msg_idx++;
									l = 0;
									app.msg_null_flg = 0;
									p = 1;

									app.a_msg[app.scr_msg_line].Append(u);
								}
								else if (c == 92)
								{
									// Byte 92 is the ASCII backslash; d, the letter after it,
									// selects the control code. Most codes put nothing into the
									// visible text (u stays empty and p = 0).
									if (d == 'G')
									{
										msg_game_set(app);
										app.scr_msg_wait_mode = 0;
										app.scr_msg_wait = 5;
									}
									else if (d == 'P')
									{
										// Each choice marker adds "%@" to the line buffer and
										// counts one more choice in sel_cnt. It also widens the
										// rnd_line_sta..rnd_line_end span, which marks the lines a
										// later \R may shuffle.
										u = "%@";
										app.scr_msg_idx++;
										app.sel_cnt++;

										if (app.rnd_line_sta > app.scr_msg_line)
										{
											app.rnd_line_sta = app.scr_msg_line;
										}
										if (app.rnd_line_end < app.scr_msg_line)
										{
											app.rnd_line_end = app.scr_msg_line;
										}
									}
									else if (d == 'U')
									{
										// The optional character after \U, from '#' to '9', gives
										// an offset of 0 to 22 that is stored plus one in
										// uin_sindo. With no such character uin_sindo becomes 1.
										// Wait 2 then hands control to the choice-input handler
										// below.
										z = app.scr_data[app.scr_msg_idx + 1] & 0xff;
										app.uin_sindo = 0;
										if (z >= '#' && z <= '9')
										{
											app.uin_sindo = (short)(z - '#');
											app.scr_msg_idx++;
										}
										app.uin_sindo++;
										app.scr_msg_wait_mode = 0;
										app.scr_msg_wait = 2;
										app.scr_msg_idx++;
										//Flash上げる
										app.not_flip_cnt = 1;

										// A pending shop selection wait replaces the flip count of
										// 1.
										if (app.shop_sel_wait != 0)
										{
											app.not_flip_cnt = app.shop_sel_wait;
										}
									}
									else if (d == 'C')
									{
										// Reads one digit after \C as the cancel choice index; the
										// index moves past the letter and the digit.
										app.can_idx = int.Parse(sjis_to_unicode(app.scr_data, app.scr_msg_idx + 1, 1));
										app.scr_msg_idx += 2;
									}
									else if (d == 'Q')
									{
										app.mes_quest_data_draw = 1;
										app.scr_msg_idx++;
									}
									else if (d == 'R')
									{
										g = app.rnd_line_end - app.rnd_line_sta + 1;

										for (f = 0; f < g; f++)
										{
											app.rnd_msg_tmp[f] = app.scr_msg[app.rnd_line_sta + f];
										}

										if (g == 2)
										{
											app.rnd_idx = (int)(srnd(app) & 0x01);
										}
										else
										{
											app.rnd_idx = (int)(srnd(app) & 0x07);
										}

										for (f = 0; f < g; f++)
										{
											app.scr_msg[app.rnd_line_sta + f] = app.rnd_msg_tmp[rnd_sel_tbl[app.rnd_idx][f]];
										}

										app.scr_msg_idx++;
									}
									else if (d == 'T')
									{
										app.kaiwa_sel_flg = 1;
										app.kaiwa_time = 0;
										// Reads three characters after \T as a number and adds a
										// tenth of it per tick, capped at 16. For example, "150"
										// gives 15 and "200" gives 20, clamped to 16. The choice
										// input treats kaiwa_time reaching 270 as a confirm.
										z = int.Parse(sjis_to_unicode(app.scr_data, app.scr_msg_idx + 1, 3));
										app.kaiwa_time_add = (sbyte)(z / 10);

										if (app.kaiwa_time_add > 16)
										{
											app.kaiwa_time_add = 16;
										}

										app.scr_msg_idx += 4;
									}
									else if (d == 'S')
									{
										// Reads one digit as the preset choice index and clears
										// the third value of that choice's uin_posi entry.
										app.sel_idx = (sbyte)int.Parse(sjis_to_unicode(app.scr_data, app.scr_msg_idx + 1, 1));
										app.scr_msg_idx += 2;
										app.uin_posi[app.sel_idx][2] = 0;
									}
									else if (d == 'K' || d == 'N' || d == 'B' || d == 'k')
									{
										// Page-break codes. \N also asks for the next message to
										// start once characters stop moving, and \B keeps the
										// background unchanged when the screen is cleared.
										if (d == 'N')
										{
											app.mov_next_chk = true;
										}
										else if (d == 'B')
										{
											app.bup_not_clr = true;
										}

										app.scr_msg_idx++;
										// In normal mode the page waits for a key (wait 1).
										if (app.top_msg_flg == 0)
										{
											app.scr_msg_wait_mode = 0;
											app.scr_msg_wait = 1;

											// When the page has shown no visible character but did
											// contain a percent code, it goes straight to the
											// page-flush waits instead. 'k' uses wait mode 1, and
											// a last code of j, Z or R (v = 1) picks wait 6, which
											// the end of the outer loop resolves without a frame's
											// gap.
											if (l != 0 && m != 0)
											{
												if (d == 'k')
												{
													app.scr_msg_wait_mode = 1;

													app.scr_msg_wait = 4;
												}
												else
												{
													app.scr_msg_wait_mode = 0;
													app.scr_msg_wait = 4;
												}

												if (v == 1)
												{
													app.scr_msg_wait = 6;
												}
											}
										}
										else
										{
											StringBuilder ad = new StringBuilder();

											// 【CODE】削除。
											del_msg_com(app, app.scr_msg[app.scr_msg_line]);
											del_msg_str(app, ad, app.scr_msg[app.scr_msg_line]);

											app.scr_msg[app.scr_msg_line] = ad.ToString();

											// 連結。
											if (app.scr_msg_line > 0)
											{
												app.scr_msg[app.scr_msg_line - 1] += app.scr_msg[app.scr_msg_line];
												app.scr_msg[app.scr_msg_line] = string.Empty;
												app.scr_msg_line = 0;
											}

											app.top_msg_flg = 2;
											a = 0;
										}
									}
									else if (d == 'W')
									{
										// \W sets a 16-character hold and a key wait together.
										app.scr_msg_wait_cnt = 16;
										app.scr_msg_wait_mode = 0;
										app.scr_msg_wait = 1;

										app.scr_msg_idx++;
									}
									else if (d == 'M')
									{
										// Reads one digit as uin_cnt_max.
										app.uin_cnt_max = (sbyte)int.Parse(sjis_to_unicode(app.scr_data, app.scr_msg_idx + 1, 1));

										app.scr_msg_idx += 2;
									}
									else if (d == 'E' || d == 'F')
									{
										if (d == 'F')
										{
											// \E and \F end the message like the end marker, and
											// \F also asks for three frames without a flip.
											// Position offsets are reset and the index is saved in
											// scr_msg_idx_mem before it is cleared.
											app.not_flip_cnt = 3;
										}
										app.wk_scr_ofs_x = 0;
										app.wk_scr_ofs_y = 0;
										app.wk_scr_ofs_chr = 0;

										app.scr_msg_idx_mem = app.scr_msg_idx;
										app.scr_msg_idx = -1;

										if (app.old_scr_msg_wait == 0)
										{
											app.scr_msg_wait_mode = 0;
											app.scr_msg_wait = 1;
										}
										if (l != 0 && m != 0)
										{
											app.scr_msg_wait_mode = 0;
											app.scr_msg_wait = 4;
										}

										// If no earlier step set a wait, the message closes at
										// once: the background is redrawn and a flip is skipped,
										// with no key wait.
										if (app.scr_msg_wait == 0)
										{
											bup_set(app, 0, 3);
											app.msg_not_clr_cnt = 0;
											app.not_flip_cnt++;
										}
									}
									else if (d >= '#' && d <= '9')
									{
										// A backslash followed by '#' to '9' only sets o, which
										// makes the next line break wipe the current line instead
										// of advancing.
										o = 1;
									}
								}

								else
								{
									// A single-byte character. Any percent code starts with its
									// '%' already in u.
									u = sjis_to_unicode(app.scr_data, app.scr_msg_idx - 1, 1);

									if (c == '%')
									{
										// Percent codes set m. The letter after '%' (ASCII j, Z or
										// R set v; n, T, b, Q, q, W, w and M pick the cases below)
										// decides how the collected code is expanded.
										ch = 0;
										aw = 0;
										bg = 0;
										by = 0;
										cb = 0;
										c = app.scr_data[app.scr_msg_idx] & 0xff;

										m = 1;
										if (c == 106)
										{
											v = 1;
										}
										if (c != 106)
										{
											v = 0;
										}

										if (c == 90 || c == 82)
										{
											v = 1;
										}

										if (c == 110)
										{
											bg = 1;
										}
										else if (c == 84)
										{
											// %T switches to top-message mode; a = 1 marks that
											// the switch happened on this character, so it is not
											// flushed at once.
											app.top_msg_flg = 1;
											a = 1;
										}
										else if (c == 98)
										{
											by = 1;
										}
										else if (c == 81)
										{
											cb = 1;
										}
										else if (c == 113)
										{
											cb = 2;
										}
										else if (c == 87)
										{
											ch = 1;
										}
										else if (c == 119)
										{
											ch = 2;
										}
										else if (c == 77)
										{
											// %M followed by '*' turns off the typing sound. The
											// index is checked against the data length before the
											// byte is read.
											cw = app.scr_msg_idx + 1;

											if (cw >= 0 && cw < app.scr_data.Length && (app.scr_data[cw] & 0xff) == 42)
											{
												isDisableMessageSound = true;
											}
										}
										// Gathers the code's characters into u up to the closing
										// '%', which is consumed but not added. A 0 or 0xff byte
										// stops the scan without being consumed. For example
										// "%n03%" leaves u = "%n03".
										do
										{
											c = app.scr_data[app.scr_msg_idx] & 0xff;
											if (c == 0 || c == 255)
											{
												aw = 1;
												break;
											}
											else if (c == '%')
											{
												aw = 1;
											}
											else
											{
												t.Append(u);
												t.Append(sjis_to_unicode(app.scr_data, app.scr_msg_idx, 1));
												u = t.ToString();
												t.Length = 0;
											}
											app.scr_msg_idx++;
										} while (aw == 0);

										if (bg != 0) // {n 0}
										{
											// %n: u[2] picks the name source and u[3] the length
											// ('A' means 10). Sources 0 to 7 are entries of
											// ply_name_tbl cut to that length, so "%n03" gives the
											// first 3 characters of entry 0. Source 8 shows a
											// number chosen by flags 201, 202, 221 and 222 in that
											// order, and any other source shows an arena group
											// name.
											c = int.Parse(u.Substring(2, 1));
											cx = u.Substring(3, 1);

											if (cx == "A")
											{
												d = 10;
											}
											else
											{
												d = int.Parse(cx);
											}
											if (c < 8)
											{
												if (d > app.ply_name_tbl[c].Length)
												{
													d = app.ply_name_tbl[c].Length;
												}
												u = app.ply_name_tbl[c].Substring(0, d);
											}
											else if (c == 8)
											{
												if (app.scr_flg[201] != 0)
												{
													u = string.Empty + slong_get(app, app.scr_hensu, 1240);
												}
												else if (app.scr_flg[202] != 0)
												{
													u = string.Empty + app.btl_total_dam;
												}
												else if (app.scr_flg[221] != 0)
												{
													u = string.Empty + (app.scr_hensu[925] + 1);
												}
												else if (app.scr_flg[222] != 0)
												{
													u = string.Empty + (app.btl_toppa_klv + 1);
												}
											}
											else
											{
												if (japan)
												{
													// The group index mixes three variables in base 3.
													// For example hensu[269] = 1, hensu[270] = 2 and
													// hensu[20] = 0 give 1*9 + 2*3 + 0 = 15.
													u = tougijyou_emy_grp_name[app.scr_hensu[269] * 3 * 3 + app.scr_hensu[270] * 3 + app.scr_hensu[20]];
												}
												else
												{
													u = e_tougijyou_emy_grp_name[app.scr_hensu[269] * 3 * 3 + app.scr_hensu[270] * 3 + app.scr_hensu[20]];
												}
											}

											p = u.Length;
											app.a_msg[app.scr_msg_line].Append(u);
										}
										else if (by != 0) // {C 0}
										{
											// %b: u[2] selects a slot of code_put_work_str. If the
											// stored text carries a "%C" wrapper, the text between
											// index 3 and the next "%C" is kept and written back,
											// so later uses see the plain text. The character at
											// index 2 of the wrapper is read as a colour number,
											// and a parse failure counts as colour 0.
											d = c = int.Parse(u.Substring(2, 1));

											cy = u = app.code_put_work_str[c];
											p = u.Length;

											if (u.IndexOf("%C") >= 0)
											{
												c = u.IndexOf("%C", 3);
												cy = u.Substring(3, c - 3);
												p = cy.Length;

												app.code_put_work_str[d] = cy;

												try
												{
													c = int.Parse(u.Substring(2, 1));
												}
												catch (Exception)
												{
													c = 0;
												}

												// A colour other than col_idx_tbl[0] during a
												// treasure-box pickup raises tbox_scr_msg_up_flg.
												if (c != col_idx_tbl[0])
												{
													if (isGetItemTbox)
													{
														app.tbox_scr_msg_up_flg = 1;
													}
												}
											}
											// The display builder gets the plain text, while the
											// line buffer records "%w2" and counts 3 characters.
											// The %w case below resolves "%w2" to
											// code_put_work_str[0].
											u = "%w2";

											p = u.Length;
											app.a_msg[app.scr_msg_line].Append(cy);
										}
										else if (cb != 0) // {q 0 x 1}
										{
											try
											{
												// %Q and %q: u[3] chooses scr_flg (0) or scr_hensu
												// (other), u[4] is added to the value, and the
												// characters from index 6 up to the last one form
												// the variable index. For example "%q_02_45_" shows
												// scr_flg[45] + 2. %Q formats it with
												// get_str_large_num and %q as a plain number.
												c = int.Parse(u.Substring(3, 1));
												d = int.Parse(u.Substring(4, 1));
												g = int.Parse(u.Substring(6, u.Length - 6 - 1));

												if (c == 0)
												{
													if (cb == 1)
													{
														u = get_str_large_num(app, app.scr_flg[g] + d, 1);
													}
													else
													{
														u = string.Empty + (app.scr_flg[g] + d);
													}
												} else {

													if (cb == 1) {
														u = get_str_large_num(app, app.scr_hensu[g] + d, 1);
													} else {
														u = string.Empty + (app.scr_hensu[g] + d);
													}
												}

												p = u.Length;
												app.a_msg[app.scr_msg_line].Append(u);
											}
											catch (Exception)
											{
												// Any parse or index error inside the %Q/%q case
												// shows a fixed error marker instead of stopping the
												// script.
												u = "##エラー##";
												p = u.Length;
												app.a_msg[app.scr_msg_line].Append(u);
											}
										}
										else if (ch != 0) // {W 0,C}
										{
											// %W and %w: digits 2 and up are lowered by 2, so '3'
											// and '1' both read slot 1. %W shows code_put_work
											// through NumKeta, and %w shows code_put_work_str.
											c = int.Parse(u.Substring(2, 1));

											if (c >= 2)
											{
												c -= 2;
											}

											if (ch == 1)
											{
												dy = NumKeta(app, app.code_put_work[c], 0);
											}
											else
											{
												dy = app.code_put_work_str[c];
											}
											p = dy.Length;

											app.a_msg[app.scr_msg_line].Append(dy);
										}
									}
									else
									{
										// An ordinary character counts as visible text (l = 0) and
										// as one character of length.
										l = 0;
										app.msg_null_flg = 0;
										p = 1;
										// フォント描画時の文字数カウント用に次の行に入っている文字を次の行表示用にくっつける。
										app.a_msg[app.scr_msg_line].Append(u);
									}

									// In top-message mode the first character after the %T
									// character flushes the page with wait 4 and rewinds the index
									// to r, so this character is read again on the next page. a =
									// 2 keeps it out of the line buffer.
									if (app.top_msg_flg != 0 && a == 0)
									{
										app.top_msg_flg = 0;
										app.scr_msg_wait = 4;
										a = 2;

										app.scr_msg_idx = r;
									}
								}

								// Clearing old_scr_msg_wait after any character lets later end
								// codes set their own key wait again.
								app.old_scr_msg_wait = 0;

								// The raw u, including unexpanded percent codes, is stored in the
								// line buffer, while only p counts toward the visible length. Each
								// counted character adds 6 reveal units, so one character raises
								// scr_msg_cnt_max by 6.
								if (app.top_msg_flg != 2 && a != 2 && app.scr_msg_line < 3)
								{
									t.Append(app.scr_msg[app.scr_msg_line]);
									t.Append(u);
									app.scr_msg[app.scr_msg_line] = t.ToString();
									t.Length = 0;

									app.scr_msg_cnt[app.scr_msg_line] += p;
									app.scr_msg_cnt_max += p * 6;
								}
							}
						}
					}
				}
				while (app.scr_msg_idx != -1 && (mode == 1 || (app.scr_msg_spd == 0 && app.scr_msg_wait == 0 && app.scr_msg_wait_cnt == 0)));

				// A message that ends with an empty first line is closed right away instead of
				// waiting on a blank page. The next message is queued, the lines and background
				// are reset, and one flip is skipped.
				if (x != 0 && app.scr_msg_wait == 1 && app.scr_msg_line == 0 && app.scr_msg[app.scr_msg_line] == "")
				{
					app.wk_scr_ofs_x = 0;
					app.wk_scr_ofs_y = 0;
					app.wk_scr_ofs_chr = 0;

					app.scr_msg_idx_mem = app.scr_msg_idx;
					app.scr_msg_idx = -1;
					app.scr_msg_wait_mode = 0;
					next_msg_set(app, 0);
					scr_msg_clr(app, 1);

					bup_set(app, 0, 3);
					app.msg_not_clr_cnt = 0;

					app.not_flip_cnt++;
				}

				w = 0;
				// Wait 6 is resolved here without a frame's gap. scr_msg_code_set runs first, and
				// when it leaves msg_not_clr_cnt set the lines are cleared and a jump check runs;
				// otherwise the next message is queued. Setting w loops back to keep reading.
				if (app.scr_msg_wait == 6)
				{
					app.msg_not_clr_cnt = 0;
					scr_msg_code_set(app);

					if (app.msg_not_clr_cnt != 0)
					{
						scr_msg_clr(app, 1);
						msg_jmp_chk(app);
					}
					else
					{
						next_msg_set(app, 0);
					}
					app.scr_msg_wait = 0;
					w = 1;
				}
			}
			while (w != 0);

			// The soft-key overrides are kept only during wait 5; in every other state they are
			// reset here and set again below if still needed.
			if (app.scr_msg_wait != 5)
			{
				app.sftKeyChg = 0;
				app.sftKeyChg2 = 0;
			}
			app.cptDrw |= app.msgFlg;
			// While an effect whose low 7 bits are 1, 2 or 3 is running, or system effects are
			// queued past the lock count outside game phase 19, bits 0x208 are cleared from
			// cptDrw. -1 - 0x208 equals ~0x208. This is skipped while a next-message move is
			// pending.
			if ((app.efe_draw_flg & 0x7f) == 2 || (app.efe_draw_flg & 0x7f) == 3 || (app.efe_draw_flg & 0x7f) == 1 || (shared_data.effect_req_cnt > app.tefe_lock_cnt && app.gamPha != 19))
			{
				if (!app.mov_next_flg)
				{
					app.cptDrw &= -1 - 0x208;
				}
			}

			// ● 描画処理
			if (mode == 0)
			{
				// Everything below runs only in mode 0; mode 1 stops after reading the text.
				app.map_rewrite_flg = 1;

				// On world types 4 and 8, with the backlog, menu and long wait all idle, a double
				// touch skips the whole conversation and returns at once. It marks flag 136 as 2,
				// ends the message, and clears the chase context through next_msg_set(app, 1).
				if (app.scr_flg[137] == 0)
				{
					// 【追尾】人型モンスター01（通常）
					// 【追尾】人型モンスター02（大柄）
					if (app.scr_hensu[254] == 4 || app.scr_hensu[254] == 8)
					{
						// バックログ・メニューの状況を確認。
						if (app.rireki_disp_flg == 0 && app.mes_worp_flg == 0 && app.scr_hensu[437] == 0 && app.scr_flg[136] == 0)
						{
							app.sftKeyChg = 3;

							if (double_touch_chk(-1))
							{
								snd_req_sub(app, 0x0a, 1);

								app.scr_flg[136] = 2;
								app.scr_msg_wait_mode = 0;
								app.old_scr_msg_wait = 0;

								app.scr_msg_wait = 1;
								app.scr_msg_idx = -1;

								app.move_act_flg = app.move_chr_cnt = 0;
								next_msg_set(app, 1);

								// 対話中のメッセージ除去。
								for (f = 0; f < 16; f++)
								{
									// Every active top message is retired: its state in column 6
									// is capped at 2, and entries with a positive column 5 get
									// 9999 in column 0 and empty text.
									if (app.top_msg_tbl[f][6] > 2)
									{
										app.top_msg_tbl[f][6] = 2;
									}

									if (app.top_msg_tbl[f][5] > 0)
									{
										app.top_msg_tbl[f][0] = 9999;
										app.top_msg[f] = string.Empty;
									}
								}

								double_touch_init(false);

								return 1;
							}
						}
					}
				}
				// ポップアップウィンドウ　表示非表示
				if (app.scr_flg[177] == 0 && app.scr_flg[136] != 2)
				{
					f = 0;
					// バックログ・メニューの状況を確認。
					if (app.rireki_disp_flg == 0 && app.yad_plate_flg == 0 &&
						app.scr_hensu[438] != 5 && app.scr_hensu[462] == 0 &&
						app.scr_msg_shop_msg_flg == 0 && app.scr_hensu[438] != 8 &&
						app.scr_hensu[438] != 9 && app.scr_hensu[438] != 4 &&
						app.scr_hensu[438] != 10 && app.scr_hensu[438] != 11 && app.scr_hensu[438] != 12)
					{
						// The backlog opens unless a long wait is active in one of the blocking
						// states. Its trigger is bit 512 of joyTrg or the history button.
						if (app.scr_hensu[437] == 0 || (app.scr_hensu[438] != 0 && app.scr_hensu[438] != 2))
						{
							if (isDrawMenuIcon(27))
							{
								app.sftKeyChg2 = 27;
							}
							if (((app.joyTrg & 512L) != 0) ||
								(hp_history_btn_chk(1)))
							{
								snd_req_sub(app, 0x0a, 1);

								app.genFlgKeep = app.genFlg;
								app.itemIdxKeepFlag = true;
								rireki_init(app);

								// While a choice is shown, the choice count is kept in
								// uin_cnt_copy and uin_cnt is zeroed before the backlog takes
								// over. Page waits clear the capture flags instead.
								if (app.scr_msg_wait == 2)
								{
									if (app.uin_cnt > 0)
									{
										app.uin_cnt_copy = app.uin_cnt;
									}
									app.uin_cnt = 0;
								}
								else if (app.scr_msg_wait == 3 || app.scr_msg_wait == 9 || app.scr_msg_wait == 4 || app.scr_msg_wait == 8)
								{
									cptDraw_clr(app, app.bup_not_clr);
								}
								return 1;
							}
						}
					}
				}

				bool ev;
				int ex, ey, hp, ht;
				// Wait 2 is the choice selection that \U set up. It is handled only while uin_cnt
				// is positive, and uin_cnt is zeroed at the end of each call here.
				if (app.scr_msg_wait == 2)
				{
					if (app.uin_cnt > 0)
					{
						ev = false;
						ex = 0;

						// A nonzero scr_msg_sel_wait is a countdown to a deferred confirm; direct
						// input is read only while it is 0.
						if (app.scr_msg_sel_wait == 0)
						{
							// チュートリアルキーでの操作(入力ではない)
							if ((app.mnuFlg & 0x2) != 0)
							{
								// Tutorial mode: the button picks the cancel choice from \C if
								// there is one. Otherwise it picks sel_cnt / 2 - 1 when at least 4
								// markers were counted, for example 6 gives 2, or choice 0.
								ey = SYS_KEY_BUTTON_ON;
								app.sftKeyChg = 3;

								if ((app.joyTrg & ey) != 0)
								{
									if (app.can_idx == -1)
									{
										if (app.sel_cnt >= 4)
										{
											app.sel_idx = (short)(app.sel_cnt / 2 - 1);
										}
										else
										{
											app.sel_idx = 0;
										}
									}
									else
									{
										app.sel_idx = (short)app.can_idx;
									}
									ev = true;
								}
							}
							else if (app.scr_hensu[254] == 9 || app.scr_hensu[254] == 10 || app.scr_hensu[254] == 11 || app.scr_hensu[254] == 17 || app.scr_hensu[254] == 18 || app.scr_hensu[254] == 16 || app.scr_hensu[254] == 22)
							{
								// On these world types the button picks a fixed choice: 9 for type
								// 16 and 3 for the rest.
								hp = SYS_KEY_BUTTON_ON;
								app.sftKeyChg = 3;
								if ((app.joyTrg & hp) != 0)
								{
									if (app.scr_hensu[254] == 16)
									{
										app.sel_idx = 9;
									}
									else
									{
										app.sel_idx = 3;
									}
									ev = true;
								}
							}
							else if (app.scr_hensu[254] == 4 && app.scr_flg[35] != 0)
							{
								app.sftKeyChg = 3;

								if ((app.joyTrg & _KEY_DIR_SOFT1) != 0)
								{
									app.sel_idx = 9;
									ev = true;
								}
							}

							// With none of the 1225 held bits down, a release among the 114688
							// bits picks a choice directly through get_sc_key_idx, and ex = 1
							// marks it as a direct pick.
							if (((app.joyCnt & 1225L) == 0) && !ev)
							{
								// 今フレに押されたキーをチェック。
								if ((app.joyOldOffTrg & 114688L) != 0)
								{
									// 番号を取り出してインデックスに変換。
									f = get_sc_key_idx(app.joyOldOffTrg & 114688L);
									ex = 1;
									app.sel_idx = (short)f;
								}
							}
						}
						else
						{
							// When the countdown ends, ex = 2 marks a deferred confirm, which goes
							// straight to finishing the choice.
							app.scr_msg_sel_wait--;
							if (app.scr_msg_sel_wait == 0)
							{
								ex = 2;
							}
						}

						if (app.scr_msg_sel_wait == 0 && app.scr_msg_draw_chk == 0)
						{
							// For message numbers from 126 up with quest data shown, bit 0x400 of
							// joyTrg is removed unless choice 1 is selected or the sub-quest for
							// the number minus 100 is cleared, so that key cannot confirm.
							ht = app.scr_hensu[249] - 1;

							// クエストウィンドウ開放処理
							// 【♯1006】特性開放システム対応
							if (app.sel_idx != 1 && ht >= 125 && app.mes_quest_data_draw != 0 && (SubQuestClearCheck(app, ht - 100) == false))
							{
								app.joyTrg &= ~(0x0400L);
							}
							if (ev || ex != 0 || (app.joyTrg & _KEY_DIR_SELECT) != 0 || (app.kaiwa_sel_flg != 0 && app.kaiwa_time >= 270))
							{
								// A new confirm by key or direct pick is not finished at once. It
								// plays the sound and starts a countdown: 1 frame for shop
								// messages whose hensu[464] is 0, 1 or 3, and 20 otherwise. The
								// countdown ending then returns here with ex = 2.
								if (ex != 2 && !ev && (app.yad_plate_flg == 0 || app.yad_plate_flg == 1 || app.yad_plate_flg == 2))
								{
									if (!ev)
									{
										snd_req_sub(app, 0x0a, 1);
									}
									else
									{
										snd_req_sub(app, 0x0a, 1);
									}

									app.tap_key_select = false;
									if (ex != 0 || (app.joyTrg & _KEY_DIR_SELECT) != 0)
									{
										//システムショップの強制待ち
										if (app.scr_msg_shop_msg_flg == 1)
										{
											if (app.scr_hensu[464] == 0 || app.scr_hensu[464] == 1 || app.scr_hensu[464] == 3)
											{
												app.scr_msg_sel_wait = 1;
												if ((app.joyTrg & _KEY_DIR_SELECT) != 0)
												{
													app.tap_key_select = true;
												}
											}
											else
											{
												app.scr_msg_sel_wait = 20;
											}
										}
										else
										{
											app.scr_msg_sel_wait = 20;
										}
									}
								}
								else
								{
									if (ev || ex == 1 || (ex == 0 && (app.joyTrg & _KEY_DIR_SELECT) != 0))
									{
										if (!ev)
										{
											snd_req_sub(app, 0x0a, 1);
										}
										else
										{
											snd_req_sub(app, 0x0a, 1);
										}
									}

									// Finishing the choice: a shuffled order is mapped back
									// through the same rnd_sel_tbl row, so sel_idx names the
									// choice's place in the script.
									app.scr_msg_wait_mode = 0;
									app.scr_msg_wait = 0;

									if (!ev && app.rnd_idx != -1)
									{
										app.sel_idx = (short)rnd_sel_tbl[app.rnd_idx][app.sel_idx];
									}

									app.scr_hensu[255] = app.sel_idx;
									// Jumps to the reply message 4000 + sel_idx + (uin_sindo - 1)
									// * 10. For example choice 2 after a plain \U gives 4002, and
									// after \U with offset 1 it gives 4012.
									app.scr_msg_idx = chk_scr_msg(app,
										app.scr_msg_idx,
										4000 + app.sel_idx + (app.uin_sindo - 1) * 10);

									scr_msg_clr(app, 0);

									// Clears the per-message sound, item, balloon and effect
									// request flags so the reply starts with none set.
									app.scr_snd_req_flg = app.scr_bgm_req_flg = 0;
									app.mes_medal_flg = app.mes_gold_flg = app.mes_vib_flg = 0;
									app.mes_fuki_bit = 0;
									app.mes_flg_bit = app.mes_hen_bit = app.mes_befe_bit = app.item_set_flg = app.item_clr_flg = app.top_msg_set_flg = app.tefe_set_flg = 0;
									app.mes_flg_hen_rnd_bit = app.mes_flg_hen_rnd_cnt = 0;
									app.mes_kakin_point_flg = 0;
									app.mes_quest_data_draw = 0;

									app.cptDrw &= -1 - 0x8;

									//プレイヤー自身移動やその他初期化
									if (app.scr_hensu[258] == 0)
									{
										app.map_rewrite_flg = 1;
									}
									bup_set(app, 0, 3);
									app.not_flip_cnt = 3;

									// World type 19 keeps no flip delay, and types 9 and 10 use 4.
									if (app.scr_hensu[254] == 19)
									{
										app.not_flip_cnt = 0;
									}
									//【♯1003】キラー、キラー話者の場合は選択後発話者を固定に
									else if (app.scr_hensu[254] == 9 || app.scr_hensu[254] == 10)
									{
										app.not_flip_cnt = 4;
									}

									// Menu bit 0x40 is turned off and the cursor colour saved in
									// last_cur_col is put back.
									if ((app.mnuFlg & 0x40) != 0)
									{
										app.mnuFlg &= -1 - 0x40;
										app.cptDrw &= -1 - 0x40;
										app.cur_col = app.last_cur_col;
										app.map_rewrite_flg = 1;
									}
								}
							}
							else
							{
								if (app.scr_msg_shop_msg_flg == 1 &&
									(app.scr_hensu[464] == 0 || app.scr_hensu[464] == 1 || app.scr_hensu[464] == 3))
								{
									// Down (0x08) and up (0x01) move the selection cyclically over
									// uin_cnt / 2 entries. For example, with uin_cnt 6 there are 3
									// entries, and moving down from 2 gives (2 + 1) % 3 = 0.
									if ((app.joyCnt & (0x08)) != 0)
									{
										app.sel_idx++;
										app.sel_idx %= (short)(app.uin_cnt / 2);
										snd_req_sub(app, 9, 1);
									}
									else if ((app.joyCnt & (0x01)) != 0)
									{
										app.sel_idx--;
										if (app.sel_idx < 0)
										{
											app.sel_idx += (short)(app.uin_cnt / 2);
										}
										snd_req_sub(app, 9, 1);
									}
								}
								else
								{
									if ((app.joyCnt & (0x08)) != 0)
									{
										app.sel_idx++;
										app.sel_idx %= (short)(app.uin_cnt / 2);
										snd_req_sub(app, 9, 1);
									}
									else if ((app.joyCnt & (0x01)) != 0)
									{
										app.sel_idx--;
										if (app.sel_idx < 0)
										{
											app.sel_idx += (short)(app.uin_cnt / 2);
										}
										snd_req_sub(app, 9, 1);
									}
								}
							}
						}
						// The count is kept for other users before it is zeroed for the next
						// frame.
						app.uin_cnt_copy = app.uin_cnt;
					}
					app.uin_cnt = 0;
				}
				else if (app.scr_msg_wait == 5)
				{
					// Wait 5 only does work in the long-wait mode, which it ends by queuing the
					// next message and resetting the background and all choice state.
					if (app.scr_hensu[437] == 1)
					{ // ウエイト長いモード
						app.scr_hensu[437] = 0;
						next_msg_set(app, 0);
						bup_init(app);
						app.uin_cnt_copy = 0;
						app.uin_sindo = app.sel_idx = app.uin_cnt = app.uin_cnt_max = 0;
						app.map_rewrite_flg = 1;
						app.cptDrw &= -1 - 0x8;
					}
				}
				else if (app.scr_msg_wait == 3 || app.scr_msg_wait == 9)
				{
					// bup_not_clr is read before next_msg_set may run, so the clear below uses the
					// setting of the page that just ended.
					bool bup_chk = app.bup_not_clr;

					// 簡易演出
					if (app.efe_draw_flg != 0)
					{
						if ((app.efe_draw_flg & 0x80) == 0)
						{
							disp_efe_ctrl(app);
						}
						else
						{
							app.efe_draw_flg = 0;
						}
					}
					else if (shared_data.effect_req_cnt > app.tefe_lock_cnt)
					{
						// システム演出
					}
					else
					{
						// A pending fairy return must finish before the next message is queued.
						if (app.fairy_end_flg != 0)
						{
							// ウィスパー回収してる途中で演出中断してると、いずれリトライするのを回避。
							if (app.scr_flg[74] == 0)
							{
								app.fairy_end_flg = 0;
							}
							else if (app.fairy_end_flg == 1)
							{
								// Step 1 moves the fairies three times with the player's speed and
								// aims all three at the player's tile, then moves to step 3.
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
								i = 0;

								// Step 3 finishes once all three fairies reach their targets, or
								// at once when fairy_narabi[0] is negative; flag 74 is then
								// cleared with the state.
								if (app.fairy_narabi[0] >= 0)
								{
									for (f = 0; f < 3; f++)
									{
										if (app.fairy_x[f] == app.fairy_obj_x[f] &&
											app.fairy_y[f] == app.fairy_obj_y[f])
										{
											i++;
										}
									}
								}
								else {
									i = 3;
								}

								if (i >= 3)
								{
									app.scr_flg[74] = 0;
									app.fairy_end_flg = 0;
								}
							}
						}
						else if (app.move_chr_cnt == 0 ||
								   app.scr_msg_wait_mode != 0 ||
								   (app.move_aft_eve != -1 && app.move_chr_cnt == 1) ||
								   app.mov_next_chk)
						{
							// The next message waits until no characters move, or only one moves
							// with an after-move event set, unless the wait mode or \N overrides
							// this. \N is turned into mov_next_flg here for the text handler.
							if (app.mov_next_chk)
							{
								app.mov_next_flg = true;
								app.mov_next_chk = false;
							}

							next_msg_set(app, 0);
						}
					}

					// cptDraw_clr runs every frame of this wait, whether or not a message was
					// queued.
					cptDraw_clr(app, bup_chk);

					shared_data.sys_window_flg |= (ushort)0x1;
				}
				else if (app.scr_msg_wait == 4 || app.scr_msg_wait == 8)
				{ // {L 0 d 0}

					// 改ページ描画
					scr_msg_code_set(app);
					// Wait 4 or 8 flushes the page and moves on to its waiting form: 8 becomes 9,
					// and 4 becomes 3 with its wait mode kept.
					cptDraw_clr(app, app.bup_not_clr);
					app.old_scr_msg_wait = 1;

					// The wait and its mode are copied before scr_msg_clr, so the values from
					// before the clear decide the next state.
					i = app.scr_msg_wait;
					l = app.scr_msg_wait_mode;

					scr_msg_clr(app, 0);

					if (i == 8)
					{
						app.scr_msg_wait = 9;
					}
					else
					{
						app.scr_msg_wait = 3;
						app.scr_msg_wait_mode = l;
					}

					mes_chr_make_chk(app);

					shared_data.sys_window_flg |= (ushort)0x1;
				}
				else
				{
					int holdMs;
					// n = 0 means no character was read this call, so the text is fully loaded
					// and, with no effect running, input can move the page on.
					if (n == 0 && (app.efe_draw_flg == 0 || (app.efe_draw_flg & 0x80) != 0) &&
						(shared_data.effect_req_cnt <= app.tefe_lock_cnt || app.gamPha == 19))
					{
						// Advance when select is held on a normal message, when a \N move has
						// finished, or when an empty message's closing effect has finished and
						// needs no key wait.
						if (app.msg_null_flg == 0 && !app.mov_next_flg && (((app.joyCntPad & _KEY_DIR_SELECT) != 0)
										   || ((app.joyCnt & _KEY_DIR_SELECT) != 0)) ||
						  ((app.mov_next_flg && (app.move_chr_cnt == 0 ||
												   (app.move_aft_eve != -1 && app.move_chr_cnt == 1))) ||
											(app.msg_null_flg == 1 &&
											(app.efe_draw_flg & 0x80) != 0 &&
											app.efe_draw_key_wait == 0)))
						{

							// With no pad input at all, joyCntPadCnt is set to 10.
							if (app.joyCntPad == 0)
							{
								app.joyCntPadCnt = 10;
							}

							if ((app.efe_draw_flg & 0x80) != 0 && app.efe_draw_key_wait == 0)
							{
								app.scr_msg_put_cnt = app.scr_msg_cnt_max;
							}

							app.mov_next_flg = false;

							// The first press completes the reveal and sets a 3-frame input delay;
							// a press on fully shown text stops the sound and queues the next
							// message.
							if (app.scr_msg_draw_chk <= 0)
							{
								if (app.scr_msg_put_cnt < app.scr_msg_cnt_max)
								{
									app.scr_msg_put_cnt = app.scr_msg_cnt_max;
									app.joy_wait = 3;
								}
								else
								{
									snd_stop(app, 1);
									next_msg_set(app, 1);
								}
							}
						}
						else
						{
							//文字送り中の処理
							holdMs = app.scr_msg_put_cnt;

							//スクロールオフ時文字送り
							if (app.not_flip_cnt == 0)
							{
								// The reveal advances by scr_msg_cnt_add per frame only while no
								// flip delay is pending. It is clamped to the maximum, and
								// sys_save[6] = 2 shows all text at once.
								app.scr_msg_put_cnt += app.scr_msg_cnt_add;
							}

							if (app.scr_msg_put_cnt >= app.scr_msg_cnt_max || app.sys_save[6] == 2)
							{
								app.scr_msg_put_cnt = app.scr_msg_cnt_max;
							}

							//文字送りのSE
							if (isPlayMessageSound(holdMs))
							{
								// Time.time is recorded only while text is still appearing;
								// snd_msg_req 0x08 asks for the typing sound.
								if (app.scr_msg_put_cnt != app.scr_msg_cnt_max)
								{
									app.time_f = Time.time;
								}

								snd_msg_req = 0x08;
							}
						}
					}
					else
					{
						//文字送りの処理
						holdMs = app.scr_msg_put_cnt;

						//文字送り
						if (app.not_flip_cnt == 0)
						{
							// The text is still being read, so the reveal keeps running. A pending
							// \N move also advances its effect here.
							app.scr_msg_put_cnt += app.scr_msg_cnt_add;
						}

						//文字送りを早める
						if (app.scr_msg_put_cnt >= app.scr_msg_cnt_max || app.sys_save[6] == 2)
						{
							//表示文字数をmaxに合わせる
							app.scr_msg_put_cnt = app.scr_msg_cnt_max;
						}

						if (app.mov_next_flg && app.efe_draw_flg != 0)
						{
							if ((app.efe_draw_flg & 0x80) == 0)
							{
								disp_efe_ctrl(app);
							}
							else
							{
								app.efe_draw_flg = 0;
							}
						}

						//文字送りのSE
						if (isPlayMessageSound(holdMs))
						{

							if (app.scr_msg_put_cnt != app.scr_msg_cnt_max)
							{
								app.time_f = Time.time;
							}

							snd_msg_req = 0x08;
						}
					}
				}
			}
			h = 1;
		}
		else
		{
			// Bytecode interpreter. Each opcode is read at scr_idx, and its operands follow in
			// slots two index positions wide. Jump targets are absolute index values. The loop
			// runs until an opcode sets scr_msg_idx or sets fin.
			int fin = 0;
			app.uin_sindo = 0;
			if (app.scr_msg_idx == -1)
			{
				if (app.scr_msg_shop_msg_flg != 0)
				{
					app.scr_msg_shop_msg_flg = 0;
				}
			}
			do
			{
				// scr_idx is moved past the opcode before the operands are read. Opcodes that must
				// repeat next frame step back one place to it. Unknown opcodes are skipped one
				// position at a time.
				a = get_scr_code(app, app.scr_idx++, 0);
				switch (a)
				{
					case 23:
						o = get_scr_code(app, app.scr_idx, 1);
						p = get_scr_code(app, app.scr_idx + 2, 1);
						// Opcode 23 sets a flag. Values 230 to 399 are event flags, which are set
						// to a nonzero value only if flg_eve_sys_set_chk(o - 230) allows it.
						// Writes to flags 222 and 65 also go through scr_flg_set.
						if ((p == 0 || (o < 230 || o >= 400)) || flg_eve_sys_set_chk(app, o - 230))
						{
							app.scr_flg[o] = (sbyte)p;
							if (o == 222 || o == 65)
							{
								scr_flg_set(app, o, p);
							}
						}

						// Writing flag 1 also turns the event character one step lower in facing,
						// wrapping 0 to 3.
						if (o == 1)
						{
							app.gchr_muki[app.eve_chr_num]--;
							if (app.gchr_muki[app.eve_chr_num] < 0)
							{
								app.gchr_muki[app.eve_chr_num] = 3;
							}
						}
						else if (o == 222 && p == 1 && app.scr_flg[23] == 1)
						{
							// Setting flags 222, 58 or 65 to 1 while flag 23 is 1, 2 or 5 stores
							// the player's facing and places ride 0, 1 or 2 at the player.
							app.scr_flg[25] = app.gchr_muki[app.plyIdx];
							world_ride_pos_set(app, 0, 2, app.gchr_muki[app.plyIdx]);
						}
						else if (o == 58 && p == 1 && app.scr_flg[23] == 2)
						{
							app.scr_flg[26] = app.gchr_muki[app.plyIdx];
							world_ride_pos_set(app, 1, 2, app.gchr_muki[app.plyIdx]);
						}
						else if (o == 65 && p == 1 && app.scr_flg[23] == 5)
						{
							app.scr_flg[17] = app.gchr_muki[app.plyIdx];
							world_ride_pos_set(app, 2, 2, app.gchr_muki[app.plyIdx]);
						}
						else if (o == 23 && p == 2)
						{
							// Setting flag 23 to 2 on an enclosure hit starts the airship offset
							// at 0 with a step of 15.
							if (kakoi_hit_chk(app, 2) > 0)
							{
								app.air_ship_ofy = 0;
								app.air_ship_addy = 15;
							}
						}
						app.scr_idx += 4;

						//22値が変わってもchrMakをメイクしちゃいけない
						if (o != 22)
						{
							app.chrMakChk = true;
						}
						break;
					case 24:
						o = get_scr_code(app, app.scr_idx, 3);
						p = get_scr_code(app, app.scr_idx + 2, 1);

						// Opcode 24 sets a variable. Targets 4080 and 4081 are a trophy number and
						// a trophy set and are not stored (o = -1). Variable 263 takes 2
						// unchanged, a random value from 0 to hensu[459] for 3, 30000 plus
						// makParDat[0] for 14, and 0 for anything else.
						if (o == 4080)
						{
							code_trophy_num = p;
							o = -1;
						}
						else if (o == 4081)
						{
							scr_trophy_set(app, code_trophy_num, p);
							o = -1;
						}
						else if (o == 263)
						{
							if (p == 2)
							{
							}
							else if (p == 3)
							{
								p = (int)(srnd(app) % (app.scr_hensu[459] + 1));
							}
							//キャラネームまで含めて
							else if (p == 14)
							{
								p = 30000 + app.makParDat[0];
							}
							else
							{
								p = 0;
							}
						}

						if (o >= 0)
						{
							app.scr_hensu[o] = (short)p;
						}

						// Writing 439 runs the event checks: 0 sets 436 to 9999, runs the check
						// with it and sets the map's event flag 230 + map_msg_eve if allowed; 1
						// runs the full check; and 2 reruns the check with the current 436.
						if (o == 439)
						{
							if (p == 0)
							{
								n = 9999;
								app.scr_hensu[436] = (short)n;
								eve_msg_go_chk_sub(app, (short)n);
								if (n == 9999)
								{
									m = 230 + app.map_msg_eve;
									if (m < 7000 && flg_eve_sys_set_chk(app, m - 230))
									{
										app.scr_flg[m] = 1;
									}
								}
							}
							else if (p == 1)
							{
								eve_msg_go_chk(app);
							}
							else if (p == 2)
							{
								eve_msg_go_chk_sub(app, app.scr_hensu[436]);
							}
						}
						else if (o == 436 && p == 9998)
						{ // 掲示板読み取り
							// Writing 9998 to 436 replaces it with the chk_event result for
							// hensu[1251].
							app.scr_hensu[436] = chk_event(app, 0, app.scr_hensu[1251]);
						}
						else if (o == 462)
						{
							shop_menu_make(app, app.scr_hensu[462], app.makParDat[0]);
						}
						app.scr_idx += 4;
						app.chrMakChk = true;
						break;
					case 25:
						o = get_scr_code(app, app.scr_idx, 1);
						p = get_scr_code(app, app.scr_idx + 2, 1);
						n = get_scr_code(app, app.scr_idx + 4, 2);

						// Opcode 25 jumps if a flag equals a value, otherwise it skips the
						// 6-position operand block. Opcode 26 jumps when chk_hensu accepts a
						// variable, a value and an operator.
						if (app.scr_flg[o] == p)
						{
							app.scr_idx = n;
						}
						else
						{
							app.scr_idx += 6;
						}
						break;
					case 26:
						o = get_scr_code(app, app.scr_idx, 1);
						p = get_scr_code(app, app.scr_idx + 2, 3);
						n = get_scr_code(app, app.scr_idx + 4, 1);
						m = get_scr_code(app, app.scr_idx + 6, 2);

						if (chk_hensu(app, p, n, o) != 0)
						{
							app.scr_idx = m;
						}
						else
						{
							app.scr_idx += 8;
						}
						break;
					case 27:
					case 28:
						// Opcodes 27 and 28 copy a flag (27) or a variable (28) into work slot o.
						o = get_scr_code(app, app.scr_idx, 2);
						if (a == 27)
						{
							p = get_scr_code(app, app.scr_idx + 2, 1);
							p = app.scr_flg[p];
						}
						else {
							p = get_scr_code(app, app.scr_idx + 2, 3);
							p = app.scr_hensu[p];
						}
						set_scr_work(app, o, p);
						app.scr_idx += 4;
						break;
					case 22:
					case 37:
						app.joy_wait = 3;
						// Opcodes 22 and 37 start a message by id. A wide value left in scr_work32
						// by opcode 38 overrides the second operand once and is then cleared.
						o = get_scr_code(app, app.scr_idx, (a == 22) ? 1 : 2);

						// アルファベットモードではページ移行の為相対ジャンプ。
						if (app.scr_work32 != 0)
						{
							p = (int)app.scr_work32;
							app.scr_work32 = 0;
						}
						else
						{
							p = get_scr_code(app, app.scr_idx + 2, 1);
						}

						// A result of -1 starts nothing, so the loop runs on; any other result
						// ends it at the loop test.
						app.scr_msg_idx = chk_scr_msg(app, o, p);

						if (app.scr_msg_idx != -1)
						{
							scr_msg_clr(app, 0);
						}
						app.scr_idx += 4;
						break;
					case 21:
					case 32: // SetWork2
						// Opcodes 21 and 32 store a constant in work slot o; the constant is read
						// with mode 2 for 21 and mode 1 for 32.
						p = get_scr_code(app, app.scr_idx + 2, (a == 21) ? 2 : 1);
						o = get_scr_code(app, app.scr_idx, 2);
						set_scr_work(app, o, p);
						app.scr_idx += 4;
						break;
					case 9:
						o = get_scr_code(app, app.scr_idx, 1);
						p = get_scr_code(app, app.scr_idx + 2, 1);
						// Opcodes 9 to 14 compare two operands (==, !=, <, >, <=, >=) and jump to
						// the third on success, otherwise they skip the 6-position block.
						if (o == p)
						{
							app.scr_idx = get_scr_code(app, app.scr_idx + 4, 2);
						}
						else
						{
							app.scr_idx += 6;
						}
						break;
					case 10:
						o = get_scr_code(app, app.scr_idx, 1);
						p = get_scr_code(app, app.scr_idx + 2, 1);
						if (o != p)
						{
							app.scr_idx = get_scr_code(app, app.scr_idx + 4, 2);
						}
						else {
							app.scr_idx += 6;
						}
						break;
					case 11:
						o = get_scr_code(app, app.scr_idx, 1);
						p = get_scr_code(app, app.scr_idx + 2, 1);
						if (o < p)
						{
							app.scr_idx = get_scr_code(app, app.scr_idx + 4, 2);
						}
						else
						{
							app.scr_idx += 6;
						}
						break;
					case 12:
						o = get_scr_code(app, app.scr_idx, 1);
						p = get_scr_code(app, app.scr_idx + 2, 1);
						if (o > p)
						{
							app.scr_idx = get_scr_code(app, app.scr_idx + 4, 2);
						}
						else
						{
							app.scr_idx += 6;
						}
						break;
					case 13:
						o = get_scr_code(app, app.scr_idx, 1);
						p = get_scr_code(app, app.scr_idx + 2, 1);
						if (o <= p)
						{
							app.scr_idx = get_scr_code(app, app.scr_idx + 4, 2);
						}
						else {
							app.scr_idx += 6;
						}
						break;
					case 14:
						o = get_scr_code(app, app.scr_idx, 1);
						p = get_scr_code(app, app.scr_idx + 2, 1);
						if (o >= p)
						{
							app.scr_idx = get_scr_code(app, app.scr_idx + 4, 2);
						}
						else
						{
							app.scr_idx += 6;
						}
						break;
					case 15:
					case 16:
					case 17:
					case 18:
					case 19:
						// Opcodes 15 to 19 read the first slot twice: as a value (o) and as the
						// destination (n). The result of +, -, *, / or % with p is written back
						// there. Division or remainder by 0 gives 0 instead of failing.
						o = get_scr_code(app, app.scr_idx, 1);
						n = get_scr_code(app, app.scr_idx, 2);
						p = get_scr_code(app, app.scr_idx + 2, 1);

						switch (a)
						{
							case 15:
								o += p;
								break;
							case 16:
								o -= p;
								break;
							case 17:
								o *= p;
								break;
							case 18:
								if (p == 0) {
									o = 0;
								} else {
									o /= p;
								}
								break;
							case 19:
								if (p == 0) {
									o = 0;
								} else {
									o %= p;
								}
								break;
						}
						set_scr_work(app, n, o);
						app.scr_idx += 4;
						break;
					case 255:
						app.scr_idx += 2;
						break;
					case 0:
						// Opcode 0 ends the run. A character rebuild that an earlier flag or
						// variable write asked for is done now, if scr_action_chk finds an entry
						// for hensu[252].
						if (app.chrMakChk && app.scr_hensu[252] != 0)
						{
							if (scr_action_chk(app, app.scr_hensu[252], tbl_make_base[0], tbl_make_makFlg[0]) >= 0)
							{
								char_make_ctrl(app);
							}
							app.chrMakChk = false;
						}
						fin = 1;
						break;
					case 4:
						// Opcode 4 jumps through a table: the selector is read at address n and
						// the target from entry o + m * 2. For example, a selector of 3 reads the
						// target at o + 6.
						o = get_scr_code(app, app.scr_idx, 2);
						n = get_scr_code(app, app.scr_idx + 2, 2);
						m = get_scr_code(app, n, 1);
						o += m * 2;

						app.scr_idx = get_scr_code(app, o, 2);
						break;
					case 1:
						app.scr_idx = get_scr_code(app, app.scr_idx, 2);
						break;
					case 35:
						// Opcode 35 is a table call like opcode 4 that also pushes the return
						// point past its operands. The return stack holds 7 entries, and at 7 the
						// call is not made.
						if (app.ret_cnt < 7)
						{
							o = get_scr_code(app, app.scr_idx, 2);
							n = get_scr_code(app, app.scr_idx + 2, 2);
							m = get_scr_code(app, n, 1);

							o += m * 2;
							app.ret_idx[app.ret_cnt++] = app.scr_idx + 4;

							app.scr_idx = get_scr_code(app, o, 2);
						}
						break;
					case 29:
					case 30:
						if (app.ret_cnt < 7)
						{
							// Opcodes 29 and 30 call the address in their operand (read with mode
							// 2 for 29 and 1 for 30) and push the position after it. Opcode 31
							// pops.
							app.ret_idx[app.ret_cnt++] = app.scr_idx + 2;
							app.scr_idx = get_scr_code(app, app.scr_idx, 2-(a-29));
						}
						break;
					case 31:
						if (app.ret_cnt > 0)
						{
							app.scr_idx = app.ret_idx[--app.ret_cnt];
						}
						break;
					case 2:
						app.joy_wait = 3;
						// Opcode 2 starts a message at an absolute data index and sets a 3-frame
						// input delay.
						app.scr_msg_idx = get_scr_code(app, app.scr_idx, 2);
						app.scr_idx += 2;

						scr_msg_clr(app, 0);
						break;
					case 3:
						// Opcode 3 writes its first operand, with 0 turned into 1, into work slot
						// e when e is not negative.
						c = get_scr_code(app, app.scr_idx, 1);
						if (c == 0)
						{
							c = 1;
						}
						e = get_scr_code(app, app.scr_idx + 2, 2);
						if (e >= 0)
						{
							set_scr_work(app, e, c);
						}
						app.scr_idx += 4;
						break;
					case 6:
					case 7:
					case 8:
						o = get_scr_code(app, app.scr_idx, 2);
						app.scr_idx += 2;
						// Opcodes 6, 7 and 8 look up entry o in table a - 6. A hit returns b, and
						// b + 1 is where its data begins.
						i = tbl_make_base[a - 6];
						b = scr_action_chk(app, o, i, tbl_make_makFlg[a - 6]);
						if (b >= 0)
						{
							b++;
							if (a == 6) // キャラ
							{
								char_make_ctrl(app);
							}
							else if (a == 7) // ワールドタイプ
							{
								// World types 4 and 8 rebuild the characters and end the run,
								// unless the player has gchr_flg set.
								app.scr_hensu[254] = (short)get_byte_code(app, b);

								//【♯5002】地形流しの特性を持っている場合はスルー
								//【♯5003】トフリのビーストフォームも対象外
								if (app.gchr_flg[app.plyIdx] == 0)
								{
									if (app.scr_hensu[254] == 4 || app.scr_hensu[254] == 8)
									{
										char_make_ctrl(app);
										fin = 1;
									}
								}
							}
							else if (a == 8) // 移動ルート
							{
								app.scr_msg_idx = get_scr_code(app, b, 2);
							}
						}
						break;
					case 33:
						// Opcode 33 warps. With the player at 0 HP only the reset runs. Otherwise
						// operand 0x63 picks warp mode 3 and anything else mode 4, and makParCnt
						// decides the target.
						worp_chr_clr(app);
						GSYS.route_ctrl_init(1);
						zoom_tx = zoom_ty = -1;

						if (app.gchr_hp[app.plyIdx] == 0)
						{
							break;
						}
						else
						{
							// ワープ時キャラ位置
							// 画面描画クリア
							efe_wait_set(app, 1);

							o = get_scr_code(app, app.scr_idx, 1);
							app.worpPosX = -1;

							if (o == 0x63)
							{
								app.worpFlg = 3;
							}
							else {
								app.worpFlg = 4;
							}

							// One parameter is a map number (0xc0 to 0xc4 use hensu[257] = 3
							// instead). More than three give x, y, facing and map, exactly three
							// warp at once within the map, and none use the current map pair.
							if (app.makParCnt == 1)
							{
								switch (app.makParDat[0])
								{
									case 0xc0:
									case 0xc1:
									case 0xc2:
									case 0xc3:
									case 0xc4:
										app.scr_hensu[257] = 3;
										break;
									default:
										app.worpMap = app.makParDat[0];
										app.scr_hensu[257] = 6;
										break;
								}
							}
							else if (app.makParCnt > 3)
							{
								// キャラ位置情報
								app.worpPosX = app.makParDat[0];
								app.worpPosY = app.makParDat[1];
								app.worpMuki = (sbyte)app.makParDat[2];
								app.worpMap = app.makParDat[3];
								app.scr_hensu[257] = 6;
								snd_req_sub(app, 0x0f, 1);
							}
							else if (app.makParCnt == 3)
							{
								chara_worp(app, (short)app.makParDat[0], (short)app.makParDat[1],
									 (sbyte)app.makParDat[2]);

								// 位置微調整フラグ持ち上げ。
								if (app.scr_tobi_flg != 0)
								{
									app.scr_tobi_flg = 2;
								}
								snd_req_sub(app, 0x0f, 1);
							}
							else if (app.makParCnt == 0)
							{
								// The map number packs hensu[460] into the upper bits. For example
								// 460 = 2 and 461 = 1 give 2 * 4 + 1 = 9.
								app.worpMap = (app.scr_hensu[460] << 2) + app.scr_hensu[461];
								app.scr_hensu[257] = 6;
							}
							app.scr_idx += 2;
						}
						break;
					case 34:
						o = get_scr_code(app, app.scr_idx, 2);
						// Opcode 34 waits on a character move: while chr_mov_ctrl is false the
						// index steps back to the opcode and the run ends, so the opcode is tried
						// again on the next call.
						if (chr_mov_ctrl(app, o))
						{
							app.scr_idx += 2;
						}
						else
						{
							app.scr_idx--;
							fin = 1;
						}
						break;
					case 36:
						o = get_scr_code(app, app.scr_idx, 1);
						p = get_scr_code(app, app.scr_idx + 2, 1);
						app.item_chk_cnt = get_scr_code(app, app.scr_idx + 4, 1);

						// Opcode 36 stores the item check result in flag 1 unless the item is
						// 0xffff, and always sets the count used by the check.
						if (o != 0xffff)
						{
							app.scr_flg[1] = (sbyte)item_chk(app, o, p);
						}
						app.scr_idx += 6;
						break;
					case 38:
						{
							o = get_scr_code(app, app.scr_idx, 1);

							// Opcode 38 with the 6666 marker stores 20000 + high byte * 1000 + low
							// byte of hensu[449]. For example 0x0203 gives 22003.
							if (o == 6666)
							{
								o = get_scr_code(app, app.scr_idx, 2);
								p = 20000 + ((app.scr_hensu[449] >> 8) & 0xff) * 1000 + (app.scr_hensu[449] & 0xff);

								set_scr_work(app, o, p);
								app.scr_idx += 2;
								break;
							}

							o = get_scr_code(app, app.scr_idx, 2);
							p = app.scr_hensu[261];

							// 【♯2038】1.2.22 データバグ処理。
							if (p == 200)
							{
								p = 0;
							}

							int k = 1;

							// With four or more parameters, flag makParDat[2] must be 0 when
							// makParDat[3] is 0, and 1, 2 or 4 otherwise; any other value gives
							// 8888.
							if (app.makParCnt >= 4)
							{
								if (app.makParDat[3] == 0)
								{
									if (app.scr_flg[app.makParDat[2]] != 0)
									{
										k = 0;
									}
								}
								else if (app.scr_flg[app.makParDat[2]] != 1 && app.scr_flg[app.makParDat[2]] != 2
									&& app.scr_flg[app.makParDat[2]] != 4)
								{
									k = 0;
								}
							}

							if (k != 0) {
								if (app.makParCnt >= 3)
								{
									// Three parameters pack as 30000 + a * 10000 + b * 100 + c %
									// 100. For example (1, 2, 345) gives 40245. Fewer parameters
									// use b % 1000 plus a * 1000.
									p = app.makParDat[2] % 100;
									p += 30000 + app.makParDat[0] * 10000 + app.makParDat[1] * 100;
								}
								else
								{
									if (app.makParCnt >= 2)
									{
										p = app.makParDat[1];
									}
									p %= 1000;
									if (app.makParCnt >= 1)
									{
										p += app.makParDat[0] * 1000;
									}
								}
							}
							else
							{
								p = 8888;
							}

							app.scr_work32 = 0;

							// Values above 0xFFFF (for example a first parameter of 4, which gives
							// at least 70000) go into scr_work32 for the next 22/37 opcode.
							// Smaller ones go into work slot o.
							if (p > 0xFFFF) {
								app.scr_work32 = p;
							} else {
								set_scr_work(app, o, p);
							}
							app.scr_idx += 2;
						}
						break;
					case 39:
						{
							o = get_scr_code(app, app.scr_idx, 2);
							int q = 0;
							int s;
							int k;
							int money = 0;
							int coin = 0;
							int maidCoin = 0;
							int gold = 0;
							// Opcode 39 opens treasure row makParDat[0]. Rows are 14 values long:
							// entry 3 is the contents id, entry 4 the amount, and entry 5 a
							// multiplier or the start of the weapon parameters. Flag 3 at 99 (q =
							// 1) marks a check that leaves the totals unchanged.
							p = app.makParDat[0] * 14;
							short tbat = tbox_data[p + 3];
							r = tbat;
							n = tbat;
							s = tbox_data[p + 4];
							app.scr_tbox_msg_flg = 1;

							if (app.scr_flg[3] == 99)
							{
								q = 1;
							}

							// Ids 3000, 4000 and 4001 and anything past the item table pick money,
							// coins, the separate coin kind and gold.
							if (r == 3000)
							{ // お金
								money = 1;
							}
							else if (r == 4000)
							{ // 黄コイン
								coin = 1;
							}
							else if (r == 4001)
							{ // メイドコイン
								maidCoin = 1;
							}
							else if (item_dat_tbl.Length <= r)
							{ // 黄金
								gold = 1;
							}
							if (money != 0)
							{
								//取ったーーーーーー！
								if (q == 0)
								{
								}
								else {
									app.scr_flg[2] = 1;
								}

								app.item_col_idx2 = -1;
								app.item_col_idx = 10;
								app.code_put_work_str[0] = "";
								app.code_put_work[0] = s;
								p = 10;
								n = 0xffff;
							}
							else if (coin != 0)
							{
								// 高貨幣
								m = sint_get(app, app.scr_hensu, 416);

								// Coins add amount * multiplier (when nonzero) to the total in
								// 416, capped at 99999. In check mode flag 2 becomes 2 when the
								// sum would exceed it, and an amount of 0 gives flag 2 = 3 and an
								// empty name.
								if (tbox_data[p + 5] != 0)
								{
									s *= tbox_data[p + 5];
								}
								m += s;

								if (q == 0)
								{
									if (m > 99999)
									{
										m = 99999;
									}
									sint_set(app, app.scr_hensu, 416, m);
									app.scr_flg[2] = 1;
								}
								else
								{
									app.scr_flg[2] = 1;
									if (m > 99999)
									{
										app.scr_flg[2] = 2;
									}
								}

								app.item_col_idx2 = -1;
								app.item_col_idx = 14;
								if (s == 0)
								{
									app.scr_flg[2] = 3;
									app.code_put_work_str[0] = "";
								}
								else
								{
									if (japan)
									{
										app.code_put_work_str[0] = string.Format("ジジョコイン {0} 枚", s);
									}
									else
									{
										app.code_put_work_str[0] = string.Format("Maid Coin x{0}", s);
									}
								}
								app.code_put_work[0] = 1;
								p = 6;
								n = 0xffff;
							}
							else if (gold != 0)
							{ // 黄金
								m = sint_get(app, app.scr_hensu, 469);
								if (tbox_data[p + 5] != 0)
								{
									s *= tbox_data[p + 5];
								}

								m += s;
								if (q == 0)
								{
									if (m > 99999999)
									{
										m = 99999999;
									}
									sint_set(app, app.scr_hensu, 469, m);
									app.scr_flg[2] = 1;
								}
								else
								{
									app.scr_flg[2] = 1;
									if (m > 99999999)
									{
										app.scr_flg[2] = 2;
									}
								}

								app.item_col_idx2 = -1;
								app.item_col_idx = 14;
								if (s == 0)
								{
									app.scr_flg[2] = 3;
									app.code_put_work_str[0] = "";
								}
								else
								{
									if (japan)
									{
										app.code_put_work_str[0] = string.Format("{0} GOLD", s);
									}
									else
									{
										app.code_put_work_str[0] = string
												.Format("{0} gold", s);
									}
								}
								app.code_put_work[0] = 1;
								p = 5;
								n = 0xffff;
							}
							else if (maidCoin != 0)
							{
								// メイドコイン (銀)
								app.scr_flg[2] = 2;

								// This kind keeps only the amount in 478. It stores multiplier - 1
								// (or 0) in work slot o, skips the box message and uses q = 2, so
								// the box still opens but slot o is not overwritten below.
								app.scr_hensu[478] = (short)s;

								app.scr_tbox_msg_flg = 0;
								q = 2;

								if (tbox_data[p + 5] != 0) {
									set_scr_work(app, o, tbox_data[p + 5] - 1);
								} else {
									set_scr_work(app, o, 0);
								}

								app.item_col_idx2 = -1;
								app.item_col_idx = 10;

								app.code_put_work_str[0] = "";
								app.code_put_work[0] = s;
								p = 11;
							}
							else if (item_dat_tbl[r][0] == 1)
							{ //武器！

								e = 0;
								k = 0;
								// Weapons copy the low bytes of nine row entries into parameters 1
								// to 9, with slot 0 marking any nonzero one. More than two nonzero
								// values raise the colour tier to k / 2; for example 5 gives tier
								// 2.
								for (f = 0; f < app.tbox_wep_param.Length; f++)
								{
									app.tbox_wep_param[f] = 0;
								}

								for (f = 0; f < 9; f++)
								{
									app.tbox_wep_param[f + 1] = (short)(tbox_data[p + 5 + f] & 0xff);
									if (app.tbox_wep_param[f + 1] != 0)
									{
										app.tbox_wep_param[0] = 1;
										k++;
									}
								}
								if (k > 2)
								{
									e = k / 2;
								}

								app.item_col_idx2 = item_icon_ptn_get(app, r);

								app.item_col_idx = col_idx_tbl[e];

								item_chk(app, n, 2);
								app.code_put_work_str[0] = get_wep_name_code(app, n, app.tbox_wep_param[1], e, 1);

								app.code_put_work[0] = s;

								p = 1;
							}
							else { //アイテム！
								// Items use their group for the colour and as the kind stored in
								// flag 3, and the amount becomes the item check count.
								app.item_col_idx2 = item_icon_ptn_get(app, r);
								app.item_col_idx = 10 + get_item_group(app, r);
								app.item_chk_cnt = s;

								//単数系だけの処理
								item_chk(app, n, 3);

								if (japan) {
									app.code_put_work_str[0] = item_nam_tbl[n];
								}
								else {
									app.code_put_work_str[0] = e_item_nam_tbl[n];
								}

								app.code_put_work[0] = s;
								p = get_item_group(app, r);
							}
							checkDisableMessageSound();
							checkGetItemTbox();
							// The amount and the kind code (p) are stored for the message text;
							// 10, 6, 5 and 11 are the currency kinds and 1 a weapon.
							app.scr_hensu[479] = (short)app.code_put_work[0];
							app.scr_flg[3] = (sbyte)p;

							// A real opening plays sound 11, or sound 0x0a for an empty coin box
							// or the separate coin kind. The box is marked opened only if its
							// offset from tboxIdx is under 18 and within the map's item count.
							if (q == 0 || q == 2)
							{
								if (app.scr_flg[2] != 3 && p != 11)
								{
									snd_req_sub(app, 11, 3);
								}
								else
								{
									snd_req_sub(app, 0x0a, 1);
								}

								i = app.eve_chr_num;
								f = i - app.tboxIdx;

								g = get_map_item_cnt(app, app.scr_hensu[460], app.scr_hensu[461]);

								if (f < 18 && g > 0 && (i - app.tboxIdx) < g)
								{
									tbox_open(app, app.scr_hensu[460], f);
									Update_Counter(app, 1267, 1);

									tbx_open_set(app, i);
									mini_map_point_set(app, app.gchr_x[i], app.gchr_y[i],
											  app.gchr_atr_size_x[i], app.gchr_atr_size_y[i], -1);
								}
							}

							// In normal opening the item id goes to work slot o; currencies give
							// 0xffff there.
							if (q == 0)
							{
								p = n;
								set_scr_work(app, o, p);
							}

							app.scr_idx += 2;
						}
						break;
					case 40:
						o = get_scr_code(app, app.scr_idx, 2);

						// Opcode 40 stores entry n + selector * 2 in slot o, where the selector is
						// read at address m.
						n = get_scr_code(app, app.scr_idx + 2, 2);
						m = get_scr_code(app, app.scr_idx + 4, 2);
						p = get_scr_code(app, m, 1);
						n += (p * 2);
						p = get_scr_code(app, n, 2);
						set_scr_work(app, o, p);
						app.scr_idx += 6;
						break;
					case 41:
						p = get_scr_code(app, app.scr_idx, 1);
						// Opcode 41 copies parameter p into slot o only when that many parameters
						// exist; the operands are skipped either way.
						if (app.makParCnt > p)
						{
							o = get_scr_code(app, app.scr_idx + 2, 2);
							set_scr_work(app, o, app.makParDat[p]);
						}
						app.scr_idx += 4;
						break;
					case 42:
						o = get_scr_code(app, app.scr_idx, 1);
						// Opcode 42 starts an effect and steps back to itself. Later calls run the
						// effect until disp_efe_ctrl reports it is done, then skip the 10-position
						// operand block.
						if (app.efe_draw_flg == 0)
						{
							p = get_scr_code(app, app.scr_idx + 2, 1);
							n = get_scr_code(app, app.scr_idx + 4, 1);
							m = get_scr_code(app, app.scr_idx + 6, 1);
							int j = get_scr_code(app, app.scr_idx + 8, 1);

							efe_set(app, o, p, n, m, j);
							app.scr_idx--;
							fin = 1;
						}
						else if (disp_efe_ctrl(app))
						{
							app.scr_idx += 10;
							app.efe_draw_flg = 0;
						}
						else
						{
							app.scr_idx--;
							fin = 1;
						}
						break;
					case 45:
						o = get_scr_code(app, app.scr_idx, 1);
						// Opcode 45: the 5555 marker takes the sound from the low byte of the
						// first parameter. Only numbers below 0x30 are played.
						if (o == 5555)
						{
							o = (app.makParDat[0] & 0xff);
						}

						if (0x30 > o) {
							snd_req_sub(app, o, 1);
						}
						app.scr_idx += 2;
						break;
					case 43:
						o = get_scr_code(app, app.scr_idx, 1);
						// Opcode 43: 9996 replays the stored track, 9997 stores the last track
						// played, 9999 stops, 9998 plays the map's track, and any other value is a
						// track number.
						if (o == 9996)
						{
							bgm_req(app, scr_snd_memo);
						}
						else if (o == 9997)
						{
							scr_snd_memo = Slb.SndDrv.last_snd_no;
						} else if (o == 9999) {
							snd_stop(app, 0);
						}
						else if (o == 9998) {
							map_bgm_req_set(app);
						}
						else {
							bgm_req(app, o);
						}
						app.scr_idx += 2;
						break;
					case 44:
						app.scr_idx += 2;
						break;
					case 46:
						{
							// Opcode 46 runs one of two table builders for a non-negative operand,
							// and ignores other selectors.
							c = get_scr_code(app, app.scr_idx, 1);

							e = get_scr_code(app, app.scr_idx + 2, 2);
							if (e >= 0)
							{
								switch (c)
								{
									case 0:
										make_eve_field_map_tbl(app, e);
										break;
									case 1:
										// アイテムイベント初期処理。
										// 特に調べる地形のみ。
										makeItemNumTbxTbl(app);
										break;
								}
							}
							app.scr_idx += 4;
						}
						break;
				}
			} while (app.scr_msg_idx == -1 && fin == 0);

			// Flag 21 is cleared every time the bytecode branch finishes.
			app.scr_flg[21] = 0;
		}
		// Returns 1 when the message branch ran and 0 when the bytecode branch ran.
		return h;
	}
}

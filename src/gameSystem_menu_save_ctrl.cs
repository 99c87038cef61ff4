/*
 * Runs a save-slot menu that pages one slot at a time with flick or tap gestures, plus two weapon
 * helpers. menu_save_init saves the selection state, sets the cursor and page from sys_save[4],
 * and registers menu_save_ctrl unless title_jump is set. menu_save_ctrl runs each frame as a state
 * machine on sys_menu_pha: 25 is the slot list, 26 is the yes/no prompt, and 27 or 28 follow a
 * save. Paging relies on menu_flick_init running first; after that, menu_flick_chk, menu_flick_set
 * and menu_flick_ctrl share menu_pos_add_x, menu_pos_spd_x and menu_flick_jump_idx.
 */
using UnityEngine;
using UnityEngine.UI;

public partial class gameSystem
{


	private bool chk_wep_slot_lv(GameLib app, int list_idx, int slot_type, int lv, int sel_list_idx)
	{
		bool result = false;
		int param_idx;
		// Indexes of 180 and up read scr_hensu directly (182 reads scr_hensu[1857]). Lower indexes
		// take bits 8 to 15 of scr_hensu[1860 + list_idx].
		if (list_idx >= 180)
		{
			param_idx = app.scr_hensu[1855 + (list_idx - 180)];
		}
		else
		{
			param_idx = (short)(app.scr_hensu[1860 + list_idx] >> 8 & 255);
		}
		// When slot_type is 0, any slot type counts except 22. The result is true only if some
		// slot at level lv or above has a type that chk_have_wep_slot rejects for sel_list_idx.
		// Slots whose type is already held reset the result and the scan goes on.
		if (slot_type == 0)
		{
			for (int i = 0; i < 4; i++)
			{
				int wep_param = get_wep_param(app, param_idx, 10 + i);
				if (wep_param > 0 && wep_param != 22 && get_wep_param(app, param_idx, 2 + i) >= lv)
				{
					result = true;
					if (chk_have_wep_slot(app, sel_list_idx, wep_param))
					{
						result = false;
					}
					else
					{
						break;
					}
				}
			}
			return result;
		}
		// For a given slot_type, the first of the four slots with that type and level at least lv
		// decides the result. It is still false if the type is already held.
		for (int j = 0; j < 4; j++)
		{
			if (get_wep_param(app, param_idx, 10 + j) == slot_type && get_wep_param(app, param_idx, 2 + j) >= lv)
			{
				result = true;
				break;
			}
		}
		if (result && chk_have_wep_slot(app, sel_list_idx, slot_type))
		{
			result = false;
		}
		return result;
	}

	/// <summary>
	/// Starts at 90 and adds 10 for each item 256 held. It subtracts one for each soubi_wep_chk_tbl
	/// row with a nonzero index whose scr_hensu value is below the row's limit. The result is
	/// capped at 150 but has no lower bound. For example, 3 items and one failing row give 90 + 30
	/// - 1 = 119.
	/// </summary>
	private int get_now_wep_have_max(GameLib app)
	{
		int have_max = 90;
		have_max += get_have_item_num(app, 256, 0) * 10;
		for (int i = 0; i < 3; i++)
		{
			if (soubi_wep_chk_tbl[i][0] != 0 && app.scr_hensu[soubi_wep_chk_tbl[i][0]] < soubi_wep_chk_tbl[i][1])
			{
				have_max--;
			}
		}
		if (have_max > 150)
		{
			have_max = 150;
		}
		return have_max;
	}

	/// <summary>
	/// Returns 0 for no flick and 1 when a slide starts or is already running. Returns 2 for a
	/// forward flick on the last page (sel == max) and 3 for a backward flick on page 0, so the
	/// caller can wrap. Drag input is read only while no slide is moving, and max of 0 or less
	/// never starts one.
	/// </summary>
	private int menu_flick_chk(GameLib app, int sel, int max)
	{
		int result = 0;
		if (app.menu_pos_spd_x == 0)
		{
			int drag_val1, drag_val2, drag_val3, drag_val4, drag_val5;
			int drag_state = drag_ctrl(0, out drag_val1, out drag_val2, out drag_val3, out drag_val4, out drag_val5, true, 15, 6);
			if (drag_state == 0 || drag_state == 19)
			{
				app.menu_pos_add_x = 0;
			}
			else if (max > 0)
			{
				if (drag_state >= 10 && drag_state <= 13)
				{
					if (sel == max)
					{
						result = 2;
					}
					else
					{
						app.menu_pos_add_x = 0;
						app.menu_pos_spd_x = -1;
						result = 1;
					}
				}
				else if (drag_state >= 2 && drag_state <= 5)
				{
					if (sel == 0)
					{
						result = 3;
					}
					else
					{
						app.menu_pos_add_x = 0;
						app.menu_pos_spd_x = 1;
						result = 1;
					}
				}
			}
		}
		else
		{
			result = 1;
		}
		return result;
	}

	/// <summary>
	/// Eases menu_pos_add_x toward 960 * menu_pos_spd_x. Each frame it moves 85% of the remaining
	/// distance, limited to 100. The end test uses the distance from before that frame's step. With
	/// spd -1 the offset goes -100, -200 and so on, then -958 and -959. When the remaining distance
	/// is inside 10 the slide ends, sel changes by add in the flick direction, and 1 is returned.
	/// </summary>
	private int menu_flick_ctrl(GameLib app, ref int sel, int add)
	{
		int result = 0;
		if (app.menu_pos_spd_x != 0)
		{
			int dist = 960 * app.menu_pos_spd_x - app.menu_pos_add_x;
			int step = dist * 85 / 100;
			if (step > 100)
			{
				step = 100;
			}
			else if (step < -100)
			{
				step = -100;
			}
			app.menu_pos_add_x += step;
			if ((app.menu_pos_spd_x < 0 && dist > -10) || (app.menu_pos_spd_x > 0 && dist < 10))
			{
				// A negative speed, meaning a leftward slide, increases sel.
				sel -= (short)(app.menu_pos_spd_x * add);
				app.menu_pos_add_x = 0;
				app.menu_pos_spd_x = 0;
				result = 1;
			}
		}
		return result;
	}

	/// <summary>
	/// Stores the target page index as jump_idx * disp_max for menu_flick_ctrl's caller to apply
	/// when the slide ends. A target above idx_start slides forward (speed -1). A nonzero loop
	/// reverses the direction, so a wrap from the last page to the first keeps moving forward.
	/// </summary>
	private void menu_flick_set(GameLib app, int jump_idx, int idx_start, int disp_max, int loop)
	{
		app.menu_flick_jump_idx = jump_idx * disp_max;
		if (app.menu_flick_jump_idx > idx_start)
		{
			if (loop == 0)
			{
				app.menu_pos_add_x = 0;
				app.menu_pos_spd_x = -1;
			}
			else
			{
				app.menu_pos_add_x = 0;
				app.menu_pos_spd_x = 1;
			}
		}
		else if (loop == 0)
		{
			app.menu_pos_add_x = 0;
			app.menu_pos_spd_x = 1;
		}
		else
		{
			app.menu_pos_add_x = 0;
			app.menu_pos_spd_x = -1;
		}
	}

	private void menu_flick_init(GameLib app)
	{
		app.menu_pos_add_x = 0;
		app.menu_pos_spd_x = 0;
		// -1 marks that no jump target is pending.
		app.menu_flick_jump_idx = -1;
		app.menu_flick_jump_csr = -1;
	}

	private void draw_menu_back(GameLib app)
	{
		// The negative screen offsets move the fill origin to the screen's top-left corner so the
		// whole visible area is covered.
		fillRectRGB(-screen_ofx, -screen_ofy, screen_width, screen_height, -16777216, 0, 1);
	}

	private void title_menu_back(GameLib app)
	{
		// The background is skipped only while the menu is idle and title_menu_end_flg is set.
		if (app.menu_act_time != 0 || app.title_menu_end_flg == 0)
		{
			draw_menu_back(app);
		}
	}

	private void menu_save_init(GameLib app)
	{
		app.sftKeyChg = 3;
		// These bk_ copies are restored when the title-path cancel at the end of menu_save_ctrl
		// leaves the menu.
		app.bk_selNum = app.selNum;
		app.bk_selVec = app.selVec;
		app.bk_selMax = app.selMax;
		app.bk_selXlen = app.selXlen;
		app.bk_selLoopMode = app.selLoopMode;
		app.selSys = 0;
		app.menu_csr = app.sys_save[4];
		app.menu_idx_start = app.menu_csr;
		save_item_make(app);
		push_btn_mode_init(app);
		// On the title path no menu callbacks are added, and gamPha is set instead.
		if (app.title_jump == 0)
		{
			add_menu(menu_save_ctrl, menu_save_draw, menu_save_ret);
			app.sub_cock_draw_cancel_flg = 1;
			app.save_admob_req_flg = 0;
		}
		else
		{
			app.sftKeyChg2 = 0;
			app.gamPha = 25;
		}
		if (app.clr_save_flg != 0)
		{
			app.sftKeyChg = 9;
			app.sftKeyChg2 = 0;
		}
		if (app.taiken_save_flg != 0)
		{
			app.sftKeyChg = 9;
			app.sftKeyChg2 = 0;
		}
		app.genCnt = 0;
		app.genFlg = 0;
		app.selGrp = 1;
		app.genCnt2 = 0;
		app.selEqu = 3;
		// selEqu ends at 5. It is the page count used by the list, the flick limit and the cursor
		// clamp below.
		app.selEqu = 5;
		// A stored cursor outside the 5 pages falls back to the first page.
		if (app.menu_csr >= app.selEqu)
		{
			app.menu_csr = 0;
			app.menu_idx_start = 0;
		}
		menu_flick_init(app);
		page_window_touch_init(app);
		app.sys_menu_pha = 25;
	}

	private void menu_save_ctrl(GameLib app)
	{
		int tap_close = 0;
		int tap_select = 0;
		long save_time = 0L;
		int back_done = 0;
		// While these shop or gatya states are active, a cptDrw flag is set on every frame.
		if (app.kakin_shop_flg == 2 || app.kakin_shop_flg == 3 || app.kakin_gatya_flg > 0)
		{
			app.cptDrw |= 67108864;
		}
		// Input is handled only while the menu is idle and not closing.
		if (app.menu_act_time == 0 && app.title_menu_end_flg == 0)
		{
			int num6;
			if (app.sys_menu_pha == 25)
			{
				if (!app.ShopSaveDialogFlag)
				{
					num6 = menu_flick_chk(app, app.menu_csr, app.selEqu - 1);
					if (num6 == 0)
					{
						// Touch paging runs only when no flick is in progress. Tapping a page
						// other than the current one starts an animated jump to it, and tapping
						// the current page just resets the touch state.
						num6 = page_window_touch_ctrl(app, 480, 444, 22, 36, app.selEqu, app.menu_csr);
						if (num6 > 0)
						{
							if (num6 - 1 != app.menu_idx_start)
							{
								snd_req_sub(app, 24, 1);
								menu_flick_set(app, num6 - 1, app.menu_idx_start, 1, 0);
							}
							else
							{
								page_window_touch_init(app);
							}
						}
					}
					else if (num6 == 2)
					{
						// A forward flick on the last page wraps to page 0, and a backward flick
						// on page 0 wraps to the last page.
						menu_flick_set(app, 0, app.menu_idx_start, 1, 1);
					}
					else if (num6 == 3)
					{
						menu_flick_set(app, app.selEqu - 1, app.menu_idx_start, 1, 1);
					}
					if (app.genCnt == 0 && (app.selGrp != 0 || app.title_jump != 0))
					{
						app.menu_sel = menu_proc(app, app.menu_one_page_data, app.selEqu, app.selEqu, -1, -1, 95, 0, -1, app.cur_col, -1, 64, 3);
					}
					else
					{
						app.menu_sel = -1;
					}
					num6 = menu_flick_ctrl(app, ref app.menu_csr, 1);
					if (num6 != 0)
					{
						// When the slide ends, a pending jump target replaces the one-step cursor
						// move and is then cleared.
						if (app.menu_flick_jump_idx >= 0)
						{
							app.menu_csr = (app.menu_idx_start = app.menu_flick_jump_idx);
							app.menu_flick_jump_idx = -1;
						}
						else
						{
							app.menu_idx_start = app.menu_csr;
						}
					}
					// Returns early when no group, title path, special save flag or dialog is
					// active, so nothing below runs.
					if (app.selGrp == 0 && app.title_jump == 0 && app.clr_save_flg == 0 && app.taiken_save_flg == 0 && app.genCnt == 0)
					{
						return;
					}
					if (isKakinShop(app))
					{
						if ((app.joyTrg & 262144) != 0L)
						{
							app.ShopSaveSelPos = 0;
						}
						if ((app.joyTrg & 8388608) != 0L)
						{
							snd_req_sub(app, 24, 1);
							menu_ret_cancel_flg = 1;
							app.ShopSaveDialogFlag = true;
						}
					}
					// A chosen slot opens the yes/no prompt (phase 26), defaulting to the first
					// answer. Frames with 0x100 or 0x200 in joyTrg do not count. joy_wait holds
					// input for 3 frames.
					if (app.menu_sel != -1 && (app.joyTrg & 0x300) == 0L && app.genCnt == 0)
					{
						if (isKakinShop(app) && app.ShopSaveSelPos == 1)
						{
							menu_ret_cancel_flg = 1;
							app.ShopSaveDialogFlag = true;
							return;
						}
						app.selAsk = 0;
						sel_ctrl_init(app, 1, app.selAsk, 2);
						app.sys_menu_pha = 26;
						app.sftKeyChg = 3;
						app.sftKeyChg2 = 0;
						app.joy_wait = 3L;
						return;
					}
					if (app.genCnt != 0)
					{
						// Touch keys map to answers through get_sc_key_idx minus 7. In key mode a
						// first tap on the other answer only selects it; in touch mode, or when
						// the tapped answer is already chosen, the tap confirms.
						if ((app.joyCnt & 0x4C9L) == 0L && (app.joyOldOffTrg & 0x600000L) != 0L)
						{
							num6 = get_sc_key_idx(app.joyOldOffTrg & 0x600000L) - 7;
							if (app.genFlg != num6)
							{
								app.genFlg = (sbyte)num6;
								if (touch_mode == 0)
								{
									snd_req_sub(app, 23, 1);
								}
								else
								{
									tap_select = 1;
								}
							}
							else
							{
								tap_select = 1;
							}
						}
						if ((app.joyTrg & 0x500L) != 0L || tap_select != 0)
						{
							if ((app.joyTrg & 0x400L) != 0L || tap_select != 0)
							{
								snd_req_sub(app, 24, 1);
								if (app.ShopSaveDialogFlag)
								{
									app.ShopSaveDialogFlag = false;
								}
								else if (app.genCnt == 1 && app.genFlg == 0)
								{
									app.gamPha = 122;
								}
								else
								{
									if (app.clr_save_flg == 0)
									{
										app.sftKeyChg = 3;
									}
									else
									{
										app.sftKeyChg = 9;
										app.sftKeyChg2 = 0;
									}
									if (app.taiken_save_flg != 0)
									{
										app.sftKeyChg = 9;
										app.sftKeyChg2 = 0;
									}
									app.genCnt--;
									if (app.genCnt < 0)
									{
										app.genCnt = 0;
									}
								}
							}
							else
							{
								snd_req_sub(app, 24, 1);
								if (app.clr_save_flg == 0)
								{
									app.sftKeyChg = 3;
								}
								else
								{
									app.sftKeyChg = 9;
									app.sftKeyChg2 = 0;
								}
								if (app.taiken_save_flg != 0)
								{
									app.sftKeyChg = 9;
									app.sftKeyChg2 = 0;
								}
								app.genCnt--;
								if (app.genCnt < 0)
								{
									app.genCnt = 0;
								}
							}
						}
						else if ((app.joyCnt & 0xC0L) != 0L && app.genCnt <= 2)
						{
							app.genFlg = (sbyte)((app.genFlg + 1) & 1);
							snd_req_sub(app, 23, 1);
						}
						if (app.genCnt != 1)
						{
							return;
						}
					}
					else if (isKakinShop(app) && (app.joyCnt & 9L) != 0L)
					{
						app.ShopSaveSelPos = (sbyte)((app.ShopSaveSelPos + 1) % 2);
						snd_req_sub(app, 23, 1);
					}
				}
				else
				{
					if ((app.joyOldOffTrg & 0x200000L) != 0L)
					{
						// Inside the shop dialog, releasing 0x100 or 0x400, or touching the first
						// touch key, closes it.
						num6 = get_sc_key_idx(app.joyOldOffTrg & 0x200000L) - 7;
						if (num6 == 0)
						{
							tap_close = 1;
						}
					}
					if ((app.joyOldOffTrg & 0x500L) != 0L || tap_close != 0)
					{
						snd_req_sub(app, 24, 1);
						menu_ret_cancel_flg = 0;
						app.ShopSaveDialogFlag = false;
					}
				}
			}
			else if (app.sys_menu_pha == 26)
			{
				// The time is sampled each frame so that a save records the moment it was
				// confirmed.
				save_time = now_get_game_time(app);
				if ((app.joyOldOffTrg & 0x600000L) != 0L)
				{
					num6 = get_sc_key_idx(app.joyOldOffTrg & 0x600000L) - 7;
					if (app.selAsk != num6)
					{
						app.selAsk = num6;
						sel_ctrl_init(app, 1, app.selAsk, 2);
						if (touch_mode == 0)
						{
							snd_req_sub(app, 23, 1);
						}
						else
						{
							tap_select = 1;
						}
					}
					else
					{
						tap_select = 1;
					}
				}
				else
				{
					app.selAsk = sel_ctrl(app);
				}
				if ((app.joyTrg & 0x100L) != 0L)
				{
					snd_req_sub(app, 24, 1);
					app.sys_menu_pha = 25;
					back_done = 1;
					if (app.clr_save_flg != 0)
					{
						app.sftKeyChg = 9;
					}
					app.sftKeyChg2 = 0;
				}
				else if ((app.joyTrg & 0x400L) != 0L || tap_select != 0)
				{
					app.sys_menu_pha = 25;
					back_done = 1;
					app.joy_wait = 3L;
					snd_req_sub(app, 24, 1);
					if (app.clr_save_flg != 0 || app.taiken_save_flg != 0)
					{
						app.sftKeyChg = 9;
					}
					// Only the first answer saves. scr_hensu[258], [437] and [438] are overwritten
					// for the save and afterwards restored from keep_msg_game.
					if (app.selAsk == 0)
					{
						if (app.kakin_jump_flg != 0 || app.review_flg != 0)
						{
							if (app.kakin_shop_flg == 0)
							{
								app.scr_hensu[258] = 1;
								app.scr_hensu[437] = 0;
								app.scr_hensu[438] = 0;
							}
						}
						if (isKakinShop(app))
						{
							indexAutoSaveKakinShop = ((app.menu_sel < 3) ? app.menu_sel : (app.menu_sel + 1));
							app.sys_menu_pha = 27;
						}
						app.startGameTime = currentTimeMillis();
						// Menu entries 3 and up go to slot entry + 1, so slot 3 is not chosen from
						// the list. For example, entry 3 saves to slot 4. Slot 3 is written on
						// every save by the next call.
						num6 = ((app.menu_sel >= 3) ? game_save(app, save_time, app.menu_sel + 1) : game_save(app, save_time, app.menu_sel));
						game_save(app, save_time, 3);
						save_item_make(app);
						// A positive game_save result leads to phase 27 and anything else to phase
						// 28. Either way the menu's cancel return is blocked.
						if (num6 > 0)
						{
							app.sys_menu_pha = 27;
						}
						else
						{
							app.sys_menu_pha = 28;
						}
						menu_ret_cancel_flg = 1;
						if (app.kakin_jump_flg != 0 || app.review_flg != 0)
						{
							if (app.kakin_shop_flg == 0)
							{
								app.scr_hensu[437] = app.keep_msg_game[0];
								app.scr_hensu[438] = app.keep_msg_game[1];
								app.scr_hensu[258] = app.keep_msg_game[2];
							}
							else
							{
								app.kakin_shop_flg = 3;
							}
						}
					}
				}
			}
			else if (app.sys_menu_pha == 28)
			{
				// In phase 28, any of the 0x4500 keys returns to the list and clears the dialog
				// state.
				if ((app.joyTrg & 0x4500L) != 0L)
				{
					if ((app.joyTrg & 0x100L) != 0L)
					{
						snd_req_sub(app, 24, 1);
					}
					else
					{
						snd_req_sub(app, 24, 1);
					}
					if (app.clr_save_flg == 0)
					{
						app.sftKeyChg = 3;
					}
					else
					{
						app.sftKeyChg = 9;
					}
					if (app.taiken_save_flg != 0)
					{
						app.sftKeyChg = 9;
					}
					app.genCnt = 0;
					app.sftKeyChg2 = 0;
					app.sys_menu_pha = 25;
					app.joy_wait = 3L;
					menu_ret_cancel_flg = 0;
					back_done = 1;
					if (app.kakin_jump_flg != 0 || app.review_flg != 0)
					{
						if (app.kakin_shop_flg != 0)
						{
							app.kakin_shop_flg = 2;
						}
					}
				}
			}
			else if ((app.joyTrg & 0x500L) != 0L || (app.joyOldOffTrg & 0x4000L) != 0L)
			{
				if ((app.joyTrg & 0x100L) != 0L)
				{
					snd_req_sub(app, 24, 1);
				}
				else
				{
					snd_req_sub(app, 24, 1);
				}
				if (app.clr_save_flg == 0)
				{
					app.sftKeyChg = 3;
				}
				else
				{
					app.sftKeyChg = 9;
				}
				if (app.taiken_save_flg != 0)
				{
					app.sftKeyChg = 9;
				}
				app.genCnt = 0;
				app.sftKeyChg2 = 0;
				app.sys_menu_pha = 25;
				app.joy_wait = 3L;
				menu_ret_cancel_flg = 0;
				back_done = 1;
				if (app.kakin_jump_flg != 0 || app.review_flg != 0)
				{
					menu_save_ret(app);
					app.selSys = 0;
					app.selGrp = 0;
					app.kakin_jump_flg = 0;
					if (app.kakin_shop_flg == 0)
					{
						app.mnuFlg = 0;
						app.cptDrw &= -49;
						app.scr_hensu[258] = 0;
					}
					else
					{
						app.kakin_shop_flg = 1;
					}
					app.sftKeyChg = 3;
					app.sftKeyChg2 = 0;
					if (app.review_flg != 0)
					{
						review_jump_set(app);
					}
					else if (isKoukokuClear)
					{
						isKoukokuClear = false;
						changePhaseKakinShop(app, 2);
					}
					kakin_sel_ctrl_init(app, app.selGrp);
				}
				else if (app.kakin_gatya_flg > 0)
				{
					app.selOpt = 1;
					menu_save_ret(app);
					app.selOpt = 0;
					app.sftKeyChg = 3;
					app.sftKeyChg2 = 0;
				}
			}
		}
		// Cancel on the list while on the title path leaves the save menu. back_done stops a cancel
		// that has already closed a dialog this frame from also leaving.
		if (app.title_jump == 0 || app.menu_act_time != 0 || back_done != 0 || app.sys_menu_pha != 25 || app.genCnt != 0 || (app.joyTrg & 0x100L) == 0L)
		{
			return;
		}
		snd_req_sub(app, 24, 1);
		// A normal cancel restores the selection state and gamPha saved earlier and requests
		// bgm_req with bk_bgm. With a clear or taiken save flag set, it opens the genCnt dialog
		// with the second answer selected instead.
		if (app.clr_save_flg == 0 && app.taiken_save_flg == 0)
		{
			app.selNum = app.bk_selNum;
			app.selVec = app.bk_selVec;
			app.selMax = app.bk_selMax;
			app.selXlen = app.bk_selXlen;
			app.selLoopMode = app.bk_selLoopMode;
			app.gamPha = app.bk_gamPha;
			bgm_req(app, app.bk_bgm);
			app.sftKeyChg = 3;
			app.sftKeyChg2 = 0;
			if (app.title_jump != 0)
			{
				app.sftKeyChg2 = 20;
				app.sync_time = 55;
				app.mnuFlg &= -49;
				app.map_rewrite_flg = 1;
				app.scr_hensu[258] = 0;
			}
			sel_ctrl_sub_init(app, 2, app.selSys, 7, 4, 1);
			app.title_jump = 0;
		}
		else
		{
			app.genCnt = 1;
			app.genFlg = 1;
			app.sftKeyChg = 3;
			app.sftKeyChg2 = 0;
		}
	}
}

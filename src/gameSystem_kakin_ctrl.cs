/*
 * Runs one frame of a points-shop screen: with selSys 0 it moves a cursor over five groups in
 * selGrp and opens one, and with selSys 1 it drives that group's own state machine, the lottery
 * group (selGrp 1) keeping its step in selItm and its sub-step in genCnt. Input arrives as bit
 * masks in app.joyTrg, app.joyCnt and app.joyOldOffTrg. Most steps react by writing app fields
 * that the next call reads back, so each flow is spread across frames. Input is locked while a
 * request started by requestGoKakinPointThread is pending, and both exits of the method release
 * that lock with returnLockJoy. Every refusal calls dialog after setting dialogFlg to 4.
 */
using System;
using System.Security.Cryptography;
using UnityEngine;
using UnityEngine.UI;

public partial class gameSystem
{
	/// <summary>
	/// Every decision reads and writes fields of the shared GameLib; locals such as keyIdx,
	/// flickRes and seedOver only carry values within one call.
	/// </summary>
	private void kakin_chk_ctrl(gameSystem.GameLib app)
	{
		// tapAct marks a confirm that did not come from the select key. It is 1 when a tap or
		// release lands on an entry that is already selected, or on a button that confirms at
		// once. It is 2 in the group-0 question step when soft key 1 was pressed, which forces the
		// second answer.
		int tapAct = 0;
		int keyIdx;
		int i;
		int listIdx;
		int count;
		int pageMax;
		int flickRes;
		int categoryRow;
		int seedOver;
		// checkWaitGoKakinPointThread runs first so that isWaitGoKakinPointThread hands the
		// current wait state to checkLockJoy in the same frame.
		this.checkWaitGoKakinPointThread(app);
		this.checkLockJoy(app, this.isWaitGoKakinPointThread());
		// This bit is set on every frame the shop runs, and the event exits (shop, lottery) clear it.
		app.cptDrw |= 67108864;
		// When the shop was not opened from an event (kakin_shop_flg 0) and a menu is open outside
		// a title jump, menu_ctrl handles the frame instead, and the lock is released before the
		// early return.
		if (app.kakin_shop_flg == 0 && app.mnuFlg != 0 && app.title_jump == 0)
		{
			this.menu_ctrl(app);
			this.returnLockJoy(app);
			return;
		}
		if (app.selSys == 0)
		{
			// Soft key 1 on the top level leaves the shop in one of two ways, chosen by
			// kakin_shop_flg.
			if ((app.joyTrg & gameSystem._KEY_DIR_SOFT1) != 0L)
			{
				this.snd_req_sub(app, gameSystem.KEY_DIR_10, 1);
				if (app.kakin_shop_flg == 0)
				{
					// Leaving to the field sets scr_hensu 437 and 438 to 1 and 0. -67108865 is the
					// complement of 67108864 (bit 26), so the shop bit set above is cleared. The
					// event exit of the lottery result does the same three writes.
					app.scr_hensu[437] = 1;
					app.scr_hensu[438] = 0;
					app.cptDrw &= -67108865;
				}
				else
				{
					// When opened from an event, kakin_shop_flg becomes 99 instead, and nothing
					// else is reset here.
					app.kakin_shop_flg = 99;
				}
				app.not_flip_cnt = 1;
			}
			else if (app.sys_save[gameSystem.KEY_DIR_ASTER] == 0)
			{
				// Until sys_save[KEY_DIR_ASTER] is set, only a confirm (joyTrg bit 1024 or 16384,
				// together 17408) is accepted. It sets the flag, writes sys_save through
				// data_idx_save and then opens the save list.
				if ((app.joyTrg & 17408L) != 0L)
				{
					this.snd_req_sub(app, gameSystem.KEY_DIR_10, 1);
					app.sys_save[gameSystem.KEY_DIR_ASTER] = 1;
					this.data_idx_save(app, app.sys_save, 0, 0, 356);
					// Opened from an event (message game 8) the shop is no menu: the save list opens over it.
					if (app.kakin_shop_flg == 0) this.kakin_menu_save_init(app, 2); else this.menu_kakin_save_init(app);
				}
			}
			else
			{
				// Touch selection reads the released bits in 507904, but only while none of joyCnt
				// bits 1, 8, 64, 128 or 1024 (together 1225) is held. A release on a new group
				// moves the cursor and reinitialises it, and a release on the current group
				// confirms it through tapAct.
				if ((app.joyCnt & 1225L) == 0L && (app.joyOldOffTrg & 507904L) != 0L)
				{
					keyIdx = this.get_sc_key_idx(app.joyOldOffTrg & 507904L);
					if (app.selGrp != keyIdx)
					{
						app.selGrp = (sbyte)keyIdx;
						this.kakin_sel_ctrl_init(app, (int)app.selGrp);
						this.snd_req_sub(app, gameSystem.KEY_DIR_9, 1);
					}
					else
					{
						tapAct = 1;
					}
				}
				if ((app.joyTrg & gameSystem._KEY_DIR_SELECT) != 0L || tapAct != 0)
				{
					// Group 2 cannot be opened once kakin_dat_get reports 15000 or more; the press
					// is then ignored without a sound.
					if ((int)app.selGrp != 2 || this.kakin_dat_get(app) < 15000)
					{
						this.snd_req_sub(app, gameSystem.KEY_DIR_10, 1);
						app.sftKeyChg = 3;
						app.selSys = 1;
						app.selItm = 0;
						// selAsk defaults to 1 for the question steps, but groups 2 and 3 start on
						// 0.
						app.selAsk = 1;
						if ((int)app.selGrp == 2 || (int)app.selGrp == 3)
						{
							app.selAsk = 0;
						}
						app.not_flip_cnt = 1;
						if (app.selGrp == 0)
						{
							app.selCurSubPos = 0;
							this.shop_menu_make(app, 9, 0);
							app.tap_key_select = false;
							// Remembers whether the shop was entered with the select key rather
							// than a tap.
							if ((app.joyTrg & gameSystem._KEY_DIR_SELECT) != 0L)
							{
								app.tap_key_select = true;
							}
							this.changePhaseItemShop(app);
						}
						else if (app.selGrp == 1)
						{
							app.selItm = 0;
							// Entering the lottery resets its cursors. selSys, set to 1 above,
							// goes back to 0 here and is copied into selOpt, so selOpt starts at
							// 0. selUse takes selGrp, which is 1.
							app.kakin_gatya_flg = 1;
							app.selSys = 0;
							app.selOpt = app.selSys;
							app.selUse = app.selGrp;
							app.selCurSubPos = 0;
							app.selBtl = 0;
							app.itemIdxSta = 0;
							app.kakin_gatya_level = 0;
							// kakin_gatya_level grades progress from scr_hensu[1]: 210 or more
							// gives 2, otherwise at least KEY_ALL_WORK_IDX gives 1, and anything
							// lower gives 0. The level later selects price and item tables through
							// selOpt.
							if (app.scr_hensu[1] >= 210)
							{
								app.kakin_gatya_level = 2;
							}
							else if (app.scr_hensu[1] >= gameSystem.KEY_ALL_WORK_IDX)
							{
								app.kakin_gatya_level = 1;
							}
							this.changePhaseKakinShop(app, 1);
						}
						else if ((int)app.selGrp == 2 || (int)app.selGrp == 3)
						{
							// Groups 2 and 3 send a point request only when their bit from
							// getBitSysKakinPointIn is set in sys_save[109]. The bit is cast to
							// sbyte before the test. -1 is the last argument here, where the
							// lottery passes memoPhaseKakinShop.
							int sys_save_kakin_point_in_bit = this.getBitSysKakinPointIn((int)app.selGrp);
							if ((app.sys_save[109] & (sbyte)sys_save_kakin_point_in_bit) != 0)
							{
								this.requestGoKakinPointThread(app, (int)app.selGrp, -1);
							}
						}
						else if ((int)app.selGrp == 4)
						{
							// The web view is 900 by 500 and centred horizontally. With
							// screen_width 1280, viewX = (1280 - 900) / 2 = 190, and integer
							// division makes 1281 give 190 as well.
							int viewWidth = 900;
							int viewHeight = 500;
							int viewX = (this.screen_width - viewWidth) / 2;
							int viewY = gameSystem.KEY_DIR_26;
							this.web_view_req("http://www.publisher.example/asct/asct.html", viewX, viewY, viewWidth, viewHeight);
						}
					}
				}
				else
				{
					// Without a confirm, sel_ctrl moves the cursor, and its result becomes the new
					// group.
					app.selGrp = (sbyte)this.sel_ctrl(app);
				}
			}
		}
		else if (app.selSys == 1)
		{
			if (app.selGrp == 0)
			{
				// Group 0, step 0: soft key 1 returns to the group list, and a confirm opens the
				// item list (selItm 2).
				if (app.selItm == 0)
				{
					if ((app.joyTrg & gameSystem._KEY_DIR_SOFT1) != 0L)
					{
						this.snd_req_sub(app, gameSystem.KEY_DIR_10, 1);
						app.selSys = 0;
					}
					else if ((app.joyTrg & 17408L) != 0L)
					{
						this.snd_req_sub(app, gameSystem.KEY_DIR_10, 1);
						app.selItm = 2;
						app.selAsk = 0;
						// Before buying, the current points and the first 7000 scr_flg entries are
						// copied. The question step compares kakin_dat_get with keep_kakin_point
						// to see whether the point count changed.
						app.keep_kakin_point = this.kakin_dat_get(app);
						for (i = 0; i < 7000; i++)
						{
							app.mem_flg_btl[i] = app.scr_flg[i];
						}
					}
				}
				else if (app.selItm == 1)
				{
					// Step 1 asks whether to keep shopping. Soft key 1 is turned into tapAct 2
					// before the tap test, so a tap in the same frame cannot override it.
					if ((app.joyTrg & gameSystem._KEY_DIR_SOFT1) != 0L)
					{
						tapAct = 2;
					}
					// Presses on bit 16384 or 32768 (49152) pick answer 0 or 1 through
					// get_sc_key_idx, and a tap on the answer already shown confirms it.
					if ((app.joyCnt & 1225L) == 0L && tapAct == 0 && (app.joyTrg & 49152L) != 0L)
					{
						keyIdx = this.get_sc_key_idx(app.joyTrg & 49152L);
						if (app.selAsk != keyIdx)
						{
							app.selAsk = (sbyte)keyIdx;
							this.snd_req_sub(app, gameSystem.KEY_DIR_9, 1);
						}
						else
						{
							tapAct = 1;
						}
					}
					if ((app.joyTrg & gameSystem._KEY_DIR_SELECT) != 0L || tapAct != 0)
					{
						if (tapAct == 2)
						{
							app.selAsk = 1;
							this.snd_req_sub(app, gameSystem.KEY_DIR_10, 1);
						}
						else
						{
							this.snd_req_sub(app, gameSystem.KEY_DIR_10, 1);
						}
						// Answer 0 returns to the item list. Answer 1 leaves: when points changed
						// since the snapshot it goes to step 5 with selAsk 1, otherwise it goes
						// straight back to the group list with sftKeyChg 4.
						if (app.selAsk == 0)
						{
							app.selItm = 2;
							app.sftKeyChg = 3;
						}
						else if (app.keep_kakin_point != this.kakin_dat_get(app))
						{
							app.selItm = 5;
							app.selAsk = 1;
							app.sftKeyChg = 3;
						}
						else
						{
							app.sftKeyChg = 4;
							app.selSys = 0;
							this.kakin_sel_ctrl_init(app, (int)app.selGrp);
						}
					}
					else if ((app.joyTrg & 9L) != 0L)
					{
						this.snd_req_sub(app, gameSystem.KEY_DIR_9, 1);
						// Left or right (joyTrg bit 1 or 8) flips the answer: (0 + 1) & 1 = 1 and
						// (1 + 1) & 1 = 0.
						app.selAsk = (sbyte)((int)(app.selAsk + 1) & 1);
					}
				}
				else if (app.selItm >= 2 && app.selItm <= 4)
				{
					// Steps 2 to 4 are run by select_shop_item with 9. While shop_sel_flg is 0,
					// the point-shop button is redrawn, passing 0 after a select-key entry and 1
					// after a tap.
					this.select_shop_item(app, 9);
					if (app.shop_sel_flg == 0)
					{
						if (app.tap_key_select)
						{
							this.requestDrawButtonKakinPointShop(app, 0);
						}
						else
						{
							this.requestDrawButtonKakinPointShop(app, 1);
						}
					}
				}
			}
			else if (app.selGrp == 1)
			{
				if (app.selItm == 8)
				{
					// Lottery step 8 chooses kakin_gatya_mode 0 or 1. A press on bit 16384 or
					// 32768 sets the mode, and a tap on the current mode confirms, which moves to
					// step 0.
					if ((app.joyCnt & 1225L) == 0L && (app.joyTrg & 49152L) != 0L)
					{
						keyIdx = this.get_sc_key_idx(app.joyTrg & 49152L);
						if ((int)app.kakin_gatya_mode != keyIdx)
						{
							app.kakin_gatya_mode = (byte)keyIdx;
							this.snd_req_sub(app, gameSystem.KEY_DIR_9, 1);
						}
						else
						{
							tapAct = 1;
						}
					}
					if ((app.joyTrg & gameSystem._KEY_DIR_SOFT1) != 0L)
					{
						this.snd_req_sub(app, gameSystem.KEY_DIR_10, 1);
						app.selSys = 0;
						app.sftKeyChg = 4;
						this.kakin_sel_ctrl_init(app, (int)app.selGrp);
					}
					else if ((app.joyTrg & gameSystem._KEY_DIR_SELECT) != 0L || tapAct != 0)
					{
						this.snd_req_sub(app, gameSystem.KEY_DIR_10, 1);
						app.selItm = 0;
						app.selAsk = 0;
					}
					else if ((app.joyCnt & 9L) != 0L)
					{
						this.snd_req_sub(app, gameSystem.KEY_DIR_9, 1);
						// This toggle reads joyCnt bits 1 and 8 rather than joyTrg; & 1 keeps the
						// mode at 0 or 1.
						app.kakin_gatya_mode = (byte)((int)(app.kakin_gatya_mode + 1) & 1);
					}
				}
				else if (app.selItm == 1 || app.selItm == 7)
				{
					// Step 7 enters step 1. For a paid draw (kakin_gatya_flg 2) in mode 0, it
					// first copies kakin_gatya_level into selOpt, which later indexes
					// gatya_price_tbl.
					if (app.selItm == 7)
					{
						if (app.kakin_gatya_mode == 0 && app.kakin_gatya_flg == 2)
						{
							app.selOpt = (short)app.kakin_gatya_level;
						}
						app.selItm = 1;
					}
					// With genFlg set, selEqu picks among 0 (back), 1 (draw) and 2. Entry 2 sets
					// gatya_renzoku_flg and is offered only when kakin_gatya_flg is not 1 and no
					// event runs.
					if (app.genFlg != 0)
					{
						if ((app.joyCnt & 1225L) == 0L && (app.joyOldOffTrg & 7340032L) != 0L)
						{
							// The index from get_sc_key_idx for a release on bits 20 to 22
							// (7340032) is lowered by 6 to give selEqu, and the tap confirms at
							// once.
							app.selEqu = (sbyte)(this.get_sc_key_idx(app.joyOldOffTrg & 7340032L) - 6);
							tapAct = 1;
						}
						if ((app.joyTrg & gameSystem._KEY_DIR_SOFT1) != 0L)
						{
							this.snd_req_sub(app, gameSystem.KEY_DIR_10, 1);
							app.genFlg = 0;
							app.selEqu = 0;
							app.selItm = 0;
						}
						else if ((app.joyTrg & gameSystem._KEY_DIR_SELECT) != 0L || tapAct != 0)
						{
							// -1025 is the complement of bit 1024, so the confirm bit is removed
							// from joyTrg, and no later test of it in this frame fires again.
							app.joyTrg &= -1025L;
							this.snd_req_sub(app, gameSystem.KEY_DIR_10, 1);
							app.genFlg = 0;
							if ((int)app.selEqu == 0)
							{
								app.selEqu = 0;
								app.selItm = 0;
							}
							else if ((int)app.selEqu >= 1)
							{
								// Ticket draws (kakin_gatya_flg 1) and event draws run gatya_play
								// at once and show the result in step 5. Paid draws first go to
								// confirm step 9: selEqu 2 becomes gatya_renzoku_flg 1, and selEqu
								// is set to 1 so step 9 opens on its draw answer.
								if (app.kakin_gatya_flg == 1 || app.gatya_event_flg != 0)
								{
									app.selItm = 5;
									app.genCnt = 0;
									app.selEqu = 0;
									app.gatya_rare = this.gatya_play(app, (byte)((int)app.kakin_gatya_flg), out app.selUse, false);
								}
								else
								{
									app.selItm = 9;
									if ((int)app.selEqu == 2)
									{
										app.gatya_renzoku_flg = 1;
									}
									app.selEqu = 1;
								}
							}
						}
						else if ((app.joyCnt & 128L) != 0L)
						{
							this.snd_req_sub(app, gameSystem.KEY_DIR_9, 1);
							// Up wraps below 0 to the highest entry: 1 when only back and draw
							// exist, and 2 when the third entry is offered.
							app.selEqu--;
							if ((int)app.selEqu < 0)
							{
								if (app.kakin_gatya_flg == 1 || app.gatya_event_flg != 0)
								{
									app.selEqu = 1;
								}
								else
								{
									app.selEqu = 2;
								}
							}
						}
						else if ((app.joyCnt & 64L) != 0L)
						{
							this.snd_req_sub(app, gameSystem.KEY_DIR_9, 1);
							// Down uses the same bound: for example, selEqu 2 with selMax 2 goes
							// to 3 and wraps to 0.
							app.selEqu++;
							int selMax;
							if (app.kakin_gatya_flg == 1 || app.gatya_event_flg != 0)
							{
								selMax = 1;
							}
							else
							{
								selMax = 2;
							}
							if ((int)app.selEqu > selMax)
							{
								app.selEqu = 0;
							}
						}
					}
				}
				else if (app.selItm == 9)
				{
					// Step 9 is the paid-draw confirm. A release on bit 20 or 21 (3145728) sets
					// selEqu through get_sc_key_idx minus 6 and confirms, and only selEqu 1 draws.
					if ((app.joyCnt & 1225L) == 0L && (app.joyOldOffTrg & 3145728L) != 0L)
					{
						app.selEqu = (sbyte)(this.get_sc_key_idx(app.joyOldOffTrg & 3145728L) - 6);
						tapAct = 1;
					}
					int cancel = 0;
					if ((app.joyTrg & gameSystem._KEY_DIR_SOFT1) != 0L)
					{
						this.snd_req_sub(app, gameSystem.KEY_DIR_10, 1);
						cancel = 1;
					}
					else if ((app.joyTrg & gameSystem._KEY_DIR_SELECT) != 0L || tapAct != 0)
					{
						app.joyTrg &= -1025L;
						this.snd_req_sub(app, gameSystem.KEY_DIR_10, 1);
						if ((int)app.selEqu == 1)
						{
							app.selItm = 5;
							app.genCnt = 0;
							app.selEqu = 0;
							app.gatya_rare = this.gatya_play(app, (byte)((int)app.kakin_gatya_flg), out app.selUse, false);
						}
						else
						{
							cancel = 1;
						}
					}
					else if ((app.joyCnt & 192L) != 0L)
					{
						this.snd_req_sub(app, gameSystem.KEY_DIR_9, 1);
						// Up or down (joyCnt 64 or 128) toggles selEqu between 0 and 1.
						app.selEqu = (sbyte)((int)(app.selEqu + 1) & 1);
					}
					if (cancel != 0)
					{
						// Cancel also clears gatya_renzoku_flg, so a later draw from step 0 does
						// not inherit it.
						app.gatya_renzoku_flg = 0;
						app.genFlg = 0;
						app.selEqu = 0;
						app.selItm = 0;
					}
				}
				else if (app.selItm == 6)
				{
					// Step 6 shows the full-inventory notice. genCnt is 5 on entry and drops by
					// one per call, so input is ignored for five frames. After that, a confirm or
					// a release on _KEY_DIR_20 returns to step 0 as a ticket draw.
					if (app.genCnt > 0)
					{
						app.genCnt -= 1;
					}
					else if ((app.joyTrg & 1280L) != 0L || (app.joyOldOffTrg & gameSystem._KEY_DIR_20) != 0L)
					{
						this.snd_req_sub(app, gameSystem.KEY_DIR_10, 1);
						app.selItm = 0;
						app.kakin_gatya_flg = 1;
						app.genFlg = 0;
						app.selEqu = 0;
					}
				}
				else if (app.selItm == 4)
				{
					// Step 4 lists lottery contents in pages. mnuMax holds the page count built on
					// entry or on a tab change, and itemIdxSta is the current page.
					pageMax = (int)app.mnuMax;
					categoryRow = 1;
					// menu_flick_chk gives 0 when no flick is handled; 2 and 3 jump to the first
					// or the last page. Touch and keys below are read only when the result is 0.
					flickRes = this.menu_flick_chk(app, (int)app.itemIdxSta, pageMax - 1);
					if (flickRes == 0)
					{
						// page_window_touch_ctrl returns a tapped page plus one, so 3 means page
						// 2. Tapping the page already shown only reinitialises the touch state.
						flickRes = this.page_window_touch_ctrl(app, 480, gameSystem.KEY_DIR_9, gameSystem.KEY_DIR_8, gameSystem.KEY_DIR_22, pageMax, (int)app.itemIdxSta);
						if (flickRes > 0)
						{
							if (flickRes - 1 != (int)app.itemIdxSta)
							{
								this.snd_req_sub(app, gameSystem.KEY_DIR_10, 1);
								this.menu_flick_set(app, flickRes - 1, (int)app.itemIdxSta, 1, 0);
							}
							else
							{
								this.page_window_touch_init(app);
							}
						}
					}
					else if (flickRes == 2)
					{
						this.menu_flick_set(app, 0, (int)app.itemIdxSta, 1, 1);
					}
					else if (flickRes == 3)
					{
						this.menu_flick_set(app, pageMax - 1, (int)app.itemIdxSta, 1, 1);
					}
					if (flickRes == 0)
					{
						int oldOdr = (int)app.selOdr;
						// Tabs come from pressed bits in 507904. The change is detected by
						// comparing with oldOdr after the key handling.
						if ((app.joyCnt & 1225L) == 0L && (app.joyTrg & 507904L) != 0L)
						{
							app.selOdr = (sbyte)this.get_sc_key_idx(app.joyTrg & 507904L);
						}
						if ((app.joyTrg & gameSystem._KEY_DIR_SOFT1) != 0L)
						{
							this.snd_req_sub(app, gameSystem.KEY_DIR_10, 1);
							app.selItm = 0;
							app.kakin_gatya_flg = 1;
							// Soft key 1 goes back to step 0 as a ticket draw. It restores
							// itemIdxSta from selEqu, which held the lottery page when the list
							// was opened, and selAsk from selSubMnu.
							app.selAsk = app.selSubMnu;
							app.itemIdxSta = app.selEqu;
						}
						else if (pageMax > 1)
						{
							// Up or down moves one page through menu_pos_spd_x (1 back, -1
							// forward). At either end it wraps with menu_flick_set instead.
							if ((app.joyCnt & 128L) != 0L || (app.joyTrg & gameSystem._KEY_DIR_SC_UP) != 0L)
							{
								this.snd_req_sub(app, gameSystem.KEY_DIR_9, 1);
								if (app.itemIdxSta > 0)
								{
									app.menu_pos_add_x = 0;
									app.menu_pos_spd_x = 1;
								}
								else
								{
									this.menu_flick_set(app, pageMax - 1, (int)app.itemIdxSta, 1, 1);
								}
							}
							else if ((app.joyCnt & 64L) != 0L || (app.joyTrg & gameSystem._KEY_DIR_SC_DN) != 0L)
							{
								this.snd_req_sub(app, gameSystem.KEY_DIR_9, 1);
								if ((int)app.itemIdxSta < pageMax - 1)
								{
									app.menu_pos_add_x = 0;
									app.menu_pos_spd_x = -1;
								}
								else
								{
									this.menu_flick_set(app, 0, (int)app.itemIdxSta, 1, 1);
								}
							}
						}
						if (oldOdr != (int)app.selOdr)
						{
							this.snd_req_sub(app, gameSystem.KEY_DIR_9, 1);
							// A new tab rebuilds the list. gatya_category_tbl row 1 at the saved
							// page decides selOpt: level + 1 for category 0, 1 for category 1, and
							// 0 otherwise. For example, level 2 on a category-0 page reads
							// gatya_item_tbl[3].
							if (this.gatya_category_tbl[categoryRow, (int)app.selEqu] == 0)
							{
								app.selOpt = (short)(app.kakin_gatya_level + 1);
							}
							else if (this.gatya_category_tbl[categoryRow, (int)app.selEqu] == 1)
							{
								app.selOpt = 1;
							}
							else
							{
								app.selOpt = 0;
							}
							listIdx = (int)app.selOdr;
							app.have_item_list_max = 0;
							app.mnuMax = 0;
							for (i = 0; i < gameSystem.KEY_DIR_2; i++)
							{
								app.shop_price_list[i] = 0;
							}
							if (this.gatya_category_tbl[categoryRow, (int)app.selEqu] == 0 || this.gatya_category_tbl[categoryRow, (int)app.selEqu] == 2)
							{
								// Each row i of the table is copied flat into have_item_list,
								// starting at have_item_list_max. shop_price_list[i] counts the
								// row's entries, and mnuMax counts rows whose gatya_rare_tbl[0]
								// value is positive.
								for (i = 0; i < this.gatya_item_tbl[(int)app.selOpt][listIdx].Length; i++)
								{
									count = 0;
									for (int j = 0; j < this.gatya_item_tbl[(int)app.selOpt][listIdx][i].Length; j++)
									{
										app.have_item_list[(int)app.have_item_list_max + count] = this.gatya_item_tbl[(int)app.selOpt][listIdx][i][j];
										app.shop_price_list[i] += 1;
										count++;
									}
									// have_item_list_max is the start of the next row, a fixed
									// KEY_DIR_6 slots per row, so each row must hold at most
									// KEY_DIR_6 entries or it overlaps the next one.
									app.have_item_list_max = (short)((i + 1) * gameSystem.KEY_DIR_6);
									if (this.gatya_rare_tbl[0][(int)app.selOpt][i] > 0)
									{
										app.mnuMax += 1;
									}
								}
								this.gatya_item_draw_cnt = 2;
								// Rows are drawn two per page, so the page count is the row count
								// rounded up over 2. For example, 5 rows give (5 + 1) / 2 = 3
								// pages, which adds 2 to mnuMax.
								this.gatya_item_page = (i + (this.gatya_item_draw_cnt - 1)) / this.gatya_item_draw_cnt;
								app.mnuMax += (short)(this.gatya_item_page - 1);
							}
							else
							{
								// Category 1 puts each item of each group c in a block of 7 slots,
								// padding unused slots with -1. listIdx then moves to
								// have_item_list_max * 7, for example 21 after three items.
								for (int c = 0; c < this.gatya_seed_item_tbl[(int)app.selOpt].Length; c++)
								{
									count = 0;
									for (i = 0; i < this.gatya_seed_item_tbl[(int)app.selOpt][c].Length; i++)
									{
										int j;
										for (j = 0; j < this.gatya_seed_item_tbl[(int)app.selOpt][c][i].Length; j++)
										{
											app.have_item_list[listIdx + j] = this.gatya_seed_item_tbl[(int)app.selOpt][c][i][j];
										}
										for (; j < 7; j++)
										{
											app.have_item_list[listIdx + j] = -1;
										}
										app.have_item_list_max += 1;
										listIdx = (int)(app.have_item_list_max * 7);
										count++;
									}
									// shop_price_list[c] takes the item count of group c, and the
									// group adds a page only when its gatya_rare_tbl[3] value is
									// positive.
									if (this.gatya_rare_tbl[3][(int)app.selOpt][c] > 0)
									{
										app.shop_price_list[c] = count;
										app.mnuMax += 1;
									}
								}
							}
							this.menu_flick_init(app);
							this.page_window_touch_init(app);
						}
					}
					// menu_flick_ctrl advances itemIdxSta by reference on every call. When it
					// returns nonzero with a jump index stored, that page is taken and the index
					// reset to -1, so it applies once.
					flickRes = this.menu_flick_ctrl(app, ref app.itemIdxSta, 1);
					if (flickRes != 0 && app.menu_flick_jump_idx >= 0)
					{
						app.itemIdxSta = (sbyte)app.menu_flick_jump_idx;
						app.menu_flick_jump_idx = -1;
					}
				}
				else if (app.selItm == 3)
				{
					// Step 3 only waits for soft key 1, which returns to step 0 as a ticket draw.
					if ((app.joyTrg & gameSystem._KEY_DIR_SOFT1) != 0L)
					{
						this.snd_req_sub(app, gameSystem.KEY_DIR_10, 1);
						app.selItm = 0;
						app.kakin_gatya_flg = 1;
					}
				}
				else if (app.selItm == 5)
				{
					// Step 5 shows a draw result in three sub-steps held in genCnt: 0 while
					// req_efe_idx or GatyaObject is active, 1 while the result text is shown, and
					// 2 for the question that can draw again.
					if ((int)app.genCnt == 0)
					{
						if (req_efe_idx != 0)
						{
							// A confirm or a release on _KEY_DIR_4 while req_efe_idx is set skips
							// the effect. Its objects are destroyed, and the effect and
							// camera-shake state are cleared.
							if ((app.joyTrg & 1280L) != 0L || (app.joyOldOffTrg & gameSystem._KEY_DIR_4) != 0L)
							{
								this.snd_req_sub(app, gameSystem.KEY_DIR_10, 1);
								this.draw_2d_req_init(app);
								string[][][] array = new string[][][]
								{
									new string[][]
									{
										new string[]
										{
											"ef400",
											"ef251"
										},
										new string[]
										{
											"ef401",
											"ef252"
										},
										new string[]
										{
											"ef402",
											"ef253"
										},
										new string[]
										{
											"ef403",
											"ef254"
										},
										new string[]
										{
											"ef404",
											"ef255"
										},
										new string[]
										{
											"ef405",
											"ef254"
										}
									},
									new string[][]
									{
										new string[]
										{
											"ef400",
											"ef251"
										},
										new string[]
										{
											"ef401",
											"ef252"
										},
										new string[]
										{
											"ef402",
											"ef253"
										},
										new string[]
										{
											"ef403",
											"ef254"
										},
										new string[]
										{
											"ef404",
											"ef255"
										},
										new string[]
										{
											"ef405",
											"ef254"
										}
									}
								};
								// Names come from array[kakin_gatya_mode][gatya_rare +
								// rareOffset], and a non-ticket draw moves one row down. For
								// example, mode 0, gatya_rare 2 and kakin_gatya_flg 2 read row 3,
								// destroying "ef403(Clone)" and "ef254(Clone)".
								int rareOffset = 0;
								if ((int)app.kakin_gatya_flg != 1)
								{
									rareOffset = 1;
								}
								for (i = 0; i < array[(int)app.kakin_gatya_mode][(int)app.gatya_rare + rareOffset].Length; i++)
								{
									GameObject gameObject = GameObject.Find(array[(int)app.kakin_gatya_mode][(int)app.gatya_rare + rareOffset][i] + "(Clone)");
									if (gameObject != null)
									{
										UnityEngine.Object.Destroy(gameObject);
									}
								}
								// A single draw shows its chain (anime_link_tbl row gatya_rare +
								// rareOffset, drawn as 5100 + that row) as "ef5106(Clone)" and the
								// like, which the names above miss: those are removed too, or their
								// star2 would give back a req_efe_idx slot after the clear below.
								if (this.GatyaObject == null)
								{
									int[] chain = anime_link_tbl[(int)app.gatya_rare + rareOffset];
									// The chain holds pairs ending with -1 at an even index. Each
									// first value is padded to at least three digits, so 5106
									// gives "ef5106(Clone)" and 42 would give "ef042(Clone)".
									for (i = 0; chain[i * 2] != -1; i++)
									{
										GameObject step = GameObject.Find("ef" + string.Format("{0:D3}", chain[i * 2]) + "(Clone)");
										if (step != null)
										{
											UnityEngine.Object.Destroy(step);
										}
									}
								}
								// Clearing req_efe_idx ends the skip path, and genCnt 1 lets the
								// text below be built in this same frame.
								req_efe_idx = 0;
								req_efe_idx2 = 0;
								req_star3_efe_delete = false;
								cam_shake_set_id = -1;
								cam_shake_flg = false;
								cam_shake_time = 0;
								app.genCnt = 1;
								if (this.GatyaObject != null)
								{
									this.GatyaObject.EndAnimation();
								}
							}
						}
						else if (this.GatyaObject == null)
						{
							// With req_efe_idx 0 and no GatyaObject, genCnt moves to 1 without any
							// input.
							app.genCnt = 1;
						}
						// The result text is built only on the call where genCnt becomes 1, inside
						// the genCnt-0 branch, so it is written once per draw.
						if ((int)app.genCnt == 1)
						{
							if ((int)app.kakin_gatya_mode == 0)
							{
								// Mode 0 shows one result from renzoku_wep_idx_save[0]. A nakama
								// item uses gatya_nakama_str; an index of 140 or more shows a DEF
								// value from amr_def_tbl[index - 140], so 145 reads entry 5;
								// anything else is read as a weapon.
								if (this.gatya_nakama_item_check((int)app.renzoku_wep_idx_save[0]))
								{
									app.code_put_work_str[0] = app.gatya_nakama_str;
								}
								else if (app.renzoku_wep_idx_save[0] >= 140)
								{
									if (japan)
									{
										app.code_put_work_str[0] = string.Format("{0}を手に入れました！防御値{1}", item_nam_tbl[(int)app.renzoku_wep_idx_save[0]], this.get_str_large_num(app, this.amr_def_tbl[(int)(app.renzoku_wep_idx_save[0] - 140)], 1));
									}
									else
									{
										app.code_put_work_str[0] = string.Format("{0} received! DEF {1}", e_item_nam_tbl[(int)app.renzoku_wep_idx_save[0]], this.get_str_large_num(app, this.amr_def_tbl[(int)(app.renzoku_wep_idx_save[0] - 140)], 1));
									}
								}
								else
								{
									// The weapon is unpacked from scr_hensu[1860 + selUse]: the
									// low byte plus 80 is the kind, and bits 8 to 15 are the
									// number. For example, 0x0203 gives kind 83 and number 2.
									int wepKind = (short)(app.scr_hensu[(int)(1860 + app.selUse)] & 255) + 80;
									int wep_no = (short)(app.scr_hensu[(int)(1860 + app.selUse)] >> 8 & 255);
									if (japan)
									{
										app.code_put_work_str[0] = string.Format("{0}を手に入れました！攻撃値{1}", this.get_wep_name_code(app, wepKind, this.get_wep_param(app, wep_no, 1), this.get_wep_slot_num(app, wep_no), 0), this.get_str_large_num(app, this.get_wep_atk(app, wepKind, wep_no, 3, 0), 1));
									}
									else
									{
										app.code_put_work_str[0] = string.Format("{0} received! ATK {1}", this.get_wep_name_code(app, wepKind, this.get_wep_param(app, wep_no, 1), this.get_wep_slot_num(app, wep_no), 0), this.get_str_large_num(app, this.get_wep_atk(app, wepKind, wep_no, 3, 0), 1));
									}
								}
							}
							else if (app.gatya_renzoku_flg != 0)
							{
								// With gatya_renzoku_flg set, the count comes from
								// renzoku_wep_idx_save[selUse]. Names come from
								// renzoku_item_no_save, and each amount goes to generate_data[3 +
								// 2i], so entry 2 writes index 7.
								app.generate_data[0] = (short)app.renzoku_wep_idx_save[(int)app.selUse];
								for (i = 0; i < (int)app.generate_data[0]; i++)
								{
									if (japan)
									{
										app.code_put_work_str[i] = item_nam_tbl[(int)app.renzoku_item_no_save[(int)app.selUse, i]];
									}
									else
									{
										app.code_put_work_str[i] = e_item_nam_tbl[(int)app.renzoku_item_no_save[(int)app.selUse, i]];
									}
									app.generate_data[3 + i * 2] = app.renzoku_item_num_save[(int)app.selUse, i];
								}
							}
							else
							{
								// Otherwise the count already in generate_data[0] is used, and
								// item i's index is read from generate_data[2 + 2i].
								for (i = 0; i < (int)app.generate_data[0]; i++)
								{
									if (japan)
									{
										app.code_put_work_str[i] = item_nam_tbl[(int)app.generate_data[2 + i * 2]];
									}
									else
									{
										app.code_put_work_str[i] = e_item_nam_tbl[(int)app.generate_data[2 + i * 2]];
									}
								}
							}
						}
					}
					else if ((int)app.genCnt == 1)
					{
						// A confirm or a release on _KEY_DIR_0 leaves the result text.
						if ((app.joyTrg & 1280L) != 0L || (app.joyOldOffTrg & gameSystem._KEY_DIR_0) != 0L)
						{
							this.snd_req_sub(app, gameSystem.KEY_DIR_10, 1);
							// An event draw ends the whole shop with the same writes as the
							// top-level soft-key exit when kakin_shop_flg is 0.
							if (app.gatya_event_flg != 0)
							{
								app.selSys = 0;
								app.kakin_gatya_flg = 0;
								app.kakin_shop_flg = 0;
								app.gatya_event_flg = 0;
								app.genFlg = 0;
								app.scr_hensu[437] = 1;
								app.scr_hensu[438] = 0;
								app.cptDrw &= -67108865;
								app.not_flip_cnt = 1;
							}
							else
							{
								// Otherwise capacity decides. A full weapon count in mode 0, or a
								// nonzero get_have_seed_max for one item in mode 1, goes to the
								// five-frame notice of step 6. Otherwise the question opens with
								// selPos 1, the answer that draws again.
								if ((int)app.kakin_gatya_mode == 0)
								{
									if (this.get_have_wep_num(app) >= this.get_now_wep_have_max(app))
									{
										app.selItm = 6;
										app.genFlg = 1;
										app.genCnt = 5;
										app.sftKeyChg = 3;
									}
									else
									{
										app.genCnt = 2;
										app.selPos = 1;
									}
								}
								else
								{
									seedOver = this.get_have_seed_max(app, (int)(app.kakin_gatya_flg - 1), 1);
									if (seedOver != 0)
									{
										app.selItm = 6;
										app.genFlg = 1;
										app.genCnt = 5;
										app.sftKeyChg = 3;
									}
									else
									{
										app.genCnt = 2;
										app.selPos = 1;
									}
								}
								// Results with gatya_rare 2 or more call twitter_req with
								// gatya_rare - 1, so 3 gives 2.
								if ((int)app.gatya_rare >= 2)
								{
									this.twitter_req(app, 1 + (int)app.gatya_rare - 2);
								}
							}
						}
					}
					else
					{
						// A release on bit 34 or 35 (51539607552) sets selPos from get_sc_key_idx
						// minus KEY_DIR_6 and confirms.
						if ((app.joyCnt & 1225L) == 0L && (app.joyOldOffTrg & 51539607552L) != 0L)
						{
							app.selPos = (short)(this.get_sc_key_idx(app.joyOldOffTrg & 51539607552L) - gameSystem.KEY_DIR_6);
							tapAct = 1;
						}
						if ((app.joyTrg & 1280L) != 0L || tapAct != 0)
						{
							app.joyTrg &= -1025L;
							this.snd_req_sub(app, gameSystem.KEY_DIR_10, 1);
							// Only selPos 1 without soft key 1 draws again; every other confirm
							// clears gatya_renzoku_flg and returns to step 0. The checks below
							// repeat those of step 0 for the same draw kind, and on failure the
							// question stays open behind the dialog.
							if ((app.joyTrg & gameSystem._KEY_DIR_SOFT1) == 0L && (int)app.selPos == 1)
							{
								if (app.gatya_renzoku_flg != 0)
								{
									if ((int)app.kakin_gatya_mode == 0)
									{
										// For ticket draws, the count of item 244 must cover
										// gatya_10_price_tbl[0]. For example, holding 10 against a
										// price of 11 gives -1 and refuses.
										if ((int)app.kakin_gatya_flg == 1 && this.get_have_item_num(app, 244, 0) - this.gatya_10_price_tbl[0] < 0)
										{
											app.dialogFlg = 4;
											if (japan)
											{
												this.dialog(app, "ギフトチケットが足りません！");
											}
											else
											{
												this.dialog(app, "Insufficient Tickets!");
											}
											app.not_flip_cnt = 1;
										}
										else if (this.get_have_wep_num(app) + this.gacha_renzoku_max_get(app) > this.get_now_wep_have_max(app))
										{
											app.dialogFlg = 4;
											if (japan)
											{
												this.dialog(app, "武器が持ちきれません！");
											}
											else
											{
												this.dialog(app, "Cannot carry anymore weapons!");
											}
											app.not_flip_cnt = 1;
										}
										else if ((int)app.kakin_gatya_flg == 2 && this.kakin_dat_get(app) < this.gatya_10_price_tbl[1])
										{
											app.dialogFlg = 4;
											if (japan)
											{
												app.diaSubStr = string.Format("【武具と仲間召喚】{0}回で天星石{1}個必要です。", this.get_str_large_num(app, 11, 1), this.get_str_large_num(app, this.gatya_10_price_tbl[1], 1));
												this.dialog(app, "天星石が足りません！");
											}
											else
											{
												app.diaSubStr = string.Format("{1} ALP are required to play {0} times.", this.get_str_large_num(app, 11, 1), this.get_str_large_num(app, this.gatya_10_price_tbl[1], 1));
												this.dialog(app, "Insufficient ALP!");
											}
											app.not_flip_cnt = 1;
										}
										else
										{
											app.selItm = 5;
											app.genFlg = 0;
											app.genCnt = 0;
											app.selEqu = 0;
											app.gatya_rare = this.gatya_play(app, (byte)((int)app.kakin_gatya_flg), out app.selUse, false);
										}
									}
									else
									{
										// Mode-1 repeats ask get_have_seed_max about 11 items; a
										// nonzero result carries an item index in its low 16 bits
										// for the message.
										seedOver = this.get_have_seed_max(app, (int)(app.kakin_gatya_flg - 1), 11);
										if (seedOver != 0)
										{
											app.dialogFlg = 4;
											if (japan)
											{
												app.diaSubStr = "可能性があります！";
												// The value above KEY_DIR_2 bits is compared with 1,
												// and more than 1 picks the "etc." form of the
												// message.
												if ((seedOver >> gameSystem.KEY_DIR_2 & 65535) > 1)
												{
													this.dialog(app, item_nam_tbl[seedOver & 65535] + "等が持ちきれなくなる");
												}
												else
												{
													this.dialog(app, item_nam_tbl[seedOver & 65535] + "が持ちきれなくなる");
												}
											}
											else
											{
												app.diaSubStr = " is possible!";
												if ((seedOver >> gameSystem.KEY_DIR_2 & 65535) > 1)
												{
													this.dialog(app, e_item_nam_tbl[seedOver & 65535] + ", etc. cannot be carried!");
												}
												else
												{
													this.dialog(app, e_item_nam_tbl[seedOver & 65535] + " cannot be carried!");
												}
											}
											app.not_flip_cnt = 1;
										}
										else if ((int)app.kakin_gatya_flg == 2 && this.kakin_dat_get(app) < this.gatya_10_price_tbl[2])
										{
											app.dialogFlg = 4;
											if (japan)
											{
												app.diaSubStr = string.Format("【使い魔・カード召喚】{0}回で天星石{1}個必要です。", this.get_str_large_num(app, 11, 1), this.get_str_large_num(app, this.gatya_10_price_tbl[2], 1));
												this.dialog(app, "天星石が足りません！");
											}
											else
											{
												app.diaSubStr = string.Format("{1} ALP are required to play {0} times.", this.get_str_large_num(app, 11, 1), this.get_str_large_num(app, this.gatya_10_price_tbl[2], 1));
												this.dialog(app, "Insufficient ALP!");
											}
											app.not_flip_cnt = 1;
										}
										else
										{
											app.selItm = 5;
											app.genFlg = 0;
											app.genCnt = 0;
											app.selEqu = 0;
											app.gatya_rare = this.gatya_play(app, (byte)((int)app.kakin_gatya_flg), out app.selUse, false);
										}
									}
								}
								else if ((int)app.kakin_gatya_mode == 0)
								{
									// Single repeats need at least one item 244 for ticket draws.
									// Paid draws in mode 0 need gatya_price_tbl[selOpt] points
									// unless GetTicket reports a positive count.
									if ((int)app.kakin_gatya_flg == 1 && this.get_have_item_num(app, 244, 0) <= 0)
									{
										app.dialogFlg = 4;
										if (japan)
										{
											this.dialog(app, "ギフトチケットが足りません！");
										}
										else
										{
											this.dialog(app, "Insufficient Tickets!");
										}
										app.not_flip_cnt = 1;
									}
									else if ((int)app.kakin_gatya_flg == 2 && this.kakin_dat_get(app) < this.gatya_price_tbl[(int)app.selOpt] && this.GetTicket(app) <= 0)
									{
										app.dialogFlg = 4;
										if (japan)
										{
											app.diaSubStr = string.Format("【武具と仲間召喚】１回で天星石{0}個必要です。", this.get_str_large_num(app, this.gatya_price_tbl[(int)app.selOpt], 1));
											this.dialog(app, "天星石が足りません！");
										}
										else
										{
											app.diaSubStr = string.Format("{0} ALP are required to play each time.", this.get_str_large_num(app, this.gatya_price_tbl[(int)app.selOpt], 1));
											this.dialog(app, "Insufficient ALP!");
										}
										app.not_flip_cnt = 1;
									}
									else
									{
										app.selItm = 5;
										app.genFlg = 0;
										app.genCnt = 0;
										app.selEqu = 0;
										app.gatya_rare = this.gatya_play(app, (byte)((int)app.kakin_gatya_flg), out app.selUse, false);
									}
								}
								else if ((int)app.kakin_gatya_flg == 2 && this.kakin_dat_get(app) < this.gatya_price_tbl[3] && this.GetTicket(app) <= 0)
								{
									// Mode-1 single paid draws use gatya_price_tbl[3], with the
									// same GetTicket exception.
									app.dialogFlg = 4;
									if (japan)
									{
										app.diaSubStr = string.Format("【使い魔・カード召喚】１回で天星石{0}個必要です。", this.get_str_large_num(app, this.gatya_price_tbl[3], 1));
										this.dialog(app, "天星石が足りません！");
									}
									else
									{
										app.diaSubStr = string.Format("{0} ALP are required to play each time.", this.get_str_large_num(app, this.gatya_price_tbl[3], 1));
										this.dialog(app, "Insufficient ALP!");
									}
									app.not_flip_cnt = 1;
								}
								else
								{
									app.selItm = 5;
									app.genFlg = 0;
									app.genCnt = 0;
									app.selEqu = 0;
									app.gatya_rare = this.gatya_play(app, (byte)((int)app.kakin_gatya_flg), out app.selUse, false);
								}
							}
							else
							{
								// Any other answer returns to step 0 and clears gatya_renzoku_flg.
								app.sftKeyChg = 3;
								app.gatya_renzoku_flg = 0;
								app.genFlg = 0;
								app.selEqu = 0;
								app.selItm = 0;
							}
						}
						else if ((app.joyCnt & 192L) != 0L)
						{
							this.snd_req_sub(app, gameSystem.KEY_DIR_9, 1);
							app.selPos = (short)((int)(app.selPos + 1) & 1);
						}
					}
				}
				else
				{
					// Step 0, the main lottery page, has two pages (itemIdxSta 0 or 1), and
					// gatya_category_tbl row 1 gives each page's kind: 0 and 1 are paid draws, and
					// any other value is the ticket draw. During an event, flicks, soft key 1 and
					// page keys are ignored.
					pageMax = 2;
					categoryRow = 1;
					if (app.gatya_event_flg == 0)
					{
						flickRes = this.menu_flick_chk(app, (int)app.itemIdxSta, pageMax - 1);
						if (flickRes == 2)
						{
							this.menu_flick_set(app, 0, (int)app.itemIdxSta, 1, 1);
						}
						else if (flickRes == 3)
						{
							this.menu_flick_set(app, pageMax - 1, (int)app.itemIdxSta, 1, 1);
						}
					}
					else
					{
						flickRes = 0;
					}
					if (flickRes == 0)
					{
						// selCurSubPos is the button: 0 is one draw, 1 the draw checked against 11
						// weapons (10 on the ticket page), and 3 the bottom row, where selBtl
						// picks one of three. Left and right skip 2.
						int oldSubPos = (int)app.selCurSubPos;
						if ((app.joyCnt & 1225L) == 0L && (app.joyOldOffTrg & 1032192L) != 0L)
						{
							// For a release on bits 14 to 19 (1032192), indices below 2 pick a
							// draw button directly. Higher indices select row 3 with selBtl =
							// index - 2.
							int subKey = this.get_sc_key_idx(app.joyOldOffTrg & 1032192L);
							if (subKey < 2)
							{
								app.selCurSubPos = (short)subKey;
							}
							else
							{
								app.selCurSubPos = 3;
								app.selBtl = (short)(subKey - 2);
							}
							tapAct = 1;
						}
						if ((app.joyTrg & gameSystem._KEY_DIR_SOFT1) != 0L)
						{
							if (app.gatya_event_flg == 0)
							{
								this.snd_req_sub(app, gameSystem.KEY_DIR_10, 1);
								app.selSys = 0;
								app.kakin_gatya_flg = 0;
								app.sftKeyChg = 4;
								this.kakin_sel_ctrl_init(app, (int)app.selGrp);
							}
						}
						else if ((app.joyTrg & gameSystem._KEY_DIR_SELECT) != 0L || tapAct != 0)
						{
							app.joyTrg &= -1025L;
							// Button 2 confirms without a sound.
							if ((int)app.selCurSubPos != 2)
							{
								this.snd_req_sub(app, gameSystem.KEY_DIR_10, 1);
							}
							int canPlay = 0;
							if ((int)app.selCurSubPos == 0)
							{
								// One draw has different checks per category. Category 0 checks
								// weapon room, then points against gatya_price_tbl[0]. Category 1
								// checks room for one item, then gatya_price_tbl[3]. A positive
								// GetTicket waives the point check. Event draws skip every check
								// here except those of the ticket page.
								if (this.gatya_category_tbl[categoryRow, (int)app.itemIdxSta] == 0)
								{
									if (app.gatya_event_flg == 0 && this.get_have_wep_num(app) >= this.get_now_wep_have_max(app))
									{
										app.dialogFlg = 4;
										if (japan)
										{
											this.dialog(app, "武器が持ちきれません！");
										}
										else
										{
											this.dialog(app, "Cannot carry anymore weapons!");
										}
									}
									else if (app.gatya_event_flg == 0 && this.kakin_dat_get(app) < this.gatya_price_tbl[0] && this.GetTicket(app) <= 0)
									{
										app.dialogFlg = 4;
										if (japan)
										{
											app.diaSubStr = string.Format("【武具と仲間召喚】１回で天星石{0}個必要です。", this.get_str_large_num(app, this.gatya_price_tbl[0], 1));
											this.dialog(app, "天星石が足りません！");
										}
										else
										{
											app.diaSubStr = string.Format("{0} ALP are required to play each time.", this.get_str_large_num(app, this.gatya_price_tbl[0], 1));
											this.dialog(app, "Insufficient ALP!");
										}
									}
									else
									{
										// kakin_gatya_flg 2 marks a paid draw and 1 a ticket draw.
										// Later steps read it for prices and for the rareOffset of
										// the effect names.
										app.kakin_gatya_flg = 2;
										app.genFlg = 1;
										app.selEqu = 1;
										canPlay = 1;
									}
								}
								else if (this.gatya_category_tbl[categoryRow, (int)app.itemIdxSta] == 1)
								{
									seedOver = this.get_have_seed_max(app, 1, 1);
									if (app.gatya_event_flg == 0 && seedOver != 0)
									{
										app.dialogFlg = 4;
										if (japan)
										{
											app.diaSubStr = "可能性があります！";
											if ((seedOver >> gameSystem.KEY_DIR_2 & 65535) > 1)
											{
												this.dialog(app, item_nam_tbl[seedOver & 65535] + "等が持ちきれなくなる");
											}
											else
											{
												this.dialog(app, item_nam_tbl[seedOver & 65535] + "が持ちきれなくなる");
											}
										}
										else
										{
											app.diaSubStr = " is possible!";
											if ((seedOver >> gameSystem.KEY_DIR_2 & 65535) > 1)
											{
												this.dialog(app, e_item_nam_tbl[seedOver & 65535] + ", etc. cannot be carried!");
											}
											else
											{
												this.dialog(app, e_item_nam_tbl[seedOver & 65535] + " cannot be carried!");
											}
										}
									}
									else if (app.gatya_event_flg == 0 && this.kakin_dat_get(app) < this.gatya_price_tbl[3] && this.GetTicket(app) <= 0)
									{
										app.dialogFlg = 4;
										if (japan)
										{
											app.diaSubStr = string.Format("【使い魔・カード召喚】１回で天星石{0}個必要です。", this.get_str_large_num(app, this.gatya_price_tbl[3], 1));
											this.dialog(app, "天星石が足りません！");
										}
										else
										{
											app.diaSubStr = string.Format("{0} ALP are required to play each time.", this.get_str_large_num(app, this.gatya_price_tbl[3], 1));
											this.dialog(app, "Insufficient ALP!");
										}
									}
									else
									{
										app.kakin_gatya_flg = 2;
										app.genFlg = 1;
										app.selEqu = 1;
										canPlay = 1;
									}
								}
								else if (this.get_have_wep_num(app) >= this.get_now_wep_have_max(app))
								{
									app.dialogFlg = 4;
									if (japan)
									{
										this.dialog(app, "武器が持ちきれません！");
									}
									else
									{
										this.dialog(app, "Cannot carry anymore weapons!");
									}
								}
								else if (this.get_have_item_num(app, 244, 0) <= 0)
								{
									app.dialogFlg = 4;
									if (japan)
									{
										this.dialog(app, "ギフトチケットが足りません！");
									}
									else
									{
										this.dialog(app, "Insufficient Tickets!");
									}
								}
								else
								{
									app.kakin_gatya_flg = 1;
									app.genFlg = 1;
									app.selEqu = 1;
									canPlay = 1;
								}
								// A playable choice opens step 1 (selEqu 1, genFlg 1) for tickets,
								// or the paid confirm step 9 with genFlg 0. Category 0 takes
								// selOpt from the level, and category 1 switches to mode 1.
								if (canPlay != 0)
								{
									app.selOpt = 0;
									app.selOdr = 0;
									app.selItm = 1;
									app.gatya_renzoku_flg = 0;
									app.kakin_gatya_mode = 0;
									if ((int)app.kakin_gatya_flg == 2)
									{
										app.selItm = 9;
										app.genFlg = 0;
									}
									if (this.gatya_category_tbl[categoryRow, (int)app.itemIdxSta] == 0)
									{
										app.selOpt = (short)app.kakin_gatya_level;
									}
									else if (this.gatya_category_tbl[categoryRow, (int)app.itemIdxSta] == 1)
									{
										app.kakin_gatya_mode = 1;
									}
								}
							}
							else if ((int)app.selCurSubPos == 1)
							{
								if (this.gatya_category_tbl[categoryRow, (int)app.itemIdxSta] == 0)
								{
									// This draw needs room for 11 weapons and
									// gatya_10_price_tbl[1] points on category 0, and room for 11
									// items and gatya_10_price_tbl[2] on category 1. The ticket
									// page needs room for 10 weapons and gatya_10_price_tbl[0]
									// tickets. GetTicket waives nothing here.
									if (this.get_have_wep_num(app) + 11 > this.get_now_wep_have_max(app))
									{
										app.dialogFlg = 4;
										if (japan)
										{
											this.dialog(app, "武器が持ちきれません！");
										}
										else
										{
											this.dialog(app, "Cannot carry anymore weapons!");
										}
										app.not_flip_cnt = 1;
										app.genFlg = 1;
									}
									else if (this.kakin_dat_get(app) < this.gatya_10_price_tbl[1])
									{
										app.dialogFlg = 4;
										if (japan)
										{
											app.diaSubStr = string.Format("【武具と仲間召喚】{0}回で天星石{1}個必要です。", this.get_str_large_num(app, 11, 1), this.get_str_large_num(app, this.gatya_10_price_tbl[1], 1));
											this.dialog(app, "天星石が足りません！");
										}
										else
										{
											app.diaSubStr = string.Format("{1} ALP are required to play {0} times.", this.get_str_large_num(app, 11, 1), this.get_str_large_num(app, this.gatya_10_price_tbl[1], 1));
											this.dialog(app, "Insufficient ALP!");
										}
										app.not_flip_cnt = 1;
										app.genFlg = 1;
									}
									else
									{
										app.kakin_gatya_flg = 2;
										app.genFlg = 1;
										app.selEqu = 1;
										canPlay = 1;
									}
								}
								else if (this.gatya_category_tbl[categoryRow, (int)app.itemIdxSta] == 1)
								{
									seedOver = this.get_have_seed_max(app, 1, 11);
									if (seedOver != 0)
									{
										app.dialogFlg = 4;
										if (japan)
										{
											app.diaSubStr = "可能性があります！";
											if ((seedOver >> gameSystem.KEY_DIR_2 & 65535) > 1)
											{
												this.dialog(app, item_nam_tbl[seedOver & 65535] + "等が持ちきれなくなる");
											}
											else
											{
												this.dialog(app, item_nam_tbl[seedOver & 65535] + "が持ちきれなくなる");
											}
										}
										else
										{
											app.diaSubStr = " is possible!";
											if ((seedOver >> gameSystem.KEY_DIR_2 & 65535) > 1)
											{
												this.dialog(app, e_item_nam_tbl[seedOver & 65535] + ", etc. cannot be carried!");
											}
											else
											{
												this.dialog(app, e_item_nam_tbl[seedOver & 65535] + " cannot be carried!");
											}
										}
									}
									else if (this.kakin_dat_get(app) < this.gatya_10_price_tbl[2])
									{
										app.dialogFlg = 4;
										if (japan)
										{
											app.diaSubStr = string.Format("【使い魔・カード召喚】{0}回で天星石{1}個必要です。", this.get_str_large_num(app, 11, 1), this.get_str_large_num(app, this.gatya_10_price_tbl[2], 1));
											this.dialog(app, "天星石が足りません！");
										}
										else
										{
											app.diaSubStr = string.Format("{1} ALP are required to play {0} times.", this.get_str_large_num(app, 11, 1), this.get_str_large_num(app, this.gatya_10_price_tbl[2], 1));
											this.dialog(app, "Insufficient ALP!");
										}
									}
									else
									{
										app.kakin_gatya_flg = 2;
										app.genFlg = 1;
										app.selEqu = 1;
										canPlay = 1;
									}
								}
								else if (this.get_have_wep_num(app) + 10 > this.get_now_wep_have_max(app))
								{
									if (japan)
									{
										app.dialogFlg = 4;
										this.dialog(app, "武器が持ちきれません！");
									}
									else
									{
										app.dialogFlg = 4;
										this.dialog(app, "Cannot carry anymore weapons!");
									}
								}
								else if (this.get_have_item_num(app, 244, 0) - this.gatya_10_price_tbl[0] < 0)
								{
									app.dialogFlg = 4;
									if (japan)
									{
										this.dialog(app, "ギフトチケットが足りません！");
									}
									else
									{
										this.dialog(app, "Insufficient Tickets!");
									}
								}
								else
								{
									app.kakin_gatya_flg = 1;
									app.genFlg = 1;
									app.selEqu = 1;
									canPlay = 1;
								}
								if (canPlay != 0)
								{
									app.selOpt = 0;
									app.selOdr = 0;
									app.selItm = 1;
									app.gatya_renzoku_flg = 1;
									app.kakin_gatya_mode = 0;
									if ((int)app.kakin_gatya_flg == 2)
									{
										app.selItm = 9;
										app.genFlg = 0;
									}
									if (this.gatya_category_tbl[categoryRow, (int)app.itemIdxSta] == 0)
									{
										app.selOpt = (short)app.kakin_gatya_level;
									}
									else if (this.gatya_category_tbl[categoryRow, (int)app.itemIdxSta] == 1)
									{
										app.kakin_gatya_mode = 1;
									}
								}
							}
							else if ((int)app.selCurSubPos == 2)
							{
								// Button 2 only sets bit 44 (17592186044416) in joyTrg.
								app.joyTrg |= 17592186044416L;
							}
							else if ((int)app.selBtl == 0)
							{
								// On row 3, selBtl 0 opens step 3, 1 opens the contents list, and
								// 2 buys points.
								app.selItm = 3;
							}
							else if ((int)app.selBtl == 1)
							{
								app.selItm = 4;
								app.selAsk = 0;
								app.selOpt = 0;
								app.selOdr = 0;
								// The current page is kept in selEqu so that soft key 1 in step 4
								// can restore it, while itemIdxSta restarts at 0 for the list
								// pages.
								app.selEqu = (sbyte)app.itemIdxSta;
								this.menu_flick_init(app);
								this.page_window_touch_init(app);
								app.itemIdx = 0;
								app.itemIdxSta = 0;
								app.have_item_list_max = 0;
								app.mnuMax = 1;
								if (this.gatya_category_tbl[categoryRow, (int)app.selEqu] == 0)
								{
									app.selOpt = (short)(app.kakin_gatya_level + 1);
								}
								else if (this.gatya_category_tbl[categoryRow, (int)app.selEqu] == 1)
								{
									app.selOpt = 1;
								}
								else
								{
									app.selOpt = 0;
								}
								listIdx = (int)app.selOdr;
								for (i = 0; i < gameSystem.KEY_DIR_2; i++)
								{
									app.shop_price_list[i] = 0;
								}
								if (this.gatya_category_tbl[categoryRow, (int)app.selEqu] != 1)
								{
									for (i = 0; i < this.gatya_item_tbl[(int)app.selOpt][(int)app.selOdr].Length; i++)
									{
										count = 0;
										for (int j = 0; j < this.gatya_item_tbl[(int)app.selOpt][(int)app.selOdr][i].Length; j++)
										{
											app.have_item_list[(int)app.have_item_list_max + count] = this.gatya_item_tbl[(int)app.selOpt][(int)app.selOdr][i][j];
											app.shop_price_list[i] += 1;
											count++;
										}
										app.have_item_list_max = (short)((i + 1) * gameSystem.KEY_DIR_6);
									}
									// On entry mnuMax is 3 plus the extra pages. For example, 5
									// rows make 3 pages, so mnuMax is 3 + (3 - 1) = 5.
									app.mnuMax = 3;
									this.gatya_item_draw_cnt = 2;
									this.gatya_item_page = (i + (this.gatya_item_draw_cnt - 1)) / this.gatya_item_draw_cnt;
									app.mnuMax += (short)(this.gatya_item_page - 1);
								}
								else
								{
									// Uses the same layout as the tab-change rebuild, 7 slots per
									// item padded with -1, but mnuMax stays at 1 here.
									for (int c = 0; c < this.gatya_seed_item_tbl[(int)app.selOpt].Length; c++)
									{
										count = 0;
										for (i = 0; i < this.gatya_seed_item_tbl[(int)app.selOpt][c].Length; i++)
										{
											int j;
											for (j = 0; j < this.gatya_seed_item_tbl[(int)app.selOpt][c][i].Length; j++)
											{
												app.have_item_list[listIdx + j] = this.gatya_seed_item_tbl[(int)app.selOpt][c][i][j];
											}
											for (; j < 7; j++)
											{
												app.have_item_list[listIdx + j] = -1;
											}
											app.have_item_list_max += 1;
											listIdx = (int)(app.have_item_list_max * 7);
											count++;
										}
										if (this.gatya_rare_tbl[3][(int)app.selOpt][c] > 0)
										{
											app.shop_price_list[c] = count;
										}
									}
								}
							}
							else
							{
								// Points are only bought while fewer than 99999 are held.
								// memoPhaseKakinShop and selGrp are both set to 1, and that value
								// goes to requestGoKakinPointThread; group 2 passes
								// memoPhaseKakinShop again on a yes answer.
								int havePoint = this.kakin_dat_get(app);
								if (havePoint < 99999)
								{
									memoPhaseKakinShop = app.selGrp = 1;
									this.requestGoKakinPointThread(app, (int)app.selGrp, memoPhaseKakinShop);
									this.changePhaseKakinShop(app, 1);
								}
							}
						}
						else if ((app.joyCnt & 128L) != 0L || (app.joyTrg & gameSystem._KEY_DIR_SC_UP) != 0L)
						{
							int moved = 0;
							if (app.gatya_event_flg == 0)
							{
								// Held up on row 3 cycles selBtl backwards, since (selBtl + 2) % 3
								// turns 0 into 2 and 2 into 1. Otherwise, and for the scroll
								// button, the page changes and the cursor returns to button 0.
								if ((app.joyCnt & 128L) != 0L && (int)app.selCurSubPos == 3)
								{
									app.selBtl = (short)(((int)app.selBtl + 2) % 3);
									moved = 1;
								}
								else
								{
									app.selCurSubPos = 0;
									if (app.itemIdxSta > 0)
									{
										app.menu_pos_add_x = 0;
										app.menu_pos_spd_x = 1;
									}
									else
									{
										this.menu_flick_set(app, pageMax - 1, (int)app.itemIdxSta, 1, 1);
									}
									moved = 1;
								}
							}
							if (moved != 0)
							{
								this.snd_req_sub(app, gameSystem.KEY_DIR_9, 1);
							}
						}
						else if ((app.joyCnt & 64L) != 0L || (app.joyTrg & gameSystem._KEY_DIR_SC_DN) != 0L)
						{
							int moved = 0;
							if (app.gatya_event_flg == 0)
							{
								if ((app.joyCnt & 64L) != 0L && (int)app.selCurSubPos == 3)
								{
									// Held down on row 3 cycles forward, since (selBtl + 1) % 3
									// turns 2 into 0.
									app.selBtl = (short)(((int)app.selBtl + 1) % 3);
									moved = 1;
								}
								else
								{
									app.selCurSubPos = 0;
									if ((int)app.itemIdxSta < pageMax - 1)
									{
										app.menu_pos_add_x = 0;
										app.menu_pos_spd_x = -1;
									}
									else
									{
										this.menu_flick_set(app, 0, (int)app.itemIdxSta, 1, 1);
									}
									moved = 1;
								}
							}
							if (moved != 0)
							{
								this.snd_req_sub(app, gameSystem.KEY_DIR_9, 1);
							}
						}
						else
						{
							if ((app.joyCnt & 1L) != 0L)
							{
								// Left steps over button 2, and during events over button 1 too.
								// From 3 it lands on 1, or on 0 in an event, and below 0 it wraps
								// to 3.
								app.selCurSubPos -= 1;
								if (app.gatya_event_flg != 0 && (int)app.selCurSubPos == 2)
								{
									app.selCurSubPos -= 1;
								}
								else if ((int)app.selCurSubPos == 2)
								{
									app.selCurSubPos -= 1;
								}
								if (app.gatya_event_flg != 0 && (int)app.selCurSubPos == 1)
								{
									app.selCurSubPos -= 1;
								}
								if ((int)app.selCurSubPos < 0)
								{
									app.selCurSubPos = 3;
								}
							}
							else if ((app.joyCnt & 8L) != 0L)
							{
								// Right works the same way. From 0 it lands on 1, or skips 1 and 2
								// to 3 in an event. From 1 it skips 2 to 3, and 4 wraps to 0.
								app.selCurSubPos += 1;
								if (app.gatya_event_flg != 0 && (int)app.selCurSubPos == 1)
								{
									app.selCurSubPos += 1;
								}
								if (app.gatya_event_flg != 0 && (int)app.selCurSubPos == 2)
								{
									app.selCurSubPos += 1;
								}
								else if ((int)app.selCurSubPos == 2)
								{
									app.selCurSubPos += 1;
								}
								if ((int)app.selCurSubPos >= 4)
								{
									app.selCurSubPos = 0;
								}
							}
							if (oldSubPos != (int)app.selCurSubPos)
							{
								// Moving into row 3 by left or right resets selBtl to 0, since
								// neither move stops on button 2.
								if (oldSubPos != 2 && (int)app.selCurSubPos == 3)
								{
									app.selBtl = 0;
								}
								this.snd_req_sub(app, gameSystem.KEY_DIR_9, 1);
							}
						}
					}
					flickRes = this.menu_flick_ctrl(app, ref app.itemIdxSta, 1);
					if (flickRes != 0 && app.menu_flick_jump_idx >= 0)
					{
						app.itemIdxSta = (sbyte)app.menu_flick_jump_idx;
						app.menu_flick_jump_idx = -1;
					}
					// The point-shop button is drawn only outside events.
					if (app.gatya_event_flg == 0)
					{
						this.requestDrawButtonKakinPointShop(app, 0);
					}
				}
			}
			else if (app.selGrp == 2)
			{
				// Group 2 asks whether to buy points. A release on bit 14 or 15 sets selAsk and
				// confirms at once, even on the answer already selected.
				if ((app.joyCnt & 1225L) == 0L && (app.joyOldOffTrg & 49152L) != 0L)
				{
					keyIdx = this.get_sc_key_idx(app.joyOldOffTrg & 49152L);
					if (app.selAsk != keyIdx)
					{
						app.selAsk = (sbyte)keyIdx;
					}
					tapAct = 1;
				}
				if ((app.joyTrg & gameSystem._KEY_DIR_SOFT1) != 0L)
				{
					this.snd_req_sub(app, gameSystem.KEY_DIR_10, 1);
					this.returnPhasePointShop(app);
				}
				else if ((app.joyTrg & gameSystem._KEY_DIR_SELECT) != 0L || tapAct != 0)
				{
					this.snd_req_sub(app, gameSystem.KEY_DIR_10, 1);
					// A yes answer sends the request with memoPhaseKakinShop. Soft key 1 and a no
					// answer both go back through returnPhasePointShop.
					if (app.selAsk != 0)
					{
						this.requestGoKakinPointThread(app, (int)app.selGrp, memoPhaseKakinShop);
					}
					else
					{
						this.returnPhasePointShop(app);
					}
				}
				else if ((app.joyOldOffTrg & 192L) != 0L)
				{
					// Unlike group 3, this toggle reads the released bits 64 and 128 from
					// joyOldOffTrg.
					this.snd_req_sub(app, gameSystem.KEY_DIR_9, 1);
					app.selAsk = (sbyte)((int)(app.selAsk + 1) & 1);
				}
			}
			else if (app.selGrp == 3)
			{
				// Group 3 asks the same question, but passes -1 as the last argument and returns
				// plainly to the group list.
				if ((app.joyCnt & 1225L) == 0L && (app.joyOldOffTrg & 49152L) != 0L)
				{
					keyIdx = this.get_sc_key_idx(app.joyOldOffTrg & 49152L);
					if (app.selAsk != keyIdx)
					{
						app.selAsk = (sbyte)keyIdx;
					}
					tapAct = 1;
				}
				if ((app.joyTrg & gameSystem._KEY_DIR_SOFT1) != 0L)
				{
					this.snd_req_sub(app, gameSystem.KEY_DIR_10, 1);
					app.selSys = 0;
					app.sftKeyChg = 4;
				}
				else if ((app.joyTrg & gameSystem._KEY_DIR_SELECT) != 0L || tapAct != 0)
				{
					this.snd_req_sub(app, gameSystem.KEY_DIR_10, 1);
					if (app.selAsk != 0)
					{
						this.requestGoKakinPointThread(app, (int)app.selGrp, -1);
					}
					else
					{
						app.selSys = 0;
						app.sftKeyChg = 4;
					}
				}
				else if ((app.joyTrg & 192L) != 0L)
				{
					this.snd_req_sub(app, gameSystem.KEY_DIR_9, 1);
					app.selAsk = (sbyte)((int)(app.selAsk + 1) & 1);
				}
			}
			else if (app.selGrp == 4)
			{
				// A nonzero web_view_ctrl result closes the view and returns to the group list.
				if (this.web_view_ctrl(app) != 0)
				{
					this.snd_req_sub(app, gameSystem.KEY_DIR_10, 1);
					app.selSys = 0;
					app.sftKeyChg = 4;
				}
			}
			else if (app.selGrp == 5)
			{
				// Group 5 asks about saving, and a release on bit 14 or 15 answers directly.
				if ((app.joyCnt & 1225L) == 0L && (app.joyOldOffTrg & 49152L) != 0L)
				{
					keyIdx = this.get_sc_key_idx(app.joyOldOffTrg & 49152L);
					app.selAsk = (sbyte)keyIdx;
					tapAct = 1;
				}
				if ((app.joyTrg & gameSystem._KEY_DIR_SOFT1) != 0L)
				{
					this.snd_req_sub(app, gameSystem.KEY_DIR_10, 1);
					// Cancel with title_jump 0 leaves to the field when scr_hensu[438] is 9, and
					// otherwise returns to the group list. With title_jump set, it restores gamPha
					// and the music kept in bk_gamPha and bk_bgm.
					if (app.title_jump == 0)
					{
						if ((int)app.scr_hensu[438] == 9)
						{
							app.scr_hensu[437] = 1;
							app.scr_hensu[438] = 0;
						}
						else
						{
							app.selSys = 0;
							app.sftKeyChg = 4;
						}
					}
					else
					{
						app.title_jump = 0;
						app.gamPha = app.bk_gamPha;
						this.bgm_req(app, app.bk_bgm);
						app.selSys = 0;
						app.sftKeyChg = 0;
						app.sftKeyChg2 = 0;
						app.not_flip_cnt = 2;
					}
				}
				else if ((app.joyTrg & gameSystem._KEY_DIR_SELECT) != 0L || tapAct != 0)
				{
					this.snd_req_sub(app, gameSystem.KEY_DIR_10, 1);
					// Answer 0 opens the save list, or, with title_jump set, calls review_jump_set
					// before the same restore. Any other answer acts like cancel, except that
					// not_flip_cnt is left unchanged.
					if (app.selAsk == 0)
					{
						if (app.title_jump == 0)
						{
							this.kakin_menu_save_init(app, 0);
						}
						else
						{
							this.review_jump_set(app);
							app.title_jump = 0;
							app.gamPha = app.bk_gamPha;
							this.bgm_req(app, app.bk_bgm);
							app.selSys = 0;
							app.sftKeyChg = 0;
							app.sftKeyChg2 = 0;
						}
					}
					else if (app.title_jump == 0)
					{
						if ((int)app.scr_hensu[438] == 9)
						{
							app.scr_hensu[437] = 1;
							app.scr_hensu[438] = 0;
						}
						else
						{
							app.selSys = 0;
							app.sftKeyChg = 4;
						}
					}
					else
					{
						app.title_jump = 0;
						app.gamPha = app.bk_gamPha;
						this.bgm_req(app, app.bk_bgm);
						app.selSys = 0;
						app.sftKeyChg = 0;
						app.sftKeyChg2 = 0;
					}
				}
				else if ((app.joyTrg & 9L) != 0L)
				{
					this.snd_req_sub(app, gameSystem.KEY_DIR_9, 1);
					app.selAsk = (sbyte)((int)(app.selAsk + 1) & 1);
				}
			}
		}
		// Releases the input lock for every path that reaches the end.
		this.returnLockJoy(app);
	}
}

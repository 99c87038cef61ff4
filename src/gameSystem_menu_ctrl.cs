/*
 * Handles one frame of in-game menu input for a GameLib instance. It turns the key and touch masks
 * joyTrg, joyOldOffTrg and joyCnt into changes of the menu state kept on app: the mnuFlg layer
 * bits, cursor fields such as selMnu, selUse and show_chr, and countdowns such as menu_act_time
 * and use_item_wait_cnt. Item and skill use write their results straight into the scr_hensu array,
 * mostly through sint_get2, sint_add2 and sint_set2, and report through dialog with dialogFlg set
 * to 2. An open submenu is driven through menu_exec, and a new one is started through a table of
 * init delegates indexed by selMnu, while cptDrw gathers redraw bits as the frame goes.
 */
using System;

public partial class gameSystem
{
	/// <summary>
	/// Runs once per frame while the in-game menu is up. The branches go in priority order: the
	/// close countdown, item use (mnuFlg bits 128 or 268435456), skill use (bit 8192), an open
	/// submenu (KEY_DIR_2, value 16), cancel, confirm or touch, and finally cursor movement. The method ends by
	/// OR-ing mnuFlg into cptDrw.
	/// </summary>
	private void menu_ctrl(gameSystem.GameLib app)
	{
		// touchAct carries what a tap meant from the tap-decoding step to the action step in the
		// same frame; 0 means no special tap, and each branch gives its own meaning to 1 and up,
		// so it must be set before the confirm tests read it.
		var touchAct = 0;
		// While mnuFlg bit 1048576 is set the soft-key layout is left alone; otherwise sftKeyChg
		// is reset to 3 each frame and later branches may overwrite it, so the last write in the
		// frame wins.
		if ((app.mnuFlg & 1048576) == 0)
		{
			if (app.kakin_shop_flg == 0 || app.kakin_shop_flg == 2)
			{
				app.sftKeyChg = 3;
				// Soft keys are hidden (0) while selMnu 7 has an effect drawing or the menu is
				// still sliding sideways (menu_pos_spd_x nonzero).
				if (app.selMnu == 7 && app.efe_draw_flg != 0 || app.menu_pos_spd_x != 0)
				{
					app.sftKeyChg = 0;
				}
			}
		}
		// menu_stat_img_set_flg packs a frame wait in its high nibble and an image index in its
		// low nibble; the wait drops by one each frame and the whole flag is cleared when it
		// reaches zero. Example: 0x23 (wait 2, index 3) becomes 0x13, then 0.
		if (this.menu_stat_img_set_flg != 0)
		{
			var imgWait = this.menu_stat_img_set_flg >> 4 & 15;
			var imgIdx = this.menu_stat_img_set_flg & 15;
			imgWait--;
			if (imgWait == 0)
			{
				this.menu_stat_img_set_flg = 0;
			}
			else
			{
				// Repacks the lowered wait with the unchanged index, so the index survives until
				// the wait runs out.
				this.menu_stat_img_set_flg = (sbyte)((imgWait & 15) << 4 | (imgIdx & 15));
			}
		}
		// menu_act_time is a close countdown and blocks the rest of the else-if chain while
		// nonzero. Negative values only count up to zero with soft keys hidden; positive values
		// count down and close the menu on the frame they reach zero. Setting it to 1, as the
		// cancel and quick-save paths do, closes the menu on the next frame.
		if (app.menu_act_time != 0)
		{
			app.sftKeyChg = 0;
			if (app.menu_act_time < 0)
			{
				app.menu_act_time++;
			}
			else if (app.menu_act_time > 0)
			{
				app.menu_act_time--;
				// Closing flags the map for redraw, drops every menu layer bit at once and resets
				// scr_hensu[258] along with the rest.
				if (app.menu_act_time == 0)
				{
					app.map_rewrite_flg = 1;
					app.mnuFlg = 0;
					shared_data.key_spr_not_draw = 0;
					// -49 is ~48 (the menu layers 32 and 16) and -257L is ~256, so these clear those
					// bits and keep the rest.
					app.cptDrw &= -49;
					app.scr_hensu[258] = 0;
					// Drops bit 256 from this frame's trigger mask so the press that closed the
					// menu is not read again later in the same frame.
					app.joyTrg &= -257L;
					app.sftKeyChg = 2;
					// With gamPha 4 the close also runs kill_menu_ret_all and holds the player's
					// next move for 5 frames through ply_next_pos_wait.
					if (app.gamPha == 4)
					{
						this.kill_menu_ret_all(app);
						app.sftKeyChg2 = 0;
						app.sftKeyChg2 = 5;
						app.ply_next_pos_wait = 5;
					}
				}
			}
		}
		else if ((app.mnuFlg & 268435584) != 0)
		{
			// use_item_wait_cnt is a short pause after the used item runs out (set to 30 further
			// down). It counts down to 1, and after that any confirm or cancel press leaves item
			// use. Example: 30 gives 29 frames of countdown before input is read.
			if (app.use_item_wait_cnt != 0)
			{
				if (app.use_item_wait_cnt > 1)
				{
					app.use_item_wait_cnt--;
				}
				if (app.use_item_wait_cnt <= 1 && ((app.joyTrg & 16384L) != 0L || (app.joyOldOffTrg & 33024L) != 0L))
				{
					if ((app.joyTrg & 16777216L) != 0L)
					{
						snd_req_sub(app, 10, 1);
					}
					else
					{
						snd_req_sub(app, 10, 1);
					}
					// Leaving item use resets the chosen item and target to -1, clears the mode
					// and the bit-128 layer, resets effects and puts the cursor back on the item
					// list at selGrp.
					app.use_item_wait_cnt = 0;
					app.use_item_num = -1;
					app.use_item_chr = -1;
					app.item_use_mode = 0;
					app.mnuFlg &= -129;
					this.efe_all_reset(0, 0);
					// An empty item list sends selSys back to 0 so it does not point past the
					// list.
					if (app.have_item_list_max <= 0)
					{
						app.selSys = 0;
					}
					this.sel_ctrl_init(app, 1, app.selGrp, 5);
					app.sub_cock_draw_cancel_flg = 0;
					app.sftKeyChg2 = 0;
				}
			}
			else if ((app.mnuFlg & 268435456) != 0 && app.genFlg != 0)
			{
				// selEqu is lowered before the zero test, so a delay of 1 starts stepping in the
				// same frame; 9999 is never lowered.
				if (app.selEqu != 9999 && app.selEqu > 0)
				{
					app.selEqu--;
				}
				if (app.selEqu == 0)
				{
					// The sign of selOpt gives the direction of each step. Example: selOpt 3 and
					// genCnt 0 give 1, 2, 3 over three frames, and then selEqu becomes 9999.
					if (app.genCnt != app.selOpt)
					{
						if (app.selOpt < 0)
						{
							app.genCnt--;
						}
						else if (app.selOpt > 0)
						{
							app.genCnt++;
						}
					}
					else
					{
						app.selEqu = 9999;
					}
				}
				else if (app.selEqu == 9999 && app.genCnt == app.selOpt)
				{
					if ((app.joyTrg & 1280L) != 0L || (app.joyOldOffTrg & 536870912L) != 0L)
					{
						snd_req_sub(app, 10, 1);
						// genCnt is added to scr_hensu[22 + genFlg], so genFlg 1 writes index 23
						// and genFlg 2 writes index 24, and the result is clamped to 0..100.
						// Example: 95 plus 10 gives 105, stored as 100; 5 plus -8 gives 0.
						app.scr_hensu[23 + app.genFlg - 1] += (short)app.genCnt;
						if (app.scr_hensu[23 + app.genFlg - 1] < 0)
						{
							app.scr_hensu[23 + app.genFlg - 1] = 0;
						}
						else if (app.scr_hensu[23 + app.genFlg - 1] > 100)
						{
							app.scr_hensu[23 + app.genFlg - 1] = 100;
						}
						// Clearing genFlg ends the counter. The layer itself is only dropped when
						// none of the item is left; otherwise it stays up for another use.
						app.genFlg = 0;
						if (this.get_have_item_num(app, app.use_item_num, 0) == 0)
						{
							app.use_item_num = -1;
							app.use_item_chr = -1;
							app.item_use_mode = 0;
							app.mnuFlg &= -268435457;
							this.efe_all_reset(0, 0);
							app.sub_cock_draw_cancel_flg = 0;
							if (app.have_item_list_max <= 0)
							{
								app.selSys = 0;
							}
						}
					}
				}
			}
			else
			{
				// Taps are read from joyOldOffTrg, the release mask, and only when no key in 1280
				// was triggered this frame, so a key press wins over a tap.
				touchAct = 0;
				// 4177920 is 3145728 | 1032192. The high part is the pair of max-use buttons
				// (slots 20 and 21, cock_wrt): slot 20 gives touchAct 2 and slot 21 touchAct 3.
				// The low part is the party-member row (slots 14..19).
				if ((app.joyTrg & 1280L) == 0L && (app.joyOldOffTrg & 4177920L) != 0L)
				{
					if ((app.joyOldOffTrg & 3145728L) != 0L)
					{
						touchAct = 2 + this.get_sc_key_idx(app.joyOldOffTrg & 3145728L) - 6;
					}
					else
					{
						var keyIdx = this.get_sc_key_idx(app.joyOldOffTrg & 1032192L);
						// A tap on a new party row moves the cursor there. In item_use_mode 2 it
						// uses the item at once, while in other modes it only re-inits the row
						// cursor, and a second tap on the same row uses it.
						if (app.selUse != keyIdx)
						{
							app.selUse = keyIdx;
							if (app.item_use_mode == 2)
							{
								touchAct = 1;
							}
							else
							{
								this.sel_ctrl_init(app, 1, app.selUse, app.player_max);
							}
						}
						else
						{
							touchAct = 1;
						}
					}
				}
				// Bit 16384, the cancel soft key or a decoded tap enters the action block; cursor
				// moves and the max-use toggles below only run when none of these happened.
				if ((app.joyTrg & 16384L) != 0L || (app.joyTrg & _KEY_DIR_SOFT1) != 0L || touchAct != 0)
				{
					var handled = false;
					var useCnt = 1;
					var sndPlayed = 0;
					// Use runs on bit 16384 unless the max-use row has focus (max_use_flg 2), or
					// on a confirming tap. In mode 2, row 0 is not a target, so confirming it
					// falls through to the cancel path further down.
					if (((app.joyTrg & 16384L) != 0L && app.max_use_flg != 2) || touchAct == 1)
					{
						if (app.item_use_mode == 1 || (app.selUse != 0 && app.item_use_mode == 2))
						{
							handled = true;
							// Any nonzero max_use_flg becomes 1, so a touch use taken while the
							// max-use row had focus hands focus back to the party rows.
							if (app.max_use_flg != 0)
							{
								app.max_use_flg = 1;
							}
							// In max-use mode one press repeats the item effect as many times as
							// the scr_flg entry at 720 plus the item id gives. The loops below
							// stop early when a pass changes nothing.
							if (app.max_use_mode != 0)
							{
								useCnt = app.scr_flg[720 + (int)app.have_item_list[app.itemIdx]];
							}
							// consume starts at 1 and is lowered when a target cannot take the
							// item. hitCnt counts targets hit in the current pass, usedCnt counts
							// passes that hit anything, and played records whether a success sound
							// already ran.
							var consume = 1;
							var hitCnt = 0;
							var played = false;
							var usedCnt = 0;
							app.joy_wait = 3L;
							// Column 0 of item_dat_tbl holds flag bits: bit 2 must be set for the
							// item to be usable here, and bits 8 and 64 are read again when the
							// item is removed.
							var itemFlags = (sbyte)this.item_dat_tbl[(int)app.have_item_list[app.itemIdx]][0];
							if (app.item_use_mode != 4)
							{
								if ((itemFlags & 2) != 0)
								{
									// Column 2 picks the effect. Values 1..8 heal, 24, 26, 27 and
									// 62 act on the field, and 17..23, 71, 74 and 75 raise stats.
									var effect = this.item_dat_tbl[(int)app.have_item_list[app.itemIdx]][2];
									var heal = new[]
									{
										0,
										0
									};
									var baseVal = 100;
									var curVal = 0;
									short targetNum = 1;
									var charId = app.scr_hensu[1211 + app.selUse];
									// Heal effects 6..8 run over the number of party slots that
									// leader_num_get returns; lower effects hit only the selected
									// row.
									if (effect <= 8)
									{
										if (effect >= 6)
										{
											targetNum = (short)this.leader_num_get(app);
										}
										for (var i = 0; i < useCnt; i++)
										{
											hitCnt = 0;
											for (var j = 0; j < (int)targetNum; j++)
											{
												int selUse;
												if (targetNum > 1)
												{
													selUse = j;
												}
												else
												{
													selUse = app.selUse;
												}
												// The table amount is halved into two shares, and if
												// share 0 exceeds the missing HP the excess moves to
												// share 1. Only side 0 is iterated, so only heal[0]
												// is applied. Example: table 100 with 30 HP missing
												// gives shares 50 and 50, then heal[0] 30 and
												// heal[1] 70, and 30 is added.
												heal[0] = (heal[1] = (int)(this.item_heal_hp_add_tbl[effect - 1] / 2));
												for (var side = 0; side < 1; side++)
												{
													charId = app.scr_hensu[1211 + selUse + side * 3];
													if (charId != -1)
													{
														if (heal[side] > this.chr_para_get(app, charId, 8) - this.sint_get2(app, app.scr_hensu, 555 + charId, 1276 + charId))
														{
															if (side == 0)
															{
																heal[1] += heal[0] - (this.chr_para_get(app, charId, 8) - this.sint_get2(app, app.scr_hensu, 555 + charId, 1276 + charId));
																heal[0] = this.chr_para_get(app, charId, 8) - this.sint_get2(app, app.scr_hensu, 555 + charId, 1276 + charId);
															}
															else
															{
																heal[0] += heal[1] - (this.chr_para_get(app, charId, 8) - this.sint_get2(app, app.scr_hensu, 555 + charId, 1276 + charId));
																heal[1] = this.chr_para_get(app, charId, 8) - this.sint_get2(app, app.scr_hensu, 555 + charId, 1276 + charId);
															}
														}
													}
													else
													{
														// An empty slot (-1) loads the full table amount
														// into both shares.
														heal[0] = (heal[1] = (int)this.item_heal_hp_add_tbl[effect - 1]);
													}
												}
												for (var side = 0; side < 1; side++)
												{
													charId = app.scr_hensu[1211 + selUse + side * 3];
													if (charId >= 0)
													{
														var hpMax = this.chr_para_get(app, charId, 8);
														// Only living targets below max HP are healed. Full
														// or zero-HP targets set consume to 0, but the item
														// is still removed when another target was healed,
														// because removal below also accepts hitCnt or
														// usedCnt above zero.
														if (this.sint_get2(app, app.scr_hensu, 555 + charId, 1276 + charId) < hpMax)
														{
															if (this.sint_get2(app, app.scr_hensu, 555 + charId, 1276 + charId) > 0)
															{
																this.sint_add2(app, app.scr_hensu, 555 + charId, 1276 + charId, heal[side]);
																if (this.sint_get2(app, app.scr_hensu, 555 + charId, 1276 + charId) > hpMax)
																{
																	// The sum is clamped to max HP as a second guard
																	// after the share capping above.
																	this.sint_set2(app, app.scr_hensu, 555 + charId, 1276 + charId, hpMax);
																}
																app.cptDrw |= 2;
																// sndPlayed keeps the heal sound to one play per
																// press, however many targets or passes hit.
																if (sndPlayed == 0)
																{
																	snd_req_sub(app, 4, 1);
																	sndPlayed = 1;
																}
																played = true;
																hitCnt++;
															}
															else
															{
																consume = 0;
															}
														}
														else
														{
															consume = 0;
														}
													}
												}
											}
											// A pass with no hit stops a repeated use, so max-use
											// mode does not spend items that would do nothing.
											if (hitCnt != 0)
											{
												usedCnt++;
											}
											else if (useCnt > 1)
											{
												break;
											}
										}
										// No pass healed anyone, so the "already at max" dialog is
										// shown; consume is left as the target checks set it.
										if (usedCnt == 0)
										{
											app.dialogFlg = 2;
											if (japan)
											{
												this.dialog(app, "すでに最大値なので使用できません！");
											}
											else
											{
												this.dialog(app, "Already at max!");
											}
										}
									}
									else if (effect == 24)
									{
										// Effect 24 sets scr_hensu[1255] to 400, or 800 when
										// column 1 of the item is 1, and stores column 1 in
										// encount_off_mode. It also closes the whole menu in the
										// same step, so nothing later in this frame sees an open
										// menu.
										app.scr_hensu[1256] = 0;
										app.scr_hensu[1255] = 100;
										app.scr_hensu[1255] *= 4;
										if (this.item_dat_tbl[(int)app.have_item_list[app.itemIdx]][1] == 1)
										{
											app.scr_hensu[1255] *= 2;
										}
										snd_req_sub(app, 24, 1);
										played = true;
										app.scr_hensu[254] = 23;
										app.scr_hensu[251] = 1;
										app.map_rewrite_flg = 1;
										app.mnuFlg = 0;
										app.scr_hensu[258] = 0;
										app.sftKeyChg = 0;
										app.sftKeyChg2 = 0;
										app.not_flip_cnt = 2;
										app.encount_off_mode = (byte)this.item_dat_tbl[(int)app.have_item_list[app.itemIdx]][1];
										this.kill_menu_ret_all(app);
										shared_data.key_spr_not_draw = 0;
									}
									else
									{
										// Effects outside 17..23 and other than 71, 74 and 75
										// reach the field cases here; 24 never arrives because it
										// was taken above. The stat-raise effects go to the
										// else-if below, which first needs a living target.
										if ((effect < 17 || effect >= 24) && effect != 71 && effect != 74 && effect != 75)
										{
											if (effect == 26)
											{
												app.scr_hensu[254] = 19;
												app.scr_hensu[251] = 1;
												app.map_rewrite_flg = 1;
												app.mnuFlg = 0;
												app.scr_hensu[258] = 0;
												app.sftKeyChg = 0;
												app.sftKeyChg2 = 0;
												app.not_flip_cnt = 2;
												// When map_escape_tbl has a negative first entry for
												// the current map scr_hensu[421], the escape is
												// refused: scr_hensu[425] is set to 2 if it was 0,
												// and the item is kept. A nonzero scr_hensu[425]
												// also keeps the item and skips the event reset.
												if (map_escape_tbl[(int)app.scr_hensu[421]][0] < 0)
												{
													if (app.scr_hensu[425] == 0)
													{
														app.scr_hensu[425] = 2;
													}
													consume = 0;
												}
												app.item_use_mode = 0;
												if (app.scr_hensu[425] == 0)
												{
													app.ply_atr_now_eve = -1;
													app.bk_talk_id = -1;
												}
												else
												{
													consume = 0;
												}
												this.kill_menu_ret_all(app);
												shared_data.key_spr_not_draw = 0;
											}
											else if (effect == 27)
											{
												var opened = 0;
												// Effect 27 compares map_item_max_get for the map
												// with tbx_open_num_get for scr_hensu[460] and
												// stores a result code in scr_hensu[1254]. The code
												// is 10 when the map has none (the item is kept), 3
												// when all are open, and 11 when some remain, with
												// the count in code_put_work[0]. Example: 5 chests
												// with 2 opened shows 3.
												var chestMax = this.map_item_max_get(app, app.scr_hensu[421]);
												if (chestMax == 0)
												{
													app.scr_hensu[1254] = 10;
												}
												else
												{
													opened = this.tbx_open_num_get(app, app.scr_hensu[460]);
													if (chestMax - opened > 0)
													{
														app.code_put_work[0] = chestMax - opened;
														app.scr_hensu[1254] = 11;
													}
													else
													{
														app.scr_hensu[1254] = 3;
													}
												}
												app.dialogFlg = 2;
												// kind maps the result code onto a message: codes 3
												// and 11 give kinds 3 and 4, and the item is
												// consumed for both.
												var kind = 0;
												if (app.scr_hensu[1254] == 10)
												{
													consume = 0;
													if (japan)
													{
														this.dialog(app, "ここでは使用できません！");
													}
													else
													{
														this.dialog(app, "Cannot use here!");
													}
												}
												else
												{
													if (app.scr_hensu[1254] == 3)
													{
														kind = 3;
													}
													else if (app.scr_hensu[1254] == 11)
													{
														kind = 4;
													}
													if (japan)
													{
														if (kind == 0)
														{
															this.dialog(app, "ここには､宝箱はありません･･");
														}
														else if (kind == 3)
														{
															this.dialog(app, "ここの宝箱は全て収集済みです！");
														}
														else if (kind == 4)
														{
															this.dialog(app, string.Format("ここには､開けていない宝箱が{0}個あります！", app.code_put_work[0]));
														}
													}
													else if (kind == 0)
													{
														this.dialog(app, "There are no treasure chests in the area...");
													}
													else if (kind == 3)
													{
														this.dialog(app, "All treasure chests in the area have been opened!");
													}
													else if (kind == 4)
													{
														this.dialog(app, string.Format("There are {0} unopened treasure chests in the area!", app.code_put_work[0]));
													}
												}
											}
											else if (effect == 62)
											{
												// Effect 62 stores 200 times cel_move_cnt in
												// scr_hensu[1257] and closes the menu the same way
												// effects 24 and 26 do.
												app.scr_hensu[1256] = 0;
												app.scr_hensu[1257] = 200;
												app.scr_hensu[1257] *= cel_move_cnt;
												snd_req_sub(app, 18, 1);
												played = true;
												app.scr_hensu[254] = 28;
												app.scr_hensu[251] = 1;
												app.map_rewrite_flg = 1;
												app.mnuFlg = 0;
												app.scr_hensu[258] = 0;
												app.sftKeyChg = 0;
												app.sftKeyChg2 = 0;
												app.not_flip_cnt = 2;
												this.kill_menu_ret_all(app);
												shared_data.key_spr_not_draw = 0;
											}
										}
										else if (this.sint_get2(app, app.scr_hensu, 555 + charId, 1276 + charId) > 0)
										{
											// cap is the base-stat ceiling used by the raise
											// effects: 9999 for effect 17 and 999 otherwise. The
											// HP paths below check stat 0 against 9999 directly.
											var cap = 999;
											if (effect == 17)
											{
												cap = 9999;
											}
											else if (effect == 18)
											{
												cap = 999;
											}
											// maxedCnt counts stats found at cap across every
											// pass, and its total chooses between the two refusal
											// dialogs.
											var maxedCnt = 0;
											short addVal;
											if (effect == 74 || effect == 75)
											{
												var gains = new int[6];
												var picked = new[]
												{
													false,
													false,
													false,
													false
												};
												var canRaise = 0;
												// Column 1 of the item selects the amount for effect
												// 74: 1 when it is 0, otherwise 16.
												if (this.item_dat_tbl[(int)app.have_item_list[app.itemIdx]][1] == 0)
												{
													addVal = 1;
												}
												else
												{
													addVal = 16;
												}
												for (var i = 0; i < useCnt; i++)
												{
													hitCnt = 0;
													if (effect == 74)
													{
														canRaise = 0;
														var raiseNum = 0;
														// Effect 74 counts the stats 2..5 that are below
														// cap, then raises at most two of them chosen at
														// random. The retry loop steps j back on an invalid
														// or repeated pick, and it ends because raiseNum
														// never exceeds the number of stats that can be
														// picked.
														for (var j = 0; j < 4; j++)
														{
															if (this.get_stat(app, charId, 2 + j, 2) < cap)
															{
																canRaise = 1;
																raiseNum++;
															}
															else if (this.get_stat(app, charId, 2 + j, 2) >= cap)
															{
																maxedCnt++;
															}
															picked[j] = false;
														}
														if (canRaise != 0)
														{
															if (raiseNum > 2)
															{
																raiseNum = 2;
															}
															for (var j = 0; j < raiseNum; j++)
															{
																var pick = (int)(this.srnd(app) % 4);
																if (this.get_stat(app, charId, 2 + pick, 2) < cap && !picked[pick])
																{
																	picked[pick] = true;
																}
																else
																{
																	j--;
																}
															}
															for (var j = 0; j < 4; j++)
															{
																if (picked[j])
																{
																	curVal = this.get_stat(app, charId, 2 + j, 2);
																	if (curVal < cap)
																	{
																		this.stat_add_set(app, charId, 2 + j, addVal, 1);
																		hitCnt++;
																		// gains collects the total per stat over all passes
																		// for the result message, indexed like get_stat: 0
																		// for HP and 2..5 for the four stats.
																		gains[2 + j] += addVal;
																	}
																}
															}
														}
													}
													else
													{
														// Effect 75 raises stat 0 by 200 or 400 while it is
														// below 9999 and then refills current HP to the new
														// max.
														if (this.item_dat_tbl[(int)app.have_item_list[app.itemIdx]][1] == 0)
														{
															addVal = 200;
														}
														else
														{
															addVal = 400;
														}
														canRaise = 0;
														picked[0] = false;
														picked[1] = false;
														if (this.get_stat(app, charId, 0, 2) < 9999)
														{
															canRaise = 1;
															picked[0] = true;
														}
														else if (this.get_stat(app, charId, 0, 2) >= 9999)
														{
															maxedCnt++;
														}
														if (!picked[0])
														{
															maxedCnt++;
														}
														if (canRaise != 0 && this.get_stat(app, charId, 0, 2) < 9999 && picked[0])
														{
															this.stat_add_set(app, charId, 0, addVal, 1);
															hitCnt++;
															gains[0] += addVal;
															this.sint_set2(app, app.scr_hensu, 555 + charId, 1276 + charId, this.chr_para_get(app, charId, 8));
														}
													}
													if (hitCnt != 0)
													{
														usedCnt++;
													}
													else if (useCnt > 1)
													{
														break;
													}
												}
												app.dialogFlg = 2;
												if (usedCnt == 0)
												{
													consume = 0;
													if (japan)
													{
														// maxedCnt below 4 (effect 74) or below 2 (effect
														// 75) means not every stat was at cap, so the
														// general message is shown; otherwise the two-line
														// message names the capped base values.
														if ((effect == 74 && maxedCnt < 4) || (effect == 75 && maxedCnt < 2))
														{
															this.dialog(app, "すでに最大値なので使用できません！");
														}
														else
														{
															app.diaSubStr = "使用できません！";
															if (effect == 74)
															{
																this.dialog(app, "全パラメータの基本値が最大値なので");
															}
															else
															{
																this.dialog(app, "ＨＰの基本値が最大値なので");
															}
														}
													}
													else if ((effect == 74 && maxedCnt < 4) || (effect == 75 && maxedCnt < 2))
													{
														this.dialog(app, "Already at max!");
													}
													else
													{
														app.diaSubStr = "Cannot use!";
														if (effect == 74)
														{
															this.dialog(app, "All base parameters are at max.");
														}
														else
														{
															this.dialog(app, "HP parameter is at max.");
														}
													}
												}
												else
												{
													var subMsg = string.Empty;
													snd_req_sub(app, 18, 1);
													played = true;
													app.cptDrw |= 2;
													var msg = string.Empty;
													if (effect == 74)
													{
														var jpNames = new[]
														{
															"ＳＴＲ",
															"ＶＩＴ",
															"ＩＮＴ",
															"ＳＰＤ"
														};
														var enNames = new[]
														{
															"STR",
															"VIT",
															"INT",
															"SPD"
														};
														// The first two raised stats go into msg and the
														// rest into subMsg, and the closing phrase goes to
														// subMsg only when three or more stats changed.
														// Example: raising STR, INT and SPD puts STR and INT
														// in msg, and SPD plus the phrase in subMsg.
														var lineCnt = 0;
														for (var j = 0; j < 4; j++)
														{
															if (gains[2 + j] != 0)
															{
																if (japan)
																{
																	if (lineCnt < 2)
																	{
																		if (string.Compare(msg, string.Empty) != 0)
																		{
																			msg += "、";
																		}
																		msg = string.Concat(new object[]
																		{
																			msg,
																			jpNames[j],
																			"が",
																			gains[2 + j]
																		});
																	}
																	else
																	{
																		if (string.Compare(subMsg, string.Empty) != 0)
																		{
																			subMsg += "、";
																		}
																		subMsg = string.Concat(new object[]
																		{
																			subMsg,
																			jpNames[j],
																			"が",
																			gains[2 + j]
																		});
																	}
																}
																else if (lineCnt < 2)
																{
																	if (string.Compare(msg, string.Empty) != 0)
																	{
																		msg += ", ";
																	}
																	msg = string.Concat(new object[]
																	{
																		msg,
																		enNames[j],
																		" ",
																		gains[2 + j]
																	});
																}
																else
																{
																	if (string.Compare(subMsg, string.Empty) != 0)
																	{
																		subMsg += ", ";
																	}
																	subMsg = string.Concat(new object[]
																	{
																		subMsg,
																		enNames[j],
																		" ",
																		gains[2 + j]
																	});
																}
																lineCnt++;
															}
														}
														if (japan)
														{
															if (lineCnt < 3)
															{
																msg += "増加しました。";
															}
															else
															{
																subMsg += "増加しました。";
															}
														}
														else if (lineCnt < 3)
														{
															msg += "increased!";
														}
														else
														{
															subMsg += "increased!";
														}
													}
													else
													{
														var jpNames = new[]
														{
															"最大ＨＰ"
														};
														var enNames = new[]
														{
															"Max HP"
														};
														for (var j = 0; j < 1; j++)
														{
															if (japan)
															{
																if (gains[j] != 0)
																{
																	if (string.Compare(msg, string.Empty) != 0)
																	{
																		msg += "、";
																	}
																	msg = string.Concat(new object[]
																	{
																		msg,
																		jpNames[j],
																		"が",
																		gains[j]
																	});
																}
															}
															else if (gains[j] != 0)
															{
																if (string.Compare(msg, string.Empty) != 0)
																{
																	msg += ", ";
																}
																msg = string.Concat(new object[]
																{
																	msg,
																	enNames[j],
																	" ",
																	gains[j]
																});
															}
														}
														if (japan)
														{
															msg += "増加しました。";
														}
														else
														{
															msg += "increased!";
														}
													}
													app.diaSubStr = subMsg;
													// The used-up line is added when the held count
													// minus usedCnt reaches zero. When subMsg already
													// holds a second line, it goes into dia_sub_str[0]
													// instead of diaSubStr.
													if (this.get_have_item_num(app, app.use_item_num, 0) - usedCnt <= 0)
													{
														if (japan)
														{
															if (string.Compare(subMsg, string.Empty) != 0)
															{
																app.dia_sub_str[0] = string.Format("{0}を使い切りました。", item_nam_tbl[(int)app.use_item_num]);
															}
															else
															{
																app.diaSubStr = string.Format("{0}を使い切りました。", item_nam_tbl[(int)app.use_item_num]);
															}
														}
														else if (string.Compare(subMsg, string.Empty) != 0)
														{
															app.dia_sub_str[0] = string.Format("{0} used up.", e_item_nam_tbl[(int)app.use_item_num]);
														}
														else
														{
															app.diaSubStr = string.Format("{0} used up.", e_item_nam_tbl[(int)app.use_item_num]);
														}
													}
													this.dialog(app, msg);
												}
											}
											else if (effect == 23 || effect == 71)
											{
												// Effect 23 raises each of the four stats 2..5 that
												// is below cap by 3 or 6 per pass. Effect 71 raises
												// stat 0 (cap 9999) and stat 1 (cap 999) by 10 or
												// 20. total adds addVal once per pass that hit.
												var total = 0;
												var canRaise = 0;
												if (this.item_dat_tbl[(int)app.have_item_list[app.itemIdx]][1] == 0)
												{
													addVal = 3;
												}
												else
												{
													addVal = 6;
												}
												for (var i = 0; i < useCnt; i++)
												{
													hitCnt = 0;
													if (effect == 23)
													{
														canRaise = 0;
														for (var j = 0; j < 4; j++)
														{
															if (this.get_stat(app, charId, 2 + j, 2) < cap)
															{
																canRaise = 1;
															}
															else if (this.get_stat(app, charId, 2 + j, 2) >= cap)
															{
																maxedCnt++;
															}
														}
														if (canRaise != 0)
														{
															for (var j = 0; j < 4; j++)
															{
																curVal = this.get_stat(app, charId, 2 + j, 2);
																if (curVal < cap)
																{
																	this.stat_add_set(app, charId, 2 + j, addVal, 1);
																	hitCnt++;
																}
															}
														}
													}
													else
													{
														if (this.item_dat_tbl[(int)app.have_item_list[app.itemIdx]][1] == 0)
														{
															addVal = 10;
														}
														else
														{
															addVal = 20;
														}
														canRaise = 0;
														if (this.get_stat(app, charId, 0, 2) < 9999)
														{
															canRaise = 1;
														}
														else if (this.get_stat(app, charId, 0, 2) >= 9999)
														{
															maxedCnt++;
														}
														if (this.get_stat(app, charId, 1, 2) < 999)
														{
															canRaise = 1;
														}
														else if (this.get_stat(app, charId, 1, 2) >= 999)
														{
															maxedCnt++;
														}
														if (canRaise != 0)
														{
															if (this.get_stat(app, charId, 0, 2) < 9999)
															{
																this.stat_add_set(app, charId, 0, addVal, 1);
																hitCnt++;
															}
															if (this.get_stat(app, charId, 1, 2) < 999)
															{
																this.stat_add_set(app, charId, 1, addVal, 1);
																hitCnt++;
															}
														}
													}
													// Example: three passes with addVal 6 that all hit
													// give usedCnt 3 and a total of 18 in the message.
													if (hitCnt != 0)
													{
														usedCnt++;
														total += addVal;
													}
													else if (useCnt > 1)
													{
														break;
													}
												}
												app.dialogFlg = 2;
												if (usedCnt == 0)
												{
													consume = 0;
													if (japan)
													{
														// maxedCnt reaches 4 only when effect 23 finds all
														// four stats capped, and 2 when effect 71 finds both
														// capped; smaller counts give the general message.
														if ((effect == 23 && maxedCnt < 4) || (effect == 71 && maxedCnt < 2))
														{
															this.dialog(app, "すでに最大値なので使用できません！");
														}
														else
														{
															app.diaSubStr = "使用できません！";
															if (effect == 23)
															{
																this.dialog(app, "全ステータスの基本値が最大値なので");
															}
															else
															{
																this.dialog(app, "ＨＰの基本値が最大値なので");
															}
														}
													}
													else if ((effect == 23 && maxedCnt < 4) || (effect == 71 && maxedCnt < 2))
													{
														this.dialog(app, "Already at max!");
													}
													else
													{
														app.diaSubStr = "Cannot use!";
														if (effect == 23)
														{
															this.dialog(app, "All base parameters are at max.");
														}
														else
														{
															this.dialog(app, "HP parameter is at max.");
														}
													}
												}
												else
												{
													string msg;
													snd_req_sub(app, 18, 1);
													played = true;
													app.cptDrw |= 2;
													if (japan)
													{
														if (effect == 23)
														{
															msg = string.Format("ＳＴＲ、ＶＩＴ、ＩＮＴ、ＳＰＤが{0}増加しました。", this.get_str_large_num(app, total, 1));
														}
														else
														{
															msg = string.Format("最大ＨＰが{0}増加しました。", this.get_str_large_num(app, total, 1));
														}
													}
													else if (effect == 23)
													{
														msg = string.Format("STR, VIT, INT & SPD increased by {0}!", this.get_str_large_num(app, total, 1));
													}
													else
													{
														msg = string.Format("Max HP increased by {0}!", this.get_str_large_num(app, total, 1));
													}
													if (japan)
													{
														if (this.get_have_item_num(app, app.use_item_num, 0) - usedCnt <= 0)
														{
															app.diaSubStr = string.Format("{0}を使い切りました。", item_nam_tbl[(int)app.use_item_num]);
														}
													}
													else if (this.get_have_item_num(app, app.use_item_num, 0) - usedCnt <= 0)
													{
														app.diaSubStr = string.Format("{0} used up.", e_item_nam_tbl[(int)app.use_item_num]);
													}
													this.dialog(app, msg);
												}
											}
											else
											{
												// Effects 17..22 raise one stat at index effect -
												// 17, so the name tables follow that index: 0 is max
												// HP and 2..5 are the four stats.
												var jpNames = new[]
												{
													"最大ＨＰ",
													string.Empty,
													"ＳＴＲ",
													"ＶＩＴ",
													"ＩＮＴ",
													"ＳＰＤ"
												};
												var enNames = new[]
												{
													"Max HP",
													string.Empty,
													"STR",
													"VIT",
													"INT",
													"SPD"
												};
												var total = 0;
												for (var i = 0; i < useCnt; i++)
												{
													hitCnt = 0;
													baseVal = this.get_stat(app, charId, effect - 17, 0);
													curVal = this.get_stat(app, charId, effect - 17, 2);
													if (curVal < cap)
													{
														// With column 1 at 0 the raise is fixed: 10 for
														// effect 17, 5 for effect 18 and 1 for the rest.
														// Otherwise it is random: 2..4 normally, or 7..10
														// for effects 17 and 18. Example: for effect 17,
														// srnd() % 4 giving 3 adds 10.
														if (this.item_dat_tbl[(int)app.have_item_list[app.itemIdx]][1] == 0)
														{
															addVal = 1;
															switch (effect)
															{
															case 17:
																addVal = 10;
																break;
															case 18:
																addVal = 5;
																break;
															}
														}
														else
														{
															addVal = (short)((int)(this.srnd(app) % 3u) + 2);
															if (effect == 17)
															{
																addVal = (short)((int)(this.srnd(app) % 4u) + 7);
															}
															else if (effect == 18)
															{
																addVal = (short)((int)(this.srnd(app) % 4u) + 7);
															}
														}
														this.stat_add_set(app, charId, effect - 17, addVal, 1);
														// Effects 17 and 18 also refill current HP to the
														// new max.
														if (effect == 17 || effect == 18)
														{
															this.sint_set2(app, app.scr_hensu, 555 + charId, 1276 + charId, this.chr_para_get(app, charId, 8));
														}
														app.cptDrw |= 2;
														if (sndPlayed == 0)
														{
															snd_req_sub(app, 18, 1);
															sndPlayed = 1;
														}
														played = true;
														hitCnt++;
														total += addVal;
													}
													else
													{
														consume = 0;
														// maxedCnt 1 records that the stat hit its cap,
														// which switches the refusal to the message that
														// names the capped stat.
														if (curVal >= cap)
														{
															maxedCnt = 1;
														}
													}
													if (hitCnt != 0)
													{
														usedCnt++;
													}
													else if (useCnt > 1)
													{
														break;
													}
												}
												app.dialogFlg = 2;
												if (usedCnt == 0)
												{
													if (japan)
													{
														if (maxedCnt == 0)
														{
															this.dialog(app, "すでに最大値なので使用できません！");
														}
														else
														{
															app.diaSubStr = "使用できません！";
															this.dialog(app, string.Format("{0}の基本値が最大値なので", jpNames[effect - 17]));
														}
													}
													else if (maxedCnt == 0)
													{
														this.dialog(app, "Already at max!");
													}
													else
													{
														app.diaSubStr = "Cannot use!";
														this.dialog(app, string.Format("{0} parameter is at max.", enNames[effect - 17]));
													}
												}
												else
												{
													string msg;
													if (japan)
													{
														msg = string.Format("{0}が{1}増加しました。", jpNames[effect - 17], this.get_str_large_num(app, total, 1));
													}
													else
													{
														msg = string.Format("{0} increased by {1}!", enNames[effect - 17], this.get_str_large_num(app, total, 1));
													}
													if (this.get_have_item_num(app, app.use_item_num, 0) - usedCnt <= 0)
													{
														if (japan)
														{
															app.diaSubStr = string.Format("{0}を使い切りました。", item_nam_tbl[(int)app.use_item_num]);
														}
														else
														{
															app.diaSubStr = string.Format("{0} used up.", e_item_nam_tbl[(int)app.use_item_num]);
														}
													}
													this.dialog(app, msg);
												}
											}
										}
										else
										{
											// Stat items need a living target; a target at zero HP
											// keeps the item and shows "Cannot use!".
											consume = 0;
											app.dialogFlg = 2;
											if (japan)
											{
												this.dialog(app, "使用できません！");
											}
											else
											{
												this.dialog(app, "Cannot use!");
											}
										}
									}
								}
								else
								{
									consume = 0;
									app.dialogFlg = 2;
									if (japan)
									{
										this.dialog(app, "使用できません！");
									}
									else
									{
										this.dialog(app, "Cannot use!");
									}
								}
							}
							else if (app.selUse != 0)
							{
								consume = 0;
							}
							// Any path that did not play a success sound plays the plain sound 10,
							// so each use press gives a sound.
							if (!played)
							{
								snd_req_sub(app, 10, 1);
							}
							// The item is removed when consume stayed 1 or anything was hit, so a
							// party-wide heal is still spent when one target was full.
							if (consume != 0 || hitCnt > 0 || usedCnt > 0)
							{
								// Removal needs flag bit 8 clear or bit 64 set; otherwise the item
								// stays and the "Cannot discard!" dialog is shown.
								if ((itemFlags & 8) == 0 || (itemFlags & 64) != 0)
								{
									// For repeated uses the pass count is handed to item_chk
									// through item_chk_cnt before the call.
									if (usedCnt > 0)
									{
										app.item_chk_cnt = usedCnt;
									}
									this.item_chk(app, (int)app.have_item_list[app.itemIdx], 0);
									this.item_reset(app, 4, 2, 1);
									// Items with column 0 equal to 3 are counted with
									// get_have_item_num mode 1, and all others with mode 0. When
									// the count is zero and no dialog is up, the 30-frame pause
									// that ends item use starts.
									if ((this.item_dat_tbl[(int)app.use_item_num][0] != 3 && this.get_have_item_num(app, app.use_item_num, 0) == 0) || (this.item_dat_tbl[(int)app.use_item_num][0] == 3 && this.get_have_item_num(app, app.use_item_num, 1) == 0))
									{
										if (app.mnuFlg != 0 && app.dialogFlg == 0)
										{
											app.use_item_wait_cnt = 30;
										}
										app.sftKeyChg2 = 0;
									}
								}
								else
								{
									app.dialogFlg = 2;
									if (japan)
									{
										this.dialog(app, "捨てられません！");
									}
									else
									{
										this.dialog(app, "Cannot discard!");
									}
								}
							}
							// not_flip_cnt is set to 1 whenever this press opened a dialog.
							if (app.dialogFlg != 0)
							{
								app.not_flip_cnt = 1;
							}
						}
					}
					if (!handled)
					{
						// Unhandled presses: taps on the max-use buttons set max_use_mode to 0 or
						// 1, and a confirm while the max-use row has focus does nothing. Anything
						// else cancels item use.
						if (touchAct >= 2 || (app.max_use_flg == 2 && (app.joyTrg & _KEY_DIR_SOFT1) == 0L))
						{
							if (touchAct == 2)
							{
								snd_req_sub(app, 10, 1);
								app.max_use_mode = 0;
							}
							else if (touchAct == 3)
							{
								snd_req_sub(app, 10, 1);
								app.max_use_mode = 1;
							}
						}
						else
						{
							snd_req_sub(app, 10, 1);
							app.use_item_num = -1;
							app.use_item_chr = -1;
							app.item_use_mode = 0;
							// The cancel drops whichever layer is active: bit 128 together with a
							// sftKeyChg2 reset, or bit 268435456 when the counter layer is up.
							if ((app.mnuFlg & 268435456) == 0)
							{
								app.mnuFlg &= -129;
								app.sftKeyChg2 = 0;
							}
							else
							{
								app.mnuFlg &= -268435457;
							}
							this.efe_all_reset(0, 0);
							this.sel_ctrl_init(app, 1, app.selGrp, 5);
							app.sub_cock_draw_cancel_flg = 0;
						}
					}
					// Every press that reached the action block asks for a redraw through cptDrw
					// bit 2.
					app.cptDrw |= 2;
				}
				else if (app.max_use_flg == 2 && (app.joyTrg & 192L) != 0L)
				{
					snd_req_sub(app, 9, 1);
					app.max_use_mode = (sbyte)(((int)app.max_use_mode + 1) & 1);
				}
				else
				{
					var prevUse = app.selUse;
					if (app.max_use_flg != 2)
					{
						app.selUse = this.sel_ctrl(app);
					}
					// Only when the cursor did not move, the 9 keys flip focus between the party
					// rows and the max-use row: ~1 & 3 is 2, and ~2 & 3 is 1. A max_use_flg of 0
					// turns the toggle off.
					if (prevUse == app.selUse && app.max_use_flg >= 1 && (app.joyTrg & 9L) != 0L)
					{
						snd_req_sub(app, 9, 1);
						app.max_use_flg = (sbyte)(~(int)app.max_use_flg & 3);
					}
				}
			}
		}
		else if ((app.mnuFlg & 8192) != 0)
		{
			// This is the same pause as in item use, with input mask 34048. It starts when the
			// caster cannot pay for another cast.
			if (app.use_item_wait_cnt != 0)
			{
				if (app.use_item_wait_cnt > 1)
				{
					app.use_item_wait_cnt--;
				}
				if (app.use_item_wait_cnt <= 1 && (app.joyTrg & 34048L) != 0L)
				{
					if ((app.joyTrg & 16777216L) != 0L)
					{
						snd_req_sub(app, 10, 1);
					}
					else
					{
						snd_req_sub(app, 10, 1);
					}
					// Leaving skill use resets the cursor to selGrp with use_zoku_max entries and,
					// outside selMnu 2, returns to member select.
					app.use_item_wait_cnt = 0;
					app.use_item_chr = -1;
					app.use_item_num = -1;
					app.item_use_mode = 0;
					app.mnuFlg &= -8193;
					this.efe_all_reset(0, 0);
					this.sel_ctrl_init(app, 1, app.selGrp, (int)app.use_zoku_max);
					if (app.selMnu != 2)
					{
						app.show_chr_sel = 1;
						app.sub_cock_draw_cancel_flg = 0;
					}
				}
			}
			else
			{
				touchAct = 0;
				// Skill taps read joyTrg, the press mask, not the release mask used by items. Any
				// tap on a row sets touchAct 1, and in mode 5 a new row also re-inits the sub
				// cursor.
				if ((app.joyTrg & 1280L) == 0L && (app.joyTrg & 1032192L) != 0L)
				{
					var keyIdx = this.get_sc_key_idx(app.joyTrg & 1032192L);
					if (app.selUse != keyIdx)
					{
						app.selUse = keyIdx;
						if (app.item_use_mode == 5)
						{
							this.sel_ctrl_sub_init(app, 1, app.selUse, app.player_max, 1, 1);
							touchAct = 1;
						}
						else
						{
							touchAct = 1;
						}
					}
					else
					{
						touchAct = 1;
					}
				}
				if ((app.joyTrg & 1280L) != 0L || touchAct != 0)
				{
					if ((app.joyTrg & 16384L) != 0L || touchAct != 0)
					{
						// A skill runs in mode 5, or in mode 6 on a row other than 0; row 0 in
						// mode 6 is handled by the cancel test below.
						if ((int)app.item_use_mode == 5 || (app.selUse != 0 && (int)app.item_use_mode == 6))
						{
							var cost = 0;
							var casterId = app.scr_hensu[1211 + app.show_chr];
							app.joy_wait = 3L;
							var skillId = (int)app.have_item_list[app.itemIdx];
							var skillType = this.skill_data_tbl[skillId][3];
							var effA = this.skill_data_tbl[skillId][9];
							var effB = this.skill_data_tbl[skillId][10];
							// The cost comes from ace_shouhi_sp_get for the battle index
							// btl_tidx_get gives for use_item_chr. The heal amount comes from
							// heel_hp_damage_get with the sum of that member's scr_hensu entries
							// at 659, 747 and 1121.
							cost = this.ace_shouhi_sp_get(app, this.btl_tidx_get(app, (int)app.use_item_chr), this.skill_data_tbl[skillId][0], skillId);
							var healVal = this.heel_hp_damage_get(app, app.scr_hensu[659 + (int)app.use_item_chr] + app.scr_hensu[747 + (int)app.use_item_chr] + app.scr_hensu[1121 + (int)app.use_item_chr], skillId, this.btl_tidx_get(app, (int)app.use_item_chr), 0);
							int from;
							int to;
							// Skill type 10 or effect 133 targets the selected row, or the whole
							// party when column 4 is nonzero; other skills run one pass on index
							// 0.
							if (skillType == 10 || effA == 133 || effB == 133)
							{
								if (this.skill_data_tbl[skillId][4] == 0)
								{
									from = app.selUse;
									to = from + 1;
								}
								else
								{
									from = 0;
									to = (int)app.player_max;
								}
							}
							else
							{
								from = 0;
								to = 1;
							}
							var cured = 0;
							for (var idx = from; idx < to; idx++)
							{
								var memberId = app.scr_hensu[1211 + idx];
								if (effA == 5 || effB == 5)
								{
									// Effect 5 cures when any bit of 15872 is set; the &= 16384
									// keeps only bit 16384 and drops every other bit.
									if ((app.scr_hensu[1201 + memberId] & 15872) != 0)
									{
										app.scr_hensu[1201 + memberId] &= 16384;
										cured++;
									}
								}
								// Heals use the same halved-share scheme as items, with max HP
								// capped at 9999 before the comparison.
								if (skillType == 10 && healVal > 0 && effA != 5 && effB != 5)
								{
									var split = new[]
									{
										0,
										0
									};
									split[0] = (split[1] = healVal / 2);
									for (var side = 0; side < 1; side++)
									{
										var charId = app.scr_hensu[1211 + idx + side * 3];
										if (charId != -1)
										{
											if (split[side] > this.chr_para_get(app, charId, 8) - this.sint_get2(app, app.scr_hensu, 555 + charId, 1276 + charId))
											{
												if (side == 0)
												{
													split[1] += split[0] - (this.chr_para_get(app, charId, 8) - this.sint_get2(app, app.scr_hensu, 555 + charId, 1276 + charId));
													split[0] = this.chr_para_get(app, charId, 8) - this.sint_get2(app, app.scr_hensu, 555 + charId, 1276 + charId);
												}
												else
												{
													split[0] += split[1] - (this.chr_para_get(app, charId, 8) - this.sint_get2(app, app.scr_hensu, 555 + charId, 1276 + charId));
													split[1] = this.chr_para_get(app, charId, 8) - this.sint_get2(app, app.scr_hensu, 555 + charId, 1276 + charId);
												}
											}
										}
										else
										{
											split[0] = (split[1] = (int)healVal);
										}
									}
									for (var side = 0; side < 1; side++)
									{
										var charId = app.scr_hensu[1211 + idx + side * 3];
										if (charId != -1 && this.sint_get2(app, app.scr_hensu, 555 + charId, 1276 + charId) > 0)
										{
											var maxHp = this.chr_para_get(app, charId, 8);
											if (maxHp > 9999)
											{
												maxHp = 9999;
											}
											if (this.sint_get2(app, app.scr_hensu, 555 + charId, 1276 + charId) < maxHp)
											{
												this.sint_add2(app, app.scr_hensu, 555 + charId, 1276 + charId, split[side]);
												if (this.sint_get2(app, app.scr_hensu, 555 + charId, 1276 + charId) > maxHp)
												{
													this.sint_set2(app, app.scr_hensu, 555 + charId, 1276 + charId, maxHp);
												}
												cured++;
											}
										}
									}
								}
							}
							app.cptDrw |= 2;
							// cured counts cures and heals, and zero means nothing changed. In
							// that case no SP is paid and a refusal dialog is shown: "Cannot use!"
							// when a cure or effect-133 skill has no heal amount.
							if (cured == 0)
							{
								app.dialogFlg = 2;
								if ((effA == 133 || effA == 5) && healVal == 0)
								{
									if (japan)
									{
										this.dialog(app, "使用できません！");
									}
									else
									{
										this.dialog(app, "Cannot use!");
									}
								}
								else if (japan)
								{
									this.dialog(app, "すでに最大値なので使用できません！");
								}
								else
								{
									this.dialog(app, "Already at max!");
								}
								snd_req_sub(app, 10, 1);
							}
							else
							{
								snd_req_sub(app, 4, 1);
								// A successful cast calls Update_Counter for 1262, subtracts the
								// cost from scr_hensu[571 + casterId], where casterId comes from
								// show_chr, and adds skill experience.
								this.Update_Counter(app, 1262, 1);
								app.use_item_wait_cnt = 0;
								app.scr_hensu[571 + casterId] -= (short)cost;
								this.bskill_exp_add(app, this.btl_tidx_get(app, (int)app.use_item_chr), skillId);
								// If the remaining SP is below the cost of another cast, the
								// 30-frame pause starts, which leads out of skill use after a key
								// press.
								if ((int)app.scr_hensu[571 + casterId] < cost && app.mnuFlg != 0 && app.dialogFlg == 0)
								{
									app.use_item_wait_cnt = 30;
								}
							}
							if (app.dialogFlg != 0)
							{
								app.not_flip_cnt = 1;
							}
						}
					}
					// Cancel, or confirming row 0 in mode 6, ends skill use and restores the
					// cursor the same way the pause exit does.
					if ((app.joyTrg & _KEY_DIR_SOFT1) != 0L || (app.selUse == 0 && (int)app.item_use_mode == 6))
					{
						snd_req_sub(app, 10, 1);
						app.mnuFlg &= -8193;
						app.item_use_mode = 0;
						this.efe_all_reset(0, 0);
						this.sel_ctrl_init(app, 1, app.selGrp, (int)app.use_zoku_max);
						if (app.selMnu != 2)
						{
							app.show_chr_sel = 1;
							app.sub_cock_draw_cancel_flg = 0;
						}
					}
					app.cptDrw |= 2;
				}
				else
				{
					app.selUse = this.sel_ctrl(app);
				}
			}
		}
		else if ((app.mnuFlg & KEY_DIR_2) != 0)
		{
			// An open submenu asks for a redraw every frame.
			app.cptDrw |= 2;
			// Back is taken on cancel or on a menu_ret_req_flg request, but not while
			// menu_ret_cancel_flg blocks it or the menu is still sliding. The request flag is
			// cleared once back is taken.
			if (((app.joyTrg & _KEY_DIR_SOFT1) != 0L || menu_ret_req_flg != 0) && menu_ret_cancel_flg == 0 && app.menu_pos_spd_x == 0)
			{
				menu_ret_req_flg = 0;
				// Bit 64 marks a layer inside the submenu; back closes only that layer, and in
				// gamPha 20 it also sets battle_flg.
				if ((app.mnuFlg & 64) != 0)
				{
					snd_req_sub(app, 10, 1);
					app.mnuFlg &= -65;
					if (app.gamPha == 20)
					{
						app.battle_flg = true;
					}
				}
				else
				{
					if (app.gamPha == 10)
					{
						app.cptDrw |= 8;
					}
					// menu_exec with 2 runs the submenu's back step. menu_ret_snd_cancel_flg
					// suppresses the back sound once and is then cleared.
					this.menu_exec(app, 2);
					if (menu_ret_snd_cancel_flg == 0)
					{
						snd_req_sub(app, 10, 1);
					}
					else
					{
						menu_ret_snd_cancel_flg = 0;
					}
					// delegate_idx 0 after the back step means the submenu has returned to its
					// top, and one of three exits follows.
					if (this.delegate_idx == 0)
					{
						// This path closes the whole menu and copies selOpt, selUse and selSubMnu
						// back into selSys, selGrp and selAsk before kakin_sel_ctrl_init runs.
						if (app.kakin_jump_flg != 0 || app.review_flg != 0)
						{
							app.sftKeyChg = 3;
							app.sftKeyChg2 = 0;
							app.review_flg = 0;
							app.kakin_jump_flg = 0;
							app.map_rewrite_flg = 1;
							app.mnuFlg = 0;
							app.cptDrw &= -49;
							app.scr_hensu[258] = 0;
							app.joyTrg &= -257L;
							app.selSys = app.selOpt;
							app.selGrp = app.selUse;
							app.selAsk = app.selSubMnu;
							this.kakin_sel_ctrl_init(app, app.selGrp);
						}
						else if (app.scut_save_flg != 0)
						{
							// After a quick save the whole menu closes through the one-frame
							// countdown.
							app.scut_save_flg = 0;
							app.menu_act_time = 1;
							app.not_flip_cnt = 1;
						}
						else
						{
							// Otherwise only the submenu layer (bit 16) is dropped from mnuFlg and
							// cptDrw, and the main grid shows again.
							app.mnuFlg &= -17;
							app.cptDrw &= -17;
							app.map_rewrite_flg = 1;
							app.sftKeyChg2 = 0;
						}
					}
				}
			}
			else
			{
				// Without back, menu_exec with 0 runs the submenu's normal frame.
				this.menu_exec(app, 0);
			}
		}
		else if ((app.joyTrg & _KEY_DIR_SOFT1) != 0L)
		{
			snd_req_sub(app, 10, 1);
			// Cancel in member select returns to the menu grid with the cursor on selMnu; at the
			// grid, cancel starts the close countdown.
			if (app.show_chr_sel != 0)
			{
				app.show_chr_sel = 0;
				this.sel_ctrl_sub_init(app, 2, app.selMnu, 10, 5, 1);
				app.sftKeyChg2 = 0;
			}
			else
			{
				app.menu_act_time = 1;
				app.not_flip_cnt = 2;
			}
		}
		// The confirm key is _KEY_DIR_SELECT: bit 16384 is the tap on touch slot 14 (menu button 0,
		// or party member 0 in member select), which the tap branches below read.
		else if ((app.joyTrg & _KEY_DIR_SELECT) != 0L || (((app.joyOldOffTrg & 1073725440L) != 0L || (app.joyOldOffTrg & 790273982464L) != 0L) && app.menu_act_time == 0))
		{
			// locked is set when the chosen menu may not open.
			var locked = 0;
			if (app.show_chr_sel == 0 && (app.joyTrg & _KEY_DIR_SELECT) == 0L)
			{
				// The shortcut buttons of menu_main_draw: share (KEY_DIR_25), leader change
				// (KEY_DIR_21), trophies (KEY_DIR_22) and gifts (KEY_DIR_23).
				if ((app.joyOldOffTrg & _KEY_DIR_25) != 0L)
				{
					touchAct = 2;
				}
				else if ((app.joyOldOffTrg & _KEY_DIR_21) != 0L)
				{
					touchAct = 3;
				}
				else if ((app.joyOldOffTrg & _KEY_DIR_22) != 0L)
				{
					touchAct = 4;
				}
				else if ((app.joyOldOffTrg & _KEY_DIR_23) != 0L)
				{
					touchAct = 5;
				}
				else
				{
					// A tap on a plain menu button (slots 14..23) selects it and clears the
					// shortcut highlights. touchAct stays 0, so the same tap also opens that menu.
					var keyIdx = this.get_sc_key_idx(app.joyOldOffTrg & 16760832L);
					twitter_button_flg = 0;
					app.top_change_menu_flg = 0;
					app.trophy_menu_flg = 0;
					if (app.selMnu != keyIdx)
					{
						app.selMnu = keyIdx;
						this.sel_ctrl_sub_init(app, 2, app.selMnu, 10, 5, 1);
					}
				}
			}
			else if (app.show_chr_sel != 0 && (app.joyTrg & _KEY_DIR_SELECT) == 0L)
			{
				// In member select, a press on a row picks the member. In touch_mode 0 a new pick
				// sets touchAct 1, which only moves the cursor; in other touch modes touchAct
				// stays 0 and the tap opens the menu at once.
				if ((app.joyTrg & 1032192L) != 0L)
				{
					var keyIdx = this.get_sc_key_idx(app.joyTrg & 1032192L);
					if (app.show_chr != keyIdx)
					{
						app.show_chr = (sbyte)keyIdx;
						if (touch_mode == 0)
						{
							snd_req_sub(app, 9, 1);
							touchAct = 1;
						}
					}
				}
				else if ((app.joyOldOffTrg & 1072693248L) != 0L)
				{
					// The ten slots of 1072693248, less 6, give selMnu 0..9. A different menu is
					// selected and member select is left, while tapping the menu that is already
					// selected sets touchAct 1 and does nothing more this frame.
					var keyIdx = this.get_sc_key_idx(app.joyOldOffTrg & 1072693248L) - 6;
					if (app.selMnu != keyIdx)
					{
						app.selMnu = keyIdx;
						this.sel_ctrl_sub_init(app, 2, app.selMnu, 10, 5, 1);
						app.show_chr_sel = 0;
						if (touch_mode == 0)
						{
							touchAct = 1;
							snd_req_sub(app, 9, 1);
						}
					}
					else
					{
						touchAct = 1;
					}
				}
			}
			// touchAct 1 means the tap only moved a cursor, so nothing opens; 0 and the shortcut
			// values 2..5 go on.
			if (touchAct == 0 || touchAct == 2 || touchAct == 3 || touchAct == 4 || touchAct == 5)
			{
				// The init delegates are indexed by selMnu, so selMnu must stay in 0..9.
				var menuInits = new gameSystem.Delegate[]
				{
					new gameSystem.Delegate(this.menu_item_init),
					new gameSystem.Delegate(this.menu_memo_init),
					new gameSystem.Delegate(this.menu_stat_init),
					new gameSystem.Delegate(this.menu_senryaku_init),
					new gameSystem.Delegate(this.menu_custom_init),
					new gameSystem.Delegate(this.menu_soubi_init),
					new gameSystem.Delegate(this.menu_nakama_init),
					new gameSystem.Delegate(this.menu_sys_init),
					new gameSystem.Delegate(this.menu_madou_labo_init),
					new gameSystem.Delegate(this.menu_kakin_save_init)
				};
				if (app.show_chr_sel == 0 && app.menu_act_time == 0)
				{
					// A confirm while a shortcut is highlighted, or a tap on that shortcut, runs
					// the shortcut instead of opening selMnu.
					if ((twitter_button_flg != 0 && touchAct == 0) || touchAct == 2)
					{
						snd_req_sub(app, 10, 1);
						this.twitter_req(app, 0);
					}
					else if ((app.top_change_menu_flg != 0 && touchAct == 0) || touchAct == 3)
					{
						if (app.player_max > 1)
						{
							// Leader change moves scr_hensu[1219] to the next member in the party
							// order, wrapping at player_max. Example: 3 members with the leader at
							// order 2 gives order 3, which wraps to 0, so scr_hensu[430] becomes
							// leader. With a single member nothing happens and no sound plays.
							var order = this.btl_narabi_idx_get(app, app.scr_hensu[1219]);
							order++;
							if ((int)order >= (int)app.player_max)
							{
								order = 0;
							}
							app.scr_hensu[1219] = app.scr_hensu[430 + (int)order];
							app.image_ptn[1] = this.get_ply_ptn(app, app.scr_hensu[1219]);
							this.fairy_narabi_reset(app);
							snd_req_sub(app, 10, 1);
						}
					}
					else if ((app.trophy_menu_flg == 1 && touchAct == 0) || touchAct == 4)
					{
						snd_req_sub(app, 10, 1);
						// The trophy shortcut opens the submenu layer with menu_rireki_init after
						// the same cursor resets as a normal menu open.
						app.cptDrw &= -9;
						app.mnuFlg |= KEY_DIR_2;
						app.itemIdxSta = 0;
						app.itemIdx = 0;
						app.show_stat_sel = 0;
						app.show_chr = 0;
						app.selGrp = 0;
						app.selSys = 0;
						app.selCurPos = -1;
						app.selCurSubPos = -1;
						app.item_use_mode = 0;
						app.use_item_num = -1;
						app.use_item_chr = -1;
						app.selEqu = 0;
						app.selUse = 0;
						app.selSubMnu = 0;
						app.sftKeyChg2 = 0;
						this.menu_rireki_init(app);
					}
					else if ((app.trophy_menu_flg == 2 && touchAct == 0) || touchAct == 5)
					{
						// The gift request runs only while reward_req_stat is 0.
						if (reward_req_stat == 0)
						{
							snd_req_sub(app, 10, 1);
							this.reward_req(app);
						}
					}
					else
					{
						// Menu 9 is refused while shared_data.crack_flg is set, and so is any menu
						// for which main_menu_lock_chk returns 0. A refused confirm does nothing,
						// not even a sound.
						if ((app.selMnu == 9 && shared_data.crack_flg != 0) || this.main_menu_lock_chk(app, app.selMnu) == 0)
						{
							locked = 1;
						}
						if (locked == 0)
						{
							snd_req_sub(app, 10, 1);
							app.cptDrw &= -9;
							app.mnuFlg |= KEY_DIR_2;
							// The cursor and item-use fields are reset before the init runs:
							// selCurPos, selCurSubPos and the chosen item and target become -1,
							// and the rest become 0.
							app.itemIdxSta = 0;
							app.itemIdx = 0;
							app.show_stat_sel = 0;
							app.show_chr = 0;
							app.selGrp = 0;
							app.selSys = 0;
							app.selCurPos = -1;
							app.selCurSubPos = -1;
							app.item_use_mode = 0;
							app.use_item_num = -1;
							app.use_item_chr = -1;
							app.selEqu = 0;
							app.selUse = 0;
							app.selSubMnu = 0;
							app.sftKeyChg2 = 0;
							if (app.gamPha == 10)
							{
								app.cptDrw |= 2;
							}
							menuInits[app.selMnu](app);
						}
					}
				}
				else if (app.show_chr_sel != 0)
				{
					// Confirming in member select opens selMnu for the member at show_chr, without
					// the cursor resets done at the grid.
					snd_req_sub(app, 10, 1);
					app.mnuFlg |= KEY_DIR_2;
					menuInits[app.selMnu](app);
				}
			}
		}
		else if (app.show_chr_sel == 0 && app.menu_act_time == 0)
		{
			// The shortcut highlights form a ring with the menu grid. joyCnt bits 1 and 8 and the
			// joyTrg bits 64 and 128 move the highlight between the share, leader-change, trophy
			// and gift buttons and back to the grid.
			if (twitter_button_flg != 0)
			{
				if ((app.joyCnt & 1L) != 0L)
				{
					snd_req_sub(app, 9, 1);
					app.selMnu = 7;
					this.sel_ctrl_sub_init(app, 2, app.selMnu, 10, 5, 1);
					twitter_button_flg = 0;
				}
				else if ((app.joyCnt & 8L) != 0L)
				{
					snd_req_sub(app, 9, 1);
					twitter_button_flg = 0;
					app.top_change_menu_flg = 1;
				}
				else if ((app.joyTrg & 64L) != 0L)
				{
					snd_req_sub(app, 9, 1);
					twitter_button_flg = 0;
					app.trophy_menu_flg = 1;
				}
				else if ((app.joyTrg & 128L) != 0L)
				{
					snd_req_sub(app, 9, 1);
					twitter_button_flg = 0;
					app.trophy_menu_flg = 2;
				}
			}
			else if (app.top_change_menu_flg != 0)
			{
				if ((app.joyCnt & 1L) != 0L)
				{
					snd_req_sub(app, 9, 1);
					app.trophy_menu_flg = 2;
					app.top_change_menu_flg = 0;
				}
				else if ((app.joyCnt & 8L) != 0L)
				{
					snd_req_sub(app, 9, 1);
					app.selMnu = 0;
					this.sel_ctrl_sub_init(app, 2, app.selMnu, 10, 5, 1);
					app.top_change_menu_flg = 0;
				}
			}
			else if (app.trophy_menu_flg != 0)
			{
				if ((app.joyCnt & 1L) != 0L)
				{
					snd_req_sub(app, 9, 1);
					app.selMnu = 9;
					if (app.trophy_menu_flg == 2)
					{
						app.selMnu = 5;
					}
					this.sel_ctrl_sub_init(app, 2, app.selMnu, 10, 5, 1);
					app.trophy_menu_flg = 0;
				}
				else if ((app.joyCnt & 8L) != 0L)
				{
					snd_req_sub(app, 9, 1);
					app.trophy_menu_flg = 0;
					app.top_change_menu_flg = 1;
				}
				// With sys_save[72] at 0, the 192 keys toggle the two trophy-row values. Otherwise
				// 64 and 128 walk between those values and the share button: from 2, 64 goes to
				// share, and from 1, 128 goes to share.
				if (app.sys_save[72] == 0)
				{
					if ((app.joyTrg & 192L) != 0L)
					{
						snd_req_sub(app, 9, 1);
						if (app.trophy_menu_flg == 1)
						{
							app.trophy_menu_flg = 2;
						}
						else
						{
							app.trophy_menu_flg = 1;
						}
						twitter_button_flg = 0;
					}
				}
				else if ((app.joyTrg & 64L) != 0L)
				{
					snd_req_sub(app, 9, 1);
					if (app.trophy_menu_flg == 2)
					{
						app.trophy_menu_flg = 0;
						twitter_button_flg = 1;
					}
					else
					{
						app.trophy_menu_flg = 2;
					}
				}
				else if ((app.joyTrg & 128L) != 0L)
				{
					snd_req_sub(app, 9, 1);
					if (app.trophy_menu_flg == 1)
					{
						app.trophy_menu_flg = 0;
						twitter_button_flg = 1;
					}
					else
					{
						app.trophy_menu_flg = 1;
					}
				}
			}
			else
			{
				// selMnu is a 5-wide grid: selMnu / 5 is the row and selMnu % 5 the column, both
				// read from the value before sel_ctrl moved it. Example: 7 is row 1, column 2.
				var prevMnu = app.selMnu;
				app.selMnu = this.sel_ctrl(app);
				// Bit 1 from the top row moves the highlight to the leader-change button. With
				// sys_save[72] at 0, bit 8 from the bottom row sets it too, but the block below
				// clears it again.
				if ((prevMnu / 5 == 0 && (app.joyCnt & 1L) != 0L) || (app.sys_save[72] == 0 && prevMnu / 5 == 1 && (app.joyCnt & 8L) != 0L))
				{
					app.top_change_menu_flg = 1;
				}
				if (prevMnu / 5 == 1 && (app.joyCnt & 8L) != 0L)
				{
					// From the bottom row, bit 8 picks the button under the cursor column. With
					// sys_save[72] set, column 0 gives the gift value 2, column 4 gives the trophy
					// value 1, and the rest give share; with it clear, columns 0 and 1 give 2 and
					// the rest give 1.
					if (app.sys_save[72] != 0)
					{
						if (prevMnu % 5 == 0)
						{
							app.trophy_menu_flg = 2;
						}
						else if (prevMnu % 5 == 4)
						{
							app.trophy_menu_flg = 1;
						}
						else
						{
							twitter_button_flg = 1;
						}
					}
					else
					{
						if (prevMnu % 5 < 2)
						{
							app.trophy_menu_flg = 2;
						}
						else
						{
							app.trophy_menu_flg = 1;
						}
						app.top_change_menu_flg = 0;
					}
				}
			}
		}
		else if (app.show_chr_sel != 0 && (app.joyCnt & 192L) != 0L)
		{
			// In member select, only the 192 keys move show_chr.
			app.show_chr = (sbyte)this.sel_ctrl(app);
		}
		// In gamPha 10, when exactly layers 1 and 16 are up, cptDrw bit 1 is also set.
		if (app.gamPha == 10 && app.mnuFlg == (1 | 16))
		{
			app.cptDrw |= 1;
		}
		// Every mnuFlg bit is mirrored into cptDrw at the end of each frame; the item and skill use
		// layers (bits 128, 8192, 268435456) also go when their mnuFlg bit is cleared.
		app.cptDrw = app.cptDrw & ~268443776 | app.mnuFlg;
	}
}

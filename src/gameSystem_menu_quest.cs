/*
 * Draws the quest menu for main story and sub quests as a paged, slideable detail view, and checks
 * and pays sub quest rewards. Sub quests index three parallel tables by quest number - 100. The
 * condition table is checked by GetSubQuestValue through the get_* counters, the reward table is
 * paid by SubQuestGetItem, and the write table then sets the quest flag scr_flg[400 + quest] to 3.
 * menu_quest_draw reads that flag to choose between progress text, a take-reward button (key
 * KEY_DIR_12) and a received note. The two gauge drawers render bars with marks or buttons, and
 * menu_rireki_init registers the menu_rireki handlers.
 */
using System;
using System.Linq;
using UnityEngine;


public partial class gameSystem {




				//[quest number - 100] reward {type, value, count}: type 4 = value gold (scr_hensu 416); every sub quest 100 gold
				private int[][]		sub_quest_item_tbl		= System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Select(System.Linq.Enumerable.Range(0, 100), n => new int[] { 4, 100, 0 }));
				//[quest number - 100] (quests 100..199, flags scr_flg[500..599]) {type, index, threshold} rows: met once its own quest flag reaches 2 (cleared)
				private int[][,]	sub_quest_clear_tbl		= System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Select(System.Linq.Enumerable.Range(0, 100), n => new int[,] { { 0, 500 + n, 2 } }));
				//[quest number - 100] {type, index, value} writes after the reward: its own quest flag scr_flg[500 + n] becomes 3 (reward received)
				private int[][,]	sub_quest_hensu_tbl		= System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Select(System.Linq.Enumerable.Range(0, 100), n => new int[,] { { 0, 500 + n, 3 } }));
				/// <summary>
				/// Index i is the button position drawn by mayose_gauge_draw; a button whose value
				/// here exceeds the current gauge is dimmed.
				/// </summary>
				private int[]		mayose_gauge_kijyun		= { 100, KEY_DIR_ANA_ALL, 0, KEY_DIR_ANA_ALL, 100 };	//[lure button 0..4] gauge value scr_hensu[1436 + idx] needed to open it (the steps of mayose_lv_min_get / mayose_lv_max_get)



		//■クエスト■
		//サブクエスト
		private void menu_quest_draw(GameLib app) {

			int	ofx;
			int ofy;
			int idx;
			int jmp	= 1;		//ループ回数
			int add	= 1;		//ページング処理相対
			int n;
			int i;
			int m;
			int nn;
			int oo;
			int page;


			// show_quest 1 gives every sub quest its own indicator page, while other values group
			// ten entries per indicator page; 0 draws main story titles.
			page	= app.show_quest;

			if (page != 1) {
				if (app.menu_flick_jump_idx >= 0) {
					// During a flick the indicator shows the jump target; with ten per page, 23
					// entries give (23 + 9) / 10 = 3 pages and entry 14 lies on page 1.
					page_window_draw(app, 480, 496, KEY_DIR_8, KEY_DIR_22, (app.have_item_list_max + 10 - 1) / 10, app.menu_flick_jump_idx / 10, 0, 960);
				} else {
					i = 0;
					// The slide offset reaches the indicator only when the move crosses a
					// ten-entry boundary: a negative offset from entry 9, 19, ... or a positive
					// one from entry 0, 10, ...; inside a group the indicator stays still.
					if (app.menu_pos_add_x < 0 && (app.itemIdxSta + 1) % 10 == 0) {
						i = app.menu_pos_add_x;
					} else if (app.menu_pos_add_x > 0 && app.itemIdxSta % 10 == 0) {
						i = app.menu_pos_add_x;
					}
					page_window_draw(app, 480, 496, KEY_DIR_8, KEY_DIR_22, (app.have_item_list_max + 10 - 1) / 10, app.itemIdxSta / 10, i, 960);
				}
			} else {
				if (app.menu_flick_jump_idx >= 0) {
					page_window_draw(app, 480, 496, KEY_DIR_8, KEY_DIR_22, app.have_item_list_max, app.menu_flick_jump_idx, 0, 960);
				} else {
					page_window_draw(app, 480, 496, KEY_DIR_8, KEY_DIR_22, app.have_item_list_max, app.itemIdxSta, app.menu_pos_add_x, 960);
				}
			}

			if (app.have_item_list_max > 1) {
				// A drag anywhere on the screen is accepted once there is more than one entry to
				// move to.
				drag_area_set(0, -screen_ofx, -screen_ofy, screen_width, screen_height, 0, 0, 0, 0, 0, 0, 0, 0);
			}

			ofx	= 80 + 16;
			ofy	= 96;
			if (page == 0) {
				ofy	+= 75;
			}

			if (app.have_item_list_max > 0) {

				// While sliding, content goes into a clipped 760x296 request and two entries are
				// drawn (jmp = 2), the current one and the incoming one; ofx and ofy are rebased
				// to be relative to that area.
				if (app.menu_pos_add_x != 0) {
					req_flush(1);
					g2d_req_init(layer_zoom[cam_layer], ofx + 4 + screen_ofx, ofy - 60 + 4 - screen_ofy, 760, 296, 760 / 2, 296 / 2);
					clip_enable_flg = false;
					ofx	-= ofx + 4 + screen_ofx;
					ofy	-= ofy - 60 + 4 + screen_ofy;
					jmp	= 2;
				}

				// itemIdxStaKeep3 replaces the cursor while itemIdxKeepFlag is set.
				idx		= !app.itemIdxKeepFlag ? app.itemIdxSta : app.itemIdxStaKeep3;
				n		= app.have_item_list[idx];

				for (i = 0; i < jmp; i++) {

					m = ofx + app.menu_pos_add_x;
					// On the second pass the neighbour is the previous entry for a positive offset
					// and the next one otherwise, placed one 960-pixel screen away on that side; a
					// flick target overrides the neighbour index.
					if (i != 0 && app.menu_pos_add_x > 0) {
						add = -1;
					}

					if (app.menu_flick_jump_idx >= 0 && i > 0) {
						idx = app.menu_flick_jump_idx;
					} else {
						idx += i * add;
					}
					m	+= 960 * (i * add);

					nn	= m - 100;

					n = app.have_item_list[idx];

					__setColor(app, 0xFFFFFF);

					if (page == 0) {

						// The main story number is the quest's position in quest_narabi_tbl plus
						// one, shown as two large digits.
						oo = Array.IndexOf(quest_narabi_tbl, (short) n);
						
						if (japan == true) {
							drawString_sub(app, String.Format("メインストーリー{0}", get_str_large_num(app, oo + 1, 2)), nn + 480, ofy - KEY_DIR_SHARP, 1);
						} else {
							drawString_sub(app, String.Format("Main Quest {0}", get_str_large_num(app, oo + 1, 2)), nn + 480, ofy - KEY_DIR_SHARP, 1);
						}
					} else if (page == 1) {
						oo = Array.IndexOf(quest_narabi_tbl, (short) n);
						if (japan == true) {
							// Subtracting 82 numbers sub quests from 1, so the 83rd entry of
							// quest_narabi_tbl becomes Subquest 01.
							drawString_sub(app, String.Format("クエスト{0}", get_str_large_num(app, oo + 1 - 82, 2)), nn + 480, ofy - KEY_DIR_SHARP, 1);
						} else {
							drawString_sub(app, String.Format("Subquest {0}", get_str_large_num(app, oo + 1 - 82, 2)), nn + 480, ofy - KEY_DIR_SHARP, 1);
						}
					}

					// A quest flag of 0 leaves only the number shown; continue skips the name and
					// text for this pass only.
					if (app.scr_flg[400 + n] == 0) {
						continue;
					}
					if (page == 0) {
						__setColor(app, 0xFFC400);
					} else {
						__setColor(app, 0xFFFFFF);
					}

					if (japan == true) {
						drawString_sub(app, get_pname_chg(app, quest_name_tbl[n]), nn + 480,   ofy + KEY_DIR_10, 1);
					} else {
						drawString_sub(app, get_pname_chg(app, e_quest_name_tbl[n]), nn + 480, ofy + KEY_DIR_10, 1);
					}

					// Non-sub quests show every description line; sub quests use fixed lines: 0
					// client, 1 location, 2 and 3 body, 5 reward.
					if (page != 1) {

						__setColor(app, 0xFFFFFF);

						if (japan == true) {
							oo = quest_setumei_tbl[n].Length;
							for (m = 0; m < oo; m++) {
								drawString_sub(app, get_quest_setumei_chg(app, quest_setumei_tbl[n][m]), nn + 480, ofy + USER_KEY_BUTTON_MAX + m * KEY_DIR_26, 1);
							}
						} else {
							oo = e_quest_setumei_tbl[n].Length;
							for (m = 0; m < oo; m++) {
								drawString_sub(app, get_quest_setumei_chg(app, e_quest_setumei_tbl[n][m]), nn + 480, ofy + USER_KEY_BUTTON_MAX + m * KEY_DIR_26, 1);
							}
						}

					} else {

						if ((japan == true && quest_setumei_tbl[n].Length >= 2) || (japan != true && e_quest_setumei_tbl[n].Length >= 2)) {

							__setColor(app, 0xFFC400);
							if (japan == true) {
								drawString_sub(app, "■依頼主", m + 219, ofy + USER_KEY_BUTTON_MAX, 1);
								drawString_sub(app, "■場所",   m + 549, ofy + USER_KEY_BUTTON_MAX, 1);

								__setColor(app, 0xFFFFFF);
								drawString_sub(app, get_pname_chg(app, quest_setumei_tbl[n][0]), m + 219, ofy + USER_KEY_BUTTON_MAX + KEY_DIR_26, 1);
								drawString_sub(app, quest_setumei_tbl[n][1], m + 549, ofy + USER_KEY_BUTTON_MAX + KEY_DIR_26, 1);
							} else {
								drawString_sub(app, "■Client", m + 219, ofy + USER_KEY_BUTTON_MAX, 1);
								drawString_sub(app, "■Location", m + 549, ofy + USER_KEY_BUTTON_MAX, 1);

								__setColor(app, 0xFFFFFF);
								drawString_sub(app, get_pname_chg(app, e_quest_setumei_tbl[n][0]), m + 219, ofy + USER_KEY_BUTTON_MAX + KEY_DIR_26,1 );
								drawString_sub(app, e_quest_setumei_tbl[n][1], m + 549, ofy + USER_KEY_BUTTON_MAX + KEY_DIR_26, 1);
							}
						}

						if (japan == true) {
							if (quest_setumei_tbl[n].Length >= 5) {
								for (m = 0; m < 2; m++) {
									drawString_sub(app, get_quest_setumei_chg(app, quest_setumei_tbl[n][m + 2]), nn + 480, ofy + 144 + m * KEY_DIR_26, 1);
								}
							}
						} else {
							if (e_quest_setumei_tbl[n].Length >= 5) {
								for (m = 0; m < 2; m++) {
									drawString_sub(app, get_quest_setumei_chg(app, e_quest_setumei_tbl[n][m + 2]), nn + 480, ofy + 144 + m * KEY_DIR_26, 1);
								}
							}
						}
					}
				}

				// Closes the clipped request opened for the slide so later drawing is not clipped
				// to it.
				if (app.menu_pos_add_x != 0) {
					req_flush(1);
					g2d_req_init(layer_zoom[cam_layer]);
				}

				if (app.have_item_list_max > 1 && app.selOptSta != 0) {
					menu_allow_draw(app, KEY_DIR_2, 920, 252);
				}

				// n now holds the quest drawn in the last pass, which during a slide is the
				// incoming neighbour.
				if (page == 1) {
					if (app.scr_flg[400 + n] >= 1) {
						ofx = 80 + 16;
						ofy = 384 - 36;

						__setColor(app, 0xFFC400);
						if (japan == true) {
							drawString_sub(app, "報酬", ofx + 240, ofy + 8 + KEY_DIR_8, 1);
						} else {
							drawString_sub(app, "Reward: ", ofx + 240, ofy + 8 + KEY_DIR_8, 1);
						}

						// Reward details and status are drawn only when no slide is in progress.
						if (app.menu_pos_add_x == 0) {

							if(japan == true) {
								// The reward line (index 5) needs at least eight description
								// lines.
								if (quest_setumei_tbl[n].Length >= 8) {
									__setColor(app, 0xFFFFFF);
									drawString_sub(app, get_quest_setumei_chg(app, quest_setumei_tbl[n][5]), ofx + 240, ofy + KEY_SENSOR_INIT + KEY_DIR_8, 1);
								}
							} else {
								if (e_quest_setumei_tbl[n].Length >= 8) {
									__setColor(app, 0xFFFFFF);
									drawString_sub(app, get_quest_setumei_chg(app, e_quest_setumei_tbl[n][5]), ofx + 240, ofy + KEY_SENSOR_INIT + KEY_DIR_8, 1);
								}
							}

							// Flag 3 means the reward was taken; otherwise a met condition shows
							// the take-reward button and anything else shows progress.
							if (app.scr_flg[400    + n] == 3) {
								__setColor(app, 0xFFFFFF);
								if (japan == true) {
									drawStringCenter("報酬受け取り済み", 726, 404 - 2);
								} else {
									drawStringCenter("Reward received", 726, 404 - 2);
								}
							} else if (SubQuestClearCheck(app, n - 100)) {
								n = 100;
								// n is reused as the button brightness: 100, or the value of
								// icade_col_par_get when selPos is 1 and sys_save[KEY_DIR_17] is
								// nonzero.
								if (app.selPos == 1 && app.sys_save[KEY_DIR_17] != 0) {
									n = icade_col_par_get();
								}
								i = get_tap_icon_scale(app, 100, KEY_DIR_12);
								window_draw(app, 652, 360, 148, 116, 4, 2, n, 100);
								// Touch key KEY_DIR_12 covers the same 148x116 box as the button
								// window.
								sys_key_req(KEY_DIR_12, 652, 360, 148, 116, 1, 2);
								__setColor(app, 0xFFFFFF);
								if (japan == true) {
									drawStringCenter("報酬", 724, 382);
									drawStringCenter("受け取り", 724, 422);
								} else {
									drawStringCenter("Take", 724, 382);
									drawStringCenter("Reward", 724, 422);
								}
							} else {
								__setColor(app, 0xFFFFFF);
								// Each sub_quest_mon_cnt row is {quest, flag index, target,
								// counter flag index}; the first row for this quest whose flag is
								// positive shows target minus counter, e.g. target 10 and counter
								// 3 give 7.
								for (i = 0; i < sub_quest_mon_cnt.GetLength(0); i++) {
									if (n == sub_quest_mon_cnt[i, 0] && app.scr_flg[sub_quest_mon_cnt[i, 1]] > 0) {
										m = sub_quest_mon_cnt[i, 2];
										nn = app.scr_flg[sub_quest_mon_cnt[i, 3]]; 
										if(japan == true) {
											string trans = String.Format("残り討伐数：{0}", (m - nn));
											drawStringCenter(trans, 726, 402);
										} else {
											string trans = String.Format("Left to kill:  {0}", (m - nn));
											drawStringCenter(trans, 726, 402);
										}
										break;
									}
								}

								// i equals the row count only when no row matched, so quests
								// without an active kill counter show In progress.
								if (i == sub_quest_mon_cnt.GetLength(0)) {
									if(japan == true) {
										drawStringCenter("現在進行中", 726, 402);
									} else {
										drawStringCenter("In progress", 726, 402);
									}
								}
							}
						}

					}

					//報酬受け取りメッセージ
					if (app.selSubQuest == 3) {
						// selSubQuest 3 reports the reward as taken and 4 asks the player to lower
						// stock, each over a darkened background.
						back_mesh_draw(app);
						if(japan == true) {
							dialog_style_msg_draw(app, "報酬を受け取りました。", 14);
						} else {
							dialog_style_msg_draw(app, "Accepted reward.", 14);
						}
					} else if (app.selSubQuest == 4) {
						back_mesh_draw(app);
						if(japan == true) {
							dialog_style_msg_draw(app, "所持数を減らしてから受け取ってください。", 14);
						} else {
							dialog_style_msg_draw(app, "Stock must be reduced to accept.", 14);
						}
					}
				}

			} else {
				// With no entries only this notice is drawn, 80 pixels below the title line.
				__setColor(app, 0xFFFFFF);
				if (japan == true) {
					drawStringCenter("受注しているクエストがありません。", 480, ofy + KEY_DIR_10 + 80);
				} else {
					drawStringCenter("No quests accepted yet.", 480, ofy + KEY_DIR_10 + 80);
				}
			}
		}

		/// <summary>
		/// Checks every {type, index, threshold} row of x and succeeds only if each value reaches
		/// its threshold; a table with no rows succeeds. Types 0 and 1 read scr_flg or scr_hensu at
		/// index, 2 an item count, 3, 4 and 14 fixed sint values that ignore index, 5 and 6
		/// scr_hensu offset by 899 or 3481, and 7 to 13 the counters below.
		/// </summary>
		private bool GetSubQuestValue(GameLib app, int[,] x) {
			int useValue;
			for (int i = 0; i < x.GetLength(0); i++) {
				int type = x[i, 0];
				int atai = x[i, 1];
				useValue =
					(type == 0     ? app.scr_flg[atai]                    : 
					(type == 1     ? app.scr_hensu[atai]                  : 
					(type == 3     ? sint_get(app, app.scr_hensu, 469)    : 
					(type == 4     ? sint_get(app, app.scr_hensu, 416)    : 
					(type == 2     ? get_have_item_num(app, atai, 1)      : 
					(type == 5     ? app.scr_hensu[899 + atai]            : 
					(type == 6     ? app.scr_hensu[3481 + atai]           : 
					(type == 7     ? get_nakama_num(app,  atai, KEY_DIR_6) : 
					(type == 8     ? get_nakama_num(app,  atai, 14)       : 
					(type == 9     ? get_zukan_num(app, atai)             : 
					(type == 10    ? get_wep_state_max(app, atai)         : 
					(type == 11    ? get_quest_clear_num(app)             : 
					(type == 12    ? get_nakama_flg(app,  atai)           : 
					(type == 14    ? sint_get(app, app.scr_hensu, 1234)   : 
					(type == 13    ? get_job_level(app, atai)             :
																		(-9999))))))))))))))));

				// Unknown types yield -9999, which fails any threshold above -9999, and are
				// logged.
				if (useValue == -9999) {
					Debug.Log("GetSubQuestValue Error" + type);
				}

				int atai2 = x[i, 2];

				// For member counts a negative threshold is relative to the total: with 12 of a
				// kind, -1 demands 11.
				if (type == 7) {
					if (atai2 < 0) {
						atai2 = get_syuzoku_max(app, atai) + atai2;
					}
				} else if(type == 8) {
					if (atai2 < 0) {
						atai2 = get_job_max(app, atai) + atai2;
					}
				}

				if (useValue < atai2) {
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Returns 0 until every one of the ids 0..99 whose parameter 14 equals value is a member;
		/// then returns the lowest scr_hensu[3759 + id] among those ids.
		/// </summary>
		public int get_job_level(GameLib app, int value) {

			int a = get_nakama_num(app, value, 14);
			if (a < get_job_max(app, value)) {
				return 0;
			}

			return Enumerable.Range(0, 100)
				.Where(x => otomon_para_get(app, x, 14, 0) == value)
				.Select(x => app.scr_hensu[3759 + x])
				.Min();
		}

		/// <summary>
		/// Reads the bit that get_nakama_num tests for membership, here for id value.
		/// </summary>
		public int get_nakama_flg(GameLib app, int value) {
			return sint_bit_get(app, app.scr_hensu, 3751, 8, value + 1);
		}

		/// <summary>
		/// Counts how many of the KEY_DIR_11 values starting at scr_hensu[60] are 99 or more.
		/// </summary>
		public int get_quest_clear_num(GameLib app) {
			return app.scr_hensu.Skip(60).Take(KEY_DIR_11)
				.Count(x => x >= 99);
		}

		/// <summary>
		/// Counts ids in 0..99, or 0..107 when gatya is set, whose parameter 14 equals value,
		/// members or not.
		/// </summary>
		public int get_job_max(GameLib app, int value, bool gatya = false) {
			return Enumerable.Range(0, (gatya ? 108 : 100))
				.Where(x => otomon_para_get(app, x, 14, 0) == value).Count();
		}


		/// <summary>
		/// Same as get_job_max but compares parameter KEY_DIR_6.
		/// </summary>
		public int get_syuzoku_max(GameLib app, int value, bool gatya = false) {
			return Enumerable.Range(0, (gatya ? 108 : 100))
				.Where(x => otomon_para_get(app, x, KEY_DIR_6, 0) == value).Count();
		}

		/// <summary>
		/// Same id range, counting only ids whose member bit (bit id + 1 of the field at
		/// scr_hensu[3751]) is set and whose parameter para equals value.
		/// </summary>
		public int get_nakama_num(GameLib app, int value, int para, bool gatya = false) {
			return Enumerable.Range(0, (gatya ? 108 : 100))
				.Select(x => new { type = otomon_para_get(app, x, para, 0), flag = sint_bit_get(app, app.scr_hensu, 3751, 8, x + 1)})
				.Where(x => x.flag != 0 && x.type == value).Count();
		}

		/// <summary>
		/// value is not used: counts non-negative entries of mon_zukan_narabi_tbl2 whose bit at
		/// twice their number in the scr_flg bit field from 1441 is set.
		/// </summary>
		public int get_zukan_num(GameLib app, int value) {
			return mon_zukan_narabi_tbl2
				.Where(x => x >= 0)
				.Select(mon_num => byte_bit_get(app, app.scr_flg, 1441, 90, mon_num << 1))
				.Count(x => x != 0);
		}

		/// <summary>
		/// value is not used; the result is scr_hensu[1239] as stored.
		/// </summary>
		public int get_wep_state_max(GameLib app, int value) {
			return app.scr_hensu[1239];
		}

		/// <summary>
		/// quest_no is quest number - 100, 0..99.
		/// </summary>
		public bool SubQuestClearCheck(GameLib app, int quest_no) {
			return GetSubQuestValue(app, sub_quest_clear_tbl[quest_no]);
		}

		/// <summary>
		/// True when any of the first KEY_DIR_11 sub quests has its condition met and its flag
		/// scr_flg[500 + i] is not yet 3, that is, a reward is waiting.
		/// </summary>
		public bool SubQuestClearCheck(GameLib app) {
			for (int i = 0; i < KEY_DIR_11; i++) {
				if (SubQuestClearCheck(app, i)) {
					if (app.scr_flg[400 + i + 100] != 3) {
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Pays the reward of sub quest quest_no, then applies its write rows; returns false before
		/// changing anything when the grant would pass a limit.
		/// </summary>
		public bool SubQuestGetItem(GameLib app, int quest_no) {
			int i;
			int x	= sub_quest_item_tbl[quest_no][0];
			int y	= sub_quest_item_tbl[quest_no][1];

			//補正値を修正するときはここも修正
			int n	= (x != 2 ? y : sub_quest_item_tbl[quest_no][2]);

			// Items stop at 99, so 95 held plus 5 is refused; the sint at 469 must stay below
			// 99999999 and gold at 416 below 99999, so 99950 gold plus 100 is refused.
			if (x == 2 && get_have_item_num(app, y, 1) + n > 99) {
				return false;
			}

			if (x == 3 && sint_get(app, app.scr_hensu, 469) + y >= 99999999) {
				return false;
			}

			if (x == 4 && sint_get(app, app.scr_hensu, 416) + y >= 99999) {
				return false;
			}

			switch (x) {

				case 2:
					app.item_chk_cnt	= n;								//所持数変動時の増減値
					item_chk(app, y, 1);								//所持数変動
				break;

				case 3:
					sint_add(app, app.scr_hensu, 469, y);
				break;

				case 4:
					sint_add(app, app.scr_hensu, 416, y);
				break;
			}

			// Write rows run only after a successful grant; with these tables this is the single
			// row setting the quest flag to 3.
			for (i = 0; i < sub_quest_hensu_tbl[quest_no].GetLength(0); i++) {

				switch (sub_quest_hensu_tbl[quest_no][i, 0]) {

					case 2:
						// Type 2 rows make the count positive and call item_chk with mode 0
						// instead of the grant's mode 1.
						app.item_chk_cnt	= Mathf.Abs(sub_quest_hensu_tbl[quest_no][i, 2]);	//所持数変動時の増減値
						item_chk(app, sub_quest_hensu_tbl[quest_no][i, 1], 0);					//所持数変動
					break;

					case 0:
						// The old flag byte is kept so the achievement check receives it alongside
						// the flag index.
						x = app.scr_flg[sub_quest_hensu_tbl[quest_no][i, 1]] & 0xFF;
						app.scr_flg[sub_quest_hensu_tbl[quest_no][i, 1]] = (sbyte) sub_quest_hensu_tbl[quest_no][i, 2];
						scr_flg_set_analytics_achivement_chk(app, sub_quest_hensu_tbl[quest_no][i, 1], x);
					break;

					case 1:
						app.scr_hensu[sub_quest_hensu_tbl[quest_no][i, 1]] = (short) sub_quest_hensu_tbl[quest_no][i, 2];
					break;

					case 3:
						// Types 3 and 4 take the amount from column 1, not column 2; type 3 also
						// casts it to short.
						sint_add(app, app.scr_hensu, 469, (short) sub_quest_hensu_tbl[quest_no][i, 1]);
					break;

					case 4:
						sint_add(app, app.scr_hensu, 416, sub_quest_hensu_tbl[quest_no][i, 1]);
					break;
				}
			}

			return true;
		}

		/////////////////////////////////////////////////
		//ゲージメモリ描画
		//現在値、最大値が同じになると正規化してか割る300がバグるのでテーブルに最大値を入れて回避
		//３００はゲージスプライト横幅-８
		private void memori_gauge_draw(GameLib app, int x, int y, int width, long num, int memori_tbl_idx, int cmp_draw_flg) {

			int i;
			int tmp;
			int cnt;
			int hsp		= 0;
			int sta;
			int btm;
			// Each gauge_memori_tbl row is {icon scale, icon y offset, value, pattern, value,
			// pattern, ...}; max is the value of the last pair, and num is clamped to it.
			int max		= gauge_memori_tbl[memori_tbl_idx][gauge_memori_tbl[memori_tbl_idx].Length - 2];

			if (num > max) {
				num		= max;
			}

			draw_ptn_sub(app, KEY_DIR_6, x, y, 100, 100, 0);
			// The frame is a left cap, a stretched middle, then a right cap at width - 8.
			draw_ptn_sub(app, KEY_DIR_10, x + 8, y, ((width - KEY_DIR_2) * 100) / 4, 100, 0);
			draw_ptn_sub(app, KEY_DIR_12, x + width - 8, y, 100, 100, 0);

			// Fill width is (width - 8) * num / max, e.g. width 308, max 1000, num 250 gives 75; a
			// full gauge is forced to width - 8 and any positive value shows at least 4 pixels.
			if (num > 0) {
				hsp	= (int) (((width - 8) * num) / max);
				if (num == max) {
					hsp = width - 8;
				}
				if (hsp < 4) {
					hsp = 4;
				}
				draw_ptn_sub(app, KEY_DIR_7, x + 4, y + 4, ((100 * hsp) / 4), 100, 0);
			}

			sta = gauge_memori_tbl[memori_tbl_idx][0];
			btm = gauge_memori_tbl[memori_tbl_idx][1];

			cnt = (gauge_memori_tbl[memori_tbl_idx].Length - 2) / 2;

			__setColor(app, 0xFFFFFF);

			for (i = 0; i < cnt; i++) {
				// Each mark sits at (width - 6) * value / max under a 4x8 white tick; the long
				// cast keeps the product from overflowing int.
				tmp = (int)((long) (width - 6) * gauge_memori_tbl[memori_tbl_idx][2 + i * 2] / max);

				_fillRect(x + tmp - 2, y - 8, 4, 8);

				// The icon is centred on the tick by half its pattern width (low 16 bits of
				// all_ptn entry 2) scaled by sta percent, e.g. width 40 at scale 100 gives 20.
				int iii = (app.all_ptn[gauge_memori_tbl[memori_tbl_idx][2 + i * 2 + 1] * 4 + 2] & 0xFFFF);
				hsp = (int)iii * sta / (100 * 2);

				draw_ptn_sub(app, gauge_memori_tbl[memori_tbl_idx][2 + i * 2 + 1], x + tmp - hsp, y + btm, sta, sta, 0);
			}
		}

		/////////////////////////////////////////////////
		//まとめアイテム機能ゲージ描画
		private void mayose_gauge_draw(GameLib app, int x, int y, int mode, int mayose_idx, int active_idx) {

			int i;
			int tmp;
			int hsp;
			int addx;
			int cnt;
			int end;
			int max;
			// val is this mayose_idx's gauge, 0..100, and scr_hensu[1396 + mayose_idx] holds its
			// chosen button.
			int val	= app.scr_hensu[1436 + mayose_idx];
			string[] mayose_button_description = new string[5] { "無し", "半分", "標準", "２倍", "３倍" };
			string[] mayose_button_description_eng = new string[5] { "None", "Half", "Normal", "Double", "Triple" };

			addx	= 0;
			cnt		= 5;
			end		= 600;
			max		= 100;
			// Mode 0 shows buttons 0 to 4 on a 600-wide frame; any other mode skips button 0,
			// shows 1 to 3 and draws a 300-wide frame shifted by 150.
			if (mode != 0) {
				addx = 1;
				cnt = 4;
				end = 300;
				max = 100 / KEY_DIR_ANA_ALL4 * KEY_DIR_ANA_ALL;
			}

			draw_ptn_sub(app, KEY_DIR_6, x + addx * 150, y, 100, 100, 0);
			draw_ptn_sub(app, KEY_DIR_10, x + KEY_DIR_5 + addx * 150, y, ((end - KEY_DIR_26) * 100) / KEY_DIR_4 + 7, 100, 0);
			draw_ptn_sub(app, KEY_DIR_12, x + end - KEY_DIR_6 + addx * 150, y, 100, 100, 0);

			/////////////////////////////////////////////////
			//サイドスキル用を流用
			end	= 600;

			/////////////////////////////////////////////////

			if (val > 0) {
				// The fill always uses the 600 width and grows from the centre x + 300: val 50
				// gives hsp 297 starting at x + 152, val 100 gives 594.
				hsp	= (int) (((end - 6) * (long) val) / 100);
				if (val == 100) {
					hsp = end - 6;
				}
				if (hsp < 4) {
					hsp = 4;
				}
				draw_ptn_sub(app, 21, x + 3 + 300 - 3 - hsp / 2, y + 2, (100 * hsp) / KEY_DIR_18, 100, 0);
			}

			for (i = addx; i < cnt; i++) {

				tmp = 100;

				//第２画面で使うとき
				if (active_idx == i) {
					tmp = icade_col_par_get();
				}

				// A button whose threshold exceeds val is at half brightness; touch key 14 + i is
				// registered only at brightness 100, so a locked button that is not active gets
				// none.
				if (mayose_gauge_kijyun[i] > val) {
					tmp /= 2;
				}

				// The chosen button uses pattern 30 with a larger offset, the others pattern 206.
				if (app.scr_hensu[1396 + mayose_idx] != i) {
					draw_ptn_sub2(app, 206, x + i * 150 - KEY_DIR_5 - 7, y - KEY_DIR_5, 100, 100, 0, 90, tmp, 0, 0, 0, 0, 0, 0);
				} else {
					draw_ptn_sub2(app, 30, x + i * 150 - KEY_DIR_12 - 7, y - KEY_DIR_12, 100, 100, 0, 90, tmp, 0, 0, 0, 0, 0, 0);
				}

				if (tmp == 100) {
					sys_key_req(14 + i, x + i * 150 - KEY_DIR_12 - 7, y - KEY_DIR_12, 67, 67, 1, 2);
				}
			}

			//文字色
			for (i = addx; i < cnt; i++) {

				__setColor(app, 0xFFFFFF);
				// The chosen setting's name is also shown once at 480, 314, apart from each
				// button's label.
				if(app.scr_hensu[1396 + mayose_idx] == i) {
					if(japan == true) {
						drawString_sub(app, "現在の設定：" + mayose_button_description[i], 480, 314, 9);
					} else {
						drawString_sub(app, "Current: " + mayose_button_description_eng[i], 480, 314, 9);
					}
				}

				tmp	= 1;

				__setColor(app, 0xFFFFFF);
				// The active label adds style bit 4 with yellow text and an outline colour; a
				// locked label turns grey, overriding the yellow.
				if (active_idx == i) {
					tmp |= 4;
					__setColor(app, 0xFFFF00);
					setHutiColor(app, 0);
				}

				if (mayose_gauge_kijyun[i] > val) {
					__setColor(app, 0x888888);
				}

				drawString_sub(app, (japan == true ? mayose_button_description[i] : mayose_button_description_eng[i]), x + i * 150 + 8 - 7, y + KEY_DIR_ANA_ALL4, tmp);
			}
		}

		//■終了処理■
		private void menu_quest_ret(GameLib app) {

			// Restores soft key set 3 and clears the draw-cancel flag and box count set by
			// menu_rireki_init before kill_menu removes the menu.
			app.sftKeyChg		= 3;
			app.sftKeyChg2		= 0;

			app.sub_cock_draw_cancel_flg = 0;
			app.genCnt					= 0;

			kill_menu();
		}

		//■メニュー初期化 (履歴追加)■
		private void menu_rireki_init(GameLib app) {

			int n;

			app.sub_cock_draw_cancel_flg	= 1;									//料理、ブレス描画中止フラグ

			app.selOpt = 0;

			// A nonzero result n selects a cell in rows of four: n = 7 gives selOpt 2 and selGrp
			// 1; zero keeps the first cell.
			n = trophy_jyouken_clear_chk(app);

			if (n != 0) {
				app.selOpt = ((n - 1) % 4);
				app.selGrp = (n - 1) / 4;
			}

			get_map_item_init(app);													//マップ毎のアイテム所持チェック

			app.genCnt						= get_box_data_cnt(app);				//ボックスの個数取得

			quest_clear_reset(app);

			app.farm_efe_set				= 0;									//農園の焚き火音再設定を指示しないと音が切り替わらない為

			menu_flick_init(app);
			page_window_touch_init(app);
			draw_2d_req_init(app);

			add_menu(menu_rireki_ctrl, menu_rireki_draw, menu_rireki_ret);

			gpg_key_init(app);
		}
}

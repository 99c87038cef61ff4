/*
 * Draws the equipment customise screen and handles backing out of it. app.selGrp chooses the mode,
 * matching the three bottom buttons: 0 synthesises weapons, 1 transfers effects, and 2 sets
 * favourites. app.selEqu is the step: 0 is the mode picker, 1 picks the base weapon and 2 picks
 * materials. A nonzero app.selSys lays a confirmation or result dialog over the current step.
 * menu_custom_draw reads this shared state and enables the Select All button through
 * custom_all_active_chk. menu_custom_ret moves the same state one step back, or leaves the screen.
 */
using System;

public partial class gameSystem
{
	/// <summary>
	/// Effect names, Japanese and English. The filter label in the transfer material step reads
	/// them with the effect number minus one, so number 1 is entry 0.
	/// </summary>
	private string[] add_para_name;
	private string[] e_add_para_name;
	/// <summary>
	/// Two description lines per item, laid out as [message index * 2 + line]. The message index
	/// comes from the scr_hensu lookup shown in menu_custom_draw.
	/// </summary>
	private static string[] item_setumei_tbl = make_setumei_tbl( 320, "説明はありません。" );	//[アイテム番号*2 + 行] 説明2行
	private static string[] e_item_setumei_tbl = make_setumei_tbl( 320, "No description." );

	// ---------------------------------------------------------
	// 装備カスタマイズ画面の描画
	private void menu_custom_draw(GameLib app)
	{
		int cnt;
		int i, k, n9, x, y, len, msg_idx;
		int w;
		// Maps each selGrp value to its menu string table index. sel_str and e_sel_str use the
		// same order, so button i is the button for selGrp i.
		int[] sel_tbl = new int[] { KEY_DIR_19, KEY_DIR_20, KEY_DIR_MOVE };	// 項目種類のテーブル
		string[] sel_str = new string[] { "武器の合成", "付与効果の移植", "お気に入り設定" };
		string[] e_sel_str = new string[] { "Upgrade", "Transfer Effect", "Favorites" };
		
		// Step 0 shows only the mode picker and its three buttons. Every other step draws the full
		// list screen in the else branch.
		if (app.selEqu == 0) {	// 項目の選択
			if (japan) {	// 項目
				// Favourites goes through sel_window_draw_sub instead. In both calls the
				// highlighted row is show_chr only while selOptSta is nonzero, and -1 otherwise.
				if (app.selGrp != 2) {
					sel_window_draw(app, 5, 220, menu_sel_str_tbl[sel_tbl[app.selGrp]], menu_sel_ans_str_tbl[sel_tbl[app.selGrp]], app.player_max, (app.selOptSta != 0 ? app.show_chr : -1), 17, 0);
				}
				else {
					sel_window_draw_sub(app, 5, 220, menu_sel_str_tbl[sel_tbl[app.selGrp]], menu_sel_ans_str_tbl[sel_tbl[app.selGrp]], null, 3, (app.selOptSta != 0 ? app.show_chr : -1), 17, 0, 0, 1, 0, 0);
				}
			} else {	// ITEMS
				if (app.selGrp != 2) {
					sel_window_draw(app, 5, 220, e_menu_sel_str_tbl[sel_tbl[app.selGrp]], e_menu_sel_ans_str_tbl[sel_tbl[app.selGrp]], app.player_max, (app.selOptSta != 0 ? app.show_chr : -1), 17, 0);
				}
				else {
					sel_window_draw_sub(app, 5, 220, e_menu_sel_str_tbl[sel_tbl[app.selGrp]], e_menu_sel_ans_str_tbl[sel_tbl[app.selGrp]], null, 3, (app.selOptSta != 0 ? app.show_chr : -1), 17, 0, 0, 1, 0, 0);
				}
			}
			// ボタン
			for (i = 0; i < 3; i++) {
				// The three 224-wide buttons start at x = 128, 368 and 608, leaving a 16-pixel gap
				// between them.
				x = 128 + i * 240;
				y = 432;
				__setColor(app, 0xffffff);
				cnt = USER_KEY_BUTTON_MAX;
				n9 = 100;
				// Only the button for the current mode gets a state flag. If sys_save[31] is set
				// and selOptSta is 0, it gets 0x4000 and yellow text; otherwise it gets 0x2000000.
				if (i == app.selGrp) {
					if (app.sys_save[31] != 0 && app.selOptSta == 0) {	// 確定
						cnt |= 0x4000;
						__setColor(app, 0xffff00);
					} else {
						cnt |= 0x2000000;
					}
				}
				// After the label is drawn, each button registers tap key 14+i over the same
				// rectangle, so 14, 15 and 16 follow selGrp order.
				window_draw(app, x, y, 224, 56, cnt, 1, n9, 100);
				if (japan) {
					drawString_sub(app, sel_str[i], x+112, y+10, 1);
				}
				else {
					drawString_sub(app, e_sel_str[i], x+112, y+10, 1);
				}
				// ボタン
				sys_key_req(14+i, x, y, 224, 56, 1, 2);
			}
		}
		else {	// 項目の操作中の処理
			// Clears the list area, then frames the description line and the key-guide line below
			// it.
			window_draw(app, 0, 0, 960, 480, 1, 0, 100, 100);	// クリア表示
			window_draw(app, 184, 488, 592, 56, 32, 2, 100, 100);	// 説明表示枠
			window_draw(app, 172,564, 616, 56, 0x80, 2, 100, 100);	// 操作説明枠
			__setColor(app, 0xffffff);
			if (japan) {
				if (app.selGrp != 2) {
					drawString("ベース武器：", 224, 576);
				}
		        // 範囲設定
		        drag_area_set(0, -screen_ofx, -screen_ofy, screen_width, screen_height, 0,0,0,0,0,0,0,0);
			}
			else {
				if (app.selGrp != 2) {
					drawString("Base weapon: ", 224, 576);
				}
		        // 範囲設定
		        drag_area_set(0, -screen_ofx, -screen_ofy, screen_width, screen_height, 0,0,0,0,0,0,0,0);
			}
			// タイトル枠表示 
			if (app.selGrp == 0 || app.selGrp == 2) {	// 合成・お気に入りの時
				// Synthesis and favourites share this full-width title frame. Transfer draws its
				// own frames in the else branch further down.
				window_draw(app, 16, 8, 928, 92, 32, 0, 100, 100);	// タイトル枠
				__setColor(app, 0xffffff);
				// Material step: draws the Synthesize and Select All buttons in place of an item
				// description.
				if (app.selEqu == 2) {
					string[] n9Str = new string[] { "合成", "全選択" };
					string[] e_n9Str = new string[] { "Synthesize", "Select All" };
					if (japan) {
						drawString_sub(app, "素材を選択してください（複数可）", 480, 500 ,1);
					} else {
						drawString_sub(app, "Select material weapon(s) to be used.", 480, 500, 1);
					}
					// ボタン
					for (i = 0; i < 2; i++) {
						__setColor(app, 0xffffff);
						cnt = 4;
						// A scale other than 100 means the button is being touched, so it lights
						// up just like the keyboard-selected button.
						n9 = get_tap_icon_scale(app, 100, KEY_DIR_6+i);
						w = 100;
						if (app.selOpt != 0 && app.selOdr == i) {	// 選択中
							cnt |= 0x4000;
							__setColor(app, 0xffff00);
						} else if (n9 != 100) {
							cnt |= 0x4000;
							__setColor(app, 0xffff00);
						}
						// Button 1 (Select All) is disabled when custom_all_active_chk returns
						// nonzero. Button 0 (Synthesize) is disabled while shop_all_price is 0 or
						// less. A disabled button is drawn at half width in grey.
						if ((i == 1 && custom_all_active_chk(app) != 0) || (i != 1 && app.shop_all_price <= 0)) {
							// 出来ない時
							w /= 2;
							__setColor(app, 0x888888);
						}
						// クリック位置修正
			        	set_ptn_zoom_ofs(app, cnt, 100, n9);
						window_draw(app, 20, 492+i*USER_KEY_BUTTON_MAX, 132, 52, cnt, 2, w, 100);
						if (japan) {
							drawStringCenter(n9Str[i], 86, 503+i*USER_KEY_BUTTON_MAX);
						}
						else {
							// The English labels are drawn two points smaller. The size returned
							// by the first setFont call is kept so it can be restored after the
							// label.
							int save_size = setFont(0, 999);
				            setFont(0, save_size-2);
							drawStringCenter(e_n9Str[i], 86, 504+i*USER_KEY_BUTTON_MAX);
				            setFont(0, save_size);
						}
						// This is the exact opposite of the disabled test above, so a greyed
						// button registers no tap key. The two conditions must change together.
						if ((i == 1 && custom_all_active_chk(app) == 0) || (i != 1 && app.shop_all_price > 0)) {
							// ボタン
							sys_key_req(KEY_DIR_6+i, 20, 492+i*USER_KEY_BUTTON_MAX, 132, 52, 1, 2);
						}
					}
				} else {
					__setColor(app, 0xffffff);
					if (app.selGrp == 2) {
						// ロック/ロック解除
						draw_ptn(app, 131, 285, 584);	// ロック
						draw_ptn(app, 132, 447, 584);	// ロック解除
						if (japan) {
							drawString("：ロック", 315, 576);
							drawString("：ロック解除", 477, 576);
							drawString_sub(app, "お気に入りにする武器を選択してください", 480, 500, 1);
						} else {
							drawString(": Lock", 315, 576);
							drawString(": Unlock", 477, 576);
							drawString_sub(app, "Select a favorite weapon to lock.", 480, 500, 1);
						}
					}
					else {
						if (japan) {
							drawString_sub(app, "ベースとなる武器を選択してください", 480, 500, 1);
						}
						else {
							drawString_sub(app, "Select a base weapon.", 480, 500, 1);
						}
					}
					// アイテム説明
					if (app.have_item_list_max > 0) {
						// Item numbers from 180 up read their message index straight from
						// scr_hensu[675 + number - 180]. Lower numbers keep a packed value at
						// scr_hensu[1860 + number] whose low byte plus 80 is the index. For
						// example, 0x0312 gives 0x12 + 80 = 98.
						if (app.have_item_list[app.itemIdx] >= 180) {
							msg_idx = (int)app.scr_hensu[675 + (app.have_item_list[app.itemIdx] - 180)];
						}
						else {
							msg_idx = (short)(app.scr_hensu[1860 + app.have_item_list[app.itemIdx]] & 0xff) + 80;
						}
						for (i = 0; i < 2; i++) {
							if (japan) {
								// The two lines sit at entries msg_idx*2 and msg_idx*2+1: index 98
								// reads entries 196 and 197. Each line passes through
								// get_quest_setumei_chg before it is drawn.
								drawString_sub(app, get_quest_setumei_chg(app, item_setumei_tbl[(msg_idx<<1) + i]), 480, 20+i*38, 1);
							} else {
								drawString_sub(app, get_quest_setumei_chg(app, e_item_setumei_tbl[(msg_idx<<1) + i]), 480, 20+i*38, 1);
							}
						}
					}
				}
				// Only the material step shows the base weapon's name, icon, attack bonus,
				// experience and options, with the candidate list below.
				if (app.selEqu == 2) {	// 合成の時のみアイコンと武器値を表示
					wep_name_draw(app, app.have_item_list[app.itemIdx], 404, 576, 0, 0);
					// ベース武器のアイコン
					if (app.have_item_list[app.itemIdx] >= 180) {
						// n9 becomes the parameter id for the weapon, which get_wep_param and
						// wep_option_draw read later. Below 180 it is bits 8–15 of the packed
						// value, so 0x0312 gives 3.
						len = get_item_icon(app.scr_hensu[675 + (app.have_item_list[app.itemIdx] - 180)]);
						n9 = app.scr_hensu[1855 + (app.have_item_list[app.itemIdx] - 180)];
					}
					else {
						len = get_item_icon((short)(app.scr_hensu[1860 + app.have_item_list[app.itemIdx]] & 0xff) + 80);
						n9 = (short)(app.scr_hensu[1860 + app.have_item_list[app.itemIdx]] >> 8 & 0xff);
					}
					__setColor(app, 0xffffff);
					draw_ptn_sub2(app, len, 40, 16, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);	// アイコン枠はnullで無条件で表示用
					drawString("Next", 38, 64);
					// 値の表示
					if (app.have_item_list[app.itemIdx] >= 180) {
						// len is the attack value and i is the experience needed for the next
						// level. Both are taken after adding custom_add_lv, the levels the
						// selected materials would add.
						len = get_equ_wep_atk(app, app.have_item_list[app.itemIdx] - 180, 2);
						i = get_equ_wep_next_exp(app, app.have_item_list[app.itemIdx] - 180, app.custom_add_lv);
					}
					else {
						len = get_have_wep_atk(app, app.have_item_list[app.itemIdx], 2);
						i = get_have_wep_next_exp(app, app.have_item_list[app.itemIdx], app.custom_add_lv);
					}
					if (japan) {
						drawString_sub(app, "+", 93, 26, 8);
						draw_kazu_str_sub(app, len, 1, 138, 26, 0, 8, font_size/2);
					} else {
						drawString_sub(app, "+", 97, 26, 8);
						draw_kazu_str_sub(app, len, 1, 138, 26, 0, 8, font_size/2-2);
					}
					// 経験値の表示
					k = get_wep_param(app, n9, 1);	// レベル値を取得する
					// A cyan "+N" appears only when the chosen materials add levels.
					if (app.custom_add_lv > 0) {
						if (len != 0) {
							len = 5;
						}
						__setColor(app, 0x00ffff);
						if (japan) {
							drawString_sub(app, "+", 153, 26, 8);
							draw_kazu_str_sub(app, app.custom_add_lv, 1, 198, 26, 0, 8, font_size/2);
						} else {
							drawString_sub(app, "+", 157, 26, 8);
							draw_kazu_str_sub(app, app.custom_add_lv, 1, 198, 26, 0, 8, font_size/2-2);
						}
					}
					__setColor(app, 0xffffff);
					// At the level cap both numbers become dashes. For example, level 995 plus 4
					// added levels reaches 999 and shows dashes instead of experience.
					if (k + app.custom_add_lv >= 999) {	// これ以上レベルが上がらない場合
						if (japan) {
							minus_draw_str(app, 138, USER_KEY_BUTTON_MAX, 3, 0, 0, font_size / 2);
							drawString_sub(app, "/", 153, USER_KEY_BUTTON_MAX, 0);
							minus_draw_str(app, 198, USER_KEY_BUTTON_MAX, 3, 0, 0, font_size / 2);
						} else {
							minus_draw_str(app, 140, USER_KEY_BUTTON_MAX, 3, 0, 0, font_size/2-2);
							drawString_sub(app, "/", 155, USER_KEY_BUTTON_MAX, 0);
							minus_draw_str(app, 200, USER_KEY_BUTTON_MAX, 3, 0, 0, font_size/2-2);
						}
					} else {
						// Shown experience is the base experience plus what the materials add,
						// minus custom_sub_exp. It is drawn over the next-level figure in i.
						len = app.custom_base_exp + app.custom_add_exp - app.custom_sub_exp;
						if (japan) {
							draw_kazu_str_sub(app, len, 1, 138, USER_KEY_BUTTON_MAX, 0, 0, font_size / 2);
							drawString_sub(app, "/", 153, USER_KEY_BUTTON_MAX, 0);
							draw_kazu_str_sub(app, i, 1, 198, USER_KEY_BUTTON_MAX, 0, 0, font_size / 2);
						} else {
							draw_kazu_str_sub(app, len, 1, 140, USER_KEY_BUTTON_MAX, 0, 0, font_size/2-2);
							drawString_sub(app, "/", 155, USER_KEY_BUTTON_MAX, 0);
							draw_kazu_str_sub(app, i, 1, 200, USER_KEY_BUTTON_MAX, 0, 0, font_size/2-2);
						}
					}
					// 武器オプションの表示
					wep_option_draw(app, 256, 16, n9, 1, 100);
					// ページ処理
			        if (app.menu_flick_jump_idx >= 0) {	// フリックキー
			        	// The page count rounds up: 13 entries give (13+5)/6 = 3 pages. During a
			        	// flick jump the page comes from the jump target with no x offset, not
			        	// from the list start.
			        	page_window_draw(app, 480, 442, 22, 36, (app.mnuMax+6-1)/6, app.menu_flick_jump_idx/6, 0, 960);
			        } else {
			        	page_window_draw(app, 480, 442, 22, 36, (app.mnuMax+6-1)/6, app.menu_idx_start/6, app.menu_pos_add_x, 960);
			        }
					if (japan) {
						item_list_draw2(app, 60, 112,
										408, 104, 432, 112,
										app.shop_item_list, item_nam_tbl,
										app.menu_idx_start, 6, app.mnuMax, 2, 
										app.menu_csr, 0, 15, 
										0, 14);
					} else {
						item_list_draw2(app, 60, 112,
										408, 104, 432, 112,
										app.shop_item_list, e_item_nam_tbl,
										app.menu_idx_start, 6, app.mnuMax, 2, 
										app.menu_csr, 0, 15, 
										0, 14);
					}
					// The more-pages arrow appears only when the list holds more than six entries,
					// one page's worth.
					if (app.mnuMax > 6) {
						menu_allow_draw(app, 16, 920, 256);	// 押せるマーク
					}
				}
				else {	// 素材の選択か、カスタマイズする時はベースでアイコンを表示しない
		        	// The base weapon step and favourites list the owned items, paged by
		        	// itemIdxSta with the cursor at itemIdx. The material step lists
		        	// shop_item_list, paged by menu_idx_start.
		        	if (app.menu_flick_jump_idx >= 0) {	// フリックキー
						page_window_draw(app, 480, 442, 22, 36, (app.have_item_list_max+6-1)/6, app.menu_flick_jump_idx/6, 0, 960);
			        } else {
			        	page_window_draw(app, 480, 442, 22, 36, (app.have_item_list_max+6-1)/6, app.itemIdxSta/6, app.menu_pos_add_x, 960);
			        }
					if (japan) {
						if (app.selGrp == 2) {	//お気に入り設定
							item_list_draw2(app, 60, 112,
											408, 104, 432, 112,
											app.have_item_list, item_nam_tbl,
											app.itemIdxSta, 6, app.have_item_list_max, 2, 
											app.itemIdx, 0, 14, 
											0, 14);
						}
						else {
							item_list_draw2(app, 60, 112,
											408, 104, 432, 112,
											app.have_item_list, item_nam_tbl,
											app.itemIdxSta, 6, app.have_item_list_max, 2, 
											app.itemIdx, 0, 13, 
											0, 14);
						}
					} else {
						if (app.selGrp == 2) {	// Favorites
							item_list_draw2(app, 60, 112,
											408, 104, 432, 112,
											app.have_item_list, e_item_nam_tbl,
											app.itemIdxSta, 6, app.have_item_list_max, 2, 
											app.itemIdx, 0, 14, 
											0, 14);
						}
						else {	// Material weapons or Base weapon
							item_list_draw2(app, 60, 112,
											408, 104, 432, 112,
											app.have_item_list, e_item_nam_tbl,
											app.itemIdxSta, 6, app.have_item_list_max, 2, 
											app.itemIdx, 0, 13, 
											0, 14);
						}
					}
					if (app.have_item_list_max > 6) {
						menu_allow_draw(app, 16, 920, 256);	// 押せるマーク
					}
				}
				// サブメニュー
				if (app.selSys != 0) {
					// selSys 1 and 2 show the synthesis confirmation and its warning. Any higher
					// value shows the done message, which menu_custom_ret then closes.
					back_mesh_draw(app);	// 背面を暗くする
					if (app.selSys < 3) {
						if (japan) {
							sel_window_draw(app, 5, 220, menu_sel_str_tbl[35], menu_sel_ans_str_tbl[35], 2, app.selAsk, 24, 0);
							__setColor(app, 0xff0000);
							drawString_sub(app, "（素材武器は合成してしまうと消えてしまいます。）", 480, 274, 9);
						} else {
							sel_window_draw(app, 5, 220, e_menu_sel_str_tbl[35], e_menu_sel_ans_str_tbl[35], 2, app.selAsk, 24, 0);
							__setColor(app, 0xff0000);
							drawString_sub(app, "(Material weapon(s) will disappear when synthesized.)", 480, 274, 9);
						}
					} else {
						if (japan) {
							dialog_style_msg_draw(app, "合成しました。", 26);
						} else {
							dialog_style_msg_draw(app, "Synthesized.", 26);
						}
					}
				}
			} else {	// 移植
				if (app.selEqu == 2) {
					// Transfer material step: a narrower title frame leaves room for the filter
					// button on the left, and the frame shows the base weapon's options.
					window_draw(app, 232, 8, 712, 92, 32, 0, 100, 100);	// タイトル枠
			        wep_name_draw(app, app.have_item_list[app.itemIdx], 404, 576, 0, 0);
			        // ベースのオプション枠を表示する
			        if (app.have_item_list[app.itemIdx] >= 180) {
						n9 = (int)app.scr_hensu[1855 + (app.have_item_list[app.itemIdx] - 180)];
			        }
			        else {
						n9 = (short)(app.scr_hensu[1860 + app.have_item_list[app.itemIdx]] >> 8 & 0xff);
			        }
					wep_option_draw(app, 256, 16, n9, 2, 100);
			        if (app.menu_flick_jump_idx >= 0) {	// フリックキー
			        	page_window_draw(app, 480, 442, 22, 36, (app.mnuMax+6-1)/6, app.menu_flick_jump_idx/6, 0, 960);
			        } else {
	        			page_window_draw(app, 480, 442, 22, 36, (app.mnuMax+6-1)/6, app.menu_idx_start/6, app.menu_pos_add_x, 960);
		        	}
			        if (japan) {
						item_list_draw2(app, 60, 112,
										408, 104, 432, 112,
										app.shop_item_list, item_nam_tbl,
										app.menu_idx_start, 6, app.mnuMax, 2, 
										app.menu_csr, 0, 16, 
										0, 14);
			        } else {
						item_list_draw2(app, 60, 112,
										408, 104, 432, 112,
										app.shop_item_list, e_item_nam_tbl,
										app.menu_idx_start, 6, app.mnuMax, 2, 
										app.menu_csr, 0, 16, 
										0, 14);
		        	}
		        	if (app.mnuMax > 6) {
						menu_allow_draw(app, 16, 920, 256);	// 押せるマーク
		        	}
				}
				else {
					window_draw(app, 16, 8, 928, 92, 32, 0, 100, 100);	// タイトル枠
			        if (app.menu_flick_jump_idx >= 0) {	// フリックキー
			        	page_window_draw(app, 480, 442, 22, 36, (app.have_item_list_max+6-1)/6, app.menu_flick_jump_idx/6, 0, 960);
			        } else {
						page_window_draw(app, 480, 442, 22, 36, (app.have_item_list_max+6-1)/6, app.itemIdxSta/6, app.menu_pos_add_x, 960);
					}
					if (japan) {
						item_list_draw2(app, 60, 112,
										408, 104, 432, 112,
										app.have_item_list, item_nam_tbl,
										app.itemIdxSta, 6, app.have_item_list_max, 2, 
										app.itemIdx, 0, 13, 
										0, 14);
					} else {
						item_list_draw2(app, 60, 112,
										408, 104, 432, 112,
										app.have_item_list, e_item_nam_tbl,
										app.itemIdxSta, 6, app.have_item_list_max, 2, 
										app.itemIdx, 0, 13, 
										0, 14);
					}
		        	if (app.have_item_list_max > 6) {
						menu_allow_draw(app, 16, 920, 256);	// 押せるマーク
		        	}
				}
				__setColor(app, 0xffffff);
				if (app.selEqu == 2) {	// 素材武器の選択
					if (japan) {
						drawString_sub(app, "素材を選択してください", 480, 500 ,1);
					} else {
						drawString_sub(app, "Select the weapons to be used.", 480, 500, 1);
					}
					// ボタン
					cnt = 4;
					n9 = 100;
					__setColor(app, 0xffffff);
					// The filter button is highlighted only when selOpt and sys_save[31] are both
					// set. The 0x4000 flag is removed again while a dialog is open.
					if (app.selOpt != 0 && app.sys_save[31] != 0) {	// 確定
						cnt |= 0x4000;
						__setColor(app, 0xffff00);
						setHutiColor(app, 0);
						// 選択肢が表示されていたら消滅フラグは行わない
						if (app.selSys != 0) {
							cnt &= ~0x4000;
						}
					}
					// The last argument drops from 20 to 0 while a dialog is open.
					draw_win_cur_area(app, 24, 8, 200, 92, cnt, 3, n9, (app.selSys != 0 ? 0 : 20));
			        setFont(0, 24);
			        // selUse 0 labels the filter "all transferable weapons". Any other value names
			        // one effect. For example, selUse 1 reads wep_para_use_tbl[0], and if that
			        // holds 3, the label shows add_para_name[2].
			        if (app.selUse == 0) {
						if (japan) {
							drawString_sub_key(app, "移植可能な", 124, 23, 1, 20);
							drawString_sub_key(app, "全ての武器", 124, 63, 1, 20);
				        } else {
							drawString_sub_key(app, "Transferable", 124, 23, 1, 20);
							drawString_sub_key(app, "All Weapons", 124, 63, 1, 20);
				        }
			        }
			        else {
						if (japan) {
							drawString_sub_key(app, add_para_name[wep_para_use_tbl[app.selUse - 1] - 1], 124, 23, 1, 20);
							drawString_sub_key(app, "を含む武器", 124, 63, 1, 20);
				        } else {
							drawString_sub_key(app, e_add_para_name[wep_para_use_tbl[app.selUse - 1] - 1], 124, 23, 1, 20);
							drawString_sub_key(app, "-Effect Weapons", 124, 63, 1, 20);
				        }
			        }
			        setFont(0, 30);
				} else {	// ベース武器の選択
					if (japan) {
						drawString_sub(app, "ベースとなる武器を選択してください", 480, 500, 1);
					} else {
						drawString_sub(app, "Select a base weapon.", 480, 500, 1);
					}
					// アイテム説明
					if (app.have_item_list_max > 0) {
						__setColor(app, 0xffffff);
						if (app.have_item_list[app.itemIdx] >= 180) {
							msg_idx = (int)app.scr_hensu[675 + (app.have_item_list[app.itemIdx] - 180)];
						}
						else {
							msg_idx = (short)(app.scr_hensu[1860 + app.have_item_list[app.itemIdx]] & 0xff) + 80;
						}
						for (i = 0; i < 2; i++) {
							if (japan) {
								drawString_sub(app, get_quest_setumei_chg(app, item_setumei_tbl[(msg_idx<<1) + i]), 480, 20+i*38, 1);
							} else {
								drawString_sub(app, get_quest_setumei_chg(app, e_item_setumei_tbl[(msg_idx<<1) + i]), 480, 20+i*38, 1);
							}
						}
					}
				}
				// Resets the outline colour that the highlighted filter button may have set.
				setHutiColor(app, 0);
				// サブメニュー
				if (app.selSys != 0) {
					back_mesh_draw(app);	// 背面を暗くする
					// selSys 1, 2, 6 and 7 show a confirmation with a slot preview. 4 and 5 report
					// that no slot is free or none can be deleted. 3 reports that the transfer or
					// delete is done.
					if (app.selSys < 3 || app.selSys >= 6) {
						window_draw(app, 124, 113, 712, 92, 32, 0, 100, 100);	// アイコン部分
						window_draw(app, 124, 514, 712, 92, 32, 0, 100, 100);	// 合成効果部分
						window_draw(app, 240, 452, 466, 56, 0x80, 0, 100, 100);	// 合成説明部分
						if (app.have_item_list[app.itemIdx] >= 180) {
							n9 = (int)app.scr_hensu[1855 + (app.have_item_list[app.itemIdx] - 180)];
						}
						else {
							n9 = (short)(app.scr_hensu[1860 + app.have_item_list[app.itemIdx]] >> 8 & 0xff);
						}
						wep_option_draw(app, 148, 121, n9, 2, 100);
						// A list entry of 9999 is the delete choice. selSys 6 shows a selection
						// window driven by selPos and selItm; the other confirming values show a
						// plain yes/no.
						if (app.shop_item_list[app.menu_csr] == 9999) {	// 削除だった時の選択肢
							if (japan) {
								if (app.selSys == 6) {
									sel_window_draw_sub(app, 5, 220, menu_sel_str_tbl[46], menu_sel_ans_str_tbl[46], null, app.selPos, app.selItm, 24, 0, 1, 0, 0, 0);
								} else {
									sel_window_draw(app, 5, 220, menu_sel_str_tbl[37], menu_sel_ans_str_tbl[37], 2, app.selAsk, 24, 0);
								}
							} else {
								if (app.selSys == 6) {
									sel_window_draw_sub(app, 5, 220, e_menu_sel_str_tbl[46], e_menu_sel_ans_str_tbl[46], null, app.selPos, app.selItm, 24, 0, 1, 0, 0, 0);
								} else {
									sel_window_draw(app, 5, 220, e_menu_sel_str_tbl[37], e_menu_sel_ans_str_tbl[37], 2, app.selAsk, 24, 0);
								}
							}
							__setColor(app, 0xffff00);
							if (japan) {
								drawString_sub(app, "（効果の削除を行うと、やり直す事はできません。）", 480, 280, 1);
								__setColor(app, 0xffffff);
								drawString_sub(app, "今回削除される効果", 480, 220+244, 1);
							} else {
								drawString_sub(app, "(Deleted effects will be permanent.)", 480, 280, 1);
								__setColor(app, 0xffffff);
								drawString_sub(app, "Effects to be deleted: ", 480, 220+244, 1);
							}
						} else {	// 移植した時の選択肢
							if (japan) {
								sel_window_draw(app, 5, 220, menu_sel_str_tbl[36], menu_sel_ans_str_tbl[36], 2, app.selAsk, 24, 0);
								__setColor(app, 0xffff00);
								drawString_sub(app, "（素材武器は移植してしまうと消えてしまいます。）", 480, 280, 1);
								__setColor(app, 0xffffff);
								drawString_sub(app, "今回追加される効果", 480, 220+244, 1);
							} else {
								sel_window_draw(app, 5, 220, e_menu_sel_str_tbl[36], e_menu_sel_ans_str_tbl[36], 2, app.selAsk, 24, 0);
								__setColor(app, 0xffff00);
								drawString_sub(app, "(Material weapons will disappear when transferred.)", 480, 280, 1);
								__setColor(app, 0xffffff);
								drawString_sub(app, "Effects to be added: ", 480, 220+244, 1);
							}
					        // For a transfer, n9 is switched to the material weapon so the slot
					        // preview shows the effects being added. For a delete it stays on the
					        // base weapon.
					        if (app.shop_item_list[app.menu_csr] >= 180) {
								n9 = (int)app.scr_hensu[1855 + (app.shop_item_list[app.menu_csr] - 180)];
					        }
					        else {
								n9 = (short)(app.scr_hensu[1860 + app.shop_item_list[app.menu_csr]] >> 8 & 0xff);
					        }
						}
				        // スロットの数を数える
				        len = 0;
				        // Counts the slot_param_lv entries that are 0 or more. Only those slots
				        // are shown.
				        for (i = 0; i < 4 ; i++) {
				        	if (app.slot_param_lv[i] >= 0) {
				        		len++;	// 表示スロット1つ
				        	}
				        }
				        // スロット説明　
				        for (i = 0; i < len; i++) {
				        	// The boxes are 160 wide and spaced 168 apart, centred on x = 480.
				        	// With three slots x is 232, 400 and 568; with one slot it is 400.
				        	x = 400 - (len-1) * (84) + i * (168);
				        	y = 522;
				        	window_draw(app, x, y, 160, 76, 32, 0, 100, 100);
							__setColor(app, 0xffffff);
							if (japan) {
								// Slot labels count from shop_all_price + 1.
								drawString_sub(app, String.Format("スロット{0}", get_str_large_num(app, app.shop_all_price+i+1, 1)), x+80, y+8, 1);
							} else {
								drawString_sub(app, String.Format("Slot {0}", get_str_large_num(app, app.shop_all_price+i+1, 1)), x+80, y+8, 1);
							}
							// 効果アイコン
							cnt = get_wep_param(app, n9, 10+app.slot_param_lv[i]);
				        	// get_wep_param with offset 10 + slot level gives a 1-based icon
				        	// number for para_icon_tbl. Offset 2 + slot level gives the value
				        	// drawn beside it.
				        	draw_ptn_sub(app, para_icon_tbl[cnt-1], x+48, y+44, 100, 100, 0);
							// 数値
							cnt = get_wep_param(app, n9, 2+app.slot_param_lv[i]);
							draw_kazu_img(app, cnt, 1, x+100, y+46,0,1,0);
				        }
					}
					else {
				        // Picks the result text. The selSys values 4 and 5 are tested before the
				        // delete-or-transfer check.
				        string str = string.Empty;
						if (japan) {
							if (app.selSys == 4) {
								str = "空きスロットがありません。";
							}
							else if (app.selSys == 5) {
								str = "削除するスロットがありません。";
							}
							else if (app.shop_item_list[app.menu_csr] == 9999) {
								str = "削除しました。";
							}
							else {
								str = "移植しました。";
							}
						}
						else {
							if (app.selSys == 4) {
								str = "No empty slots.";
							}
							else if (app.selSys == 5) {
								str = "No slots to delete.";
							}
							else if (app.shop_item_list[app.menu_csr] == 9999) {
								str = "Deleted.";
							}
							else {
								str = "Transferred.";
							}
						}
						dialog_style_msg_draw(app, str, 26);
					}
				}
			}
		}
		// 武器図鑑が有効なら常に表示
		if (menu_chart_check(app, 0) == true || menu_chart_check(app, 1) == true || menu_chart_check(app, 2) == true) {
			// Drawn last on every step, so the weapon chart sits above anything drawn earlier.
			menu_chart_draw(app);
		}
	}

	// ---------------------------------------------------------
	// 全武器のオプションが未設定のチェック
	private int custom_all_active_chk(GameLib app)
	{
		// Returns 1 when the number of listed items whose parameter 14 is 0 equals shop_all_price,
		// and 0 otherwise. Only the first mnuMax entries of shop_item_list are examined. If mnuMax
		// is 0 the count stays 0, so the result is 1 whenever shop_all_price is 0.
		int ret, i, cnt, id;

		ret = 0;
		cnt = 0;

		for (i = 0; i < app.mnuMax; i++) {
			// The parameter id comes from the same split as in the drawing code: scr_hensu[1855 +
			// number - 180] from 180 up, and bits 8–15 of scr_hensu[1860 + number] below it.
			if (app.shop_item_list[i] >= 180) {
				id = app.scr_hensu[1855+(app.shop_item_list[i] - 180)];
	        }
	        else {
				id = (short)((app.scr_hensu[1860 + app.shop_item_list[i]] >> 8) & 0xff);
	        }
			if (get_wep_param(app, id, 14) == 0) {
				cnt++;
			}
		}
		// For example, 5 listed items with 3 having parameter 14 at 0 return 1 only if
		// shop_all_price is 3.
		if (cnt == app.shop_all_price) {
			ret = 1;
		}

		return ret;
	}

	// ---------------------------------------------------------
	// 装備カスタマイズ画面のタップ処理
	private void menu_custom_ret(GameLib app)
	{
		// Backs out one level. With no dialog open it steps back through selEqu; with a dialog
		// open it closes or rewinds the dialog.
		if (app.selSys == 0) {
			if (app.selEqu == 0) {
				// From the mode picker the whole screen is left. Key input is re-enabled, the
				// slide-out starts, and the menu task is restarted.
				app.sftKeyChg2 = 0;	// キー入力を受け取る状態にする
				app.genCnt = 0;
				app.show_chr_sel = 0;
				sel_ctrl_sub_init(app, 2, app.selMnu, 10, 5, 1);	// 画面スライド開始
				app.sub_cock_draw_cancel_flg = 0;
				kill_menu();	// 改めてタスクを起こす
			} else if (app.selGrp == 0) {
		        // In every mode, stepping back lowers selEqu by one and clears selOpt. For
		        // example, material step 2 returns to base step 1.
		        if (app.selEqu != 0) {
					app.selEqu -= 1;
					app.selOpt = 0;
				}
			}
			else {
				if (app.selEqu != 0) {
					app.selEqu -= 1;
					app.selOpt = 0;
				}
			}
		} else {	// サブメニュー表示中
			// Closing the done message either ends synthesis through custom_end or sends transfer
			// and favourites back to base weapon selection.
			if (app.selSys == 3) {
				if (app.selGrp == 0) {
					custom_end(app, 0);
				}
				else {
					app.selEqu = 1;	// ベース武器選択に戻る
					app.selOpt = 0;
				}
			} else if (app.selSys == 7) {
				// Going back from selSys 7 returns to the selSys 6 choice and skips the reset
				// below, so the dialog stays open.
				app.selSys = 6;
				return;
			}
	        // Every other dialog state closes here, including after the done-message handling
	        // above.
	        app.selSys = 0;	// サブメニューなし
		}
	}
}

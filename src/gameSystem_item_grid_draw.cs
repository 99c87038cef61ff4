/*
 * Draws one page of a scrollable grid menu: each cell gets a window panel plus an icon, a name and
 * numbers chosen by draw_type, for items, equipment, skills, weapons, shop goods and the KEY_DIR_7
 * layout. For every cell the method works out a fade value (fpa) and highlight bits, then draws
 * the panel and content, and last may register a touch key for the cell. Touch keys are registered
 * only while dot_flg is 0; the shop rows also register their own arrow keys. When
 * app.menu_pos_add_x is nonzero, a second page is drawn 960 pixels to one side under a zoomed
 * layer transform, so a horizontal slide shows both pages. The clip and transform set at the start
 * are restored at the end.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Security.Cryptography;
using System.Runtime;

public partial class gameSystem
{

	/// <summary>
	/// sx/sy give the grid origin, wh/ht the panel size and xwh/yht the cell pitch. Cells
	/// draw_idx_sta onward of list are shown, draw_dip_max per page with x_line columns. Indexes at
	/// or past list_max draw as empty panels. now_sel is the list index to highlight; stop_sel 0 or
	/// 2 allows that highlight. A negative sys_key_st turns off whole-cell touch keys.
	/// </summary>
	private void item_list_draw2(GameLib app, int sx, int sy, int wh, int ht, int xwh, int yht, short[] list, string[] draw_str_tbl, int draw_idx_sta, int draw_dip_max, int list_max, int x_line, int now_sel, int stop_sel, int draw_type, int option, int sys_key_st)
	{
		int ix;
		int iy;
		int idx;
		int 	j;
		int 	k;
		int 	icon;
		// Nonzero stops the whole-cell touch key at the end of each cell. The shop and draw_type 9
		// branches rewrite it for each cell, so a later cell sees whatever the last cell left.
		int dot_flg = 0;
		// Character id passed to skill_use_chk; -1 unless the draw_type is 1, 2 or 3.
		int 	fpx = -1;
		int 	fpy = -1;
		// Panel fade: 100 is full strength, and any other value also greys the text after the
		// panel is drawn.
		int 	fpa = 100;
		int 	sta = 0;
		int 	px;
		int 	py;
		int 	px2;
		int 	px3;
		int 	py3;
		int 	px4;
		int 	py4;
		int menu_st_x = 60;
		// Number of pages drawn: 1 normally, 2 while sliding.
		int menu_add_num = 1;
		// Direction of the second page: +1 puts it on the next page to the right, -1 on the
		// previous page to the left.
		int menu_f = 1;
		int	cx = 0;
		int 	cy;
		// Clip rectangle: starts 24 left of the grid and is 868 by 368.
		int		menu_ox = -24;
		int		menu_bx = 868;
		int		menu_by = 368;
		int		draw_opt;
		int		draw_opt2;
		int		draw_opt3;
		
		
		// Each draw_type tests its own menu state (mnuFlg bits, shop selection, selSys); if that
		// state is active, no whole-cell keys are registered. An open dialog does the same for
		// every type.
		if(draw_type == 0 || draw_type == 9){
			if((app.mnuFlg & 0x18102080) != 0){
				dot_flg = 1;
			}
		}else if(draw_type == 2 || draw_type == 1 || draw_type == 3){
			if((app.mnuFlg & 0x2080) != 0){
				dot_flg = 1;
			}
			// Character id read from scr_hensu[1211 + show_chr]; used as the caster in the cost
			// check for option 1.
			fpx = app.scr_hensu[1211 + app.show_chr];
			fpy = app.show_chr;
		}else if(draw_type == 6){
			if(app.shop_sel_flg != 0){
				dot_flg = 1;
			}
		}else if(draw_type == KEY_DIR_1 || draw_type == KEY_DIR_2){
			if(app.selSys != 0){
				dot_flg = 1;
			}
		}
		if((app.dialogFlg != 0 )){
			dot_flg = 1;
		}
		
		px = sx;
		py = sy;
		// Slide in progress: the layer zoom is set to cover the grid height, which is yht times
		// the row count. For example, 8 cells in 2 columns give 4 rows, so the height is 4*yht and
		// the centre is 2*yht. py then becomes -screen_ofy, so rows are placed relative to the
		// transform origin instead of the screen.
		if(app.menu_pos_add_x != 0){
			//画像切り替えはflushが入ってしまうので明示的に実行
			req_flush(1);
			g2d_req_init(layer_zoom[cam_layer],0f,py - screen_ofy,960f,yht * (draw_dip_max / x_line),480f,yht * (draw_dip_max / x_line)/2 );
			py -= (sy + screen_ofy);
			menu_add_num = 2;
			dot_flg = 1;
		}
		// Pushed here and popped at the end, so the caller's clip is restored; the method has no
		// early return between the two.
		setClipPush();
		setClip((px + menu_ox),py,menu_bx,menu_by );
		
		
		
		
		// Fixed top of the page; each row's py4 is measured from here.
		int	py_top = py;
		// First list index of the page being drawn; it changes only for the second page.
		int 	di2 = draw_idx_sta;
		for(k = 0; k < menu_add_num; k++){
			
			// Page x: base x plus the current slide offset.
			px2 = px + app.menu_pos_add_x;
			
			if(k != 0 && app.menu_pos_add_x>0){
				menu_f = -1;
			}
			// A flick jump index replaces the adjacent page as the second page. Otherwise the
			// start moves one page: with draw_idx_sta 16, draw_dip_max 8 and menu_f -1, the second
			// page starts at 8 and is drawn 960 to the left.
			if(app.menu_flick_jump_idx >= 0 && k > 0){
				di2 = app.menu_flick_jump_idx;
			}else{
				di2 += (int)(draw_dip_max * k * menu_f);
			}
			px2 += (int)(960 * (k * menu_f));
			int	di;
			di = di2;
			// Cell idx maps to column idx % x_line and row idx / x_line. For example, idx 5 with 2
			// columns is column 1, row 2, so the offset is (xwh, 2*yht).
			for(idx = 0; idx < draw_dip_max; idx++){
				px3 = idx % x_line * xwh;
				py3 = idx / x_line * yht;
				// Touch coordinates use sx/sy and ignore the slide offset; drawing coordinates use
				// px4/py4.
				ix = sx + px3;
				iy = sy + py3;
				px4 = px2 + px3;
				py4 = py_top + py3;
				// Past the end of the list: an empty faded panel is drawn. It is 96 wider in the
				// KEY_DIR_7 layout to match the two-panel rows.
				if(di >= list_max){
					sta = 0;
					if(draw_type == KEY_DIR_7){
						sta = 96;
					}
					window_draw(app,px4,py4,wh + sta,ht,4,0,KEY_DIR_ANA_ALL,100);
				}else{
					
					// Reset for each cell, because the branches below only ever lower it from 100.
					fpa = 100;
					
					j = list[di];
					
					// draw_opt bit 0x4000 marks the panel as selected and draw_opt3 bit 0x4
					// highlights the text. Both start cleared with white text.
					draw_opt = 4;
					draw_opt2 = 1;
					draw_opt3 = 0;
					__setColor(app,0xFFFFFF);
					setShadowColor(app,0);
					// The highlight applies only when not sliding. stop_sel 2 turns yellow text on
					// without the selected-panel bit.
					if(di == now_sel){
						if(stop_sel == 0 || stop_sel == 2){
							if(app.menu_pos_add_x == 0){
								if(stop_sel == 0){
									draw_opt |= 0x4000;
								}
								draw_opt3 |= 0x4;
								__setColor(app,0xFFFF00);
								setHutiColor(app,0);
							}
						}
					}
					// Items: outside battle with selGrp 0, an item without the KEY_DIR_2 flag is
					// faded. In battle, any kind other than KEY_DIR_25 is faded when its use test
					// fails.
					if(draw_type == 0){
						if((item_dat_tbl[j][0] & KEY_DIR_2) == 0 && app.selGrp == 0 && !app.battle_flg){
							fpa = KEY_DIR_ANA_ALL;
						}
						if(app.battle_flg && item_dat_tbl[j][2] != KEY_DIR_25){
							// Kinds KEY_DIR_13/14 fade when living plus excluded members equal
							// btl_ply_max.
							if((item_dat_tbl[j][2] == KEY_DIR_13 || item_dat_tbl[j][2] == KEY_DIR_14) && 
								living_chr_get(app,0) + jyogai_chk(app,0) == app.btl_ply_max){
								fpa = KEY_DIR_ANA_ALL;
							}else if(exp_up_item_use_chk(app,j) == 0){
								fpa = KEY_DIR_ANA_ALL;
							}else if((item_effect_no_tbl[j][2] & (1 << 16)) != 0){
								if(app.scr_hensu[478] == 170 || app.scr_hensu[478] == 173 || app.scr_hensu[478] == 999){
									fpa = KEY_DIR_ANA_ALL;
								}
							}
						}
						
					}else if((draw_type == 2) || (draw_type == 1)){
						
						// Set to 1 when the skill cannot be paid for; option 0 never fades for
						// cost.
						int cost_w = 0;
						if(option == 0){
							
						}else if(option == 1){
							int t_sp;
							// The acting unit is the head of the action queue. Its SP is checked,
							// or its BP for skill ids below KEY_DIR_4.
							t_sp = app.btl_chr_sp_write[app.btl_act_que_tbl[0]];
							if(j >= 0 && j < KEY_DIR_4){
								t_sp = app.btl_chr_bp_write[app.btl_act_que_tbl[0]];
							}
							
							cost_w = 1;
							// An active combo, or a zero result from skill_use_chk, clears the
							// fade.
							if(app.bcombo_ply_flg || skill_use_chk(app,fpx,j,di,app.have_item_list3[di],t_sp,1) == 0){
								cost_w = 0;
							}
						}
						if(cost_w != 0){
							fpa = KEY_DIR_ANA_ALL;
						}
						
						// The same party-count test as for items, applied to skills whose data
						// column 9 is KEY_DIR_8.
						if(app.battle_flg && skill_data_tbl[j][9] == KEY_DIR_8 && living_chr_get(app,0) + jyogai_chk(app,0) == app.btl_ply_max){
							fpa = KEY_DIR_ANA_ALL;
						}
						
					}else if(draw_type == 6){
						// Shop fade. It applies for a negative price, or when buying would pass
						// the money or the owned-count cap: scr_hensu 469 money in mode 0 (99
						// items or the weapon cap), scr_hensu 416 in mode 4, kakin_dat_get with
						// the per-entry cap in mode 8. It also applies in mode 8 when
						// scr_hensu[371] is 0 and the row is past kakin_item_para.
						if(app.shop_price_list[di] < 0 || (app.shop_mode == 0 && 
							(sint_cmp(app, app.scr_hensu,469,app.shop_all_price + app.shop_price_list[di]) < 0 || 
							((item_dat_tbl[(int)list[di]][0] & 1) == 0 && 
								(get_have_item_num(app,list[di],0) + app.shop_buy_num_list[di]) >= 99) || 
									((item_dat_tbl[(int)list[di]][0] & 1) != 0 && 
										(get_have_wep_num(app) + app.shop_buy_num_list[di]) >= get_now_wep_have_max(app)))) ||
			(app.shop_mode == 4 && (sint_get(app,app.scr_hensu,416) - 
				(app.shop_all_price + app.shop_price_list[di]) < 0 ||  
					(get_have_item_num(app,j,0) + app.shop_buy_num_list[di]) >= 99)) ||
						(app.shop_mode == 8 && (kakin_dat_get(app) - 
							(app.shop_all_price + app.shop_price_list[di]) < 0 
									|| (get_have_item_num(app,j,0) + app.shop_buy_num_list[di]) >= kakin_item_para[di,4]))
										|| (app.shop_mode == 8 && app.scr_hensu[371] == 0 && di >= kakin_item_para.GetLength(0))){
							// A row that already has a quantity queued stays at full strength, so
							// it can still be reduced.
							if(app.shop_buy_num_list[di] == 0){
								fpa = KEY_DIR_ANA_ALL;
							}
						}
						// With selOdr and sys_save[KEY_DIR_17] set, the highlight is removed and
						// the text goes back to white.
						if((app.shop_mode == 1 && app.shop_sell_type == 0) && app.selOdr != 0 && app.sys_save[KEY_DIR_17] != 0){
							draw_opt &= ~0x4000;
							draw_opt3 &= ~(0x4);
							__setColor(app,0xFFFFFF);
						}
						if(app.shop_mode == 1 && app.shop_sell_type == 0){
							// The high byte of scr_hensu[1860 + id] is the weapon parameter index.
							// For example, 0x0A2B gives cx 10, and param 14 nonzero fades the row.
							cx = (short)(app.scr_hensu[1860 + app.have_item_list[di]] >> 8 & 0xFF);
							if(get_wep_param(app,cx,14) != 0){
								fpa = KEY_DIR_ANA_ALL;
							}
						}else if(app.shop_mode == 0 && app.have_item_list[di] >= 150 && 
							(app.scr_hensu[4320 + (app.have_item_list[di] - 150)/3] & 1 << (app.have_item_list[di] - 150) % 3) != 0){
								fpa = KEY_DIR_ANA_ALL;
						}
						if(app.shop_mode == 8 && app.selOdr != 0 && app.sys_save[KEY_DIR_17] != 0){
							draw_opt &= ~0x4000;
							draw_opt3 &= ~(0x4);
							__setColor(app,0xFFFFFF);
						}
						
					}else if(draw_type == 5){
						// Equipment: for slot selEqu 2 or higher, a type-0 entry is faded when
						// chr_soubi_chk is nonzero and it is not the item already in that slot.
						if(j != 9999 && app.selEqu >= 2 && item_dat_tbl[j][2] == 0 && 
							chr_soubi_chk(app,tairetu_narabi_idx_tbl[app.show_chr],j) != 0 && 
						app.scr_hensu[soubi_idx_tbl[app.selEqu] + app.scr_hensu[1211 + tairetu_narabi_idx_tbl[app.show_chr]]] != j){
							fpa = KEY_DIR_ANA_ALL;
						}
					}else if(draw_type == KEY_DIR_1 || draw_type == KEY_DIR_2){
						// Turns off the selected look and sets draw_opt2 to 0 while selOpt and
						// sys_save[KEY_DIR_17] are set.
						if(app.selOpt != 0 && app.sys_save[KEY_DIR_17] != 0){
							draw_opt &= ~0x4000;
							draw_opt2 = 0;
							__setColor(app,0xFFFFFF);
						}
						
					}
					
					sta = 0;
					// KEY_DIR_7: entry 9999, or an entry under 500 other than -1, gets one wide
					// panel. Other entries get a main panel and a 92-wide side panel at +304, plus
					// a wide overlay drawn with option 0x04 << 16 when selected. sta widens the
					// touch key by 96.
					if(draw_type == KEY_DIR_7){
						if(j == 9999 || (list[di] < 500 && j != -1)){
							window_draw(app,px4,py4,wh + 96,ht,draw_opt,draw_opt2,fpa,100);
						}else{
							window_draw(app,px4,py4,wh,ht,4,draw_opt2,fpa,100);
							window_draw(app,px4 + 304,py4,92,ht,4,draw_opt2,fpa,100);
							if((draw_opt & 0x4000) != 0){
								window_draw(app,px4,py4,wh + 96, ht,0x04 << 16,draw_opt2, fpa, 100);
							}
						}
						sta = 96;
						
					}else{
						window_draw(app,px4,py4,wh,ht,draw_opt,draw_opt2,fpa,100);
					}
					
					// Faded cells get grey text and lose the yellow-text bit, even when selected.
					if(fpa != 100){
						__setColor(app,0x888888);
						draw_opt3 &= ~4;
					}
					
					if(draw_type == KEY_DIR_7){
						// 9999 is the entry that removes the current choice.
						if(j == 9999){
							//絆解除
				if(japan){
					drawString_sub(app, "絆エリアを外す",px4 + 198, py4 + KEY_DIR_2 + KEY_DIR_5, draw_opt3 | 1);
				}else{
					drawString_sub(app, "Remove Bond",px4 + 198, py4 + KEY_DIR_2 + KEY_DIR_5, draw_opt3 | 1);
				}
							
						}else if(j < 0 || list[di] >= 900){
							
							if(japan){
								drawString_sub(app, "？？？？？？？",px4 + 150, py4 + KEY_DIR_2 + KEY_DIR_5, draw_opt3 | 1);
								drawString_sub(app, "？？",px4 + 304 + KEY_DIR_MENU, py4 + KEY_DIR_2 + KEY_DIR_5, draw_opt3 | 1);
							}else{
								drawString_sub(app, "???",px4 + 150, py4 + KEY_DIR_2 + KEY_DIR_5, draw_opt3 | 1);
								drawString_sub(app, "???",px4 + 304 + KEY_DIR_MENU, py4 + KEY_DIR_2 + KEY_DIR_5, draw_opt3 | 1);
							}
							
						}else if(list[di] < 500){
							
							// Three pattern ids, one for each of the three slots tested below.
							int[] tix = new int[]{KEY_DIR_13,KEY_DIR_15,KEY_DIR_14};
							drawString_sub(app, draw_str_tbl[j],px4 + 198, py4 + KEY_DIR_2, draw_opt3 | 1);
							
							
							draw_ptn(app,289,px4 + 88, py4 + 62);
							
							// The shown number is j + 1, and the star count is twice
							// jinkei_data_tbl[j][1].
							draw_kazu_img(app,j + 1,2,px4 + 136, py4 + 62, 0,1,0);
							
							draw_star_ptn(app,px4 + 156, py4 + 58, jinkei_data_tbl[j][1] * 2, 6, 0);
							
							if(app.selMnu != KEY_DIR_SC_UP){
								// Each selCurPos owns three consecutive scr_hensu words; selCurPos
								// 2 uses 4681 to 4683. The first word that matches j picks the
								// mark.
								if(app.scr_hensu[4675 + app.selCurPos * 3] == j){
									
									draw_ptn_sub(app,tix[0],px4 + KEY_DIR_6 + 14, py4 + KEY_DIR_ANA_ALL + 10, KEY_DIR_ANA_ALL, KEY_DIR_ANA_ALL, 0);
								}else if(app.scr_hensu[4676 + app.selCurPos * 3] == j){
									draw_ptn_sub(app,tix[1],px4 + KEY_DIR_6 + 14, py4 + KEY_DIR_ANA_ALL + 10, KEY_DIR_ANA_ALL, KEY_DIR_ANA_ALL, 0);
								}else if(app.scr_hensu[4677 + app.selCurPos * 3] == j){
									draw_ptn_sub(app,tix[2],px4 + KEY_DIR_6 + 14, py4 + KEY_DIR_ANA_ALL + 10, KEY_DIR_ANA_ALL, KEY_DIR_ANA_ALL, 0);
								}
							}
							
						}else{
							if(japan){
								drawString_sub(app, "解放",px4 + 304 + KEY_DIR_MENU, py4 + KEY_DIR_2, draw_opt3 | 1);
							}else{
								drawString_sub(app, "Unlock",px4 + 304 + KEY_DIR_MENU, py4 + KEY_DIR_2, draw_opt3 | 1);
							}
							
							draw_ptn(app,207,px4 + 304 + KEY_DIR_2, py4 + 61);
							
							draw_kazu_img(app,jinkei_data_tbl[j - 500][0],1,px4 + 304 + 61, py4 + USER_KEY_BUTTON_MAX, 0,1,1);
							
							drawString_sub(app, draw_str_tbl[j - 500],px4 + 150, py4 + KEY_DIR_2, draw_opt3 | 1);
							
							draw_ptn(app,289,px4 + KEY_DIR_30, py4 + 62);
							
							draw_ptn(app,KEY_ALL_WORK_IDX,px4 + 8, py4 + KEY_DIR_ANA_ALL3);
							
							draw_kazu_img(app,j - 500 + 1,2,px4 + 92, py4 + 62, 0,1,0);
							
							draw_star_ptn(app,px4 + 112, py4 + 58, jinkei_data_tbl[j - 500][1] * 2, 6, 0);
						}
					}else{
						if(draw_type == 0 || draw_type == 5 || draw_type == 9){
							// Half the font size, used to centre text vertically in the cell.
							int mfs = font_size/2;
							if(j != 9999){
								
								
								// Equipment list for slot 0: j becomes the low byte of
								// scr_hensu[1860 + entry] plus 80. For example, low byte 5 gives j
								// 85.
								if((draw_type == 5) && app.selEqu == 0){
									j = (short)(app.scr_hensu[1860 + list[di]] & 0xFF) + 80;
								}
								icon = get_item_icon(j);
								if(icon >= 0){
									// Icon y depends on the id range: 80 to 139 and draw_type 9
									// use one offset, 140 to 219 another, and all others a third.
									if(draw_type == 9 || (list[di] >= 80 && list[di] < 140)){
										if(draw_type == 5){
											draw_ptn_sub2(app,icon,px4 + 8, py4 + KEY_DIR_2 + KEY_DIR_SC_DN, 100,100,0,100,fpa,0,0,0,0,0,0);
										}else{
											draw_ptn_sub2(app,icon,px4 + 8, py4 + KEY_DIR_2, 100,100,0,100,fpa,0,0,0,0,0,0);
										}
									}else if(list[di] >= 140 && list[di] < 220){
										draw_ptn_sub2(app,icon,px4 + 8, py4 + KEY_DIR_SC_UP + KEY_DIR_SC_UP, 100,100,0,100,fpa,0,0,0,0,0,0);
									}else{
										draw_ptn_sub2(app,icon,px4 + 8, py4 + KEY_DIR_SC_UP, 100,100,0,100,fpa,0,0,0,0,0,0);
									}
								}
							}
							
							// Weapon row built from shop_item_list. EXP is param 0 of the weapon
							// slot, ATK is wep_str_tbl[j - 80], and a positive bonus from
							// get_have_wep_atk is shown after a plus sign.
							if(draw_type == 9){
								if((draw_opt3 & 0x4) != 0){
									wep_name_draw(app,app.shop_item_list[di],px4 + USER_KEY_BUTTON_MAX, py4 + 7, 1,draw_opt3);
								}else{
									wep_name_draw(app,app.shop_item_list[di],px4 + USER_KEY_BUTTON_MAX, py4 + 7, 0,0);
								}
								wep_option_draw(app,px4 + 65, py4 + 75, (short)(app.scr_hensu[1860 + app.shop_item_list[di]] >> 8 & 0xFF), 0,100);
								// Only the name stays yellow; the labels and numbers go back to
								// white.
								if(shared_data.now_col == 0xFFFF00){
									__setColor(app,0xFFFFFF);
								}
								drawString_sub(app,"EXP",px4 + USER_KEY_BUTTON_MAX + 238, py4 + 7 + KEY_DIR_20, 0);
								drawString_sub(app,"ATK",px4 + USER_KEY_BUTTON_MAX, py4 + 7 + KEY_DIR_20, 0);
								
								draw_kazu_str_sub(app,get_wep_param(app,(short)(app.scr_hensu[1860 + app.shop_item_list[di]] >> 8 & 0xFF),0),1,px4 + USER_KEY_BUTTON_MAX + 315, py4 + 7 + KEY_DIR_20, 0,0,mfs);
								
								draw_kazu_str_sub(app,wep_str_tbl[j - 80],1,px4 + USER_KEY_BUTTON_MAX + 105, py4 + 7 + KEY_DIR_20, 0,0,mfs);
								int awi = get_have_wep_atk(app,(int)app.shop_item_list[di],2);
								if(awi > 0){
									
									drawString_sub(app, "+",px4 + USER_KEY_BUTTON_MAX + 105 + KEY_DIR_23, py4 + 7 + KEY_DIR_20, 0);
									
									draw_kazu_str_sub(app,awi,1,px4 + USER_KEY_BUTTON_MAX + 195, py4 + 7 + KEY_DIR_20, 0,0,mfs);
								}
								// Param 14 nonzero draws pattern 131. Otherwise pattern 160 is
								// drawn, with 161 on top when the row has a price. dot_flg follows
								// the same test for this cell.
								if(get_wep_param(app,(short)(app.scr_hensu[1860 + app.shop_item_list[di]] >> 8 & 0xFF),14) != 0){
									dot_flg=1;
									draw_ptn(app,131,px4 + KEY_DIR_10,py4 + 72);
								}else{
									dot_flg=0;
									draw_ptn(app,160,px4 + KEY_DIR_10,py4 + 72);
									if(app.shop_price_list[di] != 0){
										draw_ptn(app,161,px4 + KEY_DIR_10,py4 + 72);
									}
								}
							}else if((draw_type == 0) || (j != 9999)){
								// fpa is reused here as the owned count: scr_flg[720 + j] below
								// 220, otherwise scr_flg[600 + j - 220], so 230 reads
								// scr_flg[610]. The panel fade has already been applied above.
								if(j < 220){
									fpa = app.scr_flg[720 + j];
								}else{
									fpa = app.scr_flg[600 + j - 220];
								}
								if(j >= 140 && j < 220){
									//防具
									drawString_sub(app,draw_str_tbl[j] ,px4 + 68, py4 + 8 + KEY_DIR_SC_UP, draw_opt3);
									if(shared_data.now_col == 0xFFFF00){
										__setColor(app,0xFFFFFF);
									}
									drawString_sub(app, "DEF" , px4 + 68, py4 + KEY_DIR_28 + KEY_DIR_SC_UP, 0);
									
									draw_kazu_str_sub(app,amr_def_tbl[j - 140],1,px4 + 68 + 90, py4 + KEY_DIR_28 + KEY_DIR_SC_UP, 0,0,mfs);
									
									draw_kazu_img(app,fpa,1,px4 + 372, py4 + KEY_DIR_14 + KEY_DIR_SC_UP, 0,1,0);
								}else if(j >= 80 && j < 140){
									if((draw_opt3 & 0x4) != 0){
										wep_name_draw(app,list[di],px4 + 68, py4 + 8, 1,draw_opt3);
									}else{
										wep_name_draw(app,list[di],px4 + 68, py4 + 8, 0,0);
									}
									wep_option_draw(app,px4 + 65, py4 + 75, (short)(app.scr_hensu[1860 + list[di]] >> 8 & 0xFF), 0,100);
									if(shared_data.now_col == 0xFFFF00){
										__setColor(app,0xFFFFFF);
									}
									drawString_sub(app,"ATK" ,px4 + USER_KEY_BUTTON_MAX, py4 + 7 + KEY_DIR_20, 0);
									draw_kazu_str_sub(app,wep_str_tbl[j - 80],1,px4 + USER_KEY_BUTTON_MAX + 105, py4 + 7 + KEY_DIR_20, 0,0,mfs);
									int awi = get_have_wep_atk(app,(int)list[di],2);
									if(awi > 0){
										
										drawString_sub(app, "+",px4 + USER_KEY_BUTTON_MAX + 105 + KEY_DIR_23, py4 + 7 + KEY_DIR_20, 0);
										
										draw_kazu_str_sub(app,awi,1,px4 + USER_KEY_BUTTON_MAX + 195, py4 + 7 + KEY_DIR_20, 0,0,mfs);
									}
								}else{
									// Vertical centre: the cell middle minus half the font size,
									// minus 6.
									drawString_sub(app,draw_str_tbl[j] ,px4 + 68, py4 + (yht / 2 - mfs) - 6, draw_opt3);
									draw_kazu_img(app,fpa,1,px4 + 372, py4 + KEY_DIR_14, 0,1,0);
								}
							}else{
								// Entry 9999 in lists other than type 0 is the unequip row.
								if(japan){
									drawString_sub(app, "装備を外す",px4 + 68, py4 + (yht / 2 - mfs) - 6, draw_opt3);
								}else{
									drawString_sub(app, "Remove Equipment",px4 + 68, py4 + (yht / 2 - mfs) - 6, draw_opt3);
								}
							}
						}else if(draw_type == 2 || draw_type == 1 || draw_type == 3 || draw_type == KEY_DIR_5){
							// Skills 500 and up are hidden: a placeholder name is shown with the
							// icon of skill j - 500.
							if(j >= 500){
								if(japan){
									drawString_sub(app, "？？？？？？？？？？",px4 + 66, py4 + KEY_DIR_4 + KEY_DIR_5, draw_opt3);
								}else{
									drawString_sub(app, "???" ,px4 + 66, py4 + KEY_DIR_4 + KEY_DIR_5, draw_opt3);
								}
								draw_ptn_sub2(app,get_skill_icon(app,j - 500),px4 + 8, py4 + KEY_DIR_14, 100,100,0,100,fpa,0,0,0,0,0,0);
							}else{
								skill_data_draw(app,px4,py4,app.show_chr,j,di,fpa,option,draw_opt3,app.selGrp);
							}
						}else if(draw_type == 13 || draw_type == 15 || draw_type == KEY_DIR_2 || draw_type == 14){
							// The original entry is kept for the marker test at the end, because j
							// is remapped below.
							int list_id = j;
							int mfs = font_size/2;
							if(draw_type == KEY_DIR_SC_DN || draw_type == 14){
								// The weapon slot comes from have_item_list for KEY_DIR_SC_DN and
								// 14, and from shop_item_list otherwise.
								cy = app.have_item_list[di];
							}else{
								cy = app.shop_item_list[di];
							}
							// 9999 maps to item 246. Entries of 180 and up read their type from
							// scr_hensu[675 + j - 180] and their params from scr_hensu[1855 + cy -
							// 180]. Lower entries unpack the low byte (type) and high byte
							// (params) of scr_hensu[1860 + cy].
							if(j == 9999){
								j = 246;
							}else if(j >= 180){
								
								j = app.scr_hensu[675 + (j - 180)];
								cx = app.scr_hensu[1855 + (cy - 180)];
							}else{
								
								j = (short)(app.scr_hensu[1860 + cy] & 0xFF) + 80;
								cx = (short)(app.scr_hensu[1860 + cy] >> 8 & 0xFF);
							}
							icon = get_item_icon(j);
							if(cy != 9999){
								if(icon >= 0){
									draw_ptn_sub2(app,icon,px4 + 8, py4 + KEY_DIR_2, 100,100,0,100,fpa,0,0,0,0,0,0);
								}
								if((draw_opt3 & 0x4) != 0){
									wep_name_draw(app,cy,px4 + USER_KEY_BUTTON_MAX, py4 + 7, 1,draw_opt3);
								}else{
									wep_name_draw(app,cy,px4 + USER_KEY_BUTTON_MAX, py4 + 7, 0,0);
								}
								wep_option_draw(app,px4 + 65, py4 + 75, cx, 0,100);
								if(shared_data.now_col == 0xFFFF00){
									__setColor(app,0xFFFFFF);
								}
								drawString_sub(app,"EXP",px4 + USER_KEY_BUTTON_MAX + 238, py4 + 7 + KEY_DIR_20, 0);
								drawString_sub(app,"ATK",px4 + USER_KEY_BUTTON_MAX, py4 + 7 + KEY_DIR_20, 0);
								draw_kazu_str_sub(app,get_wep_param(app,cx,0),1,px4 + USER_KEY_BUTTON_MAX + 315, py4 + 7 + KEY_DIR_20, 0,0,mfs);
								
								draw_kazu_str_sub(app,wep_str_tbl[j - 80],1,px4 + USER_KEY_BUTTON_MAX + 105, py4 + 7 + KEY_DIR_20, 0,0,mfs);
								
								int awi = get_have_wep_atk(app,cy,2);
								if(awi > 0){
									
									drawString_sub(app, "+",px4 + USER_KEY_BUTTON_MAX + 105 + KEY_DIR_23, py4 + 7 + KEY_DIR_20, 0);
									
									draw_kazu_str_sub(app,awi,1,px4 + USER_KEY_BUTTON_MAX + 195, py4 + 7 + KEY_DIR_20, 0,0,mfs);
								}
								// Entries of 180 and up get an extra pattern drawn over the icon.
								if(list_id >= 180){
									draw_ptn(app,KEY_DIR_2,px4 + 8 + KEY_DIR_SHARP - KEY_DIR_9, py4 + KEY_DIR_2 + KEY_DIR_SHARP - KEY_DIR_9);
								}
								if(draw_type == KEY_DIR_1){
									if(get_wep_param(app,cx,14) != 0){
										draw_ptn(app,131,px4 + KEY_DIR_10,py4 + 72);
									}else{
										draw_ptn(app,160,px4 + KEY_DIR_10,py4 + 72);
										if(app.shop_buy_num_list[di] != 0){
											draw_ptn(app,161,px4 + KEY_DIR_10,py4 + 72);
										}
									}
								}else if(draw_type == 16 || draw_type == 132 || draw_type == KEY_DIR_SC_DN){
									if(get_wep_param(app,cx,14) != 0){
										draw_ptn(app,131,px4 + KEY_DIR_10,py4 + 72);
									}else{
										draw_ptn(app,132,px4 + KEY_DIR_10,py4 + 72);
									}
								}else if(draw_type == 14){
									if(get_wep_param(app,cx,14) == 0){
										draw_ptn(app,132,px4 + KEY_DIR_10,py4 + 72);
									}else if(app.lock_ani_time != 0 && app.lock_ani_wep_idx == cx){
										int[] ttx = new int[]{0-1,1,0-1,1};
										
										draw_ptn(app,131,px4 + KEY_DIR_10 + ttx[app.lock_ani_time - 1],py4 + 72);
										
										
										app.lock_ani_time--;
									}else{
										draw_ptn(app,131,px4 + KEY_DIR_10,py4 + 72);
									}
								}
							}else{
								if(icon >= 0){
									draw_ptn_sub2(app,icon,px4 + 8, py4 + KEY_DIR_2 + KEY_DIR_SC_DN, 100,100,0,100,fpa,0,0,0,0,0,0);
								}
								
								drawString_sub(app, draw_str_tbl[j],px4 + 68, py4 + (yht / 2 - mfs), draw_opt3);
								draw_kazu_img(app,app.scr_flg[600 + j - 220],1,px4 + 372, py4 + KEY_DIR_28, 0,1,0);
							}
						}else if(draw_type == 6){
							// The icon uses the absolute id; menu_st_x is reused as a 70 percent
							// icon scale.
							int cj = abs(j);
							int buy_f;
							int tmp_buy_flg = 0;
							int dt_num;
							int dt_num2;
							int mfs = font_size/2;
							icon = get_item_icon(cj);
							menu_st_x = 70;
							// Sell-weapon rows and mode 0 with scr_hensu[464] at 1 use the
							// weapon-style name row; other modes use the name table plus a
							// quantity suffix.
							if((app.shop_mode == 1 && app.shop_sell_type == 0) || (app.shop_mode == 0 && app.scr_hensu[464] == 1)){
								if(icon >= 0){
									draw_ptn_sub2(app,icon,px4 + 8, py4 + KEY_DIR_2, menu_st_x,menu_st_x,0,100,fpa,0,0,0,0,0,0);
								}
								
								// Passes the faded state to wep_name_draw.
								int tan_flg;
								tan_flg = 0;
								if(fpa != 100){
									tan_flg = 1;
								}
								
								// In mode 0, ids below 150 use the name table indexed by the row,
								// not the id.
								if(app.shop_mode == 0 && app.have_item_list[di] < 150){
									drawString_sub(app, draw_str_tbl[di],px4 + USER_KEY_BUTTON_MAX, py4 + 7, 0);
								}else{
									wep_name_draw(app,app.have_item_list[di],px4 + USER_KEY_BUTTON_MAX, py4 + 7, tan_flg, 0);
								}
							}else{
								string lvs;
								lvs = "";
								if(icon >= 0){
									draw_ptn_sub2(app,icon,px4 + 8, py4 + KEY_DIR_SC_UP, menu_st_x,menu_st_x,0,100,fpa,0,0,0,0,0,0);
								}
								// Mode 8 entries with a bundle size above 1 append the size as a
								// large-number string.
								if(app.shop_mode == 8 && kakin_item_para[di,3] > 1){
									lvs = "ｘ" + get_str_large_num(app,kakin_item_para[di,3],1);
								}
								drawString_sub(app, draw_str_tbl[di] + lvs,px4 + 68, py4 + 7, draw_opt3);
							}
							if(shared_data.now_col == 0xFFFF00){
								__setColor(app,0xFFFFFF);
							}
							// Equipment-kind goods outside modes 4 and 8 use this layout;
							// everything else uses the shorter layout further down.
							if((item_dat_tbl[j][0] & 7) != 0 && app.shop_mode != 4 && app.shop_mode != 8){
								
								if(app.shop_mode != 1 || app.shop_sell_type == 0){
									if((app.shop_mode == 1 && app.shop_sell_type == 0) || (app.shop_mode == 0 && app.scr_hensu[464] == 1)){
										// buy_f 0 shows the quantity arrows, 1 hides them, and 2
										// marks the row as sold out, which keeps them hidden.
										buy_f = 1;
										dot_flg = 0;
										if(app.shop_mode != 0 || app.have_item_list[di] >= 150){
											wep_option_draw(app,px4 + 65, py4 + KEY_DIR_MENU, (short)(app.scr_hensu[1860 + app.have_item_list[di]] >> 8 & 0xFF), 0,
												shared_data.now_col != 0x888888?100:KEY_DIR_ANA_ALL);
										}
										
										if(app.shop_mode == 0){
											
											if((item_dat_tbl[j][0] & 1) != 0){
												dt_num = get_have_wep_num(app,j,0);
												dt_num2 = get_have_wep_num(app,j,1);
												// The owned count drops by one when this id is the
												// [2] entry of its soubi_wep_chk_tbl row and the
												// counter at that row's [0] is below its [1].
												if(soubi_wep_chk_tbl[item_dat_tbl[j][1]][2] == j && app.scr_hensu[soubi_wep_chk_tbl[item_dat_tbl[j][1]][0]] < soubi_wep_chk_tbl[item_dat_tbl[j][1]][1]){
													dt_num -= 1;
												}
											}else{
												dt_num = get_have_item_num(app,j,0);
												dt_num2 = get_have_item_num(app,j,1);
											}
											if(shared_data.now_col == 0xFFFFFF){
												__setColor(app,0xFFFFFF);
											}
											draw_ptn_sub2(app,icon,px4 + 72 - 14, py4 + 78, menu_st_x/2,menu_st_x/2,0,100,fpa,0,0,0,0,0,0);
											draw_ptn(app,327,px4 + 122 - KEY_DIR_14 - 14, py4 + 32 + 44 + 6);
											
											draw_kazu_img(app,dt_num,1,px4 + 122, py4 + 32 + 44, 0,1,0);
											
										}
										if(app.shop_mode == 0 && app.have_item_list[di] >= 150 && 
											(app.scr_hensu[4320 + (app.have_item_list[di] - 150)/3] & 1 << (app.have_item_list[di] - 150) % 3) != 0){
											__setColor(app,0xFF0000);
											if(japan){
												drawString_sub(app,"売り切れ",px4 + 160, py4 + KEY_DIR_25 + KEY_DIR_8, 8);
											}else{
												drawString_sub(app,"Sold out",px4 + 160, py4 + KEY_DIR_25 + KEY_DIR_8, 8);
											}
											buy_f = 2;
										}else{
											if(shared_data.now_col == 0xFFFFFF){
												__setColor(app,0xFFFFFF);
											}
											// A negative price draws a minus string instead of a
											// number.
											if(app.shop_price_list[di] >= 0){
												draw_kazu_img(app,app.shop_price_list[di],1,px4 + 248, py4 + 32 + 44, 0, 1, 0);
											}else{
												minus_draw_str(app,px4 + 248, py4 + 32 + 44, 6, 0,8,mfs);
											}
											
											draw_ptn_sub2(app,190,px4 + 148, py4 + 70, 100,100,0,100,fpa,0,0,0,0,0,0);
										}
										
										
										if(app.shop_mode == 1){
											
											cx = (short)(app.scr_hensu[1860 + app.have_item_list[di]] >> 8 & 0xFF);
											if(get_wep_param(app,cx,14) != 0){
												draw_ptn(app,131,px4 + KEY_DIR_10,py4 + 72);
											}else{
												draw_ptn(app,160,px4 + KEY_DIR_10,py4 + 72);
												if(app.shop_buy_num_list[di] != 0){
													draw_ptn(app,161,px4 + KEY_DIR_10,py4 + 72);
												}
											}
										}
										if(app.tap_key_select == false && app.shop_mode == 0 && app.scr_hensu[464] == 1){
											
											// sint_cmp compares the money in scr_hensu 469 with
											// the running total plus this price; 0 or more is
											// treated as affordable.
											tmp_buy_flg = sint_cmp(app,app.scr_hensu,469,app.shop_all_price + app.shop_price_list[di]);
											if(buy_f == 1){
												if(tmp_buy_flg >= 0){
													if(((item_dat_tbl[j][0] & 1) == 0 && get_have_item_num(app,j,0) + app.shop_buy_num_list[di] < 99) 
													          || 
													   ((item_dat_tbl[j][0] & 1) != 0 && get_have_wep_num(app) + app.shop_buy_num_list[di] < get_now_wep_have_max(app))){
														buy_f = 0;
													}
												}
												// A row with a quantity queued always keeps its
												// arrows, so the purchase can be lowered.
												if(app.shop_buy_num_list[di] > 0){
													buy_f = 0;
												}
											}
											if(shared_data.now_col == 0xFFFFFF){
												__setColor(app,0xFFFFFF);
											}
											
											draw_kazu_img(app,app.shop_buy_num_list[di],1,px4 + 346, py4 + 32 + 44, 0,1,1);
											
											// The selected cell sets dot_flg so it gets no
											// whole-cell key. While nothing is being chosen and
											// the page is still, it registers KEY_DIR_8 and
											// KEY_DIR_9 around the two arrows, which pulse with
											// curTim2.
											if(di == now_sel){
												dot_flg = 1;
												if(app.shop_sel_flg == 0 && buy_f == 0 && app.menu_pos_spd_x == 0){
													
													draw_ptn_sub(app,328,px4 + 290 + app.curTim2 * 2, py4 + 70, 100, 100,0);
													
													draw_ptn_sub(app,329,px4 + 290 + 90 - app.curTim2 * 2, py4 + 70, 100, 100,0);
													
													
													sys_key_req(KEY_DIR_8,px4 + 290 - 14, py4 + 70 - 5, USER_KEY_BUTTON_MAX, KEY_DIR_22, 1,2);
													
													sys_key_req(KEY_DIR_9,px4 + 290 + 90 - 14, py4 + 70 - 5, USER_KEY_BUTTON_MAX, KEY_DIR_22, 1,2);
												}
											}
										}
										
									}else{
										
										int smax;
										// Stack cap: 99, or the per-entry limit in column 4 of
										// kakin_item_para in mode 8.
										smax = 99;
										if((item_dat_tbl[j][0] & 1) != 0){
											dt_num = get_have_wep_num(app,j,0);
											dt_num2 = get_have_wep_num(app,j,1);
											if(soubi_wep_chk_tbl[item_dat_tbl[j][1]][2] == j && app.scr_hensu[soubi_wep_chk_tbl[item_dat_tbl[j][1]][0]] < soubi_wep_chk_tbl[item_dat_tbl[j][1]][1]){
												dt_num -= 1;
											}
										}else{
											dt_num = get_have_item_num(app,j,0);
											dt_num2 = get_have_item_num(app,j,1);
										}
										if(shared_data.now_col == 0xFFFFFF){
											__setColor(app,0xFFFFFF);
										}
										
										draw_ptn_sub2(app,icon,px4 + 66 - 14, py4 + 78, menu_st_x/2,menu_st_x/2,0,100,fpa,0,0,0,0,0,0);
										draw_ptn(app,327,px4 + 122 - KEY_DIR_14 - 14, py4 + 32 + 44 + 6);
										draw_kazu_img(app,dt_num,1,px4 + 122, py4 + 32 + 44, 0,1,0);
										
										buy_f = 1;
										dot_flg = 0;
										if(app.tap_key_select == false){
											// Sell mode: the arrows show for any row with a
											// positive price.
											if(app.shop_mode != 1){
												if(app.shop_mode == 4){
													tmp_buy_flg = sint_cmp(app,app.scr_hensu,416,app.shop_all_price + app.shop_price_list[di]);
												}else if(app.shop_mode == 8){
													smax = kakin_item_para[di,4];
													tmp_buy_flg = kakin_dat_cmp(app,app.shop_all_price + app.shop_price_list[di]);
												}else{
													tmp_buy_flg = sint_cmp(app,app.scr_hensu,469,app.shop_all_price + app.shop_price_list[di]);
												}
												if(tmp_buy_flg >= 0){
													if(((item_dat_tbl[j][0] & 1) == 0 && get_have_item_num(app,j,0) + app.shop_buy_num_list[di] < smax) 
													          || 
													   ((item_dat_tbl[j][0] & 1) != 0 && get_have_wep_num(app) + app.shop_buy_num_list[di] < get_now_wep_have_max(app))){
														buy_f = 0;
													}
												}
												if(app.shop_buy_num_list[di] > 0){
													buy_f = 0;
												}
											}else{
												if(app.shop_price_list[di] > 0){
													buy_f = 0;
												}
											}
											
											draw_kazu_img(app,app.shop_buy_num_list[di],1,px4 + 346, py4 + 32 + 44, 0,1,1);
											
											
											if(di == now_sel){
												dot_flg = 1;
												if(app.shop_sel_flg == 0 && buy_f == 0 && app.menu_pos_spd_x == 0){
													
													draw_ptn_sub(app,328,px4 + 290 + app.curTim2 * 2, py4 + 70, 100, 100,0);
													
													draw_ptn_sub(app,329,px4 + 290 + 90 - app.curTim2 * 2, py4 + 70, 100, 100,0);
													
													
													
													sys_key_req(KEY_DIR_8,px4 + 290 - 14, py4 + 70 - 5, USER_KEY_BUTTON_MAX, KEY_DIR_22, 1,2);
													
													sys_key_req(KEY_DIR_9,px4 + 290 + 90 - 14, py4 + 70 - 5, USER_KEY_BUTTON_MAX, KEY_DIR_22, 1,2);
												}
											}
										}
									}
								}else{
									
									// Non-equipment rows sit KEY_DIR_18 higher; the owned count
									// shown is the item count only.
									int smax = 99;
									if(shared_data.now_col == 0xFFFFFF){
										__setColor(app,0xFFFFFF);
									}
									
									draw_ptn_sub2(app,icon,px4 + 66 - 14, py4 + 78 - KEY_DIR_18, menu_st_x/2,menu_st_x/2,0,100,fpa,0,0,0,0,0,0);
									draw_ptn(app,327,px4 + 122 - KEY_DIR_14 - 14, py4 + 76 + 6 - KEY_DIR_18);
									
									draw_kazu_img(app,get_have_item_num(app,j,0),1,px4 + 122, py4 + 76 - KEY_DIR_18, 0,1,0);
									
									buy_f = 1;
									dot_flg = 0;
									if(app.tap_key_select == false){
										if(app.shop_mode != 1){
											if(app.shop_mode == 4){
												tmp_buy_flg = sint_cmp(app,app.scr_hensu,416,app.shop_all_price + app.shop_price_list[di]);
											}else if(app.shop_mode == 8){
												smax = kakin_item_para[di,4];
												tmp_buy_flg = kakin_dat_cmp(app,app.shop_all_price + app.shop_price_list[di]);
											}else{
												tmp_buy_flg = sint_cmp(app,app.scr_hensu,469,app.shop_all_price + app.shop_price_list[di]);
											}
											if(tmp_buy_flg >= 0){
												if(((item_dat_tbl[j][0] & 1) == 0 && get_have_item_num(app,j,0) + app.shop_buy_num_list[di] < smax) 
												          || 
												   ((item_dat_tbl[j][0] & 1) != 0 && get_have_wep_num(app) + app.shop_buy_num_list[di] < get_now_wep_have_max(app))){
													buy_f = 0;
												}
											}
											if(app.shop_buy_num_list[di] > 0){
												buy_f = 0;
											}
										}else{
											if(app.shop_price_list[di] > 0){
												buy_f = 0;
											}
										}
										
										draw_kazu_img(app,app.shop_buy_num_list[di],1,px4 + 346, py4 + 76 - KEY_DIR_18, 0,1,1);
										
										
										if(di == now_sel){
											dot_flg = 1;
											if(app.shop_sel_flg == 0 && buy_f == 0){
												
												draw_ptn_sub(app,328,px4 + 290 + app.curTim2 * 2, py4 + 70 - KEY_DIR_18, 100, 100,0);
												
												draw_ptn_sub(app,329,px4 + 290 + 90 - app.curTim2 * 2, py4 + 70 - KEY_DIR_18, 100, 100,0);
												
												
												sys_key_req(KEY_DIR_8,px4 + 290 - 14, py4 + 70 - 5 - KEY_DIR_18, USER_KEY_BUTTON_MAX, KEY_DIR_22, 1,2);
												
												sys_key_req(KEY_DIR_9,px4 + 290 + 90 - 14, py4 + 70 - 5 - KEY_DIR_18, USER_KEY_BUTTON_MAX, KEY_DIR_22, 1,2);
											}
										}
									}
								}
							}else{
								
								
								// Modes 4 and 8 use the same compact layout and rules, with their
								// own money sources.
								int smax2 = 99;
								if(shared_data.now_col == 0xFFFFFF){
									__setColor(app,0xFFFFFF);
								}
								
								draw_ptn_sub2(app,icon,px4 + 66 - 14, py4 + 78 - KEY_DIR_18, menu_st_x/2,menu_st_x/2,0,100,fpa,0,0,0,0,0,0);
								draw_ptn(app,327,px4 + 122 - KEY_DIR_14 - 14, py4 + 76 + 6 - KEY_DIR_18);
								
								draw_kazu_img(app,get_have_item_num(app,j,0),1,px4 + 122, py4 + 76 - KEY_DIR_18, 0,1,0);
								
								buy_f = 1;
								dot_flg = 0;
								if(app.tap_key_select == false){
									if(app.shop_mode != 1){
										if(app.shop_mode == 4){
											tmp_buy_flg = sint_cmp(app,app.scr_hensu,416,app.shop_all_price + app.shop_price_list[di]);
										}else if(app.shop_mode == 8){
											smax2 = kakin_item_para[di,4];
											tmp_buy_flg = kakin_dat_cmp(app,app.shop_all_price + app.shop_price_list[di]);
										}else{
											tmp_buy_flg = sint_cmp(app,app.scr_hensu,469,app.shop_all_price + app.shop_price_list[di]);
										}
										if(tmp_buy_flg >= 0){
											if(((item_dat_tbl[j][0] & 1) == 0 && get_have_item_num(app,j,0) + app.shop_buy_num_list[di] < smax2) 
											          || 
											   ((item_dat_tbl[j][0] & 1) != 0 && get_have_wep_num(app) + app.shop_buy_num_list[di] < get_now_wep_have_max(app))){
												buy_f = 0;
											}
										}
										if(app.shop_buy_num_list[di] > 0){
											buy_f = 0;
										}
									}else{
										if(app.shop_price_list[di] > 0){
											buy_f = 0;
										}
									}
									
									draw_kazu_img(app,app.shop_buy_num_list[di],1,px4 + 346, py4 + 76 - KEY_DIR_18, 0,1,1);
									
									
									if(di == now_sel){
										dot_flg = 1;
										if(app.shop_sel_flg == 0 && buy_f == 0){
											
											draw_ptn_sub(app,328,px4 + 290 + app.curTim2 * 2, py4 + 70 - KEY_DIR_18, 100, 100,0);
											
											draw_ptn_sub(app,329,px4 + 290 + 90 - app.curTim2 * 2, py4 + 70 - KEY_DIR_18, 100, 100,0);
											
											
											sys_key_req(KEY_DIR_8,px4 + 290 - 14, py4 + 70 - 5 - KEY_DIR_18, USER_KEY_BUTTON_MAX, KEY_DIR_22, 1,2);
											
											sys_key_req(KEY_DIR_9,px4 + 290 + 90 - 14, py4 + 70 - 5 - KEY_DIR_18, USER_KEY_BUTTON_MAX, KEY_DIR_22, 1,2);
										}
									}
								}
							}
							// The price and currency mark are drawn for every layout except the
							// two weapon-style rows: pattern 192 in mode 8, 191 in mode 4,
							// otherwise 190.
							if(app.shop_mode != 1 || app.shop_sell_type != 0){
								if(app.shop_mode != 0 || app.scr_hensu[464] != 1){
									
									if(app.shop_price_list[di] >= 0){
										
										draw_kazu_img(app,app.shop_price_list[di],1,px4 + 248, py4 + 76 - KEY_DIR_18, 0, 1, 0);
									}else{
										minus_draw_str(app,px4 + 248, py4 + 76 - KEY_DIR_18, 5, 0,8,mfs);
									}
									if(app.shop_mode == 8){
										draw_ptn_sub2(app,192,px4 + 148, py4 + 70 - KEY_DIR_18, 100,100,0,100,fpa,0,0,0,0,0,0);
									}else if(app.shop_mode == 4){
										draw_ptn_sub2(app,191,px4 + 148, py4 + 70 - KEY_DIR_18, 100,100,0,100,fpa,0,0,0,0,0,0);
									}else{
										draw_ptn_sub2(app,190,px4 + 148, py4 + 70 - KEY_DIR_18, 100,100,0,100,fpa,0,0,0,0,0,0);
									}
								}
							}
						}
					}
					
					// The key id is sys_key_st plus the position on the page, not the list index.
					// For example, 100 and cell 3 give 103. The second page of a slide would reuse
					// the same ids.
					if(sys_key_st >= 0 && dot_flg == 0){
						sys_key_req(sys_key_st + idx,ix,iy,wh + sta, ht,1,2);
					}
				}
				// Advances past empty cells too, so every page position maps to a list index.
				di++;
			}
		}
		// Ends the slide by flushing again and resetting the zoom layer, which matches the setup
		// before the loop.
		if(app.menu_pos_add_x != 0){
			//画像切り替えはflushが入ってしまうので明示的に実行
			req_flush(1);
			g2d_req_init(layer_zoom[cam_layer]);
		}
		setClipPop();
	}
}

/*
 * Draws one frame of layered interface on top of the scene. cock_wrt takes a bit mask of requested
 * layers and draws each requested layer in a fixed order: battle status strip, screen tint and
 * mini map, field fill, menus, item or skill target picker, battle result, shop screen, portraits,
 * message window, script text and name, and text prompt lines. It returns a mask of the layers it
 * handled. The blocks share state through the app object (fade counters, shop cursor and basket,
 * message flags) and through shared_data's alpha and mirror flags, which are set to 0 again right
 * after use. Some blocks clear bits in flg (most often bit 8), so later blocks see a narrower
 * mask; after script text is drawn, app.cptDrw can add bits.
 */
using UnityEngine;

public partial class gameSystem : MonoBehaviour {
/// <summary>
/// Returns the handled-layer mask. Bits that callees add to app.clrDrw during the call are merged
/// into it at the end.
/// </summary>
private int cock_wrt(GameLib app,int flg){
	int ret,idx,i,c,sy,num_x,num_y,x,y,ptn;
	int col,cnt;
	int hozon;
	int prty_num;
	string str;
	int val1;
	int hoji;
	// prty_num later sets which target slots are enabled in the item picker and sets the starting
	// x of the shop party strip. The return value of sub_num_get is not used here.
	prty_num = leader_num_get(app);
	sub_num_get(app);
	// clrDrw is cleared first so that only bits set during this call are merged into the result at
	// the end.
	app.clrDrw = 0;
	ret = 0;
	app.draw_name_flg = false;
	// Bit 1 is only reported back as handled; this method draws nothing for it.
	if( (flg & 1) !=0 ){
		ret |= 1;
	}
	// Bit 2 draws the status strip, and only in the three battle phases while no result, jump or
	// end state is active.
	if( (flg & 2) !=0 ){
		if(app.gamPha == GameLib.GMPHA_BATTLE_MAIN
			|| app.gamPha == GameLib.GMPHA_BATTLE_WAZA
			|| app.gamPha == GameLib.GMPHA_SUB_BATTLE)
		{
			if (app.btl_result_flg == false	&& app.btl_jump != 1 && !app.btl_end_flg)
			{
       			// In battle phases 8 and 9 a full-screen window goes under the strip.
       			if(app.btl_pha == 9 || app.btl_pha == 8){
					window_draw(app,0,0,960,640,1,1,100,100);
				}
				ply_stat_one_draw_sub(app,0x0001);
				// Counts down once per call while the strip is drawn, and stops at zero.
				if(app.draw_stat_str_chg_tim != 0){
					app.draw_stat_str_chg_tim--;
				}
			}
		}
		// When the menu-exec bit is also set, bit 8 is cleared. The message window block further
		// down then runs only if scr_msg_win_put_flg is set, but bit 8 is still reported as
		// handled.
		if( (flg & KEY_DIR_2) !=0 ){
			flg &= (~8);
			ret |= 8;
		}
		ret |= 2;
	}
	
	// The low 7 bits of efe_draw_flg hold the effect kind, and bit 0x80 is read separately by the
	// prompt icon below. During the listed effects the message window is suppressed unless
	// mov_next_flg is set.
	if( (flg & SYS_KEY_BUTTON_MOVE_END) !=0 ){
		scr_msg_code_set(app);
		if(
			((app.efe_draw_flg & 0x007f) == GameLib.EFE_DRAW_SHAKE) ||
			((app.efe_draw_flg & 0x007f) == GameLib.EFE_DRAW_REVERSE) ||
			((app.efe_draw_flg & 0x007f) == GameLib.EFE_DRAW_FLASH) ||
			((app.efe_draw_flg & 0x007f) == GameLib.EFE_DRAW_RAIN_3) ||
			((app.efe_draw_flg & 0x007f) == GameLib.EFE_DRAW_SNOW) ||
			((app.efe_draw_flg & 0x007f) == GameLib.EFE_DRAW_RAIN) ||
			((app.efe_draw_flg & 0x007f) == GameLib.EFE_DRAW_SAKURA)){
			if( ! app.mov_next_flg){
				flg&=(~8);
			}
		}
		ret |= SYS_KEY_BUTTON_MOVE_END;
	}
	// MVWLAYER 0 means no tint. Any other value, minus one, becomes the alpha mode for this one
	// fill, and the mode goes back to 0 afterwards so later drawing is unaffected. Bit 4096 of
	// cptDrw suppresses the whole tint.
	if( app.scr_flg[(int)GameLib.scrFlg.MVWLAYER] != 0){
		if(app.gamPha == GameLib.GMPHA_BATTLE_MAIN
			|| app.gamPha == GameLib.GMPHA_BATTLE_WAZA
			|| app.gamPha == GameLib.GMPHA_SUB_BATTLE){
			if( (app.cptDrw & 4096) ==0 ){
				shared_data.alpha_mode = (sbyte)(app.scr_flg[(int)GameLib.scrFlg.MVWLAYER]-1);
				c = sint_get(app, app.scr_hensu,(int)GameLib.scrHensu.BTLWINDOW_COLOR);
				// RGB comes from the BTLWINDOW_COLOR script variable. Alpha is MVWLAYER_PER scaled
				// from percent to 0..255: 50 gives 50*255/100 = 127.
				fillRectRGB(0,0,960,640,
					(((c >> GameLib.RGBI_R) & 0xff) << GameLib.RGBI_R) | (((c >> GameLib.RGBI_G) & 0xff) << GameLib.RGBI_G) | 
					(((c >> GameLib.RGBI_B) & 0xff) << GameLib.RGBI_B) | ((((app.scr_flg[(int)GameLib.scrFlg.MVWLAYER_PER] * 255)/100) & 0xff) << GameLib.RGBI_A),0, 1);
				// Fade in progress. Work is a fixed-point percent where 4096 is one percent, and
				// the step runs after the fill, so the new value shows on the next call. Example:
				// Work 204800 plus Add -4096 gives 200704/4096 = 49. On the last tick (Wait 1) the
				// percent snaps to the target. A target of 0 turns the layer off.
				if(app.data_FlgHalfDrawAlphaWait>0){
					if(app.data_FlgHalfDrawAlphaWait == 1){
						app.scr_flg[(int)GameLib.scrFlg.MVWLAYER_PER] = (sbyte)(app.data_FlgHalfDrawAlphaObj);
						if(app.scr_flg[(int)GameLib.scrFlg.MVWLAYER_PER] == 0){
							app.scr_flg[(int)GameLib.scrFlg.MVWLAYER] = 0;
						}
					}else{
						app.data_FlgHalfDrawAlphaWork += app.data_FlgHalfDrawAlphaAdd;
						app.scr_flg[(int)GameLib.scrFlg.MVWLAYER_PER] = (sbyte)(app.data_FlgHalfDrawAlphaWork / 4096.0f);
					}
					app.data_FlgHalfDrawAlphaWait--;
				}
				shared_data.alpha_mode = 0;
				// The mini map goes over the tint only when no menu is open, script is not locked,
				// no message wait is pending and the radar is not voided.
				if(app.mnuFlg == 0 && !Scr_lock_chk(app) && app.scr_msg_wait == 0  && app.scr_hensu[(int)GameLib.scrHensu.RADAR_VOID] == 0){
					mini_map_draw(app);
				}
			}
		}
	}
	// FIELDWIN 2 fills the screen black and 4 fills it white, only in battle phases with no menu
	// open.
	if( app.scr_flg[(int)GameLib.scrFlg.FIELDWIN] == 2 || app.scr_flg[(int)GameLib.scrFlg.FIELDWIN] == 4 ){
		if(app.gamPha == GameLib.GMPHA_BATTLE_MAIN
			|| app.gamPha == GameLib.GMPHA_BATTLE_WAZA
			|| app.gamPha == GameLib.GMPHA_SUB_BATTLE){
			if(app.mnuFlg == 0){
				if( app.scr_flg[(int)GameLib.scrFlg.FIELDWIN] == 2 ){
					__setColor(app, 0);
				}
				else{
					__setColor(app,0xffffff);
				}
				_fillRect(0,0,960,640 );
			}
		}
	}
	// Clears bits 1064 (1024, 32 and 8) before handing flg to kakin_menu_draw, so the message
	// window block is skipped for this call.
	if( ( flg & 67108864 ) != 0 ){
		flg &= (~1064);
		kakin_menu_draw(app, flg);
		ret |= 67108864;
	}
	// Suppressed while kakin_shop_flg is set. A world jump skips drawing but still reports the
	// bit, unless the menu-exec bit is also present.
	if( ( flg & KEY_DIR_18) != 0 && app.kakin_shop_flg == 0){
		if( app.world_jump_flg == 0 ){
			menu_main_draw(app, 0, flg);
		}
		if( ( flg & KEY_DIR_2) == 0 ){
			ret |= KEY_DIR_18;
		}
	}
	if( ( flg & KEY_DIR_2) !=0 ){
		menu_exec(app, 1);
		ret |= KEY_DIR_2;
	}
	
	// Target-picker overlay for using an item or skill. Party stats are drawn first, and the
	// number of passes comes from tairetu_num_get.
	if( ( flg & 268443776 ) !=0 ){
		num_x = tairetu_num_get(app);
		for(i=0;i<num_x;i++){
			party_stat_draw(app,-1,-1,1,0,0,0,0);
		}
		// While use_item_wait_cnt runs, a used-up notice replaces the picker, and it is shown only
		// for the USEDUST and ITEMUSE modes.
		if(app.use_item_wait_cnt != 0){
			back_mesh_draw(app);
			setFont(0,GameLib.MSG_SIZE);
			if(app.item_use_mode == (int)GameLib.systemID.USEDUST || app.item_use_mode == (int)GameLib.systemID.ITEMUSE){
				if(japan) {
					str = string.Format("{0}を使い切りました。", item_nam_tbl[app.use_item_num]);
				}
				else{
					str = string.Format("{0} used up.", e_item_nam_tbl[app.use_item_num]);
				}
				dialog_style_msg_draw(app,str,1);
			}
			setFont(0,GameLib.MSG_SIZE);
		}else{
			if(app.dialogFlg == 0){
				back_mesh_draw(app);
				// Team or plain item use shows a fixed choice window. A plain item whose TKSEI is
				// the field value uses entry 12; all other cases use entry 11.
				if(app.item_use_mode == (int)GameLib.systemID.ITEMUSE_TEAM|| app.item_use_mode == (int)GameLib.systemID.ITEMUSE){
					num_x = app.selUse;
					// The cursor is hidden (-1) when max_use_flg is 2 and choice-range input is
					// on, because focus is then on the Single/Max buttons.
					if((app.max_use_flg == 2) && app.sys_save[GameLib.SYS_DAT_CHOICE_RNAGE] != 0){
						num_x = -1;
					}
					if(japan){
						if(app.item_use_mode == (int)GameLib.systemID.ITEMUSE && item_dat_tbl[app.use_item_num][(int)GameLib.itmdat_pos.TKSEI]==(int)GameLib.SKIL_DAT_SEI_FIELD){
							sel_window_draw(app, 5,220, menu_sel_str_tbl[12], menu_sel_ans_str_tbl[12], 2,num_x,14);
						} else{
							sel_window_draw(app, 5,220, menu_sel_str_tbl[11], menu_sel_ans_str_tbl[11], 2,num_x,14);
						}
					}
					else{
						if(app.item_use_mode == (int)GameLib.systemID.ITEMUSE && item_dat_tbl[app.use_item_num][(int)GameLib.itmdat_pos.TKSEI]==(int)GameLib.SKIL_DAT_SEI_FIELD){
							sel_window_draw(app, 5,220, e_menu_sel_str_tbl[12], e_menu_sel_ans_str_tbl[12], 2,num_x,14);
						} else{
							sel_window_draw(app, 5,220, e_menu_sel_str_tbl[11], e_menu_sel_ans_str_tbl[11], 2,num_x,14);
						}
					}
				}else{
					num_x = app.selUse;
					if((app.max_use_flg == 2) && app.sys_save[GameLib.SYS_DAT_CHOICE_RNAGE] != 0){
						num_x = -1;
					}
					// TKSEI is compared against half of each constant. Items inside the half
					// range, or any of the listed specials, get player_max choices with no
					// disabled slots. All other items disable the slots past the party.
					if(	item_dat_tbl[app.use_item_num][(int)GameLib.itmdat_pos.TKSEI] >= (int)GameLib.SKIL_DAT_SEI_TP_FIELD/2 &&
						item_dat_tbl[app.use_item_num][(int)GameLib.itmdat_pos.TKSEI] <  (int)GameLib.SKIL_DAT_SEI_SPL_ALL_FIELD/2	||
						item_dat_tbl[app.use_item_num][(int)GameLib.itmdat_pos.TKSEI] == (int)GameLib.SKIL_DAT_SEI_SPL_SORCERESS ||
						item_dat_tbl[app.use_item_num][(int)GameLib.itmdat_pos.TKSEI] == (int)GameLib.SKIL_DAT_SEI_SPL_SUPER ||
						item_dat_tbl[app.use_item_num][(int)GameLib.itmdat_pos.TKSEI] == (int)GameLib.SKIL_DAT_SEI_SPL_HERO ||
						item_dat_tbl[app.use_item_num][(int)GameLib.itmdat_pos.TKSEI] == (int)GameLib.SKIL_DAT_SEI_SPL_SOUL_POINT
					){
						if(japan){
							sel_window_draw_sub(app, 5,220, menu_sel_str_tbl[10], menu_sel_ans_str_tbl[10],null , app.player_max, num_x,14,0,(app.sys_save[GameLib.SYS_DAT_CHOICE_RNAGE]!=0) ? 0 : 1 );
						}else{
							sel_window_draw_sub(app, 5,220, e_menu_sel_str_tbl[10], e_menu_sel_ans_str_tbl[10],null , app.player_max, num_x,14,0,(app.sys_save[GameLib.SYS_DAT_CHOICE_RNAGE]!=0) ? 0 : 1 );
						}
					}else{
						// Slots at or past prty_num are marked 1 (disabled). With prty_num 3 the
						// array is {0,0,0,1,1,1}.
						int[] dspend = new int[6];

						for(i=0;i<6;i++){
							if(i < prty_num){
								dspend[i] = 0;
							}else{
								dspend[i] = 1;
							}
						}
						if(japan){
							sel_window_draw_sub(app, 5,220, menu_sel_str_tbl[10], menu_sel_ans_str_tbl[10],dspend , app.player_max, num_x,14,0,(app.sys_save[GameLib.SYS_DAT_CHOICE_RNAGE] != 0) ? 0 : 1 ,0,1);
						}else{
							sel_window_draw_sub(app, 5,220, e_menu_sel_str_tbl[10], e_menu_sel_ans_str_tbl[10],dspend , app.player_max, num_x,14,0,(app.sys_save[GameLib.SYS_DAT_CHOICE_RNAGE] != 0) ? 0 : 1 ,0,1);
						}
					}
				}
				// Single-use and max-use buttons. A button's flags start from USER_KEY_BUTTON_MAX.
				// The selected mode adds 0x4000 and yellow text when choice-range focus is on the
				// buttons, otherwise it adds 0x2000000.
				if(app.max_use_flg != 0){
					if(app.item_use_mode == (int)GameLib.systemID.USEDUST || app.item_use_mode == (int)GameLib.systemID.ITEMUSE ){
						i = USER_KEY_BUTTON_MAX;
						x =100;
						__setColor(app, 0xffffff);
						setShadowColor(app,0);
						if(app.max_use_mode == 0){
							if(app.max_use_flg == 2 && app.sys_save[GameLib.SYS_DAT_CHOICE_RNAGE] != 0){
								i |= 0x4000;
								__setColor(app, 0xffff00);
							}
							else{
								 i |= 0x2000000;
							}
						}
						window_draw(app, 278,432,190,60,i,0,x,100);
						if(japan){
							drawString_sub(app,"単品使用" ,330, 442, 0);
						}else{
							drawString_sub(app, "Single Use" ,330, 442, 0);
						}
						draw_ptn_sub(app, 61,290,438,70,70,0);
						// Registers touch id 20 over exactly the window just drawn. The max-use
						// button below registers id 21.
						sys_key_req( 20,278,432,190,60,1,2);
						i = USER_KEY_BUTTON_MAX;
						x =100;
						__setColor(app, 0xffffff);
						if(app.max_use_mode == 1){
							if(app.max_use_flg == 2 && app.sys_save[GameLib.SYS_DAT_CHOICE_RNAGE] != 0){
								i |= 0x4000;
								__setColor(app, 0xffff00);
							}
							else{
								 i |= 0x2000000;
							}
						}
						window_draw(app, 492,432,190,60,i,0,x,100);
						if(japan){
							drawString_sub(app,"全品使用" , 544, 442, 0);
						}else{
							drawString_sub(app, "Max Use" , 550, 442, 0);
						}
						draw_ptn_sub(app, 70,504,438,70,70,0);
						sys_key_req( 21,492,432,190,60,1,2);
						// For the stat-raising item range and the listed specials, a panel shows
						// the chosen member's current stats. Stat indices 0, 2, 3, 4 and 5 go
						// under the five labels, and the member comes from PLAYER1_PTN + selUse.
						if( 	(item_dat_tbl[app.use_item_num][(int)GameLib.itmdat_pos.TKSEI] >= (int)GameLib.SKIL_DAT_SEI_MAXHP_UP/2 && item_dat_tbl[app.use_item_num][(int)GameLib.itmdat_pos.TKSEI] <= (int)GameLib.SKIL_DAT_SEI_MAXAGL_UP/2) || 
								item_dat_tbl[app.use_item_num][(int)GameLib.itmdat_pos.TKSEI] == (int)GameLib.SKIL_DAT_SEI_SPL_SORCERESS ||
								item_dat_tbl[app.use_item_num][(int)GameLib.itmdat_pos.TKSEI] == (int)GameLib.SKIL_DAT_SEI_SPL_SUPER ||
								item_dat_tbl[app.use_item_num][(int)GameLib.itmdat_pos.TKSEI] == (int)GameLib.SKIL_DAT_SEI_SPL_HERO 
						){
							window_draw(app,192,492,576,124,1,0);
							__setColor(app, 0xffffff);
							if(japan){
								drawString_sub(app,"ＨＰ",432,502,1 );
								drawString_sub(app,"ＳＴＲ",276,538,1 );
								drawString_sub(app,"ＶＩＴ",276,574,1 );
								drawString_sub(app,"ＩＮＴ",578,538,1 );
								drawString_sub(app,"ＳＰＤ",578,574,1 );
							}else{
								drawString_sub(app,"HP",432,502,1 );
								drawString_sub(app,"STR",276,538,1 );
								drawString_sub(app,"VIT",276,574,1 );
								drawString_sub(app,"INT",578,538,1 );
								drawString_sub(app,"SPD",578,574,1 );
							}
		 					__setColor(app, 0xffffff);
							val1 = get_stat(app, app.scr_hensu[(int)GameLib.scrHensu.PLAYER1_PTN+app.selUse],0 ,GameLib.PARA_NOW);
							draw_kazu_img(app,val1,1,556+28,482+28,0,1);
							val1 = get_stat(app, app.scr_hensu[(int)GameLib.scrHensu.PLAYER1_PTN+app.selUse],2 ,GameLib.PARA_NOW);
							draw_kazu_img(app,val1,1,400+28,518+28,0,1);
							val1 = get_stat(app, app.scr_hensu[(int)GameLib.scrHensu.PLAYER1_PTN+app.selUse],3 ,GameLib.PARA_NOW);
							draw_kazu_img(app,val1,1,400+28,554+28,0,1);
							val1 = get_stat(app, app.scr_hensu[(int)GameLib.scrHensu.PLAYER1_PTN+app.selUse],4 ,GameLib.PARA_NOW);
							draw_kazu_img(app,val1,1,702+28,518+28,0,1);
							val1 = get_stat(app, app.scr_hensu[(int)GameLib.scrHensu.PLAYER1_PTN+app.selUse],5 ,GameLib.PARA_NOW);
							draw_kazu_img(app,val1,1,702+28,554+28,0,1);
						}
					}
				}
			}
			// A header window at (294,142) shows the item icon, held count and name, or the skill
			// data when a skill is being used.
			x = 294;
			y=142;
			window_draw(app,x,y,400,72,0x80,0);
			__setColor(app, 0xffffff);
			setShadowColor(app,0);
			if(app.item_use_mode == (int)GameLib.systemID.USEDUST || app.item_use_mode == (int)GameLib.systemID.ITEMUSE){
				draw_ptn_sub2(app, get_item_icon(app.use_item_num),x+8,y+10-8,100,100 , 0, 100, 100, 0, 0, 0, 0, 0, 0);
				// Item ids below 220 keep their count in the ITEM flag region. Ids from 220 upward
				// use the ARMS region at id-220, so 225 reads ARMS+5.
				if(app.use_item_num < 220){
					val1 = app.scr_flg[(int)GameLib.scrFlg.ITEM+(app.use_item_num)];
				}else{
					val1 = app.scr_flg[(int)GameLib.scrFlg.ARMS+(app.use_item_num-220)];
				}
				draw_kazu_img(app,val1,1,x+372,y+70,0,1);
				if(japan){
					drawString_sub(app, item_nam_tbl[app.use_item_num],x+68,y+35,0);
				}else{
					drawString_sub(app, e_item_nam_tbl[app.use_item_num],x+68,y+35,0);
				}
			}else{
				skill_data_draw(app, 294+8, 142, app.show_chr, app.use_item_num, app.itemIdx,100,-1,8,0 );
			}
		}
		ret |= 268443776;
	}
	if(( flg & 2048) !=0 ){
		btl_pha_result_draw(app);
		flg &= (~16384);
		ret |= 2048;
	}
	if(( flg & 4) !=0 ){
		btl_skill_item_menu(app);
		ret |= 4;
	}
	// Like the next two blocks, clears 1032 (1024 and 8) so the message window is not drawn over
	// this screen.
	if( (flg & 262144) != 0 ){
		flg &= (~1032);
		tougijyou_draw(app);
		ret |= 262144;
	}
	if( ( flg & 4194304) != 0 ){
		flg &= (~1032);
		mayose_draw(app);
		ret |= 4194304;
	}
	if((flg & 65536) !=0 ){
		flg &= (~1032);
		name_input_draw(app,0);
		ret |= 65536;
	}
	// Shop screen. The mode-word tables are indexed by shop_mode when building prompts such as
	// "how many to buy".
	if( (flg & 4096) != 0 ){
		string[] shop_modo_str_tbl = {
			"購入","売却",string.Empty,string.Empty ,"交換",string.Empty
		};
		string[] sell_modo_str_tbl = {
			"売却",string.Empty,string.Empty
		};
		string[] e_shop_modo_str_tbl = {
			"Buy","Sell", string.Empty , " , " , " , ", string.Empty
		};
		string[] e_sell_modo_str_tbl = {
			"Sell",string.Empty,string.Empty				
		};
		// Items per page. The default is 8, and it becomes 6 for selling with sell type 0 or for
		// buying with SHOP_SOUBI_FLAG 1. The value 6 also selects the taller row layout in
		// item_list_draw2.
		int modo_max = 8;
		int bg_y;
		int zz = 0;
		int sx8;
		int page_mg_x = 482 - 22;
		int page_mg_y =510-28;
		
		if(app.shop_mode == (int)GameLib.systemID.SHOPUSE){
			if(app.shop_sell_type != 0){
				page_mg_x = 482 -18;
				page_mg_y =510 - 8;
			}else{
				modo_max = 6;
			}
		}else if(app.shop_mode == (int)GameLib.systemID.SHOPBUY && app.scr_hensu[(int)GameLib.scrHensu.SHOP_SOUBI_FLAG] == 1){
			modo_max = 6;
		}
		draw_menu_back(app);
		window_draw(app,0,0,960,640,1,0);
		window_draw(app,2,8,928,92);
		window_draw(app,30,104,872,368,1,0);
		bg_y = 478;
		// Key input, or selling with sell type 0, shows two bottom boxes: balance at x 224 and
		// total at x 488. Tap input shows only the balance box, centred at x 356.
		if(!app.tap_key_select
			|| app.shop_mode == (int)GameLib.systemID.SHOPUSE && app.shop_sell_type == 0
		){
			window_draw(app,224,bg_y,248,50,1,0);
			window_draw(app,488,bg_y,SYS_KEY_BUTTON_ON,50,128,0);
			sx8 = 224;
		}
		else{
			window_draw(app,356,bg_y,248,50,1,0);
			sx8 = 356;
		}
		// Currency icon and balance by mode: pattern 190 with SHOP_TOTAL_PRICE for buy and sell,
		// 191 with SHOP_ARMS_USING_KIRYOKU, 192 with kakin_dat_get.
		if(app.shop_mode == (int)GameLib.systemID.SHOPBUY|| app.shop_mode == (int)GameLib.systemID.SHOPUSE ){
			draw_ptn(app, 190,sx8+16,bg_y+6);
			draw_kazu_img(app,sint_get(app, app.scr_hensu,(int)GameLib.scrHensu.SHOP_TOTAL_PRICE),1,sx8+208,bg_y+2,0,1);
		}else if( app.shop_mode == (int)GameLib.systemID.SHOPARMS ){
			draw_ptn(app, 191,sx8+16,bg_y+6);
			draw_kazu_img(app,sint_get(app, app.scr_hensu,(int)GameLib.scrHensu.SHOP_ARMS_USING_KIRYOKU),1,sx8+208,bg_y+2,0,1);
		}else if( app.shop_mode == (int)GameLib.systemID.SHOPKAKIN){
			draw_ptn(app, 192,sx8+16,bg_y+6);
			draw_kazu_img(app,kakin_dat_get(app),1,sx8+208,bg_y+2,0,1);
		}
		__setColor(app,0xffffff);
		setShadowColor(app,0);
		
		if(app.shop_mode == (int)GameLib.systemID.SHOPUSE && app.shop_sell_type == 0){
			sx8 = 488;
			bg_y = 478;
			__setColor(app, 0xffffff);
			if(japan){
				drawString("合計",sx8+11,bg_y+10);
			}else{
				drawString("Total: ",sx8+11,bg_y+10);
			}
			draw_ptn(app,190,sx8+4,bg_y+6);
			draw_kazu_img(app,app.shop_all_price,1,sx8+220,bg_y+2,0,1);
			// Button brightness starts at 100. Focus uses icade_col_par_get and yellow text, and
			// the button is halved when nothing is priced (100 becomes 50). The key id is given
			// only while no quantity overlay or dialog is open, so the button takes input only
			// then.
			for(i=0;i<1;i++){
				cnt = i;
				if(i == 1 && all_wep_sell_chk(app) != 0){
					cnt = 2;
				}
				col = 100;
				if(app.selOdr != 0 && app.selGrp == i && app.sys_save[GameLib.SYS_DAT_CHOICE_RNAGE]!=0){
					__setColor(app, 0xffff00);
					col = icade_col_par_get();
				}
				if((i == 0 && app.shop_all_price <= 0)||
					(i == 1 && app.mnuMax == 0)){
					col /= 2;
				}
				ptn = 0;
				if(app.shop_sel_flg == 0 && app.dialogFlg == 0){
					ptn = KEY_DIR_10 + i;
				}
				if(japan){
					menu_button_draw(app,8,544,80,80,
						((app.selOdr != 0 && i == app.selGrp) ) ? 1 : 0 ,col,ptn,0,
						sell_modo_str_tbl[cnt],1,0xffffff);
				}else{
					menu_button_draw(app,8,544,80,80,
						((app.selOdr != 0 && i == app.selGrp) ) ? 1 : 0 ,col,ptn,0,
						e_sell_modo_str_tbl[cnt],1,0xffffff);
				}
			}
		}
		else if( ! app.tap_key_select ){
			sx8 = 488;
			bg_y = 478;
			__setColor(app,0xffffff);
			if(japan){
				drawString("合計",sx8+11,bg_y+10);
			}else{
				drawString("Total: ",sx8+11,bg_y+10);
			}
			if(app.shop_mode == (int)GameLib.systemID.SHOPKAKIN ){
				draw_ptn(app,192,sx8+4,bg_y+6);
			}else if(app.shop_mode ==(int)GameLib.systemID.SHOPARMS ){
				draw_ptn(app,191,sx8+4,bg_y+6);
			}else{
				draw_ptn(app,190,sx8+4,bg_y+6);
			}
			draw_kazu_img(app,app.shop_all_price,1,sx8+220,bg_y+2,0,1);
			if(japan){
				if(app.shop_mode == (int)GameLib.systemID.SHOPUSE )
					str = "売却";
				else if(app.shop_mode == (int)GameLib.systemID.SHOPARMS ||
					app.shop_mode ==(int)GameLib.systemID.SHOPKAKIN){
					str = "交換";
				}else{
					str = "購入";
				}
			}else{
				if(app.shop_mode == (int)GameLib.systemID.SHOPUSE )
					str = "Sell";
				else if(app.shop_mode == (int)GameLib.systemID.SHOPARMS ||
					app.shop_mode ==(int)GameLib.systemID.SHOPKAKIN){
					str = "Buy";
				}else{
					str = "Buy";
				}
			}
			col = 100;
			if(app.selOdr != 0 && app.selGrp == 0 && app.sys_save[GameLib.SYS_DAT_CHOICE_RNAGE]!=0){
				__setColor(app, 0xffff00);
				col = icade_col_par_get();							
			}
			if(app.shop_all_price <= 0 ){
				col = 50;
			}
			ptn = 0;
			if(app.shop_sel_flg == 0 && app.dialogFlg == 0){
				ptn = KEY_DIR_12;
			}
			menu_button_draw(app,8,544,80,80,
				((app.selOdr != 0 &&  app.selGrp == 0) ) ? 1 :0 ,col,ptn,0,
				str,1,0xffffff);
		}
		// Page count rounds up: mnuMax 13 with 6 per page gives (13+5)/6 = 3. While a flick jump
		// is pending (index 0 or more) the indicator shows the target page. Otherwise it shows the
		// current page plus the scroll offset.
		cnt = (app.mnuMax+(modo_max-1))/modo_max;
		if(app.menu_flick_jump_idx >=0){
			page_window_draw(app,480, 442, page_mg_x,page_mg_y,cnt, (app.menu_flick_jump_idx/modo_max) , 0 , 960);
		}else{
			page_window_draw(app,480, 442, page_mg_x,page_mg_y,cnt, (app.menu_idx_start/modo_max) , app.menu_pos_add_x , 960);
		}
		// The full-screen drag area is registered only when the list has entries.
		if(app.mnuMax > 0){
			drag_area_set(0, -screen_ofx , -screen_ofy, screen_width , screen_height , 0 , 0 , 0, 0, 0, 0, 0, 0);
		}
		// Passes 2 as the list state while a quantity overlay or order focus is active, otherwise
		// 0.
		i=0;
		if(app.shop_sel_flg != 0 || app.selOdr != 0){
			i = 2;
		}
		if(modo_max == 6){
			item_list_draw2(app,60,114,408,104,432,110
				,app.shop_item_list, app.menu_one_page_data ,app.menu_idx_start,modo_max,app.mnuMax,2,app.menu_csr,i,6, 0,
				(app.shop_sel_flg >= 11 ? -1:14));
		}else{
			item_list_draw2(app,67,116,406,72,420,80
				,app.shop_item_list, app.menu_one_page_data ,app.menu_idx_start,modo_max,app.mnuMax,2,app.menu_csr,i,6, 0,
				(app.shop_sel_flg >= 11 ? -1:14));
		}
		// Page arrows appear only when there is more than one page and no overlay is open.
		if(app.mnuMax > modo_max && app.shop_sel_flg == 0){
			menu_allow_draw(app,2,920,270);
		}
		// Text under the list is drawn only once list scrolling has stopped.
		if(app.mnuMax > 0 && app.menu_pos_spd_x == 0){
			// In that shop, once the held count reaches the per-item limit in column 4, a red
			// warning replaces the description. The second line appears only when item_price_tbl
			// for the item is 0 or more.
			if(app.shop_mode == (int)GameLib.systemID.SHOPKAKIN && get_have_item_num(app, app.shop_item_list[app.menu_csr],0) >= kakin_item_para[app.menu_csr,4]){
				__setColor(app,0xff0000);
				if(japan){
					if(app.shop_item_list[app.menu_csr] < GameLib.CHRLIMITFULY){
						drawString_sub(app,"所持限界数を超えるため購入する事が出来ません。",480,296,1);
						if(item_price_tbl[app.shop_item_list[app.menu_csr]] >= 0){
							drawString_sub(app,"再度購入するには一定個数を売却または消費する必要があります。",480,58,1);
						}
					}
				} else {
					if(app.shop_item_list[app.menu_csr] < GameLib.CHRLIMITFULY){
						drawString_sub(app,"Current inventory has exceeded limits for a transaction.",480,296,1);
						if(item_price_tbl[app.shop_item_list[app.menu_csr]] >= 0){
							drawString_sub(app,"To make this purchase existing inventory must be sold or used.",480,58,1);
						}
					}
				}
			}else{
				__setColor(app, 0xffffff);
				if(app.shop_item_list[app.menu_csr] < GameLib.CHRLIMITFULY && app.menu_pos_spd_x == 0){

					// Description rows are addressed as (id << 1) + i, so item 7 starts at entry
					// 14. Each row is 24 pixels below the previous one.
					for(i=0;i<GameLib.ITEM_SETUMEI_LEN;i++){
						if(japan){
							drawString_sub(app,get_quest_setumei_chg(app, item_setumei_tbl[(app.shop_item_list[app.menu_csr]<<1)+i]),480,296+i*24,1);
						}else{
							drawString_sub(app,get_quest_setumei_chg(app, e_item_setumei_tbl[(app.shop_item_list[app.menu_csr]<<1)+i]),480,296+i*24,1);
						}
					}
				}
			}
		}
		// A nonzero shop_sel_flg below MAIN_MODE_CNT_MAX draws a selection overlay. Larger values
		// show a completion message.
		if(app.shop_sel_flg != 0){
			if(app.shop_sel_flg < GameLib.MAIN_MODE_CNT_MAX){
				// Sell confirmation for sell type 0. Yes/no buttons use key ids KEY_DIR_20+i,
				// selAsk marks the highlighted one, and the sale total appears below.
				if(app.shop_mode == (int)GameLib.systemID.SHOPUSE && app.shop_sell_type == 0){
					back_mesh_draw(app);
					window_draw(app,0,220,960,216,1,0);
					if(japan){
						__setColor(app, 0xffffff);
						drawString_sub(app,"売却しますか？",480,242,1);
					}
					else{
						__setColor(app, 0xffffff);
						drawString_sub(app,"Sell the above?",480,242,1);
					}
					for(i=0;i<2;i++){
						if(japan){
							menu_button_draw(app,265+258*i,328,0,0,
								(i == app.selAsk) ? 1 :0,100,KEY_DIR_20+i,0,
								menu_sel_ans_str_tbl[4+1][i],0,0xffffff);
						}else{
							menu_button_draw(app,265+258*i,328,0,0,
								(i == app.selAsk) ? 1 :0,100,KEY_DIR_20+i,0,
								e_menu_sel_ans_str_tbl[4+1][i],0,0xffffff);
						}
					}
					sx8 = 363;
					bg_y = 407;
					window_draw(app,sx8,bg_y,SYS_KEY_BUTTON_ON,50,128,0);
					draw_ptn(app, 190,sx8+4,bg_y+6);
					__setColor(app, 0xffffff);
					if(japan){
						drawString("合計",sx8+11,bg_y+11);
					}
					else{
							drawString("Total: ",sx8+11,bg_y+11);
					}
					draw_kazu_img(app,app.shop_all_price,1,sx8+220,bg_y+2,0,1);
				}else{
					// Tap input. The quantity overlay repeats the balance and the running total.
					// While drag button 2 is active the total is hidden, except in the final
					// confirmation (11 and up).
					if(app.tap_key_select){
						if(app.shop_sel_flg < 11){
							back_mesh_draw(app);
						}
						window_draw(app,0,172,960,300,1,0);
						sx8 = 356;
						bg_y = 476;
						window_draw(app,sx8,bg_y,248,50,1,0);
						if(app.shop_mode == (int)GameLib.systemID.SHOPBUY || app.shop_mode == (int)GameLib.systemID.SHOPUSE ){
							draw_ptn(app, 190,sx8+14,bg_y+6);
							draw_kazu_img(app,sint_get(app, app.scr_hensu,(int)GameLib.scrHensu.SHOP_TOTAL_PRICE),1,sx8+208,bg_y+2,0,1);
						}else if( app.shop_mode == (int)GameLib.systemID.SHOPARMS ){
							draw_ptn(app, 191,sx8+14,bg_y+6);
							draw_kazu_img(app,sint_get(app, app.scr_hensu,(int)GameLib.scrHensu.SHOP_ARMS_USING_KIRYOKU),1,sx8+208,bg_y+2,0,1);
						}else if( app.shop_mode == (int)GameLib.systemID.SHOPKAKIN){
							draw_ptn(app, 192,sx8+14,bg_y+6);
							draw_kazu_img(app,kakin_dat_get(app),1,sx8+208,bg_y+2,0,1);
						}
						sx8 = 696;
						bg_y = 476-162;
						window_draw(app,sx8,bg_y,SYS_KEY_BUTTON_ON,50,128,0);
						__setColor(app,0xffffff);
						if(japan){
							drawString("合計",sx8+11,bg_y+10);
						}else{
							drawString("Total: ",sx8+11,bg_y+10);
						}
						if(app.shop_mode == (int)GameLib.systemID.SHOPKAKIN ){
							draw_ptn(app,192,sx8+14,bg_y+6);
						}else if(app.shop_mode ==(int)GameLib.systemID.SHOPARMS ){
							draw_ptn(app,191,sx8+14,bg_y+6);
						}else{
							draw_ptn(app,190,sx8+14,bg_y+6);
						}
						if(app.shop_sel_flg >= 11 || drag_button_stat_chk(2) == 0){
							draw_kazu_img(app,app.shop_all_price,1,sx8+220,bg_y+2,0,1);
						}
					}
					if(app.shop_sel_flg < GameLib.MAIN_MODE_CNT_MAX){
						// num_x is the quantity step and num_y is the holding cap, 1 and 99 by
						// default. In that shop both come from kakin_item_para: step 5 with column
						// 4 equal to 10 gives a cap of 5+10-1 = 14. Buying a have_item_list entry
						// of 150 or more caps at 1.
						num_x = 1;
						num_y = 99;
						if(app.shop_mode == (int)GameLib.systemID.SHOPKAKIN ){
							num_x = kakin_item_para[app.menu_csr,3];
							num_y = num_x + kakin_item_para[app.menu_csr,4]-1;
						}else if( app.shop_mode == (int)GameLib.systemID.SHOPBUY && app.have_item_list[app.menu_csr] >= 150 ){
							num_y = 1;
						}
						// idx becomes 1 when one more step is affordable and still fits the cap.
						// When buying, status bit 0 switches between the weapon count with its own
						// cap and the ITEMHAVEMAX cap.
						idx=0;
						if(app.shop_mode == (int)GameLib.systemID.SHOPBUY){
							if(sint_cmp(app, app.scr_hensu,(int)GameLib.scrHensu.SHOP_TOTAL_PRICE, app.shop_all_price+ app.shop_price_list[app.menu_csr]*num_x) >= 0){
								if((( (item_dat_tbl[app.shop_item_list[app.menu_csr]][(int)GameLib.itmdat_pos.STATUS])&0x1)==0 && get_have_item_num(app, app.shop_item_list[app.menu_csr],0)+(app.shop_buy_num_list[app.menu_csr]+num_x) <= GameLib.ITEMHAVEMAX) ||
									(((item_dat_tbl[app.shop_item_list[app.menu_csr]][(int)GameLib.itmdat_pos.STATUS])&0x1)!=0 &&	 get_have_wep_num(app) +(app.shop_buy_num_list[app.menu_csr]+num_x) <= get_now_wep_have_max(app))
								){
									idx=1;
								}
							}
						}else if(app.shop_mode == (int)GameLib.systemID.SHOPUSE){
							if(get_have_item_num(app, app.shop_item_list[app.menu_csr] ,1)-(app.shop_buy_num_list[app.menu_csr]+num_x) >= 0){
								idx=1;
							}
						}else if( app.shop_mode ==(int) GameLib.systemID.SHOPARMS ){
							if(sint_get(app, app.scr_hensu, (int)GameLib.scrHensu.SHOP_ARMS_USING_KIRYOKU)>=app.shop_all_price + app.shop_price_list[app.menu_csr]*num_x &&
							get_have_item_num(app, app.shop_item_list[app.menu_csr],0)+(app.shop_buy_num_list[app.menu_csr]+num_x) <= GameLib.ITEMHAVEMAX ){
								idx=1;
							}
						}else if(app.shop_mode == (int)GameLib.systemID.SHOPKAKIN){
							if(kakin_dat_get(app) >= app.shop_all_price + app.shop_price_list[app.menu_csr] && get_have_item_num(app, app.shop_item_list[app.menu_csr],0)+(app.shop_buy_num_list[app.menu_csr]+num_x) <= num_y){
								if(app.scr_hensu[(int)GameLib.scrHensu.KAKIN_TOTAL_BUY_NUM]!=0 ||
								app.menu_csr < kakin_item_para.GetLength(0) ){
									idx=1;
								}
							}
						}
						// zz stays 0, and the prompt asks how many, unless another step no longer
						// fits and the basket holds at most one step. In that case the prompt asks
						// to confirm a single step.
						if(idx == 0){
							zz = num_x;
						}
						if(app.shop_buy_num_list[app.menu_csr] > num_x){
							zz = 0;
						}
						if(app.tap_key_select){
							// The drum-roll quantity picker uses drag area 2 and scrolls
							// itemIdxSta through ref.
							dram_area_set(2, 326 ,237, 213,189,326+(400-326),237+(332-237));
							dram_roll_item_draw(app,2,326,228, ref app.itemIdxSta,1,4);
							__setColor(app, 0xffffff);
							if(zz == 0){
								if(japan){
									if(app.shop_mode == (int)GameLib.systemID.SHOPKAKIN){
										str =  "いくつ交換しますか？";
									}else{
										str =  string.Format("いくつ{0}しますか？",shop_modo_str_tbl[app.shop_mode]);
									}
								}else{
									if(app.shop_mode == (int)GameLib.systemID.SHOPKAKIN){
										str =  "How many?";
									}else{
										str = string.Format("How many {0}?",e_shop_modo_str_tbl[app.shop_mode]);
									}
								}
							} else if(num_x == 1){
								if(japan){
									if(app.shop_mode == (int)GameLib.systemID.SHOPKAKIN){
										str =  "１つ購入しますか？";
									}else{
										str = string.Format("１つ{0}しますか？",shop_modo_str_tbl[app.shop_mode]);
									}
								}else{
									if(app.shop_mode == (int)GameLib.systemID.SHOPKAKIN){
										str =  "Buy 1?";
									}else{
										str = string.Format("{0} 1?",e_shop_modo_str_tbl[app.shop_mode]);
									}
								}
							} else {
								if(japan){
									if(app.shop_mode == (int)GameLib.systemID.SHOPKAKIN){
										str = string.Format("{0}個購入しますか？", get_str_large_num(app, num_x,1));
									}else{
										str = string.Format("１つ{0}しますか？",shop_modo_str_tbl[app.shop_mode]);
									}
								}else{
									if(app.shop_mode == (int)GameLib.systemID.SHOPKAKIN){
										str = string.Format("Buy {0} ?" , get_str_large_num(app, num_x,1));
									}else{
										str = string.Format("{0} 1?",e_shop_modo_str_tbl[app.shop_mode]);
									}
								}
							}
							drawString_sub(app,str,480,326-138,1);
							col = 100;
							if(app.selMnu == 0 && app.sys_save[GameLib.SYS_DAT_CHOICE_RNAGE]!=0){
								col = icade_col_par_get();
							}
							if(japan){
								menu_button_draw(app,144+74,216+98,192,60,(app.selMnu != 0) ? 0: 1,col,KEY_DIR_20,0,
									"キャンセル",0,0xffffff);
							}else{
								menu_button_draw(app,144+74,216+98,192,60,(app.selMnu != 0) ? 0: 1,col,KEY_DIR_20,0,
									"Cancel",0,0xffffff);
							}
							// Item header: icon, name (with the pack size appended in that shop
							// when it is above 1), held and stored counts, price and currency
							// icon.
							x = 265;
							y = 84;
							idx = app.shop_item_list[app.menu_csr];
							window_draw(app,x-10,y,450,82,1,0);
							draw_ptn_sub2(app, get_item_icon(idx),x+10,y+17-4 ,100,100 , 0, 100, 100, 0, 0, 0, 0, 0, 0);
							
							__setColor(app, 0xffffff);
							if(japan){
								if(app.shop_mode == (int)GameLib.systemID.SHOPKAKIN && kakin_item_para[app.menu_csr,3]>1){
									drawString( (app.menu_one_page_data[app.menu_csr]+"×"+kakin_item_para[app.menu_csr,3]),x+60,y+9-4);
								}else{
									drawString( app.menu_one_page_data[app.menu_csr],x+60,y+9-4);
								}
							}else{
								if(app.shop_mode == (int)GameLib.systemID.SHOPKAKIN && kakin_item_para[app.menu_csr,3]>1){
									drawString( (app.menu_one_page_data[app.menu_csr]+" x"+kakin_item_para[app.menu_csr,3]),x+60,y+9-4);
								}else{
									drawString( app.menu_one_page_data[app.menu_csr],x+60,y+9-4);
								}
							}
							// Status bits 0x3 show held/stored counts, and bit 0 selects the
							// weapon counters. Other items show the held count, plus the stored
							// count when bits 0x104 are set.
							if(((item_dat_tbl[idx][(int)GameLib.itmdat_pos.STATUS])&0x3)!=0){
								if(((item_dat_tbl[idx][(int)GameLib.itmdat_pos.STATUS])&0x1)!=0){
									hoji = get_have_wep_num(app, idx,0);
									hozon = get_have_wep_num(app, idx,1);
								}else{
									hoji = get_have_item_num(app, idx,0);
									hozon = get_have_item_num(app, idx,1);
								}
								// Numbers are right-aligned at x+272. The slash sits three
								// half-width glyphs further left: font_size 24 puts it at
								// x+272-36-4 = x+232.
								draw_kazu_str_sub(app,hoji,1, x+272,y+60-4,0,8, font_size/2);
								drawString_sub(app,"/",x+272-font_size/2*3-4,y+60-4,8);
								draw_kazu_str_sub(app,hozon,1, x+272-font_size/2*4-8 ,y+60-4,0,8, font_size/2);
								if(japan){
									drawString_sub(app,"所持数",x+84,y+60-4,8);
								}else {
									drawString_sub(app,"Stock: ",x+84,y+60-4,8);
								}
							}else{
								draw_kazu_str_sub(app, get_have_item_num(app, idx,0),1 , x+272,y+60-4 ,0,8, font_size/2);
								if(((item_dat_tbl[idx][(int)GameLib.itmdat_pos.STATUS])&0x104)!=0 ){
									drawString_sub(app,"/",x+272-font_size/2*3-4,y+60-4,8);
									draw_kazu_str_sub(app, get_have_item_num(app, idx,1),1 , x+272-font_size/2*4-8 ,y+60-4,0,8, font_size/2);
								}
								if(japan){
									drawString_sub(app,"所持数",x+84,y+60-4,8);
								}else{
									drawString_sub(app,"Stock: ",x+84,y+60-4,8);
								}
							}
							// The currency icon for modes 190 and 191 moves left 10 pixels per
							// price digit: 3 digits place it at x+397-22-30.
							if(app.shop_mode == (int)GameLib.systemID.SHOPKAKIN){
								draw_kazu_str_sub(app, app.shop_price_list[app.menu_csr],1 , x+367+2,y+26-8 ,0,8, font_size/2);
							}else{
								draw_kazu_str_sub(app, app.shop_price_list[app.menu_csr],1 , x+397+8,y+26-8 ,0,8, font_size/2);
							}
							if(app.shop_mode == (int)GameLib.systemID.SHOPKAKIN){
								draw_ptn(app, 192,x+367-10,y+26-16);
							}else if(app.shop_mode ==(int)GameLib.systemID.SHOPARMS ){
								draw_ptn(app, 191,x+397-22-kazu_keta_get(app, app.shop_price_list[app.menu_csr])*10,y+26-16);
							}else{
								draw_ptn(app, 190,x+397-22-kazu_keta_get(app, app.shop_price_list[app.menu_csr])*10,y+26-16);
							}
						}
							
						// Final confirmation window by mode: table 5 for sell, 6 for arms, 45+18
						// for that shop, 3 for buy.
						if(app.shop_sel_flg >= 11 ){
							int ed = 0;
							int ev = 220;
							back_mesh_draw(app);
							if(app.shop_mode == (int)GameLib.systemID.SHOPUSE ){
								if(japan){
									sel_window_draw(app, 5,ev, menu_sel_str_tbl[5], menu_sel_ans_str_tbl[5], 2,
										app.selAsk,32);
								} else {
									sel_window_draw(app, 5,ev, e_menu_sel_str_tbl[5], e_menu_sel_ans_str_tbl[5], 2,
										app.selAsk,32);
								}
							}else if(app.shop_mode == (int)GameLib.systemID.SHOPARMS ){
								if(japan){
									sel_window_draw(app, 5,ev, menu_sel_str_tbl[6], menu_sel_ans_str_tbl[6], 2,
										app.selAsk,32);
								} else {
									sel_window_draw(app, 5,ev, e_menu_sel_str_tbl[6], e_menu_sel_ans_str_tbl[6], 2,
										app.selAsk,32);
								}
							}else if(app.shop_mode == (int)GameLib.systemID.SHOPKAKIN){
								// Key input lists basket entries with a positive count, three per
								// row. The header grows 12 pixels up and down for each extra row:
								// 7 entries give idx 1+6/3 = 3 and ed 24, so the window sits at y
								// 176 with height 126. With no entries, (0-1)/3 truncates to 0 and
								// the header keeps its base size.
								if(!app.tap_key_select){
									idx=1;
									num_x = 0;
									for(i=0;i<app.mnuMax;i++){
										if(app.shop_buy_num_list[i] > 0){
											num_x++;
										}
									}
									idx+= (num_x-1)/3;
									ed = (idx-1)*12;
									window_draw(app ,0,200-ed,959,78+ed*2,SYS_KEY_BUTTON_OFF,0);
									ev = 279;
									window_draw(app,0,ev,959,216,1,0);
									__setColor(app, 0xffffff);
									if(japan){
										drawString_sub(app,"『交換商品』",480,200-ed+8,1);
									}else{
										drawString_sub(app,"【Exchange Items】",480,200-ed+8,1);
									}
									setFont(0,GameLib.MSG_SIZE);
									num_x = 0;
									for(i=0;i<app.mnuMax;i++){
										if(app.shop_buy_num_list[i] > 0){
											if(japan){
												if(kakin_item_para [i ,3] != 1){
												drawString_sub(app,(item_nam_tbl[app.shop_item_list[i]]+"×"+
													get_str_large_num(app, kakin_item_para[i,3],1)+" x"+app.shop_buy_num_list[i]),
													0 + 16+num_x%3*270,244-ed+(num_x/3)*12,0);
												}else{
													drawString_sub(app,item_nam_tbl[app.shop_item_list[i]]+" x"+app.shop_buy_num_list[i],
													0 + 16+num_x%3*270,244-ed+(num_x/3)*12,0);
												}
												draw_ptn_sub2(app, item_icon_ptn_get(app, app.shop_item_list[i]),0 + 16 +num_x%3*270-13,244-ed+(num_x/3)*12+1 ,50,50 , 0, 100, 100, 0, 0, 0, 0, 0, 0);
											}else{
												if(kakin_item_para [i ,3] != 1){
													drawString_sub(app,(e_item_nam_tbl[app.shop_item_list[i]]+" x"+
														get_str_large_num(app, kakin_item_para[i,3],1)+" x"+app.shop_buy_num_list[i]),
														104 +num_x%3*270,244-ed+(num_x/3)*12,0);
												}else{
													drawString_sub(app,e_item_nam_tbl[app.shop_item_list[i]]+" x"+app.shop_buy_num_list[i],
														104 +num_x%3*270,244-ed+(num_x/3)*12,0);
												}
												draw_ptn_sub2(app, item_icon_ptn_get(app, app.shop_item_list[i]),104 +num_x%3*270-13,244-ed+(num_x/3)*12+1 ,50,50 , 0, 100, 100, 0, 0, 0, 0, 0, 0);
											}
											num_x++;
										}
									}
									setFont(0,GameLib.MSG_SIZE+8);
									if(japan){
										sel_window_draw_sub(app, 5,ev, menu_sel_str_tbl[45+18], menu_sel_ans_str_tbl[45+18], null,2,
											app.selAsk,32,0,0,0,0,1);
									}else{
										sel_window_draw_sub(app, 5,ev, e_menu_sel_str_tbl[45+18], e_menu_sel_ans_str_tbl[45+18], null,2,
											app.selAsk,32,0,0,0,0,1);
									}
								}else{
									if(japan){
										sel_window_draw(app, 5,ev, menu_sel_str_tbl[45+18], menu_sel_ans_str_tbl[45+18], 2
										,app.selAsk,32);
									} else {
										sel_window_draw(app, 5,ev, e_menu_sel_str_tbl[45+18], e_menu_sel_ans_str_tbl[45+18], 2
										,app.selAsk,32);
									}
								}
							}else{
								if(japan){
									sel_window_draw(app, 5,ev, menu_sel_str_tbl[3], menu_sel_ans_str_tbl[3], 2,
										app.selAsk,32);
								} else {
									sel_window_draw(app, 5,ev, e_menu_sel_str_tbl[3], e_menu_sel_ans_str_tbl[3], 2,
										app.selAsk,32);
								}
							}
							// The grand total is placed 187 pixels below the confirmation window's
							// top.
							window_draw(app,363,ev+62+125,SYS_KEY_BUTTON_ON,50,128,0);
							__setColor(app,0xffffff);
							if(japan){
								drawString("合計",(363-8)+56,ev+62+125+11);
							}else{
								drawString("Total: ",(363-8)+56,ev+62+125+11);
							}
							if(app.shop_mode == (int)GameLib.systemID.SHOPKAKIN ){
								draw_ptn(app, 192,363+10+8,ev+62+125+6);
							}else if(app.shop_mode ==(int)GameLib.systemID.SHOPARMS ){
								draw_ptn(app, 191,363+10+8,ev+62+125+6);
							}else{
								draw_ptn(app, 190, 363+10+8,ev+62+125+6);
							}
							draw_kazu_img(app,app.shop_all_price,1,583,ev+62+125+2,0,1);
						}
					}
				}
			}else{
				// Completion messages. SHOP_SELL_DATA_LOAD shows the purchase text. The buy and
				// kakin finish codes show the exchange text, or a two-line problem notice when
				// shop_cheat_flag is set. SHOP_SELL_FINISH shows the sale text. Any other code
				// leaves msg empty.
				string msg = string.Empty;
				string msg2 = string.Empty;

				back_mesh_draw(app);
				if(app.shop_sel_flg == GameLib.SHOP_SELL_DATA_LOAD ){
					if(japan){
						msg = "購入しました。";
					} else {
						msg = "Made the purchase!";
					}
				}else if(app.shop_sel_flg == GameLib.SHOP_BUY_FINISH || app.shop_sel_flg == GameLib.SHOP_KAKIN_FINISH ){
					if(app.shop_cheat_flag){
						if(japan){
							msg = "交換処理中に問題が発生しました。";
							msg2 = "再度、商品の選択をお願い致します。";
						} else {
							msg = "A problem occurred during the exchange.";
							msg2 = "Please select the item again.";
						}
					} else {
						if(japan){
							msg = "交換しました。";
						} else {
							msg = "Made the exchange!";
						}
					}
				}else if(app.shop_sel_flg == GameLib.SHOP_SELL_FINISH){
					if(japan){
						msg = "売却しました。";
					} else {
						msg = "Made the sale!";
					}
				}
				if(app.shop_cheat_flag){
					dialog_style_msg_draw2(app,msg,msg2,KEY_DIR_20);
				} else {
					dialog_style_msg_draw(app,msg,KEY_DIR_20);
				}
			}
		}
		// The party strip and equipment comparison are drawn unless that shop is in tap mode with
		// an overlay open.
		if(app.shop_sel_flg == 0 || app.shop_mode != (int)GameLib.systemID.SHOPKAKIN || !app.tap_key_select){
			// Shifts the strip left 128 pixels per extra party member: prty_num 2 gives 228, and
			// member 4 then lands at 228+258+125 = 611.
			sx8 = 356- (prty_num-1)*128;
			ply_stat_one_draw_sub(app, 7);
			// Compared only for ids below 220 whose status has any of bits 0x107, and only after
			// scrolling has stopped.
			if(app.mnuMax > 0  && app.shop_item_list[app.menu_csr] < 220){
				if(app.menu_pos_spd_x == 0 && (item_dat_tbl[app.shop_item_list[app.menu_csr]][(int)GameLib.itmdat_pos.STATUS] & 0x107)!= 0){
					sy = 536;
					num_y = 125;
					for(i=0;i<6;i++){
						// A negative PLAYER1_PTN entry is an empty slot and is skipped.
						if(app.scr_hensu[(int)GameLib.scrHensu.PLAYER1_PTN + i] >= 0){
							// Comparison mode: 2 for ids 190 and up, 1 for ids 140 and up, 180
							// plus the owned-list entry in owned-item contexts, otherwise 0.
							if(app.shop_item_list[app.menu_csr] >= 190){
								zz = 2;
							}
							else if(app.shop_item_list[app.menu_csr] >= 140){
								zz = 1;
							}
							else if((app.shop_mode == (int)GameLib.systemID.SHOPUSE && app.shop_sell_type == 0) ||
							(app.shop_mode == (int)GameLib.systemID.SHOPBUY && app.have_item_list[app.menu_csr] >= 150 )){
								zz = 180+app.have_item_list[app.menu_csr];
							}
							else{
								zz =0;
							}
							soubi_para_draw(app, app.scr_hensu[(int)GameLib.scrHensu.PLAYER1_PTN+i],
								app.shop_item_list[app.menu_csr],sx8+258*(i%3)+num_y*(i/3),sy,zz);
						}
					}
				}
			}
		}
		// The point-shop button is highlighted when order focus is on its group: group 1 with key
		// input, group 0 with tap input.
		if (app.shop_mode == (int)GameLib.systemID.SHOPKAKIN &&
			(
			(app.selOdr != 0 && app.selGrp == 1 && !app.tap_key_select) ||
			(app.selOdr != 0 && app.selGrp == 0 && app.tap_key_select)))
		{
			drawButtonKakinPointShop(app,true ,1);
		}else{
			drawButtonKakinPointShop(app,false ,1);
		}
		if(isKakinShop(app))
		{
			drawKakinShopBack(app, 1);
		}
		ret |= 4096;
	}
	// Portraits are drawn from slot 2 down to slot 0, so slot 0 ends on top. Slot 2 moves right by
	// screen_ofx and slot 1 moves left by it and is mirrored. The mirror flag is cleared after
	// each draw. The active speaker is drawn at 100 and the others at 50. Images at
	// SYS_KEY_BUTTON_2D or above use pattern 4 with no offset.
	if( (flg & SYS_KEY_BUTTON_OFF) !=0){
		int xx,yy;
		int off;
		for(i=2;i>=0;i--){
			if(app.bupNum[i] !=0){
				idx =0;
				xx= app.bupPosX[i];
				yy= app.bupPosY[i];
				if(app.bupImg[i] >= SYS_KEY_BUTTON_2D){
					_drawImageNum(app, 4,xx,yy);
				}else{
					if(i == 2){
						xx +=screen_ofx;
					}else if(i == 1){
						xx -=screen_ofx;
					}
					if(i == 1){
						shared_data.sprite_hanten_flg = 1;
					}
					if(app.bup_active_pos == i){
						off = 100;
					}else{
						off = 50;
					}
					msg_bup_draw(app, xx,yy,app.bupChr[i],app.bupNum[i]+idx,app.face_type[i],app.mouth_type[i],app.tere_type[i],
						app.bupCnt[i],off);
					shared_data.sprite_hanten_flg = 0;
				}
			}
		}
	}
	
	// Skipped while quest data is shown. In text-box mode the fixed 800x192 window is left out
	// when scr_msg_wait is 2. Otherwise the standard window sits at 480 plus the vertical screen
	// offset.
	if( (flg & 8)!=0 || app.scr_msg_win_put_flg != 0){
		if(app.mes_quest_data_draw == 0){
			if(app.scr_tbox_msg_flg != 0){
				if(app.scr_msg_wait != 2){
					window_draw(app,80,235,800,192,1,0);
				}
			}else{
				msg_window_draw(app, 0, 480+screen_ofy, 0);
			}
		}
		ret |= 8;
	}
	// After script text is drawn, cptDrw bits are OR'd into flg, so they can enable the later
	// name, prompt and other checks in this call.
	if((flg & SYS_KEY_BUTTON_MOVE_END) !=0){
		scr_msg_draw(app);
		flg |= app.cptDrw;
		ret |= SYS_KEY_BUTTON_MOVE_END;
	}
	if((flg & SYS_KEY_BUTTON_MOVE_END) !=0){
		scr_name_draw(app);
		ret |= SYS_KEY_BUTTON_MOVE_END;
	}
	// Four lines of any_str are drawn, fontHeight apart from y 186. The prompt icon bobs through
	// offsets 0..4, changing every 4 sysTim ticks, and is hidden during an effect unless bit 0x80
	// is set.
	if((flg & 32768) !=0){
		for(i=0;i<4;i++){
			_code_drawString(app, app.any_str[i] ,0, 0xffff ,USER_KEY_BUTTON_MAX,186+i*app.fontHeight,0,0xffff,0);
		}
		if(app.efe_draw_flg == 0 || (app.efe_draw_flg & 0x80) != 0){
			draw_ptn(app, 177,904,480+screen_ofy+110+app.sysTim/4%5+6);
		}
		ret |= 32768 ;
	}
	// Counts down once per call and stops at zero.
	if(app.mini_map_wait >0){
		app.mini_map_wait--;
	}
	ret |= app.clrDrw;
	app.clrDrw = 0;
	return	ret;
}
}

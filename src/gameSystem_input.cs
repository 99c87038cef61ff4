/*
 * Turns each frame's stick and button state into the bitmasks held in gameLibWork (joy, joyAdd,
 * joyTrg, joyAddTrg, joyNowTrg), and drives a cursor over a grid of registered on-screen buttons.
 * icade_key_ctrl first runs check_dim_key_get, which sorts the active rows of sys_button_key into
 * check_key_dim_tbl in reading order. It then runs dim_key_move_ctrl, which reads input, moves the
 * cursor across that grid and presses the button under it through sys_key_chk. Per-frame requests
 * come in through sys_key_req_num_tag as dim_key_flg and tag_typ_flg, and dim_key_move_ctrl clears
 * both at its end, so they must be set again before every call. Physical buttons map to joystick
 * bits through save slots sys_save[102..108], which icade_joy_data_work_set turns into table rows
 * and step flags.
 */
using UnityEngine;




public partial class gameSystem {
	/// <summary>
	/// Reads the analog stick into an eight-way direction mask and merges the mapped buttons into
	/// gameLibWork's held and trigger masks. It also handles the cursor's select, release and
	/// auto-repeat, reading the grid that check_dim_key_get built earlier in icade_key_ctrl.
	/// </summary>
	private void dim_key_move_ctrl() {
		long trgStat;
		long tag_key;
		long curStat;
		
		GameLib tmpWork=gameLibWork;
		
		if(menu_ok_wait>0) menu_ok_wait--;
		if(sys_key_clr_time>0) sys_key_clr_time--;
		l_code_escape_on=false;
		bool l_code_menu_on=false;
		code_escape_on=false;
		code_menu_on=false;
		
		int change_btn=0;
		int change_view=0;
		
		real_ana_key_old=real_ana_key;
		real_ana_key=0;
		int old_dim_key_flg=dim_key_flg;
		
		
		trb_button_ret=0;
		map_trb_button_ret=0;
		
		icade_opt_chg_btn=-1;
		icade_page_over=0;
		
		icade_joy_mem=0;
		
		int touchFlg=0;
		
		// While kakin_save_flg is set the stick is skipped, but buttons 0-3 are still read below
		// because ana_key stays 0.
		if(tmpWork.kakin_save_flg!=0) {
			touchFlg=1;
		}
		
		int ana_key=0;
			
		float xInput=0;
		float yInput=0;
		int xInt=0,yInt=0,addXInt=0,addYInt=0;
		{
			
			if(touchFlg==0&&xInput==0&&yInput==0) {
				xInput=get_ana_key_x()*1000;
				yInput=get_ana_key_y()*1000;
				if(not_game_pad_time>0) {
					xInput=0;
					yInput=0;
				}
				
				addXInt=xInt=(int)xInput;
				addYInt=yInt=(int)yInput;
				
				if(addXInt<0) addXInt*=-1;
				if(addYInt<0) addYInt*=-1;
				
				// Dead zone: when both axes are under 100 in magnitude after scaling by 1000, no
				// stick direction is produced.
				if(addXInt<100&&addYInt<100) {
					xInput=yInput=0;
				}
			}
			if(xInput!=0||yInput!=0) {
				if(addXInt>=100||addYInt>=100) {
					int deg;
					ana_key=1;
					// (xInt+1000)/10 maps -1000..1000 to 0..200, so (100,100) is the centre passed
					// to search_deg4096. The result is flipped, offset by SYS_KEY_BUTTON_OFF and
					// wrapped into 0..4095.
					deg=search_deg4096(100,100,(xInt+1000)/10,(yInt+1000)/10);
					deg=4096-deg;
					deg+=SYS_KEY_BUTTON_OFF;
					// Splits the 4096-step circle into eight sectors: 607 wide for the four
					// straight directions and 417 for the diagonals, since 4*(607+417)=4096. For
					// example, deg 700 is past 607 and under 1024, so the mask gets 64|8.
					int deg_size=607;
					int deg_size2=417;
					while(deg<0) deg+=4096;
					while(deg>=4096) deg-=4096;
					
					if(deg<deg_size) {
						real_ana_key|=64;
					}
					else if(deg<deg_size+deg_size2) {
						real_ana_key|=64|8;
					}
					else if(deg<deg_size+deg_size2+deg_size) {
						real_ana_key|=8;
					}
					else if(deg<deg_size+deg_size2+deg_size+deg_size2) {
						real_ana_key|=8|128;
					}
					else if(deg<deg_size+deg_size2+deg_size+deg_size2+deg_size) {
						real_ana_key|=128;
					}
					else if(deg<deg_size+deg_size2+deg_size+deg_size2+deg_size+deg_size2) {
						real_ana_key|=128|1;
					}
					else if(deg<deg_size+deg_size2+deg_size+deg_size2+deg_size+deg_size2+deg_size) {
						real_ana_key|=1;
					}
					else {
						real_ana_key|=1|64;
					}
				}
			}
		}
		
			// Buttons 0-3 set the same direction bits only when the stick gave no direction.
			// Button 4 marks change_btn for the select pulse at the end.
			if(ana_key==0) {
				if(Input_GetButton(0)||Input_GetButtonDown(0)) real_ana_key|=1;
				if(Input_GetButton(1)||Input_GetButtonDown(1)) real_ana_key|=8;
				if(Input_GetButton(2)||Input_GetButtonDown(2)) real_ana_key|=64;
				if(Input_GetButton(3)||Input_GetButtonDown(3)) real_ana_key|=128;
				if(Input_GetButton(4)) {
					change_btn=1;
				}
			}
		
		// Bits set this frame but clear last frame. For example, old 64 and now 64|8 give a
		// trigger of 8.
		real_ana_key_trg=real_ana_key&(~real_ana_key_old);
		chk_real_ana_key_trg=real_ana_key_trg;
		chk_real_ana_key=real_ana_key;
		chk_real_ana_key_old=real_ana_key_old;
		
		if(battle_auto_wait>0) battle_auto_wait--;
		if(battle_auto_trg>0) battle_auto_trg--;
		if(battle_semi_auto_trg>0) battle_semi_auto_trg--;
		if(battle_waza_trg>0) battle_waza_trg--;
		if(battle_auto_cancel>0) battle_auto_cancel--;
		
		// In option-change mode (tag flag 4096), the cursor may sit on a button whose
		// KEY_DIR_SC_DN column holds KEY_DIR_SC_UP. In that case this records the button's id and
		// the pressed button number, and clears sys_key_flg so the trigger handling below skips
		// this press.
		if(((tag_typ_flg&4096)!=0)&&sys_key_flg==1&&icade_btn_num>=4) {
			int btn;
			btn=check_key_dim_tbl[check_dim_key_csr_x][check_dim_key_csr_y];
			
			if(btn!=-1) {
				int btn_tag;
				btn_tag=(int)sys_button_key[btn,KEY_DIR_SC_DN];
				if(btn_tag==KEY_DIR_SC_UP) {
					int btn_id;
					btn_id=(int)sys_button_key[btn,KEY_DIR_SC_UP];
					icade_opt_chg_num=btn_id;
					icade_opt_chg_btn=icade_btn_num;
					sys_key_flg=0;
				}
			}
		}
		
		// A value of 1 is advanced to 2, and a negative value is returned to 0. If cursor mode was
		// on last frame, the press hits the button under the cursor at its top-left corner and
		// stores its index, so the release acts on that same button even if the cursor has moved.
		// Otherwise the pressed button's mapped bits are added directly, and they reach the
		// trigger masks only while icade_btn_on_cnt>0.
		if(sys_menu_csr_select==1) {
			sys_key_clr_time=2;
			sys_key_flg=0;
			sys_menu_csr_select=2;
			if(old_dim_key_flg!=0) {
				int btn;
				btn=check_key_dim_tbl[check_dim_key_csr_x][check_dim_key_csr_y];
				sys_menu_csr_select_idx=btn;
				sys_key_chk((int)sys_button_key[btn,0],(int)sys_button_key[btn,1],1);
			}
			else {
				long add;
				add=icade_joy_data_get(icade_btn_num);
				if(icade_btn_on_cnt>0) {
					gameLibWork.joyTrg|=add;
					gameLibWork.joyNowTrg|=add;
				}
				icade_joy_mem|=add;
			}
			sys_menu_csr_add_x=sys_menu_csr_add_y=0;
		}
		else if(sys_menu_csr_select<0) {
			sys_key_flg=0;
			sys_menu_csr_select=0;
			if(old_dim_key_flg!=0) {
				int btn;
				btn=sys_menu_csr_select_idx;
				sys_key_chk((int)sys_button_key[btn,0],(int)sys_button_key[btn,1],2);
			}
			sys_menu_csr_add_x=sys_menu_csr_add_y=0;
		}
		
		reset_gpad_key=0;
		
		old_gpad_key=new_gpad_key;
		
		long anaKey=0;
		ios_save_scut_flg=0;
		ios_btag_scut_flg=0;
		global_joy=curStat=anaKey;
		// 201 is 1|8|64|128, the four direction bits, so curStat keeps only the other bits.
		curStat&=~201L;
		// Parses as ((old_gpad_key&anaKey)^-1)&anaKey, which gives the bits in anaKey that were
		// not in old_gpad_key.
		global_trg=trgStat=(old_gpad_key&anaKey^-1)&anaKey;
		// Keeps every bit except those held last frame and absent now, so ANDing joy with it drops
		// only released bits.
		reset_gpad_key=((old_gpad_key&(curStat^-1))^-1);
		
		new_gpad_key=curStat;
		
		// On a new trigger, or on a first cursor press (sys_key_flg 1, advanced to 2), the pressed
		// button's bits go into every trigger mask. Each of tag flags 8192, 16384, 32768 and 65536
		// removes direction bit 64, 128, 8 or 1 respectively. icade_joy_data_get also sets
		// code_escape_on or code_menu_on from -2 and -3 table entries.
		if((anaKey&_KEY_DIR_SELECT)==0) {
			if(l_code_menu_on||l_code_escape_on||trgStat!=0||sys_key_flg==1) {
				// Resetting the timer to 0 makes the cursor move below fire on this same frame.
				sys_move_key_timer=0;
				if(sys_key_flg==1) sys_key_flg=2;
				
				tag_key=icade_joy_data_get(icade_btn_num);
				{
					tag_key|=trgStat;
					
					if((tag_typ_flg&8192)!=0) {
						tag_key&=~64L;
					}
					if((tag_typ_flg&16384)!=0) {
						tag_key&=~128L;
					}
					if((tag_typ_flg&32768)!=0) {
						tag_key&=~8L;
					}
					if((tag_typ_flg&65536)!=0) {
						tag_key&=~1L;
					}
					
					gameLibWork.joyTrg|=tag_key;
					gameLibWork.joyAddTrg|=tag_key;
					gameLibWork.joyNowTrg|=tag_key;
					icade_joy_mem|=tag_key;
					
					btntrg_tag_typ_set();
					
					// menu_ok_wait is set to 2 after a back or menu event and decremented at the
					// start of each call, so another event on the next call is dropped.
					if(menu_ok_wait>0) {
						l_code_menu_on=code_menu_on=false;
						l_code_escape_on=code_escape_on=false;
					}
					
					if(l_code_escape_on||code_escape_on) {
						menu_ok_wait=2;
						onKeyEventBack(1);
					}
					
					if(l_code_menu_on||code_menu_on) {
						menu_ok_wait=2;
						onKeyEventMenu();
					}
				}
			}
		}
		// Held state: bits from every selected button (a number at or above KEY_DIR_SC_UP selects
		// all of them), plus tagged direction buttons, minus released bits.
		tag_key=icade_joy_data_get(KEY_DIR_SC_UP);
		tag_key|=dim_key_tag_dir_btn_get(1920);
		tag_key|=curStat;
		tag_key&=reset_gpad_key;
		// While this condition lasts, the four direction bits are withheld. reset_gpad_key is
		// widened by DEF_KEY_MOVE, so those bits already in joy are not cleared.
		if(trb_button_ret!=0||change_view!=0||zoom_up_down_flg_old!=0) {
			tag_key&=~64L;
			tag_key&=~128L;
			tag_key&=~8L;
			tag_key&=~1L;
			reset_gpad_key|=DEF_KEY_MOVE;
		}
		// Keeps the block above active for up to two more calls after a view change and one after
		// trb_button_ret.
		if(zoom_up_down_flg_old>0) zoom_up_down_flg_old--;
		if(change_view!=0) zoom_up_down_flg_old=2;
		else {
			if(trb_button_ret!=0) {
				if(zoom_up_down_flg_old==0) zoom_up_down_flg_old=1;
			}
		}
		// The same tag-flag masking used for triggers, applied here to held bits.
		if((tag_typ_flg&8192)!=0) {
			tag_key&=~64L;
		}
		if((tag_typ_flg&16384)!=0) {
			tag_key&=~128L;
		}
		if((tag_typ_flg&32768)!=0) {
			tag_key&=~8L;
		}
		if((tag_typ_flg&65536)!=0) {
			tag_key&=~1L;
		}
		// Released bits are cleared before this frame's held bits are ORed in.
		gameLibWork.joy&=reset_gpad_key;
		gameLibWork.joyAdd&=reset_gpad_key;
		
		gameLibWork.joy|=tag_key;
		gameLibWork.joyAdd|=tag_key;
		
		icade_joy_mem|=tag_key;
		
		// Cursor auto-repeat. The move runs when the timer reads 0 (the press frame) and stores
		// the delta. At 8 it replays the stored delta and drops the timer to 4, so after the first
		// 8 frames the cursor repeats every 4 frames while sys_key_flg stays nonzero.
		if(sys_key_flg!=0) {
			if(sys_move_key_timer==0||sys_move_key_timer>=8) {
				if(sys_move_key_timer>=8) {
					sys_move_key_timer=4;
					sys_menu_csr_add_x=sys_menu_csr_add_x_old;
					sys_menu_csr_add_y=sys_menu_csr_add_y_old;
					btntrg_tag_typ_set();
				}
				else {
					sys_menu_csr_add_x_old=sys_menu_csr_add_x;
					sys_menu_csr_add_y_old=sys_menu_csr_add_y;
				}
				dim_key_csr_move(sys_menu_csr_add_x,sys_menu_csr_add_y);
				sys_menu_csr_add_x=sys_menu_csr_add_y=0;
			}
		}
		// State 3 ends the press, and sys_key_wait counts down only while no press is active.
		if(sys_key_flg==3) sys_key_flg=0;
		if(sys_key_flg==0&&sys_key_wait>0) sys_key_wait--;
		
		sys_move_key_timer++;
		
		// Because these are cleared here, sys_key_req_num_tag must set them again before the next
		// call.
		dim_key_flg=0;
		tag_typ_flg=0;
		
		// Defaults for the next frame: cursor sound allowed and cursor loop type 0.
		icade_cur_snd_ok=1;
		icade_cur_loop_typ=0;
		
		icase_joy_act_clr();
		
		// Becomes 99999 once any bit was produced and is never decremented from that value; only a
		// different positive value counts down here.
		if(icade_joy_mem!=0) {
			icade_btn_on_cnt=99999*1;
		}
		else if(icade_btn_on_cnt>0&&icade_btn_on_cnt!=99999) icade_btn_on_cnt--;
		{
			// While zooming, the four direction bits are removed from every output mask.
			if(zoom_down_flg!=0||zoom_up_flg!=0) {
				global_trg&=~201L;
				global_joy&=~201L;
				global_trg&=~201L;
				gameLibWork.joy&=~201L;
				gameLibWork.joyAdd&=~201L;
				gameLibWork.joyTrg&=~201L;
				gameLibWork.joyAddTrg&=~201L;
				icade_joy_mem&=~201L;
			}
			tmpWork.joyCntPad=0;
			tmpWork.joyPad=0;
			if(tmpWork.joyCntPadCnt>0) {
				tmpWork.joyCntPadCnt--;
			}
			
			// Holding button 4 keeps joyPad at _KEY_DIR_SELECT and pulses joyCntPad on the first
			// frame. Because the counter is decremented before the check, it pulses again 6 frames
			// later and every 5 frames after that (10 falls to 4, then 9 falls to 4).
			if(change_btn!=0) {
				if(tmpWork.joyCntPadCnt==0) {
					tmpWork.joyCntPad=_KEY_DIR_SELECT;
					tmpWork.joyCntPadCnt=1*10;
				}
				else if(tmpWork.joyCntPadCnt<5) {
					tmpWork.joyCntPadCnt+=5;
					tmpWork.joyCntPad=_KEY_DIR_SELECT;
				}
				tmpWork.joyPad=_KEY_DIR_SELECT;
			}
			st_select_key=0;
			
			gameLibWork.joyOldOffTrg=gameLibWork.joyTrg;
		}
	}
	
	/// <summary>
	/// Converts the pending cursor delta into an index: 3 for negative x, 1 for positive x, 0 for
	/// negative y, 2 for positive y, with x taking priority. With tag flag 2048 the index is stored
	/// in icade_btn_num_trg. For a matching direction flag, the tagged button's bit is ORed into
	/// every trigger mask.
	/// </summary>
	private void btntrg_tag_typ_set() {
		long add;
		int dir=-1;
		
		GameLib tmpWork=gameLibWork;
		
		if(sys_menu_csr_add_x<0) {
			dir=3;
		}
		else if(sys_menu_csr_add_x>0) {
			dir=1;
		}
		else if(sys_menu_csr_add_y<0) {
			dir=0;
		}
		else if(sys_menu_csr_add_y>0) {
			dir=2;
		}
		if((tag_typ_flg&2048)!=0) {
			if(dir==3||dir==1||dir==0||dir==2) {
				icade_btn_num_trg=dir;
			}
		}
		if((tag_typ_flg&128)!=0&&dir==0) {
			add=dim_key_tag_dir_btn_get(128);
			gameLibWork.joyTrg|=add;
			gameLibWork.joyAddTrg|=add;
			gameLibWork.joyNowTrg|=add;
			icade_joy_mem|=add;
		}
		else if((tag_typ_flg&SYS_KEY_BUTTON_OFF)!=0&&dir==2) {
			add=dim_key_tag_dir_btn_get(SYS_KEY_BUTTON_OFF);
			gameLibWork.joyTrg|=add;
			gameLibWork.joyAddTrg|=add;
			gameLibWork.joyNowTrg|=add;
			icade_joy_mem|=add;
		}
		
		if((tag_typ_flg&SYS_KEY_BUTTON_MOVE_END)!=0&&dir==3) {
			add=dim_key_tag_dir_btn_get(SYS_KEY_BUTTON_MOVE_END);
			gameLibWork.joyTrg|=add;
			gameLibWork.joyAddTrg|=add;
			gameLibWork.joyNowTrg|=add;
			icade_joy_mem|=add;
		}
		else if((tag_typ_flg&SYS_KEY_BUTTON_ON)!=0&&dir==1) {
			add=dim_key_tag_dir_btn_get(SYS_KEY_BUTTON_ON);
			gameLibWork.joyTrg|=add;
			gameLibWork.joyAddTrg|=add;
			gameLibWork.joyNowTrg|=add;
			icade_joy_mem|=add;
		}
	}
	
	/// <summary>
	/// Moves the cursor by (addx, addy) in the 10-column grid, wrapping rows and skipping empty
	/// (-1) cells. It does nothing when the grid has no rows or the delta is zero.
	/// </summary>
	private void dim_key_csr_move(int addx,int addy) {
		if(check_key_dim_y<=0) return;
		if(addx==0&&addy==0) {
			return;
		}
		
		int oldX=check_dim_key_csr_x;
		int oldY=check_dim_key_csr_y;
		// Rows wrap: moving up from row 0 goes to the last row, and moving down past the last row
		// goes to row 0. A negative column wraps to 9.
		check_dim_key_csr_x+=addx;
		check_dim_key_csr_y+=addy;
		
		while(check_dim_key_csr_y<0) check_dim_key_csr_y+=check_key_dim_y;
		while(check_dim_key_csr_y>=check_key_dim_y) check_dim_key_csr_y=0;
		
		while(check_dim_key_csr_x<0) check_dim_key_csr_x+=10;
		
		int p1=0;
		int p2=0;
		
		// Moving right onto an empty cell wraps to column 0 (p1=1). Moving left, or any move with
		// icade_cur_loop_typ 0, steps left to a filled cell (p1=-1). With loop type 1, vertical
		// moves also wrap to row 0 (p2=1) or step up (p2=-1). For example, if row 0 fills columns
		// 0-2, moving right from column 2 wraps to column 0.
		while(check_dim_key_csr_x>=0&&check_dim_key_csr_y>=0&&check_key_dim_tbl[check_dim_key_csr_x][check_dim_key_csr_y]==-1) {		
			if(addx>0) {
				check_dim_key_csr_x=0;
				p1=1;
			}
			else if(addx<0||icade_cur_loop_typ==0) {
				check_dim_key_csr_x--;
				p1=-1;
			}
			
			if(icade_cur_loop_typ==1) {
				if(addy>0) {
					check_dim_key_csr_y=0;
					p2=1;
				}
				else if(addy<0) {
					check_dim_key_csr_y--;
					p2=-1;
				}
			}
			
		}
		
		// Stepping left can run past column 0, so both indices are clamped.
		if(check_dim_key_csr_x<0) check_dim_key_csr_x=0;
		if(check_dim_key_csr_y<0) check_dim_key_csr_y=0;
		
		int cur_snd_ok=icade_cur_snd_ok;
		
		// A wrap injects a direction bit as a page turn, but only under tag flags 8192, 16384,
		// 32768 and 65536. These are the same flags that strip bits 64, 128, 8 and 1 from ordinary
		// input in dim_key_move_ctrl. The wrap also records icade_page_over and silences the
		// cursor sound.
		if(p1!=0||p2!=0) {
			{
				long add=0;
				if(p1>0&&(tag_typ_flg&8192)!=0) {
					add|=64;
				}
				else if(p1<0&&(tag_typ_flg&16384)!=0) {
					add|=128;
				}
				if(p2>0&&(tag_typ_flg&32768)!=0) {
					add|=8;
				}
				else if(p2<0&&(tag_typ_flg&65536)!=0) {
					add|=1;
				}
				if(add!=0) {
					gameLibWork.joyTrg|=add;
					gameLibWork.joyAddTrg|=add;
					gameLibWork.joyNowTrg|=add;
					icade_joy_mem|=add;
					
					icade_page_over=1;
					icade_page_over_x=check_dim_key_csr_x;
					icade_page_over_y=check_dim_key_csr_y;
					cur_snd_ok=0;
				}
			}
		}
		
		// The selection and sound change only in cursor mode (dim_key_flg set).
		if(oldX!=check_dim_key_csr_x||oldY!=check_dim_key_csr_y) {
			if(dim_key_flg!=0) {
				icade_csr_move_num_set(check_dim_key_csr_x,check_dim_key_csr_y,cur_snd_ok);
			}
		}
	}
	
	/// <summary>
	/// Builds check_key_dim_tbl[column][row] from the eligible active buttons in the order
	/// chk_dim_near_idx returns them. A button whose y/4 exceeds the previous button's starts a new
	/// row, after the rest of the old row is filled with -1. For example, y values 10 and 12 both
	/// give 2 and share a row, while 12 and 16 give 3 and 4 and split.
	/// </summary>
	private void check_dim_key_get() {
		int y;
		int btn;
		int ret=0;
		
		check_key_dim_min_idx=-1;
		check_key_dim_x=0;
		check_key_dim_y=0;
		check_key_dim_x_max=0;
		check_key_dim_y_max=0;
		
		while(ret==0) {
			btn=chk_dim_near_idx(check_key_dim_min_idx);
			
			if(check_key_dim_min_idx==-1&&btn!=-1) {
				check_key_dim_sx=0;
				check_key_dim_sy=0;
				check_key_dim_min_idx=btn;
			}
			else if(btn!=-1) {
				y=(int)sys_button_key[btn,1]/4;
				if(y>check_key_dim_min_y) {
					int i2;
					for(i2=check_key_dim_x;i2<10;i2++) {
						check_key_dim_tbl[i2][check_key_dim_y]=-1;
					}
					
					check_key_dim_y++;
					check_key_dim_y_max=check_key_dim_y;
					if(check_key_dim_x_max<check_key_dim_x) check_key_dim_x_max=check_key_dim_x;
					check_key_dim_x=0;
				}
				check_key_dim_min_idx=btn;
			}
			else {
				ret=1;
			}
			
			if(ret==0&&check_key_dim_min_idx!=-1) {
				check_key_dim_tbl[check_key_dim_x][check_key_dim_y]=check_key_dim_min_idx;
				check_key_dim_min_x=(int)sys_button_key[check_key_dim_min_idx,0]/4;
				check_key_dim_min_y=(int)sys_button_key[check_key_dim_min_idx,1]/4;
				check_key_dim_x++;
			}
		}
		
		// Closes the last row the same way, filling the rest of it with -1.
		if(check_key_dim_x>0) {
			int i2;
			for(i2=check_key_dim_x;i2<10;i2++) {
				check_key_dim_tbl[i2][check_key_dim_y]=-1;
			}
			check_key_dim_y++;
			check_key_dim_y_max=check_key_dim_y;
			if(check_key_dim_x_max<check_key_dim_x) check_key_dim_x_max=check_key_dim_x;
		}
		
		// A pending check_dim_key_csr_num asks to place the cursor on the button with that id. A
		// negative wait turns into 0 once the grid has cells, and a positive wait delays for that
		// many calls. The first matching cell in reading order is used, with (0,0) as the
		// fallback, and the request is then cleared.
		if(check_dim_key_csr_num!=-1) {
			if(check_dim_key_csr_num_chg_wait<0&&(check_key_dim_x_max>0)&&(check_key_dim_y_max>0)) check_dim_key_csr_num_chg_wait=0;
			if(check_dim_key_csr_num_chg_wait==0) {
				if(check_key_dim_x_max>0&&check_key_dim_y_max>0) {
					int tmpX,tmpY;
					int findFlg=0;
					tmpX=tmpY=0;

					for(int j2=0;j2<check_key_dim_y_max;j2++) {
						for(int i2=0;i2<check_key_dim_x_max;i2++) {
							check_key_dim_min_idx=check_key_dim_tbl[i2][j2];
							if(check_key_dim_min_idx!=-1) {
								int btn_id=(int)sys_button_key[check_key_dim_min_idx,KEY_DIR_SC_UP];
								if(btn_id==check_dim_key_csr_num) {
									tmpX=i2;
									tmpY=j2;
									findFlg=1;
									break;
								}
							}
						}
						if(findFlg!=0) break;
					}
					check_dim_key_csr_x=tmpX;
					check_dim_key_csr_y=tmpY;
				}
				else {
					check_dim_key_csr_x=check_dim_key_csr_y=0;
				}
				check_dim_key_csr_num=-1;
			}
			else if(check_dim_key_csr_num_chg_wait>0) check_dim_key_csr_num_chg_wait--;	
		}
	}
	
	/// <summary>
	/// Returns the eligible button (column 11 equal to 10 or in 14..44) with the smallest key
	/// y/4*SYS_KEY_BUTTON_MOVE_END+x/4 strictly above the key of button idx, or -1. An idx of -1
	/// starts below every non-negative key. Among equal keys the lowest index wins, and the strict
	/// comparison means later buttons with that key are never returned.
	/// </summary>
	private int chk_dim_near_idx(int idx) {
		int i;
		int min;
		int x,y;
		int near_idx;
		
		min=9999999;
		x=y=0;
		near_idx=-1;
		
		if(idx!=-1) {
			x=(int)sys_button_key[idx,0]/4;
			y=(int)sys_button_key[idx,1]/4;
			idx=y*SYS_KEY_BUTTON_MOVE_END+x;
		}
		
		for(i=0;i<KEY_ALL_WORK_IDX;i++) {
			if(sys_button_key[i,KEY_DIR_SC_UP]!=-1) {
				switch((int)sys_button_key[i,11]) {
				case 10:
				case 14:
				case 15:
				case 16:
				case 17:
				case 18:
				case 19:
				case 20:
				case 21:
				case 22:
				case 23:
				case 24:
				case 25:
				case 26:
				case 27:
				case 28:
				case 29:
				case 30:
				case 31:
				case 32:
				case 33:
				case 34:
				case 35:
				case 36:
				case 37:
				case 38:
				case 39:
				case 40:
				case 41:
				case 42:
				case 43:
				case 44:
					{
						int pos_key;
						int x2=(int)sys_button_key[i,0]/4;
						int y2=(int)sys_button_key[i,1]/4;
						pos_key=y2*SYS_KEY_BUTTON_MOVE_END+x2;
						if(pos_key<min&&pos_key>idx) {
							min=pos_key;
							near_idx=i;
						}
						break;
					}
				}
			}
		}
		return near_idx;
	}
	
	/// <summary>
	/// Restores each active button's rect from its base (columns 4-7 into 0-3). Then, over
	/// KEY_DIR_1 passes, it tries to grow each rect by one unit left, up, right and down. A step is
	/// kept only if it overlaps no other active button, ignoring buttons whose KEY_DIR_SC_DN is 5.
	/// Later buttons test against rects already grown this pass, so index order decides who claims
	/// a gap.
	/// </summary>
	private void sys_key_resize() {
		int i;
		int j;
		int k;
		
		for(i=0;i<KEY_ALL_WORK_IDX;i++) {
			int flg=(int)sys_button_key[i,KEY_DIR_SC_UP];
			if(flg!=-1) {
				sys_button_key[i,0]=sys_button_key[i,4];
				sys_button_key[i,1]=sys_button_key[i,5];
				sys_button_key[i,2]=sys_button_key[i,6];
				sys_button_key[i,3]=sys_button_key[i,7];
			}
		}
		for(k=0;k<KEY_DIR_1;k++) {
			for(i=0;i<KEY_ALL_WORK_IDX;i++) {
				int flg=(int)sys_button_key[i,KEY_DIR_SC_UP];
				if(flg!=-1) {
					for(j=0;j<4;j++) {
						int x=(int)sys_button_key[i,0];
						int y=(int)sys_button_key[i,1];
						int x2=(int)sys_button_key[i,0]+(int)sys_button_key[i,2];
						int y2=(int)sys_button_key[i,1]+(int)sys_button_key[i,3];
						int hitTargetNotIdx;
						hitTargetNotIdx=0;
						switch(j) {
						case 0:
							x--;
							break;
						case 1:
							y--;
							break;
						case 2:
							x2++;
							break;
						case 3:
							y2++;
							break;
						}
						
						for(int k2=0;k2<KEY_ALL_WORK_IDX;k2++) {
							int flg2=(int)sys_button_key[k2,KEY_DIR_SC_UP];
							int flg3=(int)sys_button_key[k2,KEY_DIR_SC_DN];
							if(flg2!=-1&&i!=k2&&flg3!=5) {
								// Half-open rectangle overlap, matching the x>=left &&
								// x<left+width test in sys_key_chk.
								if(x<(int)sys_button_key[k2,0]+(int)sys_button_key[k2,2]&&x2>sys_button_key[k2,0]&&y<(int)sys_button_key[k2,1]+(int)sys_button_key[k2,3]&&y2>sys_button_key[k2,1]) {
									hitTargetNotIdx=1;
									break;
								}
							}
						}
						if(hitTargetNotIdx==0) {
							sys_button_key[i,0]=x;
							sys_button_key[i,1]=y;
							sys_button_key[i,2]=(x2-x);
							sys_button_key[i,3]=(y2-y);
						}
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Hit-tests point (x, y) against every active button's expanded rect. Action 1 sets held and
	/// trigger masks plus menu_select_flg, action 3 sets only held masks, and action 2 does the
	/// resize with no hit effect; any other action returns at once. Bits are written only while
	/// icade_btn_on_cnt&gt;0, but icade_joy_mem is updated either way.
	/// </summary>
	private void sys_key_chk(int x,int y,int action) {
		int i;
		int j=0;
		
		GameLib tmpWork=gameLibWork;

		switch(action) {
		case 1:
		case 3:
		case 2:
			break;
		default:
			return;
		}
		
		sys_key_resize();
		for(i=0;i<KEY_ALL_WORK_IDX;i++) {
			int flg=(int)sys_button_key[i,KEY_DIR_SC_UP];
			if(flg!=-1&&
			x>=sys_button_key[i,0]&&x<(int)sys_button_key[i,0]+(int)sys_button_key[i,2]&&
			y>=sys_button_key[i,1]&&y<(int)sys_button_key[i,1]+(int)sys_button_key[i,3]) {
				if(action==1||action==3) {
					bool ok=false;
					int flg2=(int)sys_button_key[i,KEY_DIR_SC_DN];
					// A button with KEY_DIR_SC_DN 1 also becomes the current selection.
					if(flg2==1) {
						tmpWork.selNum=shared_data._selNum=flg;
						ok=true;
					}
					else {
						ok=true;
					}
					// Once one button has fired, a further overlapping button of type 5 ends the
					// scan.
					if(j>0&&sys_button_key[i,KEY_DIR_SC_DN]==5) break;
					if(ok&&icade_not_flip_flg==0) {
						long add;
						// Column 11 is the bit number; for example, 5 gives 1L<<5 = 32.
						add=1L<<(int)sys_button_key[i,11];
						if(icade_btn_on_cnt>0) {
							gameLibWork.joy|=add;
							gameLibWork.joyAdd|=add;
							if(action==1) {
								gameLibWork.joyTrg|=add;
								gameLibWork.joyAddTrg|=add;
								gameLibWork.joyNowTrg|=add;
								shared_data.menu_select_flg=1;
							}
							j++;
						}
						icade_joy_mem|=add;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Column 14 drops by one per call, and the button is deactivated (KEY_DIR_SC_UP set to -1) at
	/// 0 or below unless that column is refilled.
	/// </summary>
	private void sys_key_time_chk() {
		int i;
		for(i=0;i<KEY_ALL_WORK_IDX;i++) {
			int flg=(int)sys_button_key[i,KEY_DIR_SC_UP];
			if(flg!=-1) {
				sys_button_key[i,14]--;
				if(sys_button_key[i,14]<=0) sys_button_key[i,KEY_DIR_SC_UP]=-1;
			}
		}
	}
	
	/// <summary>
	/// Tag 0 only records num and tag, and tag 1 also turns on cursor mode. Every other tag n sets
	/// bit 1&lt;&lt;n; for example, tag 12 sets 4096 (option change) and tag 13 sets 8192.
	/// </summary>
	private void sys_key_req_num_tag(int num,int tag) {
		switch(tag) {
		case 0:
			break;
		case 1:
			dim_key_flg=1;
			tag_typ_flg|=(1<<tag);
			break;
		default:
			tag_typ_flg|=(1<<tag);
			break;
		}
		sys_key_req_num=num;
		sys_key_req_tag=tag;
	}
	
	/// <summary>
	/// Writes the seven default button numbers into save slots 102..108, with the -1 entry ending
	/// the copy.
	/// </summary>
	private void icade_btn_data_init() {
		int i;
		
		GameLib tmpWork=gameLibWork;
		
		short [] btn_tbl=new short[8]{
			9,11,4,8,10,7,5,-1
		};
		
		i=0;
		while(btn_tbl[i]!=-1) {
			gameLibWork.sys_save[102+i]=(sbyte)btn_tbl[i];
			i++;
		}
	}

	/// <summary>
	/// True when any of slots 102..108 holds 0, meaning the mapping has not been filled in.
	/// </summary>
	private bool icade_btn_data_init_chk() {
		int i;
		int ret;
		
		ret=0;
		if(gameLibWork.sys_save[102]==0) ret=1;
		else {
			for(i=102;i<=108;i++) if(gameLibWork.sys_save[i]==0) {
				ret=1;
				break;
			}
		}
		return (ret!=0);
	}
	
	/// <summary>
	/// The grid is built first so that cursor moves this frame use the current buttons.
	/// </summary>
	private void icade_key_ctrl() {
		check_dim_key_get();
		
		dim_key_move_ctrl();
	}
	
	private void icase_joy_act_clr() {
		for(int i=0;i<KEY_DIR_SC_UP;i++) {
			icade_joy_act[i]=0;
		}
	}
	
	/// <summary>
	/// Maps a raw key code through two table lookups to a button position and requests an action
	/// for it. A code with no table entry (-1) is ignored.
	/// </summary>
	private void xplay_btn_act_req(int keyCode,int type) {
		int tblIdx;
		int pos;
		
		tblIdx=icade_key_code_tbl_idx_get(keyCode);
		if(tblIdx!=-1) {
			pos=icade_key_code_idx_get(tblIdx);
			icase_joy_act_req_set(pos,type);
		}
	}
	
	/// <summary>
	/// idx is a save slot from 102 to 108, and the button number stored in that slot receives the
	/// request.
	/// </summary>
	private void icase_joy_act_req(int idx,int type) {
		if(idx>=102&&idx<=108) {
			int btnType=gameLibWork.sys_save[idx];
			icase_joy_act_req_set(btnType,type);
		}
	}
	
	/// <summary>
	/// Only step buttons (icade_joy_act_chk nonzero) in 4..KEY_DIR_SC_UP-1 accept requests. type+1
	/// is stored so that 0 means none; type 0 stores 1, which icase_joy_act_chk reads as table
	/// column 0.
	/// </summary>
	private void icase_joy_act_req_set(int idx,int type) {
		if(idx>=4&&idx<KEY_DIR_SC_UP) {
			if(icade_joy_act_chk[idx]!=0) {
				icade_joy_act[idx]=(sbyte)(type+1);
			}
		}
	}

	/// <summary>
	/// Reads row icade_joy_data_idx[idx] of icade_joy_tbl. Non-step buttons always give column 0.
	/// Step buttons give column action-1 only when an action was requested since the last clear,
	/// and 0 otherwise.
	/// </summary>
	private long icase_joy_act_chk(int idx) {
		int pos;
		long key=0;
		
		pos=icade_joy_data_idx[idx];
		if(icade_joy_act_chk[idx]!=0) {
			int action=icade_joy_act[idx];
			if(action>0) {
				key=icade_joy_tbl[pos][action-1];
			}
		}
		else {
			key=icade_joy_tbl[pos][0];
		}
		return key;
	}
	
	/// <summary>
	/// Buttons 0-3 map to rows 0-3 and are never step buttons. Each button from 4 up that appears
	/// in a save slot maps to row 4+slot, with its step flag taken from step_tbl: slots 0-2 act
	/// continuously, slots 3-6 only on request. For example, sys_save[105]==6 gives slot 3, row 7,
	/// step 1. Buttons found in no slot keep their earlier row.
	/// </summary>
	private void icade_joy_data_work_set() {
		int i;
		int j;
		int pos;
		int slot;
		sbyte[]step_tbl=new sbyte[7]{
			0,0,0,1,1,1,1
		};
		
		icade_joy_data_idx[0]=0;
		icade_joy_data_idx[1]=1;
		icade_joy_data_idx[2]=2;
		icade_joy_data_idx[3]=3;
		icade_joy_act_chk[0]=0;
		icade_joy_act_chk[1]=0;
		icade_joy_act_chk[2]=0;
		icade_joy_act_chk[3]=0;
		for(i=4;i<KEY_DIR_SC_UP;i++) {
			pos=-1;
			for(j=102;j<=108;j++) {
				if(gameLibWork.sys_save[j]==i) {
					pos=j;
					break;
				}
			}
			
			if(pos!=-1) {
				slot=pos-102;
				icade_joy_data_idx[i]=(sbyte)(4+slot);
				icade_joy_act_chk[i]=step_tbl[slot];
			}
		}
		icase_joy_act_clr();
	}
	
	/// <summary>
	/// A btnNum below KEY_DIR_SC_UP reads that one button; a larger one reads every button whose
	/// bit is in 4095. Only buttons marked in icade_button_selected count. Entries -2 and -3 raise
	/// code_escape_on or code_menu_on instead of adding bits, and since those flags are reset on
	/// each call, only the latest call's result is visible. Returns 0 for a negative btnNum or
	/// while icade_not_flip_flg is set.
	/// </summary>
	private long icade_joy_data_get(int btnNum) {
		int i;
		long key;
		key=0;
		
		code_escape_on=code_menu_on=false;
		if(btnNum<0||icade_not_flip_flg!=0) return 0;
		int moveSimul;
		if(btnNum>=KEY_DIR_SC_UP) moveSimul=4095;
		else moveSimul=1<<btnNum;
		for(i=0;i<KEY_DIR_SC_UP;i++) {
			if((moveSimul&(1<<i))!=0&&icade_button_selected[i]) {
					long move_key=icase_joy_act_chk(i);
					if(move_key==-2) code_escape_on=true;
					else if(move_key==-3) code_menu_on=true;
					else if(move_key!=0) key|=move_key;
			}
		}
		return key;
	}
	
	/// <summary>
	/// First active row whose column typ equals dat, or -1 if none.
	/// </summary>
	private int sys_button_key_idx_get(int typ,int dat) {
		int i;
		int ret=-1;
		for(i=0;i<KEY_ALL_WORK_IDX;i++) {
			if(sys_button_key[i,KEY_DIR_SC_UP]!=-1) {	
				if(sys_button_key[i,typ]==dat) {
					ret=i;
					break;
				}
			}
		}
		return ret;
	}
	
	/// <summary>
	/// A column-11 value of 0 yields no bit, so tag lookups never produce bit 0.
	/// </summary>
	private long dim_key_tag_joy_get(int tag) {
		long key=0;
		if(tag!=0) {
			int btn=sys_button_key_idx_get(KEY_DIR_SC_DN,tag);
			if(btn!=-1) {
				int shift=(int)sys_button_key[btn,11];
				if(shift!=0) key=1L<<shift;
			}
		}
		return key;
	}
	
	/// <summary>
	/// Returns at most two bits. The first is from tag 7 (flag 128 with button 0 selected) or else
	/// tag 9 (SYS_KEY_BUTTON_OFF with button 2). The second is from tag 10 (SYS_KEY_BUTTON_MOVE_END
	/// with button 3) or else tag 8 (SYS_KEY_BUTTON_ON with button 1).
	/// </summary>
	private long dim_key_tag_dir_btn_get(int tagFlg) {
		long add=0;
		int tag=0;
		if((tagFlg&128)!=0&&icade_button_selected[0]) {
			  tag=7;
		}
		else if((tagFlg&SYS_KEY_BUTTON_OFF)!=0&&icade_button_selected[2]) {
			  tag=9;
		}
		add|=dim_key_tag_joy_get(tag);
		
		tag=0;
		 if((tagFlg&SYS_KEY_BUTTON_MOVE_END)!=0&&icade_button_selected[3]) {
			  tag=10;
		}
		else if((tagFlg&SYS_KEY_BUTTON_ON)!=0&&icade_button_selected[1]) {
		   tag=8;
		}
		
		add|=dim_key_tag_joy_get(tag);
		return add;
	}
	
	/// <summary>
	/// Id of the button in grid cell (x, y), or -1 for an empty cell.
	/// </summary>
	private int icade_pos_num_get(int x,int y) {
		int btn;
	
		GameLib tmpWork=gameLibWork;
	
	 btn=check_key_dim_tbl[x][y];
		int btn_id=-1;
		if(btn!=-1) {
			btn_id=(int)sys_button_key[btn,KEY_DIR_SC_UP];
		}
		return btn_id;
	}
	
	/// <summary>
	/// The sound plays only when snd is nonzero; dim_key_csr_move passes 0 after a page turn.
	/// </summary>
	private void icade_csr_move_num_set(int x,int y,int snd) {
		int btn_id;
	
		GameLib tmpWork=gameLibWork;
	
		btn_id=icade_pos_num_get(x,y);
		if(btn_id>=0) {
			tmpWork.selNum=shared_data._selNum=btn_id;
			if(snd!=0) {
				snd_req_sub(tmpWork,KEY_DIR_9,1);
			}
		}
	}
}

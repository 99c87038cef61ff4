/*
 * Runs a two-tab menu, a seven-entry system menu, the shop phase and save helpers, and a timed
 * save notice. Each menu registers a ctrl, draw and ret delegate with add_menu: ctrl reads input
 * each frame, draw renders, and ret handles the back action. The menus share state through GameLib
 * fields such as selOpt, selOptSta, selSys and genCnt. Tab 0 forwards to the menu_narabi handlers
 * and tab 1 to the menu_tactics handlers. A shop jump is deferred: requestGoKakinPointThread saves
 * and starts the notice, and checkWaitGoKakinPointThread calls goKakinPointThread only after
 * ctrlNotifySaveNow has cleared the notice.
 */
using System;
using UnityEngine;

public partial class gameSystem
{












	/// <summary>
	/// Draws the fixed frames, a prompt that depends on whether a team is picked up, and up to
	/// leader_num team slots with their characters and companions. It then draws the bond-area name
	/// and the View button, or placeholders while scr_hensu[1] is below 75.
	/// </summary>
	private void menu_narabi_draw(GameLib app)
	{
		int leader_num = this.leader_num_get(app);
		string[] msg_tbl = new string[]
		{
			"前列は与えるダメージ、",
			"受けるダメージが２０％",
			"アップし、設定された　",
			"絆エリアの効果が発動。"
		};
		string[] e_msg_tbl = new string[]
		{
			"Vanguard: Damage dealt/",
			"damage received 20％ up.",
			"Triggered by effects of",
			"set bond."
		};
		// Holds x,y pairs for three slots. Slot k's 176x216 rectangle starts at slot_pos[2k],
		// slot_pos[2k+1], and the same coordinates are reused for the highlight windows and touch
		// keys.
		int[] slot_pos = new int[]
		{
			456,
			184,
			656,
			76,
			656,
			296
		};
		// Holds x,y offsets from the slot origin for companions 0 to 2. For example, companion 1
		// is drawn at slot x+92, y+95.
		int[] otomo_ofs = new int[]
		{
			84,
			25,
			92,
			95,
			84,
			155
		};
		this.window_draw(app, 40, 276, 360, 232, 1, 0, 100, 100);
		this.window_draw(app, 67, 352, 312, 68, 1, 0, 100, 100);
		this.window_draw(app, 124, 428, 192, 64, 4, 0, 100, 100);
		this.window_draw(app, 440, 12, 508, 508, 1, 0, 100, 100);
		this.window_draw(app, 488, 128, 108, 52, 32, 0, 100, 100);
		this.window_draw(app, 684, 20, 108, 52, 32, 0, 100, 100);
		this.window_draw(app, 456, 184, 176, 216, 4, 0, 100, 100);
		this.window_draw(app, 656, 76, 176, 216, 4, 0, 100, 100);
		this.window_draw(app, 656, 296, 176, 216, 4, 0, 100, 100);
		this.window_draw(app, 12, 8, 620, 54, 32, 0, 100, 100);
		this.window_draw(app, 16, 94, 408, 170, 32, 0, 100, 100);
		// The same condition, scr_flg[74] or scr_flg[37] nonzero, later draws the character at
		// 868,284 and gates the slot touch keys.
		if (app.scr_flg[74] != 0 || app.scr_flg[37] != 0)
		{
			this.window_draw(app, 856, 260, 80, 80, 1, 0, 100, 100);
		}
		this.setFont(0, 16);
		this.__setColor(app, 16777215);
		if (gameSystem.japan)
		{
			// A negative selCurPos with selOtomo 0 means nothing is picked up yet. menu_narabi_ret
			// restores this state by clearing selOtomo first and then setting selCurPos back to
			// -1.
			if (app.selCurPos < 0 && app.selOtomo == 0)
			{
				this.drawString_sub(app, "移動させたいチームを選んでください。", 322, 20, 1);
			}
			else
			{
				this.drawString_sub(app, "移動させたい場所を選んでください。", 322, 20, 1);
			}
			this.drawString_sub(app, "前列", 542, 138, 1);
			this.drawString_sub(app, "後列", 738, 30, 1);
		}
		else
		{
			if (app.selCurPos < 0 && app.selOtomo == 0)
			{
				this.drawString_sub(app, "Select team to move.", 322, 20, 1);
			}
			else
			{
				this.drawString_sub(app, "Please choose a place.", 322, 20, 1);
			}
			this.drawString_sub(app, "Front", 542, 138, 1);
			this.drawString_sub(app, "Back", 738, 30, 1);
		}
		if (gameSystem.japan)
		{
			for (int i = 0; i < msg_tbl.Length; i++)
			{
				// The four help lines are spaced 38 px apart, at y = 106, 144, 182 and 220.
				this.drawString_sub(app, msg_tbl[i], 220, 106 + i * 38, 1);
			}
		}
		else
		{
			for (int j = 0; j < e_msg_tbl.Length; j++)
			{
				this.drawString_sub(app, e_msg_tbl[j], 220, 106 + j * 38, 1);
			}
		}
		for (int k = 0; k < leader_num; k++)
		{
			// scr_hensu[1211 + k] holds the character in slot k. A value of -1 marks an empty
			// slot, which draws only its frame.
			int chr_no = app.scr_hensu[1211 + k];
			// The picked-up slot gets an extra pattern at offset (-20, +86) and a window with bit
			// 33554432 set. The same bit marks the active tab in menu_senryaku_draw.
			if (app.selCurPos == k)
			{
				this.draw_ptn_sub2(app, 188, slot_pos[k * 2] - 20, slot_pos[k * 2 + 1] + 108 - 22, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
				this.window_draw(app, slot_pos[k * 2], slot_pos[k * 2 + 1], 176, 216, 33554432, 0, 100, 100);
			}
			// The hard-key highlight shows only when sys_save[31] is nonzero and selOptSta is
			// nonzero, meaning the tab content has focus.
			if (app.hard_key_now == k && app.sys_save[31] != 0 && app.selOptSta != 0)
			{
				this.window_draw(app, slot_pos[k * 2], slot_pos[k * 2 + 1], 176, 216, 262144, 0, 100, 100);
			}
			// key_no stays 0 (no touch key) unless no dialog is open, one of the two flags is set
			// and scr_hensu[1] is at least 90. In that case slot k registers key 14+k.
			int key_no = 0;
			if (app.dialogFlg == 0 && (app.scr_flg[74] != 0 || app.scr_flg[37] != 0) && app.scr_hensu[1] >= 90)
			{
				key_no = 14 + k;
			}
			if (key_no != 0)
			{
				this.sys_key_req(key_no, slot_pos[k * 2], slot_pos[k * 2 + 1], 176, 216, 1, 2);
			}
			if (chr_no != -1)
			{
				// The animation counter cycles from 0 to 39, and the picked-up slot runs at double
				// speed. For example, sysTim 25 gives frame 25 normally and frame 10 when picked
				// up.
				int ani_cnt = app.sysTim % 40;
				if (app.selCurPos >= 0 && app.selCurPos == k)
				{
					ani_cnt = app.sysTim * 2 % 40;
				}
				int pat_num = this.chr_pat_get(app, chr_no + 2, 3, ani_cnt);
				this.gchr_draw_chr(app, 0, slot_pos[k * 2] + 16, slot_pos[k * 2 + 1] + 89, (short)pat_num, 100, 100, 0, 0);
				for (int l = 0; l < 3; l++)
				{
					// The companion entry is at 4365 + scr_hensu[4455]*9 + chr_no*3 + l, which
					// gives 9 entries per value of scr_hensu[4455] and 3 per character. For
					// example, scr_hensu[4455]=1, chr_no=2, l=0 reads index 4380. A value of -1
					// means no companion.
					if (app.scr_hensu[4365 + app.scr_hensu[4455] * 9 + chr_no * 3 + l] != -1)
					{
						// The value otomon_para_get returns with argument 22 is used as the
						// character number, both for the pattern and for the chr_ptn_idx_tbl
						// lookup.
						int otomo_chr = this.otomon_para_get(app, app.scr_hensu[4365 + app.scr_hensu[4455] * 9 + chr_no * 3 + l], 22, -1);
						pat_num = this.chr_pat_get(app, otomo_chr, 3, ani_cnt);
						this.gchr_draw_chr(app, (int)this.chr_ptn_idx_tbl[otomo_chr][1], slot_pos[k * 2] + otomo_ofs[l * 2], slot_pos[k * 2 + 1] + otomo_ofs[l * 2 + 1], (short)pat_num, 100, 100, 0, 0);
					}
				}
			}
		}
		if (app.scr_flg[74] != 0 || app.scr_flg[37] != 0)
		{
			int pat_num = this.chr_pat_get(app, 5, 3, app.sysTim % 40);
			this.gchr_draw_chr(app, 0, 868, 284, (short)pat_num, 100, 100, 0, 0);
		}
		if (app.scr_hensu[1] >= 75)
		{
			if (gameSystem.japan)
			{
				this.drawString_sub(app, "前列の絆エリア", 220, 298, 1);
			}
			else
			{
				this.drawString_sub(app, "Vanguard bond: ", 220, 298, 1);
			}
			// The bond entry is at 4675 + scr_hensu[4455]*3 + scr_hensu[1211], keyed by the
			// character in slot 0 (the front slot). Its value indexes jinkei_name_list, and -1
			// shows dashes.
			if (app.scr_hensu[4675 + app.scr_hensu[4455] * 3 + app.scr_hensu[1211]] != -1)
			{
				if (gameSystem.japan)
				{
					this.drawString_sub(app, this.jinkei_name_list[(int)app.scr_hensu[4675 + app.scr_hensu[4455] * 3 + app.scr_hensu[1211]]], 223, 370, 1);
				}
				else
				{
					this.drawString_sub(app, this.e_jinkei_name_list[(int)app.scr_hensu[4675 + app.scr_hensu[4455] * 3 + app.scr_hensu[1211]]], 223, 370, 1);
				}
			}
			else
			{
				this.drawString_sub(app, "－－－－－", 223, 370, 1);
			}
			// col 100 draws the View button at full strength. It drops to 50 with grey text when
			// no bond is set, but only while no dialog is open.
			int col = 100;
			int win_mode = 4;
			if (app.dialogFlg == 0)
			{
				// hard_key_now 3 is the View button, which follows slot positions 0 to 2.
				if (app.sys_save[31] != 0 && app.hard_key_now == 3 && app.selOptSta != 0)
				{
					win_mode |= 16384;
					this.__setColor(app, 16776960);
				}
				if (app.scr_hensu[4675 + app.scr_hensu[4455] * 3 + app.scr_hensu[1211]] != -1)
				{
					// Key 17 covers the View button's 192x64 rectangle and is registered only when
					// a bond exists.
					this.sys_key_req(17, 124, 428, 192, 64, 1, 2);
				}
				else
				{
					col = 50;
					this.__setColor(app, 8947848);
				}
			}
			this.window_draw(app, 124, 428, 192, 64, win_mode, 0, col, 100);
			if (gameSystem.japan)
			{
				this.drawString_sub(app, "内容確認", 220, 444, 1);
				return;
			}
			this.drawString_sub(app, "View", 220, 444, 1);
			return;
		}
		else
		{
			if (gameSystem.japan)
			{
				this.drawString_sub(app, "？？？？？？", 220, 298, 1);
				this.drawString_sub(app, "－－－－－", 223, 370, 1);
				return;
			}
			this.drawString_sub(app, "???", 220, 298, 1);
			this.drawString_sub(app, "－－－－－", 223, 370, 1);
			return;
		}
	}

	/// <summary>
	/// Back steps out one layer per call: first companion selection, then the picked-up team, whose
	/// index is copied back into selPos. Only when neither is active does it restore the menu
	/// cursor to selMnu 3 and call kill_menu.
	/// </summary>
	private void menu_narabi_ret(GameLib app)
	{
		if (app.selOtomo != 0)
		{
			app.selOtomo = 0;
			return;
		}
		if (app.selCurPos >= 0)
		{
			app.selPos = app.selCurPos;
			app.selCurPos = -1;
			return;
		}
		// menu_senryaku_ret does the same image_ptn[1] refresh when it sees that delegate_idx has
		// changed.
		app.image_ptn[1] = this.get_ply_ptn(app, app.scr_hensu[1219]);
		app.selSys = 0;
		app.genCnt = 0;
		app.sub_cock_draw_cancel_flg = 0;
		app.selMnu = 3;
		this.sel_ctrl_sub_init(app, 1, app.selSys, 2, 1, 1);
		this.kill_menu();
	}

	private void jinkei_set(GameLib app, int jinkei_no)
	{
	}

	/// <summary>
	/// Resets selection state, starts on tab 0 with selMnu 18 and registers this menu's delegates.
	/// When bit 1024 of joyTrg is clear, selOptSta starts at 1 so the tab content takes input.
	/// Otherwise it stays 0 and the tab row has focus.
	/// </summary>
	private void menu_senryaku_init(GameLib app)
	{
		app.sftKeyChg = 3;
		app.selGrp = 0;
		app.selOpt = 0;
		app.selOptSta = 0;
		app.selEqu = 0;
		app.genCnt = 0;
		app.selMnu = 18;
		this.menu_narabi_init(app);
		if ((app.joyTrg & 1024L) == 0L)
		{
			app.selOptSta = 1;
		}
		this.add_menu(new gameSystem.Delegate(this.menu_senryaku_ctrl), new gameSystem.Delegate(this.menu_senryaku_draw), new gameSystem.Delegate(this.menu_senryaku_ret));
	}

	/// <summary>
	/// A tab touch key switches tabs directly. While selOptSta is 0, or right after a switch, bits
	/// 128 and 64 cycle between the two tabs and bits 1 and 8 move focus into the content. In every
	/// other case input goes to the current tab's ctrl.
	/// </summary>
	private void menu_senryaku_ctrl(GameLib app)
	{
		int num2 = this.tairetu_idx_get(app, 5);
		int tab_chg = 0;
		if ((app.joyCnt & 1225L) == 0L && (app.joyTrg & 51539607552L) != 0L)
		{
			int num5;
			// The key index minus 20 is used as the tab index. Nothing changes when the touched
			// tab is already selected.
			int tab = (num5 = this.get_sc_key_idx(app.joyTrg & 51539607552L)) - 20;
			if (tab != app.selOpt)
			{
				app.selOpt = tab;
				this.snd_req_sub(app, 24, 1);
				app.sub_cock_draw_cancel_flg = 0;
				num5 = app.selOpt;
				app.selMnu = 18 + app.selOpt;
				app.selOptSta = 0;
				app.selEqu = num5;
				// The delegate array is indexed by tab: 0 calls menu_narabi_init and 1 calls
				// menu_tactics_init. selMnu and selEqu track the tab as 18+tab and tab.
				new gameSystem.Delegate[]
				{
					new gameSystem.Delegate(this.menu_narabi_init),
					new gameSystem.Delegate(this.menu_tactics_init)
				}[num5](app);
				// tab_chg lets the navigation block below still run this frame, even though
				// selOptSta is set to 1 just after.
				tab_chg = 1;
				app.selOptSta = 1;
			}
		}
		if (app.selOptSta == 0 || tab_chg != 0)
		{
			if ((app.joyCnt & 128L) != 0L)
			{
				this.snd_req_sub(app, 23, 1);
				// Both directions wrap across the two tabs: -1 becomes 1, and 2 becomes 0.
				app.selOpt--;
				if (app.selOpt < 0)
				{
					app.selOpt += 2;
				}
				app.sub_cock_draw_cancel_flg = 0;
				int opt = app.selOpt;
				app.selMnu = 18 + app.selOpt;
				app.selEqu = opt;
				new gameSystem.Delegate[]
				{
					new gameSystem.Delegate(this.menu_narabi_init),
					new gameSystem.Delegate(this.menu_tactics_init)
				}[opt](app);
				return;
			}
			if ((app.joyCnt & 64L) != 0L)
			{
				this.snd_req_sub(app, 23, 1);
				app.selOpt++;
				if (app.selOpt >= 2)
				{
					app.selOpt = 0;
				}
				app.sub_cock_draw_cancel_flg = 0;
				int opt = app.selOpt;
				app.selMnu = 18 + app.selOpt;
				app.selEqu = opt;
				new gameSystem.Delegate[]
				{
					new gameSystem.Delegate(this.menu_narabi_init),
					new gameSystem.Delegate(this.menu_tactics_init)
				}[opt](app);
				return;
			}
			// Bits 1 and 8 behave the same on tab 0. On tab 1 they differ only in the starting
			// cursor: player_max for bit 1, 0 for bit 8.
			if ((app.joyCnt & 1L) != 0L)
			{
				app.selOptSta = 1;
				this.snd_req_sub(app, 23, 1);
				if (app.selOpt == 0)
				{
					app.selSubPos = (app.selPos = 0);
					int num7;
					// The hard_key_init mode is 7 when scr_hensu[1] is below 90, 8 when there are
					// fewer than 3 leaders (passing leaders+1), and 9 otherwise. The second
					// argument is 0 with a single leader. For example, 2 leaders with
					// scr_hensu[1]=95 gives mode 8, argument 1 and 3.
					int num6 = num7 = this.leader_num_get(app);
					int param = 1;
					if (num7 == 1)
					{
						param = 0;
					}
					if (app.scr_hensu[1] < 90)
					{
						this.hard_key_init(app, 7, param, 0, 0, 0);
						return;
					}
					if (num6 < 3)
					{
						this.hard_key_init(app, 8, param, 0, num6 + 1, 0);
						return;
					}
					this.hard_key_init(app, 9, param, 0, 0, 0);
					return;
				}
				else if (app.selOpt == 1)
				{
					app.selSys = app.player_max;
					// The cursor covers player_max+1 entries.
					this.sel_ctrl_sub_init(app, 0, app.selSys, app.player_max + 1, 1, 1);
					this.tactics_cur_init(app);
					return;
				}
			}
			else if ((app.joyCnt & 8L) != 0L)
			{
				app.selOptSta = 1;
				this.snd_req_sub(app, 23, 1);
				if (app.selOpt == 0)
				{
					app.selSubPos = (app.selPos = 0);
					int num8;
					int num7 = num8 = this.leader_num_get(app);
					int param = 1;
					if (num8 == 1)
					{
						param = 0;
					}
					if (app.scr_hensu[1] < 90)
					{
						this.hard_key_init(app, 7, param, 0, 0, 0);
						return;
					}
					if (num7 < 3)
					{
						this.hard_key_init(app, 8, param, 0, num7 + 1, 0);
						return;
					}
					this.hard_key_init(app, 9, param, 0, 0, 0);
					return;
				}
				else if (app.selOpt == 1)
				{
					app.selSys = 0;
					this.sel_ctrl_sub_init(app, 0, app.selSys, app.player_max + 1, 1, 1);
					this.tactics_cur_init(app);
					return;
				}
			}
		}
		else
		{
			if (app.selOpt == 0)
			{
				this.menu_narabi_ctrl(app);
				return;
			}
			if (app.selOpt == 1)
			{
				this.menu_tactics_ctrl(app);
			}
		}
	}

	/// <summary>
	/// Draws a full-screen window, two 204x52 tab buttons at y=528 and x=164 and 588, and then the
	/// current tab's content.
	/// </summary>
	private void menu_senryaku_draw(GameLib app)
	{
		int num = this.tairetu_idx_get(app, 5);
		this.window_draw(app, 0, 0, 960, 532, 1, 0, 100, 100);
		for (int i = 0; i < 2; i++)
		{
			int x = 164 + i * 424;
			int y = 528;
			this.__setColor(app, 16777215);
			int col = 100;
			int win_mode = 64;
			// The selected tab gets yellow text and bit 16384 when sys_save[31] is nonzero and the
			// tab row has focus. Otherwise it gets bit 33554432.
			if (i == app.selOpt)
			{
				if (app.sys_save[31] != 0 && app.selOptSta == 0)
				{
					this.__setColor(app, 16776960);
					win_mode |= 16384;
				}
				else
				{
					win_mode |= 33554432;
				}
			}
			// Registers touch keys 34 and 35 for the tabs. Each tab's label comes from row 21 of
			// the string table.
			this.sys_key_req(34 + i, x, y, 204, 52, 1, 2);
			this.window_draw(app, x, y, 204, 52, win_mode, 0, col, 100);
			if (gameSystem.japan)
			{
				this.drawString_sub(app, this.menu_sel_ans_str_tbl[21][i], x + 102, y + 12, 1);
			}
			else
			{
				this.drawString_sub(app, this.e_menu_sel_ans_str_tbl[21][i], x + 102, y + 12, 1);
			}
		}
		if (app.selOpt == 0)
		{
			this.menu_narabi_draw(app);
			return;
		}
		if (app.selOpt == 1)
		{
			this.menu_tactics_draw(app);
		}
	}

	/// <summary>
	/// While an effect is drawing, back only sets menu_ret_snd_cancel_flg. A nonzero genCnt is
	/// cleared first. Otherwise the current tab's ret runs, and if it changed delegate_idx (left
	/// the menu), the cursor is reset to row 3 and the selection fields are cleared.
	/// </summary>
	private void menu_senryaku_ret(GameLib app)
	{
		if (app.efe_draw_flg == 0)
		{
			if (app.genCnt != 0)
			{
				app.genCnt = 0;
				return;
			}
			// This snapshot is what tells whether the tab's ret closed the menu.
			int old_delegate_idx = this.delegate_idx;
			if (app.selOpt == 0)
			{
				this.menu_narabi_ret(app);
			}
			else if (app.selOpt == 1)
			{
				this.menu_tactics_ret(app);
			}
			if (old_delegate_idx != this.delegate_idx)
			{
				app.image_ptn[1] = this.get_ply_ptn(app, app.scr_hensu[1219]);
				app.sftKeyChg2 = 0;
				app.selMnu = 3;
				this.sel_ctrl_sub_init(app, 2, app.selMnu, 10, 5, 1);
				app.selSys = (app.selGrp = (app.selOpt = 0));
				return;
			}
		}
		else
		{
			this.menu_ret_snd_cancel_flg = 1;
		}
	}

	/// <summary>
	/// Stores gamPha and the current bgm in the bk_ fields and builds the save list. It sets ttlDsp
	/// to 1 if the first value of any of the five save slots is nonzero. A ttlDsp of 0 dims and
	/// blocks entry 1. The cursor spans 7 entries, 4 per row.
	/// </summary>
	private void menu_sys_init(GameLib app)
	{
		app.sftKeyChg = 3;
		app.selSys = (app.selGrp = (app.selOpt = 0));
		app.bk_gamPha = app.gamPha;
		app.bk_bgm = this.shared_data.bgm_no;
		app.genCnt = 0;
		app.ttlDsp = 0;
		this.save_item_make(app);
		for (int i = 0; i < 5; i++)
		{
			if (app.sav_tmp_dat[i][0] != 0)
			{
				app.ttlDsp = 1;
				break;
			}
		}
		this.sel_ctrl_sub_init(app, 2, app.selSys, 7, 4, 1);
		this.add_menu(new gameSystem.Delegate(this.menu_sys_ctrl), new gameSystem.Delegate(this.menu_sys_draw), new gameSystem.Delegate(this.menu_sys_ret));
	}

	/// <summary>
	/// With no effect running, touch releases select an entry or an answer, and num acts as
	/// confirm. Confirm opens the entry's init, except entry 6, which opens a yes/no prompt with
	/// genCnt 1. While an effect runs, the effect is driven, and bit 128 ends it.
	/// </summary>
	private void menu_sys_ctrl(GameLib app)
	{
		int num = 0;
		if (app.efe_draw_flg == 0)
		{
			if ((app.joyCnt & 1225L) == 0L)
			{
				if (app.genCnt == 0)
				{
					if ((app.joyOldOffTrg & 4177920L) != 0L)
					{
						// A tap on an entry both selects and confirms it, whether or not the entry
						// was already selected.
						int idx = this.get_sc_key_idx(app.joyOldOffTrg & 4177920L);
						if (app.selSys != idx)
						{
							app.selSys = idx;
							this.sel_ctrl_sub_init(app, 2, app.selSys, 7, 4, 1);
							num = 1;
						}
						else
						{
							num = 1;
						}
					}
				}
				else if ((app.joyOldOffTrg & 49152L) != 0L)
				{
					int idx = this.get_sc_key_idx(app.joyOldOffTrg & 49152L);
					if (app.selAsk != idx)
					{
						app.selAsk = idx;
						// With touch_mode 0, tapping the other answer only moves the cursor and
						// plays a sound. Otherwise the tap also confirms.
						if (this.touch_mode == 0)
						{
							this.snd_req_sub(app, 23, 1);
						}
						else
						{
							num = 1;
						}
					}
					else
					{
						num = 1;
					}
				}
			}
			if ((app.joyTrg & 1024L) != 0L || num != 0)
			{
				// A locked entry returns before any sound is played.
				if (app.selSys == 1 && app.ttlDsp == 0)
				{
					return;
				}
				if (this.sub_menu_lock_chk(app, app.selSys) == 0)
				{
					return;
				}
				this.snd_req_sub(app, 24, 1);
				if (app.genCnt == 0)
				{
					if (app.selSys != 6)
					{
						app.not_flip_cnt = 1;
						app.selMnu = 10 + app.selSys;
						// The table index equals selSys. Slot 6 is null and is never called,
						// because entry 6 takes the prompt path below.
						gameSystem.Delegate[] array = new gameSystem.Delegate[]
						{
							new gameSystem.Delegate(this.menu_save_init),
							new gameSystem.Delegate(this.menu_load_init),
							new gameSystem.Delegate(this.menu_kizuna_init),
							new gameSystem.Delegate(this.menu_option_init),
							new gameSystem.Delegate(this.menu_zukan_init),
							new gameSystem.Delegate(this.menu_help_init),
							null
						};
						// selMnu 12 corresponds to selSys 2 (menu_kizuna_init), and
						// sys_menu_jump_flg is set before that init runs.
						if (app.selMnu == 12)
						{
							app.sys_menu_jump_flg = true;
						}
						array[app.selSys](app);
						return;
					}
					app.selAsk = 0;
					app.genCnt = 1;
					return;
				}
				else
				{
					// A nonzero answer starts effect 14, which finishes in the else branch below.
					// Answer 0 just closes the prompt.
					if (app.selAsk != 0)
					{
						this.efe_set(app, 14, 10, 0, 0, 0);
						return;
					}
					app.genCnt = 0;
					return;
				}
			}
			else
			{
				if (app.genCnt == 0)
				{
					num = app.selSys;
					app.selSys = this.sel_ctrl(app);
					// If sel_ctrl leaves the cursor on entry 3 while a bit of mask 9 is held, the
					// cursor is moved to entry 6 explicitly.
					if (num == app.selSys && app.selSys == 3 && (app.joyCnt & 9L) != 0L)
					{
						this.snd_req_sub(app, 23, 1);
						app.selSys = 6;
						this.sel_ctrl_sub_init(app, 2, app.selSys, 7, 4, 1);
						return;
					}
				}
				else if ((app.joyCnt & 192L) != 0L)
				{
					// Adding 1 and masking with 1 toggles the answer between 0 and 1.
					app.selAsk = (app.selAsk + 1 & 1);
					this.snd_req_sub(app, 23, 1);
				}
			}
		}
		else
		{
			this.disp_efe_ctrl(app);
			if ((app.efe_draw_flg & 128) != 0)
			{
				app.efe_draw_flg = 0;
				// selEqu 1 only clears itself. Otherwise, when btl_jump is set, a pending
				// btl_shouhi_agp_num is added through kakin_dat_add and reset. Then all menus
				// close and gamPha becomes 5.
				if (app.selEqu == 1)
				{
					app.selEqu = 0;
					return;
				}
				if (app.btl_jump != 0 && app.btl_shouhi_agp_num != 0)
				{
					this.kakin_dat_add(app, app.btl_shouhi_agp_num, 1);
					this.kakin_point_update(app);
					app.btl_shouhi_agp_num = 0;
				}
				this.kill_menu_ret_all(app);
				app.gamPha = 5;
			}
		}
	}

	private void menu_sys_draw(GameLib app)
	{
		if (app.genCnt == 0)
		{
			for (int i = 0; i < 7; i++)
			{
				// The second row is shifted by half a column. For example, i=5 gives x =
				// 154+172+86 = 412 and y = 236.
				int x = 154 + i % 4 * 172 + i / 4 * 86;
				int y = 96 + i / 4 * 140;
				int win_mode = 1;
				int col = 100;
				if (i == app.selSys && app.sys_save[31] != 0)
				{
					win_mode |= 16384;
				}
				// Locked entries are drawn at col 50 with grey text. Unlocked ones are white, or
				// yellow when the highlight bit is set.
				if ((i == 1 && app.ttlDsp == 0) || this.sub_menu_lock_chk(app, i) == 0)
				{
					col = col * 50 / 100;
				}
				this.window_draw(app, x, y, 140, 100, win_mode, 0, col, 100);
				int act_pat = 14 + i;
				// While a dialog is open, act_pat 0 is passed to the icon button instead of 14+i.
				if (app.dialogFlg != 0)
				{
					act_pat = 0;
				}
				this.draw_menu_icon_button(app, (int)this.fld_menu_idx_tbl[10 + i], x + 46, y + 8, 100, act_pat, 100, col, 10 + i, x, y, 140, 100);
				if (col == 100)
				{
					if ((win_mode & 16384) == 0)
					{
						this.__setColor(app, 16777215);
					}
					else
					{
						this.__setColor(app, 16776960);
					}
				}
				else
				{
					this.__setColor(app, 8947848);
				}
				if (gameSystem.japan)
				{
					this.drawString_sub(app, gameSystem.fld_menu_name_tbl[10 + i], x + 70, y + 60, 1);
				}
				else
				{
					this.drawString_sub(app, gameSystem.e_fld_menu_name_tbl[10 + i], x + 70, y + 60, 1);
				}
			}
		}
		else
		{
			// genCnt nonzero shows the yes/no window from table row 4, with selAsk marking the
			// answer.
			if (gameSystem.japan)
			{
				this.sel_window_draw(app, 5, 220, this.menu_sel_str_tbl[4], this.menu_sel_ans_str_tbl[4], 2, app.selAsk, 14, 0);
			}
			else
			{
				this.sel_window_draw(app, 5, 220, this.e_menu_sel_str_tbl[4], this.e_menu_sel_ans_str_tbl[4], 2, app.selAsk, 14, 0);
			}
		}
		if (app.efe_draw_flg != 0)
		{
			this.efe_draw(app);
		}
	}

	/// <summary>
	/// Uses the same gating as menu_senryaku_ret. It closes the prompt first, and otherwise
	/// restores the cursor to selMnu and kills the menu.
	/// </summary>
	private void menu_sys_ret(GameLib app)
	{
		if (app.efe_draw_flg == 0)
		{
			if (app.genCnt != 0)
			{
				app.genCnt = 0;
				return;
			}
			app.sftKeyChg2 = 0;
			this.sel_ctrl_sub_init(app, 2, app.selMnu, 10, 5, 1);
			app.selSys = (app.selGrp = (app.selOpt = 0));
			this.kill_menu();
			return;
		}
		else
		{
			this.menu_ret_snd_cancel_flg = 1;
		}
	}

	/// <summary>
	/// Resets the shop's phase, autosave and point-check fields. Mode 0 also clears isKoukokuClear,
	/// while mode 1, used by menu_kakin_save_init, keeps it.
	/// </summary>
	private void initKakinShop(GameLib app, int mode)
	{
		if (mode == 0)
		{
			this.isKoukokuClear = false;
		}
		this.indexAutoSaveKakinShop = -1;
		this.memoPhaseKakinShop = -1;
		this.isDrawButtonKakinPointShop = false;
		this.isCheckKakinPoint = false;
		this.actWaitGoKakinPointThread = false;
		this.retPhaGoKakinPointThread = -1;
	}

	private void exitKakinShop(GameLib app)
	{
		this.freeSaveChar(app);
		this.initKakinShop(app, 0);
	}

	/// <summary>
	/// Does nothing until indexAutoSaveKakinShop is set. The game time is read once, before
	/// startGameTime is reset, and used for both the chosen slot and slot 3. kakin_hensu is then
	/// saved and the notice starts.
	/// </summary>
	private void requestSaveKakinShop(GameLib app, bool bdraw = false)
	{
		int num = this.indexAutoSaveKakinShop;
		if (num != -1)
		{
			long time = this.now_get_game_time(app);
			app.startGameTime = currentTimeMillis();
			this.game_save(app, time, num);
			this.game_save(app, time, 3);
			this.data_idx_save_short(app, app.kakin_hensu, 6, 0, app.kakin_hensu.Length);
			this.kakin_point_update(app);
			this.requestNotifySaveNow(app, bdraw);
		}
	}

	/// <summary>
	/// Only phase 2 starts a check, recording the current total as the baseline for
	/// isBuyKakinPoint.
	/// </summary>
	private void startCheckKakinPoint(GameLib app, int pha)
	{
		if (pha == 2)
		{
			this.isCheckKakinPoint = true;
			this.memoKakinPoint = this.kakin_dat_get(app);
		}
	}

	private bool isBuyKakinPoint(GameLib app)
	{
		bool result = false;
		// Returns true only when a check is active, kakin_req_flg is 0 and the total has risen
		// above the baseline.
		if (this.isCheckKakinPoint && this.kakin_req_flg == 0 && this.memoKakinPoint < this.kakin_dat_get(app))
		{
			result = true;
		}
		return result;
	}

	private bool isKakinShop(GameLib app)
	{
		return app.kakin_shop_flg != 0;
	}

	private bool isActiveKoukoku(GameLib app)
	{
		return false;
	}

	private void menu_koukoku_clear_init(GameLib app)
	{
		this.menu_kakin_save_init(app);
		this.isKoukokuClear = true;
	}

	/// <summary>
	/// Opens the shop first if kakin_shop_flg is 0. Save mode, kakin_shop_flg 2, is entered only
	/// when sys_save[47] is nonzero.
	/// </summary>
	private void menu_kakin_save_init(GameLib app)
	{
		if (app.kakin_shop_flg == 0)
		{
			this.menu_kakin_init(app);
		}
		if (app.sys_save[47] != 0)
		{
			this.initKakinShop(app, 1);
			this.setupSaveChar(app);
			this.kakin_menu_save_init(app, 2);
			app.kakin_shop_flg = 2;
		}
	}

	private void returnKakinTopMenu(GameLib app)
	{
		app.sftKeyChg = 4;
		app.selSys = 0;
		this.kakin_sel_ctrl_init(app, app.selGrp);
	}

	private void changePhaseItemShop(GameLib app)
	{
		app.selItm = 2;
		app.selAsk = 0;
		app.keep_kakin_point = this.kakin_dat_get(app);
		// Copies the first 7000 scr_flg entries into mem_flg_btl after recording the point total.
		for (int i = 0; i < 7000; i++)
		{
			app.mem_flg_btl[i] = app.scr_flg[i];
		}
	}

	private void changePhaseKakinShop(GameLib app, int pha)
	{
		app.selGrp = pha;
		app.selSys = 1;
	}

	/// <summary>
	/// Remembers the current group as the return phase and switches to group 2. If sys_save[109]
	/// already has that group's bit, the jump is requested at once.
	/// </summary>
	private void changePhasePointShop(GameLib app)
	{
		this.memoPhaseKakinShop = app.selGrp;
		app.selGrp = 2;
		int bitSysKakinPointIn = this.getBitSysKakinPointIn(app.selGrp);
		if ((app.sys_save[109] & bitSysKakinPointIn) != 0)
		{
			this.requestGoKakinPointThread(app, app.selGrp, this.memoPhaseKakinShop);
		}
	}

	private void returnPhasePointShop(GameLib app)
	{
		// The memo allows only one level of return and is cleared when used. Without it, control
		// falls back to the top-level values used by returnKakinTopMenu.
		if (this.memoPhaseKakinShop != -1)
		{
			app.selGrp = this.memoPhaseKakinShop;
			this.memoPhaseKakinShop = -1;
			return;
		}
		app.selSys = 0;
		app.sftKeyChg = 4;
	}

	/// <summary>
	/// Maps group 2 to bit 1 and group 3 to bit 2. Any other group maps to 0, which makes
	/// goKakinPointThread skip the record.
	/// </summary>
	private int getBitSysKakinPointIn(int idx)
	{
		int result = 0;
		if (idx == 2)
		{
			result = 1;
		}
		else if (idx == 3)
		{
			result = 2;
		}
		return result;
	}

	private bool isWaitGoKakinPointThread()
	{
		return this.actWaitGoKakinPointThread;
	}

	/// <summary>
	/// Call this each frame. The jump waits until the save notice has cleared, that is, until
	/// codeNotifySaveNow is empty.
	/// </summary>
	private void checkWaitGoKakinPointThread(GameLib app)
	{
		if (this.actWaitGoKakinPointThread && !this.isDrawNotifySaveNow())
		{
			this.goKakinPointThread(app, this.retPhaGoKakinPointThread);
			this.actWaitGoKakinPointThread = false;
		}
	}

	/// <summary>
	/// kakin_jump_flg is 2 for group 3 and 1 otherwise. The save runs with the dimming overlay
	/// (bdraw true), and retPha is kept for the deferred goKakinPointThread.
	/// </summary>
	private void requestGoKakinPointThread(GameLib app, int selGrp, int retPha = -1)
	{
		if (retPha != -1)
		{
			app.selGrp = retPha;
		}
		else
		{
			app.selSys = 0;
		}
		if (selGrp == 3)
		{
			app.kakin_jump_flg = 2;
		}
		else
		{
			app.kakin_jump_flg = 1;
		}
		this.requestSaveKakinShop(app, true);
		this.actWaitGoKakinPointThread = true;
		this.retPhaGoKakinPointThread = retPha;
	}

	private void goKakinPointThread(GameLib app, int retPha = -1)
	{
		// kakin_req_flg becomes kakin_jump_flg + 5 unless review_flg is set or the flag is 3. A
		// return phase forces 6 and treats the phase as 2. For example, retPha -1 with selGrp 3
		// gives phase 3 and records bit 2.
		if (app.review_flg == 0 && app.kakin_jump_flg != 3)
		{
			this.kakin_req_flg = app.kakin_jump_flg + 5;
			this.back_draw_cnt = 3;
		}
		int num;
		if (retPha != -1)
		{
			this.kakin_req_flg = 6;
			app.selGrp = retPha;
			num = 2;
		}
		else
		{
			app.selSys = 0;
			num = app.selGrp;
		}
		app.kakin_jump_flg = 0;
		if (app.kakin_shop_flg == 0)
		{
			app.mnuFlg = 0;
			// Masking with -33 clears only the bit worth 32 in cptDrw.
			app.cptDrw &= -33;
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
			this.review_jump_set(app);
		}
		else
		{
			this.startCheckKakinPoint(app, num);
		}
		this.kakin_sel_ctrl_init(app, app.selGrp);
		int bitSysKakinPointIn = this.getBitSysKakinPointIn(num);
		// The visit bit is recorded, and the first 356 entries of sys_save are saved, only the
		// first time.
		if (bitSysKakinPointIn != 0 && (app.sys_save[109] & bitSysKakinPointIn) == 0)
		{
			app.sys_save[109] |= (sbyte)bitSysKakinPointIn;
			this.data_idx_save(app, app.sys_save, 0, 0, 356);
		}
	}

	private void initNotifySaveNow(GameLib app)
	{
		this.codeNotifySaveNow = string.Empty;
		this.timerNotifySaveNow = 0f;
	}

	/// <summary>
	/// The notice at (0,574) is set to alpha 0 instantly and then fades to 100 over 0.25 s, on a 1
	/// s timer. With bdraw, a full-screen black rect, offset by the screen origin, fades to 50.
	/// </summary>
	private void requestNotifySaveNow(GameLib app, bool bdraw = false)
	{
		gameSystem.Pos2Int pos = new gameSystem.Pos2Int(0, 574);
		gameSystem.Pos2Int sca = new gameSystem.Pos2Int(100, 100);
		int speType = 0;
		int alpDst = 100;
		int rgb = 16777215;
		this.codeNotifySaveNow = "NotifySaveNow";
		reqImgCtrl(this.codeNotifySaveNow, pos, sca, speType, rgb, 0f, "easeOutExpo");
		reqImgCtrl(this.codeNotifySaveNow, pos, sca, alpDst, rgb, 0.25f, "easeOutExpo");
		setTimer(ref this.timerNotifySaveNow, 1f);
		if (bdraw)
		{
			string key = "FillRect";
			pos = new gameSystem.Pos2Int(-this.screen_ofx, -this.screen_ofy);
			sca = new gameSystem.Pos2Int(this.screen_width, this.screen_height);
			speType = 0;
			alpDst = 50;
			rgb = 0;
			reqImgCtrl(key, pos, sca, speType, rgb, 0f, "easeOutExpo");
			reqImgCtrl(key, pos, sca, alpDst, rgb, 0.25f, "easeOutExpo");
		}
	}

	private bool isDrawNotifySaveNow()
	{
		// The notice is active while its code is non-empty. initNotifySaveNow and
		// ctrlNotifySaveNow clear it.
		return !this.codeNotifySaveNow.Equals(string.Empty);
	}

	/// <summary>
	/// Counts down the timer and draws the rect beneath the notice. Once 0.25 s or less remains and
	/// the target is still 100, both images fade to 0 over the remaining time. With the 1 s timer,
	/// that gives a 0.25 s fade-in, a hold and a 0.25 s fade-out.
	/// </summary>
	private void ctrlNotifySaveNow(GameLib app)
	{
		if (this.isDrawNotifySaveNow())
		{
			string text = "FillRect";
			countdownTimer(ref this.timerNotifySaveNow);
			gameSystem.ImgCtrl classImgCtrl = getClassImgCtrl(this.codeNotifySaveNow);
			gameSystem.ImgCtrl classImgCtrl2 = getClassImgCtrl(text);
			if (classImgCtrl != null)
			{
				if (classImgCtrl2 != null)
				{
					drawFillRect(classImgCtrl2);
				}
				this.drawNotifySaveNow(app, classImgCtrl);
				if (classImgCtrl.alpDst == 100 && this.timerNotifySaveNow <= 0.25f)
				{
					int speType = 0;
					reqImgCtrl(this.codeNotifySaveNow, classImgCtrl.pos, classImgCtrl.sca, speType, classImgCtrl.rgb, this.timerNotifySaveNow, "easeOutExpo");
					if (classImgCtrl2 != null)
					{
						reqImgCtrl(text, classImgCtrl2.pos, classImgCtrl2.sca, speType, classImgCtrl2.rgb, this.timerNotifySaveNow, "easeOutExpo");
					}
				}
			}
			// Both images are removed and the state is reset when the timer completes or the
			// notice image is gone.
			if (classImgCtrl == null || isCompletedTimer(ref this.timerNotifySaveNow))
			{
				offImgCtrl(this.codeNotifySaveNow);
				offImgCtrl(text);
				this.codeNotifySaveNow = string.Empty;
				this.timerNotifySaveNow = 0f;
			}
		}
	}
}

using UnityEngine;
using UnityEngine.UI;

public partial class gameSystem
{

	private short[][] ini_ply_data = new short[][] {	//[0..4 member, 8..10 S_SOUBI gear of members 0..2] {level, attribute x3, weapon, armor, accessory, 0, skill x9}; -1 = none
		new short[] { 0, 0, -1, -1, -1, -1, -1, 0, -1, -1, -1, -1, -1, -1, -1, -1, -1 },	// 0
		new short[] { 0, 1, -1, -1, -1, -1, -1, 0, -1, -1, -1, -1, -1, -1, -1, -1, -1 },	// 1
		new short[] { 0, 2, -1, -1, -1, -1, -1, 0, -1, -1, -1, -1, -1, -1, -1, -1, -1 },	// 2
		new short[] { 0, 3, -1, -1, -1, -1, -1, 0, -1, -1, -1, -1, -1, -1, -1, -1, -1 },	// 3
		new short[] { 0, 0, -1, -1, -1, -1, -1, 0, -1, -1, -1, -1, -1, -1, -1, -1, -1 },	// 4
		new short[] { 0, 0, -1, -1, -1, -1, -1, 0, -1, -1, -1, -1, -1, -1, -1, -1, -1 },	// 5
		new short[] { 0, 0, -1, -1, -1, -1, -1, 0, -1, -1, -1, -1, -1, -1, -1, -1, -1 },	// 6
		new short[] { 0, 0, -1, -1, -1, -1, -1, 0, -1, -1, -1, -1, -1, -1, -1, -1, -1 },	// 7
		new short[] { 0, 0, -1, -1, -1, -1, -1, 0, -1, -1, -1, -1, -1, -1, -1, -1, -1 },	// 8
		new short[] { 0, 1, -1, -1, -1, -1, -1, 0, -1, -1, -1, -1, -1, -1, -1, -1, -1 },	// 9
		new short[] { 0, 2, -1, -1, -1, -1, -1, 0, -1, -1, -1, -1, -1, -1, -1, -1, -1 },	// 10
	};

	private sbyte[][] ini_zoku_data = new sbyte[][] {	//[member 0..2][attribute] starting attribute level (0 = level 1)
		new sbyte[] { 0, 0, 0, 0 },
		new sbyte[] { 0, 0, 0, 0 },
		new sbyte[] { 0, 0, 0, 0 },
	};





	private short[] zoku_lv_idx = { 1057, 1065, 1073, 1081 };	//[attribute] scr_hensu base of the attribute level (+ member), see magic_lv_up_chk

	private short[][] otomon_para_tbl = make_otomon_para_tbl( 108, 23 );

	private int[] rainbow_col_tbl;

	private string[] ptk_text;

	private string[] e_ptk_text;


	private short[] default_sinraido = { 0, 0, 0, 0 };	//scr_hensu[19..22] at a new game


	private static string[] chr_name_tbl = { "アレン", "リナ", "ガルド", "ユウ", "ミア", "ロイ" };

	private static string[] e_chr_name_tbl = { "Allen", "Rina", "Gard", "Yuu", "Mia", "Roy" };

	private int drawDialog(GameLib app)
	{
		int ret = 0;
		if (app.dialogFlg != 0)
		{
			ret = 1;
			this.dialog(app, "rewrite");
			// A confirm press (bit 1024 of joyTrg or the release bit in joyOldOffTrg) closes the
			// dialog. Until then the method returns 1 each frame so callers can tell a dialog is
			// still up.
			if ((app.joyTrg & 1024L) != 0L || (app.joyOldOffTrg & 17179869184L) != 0L)
			{
				if (app.gamPha == 13 || app.gamPha == 10)
				{
					app.not_flip_cnt = 2;
				}
				app.diaSubStr = string.Empty;
				app.diaTtlStr = string.Empty;
				for (int i = 0; i < 2; i++)
				{
					app.dia_sub_str[i] = string.Empty;
				}
				app.dia_sub_str_col_num = 0;
				app.dia_str_col_num = 0;
				app.map_rewrite_flg = 1;
				app.dialogFlg = 0;
				app.dialog_disp_flg = 0;
				app.joy_wait = 5L;
				// When the dialog opened, dialog() saved sysTim into diaTim. Putting that value
				// back means time spent with the dialog open does not advance sysTim.
				app.sysTim = app.diaTim;
				// With bit 524288 set, selection is re-armed over the whole party and the soft
				// keys go to label 21. Otherwise the previous soft-key labels are queued to come
				// back.
				if ((app.mnuFlg & 524288) != 0)
				{
					app.sftKeyChg = app.sftKeyNum;
					app.sftKeyNum = 0;
					app.sftKeyChg2 = 21;
					app.sftKeyNum2 = 21;
					this.sel_ctrl_init(app, 2, app.selUse, (int)app.player_max);
					this.drag_ctrl_wait_set(0, 5);
				}
				else
				{
					app.sftKeyChg = app.sftKeyNum;
					app.sftKeyNum = 0;
					app.sftKeyChg2 = app.sftKeyNum2;
					app.sftKeyNum2 = 0;
					this.drag_ctrl_wait_set(0, 5);
					this.snd_req_sub(app, 24, 1);
					// After the dialog closes, a pending item or skill use is checked again. If it
					// can no longer be used, the use state is cleared below.
					if (app.item_use_mode != 0)
					{
						int usable = 0;
						if (app.item_use_mode == 1 || app.item_use_mode == 2 || app.item_use_mode == 7)
						{
							// Items whose first table column is 20 are counted with mode 1 of
							// get_have_item_num. All other items use mode 0.
							if ((this.item_dat_tbl[(int)app.use_item_num][0] != 20 && this.get_have_item_num(app, (int)app.use_item_num, 0) != 0) || (this.item_dat_tbl[(int)app.use_item_num][0] == 20 && this.get_have_item_num(app, (int)app.use_item_num, 1) != 0))
							{
								usable = 1;
								if (app.item_use_mode == 2)
								{
									this.sel_ctrl_init(app, 1, app.selUse, 2);
								}
								else if ((this.item_dat_tbl[(int)app.have_item_list[(int)app.itemIdx]][2] >= 31 && this.item_dat_tbl[(int)app.have_item_list[(int)app.itemIdx]][2] < 38) || this.item_dat_tbl[(int)app.have_item_list[(int)app.itemIdx]][2] == 74 || this.item_dat_tbl[(int)app.have_item_list[(int)app.itemIdx]][2] == 75 || this.item_dat_tbl[(int)app.have_item_list[(int)app.itemIdx]][2] == 37 || this.item_dat_tbl[(int)app.have_item_list[(int)app.itemIdx]][2] == 71 || this.item_dat_tbl[(int)app.have_item_list[(int)app.itemIdx]][2] == 70)
								{
									this.sel_ctrl_init(app, 1, app.selUse, (int)app.player_max);
								}
								else
								{
									this.sel_ctrl_init(app, 1, app.selUse, this.leader_num_get(app));
								}
							}
						}
						else if (app.item_use_mode == 5 || app.item_use_mode == 6)
						{
							// The use goes ahead when the shown member's value 6 is zero or less,
							// or when bit 1024 of their 1201 entry is set. Otherwise the user's SP
							// at 571 must cover the skill cost.
							if (this.chr_para_get(app, app.scr_hensu[430 + (int)app.show_chr], 6) <= 0 || (app.scr_hensu[1201 + (int)app.scr_hensu[430 + (int)app.show_chr]] & 1024) != 0)
							{
								usable = 1;
							}
							else if ((int)app.scr_hensu[571 + (int)app.use_item_chr] >= this.ace_shouhi_sp_get(app, this.btl_tidx_get(app, (int)app.use_item_chr), (int)this.skill_data_tbl[(int)app.use_item_num][0], (int)app.use_item_num))
							{
								usable = 1;
								if (app.item_use_mode == 6)
								{
									this.sel_ctrl_init(app, 1, app.selUse, 2);
								}
								else
								{
									this.sel_ctrl_init(app, 1, app.selUse, this.leader_num_get(app));
								}
							}
						}
						if (usable == 0)
						{
							// The mask -8321 clears exactly bits 128 and 8192 of mnuFlg and leaves
							// every other menu bit alone.
							app.mnuFlg &= -8321;
							app.use_item_num = -1;
							app.use_item_chr = -1;
							app.item_use_mode = 0;
							app.use_item_wait_cnt = 0;
							if (app.have_item_list_max <= 0)
							{
								app.selSys = 0;
							}
							app.sub_cock_draw_cancel_flg = 0;
						}
					}
				}
			}
		}
		return ret;
	}

	private bool isChangeEulaQuestion(GameLib app, int selNum)
	{
		bool result = false;
		// Selections 0, 1 and 2 all defer to the EULA check. Any other selection returns false.
		if (selNum != 0)
		{
			if (selNum != 1)
			{
				if (selNum == 2)
				{
					result = GSYS.eulaCheck();
				}
			}
			else
			{
				result = GSYS.eulaCheck();
			}
		}
		else
		{
			result = GSYS.eulaCheck();
		}
		return result;
	}

	private bool CheckGatyaTicket(GameLib app)
	{
		// num stays 0, so the stored marker is always the EVENT value itself.
		int num = 0;
		gameSystem.VersionData versionData = this.get_VersionData("EVENT");
		gameSystem.VersionData versionData2 = this.get_VersionData("DATE");
		if (versionData == null || versionData2 == null)
		{
			return false;
		}
		// sys_save[143] holds the last EVENT value that was handled, as an sbyte. EVENT values
		// have to fit in -128..127 or the cast wraps and this comparison stops holding.
		if ((int)app.sys_save[143] < versionData.value[0])
		{
			int i = versionData2.value[0];
			// A DATE value of 99 marks the event as handled without granting tickets. Zero or a
			// negative value changes nothing, so the check runs again next time.
			if (i == 99)
			{
				app.sys_save[143] = (sbyte)(versionData.value[0] + num);
				return false;
			}
			if (i > 0)
			{
				app.sys_save[143] = (sbyte)(versionData.value[0] + num);
				this.AddTicket(app, i);
				// ticket_num is what keeps GatyaTicketPhase on screen. It is also an sbyte, so
				// grants must fit in 127.
				app.ticket_num = (sbyte)i;
				return true;
			}
		}
		return false;
	}

	private void GatyaTicketPhase(GameLib app)
	{
		if ((app.joyOldOffTrg & 16384L) != 0L || (app.joyTrg & 1024L) != 0L)
		{
			this.snd_req_sub(app, 24, 1);
			app.ticket_num = 0;
			// The confirm bit is cleared here so the same press does not also act in the phase
			// that follows.
			app.joyTrg &= -1025L;
		}
		// Phase 6 is entered directly for selection 6. Any other remembered selection goes through
		// the normal title routing.
		if (app.ticket_num <= 0)
		{
			if (this.selNumMemEula == 6)
			{
				app.gamPha = 6;
			}
			else
			{
				this.changeNextPhasePhaTit(app, this.selNumMemEula, false);
			}
			return;
		}
		this.window_draw(app, 0, 0, 960, 640, 1, 0, 100, 100);
		this.__setColor(app, 16776960);
		this._fillRect(64, 220, 832, 2);
		this._fillRect(64, 340, 832, 2);
		this.setFont(0, 40);
		// Each rainbow colour is held for two frames. The counter wraps at twice the table length,
		// so the index stays in range.
		this.__setColor(app, this.rainbow_col_tbl[(int)app.rainbow_loop / 2]);
		if (gameSystem.japan)
		{
			this.drawString_sub(app, "ゴッドチケットプレゼント", 480, 40, 9);
		}
		else
		{
			this.drawString_sub(app, "■■ Premium Tickets ■■", 480, 40, 9);
		}
		app.rainbow_loop++;
		if ((int)app.rainbow_loop >= this.rainbow_col_tbl.Length * 2)
		{
			app.rainbow_loop = 0;
		}
		this.setFont(0, 30);
		this.__setColor(app, 16777215);
		if (gameSystem.japan)
		{
			this.drawStringCenter(string.Format("ゴッドチケットが{0}枚プレゼントされました！", this.get_str_large_num(app, (int)app.ticket_num, 1)), 480, 140);
		}
		else
		{
			this.drawStringCenter(string.Format("The party has received {0} Premium Tickets.", this.get_str_large_num(app, (int)app.ticket_num, 1)), 480, 140);
		}
		int num;
		int num2;
		if (gameSystem.japan)
		{
			// Extra lines start three rows below the headline, 30 px apart. With two lines they
			// land at y 230 and 260.
			num2 = this.ptk_text.Length;
			for (num = 0; num < num2; num++)
			{
				this.drawStringCenter(this.ptk_text[num], 480, 140 + (num + 3) * 30);
			}
		}
		else
		{
			num2 = this.e_ptk_text.Length;
			for (num = 0; num < num2; num++)
			{
				this.drawStringCenter(this.e_ptk_text[num], 480, 140 + (num + 3) * 30);
			}
		}
		this.__setColor(app, 16776960);
		if (gameSystem.japan)
		{
			// The leading full-width spaces push the label to the right inside a string that is
			// centred at 480.
			this.drawStringCenter("\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000なかまイベント\u3000", 480, 260);
			// After the loop, num equals the line count, so the footnote sits 16 px below the next
			// free row. With two lines that is 140 + 5*30 + 16 = 306.
			this.drawStringCenter("※ゴッドチケットはセーブファイル間で共有されます。", 480, 140 + (num + 3) * 30 + 16);
			this.draw_win_cur_area(app, 208, 536, 544, 80, 16388, 3, 100, 14);
			this.drawString_sub_key(app, "ＯＫ", 480, 561, 5, 14);
		}
		else
		{
			this.drawStringCenter("\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000Companion Event\u3000", 480, 260);
			this.drawStringCenter("※ Premium Tickets are shared between save files.", 480, 140 + (num + 3) * 30 + 16);
			this.draw_win_cur_area(app, 208, 536, 544, 80, 16388, 3, 100, 14);
			this.drawString_sub_key(app, "OK", 480, 561, 5, 14);
		}
	}

	private void changeNextPhasePhaTit(GameLib app, int selNum, bool isTitle)
	{
		// Maps a title-menu selection to its phase. A selection outside 0..5 changes nothing.
		if (selNum != 0)
		{
			if (selNum != 1)
			{
				if (selNum != 2)
				{
					if (selNum != 3)
					{
						if (selNum != 4)
						{
							if (selNum == 5)
							{
								app.gamPha = 80;
								app.title_jump = 1;
							}
						}
						else
						{
							app.help_idx = (app.help_sub_idx = 0);
							app.help_idx_sta = 0;
							app.sftKeyChg = 0;
							app.selMnu = 7;
							app.gamPha = 14;
							app.title_jump = 1;
							app.selSys = (app.selGrp = 3);
						}
					}
					else
					{
						app.sftKeyChg = 0;
						app.selOpt = 0;
						app.selOptSta = 0;
						app.gamPha = 17;
						app.selMnu = 7;
						app.title_jump = 1;
						app.selSys = (app.selGrp = 4);
					}
				}
				else
				{
					app.gamPha = 20;
					app.selMnu = 7;
					app.title_jump = 1;
					app.selSys = (app.selGrp = 1);
				}
			}
			else
			{
				// Starting a load first stops all audio and frees the title images before
				// game_load runs.
				this.bgm_stop(app);
				this.snd_stop(app, 0);
				this.image_delete(app, 1);
				this.image_delete(app, 2);
				this.image_delete(app, 9);
				this.image_delete(app, 3);
				this.image_delete(app, 10);
				this.game_load(app, 3);
				app.not_flip_cnt = 2;
			}
		}
		else
		{
			app.gamPha = 57;
			app.sftKeyChg = 3;
			this.icade_key_csr_init();
			this.sel_ctrl_init(app, 1, 1, 2);
		}
	}

	private void load_set(GameLib app, bool qflg)
	{
		for (int i = 0; i < 3; i++)
		{
			this.name_str_set(app, i);
		}
		this.name_str_set(app, 3);
		app.fldNum = -1;
		app.plaNum = -1;
		app.continue_flg = 1;
		app.gamPha = 11;
		app.mini_map_pos = 255;
		app.mini_map_wait = 0;
		// The current flags and variables are copied into mem_flg and mem_hensu as the reference
		// snapshot for the loaded game.
		for (int i = 0; i < 7000; i++)
		{
			app.mem_flg[i] = app.scr_flg[i];
		}
		for (int i = 0; i < 6000; i++)
		{
			app.mem_hensu[i] = app.scr_hensu[i];
		}
		app.sftKeyChg = 0;
		app.btl_jump = (app.title_jump = 0);
		app.image_ptn[1] = this.get_ply_ptn(app, (int)app.scr_hensu[1219]);
		app.startGameTime = this.currentTimeMillis();
		app.suspendTime = 0L;
		app.map_name_idx = -1;
		app.map_name_idx2 = -1;
		app.map_name_cancel = 0;
		app.map_name_pha = 0;
		app.battle_flg = false;
		// A quick load (qflg) leaves the stored menu selection and bk_gamPha as they are.
		if (!qflg)
		{
			if ((int)app.menu_sel < 5)
			{
				app.sys_save[4] = (sbyte)app.menu_sel;
				this.data_idx_save(app, app.sys_save, 0, 0, 356);
			}
			if (app.bk_gamPha == 34)
			{
				app.bk_gamPha = 21;
			}
		}
		// sys_save[25] mirrors scr_flg[140], the same pairing that game_data_init sets up.
		app.sys_save[25] = app.scr_flg[140];
		app.keep_data_chk_start = 1;
		app.debComIdx = 0;
		this.msg_rireki_init(app);
	}

	private int soft_all_chg_chk(GameLib app)
	{
		int pending = 0;
		// A value of -1 means no soft-key change is pending. The result is 1 only when both labels
		// are waiting to change.
		if (app.sftKeyChg != -1 && (int)app.sftKeyNum != app.sftKeyChg)
		{
			pending++;
		}
		if (app.sftKeyChg2 != -1 && (int)app.sftKeyNum2 != app.sftKeyChg2)
		{
			pending++;
		}
		if (pending > 1)
		{
			return 1;
		}
		return 0;
	}

	private void dialog(GameLib app, string bstr)
	{
		string text = string.Empty;
		int[] line_y = new int[]
		{
			310,
			310,
			310,
			310
		};
		int ofs_y = 0;
		int str_col = 16777215;
		if (app.dialogFlg == 0)
		{
			app.now_not_flip_flg = true;
			app.dialogFlg = 1;
		}
		this._setSoftLabel(app, 1, string.Empty);
		this._setSoftLabel(app, 0, string.Empty);
		// Any string other than "rewrite" only stores the text and timestamps the opening. Nothing
		// is drawn until a later "rewrite" call.
		if (bstr != "rewrite")
		{
			app.diaStr = bstr;
			app.joy_wait = 5L;
			app.diaTim = app.sysTim;
			return;
		}
		text = app.diaStr;
		app.dialog_disp_flg = 1;
		int num3 = 16;
		int str_x;
		// When a sub-string is present, the block moves up 15 px, or 30 px once dia_sub_str[0] has
		// content (more than one character in English).
		if (app.diaSubStr.Length > 0)
		{
			num3 += 16;
			if (gameSystem.japan)
			{
				ofs_y = -15;
				if (app.dia_sub_str[0].Length > 0)
				{
					ofs_y = -30;
				}
			}
			else
			{
				ofs_y = -15;
				if (app.dia_sub_str[0].Length > 1)
				{
					ofs_y = -30;
				}
			}
		}
		int str_type = 0;
		int width;
		// In phase 0 the dialog is drawn on a plain black screen and centred by width. Elsewhere
		// it draws over the current scene at x 480.
		if (app.gamPha == 0)
		{
			this.__setColor(app, 0);
			this._fillRect(0, 0, 960, 640);
			if (app.draw_gage_flg != 0)
			{
				this.draw_gage(app, app.draw_gage_len);
			}
			width = this.get_str_width(text);
			if (num3 != 24)
			{
				int subWidth = this.get_str_width(app.diaSubStr);
				if (width < subWidth)
				{
					width = subWidth;
				}
			}
			str_x = (960 - width) / 2;
			this.__setColor(app, 16777215);
		}
		else
		{
			if (app.gamPha == 13)
			{
				this.gctrl_v2_ctrl_draw(app);
			}
			if (app.mnuFlg != 0)
			{
				app.cptDrw |= app.mnuFlg;
			}
			if (app.scr_hensu[462] != 0)
			{
				this.select_shop_item(app, (int)app.scr_hensu[462]);
			}
			this.cock_disp(app);
			this.back_mesh_draw(app);
			if (app.dialogFlg == 1)
			{
				this.window_draw(app, 0, 220, 960, 216, 1, 0, 100, 100);
				// The cursor picture changes every 4 frames through 5 patterns. For example,
				// diaTim 13 gives pattern 403.
				this.draw_ptn(app, 177, 902, 400 + app.diaTim / 4 % 5);
				str_x = 480;
				str_type = 5;
				this.setHutiColor(app, 0);
				str_col = 16776960;
				if (app.dia_str_col_num != 0)
				{
					str_type = 1;
					str_col = 16777215;
				}
				// Setting -1 skips both colour changes below, so sub-lines keep the main text
				// colour.
				app.dia_sub_str_col_num = -1;
				this.sys_key_req(34, -this.screen_ofx, -this.screen_ofy, this.screen_width, this.screen_height, 1, 2);
			}
			else if (app.dialogFlg == 2)
			{
				this.back_mesh_draw(app);
				this.window_draw(app, 0, 220, 960, 216, 1, 0, 100, 100);
				this.draw_ptn(app, 177, 902, 400 + app.diaTim / 4 % 5);
				str_x = 480;
				str_type = 5;
				this.setHutiColor(app, 0);
				str_col = 16776960;
				if (app.dia_str_col_num != 0)
				{
					str_type = 1;
					str_col = 16777215;
				}
				app.dia_sub_str_col_num = -1;
				this.sys_key_req(34, -this.screen_ofx, -this.screen_ofy, this.screen_width, this.screen_height, 1, 2);
			}
			else if (app.dialogFlg == 3)
			{
				this.back_mesh_draw(app);
				this.window_draw(app, 0, 220, 960, 216, 1, 0, 100, 100);
				this.draw_ptn(app, 177, 902, 400 + app.diaTim / 4 % 5);
				str_x = 480;
				str_type = 5;
				this.setHutiColor(app, 0);
				str_col = 16776960;
				if (app.dia_str_col_num != 0)
				{
					str_type = 1;
					str_col = 16777215;
				}
				app.dia_sub_str_col_num = -1;
				this.sys_key_req(34, -this.screen_ofx, -this.screen_ofy, this.screen_width, this.screen_height, 1, 2);
			}
			else
			{
				this.back_mesh_draw(app);
				this.window_draw(app, 0, 220, 960, 216, 1, 0, 100, 100);
				this.draw_ptn(app, 177, 902, 400 + app.diaTim / 4 % 5);
				str_x = 480;
				str_type = 5;
				this.setShadowColor(app, 0);
				str_col = 16776960;
				if (app.dia_str_col_num != 0)
				{
					str_type = 1;
					str_col = 16777215;
				}
				app.dia_sub_str_col_num = -1;
				this.sys_key_req(34, -this.screen_ofx, -this.screen_ofy, this.screen_width, this.screen_height, 1, 2);
			}
			app.diaTim++;
		}
		this.setFont(0, 30);
		this.__setColor(app, str_col);
		// dialogFlg must be 1..4 because it indexes the four-entry array minus one.
		this.drawString_sub(app, text, str_x, line_y[app.dialogFlg - 1] + ofs_y, str_type);
		if (num3 != 16)
		{
			this.drawString_sub(app, app.diaSubStr, str_x, line_y[app.dialogFlg - 1] + 32 + ofs_y, str_type);
		}
		if (app.dia_sub_str_col_num == 0)
		{
			this.__setColor(app, 16766498);
		}
		else if (app.dia_sub_str_col_num != -1)
		{
			this.__setColor(app, 16777215);
		}
		for (int i = 0; i < 2; i++)
		{
			if (app.dia_sub_str[i].Length > 0)
			{
				// Sub-lines go two and three rows below the main text, at 374 and 406 before the
				// offset.
				this.drawString_sub(app, app.dia_sub_str[i], str_x, line_y[app.dialogFlg - 1] + (i + 2) * 32 + ofs_y, str_type);
			}
		}
		if (app.diaTtlStr.Length > 0)
		{
			this.window_draw(app, 180, 192, 600, 56, 1, 0, 100, 100);
			this.drawString_sub(app, app.diaTtlStr, 480, 204, 1);
		}
	}

	private void otomon_job_bonus_all_fast_set(GameLib app, int job)
	{
		int total = 0;
		// Only creatures whose bit (index + 1) is set in the 8-entry bitset at 3751 count toward
		// the total.
		for (int i = 0; i < 108; i++)
		{
			if (this.sint_bit_get(app, app.scr_hensu, 3751, 8, i + 1) != 0 && (int)this.otomon_para_tbl[i][14] == job)
			{
				// Each creature adds (value + 2) / 10. A value of 8 gives 1, and 18 gives 2.
				total += ((int)app.scr_hensu[3759 + i] + 2) / 10;
			}
		}
		app.scr_hensu[4705 + job] = (short)total;
	}

	private void otomon_job_bonus_fast_set(GameLib app, int otomon_idx)
	{
		// This overwrites the whole job total with this one creature's share. Any shares from
		// other creatures of the same job are dropped.
		app.scr_hensu[4705 + (int)this.otomon_para_tbl[otomon_idx][14]] = (short)(((int)app.scr_hensu[3759 + otomon_idx] + 2) / 10);
	}

	private void otomon_job_bonus_reset(GameLib app, int otomon_idx)
	{
		int job = (int)this.otomon_para_tbl[otomon_idx][14];
		// Compares the share before and after a one-step increase. For example, a value of 8 gives
		// 0 before and 1 after, so the total is adjusted only when a step boundary is crossed.
		int old_share = ((int)app.scr_hensu[3759 + otomon_idx] - 1 + 2) / 10;
		int new_share = ((int)app.scr_hensu[3759 + otomon_idx] + 2) / 10;
		if (old_share != new_share)
		{
			// If subtracting would drive the total below zero, it is rebuilt from all creatures
			// instead.
			if ((int)app.scr_hensu[4705 + job] - old_share < 0)
			{
				this.otomon_job_bonus_all_fast_set(app, job);
				return;
			}
			app.scr_hensu[4705 + job] -= (short)old_share;
			app.scr_hensu[4705 + job] += (short)new_share;
		}
	}

	private int otomon_para_get(GameLib app, int otomon_idx, int get_para, int mode)
	{
		int val = (int)this.otomon_para_tbl[otomon_idx][get_para];
		// For parameters 1..5, mode -1 returns the table value alone. Mode 0 adds the value at
		// 4567 divided by 10, any other mode returns only that part, and 99 earns one extra point
		// (99 gives 10).
		if (get_para >= 1 && get_para <= 5)
		{
			if (mode != -1)
			{
				if (mode == 0)
				{
					val += (int)(app.scr_hensu[4567 + otomon_idx] / 10);
				}
				else
				{
					val = (int)(app.scr_hensu[4567 + otomon_idx] / 10);
				}
				if (app.scr_hensu[4567 + otomon_idx] == 99)
				{
					val++;
				}
			}
		}
		else if (get_para == 17)
		{
			// Growth is the stat_tbl row value times the creature's growth percentage. For
			// example, base 100 plus 50 at 80% gives 140, and a value of 10 at 3759 then adds 14.
			val += (int)this.stat_tbl[(int)app.scr_hensu[3759 + otomon_idx]][2] * this.lvup_par_tbl[(int)this.otomon_para_tbl[otomon_idx][16]] / 100;
			int base_val = val;
			val += base_val * (int)app.scr_hensu[3759 + otomon_idx] / 100;
			if (mode == 0)
			{
				val += base_val * (int)app.scr_hensu[4705 + (int)this.otomon_para_tbl[otomon_idx][14]] / 100;
				val += (int)(app.scr_hensu[4567 + otomon_idx] * 2) + (int)app.scr_hensu[3759 + otomon_idx];
			}
			else if (mode == 1)
			{
				// Mode 1 keeps only the bonus part: the job percentage of the pre-level value,
				// plus twice the 4567 value.
				val = base_val * (int)app.scr_hensu[4705 + (int)this.otomon_para_tbl[otomon_idx][14]] / 100;
				val += (int)(app.scr_hensu[4567 + otomon_idx] * 2);
			}
		}
		else if (get_para == 19)
		{
			val += (int)this.stat_tbl[(int)app.scr_hensu[3759 + otomon_idx]][4] * this.lvup_par_tbl[(int)this.otomon_para_tbl[otomon_idx][18]] / 100;
			int base_val = val;
			val += base_val * (int)app.scr_hensu[3759 + otomon_idx] / 100;
			if (mode == 0)
			{
				val += base_val * (int)app.scr_hensu[4705 + (int)this.otomon_para_tbl[otomon_idx][14]] / 100;
				val += (int)(app.scr_hensu[4567 + otomon_idx] * 2);
			}
			else if (mode == 1)
			{
				val = base_val * (int)app.scr_hensu[4705 + (int)this.otomon_para_tbl[otomon_idx][14]] / 100;
				val += (int)(app.scr_hensu[4567 + otomon_idx] * 2);
			}
		}
		return val;
	}

	private void game_data_init(GameLib app)
	{
		app.plyIdx = 0;
		// Both arrays are cleared first because the setup calls below write into scr_hensu.
		for (int i = 0; i < 7000; i++)
		{
			app.scr_flg[i] = 0;
		}
		for (int i = 0; i < 6000; i++)
		{
			app.scr_hensu[i] = 0;
		}
		this.sint_set(app, app.scr_hensu, 469, 3000);
		this.wep_work_init(app);
		this.bcombo_data_init(app);
		for (int i = 0; i < 3; i++)
		{
			app.scr_hensu[899 + i] = (short)this.ini_ply_data[i][0];
			app.scr_hensu[675 + i] = -1;
			app.scr_hensu[683 + i] = -1;
			app.scr_hensu[691 + i] = -1;
			app.scr_hensu[627 + i] = -1;
			app.scr_hensu[755 + i] = -1;
			app.scr_hensu[1025 + i * 4] = (short)this.ini_ply_data[i][1];
			app.scr_hensu[1026 + i * 4] = (short)this.ini_ply_data[i][2];
			app.scr_hensu[1027 + i * 4] = (short)this.ini_ply_data[i][3];
			app.scr_hensu[1028 + i * 4] = -1;
			app.scr_hensu[699 + i] = 0;
			app.scr_hensu[1145 + i] = 0;
			app.scr_hensu[1153 + i] = 0;
			this.lvup_dat_set(app, i, 2);
			// A negative equipment entry means that slot starts empty.
			if (this.ini_ply_data[i][4] >= 0)
			{
				this.item_soubi(app, 0, -1, i, (int)this.ini_ply_data[i][4], 0);
			}
			if (this.ini_ply_data[i][5] >= 0)
			{
				this.item_soubi(app, 1, -1, i, (int)this.ini_ply_data[i][5], 0);
			}
			if (this.ini_ply_data[i][6] >= 0)
			{
				this.item_soubi(app, 2, -1, i, (int)this.ini_ply_data[i][6], 0);
			}
			for (int j = 8; j <= 16; j++)
			{
				if (this.ini_ply_data[i][j] >= 0)
				{
					// Skill bits are 1-based, so the table index is shifted by one.
					this.sint_bit_set(app, app.scr_hensu, 763 + i * 15, 15, (int)(this.ini_ply_data[i][j] + 1), 1);
				}
			}
			this.sint_set2(app, app.scr_hensu, 555 + i, 1276 + i, this.chr_para_get(app, i, 8));
			// Current SP starts as the sum of the three parts at 579, 715 and 891.
			app.scr_hensu[571 + i] = (short)((int)app.scr_hensu[579 + i] + (int)app.scr_hensu[715 + i] + (int)app.scr_hensu[891 + i]);
			for (int j = 0; j < 4; j++)
			{
				app.scr_hensu[(int)this.zoku_lv_idx[j] + i] = (short)this.ini_zoku_data[i][j];
				app.scr_hensu[587 + i + j * 8] = 0;
			}
			if (i < 3)
			{
				if (gameSystem.japan)
				{
					app.ply_name_tbl[i] = gameSystem.chr_name_tbl[i];
				}
				else
				{
					app.ply_name_tbl[i] = gameSystem.e_chr_name_tbl[i];
				}
				this.name_data_set(app, app.ply_name_tbl[i], i);
			}
			app.scr_hensu[1174 + i] = 2;
			app.scr_hensu[937 + i] = 0;
			app.scr_hensu[945 + i] = 0;
			app.scr_hensu[929 + i] = 0;
			app.scr_hensu[1145 + i] = 2;
			for (int j = 0; j < 10; j++)
			{
				app.scr_hensu[4335 + j * 10 + i] = (short)i;
			}
			app.scr_hensu[4456 + i] = -1;
		}
		// Slots 3..7 start with the same empty markers as the first three members.
		for (int i = 3; i < 8; i++)
		{
			app.scr_hensu[675 + i] = -1;
			app.scr_hensu[683 + i] = -1;
			app.scr_hensu[691 + i] = -1;
			app.scr_hensu[627 + i] = -1;
			app.scr_hensu[755 + i] = -1;
			app.scr_hensu[937 + i] = 0;
			app.scr_hensu[945 + i] = 0;
			app.scr_hensu[929 + i] = 0;
			app.scr_hensu[1145 + i] = 2;
		}
		for (int i = 0; i < 8; i++)
		{
			app.scr_hensu[953 + i] = 100;
			app.scr_hensu[961 + i] = 30;
		}
		for (int i = 0; i < this.default_sinraido.Length; i++)
		{
			app.scr_hensu[19 + i] = this.default_sinraido[i];
		}
		if (gameSystem.japan)
		{
			app.ply_name_tbl[3] = gameSystem.chr_name_tbl[3];
		}
		else
		{
			app.ply_name_tbl[3] = gameSystem.e_chr_name_tbl[3];
		}
		this.name_data_set(app, app.ply_name_tbl[3], 3);
		app.scr_hensu[409] = 0;
		app.scr_hensu[410] = 3;
		app.scr_hensu[411] = 1;
		app.scr_hensu[408] = -1;
		app.scr_hensu[4235] = -1;
		app.scr_hensu[4236] = -1;
		app.scr_hensu[4237] = -1;
		app.scr_hensu[436] = 9999;
		app.scr_hensu[454] = 9999;
		app.scr_hensu[460] = 0;
		app.scr_flg[140] = 0;
		// Writes the sys save at once, so the cleared flag persists even before the first game
		// save.
		app.sys_save[25] = app.scr_flg[140];
		this.data_idx_save(app, app.sys_save, 0, 0, 356);
		app.scr_hensu[421] = 0;
		app.scr_hensu[1275] = app.scr_hensu[421];
		app.scr_hensu[1248] = 0;
		this.sint_bit_set(app, app.scr_hensu, 473, 3, 1, 1);
		for (int i = 0; i < 6; i++)
		{
			app.scr_hensu[430 + i] = -1;
			app.scr_hensu[1211 + i] = -1;
		}
		for (int i = 0; i < 108; i++)
		{
			app.scr_hensu[3759 + i] = (short)((int)this.otomon_para_tbl[i][15] - 1);
			// The next-skill threshold is looked up from each creature's starting value set just
			// above.
			app.scr_hensu[4459 + i] = this.ply_next_skill_lv[(int)app.scr_hensu[3759 + i]];
		}
		for (int i = 0; i < 40; i++)
		{
			app.scr_hensu[1396 + i] = 2;
			app.scr_hensu[1436 + i] = 50;
		}
		for (int i = 0; i < 6; i++)
		{
			app.scr_hensu[3483 + i] = -1;
			app.scr_hensu[3489 + i] = -1;
		}
		for (int i = 4365; i < 4455; i++)
		{
			app.scr_hensu[i] = -1;
		}
		for (int i = 4675; i < 4705; i++)
		{
			app.scr_hensu[i] = -1;
		}
		// The party slot list was filled with -1 above. Slot 0 is then given member 0.
		app.scr_hensu[430] = 0;
		app.scr_hensu[1211] = 0;
		app.encounter_init_flg = 1;
		app.scr_hensu[271] = 99;
		app.scr_hensu[420] = -1;
		app.scr_hensu[554] = 0;
		app.scr_hensu[923] = 100;
		app.scr_hensu[1161] = 0;
		this.have_item_list_init(app);
		this.effect_work_init();
		app.scr_flg[60] = 1;
		app.scr_flg[101] = 0;
		app.keep_data_chk_start = 1;
		app.ship_chk_cancel = 0;
		app.gchr_talk_id = -1;
		app.scr_hensu[3495] = (short)(this.ply_next_skill_lv[0] * 2);
		app.scr_hensu[3496] = (short)(this.ply_next_skill_lv[0] * 2);
		this.tbox_SysGet(app);
		if ((int)app.sys_save[140] != 0 && this.get_have_item_num(app, 239, 0) == 0)
		{
			this.item_chk(app, 239, 1);
		}
		// Tickets live in the sys save and are shared across save files, so a new game receives
		// them as item 245.
		if (this.GetTicket(app) != 0)
		{
			this.item_dat_set2(app, 245, this.GetTicket(app));
		}
		if ((int)app.sys_save[193] != 0)
		{
			this.item_dat_set2(app, 266, (int)app.sys_save[193]);
		}
		this.rireki_trophy_housyuu_init(app);
		if (this.shared_data.crack_flg == 0)
		{
			app.scr_flg[29] = 0;
		}
		else
		{
			app.scr_flg[29] = 1;
		}
		app.scr_hensu[39] = 0;
		app.scr_flg[185] = 0;
		app.scr_flg[133] = 99;
		// scr_flg[185] is 2 when crack_flg is set, otherwise 1 when sys_save[32] is non-zero,
		// otherwise 0.
		if (this.shared_data.crack_flg != 0)
		{
			app.scr_flg[185] = 2;
		}
		else if ((int)app.sys_save[32] != 0)
		{
			app.scr_flg[185] = 1;
		}
		app.scr_flg[137] = 1;
		app.scr_flg[177] = 1;
		this.shop_random_wep_reset(app);
	}
}

public partial class gameSystem
{
	/// <summary>
	/// Frame driver for the whole game. Each call does message and dialog housekeeping first. It
	/// then either steps the resource loader chosen by get_res_mode and returns, or advances sysTim
	/// and dispatches on app.gamPha. Each phase draws its screen, reads input and assigns the next
	/// phase. After the switch the soft-key labels are updated and any deferred dialog is drawn.
	/// Several early returns skip the phase switch and everything after it for that call: the first
	/// call, back_draw_cnt, game_center_ctrl, an active immediate dialog, and the loader.
	/// </summary>
	void paint_sub(GameLib app)
	{
		int i;
		int j;
		// While msg_show_flg is positive it only counts down. The initBustupPosition/bup_set reset
		// and the msg_skip_wait refresh run only on calls where it is already zero.
		if (msg_show_flg > 0)
		{
			msg_show_flg--;
		}
		else
		{
			if (msg_bust_clr_flg != 0)
			{
				initBustupPosition(app);
				bup_set(app, 0, 3);
			}
			msg_skip_wait = 5;
		}
		// The very first call only sets init_flg and draws the start screen. No phase logic runs
		// until the next call.
		if (app.init_flg == 0)
		{
			app.init_flg = 1;
			init_start_draw(1);
			return;
		}
		// back_draw_cnt forces whole frames of plain fill with no game logic, one count per frame.
		// The same counter is tested again after the switch, so a count set by a phase also blanks
		// the rest of that frame.
		if (back_draw_cnt > 0)
		{
			__setColor(app, 0);
			_fillRect(0, 0, 960, 640);
			back_draw_cnt--;
			return;
		}
		// A nonzero result from game_center_ctrl takes the frame over and skips everything below.
		if (game_center_ctrl(app) != 0)
		{
			return;
		}
		setFont(0, KEY_DIR_16);
		key_proc(app);
		if (app.keep_data_chk_start != 0)
		{
			chr_soubi_keep(app);
		}
		zoom_normal_flg = 0;
		// There are two dialog modes. With dialog_draw_out at zero, the dialog is handled here
		// before the phase code, and a nonzero drawDialog result consumes the whole frame.
		// Otherwise the dialog is drawn at the end of the frame. While dialogFlg is set, every
		// input word is zeroed here so the phase below sees no input, and dialog_trg keeps the
		// trigger bits captured before the reset.
		if (dialog_draw_out == 0)
		{
			dialog_trg = app.joyTrg;
			if (drawDialog(app) != 0)
			{
				return;
			}
		}
		else if (app.dialogFlg != 0)
		{
			dialog_trg = app.joyTrg;
			app.joyPad = (app.joy_mem = (app.joy_wait = (app.joyCntPadCnt = (app.joyCntPad = (app.joyCnt = (app.joyOld = (app.joyTrg = (app.joy = 0L))))))));
		}
		// Loader mode: get_res_mode selects a row of get_res_mode_tbl (1 is set by start-up phase
		// 0, 2 by phase 11), and get_res_mode_idx walks that row's step codes. While the mode is
		// nonzero the phase switch never runs and sysTim stays frozen; curTim counts the loader's
		// own frames instead.
		if (app.get_res_mode != 0)
		{
			shared_data.sys_window_flg = KEY_DIR_18;
			// Codes 1, 2, 3 and 7 fall through to 9 within one frame. Each case in that chain
			// advances the index by one and raises draw_gage_len in steps of 90, up to 360; code 3
			// also loads three font sets and sets datIni. Code 9 holds the gauge at 360 without
			// moving the index.
			switch (get_res_mode_tbl[app.get_res_mode - 1][app.get_res_mode_idx])
			{
			case 1:
				app.curTim = app.sysTim;
				app.draw_gage_len = 0;
				app.get_res_mode_idx++;
				goto case 2;
			case 2:
				app.draw_gage_len = 90;
				app.get_res_mode_idx++;
				goto case 3;
			case 3:
				char_font_set(app, 1);
				char_font_set(app, SYS_KEY_BUTTON_ON);
				char_font_set(app, 2);
				app.datIni = 1;
				app.draw_gage_len = 180;
				app.get_res_mode_idx++;
				goto case 7;
			case 7:
				app.draw_gage_len = 270;
				app.get_res_mode_idx++;
				goto case 9;
			case 9:
				app.draw_gage_len = 360;
				break;
			// Code 11 restarts curTim and the gauge at 0, advances the index, then shares code 8's
			// wait.
			case 11:
				app.curTim = app.sysTim;
				app.draw_gage_len = 0;
				app.get_res_mode_idx++;
				goto case 8;
			// When code 8 is reached directly, this decrement cancels the general increment below.
			// The index therefore holds on this step for as long as coroutine_pha is 1; any other
			// value lets the row advance.
			case 8:
				if (coroutine_pha == 1)
				{
					app.get_res_mode_idx--;
				}
				break;
			}
			// Code 4 ends a row. The index advances every frame except when it already sits on a
			// 4, so it parks there until the exit test below passes.
			if (get_res_mode_tbl[app.get_res_mode - 1][app.get_res_mode_idx] != 4)
			{
				app.get_res_mode_idx++;
			}
			// Mode 1 redraws the start screen. Other modes fill the screen with one of two color
			// values chosen by scr_flg[101], and draw the animated loading indicator only when
			// that flag is 0.
			if (app.get_res_mode == 1)
			{
				init_start_draw(1);
			}
			else
			{
				if (app.scr_flg[101] == 2)
				{
					__setColor(app, 16777215);
				}
				else
				{
					__setColor(app, 0);
				}
				_fillRect(0, 0, 960, 640);
				if (app.scr_flg[101] == 0)
				{
					draw_now_loading(app, app.curTim, icade_col_par_get_sub(1, app.curTim));
				}
			}
			// Leaving the loader waits until curTim and sysTim agree modulo 8, which takes at most
			// 8 more frames; sysTim then takes curTim's value, so its value modulo 8 is unchanged.
			// Example: sysTim 40 and curTim 45 exit when curTim reaches 48, and sysTim becomes 48.
			// -33 is ~32, so bit 32 of sys_window_flg is cleared.
			if (get_res_mode_tbl[app.get_res_mode - 1][app.get_res_mode_idx] == 4 && app.sysTim % 8 == app.curTim % 8)
			{
				app.get_res_mode = 0;
				app.get_res_mode_idx = 0;
				shared_data.sys_window_flg &= -33;
				app.sysTim = app.curTim;
			}
			app.curTim++;
			return;
		}
		// On normal frames sysTim is the master counter. curTim cycles 0, 1, 2, changing every 2
		// frames; curTim2 does the same every 8 frames. Example: sysTim 10 gives curTim 2 and
		// curTim2 1.
		app.sysTim++;
		app.curTim = app.sysTim / 2 % 3;
		app.curTim2 = app.sysTim / 8 % 3;
		app.key_pad_chg_draw = 0;
		// While pad_chg_wait counts down, touch positions and the pending walk target are cleared
		// on every frame.
		if (app.pad_chg_wait != 0)
		{
			touch_pos_clr();
			ply_next_pos_init(app);
			app.pad_chg_wait--;
		}
		// A queued twitter_req starts only when both request states are idle, the script is
		// neither locked nor waiting on a message, and scr_flg[227] is raised. The first slot
		// whose scr_flg (223 to 226) is 1 and whose sys_save flag (77 to 80) is still 0 is sent as
		// request 4 to 7. At most one goes per raise, because scr_flg[227] is cleared whichever
		// inner branch ran.
		if (twitter_req_stat == 0 && reward_req_stat == 0 && !Scr_lock_chk(app) && app.scr_msg_wait == 0 && app.scr_flg[227] == 1)
		{
			if (app.sys_save[77] == 0 && app.scr_flg[223] == 1)
			{
				twitter_req(app, 4);
			}
			else if (app.sys_save[78] == 0 && app.scr_flg[224] == 1)
			{
				twitter_req(app, 5);
			}
			else if (app.sys_save[79] == 0 && app.scr_flg[225] == 1)
			{
				twitter_req(app, 6);
			}
			else if (app.sys_save[80] == 0 && app.scr_flg[226] == 1)
			{
				twitter_req(app, 7);
			}
			app.scr_flg[227] = 0;
		}
		else if (twitter_req_stat != 0)
		{
			twitter_ctrl(app);
		}
		if (reward_req_stat != 0)
		{
			reward_ctrl(app);
		}
		// Phase dispatch. Setup phases usually assign the next phase and jump into its case with
		// goto, so initialisation and the first drawn frame of the next phase happen in the same
		// call.
		switch (app.gamPha)
		{
		// Phase 0 runs a chain on gamMod: open the record store, load system data and random seeds
		// or reset everything, write the created marker, then arm loader mode 1 and move to phase
		// 9.
		case 0:
			_setSoftLabel(app, 0, string.Empty);
			app.sftKeyChg = -1;
			app.sftKeyNum = 0;
			_setSoftLabel(app, 1, string.Empty);
			app.sftKeyChg2 = -1;
			app.sftKeyNum2 = 0;
			__setColor(app, 0);
			_fillRect(0, 0, 960, 640);
			init_start_draw(1);
			__setColor(app, 16777215);
			switch (app.gamMod)
			{
			case 0:
				shared_data.sys_window_flg = 2;
				app.gamMod = KEY_DIR_6;
				goto case 20;
			case 20:
				// If _initRecordStore leaves err_code set, the call returns before gamMod becomes
				// 3, so the load step below never runs on a failed store.
				_initRecordStore(app);
				if (shared_data.err_code != 0)
				{
					return;
				}
				app.gamMod = 3;
				goto case 3;
			case 3:
				// The stored block is read into any_buff first as a probe. The real load into
				// sys_save happens only when its first byte is nonzero (case 1 writes 1 there) and
				// gamIniFlg is not forcing a reset.
				data_idx_load(app, app.any_buff, 0, app.sys_save.Length);
				app.gage_disp_flg = 1;
				if (!app.gamIniFlg && app.any_buff[0] != 0)
				{
					data_idx_load(app, app.sys_save, 0, app.sys_save.Length);
					snd_vol_chg(app);
					// Two 16-bit values are rebuilt little-endian from the byte pairs 200/201 and
					// 202/203. The & 0xFF stops the sbyte entries from sign-extending. Example:
					// 0x34 at 200 and 0x12 at 201 give 0x1234.
					key_pos_chg((app.sys_save[201] & 0xFF) << 8 | (app.sys_save[200] & 0xFF), (app.sys_save[203] & 0xFF) << 8 | (app.sys_save[202] & 0xFF));
					// The four 32-bit seed words live at offsets 110, 114, 118 and 122. Masking
					// with uint.MaxValue keeps each one as an unsigned value inside a long.
					long seed_x = bdat_get(app, app.sys_save, 110, 4) & uint.MaxValue;
					long seed_y = bdat_get(app, app.sys_save, 114, 4) & uint.MaxValue;
					long seed_z = bdat_get(app, app.sys_save, 118, 4) & uint.MaxValue;
					long seed_w = bdat_get(app, app.sys_save, 122, 4) & uint.MaxValue;
					// If all four words are zero, generator 1 is seeded from the current
					// millisecond plus one (1 to 1000). Its state is written back to the same four
					// slots and the 356-byte block is saved at once, so later launches reseed from
					// the stored words in the else branch.
					if (seed_x == 0L && seed_y == 0L && seed_z == 0L && seed_w == 0L)
					{
						set_seed(app, 1, System.DateTime.Now.Millisecond + 1);
						bdat_set(app, app.sys_save, 110, (int)(app.srnd_x[1] & uint.MaxValue), 4);
						bdat_set(app, app.sys_save, 114, (int)(app.srnd_y[1] & uint.MaxValue), 4);
						bdat_set(app, app.sys_save, 118, (int)(app.srnd_z[1] & uint.MaxValue), 4);
						bdat_set(app, app.sys_save, 122, (int)(app.srnd_w[1] & uint.MaxValue), 4);
						data_idx_save(app, app.sys_save, 0, 0, 356);
					}
					else
					{
						set_seed(app, 1, seed_x, seed_y, seed_z, seed_w);
					}
					// sys_save[0] is the marker written in case 1. When it is already set, case 1
					// and its save are skipped and start-up goes straight to case 2.
					if (app.sys_save[0] == 0)
					{
						app.gamMod = 1;
					}
					else
					{
						app.gamMod = 2;
						goto case 2;
					}
				}
				else
				{
					// Fresh data: 7000 script flags, 6000 script variables and 5 blocks of 136
					// temporaries are zeroed. The kakin and ticket data are reset and reread,
					// kakin_point_set gets 1000, and kakin_hensu[2] is given its value 1 only
					// while it is still 0.
					app.gamIniFlg = false;
					for (i = 0; i < 7000; i++)
					{
						app.scr_flg[i] = 0;
					}
					for (i = 0; i < 6000; i++)
					{
						app.scr_hensu[i] = 0;
					}
					for (i = 0; i < 5; i++)
					{
						for (j = 0; j < 136; j++)
						{
							app.tmp_hensu[i * 136 + j] = 0;
						}
					}
					kakin_dat_init(app);
					InitTicket(app);
					kakin_dat_read(app);
					if (app.kakin_hensu[2] == 0)
					{
						app.kakin_hensu[2] = 1;
						kakin_dat_set(app, 0, 1);
					}
					kakin_point_set(app, 1000);
					snd_vol_chg(app);
					app.gamMod = 1;
				}
				goto case 1;
			case 1:
				// The marker is written and saved only when the byte is not already 1.
				if (app.sys_save[0] != 1)
				{
					app.sys_save[0] = 1;
					data_idx_save(app, app.sys_save, 0, 0, 356);
				}
				app.gamMod = 2;
				goto case 2;
			case 2:
				// Arms loader mode 1 at step 0 and moves to phase 9. fade_cnt starts at -1, so
				// phase 9 needs six increments to reach 5. fade_read_flg false makes phase 9 run
				// its one-time setup.
				app.get_res_mode = 1;
				app.get_res_mode_idx = 0;
				app.draw_gage_len = 0;
				app.gamPha = 9;
				app.gage_disp_flg = 0;
				app.fade_cnt = -1;
				app.fade_read_flg = false;
				shared_data.key_spr_not_draw = 1;
				if (icade_btn_data_init_chk())
				{
					icade_btn_data_init();
				}
				icade_joy_data_work_set();
				// sys_save[101] decides whether icade_active starts on. Phase 6 repeats the same
				// test.
				if (app.sys_save[101] == 0)
				{
					icade_active = false;
				}
				else
				{
					icade_active = true;
				}
				icade_key_csr_init();
				break;
			}
			break;
		case 78:
			_setSoftLabel(app, 0, string.Empty);
			app.sftKeyChg = -1;
			app.sftKeyNum = 0;
			// time_f stores the start time, so the prompt below appears only after 3 seconds of
			// real time.
			app.time_f = UnityEngine.Time.time;
			app.gamPha = 79;
			app.genCnt = 0;
			app.gamIniFlg2 = false;
			goto case 79;
		case 79:
		{
			int win_x = KEY_DIR_ANA_ALL;
			int win_y = 160;
			clip_enable_flg = false;
			// Clipping is switched off so the backdrop can be drawn from offset -88,-64 and
			// stretched to 1136 by 768, larger than the 960 by 640 frame. Clipping is re-enabled
			// right after.
			SprReqSubF(shared_data.sys_tex_font[11], (int)(-88.0), (int)(-64.0), (int)(-1.0), (int)(-1.0), (int)(-1.0), (int)(-1.0), 0, 0, 1136f / (float)Iget_image_width(shared_data.sys_tex_font[11]), 768f / (float)Iget_image_height(shared_data.sys_tex_font[11]), 0, -1, 0, 100, 100);
			clip_enable_flg = true;
			fillRectGradationRGB(win_x + 6, win_y + 5, 848, 155, 2228224, 0, KEY_DIR_ANA_ALL, KEY_DIR_ANA_ALL, 0);
			fillRectGradationRGB(win_x + 6, win_y + 160, 848, 155, 0, 2228224, KEY_DIR_ANA_ALL, KEY_DIR_ANA_ALL, 0);
			window_draw(app, win_x, win_y, 860, 320, 1, 11, 100, 100);
			__setColor(app, 16776960);
			setShadowColor(app, 0);
			int msg_count;
			// Entry 0 is the heading at y 186. Entries from 1 on go at 154 + j * KEY_DIR_22, and
			// those from index 10 on use the heading's color value instead of the body one.
			if (japan)
			{
				drawString_sub(app, shokai_msg_str[0], 480, 186, 9);
				msg_count = shokai_msg_str.Length;
				for (j = 1; j < msg_count; j++)
				{
					__setColor(app, 16777215);
					if (j >= 10)
					{
						__setColor(app, 16776960);
					}
					drawString_sub(app, shokai_msg_str[j], 480, 154 + j * KEY_DIR_22, 9);
				}
			}
			else
			{
				drawString_sub(app, e_shokai_msg_str[0], 480, 186, 9);
				msg_count = e_shokai_msg_str.Length;
				for (j = 1; j < msg_count; j++)
				{
					__setColor(app, 16777215);
					if (j >= 10)
					{
						__setColor(app, 16776960);
					}
					drawString_sub(app, e_shokai_msg_str[j], 480, 154 + j * KEY_DIR_22, 9);
				}
			}
			// After 3 seconds the full-screen tap area and the blinking prompt appear. An input in
			// mask 0x4400 starts a 5-frame fade, and input is not read again while it runs.
			if (UnityEngine.Time.time - app.time_f >= 3f)
			{
				if (app.genCnt == 0)
				{
					sys_key_req(14, -screen_ofx, -screen_ofy, screen_width, screen_height, 1, 2);
					draw_ptn(app, 177, 850, 400 + app.sysTim / 4 % 5);
					if ((app.joyTrg & 0x4400) != 0L)
					{
						app.genCnt = 5;
					}
				}
				else
				{
					// The alpha 255 * (5 - genCnt) / 5 is computed before the decrement, so the
					// five frames use 0, 51, 102, 153 and 204. Phase 9 takes over on the frame
					// genCnt reaches 0.
					fillRectRGB(0, 0, 960, 640, 0 | ((255 * (5 - app.genCnt) / 5) & 0xFF) << KEY_DIR_10, 0, 1);
					app.genCnt--;
					if (app.genCnt == 0)
					{
						app.gamPha = 9;
					}
				}
			}
			break;
		}
		case 116:
			// Phase 116 is handled entirely by GatyaTicketPhase, which is also entered from the
			// eula screen and the title.
			GatyaTicketPhase(app);
			break;
		case 112:
			// Setup for the eula question. genFlg 1 with genCnt 5 starts the fade-in, and selAsk 0
			// is the first of three selectable items: two answers plus the document button.
			_setSoftLabel(app, 0, string.Empty);
			app.sftKeyChg = -1;
			app.sftKeyNum = 0;
			app.gamPha = 113;
			app.genFlg = 1;
			app.genCnt = 5;
			app.selAsk = 0;
			sel_ctrl_init(app, 0, app.selAsk, 3);
			goto case 113;
		// genFlg drives this screen. 1 means fading in, 2 means waiting for the first input after
		// the fade, and 0 is normal selection. 3 and up is a short flash after a decision that
		// drops back to 0 with genCnt still 5, which selects the fade-out branch. All input
		// handling is skipped while genCnt is nonzero.
		case 113:
		{
			int decide = 0;
			int key_tag = 0;
			int x = -screen_ofx;
			int y = 0;
			int w = screen_width;
			int h = 640;
			int col_top = 0;
			int col_bottom = 0;
			int cur;
			int str_flg;
			fillRectGradationRGB(x, y, w, h / 2, col_top, col_bottom, 100, 100, 0);
			fillRectGradationRGB(x, y + h / 2, w, h / 2, col_bottom, col_top, 100, 100, 0);
			window_draw(app, KEY_DIR_30, KEY_DIR_1, 872, 610, 1, 0, 100, 100);
			int msg_y = KEY_DIR_16;
			int msg_step = KEY_DIR_18;
			__setColor(app, 16777215);
			int line_count = !japan ? e_eula_qes_msg_str.Length : eula_qes_msg_str.Length;
			for (i = 0; i < line_count; i++)
			{
				if (japan)
				{
					drawStringCenter(eula_qes_msg_str[i], 480, msg_y + i * msg_step);
				}
				else
				{
					drawStringCenter(e_eula_qes_msg_str[i], 480, msg_y + i * msg_step);
				}
			}
			if (japan)
			{
				line_count = eula_qes_str.Length;
			}
			else
			{
				line_count = e_eula_qes_str.Length;
			}
			for (i = 0; i < line_count; i++)
			{
				cur = 4;
				str_flg = 1;
				__setColor(app, 16777215);
				setHutiColor(app, 0);
				// The selected answer is highlighted only in cursor mode (sys_save[KEY_DIR_17]
				// nonzero) while genFlg is 0, or during the post-decision flash, which adds one
				// more cursor bit.
				if (i == app.selAsk)
				{
					if ((app.genFlg == 0 && app.sys_save[KEY_DIR_17] != 0) || app.genFlg >= 3)
					{
						str_flg |= 4;
						cur |= 16384;
						if (app.genFlg >= 3)
						{
							cur |= 524288;
						}
						__setColor(app, 16776960);
					}
				}
				// Key tags are attached only once genCnt is 0, so touches during a fade hit no
				// button. Answers get tags 14 and up; the document button gets KEY_DIR_2.
				if (app.genCnt == 0)
				{
					key_tag = 14 + i;
				}
				w = 684;
				h = 60;
				x = (960 - w) / 2;
				// Answer rows stack downward from y 460, h + KEY_DIR_6 apart, each 684 wide and
				// centred horizontally.
				y = 460 + i * (h + KEY_DIR_6);
				draw_win_cur_area(app, x, y, w, h, cur, key_tag);
				if (japan)
				{
					drawString_sub_key(app, eula_qes_str[i], x + w / 2, y + h / 2 - font_size / 2, str_flg, key_tag);
				}
				else
				{
					drawString_sub_key(app, e_eula_qes_str[i], x + w / 2, y + h / 2 - font_size / 2, str_flg, key_tag);
				}
			}
			key_tag = 0;
			if (app.genCnt == 0)
			{
				key_tag = KEY_DIR_2;
			}
			int line_space = 4;
			w = 530;
			h = 80;
			x = (960 - w) / 2;
			y = 290;
			cur = 4;
			__setColor(app, 16777215);
			// For keyboard navigation the document button is selection index 2, and it is
			// highlighted only in cursor mode.
			if (app.selAsk == 2 && app.sys_save[KEY_DIR_17] != 0)
			{
				cur |= 16384;
				__setColor(app, 16776960);
			}
			str_flg = 1;
			draw_win_cur_area(app, x, y, w, h, cur, key_tag);
			// The current document version from GSYS.eulaVer is formatted into the button's second
			// line.
			string eula_ver = GSYS.eulaVer();
			if (japan)
			{
				drawString_sub_key(app, eula_pp_str[0], x + w / 2, y + h / 2 - (font_size + line_space), str_flg, key_tag);
				drawString_sub_key(app, string.Format(eula_pp_str[1], eula_ver), x + w / 2, y + h / 2 + line_space, str_flg, key_tag);
			}
			else
			{
				drawString_sub_key(app, e_eula_pp_str[0], x + w / 2, y + h / 2 - (font_size + line_space), str_flg, key_tag);
				drawString_sub_key(app, string.Format(e_eula_pp_str[1], eula_ver), x + w / 2, y + h / 2 + line_space, str_flg, key_tag);
			}
			if (app.genCnt == 0)
			{
				// This block handles a touch released in mask 49152 while no bit of 1225 is held.
				// Tapping the already-selected answer decides. Tapping another answer moves the
				// selection to it; while genFlg is 2 that tap decides at once, otherwise it only
				// plays the move sound.
				if ((app.joyCnt & 1225L) == 0L && (app.joyOldOffTrg & 49152L) != 0L)
				{
					int old_sel = app.selAsk;
					app.selAsk = get_sc_key_idx(app.joyOldOffTrg & 49152L);
					if (old_sel == app.selAsk)
					{
						decide = 1;
					}
					else
					{
						sel_ctrl_init(app, 0, app.selAsk, 3);
						if (app.genFlg == 2)
						{
							decide = 1;
						}
						else
						{
							snd_req_sub(app, KEY_DIR_9, 1);
						}
					}
				}
				// SELECT decides only in normal selection (genFlg 0). Without SELECT, a release on
				// the _KEY_DIR_2 bit opens the document without touching the selection.
				if ((app.joyTrg & _KEY_DIR_SELECT) != 0L)
				{
					if (app.genFlg == 0)
					{
						decide = 1;
					}
				}
				else if ((app.joyOldOffTrg & _KEY_DIR_2) != 0L)
				{
					GSYS.eulaView();
				}
				// Deciding on index 2 only opens the document and stays on this screen. Index 0
				// stores 0 in sys_save[199]. Index 1 calls eulaCheckOK and stores 1. Either answer
				// saves the block and starts the flash, then the fade-out.
				if (decide != 0)
				{
					snd_req_sub(app, KEY_DIR_10, 1);
					if (app.selAsk == 2)
					{
						GSYS.eulaView();
					}
					else
					{
						if (app.selAsk == 0)
						{
							app.sys_save[199] = 0;
						}
						else
						{
							GSYS.eulaCheckOK();
							app.sys_save[199] = 1;
						}
						data_idx_save(app, app.sys_save, 0, 0, 356);
						app.genCnt = 5;
						app.genFlg = 3;
					}
				}
				else if (app.genFlg == 2)
				{
					// In cursor mode the waiting state ends immediately, with answer 0 selected.
					// In touch mode genFlg stays at 2 until a tap decides.
					if (app.sys_save[KEY_DIR_17] != 0)
					{
						app.selAsk = 0;
						app.genFlg = 0;
					}
					if (app.genFlg == 0)
					{
						snd_req_sub(app, KEY_DIR_9, 1);
						sel_ctrl_init(app, 0, app.selAsk, 3);
					}
				}
				else if (app.genFlg == 0)
				{
					app.selAsk = sel_ctrl(app);
				}
			}
			else if (app.genFlg == 1)
			{
				// Fade-in: 255 * genCnt / 5 gives 255, 204, 153, 102 and 51 over five frames. At
				// the end, cursor mode skips the waiting state and starts at genFlg 0.
				fillRectRGB(0, 0, 960, 640, 0 | ((255 * app.genCnt / 5) & 0xFF) << KEY_DIR_10, 0, 1);
				app.genCnt--;
				if (app.genCnt == 0)
				{
					app.genFlg = 2;
					if (app.sys_save[KEY_DIR_17] != 0)
					{
						app.genFlg = 0;
						sel_ctrl_init(app, 0, app.selAsk, 3);
					}
				}
			}
			else if (app.genFlg >= 3)
			{
				// Post-decision flash: genFlg counts up from 3 to KEY_DIR_2. Resetting it to 0
				// hands over to the fade-out branch, because genCnt is still 5.
				app.genFlg++;
				if (app.genFlg >= KEY_DIR_2)
				{
					app.genFlg = 0;
				}
			}
			else
			{
				// Fade-out after a decision. sys_save[199] nonzero checks tickets and continues to
				// phase 116; zero returns to title setup phase 6.
				fillRectRGB(0, 0, 960, 640, 0 | ((255 * (5 - app.genCnt) / 5) & 0xFF) << KEY_DIR_10, 0, 1);
				app.genCnt--;
				if (app.genCnt == 0)
				{
					if (app.sys_save[199] != 0)
					{
						CheckGatyaTicket(app);
						app.gamPha = 116;
						app.rainbow_loop = 0;
					}
					else
					{
						app.gamPha = 6;
					}
				}
			}
			break;
		}
		case 114:
			_setSoftLabel(app, 0, string.Empty);
			app.sftKeyChg = -1;
			app.sftKeyNum = 0;
			app.gamPha = 115;
			app.genFlg = 1;
			app.genCnt = 5;
			app.selAsk = 0;
			sel_ctrl_init(app, 0, app.selAsk, 2);
			// sys_save[81] is seeded from Binding.gcm_stat_get before anything is drawn, so the
			// status line below shows the current state.
			app.sys_save[81] = (sbyte)(!Binding.gcm_stat_get() ? 0 : 1);
			goto case 115;
		case 115:
		{
			int decide = 0;
			int key_tag = 0;
			int x = -screen_ofx;
			int y = 0;
			int w = screen_width;
			int h = 640;
			int cur;
			int win_flg;
			int str_flg;
			window_draw(app, x, y, w, h, 1, 0, 100, 100);
			int msg_y = 80;
			int msg_step = KEY_DIR_22;
			__setColor(app, 16777215);
			int line_count = !japan ? e_gcm_qes_msg_str.Length : gcm_qes_msg_str.Length;
			for (i = 0; i < line_count; i++)
			{
				if (japan)
				{
					drawStringCenter(gcm_qes_msg_str[i], 480, msg_y + i * msg_step);
				}
				else
				{
					drawStringCenter(e_gcm_qes_msg_str[i], 480, msg_y + i * msg_step);
				}
			}
			string[] setting_str = !japan ? e_gcm_setting_str : gcm_setting_str;
			// The & 255 turns the sbyte into a non-negative index. Only 0 or 1 is ever stored
			// here, matching the two status strings.
			int setting = app.sys_save[81] & 255;
			y = msg_y + (line_count + 1) * msg_step;
			__setColor(app, 65535);
			drawString_sub(app, setting_str[setting], 480, y, 9);
			// Unlike the eula screen, the rows come from app.selMax. Once the fade is over, the
			// buttons carry tags 14 + i.
			for (i = 0; i < app.selMax; i++)
			{
				cur = 4;
				win_flg = 1;
				str_flg = 1;
				__setColor(app, 16777215);
				setHutiColor(app, 0);
				if (i == app.selAsk)
				{
					if (app.genFlg == 0 || app.genFlg >= 3)
					{
						cur = 16388;
						str_flg |= 4;
						if (app.genFlg >= 3)
						{
							cur |= 524288;
						}
						__setColor(app, 16776960);
					}
				}
				if (app.genCnt == 0)
				{
					key_tag = 14 + i;
				}
				w = 684;
				h = KEY_DIR_28;
				x = (960 - w) / 2;
				y = 440 + i * (h + 8);
				draw_win_cur_area(app, x, y, w, h, cur, win_flg, 100, key_tag);
				drawString_sub_key(app, !japan ? e_gcm_qes_str[i] : gcm_qes_str[i], x + w / 2, y + h / 2 - font_size / 2, str_flg, key_tag);
			}
			if (app.genCnt == 0)
			{
				// Tap handling works as on the eula screen, except that the move sound plays
				// before the genFlg 2 shortcut decides.
				if ((app.joyCnt & 1225L) == 0L && (app.joyOldOffTrg & 49152L) != 0L)
				{
					int old_sel = app.selAsk;
					app.selAsk = get_sc_key_idx(app.joyOldOffTrg & 49152L);
					if (old_sel == app.selAsk)
					{
						decide = 1;
					}
					else
					{
						snd_req_sub(app, KEY_DIR_9, 1);
						sel_ctrl_init(app, 0, app.selAsk, app.selMax);
						if (app.genFlg == 2)
						{
							decide = 1;
						}
					}
				}
				if ((app.joyTrg & _KEY_DIR_SELECT) != 0L && app.genFlg == 0)
				{
					decide = 1;
				}
				// Index 0 stores 1 in sys_save[81] and index 1 stores 0. sys_save[89] is set to 1,
				// the block is saved and gcm_setting is called before the flash starts.
				if (decide != 0)
				{
					snd_req_sub(app, KEY_DIR_10, 1);
					if (app.selAsk == 0)
					{
						app.sys_save[81] = 1;
					}
					else
					{
						app.sys_save[81] = 0;
					}
					app.sys_save[89] = 1;
					data_idx_save(app, app.sys_save, 0, 0, 356);
					app.genCnt = 5;
					gcm_setting(app);
					app.genFlg = 3;
				}
				else if (app.genFlg == 2)
				{
					// While waiting after the fade, trigger bit 1 picks index 0 and bit 8 picks
					// index 1, and either one enters normal selection. Any other input leaves
					// genFlg at 2.
					if ((app.joyTrg & 1L) != 0L)
					{
						app.selAsk = 0;
						app.genFlg = 0;
					}
					else if ((app.joyTrg & 8L) != 0L)
					{
						app.selAsk = 1;
						app.genFlg = 0;
					}
					if (app.genFlg == 0)
					{
						snd_req_sub(app, KEY_DIR_9, 1);
						sel_ctrl_init(app, 0, app.selAsk, 2);
					}
				}
				else if (app.genFlg == 0)
				{
					app.selAsk = sel_ctrl(app);
				}
			}
			else if (app.genFlg == 1)
			{
				fillRectRGB(0, 0, 960, 640, 0 | ((255 * app.genCnt / 5) & 0xFF) << KEY_DIR_10, 0, 1);
				app.genCnt--;
				if (app.genCnt == 0)
				{
					app.genFlg = 2;
				}
			}
			else if (app.genFlg >= 3)
			{
				app.genFlg++;
				if (app.genFlg >= KEY_DIR_2)
				{
					app.genFlg = 0;
				}
			}
			else
			{
				// Fade-out; this screen always ends on title setup phase 6, whatever the answer.
				fillRectRGB(0, 0, 960, 640, 0 | ((255 * (5 - app.genCnt) / 5) & 0xFF) << KEY_DIR_10, 0, 1);
				app.genCnt--;
				if (app.genCnt == 0)
				{
					app.gamPha = 6;
				}
			}
			break;
		}
		// Start-up logo phase. The first frame loads font set 128 and stamps logoTime. When
		// sys_save[143] is 0 and network_act_chk passes, it also requests ver.txt. Version data is
		// cleared in that case and whenever sys_save[143] is nonzero, but not when the network
		// check fails.
		case 9:
		{
			int fade_draw = 1;
			if (!app.fade_read_flg)
			{
				char_font_set(app, 128);
				app.fade_read_flg = true;
				app.logoTime = UnityEngine.Time.realtimeSinceStartup;
				file_down_init(app);
				if (app.sys_save[143] == 0)
				{
					if (network_act_chk(0))
					{
						file_down_set(app, "ver.txt");
						version_data_clear();
					}
				}
				else
				{
					version_data_clear();
				}
			}
			else
			{
				// Download state 1 re-stamps logoTime every frame, so the one-second wait cannot
				// elapse, and the break skips the fade. Any other nonzero state ends the transfer:
				// state 2 passes non-null received text to ver_text_chk, and then the downloader
				// is reset.
				int down_state = file_down_get_state(app);
				if (down_state == 1)
				{
					app.logoTime = UnityEngine.Time.realtimeSinceStartup;
					init_start_draw(0);
					break;
				}
				if (down_state != 0)
				{
					if (down_state == 2)
					{
						if (app.download_text != null)
						{
							ver_text_chk(app.download_text);
						}
					}
					file_down_init(app);
				}
			}
			// fade_cnt rises once per frame after a full second since logoTime. From -1 it reaches
			// 5 on the sixth such frame, which switches to phase 2 without drawing the fade on
			// that frame.
			if (UnityEngine.Time.realtimeSinceStartup - app.logoTime >= 1f)
			{
				app.fade_cnt++;
			}
			if (app.fade_cnt >= 5 && UnityEngine.Time.realtimeSinceStartup - app.logoTime >= 1f)
			{
				app.gamPha = 2;
				fade_draw = 0;
				app.gamIniFlg3 = false;
			}
			if (fade_draw != 0)
			{
				if (!app.fade_read_flg)
				{
					init_start_draw(1);
				}
				else
				{
					init_start_draw(0);
				}
				if (app.fade_cnt > 0)
				{
					fillRectRGB(0, 0, 960, 640, 0 | ((255 * app.fade_cnt / 5) & 0xFF) << KEY_DIR_10, 0, 1);
				}
			}
			break;
		}
		case 2:
			// -1 marks the quick-save check as not yet done. Phase 7 recomputes it on its first
			// frame.
			game_q_save_data = -1L;
			_setSoftLabel(app, 0, string.Empty);
			app.sftKeyChg = -1;
			app.sftKeyNum = 0;
			app.logo_idx = 0;
			app.fade_cnt = 0;
			ver_str = "Ver:" + Binding.ver_str_get();
			ver_str2 = Binding.ver_str_get();
			init_start_end();
			goto case 3;
		case 3:
			app.gamPha = 5;
			// sys_save[KEY_DIR_23] steps through a cycle. A stored 0 is saved as 2, other values
			// up to 2 go down by one and are saved, and values above 2 are left alone and not
			// saved. Example: 0 becomes 2, and later passes give 1, then 0, then 2 again.
			if (app.sys_save[KEY_DIR_23] <= 2)
			{
				if (app.sys_save[KEY_DIR_23] == 0)
				{
					app.sys_save[KEY_DIR_23] = 2;
				}
				else
				{
					app.sys_save[KEY_DIR_23] = (sbyte)(app.sys_save[KEY_DIR_23] - 1);
				}
				data_idx_save(app, app.sys_save, 0, 0, 356);
			}
			app.genCnt = 0;
			goto case 5;
		// Logo sequence. When logo_cnt hits 0, logo_pha_chg[logo_idx] gives the next phase. Phase
		// 5 gets the same counter update as phase 3 above, plus a black fill.
		case 4:
			__setColor(app, 16777215);
			_fillRect(0, 0, 960, 640);
			clip_enable_flg = false;
			SprReqSubF(shared_data.all_img[1], (int)(-88.0), (int)(0.0), (int)(-1.0), (int)(-1.0), (int)(-1.0), (int)(-1.0), 0, 0, 1136f / (float)Iget_image_width(1), 640f / (float)Iget_image_height(1), 0, -1, 0, 100, 100);
			clip_enable_flg = true;
			fillRectRGB(0, 0, 960, 640, 0 | ((255 * app.fade_cnt / 5) & 0xFF) << KEY_DIR_10, 0, 1);
			if (app.logo_cnt == 0)
			{
				app.gamPha = logo_pha_chg[app.logo_idx];
				app.logo_idx++;
				if (app.gamPha == 5)
				{
					if (app.sys_save[KEY_DIR_23] <= 2)
					{
						if (app.sys_save[KEY_DIR_23] == 0)
						{
							app.sys_save[KEY_DIR_23] = 2;
						}
						else
						{
							app.sys_save[KEY_DIR_23] = (sbyte)(app.sys_save[KEY_DIR_23] - 1);
						}
						data_idx_save(app, app.sys_save, 0, 0, 356);
					}
					__setColor(app, 0);
					_fillRect(0, 0, 960, 640);
					app.gamPha = 5;
					app.genCnt = 0;
				}
			}
			else
			{
				// On the frame named by logo_cnt_tim for this logo, models are read for
				// sys_save[KEY_DIR_29] slots. Each loaded model gets a shadow object in slot
				// KEY_DIR_28 + i, parented to it, when shadow_use_flg is false.
				if (app.logo_cnt == logo_cnt_tim[app.logo_idx])
				{
					btl_chr_material_load();
					app.def_chr_obj_num = app.sys_save[KEY_DIR_29];
					for (i = 0; i < app.sys_save[KEY_DIR_29]; i++)
					{
						GSYS.fbx_data_read(i, "cha/bt_cha");
						if (!app.shadow_use_flg && GSYS.cobj_data_obj[i] != null)
						{
							GSYS.fbx_data_read(KEY_DIR_28 + i, "cha/shadow");
							GSYS.obj_parent_set(i, KEY_DIR_28 + i, "shadow");
						}
					}
				}
				sys_key_req(14, -screen_ofx, -screen_ofy, screen_width, screen_height, 1, 2);
				// Input while fade_cnt is 0 cuts the logo to its last 5 frames. Below 5, fade_cnt
				// rises, so the screen is fully covered when logo_cnt reaches 0; above 5 it falls
				// back to 0. Example: a skip sets 5, the decrement gives 4 with fade 1, then 3/2,
				// 2/3, 1/4 and 0/5.
				if (app.fade_cnt == 0 && (app.joyTrg & 0x4400) != 0L)
				{
					app.logo_cnt = 5;
				}
				app.logo_cnt--;
				if (app.logo_cnt < 5)
				{
					app.fade_cnt++;
				}
				else if (app.fade_cnt != 0)
				{
					app.fade_cnt--;
				}
			}
			break;
		// Black screen for KEY_DIR_2 + 1 frames (genCnt counts down to 0 inclusive), then title
		// setup phase 5.
		case 122:
			app.genCnt = KEY_DIR_2;
			app.gamPha = 123;
			goto case 123;
		case 123:
			__setColor(app, 0);
			_fillRect(0, 0, 960, 640);
			if (app.genCnt == 0)
			{
				app.gamPha = 5;
			}
			else
			{
				app.genCnt--;
			}
			break;
		// Full return-to-title reset. It restores the normal frame rate and checks the daily
		// bonus. If map_op_del_flg is set, it also adds back btl_shouhi_agp_num, reloads shared
		// images and destroys leftover limit_burst_efe objects. It then stops sound, frees map,
		// battle and menu resources, loads the title images and resets title state before falling
		// into phase 6.
		case 5:
			GSYS.set_fps(Glb.Def.FPS);
			reward_daily_bonus_chk(app);
			if (app.map_op_del_flg)
			{
				if (app.btl_shouhi_agp_num != 0)
				{
					kakin_dat_add(app, app.btl_shouhi_agp_num, 1);
					kakin_point_update(app);
					app.btl_shouhi_agp_num = 0;
				}
				image_ptn_set_name_png(app, "set1", KEY_DIR_25, null, -1, KEY_DIR_11, KEY_ALL_WORK_IDX);
				image_ptn_set_name_png(app, "set", KEY_DIR_31, sys02_ptn, 486, KEY_DIR_4, KEY_ALL_WORK_IDX);
				app_image_load();
				app.map_op_del_flg = false;
				if (app.btl_fever_mode_flg)
				{
					app.btl_fever_mode_flg = false;
					// Each slot is destroyed only if set, and is nulled afterwards so a later pass
					// skips it.
					if (app.limit_burst_efe[0] != null)
					{
						UnityEngine.Object.Destroy(app.limit_burst_efe[0]);
						app.limit_burst_efe[0] = null;
					}
					if (app.limit_burst_efe[1] != null)
					{
						UnityEngine.Object.Destroy(app.limit_burst_efe[1]);
						app.limit_burst_efe[1] = null;
					}
				}
				map_chr_img_set(app, 0);
			}
			ply_speed = 1f;
			app.nakama_jump_flg = false;
			app.sys_menu_jump_flg = false;
			app.kakin_img_read = false;
			game_q_save_data = -1L;
			app.world_jump_flg = 0;
			app.zoom_ofs[0] = 0;
			app.zoom_ofs[1] = 0;
			push_btn_mode_init(app);
			kakin_dat_read(app);
			SetTicket(app);
			gobj2d_tbl[1].transform.localScale = new UnityEngine.Vector3(1f, 1f, 1f);
			gobj2d_tbl[3].transform.localScale = new UnityEngine.Vector3(1f, 1f, 1f);
			shared_data.sys_window_flg = 4;
			app.joy_wait = 6L;
			app.joyTrg = 0L;
			app.selOpt = 0;
			app.selOptSta = 0;
			snd_stop(app, 0);
			snd_stop(app, 1);
			delete_eve_field_map_tbl(app);
			image_delete(app, 4);
			image_delete(app, 5);
			ctl_img_free(app);
			btl_chr_img_init(app);
			btl_voi_all_release();
			ResetVortex();
			gameSystem.ImageEffect.ResetImageEfeList();
			GSYS.game_btl_flg = false;
			app.fldNum = -1;
			app.plaNum = -1;
			app.suspendTime = (app.startGameTime = 0L);
			app.battle_end_flg = false;
			app.cur_col = 0;
			app.clr_save_flg = 0;
			if (icade_btn_data_init_chk())
			{
				icade_btn_data_init();
			}
			icade_joy_data_work_set();
			app.keep_data_chk_start = 0;
			image_ptn_set_name_png(app, "set", 1, title_new_ptn, 571, 0, KEY_ALL_WORK_IDX);
			image_ptn_set_name_png(app, "set", 2, null, -1, 3, KEY_ALL_WORK_IDX);
			image_ptn_set_name_png(app, "set", 9, kumo03_ptn, 576, 7, KEY_ALL_WORK_IDX);
			image_ptn_set_name_png(app, "set", 3, null, -1, 10, KEY_ALL_WORK_IDX);
			image_ptn_set_name_png(app, "set", 10, null, -1, 8, KEY_ALL_WORK_IDX);
			app.title_bg_cnt = 0;
			app.title_bg_cnt2 = 0;
			app.title_bg_add = 32767;
			app.title_bg_add_hugo = 1;
			draw_title_init(app);
			// logo_cnt 0 puts phase 7 into its press-to-start state, since only -1 shows the menu.
			// fade_cnt 5 makes the title fade in from fully covered.
			app.logo_cnt = 0;
			app.fade_cnt = 5;
			for (i = 1; i < 8; i++)
			{
				layer_zoom[i] = 1f;
			}
			app.bk_layer_zoom = 0f;
			app.game_load_flg = 0;
			app.kakin_shop_flg = 0;
			app.review_flg = 0;
			app.kakin_jump_flg = 0;
			menu_ret_cancel_flg = 0;
			chr_draw_scale_half_flg = 0;
			app.mayose_btl_num = 0;
			back_enable_flg = 1;
			cock_half_wait_init(app);
			// Forces a collection and waits for finalizers after the large release above, before
			// the title menu is built.
			System.GC.Collect();
			System.GC.WaitForPendingFinalizers();
			app.now_loading_type = 0;
			app.menu_pos_add_x = 0;
			app.menu_pos_spd_x = 0;
			app.soft_key_ret_hide = 0;
			app.zukan_jump_flg = 0;
			app.kakin_gatya_flg = 0;
			app.otomon_zukan_flg = false;
			app.otomon_zukan_all_flg = false;
			app.otomon_haken_flg = false;
			app.otomon_otachidai_flg = false;
			app.otomon_labo_flg = false;
			app.menu_save_otomo_img_keep[0] = -1;
			app.menu_save_otomo_img_keep[1] = -1;
			app.menu_save_otomo_img_keep[2] = -1;
			menu_work_init();
			app.map_warp_fade_in_req = 0;
			gcm_start();
			app.mini_map_draw_wait = 0;
			goto case 6;
		case 6:
		{
			game_q_save_flg = 1L;
			game_q_save_data = -1L;
			int roll_pos = 0;
			int sel_start = 0;
			app.ttlDsp = 0;
			app.worpWalk = 0;
			app.mini_map_wait = 0;
			app.mini_map_pos = 255;
			int save_found = 0;
			save_item_make(app);
			// A save counts as found when any of the 5 slots has a nonzero first byte. The menu
			// then starts on Load Game (index 2) and ttlDsp enables that button.
			for (i = 0; i < 5; i++)
			{
				if (app.sav_tmp_dat[i][0] != 0)
				{
					save_found = 1;
					break;
				}
			}
			if (save_found != 0)
			{
				app.ttlDsp = 1;
				sel_start = 2;
				roll_pos = 2;
			}
			sel_ctrl_init(app, 0, sel_start, 5);
			// An available quick save moves the cursor to Continue (index 1), overriding the start
			// position chosen above.
			if (quick_save_chk(app) != 0)
			{
				app.selNum = 1;
				roll_pos = 1;
			}
			if (app.sys_save[101] == 0)
			{
				icade_active = false;
			}
			else
			{
				icade_active = true;
			}
			icade_key_csr_init();
			app.genFlg = 0;
			app.genCnt = 0;
			app.sftKeyChg = 0;
			app.sftKeyChg2 = 0;
			app.taiken_save_flg = 0;
			app.efe_wait_pha = 0;
			app.efe_wait_worp_x = -1;
			app.debComIdx = 0;
			app.bk_bgm = 8;
			app.bk_gamPha = 6;
			app.gamPha = 7;
			app.keep_data_chk_start = 0;
			shared_data.sys_window_flg = KEY_DIR_2;
			shared_data.key_spr_not_draw = 1;
			app.menu_act_time = 0;
			gctrl_game_init(app);
			app.review_flg = 0;
			movie_loop_cnt = UnityEngine.Time.realtimeSinceStartup;
			app.mnuFlg = 0;
			app.efe_end_next_pha = 0;
			// The roll list holds ids 0 to 5 when a quick save exists and leaves out id 1 when
			// none does; crack_flg shortens either list by one. The roll start passed below is
			// roll_pos - 2: -2 with no save at all, -1 in every other case.
			if (quick_save_chk(app) != 0)
			{
				for (j = 0; j < 6; j++)
				{
					app.have_item_list[j] = (short)j;
				}
				app.have_item_list_max = 6;
				if (shared_data.crack_flg != 0)
				{
					app.have_item_list_max--;
				}
			}
			else
			{
				app.have_item_list[0] = 0;
				app.have_item_list[1] = 2;
				app.have_item_list[2] = 3;
				app.have_item_list[3] = 4;
				app.have_item_list[4] = 5;
				app.have_item_list_max = 5;
				if (roll_pos != 0)
				{
					roll_pos = 1;
				}
				if (shared_data.crack_flg != 0)
				{
					app.have_item_list_max--;
				}
			}
			app.itemIdxSta = 0;
			app.itemIdx = 0;
			dram_roll_init(0, 1, 300, 262, app.have_item_list, null, null, 300, 60, app.have_item_list_max, 5, roll_pos - 2, 2);
			daily_bonus_flg = 0;
			goto case 7;
		}
		case 7:
		{
			// game_q_save_data is -1 only after setup, so quick_save_chk runs once per title
			// visit. The result gates the Continue button.
			if (game_q_save_data == -1)
			{
				game_q_save_data = 0L;
				if (quick_save_chk(app) != 0)
				{
					game_q_save_data = 1L;
				}
			}
			shared_data.enable_vol = 1;
			app.btl_jump = (app.title_jump = 0);
			app.kakin_jump_flg = 0;
			app.sync_time = 90;
			bgm_req(app, 8);
			app.selNum = icade_key_csr_get(app.selNum);
			draw_title(app);
			__setColor(app, 16776960);
			setHutiColor(app, 0);
			int sel_result = 0;
			// logo_cnt -1 means the menu is shown. Any other value is the press-to-start state in
			// the else branch, where SELECT sets -1 and sel_result 1 blocks the menu input below
			// for that frame.
			if (app.logo_cnt == -1)
			{
				// A pending ticket while the eula has not been accepted sends the title to phase
				// 116 before anything is drawn, with 6 remembered as the selection to come back
				// to.
				if (CheckGatyaTicket(app) && !GSYS.eulaCheck())
				{
					selNumMemEula = 6;
					app.gamPha = 116;
					app.rainbow_loop = 0;
					break;
				}
				if (japan)
				{
					// With crack_flg set, the third bottom button (index 5) is not drawn and the
					// other two move to different x positions.
					if (shared_data.crack_flg == 0)
					{
						draw_ptn_key(app, "ヘルプ", 89, 514, KEY_DIR_1, 4, app.selNum, 0);
						draw_ptn_key(app, "設　定", 369, 514, KEY_DIR_3, 3, app.selNum, 0);
						draw_ptn_key(app, "レビュー", 649, 514, KEY_DIR_5, 5, app.selNum, 0);
					}
					else
					{
						draw_ptn_key(app, "ヘルプ", 257, 515, KEY_DIR_1, 4, app.selNum, 0);
						draw_ptn_key(app, "設　定", 537, 515, KEY_DIR_3, 3, app.selNum, 0);
					}
					// The last argument flags Continue when no quick save exists and Load Game
					// when no save exists. The input code below refuses to decide on those
					// buttons.
					draw_ptn_key2(app, "コンティニュー", 89, 415, KEY_DIR_12, 1, app.selNum, (game_q_save_data == 0) ? 1 : 0);
					draw_ptn_key(app, "ニューゲーム", 369, 415, 14, 0, app.selNum, 0);
					draw_ptn_key2(app, "ロードゲーム", 649, 415, KEY_DIR_2, 2, app.selNum, (app.ttlDsp == 0) ? 1 : 0);
				}
				else
				{
					if (shared_data.crack_flg == 0)
					{
						draw_ptn_key(app, "Help", 89, 514, KEY_DIR_1, 4, app.selNum, 0);
						draw_ptn_key(app, "Option", 369, 514, KEY_DIR_3, 3, app.selNum, 0);
						draw_ptn_key(app, "Review", 649, 514, KEY_DIR_5, 5, app.selNum, 0);
					}
					else
					{
						draw_ptn_key(app, "Help", 257, 515, KEY_DIR_1, 4, app.selNum, 0);
						draw_ptn_key(app, "Option", 537, 515, KEY_DIR_3, 3, app.selNum, 0);
					}
					draw_ptn_key2(app, "Continue", 89, 415, KEY_DIR_12, 1, app.selNum, (game_q_save_data == 0) ? 1 : 0);
					draw_ptn_key(app, "New Game", 369, 415, 14, 0, app.selNum, 0);
					draw_ptn_key2(app, "Load Game", 649, 415, KEY_DIR_2, 2, app.selNum, (app.ttlDsp == 0) ? 1 : 0);
				}
				if (app.fade_cnt == 0)
				{
					news_window_ctrl();
				}
				int btn_x;
				int btn_y;
				int btn_w;
				int btn_h;
				int text_ofs;
				int win_cur;
				int win_type;
				// While otoiawase_wait counts down after the contact request, the top-right button
				// is not drawn and all triggers are dropped each frame.
				if (otoiawase_wait == 0)
				{
					text_ofs = 0;
					btn_w = 190;
					btn_h = KEY_DIR_26;
					btn_x = screen_ofx + (960 - (btn_w + 4 + KEY_DIR_1));
					btn_y = 3 - screen_ofy;
					win_cur = 4;
					win_type = 0;
					__setColor(app, 16777215);
					setShadowColor(app, 0);
					// The extra buttons (indices 6, 7 and 9) are highlighted only in cursor mode,
					// when sys_save[KEY_DIR_17] is nonzero.
					if (app.selNum == 6 && app.sys_save[KEY_DIR_17] != 0)
					{
						win_cur = 16388;
						win_type = 3;
						__setColor(app, 16776960);
					}
					sys_key_req_num_tag(6, 1);
					draw_win_cur_area(app, btn_x, btn_y, btn_w, btn_h, win_cur, win_type, 100, KEY_DIR_10);
					setFont(0, KEY_DIR_6);
					if (japan)
					{
						drawString_sub(app, "攻略／お問い合わせ", btn_x + btn_w / 2 + text_ofs, btn_y + (btn_h - font_size) / 2 + text_ofs, 9);
					}
					else
					{
						drawString_sub(app, "Help/Contact", btn_x + btn_w / 2 + text_ofs, btn_y + (btn_h - font_size) / 2 + text_ofs, 9);
					}
					setFont(0, KEY_DIR_16);
				}
				else
				{
					otoiawase_wait--;
					app.joyTrg = 0L;
				}
				btn_x = KEY_DIR_5 - screen_ofx;
				btn_y = 2 - screen_ofy;
				__setColor(app, 16777215);
				setShadowColor(app, 0);
				int icon_alpha = 100;
				if (app.selNum == 7 && app.sys_save[KEY_DIR_17] != 0)
				{
					icon_alpha = icade_col_par_get();
					__setColor(app, 16776960);
				}
				sys_key_req_num_tag(7, 1);
				SprReqSub(shared_data.all_img[10], btn_x, btn_y, (int)(-1.0), (int)(-1.0), (int)(-1.0), (int)(-1.0), 0, 0, 100, 100, 0, -1, 0, 100, icon_alpha);
				sys_key_req(KEY_DIR_11, btn_x, btn_y, 150, KEY_DIR_ANA_ALL, 1, 2);
				text_ofs = 0;
				btn_w = 190;
				btn_h = KEY_DIR_26;
				btn_x = screen_ofx + (960 - (btn_w + 4 + KEY_DIR_1));
				btn_y = KEY_DIR_ANA_ALL4 - screen_ofy;
				win_cur = 4;
				win_type = 0;
				__setColor(app, 16777215);
				setShadowColor(app, 0);
				if (app.selNum == 9 && app.sys_save[KEY_DIR_17] != 0)
				{
					win_cur = 16388;
					win_type = 3;
					__setColor(app, 16776960);
				}
				sys_key_req_num_tag(9, 1);
				draw_win_cur_area(app, btn_x, btn_y, btn_w, btn_h, win_cur, win_type, 100, KEY_DIR_13);
				setFont(0, KEY_DIR_6);
				if (japan)
				{
					drawString_sub(app, "通知設定", btn_x + btn_w / 2 + text_ofs, btn_y + (btn_h - font_size) / 2 + text_ofs, 9);
				}
				else
				{
					drawString_sub(app, "Message Settings", btn_x + btn_w / 2 + text_ofs, btn_y + (btn_h - font_size) / 2 + text_ofs, 9);
				}
				setFont(0, KEY_DIR_16);
			}
			else
			{
				sel_result = 1;
				sys_key_req(10, -screen_ofx, -screen_ofy, screen_width, screen_height, 1, 2);
				if ((app.joyTrg & _KEY_DIR_SELECT) != 0L)
				{
					app.logo_cnt = -1;
				}
			}
			// Main button input is read only when no menu transition is running, the title has
			// fully faded in, the menu is shown and no daily-bonus popup is up. A released button
			// moves the selection to itself (sel_result 1) or, when already selected, confirms it
			// (0). Load Game without saves and Continue without a quick save are refused (2),
			// though the cursor still moves.
			if (app.menu_act_time == 0 && (app.joyOldOffTrg & 68141056L) != 0L && app.fade_cnt == 0 && sel_result == 0 && daily_bonus_flg == 0)
			{
				sel_result = 0;
				if ((app.joyOldOffTrg & _KEY_DIR_0) != 0L)
				{
					if (app.selNum != 0)
					{
						app.selNum = 0;
						shared_data._selNum = 0;
						sel_result = 1;
					}
				}
				else if ((app.joyOldOffTrg & _KEY_DIR_1) != 0L)
				{
					if (app.selNum != 4)
					{
						app.selNum = 4;
						shared_data._selNum = 4;
						sel_result = 1;
					}
				}
				else if ((app.joyOldOffTrg & _KEY_DIR_2) != 0L)
				{
					if (app.selNum != 2)
					{
						app.selNum = 2;
						shared_data._selNum = 2;
						sel_result = 1;
					}
					if (app.ttlDsp == 0)
					{
						sel_result = 2;
					}
				}
				else if ((app.joyOldOffTrg & _KEY_DIR_3) != 0L)
				{
					if (app.selNum != 3)
					{
						app.selNum = 3;
						shared_data._selNum = 3;
						sel_result = 1;
					}
				}
				else if ((app.joyOldOffTrg & _KEY_DIR_5) != 0L)
				{
					if (app.selNum != 5)
					{
						app.selNum = 5;
						shared_data._selNum = 5;
						sel_result = 1;
					}
				}
				else if ((app.joyOldOffTrg & 0x4000000L) != 0L)
				{
					if (app.selNum != 1)
					{
						app.selNum = 1;
						shared_data._selNum = 1;
						sel_result = 1;
					}
					if (game_q_save_data == 0L)
					{
						sel_result = 2;
					}
				}
				// In touch mode, a tap that moved the selection also confirms it.
				if (touch_mode != 0 && sel_result == 1)
				{
					sel_result = 0;
				}
				if (sel_result == 0)
				{
					news_window_release();
					_setSoftLabel(app, 1, string.Empty);
					app.sftKeyChg2 = -1;
					app.sftKeyNum2 = 0;
					_setSoftLabel(app, 0, string.Empty);
					app.sftKeyChg = -1;
					app.sftKeyNum = 0;
					app.joy_wait = 2L;
					app.continue_flg = 0;
					app.con_mst_flg = 0;
					app.worpFlg = 0;
					app.efe_draw_flg = 0;
					// A confirmed choice may first require the eula question. In that case the
					// selection is kept in selNumMemEula and phase 112 runs; otherwise
					// changeNextPhasePhaTit moves on directly.
					if (isChangeEulaQuestion(app, app.selNum))
					{
						selNumMemEula = app.selNum;
						app.gamPha = 112;
						snd_req_sub(app, KEY_DIR_10, 1);
					}
					else
					{
						bool flag = true;
						if (flag)
						{
							snd_req_sub(app, KEY_DIR_10, 1);
						}
						changeNextPhasePhaTit(app, app.selNum, true);
					}
				}
				else if (sel_result == 1)
				{
					snd_req_sub(app, KEY_DIR_9, 1);
				}
			}
			else
			{
				// These buttons act when the main input block did not run. Bit 0x1000000, or
				// SELECT on index 6, opens the contact request (phase 106). Bit 0x2000000, or
				// SELECT on index 7, goes to phase 100. Bit 0x8000000 goes to the gcm question
				// (phase 114).
				if (app.fade_cnt == 0 && app.gamPha == 7)
				{
					if ((app.joyOldOffTrg & 0x1000000L) != 0L || (app.selNum == 6 && (app.joyTrg & _KEY_DIR_SELECT) != 0L && daily_bonus_flg == 0))
					{
						snd_req_sub(app, KEY_DIR_10, 1);
						app.gamPha = 106;
					}
					else if ((app.joyTrg & 0x2000000L) != 0L || (app.selNum == 7 && (app.joyTrg & _KEY_DIR_SELECT) != 0L && daily_bonus_flg == 0))
					{
						snd_req_sub(app, KEY_DIR_10, 1);
						app.gamPha = 100;
					}
					else if ((app.joyOldOffTrg & 0x8000000L) != 0L)
					{
						snd_req_sub(app, KEY_DIR_10, 1);
						app.gamPha = 114;
					}
				}
				// A positive fade_cnt fades the title in with alpha 255 * fade_cnt / 5, counting
				// down. A negative one counts up with alpha 255 * (5 + fade_cnt) / 5, e.g. -5
				// gives 0 and -1 gives 204. On reaching 0 it becomes 9999, so the input checks
				// that need fade_cnt == 0 stay closed.
				if (app.fade_cnt != 0)
				{
					if (app.fade_cnt > 0)
					{
						fillRectRGB(0, 0, 960, 640, 0 | ((255 * app.fade_cnt / 5) & 0xFF) << KEY_DIR_10, 0, 1);
						app.fade_cnt--;
					}
					else
					{
						fillRectRGB(0, 0, 960, 640, 0 | ((255 * (5 + app.fade_cnt) / 5) & 0xFF) << KEY_DIR_10, 0, 1);
						app.fade_cnt++;
						if (app.fade_cnt == 0)
						{
							app.fade_cnt = 9999;
						}
					}
				}
			}
			if (app.menu_act_time != 0)
			{
				title_menu_back(app);
			}
			break;
		}
		// Difficulty select. The two description lines for the highlighted level are entries
		// selNum * 2 and selNum * 2 + 1, so the table holds two lines per level.
		case 57:
		{
			bgm_req(app, 8);
			app.selNum = icade_key_csr_get(app.selNum);
			draw_title(app);
			window_draw(app, 0, 289, 960, 92, KEY_DIR_18, 0, 100, 100);
			window_draw(app, 0, 385, 960, 135, 1, 0, 100, 100);
			if (japan)
			{
				draw_ptn_key_sub(app, "よわい", KEY_SENSOR_INIT, 445, 196, 58, KEY_DIR_10, 0, app.selNum, 0, 0, 1, 100);
				draw_ptn_key_sub(app, "ふつう", 279, 445, 196, 58, KEY_DIR_11, 1, app.selNum, 0, 0, 1, 100);
				draw_ptn_key_sub(app, "つよい", 504, 445, 196, 58, KEY_DIR_12, 2, app.selNum, 0, 0, 1, 100);
				draw_ptn_key_sub(app, "とてもつよい", 729, 445, 196, 58, KEY_DIR_13, 3, app.selNum, 0, 0, 1, 100);
				__setColor(app, 16774950);
				drawString_sub(app, "難易度を選択してください。", 480, 393, 9);
			}
			else
			{
				draw_ptn_key_sub(app, "Easy", KEY_SENSOR_INIT, 445, 196, 58, KEY_DIR_10, 0, app.selNum, 0, 0, 1, 70);
				draw_ptn_key_sub(app, "Normal", 279, 445, 196, 58, KEY_DIR_11, 1, app.selNum, 0, 0, 1, 70);
				draw_ptn_key_sub(app, "Hard", 504, 445, 196, 58, KEY_DIR_12, 2, app.selNum, 0, 0, 1, 70);
				draw_ptn_key_sub(app, "Expert", 729, 445, 196, 58, KEY_DIR_13, 3, app.selNum, 0, 0, 1, 70);
				__setColor(app, 16774950);
				drawString_sub(app, "Select a difficulty.", 480, 393, 9);
			}
			__setColor(app, 16777215);
			if (japan)
			{
				drawString_sub(app, nannido_setumei[app.selNum * 2], 480, 301, 9);
				drawString_sub(app, nannido_setumei[app.selNum * 2 + 1], 480, 339, 9);
			}
			else
			{
				drawString_sub(app, e_nannido_setumei[app.selNum * 2], 480, 301, 9);
				drawString_sub(app, e_nannido_setumei[app.selNum * 2 + 1], 480, 339, 9);
			}
			// A release on one of the four buttons moves the selection to it, or confirms it when
			// it is already selected.
			if ((app.joyOldOffTrg & 251658240L) != 0L)
			{
				get_sc_key_idx(app.joyTrg & 251658240L);
				int sel_result = 0;
				if ((app.joyOldOffTrg & 0x1000000L) != 0L)
				{
					if (app.selNum != 0)
					{
						app.selNum = 0;
						shared_data._selNum = 0;
						sel_result = 1;
					}
				}
				else if ((app.joyOldOffTrg & 0x2000000L) != 0L)
				{
					if (app.selNum != 1)
					{
						app.selNum = 1;
						shared_data._selNum = 1;
						sel_result = 1;
					}
				}
				else if ((app.joyOldOffTrg & 0x4000000L) != 0L)
				{
					if (app.selNum != 2)
					{
						app.selNum = 2;
						shared_data._selNum = 2;
						sel_result = 1;
					}
				}
				else if ((app.joyOldOffTrg & 0x8000000L) != 0L && app.selNum != 3)
				{
					app.selNum = 3;
					shared_data._selNum = 3;
					sel_result = 1;
				}
				// Confirm path. Title images are freed and game data is initialised. The level
				// goes to scr_flg[140], is copied to sys_save[KEY_DIR_11] and saved. A map name
				// index of 999 is treated as 0, and phase 11 starts the map load with a fresh
				// start time.
				if (sel_result == 0)
				{
					snd_req_sub(app, KEY_DIR_10, 1);
					snd_stop(app, 0);
					image_delete(app, 1);
					app.sync_time = KEY_DIR_ALL;
					image_delete(app, 2);
					image_delete(app, 9);
					image_delete(app, 3);
					image_delete(app, 10);
					__setColor(app, 0);
					_fillRect(0, 0, 960, 640);
					game_data_init(app);
					app.scr_flg[140] = (sbyte)app.selNum;
					app.sys_save[KEY_DIR_11] = app.scr_flg[140];
					data_idx_save(app, app.sys_save, 0, 0, 356);
					app.map_name_idx = app.scr_hensu[421];
					if (app.map_name_idx == 999)
					{
						app.map_name_idx = 0;
					}
					app.map_name_idx2 = app.scr_hensu[407];
					app.map_name_cancel = 0;
					app.map_name_pha = 0;
					app.battle_flg = false;
					app.jskl_set_flg = false;
					app.sftKeyChg = 0;
					app.gamPha = 11;
					app.genCnt = 0;
					app.genFlg = 0;
					app.image_ptn[1] = get_ply_ptn(app, app.scr_hensu[1219]);
					app.startGameTime = currentTimeMillis();
					app.suspendTime = 0L;
					msg_rireki_init(app);
				}
				else if (sel_result == 1)
				{
					snd_req_sub(app, KEY_DIR_9, 1);
				}
			}
			else if ((app.joyTrg & _KEY_DIR_SOFT1) != 0L)
			{
				// The soft key returns to title setup phase 6; nothing is saved.
				snd_req_sub(app, KEY_DIR_10, 1);
				app.gamPha = 6;
				app.sftKeyChg = 0;
			}
			cock_waku_draw(app, 0);
			break;
		}
		// Prologue: phase 42 resets proPha and falls into the running case.
		case 42:
			app.gamPha = KEY_DIR_29;
			app.proPha = 0;
			goto case 43;
		case 43:
		{
			// draw_pos_bai_flg is zeroed for the prologue drawing and restored at the end of the
			// case, so later phases see their own value.
			int drw_p = draw_pos_bai_flg;
			draw_pos_bai_flg = 0;
			__setColor(app, 788026);
			_fillRect(0, 0, 960, 640);
			sys_key_req(10, -screen_ofx, -screen_ofy, screen_width, screen_height, 1, 2);
			// genCnt is the scroll clock. Holding SELECT advances it by 8 per frame instead of 1.
			if ((app.joy & _KEY_DIR_SELECT) != 0L || (app.joyPad & _KEY_DIR_SELECT) != 0L)
			{
				app.genCnt += 8;
			}
			else
			{
				app.genCnt++;
			}
			// proPha steps: 0 starts music and an opening effect; 5 waits until bit 0x80 of
			// efe_draw_flg is set; 6 scrolls the text; 7 runs a closing effect and leaves; 8
			// leaves straight to phase 11.
			switch (app.proPha)
			{
			case 0:
				bgm_req(app, 8);
				app.proPha = 5;
				app.pro_fill_ht = KEY_DIR_26;
				efe_set(app, KEY_DIR_SC_DN, 10, 0, 0, 0);
				goto case 5;
			case 5:
				SprReqSubF(shared_data.all_img[1], (int)(-88.0), (int)(-64.0), (int)(-1.0), (int)(-1.0), (int)(-1.0), (int)(-1.0), 0, 0, 1136f / (float)Iget_image_width(1), 768f / (float)Iget_image_height(1), 0, -1, 0, 100, 100);
				disp_efe_ctrl(app);
				if ((app.efe_draw_flg & 0x80) != 0)
				{
					app.genCnt = 0;
					app.pro_str_idx = -9;
					app.proPha = 6;
				}
				else
				{
					efe_draw(app);
				}
				break;
			case 6:
				SprReqSubF(shared_data.all_img[1], (int)(-88.0), (int)(-64.0), (int)(-1.0), (int)(-1.0), (int)(-1.0), (int)(-1.0), 0, 0, 1136f / (float)Iget_image_width(1), 768f / (float)Iget_image_height(1), 0, -1, 0, 100, 100);
				string[][] pro_str = !japan ? e_prologue2_str : prologue2_str;
				setClipPush();
				setClip(0, 115, 960, 429);
				// pro_str_idx starts at -9 and advances once every KEY_DIR_12 counts of genCnt, at
				// most once per frame. Only indices inside pro_str are drawn, so lines enter
				// from below.
				if (app.genCnt >= (app.pro_str_idx + 10) * KEY_DIR_12)
				{
					app.pro_str_idx++;
				}
				for (j = 0; j < 9; j++)
				{
					if (j + app.pro_str_idx < 0 || j + app.pro_str_idx >= pro_str.Length)
					{
						continue;
					}
					// Each entry is [color index as text, line]; the index is parsed every frame
					// and looked up in col_tbl. Within each KEY_DIR_12-tick slot the y position
					// drops 2 pixels per tick, then the next entry takes over the row.
					int col_idx = int.Parse(pro_str[j + app.pro_str_idx][0]);
					__setColor(app, col_tbl[col_idx]);
					drawString_sub(app, pro_str[j + app.pro_str_idx][1], 480, (USER_KEY_BUTTON_MAX + j * KEY_DIR_12 - app.genCnt % KEY_DIR_12) * 2, 1);
				}
				setClipPop();
				// Scrolling ends once genCnt passes (pro_str.Length + 8) * KEY_DIR_12 +
				// KEY_DIR_16. At that point the closing effect starts.
				if (app.genCnt > (pro_str.Length + 8) * KEY_DIR_12 + KEY_DIR_16)
				{
					app.proPha = 7;
					efe_set(app, 14, 10, 0, 0, 0);
				}
				break;
			case 7:
				SprReqSubF(shared_data.all_img[1], (int)(-88.0), (int)(-64.0), (int)(-1.0), (int)(-1.0), (int)(-1.0), (int)(-1.0), 0, 0, 1136f / (float)Iget_image_width(1), 768f / (float)Iget_image_height(1), 0, -1, 0, 100, 100);
				disp_efe_ctrl(app);
				if ((app.efe_draw_flg & 0x80) != 0)
				{
					__setColor(app, 0);
					_fillRect(0, 0, 960, 640);
					image_delete(app, 1);
					// scr_hensu[371] zero goes to phase KEY_DIR_30 with credit_idx 0. Otherwise
					// the clear save is built, sys_save[KEY_DIR_5] is set and saved, and phase
					// KEY_DIR_10 follows.
					if (app.scr_hensu[371] == 0)
					{
						app.gamPha = KEY_DIR_30;
						app.credit_idx = 0;
						app.sftKeyChg = KEY_DIR_4;
						app.sftKeyChg2 = 0;
					}
					else
					{
						app.gamPha = KEY_DIR_10;
						app.clr_save_flg = 1;
						app.title_jump = 1;
						clear_save_make(app);
						app.sys_save[KEY_DIR_5] = 1;
						data_idx_save(app, app.sys_save, 0, 0, 356);
						app.sftKeyChg = 9;
					}
					app.efe_draw_flg = 0;
					snd_stop(app, 0);
					app.sftKeyChg = 0;
				}
				else
				{
					efe_draw(app);
				}
				break;
			case 8:
				__setColor(app, 0);
				_fillRect(0, 0, 960, 640);
				image_delete(app, 1);
				app.gamPha = 11;
				app.efe_draw_flg = 0;
				snd_stop(app, 0);
				app.sftKeyChg = 0;
				break;
			}
			draw_pos_bai_flg = drw_p;
			break;
		}
		// Two-page notice: credit_idx 0 shows the first page and 1 the second.
		case 44:
			__setColor(app, 0);
			_fillRect(0, 0, 960, 640);
			setFont(0, KEY_DIR_16);
			__setColor(app, 16777215);
			if (app.credit_idx == 0)
			{
				if (japan)
				{
					drawStringCenter("クリアデータをセーブすると「◆」マークがつきます。", 480, 110);
					drawStringCenter("「◆」マークのついたセーブデータをロードすると、", 480, 150);
					drawStringCenter("ラストボス撃破直後の状態から始まります。", 480, 190);
					drawStringCenter(get_pname_chg(app, "全く新しいストーリーが引き続き始まりますので"), 480, 230);
					drawStringCenter("そのまま新章をお楽しみください。", 480, 270);
					__setColor(app, 65280);
					drawStringCenter("■■■新しいストーリーでの追加要素■■■", 480, 310);
					__setColor(app, 16777215);
					drawStringCenter("闘技場の交換所に新たな交換アイテムの追加", 480, 350);
					drawStringCenter("新たな仲間の追加", 480, 390);
					drawStringCenter("新たなクエストの発生", 480, 430);
					drawStringCenter("月光街道の一部に変化が････！？", 480, 470);
					drawStringCenter("こずえの道の一部に変化が････！？ ", 480, 510);
					drawStringCenter(" ", 480, 590);
					drawStringCenter(" ", 480, 630);
				}
				else
				{
					drawStringCenter("Saving the Clear Data will cause a ◆ mark to appear", 480, 110);
					drawStringCenter("next to the Save Data. Loading this Save Data will", 480, 150);
					drawStringCenter("place the party right before the final battle.", 480, 190);
					drawStringCenter(get_pname_chg(app, "This will also begin a completely new chapter in the"), 480, 230);
					drawStringCenter("story, so please enjoy it!", 480, 270);
					__setColor(app, 65280);
					drawStringCenter("■■■ Extra Game Content ■■■", 480, 310);
					__setColor(app, 16777215);
					drawStringCenter("1) New items have been added to the battle arena exchange!", 480, 350);
					drawStringCenter("2) New companions have been added!", 480, 390);
					drawStringCenter("3) New quests have been added!", 480, 430);
					drawStringCenter("4) A section of Munlus Road has changed!", 480, 470);
					drawStringCenter("5) A section of Kozwe Pass has changed!", 480, 510);
					drawStringCenter(" ", 480, 590);
					drawStringCenter(" ", 480, 630);
				}
			}
			else if (japan)
			{
				__setColor(app, 65280);
				drawStringCenter("■■クリアデータをセーブする際の注意事項■■", 480, KEY_ALL_WORK_IDX);
				__setColor(app, 16777215);
				drawStringCenter("クリアデータをクリア寸前などのセーブデータに", 480, 200);
				drawStringCenter("上書きしてしまうと、ノーマルエンディングを", 480, 240);
				drawStringCenter("見る機会がなくなってしまいます。", 480, 280);
				drawStringCenter("再度ノーマルエンディングを見たい場合は", 480, 320);
				drawStringCenter("クリア前のセーブデータを別スロットに残しつつ", 480, 360);
				drawStringCenter("クリアデータをセーブすることをお勧めします。", 480, 400);
				drawStringCenter("それではクリアデータをセーブする画面へ移行します。", 480, 480);
				drawStringCenter(string.Empty, 480, 760);
			}
			else
			{
				__setColor(app, 65280);
				drawStringCenter("■■ A Caution when Saving Clear Data ■■", 480, KEY_ALL_WORK_IDX);
				__setColor(app, 16777215);
				drawStringCenter("Upon proceeding to the new chapter, the normal ending will", 480, 200);
				drawStringCenter("no longer be able to be viewed if saved to the current file.", 480, 240);
				drawStringCenter("Therefore, it is recommended to select a different file to", 480, 280);
				drawStringCenter("save to when saving the Clear Data.", 480, 320);
				drawStringCenter(" ", 480, 360);
				drawStringCenter("Clear Data will be saved on the next page.", 480, 400);
				drawStringCenter(" ", 480, 480);
				drawStringCenter(string.Empty, 480, 760);
			}
			draw_ptn(app, 177, 904, 480 + screen_ofy + 116 - KEY_DIR_SC_UP + app.sysTim / 4 % 5);
			sys_key_req(10, -screen_ofx, -screen_ofy, screen_width, screen_height, 1, 2);
			// genCnt must count down to 0 before SELECT is read. Each press turns a page, and the
			// second press builds the clear save, saves system data and moves to phase KEY_DIR_10.
			if (app.genCnt > 0)
			{
				app.genCnt--;
			}
			else if ((app.joyTrg & _KEY_DIR_SELECT) != 0L)
			{
				snd_req_sub(app, KEY_DIR_10, 1);
				app.credit_idx++;
				if (app.credit_idx == 2)
				{
					app.gamPha = KEY_DIR_10;
					app.clr_save_flg = 1;
					app.title_jump = 1;
					clear_save_make(app);
					app.sys_save[KEY_DIR_5] = 1;
					data_idx_save(app, app.sys_save, 0, 0, 356);
					app.sftKeyChg = 9;
				}
			}
			break;
		case 20:
			menu_load_init(app);
			goto case 21;
		// menu_load_ctrl may change gamPha. The title-menu drawing below happens only if the phase
		// is still KEY_DIR_7 afterwards.
		case 21:
			draw_title(app);
			menu_load_ctrl(app);
			if (app.gamPha == KEY_DIR_7)
			{
				title_menu_back(app);
				if (app.menu_act_time != 0 || app.title_menu_end_flg == 0)
				{
					menu_load_draw(app);
				}
				if (app.title_jump != 0)
				{
					cock_waku_draw(app, 0);
				}
			}
			break;
		case 24:
			menu_save_init(app);
			goto case 25;
		// The same pattern as the load menu. The frame is drawn when title_jump, clr_save_flg or
		// taiken_save_flg is set.
		case 25:
			menu_save_ctrl(app);
			if (app.gamPha == KEY_DIR_11)
			{
				title_menu_back(app);
				if (app.menu_act_time != 0 || app.title_menu_end_flg == 0)
				{
					menu_save_draw(app);
				}
				if (app.title_jump != 0 || app.clr_save_flg != 0 || app.taiken_save_flg != 0)
				{
					cock_waku_draw(app, 0);
				}
			}
			break;
		// Map load start. It frees battle and menu images, asks for resource unloading, and
		// collects garbage twice around the finalizer wait. It clears the key buffer and every
		// input word, arms loader mode 2 with phase KEY_DIR_SC_UP next, and sets
		// coroutine_make_flg.
		case 11:
			ctl_img_free(app);
			btl_chr_img_init(app);
			btl_voi_all_release();
			image_delete(app, KEY_DIR_ANA_ALL);
			image_delete(app, KEY_DIR_ANA_ALL2);
			image_delete(app, KEY_DIR_MAX);
			image_delete(app, 11);
			image_delete(app, KEY_DIR_MOVE);
			// A continue with scr_flg[60] at 0 clears worpWalk and sets efe_wait_pha to 2.
			if (app.continue_flg != 0 && app.scr_flg[60] == 0)
			{
				app.worpWalk = 0;
				app.efe_wait_pha = 2;
			}
			app.get_res_mode = 2;
			app.get_res_mode_idx = 0;
			app.draw_gage_len = 0;
			app.gamPha = KEY_DIR_SC_UP;
			app.sftKeyChg = 0;
			app.bk_sftKeyChg = app.bk_sftKeyChg2 = -1;
			app.niku_reset_cancel_flg = 0;
			shared_data.key_spr_not_draw = 0;
			app.sub_cock_draw_cancel_flg = 0;
			app.game_load_flg = 0;
			layer_zoom[1] = 1f;
			GSYS.res_unload_req_flg = 1;
			System.GC.Collect();
			System.GC.WaitForPendingFinalizers();
			System.GC.Collect();
			key_buf_clear();
			app.joyOldOffTrg = (app.joyPad = (app.joyNowTrg = (app.joy_mem = (app.joy_wait = (app.joyCntPadCnt = (app.joyCntPad = (app.joyCnt = (app.joyOld = (app.joyTrg = (app.joy = 0L))))))))));
			if (app.scr_flg[101] == 2)
			{
				__setColor(app, 16777215);
			}
			else
			{
				__setColor(app, 0);
			}
			_fillRect(0, 0, 960, 640);
			coroutine_make_flg = 1;
			break;
		// Waits on the loading screen until coroutine_pha and coroutine_make_flg are both 0. It
		// then enters phase KEY_DIR_SC_DN with routing reset, music chosen and all input cleared.
		case 12:
			layer_zoom[1] = 1f;
			if (app.scr_flg[101] == 2)
			{
				__setColor(app, 16777215);
			}
			else
			{
				__setColor(app, 0);
			}
			_fillRect(0, 0, 960, 640);
			if (app.scr_flg[101] == 0)
			{
				draw_now_loading(app, app.sysTim, icade_col_par_get());
			}
			if (coroutine_pha == 0 && coroutine_make_flg == 0)
			{
				GSYS.route_ctrl_init(1);
				zoom_tx = (zoom_ty = -1);
				app.gamPha = KEY_DIR_SC_DN;
				app.scr_flg[KEY_DIR_14] = KEY_DIR_2;
				app.scr_flg[63] = 0;
				app.now_loading_type = 0;
				// cel_move_cnt 6 with nuru_chk_tbl_world is used only when scr_hensu[460] and
				// sys_save[146] are 0 and scr_flg[KEY_DIR_23] is not 2. Every other case uses 4
				// with the base table.
				if (app.scr_hensu[460] == 0 && app.sys_save[146] == 0)
				{
					if (app.scr_flg[KEY_DIR_23] == 2)
					{
						cel_move_cnt = 4;
						nuru_chk_tbl = nuru_chk_tbl_base;
					}
					else
					{
						cel_move_cnt = 6;
						nuru_chk_tbl = nuru_chk_tbl_world;
					}
				}
				else
				{
					cel_move_cnt = 4;
					nuru_chk_tbl = nuru_chk_tbl_base;
				}
				map_bgm_req_set(app);
				wep_work_err_chk(app);
				if (app.map_warp_fade_in_req != 0)
				{
					app.map_warp_fade_in_req = 0;
					efe_set(app, KEY_DIR_SC_DN, 10, 0, 0, 0);
				}
				key_buf_clear();
				app.joyOldOffTrg = (app.joyPad = (app.joyNowTrg = (app.joy_mem = (app.joy_wait = (app.joyCntPadCnt = (app.joyCntPad = (app.joyCnt = (app.joyOld = (app.joyTrg = (app.joy = 0L))))))))));
			}
			shared_data.sys_window_flg = KEY_DIR_2;
			break;
		case 32:
			app.btl_mayose_next_btl_flg = 0;
			app.mayose_btl_num = 0;
			app.mayose_btl_flg = false;
			app.mayose_btl_chk_keep = 0;
			app.mayose_btl_retry_flg = false;
			pha_btl_ini(app);
			GSYS.route_ctrl_init(1);
			zoom_tx = (zoom_ty = -1);
			ply_next_pos_init(app);
			break;
		case 49:
			pha_btl_retry_ini(app);
			break;
		case 33:
			pha_btl_ini_map(app);
			break;
		case 52:
			pha_btl_ini_map2(app);
			break;
		case 75:
			GSYS.game_btl_flg = true;
			char_font_set(app, KEY_DIR_2);
			__setColor(app, 0);
			_fillRect(0, 0, 960, 640);
			draw_now_loading(app, app.sysTim, icade_col_par_get());
			// Each call moves ply_fbx_load_idx to the next slot whose scr_hensu[1211 + idx] is not
			// -1, stopping at 6; index 3 is never skipped. Once the index is at 6,
			// ply_fbx_load_idx2 advances the same way through the 9 entries at 4365 +
			// scr_hensu[4455] * 9. Reaching 9 moves to phase 76 and resets only the first index.
			if (app.ply_fbx_load_idx < 6)
			{
				do
				{
					app.ply_fbx_load_idx++;
				}
				while (app.scr_hensu[1211 + app.ply_fbx_load_idx] == -1 && app.ply_fbx_load_idx != 3 && app.ply_fbx_load_idx < 6);
			}
			if (app.ply_fbx_load_idx >= 6)
			{
				do
				{
					app.ply_fbx_load_idx2++;
				}
				while (app.scr_hensu[4365 + app.scr_hensu[4455] * 9 + app.ply_fbx_load_idx2] == -1 && app.ply_fbx_load_idx2 < 9);
				if (app.ply_fbx_load_idx2 >= 9)
				{
					app.gamPha = 76;
					app.ply_fbx_load_idx = 0;
					if (app.mayose_btl_num != 0)
					{
						btl_auto_motion_chg(app);
					}
				}
			}
			break;
		case 76:
			pha_btl_ini2(app);
			break;
		case 77:
			pha_btl_ini3(app);
			break;
		case 34:
			// Battle frames run at the battle rate; phase 47 switches back to the normal rate.
			GSYS.set_fps(Glb.Def.BFPS);
			pha_btl(app);
			break;
		// Field phase. With rireki_disp_flg set, only draw flags and message wait states are
		// updated. Otherwise routing and the script run before the frame is painted.
		case 13:
			player_move_flg = 0;
			shared_data.sys_window_flg |= KEY_DIR_2;
			app.sync_time = KEY_DIR_ALL;
			if (app.rireki_disp_flg != 0)
			{
				if (app.menu_memo_jump)
				{
					app.cptDrw |= msgDrw[1];
				}
				else
				{
					app.cptDrw |= app.msgFlg;
				}
				// During effect types 1 to 3, or when more effects are requested than
				// tefe_lock_cnt outside phase KEY_DIR_MAX, bits 0x208 are cleared from cptDrw
				// (-521 is ~0x208) unless mov_next_flg is set.
				if ((app.efe_draw_flg & 0x7F) == 2 || (app.efe_draw_flg & 0x7F) == 3 || (app.efe_draw_flg & 0x7F) == 1 || (shared_data.effect_req_cnt > app.tefe_lock_cnt && app.gamPha != KEY_DIR_MAX))
				{
					if (!app.mov_next_flg)
					{
						app.cptDrw &= -521;
					}
				}
				// scr_msg_wait 2 parks uin_cnt: a positive count is copied to uin_cnt_copy before
				// uin_cnt is zeroed.
				if (app.scr_msg_wait == 2)
				{
					if (app.uin_cnt > 0)
					{
						app.uin_cnt_copy = app.uin_cnt;
					}
					app.uin_cnt = 0;
				}
				if (app.scr_msg_wait == 3 || app.scr_msg_wait == 9 || app.scr_msg_wait == 4 || app.scr_msg_wait == 8)
				{
					cptDraw_clr(app, app.bup_not_clr);
				}
			}
			else
			{
				// Route following runs only when the script is unlocked, no message waits, no
				// effect is active (or the active one has bit 0x80) and no menu is open. Any other
				// frame cancels the route and the pending target. heal_auto_pha or riremito_pha
				// being set cancels it again after it runs.
				if (!Scr_lock_chk(app) && app.scr_msg_wait == 0 && (app.efe_draw_flg == 0 || (app.efe_draw_flg & 0x80) != 0) && app.mnuFlg == 0)
				{
					GSYS.route_ctrl_exec();
					if (app.sys_save[KEY_DIR_17] == 0)
					{
						app.key_pad_chg_draw = 1;
					}
					if (app.heal_auto_pha != 0 || app.riremito_pha != 0)
					{
						GSYS.route_ctrl_init(1);
						ply_next_pos_init(app);
						zoom_tx = (zoom_ty = -1);
					}
				}
				else
				{
					GSYS.route_ctrl_init(1);
					ply_next_pos_init(app);
				}
				run_scr(app);
				// When run_scr set game_load_flg, the flag is cleared and painting is skipped for
				// this frame.
				if (app.game_load_flg != 0)
				{
					app.game_load_flg = 0;
					break;
				}
				// sync_time becomes 90 when a menu or draw flags 0x1408 are up, and 60 when the
				// script is locked or waiting. Otherwise it keeps the KEY_DIR_ALL set at the top
				// of this phase.
				if (app.mnuFlg != 0 || (app.cptDrw & 0x1408) != 0)
				{
					app.sync_time = 90;
				}
				else if (Scr_lock_chk(app) || app.scr_msg_wait != 0)
				{
					app.sync_time = 60;
				}
			}
			paint_scr(app);
			cock_waku_draw(app, 0);
			game_end_chk(app);
			// cock_half_wait counts idle frames up to KEY_DIR_26 while there is no movement or
			// direction input. Direction input or a pending walk target resets it to 0, and other
			// combinations leave it unchanged.
			if (player_move_flg == 0 && shared_data.key_deg == -1 && !icade_move_key_on())
			{
				if (app.cock_half_wait < KEY_DIR_26)
				{
					app.cock_half_wait++;
				}
			}
			else if (shared_data.key_deg != -1 || icade_move_key_on() || app.ply_next_pos_x >= 0 || app.ply_next_pos_y >= 0)
			{
				app.cock_half_wait = 0;
			}
			break;
		case 47:
			GSYS.set_fps(Glb.Def.FPS);
			pha_btl_end_ini(app);
			break;
		case 37:
			pha_btl_end(app);
			break;
		// Return to the map. genCnt first buys frames of the loading screen. Then fonts and map
		// characters are restored if map_op_del_flg is set, scr_hensu[422] == 2 triggers an effect
		// once, the map is flagged for rewrite, and the phase becomes KEY_DIR_SC_DN.
		case 71:
			__setColor(app, 0);
			_fillRect(0, 0, 960, 640);
			if (app.genCnt > 0)
			{
				app.genCnt--;
				draw_now_loading(app, app.sysTim, icade_col_par_get());
				break;
			}
			if (app.map_op_del_flg)
			{
				if (app.scr_hensu[460] <= 0)
				{
					char_font_set(app, KEY_DIR_18);
				}
				else
				{
					char_font_set(app, USER_KEY_BUTTON_MAX);
				}
				ply_speed = 1f;
				app.map_op_del_flg = false;
				map_chr_img_set(app, app.scr_hensu[460]);
			}
			if (app.scr_hensu[422] == 2)
			{
				app.scr_hensu[422] = 0;
				efe_set(app, 11, 5, 9999, 9999, 0);
			}
			app.mnuFlg = 0;
			app.selMnu = 0;
			app.map_rewrite_flg = 1;
			app.gamPha = KEY_DIR_SC_DN;
			app.bk_gamPha = KEY_DIR_SC_DN;
			shared_data.sys_window_flg &= -33;
			shared_data.key_spr_not_draw = 0;
			if (app.bk_layer_zoom != 0f)
			{
				layer_zoom[1] = app.bk_layer_zoom;
				app.bk_layer_zoom = 0f;
			}
			key_buf_clear();
			if (app.btl_shouhi_agp_num != 0)
			{
				kakin_dat_add(app, app.btl_shouhi_agp_num, 1);
				kakin_point_update(app);
				app.btl_shouhi_agp_num = 0;
			}
			// scr_flg[198] set passes -10 to kakin_dat_add and sets not_flip_cnt to 5.
			if (app.scr_flg[198] != 0)
			{
				kakin_dat_add(app, -10, 1);
				kakin_point_update(app);
				app.not_flip_cnt = 5;
			}
			break;
		case 38:
			app.gamPha = KEY_DIR_25;
			app.genCnt = 0;
			app.sftKeyChg = 0;
			app.sftKeyChg2 = 0;
			app.q_active = 0;
			app.q_active2 = 0;
			GSYS.set_fps(Glb.Def.FPS);
			goto case 39;
		case 39:
			pha_btl_game_over(app);
			break;
		case 82:
			app.sftKeyChg2 = 0;
			app.sftKeyChg = 3;
			app.selPos = 0;
			app.selAsk = 0;
			app.selSubMnu = 0;
			app.ticket_num_keep = 0;
			app.gamPha = 83;
			shared_data.key_spr_not_draw = 1;
			if (menu_chart_check(app, 5))
			{
				menu_chart_init(app, 5);
			}
			draw_2d_req_init(app);
			hard_key_init(app, 14, 0, 0, 0, 0);
			break;
		case 83:
			paint_scr(app);
			takara_draw(app);
			cock_waku_draw(app, 0);
			takara_ctrl(app);
			break;
		case 40:
			app.gamPha = KEY_DIR_27;
			app.sftKeyChg2 = 0;
			app.sftKeyChg = 3;
			app.map_name_pha = 0;
			world_map_show_init(app);
			shared_data.key_spr_not_draw = 1;
			app.genCnt = 0;
			break;
		// World map view. Event characters are stepped unless flagged with KEY_DIR_SHARP.
		case 41:
		{
			app.sync_time = 90;
			for (j = 0; j < app.eveChrCnt; j++)
			{
				if (app.gchr_flg[j] != 0 && (app.gchr_flg[j] & KEY_DIR_SHARP) == 0)
				{
					gchr_cnt_ctrl(app, j);
				}
			}
			paint_scr(app);
			world_map_show(app);
			cock_waku_draw(app, 0);
			world_map_ctrl(app);
			// The soft key is ignored while an effect runs. With genFlg 0 it releases image 1, and
			// it restores bk_gamPha only when zukan_jump_flg is 0. With genFlg nonzero it only
			// clears genFlg.
			if (app.efe_draw_flg != 0 || (app.joyTrg & _KEY_DIR_SOFT1) == 0L)
			{
				break;
			}
			snd_req_sub(app, KEY_DIR_10, 1);
			if (app.genFlg == 0)
			{
				if (app.zukan_jump_flg == 0)
				{
					app.gamPha = app.bk_gamPha;
					app.sftKeyChg = 2;
					app.sftKeyChg2 = 5;
					app.ply_next_pos_wait = 5;
				}
				shared_data.key_spr_not_draw = 0;
				app.sync_time = KEY_DIR_ALL;
				image_delete(app, 1);
				app.not_flip_cnt = 1;
			}
			else
			{
				app.genFlg = 0;
			}
			break;
		}
		case 58:
			icade_config_init(app);
			app.gamPha = 59;
			goto case 59;
		case 59:
		{
			// draw_pos_bai_flg is zeroed around icade_config_ctrl and restored afterwards.
			int drw_p3 = draw_pos_bai_flg;
			draw_pos_bai_flg = 0;
			icade_config_ctrl(app);
			draw_pos_bai_flg = drw_p3;
			break;
		}
		case 14:
			menu_help_init(app);
			goto case 18;
		case 18:
			draw_title(app);
			menu_help_ctrl(app);
			if (app.gamPha == KEY_DIR_4)
			{
				title_menu_back(app);
				if (app.menu_act_time != 0 || app.title_menu_end_flg == 0)
				{
					menu_help_draw(app);
				}
				if (app.title_jump != 0)
				{
					cock_waku_draw(app, 0);
				}
			}
			break;
		case 17:
			menu_option_init(app);
			goto case 19;
		case 19:
			draw_title(app);
			// sub_menu_flg picks the controller and the drawer: 0 is option, 1 is setting, and any
			// other value runs neither.
			if (app.sub_menu_flg == 0)
			{
				menu_option_ctrl(app);
			}
			else if (app.sub_menu_flg == 1)
			{
				menu_setting_ctrl(app);
			}
			if (app.gamPha == KEY_DIR_5)
			{
				title_menu_back(app);
				if (app.menu_act_time != 0 || app.title_menu_end_flg == 0)
				{
					if (app.sub_menu_flg == 0)
					{
						menu_option_draw(app);
					}
					else if (app.sub_menu_flg == 1)
					{
						menu_setting_draw(app);
					}
				}
				if (app.title_jump != 0)
				{
					cock_waku_draw(app, 0);
				}
			}
			break;
		case 80:
			app.selGrp = 5;
			app.selSys = 1;
			app.selAsk = 0;
			app.sftKeyChg = 4;
			app.sftKeyChg2 = 0;
			app.gamPha = 81;
			goto case 81;
		// Drawing happens only if kakin_chk_ctrl left the phase at 81.
		case 81:
			draw_title(app);
			kakin_chk_ctrl(app);
			if (app.gamPha == 81)
			{
				kakin_menu_draw(app, 0);
				cock_waku_draw(app, 0);
			}
			break;
		// Sets up phase KEY_DIR_30 with a black frame, stopped music, credit_timer at -6 and
		// genCnt at KEY_DIR_16.
		case 50:
			app.gamPha = KEY_DIR_30;
			app.sftKeyChg = KEY_DIR_4;
			app.sftKeyChg2 = 0;
			app.credit_timer = -6;
			app.credit_img_idx = 0;
			app.credit_img_idx2 = 0;
			app.credit_idx = 0;
			__setColor(app, 0);
			_fillRect(0, 0, 960, 640);
			bgm_stop(app);
			app.genCnt = KEY_DIR_16;
			break;
		// Phase 100 goes straight to 102, so the title never shows the two-button window of phase
		// 101.
		case 100:
			news_window_release();
			app.gamPha = 102;
			goto case 102;
		// Two-button window over image 2. Index 0 leads to phase 102 and index 1 back to phase 5;
		// a decision is recorded by turning selNum into 2 or 3.
		case 101:
		{
			clip_enable_flg = false;
			SprReqSubF(shared_data.all_img[2], (int)(-88.0), (int)(-64.0), (int)(-1.0), (int)(-1.0), (int)(-1.0), (int)(-1.0), 0, 0, 1136f / (float)Iget_image_width(2), 768f / (float)Iget_image_height(2), 0, -1, 0, 100, 100);
			clip_enable_flg = true;
			int win_w = 700;
			int win_h = 250;
			int win_x = (960 - win_w) / 2;
			int win_y = 640 - win_h - KEY_DIR_2;
			fillRectRGB(win_x, win_y, win_w, win_h, -2147192900, 0, 1);
			__setColor(app, 2434341);
			_drawRect(win_x, win_y, win_w, win_h);
			__setColor(app, 13618653);
			_drawRect(win_x + 1, win_y + 1, win_w - 2, win_h - 2);
			__setColor(app, 7828625);
			_drawRect(win_x + 2, win_y + 2, win_w - 4, win_h - 4);
			int text_y = win_y + KEY_DIR_2;
			int line_h = KEY_DIR_16;
			__setColor(app, 16777215);
			setHutiColor(app, 0);
			if (japan)
			{
				drawString_sub(app, "KEMCOのFacebookページを「いいね！」して", 480, text_y, 5);
				drawString_sub(app, "最新情報やセール情報をゲット！", 480, text_y + line_h, 5);
			}
			else
			{
				drawString_sub(app, "Click ”Like” on PRIRITEC's Facebook page to receive", 480, text_y, 5);
				drawString_sub(app, "the latest updates and sales information!", 480, text_y + line_h, 5);
			}
			int btn_w = 660;
			int btn_h = 80;
			int btn_x = (960 - btn_w) / 2;
			int btn_y = win_y + 76;
			int btn_step = 90;
			for (j = 0; j < 2; j++)
			{
				int cur = 1;
				if (app.selNum == j)
				{
					cur = 16400;
				}
				draw_win_cur_area(app, btn_x, btn_y + j * btn_step, btn_w, btn_h, cur, 14 + j);
				__setColor(app, 16777215);
				int str_flg = 1;
				if (app.selNum == j)
				{
					__setColor(app, 16776960);
					setHutiColor(app, 0);
					str_flg |= 4;
				}
				if (j == 0)
				{
					if (japan)
					{
						drawString_sub(app, "KEMCOのFacebookページへ", 480, btn_y + j * btn_step + (btn_h - KEY_DIR_16) / 2, str_flg);
					}
					else
					{
						drawString_sub(app, "Go to PRIRITEC's Facebook page", 480, btn_y + j * btn_step + (btn_h - KEY_DIR_16) / 2, str_flg);
					}
				}
				else if (japan)
				{
					drawString_sub(app, "戻る", 480, btn_y + j * btn_step + (btn_h - KEY_DIR_16) / 2, str_flg);
				}
				else
				{
					drawString_sub(app, "Return", 480, btn_y + j * btn_step + (btn_h - KEY_DIR_16) / 2, str_flg);
				}
			}
			shared_data.key_spr_not_draw = 1;
			cock_waku_draw(app, 0);
			int decide = 0;
			// A tap on the already-selected button decides, and a tap on the other moves to it.
			// The soft key always takes the return path.
			if ((app.joyTrg & tap_key_get(14, 2)) != 0L)
			{
				int tap_idx = get_tap_key_idx(app.joyTrg, 14, 2);
				if (tap_idx == app.selNum)
				{
					decide = 1;
					if (app.selNum == 0)
					{
						app.selNum = 2;
					}
					else
					{
						app.selNum = 3;
					}
				}
				else
				{
					app.selNum = tap_idx;
					snd_req_sub(app, KEY_DIR_9, 1);
				}
			}
			else if ((app.joyTrg & _KEY_DIR_SOFT1) != 0L)
			{
				decide = 1;
				app.selNum = 3;
			}
			else if ((app.joyTrg & _KEY_DIR_SELECT) != 0L)
			{
				decide = 1;
				if (app.selNum == 0)
				{
					app.selNum = 2;
				}
				else
				{
					app.selNum = 3;
				}
			}
			else
			{
				sel_ctrl(app);
			}
			if (decide != 0)
			{
				snd_req_sub(app, KEY_DIR_10, 1);
				if (app.selNum == 2)
				{
					app.gamPha = 102;
				}
				else
				{
					app.gamPha = 5;
				}
			}
			break;
		}
		case 102:
			// gamPha is set back to 5 before jump_web_page2, so this phase runs once and the next
			// frame rebuilds the title.
			app.gamPha = 5;
			__setColor(app, 0);
			_fillRect(0, 0, 960, 640);
			if (japan)
			{
				string url = "https://www.facebook.com/priritec.japan";
				string url_mobile = "https://www.facebook.com/priritec.japan";
				jump_web_page2(url, url_mobile);
			}
			else
			{
				string url = "https://www.facebook.com/priritec.global";
				string url_mobile = "https://www.facebook.com/priritec.global";
				jump_web_page2(url, url_mobile);
			}
			break;
		case 106:
			news_window_release();
			app.gamPha = 107;
			goto case 107;
		// The title continues in phase 7 on the same frame. otoiawase_wait 8 hides the contact
		// button and drops input for 8 frames.
		case 107:
			app.gamPha = 7;
			otoiawase_wait = 8;
			otoiawase_req();
			goto case 7;
		}
		// This runs after every phase that breaks out of the switch: notify-save and pad-change
		// checks, then the second blank fill for back_draw_cnt.
		ctrlNotifySaveNow(app);
		pad_chg_chk(app);
		if (back_draw_cnt > 0)
		{
			__setColor(app, 0);
			_fillRect(0, 0, 960, 640);
		}
		// An efe_end_next_pha of -1 survives only until the end of the frame that set it.
		if (app.efe_end_next_pha == -1)
		{
			app.efe_end_next_pha = 0;
		}
		if (soft_all_chg_chk(app) != 0)
		{
			_setSoftLabel(app, 1, sftKeyTbl[0]);
			_setSoftLabel(app, 0, sftKeyTbl[0]);
		}
		// sftKeyChg and sftKeyChg2 are requests, with -1 meaning none. A label is rewritten only
		// when the request differs from sftKeyNum or sftKeyNum2, and the request is cleared either
		// way. Phases blank a label directly by setting it empty with -1 and 0.
		if (app.sftKeyChg != -1)
		{
			if (app.sftKeyNum != app.sftKeyChg)
			{
				_setSoftLabel(app, 0, sftKeyTbl[app.sftKeyChg]);
				app.sftKeyNum = app.sftKeyChg;
			}
			app.sftKeyChg = -1;
		}
		if (app.sftKeyChg2 != -1)
		{
			// While btl_tut_flg is set, a request for label 6 on the second key becomes 0.
			if (app.btl_tut_flg != 0 && app.sftKeyChg2 == 6)
			{
				app.sftKeyChg2 = 0;
			}
			if (app.sftKeyNum2 != app.sftKeyChg2)
			{
				_setSoftLabel(app, 1, sftKeyTbl[app.sftKeyChg2]);
				app.sftKeyNum2 = app.sftKeyChg2;
			}
			app.sftKeyChg2 = -1;
		}
		// keep_data_chk_start brackets the phase: chr_soubi_keep runs before it and
		// ijyou_soubi_chk after it.
		if (app.keep_data_chk_start != 0)
		{
			ijyou_soubi_chk(app);
		}
		execImgCtrl();
		// Deferred dialog mode: input words are zeroed again, and then the dialog is drawn over
		// the finished frame. Once dialogFlg is 0, dialog_draw_out returns to 0 so the next dialog
		// is handled before the phase code.
		if (dialog_draw_out != 0 && app.dialogFlg != 0)
		{
			app.joyPad = (app.joy_mem = (app.joy_wait = (app.joyCntPadCnt = (app.joyCntPad = (app.joyCnt = (app.joyOld = (app.joyTrg = (app.joy = 0L))))))));
			drawDialog(app);
		}
		if (app.dialogFlg == 0)
		{
			dialog_draw_out = 0;
		}
	}
}

public partial class gameSystem
{


	private int[] flick_time = new int[4];

	private int[] touch_pos_x = new int[3];

	private int[] touch_pos_y = new int[3];

	private int[] last_touch_pos_x = new int[3];

	private int[] last_touch_pos_y = new int[3];

	private int[] first_touch_pos_x = new int[3];

	private int[] first_touch_pos_y = new int[3];

	private int[] drag_set_flg = new int[3];

	private int[] drag_area_x = new int[3];

	private int[] drag_area_y = new int[3];

	private int[] drag_area_wh = new int[3];

	private int[] drag_area_ht = new int[3];

	private int[] drag_area_x2 = new int[3];

	private int[] drag_area_y2 = new int[3];

	private int[] drag_area_wh2 = new int[3];

	private int[] drag_area_ht2 = new int[3];

	private int[] drag_start_x = new int[3];

	private int[] drag_start_y = new int[3];

	private int[] drag_idx = new int[3];

	private int[] drag_mode = new int[3];

	private int[] drag_time = new int[3];

	private int[] drag_key_area_max = new int[3];

	private int[] drag_key_area_xlen = new int[3];

	private int[] drag_key_area_addx = new int[3];

	private int[] drag_key_area_addy = new int[3];

	private int[] drag_key_area_width = new int[3];

	private int[] drag_key_area_height = new int[3];

	private int[] drag_key_area_ofx = new int[3];

	private int[] drag_key_area_ofy = new int[3];

	private int[] drag_reset_flg = new int[3];

	private int[] drag_end_x = new int[3];

	private int[] drag_end_y = new int[3];

	private int[] drag_wait = new int[3];

	private int[] drag_sub_dist_x = new int[3];

	private int[] drag_sub_dist_y = new int[3];

	private int[] drag_btn_mode = new int[3];

	private int[] drag_btn_stat = new int[3];

	private int[] drag_btn_width = new int[3];

	private int[] drag_btn_height = new int[3];

	private int[] drag_btn_list_all_num = new int[3];

	private int[] drag_btn_retu = new int[3];

	private int[] drag_btn_gyo = new int[3];

	private int[] drag_btn_idx = new int[3];

	private int[] drag_btn_add_idx = new int[3];

	private int[] drag_btn_spdx = new int[3];

	private int[] drag_btn_spdy = new int[3];

	private int[] drag_btn_addx = new int[3];

	private int[] drag_btn_addy = new int[3];

	private int[] drag_btn_hoseix = new int[3];

	private int[] drag_btn_hoseiy = new int[3];

	private int[] drag_btn_hosei_addx = new int[3];

	private int[] drag_btn_hosei_addy = new int[3];

	private int[] drag_btn_add_posx = new int[3];

	private int[] drag_btn_add_posy = new int[3];



	private void key_ctrl()
	{
		shared_data.analog_gage_y = shared_data.analog_gage_y_w[0];
		// menu_return and menu_end are rebuilt from the soft-key labels every frame. A null or
		// unmatched label leaves its slot at 0.
		gameLibWork.menu_return[0] = gameLibWork.menu_return[1] = 0;
		gameLibWork.menu_end[0] = gameLibWork.menu_end[1] = 0;
		long num = 0L;
		bool flag = gameLibWork.soft_label[0] != null;
		if (flag)
		{
			bool flag2 = gameLibWork.soft_label[0] == "戻る" || gameLibWork.soft_label[0] == "やめる";
			if (flag2)
			{
				gameLibWork.menu_return[0] = 1;
			}
			bool flag3 = gameLibWork.soft_label[0] == "終了";
			if (flag3)
			{
				gameLibWork.menu_end[0] = 1;
			}
			bool flag4 = gameLibWork.soft_label[0] == "BACK";
			if (flag4)
			{
				gameLibWork.menu_return[0] = 1;
			}
			bool flag5 = gameLibWork.soft_label[0] == "EXIT";
			if (flag5)
			{
				gameLibWork.menu_end[0] = 1;
			}
		}
		bool flag6 = gameLibWork.soft_label[1] != null;
		if (flag6)
		{
			// Slot 1 matches fewer return labels than slot 0.
			bool flag7 = gameLibWork.soft_label[1] == "戻る";
			if (flag7)
			{
				gameLibWork.menu_return[1] = 1;
			}
			bool flag8 = gameLibWork.soft_label[1] == "終了";
			if (flag8)
			{
				gameLibWork.menu_end[1] = 1;
			}
			bool flag9 = gameLibWork.soft_label[1] == "BACK";
			if (flag9)
			{
				gameLibWork.menu_return[1] = 1;
			}
			bool flag10 = gameLibWork.soft_label[1] == "EXIT";
			if (flag10)
			{
				gameLibWork.menu_end[1] = 1;
			}
		}
		int usrkey_idx = this.sys_key_buff_idx_chg();
		// When chk_key_req_ana returns 0, the analog direction is dropped before the tilt sensor
		// step runs.
		bool flag11 = this.chk_key_req_ana() == 0;
		if (flag11)
		{
			this.shared_data.analog_key_dir_flg = 0L;
		}
		this.sys_katamui_sensor_ctrl();
		gameSystem.gameWork.key = this.shared_data.analog_key_dir_flg;
		long num2 = this.sys_key_ctrl(usrkey_idx, out num);
		// A result of -1 from sys_key_ctrl discards all input this frame, including the carried
		// triggers and the released-key mask.
		bool flag12 = num2 == -1L;
		if (flag12)
		{
			this.shared_data.analog_key_dir_flg = 0L;
			gameSystem.gameWork.key = 0L;
			gameSystem.gameWork.key_trg = 0L;
			this.gameLibWork.joyTrg = 0L;
			this.gameLibWork.joyNowTrg = 0L;
			num2 = 0L;
			num = 0L;
		}
		gameSystem.gameWork.key |= num2;
		gameSystem.gameWork.up_key = num;
		// _key_set must run first: it moves the previous joy into joyKeyOld before _key_make
		// derives triggers from the new joy.
		this._key_set(this.gameLibWork, gameSystem.gameWork.key, gameSystem.gameWork.up_key);
		this._key_make(this.gameLibWork);
		gameSystem.gameWork.key_trg = this.gameLibWork.joyTrg;
		this.gameLibWork.joyOldOffTrg = this.gameLibWork.joyTrg;
		bool flag13 = this.shared_data.not_sel_cnt > 0;
		if (flag13)
		{
			this.shared_data.not_sel_cnt -= 1;
		}
		// Holding any key in mask 201 resets old_key. drag_ctrl cancels a drag on the same mask.
		bool flag14 = (this.gameLibWork.joy & 201L) != 0L;
		if (flag14)
		{
			gameSystem.old_key = 0L;
		}
	}

	public void _key_set(gameSystem.GameLib app, long now_key, long up_key)
	{
		app.joyKeyOld = app.joy;
		app.joy = now_key;
		app.joyOffTrg = up_key;
	}

	public void _key_make(gameSystem.GameLib app)
	{
		long joy = app.joy;
		// Rising edge: bits set in joy that were clear last frame. With joyOld 0b01 and joy 0b11,
		// joyTrg is 0b10. This value survives only in joyNowTrg, because joyTrg is rebuilt below.
		app.joyTrg = ((joy ^ app.joyOld) & joy);
		app.joyAdd = (joy | app.joyOld);
		app.joyAddTrg = ((app.joyAdd ^ app.joyAddOld) & app.joyAdd);
		// backKeyOnFlg is set only when a back trigger and the pad flag from onKeyEventBack meet
		// in the same frame. The pad flag is cleared right after, so each back event counts once.
		gameSystem.backKeyOnFlg = 0;
		bool flag = gameSystem.backKeyTrg != 0L && gameSystem.backKeyPadFlg != 0;
		if (flag)
		{
			gameSystem.backKeyOnFlg = 1;
		}
		gameSystem.backKeyPadFlg = 0;
		app.joyNowTrg = app.joyTrg;
		// From here joyTrg is the release-driven trigger: keys in up_key that are also still in
		// joy, plus the one-shot back and menu triggers.
		app.joyTrg = (app.joyOffTrg & app.joy);
		app.joyTrg |= gameSystem.backKeyTrg;
		// The back and menu triggers are consumed here, so each reaches joyTrg for exactly one
		// frame.
		gameSystem.backKeyTrg = 0L;
		app.joyTrg |= gameSystem.menuKeyTrg;
		gameSystem.menuKeyTrg = 0L;
		// joyJustTrg is taken before the blocking below, so it still reports input in frames where
		// joyTrg is zeroed.
		app.joyJustTrg = app.joyTrg;
		bool flag2 = this.gameLibWork.not_flip_cnt != 0 || this.gameLibWork.not_flip_cnt_w != 0;
		if (flag2)
		{
			app.joyTrg = 0L;
			app.joy = 0L;
			// joy_wait 2 keeps input blocked for one more frame after both not-flip counters reach
			// zero. 2 becomes 1 and is still blocked; 1 becomes 0 and passes.
			app.joy_wait = 2L;
			app.joyAdd = 0L;
			app.joyAddTrg = 0L;
			app.joyNowTrg = 0L;
		}
		else
		{
			bool flag3 = app.joy_wait > 0L;
			if (flag3)
			{
				app.joy_wait -= 1L;
				bool flag4 = app.joy_wait > 0L;
				if (flag4)
				{
					app.joyTrg = 0L;
					app.joy = 0L;
					app.joyAdd = 0L;
					app.joyAddTrg = 0L;
					app.joyNowTrg = 0L;
				}
			}
		}
		// joyAddOld takes joyAdd after blocking, so a key held through a blocked frame gives a
		// joyAddTrg once input resumes.
		app.joyAddOld = app.joyAdd;
		// joyOld takes the raw joy saved at entry, not the zeroed value, so a key held through
		// blocked frames gives no new rising edge afterwards.
		app.joyOld = joy;
	}

	/// <summary>
	/// Routes a back press to the first match in this order: soft label slot 0 (bit 256), slot 1
	/// (bit 512), an open dialog or return selection (bit 1024), a pending backKeyChk, then, only
	/// in mode 0, the end-of-game handling. The bits reach joyTrg in the next _key_make.
	/// </summary>
	public void onKeyEventBack(int mode)
	{
		int num = 0;
		bool flag = this.gameLibWork.menu_return[0] == 1;
		if (flag)
		{
			gameSystem.backKeyTrg |= 256L;
			num = 1;
		}
		else
		{
			bool flag2 = this.gameLibWork.menu_return[1] == 1;
			if (flag2)
			{
				gameSystem.backKeyTrg |= 512L;
				num = 1;
			}
			else
			{
				bool flag3 = this.gameLibWork.dialogFlg != 0 || this.gameLibWork.ret_sel_flg != 0;
				if (flag3)
				{
					gameSystem.backKeyTrg |= 1024L;
					num = 1;
				}
				else
				{
					bool flag4 = gameSystem.backKeyChk != 0L;
					if (flag4)
					{
						gameSystem.backKeyTrg |= gameSystem.backKeyChk;
						gameSystem.backKeyChk = 0L;
						num = 1;
					}
					else
					{
						bool flag5 = mode == 0;
						if (flag5)
						{
							int num2 = 0;
							bool flag6 = this.twitter_req_stat != 0;
							if (flag6)
							{
								// While twitter_req_stat is nonzero, the press acts like soft
								// label slot 0 and the end-game steps are skipped.
								gameSystem.backKeyTrg |= 256L;
								num2 = 1;
							}
							bool flag7 = num2 == 0;
							if (flag7)
							{
								bool flag8 = this.gameLibWork.game_end_flg == 0 && this.back_enable_flg != 0;
								if (flag8)
								{
									this.gameLibWork.game_end_flg = 1;
									// joy_wait 3 blocks key input for the next two _key_make
									// calls.
									this.gameLibWork.joy_wait = 3L;
								}
								else
								{
									// An end state above 2, other than 5, moves to 4. In game
									// phase 7 the key work and the cursor are also reset.
									bool flag9 = this.gameLibWork.game_end_flg > 2 && this.gameLibWork.game_end_flg != 5;
									if (flag9)
									{
										this.gameLibWork.game_end_flg = 4;
										bool flag10 = this.gameLibWork.gamPha == 7;
										if (flag10)
										{
											this.sys_key_work_init();
											this.check_dem_key_csr_pos_set(this.gameLibWork.selNum, -1);
										}
									}
								}
							}
						}
					}
				}
			}
		}
		// Set on every call, even when nothing matched. _key_make reads it together with
		// backKeyTrg and then clears it.
		gameSystem.backKeyPadFlg = 1;
	}

	public void onKeyEventMenu()
	{
		bool flag = this.shared_data.menuKeyChk != 0L;
		if (flag)
		{
			gameSystem.menuKeyTrg |= this.shared_data.menuKeyChk;
			this.shared_data.menuKeyChk = 0L;
		}
	}

	public void drag_area_init()
	{
		// Sets up all three drag slots. Each starts with drag_wait 5, so drag_ctrl ignores its
		// first five calls.
		for (int i = 0; i < 3; i++)
		{
			this.drag_set_flg[i] = 0;
			this.drag_reset_flg[i] = 0;
			this.drag_start_x[i] = -1;
			this.drag_start_y[i] = -1;
			this.drag_end_x[i] = -1;
			this.drag_end_y[i] = -1;
			this.drag_idx[i] = -1;
			this.drag_mode[i] = 0;
			this.drag_time[i] = 0;
			this.drag_key_area_max[i] = 0;
			this.drag_wait[i] = 5;
			this.drag_sub_dist_x[i] = 0;
			this.drag_sub_dist_y[i] = 0;
		}
	}

	public void drag_area_reset()
	{
		for (int i = 0; i < 3; i++)
		{
			this.drag_reset_flg[i] = 1;
		}
	}

	/// <summary>
	/// Clears only slots that are registered and were marked by drag_area_reset. A later
	/// drag_area_set_sub or drag_ctrl call unmarks a slot, so it survives.
	/// </summary>
	public void drag_area_clr()
	{
		for (int i = 0; i < 3; i++)
		{
			bool flag = this.drag_set_flg[i] == 1 && this.drag_reset_flg[i] == 1;
			if (flag)
			{
				this.drag_set_flg[i] = 0;
				this.drag_start_x[i] = -1;
				this.drag_start_y[i] = -1;
				this.drag_end_x[i] = -1;
				this.drag_end_y[i] = -1;
				this.drag_idx[i] = -1;
				this.drag_mode[i] = 0;
				this.drag_time[i] = 0;
				this.drag_key_area_max[i] = 0;
				this.drag_wait[i] = 5;
				this.drag_sub_dist_x[i] = 0;
				this.drag_sub_dist_y[i] = 0;
			}
		}
	}

	public void drag_ctrl_wait_set(int drag_id, int wait)
	{
		this.drag_wait[drag_id] = wait;
	}

	/// <summary>
	/// Moves the start point of an active drag by (ofx, ofy). If this puts the start 5 or more away
	/// from the touch, the drag is forced into moving mode. The absolute offsets are stored so the
	/// flick check subtracts them: with ofx -12, a raw flick of 40 in x counts as 28.
	/// </summary>
	public void drag_ctrl_start_pos_set(int drag_id, int ofx, int ofy)
	{
		bool flag = this.drag_start_x[drag_id] != -1;
		if (flag)
		{
			int num = this.drag_area_x[drag_id];
			int num2 = this.drag_area_y[drag_id];
			int num3 = this.drag_area_wh[drag_id];
			int num4 = this.drag_area_ht[drag_id];
			int i;
			for (i = 0; i < 3; i++)
			{
				// Only a touch this slot already tracks can match, and it must lie strictly inside
				// the primary area.
				bool flag2 = this.touch_pos_x[i] != -1 && this.last_touch_pos_x[i] == -1 && (this.drag_idx[drag_id] == -1 || this.drag_idx[drag_id] == i) && this.drag_idx[drag_id] != -1 && this.touch_pos_x[i] > num && this.touch_pos_x[i] < num + num3 && this.touch_pos_y[i] > num2 && this.touch_pos_y[i] < num2 + num4;
				if (flag2)
				{
					break;
				}
			}
			bool flag3 = i < 3;
			if (flag3)
			{
				this.drag_start_x[drag_id] = this.touch_pos_x[i] + ofx;
				this.drag_start_y[drag_id] = this.touch_pos_y[i] + ofy;
				this.drag_sub_dist_x[drag_id] = 0;
				this.drag_sub_dist_y[drag_id] = 0;
				bool flag4 = ofx != 0 || ofy != 0;
				if (flag4)
				{
					bool flag5 = this.get_distance(this.drag_start_x[drag_id], this.drag_start_y[drag_id], this.touch_pos_x[i], this.touch_pos_y[i]) >= 5;
					if (flag5)
					{
						this.drag_mode[drag_id] = 1;
						this.drag_sub_dist_x[drag_id] = ofx;
						bool flag6 = this.drag_sub_dist_x[drag_id] < 0;
						if (flag6)
						{
							this.drag_sub_dist_x[drag_id] *= -1;
						}
						this.drag_sub_dist_y[drag_id] = ofy;
						bool flag7 = this.drag_sub_dist_y[drag_id] < 0;
						if (flag7)
						{
							this.drag_sub_dist_y[drag_id] *= -1;
						}
					}
				}
			}
		}
	}

	public void drag_area_set(int drag_id, int x, int y, int wh, int ht, int key_area_ofx, int key_area_ofy, int key_area_max, int key_area_xlen, int key_area_width, int key_area_height, int key_area_addx, int key_area_addy)
	{
		// The same rectangle serves as both the start area and the continuation area.
		this.drag_area_set_sub(drag_id, x, y, wh, ht, x, y, wh, ht, key_area_ofx, key_area_ofy, key_area_max, key_area_xlen, key_area_width, key_area_height, key_area_addx, key_area_addy);
	}

	public void drag_area_set_sub(int drag_id, int x, int y, int wh, int ht, int x2, int y2, int wh2, int ht2, int key_area_ofx, int key_area_ofy, int key_area_max, int key_area_xlen, int key_area_width, int key_area_height, int key_area_addx, int key_area_addy)
	{
		this.drag_set_flg[drag_id] = 1;
		this.drag_reset_flg[drag_id] = 0;
		// Both rectangles are shifted by the screen offset here. Key cell offsets are later added
		// on top of these shifted values.
		this.drag_area_x[drag_id] = x + this.screen_ofx;
		this.drag_area_y[drag_id] = y + this.screen_ofy;
		this.drag_area_wh[drag_id] = wh;
		this.drag_area_ht[drag_id] = ht;
		this.drag_area_x2[drag_id] = x2 + this.screen_ofx;
		this.drag_area_y2[drag_id] = y2 + this.screen_ofy;
		this.drag_area_wh2[drag_id] = wh2;
		this.drag_area_ht2[drag_id] = ht2;
		this.drag_key_area_max[drag_id] = key_area_max;
		this.drag_key_area_xlen[drag_id] = key_area_xlen;
		this.drag_key_area_addx[drag_id] = key_area_addx;
		this.drag_key_area_addy[drag_id] = key_area_addy;
		this.drag_key_area_width[drag_id] = key_area_width;
		this.drag_key_area_height[drag_id] = key_area_height;
		this.drag_key_area_ofx[drag_id] = key_area_ofx;
		this.drag_key_area_ofy[drag_id] = key_area_ofy;
	}

	/// <summary>
	/// Returns 0 while unregistered, waiting or idle. Returns 19 when a key in mask 201 is held,
	/// and drops the drag state. While touched it returns drag_mode (0 or 1). On release it returns
	/// 18 for a tap on a key cell, or a flick code.
	/// </summary>
	public int drag_ctrl(int drag_id, out int move_add_pos_x, out int move_add_pos_y, out int key_on_area, out int move_ofs_x, out int move_ofs_y, bool flick_on, int flick_time, int dist)
	{
		int result = 0;
		move_add_pos_x = 0;
		move_add_pos_y = 0;
		key_on_area = -1;
		move_ofs_x = -1;
		move_ofs_y = -1;
		bool flag = this.drag_set_flg[drag_id] == 0;
		int result2;
		if (flag)
		{
			result2 = 0;
		}
		else
		{
			bool flag2 = this.drag_wait[drag_id] > 0;
			if (flag2)
			{
				this.drag_wait[drag_id]--;
				result2 = 0;
			}
			else
			{
				int num2 = this.drag_area_x[drag_id];
				int num3 = this.drag_area_y[drag_id];
				int num4 = this.drag_area_wh[drag_id];
				int num5 = this.drag_area_ht[drag_id];
				int num6 = this.drag_area_x2[drag_id];
				int num7 = this.drag_area_y2[drag_id];
				int num8 = this.drag_area_wh2[drag_id];
				int num9 = this.drag_area_ht2[drag_id];
				this.drag_reset_flg[drag_id] = 0;
				bool flag3 = (this.gameLibWork.joy & 201L) != 0L;
				if (flag3)
				{
					this.drag_start_x[drag_id] = -1;
					this.drag_start_y[drag_id] = -1;
					this.drag_idx[drag_id] = -1;
					this.drag_mode[drag_id] = 0;
					this.drag_time[drag_id] = 0;
					result2 = 19;
				}
				else
				{
					int num10;
					for (num10 = 0; num10 < 3; num10++)
					{
						// A touch is live while touch_pos_x is set and last_touch_pos_x is still
						// -1. A new touch must have started strictly inside the primary area. A
						// touch this slot already follows may also continue inside the second
						// area.
						bool flag4 = this.touch_pos_x[num10] != -1 && this.last_touch_pos_x[num10] == -1 && (this.drag_idx[drag_id] == -1 || this.drag_idx[drag_id] == num10) && ((this.first_touch_pos_x[num10] > num2 && this.first_touch_pos_x[num10] < num2 + num4 && this.first_touch_pos_y[num10] > num3 && this.first_touch_pos_y[num10] < num3 + num5) || (this.drag_idx[drag_id] != -1 && this.touch_pos_x[num10] > num6 && this.touch_pos_x[num10] < num6 + num8 && this.touch_pos_y[num10] > num7 && this.touch_pos_y[num10] < num7 + num9));
						if (flag4)
						{
							break;
						}
					}
					bool flag5 = num10 < 3;
					if (flag5)
					{
						this.drag_idx[drag_id] = num10;
						bool flag6 = this.drag_time[drag_id] < 100;
						if (flag6)
						{
							// Capped at 100. The flick test compares it with flick_time.
							this.drag_time[drag_id]++;
						}
						int num11 = this.touch_pos_x[num10];
						int num12 = this.touch_pos_y[num10];
						this.drag_end_x[drag_id] = num11;
						this.drag_end_y[drag_id] = num12;
						move_ofs_x = num11 - num2;
						move_ofs_y = num12 - num3;
						bool flag7 = this.drag_start_x[drag_id] == -1;
						if (flag7)
						{
							this.drag_start_x[drag_id] = num11;
							this.drag_start_y[drag_id] = num12;
						}
						else
						{
							move_add_pos_x = num11 - this.drag_start_x[drag_id];
							move_add_pos_y = num12 - this.drag_start_y[drag_id];
							bool flag8 = this.drag_mode[drag_id] == 0;
							if (flag8)
							{
								// Movement is reported as zero until the touch is dist or more
								// from the start. After that, drag_mode stays 1 until release.
								bool flag9 = this.get_distance(this.drag_start_x[drag_id], this.drag_start_y[drag_id], num11, num12) >= dist;
								if (flag9)
								{
									this.drag_mode[drag_id] = 1;
								}
								else
								{
									move_add_pos_x = 0;
									move_add_pos_y = 0;
								}
							}
						}
						result = this.drag_mode[drag_id];
					}
					else
					{
						// A release without movement past dist is a tap. drag_end still holds the
						// last touched position, and that position is tested against the key
						// cells.
						bool flag10 = this.drag_mode[drag_id] == 0 && this.drag_start_x[drag_id] != -1;
						if (flag10)
						{
							move_ofs_x = this.drag_end_x[drag_id] - num2;
							move_ofs_y = this.drag_end_y[drag_id] - num3;
							bool flag11 = this.drag_key_area_max[drag_id] > 0;
							if (flag11)
							{
								num2 += this.drag_key_area_ofx[drag_id];
								num3 += this.drag_key_area_ofy[drag_id];
								int num13 = this.drag_key_area_max[drag_id];
								for (num10 = 0; num10 < num13; num10++)
								{
									// Cell n sits in column n % xlen and row n / xlen. With xlen
									// 4, addx 50 and addy 40, cell 6 has its left edge at area x +
									// ofx + 100 and its top at area y + ofy + 40. xlen must be
									// nonzero whenever key_area_max is above 0.
									bool flag12 = this.drag_end_x[drag_id] > num2 + num10 % this.drag_key_area_xlen[drag_id] * this.drag_key_area_addx[drag_id] && this.drag_end_x[drag_id] < num2 + num10 % this.drag_key_area_xlen[drag_id] * this.drag_key_area_addx[drag_id] + this.drag_key_area_width[drag_id] && this.drag_end_y[drag_id] > num3 + num10 / this.drag_key_area_xlen[drag_id] * this.drag_key_area_addy[drag_id] && this.drag_end_y[drag_id] < num3 + num10 / this.drag_key_area_xlen[drag_id] * this.drag_key_area_addy[drag_id] + this.drag_key_area_height[drag_id];
									if (flag12)
									{
										key_on_area = num10;
										break;
									}
								}
								bool flag13 = key_on_area >= 0;
								if (flag13)
								{
									result = 18;
								}
							}
						}
						else
						{
							// A flick needs flick_on, a moving drag, and fewer than flick_time
							// touched frames.
							bool flag14 = flick_on && this.drag_time[drag_id] < flick_time && this.drag_mode[drag_id] == 1;
							if (flag14)
							{
								for (num10 = 0; num10 < 3; num10++)
								{
									bool flag15 = this.last_touch_pos_x[num10] != -1 && this.drag_idx[drag_id] == num10;
									if (flag15)
									{
										break;
									}
								}
								bool flag16 = num10 < 3;
								if (flag16)
								{
									int num14 = this.drag_start_x[drag_id] - this.last_touch_pos_x[num10];
									bool flag17 = num14 < 0;
									if (flag17)
									{
										num14 *= -1;
									}
									int num15 = this.drag_start_y[drag_id] - this.last_touch_pos_y[num10];
									bool flag18 = num15 < 0;
									if (flag18)
									{
										num15 *= -1;
									}
									bool flag19 = this.drag_sub_dist_x[drag_id] != 0;
									if (flag19)
									{
										num14 -= this.drag_sub_dist_x[drag_id];
									}
									bool flag20 = this.drag_sub_dist_y[drag_id] != 0;
									if (flag20)
									{
										num15 -= this.drag_sub_dist_y[drag_id];
									}
									// If neither axis is above 20 after subtraction, the result
									// stays 0. A tie goes to the horizontal axis.
									bool flag21 = num14 > 20 || num15 > 20;
									if (flag21)
									{
										bool flag22 = num14 >= num15;
										if (flag22)
										{
											// Base codes are 10 when x decreased, 2 when x
											// increased, 6 when y decreased and 14 when y
											// increased. Strength adds 1 above 30, 2 above 70 and
											// 3 above 100. Start x 200 and release x 80 give a
											// distance of 120 and code 13.
											result = 10;
											bool flag23 = this.drag_start_x[drag_id] - this.last_touch_pos_x[num10] < 0;
											if (flag23)
											{
												result = 2;
											}
											bool flag24 = num14 > 100;
											if (flag24)
											{
												result += 3;
											}
											else
											{
												bool flag25 = num14 > 70;
												if (flag25)
												{
													result += 2;
												}
												else
												{
													bool flag26 = num14 > 30;
													if (flag26)
													{
														result++;
													}
												}
											}
										}
										else
										{
											result = 6;
											bool flag27 = this.drag_start_y[drag_id] - this.last_touch_pos_y[num10] < 0;
											if (flag27)
											{
												result = 14;
											}
											bool flag28 = num15 > 100;
											if (flag28)
											{
												result += 3;
											}
											else
											{
												bool flag29 = num15 > 70;
												if (flag29)
												{
													result += 2;
												}
												else
												{
													bool flag30 = num15 > 30;
													if (flag30)
													{
														result++;
													}
												}
											}
										}
									}
								}
								move_add_pos_x = this.drag_end_x[drag_id] - this.drag_start_x[drag_id];
								move_add_pos_y = this.drag_end_y[drag_id] - this.drag_start_y[drag_id];
							}
							else
							{
								bool flag31 = this.drag_mode[drag_id] == 1;
								if (flag31)
								{
									move_add_pos_x = this.drag_end_x[drag_id] - this.drag_start_x[drag_id];
									move_add_pos_y = this.drag_end_y[drag_id] - this.drag_start_y[drag_id];
									move_ofs_x = this.drag_end_x[drag_id] - num2;
									move_ofs_y = this.drag_end_y[drag_id] - num3;
								}
							}
						}
						// Every release path clears the slot's tracking so the next touch starts
						// fresh. drag_end is kept.
						this.drag_idx[drag_id] = -1;
						this.drag_time[drag_id] = 0;
						this.drag_start_x[drag_id] = -1;
						this.drag_start_y[drag_id] = -1;
						this.drag_sub_dist_x[drag_id] = 0;
						this.drag_sub_dist_y[drag_id] = 0;
						this.drag_mode[drag_id] = 0;
					}
					result2 = result;
				}
			}
		}
		return result2;
	}

	private void drag_button_init(int drag_id, int mode, int width, int height, int list_all_num, int dsp_max, int retu, int idx)
	{
		this.drag_btn_mode[drag_id] = mode;
		this.drag_btn_width[drag_id] = width;
		this.drag_btn_height[drag_id] = height;
		this.drag_btn_list_all_num[drag_id] = list_all_num;
		this.drag_btn_retu[drag_id] = retu;
		this.drag_btn_gyo[drag_id] = dsp_max;
		this.drag_btn_stat[drag_id] = 0;
		this.drag_btn_idx[drag_id] = idx;
		this.drag_btn_add_idx[drag_id] = 0;
		this.drag_btn_spdx[drag_id] = 0;
		this.drag_btn_spdy[drag_id] = 0;
		this.drag_btn_addx[drag_id] = 0;
		this.drag_btn_addy[drag_id] = 0;
		this.drag_btn_hoseix[drag_id] = 0;
		this.drag_btn_hoseiy[drag_id] = 0;
		this.drag_btn_hosei_addx[drag_id] = 0;
		this.drag_btn_hosei_addy[drag_id] = 0;
		this.drag_btn_add_posx[drag_id] = 0;
		this.drag_btn_add_posy[drag_id] = 0;
	}

	private void drag_button_idx_chk(int drag_id, int list_start)
	{
		bool flag = this.drag_set_flg[drag_id] == 0;
		if (!flag)
		{
			// The list start index is adopted only while the button list is idle: no state, no
			// speed and no correction.
			bool flag2 = this.drag_btn_stat[drag_id] == 0 && this.drag_btn_spdx[drag_id] == 0 && this.drag_btn_spdy[drag_id] == 0 && this.drag_btn_hoseix[drag_id] == 0 && this.drag_btn_hoseiy[drag_id] == 0 && list_start != this.drag_btn_idx[drag_id];
			if (flag2)
			{
				this.drag_btn_idx[drag_id] = list_start;
			}
		}
	}

	private int drag_button_stat_chk(int drag_id)
	{
		int result = 0;
		bool flag = this.drag_set_flg[drag_id] == 0;
		int result2;
		if (flag)
		{
			result2 = 0;
		}
		else
		{
			// State 18 counts as idle, like 0. Any nonzero speed or correction counts as busy.
			bool flag2 = (this.drag_btn_stat[drag_id] != 0 && this.drag_btn_stat[drag_id] != 18) || (this.drag_btn_spdx[drag_id] != 0 || this.drag_btn_spdy[drag_id] != 0 || this.drag_btn_hoseix[drag_id] != 0 || this.drag_btn_hoseiy[drag_id] != 0);
			if (flag2)
			{
				result = 1;
			}
			result2 = result;
		}
		return result2;
	}
}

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



	/// <summary>
	/// Runs once per input frame. It turns the soft-key labels into return/end flags, gathers the
	/// analog and buffered key state, and feeds the combined bits through _key_set and then
	/// _key_make. _key_make reads app.joy, so _key_set must run first. The results are copied back
	/// into gameWork.key_trg and joyOldOffTrg.
	/// </summary>
	private void key_ctrl()
	{
		shared_data.analog_gage_y = shared_data.analog_gage_y_w[0];
		gameLibWork.menu_return[0] = gameLibWork.menu_return[1] = 0;
		gameLibWork.menu_end[0] = gameLibWork.menu_end[1] = 0;
		long up_key = 0L;
		// Slot 0 accepts two labels for the return flag and slot 1 accepts one. onKeyEventBack
		// reads these flags to pick which back bit to raise.
		if (gameLibWork.soft_label[0] != null)
		{
			if (gameLibWork.soft_label[0] == "戻る" || gameLibWork.soft_label[0] == "やめる")
			{
				gameLibWork.menu_return[0] = 1;
			}
			if (gameLibWork.soft_label[0] == "終了")
			{
				gameLibWork.menu_end[0] = 1;
			}
			if (gameLibWork.soft_label[0] == "BACK")
			{
				gameLibWork.menu_return[0] = 1;
			}
			if (gameLibWork.soft_label[0] == "EXIT")
			{
				gameLibWork.menu_end[0] = 1;
			}
		}
		if (gameLibWork.soft_label[1] != null)
		{
			if (gameLibWork.soft_label[1] == "戻る")
			{
				gameLibWork.menu_return[1] = 1;
			}
			if (gameLibWork.soft_label[1] == "終了")
			{
				gameLibWork.menu_end[1] = 1;
			}
			if (gameLibWork.soft_label[1] == "BACK")
			{
				gameLibWork.menu_return[1] = 1;
			}
			if (gameLibWork.soft_label[1] == "EXIT")
			{
				gameLibWork.menu_end[1] = 1;
			}
		}
		// The buffer index is taken before sys_key_ctrl, which reads the keys stored at that
		// index.
		int usrkey_idx = this.sys_key_buff_idx_chg();
		// With no analog request pending, the direction bits are zeroed before the tilt sensor
		// runs, so stale directions do not leak into gameWork.key.
		if (this.chk_key_req_ana() == 0)
		{
			this.shared_data.analog_key_dir_flg = 0L;
		}
		this.sys_katamui_sensor_ctrl();
		gameSystem.gameWork.key = this.shared_data.analog_key_dir_flg;
		long now_key = this.sys_key_ctrl(usrkey_idx, out up_key);
		// A result of -1 discards every key source for this frame: analog, buffered, trigger and
		// release bits are all cleared before the bits are combined.
		if (now_key == -1L)
		{
			this.shared_data.analog_key_dir_flg = 0L;
			gameSystem.gameWork.key = 0L;
			gameSystem.gameWork.key_trg = 0L;
			this.gameLibWork.joyTrg = 0L;
			this.gameLibWork.joyNowTrg = 0L;
			now_key = 0L;
			up_key = 0L;
		}
		// gameWork.key is the union of the analog direction bits and the buffered key bits. Both
		// pass together into the edge detection in _key_make.
		gameSystem.gameWork.key |= now_key;
		gameSystem.gameWork.up_key = up_key;
		this._key_set(this.gameLibWork, gameSystem.gameWork.key, gameSystem.gameWork.up_key);
		this._key_make(this.gameLibWork);
		gameSystem.gameWork.key_trg = this.gameLibWork.joyTrg;
		this.gameLibWork.joyOldOffTrg = this.gameLibWork.joyTrg;
		// The counter counts down once per frame and stops at zero.
		if (this.shared_data.not_sel_cnt > 0)
		{
			this.shared_data.not_sel_cnt -= 1;
		}
		// If any bit of mask 201 is held, old_key is reset. drag_ctrl tests the same mask to
		// cancel drags.
		if ((this.gameLibWork.joy & 201L) != 0L)
		{
			gameSystem.old_key = 0L;
		}
	}

	/// <summary>
	/// Shifts the previous joy into joyKeyOld, then stores this frame's held bits and released bits
	/// for _key_make.
	/// </summary>
	public void _key_set(gameSystem.GameLib app, long now_key, long up_key)
	{
		app.joyKeyOld = app.joy;
		app.joy = now_key;
		app.joyOffTrg = up_key;
	}

	/// <summary>
	/// Computes edge bits from the held bits. Example: joyOld 0b0101 and joy 0b0110 give joyTrg
	/// (0b0011 &amp; 0b0110) = 0b0010. The press edge is kept in joyNowTrg. joyTrg is then replaced
	/// by the released bits still present in joy, plus any pending back/menu triggers, which are
	/// consumed here.
	/// </summary>
	public void _key_make(gameSystem.GameLib app)
	{
		long joy = app.joy;
		app.joyTrg = ((joy ^ app.joyOld) & joy);
		app.joyAdd = (joy | app.joyOld);
		app.joyAddTrg = ((app.joyAdd ^ app.joyAddOld) & app.joyAdd);
		// backKeyOnFlg is set only when a back trigger arrives in the same frame that
		// onKeyEventBack set backKeyPadFlg. The pad flag is cleared right after, so it lasts for
		// one frame.
		gameSystem.backKeyOnFlg = 0;
		if (gameSystem.backKeyTrg != 0L && gameSystem.backKeyPadFlg != 0)
		{
			gameSystem.backKeyOnFlg = 1;
		}
		gameSystem.backKeyPadFlg = 0;
		app.joyNowTrg = app.joyTrg;
		app.joyTrg = (app.joyOffTrg & app.joy);
		app.joyTrg |= gameSystem.backKeyTrg;
		gameSystem.backKeyTrg = 0L;
		app.joyTrg |= gameSystem.menuKeyTrg;
		gameSystem.menuKeyTrg = 0L;
		app.joyJustTrg = app.joyTrg;
		// While either flip counter is nonzero, all input is blanked and joy_wait is rearmed to 2.
		// That holds input back for one more frame after the counters reach zero.
		if (this.gameLibWork.not_flip_cnt != 0 || this.gameLibWork.not_flip_cnt_w != 0)
		{
			app.joyTrg = 0L;
			app.joy = 0L;
			app.joy_wait = 2L;
			app.joyAdd = 0L;
			app.joyAddTrg = 0L;
			app.joyNowTrg = 0L;
		}
		else
		{
			// joy_wait counts down before it is tested. A value of 2 blanks one frame and lets the
			// next through. The value 3 set by onKeyEventBack blanks two frames.
			if (app.joy_wait > 0L)
			{
				app.joy_wait -= 1L;
				if (app.joy_wait > 0L)
				{
					app.joyTrg = 0L;
					app.joy = 0L;
					app.joyAdd = 0L;
					app.joyAddTrg = 0L;
					app.joyNowTrg = 0L;
				}
			}
		}
		app.joyAddOld = app.joyAdd;
		// joyOld keeps the unblanked joy captured at entry. Edges after a blanked frame are
		// measured against the real key state, so a key held through the wait does not fire as a
		// new press.
		app.joyOld = joy;
	}

	/// <summary>
	/// Maps a back-key event to at most one action, in priority order: return label on slot 0 (bit
	/// 256), return label on slot 1 (bit 512), open dialog or return selection (bit 1024), then a
	/// pending backKeyChk, which is forwarded once. Only mode 0 reaches the end-of-game handling.
	/// backKeyPadFlg is set on every path.
	/// </summary>
	public void onKeyEventBack(int mode)
	{
		int matched = 0;
		if (this.gameLibWork.menu_return[0] == 1)
		{
			gameSystem.backKeyTrg |= 256L;
			matched = 1;
		}
		else
		{
			if (this.gameLibWork.menu_return[1] == 1)
			{
				gameSystem.backKeyTrg |= 512L;
				matched = 1;
			}
			else
			{
				if (this.gameLibWork.dialogFlg != 0 || this.gameLibWork.ret_sel_flg != 0)
				{
					gameSystem.backKeyTrg |= 1024L;
					matched = 1;
				}
				else
				{
					if (gameSystem.backKeyChk != 0L)
					{
						gameSystem.backKeyTrg |= gameSystem.backKeyChk;
						gameSystem.backKeyChk = 0L;
						matched = 1;
					}
					else
					{
						if (mode == 0)
						{
							int handled = 0;
							// A nonzero twitter_req_stat takes the back press as a slot-0 return
							// and skips the game-end steps.
							if (this.twitter_req_stat != 0)
							{
								gameSystem.backKeyTrg |= 256L;
								handled = 1;
							}
							if (handled == 0)
							{
								// The first back press starts the end sequence (game_end_flg 1)
								// and blanks input for two frames so the same press is not read as
								// a selection.
								if (this.gameLibWork.game_end_flg == 0 && this.back_enable_flg != 0)
								{
									this.gameLibWork.game_end_flg = 1;
									this.gameLibWork.joy_wait = 3L;
								}
								else
								{
									// In states above 2, except 5, the press moves game_end_flg to
									// 4. In phase 7 the key work is also reset and the cursor is
									// placed again from selNum.
									if (this.gameLibWork.game_end_flg > 2 && this.gameLibWork.game_end_flg != 5)
									{
										this.gameLibWork.game_end_flg = 4;
										if (this.gameLibWork.gamPha == 7)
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
		gameSystem.backKeyPadFlg = 1;
	}

	/// <summary>
	/// Moves a pending menu key into menuKeyTrg. _key_make ORs it into joyTrg and then clears it,
	/// so each menu press triggers once.
	/// </summary>
	public void onKeyEventMenu()
	{
		if (this.shared_data.menuKeyChk != 0L)
		{
			gameSystem.menuKeyTrg |= this.shared_data.menuKeyChk;
			this.shared_data.menuKeyChk = 0L;
		}
	}

	/// <summary>
	/// Resets all three drag slots to unset. Start, end and touch index go to -1, which marks
	/// empty. drag_wait goes to 5, so drag_ctrl ignores the first five calls on each slot.
	/// </summary>
	public void drag_area_init()
	{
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

	/// <summary>
	/// Marks every slot for removal. drag_ctrl and drag_area_set_sub clear the mark on the slots
	/// they handle, so a later drag_area_clr removes only the slots not handled in between.
	/// </summary>
	public void drag_area_reset()
	{
		for (int i = 0; i < 3; i++)
		{
			this.drag_reset_flg[i] = 1;
		}
	}

	/// <summary>
	/// Clears only slots that are both set and still marked for reset. Area geometry is left in
	/// place, but drag_set_flg 0 makes drag_ctrl return 0 until the area is set again.
	/// </summary>
	public void drag_area_clr()
	{
		for (int i = 0; i < 3; i++)
		{
			if (this.drag_set_flg[i] == 1 && this.drag_reset_flg[i] == 1)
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
	/// Moves the start of a drag that has already begun to the current touch plus an offset.
	/// Together, the two drag_idx tests accept only the touch slot the drag is already tracking,
	/// and that touch must lie inside the first area.
	/// </summary>
	public void drag_ctrl_start_pos_set(int drag_id, int ofx, int ofy)
	{
		if (this.drag_start_x[drag_id] != -1)
		{
			int area_x = this.drag_area_x[drag_id];
			int area_y = this.drag_area_y[drag_id];
			int area_w = this.drag_area_wh[drag_id];
			int area_h = this.drag_area_ht[drag_id];
			int i;
			for (i = 0; i < 3; i++)
			{
				if (this.touch_pos_x[i] != -1 && this.last_touch_pos_x[i] == -1 && (this.drag_idx[drag_id] == -1 || this.drag_idx[drag_id] == i) && this.drag_idx[drag_id] != -1 && this.touch_pos_x[i] > area_x && this.touch_pos_x[i] < area_x + area_w && this.touch_pos_y[i] > area_y && this.touch_pos_y[i] < area_y + area_h)
				{
					break;
				}
			}
			if (i < 3)
			{
				this.drag_start_x[drag_id] = this.touch_pos_x[i] + ofx;
				this.drag_start_y[drag_id] = this.touch_pos_y[i] + ofy;
				this.drag_sub_dist_x[drag_id] = 0;
				this.drag_sub_dist_y[drag_id] = 0;
				// If the offset puts the start at least 5 away by get_distance, the drag is forced
				// into move mode. The absolute offsets are stored, and drag_ctrl later subtracts
				// them from the flick distances so the shift does not count as flick travel.
				if (ofx != 0 || ofy != 0)
				{
					if (this.get_distance(this.drag_start_x[drag_id], this.drag_start_y[drag_id], this.touch_pos_x[i], this.touch_pos_y[i]) >= 5)
					{
						this.drag_mode[drag_id] = 1;
						this.drag_sub_dist_x[drag_id] = ofx;
						if (this.drag_sub_dist_x[drag_id] < 0)
						{
							this.drag_sub_dist_x[drag_id] *= -1;
						}
						this.drag_sub_dist_y[drag_id] = ofy;
						if (this.drag_sub_dist_y[drag_id] < 0)
						{
							this.drag_sub_dist_y[drag_id] *= -1;
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Uses one rectangle for both the touch-down area and the keep-tracking area.
	/// </summary>
	public void drag_area_set(int drag_id, int x, int y, int wh, int ht, int key_area_ofx, int key_area_ofy, int key_area_max, int key_area_xlen, int key_area_width, int key_area_height, int key_area_addx, int key_area_addy)
	{
		this.drag_area_set_sub(drag_id, x, y, wh, ht, x, y, wh, ht, key_area_ofx, key_area_ofy, key_area_max, key_area_xlen, key_area_width, key_area_height, key_area_addx, key_area_addy);
	}

	/// <summary>
	/// The first rectangle is tested against where a touch first went down. The second rectangle is
	/// tested against the current position, and only once the slot already tracks that touch.
	/// Screen offsets are added to positions only, not to sizes. Setting the area also clears any
	/// pending reset mark.
	/// </summary>
	public void drag_area_set_sub(int drag_id, int x, int y, int wh, int ht, int x2, int y2, int wh2, int ht2, int key_area_ofx, int key_area_ofy, int key_area_max, int key_area_xlen, int key_area_width, int key_area_height, int key_area_addx, int key_area_addy)
	{
		this.drag_set_flg[drag_id] = 1;
		this.drag_reset_flg[drag_id] = 0;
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
	/// Per-frame drag state for one slot. While a touch is held it returns drag_mode (0 before the
	/// move threshold dist is reached, 1 after). On release it returns 18 for a tap on a key cell,
	/// with key_on_area set to the cell, or a flick code 2..17. It returns 19 when mask-201 keys
	/// cancel the drag, and 0 otherwise.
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
			// Each call during the wait counts down and returns 0 without tracking touches.
			if (this.drag_wait[drag_id] > 0)
			{
				this.drag_wait[drag_id]--;
				result2 = 0;
			}
			else
			{
				int area_x = this.drag_area_x[drag_id];
				int area_y = this.drag_area_y[drag_id];
				int area_w = this.drag_area_wh[drag_id];
				int area_h = this.drag_area_ht[drag_id];
				int area_x2 = this.drag_area_x2[drag_id];
				int area_y2 = this.drag_area_y2[drag_id];
				int area_w2 = this.drag_area_wh2[drag_id];
				int area_h2 = this.drag_area_ht2[drag_id];
				this.drag_reset_flg[drag_id] = 0;
				// Held mask-201 keys drop any drag in progress, so key and touch input do not act
				// together.
				if ((this.gameLibWork.joy & 201L) != 0L)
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
					int i;
					for (i = 0; i < 3; i++)
					{
						// A touch slot qualifies when it has a current position but no last
						// position, and it is either the tracked touch or any touch when none is
						// tracked. It must also have gone down inside the first area, or, once
						// tracked, now be inside the second area.
						if (this.touch_pos_x[i] != -1 && this.last_touch_pos_x[i] == -1 && (this.drag_idx[drag_id] == -1 || this.drag_idx[drag_id] == i) && ((this.first_touch_pos_x[i] > area_x && this.first_touch_pos_x[i] < area_x + area_w && this.first_touch_pos_y[i] > area_y && this.first_touch_pos_y[i] < area_y + area_h) || (this.drag_idx[drag_id] != -1 && this.touch_pos_x[i] > area_x2 && this.touch_pos_x[i] < area_x2 + area_w2 && this.touch_pos_y[i] > area_y2 && this.touch_pos_y[i] < area_y2 + area_h2)))
						{
							break;
						}
					}
					if (i < 3)
					{
						this.drag_idx[drag_id] = i;
						// drag_time is capped at 100 so it cannot overflow. It is compared against
						// flick_time on release.
						if (this.drag_time[drag_id] < 100)
						{
							this.drag_time[drag_id]++;
						}
						int touch_x = this.touch_pos_x[i];
						int touch_y = this.touch_pos_y[i];
						this.drag_end_x[drag_id] = touch_x;
						this.drag_end_y[drag_id] = touch_y;
						move_ofs_x = touch_x - area_x;
						move_ofs_y = touch_y - area_y;
						if (this.drag_start_x[drag_id] == -1)
						{
							this.drag_start_x[drag_id] = touch_x;
							this.drag_start_y[drag_id] = touch_y;
						}
						else
						{
							move_add_pos_x = touch_x - this.drag_start_x[drag_id];
							move_add_pos_y = touch_y - this.drag_start_y[drag_id];
							// Until the distance from the start reaches dist, the reported move
							// stays 0, so small jitter does not scroll. Once past, mode 1 stays
							// set until release.
							if (this.drag_mode[drag_id] == 0)
							{
								if (this.get_distance(this.drag_start_x[drag_id], this.drag_start_y[drag_id], touch_x, touch_y) >= dist)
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
						// Release with no move past the threshold counts as a tap, tested against
						// the key-cell grid. Cell i sits at column i % xlen and row i / xlen.
						// Example: xlen 4, addx 50, addy 60, i 6 gives column 2, row 1, so the
						// cell starts 100 right and 60 down from the area plus key offsets. xlen
						// must be nonzero whenever key_area_max is positive.
						if (this.drag_mode[drag_id] == 0 && this.drag_start_x[drag_id] != -1)
						{
							move_ofs_x = this.drag_end_x[drag_id] - area_x;
							move_ofs_y = this.drag_end_y[drag_id] - area_y;
							if (this.drag_key_area_max[drag_id] > 0)
							{
								area_x += this.drag_key_area_ofx[drag_id];
								area_y += this.drag_key_area_ofy[drag_id];
								int cell_max = this.drag_key_area_max[drag_id];
								for (i = 0; i < cell_max; i++)
								{
									if (this.drag_end_x[drag_id] > area_x + i % this.drag_key_area_xlen[drag_id] * this.drag_key_area_addx[drag_id] && this.drag_end_x[drag_id] < area_x + i % this.drag_key_area_xlen[drag_id] * this.drag_key_area_addx[drag_id] + this.drag_key_area_width[drag_id] && this.drag_end_y[drag_id] > area_y + i / this.drag_key_area_xlen[drag_id] * this.drag_key_area_addy[drag_id] && this.drag_end_y[drag_id] < area_y + i / this.drag_key_area_xlen[drag_id] * this.drag_key_area_addy[drag_id] + this.drag_key_area_height[drag_id])
									{
										key_on_area = i;
										break;
									}
								}
								if (key_on_area >= 0)
								{
									result = 18;
								}
							}
						}
						else
						{
							// A quick release after a real drag is checked as a flick, using the
							// release point left in last_touch_pos for the tracked touch.
							if (flick_on && this.drag_time[drag_id] < flick_time && this.drag_mode[drag_id] == 1)
							{
								for (i = 0; i < 3; i++)
								{
									if (this.last_touch_pos_x[i] != -1 && this.drag_idx[drag_id] == i)
									{
										break;
									}
								}
								if (i < 3)
								{
									int dist_x = this.drag_start_x[drag_id] - this.last_touch_pos_x[i];
									if (dist_x < 0)
									{
										dist_x *= -1;
									}
									int dist_y = this.drag_start_y[drag_id] - this.last_touch_pos_y[i];
									if (dist_y < 0)
									{
										dist_y *= -1;
									}
									if (this.drag_sub_dist_x[drag_id] != 0)
									{
										dist_x -= this.drag_sub_dist_x[drag_id];
									}
									if (this.drag_sub_dist_y[drag_id] != 0)
									{
										dist_y -= this.drag_sub_dist_y[drag_id];
									}
									// Travel above 20 on either axis is needed. The larger axis
									// picks the base: 10 for x decreasing, 2 for x increasing, 6
									// for y decreasing, 14 for y increasing. The base gets +1
									// above 30, +2 above 70, +3 above 100. Example: start x 200
									// and release x 120 with y travel 10 give dist_x 80, base 10,
									// result 12.
									if (dist_x > 20 || dist_y > 20)
									{
										if (dist_x >= dist_y)
										{
											result = 10;
											if (this.drag_start_x[drag_id] - this.last_touch_pos_x[i] < 0)
											{
												result = 2;
											}
											if (dist_x > 100)
											{
												result += 3;
											}
											else
											{
												if (dist_x > 70)
												{
													result += 2;
												}
												else
												{
													if (dist_x > 30)
													{
														result++;
													}
												}
											}
										}
										else
										{
											result = 6;
											if (this.drag_start_y[drag_id] - this.last_touch_pos_y[i] < 0)
											{
												result = 14;
											}
											if (dist_y > 100)
											{
												result += 3;
											}
											else
											{
												if (dist_y > 70)
												{
													result += 2;
												}
												else
												{
													if (dist_y > 30)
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
								// A slow release after a drag reports the total move and the end
								// offset but returns 0.
								if (this.drag_mode[drag_id] == 1)
								{
									move_add_pos_x = this.drag_end_x[drag_id] - this.drag_start_x[drag_id];
									move_add_pos_y = this.drag_end_y[drag_id] - this.drag_start_y[drag_id];
									move_ofs_x = this.drag_end_x[drag_id] - area_x;
									move_ofs_y = this.drag_end_y[drag_id] - area_y;
								}
							}
						}
						// Every release path, tap, flick or none, clears the tracking state so the
						// next touch starts a new drag.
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

	/// <summary>
	/// Sets up list-scroll state for a slot: dsp_max becomes drag_btn_gyo and retu is stored as
	/// given. Status, speeds, correction amounts and position offsets all start at 0, and the
	/// current index starts at idx.
	/// </summary>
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

	/// <summary>
	/// Follows an outside change of the list start only while the slot's buttons are fully at rest:
	/// status 0 and every speed and correction 0. This keeps a scroll in motion from being
	/// overwritten.
	/// </summary>
	private void drag_button_idx_chk(int drag_id, int list_start)
	{
		if (this.drag_set_flg[drag_id] != 0)
		{
			if (this.drag_btn_stat[drag_id] == 0 && this.drag_btn_spdx[drag_id] == 0 && this.drag_btn_spdy[drag_id] == 0 && this.drag_btn_hoseix[drag_id] == 0 && this.drag_btn_hoseiy[drag_id] == 0 && list_start != this.drag_btn_idx[drag_id])
			{
				this.drag_btn_idx[drag_id] = list_start;
			}
		}
	}

	/// <summary>
	/// Returns 1 while the slot's buttons are busy, meaning status other than 0 or 18 or any
	/// nonzero speed or correction. It returns 0 for an unset slot.
	/// </summary>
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
			if ((this.drag_btn_stat[drag_id] != 0 && this.drag_btn_stat[drag_id] != 18) || (this.drag_btn_spdx[drag_id] != 0 || this.drag_btn_spdy[drag_id] != 0 || this.drag_btn_hoseix[drag_id] != 0 || this.drag_btn_hoseiy[drag_id] != 0))
			{
				result = 1;
			}
			result2 = result;
		}
		return result2;
	}
}

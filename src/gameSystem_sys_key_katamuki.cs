/*
 * Turns touch events and tilt-sensor readings into key bit masks. Each frame, sys_touch_ctrl swaps
 * its two touch buffers and replays the queued events as button on, move and off calls. Those
 * calls hit-test the sys_button_key rectangles, OR each button's bit into sys_on_key_buff or
 * sys_off_key_buff, and dispatch to the handler picked by sys_key_proc. The analog handler turns
 * the touch angle around the stick centre into direction bits in shared_data. Separately,
 * sys_katamui_sensor_ctrl converts the sensor vector to three angles, takes a baseline while
 * init_wait counts down, then sets tilt key bits when the offset from that baseline passes the
 * dead zones.
 */
using UnityEngine;


public partial class gameSystem
{
	// タッチ指別判定用

	private SHARED_DATA shared_data = new SHARED_DATA ();
	/// <summary>
	/// Key bit of each button index i (the rows of sys_button_key, KEY_ALL_WORK_IDX entries): slot i
	/// is bit 1L << i, the _KEY_DIR_* bit the screens test. A long has 64 bits, so slots 64 and up
	/// are 0 and add no bits when ORed in.
	/// </summary>
	private static long[] key_idx_flg_tbl = {
		1L << 0, 1L << 1, 1L << 2, 1L << 3, 1L << 4, 1L << 5, 1L << 6, 1L << 7,	// [  0]
		1L << 8, 1L << 9, 1L << 10, 1L << 11, 1L << 12, 1L << 13, 1L << 14, 1L << 15,	// [  8]
		1L << 16, 1L << 17, 1L << 18, 1L << 19, 1L << 20, 1L << 21, 1L << 22, 1L << 23,	// [ 16]
		1L << 24, 1L << 25, 1L << 26, 1L << 27, 1L << 28, 1L << 29, 1L << 30, 1L << 31,	// [ 24]
		1L << 32, 1L << 33, 1L << 34, 1L << 35, 1L << 36, 1L << 37, 1L << 38, 1L << 39,	// [ 32]
		1L << 40, 1L << 41, 1L << 42, 1L << 43, 1L << 44, 1L << 45, 1L << 46, 1L << 47,	// [ 40]
		1L << 48, 1L << 49, 1L << 50, 1L << 51, 1L << 52, 1L << 53, 1L << 54, 1L << 55,	// [ 48]
		1L << 56, 1L << 57, 1L << 58, 1L << 59, 1L << 60, 1L << 61, 1L << 62, 1L << 63,	// [ 56]
		0, 0, 0, 0, 0, 0, 0, 0,	// [ 64]
		0, 0, 0, 0, 0, 0, 0, 0,	// [ 72]
		0, 0, 0, 0, 0, 0, 0, 0,	// [ 80]
		0, 0, 0, 0, 0, 0, 0, 0,	// [ 88]
		0, 0, 0, 0, 0, 0, 0, 0,	// [ 96]
		0, 0, 0, 0, 0, 0, 0, 0,	// [104]
		0, 0, 0, 0, 0, 0, 0, 0,	// [112]
	};
	/// <summary>
	/// Both evaluate to 512. On the 4096-per-turn angle scale that key_on_proc_ana wraps to, this
	/// is one eighth of a turn.
	/// </summary>
	public static readonly int E_DIR_4DIR = (int)(4096 * 0.5f / 4.0f);
	public static readonly int E_DIR_8DIR = (int)(4096 * 0.5f / 4.0f);
	/// <summary>
	/// Ten touch slots with five values each. Column 4 is read by sys_key_button_move as the button
	/// index last recorded for that slot, with -1 meaning none.
	/// </summary>
	public static long[,] touch_posi_work = new long[ 10, 5 ];
	/// <summary>
	/// The last direction mask built by key_on_proc_ana. It is written back once when the touch
	/// enters the stick's centre dead zone, and then cleared.
	/// </summary>
	public static long old_key;

	// 傾けキー関連
	public static KATAMUKI_KEY _katamuki_key_work = new KATAMUKI_KEY();
	// 傾きデータ
	public static KATAMUKI _sys_katamuki = new KATAMUKI();
	/// <summary>
	/// The latest sensor reading. While the baseline is being taken, _sys_katamuki is assigned from
	/// it each frame.
	/// </summary>
	public static KATAMUKI _sys_now_katamuki = new KATAMUKI();

	// シミュレート制御 (タッチ情報)
	public static int[,,] sys_touch_on_buff = new int[2, SYS_TOUCH_MAX, 3];
	/// <summary>
	/// Entry counts for the two halves of sys_touch_on_buff, indexed by buffer side. Each buffer
	/// entry holds an event kind (0 on, 1 move, 2 off) and then x and y.
	/// </summary>
	public static int[] sys_touch_on_cnt = new int[2];
	public static int[] sys_touch_off_cnt = new int[2];




	
	/// <summary>
	/// Reset to 0 at the start of every sys_touch_ctrl pass.
	/// </summary>
	public static int key_up_down_flg = 0;
	
	/// <summary>
	/// Handles a drag. It finds the first button under the point, releases the slot's previous
	/// button if the touch left it, and then presses or updates the new one. Calls are ignored when
	/// the point maps to no touch slot or while sys_key_req_wait is nonzero.
	/// </summary>
	public void sys_key_button_move(int x,int y,int mode)
	{
		int i,sx,sy,key_idx,idx,id;
		int posi_idx = touch_posi_idx_chk(x,y,mode);
		if(posi_idx == -1) return;
		if(shared_data.sys_key_req_wait != 0) return;
		
		sx = x;
		sy = y;
		idx = 0;
		i = 0;
		key_idx = -1;
		// First-match hit test. Columns 0 to 3 are x, y, width and height, and both edges are
		// inclusive: x=100 with width 50 covers 100..150. A row with x of -1 is skipped.
		while(i < KEY_ALL_WORK_IDX && key_idx == -1) {
			if(sys_button_key[i,0] != -1 && sys_button_key[i,0] <= sx && sx <= sys_button_key[i,0]+sys_button_key[i,2]
			   && sys_button_key[i,1] <= sy && sy <= sys_button_key[i,1]+sys_button_key[i,3])
			{
				key_idx = i;
			}
			i += 1;
		}
		id = -1;
		if(key_idx != -1) {
			// The touch is still on the button recorded for this slot, so there is nothing to
			// release.
			if(touch_posi_work[posi_idx,4] == key_idx) {
				// 直前と同じなので処理なし
			} else {
				// 抜けた場合
				id = (int)touch_posi_work[posi_idx,4];
			}
		} else {
			// The point is on no button, so the button recorded for the slot becomes the one to
			// release.
			id = (int)touch_posi_work[posi_idx,4];

			// Runs only when the slot has no recorded button (id is -1). It then releases every
			// button whose rectangle is within 320 of the point on both axes; an axis the point
			// overlaps counts as distance 0. For example, a button spanning x 100..150 and a point
			// at x=500 gives distancex 350, so that button is not released.
			if(id != KEY_DIR_MOVE && id == -1) {
				for(i = 0; i < KEY_ALL_WORK_IDX; i ++) {
					if(sys_button_key[i,0] != -1) {
						int distancex = 0, distancey = 0;
						if(sx < sys_button_key[i,0]) {
							distancex = (int)(sys_button_key[i,0] - sx);
						} else if(sx > (sys_button_key[i,0] + sys_button_key[i,2])) {
							distancex = (int)(sx - (sys_button_key[i,0] + sys_button_key[i,2]));
						}
						if(sy < sys_button_key[i,1]) {
							distancey = (int)(sys_button_key[i,1] - sy);
						} else if(sy > (sys_button_key[i,1] + sys_button_key[i,3])) {
							distancey = (int)(sy - (sys_button_key[i,1] + sys_button_key[i,3]));
						}
						if(distancex < 320 && distancey < 320 ) {
							sys_button_set_move[i, 1, 0] = x;
							sys_button_set_move[i, 1, 1] = y;
							sys_button_set_move[i, 2, 0] = x;
							sys_button_set_move[i, 2, 1] = y;
							// sys_key_proc chooses the handler per button: 1 is the menu handler,
							// 2 is key_on_proc, 3 is the analog handler, and 0 is no handler.
							switch(sys_key_proc[i]) {
							case 0:	break;
							case 1:	key_on_proc_menu(i, SYS_KEY_BUTTON_OFF); break;
							case 2:	key_on_proc(i, SYS_KEY_BUTTON_OFF); break;
							case 3:	key_on_proc_ana(i, SYS_KEY_BUTTON_OFF); break;
							}
							// The release ORs the button's bit, plus whatever bit this slot last
							// pressed, into the off buffer. It then clears the slot's last mask,
							// the button's state and the slot's current button.
							sys_off_key_buff[ (int)(sys_key_buff_idx) ] |= (key_idx_flg_tbl[i] | last_sys_key_buff[posi_idx]);
							last_sys_key_buff[posi_idx] = 0;
							sys_button_set_idx[i] = -1;
							sys_buton_old_posi[posi_idx,2] = -1;
						}
					}
				}
			}
		}
		// If the button being left is KEY_DIR_MOVE, it is not released. id is cleared so the
		// release block is skipped, and key_idx is pointed at the stick instead.
		if(id == KEY_DIR_MOVE) {
			id = -1;
			key_idx = KEY_DIR_MOVE;
		}

		// 抜けた(直前を削除して処理)
		// ボタン処理
		sys_buton_old_posi[posi_idx,0] = sx;
		sys_buton_old_posi[posi_idx,1] = sy;
		sys_buton_old_posi[posi_idx,2] = -1;
		// Release effects happen only for mode != 0; mode 0 skips both state changes and dispatch.
		if(id != -1 && mode != 0) {
			i = id;
			sys_button_set_move[i, 1, 0] = x;
			sys_button_set_move[i, 1, 1] = y;
			sys_button_set_move[i, 2, 0] = x;
			sys_button_set_move[i, 2, 1] = y;
			switch(sys_key_proc[i]) {
			case 0:	break;
			case 1:	key_on_proc_menu(i, SYS_KEY_BUTTON_OFF); break;
			case 2:	key_on_proc(i, SYS_KEY_BUTTON_OFF); break;
			case 3:	key_on_proc_ana(i, SYS_KEY_BUTTON_OFF); break;
			}
			sys_off_key_buff[ (int)(sys_key_buff_idx) ] |= (key_idx_flg_tbl[i] | last_sys_key_buff[posi_idx]);
			last_sys_key_buff[posi_idx] = 0;
			sys_button_set_idx[i] = -1;
			sys_buton_old_posi[posi_idx,2] = -1;
		}
		
		if(key_idx != -1) {
			i = key_idx;
			// This re-check is needed because key_idx may have been forced to KEY_DIR_MOVE while
			// the point lies outside that rectangle. In that case nothing is pressed and control
			// falls through to the position update.
			if(sys_button_key[i,0] <= sx && sx <= sys_button_key[i,0]+sys_button_key[i,2]
				&& sys_button_key[i,1] <= sy && sy <= sys_button_key[i,1]+sys_button_key[i,3])
			{
				if(mode != 0) {
					// For a button whose bit is in _KEY_DIR_MOVE: if it is not yet in MOVE state,
					// it goes through sys_key_button_on as a fresh press. Otherwise it stays
					// pressed, its column-2 position is updated, and MOVE is dispatched.
					if((key_idx_flg_tbl[i] & _KEY_DIR_MOVE) != 0) {
						if(sys_button_set_idx[i] == -1 || (sys_button_set_idx[i] & SYS_KEY_BUTTON_MOVE) == 0) {
							sys_key_button_on(sx, sy, mode);
						} else {
							sys_on_key_buff[ (int)(sys_key_buff_idx) ] |= key_idx_flg_tbl[i];
							last_sys_key_buff[posi_idx] = key_idx_flg_tbl[i];
							sys_button_set_idx[i] = SYS_KEY_BUTTON_MOVE;
							sys_button_set_move[i, 2, 0] = x;
							sys_button_set_move[i, 2, 1] = y;
							switch(sys_key_proc[i]) {
							case 0:	break;
							case 1:	key_on_proc_menu(i, SYS_KEY_BUTTON_MOVE); break;
							case 2:	key_on_proc(i, SYS_KEY_BUTTON_MOVE); break;
							case 3:	key_on_proc_ana(i, SYS_KEY_BUTTON_MOVE); break;
							}
							sys_buton_old_posi[posi_idx,2] = i;
						}
					} else if((key_idx_flg_tbl[i] & _KEY_DIR_MOVE) != 0 || (sys_button_set_idx[i] != -1 && (sys_button_set_idx[i] & SYS_KEY_BUTTON_MOVE) != 0)) {
						sys_on_key_buff[ (int)(sys_key_buff_idx) ] |= key_idx_flg_tbl[i];
						last_sys_key_buff[posi_idx] = key_idx_flg_tbl[i];
						sys_button_set_idx[i] = SYS_KEY_BUTTON_MOVE;
						sys_button_set_move[i, 2, 0] = x;
						sys_button_set_move[i, 2, 1] = y;
						switch(sys_key_proc[i]) {
						case 0:	break;
						case 1:	key_on_proc_menu(i, SYS_KEY_BUTTON_MOVE); break;
						case 2:	key_on_proc(i, SYS_KEY_BUTTON_MOVE); break;
						case 3:	key_on_proc_ana(i, SYS_KEY_BUTTON_MOVE); break;
						}
						sys_buton_old_posi[posi_idx,2] = i;
					}
				} else {
					// Mode 0 only records the button's bit in in_key_work and leaves button state
					// alone.
					in_key_work |= key_idx_flg_tbl[i];
				}
				// Returning skips the trailing update, which would otherwise clear the slot's
				// current button.
				return;
			}
		}
		// The touch ended on no button: the position is kept and the slot has no current button.
		if(mode != 0) {
			sys_buton_old_posi[posi_idx,0] = sx;
			sys_buton_old_posi[posi_idx,1] = sy;
			sys_buton_old_posi[posi_idx,2] = -1;
		}
	}
	
	/// <summary>
	/// Handles a lift. It first tries the button under the point, then the slot's current button.
	/// If neither exists, it releases nearby buttons.
	/// </summary>
	public void sys_key_button_off(int x, int y, int mode)
	{
		int i,sx,sy,key_idx,posi_idx,tmp_idx;
		posi_idx = touch_posi_idx_chk(x,y,mode);
		if(posi_idx == -1) return;
		if(shared_data.sys_key_req_wait != 0) return;
		sx = x;
		sy = y;
		if(mode != 0) {
			sys_buton_old_posi[posi_idx,0] = sx;
			sys_buton_old_posi[posi_idx,1] = sy;
		}
		i = 0;
		key_idx = -1;
		tmp_idx = -1;
		while(i < KEY_ALL_WORK_IDX && key_idx == -1) {
			if(sys_button_key[i,0] != -1 && sys_button_key[i,0] <= sx && sx <= sys_button_key[i,0]+sys_button_key[i,2]
			   && sys_button_key[i,1] <= sy && sy <= sys_button_key[i,1]+sys_button_key[i,3])
			{
				key_idx = i;
				tmp_idx = i;
			}
			i += 1;
		}
		if(key_idx == -1) {
			// Fallback to the button stored in column 2 for this slot, so a finger lifted off its
			// button still releases it.
			key_idx = sys_buton_old_posi[posi_idx,2];
		}
		
		if(key_idx == -1) {
			// The distances start at 9999 and change only when the point lies outside the
			// rectangle on that axis. So only buttons diagonal to the point, within 160 on both
			// axes, are released. With a button spanning 100..150 on both axes, (170,170) releases
			// it, but (120,170) does not.
			for(i = 0; i < KEY_ALL_WORK_IDX; i ++) {
				if(sys_button_key[i,0] != -1) {
					int distancex = 9999, distancey = 9999;
					if(sx < sys_button_key[i,0]) {
						distancex = (int)(sys_button_key[i,0] - sx);
					} else if(sx > (sys_button_key[i,0] + sys_button_key[i,2])) {
						distancex = (int)(sx - (sys_button_key[i,0] + sys_button_key[i,2]));
					}
					if(sy < sys_button_key[i,1]) {
						distancey = (int)(sys_button_key[i,1] - sy);
					} else if(sy > (sys_button_key[i,1] + sys_button_key[i,3])) {
						distancey = (int)(sy - (sys_button_key[i,1] + sys_button_key[i,3]));
					}
					if(distancex < 160 && distancey < 160 ) {
						sys_button_set_move[i, 1, 0] = x;
						sys_button_set_move[i, 1, 1] = y;
						sys_button_set_move[i, 2, 0] = x;
						sys_button_set_move[i, 2, 1] = y;
						int proc = sys_key_proc[i];
						switch(proc) {
						case 0:	break;
						case 1:	key_on_proc_menu(i, SYS_KEY_BUTTON_OFF); break;
						case 2:	key_on_proc(i, SYS_KEY_BUTTON_OFF); break;
						case 3:	key_on_proc_ana(i, SYS_KEY_BUTTON_OFF); break;
						}
						sys_off_key_buff[ (int)(sys_key_buff_idx) ] |= (key_idx_flg_tbl[i] | last_sys_key_buff[posi_idx]);
						last_sys_key_buff[posi_idx] = 0;
						sys_button_set_idx[i] = -1;
						sys_buton_old_posi[posi_idx,2] = -1;
					}
				}
			}
		} else {
			if(key_idx != -1) {
				i = key_idx;
				if(posi_idx != -1) {
					// The lift ends the touch, so its slot is freed. posi_idx is still used below
					// to index last_sys_key_buff.
					touch_posi_idx_free(posi_idx);
				}
				if(mode != 0) {
					sys_button_set_move[i, 1, 0] = x;
					sys_button_set_move[i, 1, 1] = y;
					sys_button_set_move[i, 2, 0] = x;
					sys_button_set_move[i, 2, 1] = y;
					switch(sys_key_proc[i]) {
					case 0:	break;
					case 1:	key_on_proc_menu(i, SYS_KEY_BUTTON_OFF); break;
					case 2:	key_on_proc(i, SYS_KEY_BUTTON_OFF); break;
					case 3:	key_on_proc_ana(i, SYS_KEY_BUTTON_OFF); break;
					}
					sys_off_key_buff[ (int)(sys_key_buff_idx) ] |= (key_idx_flg_tbl[i] | last_sys_key_buff[posi_idx]);
					last_sys_key_buff[posi_idx] = 0;
					sys_button_set_idx[i] = -1;
					sys_buton_old_posi[posi_idx,2] = -1;
					// tmp_idx is set only when the lift point was on a button itself, not reached
					// through the slot fallback. In that case the bit is also added to
					// up_sys_key_buff.
					if(tmp_idx >= 0) {
						up_sys_key_buff[posi_idx] |= key_idx_flg_tbl[i];
					}
				} else {
					// Mode 0 only records the bit in out_key_work.
					out_key_work |= key_idx_flg_tbl[key_idx];
				}
			}
		}
	}

	// 傾けキー初期化
	public void sys_katamuki_init(int asobix, int asobiy)
	{
		// Resets all tilt work values and stores the dead zones asobix and asobiy. It marks the
		// reading as not taken (x = 9999) with 10 wait frames, then runs the sensor step once. The
		// loop ends after at most 5000 passes or once _sys_katamuki.x changes.
		int ctrl_count = 0;
		_sys_katamuki.x = 9999;
		_sys_katamuki.init_wait = 10; // 待つカウント 
		while(_sys_katamuki.x == 9999 && ctrl_count < 5000) {
			ctrl_count += 1;
		}

		_katamuki_key_work.now_degx = _katamuki_key_work.now_degy = _katamuki_key_work.now_degz = 0;
		_katamuki_key_work.base_degx = _katamuki_key_work.base_degy = _katamuki_key_work.base_degz = 0;
		_katamuki_key_work.mv_degx = _katamuki_key_work.mv_degy = _katamuki_key_work.mv_degz = 0;
		_katamuki_key_work._katamuki_key = 0;
		_katamuki_key_work._key_asobix = asobix;
		_katamuki_key_work._key_asobiy = asobiy;
		
		// 9999 marks these positions as unset.
		_katamuki_key_work._katamuki_key_pos.x = _katamuki_key_work._katamuki_key_pos.y = _katamuki_key_work._katamuki_key_pos.z = 9999.0f;
		_katamuki_key_work._katamuki_key_pos_old.x = _katamuki_key_work._katamuki_key_pos_old.y = _katamuki_key_work._katamuki_key_pos_old.z = 9999.0f;
		_katamuki_key_work._katamuki_key_move_spd.x = _katamuki_key_work._katamuki_key_move_spd.y = _katamuki_key_work._katamuki_key_move_spd.z = 0.0f;
		_katamuki_key_work._katamuki_power_right_left = 0;
		_katamuki_key_work._katamuki_power_up_down = 0;
		sys_katamui_sensor_ctrl();
	}

	/// <summary>
	/// Every caller passes (0, 0), so the result is Atan2(ex, ey) in radians, in the range -π..π.
	/// </summary>
	public float line_rad_get(int sx, int sy, int ex, int ey)
	{
		sx = ex - sx;
		sy = ey - sy;
		return (float)Mathf.Atan2((float)sx,(float)ey);
	}
    /// 度を求める
    public void sys_katamuki_deg_calc(KATAMUKI katamuki, short[] degxyz)
    {
		// Scales each axis by 1000 to integers. Each angle is Atan2 converted to degrees, shifted
		// by 180 and folded into 0..359. sx holds the sign of y. For example, y = -1000 and z = 0
		// give degxyz[2] = 180 + 180 = 360, which folds to 0.
		int x = (int)(katamuki.x * 1000), y = (int)(katamuki.y * 1000), z = (int)(katamuki.z * 1000);
		int sx, sy, sz;
        if(x < 0) {
			sz = -1;
		} else {
			sz = 1;
		}
        if(y < 0) {
			sx = -1;
		} else {
			sx = 1;
		}
        if(z < 0) {
			sy = -1;
		} else {
			sy = 1;
		}
        degxyz[0] = (short)((line_rad_get(0, 0, x, (int)(sx * Mathf.Sqrt(x * x + z * z))) * 180.0f) / 3.141592f);
        // Adding 180 moves -180..180 into 0..360, and the modulo folds 360 back to 0.
        degxyz[0] += 180;
        while(degxyz[0] < 0) degxyz[0] += 360;
        degxyz[0] %= 360;
		
        degxyz[1] = (short)((line_rad_get(0, 0, x, z) * 180.0f) / 3.141592f);
        degxyz[1] += 180;
        while(degxyz[1] < 0) degxyz[1] += 360;
        degxyz[1] %= 360;
        degxyz[2] = (short)((line_rad_get(0, 0, z, y) * 180.0f) / 3.141592f);
        degxyz[2] += 180;
        while(degxyz[2] < 0) degxyz[2] += 360;
        degxyz[2] %= 360;
    }
    /// 度を求める(試験用)
    public void sys_katamuki_deg_calc2(KATAMUKI katamuki, short[] degxyz)
    {
		int x = (int)(katamuki.x * 1000), y = (int)(katamuki.y * 1000), z = (int)(katamuki.z * 1000);
		int sx, sy, sz;
        if(x < 0) {
			sz = -1;
		} else {
			sz = 1;
		}
        if(y < 0) {
			sx = -1;
		} else {
			sx = 1;
		}
        if(z < 0) {
			sy = -1;
		} else {
			sy = 1;
		}
        // Same as sys_katamuki_deg_calc except that the first angle uses Atan2(x, y) directly. The
        // sensor step stores its results as the nor_deg values.
        degxyz[0] = (short)((line_rad_get(0, 0, x, y) * 180.0f) / 3.141592f);
        degxyz[0] += 180;
        while(degxyz[0] < 0) degxyz[0] += 360;
        degxyz[0] %= 360;
        degxyz[1] = (short)((line_rad_get(0, 0, x, z) * 180.0f) / 3.141592f);
        degxyz[1] += 180;
        while(degxyz[1] < 0) degxyz[1]=360;
        degxyz[1] %= 360;
        degxyz[2] = (short)((line_rad_get(0, 0, z, y) * 180.0f) / 3.141592f);
        degxyz[2] += 180;
        while(degxyz[2] < 0) degxyz[2] += 360;
        degxyz[2] %= 360;
    }
    /// 度を求める(試験用)
    public void sys_katamuki_nor_deg_calc(KATAMUKI katamuki, short[] degxyz)
    {
		int x = (int)(katamuki.x * 1000), y = (int)(katamuki.y * 1000), z = (int)(katamuki.z * 1000);
		int sx, sy, sz;
        if(x < 0) {
			sz = -1;
		} else {
			sz = 1;
		}
        if(y < 0) {
			sx = -1;
		} else {
			sx = 1;
		}
        if(z < 0) {
			sy = -1;
		} else {
			sy = 1;
		}
		
        // Uses the same three Atan2 pairs as sys_katamuki_deg_calc2.
        degxyz[0] = (short)((line_rad_get(0, 0, x, y) * 180.0f) / 3.141592f);
        degxyz[0] += 180;
        while(degxyz[0] < 0) degxyz[0] += 360;
        degxyz[0] %= 360;
        
        degxyz[1] = (short)((line_rad_get(0, 0, x, z) * 180.0f) / 3.141592f);
        degxyz[1] += 180;
        while(degxyz[1] < 0) degxyz[1] += 360;
        degxyz[1] %= 360;
        degxyz[2] = (short)((line_rad_get(0, 0, z, y) * 180.0f) / 3.141592f);
        degxyz[2] += 180;
        while(degxyz[2] < 0) degxyz[2] += 360;
        degxyz[2] %= 360;
    }

	/// <summary>
	/// Returns the signed shortest turn that takes sdeg to ddeg on a 0..359 circle. Negative
	/// results go down and positive results go up, and ties return the positive turn. For example,
	/// (30, 10) gives -20, (350, 10) gives +20, and equal inputs give 0.
	/// </summary>
	public int deg_ofs_calc(int sdeg, int ddeg)
	{
		int aa,bb;
		if(sdeg > ddeg) {
			aa = sdeg - ddeg;
			bb = 360 - sdeg + ddeg;
			if(aa < bb) {
                return(-aa);            // 逆時計回り
            } else {
                return( bb);            // 時計回り
            }
		} else {
			aa = sdeg + (360 - ddeg);
			bb = ddeg - sdeg;
			if(aa < bb) {
                return(-aa);            // 逆時計回り
            } else {
                return( bb);            // 時計回り
            }
		}
	}
	/// <summary>
	/// Chooses the same way as deg_ofs_calc but returns the size of the turn. For example, (350,
	/// 10) gives 20.
	/// </summary>
	public int abs_deg_ofs_calc(int sdeg, int ddeg)
	{
		int aa,bb;
		if(sdeg > ddeg) {
			aa = sdeg - ddeg;
			bb = 360 - sdeg + ddeg;
			if(aa < bb) {
                return(0 < aa ? aa : -aa);            // 逆時計回り
            } else {
                return(0 < bb ? bb : -bb);            // 時計回り
            }
		} else {
			aa = sdeg + (360 - ddeg);
			bb = ddeg - sdeg;
			if(aa < bb) {
                return(0 < aa ? aa : -aa);            // 逆時計回り
            } else {
                return(0 < bb ? bb : -bb);            // 時計回り
            }
		}
	}
	// 傾き値の初期化	初期化直前のキーが働かないよう数回、値が飛んだら数回入力しなおす
	public void sys_katamuki_deg_init()
	{
		// Clearing sensor_data_in makes the sensor step return early until new data is flagged.
		// The 9999 value and 10 wait frames make the following readings rebuild the baseline.
		sensor_data_in = 0;
		_sys_katamuki.x = 9999;
		_sys_katamuki.init_wait = 10; // 待つカウント 
	}
	
	public int sys_katamui_sensor_init_chk()
	{
		// Returns 1 while baseline frames remain, and 0 once they have run out.
		if(_sys_katamuki.init_wait > 0) return 1;
		return 0;
	}

	public int chk_sensor_deg(int degx, int degy, int degz)
	{
		// Returns 1 only when x is in 0..90 or 270..359, y is in 0..45 or 295..359, and z is in
		// 30..70. For example, (10, 300, 50) gives 1.
		if(degx <= 90 || degx >= 270) {
			if(degy <= 45 || degy >= 295) {
				if(degz >= 30 && degz <= 70) {
					return 1;
				}
			}
		}
		return 0;
	}
	/// 傾き度からキーを置き換える
	public void sys_katamui_sensor_ctrl()
	{
		// Rebuilds _katamuki_key each call. It returns 0 when no sensor data has arrived, and also
		// during baseline frames.
		short[] tmp = new short[3];

		_katamuki_key_work._katamuki_key = 0;	// キーの初期化

		if(sensor_data_in == 0) {
			return ;
		}

		// While the baseline is being taken, the base angles are recomputed from the current
		// reading every frame. The baseline therefore ends as the last reading before init_wait
		// reaches 0.
		if(_sys_katamuki.x == 9999 || _sys_katamuki.init_wait > 0) {
			_sys_katamuki = _sys_now_katamuki;
			sys_katamuki_deg_calc(_sys_katamuki, tmp);
			_katamuki_key_work.base_degx = tmp[0];
			_katamuki_key_work.base_degy = tmp[1];
			_katamuki_key_work.base_degz = tmp[2];
			sys_katamuki_deg_calc(_sys_now_katamuki, tmp);
			_katamuki_key_work.now_degx = tmp[0];
			_katamuki_key_work.now_degy = tmp[1];
			_katamuki_key_work.now_degz = tmp[2];
			_katamuki_key_work.mv_degx = _katamuki_key_work.now_degx;
			_katamuki_key_work.mv_degy = _katamuki_key_work.now_degy;
			_katamuki_key_work.mv_degz = _katamuki_key_work.now_degz;
			sys_katamuki_deg_calc2(_sys_now_katamuki, tmp);
			_katamuki_key_work.nor_degx = tmp[0];
			_katamuki_key_work.nor_degy = tmp[1];
			_katamuki_key_work.nor_degz = tmp[2];
			chk_sensor_deg(_katamuki_key_work.nor_degx,_katamuki_key_work.nor_degy,_katamuki_key_work.nor_degz);
		}
		
		// Counts down one frame per call. No tilt key is produced until it reaches 0.
		if(_sys_katamuki.init_wait > 0) {
			_sys_katamuki.init_wait -= 1;;
		} else {
			if(_sys_katamuki.x != 9999) {
				/// 基準値からの度数旋回値を求める
				int ofs_x, ofs_y, ofs_z;
				int abs_x, abs_y, abs_z;

				sys_katamuki_deg_calc(_sys_now_katamuki, tmp);
				_katamuki_key_work.now_degx = tmp[0];
				_katamuki_key_work.now_degy = tmp[1];
				_katamuki_key_work.now_degz = tmp[2];
				
				// The offset is the shortest turn from the current angle back to the base. A
				// negative value means the current angle is above the base. For example, base 180
				// and current 200 give -20, so abs_z is 20.
				ofs_x = abs_x = deg_ofs_calc(_katamuki_key_work.now_degx,_katamuki_key_work.base_degx);
				ofs_y = abs_y = deg_ofs_calc(_katamuki_key_work.now_degy,_katamuki_key_work.base_degy);
				ofs_z = abs_z = deg_ofs_calc(_katamuki_key_work.now_degz,_katamuki_key_work.base_degz);
				
				// 度を絶対値化
				if(abs_x < 0) abs_x *= -1;
				if(abs_y < 0) abs_y *= -1;
				if(abs_z < 0) abs_z *= -1;
				
				_katamuki_key_work._katamuki_key = 0;

				// The z-axis offset decides up or down against the dead zone asobiy. With the base
				// 180, current 200 example and asobiy at most 20, bit 1 is set. The power value
				// keeps its last setting whenever the tilt is under the dead zone.
				if(abs_z >= _katamuki_key_work._key_asobiy) {	
					// アソビ用の角度を越えていたらキー情報に変換する
					if(ofs_z < 0) {
						_katamuki_key_work._katamuki_key |= 1;
					} else {
						_katamuki_key_work._katamuki_key |= 8;
					}
					// 傾斜角度書き込み
					if(ofs_z < 0) {
						_katamuki_key_work._katamuki_key |= 1/*DEG_UP*/;
					} else {
						_katamuki_key_work._katamuki_key |= 8/*DEG_DOWN*/;
					}
					_katamuki_key_work._katamuki_power_up_down = (short)abs_z;
				}
				
				int chk_right_left;
				chk_right_left = _katamuki_key_work._key_asobix;
				// When an up or down bit is already set, the left/right dead zone grows by 20%
				// using integer math, so 15 becomes 18.
				if((_katamuki_key_work._katamuki_key & (/*DEG_UP*/1 | /*DEG_DOWN*/8)) != 0) chk_right_left = chk_right_left * 120 / 100;	// より遊びを大きく取る
				// The x-axis offset sets bit 128 when negative and bit 64 otherwise, and stores
				// the magnitude as the left/right power.
				if(abs_x >= chk_right_left) {
					// アソビ用の角度を越えていたらキー情報に変換する
					if(ofs_x < 0) {
						_katamuki_key_work._katamuki_key |= 128;
					} else {
						_katamuki_key_work._katamuki_key |= 64;
					}
					_katamuki_key_work._katamuki_power_right_left = (short)abs_x;
				}
			} else {
				_katamuki_key_work._katamuki_key = 0;
			}
		}
	}
	
	/// <summary>
	/// キーのタッチ処理を行う
	/// </summary>
	public void key_on_proc(int key_idx, int key_mode)
	{
		// Clears gameWork.msg on every call. For modes 256 and 768, a key between KEY_DIR_ANA_ALL
		// and KEY_DIR_ANA_ALL4 copies its current touch point (column 2) into analog gauge slot
		// key_idx - 50. Every other mode leaves the gauges unchanged.
		int proc_sw,proc_idx = 0;
		gameWork.msg = "";
		proc_sw = 0;
		switch(key_mode) {
		case 256:
			if(KEY_DIR_ANA_ALL <= key_idx && key_idx <= KEY_DIR_ANA_ALL4) {
				proc_sw = 1;
				proc_idx = key_idx - 50;
			}
			break;
		case 512:
		case 1024:
			break;
		case 768:
			if(KEY_DIR_ANA_ALL <= key_idx && key_idx <= KEY_DIR_ANA_ALL4) {
				proc_sw = 1;
				proc_idx = key_idx - 50;
			}
			break;
		}
		if(proc_sw != 0) {
			shared_data.analog_gage_x_w[proc_idx] = sys_button_set_move[key_idx, 2, 0];
			shared_data.analog_gage_y_w[proc_idx] = sys_button_set_move[key_idx, 2, 1];
		}
	}
	
	/// <summary>
	/// キーのタッチ処理を行う
	/// </summary>
	public void key_on_proc_menu(int key_idx, int key_mode)
	{
	}
	/// <summary>
	/// キーのタッチ処理を行う
	/// </summary>
	public void key_on_proc_ana(int key_idx, int key_mode)
	{
		// The mode is matched as a long. _KEY_DIR_SOFT1 measures from the stored column-0 point,
		// while MOVE measures from the current column-2 point. SELECT and OFF clear all direction
		// state.
		int proc_sw,proc_idx = 0;
		proc_sw = 0;

		switch((long)key_mode) {
		case _KEY_DIR_SOFT1:
			proc_sw = 1;
			proc_idx = 0;
			break;
		case _KEY_DIR_SELECT:
		case SYS_KEY_BUTTON_OFF:
			shared_data.analog_key_dir_flg = 0;
			shared_data.analog_key_dir_flg_old = 0;
			shared_data.analog_key_dir_idx_old = 0;
			break;
		case SYS_KEY_BUTTON_MOVE:
			proc_sw = 2;
			proc_idx = 2;
			break;
		}
		if(proc_sw != 0) {
			int distance;
			
			// The stick centre comes from columns 4..9. For example, column 4 = 100, column 6 =
			// 200 and column 8 = 0 give a centre x of 100 + 100 = 200.
			int Long = (int)(sys_button_key[key_idx, 4] - sys_button_key[key_idx, 8] + (sys_button_key[key_idx, 6] + sys_button_key[key_idx, 8]) / 2);
			int Short = (int)(sys_button_key[key_idx, 5] - sys_button_key[key_idx, 9] + (sys_button_key[key_idx, 7] + sys_button_key[key_idx, 9]) / 2);
			int Longs = sys_button_set_move[key_idx, proc_idx, 0]- Long;
			
			int Shorts = sys_button_set_move[key_idx, proc_idx, 1] - Short ;
			if( Longs < 0 )	Longs *= -1 ;
			if( Shorts < 0 )	Shorts *= -1 ;
			// This is the distance from the centre. For example, a centre at (200, 300) and a
			// touch at (260, 380) give 60 and 80, so a length of 100. Directions are produced only
			// within radius column 6.
			long length = (int)Mathf.Sqrt((float)((Longs * Longs)+(Shorts * Shorts)));
			if( length >= 0 && length <= sys_button_key[key_idx, 6]){
				long key_work = 0;
				int four_dir = 4;
				int angle_deg=0,last_deg=0;
				
				distance = get_distance(Long,Short,sys_button_set_move[key_idx, proc_idx, 0],sys_button_set_move[key_idx, proc_idx, 1]);
				
				// A touch closer to the centre than KEY_DIR_6 (or KEY_DIR_8, depending on japan)
				// is in the dead zone. The first such frame reports old_key, and old_key is then
				// cleared, so later dead-zone frames report 0.
				if( japan ){
					if( distance < KEY_DIR_6 ){
						shared_data.analog_key_dir_flg = old_key;
						shared_data.analog_key_dir_flg_old = old_key;
						old_key=0;
						return ;
					}
				}else{
					if( distance < KEY_DIR_8 ){
						shared_data.analog_key_dir_flg = old_key;
						shared_data.analog_key_dir_flg_old = old_key;
						old_key=0;
						return ;
					}
				}
				// The angle of the touch around the centre, on a 4096-per-turn scale.
				angle_deg = search_deg4096(Long,Short,sys_button_set_move[key_idx, proc_idx, 0],sys_button_set_move[key_idx, proc_idx, 1]);
				
				shared_data.key_deg = angle_deg;
				gameWork.key_dis = 1000;
				
				// four_dir is fixed at 4, so this branch runs. Adding 512 and dividing by 1024
				// gives 0..3, and doubling makes last_deg 0, 2, 4 or 6. For example, 3800 + 512 =
				// 4312 wraps to 216, giving case 0 and bit 64. An angle of 900 gives 1412, then 1,
				// then 2, and bit 8.
				if((four_dir == 4)){
					angle_deg += ((4096 / four_dir) / 2);
					while(angle_deg < 0) angle_deg += 4096;
					while(angle_deg >= 4096) angle_deg -= 4096;
					
					last_deg=angle_deg / (4096/four_dir);
					if( four_dir == 4) { last_deg*=2;}
					switch(last_deg){
					case 0:
						key_work |= 64;
						break;
					case 1:
						key_work |= 72;
						break;
					case 2:
						key_work |= 8;
						break;
					case 3:
						key_work |= 136;
						break;
					case 4:
						key_work |= 128;
						break;
					case 5:
						key_work |= 129;
						break;
					case 6:
						key_work |= 1;
						break;
					case 7:
						key_work |= 65;
						break;
					}
				}else{// 左右に田下上 の時計回り
					int work1 = E_DIR_8DIR;
					int work2 = E_DIR_4DIR;
					angle_deg += work2 / 2;
					while(angle_deg < 0) angle_deg += 4096;
					while(angle_deg >= 4096) angle_deg -= 4096;
					if(angle_deg < work2) key_work |= 64;
					else if(angle_deg < work2+work1) key_work |= 72;
					else if(angle_deg < work2+work1+work2) key_work |= 8;
					else if(angle_deg < work2+work1+work2+work1) key_work |= 136;
					else if(angle_deg < work2+work1+work2+work1+work2) key_work |= 128;
					else if(angle_deg < work2+work1+work2+work1+work2+work1) key_work |= 129;
					else if(angle_deg < work2+work1+work2+work1+work2+work1+work2) key_work |= 1;
					else key_work |= 65;
				}
			
				// The mask is kept in old_key for the dead-zone case, and the sector index is
				// saved alongside it.
				old_key = key_work;
				shared_data.analog_key_dir_flg = key_work;
				shared_data.analog_key_dir_flg_old = key_work;
				shared_data.analog_key_dir_idx_old = last_deg;
			
			} else {
				// Outside the stick radius, all direction state is cleared and the index is set to
				// -1.
				if(shared_data.analog_key_dir_idx_old != -1) {
					shared_data.analog_key_dir_flg = shared_data.analog_key_dir_flg_old;
				}
				old_key = 0;
				shared_data.analog_key_dir_idx_old = -1;
				shared_data.analog_key_dir_flg = 0;
				shared_data.analog_key_dir_flg_old = 0;
			}
		}
	}
	
	/// <summary>
	/// 直前確認処理を行う
	/// </summary>
	private int last_move_chk(int sx, int sy, int ex, int ey)
	{
		// Returns 1 when any of the three tracked entries (old_mv_x not -1) has its
		// old_mv_x2/old_mv_y2 point inside the rectangle. The left and top edges are inclusive and
		// the right and bottom are exclusive. Otherwise it returns 0.
		int i;
		i = 0 ;
		for( i=0; i<3; i++){
			// 指定された矩形は登録済み？
			if(old_mv_x[ i ] != -1 && (sx <= old_mv_x2[ i ]) && (old_mv_x2[ i ] < ex) &&
								(sy <= old_mv_y2[ i ]) && (old_mv_y2[ i ] < ey) )
			{
				return 1;
			}
		}

		return 0;
	}

	/// <summary>
	/// タッチ指別判定処理を行う
	/// </summary>
	private int getPointerId(int x, int y, int ofs, int ofs_add)
	{
		// (0, 0) is treated as no point. The first tracked slot within ofs + ofs_add on both axes
		// is returned at once. For example, with sc = 15, a slot at (100, 100) matches the point
		// (110, 112).
		if(x == 0 && y == 0) return -1;
		int i,sa,sb,sc;
		int last_sa = 9999;
		int last_sw = -1;
		int empty = -1;

		sc = ofs + ofs_add;
		for( i=0; i<3; i++){
			// 指定された座標は登録済み？
			if(old_mv_x[ i ] == -1) {
				if(empty == -1) empty = i;
			} else {
				sa = (old_mv_x[ i ]- x);
				if(sa < 0) sa *= -1;
				sb = (old_mv_y[ i ] - y);
				if(sb < 0) sb *= -1;
				if(sa <= sc && sb <= sc) return i;
				sa += sb;
				// Otherwise the slot with the smallest |dx| + |dy| is remembered as the fallback.
				if(last_sa > sa) {
					last_sw = i;
					last_sa = sa;
				}
			}
		}
		// With ofs 0, only the nearest slot (or -1) is returned. Otherwise the first empty slot is
		// preferred over the nearest one.
		if(ofs == 0) {
			return last_sw;
		} else {
			if(empty != -1) return empty;
			return last_sw;
		}
	}

	/*******************************************/
	/*　                                       */
	/*　  タッチ情報からキー情報を求める       */
	/*　                                       */
	/*******************************************/
	private void sys_touch_ctrl()
	{
		// Runs once per frame. It replays the touch events queued in one buffer while new events
		// fill the other.
		old_ev_time ++;
		key_up_down_flg = 0;
		
		key_ctrl_move_flg = 1;	// キー制御中フラグをセット
		
		// The side that was filling becomes the one replayed, and the other side's counts are
		// cleared for new events. For example, with swap 0, now_idx becomes 0 and swap becomes 1.
		sys_touch_now_idx = sys_touch_swap;
		sys_touch_swap = (sys_touch_swap + 1) & 1;
		sys_touch_on_cnt[sys_touch_swap] = 0;
		sys_touch_off_cnt[sys_touch_swap] = 0;
		
		// These are written only by the mode 0 paths. The replay below uses mode 1.
		in_key_work = out_key_work = 0;
		
		key_reset_buff_idx = 0;

		// 前フレームのＯＮキー情報に基づいて現在のＯＮキー情報を求める
		// 現在ＯＮキー（ラッチ／ドラッグ対策）
		for(int i = 0; i < sys_touch_on_cnt[sys_touch_now_idx]; i ++ ) {
			if(sys_touch_on_buff[sys_touch_now_idx, i, 0] == 0) {
				sys_key_button_on(sys_touch_on_buff[sys_touch_now_idx, i, 1],
					sys_touch_on_buff[sys_touch_now_idx, i, 2], 1);
			}

			else if(sys_touch_on_buff[sys_touch_now_idx, i, 0] == 1) {
				sys_key_button_move(	sys_touch_on_buff[sys_touch_now_idx, i, 1],
					sys_touch_on_buff[sys_touch_now_idx, i, 2], 1);
			} else if(sys_touch_on_buff[sys_touch_now_idx, i, 0] == 2) {
				sys_key_button_off(	sys_touch_on_buff[sys_touch_now_idx, i, 1],
					sys_touch_on_buff[sys_touch_now_idx, i, 2], 1);
			}
		}
		// When the stick has a rectangle (columns 4..7 as x, y, width and height) and no tracked
		// touch lies inside it while a direction is set, the direction state and both on-buffers
		// are cleared. This keeps the stick from staying pressed after the touch has left.
		if(sys_button_key[KEY_DIR_MOVE,4] != -1) {
			int slx = (int)sys_button_key[KEY_DIR_MOVE,4];
			int sly = (int)sys_button_key[KEY_DIR_MOVE,5];
			int elx = slx + (int)sys_button_key[KEY_DIR_MOVE,6];
			int ely = sly + (int)sys_button_key[KEY_DIR_MOVE,7];
			
			int last_sa = last_move_chk(slx,sly,elx,ely);
			if(last_sa == -1 || (last_sa == 0 && shared_data.analog_key_dir_flg != 0)) {
				shared_data.analog_key_dir_flg = 0;
				shared_data.analog_key_dir_flg_old = 0;
				shared_data.analog_key_dir_idx_old = 0;
				for(int i = 0; i < 2; i ++) {
					sys_on_key_buff[i] = 0;
				}
			}
		}
		// The busy flag set at the start is cleared once the frame's processing is done.
		key_ctrl_move_flg = 0
		;	// キー制御中フラグを戻す
	}

}

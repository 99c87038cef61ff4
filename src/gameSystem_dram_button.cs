/*
 * Scrolls button lists by drag, and also detects touch flicks and double taps, clears key buffers
 * and keeps the cursor table for dialog buttons. dram_button_ctrl runs per drag id. It takes the
 * direction code from drag_ctrl and moves the per-id coasting speeds (drag_btn_spdx/y,
 * drag_btn_addx/y) and snap offsets (drag_btn_hoseix/y) along. It writes the list start and pixel
 * offset to drag_btn_idx, drag_btn_add_idx and drag_btn_add_posx/y. dram_button_draw_ctrl reads
 * those same arrays to shift the drawing, so it shows the state the last control call left.
 * double_touch_ctrl updates the per-finger states that double_touch_chk reports.
 */
using System.Xml.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// システム共通関数
/// </summary>
public partial class gameSystem {
	/* 共有データ領域 */
	private partial class SHARED_DATA {
	}
    /// <summary>
    /// key_buf_clear sets all three slots of these four arrays to -1.
    /// </summary>
    public volatile int[] old_mv_x = new int[3], old_mv_y = new int[3];
    public volatile int[] old_mv_x2 = new int[3], old_mv_y2 = new int[3];

    /// <summary>
    /// The touch position where a flick began, in slot key_idx minus KEY_DIR_ANA_ALL, used by
    /// flick_chk; it is reset to -1 when the touch ends or is cancelled.
    /// </summary>
    private int[]  flick_start_x = new int[4], flick_start_y = new int[4];
    /// <summary>
    /// Real time of the first tap for finger ids 0..2, checked against a 0.3 second window in
    /// double_touch_ctrl.
    /// </summary>
    private float[] double_touch_chk_time = new float[3];
    /// <summary>
    /// State per finger id: 0 idle, 1 first tap seen, 2 double tap found; state 2 lasts only until
    /// the next double_touch_ctrl call.
    /// </summary>
    private byte[] double_touch_stat = new byte[3];
	/// <summary>
	/// dram_button_ctrl reads -1 as no selection before it filters taps, and adds the value to the
	/// list start to get list_idx.
	/// </summary>
	private int[] drag_btn_select_idx= new int[3];		// 選択位置の取得
    /// <summary>
    /// Set to 1 when a tap on a neighbouring row scrolls the list, so that a later idle call
    /// reissues the tap as KEY_DIR_4 on the selected index; a drag that starts mid-movement clears
    /// it.
    /// </summary>
    private int[] drag_btn_select_roll_cnt= new int[3];	// 選択位置の連続カウント数

    /// <summary>
    /// Grid of row numbers into sys_button_key, indexed by cursor x and then y; dim_key_work_init
    /// allocates the rows and dim_key_work_free sets them to null.
    /// </summary>
    private int[][] check_key_dim_tbl = new int[10][];

    /// <summary>
    /// While nonzero for a drag id, dram_button_ctrl ignores every drag_ctrl result except
    /// KEY_DIR_4 and accepts a tap only on exactly the selected index.
    /// </summary>
    private sbyte[] dram_roll_move_flg = new sbyte[3];

	// 押しっぱなしおしっぱなしの状態用
	public static long[] sys_on_key_buff = new long[ 2 ];
	/// <summary>
	/// key_buf_clear sets both entries to -1, so every bit is set, while the on, last and up
	/// buffers are zeroed.
	/// </summary>
	public static long[] sys_off_key_buff = new long[ 2 ];
	public static long[] last_sys_key_buff = new long[ 2 ];
	public static long[] up_sys_key_buff = new long[ 2 ];

	// キー情報
	public static long[,] sys_button_key = new long[KEY_ALL_WORK_IDX, 15];
	public static int[,] sys_key_ana = new int[KEY_ALL_WORK_IDX, 2];
    public static int[] sys_button_set_idx = new int[KEY_ALL_WORK_IDX];
	/// <summary>
	/// Three coordinate pairs per key slot, all reset to -1 by key_buf_clear.
	/// </summary>
	public static int[,,] sys_button_set_move = new int[KEY_ALL_WORK_IDX, 3, 2];
	public static int[] sys_key_proc = new int[KEY_ALL_WORK_IDX];
	public static int[] sys_key_draw_proc = new int[KEY_ALL_WORK_IDX];
	public static long sys_key_old_cnt = 0;
	public static long sys_key_old_cnt_w = 0;


    
    
    //--------------------------------------
    // ボタン系（ドラッグ処理？
    //--------------------------------------
    /// <summary>
    /// ドラッグ中ボタンの処理
    /// </summary>
    /// <param name="drag_id">ドラッグ種別</param>
    /// <param name="list_start">現在リストの開始位置</param>
    /// <param name="list_idx">反応のあったボタン位置</param>
    /// <param name="key">キー状態</param>
    /// <returns>反応のあったボタン位置</returns>
    private int dram_button_ctrl(int drag_id,ref int list_start,ref int list_idx,bool flick_on,long key) {
		// ret holds the direction code from drag_ctrl; ret2 is returned and stays -1 unless an
		// accepted tap reaches the KEY_DIR_4 case in the idle branch.
		int		ret=0,break_flg=0,tmp,tmp2,tmp3;
		int		set_x,set_y;
		int		ret2=-1;
        int		make_w, make_h, make_n, make_r, make_g, add,tx=0,ty=0;
		int		set_flg=0,dram_idx,roll_flg,move_flg=0;

        // When no drag is configured for this id, nothing is touched and -1 is returned.
        if (drag_set_flg[drag_id] == 0) return -1;
        // In vertical mode make_r is the index step per row, and make_g is the visible count used
        // by the end limits.
        make_w = drag_btn_width[drag_id];
        make_h = drag_btn_height[drag_id];
		make_n = drag_btn_list_all_num[drag_id];
		make_r = drag_btn_retu[drag_id];
		make_g = drag_btn_gyo[drag_id];

        // This is cleared before drag_ctrl runs, so the early return below leaves the status at 0.
        drag_btn_stat[drag_id] = 0;

		ret=drag_ctrl(drag_id,out set_x,out set_y,out dram_idx,out roll_flg,out tmp,flick_on,7,6);

		// ボタン数が上限に達していない時は処理しない
		if((make_n <= make_r*make_g && ret != KEY_DIR_4) || (dram_roll_move_flg[drag_id] != 0 && ret != KEY_DIR_4)) return(-1);

		// A tap is kept only near the current selection: in roll-move mode it must be the selected
		// index itself, and otherwise it may be that index or one on either side. Anything else
		// drops to 0, no action. For example, selection 5 accepts taps on 4, 5 and 6.
		if(ret == KEY_DIR_4) {
			if(drag_btn_select_idx[drag_id] != -1) {
				if((dram_roll_move_flg[drag_id] != 0 && drag_btn_select_idx[drag_id] != dram_idx) || (dram_roll_move_flg[drag_id] == 0 && (drag_btn_select_idx[drag_id]-1 > dram_idx || drag_btn_select_idx[drag_id]+1 < dram_idx))) {
					ret = 0;
				}
			}
		}

		// KEY_DIR_5 is handled as no input for the rest of the call.
		if(ret == KEY_DIR_5) ret = 0;
		drag_btn_stat[drag_id]=ret;
		tmp=0;
		// Three phases exclude each other: coasting while a speed is nonzero, sliding back a snap
		// offset while one remains, or else handling fresh input.
		if(drag_btn_spdx[drag_id] != 0 || drag_btn_spdy[drag_id] != 0) {
			// 移動
			if(drag_start_x[drag_id] != -1 || drag_start_y[drag_id] != -1) {
				// A new drag caught the list while it coasted. The pending offset goes to tx/ty
				// for the move_flg block below, and all inertia is dropped.
				set_flg=1;
				move_flg=1;
				tx=drag_btn_addx[drag_id];
				ty=drag_btn_addy[drag_id];
				drag_btn_spdx[drag_id]=0;
				drag_btn_spdy[drag_id]=0;
				drag_btn_addx[drag_id]=0;
				drag_btn_addy[drag_id]=0;
				drag_btn_select_roll_cnt[drag_id]=0;
			}else{
				// Horizontal coasting: each call adds the speed to the offset and moves the speed
				// 5 toward zero.
				if(drag_btn_spdx[drag_id] != 0) {
					drag_btn_addx[drag_id]+=drag_btn_spdx[drag_id];
					if(drag_btn_spdx[drag_id] > 0)  drag_btn_spdx[drag_id]-=5;	// 移動スピードを減らす値
					else if(drag_btn_spdx[drag_id] < 0) drag_btn_spdx[drag_id]+=5;		// 移動スピードを減らす値
					set_x=drag_btn_addx[drag_id];
					// Under 5 in magnitude the coast stops. Whole cells in the offset become an
					// index change, and the remainder becomes a snap offset that later calls slide
					// away by 10 per call.
					if(drag_btn_spdx[drag_id] < 5 && drag_btn_spdx[drag_id] > -5) {
						drag_btn_addx[drag_id]=0;
						drag_btn_spdx[drag_id]=0;
						tmp2=set_x;
						set_x=0;
						// Example with make_w=100: offset -270 gives idx += 2, and since the
						// remainder 70 is over half a cell, idx += 1 and hoseix = 100-70 = 30 with
						// step -10. Offset -250 gives idx += 2 and hoseix = -50 with step +10. C#
						// % keeps the sign of the dividend, and these formulas rely on that. Going
						// past make_n-make_g pins the index there and sets no snap.
						if(tmp2 < 0) {					// 120で止まって動かない時あり
							if(drag_btn_idx[drag_id] < make_n-make_g) {	 // 次、表示位置が終端ならだめだめ
								drag_btn_idx[drag_id]+=tmp2*-1/make_w;
								if(drag_btn_idx[drag_id] > make_n-make_g) {	// 超えたらだめ
									drag_btn_idx[drag_id]=make_n-make_g;
								}else{
									if(tmp2*-1%make_w > make_w/2) {
										drag_btn_idx[drag_id]+=1;
										tmp2=make_w+tmp2%make_w;
										drag_btn_hosei_addx[drag_id]=-10;
									}else{
										drag_btn_hosei_addx[drag_id]=  10;
									}
									drag_btn_hoseix[drag_id]=tmp2%make_w;
									set_x=drag_btn_hoseix[drag_id];
									set_flg=1;
								}
							}
						}else if(tmp2 > 0) {
							if(drag_btn_idx[drag_id] > 0) {				// 前、表示位置が先頭ならだめだめ
								drag_btn_idx[drag_id]+=tmp2*-1/make_w-1;
								tmp2=tmp2%make_w-make_w;
								if(drag_btn_idx[drag_id] < 0) {					// 超えたらだめ
									drag_btn_idx[drag_id]=0;
								}else{
									if(tmp2*-1%make_w > make_w/2) {
										drag_btn_idx[drag_id]+=1;
										tmp2=make_w+tmp2%make_w;
										drag_btn_hosei_addx[drag_id]=-10;
									}else{
										drag_btn_hosei_addx[drag_id]=  10;
									}
									drag_btn_hoseix[drag_id]=tmp2%make_w;
									set_x=drag_btn_hoseix[drag_id];
									set_flg=1;
								}
							}
						}
					}else{
						// Still coasting; set_flg makes the block below apply the offset and the
						// end limits.
						set_flg=1;
					}
				}else{
					// Vertical speeds are stored times 65535. Each call adds the whole part to the
					// offset and keeps 85% of the speed in integer arithmetic.
					drag_btn_addy[drag_id]+=drag_btn_spdy[drag_id]/65535;
					drag_btn_spdy[drag_id]=drag_btn_spdy[drag_id]*85/100;
					set_y=drag_btn_addy[drag_id];
					// When the whole speed falls under 5 the coast stops, and that leftover speed,
					// at least 1, becomes the step of the snap slide.
					if(drag_btn_spdy[drag_id]/65535 < 5 && drag_btn_spdy[drag_id]/65535 > -5) {
						add=drag_btn_spdy[drag_id]/65535;
						if(add < 0)  add*=-1;
						else if(add == 0) add=1;
						drag_btn_addy[drag_id]=0;
						drag_btn_spdy[drag_id]=0;
						tmp2=set_y;
						set_y=0;
						// A vertical stop always rounds to whole rows and wraps around the list.
						// With make_h=80 and make_r=2, offset -100 gives idx += 2 for the full row
						// and +2 for the partial one, and hoseiy = 80-20 = 60 with step -add. An
						// index past the item count wraps by subtracting drag_btn_list_all_num.
						if(tmp2 < 0) {					// 120で止まって動かない時あり
							drag_btn_idx[drag_id]+=tmp2*-1/make_h*make_r;
							if(tmp2%make_h != 0) drag_btn_idx[drag_id]+=make_r;
							tmp2=make_h+tmp2%make_h;
							drag_btn_hosei_addy[drag_id]=-add;
							if(drag_btn_idx[drag_id] >= drag_btn_list_all_num[drag_id]) drag_btn_idx[drag_id]-=drag_btn_list_all_num[drag_id];
							drag_btn_hoseiy[drag_id]=tmp2%make_h;
							set_y=drag_btn_hoseiy[drag_id];
							set_flg=1;
						}else if(tmp2 > 0) {
							// With make_h=80 and make_r=2, offset 100 gives idx -= 4 (one full row
							// plus the partial one) and hoseiy = 20-80 = -60 with step +add.
							// Negative indexes wrap by adding the item count.
							if(drag_btn_idx[drag_id] > 0 || drag_btn_add_idx[drag_id] < 0) {				// 前、表示位置が先頭ならだめだめ
								if(tmp2%make_h == 0) drag_btn_idx[drag_id]+=tmp2*-1/make_h*make_r;
								else drag_btn_idx[drag_id]+=tmp2*-1/make_h*make_r-make_r;
								tmp2=tmp2%make_h-make_h;
								if(drag_btn_idx[drag_id] < 0)  drag_btn_idx[drag_id]+=drag_btn_list_all_num[drag_id];
								drag_btn_hosei_addy[drag_id]=add;
								drag_btn_hoseiy[drag_id]=tmp2%make_h;
								set_y=drag_btn_hoseiy[drag_id];
								set_flg=1;
							}
						}
					}else{
						set_flg=1;
					}
				}
			}
		}else if(drag_btn_hoseix[drag_id] != 0 || drag_btn_hoseiy[drag_id] != 0) {
			// 持っていない間の補正
			if(drag_start_x[drag_id] != -1 || drag_start_y[drag_id] != -1) {
				// A new drag broke off the slide. The remaining snap offset goes to the move_flg
				// block as tx/ty and is cleared.
				set_flg=1;
				move_flg=2;
				tx=drag_btn_hoseix[drag_id];
				ty=drag_btn_hoseiy[drag_id];
				drag_btn_hoseix[drag_id]=0;
				drag_btn_hoseiy[drag_id]=0;
				drag_btn_hosei_addx[drag_id]=0;
				drag_btn_hosei_addy[drag_id]=0;
				drag_btn_select_roll_cnt[drag_id]=0;
			}else{
				// Each call moves the snap offset by its step, and the offset is zeroed once its
				// magnitude is under 10 or reaches a full cell. For example 30 with step -10
				// becomes 20, then 10, then 0.
				if(drag_btn_hoseix[drag_id] != 0) {
					drag_btn_hoseix[drag_id]+=drag_btn_hosei_addx[drag_id];
					add=drag_btn_hoseix[drag_id];
					if(add < 0) add*=-1;
					if(add < 10 || add >= make_w) {
						drag_btn_hoseix[drag_id]=0;
						drag_btn_hosei_addx[drag_id]=0;
					}
					set_x=drag_btn_hoseix[drag_id];
					set_flg=1;
				}
				// Vertically the stop threshold is the magnitude of the step itself, so a step of
				// 3 ends the slide once the offset is under 3.
				if(drag_btn_hoseiy[drag_id] != 0) {
					drag_btn_hoseiy[drag_id]+=drag_btn_hosei_addy[drag_id];
					add=drag_btn_hoseiy[drag_id];
					if(add < 0) add*=-1;
					tmp2=drag_btn_hosei_addy[drag_id];
					if(tmp2 < 0) tmp2*=-1;
					if(add < tmp2 || add >= make_h) {
						drag_btn_hoseiy[drag_id]=0;
						drag_btn_hosei_addy[drag_id]=0;
					}
					set_y=drag_btn_hoseiy[drag_id];
					set_flg=1;
				}
			}
		}else{
			// Second half of a neighbour tap: once the scroll it caused has stopped, the tap comes
			// back as KEY_DIR_4 on the selected index.
			if(drag_btn_select_roll_cnt[drag_id] > 0) {	// 反転したらカウントクリア
				drag_btn_select_roll_cnt[drag_id]=0;
				dram_idx=drag_btn_select_idx[drag_id];
				drag_btn_stat[drag_id]=KEY_DIR_4;
				ret=KEY_DIR_4;
			}

			// Entered on no input, or on a tap off the selected index while a selection exists.
			if(ret == 0 || (ret == KEY_DIR_4 && drag_btn_select_idx[drag_id] != -1 && (drag_btn_select_idx[drag_id]-1 >= dram_idx || drag_btn_select_idx[drag_id]+1 <= dram_idx))) {
				// 疑似タッチ
				if((key & 9L) != 0 && set_x == 0 && set_y == 0) {
					if((key & 1L) != 0) {
						set_y=10;
					}else{
						set_y=-10;
					}
					break_flg=1;
				}else if(ret == KEY_DIR_4 && drag_btn_select_idx[drag_id] != -1) {
					if(drag_btn_select_idx[drag_id]-1 >= dram_idx) {
						set_y=10;
					}else if(drag_btn_select_idx[drag_id]+1 <= dram_idx) {
						set_y=-10;
					}
					break_flg=1;
					ret=0;
					drag_btn_stat[drag_id]=ret;
					drag_btn_select_roll_cnt[drag_id]=1;
				}
				// The nudge becomes an index change plus a snap offset; the horizontal half
				// repeats the rounding used when a coast stops.
				if(set_x != 0 || set_y != 0) {
					tmp2=set_x;
					tmp3=set_y;
					set_x=0;
					set_y=0;
					if(drag_btn_mode[drag_id] == 0) {		// 横
						if(tmp2 < 0) {					// 120で止まって動かない時あり
							if(drag_btn_idx[drag_id] < make_n-make_g) {	 // 次、表示位置が終端ならだめだめ
								drag_btn_idx[drag_id]+=tmp2*-1/make_w;
								if(drag_btn_idx[drag_id] > make_n-make_g) {	// 超えたらだめ
									drag_btn_idx[drag_id]=make_n-make_g;
								}else{
									if(tmp2*-1%make_w > make_w/2) {
										drag_btn_idx[drag_id]+=1;
										tmp2=make_w+tmp2%make_w;
										drag_btn_hosei_addx[drag_id]=-10;
									}else{
										drag_btn_hosei_addx[drag_id]=  10;
									}
									drag_btn_hoseix[drag_id]=tmp2%make_w;
									set_x=drag_btn_hoseix[drag_id];
									set_flg=1;
								}
							}
						}else if(tmp2 > 0) {
							if(drag_btn_idx[drag_id] > 0) {				// 前、表示位置が先頭ならだめだめ
								drag_btn_idx[drag_id]+=tmp2*-1/make_w-1;
								tmp2=tmp2%make_w-make_w;
								if(drag_btn_idx[drag_id] < 0) {					// 超えたらだめ
									drag_btn_idx[drag_id]=0;
								}else{
									if(tmp2*-1%make_w > make_w/2) {
										drag_btn_idx[drag_id]+=1;
										tmp2=make_w+tmp2%make_w;
										drag_btn_hosei_addx[drag_id]=-10;
									}else{
										drag_btn_hosei_addx[drag_id]=  10;
									}
									drag_btn_hoseix[drag_id]=tmp2%make_w;
									set_x=drag_btn_hoseix[drag_id];
									set_flg=1;
								}
							}
						}
					}else{					// 縦
						// With break_flg any nonzero nudge moves a whole row. With make_h=80 and
						// make_r=2, nudge -10 gives idx += 2 and hoseiy = 70 with step -10, which
						// slides back to 0 over 7 calls.
						if(tmp3 < 0) {					// 120で止まって動かない時あり
							drag_btn_idx[drag_id]+=tmp3*-1/make_h*make_r;
							if(tmp3*-1%make_h > make_h/2 || break_flg != 0) {
								if(tmp3%make_h != 0) drag_btn_idx[drag_id]+=make_r;
								if(drag_btn_idx[drag_id] >= drag_btn_list_all_num[drag_id]) drag_btn_idx[drag_id]-=drag_btn_list_all_num[drag_id];
								tmp3=make_h+tmp3%make_h;
								drag_btn_hosei_addy[drag_id]=-10;
							}else{
								drag_btn_hosei_addy[drag_id]=  10;
							}
							drag_btn_hoseiy[drag_id]=tmp3%make_h;
							set_y=drag_btn_hoseiy[drag_id];
							set_flg=1;
						}else if(tmp3 > 0) {
							if(tmp3%make_h == 0) drag_btn_idx[drag_id]+=tmp3*-1/make_h*make_r;
							else drag_btn_idx[drag_id]+=tmp3*-1/make_h*make_r-make_r;
							tmp3=tmp3%make_h-make_h;
							if(drag_btn_idx[drag_id] < 0)  drag_btn_idx[drag_id]+=drag_btn_list_all_num[drag_id];
							if(tmp3*-1%make_h > make_h/2 && break_flg == 0) {
								drag_btn_idx[drag_id]+=make_r;
								tmp3=make_h+tmp3%make_h;
								drag_btn_hosei_addy[drag_id]=-10;
							}else{
								drag_btn_hosei_addy[drag_id]=  10;
							}
							drag_btn_hoseiy[drag_id]=tmp3%make_h;
							set_y=drag_btn_hoseiy[drag_id];
							set_flg=1;
						}
					}
				}
			}else if(ret >= 2 && ret <= KEY_DIR_3) {		// 後
				// set_flg 2 and 3 both reach the offset block below; only 2 also moves
				// drag_start_x/y when an end limit pins the list.
				set_flg=3;
			}else if(ret == 1) {				// まんなか
				set_flg=2;
			}else if(ret == KEY_DIR_4) {
				// The only place ret2 is set: an accepted tap returns its list index.
				ret2=dram_idx;
			}
		}
		// move_flg is 1 after a coast is broken off and 2 after a slide is broken off. The saved
		// offset goes into drag_btn_idx as whole cells or rows, and the negated remainder goes to
		// drag_ctrl_start_pos_set.
		if(move_flg != 0) {							// 以下は移動とドラッグ終了の待ち時間
			tmp2=tx;
			tmp3=ty;
			set_flg=1;
			if(drag_btn_mode[drag_id] == 0) {
				drag_btn_idx[drag_id]+=tmp2*-1/make_w;
				set_x=tmp2%make_w;
                drag_ctrl_start_pos_set(drag_id, -set_x, 0);
			}else{
				drag_btn_idx[drag_id]+=tmp3*-1/make_h*make_r;
				set_y=tmp3%make_h;
                drag_ctrl_start_pos_set(drag_id, 0, -set_y);
			}
			// Wraps once in either direction, so the index stays in range as long as the shift was
			// under one full list length.
			if(drag_btn_idx[drag_id] >= drag_btn_list_all_num[drag_id]) {
				drag_btn_idx[drag_id]-=drag_btn_list_all_num[drag_id];
			}else if(drag_btn_idx[drag_id] < 0) {
				drag_btn_idx[drag_id]+=drag_btn_list_all_num[drag_id];
			}
			drag_btn_stat[drag_id]=drag_mode[drag_id];
		}
		// Horizontal: tmp becomes the whole cells in the offset and set_x the remainder. Reaching
		// make_n-make_g or 0 pins the index and zeroes the offset; for set_flg 2 the offset is
		// also added to drag_start_x/y.
		if(set_flg != 0) {
			tmp2=set_x;
			tmp3=set_y;
			if(drag_btn_mode[drag_id] == 0) {	// 横
				if(set_x < 0) {					// 120で止まって動かない時あり
					tmp=set_x*-1/make_w;
					set_x%=make_w;
					if(drag_btn_idx[drag_id]+tmp >= make_n-make_g) {	 // 次、表示位置が終端ならだめだめ
						set_x=0;
						drag_btn_idx[drag_id]=make_n-make_g;
						tmp=0;
						if(set_flg == 2) {
							drag_start_x[drag_id]=tmp2+drag_start_x[drag_id];
							drag_start_y[drag_id]=tmp3+drag_start_y[drag_id];
						}
					}
				}else if(set_x > 0) {
					tmp=set_x*-1/make_w-1;
					set_x=set_x%make_w-make_w;
					if(drag_btn_idx[drag_id]+tmp < 0) {					// 超えたらだめ
						set_x=0;
						drag_btn_idx[drag_id]=0;
						tmp=0;
						if(set_flg == 2) {
							drag_start_x[drag_id]=tmp2+drag_start_x[drag_id];
							drag_start_y[drag_id]=tmp3+drag_start_y[drag_id];
						}
					}
				}
				// Codes 10..KEY_DIR_SC_DN start a coast of -30 per call, doubled for 11. Codes
				// 2..5 start one of KEY_DIR_16, doubled for 3. addx starts from the current
				// offset.
				if(ret >= 10 && ret <= KEY_DIR_SC_DN) {
					drag_btn_spdx[drag_id]=-30;
					if(ret == 11) drag_btn_spdx[drag_id]*=2;
					drag_btn_addx[drag_id]=tmp2;
				}else if(ret >= 2 && ret <= 5) {
					drag_btn_spdx[drag_id]=KEY_DIR_16;
					if(ret == 3) drag_btn_spdx[drag_id]*=2;
					drag_btn_addx[drag_id]=tmp2;
				}
			}else{					// 縦
				// Vertical end limits apply only while coasting. add is make_n rounded up to a
				// multiple of make_r. With make_n=20, make_r=2 and make_g=5, add is 20 and forward
				// coasting stops at 20 - 3*2 = 14, using ceil(make_g/2) rows.
				if(set_y < 0) {
					tmp=set_y*-1/make_h*make_r;
					set_y%=make_h;
					add=(make_n+(make_r-1)) / make_r * make_r;
					if(drag_btn_spdx[drag_id] != 0 || drag_btn_spdy[drag_id] != 0) {
						if(drag_btn_idx[drag_id]+tmp >= add-((make_g-make_g/2)*make_r) && drag_btn_idx[drag_id] < add-((make_g-make_g/2)*make_r)-make_r) {	 // 次、表示位置が終端ならだめだめ
							set_y=0;
							drag_btn_idx[drag_id]=add-((make_g-make_g/2)*make_r);
							tmp=0;
							drag_btn_addy[drag_id]=0;
							drag_btn_spdy[drag_id]=0;
							if(set_flg == 2) {
								drag_start_x[drag_id]=tmp2+drag_start_x[drag_id];
								drag_start_y[drag_id]=tmp3+drag_start_y[drag_id];
							}
						}
					}
				}else if(set_y > 0) {
					tmp=set_y*-1/make_h*make_r-make_r;
					set_y=set_y%make_h-make_h;
					if(drag_btn_spdx[drag_id] != 0 || drag_btn_spdy[drag_id] != 0) {
						// Backward coasting stops below -(make_g/2) rows and then jumps to make_n
						// minus that amount. With make_n=20, make_g=5 and make_r=2, the bound is
						// -4 and the new index is 16.
						if(drag_btn_idx[drag_id]+tmp < (make_g/2*make_r*-1)) {					// 超えたらだめ
							set_y=0;
							drag_btn_idx[drag_id]=make_g/2*make_r*-1+make_n;
							tmp=0;
							drag_btn_addy[drag_id]=0;
							drag_btn_spdy[drag_id]=0;
							if(set_flg == 2) {
								drag_start_x[drag_id]=tmp2+drag_start_x[drag_id];
								drag_start_y[drag_id]=tmp3+drag_start_y[drag_id];
							}
						}
					}
				}
				// Codes 6..9 start a negative vertical speed of KEY_DIR_6 plus 10 per code step,
				// scaled by 65535. Codes 14..KEY_DIR_3 start the same speed positive.
				if(ret >= 6 && ret <= 9) {
					drag_btn_spdy[drag_id]=-((KEY_DIR_6+(ret-6)*10)*65535);
					drag_btn_addy[drag_id]=tmp3;
				}else if(ret >= 14 && ret <= KEY_DIR_3) {
					drag_btn_spdy[drag_id]=(KEY_DIR_6+(ret-14)*10)*65535;
					drag_btn_addy[drag_id]=tmp3;
				}
			}
		}
		// list_idx is refreshed only when no pixel offset is left: start plus selection, wrapped
		// once by make_n. For example start 18, selection 3 and 20 items give 1.
		list_start=drag_btn_idx[drag_id];
		if(set_x == 0 && set_y == 0) {
			list_idx=list_start+drag_btn_select_idx[drag_id];
			if(list_idx >= make_n) {
				list_idx=list_idx-make_n;
			}
		}
		// Kept for dram_button_draw_ctrl: the extra index step and the pixel offset to draw this
		// frame.
		drag_btn_add_idx[drag_id]=tmp;
		drag_btn_add_posx[drag_id]=set_x;
		drag_btn_add_posy[drag_id]=set_y;

		return(ret2);
	}
    

    /// <summary>
    /// ドラッグ中のボタン描画考慮
    /// </summary>
    /// <param name="drag_id">ドラッグ種別</param>
    /// <param name="x">X位置</param>
    /// <param name="y">Y位置</param>
    /// <param name="list_start">現在リストの開始位置</param>
    /// <returns>描画系変更有無</returns>
    private int dram_button_draw_ctrl(int drag_id, ref int x, ref int y, ref int list_start) {
		int		tmp;
		int		set_x,set_y,tmp3;
		int		make_n,make_r,make_g, ret=0;
        GameLib lib;

		lib = gameLibWork;
        // With no drag configured, the caller's x, y and list_start stay as they were.
        if (drag_set_flg[drag_id] == 0) return 0;
        make_n = drag_btn_list_all_num[drag_id];
        make_r = drag_btn_retu[drag_id];
        make_g = drag_btn_gyo[drag_id];

        tmp = drag_btn_idx[drag_id];		// 元は表示開始位置は０から
        tmp += drag_btn_add_idx[drag_id];
        // 表示数
        if(drag_btn_mode[drag_id] == 0) {
            tmp3=make_g;
            if(drag_btn_add_posx[drag_id] != 0 || drag_btn_add_posy[drag_id] != 0 || drag_btn_hoseix[drag_id] != 0 || drag_btn_hoseiy[drag_id] != 0 || drag_btn_spdx[drag_id] != 0 || drag_btn_spdy[drag_id] != 0) {
                tmp3++;
            }
        }else{
            tmp3=make_g*make_r;
            if(drag_btn_add_posx[drag_id] != 0 || drag_btn_add_posy[drag_id] != 0 || drag_btn_hoseix[drag_id] != 0 ||  drag_btn_hoseiy[drag_id] != 0 || drag_btn_spdx[drag_id] != 0 || drag_btn_spdy[drag_id] != 0) {
                tmp3+=make_r;
            }
        }

        set_x=set_y=0;

        // Only the offset along the scroll axis is used (x when drag_btn_mode is 0, y otherwise).
        // It is applied while the status is 1 or the list is coasting or sliding.
        if(drag_btn_stat[drag_id] == 1 || drag_btn_spdx[drag_id] != 0 || drag_btn_spdy[drag_id] != 0 || drag_btn_hoseix[drag_id] != 0 || drag_btn_hoseiy[drag_id] != 0) {
            if(drag_btn_mode[drag_id] == 0) {
                set_x=drag_btn_add_posx[drag_id];
            }else{
                set_y=drag_btn_add_posy[drag_id];
            }
            ret=1;
        }
        // With a change, the drawing origin moves and list_start includes the pending step
        // drag_btn_add_idx. Otherwise list_start is the plain index and 0 is returned.
        if(ret != 0 || drag_btn_stat[drag_id] == 1) {
            x=x+set_x;			// 加算値が負の数の時があるので左シフトは駄目
            y=y+set_y;			// 加算値が負の数の時があるので左シフトは駄目
            list_start=drag_btn_idx[drag_id]+drag_btn_add_idx[drag_id];
            return(1);
        }
        list_start=drag_btn_idx[drag_id];
        return(ret);
    }


    /// <summary>
    /// タッチパネルのフリック検出
    /// </summary>
    /// <param name="key_idx">管理番号</param>
    /// <param name="x">x初期値</param>
    /// <param name="y">y初期値</param>
    /// <param name="wh">横サイズ</param>
    /// <param name="ht">縦サイズ</param>
    /// <param name="st_x">x修正値</param>
    /// <param name="st_y">y修正値</param>
    /// <param name="st_wh">横修正サイズ</param>
    /// <param name="st_ht">縦修正サイズ</param>
    /// <returns>フリック方向</returns>
    public int flick_chk(int key_idx, int x, int y, int wh, int ht, int st_x, int st_y, int st_wh, int st_ht) {
        // flick_start_x/y have 4 slots, so key_idx minus KEY_DIR_ANA_ALL must be 0..3.
        int chk_num = key_idx - KEY_DIR_ANA_ALL;
		int		sx,sy,sx2,sy2;
		int		ret = -1;

        // flick_end_flg is set only on the call that evaluates a release.
        flick_end_flg = 0;

        // While gameLibWork.joy has any DEF_KEY_MOVE bit set, the flick is cancelled and -1 is
        // returned.
        if((gameLibWork.joy & DEF_KEY_MOVE) != 0) {
            flick_start_x[chk_num] = -1;
            flick_start_y[chk_num] = -1;
            flick_time[chk_num] = 0;
            return (-1);
        }

        // While touching, the start is recorded on the first frame inside the rectangle (exclusive
        // bounds, after subtracting screen_ofx/ofy). flick_time stays 1 while inside and counts up
        // to 10 while outside.
        if(touch_pos_x[0] != -1) {
            sx = touch_pos_x[0];
            sy = touch_pos_y[0];
            if(sx - screen_ofx > st_x && sx - screen_ofx < st_x + st_wh && sy - screen_ofy > st_y && sy - screen_ofy < st_y + st_ht) {
                if(flick_time[chk_num] == 0) {
                    flick_start_x[chk_num] = sx;
                    flick_start_y[chk_num] = sy;
                }
                flick_time[chk_num] = 1;
            }else{
                if(flick_time[chk_num] < 10) flick_time[chk_num]++;
            }
        }else{
            // A release counts as a flick only if a start was recorded, flick_time is under 10,
            // and either axis moved more than KEY_DIR_6. Horizontal wins ties: 0 when the last x
            // is greater than the start x, else 2. Vertical: 3 when the last y is greater, else 1.
            // For example start (100,100) and last (40,110) give 2, given KEY_DIR_6 below 60.
            if(flick_start_x[chk_num] >= 0 && flick_time[chk_num] < 10 && last_touch_pos_x[0] != -1) {
                sx2 = flick_start_x[chk_num] - last_touch_pos_x[0];
                if(sx2 < 0) sx2 *= -1;
                sy2 = flick_start_y[chk_num] - last_touch_pos_y[0];
                if(sy2 < 0) sy2 *= -1;
                if(sx2 > KEY_DIR_6 || sy2 > KEY_DIR_6) {
                    if(sx2 >= sy2) {
                        ret = 2;
                        if(flick_start_x[chk_num] - last_touch_pos_x[0] < 0) ret = 0;
                    }else{
                        ret = 1;
                        if(flick_start_y[chk_num] - last_touch_pos_y[0] < 0) ret = 3;
                    }
                }
                flick_end_flg=1;
            }
            // The start and the timer are reset on every release, flick or not.
            flick_start_x[chk_num] = -1;
            flick_start_y[chk_num] = -1;
            flick_time[chk_num] = 0;
        }
        return ret;
    }


    /// <summary>
    /// シーン遷移時のキー情報リセット処理
    /// </summary>
    private void key_buf_clear(){
        int i,j;

        shared_data.analog_key_dir_flg = 0;
        shared_data.analog_key_dir_flg_old = 0;
        shared_data.analog_key_dir_idx_old = 0;

        sys_key_old_cnt = 0;
        sys_key_old_cnt_w = 0;

        touch_ctrl_init();

        // The on buffers become 0 and the off buffers -1.
        sys_on_key_buff[0] = 0;
        sys_off_key_buff[0] = -1;
        sys_on_key_buff[1] = 0;
        sys_off_key_buff[1] = -1;

        last_sys_key_buff[0] = 0;
        last_sys_key_buff[1] = 0;
        up_sys_key_buff[0] = 0;
        up_sys_key_buff[1] = 0;
        sys_key_buff_idx = 0;

        // Only columns 0..7 and KEY_DIR_SC_UP of sys_button_key are reset here; the other columns
        // keep their values.
        for( i=0; i<KEY_ALL_WORK_IDX; i++ ) {
            for( j=0; j<8; j++ ) {
                sys_button_key[i,j] = -1;
            }
            sys_key_ana[i,0] = sys_key_ana[i,1] = 0;
            for( j=0; j<3; j++ ) {
                sys_button_set_move[i,j,0] = sys_button_set_move[i,j,1] = -1;
            }
            sys_key_proc[i] = 0;
            sys_key_draw_proc[i] = 0;
            sys_button_set_idx[i] = -1;

            sys_button_key[i,KEY_DIR_SC_UP] = -1;
        }
		for( i=0; i<3; i++ ) {
			old_mv_x[i]=old_mv_y[i]=-1;
			old_mv_x2[i]=old_mv_y2[i]=-1;
		}
        return;
    }

    /// <summary>
    /// ダブルタップ用初期化
    /// </summary>
    /// <param name="mode">mode 0:OFF 1:ON</param>
    private void double_touch_init(bool mode) {
        // When mode is false, double_touch_chk returns false and double_touch_ctrl does nothing.
        double_touch_chk_flg = mode;
        for(int i = 0; i < 3; i++) {
            double_touch_chk_time[i] = 0;
            double_touch_stat[i] = 0;
        }
    }
    /// <summary>
    /// ダブルタップチェック
    /// </summary>
    /// <param name="tid">タッチ番号</param>
    /// <returns>ある番号の時は、ダブルタップがあったら結果を返す、万一の時は一つでもダブルタップがあったらそいつを返す</returns>
    bool double_touch_chk(int tid) {
        bool ret = false;
        if(double_touch_chk_flg == true) {
            // tid 0..2 checks that finger; any other value checks whether any finger has a double
            // tap.
            if(tid >= 0 && tid < 3) {
                if(double_touch_stat[tid] == 2) {
                    ret = true;
                }
            }else{
                for(int i = 0; i < 3; i++) {
                    if(double_touch_stat[i] == 2) { ret = true; break; }
                }
            }
        }
        return ret;
    }
    /// <summary>
    /// State 2 from the last call is reset to 0 first, so double_touch_chk sees a double tap only
    /// until the next call.
    /// </summary>
    void double_touch_ctrl() {
        int i;

        if(double_touch_chk_flg == true) {
            for(i = 0; i < 3; i++) {
                if(double_touch_stat[i] == 2) { double_touch_stat[i] = 0; }
            }

            int key_num, check_num;
            key_num = check_num = Input.touchCount;
            // With no touches, a JoystickButton0 press counts as a Began touch of finger 0.
            if(key_num == 0) {
                if(Input.GetKeyDown(KeyCode.JoystickButton0) == true) {
                    check_num = 1;
                }
            }
            for(i = 0; i < check_num; i++) {
                Touch wTch;
                int fingerId;
                bool phase_chk;
                if(key_num == 0) {
                    fingerId = 0;
                    phase_chk = true;
                }else{
                    wTch = Input.GetTouch(i);
                    fingerId = wTch.fingerId;
                    phase_chk = (wTch.phase == TouchPhase.Began);
                }
                // Finger ids 3 and up are ignored. A second Began within 0.3 s of real time sets
                // state 2. After the window has passed, the next touch seen, in any phase, starts
                // a new window as a first tap.
                if(fingerId < 3) {
                    if(double_touch_stat[fingerId] == 1) {
                        if(Time.realtimeSinceStartup - double_touch_chk_time[fingerId] < 0.3f) {
                            if(phase_chk == true) {
                                double_touch_stat[fingerId] = 2;
                                double_touch_chk_time[fingerId] = 0;
                            }
                        }else{
                            double_touch_stat[fingerId] = 1;
                            double_touch_chk_time[fingerId] = Time.realtimeSinceStartup;
                        }
                    }else if(phase_chk == true) {
                        double_touch_stat[fingerId] = 1;
                        double_touch_chk_time[fingerId] = Time.realtimeSinceStartup;
                    }
                }
            }
        }
        return;
    }

    /* ダイアログキー処理ワーク初期化・開放 */
    private void dim_key_work_init() {
        // check_dim_csr_idx needs these rows, so this must run first.
        for (int i = 0; i < 10; i++) {
            check_key_dim_tbl[i] = new int[10];
        }
    }
    private void dim_key_work_free() {
        for (int i = 0; i < 10; i++) {
            check_key_dim_tbl[i] = null;
        }
        return;
    }

    /* ダイアログキー処理リセット */
    private void dim_key_reset() {
        sys_key_flg = sys_key_wait = 0;
        sys_menu_csr_add_x = sys_menu_csr_add_y = 0;
        sys_menu_csr_add_x_old = sys_menu_csr_add_y_old = 0;
        return;
    }


    /* ダイアログ ボタン処理初期化 */
	private void check_dim_key_init() {
		check_key_dim_sx = check_key_dim_sy = 0;
		check_key_dim_min_x = check_key_dim_min_y = 9999;
		check_key_dim_min_idx = -1;
		sys_menu_csr_select = 0;
		sys_menu_csr_add_x=sys_menu_csr_add_y=0;
		sys_menu_csr_add_x_old=sys_menu_csr_add_y_old=0;
		check_dim_key_csr_init();
		dim_key_flg = 0;
		icade_btn_num = icade_btn_num_trg = -1;
		icade_cur_snd_ok = 1;
		icade_cur_loop_typ = 0;
		menu_ok_wait = 0;
		return;
	}

    /* ダイアログ カーソル位置初期化 */
    private void check_dim_key_csr_init() {
        check_dim_key_csr_x = check_dim_key_csr_y = 0;
        check_dim_key_csr_num = -1;
        check_dim_key_csr_num_chg_wait = 0;
        return;
    }


    /* ダイアログ カーソル位置指定 */
    private void check_dem_key_csr_pos_set(int num, int wait) {
        // The cursor number and its wait are stored together; check_dim_key_csr_init sets them
        // back to -1 and 0.
        check_dim_key_csr_num = num;
        check_dim_key_csr_num_chg_wait = wait;
        return;
    }


    /* ダイアログ カーソル経由ボタンインデックス */
    private int check_dim_csr_idx() {
        int num;
        // Two lookups: the grid cell at cursor (x, y) names a row of sys_button_key, and that
        // row's KEY_DIR_SC_UP column is returned. Both coordinates must be 0..9. A cell never set
        // holds 0, and after key_buf_clear that column holds -1 in every row.
        num = check_key_dim_tbl[check_dim_key_csr_x][check_dim_key_csr_y];
        num = (int)sys_button_key[num, KEY_DIR_SC_UP];
        return num;
    }
}

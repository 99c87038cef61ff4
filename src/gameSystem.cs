/*
 * Declares part of the partial class gameSystem: input constants plus a large block of
 * per-instance and static state. Keys are modelled as bit positions (KEY_DIR_*) paired with 64-bit
 * masks (_KEY_DIR_*). Several pressed keys can therefore share one long and be tested with a
 * bitwise AND, and many key fields are typed long to match that width. Static fields hold one
 * value shared by every gameSystem instance; all other fields belong to each instance. No methods
 * are declared here.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


//*************************************
//
//			ゲーム　基本処理部
//
//*************************************

// gameSystem
public partial class gameSystem{
	/// <summary>
	/// KEY_ON_PROC* and KEY_DRAW_PROC* are small selector codes, not bit positions.
	/// KEY_ON_PROC_MENU and KEY_DRAW_PROC are both 1, and KEY_ON_PROC and KEY_DRAW_PROC2 are both
	/// 2, so a value must only be compared with constants from its own group.
	/// </summary>
	public const int KEY_ON_PROC_MENU = 1;
	public const int KEY_ON_PROC = 2;
	public const int KEY_ON_PROC_ANA = 3;
	public const int KEY_DRAW_PROC = 1;
	public const int KEY_DRAW_PROC2 = 2;

	/// <summary>
	/// Bit positions inside a 64-bit key word; each has a matching mask below whose name adds a
	/// leading underscore. The numbered keys shown sit at 14 plus their number: KEY_DIR_0 is 14,
	/// KEY_DIR_15 is 29 and KEY_DIR_31 is 45.
	/// </summary>
	public const int KEY_DIR_UP = 0;
	public const int KEY_DIR_UP_R = 1;
	public const int KEY_DIR_UP_L = 2;
	public const int KEY_DIR_DOWN = 3;
	public const int KEY_DIR_DOWN_R = 4;
	public const int KEY_DIR_DOWN_L = 5;
	public const int KEY_DIR_RIGHT = 6;
	public const int KEY_DIR_LEFT = 7;
	public const int KEY_DIR_SOFT1 = 8;
	public const int KEY_DIR_SOFT2 = 9;
	public const int KEY_DIR_SELECT = 10;
	public const int KEY_DIR_CANCEL = 11;
	public const int KEY_DIR_0 = 14;
	public const int KEY_DIR_15 = 29;
	public const int KEY_DIR_21 = 35;
	public const int KEY_DIR_24 = 38;
	public const int KEY_DIR_27 = 41;
	public const int KEY_DIR_28 = 42;
	public const int KEY_DIR_29 = 43;
	public const int KEY_DIR_30 = 44;
	public const int KEY_DIR_31 = 45;
	/// <summary>
	/// MENU (46), ASTER (47), SHARP (48) and MOVE (49) lie above bit 31, so their masks must be
	/// built from 1L rather than an int literal.
	/// </summary>
	public const int KEY_DIR_MENU = 46;
	public const int KEY_DIR_ASTER = 47;
	public const int KEY_DIR_SHARP = 48;
	public const int KEY_DIR_MOVE = 49;
	public const int KEY_DIR_ANA_ALL3 = 52;
	/// <summary>
	/// Position 54 is the highest shown. A positive long mask can use bits 0 to 62, so there is
	/// still room above it.
	/// </summary>
	public const int KEY_SENSOR_INIT = 54;

	/// <summary>
	/// Indices 0 to 3 of the analog keys. ANA_KEY_MAX, 4, is their count and serves as an array
	/// length or an exclusive loop bound.
	/// </summary>
	public const byte ANA_KEY_1 = 0;
	public const byte ANA_KEY_2 = 1;
	public const byte ANA_KEY_3 = 2;
	public const byte ANA_KEY_4 = 3;
	public const byte ANA_KEY_MAX = 4;

	/// <summary>
	/// Each mask is 1 shifted left by its position. UP through LEFT give 1, 2, 4, 8, 16, 32, 64 and
	/// 128. For an int left operand C# uses only the low five bits of the shift count. Any position
	/// of 31 or more must therefore shift 1L, as _KEY_DIR_MOVE does: 1L &lt;&lt; 49.
	/// </summary>
	public const long _KEY_DIR_UP = 1 << KEY_DIR_UP;
	public const long _KEY_DIR_UP_R = 1 << KEY_DIR_UP_R;
	public const long _KEY_DIR_UP_L = 1 << KEY_DIR_UP_L;
	public const long _KEY_DIR_DOWN = 1 << KEY_DIR_DOWN;
	public const long _KEY_DIR_DOWN_R = 1 << KEY_DIR_DOWN_R;
	public const long _KEY_DIR_DOWN_L = 1 << KEY_DIR_DOWN_L;
	public const long _KEY_DIR_RIGHT = 1 << KEY_DIR_RIGHT;
	public const long _KEY_DIR_LEFT = 1 << KEY_DIR_LEFT;
	public const long _KEY_DIR_SELECT = 1 << KEY_DIR_SELECT;
	public const long _KEY_DIR_CANCEL = 1 << KEY_DIR_CANCEL;
	public const long _KEY_DIR_MOVE = 1L << KEY_DIR_MOVE;

	/// <summary>
	/// SOFT1 is 1 &lt;&lt; 8 = 256 and SOFT2 is 1 &lt;&lt; 9 = 512.
	/// </summary>
	public const long _KEY_DIR_SOFT1 = 1 << KEY_DIR_SOFT1;
	public const long _KEY_DIR_SOFT2 = 1 << KEY_DIR_SOFT2;

	/// <summary>
	/// _KEY_DIR_0 is 1 &lt;&lt; 14 = 16384 and _KEY_DIR_15 is 1 &lt;&lt; 29 = 536870912, both still
	/// within int range. An int 1 &lt;&lt; 31 would become int.MinValue and widen to a negative
	/// long. From _KEY_DIR_17 on, the 1L form keeps each mask a single positive bit.
	/// </summary>
	public const long _KEY_DIR_0 = 1 << KEY_DIR_0;
	public const long _KEY_DIR_1 = 1 << KEY_DIR_1;
	public const long _KEY_DIR_2 = 1 << KEY_DIR_2;
	public const long _KEY_DIR_3 = 1 << KEY_DIR_3;
	public const long _KEY_DIR_4 = 1 << KEY_DIR_4;
	public const long _KEY_DIR_5 = 1 << KEY_DIR_5;
	public const long _KEY_DIR_6 = 1 << KEY_DIR_6;
	public const long _KEY_DIR_7 = 1 << KEY_DIR_7;
	public const long _KEY_DIR_8 = 1 << KEY_DIR_8;
	public const long _KEY_DIR_9 = 1 << KEY_DIR_9;
	public const long _KEY_DIR_10 = 1 << KEY_DIR_10;
	public const long _KEY_DIR_11 = 1 << KEY_DIR_11;
	public const long _KEY_DIR_12 = 1 << KEY_DIR_12;
	public const long _KEY_DIR_13 = 1 << KEY_DIR_13;
	public const long _KEY_DIR_14 = 1 << KEY_DIR_14;
	public const long _KEY_DIR_15 = 1 << KEY_DIR_15;
	public const long _KEY_DIR_16 = 1 << KEY_DIR_16;
	public const long _KEY_DIR_17 = 1L << KEY_DIR_17;
	public const long _KEY_DIR_18 = 1L << KEY_DIR_18;
	public const long _KEY_DIR_19 = 1L << KEY_DIR_19;
	public const long _KEY_DIR_20 = 1L << KEY_DIR_20;
	public const long _KEY_DIR_21 = 1L << KEY_DIR_21;
	public const long _KEY_DIR_22 = 1L << KEY_DIR_22;
	public const long _KEY_DIR_23 = 1L << KEY_DIR_23;
	public const long _KEY_DIR_24 = 1L << KEY_DIR_24;
	public const long _KEY_DIR_25 = 1L << KEY_DIR_25;
	public const long _KEY_DIR_26 = 1L << KEY_DIR_26;
	public const long _KEY_DIR_27 = 1L << KEY_DIR_27;
	public const long _KEY_DIR_28 = 1L << KEY_DIR_28;
	public const long _KEY_DIR_29 = 1L << KEY_DIR_29;
	public const long _KEY_DIR_30 = 1L << KEY_DIR_30;
	public const long _KEY_DIR_31 = 1L << KEY_DIR_31;
	public const long _KEY_DIR_SC_UP = 1 << KEY_DIR_SC_UP;
	public const long _KEY_DIR_SC_DN = 1 << KEY_DIR_SC_DN;
	public const long _KEY_DIR_MENU = 1L << KEY_DIR_MENU;
	/// <summary>
	/// A combined int mask, not a single bit: UP_L, DOWN and DOWN_L give 4 | 8 | 32 = 44. That
	/// value equals the position KEY_DIR_30, which the next line turns into the single-bit mask 1L
	/// &lt;&lt; 44.
	/// </summary>
	public const long KEY_DIR_ITEM = (1 << KEY_DIR_UP_L) | (1 << KEY_DIR_DOWN) | (1 << KEY_DIR_DOWN_L);
	public const long _KEY_DIR_ITEM = 1L << KEY_DIR_30;
	/// <summary>
	/// ORs the twelve number-key masks from 0 to 11. A test such as (keys &amp; _KEY_DIR_NUM) != 0
	/// is true when any one of them is set.
	/// </summary>
	public const long _KEY_DIR_NUM = _KEY_DIR_0 | _KEY_DIR_1 | _KEY_DIR_2 | _KEY_DIR_3 | _KEY_DIR_4 | _KEY_DIR_5 | _KEY_DIR_6 | _KEY_DIR_7 | _KEY_DIR_8 | _KEY_DIR_9 | _KEY_DIR_10 | _KEY_DIR_11;
	public const long _KEY_DIR_ASTER = 1L << KEY_DIR_ASTER;
	public const long _KEY_DIR_SHARP = 1L << KEY_DIR_SHARP;

	/// <summary>
	/// Single-bit masks for the ANA_ALL positions. They are built with 1L; ANA_ALL3 is 1L &lt;&lt;
	/// 52.
	/// </summary>
	public const long _KEY_DIR_ANA_ALL = 1L << KEY_DIR_ANA_ALL;
	public const long _KEY_DIR_ANA_ALL2 = 1L << KEY_DIR_ANA_ALL2;
	public const long _KEY_DIR_ANA_ALL3 = 1L << KEY_DIR_ANA_ALL3;
	public const long _KEY_DIR_ANA_ALL4 = 1L << KEY_DIR_ANA_ALL4;
	public const long _KEY_SENSOR_INIT = 1L << KEY_SENSOR_INIT;

	/// <summary>
	/// Bare bit positions typed long, each with a mask from an int literal shift. _KEY_MODE_CHG is
	/// 1 &lt;&lt; 27 = 134217728, _KEY_MANUVA is 1 &lt;&lt; 25 = 33554432 and _KEY_LADDER is 1
	/// &lt;&lt; 24 = 16777216, all below bit 31, so int shifts are enough.
	/// </summary>
	public const long KEY_MODE_CHG = 27;
	public const long _KEY_MODE_CHG = 1 << 27;
	public const long KEY_MANUVA = 25;
	public const long _KEY_MANUVA = 1 << 25;
	public const long KEY_LADDER = 24;
	public const long _KEY_LADDER = 1 << 24;

	/// <summary>
	/// DEF_KEY_UP, DOWN, RIGHT and LEFT equal the matching _KEY_DIR masks. DEF_KEY_MOVE ORs only
	/// the four straight directions, 1 | 8 | 64 | 128 = 201, and leaves the diagonal bits out.
	/// </summary>
	public const long DEF_KEY_UP = 1 << KEY_DIR_UP;
	public const long DEF_KEY_DOWN = 1 << KEY_DIR_DOWN;
	public const long DEF_KEY_RIGHT = 1 << KEY_DIR_RIGHT;
	public const long DEF_KEY_LEFT = 1 << KEY_DIR_LEFT;
	public const long DEF_KEY_MOVE = (1 << KEY_DIR_UP) | (1 << KEY_DIR_DOWN) | (1 << KEY_DIR_RIGHT) | (1 << KEY_DIR_LEFT);
	/// <summary>
	/// KEY_WAZA is 9, the same position as KEY_DIR_SOFT2. _KEY_WAZA is therefore 512, the same bit
	/// as _KEY_DIR_SOFT2.
	/// </summary>
	public const long KEY_WAZA = 9;
	public const long _KEY_WAZA = 1 << KEY_DIR_SOFT2;
	/// <summary>
	/// Position 26 gives a pause mask of 1 &lt;&lt; 26 = 67108864.
	/// </summary>
	public const long KEY_PAUSE = 26;
	public const long _KEY_PAUSE = 1 << 26;

	// *************************キー　共通ワーク
	public const int _SYS_KEY_BUTTON_ON = 1;				// キー専用
	/// <summary>
	/// The button-state codes 1 to 4 fit in the low byte.
	/// </summary>
	public const int _SYS_KEY_BUTTON_OFF = 2;				// キー専用
	public const int _SYS_KEY_BUTTON_MOVE = 3;
	public const int _SYS_KEY_BUTTON_MOVE_END = 4;
	/// <summary>
	/// Shifting _SYS_KEY_BUTTON_MOVE left by 8 gives 3 &lt;&lt; 8 = 768. This moves the code into
	/// the second byte, so it cannot equal any of the plain codes 1 to 4.
	/// </summary>
	public const int SYS_KEY_BUTTON_MOVE = (_SYS_KEY_BUTTON_MOVE<<8);

	/// <summary>
	/// Negative, so it cannot collide with any of the positive button codes above.
	/// </summary>
	public const int SYS_KEY_BUTTON_RELEASE = -1;



	// ******************************************

	public const float PI = 3.141592f;
	/// <summary>
	/// An unprefixed pair plus BAD, NOR and MAX pairs of X/Y values. X matches NOR at 11, while Y
	/// differs: 9 here against 10 for NOR.
	/// </summary>
	public const int MIN_DEG_AREAX = 11;
	public const int MIN_DEG_AREAY = 9;
	public const int BAD_MIN_DEG_AREAX = 14;
	public const int BAD_MIN_DEG_AREAY = 14;
	public const int NOR_MIN_DEG_AREAX = 11;
	public const int NOR_MIN_DEG_AREAY = 10;
	public const int MAX_MIN_DEG_AREAX = 8;
	public const int MAX_MIN_DEG_AREAY = 5;

	// ******************************************
	int    				selNumMemEula;
	int					tbox_all_box_cnt;
	int    				trppy_data_ana_ach_hidx;
	int    				trppy_data_ana_ach_fidx;
	int    				trppy_data_ana_ach_fmem;
	int					msg_skip_wait;
	int					msg_show_flg;
	int 				msg_bust_clr_flg;
	public int 			sys_msg_key_wait_req;
	bool				isDisableMessageSound;
	bool				isGetItemTbox;

	// ******************************************

	int scr_break_flg;
	int gatya_item_draw_cnt;
	int gatya_item_page;
	Gatya.Object GatyaObject;
	bool ticket_zero;
	bool kakin_point_henkou;
	// ******************************************

	int cntPlayMoveStop;
	// ******************************************

	long game_synch_timer;
	long game_synch_timer_old;
	// ******************************************
	int already_bought;
	int buy_after_sd_load;
	int draw_gage_timer;
	int quick_load_enable;
	int old_select_out_flg;
	int spc_day_put_flg;
	int player_old_mov;
	int move_time_cnter;
	int move_time_cnter_w;
	int ply_move_size;
	int fairy_last_jump_flg;
	int route_move;
	int debug_masu_on;
	int debug_hit_on;
	bool menu_paint_back;
	int gchr_move_flg;
	int game_center_init_flg;
	int game_center_init_cnt;
	int all_trophy_cnt;
	int loop_trophy;
	int idx_trophy;
	int warp_chk_flg;
	int	col_string_end_flg;
	int mini_map_posi_w;
	int mini_map_timer;
	int player_move_flg;
	int mini_map_put_flg;
	int cock_half_wait;
	int cock_draw_alpha;
	int map_name_pos_y;
	int not_crack;
	int all_death_cnt;
	long game_global_time;

	int old_scr_add_x;
	int old_scr_add_y;
	int old_scr_chk_flg;
	int clear_info;
	int game_center_access;
	int game_center_access_mode;

	int trophu_set_time;
	int trophy_set_ptn;
	int code_trophy_num;
	/// <summary>
	/// Has exactly two elements, so only indices 0 and 1 are valid.
	/// </summary>
	int[] game_center_alert = new int[2];
	int cock_draw_flg;
	int old_boss_war;
	int OptMaxWork;

	int spc_key_st;
	int spc_key_ed;
	int mag_trg_cnt;
	int mag_trg_flg;

	/// <summary>
	/// Allocates 1024 * 512 = 524288 sbytes for each instance when it is constructed. Elements
	/// range from -128 to 127, so byte data above 127 needs an explicit cast to be stored here.
	/// </summary>
	public sbyte[] file_cash_buff = new sbyte[1024 * 512];

	// ******************************************
	int 				eula_wait;
	int 				keyButtonEula;
	int					indexAutoSaveKakinShop;
	int					memoPhaseKakinShop;
	bool				isDrawButtonKakinPointShop;

	bool				isKoukokuClear;

	bool				isCheckKakinPoint;
	int					memoKakinPoint;
	bool				actWaitGoKakinPointThread;
	int					retPhaGoKakinPointThread;

	string 				codeNotifySaveNow;
	float				timerNotifySaveNow;

	int					idxSaveCharHyo;							// -1 / 未欄干 

	string				codeThanksDialog;
	float				timerThanksDialog;
	int					phaThanksDialog;

	int  				updateBustupPosion;
	int 				firstBustupPosion;
	int 				defBustupPosion;

	int					itemNumTbxTblMax;

	int 				messageGameWaitParaCnt;				// 1/60秒でカウントアップ
	bool				actMessageGameWait;					// true / アクティブ
	bool				isHideWindowMessageGameWait; 		// true / 見えなくする

	// ******************************************

	/// <summary>DPADのコントロールをスクリプトからロック/解除を制御するフラグ(true / 無効)</summary>
	bool 				isJoyLock;												// [N]6800:: Nキーロック
	// ******************************************

	private long		memJoy;	// ジョイボタン情報保持
	/// <summary>
	/// memJoy, memJoyTrg and memJoyCnt are long, wide enough to hold the masks above up to bit 54.
	/// </summary>
	private long		memJoyTrg;	// ジョイボタン情報保持
	private long		memJoyCnt;	// ジョイボタン情報保持

	public int		efe_cam_idx;
	public int		efe_cam_time;
	public bool		efe_cam_idx_off_flg;
	bool	network_act;
	string	web_view_url;

	int		web_view_ml;
	int		web_view_mt;
	int		web_view_mr;
	int		web_view_md;
	int		web_view_ctrl_pha;
	int		web_view_window_x;
	int		web_view_window_y;
	int		web_view_window_w;
	int		web_view_window_h;

	int		game_center_chk_timer;
	int		gc_authenticateLocalPlayer_result;
	int		gc_signin_chk_flg;

	int notify_req_cnt;
	int notify_req_idx;
	int notify_pha;
	int notify_draw_idx;
	int notify_x;
	int notify_y;
	int notify_w;
	int notify_h;
	int notify_th;
	int notify_mh;
	int notify_dy;
	int notify_spd;
	int notify_wait;
	int norify_pause;
	int n_icon_x;
	int n_icon_y;
	int n_icon_w;
	int n_icon_h;
	bool notify_pause;

	string notify_draw_tit;
	string notify_draw_mes;

	int gms_sign_in_btn_ctrl_wait;
	int gms_sign_in_btn_ctrl_draw;
	int gms_sign_in_btn_ctrl_mode;
	
	/// <summary>
	/// ジェスチャー区別用タイマー
	/// </summary>
	public static long touch_time;

	/// <summary>
	/// タッチが離された瞬間のキーを次フレーム中は維持する
	/// </summary>
	public static long end_off_key;

	/// <summary>
	/// 傾きセンサーが起動してるフラグ
	/// </summary>
	public static int katamuki_sensor_in_flg;

	/// <summary>
	/// 1=上下左右 2=左右ボタン 3=ねじまわし
	/// </summary>
	public static int sys_touch_swap;
	/// <summary>
	/// Static, like the fields that follow it, so one value is shared by every gameSystem instance
	/// and can be read without an instance.
	/// </summary>
	public static int sys_touch_now_idx;
	public static int key_reset_buff_idx;
	public static int touch_sensor_flg;

	// 端末の戻るボタン(デバイスキーのキャンセル)
	public static long backKeyTrg;						// trg command key
	public static long backKeyChk;						// chk command key
	public static long menuKeyTrg;						// trg command key
	public static long menuKeyChk;						// chk command key
	public static long menuKeyChkW;						// chk command key
	public static long menuKeyChkOld;					// chk command key
	public static byte backKeyOnFlg;					// 端末のコマンドキー
	public static byte backKeyPadFlg;					// 端末のコマンドキー未認証フラグ

	public static int sys_key_spd_x;
	public static int sys_key_spd_y;
	public static int SysScreenSizeX;
	public static int SysScreenSizeY;

	public static long sys_key_buff_idx;

	public static int sys_key_req_wait;
	public static int sensor_data_in;
	public static long in_key_work;
	public static long out_key_work;

	/// <summary>
	/// volatile makes each read see the latest value written by another thread without a lock. It
	/// does not make a read-modify-write such as ++ atomic.
	/// </summary>
	public static volatile int last_mv_x;
	public static volatile int last_mv_y;
	public static volatile int last_mv_timer;
	
	public int draw_pos_bai_flg;
	public int draw_cut_bai_flg;
	public int otoiawase_wait;
	public int news_flg;
	public int xplay_flg;
	public int xplay_chk_cnt;
	public int kakin_cancel_flg;
	public int kakin_req_flg;
	public int kakin_ans_flg;

	public string ver_str;
	public string ver_str2;

	public int touch_screen_width;
	public int touch_screen_height;
	public int touch_offwidth;
	public int touch_offheight;

	/// <summary>
	/// Also volatile, with the same limit: a single read or write is seen across threads, but
	/// compound updates are not atomic.
	/// </summary>
	public volatile int key_ctrl_move_flg;
	public volatile int key_ctrl_move_flg_ev;

	public int sys_width;
	public int sys_height;
	public float canvas_scale;
	public float canvas_rotate;
	public int not_render_flg;


	private long game_q_save_flg;
	private long game_q_save_data;

	// 広告位置保存
	// フルスクリーン広告関係処理
	public short ios_flg;
	public short kakin_req_wait;

	// バナー広告関係処理
	private int ad_promo_ena;
	private int ad_flg;

	// 起動からのタイマー
	private long game_promo_timer;
	private int ad_game_timer;
	private int ad_game_timer_return;
	private int ad_promo_off_wait;
	private int ad_proc_stop_timer;

	private short flick_end_flg;

	private int menu_pha;
	private int menu_cnt;
	private int pinch_flg;
	private float pinch_dist;
	private float pinch_old_dist;
	private int menu_start_wait;
	private int menu_func_exec_idx;
	private int delegate_idx;
	private int menu_ret_snd_cancel_flg;
	private int menu_ret_cancel_flg;
	private int menu_ret_req_flg;
	/// <summary>
	/// An sbyte, holding -128 to 127; the coroutine fields below share that range.
	/// </summary>
	private sbyte	chr_draw_scale_half_flg;
	public sbyte		coroutine_pha;
	public sbyte		coroutine_make_flg;
	public sbyte		coroutine_make_flg_req;
	private int disp_size_ofs;
	private int zoom_tx;
	private int zoom_ty;
	private bool double_touch_chk_flg;

	// *************************************
	// ワーク
	// *************************************
	// ダウンロードワーク
	public string pack_name;
	private string sdcard_path;
	private string mem_path;
	private string dl_fname;
	/// <summary>
	/// Typed short, so it cannot exceed 32767. The short download counters and progress fields
	/// below have the same limit.
	/// </summary>
	private short dl_all_size;
	private byte storage_mode;
	private short data_download_idx;
	private short data_download_max;
	private short data_download_retry_cnt;
	private short data_download_end_flg;
	private short data_download_progress;
	private short data_download_progress_add;
	private short data_download_progress_time_out;
	/// <summary>
	/// Unlike the short progress fields, this one is a float and can keep fractional progress.
	/// </summary>
	private float data_download_progress_keep;
	private short data_download_hash_chk_flg;

	private byte		back_enable_flg;

	private float		movie_loop_cnt;
	private byte		back_draw_cnt;
	public int			map_img_set_flg;
	public byte			map_img_set_cnt;
	private string		model_name;
	private sbyte		menu_stat_img_set_flg;
	private int			page_window_touch_id;
	private int			page_window_touch_idx;
	private int			twitter_button_flg;
	private int			twitter_req_mode;
	private int			twitter_req_stat;
	private int			twitter_req_time;
	private int			twitter_sel_idx;
	private int			reward_button_flg;
	private int			reward_req_stat;
	private int			reward_req_time;
	private int			reward_sel_idx;
	private int			daily_bonus_flg;
	private bool		reward_daily_bonus_err;
	public bool			utc_time_err;
	public bool			utc_time_err_msg_flg;
	public bool			server_utc_time_err_flg;
	/// <summary>
	/// Until assigned it holds DateTime.MinValue, the DateTime default.
	/// </summary>
	private DateTime	now_server_time;
	/// <summary>
	/// Jagged arrays: each of the three levels is allocated separately, and the field is null until
	/// assigned.
	/// </summary>
	private short[][][] nuru_chk_tbl;
	private short[][][] eve_field_map_tbl;
	private int			map_item_max_tbl_cnt;
	private float pofs;
	public bool cam_shake_flg;
	public int cam_shake_set_id;
	public int cam_shake_time;
	public int cam_shake_time2;
	private int clip_x;
	private int clip_y;
	private int clip_w;
	private int clip_h;
	private int save_clip_idx;
	private bool	clip_enable_flg;
	public Camera	camera;
	private int g3d_req_cnt;
	private int menu_ok_wait;
	private int		zoom_chk_flg;
	private int		sys_pause_key;
	private int		sys_pause_key_pause;
	public GameObject gcam;
	public Vector3 _cam;
	/// <summary>
	/// A Quaternion's default value is all zeros, which is not Quaternion.identity.
	/// </summary>
	public Quaternion _rot;
	public float field_of_view;
	private GameObject gcam_w;
	public GameObject gcam_kp;
	private GameObject gobj2d;
	/// <summary>
	/// Has no initializer, so it is null until some code assigns a dictionary to it.
	/// </summary>
	private Dictionary<long,int> mtl_dict;
	private int mtl_idx;
	private int req_cnt;
	private int		key_chk_flg;
	private long	global_trg;
	private long	global_joy;
	private long	battle_auto_trg;
	private long	battle_auto_wait;
	private long	battle_semi_auto_trg;
	private long	battle_waza_trg;
	private long	battle_auto_cancel;
	private long	iphone_ctrl_key;
	private long	iphone_ctrl_key_old;
	private long	iphone_ctrl_key_trg;
	private long	iphone_ctrl_key_up;
	private long	iphone_ctrl_key_on;
	private string	ama_key_str;
	private string	ama_key_str_back;
	private bool	icade_active;
	private bool	code_escape_on;
	private bool	code_menu_on;
	private int		sys_key_req_num;
	private int		sys_key_req_tag;
	private int		dim_key_flg;
	private int		tag_typ_flg;
	private long	icade_joy_mem;
	private int		icade_btn_on_cnt;
	private int		icade_btn_num;
	private int		icade_btn_num_trg;
	private int		icade_not_flip_flg;
	private int		icade_opt_chg_num;
	private int		icade_opt_chg_btn;
	private int		icade_page_over;
	private int		icade_page_over_x;
	private int		icade_page_over_y;
	private int		icade_cur_snd_ok;
	private int		icade_cur_loop_typ;
	private int		sys_key_flg;
	private int		sys_key_wait;
	private int		sys_menu_csr_select;
	private int		sys_menu_csr_select_idx;
	private int		sys_menu_csr_add_x;
	private int		sys_menu_csr_add_y;
	private int		sys_menu_csr_add_x_old;
	private int		sys_menu_csr_add_y_old;
	private int		check_key_dim_x;
	private int		check_key_dim_y;
	private int		check_key_dim_x_max;
	private int		check_key_dim_y_max;
	private int		check_key_dim_sx;
	private int		check_key_dim_sy;
	private int		check_key_dim_min_x;
	private int		check_key_dim_min_y;
	private int		check_key_dim_min_idx;
	private int		check_dim_key_csr_x;
	private int		check_dim_key_csr_y;
	private int		check_dim_key_csr_num;
	private int		check_dim_key_csr_num_chg_wait;
	private int		sys_move_key_timer;
	private long	old_gpad_key;
	private long	new_gpad_key;
	private long	reset_gpad_key;
	private int		zoom_down_flg;
	private int		zoom_up_flg;
	private long	yx_return_key;
	private long	st_select_key;
	private long	save_st_select_key;
	private long	trb_button_ret;
	private long	map_trb_button_ret;
	private long	real_ana_key;
	private long	real_ana_key_trg;
	private long	real_ana_key_old;
	private long	chk_real_ana_key;
	private long	chk_real_ana_key_trg;
	private long	chk_real_ana_key_old;
	private long	zoom_up_down_flg_old;
	private int		clear_save_button;
	private bool	l_code_escape_on;
	private int		ios_save_scut_flg;
	private int		ios_btag_scut_flg;
	private int		not_game_pad_time;
	private short	icade_button_type_now;
	/// <summary>
	/// Like mtl_dict, both dictionaries are declared without initializers and are null until
	/// assigned.
	/// </summary>
	private Dictionary<int, FontStrReqPos> font_str_req_dict;
	private Dictionary<int, string> dynamic_font_tex_dict;
	private short dynamic_tex_rebuild_flg;
	private short font_render_flg;
	private int font_size;
	public int tex_font_st;
	public int tex_font_ed;
	private int fonty;

	public string	efe_2d_name;
	public int		efe_2d_name_idx;
	public int		cam_layer;
	public int		kp_3dcam_layer;
	public int		end_cam_layer;
	public int		req_efe_idx;
	public int		req_efe_idx2;
	public bool		req_star3_efe_delete;
	public float	req_efe_delay;
	public float	req_efe_size;
	public GameObject	now_tag_obj;
	public string	del_motion_name;
	public Vector3 	now_tag_pos;
	public Vector3	def_cam_pos;
	/// <summary>
	/// Starts as the all-zero Quaternion rather than identity, the same as _rot.
	/// </summary>
	public Quaternion def_cam_rot;
	public byte		now_act_ply_obj_idx2;
	public GameObject	now_act_ply_obj2;
	public string	now_ply_motion_name2;
	public Vector3 	now_act_ply_pos2;

	float			view_scale;
	int				disp_width;
	int				disp_height;
	float			draw_ofx;
	float			draw_ofy;
	short			screen_type;
	/// <summary>
	/// A byte, so it holds only 0 to 255.
	/// </summary>
	public byte		screen_rotate;
}

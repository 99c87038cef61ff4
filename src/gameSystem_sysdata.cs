using UnityEngine;
using System;

/// <summary>
/// System tables, work values and texts shared by the start, the title and every screen:
/// the resource loader steps, the download tables, the touch and pad work, the menu stack,
/// the system dialog and the licence / notification prompt texts.
/// </summary>
public partial class gameSystem
{
	// ---------------------------------------------------------------- constants

	/// <summary>Size of the touch event ring of onTouchEventSub / sys_touch_ctrl.</summary>
	public const int SYS_TOUCH_MAX = 16;
	/// <summary>Slot of the start image in shared_data.sys_tex_font (slot 11 is the splash).</summary>
	public const int SYS_TEXB_START_IMG = 12;
	/// <summary>
	/// Bust-up numbers from this value on are whole pictures loaded into image slot 4 (bup_set loads
	/// them as "set1" sheets for num >= KEY_DIR_SC_DN) and are drawn as one image.
	/// </summary>
	public const int SYS_KEY_BUTTON_2D = KEY_DIR_SC_DN;
	/// <summary>Script lock off: the start value of GameLib.scr_unlock.</summary>
	public const int LOCK_OFF = 0;
	/// <summary>No entry: the start value of GameLib.gchr_talk_id (-1 = no message pending).</summary>
	public const int OFF = -1;

	// ---------------------------------------------------------------- resource loading

	/// <summary>
	/// Loader steps of paint_sub, one row per get_res_mode (1 = boot, 2 = map load); 4 ends a row.
	/// Boot: 1, 2, 3, 7, 9 (gauge 0 .. 360, system textures at 3). Map: 11, then 8 while the map
	/// coroutine runs.
	/// </summary>
	private int[][] get_res_mode_tbl = new int[][] {
		new int[] { 1, 2, 3, 7, 9, 4 },
		new int[] { 11, 8, 4 },
	};

	/// <summary>Size of each file cache slot of file_cash_set (one slot).</summary>
	private int[] file_cash_buff_size = new int[1];

	/// <summary>Bytes received so far by the running download (coroutine_data_download).</summary>
	private int www_load_size;
	/// <summary>Time after which the running download counts as timed out.</summary>
	private DateTime photon_www_time_out;
	/// <summary>Numbers of the downloadable data files: data00 (music) and data15 (voices).</summary>
	private int[] data_download_tbl = new int[] { 0, 15 };
	/// <summary>File extension of each data file, by file number.</summary>
	private string[] download_file_ext_tbl = new string[] {
		"bin", "bin", "bin", "bin", "bin", "bin", "bin", "bin",
		"bin", "bin", "bin", "bin", "bin", "bin", "bin", "bin",
	};

	/// <summary>
	/// Loads the system textures ("font textures", shared_data.sys_tex_font) named by the bits of
	/// flg: 1 = slots 0..2 (on-screen buttons, pad), 256 = slots 3..6 (pad directions), 2 = slots
	/// 7..10 (sign-in buttons, notification icon), 128 = the splash pair 11 and SYS_TEXB_START_IMG.
	/// 16, 32 and 64 (battle, world map and field loaders, after unused resources were released)
	/// load the text font again.
	/// </summary>
	private void char_font_set(GameLib app, int flg)
	{
		int i;
		if ((flg & 1) != 0) {
			for (i = 0; i < 3; i++) {
				image_set_tbl(i);
			}
		}
		if ((flg & SYS_KEY_BUTTON_ON) != 0) {
			for (i = 3; i < 7; i++) {
				image_set_tbl(i);
			}
		}
		if ((flg & 2) != 0) {
			for (i = 7; i < 11; i++) {
				image_set_tbl(i);
			}
		}
		if ((flg & 128) != 0) {
			image_set_tbl(11);
			image_set_tbl(SYS_TEXB_START_IMG);
		}
		if ((flg & (KEY_DIR_2 | KEY_DIR_18 | USER_KEY_BUTTON_MAX)) != 0) {
			text_font_reload();
		}
	}

	// ---------------------------------------------------------------- touch and pad input

	/// <summary>Touch x, y, slot and state of up to three fingers (onTouchEvent).</summary>
	private int[] key_newx = new int[3];
	private int[] key_newy = new int[3];
	private int[] key_newidx = new int[3];
	private int[] key_flgp = new int[3];
	/// <summary>Touch offset on a 180-degree canvas; -9999 = not computed yet.</summary>
	private int calac_key_x = -9999;
	private int calac_key_y = -9999;

	/// <summary>
	/// Pad button table of icase_joy_act_chk, one row per button function: rows 0..3 the
	/// directions (up, right, down, left), rows 4..10 the functions of sys_save[102..108]:
	/// 102 select, 103 back (-2), 104 menu (-3), 105..108 switchable actions, of which 106 is the
	/// field item box button. Each row: the key bits per action (column = action - 1).
	/// </summary>
	private long[][] icade_joy_tbl = new long[][] {
		new long[] { 1L },
		new long[] { 64L },
		new long[] { 8L },
		new long[] { 128L },
		new long[] { _KEY_DIR_SELECT },
		new long[] { -2L },
		new long[] { -3L },
		new long[] { 0L },
		new long[] { _KEY_DIR_2 },
		new long[] { 0L },
		new long[] { 0L },
	};
	/// <summary>Row of icade_joy_tbl for each pad button (icade_joy_data_work_set).</summary>
	private sbyte[] icade_joy_data_idx = new sbyte[KEY_DIR_SC_UP];
	/// <summary>Nonzero for buttons whose key depends on a requested action.</summary>
	private sbyte[] icade_joy_act_chk = new sbyte[KEY_DIR_SC_UP];
	/// <summary>Action requested this frame per button (type + 1; 0 = none).</summary>
	private sbyte[] icade_joy_act = new sbyte[KEY_DIR_SC_UP];

	/// <summary>joyTrg of the frame, kept for the dialog before the pad state is cleared.</summary>
	private long dialog_trg;
	/// <summary>Nonzero: the dialog is drawn at the end of the frame instead of before the phase.</summary>
	private int dialog_draw_out;
	/// <summary>2 after a finished point purchase dialog.</summary>
	private int first_exec_flg;
	/// <summary>Set once the saved language has been checked in game_exec.</summary>
	private bool lang_flg;
	/// <summary>Font size last set by setFont.</summary>
	private int old_font_size = KEY_DIR_16;

	/// <summary>Menu stack of add_menu / menu_exec / kill_menu: per level ctrl, draw, return.</summary>
	private Delegate[][] menu_func_tbl = new Delegate[16][];

	// ---------------------------------------------------------------- system dialog and texts

	/// <summary>Title and message of the pending system dialog (sys_dialog_ctrl); empty = none.</summary>
	private string sys_dialog_titile = string.Empty;
	private string sys_dialog_msg = string.Empty;

	/// <summary>Notification queue (notify_req / notify_ctrl): ten titles, messages and pause flags.</summary>
	private string[] notify_tit = new string[10];
	private string[] notify_mes = new string[10];
	private bool[] notify_lok = new bool[10];
	/// <summary>Notification text of an unknown achievement.</summary>
	private string ns_msg_null = string.Empty;

	/// <summary>Licence prompt (phase 113): the message lines.</summary>
	private string[] eula_qes_msg_str = {
		"利用規約が更新されました。",
		"ゲームを続けるには利用規約への同意が必要です。",
		"下のボタンから利用規約をお読みいただき、",
		"同意いただける場合は「同意する」を選んでください。",
	};
	private string[] e_eula_qes_msg_str = {
		"The End-User License Agreement has been updated.",
		"You must agree to the EULA to keep playing.",
		"Please read the EULA with the button below and,",
		"if you agree, select \"Agree\".",
	};
	/// <summary>Licence prompt answers: 0 declines, 1 accepts.</summary>
	private string[] eula_qes_str = { "同意しない", "同意する" };
	private string[] e_eula_qes_str = { "Decline", "Agree" };

	/// <summary>Notification prompt (phase 115): the message lines.</summary>
	private string[] gcm_qes_msg_str = {
		"お知らせの通知を受け取りますか？",
		"イベントやキャンペーンのお知らせを",
		"端末の通知でお届けします。",
		"設定はあとから変更できます。",
	};
	private string[] e_gcm_qes_msg_str = {
		"Would you like to receive notifications?",
		"News of events and campaigns will be sent",
		"to your device as notifications.",
		"You can change this setting later.",
	};
	/// <summary>Current notification setting, by sys_save[81] (0 off, 1 on).</summary>
	private string[] gcm_setting_str = { "現在の設定：通知しない", "現在の設定：通知する" };
	private string[] e_gcm_setting_str = { "Current setting: Off", "Current setting: On" };
	/// <summary>Notification prompt answers: 0 turns notifications on, 1 off.</summary>
	private string[] gcm_qes_str = { "通知を受け取る", "通知を受け取らない" };
	private string[] e_gcm_qes_str = { "Turn notifications on", "Turn notifications off" };
}

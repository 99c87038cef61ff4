/*
 * Battle tables and work buffers: enemy placement, battle background patterns, animation
 * types, the queued-effect buffers read by efe_req / draw_req_effect, the game-over choice
 * texts, the escape and damage-floor tables of the field, and the item heal amounts.
 */
using UnityEngine;

public partial class gameSystem
{
	/// <summary>
	/// Battle phase values given by name. take_kiki is the command-input phase (btl_pha 2): the
	/// command buttons are drawn for the actor at the head of the queue while its flag bit 4 is
	/// clear.
	/// </summary>
	public static class btl_phase_t
	{
		public const int take_kiki = 2;
	}

	/// <summary>
	/// Fixed-point pi of _atan2 (4096 = 1.0): _atan2 returns this value for the negative x axis.
	/// </summary>
	private const int search_fixpi = 12867;

	/// <summary>
	/// Enemy position per grid slot: rows 0..8 are slots 0..8 of the 3x3 enemy grid (column =
	/// slot % 3, row = slot / 3); rows 9.., 14.., 23.., 32.. and 41.. repeat the grid for monster
	/// sizes 1, 4, 3, 2 and 8 (emy_pos_get_sub). Columns: x, y, z, then the rotation x, y, z.
	/// </summary>
	private float[,] btl_mon_pos_dat = new float[50, 6] {
		{ 8f, 0f, -4f, 0f, 0f, 0f }, { 12f, 0f, -4f, 0f, 0f, 0f }, { 16f, 0f, -4f, 0f, 0f, 0f },
		{ 8f, 0f,  0f, 0f, 0f, 0f }, { 12f, 0f,  0f, 0f, 0f, 0f }, { 16f, 0f,  0f, 0f, 0f, 0f },
		{ 8f, 0f,  4f, 0f, 0f, 0f }, { 12f, 0f,  4f, 0f, 0f, 0f }, { 16f, 0f,  4f, 0f, 0f, 0f },
		{ 8f, 0f, -4f, 0f, 0f, 0f }, { 12f, 0f, -4f, 0f, 0f, 0f }, { 16f, 0f, -4f, 0f, 0f, 0f },
		{ 8f, 0f,  0f, 0f, 0f, 0f }, { 12f, 0f,  0f, 0f, 0f, 0f },
		{ 8f, 0f, -2f, 0f, 0f, 0f }, { 12f, 0f, -2f, 0f, 0f, 0f }, { 16f, 0f, -2f, 0f, 0f, 0f },
		{ 8f, 0f,  2f, 0f, 0f, 0f }, { 12f, 0f,  2f, 0f, 0f, 0f }, { 16f, 0f,  2f, 0f, 0f, 0f },
		{ 8f, 0f,  6f, 0f, 0f, 0f }, { 12f, 0f,  6f, 0f, 0f, 0f }, { 16f, 0f,  6f, 0f, 0f, 0f },
		{ 6f, 0f, -4f, 0f, 0f, 0f }, { 10f, 0f, -4f, 0f, 0f, 0f }, { 14f, 0f, -4f, 0f, 0f, 0f },
		{ 6f, 0f,  0f, 0f, 0f, 0f }, { 10f, 0f,  0f, 0f, 0f, 0f }, { 14f, 0f,  0f, 0f, 0f, 0f },
		{ 6f, 0f,  4f, 0f, 0f, 0f }, { 10f, 0f,  4f, 0f, 0f, 0f }, { 14f, 0f,  4f, 0f, 0f, 0f },
		{ 10f, 0f, -2f, 0f, 0f, 0f }, { 10f, 0f, -2f, 0f, 0f, 0f }, { 10f, 0f, -2f, 0f, 0f, 0f },
		{ 10f, 0f, -2f, 0f, 0f, 0f }, { 10f, 0f, -2f, 0f, 0f, 0f }, { 10f, 0f, -2f, 0f, 0f, 0f },
		{ 10f, 0f, -2f, 0f, 0f, 0f }, { 10f, 0f, -2f, 0f, 0f, 0f }, { 10f, 0f, -2f, 0f, 0f, 0f },
		{ 8f, 0f, -4f, 0f, 0f, 0f }, { 12f, 0f, -4f, 0f, 0f, 0f }, { 16f, 0f, -4f, 0f, 0f, 0f },
		{ 8f, 0f,  0f, 0f, 0f, 0f }, { 12f, 0f,  0f, 0f, 0f, 0f }, { 16f, 0f,  0f, 0f, 0f, 0f },
		{ 8f, 0f,  4f, 0f, 0f, 0f }, { 12f, 0f,  4f, 0f, 0f, 0f }, { 16f, 0f,  4f, 0f, 0f, 0f },
	};

	/// <summary>
	/// Per monster image (btl_chr_img_no, one row per btl_mon_size_tbl row): x, y, z added to the
	/// grid position.
	/// </summary>
	private float[][] monster_pos_hosei = new float[][] {
		new float[] { 0f, 0f, 0f }, new float[] { 0f, 0f, 0f }, new float[] { 0f, 0f, 0f },
		new float[] { 0f, 0f, 0f }, new float[] { 0f, 0f, 0f }, new float[] { 0f, 0f, 0f },
		new float[] { 0f, 0f, 0f }, new float[] { 0f, 0f, 0f }, new float[] { 0f, 0f, 0f },
		new float[] { 0f, 0f, 0f }, new float[] { 0f, 0f, 0f }, new float[] { 0f, 0f, 0f },
		new float[] { 0f, 0f, 0f }, new float[] { 0f, 0f, 0f }, new float[] { 0f, 0f, 0f },
		new float[] { 0f, 0f, 0f }, new float[] { 0f, 0f, 0f }, new float[] { 0f, 0f, 0f },
	};

	/// <summary>
	/// Name of the centre bone of each monster model (btl_chr_img_no), searched by
	/// efe_pos_hosei_data_init.
	/// </summary>
	private string[] btl_mon_cen_bone_tbl = new string[] {
		"center", "center", "center", "center", "center", "center",
		"center", "center", "center", "center", "center", "center",
		"center", "center", "center", "center", "center", "center",
	};

	/// <summary>
	/// Pattern tables of the battle backgrounds set_041..set_048 and set_057..set_069, loaded at
	/// pattern 1266 (btl_map_png_set). One pattern each: x, y, width, height of the whole picture.
	/// </summary>
	private short[] btbg00_ptn = { 0, 0, 960, 640 };
	private short[] btbg01_ptn = { 0, 0, 960, 640 };
	private short[] btbg02_ptn = { 0, 0, 960, 640 };
	private short[] btbg03_ptn = { 0, 0, 960, 640 };
	private short[] btbg04_ptn = { 0, 0, 960, 640 };
	private short[] btbg05_ptn = { 0, 0, 960, 640 };
	private short[] btbg06_ptn = { 0, 0, 960, 640 };
	private short[] btbg07_ptn = { 0, 0, 960, 640 };
	private short[] btbg08_ptn = { 0, 0, 960, 640 };
	private short[] btbg09_ptn = { 0, 0, 960, 640 };
	private short[] btbg10_ptn = { 0, 0, 960, 640 };
	private short[] btbg11_ptn = { 0, 0, 960, 640 };
	private short[] btbg12_ptn = { 0, 0, 960, 640 };
	private short[] btbg13_ptn = { 0, 0, 960, 640 };
	private short[] btbg14_ptn = { 0, 0, 960, 640 };
	private short[] btbg15_ptn = { 0, 0, 960, 640 };
	private short[] btbg16_ptn = { 0, 0, 960, 640 };
	private short[] btbg17_ptn = { 0, 0, 960, 640 };
	private short[] btbg18_ptn = { 0, 0, 960, 640 };
	private short[] btbg19_ptn = { 0, 0, 960, 640 };
	private short[] btbg20_ptn = { 0, 0, 960, 640 };

	/// <summary>
	/// Per dungeon (scr_hensu[460] - 1, the rows of btl_btbg_tbl): groups of a background number,
	/// the scroll-stop regions it covers and a -1 / -2 terminator. A first value below 0 keeps
	/// the dungeon's default background.
	/// </summary>
	private short[][] btl_btbg_chg_tbl = new short[][] {
		new short[] { -1 }, new short[] { -1 }, new short[] { -1 }, new short[] { -1 }, new short[] { -1 },
		new short[] { -1 }, new short[] { -1 }, new short[] { -1 }, new short[] { -1 }, new short[] { -1 },
		new short[] { -1 }, new short[] { -1 }, new short[] { -1 }, new short[] { -1 }, new short[] { -1 },
		new short[] { -1 }, new short[] { -1 }, new short[] { -1 }, new short[] { -1 }, new short[] { -1 },
		new short[] { -1 }, new short[] { -1 }, new short[] { -1 }, new short[] { -1 }, new short[] { -1 },
		new short[] { -1 }, new short[] { -1 }, new short[] { -1 }, new short[] { -1 }, new short[] { -1 },
		new short[] { -1 }, new short[] { -1 }, new short[] { -1 }, new short[] { -1 }, new short[] { -1 },
		new short[] { -1 }, new short[] { -1 }, new short[] { -1 }, new short[] { -1 }, new short[] { -1 },
		new short[] { -1 }, new short[] { -1 }, new short[] { -1 }, new short[] { -1 }, new short[] { -1 },
		new short[] { -1 }, new short[] { -1 }, new short[] { -1 }, new short[] { -1 }, new short[] { -1 },
		new short[] { -1 }, new short[] { -1 }, new short[] { -1 }, new short[] { -1 }, new short[] { -1 },
		new short[] { -1 }, new short[] { -1 }, new short[] { -1 }, new short[] { -1 }, new short[] { -1 },
	};

	/// <summary>
	/// Kind of each party animation of anime_name_tbl: 0 is fired as a trigger, 1 is held as a
	/// bool until obj_ani_end_set (2 down, 4 weak, 6, 11 auto).
	/// </summary>
	private int[] anime_type_tbl = new int[] { 0, 0, 1, 0, 1, 0, 1, 0, 0, 0, 0, 1 };

	/// <summary>
	/// Kind of each enemy animation of emy_anime_name_tbl, as anime_type_tbl (5 auto and 6 the
	/// closed chest are held).
	/// </summary>
	private int[] emy_anime_type_tbl = new int[] { 0, 0, 0, 0, 0, 1, 1 };

	/// <summary>
	/// The held (bool) animation last requested on each model slot of GSYS.cobj_data_obj, 0 when
	/// none.
	/// </summary>
	private byte[] cobj_ani_type = new byte[GSYS.COBJ_MAX];

	/// <summary>
	/// Queued-effect buffer, 200 slots alongside shared_data.efe_buff_data_*: the target given as
	/// mode (fighter index + 1, 0 none), the acting-model switch, the motion flag, the file
	/// number (-1 once fired), the size, the start wait and the two direction points.
	/// </summary>
	private sbyte[] efe_buff_data_mode = new sbyte[200];
	private sbyte[] efe_buff_data_act_mode = new sbyte[200];
	private sbyte[] efe_buff_data_mo_flg = new sbyte[200];
	private short[] efe_buff_data_efe_file_no = new short[200];
	private float[] efe_buff_data_size = new float[200];
	private short[] efe_buff_data_mk_wait = new short[200];
	private Vector3[] efe_buff_hatudou_pos = new Vector3[200];
	private Vector3[] efe_buff_target_pos = new Vector3[200];

	/// <summary>
	/// The acting model recorded with each queued effect (now_act_ply_*), put back when the effect
	/// fires.
	/// </summary>
	private byte[] kp_now_act_ply_obj_idx = new byte[200];
	private GameObject[] kp_now_act_ply_obj = new GameObject[200];
	private string[] kp_now_ply_motion_name = new string[200];
	private Vector3[] kp_now_act_ply_pos = new Vector3[200];
	private Vector3[] kp_now_act_ply_scale = new Vector3[200];

	/// <summary>
	/// Effects that move to another point (pos_mov_efe_chk): effect number, then the kind of
	/// point (0 grid column start, 1 grid row slot, 2 and 3 fixed x). No effect moves.
	/// </summary>
	private int[][] mov_efe_tbl = new int[][] {
	};

	/// <summary>
	/// Effect numbers from 500 up replaced outside Japan: jpn_efe_chgtbl[i] becomes
	/// eng_efe_chgtbl[i]. No effect is replaced.
	/// </summary>
	private int[] jpn_efe_chgtbl = new int[] {
	};
	private int[] eng_efe_chgtbl = new int[] {
	};

	/// <summary>
	/// Game-over choices (q_select): 0 revive with points, 1 retry, 2 leave, 3 revive with the
	/// item 258. retry_str is used for battles that can be fled (the leave choice returns to the
	/// title), retry_str2 for the others (the leave choice ends the battle).
	/// </summary>
	private static string[] retry_str = new string[] {
		"天星石１２０個で復活", "再挑戦する", "タイトルへ戻る", "全快復活の珠で復活",
	};
	private static string[] e_retry_str = new string[] {
		"Revive (120 ALP)", "Retry", "Return to Title", "Revive (Phoenix Pearl)",
	};
	private static string[] retry_str2 = new string[] {
		"天星石１２０個で復活", "再挑戦する", "戦闘を終了する", "全快復活の珠で復活",
	};
	private static string[] e_retry_str2 = new string[] {
		"Revive (120 ALP)", "Retry", "Quit Battle", "Revive (Phoenix Pearl)",
	};

	/// <summary>
	/// Escape destinations chosen by scr_hensu[429] when a map_escape_tbl row holds 9999: rows
	/// of map number, cell x, cell y and the new scr_hensu[421] (-1 keeps it), with the matching
	/// index of each row in map_escape_ex_idx_tbl. No map uses them.
	/// </summary>
	private short[][] map_escape_ex_tbl = new short[][] {
	};
	private short[] map_escape_ex_idx_tbl = new short[] {
	};

	/// <summary>
	/// Damage floor per map picture group (gctrl_map_png_idx_get, the rows of map_png_name_tbl):
	/// first tile, last tile and the layer given to map_ptn_no_get. -1 means no damage floor.
	/// </summary>
	private short[,] map_dmg_ptn_tbl = new short[5, 3] {
		{ -1, -1, -1 },
		{ -1, -1, -1 },
		{ -1, -1, -1 },
		{ -1, -1, -1 },
		{ -1, -1, -1 },
	};

	/// <summary>
	/// HP healed by the field item effects 1..8 (index effect - 1); 6..8 heal every member.
	/// </summary>
	private int[] item_heal_hp_add_tbl = new int[] { 50, 150, 500, 1500, 9999, 150, 500, 9999 };

	/// <summary>
	/// HP and SP items in battle: row 0 is the HP healed for item category 14 and up (index
	/// category - 14); the SP part comes from item_heal_mp_add_tbl.
	/// </summary>
	private short[][] item_heal_hmp_add_tbl = new short[][] {
		new short[] { 150, 500, 1500, 9999, 150, 500, 1500, 9999, 150, 500, 1500, 9999, 150, 500 },
	};

	/// <summary>
	/// Model file of each accessory, items 190..219 (index item - 190); an empty name means the
	/// accessory changes no model.
	/// </summary>
	private string[] ace_fbx_name = new string[] {
		"", "", "", "", "", "", "", "", "", "",
		"", "", "", "", "", "", "", "", "", "",
		"", "", "", "", "", "", "", "", "", "",
	};
}

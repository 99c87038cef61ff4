/*
 * Draws the party status panels for field menus and battle, builds equipment and item lists,
 * counts held items and companions, and runs a 16-slot table of characters under scripted
 * movement. party_stat_draw and ply_stat_one_draw_sub place one panel for each party slot stored
 * at scr_hensu[1211 + slot], and pass each panel to ply_stat_one_draw. Depending on mode,
 * ply_stat_one_draw reads HP and other values from the selected save slot, from field variables or
 * from the battle arrays. soubi_list_set, soubi_list_set_sub and get_have_item_num test
 * item_dat_tbl masks picked through soubi_type_tbl and item_type_tbl, and the two list builders
 * fill the shared app.have_item_list. The movement helpers share app.MoveChr and its per-slot
 * arrays, where -1 marks a free slot; move_chr_init writes those -1 values, move_chr_make_idx_get
 * claims free slots and move_chr_kill releases them.
 */
using UnityEngine;
using System.Text;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public partial class gameSystem {

	/// <summary>
	/// Holds 28 rows of four shorts, and columns 1 and 2 rise by 3 and by 4 from one row to the
	/// next. ply_stat_one_draw reads only column 1, indexing the row by the value that
	/// otomon_para_get returns for a companion, and passes it as the first argument of
	/// gchr_draw_chr; the party member's own sprite passes 0 there instead.
	/// </summary>
	private short[][] chr_ptn_idx_tbl = new short[][] {
	new short[] {	0,	0x1C,	0x20,	0 },new short[] {	0,	0x1F,	0x24,	0 },new short[] {	0,	0x22,	0x28,	0 },new short[] {	0,	0x25,	0x2c,	0 },new short[] {	0,	0x28,	0x30,	0 },new short[] {	0,	0x2B,	0x34,	0 },new short[] {	0,	0x2E,	0x38,	0 },new short[] {	0,	0x31,	0x3C,	0 },new short[] {	0,	0x34,	0x40,	0 },new short[] {	0,	0x37,	0x44,	0 },new short[] {	0,	0x3A,	0x48,	0 },new short[] {	0,	0x3D,	0x4c,	0 },new short[] {	0,	0x40,	0x50,	0 },new short[] {	0,	0x43,	0x54,	0 },new short[] {	0,	0x46,	0x58,	0 },new short[] {	0,	0x49,	0x5c,	0 },new short[] {	0,	0x4C,	0x60,	0 },new short[] {	0,	0x4F,	0x64,	0 },new short[] {	0,	0x52,	0x68,	0 },new short[] {	0,	0x55,	0x6c,	0 },new short[] {	0,	0x58,	0x70,	0 },new short[] {	0,	0x5B,	0x74,	0 },new short[] {	0,	0x5E,	0x78,	0 },new short[] {	0,	0x61,	0x7c,	0 },new short[] {	0,	0x64,	0x80,	0 },new short[] {	0,	0x67,	0x84,	0 },new short[] {	0,	0x6A,	0x88,	0 },new short[] {	0,	0x6D,	0x8c,	0 }
	};
	/// <summary>
	/// Maps equipment mode 0 to 4 to an index into item_type_tbl. Modes 2 and 3 share index 7, so
	/// they filter on the same bit.
	/// </summary>
	private int[] soubi_type_tbl = new int[] {0, 6, 7, 7, 8};
	/// <summary>
	/// Entry k equals 1 &lt;&lt; k, so item_type_tbl[k] selects bit k of column 0 of an
	/// item_dat_tbl row.
	/// </summary>
	private int[] item_type_tbl = new int[] {0x1, 0x2, 0x4, 0x8, 0x10, 0x20, 0x40, 0x80, 0x100, 0x200};
	/// <summary>
	/// Rows are indexed by item number; weapons reach their row at (low byte of the weapon
	/// inventory entry) + 80. Column 0 is a bit mask ANDed with item_type_tbl masks, and
	/// get_have_item_num also tests bits 1, 2, 4 and 256 of it. soubi_list_set_sub compares column
	/// 1 between two items. Column 3 holds one bit per character index, tested with 1 &lt;&lt;
	/// soubi_chr; for example, 0x15 sets bits 0, 2 and 4.
	/// </summary>
	private int[][] item_dat_tbl = new int[][] {
	new int[] {0x080100, 2, 0, 0x1f },new int[] {0x400400, 2, 0, 0x1f },new int[] {0x004800, 3, 0, 0x1f },new int[] {0x002001, 3, 0, 0x1f },new int[] {0x002001, 3, 0, 0x1f },new int[] {0x000c00, 1, 0, 0x1f },new int[] {0x000c00, 3, 0, 0x1f },new int[] {0x000c00, 3, 0, 0x1f },new int[] {0x000c00, 3, 0, 0x1f },new int[] {0x000800, 1, 0, 0x1f },
	new int[] {0x000802, 1, 0, 0x1f },new int[] {0x000802, 1, 0, 0x1f },new int[] {0x000802, 1, 0, 0x1f },new int[] {0x000802, 1, 0, 0x1f },new int[] {0x000009, 1, 0, 0x1f },new int[] {0x000009, 1, 0, 0x1f },new int[] {0x000009, 1, 0, 0x1f },new int[] {0x000009, 1, 0, 0x1f },new int[] {0x000c00, 3, 0, 0x1f },new int[] {0x000c00, 1, 0, 0x1f },
	new int[] {0x000c00, 1, 0, 0x1f },new int[] {0x000c00, 1, 0, 0x1f },new int[] {0x000c00, 1, 0, 0x1f },new int[] {0x000800, 2, 0, 0x1f },new int[] {0x000812, 2, 1, 0x1f },new int[] {0x000800, 2, 0, 0x1f },new int[] {0x000802, 2, 0, 0x1f },new int[] {0x00001280, 5, 0, 0x1f },new int[] {0x00001400, 5, 0, 0x1f },new int[] {0x00002401, 4, 0, 0x1f },
	new int[] {0x00002401, 8, 0, 0x1f },new int[] {0x00002c00, 4, 0, 0x1f },new int[] {0x00001c04, 8, 0, 0x1f },new int[] {0x00001880, 5, 0, 0x1f },new int[] {0x000018a0, 7, 0, 0x1f },new int[] {0x00008800, 5, 0, 0x1f },new int[] {0x00008820, 7, 0, 0x1f },new int[] {0x000e0000, 4, 0, 0x1f },new int[] {0x00120000, 6, 0, 0x15 },new int[] {0x00001880, 5, 0, 0x1f },
	new int[] {0x000018a0, 7, 0, 0x1f },new int[] {0x000013c0, 5, 0, 0x1f },new int[] {0x00001ca0, 8, 0, 0x1f },new int[] {0x00030800, 4, 0, 0x1f },new int[] {0x00320800, 4, 0, 0x1f },new int[] {0x00008800, 5, 0, 0x1f },new int[] {0x00048a00, 5, 0, 0x1f },new int[] {0x000044c0, 7, 0, 0x1f },new int[] {0x000044c0, 7, 0, 0x1f },new int[] {0x00001880, 5, 0, 0x1f },
	new int[] {0x000a1880, 5, 0, 0x1f },new int[] {0x00001082, 3, 0, 0x1f },new int[] {0x00090802, 3, 0, 0x1f },new int[] {0x00010a04, 3, 0, 0x1f },new int[] {0x00010a04, 3, 0, 0x1f },new int[] {0x00005000, 2, 0, 0x1f },new int[] {0x00010400, 2, 0, 0x1f },new int[] {0x00000c04, 1, 0, 0x1f },new int[] {0x00190c04, 1, 0, 0x1f },new int[] {0x00ff0e08, 8, 0, 0x1f },
	new int[] {0x001e0e08, 8, 0, 0x1f },new int[] {0x0000043f, 4, 0, 0x1f },new int[] {0x0000063f, 4, 0, 0x1f },new int[] {0x0000064f, 4, 0, 0x1f },new int[] {0x0000065f, 4, 0, 0x1f },new int[] {0x00000c04, 1, 0, 0x1f },new int[] {0x00000c04, 1, 0, 0x1f },new int[] {0x00000c04, 1, 0, 0x1f },new int[] {0x00020800, 1, 0, 0x1f },new int[] {0x00020800, 1, 0, 0x1f },
	new int[] {0x00020800, 1, 0, 0x1f },new int[] {0x00003000, 2, 0, 0x1f },new int[] {0x00003000, 2, 0, 0x1f },new int[] {0x00000080, 2, 0, 0x1f },new int[] {0x00000080, 3, 0, 0x1f },new int[] {0x00000080, 2, 0, 0x1f },new int[] {0x00000080, 2, 0, 0x1f },new int[] {0x00000080, 2, 0, 0x1f },new int[] {0x00000080, 2, 0, 0x1f },new int[] {0x00000802, 1, 0, 0x1f },
	new int[] {0x00000803, 0, 0, 0x1f },new int[] {0x00000803, 0, 0, 0x1f },new int[] {0x00002085, 0, 0, 0x1f },new int[] {0x00003085, 0, 0, 0x1f },new int[] {0x00001001, 0, 0, 0x1c },new int[] {0x00001001, 0, 0, 0x03 },new int[] {0x00001001, 0, 0, 0x1f },new int[] {0x00001001, 0, 0, 0x1f },new int[] {0x00001100, 4, 0, 0x1f },new int[] {0x00001100, 4, 0, 0x1f },
	new int[] {0x00001100, 4, 0, 0x1f },new int[] {0x00001000, 4, 0, 0x1f },new int[] {0x00006000, 6, 0, 0x1f },new int[] {0x00001000, 4, 0, 0x1f },new int[] {0x00001000, 4, 0, 0x1f },new int[] {0x00001000, 4, 0, 0x1f },new int[] {0x00006000, 4, 0, 0x1b },new int[] {0x00001000, 4, 0, 0x1f },new int[] {0x00008000, 4, 0, 0x1f },new int[] {0x00011000, 4, 0, 0x1f },
	new int[] {0x00012001, 4, 0, 0x05 },new int[] {0x00014200, 2, 0, 0x1f },new int[] {0x00004000, 2, 0, 0x1f },new int[] {0x00021080, 5, 0, 0x1f },new int[] {0x00020880, 5, 0, 0x1f },new int[] {0x00020801, 5, 0, 0x1a },new int[] {0x00020880, 5, 0, 0x18 },new int[] {0x00020880, 5, 0, 0x1f },new int[] {0x00051201, 5, 0, 0x1a },new int[] {0x00017041, 5, 0, 0x1f },
	new int[] {0x00015280, 5, 0, 0x1f },new int[] {0x00096081, 5, 0, 0x1f },new int[] {0x00006880, 5, 0, 0x1f },new int[] {0x000c1080, 7, 0, 0x1f },new int[] {0x000c1081, 7, 0, 0x05 },new int[] {0x000c2080, 7, 0, 0x1f },new int[] {0x00096081, 6, 0, 0x18 },new int[] {0x000c3280, 5, 0, 0x1f },new int[] {0x00013201, 5, 0, 0x1f },new int[] {0x000a9041, 5, 0, 0x1f },
	new int[] {0x00066a80, 7, 0, 0x1f },new int[] {0x00066a81, 7, 0, 0x1f },new int[] {0x00262280, 5, 0, 0x1f },new int[] {0x00020e80, 5, 0, 0x1f },new int[] {0x000a2081, 5, 0, 0x11 },new int[] {0x00000bff, 5, 0, 0x1f },new int[] {0x002c1c82, 6, 0, 0x1f },new int[] {0x000708a0, 6, 0, 0x1f },new int[] {0x0010ec40, 6, 0, 0x1f },new int[] {0x001b78e0, 6, 0, 0x1f },
	new int[] {0x00109c01, 6, 0, 0x1f },new int[] {0x000c0c80, 6, 0, 0x1f },new int[] {0x001b81e1, 6, 0, 0x1f },new int[] {0x0020c081, 6, 0, 0x1f },new int[] {0x0020c081, 6, 0, 0x1f },new int[] {0x00347481, 6, 0, 0x1f },new int[] {0x002c7c81, 6, 0, 0x1f },new int[] {0x00168400, 6, 0, 0x18 },new int[] {0x0026cb00, 6, 0, 0x1f },new int[] {0x002f4800, 6, 0, 0x09 },
	new int[] {0x00097001, 6, 0, 0x0d },new int[] {0x001d9302, 9, 0, 0x1f },new int[] {0x00230008, 8, 0, 0x09 },new int[] {0x00230008, 8, 0, 0x07 },new int[] {0x00064080, 6, 0, 0x1f },new int[] {0x002b6f00, 9, 0, 0x1f },new int[] {0x001c7a80, 6, 0, 0x1f },new int[] {0x001c7a80, 6, 0, 0x1f },new int[] {0x00168f80, 9, 0, 0x1f },new int[] {0x001bf880, 9, 0, 0x1f },
	new int[] {0x001bf880, 9, 0, 0x1f },new int[] {0x00019c80, 6, 0, 0x1f },new int[] {0x00477180, 6, 0, 0x1f },new int[] {0x001cec80, 6, 0, 0x1f },new int[] {0x001cec80, 6, 0, 0x1f },new int[] {0x001cec80, 6, 0, 0x1f },new int[] {0x001e8080, 6, 0, 0x1f },new int[] {0x001d2281, 9, 0, 0x11 },new int[] {0x00230008, 16, 0, 0x1f },new int[] {0x0036e640, 8, 0, 0x1d },
	new int[] {0x0035da40, 8, 0, 0x1d },new int[] {0x003c30c0, 8, 0, 0x1d },new int[] {0x0035da80, 8, 0, 0x1d },new int[] {0x002f5a40, 8, 0, 0x1d },new int[] {0x003d4140, 8, 0, 0x1d },new int[] {0x0036e600, 8, 0, 0x11 },new int[] {0x002ee8c0, 8, 0, 0x05 },new int[] {0x0028aa40, 8, 0, 0x1d },new int[] {0x0016c008, 6, 0, 0x1f },
	new int[] {0x0036f842, 6, 0, 0x1f },new int[] {0x002f8200, 6, 0, 0x1f },new int[] {0x002f88c0, 6, 0, 0x1f },new int[] {0x002f8040, 6, 0, 0x1f },new int[] {0x001aaa80, 6, 0, 0x1f },new int[] {0x002b8081, 6, 0, 0x1f },new int[] {0x002b88c1, 6, 0, 0x1f },new int[] {0x002b8041, 6, 0, 0x1f },new int[] {0x00418201, 6, 0, 0x1f },new int[] {0x00418ac1, 6, 0, 0x1f },
	new int[] {0x00418241, 6, 0, 0x1f },new int[] {0x00418201, 6, 0, 0x1f },new int[] {0x00418ac1, 6, 0, 0x1f },new int[] {0x00418001, 6, 0, 0x1f },new int[] {0x00418ac1, 6, 0, 0x1f },new int[] {0x00418041, 6, 0, 0x1f },new int[] {0x0041a201, 6, 0, 0x1f },new int[] {0x0041aac1, 6, 0, 0x1f },new int[] {0x0042d280, 3, 0, 0x1f },
	new int[] {0x0041daa0, 3, 0, 0x1f },new int[] {0x00434080, 3, 0, 0x1f },new int[] {0x00474080, 3, 0, 0x1f },new int[] {0x00474081, 3, 0, 0x1f },new int[] {0x00474081, 3, 0, 0x1f },new int[] {0x00479280, 4, 0, 0x1f },new int[] {0x00474080, 6, 0, 0x04 },new int[] {0x00230008, 6, 0, 0x1f },new int[] {0x00230008, 0, 0, 0x1f },new int[] {0x00230008, 0, 0, 0x1f },
	new int[] {0x00230008, 0, 0, 0x1f },new int[] {0x00230008, 0, 0, 0x1f },new int[] {0x00001080, 1, 0, 0x1f },new int[] {0x0000043f, 4, 0, 0x1f },new int[] {0x00230008, 0, 0, 0x1f },new int[] {0x0000008c, 4, 0, 0x1f },new int[] {0x0000207f, 4, 0, 0x1f },new int[] {0x0000002c, 4, 0, 0x1f },new int[] {0x0000208f, 4, 0, 0x1f },
	new int[] {0x000020ac, 4, 0, 0x1f },new int[] {0x0000207f, 4, 0, 0x1f },new int[] {0x0000702c, 4, 0, 0x1f },new int[] {0x0000208f, 4, 0, 0x1f },new int[] {0x000020ac, 4, 0, 0x1f },new int[] {0x0000702c, 4, 0, 0x1f },new int[] {0x0000208f, 4, 0, 0x1f },new int[] {0x000020ac, 4, 0, 0x1f },new int[] {0x0016c8c0, 4, 0, 0x1f },new int[] {0x0016c8c0, 4, 0, 0x1f },
	new int[] {0x00001080, 1, 0, 0x1f },new int[] {0x000c6c80, 1, 0, 0x1f },new int[] {0x00108080, 1, 0, 0x1f },new int[] {0x002154c0, 1, 0, 0x1f },new int[] {0x00351e80, 1, 0, 0x1f },new int[] {0x002154c0, 1, 0, 0x1f },new int[] {0x002154c0, 1, 0, 0x1f },new int[] {0x001051c0, 1, 0, 0x1f },new int[] {0x004b5080, 1, 0, 0x1f },new int[] {0x0034d080, 1, 0, 0x1f },
	new int[] {0x000709c0, 1, 0, 0x1f },new int[] {0x000709c0, 1, 0, 0x1f },new int[] {0x004b5080, 1, 0, 0x1f },
	// Items 230-284 (key items and the rest of item_nam_tbl): no type bits.
	new int[] {0, 0, 0, 0 },
	new int[] {0, 0, 0, 0 },new int[] {0, 0, 0, 0 },new int[] {0, 0, 0, 0 },new int[] {0, 0, 0, 0 },new int[] {0, 0, 0, 0 },new int[] {0, 0, 0, 0 },new int[] {0, 0, 0, 0 },new int[] {0, 0, 0, 0 },new int[] {0, 0, 0, 0 },
	new int[] {0, 0, 0, 0 },new int[] {0, 0, 0, 0 },new int[] {0, 0, 0, 0 },new int[] {0, 0, 0, 0 },new int[] {0, 0, 0, 0 },new int[] {0, 0, 0, 0 },new int[] {0, 0, 0, 0 },new int[] {0, 0, 0, 0 },new int[] {0, 0, 0, 0 },
	new int[] {0, 0, 0, 0 },new int[] {0, 0, 0, 0 },new int[] {0, 0, 0, 0 },new int[] {0, 0, 0, 0 },new int[] {0, 0, 0, 0 },new int[] {0, 0, 0, 0 },new int[] {0, 0, 0, 0 },new int[] {0, 0, 0, 0 },new int[] {0, 0, 0, 0 },
	new int[] {0, 0, 0, 0 },new int[] {0, 0, 0, 0 },new int[] {0, 0, 0, 0 },new int[] {0, 0, 0, 0 },new int[] {0, 0, 0, 0 },new int[] {0, 0, 0, 0 },new int[] {0, 0, 0, 0 },new int[] {0, 0, 0, 0 },new int[] {0, 0, 0, 0 },
	new int[] {0, 0, 0, 0 },new int[] {0, 0, 0, 0 },new int[] {0, 0, 0, 0 },new int[] {0, 0, 0, 0 },new int[] {0, 0, 0, 0 },new int[] {0, 0, 0, 0 },new int[] {0, 0, 0, 0 },new int[] {0, 0, 0, 0 },new int[] {0, 0, 0, 0 },
	new int[] {0, 0, 0, 0 },new int[] {0, 0, 0, 0 },new int[] {0, 0, 0, 0 },new int[] {0, 0, 0, 0 },new int[] {0, 0, 0, 0 },new int[] {0, 0, 0, 0 },new int[] {0, 0, 0, 0 },new int[] {0, 0, 0, 0 },new int[] {0, 0, 0, 0 }
	};

	/// <summary>
	/// Draws up to six party panels with window_draw and ply_stat_one_draw, highlights the cursor
	/// slot and frames the locked slot. When key_req is nonzero, it also registers a touch area
	/// over each panel through sys_key_req.
	/// </summary>
	private void party_stat_draw (gameSystem.GameLib app, int cur, int _lock, int mode, 
		int key_req, int ofs_y, int ofs_mode, int arrow_mode = 0) {
		int i, x, y, n, key_idx;
		int shake = 0;
		int ox;
		int ofs_x = 0;

		int leader_num = leader_num_get(app);
		int sub_num = sub_num_get(app);

		// Maps mode 0, 1 and 2 to the ply_stat_one_draw modes 5, 6 and 15. Any other mode would
		// index past this table and throw.
		int[,] key_mode_tbl = { { 5 }, { 6 }, { 15 } };

		// Draws nothing when no character select is shown, any of menu bits 16, 8192 or 524288 is
		// set, and selMnu is 5.
		if (app.show_chr_sel == 0 && (app.mnuFlg & (16 + 8192 + 524288)) != 0 && app.selMnu == 5) {
		} else {
			// In battle with no menu open, the panels follow the vertical screen offset. With menu
			// bit 16 and selMnu 18, they are pushed up by 100.
			if (app.battle_flg && app.mnuFlg == 0) {
				shake = screen_ofy;
			} else if ((app.mnuFlg & 16) != 0 && app.selMnu == 18) {
				shake = -100;
			}

			// Centres the panels by leader count. Example: leader_num 3 gives 356 - 256 = 100,
			// and leader_num 1 gives 356.
			ox = 356 - (leader_num - 1) * 128;
			n = 6;
			for (i = 0; i < n; i++) {
				key_idx = app.scr_hensu [1211 + i];
				// Slots wrap every three columns of 256 pixels, and all six slots share one y.
				// With leader_num 3, slots 0, 1 and 2 sit at x 100, 356 and 612, and slots 3, 4
				// and 5 reuse those same x values.
				x = ox + (i % 3) * 256 + ofs_x;
				y = 536 + shake + ofs_y;
				// A negative entry marks an empty slot, which gets no panel and no touch area.
				if (key_idx >= 0) {
					int ptn = 0;
					// With selMnu 12, no slot is highlighted. The locked slot lights only when the
					// cursor is on it; any other slot lights when the cursor matches it, or when
					// cur is 99, which lights every slot.
					if (app.selMnu != 12) {
						if (i == _lock) {
							if (cur >= 0 && i == cur) {
								ptn = 1;
							}
						} else if (cur >= 0) {
							if (i == cur || cur == 99) {
								ptn = 1;
							}
						}
						// In mode 2, the locked slot is forced back to the plain look when
						// selOptSta and sys_save[17] are both nonzero.
						if (i == _lock && mode == 2 && app.selOptSta != 0 && app.sys_save [17] != 0) {
							ptn = 0;
						}
					}
					// In modes 1 and 2, y is fixed at 539, so shake and ofs_y apply only in mode
					// 0.
					if (mode != 0) {
						y = 539;
					}
					window_draw (app, x, y, 248, 96, 4, 11);
					ply_stat_one_draw (app, x, y, i, key_mode_tbl [mode, 0], ptn);
					int aw = 0;
					tairetu_idx_get (app, key_idx);
					// The locked slot gets an extra frame drawn over the same rectangle, and
					// arrow_mode chooses between the two frame styles.
					if (i == _lock) {
						if (arrow_mode == 0) {
							window_draw (app, x, y, 248, 96, 262144, 11);
						} else {
							window_draw (app, x, y, 248, 96, 16777216, 11);
						}
					}
					// key_req 1 registers ids 27 + slot, key_req 2 registers ids 29 + slot, and
					// any other nonzero value is used directly as the base id.
					if (key_req == 1) {
						// When ofs_mode is 0, the touch rectangle adds the screen offsets, so it
						// stays over the panel while the screen is shifted.
						if (ofs_mode == 0) {
							sys_key_req (27 + i, x + aw + screen_ofx, y + screen_ofy, 248, 96, 1, 2);
						} else {
							sys_key_req (27 + i, x + aw, y, 248, 96, 1, 2);
						}
					} else if (key_req == 2) {
						if (ofs_mode == 0) {
							sys_key_req (29 + i, x + aw + screen_ofx, y + screen_ofy, 248, 96, 1, 2);
						} else {
							sys_key_req (29 + i, x + aw, y, 248, 96, 1, 2);
						}
					} else if (key_req != 0) {
						if (ofs_mode == 0) {
							sys_key_req (key_req + i, x + aw + screen_ofx, y + screen_ofy, 248, 96, 1, 2);
						} else {
							sys_key_req (key_req + i, x + aw, y, 248, 96, 1, 2);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Draws the battle party status, either as one backing window with rows stacked in it, or as
	/// side-by-side windows in battle phases 8 and 9. Mode 7 instead lays out field-style panels.
	/// Each visible slot is drawn by ply_stat_one_draw in mode 1, or in mode 7 for the mode 7
	/// layout.
	/// </summary>
	private void ply_stat_one_draw_sub (gameSystem.GameLib app, int mode) {
		int i, j, t;
		int x = 0;
		int ox = 0;
		int y = 0;
		int act_idx;
		int ptn = 0;
		int shake;
		int ofs_x = 0;

		int leader_num = leader_num_get(app);
		int sub_num = sub_num_get(app);

		if (mode == 1) {
			// The head of the action queue is highlighted only while btl_scr_ofs_x equals its _sub
			// copy and the entry is below btl_ply_max; otherwise act_idx is -1 and no row lights.
			act_idx = app.btl_act_que_tbl [0];
			if (shared_data.btl_scr_ofs_x != shared_data.btl_scr_ofs_x_sub || app.btl_act_que_tbl [0] >= app.btl_ply_max) {
				act_idx = -1;
			}

			// Only the first btl_ply_max party slots are visited in battle, while the other modes
			// visit all six.
			t = app.btl_ply_max;
			ofs_x = btl_stat_window_ofw_get (app);
			if (app.btl_pha != 9 && app.btl_pha != 8) {
				x = -screen_ofx;
				if (app.sys_save [61] != 0) {
					// Right-aligns the backing window when sys_save[61] is set. For example, with
					// screen_ofx 0 and ofs_x 0, x is 960 - 468 = 492; in phases 6, 7, 49 and 51, a
					// further 101 is taken off, which gives 391.
					x = 960 + screen_ofx - (468 - ofs_x);
					if (app.btl_pha == 6 || app.btl_pha == 7 || app.btl_pha == 49 || app.btl_pha == 51) {
						x -= 101;
					}
				}
				y = 492 + screen_ofy;
				window_draw (app, x, y, 468 - ofs_x, 144, 1, 3, 100, 100);
				__setColor (app, 16777215);
				_fillRect (x + 396 - ofs_x + 0, y + 10, 4, 124);
				// Once scr_hensu[1] reaches 90, a gauge of scr_hensu[554] out of 100 is shown. The
				// icon uses patterns 336/337 when the value is exactly 100 and 334/335 otherwise;
				// below 90, only the 334/335 icon is drawn, 24 pixels higher.
				if (app.scr_hensu [1] >= 90) {
					draw_ptn (app, 343, x + 418 - ofs_x, y + 16);
					if (app.scr_hensu [554] == 100) {
						// sysTim % 30 / 15 is 0 for 15 ticks and then 1 for 15 ticks, so the icon
						// alternates between two patterns.
						draw_ptn (app, (336 + (app.sysTim % 30 / 15)), x + 406 - ofs_x, y + 62);
					} else {
						draw_ptn (app, (334 + (app.sysTim % 30 / 15)), x + 406 - ofs_x, y + 62);
					}
					stat_gage_draw (app, (int)app.scr_hensu [554], 100, x + 403 - ofs_x, y + 36, 2);
				} else {
					draw_ptn (app, (334 + (app.sysTim % 30 / 15)), x + 406 - ofs_x, y + 62 - 24);
				}
			}
		} else if (mode == 7) {
			// Mode 7 uses the same centred three-column layout as party_stat_draw, with no
			// highlight.
			ox = 356 - (leader_num - 1) * 128;
			act_idx = -1;
			t = 6;
		} else {
			// Outside battle, the menu cursor position chooses the highlighted row. The x set here
			// is replaced inside the loop.
			act_idx = app.selCurPos;
			t = 6;
			x = 356 - (leader_num - 1) * 128;
		}
		for (int cnt = 0; cnt < t; cnt++) {
			i = cnt;
			ptn = 0;
			int chr = app.scr_hensu [1211 + i];
			bool dispFlg = false;
			
			if (mode == 7) {
				x = ox + (i % 3) * 256;
				y = 536;
				if(chr >= 0) {
					window_draw (app, x, y, 248, 96, 4, 11);
				}
				if (chr >= 0) {
					ply_stat_one_draw (app, x, y, i, mode, ptn);
				}

				continue;
			}

			// In phases 8 and 9, the start x is centred with a 126 step per leader. In other
			// phases, it follows the same left or right alignment as the backing window.
			if (app.btl_pha == 9 || app.btl_pha == 8) {
				ox = x = 356 - (leader_num - 1) * 126;
				y = 528;
			} else {
				ox = x = -screen_ofx;
				if (app.sys_save [61] != 0) {
					ox = x = 960 + screen_ofx - (468 - ofs_x);
					if (app.btl_pha == 6 || app.btl_pha == 7 || app.btl_pha == 49 || app.btl_pha == 51) {
						ox -= 101;
						x -= 101;
					}
				}
			}

			// In phases 8 and 9, each slot gets its own window 252 pixels apart by btl_chr_area;
			// with leader_num 2, ox is 230, and area 1 gives x 482. In other phases, rows stack 42
			// pixels apart inside the backing window, so area 2 gives y 576 when screen_ofy is 0.
			if (app.btl_pha == 9 || app.btl_pha == 8) {
				x = ox + app.btl_chr_area [i] * 252;
				window_draw (app, x, y, 248, 100, 1, 3, 100, 100);
			} else {
				y = 492 + screen_ofy + app.btl_chr_area [i] * 42;
			}

			// In phase 6, target_set_chk decides the highlight; otherwise only the acting player
			// lights, and only while act_chr_flg is set.
			if (app.btl_pha == 6) {
				if (target_set_chk (app, i) != 0) {
					dispFlg = true;
				}
			} else if (i < app.btl_ply_max) {
				/* パーティ */
				if (app.act_chr_flg && act_idx != -1 && i == act_idx) {
					dispFlg = true;
				}
			}
			if (dispFlg) {
				ptn = 1;
			}
			if (app.scr_hensu [1211 + i] >= 0) {
				ply_stat_one_draw (app, x, y, i, 1, ptn);
			}
		}
		// ply_stat_draw_flg counts down by one per call, only while it is positive and
		// not_flip_cnt is 0.
		if (app.ply_stat_draw_flg > 0 && app.not_flip_cnt == 0) {
			app.ply_stat_draw_flg--;
		}

	}

	/// <summary>
	/// Formats gold as a number with a full-width comma before every group of three digits, using
	/// the digit count from kazu_keta_get and the text from get_str_large_num. The text must have
	/// at least get_keta characters, or Substring throws ArgumentOutOfRangeException.
	/// </summary>
	private string zenkaku_kanma_kazu_chg (gameSystem.GameLib app, int gold) {
		int i, j;
		int get_keta = kazu_keta_get (app, gold);
		var s = new System.Text.StringBuilder ();
		string str_num = get_str_large_num (app, (int)gold, 1);

		// The leading group holds get_keta % 3 digits. For "1234567", j is 1, so "1" and a comma
		// come first. When all digits fit in that group, as with 2 digits, no comma follows.
		j = get_keta % 3;
		if (j != 0) {
			s.Append (str_num.Substring (0, j));
			if (j != get_keta) {
				s.Append ("，");
			}
		}
		// Each pass copies three digits and adds a comma unless they are the last group. For
		// "1234567", i runs 1 and 4, which gives "1，234，567"; with 3 digits, j is 0 and the single
		// pass adds no comma.
		for (i = j; i < get_keta; i = i + 3) {
			s.Append (str_num.Substring (i, 3));
			if (i + 3 < get_keta) {
				s.Append ("，");
			}
		}
		return s.ToString ();
	}

	/// <summary>
	/// Draws one party member's panel contents: sprites with companions, HP gauge and number, and
	/// in battle the name and status icon. mode selects the data source and the layout.
	/// </summary>
	private void ply_stat_one_draw (gameSystem.GameLib app, int x, int y, int party_idx, int mode, int act_flg) {
		int i = 0, siz, hp, sp, hp_max, j, k, apsd, chr_pha = 0, n, t;
		int ofs = 0;
		int party_idx2;
		int jx = 0;
		string s;
		{
			// In mode 10, party_idx is itself the character number; in every other mode, it is a
			// slot looked up in scr_hensu[1211 + slot].
			if (mode == 10) {
				n = party_idx;
			} else if (mode == 1) {
				n = app.scr_hensu [1211 + party_idx];
			} else {
				n = app.scr_hensu [1211 + party_idx];
			}
			t = n;

			party_idx2 = tairetu_idx_get (app, n);
			hp = 0;
			if (n >= 0) {
				// Mode 10 reads the save slot at menu_csr, offset by save_item_chr_idx. Non-battle
				// modes other than 1 read field variables indexed by character. Otherwise, the
				// battle arrays are indexed by party_idx.
				if (mode == 10) {
					i = app.save_item_chr_idx;
					hp = sint_get2 (app, app.sav_tmp_dat [(int)app.menu_csr], 24 + i, 89 + i);
					sp = app.sav_tmp_dat [(int)app.menu_csr] [32 + i];
					hp_max = sint_get2 (app, app.sav_tmp_dat [(int)app.menu_csr], 48 + i, 97 + i);
					apsd = app.sav_tmp_dat [(int)app.menu_csr] [56 + i];
					party_idx2 = sav_tairetu_idx_get (app, n, (int)app.menu_csr);
					chr_pha = app.sav_tmp_dat [(int)app.menu_csr] [40 + i];
					k = app.sav_tmp_dat [(int)app.menu_csr] [16 + i] + 1;
					siz = 620 + n * 6;
					ofs = app.sav_tmp_dat [(int)app.menu_csr] [64 + i];
				} else if (mode != 1 && !app.battle_flg) {
					hp = sint_get2 (app, app.scr_hensu, 555 + n, 1276 + n);
					sp = app.scr_hensu [571 + n];
					hp_max = chr_para_get (app, n, 8);
					apsd = app.scr_hensu [579 + n] + app.scr_hensu [715 + n] + app.scr_hensu [891 + n];
					chr_pha = app.scr_hensu [1201 + n];
					k = app.scr_hensu [899 + n] + 1;
					siz = 620 + n * 6;
				} else {
					hp = btl_chr_hpw_get (app, party_idx);
					sp = app.btl_chr_sp_write [party_idx];
					hp_max = btl_chr_hpmax_get (app, party_idx);
					apsd = app.btl_chr_sp_max [party_idx];
					chr_pha = app.btl_chr_stat [party_idx];
					k = app.scr_hensu [899 + n] + 1;
				}
				if (mode == 10) {
					s = app.sav_tmp_dat_name [(int)app.menu_csr] [i];
				} else {
					s = get_chr_name (app, n);
				}
				// Mode 6 draws the member and up to three companions with no HP display, and adds
				// the cursor frame when act_flg is set.
				if (mode == 6) {
					jx = 0;
					i = nakama_kazu_get (app, n);
					// The animation frame comes from sysTim % 40, so it cycles every 40 ticks.
					int ni = chr_pat_get (app, 2 + n, 3, app.sysTim % 40);
					// The member sprite moves 16 pixels left per companion to keep the group
					// centred. With 2 companions, the member is at x+76 and the companions at
					// x+136 and x+196; with none, the member is at x+108.
					gchr_draw_chr (app, 0, x + 124 - 16 - i * 16, y + 34, (short)ni, 100, 100, 0, 0);
					for (j = 0; j < 3; j++) {
						// scr_hensu[4455] picks a block of nine entries at 4365, holding three per
						// character, and -1 marks an empty companion slot.
						if (app.scr_hensu [4365 + app.scr_hensu [4455] * 9 + (n * 3 + j)] != -1) {
							int chr = otomon_para_get (app, app.scr_hensu [4365 + app.scr_hensu [4455] * 9 + (n * 3 + j)], 22, -1);
							ni = chr_pat_get (app, chr, 3, app.sysTim % 40);
							gchr_draw_chr (app, chr_ptn_idx_tbl[chr][1], x + 124 - 16 - i * 16 + (jx + 1) * 60, y + 34, (short)ni, 100, 100, 0, 0);
							jx++;
						}
					}
					if (act_flg != 0) {
						window_draw (app, x + ofs, y, 130, 96, 262144, 0);
					}
				} else if (mode != 1 && mode != 7 && mode != 8) {
					int wofs = 0;
					i = 0;
					if (act_flg != 0 && app.sys_save [17] != 0) {
						i = 2;
					}
					if (mode != 10) {
						ofs = -1;
					}
					jx = 0;
					if (mode == 10) {
						// Mode 10 takes the companions from the save slot at offset 127, three per
						// character.
						i = sav_nakama_kazu_get (app, app.save_item_chr_idx);
						int ni = chr_pat_get (app, 2 + n, 3, app.sysTim % 40);
						gchr_draw_chr (app, 0, x + 124 - 16 - i * 16, y + 34, (short)ni, 100, 100, 0, 0);
						for (j = 0; j < 3; j++) {
							if (app.sav_tmp_dat [(int)app.menu_csr] [127 + app.save_item_chr_idx * 3 + j] != -1) {
								int chr = otomon_para_get (app, app.sav_tmp_dat [(int)app.menu_csr] [127 + app.save_item_chr_idx * 3 + j], 22, -1);
								ni = chr_pat_get (app, chr, 3, app.sysTim % 40);
								gchr_draw_chr (app, chr_ptn_idx_tbl[chr][1], x + 124 - 16 - i * 16 + (jx + 1) * 60, y + 34, (short)ni, 100, 100, 0, 0);
								jx++;
							}
						}

					} else {
						i = nakama_kazu_get (app, n);
						int ni = chr_pat_get (app, 2 + n, 3, app.sysTim % 40);
						gchr_draw_chr (app, 0, x + 124 - 16 - i * 16, y + 34, (short)ni, 100, 100, 0, 0);
						for (j = 0; j < 3; j++) {
							if (app.scr_hensu [4365 + app.scr_hensu [4455] * 9 + (n * 3 + j)] != -1) {
								int chr = otomon_para_get (app, app.scr_hensu [4365 + app.scr_hensu [4455] * 9 + (n * 3 + j)], 22, -1);
								ni = chr_pat_get (app, chr, 3, app.sysTim % 40);
								gchr_draw_chr (app, chr_ptn_idx_tbl[chr][1], x + 124 - 16 - i * 16 + (jx + 1) * 60, y + 34, (short)ni, 100, 100, 0, 0);
								jx++;
							}
						}

						// Pattern 34 marks the member whose number equals scr_hensu[1219].
						if (app.scr_hensu [1219] == n) {
							draw_ptn_sub (app, 34, x + 5, y + 6, 75, 75, 0);
						}
					}

					// HP is shown only outside modes 5 and 10, and only when the formation index
					// from tairetu_idx_get is below 3.
					if (mode != 10 && party_idx2 < 3 && mode != 5) {
						stat_gage_draw (app, hp, hp_max, x + 20 + wofs, y + 84, 0);
						__setColor (app, 16776960);
						drawString_sub (app, "HP", x + 20 + wofs, y + 64, 8);
						__setColor (app, 16777215);
						draw_kazu_str_sub (app, hp, 1, x + 100 + wofs, y + 64, 0, 8, (int)font_size / 2);
					}
				} else if (mode != 7) {
					// In battle, a member with btl_chr_flg bit 0x080000 set gets no row contents.
					if ((app.btl_chr_flg [party_idx] & 0x080000) == 0) {
						int ww = 0;
						{
							// btl_chr_flg2 bit 0x200000 makes the row show 0 HP, whatever the
							// stored value.
							if ((app.btl_chr_flg2 [party_idx] & 0x200000) != 0) {
								hp = 0;
							}

							int yy = 0, ww2 = 0;

							if (mode == 1) {
								// In phases 8 and 9, contents move 3 left and 2 down, and the
								// highlight bar is a fixed 240 wide. Elsewhere, the bar spans 256
								// + (136 - ofw), so it shrinks as the status window shrinks.
								if (app.btl_pha == 9 || app.btl_pha == 8) {
									yy = -3;
									ww2 = 2;
									if (act_flg != 0) {
										__setColor (app, 0x238BFF);
										_fillRect (x + 4, y + 14, 240, 34);
									}
								} else if (act_flg != 0) {
									__setColor (app, 0x238BFF);
									_fillRect (x + 4, y + 9, 256 + (136 - btl_stat_window_ofw_get (app)), 40);
								}
								if (party_idx2 < 3) {
									__setColor (app, 0xFFFFFF);
									drawString_sub (app, get_chr_name (app, n), x + 88 + yy, y + 13 + ww2, 1);
								}
								if (party_idx2 < 3) {
									stat_gage_draw (app, hp, hp_max, x + 176 + yy, y + 30 + ww2, 0);
									draw_ptn (app, 18, x + 176 + yy, y + 14 + ww2);
									// siz picks the number style: 3 at zero or negative HP, 1
									// below one fifth of max, and 0 otherwise. With hp_max 250,
									// the threshold is 50, so 49 gives 1 and 50 gives 0.
									siz = 0;
									if (hp <= 0) {
										siz = 3;
									} else if (hp_max / 5 > hp) {
										siz = 1;
									}
									draw_kazu_img (app, hp, 1, x + 232 + yy, y + 12 + ww2, siz, 1);
								}
							}
							// The status icon sits below the gauge in phases 8 and 9, and at the
							// right end of the row in other phases.
							if (mode == 1) {
								if (app.btl_pha == 9 || app.btl_pha == 8) {
									btl_stat_ptn_draw (app, party_idx, x + 124, y + 52, chr_pha);
								} else {
									btl_stat_ptn_draw (app, party_idx, x + 248, y + 9, chr_pha);
								}
							}
						}
					}
				} else {
					// Mode 7 draws only the member sprite, near the left edge.
					int ni = chr_pat_get (app, 2 + n, 3, app.sysTim % 40);
					gchr_draw_chr (app, 0, x + 124 - 120, y + 34, (short)ni, 100, 100, 0, 0);
				}
			}
		}
	}

	/// <summary>
	/// Counts how many of the numbered flags 1 to 108 in the scr_hensu bit field at 3751
	/// sint_bit_get reports as nonzero.
	/// </summary>
	private int nakama_kanyuu_kazu_get (gameSystem.GameLib app) {
		int i, r = 0;
		for (i = 0; i < 108; i++) {
			if (sint_bit_get (app, app.scr_hensu, 3751, 8, (i + 1)) != 0) {
				r = r + 1;
			}
		}
		return r;
	}


	/// <summary>
	/// Counts the filled entries in the nine-entry companion block chosen by scr_hensu[4455]; a
	/// value of 2 there covers scr_hensu[4383] to scr_hensu[4391].
	/// </summary>
	private int all_nakama_kazu_get (gameSystem.GameLib app) {
		int i, r = 0;
		for (i = 0; i < 9; i++) {
			if (app.scr_hensu [4365 + app.scr_hensu [4455] * 9 + i] != -1) {
				r = r + 1;
			}
		}
		return r;
	}

	/// <summary>
	/// Counts the filled companion entries for one character; chr values 0 to 2 stay inside the
	/// nine-entry block.
	/// </summary>
	private int nakama_kazu_get (gameSystem.GameLib app, int chr) {
		int i, r = 0;
		for (i = 0; i < 3; i++) {
			if (app.scr_hensu [4365 + app.scr_hensu [4455] * 9 + (chr * 3 + i)] != -1) {
				r = r + 1;
			}
		}
		return r;
	}

	/// <summary>
	/// Counts the filled companion entries for one character in the save slot at menu_csr, starting
	/// at offset 127.
	/// </summary>
	private int sav_nakama_kazu_get (gameSystem.GameLib app, int chr) {
		int i, r = 0;
		for (i = 0; i < 3; i++) {
			if (app.sav_tmp_dat [(int)app.menu_csr] [127 + (chr * 3 + i)] != -1) {
				r = r + 1;
			}
		}
		return r;
	}

	/// <summary>
	/// Returns the companion in the n_num-th filled entry, counting from 0 and skipping -1 entries,
	/// or ret when fewer are filled. For entries {-1, 40, 41}, n_num 1 returns 41 and n_num 2
	/// returns ret.
	/// </summary>
	private int nakama_no_get (gameSystem.GameLib app, int chr, int n_num, int ret = 0) {
		int i, r = 0;
		for (i = 0; i < 3; i++) {
			if (app.scr_hensu [4365 + app.scr_hensu [4455] * 9 + (chr * 3 + i)] != -1) {
				if (n_num == r) {
					ret = app.scr_hensu [4365 + app.scr_hensu [4455] * 9 + (chr * 3 + i)];
					break;
				}
				r = r + 1;
			}
		}
		return ret;
	}


	/// <summary>
	/// Fills app.have_item_list with the items that fit equipment mode for soubi_chr, where
	/// soubi_chr -1 accepts any character. Mode 0 stores weapon inventory positions; other modes
	/// store item numbers.
	/// </summary>
	private void soubi_list_set (gameSystem.GameLib app, int soubi_chr, int mode) {
		int i, j, k;
		int na = 0;
		// Mode 0 tests bit 0x1, mode 1 tests 0x40, modes 2 and 3 test 0x80 and mode 4 tests 0x100.
		// soubi_chr 5 or above switches to 0x100.
		j = item_type_tbl [soubi_type_tbl [mode]];
		if (soubi_chr >= 5) {
			j = 256;
		}
		app.have_item_list_max = 0;
		// 9999 is put first only when the slot already holds equipment, and na keeps it out of the
		// sort.
		if (app.scr_hensu [soubi_idx_tbl [mode] + soubi_chr] != -1) {
			app.have_item_list [app.have_item_list_max++] = 9999;
			na = 1;
		}
		if (mode == 0) {
			for (i = 0; i < get_now_wep_have_max (app); i++) {
				if (app.scr_hensu [1860 + i] != -1) {
					// The low byte of a weapon inventory entry, plus 80, gives its item_dat_tbl
					// row.
					k = (ushort)(app.scr_hensu [1860 + i] & 0xFF) + 80;
					if ((item_dat_tbl [k] [0] & j) != 0) {
						// Column 3 must have the bit for soubi_chr set, unless soubi_chr is -1.
						if (soubi_chr == -1 || (item_dat_tbl [k] [3] & (1 << soubi_chr)) != 0) {
							app.have_item_list [app.have_item_list_max++] = (short)i;
						}
					}
				}
			}
			// Sorts only the weapon entries after the optional 9999 head.
			wep_sort_list (app, app.have_item_list, na, app.have_item_list_max);
		} else {
			// Other modes scan items 0 to 219 and keep those with a positive count in scr_flg[720
			// + item].
			for (i = 0; i < 220; i++) {
				if (app.scr_flg [720 + i] > 0) {
					if ((item_dat_tbl [i] [0] & j) != 0) {
						if (soubi_chr == -1 || (item_dat_tbl [i] [3] & (1 << soubi_chr)) != 0) {
							app.have_item_list [app.have_item_list_max++] = (short)i;
						}
					}
				}
			}
		}
	}


	/// <summary>
	/// Builds the same kind of list as soubi_list_set, with 9999 always first and no sort.
	/// soubi_chr must be a real character index here, because its bit in column 3 is always tested.
	/// </summary>
	private void soubi_list_set_sub (gameSystem.GameLib app, int soubi_chr, int mode) {
		int i, k;

		int j = item_type_tbl [soubi_type_tbl [mode]];

		app.have_item_list_max = 0;
		app.have_item_list [app.have_item_list_max++] = 9999;

		if (mode == 0) {
			for (i = 0; i < get_now_wep_have_max (app); i++) {
				if (app.scr_hensu [1860 + i] != -1) {
					k = (ushort)(app.scr_hensu [1860 + i] & 0xFF) + 80;
					if ((item_dat_tbl [k] [0] & j) != 0) {
						if ((item_dat_tbl [k] [3] & (1 << soubi_chr)) != 0) {
							// While the slot is equipped, the list keeps only items whose column 1
							// equals that of the equipped item, found by using the stored slot
							// value as an item_dat_tbl row.
							if (mode > 1 || app.scr_hensu [soubi_idx_tbl [mode] + soubi_chr] < 0 ||
								item_dat_tbl [k] [1] == item_dat_tbl [(ushort)app.scr_hensu [soubi_idx_tbl [mode] + soubi_chr]] [1]) {
								app.have_item_list [app.have_item_list_max++] = (short)i;
							}
						}
					}
				}
			}
		} else {
			for (i = 0; i < 220; i++) {
				if (app.scr_flg [720 + i] > 0) {
					if ((item_dat_tbl [i] [0] & j) != 0) {
						if ((item_dat_tbl [i] [3] & (1 << soubi_chr)) != 0) {
							if (mode > 1 || app.scr_hensu [soubi_idx_tbl [mode] + soubi_chr] < 0 ||
								item_dat_tbl [i] [1] == item_dat_tbl [(ushort)app.scr_hensu [soubi_idx_tbl [mode] + soubi_chr]] [1]) {
								app.have_item_list [app.have_item_list_max++] = (short)i;
							}
						}
					}
				}
			}
		}
	}


	/// <summary>
	/// Fills app.use_zoku_tbl for a character. In modes 0 and 2, it uses the distinct values of
	/// that character's four entries at scr_hensu[1025 + chr*4]; in other modes, it uses the fixed
	/// set 0, 1, 2; and for chr 5 or above, the list is empty.
	/// </summary>
	private void use_zoku_set (gameSystem.GameLib app, int chr, int mode) {
		int i, j;
		int[] tbl = new int[] {1025, 1026, 1027, 1028};
		app.use_zoku_max = 0;
		if (chr < 5) {
			if (mode == 0 || mode == 2) {
				for (i = 0; i < 4; i++) {
					// Skips -1 entries and values already listed, so the order of first appearance
					// is kept: entries {3, -1, 3, 5} give {3, 5} with use_zoku_max 2.
					if (app.scr_hensu [tbl [i] + chr * 4] != -1) {
						for (j = 0; j < app.use_zoku_max; j++) {
							if (app.use_zoku_tbl [j] == app.scr_hensu [tbl [i] + chr * 4]) {
								break;
							}
						}
						if (j == app.use_zoku_max) {
							app.use_zoku_tbl [app.use_zoku_max++] = app.scr_hensu [tbl [i] + chr * 4];
						}
					}
				}
				i = btl_tidx_get (app, chr);
			} else {
				app.use_zoku_max = 0;
				app.use_zoku_tbl [app.use_zoku_max++] = 0;
				app.use_zoku_tbl [app.use_zoku_max++] = 1;
				app.use_zoku_tbl [app.use_zoku_max++] = 2;
			}
		} else {
			app.use_zoku_max = 0;
		}
	}

	/// <summary>
	/// Rebuilds the item list for selGrp through item_list_make, then pulls the cursor itemIdx and
	/// the page start itemIdxSta back inside the new count. A page shows dsp rows of retu columns.
	/// </summary>
	private void item_reset (gameSystem.GameLib app, int dsp, int retu, int mode) {
		int i;
		int[] itemX = new int[]{0, 1, 2, 3, 4};

		app.have_item_list_max = 0;

		item_list_make (app, itemX[(int)app.selGrp]);

		if (mode == 0) {
			if (retu == 1) {
				i = app.have_item_list_max;
			} else {
				// Rounds the count up to whole rows; 7 items with retu 2 give 8.
				i = (app.have_item_list_max + (retu - 1)) / retu * retu;
			}
			// When the rounded count fits on one page, only a cursor that sits one past the last
			// item steps back by one.
			if (i < dsp * retu) {
				// 減っている場合
				if (app.itemIdx > 0 && app.itemIdx == app.have_item_list_max) {
					app.itemIdx = app.itemIdx - 1;
				}
			} else {
				// 増えている場合
				if (app.itemIdxSta + dsp * retu >= i) {
					// When the page overruns the list and the count fills its last row, the view
					// and the cursor scroll back one row. With dsp 4, retu 2, a count of 10 and
					// itemIdxSta 4, the end is 12 ≥ 10, so itemIdxSta becomes 2 and itemIdx drops
					// by 2.
					if (app.itemIdxSta + dsp * retu != i) {
						if (app.have_item_list_max % retu == 0) {
							app.itemIdxSta = app.itemIdxSta - retu;
							app.itemIdx = app.itemIdx - retu;
						}
					}
					if (app.itemIdx > 0 && app.itemIdx >= app.have_item_list_max) {
						app.itemIdx = app.itemIdx - 1;
					}
				}
			}
		} else {
			// 削除の場合
			if (app.have_item_list_max <= dsp * retu) {
				// In mode 1 and above, a list that fits one page resets the view to the top.
				app.itemIdxSta = 0;
			} else if (app.itemIdxSta + (dsp * retu) > app.have_item_list_max) {
				// Snaps the view to the last whole page. With a page of 8, a count of 16 and
				// itemIdxSta 12, it snaps to 16, which equals the count, so it backs up to 8 and
				// the cursor steps back one.
				app.itemIdxSta = app.have_item_list_max / (dsp * retu) * (dsp * retu);
				if (app.itemIdxSta == app.have_item_list_max) {
					app.itemIdxSta = app.itemIdxSta - (dsp * retu);
					app.itemIdx = app.itemIdx - 1;
				}
			}
			// Clamps the cursor below the count; with an empty list, the cursor is left as it is.
			while (app.have_item_list_max > 0 && app.itemIdx >= app.have_item_list_max) {
				app.itemIdx = app.itemIdx - 1;
			}

		}
	}

	/// <summary>
	/// Returns how many of an item the party has: the stock count, plus, when flg is 0 and the item
	/// carries mask bits 1, 2, 4 or 256, the copies currently equipped. Negative item numbers give
	/// 0.
	/// </summary>
	private int get_have_item_num (gameSystem.GameLib app, int item_no, int flg) {
		int i, j, k, l;
		int jj;
		int kk = 0;

		if(item_no < 0) {
			return 0;
		}
		
		// Items below 220 are counted in scr_flg[720 + item], and later ones from scr_flg[600];
		// item 230, for example, reads scr_flg[610].
		if (item_no < 220) {
			kk = app.scr_flg [720 + item_no];
		} else {
			kk = app.scr_flg [600 + item_no - 220];
		}

		// Picks the equipment table: 675 by default, 683 for bit 2 and 691 for bit 4. Bit 2 is
		// tested first, so it wins when both are set.
		if ((item_dat_tbl [item_no] [0] & (1 + 2 + 4 + 256)) != 0 && flg == 0) {
			int y;
			jj = 675;
			if ((item_dat_tbl [item_no] [0] & 0x02) != 0) {
				jj = 683;
			} else if ((item_dat_tbl [item_no] [0] & 0x04) != 0) {
				jj = 691;
			}

			// Walks the party list at scr_hensu[430], up to six members, and stops at the first
			// negative entry.
			for(int cnt = 0; cnt < 6; cnt++){
				y = cnt;
				if (app.scr_hensu [430 + y] < 0) {
					break;
				}
				if (app.scr_hensu [jj + app.scr_hensu [430 + y]] == item_no) {
					kk += 1;
				}
				// Items from the 691 table are also counted in the tables at 627 and 755 for each
				// member.
				if (jj == 691) {
					if (app.scr_hensu [627 + app.scr_hensu [430 + y]] == item_no) {
						kk += 1;
					}
					if (app.scr_hensu [755 + app.scr_hensu [430 + y]] == item_no) {
						kk += 1;
					}
				}
			}
			// Items with bit 256 also count matches in the three entries at scr_hensu[696].
			if ((item_dat_tbl [item_no] [0] & 256) != 0) {
				for(int cnt = 0; cnt < 3; cnt++){
					k = cnt;
					if (app.scr_hensu [696 + k] == item_no) {
						kk += 1;
					}
				}
			}
		}
		return kk;
	}

	private int bos_pal_num_get (gameSystem.GameLib app, int img_no, int pal_ofs) {
		int chr = -1;
		return chr;
	}

	/// <summary>
	/// Returns true only while scr_msg_wait is 3 or mov_next_flg is set, and then only if no
	/// movement is active, or if the player is in the movement table and num is the player.
	/// </summary>
	private bool move_play_chk (gameSystem.GameLib app, int num) {
		if (app.scr_msg_wait == 3 || app.mov_next_flg == true) {
			if (app.move_act_flg == 0 || (move_chr_chk (app, app.plyIdx) >= 0 && num == app.plyIdx)) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Under the same gate, returns true when any movement is active or num already holds a
	/// movement slot.
	/// </summary>
	private bool move_char_chk (gameSystem.GameLib app, int num) {
		if (app.scr_msg_wait == 3 || app.mov_next_flg == true) {
			if (app.move_act_flg != 0 || move_chr_chk (app, num) >= 0) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Frees all 16 movement slots with -1, zeroes their per-slot state and resets the shared
	/// counters and event requests.
	/// </summary>
	private void move_chr_init (gameSystem.GameLib app) {
		for (int i = 0; i < 16; i++) {
			app.MoveChr [i] = -1;
			app.move_pos_idx [i] = 0;
			app.move_pos_cnt [i] = 0;
			app.move_lop_flg [i] = 0;
			app.move_wait_time [i] = 0;
			app.move_alpha_spd [i] = 0;
		}
		app.move_act_flg = app.move_chr_cnt = 0;
		app.move_lop_chr = -1;
		app.move_aft_eve = -1;
		app.npc_eve_req = -1;
	}


	/// <summary>
	/// Claims the first free movement slot for num and returns its index. It returns -1 when num is
	/// already registered, when a number below 190 has bit 0 of gchr_flg clear, or when all 16
	/// slots are taken.
	/// </summary>
	private int move_chr_make_idx_get (gameSystem.GameLib app, int num) {
		int i;
		if (move_chr_chk (app, num) == -1) {
			if (num < 190) {
				if ((app.gchr_flg [num] & 0x01) == 0) {
					return -1;
				}
			}
			for (i = 0; i < 16; i++) {
				if (app.MoveChr [i] == -1) {
					app.MoveChr [i] = num;
					app.move_chr_cnt = app.move_chr_cnt + 1;
					return i;
				}
			}
		}
		return -1;
	}

	/// <summary>
	/// Returns the slot that holds num, or -1 when none does.
	/// </summary>
	private int move_chr_chk (gameSystem.GameLib app, int num) {
		int i;
		for (i = 0; i < 16; i++) {
			if (app.MoveChr [i] == num) {
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// Frees every slot that holds num and recounts the slots still in use, which is why
	/// move_chr_cnt is reset to 0 first.
	/// </summary>
	private void move_chr_kill (gameSystem.GameLib app, int num) {
		int i;
		app.move_chr_cnt = 0;
		for (i = 0; i < 16; i++) {
			if (app.MoveChr [i] == num) {
				if (num < 190) {
					if (num == app.plyIdx) {
						if (app.worpWalk != 0) {
							app.worpWalk = 0;
						}
					}
					if (app.move_aft_eve == num) {
						app.npc_eve_req = app.move_aft_eve;
						app.move_aft_eve = -1;
					}
					// For numbers below 190, restores the speed saved for the slot and aligns the
					// move direction with the facing. A pending after-move event for this
					// character is moved to npc_eve_req.
					app.gchr_spd [num] = app.move_chr_spd_mem [i];
					app.gchr_move_muki [num] = app.gchr_muki [num];
				}
				app.MoveChr [i] = -1;
				app.move_pos_idx [i] = app.move_pos_cnt [i] = 0;
				app.move_alpha_spd [i] = 0;
			} else if (app.MoveChr [i] != -1) {
				app.move_chr_cnt = app.move_chr_cnt + 1;
			}
		}
		// When no slot remains in use, movement is marked inactive and the loop character is
		// cleared.
		if (app.move_chr_cnt == 0) {
			app.move_act_flg = 0;
			app.move_lop_chr = -1;
		}
	}

}

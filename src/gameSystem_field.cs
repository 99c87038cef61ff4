/*
 * Loads and holds the field-map data for gameSystem: static tables for map files, chip image
 * groups, the corner-sliding move checks, sky objects and vehicle positions, plus the warp fade
 * sequence, the event table and two map layers. A warp fade runs as a phase machine: efe_wait_set
 * picks a phase and starts its effect, and disp_efe_ctrl_sub is called per frame to count the
 * effect down and move to the next phase, doing any warp held in efe_wait_worp_* once the screen
 * is dark. make_eve_field_map_tbl fills eve_field_map_tbl from script data, and chk_event reads it
 * against the event flags at scr_flg[230 + event]. The two loaders clear their grids, then fill
 * them from the file row chosen by gctrl_map_idx_get, read through map_data_read into any_buff.
 */
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// フィールドマップ・イベント・ワールドマップ
/// </summary>
public partial class gameSystem
{
	// ************************************************
	// 定数（GameLib の初期値として使う）
	// ************************************************
	/// <summary>ワープ地点に乗っていない（now_worp_hit の初期値）</summary>
	public const int WORP_MSG_NO = 0;
	/// <summary>魔法陣を出していない（scr_mag_act の初期値、向き 0～3 とは別の値）</summary>
	public const int MAG_DIR_CLEAR = -1;
	/// <summary>スクリプトの文字サイズ指定 5（scr_font_size の初期値、-1 = 指定なし）</summary>
	public const int SCR_FONT_SIZE_5 = 5;
	/// <summary>%p 指定のメッセージＹ位置の初期値（480 + screen_ofy からの距離、通常位置と同じ）</summary>
	public const int SCR_MSG_USER_Y = KEY_DIR_11;

	/// <summary>
	/// スクリプトの BGM 記憶（コード 9997 / %M97 で覚え、9996 / %M96 で鳴らし直す）
	/// </summary>
	private int scr_snd_memo;

	/// <summary>
	/// sin 0°～90°（1.0 = 65536）、91 個
	/// </summary>
	private static readonly int[] sin90_tbl = {
		0, 1144, 2287, 3430, 4572, 5712, 6850, 7987, 9121, 10252,
		11380, 12505, 13626, 14742, 15855, 16962, 18064, 19161, 20252, 21336,
		22415, 23486, 24550, 25607, 26656, 27697, 28729, 29753, 30767, 31772,
		32768, 33754, 34729, 35693, 36647, 37590, 38521, 39441, 40348, 41243,
		42126, 42995, 43852, 44695, 45525, 46341, 47143, 47930, 48703, 49461,
		50203, 50931, 51643, 52339, 53020, 53684, 54332, 54963, 55578, 56175,
		56756, 57319, 57865, 58393, 58903, 59396, 59870, 60326, 60764, 61183,
		61584, 61966, 62328, 62672, 62997, 63303, 63589, 63856, 64104, 64332,
		64540, 64729, 64898, 65048, 65177, 65287, 65376, 65446, 65496, 65526,
		65536,
	};

	// ************************************************
	// フィールドのシステム画像の切り出し（1行 = { x, y, 幅, 高さ }）
	// ************************************************
	/// <summary>set_005（パターン 0～477）</summary>
	private static readonly short[] sys00_ptn = Enumerable.Repeat(new short[] { 0, 0, 64, 64 }, 478).SelectMany(r => r).ToArray();
	/// <summary>set_006（パターン 478～485）</summary>
	private static readonly short[] sys01_ptn = Enumerable.Repeat(new short[] { 0, 0, 64, 64 }, 8).SelectMany(r => r).ToArray();

	// ************************************************
	// マップファイル
	// ************************************************
	/// <summary>
	/// マップ番号（gctrl_map_idx_get）ごとのファイル名。種類 0 = 地形パーツ、1 = 拡張パーツ、
	/// 2 = 拡張パーツ2、3 = スクロール停止範囲、4 = ワープ、5 = モンスター出現、6 = 予備、7 = 高さ。
	/// 空文字はファイルなし。
	/// </summary>
	private static readonly string[][] map_ptn_file_tbl = {
		new string[] { "map/map_000_0", "", "", "map/map_000_3", "map/map_000_4", "map/map_000_5", "", "map/map_000_7" },
		// マップ 2（魔寄せの野原）は同じ広い野原（119×39）に、x 10～19・y 0～13 のモンスター出現範囲（群れ 1）
		new string[] { "map/map_001_0", "", "", "map/map_000_3", "map/map_000_4", "map/map_001_5", "", "map/map_001_7" },
		// クリアデータのマップ（マップ KEY_DIR_15 と KEY_DIR_17、clear_save_make）は同じ広い野原（119×39）
		new string[] { "map/map_001_0", "", "", "map/map_000_3", "map/map_000_4", "", "", "map/map_001_7" },
		new string[] { "map/map_001_0", "", "", "map/map_000_3", "map/map_000_4", "", "", "map/map_001_7" },
	};

	/// <summary>
	/// マップパーツ画像名のグループ。グループ番号が MyukaTbl / KyukaTbl / map_ani_ofs_tbl /
	/// map_dmg_ptn_tbl の行番号になる（0 = 特別な床なし、1・2 = 初期地上マップ、3 = 戦闘マップ、
	/// 4 = クリアデータのマップ）。
	/// </summary>
	private static readonly string[][] map_png_name_tbl = {
		new string[] { "map/chip_000" },
		new string[] { },
		new string[] { },
		new string[] { },
		new string[] { "map/chip_001" },
	};

	/// <summary>
	/// ぬるぬる移動（角をすり抜ける）の調べ方。[向き 0～7][行] = { x, y, 向き }。
	/// 行 0 は向きへの 1 歩（斜めは横の 1 歩）。x が -1 の行は区切りで、y = -3 は「ここまでの候補が
	/// 空いていれば進む、空いていなければ次の候補」、y = -1 は最後の候補の終わり。
	/// base は cel_move_cnt 4（1 歩 15 ドット）、world は cel_move_cnt 6（1 歩 10 ドット）。
	/// </summary>
	private static readonly short[][][] nuru_chk_tbl_base = {
		new short[][] { new short[] { 15, 0, 0 }, new short[] { -1, -3, 0 }, new short[] { 0, -15, 1 }, new short[] { -1, -3, 0 }, new short[] { 0, 15, 3 }, new short[] { -1, -1, 0 } },
		new short[][] { new short[] { 0, -15, 1 }, new short[] { -1, -3, 1 }, new short[] { 15, 0, 0 }, new short[] { -1, -3, 1 }, new short[] { -15, 0, 2 }, new short[] { -1, -1, 1 } },
		new short[][] { new short[] { -15, 0, 2 }, new short[] { -1, -3, 2 }, new short[] { 0, -15, 1 }, new short[] { -1, -3, 2 }, new short[] { 0, 15, 3 }, new short[] { -1, -1, 2 } },
		new short[][] { new short[] { 0, 15, 3 }, new short[] { -1, -3, 3 }, new short[] { 15, 0, 0 }, new short[] { -1, -3, 3 }, new short[] { -15, 0, 2 }, new short[] { -1, -1, 3 } },
		new short[][] { new short[] { 15, 0, 0 }, new short[] { -1, -3, 4 }, new short[] { 0, -15, 1 }, new short[] { -1, -3, 4 }, new short[] { 15, 0, 0 }, new short[] { -1, -1, 4 } },
		new short[][] { new short[] { -15, 0, 2 }, new short[] { -1, -3, 5 }, new short[] { 0, -15, 1 }, new short[] { -1, -3, 5 }, new short[] { -15, 0, 2 }, new short[] { -1, -1, 5 } },
		new short[][] { new short[] { -15, 0, 2 }, new short[] { -1, -3, 6 }, new short[] { 0, 15, 3 }, new short[] { -1, -3, 6 }, new short[] { -15, 0, 2 }, new short[] { -1, -1, 6 } },
		new short[][] { new short[] { 15, 0, 0 }, new short[] { -1, -3, 7 }, new short[] { 0, 15, 3 }, new short[] { -1, -3, 7 }, new short[] { 15, 0, 0 }, new short[] { -1, -1, 7 } },
	};

	/// <summary>
	/// Same layout and candidate order as nuru_chk_tbl_base with 10-dot steps, so the two tables
	/// must change together; for direction 1 the candidates are (0,-10), then (10,0), then (-10,0).
	/// </summary>
	private static readonly short[][][] nuru_chk_tbl_world = {
		new short[][] { new short[] { 10, 0, 0 }, new short[] { -1, -3, 0 }, new short[] { 0, -10, 1 }, new short[] { -1, -3, 0 }, new short[] { 0, 10, 3 }, new short[] { -1, -1, 0 } },
		new short[][] { new short[] { 0, -10, 1 }, new short[] { -1, -3, 1 }, new short[] { 10, 0, 0 }, new short[] { -1, -3, 1 }, new short[] { -10, 0, 2 }, new short[] { -1, -1, 1 } },
		new short[][] { new short[] { -10, 0, 2 }, new short[] { -1, -3, 2 }, new short[] { 0, -10, 1 }, new short[] { -1, -3, 2 }, new short[] { 0, 10, 3 }, new short[] { -1, -1, 2 } },
		new short[][] { new short[] { 0, 10, 3 }, new short[] { -1, -3, 3 }, new short[] { 10, 0, 0 }, new short[] { -1, -3, 3 }, new short[] { -10, 0, 2 }, new short[] { -1, -1, 3 } },
		new short[][] { new short[] { 10, 0, 0 }, new short[] { -1, -3, 4 }, new short[] { 0, -10, 1 }, new short[] { -1, -3, 4 }, new short[] { 10, 0, 0 }, new short[] { -1, -1, 4 } },
		new short[][] { new short[] { -10, 0, 2 }, new short[] { -1, -3, 5 }, new short[] { 0, -10, 1 }, new short[] { -1, -3, 5 }, new short[] { -10, 0, 2 }, new short[] { -1, -1, 5 } },
		new short[][] { new short[] { -10, 0, 2 }, new short[] { -1, -3, 6 }, new short[] { 0, 10, 3 }, new short[] { -1, -3, 6 }, new short[] { -10, 0, 2 }, new short[] { -1, -1, 6 } },
		new short[][] { new short[] { 10, 0, 0 }, new short[] { -1, -3, 7 }, new short[] { 0, 10, 3 }, new short[] { -1, -3, 7 }, new short[] { 10, 0, 0 }, new short[] { -1, -1, 7 } },
	};

	// ************************************************
	// マップ上のオブジェクト（雲・岩）
	// ************************************************
	/// <summary>
	/// [番号][0 = 出現Ｘ、1 = パターン、2 = 移動量Ｘ、3 = 移動量Ｙ（1 ドット = 65535）]。
	/// 0～7 は種類 0・3（srnd &amp; 7）、8～15 は種類 2 の雲（+ srnd &amp; 7）。
	/// </summary>
	private static readonly int[,] top_obj_make_tbl = {
		{   60, 0, 0, 65535 },
		{  180, 0, 0, 65535 },
		{  300, 0, 0, 65535 },
		{  420, 0, 0, 65535 },
		{  540, 0, 0, 65535 },
		{  660, 0, 0, 65535 },
		{  780, 0, 0, 65535 },
		{  900, 0, 0, 65535 },
		{   60, 0, -32767, 32767 },
		{  180, 0, -32767, 32767 },
		{  300, 0, -32767, 32767 },
		{  420, 0, -32767, 32767 },
		{  540, 0, -32767, 32767 },
		{  660, 0, -32767, 32767 },
		{  780, 0, -32767, 32767 },
		{  900, 0, -32767, 32767 },
	};

	/// <summary>
	/// 種類 2 の雲の揺れ。[ptn の上位 8 ビット 0～7][0 = α、1 = 縦倍率、2 = 横倍率][0 = 始め、1 = 中間、2 = 周期]
	/// </summary>
	private static readonly int[,,] kumo2_ctrl_tbl = {
		{ { 100, 100, 60 }, { 100, 100, 60 }, { 100, 100, 60 } },
		{ { 100, 100, 60 }, { 100, 100, 60 }, { 100, 100, 60 } },
		{ { 100, 100, 60 }, { 100, 100, 60 }, { 100, 100, 60 } },
		{ { 100, 100, 60 }, { 100, 100, 60 }, { 100, 100, 60 } },
		{ { 100, 100, 60 }, { 100, 100, 60 }, { 100, 100, 60 } },
		{ { 100, 100, 60 }, { 100, 100, 60 }, { 100, 100, 60 } },
		{ { 100, 100, 60 }, { 100, 100, 60 }, { 100, 100, 60 } },
		{ { 100, 100, 60 }, { 100, 100, 60 }, { 100, 100, 60 } },
	};

	/// <summary>種類 2 の雲の色（[scr_hensu[460] - 1]、0xRRGGBB）</summary>
	private static readonly int[] kumo2_col_tbl = Enumerable.Repeat(0xffffff, KEY_DIR_19).ToArray();

	/// <summary>
	/// エリア別の画面塗りつぶし。1 行 = { フラグ番号（-1 = 常に）, マップ番号, 色 0xRRGGBB, 濃さ %,
	/// alpha_mode, エリア番号... }。塗りつぶすエリアはない。
	/// </summary>
	private static readonly int[][] top_half_area_tbl = new int[0][];

	// ************************************************
	// 乗り物（船・飛行船・飛竜）
	// ************************************************
	/// <summary>乗り物ごとの訪問フラグ番号（0 = 一覧、1 = 船、2 = 飛行船、3 = 飛竜）</summary>
	private static readonly int[] world_ride_map_flg_idx_tbl = { -1, KEY_SENSOR_INIT, 58, 65 };

	/// <summary>
	/// 乗り物の位置の保存先。[乗り物 * 2 + 0/1] = 位置Ｘ/Ｙの変数番号、[3 * 2 + 乗り物] = 向きのフラグ番号
	/// （乗り物 0 = 船、1 = 飛行船、2 = 飛竜）。-1 は保存しない。
	/// </summary>
	private static readonly int[] world_ride_pos_idx_tbl = {
		414, 415,
		405, 406,
		-1, -1,
		KEY_DIR_25, KEY_DIR_26, KEY_DIR_17,
	};

	/// <summary>
	/// リドマップ情報設定（world_ride_pos_get の逆）
	/// </summary>
	/// <param name="app">アプリケーションのシステム情報</param>
	/// <param name="mode">0=船、1=飛行船、2=飛竜</param>
	/// <param name="pos_mode">0=位置X、1=位置Y、2=向き</param>
	/// <param name="value">値</param>
	private void world_ride_pos_set(GameLib app, int mode, int pos_mode, int value)
	{
		// Index into world_ride_pos_idx_tbl; a -1 entry means the value is not stored.
		int idx;

		// Nothing is stored unless get_now_world returns 0 or less.
		if (get_now_world(app) <= 0)
		{
			if (pos_mode != 2)
			{
				// X/Y slots are two per vehicle: mode 1, pos_mode 1 gives entry 3, which is
				// variable 406.
				idx = world_ride_pos_idx_tbl[mode * 2 + pos_mode];
				if (idx != -1)
				{
					// The value is cast to short, so only values in short range survive unchanged.
					app.scr_hensu[idx] = (short)value;
				}
			}
			else
			{
				// Direction flags sit after the six X/Y entries, at entry 6 + mode; mode 0 uses
				// KEY_DIR_25.
				idx = world_ride_pos_idx_tbl[3 * 2 + mode];
				if (idx != -1)
				{
					// Only the low two bits are replaced and the other bits kept: a flag of 6
					// (binary 110) with value 1 becomes 5 (binary 101), and value 5 is cut to 1.
					app.scr_flg[idx] = (sbyte)((app.scr_flg[idx] & ~0x3) | (value & 0x3));
				}
			}
		}
	}

	// ************************************************
	// 画面演出
	// ************************************************
	/// <summary>
	/// 画面演出を 1 コマ進める。残り時間が 0 になると efe_draw_flg に 0x80 を立てて true を返す
	/// （終わっている演出も true）。ワープ待ち（efe_wait_pha 1・3）の演出が終わったら次へ進める。
	/// </summary>
	private bool disp_efe_ctrl_sub(GameLib app)
	{
		// Stays false when no effect is set, so the phase step below can still run with
		// efe_draw_flg at 0.
		bool end = false;

		if (app.efe_draw_flg != 0)
		{
			// Bit 0x80 marks the effect as finished; after that the timer is no longer touched.
			if ((app.efe_draw_flg & 0x80) == 0)
			{
				// A redraw is requested on every frame while the effect runs.
				app.map_rewrite_flg = 1;
				if (app.efe_draw_time > 0)
				{
					app.efe_draw_time--;
				}
				// A time of 1 is decremented to 0 and finishes on the same call; a time already at
				// 0 finishes on the first call.
				if (app.efe_draw_time <= 0)
				{
					app.efe_draw_flg |= 0x80;
				}
			}
			// True for an effect that finished on an earlier frame too.
			end = (app.efe_draw_flg & 0x80) != 0;
		}

		// ワープ待ちの演出は主の演出（efe_wait_set で重ね用の演出を消してある）
		if ((app.efe_wait_pha == 1 || app.efe_wait_pha == 3) && app.efe_fade_draw_flg == 0 && (end || app.efe_draw_flg == 0))
		{
			// Phase 1 (dark) or 3 (brightening) advances only when no overlay fade is drawing and
			// the main effect has finished or is absent.
			if (app.efe_wait_pha == 1)
			{
				// 暗転が終わった: 待たせていた同じマップ内のワープをする
				app.efe_wait_pha = 0;
				// An X of -1 means no warp is held.
				if (app.efe_wait_worp_x != -1)
				{
					chara_worp(app, app.efe_wait_worp_x, app.efe_wait_worp_y, app.efe_wait_worp_muki);
					// Reset so the held warp is not done a second time.
					app.efe_wait_worp_x = -1;
				}
				// マップを読み直すときは読み込みの後で明るくする
				efe_wait_set(app, (app.scr_hensu[257] != 0) ? 2 : 3);
			}
			else
			{
				// Brightening done: back to phase 0.
				efe_wait_set(app, 0);
			}
		}

		return end;
	}

	/// <summary>
	/// ワープの画面演出待ち（efe_wait_pha）を設定する。
	/// 0 = 終わり、1 = 暗転して待つ（この間の chara_worp は efe_wait_worp_* に預ける）、
	/// 2 = マップ読み込みの後で明るくする、3 = 明るくして待つ。
	/// </summary>
	/// <param name="app">アプリケーションのシステム情報</param>
	/// <param name="mode">次の待ち</param>
	private void efe_wait_set(GameLib app, int mode)
	{
		switch (mode)
		{
			case 1:
				app.efe_wait_pha = 1;
				// Any warp held from an earlier fade is dropped when a new darkening starts.
				app.efe_wait_worp_x = -1;
				// Both flags are cleared so the new effect starts fresh and the completion test in
				// disp_efe_ctrl_sub is not held back by an old overlay fade.
				app.efe_draw_flg = app.efe_fade_draw_flg = 0;
				efe_set(app, 14, 8, 0, 0, 0);	// 暗くなる
				break;
			case 2:
				app.efe_wait_pha = 2;
				// No effect is started, and disp_efe_ctrl_sub advances only phases 1 and 3, so
				// phase 2 lasts until efe_wait_set is called again.
				app.efe_draw_flg = app.efe_fade_draw_flg = 0;
				break;
			case 3:
				app.efe_wait_pha = 3;
				app.efe_draw_flg = app.efe_fade_draw_flg = 0;
				efe_set(app, KEY_DIR_SC_DN, 8, 0, 0, 0);	// 明るくなる
				break;
			// Mode 0 and any unknown mode end the wait; efe_fade_draw_flg is left as it is here.
			default:
				app.efe_wait_pha = 0;
				app.efe_draw_flg = 0;
				break;
		}
		// Every call requests a redraw, including mode 0.
		app.map_rewrite_flg = 1;
	}

	// ************************************************
	// イベント表
	// ************************************************
	/// <summary>
	/// イベント表を空にする（起動時）
	/// </summary>
	private void init_eve_field_map_tbl(GameLib app)
	{
		// 種類は chk_event の mode（0 = 掲示板、4 = フィールドマップ）
		eve_field_map_tbl = new short[5][][];
		// Five kinds, indices 0 to 4, matching the kind values make_eve_field_map_tbl keeps.
		for (int i = 0; i < eve_field_map_tbl.Length; i++)
		{
			// Empty arrays rather than null, so the Length checks in chk_event and
			// make_eve_field_map_tbl work before any data is loaded.
			eve_field_map_tbl[i] = new short[0][];
		}
	}

	/// <summary>
	/// イベント表を消す（スクリプトの読み直し、タイトルへ戻るとき）
	/// </summary>
	private void delete_eve_field_map_tbl(GameLib app)
	{
		// Rebuilding instead of setting null leaves every kind present and empty, so lookups
		// return 9999 until the table is filled again.
		init_eve_field_map_tbl(app);
	}

	/// <summary>
	/// スクリプトのラベル位置 idx からイベント表を作る（スクリプトコード 46、c = 0）。
	/// データは 2 バイト（リトルエンディアン）の値の並び:
	/// 種類, 番号, 個数, イベント番号 × 個数 を繰り返し、種類 0xffff で終わる。
	/// 同じ種類・番号の表は置き換える。
	/// </summary>
	private void make_eve_field_map_tbl(GameLib app, int idx)
	{
		int kind, no, cnt, i;
		short[] list;

		// The table is also created on first use if init_eve_field_map_tbl has not run.
		if (eve_field_map_tbl == null)
		{
			init_eve_field_map_tbl(app);
		}

		// Each pass needs the 2-byte kind field inside scr_data; a negative idx reads nothing.
		while (idx >= 0 && idx + 2 <= app.scr_data.Length)
		{
			kind = get_scr_code(app, idx, 3);
			if (kind == 0xffff)
			{
				break;
			}
			no = get_scr_code(app, idx + 2, 3);
			cnt = get_scr_code(app, idx + 4, 3);
			// Skips the 6-byte header; kind 4, no 2, count 2, events 10 and 11 stores {10, 11} at
			// [4][2] and moves idx on by 6 + 4 = 10.
			idx += 6;

			// A count of 0 stores an empty list, which chk_event treats as having no event.
			list = new short[cnt];
			for (i = 0; i < cnt; i++)
			{
				list[i] = (short)get_scr_code(app, idx, 3);
				idx += 2;
			}

			// Kinds of 5 or more are still read past but not stored.
			if (kind < eve_field_map_tbl.Length)
			{
				if (no >= eve_field_map_tbl[kind].Length)
				{
					// Growing the array leaves the skipped numbers null; chk_event checks for
					// null.
					Array.Resize(ref eve_field_map_tbl[kind], no + 1);
				}
				// A repeated kind and number replaces the earlier list.
				eve_field_map_tbl[kind][no] = list;
			}
		}
	}

	/// <summary>
	/// 今のイベント番号を返す。表 [mode][no] のイベントを順に見て、終わっていない
	/// （フラグ 230 + 番号が 0 の）最初のイベント。ないときは 9999。
	/// </summary>
	/// <param name="app">アプリケーションのシステム情報</param>
	/// <param name="mode">0=掲示板、4=フィールドマップ</param>
	/// <param name="no">掲示板番号またはマップ番号</param>
	/// <returns>イベント番号（0～169）、なしは 9999</returns>
	private short chk_event(GameLib app, int mode, int no)
	{
		short[] list;

		// Any mode or number outside the table, or an unset entry, gives 9999.
		if (eve_field_map_tbl != null && mode >= 0 && mode < eve_field_map_tbl.Length
			&& no >= 0 && no < eve_field_map_tbl[mode].Length && eve_field_map_tbl[mode][no] != null)
		{
			list = eve_field_map_tbl[mode][no];
			for (int i = 0; i < list.Length; i++)
			{
				// Values outside 0 to 169 are skipped; with list {10, 11}, scr_flg[240] = 1 and
				// scr_flg[241] = 0 the result is 11.
				if (list[i] >= 0 && list[i] < 170 && app.scr_flg[230 + list[i]] == 0)
				{
					return list[i];
				}
			}
		}
		return 9999;
	}

	// ************************************************
	// マップ読み込み
	// ************************************************
	/// <summary>
	/// マップの拡張パーツ（種類 1 → map_ex_data、種類 2 → map_ex2_data）を読み込む。
	/// 形式は地形パーツ（種類 0）と同じ: 幅, 高さ（2 バイトずつ）、パーツ番号 × 幅 × 高さ（2 バイト、
	/// 0xffff = なし）。ファイルのないマップはどこも -1（なし）。
	/// map_ex_data_hit には当たり判定用に chgWlk で変換した値を入れる。
	/// </summary>
	private void map_ex_ptn_tbl_get(GameLib app, int map_no, int pla_no)
	{
		// Row of map_ptn_file_tbl for this map and place.
		int idx = gctrl_map_idx_get(app, map_no, pla_no);
		int i, j, w, h, size, pos, code;

		// map_ex2_data and map_ex_data_hit are cleared with map_ex_data's bounds, so all three
		// grids must share its shape.
		for (i = 0; i < app.map_ex_data.Length; i++)
		{
			for (j = 0; j < app.map_ex_data[i].Length; j++)
			{
				// Cells that the file does not cover stay at -1 (none).
				app.map_ex_data[i][j] = -1;
				app.map_ex2_data[i][j] = -1;
				app.map_ex_data_hit[i][j] = -1;
			}
		}

		for (int type = 1; type <= 2; type++)
		{
			// An empty name in the row means that layer has no file.
			if (map_ptn_file_tbl[idx][type].Length == 0)
			{
				continue;
			}
			size = map_data_read(app, type, idx, app.any_buff);
			// Fewer than 4 bytes means no full width/height header, so the layer stays empty.
			if (size < 4)
			{
				continue;
			}
			// Width and height come from the low byte of each 2-byte field.
			w = app.any_buff[0] & 0xff;
			h = app.any_buff[2] & 0xff;
			pos = 4;
			// Grids are indexed [x][y], rows of width w in file order.
			for (j = 0; j < h; j++)
			{
				// pos + 1 < size makes sure both bytes of a code are inside the data read.
				for (i = 0; i < w && pos + 1 < size; i++)
				{
					// Little-endian: bytes 0x34, 0x02 give 0x0234 = 564.
					code = ((app.any_buff[pos + 1] & 0xff) << 8) | (app.any_buff[pos] & 0xff);
					pos += 2;
					// Codes of 1500 or more are left as -1 like 0xffff, which also keeps the
					// chgWlk lookup below within those codes.
					if (code == 0xffff || code >= 1500)
					{
						continue;
					}
					if (type == 1)
					{
						app.map_ex_data[i][j] = (short)code;
						// Only layer 1 has a walk-hit value; layer 2 is never used for the hit
						// grid.
						app.map_ex_data_hit[i][j] = app.chgWlk[code];
					}
					else
					{
						app.map_ex2_data[i][j] = (short)code;
					}
				}
			}
		}
	}

	/// <summary>
	/// マップのモンスター出現データ（種類 5）を読み込む。形式: 幅, 高さ（2 バイトずつ）、
	/// モンスターグループ番号 × 幅 × 高さ（1 バイト、0xff = 出ない）。
	/// ファイルのないマップはモンスターが出ない（map_emy_flg = 0）。
	/// </summary>
	private void map_emy_tbl_get(GameLib app, int map_no, int pla_no)
	{
		int idx = gctrl_map_idx_get(app, map_no, pla_no);
		int i, j, w = 0, h = 0, size, pos;

		// Spawning is off until a cell with a group is read.
		app.map_emy_flg = 0;
		for (i = 0; i < app.map_emy_data.Length; i++)
		{
			for (j = 0; j < app.map_emy_data[i].Length; j++)
			{
				app.map_emy_data[i][j] = -1;
			}
		}

		// Column 5 of the file row is the spawn file.
		if (map_ptn_file_tbl[idx][5].Length > 0)
		{
			size = map_data_read(app, 5, idx, app.any_buff);
			if (size >= 4)
			{
				w = app.any_buff[0] & 0xff;
				h = app.any_buff[2] & 0xff;
				pos = 4;
				for (j = 0; j < h; j++)
				{
					// One byte per cell; reading stops at the end of the data read.
					for (i = 0; i < w && pos < size; i++)
					{
						// Bytes are stored unmasked, so the >= 0 test below treats negative values
						// as no spawn.
						app.map_emy_data[i][j] = app.any_buff[pos++];
						if (app.map_emy_data[i][j] >= 0)
						{
							// One spawn cell is enough to turn spawning on for the map.
							app.map_emy_flg = 1;
						}
					}
				}
			}
		}

		app.map_emy_data_x_st = 0;
		app.map_emy_data_y_st = 0;
		// The range spans the whole grid read, so width 119 gives an end X of 118; with no file w
		// and h stay 0 and both ends are -1.
		app.map_emy_data_x_ed = w - 1;
		app.map_emy_data_y_ed = h - 1;
	}
}

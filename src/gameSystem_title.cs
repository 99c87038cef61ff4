using System.Linq;

/// <summary>
/// タイトル・オープニング・エンディングのデータ
/// </summary>
public partial class gameSystem
{
	// 切り出しパターン: 1行 = { x, y, 幅, 高さ }（cut_cen_data_flg が 0 のときの並び）。
	// image_ptn_set_name_png が ptnIdx の行から順に all_ptn へ写す。画像は仮のものでよいので、
	// どの行も画像の左上から切り出す。

	/// <summary>タイトルロゴ（set_000、パターン 571）。幅 10 ドットずつ左から現れる。</summary>
	private static readonly short[] title_new_ptn = {
		0, 0, 400, 120,
	};

	/// <summary>タイトル背景の雲（set_007、パターン 576）。</summary>
	private static readonly short[] kumo03_ptn = {
		0, 0, 200, 80,
	};

	/// <summary>戦闘後・タイトル戻りのシステム画像（set_018、パターン 486～570）。</summary>
	private static readonly short[] sys02_ptn = Enumerable.Repeat(new short[] { 0, 0, 64, 64 }, 85).SelectMany(r => r).ToArray();

	/// <summary>タイトルの雲の表示Ｙ座標（srnd % 4 で選ぶ）</summary>
	private static readonly int[] title_bg_y_tbl = { 40, 90, 140, 190 };

	/// <summary>タイトルの雲の移動量（1ドット = 65535、srnd % 3 で選ぶ）</summary>
	private static readonly int[] title_bg_spd_tbl = { 32767, 65535, 98302 };

	/// <summary>ロゴ表示（gamPha 4）が終わったときの次のフェーズ（logo_idx 番目のロゴ）</summary>
	private static readonly int[] logo_pha_chg = { 5 };

	/// <summary>ロゴ表示中に戦闘キャラを読み込む logo_cnt の値（logo_idx 番目のロゴ）</summary>
	private static readonly int[] logo_cnt_tim = { 60 };

	/// <summary>
	/// エンディングの流れる文（gamPha 43）。[0] = col_tbl の番号（10 進の文字列）、[1] = 文。
	/// </summary>
	private static readonly string[][] prologue2_str = {
		new string[] { "0", "長い旅が終わった。" },
		new string[] { "0", "" },
		new string[] { "0", "魔王は倒れ、" },
		new string[] { "0", "世界に平和が戻った。" },
		new string[] { "0", "" },
		new string[] { "0", "仲間たちは、それぞれの場所へ帰っていく。" },
		new string[] { "0", "" },
		new string[] { "0", "遊んでくれて、ありがとう。" },
	};

	private static readonly string[][] e_prologue2_str = {
		new string[] { "0", "The long journey is over." },
		new string[] { "0", "" },
		new string[] { "0", "The Demon King has fallen," },
		new string[] { "0", "and peace has returned to the world." },
		new string[] { "0", "" },
		new string[] { "0", "The companions go back to their homes." },
		new string[] { "0", "" },
		new string[] { "0", "Thank you for playing." },
	};

	/// <summary>
	/// 紹介画面（gamPha 79）。[0] = 見出し（y 186）、[1] 以降は y = 154 + 行 * 36
	/// （[1] は見出しと重なるので空けておく）。
	/// </summary>
	private static readonly string[] shokai_msg_str = {
		"ごあんない",
		"",
		"このゲームは無料で遊べます。",
		"一部のアイテムは有料です。",
		"",
		"画面をタップしてください。",
	};

	private static readonly string[] e_shokai_msg_str = {
		"Notice",
		"",
		"This game is free to play.",
		"Some items can be purchased.",
		"",
		"Tap the screen to continue.",
	};
}

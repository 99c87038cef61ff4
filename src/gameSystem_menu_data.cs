using System;

// Field menu data: tables and texts of the menu screens (party, monster book, gacha, trophies,
// icons, message choices, difficulty texts), the quest list of the memo menu, and the per-map
// treasure box counts of the history screen.
public partial class gameSystem
{
	//***************//
	// パーティ・図鑑 //
	//***************//

	//表示位置 → パーティ枠 (scr_hensu[1211+n])
	private int[] tairetu_narabi_idx_tbl = { 0, 1, 2, 3, 4, 5 };

	//バストアップ絵のパターン番号 (キャラ0〜3: set1_007〜010 = 577〜580、仲間の絵: 581,582)
	private short[] menu_bup_start_tbl = { 577, 578, 579, 580, 580, 581, 582, 582 };
	private short[] stat_bup_start_tbl = { 577, 578, 579, 580, 580, 581, 582, 582 };

	//闘技場専用モンスター（なし）
	private int[] tougijyou_senyou_monster = { };

	//モンスター図鑑 見出しの開放条件 {種類, 番号, 値}
	//種類 0:scr_hensu[番号]>=値 1:scr_flg[番号]>=値 2:ワールドマップ番号到達 -1:見出し以降に発見済みがあれば開放
	private int[] mon_zukan_kaihou_tbl = make_zukan_kaihou_tbl( 40 );

	//仲間図鑑 見出しの開放条件（並び順ごと、0:常時開放）
	private int[][] otomon_zukan_kaihou_tbl = {
		new int[40], new int[40], new int[40], new int[40],
	};

	//仲間の特徴（仲間1人につき2行）
	private string[] otomon_memo2   = make_str_tbl( 220, "特になし" );
	private string[] e_otomon_memo2 = make_str_tbl( 220, "None" );

	//*************//
	// アイコン関係 //
	//*************//

	//{パターン番号, 開始アイテム番号, 終了アイテム番号(含まない)}
	private int[,] item_icon_idx_tbl = {
		{ 350,   0,  80 },	//道具
		{ 351,  80, 140 },	//武器
		{ 352, 140, 190 },	//防具
		{ 353, 190, 220 },	//装飾品
		{ 354, 220, 400 },	//大事なもの
	};
	//見た目の変わる武器のアイコン (item_icon_idx_tbl の武器行 -1)
	private int[] rwep_icon_tbl = { 355 };
	//特別なアイコンのアイテム {アイテム番号, パターン番号}
	private int[][] item_tokubetu_icon_tbl = {
		new int[] { 245, 193 },	//ギフトチケット
		new int[] { 247, 192 },	//天星石
		new int[] { 242, 207 },	//強化アイテム
	};

	//武器スロット数 → 名前の色番号 (%C n%)
	private static int[] col_idx_tbl = { 0, 2, 3, 4, 5 };

	//*****************//
	// スクリプト・文章 //
	//*****************//

	//選択肢の並べ替え（2択は0,1行目、それ以外は0〜7行目）
	private int[][] rnd_sel_tbl = {
		new int[] { 0, 1, 2, 3 },
		new int[] { 1, 0, 2, 3 },
		new int[] { 0, 2, 1, 3 },
		new int[] { 2, 1, 0, 3 },
		new int[] { 1, 2, 0, 3 },
		new int[] { 2, 0, 1, 3 },
		new int[] { 0, 1, 2, 3 },
		new int[] { 1, 0, 2, 3 },
	};

	//難易度の説明（難易度1つにつき2行）
	private static string[] nannido_setumei = {
		"敵が弱く、気軽に遊べる難易度です。",		"戦闘が苦手な方におすすめです。",
		"標準的な難易度です。",						"はじめての方におすすめです。",
		"敵が強く、歯ごたえのある難易度です。",		"戦闘に慣れた方におすすめです。",
		"敵がとても強い難易度です。",				"腕に自信のある方におすすめです。",
	};
	private static string[] e_nannido_setumei = {
		"Weaker enemies for a relaxed game.",		"Recommended if battles are not your thing.",
		"The standard difficulty.",					"Recommended for first-time players.",
		"Stronger enemies for a real challenge.",	"Recommended for seasoned players.",
		"Very strong enemies.",						"Recommended for experts only.",
	};

	//*************//
	// ガチャ関係 //
	//*************//

	//ガチャの種類 [行][ページ] 0:武具と仲間 1:アイテム 2:武器
	private int[,] gatya_category_tbl = {
		{ 0, 2 },
		{ 0, 2 },
	};

	//レアリティ名
	private string[] gatya_rare_str_tbl = {
		"ノーマル", "レア", "Ｓレア", "ＳＳレア", "ＵＲ", "ＬＲ", "ＧＲ", "ＸＲ",
	};
	private string[] e_gatya_rare_str_tbl = {
		"Normal", "Rare", "S Rare", "SS Rare", "UR", "LR", "GR", "XR",
	};

	//説明画面（見出し＋本文 ×4）
	private string[][] gatya_help_str = {
		new string[] { "■ギフトチケットについて", "ギフトチケットを使って召喚ができます。", "チケットはトロフィーの報酬などで手に入ります。" },
		new string[] { "■出現するもの", "武器や仲間が出現します。", "出現するものはリストで確認できます。" },
		new string[] { "■レアリティ", "出現するものにはレアリティがあります。", "レアリティが高いほど出現しにくくなります。" },
		new string[] { "■ご注意", "武器の所持数が上限のときは召喚できません。", "不要な武器を売ってから挑戦してください。" },
	};
	private string[][] e_gatya_help_str = {
		new string[] { "About Tickets", "Use Tickets to summon.", "Tickets are given as trophy rewards and more." },
		new string[] { "Rewards", "Weapons and companions can appear.", "Check the list to see what can appear." },
		new string[] { "Rarity", "Every reward has a rarity.", "The higher the rarity, the rarer the reward." },
		new string[] { "Notes", "You cannot summon while your weapons are full.", "Sell weapons you do not need first." },
	};

	//アイテムガチャの説明（イベント中は最後の4行を表示しない）
	private string[] gatya_ace_help = {
		"ギフトチケットを使ってアイテムを入手できます。",
		"出現するアイテムはリストで確認できます。",
		"レアなアイテムが出ることもあります。",
		"",
		"■ご注意",
		"所持数が上限のアイテムは受け取れません。",
		"使用したチケットは戻りません。",
		"あらかじめご了承ください。",
	};
	private string[] e_gatya_ace_help = {
		"Use Tickets to obtain items.",
		"Check the list to see which items can appear.",
		"Rare items may appear as well.",
		"",
		"Notes",
		"Items already at their limit cannot be received.",
		"Used Tickets are not returned.",
		"Thank you for your understanding.",
	};

	//***************//
	// トロフィー関係 //
	//***************//

	//{種類, 番号}、-1で終わり
	private int[][] trophy_tbl = make_trophy_tbl( 32 );
	private string[] achievement_id_tbl = make_achievement_id_tbl( 32 );
	//{タイトル, メッセージ}
	private string[][] notify_achievement_tbl   = make_notify_achievement_tbl( 32, "トロフィー獲得", "トロフィー{0}を獲得しました！" );
	private string[][] e_notify_achievement_tbl = make_notify_achievement_tbl( 32, "Trophy Unlocked", "You earned trophy {0}!" );

	//トロフィー報酬の受け取り段階を記録する scr_hensu 番号（目標1つにつき1つ）
	private int[] trophy_housyuu_get_hen_tbl = {
		4710, 4711, 4712, 4713, 4714, 4715, 4716,
		4717, 4718, 4719, 4720, 4721, 4722, 4723,
		4724, 4725, 4726, 4727, 4728, 4729, 4730,
		4731, 4732, 4733, 4734, 4735, 4736, 4737,
	};

	private static string[] make_str_tbl( int num, string str ) {
		string[] tbl = new string[num];
		for ( int i = 0; i < num; i++ ) tbl[i] = str;
		return tbl;
	}

	//説明文（1つにつき2行、1行目だけ）
	private static string[] make_setumei_tbl( int num, string str ) {
		string[] tbl = new string[num * 2];
		for ( int i = 0; i < num; i++ ) {
			tbl[i * 2] = str;
			tbl[i * 2 + 1] = "";
		}
		return tbl;
	}

	private static short[][] make_short_tbl( int rows, int cols ) {
		short[][] tbl = new short[rows][];
		for ( int i = 0; i < rows; i++ ) tbl[i] = new short[cols];
		return tbl;
	}

	private static int[][] make_int_tbl( int rows, int cols ) {
		int[][] tbl = new int[rows][];
		for ( int i = 0; i < rows; i++ ) tbl[i] = new int[cols];
		return tbl;
	}

	//武器の攻撃力（番号順に 10 から 5 ずつ）
	private static short[] make_wep_str_tbl( int num ) {
		short[] tbl = new short[num];
		for ( int i = 0; i < num; i++ ) tbl[i] = (short)( 10 + i * 5 );
		return tbl;
	}

	//仲間図鑑の並び（並び順 0:五十音 1:職業 2:加入。2 は並び表を使わない）
	//-2 の見出しの後に仲間 0〜98、-3 の見出しの後に特別な仲間 99〜107
	private static short[][] make_otomon_zukan_narabi_tbl() {
		short[][] tbl = new short[3][];
		for ( int t = 0; t < 3; t++ ) {
			short[] list = new short[1 + 99 + 1 + 9];
			int n = 0;
			list[n++] = -2;
			for ( int i = 0; i < 99; i++ ) list[n++] = (short)i;
			list[n++] = -3;
			for ( int i = 99; i < 108; i++ ) list[n++] = (short)i;
			tbl[t] = list;
		}
		return tbl;
	}

	//キー操作のボタン配置。仲間と図鑑の行 (0〜2:仲間 3:魔導ラボ 10,12:仲間図鑑 16:モンスター図鑑)、
	//ステータス (4〜6)、並び順 (7〜9)、宝箱 (14)、ワールドマップ (15) と戦闘 (17〜20)。他の画面の行は未設定
	private static short[][][] make_hard_key_tbl() {
		short[][][] tbl = new short[22][][];
		short[][] slot = {
			new short[] { 0, 3, 6 },		//仲間の枠 (列がメンバー、行が枠)
			new short[] { 1, 4, 7 },
			new short[] { 2, 5, 8 },
			new short[] { 9, 10, 11 },		//絆
			new short[] { 12, 13, 13 },		//リーダー, 図鑑
		};
		tbl[0] = slot;
		tbl[1] = slot;
		tbl[2] = new short[][] { new short[] { 14 } };		//枠の解放
		tbl[3] = new short[][] { new short[] { 0, 1, 2 }, new short[] { 3, 4, 5 } };
		tbl[4] = new short[][] { new short[] { 7, 8, 9 }, new short[] { 3, 4, 5 } };	//ステータス (主人公): 名前変更, スキル, 特別 / キャラ3人 (キャラの行は menu_stat_init が書き直す)
		tbl[5] = new short[][] { new short[] { 7, 8 }, new short[] { 3, 4, 5 } };		//ステータス (主人公以外)
		tbl[6] = new short[][] { new short[] { 7, 8 } };								//ステータス 詳細表示
		tbl[7] = new short[][] { new short[] { 3, 4 } };								//並び順 (枠キーなし): 陣形詳細, 戻す
		tbl[8] = new short[][] { new short[] { 3, 0, 1 }, new short[] { 4, 4, 4 } };		//並び順 リーダー2人まで (列数はリーダー数+1)
		tbl[9] = new short[][] { new short[] { 3, 0, 1, 2 }, new short[] { 4, 4, 4, 4 } };	//並び順 リーダー3人
		short[][] nakama = {
			new short[] { 13, 13, 13, 14 },		//で強化, 決定/外す
			new short[] {  8,  9,  6, 12 },		//検索 2つ, スキル, 人物紹介
		};
		tbl[10] = nakama;
		tbl[12] = nakama;
		tbl[14] = new short[][] { new short[] { 4, 5 }, new short[] { 6, 7 } };	//宝箱の枠 2×2 (takara_draw の並び)
		tbl[15] = new short[][] { new short[] { -1, 2 } };	//ワールドマップ: 移動 (列 1。一覧は上下キー)
		tbl[16] = new short[][] { new short[] { 8, 9, 6 } };	//検索 2つ, 出現場所
		//戦闘コマンド (btl_cock_draw の並び): 速度, オート / 逃走, スキル, 戦う / 並び替え, 防御, アイテム。
		//btl_data_ini が「戦う」(行 1, 列 2) にカーソルを置く
		tbl[17] = new short[][] { new short[] { 24, -1, 42 }, new short[] { 8, 14, 36 }, new short[] { 27, 16, 22 } };
		//ゲージ満タン (scr_hensu[554] = 100) の戦闘コマンド: 行 1 はゲージのボタンの行 (描くボタンがないので空き)。「戦う」は行 2, 列 2
		tbl[18] = new short[][] { new short[] { 24, -1, 42 }, new short[] { -1, -1, -1 }, new short[] { 8, 14, 36 }, new short[] { 27, 16, 22 } };
		tbl[19] = new short[][] { new short[] { 0 }, new short[] { 1 }, new short[] { 2 } };	//戦闘結果の宝箱: 空きに配置する, 破棄する, すぐに開ける
		tbl[20] = new short[][] { new short[] { 0, 1 } };		//宝箱の確認: いいえ, はい
		tbl[21] = new short[][] { new short[] { 4, 8 }, new short[] { 3, 11 }, new short[] { -1, 12 } };	//フィールドのクイックメニュー (右列: セーブ, 脱出, メニュー)
		return tbl;
	}

	private static int[] make_zukan_kaihou_tbl( int num ) {
		int[] tbl = new int[num * 3];
		for ( int i = 0; i < num; i++ ) tbl[i * 3] = -1;
		return tbl;
	}

	private static int[][] make_trophy_tbl( int num ) {
		int[][] tbl = new int[num + 1][];
		for ( int i = 0; i < num; i++ ) tbl[i] = new int[] { 0, i };
		tbl[num] = new int[] { -1, -1 };
		return tbl;
	}

	private static string[] make_achievement_id_tbl( int num ) {
		string[] tbl = new string[num];
		for ( int i = 0; i < num; i++ ) tbl[i] = string.Format( "achievement_{0:D2}", i );
		return tbl;
	}

	private static string[][] make_notify_achievement_tbl( int num, string title, string msg ) {
		string[][] tbl = new string[num][];
		for ( int i = 0; i < num; i++ ) tbl[i] = new string[] { title, string.Format( msg, i + 1 ) };
		return tbl;
	}

	//*************//
	// クエスト関係 //
	//*************//

	//クエスト一覧の作成 mode 0:メインストーリー 1:サブクエスト
	//quest_narabi_tbl の 0〜81 がメイン、82〜106 がサブ。受けたクエスト (scr_flg[400+番号]!=0) を並び順に入れる
	private void set_quest_list( GameLib app, int mode ) {
		int i, j, q;
		int sta = 0;
		int end = 82;
		if ( mode == 1 ) {
			sta = 82;
			end = 107;
		}
		app.have_item_list_max = 0;
		for ( i = sta; i < end && i < quest_narabi_tbl.Length; i++ ) {
			q = quest_narabi_tbl[i];
			if ( app.scr_flg[400 + q] == 0 ) continue;
			for ( j = 0; j < app.have_item_list_max; j++ ) {
				if ( app.have_item_list[j] == q ) break;
			}
			if ( j < app.have_item_list_max ) continue;		//同じ番号は1つだけ
			app.have_item_list[app.have_item_list_max++] = (short)q;
		}
	}

	//進行中 (scr_flg[400+番号]==1) のクエストを idx の次から add 方向に探し、一覧の位置を返す。なければ -1
	//mode 0:一覧を一周する 1:一覧の端で止める
	private int get_quest_no_end_num( GameLib app, int mode, int idx, int add ) {
		int i, n;
		int max = app.have_item_list_max;
		if ( max <= 0 || add == 0 ) return -1;
		n = idx;
		for ( i = 1; i < max; i++ ) {
			n += add;
			if ( n < 0 || n >= max ) {
				if ( mode != 0 ) break;
				n = ( n < 0 ) ? max - 1 : 0;
			}
			if ( n == idx ) break;
			if ( app.scr_flg[400 + app.have_item_list[n]] == 1 ) return n;
		}
		return -1;
	}

	//***************//
	// 宝箱（履歴用） //
	//***************//

	//マップ毎の宝箱番号の開始位置を作る。宝箱のないマップは -1
	private void get_map_item_init( GameLib app ) {
		int i;
		int sum = 0;
		if ( map_item_max_sum == null || map_item_max_sum.Length != map_item_max_tbl.Length ) {
			map_item_max_sum = new int[map_item_max_tbl.Length];
		}
		for ( i = 0; i < map_item_max_tbl.Length; i++ ) {
			if ( map_item_max_tbl[i] > 0 ) {
				map_item_max_sum[i] = sum;
				sum += map_item_max_tbl[i];
			} else {
				map_item_max_sum[i] = -1;
			}
		}
		map_item_max_tbl_cnt = sum;
	}

	//マップの宝箱の数 (map_num:マップ番号 scr_hensu[460]、sub_num:scr_hensu[461])
	private int get_map_item_cnt( GameLib app, int map_num, int sub_num ) {
		if ( map_item_max_sum == null ) get_map_item_init( app );
		if ( map_num < 0 || map_num >= map_item_max_tbl.Length ) return 0;
		return map_item_max_tbl[map_num];
	}

	//全マップの宝箱の数
	private int get_box_data_cnt( GameLib app ) {
		if ( map_item_max_sum == null ) get_map_item_init( app );
		return map_item_max_tbl_cnt;
	}
}

/*
 * Holds gameSystem's battle data tables and the routines that run around a battle: choosing the
 * field and background, placing the party, experience and level gain, skill learning, nakama level
 * gain, and retry snapshots. Experience and points are kept in app.scr_hensu, while new gains
 * first collect in pending counters (lvup_cnt, nakama_lvup_cnt) that party_lvup_ani_end_chk polls
 * until they drain. Newly learned skills are appended to btl_get_skill, with a source index in
 * btl_get_skill_idx that GetSkillSyutokuName turns into a message. Each pha_btl_* routine does one
 * setup step and writes the next phase to app.gamPha. pha_btl_ini takes the flag and variable
 * snapshot that btl_retry later restores.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Linq;


public partial class gameSystem
{
	/// <summary>
	/// 2dObjectのリストを保持する
	/// </summary>
	GameObject[] gobj2d_tbl = new GameObject[300];

	/// <summary>
	/// Per-layer zoom ratios. pha_btl_ini replaces entry 1 (1000/1200, about 0.833) with 1 for
	/// battle and saves the previous value in app.bk_layer_zoom.
	/// </summary>
	public float[] layer_zoom = new float[8] { 1f  ,  1000f / 1200f, 2500f / 2000f, 600f/1000f, 800f/1000f, 500f/1000f, 2500f / 1000f,3000f/1000f};

	/// <summary>
	/// Experience cost of the step after each stored level. exp_dat_set reads it at stored level
	/// plus pending level-ups and adds the value to the remaining-experience counter, so index 11
	/// (83) is the cost of the step after stored level 11. Only indices below 98 are read.
	/// </summary>
	int[] ply_next_lv = new int[] { 0,
		10,12,14,18,23,28,34,41,49,58, 
		83,93,104,116,129,143,158,174,191,209, 
		228,248,269,291,314,338,363,389,416,444, 
		473,503,534,566,599,633,668,704,741,779, 
		818,919,905,993,1083,1175,1269,1365,1462,1561, 
		1661,1763,1867,1972,2079,2187,2296,2407,2519,2632, 
		2757,2878,3001,3125,3250,3477,3607,3738,3869,4002, 
		6514,6755,6996,8840,9038,9237,10318,10567,10818,12133, 
		12432,12731,14075,14376,14676,17237,17534,17830,19271,19571, 
		19870,22480,22771,23063,24502,24794,25085,30477,30758,31040, 
		36477,36765,37054,45437
	};
	
	/// <summary>
	/// Costs exp_dat_set uses once stored level plus pending reaches 98. The index is (level - 99)
	/// / 100, clamped to the array ends; at 98 that is -1 / 100, which C# truncates to 0.
	/// </summary>
	int[] ply_next_lv2 = new int[] {
	46472,46760,47049,55437,55724,56014,64402,64688,64975,73366,
	73653,73943,82331,82616,82908,91300,91586,91875,100264,100549,
	100842,109230,109516,109805,117106,117394,117683,118931,119219,
	119508,120818,121106,121396,122739,123028,123316,124622,124911,
	125200,126557,126845,127134,128408,128699,128988,130351,130640,
	130929,132295,132584,132872,134237,134527,134816,136182,136470,
	136759,138125,138414,138702,140540,140830,141118,143482,143771,
	144060,145022,145310,145599,146561,146850,147138,168433,168722,
	169010,170720,171008,171297,172973,173261,173550,176607,176896,
	177184,178945,179232,179522
	};
	/// <summary>
	/// Point thresholds per level, shared by attribute levels in magic_lv_up_chk and nakama FP in
	/// GetNextFP, which clamps its index to the last entry (2526). Entry 0 is 0, so a stored level
	/// of 0 always passes the first magic_lv_up_chk comparison.
	/// </summary>
	short[] ply_next_skill_lv = new short[] {
		0,
		10,15,19,21,27,45,50,68,75,93,
		110,133,154,179,196,247,259,304,341,362,
		459,473,489,575,593,606,692,709,724,802,
		839,860,919,956,973,1052,1069,1083,1194,1208,
		1221,1350,1369,1560,1699,1712,1854,1985,2128,2325,
		2526
	};

	/// <summary>
	/// Columns 1 and 2 are read as an inclusive range and column 0 as the background row. The first
	/// match wins.
	/// </summary>
	short[][] world_ptn_btl_btbg_tbl = new short[][] {
			//番拡     開始   終了
			new short[3]{22,    1,43,},
			new short[3]{23,  115,134,},
			new short[3]{23,  242,254,},
			new short[3]{24,  276,289,},
			new short[3]{24,  291,305,},
			new short[3]{25,  247,256,},
			new short[3]{26,   91,103,},
			new short[3]{27,  504,511,},
			new short[3]{22, 1048,1069,},
			new short[3]{30, 1070,1075,},
			new short[3]{28, 1076,1097,},
			new short[3]{30, 1102,1106,},
			new short[3]{30, 1107,1111,},
			new short[3]{28, 1112,1130,},
			new short[3]{29, 1154,1191,},
			new short[3]{29, 1192,1210,},
			new short[3]{31, 1211,1218,},
			new short[3]{30, 1233,1235,},
			new short[3]{30, 1238,1240,},
			new short[3]{29, 1241,1255,},
			new short[3]{30, 1220,1223,},
			new short[3]{32, 1290,1299,},
			new short[3]{33, 1302,1335,},
			new short[3]{34, 1336,1347,},
			new short[3]{34, 1362,1389,},
			new short[3]{36, 1513,1517,},
			new short[3]{30,    2,    0,},
		};
	
	/// <summary>
	/// Checked before world_ptn_btl_btbg_tbl, against app.map_ex_data instead of the tile value,
	/// with the same column layout.
	/// </summary>
	short[][] world_ptn_btl_btbg_tbl2 = new short[][] {
			new short[3]{16, 570,721,},
		};


	/// <summary>
	/// Party placement layouts. The first three blocks are picked by formation count minus one and
	/// give one row per occupied party slot; row 0 of the last block goes to position slot 3.
	/// pha_btl_ini_map2 copies only columns 0-5 of each eight-value row.
	/// </summary>
	float[][][] btl_chr_pos_dat_sub = new float[][][] {
			new float[][] {
			new float[] { 16f,    0f, 1f, 16f,    -10f,     0f, 180f, 10.8f },
			new float[] {-16f,    0f, 1f, 16f,     10f,     0f, 180f, 10.8f },
			new float[] { -8f,  115f, 0f, 16f,      0f, -1.25f, 180f, 12f },
			new float[] {  0f,    0f, 0f,  0f,      0f,     0f, 180f, 12f }
			},
			new float[][] {
			new float[] {-44f,    0f, 0f, 16f,    -10f,     0f, 180f, 10.8f },
			new float[] {-16f,    0f, 1f, 16f,     25f,     0f, 180f, 16f },
			new float[] { 16f,    0f, 1f, 16f,      0f,     0f, 180f, 16f },
			new float[] { 44f,    0f, 0f, 16f,     25f,     0f, 180f, 10.8f },
			new float[] { -8f,  115f, 0f, 16f,      0f, -1.25f, 180f, 12f },
			new float[] {  0f,    0f, 0f,  0f,      0f,     0f, 180f, 12f }
			},
			new float[][] {
			new float[] {-44f,    0f, 0f, 16f,    -10f,     0f, 180f, 10.8f },
			new float[] {-16f,    0f, 1f, 16f,     70f,     0f, 180f, 14f },
			new float[] { 16f,    0f, 1f, 16f,     40f,     0f, 180f, 14f },
			new float[] { 44f,    0f, 0f, 16f,    -20f,     0f, 180f, 10.8f },
			new float[] { -8f,  115f, 0f, 16f,      0f, -1.25f, 180f, 12f },
			new float[] {  0f,    0f, 0f,  0f,      0f,     0f, 180f, 12f }
			},
			new float[][] {
			new float[] {  0f,    0f, 1f, 16f,      0f,     0f, 190f, 12f },
			new float[] {  0f,    0f, 0f,  0f,      0f,     0f, 180f, 12f }
			}
		};
	/// <summary>
	/// Background sets, one row per field ID. pha_btl_ini_map takes element 0 for a fixed battle
	/// field and a random element of the whole row otherwise, storing it in
	/// app.btbg_kousei_tbl_idx; for example, field 23 gives 30 or 19.
	/// </summary>
	sbyte[][] bt_map_kousei_dat_sub = new sbyte[50][] {
			new sbyte[] { 0,  1,},		//0:草
			new sbyte[] { 7,  0,  0,  0,  1,  3,  3,  3,  3,  6,},		//1:砂地
			new sbyte[] { 8,  1,  1,  1,  3, 10,},		//2:枯れ地
			new sbyte[] { 9,  3, 10, 10, 10, 15,},		//3:荒れ地
			new sbyte[] { 3,  4,  5,},		//4:沼
			new sbyte[] { 4,  5,  5,},		//5:沼（濁）よく使う
			new sbyte[] { 5,  5,},			//6:沼揺れてる
			new sbyte[] { 6,  7,},		//7:海
			new sbyte[] { 10, 7,  7,  8,},		//8:巨大浮遊岩
			new sbyte[] { 12, 9,},		//9:巨大火山
			new sbyte[] { 13, 9, 10,},		//10:溶岩（赤）
			new sbyte[] { 14,10,},		//11:煉獄風
			new sbyte[] { 1,  11, 12, 13,},		//12:沈没船
			new sbyte[] { 2,  12,},		//13:砂岩
			new sbyte[] { 20, 14,},		//14:教会屋上（一箇所使用）
			new sbyte[] { 21, 14,},		//15:図書館
			new sbyte[] { 22, 1,  15, 16,},		//16:剥落Ａ（一箇所使用）
			new sbyte[] { 23, 16,},		//17:剥落Ｂ（一箇所使用）
			new sbyte[] { 24, 16,},		//18:剥落Ｃ（使用しない）
			new sbyte[] { 25, 6,  16,},		//19:剥落Ｄ（使用しない）
			new sbyte[] { 26, 17,},		//20:夜空（使用しない）
			new sbyte[] { 27, 18,},		//21:ヨルムンガンドＢＧ
			new sbyte[] { 28, 18,},		//22:魔王城
			new sbyte[] { 30, 19,},		//23:ティンクル宮殿
			new sbyte[] { 11, 20, 21, 22, 33,  8,},		//24:ヨルムンガンド
                                       
			new sbyte[] { 15, 8,},		//25:火口
			new sbyte[] { 16, 8,},		//26:火口（暗め）
			new sbyte[] { 0xf, 0,  0,},		//27:野原
			new sbyte[] { 1,  0,},		//28:街外れ河川敷
			new sbyte[] { 3,  3,},		//29:土手
			new sbyte[] { 16, 9,},		//30:火山（赤め）
			new sbyte[] { 16,10,},		//31:火山（暗め）
			new sbyte[] { 16, 6,  23,},		//32:光の塔
			new sbyte[] { 16, 7,  24,},		//33:闇の塔
			new sbyte[] { 31, 6,},		//34:空の神殿
			new sbyte[] { 32, 0,},		//35:海の神殿
			new sbyte[] { 33, 3,},		//36:大地の聖殿
			new sbyte[] { 34, 9,},		//37:火山の聖殿
			new sbyte[] { 35, 5,},		//38:死の沼
			new sbyte[] { 17, 5,},		//39:沼の奥（一箇所使用）
			new sbyte[] { 18, 1,},		//40:ピラミッド内部
			new sbyte[] { 19, 1,},		//41:ピラミッド最奥
			new sbyte[] { 29, 6,},		//42:呂都開発地（砂）
			new sbyte[] { 36, 3,  25,},		//43:自動生成ダンジョンＢＧ
			new sbyte[] { 28, 26,},		//44:ダンジョン結界Ｂ
			new sbyte[] { 37, 27,},		//45:光の塔（からっぽ）
			new sbyte[] { 38, 28,},		//46:闇の塔（からっぽ）
			new sbyte[] { 39, 1,},		//47:ピラミッド（もようなし・回転）
			new sbyte[] { 2,  0,},		//48:橋の下の水
			new sbyte[] { 40, 7,},		//49:妖精界２
		};
	/// <summary>
	/// Alternative sets indexed by scr_hensu[460] - 1. They are used only when btl_map_num_set
	/// returns the same ID that btl_btbg_tbl holds for that index.
	/// </summary>
	sbyte[][] bt_map_kousei_dat_sub2 = new sbyte[][] {
			new sbyte[]{0,  0,},		//doukutu1
			new sbyte[]{1, 25,},		//timeloop_dungeon
			new sbyte[]{0,  1,},		//doukutu2
			new sbyte[]{1,  26,},		//outercore
			new sbyte[]{1,  27,},		//doukutu3
			new sbyte[]{1,  28,},		//doukutu4
			new sbyte[]{1,  29,},		//doukutu5
			new sbyte[]{2,  30,},		//escaping_tower1
			new sbyte[]{3,  31,},		//escaping_tower2
			new sbyte[]{2,  32,},		//escaping_tower3
			new sbyte[]{3,  33,},		//escaping_tower4
			new sbyte[]{4,  34,},		//escaping_tower5
			new sbyte[]{0,  35,},		//sekizouB1
			new sbyte[]{0,  36,},		//sekizouB2
			new sbyte[]{0,  37,},		//sekizouB3
			new sbyte[]{0,  36,},		//sekizouB4
			new sbyte[]{5,  38,},		//sekizouB5
		};
	/// <summary>
	/// Field IDs indexed by scr_hensu[460] - 1. pha_btl_ini_map compares them with
	/// btl_map_num_set's result to choose between the two background-set tables.
	/// </summary>
	sbyte[] btl_btbg_tbl = new sbyte[60] {
			sbyte.MaxValue, 0,58,74,73,74,74, 0,76,77, 
			74,79,80,85,66,66,66,66,66,66, 
			74,74,76,76,76,76,76,77,88,89, 
			90,91,92,77,97,60,98,99,61,61, 
			61,57,80,75,86,86,86,86,86,86, 
			99,99,87,87,87,87,87,99,74,74,
		};
	/// <summary>
	/// First skill_data_tbl row for each weapon type or attribute. With skl_max_tbl it gives a
	/// half-open range, for example type 5 covers rows 24 to 31; types 0-3 have four rows each and
	/// types 4-9 have eight.
	/// </summary>
	int[] skl_start_tbl = new int[10] { 0,4,8,12,16,24,32,40,48,56 };
	int[] skl_max_tbl = new int[10] { 4,4,4,4,8, 8, 8, 8, 8, 8 };
	/// <summary>
	/// Levels (stored level + 1) at which a nakama unlocks a skill. GetOtomonSkillKaihouLv returns
	/// the position of a match, and that position becomes parameter 7 + position in
	/// otomon_para_get; the values rise strictly, so at most one entry matches.
	/// </summary>
	sbyte[] otomon_skill_kaihou_lv_tbl = new sbyte[16] {
		48,
		50,
		53,
		55,
		57,
		60,
		63,
		66,
		69,
		71,
		73,
		75,
		77,
		79,
		81,
		83
	};
	/// <summary>
	/// Japanese display names indexed by nakama number as stored in btl_get_skill_idx;
	/// GetSkillSyutokuName uses this array when japan is set.
	/// </summary>
	string[] otomon_name = new string[99] {
			" コロ助"         ,//0
			" ツブラ"         ,//1
			" ゴネゴンス"     ,//2
			" ハメルン"       ,//3
			" モットン"       ,//4
			" ロドレスのきせき",//5
			"　イモット"       ,//6
			"　ケロスケ"       ,//7
			"　ターちゃん"   ,//8
			"　マシマサムライダー" ,//9
			"　ゴードン"       ,//10
			"　ビビリ"         ,//11
			"　ドングリ"       ,//12
			"　サーくん"       ,//13
			" ダイジーン"     ,//14
			" ポチ"           ,//15
			" ミィ"           ,//16
			" スパッコ"       ,//17
			" ネピ"           ,//18
			"　ヒメドレ"       ,//19
			"　ゆうりんＢ"   ,//20
			"　カシャちょう"   ,//21
			"　ハースティー"   ,//22
			"　イースティー"   ,//23
			"　アクセント"     ,//24
			" ドラルー"       ,//25
			" キラーボー"     ,//26
			" ドゥー"         ,//27
			" メッテオ"       ,//28
			" キラリ"         ,//29
			" ファントム"     ,//30
			" ロックスパイク" ,//31
			" グレンセン"     ,//32
			" モグゴロウ"     ,//33
			"　マモルくん"   ,//34
			"　チイー"         ,//35
			"　モコモコ"       ,//36
			"　ミイラ"         ,//37
			" スビー"         ,//38
			"　ハカマル"       ,//39
			"　マシロー"       ,//40
			"　サルドン"       ,//41
			"　クサッチ"       ,//42
			"　タイショー"     ,//43
			"　ポリコ先生"     ,//44
			"　山田"           ,//45
			"　セキグチ"       ,//46
			"　ゆうりん"       ,//47
			"　オリーヴ"       ,//48
			"　モジャモジャ"   ,//49
			" キャンキャン"   ,//50
			" プルンプルン"   ,//51
			" クリップスⅡ"   ,//52
			" クリップスⅠ"   ,//53
			"　まっぽん"       ,//54
			"　なまず"         ,//55
			"　シノビ"         ,//56
			"　Ｕ－１８"       ,//57
			"　浄閑寺"         ,//58
			"　ハポン"         ,//59
			"　がま"           ,//60
			"　ハレンチ坊主"   ,//61
			"　飯豊"           ,//62
			" ビッグバン"     ,//63
			" カエル"         ,//64
			" クライ君"       ,//65
			"　Ａ－１０サイレン",//66
			" チャマピヨ"     ,//67
			" フラムⅠ"       ,//68
			" フラムⅡ"       ,//69
			"　魔王デビルマン",//70
			"　マイラバ博士"   ,//71
			" ティナ"         ,//72
			" サンジャ"       ,//73
			"　ティンクル"     ,//74
			" ハニーぷー"   ,//75
			"　アメリア"       ,//76
			" グレートブリッジ",//77
			" デンデココナッツ",//78
			" モアモア"       ,//79
			" ピラミッド"     ,//80
			" ウィスブル"     ,//81
			" ヨルムンガンド" ,//82
			" ジャマルー"     ,//83
			" ドラマフォン"   ,//84
			" エーちゃん"     ,//85
			"　アーゼルマン"   ,//86
			"　ヘチマリス"     ,//87
			"　あやまんじゅう" ,//88
			"　フォッシル"     ,//89
			"　ケーちゃん"     ,//90
			"　ソデカラ"       ,//91
			"　トチノキ"       ,//92
			"　ソメコ"         ,//93
			"　ラクダ"         ,//94
			"　ペンペン"       ,//95
			"　ワラビワ"       ,//96
			" デカトス"       ,//97
			" ヤードン"       ,//98
		};

	/// <summary>
	/// English counterpart of otomon_name with the same indexing, used when japan is false.
	/// </summary>
	string[] e_otomon_name = new string[99] {
			" Kero Suke",//0
			" Tsuburin",//1
			" Gone Gon's",//2
			" Hamerans",//3
			" Motton",//4
			" Lodes Field",//5

			"　Imot",      //6
			"　Keroski",   //7
			"　TAchan",    //8
			"　Mashimasam", //9
			"　Gordon",    //10
			"　Bibiri",    //11
			"　Dong Ri", //12
			"　Sacun",   //13
			" Die Genial", //14
			" Pochi", //15
			" Mee", //16
			" Spacco", //17
			" Nepi",   //18
			"　Hime Ler", //19
			"　Yurin.B", //20
			"　Cachacho", //21
			"　Harsty",     //22
			"　Easty",       //23
			"　Accent",   //24
			" Dorarou", //25
			" Killer Bo", //26
			" Doo", //27
			" Metteor",      //28
			" Kirari",      //29
			" Fantom", //30
			" Rox Spike",   //31
			" Grancen",  //32
			" Mogu Gou",  //33
			"　Mamoru-kun", //34
			"　Chii", //35
			"　Mokomoco",     //36
			"　Mummy",    //37
			" Sbee",  //38
			"　Hakamal",  //39
			"　Macero",       //40
			"　Salton",      //41
			"　Quasi",    //42
			"　Taisyo",  //43
			"　Prof Polio", //44
			"　Yamada", //45
			"　Sekiguchi",   //46
			"　Yurin",    //47
			"　Oliver",     //48
			"　Mojamoja", //49
			" Kyan Kyan", //50
			" Pulun Pulun", //51
			" Clips II", //52
			" Clips I",  //53
			"　Mappon", //54
			"　Namaz",       //55
			"　Shinobi ",     //56
			"　U-18",     //57
			"　Jokanji",    //58
			"　Happon", //59
			"　Gaama", //60
			"　Hare Bouz",    //61
			"　Iiyoshi",              //62
			" Big Bang", //63
			" Kero",      //64
			" Krai",  //65
			"　A-10 Silen", //66
			" Chamapiyo", //67
			" Fallamm-1", //68
			" Fallamm-2", //69
			"　Devilman", //70
			"　Miracle", //71
			" Tina",      //72
			" Zanja", //73
			"　Tinkle",    //74
			" Honey Pu-", //75
			"　Amelia", //76
			" Glate Bridge", //77
			" Jungle Coco",  //78
			" Mamo", //79
			" Pyramid",    //80
			" Whirble", //81
			" Jormungand", //82
			" Jagalu",    //83
			" Dramaphone", //84
			" E-chan",      //85
			"　Asswallman", // 86
			"　Hechimalice",  //87
			"　Ayamanju", //88
			"　Fossil", //89
			"　K-chan", //90
			"　Sodekala", //91
			"　Tochinock", //92
			"　Sumikko", //93
			"　Camel",   //94
			"　Pen Pen",//95
			"　Wawabiwa", //96
			" Decatos", //97
			" Yadon", //98
		};
	/// <summary>
	/// Copies 7000 script flags, 6000 script variables and the battle field into the mem_* fields
	/// that btl_retry restores, and clears the retry flag. pha_btl_ini calls it, so the copy holds
	/// the state from before the battle.
	/// </summary>
	void btl_retry_data_init(GameLib app)
	{
		int i;

		for (i = 0; i < 7000; i++)
			app.mem_flg_btl[i] = app.scr_flg[i];
		for (i = 0; i < 6000; i++)
			app.mem_hensu_btl[i] = app.scr_hensu[i];
		app.mem_scr_btl_field = app.scr_btl_field;
		app.btl_retry_flg = 0;
	}

	/// <summary>
	/// Restores the snapshot, stops music and sets phase 49 with btl_retry_flg = 1. The setup
	/// phases read that flag to keep loaded character images, voices and map images. It then frees
	/// objects and textures left from the last battle.
	/// </summary>
	void btl_retry(GameLib app)
	{
		int i;

		for (i = 0; i < 7000; i++)
			app.scr_flg[i] = app.mem_flg_btl[i];
		for (i = 0; i < 6000; i++)
			app.scr_hensu[i] = app.mem_hensu_btl[i];
		app.gamPha = 49;
		app.scr_btl_field = app.mem_scr_btl_field;
		bgm_stop(app);
		app.btl_retry_flg = 1;
		// The snapshot is from before a chain's first battle, so the party is read from it again.
		app.btl_mayose_next_btl_flg = 0;
		// In a chained battle, auto mode is forced off, and the motion is refreshed only if auto
		// had been on. The chain counter is saved in mayose_btl_chk_keep.
		if (app.mayose_btl_flg)
		{
			bool b_auto = app.btl_auto_flg;
			app.btl_auto_flg = app.btl_auto_flg_keep = false;
			if (b_auto != app.btl_auto_flg)
			{
				btl_auto_motion_chg(app);
			}
			app.mayose_btl_retry_flg = true;
			app.mayose_btl_chk_keep = app.mayose_btl_chk;
		}

		// Four party slots: model objects 8+i, shadow objects 59+i only when shadow_use_flg is
		// off, and textures 116+i.
		for (i = 0; i < 4; i++)
		{
			deleteGameObjectRec(8 + i);
			if (!app.shadow_use_flg)
				deleteGameObjectRec(59 + i);
			deleteTexRec(116 + i);
		}
		for (i = 0; i < KEY_DIR_SC_UP; i++)
		{
			if (app.btl_efe_obj_id_ijou[i] != null)
			{
				app.btl_efe_obj_id_ijou[i].SetActive(false);
				UnityEngine.Object.Destroy(app.btl_efe_obj_id_ijou[i]);
				app.btl_efe_obj_id_ijou[i] = null;
			}
		}

		// Resets 2D object 1 to unit scale.
		gobj2d_tbl[1].transform.localScale = new Vector3(1f, 1f, 1f);
	}

	/// <summary>
	/// Returns 1 if tag appears in the first 3000 entries of app.btl_tag_set_tbl, otherwise 0; the
	/// scan stops at the first match.
	/// </summary>
	int tag_sel_chk(GameLib app,int tag)
	{
		int i = 0;
		int ret = 0;

		for (; i < 3000; i++)
		{
			if (app.btl_tag_set_tbl[i] == tag)
			{
				ret = 1;
				break;
			}
		}
		return ret;
	}
	/// <summary>
	/// With time -1, returns 1 while an effect request is queued, or while any slot has a nonzero
	/// value in its three nakama animation/count entries or in any of the four lvup_ani/lvup_cnt
	/// tracks. For any other time, returns 1 if some slot's track-0 animation equals it.
	/// </summary>
	int party_lvup_ani_end_chk(GameLib app,int time)
	{
		int i;
		int ret = 0;

		for (i = 0; i < app.btl_ply_max; i++)
		{
			if (time == -1)
			{
				int j;

				if (req_efe_idx > 0)
					return 1;
				for (j = 0; j < 3; j++)
				{
					if (app.nakama_lvup_ani[i][j] > 0 
					 || app.nakama_lvup_cnt[i][j] > 0)
					{
						ret = 1;
						break;
					}
				}
				if (app.lvup_ani[0][i] > 0 || app.lvup_cnt[0][i] > 0
				 || app.lvup_ani[1][i] > 0 || app.lvup_cnt[1][i] > 0
				 || app.lvup_ani[2][i] > 0 || app.lvup_cnt[2][i] > 0
				 || app.lvup_ani[3][i] > 0 || app.lvup_cnt[3][i] > 0)
				{
					ret = 1;
					break;
				}
			}
			else if (app.lvup_ani[0][i] == time)
			{
				ret = 1;
				break;
			}
		}
		return ret;
	}
	/// <summary>
	/// Mode 0 returns 1 when any party member has queued skills. Other modes count members whose
	/// display position get_skill_tbl_idx has reached their queue length, so btl_ply_max means
	/// every message has been shown.
	/// </summary>
	int party_skill_get_chk(GameLib app,int mode)
	{
		int i;
		int ret = 0;

		if (mode == 0)
		{
			for (i = 0; i < app.btl_ply_max; i++)
			{
				if (now_get_skill_max(app,i) != 0)
				{
					ret = 1;
					break;
				}
			}
		}
		else
		{
			for (i = 0; i < app.btl_ply_max; i++)
			{
				if (app.get_skill_tbl_idx[i] >= now_get_skill_max(app,i))
					ret++;
			}
		}
		return ret;
	}

	/// <summary>
	/// Sets 60 translation entries to -1 in their six integer fields and to zero vectors in their
	/// two float fields. Sets KEY_DIR_16 rotation entries to -1 and identity quaternions.
	/// </summary>
	void mov_rol_req_reset(GameLib app)
	{
		int i;
		int j;

		for (i = 0; i < 60; i++)
		{
			for (j = 0; j < 6; j++)
				app.btl_chr_trans_req[i,j] = -1;
			for (j = 0; j < 2; j++)
			{
				app.btl_chr_trans_reqf[i,j].x = 0;
				app.btl_chr_trans_reqf[i,j].y = 0;
				app.btl_chr_trans_reqf[i,j].z = 0;
			}
		}
		for (i = 0; i < KEY_DIR_16; i++)
		{
			for (j = 0; j < 4; j++)
				app.btl_chr_rotate_req[i,j] = -1;
			for (j = 0; j < 2; j++)
				app.btl_chr_rotate_reqf[i,j] = Quaternion.identity;
		}
	}

	/// <summary>
	/// Returns 1 only when lv is 99 or more; chr and mode do not change the result.
	/// </summary>
	int lv_up_cap_chk(GameLib app,int chr,int lv,int mode)
	{
		int ret = 0;

		if (lv >= 99)
			ret = 1;
		return ret;
	}

	/// <summary>
	/// Adds the lab percentage bonus: kind 1 for skills whose btl_com_dat_get value is 2, kind 0
	/// otherwise. The bonus applies only for a real character or in zukan mode, and only in mode 0.
	/// Example: pow 200 with bias 15 gives 200 + 3000 / 100 = 230, using integer division.
	/// </summary>
	int bskill_pw_get(GameLib app,int chr,int skl_idx,int pow,int mode)
	{
		int bias = 0;

		if (chr != -1 || app.otomon_zukan_flg)
		{
			if (btl_com_dat_get(app,skl_idx) == 2)
				bias = labo_kyouka_dat_get(app,1);
			else
				bias = labo_kyouka_dat_get(app,0);
			if (mode == 0)
				pow += pow * bias / 100;
		}
		return pow;
	}

	void bskill_exp_add(GameLib app,int idx,int skl_idx)
	{
	}

	/// <summary>
	/// Marks weapon skills the character has reached as learned. Mode 2 treats idx as the character
	/// number; other modes read it from party slot scr_hensu[1211 + idx]. Only characters below 5
	/// are handled.
	/// </summary>
	void bskill_master_chk(GameLib app,int idx,int mode)
	{
		int i,j,k;
		int num;

		if (mode == 2)
			k = idx;
		else
			k = app.scr_hensu[1211+idx];
		if (k < 5) {
			num = get_wep_type(app,k,0);
			// A skill unlocks when stored level + 1 (from 899 + k) reaches column 7 and its bit i
			// + 1 in the learned bitset at 763 + k * KEY_DIR_1 is still clear.
			for (i = skl_start_tbl[num]; i < skl_start_tbl[num]+skl_max_tbl[num]; i++) {
				if (app.scr_hensu[899+k] + 1 >= skill_data_tbl[i][7]
				 && sint_bit_get(app,app.scr_hensu,763+k*KEY_DIR_1,KEY_DIR_1,i+1) == 0) {
					sint_bit_set(app,app.scr_hensu,763+k*KEY_DIR_1,KEY_DIR_1,i+1,1);
					// Mode 0 also queues the skill with source -1, so the character's own name is
					// shown. The queue holds at most KEY_DIR_16 entries; further skills are still
					// marked learned but get no message.
					if (mode == 0) {
						j = now_get_skill_max(app,idx);
						if (j < KEY_DIR_16) {
							app.btl_get_skill[idx][j] = (short)(i+1);
							app.btl_get_skill_idx[idx][j] = -1;							
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Turns points for attribute h_zoku (at 587 + chr + h_zoku * 8) into level-ups above the
	/// stored level at 1057 + chr + h_zoku * 8. cnt is the count already pending, and the new total
	/// is returned. Example: level 5, cnt 0, 80 points pays 27 (53 left), then 45 (8 left), then
	/// stops since 8 &lt; 50, returning 2.
	/// </summary>
	int magic_lv_up_chk(GameLib app,int chr,int h_zoku,int cnt,int mode)
	{
		int s = h_zoku * 8;
		while (app.scr_hensu[587+chr+s] >= ply_next_skill_lv[app.scr_hensu[1057+chr+s]+cnt]) {
			// Reaching level 99 in either check zeroes the remaining points and stops, so no
			// points are kept past the cap.
			if (app.scr_hensu[1057+chr+s]+cnt+1 >= 99 || lv_up_cap_chk(app,chr,app.scr_hensu[1057+chr+s]+cnt+1,mode) == 1) {
				app.scr_hensu[587+chr+s] = 0;
				break;
			}
			app.scr_hensu[587+chr+s] -= ply_next_skill_lv[ app.scr_hensu[1057+chr+s]+cnt];
			cnt++;
			if (app.scr_hensu[1057+chr+s]+cnt+1 >= 99 || lv_up_cap_chk(app,chr,app.scr_hensu[1057+chr+s]+cnt+1,mode) == 1) {
				app.scr_hensu[587+chr+s] = 0;
				break;
			}
		}
		return cnt;
	}

	/// <summary>
	/// Returns 1 for every input, so each skl_point_dat_set round adds one point per equipped
	/// attribute.
	/// </summary>
	int zoku_exp_get(GameLib app,int chr,int zoku,int lv)
	{
		int num = 1;

		return num;
	}

	/// <summary>
	/// Party average over scr_hensu[899...]. It uses one character normally, two once scr_hensu[1]
	/// reaches 90, and three from 100; the average is truncated to int.
	/// </summary>
	int GetCharaAverageLevel(GameLib app)
	{
		int tairietsu_num = 1;
		if (app.scr_hensu[1] >= 90)
			tairietsu_num = 2;
		if (app.scr_hensu[1] >= 100)
			tairietsu_num = 3;

		return (int)app.scr_hensu.Skip(899).Take(tairietsu_num).Select(x => (int)x).Average();
	}

	/// <summary>
	/// FP needed for nakama idx's next level, read from ply_next_skill_lv at its stored level. When
	/// the party average is at least 5 levels higher, 25% is removed per full 5-level gap. Example:
	/// level 10 (93) with average 20 gives 93 - 93 * 2 * 25 / 100 = 47; average 30 removes all 93
	/// and the result is raised to the floor of 1.
	/// </summary>
	short GetNextFP(GameLib app, int idx)
	{
		int lv = app.scr_hensu[3759+idx];
		int fp = ply_next_skill_lv[Math.Min(lv, ply_next_skill_lv.Length - 1)];
		if (GetCharaAverageLevel(app) >= lv + 5)
		{
			fp -= fp * ((GetCharaAverageLevel(app) - lv) / 5) * 25 / 100;

			if (fp <= 0)
				fp = 1;
		}
		return (short)fp;
	}

	/// <summary>
	/// Lowers the stored remaining FP of each of 108 nakama (at 4459 + i) to the current
	/// requirement. Values already lower are left as they are, so progress is never lost.
	/// </summary>
	void SetNextFP(GameLib app)
	{
		for (int i = 0; i < 108; i++)
		{
			short rfp = app.scr_hensu[4459 + i];
			short fp = GetNextFP(app, i);

			if (rfp > fp)
				app.scr_hensu[4459 + i] = fp;
		}
	}
	/// <summary>
	/// Same clamp for a single nakama.
	/// </summary>
	void SetNextFP(GameLib app,int idx)
	{
		short rfp = app.scr_hensu[4459+idx];
		short fp  = GetNextFP(app,idx);
		if (rfp > fp)
			app.scr_hensu[4459+idx] = fp;
	}

	/// <summary>
	/// Gives num FP steps to the up to three nakama attached to party slot chrIdx. The table has
	/// nine entries per set selected by scr_hensu[4455] and three per character; -1 marks an empty
	/// slot. Levels gained go to nakama_lvup_cnt.
	/// </summary>
	void nakama_level_dat_set(GameLib app,int chrIdx,int num)
	{
		for (int i = 0; i < 3; i++)
		{
			short nSourceNakamaNo = app.scr_hensu[4365 + app.scr_hensu[4455] * 9 + (app.scr_hensu[1211 + chrIdx] * 3 + i)];
			if (nSourceNakamaNo == -1)
				continue;
			app.nakama_lvup_cnt[chrIdx][i] = (sbyte)nakama_level_dat_set_Core(app, chrIdx, nSourceNakamaNo, num);
		}
	}

	/// <summary>
	/// Feeds num FP steps to the twelve nakama listed at 3483-3494, skipping negative entries. chr
	/// -1 means no skill message is queued.
	/// </summary>
	void nakama_labo_set_exp(GameLib app,int num)
	{
		for (int i = 0; i < 6; i++)
		{
			short nSourceNakamaNo = app.scr_hensu[3483+i];
			if (nSourceNakamaNo < 0)
				continue;
			nakama_level_dat_set_Core(app, -1, nSourceNakamaNo, num);
		}
		for (int i = 0; i < 6; i++)
		{
			short nSourceNakamaNo = app.scr_hensu[3489 + i];
			if (nSourceNakamaNo < 0)
				continue;
			nakama_level_dat_set_Core(app, -1, nSourceNakamaNo, num);
		}
	}

	/// <summary>
	/// Applies num single FP steps to nakama idx and returns the levels gained. The stored level is
	/// at 3759 + idx and the remaining FP at 4459 + idx, with stored level 98 as the cap. Example:
	/// remaining 3, num 5: the third step reaches 0, the level rises and GetNextFP refills the
	/// counter, then two more steps count it down.
	/// </summary>
	int nakama_level_dat_set_Core(GameLib app,int chr,int idx,int num)
	{
		int i, j, k;
		int ret = 0;

		for (j = 0; j < num; j++)
		{
			if (app.scr_hensu[3759 + idx] >= 98) 
				break;
			app.scr_hensu[4459 + idx]--;
			if (app.scr_hensu[4459 + idx] <= 0)
			{
				app.scr_hensu[3759 + idx]++;
				ret++;
				// At the cap, remaining FP is zeroed instead of computing a next requirement.
				if (app.scr_hensu[3759 + idx] >= 98)
					app.scr_hensu[4459 + idx] = 0;
				else
					app.scr_hensu[4459 + idx] = GetNextFP(app, idx);
				// The script-side level copy is updated only from stored level KEY_DIR_MOVE
				// upward.
				if (app.scr_hensu[3759 + idx] >= KEY_DIR_MOVE)
					nakama_set_level_hensu(app,idx);
				otomon_job_bonus_reset(app,idx);
				// Only party-linked gains queue a skill message; idx is stored as the source so
				// the nakama's name is shown.
				if (chr != -1)
				{
					int? skillTblIndex = GetOtomonSkillKaihouLv(app, idx);
					if (skillTblIndex.HasValue)
					{
						i = now_get_skill_max(app, chr);
						k = otomon_para_get(app, idx, 7 + skillTblIndex.Value, 0);
						if (i < KEY_DIR_16)
						{
							app.btl_get_skill[chr][i] = (short)(k + 1);
							app.btl_get_skill_idx[chr][i] = (short)idx;
						}
					}
				}
			}
		}
		return ret;
	}

	/// <summary>
	/// Writes stored level + 1 to the script variable for nakama idx. Indices below 81 map to 99 +
	/// idx, and 81 and up map to 200 + (idx - 81); for example 80 goes to 179 and 81 to 200.
	/// </summary>
	void nakama_set_level_hensu(GameLib app,int idx)
	{
		if (idx >= 81)
			app.scr_hensu[200 + (idx - 81)] = (short)(app.scr_hensu[3759 + idx] + 1);
		else
			app.scr_hensu[99 + idx] = (short)(app.scr_hensu[3759 + idx] + 1);
	}

	/// <summary>
	/// Same mapping with an explicit level value.
	/// </summary>
	void nakama_set_level_hensu(GameLib app,int idx,int level)
	{
		if (idx >= 81)
			app.scr_hensu[200 + (idx - 81)] = (short)level;
		else
			app.scr_hensu[99 + idx] = (short)level;
	}

	/// <summary>
	/// Compares the shown level (stored + 1) with otomon_skill_kaihou_lv_tbl; null means this level
	/// unlocks nothing.
	/// </summary>
	int? GetOtomonSkillKaihouLv(GameLib app, int idx)
	{
		int lv = app.scr_hensu[3759+idx] + 1;

		for (int i = 0; i < otomon_skill_kaihou_lv_tbl.Length; i++)
		{
			if (otomon_skill_kaihou_lv_tbl[i] == lv)
				return i;
		}
		return null;
	}

	/// <summary>
	/// Builds the message for queue entry num of party slot idx. A source of 0 or more names the
	/// nakama from the current language's array; -1 names the party character.
	/// </summary>
	string GetSkillSyutokuName(GameLib app,int idx,int num,string skill)
	{
		string idxName;

		if (japan)
		{  
			idxName = app.btl_get_skill_idx[idx][num] >= 0 ? otomon_name[app.btl_get_skill_idx[idx][num]] : get_chr_name(app,app.scr_hensu[1211+idx]);
			return String.Format("{0}:{1}を習得！",idxName,skill);
		}
		else
		{
			idxName = app.btl_get_skill_idx[idx][num] >= 0 ? e_otomon_name[app.btl_get_skill_idx[idx][num]] : get_chr_name(app,app.scr_hensu[1211+idx]);
			return String.Format("{0}: {1} learned!",idxName,skill);
		}
	}

	/// <summary>
	/// Gives num rounds of attribute points for each equipped attribute of party slot idx. Only
	/// living characters below 5 without flag 0x80000 qualify.
	/// </summary>
	void skl_point_dat_set(GameLib app,int idx,int num)
	{
		int i,k,h,chr,cnt;
		int lv;
		int[] kihon_danger = new int[4] { 0,1,2,3 };
		int[] wep_danger   = new int[4] { 0,1,2,3 };
		int[] wep_tbl      = new int[4] { 1025,1026,1027,1028 };

		chr = app.scr_hensu[1211+idx];
		if (btl_chr_hp_get(app,idx) > 0 && (app.btl_chr_flg[idx] & 0x80000) == 0 && chr < 5)
		{
			cnt = 0;
			// Compacts the four slots at 1025 + chr * 4: wep_danger keeps the slot number (the
			// lvup_cnt track) and kihon_danger the attribute, and entries past cnt stay -1.
			// Example: slots {-1, 3, -1, 5} give cnt 2, tracks {1, 3} and attributes {3, 5}.
			for (k = 0; k < 4; k++)
			{
				kihon_danger[k] = -1;
				if (app.scr_hensu[wep_tbl[k]+chr*4] != -1) {
					wep_danger[cnt] = k;
					kihon_danger[cnt++] = app.scr_hensu[wep_tbl[k]+chr*4];
				}
			}
			for (k = 0; k < num; k++) {
				for (i = 0; i < cnt; i++) {
					if (kihon_danger[i] != -1) {
						h = app.lvup_cnt[wep_danger[i]][idx];
						// Pending level-ups h are added to the stored level, so the cap check uses
						// the level the character will have. magic_lv_up_chk returns the new
						// total, so subtracting h adds only the fresh level-ups.
						if (lv_up_cap_chk(app,chr,app.scr_hensu[1057+chr+kihon_danger[i]*8]+1+h,wep_danger[i]) == 0) {
							lv = zoku_exp_get(app,chr,kihon_danger[i],app.scr_hensu[1057+chr+kihon_danger[i]*8]+1+h);
							app.scr_hensu[587+chr+kihon_danger[i]*8] += (short)lv;
							app.lvup_cnt[wep_danger[i]][idx] += (sbyte)(magic_lv_up_chk(app,chr,kihon_danger[i],h,wep_danger[i]) - h);
						}
					}
				}
			}
		}
	}
	/// <summary>
	/// Subtracts num from party slot i's remaining experience (a two-short value at 907 + chr * 2)
	/// and returns the levels gained. Only living characters below 5 without flag 0x80000 take
	/// part, and pending levels collect in lvup_cnt[0][i].
	/// </summary>
	int exp_dat_set(GameLib app,int i,int num)
	{
		int chr;
		int ret = 0;

		chr = app.scr_hensu[1211+i];
		if (btl_chr_hp_get(app,i) > 0 && (app.btl_chr_flg[i] & 0x80000) == 0
		 && chr < 5) {
			sint_add(app,app.scr_hensu,907+chr*2,-num);

			// Each pass adds one level and refills the counter with the next cost; at a cap of 98
			// (stored plus pending) the counter is zeroed. Example: level 10, remaining 20, num 50
			// leaves -30; one level adds ply_next_lv[11] = 83, giving 53 and a result of 1.
			while (sint_get(app,app.scr_hensu,907+chr*2) <= 0) {
				if (app.scr_hensu[899+chr]+app.lvup_cnt[0][i] >= 98) { 
					sint_set(app,app.scr_hensu,907+chr*2,0);
					break;
				}
				else
				{
					app.lvup_cnt[0][i]++;

					if (app.scr_hensu[899 + chr] + app.lvup_cnt[0][i] < 98)
					{
						sint_add(app, app.scr_hensu, 907 + chr * 2, ply_next_lv[app.scr_hensu[899 + chr] + app.lvup_cnt[0][i]]);
					}
					else
					{
						int idx = (app.scr_hensu[899 + chr] + app.lvup_cnt[0][i] - 99) / 100;
						if (idx < 0)
							idx = 0;
						else if (idx >= ply_next_lv2.Length)
							idx = ply_next_lv2.Length - 1;

						sint_add(app, app.scr_hensu, 907 + chr * 2, ply_next_lv2[idx]);
					}

					ret++;
				}
			}
			// Total earned experience at 969 + chr * 2 grows by num and is capped at 999,999,999.
			sint_add(app,app.scr_hensu,969+chr*2,num);
			if (sint_get(app,app.scr_hensu,969+chr*2) > 999999999)
				sint_set(app,app.scr_hensu,969+chr*2,999999999);
		}
		return ret;
	}

	/// <summary>
	/// Determines if there are new magics available after level up or wep use.
	/// </summary>
	void magic_master_chk(GameLib app,int idx,int h_zoku)
	{
		int i,chr,num;

		chr = app.scr_hensu[1211+idx];
		// Scans the attribute's rows; a negative column 7 never unlocks. The learned bit is set
		// for any slot, but the message is queued only for slots below btl_ply_max.
		for (i = skl_start_tbl[h_zoku]; i < skl_start_tbl[h_zoku]+skl_max_tbl[h_zoku]; i++)
		{
			if (skill_data_tbl[i][7] >= 0 && skill_data_tbl[i][7] <= app.scr_hensu[1057+chr+h_zoku*8] + 1
			 && sint_bit_get(app,app.scr_hensu,763+chr*KEY_DIR_1,KEY_DIR_1,i+1) == 0)
			{
				sint_bit_set(app,app.scr_hensu,763+chr*KEY_DIR_1,KEY_DIR_1,i+1,1);
				if (idx < app.btl_ply_max)
				{
					num = now_get_skill_max(app,idx);
					if (num < KEY_DIR_16)
						app.btl_get_skill[idx][num] = (short)(i+1);
				}
			}
		}
	}

	/// <summary>
	/// Resets the learned-skill queue and display position for all six slots.
	/// </summary>
	void get_skill_tbl_clear(GameLib app)
	{
		int i,j;

		for (i = 0; i < 6; i++)
		{
			app.get_skill_tbl_idx[i] = 0;
			for (j = 0; j < KEY_DIR_16; j++)
				app.btl_get_skill[i][j] = 0;
		}
	}

	/// <summary>
	/// First battle-setup step: frees map-side images, takes the retry snapshot, shows the loading
	/// screen and sets the next phase.
	/// </summary>
	void pha_btl_ini(GameLib app)
	{
		btl_chr_obj_layer_reset();
		GSYS.route_ctrl_init(1);
		ply_next_pos_init(app);
		shared_data.sys_window_flg |= (short)KEY_DIR_18;
		shared_data.key_spr_not_draw = 1;
		btl_retry_data_init(app);
		ctl_img_free(app);
		map_chr_img_free(app);
		keep_read_tex_name_reset();
		image_delete(app,11);
		image_delete(app,KEY_DIR_MOVE);
		image_delete(app,KEY_DIR_25);
		image_delete(app,KEY_DIR_31);
		app_image_delate(app);
		app.map_op_del_flg = true;
		GSYS.res_unload_req_flg = 1;
		if (layer_zoom[1] != 1f)
		{
			app.bk_layer_zoom = layer_zoom[1];
			layer_zoom[1] = 1;
		}
		draw_now_loading(app,app.sysTim,b_icade_col_par_get());
		app.gamPha = KEY_DIR_MOVE;

		// Collect, wait for finalizers, then collect again, so objects released by finalizers are
		// reclaimed before battle models load.
		System.GC.Collect();
		System.GC.WaitForPendingFinalizers();
		System.GC.Collect();

		int i;

		// Matches the battle character object count to sys_save[KEY_DIR_29]. Extra objects are
		// deleted; missing ones are loaded from cha/bt_cha with the cha/player00 controller at the
		// current ply_speed.
		if (app.def_chr_obj_num > app.sys_save[KEY_DIR_29]) {
			for (i = app.sys_save[KEY_DIR_29]; i < app.def_chr_obj_num; i++)
				deleteGameObjectRec(i);
		}
		else if (app.def_chr_obj_num < app.sys_save[KEY_DIR_29]) {
			for (i = app.def_chr_obj_num; i < app.sys_save[KEY_DIR_29]; i++) {
				GSYS.fbx_data_read(i,"cha/bt_cha");
				if (GSYS.cobj_data_obj[i] != null)
				{
					Animator anim = GSYS.cobj_data_obj[i].GetComponent<Animator>();
					anim.runtimeAnimatorController = Resources.Load("cha/player00") as RuntimeAnimatorController;
					anim.speed = 1 * ply_speed;
				}
			}
		}
		app.def_chr_obj_num = app.sys_save[KEY_DIR_29];
	}

	/// <summary>
	/// While a chained battle's effects are still being removed, only the loading screen is drawn
	/// and the phase is left unchanged, so this step runs again.
	/// </summary>
	void pha_btl_retry_ini(GameLib app)
	{
		if (app.mayose_btl_num != 0 && next_btl_efe_delete_wait() != 0) {
			draw_now_loading(app,app.sysTim,b_icade_col_par_get());
			return;
		}

		app.jidou_muki = -1;
		if (app.scr_hensu[422] == 0)
			app.scr_hensu[422] = 2;
		app.scr_flg[59] = 0;
		app.btl_pause_flg = 0;
		app.gamPha = KEY_DIR_19;
		app.sftKeyChg = 0;
		app.ply_stat_draw_flg = 1;
		// A retry or the next chained battle keeps the loaded character images and voices.
		if (app.btl_retry_flg == 0 && app.btl_mayose_next_btl_flg == 0) {
			btl_chr_img_init(app);
			btl_voi_all_release();
		}
		draw_now_loading(app,app.sysTim,b_icade_col_par_get());
		int i;
		// Each existing object among the first six is stopped, moved to the origin with no
		// rotation, queued for 3D removal and set to cull completely.
		for (i = 0; i < 6; i++) {	
			if (i < app.sys_save[KEY_DIR_29] && GSYS.cobj_data_obj[i] != null) {
				chr_btl_animation_all_stop(app,i,-1);
				GSYS.cobj_data_obj[i].transform.rotation = Quaternion.identity;
				GSYS.cobj_data_obj[i].transform.position = Vector3.zero;
				g3d_del_req(GSYS.cobj_data_obj[i]); 
                GSYS.cobj_data_obj[i].GetComponent<Animator>().cullingMode = AnimatorCullingMode.CullCompletely;
            }
		}
		GC.Collect();
		GC.WaitForPendingFinalizers();
		GC.Collect();
	}

	void pha_btl_ini_map(GameLib app)
	{
		int mapID = 0;

		app.sftKeyChg2    = 0;
		// The fixed field is used when scr_btl_field >= 0, scr_hensu[478] is not 999, and either
		// scr_hensu[437] is nonzero with scr_hensu[438] equal to 0, or scr_hensu[438] is 2.
		if (app.scr_btl_field >= 0 && app.scr_hensu[478] != 999 && !((app.scr_hensu[437] == 0 || app.scr_hensu[438] != 0) && app.scr_hensu[438] != 2)) {
			mapID = app.scr_btl_field;
			app.btbg_kousei_tbl_idx = bt_map_kousei_dat_sub[mapID][0];
		} else {
			// With scr_hensu[460] below 1, the field comes from the tile under the player
			// (position / 60). It is KEY_DIR_1 when scr_flg[KEY_DIR_23] is 1; otherwise the first
			// range match in tbl2 on map_ex_data, then in the main table on the low 16 bits of
			// map_data_put, else 0. Example: tile 120 matches 115-134, giving field 23.
			if (app.scr_hensu[460] < 1) {
				int x,y;
				int map_data;
				int?  bgID = null;

				x = app.gchr_x[app.plyIdx] / 60;
				y = app.gchr_y[app.plyIdx] / 60;

				if (app.scr_flg[KEY_DIR_23] == 1)
					bgID = KEY_DIR_1;
				else {
					map_data = app.map_ex_data[x][y];
					for (var i = 0; i < world_ptn_btl_btbg_tbl2.Length; i++)
					{
						if (map_data >= world_ptn_btl_btbg_tbl2[i][1] && map_data <= world_ptn_btl_btbg_tbl2[i][2])
						{
							bgID = world_ptn_btl_btbg_tbl2[i][0];
							break;
						}
					}

					if (bgID == null)
					{
						map_data = app.map_data_put[x][y] & 0xFFFF;
						for (var i = 0; i < world_ptn_btl_btbg_tbl.Length; i++)
						{
							if (map_data >= world_ptn_btl_btbg_tbl[i][1] && map_data <= world_ptn_btl_btbg_tbl[i][2])
							{
								bgID = world_ptn_btl_btbg_tbl[i][0];
								break;
							}
						}
					}
				}
				
				if (bgID == null)
				{
					bgID = 0;
				}

				mapID = bgID.Value;
				app.btbg_kousei_tbl_idx = bt_map_kousei_dat_sub[mapID][srnd(app) % bt_map_kousei_dat_sub[mapID].Length];
			} else {
				// btl_map_num_set decides the field; the alternative set table is used only when
				// it returns btl_btbg_tbl's ID for that index.
				mapID = btl_map_num_set(app,app.scr_hensu[460] - 1);
				if (mapID != btl_btbg_tbl[app.scr_hensu[460] - 1])
					app.btbg_kousei_tbl_idx = bt_map_kousei_dat_sub[mapID][srnd(app) % bt_map_kousei_dat_sub[mapID].Length];
				else
					app.btbg_kousei_tbl_idx = bt_map_kousei_dat_sub2[app.scr_hensu[460] - 1][srnd(app) % bt_map_kousei_dat_sub2[app.scr_hensu[460] - 1].Length];
			}
		}
		app.keep_btl_field = (short)mapID;
		// Map images are also loaded only for a fresh battle, not on retry or the next chained
		// battle.
		if (app.btl_retry_flg == 0 && app.btl_mayose_next_btl_flg == 0) {
			btl_chr_img_init(app);
			btl_voi_all_release();
			btl_map_png_set(app,mapID);
		}
		app.gamPha = KEY_DIR_ANA_ALL3;
		draw_now_loading(app,app.sysTim,b_icade_col_par_get());
	}

	void pha_btl_ini_map2(GameLib app)
	{
		int i,j,idx,tai;

		req_efe_idx = 0;
		req_efe_idx2 = 0;
		req_star3_efe_delete = false;
		req_efe_delay = 0;
		req_efe_size = 1;
		// Within a chain, the speed already set is kept.
		if (!app.mayose_btl_flg)
			ply_speed = 1 + app.sys_save[144];
		cam_shake_flg = false;
		app.now_def_cam_type = 0;
		app.mnuFlg    = 0;
		app.selMnu    = 0;
		app.selBtl    = 0;
		app.map_rewrite_flg = 1;
		app.gamPha    = KEY_DIR_20;
		app.btl_pha   = 0;
		app.joy_wait  = 4;
		app.btl_mst_max  = 0;
		app.efe_draw_flg = 0;
		app.worpWalk = 0;
		app.player_max = (sbyte)player_num_get(app);
		tai = tairetu_num_get(app);
		// Formation type is read per set (scr_hensu[4455], three entries each) for the character
		// in party slot 0.
		app.btl_jinkei_type = app.scr_hensu[4675+app.scr_hensu[4455] * 3 + app.scr_hensu[1211]];
		btl_init(app);
		app.btl_esc_flg = false;
		// Escape is allowed when scr_hensu[437] is 0, or when scr_hensu[438] is neither 0 nor 2.
		if (app.scr_hensu[437] == 0 || (app.scr_hensu[438] != 0 && app.scr_hensu[438] != 2))
			app.btl_esc_flg = true;
		if (!app.mayose_btl_flg) {
			idx = 0;
			// Occupied party slots take consecutive layout rows, so an empty slot leaves no gap.
			for (i = 0; i < 6; i++) {
				if (app.scr_hensu[1211+i] >= 0) {
					for (j = 0; j < 6; j++)
						app.btl_chr_pos_dat[idx,j] = btl_chr_pos_dat_sub[tai-1][idx][j];
					idx++;
				}
			}
			for (j = 0; j < 6; j++)
				app.btl_chr_pos_dat[3,j] = btl_chr_pos_dat_sub[3][0][j];
		}
		// A value of 999 starts a chain against the enemy in scr_hensu[1238]: three battles if it
		// is below 220, one otherwise, with escape allowed.
		if (app.scr_hensu[478] == 999) {
			app.scr_hensu[478] = app.scr_hensu[1238];
			app.btl_esc_flg = true;
			if (app.scr_hensu[1238] < 220)
				app.mayose_btl_num = 3;
			else
				app.mayose_btl_num = 1;
			app.mayose_btl_flg = true;
			app.mayose_btl_chk = 0;
		} else {
			// Flag 142 = 2 starts a three-battle chain from scr_hensu[478], unless a chain is
			// already running and this is not a retry. In a running chain, escape opens when a
			// monster group exists at the player's cell, and the chain counter advances.
			if (app.scr_flg[142] == 2 && !(app.mayose_btl_flg && app.btl_retry_flg == 0)) {
				app.scr_hensu[1238] = app.scr_hensu[478];
				app.mayose_btl_num = 3;
				app.mayose_btl_flg = true;
				app.mayose_btl_chk = 0;
			} else if (app.mayose_btl_flg) {
				if (app.scr_flg[142] != 2)
				{
					idx = monster_group_get(app,app.gchr_x[app.plyIdx] / app.map_cel_size,app.gchr_y[app.plyIdx] / app.map_cel_size,1);
					if (idx != -1)
						app.btl_esc_flg = true;
				}
				app.mayose_btl_chk++;
			} else {
				app.mayose_btl_chk = 0;
			}
		}
		// btl_init ran with the player_num_get count; from here on player_max holds the formation
		// count.
		app.player_max = (sbyte)tairetu_num_get(app);
		app.btl_short_cut_num = 0;
		app.btl_chr_lv_ave = 0;
		app.btl_emy_max_lv = 0;
		app.emy_iwa_num = 0;
		app.emy_takara_num = 0;
		app.gamPha = 75;
		app.ply_fbx_load_idx = 0;
		app.ply_fbx_load_idx2 = -1;
		draw_now_loading(app,app.sysTim,b_icade_col_par_get());
	}
}

/*
 * Declares GameLib's shared working storage as public instance fields, almost all of them
 * fixed-length arrays whose sizes are set by the initializers here. A C# array cannot change
 * length, only be replaced. The initializers run when a GameLib instance is constructed, so every
 * array exists from then on. The inner arrays of each jagged field, such as map_data or
 * move_pos_x, stay null until other code assigns them. Many fields form parallel groups that share
 * one index and one length, for example 12 battle slots, 16 movers with 20-entry work buffers, 190
 * grid characters, 120 warp entries and 6000/7000-entry script stores. Code indexing any member of
 * a group must stay below that group's shared length.
 */
using System;
using UnityEngine;
using System.Text;

/// <summary>
/// 【ゲーム専用】ゲーム専用システム
/// 　ここにゲーム中に使用させたいシステムを記述する
/// </summary>
public partial class gameSystem {

/********************
  ゲーム専用変数
*********************/
#region
public partial class GameLib {
	public String[] soft_label = new String[2]; /* ソフトのラベル */
	/// <summary>
	/// menu_return, menu_end and c_menu_return are sbyte flags of two entries each, so index 0 and
	/// 1 are the only valid slots. Each element starts at 0, the sbyte default.
	/// </summary>
	public sbyte[] menu_return = new sbyte[2]; /* 各メニュー用フラグ（戻り） */
	public sbyte[] menu_end = new sbyte[2]; /* 各メニュー用フラグ（終了） */
	public sbyte[] c_menu_return = new sbyte[2]; /* カスタム専用（戻り） */
	/// <summary>
	/// Holds 200 flags, all false at construction, because bool elements default to false. The
	/// texture size table _tex_size has 300 entries, so a texture number valid there is not
	/// automatically a valid index here.
	/// </summary>
	public bool[] texture_load_flg = new bool[200]; /* テクスチャロード済フラグ */
	/// <summary>
	/// Unlike the other String arrays in this class, all five elements start as empty strings
	/// rather than null. Code can therefore concatenate or measure them before any assignment
	/// without a NullReferenceException.
	/// </summary>
	public String[] dia_sub_str = new String[5]{"","","","",""}; /* ダイアログの第２文字列（上部）に埋め込む文字列 */
	/// <summary>
	/// now_scr_msg and its save copy save_now_scr_msg both hold four strings. Their elements start
	/// as null, so a whole-array copy between them lines up index for index, but calling string
	/// methods on an unassigned element throws.
	/// </summary>
	public String[] now_scr_msg = new String[4]; /* 現在表示中のメッセージスクリプト */
	public String[] save_now_scr_msg = new String[4]; /* 現在表示中のメッセージスクリプトのセーブ用 */
	/// <summary>
	/// scr_keep_msg, scr_keep_msg_code_flg and scr_keep_name_idx each hold 15*10 = 150 entries, so
	/// one index addresses the same kept message entry in all three. scr_keep_msg_line has only
	/// four entries and cannot share that index.
	/// </summary>
	public String[] scr_keep_msg = new String[15*10]; /* メッセージウインドウに表示されている文字列を保存して */
	public int[] scr_keep_msg_code_flg = new int[15*10]; /* メッセージウインドウに表示されている文字列を保存して */
	public int[] scr_keep_msg_line = new int[4]; /* その文字列を表示した桁（戻すときに、その桁から表示してみたり） */
	public short[] scr_keep_name_idx = new short[15*10]; /* メッセージウインドウに表示されている文字列を保存して */
	public int[] scr_msg_draw_flg = new int[4]; /* メッセージスクリプトの表示可能フラグをセットする（０は処理しない　１は表示する） */
	/// <summary>
	/// Allocated as 256+100 = 356 sbytes, each in the range -128 to 127. Any value written here
	/// from a wider type is truncated by the cast.
	/// </summary>
	public sbyte[] sys_save = new sbyte[256+100]; /* セーブ用システムダミー */
	public short[] menu_save_otomo_img_keep = new short[3]; /* メニューやカスタムとかに行くとき、仲間の画像番号を保存しておく */
	public short[] btl_act_que_tbl = new short[12]; /* 行動順バックアップ */

	/// <summary>
	/// These seven arrays of 12 shorts are indexed by the same battle character slot as the
	/// btl_chr_* status arrays further down. Every valid slot index is therefore 0 to 11.
	/// </summary>
	public short[] btl_chr_pos    = new short[12];		/* 表示先の位置をセットする */
	public short[] btl_chr_area   = new short[12];		/* 主人公表示の戦闘域設定 */
	public short[] btl_chr_down_x = new short[12];		/* 区間移動時に離れる距離 */
	public short[] btl_chr_down_y = new short[12];		/* 区間移動時に離れる距離 */
	public short[] btl_chr_cen_x  = new short[12];		/* 戦闘域の中心点 */
	public short[] btl_chr_cen_y  = new short[12];		/* 戦闘域の中心点 */
	public short[] btl_chr_cen_xd = new short[12];		/* 距離上の戦闘域の中心点 */

	/// <summary>
	/// Only the outer six entries exist after construction. Each btl_get_skill[i] and
	/// btl_get_skill_idx[i] is null until assigned, and the two are meant to be read with the same
	/// i.
	/// </summary>
	public short[][] btl_get_skill = new short[6][];		/* 評価用取得スキル保存 */
	public short[][] btl_get_skill_idx = new short[6][];		/* 評価用取得スキル保存（強さのインデックス） */

	/// <summary>
	/// These four map tables each have 256 outer entries, matching map_data, map_data_put,
	/// map_atr_cnt and map_dat_height below. Every inner array starts null, so each row must be
	/// created before it is indexed.
	/// </summary>
	public sbyte[][] map_emy_data = new sbyte[256][]; /* モンスター登場データ */
	public short[][] map_ex_data = new short[256][];
	public short[][] map_ex2_data = new short[256][];
	public short[][] map_ex_data_hit = new short[256][]; /* マップ拡張データ（当たり判定情報） */

	/// <summary>
	/// Every v2_scr_* field, like the v2_mini_scr_* and v2_scr_now_* groups, is an int pair. Only
	/// indices 0 and 1 are valid, and all values start at 0.
	/// </summary>
	public int[] v2_scr_x = new int[2];
	public int[] v2_scr_y = new int[2];
	public int[] v2_scr_min_x = new int[2];
	public int[] v2_scr_min_y = new int[2];
	public int[] v2_scr_max_x = new int[2];
	public int[] v2_scr_max_y = new int[2];
	public int[] v2_scr_put_size_x = new int[2];
	public int[] v2_scr_put_size_y = new int[2];
	public int[] v2_scr_ofs_x = new int[2];
	public int[] v2_scr_ofs_y = new int[2];
	public int[] v2_scr_put_dot_size_x = new int[2];
	public int[] v2_scr_put_dot_size_y = new int[2];
	
	/* ミニマップ表示用 */
	public int[] v2_mini_scr_x = new int[2];
	public int[] v2_mini_scr_y = new int[2];
	public int[] v2_mini_scr_put_size_x = new int[2];
	public int[] v2_mini_scr_put_size_y = new int[2];
	public int[] v2_mini_scr_put_dot_size_x = new int[2];
	public int[] v2_mini_scr_put_dot_size_y = new int[2];

	/// <summary>
	/// The 50 outer entries exist from construction, but each scr_stop[i] stays null until
	/// assigned. A read without that assignment throws rather than returning 0.
	/// </summary>
	public short[][] scr_stop = new short[50][]; /* 停止配列（スクリプトのインタプリター機能を使用して用途は決められる） */


	/* string系 */
	public String[] any_str = new String[4];	/* 汎用文字列格納変数 */
	public String   diaStr = "";		/* ダイアログ文字列 */
	public String   diaSubStr = "";	/* ダイアログの第２文字列に埋め込む文字列 */
	public String   diaTtlStr = "";	/* ダイアログのタイトル文字列 */

	/* キャラクターパターンデータをメモリにロード */
	public short[] all_ptn = new short[5924];				/* キャラクターパターンデータを入れる器 */
	/// <summary>
	/// all_ptn holds 5924 shorts and all_idx holds 1481. 5924 is exactly four times 1481.
	/// img_type_tbl has only 70 entries, so it is not indexed by the same range as all_idx.
	/// </summary>
	public short[] all_idx = new short[1481];				/* キャラクターパターンデータのインデックスを入れる器 */
	public sbyte[] img_type_tbl = new sbyte[70];		/* インデックスのキャラクター番号から、画像のファイルタイプを引いたもの */

	/// <summary>
	/// resDat has a fixed 1200-sbyte capacity. Data longer than that cannot be stored whole here
	/// without another array being assigned in its place.
	/// </summary>
	public sbyte[] resDat = new sbyte[1200];				/* ロードするデータを入れる器 */

	public short[] efe_draw_slide_x = new short[32];		/* 効果線背景用のスライド：X */
	public short[] efe_draw_slide_spd = new short[32];		/* 効果線背景用のスライド：速度 */

	/* 主人公の移動時床判定用 */
	public short[] mov_yuka_x = new short[2];				/* 最後に踏んだ座標配列のＸ */
	public short[] mov_yuka_y = new short[2];				/* 最後に踏んだ座標配列のＹ */
	public short[] mov_yuka_chk_chr = new short[2];	/* チェック時に、判定キャラをセットする */

	/* átrで、主人公が通った場所に使用............ */
	public sbyte[] trwWlk = new sbyte[2];	/* 通った場所のatr */

	/* 汎用的に使用できるデータ配列 */
	public sbyte[] any_buff = new sbyte[524288];

	/// <summary>
	/// The three shop lists share length 450, so index i gives the item, its int price and its
	/// count together. Prices are int while items and counts are short, whose largest value is
	/// 32767.
	/// </summary>
	public short[] shop_item_list = new short[450]; /* 品物リスト */
	public int[] shop_price_list = new int[450];
	public short[] shop_buy_num_list = new short[450];

	/* キャラクターの移動テーブルによる指定 */
	public sbyte[,] chr_ani_end_req = new sbyte[49, 3]; /* キャラクター種類毎に対してのモーション終了フラグ */

	/* モンスターの、オブジェクトの特別アニメ要求  0=番号 1=開始フレーム数 2=スキル番号*/
	public ObjAniReq[] btl_obj_ani_req = new ObjAniReq[49];

	/// <summary>
	/// The three held-item lists have different lengths: 450, 150 and 50. The 450 length equals
	/// shop_item_list and menu_one_page_data, so a loop bounded by one of those can index
	/// have_item_list but would overrun the other two.
	/// </summary>
	public short[] have_item_list = new short[450]; /* ラムダ単なる、アイテム入手中の数 */
	public short[] have_item_list2 = new short[150]; /* 特殊アイテム*/
	public short[] have_item_list3 = new short[50]; /* 装備品はここに*/

	/// <summary>
	/// The four outer entries exist after construction, each an sbyte array left null until
	/// assigned. Values stored in those inner arrays cannot exceed 127.
	/// </summary>
	public sbyte[][] map_item_max_keep_tbl= new sbyte[4][]; /* アイテム取得上限・・・0=空白 1=50で、一応ここでも上限になるように見ている 2=元気玉 3=ドール全快玉 */

	public sbyte[][] map_worp= new sbyte[102][];	/* ワープ配列 */

	/// <summary>
	/// tmp_hensu is a single 680-short array kept on the object. Every user shares it, and nothing
	/// in its declaration isolates one caller's values from another's.
	/// </summary>
	public short[] tmp_hensu = new short[680]; /* メモリ効率のいい使い捨て変数 */
	/// <summary>
	/// sav_tmp_dat and sav_tmp_dat_name both have five outer entries meant to be read with the same
	/// index. Each inner array, of numbers or of names, starts null.
	/// </summary>
	public short[][] sav_tmp_dat = new short[5][];		 /* セーブデータ上に、複数のデータがあるとき使用 */
	public String[][] sav_tmp_dat_name = new String[5][];		 /* セーブデータ上に、複数のデータがあるとき使用＜名前＞ */

	/// <summary>
	/// The length comes from gameSystem.skill_name_tbl at the moment a GameLib is constructed. That
	/// static array must already be assigned then, or the constructor throws a
	/// NullReferenceException, and a later change to its length does not resize this array.
	/// </summary>
	public short[] bh_item_list = new short[gameSystem.skill_name_tbl.Length]; /* スキルアイテム */
	public sbyte[] auto_brain_hosei_chk = new sbyte[6];		/* 自動ブレイン補正重複確認 */
	public sbyte[] brain_action_time = new sbyte[6];	/* ブレインモードの時間 */

	public short[] btbg_act_koma = new short[30]; /* 背景のこま数登録 */

	public String[] ply_name_tbl = new String[8]; /* キャラ名テーブル */
	/// <summary>
	/// A rectangular 8 by 14 table holds 112 sbytes in one block. Unlike the jagged fields here,
	/// every row exists and starts at 0, matching the 8 entries of ply_name_tbl.
	/// </summary>
	public sbyte[,] job_brain_tbl = new sbyte[8, 14]; /* キャラの固有ブレインテーブル */
	public sbyte[] sort_chr_tbl = new sbyte[6];/* 順不同です */
	public short[] input_name = new short[18]; /* キャラの名前登録 */

	public sbyte[] tbox_map_idx_tbl = new sbyte[32]; /* このマップにある宝物箱を配列化しておく」 */

	public short[] btl_emy_lv = new short[4]; /* 敵Lv */
	/// <summary>
	/// monster_dat_tbl has four null inner int arrays. monster_dat_tbl_uni is a flat 22-entry list,
	/// and the 4-entry group arrays next to it share the first dimension with
	/// now_monster_group_keep_tbl's [4, 3].
	/// </summary>
	public int[][] monster_dat_tbl = new int[4][]; /* ストーリー登場モンスターの数総数 */
	public int[] monster_dat_tbl_uni = new int[22]; /* ストーリー登場モンスターリスト（ユニーク） */
	public short[] now_monster_group_tbl = new short[4]; /* モンスターのグループ */
	public short[,] now_monster_group_keep_tbl = new short[4, 3]; /* モンスターのグループ（前のキーを保持） */

	public int[] efe_para_fix = new int[4]; /* EFEでセットするパーティクルの大きさ補正値 */

	public int[] e_pos = new int[2]; /* 二次元錬成画像のＸＹポジション */

	public short[,] main_koudou_data = new short[4, 6]; /* コンバトラの固有行動の配列 */

	/// <summary>
	/// Three hundred outer entries are created, but every _tex_size[i] is null until a size pair or
	/// other short array is assigned to it.
	/// </summary>
	public short[][] _tex_size = new short[300][]; /* テクスチャのサイズ取得配列 */

	/* ランダム */
	public long[] srnd_x = new long[2];
	public long[] srnd_y = new long[2];
	public long[] srnd_z = new long[2];
	public long[] srnd_w = new long[2];
	public long[] crc_table = new long[256];

	/* 敵から入手したアイテムの情報格納用 */
	public short[] getItem = new short[30];
	/// <summary>
	/// The five getItem* arrays share length 30, so one index describes one obtained item across
	/// item number, enemy level, rarity level, weapon offset and weapon set index.
	/// </summary>
	public short[] getItemEmyLv = new short[30];
	public short[] getItemRareLv = new short[30];
	public short[] getItemWepOfs = new short[30];
	public short[] getWepSetIdx = new short[30];

	public short[] image_ptn = new short[157]; /* マップチップの画像番号開始位置を保持 */

	/// <summary>
	/// The five keep_*_tbl arrays each hold five shorts. One index reads the weapon, armour and
	/// three accessory IDs of the same entry together.
	/// </summary>
	public short[] keep_wep_tbl = new short[5]; /* 現在装備している武器ＩＤを入れる */
	public short[] keep_amr_tbl = new short[5]; /* 現在装備しているアーマーＩＤを入れる */
	public short[] keep_ace_tbl = new short[5]; /* 現在装備しているアクセＩＤを入れる */
	public short[] keep_ace2_tbl = new short[5]; /* 現在装備しているアクセＩＤを入れる */
	public short[] keep_ace3_tbl = new short[5]; /* 現在装備しているアクセＩＤを入れる */
	public int[] ret_btl_pha = new int[8]; /* 戦闘終了フラグをセットする */

	public int[] keep_death_hp = new int[4]; /* 死亡時の回復量 */


	/* 2d効果線用 */
	public int[][] draw_2d_req_efe_tbl = new int[100][];		/* 二次元効果線の配列 */

#region 関数で使用する変数（途中退避だから、スタック上に置いた方がいいかも） 
	/// <summary>
	/// steal_item_no, steal_msg and steal_wep_set_idx all have 16 entries and line up by index.
	/// steal_msg elements start null while the two short arrays start at 0.
	/// </summary>
	public short[] steal_item_no = new short[16]; /* 盗んだアイテムの番号 */

	public short[] atk_nakama_idx = new short[3]; /* 行動した仲間の情報 */

	/* 戦闘勝利の時に、入手アイテム取得 */
	public short[] btl_emy_no = new short[4]; /* 勝利したときに表示する需要がある・・・敵番号保持 */

	public short[] takara_spd = new short[4]; /* 宝番号 */

	/// <summary>
	/// takara_item_idx is [4, 2], whereas the _kp variants below it and takara_kara_flg_kp are [4,
	/// 3]. A second index of 2 is valid only in the _kp arrays.
	/// </summary>
	public short[,] takara_item_idx = new short[4, 2]; /* 宝アイテム番号 */

	public short[,] takara_item_idx_kp = new short[4, 3]; /* No.35No.37の宝アイテム番号」 */

	public short[,] takara_item_idx_kp2 = new short[4, 3]; /* 宝アイテム番号 */

	public bool[] takara_kara_flg = new bool[4]; /* からっぽフラグ */

	public bool[,] takara_kara_flg_kp = new bool[4, 3]; /* No.35No.37のからっぽフラグ」 */

	/// <summary>
	/// kp_btl_chr_flg3 adds a second dimension of three to the 12-slot shape of btl_chr_flg3. A
	/// battle slot index from 0 to 11 therefore fits both.
	/// </summary>
	public int[,] kp_btl_chr_flg3 = new int[12, 3];

	/* チャート専用データ */
	public int menu_chart_mode = -1;
	/// <summary>
	/// menu_chart_mode, menu_chart_cnt and tboxAkiSelect start at -1 rather than the 0 default the
	/// other int fields get. chartWait starts at 5.
	/// </summary>
	public int menu_chart_cnt = -1;
	public int chartWait = 5;
	public int tboxAkiSelect = -1;

	public short[] mon_set_area_tbl = new short[4]; /* ユニークモンスター配置 */
	public short[,] kp_mon_set_area_tbl = new short[4, 3];

	public short[] rand_mag_dat = new short[2]; /*      数値       */

	public sbyte[] req_sound = new sbyte[2]; /* サウンド要求 */

	/* アニメテーブル保持 */
	public sbyte[][] lvup_cnt = new sbyte[4][];
	/// <summary>
	/// The lvup and nakama_lvup count and animation tables each have four outer entries. Their
	/// inner sbyte arrays stay null until assigned.
	/// </summary>
	public sbyte[][] lvup_ani = new sbyte[4][];

	/* アニメテーブル保持 */
	public sbyte[][] nakama_lvup_cnt = new sbyte[4][];
	public sbyte[][] nakama_lvup_ani = new sbyte[4][];

	/* スキル配列を読み込めるか */
	public sbyte[] get_skill_tbl_idx = new sbyte[6]; /* プレイヤー分読み込み */

	/* モンスターが気絶したかの工程度数保持 */
	public sbyte[][] btl_mon_ev_cnt = new sbyte[4][];
	/// <summary>
	/// btl_dam_moji is three levels deep, but only the 3000 outer entries exist at construction.
	/// Both inner levels must be assigned before any element is read, and 3000 matches the
	/// req_dam_tbl group.
	/// </summary>
	public sbyte[][][] btl_dam_moji = new sbyte[3000][][]; /* 敵が被ったダメージの量（横に表示されるダメージのこと」 */

	public sbyte[] btl_emy_atk_tag = new sbyte[4]; /* コンバトラ行動順操作用ダミー */

	public short[] keep_chr_narabi = new short[6];
	public sbyte[] keep_chr_tairetu = new sbyte[6];

	/* スキルのクールタイム保持 */
	public sbyte[,,] skill_cool_time = new sbyte[6, 5, 6];

	public sbyte[] stat_icon_draw_time = new sbyte[4]; /* ステータス効果時間 */

	/* 追撃処理フラグ */
	public bool[] fa_tuika_dam_flg = new bool[6];

	/* 追撃処理フラグ */
	public bool[,] fa_tuika_dam_flg2 = new bool[4, 4];

	/* 追撃チェックフラグ */
	public bool[] tuigeki_chk_flg = new bool[12];

	/* 繰り返し何も入手できなくなったらストップする */
	public bool[][] steal_end_chk = new bool[4][];
	/// <summary>
	/// steal_end_chk and btl_mon_ev_chk each have four outer entries whose bool arrays start null.
	/// btl_mon_ev_cnt shares that outer length of four.
	/// </summary>
	public bool[][] btl_mon_ev_chk = new bool[4][];

	public bool[] death_dam_req_flg = new bool[6]; /* 死亡時にアクションを有効にするか */

	public bool[] action_two_flg = new bool[12]; /* ２回行動モードのところ */

	public bool[] buki_kouka_chk_flg = new bool[12]; /* 武器効果中に１度のみ残る処理 */

	public bool[] dam_bar_write_flg = new bool[4];		/* ダメージバー書くフラグ */
	public bool[] dam_tenmetu_flg = new bool[4];		/* ダメージ点滅フラグ */

	public sbyte[] tag_lock_idx = new sbyte[4]; /* ロックオンしている条件で入った場合ダミー */

	public String[] steal_msg = new String[16]; /* メッセージ情報追加配列 */

	public short[] steal_wep_set_idx = new short[16]; /* 武器を追加しとくためのダミー */

	/// <summary>
	/// The btl_chr_* arrays from here down all have 12 entries indexed by battle slot. HP, SP and
	/// flags are int, while most stats are short and so top out at 32767. dam_keep_tbl is long.
	/// </summary>
	public int[] btl_chr_hp = new int[12];
	public int[] btl_chr_hp_write = new int[12];
	public int[] btl_chr_hp_max = new int[12];
	public int[] btl_chr_sp = new int[12];
	public int[] btl_chr_sp_max = new int[12];
	public int[] btl_chr_sp_write = new int[12];
	public int[] btl_chr_bp_write = new int[12];
	public int[] btl_chr_flg = new int[12];
	public int[] btl_chr_flg2 = new int[12];
	public int[] btl_chr_flg3 = new int[12];
	public long[] dam_keep_tbl = new long[12];
	public short[] btl_chr_str = new short[12];
	public short[] btl_chr_atk2 = new short[12];
	public short[] btl_chr_def = new short[12];
	public short[] btl_chr_def2 = new short[12];
	public short[] btl_chr_mnd = new short[12];
	public short[] btl_chr_mnd2 = new short[12];
	public short[] btl_chr_mdef = new short[12];
	public short[] btl_chr_mdef2 = new short[12];
	public short[] btl_chr_agl = new short[12];
	public short[] btl_chr_agl2 = new short[12];
	public int[] btl_chr_stat = new int[12];
	public short[] btl_chr_size = new short[12];
	public short[] btl_chr_turn = new short[12];
	public short[] btl_chr_skill = new short[12];
	public short[] btl_chr_img_no = new short[12];
	public short[] btl_chr_col_no = new short[12];
	public short[] btl_chr_add_str = new short[12];
	public short[] btl_chr_add_def = new short[12];
	public short[] btl_chr_add_agl = new short[12];
	public short[] btl_chr_add_mnd = new short[12];
	public short[] btl_chr_add_mdef = new short[12];
	public short[] btl_chr_add_str2 = new short[12];
	public short[] btl_chr_add_def2 = new short[12];
	public short[] btl_chr_add_agl2 = new short[12];
	public short[] btl_chr_add_mnd2 = new short[12];
	public short[] btl_chr_add_mdef2 = new short[12];
	/// <summary>
	/// The *_keep arrays mirror the short stat arrays above with the same 12 slots. Copying
	/// btl_chr_str into btl_chr_str_keep element for element therefore needs no bounds adjustment.
	/// </summary>
	public short[] btl_chr_str_keep = new short[12];
	public short[] btl_chr_def_keep = new short[12];
	public short[] btl_chr_mnd_keep = new short[12];
	public short[] btl_chr_mdef_keep = new short[12];
	public short[] btl_chr_agl_keep = new short[12];
	public short[] btl_chr_width = new short[12];
	public short[] btl_chr_height = new short[12];
	/// <summary>
	/// btl_chr_pos_ofsz and btl_chr_alpha_now are float copies alongside the short btl_chr_alpha.
	/// Conversions between them truncate fractions when going back to short.
	/// </summary>
	public float[] btl_chr_pos_ofsz = new float[12];
	public short[] btl_chr_alpha = new short[12];
	public float[] btl_chr_alpha_now = new float[12];
	/// <summary>
	/// btl_chr_col, btl_chr_scale and btl_chr_scale_kp are [12, 3] float blocks. Every element
	/// starts at 0, so an unset scale is zero in all three components, not one.
	/// </summary>
	public float[,] btl_chr_col = new float[12, 3];
	public float[,] btl_chr_scale = new float[12, 3];
	public float[,] btl_chr_scale_kp = new float[12, 3];
	/// <summary>
	/// The btl_tame arrays have four entries, fewer than the 12 battle slots. A slot index above 3
	/// is out of range here.
	/// </summary>
	public int[] btl_tame_hp_write = new int[4];
	public int[] btl_tame_hp_max = new int[4];
	public short[] btl_tame_skill = new short[4];
	/// <summary>
	/// These arrays of Unity GameObject references start with every element null. Code must assign
	/// or instantiate an object before calling members on an element.
	/// </summary>
	public GameObject[] btl_efe_obj_id = new GameObject[8];
	public GameObject[] btl_efe_obj_id_emy = new GameObject[4];
	public GameObject[] btl_efe_obj_id_tag = new GameObject[10];
	public GameObject[] btl_efe_obj_id_ijou = new GameObject[12];
	public GameObject[] limit_burst_efe = new GameObject[2];
	/// <summary>
	/// Each of the three [12][] tables creates only its 12 outer entries. The per-slot sbyte
	/// counters inside start null until assigned.
	/// </summary>
	public sbyte[][] btl_chr_stat_counter = new sbyte[12][];
	public sbyte[][] btl_stat_chk_start_cnt = new sbyte[12][];
	public sbyte[][] btl_stat_chk_max_cnt = new sbyte[12][];
	public sbyte[] btl_chr_skill_tag = new sbyte[12];
	public sbyte[] btl_chr_skill_nakama = new sbyte[12];
	public sbyte[] bom_set_nakama_keep = new sbyte[12];
	public sbyte[,] btl_keep_d_count = new sbyte[12, 3];
	public short[] btl_up_damage = new short[12];
	public sbyte[] btl_chr_lv = new sbyte[12];

	public sbyte[] btl_mst_tag_thk = new sbyte[4]; /* モンスターの場所移動を検索する */

	/// <summary>
	/// btl_ply_zoku has six entries and btl_mst_zoku has four. A battle slot from the 12-entry
	/// arrays cannot be used directly as an index into either without mapping.
	/// </summary>
	public sbyte[] btl_ply_zoku = new sbyte[6]; /* プレイヤーが敵に与えるダメージ属性値 */
	public sbyte[] btl_mst_zoku = new sbyte[4]; /* プレイヤーに与える敵の属性 */

	public sbyte[] btl_mst_skl_tbl_no = new sbyte[4]; /* モンスターのスキルテーブル番号 */

	public sbyte[] btl_ref_draw_time = new sbyte[12]; /* 反射描画のスキル */

	public sbyte[] skill_fore_use_flg = new sbyte[4]; /* 追加初登場の強力スキルを使用する場合に使用する配列＿ */

	public sbyte[] btl_chr_vector = new sbyte[12]; /* -1で攻撃側です */

	public short[] over_kill_num = new short[12]; /* オーバーキル時にダメージに使用する */

	public sbyte[] renkei_atk_chr_idx = new sbyte[12]; /* 連係攻撃に参加したキャラクター番号を取得 */

	public sbyte[] skl_count = new sbyte[12]; /* 回数カウントを保持 */

	/* AIのマドマだっど用ダミー */
	public sbyte[] madmaddo_idx = new sbyte[12];

	/* AIのカバウー用ダミー */
	public sbyte[] kabau_idx = new sbyte[12];

	public bool[] nor_atk_hit_flg = new bool[12]; /* 攻撃ヒットフラグ */
	public bool[] nor_atk_cri_flg = new bool[12]; /* 攻撃キリテン以下フラグ */
	public bool[] renkei_atk_hit_flg = new bool[12]; /* 連係攻撃ヒットフラグ */
	public bool[] renkei_atk_clr_flg = new bool[12]; /* 連係クリアヒットフラグ */

	public short[] kabau_wait_st = new short[12]; /* ウェイトの値 */
	public short[] kabau_wait_add = new short[12]; /* ウェイトの値 */


	/* バトル位置補正開始から、終了の値 */


	public float[] kp_add_mini_ofs_x = new float[12]; /* 0=開始量 1=終了量 */

	public float[] kp_add_fuyuu_ofs_y = new float[12]; /* 0=開始量 1=終了量 */

	public short[] use_zoku_tbl = new short[6]; /* 敵の使用しているブレインタイプの過去データ保持用 */

	/* キャラ毎の透明度マジックナンバー */
	public short[,] btl_chr_alpha_req = new short[30, 5];

	/* キャラ毎のカラー指定 */
	public short[,] btl_chr_color_req = new short[30, 7];

	/* 画像単位の移動（原則的にイーズ処理有） */
	public short[,] btl_chr_trans_req = new short[60, 6];		/* キャラクター毎の画像移動の要求内容 */
	/// <summary>
	/// btl_chr_trans_req and btl_chr_trans_reqf both have 60 rows, twice the 30 rows of the alpha,
	/// colour, rotate and first scale request tables. Vector3 elements start at (0, 0, 0).
	/// </summary>
	public Vector3[,] btl_chr_trans_reqf = new Vector3[60, 2];		/* キャラクター毎の画像移動の要求内容 */

	/* キャラ画像単位の回転量 */
	public short[,] btl_chr_rotate_req = new short[30, 4];
	/// <summary>
	/// Quaternion elements start as the all-zero default, not Quaternion.identity. An unassigned
	/// entry therefore does not represent "no rotation".
	/// </summary>
	public Quaternion[,] btl_chr_rotate_reqf = new Quaternion[30, 2]; /* キャラクター毎の画像回転の要求内容 */

	/* キャラ画像単位の拡大率 */
	public short[,] btl_chr_scale_req = new short[30, 6];
	public short[,] btl_chr_scale_req2 = new short[30, 4];
	/// <summary>
	/// btl_chr_scale_req2f has 60 rows while btl_chr_scale_req2 has 30. A row index from 30 to 59
	/// is valid only for the Vector3 table.
	/// </summary>
	public Vector3[,] btl_chr_scale_req2f = new Vector3[60, 2]; /* キャラクター毎の画像拡大の要求内容 */

	public float[,] btl_chr_pos_dat = new float[6, 6]; /* キャラ画像単位の坐標量 */

	public short[] btl_chr_senjyutu_set = new short[6]; /* 戦術セット番号を引いて自動で入力 */

	/// <summary>
	/// req_dam_tbl_num, req_dam_tbl and btl_tag_set_tbl all have 3000 entries and line up by index.
	/// The damage numbers are long, and each req_dam_tbl[i] starts null.
	/// </summary>
	public long[] req_dam_tbl_num = new long[3000];
	public short[][] req_dam_tbl = new short[3000][]; /* ダメージ配列テーブル */
	public short[] btl_tag_set_tbl = new short[3000]; /* ターゲット設定配列 */

	public short[][] btl_emy_skill = new short[4][]; /* 敵スキル配列ｔｂｌ */

	/* 何ターン後に死亡する要求か */
	public sbyte[] btl_chr_death_turn = new sbyte[4];

	/* モンスターの約名称 */
	public String[] btl_mon_name = new String[4];

	public long[] btl_chr_drain_damage = new long[12]; /* ドレイン（吸収のダメージ）保持 */
	public short[] tuigeki_tag_keep = new short[12]; /* 追撃実行時の位置を保持＿２値とかだと、追撃中に値を書き換えてしまう為 */
	public bool[] btl_kaihi_flg = new bool[12]; /* 回避フラグをセット */

	public short[] btl_mst_thk = new short[4]; /* モンスターの場所移動を検索する */

	public int[] btl_act_que_time_cnt = new int[12]; /* カウントアップ値 */
	/// <summary>
	/// keep_act_que_tbl keeps two shorts for each of the 12 action-order slots. btl_act_que_tbl and
	/// btl_act_que_tbl_back keep one each, so the three share the first index.
	/// </summary>
	public short[,] keep_act_que_tbl = new short[12, 2]; /* ２次元行動順バックアップ */
	public short[] btl_act_que_tbl_back = new short[12]; /* 残り行動バック */

	public String[] sys_msg = new String[2];	/* メッセージを保存する */

	/* バトルはここから */
	public bool[,] kp_leader_emy_flg = new bool[4, 3]; /* リーダー確認 */
	/// <summary>
	/// The four kp_*_emy_flg tables share the [4, 3] shape of takara_kara_flg_kp and
	/// kp_mon_set_area_tbl, and start all false.
	/// </summary>
	public bool[,] kp_kachin_emy_flg = new bool[4, 3]; /* カチーン */
	public bool[,] kp_bom_emy_flg = new bool[4, 3]; /* ボンボン */
	public bool[,] kp_big_emy_flg = new bool[4, 3]; /* ビッグ */
	/* 戦闘処理ここまで */

/*[II]画像移動システム用 */
	public int[] MoveChr = new int[16]; /* 移動対象のキャラクターを登録 */
	/// <summary>
	/// move_pos_idx and move_pos_cnt are per-mover ints for the 16 movers registered in MoveChr. An
	/// index into move_pos_x[i] and its sibling arrays must stay below that inner array's length.
	/// </summary>
	public int[] move_pos_idx = new int[16]; /* 移動する座標配列の現在位置を登録 */
	public int[] move_pos_cnt = new int[16]; /* 移動する座標配列の最大数を登録 */
	public int[] move_lop_flg = new int[16]; /* 座標リピートフラグ */
	public int[] move_wait_time = new int[16]; /* 移動処理一時停止時間 */
	public short[] move_chr_spd_mem = new short[16]; /* 元になるスピードのメモ */
	/// <summary>
	/// Each move_* jagged field has 16 outer entries, one per mover, and its inner per-step arrays
	/// start null. They must be assigned before the mover is read.
	/// </summary>
	public short[][] move_pos_x = new short[16][];
	public short[][] move_pos_y = new short[16][];
	public short[][] move_spd = new short[16][];
	public short[][] move_wait = new short[16][];
	public sbyte[][] move_muki = new sbyte[16][];
	public sbyte[][] move_jmp = new sbyte[16][];
	public sbyte[][] move_pyon_cnt = new sbyte[16][];
	public int[][] move_flg_set = new int[16][];
	public int[][] move_flg_clr = new int[16][];
	public sbyte[][] move_pyon_rot = new sbyte[16][];
	public sbyte[][] move_ang = new sbyte[16][];
	public sbyte[][] move_ang_cnt = new sbyte[16][];
	public sbyte[][] move_alpha = new sbyte[16][];
	public sbyte[][] move_alpha_time = new sbyte[16][];
	public sbyte[][] move_pyon_rot_frame = new sbyte[16][];
	public sbyte[][] move_draw_ofx = new sbyte[16][];
	public sbyte[][] move_draw_ofy = new sbyte[16][];
	public sbyte[][] move_blend_add = new sbyte[16][];
	public sbyte[][] move_blend_add_cnt = new sbyte[16][];
	public sbyte[][] move_blend_add_time = new sbyte[16][];
	public int[][] move_pos_z = new int[16][];
	public int[][] move_zspd = new int[16][];
	public int[] move_alpha_obj = new int[16];
	public int[] move_alpha_now = new int[16];
	public int[] move_alpha_spd = new int[16];
	public sbyte[] move_blend_add_base = new sbyte[16];
	public int[] move_blend_add_cnt_max = new int[16];
	public int[] move_blend_add_cnt_now = new int[16];
	public int[] move_blend_add_spd = new int[16];

	/// <summary>
	/// The wk_move_* arrays mirror the per-step move_* fields with a fixed 20 entries each. A route
	/// longer than 20 steps cannot be held in them.
	/// </summary>
	public short[] wk_move_pos_x = new short[20];
	public short[] wk_move_pos_y = new short[20];
	public short[] wk_move_spd = new short[20];
	public short[] wk_move_wait = new short[20];
	public sbyte[] wk_move_muki = new sbyte[20];
	public sbyte[] wk_move_jmp = new sbyte[20];
	public sbyte[] wk_move_pyon_cnt = new sbyte[20];
	public int[] wk_move_flg_set = new int[20];
	public int[] wk_move_flg_clr = new int[20];
	public sbyte[] wk_move_pyon_rot = new sbyte[20];
	/// <summary>
	/// move_pru_cnt and the three move_kubifuri_* tables follow the same 16-mover jagged shape as
	/// the move_* group. Their wk_ counterparts also have 20 entries.
	/// </summary>
	public sbyte[][] move_pru_cnt = new sbyte[16][];
	public sbyte[] wk_move_pru_cnt = new sbyte[20];
	public sbyte[] wk_move_ang = new sbyte[20];
	public sbyte[] wk_move_ang_cnt = new sbyte[20];
	public sbyte[] wk_move_alpha = new sbyte[20];
	public sbyte[] wk_move_alpha_time = new sbyte[20];
	public sbyte[] wk_move_pyon_rot_frame = new sbyte[20];
	public sbyte[] wk_move_draw_ofx = new sbyte[20];
	public sbyte[] wk_move_draw_ofy = new sbyte[20];
	public sbyte[] wk_move_blend_add = new sbyte[20];
	public sbyte[] wk_move_blend_add_cnt = new sbyte[20];
	public sbyte[] wk_move_blend_add_time = new sbyte[20];
	public int[] wk_move_pos_z = new int[20];
	public int[] wk_move_zspd = new int[20];
	public short[] wk_move_kubifuri_cnt = new short[20];
	public short[] wk_move_kubifuri_wait = new short[20];
	public short[] wk_move_kubifuri_img = new short[20];
	public short[][] move_kubifuri_cnt = new short[16][];
	public short[][] move_kubifuri_wait = new short[16][];
	public short[][] move_kubifuri_img = new short[16][];

	/// <summary>
	/// wk_scr_gosub and wk_scr_gosub_key are parallel ten-entry int arrays. At most ten entries can
	/// be held at once.
	/// </summary>
	public int[] wk_scr_gosub = new int[10];
	public int[] wk_scr_gosub_key = new int[10];

	/// <summary>
	/// move_efe_para and move_snd_para are three levels deep, and the 20-entry wk_ versions are two
	/// levels deep. Only the outermost level exists at construction.
	/// </summary>
	public sbyte[][][] move_efe_para = new sbyte[16][][];		/* 効果線パラメータ */
	public sbyte[][] wk_move_efe_para = new sbyte[20][];

	public sbyte[][][] move_snd_para = new sbyte[16][][];		/* サウンドパラメータ */
	public sbyte[][] wk_move_snd_para = new sbyte[20][];

	/// <summary>
	/// The fset, hset and cmd parameter tables are four levels of short arrays per mover, with
	/// three-level wk_ buffers of 20. Each level below the first starts null.
	/// </summary>
	public short[][][][] move_fset_para = new short[16][][][];	/* フラグセットパラメータ */
	public short[][][] wk_move_fset_para = new short[20][][];

	public short[][][][] move_hset_para = new short[16][][][];	/* HP＆状態異常設定パラメータ */
	public short[][][] wk_move_hset_para = new short[20][][];

	public short[][][][] move_cmd_para = new short[16][][][];	/* キーの疑似的な操作パラメータ */
	public short[][][] wk_move_cmd_para = new short[20][][];

	public short[][] move_ptn_num = new short[16][];
	public short[] wk_move_ptn_num = new short[20];
/*[II]ここまで */

	public short[] scr_btl_wait = new short[4];			/* バトルの時に使用する待ち時間は配列化する */
	/// <summary>
	/// The four scr_btl_wait arrays share length 4, so one index gives the wait, its character, its
	/// data and its label together.
	/// </summary>
	public short[] scr_btl_wait_chr = new short[4];		/* バトルの時に使用する待ち時間は配列化するキャラ設定 */
	public int[] scr_btl_wait_dat = new int[4];		/* バトルの時に使用する待ち時間は配列化（途中からボス戦処理で使用） */
	public int[] scr_btl_wait_label = new int[4];		/* バトルの時に使用する待ち時間は配列化（途中からボス戦処理で使用） */

	public int[] btl_que_chr_pos_ini = new int[12];		/* 行動順を表示するもとになる位置情報 */

	public short[] toki_btl_skl_use_select = new short[12];		/* 戦場のさざめきスキルで使用する変数 */

	/*[III]グリッド画像移動システム用 */
	public int[] gchr_atr_size_x = new int[190];
	/// <summary>
	/// The gchr_* arrays have 190 entries each, one per grid character, including the second block
	/// further down. makFlgIdx also has 190, so one character index fits every one of them.
	/// </summary>
	public int[] gchr_atr_size_y = new int[190];
	public int[] gchr_flg = new int[190];
	public int[] gchr_flg2 = new int[190];
	public short[] gchr_x = new short[190];
	public short[] gchr_y = new short[190];
	public short[] gchr_ofy = new short[190];
	/// <summary>
	/// gchr_ofy_tim and the other sbyte counters in this group hold at most 127. An increment cast
	/// back to sbyte in an unchecked context wraps to -128.
	/// </summary>
	public sbyte[] gchr_ofy_tim = new sbyte[190];
	public int[] gchr_z = new int[190];
	public short[] gchr_old_x = new short[190];
	public short[] gchr_old_y = new short[190];
	public int[] gchr_old_z = new int[190];
	public short[] gchr_object_x = new short[190];
	public short[] gchr_object_y = new short[190];
	public int[] gchr_object_z = new int[190];
	public short[] gchr_bef_x = new short[190];
	public short[] gchr_bef_y = new short[190];
	public int[] gchr_bef_z = new int[190];
	public short[] gchr_add_pru = new short[190];
	public short[] gchr_kubifuri_cnt = new short[190];
	public short[] gchr_kubifuri_wait = new short[190];
	public short[] gchr_kubifuri_ptn = new short[190];
	public sbyte[] gchr_add_pru_cnt = new sbyte[190];
	public sbyte[] gchr_rot_add = new sbyte[190];
	public sbyte[] gchr_rot_muki = new sbyte[190];
	public short[] gchr_image_num = new short[190];
	public sbyte[] gchr_char_type = new sbyte[190];
	public sbyte[] gchr_muki = new sbyte[190];
	public sbyte[] gchr_move_muki = new sbyte[190];
	public sbyte[] gchr_move_type = new sbyte[190];
	public sbyte[] gchr_atr_type = new sbyte[190];
	public sbyte[] gchr_ofs_x = new sbyte[190];
	public sbyte[] gchr_ofs_y = new sbyte[190];
	public short[] gchr_make_x = new short[190];
	public short[] gchr_make_y = new short[190];
	public int[] gchr_make_z = new int[190];
	public short[] gchr_spd = new short[190];
	public sbyte[] gchr_ptn_cnt = new sbyte[190];
	public sbyte[] gchr_make_muki = new sbyte[190];
	public sbyte[] gchr_old_move = new sbyte[190];
	public sbyte[] gchr_think_cnt = new sbyte[190];
	public sbyte[] gchr_act_cnt = new sbyte[190];
	public sbyte[] gchr_muki_chg = new sbyte[190];
	public sbyte[] gchr_eve = new sbyte[190];
	public sbyte[] gchr_fuk = new sbyte[190];
	public sbyte[] gchr_fuk_mode = new sbyte[190];
	public sbyte[] gchr_fuk_move_cnt = new sbyte[190];
	public sbyte[] gchr_fuk_life_time = new sbyte[190];
	public sbyte[] gchr_ang_cnt = new sbyte[190];
	public sbyte[] gchr_ang_idx = new sbyte[190];
	public sbyte[] gchr_ang = new sbyte[190];
	public sbyte[] gchr_make_ang = new sbyte[190];
	public short[] gchr_hp_max = new short[190];
	public short[] gchr_bas_spd = new short[190];
	public sbyte[] gchr_rot_add_frame = new sbyte[190];
	public sbyte[] gchr_rot_add_frame_add = new sbyte[190];
	public int[] gchr_add_z = new int[190];
	public int[] gchr_add_zspd = new int[190];
	public sbyte[] gchr_stp_cnt = new sbyte[190];
	public short[] gchr_hp = new short[190];
	public sbyte[] gchr_spc_type = new sbyte[190];
	public int[] gchr_para1 = new int[190];
	public sbyte[] gchr_blend_add_cnt = new sbyte[190];
	public sbyte[] gchr_blend_add_num = new sbyte[190];

	/*[III]ここまで */

	/* ポップアップ変数群 */
	public short[] bupNum = new short[3];
	public short[] bupPosX = new short[3];
	public short[] bupPosY = new short[3];
	public sbyte[] bupOldNum = new sbyte[3];
	public sbyte[] bupImg = new sbyte[3];
	public short[] bupCnt = new short[3];
	public short[] bupChr = new short[3];
	public sbyte[] face_type = new sbyte[3];
	public sbyte[] mouth_type = new sbyte[3];
	public sbyte[] face_sub_type = new sbyte[3];
	public sbyte[] mouth_sub_type = new sbyte[3];
	public sbyte[] tere_type = new sbyte[3];

	/// <summary>
	/// The worp_* arrays, worp_x_ofs, worp_y_ofs and makWorpIdx all have 120 entries and line up by
	/// index. map_worp has only 102 outer entries, so it does not share that range.
	/// </summary>
	public sbyte[] worp_flg = new sbyte[120];
	public short[] worp_x = new short[120];
	public short[] worp_y = new short[120];
	public int[] worp_atr_size_x = new int[120];
	public int[] worp_atr_size_y = new int[120];
	public sbyte[] worp_image_num = new sbyte[120];
	public sbyte[] worp_muki = new sbyte[120];
	public sbyte[] worp_height = new sbyte[120];
	public sbyte[] worp_para_cnt = new sbyte[120];
	/// <summary>
	/// worp_para has 120 outer entries whose int arrays start null. worp_para_cnt at the same index
	/// is an sbyte, so it can record at most 127.
	/// </summary>
	public int[][] worp_para = new int[120][];
	public sbyte[] worp_map_name = new sbyte[120];
	public sbyte[] worp_bit_num = new sbyte[120];
	public int[] worp_target_atr_size_x = new int[120];
	public int[] worp_target_atr_size_y = new int[120];

	public bool[] kibako_open_chr_flg = new bool[4];
	public sbyte[] btl_req_wait_time = new sbyte[12]; /* スキルが攻防時反映されるまでの時間保持＿ */
	public sbyte[] stan_chk_flg = new sbyte[12];		/* スタン中かフラグ */
	public int[] disp_pri_tbl = new int[12];		/* カーソルの表示順位 */
	public bool[] btl_req_wait_time_chk = new bool[12]; /* 時間を過ぎたらtrue */

	public short[] center_trans_idx_keep = new short[13]; /* ーなぜ存在するのか忘れた／モニカがフィリスになるとき単品で設定をしたくないから */

	public String menu_title = ""; /* メニューで表示するところ */
	public short[] fairy_x = new short[3];
	public short[] fairy_y = new short[3];
	public short[] fairy_obj_x = new short[3];
	public short[] fairy_obj_y = new short[3];
	public short[] fairy_narabi = new short[3];
	public sbyte[] fairy_muki = new sbyte[3];
	public sbyte[] fairy_vec_log = new sbyte[4];
	public int[] fairy_vec_dis = new int[4];
	public sbyte[] fairy_disp_muki = new sbyte[3];
	public sbyte[] fairy_rot_cnt = new sbyte[3];
	public int[] fairy_log_x = new int[4];
	public int[] fairy_log_y = new int[4];

	/// <summary>
	/// The mak*Idx lengths match other groups: 190 grid characters and 120 warps. makMedalIdx has a
	/// single entry, so only index 0 is valid.
	/// </summary>
	public int[] makFlgIdx = new int[190];
	public int[] makWorpIdx = new int[120];
	public int[] makMstIdx = new int[10];
	public int[] makObjIdx = new int[60];
	public int[] makMedalIdx = new int[1];
	public int[] makParDat = new int[64];

	/// <summary>
	/// scr_data is a fixed 280000-sbyte buffer. scr_label provides 200 int entries alongside it.
	/// </summary>
	public sbyte[] scr_data = new sbyte[280000]; /* スクリプトデータ */
	public int[] scr_label = new int[200];
	/// <summary>
	/// The four *_hensu stores hold 6000 shorts and the four *_flg stores hold 7000 sbytes. Any
	/// pair of the same kind can be copied whole with Array.Copy without resizing.
	/// </summary>
	public short[] scr_hensu = new short[6000];
	public short[] mem_hensu = new short[6000];
	public sbyte[] scr_flg = new sbyte[7000];
	public sbyte[] mem_flg = new sbyte[7000];
	public short[] mem_hensu_q = new short[6000];
	public sbyte[] mem_flg_q = new sbyte[7000];
	public short[] mem_hensu_btl = new short[6000];
	public sbyte[] mem_flg_btl = new sbyte[7000];

	/* メッセージスクリプト */
	public String[] scr_msg = new String[3];
	/// <summary>
	/// scr_msg, snd_bk_scr_msg, bk_scr_msg and bk_a_msg each have three entries, matching the three
	/// StringBuilders in a_msg. Their elements start null.
	/// </summary>
	public String[] snd_bk_scr_msg = new String[3];
	public String[] bk_scr_msg = new String[3];

	public String[] bk_a_msg = new String[3];

	public int[] ret_idx = new int[8];

	public short[][] uin_posi = new short[4][];

	public String[] rnd_msg_tmp = new String[4]; /* 移行先が存在しないため、使い道の少なさから使いまわすことにした・・・便利やなぁ */

	public short[] tefe_lock_tbl = new short[200]; /* 敵前アップのロックテーブル */

	public short[][] top_msg_tbl = new short[30][];
	public String[] top_msg = new String[30];		/* １分上に出る汎用テキスト */

	public short[] world_obj_time = new short[20];		/* 画像情報時間 */
	/// <summary>
	/// The world_obj_idx, ani_time and ani_idx arrays are byte, range 0 to 255, unlike the sbyte
	/// used elsewhere. Values above 127 therefore fit here but not in the sbyte fields.
	/// </summary>
	public byte[] world_obj_idx = new byte[20];		/* 画像情報インデックス */

	public byte[] world_obj_ani_time = new byte[20];		/* アニメーションの時間 */
	public byte[] world_obj_ani_idx = new byte[20];			/* アニメーションの画像番号 */

	/* メッセージシーンスクリプト系 */
	public int[] msg_num = new int[20];
	public int[] msg_if_jmp_map = new int[2];
	public int[] msg_if_jmp_lavel = new int[2];
	public int[] msg_if_jmp_x = new int[2];
	public int[] msg_if_jmp_y = new int[2];
	public int[] msg_if_jmp_muki = new int[2];
	public short[] msg_if_jmp_lavel_adr = new short[2];

	public int[] scr_msg_cnt = new int[3]; /* ASとはもう独立してるなあああああ、という感じだ、もう存在は忘れよう */
	public int[] code_put_work = new int[10];
	public String[] code_put_work_str = new String[10];
	/// <summary>
	/// menu_one_page_data holds 450 strings, matching the 450-entry shop and have_item lists. Each
	/// entry starts null.
	/// </summary>
	public String[] menu_one_page_data = new String[450];

	public short[] efe_buff_data_efe_no = new short[200];

	public sbyte[] area_emy_idx_tbl = new sbyte[9];

	/// <summary>
	/// The three StringBuilder instances are created at construction, so Append or Clear can be
	/// called on a_msg[0] to a_msg[2] immediately.
	/// </summary>
	public StringBuilder[] a_msg = new StringBuilder[]{ new StringBuilder(), new StringBuilder(), new StringBuilder() };	/* ＸＣＬとの統合 */

	public sbyte[] opt_sound_chg_flg = new sbyte[3];

	/// <summary>
	/// The nine map_top_obj_* arrays all have 400 entries, so one index addresses one object's use
	/// flag, position, pattern, speed, time, alpha and work value.
	/// </summary>
	public sbyte[] map_top_obj_use = new sbyte[400];
	public int[] map_top_obj_x = new int[400];
	public int[] map_top_obj_y = new int[400];
	public int[] map_top_obj_ptn = new int[400];
	public int[] map_top_obj_spdx = new int[400];
	public int[] map_top_obj_spdy = new int[400];
	public int[] map_top_obj_time = new int[400];
	public short[] map_top_obj_alpha = new short[400];
	public short[] map_top_obj_work = new short[400];

	public int[] title_bg_x = new int[10];
	public int[] title_bg_y = new int[10];
	public sbyte[] title_bg_use = new sbyte[10];
	public int[] title_bg_spd = new int[10];

	public int[] kakoi_num = new int[5];

	public short[] kotei_flo_num = new short[16];
	public short[] kotei_flo_x = new short[16];
	public short[] kotei_flo_y = new short[16];
	public short[] kotei_flo_sx = new short[16];
	public short[] kotei_flo_sy = new short[16];

	public int[] top_draw_idx = new int[2];
	public int[] top_draw_x = new int[2];
	public int[] top_draw_y = new int[2];
	public short[] top_draw_pat = new short[2];
	public int[] top_draw_alpha = new int[2];
	public int[] top_draw_rgb_alpha = new int[2];
	public int[] top_draw_kage = new int[2];
	public short[] top_draw_mode = new short[2];
	public short[] top_draw_img_mode = new short[2];

	public short[] kakin_hensuD = new short[100]; /* 配列データ＿今は敵にフラグの変更をさせる際に使用 */
	public short[] kakin_hensuD2 = new short[100]; /* 配列データ＿今は敵にフラグの変更をさせる際に使用 */

	public short[] keep_msg_game = new short[3];

	public int[] menu_move_time = new int[10];

	public int[,] eat_keep_data = new int[5, 2];		/* アイテム使用時のデータを補正かける前のデータ */

	public short[] custom_idx_list = new short[5];

	public short[] slot_param_mode = new short[4];
	public short[] slot_param_lv = new short[4];

	public short[] kakin_hensu = new short[20];

	public int[] custom_exp_list = new int[150];

	public short[] tbox_wep_param = new short[10];

	public int[] efe_pos = new int[3];
	public int[] zoom_ofs = new int[2];

	public bool[] push_button_mode = new bool[5];

	public short[] mst_no_keep_tbl = new short[4];

	public int[] sel_window_enable_tbl = new int[5];

	public short[] skill_gousei = new short[2];

	/* 例ガティアです */
	public short[] generate_data = new short[21];
	public short[] kakin_hensuD3 = new short[100];
	
	public short[] renzoku_wep_rare_save = new short[11];
	public int[] renzoku_wep_idx_save = new int[11];
	/// <summary>
	/// The renzoku save arrays share an outer length of 11, the same as gatya_icon_show_flg. The
	/// item number and count tables add 20 columns per entry.
	/// </summary>
	public short[,] renzoku_item_no_save = new short[11, 20];
	public short[,] renzoku_item_num_save = new short[11, 20];

	public sbyte[] ticket_hensuD1 = new sbyte[20];
	public sbyte[] ticket_hensu = new sbyte[20];
	public string gatya_nakama_str = "";

	public bool[] gatya_icon_show_flg = new bool[11];

	public short[] zukan_emy_skill = new short[9];

	public sbyte[] ticket_hensuD2 = new sbyte[20];

	/* マップ系変数 */
	public int[][] map_data = new int[256][];				/* マップデータの格納出来るメインメモリ領域 */
	/// <summary>
	/// map_data and map_data_put are parallel 256-entry int tables. Their rows start null and each
	/// must be assigned before use.
	/// </summary>
	public int[][] map_data_put = new int[256][];				/* マップデータの格納出来るメインメモリ領域 */
	public sbyte[][] map_atr_cnt = new sbyte[256][];
	public sbyte[][] map_dat_height = new sbyte[256][];					/* 高さ・・・256個分存在する */

	/* プレイヤー */
	public short[][] ply_pos_buf = new short[12][]; /* プレイヤーの仮想座標に対してのキャラクターの座標保存 */
	/// <summary>
	/// ply_pos_buf and bk_ply_pos_buf both have 12 outer entries. A per-entry copy between them
	/// only works once both inner arrays have been assigned.
	/// </summary>
	public short[][] bk_ply_pos_buf = new short[12][]; /* プレイヤーの仮想座標に対してのキャラクターの座標保存_移動ストップ時に退避 */

	public short[] ply_sub_jmp_pos = new short[6]; /* 透明ジャンプのポジション調整 */

	/// <summary>
	/// This second block of per-character arrays uses the same 190-entry index as the [III] gchr_*
	/// group. That includes gchr_height, whose inner arrays start null.
	/// </summary>
	public int[] gchr_spd_x = new int[190]; /* マルチの連動も１から個別で取る */
	public int[] gchr_spd_y = new int[190]; /* マルチの連動も１から個別で取る */
	public short[] gchr_stat_idx = new short[190];
	public short[] gchr_dmg = new short[190];
	public short[] gchr_dam_acm = new short[190];
	public short[] gchr_str = new short[190];
	public short[] gchr_def = new short[190];
	public short[] gchr_change = new short[190];
	public short[] gchr_wait_cnt = new short[190];
	public short[] mst_mov_par1 = new short[190];
	public short[] mst_mov_par2 = new short[190];
	public short[] gchr_think_val = new short[190]; /* 思考情報 */
	public sbyte[] gchr_bur_chr = new sbyte[190];
	public sbyte[] gchr_talk_flg = new sbyte[190];
	public sbyte[] gchr_spc = new sbyte[190];
	public sbyte[] gchr_alpha = new sbyte[190];
	public sbyte[] gchr_think_dat = new sbyte[190];
	public sbyte[] gchr_dam_cnt = new sbyte[190];
	public sbyte[] gchr_mtk_cnt = new sbyte[190];
	public sbyte[] gchr_atk_cnt = new sbyte[190];
	public sbyte[] gchr_out_cnt = new sbyte[190];
	public sbyte[] gchr_dam_sub = new sbyte[190];
	public sbyte[] gchr_weight = new sbyte[190];
	public sbyte[] gchr_dam_atb = new sbyte[190];
	public sbyte[] mst_nxt_stp = new sbyte[190];
	public sbyte[] mst_mov_typ = new sbyte[190];
	public sbyte[] mst_mov_tim = new sbyte[190];
	public sbyte[] gchr_rot_cnt = new sbyte[190];
	public sbyte[][] gchr_height = new sbyte[190][];
	public int[] ply_fmov_x = new int[2];
	public int[] ply_fmov_y = new int[2];
	public int[] ply_fmov_spd = new int[2];
	public int[] ply_fmov_spd_x = new int[2];
	public int[] ply_fmov_spd_y = new int[2];
	public sbyte[] ply_fmov_muki = new sbyte[2];
	/// <summary>
	/// suberi_key and chr_ptn_lock are long pairs, giving 64 bits per entry for whatever values are
	/// stored there.
	/// </summary>
	public long[] suberi_key = new long[2];
	public long[] chr_ptn_lock = new long[2];
	public short[] chr_ptn_lock_wait = new short[2];
	public short[] ply_spd_chg = new short[2];
	public short[] ply_dam = new short[2];

	/* スクロール変数始まり */
	public int[] v2_scr_now_x = new int[2];
	public int[] v2_scr_now_y = new int[2];
	public int[] v2_add_scr_x = new int[2];
	public int[] v2_add_scr_y = new int[2];
	public int[] v2_old_scr_x = new int[2];
	public int[] v2_old_scr_y = new int[2];
	/* ここまで */

	public int[] worp_x_ofs = new int[120];
	/// <summary>
	/// worp_x_ofs and worp_y_ofs extend the 120-entry worp_* group with int offsets at the same
	/// index.
	/// </summary>
	public int[] worp_y_ofs = new int[120];

	public int[] lift_chr_num = new int[10]; /* リフトに乗られた数 */
	public int[] lift_chr_flg = new int[10]; /* リフトに乗られたキャラをセットする */

	public short[] gchr_up_disp_img = new short[8]; /* 描画をさせる */
	public short[] gchr_up_disp_pat = new short[8]; /* 描画をさせる */
	public short[] gchr_up_disp_x = new short[8];	 /* 描画をさせる */
	public short[] gchr_up_disp_y = new short[8];	 /* 描画をさせる */
	public short[] gchr_up_disp_pri = new short[8]; /* 描画をさせる */
	public short[] gchr_up_disp_alp = new short[8]; /* 描画をさせる */
	public short[] gchr_up_disp_zom = new short[8]; /* 描画をさせる */

	public short[] throw_chk_pos = new short[2];

	public short[] ply_efe_zan_x = new short[2]; /* 残像エフェクト表示キャラ値 */
	public short[] ply_efe_zan_y = new short[2]; /* 残像エフェクト表示キャラ値 */
	public sbyte[] ply_efe_zan_vec = new sbyte[2]; /* 残像エフェクト表示キャラ値 */

	public short[] ply_rec_hp = new short[2];
	public short[] ply_rec_mp = new short[2];
	public short[] ply_rec_hpDec = new short[2];
	public short[] ply_rec_mpDec = new short[2];
	public sbyte[] ply_rec_hpCnt = new sbyte[2];
	public sbyte[] ply_rec_mpCnt = new sbyte[2];
	public sbyte[] ply_fsh_hpCnt = new sbyte[2];
	public sbyte[] ply_fsh_mpCnt = new sbyte[2];

	public short[] chr_eve_pos_fall_x = new short[2];
	public short[] chr_eve_pos_fall_y = new short[2];
	public short[] ply_act_mov_pos = new short[6];
	public short[] ply_act_mov_sub = new short[6];

	public int[] oldMapX = new int[2];
	public int[] oldMapY = new int[2];
	public sbyte[] mst_eve_thk = new sbyte[20];
	public int[] mst_eve_num = new int[20];
	public int[] mst_eve_pat = new int[20];
	public sbyte[] brk_hit_atr = new sbyte[10];
	public sbyte[] brk_hit_cnt = new sbyte[10];
	public short[] brk_chr_x = new short[10];
	public short[] brk_chr_y = new short[10];
	public sbyte[] ply_slw_efe_cnt = new sbyte[2];
	public int[] ply_slw_cnt = new int[2];
	public short[] ply_rep_pos_flg = new short[2];
	/// <summary>
	/// atrWlk, atrWlkCnt and chgWlk are parallel 1500-entry short arrays. trwWlk, by contrast, has
	/// only two sbyte entries.
	/// </summary>
	public short[] atrWlk = new short[1500];
	public short[] atrWlkCnt = new short[1500];
	public short[] chgWlk = new short[1500];
	public int[] draw_chr_line_fall = new int[2];
	public int[] draw_chr_zoom_fall = new int[2];
	public int[] draw_chr_zoom_idx_fall = new int[2];
	public int[] draw_fall_line_fall = new int[2];
#endregion
}
#endregion
}

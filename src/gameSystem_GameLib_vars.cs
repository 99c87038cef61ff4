/*
 * Holds the shared, changeable game state of the nested GameLib class inside the Unity
 * MonoBehaviour gameSystem: input history, screen and map scrolling, menus and cursors, battle
 * progress, script messages, warps and player movement. Every member declared here is a public
 * field, and the file has no methods. Other parts of these partial classes share this state by
 * reading and writing the fields directly, and nothing here enforces an order of access. A field
 * without an initializer holds its type's default (0, false, null, or an all-zero struct) until
 * other code assigns it. Related fields use different widths (long, int, Int16, sbyte, byte), so
 * moving a value between them can need a cast that truncates.
 */
using UnityEngine;

using System;
public partial class gameSystem : MonoBehaviour {



	public partial class GameLib
	{

		/// <summary>
		/// Starts as a string of 512 space characters. Strings are immutable, so this buffer cannot
		/// be filled in place. Writing text into it means assigning a whole new string, and the 512
		/// length only holds until that happens.
		/// </summary>
		public string		str_buff	=new string( ' ', 512 );
		/// <summary>
		/// These are 64-bit fields, twice the width of an int. Here and elsewhere in the file, an
		/// explicit zero initializer matches the type's default value, so it records the starting
		/// state without changing it.
		/// </summary>
		public long			key=0,joyCnt=0,joyCntPad=0,joyCntPadCnt=0,joyPad=0,joy_mem=0;
		/// <summary>
		/// _offwidth and _offheight are separate fields from offWidth and offHeight, declared
		/// further down. C# is case-sensitive, and the underscore is part of the name, so writing
		/// one pair leaves the other pair unchanged.
		/// </summary>
		public int			fontHeight=0,fonty=0,_offwidth=0,_offheight=0,width=0,height=0;
		/// <summary>
		/// This field and the later Pause_flg are two independent fields despite their similar
		/// names. Setting one has no effect on the other.
		/// </summary>
		public int 			_pause_flg=0;	//!< ポーズフラグ
		public int			vib_cnt;
		/// <summary>
		/// Byte is System.Byte, the same type as byte. It holds 0 to 255, and unchecked arithmetic
		/// past 255 wraps back to 0.
		/// </summary>
		public Byte			game_end_flg,end_idx;
        public int      scr_msg_draw_chk;
        public int      scr_msg_record;
        /// <summary>
        /// Unlike the other string fields in this class, this one starts as an empty string instead
        /// of null. Members such as Length work on it before any assignment. A string field with no
        /// initializer starts null, and calling a member on it first throws NullReferenceException.
        /// </summary>
        public string   keep_scr_name = "";
        /// <summary>
        /// Int16 holds -32768 to 32767. Storing an int result in it needs an explicit cast, and an
        /// unchecked cast keeps only the low 16 bits, so 40000 becomes -25536.
        /// </summary>
        public Int16    scr_keep_msg_idx;
        public Int16    scr_keep_msg_idx2;
        public int      key_zero_cnt;
        public int      key_zero_cnt_time;
        public int      spc_key_zero_cnt_time;
        public int      not_key_zero_cnt_time;
        public int      scr_msg_draw_cnt;
        public int      scr_msg_draw_cnt_old;
        public int      not_scr_msg_draw_cnt;
        public int      scr_msg_draw_flg_cnt;
        public int      scr_msg_draw_flg_cnt_max;
        public byte     rireki_disp_flg;
        public int      keep_scr_name_idx;
		// キー位置保存 算出に使用
		public long			joyKeyOld,joy,joyTrg,joyAdd,joyAddTrg,joyAddOld;
		/// <summary>
		/// Declared long, like the joy fields around it. Values can therefore move among this whole
		/// group with plain assignments and no casts.
		/// </summary>
		public long			joy_wait;
		public long			joyOld;
		/// <summary>
		/// Has the same 64-bit width as joy, joyOld and the trigger fields, so any of their values
		/// can be copied here without narrowing.
		/// </summary>
		public long			next_key_trg;

		public int			mnuFlg=0;
		public int			gamPha=0;
        /// <summary>
        /// All three counters are Int16. If they are stepped once per frame, they reach 32767 after
        /// 32767 steps (about 18 minutes at 30 per second), and an unchecked increment after that
        /// gives -32768.
        /// </summary>
        public Int16        not_flip_cnt,not_flip_cnt_w, msg_not_clr_cnt;
        public Int16        btl_ply_max;
        public Int16        btl_elm_cen_x;
        public Int16        btl_elm_cen_y;

        public Byte         reset_cnt;
        /********************|ダイアログをどの面で表示するか********************/
        /*
			０：ダイアログを表示しない
			１：膜のみ表示
			２：ダイアログのみ表示
			３：膜、ダイアログを表示
		*/
        public int		        dialogFlg=0;
        /// <summary>
        /// sbyte is signed and holds -128 to 127, so this flag can carry negative as well as
        /// positive values. An unchecked increment past 127 wraps to -128.
        /// </summary>
        public sbyte            sys_key_req_hosei_flg;
        /// <summary>
        /// Each name on this line is its own bool field, and each defaults to false.
        /// </summary>
        public bool             gamIniFlg, gamIniFlg2, gamIniFlg3;

        // キー位置保存 算出に使用
        public long joyOffTrg;	// オフの瞬間のフラグ
        /// <summary>
        /// joyNowTrg, joyOldOffTrg and joyJustTrg are long, the same width as joyOffTrg above. A
        /// mask built from any of them can be combined with the others using &amp; or | without
        /// casts.
        /// </summary>
        public long joyNowTrg;
        public long joyOldOffTrg;
        public long joyJustTrg;

        /// <summary>
        /// A byte counter that is stepped without a bound wraps from 255 back to 0 in unchecked
        /// arithmetic. A cycle through all of its values therefore repeats every 256 steps.
        /// </summary>
        public Byte rainbow_loop;

        /// <summary>
        /// Map sizes are Int16 while scroll positions such as scr_x are int. Mixing them in
        /// arithmetic promotes the result to int, so storing that result back in one of these
        /// fields needs a cast.
        /// </summary>
        public Int16 map_size_x, map_size_y;
        public Int16 map_put_size_x, map_put_size_y;
        public Int16 map_cel_size, map_cel_line_x;
        public Int16 mini_map_put_size_x, mini_map_put_size_y;
        public Int16 mini_map_pos;
        public sbyte mini_map_wait;
        public Int16 map_emy_flg;
        /// <summary>
        /// map_rewrite_flg and map_reload_flg are int, not bool. They can hold more than two
        /// states, and a test on them must compare numbers rather than read a truth value.
        /// </summary>
        public int map_rewrite_flg;
        public int now_def_cam_type;
        public int map_reload_flg;
        public int scr_tobi_flg, scr_loop_flg;
        /// <summary>
        /// These positions are int, while the offsets map_addx and map_next_x below are Int16. For
        /// example, scr_x + map_addx is computed as int with no cast, but assigning it to an Int16
        /// field needs one.
        /// </summary>
        public int scr_x, scr_y;
        public int view_mov_y;
        /// <summary>
        /// map_loop_worp_flg and map_jamp_flg are bools and start false.
        /// </summary>
        public bool map_loop_worp_flg, map_jamp_flg;
        public int scr_min_x, scr_min_y, scr_max_x, scr_max_y;
        public int scr_put_size_x, scr_put_size_y;
        /// <summary>
        /// Int16 offsets. A step of 1 or -1 per move stays far inside the -32768 to 32767 range.
        /// </summary>
        public Int16 map_addx, map_addy, map_next_x, map_next_y;
        /// <summary>
        /// Signed bytes, so map_mov_cnt can count down below zero to -128 before an unchecked
        /// decrement wraps it to 127.
        /// </summary>
        public sbyte map_mov_cnt, map_ask_flg;
        public sbyte draw_world_idx, draw_world_max, draw_world_anim_x;
        public sbyte world_mov_time, world_mov_muki;
        public Int16 world_mov_x, world_mov_y, world_mov_x2, world_mov_y2;
        public int map_tim_cnt;
        public sbyte enco_chk_flg;
        /// <summary>
        /// Dot sizes are int, like scr_put_size_x, so a product such as tiles times dots-per-tile
        /// is computed as int. That product overflows only past 2147483647.
        /// </summary>
        public int scr_put_dot_size_x, scr_put_dot_size_y;
        public int scr_ofs_x, scr_ofs_y;
        public int btl_scr_mode;
        public int mini_scr_x, mini_scr_y;
        public int mini_scr_put_size_x, mini_scr_put_size_y;
        public int mini_scr_put_dot_size_x, mini_scr_put_dot_size_y;
        /// <summary>
        /// v2_scr_idx and v2_scr_chr are plain ints and start at 0.
        /// </summary>
        public int v2_scr_idx, v2_scr_chr;
        public sbyte scr_stop_cnt;
        public sbyte ShopSaveSelPos;
        public bool ShopSaveDialogFlag;
        /// <summary>
        /// genFlg, genFlg2 and delFlg are sbyte, matching genFlgKeep further down. genCnt and
        /// genCnt2 are int, matching genCntKeep, so each value can be saved to and restored from
        /// its Keep field without casts.
        /// </summary>
        public sbyte genFlg, genFlg2, delFlg;
        public int genCnt, genCnt2;
        /// <summary>
        /// These three buffers are int (32 bits), while key and the joy fields are long. Copying a
        /// long into them needs an explicit cast that drops the upper 32 bits.
        /// </summary>
        public int ONKeyBuff, KeyBuff, UNKeyBuff;
        public Int16 eru_anime_time;
        public Int16 draw_gage_flg, draw_gage_len;

		/// <summary>
		/// This field is distinct from init_flg, declared later without the underscore. The two
		/// never share a value unless code copies one into the other.
		/// </summary>
		public int 		_init_flg=0;	//!< 初期化フラグ
		/// <summary>
		/// An int counter. If advanced once per frame, it stays positive for 2147483647 steps:
		/// about 414 days at 60 per second, or 828 days at 30. An unchecked increment after that
		/// makes it negative.
		/// </summary>
		public int 		sysTim=0;			//!< システム用カウンタ
        public int curTim, curTim2;
        /// <summary>
        /// gamMod, gamModNext and gamModBack share the int type, so a current mode can be saved to
        /// or restored from either neighbour with a plain assignment.
        /// </summary>
        public int gamMod;
        public int gamModNext;
        public int gamModBack;
        public int errNum;
        /// <summary>
        /// Explicitly 0 and int, the same type as gamPha, so gamPha can be copied here and back
        /// without a cast.
        /// </summary>
        public int bk_gamPha = 0;
        public int bk_bgm = 0;
        public int bk_bgm2 = 0;
        /// <summary>
        /// _jump_url and _jump_url2 have no initializer and start null, not empty.
        /// </summary>
        public string _jump_url;
        public string _jump_url2;

        public bool btl_end_save_flg=false;

        /// <summary>
        /// An int direction, while worpMuki and worpMuki2 are sbyte. Assigning this value to either
        /// of them needs a cast, and the value must lie in -128 to 127 to survive unchanged.
        /// </summary>
        public int mov_vec;                   // ちゃーの移動リクエスト方向			  
        public int mov_joy_old;                 // 前回の移動方向						  
        public sbyte joyCnt_cnt;	// 移動後キーが入ったら
        public int key_stat;
        /// <summary>
        /// intFlg and _intEve start false. The explicit initializers match the default.
        /// </summary>
        public bool intFlg=false,_intEve=false;
        // システム用追加
        public int now_col;
        /// <summary>
        /// now_col, huti_col and shadow_col are int, giving 32 bits per value, and now_alpha is int
        /// as well.
        /// </summary>
        public int now_alpha;
        public int huti_col;
        public int shadow_col;
        public int paint_flg;
        public int paint_mode;
        /// <summary>
        /// Starts false explicitly, the same as the default.
        /// </summary>
        public bool now_not_flip_flg = false;
        /// <summary>
        /// This field is separate from _pause_flg near the top. Code that reads one of the pair
        /// sees nothing written to the other.
        /// </summary>
        public int Pause_flg;
        public int ret_title;
        public sbyte paint_sub_flg;
        public sbyte spr_trew_flg;
        public sbyte key_pause_flg;
        public sbyte quick_save_flg;
        public sbyte quick_save_cansel;
        public sbyte dialog_disp_flg;
        public int btl_pause_flg;
        public int dia_sub_str_col_num;
        public int dia_str_col_num;

//メニューグループ
	/****************************|ダイアログ用のタイマー****************************/
        public int diaTim;
		
		public int		selNum;		//!< 現在の選択番号
		/// <summary>
		/// Each sel field in this group has a bk_ partner of the same int type. A whole set of
		/// cursor values can therefore be copied across and back with plain assignments.
		/// </summary>
		public int		bk_selNum;	//!< 現在の選択番号
		public int		selMax;		//!< 選択出来る最大数
		public int		bk_selMax;	//!< 選択出来る最大数
		public int		selVec;		//!< 移動の向き
		public int		bk_selVec;	//!< 移動の向き
		public int		selXlen;	//!< カーソルの横位置pix
		public int		bk_selXlen;	//!< カーソルの横位置pix
		public int		selLoopMode;//!< メニューの移動のメッセージ先頭へループするか
		public int		bk_selLoopMode;
		/// <summary>
		/// selOpt, selOptSta and selOptKeep are all int and start at 0.
		/// </summary>
		public int		selOpt;
		public int		selOptSta;
		public int		selOptKeep;
        /// <summary>
        /// sbyte, the same type as genFlg, and initialized to 0 like the default.
        /// </summary>
        public sbyte genFlgKeep = 0;	
        /// <summary>
        /// int, the same type as genCnt, so the two can be swapped without casts.
        /// </summary>
        public int genCntKeep = 0;
	//------------------------------
        public int				menu_sel;		//!< メニュー表示のON / OFF

        public byte farm_efe_set;

		//-----------------------------
        public sbyte ticket_num_keep;			//!< エレナをしまっておく	

        public int snd_wait;
        public int pause_bgm_flg;

        /// <summary>
        /// vib_time_cnt is int, while vib_cnt near the top is also int. Either can hold the other's
        /// value.
        /// </summary>
        public int				vib_time_cnt;


        // システム処理サイズ
        public int  offWidth;
        /// <summary>
        /// offWidth and offHeight are separate from _offwidth and _offheight near the top.
        /// Assigning one pair does not update the other.
        /// </summary>
        public int  offHeight;

        // ゲーム合計時間(秒間30F)
        public long startGameTime;	// ゲームスタートした時間
        /// <summary>
        /// long, like startGameTime. At the 30 frames per second in the heading, an int count would
        /// overflow after about 828 days, and a long will not overflow in any realistic run time.
        /// </summary>
        public long suspendTime;	// 中断した時間
        public int draw_tex_scale;
        public sbyte    taiken_save_flg;

        /// <summary>
        /// The sft fields and their bk_ copies are all int, so saving and restoring them needs no
        /// casts.
        /// </summary>
        public int      sftKeyChg;
        public int      sftKeyNum;
        public int      sftKeyChg2;
        public int      sftKeyNum2;
        public int      bk_sftKeyChg;
        public int      bk_sftKeyChg2;
        public sbyte    shpFlg;
        public sbyte    datLodFlg;
        public sbyte    ttlDsp;
        public bool cut_cen_data_flg;
        public bool    map_op_del_flg;
        public sbyte get_res_mode;
        public sbyte get_res_mode_idx;
        /// <summary>
        /// These effect timers are int. The fade and non-fade groups share that type, so a value
        /// can move between them directly.
        /// </summary>
        public int			efe_draw_time,efe_draw_st_time,efe_fade_draw_time,efe_fade_draw_st_time,efe_fade_draw_next_bg;
        public int			efe_draw_flg,efe_fade_draw_flg;
        public int			efe_draw_spd,efe_draw_next_bg,efe_draw_key_wait; // 値が小さいほど早い
        public Int16  map_effect_mode;
        /// <summary>
        /// Int16 rather than byte, so it accepts negative values and values above 255 as well as 0
        /// to 255. Any limit to an alpha range is applied elsewhere, if at all.
        /// </summary>
        public Int16            draw_req_alpha;
        public int credit_timer;	// タイトルクレジット秒数計測用
        public int credit_idx;
        public sbyte credit_img_idx;
        public sbyte credit_img_idx2;

		public int 		mapNum;	//!< 現在のマップデータ番号
		public int 		fldNum;	//!< 現在のマップチップ番号
		public int 		plaNum;	//!< 現在のマップパレット番号
        
		/// <summary>
		/// proPha is sbyte, while pro_fill_ht and pro_str_idx below are Int16.
		/// </summary>
		public sbyte    proPha;
        public Int16    pro_fill_ht;
        public Int16    pro_str_idx;

        /// <summary>
        /// Totals up to 2147483647 fit in this int. An unchecked sum beyond that wraps to a
        /// negative number.
        /// </summary>
        public int           shop_all_price;		//shop
		public sbyte		datIni;
        /// <summary>
        /// semi_auto_msg and kp_semi_auto_msg start null. Comparing them with == is allowed, but
        /// calling a member such as Length on them first throws.
        /// </summary>
        public string    semi_auto_msg;
        public string    kp_semi_auto_msg;

		/// <summary>
		/// List maxima are Int16, so a count is limited to 32767.
		/// </summary>
		public Int16		have_item_list_max,have_item_list_max2,  have_item_list_max3,now_list_cnt_max;
		public sbyte		continue_flg;
		public sbyte		con_mst_flg;		//!< 溜め攻撃、気合のマスターデータをオフセットさせる。
		public sbyte 		worpFlg;
		/// <summary>
		/// Warp coordinates are int, and so are worpPosXSub and worpPosYSub further down. A
		/// position can therefore be saved and restored without casts.
		/// </summary>
		public int 		worpPosX,worpPosY,worpPosZ;
		/// <summary>
		/// worpMuki is sbyte and worpMap is int, declared on one line. worpMukiSub further down is
		/// Int16, so copying worpMuki into it widens implicitly, while the reverse needs a cast.
		/// </summary>
		public sbyte		worpMuki;	public int worpMap;
		public sbyte 		worpWalk;
		public sbyte		map_worp_cnt;
		public sbyte		map_worp_make_flg;
		public sbyte		help_idx,help_sub_idx;
		public Int16		help_idx_sta;
		/// <summary>
		/// These four values are Int16 and hold up to 32767. Storing an int into any of them needs
		/// an explicit cast.
		/// </summary>
		public Int16		save_item_hp,save_item_hp_max,save_item_stat,save_item_chr_idx;
		public sbyte		clr_save_flg;

		public int		scrn_width,scrn_height;	//ソフトキーの範囲
		/// <summary>
		/// k_skl_tbl_idx, k_skl_idx and k_nakama_idx are int indices and start at 0.
		/// </summary>
		public int		k_skl_tbl_idx;
		public int		k_skl_idx;
		public int		k_nakama_idx;
		public int		bh_item_list_max;

		public sbyte	btbg_kousei_tbl_idx;

		// 名前入力
		public Int16		input_chr_no;
		/// <summary>
		/// The name input fields are Int16, except name_input_end_chk (sbyte) and
		/// name_menu_input_mode (bool).
		/// </summary>
		public Int16		name_input_idx;
		public Int16		name_input_mode;
		public Int16		name_input_end;
		/// <summary>
		/// The cursor's x and y are declared together, both Int16.
		/// </summary>
		public Int16		name_input_csr_x,name_input_csr_y;
		public Int16		name_input_on_flg;
		public Int16		name_input_cnt;
		public sbyte		name_input_end_chk;
		public bool			name_menu_input_mode;

		public sbyte		efe_wait_pha;
		public sbyte		efe_wait_worp_muki;
		/// <summary>
		/// Int16 coordinates paired with the sbyte direction efe_wait_worp_muki above.
		/// </summary>
		public Int16		efe_wait_worp_x,efe_wait_worp_y;


		public sbyte		ply_stat_draw_flg,gage_disp_flg;
		/// <summary>
		/// Explicitly false, matching the default. The _chk variants on the next line start the
		/// same way.
		/// </summary>
		public bool			atk_hit_draw_flg=false,atk_hit_draw_flg2=false;
		public bool			atk_hit_draw_flg_chk=false,atk_hit_draw_flg_chk2=false;

		public sbyte		koudou_nyuuryoku_idx,koudou_use_idx;

        /// <summary>
        /// camera_num is sbyte, while efe_cam_idx and efe_cam_time are int.
        /// </summary>
        public sbyte camera_num;
        public int efe_cam_idx;
        public int efe_cam_time;	
        public Int16		trans_mode;

        public int		nearest_mode;
        /// <summary>
        /// Int16 mode value, starting at 0.
        /// </summary>
        public Int16		color_kye_mode;

        public int		logo_idx;
        public int    		logo_cnt;
        public int		fade_cnt;
        public bool     fade_read_flg;
        public int		sync_time;

        /// <summary>
        /// Not the same field as _init_flg above. Each keeps its own value.
        /// </summary>
        public int		init_flg; // 初期化が成功しているかどうか

        /// <summary>
        /// An Int16 error value that starts at 0.
        /// </summary>
        public Int16 recordstore_err;

        public int crc_table_computed;

        public int gamPhaMem;

        public int debIdx;
        public int debExpFlg;
        public int debSklExpFlg;
        public int debBSklExpFlg;
        public int debBtlFlg;
        public int debGldNum;
        public int debBsklNum;
        public int debComIdx;
        public int debRituMax;
        public int debItemMax;
        /// <summary>
        /// A float has a 24-bit significand. If this value accumulates small per-frame steps, then
        /// past 262144 the spacing between floats is 1/32, and an added 1/60 rounds to a full 1/32.
        /// </summary>
        public float logoTime = 0.0f;

        public int debIdxSta;


        /// <summary>
        /// The two start values are explicitly 1, while map_emy_data_x_ed and map_emy_data_y_ed
        /// default to 0. Each start exceeds its end until the ends are assigned.
        /// </summary>
        public int 		map_emy_data_x_st=1;
        public int 		map_emy_data_y_st=1;
        public int 		map_emy_data_x_ed;
        public int 		map_emy_data_y_ed;
        /// <summary>
        /// An int that starts at 0. player_walk_end_flg_bk, declared much later, is also int.
        /// </summary>
        public int player_walk_end_flg;

        public Int16           eveChrCnt;
        public Int16           eat_gem_no;

        /// <summary>
        /// Explicitly 0, like the default.
        /// </summary>
        public int      pshChr=0;
        /************************|シーン戦闘**************************/
        public Int16       scr_btl_field, keep_btl_field;
        /// <summary>
        /// result_lvup_short_cut_flg is a bool and starts false.
        /// </summary>
        public bool        result_lvup_short_cut_flg;
        public sbyte       keep_data_chk_start;
        /// <summary>
        /// Battle phase, experience and gold fields are int and start at 0.
        /// </summary>
        public int     btl_pha,ret_btl_pha_idx,btl_get_exp,btl_get_gold,btl_get_exp_bonus,btl_get_gold_bonus;
        public int     btl_effect;
        public int		skillIdxSta=0;	//!< 現在表示開始しているスキル
        public int     learning_skill_no;	///!< 習得可能しているスキルの配列番号
        public int     learning_msg_wait;	///!< 習得可能しているスキルの配列番号	
        public int		moji_time;
        public int		dam_ani_time;
        /// <summary>
        /// long, so accumulated damage can exceed int's 2147483647. Copying it into an int field
        /// needs an explicit cast that drops the upper bits.
        /// </summary>
        public long	btl_damage_point;
        public long	all_damage_point;
        /// <summary>
        /// Both are sbyte, so each counts only up to 127 before an unchecked increment wraps to
        /// -128.
        /// </summary>
        public sbyte		mayose_btl_num,btl_otomon_exp_num;
        public sbyte mayose_btl_chk, mayose_btl_chk_keep;
        public bool mayose_btl_flg, mayose_btl_retry_flg;
        //
        public long btl_total_dam,btl_total_dam2,btl_high_total_dam2,rupi_dam_goukei,btl_damage_max;
        /// <summary>
        /// Skill point totals are int.
        /// </summary>
        public int btl_get_skill_point ,btl_get_skill_point_bonus;
        public Int16      nor_atk_num;
        public Int16      btl_mst_max;
        public Int16       Attack_Target;
        public Int16      keep_Target;

        public Int16      now_turn_chr;        // ターンが来ているキャラクター							
        public Int16      btl_chr_death;       // 戦闘不能になった...
        public Int16      btl_ply_death;       // 自分だけが死んだか？					
        public Int16      btl_act_stn_time;    // 自分が何ターン動けないか

        public Int16      other_flg;           // ゲームに戻った時の為に...

        public sbyte     stat_chk_wait;		// パラメータチェック用

        public Int16       battle_efe_idx;      // 戦闘で使う攻撃エフェクト
        public Int16       loop_exp_point; // 特技取得が一定以上でレベルアップしたら超越レベルアップ
        public Int16       rare_percentage_up;

        // 確率表示で使用。毎回乱数変えるため (0〜255)
        public sbyte      cr_rnd_ofs;

		/// <summary>
		/// An sbyte index, so it can hold -1 as well as 0 to 127.
		/// </summary>
		public sbyte	stan_target;

		// ラボ関係
		public Int16		labo_levelup;

		// クエスト関係
		public bool		quest_gray_flg;
		// ショップチート用
		public bool		shop_cheat_flag;
		
		public Int16	tboxType;//!< 宝箱の中身が何なのか。
		public Int16	tboxItemID;
		public Int16	tboxNum;
		public Int16	tboxSelect;
		public Int16	tbox_dialogFlg;//!< ダイアログの処置中の宝箱のタイプを記録する
		public Int16	tbox_boss;	//!< ボス宝箱を取ったかどうかのフラグ
		public bool	tbox_reward;//!< タグチケット取得クエストで報酬を取得したかどうかのフラグ
		// 専用の不味い報酬取得エラー回避
		public bool	tbox_rewardErrFlg;	//!< タグチケット取得クエストで一回報酬取得時点でクエストスクリプトを動かす
		public bool	tbox_rewardCheck;	//!< エラー避け
		/// <summary>
		/// An Int16 table index that starts at 0.
		/// </summary>
		public Int16 speak_tbl_idx;

        /// <summary>
        /// Battle cost and turn values are Int16. Results computed from int stats need a cast to be
        /// stored here.
        /// </summary>
        public Int16 btl_shouhi_hp;
        public Int16 btl_shouhi_ep;
        public Int16 btl_all_trun;
        public Int16 result_ani_time;
        public Int16 get_bskill_num;
        public Int16 skl_combo_num, skl_combo_draw_num, skl_combo_draw_num_sub;
        public Int16 act_chr_idx;
        public Int16 dam_req_idx_max;
        public Int16 dam_req_idx_max_kp;
        public Int16 tag_set_idx_max;
        public Int16 skl_combo_draw_num_max;// 新コンボ用
        public Int16 dam_up_tag_idx;
        public Int16 stan_chk_dam_idx;
        public sbyte btl_acm_mov_wait;
        public bool blvup_efe_req_flg;
        public Int16 btl_toppa_klv;
        public Int16 btl_get_kp;
        public sbyte death_voi_wait;
        public sbyte btl_item_use_cnt;
        public sbyte kp_tag_lock_idx;// 捨て台詞の為に画面を固定し、穫得経験値を蓄積
        public sbyte btl_over_kill_max;
        public sbyte keep_atk_wait;
        public sbyte keep_snd_wait;
        public sbyte keep_act_chr_idx;
        /// <summary>
        /// dam_req_idx is sbyte, while dam_req_idx_max and dam_req_idx_max_kp are Int16. Comparing
        /// them promotes both sides to int, so no cast is needed.
        /// </summary>
        public sbyte dam_req_idx;


        public Int16    btlaniTime;				//!< ダメージ表示のアニメーションのタイマー
        public Int16    btl_result_end_cnt;
        /// <summary>
        /// A bool that starts false, unlike the Int16 counter btl_result_end_cnt beside it.
        /// </summary>
        public bool btl_result_end_cnt_set;
        public sbyte    btlemyTime;				//!< 敵の行動の時間がかかるアニメーション

        public Int16    startbtlaniTime;		//!< プレイヤーが全員行動し終わったときの反転エフェクトのタイマー
        public Int16    btldeathTime;			//!< 体力がゼロになった人用の指数関数タイマー

		/// <summary>
		/// These wait and count fields are sbyte, each limited to -128 through 127.
		/// </summary>
		public sbyte    result_wait;
		public sbyte    get_item_wait;
		public sbyte    atk_btl_wait;
		public sbyte    forward_cnt;
		public sbyte    back_cnt;
		public sbyte    get_item_cnt;
		public sbyte    area_check;
		public sbyte    com_set_area_check;
		public sbyte    keep_ev_no;
		public sbyte    keep_ev_chr;
		public Int16	result_phase;
		public sbyte 	btl_com_pha;
        public bool btl_fever_sel_flg, btl_fever_mode_flg;
		public bool		result_end_flg;
		public sbyte		dam_draw_position;
		public sbyte		double_atk_death_time;
		public sbyte		reflect_cnt,reflect_cnt_keep;//反射と吸収

		public sbyte		atk_dam_late;
		public Int16		efe_chk_cnt;
		public sbyte 		mov_chk_cnt;


		/// <summary>
		/// The four rate fields are sbyte. Multiplying one by an int amount gives an int, so the
		/// product is not limited to the sbyte range.
		/// </summary>
		public sbyte 	get_exp_late;
		public sbyte 	get_gold_late;
		public sbyte 	get_exp_late2;
		public sbyte 	get_gold_late2;


		public sbyte	damage_wait;

		public sbyte	keep_bgm_no;
		public sbyte	keep_bgm_wait;
        public sbyte bcombo_num_max;
        public sbyte bcombo_num_idx;
		/// <summary>
		/// all_hit_count is int, while the neighbouring combo fields are sbyte.
		/// </summary>
		public int	all_hit_count;
        public sbyte takara_num;
        public sbyte takara_op_ani_wait;
        public sbyte tag_area_draw_wait;
        public sbyte drop_item_msg_idx;
        public sbyte btl_menu_move_time;
        public sbyte btl_menu_move_time2;
        public sbyte btl_menu_move_set_time;
        /// <summary>
        /// Two sbyte fields declared on one line, each separate.
        /// </summary>
        public sbyte moshasu_chr_idx, moshasu_chr_ebup;
        public sbyte sensei_msg_wait;
        public sbyte btl_mst_death_cnt;
        public sbyte skill_kasoku_num;
        public Int16 renzoku_koudou_cnt;
        public bool konran_bousou_flg;
        public bool pos_change_flg; 
        
        /// <summary>
        /// Each line in this block declares several independent bool fields. All of them start
        /// false, and none shares storage with another.
        /// </summary>
        public bool nor_atk_all_flg,exp_up_item_use,exp_up_item_use2,sp_up_item_use,sp_up_item_use2,gold_up_item_use,gold_up_item_use2;
        public bool kuishibari_chk,kuishibari_on_flg,btl_menu_move_set_flg,dcounter_end_flg,dcounter_chk_flg,takara_rare_lv_up_flg;
        public bool btl_sp_up_flg,btl_gold_up_flg,btl_exp_up_flg,btl_sp_up_flg2,btl_gold_up_flg2,btl_exp_up_flg2,takara_op_end,skl_combo_num_flg;
        public bool attack_hit_flg,miryou_kaisetu_flg,btl_end_flg,ncall_flg,effect_draw_end,btl_menu_flg,btl_esc_flg,dam_non_hendou,btl_all_esc_flg;
        public bool draw_dam_num_chk, battle_flg, jskl_set_flg, btl_auto_flg, btl_auto_flg_keep, battle_end_flg, btl_auto_chg_flg, skl_death_set_flg;
        /// <summary>
        /// ouen_flg is a byte, while ouen_skl_idx is int.
        /// </summary>
        public byte ouen_flg;
        public int ouen_skl_idx;
        /// <summary>
        /// An int, not a bool, so it can hold more than two states.
        /// </summary>
        public int kakin_save_flg;
        public bool dram_draw_flg,btl_drop_kakutei_flg,chr_move_flg,fast_pos_set_flg,flash_req_flg,btl_ranaway_flg,btl_auto_flg_chg_chk_flg,result_start_flg,kaiwa_flg;
		public bool		auto_moji_non_kasoku_flg;
        public bool one_chk_kouka_flg;		// 一個のみ反転チェック用
        public bool d_dnt_chk;
        public bool draw_name_flg;
        public bool esc_win_flg;	//!< 倒しておいて、攻撃するか? しないか? dam_dnt_chk関数で使うフラグ
        public bool death_set_flg;		//!< 死亡リクエストがあるか？
        public bool kakure_end_flg;
		public bool emy_attack_flg;
        public bool non_act_flg, mahi_sleep_flg, sensei_flg, fuiuchi_flg, boss_cam_flg, effect_set_flg, chr_hanten_reset_flg, dam_limit_flg,hinshi_hit_flg,kabau_flg,dam_ref_flg;
        public bool atk_auto_flg, kakuri_chk_flg, ran_dam_flg,nor_atk_heel_flg,btl_damage_flg,tag_set_flg,win_ret_ani_flg,nakama_kougeki_flg,btl_result_flg,res_bonus_end_flg,act_chr_flg,bcombo_ply_flg,bcombo_ply_flg2,bcombo_ply_flg2_end;
        public bool hoshoku_flg, semi_auto_flg, repeat_flg, repeat_end_flg,trust_skill_flg,she_hit_flg,she_miss_flg,jyogai_flg,zenmetu_flg,subsuteyu_flg;
		/// <summary>
		/// skill_execute_flg and skill_eisyou_flg are explicitly initialized to false, which
		/// matches the default.
		/// </summary>
		public bool		skill_execute_flg = false;
		public bool		skill_eisyou_flg  = false;
        public bool non_pos_reset_flg, auto_lock_flg;
        public bool btl_main_loop_flg;
        public bool skill_dam_up_flg;
        public bool atk_critical_flg;
        public bool    item_drop_efe_req_flg;
        public bool    item_steal_efe_req_flg;
        public sbyte    steal_msg_idx;
        public sbyte    steal_msg_draw_idx;
        public bool    steal_msg_flg;
        public bool    ijyou_fuyo_flg;
        public bool non_escape_flg;
        public bool stat_msg_set;
        public bool stat_wep_kouka_chk;
        public bool resist_flg;
        /// <summary>
        /// Two sbyte fields on one line that start at 0.
        /// </summary>
        public sbyte btl_retry_flg,btl_mayose_next_btl_flg;

        public bool kakin_makechisiki_flg;
        public sbyte kakin_mamechisiki_idx;

        public Int16 a_dam_jojo_up;
        public Int16 dam_ref_cnt;
        public Int16 btl_jinkei_type;
        public Int16 mamechisiki_idx;
        public Int16 btl_turn_cnt;
        public Int16 command_ini_wait_time;

        /// <summary>
        /// Battle index and count fields of mixed widths, Int16 and int, starting at 0.
        /// </summary>
        public Int16       ncall_idx;
        public int btl_moji_flg;
        public int btl_com_dat;
        public int	btl_short_cut_num;
        public Int16           btl_chr_lv_ave;
        public Int16           btl_emy_max_lv;
        public Int16           keep_skl_no, keep_skl_no2;
        public Int16           keep_koudou_no, keep_koudou_no2;
        /// <summary>
        /// A byte wait counter, 0 to 255.
        /// </summary>
        public byte     ran_critical_flash_wait;
        /// <summary>
        /// A Unity GameObject reference that is null until assigned. Unity's overloaded == also
        /// reports a destroyed object as null, so comparing to null covers both an unset and a
        /// destroyed object.
        /// </summary>
        public GameObject lboss_gokou_id;
        public Int16   use_zoku_max;
        public bool tuigeki_set_flg;
        public bool btl_hatudou_motion_end_flg;
        /// <summary>
        /// Explicitly false, like the default.
        /// </summary>
        public bool tap_key_select = false;
      
        public bool skl_effect_on;
        public bool trans_chg_flg;
       
        /// <summary>
        /// Two sbyte fields on one line.
        /// </summary>
        public sbyte ambient_light_chg_tim, scale_pow;
        public Int16 btl_emy_max;
        public Int16 btl_chr_max;
        public sbyte dam_draw_num;
        public sbyte trans_action_time;
        public sbyte tuigeki_tag_keep_idx;
        public bool atk_tuigeki_flg;
        public sbyte keep_tuigeki_idx;
        public sbyte top_tag_idx;
        public Int16 atc_end_idx;
        public sbyte dam_req_num;
		public bool		btl_efe_cam_roll_flg;
        public Int16 btl_in_voi_idx;
        public sbyte btl_voi_boss_idx;
        public Int16 voice_req_dat;
        public Int16 voice_req_wait, btl_voi_boss_no;
        public bool btl_in_voi_req_flg;
        public sbyte fast_emy_num,emy_iwa_num,emy_takara_num;
        public sbyte leader_kouka;
        public Int16 btl_counter_use_idx;
        public int btl_emy_sum_damage;
        public Int16 btl_act_chr_idx;
        public Int16 btl_skill_idx_bak;
        /// <summary>
        /// Both log strings start null until assigned.
        /// </summary>
        public string btl_msg_log_tbl, btl_msg_log_tbl2;
        public int btl_shouhi_agp_num;
        /// <summary>
        /// btl_msg_log_time and btl_msg_log_time2 are Int16, paired with the log strings above.
        /// </summary>
        public Int16 btl_msg_log_time, btl_msg_log_time2;
        public sbyte stan_button_draw_time;
        public bool turuhasi_flg;
        public bool btl_code_msg_draw_flg;
        public bool stan_moji_draw_flg;
        public bool non_tex_load_flg;
        public bool battle_kyousei_end_flg;
        public bool btl_skl_msg_flg, btl_wep_msg_flg, rand_dam_req_flg;
        public bool big_emy_flg, big_emy_flg2, middle_emy_flg;
        public bool btl_in_boss_voi_flg;
        public bool atk_rot_req_flg;
        public bool kiri_msg_draw_flg;
        public bool kiri_kouka_set_flg;
        public bool llboss_death_flg;
        public bool btl_tw_flg_set;
        public bool btl_shokai_chart_flg;
        public sbyte wlong_emy_num, btl_start_mov_wait, btl_start_mov_time;
        public sbyte draw_stat_str_chg_tim,emy_draw_stat_str_chg_tim;
        public sbyte moshasu_chg_idx, moshasu_wait;
        public sbyte brave_efe_wait;
        /// <summary>
        /// An array reference that is null until an array is assigned. Indexing it before then
        /// throws NullReferenceException, and once created its length is fixed.
        /// </summary>
        public Transform[] sho_trans;

        /// <summary>
        /// btl_keep_sp and btl_keep_bp are int.
        /// </summary>
        public int btl_keep_sp, btl_keep_bp;

			public long				ref_dam_pt;			//!< 溜めて放つダメージの蓄積

		// --------  scr_eve系 -----------

		public int				move_chr_cnt,move_act_flg,move_lop_chr,move_aft_eve,npc_eve_req,wk_scr_ofs_x,wk_scr_ofs_y,wk_scr_ofs_chr,wk_scr_gosub_cnt,wk_scr_gosub_chr,wk_scr_gosub_ret_key;

			// プレイヤーの移動　戦闘関係
		public float	gcam_angle,gcam_angle_add;
		/// <summary>
		/// An int camera type, starting at 0.
		/// </summary>
		public int		btl_gcam_type;
		/// <summary>
		/// A bool that starts false.
		/// </summary>
		public bool	btl_start_mov;


		// -------- メッセージ系 -----------------
		public Int16		bk_HenMsgGamNum;					//<! 以前呼び出していたキャラデータの番号を保持		

		public Int16				btl_dth_chr; //!< 死んだキャラのオフセットデータが入る

		public int 					btl_eve_jmp_label;				//!< 最後に呼び出したラベルが入る
		public Int16				scr_btl_wait_idx;				//!< 行動スクリプトで何番目のロールを実行するか
		public Int16				scr_btl_sakusen_lock;			//!< ターゲットを固める為に実行したかどうか
		public Int16				btl_skl_use_select;	///<　使うと決めたスキルを退避
		public int					btl_chr_no_death;	///<　死んだ敵のオフセットを保存
		public int					btl_chr_one_death;	///!< 生存者が最後の一人か？
		public Int16			btl_tut_flg;///<　チュートリアルを行うかどうか
		public Int16			btl_last_flg;///<　チュートリアルを行う際、最後の敵を倒したか？
		public int				btl_end_chr;//!< 勝った場合、ターゲット選択はは死んだ敵
		public Int16				btl_eve_target;		///!< 勝ったときに敵対象イベントを作る時に使うターゲットを保持
		public int			btl_menu_sel_chr;///	<!ターゲット参照したかった敵


		public Int16		  unipar_tenmetu_flg;	//!< 全味点滅を描くか？
		public Int16		  unipar_tenmetu_cnt;	//!< 全味点滅のカウント


		//------
		public Int16		gpst_disp_flg;//!< ギャバンスターが点滅するかどうか

		public sbyte		que_irekae_lock;//!< クエスト入替専用の強制ロック

		public sbyte		efe_tame_lock;//!< チャージエフェクトのワープ位置と移動先のワープ位置が一緒だとこけるため、フラグ


        //先に改築したマップに対して、クエストリセット等に対応するために追加


        public Int16 ply_old_x;
        /// <summary>
        /// ply_old_x and ply_old_y are Int16, the same type as map_ply_x and map_ply_y below, so a
        /// position copies between them without a cast.
        /// </summary>
        public Int16 ply_old_y;
        // 一列表示部分の描画FPSを上げても描画するように。
        public int 	draw_chr_line;

		/// <summary>
		/// An int counter that starts at 0.
		/// </summary>
		public int			mag_atk_cnt;

		public int		cptDrw;					//!< outline用処理系

		public Int16	msgFlg;					//!< どの面にメッセージを表示するか

		/// <summary>
		/// An int selection value, like the other sel fields.
		/// </summary>
		public int		com_set_selUse;
		// ---------|コンフィグ|----------

// アイテムメニュー
		public int		selMnu;		//!< メニュー項目
		public int		selItm;		//!< アイテム
		public int		selUse;		//!< 使用アイテム
		public int		selSys;		//!< システム
		public int		selAsk;		//!< 確認
		public int		selBtl;		//!< 戦闘時の場所
		public int		selBtlBk;		//!< 戦闘時の場所
		public int		selEqu;		//!< 装備品
		/// <summary>
		/// selEula is a byte, while the other sel fields in this group are int.
		/// </summary>
		public byte		selEula;
		public int		selOdr;			//!< 並べ替え項目
		public int		selSubMnu;		//!< サブメニュー項目
		public int		selGrp;			//!< グループ
		public int		selOtomo;	//!< オトモン
        public int		loadAsk;	//!< データロード時のプロテクト
		public int		selSubQuest;	//!< サブクエスト時
        public Int16 sub_menu_flg;    //サブメニューが立っているかどうか

        /// <summary>
        /// Field positions for the player and each vehicle are all Int16, so one position can be
        /// copied into another's pair directly.
        /// </summary>
        public Int16 map_ply_x;
        public Int16 map_ply_y;
        public Int16 map_ship_x;
        public Int16 map_ship_y;
        public Int16 map_airship_x;
        public Int16 map_airship_y;
        public Int16 map_rikka_x;
        public Int16 map_rikka_y;
        public sbyte map_jump_flg;	// ワールドマップへ飛ぶ時 0:飛ばない 1:マップ 2:船 3:飛空船 4:りっか
        /// <summary>
        /// map_scale is int, while map_scale_f and map_scale_f2 further down are float.
        /// </summary>
        public int        map_scale;

		/// <summary>
		/// The jump and time fields here are sbyte, each limited to -128 through 127.
		/// </summary>
		public sbyte 		title_jump;	//!< コンフィグからタイトルへ飛ぶフラグ
		public sbyte		btl_jump;	//!< アイテムメニューから戦闘へ飛ぶフラグ
		public sbyte		menu_act_time;
		public sbyte		b_menu_act_time;
		public sbyte		b_menu_act_time_now;
		public sbyte		scut_save_flg;
        public Int16        bup_active_num;   // 装備パーツの実装
        public Int16        bup_active_pos;

		public int			tboxIdx;	//!< 現在の宝箱番号、フィールドで使用する宝箱番号のオフセット(戦闘などで上書きされる)

        public int map_tbox_idx; /* !< 現在の宝箱番号、ワールドマップに召還した宝箱番号 (前に居るときの召還位置に戻すので) */

		public int			itemIdx;	//!< アイテムメニューで保持しておくオフセット
        public int			itemIdxSta;	//!< メニュー開始位置
		public sbyte			item_csr_mode;	//!< アイテムメニューのカーソルモード


		public int			itemIdxKeep;	//!< 一番最初に開いた時のアイテムメニューのオフセットを保持
		public int			itemIdxStaKeep; //!< 一番最初に開いた時のアイテムメニューの開始位置を保持
		public int			itemIdxKeep2;	//!< 最初に選択したメニューのオフセットを保持
		public int			itemIdxStaKeep2; //!< 最初に選択したメニューの開始位置を保持
		public int			itemIdxBk;		//!< 戦闘に行く直前まで見ていたアイテムメニューのオフセット
		public int			itemIdxStaBk; //!< 戦闘に行く直前まで見ていたアイテムメニューの開始位置
		public int			itemIdxKeep3;//!< クエスト再挑戦時の遷移時のオフセット
		public int			itemIdxStaKeep3;//!< クエスト再挑戦時の遷移時の開始位置
		public int 			otomon_keep_idx;	//!< オトモン捕獲した時に飛ぶメニューオフセットを保持しておく
		public bool		itemIdxKeepFlag= false; //!< アイテムメニューを初めて開いていたらそれを保持
		public bool		menu_memo_jump= false;	//!< メモからロードに飛ぶフラグ

		/// <summary>
		/// jinkei_type_max is sbyte, while jinkei_sel and btl_jinkei_type are Int16. Comparing them
		/// promotes both sides to int.
		/// </summary>
		public sbyte		jinkei_type_max;
        /// <summary>
        /// Explicitly 0, like the default.
        /// </summary>
        public sbyte        item_use_mode = 0;
        public sbyte team_use_mode;

        /// <summary>
        /// use_item_num, use_item_chr and use_item_wait_cnt are Int16.
        /// </summary>
        public Int16         use_item_num;
        public Int16         use_item_chr;
        public Int16         use_item_wait_cnt;

        /*!< 通常は立たず、ボスマップに行けるようになったら立つ。専用の死亡処理用フラグ*/
        public sbyte    item_show_mode;

        /*!< 実見えているキャラ数*/
        public sbyte    player_max;

        public bool    akichi_tap_flg = false; //!< 空間を押していたら他のボタンへの移動を不可にするフラグ

        public Int16    selCurPos;			//!< 本当に一行に何個並んでいるソフトキーの位置
        public Int16    selCurSubPos;		//!< エレナ購入技ニューのポジション
        public Int16    selPos;				//!<　アイテムメニュー一画面で表示する個数,戦闘メニューで使ってる
        public Int16    selSubPos;			//!<　アイテムメニュー一画面で表示する個数,戦闘メニューで使ってる
        public Int16    selPosIdxX;			//!< 横に並ぶ個数、六角形メニュー用
        public Int16    selPosIdxY;			//!< 縦に並ぶ個数、六角形メニュー用

        public sbyte jewel_sub_button_max;	/*!< 特殊装備専用のサブメニューの数 */

        public int			eve_chr_num;        /*! < エルからのメール系用 */

        public Int16       air_ship_ofy;  // イベントで飛ぶ飛空船の高さ
        public sbyte        air_ship_addy;// イベントで飛ぶ飛空船の高さ

        // 常時スクリプトで見ていいフラグ
        public sbyte movKey;
        /// <summary>
        /// magTrg is sbyte, like movKey above it.
        /// </summary>
        public sbyte     magTrg;
        public sbyte   iniMesFlg;	//!< 覚えて整数

		public int   		ply_atr_now_eve;					//!< 属性矢認気付きイベントを保持
		public bool			ply_atr_now_eve_set_flg;


        public bool otomon_zukan_flg;	// おともんの図鑑を見たかどうか
		public bool		otomon_zukan_all_flg;	//!< 図鑑を全て見たかどうか
		public bool		otomon_haken_flg;		//!< 派遣メニューにいったかどうか
		public bool		otomon_otachidai_flg;	//!< おたちだいメニューにいったかどうか
		public bool		otomon_labo_flg;		//!< ラボにいったかどうか
		public bool		otomon_rader_flg;		//!< レーダーメニューに行ったかどうか

//マップメニュー

		public int		cur_col;	//!< メニューで今描画する色
		public int		last_cur_col; //!< メニューで前に描いていた色
		/// <summary>
		/// kaiwa_sel_flg is sbyte. kaiwa_time is int and kaiwa_time_add is Int16, so kaiwa_time +
		/// kaiwa_time_add is an int and needs no cast.
		/// </summary>
		public sbyte 	kaiwa_sel_flg;
		public int		kaiwa_time;
		public Int16		kaiwa_time_add;
		public bool		gattai_list_flg; //!< 合体アイテムを選ぶリスト画面を呼び出しているかどうか

		public bool		sys_menu_jump_flg; //!< 記録用
		public bool		nakama_jump_flg;   //!< 弄くり用
        public sbyte show_stat_sel, show_chr, show_skill_flg, show_chr_sel, show_equ_sel, show_quest, show_item_sel, show_quest_sel;
        public sbyte command_sel_flg,quest_clear_num,quest_clear_num2;
        public sbyte item_chg_flg, hard_key_x, hard_key_y, hard_key_x_kp,hard_key_y_kp, hard_key_idx, hard_max_x, hard_max_y;
        /// <summary>
        /// hard_key_now is Int16, while the hard_key_ fields on the line above are sbyte. Assigning
        /// this value to one of them needs a cast.
        /// </summary>
        public Int16 hard_key_now;
        public sbyte keep_mon_idx;
        public Int16 item_chg_sel, name_win_idx, name_win_cod;
        /// <summary>
        /// Warp character indices are int, like mst_chr_idx and obj_chr_idx below.
        /// </summary>
        public int worp_chr_idx, worp_chr_cnt, worp_hit_idx;
		public sbyte		worp_snd_flg  ;
        public int		mst_chr_idx,mst_chr_cnt;
		public int		obj_chr_idx,obj_chr_cnt;
        public Int16       jinkei_sel;
		/// <summary>
		/// Picture-book stats are int, while zukan_weak, zukan_item and zukan_rare on the next line
		/// are Int16.
		/// </summary>
		public int			zukan_hp,zukan_mp,zukan_gold,zukan_mst_wh,zukan_mst_ht;
		public Int16			zukan_weak,zukan_item,zukan_rare;
		public bool		kibako_set_flg,kibako_open_flg;
		public sbyte			auto_chg_wait;
		public Int16			now_turn_death;
		public sbyte			kibako_idx;
		public bool		ev_atk_flg;

		public int		zukan_emy_no;


		public sbyte	map_half_poly_flg;
		public int		map_half_poly_col;

		/// <summary>
		/// fairy_stat, fairy_cnt and fairy_move_spd are Int16, while encounter_init_flg is sbyte.
		/// </summary>
		public Int16	fairy_stat;
		public Int16	fairy_cnt;
		public Int16	fairy_move_spd;
		public sbyte 	encounter_init_flg;

		public sbyte	niku_reset_cancel_flg;//!< 肉召還アイテムが戦闘終了前に戻ったときに起こる現象を回避する用フラグ
		
		public Int16	hitX,hitY;//!< 見ているプレイヤーの位置を保管

		public int			item_chk_cnt;

		/// <summary>
		/// The view fields are int and start at 0.
		/// </summary>
		public int		view_x,view_y,view_object_x,view_object_y,view_spd;
		public Int16		map_name_x,map_name_x2,map_name_y;
		public int			map_disp_col;
		public Int16		map_disp_col_time;
		public Int16		map_name_pos_x,map_name_pos_x2;
		public int		map_name_idx,map_name_idx2;
		/// <summary>
		/// Three sbyte fields on one line.
		/// </summary>
		public sbyte		map_name_pha,map_name_cnt,map_name_cancel;
		public Int16		map_name_width;
		public sbyte		map_name_alpha;
		public Int16		makFlgCnt;
		public int		makWorpCnt;	//!< ワープリスト作成用カウンタ
		public int		makMstCnt;
		public int		makObjCnt;
		public int		makMedalCnt;
		public int		chkChrHit;
		public int		makParCnt;
		public bool		chrMakChk;

		// 移動関係のフラグ初期化用
		public bool		mov_next_chk;
		/// <summary>
		/// mov_next_flg and mov_next_chk are both bools and start false.
		/// </summary>
		public bool		mov_next_flg;

		public bool		bup_not_clr;

		public int			set_par_flg;	//!< 合体装備システム用

        /*********************/
        // キャラの移動システム
        /*********************/
        public sbyte chr_mov_flg;		//!< システム起動用フラグ
        public sbyte chr_mov_num;		//!< 総合で移動させる数 ( 最大10人移動 )
        public sbyte chr_mov_cod;		//!< 移動フラグ ( 各キャラのビットに対応 )
        public sbyte chr_mov_ply;		//!< メインキャラを見ているか？
        public sbyte chr_mov_spd;		//!< 移動速度
        public Int16  chr_mov_dis;		//!< 離れてる距離
        public Int16 kouka_hatudou_soubi;//装備品による効果発動用変数
        public int chr_mov_idx;		//!< オフセットリスト

		/// <summary>
		/// Explicitly false, matching the default.
		/// </summary>
		public bool		q_save_flg=false;

		/// <summary>
		/// q_active and q_active2 are Int16.
		/// </summary>
		public Int16	q_active ,q_active2;

		public sbyte	q_selAsk;

		/// <summary>
		/// Two bools declared together, both starting false.
		/// </summary>
		public bool		skill_act_flg,skill_miss_flg;
		public bool		btl_act_end_kouka_chk;

        

        public Int16           mem_scr_btl_field;                   // 現在の戦場カレントフィールド


		// メッセージ関係

		public int 		scr_idx;
		/// <summary>
		/// scr_idxw is int, like scr_idx.
		/// </summary>
		public int 		scr_idxw;
		public int 		scr_msg_idx;
		public int 		scr_msg_idx_mem;
		public int 		scr_msg_line;
		public int 		scr_msg_wait_cnt;

        public int		scr_msg_wait;    //!< 何文字表示するかどうかが入っている
        public int		scr_msg_wait_mode;//!< メッセージ表示を行いながら次のメッセージの表示を開始したい時のフラグ
        public int		old_scr_msg_wait;//!< 以前に呼び出していたメッセージを対象とする為
		/// <summary>
		/// An int speed value that starts at 0.
		/// </summary>
		public int 		scr_msg_spd;

		/// <summary>
		/// The message x and y are int, while bk_scr_msg_user_x and bk_scr_msg_user_y further down
		/// are also int.
		/// </summary>
		public int 		scr_msg_x;
		public int  	scr_msg_y;
        public int        ret_cnt;					//!<	現在指定の引数が何番目かを保持

		public Int16			uin_cnt      ;					// うなるマックスを呼び出したメッセージ毎に保持
        public Int16        uin_cnt_max;				// うなるマックスを呼び出したメッセージ毎に保持
		/// <summary>
		/// Integer division truncates toward zero. A stored 25 therefore draws as 2, -25 draws as
		/// -2, and any value from -9 to 9 draws as 0.
		/// </summary>
		public Int16			uin_sindo    ;					// 画面の振動用変数 描画時に 1/10 する
		public Int16			uin_cnt_copy ;				// うなるマックスを呼び出したメッセージ毎に保持

		public Int16			sel_idx;					// ボタン数分を保持の場所
		public Int16			cur_ofs_x;
		public Int16  cur_msg_len;
		public int  scr_now_chk_msg;	// スクロール中に改行変数書き換え部分で、改行文字を判定チェックする場合
        public int							can_idx;            // キャンセル出来るかどうか (一部使用不可)
        public int		sel_cnt;
        public int      rnd_line_sta;			// 改行ランダムの開始キャラクター数
        public int      rnd_line_end;			// 改行ランダムの終了キャラクター数
        public int      rnd_idx;			// 改行ランダムの取得数値
        public int       mes_flg_cnt,mes_flg_bit;//			改行フラグ操作用
		public int	mes_hen_cnt,mes_hen_bit;	//			顔変更フラグ操作用
		public int	mes_befe_cnt,mes_befe_bit;	//			背景エフェクト操作用
		public int  mes_fuki_cnt,mes_fuki_bit;	// ふきだし操作用
		public int			mes_worp_flg;	//			ワープリストフラグ操作用
        /// <summary>
        /// Five sbyte fields on one line, each starting at 0.
        /// </summary>
        public sbyte mes_vib_flg,mes_gold_flg,mes_medal_flg,mes_kakin_point_flg,mes_quest_data_draw;
        public int       mes_flg_hen_rnd_cnt;		//!< 改行回数
        public int       mes_flg_hen_rnd_bit;		//!<　次の改行までのキャラクター数
        public Int16       scr_snd_req_flg;  // サウンドのリクエストフラグを管理する
        public Int16       scr_bgm_req_flg; // どの音を鳴らしているか
        public Int16       scr_voice_req_flg;         //ボイスファイルの情報を保持
        public Int16       scr_voice_req_flg_bk;      //過去に再生したファイルの情報を保持
        public int 		msg_null_flg;		//		メッセージが空だった場合ONにする

		public int			item_set_flg;	//!<			アイテムゲット用のフラグ
		public int			item_clr_flg;	//!<			アイテム削除用のフラグ
		public int			top_msg_set_flg;	//!<			アイテム削除用のフラグ
		public int			tefe_set_flg;	//!<			アイテム削除用のフラグ

		public int			item_set_cnt;	//!<			アイテムゲット用のフラグ
		public int			item_clr_cnt;	//!<			アイテム削除用のフラグ
		public int			top_msg_set_cnt;	//!<			アイテム削除用のフラグ
		public int			tefe_set_cnt;	//!<			アイテム削除用のフラグ
		/// <summary>
		/// tefe_lock_cnt, fairy_end_flg, yad_plate_flg and top_msg_tbl_cnt are sbyte.
		/// </summary>
		public sbyte		tefe_lock_cnt;
		public sbyte 		fairy_end_flg;
		public sbyte		yad_plate_flg;
		public sbyte		top_msg_tbl_cnt;
		public sbyte		top_msg_flg; // トップメッセージの操作用変数
        public sbyte        top_msg_id; // トップにメッセージがある場合はIDを記憶しておき 再設定するときは前回書き表しておく
		/// <summary>
		/// Three ints and a char share this line. The char str_end_cod defaults to '\0' (U+0000)
		/// until assigned.
		/// </summary>
		public int 			str_num_idx,str_num_dec,str_num_car;public char  str_end_cod;
		public sbyte  		msg_jmp_flg;
		public int			scr_msg_wait_time;	//!< エフェクトの待ち時間フレーム
		public int 			msg_jmp_lavel;
		public int 			msg_jmp_map, msg_jmp_x, msg_jmp_y, msg_jmp_muki;
		/// <summary>
		/// msg_cmd_str starts null.
		/// </summary>
		public string	msg_cmd_str;
		public int			msg_num_cnt;
		public int			msg_if_jmp_cnt;
		public int			msg_if_jyoken;
		public int			map_msg_eve; //!< マップから飛んでくるメッセージの数分を保持しておく
		/// <summary>
		/// scr_msg_cnt_max, scr_msg_put_cnt and scr_msg_cnt_add are int. bk_scr_msg_put_cnt has the
		/// same type as scr_msg_put_cnt, so the two copy both ways.
		/// </summary>
		public int 			scr_msg_cnt_max;
		public int			scr_msg_put_cnt, bk_scr_msg_put_cnt;
		public int			scr_msg_cnt_add;

		public int			scr_msg_disp_up_flg;	//!<　画像フラグ
        /// <summary>
        /// Both are sbyte, so a saved value restores from its bk_ partner without a cast.
        /// </summary>
        public sbyte scr_msg_up_flg, bk_scr_msg_up_flg; //メッセージ上画面の表示有無
		public sbyte		scr_msg_win_put_flg;	//!< 自分で置いたかどうか
		public sbyte		scr_msg_shop_msg_flg;
		public sbyte		mes_clear_save_flg,scr_msg_fuki_cancel_flg;
        public Int16          scr_msg_fuki_pos_x;

		public sbyte		scr_yad_flg;
		public sbyte		scr_tp_add_flg;	// 仮処理。連続スクロール命令があったときにONにして次が来たら解除する

		public int			get_w;
		public int			get_w2;
		public int			get_lidx;
		/// <summary>
		/// get_cmd starts null, unlike keep_scr_name, which starts empty.
		/// </summary>
		public string		get_cmd;			//!< コマンド情報

		public int			get_dat;

		public int			item_col_idx2;

		public int			item_col_idx;
		/// <summary>
		/// shop_mode, shop_sel_flg and shop_sel_wait are sbyte.
		/// </summary>
		public sbyte			shop_mode;
		public sbyte			shop_sel_flg;
		public sbyte			shop_sel_wait;

		

		//メニューで購入するか、売るか
		
		public int			menu_csr;         /*!< メニューカーソル初期化処理*/
		public int			menu_idx_start;   /*!< メニュー位置初期化処理*/
        public Int16       mnuMax;         /*!< 現在表示できる項目数*/

        /// <summary>
        /// lock_ani_wep_idx and lock_ani_time are Int16.
        /// </summary>
        public Int16  lock_ani_wep_idx;
        public Int16  lock_ani_time;

		public bool		tag_chg_flg;	//!< プレイヤーの隊列の位置を強制的に変更するフラグ

		public sbyte		scr_unprotect_flg; /*!< SCR_EVEの内容が読みこめないオプションを指定*/
		public sbyte 		map_stop_err_flg;/*!< マップ読み込みでエラーが起きていた場合ON バグ報告をもらわないためにゲームを落とさず、ゲームをつみにします*/
        /// <summary>
        /// map_stop_err_sizex and map_stop_err_ofx are Int16.
        /// </summary>
        public Int16       map_stop_err_sizex;
        public Int16       map_stop_err_ofx;

        /// <summary>
        /// Three Int16 fields that start at 0.
        /// </summary>
        public Int16       sys_sc_flg;
        public Int16       emy_draw_add_cnt;
        public Int16       btl_emy_efe_idx;

        // 移動用　大体確定に設定できる処理
        public Int16				map_write_ofx, map_write_ofy;


        // gbot2.csから移動
        public Vector3 _up;
        /// <summary>
        /// _up, kp_cam and kp_ye_cam are Vector3 structs that default to (0,0,0). _up therefore has
        /// zero length until assigned, and normalizing a zero vector in Unity yields zero rather
        /// than a unit vector.
        /// </summary>
        public Vector3 kp_cam;
        public Vector3 kp_ye_cam;
        /// <summary>
        /// Quaternion's default is (0,0,0,0), not Quaternion.identity (0,0,0,1), so this is not a
        /// valid rotation until assigned.
        /// </summary>
        public Quaternion kp_qua;

        /*******************************/
        // sys_mesg.cの移動
        /*******************************/
        /*****************/
        // スクリプトウインドウ
        /*****************/
		public int					clrDrw;
        /// <summary>
        /// Initialized from SCR_FONT_SIZE_5. A nested class has no outer instance, so this name
        /// must be a const or static member of GameLib or of the enclosing gameSystem for the
        /// initializer to compile.
        /// </summary>
        public int		scr_font_size=SCR_FONT_SIZE_5;	// +
        public int		scr_msg_user_x=0;
        /// <summary>
        /// Starts at the SCR_MSG_USER_Y constant, while scr_msg_user_x starts at 0.
        /// </summary>
        public int		scr_msg_user_y = SCR_MSG_USER_Y;
        public int		bk_scr_msg_user_x;
        public int		bk_scr_msg_user_y;
		/// <summary>
		/// selOption, selOptIdx and selOptNum are int.
		/// </summary>
		public int selOption, selOptIdx, selOptNum;

		/// <summary>
		/// A DateTime defaults to DateTime.MinValue with Kind Unspecified. DateTime comparisons
		/// ignore Kind and compare ticks only, so a local value and a UTC value are not adjusted
		/// against each other.
		/// </summary>
		public DateTime					kijyun_dt;
		public DateTime					kijyun_utc_dt;
		public sbyte					title_menu_end_flg	;
		/// <summary>
		/// Int16, unlike the int phase fields gamPha and btl_pha.
		/// </summary>
		public Int16					sys_menu_pha;    // マップメニューのフェイズ

		
		public byte     sub_cock_draw_cancel_flg; // 鉢の裏描画が必要かどうかのフラグ

        /// <summary>
        /// A byte flag, 0 to 255.
        /// </summary>
        public byte    world_jump_flg;

		// ヘルプ
		public Int16		help_idx_ana_y;
        /// <summary>
        /// Int16, the same type as help_idx_sta, so the start value copies here and back without a
        /// cast.
        /// </summary>
        public Int16       help_idx_sta_bk;
		/// <summary>
		/// An int speed, while help_idx_ana_y above is Int16.
		/// </summary>
		public int 		help_idx_ana_spd;

        public sbyte   worp_name_bk;
        public sbyte   worp_bit_bk;
        public sbyte   cock_half_wait;

        // 鉢の半透明の描画
        public sbyte   cock_draw_alpha;

        public sbyte   scr_tbox_msg_flg;

        /*************************???*************************/
        public Int16	ply_next_pos_set_wait;			/*!< プレイヤーの次の位置までの移動時間創出用の計測時間*/
        /// <summary>
        /// The next-position fields are all Int16. A coordinate computed in int must be cast to be
        /// stored here.
        /// </summary>
        public Int16    ply_next_pos_wait, ply_next_pos_x, ply_next_pos_y, ply_next_pos_before_x, ply_next_pos_before_y;
        public Int16    ply_next_pos_old_x, ply_next_pos_old_y,ply_next_key_dir,  ply_next_key_dir_cnt;
        public Int16    ply_next_pos_start_x,   ply_next_pos_start_y,  ply_next_pos_disp_x,ply_next_pos_disp_y;
		public Int16	ply_next_hosei_x,ply_next_hosei_y;

		public sbyte	ply_next_move_not_cnt;			/*!<		何ピクセル分補間して移動したか保持し、変更する値*/
	public Int16		ply_next_talk_id;	//!<		その時に使用していたトークデータ
	/// <summary>
	/// long, the same width as the joy fields, so a full key value fits without narrowing.
	/// </summary>
	public long			ply_next_pos_key;
        /// <summary>
        /// Explicitly false, like the default.
        /// </summary>
        public bool shadow_use_flg = false;
        /******************************?????*************************/
        public Int16 efe_end_next_pha;
        /// <summary>
        /// Two float scale factors, separate from the int map_scale.
        /// </summary>
        public float map_scale_f,map_scale_f2;

        public sbyte map_top_obj_on;       // アニメーションをマップ付属で表示
        public Int16 map_top_obj_make_time;     // アニメーションをマップ付属で表示
        public Int16 map_top_obj_make_time_max;     // アニメーションをマップ付属で表示
        public Int16 map_top_obj_type;     // アニメーションをマップ付属で表示
        public Int16 map_top_obj_mode;     // アニメーションをマップ付属で表示
        public Int16 map_top_obj_sub_time;     // アニメーションをマップ付属で表示
        public sbyte map_top_obj_wind;     // アニメーションをマップ付属で表示
        public sbyte map_top_obj_wind_flg;     // アニメーションをマップ付属で表示

        /// <summary>
        /// An int work value that starts at 0.
        /// </summary>
        public int scr_work32;
        /// <summary>
        /// The title background counters are int, while title_bg_add_hugo is Int16.
        /// </summary>
        public int title_bg_cnt, title_bg_cnt2, title_bg_add;
        public Int16 title_bg_add_hugo;

        public int           ship_btn_ctrl_typ;           // ハードウエアキーとの干渉を無くすコントロールパネル的存在
        public int           ship_chk_cancel;           // 船での戦闘の判定チェック専用
        public int           kakoi_cnt;           // 船での戦闘の判定チェック専用
        public Int16         air_ship_obj_x, air_ship_obj_y   ;        // 放射線状に飛ぶ飛空船のアニメーション用の変数
        public Int16         kotei_flo_cnt;        // フローティング判定用
        public Int16         top_draw_cnt;

        /// <summary>
        /// An int, so it holds up to 2147483647.
        /// </summary>
        public int			keep_kakin_point;
        public Int16		kakin_jump_flg;	// 0 none. 1 gochi 2 goshop 3 windowupdate

        public sbyte review_flg;   // レーティングダイアログの表示フラグ

        //MapLayerScene fade
        public float        bk_layer_zoom;



        /// <summary>
        /// kakin_shop_flg, game_load_flg and ply_fbx_load_idx are bytes, 0 to 255, while
        /// ply_fbx_load_idx2 below is Int16.
        /// </summary>
        public byte         kakin_shop_flg;
        public byte         game_load_flg;
        public byte         ply_fbx_load_idx;
        // plyChr関連のキャラクターの削除判定の為のチェック 仮読み込みのタイマー
        public Int16 ply_fbx_load_idx2;

        public int       def_chr_obj_num;    // ワールドマップ召還が可能なフィールドの開始時の総数

        public byte       ret_sel_flg;  ////リターンで決定させてダイアログを消すためのフラグ


        //fpsを上げてもゲーム内時間が変わらないように
        public float       time_f  = 0.0f;

        public int		eat_keep_max ;	// 食い散らかしたちくわの数

        /// <summary>
        /// The three floor-damage values are Int16.
        /// </summary>
        public Int16       yuka_dam_posx;
        public Int16       yuka_dam_posy;
        public Int16       yuka_dam_ptn;


        /// <summary>
        /// jidou_muki and max_use_mode are sbyte.
        /// </summary>
        public sbyte jidou_muki;
        public sbyte max_use_mode;
        public Int16   key_pad_chg_draw;    //iPad用キー描画変更
        public Int16   pad_chg_wait;        //iPad用キー描画変更


        public int       data_FlgHalfDrawAlphaObj;		//マップに配置してあるオブジェクト表示用半透明フラグ
        public int       data_FlgHalfDrawAlphaWork;		//マップに配置してあるオブジェクト表示用半透明フラグ
        public int       data_FlgHalfDrawAlphaAdd;		//マップに配置してあるオブジェクト表示用半透明フラグ
        public int       data_FlgHalfDrawAlphaWait;		//マップに配置してあるオブジェクト表示用半透明フラグ


        /// <summary>
        /// heal_auto_pha, riremito_pha and map_portal_pha are bytes, so a phase value cannot go
        /// below 0.
        /// </summary>
        public byte heal_auto_pha;
        public byte riremito_pha;
        public byte map_portal_pha;
        public bool atk_spd_up_flg;
        public bool two_active_flg;             // otomoモードの時に、一緒に行動するか否か
        public bool efe_req_wait_chk;

        public sbyte list_camera_cancel;

        public Int16 scr_msg_sel_wait;

        public sbyte custom_idx_max;	//カスタムキャラの表示数

        /// <summary>
        /// Levels are Int16 and experience values are int, so adding a level to an experience
        /// amount yields an int.
        /// </summary>
        public Int16 custom_base_lv;
        public Int16 custom_add_lv;
        public int custom_add_exp;
        public int custom_sub_exp;
        public int custom_base_exp;

        /// <summary>
        /// Explicitly 0, matching the default.
        /// </summary>
        public sbyte shop_sell_type = 0;

        public Int16 tbox_wep_idx; // 宝箱画像の彩度と明度を管理
        public sbyte dmg_yuka_chk;

        /// <summary>
        /// btl_chart_draw_cnt and kepp_btl_pha are int.
        /// </summary>
        public int btl_chart_draw_cnt;
        public int kepp_btl_pha;

        /// <summary>
        /// Three bools on one line, each starting false.
        /// </summary>
        public bool emy_heni_flg, emy_taru_iwa_flg, leader_emy_flg;

        /// <summary>
        /// menu_pos_add_x and menu_pos_spd_x are int, while now_loading_type is byte.
        /// </summary>
        public int menu_pos_add_x, menu_pos_spd_x;
        public byte now_loading_type;

        public byte soft_key_ret_hide;
		/// <summary>
		/// An sbyte flag, unlike the byte soft_key_ret_hide above.
		/// </summary>
		public 	sbyte bup_all_clr_flg;

        public byte zukan_jump_flg;
        
        //zukankey
        public byte zukan_narabi_mode = 0;
        
        public byte encount_off_mode;

        /// <summary>
        /// menu_flick_jump_idx and menu_flick_jump_csr are int.
        /// </summary>
        public int menu_flick_jump_idx;
        public int menu_flick_jump_csr;

        public sbyte max_use_flg;

        public sbyte   item_dust_flg;

        public byte    kakin_gatya_flg;

        public sbyte   map_full_flg;

        public byte    kakin_gatya_mode;

        public byte kakin_gatya_level;

        /// <summary>
        /// gatya_rare is Int16, while the surrounding gacha flags are byte or sbyte.
        /// </summary>
        public Int16 gatya_rare;

        /// <summary>
        /// Two sbyte fields on one line.
        /// </summary>
        public sbyte gatya_renzoku_flg, gatya_renzoku_idx;

        /// <summary>
        /// These are int, while ticket_num_keep above is sbyte. Storing one of them there needs an
        /// explicit cast, and an unchecked cast of 200 gives -56.
        /// </summary>
        public int ticket_num, gatya_ticket_num, gatya_nakama_max_cnt;

        /// <summary>
        /// gatya_rare_cnt and the following gatya_event_flg are bytes, 0 to 255. A compound
        /// addition such as += wraps past 255 in unchecked arithmetic, so 250 plus 10 leaves 4.
        /// </summary>
        public byte gatya_rare_cnt;

        // ガチャの総取得数が規定レアリティ確定枠200個を超えた場合、各イベントで↓に数値を足してあげて下さい。
        public byte gatya_event_flg; 

        /// <summary>
        /// kakin_img_read and sys_img_read start false.
        /// </summary>
        public bool kakin_img_read,sys_img_read;

        public byte gatya_nakama_max_flg    ;    // ガチャで仲間が一杯の時に問い合わせる為のフラグ
        /// <summary>
        /// zukan_taisuu_max is Int16, so counts up to 32767 fit.
        /// </summary>
        public Int16 zukan_taisuu_max;

        /// <summary>
        /// zukan_draw_chg_time, zukan_page_ofs and otomon_zukan_sort_type are bytes.
        /// </summary>
        public byte      zukan_draw_chg_time;   // 図鑑表示切り替えタイマー
        public byte zukan_page_ofs;
        public byte      otomon_zukan_sort_type;

        /***************コーディネートI/Oと飛空船と回数*********************/
        public sbyte      top_change_menu_flg;   // メッセージの度にコーディネート画面が立ち上がるのを防止
        public sbyte      trophy_menu_flg;   // トロフィー取得待ち処理
        public Int16     top_chg_flg;
        /// <summary>
        /// top_chg_x and top_chg_y are int, while top_chg_flg is Int16.
        /// </summary>
        public int        top_chg_x, top_chg_y;

        /// <summary>
        /// btl_admob_cnt is Int16, and the admob flags that follow are sbyte.
        /// </summary>
        public Int16 btl_admob_cnt;
        public sbyte btl_admob_flg;

        public sbyte save_admob_req_flg,save_admob_req_wait;

        public sbyte    map_warp_fade_in_req;

        public sbyte mini_map_draw_wait;
        /// <summary>
        /// download_text and download_file_name start null.
        /// </summary>
        public string download_text;
        public string download_file_name;

        //Scr_eve用メソッドの変更nativeプラグインの値を取得し、messageから呼び出せるようにする。
        public sbyte tbox_scr_msg_up_flg;
        /// <summary>
        /// An sbyte wait counter.
        /// </summary>
        public sbyte mov_yuka_wait;

        /// <summary>
        /// Three int fields declared on one line.
        /// </summary>
        public int menu_open_flg, menu_open_spd, short_menu_dis;

        public Int16 view_char;

        /// <summary>
        /// make_scr_x and make_scr_y are int, like scr_x and scr_y.
        /// </summary>
        public int make_scr_x;
        public int make_scr_y;

        /// <summary>
        /// An array reference that is null until assigned. Indexing or reading Length before then
        /// throws.
        /// </summary>
        public string[] memo_dialog_str;

        //キー設定追加
        public  long chg_key_flg, chg_key_flgw;

        //**************************************************Z.csからの移動
        public int plyIdx = 0,ply_sub_num =0,ply_npc_num =0,ply_npc_img,ply_npc_muki =0;
        /// <summary>
        /// Explicitly 0, matching the default.
        /// </summary>
        public int now_mov_flg = 0;

        public int map_haba = 10;		// チップの数

	public int		spc_load_flg = 0;		//の指定ファイルを読み込むかどうか？
	public int		game_think_cnt = 15;	// 最初は黒い画面で遊んでいるわけだからまだまだ余力があるはず。

        public int map_fade_cnt = 0;   // ロード後の黒いフェード待ちの変数
        /// <summary>
        /// Explicitly 0.
        /// </summary>
        public int local_map_jmp = 0;

        public int worp_on_flg = 0;		//!< ワールドワープ地点リスト		0 off 1 出現地点 2 ワールドマップにとんだ状態
        public int  chg_not_cnt=0;		//!< マップ変えちゃダメ用
        /// <summary>
        /// worpPosAddX and worpPosAddY are int, like worpPosX and worpPosY.
        /// </summary>
        public int		worpPosAddX;
        public int 		worpPosAddY;

	public int mapLvl = 0;		// マップレベル

	public int 		OldmapNum = 0;			// 前に居たマップ数

    /// <summary>
    /// An int starting at 0.
    /// </summary>
    public int  map_continue_flg=0;

    public int diaMod;


	/// <summary>
	/// Explicitly 0.
	/// </summary>
	public int last_move_cnt = 0;

	/// <summary>
	/// Starts at LOCK_OFF, a const or static member of GameLib or gameSystem, since a nested class
	/// has no outer instance to read from.
	/// </summary>
	public int scr_unlock = LOCK_OFF;		// st マップを読み込んだりするときだけONになる


	// 移動用
	public int		player_walk_end_flg_bk = 0;

    /// <summary>
    /// Starts at the value of the OFF constant from the enclosing scope, not at the type default.
    /// </summary>
    public int  gchr_talk_id = OFF;	// 表示すべきメッセージが保存される

    public int move_masu_flg;

    public int worp_ret;

    /// <summary>
    /// omori_wit and omori_wit_old are int, so one copies into the other directly.
    /// </summary>
    public int omori_wit,omori_wit_old;

    /// <summary>
    /// Starts at -1, outside the 0-based index range, while most fields here start at 0.
    /// </summary>
    public int	brkChrIdx=-1;	//!< ヒット破壊対象オブジェクト番号

    public int	squ_hit_cnt;
    public int	pshCnt,bk_talk_id,boots_time,spike_time;
    /// <summary>
    /// Explicitly 0.
    /// </summary>
    public int			not_srip_cnt = 0;
    public int	old_speed;
    public int	chr_ind_spd = 0;
    /// <summary>
    /// throw_ofs starts at -1, like brkChrIdx.
    /// </summary>
    public int	throw_ofs = -1;
    public int				cntStp;

    // タイトルへ戻るリクエスト保存
    public	int			scr_msg_wait_mem,scr_msg_next_cnt;
    /// <summary>
    /// An int that starts at 0.
    /// </summary>
    public int			yes_no_flg;
    public int		title_wait = 0;			//<! タイトルへ戻れなくするタイマー

    /// <summary>
    /// Because the comment describes a 16x coordinate system, dividing by 16 recovers the unscaled
    /// coordinate: 160 gives 10. Shifting right by 4 gives the same for non-negative values, but
    /// for negatives the shift floors while division truncates, so -17 &gt;&gt; 4 is -2 and -17 /
    /// 16 is -1.
    /// </summary>
    public int scr_now_x;                        //!< 16倍座標系 ちゃー用処理座標 サブキャラに見ているのを移すときも li_nowx <- スクロール命令アドレスを保存する   移動処理ではスクロール命令で止められたので一時判定常時に使用する
    public int scr_now_y;                        //!< 16倍座標系 ちゃー用処理座標 サブキャラに見ているのを移すときも li_nowy <- スクロール命令アドレスを保存する
    public int scr_now_xw;
    public int scr_now_yw;
    public int	add_scr_x ;
    public int	add_scr_y ;
    /// <summary>
    /// Two int work fields on one line.
    /// </summary>
    public int	add_scr_x_work,add_scr_y_work;
    public int scr_stop_idx;
    public int next_sroll_init = 0;			// 強制イベント起動時、スクロールが強制変更された場合も有効
    /// <summary>
    /// Starts at -1, while deathMapNum and deathPlaNum start at 0.
    /// </summary>
    public int		deathMapCnt = -1;			// *デフォルト戻ってくるマップ
    public int		deathMapNum = 0;			
    public int		deathPlaNum = 0;	
    public int			ms_lock_cnt;		//!< クリアフラグを元に戻す際呼び出すカウンタ 番号を保持
//---スキル用
    public int				ms_lock_work;
    public int ply_nor_skill_button = 0;						//!< 必殺技を使用時左手上に表示、通常技を使用時左手下に表示

// 値 0 =無い 1 = 移動中 2 = 移動直後 3 戦闘開始時
    public int ply_nor_skill = 0;						//!< 呼び出した主人公のスキルの種類を保持しておく
    public int ply_nor_skill_mode;						//!< 演出モードで表示しているかどうか
    public int ply_nor_skill_muki;						//!< 呼び出した方向
    public int ply_nor_skill_x;							//!< 保持しておくx座標
    public int	ply_nor_skill_y;							//!< 保持しておくy座標
    public int	ply_nor_skill_x_old = 0;                        //!< 保持しておく過去x座標
    public int    ply_nor_skill_y_old = 0;                        //!< 保持しておく過去y座標
    public int    ply_nor_skill_x_old2 = 0;                        //!< 保持しておく過去x座標
    public int ply_nor_skill_y_old2 = 0;                        //!< 保持しておく過去y座標
    public int  ply_nor_skill_add_x = 0;                     //!< エフェクトの補正位置
    public int    ply_nor_skill_add_y = 0;                     //!< エフェクトの補正位置
    public int				ply_nor_skill_talk_id = 0;					//!< 保持しておく情報のトークid
    public int				ply_hit_mv_cnt = 0;					//!< ヒットモーションの移動終了時間
    public int    nuru_vec;								//!< ヌルヌルの時使用する
    public Int16    nuru_xw, nuru_yw;
    /// <summary>
    /// Initialized from WORP_MSG_NO, a constant that must be const or static for this field
    /// initializer to compile.
    /// </summary>
    public int                now_worp_hit = WORP_MSG_NO;						//!< 現在あるワープ地点1:炎 2：氷 3：風	

	//!< レーダーに表示する現在いるマップのマップ番号を保持しておく配列
	public Int16		mapNumDsp;		
	//!< レーダーに表示する現在いるマップのプレート番号を保持しておく配列
	public Int16		plaNumDsp;		
	public Int16		null_parts_map_num;						//!< クエストの為にマップチップが読めない場合専用チップで穴を埋める際、どのチップを読むか選択


    /// <summary>
    /// An Int16 that starts at 0.
    /// </summary>
    public Int16      magSelFlg;

    public Int16		scr_move_flg	;	//!< midonewにスクロールできるかどうかを保持しておく
    public Int16		scr_sel_idx	;		//!< scr_moveの現在の要素数を保持しておく


    public int			worpPosXSub,worpPosYSub; // 過去の位置を保持する
    public Int16		worpMukiSub;	//!< ワープの方向

    public Int16 now_chr_worp_flg;  //ペット専用のワープ禁止フラグ
    // ワープキャンセル用
    public Int16 now_hit_worp_idx;		//!< 現在被ったオブジェクト(getEventIdx用に-1 0 から数えて見る) 
    /// <summary>
    /// Int16, like now_hit_worp_idx, so the two compare without casts. This one starts at -1, where
    /// now_hit_worp_idx defaults to 0.
    /// </summary>
    public Int16	hit_worp_idx_cancel = -1;	//!< 前に被っていた値を保持し使用するかどうか判定用

    public Int16 now_hit_chr_num;   //!< 現在触っているキャラクター番号

    public Int16 chr_disp_off_x;		// 次のシーンだと見えなくするキャラクター番号
    public Int16 chr_disp_off_y;			// 次のシーンだと見えなくするキャラクター番号
    public Int16 last_sepa_cnt;   // 部隊分散していない時間
    public Int16 hpAdd;							//!< ライフゲージ処理 分割用
    public Int16 gchr_up_disp_cnt;  //!< gchrを更新した時間
    public Int16 egg_mon_make_flg;	//!< 卵獲得時にとったオトモンの座標で作成

    /*********************************/
    // ミニマップ表示系
    /**********************************/
    public Int16 mini_map_zoom;		//!< ミニマップ表示のときの何倍に表示するか
    public Int16 mini_map_put_w;		//!< ミニマップ用データ
    public Int16 mini_map_put_h;		//!< ミニマップ用データ
    public Int16 mini_map_png_act;		//!< ミニマップ用データ
    public Int16 mini_map_png_px;		//!< ミニマップ用データ
    public Int16 mini_map_png_py;		//!< ミニマップ用データ
    public Int16 mini_map_png_w;		//!< ミニマップ用データ
    public Int16 mini_map_png_h;		//!< ミニマップ用データ
    public Int16 mini_map_png_siz;		//!< ミニマップで表示する情報を少なくするための指定値

    public Int16 mini_map_obj_act;		//!< ミニマップ用データ
    public Int16 mini_map_obj_px;		//!< ミニマップ用データ
    public Int16 mini_map_obj_py;		//!< ミニマップ用データ

	public Int16		msg_next_lock ;		//!< 次の処理をメッセージさせないようにする場合 値はOFF ON等

	/// <summary>
	/// An Int16 that starts at 0.
	/// </summary>
	public Int16		eve_mag_chr;

	/*
		文を出しすぎると変なところの文が抜ける
	*/
	public Int16    door_op_msg_wait;						//!< 宝箱を開ける時表示する待ち時間

	public Int16    snd_wait_cnt;								//!< サウンドをならす時間

	public Int16    scr_eve_move_suikomi_eve;	//!< スルーした場合、キャラがズレるのを回避する
	public Int16    scr_eve_move_suikomi_chr;	// スルーした場合、キャラがズレるのを回避する

    public Int16    memo_dialog_mode;						//!< メモのダイアログ制御用

    public Int16        jouhou_act;							//!< メニューキーで選べる緑ひし形使用用

    public Int16        scr_go_pause_mode;	//!< スクリーンステップ待ち用
    public Int16        scr_go_pause_kill;	//!< ステップ待ち強制解除


    public Int16        ship_chr_idx;			//!< ボートに乗っているキャラクターがいるかどうか
    public Int16       ship_chk_hit;			//!< 水上ならtrue を呼びたいが、、、プラグイン呼び出したら落ちる
    public Int16       ship_exit_x;
    public Int16       ship_exit_y;						//!< 船に花られる座標
    public Int16       ship_ori_x;
    public Int16       ship_ori_y;						//!< 船に花られる座標を記録
    public Int16       ship_ori_idx;			//!< 保存すべきチャーのデータ
    public Int16       chr_make_pos_typ; //!< 序盤と終盤のキャラ出現位置を設定する

    //移動補間して動かすためのテンポラリ
		public sbyte		worpMuki2;
		/// <summary>
		/// worpWalkOld is sbyte, the same type as worpWalk, so the current value copies here
		/// without a cast.
		/// </summary>
		public sbyte		worpWalkOld;
		public sbyte 		spc_key_on;                   // マップを移動しているか 人が乗っている場合は 2
		public sbyte		move_add_lock;
		public sbyte		move_add_muki;
        //	キャラ分散していたら戦闘不利
        public sbyte separate_flg;
		public sbyte		map_png_num;
		public sbyte		first_suberi_flg; //!< マップ読み込み時にすべって移動を開始する
		public sbyte		not_worp_dialog_flg; //!< ワープ不可ダイアログが連続で出ないようにする
		public sbyte		mst_lok_fall; //!< モンスターが移動対象の場合に壊れるケースを防ぐ
		public sbyte		play_lock_cnt; //!< エレナの鍵使用で壊れたものと重複してカウンタを重ねてしまったものを元に戻す
		public sbyte		plyDth;
		public sbyte		chr_ind_muki; //!< 分離の移動の最後にこの移動を使用する
		public sbyte		mapEV_clr_cansel; //!< mapEVを初期化しない。(初期化すると声がなる。)
		/// <summary>
		/// An sbyte multiplied by an int speed gives an int, so the product is not limited to -128
		/// through 127.
		/// </summary>
		public sbyte		spd_mul;			// 移動速度計算用の倍数値
		public sbyte		gchr_main_sub_flg;		// ちゃーをメインにしているか、移動時はサブ ( gchr[0] ) がメイン ( gchr[1] ) になる
		public sbyte		dashAtk;				//!< 通常は消しておく、暴走状態の時だけ処理可能にする
		public sbyte		spCnt;			//!< フィール上でSP計算する
		public sbyte		spFlg;			//!< フィール上でSP計算する
		public sbyte		hpCnt	;		//!< フィール技SP計算
		public sbyte 		msg_qsv_set ;		//!< メッセージスキップ中に変更された音情報を再設定

// システム用

		public sbyte		kaiwa_add_idx;
		public sbyte		map_stop_no;	// 歩道を歩いているかどうか

		/// <summary>
		/// An sbyte flag.
		/// </summary>
		public sbyte		map_scroll_hosei_flg;
		// 移動システムで使用




        /*********************/
        // キャラの移動システム
        /*********************/
		public Int16		chr_mov_num_sub;
		/// <summary>
		/// chr_mov_x and chr_mov_y are Int16, while chr_mov_num_sub above is also Int16.
		/// </summary>
		public Int16		chr_mov_x,chr_mov_y;

		public Int16		scr_msg_bom_tim		,scr_msg_bom_x		,scr_msg_bom_y;	//!< メッセージ上で使用する爆発のエフェクト
		

        public Int16		scr_msg_efeAge_act	;	//!< メッセージ上で使用するメモ上で使用する */ act 0無 1apg*/

		public Int16		scr_msg_efeAge_idx	;	//!< メッセージ上で使用する */  由音符を何フレーム目で書き換えるか*/
		public Int16		scr_msg_efeAge_cnt	;	//!< メッセージ上で使用する */  由音符を何フレームで切り替えるか*/
		public Int16		scr_msg_efeAge_x	;	//!< メッセージ上で使用する */  由音符の座標xy*/
		/// <summary>
		/// Int16, paired with scr_msg_efeAge_x.
		/// </summary>
		public Int16		scr_msg_efeAge_y	;


		/// <summary>
		/// Initialized from MAG_DIR_CLEAR. For this to compile into an Int16 field, that constant's
		/// value must fit in -32768 to 32767, using C#'s implicit conversion of constant
		/// expressions if it is declared int.
		/// </summary>
		public Int16		scr_mag_act = MAG_DIR_CLEAR;			//!< 大魔王と対決した後上に出ている魔法陣

		// プレイヤーの魔法
		public int		ply_efe_num;
		/// <summary>
		/// ply_efe_cnt and ply_efe_dis are int, like ply_efe_num.
		/// </summary>
		public int		ply_efe_cnt,ply_efe_dis;
        /// <summary>
        /// Three sbyte fields on one line.
        /// </summary>
        public sbyte   ply_efe_vec,ply_efe_level,ply_rec_moreCnt;

		// プレイヤーの魔法
		public int		chr_eve_num,chr_eve_num_sub;
		/// <summary>
		/// chr_eve_pos_x is Int16, and the next line declares chr_eve_pos_y and chr_eve_fal_siz as
		/// Int16 too.
		/// </summary>
		public Int16		chr_eve_pos_x;
		public					Int16			chr_eve_pos_y,chr_eve_fal_siz;

		public int		inhala_dis;					// 一定距離、キャラクターを吸い込む現象用

		public sbyte		town_in_flg	;			//!< 街本体に入った場合は OFF ワープ位置の手前はOFF

    public sbyte		ply_fal_flg;	//!< 落ちフラグ
    public sbyte		ply_acc_flg;	//!< 波フラグ
    public sbyte		ply_plt_cnt;
    public sbyte		ply_plt_efe;

		public int		efe_ptn_idx;

		/// <summary>
		/// ply_act_flg is int, like ply_act_num and old_ply_act_num, so a previous value copies
		/// directly.
		/// </summary>
		public int		ply_act_flg;
		public int	ply_act_num,old_ply_act_num;
		public int	ply_act_time_out;
		public Int16		ply_now_x,ply_now_y;
		/// <summary>
		/// ply_act_ach_cnt is sbyte and ply_act_ach_max is int. Comparing them promotes the sbyte
		/// to int.
		/// </summary>
		public sbyte		ply_act_ach_cnt;
		public int	ply_act_ach_max;

		/// <summary>
		/// Two int fields that start at 0.
		/// </summary>
		public int			next_magic_flg;
		public int				not_mag_cnt;

		public int	select_cnt;

		public int	ply_up_cnt;

		/// <summary>
		/// mst_eve_cnt and mst_eve_suc are sbyte.
		/// </summary>
		public sbyte		mst_eve_cnt;
		public sbyte		mst_eve_suc;

		/// <summary>
		/// Three int counters that start at 0.
		/// </summary>
		public int				ply_srp_cnt;
		public int				ply_sub_srp_cnt;
		public int				ply_wit_cnt;

		/// <summary>
		/// An int that starts at 0.
		/// </summary>
		public int	ply_hit_mst;
		public int				ply_sub_jmp_flg_wait;//!< 二段ジャンプ専用
		public sbyte			ply_sub_jmp_flg;  //!< ≠0の場合、2dの移動方法を変更する リストA
		public sbyte			ply_sub_mov_flg;    //!< *手動ジャンプに移動から入どうかを判断* 壁から離れた際にジャンプ力が半減してしまう不具合修正のフラグ

		public sbyte		ply_sub_jmp_vec;  //!<  *ジャンプ移行時のキー方向を保持*

		public sbyte			ply_chg_flg ;	//!< 空中での入交判定
		public sbyte			ply_ent_flg ;	//!< ジャンプ中に他キャラからの干渉を受けない
		public sbyte			ply_srp_flg ;	//!< メインキャラが滑ったらサブキャラが入交
         public sbyte			ply_sub_srp_flg ;	//!< メインキャラの変わりにサブキャラが滑ったらちぇんじ
		public sbyte			ply_ara_cnt ;	/*!< ジャンプ中の相平均値の計測用 ( オトモンりらぼ放出中に他キャラが戻るのを防ぐ為も兼ねて ) */
		/// <summary>
		/// ply_jmp_cnt is sbyte, limited to -128 through 127.
		/// </summary>
		public sbyte		ply_jmp_cnt;
        public sbyte      ply_buf_chk;  // リレーで強制ダメージを与えたキャラを保持

        public Int16    mst_idx_sta;
        public Int16			mst_idx_max;				/*!< 各マップのオブジェクトの初期値(ボススケール)*/

        public Int16    brk_idx_sta;
        public Int16      brk_idx_max;					/*!< 各マップのオブジェクトの初期値(破壊オブジェクト)*/
        public int flo_start_idx;				/*!<二段リフトより前のフローティングリフトの数値　サブキャラに視点を切り替えて歩いているときにメインキャラがのっているフローティングリフトの対象になるのを防ぐ(umi1のふわふわリフト再動作不可回避用)*/
        public Int16       flo_idx_max;//					!< マップに配置したフローティングリフトの数
        public sbyte		flo_ply_sub_flg;					//!< 他人が乗っているフローティングリフトと接触しているか
        public sbyte		lif_idx_max;					/*!< 各マップのオブジェクトの初期値(リフトオブジェクト)*/
        public sbyte		lif_thw_flg;				/*!< リフトから投げたフラグ*/

        public sbyte		sikake_idx_max;				/*!< 各マップ仕掛け判定の数値(仕掛けオブジェクト)*/


        public Int16 atrWlkStiStart;						/*!< マップデータ111番の後に配置してある何かのデータの数値*/
        public Int16	chgWlkCnt;			/*!< マップデータから上記アドレスに何かのデータがある場合 */

        /// <summary>
        /// The three attribute hit counters are int and start at 0.
        /// </summary>
        public int		atrCnt_hedge_hit;
        public int				atrCnt_L_hit;
        public int 	atrCnt_blk_hit;



        public int			draw_chr_zoom;// 400 で約2倍 200で元の大きさ
        /// <summary>
        /// draw_chr_zoom_idx and draw_chr_zoom_idx_sub are int, like draw_chr_zoom.
        /// </summary>
        public int			draw_chr_zoom_idx;
        public int			draw_chr_zoom_idx_sub;


// 一列表示部分の描画FPSを上げても描画するように。

public int		draw_fall_line;

        /// <summary>
        /// map_hit_umi and map_hit_base are int and start at 0.
        /// </summary>
        public int			map_hit_umi;		//!< 海の描画で使用する現在ちゃーがいるマップ要素

        public int			map_hit_base;	//!< 海の描画で使用する3

    }
}

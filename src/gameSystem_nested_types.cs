/*
 * Holds the data types nested in gameSystem. One large shared record keeps sound, menu, drawing
 * and effect state along with fixed-size buffers. Small types hold offsets, positions, rectangles,
 * pattern tables, item-picture tables, layout entries and version labels. ImgCtrl is the only type
 * with real behaviour. Its Req sets target values and builds a GUITexture GameObject the first
 * time it is called, or tweens an existing one through iTween. MoveCalc copies the object's
 * current transform and colour back into the integer fields, and Exit destroys the object.
 */
using UnityEngine;

public partial class gameSystem
{	//	ゲーム主要データ

	private partial class SHARED_DATA
	{
		/// <summary>
		/// SHARED_DATA has no constructor, so every scalar field below starts at 0 or false until
		/// game code sets it.
		/// </summary>
		public long menuKeyChk;
		public long analog_key_dir_flg;
		public long analog_key_dir_flg_old;
		public float sound_main_vol;
		public int sound_init_flg;
		public int se_not_req;
		public int sound_all_stop_flg;
		public int _soundFlg;
		public int bgm_no;
		public int bgm_wait;
		public int offwidth;
		public int offheight;
		public int err_code;
		public int enable_vol;
		public int dialog_put_flg;
		public int crack_flg;
		public int spc_record_flg;
		public int touch_sensor_flg;
		public int sys_key_req_wait;
		public int analog_gage_y;
		public int analog_key_dir_idx_old;
		public int spr_req_cnt;
		public int frate_high;
		public int system_nor_font;
		public int system_small_font;
		public int system_font;
		public int sys_window_flg;
		public int syswindow_key_on_wait;
		public int chr_key_icon_flg;
		public int key_spr_not_draw;
		public int not_chg_bgm;
		public int menu_select_flg;
		public int StringEdgeFlg;
		public int texture_spr_zoom;
		public int main_menu_flg;
		public int menu_str_num;
		public int menu_spr_start_no;
		public int sys_spc_col_flg;
		public int sys_2d_ofs_x;
		public int sys_2d_ofs_y;
		public int fill_tex_no;
		public int map_write_texture;
		public int old_color_r;
		public int old_color_g;
		public int old_color_b;
		public int old_color_a;
		public int now_col;
		public int now_alpha;
		public int draw_string_add_x;
		public int code_string_add_x_w;
		public int sys_flag_3gs;
		public int dl_file_per;
		public int dl_file_mode;
		public int chg_bgm;
		public int scr_bgm_stop;
		public int menu_one_select;
		public int _cur_sel_wait;
		public int _selNum;
		public int _cur_next;
		public int _cur;
		public int not_sel_cnt;
		public int key_off_stop_cnt;
		public int menu_timer;
		public int key_deg;
		public int efe_pri;
		public int eve_skip_adr;
		public int kyu_timer;
		public int btl_scr_ofs_x;
		public int btl_scr_ofs_x_sub;
		public int btl_scr_ofs_spd;
		public short cut_cen_idx;
		public short draw_counter;
		public short efe_req_idx_start;
		public sbyte alpha_mode;
		public sbyte back_shake;
		public sbyte pause_flg;
		public sbyte scr_bgm_set_flg;
		public sbyte system_key_wait;
		public bool gamIniFlg;
		public sbyte sprite_hanten_flg;
		public sbyte effect_data_num;
		public sbyte now_effect_draw_flg;
		public sbyte efe_chr_draw_flg;
		public sbyte wait_ofs;
		public sbyte draw_3d_flg;
		public sbyte effect_req_cnt;

		public int[] all_img = new int[256];
		public int[] analog_gage_x_w = new int[4];
		public int[] analog_gage_y_w = new int[4];
		/// <summary>
		/// All 13 font slots start at -1 rather than 0.
		/// </summary>
		public int[] sys_tex_font = new int[13] { -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1 };
		/// <summary>
		/// The five efe_buff_data_* arrays all have 200 entries, so one index range fits every one
		/// of them.
		/// </summary>
		public short[] efe_buff_data_x = new short[200];
		public short[] efe_buff_data_y = new short[200];
		public short[] efe_buff_data_z = new short[200];
		public short[] efe_buff_data_flg = new short[200];
		/// <summary>
		/// The array holds 11 null references; a KeyOfs must be created before any slot's ofsX or
		/// ofsY is read.
		/// </summary>
		public gameSystem.KeyOfs[] key_disp_ofs = new gameSystem.KeyOfs[11];
		public short[] one_draw_efe_idx = new short[35];
		public short[] efe_buff_data_efe_no = new short[200];
	}	//	gameSystem.SHARED_DATA

	private class KeyOfs
	{
		public short ofsX;
		public short ofsY;
		public KeyOfs()
		{
			ofsX = 0;
			ofsY = 0;
		}
	}	//	gameSystem.KeyOfs

	private class KeyPos
	{
		public short posX;
		public short posY;
		public short sizX;
		public short sizY;
		public short ofsX;
		public short ofsY;
		public short hitX;
		public short hitY;
		public short minX;
		public short minY;
		public short maxX;
		public short maxY;
		public short areaL;
		public short areaR;
		public short areaU;
		public short areaD;
		public short[] rendou;
		/// <summary>
		/// Each int argument is cast to short without a check, so a value outside -32768..32767
		/// wraps (40000 becomes -25536). rendou is stored as the caller's array reference, not as a
		/// copy.
		/// </summary>
		public KeyPos(int posX, int posY, int sizX, int sizY, int ofsX, int ofsY, int hitX, int hitY, int minX, int minY, int maxX, int maxY, int areaL, int areaR, int areaU, int areaD, short[] rendou)
		{
			this.posX = (short)posX;
			this.posY = (short)posY;
			this.sizX = (short)sizX;
			this.sizY = (short)sizY;
			this.ofsX = (short)ofsX;
			this.ofsY = (short)ofsY;
			this.hitX = (short)hitX;
			this.hitY = (short)hitY;
			this.minX = (short)minX;
			this.minY = (short)minY;
			this.maxX = (short)maxX;
			this.maxY = (short)maxY;
			this.areaL = (short)areaL;
			this.areaR = (short)areaR;
			this.areaU = (short)areaU;
			this.areaD = (short)areaD;
			this.rendou = rendou;
		}
	}	//	gameSystem.KeyPos

	private class FontStrReqPos
	{
		public	float x;
		public	float y;
		public	float r;
		public	float b;
		public	Color col;
		public	int flg;
		public	string str;
		public	int cx;
		public	int cy;
		public	int cw;
		public	int ch;
		public	int font_idx;
	}	//	gameSystem.FontStrReqPos

	public class KATAMUKI
	{
		public float	x;
		public float	y;
		public float	z;
		public int	init_wait;

		public	KATAMUKI()
		{
			x = y = z = 0;
			init_wait = 0;
		}
	}	//	gameSystem.KATAMUKI


	private class PTN_DRAW
	{
		public short cnt;
		/// <summary>
		/// The pattern table always has exactly two entries, filled from ptn1 and ptn2.
		/// </summary>
		public short[] ptn = new short[2];
		public PTN_DRAW( int _cnt, int ptn1, int ptn2 )
		{
			cnt = (short)_cnt;
			ptn[0] = (short)ptn1;
			ptn[1] = (short)ptn2;
		}
	}

	private class GCHR_PTN_CTRL
	{
		/// <summary>
		/// No constructor, so tbl and cut stay null and the short fields stay 0 until they are
		/// assigned.
		/// </summary>
		public PTN_DRAW[]	tbl;
		public short[]		cut;
		public short		num;
		public short		img;
		public short		ptn_idx;
		public short		ptn_cnt;
	}	//	GCHR_PTN_CTRL

	private class ItemTbxPicChangeTbl
	{
		public int	picCl;
		public int	picOp;
		public int	itemSt;			//	開始アイテム
		public int	itemEd;			//	終了アイテム
		public int	colIdx;			//	色指定
		/// <summary>
		/// The parameterless form leaves colIdx at 0. The other overloads set it to -1 unless a
		/// value is given, so the default colour index depends on which constructor built the
		/// entry.
		/// </summary>
		public	ItemTbxPicChangeTbl()
		{
		}
		public	ItemTbxPicChangeTbl( int picCl, int picOp, int itemSt )
		{
			this.picCl = picCl;
			this.picOp = picOp;
			this.itemSt = itemSt;
			itemEd = 0;
			colIdx = -1;
		}
		public	ItemTbxPicChangeTbl( int picCl, int picOp, int itemSt, int itemEd )
		{
			this.picCl = picCl;
			this.picOp = picOp;
			this.itemSt = itemSt;
			this.itemEd = itemEd;
			colIdx = -1;
		}
		public	ItemTbxPicChangeTbl( int picCl, int picOp, int itemSt, int itemEd, int colIdx )
		{
			this.picCl = picCl;
			this.picOp = picOp;
			this.itemSt = itemSt;
			this.itemEd = itemEd;
			this.colIdx = colIdx;
		}
	}	//	ItemTbxPicChangeTbl

	public class MessageGameWaitPara
	{
		public string	cmd;
		public int		idx;
		public int		dat;
		public MessageGameWaitPara( string cmd, int idx, int dat )
		{
			this.cmd = cmd;
			this.idx = idx;
			this.dat = dat;
		}
	}	//	MessageGameWaitPara

	private class Pos2Int
	{
		public int x;
		public int y;
		public Pos2Int()
		{
			x = 0;
			y = 0;
		}
		public Pos2Int( int x, int y )
		{
			this.x = x;
			this.y = y;
		}
	}	//	Pos2Int

	private class RectInt
	{
		public int x;
		public int y;
		public int width;
		public int height;
		public RectInt()
		{
			x = 0;
			y = 0;
			width = 0;
			height = 0;
		}
		public RectInt( int x, int y, int width, int height )
		{
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}
	}	//	RectInt

	/// <summary>
	/// alp is a percentage (Req divides it by 100 for the colour alpha), and rgb is a packed
	/// 0xRRGGBB value.
	/// </summary>
	private class ImgCtrl
	{
		public bool		act;
		public string	name;
		public Pos2Int	pos;
		public Pos2Int	sca;
		public int		alp;
		public int		rgb;
        public Color    color;
		public Pos2Int	posDst;
		public Pos2Int	scaDst;
		public int		alpDst;
		public int		rgbDst;
		public float	time;
		public string	easeType;
		public GameObject	gobj;
		public ImgCtrl()
		{
			act = false;
			name = string.Empty;
			pos = new Pos2Int( 0, 0 );
			sca = new Pos2Int( 0, 0 );
			alp = 100;
			rgb = -1;
			color = new Color( 1.0f, 1.0f, 1.0f, 1.0f );
			posDst = new Pos2Int( 0, 0 );
			scaDst = new Pos2Int( 0, 0 );
			alpDst = 100;
			rgbDst = -1;
			time = 0.0f;
			easeType = "easeOutExpo";
			gobj = null;
		}
		/// <summary>
		/// When time is 0 or less, the values apply at once. Otherwise only the *Dst fields and the
		/// tween receive them, and pos, sca, alp, rgb and color keep their old values until
		/// MoveCalc reads the tweened object back.
		/// </summary>
		public void Req( string name, gameSystem.Pos2Int pos, gameSystem.Pos2Int sca, int alp, int rgb, float time, string easeType )
		{
			// All four channels are assigned before col is used. Example: rgb 0xFF8000 with alp 50
			// gives r=1.0, g=128/255, b=0, a=0.5.
			Color col;
			col.r = (((rgb >> 16) & 0xff) / 255.0f);
			col.g = (((rgb >> 8) & 0xff) / 255.0f);
			col.b = (((rgb) & 0xff) / 255.0f);
			col.a = (alp / 100.0f);
			// A null scale falls back to 100 in both axes.
			if ( sca == null )
			{
				sca = new Pos2Int( 100, 100 );
			}
			act = true;
			this.name = name;
			if ( time <= 0.0f )
			{
				// pos and posDst (and sca and scaDst) now refer to the same Pos2Int instances, so
				// a later MoveCalc write to pos.x also shows up in posDst.x.
				this.pos = pos;
				this.sca = sca;
				this.alp = alp;
				this.rgb = rgb;
				this.color = col;
			}
			posDst = pos;
			scaDst = sca;
			alpDst = alp;
			rgbDst = rgb;
			this.time = time;
			this.easeType = easeType;
			if ( gobj != null )
			{
				// With a positive time, an existing object is tweened in position, scale and
				// colour. With no time it is set directly.
				if ( time > 0.0f )
				{
					iTween.MoveTo( gobj, iTween.Hash( "x", pos.x, "y", pos.y, "easetype", easeType, "time", time ) );
					iTween.ScaleTo( gobj, iTween.Hash( "x", sca.x, "y", sca.y, "easetype", easeType, "time", time ) );
					iTween.ColorTo( gobj, iTween.Hash( "color", col, "easetype", easeType, "time", time ) );
				}
				else
				{
					gobj.transform.position = new Vector3( pos.x, pos.y, 0.0f );
					gobj.transform.localScale = new Vector3( sca.x, sca.y, 0.0f );
					gobj.GetComponent<GUITexture>().color = col;
				}
			}
			else
			{
				// On the first request the object is created and placed at the target at once,
				// with no tween even when time is positive. The fields above still follow the time
				// rule.
				gobj = new GameObject();
				gobj.AddComponent<GUITexture>();
				gobj.transform.position = new Vector3( pos.x, pos.y, 0.0f );
				gobj.transform.localScale = new Vector3( sca.x, sca.y, 0.0f );
				gobj.GetComponent<GUITexture>().color = col;
			}
			// The object is renamed on every request, so its name follows the latest name
			// argument.
			gobj.name = "ImgCtrl_" + this.name;
		}
		/// <summary>
		/// Packs the colour as 0xAARRGGBB, truncating each channel. Example: (1, 0.5, 0, 0.5) gives
		/// 0x7FFF7F00.
		/// </summary>
		public int GetRGBA()
		{
			return (((int)(color.b * 255) & 0xff)      ) |
				   (((int)(color.g * 255) & 0xff) <<  8) |
				   (((int)(color.r * 255) & 0xff) << 16) |
				   (((int)(color.a * 255) & 0xff) << 24);
		}
		/// <summary>
		/// Forces the alpha byte to 0xFF, so the result is negative as an int. unchecked is needed
		/// because 0xff000000 does not fit in int. Req masks each channel with 0xff, so this form
		/// and a plain 0xRRGGBB give the same colour there.
		/// </summary>
		public int GetRGB()
		{
			return (((int)(color.b * 255) & 0xff)      ) |
				   (((int)(color.g * 255) & 0xff) <<  8) |
				   (((int)(color.r * 255) & 0xff) << 16) |
				   unchecked((int)0xff000000);
		}
		/// <summary>
		/// Truncates toward zero: an alpha of 0.5 gives 50.
		/// </summary>
		public int GetAlpha()
		{
			return ( (int)(color.a * 100 ) );
		}
		/// <summary>
		/// Does nothing until Req has created gobj. The float position and scale are truncated to
		/// ints, and the colour is read from the GUITexture that Req added.
		/// </summary>
		public void MoveCalc()
		{
			if ( gobj != null )
			{
				pos.x = (int)gobj.transform.position.x;
				pos.y = (int)gobj.transform.position.y;
				sca.x = (int)gobj.transform.localScale.x;
				sca.y = (int)gobj.transform.localScale.y;
				color = gobj.GetComponent<GUITexture>().color;
				alp = GetAlpha();
				rgb = GetRGB();
			}
		}
		public void Exit()
		{
			if ( gobj != null)
			{
				// gobj is cleared after Destroy, so the next Req builds a fresh object instead of
				// touching the destroyed one.
				Object.Destroy( gobj );
				gobj = null;
			}
		}
	}	//	ImgCtrl

	private partial class LayoutItem
	{
		/// <summary>
		/// type records which constructor built the item: 0 is empty, 1 is placement only, 2 is a
		/// texture pattern, 3 is text and 4 is a coloured rectangle.
		/// </summary>
		public int type;
		public int ptn;
		public string str;
		public int x;
		public int y;
		public int scax;
		public int scay;
		public int alp;
		public int rgb;
		public int fsize;
		public int col;
		public int dtype;
		public int cols;
		public int	key;

		public LayoutItem()
		{
			type = 0;
			ptn = 0;
			str = string.Empty;
			x = 0;
			y = 0;
			scax = 100;
			scay = 100;
			alp = 100;
			rgb = 100;
			fsize = 0;
			col = 0;
			dtype = 0;
			cols = 0;
			key = 0;
		}

		public LayoutItem( int x, int y, int scax, int scay, int alp, int rgb )
		{
			type = 1;
			ptn = 0;
			str = string.Empty;
			this.x = x;
			this.y = y;
			this.scax = scax; 
			this.scay = scay;
			this.alp = alp;
			this.rgb = rgb;
			fsize = 0;
			col = 0;
			dtype = 0;
			cols = 0;
			key = 0;
		}
		/// <summary>
		/// This constructor takes eight ints and the rectangle form takes seven, so the argument
		/// count alone selects texture versus rectangle.
		/// </summary>
		public LayoutItem( int ptn, int x, int y, int scax, int scay, int alp, int rgb, int key )
		{
			type = 2;	//	テクスチャー
			this.ptn = ptn;
			str = string.Empty;
			this.x = x;
			this.y = y;
			this.scax = scax; 
			this.scay = scay;
			this.alp = alp;
			this.rgb = rgb;
			fsize = 0;
			col = 0;
			dtype = 0;
			cols = 0;
			this.key = key;
			// A negative pattern turns the item into type 4 with pattern KEY_DIR_2, col 2 and cols
			// 3. scax and scay keep the passed scale values.
			if ( ptn < 0 )
			{
				type = 4;	//	透過カラー付き矩形描画
				this.ptn = KEY_DIR_2;
				col = 2;
				cols = 3;
			}
		}
		public LayoutItem( string str, int x, int y, int fsize, int col, int cols, int dtype )
		{
			type = 3;	//	テキスト
			ptn = 0;
			this.str = str;
			this.x = x;
			this.y = y;
			scax = 100; 
			scay = 100;
			alp = 100;
			rgb = 100;
			this.fsize = fsize;
			this.col = col;
			this.dtype = dtype;
			this.cols = cols;
			key = 0;
		}
		/// <summary>
		/// Here scax and scay carry width and height in place of percentage scale, and alp is fixed
		/// at 100.
		/// </summary>
		public LayoutItem( int w_ptn, int x, int y, int w, int h, int rgb, int key )
		{
			type = 4;	//	透過カラー付き矩形描画
			ptn = w_ptn;
			str = string.Empty;
			this.x = x;
			this.y = y;
			scax = w; 
			scay = h;
			alp = 100;
			this.rgb = rgb;
			fsize = 0;
			col = 0;
			dtype = 0;
			cols = 0;
			this.key = key;
		}
	}	//	LayoutItem

	public class VersionData
	{
		public string label;
		public int value_cnt;
		public int[] value = new int[16];
		public VersionData()
		{
			// clear resets only label and value_cnt. The 16 entries in value keep whatever they
			// held.
			this.clear();
		}
		public void clear()
		{
			label = string.Empty;
			value_cnt = 0;
		}
	}	//	VersionData

	//	まとめて引き数で渡したい変数
	public class GameWork
	{
		public long analog_key_dir_flg;
		public long analog_key_dir_flg_old;
		public int analog_key_dir_idx;
		public int analog_key_dir_idx_old;
		public int key_deg;
		public int key_dis;
		public int analog_gage_x;
		public int analog_gage_y;
		public int analog_gage_x_w;
		public int analog_gage_y_w;
		public string msg;
		public long key_buff;
		public long key;
		public long key_trg;
		public int gameMode;
		public long up_key;

		/// <summary>
		/// Only the analog fields are zeroed explicitly. key_deg, key_dis, the key fields, gameMode
		/// and up_key also start at 0, and msg starts null, by default.
		/// </summary>
		public GameWork()
		{
			analog_key_dir_flg = 0;
			analog_key_dir_flg_old = 0;
			analog_key_dir_idx = 0;
			analog_key_dir_idx_old = 0;
			analog_gage_x = 0;
			analog_gage_y = 0;
			analog_gage_x_w = 0;
			analog_gage_y_w = 0;
		}
	}	//	GameWork
	
	/// <summary>
	/// No constructor, so ani_name starts null and the numeric fields start at 0.
	/// </summary>
	public class ObjAniReq
	{
		public int	obj_idx;
		public int	mode;
		public int	wait;
		public float	fade_time;
		public string	ani_name;

	}	//	ObjAniReq
}

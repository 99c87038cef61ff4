/*
 * Draws the one or two scrolled map views with their characters, edge masks and mini map. It also
 * loads and moves images into indexed slots and draws sprite patterns with rotation, flip, scale
 * and alpha. Integers are rendered as digit sprites or text, and multi-word counters are packed
 * into short and sbyte arrays. Each view keeps its scroll state in per-index v2_ arrays on
 * GameLib; v2_scr_push copies one view into the shared scr_ and mini_scr_ fields, and v2_scr_pop
 * writes them back, so every push needs a pop with the same index. scr_hensu[451] holds the
 * highest view index and scr_hensu[452+i] the character each view follows.
 */
using System.IO.IsolatedStorage;


/// <summary>
/// ゲームシステム
/// </summary>
public partial class gameSystem
{

    /// <summary>
    /// Per-slot load type, kept parallel to img_type_tbl; image_copy moves it along with the image
    /// and clears the source slot to 0.
    /// </summary>
    sbyte[] img_load_type = new sbyte[chrInfo.IMG_ALL_MAX];

    /// <summary>
    /// One row per img_no: column 0 is the digit scale in percent passed to draw_ptn_sub, column 1
    /// the horizontal pitch in pixels between digits, so with 24 a five-digit number spans 120
    /// pixels.
    /// </summary>
    int[,] num_size_tbl = { { 100, 24 }, { 100, 24 } };
    /// <summary>
    /// Tint values passed as rgb to draw_ptn_sub_rgb, indexed by the col argument of the digit
    /// drawers; col 0 takes the untinted path, so entry 0 is not read in this file.
    /// </summary>
    int[] ptn_col_tbl = new int[11]{ 
        0xffffff, 
        0x00ffff,
		0xff7fff,
		0x3fffff,
		0xffff00,
		0xffffd2,
		0xffff96,
		0x00ff00,
		0xff0000,
		0x808080,
		0xffff00 };

    /// <summary>
    /// Full-width digit glyphs indexed by digit value, used by the text number routines in mode 1
    /// when japan is set; e_num_str_large holds the single-byte set used otherwise.
    /// </summary>
    string[] num_str_large = new string[10] { "０", "１", "２", "３", "４", "５", "６", "７", "８", "９" };
    string[] e_num_str_large = new string[10] { "0", "1", "2", "3", "4", "5", "6", "7", "8", "9" };

	/// <summary>
	/// Draws every view from the highest index down to 0, then the mini map, then a divider when a
	/// second view exists. Each pass pushes the view's state, then draws map layer 0, the
	/// characters, map layer 1 and fukidasi_draw output in that order, so the second map layer
	/// covers the characters. Finally it pops the state back.
	/// </summary>
	private void v2_ctrl_draw(GameLib app)
	{
		int cnt;

		cnt = app.scr_hensu[451];
		for(;cnt >= 0;cnt--)
		{
			app.v2_scr_idx = cnt;
			app.v2_scr_chr = app.scr_hensu[452+cnt];
			gctrl_v2_scr_push(app,cnt);
			// When a stop area narrower than the screen is active, the view width is cut to
			// map_stop_err_sizex cells for this pass; the saved width is restored before the pop,
			// so the narrowed values are not stored into the view.
			int map_put_size_x_tmp = app.map_put_size_x;
			if(app.map_stop_err_flg != 0)
			{
				app.map_put_size_x = app.map_stop_err_sizex;
				app.scr_put_size_x = app.map_stop_err_sizex;
				app.scr_put_dot_size_x = (app.map_stop_err_sizex * app.map_cel_size);
			}
			int scr_x_tmp = app.scr_x;
			// With map_rewrite_flg set, scr_tobi_flg 0 calls gctrl_scroll_map with the followed
			// character's position, while 2 skips that call for this pass and is reset to 0.
			if(app.map_rewrite_flg != 0)
			{
				if(app.scr_tobi_flg == 0)
				{
					gctrl_scroll_map(app,app.gchr_x[app.v2_scr_chr],app.gchr_y[app.v2_scr_chr],0,0,screen_width,screen_height,0);
				}else if(app.scr_tobi_flg == 2)
				{
					app.scr_tobi_flg = 0;
				}
			}
			gctrl_scr_map_write(app,app.v2_scr_ofs_x[cnt],app.v2_scr_ofs_y[cnt],0);
			char_disp(app);
			gctrl_scr_map_write(app,app.v2_scr_ofs_x[cnt],app.v2_scr_ofs_y[cnt],1);
			fukidasi_draw(app);
			// While scrolling is stopped and scr_hensu[460] is positive, the area past the map's
			// right or left edge is filled with color 0. Right-edge example: scr_ofs_x 0, scr_x
			// 1230, map_cel_size 60, write offsets 0 and dot width 900 give tmp_x = 0 - 30 + 900 =
			// 870, so the strip from 870 to 960 is filled.
			if(app.scr_hensu[460] > 0 && app.scr_stop_cnt > 0)
			{
				__setColor(app,0);
				int tmp_x;
				int tmp_y;
				if(app.scr_x + app.scr_put_dot_size_x >= app.scr_max_x)
				{
					tmp_x = app.scr_ofs_x - app.scr_x % app.map_cel_size + app.map_write_ofx + app.map_stop_err_ofx + app.scr_put_dot_size_x;
					tmp_y = app.scr_ofs_y - app.scr_y % app.map_cel_size + app.map_write_ofy;
					_fillRect(tmp_x,tmp_y,(960 - tmp_x),640);
				}
				if(app.scr_x <= app.scr_min_x)
				{
					tmp_x = app.scr_ofs_x - app.scr_x % app.map_cel_size + app.map_write_ofx + app.map_stop_err_ofx;
					tmp_y = app.scr_ofs_y - app.scr_y % app.map_cel_size + app.map_write_ofy;
					// The left fill is skipped when the map already starts at or left of x 0,
					// where the width would be zero or negative.
					if(tmp_x > 0)
					{
						_fillRect(0,tmp_y,tmp_x,640);
					}
				}
			}
			if(app.map_stop_err_flg == 1)
			{
				__setColor(app,0);
			}else if(app.map_stop_err_flg == 2)
			{
				__setColor(app,0);
			}
			if(app.map_stop_err_flg != 0)
			{
				app.map_put_size_x = (short)map_put_size_x_tmp;
				app.scr_put_size_x = map_put_size_x_tmp;
				app.scr_put_dot_size_x = map_put_size_x_tmp * app.map_cel_size;
			}
			gctrl_v2_scr_pop(app,cnt);
		}

		// The mini map is skipped when scr_flg[KEY_DIR_MAX] is set and gamPha equals
		// KEY_DIR_SC_DN. Otherwise it is drawn when the screen is unlocked with no message wait,
		// or when scr_hensu[254] holds one of the four listed values.
		if(app.scr_flg[KEY_DIR_MAX] == 0 || app.gamPha != KEY_DIR_SC_DN)
		{
			if(!Scr_lock_chk(app) && app.scr_msg_wait == 0 || (app.scr_hensu[254] == KEY_DIR_25 || app.scr_hensu[254] == KEY_DIR_26 || app.scr_hensu[254] == KEY_DIR_12 || app.scr_hensu[254] == KEY_DIR_13))
			{
				// With two views, the mini map is drawn once, inside the view that follows plyIdx,
				// so it uses that view's mini_scr_ fields.
				if(app.scr_hensu[451] > 0)
				{
					cnt = app.scr_hensu[451];
					for(;cnt >= 0;cnt--)
					{
						app.v2_scr_idx = cnt;
						app.v2_scr_chr = app.scr_hensu[452+cnt];
						v2_scr_push(app,cnt);
						if(app.v2_scr_chr == app.plyIdx)
						{
							mini_map_draw(app);
						}
						v2_scr_pop(app,cnt);
					}
				}else
				{
					mini_map_draw(app);
				}
			}
		}
		// A 2-pixel-wide vertical bar straddling view 1's left offset separates the two views over
		// view 1's full height.
		if(app.scr_hensu[451] != 0)
		{
			__setColor(app,0x00ffffff);
			_fillRect(app.v2_scr_ofs_x[1]-1,app.v2_scr_ofs_y[1],2,app.v2_scr_put_dot_size_y[1]);
		}
	}
	
	/// <summary>
	/// Keeps only bit 0, so scr_hensu[451] is 0 for one view or 1 for two; a count of 2 stores 0
	/// and 3 stores 1.
	/// </summary>
	private void v2_scr_cnt_set(GameLib app,int cnt)
	{
		app.scr_hensu[451] = (short)(cnt & 1);
	}
	
	/// <summary>
	/// Loads view idx into the shared scroll fields that the map and mini map drawers read; pair it
	/// with v2_scr_pop on the same idx, or scroll changes made while drawing are lost.
	/// </summary>
	private void v2_scr_push(GameLib app,int idx)
	{
		app.scr_x = app.v2_scr_x[idx];
		app.scr_y = app.v2_scr_y[idx];
		app.scr_min_x = app.v2_scr_min_x[idx];
		app.scr_min_y = app.v2_scr_min_y[idx];
		app.scr_max_x = app.v2_scr_max_x[idx];
		app.scr_max_y = app.v2_scr_max_y[idx];
		app.scr_put_size_x = app.v2_scr_put_size_x[idx];
		app.scr_put_size_y = app.v2_scr_put_size_y[idx];
		app.scr_put_dot_size_x = app.v2_scr_put_dot_size_x[idx];
		app.scr_put_dot_size_y = app.v2_scr_put_dot_size_y[idx];
		app.scr_ofs_x = app.v2_scr_ofs_x[idx];
		app.scr_ofs_y = app.v2_scr_ofs_y[idx];
		app.mini_scr_x = app.v2_mini_scr_x[idx];
		app.mini_scr_y = app.v2_mini_scr_y[idx];
		app.mini_scr_put_size_x = app.v2_mini_scr_put_size_x[idx];
		app.mini_scr_put_size_y = app.v2_mini_scr_put_size_y[idx];
		app.mini_scr_put_dot_size_x = app.v2_mini_scr_put_dot_size_x[idx];
		app.mini_scr_put_dot_size_y = app.v2_mini_scr_put_dot_size_y[idx];
	}
	
	
	/// <summary>
	/// Writes the shared scroll fields back into view idx, so scroll movement made during this
	/// view's pass is kept for later pushes.
	/// </summary>
	private void v2_scr_pop(GameLib app,int idx)
	{
		app.v2_scr_x[idx] = app.scr_x;
		app.v2_scr_y[idx] = app.scr_y;
		app.v2_scr_min_x[idx] = app.scr_min_x;
		app.v2_scr_min_y[idx] = app.scr_min_y;
		app.v2_scr_max_x[idx] = app.scr_max_x;
		app.v2_scr_max_y[idx] = app.scr_max_y;
		app.v2_scr_put_size_x[idx] = app.scr_put_size_x;
		app.v2_scr_put_size_y[idx] = app.scr_put_size_y;
		app.v2_scr_put_dot_size_x[idx] = app.scr_put_dot_size_x;
		app.v2_scr_put_dot_size_y[idx] = app.scr_put_dot_size_y;
		app.v2_scr_ofs_x[idx] = app.scr_ofs_x;
		app.v2_scr_ofs_y[idx] = app.scr_ofs_y;
		app.v2_mini_scr_x[idx] = app.mini_scr_x;
		app.v2_mini_scr_y[idx] = app.mini_scr_y;
		app.v2_mini_scr_put_size_x[idx] = app.mini_scr_put_size_x;
		app.v2_mini_scr_put_size_y[idx] = app.mini_scr_put_size_y;
		app.v2_mini_scr_put_dot_size_x[idx] = app.mini_scr_put_dot_size_x;
		app.v2_mini_scr_put_dot_size_y[idx] = app.mini_scr_put_dot_size_y;
	}
	
	/// <summary>
	/// Records the scroll bounds of view idx; all four bounds 0 mean no limit. When the bound width
	/// is narrower than the view width in dots, flag 2 (or 1 if min_x is not 0) turns on the
	/// narrowed drawing in v2_ctrl_draw. The flag, size and offset are single fields on app, so
	/// they hold what the last call set, whatever idx it named.
	/// </summary>
	private void v2_scr_stop_set(GameLib app,int idx,int min_x,int min_y,int max_x,int max_y)
	{
		app.map_stop_err_flg = 0;
		app.map_stop_err_ofx = 0;
		if(min_x != 0 || max_x != 0 || min_y != 0 || max_y != 0)
		{
			if((max_x - min_x) < (app.map_put_size_x * app.map_cel_size))
			{
				app.map_stop_err_flg = 2;
				// This is the ceiling of the bounds width / 60: 600 gives 10 and 601 gives 11.
				app.map_stop_err_sizex = (short)(((max_x - min_x) + 59) / 60);
				// Half the unused width: a view of 16 cells of 60 dots is 960 wide, and bounds 0
				// to 600 leave 360, so the offset is 180 and map_stop_err_sizex is 10.
				app.map_stop_err_ofx = (short)(((app.map_put_size_x * app.map_cel_size) - (max_x - min_x)) / 2);
				if(min_x != 0)
				{
					app.map_stop_err_flg = 1;
				}
			}
		}
		app.v2_scr_min_x[idx] = min_x;
		app.v2_scr_min_y[idx] = min_y;
		app.v2_scr_max_x[idx] = max_x;
		app.v2_scr_max_y[idx] = max_y;
	}
	
	/// <summary>
	/// Binds view idx to character chr and starts its scroll and mini map scroll at that
	/// character's position; put_x and put_y are in cells and are turned into dot sizes by
	/// map_cel_size, e.g. 15 cells of 60 dots give 900.
	/// </summary>
	private void v2_scr_data_set(GameLib app,int idx,int chr,int ofs_x,int ofs_y,int put_x,int put_y)
	{
		app.scr_hensu[452+idx] = (short)chr;
		app.v2_scr_x[idx] = app.gchr_x[chr];
		app.v2_scr_y[idx] = app.gchr_y[chr];
		app.v2_scr_put_size_x[idx] = put_x;
		app.v2_scr_put_size_y[idx] = put_y;
		app.v2_scr_put_dot_size_x[idx] = put_x * app.map_cel_size;
		app.v2_scr_put_dot_size_y[idx] = put_y * app.map_cel_size;
		app.v2_scr_ofs_x[idx] = ofs_x;
		app.v2_scr_ofs_y[idx] = ofs_y;
		app.v2_mini_scr_x[idx] = app.v2_scr_x[idx];
		app.v2_mini_scr_y[idx] = app.v2_scr_y[idx];
		app.v2_mini_scr_put_size_x[idx] = app.mini_map_put_size_x;
		app.v2_mini_scr_put_size_y[idx] = app.mini_map_put_size_y;
		app.v2_mini_scr_put_dot_size_x[idx] = (app.mini_map_put_size_x * app.map_cel_size);
		app.v2_mini_scr_put_dot_size_y[idx] = (app.mini_map_put_size_y * app.map_cel_size);
	}
	
	/// <summary>
	/// Returns the first view whose rectangle, widened by one cell to the left and top, overlaps
	/// the character's box, else -1. With cell 60 and a view at x 600 with width 900, a character
	/// at x 560 with width 32 passes because 592 &gt; 540 and 560 &lt; 1500.
	/// </summary>
	private int v2_chr_view_idx_area_get(GameLib app,int chr)
	{
		int cnt;
		int x = app.gchr_x[chr];
		int y = app.gchr_y[chr];
		int sx = app.gchr_atr_size_x[chr];
		int sy = app.gchr_atr_size_y[chr];
		for(cnt = 0;cnt <= app.scr_hensu[451];cnt++)
		{
			if(x + sx > app.v2_scr_x[cnt] - app.map_cel_size && x < app.v2_scr_x[cnt] + app.v2_scr_put_dot_size_x[cnt] && y + sy > app.v2_scr_y[cnt] - app.map_cel_size && y < app.v2_scr_y[cnt] + app.v2_scr_put_dot_size_y[cnt])
			{
				return cnt;
			}
		}
		return -1;
	}
	
	private void char_view_change(GameLib app,int num)
	{
		gctrl_char_view_change(app,num);
	}
	
	/// <summary>
	/// Returns the view that follows chr: 0 for scr_hensu[452], 1 for scr_hensu[453] only when two
	/// views exist, else -1. Unlike v2_chr_view_idx_area_get, it ignores position.
	/// </summary>
	private int v2_chr_view_chk(GameLib app, int chr)
	{
		if(app.scr_hensu[452] == chr)
		{
			return 0;
		}else if(app.scr_hensu[451] == 1 && app.scr_hensu[453] == chr)
		{
			return 1;
		}
		return -1;
	}
	
	private void image_ptn_set(GameLib app,int name,int imgIdx,short[] ptnTbl,int ptnIdx,int num,int pal)
	{
		java_image_ptn_set_sub(app,name,imgIdx,ptnTbl,ptnIdx,num,pal,-1,0);
	}
	
	private void image_ptn_set_name(GameLib app, string name, int imgIdx, short[] ptnTbl, int ptnIdx, int num, int pal)
	{
		// The number is zero-padded to at least three digits: name face with num 7 gives face_007,
		// while 1234 stays face_1234. cut_cen_data_flg is forwarded as 1 or 0 in the last
		// argument.
		string fname = string.Format("{0}_{1:D3}",name,num);
        if (app.cut_cen_data_flg)
        {
            java_image_ptn_set_file(app, fname, imgIdx, ptnTbl, ptnIdx, pal, 1);
        }else{
            java_image_ptn_set_file(app, fname, imgIdx, ptnTbl, ptnIdx, pal, 0);
        }
		// Type 1 is what draw_ptn_sub and draw_ptn_sub_rgb require before they draw any pattern
		// from this slot.
		app.img_type_tbl[imgIdx] = 1;
	}
	
	private void image_ptn_set_name_png(GameLib app, string name, int imgIdx, short[] ptnTbl, int ptnIdx, int num, int pal)
	{
		string fname = string.Format("{0}_{1:D3}",name,num);
        if (app.cut_cen_data_flg)
        {
			java_image_ptn_set_file_png(app,fname,imgIdx,ptnTbl,ptnIdx,pal,1);
		}else{
			java_image_ptn_set_file_png(app,fname,imgIdx,ptnTbl,ptnIdx,pal,0);
		}
		app.img_type_tbl[imgIdx] = 1;
	}
	
	private int image_set(GameLib app,sbyte[] buf,int imgIdx,int size)
	{
		// A result of -1 is treated as failure and leaves the slot's type unchanged; any other
		// result is returned as is.
		int ret = java_image_set(buf,imgIdx,size);
		if(ret != -1)
		{
			app.img_type_tbl[imgIdx] = 1;
		}
		return ret;
	}
	
	private int image_set_png(GameLib app,string name,int imgIdx)
	{
		// Loads a whole PNG with no pattern table. Success is judged by the slot's handle in
		// shared_data.all_img, which is also returned and is -1 when the slot is still empty.
		java_image_ptn_set_file_png(app,name,imgIdx,null,0,0,1);
		if(shared_data.all_img[imgIdx] != -1)
		{
			app.img_type_tbl[imgIdx] = 1;
		}
		return shared_data.all_img[imgIdx];
	}
	
	private void image_delete(GameLib app,int imgIdx)
	{
		Iimage_free(imgIdx);
		// Resetting the type to 0 makes later draw_ptn_sub calls on this slot draw nothing.
		app.img_type_tbl[imgIdx] = 0;
	}
	
	/// <summary>
	/// Moves the image in slot imgIdx2 into slot imgIdx: the texture goes to tex_tbl[imgIdx] and
	/// imgIdx becomes its own handle. The source handle becomes -1 and its texture entry null. When
	/// the source handle is -1, both slots are left untouched.
	/// </summary>
	private void image_copy(GameLib app,int imgIdx,int imgIdx2)
	{
		if(shared_data.all_img[imgIdx2] != -1)
		{
			app.img_type_tbl[imgIdx] = app.img_type_tbl[imgIdx2];
			img_load_type[imgIdx] = img_load_type[imgIdx2];
			tex_tbl[imgIdx] = tex_tbl[shared_data.all_img[imgIdx2]];
			shared_data.all_img[imgIdx] = imgIdx;
			tex_tbl[shared_data.all_img[imgIdx2]] = null;
			shared_data.all_img[imgIdx2] = -1;
			img_load_type[imgIdx2] = 0;
		}
	}
	
	private int get_image_size(GameLib app,int imgIdx,int get_size_flg)
	{
		int ret = 0;
		// get_size_flg 0 returns the width and any other value the height, read through the slot's
		// handle.
		if(get_size_flg == 0)
		{
			ret = Iget_image_width(shared_data.all_img[imgIdx]);
		}else
		{
			ret = Iget_image_height(shared_data.all_img[imgIdx]);
		}
		return ret;
	}
	
	private void draw_ptn(GameLib app,int ptn,int x,int y)
	{
		draw_ptn_sub(app,ptn,x,y,100,100,0);
	}
	
	/// <summary>
	/// Draws pattern ptn from image slot all_idx[ptn] only when that slot has type 1; any other
	/// type draws nothing. all_ptn holds four values per pattern starting at ptn*4, passed in order
	/// to SprReqSub.
	/// </summary>
	private void draw_ptn_sub(GameLib app,int ptn,int x,int y,int scalex,int scaley,int alpha_flg)
	{
		int ptn_ofs;
		int rot;
		int alpha = 0;
		int req_alpha = 100;
		if(app.img_type_tbl[app.all_idx[ptn]] == 1)
		{
			ptn_ofs = ptn * 4;
			rot = 0;
			// trans_mode 1, 2 and 3 rotate by 90, 180 and 270 degrees, 4 only flips, 5, 6 and 7
			// flip and rotate by 90, 180 and 270, and any other value draws the pattern unchanged.
			switch(app.trans_mode)
			{
				case 5:
					shared_data.sprite_hanten_flg = 1;
					rot = 90;
					break;
				case 1:
					rot = 90;
					break;
				case 6:
					shared_data.sprite_hanten_flg = 1;
					rot = 180;
					break;
				case 2:
					rot = 180;
					break;
				case 7:
					shared_data.sprite_hanten_flg = 1;
					rot = 270;
					break;
				case 3:
					rot = 270;
					break;
				case 4:
					shared_data.sprite_hanten_flg = 1;
					break;
			}
			// alpha_flg 2 sets alpha to 4096, 1 sets the requested alpha to KEY_DIR_ANA_ALL, 5
			// uses app.draw_req_alpha, and any other value keeps 100.
			if(alpha_flg == 2)
			{
				alpha = 4096;
			}else if(alpha_flg == 1)
			{
				req_alpha = KEY_DIR_ANA_ALL;
			}else if(alpha_flg == 5)
			{
				req_alpha = app.draw_req_alpha;
			}
			SprReqSub(shared_data.all_img[app.all_idx[ptn]],x,y,app.all_ptn[ptn_ofs],app.all_ptn[ptn_ofs+1],app.all_ptn[ptn_ofs+2],app.all_ptn[ptn_ofs+3],0,0,scalex,scaley,rot,-1,alpha,req_alpha,100);
			// sprite_hanten_flg is shared sprite state, so it is cleared right after the request;
			// otherwise the flip would stay set for the next sprite drawn.
			shared_data.sprite_hanten_flg = 0;
		}else if(app.img_type_tbl[app.all_idx[ptn]] == 2)
		{
		}
	}
	
	/// <summary>
	/// Same selection and transform rules as draw_ptn_sub, but it tints with rgb and passes scale
	/// as a factor: scalex 150 becomes 1.5f.
	/// </summary>
	private void draw_ptn_sub_rgb(GameLib app,int ptn,int x,int y,int scalex,int scaley,int alpha_flg,int rgb)
	{
		int ptn_ofs;
		int rot;
		int alpha = 0;
		int req_alpha = 100;
		if(app.img_type_tbl[app.all_idx[ptn]] == 1)
		{
			ptn_ofs = ptn * 4;
			rot = 0;
			switch(app.trans_mode)
			{
				case 5:
					shared_data.sprite_hanten_flg = 1;
					rot = 90;
					break;
				case 1:
					rot = 90;
					break;
				case 6:
					shared_data.sprite_hanten_flg = 1;
					rot = 180;
					break;
				case 2:
					rot = 180;
					break;
				case 7:
					shared_data.sprite_hanten_flg = 1;
					rot = 270;
					break;
				case 3:
					rot = 270;
					break;
				case 4:
					shared_data.sprite_hanten_flg = 1;
					break;
			}
			if(alpha_flg == 2)
			{
				alpha = 4096;
			}else if(alpha_flg == 1)
			{
				req_alpha = KEY_DIR_ANA_ALL;
			}else if(alpha_flg == 5)
			{
				req_alpha = app.draw_req_alpha;
			}
			SprReqSubRGB(shared_data.all_img[app.all_idx[ptn]],x,y,app.all_ptn[ptn_ofs],app.all_ptn[ptn_ofs+1],app.all_ptn[ptn_ofs+2],app.all_ptn[ptn_ofs+3],0,0,scalex / 100.0f,scaley / 100.0f,rot,-1,alpha,req_alpha,rgb);
			shared_data.sprite_hanten_flg = 0;
		}else if(app.img_type_tbl[app.all_idx[ptn]] == 2)
		{
		}
	}
	
	private void draw_ptn_center(GameLib app,int ptn,int x,int y,int scalex,int scaley,int alpha,int rgb_alpha)
	{
		int ptn_ofs = ptn * 4;
		// Centres the pattern horizontally on x: with a width of 80 in the low 16 bits of
		// all_ptn[ptn*4+2] and scalex 150, the drawn width is 120, so x moves left by 60; y is not
		// adjusted.
		x -= ((app.all_ptn[ptn_ofs + 2] & 0xffff) * scalex / 100) / 2;
		draw_ptn_sub2(app,ptn,x,y,scalex,scaley,0,alpha,rgb_alpha,0,0,0,0,0,0);
	}
	
	private void draw_kazu(GameLib app,long data,int zketa,int psX,int psY)
	{
		draw_kazu_img(app,data,zketa,psX,psY,0,0);
	}
	
	/// <summary>
	/// Draws data as digit patterns from right to left: psX is where the lowest digit goes, and
	/// each further digit, then the sign, is placed one pitch to the left. Digit d uses pattern
	/// num_size_tbl2[img_no,2] + d.
	/// </summary>
	private void draw_kazu_img_sub(GameLib app,long data,int zketa,int psX,int psY,int scalex,int scaley,int col,int img_no,int w_size,int fugou_draw,int cen_flg = 0)
	{
		int kazu;
		int alpha=0;
		int fugou = 0;
		int ptn_idx;
		int miwaku = 0;
		// Any draw_req_alpha other than 100 selects alpha_flg 5, so untinted digits use that
		// alpha.
		if(app.draw_req_alpha != 100)
		{
			alpha = 5;
		}
		if(!japan)
		{
			psY--;
		}
		ptn_idx = (int)num_size_tbl2[img_no,2];
		// A negative w_size tightens the table pitch instead of giving a fixed one: -4 with a
		// table pitch of 24 places digits 20 pixels apart.
		if(w_size < 0)
		{
			miwaku = w_size * -1;
			w_size = 0;
		}
		// Centring moves psX by half a pitch per extra digit, less half a pitch. With pitch 24 and
		// three digits, psX moves 12 to the right, so the digits go at psX+12, psX-12 and psX-36.
		if(cen_flg != 0)
		{
			if(w_size == 0)
			{
				psX -= (int)(num_size_tbl[img_no,1] / 2);
				psX += (kazu_keta_get(app,data) - 1) * ((int)(num_size_tbl[img_no,1] / 2));
			}else
			{
				psX -= (int)(w_size / 2);
				psX += (kazu_keta_get(app,data) - 1) * ((int)(w_size / 2));
			}
		}
		if(data < 0)
		{
			fugou = 1;
			data *= -1;
		}
		// zketa is a minimum digit count with zero padding: 7 with zketa 3 draws 0, 0, 7; 123 with
		// zketa 1 still draws all three digits; and 0 with zketa 0 draws a single 0 because the
		// body runs before the test.
		do
		{
			kazu = (int)(data % 10);
			data /= 10;
			if(w_size == 0)
			{
				if(col == 0)
				{
					draw_ptn_sub(app,ptn_idx + kazu,psX,psY,(int)num_size_tbl[img_no,0],(int)num_size_tbl[img_no,0],alpha);
				}else
				{
					// Tinted digits take their scale from num_size_tbl2 instead of num_size_tbl
					// and pass alpha_flg 0 instead of the alpha chosen above.
					draw_ptn_sub_rgb(app,ptn_idx + kazu,psX,psY,(int)num_size_tbl2[img_no,0],(int)num_size_tbl2[img_no,0],0,ptn_col_tbl[col]);
				}
				psX -= (int)(num_size_tbl[img_no,1] - miwaku);
			}else
			{
				if(col == 0)
				{
					draw_ptn_sub(app,ptn_idx + kazu,psX,psY,scalex,scaley,0);
				}else
				{
					draw_ptn_sub_rgb(app,ptn_idx + kazu,psX,psY,scalex,scaley,0,ptn_col_tbl[col]);
				}
				psX -= w_size - miwaku;
			}
			if(zketa != 0)
			{
				zketa--;
			}
		}while(data != 0 || zketa != 0);
		
		// With fugou_draw set, num_size_tbl2 columns 4 and 3 give the pattern drawn left of the
		// digits for negative values and for all other values.
		if(fugou_draw != 0)
		{
			if(fugou != 0)
			{
				draw_ptn_sub(app,(int)num_size_tbl2[img_no,4],psX,psY,(int)num_size_tbl[img_no,0],(int)num_size_tbl[img_no,0],alpha);
			}else
			{
				draw_ptn_sub(app,(int)num_size_tbl2[img_no,3],psX,psY,(int)num_size_tbl[img_no,0],(int)num_size_tbl[img_no,0],alpha);
			}
		}
	}
	
	// 数値描画
	private void draw_kazu_img(GameLib app,long data,int zketa,int psX,int psY,int col,int img_no,int cen_flg = 0)
	{
		draw_kazu_img_sub(app,data,zketa,psX,psY,100,100,col,img_no,0,0,cen_flg);
	}

	private void draw_kazu_img_fugou(GameLib app,long data,int zketa,int psX,int psY,int col,int img_no)
	{
		// Same as draw_kazu_img, but it also draws the column 3 sign pattern for zero and positive
		// values.
		draw_kazu_img_sub(app,data,zketa,psX,psY,100,100,col,img_no,0,1);
	}

	private void draw_kazu_str(GameLib app,int data,int zketa,int psX,int psY)
	{
		int kazu;
		int fugou;
		int fugouw;
		fugou = 0;
		if(data < 0)
		{
			fugou = 1;
			data *= -1;
		}
		// The pitch is fixed at the width of the string 1, and a minus is drawn one pitch left of
		// the highest digit; zketa pads with zeros as in draw_kazu_img_sub.
		fugouw = get_str_width("1");
		do
		{
			kazu = data % 10;
			data /= 10;
			_drawString(string.Empty + kazu,psX,psY);
			psX -= fugouw;
			if(zketa != 0)
			{
				zketa--;
			}
		}while(data != 0 || zketa != 0);
		if(fugou != 0)
		{
			_drawString("-",psX,psY);
		}
	}

	/// <summary>
	/// Returns the width of the digits alone, using the same pitch rules as draw_kazu_str_sub: a
	/// fixed ofs when it is 0 or more, the width of 1 in mode 0, otherwise each glyph's own width.
	/// 42 in mode 0 with a width of 10 for 1 gives 20; the sign is not counted.
	/// </summary>
	private int kazu_str_width_get(long data,int zketa,int mode,int ofs)
	{
		int kazu;
		int x = 0;
		int fw = get_str_width("1");
		do
		{
			kazu = (int)(data % 10);
			data /= 10;
			if(ofs >= 0)
			{
				x += ofs;
			}else if(mode == 0)
			{
				x += fw;
			}else if(japan)
			{
				x += get_str_width(num_str_large[kazu]);
			}else
			{
				x += get_str_width(e_num_str_large[kazu]);
			}
			if(zketa != 0)
			{
				zketa--;
			}
		}while(data != 0 || zketa != 0);
		return x;
	}

	private int draw_kazu_str_sub(GameLib app,long data,int zketa,int psX,int psY,int mode,int type,int ofs)
	{
		// Draws digits right to left and returns the x of the leftmost item drawn, which is the
		// sign when there is one. Bit 0 of type requests centring and is removed before type
		// reaches drawString_sub. mode also picks the sign string: 0 the single-byte hyphen, 1 the
		// full-width one.
		string[] fsgstr = {"-","－"};
		int kazu;
		int fsg = 0;
		int wx = psX;
		int fw = get_str_width("1");
		if(data < 0)
		{
			fsg = 1;
			data *= -1;
		}
		if((type & 1) != 0)
		{
			// Centring moves psX right by half the total width, then back by one digit width so
			// the lowest digit starts there: for 123 with a pitch of 10, psX moves right 15 then
			// left 10. In the glyph modes the step back uses the width of the 0 glyph.
			psX += kazu_str_width_get(data,zketa,mode,ofs) / 2;
			if(ofs >= 0)
			{
				psX -= ofs;
			}else if(mode == 0)
			{
				psX -= fw;
			}else if(japan)
			{
				psX -= get_str_width(num_str_large[0]);
			}else
			{
				psX -= get_str_width(e_num_str_large[0]);
			}
			type &= ~1;	
		}
		do
		{
			kazu = (int)(data % 10);
			data /= 10;
			if(mode == 0)
			{
				drawString_sub(app,string.Empty + kazu,psX,psY,type);
			}else if(japan)
			{
				drawString_sub(app,string.Empty+num_str_large[kazu],psX,psY,type);
			}else
			{
				drawString_sub(app,string.Empty+e_num_str_large[kazu],psX,psY,type);
			}
			wx = psX;
			if(ofs >= 0)
			{
				psX -= ofs;
			}else if(mode == 0)
			{
				psX -= fw;
			}else if(japan)
			{
				psX -= get_str_width(num_str_large[kazu]);
			}else
			{
				psX -= get_str_width(e_num_str_large[kazu]);
			}
			if(zketa != 0)
			{
				zketa--;
			}
		}while(data != 0 || zketa != 0);
		if(fsg != 0)
		{
			drawString_sub(app,fsgstr[mode],psX,psY,type);
			wx = psX;
		}
		return wx;
	}
	
	
	private long get_game_time(GameLib app)
	{
		int i;
		// Joins the four 16-bit words scr_hensu[441] to [444] into one 64-bit value, lowest word
		// first; masking with 0xffff keeps a negative short such as -1 as 0xffff instead of
		// spreading its sign into the higher words.
		short[] tmpary = new short[4];
		for(i = 0;i < 4;i++)
		{
			tmpary[i] = app.scr_hensu[441+i];
		}
		return (long)tmpary[0] & 0xffffL | ((long)tmpary[1] & 0xffffL) << 16 | ((long)tmpary[2] & 0xffffL) << 32 | ((long)tmpary[3] & 0xffffL) << 48;
	}
	
	private long now_get_game_time(GameLib app)
	{
		// Adds the milliseconds since startGameTime to the stored time and caps the sum at 3599999
		// * 1000 = 3,599,999,000; the mask with 0xffffffff leaves that cap unchanged because it is
		// below 2^32.
		long time = get_game_time(app);
		time += currentTimeMillis() - app.startGameTime;
		long tmp = 3599999L;
		tmp *= 1000;
		tmp &= 0xffffffff;
		if(time >= tmp)
		{
			time = tmp;
		}
		return time;
	}
	
	private void byte_bit_set(GameLib app,sbyte[] sdat,int idx,int len,int bit,int set)
	{
		// bit counts from 0: bit 13 selects byte idx+1, bit 5. len is the number of bytes
		// available from idx, and a bit past them, such as bit 13 with len 1, is ignored.
		int idx2 = 0;
		len -= 1;
		idx2 = bit / 8;
		bit %= 8;
		if(len < idx2)
		{
			return;
		}
		if(set == 0)
		{
			sdat[idx+idx2] &= (sbyte)(~(1 << bit));
		}else
		{
			sdat[idx+idx2] |= (sbyte)(1 << bit);
		}
	}
	
	private int byte_bit_get(GameLib app,sbyte[] sdat,int idx,int len,int bit)
	{
		// Uses the same addressing as byte_bit_set and returns 0 for a bit past len bytes.
		int idx2 = 0;
		len -= 1;
		idx2 = bit / 8;
		bit %= 8;
		if(len < idx2)
		{
			return 0;
		}
		if((sdat[idx+idx2] & (1 << bit)) != 0)
		{
			return 1;
		}
		return 0;
	}
	
	//short[]
	private void sint_bit_set(GameLib app,short[] sdat,int idx,int len,int bit,int set)
	{
		// Unlike the byte version, bit counts from 1: bit 1 is bit 0 of word idx, and bit 17 is
		// bit 0 of word idx+1. len is the number of words available.
		int idx2 = 0;
		bit -= 1;
		len -= 1;
		idx2 = bit / 16;
		bit %= 16;
		if(len < idx2)
		{
			return;
		}
		if(set == 0)
		{
			sdat[idx+idx2] &= (short)(~(1 << bit));
		}else
		{
			sdat[idx+idx2] |= (short)(1 << bit);
		}
	}
	
	private int sint_bit_get(GameLib app,short[] sdat,int idx,int len,int bit)
	{
		// Uses the same 1-based addressing as sint_bit_set and returns 0 for a bit past len words.
		int idx2 = 0;
		bit -= 1;
		len -= 1;
		idx2 = bit / 16;
		bit %= 16;
		if(len < idx2)
		{
			return 0;
		}
		if((sdat[idx+idx2] & (1 << bit)) != 0)
		{
			return 1;
		}
		return 0;
	}
	
	private int sint_get(GameLib app,short[] sdat,int idx)
	{
		// Reads a 32-bit value from two words, low word first; the low word is taken unsigned, so
		// low -1 with high 0 gives 65535.
		int ret = (sdat[idx] & 0xffff) + sdat[idx+1] * 65536;
		return ret;
	}
	
	private void sint_set(GameLib app,short[] sdat,int idx,int dat)
	{
		// Stores the low 16 bits at idx and the high 16 bits at idx+1, the layout sint_get reads.
		sdat[idx] = (short)(dat & 0xffff);
		sdat[idx+1] = (short)((dat >> 16) & 0xffff);
	}
	
	private void sint_add(GameLib app,short[] sdat,int idx,int add)
	{
		int dat = (sdat[idx] & 0xffff) + sdat[idx+1] * 65536;
		dat += add;
		sdat[idx] = (short)(dat & 0xffff);
		sdat[idx+1] = (short)((dat >> 16) & 0xffff);
	}
	
	private int sint_cmp(GameLib app,short[] sdat,int idx,int chk)
	{
		// Returns the stored value minus chk, so callers compare by sign: negative means below, 0
		// equal, positive above.
		int ret = (sdat[idx] & 0xffff) + sdat[idx+1] * 65536;
		ret -= chk;
		return ret;
	}
	
	private long sint_get2(GameLib app,short[] sdat,int idx,int idx2,int idx3,int idx4)
	{
		long ret;
		// Builds a value from words at four separate indexes, lowest first, each masked to 16
		// bits; the three-index overload gives a 48-bit value that is never negative.
		long[] tmpsdat = new long[4] { sdat[idx],sdat[idx2],sdat[idx3],sdat[idx4] };
		ret = 
		tmpsdat[0] & 0xffff
		| ((tmpsdat[1] & 0xffff) << 16)
		| ((tmpsdat[2] & 0xffff) << 32)
		| ((tmpsdat[3] & 0xffff) << 48);
		return ret;
	}
	
	private long sint_get2(GameLib app,short[] sdat,int idx,int idx2,int idx3)
	{
		long ret;
		long[] tmpsdat = new long[3] { sdat[idx],sdat[idx2],sdat[idx3] };
		ret = 
		tmpsdat[0] & 0xffff
		| ((tmpsdat[1] & 0xffff) << 16)
		| ((tmpsdat[2] & 0xffff) << 32);
		return ret;
	}
	
	private int sint_get2(GameLib app,short[] sdat,int idx,int idx2)
	{
		// The two-word form is computed in int, so a high word with its top bit set, such as
		// 0x8000, gives a negative result.
		int ret = 
		(sdat[idx] & 0xffff)
		| ((sdat[idx2] & 0xffff) << 16);
		return ret;
	}
	
	private void sint_set2(GameLib app,short[] sdat,int idx,int idx2,int idx3,int idx4,long dat)
	{
		// Inverse of sint_get2 with the same index order: each 16-bit slice of dat, lowest first,
		// goes to the next index.
		sdat[idx] = (short)(dat & 0xffff);
		sdat[idx2] = (short)((dat >> 16) & 0xffff);
		sdat[idx3] = (short)((dat >> 32) & 0xffff);
		sdat[idx4] = (short)((dat >> 48) & 0xffff);
	}
	
	private void sint_set2(GameLib app,short[] sdat,int idx,int idx2,int idx3,long dat)
	{
		sdat[idx] = (short)(dat & 0xffff);
		sdat[idx2] = (short)((dat >> 16) & 0xffff);
		sdat[idx3] = (short)((dat >> 32) & 0xffff);
	}
	
	private void sint_set2(GameLib app,short[] sdat,int idx,int idx2,int dat)
	{
		sdat[idx] = (short)(dat & 0xffff);
		sdat[idx2] = (short)((dat >> 16) & 0xffff);
	}
	
	private void sint_add2(GameLib app,short[] sdat,int idx,int idx2,int idx3,int idx4,int add)
	{
		long dat;
		// Reads the words as sint_get2 does, adds, and writes the sum back as sint_set2 does over
		// the same indexes.
		long[] tmpsdat = new long[4] { sdat[idx],sdat[idx2],sdat[idx3],sdat[idx4] };
		dat = 
		tmpsdat[0] & 0xffff
		| ((tmpsdat[1] & 0xffff) << 16)
		| ((tmpsdat[2] & 0xffff) << 32)
		| ((tmpsdat[3] & 0xffff) << 48);
		dat += add;
		sdat[idx] = (short)(dat & 0xffff);
		sdat[idx2] = (short)((dat >> 16) & 0xffff);
		sdat[idx3] = (short)((dat >> 32) & 0xffff);
		sdat[idx4] = (short)((dat >> 48) & 0xffff);
	}
	
	private void sint_add2(GameLib app,short[] sdat,int idx,int idx2,int idx3,int add)
	{
		long dat;
		long[] tmpsdat = new long[3] { sdat[idx],sdat[idx2],sdat[idx3] };
		dat = 
		tmpsdat[0] & 0xffff
		| ((tmpsdat[1] & 0xffff) << 16)
		| ((tmpsdat[2] & 0xffff) << 32);
		dat += add;
		sdat[idx] = (short)(dat & 0xffff);
		sdat[idx2] = (short)((dat >> 16) & 0xffff);
		sdat[idx3] = (short)((dat >> 32) & 0xffff);
	}
	
	private void sint_add2(GameLib app,short[] sdat,int idx,int idx2,int add)
	{
		long dat = 
		(sdat[idx] & 0xffff)
		| ((sdat[idx2] & 0xffff) << 16);
		dat += add;
		sdat[idx] = (short)(dat & 0xffff);
		sdat[idx2] = (short)((dat >> 16) & 0xffff);
	}
	
	private long sint_cmp2(GameLib app,short[] sdat,int idx,int idx2,int idx3,int idx4,long chk)
	{
		long dat;
		// Returns the stored multi-word value minus chk; the sign of the result gives the
		// comparison.
		long[] tmpsdat = new long[4] { sdat[idx],sdat[idx2],sdat[idx3],sdat[idx4] };
		dat = 
		tmpsdat[0] & 0xffff
		| ((tmpsdat[1] & 0xffff) << 16)
		| ((tmpsdat[2] & 0xffff) << 32)
		| ((tmpsdat[3] & 0xffff) << 48);
		dat -= chk;
		return dat;
	}

	private long sint_cmp2(GameLib app,short[] sdat,int idx,int idx2,int idx3,long chk)
	{
		long dat;
		long[] tmpsdat = new long[3] { sdat[idx],sdat[idx2],sdat[idx3] };
		dat = 
		tmpsdat[0] & 0xffff
		| ((tmpsdat[1] & 0xffff) << 16)
		| ((tmpsdat[2] & 0xffff) << 32);
		dat -= chk;
		return dat;
	}
	
	private int sint_cmp2(GameLib app,short[] sdat,int idx,int idx2,int chk)
	{
		int dat = 
		(sdat[idx] & 0xffff)
		| ((sdat[idx2] & 0xffff) << 16);
		dat -= chk;
		return dat;
	}
	
	// sbyte[]
	private int bdat_get(GameLib app,sbyte[] bdat,int idx,int siz)
	{
		// Reads siz bytes from idx as a little-endian unsigned value: bytes 0x34 then 0x12 with
		// siz 2 give 0x1234, and siz 0 returns 0.
		int i;
		int ret = 0;
		for(i = siz - 1;i >= 0;i--)
		{
			ret <<= 8;
			ret |= bdat[idx+i] & 0xff;
		}
		return ret;
	}
}

/*
 * Builds a map's walk-attribute index tables and loads its tile images, positions the scroll
 * window, and draws the tile map in 60-pixel cells. gctrl_map_png_set reads the attribute file and
 * compacts its codes into runs recorded in app.atrWlk (run index) and app.atrWlkCnt (run size).
 * gctrl_scroll_map and the gctrl_scroll_base_* helpers set the target position app.scr_now_x/y,
 * clamping it to the map or wrapping the player on looping maps. gctrl_scr_map_write eases
 * app.scr_x/y toward that target and calls gctrl_map_write, which walks the visible cells for the
 * base layer, the overlay layers or the minimap. mini_map_write saves the scroll state, redraws
 * the map smaller with put_mode 999, and then restores every saved field.
 */
using UnityEngine;
using UnityEngine.UI;

public partial class gameSystem
{
    /// <summary>
    /// gctrl_scroll_map sets this to -1 each time it runs.
    /// </summary>
    int mini_map_posi;
    /// <summary>
    /// gctrl_map_png_set clears this and kumo_stop on every map load.
    /// </summary>
    int mini_map_wait;
    int kumo_stop;

    /// <summary>
    /// These values also serve as indices into app.atrWlk and app.atrWlkCnt in gctrl_map_png_set,
    /// and some serve as indices into scr_flg or sys_save.
    /// </summary>
    public const int KEY_DIR_SC_UP = 0x0c;
    public const int KEY_DIR_1 = 0x0f;
    public const int KEY_DIR_2 = 0x10;
    public const int KEY_DIR_7 = 0x15;
    public const int KEY_DIR_8 = 0x16;
    public const int KEY_DIR_9 = 0x17;
    public const int KEY_DIR_10 = 0x18;
    public const int KEY_DIR_11 = 0x19;
    public const int KEY_DIR_12 = 0x1a;
    public const int KEY_DIR_13 = 0x1b;
    public const int KEY_DIR_14 = 0x1c;
    public const int KEY_DIR_20 = 0x22;
    public const int KEY_DIR_23 = 0x25;

    /// <summary>
    /// Image slot numbers passed to Iimage_free, image_set_png and image_delete when a map's sheets
    /// are reloaded.
    /// </summary>
    public const int KEY_DIR_ANA_ALL = 0x32;
    public const int KEY_DIR_ANA_ALL2 = 0x33;
    public const int KEY_DIR_MAX = 0x38;

    /// <summary>
    /// Bit of app.gchr_flg that gctrl_scr_map_write tests; when it is set, the per-frame scroll
    /// step is doubled.
    /// </summary>
    public const int SYS_KEY_BUTTON_MOVE_END = 0x400;

	private float view_x = 0;
	private float view_y = 0;	

    /// <summary>
    /// screen_ofx/ofy are subtracted from the draw origin in gctrl_map_write and position the
    /// full-screen clear during a shake.
    /// </summary>
    private int screen_width;
    private int screen_height;
    private int screen_ofx;
    private int screen_ofy;

    /// <summary>
    /// When nonzero, or when layer_zoom[1] is not 1, gctrl_map_write widens the drawn area by about
    /// half a view on each side.
    /// </summary>
    public byte zoom_normal_flg;
    private long game_q_save_wait;

    /// <summary>
    /// Divisor for the per-frame scroll limit (60 / cel_move_cnt). It must be nonzero whenever
    /// gctrl_scr_map_write takes its easing branch, because integer division by zero throws.
    /// </summary>
    private static short cel_move_cnt;


    short[][] kakusi_yuka_tbl;
    /// <summary>
    /// Indexed as [map image index][pmode 0..2][entry]. Each entry is {tile code, frame period,
    /// frame codes...}. A first entry whose value is -1 means that layer has no animation.
    /// </summary>
    short[][][][] map_ani_ofs_tbl = {
        new short[][][] { new short[][] { new short[] { -1 } }, new short[][] { new short[] { -1 } }, new short[][] { new short[] { -1 } } },
        new short[][][] { new short[][] { new short[] { -1 } }, new short[][] { new short[] { -1 } }, new short[][] { new short[] { -1 } } },
        new short[][][] { new short[][] { new short[] { -1 } }, new short[][] { new short[] { -1 } }, new short[][] { new short[] { -1 } } },
        new short[][][] { new short[][] { new short[] { -1 } }, new short[][] { new short[] { -1 } }, new short[][] { new short[] { -1 } } },
        new short[][][] { new short[][] { new short[] { -1 } }, new short[][] { new short[] { -1 } }, new short[][] { new short[] { -1 } } },
    };
    sbyte[][] shake_pos_tbl;
    /// <summary>
    /// One row per scr_hensu[460] value, each a flat list of (stop-area value, tile code) pairs.
    /// Enumerable.Repeat puts the same array instance in every row, so changing one row changes all
    /// of them.
    /// </summary>
    short[][] map_over_ptn_tbl = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Repeat(new short[] { 0, 1 }, KEY_DIR_19));
    // Maps other than 0 (the clear data's KEY_DIR_15 and KEY_DIR_17) take the tile sheet of map_png_name_tbl group 4.
    string[][] map_atr_file_table = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Concat(new string[][] { new string[] { "map/atr_000", "map/chip_000", "map/chip_000" } },
        System.Linq.Enumerable.Repeat(new string[] { "map/atr_000", "map/chip_001", "map/chip_001" }, KEY_DIR_19 - 1)));
    /// <summary>
    /// Indexed by app.null_parts_map_num; gives the base-layer tile drawn where the map cell holds
    /// -1.
    /// </summary>
    short[] map_null_parts_idx_tbl = new short[KEY_DIR_19];
    /// <summary>
    /// Multiplied by KEY_DIR_3, this gives the first overlay code. put_mode 1 draws codes at or
    /// above that value and put_mode 2 draws codes below it.
    /// </summary>
    sbyte[] map_kabuse_start_tbl = new sbyte[KEY_DIR_19];

    /// <summary>
    /// Loads the attribute file for the map row chosen by map_file_tbl_idx_get, then remaps every
    /// attribute code in app.chgWlk to a compacted index. Codes earlier in keyTbl get lower
    /// indices. The method then fills the group start and count tables, fills in missing groups
    /// from their neighbours, and loads the tile sheets.
    /// </summary>
    void gctrl_map_png_set(GameLib app, int map_no, int pla_no)
    {
        GSYS.route_ctrl_init(1);

        this.game_q_save_wait = 3;

        app.scr_loop_flg = 0;

        // sys_flag_3gs is forced to 0 while loading and restored at the end. The method has no
        // early return, so the restore always runs.
        var sys_flg = shared_data.sys_flag_3gs;
        shared_data.sys_flag_3gs = 0;

        shared_data.sys_spc_col_flg = 2;

        this.mini_map_wait = this.kumo_stop = 0;

        int index, i;
        // orgIdx picks the row of map_atr_file_table, so it must be below KEY_DIR_19.
        int orgIdx = this.map_file_tbl_idx_get(app, map_no, pla_no);

        int offs = 0;

        app.map_png_num = (sbyte)orgIdx;

        this.Iimage_free(KEY_DIR_ANA_ALL);

        // Processing order for attribute codes, ending at -1. A code listed earlier gets lower
        // compacted indices.
        var keyTbl = new[] {
            KEY_DIR_9, 0, 2, KEY_DIR_7, 3, 4, 5, 6, 7, 1, KEY_DIR_6, KEY_DIR_8,
            8, 9, 10, 11, KEY_DIR_SC_UP, KEY_DIR_SC_DN, 14, KEY_DIR_1, KEY_DIR_2, KEY_DIR_3, KEY_DIR_4, KEY_DIR_5, KEY_DIR_10,
            KEY_DIR_11, KEY_DIR_12, KEY_DIR_13, -1
        };

        // ATR_CHR_CHG全部フラグ読み込み
        var size = 0;
        // A result of -1 means no file was loaded. In that case every chgWlk entry stays -1 and
        // chgWlkCnt stays 0.
        var fileNo = this.file_cash_set(this.map_atr_file_table[orgIdx][0]);
        sbyte[] readData = null;
        if (fileNo != -1)
        {
            size = this.file_cash_size_get(fileNo);
            readData = this.file_cash_buff_get(fileNo);
        }
        app.chgWlkCnt = 0;

        // First pass. It clears all 1500 entries of the three tables and copies each attribute
        // byte that follows the 123-byte prefix. For example, a file of size 200 copies 77 codes
        // (i from 0 to 76).
        for (i = 0; i < 1500; i++)
        {
            app.atrWlk[i] = 0;
            app.atrWlkCnt[i] = 0;
            app.chgWlk[i] = -1;
            if (fileNo != -1 && i < size - (2 + 120 + 1))//ヘダ2　オブジェクト120(NEXT_LOOP_ATR_NONE)　エンド1
            {
                // Masking with 0xff turns the signed byte into 0..255.
                app.chgWlk[app.chgWlkCnt] = (short)(readData[i + 120 + 3] & 0xff);
                app.chgWlkCnt++;
            }
        }
        var offset_sti = 0;
        // Second pass. Each chgWlk entry equal to ptn or ptn+KEY_DIR_20 is replaced by the running
        // counter offset_sti with bit 0x8000 set; the +KEY_DIR_20 variant also gets 0x4000. The
        // 0x8000 bit makes the short negative, so no later keyTbl code can match a rewritten
        // entry. Example: codes [3,0,3] with no hits for KEY_DIR_9 give 0 to index 1, then 1 and 2
        // to indices 0 and 2. The result is atrWlk[3]=2 and atrWlkCnt[3]=2.
        for (i = 0; keyTbl[i] != -1; i++)
        {
            int result, hit;
            int ptn = keyTbl[i];
            var ptn_1 = ptn + KEY_DIR_20;
            hit = 0;
            result = -1;
            app.atrWlk[ptn] = 0;
            app.atrWlkCnt[ptn] = 0;

            for (index = 0; index < 1500; index++)
            {
                if (app.chgWlk[index] == ptn || app.chgWlk[index] == ptn_1)
                {
                    // For KEY_DIR_6, group 1 takes the start of this run if group 1 is still 0 and
                    // at least one index has already been assigned.
                    if (ptn == KEY_DIR_6)
                    {
                        if (app.atrWlk[1] == 0 && offset_sti > 0) app.atrWlk[1] = (short)offset_sti;
                    }
                    if (result == -1) result = offset_sti;

                    if (app.chgWlk[index] == ptn_1) app.chgWlk[index] = (short)(offset_sti | 0x8000 | 0x4000);
                    else app.chgWlk[index] = (short)(offset_sti | 0x8000);
                    offset_sti++;
                    hit++;
                }
            }

            // For every code except 23 (the value of KEY_DIR_9), atrWlk[ptn] becomes the last
            // index of the run. For 23 it becomes one past the last index, and the first index
            // goes to atrWlkStiStart.
            if (hit > 0)
            {
                switch (ptn)
                {
                    case 23:
                        app.atrWlkStiStart = (short)result;
                        app.atrWlk[ptn] = (short)offset_sti;
                        break;
                    case 22:
                        app.atrWlk[ptn] = (short)(offset_sti - 1);
                        break;
                    case 20:
                    case 21:
                        app.atrWlk[ptn] = (short)(offset_sti - 1);
                        break;
                    case 8:
                    case 9:
                    case 10:
                    case 11:
                        app.atrWlk[ptn] = (short)(offset_sti - 1);
                        break;
                    default:
                        if (ptn == 1)
                        {
                            app.atrWlk[ptn] = (short)(offset_sti - 1);
                        }
                        else
                        {
                            app.atrWlk[ptn] = (short)(offset_sti - 1);
                        }
                        break;
                }
                app.atrWlkCnt[ptn] = (short)hit;
            }
            else
            {
                // With no hits, KEY_DIR_8 still gets the next free index, which gives the fill
                // loop further down a base value.
                if (ptn == KEY_DIR_8)
                {
                    if (result != -1)
                        app.atrWlk[ptn] = (short)result;
                    else
                        app.atrWlk[ptn] = (short)offset_sti;
                }
            }
        }
        // Fallback when group KEY_DIR_7 is empty. atrWlk[3] - atrWlkCnt[3] is one below the start
        // of group 3's run; for a run at 1..2 this gives 0. A value of 0 or less falls back to
        // group 7, then to 1499, the last table index.
        if (app.atrWlk[KEY_DIR_7] == 0)
        {
            app.atrWlk[KEY_DIR_7] = (short)(app.atrWlk[3] - app.atrWlkCnt[3]);
            if (app.atrWlk[KEY_DIR_7] <= 0)
            {
                app.atrWlk[KEY_DIR_7] = app.atrWlk[7];
                if (app.atrWlk[KEY_DIR_7] == 0)
                {
                    app.atrWlk[KEY_DIR_7] = 1499;
                }
            }
        }
        // An empty KEY_DIR_6 group borrows group 7's index, or failing that KEY_DIR_7's index.
        if (app.atrWlk[KEY_DIR_6] == 0)
        {
            app.atrWlk[KEY_DIR_6] = app.atrWlk[7];

            if (app.atrWlk[KEY_DIR_6] == 0)
            {
                app.atrWlk[KEY_DIR_6] = app.atrWlk[KEY_DIR_7];
            }
        }
        // An empty group 1 borrows KEY_DIR_6's index; the 1499 fallback from above sends it to
        // group 0 instead.
        if (app.atrWlk[1] == 0)
        {
            app.atrWlk[1] = app.atrWlk[KEY_DIR_6];
            if (app.atrWlk[1] == 1499)
            {
                app.atrWlk[1] = app.atrWlk[0];
            }
        }

        // When group 3 has entries but group 1 has none, group 1 and an empty KEY_DIR_7 are pulled
        // down to group 0 if they point past it.
        if (app.atrWlkCnt[3] > 0 && app.atrWlkCnt[1] == 0)
        {
            if (app.atrWlk[1] > app.atrWlk[3])
            {
                app.atrWlk[1] = app.atrWlk[0];
            }
            if (app.atrWlkCnt[KEY_DIR_7] == 0 && app.atrWlk[KEY_DIR_7] > app.atrWlk[0])
            {
                app.atrWlk[KEY_DIR_7] = app.atrWlk[0];
            }
        }

        if (app.atrWlk[2] == 0)
        {
            app.atrWlk[2] = app.atrWlk[1];
        }

        // Clears the 0x8000 mark, leaving the compacted index plus 0x4000 for +KEY_DIR_20
        // variants; for example 2|0x8000|0x4000 becomes 0x4002. Entries still at -1 are left
        // alone.
        for (index = 0; index < 1500; index++)
        {
            if (app.chgWlk[index] != -1 && (app.chgWlk[index] & 0x8000) != 0)
            {
                app.chgWlk[index] &= 0x7fff;
            }
        }

        // If KEY_DIR_SC_UP's index is above KEY_DIR_1's, every empty group from 12 to 15 takes the
        // largest index in that range.
        if (app.atrWlk[KEY_DIR_SC_UP] > app.atrWlk[KEY_DIR_1])
        {
            short t, kt;

            kt = -1;
            for (t = KEY_DIR_SC_UP; t <= KEY_DIR_1; t++)
            {
                if (kt < app.atrWlk[t]) kt = app.atrWlk[t];
            }
            for (t = KEY_DIR_SC_UP; t <= KEY_DIR_1; t++)
            {
                if (app.atrWlk[t] == 0) app.atrWlk[t] = kt;
            }
        }

        // Walks groups 8 through KEY_DIR_5. Each empty group inherits the previous group's index;
        // the first previous value is KEY_DIR_8's index plus 1.
        short prev = (short)(app.atrWlk[KEY_DIR_8] + 1);
        for (var j = 8; j <= KEY_DIR_5; ++j)
        {
            if (app.atrWlk[j] == 0) app.atrWlk[j] = prev; else prev = app.atrWlk[j];
        }

        // Hit totals for three blocks of four groups each.
        app.atrCnt_hedge_hit = app.atrWlkCnt[8] + app.atrWlkCnt[9] + app.atrWlkCnt[10] + app.atrWlkCnt[11];
        app.atrCnt_L_hit = app.atrWlkCnt[KEY_DIR_SC_UP] + app.atrWlkCnt[KEY_DIR_SC_DN] + app.atrWlkCnt[14] + app.atrWlkCnt[KEY_DIR_1];
        app.atrCnt_blk_hit = app.atrWlkCnt[KEY_DIR_2] + app.atrWlkCnt[KEY_DIR_3] + app.atrWlkCnt[KEY_DIR_4] + app.atrWlkCnt[KEY_DIR_5];

        this.Iimage_free(KEY_DIR_ANA_ALL2);

        // Column 2 of the row goes to slot ANA_ALL2 and column 1 to ANA_ALL. Column 3 is loaded
        // into slot MAX only if the row has more than three entries, and that slot is always
        // cleared first.
        this.image_set_png(app, this.map_atr_file_table[orgIdx][2 + offs], KEY_DIR_ANA_ALL2);

        this.image_set_png(app, this.map_atr_file_table[orgIdx][1 + offs], KEY_DIR_ANA_ALL);

        this.image_delete(app, KEY_DIR_MAX);
        if (this.map_atr_file_table[orgIdx].Length > 3)
        {
            this.image_set_png(app, this.map_atr_file_table[orgIdx][3 + offs], KEY_DIR_MAX);
        }

        app.map_haba = KEY_DIR_3;

        shared_data.sys_flag_3gs = sys_flg;

        shared_data.sys_spc_col_flg = 0;
    }

    /// <summary>
    /// Sets the target scroll position app.scr_now_x/y. With mode 0 and scr_flg[KEY_DIR_SC_DN] set,
    /// it follows app.view_x/y. Otherwise it centres on xpos/ypos and, on looping maps, may warp
    /// the player to the opposite side of the map. It then centres maps smaller than ssizex/ssizey,
    /// clears the pending scroll offsets, and flags a redraw.
    /// </summary>
    void gctrl_scroll_map(GameLib app, int xpos, int ypos, int sofsx, int sofsy, int ssizex, int ssizey, int mode)
    {
        //	シナリオ側の操作によるスクロール作業
        int a, b;
        int orgx = 0;

        // Each axis is clamped only in the direction it moved: toward the maximum when moving
        // forward, toward the minimum when moving back. scr_flg[63] switches clamping off.
        if (mode == 0 && app.scr_flg[KEY_DIR_SC_DN] != 0)
        {
            orgx = app.scr_now_x;
            a = app.view_x - app.scr_now_x;
            if (a > 0)
            {
                app.scr_now_x = app.view_x;
                if (app.scr_flg[63] == 0 && app.scr_now_x > app.scr_max_x - app.scr_put_dot_size_x)
                {
                    app.scr_now_x = app.scr_max_x - app.scr_put_dot_size_x;
                }
            }
            else if (a < 0)
            {
                app.scr_now_x = app.view_x;
                if (app.scr_flg[63] == 0 && app.scr_now_x < app.scr_min_x)
                {
                    app.scr_now_x = app.scr_min_x;
                }
            }
            a = app.view_y - app.scr_now_y;
            if (a > 0)
            {
                app.scr_now_y = app.view_y;
                if (app.scr_flg[63] == 0 && app.scr_now_y > app.scr_max_y - app.scr_put_dot_size_y)
                {
                    app.scr_now_y = app.scr_max_y - app.scr_put_dot_size_y;
                }
            }
            else if (a < 0)
            {
                app.scr_now_y = app.view_y;
                if (app.scr_flg[63] == 0 && app.scr_now_y < app.scr_min_y)
                {
                    app.scr_now_y = app.scr_min_y;
                }
            }
        }
        else
        {
            orgx = app.scr_now_x;
			// The view's left edge is placed half a view before xpos, plus KEY_DIR_16.
			app.scr_now_x = xpos - (app.scr_put_dot_size_x / 2) + KEY_DIR_16;
			app.scr_now_y = ypos - (app.scr_put_dot_size_y / 2) + KEY_DIR_16;
			int ofst = 0;
			int area = 600;
			//	キャラ座標取得
			var wx = app.gchr_x [app.plyIdx];
			var wy = app.gchr_y [app.plyIdx];
			// Wrapping happens only when scr_loop_flg is set and gchr_object_x equals gchr_x.
			// Example: with min 0, max 6000 and area 600, wx 500 gives d=100 and a new wx of 5300.
			// The player stays the same distance inside the opposite margin. On this path
			// scr_now_x is not clamped.
			if(app.scr_loop_flg!=0 && app.gchr_object_x[app.plyIdx] == wx )
			{
				if(wx < app.scr_min_x+area)
				{
					var d = app.scr_min_x + area - wx;
					wx = (short)(app.scr_max_x-area);
					wx-=(short)d;
					ofst |= 1;
				}
				else if(wx > app.scr_max_x-area)
				{
					var d = wx - (app.scr_max_x-area);
					wx = (short)(app.scr_min_x+area);
					wx+=(short)d;
					ofst |= 4;
				}
			}
			else
			{
				if(app.scr_flg[63]==0)
				{
					if(app.scr_now_x < app.scr_min_x)
					{
						app.scr_now_x = app.scr_min_x;
					}
					else if(app.scr_now_x + app.scr_put_dot_size_x >= app.scr_max_x )
					{
						app.scr_now_x = app.scr_max_x - app.scr_put_dot_size_x;
					}
				}
			}
			//	yループ
			if(app.scr_loop_flg!=0 && app.gchr_object_y[app.plyIdx] == wy )
			{
				if(wy < app.scr_min_y+area)
				{
					var d = app.scr_min_y + area - wy;
					wy = (short)(app.scr_max_y-area);
					wy-=(short)d;
					ofst |= 2;
				}
				else if(wy > app.scr_max_y-area)
				{
					var d = wy - (app.scr_max_y-area);
					wy = (short)(app.scr_min_y+area);
					wy+=(short)d;
					ofst |= 8;
				}
			}
			else
			{
				if(app.scr_flg[63]==0)
				{
					if(app.scr_now_y < app.scr_min_y)
					{
						app.scr_now_y = app.scr_min_y;
					}
					else if(app.scr_now_y + app.scr_put_dot_size_y >= app.scr_max_y )
					{
						app.scr_now_y = app.scr_max_y - app.scr_put_dot_size_y;
					}
				}
			}
			// ox/oy are the warp distances, computed before gctrl_chara_worp moves the player.
			// They shift the top objects, the pending next position (when sys_save[KEY_DIR_14] is
			// 1) and the route search (when it is 0).
			if(ofst != 0)
			{
				app.map_loop_worp_flg = true;
				int ox = 0, oy = 0;
				if((ofst & (0x1|0x4)) != 0) ox = wx - app.gchr_x[app.plyIdx];
				if((ofst & (0x2|0x8)) != 0) oy = wy - app.gchr_y[app.plyIdx];
				map_top_obj_ofs_add(app, ox,oy);
				if(app.sys_save[KEY_DIR_14]==1)
				{
					if(app.ply_next_pos_x != -1 || app.ply_next_pos_y != -1)
					{
						ply_next_pos_add(app, ox,oy);
					}
				}
				gctrl_chara_worp(app, app.plyIdx , (short)wx , (short)wy , app.gchr_muki[app.plyIdx]);
				if(app.sys_save[KEY_DIR_14]==0)
				{
					this.route_search_loop(app, ofst, area);
				}
			}
        }

        // A negative slack means the map is narrower than ssizex, so the view is centred. For
        // example, min 0, max 600 and ssizex 1200 give b=-600 and scr_now_x=-300.
        b = app.scr_max_x - app.scr_min_x - ssizex;
        a = app.scr_max_y - app.scr_min_y - ssizey;
        if (b <= 0)
        {
            b /= 2;
            app.scr_now_x = app.scr_min_x + b;
        }
        if (a <= 0)
        {
            a /= 2;
            app.scr_now_y = app.scr_min_y + a;
        }

        // The top-object wind is set again only when the x position actually changed.
        if (app.map_top_obj_wind_flg != 0)
        {
            if(orgx != app.scr_now_x)
            {
                this.map_top_obj_wind_set(app, app.map_top_obj_wind_flg - 1);
            }
        }

        app.add_scr_x_work = app.add_scr_y_work = 0;
        
        // Pending add_scr offsets are dropped while a snap is pending (next_sroll_init > 0) and
        // always in nonzero modes.
        if (app.next_sroll_init > 0)
        {
            app.add_scr_x = app.add_scr_y = 0;
        }
        mini_map_posi = -1;

        if (mode != 0)
        {
		    app.add_scr_x_work = app.add_scr_y_work = 0;
		    app.add_scr_x = app.add_scr_y = 0;
        }
		
        // A nonzero map_rewrite_flg makes gctrl_scr_map_write redraw on its next call.
        app.map_rewrite_flg = 1;
    }

    /// <summary>
    /// Moves scr_now only when the point lies more than half a cell from the view centre, and then
    /// only by the amount beyond that band. Example: cell size 60, centre 300, xpos 340 gives a=40
    /// and a move of +10.
    /// </summary>
    void gctrl_scroll_base_pos_get(GameLib app, int xpos, int ypos)
    {
        int a;

        //	X座標
        a = xpos - (app.scr_now_x + app.scr_put_dot_size_x / 2);
        if (a > app.map_cel_size/2)
        {
            app.scr_now_x += a - app.map_cel_size / 2;
            if (app.scr_now_x > app.scr_max_x - app.scr_put_dot_size_x)
            {
                app.scr_now_x = app.scr_max_x - app.scr_put_dot_size_x;
            }
        }
        if (a < -app.map_cel_size / 2)
        {
            app.scr_now_x += a - (-app.map_cel_size / 2);
            if (app.scr_now_x < app.scr_min_x)
            {
                app.scr_now_x = app.scr_min_x;
            }
        }
        //	Y座標
        a = ypos - (app.scr_now_y + app.scr_put_dot_size_y / 2);

        if (a > app.map_cel_size / 2)
        {
            app.scr_now_y += a - app.map_cel_size / 2;
            if (app.scr_now_y > app.scr_max_y - app.scr_put_dot_size_y)
            {
                app.scr_now_y = app.scr_max_y - app.scr_put_dot_size_y;
            }
        }
        if (a < -app.map_cel_size / 2)
        {
            app.scr_now_y += a - (-app.map_cel_size / 2);
            if (app.scr_now_y < app.scr_min_y)
            {
                app.scr_now_y = app.scr_min_y;
            }
        }
    }

    /// <summary>
    /// Returns the left edge that centres an object of width siz in the view, clamped to the map.
    /// Example: view 1200, siz 60, xpos 1000 gives 430.
    /// </summary>
    int gctrl_scroll_base_x_get(GameLib app, int xpos, int siz)
    {
        int a;
        a = xpos - (app.scr_put_dot_size_x - siz) / 2;
        if (a > app.scr_max_x - app.scr_put_dot_size_x)
        {
            a = app.scr_max_x - app.scr_put_dot_size_x;
        }
        else if (a < app.scr_min_x)
        {
            a = app.scr_min_x;
        }
        return a;
    }

    /// <summary>
    /// Same calculation on the y axis.
    /// </summary>
    int gctrl_scroll_base_y_get(GameLib app, int ypos, int siz)
    {
        int a;
        a = ypos - (app.scr_put_dot_size_y - siz) / 2;
        if (a > app.scr_max_y - app.scr_put_dot_size_y)
        {
            a = app.scr_max_y - app.scr_put_dot_size_y;
        }
        else if (a < app.scr_min_y)
        {
            a = app.scr_min_y;
        }
        return a;
    }

    /// <summary>
    /// Does nothing unless put_mode is 999, map_rewrite_flg is set, or bit 0 of cptDrw is set. For
    /// modes 0 and 999 it first moves scr_x/y toward scr_now plus add_scr, then draws at that
    /// position with any shake offset.
    /// </summary>
    void gctrl_scr_map_write(GameLib app, int xpos, int ypos, int put_mode)
    {
        if (app.map_size_x == 0) return;

        if (put_mode == 999 || app.map_rewrite_flg != 0 || (app.cptDrw & (int)1) != 0)
        {
            int ox, oy;

            if (put_mode == 0 || put_mode == 999)
            {
                int ax = ox = app.scr_now_x + app.add_scr_x - app.scr_x;
                int ayy = oy = app.scr_now_y + app.add_scr_y - app.scr_y;
                if (ax < 0) ax *= -1;
                if (ayy < 0) ayy *= -1;
                // It snaps straight to the target when a snap is pending, when scr_x holds the
                // -9999 marker, or when the target is more than 300 px away on either axis. Each
                // snap uses up one pending next_sroll_init count.
                if (app.next_sroll_init != 0 || app.scr_x == -9999 || ax > 300 || ayy > 300)
                {
                    app.scr_x = app.scr_now_x + app.add_scr_x;
                    app.scr_y = app.scr_now_y + app.add_scr_y;

                    if (app.next_sroll_init > 0) app.next_sroll_init--;
                }
                else
                {
                    int dp_wpos;
                    // Step limit per frame. Following the view allows 600 px. Otherwise the limit
                    // is 60 / cel_move_cnt, for example 10 px when cel_move_cnt is 6, doubled to
                    // 20 for fastest walking when no warp, lock or push is active.
                    if (put_mode == 0 && app.scr_flg[KEY_DIR_SC_DN] != 0)
                    {
                        dp_wpos = 10 * 60;
                    }
                    else
                    {
                        dp_wpos = 60 / cel_move_cnt;

                        if (app.worpWalk == 0 && this.Scr_lock_chk(app) == false && app.pshChr == -1)
                        {
                            //	最速歩き
                            if (speed_max_chk(app) != 0 || app.scr_flg[KEY_DIR_23] != 0 || (app.gchr_flg[app.plyIdx] & SYS_KEY_BUTTON_MOVE_END) != 0)
                            {
                                dp_wpos = (60 / cel_move_cnt) * 2;
                            }
                        }
                    }
                    // Within the limit the position jumps to the target. Beyond it, a forward move
                    // advances by exactly dp_wpos: with a target 25 px ahead, no work offset and a
                    // limit of 10, scr_x grows by 10.
                    if (ax + app.add_scr_x_work <= dp_wpos) app.scr_x = app.scr_now_x + app.add_scr_x;
                    else
                    {
                        if(ax + app.add_scr_x_work > dp_wpos)
                        {
                            ax = dp_wpos - app.add_scr_x_work;
                        }
                        if(ox < 0)
                        {
                            ax *= -1;
                        }
                        app.scr_x += ax + app.add_scr_x_work;
                    }

                    if (ayy + app.add_scr_y_work <= dp_wpos) app.scr_y = app.scr_now_y + app.add_scr_y;
                    else
                    {
                        if(ayy + app.add_scr_y_work > dp_wpos)
                        {
                            ayy = dp_wpos - app.add_scr_y_work;
                        }
                        if(oy < 0)
                        {
                            ayy *= -1;
                        }
                        app.scr_y += ayy + app.add_scr_y_work;
                    }
                }
            }

            // Shake offset from shake_pos_tbl, used while efe_draw_flg is 7 and more than one tick
            // remains. The entry cycles through six rows; for example st_time 30 and time 23 pick
            // row 1.
            ox = oy = 0;

            if (put_mode == 0 || put_mode == 1 || put_mode == 2 || put_mode == 3)
            {
                if (app.efe_draw_flg == 7)
                {
                    if (app.efe_draw_time > 1)
                    {
                        var chn = ((app.efe_draw_st_time - app.efe_draw_time) % 6);
                        ox = shake_pos_tbl[chn][0];
                        oy = shake_pos_tbl[chn][1];

                        if (put_mode == 0)
                        {
                            // In mode 0 the whole screen is first filled with colour 0, so the
                            // area the shifted map no longer covers is filled.
                            this.__setColor(app, 0);
                            shared_data.fill_tex_no = -1;
                            this._fillRect(-this.screen_ofx, -this.screen_ofy, this.screen_width, this.screen_height);
                        }
                    }
                }
            }

            // map_rewrite_flg is passed on as the mode and is not cleared here.
            this.gctrl_map_write(app, app.map_rewrite_flg, xpos, ypos, (app.scr_x + ox), (app.scr_y + oy), app.scr_put_size_x, app.scr_put_size_y, put_mode);
        }
    }

    /// <summary>
    /// Draws one layer cell by cell. Mode 0 draws map_data_put with null-part tiles, the
    /// hidden-floor swap, the over-pattern outside the map and a sprite flush. Modes 1 and 2 split
    /// map_ex_data at the overlay threshold. Mode 3 draws map_ex2_data. Mode 999 draws the minimap,
    /// scaled down by mini_map_zoom.
    /// </summary>
    void gctrl_map_write(GameLib app, int mode, int wx, int wy, int sx, int sy, int sizex, int sizey, int put_mode)
    {
        int index = 0, ofst;
        int ws, x, y, ii, code, sys_flg;
        int ofs_x, ofs_y, ofs_y2;
        int nokori_x, nokori_y, nokori_y2;
        int start_y, start_sy;
        int min_cx, max_cx, min_cy, max_cy;
        int idx = 9999, anix, ani_size, ani_code, ani_frame;
        int cel_x = sizex;
        int cel_y = sizey;
        int over_ptn = 65535;
        int pmode = put_mode;

        if (app.map_size_x == 0) return;

        wx -= this.screen_ofx;
        wy -= this.screen_ofy;

        // sizex/sizey become the right and bottom pixel edges of the drawn area.
        sizex = wx + 60 * sizex;
        sizey = wy + 60 * sizey;

        nokori_x = nokori_y = 60;
        // ofs_x is the pixel offset inside the first cell and stays within 0..59 even for negative
        // sx; nokori_x is the width left in that cell. Example: sx=-70 gives ofs_x 50 and nokori_x
        // 10.
        if (sx < 0)
        {
            ofs_x = 60 - (-(sx)) % 60;
            ofs_x %= 60;
        }
        else
        {
            ofs_x = sx % 60;
        }
        if (ofs_x != 0)
        {
            nokori_x = 60 - ofs_x;
        }
        if (sy < 0)
        {
            ofs_y = 60 - (-(sy)) % 60;
            ofs_y %= 60;
        }
        else
        {
            ofs_y = sy % 60;
        }
        if (ofs_y != 0)
        {
            nokori_y = 60 - ofs_y;
        }

        nokori_y2 = nokori_y;

        if (sx < 0)
        {
            // Rounds negative positions down to a cell index: -70 becomes (-129)/60 = -2, the cell
            // covering -120..-61.
            sx = (sx - 59) / 60;
        }
        else
        {
            sx /= 60;
        }
        if (sy < 0)
        {
            sy = (sy - 59) / 60;
        }
        else
        {
            sy /= 60;
        }

        start_y = wy; start_sy = sy;
        ofs_y2 = ofs_y;
        min_cx = app.scr_min_x / 60;
        max_cx = app.scr_max_x / 60;
        min_cy = app.scr_min_y / 60;
        max_cy = app.scr_max_y / 60;

        this.__setColor(app, 0);

        if (put_mode == 999)
        {
            sizex /= app.mini_map_zoom;
            sizey /= app.mini_map_zoom;
        }

        // The caller's sys_flag_3gs is saved and restored at the end. Mode 999 keeps it at 1 if it
        // was set; every other mode forces it to 0.
        sys_flg = shared_data.sys_flag_3gs;

        if (put_mode == 999)
        {
            if (sys_flg != 0) shared_data.sys_flag_3gs = 1;
            else shared_data.sys_flag_3gs = 0;
        }
        else
        {
            shared_data.sys_flag_3gs = 0;
            // Modes 2 and 3 share animation column 2.
            if (pmode >= 2) pmode = 2;
            index = this.gctrl_map_png_idx_get(app);
            // Animation is used only when scr_flg[139] is 0 and the layer's first entry is not -1;
            // otherwise idx stays at 9999.
            if (app.scr_flg[139] == 0 && index >= 0 && index < this.map_ani_ofs_tbl.Length && this.map_ani_ofs_tbl[index][pmode][0][0] != -1)
            {
                idx = index;
            }
            else
            {
                idx = 9999;
            }
        }

        // Zoom widens the area by half the cell count, rounded up, on each side. For cel_x 20 that
        // is 10 cells, so the area starts 600 px earlier and ends 600 px later.
        if (this.layer_zoom[1] != 1.0f || this.zoom_normal_flg != 0)
        {
            ofst = (cel_x + 1) / 2;
            wx -= ofst * 60;
            sx -= ofst;
            sizex += ofst * 60;
            ofst = (cel_y + 1) / 2;
            wy -= ofst * 60;
            sy -= ofst;
            sizey += ofst * 60;

            start_y = wy; start_sy = sy;
        }

        // over_ptn defaults to 65535, which reads as -1 once cast to short. Out-of-map cells
        // therefore become null-part tiles unless the player's stop area matches a pair in
        // map_over_ptn_tbl.
        if (put_mode == 0)
        {
            //	重なっているcelパターン取得
            ws = this.map_stop_area_chk(app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx]);

            for (ii = 0; ii < this.map_over_ptn_tbl[app.scr_hensu[460]].Length; ii += 2)
            {
                if (this.map_over_ptn_tbl[app.scr_hensu[460]][ii] == ws)
                {
                    over_ptn = this.map_over_ptn_tbl[app.scr_hensu[460]][ii + 1];
                    break;
                }
            }
        }

        set_tex_pofs(0.5f);

        // Each column advances x by the width left in the current cell: a partial first column, 60
        // px for later columns, and the last column trimmed to sizex. sx advances one cell per
        // column.
        for (x = wx; x < sizex; sx++)
        {
            sy = start_sy;
            ofs_y = ofs_y2;
            nokori_y = nokori_y2;

            for (y = start_y; y < sizey; sy++)
            {
                // Cells outside the map's cell bounds are empty in overlay modes and take over_ptn
                // in modes 0 and 999.
                if (sy < min_cy || sy >= max_cy || sx < min_cx || sx >= max_cx)
                {
                    if (put_mode == 1 || put_mode == 2 || put_mode == 3)
                    {
                        code = -1;
                    }
                    else
                    {
                        code = over_ptn;
                    }
                }
                else if (put_mode == 1 || put_mode == 2)
                {
                    code = app.map_ex_data[sx][sy];
                    // The short test keeps -1 unchanged and masks any other value to 16 bits; for
                    // example 0x12345 becomes 0x2345.
                    if ((short)code != -1) code &= 0xffff;
                }
                else if (put_mode == 3)
                {
                    code = app.map_ex2_data[sx][sy];
                    if ((short)code != -1) code &= 0xffff;
                }
                else
                {
                    // Masking turns -1 into 65535, which the short test below still treats as
                    // empty.
                    code = app.map_data_put[sx][sy] & 0xffff;
                    // While scr_hensu[1257] is positive, the hidden-floor tile for this map image
                    // index is swapped for its replacement.
                    if (app.scr_hensu[1257] > 0 && code == this.kakusi_yuka_tbl[index][0])
                    {
                        code = this.kakusi_yuka_tbl[index][1];
                    }
                }

                if ((short)code == -1 && put_mode == 0)
                {
                    code = this.map_null_parts_idx_tbl[app.null_parts_map_num] & 0xffff;
                }

                // Empty cells are drawn, with code -1, only in modes 0 and 999; overlay modes skip
                // them.
                if ((short)code == -1)
                {
                    if (put_mode == 0) this.drawImageMap(app, -1, x, y, ofs_x, ofs_y, nokori_x, nokori_y);
                    else if (put_mode == 999) this.drawImageMapSml(app, -1, x, y, ofs_x, ofs_y, nokori_x, nokori_y);
                }
                else
                {
                    if (put_mode != 999 && idx != 9999)
                    {
                        for (ii = 0; ii < this.map_ani_ofs_tbl[idx][pmode].Length; ii++)
                        {
                            // Frame count is entry length minus 1. Example entry {5,10,6,7}:
                            // sysTim 25 gives frame (25/10)%3 = 2, which draws code 7. Frame 0
                            // keeps code 5.
                            ani_size = this.map_ani_ofs_tbl[idx][pmode][ii].Length - 2 + 1;
                            ani_code = this.map_ani_ofs_tbl[idx][pmode][ii][0];
                            anix = this.map_ani_ofs_tbl[idx][pmode][ii][1];

                            if (ani_code == code)
                            {
                                ani_frame = (app.sysTim / anix) % ani_size;
                                if (ani_frame != 0)
                                {
                                    code = this.map_ani_ofs_tbl[idx][pmode][ii][ani_frame + 1];
                                    break;
                                }
                            }
                        }
                    }

                    if (put_mode == 0)
                    {
                        this.drawImageMap(app, code, x, y, ofs_x, ofs_y, nokori_x, nokori_y);
                    }
                    else if (put_mode == 999)
                    {
                        this.drawImageMapSml(app, code, x, y, ofs_x, ofs_y, nokori_x, nokori_y);
                    }
                    else
                    {
                        // Overlay tiles are drawn only at non-negative cell indices.
                        if (sx >= 0 && sy >= 0 && code != -1)
                        {
                            if (put_mode == 1 && code >= this.map_kabuse_start_tbl[app.null_parts_map_num] * KEY_DIR_3)
                            {
                                this.drawImageMapUP(app, code, x, y, ofs_x, ofs_y, nokori_x, nokori_y);
                            }
                            else if (put_mode == 2 && code < this.map_kabuse_start_tbl[app.null_parts_map_num] * KEY_DIR_3)
                            {
                                this.drawImageMapUP(app, code, x, y, ofs_x, ofs_y, nokori_x, nokori_y);
                            }
                            else if (put_mode == 3)
                            {
                                this.drawImageMapUP(app, code, x, y, ofs_x, ofs_y, nokori_x, nokori_y);
                            }
                        }
                    }
                }
                // Only the first row of each column starts partway into a cell.
                ofs_y = 0;

                // The minimap advances by the remaining height divided by zoom, for example 15 px
                // per cell at zoom 4. The trimmed source height of the last row is scaled back up
                // by zoom.
                if (put_mode == 999)
                {
                    y += nokori_y / app.mini_map_zoom;
                    nokori_y = 60;
                    if (y + 60 / app.mini_map_zoom > sizey)
                    {
                        ws = (y + 60 / app.mini_map_zoom) - sizey;
                        ws *= app.mini_map_zoom;
                        nokori_y -= ws;
                    }
                }
                else
                {
                    y += nokori_y;
                    nokori_y = 60;
                    if ((y+60) > sizey)
                    {
                        // Mode 99 ends the column by jumping y to sizey instead of trimming the
                        // last cell.
                        if (put_mode != 99)
                        {
                            ws = (y + 60) - sizey;
                            nokori_y -= ws;
                        }
                        else
                        {
                            y = sizey;
                        }
                    }
                }
            }
            ofs_x = 0;
            if (put_mode == 999)
            {
                x += nokori_x / app.mini_map_zoom;
                nokori_x = 60;
                if (x + 60 / app.mini_map_zoom > sizex)
                {
                    ws = (x + 60 / app.mini_map_zoom) - sizex;
                    ws *= app.mini_map_zoom;

                    nokori_x -= ws;
                }
            }
            else
            {
                x += nokori_x;
                nokori_x = 60;
                if ((x + 60) > sizex)
                {
                    if (put_mode != 99)
                    {
                        ws = (x + 60) - sizex;
                        nokori_x -= ws;
                    }
                    else
                    {
                        x = sizex;
                    }
                }
            }
        }

        //	ポスプロ

        set_tex_pofs(0f);

        // Base-layer drawing sorts and sends every queued sprite request.
        if (put_mode == 0)
        {
            SprReqSort(0, shared_data.spr_req_cnt);
            SprReqTrans(0, shared_data.spr_req_cnt, 0);
        }
        shared_data.sys_flag_3gs = sys_flg;
    }

    /// <summary>
    /// Draws a szx-by-szy-cell minimap at (x, y) around character v2_scr_chr, using the normal
    /// scroll and draw code on temporarily changed scroll fields. Every field changed here is saved
    /// first and restored at the end, after all drawing. The restore must come last because the
    /// markers still read the temporary scr_x/y. A nonzero scr_hensu[451] skips drawing entirely.
    /// </summary>
    void mini_map_write(GameLib app, int x, int y, int szx, int szy)
    {
        int i, j, k, l, m, n, o, p, gx, gy, sizex, sizey, wait, sx, sy;
        int ws, ws2, ws3, ws4;
        int[] vofs_x = new int[2];
        int[] vofs_y = new int[2];

        if (app.scr_hensu[451] != 0) return;

        sizex = app.scr_put_size_x; sizey = app.scr_put_size_y;
        vofs_x[0] = app.v2_scr_ofs_x[0]; vofs_y[0] = app.v2_scr_ofs_y[0];
        vofs_x[1] = app.v2_scr_ofs_x[1]; vofs_y[1] = app.v2_scr_ofs_y[1];
        wait = app.next_sroll_init;

        ws = app.view_x; ws2 = app.view_y;
        ws3 = app.scr_now_x; ws4 = app.scr_now_y;
        i = app.scr_put_dot_size_x; j = app.scr_put_dot_size_y;
        k = app.scr_max_x; l = app.scr_max_y;
        m = app.scr_min_x; n = app.scr_min_y;
        gx = app.add_scr_x; gy = app.add_scr_y;
        o = app.add_scr_x_work; p = app.add_scr_y_work;
        sx = app.scr_x; sy = app.scr_y;

        // View size in cells and pixels is switched to the minimap size.
        app.scr_put_size_x = szx;
        app.scr_put_size_y = szy;
        app.scr_put_dot_size_x = szx * 60;
        app.scr_put_dot_size_y = szy * 60;

        app.add_scr_x = app.add_scr_y = 0;
        app.add_scr_x_work = app.add_scr_y_work = 0;

        app.scr_now_x = app.gchr_x[app.v2_scr_chr] - (app.scr_put_dot_size_x / 2);
        app.scr_now_y = app.gchr_y[app.v2_scr_chr] - (app.scr_put_dot_size_y / 2);

        app.scr_x = app.scr_now_x;
        app.scr_y = app.scr_now_y;

        // The call to gctrl_scroll_map below recentres in mode 1 anyway and clears the add
        // offsets. With next_sroll_init set to 1, gctrl_scr_map_write snaps instead of easing.
        this.gctrl_scroll_base_pos_get(app, app.gchr_x[app.v2_scr_chr], app.gchr_y[app.v2_scr_chr]);

        app.next_sroll_init = 1;

        // Passing the view size as ssize centres maps smaller than the minimap.
        gctrl_scroll_map(app, app.gchr_x[app.v2_scr_chr], app.gchr_y[app.v2_scr_chr], 0, 0, app.scr_put_size_x * 60, app.scr_put_size_y * 60, 1);

        // scr_x/y are copied from scr_now so the draw starts exactly at the recentred position.
        app.scr_x = app.scr_now_x;
        app.scr_y = app.scr_now_y;

        // The 2D draw offset places the minimap at (x-1, y-1) and is reset to 0 right after the
        // draw.
        shared_data.sys_2d_ofs_x = x - 1;
        shared_data.sys_2d_ofs_y = y - 1;

        this.gctrl_scr_map_write(app, 0, 0, 999);

        shared_data.sys_2d_ofs_x = 0;
        shared_data.sys_2d_ofs_y = 0;

        this.SprReqSort(0, shared_data.spr_req_cnt);

        SprReqTrans(0, shared_data.spr_req_cnt, 1);

        {
            int anix, aniy;
            var an = shared_data.fill_tex_no;
            // Marker position: the character's offset from scr_x plus KEY_DIR_16, scaled down by
            // zoom and added to the minimap origin.
            anix = x + (app.gchr_x[app.v2_scr_chr] - app.scr_x + KEY_DIR_16) / app.mini_map_zoom;
            aniy = y + (app.gchr_y[app.v2_scr_chr] - app.scr_y + KEY_DIR_16) / app.mini_map_zoom;
            // Bit 2 of sysTim makes the marker blink: four ticks in colour, then four ticks in
            // colour 0.
            if ((app.sysTim >> 2 & 1) != 0)
            {
                shared_data.fill_tex_no = -1;
                __setColor(app, 0x00ff19e7);
            }
            else
            {
                __setColor(app, 0);
                shared_data.fill_tex_no = -1;
            }

            // A square one scaled cell wide, centred on the marker point.
            _fillRect(anix - (60 / app.mini_map_zoom) / 2, aniy - (60 / app.mini_map_zoom) / 2, 60 / app.mini_map_zoom, 60 / app.mini_map_zoom);

            __setColor(app, 0);
            // Restores the fill texture that was active before the marker was drawn.
            shared_data.fill_tex_no = an;

            // When the current map matches scr_hensu[3868], the cell at (scr_hensu[3869],
            // scr_hensu[3870]) is converted to pixels. It gets an object marker only if it falls
            // inside the minimap view.
            if (app.mapNum == app.scr_hensu[3868])
            {
                var mox = app.scr_hensu[3869] * 60;
                var moy = app.scr_hensu[3870] * 60;
                mox -= app.scr_x;
                moy -= app.scr_y;
                if ((mox + 60 / app.mini_map_zoom) > 0 && mox < app.scr_put_dot_size_x)
                {
                    if ((moy + 60 / app.mini_map_zoom) > 0 && moy < app.scr_put_dot_size_y)
                    {
                        anix = x + mox / app.mini_map_zoom;
                        aniy = y + moy / app.mini_map_zoom;
                        mini_map_obj_pos_draw(app, anix, aniy, 60 / app.mini_map_zoom);
                    }
                }
            }

            // Restores every saved scroll field, so the main view continues as if the minimap had
            // not been drawn.
            app.next_sroll_init = wait;
            app.view_x = ws; app.view_y = ws2;
            app.scr_now_x = ws3; app.scr_now_y = ws4;
            app.scr_put_dot_size_x = i; app.scr_put_dot_size_y = j;
            app.scr_max_x = k; app.scr_max_y = l;
            app.scr_min_x = m; app.scr_min_y = n;
            app.add_scr_x = gx; app.add_scr_y = gy;
            app.add_scr_x_work = o; app.add_scr_y_work = p;
            app.scr_x = sx; app.scr_y = sy;

            app.v2_scr_ofs_x[0] = vofs_x[0]; app.v2_scr_ofs_y[0] = vofs_y[0];
            app.v2_scr_ofs_x[1] = vofs_x[1]; app.v2_scr_ofs_y[1] = vofs_y[1];

            app.scr_put_size_x = sizex; app.scr_put_size_y = sizey;
        }
    }
}

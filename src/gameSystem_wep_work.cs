public partial class gameSystem
{
    /// <summary>
    /// Draws the current frame of pattern-control slot idx and then counts down its frame timer.
    /// The frame's PTN_DRAW entry holds two pattern numbers, each drawn with the slot's image and
    /// cut data, and -1 skips that entry. The timer drops by one on every call, so a frame's length
    /// is counted in draw calls. When it reaches zero, gchr_ptn_ctrl_tbl_set is asked to move the
    /// slot to ptn_idx + 1. Its -1 result gets no extra handling here.
    /// </summary>
    private void gchr_ptn_ctrl_draw(
        gameSystem.GameLib app, 
        int idx, 
        int x, 
        int y, 
        int pri, 
        int alpha, 
        int zoom)
    {
        gameSystem.GCHR_PTN_CTRL ctrl = this.gchr_ptn_ctrl_work[idx];
        gameSystem.PTN_DRAW ptnDraw = ctrl.tbl[(int)ctrl.ptn_idx];
        // Both entries are drawn in array order at the same position, priority, alpha and zoom.
        for (int i = 0; i < 2; i++)
        {
            int ptn = ptnDraw.ptn[i];
            if (ptn != -1)
            {
                this.gchr_ptn_draw(app, ctrl.img, ctrl.cut, ptn, x, y, pri, alpha, zoom);
            }
        }
        ctrl.ptn_cnt -= 1;
        // The && short-circuits, so the table advances only once the counter is at or below zero.
        // A counter already at 1 hits 0 on this call and advances at once.
        if (ctrl.ptn_cnt <= 0 && 
            this.gchr_ptn_ctrl_tbl_set(app, idx, ctrl.ptn_idx + 1) == -1)
        {
        }
    }
    /// <summary>
    /// Draws a flashing marker of three nested filled squares at (wx, wy) with outer side ww. The
    /// colour set changes over time with sysTim.
    /// </summary>
    private void mini_map_obj_pos_draw(
        gameSystem.GameLib app, 
        int wx, 
        int wy, 
        int ww)
    {
        int i = 0;
        int phase = 0;
        int step = 0;
        // Each row is one flash phase and gives the outer, middle and inner square colours in that
        // order.
        int[][] colors = new int[][]
        {
            new int[] { 16711680, 16777215, 16744833 },
            new int[]{ 16744833, 16744833, 16777215 },
            new int[]{ 16777215, 16711680, 16744833 },
            new int[]{ 16744833, 16744833, 16711680 }
        };
        // sysTim is shifted down by 2, so the phase changes every 4 ticks and the four rows repeat
        // every 16 ticks. For example, sysTim 22 gives 22 >> 2 = 5, and 5 % 4 = 1, which selects
        // the second row.
        phase = (int)(((long)app.sysTim >> 2) % 4L);
        // The inset is a sixth of the outer side, rounded down. For example, ww 18 gives step 3,
        // so the squares are 18 wide at wx, 12 wide at wx+3 and 6 wide at wx+6. Any ww below 6
        // would give 0, so the step is clamped to 1.
        step = ww / 3 / 2;
        if (step <= 0)
        {
            step = 1;
        }
        this.__setColor(app, (int)colors[phase][0]);
        this._fillRect(wx, wy, ww, ww);
        for (i = 0; i < 2; i++)
        {
            wx += step;
            wy += step;
            // The square shrinks by one step on each side. A result of 0 or less is clamped to 1,
            // so a small marker still draws a 1-pixel inner square.
            ww -= step * 2;
            if (ww <= 0)
            {
                ww = 1;
            }
            this.__setColor(app, (int)colors[phase][i + 1]);
            this._fillRect(wx, wy, ww, ww);
        }
    }
    /// <summary>
    /// Returns the pause state to mode 0 with the kill flag cleared. It goes through
    /// scr_go_pause_req so both fields are set together.
    /// </summary>
    private void scr_go_pause_init(gameSystem.GameLib app)
    {
        this.scr_go_pause_req(app, 0);
    }
    /// <summary>
    /// Mode 2 is a kill request and not a real mode. It only raises the kill flag, leaving the
    /// current mode in place so the next scr_go_pause_shop_exec sees the flag and shuts down. Any
    /// other value becomes the mode, and the kill flag is cleared.
    /// </summary>
    private void scr_go_pause_req(
        gameSystem.GameLib app, 
        int mode)
    {
        if (mode == 2)
        {
            app.scr_go_pause_kill = 1;
        }
        else
        {
            app.scr_go_pause_mode = (short)mode;
            app.scr_go_pause_kill = 0;
        }
    }
    /// <summary>
    /// Meant to run once per frame. Only mode 1 does any work, which is to drive the shop through
    /// scr_go_pause_shop_exec. Every other mode returns at once.
    /// </summary>
    private void scr_go_pause_ctrl(
        gameSystem.GameLib app)
    {
        short mode = app.scr_go_pause_mode;
        if (mode != 1)
        {
            return;
        }
        this.scr_go_pause_shop_exec(app);
    }
    /// <summary>
    /// A pending kill request clears scr_hensu[464], resets the pause state and zeroes both chg_key
    /// flags. Otherwise sftKeyChg is set to 3 and select_shop_item runs with the value in
    /// scr_hensu[464]. When that value reads 0 after the call, the pause state is reset so the next
    /// frame stops calling the shop.
    /// </summary>
    private void scr_go_pause_shop_exec(
        gameSystem.GameLib app)
    {
        if (app.scr_go_pause_kill != 0)
        {
            app.scr_hensu[464] = 0;
            this.scr_go_pause_init(app);
            app.chg_key_flg = (app.chg_key_flgw = 0L);
        }
        else
        {
            app.sftKeyChg = 3;
            this.select_shop_item(app, app.scr_hensu[464]);
            if (app.scr_hensu[464] == 0)
            {
                this.scr_go_pause_init(app);
            }
        }
    }
    /// <summary>
    /// Allocates the inner rows of the jagged work arrays. It must run before any code indexes
    /// them, and each outer array must already have at least as many rows as its loop bound.
    /// </summary>
    private void gctrl_mem_init(
        gameSystem.GameLib app)
    {
        int i;
        for (i = 0; i < 190; i++)
        {
            app.gchr_height[i] = new sbyte[4];
        }
        for (i = 0; i < KEY_DIR_SC_UP; i++)
        {
            app.ply_pos_buf[i] = new short[2];
        }
        // The four map grids are square, SYS_KEY_BUTTON_ON cells on each side, and are indexed
        // [x][y], as map_ptn_no_get reads them.
        for (i = 0; i < SYS_KEY_BUTTON_ON; i++)
        {
            app.map_data[i] = new int[SYS_KEY_BUTTON_ON];
            app.map_data_put[i] = new int[SYS_KEY_BUTTON_ON];
            app.map_atr_cnt[i] = new sbyte[SYS_KEY_BUTTON_ON];
            app.map_dat_height[i] = new sbyte[SYS_KEY_BUTTON_ON];
        }
        for (i = 0; i < 8; i++)
        {
            this.spc_key_buff[i] = new long[6];
        }
    }
    /// <summary>
    /// Reads up to 524288 bytes of fname into the shared any_buff work buffer. On a positive size
    /// it records that buffer and the size in slot 0 and returns 0. Otherwise it returns -1. The
    /// stored value is the array reference itself, so anything that later writes to any_buff
    /// changes what file_cash_buff_get returns.
    /// </summary>
    private int file_cash_set(string fname)
    {
        int result = 0;
        int size = 0;
        sbyte[] any_buff = Glb.Wk.game_system.gameLibWork.any_buff;
        size = this.file_read(fname, any_buff, 0, 524288);
        result = -1;
        if (size > 0)
        {
            result = 0;
            this.file_cash_buff = any_buff;
            this.file_cash_buff_size[result] = size;
        }
        return result;
    }
    /// <summary>
    /// fidx is not read: the one cached buffer set by file_cash_set is returned for any index.
    /// </summary>
    private sbyte[] file_cash_buff_get(int fidx)
    {
        sbyte[] result = this.file_cash_buff;
        return result;
    }
    /// <summary>
    /// Only slot 0 is ever written by file_cash_set, so other indices return whatever the array
    /// held before.
    /// </summary>
    private int file_cash_size_get(int fidx)
    {
        return this.file_cash_buff_size[fidx];
    }
    /// <summary>
    /// Returns the tile pattern at pixel position (x, y) for one map layer. Layer 0 reads
    /// map_data_put, layer 1 reads map_ex_data and any other layer reads map_ex2_data. Positions
    /// outside the current scroll bounds give 0. If the current map's image set has an animation
    /// table for the layer, a matching pattern may then be swapped for its current animation frame.
    /// </summary>
    private int map_ptn_no_get(
        gameSystem.GameLib app, 
        int x, 
        int y, 
        int layer)
    {
        int minX = 0;
        int minY = 0;
        int maxX = 0;
        int maxY = 0;
        // 9999 is the marker for no animation table. It is replaced only when the table lookup
        // below succeeds.
        int aniIdx = 9999;
        // Bounds are converted to 60-pixel cells. The minimum is inclusive and the maximum
        // exclusive in the range check below.
        minX = app.scr_min_x / 60;
        maxX = app.scr_max_x / 60;
        minY = app.scr_min_y / 60;
        maxY = app.scr_max_y / 60;
        int pngIdx = this.gctrl_map_png_idx_get(app);
        // The table is used only if the image-set index is valid and the layer's first row does
        // not start with -1.
        if (pngIdx >= 0 && pngIdx < map_ani_ofs_tbl.Length && 
            map_ani_ofs_tbl[pngIdx][layer][0][0] != -1)
        {
            aniIdx = pngIdx;
        }
        // Pixel to cell by integer division. For example, x 125 becomes cell 2.
        x /= 60;
        y /= 60;
        int ptnNo;
        if (y >= minY && y < maxY && x >= minX && x < maxX)
        {
            if (layer == 0)
            {
                // Only the low 16 bits are the pattern number, and the upper bits are dropped.
                ptnNo = (app.map_data_put[x][y] & 65535);
            }
            else if (layer == 1)
            {
                ptnNo = app.map_ex_data[x][y];
                // -1 marks an empty cell and is kept unchanged, since masking would turn it into
                // 65535.
                if (ptnNo != -1)
                {
                    ptnNo &= 65535;
                }
            }
            else
            {
                ptnNo = app.map_ex2_data[x][y];
                if (ptnNo != -1)
                {
                    ptnNo &= 65535;
                }
            }
        }
        else
        {
            ptnNo = 0;
        }
        if (aniIdx != 9999)
        {
            // Each row reads [source pattern, wait, alt frame 1, alt frame 2, ...], and frameNum
            // counts the source plus its alternates. For example, the row {10, 8, 11, 12} gives
            // frameNum 3. At sysTim 20, 20 / 8 = 2 and 2 % 3 = 2, so pattern 10 becomes row[3],
            // which is 12. wait is a divisor, so rows need it nonzero.
            for (int i = 0; i < map_ani_ofs_tbl[aniIdx][layer].Length; i++)
            {
                int frameNum = map_ani_ofs_tbl[aniIdx][layer][i].Length - 2 + 1;
                int srcPtn = map_ani_ofs_tbl[aniIdx][layer][i][0];
                int wait = map_ani_ofs_tbl[aniIdx][layer][i][1];
                if (srcPtn == ptnNo)
                {
                    int frame = app.sysTim / wait % frameNum;
                    // Frame 0 keeps the source pattern. The scan then continues instead of
                    // breaking, so a later row with the same source can still apply.
                    if (frame != 0)
                    {
                        ptnNo = map_ani_ofs_tbl[aniIdx][layer][i][2 + frame - 1];
                        break;
                    }
                }
            }
        }
        return ptnNo;
    }
    /// <summary>
    /// Finds the image-set group for the current map. The map's entry [1] in map_atr_file_table,
    /// indexed by scr_hensu[460], is compared against every name in map_png_name_tbl. The outer
    /// index of the first match is returned, or -1 when nothing matches.
    /// </summary>
    private int gctrl_map_png_idx_get(gameSystem.GameLib app)
    {
        int result = -1;
        for (int i = 0; i < gameSystem.map_png_name_tbl.Length; i++)
        {
            for (int j = 0; j < gameSystem.map_png_name_tbl[i].Length; j++)
            {
                if (map_atr_file_table[(int)app.scr_hensu[460]][1] == 
                    gameSystem.map_png_name_tbl[i][j])
                {
                    result = i;
                    // Setting i past the end makes the outer loop stop as well once the inner
                    // break runs.
                    i = gameSystem.map_png_name_tbl.Length;
                    break;
                }
            }
        }
        return result;
    }
    private void ship_btn_ctrl_init(
        gameSystem.GameLib app)
    {
        app.ship_btn_ctrl_typ = 0;
    }
    /// <summary>
    /// Sets ship_btn_ctrl_typ, which select_btn_typ_get later turns into a button graphic. Work is
    /// done only while scr_hensu[460] (the value map_num_get returns) is 0 or less. Otherwise a
    /// non-zero type is reset to 0.
    /// </summary>
    private void ship_btn_ctrl(gameSystem.GameLib app, int tid)
    {
        if (app.scr_hensu[460] <= 0)
        {
            // The ride state is the low byte of scr_flg[KEY_DIR_23]. The type starts at 0 and
            // stays 0 unless a case below sets it.
            int ride = app.scr_flg[KEY_DIR_23] & 255;
            app.ship_btn_ctrl_typ = 0;
            if (ride == 0)
            {
                // With ride 0, tid 2 gives type 2 and tids 1 and 3 both give type 3. Any other tid
                // leaves 0.
                if (tid == 2)
                {
                    app.ship_btn_ctrl_typ = 2;
                }
                else if (tid == 1)
                {
                    app.ship_btn_ctrl_typ = 3;
                }
                else if (tid == 3)
                {
                    app.ship_btn_ctrl_typ = 3;
                }
            }
            else if (ride == 1)
            {
                // For rides 1, 2 and 5, type 1 is set only when the matching oriru check returns
                // non-zero. Other ride values leave 0.
                if (this.ship_oriru_chk(app) != 0)
                {
                    app.ship_btn_ctrl_typ = 1;
                }
            }
            else if (ride == 2)
            {
                if (this.airship_oriru_chk(app, 2) != 0)
                {
                    app.ship_btn_ctrl_typ = 1;
                }
            }
            else if (ride == 5)
            {
                if (this.rikka_oriru_chk(app, 2) != 0)
                {
                    app.ship_btn_ctrl_typ = 1;
                }
            }
        }
        else if (app.ship_btn_ctrl_typ != 0)
        {
            app.ship_btn_ctrl_typ = 0;
        }
    }
    /// <summary>
    /// Picks the select-button graphic for select_btn_draw. The base is 1 when sys_save[KEY_DIR_14]
    /// is above 1 and sys_save[KEY_DIR_17] is 0, and 0 otherwise. Ride 2 with ship type 1 gives 5,
    /// and rides 1 or 5 with ship type 1 give 7. For rides 1, 2 and 5 with any other ship type, the
    /// base stays. Other rides give 2 for ship type 2 and 6 for ship type 3. Results range from 0
    /// to 7.
    /// </summary>
    private int select_btn_typ_get(
        gameSystem.GameLib app)
    {
        int btnTyp = 0;
        if (app.sys_save[KEY_DIR_14] > 1 && app.sys_save[KEY_DIR_17] == 0)
        {
            btnTyp = 1;
        }
        int ride = app.scr_flg[KEY_DIR_23] & 255;
        if (ride == 2)
        {
            if (app.ship_btn_ctrl_typ == 1)
            {
                btnTyp = 5;
            }
        }
        else if (ride == 1)
        {
            if (app.ship_btn_ctrl_typ == 1)
            {
                btnTyp = 7;
            }
        }
        else if (ride == 5)
        {
            if (app.ship_btn_ctrl_typ == 1)
            {
                btnTyp = 7;
            }
        }
        else if (app.ship_btn_ctrl_typ == 2)
        {
            btnTyp = 2;
        }
        else if (app.ship_btn_ctrl_typ == 3)
        {
            btnTyp = 6;
        }
        return btnTyp;
    }
    /// <summary>
    /// Draws the select button chosen by select_btn_typ_get at (wx, wy). Type 1 uses font texture 1
    /// while the select bit is held and no flip is pending, and texture 0 otherwise. Types 2 to 7
    /// draw a base cell and then one of two overlay cells. Type 0 and types mapped to -1 draw
    /// nothing.
    /// </summary>
    private void select_btn_draw(
        gameSystem.GameLib app, 
        int btnTyp, 
        int wx, 
        int wy, 
        int alpha)
    {
        int tex;
        int pressed = 0;
        if (app.not_flip_cnt == 0 && 
            (app.joy & gameSystem._KEY_DIR_SELECT) != 0L)
        {
            pressed = 1;
        }
        if (btnTyp == 1)
        {
            if (pressed != 0)
            {
                tex = shared_data.sys_tex_font[1];
            }
            else
            {
                tex = shared_data.sys_tex_font[0];
            }
            this.SprReqSub(tex, wx, wy, 0, 0, 
                128, 128, 0, 0, 100, 100, 
                0, -1, 0, alpha, 100);
        }
        else if (btnTyp != 0)
        {
            // Indexed by btnTyp, so valid types are 0 to 7. Types 2 and 6 give overlay 0, the
            // 128x128 cell at (0,128). Types 5 and 7 give overlay 1, the cell at (128,128).
            int[] btnPtnTbl = new int[]
            {
                -1,
                -1,
                0,
                -1,
                -1,
                1,
                0,
                1
            };
            tex = btnPtnTbl[btnTyp];
            if (tex != -1)
            {
                this.SprReqSub(shared_data.sys_tex_font[0], wx, wy, 
                    0, 0, 128, 128, 0, 0, 100, 100, 
                    0, -1, 0, alpha, 100);
                if (tex == 0)
                {
                    this.SprReqSub(shared_data.sys_tex_font[0], wx, wy, 
                        0, 128, 128, 128, 0, 0, 100, 100, 
                        0, -1, 0, alpha, 100);
                }
                else
                {
                    this.SprReqSub(shared_data.sys_tex_font[0], wx, wy, 
                        128, 128, 128, 128, 0, 0, 100, 100, 
                        0, -1, 0, alpha, 100);
                }
            }
        }
    }
    /// <summary>
    /// Classifies hit into a walk-attribute group. hit must be above atrWlk[KEY_DIR_8]. The groups
    /// are then tried in a fixed order: indices 8, 9, 10, 11, KEY_DIR_SC_UP, KEY_DIR_SC_DN, 14 and
    /// KEY_DIR_1 to KEY_DIR_5. The result is the position (0 to 11) of the first group whose atrWlk
    /// limit is at least hit and whose atrWlkCnt is positive. For example, with atrWlk[KEY_DIR_8]
    /// 100, atrWlk[8] 120 with count 0 and atrWlk[9] 150 with count 2, a hit of 130 returns 1. A
    /// hit that fails every test returns -1.
    /// </summary>
    public int map_hit_grp_chk(
        gameSystem.GameLib app, 
        int hit)
    {
        if (hit > app.atrWlk[gameSystem.KEY_DIR_8])
        {
            if (hit <= app.atrWlk[8] && 
                app.atrWlkCnt[8] > 0)
            {
                return 0;
            }
            if (hit <= app.atrWlk[9] && 
                app.atrWlkCnt[9] > 0)
            {
                return 1;
            }
            if (hit <= app.atrWlk[10] && 
                app.atrWlkCnt[10] > 0)
            {
                return 2;
            }
            if (hit <= app.atrWlk[11] && 
                app.atrWlkCnt[11] > 0)
            {
                return 3;
            }
            if (hit <= app.atrWlk[gameSystem.KEY_DIR_SC_UP] && 
                app.atrWlkCnt[gameSystem.KEY_DIR_SC_UP] > 0)
            {
                return 4;
            }
            if (hit <= app.atrWlk[gameSystem.KEY_DIR_SC_DN] && 
                app.atrWlkCnt[gameSystem.KEY_DIR_SC_DN] > 0)
            {
                return 5;
            }
            if (hit <= app.atrWlk[14] && 
                app.atrWlkCnt[14] > 0)
            {
                return 6;
            }
            if (hit <= app.atrWlk[gameSystem.KEY_DIR_1] && 
                app.atrWlkCnt[gameSystem.KEY_DIR_1] > 0)
            {
                return 7;
            }
            if (hit <= app.atrWlk[gameSystem.KEY_DIR_2] && 
                app.atrWlkCnt[gameSystem.KEY_DIR_2] > 0)
            {
                return 8;
            }
            if (hit <= app.atrWlk[gameSystem.KEY_DIR_3] && 
                app.atrWlkCnt[gameSystem.KEY_DIR_3] > 0)
            {
                return 9;
            }
            if (hit <= app.atrWlk[gameSystem.KEY_DIR_4] && 
                app.atrWlkCnt[gameSystem.KEY_DIR_4] > 0)
            {
                return 10;
            }
            if (hit <= app.atrWlk[gameSystem.KEY_DIR_5] && 
                app.atrWlkCnt[gameSystem.KEY_DIR_5] > 0)
            {
                return 11;
            }
        }
        return -1;
    }
    /// <summary>
    /// scr_hensu[460] is the same value that ship_btn_ctrl and gctrl_map_png_idx_get read as the
    /// current map.
    /// </summary>
    public int map_num_get(
        gameSystem.GameLib app)
    {
        return (int)app.scr_hensu[460];
    }
    /// <summary>
    /// Returns the whole flag word, without the low-byte mask that ship_btn_ctrl and
    /// select_btn_typ_get apply.
    /// </summary>
    public int get_ride_num(
        gameSystem.GameLib app)
    {
        return app.scr_flg[KEY_DIR_23];
    }
    /// <summary>
    /// Shifts every stored route point when the view wraps. Flag bit 1 or 4 shifts X and bit 2 or 8
    /// shifts Y; bit 1 wins over 4 and bit 2 over 8. Each shift is twice norisiro toward the move
    /// plus a full scr_max extent the other way. For example, flag 1 with norisiro 3 and scr_max_x
    /// 1200 gives -6 + 1200, so every stored x gains 1194. The route target is then asked for again
    /// from the player's position.
    /// </summary>
    public void route_search_loop(
        gameSystem.GameLib app, 
        int flg, 
        int norisiro)
    {
        // When sys_save[KEY_DIR_14] is 1, nothing is shifted or looked up.
        if (app.sys_save[KEY_DIR_14] == 1)
        {
            return;
        }
        int ofsX = 0;
        int ofsY = 0;
        int moveX = 0;
        int moveY = 0;
        norisiro *= 2;
        if ((flg & 1) != 0)
        {
            moveX = -norisiro;
            ofsX = app.scr_max_x;
        }
        else if ((flg & 4) != 0)
        {
            moveX = norisiro;
            ofsX = -app.scr_max_x;
        }
        if ((flg & 2) != 0)
        {
            moveY = -norisiro;
            ofsY = app.scr_max_y;
        }
        else if ((flg & 8) != 0)
        {
            moveY = norisiro;
            ofsY = -app.scr_max_y;
        }
        // A target x of -1 means no route is stored, so nothing is moved. The target and start
        // points move together. The display, old and correction points each keep their -1 marker
        // and are shifted only when set.
        if (app.ply_next_pos_x == -1)
        {
            return;
        }
        app.ply_next_pos_x += (short)(moveX + ofsX);
        app.ply_next_pos_y += (short)(moveY + ofsY);
        app.ply_next_pos_start_x += (short)(moveX + ofsX);
        app.ply_next_pos_start_y += (short)(moveY + ofsY);
        if (app.ply_next_pos_disp_x != -1)
        {
            app.ply_next_pos_disp_x += (short)(moveX + ofsX);
            app.ply_next_pos_disp_y += (short)(moveY + ofsY);
        }
        if (app.ply_next_pos_old_x != -1)
        {
            app.ply_next_pos_old_x += (short)(moveX + ofsX);
            app.ply_next_pos_old_y += (short)(moveY + ofsY);
        }
        if (app.ply_next_hosei_x != -1)
        {
            app.ply_next_hosei_x += (short)(moveX + ofsX);
            app.ply_next_hosei_y += (short)(moveY + ofsY);
        }
        int nextX = 0;
        int nextY = 0;
        Pnt.Point2D pos = new Pnt.Point2D(0, 0);
        pos = GSYS.next_map_posi_get(
            (int)app.gchr_x[(int)app.plyIdx], 
            (int)app.gchr_y[(int)app.plyIdx], 
            (int)app.ply_next_pos_disp_x, 
            (int)app.ply_next_pos_disp_y, 
            (int)app.ply_next_talk_id);
        // A negative x from next_map_posi_get carries a position with both coordinates negated. It
        // is flipped back and passed to ply_next_pos_set with -2 after the target and display
        // points are cleared, and the lookup below is skipped.
        if (pos.x < 0)
        {
            pos.x *= -1;
            pos.y *= -1;
            app.ply_next_pos_x = -1;
            app.ply_next_pos_y = -1;
            this.ply_next_pos_set(app, pos.x, pos.y, -2);
            app.ply_next_pos_disp_x = -1;
            app.ply_next_pos_disp_y = -1;
            return;
        }
        // Otherwise next_map_posi_ctrl gives the new target, and only the target x/y are
        // overwritten.
        pos = GSYS.next_map_posi_ctrl(
            (int)app.gchr_x[(int)app.plyIdx], 
            (int)app.gchr_y[(int)app.plyIdx]);
        nextX = pos.x;
        nextY = pos.y;
        app.ply_next_pos_x = (short)nextX;
        app.ply_next_pos_y = (short)nextY;
    }
    private void sys_dialog_ctrl_init(
        gameSystem.GameLib app)
    {
        this.sys_dialog_titile = string.Empty;
        this.sys_dialog_msg = string.Empty;
    }
    /// <summary>
    /// Shows a queued dialog once. A non-empty title is copied to diaStr and the message to
    /// diaSubStr, and dialog runs. Afterwards every joypad field is zeroed and sys_key_init is
    /// called, so keys held while the dialog was up do not act on the next frame. Clearing the
    /// title stops a repeat; the message is left in place.
    /// </summary>
    private void sys_dialog_ctrl(
        gameSystem.GameLib app)
    {
        if (this.sys_dialog_titile != string.Empty)
        {
            app.diaStr = this.sys_dialog_titile;
            app.diaSubStr = this.sys_dialog_msg;
            this.dialog(app, string.Empty);
            app.joy = (app.joyTrg = (app.joyOld = (app.joyCnt = (app.joyCntPad = (app.joyCntPadCnt = (app.joy_wait = (app.joy_mem = (app.joyPad = 0L))))))));
            this.sys_key_init(-1, -1);
            this.sys_dialog_titile = string.Empty;
        }
    }
    private void sys_dialog_req(
        gameSystem.GameLib app, 
        string title, 
        string msg)
    {
    }
    /// <summary>
    /// Gives each menu level a three-slot delegate row: [0] control, [1] draw, [2] return. It must
    /// run before menu_work_init, add_menu or menu_exec, since those index the rows without
    /// allocating them.
    /// </summary>
    private void menu_init()
    {
        for (int i = 0; i < this.menu_func_tbl.Length; i++)
        {
            this.menu_func_tbl[i] = new gameSystem.Delegate[3];
        }
        this.delegate_idx = 0;
        this.menu_ret_snd_cancel_flg = 0;
        this.menu_ret_cancel_flg = 0;
        this.menu_ret_req_flg = 0;
    }
    /// <summary>
    /// Empties every row and the stack counter while keeping the rows allocated by menu_init.
    /// </summary>
    private void menu_work_init()
    {
        for (int i = 0; i < this.menu_func_tbl.Length; i++)
        {
            this.menu_func_tbl[i][0] = null;
            this.menu_func_tbl[i][1] = null;
            this.menu_func_tbl[i][2] = null;
        }
        this.delegate_idx = 0;
        this.menu_ret_snd_cancel_flg = 0;
        this.menu_ret_cancel_flg = 0;
        this.menu_ret_req_flg = 0;
    }
    /// <summary>
    /// Pushes a menu onto the stack. The push is silently ignored when the stack is full or the
    /// next row still holds a control delegate.
    /// </summary>
    private void add_menu(
        gameSystem.Delegate func_ctrl, 
        gameSystem.Delegate func_draw, 
        gameSystem.Delegate func_ret)
    {
        if (this.delegate_idx < this.menu_func_tbl.Length && 
            this.menu_func_tbl[this.delegate_idx][0] == null)
        {
            this.menu_func_tbl[this.delegate_idx][0] = func_ctrl;
            this.menu_func_tbl[this.delegate_idx][1] = func_draw;
            this.menu_func_tbl[this.delegate_idx][2] = func_ret;
            this.delegate_idx++;
        }
    }
    /// <summary>
    /// Pops the top menu without calling its return delegate. An empty stack is left unchanged.
    /// </summary>
    private void kill_menu()
    {
        if (this.delegate_idx > 0)
        {
            this.menu_func_tbl[this.delegate_idx - 1][0] = null;
            this.menu_func_tbl[this.delegate_idx - 1][1] = null;
            this.menu_func_tbl[this.delegate_idx - 1][2] = null;
            this.delegate_idx--;
        }
    }
    /// <summary>
    /// Calls delegate idx (0 control, 1 draw, 2 return) of the top menu only, after recording idx
    /// in menu_func_exec_idx. idx must be 0 to 2. An empty stack does nothing.
    /// </summary>
    private void menu_exec(
        gameSystem.GameLib app, 
        int idx)
    {
        if (this.delegate_idx > 0)
        {
            this.menu_func_exec_idx = idx;
            this.menu_func_tbl[this.delegate_idx - 1][idx](app);
        }
    }
    private void kill_menu_all()
    {
        while (this.delegate_idx > 0)
        {
            this.kill_menu();
        }
    }
    /// <summary>
    /// Unwinds the stack through each level's return delegate. The loop ends only if every return
    /// delegate lowers delegate_idx, for example by calling kill_menu. Then bit 16 of mnuFlg is
    /// cleared (&amp; -17), a map redraw is requested and both soft-key modes are reset.
    /// </summary>
    private void kill_menu_ret_all(
        gameSystem.GameLib app)
    {
        while (this.delegate_idx > 0)
        {
            this.menu_func_tbl[this.delegate_idx - 1][2](app);
        }
        app.mnuFlg = (byte)((int)app.mnuFlg & -17);
        app.map_rewrite_flg = 1;
        app.sftKeyChg = 0;
        app.sftKeyChg2 = 0;
    }
    private void para_num_draw(
        gameSystem.GameLib app, 
        int val, 
        int cmp_val, 
        int x, 
        int y, 
        int size)
    {
        int mode = 0;
        // Draws the size of val - cmp_val, with mode 1 for a fall and 2 for a rise. For example, 12
        // against 15 draws 3 in mode 1. When the two are equal, val itself is drawn in mode 0.
        if (val - cmp_val < 0)
        {
            mode = 1;
            val = cmp_val - val;
        }
        else if (val - cmp_val > 0)
        {
            mode = 2;
            val -= cmp_val;
        }
        this.draw_kazu_img(app, val, 1, x, y, mode, size, 0);
    }
    /// <summary>
    /// Draws the size of the difference between val and cmp_val, or 0 when they are equal. For
    /// example, 20 against 14 draws 6. The direction is not passed on: the caller's mode and ofx go
    /// straight to draw_kazu_str_sub.
    /// </summary>
    private void para_num_str_draw(
        gameSystem.GameLib app, 
        int val, 
        int cmp_val, 
        int x, 
        int y, 
        int size, 
        int mode, 
        int ofx)
    {
        if (val - cmp_val < 0)
        {
            val = cmp_val - val;
        }
        else if (val - cmp_val > 0)
        {
            val -= cmp_val;
        }
        else
        {
            val = 0;
        }
        this.draw_kazu_str_sub(app, val, 1, x, y, size, mode, ofx);
    }
    /// <summary>
    /// Same size rule as para_num_str_draw, but the image style marks the direction: 7 for a fall
    /// and 6 for a rise. For example, 5 against 9 draws 4 in style 7. Equal values draw 0 in style
    /// 0.
    /// </summary>
    private void para_num_img_draw(
        gameSystem.GameLib app, 
        int val, 
        int cmp_val, 
        int x, 
        int y, 
        int size, 
        int ofx)
    {
        int mode = 0;
        if (val - cmp_val < 0)
        {
            mode = 7;
            val = cmp_val - val;
        }
        else if (val - cmp_val > 0)
        {
            mode = 6;
            val -= cmp_val;
        }
        else
        {
            mode = 0;
            val = 0;
        }
        this.draw_kazu_img_sub(app, val, 1, x, y, 100, 100, mode, size, ofx, 0, 0);
    }
    /// <summary>
    /// Draws a menu bust pattern for chr, or def_ptn when that is non-zero, and optionally
    /// registers it as a touch key. Nothing is drawn while the pattern's image slot in all_img
    /// reads -1. The gray level starts at 100. gray_flg 1 uses KEY_DIR_ANA_ALL. gray_flg 2 or 3
    /// takes the battle colour percentage when in battle outside phases 8 and 9, and 3 then scales
    /// that by KEY_DIR_ANA_ALL / 100.
    /// </summary>
    private void menu_bup_draw_sub(
        gameSystem.GameLib app, 
        int x, 
        int y, 
        int chr, 
        int mode, 
        int hyoujyou, 
        int gray_flg, 
        int ofs_w, 
        int sin, 
        int key = 0, 
        int cen_flg = 0, 
        int def_ptn = 0, 
        int def_face_ptn = 0)
    {
        int gray = 100;
        int zoom = 100;
        int ptn = 0;
        int imgIdx = 0;
        if (def_ptn == 0)
        {
            ptn = (int)this.menu_bup_start_tbl[chr];
        }
        else
        {
            ptn = def_ptn;
        }
        imgIdx = app.all_idx[ptn];
        if (shared_data.all_img[imgIdx] == -1)
        {
            return;
        }
        if (gray_flg == 1)
        {
            gray = KEY_DIR_ANA_ALL;
        }
        else if (gray_flg >= 2)
        {
            if (app.battle_flg && app.btl_pha != 8 && app.btl_pha != 9)
            {
                gray = this.b_icade_col_par_get();
            }
            if (gray_flg == 3)
            {
                gray = gray * KEY_DIR_ANA_ALL / 100;
            }
        }
        // all_ptn keeps 4 values per pattern. With cen_flg set, half of the third value is
        // subtracted from x so the pattern is centred on the given x.
        int ptnOfs = ptn * 4;
        if (cen_flg != 0)
        {
            x -= (int)(app.all_ptn[ptnOfs + 2] / 2);
        }
        this.draw_ptn_sub2(app, ptn, x, y, 
            zoom, zoom, 0, 100, gray, ofs_w / -2, 0, 
            ofs_w, 0, 0, 0);
        // A non-zero key registers a key area over the drawn pattern, using the x after any
        // centring and the pattern's own width and height.
        if (key != 0)
        {
            this.sys_key_req(key, x, y, 
                this.get_ptn_width(app, ptn), 
                this.get_ptn_height(app, ptn), 1, 2);
        }
    }
    /// <summary>
    /// Draws a status bust from stat_bup_start_tbl. Characters 5 and 6 use the base pattern. Every
    /// other character uses the pattern KEY_DIR_ANA_ALL4 further on. Nothing is drawn while the
    /// image slot reads -1.
    /// </summary>
    private void menu_bup_draw(
        gameSystem.GameLib app, 
        int x, 
        int y, 
        int chr, 
        int hyoujyou, 
        int tere, 
        int alpha)
    {
        int imgIdx = 0;
        int ptn = (int)this.stat_bup_start_tbl[chr];
        imgIdx = app.all_idx[ptn];
        if (shared_data.all_img[imgIdx] == -1)
        {
            return;
        }
        if (chr != 5 && chr != 6)
        {
            this.draw_ptn_sub2(app, ptn + KEY_DIR_ANA_ALL4, x, y, 100, 100, 0, alpha, 100, 0, 0, 0, 0, 0, 0);
            return;
        }
        this.draw_ptn_sub2(app, ptn, x, y, 100, 100, 0, alpha, 100, 0, 0, 0, 0, 0, 0);
    }
    /// <summary>
    /// Checks whether running the draw play_num times could push any seed item past 99. Seed pairs
    /// are collected from gatya_seed_item_tbl[mode] for entries whose gatya_rare_tbl[3][mode] value
    /// is positive. The result is 0 when nothing overflows. Otherwise it is the first overflowing
    /// item number OR'd with the overflow count shifted left by KEY_DIR_2.
    /// </summary>
    private int get_have_seed_max(
        gameSystem.GameLib app, 
        int mode, 
        int play_num)
    {
        int firstItem = 0;
        int[,] seedMax = new int[KEY_DIR_ANA_ALL, 2];
        for (int i = 0; i < seedMax.GetLength(0); i++)
        {
            seedMax[i, 0] = -1;
            seedMax[i, 1] = 0;
        }
        for (int j = 0; j < gatya_seed_item_tbl[mode].Length; j++)
        {
            if (gatya_rare_tbl[3][mode][j] > 0)
            {
                for (int k = 0; k < gatya_seed_item_tbl[mode][j].Length; k++)
                {
                    // Each innermost array is a flat list of (item, count) pairs, so m steps by 2.
                    for (int m = 0; m < gatya_seed_item_tbl[mode][j][k].Length; m += 2)
                    {
                        for (int n = 0; n < seedMax.GetLength(0); n++)
                        {
                            // Slots are scanned in order. The pair goes into the first slot that
                            // holds the same item with a smaller count, which raises that count,
                            // or that is still free (-1). If all KEY_DIR_ANA_ALL slots are taken,
                            // the pair is dropped.
                            if ((seedMax[n, 0] == gatya_seed_item_tbl[mode][j][k][m] && 
                                seedMax[n, 1] < gatya_seed_item_tbl[mode][j][k][m + 1]) || 
                                (seedMax[n, 0] != gatya_seed_item_tbl[mode][j][k][m] && seedMax[n, 0] == -1))
                            {
                                seedMax[n, 0] = gatya_seed_item_tbl[mode][j][k][m];
                                seedMax[n, 1] = gatya_seed_item_tbl[mode][j][k][m + 1];
                                break;
                            }
                        }
                    }
                }
            }
        }
        int overCount = 0;
        for (int l = 0; l < seedMax.GetLength(0); l++)
        {
            if (seedMax[l, 0] != -1)
            {
                int haveNum = this.get_have_item_num(app, seedMax[l, 0], 1);
                // The loop adds the per-draw count once per play. For example, 90 held with count
                // 5 and 2 plays gives 100, which is over 99.
                for (int p = 0; p < play_num; p++)
                {
                    haveNum += seedMax[l, 1];
                }
                if (haveNum > 99)
                {
                    if (firstItem == 0)
                    {
                        firstItem = seedMax[l, 0];
                    }
                    overCount++;
                }
            }
        }
        if (firstItem != 0)
        {
            // For example, two overflowing items with 37 first give (2 << KEY_DIR_2) | 37.
            firstItem = (overCount << gameSystem.KEY_DIR_2 | firstItem);
        }
        return firstItem;
    }
    /// <summary>
    /// Resets the weapon work area. It has 150 eight-value records starting at scr_hensu[2040];
    /// each record's first value -1 marks it free and the other seven are zeroed. The 150
    /// held-weapon entries starting at scr_hensu[1860] are set to -1 (empty).
    /// </summary>
    private void wep_work_init(
        gameSystem.GameLib app)
    {
        int rec;
        for (rec = 0; rec < 150; rec++)
        {
            app.scr_hensu[2040 + 8 * rec] = -1;
            for (int i = 1; i < 8; i++)
            {
                app.scr_hensu[2040 + 8 * rec + i] = 0;
            }
        }
        for (rec = 0; rec < 150; rec++)
        {
            app.scr_hensu[1860 + rec] = -1;
        }
    }
    /// <summary>
    /// Returns the 0-based index of the first free record, or -1 when all 150 are used. The other
    /// weapon calls take 1-based parameter indices, so record rec is parameter index rec + 1.
    /// </summary>
    private int get_empty_wep_work(
        gameSystem.GameLib app)
    {
        int result = -1;
        for (int rec = 0; rec < 150; rec++)
        {
            if (app.scr_hensu[2040 + 8 * rec] == -1)
            {
                result = rec;
                break;
            }
        }
        return result;
    }
    /// <summary>
    /// param_idx is 1-based. Only indices 1 to 150 pass the offset check, and others are ignored.
    /// For example, param_idx 3 gives offset 16 and clears scr_hensu[2056..2063].
    /// </summary>
    private void wep_work_clr(
        gameSystem.GameLib app, 
        int param_idx)
    {
        int ofs = (param_idx - 1) * 8;
        if (ofs >= 0 && ofs < 1200)
        {
            app.scr_hensu[2040 + ofs] = -1;
            for (int i = 1; i < 8; i++)
            {
                app.scr_hensu[2040 + ofs + i] = 0;
            }
        }
    }
    /// <summary>
    /// Counts filled slots among weapon parameters 10 to 13. A slot counts when its value is
    /// positive and not KEY_DIR_8. The count (0 to 4) indexes col_idx_tbl for the name colour.
    /// </summary>
    private int get_wep_slot_num(
        gameSystem.GameLib app, 
        int param_idx)
    {
        int slot = 0;
        int count = 0;
        for (int i = 0; i < 4; i++)
        {
            slot = this.get_wep_param(app, param_idx, 10 + i);
            if (slot > 0 && slot != gameSystem.KEY_DIR_8)
            {
                count++;
            }
        }
        return count;
    }
    /// <summary>
    /// Same counting rule as get_wep_slot_num; the shop colour path uses this one.
    /// </summary>
    private int shop_wep_slot_num(
        gameSystem.GameLib app, 
        int param_idx)
    {
        int slot = 0;
        int count = 0;
        for (int i = 0; i < 4; i++)
        {
            slot = this.get_wep_param(app, param_idx, 10 + i);
            if (slot > 0 && slot != gameSystem.KEY_DIR_8)
            {
                count++;
            }
        }
        return count;
    }
    /// <summary>
    /// Counts slots among parameters 10 to 13 whose value is exactly 0.
    /// </summary>
    private int get_wep_slot_num_empty(
        gameSystem.GameLib app, 
        int param_idx)
    {
        int slot = 0;
        int count = 0;
        for (int i = 0; i < 4; i++)
        {
            slot = this.get_wep_param(app, param_idx, 10 + i);
            if (slot == 0)
            {
                count++;
            }
        }
        return count;
    }
    /// <summary>
    /// Frees weapon records that nothing refers to. It marks the parameter index of each of the 3
    /// equipped items (item numbers 80 to 139 in scr_hensu[675..677], index in
    /// scr_hensu[1855..1857]). It then marks the index of each non-empty held entry. Every occupied
    /// record left unmarked is cleared.
    /// </summary>
    private void wep_work_err_chk(
        gameSystem.GameLib app)
    {
        int[] used = new int[150];
        for (int i = 0; i < 3; i++)
        {
            if (app.scr_hensu[675 + i] >= 80 && 
                app.scr_hensu[675 + i] < 140 && 
                app.scr_hensu[1855 + i] > 0)
            {
                used[(int)app.scr_hensu[1855 + i] - 1] = 1;
            }
        }
        for (int i = 0; i < 150; i++)
        {
            if (app.scr_hensu[1860 + i] != -1)
            {
                // A held entry packs the parameter index in bits 8 to 15 and the item number minus
                // 80 in bits 0 to 7. For example, 773 decodes to index 3 and item 85.
                int paramIdx = (int)((short)(app.scr_hensu[1860 + i] >> 8 & 255));
                if (paramIdx > 0)
                {
                    used[paramIdx - 1] = 1;
                }
            }
        }
        for (int i = 0; i < 150; i++)
        {
            if (app.scr_hensu[2040 + i * 8] != -1)
            {
                int j;
                for (j = 0; j < 150; j++)
                {
                    if (j == i)
                    {
                        if (used[j] == 1)
                        {
                            break;
                        }
                    }
                }
                // j reaches 150 only when used[i] is not 1, since the loop breaks only at j == i
                // on a marked record. Record i is cleared as parameter index i + 1.
                if (j >= 150)
                {
                    this.wep_work_clr(app, i + 1);
                }
            }
        }
    }
    /// <summary>
    /// Builds a weapon name string: the Japanese or English item name plus the attack level when it
    /// is non-zero. Mode 2 gives the plain name, such as "Name + 3" in English. Mode 0 wraps it in
    /// %C{colour}% ... %C0%. Any other mode wraps it in %C{colour} ... %C0 without the extra %
    /// marks. The colour is col_idx_tbl indexed by slot_num. Japanese text uses a full-width plus,
    /// and English uses " + ".
    /// </summary>
    private string get_wep_name_code(
        gameSystem.GameLib app, 
        int item_no, 
        int atk_lv, 
        int slot_num, 
        int mode)
    {
        string result;
        if (atk_lv == 0)
        {
            if (gameSystem.japan)
            {
                if (mode == 0)
                {
                    result = string.Format("%C{0}%{1}%C0%", gameSystem.col_idx_tbl[slot_num], gameSystem.item_nam_tbl[item_no]);
                    return result;
                }
                if (mode == 2)
                {
                    result = gameSystem.item_nam_tbl[item_no];
                    return result;
                }
                result = string.Format(
                    "%C{0}{1}%C0", 
                    gameSystem.col_idx_tbl[slot_num], 
                    gameSystem.item_nam_tbl[item_no]);
            }
            else
            {
                if (mode == 0)
                {
                    result = string.Format(
                        "%C{0}%{1}%C0%", 
                        gameSystem.col_idx_tbl[slot_num], 
                        gameSystem.e_item_nam_tbl[item_no]);
                    return result;
                }
                if (mode == 2)
                {
                    result = gameSystem.e_item_nam_tbl[item_no];
                    return result;
                }
                result = string.Format(
                    "%C{0}{1}%C0", 
                    gameSystem.col_idx_tbl[slot_num], 
                    gameSystem.e_item_nam_tbl[item_no]);
            }
        }
        else if (gameSystem.japan)
        {
            if (mode == 0)
            {
                result = string.Format(
                    "%C{0}%{1}＋{2}%C0%", 
                    gameSystem.col_idx_tbl[slot_num], 
                    gameSystem.item_nam_tbl[item_no], 
                    this.get_str_large_num(app, atk_lv, 1));
                return result;
            }
            if (mode == 2)
            {
                result = string.Format(
                    "{0}＋{1}", 
                    gameSystem.item_nam_tbl[item_no], 
                    this.get_str_large_num(app, atk_lv, 1));
                return result;
            }
            result = string.Format(
                "%C{0}{1}＋{2}%C0", 
                gameSystem.col_idx_tbl[slot_num], 
                gameSystem.item_nam_tbl[item_no], 
                this.get_str_large_num(app, atk_lv, 1));
        }
        else
        {
            if (mode == 0)
            {
                result = string.Format(
                    "%C{0}%{1} + {2}%C0%", 
                    gameSystem.col_idx_tbl[slot_num], 
                    gameSystem.e_item_nam_tbl[item_no], 
                    this.get_str_large_num(app, atk_lv, 1));
                return result;
            }
            if (mode == 2)
            {
                result = string.Format(
                    "{0} + {1}", 
                    gameSystem.e_item_nam_tbl[item_no], 
                    this.get_str_large_num(app, atk_lv, 1));
                return result;
            }
            result = string.Format(
                "%C{0}{1} + {2}%C0", 
                gameSystem.col_idx_tbl[slot_num], 
                gameSystem.e_item_nam_tbl[item_no], 
                this.get_str_large_num(app, atk_lv, 1));
        }
        return result;
    }
    /// <summary>
    /// Decodes a list position into an item and parameter index and returns its name string from
    /// get_wep_name_code. Positions of 180 and up refer to equipped slot list_idx - 180. There, an
    /// item outside 80 to 139 becomes item 0 with parameter index -1. Lower positions decode the
    /// packed held entry at scr_hensu[1860 + list_idx]. For example, list_idx 181 reads equipped
    /// slot 1.
    /// </summary>
    private string get_have_wep_name_code(
        gameSystem.GameLib app, 
        int list_idx, 
        int mode)
    {
        int itemNo = 0;
        int paramIdx = 0;
        if (list_idx >= 180)
        {
            list_idx -= 180;
            itemNo = (int)app.scr_hensu[675 + list_idx];
            if (itemNo >= 80 && itemNo < 140)
            {
                paramIdx = (int)app.scr_hensu[1855 + list_idx];
            }
            else
            {
                itemNo = 0;
                paramIdx = -1;
            }
        }
        else
        {
            itemNo = (int)((short)(app.scr_hensu[1860 + list_idx] & 255)) + 80;
            paramIdx = (int)((short)(app.scr_hensu[1860 + list_idx] >> 8 & 255));
        }
        int atk_lv = this.get_wep_param(app, paramIdx, 1);
        string result = this.get_wep_name_code(
            app, 
            itemNo, 
            atk_lv, 
            this.get_wep_slot_num(app, paramIdx), 
            mode);
        return result;
    }
    private int get_have_wep_col_num(
        gameSystem.GameLib app, 
        int param_idx)
    {
        return gameSystem.col_idx_tbl[this.get_wep_slot_num(app, param_idx)];
    }
    private int shop_have_wep_col_num(
        gameSystem.GameLib app, 
        int param_idx)
    {
        return gameSystem.col_idx_tbl[this.shop_wep_slot_num(app, param_idx)];
    }
    /// <summary>
    /// Draws a weapon name, then its attack level digit by digit after the name's measured width.
    /// List positions decode as in get_have_wep_name_code. With col_mode 0, the text colour comes
    /// from the weapon's filled-slot count, using the shop table for negative positions. The saved
    /// fill and border colours are restored at the end.
    /// </summary>
    private void wep_name_draw(
        gameSystem.GameLib app, 
        int list_idx, 
        int x, 
        int y, 
        int col_mode, 
        int mode)
    {
        int itemNo = 0;
        int digitPos = 0;
        int paramIdx = 0;
        int keta = 0;
        int div = 0;
        int atkLv = 0;
        
        // Both colours are saved before any change. They are written back only in the col_mode 0
        // case, which is the only case that changes them.
        int huti_col = shared_data.now_col;
        int huti_col2 = app.huti_col;
        if (list_idx >= 180)
        {
            list_idx -= 180;
            itemNo = (int)app.scr_hensu[675 + list_idx];
            if (app.scr_hensu[675 + list_idx] >= 80 && 
                app.scr_hensu[675 + list_idx] < 140)
            {
                paramIdx = (int)app.scr_hensu[1855 + list_idx];
            }
            else
            {
                itemNo = 0;
                paramIdx = -1;
            }
        }
        else
        {
            itemNo = (int)((short)(app.scr_hensu[1860 + list_idx] & 255)) + 80;
            paramIdx = (int)((short)(app.scr_hensu[1860 + list_idx] >> 8 & 255));
        }
        if (col_mode == 0)
        {
            if (list_idx < 0)
            {
                this.__setColor(app, 
                    (int)col_tbl[this.shop_have_wep_col_num(app, paramIdx)]);
            }
            else
            {
                this.__setColor(app, 
                    (int)col_tbl[this.get_have_wep_col_num(app, paramIdx)]);
            }
        }
        if (list_idx < 0)
        {
            atkLv = this.get_wep_param(app, paramIdx, 1);
        }
        else
        {
            atkLv = this.get_wep_param(app, paramIdx, 1);
        }
        string text;
        if (gameSystem.japan)
        {
            if (atkLv <= 0)
            {
                text = gameSystem.item_nam_tbl[itemNo];
            }
            else
            {
                text = string.Format(
                    "{0}＋", 
                    gameSystem.item_nam_tbl[itemNo]);
            }
        }
        else if (atkLv <= 0)
        {
            text = gameSystem.e_item_nam_tbl[itemNo];
        }
        else
        {
            text = string.Format(
                "{0}+", 
                gameSystem.e_item_nam_tbl[itemNo]);
        }
        this.drawString_sub(app, text, x, y, mode);
        if (atkLv != 0)
        {
            // kazu_keta_get gives the digit count, and divTbl covers 1 to 3 digits. For example,
            // atkLv 12 gives 2 digits and div 10. The first pass draws 1 at position 0 and leaves
            // 2. div becomes 1, the second pass draws 2 at position 1, and div 0 ends the loop.
            // Digits are KEY_DIR_7 apart in Japanese and KEY_DIR_4 apart in English, with an extra
            // 5-pixel gap.
            int[] divTbl = new int[]
            {
                1,
                10,
                100
            };
            digitPos = 0;
            keta = this.kazu_keta_get(app, atkLv);
            div = divTbl[keta - 1];
            do
            {
                if (keta != 0)
                {
                    if (gameSystem.japan)
                    {
                        this.drawString_sub(
                            app, 
                            this.get_str_large_num(
                                app, 
                                atkLv / div, 
                                1), 
                            x + this.str_getWidth(text) + digitPos * KEY_DIR_7, 
                            y, 
                            mode);
                    }
                    else
                    {
                        this.drawString_sub(
                            app, 
                            this.get_str_large_num(
                                app, 
                                atkLv / div, 
                                1), 
                            5 + x + this.str_getWidth(text) + digitPos * KEY_DIR_4, 
                            y, 
                            mode);
                    }
                    atkLv %= div;
                    digitPos++;
                    keta--;
                }
                div /= 10;
            }
            while (div != 0);
        }
        if (col_mode == 0)
        {
            this.__setColor(app, huti_col);
            this.setHutiColor(app, huti_col2);
        }
    }
    /// <summary>
    /// Finds which of the four slot parameters (10, 11, KEY_DIR_SC_UP, KEY_DIR_SC_DN) equals mode.
    /// It returns the paired value parameter (2, 3, 4 or 5 in the same order). The first matching
    /// slot wins, and -1 is returned when none matches.
    /// </summary>
    private int get_wep_param_chk(
        gameSystem.GameLib app, 
        int param_idx, 
        int mode)
    {
        int result = -1;
        if (this.get_wep_param(app, param_idx, 10) == mode)
        {
            result = this.get_wep_param(app, param_idx, 2);
        }
        else if (this.get_wep_param(app, param_idx, 11) == mode)
        {
            result = this.get_wep_param(app, param_idx, 3);
        }
        else if (this.get_wep_param(app, param_idx, gameSystem.KEY_DIR_SC_UP) == mode)
        {
            result = this.get_wep_param(app, param_idx, 4);
        }
        else if (this.get_wep_param(app, param_idx, gameSystem.KEY_DIR_SC_DN) == mode)
        {
            result = this.get_wep_param(app, param_idx, 5);
        }
        return result;
    }
    /// <summary>
    /// Same lookup as get_wep_param_chk, but it returns 0 instead of -1 when no slot matches, so
    /// the result can be added or compared without a check.
    /// </summary>
    private int get_wep_param_chk2(
        gameSystem.GameLib app, 
        int param_idx, 
        int mode)
    {
        int result = 0;
        if (this.get_wep_param(app, param_idx, 10) == mode)
        {
            result = this.get_wep_param(app, param_idx, 2);
        }
        else if (this.get_wep_param(app, param_idx, 11) == mode)
        {
            result = this.get_wep_param(app, param_idx, 3);
        }
        else if (this.get_wep_param(app, param_idx, gameSystem.KEY_DIR_SC_UP) == mode)
        {
            result = this.get_wep_param(app, param_idx, 4);
        }
        else if (this.get_wep_param(app, param_idx, gameSystem.KEY_DIR_SC_DN) == mode)
        {
            result = this.get_wep_param(app, param_idx, 5);
        }
        return result;
    }
}

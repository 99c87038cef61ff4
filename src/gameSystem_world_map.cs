public partial class gameSystem {
    /// <summary>
    /// Entries are grid cells: world_map_ctrl multiplies both values by 60 to get the warp position
    /// in pixels, so {3, 3} lands at (180, 180). The row is the index the player chose in the list,
    /// which world_map_show_init stores in shop_item_list.
    /// </summary>
    short[][] map_jump_pos_tbl = { new short[] { 3, 3 } };	//ワールドマップ一覧の番号ごとの飛び先 {x, y}
    /// <summary>
    /// Used only when the ship is active during a warp. World_map_ctrl multiplies each value by 60
    /// and writes the result to slot 1 and the player slot of gchr_x/gchr_y, to scr_hensu 414/415,
    /// and to ride position 0.
    /// </summary>
    short[][] ship_jump_pos_tbl = { new short[] { 3, 3 } };
    /// <summary>
    /// The airship counterpart of ship_jump_pos_tbl. Its values are scaled by 60 into slot 2 and
    /// the player slot of gchr_x/gchr_y, into scr_hensu 405/406, and into ride position 1.
    /// </summary>
    short[][] air_ship_jump_pos_tbl = { new short[] { 3, 3 } };
    /// <summary>
    /// The row is zukan_jump_flg - 1. Columns 0 and 1 are added to the map's screen offsets to
    /// place the pulsing circle. Column 2 is compared with shop_item_list entries to choose which
    /// list row starts selected.
    /// </summary>
    short[,] seisoku_point_tbl = { { 0, 0, 0 } };	//生息地点 {x, y, ワールドマップ一覧の番号}
    /// <summary>
    /// Each bit number is passed to sint_bit_get as bit + 1 in the scr_hensu 473 bit area. If
    /// either bit is set, the row is listed. Rows are matched by index to mini_map_str, so both
    /// tables must have the same length.
    /// </summary>
    short[][] map_bit_tbl = { new short[] { 0, -1 } };	//発見ビット番号 ×2（-1 = なし）
    /// <summary>
    /// The map mark is shown only if x and y are both non-negative and bit k + 1 of the scr_hensu
    /// 473 area is set. The kind value indexes pomp_ptn in world_map_show, so only 0 and 1 select a
    /// pattern, and a negative kind draws nothing.
    /// </summary>
    int[][] world_point_tbl = { new int[] { 200, 100, 0 } };	//地図上の印 {x, y, 印の種類}
    /// <summary>
    /// Read only by set_map_pos, which uses row worp_num - 1 and multiplies both values by 60 into
    /// scr_hensu 412/413.
    /// </summary>
    short[][] map_pos_tbl;
    /// <summary>
    /// Indexed by scr_hensu[460] in encounter_init, and only when that value is above 0. Column 0
    /// becomes the base step count k and column 1 the minimum i.
    /// </summary>
    sbyte[][] encount_hosuu_tbl = { new sbyte[] { 25, 19 }, new sbyte[] { 25, 19 }, new sbyte[] { 25, 19 } };	//[マップ番号] エンカウントまでの歩数 {基本, 最小}（マップ 0 の値と同じ）
    /// <summary>
    /// Indexed by zukan_jump_flg - 1 and drawn as the header in place of the warp instructions when
    /// zukan_jump_flg is set.
    /// </summary>
    string[] seisoku_point_name = { "はじまりの草原" };
    string[] e_seisoku_point_name = { "Starting Plains" };
    /// <summary>
    /// These are the list labels, indexed by the same row number as map_bit_tbl. The English table
    /// is used when japan is false.
    /// </summary>
    static readonly string[] mini_map_str = { "はじまりの草原" };
    static readonly string[] e_mini_map_str = { "Starting Plains" };
    /// <summary>
    /// Moves the view toward the current waypoint of mover 201 or 200. Once the view arrives, it
    /// counts down that waypoint's wait and then loads the next point. The mover is removed when
    /// its path ends, unless it loops.
    /// </summary>
    private void view_scrl_ctrl(GameLib app) {
        // The view is only driven while scr_msg_wait is 3 or mov_next_flg is set; otherwise the
        // function returns without change.
        if (app.scr_msg_wait != 3 && !app.mov_next_flg) {
            return;
        }
        int i;
        int j;
        int s;
        int a;
        int b;
        int idx;
        // Mover 201 takes priority over 200. Only 201's path points pass through
        // gctrl_scroll_base_x_get/y_get; 200's are used as view coordinates directly.
        idx = ( int )201;
        // move_chr_chk returns the mover's slot, or -1 if that mover does not exist. The slot i
        // then indexes every move_* array below.
        i = move_chr_chk(app, idx);
        if (-1 == i) {
            idx = ( int )200;
            i = move_chr_chk(app, idx);
        }
        if (-1 != i) {
            // When the view is off target, each axis moves by at most view_spd per call and keeps
            // its direction. For example, view_x 100, target 130 and speed 8 gives 108; target 90
            // gives a difference of -10, clamped to 8, sign restored, so 92.
            if ((app.view_x != app.view_object_x) || (app.view_y != app.view_object_y)) {
                // The differences are truncated to short. A and j keep the signed x and y
                // differences so the sign can be restored after b and s are turned into clamped
                // magnitudes.
                s = (short)(app.view_object_x - app.view_x);
                a = s;
                b = s;
                s = (short)( app.view_object_y - app.view_y );
                j = s;
                s = (short)( app.view_object_y - app.view_y );
                if (0 > b) {
                    b = (int)( b * -1 );
                }
                if (0 > s) {
                    s = (int)( s * -1 );
                }
                if (b > app.view_spd) {
                    b = ( int )app.view_spd;
                }
                if (s > app.view_spd) {
                    s = ( int )app.view_spd;
                }
                if (0 > a) {
                    b = (int)( b * -1 );
                }
                if (0 > j) {
                    s = (int)( s * -1 );
                }
                app.view_x += ( short )( b );
                app.view_y += ( short )( s );
            } else if (0 < app.move_wait_time[i]) {
                app.move_wait_time[i]--;
                if (2 == app.scr_flg[136]) {
                    app.move_wait_time[i] = 0;
                }
            } else if (app.move_pos_idx[i] < app.move_pos_cnt[i]) {
                int xx;
                int yy;
                xx = (int)( app.move_pos_x[i][app.move_pos_idx[i]] );
                yy = (int)( app.move_pos_y[i][app.move_pos_idx[i]] );
                // Only mover 201 converts its raw point into view coordinates with a cell size of
                // 60. Mover 200 uses its point as is.
                if (( int )201 == idx) {
                    xx = gctrl_scroll_base_x_get(app, ( int )xx, ( int )60);
                    yy = gctrl_scroll_base_y_get(app, ( int )yy, ( int )60);
                }
                app.view_object_x = ( short )xx;
                app.view_object_y = ( short )yy;
                // A nonzero jump entry snaps the view straight to the target instead of stepping
                // toward it.
                if (0 != app.move_jmp[i][app.move_pos_idx[i]]) {
                    app.view_x = ( short )xx;
                    app.view_y = ( short )yy;
                }
                app.view_spd = ( short )app.move_spd[i][app.move_pos_idx[i]];
                app.move_wait_time[i] = ( int )app.move_wait[i][app.move_pos_idx[i]];
                app.move_pos_idx[i]++;
                // A non-looping mover with no wait whose last point is already reached, for
                // example after a jump, is removed in this same call. It does not spend another
                // frame in the final else branch.
                if (0 == app.move_lop_flg[i] && 0 == app.move_wait_time[i] && (app.move_pos_idx[i] >= app.move_pos_cnt[i]) && ((app.view_x == app.view_object_x) && (app.view_y == app.view_object_y))) {
                    move_chr_kill(app, idx);
                }
            } else {
                // The path is used up: a looping mover restarts at point 0, and any other mover is
                // removed.
                if (0 != app.move_lop_flg[i]) {
                    app.move_pos_idx[i] = ( int )0;
                } else {
                    move_chr_kill(app, idx);
                }
            }
        }
    }
    /// <summary>
    /// Builds the warp list from the discovered map rows, picks the starting row, and sets up the
    /// five-row drag list and the hard keys that world_map_show and world_map_ctrl rely on.
    /// </summary>
    private void world_map_show_init(GameLib app) {
        image_ptn_set_name_png(app, "set", 1, null, -1, ( int )KEY_DIR_12, ( int )KEY_ALL_WORK_IDX);
        // These factors convert world pixel positions (ride positions and scr_hensu 412/413) into
        // map-image pixels in world_map_show. For example, x 1000 becomes 36 + 34.5, which
        // truncates to 70.
        app.map_scale_f = 0.034545455f;
        app.map_scale_f2 = 0.036190476f;
        // When opened from the zukan jump, the current cursor and page start are copied to the
        // Keep fields before both are reset to 0.
        if (0 != app.zukan_jump_flg) {
            app.itemIdxKeep = ( int )app.itemIdx;
            app.itemIdxStaKeep = ( int )app.itemIdxSta;
        }
        app.itemIdxSta = ( short )( app.itemIdx = ( short )0 );
        app.mnuMax = ( short )0;
        app.genFlg = ( int )0;
        app.selOpt = ( int )0;
        // A row is added once if either of its two bits is set; the break stops a second match
        // from adding a duplicate. Shop_item_list holds the table row, menu_one_page_data holds
        // its label, and mnuMax counts the entries.
        for (int idx = 0; idx < this.map_bit_tbl.Length; idx++) {
            for (int jdx = 0; jdx < 2; jdx++) {
                if (0 <= this.map_bit_tbl[idx][jdx] && 0 != sint_bit_get(app, app.scr_hensu, 473, 3, this.map_bit_tbl[idx][jdx] + 1)) {
                    app.shop_item_list[( int )app.mnuMax] = ( short )idx;
                    if (true == gameSystem.japan){
                        app.menu_one_page_data[( int )app.mnuMax++] = gameSystem.mini_map_str[(int)(idx)];
                    } else {
                        app.menu_one_page_data[( int )app.mnuMax++] = gameSystem.e_mini_map_str[(int)(idx)];
                    }
                    break;
                }
            }
        }
        // Selects the list entry whose table row matches column 2 of the zukan point. The page
        // start is pulled back so five rows fill the page: with 8 entries and a match at 6, the
        // start becomes 3. With 3 entries, it is clamped from -2 to 0.
        if (0 != app.zukan_jump_flg) {
            for (int idx = 0; idx < app.mnuMax; idx++) {
                if (app.shop_item_list[idx] == this.seisoku_point_tbl[(int)(app.zukan_jump_flg - 1), (int)(2)]) {
                    app.itemIdx = ( short )idx;
                    app.itemIdxSta = ( short )app.itemIdx;
                    if (app.itemIdxSta + 5 > app.mnuMax) {
                        app.itemIdxSta = ( short )( app.mnuMax - 5 );
                        if (0 > app.itemIdxSta) {
                            app.itemIdxSta = ( short )0;
                        }
                    }
                }
            }
        }
        // Drag list 0 is sized to mnuMax entries, with 5 visible rows in one column, starting at
        // itemIdxSta. World_map_ctrl later reads its state through drag_button_stat_chk(0).
        drag_button_init(( int )0, ( int )1, ( int )336, ( int )90, ( int )app.mnuMax, ( int )5, ( int )1, ( int )app.itemIdxSta);
        hard_key_init(app, ( int )KEY_DIR_1, ( int )1, ( int )0, ( int )0, ( int )0);
    }
    /// <summary>
    /// Draws one frame of the map screen: window frames, the map image, discovered marks with the
    /// selection arrow, ship/airship/target icons, the scrolling list, an optional confirm dialog,
    /// header text, the legend, the zukan circle, and the warp button.
    /// </summary>
    private void world_map_show(GameLib app) {
        int hmx;
        int hmy;
        int hx;
        int hy;
        int idx1;
        string[] chr_name_j = {
            "…目的地",
            "…ダンジョン",
            "…現在地",
            "…村・町",
            "…船",
            "…ドラゴン"
        };
        string[] chr_name = {
            ": Destination",
            ": Dungeon",
            ": Player",
            ": Settlement",
            ": Ship",
            ": Dragon"
        };
        // These are pairs of {scale percent, pattern} for the six legend entries. Entry k reads
        // its scale at k * 2 and its pattern at k * 2 + 1.
        int[] map_chr = {
            100, 137, 100, KEY_DIR_31, KEY_DIR_26, KEY_DIR_13,
            100, KEY_DIR_18, 100, 92, 100, 94
        };
        // The mark pattern for each world_point_tbl kind value. Kind 0 and kind 1 are the only
        // valid indexes.
        int[] pomp_ptn = {
            KEY_DIR_18, KEY_DIR_31
        };
        int ply_num;
        int tx;
        int ty;
        hmx = ( int )0;
        hmy = ( int )0;
        ply_num = ( int )get_now_world(app);
        if (0 != app.zukan_jump_flg) {
            ply_num = ( int )app.zukan_jump_flg - 1;
        }
        hx = ( int )(100);
        if (((( int )app.mnuFlg & ( int )1048576) != 0) || (0 != app.zukan_jump_flg)) {
            draw_menu_back(app);
        } else {
            draw_menu_back(app);
            hmx = ( int )0;
        }
        window_draw(app, ( int )0, ( int )0, ( int )960, ( int )640, ( int )1, ( int )0, ( int )100, ( int )100);
        window_draw(app, ( int )KEY_DIR_2, ( int )8, ( int )928, ( int )92, ( int )KEY_DIR_18, ( int )0, ( int )100, ( int )100);
        window_draw(app, ( int )KEY_DIR_18, ( int )108, ( int )464, ( int )396, ( int )1, ( int )0, ( int )100, ( int )100);
        if (0 == app.zukan_jump_flg) {
            // The fourth frame is drawn only in normal mode, not when zukan_jump_flg is set.
            window_draw(app, ( int )508, ( int )108, ( int )436, ( int )396, ( int )1, ( int )0, ( int )100, ( int )100);
        }
        window_draw(app, ( int )156, ( int )SYS_KEY_BUTTON_OFF, ( int )700, ( int )116, ( int )1, ( int )0, ( int )100, ( int )100);
        hy = ( int )KEY_DIR_18;
        ty = ( int )108;
        if (0 == (( int )app.mnuFlg & ( int )1048576)) {
            SprReqSub(this.shared_data.all_img[1], hy, ty, -1, -1, -1, -1, 0, 0, ( int )( int )100, ( int )100, ( int )0, -1, ( int )0, ( int )hx, ( int )100);
        } else {
            SprReqSub(this.shared_data.all_img[1], hy, ty, -1, -1, -1, -1, 0, 0, ( int )( int )100, ( int )100, ( int )0, -1, ( int )0, ( int )hx, ( int )100);
        }
        int dmx;
        int dmy;
        // Both values stay 0 unless the selected list row has a drawn mark. The zero check at the
        // arrow draw below relies on this.
        dmx = ( int )( dmy = ( int )0 );
        __setColor(app, ( int )16777215);
        int k;
        int cmx = this.world_point_tbl.Length;
        // Each visible mark is drawn centered on its table position, offset by KEY_DIR_22
        // horizontally and 154 vertically. The visibility test uses bit k + 1 of the same bit area
        // that world_map_show_init reads.
        for (k = 0; k < cmx; k++) {
            if (0 <= this.world_point_tbl[k][ 0 ] && 0 <= this.world_point_tbl[k][ 1 ] && 0 != sint_bit_get( app, app.scr_hensu, ( int )473, ( int )3, ( int )(k + 1))) {
                tx = KEY_DIR_22 + this.world_point_tbl[k][ 0 ] + hmx;
                ty = 154 + this.world_point_tbl[k][ 1 ] + hmy;
                if (0 <= this.world_point_tbl[k][ 2 ]) {
                    draw_ptn(app, ( int )pomp_ptn[(int)(this.world_point_tbl[k][ 2 ])], ( int )(tx - get_ptn_width(app, ( int )pomp_ptn[(int)(this.world_point_tbl[k][ 2 ])]) / 2), ( int )(ty - get_ptn_height(app, ( int )pomp_ptn[(int)(this.world_point_tbl[k][ 2 ])]) / 2));
                    // The mark whose row is the selected list entry gets arrow pattern 134 just
                    // above it. The arrow bobs by curTim2 * 2 pixels.
                    if (app.shop_item_list[ ( int )app.itemIdx ] == k) {
                        dmx = ( int )(tx - get_ptn_width(app, ( int )pomp_ptn[(int)(this.world_point_tbl[k][ 2 ])]) / 2 - 6);
                        dmy = ( int )(ty - get_ptn_height(app, ( int )pomp_ptn[(int)(this.world_point_tbl[k][ 2 ])]) / 2 - ( int )KEY_DIR_9 + (app.curTim2 * 2));
                    }
                }
            }
        }
        if (((( int )0 != dmx)) || ((( int )0 != dmy))) {
            draw_ptn(app, ( int )134, ( int )dmx, ( int )dmy);
        }
        // The ship icon (pattern 92) is placed from ride position 0 through the scale factors. It
        // is hidden in zukan mode, when ride map 1 is not flagged, or while scr_flg[KEY_DIR_23] is
        // 1.
        if ((0 == app.zukan_jump_flg) && 0 != world_flg_ride_map_get(app, ( int )1) && ( app.scr_flg[ ( int )KEY_DIR_23 ] != 1 )) {
            tx = ( int )( 36 + world_ride_pos_get(app, ( int )0, ( int )0) * app.map_scale_f + hmx);
            ty = ( int )( 154 + world_ride_pos_get(app, ( int )0, ( int )1) * app.map_scale_f2 + hmy);
            draw_ptn(app, ( int )92, ( int )( tx - get_ptn_width(app, ( int )92) / 2 ), ( int )( ty - get_ptn_height(app, ( int )92) / 2 ));
        }
        // This is the same placement for the airship icon (pattern 94) from ride position 1. It is
        // hidden while scr_flg[KEY_DIR_23] is 2.
        if ((0 == app.zukan_jump_flg) && 0 != world_flg_ride_map_get(app, ( int )2) && ( app.scr_flg[ ( int )KEY_DIR_23 ] != 2 )) {
            tx = ( int )( 36 + world_ride_pos_get(app, ( int )1, ( int )0) * app.map_scale_f + hmx);
            ty = ( int )( 154 + world_ride_pos_get(app, ( int )1, ( int )1) * app.map_scale_f2 + hmy);
            draw_ptn(app, ( int )94, ( int )( tx - get_ptn_width(app, ( int )94) / 2 ), ( int )( ty - get_ptn_height(app, ( int )94) / 2 ));
        }
        // Scr_hensu 412/413 hold the target set by set_map_pos in pixels, with -1 meaning unset.
        // The centering offset assumes the pattern is drawn at 4/10 of its size.
        if ((0 == app.zukan_jump_flg) && ( -1 != app.scr_hensu[ ( int )412 ] ) && ( -1 != app.scr_hensu[ ( int )413 ] )) {
            tx = ( int )( 36 + app.scr_hensu[ ( int )412 ] * app.map_scale_f + hmx);
            ty = ( int )( 154 + app.scr_hensu[ ( int )413 ] * app.map_scale_f2 + hmy);
            draw_ptn_sub(app, ( int )KEY_DIR_13, ( int )tx - get_ptn_width(app, ( int )KEY_DIR_13) * 4 / 10 / 2, ( int )ty - get_ptn_height(app, ( int )KEY_DIR_13) * 4 / 10 / 2, ( int )KEY_DIR_26, ( int )KEY_DIR_26, 0);
        }
        // Scr_hensu[420] selects a world_point_tbl row and is bounds-checked against its length.
        // The mark cycles through patterns 137, 138 and 139, changing every 3 sysTim ticks.
        if ((0 == app.zukan_jump_flg) && 0 <= app.scr_hensu[ ( int )420 ] && (app.scr_hensu[ ( int )420 ] < cmx)) {
            tx = ( int )( KEY_DIR_22 + this.world_point_tbl[(int)(app.scr_hensu[ ( int )420 ])][ 0 ] + hmx);
            ty = ( int )( 154 + this.world_point_tbl[(int)(app.scr_hensu[ ( int )420 ])][ 1 ] + hmy);
            idx1 = ( int )(137 + app.sysTim / 3 % 3);
            draw_ptn(app, ( int )idx1, ( int )(tx - get_ptn_width(app, ( int )idx1) / 2), ( int )(ty - get_ptn_height(app, ( int )idx1) / 2));
        }
        hy = ( int )544;
        ty = ( int )140;
        // Up and down arrows appear only when there are more than five entries.
        if (app.mnuMax > 5) {
            draw_ptn(app, ( int )133, ( int )( hy + 153 ), ( int )( ty - KEY_DIR_8 - (app.curTim2 * 2) ));
            draw_ptn(app, ( int )134, ( int )( hy + 153 ), ( int )( ty + 4 + 330 + (app.curTim2 * 2) ));
        }
        // The scroll range is mnuMax - 4 rows, floored at 0. For example, 8 entries give 4.
        idx1 = ( int )( app.mnuMax - 4 );
        if (0 > idx1) {
            idx1 = ( int )0;
        }
        draw_item_bar_analog(app, ( int )hy + 400 - KEY_DIR_22, ( int )ty + 60 - KEY_DIR_18, ( int )276, ( int )( idx1 * KEY_DIR_MAX ), ( int )KEY_DIR_MAX, ( int )( app.itemIdxSta * KEY_DIR_MAX ));
        // The drag area is registered only while no confirmation dialog is open, so the list
        // cannot be dragged behind it.
        if (( int )0 == app.genFlg) {
            drag_area_set(( int )0, ( int )hy - KEY_DIR_22, ( int )ty - KEY_DIR_18, ( int )372, ( int )396, ( int )KEY_DIR_22, ( int )KEY_DIR_18, ( int )5, ( int )1, ( int )336, ( int )60, ( int )0, ( int )68);
        }
        item_list_draw(app, ( int )hy, ( int )ty, ( int )336, ( int )60, ( int )0, ( int )68, app.shop_item_list, app.menu_one_page_data, ref app.itemIdxSta, ( int )5, ( int )app.mnuMax, ( int )1, ( int )app.itemIdx, ( int )-1, ( int )11, ( int )-1);
        // When genFlg is set, the confirm dialog is drawn. Its first line is a format string
        // filled with the selected label, drawn over a dimming mesh, and selAsk marks the current
        // answer.
        if (0 != app.genFlg) {
            string[] str_ptr = new string[2];
            if (true == gameSystem.japan){
                str_ptr[ 0 ] = string.Format( this.menu_sel_str_tbl[ (int)( (int)(KEY_DIR_2) ) ][ 0 ], app.menu_one_page_data[ (int)( app.itemIdx ) ]);
                str_ptr[ 1 ] = this.menu_sel_str_tbl[(int)(KEY_DIR_2)][(int)(1)];
            } else {
                str_ptr[ 0 ] = string.Format( this.e_menu_sel_str_tbl[ (int)( (int)(KEY_DIR_2) ) ][ 0 ], app.menu_one_page_data[ (int)( app.itemIdx ) ]);
                str_ptr[ 1 ] = this.e_menu_sel_str_tbl[(int)(KEY_DIR_2)][(int)(1)];
            }
            back_mesh_draw(app);
            if (true == gameSystem.japan){
                sel_window_draw(app, ( int )5, ( int )220, str_ptr, this.menu_sel_ans_str_tbl[ (int)(KEY_DIR_2) ], ( int )2, ( int )app.selAsk, ( int )14, 0);
            } else {
                sel_window_draw(app, ( int )5, ( int )220, str_ptr, this.e_menu_sel_ans_str_tbl[ (int)(KEY_DIR_2) ], ( int )2, ( int )app.selAsk, ( int )14, 0);
            }
        }
        __setColor(app, ( int )16777215);
        // The header is skipped when mnuFlg bit 1048576 is set. In zukan mode it shows the point
        // name instead of the instructions.
        if (0 == (( int )app.mnuFlg & ( int )1048576)) {
            if (true == gameSystem.japan){
                if (0 == app.zukan_jump_flg) {
                    drawString_sub(app, "フィールドマップ上で、地名を選んで『移動』をタップすると", ( int )480, ( int )KEY_DIR_6, ( int )1);
                    drawString_sub(app, get_chr_name(app, ( int )3) + "の力で近くにワープ出来ます。", ( int )480, ( int )58, ( int )1);
                } else {
                    drawString_sub(app, this.seisoku_point_name[(int)(app.zukan_jump_flg - 1)], ( int )480, ( int )KEY_DIR_25, ( int )1);
                }
            } else {
                if (0 == app.zukan_jump_flg) {
                    drawString_sub(app, "Select a location name and tap Warp to use", ( int )480, ( int )KEY_DIR_6, ( int )1);
                    drawString_sub(app, get_chr_name(app, ( int )3) + "\'s magic to travel there instantly.", ( int )480, ( int )58, ( int )1);
                } else {
                    drawString_sub(app, this.e_seisoku_point_name[(int)(app.zukan_jump_flg - 1)], ( int )480, ( int )KEY_DIR_25, ( int )1);
                }
            }
        }
        // The legend is laid out in two rows of three: x = 198 + (k % 3) * 234 and row k / 3. So k
        // = 4 sits at x 432 in the second row. The icon is centered using its width times
        // scale/200.
        if (true == gameSystem.japan){
            cmx = ( int )( int )( chr_name_j.Length );
            for (k = 0; k < cmx; k++) {
                // The ship entry (k = 4) and the dragon entry (k = 5) show question marks until
                // the matching ride map is flagged or the matching scr_flg[KEY_DIR_23] value is
                // set.
                if (((k == 4) && ( 0 == world_flg_ride_map_get(app, ( int )1) ) && ( app.scr_flg[ ( int )KEY_DIR_23 ] != 1 )) || ((k == 5) && ( 0 == world_flg_ride_map_get(app, ( int )2) ) && ( app.scr_flg[ ( int )KEY_DIR_23 ] != 2 ))) {
                    drawString_sub(app, "？？？？？？", ( int )198 + k % 3 * 234, ( int )528 + k / 3 * KEY_SENSOR_INIT, 0);
                } else {
                    draw_ptn_sub(app, ( int )map_chr[(int)(k * 2 + 1)], ( int )( 198 + k % 3 * 234 - get_ptn_width(app, ( int )map_chr[(int)(k * 2 + 1)]) * map_chr[(int)(k * 2)] / 200 ), ( int )( 545 + k / 3 * KEY_SENSOR_INIT - get_ptn_width(app, ( int )map_chr[(int)(k * 2 + 1)]) * map_chr[(int)(k * 2)] / 200 ), ( int )map_chr[(int)(k * 2)], ( int )map_chr[(int)(k * 2)], 0);
                    drawString_sub(app, chr_name_j[(int)(k)], ( int )214 + k % 3 * 234, ( int )528 + k / 3 * KEY_SENSOR_INIT, 0);
                }
            }
        } else {
            cmx = ( int )( int )( chr_name.Length );
            for (k = 0; k < cmx; k++) {
                if (((k == 4) && ( 0 == world_flg_ride_map_get(app, ( int )1) ) && ( app.scr_flg[ ( int )KEY_DIR_23 ] != 1 )) || ((k == 5) && ( 0 == world_flg_ride_map_get(app, ( int )2) ) && ( app.scr_flg[ ( int )KEY_DIR_23 ] != 2 ))) {
                    drawString_sub(app, "???", ( int )198 + k % 3 * 234, ( int )528 + k / 3 * KEY_SENSOR_INIT, 0);
                } else {
                    draw_ptn_sub(app, ( int )map_chr[(int)(k * 2 + 1)], ( int )( 198 + k % 3 * 234 - get_ptn_width(app, ( int )map_chr[(int)(k * 2 + 1)]) * map_chr[(int)(k * 2)] / 200 ), ( int )( 545 + k / 3 * KEY_SENSOR_INIT - get_ptn_width(app, ( int )map_chr[(int)(k * 2 + 1)]) * map_chr[(int)(k * 2)] / 200 ), ( int )map_chr[(int)(k * 2)], ( int )map_chr[(int)(k * 2)], 0);
                    drawString_sub(app, chr_name[(int)(k)], ( int )214 + k % 3 * 234, ( int )528 + k / 3 * KEY_SENSOR_INIT, 0);
                }
            }
        }
        // In zukan mode, a circle around the point grows by 2 each frame and wraps to 0 once it
        // passes KEY_DIR_16.
        if (0 != app.zukan_jump_flg) {
            tx = ( int )( KEY_DIR_22 + this.seisoku_point_tbl[(int)(app.zukan_jump_flg - 1), (int)(0)] + hmx);
            ty = ( int )( 154 + this.seisoku_point_tbl[(int)(app.zukan_jump_flg - 1), (int)(1)] + hmy);
            drawCirclePoly(( int )app.selOpt, ( int )app.selOpt, ( int )tx, ( int )ty, ( int )0, ( int )16777215, ( int )0, ( int )360, ( int )0);
            app.selOpt += ( int )2;
            if (app.selOpt > KEY_DIR_16) {
                app.selOpt = ( int )0;
            }
        }
        int wid;
        // Wid 100 draws the warp button fully active. It is halved and greyed when scr_hensu[460]
        // is nonzero or in zukan mode, the same cases in which world_map_ctrl refuses to open the
        // dialog.
        wid = ( int )( wid = ( int )(100));
        if ((0 != app.scr_hensu[ ( int )460 ]) || (0 != app.zukan_jump_flg)) {
            wid /= ( int )2;
            __setColor(app, ( int )9737364);
        }
        if (true == gameSystem.japan){
            // The button shows as pressed when hard key 2 is current and no dialog is open.
            menu_button_draw(app, ( int )KEY_DIR_26, ( int )528, ( int )100, ( int )80, 0 != app.genFlg ? ( int )0 : (2 == app.hard_key_now ? ( int )1 : ( int )0), ( int )wid, 100 != wid || 0 != app.genFlg ? ( int )0 : ( int )KEY_DIR_2, ( int )0, ( string )"移動", ( int )0, ( int )16777215);
        } else {
            menu_button_draw(app, ( int )KEY_DIR_26, ( int )528, ( int )100, ( int )80, 0 != app.genFlg ? ( int )0 : (2 == app.hard_key_now ? ( int )1 : ( int )0), ( int )wid, 100 != wid || 0 != app.genFlg ? ( int )0 : ( int )KEY_DIR_2, ( int )0, ( string )"Warp", ( int )0, ( int )16777215);
        }
    }
    /// <summary>
    /// Handles input for the map screen each frame. GenCnt first delays all input. After that it
    /// either drives the confirm dialog and list, or, while an effect plays, waits for the finish
    /// bit and then writes every warp and ride position.
    /// </summary>
    private void world_map_ctrl(GameLib app) {
        int toffSt;
        int num;
        int mopt;
        toffSt = ( int )0;
        // While genCnt is above 0, it is only decremented, in the final else, and no input is
        // read.
        if (app.genCnt == ( int )0) {
            if (0 == app.efe_draw_flg) {
                // The select key is turned into the key code of the current hard key from
                // sc_key_tbl, so the checks below treat it as that key.
                if (0 != (( int )app.joyTrg & ( int )_KEY_DIR_SELECT)) {
                    app.joyTrg |= gameSystem.sc_key_tbl[ (int)(app.hard_key_now) ];
                }
                if (0 != app.genFlg) {
                    // In the dialog, a trigger in bits 49152 picks the answer directly through
                    // get_sc_key_idx, but only when none of bits 1225 are held. It then closes the
                    // dialog the same way select does.
                    if (0 == (( int )app.joyCnt & ( int )1225) && 0 != (( int )app.joyTrg & ( int )49152)) {
                        app.selAsk = ( int )get_sc_key_idx(app.joyTrg & ( int )49152);
                        toffSt = ( int )1;
                    }
                    if ((0 != (( int )app.joyTrg & ( int )_KEY_DIR_SELECT)) || 0 != toffSt) {
                        snd_req_sub(app, ( int )KEY_DIR_10, ( int )1);
                        app.genFlg = ( int )0;
                        // The dialog always closes. Only a nonzero answer starts effect
                        // KEY_DIR_SC_UP, whose completion is handled in the effect branch below.
                        if (0 != app.selAsk) {
                            efe_set(app, ( int )KEY_DIR_SC_UP, ( int )10, ( int )9999, ( int )9999, ( int )0);
                            app.sftKeyChg = ( int )0;
                        }
                    } else {
                        // Bits 192 toggle selAsk between 0 and 1.
                        if (0 != (( int )app.joyCnt & ( int )192)) {
                            app.selAsk = ( int )((app.selAsk + 1) & 1);
                            snd_req_sub(app, ( int )KEY_DIR_9, ( int )1);
                        }
                    }
                } else {
                    // Bit 65536 opens the confirm dialog with answer 0. This is refused while
                    // scr_hensu[460] is nonzero or in zukan mode.
                    if (0 != (( int )app.joyTrg & ( int )65536)) {
                        if ((( int )0 == app.scr_hensu[ ( int )460 ]) && ( 0 == app.zukan_jump_flg )) {
                            snd_req_sub(app, ( int )KEY_DIR_10, ( int )1);
                            app.genFlg = ( int )1;
                            app.selAsk = ( int )0;
                        }
                    } else {
                        num = (int)(app.itemIdx);
                        // Analog scrolling moves the page start while keeping the cursor's offset
                        // within the page. For example, cursor 7 on page 5 has offset 2; if the
                        // page becomes 6, the cursor becomes 8.
                        if (0 != (app.joy & _KEY_DIR_ANA_ALL3) && (((0 == (( int )drag_button_stat_chk(( int )0)))))) {
                            mopt = ( int )(app.itemIdx - app.itemIdxSta);
                            analog_item_start_idx_move(app, ( int )2, ( int )198, ( int )216, ( int )KEY_DIR_MAX, ( int )0, ( int )app.mnuMax, ( int )5, ( int )1, ref app.itemIdxSta);
                            app.itemIdx = ( short )( app.itemIdxSta + mopt );
                            drag_button_idx_chk(( int )0, ( int )app.itemIdxSta);
                        } else {
                            app.itemIdx = ( short )item_list_ctrl(app, ( int )app.itemIdx, ( int )app.itemIdxSta, ( int )0, ( int )5, ( int )0);
                        }
                        // Confirming or stepping the cursor is allowed only if the cursor did not
                        // change this frame and the drag list is idle. Bit 1024 opens the dialog
                        // under the same conditions as above.
                        if (((num == app.itemIdx)) && (0 == (( int )drag_button_stat_chk(( int )0)))) {
                            if (0 != (( int )app.joyTrg & ( int )1024)) {
                                if ((( int )0 == app.scr_hensu[ ( int )460 ]) && ( 0 == app.zukan_jump_flg )) {
                                    snd_req_sub(app, ( int )KEY_DIR_10, ( int )1);
                                    app.genFlg = ( int )1;
                                    app.selAsk = ( int )0;
                                }
                            } else {
                                if (0 == (( int )app.joy & ( int )192)) {
                                    item_csr_ctrl(app, ( int )5, ( int )app.mnuMax, ( int )1);
                                    drag_button_idx_chk(( int )0, ( int )app.itemIdxSta);
                                }
                            }
                        }
                    }
                    // Bits 192 go to hard_key_ctrl only when the drag list is idle.
                    if (((0 == (( int )drag_button_stat_chk(( int )0)))) && 0 != (( int )app.joyTrg & ( int )192)) {
                        hard_key_ctrl(app);
                    }
                }
            } else {
                disp_efe_ctrl(app);
                // Bit 128 of efe_draw_flg marks that the effect has finished. Only then is the
                // warp applied; until that point efe_draw keeps drawing it.
                if (0 != (( int )app.efe_draw_flg & ( int )128)) {
                    app.efe_draw_flg = ( int )0;
                    num = (int)(app.shop_item_list[ ( int )app.itemIdx ]);
                    kill_menu_ret_all(app);
                    app.gamPha = ( int )KEY_DIR_SC_UP;
                    // The table row of the chosen entry is converted from cells to pixels: {3, 3}
                    // gives (180, 180). WorpMap is the current world shifted left by 2, so world 2
                    // gives 8.
                    app.worpPosX = ( short )( this.map_jump_pos_tbl[(int)(num)][ 0 ] * 60 );
                    app.worpPosY = ( short )( this.map_jump_pos_tbl[(int)(num)][ 1 ] * 60 );
                    app.worpMuki = ( int )3;
                    app.scr_hensu[ ( int )421 ] = ( short )get_now_world(app);
                    app.worpMap = ( int )( get_now_world(app) << 2 );
                    app.worpFlg = ( int )2;
                    app.scr_hensu[ ( int )257 ] = ( int )6;
                    efe_set(app, ( int )11, ( int )10, ( int )9999, ( int )9999, ( int )0);
                    app.map_effect_mode = ( int )2;
                    // If the ship is flagged or scr_flg[KEY_DIR_23] is 1, the ship's position is
                    // written to four places that must agree: scr_hensu 414/415, gchr slot 1, the
                    // player slot, and ride position 0. Fairy_init runs only for value 1.
                    if (0 != world_flg_ride_map_get(app, ( int )1) || ( app.scr_flg[ ( int )KEY_DIR_23 ] == 1 )) {
                        app.scr_flg[ ( int )KEY_DIR_25 ] = ( int )3;
                        app.scr_flg[ ( int )KEY_SENSOR_INIT ] = ( int )1;
                        app.scr_hensu[ ( int )414 ] = ( short )( app.gchr_x[ ( int )1 ] = ( short )( app.gchr_x[ (int)(app.plyIdx) ] = ( short )( this.ship_jump_pos_tbl[(int)(num)][ 0 ] * 60 ) ) );
                        app.scr_hensu[ ( int )415 ] = ( short )( app.gchr_y[ ( int )1 ] = ( short )( app.gchr_y[ (int)(app.plyIdx) ] = ( short )( this.ship_jump_pos_tbl[(int)(num)][ 1 ] * 60 ) ) );
                        world_flg_ride_map_set(app, ( int )1, ( int )1);
                        world_ride_pos_set(app, ( int )0, ( int )0, ( int )app.scr_hensu[ ( int )414 ]);
                        world_ride_pos_set(app, ( int )0, ( int )1, ( int )app.scr_hensu[ ( int )415 ]);
                        world_ride_pos_set(app, ( int )0, ( int )2, ( int )app.scr_flg[ ( int )KEY_DIR_25 ]);
                        if (( app.scr_flg[ ( int )KEY_DIR_23 ] == 1 )) {
                            fairy_init(app);
                            if (0 <= app.scr_hensu[ ( int )1212 ]) {
                                app.scr_flg[ ( int )74 ] = ( int )1;
                            }
                        }
                    }
                    // This is the airship counterpart, triggered by its flag or by
                    // scr_flg[KEY_DIR_23] values 2, 3 or 4. It writes scr_hensu 405/406, gchr slot
                    // 2, the player slot, and ride position 1.
                    if (0 != world_flg_ride_map_get(app, ( int )2) || ( app.scr_flg[ ( int )KEY_DIR_23 ] == 2 ) || ( app.scr_flg[ ( int )KEY_DIR_23 ] == 3 ) || ( app.scr_flg[ ( int )KEY_DIR_23 ] == 4 )) {
                        app.air_ship_addy = ( int )0;
                        app.air_ship_ofy = ( int )0;
                        app.scr_flg[ ( int )KEY_DIR_26 ] = ( int )3;
                        app.scr_flg[ ( int )58 ] = ( int )1;
                        app.scr_hensu[ ( int )405 ] = ( short )( app.gchr_x[ ( int )2 ] = ( short )( app.gchr_x[ (int)(app.plyIdx) ] = ( short )( this.air_ship_jump_pos_tbl[(int)(num)][ 0 ] * 60 ) ) );
                        app.scr_hensu[ ( int )406 ] = ( short )( app.gchr_y[ ( int )2 ] = ( short )( app.gchr_y[ (int)(app.plyIdx) ] = ( short )( this.air_ship_jump_pos_tbl[(int)(num)][ 1 ] * 60 ) ) );
                        world_flg_ride_map_set(app, ( int )2, ( int )1);
                        world_ride_pos_set(app, ( int )1, ( int )0, ( int )app.scr_hensu[ ( int )405 ]);
                        world_ride_pos_set(app, ( int )1, ( int )1, ( int )app.scr_hensu[ ( int )406 ]);
                        world_ride_pos_set(app, ( int )1, ( int )2, ( int )app.scr_flg[ ( int )KEY_DIR_26 ]);
                        if (( app.scr_flg[ ( int )KEY_DIR_23 ] == 2 ) || ( app.scr_flg[ ( int )KEY_DIR_23 ] == 3 ) || ( app.scr_flg[ ( int )KEY_DIR_23 ] == 4 )) {
                            fairy_init(app);
                            if (0 <= app.scr_hensu[ ( int )1212 ]) {
                                app.scr_flg[ ( int )74 ] = ( int )1;
                            }
                        }
                    }
                    // Scr_flg[KEY_DIR_23] is cleared only after both ride blocks have read it.
                    app.scr_flg[ ( int )KEY_DIR_23 ] = ( int )0;
                    shared_data.key_spr_not_draw = ( int )0;
                } else {
                    efe_draw(app);
                }
            }
        } else {
            app.genCnt--;
        }
    }
    /// <summary>
    /// Stores the target marker for a warp number. The value 999 means "use scr_hensu[460]", and 0
    /// or less leaves the marker unchanged. Otherwise, map_pos_tbl row worp_num - 1 is scaled by 60
    /// into scr_hensu 412/413, so 1 reads row 0.
    /// </summary>
    private void set_map_pos(GameLib app, int worp_num) {
        if (( int )999 == worp_num) {
            worp_num = ( int )app.scr_hensu[ ( int )460 ];
        }
        if (0 >= worp_num) {
            return;
        }
        app.scr_hensu[ ( int )412 ] = ( short )( this.map_pos_tbl[(int)(worp_num - 1)][ 0 ] * 60 );
        app.scr_hensu[ ( int )413 ] = ( short )( this.map_pos_tbl[(int)(worp_num - 1)][ 1 ] * 60 );
    }
    /// <summary>
    /// Sets up two step counts from a base k, a minimum i and a random spread j. Scr_hensu[1253]
    /// becomes k + rand % j, and scr_hensu[1268] a random value from i to below that. Both are
    /// finally multiplied by 8.
    /// </summary>
    private void encounter_init(GameLib app) {
        int i;
        int j;
        int k;
        int ret;
        int chc;
        int mnx;
        app.encounter_init_flg = ( int )0;
        chc = ( int )0;
        // Only the value 1 of enco_chk_flg is reset here; other values are left unchanged.
        if (1 == app.enco_chk_flg) {
            app.enco_chk_flg = ( int )0;
        }
        // There are three sources: scr_hensu[460] at 0 or less uses the KEY_DIR_11/5/1 constants;
        // the same case while scr_flg[KEY_DIR_23] is 1 uses KEY_DIR_ANA_ALL/6/7; and a positive
        // scr_hensu[460] uses encount_hosuu_tbl.
        if (0 >= app.scr_hensu[ ( int )460 ]) {
            if (app.scr_flg[ ( int )KEY_DIR_23 ] != 1) {
                // Chc is still 0 here, so these expressions reduce to the plain constants.
                k = ( int )( KEY_DIR_11 + KEY_DIR_11 * chc / 100 );
                i = ( int )( KEY_DIR_5 + KEY_DIR_5 * chc / 100 );
                j = ( int )KEY_DIR_1;
                // The monster group is looked up at the player's cell, which is the pixel position
                // divided by map_cel_size. Its level result is clamped to 10 and becomes chc =
                // -level * 10. For example, level 3 gives -30, so k, i and j are multiplied by
                // 130/100.
                mnx = (int)(monster_lv_chk_sub(app, (int)(monster_group_get(app, (int)(app.gchr_x[ (int)(app.plyIdx) ] / app.map_cel_size), (int)(app.gchr_y[ (int)(app.plyIdx) ] / app.map_cel_size), ( int )0))));
                if (0 < mnx) {
                    if (10 < mnx) {
                        mnx = ( int )10;
                    }
                    chc = ( int )( -( mnx * 10 ) );
                }
                if (100 < chc) {
                    chc = ( int )100;
                }
                if (( int )9999 != chc) {
                    if (0 < chc) {
                        k = ( int )k * ( 100 - chc ) / 100;
                        i = ( int )i * ( 100 - chc ) / 100;
                        j = ( int )j * ( 100 - chc ) / 100;
                    } else {
                        if (0 > chc) {
                            chc = ( int )( chc * -1 );
                            k = ( int )k * ( 100 + chc ) / 100;
                            i = ( int )i * ( 100 + chc ) / 100;
                            j = ( int )j * ( 100 + chc ) / 100;
                        }
                    }
                    // J is kept at 1 or more so the spread modulus that follows has a nonzero
                    // divisor.
                    if (( int )0 == j) {
                        j = ( int )1;
                    }
                }
                // For the next modulus to be defined, scr_hensu[1253] must be greater than i. The
                // result ret then falls between i and scr_hensu[1253] - 1.
                app.scr_hensu[ ( int )1253 ] = ( short )( k + srnd(app) % j );
                ret = ( int )( srnd(app) % ( app.scr_hensu[ ( int )1253 ] - i ) + i );
                app.scr_hensu[ ( int )1268 ] = ( short )( ret * cel_move_cnt );
                app.scr_hensu[ ( int )1253 ] = ( short )( app.scr_hensu[ ( int )1253 ] * cel_move_cnt );
            } else {
                k = ( int )( KEY_DIR_ANA_ALL + KEY_DIR_ANA_ALL * chc / 100 );
                i = ( int )( KEY_DIR_6 + KEY_DIR_6 * chc / 100 );
                j = ( int )KEY_DIR_7;
                mnx = (int)(monster_lv_chk_sub(app, (int)(monster_group_get(app, (int)(app.gchr_x[ (int)(app.plyIdx) ] / app.map_cel_size), (int)(app.gchr_y[ (int)(app.plyIdx) ] / app.map_cel_size), ( int )0))));
                if (0 < mnx) {
                    if (10 < mnx) {
                        mnx = ( int )10;
                    }
                    chc = ( int )( -( mnx * 10 ) );
                }
                if (100 < chc) {
                    chc = ( int )100;
                }
                if (( int )9999 != chc) {
                    if (0 < chc) {
                        k = ( int )k * ( 100 - chc ) / 100;
                        i = ( int )i * ( 100 - chc ) / 100;
                        j = ( int )j * ( 100 - chc ) / 100;
                    } else {
                        if (0 > chc) {
                            chc = ( int )( chc * -1 );
                            k = ( int )k * ( 100 + chc ) / 100;
                            i = ( int )i * ( 100 + chc ) / 100;
                            j = ( int )j * ( 100 + chc ) / 100;
                        }
                    }
                    if (( int )0 == j) {
                        j = ( int )1;
                    }
                }
                app.scr_hensu[ ( int )1253 ] = ( short )( k + srnd(app) % j );
                // A zero base count is raised to 1 before it is used as a range bound.
                if (( int )0 == app.scr_hensu[ ( int )1253 ]) {
                    app.scr_hensu[ ( int )1253 ] = ( short )1;
                }
                ret = ( int )( srnd(app) % ( app.scr_hensu[ ( int )1253 ] - i ) + i );
                app.scr_hensu[ ( int )1268 ] = ( short )( ret * cel_move_cnt );
                app.scr_hensu[ ( int )1253 ] = ( short )( app.scr_hensu[ ( int )1253 ] * cel_move_cnt );
            }
        } else {
            // Each map has its own row of {base, minimum}. The spread comes from KEY_DIR_5 and
            // receives the same monster-level scaling as the other branches.
            k = ( int )( this.encount_hosuu_tbl[(int)(app.scr_hensu[ ( int )460 ])][ 0 ] + this.encount_hosuu_tbl[(int)(app.scr_hensu[ ( int )460 ])][ 0 ] * chc / 100 );
            i = ( int )( this.encount_hosuu_tbl[(int)(app.scr_hensu[ ( int )460 ])][ 1 ] + this.encount_hosuu_tbl[(int)(app.scr_hensu[ ( int )460 ])][ 1 ] * chc / 100 );
            j = ( int )KEY_DIR_5;
            mnx = (int)(monster_lv_chk_sub(app, (int)(monster_group_get(app, (int)(app.gchr_x[ (int)(app.plyIdx) ] / app.map_cel_size), (int)(app.gchr_y[ (int)(app.plyIdx) ] / app.map_cel_size), ( int )0))));
            if (0 < mnx) {
                if (10 < mnx) {
                    mnx = ( int )10;
                }
                chc = ( int )( -( mnx * 10 ) );
            }
            if (100 < chc) {
                chc = ( int )100;
            }
            if (( int )9999 != chc) {
                if (0 < chc) {
                    k = ( int )k * ( 100 - chc ) / 100;
                    i = ( int )i * ( 100 - chc ) / 100;
                    j = ( int )j * ( 100 - chc ) / 100;
                } else {
                    if (0 > chc) {
                        chc = ( int )( chc * -1 );
                        k = ( int )k * ( 100 + chc ) / 100;
                        i = ( int )i * ( 100 + chc ) / 100;
                        j = ( int )j * ( 100 + chc ) / 100;
                    }
                }
                if (( int )0 == j) {
                    j = ( int )1;
                }
            }
            app.scr_hensu[ ( int )1253 ] = ( short )( k + srnd(app) % j );
            if (( int )0 == app.scr_hensu[ ( int )1253 ]) {
                app.scr_hensu[ ( int )1253 ] = ( short )1;
            }
            ret = ( int )( srnd(app) % ( app.scr_hensu[ ( int )1253 ] - i ) + i );
            app.scr_hensu[ ( int )1268 ] = ( short )( ret * cel_move_cnt );
            app.scr_hensu[ ( int )1253 ] = ( short )( app.scr_hensu[ ( int )1253 ] * cel_move_cnt );
        }
        // Both values were just multiplied by cel_move_cnt, so dividing by it again gives back the
        // raw step counts. Those are then multiplied by 8: a ret of 20 ends as 160.
        app.scr_hensu[ ( int )1268 ] = ( short )( app.scr_hensu[ ( int )1268 ] / cel_move_cnt );
        app.scr_hensu[ ( int )1253 ] = ( short )( app.scr_hensu[ ( int )1253 ] / cel_move_cnt );
        app.scr_hensu[ ( int )1268 ] = ( short )( app.scr_hensu[ ( int )1268 ] * 8 );
        app.scr_hensu[ ( int )1253 ] = ( short )( app.scr_hensu[ ( int )1253 ] * 8 );
        // Scr_hensu[471] is cleared once both thresholds are in place.
        app.scr_hensu[ ( int )471 ] = ( short )0;
    }
}

/*
 * Parses numbers from script strings, draws script text, builds map characters, warps and treasure
 * boxes from byte-code records, decides whether touching a character starts an event, and steps
 * scripted movement. The number parsers return their results through GameLib fields (str_num_idx,
 * str_end_cod, str_num_dec, str_num_car, msg_num). char_make_ctrl is the entry point for building
 * slots: it fills the flag-driven character slots, then calls the warp, monster and object
 * builders, and makes the treasure boxes once. Scr_event_go_chk_sub and Scr_lock_chk share the
 * event state in scr_flg[KEY_DIR_22] and scr_hensu[254]. chr_mov_ctrl and chr_mov_code_get pass
 * control back and forth through chr_mov_flg: state 2 reads the next byte code and state 1 moves.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;

public partial class gameSystem
{
    /// <summary>
    /// Scr_event_go_chk_sub passes element 1 of this table and element 1 of tbl_make_makFlg to
    /// scr_action_chk_sub.
    /// </summary>
    private int[] tbl_make_base = { 16, 2, 3 };
    private int[] tbl_make_makFlg = { 1, 0, 0 };
    /// <summary>
    /// Treasure box records of 14 shorts each, ended by a scene value of -1. tbox_chr_make reads
    /// fields 0 to 3 and 5 of each record, and Scr_event_go_chk_sub reads fields 3 and 4 of the
    /// record at gchr_para1 * 14.
    /// </summary>
    private short[] tbox_data = { -1 };
    /// <summary>
    /// Returns 45 when scr_hensu[479] is 0 and 40 for any other value.
    /// </summary>
    private int getItemIconSize()
    {
        gameSystem.GameLib app = this.gameLibWork;
        int size = 0;
        if (app.scr_hensu[479] == 0)
        {
            size = 45;
        }
        else
        {
            size = 40;
        }
        return size;
    }
    private void tairetu_tandoku_chk(gameSystem.GameLib app)
    {
        // Acts only when tairetu_num_get reports exactly one member; it then moves the first value
        // that is not -1 among scr_hensu[1211..1216] into slot 1211.
        if (this.tairetu_num_get(app) == 1)
        {
            for (int i = 0; i < 6; i++)
            {
                if (app.scr_hensu[1211 + i] != -1)
                {
                    int val = (int)app.scr_hensu[1211 + i];
                    // val is read before the slot is cleared and 1211 is written last. If the
                    // first occupied slot is 1211 itself, the -1 is overwritten again and the
                    // value stays. If slot 1213 holds 5, then 1213 becomes -1 and 1211 becomes 5.
                    app.scr_hensu[1211 + i] = -1;
                    app.scr_hensu[1211] = (short)val;
                    break;
                }
            }
        }
    }
    private void tairetu_koritu_chk(gameSystem.GameLib app)
    {
        this.hen_player_reset(app);
    }
    /// <summary>
    /// Writes a random value in 0..rmax-1 that differs from rnot. With typ 0 it writes scr_flg
    /// (index below 7000, stored as sbyte); with any other typ it writes scr_hensu (index below
    /// 6000, stored as short). An index out of range makes the call do nothing. An rnot of -2 means
    /// "differ from the current value".
    /// </summary>
    private void flg_hen_rnd_set(gameSystem.GameLib app, int typ, int ridx, int rmax, int rnot)
    {
        int val = 0;
        int bad_idx = 0;
        if (typ == 0)
        {
            if (ridx < 0 || ridx >= 7000)
            {
                bad_idx = 1;
            }
        }
        else if (ridx < 0 || ridx >= 6000)
        {
            bad_idx = 1;
        }
        if (bad_idx == 0)
        {
            if (rmax <= 0)
            {
                rmax = 1;
            }
            // With rmax 1 the only draw is 0, so excluding 0 (or a current value of 0) would never
            // end the loop; rnot becomes -1 instead.
            if (rmax == 1 && (rnot == 0 || rnot == -2))
            {
                rnot = -1;
            }
            // The mask turns a stored negative into its unsigned form; a flag holding -1 reads as
            // 255, which a draw below rmax can only match when rmax exceeds 255.
            if (rnot == -2)
            {
                if (typ == 0)
                {
                    rnot = ((int)app.scr_flg[ridx] & 255);
                }
                else
                {
                    rnot = ((int)app.scr_hensu[ridx] & 65535);
                }
            }
            // With rmax 3 and a current value of 1, draws repeat until they give 0 or 2. An rnot
            // outside 0..rmax-1, such as -1, accepts the first draw.
            do
            {
                val = this.srnd(app) % rmax;
            }
            while (val == rnot);
            if (typ == 0)
            {
                app.scr_flg[ridx] = (sbyte)val;
            }
            else
            {
                app.scr_hensu[ridx] = (short)val;
            }
        }
    }
    /// <summary>
    /// Track 0 is music. A num of 99 saves shared_data.bgm_no in bk_bgm and stops the music, 98
    /// requests the saved number again, and any other num is requested directly. Track 1 sends num
    /// to snd_req_sub with 1, and any other track sends it with 3.
    /// </summary>
    private void scr_snd_req(gameSystem.GameLib app, int track, int num)
    {
        if (track == 0)
        {
            if (num == 99)
            {
                app.bk_bgm = this.shared_data.bgm_no;
                this.bgm_stop(app);
            }
            else if (num == 98)
            {
                this.bgm_req(app, app.bk_bgm);
            }
            else
            {
                this.bgm_req(app, num);
            }
        }
        else if (track == 1)
        {
            this.snd_req_sub(app, num, 1);
        }
        else
        {
            this.snd_req_sub(app, num, 3);
        }
    }
    /// <summary>
    /// Acts only for index 450. A nonzero bound in scr_hensu[419] is used for one draw: with 419
    /// set to 6, slot 450 gets srnd % 6 and 419 is reset to 0, so later calls leave 450 alone until
    /// a new bound is set.
    /// </summary>
    private void hen_calc_chk(gameSystem.GameLib app, int idx)
    {
        if (idx != 450)
        {
            return;
        }
        if (app.scr_hensu[419] != 0)
        {
            app.scr_hensu[450] = (short)(this.srnd(app) % (int)app.scr_hensu[419]);
            app.scr_hensu[419] = 0;
        }
    }
    /// <summary>
    /// Splits a command such as "wait=3,5;" (idx 0, end ",;"). The text before '=' goes to
    /// msg_cmd_str ("wait"), and each field closed by a character in end is stored in msg_num (3,
    /// then 5). A ',' continues with the next field, and any other end character stops, leaving
    /// str_end_cod ';', str_num_idx 9 and msg_num_cnt 2. If no end character is found, str_end_cod
    /// stays '\0'.
    /// </summary>
    private void msg_cmd_get(gameSystem.GameLib app, string str, int idx, string end)
    {
        string prefix;
        int fld_st = idx;
        app.str_end_cod = '\0';
        app.msg_num_cnt = 0;
        char eq_flg = '\0';
        int length = str.Length;
        while (idx < length)
        {
            char ch = str[idx];
            if (ch == '=')
            {
                // A second '=' stops parsing at once, keeping whatever was already stored.
                if ((int)eq_flg != 0)
                {
                    return;
                }
                app.msg_cmd_str = str.Substring(fld_st, idx - fld_st);
                fld_st = idx + 1;
                eq_flg = '\u0001';
            }
            int end_len = end.Length;
            for (int i = 0; i < end_len; i++)
            {
                if ((int)ch == (int)end[i])
                {
                    // The bounds check leaves prefix empty when fewer than two characters remain,
                    // so Substring is never asked to read past the end.
                    prefix = fld_st + 2 <= length ? str.Substring(fld_st, 2) : string.Empty;
                    int val;
                    if (prefix == "0x")
                    {
                        val = 0;
                        for (int j = fld_st; j < idx; j++)
                        {
                            char digit_ch = str[j];
                            int digit = 0;
                            if (digit_ch >= '0' && digit_ch <= '9')
                            {
                                digit = (int)(digit_ch - '0');
                            }
                            else if (digit_ch >= 'A' && digit_ch <= 'F')
                            {
                                // Adding '\n' maps 'A'..'F' and 'a'..'f' to 10..15. Any other
                                // character, including the 'x' of a 0x prefix, counts as digit 0
                                // and still shifts the value, so "0x1F" gives 31.
                                digit = (int)(digit_ch - 'A' + '\n');
                            }
                            else if (digit_ch >= 'a' && digit_ch <= 'f')
                            {
                                digit = (int)(digit_ch - 'a' + '\n');
                            }
                            val *= 16;
                            val += digit;
                        }
                    }
                    else
                    {
                        // An empty field, non-numeric text or a value too large for int makes
                        // int.Parse throw; the field is then stored as 0.
                        try
                        {
                            val = int.Parse(str.Substring(fld_st, idx - fld_st));
                        }
                        catch (Exception)
                        {
                            val = 0;
                        }
                    }
                    // str_num_idx points just past the terminator, so a caller can resume scanning
                    // there.
                    app.str_num_idx = idx + 1;
                    app.str_end_cod = ch;
                    app.msg_num[(int)app.msg_num_cnt] = val;
                    app.msg_num_cnt++;
                    if (ch != ',')
                    {
                        return;
                    }
                    fld_st = idx + 1;
                }
            }
            idx++;
        }
    }
    /// <summary>
    /// Reads one number starting at idx and returns it, or def_ret when no terminator from end is
    /// found. A leading '+' is skipped, and a leading apostrophe or a "0x" prefix selects base 16.
    /// A '.' splits off a fraction: "12.25," returns 12, with str_num_dec 25 and str_num_car 100,
    /// so the value is 12 + 25/100. Without a fraction, str_num_dec is 0 and str_num_car is the
    /// base.
    /// </summary>
    private int str_num_get(gameSystem.GameLib app, string str, int idx, string end, int def_ret = 0)
    {
        string prefix;
        int length = str.Length;
        int end_len = end.Length;
        if (idx < length && str[idx] == '+')
        {
            idx++;
        }
        int val;
        // fld_st is taken before the apostrophe is skipped, so the hex loop also reads the
        // apostrophe. As a non-digit it adds a leading zero and leaves the value unchanged, e.g.
        // "'1F," gives 31.
        int fld_st = idx;
        app.str_end_cod = '\0';
        // num5 holds the integer part while the fraction is read, and is then reused to build the
        // fraction's scale.
        int num5 = 0;
        app.str_num_dec = 0;
        // Reset on every call, so fields left by an earlier parse never leak into this one.
        app.str_num_car = 10;
        if (idx < length && str[idx] == '\'')
        {
            app.str_num_car = 16;
            idx++;
        }
        // If end is empty the inner loop never runs, so even '.' is not seen and def_ret is
        // returned.
        for (int i = idx; i < length; i++)
        {
            char ch = str[i];
            for (int j = 0; j < end_len; j++)
            {
                if (ch == end[j] || ch == '.')
                {
                    prefix = fld_st + 2 <= length ? str.Substring(fld_st, 2) : string.Empty;
                    // Setting str_num_car to 16 here tells the caller the base; when a fraction
                    // follows, the scale is then a power of 16.
                    if (prefix == "0x" || app.str_num_car == 16)
                    {
                        app.str_num_car = 16;
                        val = 0;
                        for (int k = fld_st; k < i; k++)
                        {
                            char digit_ch = str[k];
                            int digit = 0;
                            if (digit_ch >= '0' && digit_ch <= '9')
                            {
                                digit = (int)(digit_ch - '0');
                            }
                            else if (digit_ch >= 'A' && digit_ch <= 'F')
                            {
                                digit = (int)(digit_ch - 'A' + '\n');
                            }
                            else if (digit_ch >= 'a' && digit_ch <= 'f')
                            {
                                digit = (int)(digit_ch - 'a' + '\n');
                            }
                            val *= 16;
                            val += digit;
                        }
                    }
                    else
                    {
                        try
                        {
                            val = int.Parse(str.Substring(fld_st, i - fld_st));
                        }
                        catch (Exception)
                        {
                            // An empty field such as ",b" returns def_ret while still recording
                            // ',' as str_end_cod.
                            val = def_ret;
                        }
                    }
                    // The break leaves only the loop over end; the outer scan continues after the
                    // '.', so the fraction digits are read with fld_st now at their start.
                    if (ch == '.')
                    {
                        num5 = val;
                        fld_st = i + 1;
                        app.str_num_dec = 1;
                        break;
                    }
                    // The scale starts at the base and is multiplied once for each fraction digit
                    // after the first. For "12.05" the fraction field "05" has two digits, giving
                    // 10 * 10 = 100 and str_num_dec 5, so the fraction is 0.05.
                    if (app.str_num_dec != 0)
                    {
                        app.str_num_dec = val;
                        val = num5;
                        num5 = app.str_num_car;
                        for (int k = fld_st + 1; k < i; k++)
                        {
                            num5 *= app.str_num_car;
                        }
                        app.str_num_car = num5;
                    }
                    app.str_num_idx = i + 1;
                    app.str_end_cod = ch;
                    return val;
                }
            }
        }
        // Without a terminator, str_num_idx keeps its old value and str_end_cod stays '\0'.
        return def_ret;
    }
    /// <summary>
    /// Draw string of text chart onto screen in a certain color. 
    /// </summary>
    private void code_string_draw(gameSystem.GameLib app, string str, int x, int y, int col, int cen, int bold)
    {
        int huti_type = 4;
        int type = 0;
        // The character count grows before the early return, so strings skipped in wait modes 4
        // and 8 are still counted.
        all_msg_put_cnt += str.Length;
        if (app.scr_msg_wait == 4 || app.scr_msg_wait == 8)
        {
            return;
        }
        // Text is added to now_scr_msg only once scr_keep_msg_line has caught up with the stored
        // length, while the counter advances by every string drawn. With "Hello" stored and the
        // counter at 0, drawing "Hel" then "lo" appends nothing and brings the counter to 5; a
        // later "!" is appended and the counter becomes 6.
        if (app.scr_msg_shop_msg_flg == 0 && app.scr_msg_wait != 2 && (int)app.scr_keep_msg_idx2 < app.now_scr_msg.Length)
        {
            if (app.scr_keep_msg_line[(int)app.scr_keep_msg_idx2] >= app.now_scr_msg[(int)app.scr_keep_msg_idx2].Length)
            {
                app.now_scr_msg[(int)app.scr_keep_msg_idx2] += str;
            }
            app.scr_keep_msg_line[(int)app.scr_keep_msg_idx2] += str.Length;
        }
        // While a voice request is set, the default colour 0 is replaced by table entry 15.
        if (app.scr_voice_req_flg != 0 && col == 0)
        {
            col = 15;
        }
        if (app.scr_msg_wait == 2 && col == 0)
        {
            this.__setColor(app, 16777215);
        }
        else if (col < this.col_tbl.Length && col >= 0)
        {
            this.__setColor(app, this.col_tbl[col]);
            // Colours 1 to 9 add flag 8 to type. Only the bold 0 path passes type on; the other
            // paths use fixed draw types.
            if (col != 0 && col < 10)
            {
                type |= 8;
            }
        }
        else
        {
            this.__setColor(app, this.col_tbl[0]);
        }
        // The cursor offset is added before branching, so it shifts the text in every style.
        x += (int)app.cur_ofs_x;
        // With bold 0, a nonzero cen adds bit 1 to the draw type.
        if (bold == 0)
        {
            if (app.quest_gray_flg)
            {
                this.__setColor(app, 8947848);
            }
            if (cen != 0)
            {
                this.drawString_sub(app, str, x, y, type | 1);
            }
            else
            {
                this.drawString_sub(app, str, x, y, type);
            }
        }
        else if (bold == 2 || bold == 3 || bold == 4 || bold == 5 || bold == 6)
        {
            if (bold == 2)
            {
                if (app.quest_gray_flg)
                {
                    this.__setColor(app, 8947848);
                }
                else
                {
                    this.__setColor(app, 16776960);
                }
                this.setHutiColor(app, 0);
                huti_type = 4;
            }
            else if (bold == 5)
            {
                this.__setColor(app, 16776960);
            }
            if (bold != 3)
            {
                if (bold == 4 || bold == 5 || bold == 6)
                {
                    this.setHutiColor(app, 0);
                }
            }
            else
            {
                this.setHutiColor(app, 0);
            }
            if (cen != 0)
            {
                this.drawString_sub(app, str, x, y, huti_type | 1);
            }
            else
            {
                this.drawString_sub(app, str, x, y, huti_type);
            }
        }
        else if (cen != 0)
        {
            this.drawString_sub(app, str, x, y, 3);
        }
        else
        {
            this.drawString_sub(app, str, x, y, 2);
        }
    }
    /// <summary>
    /// Synchronises each event character slot with its byte-code record offset in makFlgIdx, where
    /// 0 means no record. A live slot whose record is gone is removed, and an empty slot with a
    /// record is built. Slots from makFlgCnt onward hold the treasure boxes added by tbox_chr_make;
    /// they are counted through itemNumTbxTblMax and are never removed here.
    /// </summary>
    private void char_make_ctrl(gameSystem.GameLib app)
    {
        app.eveChrCnt = (short)(app.makFlgCnt + this.itemNumTbxTblMax);
        for (int i = 0; i < (int)app.eveChrCnt; i++)
        {
            int rec = (int)app.makFlgIdx[i];
            short slot = (short)i;
            if ((app.gchr_flg[(int)slot] & 1) != 0)
            {
                // Removal clears the slot, frees its hit attribute at the old position and
                // requests a map redraw. Type 12 also updates the mini map, and move type 5
                // releases its fixed floor with kotei_flo_free.
                if (rec == 0 && i < (int)app.makFlgCnt)
                {
                    app.gchr_flg[(int)slot] = 0;
                    this.set_hit_atr(app, (short)((int)app.gchr_old_x[(int)slot]), (short)((int)app.gchr_old_y[(int)slot]), (int)app.gchr_atr_size_x[(int)slot], (int)app.gchr_atr_size_y[(int)slot], false);
                    app.map_rewrite_flg = 1;
                    if (app.gchr_char_type[(int)slot] == 12)
                    {
                        this.mini_map_point_set(app, (int)app.gchr_x[(int)slot], (int)app.gchr_y[(int)slot], (int)app.gchr_atr_size_x[(int)slot], (int)app.gchr_atr_size_y[(int)slot], 1);
                    }
                    if (app.gchr_move_type[(int)slot] == 5)
                    {
                        this.kotei_flo_free(app, slot);
                    }
                }
            }
            else if (rec != 0)
            {
                // Record byte 3 packs two 4-bit values. The arithmetic shift keeps the sign, and
                // the & 15 mask drops it: 0x37 gives 3 and 7, and 0xF2 (read as -14) gives 15 and
                // 2.
                sbyte b = (sbyte)this.get_byte_code(app, rec + 3);
                // Record bytes are passed in this order: 4, 5, 1, 2, the nibble pair, 6 to 12,
                // then 14 before 13, then 15.
                this.gchr_Chara(app, i, (short)this.get_byte_code(app, rec + 4), (short)this.get_byte_code(app, rec + 5), (sbyte)this.get_byte_code(app, rec + 1), (sbyte)this.get_byte_code(app, rec + 2), (sbyte)((int)(b >> 4) & 15), (sbyte)(b & 15), (short)this.get_byte_code(app, rec + 6), (short)this.get_byte_code(app, rec + 7), (short)this.get_byte_code(app, rec + 8), (short)this.get_byte_code(app, rec + 9), (short)this.get_byte_code(app, rec + 10), (sbyte)this.get_byte_code(app, rec + 11), (sbyte)this.get_byte_code(app, rec + 12), (sbyte)this.get_byte_code(app, rec + 14), (short)this.get_byte_code(app, rec + 13), (sbyte)this.get_byte_code(app, rec + 15));
            }
        }
        app.con_mst_flg = 0;
        if (app.eveChrCnt > 0)
        {
            this.worp_make_ctrl(app);
            this.sub_mst_make_ctrl(app);
            this.sub_obj_make_ctrl(app);
            // The static flag is set before tbox_chr_make runs, so the boxes are appended only on
            // a pass where the flag is 0. Later passes keep them in range through
            // itemNumTbxTblMax.
            if (gameSystem.gchr_tbox_flg == 0)
            {
                gameSystem.gchr_tbox_flg = 1;
                // Create treasure boxes for this stage. 
                this.tbox_chr_make(app);
            }
        }
    }
    /// <summary>
    /// Appends one character per tbox_data record whose scene matches scr_hensu[460], starting at
    /// slot eveChrCnt. Each box gets image 110, the record number as its first parameter and record
    /// field 5 as its third. The item from field 3 is stored in itemNumTbxTbl under the box's
    /// running index. When a picture-change entry exists, the image becomes the open or closed
    /// picture according to tbox_open_chk.
    /// </summary>
    private void tbox_chr_make(gameSystem.GameLib app)
    {
        int box_cnt = 0;
        int scene_no = (int)app.scr_hensu[460];
        int made_cnt = 0;
        int num4 = (int)app.makFlgCnt;
        int rec_idx = 0;
        int rec_no = 0;
        // The loop stops at a -1 scene or at the end of the array; each matching record is read up
        // to field 5.
        while (rec_idx < this.tbox_data.Length && (int)this.tbox_data[rec_idx] != -1)
        {
            int rec_scene = (int)this.tbox_data[rec_idx];
            int box_x = (int)this.tbox_data[rec_idx + 1];
            int box_y = (int)this.tbox_data[rec_idx + 2];
            int item = (int)this.tbox_data[rec_idx + 3];
            int num12 = (int)this.tbox_data[rec_idx + 4];
            int num13 = (int)this.tbox_data[rec_idx + 5];
            /** Response: set up treasure chests in a scene. 
             * rec_scene: Scene number
             * box_x: x of treasure box
             * box_y: y of treasure box
             * item: Item number of the box
             * **/
            if (scene_no == rec_scene)
            {
                int slot = (int)app.eveChrCnt;
                // Image 110 is one of the two images that Scr_event_go_chk_sub treats as a
                // treasure box, which starts event kind 13.
                this.gchr_Chara(app, app.eveChrCnt, (short)box_x, (short)box_y, 110, (sbyte)3, (sbyte)8, (sbyte)1, (short)rec_no, (short)0, (short)num13, (short)0, (short)0, (sbyte)0, (sbyte)0, (sbyte)0, (short)0, (sbyte)0);
                this.itemNumTbxTbl[box_cnt] = item;
                // The picture lookup and tbox_open_chk both use the box index from before the
                // increment, so they refer to the same box as itemNumTbxTbl[box_cnt].
                gameSystem.ItemTbxPicChangeTbl itemTbxPicChangeTbl = this.getClassItemTbxPicChangeTbl(app, box_cnt, -1);
                box_cnt++;
                this.itemNumTbxTblMax = box_cnt;
                if (itemTbxPicChangeTbl != null)
                {
                    if (this.tbox_open_chk(app, (int)app.scr_hensu[460], box_cnt - 1) != 0)
                    {
                        app.gchr_image_num[slot] = (short)itemTbxPicChangeTbl.picOp;
                    }
                    else
                    {
                        app.gchr_image_num[slot] = (short)itemTbxPicChangeTbl.picCl;
                    }
                }
                // Advancing eveChrCnt makes the next box use the next slot.
                app.eveChrCnt += 1;
                made_cnt++;
            }
            rec_idx += 14;
            // rec_no counts every record, matched or not, so it is the record number passed to
            // gchr_Chara. Scr_event_go_chk_sub finds that record again at gchr_para1 * 14.
            rec_no++;
        }
    }
    /// <summary>
    /// Builds warp slots in two groups. The first makWorpCnt slots come from byte-code records in
    /// makWorpIdx: a live slot whose record is 0 is removed, and an empty slot with a record is
    /// built. After them, the map's own warps are appended once, while map_worp_make_flg is 0.
    /// Positions and sizes are in pixels, at 60 per cell.
    /// </summary>
    private void worp_make_ctrl(gameSystem.GameLib app)
    {
        app.worp_chr_cnt = app.makWorpCnt;
        for (int i = 0; i < (int)app.worp_chr_cnt; i++)
        {
            int rec = (int)app.makWorpIdx[i];
            if (app.worp_flg[i] != 0)
            {
                if (rec == 0)
                {
                    app.worp_flg[i] = 0;
                    this.mini_map_point_set(app, (int)app.worp_x[i], (int)app.worp_y[i], (int)app.worp_atr_size_x[i], (int)app.worp_atr_size_y[i], 1);
                    if (app.worp_image_num[i] != 0)
                    {
                        app.map_rewrite_flg = 1;
                    }
                }
            }
            else if (rec != 0)
            {
                // Bytes 4 and 5 are cell coordinates, converted to pixels at 60 per cell.
                int cel_x = this.get_byte_code(app, rec + 4);
                int cel_y = this.get_byte_code(app, rec + 5);
                app.worp_flg[i] = 1;
                app.worp_x[i] = (short)(cel_x * 60);
                app.worp_y[i] = (short)(cel_y * 60);
                app.worp_image_num[i] = (sbyte)this.get_byte_code(app, rec + 1);
                app.worp_muki[i] = (sbyte)this.get_byte_code(app, rec + 2);
                // The warp's height is the low 4 bits of the map height at its cell.
                app.worp_height[i] = (sbyte)(app.map_dat_height[cel_x][cel_y] & 15);
                // A size byte above 50 means (value - 50) cells plus a half-cell shift: 52 gives a
                // width of 120 and moves x by 30.
                if (this.get_byte_code(app, rec + 6) > 50)
                {
                    app.worp_atr_size_x[i] = (short)((this.get_byte_code(app, rec + 6) - 50) * 60);
                    app.worp_x[i] += (short)30;
                }
                else
                {
                    app.worp_atr_size_x[i] = (short)(this.get_byte_code(app, rec + 6) * 60);
                }
                if (this.get_byte_code(app, rec + 7) > 50)
                {
                    app.worp_atr_size_y[i] = (short)((this.get_byte_code(app, rec + 7) - 50) * 60);
                    app.worp_y[i] += (short)30;
                }
                else
                {
                    app.worp_atr_size_y[i] = (short)(this.get_byte_code(app, rec + 7) * 60);
                }
                // Offsets are rounded down to multiples of 15 and negatives become 0: 37 gives 30.
                int ofs_x = this.get_byte_code(app, rec + 12) / 15 * 15;
                int ofs_y = this.get_byte_code(app, rec + 13) / 15 * 15;
                if (ofs_x < 0)
                {
                    ofs_x = 0;
                }
                if (ofs_y < 0)
                {
                    ofs_y = 0;
                }
                app.worp_para[i][0] = this.get_byte_code(app, rec + 8) * 60 + ofs_x;
                app.worp_para[i][1] = this.get_byte_code(app, rec + 9) * 60 + ofs_y;
                app.worp_para[i][2] = (int)((sbyte)this.get_byte_code(app, rec + 10));
                app.worp_para[i][3] = (int)((sbyte)this.get_byte_code(app, rec + 11));
                // A byte 11 value of -49 leaves three parameters in use instead of four.
                if (app.worp_para[i][3] == -49)
                {
                    app.worp_para_cnt[i] = 3;
                }
                else
                {
                    app.worp_para_cnt[i] = 4;
                }
                app.worp_map_name[i] = (sbyte)this.get_byte_code(app, rec + 14);
                app.worp_bit_num[i] = (sbyte)this.get_byte_code(app, rec + 15);
                if (app.worp_bit_num[i] != 0)
                {
                    this.mini_map_point_set(app, (int)app.worp_x[i], (int)app.worp_y[i], (int)app.worp_atr_size_x[i], (int)app.worp_atr_size_y[i], 2);
                }
                app.worp_target_atr_size_x[i] = 60;
                app.worp_target_atr_size_y[i] = 60;
            }
        }
        if (app.map_worp_make_flg == 0)
        {
            int slot = (int)app.worp_chr_cnt;
            int wi = 0;
            while (wi < (int)app.map_worp_cnt)
            {
                app.worp_flg[slot] = 8;
                // Cell values are masked to 0..255 before being multiplied by map_cel_size.
                app.worp_x[slot] = (short)(((int)app.map_worp[wi][0] & 255) * app.map_cel_size);
                app.worp_y[slot] = (short)(((int)app.map_worp[wi][1] & 255) * app.map_cel_size);
                app.worp_image_num[slot] = 0;
                app.worp_muki[slot] = (sbyte)app.map_worp[wi][2];
                app.worp_height[slot] = app.map_worp[wi][5];
                app.worp_atr_size_x[slot] = (short)(app.map_worp[wi][3] * 60);
                app.worp_atr_size_y[slot] = (short)(app.map_worp[wi][4] * 60);
                // The offset is half of (target cells - 1) * 60. A 3-cell target gives 60, a
                // 1-cell target gives 0, and 0 cells gives -30, which is clamped to 0.
                int ofs_x = (app.map_worp[wi][9] - 1) * 60 / 2;
                int ofs_y = (app.map_worp[wi][10] - 1) * 60 / 2;
                if (ofs_x < 0)
                {
                    ofs_x = 0;
                }
                if (ofs_y < 0)
                {
                    ofs_y = 0;
                }
                app.worp_para[slot][0] = ((int)app.map_worp[wi][6] & 255) * app.map_cel_size + ofs_x;
                app.worp_para[slot][1] = ((int)app.map_worp[wi][7] & 255) * app.map_cel_size + ofs_y;
                app.worp_para[slot][2] = (int)((sbyte)app.map_worp[wi][8]);
                app.worp_para_cnt[slot] = 3;
                app.worp_map_name[slot] = 0;
                app.worp_bit_num[slot] = 0;
                app.worp_target_atr_size_x[slot] = (short)(app.map_worp[wi][9] * 60);
                app.worp_target_atr_size_y[slot] = (short)(app.map_worp[wi][10] * 60);
                this.mini_map_point_set(app, (int)app.worp_x[slot], (int)app.worp_y[slot], (int)app.worp_atr_size_x[slot], (int)app.worp_atr_size_y[slot], 2);
                slot++;
                wi++;
            }
            app.map_worp_make_flg = 1;
        }
        app.worp_chr_cnt += app.map_worp_cnt;
    }
    /// <summary>
    /// Monster slots start at mst_chr_idx. A live slot without flg2 bit 2 whose record is gone is
    /// parked: gchr_flg becomes 17, flg2 becomes 2 and the type becomes 2. A slot is rebuilt only
    /// when flg2 bit 2 is set and a record exists, so an empty slot that was never parked is not
    /// built here.
    /// </summary>
    private void sub_mst_make_ctrl(gameSystem.GameLib app)
    {
        app.mst_chr_cnt = app.makMstCnt;
        for (int i = 0; i < (int)app.mst_chr_cnt; i++)
        {
            int rec = (int)app.makMstIdx[i];
            int slot = i + (int)app.mst_chr_idx;
            if ((app.gchr_flg[slot] & 1) != 0 && (app.gchr_flg2[slot] & 2) == 0)
            {
                if (rec == 0)
                {
                    app.gchr_flg[slot] = 17;
                    app.gchr_flg2[slot] = 2;
                    app.gchr_char_type[slot] = 2;
                    app.map_rewrite_flg = 1;
                }
            }
            else if (rec != 0 && (app.gchr_flg2[slot] & 2) != 0)
            {
                // Both flag words are cleared before gchr_Chara refills the slot. The last three
                // arguments are fixed at 0, -1 and 0, where char_make_ctrl passes record bytes 14,
                // 13 and 15.
                app.gchr_flg[slot] = 0;
                app.gchr_flg2[slot] = 0;
                sbyte b = (sbyte)this.get_byte_code(app, rec + 3);
                this.gchr_Chara(app, slot, (short)this.get_byte_code(app, rec + 4), (short)this.get_byte_code(app, rec + 5), (sbyte)this.get_byte_code(app, rec + 1), (sbyte)this.get_byte_code(app, rec + 2), (sbyte)((int)(b >> 4) & 15), (sbyte)(b & 15), (short)this.get_byte_code(app, rec + 6), (short)this.get_byte_code(app, rec + 7), (short)this.get_byte_code(app, rec + 8), (short)this.get_byte_code(app, rec + 9), (short)this.get_byte_code(app, rec + 10), (sbyte)this.get_byte_code(app, rec + 11), (sbyte)this.get_byte_code(app, rec + 12), 0, -1, 0);
            }
        }
    }
    /// <summary>
    /// Follows the same park-and-rebuild rules as sub_mst_make_ctrl, but for object slots starting
    /// at obj_chr_idx and the record offsets in makObjIdx.
    /// </summary>
    private void sub_obj_make_ctrl(gameSystem.GameLib app)
    {
        app.obj_chr_cnt = app.makObjCnt;
        for (int i = 0; i < (int)app.obj_chr_cnt; i++)
        {
            int rec = (int)app.makObjIdx[i];
            int slot = i + (int)app.obj_chr_idx;
            if ((app.gchr_flg[slot] & 1) != 0 && (app.gchr_flg2[slot] & 2) == 0)
            {
                if (rec == 0)
                {
                    app.gchr_flg[slot] = 17;
                    app.gchr_flg2[slot] = 2;
                    app.gchr_char_type[slot] = 2;
                    app.map_rewrite_flg = 1;
                }
            }
            else if (rec != 0 && (app.gchr_flg2[slot] & 2) != 0)
            {
                app.gchr_flg[slot] = 0;
                app.gchr_flg2[slot] = 0;
                sbyte b = (sbyte)this.get_byte_code(app, rec + 3);
                
                this.gchr_Chara(app, slot, (short)this.get_byte_code(app, rec + 4), (short)this.get_byte_code(app, rec + 5), (sbyte)this.get_byte_code(app, rec + 1), (sbyte)this.get_byte_code(app, rec + 2), (sbyte)((int)(b >> 4) & 15), (sbyte)(b & 15), (short)this.get_byte_code(app, rec + 6), (short)this.get_byte_code(app, rec + 7), (short)this.get_byte_code(app, rec + 8), (short)this.get_byte_code(app, rec + 9), (short)this.get_byte_code(app, rec + 10), (sbyte)this.get_byte_code(app, rec + 11), (sbyte)this.get_byte_code(app, rec + 12), 0, -1, 0);
            }
        }
    }
    /// <param name="ev_num">character id</param>
    private bool Scr_event_go_chk(gameSystem.GameLib app, short ev_num)
    {
        // Mode 0 makes the check start the event when one applies, not just report it.
        return this.Scr_event_go_chk_sub(app, ev_num, 0);
    }
    /// <param name="ev_num">character id</param>
    private bool Scr_event_go_chk_sub(gameSystem.GameLib app, short ev_num, sbyte mode)
    {
        int rec;
        int eve_kind;
        int go;
        bool result = false;
        // No check is made while the character has bit 536870912 set, while scr_flg[KEY_DIR_22] or
        // scr_hensu[254] is nonzero (an event already started in mode 0 sets both), or when the
        // character type is 1.
        if ((app.gchr_flg[(int)ev_num] & 536870912) == 0 && (int)app.scr_flg[KEY_DIR_22] == 0 && (int)app.scr_hensu[254] == 0 && (app.gchr_char_type[(int)ev_num] != 1))
        {
            // These script variables are written for any mode once the guard passes, even if no
            // event follows.
            app.scr_hensu[253] = app.scr_hensu[266];
            app.scr_hensu[261] = (short)(ev_num & 255);
            app.scr_hensu[455] = (short)app.gchr_object_x[app.plyIdx];
            app.scr_hensu[456] = (short)app.gchr_object_y[app.plyIdx];
            eve_kind = -1;
            rec = -1;
            // Treasure box images skip the record lookup. The box's record number, item and field
            // 4 are copied into makParDat from the tbox_data record at gchr_para1 * 14.
            if (app.gchr_image_num[(int)ev_num] == 110 || app.gchr_image_num[(int)ev_num] == 112)
            {
                eve_kind = 13;
                int tbox_idx = (int)(app.gchr_para1[(int)ev_num] * 14);
                app.makParDat[0] = (short)app.gchr_para1[(int)ev_num];
                app.makParDat[1] = this.tbox_data[tbox_idx + 3];
                app.makParDat[2] = this.tbox_data[tbox_idx + 4];
            }
            else
            {
                // For other characters the event record is looked up by scr_hensu[266]; a negative
                // result means no record.
                rec = this.scr_action_chk_sub(app, (short)app.scr_hensu[266], this.tbl_make_base[1], this.tbl_make_makFlg[1], mode);
            }
            if (rec >= 0 || eve_kind != -1)
            {
                if (eve_kind == -1)
                {
                    eve_kind = this.get_byte_code(app, rec + 1);
                }
                
                // An event kind of 0 starts nothing.
                if (eve_kind != 0)
                {
                    go = 1;
                    // Kind 22 starts only when eve_msg_go_chk finds a message for the current
                    // scene.
                    if (eve_kind == 22 && !this.eve_msg_go_chk(app))
                    {
                        go = 0;
                    }
                    if (go == 1)
                    {
                        // Kind 4 resets makParCnt unless set_par_flg is set.
                        if (eve_kind == 4 && app.set_par_flg == 0)
                        {
                            app.makParCnt = 0;
                        }
                        // Only mode 0 commits the event. The fields set here make later checks
                        // fail the guard and make Scr_lock_chk report a lock until they are
                        // cleared.
                        if (mode == 0)
                        {
                            app.movKey = 0;
                            //npc chara id. 
                            app.eve_chr_num = ev_num;
                            //response: (now) Event kind id.
                            app.scr_hensu[254] = (short)eve_kind;
                            app.scr_hensu[251] = 2;
                            app.scr_flg[KEY_DIR_22] = 1;
                        }
                        result = true;
                    }
                }
            }
        }
        return result;
    }
    /// <summary>
    /// Returns true while script activity should hold the player. The checks are order sensitive. A
    /// message wait timer locks first, and a pending NPC event locks unless the walk-end state is
    /// 7. Wait modes 3 and 9 without mov_next_chk unlock early. Otherwise, any running event,
    /// character move, message or wait mode locks.
    /// </summary>
    private bool Scr_lock_chk(gameSystem.GameLib app)
    {
        if (app.scr_msg_wait_time > 0)
        {
            return true;
        }
        if (app.npc_eve_req != -1 && app.player_walk_end_flg != 7)
        {
            // Bit 256 of sys_window_flg is set whenever a lock is reported for an event or script
            // state.
            this.shared_data.sys_window_flg |= 256;
            return true;
        }
        // With mov_next_chk true, modes 3 and 9 fall through to the last check, where the nonzero
        // wait mode still locks.
        if (app.scr_msg_wait == 3 || app.scr_msg_wait == 9)
        {
            if (!app.mov_next_chk)
            {
                return false;
            }
        }
        if ((int)app.scr_flg[KEY_DIR_22] != 0 || (int)app.scr_hensu[254] != 0 || app.chr_mov_flg != 0 || app.scr_msg_idx != -1 || app.scr_msg_wait != 0)
        {
            this.shared_data.sys_window_flg |= 256;
            if (app.scr_msg_wait == 2)
            {
                // Wait mode 2 locks but clears bit 256 again, since -257 is the complement of 256.
                this.shared_data.sys_window_flg &= -257;
            }
            return true;
        }
        return false;
    }
    /// <summary>
    /// Runs a movement byte-code stream starting at idx, with chr_mov_idx as the read position.
    /// chr_mov_flg 0 sets up a new run, 2 reads commands, and 1 means a step is in progress;
    /// chr_mov_code_get switches back to 2 when a step ends. Returns true only when the end code is
    /// reached with the mover standing at its object position.
    /// </summary>
    private bool chr_mov_ctrl(gameSystem.GameLib app, int idx)
    {
        bool result = false;
        // A new run starts with the player as mover, a distance of 60, no target position (-1) and
        // speed 60 / cel_move_cnt; a cel_move_cnt of 6 gives 10.
        if (app.chr_mov_flg == 0)
        {
            app.chr_mov_ply = 0;
            app.chr_mov_idx = 0;
            app.chr_mov_flg = 2;
            app.chr_mov_num = (sbyte)app.plyIdx;
            app.chr_mov_spd = (sbyte)(60 / (int)gameSystem.cel_move_cnt);
            app.chr_mov_dis = 60;
            app.gchr_flg[(int)app.chr_mov_num] |= 262144;
            app.chr_mov_y = (app.chr_mov_x = -1);
        }
        if (app.chr_mov_flg == 2)
        {
            bool reading = true;
            // Codes -127, -126 and -125 keep reading in the same call. Every other code ends the
            // loop by clearing reading before continue.
            while (reading)
            {
                sbyte cod = (sbyte)this.get_byte_code(app, idx + (int)app.chr_mov_idx);
                switch (cod)
                {
                    // When the mover is not yet at its object position, chr_mov_idx is not
                    // advanced, so the end code is read again on the next call.
                    case -128:
                        if (app.gchr_x[(int)app.chr_mov_num] == app.gchr_object_x[(int)app.chr_mov_num] && app.gchr_y[(int)app.chr_mov_num] == app.gchr_object_y[(int)app.chr_mov_num])
                        {
                            if (app.chr_mov_ply != 0)
                            {
                                app.player_walk_end_flg = 7;
                            }
                            // -262337 is the complement of 262144 + 192, so it clears the mover
                            // bit and both bits set by code -126.
                            app.gchr_flg[(int)app.chr_mov_num] &= -262337;
                            app.chr_mov_flg = 0;
                            result = true;
                        }
                        else
                        {
                            app.map_rewrite_flg = 1;
                        }
                        reading = false;
                        continue;
                    case -127:
                        //response: specify the chr_mov_num.
                        app.gchr_flg[(int)app.chr_mov_num] &= -262337;
                        app.chr_mov_idx += 1;
                        // The byte after -127 is the index of the next mover. The mover bit moves
                        // from the old character to the new one.
                        app.chr_mov_num = (sbyte)this.get_byte_code(app, idx + (int)app.chr_mov_idx);
                        app.gchr_flg[(int)app.chr_mov_num] |= 262144;
                        app.chr_mov_idx += 1;
                        continue;
                    // -126 sets bits 192 on the mover and -125 (masking with -193) clears them;
                    // neither ends the read.
                    case -126:
                        app.gchr_flg[(int)app.chr_mov_num] |= 192;
                        app.chr_mov_idx += 1;
                        continue;
                    case -125:
                        app.gchr_flg[(int)app.chr_mov_num] &= -193;
                        app.chr_mov_idx += 1;
                        continue;
                    // Code -123 branches on the running event kind in scr_hensu[254]. Kinds 27 and
                    // 41 have their own handling; any other kind turns the mover toward slot 1 and
                    // targets that slot's object position. Every branch then starts a 60-pixel
                    // step in the mover's facing direction.
                    case -123:
                        if (app.scr_hensu[254] == 27)
                        {
                            app.gchr_muki[1] = app.scr_flg[KEY_DIR_25] = app.gchr_muki[(int)app.chr_mov_num];
                            this.world_ride_pos_set(app, 0, 2, (int)app.scr_flg[KEY_DIR_25]);
                        }
                        else if (app.scr_hensu[254] == 41)
                        {
                            app.gchr_muki[(int)app.chr_mov_num] = 2;
                            if (((int)app.sys_save[24] & 15) != 0)
                            {
                                // In kind 41, a nonzero low nibble in sys_save[24] doubles the
                                // step speed.
                                app.chr_mov_spd = (sbyte)(60 / (int)gameSystem.cel_move_cnt * 2);
                            }
                            app.ply_old_x = app.gchr_x[app.plyIdx];
                            app.ply_old_y = app.gchr_y[app.plyIdx];
                        }
                        else
                        {
                            int num = 1;
                            if (app.gchr_move_muki[(int)app.chr_mov_num] != app.gchr_muki[(int)app.chr_mov_num])
                            {
                                app.gchr_muki[(int)app.chr_mov_num] = this.move_muki_get(app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], app.gchr_x[num], app.gchr_y[num]);
                            }
                            app.chr_mov_x = app.gchr_object_x[num];
                            app.chr_mov_y = app.gchr_object_y[num];
                        }
                        app.chr_mov_dis = 60;
                        app.chr_mov_cod = app.gchr_muki[(int)app.chr_mov_num];
                        app.map_rewrite_flg = 1;
                        app.chr_mov_ply = 1;
                        app.chr_mov_flg = 1;
                        app.chr_mov_idx += 1;
                        reading = false;
                        continue;
                    // Codes -122 and -121 are handled alike. Event kinds 29 and 40 set up the ride
                    // position, and any other kind targets the character found by talk_chk in the
                    // mover's moving direction from its position.
                    case -122:
                    case -121:
                        if (app.scr_hensu[254] == 29 || app.scr_hensu[254] == 40)
                        {
                            if (app.scr_hensu[254] == 40)
                            {
                                app.gchr_muki[3] = app.scr_flg[KEY_DIR_17] = app.gchr_muki[(int)app.chr_mov_num];
                                this.world_ride_pos_set(app, 2, 2, (int)app.scr_flg[KEY_DIR_17]);
                            }
                            else
                            {
                                app.gchr_muki[2] = app.scr_flg[KEY_DIR_26] = app.gchr_muki[(int)app.chr_mov_num];
                                this.world_ride_pos_set(app, 1, 2, (int)app.scr_flg[KEY_DIR_26]);
                            }
                        }
                        else
                        {
                            int talk_idx = this.talk_chk(app, app.plyIdx, (short)((int)app.gchr_x[(int)app.chr_mov_num]), (short)((int)app.gchr_y[(int)app.chr_mov_num]), (sbyte)((int)app.gchr_move_muki[(int)app.chr_mov_num]), 256);
                            if (app.gchr_move_muki[(int)app.chr_mov_num] != app.gchr_muki[(int)app.chr_mov_num])
                            {
                                app.gchr_muki[(int)app.chr_mov_num] = this.move_muki_get(app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], app.gchr_x[talk_idx], app.gchr_y[talk_idx]);
                            }
                            app.chr_mov_x = app.gchr_object_x[talk_idx];
                            app.chr_mov_y = app.gchr_object_y[talk_idx];
                        }
                        app.chr_mov_dis = 60;
                        app.chr_mov_cod = app.gchr_muki[(int)app.chr_mov_num];
                        app.map_rewrite_flg = 1;
                        app.chr_mov_ply = 1;
                        app.chr_mov_flg = 1;
                        app.chr_mov_idx += 1;
                        reading = false;
                        continue;
                    // Code -124 scrolls the view. It sets scr_flg[KEY_DIR_SC_DN], aligns the view
                    // with the scroll position, doubles the speed and sets the distance so the
                    // mover walks out of view in its current direction.
                    case -124:
                        app.scr_flg[KEY_DIR_SC_DN] = 1;
                        app.view_x = (app.view_object_x = (int)((float)app.scr_x));
                        app.view_y = (app.view_object_y = (int)((float)app.scr_y));
                        app.chr_mov_spd = (sbyte)(60 / (int)gameSystem.cel_move_cnt * 2);
                        switch ((int)app.chr_mov_cod)
                        {
                            case 0:
                                // The screen width is rounded up to whole 60-pixel cells: a width
                                // of 800 gives 14 cells, or 840 pixels.
                                app.chr_mov_dis = (short)((int)app.scr_x + ((screen_width + 59) / 60) * 60 - (int)app.gchr_x[(int)app.chr_mov_num]);
                                break;
                            case 1:
                                app.chr_mov_dis = (short)((int)app.gchr_y[(int)app.chr_mov_num] - (int)app.scr_y + 60);
                                break;
                            case 2:
                                // With direction 2, gchr_x 300 and scr_x 120, the distance is 300
                                // - 120 + 60 = 240.
                                app.chr_mov_dis = (short)((int)app.gchr_x[(int)app.chr_mov_num] - (int)app.scr_x + 60);
                                break;
                            case 3:
                                app.chr_mov_dis = (short)((int)app.scr_y + ((screen_height + 59) / 60) * 60 - (int)app.gchr_y[(int)app.chr_mov_num]);
                                break;
                        }
                        // Reusing the current direction makes the shared step code below keep the
                        // mover heading the same way.
                        cod = app.chr_mov_cod;
                        break;
                }
                // Any byte without a case of its own, and code -124, reaches this point and
                // becomes the move code of a new step.
                app.map_rewrite_flg = 1;
                if ((int)app.chr_mov_num == app.plyIdx)
                {
                    app.chr_mov_ply = 1;
                }
                app.chr_mov_cod = cod;
                app.chr_mov_flg = 1;
                app.chr_mov_idx += 1;
                reading = false;
            }
        }
        return result;
    }
    /// <summary>
    /// Returns true while num is the current mover and a step is in progress. When there is no
    /// target (-1) or the mover stands on the target position, chr_mov_flg returns to 2, so the
    /// next chr_mov_ctrl call reads the following command.
    /// </summary>
    private bool chr_mov_code_get(gameSystem.GameLib app, int num)
    {
        bool result = false;
        if (app.chr_mov_flg == 1 && (int)app.chr_mov_num == num)
        {
            if (app.chr_mov_x == -1 || app.chr_mov_y == -1 || ((int)app.chr_mov_x == app.gchr_x[num] && (int)app.chr_mov_y == (int)app.gchr_y[num]))
            {
                app.chr_mov_flg = 2;
            }
            result = true;
        }
        return result;
    }
    /// <summary>
    /// The chk_event result for the current scene is stored in both map_msg_eve and scr_hensu[436]
    /// before the message check.
    /// </summary>
    private bool eve_msg_go_chk(gameSystem.GameLib app)
    {
        app.map_msg_eve = (app.scr_hensu[436] = this.chk_event(app, 4, (int)app.scr_hensu[460]));
        return this.eve_msg_go_chk_sub(app, app.scr_hensu[436]);
    }
    /// <summary>
    /// A value of 9999 means no event. Otherwise the message key is 10000 + ev_num (event 12 gives
    /// 10012). When chk_scr_msg finds the key in message set scr_hensu[467], the key goes to
    /// scr_hensu[439] and messages are cleared with scr_msg_clr.
    /// </summary>
    private bool eve_msg_go_chk_sub(gameSystem.GameLib app, short ev_num)
    {
        if ((int)ev_num != 9999)
        {
            int msg_key = this.map_eve_msg_key_get(app, (int)ev_num);
            if (this.chk_scr_msg(app, (int)app.scr_hensu[467], msg_key) != -1)
            {
                app.scr_hensu[439] = (short)msg_key;
                this.scr_msg_clr(app, 0);
                return true;
            }
        }
        // On failure scr_hensu[439] is set to 9999, so no key from an earlier check remains.
        app.scr_hensu[439] = 9999;
        return false;
    }
    private int map_eve_msg_key_get(gameSystem.GameLib app, int ev_num)
    {
        return 10000 + ev_num;
    }
}

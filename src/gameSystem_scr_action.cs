/*
 * Runs the game's byte-coded scripts and builds the shop menu lists. scr_action_chk_sub walks
 * condition records. It either returns the first record whose conditions all hold, or, in collect
 * mode, stores every record's outcome. Its opcodes read and write app.scr_flg and app.scr_hensu,
 * the same shared arrays the message and shop code use. Message handling finds a numbered label
 * through chk_scr_dat and chk_scr_msg, splits NAME=value pairs with cmd_dat_get, applies them to
 * battle state in msg_game_set, and moves app.scr_msg_idx or queues a map warp in msg_jmp_chk.
 * shop_menu_make fills parallel per-row arrays (names, item numbers, prices, counts) from the
 * tables declared here, then resets the menu cursor.
 */
using System;
public partial class gameSystem
{
    /// <summary>
    /// Guild shop rows stored flat as pairs: [row*2] is the price and [row*2+1] is the item number,
    /// as read in shop_menu_make mode 7.
    /// </summary>
    private short[] item_guild_shop_tbl;

    /// <summary>
    /// Indexed by a weapon slot type minus one (slot types start at 1); gives the tier row used to
    /// look up rank_slot_price_tbl.
    /// </summary>
    private byte[] slot_rank_tbl;

    /// <summary>
    /// Two prices per tier: [tier*2] is charged per rank below 30, and [tier*2+1] per rank at 30 or
    /// above.
    /// </summary>
    private short[] rank_slot_price_tbl;



    /// <summary>
    /// One bit mask per item number 0..219; bit n set means shop n lists that item in the mode 1
    /// menu.
    /// </summary>
    private System.Int32[] item_shop_tbl = make_item_shop_tbl( 220 );

    /// <summary>
    /// A negative price keeps an item out of the item sell list and shows as -1 for weapons.
    /// [item number] price in gold: every item 100.
    /// </summary>
    private System.Int32[] item_price_tbl = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Repeat(100, item_nam_tbl.Length));


    /// <summary>
    /// Point (ALP) item shop rows: {price in points, unused, item number, items per purchase,
    /// most that can be held}. 快癒草, 月光草 and the old key (item 243, which opens a timed chest
    /// early), 10 points each.
    /// </summary>
    private static short[,] kakin_item_para = {
        { 10, 0, 23, 1, 99 },
        { 10, 0, 24, 1, 99 },
        { 10, 0, 243, 1, 99 },
    };



    /// <summary>
    /// Walks the condition records that follow start_idx. Each record is an op byte, a base_size
    /// header, then opcodes; a byte of 255, 254 or 230 ends the record, and 254 also ends the
    /// table. flg_pos stays 1 while every condition so far passes. With makFlg 0 or 2 it returns
    /// the start of the first passing record, or -1 if the table ends first. makFlg 2 resumes from
    /// scr_hensu[253] and saves its place there. With makFlg 1 it scans every record into the mak
    /// lists and returns 0 at 254; chk_mode 0 lets write opcodes act.
    /// </summary>
    private int scr_action_chk_sub(GameLib app, int start_idx, int base_size, int makFlg, int chk_mode)
    {
        int flg_pos;
        int op;
        int sz;
        int dat;
        int type;
        int num;
        int bit_no;
        int bit_no_dat;
        int bmsnum;
        int dat2;
        int flg_val;
        int chr_slot;
        int tmpX;
        int tmpY;
        int tmpX2;
        int tmpY2;
        bool check;
        int tmpIdx;
        int jmp_chk_idx;
        int jmp_fuk_flg;
        // par_num 1 means a record can only pass if par_flg was set inside it, by opcode 238 or a
        // mode-0 opcode 232; par_flg is cleared at every record end.
        int par_num = 0;
        int par_flg = 0;
        int par_add = 0;
        int fuk_timing_idx;
        // Keeps only the low 16 bits, so a sign-extended index becomes an offset: -1 becomes
        // 65535.
        start_idx &= 65535;
        // These counters are cleared on every call, so collect mode rebuilds the lists from zero
        // each time.
        app.set_par_flg = 0;
        app.makFlgCnt = 0;
        app.makWorpCnt = 0;
        app.makMstCnt = app.makObjCnt = 0;
        app.makMedalCnt = 0;
        // Resume mode takes its start from scr_hensu[253] and clears scr_hensu[254]. When
        // scr_hensu[262], the value opcode 238 compares against, is neither plyIdx nor 200,
        // par_num makes every record depend on par_flg.
        if (makFlg == 2)
        {
            start_idx = app.scr_hensu[253] & 65535;
            app.scr_hensu[254] = 0;
            fuk_timing_idx = app.scr_hensu[262];
            if (fuk_timing_idx != app.plyIdx && fuk_timing_idx != 200)
            {
                par_num = 1;
            }
        }
        tmpIdx = start_idx;
        op = get_byte_code(app, start_idx);
        if (makFlg == 2)
        {
            // In resume mode, a saved position already at the table end clears the saved position
            // and reports no match.
            if (op == 254)
            {
                app.scr_hensu[253] = 0;
                return -1;
            }
        }
        // jmp_fuk_flg blocks this record's flag, variable and item writes when its second header
        // byte equals KEY_DIR_SC_DN and scr_flg[2] is nonzero; conditions are still evaluated.
        flg_pos = 1;
        jmp_fuk_flg = 0;
        if (get_byte_code(app, start_idx + 1) == KEY_DIR_SC_DN)
        {
            if (app.scr_flg[2] != 0)
            {
                jmp_fuk_flg = 1;
            }
        }
        // Skip the header so the loop starts on the first opcode.
        start_idx += base_size;
        while (true)
        {
            dat = get_byte_code(app, start_idx);
            // End of the current record: settle its outcome before moving on or returning.
            if (dat == 255 || dat == 254 || dat == 230)
            {
                // A record whose conditions passed still fails in par_num mode unless par_flg was
                // set while reading it.
                if (flg_pos == 1)
                {
                    if (par_num == 1 && par_flg == 0)
                    {
                        flg_pos = 0;
                    }
                }

                par_flg = 0;
                // Keep scanning when collecting, or when this record failed and the table goes on;
                // otherwise fall through to the return branch.
                if (makFlg == 1 || (flg_pos == 0 && dat != 254))
                {
                    if (makFlg == 1)
                    {
                        // Records with op 230 are sorted by the high nibble of their fourth header
                        // byte. Since par_add is 0 here, only the KEY_DIR_SC_DN type is stored, in
                        // the warp list; types 1 and others reach the monster and object lists
                        // only when par_add is nonzero. Each entry is the record start, or 0 when
                        // the record failed.
                        if (op == 230)
                        {
                            type = get_byte_code(app, tmpIdx + 3);
                            type >>= 4;
                            if (par_add != 0 || type == KEY_DIR_SC_DN)
                            {
                                if (type == KEY_DIR_SC_DN)
                                {
                                    app.makWorpIdx[app.makWorpCnt] = flg_pos == 1 ? tmpIdx : 0;
                                    app.makWorpCnt++;
                                }
                                else
                                {
                                    if (type == 1)
                                    {
                                        app.makMstIdx[app.makMstCnt] = flg_pos == 1 ? tmpIdx : 0;
                                        app.makMstCnt++;
                                    }
                                    else
                                    {
                                        app.makObjIdx[app.makObjCnt] = flg_pos == 1 ? tmpIdx : 0;
                                        app.makObjCnt++;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // makFlgIdx takes at most 190 entries; later records are still
                            // evaluated but not stored.
                            if (app.makFlgCnt < 190)
                            {
                                app.makFlgIdx[app.makFlgCnt++] = flg_pos == 1 ? tmpIdx : 0;
                            }
                        }
                        // In collect mode the table end returns 0 only after the last record has
                        // been stored.
                        if (dat == 254)
                        {
                            return 0;
                        }
                    }

                    // Start the next record: conditions pass until one fails, its own jmp_fuk_flg
                    // is computed, and tmpIdx keeps its start for the return value. The terminator
                    // byte just read becomes the new op.
                    flg_pos = 1;
                    jmp_fuk_flg = 0;
                    if (get_byte_code(app, start_idx + 1) == KEY_DIR_SC_DN)
                    {
                        if (app.scr_flg[2] != 0)
                        {
                            jmp_fuk_flg = 1;
                        }
                    }

                    tmpIdx = start_idx;
                    start_idx += base_size;
                    op = dat;
                    par_add = 0;
                }
                else
                {
                    // Resume mode saves the terminator position, so the next call with makFlg 2
                    // continues with the record after it.
                    if (makFlg == 2)
                    {
                        app.scr_hensu[253] = (short)start_idx;
                    }

                    // tmpIdx is the start of the record just finished; in this branch flg_pos can
                    // be 0 only at the 254 table end.
                    if (flg_pos != 0)
                    {
                        return tmpIdx;
                    }
                    else
                    {
                        return -1;
                    }
                }
            }
            else
            {
                // Each opcode sets sz to its length in bytes. An opcode not listed leaves sz at 0,
                // which stops the loop and returns 0.
                flg_val = 0;
                sz = 0;
                switch (dat)
                {
                    // Flag test over a list of flag numbers that ends at the first byte of 230 or
                    // more: 253 needs each flag set, 252 needs each flag to be 0. Each pass tests
                    // the number read on the previous pass, so the first pass (num -1) only reads;
                    // sz ends on the terminator.
                    case 253:
                    case 252:
                        flg_val = 1;
                        if (dat == 252)
                        {
                            flg_val = 0;
                        }

                        num = -1;
                        sz = 1;
                        do
                        {
                            if (num != -1)
                            {
                                if (flg_val != 0)
                                {
                                    // Flags 6 to 9 are bit sets addressed by scr_flg[10].
                                    // Comparing the flag with itself plus that bit passes only if
                                    // the bit is already on: scr_flg[7]=5 and scr_flg[10]=1 give
                                    // 5|2=7, which differs from 5, so the record fails.
                                    if (num >= 6 && num <= 9)
                                    {
                                        flg_val = app.scr_flg[num] | 1 << app.scr_flg[10];
                                    }
                                    else
                                    {
                                        flg_val = 1;
                                    }
                                }

                                // Three flag numbers are read from the ride-map state through
                                // world_flg_ride_map_get instead of from scr_flg.
                                if (num == KEY_SENSOR_INIT)
                                {
                                    if (world_flg_ride_map_get(app, 1) != flg_val)
                                    {
                                        flg_pos = 0;
                                    }
                                }
                                else if (num == 65)
                                {
                                    if (world_flg_ride_map_get(app, 3) != flg_val)
                                    {
                                        flg_pos = 0;
                                    }
                                }
                                else if (num == 58)
                                {
                                    if (world_flg_ride_map_get(app, 2) != flg_val)
                                    {
                                        flg_pos = 0;
                                    }
                                }
                                else if (app.scr_flg[num] != flg_val)
                                {
                                    flg_pos = 0;
                                }
                            }

                            // A byte of 230 or more ends the list and is left for the main loop as
                            // the next opcode.
                            dat = get_byte_code(app, start_idx + sz);
                            if (dat < 230)
                            {
                                num = get_byte_code(app, start_idx + sz);
                                sz++;
                            }
                        }
                        while (dat < 230);

                        break;
                    // Parameter list for the record. The count restarts only while the record
                    // still passes, and values are copied only in chk_mode 0. The SByte cast turns
                    // larger values negative, so 200 is stored as -56.
                    case 236:
                        if (flg_pos != 0)
                        {
                            app.makParCnt = 0;
                            app.set_par_flg = 1;
                        }

                        sz = 1;
                        for (; ; )
                        {
                            dat = get_byte_code(app, start_idx + sz);
                            if (dat < 230)
                            {
                                if (chk_mode == 0)
                                {
                                    if (flg_pos != 0)
                                    {
                                        app.makParDat[app.makParCnt++] = (System.SByte)dat;
                                    }
                                }
                            }
                            else
                            {
                                break;
                            }

                            sz++;
                        }

                        break;
                    // Sets scr_flg[index] to the operand; for flags 6 to 9 it sets or clears only
                    // bit scr_flg[10]. It runs only if every earlier opcode in the record passed,
                    // so a later condition in the same record can still fail after the write.
                    // chrMakChk is raised after the write.
                    case 235:
                        if (chk_mode == 0 && flg_pos != 0)
                        {
                            if (jmp_fuk_flg == 0)
                            {
                                bit_no = get_byte_code(app, start_idx + 1);
                                bit_no_dat = get_byte_code(app, start_idx + 2);
                                if (bit_no >= 6 && bit_no <= 9)
                                {
                                    if (bit_no_dat != 0)
                                    {
                                        bit_no_dat = app.scr_flg[bit_no] | 1 << app.scr_flg[10];
                                    }
                                    else
                                    {
                                        bit_no_dat = app.scr_flg[bit_no] & ~(1 << app.scr_flg[10]);
                                    }
                                }

                                app.scr_flg[bit_no] = (System.SByte)bit_no_dat;
                                app.chrMakChk = true;
                            }
                        }

                        sz = 3;
                        break;
                    // Writes the operand into scr_hensu at the given index, under the same pass,
                    // chk_mode and jmp_fuk_flg gates as opcode 235.
                    case 234:
                        if (chk_mode == 0 && flg_pos != 0 && jmp_fuk_flg == 0)
                        {
                            bit_no = get_byte_code(app, start_idx + 1);
                            bit_no_dat = get_byte_code(app, start_idx + 2);
                            app.scr_hensu[bit_no] = (short)bit_no_dat;
                            app.chrMakChk = true;
                        }

                        sz = 3;
                        break;
                    // Passes both operands to item_chk under the same gates; each of the three
                    // write opcodes is three bytes long whether or not it runs.
                    case 233:
                        if (chk_mode == 0 && flg_pos != 0 && jmp_fuk_flg == 0)
                        {
                            bit_no = get_byte_code(app, start_idx + 1);
                            bit_no_dat = get_byte_code(app, start_idx + 2);
                            item_chk(app, bit_no, bit_no_dat);
                        }

                        sz = 3;
                        break;
                    // Applies a mode to a list of characters. Mode 0 clears bit 16 of gchr_flg
                    // (-17 is ~16), resets the character, re-indexes it at its position, requests
                    // a map redraw and sets par_flg. Mode 1 sets bits 128, 64 and 2 (194). Mode 2
                    // clears the same bits, since -195 is ~194.
                    case 232:
                        bit_no = get_byte_code(app, start_idx + 1);
                        sz = 2;
                        while (true)
                        {
                            dat = get_byte_code(app, start_idx + sz);
                            if (dat < 230)
                            {
                                if (chk_mode == 0 && flg_pos != 0 && jmp_fuk_flg == 0)
                                {
                                    if (bit_no == 0)
                                    {
                                        app.gchr_flg[dat] &= -17;
                                        gchr_Reset(app, dat);
                                        chr_idx_search(app, dat, app.gchr_x[dat], app.gchr_y[dat], 1);
                                        app.map_rewrite_flg = 1;
                                        par_flg = 1;
                                    }
                                    else
                                    {
                                        if (bit_no == 1)
                                        {
                                            app.gchr_flg[dat] |= 194;
                                        }
                                        else
                                        {
                                            if (bit_no == 2)
                                            {
                                                app.gchr_flg[dat] &= -195;
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                break;
                            }

                            sz++;
                        }

                        break;
                    // Flag comparison: the opcode itself is passed to chk_flg as the comparison
                    // kind, with the flag index and operand taken from the next two bytes.
                    case 240:
                    case 241:
                    case 242:
                    case 243:
                    case 244:
                    case 245:
                        bit_no = dat;
                        bit_no_dat = get_byte_code(app, start_idx + 1);
                        bmsnum = get_byte_code(app, start_idx + 2);
                        if (chk_flg(app, bit_no_dat, bmsnum, bit_no) == 0)
                        {
                            flg_pos = 0;
                        }

                        sz = 3;
                        break;
                    // Variable comparison through chk_hensu with the same layout. For index 468
                    // under opcode 247, scr_hensu[468] is first refreshed: from chk_event with
                    // scr_hensu[460] when scr_flg[230+operand] is 0, otherwise to 9999.
                    case 246:
                    case 247:
                    case 248:
                    case 249:
                    case 250:
                    case 251:
                        check = true;
                        bit_no = dat;
                        bit_no_dat = get_byte_code(app, start_idx + 1);
                        bmsnum = get_byte_code(app, start_idx + 2);
                        if (bit_no_dat == 468)
                        {
                            if (bit_no == 247)
                            {
                                if (app.scr_flg[230 + bmsnum] == 0)
                                {
                                    app.scr_hensu[468] = chk_event(app, 4, app.scr_hensu[460]);
                                }
                                else
                                {
                                    app.scr_hensu[468] = 9999;
                                }
                            }
                        }

                        if (check)
                        {
                            if (chk_hensu(app, bit_no_dat, bmsnum, bit_no) == 0)
                            {
                                flg_pos = 0;
                            }
                        }

                        sz = 3;
                        break;
                    // Item data test: item_base_tbl[item] plus an offset is compared with a value.
                    // An optional fourth operand below 230 picks the comparison kind (default 1)
                    // and makes the opcode five bytes long.
                    case 239:
                        bit_no = 1;
                        dat2 = get_byte_code(app, start_idx + 1);
                        bit_no_dat = get_byte_code(app, start_idx + 2);
                        num = get_byte_code(app, start_idx + 3);
                        sz = 4;
                        type = get_byte_code(app, start_idx + 4);
                        if (type < 230)
                        {
                            bit_no = type;
                            sz++;
                        }

                        if (chk_data(app, item_base_tbl[dat2] + bit_no_dat, num, bit_no) == 0)
                        {
                            flg_pos = 0;
                        }

                        break;
                    // Position test against scr_hensu[455] and [456], with operands in units of
                    // 60. Without the KEY_DIR_1 bit, the position must equal (x*60, y*60). With
                    // it, the position must lie in the inclusive box from x*60 to (x+w)*60: x=2
                    // and w=1 accept 120 through 180.
                    case 231:
                        check = false;
                        dat2 = bit_no = get_byte_code(app, start_idx + 1);
                        sz = 4;
                        tmpX = get_byte_code(app, start_idx + 2);
                        tmpY = get_byte_code(app, start_idx + 3);
                        tmpX *= 60;
                        tmpY *= 60;
                        if ((bit_no & KEY_DIR_1) == 1)
                        {
                            sz = 6;
                            tmpX2 = get_byte_code(app, start_idx + 4);
                            tmpY2 = get_byte_code(app, start_idx + 5);
                            tmpX2 *= 60;
                            tmpY2 *= 60;
                            if (app.scr_hensu[455] >= tmpX)
                            {
                                if (app.scr_hensu[455] <= tmpX + tmpX2)
                                {
                                    if (app.scr_hensu[456] >= tmpY)
                                    {
                                        if (app.scr_hensu[456] <= tmpY + tmpY2)
                                        {
                                            check = true;
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            if (app.scr_hensu[455] == tmpX)
                            {
                                if (app.scr_hensu[456] == tmpY)
                                {
                                    check = true;
                                }
                            }
                        }

                        if (!check)
                        {
                            flg_pos = 0;
                        }

                        break;
                    // Character test: 237 compares scr_hensu[261], and 238 compares scr_hensu[262]
                    // and also sets par_flg. The list passes if any entry matches. chkChrHit holds
                    // the list position of the last match: list 5,7 with value 7 gives 1. A record
                    // that has already failed stays failed.
                    case 238:
                    case 237:
                        if (dat == 238)
                        {
                            par_flg = 1;
                        }

                        chr_slot = dat - 237;
                        sz = 1;
                        jmp_chk_idx = 0;
                        app.chkChrHit = -1;
                        for (; ; )
                        {
                            num = get_byte_code(app, start_idx + sz);
                            if (num < 230)
                            {
                                if (app.scr_hensu[261 + chr_slot] == num)
                                {
                                    jmp_chk_idx = 1;
                                    app.chkChrHit = sz - 1;
                                }
                            }
                            else
                            {
                                if (flg_pos != 0)
                                {
                                    flg_pos = jmp_chk_idx;
                                }

                                break;
                            }

                            sz++;
                        }

                        break;
                }

                // Advance past the opcode and its operands.
                start_idx += sz;
                if (sz == 0)
                {
                    break;
                }
            }
        }

        return 0;
    }

    /// <summary>
    /// Scans forward from start_idx with get_scr_code and returns the index of the first code equal
    /// to the low byte of chk_dat. A 255 whose next raw byte is 252 marks the script end and
    /// returns -1.
    /// </summary>
    private int chk_scr_dat(GameLib app, int start_idx, int chk_dat)
    {
        int scr;
        int dat = (chk_dat & 255);
        for (; ; )
        {
            scr = get_scr_code(app, start_idx, 0);
            if (scr == 255)
            {
                if ((app.scr_data[start_idx + 1] & 255) == 252)
                {
                    return -1;
                }
            }

            if (scr == dat)
            {
                break;
            }

            start_idx++;
        }

        return start_idx;
    }

    /// <summary>
    /// Finds message label chknum, written as code 92, then decimal digits, then code 0. Returns
    /// the index just past that 0, so label 12 found at s returns s+4, and stores the matched
    /// number in scr_now_chk_msg. A label of 9999 matches any chknum. Returns -1, and leaves
    /// scr_now_chk_msg at -1, when the script end comes first.
    /// </summary>
    private int chk_scr_msg(GameLib app, int start, int chknum)
    {
        int i;
        int non_digit;
        int pos = -1;
        int tmp;
        System.Text.StringBuilder sb = new System.Text.StringBuilder(string.Empty);
        string str = string.Empty;
        app.scr_now_chk_msg = -1;
        // A negative start is cut to its low 16 bits, matching the masking in scr_action_chk_sub.
        if (start < 0)
        {
            start &= 65535;
        }

        do
        {
            start = chk_scr_dat(app, start, 92);
            if (start >= 0)
            {
                i = 1;
                non_digit = 0;
                sb.Length = 0;
                for (; ; )
                {
                    tmp = get_scr_code(app, start + i, 0);
                    // Digit codes 48 to 57 are collected; the first other code ends the run and
                    // stays in tmp.
                    if (tmp >= 48 && tmp <= 57)
                    {
                        sb.Append((char)tmp);
                        i++;
                    }
                    else
                    {
                        non_digit = 1;
                    }

                    if (non_digit != 0)
                    {
                        break;
                    }
                }

                // Only a run ended by code 0 counts as a label. An empty run makes int.Parse throw
                // and is read as 0.
                if (tmp == 0)
                {
                    try
                    {
                        tmp = int.Parse(sb.ToString());
                    }
                    catch (System.Exception)
                    {
                        tmp = 0;
                    }

                    sb.Length = 0;
                    if (tmp == chknum || tmp == 9999)
                    {
                        pos = start + i + 1;
                        app.scr_now_chk_msg = tmp;
                    }
                }

                // Step past this marker so the next search does not find it again.
                start++;
            }
        }
        while (pos == -1 && start >= 0);
        return pos;
    }

    /// <summary>
    /// Reads one NAME=value pair from str, starting at idx, through states 0 to 3. State 0 waits
    /// for code 40 or 44. State 1 reads the name up to code 61. State 2 reads the value up to code
    /// 44 or 41 and parses it with str_num_get. State 3 looks past a 41 for code 92 or 40. Results
    /// go to app.get_cmd and app.get_dat, and app.str_num_idx marks where the next call starts.
    /// Returns 0 when another pair follows and 1 when the list ends.
    /// </summary>
    private int cmd_dat_get(GameLib app, sbyte[] str, int idx, int mode = 0)
    {
        string dat_str = string.Empty;
        int tmp_idx;
        int search;
        int rtn;
        sbyte search_code;
        byte[] buf = new byte[30];
        app.str_num_idx = tmp_idx = idx;
        app.str_end_cod = (char)0;
        search = 0;
        rtn = 1;
        while (search < 4)
        {
            search_code = str[idx];
            switch (search)
            {
                // tmp_idx ends one past the opener, where the name begins.
                case 0:
                    if (search_code == 40 || search_code == 44)
                    {
                        tmp_idx = idx;
                        search = 1;
                    }

                    tmp_idx++;
                    break;
                case 1:
                    if (search_code == 61)
                    {
                        app.get_cmd = sjis_to_unicode(str, tmp_idx, idx - tmp_idx);
                        tmp_idx = idx + 1;
                        search = 2;
                    }
                    else
                    {
                        // In mode 1 a token with no code 61 is read as a bare value. get_cmd
                        // becomes empty and the same byte is handled as the value end, so a group
                        // holding only 5 gives get_dat 5.
                        if (mode == 1)
                        {
                            if (search_code == 44 || search_code == 41)
                            {
                                app.get_cmd = string.Empty;
                                goto case 2;
                            }
                        }
                    }

                    break;
                case 2:
                    if (search_code == 44 || search_code == 41)
                    {
                        // The length includes the terminator so str_num_get can stop on it.
                        dat_str = sjis_to_unicode(str, tmp_idx, (idx - tmp_idx + 1));
                        app.get_dat = str_num_get(app, dat_str, 0, ",)", 0);
                        // Code 44 means another pair follows; the next call starts on this byte,
                        // which state 0 accepts as an opener.
                        if (search_code == 44)
                        {
                            app.str_num_idx = idx;
                            rtn = 0;
                            search = 4;
                        }
                        else
                        {
                            search = 3;
                        }
                    }

                    break;
                case 3:
                    // Code 92 ends the command with return 1. Code 40 opens another group and
                    // returns 0, with the index on the new opener.
                    if (search_code == 92)
                    {
                        app.str_num_idx = idx;
                        search = 4;
                    }
                    else
                    {
                        if (search_code == 40)
                        {
                            app.str_num_idx = idx;
                            search = 4;
                            rtn = 0;
                        }
                    }

                    break;
            }

            idx++;
        }

        return rtn;
    }

    /// <summary>
    /// Runs an inline battle command at scr_msg_idx. After btl_wait_jyoken_reset, it reads pairs
    /// with cmd_dat_get until that returns 1 and applies each pair by name to battle state or
    /// script variables. Unknown names change nothing, as do I, KS and EX. The code after the list
    /// then decides how the message continues. Last, bup_set(app, 0, 3) runs and the soft key
    /// change counters are cleared.
    /// </summary>
    private void msg_game_set(GameLib app)
    {
        int tmp_idx;
        int search = 0;
        int exist = 0;
        btl_wait_jyoken_reset(app);
        // Step past the byte that introduced the command so cmd_dat_get starts inside the list.
        app.scr_msg_idx++;
        app.scr_hensu[437] = 2;
        while (search == 0)
        {
            // exist stays 0, so every pair here must carry a name before its value.
            search = cmd_dat_get(app, app.scr_data, app.scr_msg_idx, exist);
            if (app.get_cmd == "G")
            {
                app.scr_hensu[438] = (short)app.get_dat;
            }
            else
            {
                if (app.get_cmd == "P")
                {
                    app.scr_hensu[478] = (short)app.get_dat;
                }
                else
                {
                    if (app.get_cmd == "F")
                    {
                        app.scr_btl_field = (short)app.get_dat;
                    }
                    else
                    {
                        // W opens a new wait entry by advancing scr_btl_wait_idx. D, C and L then
                        // fill that same entry, so they must come after their W.
                        if (app.get_cmd == "W")
                        {
                            app.scr_btl_wait_idx++;
                            app.scr_btl_wait[app.scr_btl_wait_idx] = (short)app.get_dat;
                        }
                        else
                        {
                            if (app.get_cmd == "D")
                            {
                                app.scr_btl_wait_dat[app.scr_btl_wait_idx] = app.get_dat;
                            }
                            else
                            {
                                if (app.get_cmd == "C")
                                {
                                    app.scr_btl_wait_chr[app.scr_btl_wait_idx] = (short)btl_chr_idx_get(app, app.get_dat);
                                }
                                else
                                {
                                    if (app.get_cmd == "L")
                                    {
                                        app.scr_btl_wait_label[app.scr_btl_wait_idx] = app.get_dat;
                                    }
                                    else
                                    {
                                        if (app.get_cmd == "I")
                                        {
                                        }
                                        else
                                        {
                                            // K, TOP and NXT place the battle character for values
                                            // 210 to 223 at a queue position. The position is 0
                                            // for K and TOP and 1 for NXT, plus one when btl_pha
                                            // is 5, so NXT in phase 5 uses position 2. Other
                                            // values are ignored.
                                            if ((app.get_cmd == "K") || (app.get_cmd == "TOP") || (app.get_cmd == "NXT"))
                                            {
                                                if (app.get_dat >= 210 && app.get_dat <= 223)
                                                {
                                                    int tmp = 0;
                                                    if (app.get_cmd == "K")
                                                    {
                                                        tmp = 1;
                                                    }

                                                    int player_num = btl_chr_idx_get(app, app.get_dat);
                                                    int po = 0;
                                                    if (app.get_cmd == "NXT")
                                                    {
                                                        po = 1;
                                                    }

                                                    if (app.btl_pha == 5)
                                                    {
                                                        po = po + 1;
                                                    }

                                                    // The position is recorded in btl_que_chr_pos_ini
                                                    // and applied at once through btl_que_chr_pos_set.
                                                    app.btl_que_chr_pos_ini[po] = player_num;
                                                    btl_que_chr_pos_set(app, player_num, po);
                                                }
                                            }
                                            else
                                            {
                                                if (app.get_cmd == "KS")
                                                {
                                                }
                                                else
                                                {
                                                    if (app.get_cmd == "COM")
                                                    {
                                                        // COM 4 sets btl_tut_flg and scr_btl_sakusen_lock, 2
                                                        // sets only the lock, 9 clears both, and 3 clears
                                                        // only the lock. COM 5 and 6 are stored in
                                                        // btl_last_flg, and 7 sets que_irekae_lock. Other
                                                        // codes do nothing.
                                                        switch (app.get_dat)
                                                        {
                                                            case 4:
                                                                app.btl_tut_flg = 1;
                                                                app.scr_btl_sakusen_lock = 1;
                                                                break;
                                                            case 2:
                                                                app.scr_btl_sakusen_lock = 1;
                                                                break;
                                                            case 9:
                                                                app.btl_tut_flg = 0;
                                                                app.scr_btl_sakusen_lock = 0;
                                                                break;
                                                            case 3:
                                                                app.scr_btl_sakusen_lock = 0;
                                                                break;
                                                            case 5:
                                                            case 6:
                                                                app.btl_last_flg = (short)app.get_dat;
                                                                break;
                                                            case 7:
                                                                app.que_irekae_lock = 1;
                                                                break;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        if (app.get_cmd == "US")
                                                        {
                                                            app.btl_skl_use_select = (short)app.get_dat;
                                                        }
                                                        else
                                                        {
                                                            // ND, OD and SC add the battle character's bit to a
                                                            // mask, so character index 3 adds 8; EC and TGT
                                                            // store the index itself.
                                                            if (app.get_cmd == "ND")
                                                            {
                                                                int btl_chr = btl_chr_idx_get(app, app.get_dat);
                                                                app.btl_chr_no_death |= (1 << btl_chr);
                                                            }
                                                            else
                                                            {
                                                                if (app.get_cmd == "OD")
                                                                {
                                                                    int btl_chr = btl_chr_idx_get(app, app.get_dat);
                                                                    app.btl_chr_one_death |= (1 << btl_chr);
                                                                }
                                                                else
                                                                {
                                                                    if (app.get_cmd == "EC")
                                                                    {
                                                                        int btl_chr = btl_chr_idx_get(app, app.get_dat);
                                                                        app.btl_end_chr = btl_chr;
                                                                    }
                                                                    else
                                                                    {
                                                                        if (app.get_cmd == "TGT")
                                                                        {
                                                                            int btl_chr = btl_chr_idx_get(app, app.get_dat);
                                                                            app.btl_eve_target = (short)btl_chr;
                                                                        }
                                                                        else
                                                                        {
                                                                            if (app.get_cmd == "SC")
                                                                            {
                                                                                int btl_chr = btl_chr_idx_get(app, app.get_dat);
                                                                                app.btl_menu_sel_chr |= (1 << btl_chr);
                                                                            }
                                                                            else
                                                                            {
                                                                                if (app.get_cmd == "EX")
                                                                                {
                                                                                }
                                                                                else
                                                                                {
                                                                                    if (app.get_cmd == "TK0US")
                                                                                    {
                                                                                        app.toki_btl_skl_use_select[0] = (short)app.get_dat;
                                                                                    }
                                                                                    else
                                                                                    {
                                                                                        if (app.get_cmd == "TK1US")
                                                                                        {
                                                                                            app.toki_btl_skl_use_select[1] = (short)app.get_dat;
                                                                                        }
                                                                                    }
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Resume after the pair just read; cmd_dat_get leaves str_num_idx on the separator.
            app.scr_msg_idx = app.str_num_idx;
        }

        // The code after the separator picks the continuation. 75 skips two bytes and keeps
        // reading the message. 69 saves the position in scr_msg_idx_mem and sets scr_msg_idx to
        // -1, which msg_jmp_chk restores on a jump within the same map.
        tmp_idx = app.scr_data[app.scr_msg_idx + 1] & 255;
        if (tmp_idx == 75)
        {
            app.scr_msg_idx += 2;
        }
        else
        {
            if (tmp_idx == 69)
            {
                app.scr_msg_idx_mem = app.scr_msg_idx;
                app.scr_msg_idx = -1;
            }
        }

        // name_win_cod becomes 999 unless scr_hensu[438], set by G, is 5.
        if (app.scr_hensu[438] != 5)
        {
            app.name_win_cod = 999;
        }

        bup_set(app, 0, 3);
        app.sftKeyChg = 0;
        app.sftKeyChg2 = 0;
    }

    /// <summary>
    /// Applies a pending message jump. A resolved choice (msg_if_jyoken 0 or 1) copies that
    /// branch's target. msg_jmp_flg 4 returns from a gosub and 5 pushes one. Flags 1 and 2 search
    /// for a label by number, and 3 uses the label as a direct script index. A target on the
    /// current map, scr_hensu[460], moves scr_msg_idx and may warp the character there; a target on
    /// another map queues a map warp instead.
    /// </summary>
    private void msg_jmp_chk(GameLib app)
    {
        int tmp;
        int page_out = 0;
        // A choice outside 0..1, at or past msg_if_jmp_cnt, or with a label of 0 or less is
        // dropped. The choice and selection counters are cleared either way.
        if (app.msg_if_jyoken != -1)
        {
            if (app.msg_if_jyoken >= 0 && app.msg_if_jyoken <= 1)
            {
                if (app.msg_if_jyoken < app.msg_if_jmp_cnt)
                {
                    if (app.msg_if_jmp_lavel[app.msg_if_jyoken] > 0)
                    {
                        // A nonzero stored address makes the label a direct index (flag 3);
                        // otherwise it is searched for by number (flag 1).
                        if (app.msg_if_jmp_lavel_adr[app.msg_if_jyoken] != 0)
                        {
                            app.msg_jmp_flg = 3;
                        }
                        else
                        {
                            app.msg_jmp_flg = 1;
                        }

                        app.msg_jmp_lavel = app.msg_if_jmp_lavel[app.msg_if_jyoken];
                        app.msg_jmp_map = app.msg_if_jmp_map[app.msg_if_jyoken];
                        app.msg_jmp_x = app.msg_if_jmp_x[app.msg_if_jyoken];
                        app.msg_jmp_y = app.msg_if_jmp_y[app.msg_if_jyoken];
                        app.msg_jmp_muki = app.msg_if_jmp_muki[app.msg_if_jyoken];
                    }
                }
            }

            app.msg_if_jyoken = -1;
            app.uin_sindo = app.sel_idx = app.uin_cnt = app.uin_cnt_max = 0;
        }

        // Return: pop the saved index if the stack is not empty. msg_jmp_flg becomes 0 here, so
        // the jump block below is skipped.
        if (app.msg_jmp_flg == 4)
        {
            if (app.wk_scr_gosub_cnt >= 0)
            {
                app.scr_msg_idx = app.wk_scr_gosub[app.wk_scr_gosub_cnt];
                app.wk_scr_gosub_cnt--;
            }

            app.msg_jmp_flg = 0;
            page_out = 1;
        }
        else
        {
            // Call: push the current index and turn this into a label search on the current map
            // with no warp; page_out skips the event update below.
            if (app.msg_jmp_flg == 5)
            {
                app.wk_scr_gosub_cnt++;
                app.wk_scr_gosub[app.wk_scr_gosub_cnt] = app.scr_msg_idx;
                app.msg_jmp_map = app.scr_hensu[460];
                app.msg_jmp_x = -1;
                app.msg_jmp_flg = 1;
                page_out = 1;
            }
        }

        if (app.msg_jmp_flg != 0)
        {
            tmp = app.scr_now_chk_msg;
            if (page_out == 0)
            {
                if (app.msg_jmp_flg != 3)
                {
                    // Labels from 10000 to 10169 also select an event. Label 10025 calls
                    // flg_eve_sys_set with the old scr_hensu[436], then sets scr_hensu[436] and
                    // map_msg_eve to 25. scr_hensu[454] keeps the label being jumped to.
                    tmp = app.msg_jmp_lavel - 10000;
                    if (tmp >= 0)
                    {
                        if (tmp < 170)
                        {
                            flg_eve_sys_set(app, app.scr_hensu[436]);
                            app.map_msg_eve = app.scr_hensu[436] = (short)tmp;
                        }
                    }

                    app.scr_hensu[454] = (short)app.msg_jmp_lavel;
                }
            }

            if (app.msg_jmp_map == app.scr_hensu[460])
            {
                // A -1 here comes from the code 69 ending in msg_game_set; the saved index gives
                // the search its starting point.
                if (app.scr_msg_idx == -1)
                {
                    app.scr_msg_idx = app.scr_msg_idx_mem;
                }

                if (app.msg_jmp_flg == 3)
                {
                    app.scr_msg_idx = app.msg_jmp_lavel;
                }
                else
                {
                    if (app.msg_jmp_flg == 2)
                    {
                        // Flag 2 searches only from scr_hensu[467].
                        app.scr_msg_idx = chk_scr_msg(app, app.scr_hensu[467], app.msg_jmp_lavel);
                    }
                    else
                    {
                        // Search forward from the current position first, then from
                        // scr_hensu[467], then from scr_hensu[5800]. If all three fail,
                        // scr_msg_idx stays -1.
                        app.scr_msg_idx = chk_scr_msg(app, app.scr_msg_idx, app.msg_jmp_lavel);
                        if (app.scr_msg_idx == -1)
                        {
                            app.scr_msg_idx = chk_scr_msg(app, app.scr_hensu[467], app.msg_jmp_lavel);
                        }

                        if (app.scr_msg_idx == -1)
                        {
                            app.scr_msg_idx = chk_scr_msg(app, app.scr_hensu[5800], app.msg_jmp_lavel);
                        }
                    }
                }

                // Jump coordinates are in units of 60. msg_jmp_x is set to -1 after use, so the
                // warp happens once.
                if (app.msg_jmp_x >= 0)
                {
                    chara_worp(app, (short)(app.msg_jmp_x * 60), (short)(app.msg_jmp_y * 60), (sbyte)app.msg_jmp_muki);
                    app.msg_jmp_x = -1;
                }

                // scr_hensu[454] is set to 9999 once the jump is done on this map; on a map change
                // it keeps the value set above.
                app.scr_hensu[454] = 9999;
            }
            else
            {
                // Other map: the warp is queued through the worp fields with worpFlg 2 and
                // mes_worp_flg 1, and scr_msg_idx is not searched here.
                app.scr_hensu[257] = 6;
                app.worpPosX = app.msg_jmp_x * 60;
                app.worpPosY = app.msg_jmp_y * 60;
                app.worpMuki = (sbyte)app.msg_jmp_muki;
                app.worpMap = app.msg_jmp_map;
                app.worpFlg = 2;
                app.mes_worp_flg = 1;
            }

            app.msg_jmp_flg = 0;
            app.uin_sindo = app.sel_idx = app.uin_cnt = app.uin_cnt_max = 0;
        }
    }

    /// <summary>
    /// Builds the shop menu for mode num: 1 stock list, 2 sell list, 7 guild table, 9 point shop.
    /// Rows go into the parallel lists menu_one_page_data, shop_item_list, shop_price_list,
    /// have_item_list and shop_buy_num_list, counted by mnuMax. Each of these modes sets shop_mode
    /// and clears shop_all_price. Any other num only resets the cursor state below. Names come from
    /// item_nam_tbl or e_item_nam_tbl, chosen by japan, and scr_hensu[462] keeps num except in mode
    /// 9.
    /// </summary>
    private void shop_menu_make(GameLib app, int num, int shop_no)
    {
        app.mnuMax = 0;
        app.selOdr = 0;
        app.scr_hensu[462] = (short)num;
        int cnt;
        if (num == 1)
        {
            // An item is listed when this shop's bit is set and its first item_dat_tbl field
            // matches mask 176 (scr_hensu[464] is 0) or mask 263 (scr_hensu[464] is 1).
            for (cnt = 0; cnt < 220; cnt++)
            {
                if ((item_shop_tbl[cnt] & (1 << shop_no)) != 0)
                {
                    if (app.scr_hensu[464] == 0 && (item_dat_tbl[cnt][0] & 176) != 0 || app.scr_hensu[464] == 1 && (item_dat_tbl[cnt][0] & 263) != 0)
                    {
                        if (japan)
                        {
                            app.menu_one_page_data[app.mnuMax] = item_nam_tbl[cnt];
                        }
                        else
                        {
                            app.menu_one_page_data[app.mnuMax] = e_item_nam_tbl[cnt];
                        }

                        // Stock rows set have_item_list to 0; the weapon rows below use values of
                        // 150 and up.
                        app.have_item_list[app.mnuMax] = 0;
                        app.shop_item_list[app.mnuMax] = (short)cnt;
                        app.shop_price_list[app.mnuMax] = item_price_tbl[cnt];
                        app.shop_buy_num_list[app.mnuMax] = 0;
                        app.mnuMax++;
                    }
                }
            }

            // With scr_hensu[464] at 1, three weapon rows come from scr_hensu[2010 + shop_no*3 +
            // row]. The low byte plus 80 is the item number, and the high byte is the weapon kind
            // for get_wep_param, so 773 (3*256+5) gives item 85 of kind 3.
            if (app.scr_hensu[464] == 1)
            {
                for (cnt = 0; cnt < 3; cnt++)
                {
                    int no;
                    int wep_kind;
                    no = (short)((app.scr_hensu[2010 + shop_no * 3 + cnt])) & 255;
                    no += 80;
                    wep_kind = (short)((app.scr_hensu[2010 + shop_no * 3 + cnt])) >> 8 & 255;
                    if (japan)
                    {
                        app.menu_one_page_data[app.mnuMax] = item_nam_tbl[no];
                    }
                    else
                    {
                        app.menu_one_page_data[app.mnuMax] = e_item_nam_tbl[no];
                    }

                    app.have_item_list[app.mnuMax] = (short)(shop_no * 3 + cnt + 150);
                    app.shop_item_list[app.mnuMax] = (short)no;
                    app.shop_price_list[app.mnuMax] = item_price_tbl[no];
                    // The price grows by a sixth per point of weapon parameter 1: base 100 with
                    // parameter 3 gives 100 + 300/6 = 150.
                    app.shop_price_list[app.mnuMax] += (app.shop_price_list[app.mnuMax] * get_wep_param(app, wep_kind, 1)) / 6;
                    int param;
                    int sot;
                    int sot_rank;
                    // Each of four slots whose type is above 0 and not 22 adds its rank times its
                    // tier's per-rank price, using the second column at rank 30 or more; rank 30
                    // at a price of 40 adds 1200.
                    for (param = 0; param < 4; param++)
                    {
                        sot = get_wep_param(app, wep_kind, 10 + param);
                        if (sot > 0 && sot != 22)
                        {
                            sot_rank = get_wep_param(app, wep_kind, 2 + param);
                            if (sot_rank >= 30)
                            {
                                app.shop_price_list[app.mnuMax] += sot_rank * rank_slot_price_tbl[slot_rank_tbl[sot - 1] * 2 + 1];
                            }
                            else
                            {
                                app.shop_price_list[app.mnuMax] += sot_rank * rank_slot_price_tbl[slot_rank_tbl[sot - 1] * 2];
                            }
                        }
                    }

                    app.shop_buy_num_list[app.mnuMax] = 0;
                    app.mnuMax++;
                }
            }

            // shop_mode 0 and selSubMnu 0 belong to the mode 1 list.
            app.shop_mode = 0;
            app.shop_all_price = 0;
            app.selSubMnu = 0;
        }
        else
        {
            if (num == 2)
            {
                app.selGrp = 0;
                app.selOdr = 0;
                // scr_hensu[448] minus one picks the sell list: 0 lists owned weapons, and any
                // other value lists flagged items.
                app.shop_sell_type = (sbyte)(app.scr_hensu[448] - 1);
                if (app.shop_sell_type == 0)
                {
                    // Weapon rows hold indexes into scr_hensu[1860...], where -1 marks an empty
                    // slot. wep_sort_list orders them before prices are worked out.
                    for (cnt = 0; cnt < get_now_wep_have_max(app); cnt++)
                    {
                        if (app.scr_hensu[1860 + cnt] != -1)
                        {
                            app.have_item_list[app.mnuMax++] = (short)cnt;
                        }
                    }

                    wep_sort_list(app, app.have_item_list, 0, app.mnuMax);
                    for (cnt = 0; cnt < app.mnuMax; cnt++)
                    {
                        int item_no;
                        item_no = (short)((app.scr_hensu[1860 + app.have_item_list[cnt]])) & 255;
                        item_no += 80;
                        app.shop_item_list[cnt] = (short)item_no;
                        if (item_price_tbl[item_no] >= 0)
                        {
                            // The sell price is half the base plus 5 percent per slot: base 100
                            // with 2 slots gives 50 + 50*10/100 = 55.
                            app.shop_price_list[cnt] = item_price_tbl[item_no] / 2;
                            app.shop_price_list[cnt] += (app.shop_price_list[cnt] * (get_wep_slot_num(app, (short)(app.scr_hensu[1860 + app.have_item_list[cnt]] >> 8 & 255)) * 5)) / 100;
                        }
                        else
                        {
                            app.shop_price_list[cnt] = -1;
                        }

                        app.shop_buy_num_list[cnt] = 0;
                    }
                }
                else
                {
                    // Items 0 to 219 are listed when scr_flg[720+n] is set and bit 1 of their
                    // first data field is clear. Rows with a negative price are not counted, and
                    // the name written for such a row is overwritten by the next one.
                    for (cnt = 0; cnt < 220; cnt++)
                    {
                        if (app.scr_flg[720 + cnt] != 0 && (item_dat_tbl[cnt][0] & 1) == 0)
                        {
                            if (japan)
                            {
                                app.menu_one_page_data[app.mnuMax] = item_nam_tbl[cnt];
                            }
                            else
                            {
                                app.menu_one_page_data[app.mnuMax] = e_item_nam_tbl[cnt];
                            }

                            app.shop_item_list[app.mnuMax] = (short)cnt;
                            if (item_price_tbl[cnt] >= 0)
                            {
                                app.shop_price_list[app.mnuMax] = item_price_tbl[cnt] / 2;
                                app.shop_buy_num_list[app.mnuMax] = 0;
                                app.mnuMax++;
                            }
                        }
                    }

                    // Items 220 to 308 use flags scr_flg[600+n], with the same negative-price
                    // rule.
                    for (cnt = 0; cnt < 89; cnt++)
                    {
                        if (app.scr_flg[600 + cnt] != 0)
                        {
                            app.shop_item_list[app.mnuMax] = (short)(cnt + 220);
                            if (japan)
                            {
                                app.menu_one_page_data[app.mnuMax] = item_nam_tbl[app.shop_item_list[app.mnuMax]];
                            }
                            else
                            {
                                app.menu_one_page_data[app.mnuMax] = e_item_nam_tbl[app.shop_item_list[app.mnuMax]];
                            }

                            if (item_price_tbl[app.shop_item_list[app.mnuMax]] >= 0)
                            {
                                app.shop_price_list[app.mnuMax] = item_price_tbl[app.shop_item_list[app.mnuMax]] / 2;
                                app.shop_buy_num_list[app.mnuMax] = 0;
                                app.mnuMax++;
                            }
                        }
                    }
                }

                // sftKeyChg2 is set to 30 only for the sell list.
                app.shop_mode = 1;
                app.shop_all_price = 0;
                app.sftKeyChg2 = 30;
            }
            else
            {
                if (num == 7)
                {
                    // Rows are price/item pairs. Only the first 20 are listed while scr_hensu[371]
                    // is 0, so the table must hold at least 20 rows.
                    int max = item_guild_shop_tbl.Length / 2;
                    if (app.scr_hensu[371] == 0)
                    {
                        max = 20;
                    }

                    cnt = 0;
                    app.shop_mode = 4;
                    for (; cnt < max; cnt++)
                    {
                        if (japan)
                        {
                            app.menu_one_page_data[app.mnuMax] = item_nam_tbl[item_guild_shop_tbl[cnt * 2 + 1]];
                        }
                        else
                        {
                            app.menu_one_page_data[app.mnuMax] = e_item_nam_tbl[item_guild_shop_tbl[cnt * 2 + 1]];
                        }

                        app.shop_item_list[app.mnuMax] = item_guild_shop_tbl[cnt * 2 + 1];
                        app.shop_price_list[app.mnuMax] = item_guild_shop_tbl[cnt * 2];
                        app.shop_buy_num_list[app.mnuMax] = 0;
                        app.mnuMax++;
                    }

                    app.shop_all_price = 0;
                }
                else
                {
                    if (num == 9)
                    {
                        // Each row of kakin_item_para gives its item from column 2 and its price
                        // from column 0; the other columns are not read here.
                        int max = kakin_item_para.GetLength(0);
                        cnt = 0;
                        for (; cnt < max; cnt++)
                        {
                            if (japan)
                            {
                                app.menu_one_page_data[app.mnuMax] = item_nam_tbl[kakin_item_para[cnt, 2]];
                            }
                            else
                            {
                                app.menu_one_page_data[app.mnuMax] = e_item_nam_tbl[kakin_item_para[cnt, 2]];
                            }

                            app.shop_item_list[app.mnuMax] = kakin_item_para[cnt, 2];
                            app.shop_price_list[app.mnuMax] = kakin_item_para[cnt, 0];
                            app.shop_buy_num_list[app.mnuMax] = 0;
                            app.mnuMax++;
                        }

                        app.shop_mode = 8;
                        app.shop_all_price = 0;
                        app.selSubMnu = 0;
                        app.scr_hensu[462] = 0;
                    }
                }
            }
        }

        // Shared tail: reset selection and scrolling, refresh player_max, and reinitialise flick
        // and touch handling for the new list.
        app.shop_sel_flg = 0;
        app.shop_sel_wait = 0;
        app.menu_csr = 0;
        app.menu_idx_start = 0;
        app.player_max = (sbyte)player_num_get(app);
        menu_flick_init(app);
        page_window_touch_init(app);
    }
}

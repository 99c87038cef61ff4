/*
 * Builds per-slot summaries of save files for the save/load menu and draws one slot at a time. It
 * also prepares the state for a cleared game and acts on end-of-scene and message-triggered mode
 * codes held in scr_hensu. It turns raw key state into repeat-aware presses and supplies helpers
 * for direction, angle, distance, a loading bar and a menu cursor. All state is shared through the
 * GameLib instance: save_item_make fills sav_tmp_dat, sav_tmp_dat_name and menu_one_page_data,
 * which save_item_draw then reads, so it must run first. key_proc writes app.joyCnt, which
 * sel_ctrl reads after sel_ctrl_init or sel_ctrl_sub_init has set the cursor's mode and bounds.
 */
using System;
using System.Text;
using UnityEngine;

public partial class gameSystem
{
    /// <summary>
    /// Fills five menu entries. Entries 0 to 2 use file numbers 0 to 2 and entries 3 and 4 use 5
    /// and 6, and each is loaded from data index 2 + fileNo, so entry 4 reads index 8. A file that
    /// loads yields a summary row in app.sav_tmp_dat[entry]; one that does not is marked empty with
    /// word 0 set to 0.
    /// </summary>
    private void save_item_make(gameSystem.GameLib app)
    {
        // Start of each file-number range: entries below 3 count from slotBase[0], the rest from
        // slotBase[1] minus 3.
        int[] slotBase = new int[2] { 0, 5 };
        // Scratch copies of a save's flag and variable areas, sized to the 7000 flags and 6000
        // values copied out of app.any_buff below; they are made once per call and reused for
        // every file.
        sbyte[] saveFlags = new sbyte[7000];
        short[] saveVars = new short[6000];
        for (int index1 = 0; index1 < 5; ++index1)
        {
            int fileNo;
            if (index1 < 3)
            {
                // Both branches build the same label from index1 + 1, so the entries read 1 to 5
                // even though file numbers jump from 2 to 5; only fileNo differs.
                app.menu_one_page_data[index1] = !japan ? string.Format("File {0}", (object) this.get_str_large_num(app, index1 + 1, 1)) : string.Format("データ．{0}", (object) this.get_str_large_num(app, index1 + 1, 1));
                fileNo = slotBase[0] + index1;
            }
            else
            {
                app.menu_one_page_data[index1] = !japan ? string.Format("File {0}", (object) this.get_str_large_num(app, index1 + 1, 1)) : string.Format("データ．{0}", (object) this.get_str_large_num(app, index1 + 1, 1));
                fileNo = slotBase[1] + (index1 - 3);
            }
            // A positive return is taken as a successful read; anything else falls to the
            // empty-slot branch.
            if (this.data_idx_load(app, app.any_buff, 2 + fileNo, 19000) > 0)
            {
                // Flags come from buffer offset 0 and values from offset 7000, the same split for
                // every file.
                this.data_move_byte2byte(saveFlags, app.any_buff, 0, 0, 7000);
                this.data_move_byte2short(saveVars, app.any_buff, 0, 7000, 6000);
                // Word 0 packs the slot state: bit 0 marks data present and bits 1–2 hold the low
                // two bits of saveVars[371]. Shifts bind before & and |, so 371 = 3 gives 1 | (6 &
                // 6) = 7, and save_item_draw recovers 3 with (7 & 6) >> 1 to pick its marker.
                app.sav_tmp_dat[index1][0] = (short) (1 | (int) saveVars[371] << 1 & 6);
                // The sbyte casts keep only the low eight bits, signed, of saveVars[421] and
                // [407]; save_item_draw uses words 1 and 105 as indexes into map_str, e_map_str
                // and map_str_sub, so they have to land inside those tables.
                app.sav_tmp_dat[index1][1] = (sbyte) saveVars[421];
                app.sav_tmp_dat[index1][105] = (sbyte) saveVars[407];
                app.sav_tmp_dat[index1][2] = saveVars[445];
                // Word 3 splits saveVars[446] by 60 into a high byte (quotient) and a low byte
                // (remainder); for 125 that is 2 << 8 | 5 = 517.
                app.sav_tmp_dat[index1][3] = (short) ((int) saveVars[446] / 60 << 8 | (int) saveVars[446] % 60);
                app.sav_tmp_dat[index1][4] = saveVars[926];
                // Word 5 is always cleared, whatever the file holds.
                app.sav_tmp_dat[index1][5] = (short) 0;
                app.sav_tmp_dat[index1][6] = saveVars[469];
                app.sav_tmp_dat[index1][7] = saveVars[470];
                app.sav_tmp_dat[index1][125] = saveVars[416];
                app.sav_tmp_dat[index1][126] = saveVars[417];
                app.sav_tmp_dat[index1][122] = saveVars[409];
                app.sav_tmp_dat[index1][123] = saveVars[410];
                app.sav_tmp_dat[index1][124] = saveVars[411];
                app.sav_tmp_dat[index1][121] = saveFlags[140];
                // Word 106 starts at 0 and becomes 1 only when saveVars[2] is at least 85 and word
                // 1 is neither 1 nor 9; for saveVars[2] = 90 and word 1 = 3 it is 1, for word 1 =
                // 9 it stays 0.
                app.sav_tmp_dat[index1][106] = (short) 0;
                app.sav_tmp_dat[index1][107] = saveFlags[622];
                if ((int) saveVars[2] >= 85 && (int) app.sav_tmp_dat[index1][1] != 1 && (int) app.sav_tmp_dat[index1][1] != 9)
                    app.sav_tmp_dat[index1][106] = (short) 1;
                // Six party positions: word 8 + i copies saveVars[430 + i], and word 113 + i
                // stores the character index chr read from saveVars[1211 + i]. A negative chr
                // marks an empty position, which save_item_draw relies on when it counts members
                // and picks windows.
                for (int index2 = 0; index2 < 6; ++index2)
                {
                    app.sav_tmp_dat[index1][8 + index2] = saveVars[430 + index2];
                    int chr = app.sav_tmp_dat[index1][113 + index2] = saveVars[1211 + index2];
                    // The per-character fields are all indexed by chr, so they are read only for a
                    // filled position; for an empty one those words keep whatever they already
                    // held.
                    if (chr >= 0)
                    {
                        app.sav_tmp_dat[index1][KEY_DIR_2 + index2] = saveVars[899 + chr];
                        // A value read with sint_get2 through the index pair 555 + chr and 1276 +
                        // chr is stored with sint_set2 at the pair KEY_DIR_10 + i and 89 + i; the
                        // next sint_set2 call does the same with the sum of three such reads.
                        this.sint_set2(app, app.sav_tmp_dat[index1], KEY_DIR_10 + index2, 89 + index2, this.sint_get2(app, saveVars, 555 + chr, 1276 + chr));
                        app.sav_tmp_dat[index1][KEY_DIR_18 + index2] = saveVars[571 + chr];
                        app.sav_tmp_dat[index1][KEY_DIR_26 + index2] = saveVars[1201 + chr];
                        this.sint_set2(app, app.sav_tmp_dat[index1], KEY_DIR_SHARP + index2, 97 + index2, this.sint_get2(app, saveVars, 563 + chr, 1284 + chr) + this.sint_get2(app, saveVars, 707 + chr, 1292 + chr) + this.sint_get2(app, saveVars, 883 + chr, 1300 + chr));
                        // The three values are added as int and cast back to short, so a total
                        // above 32767 wraps to a negative number.
                        app.sav_tmp_dat[index1][KEY_DIR_MAX + index2] = (short) ((int) saveVars[579 + chr] + (int) saveVars[715 + chr] + (int) saveVars[891 + chr]);
                        // Words 127 + 3i to 129 + 3i come from a nine-value block chosen by
                        // saveVars[4455], at 4365 + 9 × block + 3 × chr; for block 2 and chr 1
                        // that is 4386 to 4388. An index outside saveVars throws
                        // IndexOutOfRangeException, which is caught here.
                        try
                        {
                            app.sav_tmp_dat[index1][127 + index2 * 3] = saveVars[(int) saveVars[4455] * 9 + 4365 + chr * 3];
                            app.sav_tmp_dat[index1][128 + index2 * 3] = saveVars[(int) saveVars[4455] * 9 + 4365 + (chr * 3 + 1)];
                            app.sav_tmp_dat[index1][129 + index2 * 3] = saveVars[(int) saveVars[4455] * 9 + 4365 + (chr * 3 + 2)];
                        }
                        catch (Exception)
                        {
                            UnityEngine.Debug.LogError((object) ("##work_hensu[HenActiveSlot]:" + (object) saveVars[4455]));
                            // Resetting the block number to 0 in the local copy makes the
                            // remaining positions of this same file read block 0; nothing is
                            // written back to the file here.
                            saveVars[4455] = (short) 0;
                        }
                    }
                    app.sav_tmp_dat[index1][USER_KEY_BUTTON_MAX + index2] = saveVars[KEY_DIR_5 + chr];
                }
                // Eight names are stored in saveFlags as records starting at 1272 + i × KEY_DIR_6:
                // the first byte is the length and the following bytes the text, decoded as UTF-8.
                // Casting each sbyte to byte turns negative values into 128–255, the range
                // multi-byte UTF-8 sequences use.
                for (int index2 = 0; index2 < 8; ++index2)
                {
                    byte[] bytes = new byte[(int) saveFlags[1272 + index2 * KEY_DIR_6]];
                    for (int index3 = 0; index3 < bytes.Length; ++index3)
                        bytes[index3] = (byte) saveFlags[1272 + index2 * KEY_DIR_6 + 1 + index3];
                    app.sav_tmp_dat_name[index1][index2] = Encoding.UTF8.GetString(bytes);
                }
            }
            else
            {
                // An empty slot gets word 0 = 0, which save_item_draw tests to choose its
                // empty-slot branch. Words 1 and 105 are still set because that branch indexes
                // map_str and map_str_sub with them.
                app.sav_tmp_dat[index1][0] = (short) 0;
                app.sav_tmp_dat[index1][106] = (short) 0;
                app.sav_tmp_dat[index1][1] = (short) KEY_DIR_19;
                app.sav_tmp_dat[index1][105] = (sbyte) 0;
                app.sav_tmp_dat[index1][121] = (short) 1;
            }
        }
    }

    /// <summary>
    /// Draws slot idx; sel is the highlighted slot. Mode 0 is the save/load list view, and any
    /// other mode shows quest text at x, y. The action button and the party panel appear only while
    /// app.menu_pos_add_x and app.menu_pos_spd_x are both 0. All data comes from the rows
    /// save_item_make filled.
    /// </summary>
    private void save_item_draw(
        gameSystem.GameLib app,
        int idx,
        int x,
        int y,
        int sel,
        int mode)
    {
        // Layout offsets are read from these six freshly constructed Pos2Int entries; entries 0, 1
        // and 3 are used.
        gameSystem.Pos2Int[] pos2IntArray = new gameSystem.Pos2Int[6];
        for (int index = 0; index < 6; ++index)
            pos2IntArray[index] = new gameSystem.Pos2Int();
        if (mode == 0 && app.menu_pos_add_x == 0 && app.menu_pos_spd_x == 0)
        {
            int frameType = 4;
            this.__setColor(app, 9737364);
            this.setShadowColor(app, 0);
            // The button starts in a dim colour with brightness KEY_DIR_ANA_ALL and switches to
            // full brightness (100) when saving (selSys 0) or when the selected slot holds data,
            // so loading an empty slot leaves it dim.
            int brightness = KEY_DIR_ANA_ALL;
            if (app.selSys == 0 || (int) app.sav_tmp_dat[sel][0] != 0)
            {
                this.__setColor(app, 16777215);
                brightness = 100;
                // With sys_save[KEY_DIR_17] non-zero and genCnt2 at 0 the button takes a third
                // colour, and in menu phases KEY_DIR_11 or KEY_DIR_7 also bit 16384 in frameType;
                // both apply only when isKakinShop is false or ShopSaveSelPos is 0.
                if ((int) app.sys_save[KEY_DIR_17] != 0 && app.genCnt2 == 0)
                {
                    if (!this.isKakinShop(app) || app.ShopSaveSelPos == 0)
                        this.__setColor(app, 16776960);
                    if ((app.sys_menu_pha == KEY_DIR_11 || app.sys_menu_pha == KEY_DIR_7) && (!this.isKakinShop(app) || app.ShopSaveSelPos == 0))
                        frameType |= 16384;
                }
            }
            gameSystem.Pos2Int pos2Int = pos2IntArray[3];
            int x1 = 340 + pos2Int.x;
            int y1 = 312 + pos2Int.y;
            int width = 280;
            int height = 60;
            // The tap area uses the same 280 × 60 rectangle at 340, 312 that is drawn. It is
            // registered only for the listed game and menu phase pairs or gamPha KEY_DIR_2, with
            // genCnt 0 and no ShopSaveDialogFlag; otherwise the button is drawn without one.
            if (((app.gamPha == KEY_DIR_7 || app.gamPha == KEY_DIR_SC_DN || app.gamPha == KEY_DIR_20) && app.sys_menu_pha == KEY_DIR_7 || (app.gamPha == KEY_DIR_11 || app.gamPha == KEY_DIR_SC_DN) && app.sys_menu_pha == KEY_DIR_11 || app.gamPha == KEY_DIR_2) && app.genCnt == 0 && !app.ShopSaveDialogFlag)
                this.sys_key_req(KEY_DIR_4, x1, y1, width, height, 1, 2);
            // The scale from get_tap_icon_scale sizes the label; once it is back at 100,
            // push_button_mode[0] is cleared.
            int scale = this.get_tap_icon_scale(app, 100, KEY_DIR_4);
            this.window_draw(app, x1, y1, width, height, frameType, 0, brightness, 100);
            string str;
            if (app.selSys == 1)
                str = !japan ? "Load" : "ロードする";
            else if (this.isKakinShop(app))
                str = !japan ? "Auto-save" : "ここに自動セーブ";
            else
                str = !japan ? "Save" : "セーブする";
            this.drawString_sub_font(app, str, x1 + width / 2, y1 + 14, 1, scale);
            if (scale == 100)
                app.push_button_mode[0] = false;
        }
        // The party panel shows only for the highlighted slot when it has data. Only positions 0–2
        // are counted to centre the row: baseX = 356 − (count − 1) × 128, so one member gives 356
        // and three give 100.
        if (app.menu_pos_add_x == 0 && app.menu_pos_spd_x == 0 && idx == sel && (int) app.sav_tmp_dat[sel][0] != 0)
        {
            int memberCount = 0;
            for (int index = 0; index < 3; ++index)
            {
                if ((int) app.sav_tmp_dat[idx][113 + index] != -1)
                    ++memberCount;
            }
            int baseX = 356 - (memberCount - 1) * 128;
            for (int index1 = 0; index1 < 6; ++index1)
            {
                int chr;
                if ((chr = (int) app.sav_tmp_dat[idx][113 + index1]) >= 0)
                {
                    // The column comes from index1 % 3 and every window sits at y 536, so
                    // positions 3–5 take the same places as 0–2.
                    int winX = baseX + index1 % 3 * SYS_KEY_BUTTON_ON;
                    int winY = 536;
                    this.window_draw(app, winX, winY, 248, 96, 4, 11, 100, 100);
                    // app.save_item_chr_idx holds the position being drawn at the moment
                    // ply_stat_one_draw is called.
                    app.save_item_chr_idx = (short) index1;
                    this.ply_stat_one_draw(app, winX, winY, chr, 10, 0);
                }
            }
        }
        int offsetX = 0;
        int offsetY = 0;
        // While the menu slides horizontally, the time/gold line is shifted back by the screen
        // offsets.
        if (app.menu_pos_add_x != 0)
        {
            offsetX -= this.screen_ofx;
            offsetY -= this.screen_ofy;
        }
        this.__setColor(app, 16777215);
        if ((int) app.sav_tmp_dat[idx][0] != 0)
        {
            gameSystem.Pos2Int pos2Int;
            if (mode == 0)
            {
                if (app.menu_pos_add_x == 0 && app.menu_pos_spd_x == 0)
                {
                    pos2Int = pos2IntArray[1];
                    // Bits 1–2 of word 0 pick the prefix: 1 or 3 gives ◆, 2 gives ■, and 0 gives
                    // none. For word 0 = 5, (5 & 6) >> 1 = 2, so ■.
                    if (((int) app.sav_tmp_dat[idx][0] & 6) >> 1 == 1 || ((int) app.sav_tmp_dat[idx][0] & 6) >> 1 == 3)
                    {
                        pos2Int = pos2IntArray[0];
                        if (japan)
                            this.drawString_sub(app, "◆ " + app.menu_one_page_data[idx] + "\u3000" + map_str[(int) app.sav_tmp_dat[idx][1]] + " " + map_str_sub[(int) app.sav_tmp_dat[idx][1]][(int) app.sav_tmp_dat[idx][105]], 480, pos2Int.y + KEY_DIR_6 - 8 + KEY_DIR_SC_UP, 1);
                        else
                            this.drawString_sub(app, "◆ " + app.menu_one_page_data[idx] + "\u3000" + e_map_str[(int) app.sav_tmp_dat[idx][1]] + " " + map_str_sub[(int) app.sav_tmp_dat[idx][1]][(int) app.sav_tmp_dat[idx][105]], 480, pos2Int.y + KEY_DIR_6 - 8 + KEY_DIR_SC_UP, 1);
                    }
                    else if (((int) app.sav_tmp_dat[idx][0] & 6) >> 1 == 2)
                    {
                        pos2Int = pos2IntArray[0];
                        if (japan)
                            this.drawString_sub(app, "■ " + app.menu_one_page_data[idx] + "\u3000" + map_str[(int) app.sav_tmp_dat[idx][1]] + " " + map_str_sub[(int) app.sav_tmp_dat[idx][1]][(int) app.sav_tmp_dat[idx][105]], 480, pos2Int.y + KEY_DIR_6 - 8 + KEY_DIR_SC_UP, 1);
                        else
                            this.drawString_sub(app, "■ " + app.menu_one_page_data[idx] + "\u3000" + e_map_str[(int) app.sav_tmp_dat[idx][1]] + " " + map_str_sub[(int) app.sav_tmp_dat[idx][1]][(int) app.sav_tmp_dat[idx][105]], 480, pos2Int.y + KEY_DIR_6 - 8 + KEY_DIR_SC_UP, 1);
                    }
                    else
                    {
                        pos2Int = pos2IntArray[0];
                        if (japan)
                            this.drawString_sub(app, app.menu_one_page_data[idx] + "\u3000" + map_str[(int) app.sav_tmp_dat[idx][1]] + " " + map_str_sub[(int) app.sav_tmp_dat[idx][1]][(int) app.sav_tmp_dat[idx][105]], 480, pos2Int.y + KEY_DIR_6 - 8 + KEY_DIR_SC_UP, 1);
                        else
                            this.drawString_sub(app, app.menu_one_page_data[idx] + "\u3000" + e_map_str[(int) app.sav_tmp_dat[idx][1]] + " " + map_str_sub[(int) app.sav_tmp_dat[idx][1]][(int) app.sav_tmp_dat[idx][105]], 480, pos2Int.y + KEY_DIR_6 - 8 + KEY_DIR_SC_UP, 1);
                    }
                }
                // The last argument is 2 + idx for a filled slot, while an empty slot passes 1.
                this.menu_time_gold_draw(app, offsetX, offsetY + 470 - 90, 2 + idx);
            }
            else
            {
                pos2Int = pos2IntArray[1];
                this.__setColor(app, 16777215);
                // A negative word 4 (saveVars[926]) means no quest text. The shown story number is
                // the quest's position in quest_narabi_tbl plus one; Array.IndexOf returns −1 when
                // it is absent, which shows as 0.
                if ((int) app.sav_tmp_dat[idx][4] >= 0)
                {
                    int index = Array.IndexOf<short>(this.quest_narabi_tbl, app.sav_tmp_dat[idx][4]);
                    if (japan)
                    {
                        this.drawString_sub(app, "メインストーリー" + this.get_str_large_num(app, index + 1, 1), x + pos2Int.x + 424, y + pos2Int.y + KEY_DIR_6, 1);
                        // Each description line passes through get_sav_pname_chg with idx and is
                        // drawn KEY_DIR_26 below the previous one.
                        for (int line = 0; line < this.quest_setumei_tbl[(int) app.sav_tmp_dat[idx][4]].Length; ++line)
                            this.drawString_sub(app, this.get_sav_pname_chg(app, this.quest_setumei_tbl[(int) app.sav_tmp_dat[idx][4]][line], idx), x + pos2Int.x + 424, y + pos2Int.y + 126 - 14 + line * KEY_DIR_26, 1);
                    }
                    else
                    {
                        this.drawString_sub(app, "Main Story " + this.get_str_large_num(app, index + 1, 1), x + pos2Int.x + 424, y + pos2Int.y + KEY_DIR_6, 1);
                        for (int line = 0; line < this.e_quest_setumei_tbl[(int) app.sav_tmp_dat[idx][4]].Length; ++line)
                            this.drawString_sub(app, this.get_sav_pname_chg(app, this.e_quest_setumei_tbl[(int) app.sav_tmp_dat[idx][4]][line], idx), x + pos2Int.x + 424, y + pos2Int.y + 126 - 14 + line * KEY_DIR_26, 1);
                    }
                    // The quest title is drawn in its own colour at y + 72, above the description,
                    // which starts at y + 112.
                    this.__setColor(app, 16776960);
                    if (japan)
                        this.drawString_sub(app, this.get_sav_pname_chg(app, this.quest_name_tbl[(int) app.sav_tmp_dat[idx][4]], idx), x + pos2Int.x + 424, y + pos2Int.y + 80 - 8, 1);
                    else
                        this.drawString_sub(app, this.get_sav_pname_chg(app, this.e_quest_name_tbl[(int) app.sav_tmp_dat[idx][4]], idx), x + pos2Int.x + 424, y + pos2Int.y + 80 - 8, 1);
                }
            }
        }
        else if (mode == 0)
        {
            // Empty slot in mode 0: word 1 = KEY_DIR_19 and word 105 = 0 from save_item_make
            // choose the map text; unlike the filled case, no space separates the two map strings.
            if (app.menu_pos_add_x == 0 && app.menu_pos_spd_x == 0)
            {
                gameSystem.Pos2Int pos2Int = pos2IntArray[0];
                if (japan)
                    this.drawString_sub(app, app.menu_one_page_data[idx] + "\u3000" + map_str[(int) app.sav_tmp_dat[idx][1]] + map_str_sub[(int) app.sav_tmp_dat[idx][1]][(int) app.sav_tmp_dat[idx][105]], 480, pos2Int.y + KEY_DIR_6 - 8 + KEY_DIR_SC_UP, 1);
                else
                    this.drawString_sub(app, app.menu_one_page_data[idx] + "\u3000" + e_map_str[(int) app.sav_tmp_dat[idx][1]] + map_str_sub[(int) app.sav_tmp_dat[idx][1]][(int) app.sav_tmp_dat[idx][105]], 480, pos2Int.y + KEY_DIR_6 - 8 + KEY_DIR_SC_UP, 1);
            }
            this.menu_time_gold_draw(app, offsetX, offsetY + 470 - 90, 1);
        }
        else
        {
            // Outside mode 0, an empty slot shows only a dashed line.
            gameSystem.Pos2Int pos2Int = pos2IntArray[1];
            this.drawString_sub(app, "－－－－－－－－－－", x + pos2Int.x + 424, y + pos2Int.y + KEY_DIR_6, 1);
        }
    }

    /// <summary>
    /// Builds the state for a cleared save: all 7000 flags and 6000 values are copied from mem_flg
    /// and mem_hensu into scr_flg and scr_hensu, then chosen entries are overwritten, so the copy
    /// must come first. If this state is saved and listed again, scr_hensu[371] = 1 becomes marker
    /// bits 1 in save_item_make, so the slot shows ◆.
    /// </summary>
    private void clear_save_make(gameSystem.GameLib app)
    {
        for (int index = 0; index < 7000; ++index)
            app.scr_flg[index] = app.mem_flg[index];
        for (int index = 0; index < 6000; ++index)
            app.scr_hensu[index] = app.mem_hensu[index];
        app.scr_flg[60] = (sbyte) 1;
        app.scr_hensu[271] = (short) 99;
        // scr_flg[95] == 2 selects the second set of start values for 271, 455, 456, 460 and 421;
        // 460 and 421 always get the same value, KEY_DIR_17 or KEY_DIR_15.
        if ((int) app.scr_flg[95] == 2)
        {
            app.scr_hensu[271] = (short) 7;
            app.scr_hensu[455] = (short) 6420;
            app.scr_hensu[456] = (short) 2220;
            app.scr_hensu[460] = (short) KEY_DIR_17;
            app.scr_hensu[421] = (short) KEY_DIR_17;
        }
        else
        {
            app.scr_hensu[455] = (short) 7020;
            app.scr_hensu[456] = (short) 480;
            app.scr_hensu[460] = (short) KEY_DIR_15;
            app.scr_hensu[421] = (short) KEY_DIR_15;
        }
        app.scr_hensu[1271] = (short) 3;
        app.scr_hensu[461] = (short) 0;
        app.scr_flg[178] = (sbyte) 0;
        app.scr_hensu[371] = (short) 1;
    }

    /// <summary>
    /// Acts on the end code in scr_hensu[257] and does nothing while efe_wait_pha is 1. Code 0 is
    /// ignored and 8 is only turned into 3. Any other code clears both soft-key labels, may stop
    /// sound, fills the 960 × 640 screen and frees images. Codes 7, 10, 1, 2 and 6 then each switch
    /// phase in their own branch, and any other code only resets not_flip_cnt.
    /// </summary>
    private void game_end_chk(gameSystem.GameLib app)
    {
        if (app.efe_wait_pha == 1)
            return;
        if ((int) app.scr_hensu[257] == 8)
            app.scr_hensu[257] = (short) 3;
        else if ((int) app.scr_hensu[257] != 0)
        {
            this._setSoftLabel(app, 1, string.Empty);
            app.sftKeyChg2 = -1;
            app.sftKeyNum2 = 0;
            this._setSoftLabel(app, 0, string.Empty);
            app.sftKeyChg = -1;
            app.sftKeyNum = 0;
            // Sound stops for every code except 6, and also not for code 10 while gamPha is
            // KEY_DIR_SC_DN.
            if (app.gamPha != KEY_DIR_SC_DN || (int) app.scr_hensu[257] != 10 && (int) app.scr_hensu[257] != 6)
            {
                if ((int) app.scr_hensu[257] != 6)
                    this.snd_stop(app, 0);
            }
            // The fill colour depends on scr_flg[101]: 2 gives one colour, anything else gives 0.
            if ((int) app.scr_flg[101] == 2)
                this.__setColor(app, 16777215);
            else
                this.__setColor(app, 0);
            this._fillRect(0, 0, 960, 640);
            this.ctl_img_free(app);
            // Leaving phase KEY_DIR_SC_DN clears fldNum, plaNum and scr_flg[KEY_DIR_1], except for
            // code 6, which handles the map further down.
            if (app.gamPha == KEY_DIR_SC_DN && (int) app.scr_hensu[257] != 6)
            {
                app.fldNum = -1;
                app.plaNum = -1;
                app.scr_flg[KEY_DIR_1] = (sbyte) 0;
            }
            // Code 7 branches on scr_hensu[371]: 0 moves to phase KEY_DIR_30 with credit_idx
            // reset, and any other value builds a cleared save and moves to phase KEY_DIR_10.
            if ((int) app.scr_hensu[257] == 7)
            {
                if ((int) app.scr_hensu[371] == 0)
                {
                    app.gamPha = KEY_DIR_30;
                    app.sftKeyChg = KEY_DIR_4;
                    app.sftKeyChg2 = 0;
                    app.credit_idx = (short) 0;
                    shared_data.sys_window_flg |= KEY_DIR_18;
                    app.genCnt = KEY_DIR_16;
                }
                else
                {
                    app.gamPha = KEY_DIR_10;
                    app.clr_save_flg = (sbyte) 1;
                    app.title_jump = (sbyte) 1;
                    // clear_save_make overwrites scr_flg and scr_hensu before sys_save is marked
                    // and written with data_idx_save to index 0, 356 long.
                    this.clear_save_make(app);
                    app.sys_save[KEY_DIR_5] = (sbyte)((short) 1);
                    this.data_idx_save(app, app.sys_save, 0, 0, 356);
                    app.sftKeyChg = 9;
                    shared_data.sys_window_flg |= KEY_DIR_18;
                }
            }
            else if ((int) app.scr_hensu[257] == 10)
            {
                // Code 10 enters phase KEY_DIR_29 with proPha 0 and sets
                // shared_data.key_spr_not_draw to 1.
                app.gamPha = KEY_DIR_29;
                app.proPha = (sbyte) 0;
                shared_data.key_spr_not_draw = 1;
            }
            else if ((int) app.scr_hensu[257] == 1)
                app.gamPha = 5;
            else if ((int) app.scr_hensu[257] == 2)
            {
                // Code 2 resets routing with GSYS.route_ctrl_init(1), sets both zoom targets to −1
                // and enters phase 11 with worpWalk 4.
                GSYS.route_ctrl_init(1);
                zoom_tx = zoom_ty = -1;
                app.worpWalk = (sbyte) 4;
                app.gamPha = 11;
            }
            else if ((int) app.scr_hensu[257] == 6)
            {
                // worpMap packs the target: the low two bits are the sub-map and the next six the
                // map number. For 77, sub = 77 & 3 = 1 and map = (77 >> 2) & 63 = 19.
                short mapSub = (short) (app.worpMap & 3);
                short mapNo = (short) (app.worpMap >> 2 & 63);
                // scr_hensu[1248] takes scr_hensu[421] only when it lies in 1..KEY_DIR_19.
                if ((int) app.scr_hensu[421] <= KEY_DIR_19 && (int) app.scr_hensu[421] > 0)
                    app.scr_hensu[1248] = app.scr_hensu[421];
                this.worp_char_make_set(app);
                GSYS.route_ctrl_init(1);
                zoom_tx = zoom_ty = -1;
                this.image_delete(app, 1);
                this.image_delete(app, KEY_DIR_13);
                // When map and sub-map match scr_hensu[460] and [461] and map_reload_flg is 0, the
                // phase becomes KEY_DIR_SC_UP without a reload; otherwise the new map is stored in
                // 460/461 and phase 11 is entered.
                if ((int) app.scr_hensu[460] == (int) mapNo && (int) app.scr_hensu[461] == (int) mapSub && (int) app.map_reload_flg == 0)
                {
                    app.gamPha = KEY_DIR_SC_UP;
                    app.niku_reset_cancel_flg = (sbyte) 1;
                    coroutine_make_flg = 2;
                }
                else
                {
                    app.scr_flg[KEY_DIR_1] = (sbyte) 0;
                    app.scr_hensu[460] = mapNo;
                    app.scr_hensu[461] = mapSub;
                    app.gamPha = 11;
                    app.map_reload_flg = (sbyte) 0;
                    if (app.worp_name_bk != (short) -1)
                    {
                        app.scr_hensu[421] = app.worp_name_bk;
                        if ((int) app.scr_hensu[421] <= KEY_DIR_SC_UP || (int) app.scr_hensu[421] == KEY_DIR_SC_UP && (int) app.scr_hensu[421] > 0)
                            app.scr_hensu[1275] = app.scr_hensu[421];
                    }
                    // A positive worp_bit_bk is stored in scr_hensu[429] and set in the bit field
                    // at 473 when sint_bit_get reports 0 for it.
                    if ((int) app.worp_bit_bk > 0)
                    {
                        app.scr_hensu[429] = app.worp_bit_bk;
                        if (this.sint_bit_get(app, app.scr_hensu, 473, 3, (int) app.worp_bit_bk) == 0)
                            this.sint_bit_set(app, app.scr_hensu, 473, 3, (int) app.worp_bit_bk, 1);
                    }
                }
                // Both backups return to −1 after every code-6 transition, so a later warp does
                // not reuse them.
                app.worp_name_bk = (sbyte)((short) -1);
                app.worp_bit_bk = (sbyte)((short) -1);
                app.scr_flg[59] = (sbyte) 0;
                app.scr_flg[KEY_DIR_MAX] = (sbyte) 0;
                app.worpWalk = (sbyte) 4;
            }
            else
                app.not_flip_cnt = (sbyte) 0;
        }
    }

    /// <summary>
    /// Runs the sub-mode in scr_hensu[438] as a two-stage machine keyed by scr_hensu[437]: 2 runs
    /// one-time setup and sets 437 to 3, and 3 runs per-call control. Because the stage-3 test
    /// follows, the first call does both setup and one control step. The result is 1 except when
    /// setup meets code 7, which returns 0.
    /// </summary>
    private int msg_game_ctrl(gameSystem.GameLib app)
    {
        int result = 1;
        if ((int) app.scr_hensu[437] == 2)
        {
            switch ((int) app.scr_hensu[438])
            {
                case 0:
                case 2:
                    // Codes 0 and 2 start an effect and save the code in bk_HenMsgGamNum so that
                    // code 7 can restore it. cptDrw &= −9 clears bit 8, since −9 is its
                    // complement.
                    app.map_rewrite_flg = (sbyte) 1;
                    this.efe_set(app, KEY_DIR_8, KEY_DIR_SC_UP, 0, 0, 0);
                    app.cptDrw &= -9;
                    this.snd_req_sub(app, KEY_DIR_16, 1);
                    app.bk_HenMsgGamNum = app.scr_hensu[438];
                    break;
                case 1:
                    this.shop_menu_make(app, (int) app.scr_hensu[478], 0);
                    break;
                case 4:
                    // Codes 4 and 10 consume scr_hensu[478] and reset it to −1; code 1 reads it
                    // but leaves it.
                    this.name_input_init(app, (int) app.scr_hensu[478]);
                    app.scr_hensu[478] = (short) -1;
                    break;
                case 5:
                    app.selGrp = (sbyte) 0;
                    app.selMnu = (sbyte) 0;
                    app.selEqu = (sbyte) 0;
                    // Four choices, or three when scr_flg[128] is 0.
                    int max = 4;
                    if ((int) app.scr_flg[128] == 0)
                        max = 3;
                    this.sel_ctrl_init(app, 0, (int) app.selEqu, max);
                    app.sftKeyChg = 3;
                    break;
                case 7:
                    app.map_rewrite_flg = (sbyte) 1;
                    app.cptDrw &= -9;
                    // Code 7 restores the saved code into 438, so the stage-3 switch in this same
                    // call runs for that restored code.
                    app.scr_hensu[438] = app.bk_HenMsgGamNum;
                    result = 0;
                    break;
                case 8:
                    app.selGrp = (sbyte) 0;
                    app.selSys = (sbyte) 0;
                    app.itemIdx = (short) 0;
                    app.itemIdxSta = (short) 0;
                    app.sftKeyChg = 4;
                    app.sftKeyChg2 = 0;
                    app.player_max = (sbyte) this.player_num_get(app);
                    this.kakin_sel_ctrl_init(app, 0);
                    break;
                case 9:
                    break;
                case 10:
                    app.selSys = (sbyte) 1;
                    app.selGrp = (sbyte) 1;
                    app.selItm = (sbyte) 0;
                    app.selOpt = (sbyte) 0;
                    app.selOdr = (sbyte) 0;
                    app.genFlg = (sbyte) 0;
                    app.selCurSubPos = (sbyte) 0;
                    app.selBtl = (sbyte) 0;
                    app.itemIdxSta = app.scr_hensu[478];
                    app.kakin_gatya_flg = (byte)((sbyte) 1);
                    app.scr_hensu[478] = (short) -1;
                    app.kakin_gatya_level = (byte)((short) 0);
                    app.sftKeyChg = 0;
                    app.sftKeyChg2 = 0;
                    app.kakin_shop_flg = 1;
                    app.gatya_event_flg = 1;
                    app.cptDrw |= 67108864;
                    app.kakin_img_read = true;
                    app.sub_cock_draw_cancel_flg = (byte)((sbyte) 1);
                    break;
                case 11:
                case 12:
                    this.mayose_init(app);
                    break;
            }
            // Setup never repeats: 437 moves to 3 for every code, including 9 and codes without a
            // case.
            app.scr_hensu[437] = (short) 3;
        }
        if ((int) app.scr_hensu[437] == 3)
        {
            switch ((int) app.scr_hensu[438])
            {
                case 0:
                case 2:
                    this.disp_efe_ctrl(app);
                    // Once efe_draw_flg has bit 128 set, the game moves to phase KEY_DIR_18 and
                    // both soft keys are reset; bit 8 of cptDrw is cleared on every call
                    // regardless.
                    if (((int) app.efe_draw_flg & 128) != 0)
                    {
                        app.gamPha = KEY_DIR_18;
                        app.sftKeyChg = 0;
                        app.sftKeyChg2 = 0;
                    }
                    app.cptDrw &= -9;
                    break;
                case 1:
                    app.sftKeyChg = 3;
                    this.select_shop_item(app, (int) app.scr_hensu[462]);
                    break;
                case 5:
                    this.tougijyou_ctrl(app);
                    break;
                case 9:
                    this.review_jump_set(app);
                    // Code 9 calls review_jump_set on every stage-3 call and sets not_flip_cnt to
                    // 3, which key_proc checks before it accepts a new key state.
                    app.not_flip_cnt = (sbyte) 3;
                    break;
                case 4:
                    this.name_input_ctrl(app, 0);
                    break;
                case 8:
                    this.kakin_chk_ctrl(app);
                    break;
                case 10:
                    app.sftKeyChg = 0;
                    // sftKeyChg becomes 3 when selSys is 1 and either selItm is not 0, 1 or 7 or
                    // genFlg is non-zero; otherwise it stays 0.
                    if (app.selSys == (sbyte) 1 && ((int) app.selItm != 1 && (int) app.selItm != 7 && (int) app.selItm != 0 || (int) app.genFlg != 0))
                        app.sftKeyChg = 3;
                    this.kakin_chk_ctrl(app);
                    break;
                case 11:
                case 12:
                    this.mayose_ctrl(app);
                    break;
            }
        }
        return result;
    }

    /// <summary>
    /// Builds this call's key state: key_make runs with key_stat set to 1, then joyCnt starts from
    /// joyNowTrg and gains repeats while the same non-zero joy stays held. Most keys first repeat
    /// when the hold counter reaches 8 and drop it to 4, so they repeat every 4 further calls. When
    /// _KEY_DIR_SELECT is held, the thresholds are KEY_DIR_19 and KEY_DIR_16 instead.
    /// </summary>
    private void key_proc(gameSystem.GameLib app)
    {
        app.key_stat = 1;
        this.key_make(app);
        app.key_stat = 0;
        app.joyCnt = app.joyNowTrg;
        // The hold counter counts only while joy equals joy_mem; a changed or released state goes
        // to the branch below.
        if (app.joy != 0L && app.joy == app.joy_mem)
        {
            ++app.joyCnt_cnt;
            if ((app.joy & _KEY_DIR_SELECT) != 0L)
            {
                if ((int) app.joyCnt_cnt >= KEY_DIR_19)
                {
                    app.joyCnt_cnt = (sbyte) KEY_DIR_16;
                    app.joyCnt = app.joy;
                }
            }
            else if ((int) app.joyCnt_cnt >= 8)
            {
                app.joyCnt_cnt = (sbyte) 4;
                app.joyCnt = app.joy;
            }
        }
        else if ((int) app.not_flip_cnt == 0 && app.joy_wait == 0L)
        {
            // joy_mem and the counter are renewed only when not_flip_cnt and joy_wait are both 0;
            // while either is set, neither changes and the counter keeps its value.
            app.joy_mem = app.joy;
            app.joyCnt_cnt = (sbyte) 0;
        }
        // With _KEY_DIR_SELECT in joy and any of drag buttons 0–2 active, bit 1024 is cleared in
        // joy, joyCnt, joyTrg and joyNowTrg (−1025 is its complement), so later code in this call
        // does not see it.
        if ((app.joy & _KEY_DIR_SELECT) == 0L)
            return;
        for (int index = 0; index < 3; ++index)
        {
            if (this.drag_button_stat_chk(index) != 0)
            {
                app.joy &= -1025L;
                app.joyCnt &= -1025L;
                app.joyTrg &= -1025L;
                app.joyNowTrg &= -1025L;
                break;
            }
        }
    }

    /// <summary>
    /// Draws a progress bar at y 280. When dialogFlg is 0 it first clears the 960 × 640 screen and
    /// draws a wait message. The bar is a 366 × 14 frame with a 362 × 10 inner area from x 298, and
    /// len is capped at 360, so a full bar runs from x 300 to 660, the inner area's right edge.
    /// </summary>
    private void draw_gage(gameSystem.GameLib app, int len)
    {
        int y = 280;
        if (app.dialogFlg == 0)
        {
            this.__setColor(app, 0);
            this._fillRect(0, 0, 960, 640);
            this.__setColor(app, 16777215);
            if (japan)
                this.drawStringCenter("Wait a minute.", 480, 320);
            else
                this.drawStringCenter("Please wait...", 480, 320);
        }
        this.__setColor(app, 16777215);
        this._fillRect(296, y, 366, 14);
        this.__setColor(app, 0);
        this._fillRect(298, y + 2, 362, 10);
        this.__setColor(app, 255);
        if (len > 360)
            len = 360;
        this._fillRect(300, y + 4, len, 8);
    }

    /// <summary>
    /// Multiplies two values with rhs split in two: the first term uses rhs / SYS_KEY_BUTTON_ON,
    /// the second adds lhs scaled by the low byte rhs &amp; 255 through two divisions by KEY_DIR_2.
    /// Both inputs are scaled by 8 first and the sum divided by 8 at the end, so the integer
    /// divisions truncate less. The short cast wraps results outside −32768..32767 before they
    /// return as int.
    /// </summary>
    private int mulFX(gameSystem.GameLib app, int a1w, int a2w)
    {
        int lhs = a1w * 8;
        int rhs = a2w * 8;
        int ret = lhs * (rhs / SYS_KEY_BUTTON_ON);
        // When that integer division gives 0 for a negative rhs, the first term becomes −lhs
        // instead of 0.
        if (ret == 0 && rhs < 0)
            ret = lhs * -1;
        ret += lhs / KEY_DIR_2 * (rhs & 255) / KEY_DIR_2;
        return (short) (ret / 8);
    }

    /// <summary>
    /// Picks one of four directions from point 1 to point 2 by the dominant axis: vertical when
    /// |dy| &gt; |dx|, giving 3 when y2 &gt; y1 and 1 otherwise, else horizontal, giving 0 when x2
    /// &gt; x1 and 2 otherwise. Ties go horizontal, and identical points return old_vec. From 0,0
    /// to 5,3: dx 5 &gt; dy 3 and x2 &gt; x1, so 0.
    /// </summary>
    private short ptn_sub_deg_get(
        gameSystem.GameLib app,
        int x1,
        int y1,
        int x2,
        int y2,
        int old_vec)
    {
        int dx = x1 - x2;
        if (dx < 0)
            dx *= -1;
        int dy = y1 - y2;
        if (dy < 0)
            dy *= -1;
        if (dx == 0 && dy == 0)
            return (short) old_vec;
        if (dx < dy)
        {
            if (y2 > y1)
                return 3;
            return 1;
        }
        if (x2 > x1)
            return 0;
        return 2;
    }

    /// <summary>
    /// Returns the angle from point 1 to point 2 in whole degrees 0..359; identical points return
    /// 0. The vertical share of the distance is matched in sin90_tbl to get index 0..90, which is
    /// then placed by quadrant, with smaller y counted as up. Up-right keeps the index, up-left
    /// gives 180 − index, down-left 180 + index, and down-right 360 − index.
    /// </summary>
    private short sub_deg_get(gameSystem.GameLib app, int x1, int y1, int x2, int y2)
    {
        // The squares are formed in long, so a difference above 46340 does not overflow when
        // squared.
        long distSq = (long) (x1 - x2) * (long) (x1 - x2) + (long) (y1 - y2) * (long) (y1 - y2);
        if (distSq == 0L)
            return 0;
        long sqrt = this.get_sqrt(app, distSq);
        // The vertical component's magnitude is scaled to 0..65535 per unit length to match
        // sin90_tbl, which must hold at least 91 entries because index + 1 reaches 90.
        int y = (int) (Math.Abs((long) y2 - (long) y1) * (long) ushort.MaxValue / sqrt);
        // index stops at the first bracket tbl[index] ≤ y ≤ tbl[index + 1]; if none matches it
        // ends at 90.
        int index = 0;
        while (index < 90)
        {
            if (y >= (int) sin90_tbl[index] && y <= (int) sin90_tbl[index + 1])
            {
                // The closer of the two bracketing entries wins and a tie keeps the lower one; if
                // y is 10 above tbl[30] and 5 below tbl[31], index becomes 31.
                if (y - (int) sin90_tbl[index] > (int) sin90_tbl[index + 1] - y)
                    ++index;
                break;
            }
            ++index;
        }
        int deg;
        // Example: index 30 with point 2 below and left of point 1 (y1 < y2, x1 > x2) gives 210;
        // below and right gives 330.
        if (y1 > y2)
            deg = x1 < x2 ? index : 90 - index + 90;
        else
            deg = x1 > x2 ? index + 180 : 90 - index + 270;
        // Only the down-right case with index 0 reaches 360, which wraps to 0.
        if (deg >= 360)
            deg -= 360;
        return (short) deg;
    }

    /// <summary>
    /// Approximates distance as half the Manhattan distance, using integer division: 0,0 to 3,4
    /// gives (3 + 4) / 2 = 3.
    /// </summary>
    private int sub_dis_get(gameSystem.GameLib app, int x1, int y1, int x2, int y2)
    {
        int dx = x2 - x1;
        if (dx < 0)
            dx *= -1;
        int dy = y2 - y1;
        if (dy < 0)
            dy *= -1;
        return (dx + dy) / 2;
    }

    /// <summary>
    /// Same computation as sub_dis_get.
    /// </summary>
    private int sub_dis_get_light(gameSystem.GameLib app, int x1, int y1, int x2, int y2)
    {
        int dx = x2 - x1;
        if (dx < 0)
            dx *= -1;
        int dy = y2 - y1;
        if (dy < 0)
            dy *= -1;
        return (dx + dy) / 2;
    }

    /// <summary>
    /// Starts a one-column, non-looping cursor; vec picks which key bits sel_ctrl reads.
    /// </summary>
    private void sel_ctrl_init(
        gameSystem.GameLib app,
        int vec,
        int sel,
        int max)
    {
        this.sel_ctrl_sub_init(app, vec, sel, max, 1, 0);
    }

    private void sel_ctrl_sub_init(
        gameSystem.GameLib app,
        int vec,
        int sel,
        int max,
        int x_len,
        int loop_mode)
    {
        // A start index at or past max falls back to 0; with max 0, sel_ctrl later leaves the
        // cursor alone.
        if (sel >= max)
            sel = 0;
        app.selVec = vec;
        app.selNum = sel;
        app.selMax = max;
        app.selXlen = x_len;
        app.selLoopMode = loop_mode;
    }

    /// <summary>
    /// Moves app.selNum by this call's joyCnt bits and returns it. selVec 2 is a grid selXlen wide
    /// with two wrap styles, 3 is handled below, 0 reads bits 1 and 8, and any other value reads
    /// bits 128 and 64. Only one direction applies per call, tested in the order written. A change
    /// plays sound KEY_DIR_9, and selMax 0 disables movement.
    /// </summary>
    private int sel_ctrl(gameSystem.GameLib app)
    {
        int selNum = app.selNum;
        if (app.selMax != 0)
        {
            if ((int) app.selVec == 2)
            {
                // Loop mode 0 treats the grid as one list: bits 128 and 64 step by one across row
                // ends, and bits 8 and 1 jump a row, wrapping to 0 or to the last item instead of
                // staying in the column. With 7 items 3 wide, bit 8 from 5 gives 8, which wraps to
                // 0.
                if ((int) app.selLoopMode == 0)
                {
                    if (((ulong) app.joyCnt & 128UL) > 0UL)
                    {
                        if ((app.selNum = app.selNum - 1) < 0)
                            app.selNum = app.selMax - 1;
                    }
                    else if (((ulong) app.joyCnt & 64UL) > 0UL)
                    {
                        if ((app.selNum = app.selNum + 1) >= app.selMax)
                            app.selNum = 0;
                    }
                    else if (((ulong) app.joyCnt & 8UL) > 0UL)
                    {
                        app.selNum += app.selXlen;
                        if (app.selNum >= app.selMax)
                            app.selNum = 0;
                    }
                    else if (((ulong) app.joyCnt & 1UL) > 0UL)
                    {
                        app.selNum -= app.selXlen;
                        if (app.selNum < 0)
                            app.selNum = app.selMax - 1;
                    }
                }
                else
                {
                    // gridSize rounds selMax up to whole rows: 7 items, 3 wide, gives (7 + 2) / 3
                    // × 3 = 9.
                    int gridSize = (app.selMax + (app.selXlen - 1)) / app.selXlen * app.selXlen;
                    if (((ulong) app.joyCnt & 128UL) > 0UL)
                    {
                        // Bit 128 stays in the row: leaving it jumps to the row's end, then steps
                        // back over cells past selMax. With 7 items 3 wide, 3 → 2 leaves row 1 and
                        // becomes 5; 6 → 5 leaves row 2, becomes 8 and steps back to 6.
                        int row = app.selNum / app.selXlen;
                        if ((app.selNum = app.selNum - 1) < 0 || app.selNum / app.selXlen != row)
                        {
                            for (app.selNum += app.selXlen; app.selNum >= app.selMax; --app.selNum)
                            {
                            }
                        }
                    }
                    else if (((ulong) app.joyCnt & 64UL) > 0UL)
                    {
                        // Bit 64 wraps to the row start: 5 → 6 leaves row 1 and returns to 3; 6 →
                        // 7 stays in row 2 but is past the end, so it returns to 2 × 3 = 6.
                        int row = app.selNum / app.selXlen;
                        app.selNum++;
                        if (app.selNum / app.selXlen != row)
                        {
                            app.selNum -= app.selXlen;
                        }
                        else if (app.selNum >= app.selMax)
                            app.selNum = row * app.selXlen;
                    }
                    else if (((ulong) app.joyCnt & 8UL) > 0UL)
                    {
                        // Bit 8 wraps to the top of the column: 5 → 8 is past 7 items, and 8 % 3
                        // gives 2.
                        app.selNum += app.selXlen;
                        if (app.selNum >= app.selMax)
                            app.selNum %= app.selXlen;
                    }
                    else if (((ulong) app.joyCnt & 1UL) > 0UL)
                    {
                        // Bit 1 wraps to the bottom of the column: 1 → −2 → −2 + 9 = 7, which is
                        // past the end, so it moves up a row to 4.
                        app.selNum -= app.selXlen;
                        if (app.selNum < 0)
                        {
                            app.selNum += gridSize;
                            if (app.selNum >= app.selMax)
                                app.selNum -= app.selXlen;
                        }
                    }
                }
            }
            else if ((int) app.selVec == 3)
            {
                // Mode 3 takes both key pairs; bits 1 and 128 (up, left) step back and bits 8 and
                // 64 (down, right) step forward, wrapping at both ends.
                if (((ulong) app.joyCnt & 129UL) > 0UL)
                {
                    if ((app.selNum = app.selNum - 1) < 0)
                        app.selNum = app.selMax - 1;
                }
                else if (((ulong) app.joyCnt & 72UL) > 0UL && (app.selNum = app.selNum + 1) >= app.selMax)
                    app.selNum = 0;
            }
            else if ((app.joyCnt & ((int) app.selVec != 0 ? 128L : 1L)) != 0L)
            {
                if ((app.selNum = app.selNum - 1) < 0)
                    app.selNum = app.selMax - 1;
            }
            else if ((app.joyCnt & ((int) app.selVec != 0 ? 64L : 8L)) != 0L)
            {
                if ((app.selNum = app.selNum + 1) >= app.selMax)
                    app.selNum = 0;
            }
            // Sound plays only when the index really moved, so in a one-item list, where stepping
            // wraps back to 0, it stays silent.
            if (selNum != app.selNum)
                this.snd_req_sub(app, KEY_DIR_9, 1);
        }
        return app.selNum;
    }
}

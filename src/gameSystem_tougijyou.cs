/*
 * Runs four screens of the game class: treasure-box slots that open when a timer runs out or
 * earlier for keys, the lure setting that sets how often monsters appear in the encounter area
 * under the player, the arena where a cup and difficulty are picked and a fee is paid, and the
 * message history log. Each screen has a ctrl method that handles input and a draw method. Both
 * read the same selection fields on GameLib (selGrp, selMnu, selEqu, selAsk, selSubMnu), so each
 * state change made in ctrl decides what draw shows on the next pass. Leaving the lure or arena
 * screen writes its result into scr_hensu and scr_flg. The arena tables all use the row index cup
 * * 3 + difficulty.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;

public partial class gameSystem
{
    /// <summary>
    /// When nonzero, touching a different cup or a different prompt answer in the arena confirms at
    /// once. When zero, that touch only moves the cursor and plays a sound, so a second touch is
    /// needed.
    /// </summary>
    private byte touch_mode = 0;

    /// <summary>
    /// Maps an encounter group, read at index group * 2, to a lure slot. The slot indexes the
    /// chosen setting at scr_hensu[1396 + slot] and the gauge value at scr_hensu[1436 + slot].
    /// </summary>
    private short[] map_mayose_dat_tbl = {0x00, 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 0x08, 0x09, 0x0a,
                                          0x0b, 0x0c, 0x0d, 0x0e, 0x0f, 0x10, 0x11, 0x12, 0x13, 0x16, 0x17,
                                          0x18, 0x19, 0x1a, 0x1b, 0x1c, 0x15, 0x1d, 0x1e, 0x1f};

    /// <summary>
    /// One row per cup and difficulty, at row cup * 3 + difficulty. Column 0 is the level shown and
    /// passed to chk_tougijyou_souki, and column 1 is the entry fee in gold. For example, Silver
    /// Normal is row 4: level 51, fee 300.
    /// </summary>
    private int[,] tougijyou_info_tbl ={
        {11,50},
        {21,100},
        {31,160},      
        {41,200},
        {51,300},
        {62,500},
        {72,800},
        {82,1000},
        {92,1500},
        {102,2000},
        {112,2500},
        {122,3000}
};
    /// <summary>
    /// tougijyou_draw reads row 1 of this table, taking column 0 as the top of the prompt buttons
    /// and column 2 as the step between them.
    /// </summary>
    private short[,] sel_btn_pos_tbl ={
                                           { -1,   8,  65 },
                                           {352, 111,  67 },
                                           { 352, 50, 124 },
                                           { 352, 109,  60 },
                                           { 332,  57,  57 },
                                           {-2,     8,  68 }   
                                      };
    /// <summary>
    /// Enemy line-up label per round, indexed cup * 9 + difficulty * 3 + round, so each cup owns
    /// nine entries. The e_ array below holds the English text at the same indices.
    /// </summary>
    private string[] tougijyou_emy_grp_name = {
        "モンスター５体", "モンスター５体", "モンスター５体",
        "モンスター５体", "モンスター５体", "モンスター５体",
        "モンスター５体", "モンスター５体", "モンスター５体",

        "アナザー５体", "アナザー５体", "アナザー５体",
        "アナザー５体", "アナザー５体", "アナザー５体",
        "アナザー５体", "アナザー５体", "アナザー５体",

        "オール５体", "オール５体", "オール５体",
        "オール５体", "オール５体", "オール５体",
        "オール５体", "オール５体", "オール５体",
        "オール５体", "オール５体", "オール５体",
        "オール５体", "オール５体", "オール５体",
        "オール５体", "オール５体", "オール５体"};
    private string[] e_tougijyou_emy_grp_name = {
        "Monster(5)", "Monster(5)", "Monster(5)",
        "Monster(5)", "Monster(5)", "Monster(5)",
        "Monster(5)", "Monster(5)", "Monster(5)",

        "Another(5)", "Another(5)", "Another(5)",
        "Another(5)", "Another(5)", "Another(5)",
        "Another(5)", "Another(5)", "Another(5)",

        "All(5)", "All(5)", "All(5)",
        "All(5)", "All(5)", "All(5)",
        "All(5)", "All(5)", "All(5)",
        "All(5)", "All(5)", "All(5)",
        "All(5)", "All(5)", "All(5)",
        "All(5)", "All(5)", "All(5)"};
    /// <summary>
    /// Base coin prize at index cup * 3 + difficulty. tougijyou_draw multiplies it by the held
    /// count of item 254 plus one, capped at 4.
    /// </summary>
    private short[] tougijyou_syouhin_coin_num = {10, 25, 40,
                                                  70, 90, 112,
                                                  153, 184, 215,
                                                  266, 300, 333,
                                                  367, 400, 433,
                                                  499, 533, 566,
                                                  625, 666, 725,
                                                  631, 701, 796,
                                                  781, 866, 951,
                                                  999, 1111, 1222,
                                                  1099, 1221, 1343};
    /// <summary>
    /// Special rule text at index cup * 3 + difficulty. e_tougijyou_jyouken_list is read at the
    /// same index when japan is false.
    /// </summary>
    private string[] tougijyou_jyouken_list = {
        "バーサーカー以外不可", "バーサーカー以外不可", "バーサーカー以外不可",
        "アサシン系以外不可", "アサシン系以外不可", "アサシン系以外不可",
        "回復スキル以外不可", "回復スキル以外不可", "回復スキル以外不可",
        "魔法攻撃スキル以外不可", "魔法攻撃スキル以外不可", "魔法攻撃スキル以外不可",
        "素早さ型に限定", "素早さ型に限定", "素早さ型に限定",
        "物理攻撃型に限定", "物理攻撃型に限定", "物理攻撃型に限定",
        "バーサーカー２人以上不可", "バーサーカー２人以上不可", "バーサーカー２人以上不可",
        "オールスキル型に限定", "オールスキル型に限定", "オールスキル型に限定",
        "物理攻撃型に限定", "物理攻撃型に限定", "物理攻撃型に限定",
        "回復スキル型に限定", "回復スキル型に限定", "回復スキル型に限定",
        "素早さ型に限定", "素早さ型に限定", "素早さ型に限定"};
    private string[] e_tougijyou_jyouken_list = {
        "No Berserker", "No Berserker", "No Berserker",
        "No Assassins", "No Assassins", "No Assassins",
        "No Support Skills", "No Support Skills", "No Support Skills",
        "No Magic", "No Magic", "No Magic",
        "Only Assassins", "Only Assassins", "Only Assassins",
        "Only Berserkers", "Only Berserkers", "Only Berserkers",
        "No more than 1 Berserker", "No more than 1 Berserker", "No more than 1 Berserker",
        "No magic, support, or abnormals", "No magic, support, or abnormals", "No magic, support, or abnormals",
        "Only Berserkers", "Only Berserkers", "Only Berserkers",
        "Only Support Skills", "Only Support Skills", "Only Support Skills",
        "Only Assassins", "Only Assassins", "Only Assassins"};


    /// <summary>
    /// Answer labels passed to sel_window_draw for the arena's yes/no prompt. Entry 0 is a
    /// full-width space.
    /// </summary>
    static string[] ask_str = new string[] {"　", "「はい」で決定！"};
    static string[] e_ask_str = new string[] { "　", "Press A to confirm." };

    /// <summary>
    /// Handles one frame of treasure-box input. Per slot selPos, scr_hensu[3696 + slot] holds the
    /// box kind (values 1..4 pick effects 109..112, 0 after a weapon payout), [3702 + slot] the
    /// item id and [3708 + slot] the count. selSubMnu picks the layer: 0 is the slot grid, 1 the
    /// 100-premium prompt, 2 the open-with-keys prompt, 3 a message. While farm_efe_set is set, an
    /// opening effect plays and input is held.
    /// </summary>
    private void takara_ctrl(GameLib app)
    {
        int kk_flag = 0;

        // While menu chart 5 is active it takes all input, and nothing below runs that frame.
        if(menu_chart_check(app, 5) != false){
            menu_chart_ctrl(app, 5);
            return;
        }

        // sftKeyChg is held at 0 for the whole effect. Only when req_efe_idx is back to 0 is the
        // reward paid and sftKeyChg set to 3.
        if(app.farm_efe_set != 0){
            app.sftKeyChg = 0;
            if(req_efe_idx == 0){
                app.farm_efe_set = 0;
                app.sftKeyChg = 3;
                // Item ids 80 through 139 go to add_have_wep_item as one piece and clear the
                // slot's box kind. Any other id is announced with its stored count and handed to
                // tbox_SetItem, then tbox_SysSet.
                if(app.scr_hensu[3702 + app.selPos] >= 80 && app.scr_hensu[3702 + app.selPos] < 140){
                    if (japan) { 
                        app.sys_msg[0] = item_nam_tbl[app.scr_hensu[3702 + app.selPos]] + "\u3000を入手した！";
                        app.sys_msg[1] = "";
                    } else{
                        app.sys_msg[0] = e_item_nam_tbl[app.scr_hensu[3702 + app.selPos]] + " received!";
                        app.sys_msg[1] = "";
                    }
                    app.selSubMnu = 3;

                    add_have_wep_item(app, app.scr_hensu[3702 + app.selPos], 0, new short[3]{0, KEY_DIR_7, KEY_DIR_16});

                    // Box kind 0 fails the > 0 check on the grid, so the slot no longer offers
                    // opening.
                    app.scr_hensu[3696 + app.selPos] = 0;

                    // Both counters go up by one for each weapon-range item paid out.
                    Update_Counter(app, 1198, 1);
                    Update_Counter(app, 1210, 1);
                }
                else{
                    if (japan) { 
                        app.sys_msg[0] = item_nam_tbl[app.scr_hensu[3702 + app.selPos]] + "ｘ" + get_str_large_num(app, app.scr_hensu[3708 + app.selPos], 1) + "\u3000を入手した！";
                        app.sys_msg[1] = "";
                    }
                    else {
                        app.sys_msg[0] = e_item_nam_tbl[app.scr_hensu[3702 + app.selPos]] + " x" + get_str_large_num(app, app.scr_hensu[3708 + app.selPos], 1) + " received!";
                        app.sys_msg[1] = "";
                    }
                    app.selSubMnu = 3;

                    tbox_SetItem(app, app.selPos);

                    tbox_SysSet(app);
                }
                // Runs after either kind of payout, once the message has been set.
                syuukaku_time_keep(app);
            }
        }
        else if(app.selSubMnu != 0){
            // Touching one of the two answers (mask 0xc000) sets selAsk from the touched key and
            // confirms in the same frame.
            if((app.joyOldOffTrg & 0xc000) != 0){
                app.selAsk = (short)get_sc_key_idx(app.joyOldOffTrg & 0xc000);
                kk_flag = 1;
            }
            if((app.joyTrg & _KEY_DIR_SELECT) != 0 || kk_flag != 0){
                snd_req_sub(app, KEY_DIR_10, 1);

                // selAsk 0 is the cancel answer. In layer 3 (message) neither action below runs,
                // so confirming only closes the message.
                if(app.selAsk != 0){
                    if(app.selSubMnu == 1)
                    {
                        // Clears the slot's flag, writes sys_save through data_idx_save, then
                        // takes 100 from the premium balance. The grid checked that at least 100
                        // was held before opening this prompt.
                        app.sys_save[129 + app.selPos] = 0;
                        data_idx_save(app, app.sys_save, 0, 0, 356);
                        kakin_dat_add(app, -100, 1);
                    }
                    else if(app.selSubMnu == 2){
                        int ticket_num;

                        // One key per whole day left, plus one for any part of a day. Example: 2
                        // days 0 h 1 min costs 3 keys. A timer at zero never reaches this path,
                        // because the grid opens such boxes directly.
                        int w_rp_day = ueki_time_get(app, app.selPos, 0);
                        int w_rp_hour = ueki_time_get(app, app.selPos, 1);
                        int w_rp_min = ueki_time_get(app, app.selPos, 2);
                        ticket_num = w_rp_day;
                        if(w_rp_hour != 0 || w_rp_min != 0)
                        {
                            ticket_num++;
                        }
                        // The key count is subtracted from scr_flg[623] as an sbyte.
                        app.scr_flg[623] -= (sbyte)ticket_num;

                        // use_seichouzai runs on the slot first. The effect for the box kind is
                        // then placed on the slot's cell: column selPos % 2 steps 388 px and row
                        // selPos / 2 steps 264 px, so slot 3 is column 1, row 1.
                        use_seichouzai(app, app.selPos);
                        int[] efe_no = new int[4]{ 109, 110, 111, 112};
                        app.sftKeyChg = 0;
                        app.farm_efe_set = 1;
                        draw_2d_req_init(app);
                        draw_2d_req(app, efe_no[app.scr_hensu[3696 + app.selPos] - 1], screen_ofx + 104 + ((app.selPos % 2) * 388) + 194, screen_ofy + 112 + ((app.selPos / 2) * 264) + 68 + KEY_DIR_12, 0, 1);
                        // Raising req_efe_idx holds the farm_efe_set branch above until it is back
                        // to 0.
                        req_efe_idx++;
                    }
                }
                // Any confirm closes the prompt, whether or not its action ran.
                app.selSubMnu = 0;
            }
            else if((app.joyOldOffTrg & _KEY_DIR_SOFT1) != 0){
                snd_req_sub(app, KEY_DIR_10, 1);
                app.selSubMnu = 0;
            }else if((app.joyCnt & (0x00c0)) != 0 && app.selSubMnu < 3){
                snd_req_sub(app, KEY_DIR_9, 1);
                app.selAsk = (short)((app.selAsk + 1) & 1);
            }
        }
        else if((app.joyCnt & DEF_KEY_MOVE) == 0){
            int old_sel_pos;

            if((app.joyTrg & _KEY_DIR_SELECT) != 0){
                // A select press is turned into the touch bit of the focused key through
                // sc_key_tbl[hard_key_now], so key presses and touches share the path below.
                app.joyOldOffTrg |= (uint)sc_key_tbl[(int)app.hard_key_now];
            }

            old_sel_pos = 0;
            if((app.joyOldOffTrg & 0x3c0000) != 0){
                // Slot touch keys (mask 0x3c0000) give the slot as the key index minus 4. A touch
                // moves the cursor and acts on that slot in the same frame.
                old_sel_pos = get_sc_key_idx(app.joyOldOffTrg & 0x3c0000) - 4;
                if(app.selPos != old_sel_pos){
                    app.selPos = (short)old_sel_pos;
                }
                kk_flag = 1;
            }

            if(kk_flag != 0){
                snd_req_sub(app, KEY_DIR_10, 1);
                // The flag is checked first, so a flagged slot asks for the 100 payment even if it
                // also holds a box.
                if(app.sys_save[129 + app.selPos] != 0){

                    if(kakin_dat_get(app) >= 100){
                        app.selSubMnu = 1;
                    }
                    else{
                        if (japan) { 
                            app.sys_msg[0] = "所持している天星石が足りません！";
                            app.sys_msg[1] = "";
                        }
                        else {
                            app.sys_msg[0] = "Insufficient ALP!";
                            app.sys_msg[1] = "";
                        }
                        app.selSubMnu = 3;
                    }
                }else if(app.scr_hensu[3696 + app.selPos] > 0){
                    int w_rp_day = ueki_time_get(app, app.selPos, 0);
                    int w_rp_hour = ueki_time_get(app, app.selPos, 1);
                    int w_rp_min = ueki_time_get(app, app.selPos, 2);
                    // A timer at zero opens the box at once with no prompt. The exception is when
                    // utc_time_err is set: then only the device-time message is shown.
                    if(w_rp_day == 0 && w_rp_hour == 0 && w_rp_min == 0){

                        if (utc_time_err){
                            if (japan) {
                                app.sys_msg[0] = "端末の時刻設定に問題があったため、現在開けられません。";
                                app.sys_msg[1] = "時刻設定、タイムゾーン、通信状態をご確認下さい。";

                            }else{
                                app.sys_msg[0] = "Cannot open due to a problem with device time settings.";
                                app.sys_msg[1] = "Please check time settings, time zone, and reception.";
                            }
                            app.selSubMnu = 3;
                        }
                        else{
                            int[] efe_no = new int[4] { 109, 110, 111, 112 };
                            app.sftKeyChg = 0;
                            app.farm_efe_set = 1;
                            draw_2d_req_init(app);
                            // Same cell placement as the prompt path, but the x offset inside the
                            // cell is 104 + KEY_DIR_24 instead of 194.
                            draw_2d_req(app, efe_no[app.scr_hensu[3696 + app.selPos] - 1], screen_ofx + 104 + ((app.selPos % 2) * 388) + 104 + KEY_DIR_24, screen_ofy + 112 + ((app.selPos / 2) * 264) + 68 + KEY_DIR_12, 0, 1);
                            req_efe_idx++;
                        }
                    }
                    else{
                        // Keys held are counted as item 243. With enough keys the layer-2 prompt
                        // opens and the needed count is stored in ticket_num_keep.
                        int ticket_num = w_rp_day;
                        if(w_rp_hour != 0 || w_rp_min != 0)
                        {
                            ticket_num++;
                        }

                        if(get_have_item_num(app, 243, 1) >= ticket_num){
                            app.selSubMnu = 2;
                            app.ticket_num_keep = (sbyte)ticket_num;
                        }
                        else{
                            if (japan) { 
                                app.sys_msg[0] = "所持している古の鍵が足りません！";
                                app.sys_msg[1] = "古の鍵は【メニュー】⇒【ショップ】からも購入できます。";
                            }
                            else {
                                app.sys_msg[0] = "Insufficient Old Keys!";
                                app.sys_msg[1] = "Old Keys can be purchased in the Shop section of the menu.";
                            }
                            app.selSubMnu = 3;
                        }
                    }
                }
            }
            else if((app.joyOldOffTrg & _KEY_DIR_SOFT1) != 0){
                // Going back restores the phase saved in bk_gamPha and zeroes the menu selection
                // fields. It also sets not_flip_cnt to 1 and ply_next_pos_wait to 5 for the
                // return.
                snd_req_sub(app, KEY_DIR_10, 1);
                shared_data.key_spr_not_draw = 0;
                app.map_portal_pha = 0;
                app.sftKeyChg = 2;
                app.sftKeyChg2 = 5;
                app.selEqu = 0;
                app.genCnt = 0;
                app.selOpt = 0;
                app.selMnu = 0;
                app.selSys = 0;
                app.selGrp = 0;
                app.gamPha = (short)app.bk_gamPha;
                app.not_flip_cnt = 1;
                app.ply_next_pos_wait = 5;
            }
        }
        else{
            hard_key_ctrl(app);
        }
    }

    /// <summary>
    /// Returns 1 when the slot's timer has run out (0 days, 0 h, 0 min). Otherwise returns 0, first
    /// calling use_seichouzai on the slot when its box kind is 1; other kinds are left as they are.
    /// </summary>
    private int takara_op_chk(GameLib app, int takara_idx)
    {
        int w_rp_day = ueki_time_get(app, takara_idx, 0);
        int w_rp_hour = ueki_time_get(app, takara_idx, 1);
        int w_rp_min = ueki_time_get(app, takara_idx, 2);
        if (w_rp_day == 0 && w_rp_hour == 0 && w_rp_min == 0){
            return 1;
        }else if(app.scr_hensu[3696 + takara_idx] - 1 == 0){
            use_seichouzai(app, takara_idx);
        }
        return 0;
    }

    /// <summary>
    /// Prepares the lure screen. With scr_hensu[460] &gt; 0 it looks up the slot for the group
    /// under the player. If scr_hensu[438] equals KEY_DIR_SC_UP and the slot's gauge is not already
    /// 100, it sets the gauge to 100, which widens the range from mayose_lv_min_get and
    /// mayose_lv_max_get to 0..5. It also sets selSubMnu 1 so the gauge-full line shows. When
    /// scr_hensu[460] is not positive, the slot stays -1 and selGrp stays 0.
    /// </summary>
    private void mayose_init(GameLib app)
    {
        app.selGrp = 0;
        app.selMnu = 1;
        app.selEqu = 1;
        app.selAsk = 0;
        app.selSubMnu = 0;
        int mayose_idx = -1;

        if(app.scr_hensu[460] > 0)
        {
            int grp_idx = monster_group_get(app, app.gchr_x[app.plyIdx] / app.map_cel_size, app.gchr_y[app.plyIdx] / app.map_cel_size, 1);
            if(grp_idx >= 0)
            {
                mayose_idx = map_mayose_dat_tbl[(grp_idx * 2)];
            }
            if(mayose_idx >= 0 && app.scr_hensu[438] == KEY_DIR_SC_UP && app.scr_hensu[1436 + mayose_idx] != 100)
            {
                app.scr_hensu[1436 + mayose_idx] = 100;

                app.selSubMnu = 1;
            }
        }

        // selGrp carries the stored setting to mayose_ctrl, which rebuilds its cursor from selGrp
        // every frame.
        if(mayose_idx >= 0) app.selGrp = app.scr_hensu[1396 + mayose_idx];
        sel_ctrl_init(app, 1, app.selEqu, 3);
        app.sftKeyChg = 3;
        shared_data.key_spr_not_draw = 1;

        app.scr_flg[177] = 3;
    }

    /// <summary>
    /// The lure setting's slot for the encounter group under the player, as the encounter check
    /// reads it, or -1 off the encounter area. Only even positions of map_mayose_dat_tbl are read.
    /// For example, group 3 reads index 6.
    /// </summary>
    private int mayose_idx_get(GameLib app)
    {
        int grp_idx = monster_group_get(app, app.gchr_x[app.plyIdx] / app.map_cel_size, app.gchr_y[app.plyIdx] / app.map_cel_size, 1);
        return (grp_idx >= 0) ? map_mayose_dat_tbl[(grp_idx * 2)] : -1;
    }

    /// <summary>
    /// Lure input. The cursor is the button in selGrp, which starts on the current setting; selEqu
    /// counts it from the lowest open button (mayose_lv_min_get) up to the last one below
    /// mayose_lv_max_get. Confirming stores the button in scr_hensu[1396 + idx],
    /// the setting the encounter check reads; back leaves it as it was. Either way the message
    /// game ends. Off the encounter area there is nothing to set and it ends at once.
    /// </summary>
    private void mayose_ctrl(GameLib app)
    {
        int kk_flag = 0;
        int old_sel;
        int lv_min;
        int mayose_idx = mayose_idx_get(app);

        // cptDrw bit 0x400000 stays set while the lure screen is up and is cleared on every exit
        // below.
        app.cptDrw |= 0x400000;

        if(mayose_idx >= 0)
        {
            lv_min = mayose_lv_min_get(app, mayose_idx);
            // selGrp is the button under the cursor: mayose_init starts it on the current setting.
            sel_ctrl_init(app, 1, app.selGrp - lv_min, mayose_lv_max_get(app, mayose_idx) - lv_min);
            // Reads back the cursor index that sel_ctrl_init left in selNum, keeping selEqu
            // relative to lv_min.
            app.selEqu = (sbyte)app.selNum;

            // Touching an open button moves the cursor there (the highlighted one takes no
            // touch); touching the message window below (key 19) confirms.
            if(((app.joyCnt & 0x04c1)) == 0 &&
               (app.joyOldOffTrg & 0x7c000) != 0)
            {
                // Touches count only while none of the keys in 0x04c1 are held. The touched index
                // is shifted by lv_min so selEqu stays relative to the lowest open button.
                old_sel = get_sc_key_idx(app.joyOldOffTrg & 0x7c000) - lv_min;
                if(app.selEqu != old_sel)
                {
                    app.selEqu = (sbyte)old_sel;
                    sel_ctrl_init(app, 1, app.selEqu, app.selMax);
                    snd_req_sub(app, KEY_DIR_9, 1);
                }
            }
            else if(((app.joyCnt & 0x04c1)) == 0 &&
                    (app.joyOldOffTrg & 0x80000) != 0)
            {
                kk_flag = 1;
            }

            if((app.joyTrg & _KEY_DIR_SOFT1) == 0 && ((app.joyTrg & _KEY_DIR_SELECT) != 0 || kk_flag != 0))
            {
                // Example: with a full gauge (lv_min 0), cursor 3 stores 3. For a slot with lv_min
                // 2, cursor 0 stores 2.
                app.scr_hensu[1396 + mayose_idx] = (short)(lv_min + app.selEqu);
            }
            else if((app.joyTrg & _KEY_DIR_SOFT1) == 0)
            {
                // With no confirm and no back, sel_ctrl moves the cursor. selGrp is updated to
                // match because the sel_ctrl_init call above rebuilds the cursor from selGrp on
                // the next frame. The return keeps the screen open.
                app.selEqu = (sbyte)sel_ctrl(app);
                app.selGrp = lv_min + app.selEqu;
                return;
            }
            snd_req_sub(app, KEY_DIR_10, 1);
        }

        // Common exit for confirm and back. scr_hensu[437] = 1 and [438] = 0 are the same pair
        // tougijyou_ctrl writes when it leaves.
        app.scr_hensu[437] = 1;
        app.scr_hensu[438] = 0;
        app.cptDrw &= ~0x400000;
        shared_data.key_spr_not_draw = 0;
        app.not_flip_cnt = 1;
    }

    /// <summary>
    /// The lure screen: the five-step gauge of mayose_gauge_draw with the cursor on
    /// mayose_lv_min_get + selEqu, over a message naming the choice. selSubMnu 1 adds that the gauge
    /// was just filled.
    /// </summary>
    private void mayose_draw(GameLib app)
    {
        int mayose_idx = mayose_idx_get(app);

        // Off the encounter area nothing is drawn, in line with mayose_ctrl ending at once there.
        if(mayose_idx < 0)
        {
            return;
        }
        back_mesh_draw(app);
        window_draw(app, 0, 130, 960, 240, 1, 0, 100, 100);
        mayose_gauge_draw(app, 180, 220, 0, mayose_idx, mayose_lv_min_get(app, mayose_idx) + app.selEqu);

        msg_window_draw(app, 0 , 480 + screen_ofy , 0);
        __setColor(app, 0xffffff);
        setFont(0, KEY_DIR_16);
        if (japan) {
            // The selSubMnu value set by mayose_init chooses the gauge-full line over the
            // question.
            drawString_sub(app, (app.selSubMnu != 0) ? "魔寄せゲージが満タンになった！" : "モンスターの出現率を選んでください。", KEY_ALL_WORK_IDX, 480 + screen_ofy + KEY_DIR_11, 0);
        }
        else {
            drawString_sub(app, (app.selSubMnu != 0) ? "The lure gauge is full!" : "How often should monsters appear here?", KEY_ALL_WORK_IDX, 480 + screen_ofy + KEY_DIR_11, 0);
        }
        sys_key_req(19, 0, 480 + screen_ofy, 960, 160, 1, 2);
    }

    /// <summary>
    /// Upper bound for the cursor, taken from the slot's gauge value at scr_hensu[1436 + slot]: 100
    /// gives 5, KEY_DIR_ANA_ALL gives 4, and anything else gives 3. Together with mayose_lv_min_get
    /// this makes the ranges 0..5, 1..4 and 2..3.
    /// </summary>
    private int mayose_lv_max_get(GameLib app, int mayose_idx)
    {
        int mm_lv_max = 0;

        if(app.scr_hensu[1436 + mayose_idx] == 100)
        {
            mm_lv_max = 5;
        }
        else if(app.scr_hensu[1436 + mayose_idx] == KEY_DIR_ANA_ALL)
        {
            mm_lv_max = 4;
        }
        else
        {
            mm_lv_max = 3;
        }

        return mm_lv_max;
    }

    /// <summary>
    /// Lowest open button, from the same gauge value: 100 gives 0, KEY_DIR_ANA_ALL gives 1, and
    /// anything else gives 2. A fuller gauge therefore opens buttons on both ends.
    /// </summary>
    private int mayose_lv_min_get(GameLib app, int mayose_idx)
    {
        int mm_lv_min = 0;

        if(app.scr_hensu[1436 + mayose_idx] == 100)
        {
            mm_lv_min = 0;
        }
        else if(app.scr_hensu[1436 + mayose_idx] == KEY_DIR_ANA_ALL)
        {
            mm_lv_min = 1;
        }
        else
        {
            mm_lv_min = 2;
        }

        return mm_lv_min;
    }

    /// <summary>
    /// Handles arena input, stepped by selGrp: 0 picks the cup into selEqu, 1 the difficulty into
    /// selMnu, 2 answers a yes/no prompt in selAsk, 3 shows a not-enough-gold notice. Locked cups
    /// and difficulties can take the cursor but cannot be confirmed. Answering yes with enough gold
    /// stores the cup and difficulty, pays the fee and leaves. Backing out of the cup list leaves
    /// with scr_hensu[269] set to 99.
    /// </summary>
    private void tougijyou_ctrl(GameLib app)
    {
        int old_sel;
        int kk_flag = 0;

        // cptDrw bit 0x040000 stays set while the arena is open, and both exits clear it.
        app.cptDrw |= 0x040000;

        if(app.selGrp == 0)
        {
            if(((app.joyCnt & 0x04c1)) == 0 &&
               (app.joyOldOffTrg & 0x7c000) != 0)
            {

                // Touching another cup moves the cursor, or confirms when touch_mode is set.
                // Touching the highlighted cup confirms.
                old_sel = get_sc_key_idx(app.joyOldOffTrg & 0x7c000);
                if(app.selEqu != old_sel)
                {
                    app.selEqu = old_sel;
                    sel_ctrl_init(app, 0, app.selEqu, app.selMax);
                    if(touch_mode == 0)
                    {
                        snd_req_sub(app, KEY_DIR_9, 1);
                    }
                    else
                    {
                        kk_flag = 1;
                    }
                }
                else
                {
                    kk_flag = 1;
                }
            }			

            if((app.joyTrg & _KEY_DIR_SOFT1) != 0)
            {
                snd_req_sub(app, KEY_DIR_10, 1);
                // 99 in scr_hensu[269] means leaving with no cup chosen; entry stores the cup
                // index 0..3 there instead.
                app.scr_hensu[269] = 99;
                app.scr_hensu[437] = 1;
                app.scr_hensu[438] = 0;
                app.cptDrw &= ~0x040000;
                app.not_flip_cnt = 1;
            }	
            else if((app.joyTrg & _KEY_DIR_SELECT) != 0 || kk_flag != 0)
            {
                // Cup 0 is always open. Cup n needs scr_flg[122 + (n - 1) * 3], so cup 2 checks
                // scr_flg[125]. On a locked cup, confirm does nothing and plays no sound.
                if(app.selEqu == 0 || app.scr_flg[122 + ((app.selEqu - 1) * 3)] != 0)
                {
                    snd_req_sub(app, KEY_DIR_10, 1);
                    app.selGrp++;
                    app.selMnu = 0;
                    sel_ctrl_init(app, 1, app.selMnu, 3);
                }
            }
            else
            {
                old_sel = app.selEqu;
                app.selEqu = sel_ctrl(app);
            }
        }
        else if(app.selGrp == 1)
        {
            if(((app.joyCnt & 0x04c1)) == 0 &&
               (app.joyOldOffTrg & 0x1c000) != 0)
            {
                // Difficulty touch keys use mask 0x1c000. Touching a different difficulty only
                // moves the cursor, whatever touch_mode is.
                old_sel = get_sc_key_idx(app.joyOldOffTrg & 0x1c000);
                if(app.selMnu != old_sel)
                {                    
                    app.selMnu = old_sel;
                    sel_ctrl_init(app, 1, app.selMnu, app.selMax);
                    snd_req_sub(app, KEY_DIR_9, 1);
                }
                else
                {
                    kk_flag = 1;
                }
            }

            if((app.joyTrg & _KEY_DIR_SOFT1) != 0)
            {
                snd_req_sub(app, KEY_DIR_10, 1);
                app.selGrp--;								
                // Returning to the cup list rebuilds its cursor with 4 entries when scr_flg[128]
                // is set and 3 otherwise, the same count tougijyou_draw shows.
                int max = 4;
                if(app.scr_flg[128] == 0) max = 3;
                                
                sel_ctrl_init(app, 0, app.selEqu, max);
            }
            else if((app.joyTrg & _KEY_DIR_SELECT) != 0 || kk_flag != 0)
            {
                // Easy is always open. Normal and Hard need scr_flg[KEY_ALL_WORK_IDX + cup * 3 +
                // difficulty - 1], since (selEqu << 1) + selEqu is cup * 3. Example: cup 1 Hard
                // checks KEY_ALL_WORK_IDX + 4.
                if(app.selMnu == 0 || app.scr_flg[KEY_ALL_WORK_IDX + (app.selEqu  << 1) + app.selEqu + app.selMnu - 1] != 0)
                {
                    snd_req_sub(app, KEY_DIR_10, 1);
                    app.selGrp++;
                    app.selAsk = 0;
                    sel_ctrl_init(app, 1, app.selAsk, 2);
                }
            }
            else
            {
                old_sel = app.selMnu;
                app.selMnu = sel_ctrl(app);
            }
        }
        else if(app.selGrp == 3)
        {
            // The notice closes on select or on touch key _KEY_DIR_0. It returns to the difficulty
            // list and restores sftKeyChg to 3, which the prompt had set to 0.
            if((app.joyTrg & _KEY_DIR_SELECT) != 0 || (app.joyOldOffTrg & _KEY_DIR_0) != 0)
            {
                snd_req_sub(app, KEY_DIR_10, 1);
                app.sftKeyChg = 3;
                app.selGrp = 1;
                sel_ctrl_init(app, 1, app.selMnu, 3);
            }
        }
        else
        {
            if(((app.joyCnt & 0x04c1)) == 0 &&
               (app.joyOldOffTrg & 0xc000) != 0)
            {
                old_sel =  get_sc_key_idx(app.joyOldOffTrg & 0xc000);
                if(app.selAsk != old_sel)
                {
                    app.selAsk = old_sel;
                    sel_ctrl_init(app, 1, app.selAsk, 2);
                    if(touch_mode == 0)
                    {
                        snd_req_sub(app, KEY_DIR_9, 1);
                    }
                    else
                    {
                        kk_flag = 1;
                    }
                }
                else
                {
                    kk_flag = 1;
                }
            }

            // Back, select and touch all lead here, and both sound branches play the same sound.
            if((app.joyTrg & _KEY_DIR_SOFT1) != 0 ||
               (app.joyTrg & _KEY_DIR_SELECT) != 0 || kk_flag != 0)
            {
                if((app.joyTrg & _KEY_DIR_SOFT1) != 0)
                {
                    snd_req_sub(app, KEY_DIR_10, 1);
                }
                else
                {
                    snd_req_sub(app, KEY_DIR_10, 1);
                }
                // Back, or answer 0, returns to the difficulty list with the same difficulty under
                // the cursor.
                if((app.joyTrg & _KEY_DIR_SOFT1) != 0 || app.selAsk == 0)
                {
                    app.selGrp--;								
                    sel_ctrl_init(app, 1, app.selMnu, 3);
                }
                else if(sint_get(app, app.scr_hensu, 469) >= tougijyou_info_tbl[(app.selEqu * 3) + app.selMnu,1]){

                    // Reached only when the gold read by sint_get at scr_hensu 469 covers the fee
                    // in column 1 of row cup * 3 + difficulty. Example: Gold Hard is row 8, with a
                    // fee of 1500.
                    app.scr_hensu[269] = (short)(app.selEqu);
                    app.scr_hensu[270] = (short)(app.selMnu);
                    app.scr_hensu[437] = 1;
                    app.scr_hensu[438] = 0;

                    app.scr_flg[142] = 2;

                    app.scr_hensu[9] = 0;

                    // scr_flg[200] records, as 1 or 0, whether the party's average level is within
                    // the row's level plus the margin used by chk_tougijyou_souki.
                    app.scr_flg[200] = chk_tougijyou_souki(app, tougijyou_info_tbl[(app.selEqu * 3) + app.selMnu, 0],app.selEqu) == true ? (sbyte)1 : (sbyte)0;

                    // The fee is paid by passing its negative to hen_gold_add, and only after the
                    // gold check has passed.
                    hen_gold_add(app, tougijyou_info_tbl[(app.selEqu * 3) + app.selMnu ,1] * -1);

                    app.cptDrw &= ~0x040000;
                    app.not_flip_cnt = 1;
                }
                else
                {
                    // Short of gold: sftKeyChg 0 holds input and layer 3 shows the notice.
                    app.sftKeyChg = 0;
                    app.selGrp = 3;
                }
            }
            else
            {
                app.selAsk = sel_ctrl(app);
            }
        }
    }
    
    /// <summary>
    /// Averages level + 1 (scr_hensu[899 + i] + 1) over party slots 0..5 whose scr_hensu[430 + i]
    /// is not negative, using integer division. Returns true when that average is at most level
    /// plus a margin: 10 for cup 0, 5 for the others. Example: members storing 20 and 30 average
    /// (21 + 31) / 2 = 26, which exceeds 11 + 10 for Bronze Easy, so the result is false.
    /// </summary>
    private bool chk_tougijyou_souki(GameLib app, int level , int cup)
    {
        int i;
        int use_party = 0;
        int lv = 0;
        int d_mod = 5;

        if (cup == 0) d_mod = 10; 
        for(i = 0; i < 6; i++) {

            if(app.scr_hensu[430 + i] >= 0 ) {
                lv += app.scr_hensu[899 + i] + 1;
                use_party++;
            }
        }

        lv = lv / use_party;

        
        if (lv <= level + d_mod)
            return true;

        return false;
    }

    /// <summary>
    /// Draws the arena screens from the fields tougijyou_ctrl sets. selGrp 0 draws the cup list
    /// over a dimmed background with a message. Any other value draws the selected cup's page with
    /// rounds, prize, rule and difficulty boxes; values 2 and 3 add the prompt or the notice on
    /// top.
    /// </summary>
    private void tougijyou_draw(GameLib app)
    {	
        int sy;
        int i;
        int j;
        int mod_color;
        int ofx;
        int mod_id;
        int sel_dif;
        int area_id;
        int ptn_no;
        int v_col = 10;

        string[] round_text = new string[4] { "１回戦", "２回戦", "最終戦", "" };
        string[] e_round_text = new string[4] { "Round 1", "Round 2", "Round 3", "" };
        int[] round_col = new int[3] { 0xFFA500, 0xFF8800, 0xFF4400 };
        string[] cup_text = new string[] { "―\u3000ＢＲＯＮＺＥ\u3000ＣＵＰ\u3000―", "―\u3000ＳＩＬＶＥＲ\u3000ＣＵＰ\u3000―","―\u3000ＧＯＬＤ\u3000ＣＵＰ\u3000―", "―\u3000ＲＯＭＡＮＣＥ\u3000ＣＵＰ\u3000―" };
        string[] e_cup_text = new string[] { "―\u3000Bronze Cup\u3000―", "―\u3000Silver Cup\u3000―", "―\u3000Gold Cup\u3000―", "―\u3000Romance Cup\u3000―" };
        int[] cup_t_ptn = new int[] { 83, 84, 85, 86 };

        __setColor(app, 0xffffff);

        if(app.selGrp == 0)
        {
            back_mesh_draw(app);

            msg_window_draw(app, 0 , 480 + screen_ofy , 0);
            setFont(0, KEY_DIR_16);

            if (japan) {
                drawString_sub(app, "挑戦したいランクを選ぶッス！", KEY_ALL_WORK_IDX , 480 + screen_ofy + KEY_DIR_11, 0);
            }
            else {
                drawString_sub(app, "Which are you up for today?", KEY_ALL_WORK_IDX, 480 + screen_ofy + KEY_DIR_11, 0);
            }
            setFont(0, KEY_DIR_16);
        }
        else
        {
            draw_menu_back(app);
        }

        if(app.selGrp == 0)
        {
            int max = 4;
            if(app.scr_flg[128] == 0) max = 3;
            // Cup rows are 80 px apart and centred on y 266, so 4 cups start at y 106 and 3 at y
            // 146.
            int y = 266 - (80 * max / 2);
            //枠
            window_draw(app, 0, 84, 960, 364, KEY_DIR_18, 0, 100, 100);
            for(i = 0; i < max; i++)
            {
                mod_color = 4;
                ofx = 100;
                mod_id = 14 + i;
                if(i == app.selEqu){
                    mod_color |= 0x4000;
                }
                // A locked cup, tested with the same flags as tougijyou_ctrl, is drawn with ofx
                // halved to 50, grey text and mod_id 0.
                if( i != 0 && app.scr_flg[122 + ((i - 1) * 3)] == 0)
                {
                    ofx = ofx / 2;
                    __setColor(app, 0x949494);
                    mod_id = 0;
                }
                
                // draw_win_cur_area returns an offset that shifts the cup emblems drawn at both
                // ends of the row.
                area_id = draw_win_cur_area(app, 140, y + (i * 80), 684, 68, mod_color, 3, ofx, mod_id);

                if (japan) { 
                    drawString_sub(app, cup_text[i], 480, y + (i * 80) + KEY_DIR_2, 1);
                }
                else
                {
                    drawString_sub(app, e_cup_text[i], 480, y + (i * 80) + KEY_DIR_2, 1);
                }

                draw_ptn(app, cup_t_ptn[i], 140 + area_id + KEY_DIR_14, y + (i * 80) + area_id + KEY_DIR_SC_UP);
                draw_ptn(app, cup_t_ptn[i], 724 + area_id + KEY_DIR_14, y + (i * 80) + area_id + KEY_DIR_SC_UP);
            }

        }
        else
        {
            //枠
            window_draw(app, 0, 0, 960, 640, 1, 0, 100, 100);

            // The prize multiplier is the held count of item 254 plus one, capped at 4. Owning 2
            // gives 3, so Silver Normal (base 90) shows 270.
            int w_syouhin_coin_num = get_have_item_num(app, 254 , 1) + 1;
            if (w_syouhin_coin_num > 4) w_syouhin_coin_num = 4;


            int my_syouhin = tougijyou_syouhin_coin_num[(app.selEqu * 3) + app.selMnu] * w_syouhin_coin_num;


            window_draw(app, 136, KEY_DIR_SC_UP, 688, KEY_DIR_ANA_ALL3, KEY_DIR_18, 0, 100, 100 );
            draw_ptn(app, cup_t_ptn[app.selEqu], 164, 14);
            draw_ptn(app, cup_t_ptn[app.selEqu], 732, 14);
            if (japan) { 
                drawString_sub(app, cup_text[app.selEqu], 480, KEY_DIR_10, 1);
            }
            else {
                drawString_sub(app, e_cup_text[app.selEqu], 480, KEY_DIR_10, 1);
            }
            
            //枠
            window_draw(app, KEY_DIR_30, 72, 872, 312, 1, 0, 100, 100 );
            setFont(0, KEY_DIR_16);
            for(i = 0; i < 3; i++)
            {
                window_draw(app, 136 ,  92 + (i * 60), 688, KEY_DIR_ANA_ALL3, 1, 0, 100, 100 );
                
                if (japan) {
                    drawString_sub(app, round_text[i], 172, 92 + (i * 60) + 10, 0);
                }
                else
                {
                    drawString_sub(app, e_round_text[i], 172, 92 + (i * 60) + 10, 0);
                }
                                
                // Index cup * 9 + difficulty * 3 + round. Example: cup 1 Hard round 0 reads entry
                // 9 + 6 + 0 = 15.
                string chara_name = tougijyou_emy_grp_name[(app.selEqu * 9) + (app.selMnu * 3) + i];
                string e_chara_name = e_tougijyou_emy_grp_name[(app.selEqu * 9) + (app.selMnu * 3) + i];
                if (japan) {
                    drawString_sub(app, chara_name, 306, 92 + (i * 60) + 10, 0);
                }else
                {
                    drawString_sub(app, e_chara_name, 306, 92 + (i * 60) + 10, 0);
                }
                if (japan) {
                    drawString_sub(app, "チーム戦", 684, 92 + (i * 60) + 10, 0);
                }else
                {
                    drawString_sub(app, "Team Battle", 664, 92 + (i * 60) + 10, 0);
                }
            }

            //枠
            window_draw(app, 136, 276, 688, 96, KEY_DIR_18, 0, 100, 100 );

            __setColor(app, 0xFFFF00);
            
            if (japan) { 
                drawString_sub(app, "獲得コイン", 154, 288, 0);
            }
            else {
                drawString_sub(app, "Coins: ", 154, 288, 0);
            }
            __setColor(app, 0xffffff);

            draw_ptn_sub(app, 191, 346, 288, 100, 100, 0);
            if (japan) {
                drawString_sub(app, my_syouhin + "枚", 382, 288, 0);
            }
            else {
                drawString_sub(app, my_syouhin.ToString(), 382, 288, 0);
            }


            __setColor(app, 0xFFFF00);
            if (japan) {
                drawString_sub(app, "特殊ルール" + "　", 154, 328, 0);
                __setColor(app, 0xffffff);
                 drawString_sub(app, tougijyou_jyouken_list[(app.selEqu * 3) + app.selMnu], 346, 328, 0);
            }else
            {
                drawString_sub(app, "Rules: " , 154, 328, 0);
                __setColor(app, 0xffffff);
                drawString_sub(app, e_tougijyou_jyouken_list[(app.selEqu * 3) + app.selMnu], 346, 328, 0);
            }
            menu_time_gold_draw(app, 0 , 388 , -1 );

            //枠
            window_draw(app, 136, 452, 688, KEY_DIR_ANA_ALL3, KEY_DIR_18, 0, 100, 100 );
            __setColor(app, 0xffffff);
            if (japan) { 
                drawString_sub(app, "チャレンジする難易度を選択してください", 480, 464, 1);
            }else
            {
                drawString_sub(app, "Select a difficulty.", 480, 464, 1);
            }
            string[] dif_text = {"ＥＡＳＹ", "ＮＯＲＭＡＬ", "ＨＡＲＤ"};
            string[] e_dif_text = { "Easy" , "Normal" , "Hard" };
            setFont(0, KEY_DIR_6);

            for(i = 0; i < 3; i++)
            {
                int col = 0xFFFFFF;
                __setColor(app, 0xffffff);
                mod_color = 4;
                sel_dif = 1;
                ofx = 100;
                mod_id = 14 + i;
                v_col = 1;

                // A difficulty box is highlighted only while selGrp is 1, so it is not highlighted
                // under the prompt or the notice.
                if(i == app.selMnu && app.selGrp == 1)
                {
                    mod_color |= 0x4000;
                    __setColor(app, 0xffff00);
                    sel_dif = 3;
                }
                // Uses the same unlock flag as tougijyou_ctrl. col turns grey with the text, so
                // the underline below greys with it.
                if(i != 0 && app.scr_flg[KEY_ALL_WORK_IDX + (app.selEqu * 3) + i - 1] == 0)
                {
                    ofx = KEY_DIR_ANA_ALL;
                    __setColor(app, 0x888888);
                    col = 0x888888;
                }
                draw_win_cur_area(app, 100 + (i * 260), 516, 236, 112, mod_color, sel_dif, ofx, mod_id);
                setFont(0, KEY_DIR_16 );
                if (japan) {
                    drawString_sub(app, dif_text[i], 218 + (i * 260), 526, 1);
                }
                else {
                    drawString_sub(app, e_dif_text[i], 218 + (i * 260), 526, 1);
                }
                setFont(0, KEY_DIR_10);
                if (japan) {
                    string tx_buf = "ＬＶ" + get_str_large_num(app, tougijyou_info_tbl[(app.selEqu * 3) + i, 0], 1) + "～相当";
                    drawString_sub(app, tx_buf, 218 + (i * 260), 566, v_col);
                }
                else {
                    string e_tx_buf = "Level " + get_str_large_num(app, tougijyou_info_tbl[(app.selEqu * 3) + i, 0], 1) + "+";
                    drawString_sub(app, e_tx_buf, 218 + (i * 260), 566, v_col);
                }
                if (japan) {
                    string tx_buf = "参加費：" + tougijyou_info_tbl[(app.selEqu * 3) + i, 1] + "Ｇ";
                    drawString_sub(app, tx_buf, 218 + (i * 260), 594, v_col);
                }else
                {
                    string e_tx_buf = "Fee: " + tougijyou_info_tbl[(app.selEqu * 3) + i, 1] + " gold";
                    drawString_sub(app, e_tx_buf, 218 + (i * 260), 594, v_col);
                }
               

                // Four one-pixel lines at y 556 to 559 form the bar between the level and fee
                // text, drawn in col.
                for(j = 0; j < 4; j++)
                {
                    drawLinePoly(126 + ( i * 260), 556+j, 310 + (i * 260), 556+j, 0, col, 0);
                }
            }
            setFont(0, KEY_DIR_16);
            // The prompt overlay marks selAsk as the chosen answer, using the ask_str labels.
            if(app.selGrp == 2)
            {
                back_mesh_draw(app);
                __setColor(app, 0xffffff);
                for(i = 0; i < 2; i++)
                {
                    sy = 8+sel_btn_pos_tbl[1, 0] + i * sel_btn_pos_tbl[1, 2];

                    ptn_no = 205;
                    __setColor(app, 0xffffff);
                    ofx = 1;
                    sel_dif = 1;
                    if(i == app.selAsk && app.sys_save[KEY_DIR_17] != 0)
                    {
                        sel_dif |= 0x4000;
                        __setColor(app, 0xffff00);
                    }
                    __setColor(app, 0xff0000);

                    if (japan) {
                        string[] tx_buf = new string[] { "", "挑戦しますか？" };
                        sel_window_draw(app, 5, 220, tx_buf, ask_str, 2, app.selAsk, 14, 0);
                    }
                    else {
                        string[] tx_buf = new string[] { "", "Challenge this difficulty?" };
                        sel_window_draw(app, 5, 220, tx_buf, e_ask_str, 2, app.selAsk, 14, 0);
                    }

                }
            }else if(app.selGrp == 3){

                back_mesh_draw(app);
                window_draw(app, 0, 205, 960, 216, 1, 0, 100, 100);

                __setColor(app, 0xffffff);
                if (japan) { 
                    drawString_sub(app, "ＧＯＬＤが足りません！", 480, 307, 9);
                    // The arrow bobs through offsets 0..4 px, moving one pixel every 4 counts of
                    // sysTim.
                    draw_ptn(app, 177, 860, 355 + ((app.sysTim / 4) % 5) );

                }
                else {
                    drawString_sub(app, "Not enough gold!", 480, 307, 9);
                    draw_ptn(app, 177, 860, 355 + ((app.sysTim / 4) % 5));
                }
                // Registers the whole screen as touch key 14 while the notice shows.
                sys_key_req(14,-screen_ofx,-screen_ofy,screen_width,screen_height,1,2);

            }
        }
    }

    /// <summary>
    /// Empties all 150 history entries, sets every name flag to -1 and resets the write position
    /// and the remembered name.
    /// </summary>
    private void msg_rireki_init(GameLib app)
    {
        int i;

        for(i = 0; i < 150; i++)
        {
            app.scr_keep_msg[i] = "";
            app.scr_keep_name_idx[i] = -1;
        }
        app.keep_scr_name = "";
        app.scr_keep_msg_idx = 0;
        app.keep_scr_name_idx = -1;
    }

    private void msg_rireki_set(GameLib app)
    {
        int i,j;

        for(i = 0; i < 4; i++)
        {
            if(app.save_now_scr_msg[i] != "" && app.save_now_scr_msg[i] != " ")
            {
                // When full, entries 1..149 shift down one place, dropping the oldest. The index
                // falls to 149, so the new line is written in the last place.
                if(app.scr_keep_msg_idx == 150){
                    for(j = 1; j < 150; j++){
                        app.scr_keep_msg[j-1] = app.scr_keep_msg[j];
                        app.scr_keep_name_idx[j-1] = app.scr_keep_name_idx[j];
                    }
                    app.scr_keep_msg_idx--;
                }

                app.scr_keep_msg[app.scr_keep_msg_idx] = app.save_now_scr_msg[i];
                app.scr_keep_name_idx[app.scr_keep_msg_idx] = -1;
                if(i == 0){
                    app.scr_keep_name_idx[app.scr_keep_msg_idx] = 1;
                    app.keep_scr_name = app.save_now_scr_msg[i];
                    app.keep_scr_name_idx = app.name_win_cod;
                }

                app.save_now_scr_msg[i] = "";
                app.scr_keep_msg_idx++;
            }

            app.now_scr_msg[i] = "";
            app.key_zero_cnt_time = 0;
        }
    }

    /// <summary>
    /// Opens the history view: itemIdxSta = (entry count - KEY_DIR_3) * KEY_DIR_18, clamped to 0
    /// when there are fewer entries. It also sets the item cursor to 0, holds input with sftKeyChg
    /// 0 and sets rireki_disp_flg.
    /// </summary>
    private void rireki_init(GameLib app)
    {
        app.itemIdx = 0;
        app.itemIdxSta = (app.scr_keep_msg_idx - KEY_DIR_3) * KEY_DIR_18;
        if(app.itemIdxSta < 0) app.itemIdxSta = 0;
        app.sftKeyChg2 = 0;
        app.sftKeyChg = 0;
        app.rireki_disp_flg = 1;

        app.genCnt = 0;
        app.eru_anime_time = 0;
    }
    
}

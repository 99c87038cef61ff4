/*
 * Runs the skill-list menu and the party-order menu, reading each frame's touch and key state from
 * the GameLib instance and updating its selection fields. menu_skill_ctrl branches on app.selSys.
 * A value of 0 moves among groups with sel_ctrl, 2 (or a character tap) moves between characters,
 * and any other value drives the skill cursor and its confirm. The gattai_list_flg mode replaces
 * all of that with paging and cursor movement only. After any scroll, paging and flick handling
 * recompute itemIdx from itemIdxSta and clamp it to the list. menu_narabi_init resets the
 * order-menu state before menu_narabi_ctrl runs. menu_narabi_ctrl swaps two entries of the party
 * table at scr_hensu 1211 on a second confirm, or opens a dialog built from the two-line
 * description tables.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public partial class gameSystem
{
    /// <summary>
    /// This table maps a hard-key index (a hard_key_tbl value) to the bit that a tap on touch slot
    /// 14 + index sets in joyTrg, so a hardware confirm takes the same path as a tap on that
    /// button: index 4 gives bit 18 (_KEY_DIR_4).
    /// </summary>
    private static long[] sc_key_tbl = new long[26] {
                              1L << 14, 1L << 15, 1L << 16, 1L << 17, 1L << 18, 1L << 19, 1L << 20, 1L << 21,
                              1L << 22, 1L << 23, 1L << 24, 1L << 25, 1L << 26, 1L << 27, 1L << 28, 1L << 29,
                              1L << 30, 1L << 31, 1L << 32, 1L << 33, 1L << 34, 1L << 35, 1L << 36, 1L << 37,
                              1L << 38, 1L << 39,
                          };

    /// <summary>
    /// Handles one frame of the skill menu, and only while dialogFlg is 0. Taps are read only when
    /// no joyCnt bit in 1225 is held and menu_pos_add_x is 0. A group tap sets page_flg, so the
    /// key-driven block below skips this frame. b_flg 1 marks a second tap on the highlighted skill
    /// and works as a confirm. b_flg 2 marks a tap on another character and forces the character
    /// branch.
    /// </summary>
    private void menu_skill_ctrl(GameLib app)                       //メニュー：所持魔法制御
    {
        int i, j, team_kazu;                                    //
        int chr_sw = 0;                                         //
        int b_flg = 0, page_flg = 0;                            //

        // team_kazu is the party-table entry (scr_hensu from 1211) for the shown slot. Every list
        // builder here receives it, and it is re-read when show_chr changes so the list always
        // follows the visible character.
        team_kazu = app.scr_hensu[1211 + app.show_chr];         //

        if (app.dialogFlg == 0)                                 //メッセージ待ち以外の処理
        {                                                       //
            // The frame-start show_chr, compared at the end of character handling to decide
            // whether the whole menu must be rebuilt.
            int sta_bak = app.show_chr;                         //

            if ((app.joyCnt & 1225) == 0 && app.menu_pos_add_x == 0)
            {
                if ((app.joyTrg & 2080768) != 0)                //属性タップ
                {
                    // The value get_sc_key_idx returns for the masked group tap is used directly
                    // as the group index.
                    i = get_sc_key_idx(app.joyTrg & 2080768);   //タップした座標
                    // Tapping the group that is already selected skips the rebuild and only moves
                    // focus into a non-empty list.
                    if (app.selGrp != i)                        //
                    {
                        snd_req_sub(app, KEY_DIR_9, 1);         //
                        app.selGrp = i;                         //
                        // Resetting itemIdx and itemIdxSta puts the cursor on the first entry of
                        // the first page of the list about to be built.
                        app.itemIdx = 0;                        //
                        app.itemIdxSta = 0;                     //

                        // Outside battle, groups below use_zoku_max filter by the bit 1 <<
                        // use_zoku_tbl[selGrp]. The next group (selGrp == use_zoku_max) is built
                        // with mask 0 and mode 14. Any higher group keeps the list that is already
                        // there. Example: use_zoku_max 3 and use_zoku_tbl {2,0,5} give mask 4 for
                        // group 0, and mode 14 for group 3.
                        if (!app.battle_flg)                    //バトル中以外は
                        {
                            if (app.selGrp < app.use_zoku_max)  //属性
                                use_skill_list_set(app, 1 << app.use_zoku_tbl[app.selGrp], team_kazu, 0);
                            else if (app.selGrp < app.use_zoku_max + 1)//全体魔法
                                use_skill_list_set(app, 0, team_kazu, 14);

                            // With selMnu 99 and scr_hensu[1] at 90 or more, the group count
                            // passed to sel_ctrl_init grows by one, so one extra group past
                            // use_zoku_max becomes reachable.
                            if (app.selMnu == 99)
                            {
                                j = 0;
                                if (app.scr_hensu[1] >= 90) j++;
                                sel_ctrl_init(app, 1, app.selGrp, app.use_zoku_max + j); //1キー押したと仮定して位置を初期化
                            }
                            else
                                sel_ctrl_init(app, 1, app.selGrp, app.use_zoku_max); //1キー押したと仮定して位置を初期化

                            // Focus enters the skill list only when the new list has entries.
                            // Otherwise it stays on the group column, so an empty list can never
                            // hold the cursor.
                            app.selSys = 0;
                            if (app.have_item_list_max > 0) app.selSys = 1; //それっぽい魔法
                        }
                        else
                        {
                            // During a combo (bcombo_ply_flg2), the list is rebuilt only when
                            // koudou_nyuuryoku_idx matches nakama_kazu_get for the character at
                            // the head of btl_act_que_tbl. Otherwise the old list stays on screen.
                            if (!app.bcombo_ply_flg2 || app.koudou_nyuuryoku_idx == nakama_kazu_get(app, app.scr_hensu[1211 + app.btl_act_que_tbl[0]]))    //コンボ中は入力キャラのみ
                            {
                                // In battle, the element groups and the group after them share one
                                // list built with mode 5, instead of one list per element.
                                if (app.selGrp < app.use_zoku_max + 1)//属性・全体魔法
                                {
                                    use_skill_list_set(app, 0, team_kazu, 5);
                                    app.item_show_mode = 3; //通常
                                }
                                else
                                {
                                    // With scr_hensu[1] at 90 or more, a group past the ally
                                    // groups, or any group during a combo, gets a one-entry list
                                    // holding KEY_DIR_4 + team_kazu, shown with item_show_mode 6.
                                    if (app.scr_hensu[1] >= 90 &&
                                        (app.selGrp >= app.use_zoku_max + nakama_kazu_get(app, team_kazu) + 1 || app.bcombo_ply_flg2))
                                    {
                                        app.have_item_list_max = 0;
                                        // have_item_list_max ends at 1 here, which the mode-6
                                        // cursor code later relies on when it places the cursor on
                                        // the last entry.
                                        app.have_item_list[app.have_item_list_max++] = (short)(KEY_DIR_4 + team_kazu);
                                        app.item_show_mode = 6; //合体技
                                    }
                                    else if (app.selGrp < app.use_zoku_max + nakama_kazu_get(app, team_kazu) + 1)   //味方
                                    {
                                        use_skill_list_set(app, app.selGrp - 1, team_kazu, 14);
                                        app.item_show_mode = 3; //通常
                                    }
                                }
                            }
                            // j counts the group right after the elements, plus the extra group
                            // once scr_hensu[1] reaches 90. Example: use_zoku_max 4,
                            // nakama_kazu_get 2 and scr_hensu[1] 95 give 4 + 2 + 2 = 8 groups.
                            j = 1;
                            if (app.scr_hensu[1] >= 90) j++;

                            if (!app.bcombo_ply_flg2)
                            {
                                sel_ctrl_init(app, 1, app.selGrp, app.use_zoku_max + nakama_kazu_get(app, team_kazu) + j); //1キー押したと仮定して位置を初期化
                            }
                            else
                            {
                                // During a combo only the inputting character gets a reset cursor,
                                // and its count leaves out the ally groups.
                                if (app.koudou_nyuuryoku_idx == nakama_kazu_get(app, app.scr_hensu[1211 + app.btl_act_que_tbl[0]]))    //コンボ中は入力キャラのみ
                                    sel_ctrl_init(app, 1, app.selGrp, app.use_zoku_max + j); //1キー押したと仮定して位置を初期化
                            }
                        }
                    }
                    else
                    {
                        if (app.selSys == 0 && app.have_item_list_max > 0)
                            app.selSys = 1;
                    }

                    // Blocks the normal cursor block for this frame, so sel_ctrl cannot overwrite
                    // the group the tap just chose.
                    page_flg = 1;
                }
                else if ((app.joyOldOffTrg & 534773760) != 0) //スキルタップ
                {
                    // Skill taps are taken from joyOldOffTrg rather than joyTrg. A returned value
                    // of 7 maps to the first entry on the current page. Example: a returned 9 with
                    // itemIdxSta 6 selects item 8.
                    i = get_sc_key_idx(app.joyOldOffTrg & 534773760) - 7 + app.itemIdxSta;
                    // A first tap only moves the cursor, with a sound. A tap on the entry already
                    // under the cursor sets b_flg 1, which the confirm check below treats like a
                    // select press.
                    if (app.itemIdx != i)
                    {
                        snd_req_sub(app, KEY_DIR_9, 1);         //
                        app.itemIdx = i;
                    }
                    else
                        b_flg = 1;
                    app.selSys = 1;
                }
                else if (!app.battle_flg && (app.joyTrg & 33822867456) != 0)//キャラタップ
                {
                    // Character taps count only outside battle. Subtracting KEY_DIR_1 turns the
                    // returned value into a show_chr slot.
                    i = get_sc_key_idx(app.joyTrg & 33822867456) - KEY_DIR_1;//タップした座標
                    if (app.show_chr != i)                      //
                    {
                        snd_req_sub(app, KEY_DIR_9, 1);         //
                        app.show_chr = (sbyte)i;
                        // b_flg 2 sends this frame into the character branch even though selSys is
                        // now 1, so the menu rebuild for the new character happens at once.
                        b_flg = 2;
                        app.selSys = 1;
                    }
                }
            }

            // Runs only when no group tap happened this frame and the combination list is not
            // open.
            if (page_flg == 0 && !app.gattai_list_flg)//通常
            {
                if (app.selSys == 0 && app.menu_pos_add_x == 0)
                {
                    // sel_ctrl returns the group under the cursor after this frame's keys. A
                    // change rebuilds the list like the tap path does, but it neither
                    // re-initialises the sel_ctrl cursor nor changes selSys.
                    i = sel_ctrl(app);
                    if (i != app.selGrp)
                    {
                        app.selGrp = i;
                        app.itemIdx = 0;	//次使われない…
                        app.itemIdxSta = 0;
                        if (!app.battle_flg)  //バトル中以外は
                        {
                            if (app.selGrp < app.use_zoku_max)//属性
                                use_skill_list_set(app, 1 << app.use_zoku_tbl[app.selGrp], team_kazu, 0);
                            else if (app.selGrp < app.use_zoku_max + 1)//全体魔法
                                use_skill_list_set(app, 0, team_kazu, 14);
                        }
                        else
                        {
                            //↓味方魔法
                            if (!app.bcombo_ply_flg2 || app.koudou_nyuuryoku_idx == nakama_kazu_get(app, app.scr_hensu[1211 + app.btl_act_que_tbl[0]]))    //コンボ中は入力キャラのみ
                            {
                                if (app.selGrp < app.use_zoku_max + 1)//属性・全体魔法
                                {
                                    use_skill_list_set(app, 0, team_kazu, 5);
                                    app.item_show_mode = 3;
                                }
                                else
                                {
                                    if (app.scr_hensu[1] >= 90 &&
                                        (app.selGrp >= app.use_zoku_max + nakama_kazu_get(app, team_kazu) + 1 || app.bcombo_ply_flg2))
                                    {
                                        app.have_item_list_max = 0;
                                        app.have_item_list[app.have_item_list_max++] = (short)(KEY_DIR_4 + team_kazu);
                                        app.item_show_mode = 6; //合体技
                                    }
                                    else if (app.selGrp < app.use_zoku_max + nakama_kazu_get(app, team_kazu) + 1)   //味方
                                    {
                                        use_skill_list_set(app, app.selGrp - 1, team_kazu, 14);
                                        app.item_show_mode = 3;
                                    }
                                }
                            }
                            //↑味方魔法
                        }
                    }
                    else
                    {
                        // When the group stays the same, bits 1 and 8 of joyTrg leave the group
                        // column. Outside battle, bit 1 goes to the character row (selSys 2) and
                        // bit 8 enters the list at the first entry of the page.
                        if (app.have_item_list_max > 0)            //スキルへ移動
                        {
                            if (!app.battle_flg)          //バトル中以外は
                            {
                                if ((app.joyTrg & 1) != 0)
                                {
                                    snd_req_sub(app, KEY_DIR_9, 1);      //
                                    app.selSys = 2;
                                }
                                else if ((app.joyTrg & 8) != 0)
                                {
                                    snd_req_sub(app, KEY_DIR_9, 1);      //
                                    app.selSys = 1;
                                    app.itemIdx = app.itemIdxSta;
                                }
                            }
                            else      //バトル中は
                            {
                                if (app.have_item_list_max > 0)            //スキルへ移動
                                {
                                    // In battle, bit 1 enters the list near the bottom of the page
                                    // and bit 8 at its top. Neither key reaches the character row
                                    // here.
                                    if ((app.joyTrg & 1) != 0)
                                    {
                                        snd_req_sub(app, KEY_DIR_9, 1);      //
                                        app.selSys = 1;

                                        if (app.item_show_mode == 6)    //合体技
                                        {
                                            // The combination list is built with one entry, so the
                                            // cursor lands on that entry.
                                            app.itemIdx = app.have_item_list_max - 1;
                                        }
                                        else
                                        {
                                            // Starts four entries past the page start and steps
                                            // back by two until inside the list, which keeps the
                                            // index parity of itemIdxSta. Example: itemIdxSta 6
                                            // with 7 entries gives 10, then 8, then 6.
                                            app.itemIdx = app.itemIdxSta + 6 - 2;
                                            while (app.itemIdx >= app.have_item_list_max)
                                                app.itemIdx -= 2;
                                        }
                                    }
                                    else if ((app.joyTrg & 8) != 0)
                                    {
                                        snd_req_sub(app, KEY_DIR_9, 1);      //
                                        app.selSys = 1;
                                        app.itemIdx = app.itemIdxSta;
                                    }
                                }
                            }
                        }
                        else            //キャラへ移動
                        {
                            // With an empty list, outside battle either bit 1 or bit 8 goes to the
                            // character row. In battle an empty list keeps focus on the groups.
                            if (!app.battle_flg)          //バトル中以外は
                            {
                                if ((app.joyTrg & 9) != 0)
                                {
                                    snd_req_sub(app, KEY_DIR_9, 1);      //
                                    app.selSys = 2;
                                }
                            }
                        }
                        //↑カーソル移動
                    }
                }
                else
                {
                    // Reached with the character row active, or right after a character tap.
                    if (app.selSys == 2 || b_flg == 2)//キャラ
                    {
                        // While a horizontal slide is running, this branch is skipped and control
                        // falls through to the list handling below.
                        if (app.menu_pos_add_x == 0)
                        {
                            // show_chr is split into a block of leader_num slots (i = show_chr /
                            // leader_num) and a position inside it. Left and right wrap only
                            // within the block and then add the block offset back.
                            int leader_num = leader_num_get(app);
                            //キャラ左右移動
                            if ((app.joyTrg & 128) != 0)
                            {
                                snd_req_sub(app, KEY_DIR_9, 1);      //
                                // Bit 128 steps left. Example: leader_num 3 and show_chr 3 give
                                // block 1, position 0, which wraps to 2, so show_chr becomes 5.
                                i = app.show_chr / leader_num;
                                app.show_chr -= (sbyte)(i * leader_num);
                                app.show_chr--;
                                if (app.show_chr < 0)
                                    app.show_chr += (sbyte)leader_num;
                                app.show_chr += (sbyte)(i * leader_num);
                            }
                            else if ((app.joyTrg & 64) != 0)
                            {
                                // Bit 64 steps right. Example: leader_num 3 and show_chr 5 give
                                // position 2, which wraps to 0, so show_chr becomes 3.
                                snd_req_sub(app, KEY_DIR_9, 1);      //
                                i = app.show_chr / leader_num;
                                app.show_chr -= (sbyte)(i * leader_num);
                                app.show_chr++;
                                if (app.show_chr >= leader_num)
                                    app.show_chr = 0;
                                app.show_chr += (sbyte)(i * leader_num);
                            }
                            else if ((app.joyTrg & 1) != 0)
                            {
                                snd_req_sub(app, KEY_DIR_9, 1);      //
                                // Bit 1 enters a non-empty list with the same placement as the
                                // battle entry above (page start + 4, back by 2). With an empty
                                // list it returns to the groups.
                                if (app.have_item_list_max > 0)
                                {
                                    app.selSys = 1;
                                    app.itemIdx = app.itemIdxSta + 6 - 2;
                                    while (app.itemIdx >= app.have_item_list_max)
                                        app.itemIdx -= 2;
                                }
                                else
                                    app.selSys = 0;
                            }
                            else if ((app.joyTrg & 8) != 0)
                            {
                                snd_req_sub(app, KEY_DIR_9, 1);      //
                                app.selSys = 0;
                            }

                            // When the character changed by key or by tap, every selection index
                            // resets to zero. The groups are rebuilt by use_zoku_set, and the list
                            // is filtered by the first group's element bit.
                            if (sta_bak != app.show_chr)
                            {
                                team_kazu = app.scr_hensu[1211 + app.show_chr];

                                app.selPos = 0;
                                app.selGrp = 0;
                                app.itemIdx = 0;
                                app.itemIdxSta = 0;
                                app.selSubMnu = 0;      //
                                app.sftKeyChg2 = 0;     //

                                use_zoku_set(app, team_kazu, 2);
                                use_skill_list_set(app, 1 << app.use_zoku_tbl[0], team_kazu, 0);
                                // The flick state, the page window and the group cursor are all
                                // re-initialised so that none of them points past the new
                                // character's lists.
                                menu_flick_init(app);
                                page_window_touch_init(app);
                                sel_ctrl_init(app, 1, app.selGrp, app.use_zoku_max); //1キー押したと仮定して位置を初期化

                                // After a tap, focus goes into the new list when it has entries
                                // and to the groups otherwise. After a key move, selSys stays as
                                // the keys left it.
                                if (b_flg == 2)
                                {
                                    app.selSys = 0;
                                    if (app.have_item_list_max > 0)
                                        app.selSys = 1;
                                }
                            }
                            // Whenever menu_pos_add_x is 0, the character branch ends the frame
                            // here, whether or not show_chr changed, so list paging never runs in
                            // the same frame.
                            return;
                            //キャラ切り替え
                        }
                    }

                    //スクロールバー押下
                    int max2, ret;
                    // max2 is the start index of the last page. Example: 14 entries give 12.
                    // Exactly 12 entries first give 12, and the next line lowers it to 6.
                    max2 = (app.have_item_list_max / 6) * 6;
                    if (max2 == app.have_item_list_max) max2 -= 6;
                    // A result of 0 lets the page window and the cursor run. Results 2 and 3 start
                    // a flick to the first page or to the page starting at max2.
                    ret = menu_flick_chk(app, app.itemIdxSta, max2);
                    if (ret == 0)
                    {
                        //ページウィンドウ
                        ret = page_window_touch_ctrl(app, 480, 184,
                                    KEY_DIR_8, KEY_DIR_22, (app.have_item_list_max + 6 - 1) / 6, app.itemIdxSta / 6);
                        // A positive result is a page number plus one, and the page count passed
                        // in rounds up (13 entries give 3 pages). Choosing another page starts a
                        // flick, and choosing the current page only resets the window.
                        if (ret > 0)
                        {
                            if (ret - 1 != (app.itemIdxSta / 6))
                            {
                                snd_req_sub(app, KEY_DIR_10, 1);      //
                                menu_flick_set(app, ret - 1, app.itemIdxSta, 6, 0);
                            }
                            else
                                page_window_touch_init(app);
                        }
                    }
                    else if (ret == 2)
                    {
                        menu_flick_set(app, 0, app.itemIdxSta, 6, 1);
                    }
                    else if (ret == 3)
                    {
                        menu_flick_set(app, max2 / 6, app.itemIdxSta, 6, 1);
                    }

                    // Confirm and cursor handling run only in frames where the scroll bar did
                    // nothing.
                    if (ret == 0)
                    {
                        //ページ送り内スキルタッチ時
                        if ((((app.joyTrg & _KEY_DIR_SELECT) != 0) || (b_flg != 0)) && app.have_item_list_max > 0)
                        {
                            // A confirm is either a select press or b_flg 1. team_use_mode starts
                            // at 0 on each confirm and becomes 1 only on the team-target path
                            // below.
                            app.team_use_mode = 0;    //チーム使う・装備しての使用
                            if (!app.battle_flg)      //通常
                            {
                                // Outside battle, use requires chr_para_get index 6 above 0 and
                                // the SYS_KEY_BUTTON_MOVE_END bit clear in the character's
                                // scr_hensu entry from 1201. Otherwise the dialog path sets
                                // dialogFlg 2, which stops input handling until the dialog clears.
                                if ((chr_para_get(app, app.scr_hensu[1211 + app.show_chr], 6) > 0)    //生きている
                                    && ((app.scr_hensu[1201 + app.scr_hensu[1211 + app.show_chr]] & SYS_KEY_BUTTON_MOVE_END) == 0)) //１P以外
                                {
                                    // skill_use_chk must return 0. Any other result leaves the
                                    // menu state untouched.
                                    if (skill_use_chk(app, app.scr_hensu[1211 + app.show_chr], app.have_item_list[app.itemIdx],
                                                        app.itemIdx, app.have_item_list3[app.itemIdx], app.scr_hensu[571 + app.scr_hensu[1211 + app.show_chr]], 0) == 0)
                                    {
                                        snd_req_sub(app, KEY_DIR_10, 1);      //
                                        app.joy_wait = 3;
                                        // If column 3 of skill_data_tbl is 10, or column 9 or 10
                                        // is 133, then column 4 decides the next mode. When column
                                        // 4 is 0, item_use_mode 5 opens a leader_num-wide target
                                        // cursor with team_use_mode 1. Every other case uses
                                        // item_use_mode 6 with a two-choice cursor.
                                        if ((skill_data_tbl[app.have_item_list[app.itemIdx]][3] == 10) || (skill_data_tbl[app.have_item_list[app.itemIdx]][9] == 133) || (skill_data_tbl[app.have_item_list[app.itemIdx]][10] == 133))
                                        {
                                            if (skill_data_tbl[app.have_item_list[app.itemIdx]][4] == 0)
                                            {
                                                app.item_use_mode = 5;
                                                app.selUse = 0;
                                                sel_ctrl_sub_init(app, 1, app.selUse, leader_num_get(app),
                                                                        1, 1);
                                                app.team_use_mode = 1;
                                            }
                                            else
                                            {
                                                app.item_use_mode = 6;
                                                app.selUse = 0;
                                                sel_ctrl_init(app, 1, app.selUse, 2);
                                            }
                                        }
                                        else
                                        {
                                            app.item_use_mode = 6;
                                            app.selUse = 0;
                                            sel_ctrl_init(app, 1, app.selUse, 2);
                                        }
                                        // Records the skill and its owner for the use step that
                                        // item_use_mode now selects.
                                        app.use_item_num = app.have_item_list[app.itemIdx];  //キャラ画面はスキル入れ替えの場合もある
                                        app.use_item_chr = app.scr_hensu[1211 + app.show_chr];

                                        app.mnuFlg |= 8192;
                                        app.sftKeyChg2 = 0;
                                        app.show_chr_sel = 0;//
                                        app.not_flip_cnt = 1;
                                        app.use_item_wait_cnt = 0;
                                        app.sub_cock_draw_cancel_flg = 1;

                                    }
                                }
                                else
                                {
                                    app.dialogFlg = 2;        //メッセージ枠消去までウェイト用
                                    if (japan)
                                        dialog(app, "使用できる状態ではありません！");
                                    else
                                        dialog(app, "Unable to use!");
                                }
                            }
                            else                      //バトル中
                            {
                                // In battle, list entries of -1 are ignored by the confirm.
                                int skill_num = app.have_item_list[app.itemIdx];
                                if (skill_num != -1)
                                {
                                    // A skill whose column 9 equals KEY_DIR_8 is refused when
                                    // living_chr_get(app, 0) plus jyogai_chk(app, 0) equals
                                    // btl_ply_max.
                                    if (skill_data_tbl[skill_num][9] != KEY_DIR_8 || living_chr_get(app, 0) + jyogai_chk(app, 0) != app.btl_ply_max) //コンボ技含むチームでない場合
                                    {
                                        // A skill with column 9 equal to 117 is accepted only
                                        // while btl_esc_flg is set.
                                        if (skill_data_tbl[skill_num][9] != 117 || app.btl_esc_flg)//にげる
                                        {
                                            int use_mode = 0;
                                            int have_item_order = 0;
                                            int have_item_order2 = 0;
                                            int team_num, kazu;

                                            team_num = app.scr_hensu[1211 + app.btl_act_que_tbl[0]];

                                            app.skillIdxSta = skill_num;
                                            // The current btl_pha is pushed before the checks. The
                                            // failure branch pops it again, so the stack depth
                                            // only grows when the skill is accepted.
                                            app.ret_btl_pha[app.ret_btl_pha_idx++] = app.btl_pha;
                                            app.selUse = 0;
                                            app.btl_com_dat = 2;    //スキルを選択されているを示すフラグ
                                            // kazu is the power bonus passed to skill_use_chk. It
                                            // comes from btl_chr_sp_write, or from
                                            // btl_chr_bp_write for skill numbers in [KEY_DIR_4,
                                            // KEY_DIR_7).
                                            kazu = app.btl_chr_sp_write[app.btl_act_que_tbl[0]];    //スキルの威力Up分

                                            if (app.skillIdxSta >= KEY_DIR_4 && app.skillIdxSta < KEY_DIR_7)	//合体関係
                                                kazu = app.btl_chr_bp_write[app.btl_act_que_tbl[0]];    //合体スキルの威力Up分

                                            // During a combo either combo flag skips
                                            // skill_use_chk. In every case, column 9 equal to 66
                                            // also requires scr_hensu[440] to be 0.
                                            if ((app.bcombo_ply_flg || app.bcombo_ply_flg2 ||
                                                skill_use_chk(app, team_num, app.skillIdxSta, app.itemIdx, app.have_item_list3[app.itemIdx], kazu, 1) == 0)
                                                && (skill_data_tbl[app.skillIdxSta][9] != 66 || app.scr_hensu[440] == 0)) //メンタルスペルロック	かつ　薬使用
                                            {
                                                snd_req_sub(app, KEY_DIR_10, 1);      //

                                                // Bit 4 of btl_chr_flg and btl_chr_skill store the
                                                // choice for the character at the head of
                                                // btl_act_que_tbl.
                                                app.btl_chr_flg[app.btl_act_que_tbl[0]] |= 4;
                                                app.btl_chr_skill[app.btl_act_que_tbl[0]] = (short)app.skillIdxSta;
                                                app.not_flip_cnt = 1;
                                                app.sftKeyChg2 = 0;     //
                                                app.tag_set_flg = false;
                                                // Saves the cursor and page start so the same list
                                                // position can be restored when the battle returns
                                                // to this menu.
                                                app.itemIdxKeep = app.itemIdx;
                                                app.itemIdxStaKeep = app.itemIdxSta;
                                                // Column 3 of 10 or 11 with column 4 not equal to 14
                                                // leads to phase 6, with fast_tag_set(app, 0) and a
                                                // position reset. Every other skill goes to phase 7
                                                // with fast_tag_set(app, 1).
                                                if ((skill_data_tbl[app.skillIdxSta][3] == 10) || (skill_data_tbl[app.skillIdxSta][3] == 11))
                                                {
                                                    if (skill_data_tbl[app.skillIdxSta][4] != 14)    //自分選択
                                                    {
                                                        app.btl_pha = 6;
                                                        fast_tag_set(app, 0);
                                                        btl_alpha_pos_reset(app);
                                                    }
                                                    else
                                                    {
                                                        app.btl_pha = 7;
                                                        fast_tag_set(app, 1);
                                                    }
                                                }
                                                else
                                                {
                                                    app.btl_pha = 7;
                                                    fast_tag_set(app, 1);
                                                }
                                                // tap_key_select records that the confirm came from
                                                // the select bit rather than from a second tap.
                                                if ((app.joyTrg & _KEY_DIR_SELECT) != 0)
                                                {
                                                    app.tap_key_select = true;
                                                }
                                            }
                                            else
                                            {
                                                // Undoes the push above, so btl_pha and the stack
                                                // are back to their state before the confirm.
                                                app.ret_btl_pha_idx--;
                                                app.btl_pha = app.ret_btl_pha[app.ret_btl_pha_idx];
                                            }
                                        }//にげる
                                    }
                                }
                            }
                        }
                        else
                        {
                            //ジャンプ前のアイテムちゃん待避
                            i = app.itemIdx;

                            // i holds the cursor before the move. If the cursor did not move, the
                            // edge key moves focus out of the list.
                            if (app.item_show_mode == 6)         //合体技
                            {
                                // In combination mode, a held bit 8 on the last entry or a held
                                // bit 1 on the first entry skips item_csr_ctrl3. The cursor
                                // therefore stays put and the press falls through to the focus
                                // change.
                                if ((app.joyCnt & 8) == 0 || app.itemIdx != app.have_item_list_max - 1)
                                {
                                    if ((app.joyCnt & 1) == 0 || app.itemIdx != 0)
                                        item_csr_ctrl3(app, 3, app.have_item_list_max, 1, ref app.itemIdx, ref app.itemIdxSta);
                                }
                            }
                            else                                //通常
                            {
                                // The normal list passes 2 where the combination list passes 1 as
                                // the fourth argument to item_csr_ctrl3.
                                item_csr_ctrl3(app, 3, app.have_item_list_max, 2, ref app.itemIdx, ref app.itemIdxSta);
                            }

                            // If the cursor is unchanged outside battle, bit 1 returns to the
                            // groups. Bit 8 goes to the characters when the list has entries and
                            // to the groups otherwise. In battle, either bit returns to the
                            // groups.
                            if (i == app.itemIdx)           //アイテム動かない時は移動
                            {
                                if (!app.battle_flg)          //バトル中以外は
                                {
                                    if ((app.joyCnt & 1) != 0)
                                    {
                                        snd_req_sub(app, KEY_DIR_9, 1);      //
                                        app.selSys = 0;
                                    }
                                    else if ((app.joyCnt & 8) != 0)
                                    {
                                        snd_req_sub(app, KEY_DIR_9, 1);      //
                                        if (app.have_item_list_max > 0)
                                        {
                                            app.selSys = 2;
                                        }
                                        else
                                        {
                                            app.selSys = 0;
                                        }
                                    }
                                }
                                else
                                {
                                    if ((app.joyCnt & 9) != 0)
                                    {
                                        snd_req_sub(app, KEY_DIR_9, 1);      //
                                        app.selSys = 0;
                                    }
                                }
                            }
                        }
                    }

                    //ページ送りウィンドウ制御
                    i = app.itemIdxSta;
                    // When menu_flick_ctrl reports a change, the cursor either jumps to
                    // menu_flick_jump_idx (with menu_flick_jump_csr when that is set, both then
                    // cleared to -1), or shifts by the same amount as the page start.
                    ret = menu_flick_ctrl(app, ref app.itemIdxSta, 6);
                    if (ret != 0)
                    {
                        if (app.menu_flick_jump_idx >= 0)
                        {
                            app.itemIdx = app.itemIdxSta = app.menu_flick_jump_idx;
                            if (app.menu_flick_jump_csr >= 0)
                                app.itemIdx = app.menu_flick_jump_csr;
                            app.menu_flick_jump_idx = -1;
                            app.menu_flick_jump_csr = -1;
                        }
                        else
                            app.itemIdx += app.itemIdxSta - i;

                        // Clamps after the shift. Example: cursor 8 with the page start moving
                        // from 6 to 12 gives 14, and with 13 entries that becomes 12.
                        if (app.itemIdx >= app.have_item_list_max)
                            app.itemIdx = app.have_item_list_max - 1;
                    }
                }
            }
            else if (app.gattai_list_flg)//ジャマ選択時
            {
                //スクロールバー押下
                int max2, ret;
                // The combination-list mode repeats the same scroll-bar, page-window and flick
                // steps as the normal list. It has no confirm and no focus change, and only
                // item_csr_ctrl3 moves the cursor.
                max2 = (app.have_item_list_max / 6) * 6;
                if (max2 == app.have_item_list_max) max2 -= 6;
                ret = menu_flick_chk(app, app.itemIdxSta, max2);
                if (ret == 0)
                {
                    //ページウィンドウ
                    ret = page_window_touch_ctrl(app, 480, 184,
                                KEY_DIR_8, KEY_DIR_22, (app.have_item_list_max + 6 - 1) / 6, app.itemIdxSta / 6);
                    if (ret > 0)
                    {
                        if (ret - 1 != (app.itemIdxSta / 6))
                        {
                            snd_req_sub(app, KEY_DIR_10, 1);      //
                            menu_flick_set(app, ret - 1, app.itemIdxSta, 6, 0);
                        }
                        else
                            page_window_touch_init(app);
                    }
                }
                else if (ret == 2)
                {
                    menu_flick_set(app, 0, app.itemIdxSta, 6, 1);
                }
                else if (ret == 3)
                {
                    menu_flick_set(app, max2 / 6, app.itemIdxSta, 6, 1);
                }

                if (ret == 0)
                    item_csr_ctrl3(app, 3, app.have_item_list_max, 2, ref app.itemIdx, ref app.itemIdxSta);

                //ページ送りウィンドウ制御
                i = app.itemIdxSta;
                ret = menu_flick_ctrl(app, ref app.itemIdxSta, 6);
                if (ret != 0)
                {
                    if (app.menu_flick_jump_idx >= 0)
                    {
                        app.itemIdx = app.itemIdxSta = app.menu_flick_jump_idx;
                        if (app.menu_flick_jump_csr >= 0)
                            app.itemIdx = app.menu_flick_jump_csr;
                        app.menu_flick_jump_idx = -1;
                        app.menu_flick_jump_csr = -1;
                    }
                    else
                        app.itemIdx += app.itemIdxSta - i;

                    if (app.itemIdx >= app.have_item_list_max)
                        app.itemIdx = app.have_item_list_max - 1;
                }
            }
        }
    }

    /// <summary>
    /// Draws the board and skill list, passing 0 to chr_skill_draw normally and KEY_DIR_3 while the
    /// combination list is open.
    /// </summary>
    private void menu_skill_draw(GameLib app)                       //メニュー：所持魔法描画
    {
        if (!app.gattai_list_flg)//通常
            chr_skill_draw(app, 0);								//ボード＋キャラスキル一括表示
        else//合体リスト
            chr_skill_draw(app, KEY_DIR_3);
    }

    /// <summary>
    /// Leaves the skill menu. Focus, shift state and character selection are cleared first, then
    /// the cursor of the menu being returned to is restored. kill_menu runs on both paths.
    /// </summary>
    private void menu_skill_ret(GameLib app)                        //メニュー：所持魔法終了時処理
    {
        app.selSys = 0;
        app.sftKeyChg2 = 0;
        app.show_chr_sel = 0;

        if (!app.gattai_list_flg)//通常
        {
            // Puts the cursor back on selMnu among 10 entries.
            sel_ctrl_sub_init(app, 2, app.selMnu, 10, 5, 1);//一つ戻す
        }
        else//合体リスト
        {
            // The combination list closes and selMnu becomes 7. Because selSys was just zeroed,
            // the restored cursor starts on the first of 7 entries.
            app.item_csr_mode = 0;
            app.gattai_list_flg = false;
            app.selMnu = 7;
            sel_ctrl_sub_init(app, 2, app.selSys, 7, 4, 1);//一つ戻す
        }
        kill_menu();//全滅フラグを一旦降ろす
    }

    /// <summary>
    /// Prepares the order menu. selCurPos -1 means no slot is picked yet, which menu_narabi_ctrl
    /// uses to tell a first confirm from a swap.
    /// </summary>
    private void menu_narabi_init(GameLib app)                      //メニュー：並び順初期化
    {
        app.sftKeyChg = 3;              //
        app.selCurPos = -1;             //
        app.selPosIdxY = app.selPos = app.selPosIdxX = 0;
        app.selOdr = 0;                 //
        app.selAsk = 0;
        app.selOtomo = 0;
        narabi_chk(app);               //

        int kazu = leader_num_get(app);

        // Below 90 in scr_hensu[1], hard-key layout 7 is used. Otherwise layout 8 is used with
        // kazu + 1 when there are fewer than 3 leaders, and layout 9 with 3 or more.
        if (app.scr_hensu[1] < 90)
            hard_key_init(app, 7, 0, 0, 0, 0);
        else
        {
            if (kazu < 3)
                hard_key_init(app, 8, 1, 0, kazu + 1, 0);
            else
                hard_key_init(app, 9, 1, 0, 0, 0);
        }

    }

    private void menu_narabi_ctrl(GameLib app)                      //メニュー：並び順制御
    {
        int i, j;
        int kakutei_flg = 0;

        // While DEF_KEY_MOVE bits are held, only hard_key_ctrl runs this frame. Otherwise taps and
        // confirms are handled.
        if ((app.joyCnt & DEF_KEY_MOVE) == 0)            //通常表示時ハードキー移動中以外は
        {
            if ((app.joyTrg & _KEY_DIR_SELECT) != 0)   //実行
            {
                // A select press ORs sc_key_tbl[hard_key_now] into joyTrg, so the slot chosen with
                // hard keys passes through the same tap checks below.
                app.joyTrg |= sc_key_tbl[app.hard_key_now];
            }
            // In both branches selPos ends at the tapped slot and kakutei_flg becomes 1, whether
            // or not the tapped slot was already selected.
            if ((app.joyTrg & 114688) != 0)       //キャラタップ
            {
                i = get_sc_key_idx(app.joyTrg & 114688); //タップした座標
                if (app.selCurPos < 0)      //選択されていない場合
                {
                    if (i == app.selPos)    //同じキーの場合は終了
                        kakutei_flg = 1;
                    else
                    {
                        app.selPos = (short)i;
                        kakutei_flg = 1;
                    }
                }
                else                        //何かしらのキャラが選択されている場合
                {
                    i = get_sc_key_idx(app.joyTrg & 114688); //タップした座標
                    j = app.selPos;
                    if (i == j)             //同じキーの場合は終了
                        kakutei_flg = 1;
                    else
                    {
                        app.selPos = (short)i;
                        kakutei_flg = 1;
                    }
                }
            }
            else if ((app.joyTrg & _KEY_DIR_3) != 0)   //陣形詳細
            {
                // The formation-detail key is checked only when no character tap happened this
                // frame.
                kakutei_flg = 2;        //
            }

            switch (kakutei_flg)
            {
                case 1: //確定キー
                    snd_req_sub(app, KEY_DIR_10, 1);      //

                    // The first confirm stores selPos as the picked slot. The second swaps the two
                    // party-table entries and clears the pick. Example: order {5,2,7}, picking
                    // slot 0 and then slot 2 gives {7,2,5}. Picking the same slot twice swaps it
                    // with itself and only clears the pick.
                    if (app.selCurPos < 0)  //選択されていない場合
                    {
                        app.selCurPos = app.selPos;
                    }
                    else                    //何かしらのキャラが選択されている場合
                    {
                        int p_work;
                        p_work = app.scr_hensu[1211 + app.selCurPos];
                        app.scr_hensu[1211 + app.selCurPos] = app.scr_hensu[1211 + app.selPos];
                        app.scr_hensu[1211 + app.selPos] = (short)p_work;

                        app.selCurPos = -1;
                    }
                    break;
                case 2: //陣形詳細キー
                    // The formation index sits at scr_hensu 4675 + scr_hensu[4455] * 3 + the first
                    // party entry. Example: scr_hensu[4455] 2 and first entry 1 read entry 4682. A
                    // negative index shows nothing.
                    if (app.scr_hensu[4675 + app.scr_hensu[4455] * 3 + app.scr_hensu[1211]]
                        >= 0)
                    {
                        snd_req_sub(app, KEY_DIR_10, 1);      //

                        if (japan)
                        {
                            // The title comes from the name list. Row index * 2 + 1 of the
                            // description table goes to diaSubStr and row index * 2 is the dialog
                            // body, both passed through get_quest_setumei_chg.
                            app.diaTtlStr = "絆エリア：" + jinkei_name_list[
                                app.scr_hensu[4675 + app.scr_hensu[4455] * 3 + app.scr_hensu[1211]]
                                ];
                            app.diaSubStr = get_quest_setumei_chg(app,
                                                jinkei_setumei_list[
                                                    app.scr_hensu[4675 + app.scr_hensu[4455] * 3 + app.scr_hensu[1211]]
                                                    * 2 + 1
                                                ]
                                            );
                            app.dialogFlg = 2;        //メッセージ枠消去までウェイト用
                            dialog(app, get_quest_setumei_chg(app, jinkei_setumei_list[
                                                app.scr_hensu[4675 + app.scr_hensu[4455] * 3 + app.scr_hensu[1211]] * 2]
                                            ));
                        }
                        else
                        {
                            // The English path uses the same index into the e_ tables, so each
                            // English table must keep the order and length of its Japanese
                            // counterpart.
                            app.diaTtlStr = "Bond: " + e_jinkei_name_list[
                                app.scr_hensu[4675 + app.scr_hensu[4455] * 3 + app.scr_hensu[1211]]
                                ];
                            app.diaSubStr = get_quest_setumei_chg(app,
                                                e_jinkei_setumei_list[
                                                    app.scr_hensu[4675 + app.scr_hensu[4455] * 3 + app.scr_hensu[1211]]
                                                    * 2 + 1
                                                ]
                                            );
                            app.dialogFlg = 2;        //メッセージ枠消去までウェイト用
                            dialog(app, get_quest_setumei_chg(app, e_jinkei_setumei_list[
                                                app.scr_hensu[4675 + app.scr_hensu[4455] * 3 + app.scr_hensu[1211]] * 2]
                                            ));
                        }
                    }
                    break;
            }
        }
        else
        {
            // After the hard keys move, hard_key_now 4 clears selOptSta and selOpt ahead of going
            // back.
            hard_key_ctrl(app);             //ハードキー制御

            if (app.hard_key_now == 4)      //戻す
            {
                app.selOptSta = 0;          //一つ戻しの下準備
                app.selOpt = 0;		        //選択肢位置
            }
        }
    }


    //体形
    //[絆エリア番号 * 2 + 行] 説明 2 行
    private string[] jinkei_setumei_list = {
        "絆エリア1の効果が発動する。", "",
        "絆エリア2の効果が発動する。", "",
        "絆エリア3の効果が発動する。", "",
        "絆エリア4の効果が発動する。", "",
    };
    /// <summary>
    /// Both description tables hold two strings per formation index, read at index * 2 and index *
    /// 2 + 1. Example: index 3 reads entries 6 and 7. The English table must match the Japanese one
    /// entry for entry, because menu_narabi_ctrl uses one index for both.
    /// </summary>
    private string[] e_jinkei_setumei_list = {
        "Triggers the effect of Bond Area 1.", "",
        "Triggers the effect of Bond Area 2.", "",
        "Triggers the effect of Bond Area 3.", "",
        "Triggers the effect of Bond Area 4.", "",
    };

}

/*
 * Runs the battle command flow for fighters ordered by an action-time queue, plus teardown of
 * battle visuals. que_tbl_move_chk lowers each eligible fighter's counter in btl_act_que_time_cnt
 * by its speed until one reaches zero. que_tbl_reset then sorts btl_act_que_tbl so slot 0 holds
 * the fighter that acts next. The attack, skill, item and escape setters read that slot 0 fighter,
 * write the chosen command into shared GameLib fields and pick the next btl_pha. act_time_ini
 * staggers counters at battle start, que_tbl_move_draw shows the queue as icons on a bar, and
 * btl_chr_img_init destroys the objects and textures the battle created.
 */
using UnityEngine;
using UnityEngine.UI;

public partial class gameSystem : MonoBehaviour
{
    /// <summary>
    /// Values added for items whose effect word has bit 2, indexed by item_dat_tbl[item][2] - 9, so
    /// the 19 entries cover field values 9 to 27; e.g. a field value of 11 gives index 2 and an
    /// amount of 300.
    /// </summary>
    private short[] item_heal_mp_add_tbl = { 30, 100, 300, 999, 30, 100, 300, 999, 30, 100, 300, 999, 30, 100, 300, 999, 30, 100, 300 };

    /// <summary>
    /// Releases images, game objects, textures and effect objects built for the battle. Each stored
    /// GameObject reference is nulled after Destroy, so later null checks skip the slot and a
    /// second call does nothing more to it.
    /// </summary>
    private void btl_chr_img_init(GameLib app)
    {
        int i;
        image_delete(app, KEY_DIR_18);
        image_delete(app, 7);
        for (i = 0; i < 4; i++)
        {
            image_delete(app, KEY_DIR_9 + i);
        }
        for (i = 0; i < 6; i++)
        {
            int j;
            // scr_hensu[1211 + slot] holds the character id of each of the six party slots, and -1
            // marks an empty slot, which is skipped.
            int id = (int)app.scr_hensu[1211 + i];
            if (id != -1)
            {
                // Ids at or above sys_save[KEY_DIR_29] have their own object record removed, while
                // lower ids have their material texture released instead.
                if (id >= app.sys_save[KEY_DIR_29])
                {
                    deleteGameObjectRec(id);
                }
                if (i < 6)
                {
                    for (j = 0; j < 3; j++)
                    {
                        // Each id owns three child objects at KEY_DIR_1 + id * 3 + j, and two
                        // texture records at 100 + id * 2 and 101 + id * 2 (id 1 gives 102 and
                        // 103).
                        deleteGameObjectRec(KEY_DIR_1 + id * 3 + j);
                    }
                    if (id < app.sys_save[KEY_DIR_29] && id != -1)
                    {
                        GSYS.material_del_tex(id);
                    }
                    deleteTexRec(100 + id * 2);
                    deleteTexRec(101 + id * 2);
                }
                // The extra per-id object at KEY_DIR_28 + id is deleted only when shadow_use_flg
                // is false.
                if (!app.shadow_use_flg)
                {
                    if (id != -1)
                    {
                        deleteGameObjectRec(KEY_DIR_28 + id);
                    }
                }
            }
        }
        for (i = 0; i < 12; i++)
        {
            if (app.btl_efe_obj_id_ijou[i] != null)
            {
                // Deactivating first hides the effect at once, because Unity's Destroy only
                // removes the object at the end of the current frame.
                app.btl_efe_obj_id_ijou[i].active = false;
                Destroy(app.btl_efe_obj_id_ijou[i]);
                app.btl_efe_obj_id_ijou[i] = null;
            }
        }
        // Nine further slots each have an object at KEY_DIR_19 + i and textures 122 + i * 2 and
        // 123 + i * 2, covering records 122 to 139.
        for (i = 0; i < 9; i++)
        {
            deleteGameObjectRec(KEY_DIR_19 + i);
            deleteTexRec(122 + i * 2);
            deleteTexRec(123 + i * 2);
            if (!app.shadow_use_flg)
            {
                deleteGameObjectRec(KEY_DIR_ANA_ALL + i);
            }
        }
        deleteGameObjectRec(3);
        deleteTexRec(106);
        if (!app.shadow_use_flg)
        {
            deleteGameObjectRec(KEY_DIR_31);
        }
        // Objects 8 to 11 and textures 116 to 119 are only torn down when btl_short_cut_num is
        // below 16.
        if (app.btl_short_cut_num < 16)
        {
            for (i = 0; i < 4; i++)
            {
                deleteGameObjectRec(8 + i);
                if (!app.shadow_use_flg)
                {
                    deleteGameObjectRec(59 + i);
                }
                deleteTexRec(116 + i);
            }
        }
        for (i = 0; i < 12; i++)
        {
            app.btl_obj_ani_req[i] = null;
        }
        if (app.lboss_gokou_id != null)
        {
            Destroy(app.lboss_gokou_id);
            app.lboss_gokou_id = null;
        }
        for (i = 0; i < 10; i++)
        {
            if (app.btl_efe_obj_id_tag[i] != null)
            {
                Destroy(app.btl_efe_obj_id_tag[i]);
                app.btl_efe_obj_id_tag[i] = null;
            }
        }
        for (i = 0; i < 8; i++)
        {
            if (app.btl_efe_obj_id[i] != null)
            {
                Destroy(app.btl_efe_obj_id[i]);
                app.btl_efe_obj_id[i] = null;
            }
        }
        for (i = 0; i < 4; i++)
        {
            if (app.btl_efe_obj_id_emy[i] != null)
            {
                Destroy(app.btl_efe_obj_id_emy[i]);
                app.btl_efe_obj_id_emy[i] = null;
            }
        }
        if (app.limit_burst_efe[0] != null)
        {
            Destroy(app.limit_burst_efe[0]);
            app.limit_burst_efe[0] = null;
        }
        // Resets the cached texture names and restores unit scale on gobj2d_tbl[1], so the next
        // scene starts from default scale.
        keep_read_tex_name_reset();
        gobj2d_tbl[1].transform.localScale = new Vector3(1f, 1f, 1f);
    }

    /// <summary>
    /// Sets up a plain attack for the fighter at the head of the queue and moves the battle to
    /// phase 4, with command code 1.
    /// </summary>
    private void btl_attack_dat_set(GameLib app)
    {
        int id = (int)app.scr_hensu[1211 + app.btl_act_que_tbl[0]];
        app.skillIdxSta = 0;
        app.btlaniTime = app.startbtlaniTime = KEY_DIR_16;
        // A 10-frame wait applies only when auto battle is off, the auto toggle check is off and
        // sys_save[KEY_DIR_8] is at least 1. Otherwise the animation time drops to 6, the wait is
        // 0 and atk_auto_flg is set.
        if (!app.btl_auto_flg_chg_chk_flg && app.sys_save[KEY_DIR_8] >= 1 && !app.btl_auto_flg)
        {
            app.atk_btl_wait = 10;
        }
        else
        {
            app.btlaniTime = 6;
            app.atk_btl_wait = 0;
            app.atk_auto_flg = true;
        }
        app.selBtl = 2;
        app.btl_com_dat = 1;
        app.btl_effect = KEY_DIR_SC_DN;
        app.btl_pha = 4;
        // Bit 2 in the acting fighter's flag word records that an attack command was chosen.
        app.btl_chr_flg[app.btl_act_que_tbl[0]] |= 2;
    }
    /// <summary>
    /// Sets up a skill command (code 2) for the queue head. s_idx indexes the list built in
    /// have_item_list, whose entry gives the skill number, while the matching have_item_list3 entry
    /// gives the ally index.
    /// </summary>
    private void btl_skill_use_dat_set(GameLib app, int s_idx, int tag)
    {
        string efe_pos_name;
        app.btl_com_dat = 2;
        app.k_nakama_idx = (int)app.have_item_list3[s_idx];
        app.k_skl_tbl_idx = s_idx;
        app.k_skl_idx = (int)app.have_item_list[s_idx];
        app.skillIdxSta = (int)app.have_item_list[s_idx];
        // Bit 4 marks a skill choice; que_tbl_move_draw reads it to decide whether to draw the
        // enemy-selection marker in phase 2.
        app.btl_chr_flg[app.btl_act_que_tbl[0]] |= 4;
        app.btl_chr_skill[app.btl_act_que_tbl[0]] = app.have_item_list[s_idx];
        app.btl_chr_skill_nakama[app.btl_act_que_tbl[0]] = (sbyte)app.have_item_list3[s_idx];
        app.btl_moji_flg |= 2048;
        app.btlaniTime = KEY_DIR_10;
        app.moji_time = KEY_DIR_8;
        app.btl_chr_skill_tag[app.btl_act_que_tbl[0]] = (sbyte)tag;
        app.btl_effect = KEY_DIR_10;
        app.btl_pha = 4;
        int id = (int)app.scr_hensu[1211 + app.btl_act_que_tbl[0]];
        // Skills whose skill_data_tbl column 5 is not 10 spawn a waiting particle named
        // efe_wait{id} at the caster. Its GameObject is kept in btl_efe_obj_id[id] so
        // btl_chr_img_init can destroy it. Other skills set non_pos_reset_flg instead.
        if (skill_data_tbl[app.skillIdxSta][5] - 10 != 0)
        {
            efe_pos_name = $"efe_wait{id}";
            efe_pos_set(app, (int)app.btl_act_que_tbl[0], 1);
            // efe_pos is kept in hundredths of a unit, so a stored (250, -100, 0) places the
            // particle at (2.5, -1.0, 0).
            efe_particle_set(0, (float)app.efe_pos[0] / 100, (float)app.efe_pos[1] / 100, (float)app.efe_pos[2] / 100, 0.0f, 1.0f, 1.0f, 0.0f, new Vector3(0, 0, 0), new Vector3(0, 0, 0), efe_pos_name);
            // GameObject.Find looks the particle up by name and yields null when no active object
            // has that name.
            app.btl_efe_obj_id[id] = GameObject.Find(efe_pos_name);
        }
        else
        {
            app.non_pos_reset_flg = true;
        }
    }
    /// <summary>
    /// Appends to have_item_list each owned item number (count in scr_hensu[1498], numbers from
    /// scr_hensu[1499]) that is below no_max and whose item_dat_tbl column 2 lies within efe_min to
    /// efe_max inclusive. have_item_list_max is not cleared here, so the caller must reset it
    /// before building a fresh list. Entries keep their stored order.
    /// </summary>
    private void btl_item_list_set(GameLib app, int no_max, int efe_min, int efe_max)
    {
        int i;
        for (i = 0; i < app.scr_hensu[1498]; i++)
        {
            if (app.scr_hensu[1499 + i] < no_max && item_dat_tbl[app.scr_hensu[1499 + i]][2] >= efe_min && item_dat_tbl[app.scr_hensu[1499 + i]][2] <= efe_max)
            {
                app.have_item_list[app.have_item_list_max++] = app.scr_hensu[1499 + i];
            }
        }
    }
    /// <summary>
    /// Maps an enemy's btl_chr_area to a queue icon pattern; the area must be 6 to 14, since area -
    /// 6 indexes nine entries (area 9 gives index 3, pattern 175).
    /// </summary>
    private int mon_que_icon_get(GameLib app, int emy_idx)
    {
        int ptn_no;
        int[] que_icon_tbl = new int[9] { 173, 174, 174, 175, 176, 176, 175, 176, 176 };
        ptn_no = que_icon_tbl[(int)app.btl_chr_area[emy_idx] - 6];
        return ptn_no;
    }
    /// <summary>
    /// Draws the action-time bar at x = 160 and places each living fighter's icon along it. The
    /// offset is 576 * remaining time / (btl_act_stn_time * KEY_DIR_26), capped at 576. A fighter
    /// with half the full time left sits at 288 pixels.
    /// </summary>
    private void que_tbl_move_draw(GameLib app)
    {
        int i, cnt_sta;
        int cnt;
        int x, y;
        int icon_size = 100;
        x = 160;
        y = KEY_DIR_6 + screen_ofy * -1;
        draw_ptn_sub(app, 285, x, y, 100, 100, 0);
        cnt_sta = (int)app.btl_act_stn_time * KEY_DIR_26;
        // Walks the queue from its last active slot down to slot 0, so the fighter about to act is
        // drawn last and ends up on top.
        i = app.btl_chr_max - app.btl_chr_death - 1;
        while (i >= 0)
        {
            if (app.btl_chr_hp[app.btl_act_que_tbl[i]] > 0)
            {
                cnt = 576 * app.btl_act_que_time_cnt[app.btl_act_que_tbl[i]] / cnt_sta;
                if (cnt > 576) { cnt = 576; }
                // Players use pattern 340 plus their character id; enemies get their pattern from
                // mon_que_icon_get.
                if (app.btl_act_que_tbl[i] < (int)app.btl_ply_max)
                {
                    draw_ptn(app, 340 + (int)app.scr_hensu[1211 + (int)app.btl_act_que_tbl[i]], x + cnt, y - (int)(8 * 0.75));
                }
                else
                {
                    draw_ptn_sub(app, mon_que_icon_get(app, (int)app.btl_act_que_tbl[i]), x + cnt, y - (int)(8 * 0.75), icon_size, icon_size, 0);
                }
            }
            i--;
        }
        // In phase 2, while an enemy is highlighted through com_set_selUse and the acting fighter
        // has not picked a skill, that enemy's icon is redrawn with marker 339. The marker blinks,
        // showing while sysTim % KEY_DIR_10 is below KEY_DIR_SC_UP.
        if (app.btl_pha == 2 && app.com_set_selUse != -1 && (app.btl_chr_flg[app.btl_act_que_tbl[0]] & 4) == 0)
        {
            cnt = 576 * app.btl_act_que_time_cnt[app.com_set_selUse + app.btl_ply_max] / cnt_sta;
            if (cnt > 576) { cnt = 576; }
            draw_ptn_sub(app, mon_que_icon_get(app, (int)app.com_set_selUse + (int)app.btl_ply_max), x + cnt, y - (int)(8 * 0.75), icon_size, icon_size, 0);
            if (app.sysTim % KEY_DIR_10 < KEY_DIR_SC_UP)
            {
                draw_ptn(app, 339, x + cnt - 5, y - (int)(8 * 1.333333f));
            }
        }
        else if (app.btl_pha == 7 || app.btl_pha == 6 || app.btl_pha == 4)
        {
            // In phases 4, 6 and 7 with a target set, every queued fighter that appears in
            // btl_tag_set_tbl gets the blinking marker over its icon.
            if (app.Attack_Target != -1)
            {
                i = app.btl_chr_max - app.btl_chr_death - 1;
                while (i >= 0)
                {
                    int j;
                    for (j = 0; j < 3000; j++)
                    {
                        // Slot 0 also counts as matched when it is a player whose area modulo 3
                        // equals the area of a listed target.
                        if (app.btl_tag_set_tbl[j] != -1 && (app.btl_act_que_tbl[i] == app.btl_tag_set_tbl[j] || (i == 0 && app.btl_act_que_tbl[i] < app.btl_ply_max && (int)app.btl_chr_area[app.btl_act_que_tbl[i]] % 3 == (int)app.btl_chr_area[app.btl_tag_set_tbl[j]])))
                        {
                            break;
                        }
                    }
                    // j below 3000 means the scan broke on a match.
                    if (j < 3000)
                    {
                        cnt = 576 * app.btl_act_que_time_cnt[app.btl_act_que_tbl[i]] / cnt_sta;
                        if (cnt > 576) { cnt = 576; }
                        if (app.btl_act_que_tbl[i] < (int)app.btl_ply_max)
                        {
                            draw_ptn(app, 340 + app.scr_hensu[1211 + app.btl_act_que_tbl[i]], x + cnt, y - (int)(8 * 0.75));
                            if (app.sysTim % KEY_DIR_10 < KEY_DIR_SC_UP)
                            {
                                draw_ptn(app, 339, x + cnt - 5, y - (int)(8 * 1.333333f));
                            }
                        }
                        else
                        {
                            draw_ptn_sub(app, mon_que_icon_get(app, (int)app.btl_act_que_tbl[i]), x + cnt, y - (int)(8 * 0.75), icon_size, icon_size, 0);
                            if (app.sysTim % KEY_DIR_10 < KEY_DIR_SC_UP)
                            {
                                draw_ptn(app, 339, x + cnt - 5, y - (int)(8 * 1.333333f));
                            }
                        }
                    }
                    i--;
                }
            }
        }
    }
    /// <summary>
    /// Advances the action queue unless a fighter is already due (act_chr_flg) or kakure_end_flg is
    /// set. Each pass lowers the counters only when nobody is at zero yet, then re-sorts the queue.
    /// </summary>
    private void que_tbl_move_chk(GameLib app)
    {
        int i, j;
        int cnt;
        bool zero_flg = false;
        if (!app.act_chr_flg && !app.kakure_end_flg)
        {
            for (j = 0; ; j++)
            {
                zero_flg = act_que_time_cnt_zero_chk(app);
                if (!zero_flg)
                {
                    for (i = 0; i < (int)app.btl_chr_max; i++)
                    {
                        if (app.btl_chr_hp[i] > 0 && (app.btl_chr_flg[i] & 0x1000000) == 0)
                        {
                            if (i >= app.btl_ply_max || app.btl_chr_area[i] < 3)
                            {
                                // Speed is base plus bonus agility, plus base agility scaled by
                                // the summed percentage modifiers. Agility 50, bonus 10 and
                                // modifiers 20 and 0 give 50 + 10 + 50 * 20 / 100 = 70 per pass.
                                cnt = app.btl_chr_agl[i] + app.btl_chr_agl2[i] + app.btl_chr_agl[i] * (app.btl_chr_add_agl[i] + app.btl_chr_add_agl2[i]) / 100;
                                // Fighters with status 0x2000, flg3 bit 0x40000 or flag 0x1000000
                                // set are skipped, and players count only in areas below 3.
                                if (btl_stat_chk(app, i, 0x2000) == 0 && (app.btl_chr_flg3[i] & 0x40000) == 0)
                                {
                                    // An area-0 fighter is frozen while scr_flg[142] is set and
                                    // scr_hensu[269] * 3 + scr_hensu[270] equals 11.
                                    if (app.btl_chr_area[i] != 0 || app.scr_flg[142] == 0 || app.scr_hensu[269] * 3 + app.scr_hensu[270] != 11)
                                    {
                                        app.btl_act_que_time_cnt[i] -= cnt;
                                        if (app.btl_act_que_time_cnt[i] <= (short)0)
                                        {
                                            app.btl_act_que_time_cnt[i] = 0;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // Re-checking after the decrement lets a fighter that just hit zero be flagged
                    // in the same pass.
                    act_que_time_cnt_zero_chk(app);
                }
                que_tbl_reset(app);
                // Outside auto battle only one pass runs per call. In auto battle passes repeat
                // until someone is due; after 201 passes act_chr_flg is forced, so the loop cannot
                // run forever.
                if (app.act_chr_flg || zero_flg || !app.btl_auto_flg) { break; }
                if (j >= 200)
                {
                    app.act_chr_flg = true;
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Scans the first btl_chr_max - btl_chr_death queue slots in order. The first living fighter
    /// without status 0x2000 whose counter is zero or below gets its counter clamped to 0, the
    /// queue re-sorted and act_chr_flg set. It returns true only in that case.
    /// </summary>
    private bool act_que_time_cnt_zero_chk(GameLib app)
    {
        int i;
        bool ret_flg = false;
        for (i = 0; i < app.btl_chr_max - app.btl_chr_death; i++)
        {
            if ((app.btl_chr_hp[app.btl_act_que_tbl[i]] > 0) && (btl_stat_chk(app, (int)app.btl_act_que_tbl[i], 0x2000)) == 0 && app.btl_act_que_time_cnt[app.btl_act_que_tbl[i]] <= 0)
            {
                app.btl_act_que_time_cnt[app.btl_act_que_tbl[i]] = 0;
                que_tbl_reset(app);
                app.act_chr_flg = true;
                ret_flg = true;
                break;
            }
        }
        return ret_flg;
    }
    /// <summary>
    /// Exchange-sorts the active queue slots by remaining time, smallest first, so slot 0 is the
    /// next to act. Counters 30, 10, 20 end up ordered 10, 20, 30; equal counters cause no swap.
    /// While a tutorial battle waits on scr_btl_wait_idx the order is left frozen.
    /// </summary>
    private void que_tbl_reset(GameLib app)
    {
        int i;
        int j;
        int tbl;
        if (app.scr_btl_wait_idx != -1 && app.btl_tut_flg != 0)
        {
            return;
        }
        for (i = 0; i < app.btl_chr_max - app.btl_chr_death - 1; i++)
        {
            for (j = i + 1; j < app.btl_chr_max - app.btl_chr_death; j++)
            {
                if (app.btl_act_que_time_cnt[app.btl_act_que_tbl[j]] < app.btl_act_que_time_cnt[app.btl_act_que_tbl[i]])
                {
                    tbl = app.btl_act_que_tbl[i];
                    app.btl_act_que_tbl[i] = app.btl_act_que_tbl[j];
                    app.btl_act_que_tbl[j] = (short)tbl;
                }
            }
        }
    }
    /// <summary>
    /// Staggers starting counters by queue position. Scaling uses a truncated percentage, (576 -
    /// KEY_DIR_SC_DN * cnt) * 100 / 576, so cnt 0 keeps the counter unchanged and higher cnt
    /// shortens the wait. Modes 0 and 1 shorten only players or only enemies. cnt starts at the
    /// larger side's size minus 1 and falls per member scaled, so earlier queue members are cut
    /// most.
    /// </summary>
    private void act_time_ini(GameLib app, int mode)
    {
        int i;
        int cnt;
        cnt = (int)(app.btl_ply_max <= app.btl_emy_max ? app.btl_emy_max : app.btl_ply_max);
        cnt--;
        if (mode == 0)
        {
            for (i = 0; i < (int)app.btl_chr_max; i++)
            {
                if (app.btl_act_que_tbl[i] < (int)app.btl_ply_max)
                {
                    app.btl_act_que_time_cnt[app.btl_act_que_tbl[i]] = (int)app.btl_act_que_time_cnt[app.btl_act_que_tbl[i]] * ((576 - KEY_DIR_SC_DN * cnt) * 100 / 576) / 100;
                    cnt--;
                }
            }
        }
        else if (mode == 1)
        {
            for (i = 0; i < (int)app.btl_chr_max; i++)
            {
                if (app.btl_act_que_tbl[i] >= (int)app.btl_ply_max)
                {
                    app.btl_act_que_time_cnt[app.btl_act_que_tbl[i]] = (int)app.btl_act_que_time_cnt[app.btl_act_que_tbl[i]] * ((576 - KEY_DIR_SC_DN * cnt) * 100 / 576) / 100;
                    cnt--;
                }
            }
        }
        else if (mode == 2)
        {
            // Mode 2 sets player counters outright: the first player in queue order gets 0 and so
            // acts at once, and each later one waits KEY_DIR_SC_DN / 576 of the full time longer.
            // Enemies are then scaled as in mode 1 starting from btl_emy_max - 1.
            cnt = 0;
            for (i = 0; i < app.btl_chr_max; i++)
            {
                if (app.btl_act_que_tbl[i] < (int)app.btl_ply_max)
                {
                    app.btl_act_que_time_cnt[app.btl_act_que_tbl[i]] = app.btl_act_stn_time * KEY_DIR_26 * (KEY_DIR_SC_DN * cnt) / 576;
                    cnt++;
                }
            }
            cnt = (int)app.btl_emy_max - 1;
            for (i = 0; i < app.btl_chr_max; i++)
            {
                if (app.btl_act_que_tbl[i] >= (int)app.btl_ply_max)
                {
                    app.btl_act_que_time_cnt[app.btl_act_que_tbl[i]] = (int)app.btl_act_que_time_cnt[app.btl_act_que_tbl[i]] * ((576 - KEY_DIR_SC_DN * cnt) * 100 / 576) / 100;
                    cnt--;
                }
            }
        }
        else if (mode == 3)
        {
            // Mode 3 mirrors mode 2, with enemies placed absolutely from 0 and players scaled from
            // btl_ply_max - 1.
            cnt = 0;
            for (i = 0; i < app.btl_chr_max; i++)
            {
                if (app.btl_act_que_tbl[i] >= (int)app.btl_ply_max)
                {
                    app.btl_act_que_time_cnt[app.btl_act_que_tbl[i]] = app.btl_act_stn_time * KEY_DIR_26 * (KEY_DIR_SC_DN * cnt) / 576;
                    cnt++;
                }
            }
            cnt = (int)app.btl_ply_max - 1;
            for (i = 0; i < app.btl_chr_max; i++)
            {
                if (app.btl_act_que_tbl[i] < (int)app.btl_ply_max)
                {
                    app.btl_act_que_time_cnt[app.btl_act_que_tbl[i]] = (int)app.btl_act_que_time_cnt[app.btl_act_que_tbl[i]] * ((576 - KEY_DIR_SC_DN * cnt) * 100 / 576) / 100;
                    cnt--;
                }
            }
        }
    }
    /// <summary>
    /// Sets up an item command (code 3) for the queue head. It spends one stock, works out the
    /// amount, picks targets, queues the visual effects and logs the item name.
    /// </summary>
    private void btl_item_use_dat_set(GameLib app, int i_idx, int mode, int tag)
    {
        int i;
        app.btl_com_dat = 3;
        app.btl_effect = 14;
        app.btl_pha = 4;
        app.btl_item_use_cnt++;
        // btl_item_use_cnt counts uses in this battle but saturates at 4.
        if (app.btl_item_use_cnt > 4) { app.btl_item_use_cnt = 4; }
        // scr_flg[720 + item] holds the item's stock count. When it reaches zero for an item
        // numbered below 80, the selectable list is rebuilt.
        app.scr_flg[720 + (int)app.have_item_list[i_idx]]--;
        if (app.scr_flg[720 + (int)app.have_item_list[i_idx]] == 0 && app.have_item_list[i_idx] < 80)
        {
            have_item_list_reset(app);
        }
        app.btl_chr_flg[app.btl_act_que_tbl[0]] |= (int)0x10000000;
        app.moji_time = KEY_DIR_26;
        // Mode 0 only restores the user's full alpha and base colour and computes no amount.
        if (mode == 0)
        {
            app.btl_chr_alpha[app.btl_act_que_tbl[0]] = 100;
            g3d_col_set_chr(app, (int)app.btl_chr_area[app.btl_act_que_tbl[0]], app.btl_chr_col[app.btl_act_que_tbl[0], 0], app.btl_chr_col[app.btl_act_que_tbl[0], 1], app.btl_chr_col[app.btl_act_que_tbl[0], 2], 1.0f, 0);
        }
        else
        {
            // btl_damage_point stays -1 unless a bit in effect column 2 is set. Bit 1 uses column
            // 3 plus the percentage from jinkei_kouka_chk (200 with 15 gives 200 + 30 = 230). Bit
            // 2 uses the MP table. Bit 0x20000000 uses column 3 without the bonus.
            app.btl_damage_point = -1;
            if ((item_effect_no_tbl[(int)app.have_item_list[i_idx]][2] & 1) != 0)
            {
                app.btl_damage_point = item_effect_no_tbl[(int)app.have_item_list[i_idx]][3];
                i = jinkei_kouka_chk(app, (int)app.btl_act_que_tbl[0], 4, 0);
                if (i != 0)
                {
                    app.btl_damage_point = app.btl_damage_point + ((app.btl_damage_point * (long)i) / 100);
                }
            }
            else if ((item_effect_no_tbl[(int)app.have_item_list[i_idx]][2] & 2) != 0)
            {
                app.btl_damage_point = item_heal_mp_add_tbl[item_dat_tbl[(int)app.have_item_list[i_idx]][2] - 9];
            }
            else if ((item_effect_no_tbl[(int)app.have_item_list[i_idx]][2] & 536870912) != 0)
            {
                app.btl_damage_point = item_effect_no_tbl[(int)app.have_item_list[i_idx]][3];
            }
        }
        // Targets are rebuilt from the item's targeting rule in column 1, and the first entry
        // becomes Attack_Target.
        btl_target_reset(app);
        skl_target_set(app, tag, item_effect_no_tbl[(int)app.have_item_list[i_idx]][1]);
        tag_req_wait_set(app, tag);
        app.Attack_Target = (sbyte)app.btl_tag_set_tbl[0];
        // Effects are only requested when animations are on and auto battle is off. Each target's
        // effect starts 68 frames plus that target's own wait after the request, and the last non
        // -1 effect index is kept in battle_efe_idx. With animations off, btlaniTime is zeroed
        // instead.
        if (app.sys_save[KEY_DIR_8] >= 1 && !app.btl_auto_flg)
        {
            for (i = 0; i < app.tag_set_idx_max; i++)
            {
                if (app.btl_tag_set_tbl[i] != -1)
                {
                    app.efe_pos[0] = 0;
                    app.efe_pos[1] = 0;
                    app.efe_pos[2] = 0;
                    efe_pos_set(app, app.btl_tag_set_tbl[i], 0);
                    int ret = effect_request(item_effect_no_tbl[(int)app.have_item_list[i_idx]][0 ], app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], app.btl_tag_set_tbl[i] + 1, 68 + app.btl_req_wait_time[app.btl_tag_set_tbl[i]], btl_efe_size_get(app, app.btl_tag_set_tbl[i]), tag_pos_vec_get(app, (int)app.btl_act_que_tbl[0]), tag_pos_vec_get(app, app.btl_tag_set_tbl[i]), 0, 1);
                    if (ret != -1)
                    {
                        app.battle_efe_idx = (short)ret;
                    }
                    sub_chr_effect_req_chk(app, item_effect_no_tbl[(int)app.have_item_list[i_idx]][0], (int)app.btl_act_que_tbl[0], app.btl_tag_set_tbl[i], 68 + app.btl_req_wait_time[app.btl_tag_set_tbl[i]], 0, 1);
                    app.skl_effect_on = true;
                    app.ambient_light_chg_tim = KEY_DIR_6;
                }
            }
            app.not_flip_cnt = 3;
        }
        else
        {
            app.btlaniTime = 0;
        }
        // The log uses the Japanese or English item name table according to the language flag.
        if (japan)
        {
            btl_msg_log_set(app, item_nam_tbl[(int)app.have_item_list[i_idx]], "", -1);
        }
        else
        {
            btl_msg_log_set(app, e_item_nam_tbl[(int)app.have_item_list[i_idx]], "", -1);
        }
    }
    /// <summary>
    /// Returns the effect index 122 plus character id for a player slot (id 2 gives 124) and -1 for
    /// any enemy slot.
    /// </summary>
    private int get_eishou_efe(GameLib app, int chr_idx)
    {
        int efe_idx = -1;
        if (chr_idx < (int)app.btl_ply_max)
        {
            efe_idx = 122 + (int)app.scr_hensu[1211 + chr_idx];
        }
        return efe_idx;
    }
    /// <summary>
    /// Handles the escape command over two phases. The first branch runs while the acting fighter's
    /// flags share no bits with KEY_DIR_10 and decides the outcome. Later calls take the else
    /// branch, which counts btlaniTime down and fades the party when the escape succeeded.
    /// </summary>
    private void btl_escape_set(GameLib app, int mode)
    {
        int i;
        if ((app.btl_chr_flg[app.btl_act_que_tbl[0]] & KEY_DIR_10) == 0)
        {
            // Escape succeeds when btl_esc_flg is set or mode is non-zero. Rewards are zeroed,
            // per-fighter flags cleared and the battle marked ended.
            if (app.btl_esc_flg || mode != 0)
            {
                string btl_log = "";
                app.btl_mst_max = 0;
                app.btl_get_exp = 0;
                app.btl_get_gold = 0;
                app.get_item_cnt = 0;
                app.mayose_btl_num = 0;
                app.btl_get_exp_bonus = app.btl_get_gold_bonus = app.btl_get_skill_point_bonus = 0;
                for (i = 0; i < (int)app.btl_chr_max; i++)
                {
                    app.btl_chr_flg[app.btl_act_que_tbl[i]] = 0;
                    // Only the bits outside mask 0x72bffbfb survive in btl_chr_flg2.
                    app.btl_chr_flg2[app.btl_act_que_tbl[i]] &= (int)~0x72bffbfb;
                    if (i < (int)app.btl_ply_max)
                    {
                        int chr_idx = (int)app.scr_hensu[1211 + i];
                        Vector3 pos;
                        // Only living players with a scene object move, and only in mode 0. They
                        // turn to face the other way if not already turned (negated x scale for
                        // the body and any of the three child objects), then slide 5 units toward
                        // negative x.
                        if (btl_chr_hp_get(app, i) > 0 && GSYS.cobj_data_obj[(int)app.scr_hensu[1211 + i]] != null && mode == 0)
                        {
                            pos = GSYS.cobj_data_obj[(int)app.scr_hensu[1211 + i]].transform.position;
                            pos.x = pos.x - 5;
                            if (btl_vector_flg_chk(app, i) == 0)
                            {
                                app.btl_chr_vector[i] = 1;
                                M_postScale((int)app.scr_hensu[1211 + i], app.btl_chr_scale[i, 0] * -1, app.btl_chr_scale[i, 1], app.btl_chr_scale[i, 2]);
                                for (int j = 0; j < 3; j++)
                                {
                                    if (GSYS.cobj_data_obj[KEY_DIR_19 + (int)app.scr_hensu[1211 + i] * 3 + j] != null)
                                    {
                                        btl_nakama_scale_reset(app, (int)app.scr_hensu[1211 + i] * 3 + j, i, app.btl_chr_scale[i, 0] * -1, app.btl_chr_scale[i, 1], app.btl_chr_scale[i, 2]);
                                    }
                                }
                            }
                            btl_chr_trans_req_set(app, i, pos, 20f, KEY_DIR_6, 0);
                            for (int j = 0; j < 3; j++)
                            {
                                if (GSYS.cobj_data_obj[KEY_DIR_19 + (int)app.scr_hensu[1211 + i] * 3 + j] != null)
                                {
                                    pos = GSYS.cobj_data_obj[KEY_DIR_19 + (int)app.scr_hensu[1211 + i] * 3 + j].transform.position;
                                    pos.x = pos.x - 5;
                                    btl_chr_trans_req_set(app, KEY_DIR_10 + (int)app.scr_hensu[1211 + i] * 3 + j, pos, 20f, KEY_DIR_6, 0);
                                }
                            }
                        }
                        // Object 3, when present, is moved 5 units the same way once for each
                        // player slot.
                        if (GSYS.cobj_data_obj[3] != null)
                        {
                            pos = GSYS.cobj_data_obj[3].transform.position;
                            pos.x = pos.x - 5;
                            btl_chr_trans_req_set(app, KEY_DIR_9, pos, 20f, KEY_DIR_6, 0);
                        }
                    }
                }
                // Bit 8 marks a successful escape; the fade and the countdown timing below key off
                // it.
                app.btl_chr_flg[app.btl_act_que_tbl[0]] |= 8;
                if (mode == 0)
                {
                    if (japan)
                    {
                        if (app.btl_ply_max != 1)
                        {
                            btl_log = $"{get_chr_name(app, app.scr_hensu[1211 + app.btl_act_que_tbl[0]])}たちは";
                        }
                        else
                        {
                            btl_log = $"{get_chr_name(app, app.scr_hensu[1211 + app.btl_act_que_tbl[0]])}は";
                        }
                        btl_msg_log_set(app, btl_log, "逃げ出した", 60);
                    }
                    else
                    {
                        if (app.btl_ply_max != 1)
                        {
                            btl_log = $"{get_chr_name(app, app.scr_hensu[1211 + app.btl_act_que_tbl[0]])} and party";
                        }
                        else
                        {
                            btl_log = $"{get_chr_name(app, app.scr_hensu[1211 + app.btl_act_que_tbl[0]])}";
                        }
                        btl_msg_log_set(app, btl_log, $" fled!", 60);
                    }
                }
                efe_all_reset(0, 0);
                app.sftKeyChg = 0;
                app.sftKeyChg2 = 0;
                app.battle_flg = false;
                app.battle_end_flg = true;
            }
            else
            {
                // On failure, bit KEY_DIR_2 is set so the countdown sends the fighter to phase 5
                // instead of phase KEY_DIR_2, and a fixed failure message is logged.
                app.btlaniTime = 0;
                app.btl_chr_flg[app.btl_act_que_tbl[0]] |= KEY_DIR_2;
                btl_msg_log_set(app, "", "まわりこまれた！", 60);
            }
            // In mode 0 the countdown lasts KEY_DIR_SHARP after success or one less than moji_time
            // after failure. Other modes go straight to phase KEY_DIR_2.
            if (mode == 0)
            {
                if ((app.btl_chr_flg[app.btl_act_que_tbl[0]] & 8) != 0)
                {
                    app.btlaniTime = KEY_DIR_SHARP;
                }
                else
                {
                    app.btlaniTime = (sbyte)(app.moji_time - 1);
                }
            }
            else
            {
                app.btl_pha = KEY_DIR_2;
            }
            app.moji_time = app.btlaniTime;
        }
        else
        {
            // Counts down by ply_speed per call and clamps at 0 before choosing the next phase.
            app.btlaniTime -= (short)(1f * ply_speed);
            if (app.btlaniTime <= 0)
            {
                app.btlaniTime = 0;
                app.btl_pha = KEY_DIR_2;
                if ((app.btl_chr_flg[app.btl_act_que_tbl[0]] & KEY_DIR_2) != 0)
                {
                    app.btl_pha = 5;
                    app.btl_chr_flg[app.btl_act_que_tbl[0]] &= (int)~0x00000010;
                    app.btl_chr_flg[app.btl_act_que_tbl[0]] &= (int)~0x00000004;
                }
            }
            if ((app.btl_chr_flg[app.btl_act_que_tbl[0]] & 8) != 0 && mode == 0)
            {
                // Party alpha falls linearly to 0 once KEY_DIR_SHARP - btlaniTime reaches 24;
                // after 12 elapsed units alpha is 1 - 24 / 48 = 0.5.
                float alpha = 1.0f - ((1f / 48f) * ((KEY_DIR_SHARP - app.btlaniTime) * 2));
                if (alpha < 0) { alpha = 0; }
                for (i = 0; i < (int)app.btl_ply_max; i++)
                {
                    g3d_col_set_chr(app, (int)app.btl_chr_area[i], app.btl_chr_col[i, 0], app.btl_chr_col[i, 1], app.btl_chr_col[i, 2], alpha, 0);
                }
            }
        }
    }
}

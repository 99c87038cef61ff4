using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
#if UNITY_ANDROID
using UnityEngine.Analytics;
#elif UNITY_IPHONE
#elif UNITY_WP8
#elif UNITY_WSA_10_0
#else
#endif
#if UNITY_IPHONE
#endif

public partial class gameSystem
{
    short[][] map_monster_group_tbl = { new short[] { 0 }, new short[] { 0 } };	//[encounter area (map_emy_data)] monster groups (monster_group_tbl rows), one drawn at random
    short[][] map_area_name_tbl;
    // [map number scr_hensu[460], 0..99 (tbox_all_close)] treasure boxes kept per map: 10 each. The
    // opened bits go 16 per word from scr_hensu[481]; 1000 bits end at scr_hensu[543], below [554].
    int[] map_item_max_tbl = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Repeat(10, 100));
    static int screen_shot_timer;
	static int screen_shot_timer2;
    // Map names by map-name number (scr_hensu[421], the field number; 31 is the highest the code sets;
    // 33 = KEY_DIR_19 is what save_item_make puts in an empty save slot), and per map the area names by
    // scr_hensu[407] (blank: the map name alone).
    static string[] map_str = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Concat(System.Linq.Enumerable.Select(System.Linq.Enumerable.Range(1, 33), n => "エリア" + n), new string[] { "データなし" }));
    static string[] e_map_str = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Concat(System.Linq.Enumerable.Select(System.Linq.Enumerable.Range(1, 33), n => "Area " + n), new string[] { "No Data" }));
    static string[][] map_str_sub = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Select(System.Linq.Enumerable.Range(0, 34), n => new string[] { "" }));
	private void encounter_chk(GameLib app)
	{
		int i, j, k;
		int eme = 0, eme2 = 0;
		int gst, gx, gy;
		int kaz = 0;
		int trp = 0;
		int tj = 0;
		int umi = app.scr_flg[KEY_DIR_23] != 1 ? 0 : 1;
		int cell_map;
        int no_fly;
        int tmp, tmp2;
		int sturn = 1;
		int encoff = 8;

		if (app.scr_hensu[254] != 0)
			return;
		if (app.gchr_x[app.plyIdx] % 60 != 0 || app.gchr_y[app.plyIdx] % 60 != 0)
			return;

		if (app.scr_hensu[460] <= 0)
		{
			gx = app.gchr_x[app.plyIdx] / 60;
			gy = app.gchr_y[app.plyIdx] / 60;
			cell_map = app.map_data_put[gx][gy] & 0xffff;
		}

		j = 0;

		if (app.sys_save[KEY_SENSOR_INIT] == 1)
		{
			encoff /= 2;
			if (encoff == 0)
				encoff = 1;
		}
		else if (app.sys_save[KEY_SENSOR_INIT] == 3)
		{
			encoff *= 2;
		}
		tmp = monster_group_get(app, app.gchr_x[app.plyIdx] / app.map_cel_size, app.gchr_y[app.plyIdx] / app.map_cel_size, 0);
		if (tmp != -1 && map_mayose_dat_tbl[tmp * 2] != -1)
		{
			if (app.scr_hensu[1396 + map_mayose_dat_tbl[tmp * 2]] != 2)
			{
				if (app.scr_hensu[1396 + map_mayose_dat_tbl[tmp * 2]] == 0)
					eme = 1;
				else if (app.scr_hensu[1396 + map_mayose_dat_tbl[tmp * 2]] == 1)
					eme2 = 1;
				else if (app.scr_hensu[1396 + map_mayose_dat_tbl[tmp * 2]] == 3)
					encoff *= 2;
				else if (app.scr_hensu[1396 + map_mayose_dat_tbl[tmp * 2]] == 4)
					encoff *= 3;
			}
		}

		if (app.scr_flg[93] != 0 || all_chr_soubi_chk(app, 217, 0) != 0)
			eme = 1;

		no_fly = 0;
		if (no_fly == 9999)
			no_fly = 1;
		else
			no_fly = 0;

		if (eme == 0 && app.scr_msg_wait == 0 && app.chr_mov_flg == 0 && app.map_emy_flg != 0 &&
			app.scr_flg[KEY_DIR_23] != 2 && app.scr_flg[KEY_DIR_23] != 5 && no_fly == 0)
		{
			if (app.ply_old_x != app.gchr_x[app.plyIdx] && app.ply_old_y != app.gchr_y[app.plyIdx])
				trp = 1;
			app.enco_chk_flg = 1;
			i = gctrl_chr_idx_search(app, app.plyIdx, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], 4);
			if (i >= 0)
				tj = 1;

			if (tj == 0)
			{
				i = app.gchr_x[app.plyIdx] / app.map_cel_size;
				j = app.gchr_y[app.plyIdx] / app.map_cel_size;
				if (monster_group_get(app, i, j, 0) < 0 && umi == 0)
				{
					tj = 2;
					cell_map = 1;
					if (trp != 0)
					{
						tmp = (app.gchr_x[app.plyIdx] - app.ply_old_x) / (60 / cel_move_cnt);
						if (tmp < 0)
							tmp *= -1;
						else if (tmp == 0)
							tmp = 1;
						tmp2 = (app.gchr_y[app.plyIdx] - app.ply_old_y) / (60 / cel_move_cnt);
						if (tmp2 < 0)
							tmp2 *= -1;
						else if (tmp2 == 0)
							tmp2 = 1;
                        cell_map = tmp + tmp2;
                    }

					if (app.scr_flg[KEY_DIR_14] < KEY_DIR_2)
					{
						sturn = 0;
						for (i = 0; i < cell_map; i++)
						{
							app.scr_flg[KEY_DIR_14]++;
							sturn++;
						}
					}
					else
					{
						sturn = cell_map;
					}
				}
				if (tj == 0)
				{
					app.scr_flg[KEY_DIR_14] = 0;

					if (soubi_kouka_chk(app, -1, 76) != 0)	// 76:剣熱烈　「敵とエンカウントしにくくなる」0=解除
					{
						app.scr_hensu[471] = 0;
						app.scr_hensu[1268] = 0;
						app.scr_hensu[1253] = 0;
					}

					if (app.scr_hensu[471] > 0)
					{
						app.scr_hensu[471]--;
						if (trp != 0 && app.scr_hensu[471] > 0)
							app.scr_hensu[471]--;
					}
					else if (app.debBtlFlg == 0)
					{
						j = 0;
						gx = 0;
						gy = 1;
						if (trp != 0)
						{
							tmp = (app.gchr_x[app.plyIdx] - app.ply_old_x) / (60 / cel_move_cnt);
							if (tmp < 0)
								tmp *= -1;
							else if (tmp == 0)
								tmp = 1;
							tmp2 = (app.gchr_y[app.plyIdx] - app.ply_old_y) / (60 / cel_move_cnt);
							if (tmp2 < 0)
								tmp2 *= -1;
							else if (tmp2 == 0)
								tmp2 = 1;
                            gy = tmp + tmp2;
						}
						sturn = 0;
						for (gx = 0; gx < gy; gx++)
						{
							sturn++;
							if (app.scr_hensu[1268] == 0)
								j = 1;
							if (app.scr_hensu[1268] >= 0)
							{
								if (app.scr_hensu[1268] == 0)
									app.scr_hensu[1268] = -1;
								else
								{
									app.scr_hensu[1268] -= (short)encoff;
									if (app.scr_hensu[1268] < 0)
										app.scr_hensu[1268] = 0;
								}
							}
							app.scr_hensu[1253] -= (short)encoff;
							if (app.scr_hensu[1253] <= 0)
							{
								encounter_init(app);
								break;
							}
						}
						if (j != 0)
						{
							i = app.gchr_x[app.plyIdx] / app.map_cel_size;
							j = app.gchr_y[app.plyIdx] / app.map_cel_size;
							app.scr_hensu[478] = -1;
							if (app.scr_flg[KEY_DIR_23] == 1)
							{
								gst = sea_monster_group_get(app, i, j);
								k = srnd(app) % map_monster_group_tbl[gst].Length;
								app.scr_hensu[478] = map_monster_group_tbl[gst][k];
							}
							else if (monster_group_get(app, i, j, 0) >= 0)
							{
								gst = monster_group_get(app, i, j, 0);
								if (gst != -1)
								{
									k = srnd(app) % map_monster_group_tbl[gst].Length;
									app.scr_hensu[478] = map_monster_group_tbl[gst][k];
								}
							}
							if ((app.scr_hensu[1255] != 0 && monster_lv_chk(app, app.map_emy_data[i][j]) == 0) || all_chr_soubi_chk(app, 217, 0) != 0)
								app.scr_hensu[478] = -1;

							if (eme2 != 0)
							{
								if (app.scr_hensu[1269] == 0)
								{
									app.scr_hensu[1269] = 1;
									app.scr_hensu[478] = -1;
								}
								else
								{
									app.scr_hensu[1269] = 0;
								}
							}

							if (app.scr_hensu[478] >= 0)
							{
								efe_set(app, KEY_DIR_8, KEY_DIR_SC_UP, 0, 0, 0);
								app.map_effect_mode = 1;
								snd_req_sub(app, KEY_DIR_16, 1);
								ply_next_pos_init(app);
								kaz = 1;
							}
						}
					}
				}
			}
		}

		if (app.scr_msg_wait == 0 && app.chr_mov_flg == 0)
		{
			Update_Counter(app, 1258, sturn);
			if (app.scr_hensu[1255] > 0 && kaz == 0)
			{
				app.scr_hensu[1255] -= (short)sturn;
				if (app.scr_hensu[1255] <= 0)
				{
					set_eat_data(app, 0, KEY_DIR_23 + app.encount_off_mode);
					app.scr_hensu[1255] = 0;
					app.encount_off_mode = 0; //会心の一撃以外のエンカウントなしを解除
                    encounter_init(app);
				}
			}

			if (app.scr_hensu[1257] > 0 && kaz == 0)
			{
				app.scr_hensu[1257] -= (short)sturn;
				if (app.scr_hensu[1257] <= 0)
				{
					set_eat_data(app, 0, KEY_DIR_ALL);
					app.scr_hensu[1257] = 0;
				}
			}
		}
	}
    private void map_name_idx2_reset(GameLib app)
    {
        int idx = app.scr_hensu[407];
        map_savplace2_chk(app); //ＭＡＰ名エリア取得処理２
        if (app.scr_flg[71] == 0)
            app.map_name_idx2 = app.scr_hensu[407];
        else
            map_name_chk(app, app.scr_hensu[421], app.scr_hensu[407]);
    }

    private void map_savplace2_chk(GameLib app)
    {
        int idx_x, idx_area;

        app.scr_hensu[407] = 0;
        if (map_area_name_tbl[(int)app.scr_hensu[460]][0] != -1)
        {
            int area_no = map_stop_area_chk2(app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx]);//進入不可から安全地帯Idxを取得する 
            if (area_no != -1)
            {
                idx_area = map_area_name_tbl[(int)app.scr_hensu[460]].Length / 2;
                for (idx_x = 0; idx_x < idx_area; idx_x++)
                {
                    if (map_area_name_tbl[(int)app.scr_hensu[460]][idx_x * 2] == area_no)
                    {
                        app.scr_hensu[407] = map_area_name_tbl[(int)app.scr_hensu[460]][idx_x * 2 + 1];
                        break;
                    }
                }
            }
        }
    }

    private void map_name_chk(GameLib app, int idx, int idx2)
    {
        if (idx == 999)
        {
            idx = 0;
        }

        if (app.map_name_idx != idx || app.map_name_idx2 != idx2)
        {
            if (app.map_name_cancel == 0 && app.scr_flg[169] == 0)
            {
                app.map_name_idx = idx;
                app.map_name_idx2 = idx2;
                if (idx > 0 && idx2 >= 0)
                {
                    app.map_name_pos_x = 480;
                    app.map_name_pos_x2 = 0;
                    app.map_disp_col = 0;
                    app.map_disp_col_time = 0;
                    app.map_name_x = 79;
                    app.map_name_y = 226;
                    app.map_name_pha = 1;
                    app.map_name_cnt = KEY_DIR_SHARP;
                    app.map_name_alpha = 0;
                }
                else
                {
                    app.map_name_pha = 0;
                }
                return;
            }
        }
        app.map_name_pha = 0;
        app.map_name_idx = idx;
        app.map_name_idx2 = idx2;
        app.map_name_cancel = 0;
        app.scr_flg[169] = 0;
    }

    private void map_name_ctrl(GameLib app)
    {
        if (app.map_name_pha != 0 && app.eveChrCnt > 0)
        {
            int b, g, r;
            if (app.scr_flg[71] > 0)
            {
                app.scr_flg[71]--;
                return;
            }

            if (app.map_name_pha == 1)
            {
                if (app.map_name_cnt < KEY_DIR_20)
                {
                    app.map_name_x = app.map_name_pos_x;
                    app.map_name_pha = 2;
                    app.map_disp_col = 0xffffff;
                    app.map_disp_col_time = 14;
                    app.map_name_alpha = 100;
                }
                else
                {
                    app.map_name_x += KEY_DIR_16;
                    if (app.map_name_x > app.map_name_pos_x)
                        app.map_name_x = app.map_name_pos_x;
                    app.map_name_cnt--;
                    b = g = r = KEY_DIR_4 * app.map_disp_col_time;
                    app.map_disp_col = (b << KEY_DIR_2 | g << 8 | r) | 0;
                    app.map_disp_col_time++;
                    app.map_name_alpha += 10;
                    if (app.map_name_alpha > 100)
                        app.map_name_alpha = 100;
                }
            }
            else if (app.map_name_pha == 2)
            {
                if (app.map_name_cnt < 14)
                    app.map_name_pha = 3;
                else
                    app.map_name_cnt--;
            }
            else if (app.map_name_pha == 3)
            {
                if (app.map_name_cnt < 0)
                {
                    app.map_name_pha = 0;
                    app.map_disp_col = 0x000000;
                }
                else
                {
                    app.map_name_x -= KEY_DIR_16;
                    app.map_name_cnt--;
                    b = g = r = KEY_DIR_4 * app.map_disp_col_time;
                    app.map_disp_col = (b << KEY_DIR_2 | g << 8 | r) | 0;
                    app.map_disp_col_time--;
                    if (app.map_name_cnt < 10)
                    {
                        app.map_name_alpha -= 10;
                        if (app.map_name_alpha < 0)
                            app.map_name_alpha = 0;
                    }
                }
            }
            if (app.map_name_pha != 0)
            {
                map_name_draw(app, app.map_name_idx, app.map_name_x, 0, app.map_name_y, app.map_name_idx2);
                app.map_rewrite_flg = 1;
            }
        }
        else if (!Scr_lock_chk(app))
        {
            int name_idx2;
            if (app.worpFlg == 0 || app.worpFlg >= 3)
            {
                name_idx2 = app.scr_hensu[407];
                map_savplace2_chk(app);
                if (app.map_name_idx != app.scr_hensu[421] || name_idx2 != app.scr_hensu[407])
                {
                    map_name_chk(app, app.scr_hensu[421], app.scr_hensu[407]);
                }
            }
        }
    }
    private void map_name_draw(GameLib app, int idx, int x, int x2, int y, int idx2)
    {
        if (screen_shot_timer > 0 || screen_shot_timer2 > 0)
            return;
        __setColor(app, 0xffffff);
        fillRectRGB(480 - (x >> 1), y, (x >> 1), 2, 0xffffff | (255 * (app.map_name_alpha) / 100 & 255) << KEY_DIR_10, 0, 1);
        fillRectRGB(480, y, (x >> 1), 2, 0xffffff | (255 * (app.map_name_alpha) / 100 & 255) << KEY_DIR_10, 0, 1);
        fillRectRGB(480 - (x >> 1), y + KEY_DIR_30 + 4, (x >> 1), 2, 0xffffff | (255 * (app.map_name_alpha) / 100 & 255) << KEY_DIR_10, 0, 1);
        fillRectRGB(480, y + KEY_DIR_30 + 4, (x >> 1), 2, 0xffffff | (255 * (app.map_name_alpha) / 100 & 255) << KEY_DIR_10, 0, 1);
        __setColor(app, 0x000000);
        fillRectRGB(480 - (x >> 1), y + 2, (x >> 1), 2, (0x000000 | 255 * (app.map_name_alpha) / 100 & 255) << KEY_DIR_10, 0, 1);
        fillRectRGB(480, y + 2, (x >> 1), 2, (0x000000 | 255 * (app.map_name_alpha) / 100 & 255) << KEY_DIR_10, 0, 1);
        fillRectRGB(480 - (x >> 1), y + KEY_DIR_30 + 2 + 4, (x >> 1), 2, (0x000000 | 255 * (app.map_name_alpha) / 100 & 255) << KEY_DIR_10, 0, 1);
        fillRectRGB(480, y + KEY_DIR_30 + 2 + 4, (x >> 1), 2, (0x000000 | 255 * (app.map_name_alpha) / 100 & 255) << KEY_DIR_10, 0, 1);


        if (app.map_name_cnt >= 1)
        {
            int i;
            string map_name;
            string str;
            int col_time = app.map_disp_col_time;
            __setColor(app, app.map_disp_col);
            setHutiColor(app, 0x000000);
            if (col_time >= 14)
                col_time = KEY_DIR_SC_DN;
            if (japan)
                str = map_str[idx] + " " + map_str_sub[idx][idx2];
            else
                str = e_map_str[idx] + " " + map_str_sub[idx][idx2];
            int l = str.Length;
            for (i = 0; i < l >> 1; i++)
            {
                map_name = str.Substring(i, 1);
                drawString_sub(app, map_name, 480 + (i * KEY_DIR_10 - (l - 1) * KEY_DIR_SC_UP) * col_time / 14, 234, 5);
                map_name = str.Substring(l - i - 1, 1);
                drawString_sub(app, map_name, 480 + ((l - i - 1) * KEY_DIR_10 - (l - 1) * KEY_DIR_SC_UP) * col_time / 14, 234, 5);
            }
            if ((l & 1) != 0)
            {
                map_name = str.Substring(l >> 1, 1);
                drawString_sub(app, map_name, 480, 234, 5);
            }
        }
    }
    private void map_chr_img_free(GameLib app)
    {
        image_delete(app, 0);
        image_delete(app, KEY_DIR_SC_UP);
        image_delete(app, KEY_DIR_SC_DN);
        image_delete(app, 14);
        image_delete(app, KEY_DIR_1);
        image_delete(app, KEY_DIR_2);
    }
    private void map_chr_img_set(GameLib app, int map_num)
    {
        image_ptn_set_name_png(app, "set", 0, null, -1, 2, KEY_ALL_WORK_IDX);
        image_ptn_set_name_png(app, "set1", KEY_DIR_SC_UP, null, -1, KEY_DIR_7, KEY_ALL_WORK_IDX);
        image_ptn_set_name_png(app, "set1", KEY_DIR_SC_DN, null, -1, KEY_DIR_13, KEY_ALL_WORK_IDX);
    }
    private void have_item_list_init(GameLib app)
    {
        int i, k, tmp;
        app.scr_hensu[1498] = (short)(tmp = 0);
        k = tmp;
        for (i = 0; i < 220; i++)
        {
            if (app.scr_flg[720 + i] != 0 && (item_dat_tbl[i][0] & 176) != 0)
            {
                app.scr_hensu[1499 + k] = (short)i;
                app.scr_hensu[1498]++;
                k++;
            }
        }

        for (i = 0; i < 89; i++)
        {
            if (app.scr_flg[600 + i] != 0)
            {
                app.scr_hensu[1499 + k] = (short)(i + 220);
                app.scr_hensu[1498]++;
                k++;
            }
        }
    }
    private int have_item_list_chk(GameLib app, int item_no)
    {
        int i, ret = 0;

        for (i = 0; i < app.scr_hensu[1498]; i++)
        {
            if (app.scr_hensu[1499 + i] == item_no)
            {
                ret = 1;
                break;
            }
        }
        return ret;
    }
    private void have_item_list_add(GameLib app, int item_no)
    {
        if (app.scr_hensu[1498] < 450)
        {
            int m = app.scr_hensu[1498];
            app.scr_hensu[1499 + m] = (short)(item_no);
            app.scr_hensu[1498]++;
        }
    }
    private void have_item_list_reset(GameLib app)
    {
        int i, j, k, tmp;
        short[] tmp_item_list = new short[310];

        j = tmp = 0;
        for (i = 0; i < app.scr_hensu[1498]; i++) 
        {
            if (app.scr_hensu[1499 + i] < 220)
            {
                k = app.scr_flg[720 + app.scr_hensu[1499 + i]];
            }
            else
            {
                k = app.scr_flg[600 + (app.scr_hensu[1499 + i] - 220)];
            }
            if (k > 0)
            {
                tmp_item_list[j] = app.scr_hensu[1499 + i];
                j++;
            }
        }
        for (i = 0; i < j; i++) 
        {
            app.scr_hensu[1499 + i] = tmp_item_list[i];
        }
        app.scr_hensu[1498] = (short)(j);
    }
    private void item_list_make(GameLib app, int item_grp)
    {
        app.have_item_list_max = 0;

        item_list_make_sub(app, item_grp);
    }
    private void item_list_make_sub(GameLib app, int item_grp)
    {
        int i, j, m;
        short tmp;
        if (item_grp == 0)
        {
            for (i = 0; i < 80; i++)
            {
                if (app.scr_flg[720 + i] > 0)
                {
                    app.have_item_list[(tmp = app.have_item_list_max)] = (short)i;
                    app.have_item_list_max++;
                }
            }
        }
        else if (item_grp == 4)
        {
            for (i = 0; i < 89; i++)
            {
                if (app.scr_flg[600 + i] != 0)
                {
                    app.have_item_list[(tmp = app.have_item_list_max)] = (short)(i + 220);
                    app.have_item_list_max++;
                }
            }
        }
        else if (item_grp == 3)
        {
            for (i = 190; i < 220; i++)
            {
                if (app.scr_flg[720 + i] > 0)
                {
                    app.have_item_list[(tmp = app.have_item_list_max)] = (short)i;
                    app.have_item_list_max++;
                }
            }
        }
        else if (item_grp == 1) //武器屋
        {
            for (i = 0; i < get_now_wep_have_max(app); i++)
            {
                if (app.scr_hensu[1860 + i] != -1)
                {
                    app.shop_item_list[(tmp = app.have_item_list_max)] = (short)i;
                    app.have_item_list_max++;
                }
            }
            wep_sort_list(app, app.shop_item_list, 0, app.have_item_list_max);
            for (i = 0; i < app.have_item_list_max; i++)
            {
                app.have_item_list[i] = (short)((app.scr_hensu[1860 + (int)app.shop_item_list[i]] & 0xff) + 80);
                app.shop_price_list[i] = 0;
            }
        }
        else
        {
            m = item_base_tbl[item_grp];
            j = item_base_tbl[item_grp + 1];
            for (i = m; i < j; i++)
            {
                if (app.scr_flg[720 + i] != 0)
                {
                    app.have_item_list[app.have_item_list_max] = (short)i;
                    app.have_item_list_max++;
                }
            }
        }
    }
    private void Update_Counter(GameLib app, int idx, int data)
	{
		int tmp;
		switch (idx)
		{
			case 1258: //スクリーンショットカウンター用（歩数共有）
				sint_add(app, app.scr_hensu, 1258, data);
				tmp = sint_get(app, app.scr_hensu, 1258);
				if (tmp >= 99999999)
					sint_set(app, app.scr_hensu, 1258, 99999999);
				break;
			case 1260: //スクリーンショットカウンター用（歩数共有）
				sint_add(app, app.scr_hensu, 1260, data);
				tmp = sint_get(app, app.scr_hensu, 1260);
				if (tmp >= 99999999)
					sint_set(app, app.scr_hensu, 1260, 99999999);
				break;
			case 1262: //スクリーンショットカウンター用（歩数共有）
				sint_add(app, app.scr_hensu, 1262, data);
				tmp = sint_get(app, app.scr_hensu, 1262);
				if (tmp >= 99999999)
					sint_set(app, app.scr_hensu, 1262, 99999999);
				break;
			case 1168:	//倒した敵の総数
				sint_add(app, app.scr_hensu, 1168, data);
				tmp = sint_get(app, app.scr_hensu, 1168);
				if (tmp >= 99999999)
					sint_set(app, app.scr_hensu, 1168, 99999999);
				break;
			case 1173:	//バトル最大連勝数
				if (data > app.scr_hensu[1173])
				{
					app.scr_hensu[1173] = (short)data;
					if (app.scr_hensu[1173] >= 9999)
						app.scr_hensu[1173] = 9999;
				}
				break;
			case 1170:	//バトル連勝数
				if (data > app.scr_hensu[1170])
				{
					app.scr_hensu[1170] = (short)data;
					if (app.scr_hensu[1170] >= 9999)
						app.scr_hensu[1170] = 9999;
				}
				break;
			case 1264: //所持金最大金額
				if (data > 999999999)
					data = 999999999;
				tmp = sint_get(app, app.scr_hensu, 1264);
				if (data > tmp)
				{
					sint_set(app, app.scr_hensu, 1264, data);
				}
				break;
			case 1171: //最大討伐ボーナス金額
				if (data > 999999999)
					data = 999999999;
				if (data > sint_get(app, app.scr_hensu, 1171))
				{
					sint_set(app, app.scr_hensu, 1171, data);
				}
				break;
			case 1267: //アイテム取得数　２回目以降
				app.scr_hensu[1267] += (short)data;
				if (app.scr_hensu[1267] >= 9999)
					app.scr_hensu[1267] = 9999;
				break;
            case 928: //クリア
                sint_add(app, app.scr_hensu, 928, data);
                tmp = sint_get(app, app.scr_hensu, 928);
                if (tmp >= 99999999)
                    sint_set(app, app.scr_hensu, 928, 99999999);
                break;
            case 1234: //２週目以降に与えたダメージ
                sint_add(app, app.scr_hensu, 1234, data);
                tmp = sint_get(app, app.scr_hensu, 1234);
                if (tmp >= 99999999)
                    sint_set(app, app.scr_hensu, 1234, 99999999);
                break;
            case 1236:	//２週目以降に受けたダメージ
                sint_add(app, app.scr_hensu, 1236, data);
                tmp = sint_get(app, app.scr_hensu, 1236);
                if (tmp >= 99999999)
                    sint_set(app, app.scr_hensu, 1236, 99999999);
                break;
            case 1246: //２週目以降に倒した敵の総数
                sint_add(app, app.scr_hensu, 1246, data);
                tmp = sint_get(app, app.scr_hensu, 1246);
                if (tmp >= 99999999)
                    sint_set(app, app.scr_hensu, 1246, 99999999);
                break;
            case 1198:	//死んだ回数
                app.scr_hensu[1198] += (short)data;
                if (app.scr_hensu[1198] >= 9999)
                    app.scr_hensu[1198] = 9999;
                break;
            case 1210: //使った魔法の総数
                app.scr_hensu[1210] += (short)data;
                if (app.scr_hensu[1210] >= 9999)
                    app.scr_hensu[1210] = 9999;
                break;
            case 1200:	//全体レベル
                app.scr_hensu[1200] += (short)data;
                if (app.scr_hensu[1200] >= 108)
                    app.scr_hensu[1200] = 108;
                break;
            case 1199:
                app.scr_hensu[1199] += (short)data;
                if (app.scr_hensu[1199] >= 0)
                    app.scr_hensu[1199] = 0;
                break;
            case 927:	//Analytics発生判定
                app.scr_hensu[927] += (short)data;
                if (app.scr_hensu[927] >= KEY_DIR_ANA_ALL)
                    app.scr_hensu[927] = KEY_DIR_ANA_ALL;
                break;
            case 924:
                app.scr_hensu[924] += (short)data;
                if (app.scr_hensu[924] >= 9999)
                    app.scr_hensu[924] = 9999;
                break;
            case 1209: //最大魔法回数
                if (app.scr_hensu[1209] < data)
                {
                    app.scr_hensu[1209] = (short)data;
                    if (app.scr_hensu[1209] >= 99)
                        app.scr_hensu[1209] = 99;
                }
                break;
            case 3750: //タワー進行状況
                app.scr_hensu[3750] += (short)data;
                if (app.scr_hensu[3750] >= 999)
                    app.scr_hensu[3750] = 999;
                break;
		}

		trophy_data_chk(app, idx);
	}
    private void trophy_data_chk(GameLib app, int idx)
    {
        int i, whs, hanm;
        long tmp2;
        int[] hanteidx = { 1258, 1260, 1262, 1173, 1170, 1246, 1264, 1171, 1267, 1240, 1166, 1239 };
        if (idx == -1)
        {
            whs = hanteidx.Length;
        }
        else
        {
            whs = 1;
        }
        for (i = 0; i < whs; i++)
        {
            if (idx == -1)
            {
                hanm = hanteidx[i];
            }
            else
            {
                hanm = idx;
            }
            tropy_data_analytics_achivement_init(app);
            switch (hanm)
            {
                case 1258: //スクリーンショットカウンター用（歩数共有）

                    tmp2 = sint_get(app, app.scr_hensu, 1258);

                    tropy_data_analytics_achivement_req(app, hanm, 160);
                    if (tmp2 >= 50000)
                        app.scr_flg[160] = 3;
                    else if (tmp2 >= 25000)
                        app.scr_flg[160] = 2;
                    else if (tmp2 >= 5000)
                        app.scr_flg[160] = 1;
                    break;
                case 1260: //スクリーンショットカウンター用（歩数共有）
                    tmp2 = sint_get(app, app.scr_hensu, 1260);
                    break;
                case 1262: //スクリーンショットカウンター用（歩数共有）

                    tmp2 = sint_get(app, app.scr_hensu, 1262);
                    break;
                case 1264: //所持金最大金額
                    tmp2 = slong_get(app, app.scr_hensu, 1264);

                    tropy_data_analytics_achivement_req(app, hanm, 163);
                    if (tmp2 >= 20000)
                        app.scr_flg[163] = 3;
                    else if (tmp2 >= 8000)
                        app.scr_flg[163] = 2;
                    else if (tmp2 >= 3000)
                        app.scr_flg[163] = 1;
                    break;
                case 1267: //アイテム取得数　２回目以降

                    tmp2 = app.scr_hensu[1267];

                    tropy_data_analytics_achivement_req(app, hanm, 161);
                    if (tmp2 >= 150)
                        app.scr_flg[161] = 3;
                    else if (tmp2 >= 100)
                        app.scr_flg[161] = 2;
                    else if (tmp2 >= 50)
                        app.scr_flg[161] = 1;
                    break;
                case 1173: //バトル最大連勝数
                    tmp2 = app.scr_hensu[1173];

                    tropy_data_analytics_achivement_req(app, hanm, 162);
                    if (tmp2 >= 50)
                        app.scr_flg[162] = 3;
                    else if (tmp2 >= 30)
                        app.scr_flg[162] = 2;
                    else if (tmp2 >= 15)
                        app.scr_flg[162] = 1;
                    break;
                case 1170: //バトル連勝数
                    tmp2 = app.scr_hensu[1170];
                    break;
                case 1171: //最大討伐ボーナス金額
                    tmp2 = sint_get(app, app.scr_hensu, 1171);
                    break;
                case 1240:
                    tmp2 = sint_get2(app, app.scr_hensu, 1240, 1241, 1242);
                    break;
                case 1239:
                    tmp2 = app.scr_hensu[1239];

                    tropy_data_analytics_achivement_req(app, hanm, 164);
                    if (tmp2 >= 50)
                        app.scr_flg[164] = 3;
                    else if (tmp2 >= KEY_MANUVA)
                        app.scr_flg[164] = 2;
                    else if (tmp2 >= 11)
                        app.scr_flg[164] = 1;
                    break;
                case 1210: //使った魔法の回数

                    tmp2 = app.scr_hensu[1210];

                    tropy_data_analytics_achivement_req(app, hanm, 165);
                    if (tmp2 >= 50)
                        app.scr_flg[165] = 2;
                    else if (tmp2 >= KEY_MANUVA)
                        app.scr_flg[165] = 1;
                    break;
                case 1209: //最大魔法回数
                    tmp2 = app.scr_hensu[1209];

                    tropy_data_analytics_achivement_req(app, hanm, 166);
                    if (tmp2 >= 20)
                        app.scr_flg[166] = 2;
                    else if (tmp2 >= 10)
                        app.scr_flg[166] = 1;
                    break;
                case 1246: //２週目以降に倒した敵の総数
                    tmp2 = sint_get(app, app.scr_hensu, 1246);
                    break;
                case 1166:
                    tmp2 = sint_get(app, app.scr_hensu, 1166);
                    break;
                default:
                    break;
            }

            tropy_data_analytics_achivement_exec(app);
        }
    }
    private void tropy_data_analytics_achivement_init(GameLib app)
    {
        trppy_data_ana_ach_hidx = -1;
        trppy_data_ana_ach_fmem = -1;
    }
    private void tropy_data_analytics_achivement_req(GameLib app, int hidx, int fidx)
    {
        trppy_data_ana_ach_hidx = hidx;
        trppy_data_ana_ach_fidx = fidx;
        trppy_data_ana_ach_fmem = app.scr_flg[fidx] & 0xff;
    }
    private void tropy_data_analytics_achivement_exec(GameLib app)
    {
        tropy_data_achivement_exec(app);
    }
}

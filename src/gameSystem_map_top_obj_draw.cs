using UnityEngine;
using System;
using System.IO;
using UnityEngine.UI;


#if USING_FBX
#endif

/// <summary>
/// ゲーム基本システム
/// </summary>
public partial class gameSystem {
	/// <summary>
	/// マップ全体画像描画
	/// </summary>
	/// <param name="app">アプリケーションのシステム情報</param>
	private void map_top_obj_draw(GameLib app)
	{
		
		int idx, i;
		int set_x = 0,set_y = 0, set_ptn = 0;
		int set_no;
		int cnt;
		int spdx = 0, spdy = 0;
		int[] wind_spd_tbl = { -32767, 0, 32767 };
		int wind_add;
		int l, j;
		int timer, Dtimer;
		int[] out_ptn = new int[3];

		if (app.map_top_obj_on != 0 && app.scr_flg[139] == 0)
		{

			if (app.rireki_disp_flg == 0)
			{

				// 岩盤
				app.map_top_obj_make_time++;
				if (app.map_top_obj_type == 0 || app.map_top_obj_type == 3)
				{
					if ((app.map_top_obj_make_time% 600) == 0 && app.scr_flg[182] == 0)
					{
						if (app.map_top_obj_type == 3 && app.map_top_obj_mode == 0 && (srnd(app)%100) < KEY_DIR_16 && !Scr_lock_chk(app) && app.scr_msg_wait == 0)
						{
							app.map_top_obj_mode = 1;
						}
						
						if ((app.map_top_obj_type == 0 || app.map_top_obj_mode == 0))
						{
							set_no = (srnd(app) & 7);

							set_ptn = top_obj_make_tbl[set_no, 1] + srnd(app) %3;

							if (layer_zoom[1] != 1.0f || zoom_normal_flg != 0)
							{
								set_x = app.scr_x - screen_width/2 + top_obj_make_tbl[set_no, 0]*2 + srnd(app) % KEY_ALL_WORK_IDX - 60;
								set_y = app.scr_y - 320 - get_ptn_height(app,set_ptn)*2;
							}
							else
							{
								set_x = app.scr_x + top_obj_make_tbl[set_no, 0] + srnd(app) % KEY_ALL_WORK_IDX - 60;
								set_y = app.scr_y - get_ptn_height(app,set_ptn)*2;
							}

							map_top_obj_make(app,0,set_x * 65535,set_y * 65535, set_ptn,top_obj_make_tbl[set_no, 2], top_obj_make_tbl[set_no, 3]);
						}
					}
					if (app.map_top_obj_type == 3 && app.map_top_obj_mode >= 1)
					{
						if (app.map_top_obj_mode == 3)
						{
							app.map_top_obj_sub_time++;
							if (app.map_top_obj_sub_time >= KEY_DIR_6)
							{
								app.map_top_obj_mode = 0;
								app.map_top_obj_sub_time = 0;
							}

						}
						else
						if (app.map_top_obj_mode == 1)
						{
							app.map_top_obj_sub_time++;
							if (app.map_top_obj_sub_time >= 10)
							{
								app.map_top_obj_mode = 2;
								app.map_top_obj_sub_time = 0;
							}
						}
						else
						if (app.map_top_obj_mode == 2)
						{
							if (Scr_lock_chk(app) || app.scr_msg_wait != 0)
							{
								app.map_top_obj_mode = 3;
								app.map_top_obj_sub_time = 0;

							}
							else
							if ((app.map_top_obj_make_time % 300) == 0 && (srnd(app) % 100) < KEY_DIR_26)
							{
								app.map_top_obj_mode = 3;
								app.map_top_obj_sub_time = 0;
							}
							if ((app.map_top_obj_make_time % 5) == 0)
							{
								set_ptn = (app.map_top_obj_make_time % 10);

								cnt = KEY_DIR_10;

								for(idx = 0;idx < cnt;idx++)
								{
									set_x = -screen_ofx - screen_width/2 + ((screen_width + screen_width/2)/cnt)*idx + srnd(app)%KEY_DIR_6 - 10 - ((screen_width + screen_width/2)/cnt)/10*set_ptn;
									set_y = -screen_ofy - KEY_DIR_ANA_ALL + srnd(app)%KEY_DIR_16;

									set_no = map_top_obj_make(app, 3, set_x * 65535, set_y * 65535, -1, (KEY_DIR_6 - (srnd(app) % KEY_DIR_6 - 10)) * 65535, (KEY_DIR_26 - (srnd(app) % KEY_DIR_6 - 10)) * 65535);

									if (set_no >= 0)
									{
										app.map_top_obj_work[set_no] = (190 + 140);
									}
								}

							}
						}

					}
				}
				else
				if (app.map_top_obj_type == 2)
				{
					if ((app.map_top_obj_make_time% 600) == 0)
					{
						set_no = (srnd(app) & 7) + 8;

						set_ptn = top_obj_make_tbl[set_no, 1] | ((srnd(app) & 7) << KEY_DIR_10);
						if (layer_zoom[1] != 1.0f || zoom_normal_flg != 0)
						{
							set_x = app.scr_x - screen_width/2 + top_obj_make_tbl[set_no, 0]*2 + srnd(app) % KEY_ALL_WORK_IDX - 60;
							set_y = app.scr_y - 320 - get_ptn_height(app, set_ptn & 0xffffff);
						}
						else
						{
							set_x = app.scr_x + top_obj_make_tbl[set_no, 0] + srnd(app) % KEY_ALL_WORK_IDX - 60;
							set_y = app.scr_y - get_ptn_height(app, set_ptn & 0xffffff);
						}

						map_top_obj_make(app,2,set_x*65535,set_y*65535,set_ptn,top_obj_make_tbl[set_no,2],top_obj_make_tbl[set_no,3]);

					}

				}
			}

			//風
			wind_add = app.map_top_obj_wind * 65535;

			clip_enable_flg = false;
			
			{
				
				for (idx = 0; idx < 400; idx++)
				{
					if (app.map_top_obj_use[idx] >= 0)
					{
						if (app.map_top_obj_use[idx] == 0)
						{
							app.map_top_obj_x[idx] += app.map_top_obj_spdx[idx];
							app.map_top_obj_y[idx] += app.map_top_obj_spdy[idx];
							spdx = app.map_top_obj_x[idx] / 65535 - app.scr_x;
							spdy = app.map_top_obj_y[idx] / 65535 - app.scr_y;

							if (app.map_top_obj_mode >= 1)
							{
								app.map_top_obj_alpha[idx] -= 10;
								if (app.map_top_obj_alpha[idx] <= 0)
								{
									app.map_top_obj_alpha[idx] = 0;
								}
							}


						}
						else
						if (app.map_top_obj_use[idx] == 1)
						{
							if (app.rireki_disp_flg == 0)
							{
								app.map_top_obj_x[idx] += wind_spd_tbl[srnd(app) % 3];
								app.map_top_obj_y[idx] += srnd(app) % 3 * 65535 + app.map_top_obj_spdy[idx];

								if (app.map_top_obj_x[idx] / 65535 >= -screen_ofx && app.map_top_obj_x[idx] / 65535 < 960 + screen_ofx)
								{
									app.map_top_obj_x[idx] += wind_add;

								}
							}
							spdx = app.map_top_obj_x[idx] / 65535;
							spdy = app.map_top_obj_y[idx] / 65535;

							if (app.map_top_obj_wind != 0)
							{
								if (app.map_top_obj_x[idx] / 65535 >= 960 + screen_ofx &&
									app.map_top_obj_x[idx] / 65535 < 960 + screen_ofx + 10)
								{
									app.map_top_obj_x[idx] = (-screen_ofx) * 65535;

								}
								else
								if (app.map_top_obj_x[idx] / 65535 < -screen_ofx &&
									app.map_top_obj_x[idx] / 65535 > -screen_ofx - 10)
								{
									app.map_top_obj_x[idx] = (960 + screen_ofx - 1) * 65535;
								}
							}
						}
						else
						if (app.map_top_obj_use[idx] == 2)
						{
							if (app.rireki_disp_flg == 0)
							{
								app.map_top_obj_x[idx] += app.map_top_obj_spdx[idx];
								app.map_top_obj_y[idx] += app.map_top_obj_spdy[idx];
							}
							spdx = app.map_top_obj_x[idx] / 65535 - app.scr_x;
							spdy = app.map_top_obj_y[idx] / 65535 - app.scr_y;
						}
						else
						if (app.map_top_obj_use[idx] == 3)
						{
							app.map_top_obj_x[idx] += app.map_top_obj_spdx[idx];
							app.map_top_obj_y[idx] += app.map_top_obj_spdy[idx];
							spdx = app.map_top_obj_x[idx] / 65535;
							spdy = app.map_top_obj_y[idx] / 65535;
						}


						if (app.rireki_disp_flg == 0)
						{
							app.map_top_obj_time[idx]++;
						}

						// 画面外判定
						if(app.map_top_obj_use[idx] == 3 && (spdy >= 640 + screen_ofy || spdx >= 960 + screen_ofx) ||
						   (spdy >= screen_height + screen_height/2 || app.map_top_obj_alpha[idx] == 0))
						{
							app.map_top_obj_use[idx] = -1;

							continue;

						}
						
						if (app.map_top_obj_ptn[idx] >= 0)
						{
							if(app.map_top_obj_use[idx] == 2)
							{
								timer = (app.map_top_obj_ptn[idx] >> KEY_DIR_10) & 0xff;

								set_ptn = app.map_top_obj_ptn[idx] & 0xffffff;

								for(i = 0;i < 3;i++)
								{
									Dtimer = app.map_top_obj_time[idx] % kumo2_ctrl_tbl[timer,i,2];

									l = kumo2_ctrl_tbl[timer, i, 2];
									if (Dtimer < l / 2)
									{
										out_ptn[i] = kumo2_ctrl_tbl[timer, i, 0] + (kumo2_ctrl_tbl[timer, i, 1] - kumo2_ctrl_tbl[timer, i, 0]) * Dtimer / (l / 2);
									}
									else
									{
										Dtimer -= l / 2;
										out_ptn[i] = kumo2_ctrl_tbl[timer, i, 1] + (kumo2_ctrl_tbl[timer, i, 0] - kumo2_ctrl_tbl[timer, i, 1]) * Dtimer / (l / 2);
									}

								}

								i = app.all_idx[set_ptn];

								set_no = set_ptn * 4;

								j = kumo2_col_tbl[app.scr_hensu[460] - 1];

								SprReqSubRGB(shared_data.all_img[i], spdx - app.all_ptn[set_no + 2] * out_ptn[2] / 100 / 2, spdy - app.all_ptn[set_no + 3] * out_ptn[1] / 100 / 2,
											app.all_ptn[set_no], app.all_ptn[set_no + 1], app.all_ptn[set_no + 2], app.all_ptn[set_no + 3], 0, 0, out_ptn[2] / 100.0f, out_ptn[1] / 100.0f, 0, 0, 0, out_ptn[0], j);
							}
							else
							if(app.map_top_obj_use[idx] == 0)
							{
								draw_ptn_sub2(app,app.map_top_obj_ptn[idx],spdx,spdy,200,200,0,app.map_top_obj_alpha[idx],100,0,0,0,0,0,0);
							}
							else
							{
								draw_ptn(app,app.map_top_obj_ptn[idx],spdx, spdy);
							}

						}
					}
				}
			}

			clip_enable_flg = true;

		}

		return;
	}
	/// <summary>
	/// マップ全体画像描画
	/// </summary>
	/// <param name="app">アプリケーションのシステム情報</param>
	private void map_top_obj_draw2(GameLib app)
	{
		int i;
		int x = 0, y = 0, work;


		if (app.map_top_obj_on != 0 && app.scr_flg[139] == 0)
		{

			if (app.map_top_obj_mode == 1)
			{

				work = app.map_top_obj_sub_time / 2;

				fillRectRGB(-screen_ofx, -screen_ofy, screen_width, screen_height, (work * 10 * 255 / 100) << KEY_DIR_10, 0, 1);
			}
			else
			if (app.map_top_obj_mode == 3)
			{
				work = 0;

				if (app.map_top_obj_sub_time >= 10)
				{
					work = ((app.map_top_obj_sub_time - 10) / 2);
				}

				fillRectRGB(-screen_ofx, -screen_ofy, screen_width, screen_height, ((5-work) * 10 * 255 / 100) << KEY_DIR_10, 0, 1);

			}
			else
			if (app.map_top_obj_mode == 2)
			{
				fillRectRGB(-screen_ofx, -screen_ofy, screen_width, screen_height, 127 << 24, 0, 1);

			}
			
			clip_enable_flg = false;


			for (i = 0; i < 400; i++)
			{
				if (app.map_top_obj_use[i] >= 0)
				{
					if (app.map_top_obj_use[i] == 3)
					{
						x = app.map_top_obj_x[i] / 65535;
						y = app.map_top_obj_y[i] / 65535;
					}
				}
			}

			clip_enable_flg = true;
		}

		return;
	}
	/// <summary>
	/// マップ全体画像位置加算
	/// </summary>
	/// <param name="app">アプリケーションのシステム情報</param>
	/// <param name="ofx">位置X加算</param>
	/// <param name="ofy">位置Y加算</param>
	private void map_top_obj_ofs_add(GameLib app, int ofx, int ofy)
	{
		int idx;

		if (app.scr_hensu[460] <= 0 && app.map_top_obj_on != 0 && app.scr_flg[139] == 0)
		{
			for (idx = 0; idx < 400; idx++)
			{
				if (app.map_top_obj_use[idx] >= 0)
				{
					if (app.map_top_obj_use[idx] == 0)
					{
						app.map_top_obj_x[idx] += ofx * 65535;
						app.map_top_obj_y[idx] += ofy * 65535;
					}
				}
			}
		}

		return;
	}
	/// <summary>
	/// エリア別画面塗りつぶし描画
	/// </summary>
	/// <param name="app">アプリケーションのシステム情報</param>
	private void top_half_draw(GameLib app)
	{
		int i, cnt;
		int area_no;

		area_no = map_stop_area_chk(app,
										app.gchr_x[app.plyIdx],
										app.gchr_y[app.plyIdx]
									);

		cnt = top_half_area_tbl.Length;

		for (i = 0; i < cnt; i++)
		{
			if (top_half_area_tbl[i][1] == app.scr_hensu[460])
			{
				if (top_half_area_tbl[i][0] < 0 || app.scr_flg[top_half_area_tbl[i][0]] != 0)
				{
					int num = top_half_area_tbl[i].Length;
					int j;
					for (j = 5; j < num; j++)
					{
						if (top_half_area_tbl[i][j] == area_no)
						{
							break;
						}
					}
					if (j < num)
					{
						shared_data.alpha_mode = (sbyte)top_half_area_tbl[i][4];
						fillRectRGB(-screen_ofx, -screen_ofy, screen_width, screen_height, (top_half_area_tbl[i][2] | (top_half_area_tbl[i][3] * 255 / 100 << KEY_DIR_10)), 0, 1);
						shared_data.alpha_mode = 0;
						break;
					}
				}
			}
		}
	}
	/// <summary>
	/// プレイヤーパターン番号取得
	/// </summary>
	/// <param name="app">アプリケーションのシステム情報</param>
	/// <param name="chr">キャラクター配列番号</param>
	/// <returns>パターン番号</returns>
	private short get_ply_ptn(GameLib app, int chr)
	{
		short ptn_no = (short)chr;
		return ptn_no;
	}
	/// <summary>
	/// アイテムアイコンパターン番号取得
	/// </summary>
	/// <param name="app">アプリケーションのシステム情報</param>
	/// <param name="item_no">アイテムテーブル番号</param>
	/// <returns>パターン番号</returns>
	private int item_icon_ptn_get(GameLib app, int item_no)
	{
		int ptn_no;

		ptn_no = get_item_icon(item_no);

		return ptn_no;
	}
	/// <summary>
	/// タイトルキラキラ初期化 
	/// </summary>
	/// <param name="app">アプリケーションのシステム情報</param>
	private void draw_title_init(GameLib app)
	{
		int i, j;
		int[] title_bg_set_x_tbl = { 200,400, 600,800};
		long r_x, r_y, r_z, r_w;
		System.DateTime date = System.DateTime.Now;

		app.title_bg_cnt = 0;
		app.title_bg_cnt2 = 0;
		app.title_bg_add = 128* 256 - 1;

		for (i = 0; i < 10; i++)
		{
			app.title_bg_use[i] = 0;
		}

		r_x = app.srnd_x[0];
		r_y = app.srnd_y[0];
		r_z = app.srnd_z[0];
		r_w = app.srnd_w[0];
		
		j = date.Millisecond % 100;

		for (i = 0; i < j; i++)
		{
			srnd(app);
		}

		for (i = 0; i < 3; i++)
		{
			app.title_bg_use[i] = 1;
			app.title_bg_x[i] = (title_bg_set_x_tbl[srnd(app) % 4] + i*KEY_DIR_16)* 65535;
			app.title_bg_y[i] = title_bg_y_tbl[srnd(app) % 4];
			app.title_bg_spd[i] = title_bg_spd_tbl[srnd(app) % 3];
		}

		app.srnd_x[0] = r_x;
		app.srnd_y[0] = r_y;
		app.srnd_z[0] = r_z;
		app.srnd_w[0] = r_w;

		return;
	}
	/// <summary>
	/// タイトル描画
	/// </summary>
	/// <param name="app">アプリケーションのシステム情報</param>
	private void draw_title(GameLib app)
	{
		int i, timer, cnt, x;
		int set_no;

		clip_enable_flg = false;
		
		SprReqSubF(shared_data.all_img[2], -88, -40, -1, -1, -1, -1, 0, 0, 1136.0f / Iget_image_width(2), 720.0f / Iget_image_height(2), 0, -1, 0, 100, 100);
		
		clip_enable_flg = true;

		set_no = 576 * 4;

		if (app.title_bg_cnt2 % 1000 == 0)
		{
			for (i = 0; i < 10; i++)
			{
				if (app.title_bg_use[i] == 0)
				{
					app.title_bg_use[i] = 1;
					app.title_bg_x[i] = screen_width * 65535;
					app.title_bg_y[i] = title_bg_y_tbl[srnd(app) % 4];
					app.title_bg_spd[i] = title_bg_spd_tbl[srnd(app) % 3];
					break;
				}

			}
		}

		app.title_bg_cnt2++;

		if (app.title_bg_cnt2 >= 30000)
		{
		    app.title_bg_cnt2 = 0;
		}

		for (i = 0; i < 10; i++)
		{
			if (app.title_bg_use[i] != 0)
			{
				SprReqSubRGB(shared_data.all_img[app.all_idx[576]], app.title_bg_x[i] / 65535, app.title_bg_y[i], app.all_ptn[set_no], app.all_ptn[set_no + 1], app.all_ptn[set_no + 2], app.all_ptn[set_no + 3], 0, 0, 1.0f , 1.0f, 0, 0, 0, 100, 16777215);

				app.title_bg_x[i] -= app.title_bg_spd[i];

				if (app.title_bg_x[i] / 65535 < -screen_ofx - app.all_ptn[set_no + 2])
				{
					app.title_bg_use[i] = 0;
				}
			}
		}

		if (app.logo_cnt != -1)
		{
			set_no = 571*4;

			app.logo_cnt++;

			cnt = 0;

			for (i = 0; i < ((app.all_ptn[set_no + 2] + (10-1)) / 10); i++)
			{
				if(app.logo_cnt > i)
				{
				
					timer = (app.logo_cnt - i) * 2;

					if (timer > 100)
					{
						cnt = i + 1;

						if (cnt * 10 >= app.all_ptn[set_no + 2])
						{
							app.logo_cnt = -1;
						}
					}
					else
					{
						x = 10;

						if (i*10 + 10 > app.all_ptn[set_no + 2])
						{
							x = app.all_ptn[set_no + 2] - i*10;
						}

						SprReqSub(shared_data.all_img[app.all_idx[571]],
									960 / 2 - app.all_ptn[set_no + 2] / 2 + i*10, -screen_ofy + 10,
									app.all_ptn[set_no] + i*10, app.all_ptn[set_no + 1],
									x, app.all_ptn[set_no + 3],
									0, 0,
									100, 100,
									0, -1, 0, timer, 100);
					}


				}
			}
			
			if (cnt > 0) {
				SprReqSub(shared_data.all_img[app.all_idx[571]],
							960 / 2 - app.all_ptn[set_no + 2] / 2, -screen_ofy + 10,
							app.all_ptn[set_no], app.all_ptn[set_no + 1],
							cnt * 10, app.all_ptn[set_no + 3],
							0, 0,
							100, 100,
							0, -1, 0, 
							100, 100);
			}

		}
		else
		{
			draw_ptn(app, 571, 480 - get_ptn_width(app, 571) / 2, -screen_ofy +10);
		}

		if(app.gamPha != 57)
		{
			_drawImageNum(app, 3, 480 - Iget_image_width(3) / 2, 610+screen_ofy);
		}
	}
	/// <summary>
	/// ゲームセーブ
	/// </summary>
	/// <param name="app">アプリケーションのシステム情報</param>
	/// <param name="timew">クリア時間</param>
	/// <param name="save_no">セーブ番号</param>
	/// <returns>成功時0以上 データサイズ、失敗時-1</returns>
	private int game_save(GameLib app, long timew, int save_no)
	{
		int i, rc, data_no;
		int flg_same_play = 1;
		int[] data_no_tbl = { 0, 5 };

		if (save_no <= 3)
		{
			data_no = data_no_tbl[0] + save_no;
		}
		else
		{
			data_no = data_no_tbl[1] + save_no - 3 - 1;
		}

		app.startGameTime = currentTimeMillis();

		app.scr_hensu[441] = (short)(timew & 0xffff);
		app.scr_hensu[442] = (short)((timew >> KEY_DIR_2) & 0xffff);
		app.scr_hensu[443] = (short)((timew >> KEY_DIR_18) & 0xffff);
		app.scr_hensu[444] = (short)((timew >> KEY_DIR_SHARP) & 0xffff);

		timew = timew / 1000;	// ms > s

		app.scr_hensu[445] = (short)(timew / 3600);

		timew = timew % 3600;

		app.scr_hensu[446] = (short)timew;

		sp_chr_save(app, app.scr_hensu[460], app.scr_hensu[461]);

		if (app.yuka_dam_ptn != -1)
		{
			app.scr_hensu[1244] = app.yuka_dam_posx;
			app.scr_hensu[1245] = app.yuka_dam_posy;
			app.scr_hensu[1243] = app.yuka_dam_ptn;
		}

		if (save_no != 3)
		{
			app.scr_hensu[926] = get_now_quest(app, app.scr_flg, 0);
		}

		for (i = 0; i < 7000; i++)
		{
			app.mem_flg[i] = app.scr_flg[i];
		}

		for (i = 0; i < 6000; i++)
		{
			app.mem_hensu[i] = app.scr_hensu[i];
		}

		if (save_no == 3)
		{
			if (app.clr_save_flg == 0)
			{
				app.mem_hensu[455] = app.scr_hensu[455] = app.gchr_object_x[app.plyIdx];
				app.mem_hensu[456] = app.scr_hensu[456] = app.gchr_object_y[app.plyIdx];
				app.mem_hensu[1271] = app.scr_hensu[1271] = app.gchr_muki[app.plyIdx];
			}
		}
		else
		{
			q_save(app, app.scr_hensu[455], app.scr_hensu[456], app.scr_hensu[1271]);
		}

		data_move_byte2byte(app.any_buff, app.scr_flg, 0, 0, 7000);
		data_move_short2byte(app.any_buff, app.scr_hensu, 7000, 0, 6000);

		rc = data_idx_save(app, app.any_buff, 2 + data_no, 0, 19000);

		if (save_no < 3 || save_no > 3)
		{
			if (app.sys_save[140] == 0 && get_have_item_num(app, 239, 0) != 0)
			{
				app.sys_save[140] = 1;
			}

			if (save_no < 3)
			{
				app.sys_save[4] = (sbyte)save_no;
			}
			else
			{
				app.sys_save[4] = (sbyte)(save_no - 1);
			}

			data_idx_save(app, app.sys_save, 0, 0, 356);

			data_idx_save_short(app, app.kakin_hensu, 6, 0, app.kakin_hensu.Length);

			if (kakin_point_henkou)
			{
				kakin_point_henkou = false;
				kakin_point_update(app);
			}
		}
		else
		if (save_no == 3 && rc > 0)
		{
			app.sys_save[KEY_DIR_3] = 1;

			data_idx_save(app, app.sys_save, 0, 0, 356);

		}

		if (rc < 0 || flg_same_play < 0)
		{
			rc = -1;
		}

		return rc;
	}
	/// <summary>
	/// ゲームロード
	/// </summary>
	/// <param name="app">アプリケーションのシステム情報</param>
	/// <param name="load_no">ロード番号</param>
	private void game_load(GameLib app, int load_no)
	{
		int i, data_no;
		int[] data_no_tbl = { 0, 5 };


		if (load_no <= 3)
		{
			data_no = data_no_tbl[0] + load_no;
		}
		else
		{
			data_no = data_no_tbl[1] + load_no - 3 - 1;
		}


		for (i = 0; i < 7000; i++)
		{
			app.mem_flg[i] = app.scr_flg[i] = 0;
		}

		for (i = 0; i < 6000; i++)
		{
			app.mem_hensu[i] = app.scr_hensu[i] = 0;
		}

		data_idx_load(app, app.any_buff, 2 + data_no, 19000);


		data_move_byte2byte(app.scr_flg, app.any_buff, 0, 0, 7000);
		data_move_byte2short(app.scr_hensu, app.any_buff, 0, 7000, 6000);

		tbox_SysGet(app);

		if (app.sys_save[140] != 0 && get_have_item_num(app, 239, 0) == 0)
		{
			item_chk(app,239,1);
		}

		item_dat_set2(app, 245, GetTicket(app));
		item_dat_set2(app, 266, app.sys_save[193]);

		rireki_trophy_housyuu_init(app);



		if (shared_data.crack_flg == 0)
		{
			app.scr_flg[KEY_DIR_15] = 0;
		}
		else
		{
			app.scr_flg[KEY_DIR_15] = 1;
		}

		app.scr_hensu[KEY_DIR_25] = 0;
		app.scr_flg[185] = 0;

		if (shared_data.crack_flg != 0)
		{
			app.scr_flg[185] = 2;
		}
		else
		if (app.sys_save[KEY_DIR_18] != 0)
		{
			app.scr_flg[185] = 1;
		}



		if (load_no < 3 || load_no > 3)
		{
			load_set(app, false);
		}
		else
		{
			for (i = 0; i < 7000; i++)
			{
				app.mem_flg[i] = app.scr_flg[i];
			}

			for (i = 0; i < 6000; i++)
			{
				app.mem_hensu[i] = app.scr_hensu[i];
			}

			load_set(app, true);
		}

		game_q_save_flg = 1;
		app.bk_layer_zoom = 0.0f;

		app.game_load_flg = 1;

		quest_clear_reset(app);
		
		trophy_data_chk(app, -1);


	}
	/// <summary>
	/// クイックセーブ状態取得
	/// </summary>
	/// <param name="app">アプリケーションのシステム情報</param>
	/// <returns>0=なし、1=あり</returns>
	private int quick_save_chk(GameLib app)
	{
		int rc = 0;
		string fn;

		fn = mem_path + string.Format ("savedata{0}", 5);

		if (System.IO.File.Exists (fn))
		{
			rc = 1;
		}
		
		return rc;
	}
	/// <summary>
	/// 右スティック半透明初期設定
	/// </summary>
	/// <param name="app">アプリケーションのシステム情報</param>
	private void cock_half_wait_init(GameLib app)
	{
		if (shared_data.key_deg != -1 || icade_move_key_on())
		{
			app.cock_half_wait = 0;
		}
		else
		{
			app.cock_half_wait = KEY_DIR_26;
			app.cock_draw_alpha = 100;
		}
	}
	/// <summary>
	/// マップ画像読み込み
	/// </summary>
	/// <param name="app">アプリケーションのシステム情報</param>
	/// <param name="type">0=in/1=out</param>
	/// <param name="idx">マップ番号</param>
	/// <param name="data">格納データ位置</param>
	/// <returns>成功時0以上 読み込みサイズ、失敗時-1</returns>
	private int map_data_read(GameLib app, int type, int idx, sbyte[] data)
	{
		int rc = -1;

		if (map_ptn_file_tbl[idx][type].Length > 0)
		{
			rc = file_read(map_ptn_file_tbl[idx][type], data, 0, 512 * 1024);
		}
		else
		{
			rc = 1;
		}

		return rc;
	}
	/// <summary>
	/// パターン切り替えボタン表示
	/// </summary>
	/// <param name="app">アプリケーションのシステム情報</param>
	/// <param name="alpha">α値</param>
	private void pad_chg_draw(GameLib app, int alpha)
	{

		int icon_scale = 100;
		int x, y;
		int ptn_width, ptn_height, diff_x = 0, diff_y = 0;

		if (app.key_pad_chg_draw != 0 && app.menu_open_flg > 0)
		{

			x = (796 + screen_ofx);
			y = (356 + screen_ofy);


			window_draw(app, x, y, 68, 68, 4, 0, 100, alpha);

			if (app.pad_chg_wait > 0)
			{
				draw_ptn_sub2(app, 159, x + 10, y + 10, 100, 100, 0, alpha, 100, 0, 0, 0, 0, 0, 0);
			}
			else
			{
				icon_scale = get_tap_icon_scale(app, 100, KEY_DIR_24);

				if (icon_scale != 100)
				{
					ptn_width = get_ptn_width(app, 158);
					ptn_height = get_ptn_height(app, 158);

					diff_x = ptn_width - ptn_width * icon_scale / 100;
					diff_y = ptn_height - ptn_height * icon_scale / 100;
				}

				draw_ptn_sub2(app, 158, x + 10, y + 10, 100 * icon_scale / 100, 100 * icon_scale / 100, 0, alpha, 100, 0, 0, 0, 0, 0, 0);

				sys_key_req(KEY_DIR_24, x, y, 68, 68, 1, 2);
			}

		}


	}
	/// <summary>
	/// パターン切り替えボタン判定
	/// </summary>
	/// <param name="app">アプリケーションのシステム情報</param>
	private void pad_chg_chk(GameLib app)
	{
		if (app.key_pad_chg_draw != 0 && app.pad_chg_wait == 0 && app.ply_next_pos_x == -1 &&
		   app.ply_next_pos_y == -1 && app.menu_open_flg == 1 && app.sys_save[KEY_DIR_17] == 0 &&
		   (app.joy & _KEY_DIR_24) != 0)
		{
			snd_req_sub(app, KEY_DIR_10, 1);

			ply_next_pos_init(app);
			GSYS.route_ctrl_init(1);

			zoom_tx = zoom_ty = -1;

			if (app.sys_save[KEY_DIR_14] <= 1)
			{
				app.sys_save[KEY_DIR_14] = (sbyte)(app.sys_save[KEY_DIR_28] + 2);
			}
			else
			{
				app.sys_save[KEY_DIR_14] = app.sys_save[62];
			}

			app.pad_chg_wait = 5;
		}
	}
	/// <summary>
	/// 食事データ初期化
	/// </summary>
	/// <param name="app">アプリケーションのシステム情報</param>
	private void eat_data_init(GameLib app)
	{
		int i;

		for (i = 0; i < app.eat_keep_data.GetLength(0); i++)
		{
			app.eat_keep_data[i, 0] = -1;
			app.eat_keep_data[i, 1] = -1;
		}

		app.eat_keep_max = 0;

		return;
	}
	/// <summary>
	/// 食事データ設定 最後食べたもの
	/// </summary>
	/// <param name="app">アプリケーションのシステム情報</param>
	/// <param name="mode">アイテムMODE</param>
	/// <param name="idx">アイテムインデックス</param>
	private void set_eat_data(GameLib app, int mode, int idx)
	{
		if (app.eat_keep_max < app.eat_keep_data.GetLength(0))
		{
			app.eat_keep_data[app.eat_keep_max, 0] = mode;
			app.eat_keep_data[app.eat_keep_max, 1] = idx;
			app.eat_keep_max++;
		}

		return;
	}
	/// <summary>
	/// アイテム入手時テクスチャ差し替え 装備時の
	/// </summary>
	/// <param name="item_no">アイテム番号</param>
	/// <returns>1=差し替え</returns>
	private int tex_fbx_chg_soubi_chk(int item_no)
	{
		int rc = 0;

		if (item_no >= 80 && item_no < (80 + 60))
		{
			if (wep_tex_chg_tbl[item_no - 80] != 0)
			{
				rc = 1;
			}
		}
		else
		if (item_no >= (80 + 60) && item_no < (80 + 60 + 50))
		{
			if (amr_tex_chg_tbl[item_no - (80 + 60)] != 0)
			{
				rc = 1;
			}
		}
		else
		if (item_no >= (80 + 60 + 50) && item_no < (80 + 60 + 50 + 30))
		{
			if (ace_fbx_name[item_no - (80 + 60 + 50)] != string.Empty)
			{
				rc = 1;
			}
		}

		return rc;
	}

	/// <summary>
	/// アイテムアイコンパターン番号取得
	/// </summary>
	/// <param name="item_no">アイテム番号</param>
	/// <returns>パターン番号</returns>
	private int get_item_icon(int item_no)
	{
		int i, j, num;

		int rc = -1;

		num = item_tokubetu_icon_tbl.Length;

		for (i = 0; i < item_icon_idx_tbl.GetLength(0); i++)
		{
			if (item_no >= item_icon_idx_tbl[i, 1] && item_no < item_icon_idx_tbl[i, 2])
			{
				rc = item_icon_idx_tbl[i, 0];

				if (item_no >= 80 && item_no < (80 + 60))
				{
					if (tex_fbx_chg_soubi_chk(item_no) != 0)
					{
						rc = rwep_icon_tbl[(i - 1)];
					}
				}
				else
				if (item_no >= (80 + 60 ) && item_no < (80 + 60 + 50))
				{
					if (tex_fbx_chg_soubi_chk(item_no) != 0)
					{
						rc = 356;
					}
				}
				else
				if (item_no < (80 + 60 + 50) || item_no >= (80 + 60 + 50 + 30))
				{
					for (j = 0; j < num; j++)
					{
						if (item_no == item_tokubetu_icon_tbl[j][0])
						{
							rc = item_tokubetu_icon_tbl[j][1];
							break;
						}
					}
				}

				break;
			}
		}

		return rc;
	}
	/// <summary>
	/// 連絡中描画
	/// </summary>
	/// <param name="app">アプリケーションのシステム情報</param>
	/// <param name="time">描画時間</param>
	/// <param name="alpha">α値</param>
	private void draw_now_loading(GameLib app, int time, int alpha)
	{
		if (app.now_loading_type == 0)
		{
			app.now_loading_type = (byte)(((System.DateTime.Now.Second / 10) % 3) + 1);
		}
		
		draw_ptn_sub2(app, KEY_DIR_17, 685, 598 + screen_ofy, 100, 100, 0, alpha, 100, 0, 0, 0, 0, 0, 0);
		
		if (app.now_loading_type == 1)
		{
			draw_ptn_sub2(app, 136, 600-(time & 1)*5, 610 + screen_ofy - KEY_DIR_26 + 10, 150, 150, 0, 100, 100, 0, 0, 0, 0, 0, 0);
		}
		else if (app.now_loading_type == 2)
		{
			draw_ptn_sub2(app, 136, 600, 610 + screen_ofy - KEY_DIR_26 + 10-(time & 1)*5, 150, 150, 0, 100, 100, 0, 0, 0, 0, 0, 0);
		}
		else
		{
			draw_ptn_sub2(app, 136, 600, 610 + screen_ofy - KEY_DIR_26, 150, 150, 0, 100, 100, 0, 0, 0, 0, time % 8 * KEY_DIR_31, 0);
		}
	}
	/// <summary>
	/// バストアップ描画
	/// </summary>
	private void msg_bup_draw(GameLib app, int x, int y, int bup_chr, int base_ptn, int face_type, int mouth_type, int tere_type, int bup_cnt, int rgb_alpha)
	{
		draw_ptn_sub2(app, base_ptn, x, y, 100, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
	}
	/// <summary>
	/// 現在のワールド番号取得
	/// </summary>
	/// <param name="app">アプリケーションのシステム情報</param>
	/// <returns>ワールド番号</returns>
	private int get_now_world(GameLib app)
	{
		return get_now_world_sub(app, -1);
	}
	/// <summary>
	/// 指定マップのワールド番号取得
	/// </summary>
	/// <param name="app">アプリケーションのシステム情報</param>
	/// <param name="map_idx">マップ番号</param>
	/// <returns>ワールド番号</returns>
	private int get_now_world_sub(GameLib app, int map_idx)
	{
		int[] world_tbl = new int[KEY_DIR_19];
		
		if (map_idx == -1)
		{
			return world_tbl[app.scr_hensu[460]];
		}
		return world_tbl[map_idx];
	}
	/// <summary>
	/// リドマップ訪問フラグ取得
	/// </summary>
	/// <param name="app">アプリケーションのシステム情報</param>
	/// <param name="mode">0=一覧、1=出発、2=到着</param>
	/// <returns>訪問フラグ</returns>
	private int world_flg_ride_map_get(GameLib app, int mode)
	{
		int rc = 0;
		int now_world;

		now_world = get_now_world(app);

		if (now_world <= 0 && world_ride_map_flg_idx_tbl[mode] != -1)
		{
			rc = app.scr_flg[world_ride_map_flg_idx_tbl[mode]];
		}

		return rc;
	}
	/// <summary>
	/// リドマップ訪問フラグ設定
	/// </summary>
	/// <param name="app">アプリケーションのシステム情報</param>
	/// <param name="mode">0=一覧、1=出発、2=到着</param>
	/// <param name="value">訪問フラグ</param>
	private void world_flg_ride_map_set(GameLib app, int mode, int value)
	{
		int now_world;

		now_world = get_now_world(app);

		if (now_world <= 0 && world_ride_map_flg_idx_tbl[mode] != -1)
		{
			app.scr_flg[world_ride_map_flg_idx_tbl[mode]] = (sbyte)value;
		}

		return;
	}
	/// <summary>
	/// リドマップ情報取得
	/// </summary>
	/// <param name="app">アプリケーションのシステム情報</param>
	/// <param name="mode">0=一覧、1=出発、2=到着</param>
	/// <param name="pos_mode">0=ワールド、1=位置X、2=位置Y</param>
	/// <returns>ワールド番号</returns>
	private short world_ride_pos_get(GameLib app, int mode, int pos_mode)
	{
		short rc = 0;
		int now_world;

		now_world = get_now_world(app);

		if (now_world <= 0)
		{
			if (pos_mode != 2)
			{
				if (world_ride_pos_idx_tbl[mode * 2 + pos_mode] != -1)
				{
					rc = app.scr_hensu[world_ride_pos_idx_tbl[mode * 2 + pos_mode]];
				}
			}
			else
			{
				if (world_ride_pos_idx_tbl[3 * 2 + mode] != -1)
				{
					rc = (short)(app.scr_flg[world_ride_pos_idx_tbl[3 * 2 + mode]] & 0x3);       // ワールド番号
				}
			}
		}

		return rc;
	}
}

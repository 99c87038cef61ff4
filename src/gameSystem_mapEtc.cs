/*
 * Loads a map as a Unity coroutine, one stage per frame, with a forced garbage collection and
 * unused-asset unload between stages. coroutine_pha tracks progress: 1 runs the asset stage, 2
 * marks the later setup, and 0 marks completion. Other coroutines fetch the hash, data and version
 * files over WWW with timeouts, write them to the storage path chosen by storage_mode, and report
 * the outcome in data_download_end_flg. Ticket counts and the purchase total are each kept in
 * several parallel arrays, and the purchase total is stored XORed with 0x0111. map_img_set loads
 * map images one stage per call, and map_img_free releases them.
 */
using UnityEngine;
using System.Collections;
using System;

public partial class gameSystem
{
	/******************************************************************************
		マップデータを読み込む
	******************************************************************************/
	public IEnumerator coroutine_map_res_read(GameLib app)
	{
		// Collect, wait for finalizers, then collect again, so objects freed by finalizers are
		// also reclaimed; UnloadUnusedAssets then drops Unity assets nothing references. The same
		// sequence recurs between stages to keep peak memory down.
		System.GC.Collect();
		System.GC.WaitForPendingFinalizers();
		System.GC.Collect();
		Resources.UnloadUnusedAssets();
		
		// Yielding 0 resumes on the next frame, so loading never blocks a single frame for long.
		yield return 0;
		
		// The asset stage runs only while the phase is 1; any other value skips straight to the
		// setup below, which forces the phase to 2.
		if (coroutine_pha == 1)
		{
			// 読み込み済みか判定する
			if (app.fldNum != app.scr_hensu[460] || app.plaNum != app.scr_hensu[461] ) 
			{
				// マップセル表示サイズを計算する（描画領域の幅から計算する）
				if( app.scr_hensu[460] <= 0 ) 
				{
					// (size + 59) / 60 is ceiling division by the 60-pixel cell, so a partial cell
					// at the edge is still drawn; e.g. width 1000 gives 1059 / 60 = 17 cells
					// covering 1020 pixels.
					app.map_put_size_x = (short)((screen_width + 59) / 60);
					app.map_put_size_y = (short)((screen_height + 59) / 60);
					app.map_cel_size = 60;
					app.map_cel_line_x=(short)((screen_width + 59) / 60);
					// The mini map size is the only value that differs between this branch and the
					// one below for fields at or below zero.
					app.mini_map_put_size_x=KEY_DIR_10;
					app.mini_map_put_size_y=KEY_DIR_10;
				}
				else 
				{
					// Same ceiling-divided cell counts as the other branch.
					app.map_put_size_x = (short)((screen_width + 59) / 60);
					app.map_put_size_y = (short)((screen_height + 59) / 60);
					app.map_cel_size = 60;
					app.map_cel_line_x=(short)((screen_width + 59) / 60);
					app.mini_map_put_size_x=KEY_DIR_SHARP;
					app.mini_map_put_size_y=KEY_DIR_SHARP;
				}
				
				mov_yuka_chk_init(app); 
				
				app.enco_chk_flg = 0; //戦闘判定小
				
				// パーツパターン・配置データ読み込み
				gctrl_map_png_set( app, app.scr_hensu[460], app.scr_hensu[461] );
				
				// Collects between loading the part images and loading the placement table.
				System.GC.Collect();
				System.GC.WaitForPendingFinalizers();
				System.GC.Collect();
				Resources.UnloadUnusedAssets();
				yield return 0;
				
				//配置マップ読み込み
				map_emy_tbl_get(app, app.scr_hensu[460], app.scr_hensu[461] );
				
				// Recording the loaded field and place here lets the next call with the same
				// scr_hensu[460] and [461] take the else branch and skip reloading.
				app.fldNum = (sbyte)app.scr_hensu[460];
				app.plaNum = (sbyte)app.scr_hensu[461];
				
				System.GC.Collect();
				System.GC.WaitForPendingFinalizers();
				System.GC.Collect();
				Resources.UnloadUnusedAssets();
				yield return 0;
				
				// The font set is chosen by the same field test used for the mini map size above.
				if( app.scr_hensu[460] <= 0 ) 
				{
					char_font_set(app, KEY_DIR_18);
				}
				else 
				{
					char_font_set(app, USER_KEY_BUTTON_MAX);
				}
				
				// Cleared after a full reload so the lighter refresh path below is not taken on
				// top of it.
				app.map_op_del_flg = false;
			}
			else 
			{
				// The map is already loaded but the flag is set, so only the font is reapplied and
				// the player speed is reset to 1.0 before the flag is cleared.
				if( app.map_op_del_flg ) 
				{
					if( app.scr_hensu[460] <= 0 ) 
					{
						char_font_set(app, KEY_DIR_18);
					}
					else 
					{
						char_font_set(app, USER_KEY_BUTTON_MAX);
					}
					
					ply_speed = 1.0f;
					
					app.map_op_del_flg = false;
				}
			}
			// Two collect-and-yield rounds end the asset stage.
			System.GC.Collect();
			System.GC.WaitForPendingFinalizers();
			System.GC.Collect();
			Resources.UnloadUnusedAssets();
			yield return 0;
			System.GC.Collect();
			System.GC.WaitForPendingFinalizers();
			System.GC.Collect();
			Resources.UnloadUnusedAssets();
			yield return 0;
		}
		
		// Set before the remaining setup, which always runs whether or not the asset stage ran.
		coroutine_pha = 2;
		
		//サブマップデータ読み込み
		app.mapNum = (app.scr_hensu[460] << 2) + app.scr_hensu[461];
		
		// Character control state is reset before the character data itself.
		gctrl_gchr_init(app);
		gchr_init(app);
		
		System.GC.Collect();
		System.GC.WaitForPendingFinalizers();
		System.GC.Collect();
		Resources.UnloadUnusedAssets();
		yield return 0;
		
		string buff;
		int scr_size;
		// The script name is a prefix chosen by japan plus a three-digit zero-padded index; index
		// 0 with japan set gives "mstr_000". file_read fills scr_data from offset 0 and returns
		// the byte count.
		buff = string.Format("{0}_{1:D3}", ((japan) ? ("mstr") : ("emstr")), 0);
		scr_size = file_read(buff, app.scr_data, 0, app.scr_data.Length);
		
		
		System.GC.Collect();
		System.GC.WaitForPendingFinalizers();
		System.GC.Collect();
		Resources.UnloadUnusedAssets();
		yield return 0;
		
		//個性シナリオ追加処理
		if (app.scr_hensu[421] != 999)
		{
			// The field's own script is appended after the common one; field 2 reads "mstr_003" at
			// offset scr_size, and scr_init then covers both parts from 0 to the new total.
			buff = string.Format("{0}_{1:D3}", ((japan) ? ("mstr") : ("emstr")), app.scr_hensu[460] + 1);
			scr_size += file_read(buff, app.scr_data, scr_size, app.scr_data.Length);
			scr_init(app, 0, scr_size);
			app.scr_hensu[251] = 3;
		}
		else
		{
			// With scr_hensu[421] at 999 nothing is appended and scr_init is not called here.
			app.scr_hensu[257] = 0;
		}
		
		effect_work_init();
		
		// Airship offsets start at zero; the branches below raise the vertical offset to 96 for
		// airship cases.
		app.air_ship_ofy = 0;
		app.air_ship_addy = 0;
		// A pending scr_flg[62] on a field at or below zero is consumed here: the airship type is
		// re-read into scr_flg[KEY_DIR_23], and effect 11 is started at (480, 320) only when
		// scr_flg[KEY_DIR_ANA_ALL4] is exactly 3.
		if (app.scr_flg[62] != 0 && app.scr_hensu[460] <= 0)
		{
			app.air_ship_ofy = 96;
			app.scr_flg[62] = 0;
			app.scr_flg[KEY_DIR_23] = (sbyte)airship_typ_get(app);
			app.scr_flg[58] = 0;
			if (app.scr_flg[KEY_DIR_ANA_ALL4] == 3)
			{
				efe_set(app, 11, 4, 480, 320, 0);
				app.scr_flg[KEY_DIR_ANA_ALL4] = 0;
			}
		} 
		
		// On field 0 the stored ride type 1 or 2 is applied to the map; type 2 also needs the
		// 96-pixel airship offset.
		if (app.scr_hensu[460] == 0)
		{
			if (app.scr_flg[KEY_DIR_23] == 1)	world_flg_ride_map_set(app, 1, 0);
			else if (app.scr_flg[KEY_DIR_23] == 2)
			{
				world_flg_ride_map_set(app, 2, 0);
				app.air_ship_ofy = 96;
			}
		}
		
		//中断セーブ後ロード時
		if (app.continue_flg != 0)
		{
			// When resuming a suspend save, types 2 and 5 use the airship offset, and a set
			// scr_flg[60] suppresses the map name; this must run before scr_flg[60] is cleared
			// further down.
			if (app.scr_flg[KEY_DIR_23] == 2 || app.scr_flg[KEY_DIR_23] == 5) app.air_ship_ofy = 96;
			if (app.scr_flg[60] != 0) app.map_name_cancel = 1;
		}
		
		
		System.GC.Collect();
		System.GC.WaitForPendingFinalizers();
		System.GC.Collect();
		Resources.UnloadUnusedAssets();
		yield return 0;
		
		if (app.continue_flg == 0)
		{
			// On a fresh entry KEY_DIR_6 slots starting at KEY_DIR_26 are zeroed; when
			// niku_reset_cancel_flg is set, the first two slots keep their values.
			for( int i = 0; i < KEY_DIR_6; i++ ) 
			{
				if (app.niku_reset_cancel_flg != 0 && i < 2) continue;
				app.scr_hensu[KEY_DIR_26 + i] = 0;
			}
			
			//主人公情報
			app.encounter_init_flg = 1;
			// encounter_init_flg is raised before sp_chr_init runs.
			sp_chr_init( app );
		}
		else 
		{
			//お肉イベント開始時
			if (app.scr_hensu[471] == 0 && app.scr_hensu[1255] == 0 && app.scr_hensu[1268] >= 0 && (app.scr_hensu[1268] + 1) < 5)
			{
				// For a non-negative srnd result, % 4 gives 0 to 3 and +1 gives 1 to 4.
				app.scr_hensu[471] = (short)((srnd(app) % (5 - 1)) + 1);
			}
		}
		System.GC.Collect();
		System.GC.WaitForPendingFinalizers();
		System.GC.Collect();
		Resources.UnloadUnusedAssets();
		yield return 0;
		
		// Menu state is reset and a redraw is requested, with joy_wait set to 8.
		app.scr_hensu[422] = 0;
		app.mnuFlg = 0;
		app.selMnu = 0;
		app.map_rewrite_flg = 1;
		app.joy_wait = 8;
		app.map_effect_mode = 0;
		app.null_parts_map_num = app.scr_hensu[460];
		
		//最終情報設定
		int idx = app.scr_hensu[461];
		// mapNum was built as field shifted left two bits plus place; field 3, place 1 gives 13.
		app.OldmapNum = app.mapNum;
		// The masked place index selects the terrain, extension, height, stop and warp tables,
		// while the image set above used the unmasked value.
		idx &= KEY_DIR_1;
		
		gctrl_map_ptn_tbl_get(app, app.scr_hensu[460], idx);//地形情報
		map_ex_ptn_tbl_get(app, app.scr_hensu[460], idx);//拡張情報
		
		// Scroll limits are in pixels: a 40 by 30 cell map gives 2400 by 1800.
		app.scr_min_x = app.scr_min_y = 0;
		app.scr_max_x = app.map_size_x * 60;
		app.scr_max_y = app.map_size_y * 60;	
		
		System.GC.Collect();
		System.GC.WaitForPendingFinalizers();
		System.GC.Collect();
		Resources.UnloadUnusedAssets();
		yield return 0;
		
		//2画面擬似スクロール設定
		if (app.scr_hensu[451] == 0) 
		{
			// Single view: one scroll view spans the whole screen and starts from the value in
			// scr_hensu[4085].
			gctrl_v2_scr_data_set( app, 0, app.scr_hensu[4085], 0, 0, (short)((screen_width + 59) / 60), (short)((screen_height + 59) / 60), screen_width, screen_height );
			gctrl_v2_scr_stop_set( app, 0, app.scr_min_x, app.scr_min_y, app.scr_max_x, app.scr_max_y );
		}
		else
		{
			v2_scr_cnt_set(app, 1);
			
			// Split view: each half gets half the width and half the cells, rounded up; 17 cells
			// gives (17 + 1) / 2 = 9 per half.
			gctrl_v2_scr_data_set( app, 0, 0, 0, 0, (short)(((screen_width + 59) / 60 + 1) / 2), (short)((screen_height + 59) / 60), (short)(screen_width / 2), (short)screen_height );
			gctrl_v2_scr_stop_set( app, 0, app.scr_min_x, app.scr_min_y, app.scr_max_x, app.scr_max_y );
			
			// The second view starts at the horizontal middle of the screen and shares the same
			// scroll limits.
			gctrl_v2_scr_data_set( app, 1, 1, (short)(screen_width / 2), 0, (short)(((screen_width + 59) / 60 + 1) / 2), (short)((screen_height + 59) / 60), (short)(screen_width / 2), (short)screen_height );
			gctrl_v2_scr_stop_set( app, 1, app.scr_min_x, app.scr_min_y, app.scr_max_x, app.scr_max_y );
		}
		
		// Only view 0 is pushed, in both the single and the split case.
		gctrl_v2_scr_push( app, 0 );
		
		//地形高さ
		gctrl_map_height_get( app, app.scr_hensu[460], idx );
		System.GC.Collect();
		System.GC.WaitForPendingFinalizers();
		System.GC.Collect();
		Resources.UnloadUnusedAssets();
		yield return 0;
		
		
		//通行可否フラグ
		gctrl_map_stop_get( app, app.scr_hensu[460], idx );
		
		//ワープ情報初期化
		gctrl_map_worp_get( app, app.scr_hensu[460], idx );
		
		
		//マップ変更フラグ初期化
		app.map_scroll_hosei_flg = 1;
		
		// scr_flg[60] becomes scr_flg[59]: 0 gives 0, 1 gives 1, and any other nonzero value gives
		// 3; scr_flg[60] is then cleared.
		if (app.scr_flg[60] == 0) app.scr_flg[59] = 0;
		else
		{
			if (app.scr_flg[60] == 1) app.scr_flg[59] = 1;
			else app.scr_flg[59] = 3;
			app.scr_flg[60] = 0;
		}
		System.GC.Collect();
		System.GC.WaitForPendingFinalizers();
		System.GC.Collect();
		Resources.UnloadUnusedAssets();
		yield return 0;
		
		// -1 leaves no replacement battle background.
		app.scr_btl_field = -1;//背景差し替え戦闘
		
		//上空エフェクト
		if (app.scr_flg[KEY_DIR_ANA_ALL4] >= 2)
		{
			// Any airship effect value of 2 or more that survived the branch above starts the
			// effect here and is cleared.
			efe_set(app, 11, 4, 480, 320, 0);
			app.scr_flg[KEY_DIR_ANA_ALL4] = 0;
			
		} 
		//逃げ場エフェクト
		if (app.scr_hensu[421] != 999)
		{
			// scr_hensu[429] is reset unless the first entry of the escape table row for
			// scr_hensu[421] is 9999.
			if( map_escape_tbl[app.scr_hensu[421]][0] != 9999 ) 
			{
				app.scr_hensu[429] = 0;
			}
		}
		
		// Cleared so the slot preservation in the fresh-entry loop applies to one load only.
		app.niku_reset_cancel_flg = 0;
		btl_wait_jyoken_reset(app);
		btl_eve_work_init(app);
		cock_half_wait_init(app);//ハーフアニメウエイト初期化
		map_top_obj_init(app);//マップ上アニメーション初期化
		
		
		
		// Phase 0 marks the load as finished.
		coroutine_pha = 0;
		
		System.GC.Collect();
		System.GC.WaitForPendingFinalizers();
		System.GC.Collect();
		Resources.UnloadUnusedAssets();
		
		//起動時のスキップのワークが逆なので
		if (app.scr_hensu[1255] < 0) app.scr_hensu[1255] = 0;
		if (app.scr_hensu[1257] < 0) app.scr_hensu[1257] = 0;

	}
	
	/// <summary>
	/// Downloads entry data_download_tbl[data_download_idx] in two steps: first its hash file, then
	/// the data file with the extension from download_file_ext_tbl. Remote names use the dl_fname
	/// prefix and local names use "data"; "{1, 2:d2}" pads to two digits, so entry 7 is saved as
	/// "data07_hs.bin".
	/// </summary>
	public IEnumerator coroutine_data_download(GameLib app)
	{
		string url = "https://downloads.example/apk_files/APP_ID/";
		bool time_out_flg = false;
		string path;
		
		// storage_mode 1 writes to sdcard_path; any other value writes to mem_path.
		if (storage_mode == 1)	path = sdcard_path;
		else					path = mem_path;
		
		string fname = string.Format("{0}{1, 2:d2}_hs.bin", dl_fname, data_download_tbl[data_download_idx]);
		string local_fname = string.Format("{0}{1, 2:d2}_hs.bin", "data", data_download_tbl[data_download_idx]);
		
		www_load_size = 0;
		// The hash file must finish within 10 seconds; the loop polls once per frame until it is
		// done or the deadline passes.
		photon_www_time_out = DateTime.Now;
		photon_www_time_out = photon_www_time_out.AddSeconds(10);
		
		WWW www = new WWW(url + fname);
		while (www.isDone == false && time_out_flg == false)
		{
			if (DateTime.Compare(photon_www_time_out, DateTime.Now) < 0)
			{
				time_out_flg = true;
			}
			yield return 0;
		}
		// down_file_write sets the flag to 1 on success or 3 on failure, and the check below
		// relies on that value.
		if (www.error == null && time_out_flg == false)
		{
			down_file_write(path + local_fname, www.bytes);
			
			if (data_download_end_flg == 1)
			{
				data_download_end_flg = 0;
				
				fname = string.Format("{0}{1, 2:d2}.{2}", dl_fname, data_download_tbl[data_download_idx], download_file_ext_tbl[data_download_tbl[data_download_idx]]);
				local_fname = string.Format("{0}{1, 2:d2}.{2}", "data", data_download_tbl[data_download_idx], download_file_ext_tbl[data_download_tbl[data_download_idx]]);
				
				www_load_size = 0;
				photon_www_time_out = DateTime.Now;
				photon_www_time_out = photon_www_time_out.AddSeconds(10);
				
				www.Dispose();
				// The first request is disposed before the data file is requested.
				www = new WWW(url + fname);
				// Each time bytesDownloaded changes, the deadline moves to one second ahead, so
				// the initial 10 seconds covers the start and any later stall of over a second
				// times out.
				while (www.isDone == false && time_out_flg == false)
				{
					// A request error leaves the loop at once; progress is exposed as 0 to 100.
					if (www.error == null)
					{
						data_download_progress_add = (short)(www.progress * 100);
						
						if (DateTime.Compare(photon_www_time_out, DateTime.Now) < 0)
						{
							time_out_flg = true;
						}
						
						if (www.bytesDownloaded != www_load_size)
						{
							www_load_size = www.bytesDownloaded;
							
							photon_www_time_out = DateTime.Now;
							photon_www_time_out = photon_www_time_out.AddSeconds(1);
						}
						
						if (data_download_progress_keep != www.progress)
						{
							data_download_progress_keep = www.progress;
							data_download_progress_time_out = 0;
						}
					}
					else break;
					
					yield return 0;
				}
				if (time_out_flg == false && www.error == null)	data_download_progress_add = (short)(www.progress * 100);
				
				if (www.error == null && time_out_flg == false)
				{
					// Progress shows 100 for one frame before the blocking file write.
					data_download_progress_add = 100;
					yield return 0;
					down_file_write(path + local_fname, www.bytes);
				}
				else
				{
					// Flag 2 reports a request error or timeout on the data file.
					data_download_end_flg = 2;
					data_download_progress_add = 0;
					data_download_progress_time_out = 0;
					data_download_progress_keep = 0.0f;
				}
			}
			else
			{
				// Flag 3 means the hash file could not be written, so the data file is not
				// requested.
				data_download_end_flg = 3;
				data_download_progress_add = 0;
				data_download_progress_time_out = 0;
				data_download_progress_keep = 0.0f;
			}
		}
		else
		{
			data_download_end_flg = 2;
			data_download_progress_add = 0;
			data_download_progress_time_out = 0;
			data_download_progress_keep = 0.0f;
		}
		
		// The request is disposed on every path.
		www.Dispose();
		www = null;
	}
	
	
	/// <summary>
	/// Fetches the hash file for data_download_idx itself, not through data_download_tbl. Timeout
	/// here counts frames: 300 consecutive polls with unchanged progress.
	/// </summary>
	public IEnumerator coroutine_data_chk(GameLib app)
	{
		string url = "https://downloads.example/apk_files/APP_ID/";
		string fname = string.Format("{0}{1, 2:d2}_hs.bin", dl_fname, data_download_idx);
		string local_fname = string.Format("{0}{1, 2:d2}_hs.bin", "data", data_download_idx);
		bool time_out_flg = false;
		
		WWW www = new WWW(url + fname);
		while (www.isDone == false && time_out_flg == false)
		{
			if (www.error == null)
			{
				data_download_progress_add = (short)(www.progress * 100);
				
				if (data_download_progress_keep != www.progress)
				{
					data_download_progress_keep = www.progress;
					data_download_progress_time_out = 0;
				}
				else
				{
					// The counter resets whenever progress changes, so only a continuous stall
					// trips it.
					data_download_progress_time_out++;
					if (data_download_progress_time_out >= 300)
					{
						time_out_flg = true;
					}
				}
			}
			else break;
			
			yield return 0;
		}
		if (time_out_flg == false)
		{
			if (www.error == null)	data_download_progress_add = (short)(www.progress * 100);
			
			// Yielding the WWW object waits until the request has finished.
			yield return www;
		}
		
		if (www.error == null && time_out_flg == false)
		{
			data_download_progress_add = 100;
			yield return 0;
			
			string path;
			
			if (storage_mode == 1)	path = sdcard_path;
			else					path = mem_path;
			
			// Only a response of exactly KEY_DIR_2 bytes is stored; any other length reports flag
			// 2.
			if (www.bytes.Length == KEY_DIR_2)
			{
				ver_file_write(path + local_fname, www.bytes);
			}
			else
			{
				data_download_end_flg = 2;
				data_download_progress_add = 0;
				data_download_progress_time_out = 0;
				data_download_progress_keep = 0.0f;
			}
		}
		else
		{
			data_download_end_flg = 2;
			data_download_progress_add = 0;
			data_download_progress_time_out = 0;
			data_download_progress_keep = 0.0f;
		}
		
		www.Dispose();
		www = null;
	}
	
	/// <summary>
	/// Downloads app.download_file_name as text within a fixed 10 seconds that is never extended;
	/// on success the text is stored and the flag is set to 1.
	/// </summary>
	public IEnumerator coroutine_ver_download(GameLib app)
	{
		string url = "https://downloads.example/apk_files/APP_ID/";
		bool time_out_flg = false;
		string fname = app.download_file_name;
		
		www_load_size = 0;
		photon_www_time_out = DateTime.Now;
		photon_www_time_out = photon_www_time_out.AddSeconds(10);
		
		WWW www = new WWW(url + fname);
		while (www.isDone == false && time_out_flg == false)
		{
			if (DateTime.Compare(photon_www_time_out, DateTime.Now) < 0)
			{
				time_out_flg = true;
			}
			yield return 0;
		}
		if (www.error == null && time_out_flg == false)
		{
			app.download_text = www.text;
			data_download_end_flg = 1;
		}
		else
		{
			data_download_end_flg = 2;
			data_download_progress_add = 0;
			data_download_progress_time_out = 0;
			data_download_progress_keep = 0.0f;
		}
		
		www.Dispose();
		www = null;
	}
	
	/// <summary>
	/// Writes the whole file; the flag becomes 1 on success or 3 if the write throws.
	/// </summary>
	private void down_file_write(string path, byte[] data)
	{
		try 
		{
			System.IO.File.WriteAllBytes(path, data);
			data_download_end_flg = 1;
		}
		catch (Exception) {data_download_end_flg = 3;}
	}
	
	/// <summary>
	/// Rewrites the stored file only if it differs: any of its first KEY_DIR_2 bytes mismatch, it
	/// is longer than KEY_DIR_2 bytes (the loop reaches that index), or it is shorter than the new
	/// data. An identical file is left untouched with flag 1. If the read fails, old_data stays
	/// null and a fresh write is attempted; any failure after a successful read gives flag 3.
	/// </summary>
	private void ver_file_write(string path, byte[] data)
	{
		byte[] old_data = null;
		try
		{
			old_data = System.IO.File.ReadAllBytes(path);
			
			int i;
			
			for (i = 0; i < old_data.Length; i++)
			{
				if (i >= KEY_DIR_2 || old_data[i] != data[i])
				{
					i = 9999;
					break;
				}
			}
			
			data_download_end_flg = 1;
			
			if (i == 9999 || old_data.Length < data.Length) System.IO.File.WriteAllBytes(path, data);
		}
		catch (Exception)
		{
			if (old_data == null)
			{
				try 
				{
					System.IO.File.WriteAllBytes(path, data);
					data_download_end_flg = 1;
				}
				catch (Exception) {data_download_end_flg = 3;}
			}
			else data_download_end_flg = 3;
		}
	}
	/// <summary>
	/// Returns true only when both files exist and the 16-byte MD5 of fname equals the first 16
	/// bytes of fname_hs. A hash file shorter than 16 bytes throws inside the try and gives false.
	/// With data_download_hash_chk_flg nonzero, existence alone returns true.
	/// </summary>
	private bool chk_md5(string fname, string fname_hs)
	{
		bool rtn = false;
		
		if (System.IO.File.Exists(fname) == true && System.IO.File.Exists(fname_hs) == true)
		{
			if (data_download_hash_chk_flg == 0)
			{
				try
				{
					int i;
					
					byte[] data = System.IO.File.ReadAllBytes(fname);
					byte[] data_hs = System.IO.File.ReadAllBytes(fname_hs);
					
					System.Security.Cryptography.MD5CryptoServiceProvider md5 = 
			        	        new System.Security.Cryptography.MD5CryptoServiceProvider();
			        byte[] hash_md5 = md5.ComputeHash(data);
					
					rtn = true;
					for (i = 0; i < hash_md5.Length; i++)
					{
						if (data_hs[i] != hash_md5[i])
						{
							rtn = false;
							break;
						}
					}
				}
				catch (Exception) {rtn = false;}
			}
			else rtn = true;
		}
		
		return rtn;
	}
	
	/// <summary>
	/// Returns data_download_max as is.
	/// </summary>
	private int get_all_data_download_max()
	{
		int rtn = data_download_max;
		
		return rtn;
	}
	
	/// <summary>
	/// Returns data_download_idx as is.
	/// </summary>
	private int get_all_data_download_idx(int mode)
	{
		int rtn = data_download_idx;
		
		return rtn;
	}
	
	/// <summary>
	/// Parses lines of the form label=v1,v2,... into ver_data, but only when "[START]" and "[END]"
	/// both appear; every line except the exact marker lines is parsed. For "ver=1,2,3", values 1
	/// and 2 are stored at the commas, 3 is flushed at line end, and value_cnt is 3.
	/// </summary>
	private void ver_text_chk(string text)
	{
		string label;
		string buff;
		int[] value = new int[USER_KEY_BUTTON_MAX];
		int i;
		int j;
		int cnt;
		System.Text.StringBuilder build =new System.Text.StringBuilder();
		
		if (text.IndexOf("[START]") >= 0 && text.IndexOf("[END]") >= 0)
		{
			using (System.IO.StringReader reader = new System.IO.StringReader(text))
			{
				cnt = 0;
				while (reader.Peek() >= 0)
				{
					buff = reader.ReadLine();
					if (buff != "[START]" && buff != "[END]")
					{
						char val;
						label = string.Empty;
						j = 0;
						build.Length = 0;
						for (i = 0; i < buff.Length; i++)
						{
							val = buff[i];
							// Full-width code points are shifted into the ASCII range: letters
							// onto 'A' and 'a', the comma and equals sign onto ',' and '=', and
							// digits by KEY_DIR_SHARP.
							if (val >= 65296 && val <= 65305)	val = (char)(val - 65296 + KEY_DIR_SHARP);
							else if (val >= 65313 && val <= 65338)	val = (char)(val - 65313 + 'A');
							else if (val >= 65345 && val <= 65370)	val = (char)(val - 65345 + 'a');
							else if (val == 65292)					val = ',';
							else if (val == 65309)					val = '=';
							
							// Only letters, digits, commas and '=' pass this filter; every other
							// character on the line is dropped.
							if ((val >= '0' && val <= '9')
							   || (val >= 'A' && val <= 'Z')
							   || (val >= 'a' && val <= 'z')
							   || val == ','
							   || val == '=')
							{
								// Before the first '=', characters build the label; that '=' ends
								// the label and starts the values.
								if (label == string.Empty)
								{
									if (val != '=' && val != ' ')
									{
										build.Append(val);
									}
									else if (val == '=')
									{
										label = build.ToString();
										build.Length = 0;
									}
								}
								else
								{
									if (val != ' '
									   && val != ','
									   && val != '\t'
									   && val != '\r'
									   && val != '\n'
									   && val != 0)
									{
										build.Append(val);
									}
									
									if (val == ',' || val == 0 || val == '\n')
									{
										// Values beyond the USER_KEY_BUTTON_MAX slots are ignored,
										// and text that fails int.Parse is stored as 0.
										if (j < value.Length)
										{
											try {value[j] = int.Parse(build.ToString());}
											catch (Exception) {value[j] = 0;}
											j++;
											build.Length = 0;
										}
									}
								}
							}
						}
						// Lines without '=' are skipped and do not advance cnt; ver_data must have
						// room for every labelled line.
						if (label != string.Empty)
						{
							if (build.Length > 0 && j < value.Length)
							{
								try {value[j] = int.Parse(build.ToString());}
								catch (Exception) {value[j] = 0;}
								j++;
							}
							
							ver_data[cnt].label = label;
							ver_data[cnt].value_cnt = j;
							
							for (i = 0; i < j; i++)
							{
								ver_data[cnt].value[i] = value[i];
							}
							
							cnt++;
						}
					}
				}
			}
		}
	}
	
	/******************************************************************************
		チケット管理
	******************************************************************************/
	
	private void InitTicket(GameLib app)
	{
		// All counts are zeroed; AddTicket(0) then writes the zero count into sys_save[142] and
		// saves it, and SetTicket reads it back.
		app.sys_save[142] = 0;	//たのしいチケット
		
		//チケット所持数
		for (int i = 0; i < app.ticket_hensu.Length; i++)
		{
			app.ticket_hensu[i] = 0;
		}
		for (int i = 0; i < app.ticket_hensuD1.Length; i++)
		{
			app.ticket_hensuD1[i] = 0;
		}
		for (int i = 0; i < app.ticket_hensuD2.Length; i++)
		{
			app.ticket_hensuD2[i] = 0;
		}
		
		//ミニゲームで取得するチケットの値
		AddTicket(app, 0);
		SetTicket(app);
	}
	
	//チケット所持数を取得
	public int GetTicket(GameLib app)
	{
		// The count is read from the single KEY_DIR_3 element.
		return (int)app.ticket_hensu[KEY_DIR_3];
	}
	
	private void AddTicket(GameLib app, int value)
	{
		
		// The new total is capped at 99, so 95 plus 10 stores 99; ticket_hensu and ticket_hensuD1
		// get the capped value, while ticket_hensuD2 accumulates the raw, uncapped change.
		int ticket = GetTicket(app) + value;
		
		
		//セーブ用ワーク
		sbyte chked_value = (ticket <= 99) ? ((sbyte)ticket) : (sbyte)99;
		
		//チケット所持数
		for (int i = 0; i < app.ticket_hensu.Length; i++)
		{
			app.ticket_hensu[i] = chked_value;
		}
		for (int i = 0; i < app.ticket_hensuD1.Length; i++)
		{
			app.ticket_hensuD1[i] = chked_value;
		}
		for (int i = 0; i < app.ticket_hensuD2.Length; i++)
		{
			app.ticket_hensuD2[i] += (sbyte)value;
		}
		
		// The save slot holds the count offset by KEY_DIR_9, and data_idx_save writes sys_save
		// elements 0 to 356.
		app.sys_save[142] = (sbyte)(chked_value + KEY_DIR_9);	//たのしいチケット
		data_idx_save(app, app.sys_save, 0, 0, 356);
	}
	
	//読み込み時のチケット配列への適用
	private void SetTicket(GameLib app)
	{
		// Reverses the KEY_DIR_9 offset used by AddTicket; ticket_hensuD2 gets random values below
		// 99 rather than the count.
		sbyte ticket = (sbyte)(app.sys_save[142] - KEY_DIR_9);
		
		//チケット所持数
		for (int i = 0; i < app.ticket_hensu.Length; i++)
		{
			app.ticket_hensu[i] = ticket;
		}
		for (int i = 0; i < app.ticket_hensuD1.Length; i++)
		{
			app.ticket_hensuD1[i] = ticket;
		}
		for (int i = 0; i < app.ticket_hensuD2.Length; i++)
		{
			app.ticket_hensuD2[i] = (sbyte)(srnd(app) % 99);
		}
		app.ticket_hensu[KEY_DIR_3] = ticket;
	}
		
	/******************************************************************************
		課金データ読み込み
	******************************************************************************/
	private void kakin_dat_init(GameLib app)
	{
		// Zeroes the purchase total and all three of its parallel arrays.
		int i;
		for (i = 0; i < app.kakin_hensu.Length; i++ )
		{
			app.kakin_hensu[i] = 0;
		}
		for (i = 0; i < app.kakin_hensuD.Length; i++ )
		{
			app.kakin_hensuD[i] = 0;
		}
		for (i = 0; i < app.kakin_hensuD2.Length; i++ )
		{
			app.kakin_hensuD2[i] = 0;
		}
		for (i = 0; i < app.kakin_hensuD3.Length; i++ )
		{
			app.kakin_hensuD3[i] = 0;
		}
	}
	public void kakin_dat_read(GameLib app)
	{
		// Loads kakin_hensu from save index 6 and decodes the total by XOR with 0x0111; a total of
		// 500 (0x1F4) is stored as 0xE5 (229). Indexes step by two, so each value occupies a pair
		// of elements.
		data_idx_load_short(app, app.kakin_hensu, 6, app.kakin_hensu.Length * 2);
		
		int xor_data = sint_get(app, app.kakin_hensu, 0) ^ 0x0111;
		
		int i;
		for (i = 0; i < app.kakin_hensuD.Length / 2; i++)
		{
			sint_set(app, app.kakin_hensuD, (i) * 2, xor_data);
		}
		for (i = 0; i < app.kakin_hensuD2.Length / 2; i++)
		{
			// ticket-style parallel arrays D2 and D3 start at random values from 0 to 9999 rather
			// than the total.
			sint_set(app, app.kakin_hensuD2, (i) * 2, srnd(app) % 10000);
		}
		for (i = 0; i < app.kakin_hensuD3.Length / 2; i++)
		{
			sint_set(app, app.kakin_hensuD3, (i) * 2, srnd(app) % 10000);
		}
	}
	/******************************************************************************
		課金データ更新
	******************************************************************************/
	private int kakin_dat_get(GameLib app)
	{
		// Decodes the stored total with the same XOR.
		return sint_get(app, app.kakin_hensu, 0) ^ 0x0111;
	}
	private void kakin_dat_add(GameLib app, int num, int save_flg)
	{
		// The total is capped at 99999, so 99990 plus 20 stores 99999; D2 and D3 receive the
		// uncapped num.
		int old_kakin = sint_get(app, app.kakin_hensu, 0) ^ 0x0111;
		
		int all_kakin = old_kakin + num;
		
		if (all_kakin > 99999)	all_kakin = 99999;
		
		sint_set(app, app.kakin_hensu, 0, all_kakin ^ 0x0111);
		
		// When save_flg is nonzero the encoded array is saved to index 6 and kakin_point_update
		// runs.
		if (save_flg != 0)
		{
			data_idx_save_short(app, app.kakin_hensu, 6, 0x00, app.kakin_hensu.Length);
			kakin_point_update(app);
		}
		
		int i;
		for (i = 0; i < app.kakin_hensuD.Length / 2; i++)
		{
			sint_set(app, app.kakin_hensuD, (i) * 2, all_kakin);
		}
		for (i = 0; i < app.kakin_hensuD2.Length / 2; i++)
		{
			sint_add(app, app.kakin_hensuD2, (i) * 2, num);
		}
		for (i = 0; i < app.kakin_hensuD3.Length / 2; i++)
		{
			sint_add(app, app.kakin_hensuD3, (i) * 2, num);
		}
	}
	
	public void kakin_dat_set(GameLib app, int num, int save_flg)
	{
		// Overwrites the total; D2 and D3 are shifted by the difference, so going from 300 to 250
		// adds -50.
		int old_kakin = sint_get(app, app.kakin_hensu, 0) ^ 0x0111;
		
		sint_set(app, app.kakin_hensu, 0, num ^ 0x0111);
		
		if (save_flg != 0)
		{
			data_idx_save_short(app, app.kakin_hensu, 6, 0x00, app.kakin_hensu.Length);
			kakin_point_update(app);
		}
		
		int i;
		for (i = 0; i < app.kakin_hensuD.Length / 2; i++)
		{
			sint_set(app, app.kakin_hensuD, (i) * 2, num);
		}
		for (i = 0; i < app.kakin_hensuD2.Length / 2; i++)
		{
			sint_add(app, app.kakin_hensuD2, (i) * 2, num - old_kakin);
		}
		for (i = 0; i < app.kakin_hensuD3.Length / 2; i++)
		{
			sint_add(app, app.kakin_hensuD3, (i) * 2, num - old_kakin);
		}
	}
	
	private int kakin_dat_cmp(GameLib app, int chk)
	{
		// Returns total minus chk: positive when the total is above chk, zero when equal.
		int buff = sint_get(app, app.kakin_hensu, 0) ^ 0x0111;
		
		buff -= chk;
		
		return buff;
	}

	
	/******************************************************************************
		画像関数1
	******************************************************************************/
	public void map_img_free(GameLib app)
	{
		// Releases the map image slots. KEY_DIR_25 is kept while map_op_del_flg is set, matching
		// the load in map_img_set; phases KEY_DIR_SC_DN and KEY_DIR_27 free extra slots.
		image_delete(app, KEY_DIR_17);
		image_delete(app, KEY_DIR_30);
		if( app.map_op_del_flg == false ) 
		{
			image_delete(app, KEY_DIR_25);
		}
		
		if (app.gamPha == KEY_DIR_SC_DN) app_image_delate(app);
		
		image_delete(app, KEY_DIR_21);
		image_delete(app, KEY_DIR_22);
		
		image_delete(app, KEY_DIR_MENU);
		image_delete(app, KEY_DIR_ASTER);
		if (app.gamPha == KEY_DIR_SC_DN || app.gamPha == KEY_DIR_27)
		{
			image_delete(app, 0);
			image_delete(app, KEY_DIR_SC_UP);
			image_delete(app, KEY_DIR_SC_DN);
			image_delete(app, 11);
			image_delete(app, KEY_DIR_MOVE);
			image_delete(app, KEY_DIR_ANA_ALL2);
			image_delete(app, KEY_DIR_ANA_ALL);
			image_delete(app, KEY_DIR_MAX);
			
			if (app.gamPha == KEY_DIR_27)
			{
				image_delete(app, 1);
				image_delete(app, 2);
				image_delete(app, KEY_DIR_13);
			}
		}
		
		//解放
		for(int i=0;i<1;i++)
		{
			// Unloads the font loaded by map_img_set and clears its texture entry at tex_tbl[199].
			Resources.UnloadAsset(tex_font_res[i]);
			tex_font_res[i] = null;
			tex_tbl[199 + i] = null;
		}
		
		System.GC.Collect();
		System.GC.WaitForPendingFinalizers();
		System.GC.Collect();
		Resources.UnloadUnusedAssets();
	}
	/// <summary>
	/// Runs one loading stage chosen by map_img_set_cnt and returns 1 when a stage matched. An
	/// unmatched stage returns 0, but after 10 such calls in a row it returns 1 and resets the
	/// counter, so the caller cannot stall; any handled stage also resets the counter.
	/// </summary>
	public int map_img_set(GameLib app)
	{
		int rtn = 0;
		
		//フォント読み込み
		if (map_img_set_cnt == Glb.Def.IMG_MAP_SET_FONT)
		{
			for (int i = 0; i < 1; i++)
			{	
				// Font index 0 is loaded, and its material texture is stored at tex_tbl[199] for
				// drawing.
				tex_font_res[i] = Resources.Load("font/PixelMplusRegular_" + i) as Font;
				tex_tbl[199 + i] = tex_font_res[i].material.mainTexture as Texture2D;

			}
			
			rtn = 1;
		}
		
		//共通
		else if (map_img_set_cnt == Glb.Def.IMG_MAP_SET_JYOU)
		{
			image_ptn_set_name_png(app, "set", KEY_DIR_17, sys00_ptn, 0, 5, KEY_ALL_WORK_IDX );
			// The second system image set, and set1 when map_op_del_flg is clear, load only when
			// sys_img_read is set.
			if (app.sys_img_read)
			{
				image_ptn_set_name_png(app, "set", KEY_DIR_30, sys01_ptn, 478, 6, KEY_ALL_WORK_IDX );
				if (app.map_op_del_flg == false)
				{
					image_ptn_set_name_png(app, "set1", KEY_DIR_25, null, -1, KEY_DIR_11, KEY_ALL_WORK_IDX );
				}
			}
			
			if (app.gamPha == KEY_DIR_SC_DN)
			{
				app_image_load();
			}
			
			menu_bup_img_set(app);
			rtn = 1;
		}
		
		//地上のみ
		else if (map_img_set_cnt == Glb.Def.IMG_MAP_SET_HIJYOU)
		{
			if (app.gamPha == KEY_DIR_SC_DN || app.gamPha == KEY_DIR_27)
			{
				// Map characters, font and part images load only in the two phases that
				// map_img_free also clears.
				map_chr_img_set(app, app.scr_hensu[460]);
				
				if( app.scr_hensu[460] <= 0 ) 
				{
					char_font_set(app, KEY_DIR_18);
				}
				else 
				{
					char_font_set(app, USER_KEY_BUTTON_MAX);
				}
				
				gctrl_map_png_set( app, app.scr_hensu[460], app.scr_hensu[461] );
				
				//エディタ用
				if (app.gamPha == KEY_DIR_27)
				{
					// Phase KEY_DIR_27 also loads slot 1, which map_img_free deletes in that
					// phase.
					image_ptn_set_name_png(app, "set", 1, null, -1, KEY_DIR_12, KEY_ALL_WORK_IDX);
				}
			}
			
			rtn = 1;
		}
		
		System.GC.Collect();
		System.GC.WaitForPendingFinalizers();
		System.GC.Collect();
		Resources.UnloadUnusedAssets();
		
		if (rtn == 0)
		{
			app.reset_cnt++;
			if (app.reset_cnt >= 10)
			{
				app.reset_cnt = 0;
				rtn = 1;
			}
		}
		else app.reset_cnt = 0;
		return rtn;
	}
	
	//icade追加
	private void icade_config_init(GameLib app)
	{
		// Sets the key mode and option selection, clears _selNum to -1, and marks the iCade input
		// as active.
		app.sftKeyChg = 3;
		app.sftKeyChg2 = 0;
		app.selOption = 0;
		shared_data._selNum = -1;
		icade_active = true;
	}
}

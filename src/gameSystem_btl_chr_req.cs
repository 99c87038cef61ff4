/*
 * Battle and menu helpers of the shared game class: a paged help overlay driven by key input,
 * companion portrait loading, the battle camera preset, a nine-cell grid recording where enemies
 * stand, and timed queues that tween a character's or the camera's colour, transparency, position,
 * rotation and scale. Each tween has a *_req_set method that fills the first free row of a fixed
 * table on app, where a first column of -1 means free. It has a matching *_req_chk method that
 * counts down the start delay, interpolates by counter over duration, advances the counter by
 * ply_speed and frees the row once the counter reaches the duration. Position and rotation read
 * their start from the scene object or camera when the delay ends, not when the request is made.
 * menu_chart_ctrl and menu_chart_draw share app.menu_chart_mode and app.menu_chart_cnt, with -1
 * meaning no chart.
 */
using UnityEngine;

public partial class gameSystem{
	//============================================
	//===============[ユーザー作成関数]==============
	//============================================

    //ソフトキーセーブロード用変数


  //仲間画像
  short[] st_bup04_ptn;
  /// <summary>
  /// Pattern tables passed to image_ptn_set_name_png by nakama_image_get, one per companion index
  /// it recognises; st_bup04_ptn above belongs to the same set.
  /// </summary>
  short[] st_bup05_ptn;
  short[] st_bup06_ptn;
  short[] st_bup07_ptn;
  short[] st_bup08_ptn;
  short[] st_bup09_ptn;
  short[] st_bup10_ptn;
  short[] st_bup11_ptn;
  short[] st_bup12_ptn;

  // メニューヘルプ変数
  // Menu explanations shown the first time a menu opens: [menu][page] = {set1 image, text lines}.
  // 0-2 customisation, 3 bonds, 4 strategy room, 5 treasure, 6 companions.
  public MenuChartData[][] MenuChart = {
    new MenuChartData[] { new MenuChartData(40, "こだわり設定では、武器を強化できます。") },
    new MenuChartData[] { new MenuChartData(41, "素材にした武器はなくなります。") },
    new MenuChartData[] { new MenuChartData(42, "スロットの効果を付け替えられます。") },
    new MenuChartData[] { new MenuChartData(43, "絆エリアに仲間を配置できます。") },
    new MenuChartData[] { new MenuChartData(44, "魔導ラボで仲間を強化できます。") },
    new MenuChartData[] { new MenuChartData(45, "時間がたつと宝箱を開けられます。") },
    new MenuChartData[] { new MenuChartData(46, "仲間をスロットに配置できます。") },
  };
  /// <summary>
  /// English counterpart of MenuChart, chosen when japan is false. menu_chart_draw indexes both
  /// tables with the same mode and page whatever the language, so each row here must hold as many
  /// pages as the matching MenuChart row.
  /// </summary>
  public MenuChartData[][] e_MenuChart = {
    new MenuChartData[] { new MenuChartData(40, "Weapons can be upgraded here.") },
    new MenuChartData[] { new MenuChartData(41, "Weapons used as material are lost.") },
    new MenuChartData[] { new MenuChartData(42, "Slot effects can be moved here.") },
    new MenuChartData[] { new MenuChartData(43, "Place companions in bond areas.") },
    new MenuChartData[] { new MenuChartData(44, "Companions can be powered up here.") },
    new MenuChartData[] { new MenuChartData(45, "Chests can be opened after a while.") },
    new MenuChartData[] { new MenuChartData(46, "Place companions in the slots.") },
  };


  //戦闘アタック時のカメラ調整


	//----------------[メニュー用：チャートメッセージ処理]----------------
    void menu_chart_ctrl(GameLib app,int mode){
		// menu_chart_mode -1 means no chart is open, so input is ignored.
		if(app.menu_chart_mode==-1){return;}
		// chartWait is a countdown set to 5 after each page turn, so one held press cannot skip
		// several pages.
		if(app.chartWait>0){app.chartWait--;return;}
		// same_ret becomes 1 when none of the 1225L key bits are held and _KEY_DIR_0 shows in the
		// release trigger, so letting go of that key also turns the page.
		int same_ret=0;
		if((app.joyCnt & 1225L) == 0 &&
		   (app.joyOldOffTrg&_KEY_DIR_0)!=0){//離された瞬間なら
			same_ret=1;
		}

		// The table row comes from the mode argument, while menu_chart_draw uses
		// app.menu_chart_mode, so the caller passes the mode the chart was opened with.
		if(((app.joyTrg & _KEY_DIR_SELECT)!=0) || same_ret==1){
			snd_req_sub(app,KEY_DIR_10,1);
			app.menu_chart_cnt++;
			app.chartWait=5;
			// Past the last page the chart closes: the overlay image in slot KEY_DIR_16 is freed,
			// menu_chart_set prepares the menu, and cnt and mode return to -1, which stops both
			// this method and the draw. Every row shown holds one page, so a single press moves
			// from page 0 to 1 and closes.
			if((japan && app.menu_chart_cnt>=MenuChart[mode].Length) ||
			   (!japan && app.menu_chart_cnt>=e_MenuChart[mode].Length) ){
				image_delete(app,KEY_DIR_16);
				menu_chart_set(app,mode);//メニュー終了時、メニューを整える
				app.menu_chart_cnt=-1;
				app.menu_chart_mode=-1;
				menu_ret_cancel_flg=0;
				app.soft_key_ret_hide=0;
			}else{
				// The overlay is reloaded only when the new page names a different set1 image id
				// than the previous page, so pages sharing a picture skip the delete and reload.
				if(japan){
					if(MenuChart[mode][app.menu_chart_cnt-1].Image!=MenuChart[mode][app.menu_chart_cnt].Image){
						image_delete(app,KEY_DIR_16);
						image_ptn_set_name_png(app,"set1",KEY_DIR_16,null,-1,MenuChart[mode][app.menu_chart_cnt].Image,KEY_ALL_WORK_IDX );
					}
				}else{
					if(e_MenuChart[mode][app.menu_chart_cnt-1].Image!=e_MenuChart[mode][app.menu_chart_cnt].Image){
						image_delete(app,KEY_DIR_16);
						image_ptn_set_name_png(app,"set1",KEY_DIR_16,null,-1,e_MenuChart[mode][app.menu_chart_cnt].Image,KEY_ALL_WORK_IDX );
					}
				}
			}
		}
	}

	/// <summary>
	/// Draws the current page: backing mesh, overlay image, text window, animated button and the
	/// screen-wide key area.
	/// </summary>
	void menu_chart_draw(GameLib app){//チャートメッセージ表示
        if(app.menu_chart_mode==-1){return;}
        // cnt is -1 after closing; indexing the tables with it would fail.
        if(app.menu_chart_cnt<0){return;}
        int mode=app.menu_chart_mode;
       
        MenuChartData dat=MenuChart[mode][app.menu_chart_cnt];
        MenuChartData e_dat=e_MenuChart[mode][app.menu_chart_cnt];

        back_mesh_draw(app);//戦闘情報ムーブ用バック
        // Centres the overlay image on x=480, the middle of the 960-wide window drawn below.
        SprReq(shared_data.all_img[KEY_DIR_16],
               480-Iget_image_width(shared_data.all_img[KEY_DIR_16])/2,0,
			   -1,-1,-1,-1,0,0, 100,100,0,  -1,0);
		window_draw(app,0,478,960,150,1,0,100,100);
        // The button pattern cycles through 586 to 590, changing every 8 ticks of sysTim.
        draw_ptn(app,177,896,586+app.sysTim/8%5);//レプリカ画像ボタン
        
        int i;
        if(japan){
	        // Lines are spaced 42 pixels and centred on y=532: three lines get offsets -42, 0 and
	        // 42, giving 490, 532 and 574, and a single line sits at 532.
	        for(i=0;i<dat.str.Length;i++){
	            int ofsY=i*42;
	            ofsY-=(dat.str.Length-1)*21;
	            drawString_sub(app,dat.str[i],480,532+ofsY,1);//文字表示
	        }
        }else{
	        for(i=0;i<e_dat.str.Length;i++){
	            int ofsY=i*42;
	            ofsY-=(e_dat.str.Length-1)*21;
	            drawString_sub(app,e_dat.str[i],480,532+ofsY,1);//文字表示
	        }
        }
        // Registers key area 14 over the full screen size, offset by the screen origin.
        sys_key_req(14 ,-screen_ofx,-screen_ofy,screen_width,screen_height,1,2);
	}


	//次の仲間を取得する(仲間キャラ取得にてポーズのエンプティを使用)
	void nakama_image_get(GameLib app,int nakama_idx,int ofs){//(仲間番号,image[]無視カウンタ)
		// Indices 100 to 107 map in order to st_bup04_ptn through st_bup11_ptn and set1 image ids
		// 11 to 18, and 99 maps to st_bup12_ptn and id 19; for example 103 loads image 14 into
		// st_bup07_ptn. Any other index loads nothing. ofs shifts both the image slot (4+ofs) and
		// the pattern number (581+ofs), so calls with different ofs use separate slots.
		if(nakama_idx==100){
			image_ptn_set_name_png(app,"set1",4+ofs,	//no
			st_bup04_ptn,581+ofs,11,KEY_ALL_WORK_IDX);//png(ファイル名)
		}else if(nakama_idx==101){
			image_ptn_set_name_png(app,"set1",4+ofs,	//no
			st_bup05_ptn,581+ofs,12,KEY_ALL_WORK_IDX);//png
		}else if(nakama_idx==102){
			image_ptn_set_name_png(app,"set1",4+ofs,	//no
			st_bup06_ptn,581+ofs,13,KEY_ALL_WORK_IDX);//png
		}else if(nakama_idx==103){
			image_ptn_set_name_png(app,"set1",4+ofs,	//no
			st_bup07_ptn,581+ofs,14,KEY_ALL_WORK_IDX);//png
		}else if(nakama_idx==104){
			image_ptn_set_name_png(app,"set1",4+ofs,//no
			st_bup08_ptn,581+ofs,15,KEY_ALL_WORK_IDX);//png
		}else if(nakama_idx==105){
			image_ptn_set_name_png(app,"set1",4+ofs,//no
			st_bup09_ptn,581+ofs,16,KEY_ALL_WORK_IDX);//png
		}else if(nakama_idx==106){
			image_ptn_set_name_png(app,"set1",4+ofs,//no
			st_bup10_ptn,581+ofs,17,KEY_ALL_WORK_IDX);//png
		}else if(nakama_idx==107){
			image_ptn_set_name_png(app,"set1",4+ofs,//no
			st_bup11_ptn,581+ofs,18,KEY_ALL_WORK_IDX);//png
		}else if(nakama_idx==99){
			image_ptn_set_name_png(app,"set1",4+ofs,//no
			st_bup12_ptn,581+ofs,19,KEY_ALL_WORK_IDX);//png
		}
	    
	}


	void set_3d_camera(GameLib app,int type,int mode,int time,int wait){
		// Same as set_3d_camera_sub with a zero offset vector.
		set_3d_camera_sub(app,type,mode,time,wait,Vector3.zero);
	}

    void set_3d_camera_sub(GameLib app , int type, int mode, int time, int wait, Vector3 ofs_tvec)
    {//視点を指定する()
        // Only a change of preset rewrites the camera, so repeated calls with the same type leave
        // a tweened _cam, _rot or field_of_view alone. Row type of btl_cam_dat holds position in
        // columns 0 to 2, Euler angles in 3 to 5 and field of view in 6.
        if (app.btl_gcam_type != type)
        {//視点の動きが変わっていなければ再設定はしない
            float rx = 0f, ry = 0f, rz = 0f;
            _cam = new Vector3(btl_cam_dat[type, 0] + rx, btl_cam_dat[type, 1] + ry, btl_cam_dat[type, 2] + rz);//31
            _rot = Quaternion.Euler(btl_cam_dat[type, 3], btl_cam_dat[type, 4], btl_cam_dat[type, 5]);
            field_of_view = btl_cam_dat[type, 6];
            app.btl_gcam_type = type;
        }
    }

	//敵出現エリア設定
	//-------------------
	void area_emy_idx_set(GameLib app,int area,int idx,int size){
		// Area numbers 6 to 14 map to cells 0 to 8 of a three-column grid, so area 7 is cell 1.
		area-=6;
		// Size 4 also takes the cell one row down (area 7 fills cells 1 and 4), size 3 the cell to
		// its left, size 2 every cell, and any other size one cell; area must leave room for that
		// neighbour inside the nine cells.
		if(size==4){
			app.area_emy_idx_tbl[area  ]=(sbyte)idx;
			app.area_emy_idx_tbl[area+3]=(sbyte)idx;
		}else if(size==3){
			app.area_emy_idx_tbl[area  ]=(sbyte)idx;
			app.area_emy_idx_tbl[area-1]=(sbyte)idx;
		}else if(size==2){//画像キャラサイズが２だった時は全部埋める
		    for (int i = 0; i < 9; i++)
		    {
		        app.area_emy_idx_tbl[i] = (sbyte)idx;
		    }
		}else{//サイズ１
			app.area_emy_idx_tbl[area  ]=(sbyte)idx;
		}
	}
	//出現エリア確認
	//----------------
	int area_free_chk(GameLib app,int size,int cnt,int mon_idx){
		int ret=0;
		int area_max=9;
		// Sizes 4 and 2 also cover the row below, so only the first two rows (cells 0 to 5) are
		// tried as starting cells.
		if(size==4 || size==2){area_max=6;}//エリアサイズ4，2なら0から6でラストとする
		int area;
		for(area=0;area<area_max;area++){
			// Cells with area%3==2 (2, 5 and 8) are never tried as a starting cell.
			if(area%3!=(3-1)){//各列の真中は取らない
			    // Candidates that can pass per size: size 4 cells 0 and 1 with the cell below;
			    // size 3 only cell 4 with cell 3; size 1 cells 1, 4 and 7; size 2 only cell 0 with
			    // cells 1, 3 and 4; any other size every tried cell. A cell counts as free when
			    // area_chr_chk on its 6-based number returns 0.
			    if (size == 4){
			        if (area / 3 == 0 && area_chr_chk(app, 6 + area, 1) == 0 && area_chr_chk(app, 6 + area + 3, 1) == 0)
			        { break; }
			    }else if(size==3){
					if(area%3!=0 && area/3==1 && area_chr_chk(app,6+area,1)==0 && area_chr_chk(app,6+area-1,1)==0){break;}
				}else if(size==1){
					if(area%3!=0 && area_chr_chk(app,6+area,1)==0){break;}//0列目、真中矯正
				}else if(size==2){
					if(area==0 && area_chr_chk(app,6+area,1)==0 && area_chr_chk(app,6+area+1,1)==0 && area_chr_chk(app,6+area+3,1)==0 && area_chr_chk(app,6+area+1+3,1)==0){break;}
				}else{
					if(area_chr_chk(app,6+area,1)==0){break;}
				}
			}
		}
		// area equals area_max only when the loop ran out without a break, so the result is 1 when
		// some placement was free and 0 otherwise; no position is returned.
		if(area!=area_max){
			ret=1;
		}
		return ret;
	}

	//キャラクター指定削除処理
	//---------
	void area_data_del(GameLib app,int idx){//(area配列)クリア(-1を指定の時は全部)
		int i;
		for(i=0;i<9;i++){
			// idx -1 clears all nine cells; otherwise only cells holding that index are reset, so
			// an enemy occupying two or more cells is removed from all of them.
			if(app.area_emy_idx_tbl[i]==idx || idx==-1){
				app.area_emy_idx_tbl[i]=-1;//クリア
			}
		}
	}
	//----------------[画像可変対応用追加処理]--------------------
	//1026のボード用追加変更
	//キャラに色変えを要求する(効果終了を見て削除)
	void btl_chr_color_req_set(GameLib app,int idx,int r,int g,int b,int time,int wait){
		int i;
		// Takes the first row whose target column is -1; with all KEY_DIR_16 rows busy the request
		// is not stored. Columns: target, red, green and blue on a 0 to 255 scale, duration, start
		// delay and elapsed counter.
		for(i=0;i<KEY_DIR_16;i++){
			if(app.btl_chr_color_req[i,0]==-1){
				app.btl_chr_color_req[i,0]=(short)idx;
				app.btl_chr_color_req[i,1]=(short)r;
				app.btl_chr_color_req[i,2]=(short)g;
				app.btl_chr_color_req[i,3]=(short)b;
				app.btl_chr_color_req[i,4]=(short)time;//setcolor_time_num
				app.btl_chr_color_req[i,5]=(short)wait;//setcolor_wait_num
				app.btl_chr_color_req[i,6]=(short)0;//setcolor_timer_count
				break;
			}
		}
	}
	//1026のボード用追加変更
	//キャラに色変え情報を伝える(戦闘ループでチェック)
	void btl_chr_color_req_chk(GameLib app){
		int	i;
		for(i=0;i<KEY_DIR_16;i++){
			if(app.btl_chr_color_req[i,0]!=-1){//キャラ登録がある
				// Until the delay reaches zero the row only counts down by ply_speed.
				if(app.btl_chr_color_req[i,5]<=0){//待ち時間確認
				    int idx=app.btl_chr_color_req[i,0];//対象キャラ番号
					// t is counter over duration; duration 10 and counter 5 give the halfway
					// colour. btl_chr_col is rewritten only when the row finishes, so the start
					// colour stays fixed and the blend is linear, while alpha stays at the
					// character's btl_chr_alpha at both ends.
					float add_f=1f/app.btl_chr_color_req[i,4];
					float add_total=(float)(add_f*app.btl_chr_color_req[i,6]);//時間数分これを足すためのポインタ値
					//(開始から終了までを(1f)にする)初期値(0f)指定(足すためのポインタ)
					Color old_col=new Color(app.btl_chr_col[idx,0],app.btl_chr_col[idx,1],app.btl_chr_col[idx,2],app.btl_chr_alpha[idx]/100f);//今の色
					Color new_col=new Color(app.btl_chr_color_req[i,1]/255f,app.btl_chr_color_req[i,2]/255f,app.btl_chr_color_req[i,3]/255f,app.btl_chr_alpha[idx]/100f);//変えたい色
					old_col=Color.Lerp(old_col,new_col,add_total);//今と変えたい色の間

					// The counter is clamped to the duration below, so the last interpolated call
					// already uses t=1; the call after that stores the target in btl_chr_col,
					// which later requests start from, and frees the row.
					if(app.btl_chr_color_req[i,6]>=app.btl_chr_color_req[i,4]){//時間が切れたら新しい値を取得する
						// Only indices below btl_chr_max have a stored colour; larger ones are
						// tinted but keep no record.
						if(idx<app.btl_chr_max){
							app.btl_chr_col[idx,0]=new_col.r;//反映
							app.btl_chr_col[idx,1]=new_col.g;//反映
							app.btl_chr_col[idx,2]=new_col.b;//反映
						}
						app.btl_chr_color_req[i,0]=-1;//削除
						app.btl_chr_color_req[i,1]=-1;//削除
						app.btl_chr_color_req[i,2]=-1;//削除
						app.btl_chr_color_req[i,3]=-1;//削除
						app.btl_chr_color_req[i,4]=-1;//削除
						app.btl_chr_color_req[i,5]=-1;//削除
						app.btl_chr_color_req[i,6]=0;//削除
					}else{//時間がきれるまで
						//何かを足す値をためて速度調整、最後にaddsys_speedがadd_speedを上回った時それを入れて０にする
						app.btl_chr_color_req[i,6]+=(short)(1f * ply_speed);
						if(app.btl_chr_color_req[i,6]>=app.btl_chr_color_req[i,4]){//時間が切れたら新しい値を数値が越えないように
							app.btl_chr_color_req[i,6]=app.btl_chr_color_req[i,4];
						}
					}
					// Applied on every active call at the character's area taken from
					// btl_chr_area.
					g3d_col_set_chr(app,app.btl_chr_area[idx],old_col.r,old_col.g,old_col.b,old_col.a,0);
				}else{//待ち時間中
					app.btl_chr_color_req[i,5]-=(short)(1f * ply_speed);
				}
			}
		}
	}
	//----------------[画像可変対応用追加処理]--------------------
	//透明．不透明通過のボード用追加変更
	//キャラに透過値を要求する(効果終了を見て削除)
	void btl_chr_alpha_req_set(GameLib app,int idx,int alpha,int time,int wait){
		int i;
		for(i=0;i<KEY_DIR_16;i++){
			// Same slot rule as the colour queue; columns are target, alpha in percent, duration,
			// delay and counter.
			if(app.btl_chr_alpha_req[i,0]==-1){
				app.btl_chr_alpha_req[i,0]=(short)idx;
				app.btl_chr_alpha_req[i,1]=(short)alpha;//透過値
				app.btl_chr_alpha_req[i,2]=(short)time;//時間
				app.btl_chr_alpha_req[i,3]=(short)wait;//反応待ち時間
				app.btl_chr_alpha_req[i,4]=(short)0;//タイマーカウント
				break;
			}
		}
	}
	//透明．不透明通過のボード用追加変更
	//キャラに透過値を要求する(リクエストチェック)
	void btl_chr_alpha_req_chk(GameLib app){
		int	 i;
		for(i=0;i<KEY_DIR_16;i++){
			if(app.btl_chr_alpha_req[i,0]!=-1){//キャラ登録がある
				if(app.btl_chr_alpha_req[i,3]<=0){//待ち時間確認
					int al;
					int idx=app.btl_chr_alpha_req[i,0];
					float alp;
					if(idx<app.btl_chr_max){
						// Integer arithmetic in percent: from 100 towards 0 over duration 20,
						// counter 5 gives (0-100)*5/20 = -25, so alpha 0.75. btl_chr_alpha changes
						// only on completion, so the start value stays fixed.
						al=((app.btl_chr_alpha_req[i,1] - app.btl_chr_alpha[idx])*app.btl_chr_alpha_req[i,4])/app.btl_chr_alpha_req[i,2];//チェック値/100
						alp=(app.btl_chr_alpha[idx]+al)/100f;
					}else{//背景用
					    // Indices at or above btl_chr_max have no stored alpha and are treated as
					    // starting from 100.
					    al=((app.btl_chr_alpha_req[i,1] - 100)*app.btl_chr_alpha_req[i,4])/app.btl_chr_alpha_req[i,2];//チェック値/100
						alp=(100+al)/100f;
					}
					// On completion the exact target is used and, for characters, kept in
					// btl_chr_alpha so later colour and alpha requests start from it.
					if(app.btl_chr_alpha_req[i,4]>=app.btl_chr_alpha_req[i,2]){//時間が切れたら新しい値を取得する
						alp=app.btl_chr_alpha_req[i,1]/100f;//反映
						if(idx<app.btl_chr_max){
							app.btl_chr_alpha[idx]=app.btl_chr_alpha_req[i,1];//反映
						}
						app.btl_chr_alpha_req[i,0]=-1;//削除
						app.btl_chr_alpha_req[i,1]=-1;//削除
						app.btl_chr_alpha_req[i,2]=-1;//削除
						app.btl_chr_alpha_req[i,3]=-1;//削除
						app.btl_chr_alpha_req[i,4]=0;//削除
					}else{//時間がきれるまで
						//何かを足す値をためて速度調整、最後にaddsys_speedがadd_speedを上回った時それを入れて０にする
						app.btl_chr_alpha_req[i,4]+=(short)(1f * ply_speed);
						if(app.btl_chr_alpha_req[i,4]>=app.btl_chr_alpha_req[i,2]){//時間が切れたら新しい値を数値が越えないように
							app.btl_chr_alpha_req[i,4]=app.btl_chr_alpha_req[i,2];
						}
					}
					// The stored btl_chr_col colour is reused, so only transparency changes.
					g3d_col_set_chr(app,app.btl_chr_area[idx],app.btl_chr_col[idx,0],app.btl_chr_col[idx,1],app.btl_chr_col[idx,2],alp,0);
				}else{//待ち時間中
					app.btl_chr_alpha_req[i,3]-=(short)(1f * ply_speed);
				}
			}
		}
	}
	//1026のボード用追加変更
	//キャラに移動値を要求する(効果終了を見て削除)
	void btl_chr_trans_req_set(GameLib app,int idx,Vector3 vec,float fov,int time,int wait){
		int i;
		// Sixty rows here, against KEY_DIR_16 in the other queues. Columns: target, duration,
		// delay, counter, target field of view times 100, and column 5 later holds the zoom per
		// step. reqf row 0 is the destination and row 1 the start, zeroed until the first active
		// call reads it.
		for(i=0;i<60;i++){
			if(app.btl_chr_trans_req[i,0]==-1){
				app.btl_chr_trans_req[i,0]=(short)idx;
				app.btl_chr_trans_req[i,1]=(short)time;//時間
				app.btl_chr_trans_req[i,2]=(short)wait;//反応待ち時間
				app.btl_chr_trans_req[i,4]=(short)((fov*100f));//カメラズーム値
				app.btl_chr_trans_req[i,3]=(short)0;//タイマーカウント
				app.btl_chr_trans_reqf[i,0]=vec;//位置設定
				app.btl_chr_trans_reqf[i,1].x=0f;//開始時の位置の事、キャラ位置の取得
				app.btl_chr_trans_reqf[i,1].y=0f;//開始時の位置の事、キャラ位置の取得
				app.btl_chr_trans_reqf[i,1].z=0f;//開始時の位置の事、キャラ位置の取得
				app.chr_move_flg=true;//移動指示有
				break;
			}
		}
	}
	//1026のボード用追加変更
	//キャラに移動値を要求する(リクエストチェック)
	void btl_chr_trans_req_chk(GameLib app){
		int i,j,ch;
		int fr_sys=0;
		float add_add,ff;
		Vector3 v1=new Vector3(0f,0f,0f);
		for(i=0;i<60;i++){
			if(app.btl_chr_trans_req[i,0]!=-1){//キャラ番号があるもの
				app.chr_move_flg=true;//移動指示有
				if(app.btl_chr_trans_req[i,2]<=0){//移動スタートの時
					ch=app.btl_chr_trans_req[i,0];//キャラ番号取得
				    // KEY_DIR_8 selects the camera: on the first active call the start is kp_cam,
				    // and column 5 gets the zoom per step in hundredths; field of view 60 to 40
				    // over 20 steps gives (4000-6000)/20 = -100, that is -1.0 per call.
				    if (ch==KEY_DIR_8){
						if(app.btl_chr_trans_req[i,3]==0){
							app.btl_chr_trans_reqf[i,1]=app.kp_cam;//キャラ位置の取得
							app.btl_chr_trans_req[i,5]=(short)((app.btl_chr_trans_req[i,4] - field_of_view*100f) / app.btl_chr_trans_req[i,1]);//長さ/速度panを取る(画面奥から手前に映像を移動をしている)
						}
					}else{
						// Other targets become an index into GSYS.cobj_data_obj: from KEY_DIR_10
						// upward they map onto KEY_DIR_19 onward, KEY_DIR_9 maps to 3, player
						// indices go through scr_hensu from 1211, and the rest become 8 plus their
						// offset past btl_ply_max.
						if(ch>=KEY_DIR_10){//モーションオブジェじゃないキャラ番号位置調整(画像キャラ付近のOBJの移動は禁止)
							fr_sys=KEY_DIR_19 + (ch - KEY_DIR_10);//ボードナンバー修正用(KA-012)
						}else if(ch==KEY_DIR_9){//リストナンバー修正用(KA-011)(敵)
							fr_sys=3;
						}else if(ch<app.btl_ply_max){//リストナンバー修正用(味方)
							fr_sys=app.scr_hensu[1210+1+ch];
						}else{//リストナンバー修正用(NPC)
							fr_sys=8 + ch - app.btl_ply_max;
						}
					    // The start is read once, while the counter is still 0; a missing object
					    // leaves it at zero.
					    if( app.btl_chr_trans_req[i,3]==0 && GSYS.cobj_data_obj[fr_sys]!=null){
							app.btl_chr_trans_reqf[i,1]=GSYS.cobj_data_obj[fr_sys].transform.position;//キャラ位置の取得
						}
					}
					// Every loop pass adds the same amount, ff*(1+0.5*c/T) with c the counter and
					// T the duration, so t = c/T*(1+0.5*c/T): T=10, c=5 gives 0.625. Vector3.Lerp
					// clamps t at 1, reached once c/T passes about 0.73, so the move speeds up and
					// then holds at the destination.
					ff=(1f/app.btl_chr_trans_req[i,1]);//移動させる比率取得
					add_add=0;
					for(j=0;j<app.btl_chr_trans_req[i,3];j++){//キャラの移動値カウントを区切った数分比率をだす
						add_add+=(ff * 1f * 1f);//キャラの移動値カウントを区切った数分比率をだす(ｆは区切ったひと + 初速)
						add_add+=(ff * 0.5f*1f) - (ff * 0.5f * 1f*(app.btl_chr_trans_req[i,1]-app.btl_chr_trans_req[i,3])) / app.btl_chr_trans_req[i,1];//区切り位置による１比率増える移動値
					}
					v1=Vector3.Lerp(app.btl_chr_trans_reqf[i,1],app.btl_chr_trans_reqf[i,0],add_add);//今のキャラ位置と移動位置の間を今の区切り位置から取ってくる
					// Zoom is added on every active call rather than interpolated, so its total
					// depends on how many calls run; the finishing branch sets field_of_view to
					// the target to remove any difference.
					if(ch==KEY_DIR_8 && app.btl_chr_trans_req[i,5]!=0){//カメラズーム値
						ff=app.btl_chr_trans_req[i,5]/100f;
						field_of_view+=ff;//足して見せている
					}
					
					// Columns 4 and 5 are left as they are here; the next set call rewrites column
					// 4 and the camera path recomputes column 5.
					if(app.btl_chr_trans_req[i,3]>=app.btl_chr_trans_req[i,1]){//時間が切れたら新しい値を取得する
						v1=app.btl_chr_trans_reqf[i,0];//反映
						if(ch==KEY_DIR_8){
							field_of_view=app.btl_chr_trans_req[i,4]/100f;//反映(ずれ防止)
						}
						app.btl_chr_trans_req[i,0]=-1;//削除
						app.btl_chr_trans_req[i,1]=-1;//削除
						app.btl_chr_trans_req[i,2]=-1;//削除
						app.btl_chr_trans_req[i,3]=-1;//削除
						app.btl_chr_trans_reqf[i,0].x=0f;//値削除
						app.btl_chr_trans_reqf[i,0].y=0f;//値削除
						app.btl_chr_trans_reqf[i,0].z=0f;//値削除
						app.btl_chr_trans_reqf[i,1].x=0f;//値削除
						app.btl_chr_trans_reqf[i,1].y=0f;//値削除
						app.btl_chr_trans_reqf[i,1].z=0f;//値削除
					}else{//時間がきれるまで
						//何かを足す値をためて速度調整、最後にaddsys_speedがadd_speedを上回った時それを入れて０にする
						app.btl_chr_trans_req[i,3]+=(short)(1f * ply_speed);
						if(app.btl_chr_trans_req[i,3]>=app.btl_chr_trans_req[i,1]){//時間が切れたら新しい値を数値が越えないように
							app.btl_chr_trans_req[i,3]=app.btl_chr_trans_req[i,1];
						}
					}
					// The camera position goes to _cam; other targets are moved through
					// M_postTranslate2 with their object index.
					if(ch==KEY_DIR_8){//画像可変対応用(カメラ)
						_cam=v1;//反映
					}else{//キャラ
	            		M_postTranslate2(fr_sys, v1.x, v1.y, v1.z);
					}
				}else{//キャラが動き出すまで
					app.btl_chr_trans_req[i,2]-=(short)(1f * ply_speed);
				}
			}
		}
	}
	//画像可変対応用
	//キャラに角度値を要求する(効果終了を見て削除)
	void btl_chr_rotate_req_set(GameLib app,int idx,Vector3 vec,int time,int wait){
		int i;
		for(i=0;i<KEY_DIR_16;i++){
			// Rotation rows hold target, duration, delay and counter; reqf row 0 is the goal
			// converted from Euler degrees, and row 1 the start, read when the tween begins.
			if(app.btl_chr_rotate_req[i,0]==-1){
				app.btl_chr_rotate_req[i,0]=(short)idx;
				app.btl_chr_rotate_req[i,1]=(short)time;//時間
				app.btl_chr_rotate_req[i,2]=(short)wait;//反応待ち時間
				app.btl_chr_rotate_req[i,3]=(short)0;//タイマーカウント
				app.btl_chr_rotate_reqf[i,0]=Quaternion.Euler(vec);//位置設定
				app.btl_chr_rotate_reqf[i,1]=Quaternion.identity;//開始時の位置の事、キャラ位置の取得
				app.chr_move_flg=true;//移動指示有
				break;
			}
		}
	}
	//角度情報をオイラー角に直さず直接
	//キャラに角度値を要求する(効果終了を見て削除)
    void btl_chr_rotate_req_set2(GameLib app, int idx, Quaternion qua, int time, int wait)
    {
	    	// Same as btl_chr_rotate_req_set, but the quaternion is stored unchanged with no Euler
	    	// conversion.
	    	int i;
	    	for(i=0;i<KEY_DIR_16;i++){
	    		if(app.btl_chr_rotate_req[i,0]==-1){
	    			app.btl_chr_rotate_req[i,0]=(short)idx;
	    			app.btl_chr_rotate_req[i,1]=(short)time;//時間
	    			app.btl_chr_rotate_req[i,2]=(short)wait;//反応待ち時間
					app.btl_chr_rotate_req[i,3]=(short)0;//タイマーカウント
	    			app.btl_chr_rotate_reqf[i,0]=qua;//位置設定
	    			app.btl_chr_rotate_reqf[i,1]=Quaternion.identity;//開始時の位置の事、キャラ位置の取得
	    			app.chr_move_flg=true;//移動指示有
	    			break;
	    		}
	    	}
    }
    //画像可変対応用
    //キャラに角度値を要求する(方向角度のセット)
    void btl_chr_rotate_req_chk(GameLib app)
    {
        int i, j, ch;
        int fr_no = 0;
        float ff;

        Quaternion q1 = Quaternion.identity;
        for (i = 0; i < KEY_DIR_16; i++)
        {
            if (app.btl_chr_rotate_req[i, 0] != -1)
            {//キャラ番号があるもの
                app.chr_move_flg = true;//移動指示有
                if (app.btl_chr_rotate_req[i, 2] <= 0)
                {//移動スタートの時
                    ch = app.btl_chr_rotate_req[i, 0];//キャラ番号取得
                    // For the camera the start is the quaternion kp_qua.
                    if (ch == KEY_DIR_8)
                    {//カメラ特有条件追加(取ってくる値はvec3のオイラー角ではなくq(4)で取ってくる)
                        if (app.btl_chr_rotate_req[i, 3] == 0)
                        {
                            app.btl_chr_rotate_reqf[i, 1] = app.kp_qua;//キャラ位置の取得
                        }
                    }
                    else
                    {
                        //キャラ番号位置調整
                        if (ch < app.btl_ply_max)
                        {//味方
                            fr_no = app.scr_hensu[1210 + 1 + ch];
                        }
                        else
                        {//NPC
                            fr_no = 8 + ch - app.btl_ply_max;
                        }
                        if (app.btl_chr_rotate_req[i, 3] == 0 && GSYS.cobj_data_obj[fr_no] != null)
                        {
                            app.btl_chr_rotate_reqf[i, 1] = GSYS.cobj_data_obj[fr_no].transform.rotation;//キャラ向きの取得
                        }
                    }
                    // The sum over j<c of ff*(1-j/T) gives t = c/T - c(c-1)/(2T²), an ease-out:
                    // T=10, c=5 gives 0.5-0.1 = 0.4. At c=T the sum is (T+1)/(2T), 0.55 for T=10,
                    // and the finishing branch then substitutes the goal itself.
                    ff = (1f / app.btl_chr_rotate_req[i, 1]);//回転させる比率取得
                    float add_add = 0;
                    for (j = 0; j < app.btl_chr_rotate_req[i, 3]; j++)
                    {//キャラの回転値カウントを区切った数分比率をだす
                        add_add += (ff * 1f) - (ff * j / app.btl_chr_rotate_req[i, 1]);//時間ｔ(今のカウント数/移動値時間)割る比率ｆに１で最初の初速，回転値を上から減らしていくイージング計算
                    }
                    q1 = Quaternion.Lerp(app.btl_chr_rotate_reqf[i, 1], app.btl_chr_rotate_reqf[i, 0], add_add);//今のキャラ位置と移動位置の間を今の区切り位置から取ってくる
                    if (app.btl_chr_rotate_req[i, 3] >= app.btl_chr_rotate_req[i, 1])
                    {//時間が切れたら新しい値を取得する(先に時間が切れても後の命令に同じ回転にならないようにとるときは制限加算)
                        q1 = app.btl_chr_rotate_reqf[i, 0];//反映
                        app.btl_chr_rotate_req[i, 0] = -1;//削除
                        app.btl_chr_rotate_req[i, 1] = -1;//削除
                        app.btl_chr_rotate_req[i, 2] = -1;//削除
                        app.btl_chr_rotate_req[i, 3] = -1;//削除
                        app.btl_chr_rotate_reqf[i, 0] = Quaternion.identity;//値削除
                        app.btl_chr_rotate_reqf[i, 1] = Quaternion.identity;//値削除
                    }
                    else
                    {//時間がきれるまで
                     //何かを足す値をためて速度調整、最後にaddsys_speedがadd_speedを上回った時それを入れて０にする
                        app.btl_chr_rotate_req[i, 3] += (short)(1f * ply_speed);
                        if (app.btl_chr_rotate_req[i, 3] >= app.btl_chr_rotate_req[i, 1])
                        {//時間が切れたら新しい値を数値が越えないように
                            app.btl_chr_rotate_req[i, 3] = app.btl_chr_rotate_req[i, 1];
                        }
                    }
                    if (ch == KEY_DIR_8)
                    {//画像可変対応用(カメラ)
                        _rot = q1;//反映
                    }
                    else if(GSYS.cobj_data_obj[fr_no]!=null)
                    {//キャラ
                        GSYS.cobj_data_obj[fr_no].transform.rotation = q1;
                    }
                }
                else
                {//キャラが動き出すまで
                    app.btl_chr_rotate_req[i, 2] -= (short)(1f * ply_speed);
                }
            }
        }
    }
    //画像可変対応用キャラのサイズを変更
    void btl_chr_scale_req_set(GameLib app,int idx,int scale,int time,int wait){
    	int i;
    	for(i=0;i<KEY_DIR_16;i++){
    		// Scale rows: target, duration, delay, counter, target scale in hundredths, and the x
    		// scale in hundredths at request time, which is negative when that axis is flipped.
    		if(app.btl_chr_scale_req[i,0]==-1){
    		    app.btl_chr_scale_req[i,0]=(short)idx;
    			app.btl_chr_scale_req[i,1]=(short)time;//時間
    			app.btl_chr_scale_req[i,2]=(short)wait;//反応待ち時間
				app.btl_chr_scale_req[i,3]=(short)0;//タイマーカウント
    			app.btl_chr_scale_req[i,4]=(short)scale;//スケール値
				app.btl_chr_scale_req[i,5]=(short)(app.btl_chr_scale[idx,0]*100);//今の値
    			app.chr_move_flg=true;//移動指示有
    			break;
    		}
    	}
    }
    //スケールサイズの変更
    void btl_chr_scale_req_chk(GameLib app)
    {
        int i, ch;
        int fr_sys = 0;
        for (i = 0; i < KEY_DIR_16; i++)
        {
            if (app.btl_chr_scale_req[i, 0] != -1)
            {//キャラ番号があるもの
                app.chr_move_flg = true;//移動指示有
                if (app.btl_chr_scale_req[i, 2] <= 0)
                {//スケールのスタートの時
                    ch = app.btl_chr_scale_req[i, 0];//キャラ番号取得
                    if (ch < app.btl_ply_max)
                    {
                        fr_sys = app.scr_hensu[1210 + 1 + ch];
                    }
                    else
                    {
                        fr_sys = 8 + ch - app.btl_ply_max;
                    }
                    //スケールサイズ取得
                    float v1 = (float)(app.btl_chr_scale_req[i, 4] - app.btl_chr_scale_req[i, 5]) / (float)app.btl_chr_scale_req[i, 1] / 100f; //1カウントあたりのスケール変化値
                    float add_add = v1 * (float)app.btl_chr_scale_req[i, 3];//今のカウントまでの変化値
                    if (app.btl_chr_scale_req[i, 3] >= app.btl_chr_scale_req[i, 1])
                    {//時間が切れたら新しい値を取得する(移動の形と同じ)
                        // At completion the stored x scale becomes the target and y moves by the
                        // same amount, then add_add is zeroed so the M_postScale call below draws
                        // the stored values.
                        add_add = (app.btl_chr_scale_req[i, 4] / 100f) - app.btl_chr_scale[ch, 0];
                        app.btl_chr_scale[ch, 0] += add_add;
                        // A negative start marks a flipped x; y then moves opposite to x, so x
                        // going from -1.0 to -1.5 raises y by 0.5.
                        if (app.btl_chr_scale_req[i, 5] < 0)
                        {
                            app.btl_chr_scale[ch, 1] += add_add * -1;
                        }
                        else
                        {
                            app.btl_chr_scale[ch, 1] += add_add;
                        }
                        add_add = 0;
                        app.btl_chr_scale_req[i, 0] = -1;//削除(Xは+-反転していけない)
                        app.btl_chr_scale_req[i, 1] = -1;//削除
                        app.btl_chr_scale_req[i, 2] = -1;//削除
                        app.btl_chr_scale_req[i, 3] = -1;//削除
                        app.btl_chr_scale_req[i, 4] = 0;//削除
                        app.btl_chr_scale_req[i, 5] = 0;//削除
                    }
                    else
                    {//時間がきれるまで
                        //何かを足す値をためて速度調整、最後にaddsys_speedがadd_speedを上回った時それを入れて０にする
                        app.btl_chr_scale_req[i, 3] += (short)(1f * ply_speed);
                        if (app.btl_chr_scale_req[i, 3] >= app.btl_chr_scale_req[i, 1])
                        {//時間が切れたら新しい値を数値が越えないように
                            app.btl_chr_scale_req[i, 3] = app.btl_chr_scale_req[i, 1];
                        }
                    }
                    // Z is passed through unchanged; this queue never animates it.
                    if (app.btl_chr_scale_req[i, 5] < 0)
                    {
                        M_postScale(fr_sys
                            , app.btl_chr_scale[ch, 0] + add_add
                            , app.btl_chr_scale[ch, 1] + (add_add * -1)
                            , app.btl_chr_scale[ch, 2]);
                    }
                    else
                    {
                        M_postScale(fr_sys
                            , app.btl_chr_scale[ch, 0] + add_add
                            , app.btl_chr_scale[ch, 1] + add_add
                            , app.btl_chr_scale[ch, 2]);
                    }
                } else
                {//キャラが動き出すまで
                    app.btl_chr_scale_req[i, 2]-= (short)(1f * ply_speed);
                }
            }
        }
    }

    //画像可変対応用キャラのサイズを変更
    void btl_chr_scale_req_set2(GameLib app,int idx,float scale_x,float scale_y ,float scale_z,int time,int wait){
	    	int i;
	    	for(i=0;i<KEY_DIR_16;i++){
				// Second scale queue with its own tables: the target is a float vector for all
				// three axes, and the start vector is taken at request time from btl_chr_scale,
				// with x negated when btl_vector_flg_chk returns nonzero.
				if(app.btl_chr_scale_req2[i,0]==-1){
	    		    app.btl_chr_scale_req2[i,0]=(short)idx;
	    			app.btl_chr_scale_req2[i,1]=(short)time;//時間
	    			app.btl_chr_scale_req2[i,2]=(short)wait;//反応待ち時間
					app.btl_chr_scale_req2[i,3]=(short)0;//タイマーカウント
			    	app.btl_chr_scale_req2f[i,0]=new Vector3(scale_x,scale_y,scale_z);//このスケール値まで変化する
			    	if(btl_vector_flg_chk(app,idx)==0){//いつものままの時
			        	app.btl_chr_scale_req2f[i,1]=new Vector3(app.btl_chr_scale[idx,0],app.btl_chr_scale[idx,1],app.btl_chr_scale[idx,2]);
					}else{//反転していたら
			        	app.btl_chr_scale_req2f[i,1]=new Vector3(app.btl_chr_scale[idx,0]*-1,app.btl_chr_scale[idx,1],app.btl_chr_scale[idx,2]);
					}
	    			app.chr_move_flg=true;//移動指示有
	    			break;
	    		}
	    	}
    }

}

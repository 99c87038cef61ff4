/*
 * Moves game characters and buffers dash input for the partial gameSystem class; every method
 * works on the GameLib passed in plus a few fields held here. worp_pos_para_set looks a
 * character's chip position up in fall_area_tbl. It then either queues forced-move parameters from
 * fall_worp_tbl or picks a destination and hands it to gctrl_chara_worp, which places the
 * character, resets scroll and dash state, and mirrors positions into the scr_hensu slots for
 * characters 0 and 1. Dash input lives in spc_key_buff, an eight-slot ring indexed by spc_key_st
 * and spc_key_ed: spc_key_set starts or extends an entry, spc_key_chk spends it one tick per call,
 * and spc_key_init empties it. The other helpers give move speed, snap positions to the speed
 * grid, test side and distance contact, and draw table-driven pattern cuts.
 */
using UnityEngine;



//=====================================================================
public partial class gameSystem
{
	//-------------------------------------------------------------------
	private GCHR_PTN_CTRL[] gchr_ptn_ctrl_work;
	//-----------------------------------------
	// 特殊キー処理用バッファ
	private long[][] spc_key_buff = new long[][] {
		new long[]{ 0, 0, 0 ,0,0,0} // 0=キーコード,1=累積時間,2=方向変更回数カウンタ,3=前回のキーコード,4=移動ベクトルX,5=移動ベクトルY
		,new long[]{ 0, 0, 0 ,0,0,0} // 0=キーコード,1=累積時間,2=方向変更回数カウンタ,3=前回のキーコード,4=移動ベクトルX,5=移動ベクトルY
		,new long[]{ 0, 0, 0 ,0,0,0} // 0=キーコード,1=累積時間,2=方向変更回数カウンタ,3=前回のキーコード,4=移動ベクトルX,5=移動ベクトルY
		,new long[]{ 0, 0, 0 ,0,0,0} // 0=キーコード,1=累積時間,2=方向変更回数カウンタ,3=前回のキーコード,4=移動ベクトルX,5=移動ベクトルY
		,new long[]{ 0, 0, 0 ,0 ,0,0} // 0=キーコード,1=累積時間,2=方向変更回数カウンタ,3=前回のキーコード,4=移動ベクトルX,5=移動ベクトルY
		,new long[]{ 0, 0, 0 ,0
			,0,0
		} // 0=キーコード,1=累積時間,2=方向変更回数カウンタ,3=前回のキーコード,4=移動ベクトルX,5=移動ベクトルY
		,new long[]{ 0, 0, 0 ,0,0,0} // 0=キーコード,1=累積時間,2=方向変更回数カウンタ,3=前回のキーコード,4=移動ベクトルX,5=移動ベクトルY
		,new long[]{ 0, 0, 0 ,0,0,0} // 0=キーコード,1=累積時間,2=方向変更回数カウンタ,3=前回のキーコード,4=移動ベクトルX,5=移動ベクトルY
	}; // 特殊キー処理（ダッシュ）
	/// <summary>
	/// Unit X/Y step per direction index from key_vect_get; 0 to 3 change one axis and 4 to 7 both.
	/// spc_key_vect_get multiplies the chosen row by the dash count, so index 5 with a count of 6
	/// adds (6, -6).
	/// </summary>
	private int[][] vect_spd_tbl = new int[][]{ // 移動ベクトル変動テーブル
			new int[]{ 0,-1 } // NUM=0
			,new int[]{ 0,1 } // NUM=1
			,new int[]{ -1,0 } // NUM=2
			,new int[]{ 1,0 } // NUM=3
							  // 二分割
			,new int[]{ -1,-1 } // NUM=4
			,new int[]{ 1,-1 } // NUM=5
			,new int[]{ 1,1 } // NUM=6
			,new int[]{ -1,1 } // NUM=7
		};
	/// <summary>
	/// Separate GameLib instance; key_vect_get reads its jidou_muki as the fallback direction, not
	/// the app passed to the other methods.
	/// </summary>
	public gameSystem.GameLib gameLibWork = new gameSystem.GameLib();
	/// <summary>
	/// Rows of {minX, minY, maxX, maxY, bank, flag} in 60-pixel chips; a row whose first entry is
	/// -1 ends the table.
	/// </summary>
	private int[][] fall_area_tbl;
	/// <summary>
	/// Read by the same row index as fall_area_tbl: entry 0 is the parameter count, entries 1 to 3
	/// are copied as parameters, and entry 4 packs two more values used when the count is above 3.
	/// </summary>
	private int[][] fall_worp_tbl;
	//=====================================================================
	// 移動速度を返す
	private int chr_mov_spd_get(gameSystem.GameLib app)
	{
		// Base step is 60 / cel_move_cnt; with cel_move_cnt 6 that is 10, doubled to 20 below when
		// fast movement applies.
		int a = 60 / cel_move_cnt;
		// Doubling is considered unless bits 0x2 and 0x80 of scr_hensu[4084] are both set. It also
		// needs no warp walk, no script lock, no push character and a nonzero speed_max_chk.
		if ((app.scr_hensu[4084] & 0x2) == 0 || (app.scr_hensu[4084] & 0x80) == 0)
		{
			if (app.worpWalk == 0
				&& Scr_lock_chk(app) == false
				&& app.pshChr == -1
				&& speed_max_chk(app) != 0
				)
			{
				a *= 2;
			}
		}
		// ダッシュ制御が有効なら移動速度を倍にする
		if (app.scr_flg[KEY_DIR_23] != 0)
		{
			// A nonzero scr_flg[KEY_DIR_23] overrides the result above with the doubled step,
			// except that a low byte of exactly 1 gives the base step.
			a = 60 / cel_move_cnt * 2;
			if ((app.sys_save[KEY_DIR_10] & 0xf) != 0)
			{
				a = 60 / cel_move_cnt * 2;
			}
			if ((app.scr_flg[KEY_DIR_23] & 0xff) == 1)
			{
				a = 60 / cel_move_cnt;
			}
		}
		return a;
	}
	// 移動速度が通常可能であるかをチェック
	private int speed_max_chk(gameSystem.GameLib app)
	{
		int a = 0;
		// Returns 1 when sys_save[9] is nonzero or boots_chk is true, otherwise 0.
		if (app.sys_save[9] != 0 || boots_chk(app))
		{
			a = 1;
		}
		return a;
	}
	// 子供に移動速度を変更する能力ひがあるなら行う処理
	private void boots_ctrl(gameSystem.GameLib app)
	{
	}
	// 子供に移動速度を変更する能力ひがあるかをチェック
	private bool boots_chk(gameSystem.GameLib app)
	{
		return false;
	}
	// けむりだまを投げて移動速度が通常可能であるかをチェック
	private bool spike_chk(gameSystem.GameLib app)
	{
		return false;
	}
	// WAIT用のキーデータのセット
	private void srip_spc_key_set(gameSystem.GameLib app)
	{
		app.not_srip_cnt = 0;
	}
	// キャラクターの座標位置の修正を行う
	private void ply_pos_correct(gameSystem.GameLib app, int num, int spd)
	{
		int modx, mody; // 移動速度で割ったときのあまり
		// spd is clamped to the base step, so positions align to that grid even while a doubled
		// speed is in effect.
		if (spd > 60 / cel_move_cnt)
		{
			spd = 60 / cel_move_cnt;
		}
		// Positions snap down to a multiple of spd: with spd 10 and x 127, modx is 7 and x becomes
		// 120. A negative coordinate gives a negative remainder in C#, so it moves toward zero
		// instead.
		modx = app.gchr_x[num] % spd;
		mody = app.gchr_y[num] % spd;
		if (modx != 0)
		{
			// Draw and object positions change together, and the 16.16 fixed-point copy is rebuilt
			// from the snapped value.
			app.gchr_x[num] = app.gchr_object_x[num] -= (short)modx;
			app.ply_fmov_x[num] = app.gchr_x[num] * 65536;
		}
		if (mody != 0)
		{
			app.gchr_y[num] = app.gchr_object_y[num] -= (short)mody;
			app.ply_fmov_y[num] = app.gchr_y[num] * 65536;
		}
	}
	// 線と線の当たり判定
	private sbyte line_hit_chk(gameSystem.GameLib app, int num, int chkNum)
	{
		// Returns the side of chkNum on which num lies: 1 when num's Y is at or past chkNum's
		// bottom edge, 3 when num's bottom is at or above chkNum's top, 2 right, 0 left, else -1.
		// If chkNum's centre X lies within num's inclusive width, only the vertical sides are
		// tested. Otherwise the centre Y decides whether left and right are tested.
		int sx, sy;
		int tx, ty;
		sx = app.gchr_atr_size_x[num] - 1;
		sy = app.gchr_atr_size_y[num] - 1;
		tx = app.gchr_object_x[chkNum] + app.gchr_atr_size_x[chkNum] / 2;
		ty = app.gchr_object_y[chkNum] + app.gchr_atr_size_y[chkNum] / 2;
		// 上下
		if (app.gchr_x[num] <= tx && app.gchr_x[num] + sx >= tx)
		{
			// 下
			if (app.gchr_y[num] >= app.gchr_object_y[chkNum] + (app.gchr_atr_size_y[chkNum] - 1))
			{
				return 1;
			}
			// 上
			if (app.gchr_y[num] + sy <= app.gchr_object_y[chkNum])
			{
				return 3;
			}
		}
		// 右左
		else if (app.gchr_y[num] <= ty && app.gchr_y[num] + sy >= ty)
		{
			// 右
			if (app.gchr_x[num] >= app.gchr_object_x[chkNum] + (app.gchr_atr_size_x[chkNum] - 1))
			{
				return 2;
			}
			// 左
			if (app.gchr_x[num] + sx <= app.gchr_object_x[chkNum])
			{
				return 0;
			}
		}
		return -1;
	}
	// 二つの座標から移動方向を求める
	private sbyte move_muki_get(gameSystem.GameLib app, short srcX, short srcY, short dstX, short dstY)
	{
		short xlen;
		short ylen;
		sbyte muki;
		// Differences are cut to short. The larger axis wins and ties count as horizontal: from
		// (0,0) to (5,5) gives 0, to (-3,2) gives 2, and a target with larger Y on the longer axis
		// gives 3.
		xlen = (short)(dstX - srcX);
		ylen = (short)(dstY - srcY);
		if (xlen < 0) { xlen *= -1; }
		if (ylen < 0) { ylen *= -1; }
		if (xlen < ylen)
		{ // 縦に移動しているとき
			if (dstY > srcY) { muki = 3; } else { muki = 1; }
		}
		else
		{ // 横に移動しているとき
			if (dstX < srcX) { muki = 2; } else { muki = 0; }
		}
		return muki;
	}
	// ワープフラグのセットと飛ばされた先のデータセット
	private void worp_pos_para_set(gameSystem.GameLib app, int num)
	{
		int i, vx, vz, bank, ii;
		int wrk;
		int playerTemp = 0, hokan;
		// Characters 0 and 1 whose slot in scr_hensu[430 + num] is negative are left untouched; a
		// held action pointing at this character is dropped.
		if (num < 2 && app.scr_hensu[430 + num] < 0) return;
		if (num == app.old_ply_act_num)
		{
			app.old_ply_act_num = -1;
		}
		i = 0;
		// Position is taken in 60-pixel chips. bank shifts the low 6 bits of scr_hensu[460] left
		// by 2 and ORs in scr_hensu[461], so 5 and 2 give 22.
		vx = app.gchr_x[num] / 60;
		vz = app.gchr_y[num] / 60;
		bank = ((app.scr_hensu[460] & 0x3f) << 2) | app.scr_hensu[461];
		// 配列の数を検索
		while (fall_area_tbl[i][0] != -1) i++;
		// The first row matching bank, the inclusive chip rectangle and a zero flag wins. With no
		// match, ii ends at the terminator's index, and the fall_worp_tbl row at that index is
		// used.
		for (ii = 0; ii < i; ii++)
		{
			// 座標が範囲内ならば該当エリア
			if (bank == fall_area_tbl[ii][4]
				&& vx >= fall_area_tbl[ii][0]
				&& vz >= fall_area_tbl[ii][1]
				&& vx <= fall_area_tbl[ii][2]
				&& vz <= fall_area_tbl[ii][3]
				&& fall_area_tbl[ii][5] == 0
				) break;
		}
		// A positive count takes the forced-move path below; zero or less takes the landing path.
		app.makParCnt = fall_worp_tbl[ii][0];
		//-------------------------------------------------------------------
		// ここから強制移動用パラメータの作成
		if (app.scr_hensu[4087] != 0)
		{
			// A pending scr_hensu[4087] request is consumed once. It clears bit 0x2 of 4084 unless
			// 0x40 is set, and makes a type 0 character set mst_lok_fall.
			app.scr_hensu[4087] = 0;
			if ((app.scr_hensu[4084] & 0x40) == 0)
			{
				app.scr_hensu[4084] &= ~0x2;
			}
			playerTemp = 1;
		}
		if (app.makParCnt > 0)
		{
			for (i = 0; i < 3; i++)
			{
				app.makParDat[i] = fall_worp_tbl[ii][i + 1];
			}
			if (app.makParCnt > 3)
			{
				// i is 3 after the copy loop, so entry 4 is unpacked. For example, 0x5E gives ms 2
				// and mw 23, stored in makParDat[3] and [4], and the count is fixed at 5.
				wrk = fall_worp_tbl[ii][i + 1];
				int mw, ms;
				ms = wrk & 3;
				mw = (wrk >> 2) & 63;
				app.makParDat[i] = mw;
				app.makParDat[i + 1] = ms;
				app.makParCnt = 5;
			}
			// 主人公のとき
			if (app.gchr_char_type[num] == 0)
			{
				// With bit 0x8 of 4084 set, the character in ply_act_num is flagged as well and
				// any held action is cleared.
				if ((app.scr_hensu[4084] & 8) != 0)
				{
					app.gchr_flg[app.ply_act_num] |= KEY_DIR_2;
					app.old_ply_act_num = -1;
				}
				// Type 0 characters pass the move on through scr_hensu 262, 254 and 251; others
				// get KEY_DIR_2 in their own flags.
				app.scr_hensu[262] = ((short)num);
				app.scr_hensu[254] = KEY_DIR_MENU;
				app.scr_hensu[251] = 1;
				if (playerTemp != 0)
				{
					app.mst_lok_fall = 1;
				}
			}
			else
			{
				app.gchr_flg[num] |= KEY_DIR_2;
			}
		}
		else
		{
			app.ply_ent_flg = 0;
			// ワープの条件に伴った処理
			vx = app.gchr_make_x[num];
			vz = app.gchr_make_y[num];
			//-------------------------------------------------------------------
			// 主人公ならGCHAR_WORKで指定されているデータを主人公のワープ座標に格納
			if (app.gchr_char_type[num] == 0)
			{
				// Type 0 characters go to the coordinates saved at scr_hensu[3892 + num] and [3894
				// + num], not their spawn point. ply_ent_flg 3 makes gctrl_chara_worp keep those
				// saved slots current.
				app.ply_ent_flg = 3;
				vx = app.scr_hensu[3892 + num];
				vz = app.scr_hensu[3894 + num];
				wrk = 0;
				if (app.scr_hensu[430 + num] >= 0 && app.scr_hensu[430 + num] < 2)
				{
					// The fall costs 5 percent of the maximum at scr_hensu[3880 + slot], rounded
					// down: a maximum of 250 costs 12. HP never ends below 1 here.
					wrk = ((app.scr_hensu[3880 + app.scr_hensu[430 + num]] * 5) / 100);
				}
				app.gchr_hp[num] -= (short)wrk;
				if (app.gchr_hp[num] <= 0)
				{
					app.gchr_hp[num] = 1;
				}

				// 二人同時に穴に落ちるフラグが有効な場合はもう片方の主人公のＨＰも減らして1未満にならないようにする
				if ((app.scr_hensu[4084] & 0x80) != 0)
				{
					// hokan flips the low bit of num, so 0 and 1 swap.
					hokan = (num + 1) & 0x1;
					if (app.scr_hensu[430 + hokan] >= 0 && app.scr_hensu[430 + hokan] < 2)
					{
						wrk = ((app.scr_hensu[3880 + app.scr_hensu[430 + hokan]] * 5) / 100);
						app.gchr_hp[hokan] -= (short)wrk;
						if (app.gchr_hp[hokan] <= 0)
						{
							app.gchr_hp[hokan] = 1;
						}
					}
				}

				app.cptDrw |= 2;
				// The controlled character is not placed here. worpPosX/Y, worpMuki, worpMap and
				// scr_hensu[257] = 6 carry the destination onward, while any other type 0
				// character is placed at once.
				if (num == app.plyIdx)
				{
					app.worpPosX = vx;
					app.worpPosY = vz;
					app.worpMuki = app.gchr_muki[num];
					app.worpMap = (short)app.scr_hensu[3890 + app.plyIdx];
					app.scr_hensu[257] = ((sbyte)6);
					app.local_map_jmp = -1;
				}
				else
				{
					gctrl_chara_worp(app, num, ((short)vx), ((short)vz), app.gchr_muki[num]);
				}
			}
			else
			{
				gctrl_chara_worp(app, num, (short)vx, (short)vz, app.gchr_muki[num]);
			}
			//-------------------------------------------------------------------
			// パーティメンバーの場合
			sp_chr_hensu_set(app, num);
		}
	}
	// キャラクター移動を行う
	private void gctrl_chara_worp(gameSystem.GameLib app, int num, short chipx, short chipy, short muki)
	{
		int vecx;
		if (num == app.plyIdx)
		{
			// 自分の操作キャラクターであるとき
			//----------------------------------------
			// メッセージ送り用のウエイタクリア
			app.ms_lock_cnt = 0;
			// 吹出しの色を白に戻す
			fukidasi_ctrl(app, (-1));
		}
		//--------------------------------------------------------------
		if (num < 2)
		{
			// For characters 0 and 1, pending damage, the slide reversal value and the animation
			// lock wait are cleared, so none of them carry across the warp.
			app.ply_dam[num] = 0;
			//すべり床の反転データを消す
			app.old_speed = ((short)(-1));
			if (num == app.plyIdx)
			{
				app.first_suberi_flg = 0;
			}
			app.chr_ptn_lock_wait[num] = 0;
		}
		app.scr_hensu[4084] &= ~0x20;
		// 視点を操作キャラクターに戻す
		app.next_sroll_init = 2;
		app.scr_x = app.scr_y = -9999;
		if (app.map_loop_worp_flg == false)
		{
			app.map_jamp_flg = true;
		}
		// マップスクロールをクリア
		app.add_scr_x = app.add_scr_y = 0;
		if (num == app.plyIdx)
		{
			// 移動キー情報を初期化
			spc_key_init(app);
		}
		//--------------------------------------------------------------
		// 移動する座標と向きをセット
		muki &= 0xff;
		// Draw and object positions take the new coordinates together; for characters 0 and 1 the
		// 16.16 copies follow.
		app.gchr_x[num] = app.gchr_object_x[num] = chipx;
		app.gchr_y[num] = app.gchr_object_y[num] = chipy;
		if (num < 2)
		{
			app.ply_fmov_x[num] = app.gchr_x[num] << 16;
			app.ply_fmov_y[num] = app.gchr_y[num] << 16;
			// With bit 0x800 of 4084 clear, an entry mode of 2 or more saves the new spot: X at
			// 3892 + num, Y at 3894 + num, and the direction in scr_hensu[4033]. With the bit set,
			// the saved slots override the coordinates passed in, unless num is ply_sub_num while
			// bit 0x2 is set.
			if ((app.scr_hensu[4084] & 0x800) == 0)
			{
				if (app.ply_ent_flg >= 2)
				{
					app.scr_hensu[3892 + num] = chipx;
					app.scr_hensu[3894 + num] = chipy;
					// Character 0's direction is the low byte and character 1's the high byte:
					// 0x0302 with character 1 facing 1 becomes 0x0102.
					if (num == 0)
					{ app.scr_hensu[4033] = (short)((app.scr_hensu[4033] & 0xff00) | (muki & 0xff)); }
					else
					{ app.scr_hensu[4033] = (short)((app.scr_hensu[4033] & 0x00ff) | ((muki & 0xff) << 8)); }
					// For the controlled character, unless bit 0x2 is set, the partner's slot is
					// written too. It uses worpPosX/YSub and worpMukiSub when they are not -1,
					// each reset after use, and otherwise the same spot. num is flipped to the
					// partner and back, so later code sees the original index.
					if (num == app.plyIdx && (app.scr_hensu[4084] & 0x2) == 0)
					{
						short wmuki, xx, yy;
						wmuki = muki;
						xx = chipx;
						yy = chipy;
						if (app.worpMukiSub != -1)
						{
							wmuki = (short)app.worpMukiSub;
							app.worpMukiSub = -1;
						}
						if (app.worpPosXSub != -1)
						{
							xx = (short)app.worpPosXSub;
							yy = (short)app.worpPosYSub;
							app.worpPosXSub = app.worpPosYSub = -1;
						}
						num = (num + 1) & 0x1;
						app.scr_hensu[3892 + num] = xx;
						app.scr_hensu[3894 + num] = yy;
						if (num == 0)
						{ app.scr_hensu[4033] = (short)((app.scr_hensu[4033] & 0xff00) | (wmuki & 0xff)); }
						else
						{ app.scr_hensu[4033] = (short)((app.scr_hensu[4033] & 0x00ff) | ((wmuki & 0xff) << 8)); }
						app.gchr_muki[num] = app.gchr_move_muki[num] = (sbyte)wmuki;

						num = (num + 1) & 0x1;
					}
				}
			}
			else if (num != app.ply_sub_num || (app.scr_hensu[4084] & 0x2) == 0)
			{
				app.gchr_x[num] = app.gchr_object_x[num] = chipx = app.scr_hensu[3892 + num];
				app.gchr_y[num] = app.gchr_object_y[num] = chipy = app.scr_hensu[3894 + num];
				if (num == 0)
				{ muki = (short)(app.scr_hensu[4033] & 0xff); }
				else
				{ muki = (short)((app.scr_hensu[4033] >> 8) & 0xff); }
			}
		}
		//----------------
		// 主人公キャラクターが指定されたとき
		if (app.ply_ent_flg > 0)
		{
			// Entry modes 1 and 2 set worpWalk and worpWalkOld to 4 for the controlled character
			// unless bit 0x800 or 0x80 of 4084 is set.
			if (num == app.plyIdx && app.ply_ent_flg <= 2 && (app.scr_hensu[4084] & 0x880) == 0)
			{
				app.worpWalk =
				app.worpWalkOld = 4;
			}
			// スクリプトで座標の書き換えを行っていれば視点とワープ座標に指定した値を格納
			if (app.ply_ent_flg < 2 && num == app.plyIdx && (app.scr_hensu[4084] & 0x800) == 0)
			{
				// Modes below 2 are saved here for the controlled character in the same layout as
				// above, including the partner copy.
				app.scr_hensu[3892 + num] = chipx;
				app.scr_hensu[3894 + num] = chipy;
				if (num == 0)
				{ app.scr_hensu[4033] = (short)((app.scr_hensu[4033] & 0xff00) | (muki & 0xff)); }
				else
				{ app.scr_hensu[4033] = (short)((app.scr_hensu[4033] & 0x00ff) | ((muki & 0xff) << 8)); }
				if ((app.scr_hensu[4084] & 0x2) == 0)
				{
					short wmuki, xx, yy;
					wmuki = muki;
					xx = chipx;
					yy = chipy;
					if (app.worpMukiSub != -1)
					{
						wmuki = (short)app.worpMukiSub;
						app.worpMukiSub = -1;
					}
					if (app.worpPosXSub != -1)
					{
						xx = (short)app.worpPosXSub;
						yy = (short)app.worpPosYSub;
						app.worpPosXSub = app.worpPosYSub = -1;
					}
					num = (num + 1) & 0x1;
					app.scr_hensu[3892 + num] = xx;
					app.scr_hensu[3894 + num] = yy;
					if (num == 0)
					{ app.scr_hensu[4033] = (short)((app.scr_hensu[4033] & 0xff00) | (wmuki & 0xff)); }
					else
					{ app.scr_hensu[4033] = (short)((app.scr_hensu[4033] & 0x00ff) | ((wmuki & 0xff) << 8)); }
					app.gchr_muki[num] = app.gchr_move_muki[num] = (sbyte)wmuki;
					num = (num + 1) & 0x1;
				}
			}
			// ply_ent_flg applies to one warp only.
			app.ply_ent_flg = 0;
		}
		app.gchr_muki[num] = app.gchr_move_muki[num] = (sbyte)muki;
		// 表示クリップ等の設定
		chr_height_set(app, num);
		//----------------
		// 指定キャラクターなら視点を切り替える
		if (num == app.scr_hensu[4085])
		{
			// When num is the character held in scr_hensu[4085], the view is rebuilt. With
			// scr_hensu[451] nonzero the partner's view is set first, so the call for num comes
			// last.
			if (app.scr_hensu[451] != 0)
			{
				app.scr_now_x = app.gchr_x[(num + 1) & 0x1];
				app.scr_now_y = app.gchr_y[(num + 1) & 0x1];
				gctrl_char_view_change(app, (num + 1) & 0x1);
			}
			app.scr_now_x = app.gchr_x[num];
			app.scr_now_y = app.gchr_y[num];
			gctrl_char_view_change(app, num);
			app.player_walk_end_flg = app.player_walk_end_flg_bk;
			app.player_walk_end_flg_bk = 0;
			app.map_rewrite_flg = 1;
			app.view_char = ((short)(-1));
			app.scr_flg[KEY_DIR_SC_DN] = 0;
			app.flo_ply_sub_flg = 0;
			app.ply_slw_cnt[0] = app.ply_slw_cnt[1] = 0;
			if (app.mag_atk_cnt > 0)
			{
				app.mag_atk_cnt = 0;
			}
			app.cptDrw |= 2;
			if (app.ply_efe_num == 5)
			{
				app.worpWalk =
				app.worpWalkOld = 0;
			}
			if (app.scr_flg[KEY_DIR_3] != 0)
			{
				app.scr_flg[KEY_DIR_3] = 0;
			}
			// On that switch, type 1 characters with flag bit 0x1 go back to their spawn positions
			// unless scr_flg[KEY_DIR_1] is set.
			for (vecx = app.eveChrCnt - 1; vecx >= 0; vecx--)
			{
				if (
					app.gchr_char_type[vecx] == 1
					&& app.scr_flg[KEY_DIR_1] == 0
					&& (app.gchr_flg[vecx] & 0x1) != 0
				)
				{
					app.gchr_x[vecx] = app.gchr_object_x[vecx] = app.gchr_make_x[vecx];
					app.gchr_y[vecx] = app.gchr_object_y[vecx] = app.gchr_make_y[vecx];
					chr_height_set(app, vecx);
				}
			}
		}
		//----------------
		if (num == 0)
		{
			if (app.scr_hensu[4085] == 0)
			{
				app.ply_efe_num = app.ply_efe_cnt = -1;
				app.gchr_flg[num] &= ~(0x800 << 8); // 相殺
			}
			// 保持バッファに入っているキャラクターオペレーションがあれば移す
			if (app.old_ply_act_num != -1)
			{
				// A held action index moves into ply_act_num and bit 0x8 is set, so the block
				// below carries that character along.
				app.scr_hensu[4084] |= 0x8;
				app.ply_act_num = app.old_ply_act_num;
				app.old_ply_act_num = -1;
			}
			if ((app.scr_hensu[4084] & 0xc) != 0)
			{
				if (app.ply_act_num > 0)
				{
					// The carried character takes this X, with its bottom row 8 pixels below this
					// Y: Y 300 and height 61 give 248. It faces 3 unless it is character 1.
					chipy = (short)(app.gchr_y[num] + 8 - (app.gchr_atr_size_y[app.ply_act_num] - 1));
					app.gchr_x[app.ply_act_num] = app.gchr_object_x[app.ply_act_num] = chipx;
					app.gchr_y[app.ply_act_num] = app.gchr_object_y[app.ply_act_num] = chipy;
					if (app.ply_act_num != 1)
					{
						muki = 3;
					}
					app.gchr_muki[app.ply_act_num] = app.gchr_move_muki[app.ply_act_num] = (sbyte)muki;
					if (app.ply_act_num < 2)
					{
						app.ply_fmov_x[app.ply_act_num] = app.gchr_x[app.ply_act_num] << 16;
						app.ply_fmov_y[app.ply_act_num] = app.gchr_y[app.ply_act_num] << 16;
						app.ply_fmov_muki[app.ply_act_num] = app.gchr_muki[app.ply_act_num];
					}
				}
				else if (app.old_ply_act_num == -1)
				{
					// With nothing to carry, bits 0x400, 0x8 and 0x4 of 4084 are cleared.
					app.scr_hensu[4084] &= ~(0x400 | 0x008 | 0x004);
				}
				else
				{
					app.scr_hensu[4084] |= 0x8;
					app.ply_act_num = app.old_ply_act_num;
					app.old_ply_act_num = -1;
				}
			}
		}
		//----------------
		if (app.draw_fall_line != 0)
		{ // ズーム処理を行っていたら初期値を設定していく
			// A fall zoom in progress is reset to 100 and the event zoom indices to -1.
			app.draw_fall_line = 0;
			app.draw_chr_zoom = 100;
			app.chr_eve_fal_siz = (short)(
			app.chr_eve_num_sub =
			(short)(app.chr_eve_num = -1));
			// フィールド毎の表示クリップ位置を調整
			if (num < 2)
			{
				app.draw_fall_line_fall[num] = 0;
				app.draw_chr_zoom_fall[num] = 100;
			}
		}
		app.now_chr_worp_flg = 1;
		if (num == app.plyIdx)
		{
			// 上に乗っているオブジェクトをチェック
			map_top_obj_chk(app);
		}
	}
	// キャラクターの入っているチップ以外のチップにキャラクターの絵がかかっていれば接触していると判定
	private int chr_touch_chk(gameSystem.GameLib app, int num, short x, short y)
	{
		// Scans from the highest index down and returns the first character touching num at (x,
		// y), or -1 when the scan ends. For the controlled character, gchr_rinsetu_idx is returned
		// as soon as the scan reaches it, with no distance test.
		int i = app.eveChrCnt - 1;
		while (i >= 0)
		{
			if (num == app.plyIdx && gchr_rinsetu_idx == i) return i;
			// num itself, type 14 characters, characters outside the scroll area, dead ones and
			// those with flag 0x20 are skipped.
			if (i != num && app.gchr_char_type[i] != 14)
			{
				if (chk_scr_area(app, i, (int)app.gchr_x[i], (int)app.gchr_y[i], 0, 0) == true)
				{
					if (gchr_chk_life(app, i) && (app.gchr_flg[i] & 0x20) == 0)
					{
						// キャラクター間の距離で接触を判定
						int len = sub_dis_get_light(app, x, y, app.gchr_x[i], app.gchr_y[i]);
						// Contact means a distance below num's width minus 16; a width of 60 gives
						// a threshold of 44.
						if (len < app.gchr_atr_size_x[num] - 16)
						{
							break;
						}
					}
				}
			}
			i--;
		}
		return i;
	}
	// イベントで移動を行っていたキャラクターのオペレーションを終了
	private void move_lop_end_set(gameSystem.GameLib app, int num)
	{
		// Setting move_pos_idx to move_pos_cnt ends the route. Object positions are synced to the
		// drawn position, as are the fixed-point copies for characters 0 and 1.
		int pos = move_chr_chk(app, num);
		if (pos >= 0)
		{
			app.move_pos_idx[pos] = app.move_pos_cnt[pos];
			app.gchr_object_x[num] = (short)app.gchr_x[num];
			app.gchr_object_y[num] = (short)app.gchr_y[num];
			app.move_lop_flg[pos] = 0;
			app.move_lop_chr = ((short)(-1));
			if (num < 2)
			{
				app.ply_fmov_x[num] = app.gchr_x[num] << 16;
				app.ply_fmov_y[num] = app.gchr_y[num] << 16;
			}
		}
	}
	//----------------
	// スクリプト用移動イベントの吸い込みを初期化
	private void scr_eve_move_suikomi_init(gameSystem.GameLib app)
	{
		// -1 in both fields means no request is pending.
		app.scr_eve_move_suikomi_eve = ((short)(-1));
		app.scr_eve_move_suikomi_chr = ((short)(-1));
	}
	// スクリプト用移動イベントの吸い込みを要求
	private void scr_eve_move_suikomi_req(gameSystem.GameLib app, int eve, int idx)
	{
		app.scr_eve_move_suikomi_eve = (short)eve;
		app.scr_eve_move_suikomi_chr = (short)idx;
	}
	// スクリプト用移動イベントの吸い込み終了
	private void scr_eve_move_suikomi_clr(gameSystem.GameLib app, int idx)
	{
		// Clears the request only when it belongs to character idx.
		if (app.scr_eve_move_suikomi_eve != (-1)
			&& app.scr_eve_move_suikomi_chr != (-1)
			&& app.scr_eve_move_suikomi_chr == idx
		)
		{
			scr_eve_move_suikomi_init(app);
		}
	}
	// スクリプト用移動イベントの吸い込みチェック
	private int scr_eve_move_suikomi_chk(gameSystem.GameLib app, int idx, int pcnt, int vec)
	{
		int body;
		body = 0;
		if (app.scr_eve_move_suikomi_eve != (-1)
			&& app.scr_eve_move_suikomi_chr != (-1)
			&& app.scr_eve_move_suikomi_chr == idx
		)
		{
			// 座標の決定評価
			int bankCnt;
			bankCnt = app.scr_eve_move_suikomi_eve;
			// The event index is used as a character index. A target 60 wide snaps waypoint pcnt's
			// X to the target's X (likewise Y for height 60), and any snap ends the request. The
			// result is always 0.
			if (app.gchr_atr_size_x[bankCnt] == 60
				&& app.wk_move_pos_x[pcnt] != app.gchr_x[bankCnt]
			)
			{
				app.wk_move_pos_x[pcnt] = app.gchr_x[bankCnt];
				scr_eve_move_suikomi_init(app);
			}
			if (app.gchr_atr_size_y[bankCnt] == 60
				&& app.wk_move_pos_y[pcnt] != app.gchr_y[bankCnt]
			)
			{
				app.wk_move_pos_y[pcnt] = app.gchr_y[bankCnt];
				scr_eve_move_suikomi_init(app);
			}
		}
		return body;
	}
	//----------------
	// ステータス用装備品ステータスチェック
	private int soubi_status_chk(gameSystem.GameLib app, int pidx, int status)
	{
		int body;
		body = 0;
		return body;
	}
	// スクリプト用属性耐性チェック
	private int chk_ply_spc(gameSystem.GameLib app, int pidx, int zokusei)
	{
		int body = 0;
		return body;
	}
	// スクリプト用属性耐性チェック全体挙動のみのチェック
	private void chk_ply_spc_ctrl(gameSystem.GameLib app)
	{
		int cnt, cnt2;
		int num;
		int wrk;
		int body;
		// body is the controlled character's slot. It indexes the HP mirror at 3878 and maximum at
		// 3880, and a second value at 3882 capped by 3884.
		body = app.scr_hensu[430 + app.plyIdx];
		// 回復武器の恩恵を実装・力・体力
		if (app.sysTim % 10 == 0
			&& (app.joy & (0x00000400 | 0x00000080 | 0x00000040 | 0x00000008 | 0x00000001)) == 0
			&& app.movKey == 0
			&& app.worpWalk == 0
		)
		{
			// Every tenth sysTim tick with none of the listed joy bits, no move key and no warp
			// walk, recovery rounds up. A rate of 3 on a maximum of 250 adds (750 + 99) / 100 = 8,
			// capped at the maximum.
			wrk = soubi_status_chk(app, app.plyIdx, 0x8000);
			if (wrk > 0)
			{
				int pMax = app.scr_hensu[3880 + body];
				int hpUp = ((pMax * wrk) + 99) / 100;
				app.gchr_hp[app.plyIdx] += (short)hpUp;
				if (app.gchr_hp[app.plyIdx] > pMax)
				{
					app.gchr_hp[app.plyIdx] = (short)pMax;
				}
				app.scr_hensu[3878 + body] = app.gchr_hp[app.plyIdx];
			}
			wrk = soubi_status_chk(app, app.plyIdx, 0xa000);
			if (wrk > 0)
			{
				int tMax = app.scr_hensu[3884 + body];
				int tUp = ((tMax * wrk) + 99) / 100;
				app.scr_hensu[3882 + body] += (short)tUp;
				if (app.scr_hensu[3882 + body] > tMax)
				{
					app.scr_hensu[3882 + body] = (short)tMax;
				}
			}
		}

		// Nine counter pairs from scr_hensu[4034] on, one per character 0 and 1 at 4034 + 2*cnt +
		// which, drop by one per call toward zero while that slot has HP above zero. They are
		// cleared at zero HP, and a negative slot is skipped.
		for (cnt = 0; cnt < 9; cnt++)
		{
			num = 4034 + cnt * 2;
			for (cnt2 = 0; cnt2 < 2; cnt2++)
			{
				wrk = app.scr_hensu[430 + cnt2];
				if (wrk < 0)
					continue;
				if (app.scr_hensu[3878 + wrk] > 0)
				{
					if (app.scr_hensu[num + cnt2] > 0)
					{
						app.scr_hensu[num + cnt2]--;
					}
				}
				else
				{
					app.scr_hensu[num + cnt2] = 0;
				}
			}
		}
	}
	//---------------------------------------
	// 特殊キー（ダッシュ）キーブッファリセット
	private void spc_key_init(gameSystem.GameLib app)
	{
		// Equal read and write indices mean an empty ring; slot contents are not cleared.
		spc_key_st = spc_key_ed = 0;
		app.ply_spd_chg[0] = app.ply_spd_chg[1] = ((short)(0));
		app.chr_ptn_lock[0] = app.chr_ptn_lock[1] = 0;
		app.suberi_key[0] = app.suberi_key[1] = 0;
	}
	// ダッシュのキーブッファを判定
	private long spc_key_chk(gameSystem.GameLib app)
	{
		int ts, te;
		long key;
		// Returns -1 when the ring is empty or the head has no time; otherwise returns the head
		// key and spends one tick. When the head runs out, the read index wraps at 8, and -2 is
		// returned if the ring is then empty: a lone slot with time 2 gives its key, then -2.
		key = -1;
		ts = spc_key_st;
		te = spc_key_ed;
		if (ts != te && spc_key_buff[ts][1] > 0)
		{
			key = spc_key_buff[ts][0]; // キー情報をセット
			spc_key_buff[ts][1]--; // スライド時間を減らす
			if (spc_key_buff[ts][1] <= 0)
			{
				spc_key_buff[ts][1] = 0;
				ts++;
				if (ts >= 8) ts = 0;
				if (ts == te) key = -2;
			}
		}
		spc_key_st = ts;
		return key;
	}
	// ダッシュのキーブッファが続いているかを判定
	private int spc_key_info(gameSystem.GameLib app)
	{
		int ts, te;
		long key;
		// Reports 1 under the same condition that makes spc_key_chk return a key, without spending
		// time.
		key = -1;
		ts = spc_key_st;
		te = spc_key_ed;
		if (ts != te && spc_key_buff[ts][1] > 0)
		{ return 1; }
		return 0;
	}
	// ダッシュのキーブッファを設定
	private void spc_key_set(gameSystem.GameLib app, long key, int cnt, int mode)
	{
		int fl;
		int ts, te;
		fl = 0;
		ts = spc_key_st;
		te = spc_key_ed;
		// Mode 2, or a scripted move of the controlled character, clears all dash state and
		// empties the ring.
		if (mode == 2 || (app.chr_mov_flg != 0 && app.chr_mov_num == app.plyIdx))
		{
			app.chr_ptn_lock[0] = app.chr_ptn_lock[1] = 0;
			app.ply_spd_chg[0] = app.ply_spd_chg[1] = (short)(0);
			app.suberi_key[0] = app.suberi_key[1] = 0;
			spc_key_st = spc_key_ed = 0;
			return;
		}
		// Mode 4 only adjusts an existing entry; on an empty ring it does nothing.
		if (mode == 4 && ts == te) return;
		// fl restarts the ring with key as its only entry: always for mode 0 and for an empty
		// ring.
		if (mode == 0) fl = 1;
		else if (ts == te)
		{
			fl = 1;
		}
		else
		{
			if (mode == 4)
			{
				// Mode 4 caps the head's remaining time at 2, then takes one off, keeping at least
				// 1.
				if (spc_key_buff[ts][1] > 2)
				{
					spc_key_buff[ts][1] = 2;
				}
				spc_key_buff[ts][1]--;
				if (spc_key_buff[ts][1] <= 0)
				{
					spc_key_buff[ts][1] = 1;
				}
			}
			int workSpd;
			// Dash speed is the base step, doubled when scr_hensu[4031] is positive and halved
			// while the head's time is below 360 / step - 2, which is 34 for a step of 10.
			workSpd = 60 / cel_move_cnt;
			if (app.scr_hensu[4031] > 0)
			{
				workSpd *= 2;
			}
			if (spc_key_buff[ts][1] < (360 / (60 / cel_move_cnt) - 2))
			{
				workSpd /= 2;
			}
			app.ply_spd_chg[app.plyIdx] = (short)workSpd;
			if ((app.scr_hensu[4084] & 0x2) != 0 && (app.scr_hensu[4084] & 0x80) != 0)
			{
				app.ply_spd_chg[app.ply_sub_num] = (short)workSpd;
			}
			if ((key & DEF_KEY_MOVE) != 0)
			{
				long data;
				// Only the movement bits are compared, so other buttons in key don't count as a
				// change of direction.
				data = spc_key_buff[ts][0] & DEF_KEY_MOVE;
				key = key & DEF_KEY_MOVE;
				// 移動キー情報の場合
				if (key != data)
				{
					// 方向が異なればスライド待ちを初期化
					app.chr_ptn_lock_wait[0] = app.chr_ptn_lock_wait[1] = -1;
					// A new direction drops speed to half a step and locks the animation to the
					// new key for the controlled character, and for both when bits 0x2 and 0x80
					// are set.
					app.ply_spd_chg[app.plyIdx] = (short)((60 / cel_move_cnt) / 2);
					app.chr_ptn_lock[app.plyIdx] = key;
					if ((app.scr_hensu[4084] & 0x4) != 0)
					{
						app.suberi_key[app.ply_sub_num] = key;
					}
					if ((app.scr_hensu[4084] & 0x2) != 0 && (app.scr_hensu[4084] & 0x80) != 0)
					{
						app.ply_spd_chg[app.ply_sub_num] = (short)((60 / cel_move_cnt) / 2);
						app.gchr_spd[app.ply_sub_num] = (short)((60 / cel_move_cnt) / 2);
						app.chr_ptn_lock[0] = key;
						app.chr_ptn_lock[1] = key;
						// With a step of 10, 60 / step is 6, so 3 ticks are removed and at least 1
						// is kept.
						spc_key_buff[ts][1] -= (60 / (60 / cel_move_cnt)) / 2;
						if (spc_key_buff[ts][1] <= 0)
						{
							spc_key_buff[ts][1] = 1;
						}
					}
					// 前回と同じ方向への変更なら回数を数える
					if (key == spc_key_buff[ts][3])
					{
						spc_key_buff[ts][2]++;
					}
					else
					{
						spc_key_buff[ts][2] = 0;
						spc_key_buff[ts][3] = key;
					}
					// More than 9 changes recorded under the same key restart the ring with half
					// the requested count.
					if (spc_key_buff[ts][2] > 9)
					{
						fl = 1;
						cnt /= 2;
					}
				}
				else
				{
					// 方向が同じならスライド時間を増やす
					app.chr_ptn_lock[0] = app.chr_ptn_lock[1] = 0;
					// Holding the same direction adds 60 / step ticks (6 for a step of 10), capped
					// at 360 / step (36). Passing the cap plays sound 24 only while
					// first_suberi_flg is still 0.
					spc_key_buff[ts][1] += (60 / (60 / cel_move_cnt));
					if (spc_key_buff[ts][1] > (360 / (60 / cel_move_cnt)))
					{
						if (app.first_suberi_flg == 0)
						{
							snd_req_sub(app, 24, 1); // ダッシュ
						}
						app.first_suberi_flg = 4;
						spc_key_buff[ts][1] = (360 / (60 / cel_move_cnt));
					}
					spc_key_buff[ts][2] = 0;
					spc_key_buff[ts][3] = key;
					app.suberi_key[app.plyIdx] = key;
					if ((app.scr_hensu[4084] & 0x2) == 0)
					{
						app.suberi_key[app.ply_sub_num] = key;
					}
				}
				// A head with no time left restarts the ring with key.
				if (spc_key_buff[ts][1] <= 0)
				{
					fl = 1;
				}
			}
		}
		if (fl != 0)
		{
			// The restart writes key as the only entry at slot 0 with count cnt. Its vector is
			// added to columns 4 and 5 of slot 0, which keep the values left from earlier use.
			app.chr_ptn_lock_wait[0] = app.chr_ptn_lock_wait[1] = -1;
			app.ply_spd_chg[0] = app.ply_spd_chg[1] = ((short)(0));
			spc_key_st = spc_key_ed = 0;
			te = 0;
			spc_key_buff[te][3] = spc_key_buff[te][0] = key;
			spc_key_buff[te][1] = cnt;
			spc_key_buff[te][2] = 0;
			var pass = new long[2];
			pass[0] = spc_key_buff[te][4];
			pass[1] = spc_key_buff[te][5];
			spc_key_vect_get(app, key, cnt, pass);
			spc_key_buff[te][4] = pass[0];
			spc_key_buff[te][5] = pass[1];
			te++;
			if (te >= 8)
			{ te = 0; }
			spc_key_ed = te;
		}
	}
	// ダッシュのキーを移動方向キーに当てはめる
	private int key_vect_get(long key)
	{
		// Pairs of 0x80 or 0x40 with 0x01 or 0x08 map to rows 4 to 7 before single bits are tried:
		// 0x80|0x01 gives 5, which is (1,-1). Single bits map to 0 to 3, and with none set
		// jidou_muki is used when it is not -1.
		int vect = -1;
		if ((key & 0x80) != 0 && (key & 0x01) != 0) vect = 5;
		else if ((key & 0x80) != 0 && (key & 0x08) != 0) vect = 6;
		else if ((key & 0x40) != 0 && (key & 0x01) != 0) vect = 4;
		else if ((key & 0x40) != 0 && (key & 0x08) != 0) vect = 7;
		else if ((key & 0x80) != 0) vect = 2;
		else if ((key & 0x40) != 0) vect = 0;
		else if ((key & 0x01) != 0) vect = 1;
		else if ((key & 0x08) != 0) vect = 3;
		if (vect == -1 && gameLibWork.jidou_muki != -1)
		{ vect = gameLibWork.jidou_muki; }
		return vect;
	}
	// ダッシュに使われているキーからベクトルを算出
	private void spc_key_vect_get(gameSystem.GameLib app, long key, int cnt, long[] _p_vect)
	{
		int i, vect;
		vect = key_vect_get(key);
		// Adds cnt times the unit row to the vector in place; with no direction it is left
		// unchanged. Row 7, count 4 and (2, 0) give (-2, 4).
		if (vect != -1)
		{
			for (i = 0; i < 2; i++)
			{
				long tmp;
				tmp = cnt;
				tmp *= this.vect_spd_tbl[vect][i];
				tmp += _p_vect[i];
				_p_vect[i] = tmp;
			}
		}
	}
	//-----------------------------------------
	// ＰＡＴＴＥＲＮ制御テーブルの切り替えセットやフレームカウントを行う
	private int gchr_ptn_ctrl_tbl_set(gameSystem.GameLib app, int idx, int ptn_idx)
	{
		GCHR_PTN_CTRL w_ptn_ctrl;
		PTN_DRAW w_ptn_draw;
		int body;
		// An entry with a negative cnt ends the pattern, setting num to -1 and returning -1.
		// Otherwise the control switches to ptn_idx with cnt as its frame counter and returns 0.
		w_ptn_ctrl = gchr_ptn_ctrl_work[idx];
		w_ptn_draw = w_ptn_ctrl.tbl[ptn_idx];
		//	各ＰＡＴＴＥＲＮコントロール
		if (w_ptn_draw.cnt >= 0)
		{
			w_ptn_ctrl.ptn_idx = (short)ptn_idx;
			w_ptn_ctrl.ptn_cnt = w_ptn_draw.cnt;
			body = 0;
		}
		else
		{
			w_ptn_ctrl.num = -1;
			body = -1;
		}
		return body;
	}
	// スクリプトなどから管理されているテーブル描画情報を取得して直接描画
	private void gchr_ptn_draw(gameSystem.GameLib app, int img, short[] _p_cut, int ptn, int x, int y, int pri, int alpha, int zoom)
	{
		// _p_cut holds six shorts per pattern, so pattern 3 reads entries 18 to 23 and passes them
		// to draw_chr_cut in order.
		short[] w_dat = new short[6];
		w_dat[0] = _p_cut[ptn * 6 + 0];
		w_dat[1] = _p_cut[ptn * 6 + 1];
		w_dat[2] = _p_cut[ptn * 6 + 2];
		w_dat[3] = _p_cut[ptn * 6 + 3];
		w_dat[4] = _p_cut[ptn * 6 + 4];
		w_dat[5] = _p_cut[ptn * 6 + 5];
		draw_chr_cut(app, img, x, y, w_dat[0], w_dat[1], w_dat[2], w_dat[3], w_dat[4], w_dat[5], pri, alpha, zoom);
	}
	//-----------------------------------------
}

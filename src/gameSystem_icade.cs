/*
 * Turns keyboard, stick and joystick input into presses and releases of up to twelve numbered
 * virtual buttons, which then drive the menu cursor, a select flag and an option screen that
 * assigns buttons to actions. Each call of icade_key_event_chk finds at most one fired row of
 * icade_key_code_tbl and resolves its button number, possibly through sys_save. It then calls
 * icade_buttonDown or icade_buttonUp, which both go to icade_setState. That method updates the
 * per-button flags and type masks, sys_key_flg, the cursor step and sys_menu_csr_select. When no
 * row fires, icade_key_err_release_chk releases buttons whose keys are no longer held. The
 * remaining methods return pulsing values from the system timer and keep a lazily set shared
 * cursor.
 */
using UnityEngine;
using UnityEngine.UI; //DEBUG用

public partial class gameSystem {

    //--------------------------------------------------------------------------------------
    //-	構造体																				-
    //--------------------------------------------------------------------------------------

	//HTML側の共有メモリ
	private partial class SHARED_DATA {
		public int  _beforeSelNum;			//直前選択された内容(選択し直した時に使う)
	};

	/// <summary>
	/// Runs one option-screen step in two parts. First, a pending trigger (icade_btn_num_trg) moves
	/// check_dim_key_csr_x within row check_dim_key_csr_y and is then consumed. Second, a pending
	/// change (icade_opt_chg_btn) assigns a button to the row holding item icade_opt_chg_num.
	/// idx_cnt_tbl gives the item count per row, syssave_idx_tbl gives the sys_save slot per row
	/// with zero ending the list, and typ_tbl gives the row kind; a null typ_tbl treats rows as
	/// kind 0 and skips the change part.
	/// </summary>
	private void icade_opt_chk(sbyte[] idx_cnt_tbl, sbyte[] syssave_idx_tbl, sbyte[] typ_tbl) {

		//選択設定
		if(icade_btn_num_trg != -1) {

			// Trigger 1 wraps from the first column to the last, so in a row with 3 items x 0
			// becomes 2. Otherwise icade_csr_move_num_set receives the current x, which is not
			// changed here.
			if(icade_btn_num_trg == 1) {
				//左方向
				if(check_dim_key_csr_x == 0) {
					check_dim_key_csr_x = (idx_cnt_tbl[check_dim_key_csr_y])-1;
				} else {
					//値の設定と移動先の項目更新
					icade_csr_move_num_set(check_dim_key_csr_x, check_dim_key_csr_y, 0);
				}
			} else if(icade_btn_num_trg == 3) {
				//右方向
				if(check_dim_key_csr_x == (idx_cnt_tbl[check_dim_key_csr_y])-1) {
					check_dim_key_csr_x = 0;
				} else {
					//値の設定と移動先の項目更新
					icade_csr_move_num_set(check_dim_key_csr_x, check_dim_key_csr_y, 0);
				}
			}

			// Triggers 0 and 2 re-seat the column for the current row: kind-1 rows start at column
			// 0, other rows at the value currently saved in sys_save for that row.
			if(icade_btn_num_trg == 0 || icade_btn_num_trg == 2) {
				int typ = 0;
				if(typ_tbl != null) {
					typ = typ_tbl[(int)check_dim_key_csr_y];
				}
				int num = syssave_idx_tbl[(int)check_dim_key_csr_y];
				if(typ == 1) {
					check_dim_key_csr_x = 0;
				} else {
					check_dim_key_csr_x = gameLibWork.sys_save[num];
				}
				//値の設定と移動先の項目更新
				icade_csr_move_num_set(check_dim_key_csr_x, check_dim_key_csr_y, 0);
			}

			// Consuming the trigger stops the same move from repeating on later calls until a new
			// trigger is stored.
			icade_btn_num_trg = -1;
		}

		//変更処理
		if(icade_opt_chg_btn != -1 && typ_tbl != null ) {

			int i;
			int c;
			int j;
			int l;
			int k;
			int b;

			// Finds the row holding flat item number icade_opt_chg_num by subtracting row counts.
			// With counts {3,2,4} and item 4, row 0 passes (3 <= 4) and leaves c = 3, then row 1
			// stops (2 > 1), so l = 1.
			for(i=c=0;(j=idx_cnt_tbl[i]) <= icade_opt_chg_num - c;c+=j,i++) {}

			l = i;
			b = syssave_idx_tbl[(int)l];
			k = gameLibWork.sys_save[(int)b];

			// Nothing changes when the row already holds the requested button.
			if(k != icade_opt_chg_btn) {
				// Searches the other kind-1 rows for one already holding the requested button and
				// swaps the two values, so the assignment moves instead of being duplicated. A
				// swap plays a sound, writes sys_save through data_idx_save and rebuilds the work
				// data kept outside sys_save.
				for(i=0;syssave_idx_tbl[i] != 0;i++) {
					if(l != i) {
						if(typ_tbl[i] == 1) {
							int c2 = syssave_idx_tbl[i];
							int j2 = gameLibWork.sys_save[c2];
							if(j2 == icade_opt_chg_btn) {
								//入替
								gameLibWork.sys_save[(int)c2] = (sbyte)k;
								gameLibWork.sys_save[(int)b] = (sbyte)icade_opt_chg_btn;

								//SE再生
								snd_req_sub(gameLibWork,(short)(KEY_DIR_10),1);
								//保存
								data_idx_save(gameLibWork,gameLibWork.sys_save,0,0,356);
								//SYSに記録しない内容を作成
								icade_joy_data_work_set();
							}
						}
					}
				}
			}
		}
	}

	private int icade_col_par_get() {
		return icade_col_par_get_sub(2,gameLibWork.sysTim);
	}
	/// <summary>
	/// Steps through the table once every wait ticks, going up and back down; the count up to the
	/// -1 marker is the modulus. With wait 2 and time 25 the index is 12 % 10 = 2, giving 75.
	/// </summary>
	private int icade_col_par_get_sub(int wait,int time) {
		int[] col_tbl = {
			99,
			87,
			75,
			62,
			KEY_DIR_ANA_ALL2,
			KEY_DIR_ANA_ALL2,
			62,
			75,
			87,
			99,
			-1
		};

		int i;
		for(i=0;col_tbl[i] != -1;i++) {}
		return col_tbl[(int)(time/wait%i)];
	}

	/// <summary>
	/// Same pulsing lookup but for an RGB grey, advancing one entry per tick of sysTim: sysTim 13
	/// picks index 3, 0xa0a0a0.
	/// </summary>
	private int icade_fnt_col_get() {
		int[] col_tbl = {
			0xffffff,
			0xe0e0e0,
			0xc0c0c0,
			0xa0a0a0,
			0x808080,
			0x808080,
			0xa0a0a0,
			0xc0c0c0,
			0xe0e0e0,
			0xffffff,
			-1
		};

		int i;
		int time = gameLibWork.sysTim;
		for(i=0;col_tbl[i] != -1;i++) {}
		return col_tbl[(int)(time%i)];
	}

	/// <summary>
	/// Rising then falling values for b_icade_col_par_get_sub; -1 only ends the table and is never
	/// returned, since it is excluded from the modulus.
	/// </summary>
	int[] b_col_par_tbl = {
		    204,
		    214,
		    224,
		    234,
		    244,
		    255,
		    244,
		    234,
		    224,
		    214,
		    -1,
	};

	/// <summary>
	/// Falling then rising values, read by b_up_icade_col_par_get_sub at the same index as
	/// b_col_par_tbl for the same wait and time.
	/// </summary>
	int[] b_up_col_par_tbl = {
			43,
			35,
			26,
			18,
			9,
			0,
			9,
			18,
			26,
			35,
			-1
	};
	private int b_icade_col_par_get() {
		return b_icade_col_par_get_sub(2,gameLibWork.sysTim);
	}
	private int b_icade_col_par_get_sub(int wait,int time) {
		int i;
		for(i=0;b_col_par_tbl[i] != -1;i++) {}
		return b_col_par_tbl[(int)(time/wait%i)];
	}

	private int b_up_icade_col_par_get_sub(int wait,int time) {
		int i;
		for(i=0;b_up_col_par_tbl[i] != -1;i++) {}
		return b_up_col_par_tbl[(int)(time/wait%i)];
	}

	/// <summary>
	/// Per-button pressed flag and, per button, a bit mask of the input types (table column 4) that
	/// pressed it; both are indexed by the button number from icade_setState.
	/// </summary>
	private bool[] icade_button_selected = new bool[KEY_DIR_SC_UP];
	private short[] icade_button_type = new short[KEY_DIR_SC_UP];
	 
	/// <summary>
	/// Buttons 0 to 3 are the ones fed by codes 24..27 in the table, so this is true while any of
	/// those is held.
	/// </summary>
	private bool icade_move_key_on() {
		bool ret = false;
		for (int i = 0; i <= 3; i++) {
			if (icade_button_selected [i]) {
				ret = true;
				break;
			}
		}
		return ret;
	}

	/// <summary>
	/// -1 marks the cursor as unset so the next icade_key_csr_get adopts its argument.
	/// </summary>
	private void icade_key_csr_init() {
		shared_data._selNum = -1;
	}

	/// <summary>
	/// Returns the stored cursor. When none is stored, it first takes csr and positions through
	/// check_dem_key_csr_pos_set; later calls ignore csr until icade_key_csr_init or
	/// icade_key_csr_set runs.
	/// </summary>
	private int icade_key_csr_get(int csr) {
		if (shared_data._selNum == -1) {
			icade_key_csr_set (csr);
		}
		return shared_data._selNum;
	}

	private void icade_key_csr_set(int csr) {
		shared_data._selNum = csr;
		check_dem_key_csr_pos_set(csr,-1);
	}


	/// <summary>
	/// Clears all button and type state; icade_button_type_now at -1 keeps icade_setState from
	/// recording types until an event sets it.
	/// </summary>
	private void icade_init() {
		//一旦ここに収める icadeに特化
		for (int i = 0; i < KEY_DIR_SC_UP; i++) {
			icade_button_selected [i] = false;
			icade_button_type [i] = 0;
		}
		dim_key_reset ();

		//データ初期化
		code_escape_on = code_menu_on = false;
		icade_button_type_now = -1;
		icade_btn_on_cnt = 0;
		icade_joy_mem = 0;
	}

	/* 特定のボタンの状態だけ変更？ */
	private void icade_setState(bool state, int button) {
		int idx = -1;
		switch (button) {
		case 1:
			idx = 0;
			break;
		case 2:
			idx = 1;
			break;
		case 4:
			idx = 2;
			break;
		case 8:
			idx = 3;
			break;
		case 16:
			idx = 4;
			break;
		case 32:
			idx = 5;
			break;
		case 64:
			idx = 6;
			break;
		case 128:
			idx = 7;
			break;
		case 256:
			idx = 8;
			break;
		case 512:
			idx = 9;
			break;
		case 1024:
			idx = 10;
			break;
		case 2048:
			idx = 11;
			break;
		}

		if (idx >= 0 && icade_active) {
			if (icade_button_type_now != -1) {
				//typeごとに独立して記録するようにする
				if (state) {
					icade_button_type [idx] |= (short)(1 << icade_button_type_now);
				} else {
					icade_button_type [idx] = 0;
				}
			}
			// Only a real change of the pressed flag touches menu state, so a second press of an
			// already pressed button is ignored.
			if (icade_button_selected [idx] != state) {
				icade_button_selected [idx] = state;

				// A press is taken only when sys_key_flg is 0: it starts the key with a wait of 8,
				// records the button and, for buttons 0 to 3, sets the cursor step. For example,
				// button 3 gives x -1, y 0.
				if (state && sys_key_flg == 0) {
					sys_key_flg = 1;
					sys_key_wait = 8;
					icade_btn_num = idx;

					switch (idx) {
					case 0:
						sys_menu_csr_add_x = 0;
						sys_menu_csr_add_y = -1;
						break;
					case 1:
						sys_menu_csr_add_x = 1;
						sys_menu_csr_add_y = 0;
						break;
					case 2:
						sys_menu_csr_add_x = 0;
						sys_menu_csr_add_y = 1;
						break;
					case 3:
						sys_menu_csr_add_x = -1;
						sys_menu_csr_add_y = 0;
						break;
					}

					// A button numbered 4 or above that equals sys_save[102] sets select to 1.
					if (icade_btn_num >= 4) {
						if (icade_btn_num == gameLibWork.sys_save [102]) {
							sys_menu_csr_select = 1;
						}
					}
				} else {
					// Reached by a release, or by a press while sys_key_flg is nonzero. A nonzero
					// flag becomes 3, and for buttons 4 and above a select of 2 becomes -1 while
					// any other value becomes 0.
					if (sys_key_flg != 0)
						sys_key_flg = 3;

					if (idx >= 4) {
						if (sys_menu_csr_select == 2) {
							sys_menu_csr_select = -1;
						} else {
							sys_menu_csr_select = 0;
						}
					}
				}
			}
		}
	}

	private void icade_buttonDown(int button) {
		icade_setState(true, button);
	}
	private void icade_buttonUp(int button) {
		icade_setState(false, button);
	}

	/// <summary>
	/// Linear search of column 0 that returns the first matching row or -1; for Return, the press
	/// row comes before the release row.
	/// </summary>
	private int icade_key_code_tbl_idx_get(int keyCode) {
		int i;
		int keyDat = -1;
		for (i = 0; icade_key_code_tbl[i][0] != -1; i++) {
			if (icade_key_code_tbl [i] [0] == keyCode) {
				keyDat = i;
				break;
			}
		}
		return keyDat;
	}

	/// <summary>
	/// Reports the press edge for an input code. Letters and Return/F1..F6 use Unity key-down,
	/// 24..27 use bits of chk_real_ana_key_trg and 28..33 use Input_GetButtonDown; codes 0..3 and
	/// unlisted codes give false.
	/// </summary>
	private bool key_code_event_down_chk (int code) {
		bool b = false;
		switch (code) {
		case 4://0~3はアナログ扱いでその場では処理しない
			b = Input.GetKeyDown (KeyCode.Y);
			break;
		case 5:
			b = Input.GetKeyDown (KeyCode.H);
			break;
		case 6:
			b = Input.GetKeyDown (KeyCode.U);
			break;
		case 7:
			b = Input.GetKeyDown (KeyCode.J);
			break;
		case 8:
			b = Input.GetKeyDown (KeyCode.I);
			break;
		case 9:
			b = Input.GetKeyDown (KeyCode.K);
			break;
		case 10:
			b = Input.GetKeyDown (KeyCode.O);
			break;
		case 11:
			b = Input.GetKeyDown (KeyCode.L);
			break;
			//変則的
		case 16:
			b = Input.GetKeyDown (KeyCode.T);
			break;
		case 17:
			b = Input.GetKeyDown (KeyCode.R);
			break;
		case 18:
			b = Input.GetKeyDown (KeyCode.F);
			break;
		case 19:
			b = Input.GetKeyDown (KeyCode.N);
			break;
		case 20:
			b = Input.GetKeyDown (KeyCode.M);
			break;
		case 21:
			b = Input.GetKeyDown (KeyCode.P);
			break;
		case 22:
			b = Input.GetKeyDown (KeyCode.G);
			break;
		case 23:
			b = Input.GetKeyDown (KeyCode.V);
			break;

		//連動可能
		case 24://斜振り方向キー()
			if ((chk_real_ana_key_trg & 0x01) != 0x00) {
					b = true;
			}
			break;
		case 25:
			if ((chk_real_ana_key_trg & 0x40) != 0x00) {
					b = true;
			}
			break;
		case 26:
			if ((chk_real_ana_key_trg & 0x08) != 0x00) {
				b = true;
			}
			break;
		case 27:
			if ((chk_real_ana_key_trg & 0x80) != 0x00) {
					b = true;
			}
			break;
		case 28:
			b = Input_GetButtonDown (4);
			break;
		case 31:
			b = Input_GetButtonDown (5);
			break;
		case 29:
			b = Input_GetButtonDown (6);
			break;
		case 30:
			b = Input_GetButtonDown (7);
			break;
		case 32:
			b = Input_GetButtonDown (9);
			break;
		case 33:
			b = Input_GetButtonDown (8);
			break;

		case 34:
			b = Input.GetKeyDown (KeyCode.Return);
			break;
		case 35:
			b = Input.GetKeyDown (KeyCode.F1);
			break;
		case 36:
			b = Input.GetKeyDown (KeyCode.F2);
			break;
		case 37:
			b = Input.GetKeyDown (KeyCode.F3);
			break;
		case 38:
			b = Input.GetKeyDown (KeyCode.F4);
			break;
		case 39:
			b = Input.GetKeyDown (KeyCode.F5);
			break;
		case 40:
			b = Input.GetKeyDown (KeyCode.F6);
			break;
		}
		return b;
	}
	/// <summary>
	/// Release-edge counterpart; for 24..27 the edge is a bit set in chk_real_ana_key_old but clear
	/// in chk_real_ana_key.
	/// </summary>
	private bool key_code_event_up_chk (int code) {
		bool b = false;
		switch (code) {
		case 4://0~3はアナログ扱いでその場では処理しない
			b = Input.GetKeyUp (KeyCode.Y);
			break;
		case 5:
			b = Input.GetKeyUp (KeyCode.H);
			break;
		case 6:
			b = Input.GetKeyUp (KeyCode.U);
			break;
		case 7:
			b = Input.GetKeyUp (KeyCode.J);
			break;
		case 8:
			b = Input.GetKeyUp (KeyCode.I);
			break;
		case 9:
			b = Input.GetKeyUp (KeyCode.K);
			break;
		case 10:
			b = Input.GetKeyUp (KeyCode.O);
			break;
		case 11:
			b = Input.GetKeyUp (KeyCode.L);
			break;
		case 16:
			b = Input.GetKeyUp (KeyCode.T);
			break;
		case 17:
			b = Input.GetKeyUp (KeyCode.R);
			break;
		case 18:
			b = Input.GetKeyUp (KeyCode.F);
			break;
		case 19:
			b = Input.GetKeyUp (KeyCode.N);
			break;
		case 20:
			b = Input.GetKeyUp (KeyCode.M);
			break;
		case 21:
			b = Input.GetKeyUp (KeyCode.P);
			break;
		case 22:
			b = Input.GetKeyUp (KeyCode.G);
			break;
		case 23:
			b = Input.GetKeyUp (KeyCode.V);
			break;
		case 24://斜振り方向キー()
			if (((chk_real_ana_key_old & 0x01) != 0x00) && ((chk_real_ana_key & 0x01) == 0x00)) {
					b = true;
			}
			break;
		case 25:
			if (((chk_real_ana_key_old & 0x40) != 0x00) && ((chk_real_ana_key & 0x40) == 0x00)) {
					b = true;
			}
			break;
		case 26:
			if (((chk_real_ana_key_old & 0x08) != 0x00) && ((chk_real_ana_key & 0x08) == 0x00)) {
				b = true;
			}
			break;
		case 27:
			if (((chk_real_ana_key_old & 0x80) != 0x00) && ((chk_real_ana_key & 0x80) == 0x00)) {
					b = true;
			}
			break;

		case 28:
			b = Input_GetButtonUp (4);
			break;
		case 31:
			b = Input_GetButtonUp (5);
			break;
		case 29:
			b = Input_GetButtonUp (6);
			break;
		case 30:
			b = Input_GetButtonUp (7);
			break;
		case 32:
			b = Input_GetButtonUp (9);
			break;
		case 33:
			b = Input_GetButtonUp (8);
			break;

		case 34:
			b = Input.GetKeyUp (KeyCode.Return);
			break;
		case 35:
			b = Input.GetKeyUp (KeyCode.F1);
			break;
		case 36:
			b = Input.GetKeyUp (KeyCode.F2);
			break;
		case 37:
			b = Input.GetKeyUp (KeyCode.F3);
			break;
		case 38:
			b = Input.GetKeyUp (KeyCode.F4);
			break;
		case 39:
			b = Input.GetKeyUp (KeyCode.F5);
			break;
		case 40:
			b = Input.GetKeyUp (KeyCode.F6);
			break;
		}
		return b;
	}

	/// <summary>
	/// Held-state counterpart, reading chk_real_ana_key for 24..27; icade_key_err_release_chk uses
	/// it to see whether a key is still down.
	/// </summary>
	private bool key_code_event_now_chk (int code) {
		bool b = false;
		switch (code) {
		case 4://0~3はアナログ扱いでその場では処理しない
			b = Input.GetKey (KeyCode.Y);
			break;
		case 5:
			b = Input.GetKey (KeyCode.H);
			break;
		case 6:
			b = Input.GetKey (KeyCode.U);
			break;
		case 7:
			b = Input.GetKey (KeyCode.J);
			break;
		case 8:
			b = Input.GetKey (KeyCode.I);
			break;
		case 9:
			b = Input.GetKey (KeyCode.K);
			break;
		case 10:
			b = Input.GetKey (KeyCode.O);
			break;
		case 11:
			b = Input.GetKey (KeyCode.L);
			break;
		case 16:
			b = Input.GetKey (KeyCode.T);
			break;
		case 17:
			b = Input.GetKey (KeyCode.R);
			break;
		case 18:
			b = Input.GetKey (KeyCode.F);
			break;
		case 19:
			b = Input.GetKey (KeyCode.N);
			break;
		case 20:
			b = Input.GetKey (KeyCode.M);
			break;
		case 21:
			b = Input.GetKey (KeyCode.P);
			break;
		case 22:
			b = Input.GetKey (KeyCode.G);
			break;
		case 23:
			b = Input.GetKey (KeyCode.V);
			break;
		case 24://斜振り方向キー()
			if ((chk_real_ana_key & 0x01) != 0) {
					b = true;
			}
			break;
		case 25:
			if ((chk_real_ana_key & 0x40) != 0) {
					b = true;
			}
			break;
		case 26:
			if ((chk_real_ana_key & 0x08) != 0) {
				b = true;
			}
			break;
		case 27:
			if ((chk_real_ana_key & 0x80) != 0) {
					b = true;
			}
			break;

		case 28:
			b = Input_GetButton (4);
			break;
		case 31:
			b = Input_GetButton (5);
			break;
		case 29:
			b = Input_GetButton (6);
			break;
		case 30:
			b = Input_GetButton (7);
			break;
		case 32:
			b = Input_GetButton (9);
			break;
		case 33:
			b = Input_GetButton (8);
			break;

		case 34:
			b = Input.GetKey (KeyCode.Return);
			break;
		case 35:
			b = Input.GetKey (KeyCode.F1);
			break;
		case 36:
			b = Input.GetKey (KeyCode.F2);
			break;
		case 37:
			b = Input.GetKey (KeyCode.F3);
			break;
		case 38:
			b = Input.GetKey (KeyCode.F4);
			break;
		case 39:
			b = Input.GetKey (KeyCode.F5);
			break;
		case 40:
			b = Input.GetKey (KeyCode.F6);
			break;
		}
		return b;
	}

	/// <summary>
	/// Returns the first row whose input fired, with column 3 choosing the press edge (0) or the
	/// release edge (1). So at most one event is handled per call, and earlier rows win when
	/// several fire.
	/// </summary>
	private int icade_key_idx_get() {
		int i;
		int keyIdx = -1;
		for (i = 0; icade_key_code_tbl [i] [0] != -1; i++) {
			if (icade_key_code_tbl [i][3] == 0) {
				if (key_code_event_down_chk (icade_key_code_tbl [i][0])) {
					keyIdx = i;
					break;
				}
			} else {
				if (key_code_event_up_chk (icade_key_code_tbl [i][0])) {
					keyIdx = i;
					break;
				}
			}
		}
		return keyIdx;
	}

	/// <summary>
	/// Column 2 is a button number, or, with bit 0x1000 set, a sys_save index whose value is the
	/// button: 0x1000 | 102 reads sys_save[102].
	/// </summary>
	private int icade_key_code_idx_get(int id) {
		int work = icade_key_code_tbl [id] [2];
		if ((work & 0x1000) != 0) {
			work &= 0xfff;
			work = gameLibWork.sys_save [work];
		}
		return work;
	}

	/// <summary>
	/// Checks the rows that release on a key-up edge (stick and Return) and releases any button
	/// still marked pressed with that row's type whose key is no longer held, covering a missed up
	/// edge. chk records buttons some row finds still held, so no later row can release them; t
	/// collects the buttons to release.
	/// </summary>
	private void icade_key_err_release_chk () {//うっかりすぐ離した場合の対策
		int i, code;
		int chk = 0;
		int t = 0;
		for (i = 0; icade_key_code_tbl [i] [0] != -1; i++) {
			if (icade_key_code_tbl [i][1] == 1 && icade_key_code_tbl [i][3] == 1) {//adcdボタン || up
				code = icade_key_code_idx_get (i);//すでに離されたキー入力のボタン番号
				int type = icade_key_code_tbl [i] [4];
				if (icade_button_selected [code]) {
					if ((icade_button_type [code] & (1 << type)) != 0) {
						int tmp = (1 << code);
						if ((chk & tmp) == 0 && key_code_event_now_chk (icade_key_code_tbl [i][0]) == false) {//うっかリチェック
							icade_button_type_now = (short)type;
							t |= tmp;
						} else {
							chk |= tmp;
							t &= ~tmp;
						}
					}
				}
			}
		}
		// Releases go through icade_buttonUp so menu state changes as for a seen release;
		// icade_button_type_now keeps the last marked row's type.
		if (t != 0) {
			for (i = 0; i < KEY_DIR_SC_UP; i++) {
				if ((t & (1 << i)) != 0) {
					icade_buttonUp (1 << i);
				}
			}
		}
	}
		

	/// <summary>
	/// Per-call entry point that dispatches at most one table event. It sets icade_button_type_now
	/// from column 4 before the press or release so icade_setState records that type, and runs the
	/// missed-release check only when no event fired.
	/// </summary>
	public void icade_key_event_chk () {

		int keyIdx = icade_key_idx_get ();
		if (keyIdx >= 0) {//icade押下している時
			int keyCodeIdx = icade_key_code_idx_get (keyIdx);//ボタン番号
			icade_button_type_now = icade_key_code_tbl [keyIdx] [4];//タイプ
			if (icade_key_code_tbl [keyIdx] [1] == 0) {//buttonDown
				icade_buttonDown (1 << keyCodeIdx);//押した
			} else {
				icade_buttonUp (1 << keyCodeIdx);//離した
			}
		} else {//icade押下していないとき
			///うっかりチェック
			icade_key_err_release_chk ();
		}
		//iCade対応(end)

		if (!icade_active) {
			// Set only after dispatching, so while icade_active was false the event above was
			// ignored by icade_setState.
			icade_active = true;
		}
	}

	//--------------------------------------------------------------------------------------
	//-	ソフトキーボード対応																-
	//--------------------------------------------------------------------------------------
	public bool IsButtonDownSoftKey(bool isCheck, int sftKeyCheck) {
		// Only code 100 is recognised, read as a key-down of joystick button 2; a false isCheck or
		// any other code gives false.
		bool result = false;
		if (isCheck) {
			switch (sftKeyCheck) {
			case 100:
				result = Input.GetKeyDown(KeyCode.JoystickButton2);
				break;
			}
		}
		return result;
	}

	//--------------------------------------------------------------------------------------
	//-	テーブル																			-
	//--------------------------------------------------------------------------------------
	private static short[][] icade_key_code_tbl = {
		// iCade: each button sends one letter when pressed (codes 4..11: Y H U J I K O L) and another
		// when released (codes 16..23: T R F N M P G V), both seen as key-down edges. Buttons 4..11.
		new short[] { 4, 0, 4, 0, 0 },
		new short[] { 5, 0, 5, 0, 0 },
		new short[] { 6, 0, 6, 0, 0 },
		new short[] { 7, 0, 7, 0, 0 },
		new short[] { 8, 0, 8, 0, 0 },
		new short[] { 9, 0, 9, 0, 0 },
		new short[] { 10, 0, 10, 0, 0 },
		new short[] { 11, 0, 11, 0, 0 },
		new short[] { 16, 1, 4, 0, 0 },
		new short[] { 17, 1, 5, 0, 0 },
		new short[] { 18, 1, 6, 0, 0 },
		new short[] { 19, 1, 7, 0, 0 },
		new short[] { 20, 1, 8, 0, 0 },
		new short[] { 21, 1, 9, 0, 0 },
		new short[] { 22, 1, 10, 0, 0 },
		new short[] { 23, 1, 11, 0, 0 },
		// Arrow keys / stick (codes 24..27: up, right, down, left) -> buttons 0..3, released on the key-up edge.
		new short[] { 24, 0, 0, 0, 1 },
		new short[] { 25, 0, 1, 0, 1 },
		new short[] { 26, 0, 2, 0, 1 },
		new short[] { 27, 0, 3, 0, 1 },
		new short[] { 24, 1, 0, 1, 1 },
		new short[] { 25, 1, 1, 1, 1 },
		new short[] { 26, 1, 2, 1, 1 },
		new short[] { 27, 1, 3, 1, 1 },
		// Return (code 34) -> the button assigned to select (sys_save[102]).
		new short[] { 34, 0, 0x1000 | 102, 0, 2 },
		new short[] { 34, 1, 0x1000 | 102, 1, 2 },
		new short[] { -1, 0, 0, 0, 0 },
	};
}

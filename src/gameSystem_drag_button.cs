/*
 * Runs scrollable button lists and one-column drum rolls from per-id drag state arrays. Each frame
 * drag_button_ctrl reads the gesture from drag_ctrl, runs inertia after a flick, eases a partly
 * scrolled list onto a whole button, clamps the first index at the list ends, and stores the
 * leftover pixel offset and index step. drag_button_draw_ctrl then reads those stored values to
 * shift the draw origin and choose the first item to draw. dram_roll_init must run before
 * dram_area_set, because dram_area_set builds its layout from the sizes dram_roll_init stores.
 */
using UnityEngine;

public partial class gameSystem
{
	/// <summary>
	/// Direction codes from drag_ctrl that are compared with flick_dir; KEY_DIR_6 is also used as
	/// the base flick speed of 20 pixels per frame.
	/// </summary>
	public const int KEY_DIR_SC_DN =13;
	public const int KEY_DIR_3 = 17;
	public const int KEY_DIR_4 = 18;
	public const int KEY_DIR_5 = 19;
	public const int KEY_DIR_6 = 20;

//dorag	ドラッグ

	short[][] dram_roll_list = new short[3][];		//	ドラムロール文字列リスト
	/// <summary>
	/// These per-id arrays have three entries, so the drum-roll functions accept only drag_id 0 to
	/// 2; dram_roll_init stores references to the caller's arrays, not copies.
	/// </summary>
	string[][] dram_roll_str_list = new string[3][];	//	ドラムロール文字列リスト(オプション：std_txt文字列)
	short[][] dram_roll_icon_list = new short[3][];	//	ドラムロールアイコ(オプション：std_txt文字列)
	int[] dram_roll_width = new int[3];		//	ドラムロール枠の横サイズ
	int[] dram_roll_height = new int[3];		//	ドラムロール枠の縦サイズ

	////***********UI関連****************************************

	private int drag_button_ctrl(int drag_id, ref int list_start, ref int list_idx, bool flick_on, int dist)
	{
		// Returns flick_stat when a hold ends on an item (KEY_DIR_4) and -1 otherwise; it writes
		// the first visible index to list_start and pulls list_idx back into the visible window.
		int addx;
		int addy;
		int flick_dir;
		int flick_stat;
		int drag_list_start;
		int drag_list_idx;
		int stat = 0;
	    int roll_g = -1;

		int hosei_flg = 0;
	    int mod_flg = 0;
		int mod_setx = 0;
		int mod_sety = 0;

		int w;
		int h;
		int row_gyo;
		int row;
		int gyo;
		int i;
		int j;
		int k;

		// An unregistered id returns before list_start and list_idx are written.
		if (drag_set_flg[drag_id] == 0)
		{
			//	コントロールに登録されていない
			return (-1);
		}

		w = drag_btn_width[drag_id];	//	ボタンの横幅
		h = drag_btn_height[drag_id];	//	ボタンの高さ
		row_gyo = drag_btn_list_all_num[drag_id];	//	表示するボタンの総数
		row = drag_btn_retu[drag_id];	//	ボタンの列数
		gyo = drag_btn_gyo[drag_id];	//	ボタンの行数

		// Cleared first so that every early return below leaves the status at 0.
		drag_btn_stat[drag_id] = 0;
		flick_dir = drag_ctrl(drag_id, out addx, out addy, out flick_stat, out drag_list_start, out drag_list_idx, flick_on, 7, dist);
		// Returns early when a neutral frame (KEY_DIR_5) has no snap pending, when all buttons fit
		// on screen unless an item is being picked, or when the picked item is past the end of the
		// list.
		if ((flick_dir == KEY_DIR_5 && drag_btn_hoseix[drag_id] == 0 && drag_btn_hoseiy[drag_id] == 0)
			||
			(row_gyo <= gyo * row && flick_dir != KEY_DIR_4)
			||
			(flick_dir == KEY_DIR_4 && drag_btn_idx[drag_id] + flick_stat >= row_gyo)
		)
		{
			return (-1);
		}
		// Code 19 only gets here while a snap is pending, and it is handled like no input so the
		// snap goes on.
		if (flick_dir == KEY_DIR_5)
		{
			flick_dir = 0;
		}
		drag_btn_stat[drag_id] = flick_dir;

		stat = 0;
		// Speeds are fixed point scaled by 65535, so spd / 65535 is the pixel step for this frame.
		if (drag_btn_spdx[drag_id] != 0 || drag_btn_spdy[drag_id] != 0)
		{
			// A new touch during inertia stops it, and the offset scrolled so far is folded into
			// the index through mod_flg below.
			if (drag_start_x[drag_id] != -1 || drag_start_y[drag_id] != -1)
			{
				//	ドラッグ操作によって停止
				hosei_flg = 1;
				mod_flg = 1;
				mod_setx = drag_btn_addx[drag_id];
				mod_sety = drag_btn_addy[drag_id];
				drag_btn_spdx[drag_id] = 0;
				drag_btn_spdy[drag_id] = 0;
				drag_btn_addx[drag_id] = 0;
				drag_btn_addy[drag_id] = 0;
			}
			else
			{
				if (drag_btn_spdx[drag_id] != 0)
				{
					drag_btn_addx[drag_id] += (drag_btn_spdx[drag_id] / 65535);
					// Speed decays to 85% each frame; for example, 20*65535 moves 20 px and then
					// becomes 17*65535.
					drag_btn_spdx[drag_id] = (drag_btn_spdx[drag_id] * 85) / 100;
					addx = drag_btn_addx[drag_id];
					// Inertia stops once the step drops below 5 px, and the accumulated offset is
					// turned into an index plus a snap.
					if ((drag_btn_spdx[drag_id] / 65535) < 5 && (drag_btn_spdx[drag_id] / 65535) > -5)
					{
						//	停止した場合
						drag_btn_addx[drag_id] = 0;
						drag_btn_spdx[drag_id] = 0;
						i = addx;
						addx = 0;
						// Worked case with w=100 and i=-160: idx goes up by 1, the remainder of 60
						// is more than 50 so idx goes up by 1 more, i becomes 40, and the snap
						// steps 40, 30, 20, 10, 0 at -10 per frame.
						if (i < 0 && drag_btn_idx[drag_id] < row_gyo - gyo)
						{
							drag_btn_idx[drag_id] += ((i * -1) / w);
							if (drag_btn_idx[drag_id] > row_gyo - gyo)
							{
								drag_btn_idx[drag_id] = row_gyo - gyo;
							}
							else
							{
								if ((i * -1) % w > (w / 2))
								{
									drag_btn_idx[drag_id] += 1;
									i = w + (i % w);
									drag_btn_hosei_addx[drag_id] = -10;
								}
								else
								{
									drag_btn_hosei_addx[drag_id] = 10;
								}

								drag_btn_hoseix[drag_id] = i % w;
								addx = drag_btn_hoseix[drag_id];
								hosei_flg = 1;
							}
						}
						else if (i > 0 && drag_btn_idx[drag_id] > 0)
						{
							// Worked case with w=100 and i=130: idx goes down by 2, i becomes -70,
							// the remainder of 70 is more than 50 so idx goes up by 1 and i
							// becomes 30, and the snap runs down at -10 per frame.
							drag_btn_idx[drag_id] += ((i * -1) / w) - 1;
							i = (i % w) - w;
							if (drag_btn_idx[drag_id] < 0)
							{
								drag_btn_idx[drag_id] = 0;
							}
							else
							{
								if ((i * -1) % w > (w / 2))
								{
									drag_btn_idx[drag_id] += 1;
									i = w + (i % w);
									drag_btn_hosei_addx[drag_id] = -10;
								}
								else
								{
									drag_btn_hosei_addx[drag_id] = 10;
								}

								drag_btn_hoseix[drag_id] = i % w;
								addx = drag_btn_hoseix[drag_id];
								hosei_flg = 1;
							}
						}
					}
					else
					{
						// Still moving, so the offset is normalised below without a snap.
						hosei_flg = 1;
					}
				}
				else
				{
					// Vertical inertia runs only when the horizontal speed is zero.
					drag_btn_addy[drag_id] += (drag_btn_spdy[drag_id] / 65535);
					drag_btn_spdy[drag_id] = (drag_btn_spdy[drag_id] * 85) / 100;
					addy = drag_btn_addy[drag_id];
					if ((drag_btn_spdy[drag_id] / 65535) < 5 && (drag_btn_spdy[drag_id] / 65535) > -5)
					{
						//	停止した場合
						int drag_max;

						// The last step size, at least 1, becomes the vertical snap step, so the
						// snap continues at the speed the scroll had.
						drag_max = drag_btn_spdy[drag_id] / 65535;
						if (drag_max < 0)
						{
							drag_max = drag_max * -1;
						}
						else if (drag_max == 0)
						{
							drag_max = 1;
						}

						drag_btn_addy[drag_id] = 0;
						drag_btn_spdy[drag_id] = 0;
						i = addy;
						addy = 0;
						// Unlike the horizontal case, a vertical stop always moves on to the next
						// row and snaps back from there, with no half-way test.
						if (i < 0 && drag_btn_idx[drag_id] < row_gyo - gyo * row)
						{
							drag_btn_idx[drag_id] += ((i * -1) / h) * row;
							if (drag_btn_idx[drag_id] > row_gyo - gyo * row)
							{
								drag_btn_idx[drag_id] = row_gyo - gyo * row;
							}
							else
							{
								drag_btn_idx[drag_id] += row;
								i = h + (i % h);
								drag_btn_hosei_addy[drag_id] = -drag_max;

								drag_btn_hoseiy[drag_id] = i % h;
								addy = drag_btn_hoseiy[drag_id];
							}
							hosei_flg = 1;
						}
						else if (i > 0 && drag_btn_idx[drag_id] > 0)
						{
							drag_btn_idx[drag_id] += ((i * -1) / h) * row - row;
							i = (i % h) - h;
							if (drag_btn_idx[drag_id] < 0)
							{
								drag_btn_idx[drag_id] = 0;
							}
							else
							{
								drag_btn_hosei_addy[drag_id] = drag_max;

								drag_btn_hoseiy[drag_id] = i % h;
								addy = drag_btn_hoseiy[drag_id];
							}
							hosei_flg = 1;
						}
					}
					else
					{
						hosei_flg = 1;
					}
				}
			}
		}
		else if (drag_btn_hoseix[drag_id] != 0 || drag_btn_hoseiy[drag_id] != 0)
		{
			// A touch during a snap cancels it, and the remaining offset goes through mod_flg like
			// an interrupted inertia.
			if (drag_start_x[drag_id] != -1 || drag_start_y[drag_id] != -1)
			{
				//	ドラッグ操作によって停止
				hosei_flg = 1;
				mod_flg = 2;
				mod_setx = drag_btn_hoseix[drag_id];
				mod_sety = drag_btn_hoseiy[drag_id];
				drag_btn_hoseix[drag_id] = 0;
				drag_btn_hoseiy[drag_id] = 0;
				drag_btn_hosei_addx[drag_id] = 0;
				drag_btn_hosei_addy[drag_id] = 0;
			}
			else
			{
				if (drag_btn_hoseix[drag_id] != 0)
				{
					// The snap offset moves one step per frame and is cleared once it is within 10
					// px of zero or has reached a full button width.
					drag_btn_hoseix[drag_id] += drag_btn_hosei_addx[drag_id];
					i = drag_btn_hoseix[drag_id];
					if (i < 0)
					{
						i = i * -1;
					}

					if (i < 10 || i >= w)
					{
						drag_btn_hoseix[drag_id] = 0;
						drag_btn_hosei_addx[drag_id] = 0;
					}

					addx = drag_btn_hoseix[drag_id];

					hosei_flg = 1;
				}

				if (drag_btn_hoseiy[drag_id] != 0)
				{
					drag_btn_hoseiy[drag_id] += drag_btn_hosei_addy[drag_id];
					i = drag_btn_hoseiy[drag_id];
					if (i < 0)
					{
						i = i * -1;
					}

					// Vertical snaps end when the offset is smaller than their own step, because
					// that step can be any size from drag_max.
					int z = drag_btn_hosei_addy[drag_id];

					if (z < 0)
					{
						z = z * -1;
					}

					if (i < z || i >= h)
					{
						drag_btn_hoseiy[drag_id] = 0;
						drag_btn_hosei_addy[drag_id] = 0;
					}

					addy = drag_btn_hoseiy[drag_id];

					hosei_flg = 1;
				}
			}
		}
		else if (flick_dir == 0)
		{
			//	入力がない場合
			if (addx != 0 || addy != 0)
			{
				// On release after a drag, the offset from drag_ctrl is turned into whole-button
				// index moves and a snap, using the same rounding as the inertia stop.
				i = addx;
				j = addy;
				addx = 0;
				addy = 0;
				if (drag_btn_mode[drag_id] == 0)
				{
					//	横移動
					if (i < 0 && drag_btn_idx[drag_id] < row_gyo - gyo)
					{
						drag_btn_idx[drag_id] += ((i * -1) / w);
						if (drag_btn_idx[drag_id] > row_gyo - gyo)
						{
							drag_btn_idx[drag_id] = row_gyo - gyo;
						}
						else
						{
							if ((i * -1) % w > (w / 2))
							{
								drag_btn_idx[drag_id] += 1;
								i = w + (i % w);
								drag_btn_hosei_addx[drag_id] = -10;
							}
							else
							{
								drag_btn_hosei_addx[drag_id] = 10;
							}

							drag_btn_hoseix[drag_id] = i % w;
							addx = drag_btn_hoseix[drag_id];
							hosei_flg = 1;
						}
					}
					else if (i > 0 && drag_btn_idx[drag_id] > 0)
					{
						drag_btn_idx[drag_id] += ((i * -1) / w) - 1;
						i = (i % w) - w;
						if (drag_btn_idx[drag_id] < 0)
						{
							drag_btn_idx[drag_id] = 0;
						}
						else
						{
							if ((i * -1) % w > (w / 2))
							{
								drag_btn_idx[drag_id] += 1;
								i = w + (i % w);
								drag_btn_hosei_addx[drag_id] = -10;
							}
							else
							{
								drag_btn_hosei_addx[drag_id] = 10;
							}

							drag_btn_hoseix[drag_id] = i % w;
							addx = drag_btn_hoseix[drag_id];
							hosei_flg = 1;
						}
					}
				}
				else
				{
					//	縦移動
					if (j < 0 && drag_btn_idx[drag_id] < row_gyo - gyo * row)
					{
						// Each full button height is one row, which is row items.
						drag_btn_idx[drag_id] += ((j * -1) / h) * row;
						if (drag_btn_idx[drag_id] > row_gyo - gyo * row)
						{
							drag_btn_idx[drag_id] = row_gyo - gyo * row;
						}
						else
						{
							drag_btn_idx[drag_id] += row;
							j = h + (j % h);
							drag_btn_hosei_addy[drag_id] = -10;

							drag_btn_hoseiy[drag_id] = j % h;
							addy = drag_btn_hoseiy[drag_id];
							hosei_flg = 1;
						}
					}
					else if (j > 0 && drag_btn_idx[drag_id] > 0)
					{
						drag_btn_idx[drag_id] += ((j * -1) / h) * row - row;
						j = (j % h) - h;
						if (drag_btn_idx[drag_id] < 0)
						{
							drag_btn_idx[drag_id] = 0;
						}
						else
						{
							drag_btn_hosei_addy[drag_id] = 10;

							drag_btn_hoseiy[drag_id] = j % h;
							addy = drag_btn_hoseiy[drag_id];
							hosei_flg = 1;
						}
					}
				}
			}
		}
		else if (flick_dir >= 2 && flick_dir <= KEY_DIR_3)
		{
			//	フリック終了
			hosei_flg = 3;
		}
		else if (flick_dir == 1)
		{
			//	フリック開始による停止
			hosei_flg = 2;
		}
		else if (flick_dir == KEY_DIR_4)
		{
			//	フリック終了があり、かつ、ホールドON
			roll_g = flick_stat;
		}

		// Folds the interrupted offset into whole index steps and keeps the remainder as the
		// current offset.
		if (mod_flg != 0)
		{
			i = mod_setx;
			j = mod_sety;
			hosei_flg = 1;

			if (drag_btn_mode[drag_id] == 0)
			{
				//	横移動
				drag_btn_idx[drag_id] += ((i * -1) / w);
				addx = i % w;
				// Moves the drag start point by the remainder so the list stays under the finger
				// without a jump.
				drag_ctrl_start_pos_set(drag_id, -addx, 0);
			}
			else
			{
				//	縦移動
				drag_btn_idx[drag_id] += ((j * -1) / h) * row;
				addy = j % h;
				drag_ctrl_start_pos_set(drag_id, 0, -addy);
			}

			drag_btn_stat[drag_id] = drag_mode[drag_id];
		}

		// Splits the offset into an index step (stat) and a pixel offset that always falls in (-w,
		// 0].
		if (hosei_flg != 0)
		{
			i = addx;
			j = addy;

			if (drag_btn_mode[drag_id] == 0)
			{
				//	横移動

				if (addx < 0)
				{
					//	閉じ位置が正ならたす
					stat = addx * -1 / w;
					// With C# remainder semantics, a negative addx keeps a negative or zero
					// remainder here.
					addx = addx % w;

					// Hitting the end stops all motion and pins idx to the last full page.
					if (drag_btn_idx[drag_id] + stat >= row_gyo - gyo)
					{
						addx = 0;
						drag_btn_idx[drag_id] = row_gyo - gyo;
						stat = 0;
						drag_btn_addx[drag_id] = 0;
						drag_btn_spdx[drag_id] = 0;

						if (hosei_flg == 2)
						{
							// On a flick start the drag origin is moved by the discarded offset so
							// the next frame's drag delta matches the clamped list.
							drag_start_x[drag_id] = i + drag_start_x[drag_id];
							drag_start_y[drag_id] = j + drag_start_y[drag_id];
						}
					}
				}
				else if (addx > 0)
				{
					//	閉じ位置が負ならたす
					stat = addx * -1 / w - 1;
					// Worked case with w=100 and addx=30: stat is -1 and addx is -70, so the list
					// draws one item earlier, shifted 70 px left.
					addx = (addx % w) - w;

					if (drag_btn_idx[drag_id] + stat < 0)
					{
						addx = 0;
						drag_btn_idx[drag_id] = 0;
						stat = 0;
						drag_btn_addx[drag_id] = 0;
						drag_btn_spdx[drag_id] = 0;
						if (hosei_flg == 2)
						{
							drag_start_x[drag_id] = i + drag_start_x[drag_id];
							drag_start_y[drag_id] = j + drag_start_y[drag_id];
						}
					}
				}

				

				// Flick codes set the start speed to 20, 30, 40 or 50 px per frame; codes 10 to 13
				// scroll in the negative direction and codes 2 to 5 in the positive direction.
				if (flick_dir >= 10 && flick_dir <= KEY_DIR_SC_DN)
				{
					//	ボタン長押し中に終了した場合のスクロール位置補正
					drag_btn_spdx[drag_id] = -(KEY_DIR_6 + ((flick_dir - 10) * 10)) * 65535;
					drag_btn_addx[drag_id] = i;
				}
				else if (flick_dir >= 2 && flick_dir <= 5)
				{
					//	フリック後の停止位置補正
					drag_btn_spdx[drag_id] = (KEY_DIR_6 + ((flick_dir - 2) * 10)) * 65535;
					drag_btn_addx[drag_id] = i;
				}
			}
			else
			{
				//	縦移動
				if (addy < 0)
				{
					//	閉じ位置が正ならたす
					stat = addy * -1 / h * row;
					addy = addy % h;

					// Rounds the count up to whole rows; for example, 7 items in 3 columns gives
					// k=9, so the last start index is 9 - gyo*3.
					k =  (row_gyo + (row - 1)) / row * row;

					if (drag_btn_idx[drag_id] + stat >= k - gyo * row)
					{
						addy = 0;
						drag_btn_idx[drag_id] = k - gyo * row;
						stat = 0;
						drag_btn_addy[drag_id] = 0;
						drag_btn_spdy[drag_id] = 0;

						if (hosei_flg == 2)
						{
							drag_start_x[drag_id] = i + drag_start_x[drag_id];
							drag_start_y[drag_id] = j + drag_start_y[drag_id];
						}
					}
				}
				else if (addy > 0)
				{
					//	閉じ位置を負ならたす
					stat = addy * -1 / h * row - row;
					addy = (addy % h) - h;

					if (drag_btn_idx[drag_id] + stat < 0)
					{
						addy = 0;
						drag_btn_idx[drag_id] = 0;
						stat = 0;
						drag_btn_addy[drag_id] = 0;
						drag_btn_spdy[drag_id] = 0;

						if (hosei_flg == 2)
						{
							drag_start_x[drag_id] = i + drag_start_x[drag_id];
							drag_start_y[drag_id] = j + drag_start_y[drag_id];
						}
					}
				}



				if (flick_dir >= 6 && flick_dir <= 9)
				{
					//	ボタン長押し中に終了した場合のスクロール位置補正
					drag_btn_spdy[drag_id] = -(KEY_DIR_6 + ((flick_dir - 6) * 10)) * 65535;
					drag_btn_addy[drag_id] = j;
				}
				else if (flick_dir >= 14 && flick_dir <= KEY_DIR_3)
				{
					//	フリック後の停止位置補正
					drag_btn_spdy[drag_id] = (KEY_DIR_6 + ((flick_dir - 14) * 10)) * 65535;
					drag_btn_addy[drag_id] = j;
				}
			}
		}

		list_start = drag_btn_idx[drag_id];
        // The selection is only adjusted when the list is at rest, so a moving list does not pull
        // it along.
        if (addx == 0 && addy == 0)
        {
            if (list_idx < list_start + stat)
            {
                // A selection above the window goes to the first visible row in the same column.
                list_idx = list_start + stat + list_idx % row;
            }
            else if (list_idx >= list_start + stat + gyo * row)
            {
                // Worked case with a window from 10 to 15 (gyo=2, row=3) and list_idx=17: 17 -
                // ((17-16)/3 + 1)*3 gives 14.
                list_idx = list_idx - (((list_idx - (list_start + stat + (gyo * row))) / row) + 1) * row;
            }
        }

		// These three values are what drag_button_draw_ctrl reads, so this method must run first
		// in each frame.
		drag_btn_add_idx[drag_id] = stat;
		drag_btn_add_posx[drag_id] = addx;
		drag_btn_add_posy[drag_id] = addy;

		return roll_g;
	}

	//	ボタンドラッグを含めたドラッグコントロールの描画用コントロールを行う
	private int drag_button_draw_ctrl(int drag_id, ref int x, ref int y, ref int list_start)
	{
		int roll_set=0;
		int addx;
		int addy;
		int i;
		int stat = 0;
		int row_gyo;
		int row;
		int gyo;

		gameSystem.GameLib gl;
		gl = gameLibWork;

		// Returns 0 and leaves x, y and list_start unchanged when the id is unregistered or the
		// list is at rest.
		if (drag_set_flg[drag_id] == 0)
		{
			//	コントロールに登録されていない
			return (0);
		}

		row_gyo = drag_btn_list_all_num[drag_id];	//	表示するボタンの総数
		row = drag_btn_retu[drag_id];	//	ボタンの列数
		gyo = drag_btn_gyo[drag_id];	//	ボタンの行数

		i = drag_btn_idx[drag_id];
		i = i + drag_btn_add_idx[drag_id];
		if (drag_btn_mode[drag_id] == 0)
		{
			if (drag_btn_add_posx[drag_id] != 0 || drag_btn_add_posy[drag_id] != 0
				|| drag_btn_hoseix[drag_id] != 0 || drag_btn_hoseiy[drag_id] != 0
				|| drag_btn_spdx[drag_id] != 0 || drag_btn_spdy[drag_id] != 0)
			{
				// One more item than the page size is counted while the list is partly scrolled,
				// since two partial items show at the edges.
				stat = gyo + 1;
			}
			else
			{
				stat = gyo;
			}
		}
		else
		{
			if (drag_btn_add_posx[drag_id] != 0 || drag_btn_add_posy[drag_id] != 0
				|| drag_btn_hoseix[drag_id] != 0 || drag_btn_hoseiy[drag_id] != 0
				|| drag_btn_spdx[drag_id] != 0 || drag_btn_spdy[drag_id] != 0)
			{
				stat = (gyo * row) + row;
			}
			else
			{
				stat = gyo * row;
			}
		}

		addx = addy = 0;
		// Status 1, inertia or a pending snap means the list is between whole positions.
		if (drag_btn_stat[drag_id] == 1
			|| drag_btn_spdx[drag_id] != 0 || drag_btn_spdy[drag_id] != 0
			|| drag_btn_hoseix[drag_id] != 0 || drag_btn_hoseiy[drag_id] != 0
			)
		{
			// Only the axis that matches the scroll mode is shifted.
			if (drag_btn_mode[drag_id] == 0)
			{
				addx = drag_btn_add_posx[drag_id];
			}
			else
			{
				addy = drag_btn_add_posy[drag_id];
			}

			roll_set = 1;
			//	一時表示座標位置の補正を行う必要があり
		}

		if (roll_set != 0 || drag_btn_stat[drag_id] == 1)
		{
			x = x + addx;
			y = y + addy;
			// The first item to draw includes this frame's whole-step index offset from
			// drag_button_ctrl.
			list_start = drag_btn_idx[drag_id] + drag_btn_add_idx[drag_id];
			return (1);
		}

		return(0);
	}

	//***********リスト単位制御関数*************************

	private void dram_roll_init(int drag_id, int mode, int dram_width, int dram_height,
		short[] dram_list, string[] dram_str_list, short[] dram_icon_list, int width, int height,
		int list_all_num, int dsp_max, int idx, int select_idx)
	{
		int i;
		int j = list_all_num;

		// A list no longer than the page is copied onto itself until it is longer; for example, 2
		// items on a 5-item page become 4 and then 6, so the arrays need that much room.
		if (list_all_num <= dsp_max)
		{
			j = list_all_num;

			// The j > 0 test keeps an empty list from looping forever.
			while (j > 0 && list_all_num <= dsp_max)
			{
				for (i = 0; i < j; i++)
				{
					dram_list[i + list_all_num] = dram_list[i];
					if (dram_str_list != null)
					{
						dram_str_list[i + list_all_num] = dram_str_list[i];
					}
					if (dram_icon_list != null)
					{
						dram_icon_list[i + list_all_num] = dram_icon_list[i];
					}
				}
				list_all_num += (short)(j);
			}
		}

		drag_btn_mode[drag_id] = mode;
		drag_btn_width[drag_id] = width;
		drag_btn_height[drag_id] = height;
		drag_btn_list_all_num[drag_id] = list_all_num;
		// A drum roll is always a single column with dsp_max visible rows.
		drag_btn_retu[drag_id] = 1;
		drag_btn_gyo[drag_id] = dsp_max;

		// A negative idx counts from the end of the list after copying, so -1 is the last entry.
		if (idx < 0)
		{
			idx = (idx + list_all_num);
		}

		drag_btn_stat[drag_id] = 0;
		drag_btn_idx[drag_id] = idx;
		drag_btn_add_idx[drag_id] = 0;
		drag_btn_spdx[drag_id] = 0;
		drag_btn_spdy[drag_id] = 0;
		drag_btn_addx[drag_id] = 0;
		drag_btn_addy[drag_id] = 0;
		drag_btn_hoseix[drag_id] = 0;
		drag_btn_hoseiy[drag_id] = 0;
		drag_btn_hosei_addx[drag_id] = 0;
		drag_btn_hosei_addy[drag_id] = 0;
		drag_btn_add_posx[drag_id] = 0;
		drag_btn_add_posy[drag_id] = 0;
		drag_btn_select_idx[drag_id] = select_idx;
		drag_btn_select_roll_cnt[drag_id] = 0;

		dram_roll_list[drag_id] = dram_list;
		dram_roll_str_list[drag_id] = dram_str_list;
		dram_roll_icon_list[drag_id] = dram_icon_list;
		dram_roll_width[drag_id] = dram_width;
		dram_roll_height[drag_id] = dram_height;
		dram_roll_move_flg[drag_id] = 0;

		// j still holds the original count, so the flag is set only when exactly one entry was
		// given.
		if (j == 1)
		{
			dram_roll_move_flg[drag_id] = 1;
		}
	}

	//------------------------------------------------

	public void dram_area_set(int drag_id, int x, int y, int x2, int y2, int wh2, int ht2)
	{
		// Centres the drum in its frame; for example, a frame 300 high with buttons 40 high and 5
		// rows gives a top of 150-20-80=50, which puts the middle row at 130 to 170.
		drag_area_set_sub(drag_id, x, y, dram_roll_width[drag_id],
			dram_roll_height[drag_id],
			x2, y2, wh2, ht2,
			(dram_roll_width[drag_id] - drag_btn_width[drag_id]) / 2,
			(dram_roll_height[drag_id] / 2) - (drag_btn_height[drag_id] / 2) - (drag_btn_height[drag_id] * (drag_btn_gyo[drag_id] / 2)),
			drag_btn_gyo[drag_id],
			1,
			drag_btn_width[drag_id],
			drag_btn_height[drag_id],
			0,
			drag_btn_height[drag_id]);
	}
}

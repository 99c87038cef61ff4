/*
 * Runs the help screen of the game menu and then sets up the item screen. menu_help_ctrl reads
 * input and menu_help_draw renders the screen, and both switch on sys_menu_pha: 0 is the ten-topic
 * grid and 1 is one scrolling topic page. They share help_sub_idx as the chosen topic and
 * help_idx_sta as the page's scroll offset. The flag japan picks the Japanese or the English table
 * for every text, so the two tables must keep the same topics in the same order. menu_help_ret
 * steps back one level, and menu_item_init resets the item screen's state before it registers that
 * screen's three handlers with add_menu.
 */
using UnityEngine;
using System.Text;	//文字列書き込み用

public partial class gameSystem
{
	// Help: 10 topics (2 x 5 grid). help_ptn cuts the topic images, help_ptn_tbl rows are {pattern, x, y}
	// for "#NNN" icons in the text (a negative pattern draws nothing), help_img_tbl holds two set numbers
	// per topic (-1: none). Each topic page has at least 15 lines (one screen); "*" centres a line.
	private short[] help_ptn = { 0, 0, 64, 64 };
	private short[][] help_ptn_tbl = { new short[] { -1, 0, 0 } };
	/// <summary>
	/// Entries topic*2 and topic*2+1 are read when a page opens: the first is loaded into slot
	/// KEY_DIR_26 and the second into KEY_DIR_27 unless it is -1. Every second entry here is -1, so
	/// only one set loads per topic.
	/// </summary>
	private short[] help_img_tbl = { 70, -1, 71, -1, 72, -1, 73, -1, 74, -1, 75, -1, 76, -1, 77, -1, 78, -1, 79, -1 };
	/// <summary>
	/// Holds two lines per topic, read at help_sub_idx*2 and help_sub_idx*2+1 and drawn above the
	/// grid for the selected cell; a blank second line draws as an empty string.
	/// </summary>
	private string[] help_head_setumei = {
		"ゲームの基本的な操作です。", "",
		"フィールドでの移動のしかたです。", "",
		"人と話したり、物を調べたりします。", "",
		"メニューでできることです。", "",
		"戦闘の流れとコマンドです。", "",
		"スキルの使い方です。", "",
		"武器や防具の装備です。", "",
		"アイテムの使い方です。", "",
		"セーブとロードについてです。", "",
		"設定でできることです。", "",
	};
	private string[] e_help_head_setumei = {
		"The basic controls of the game.", "",
		"How to move around the field.", "",
		"Talking to people and examining things.", "",
		"What you can do in the menu.", "",
		"How battles work, and their commands.", "",
		"How to use skills.", "",
		"Equipping weapons and armor.", "",
		"How to use items.", "",
		"About saving and loading.", "",
		"What you can change in the options.", "",
	};
	/// <summary>
	/// Indexed by grid cell 0 to 9, in the same order as the pages in help and e_help.
	/// </summary>
	private static string[] help_head = { "基本操作", "移動", "会話と調べる", "メニュー", "戦闘", "スキル", "装備", "アイテム", "セーブとロード", "設定" };
	private static string[] e_help_head = { "Basic Controls", "Moving", "Talk & Examine", "Menu", "Battle", "Skills", "Equipment", "Items", "Save & Load", "Options" };
	/// <summary>
	/// Each row is one page and each string one line, empty ones included; Length*KEY_DIR_16 is the
	/// page's full scroll height, used by the control code and the scroll bar.
	/// </summary>
	private static readonly string[][] help = {
		new string[] { "*基本操作", "", "*画面のボタンをタップして操作します。", "*選んだ項目をもう一度タップすると決定します。", "*「戻る」で前の画面に戻ります。", "", "", "", "", "", "", "", "", "", "" },
		new string[] { "*移動", "", "*行きたい場所をタップすると移動します。", "*設定でパッドでの移動に切り替えられます。", "", "", "", "", "", "", "", "", "", "", "" },
		new string[] { "*会話と調べる", "", "*人や物の前でタップすると話したり調べたりします。", "*メッセージはタップで先に進みます。", "", "", "", "", "", "", "", "", "", "", "" },
		new string[] { "*メニュー", "", "*メニューボタンでメニューを開きます。", "*アイテム、装備、ステータスなどを確認できます。", "", "", "", "", "", "", "", "", "", "", "" },
		new string[] { "*戦闘", "", "*敵に出会うと戦闘になります。", "*コマンドを選んで敵を倒しましょう。", "*オートにするとコマンドを自動で選びます。", "", "", "", "", "", "", "", "", "", "" },
		new string[] { "*スキル", "", "*スキルは戦闘中にコマンドから使えます。", "*スキルを使うとＭＰが減ります。", "", "", "", "", "", "", "", "", "", "", "" },
		new string[] { "*装備", "", "*メニューの装備で武器や防具を変更できます。", "*よい装備で仲間を強くしましょう。", "", "", "", "", "", "", "", "", "", "", "" },
		new string[] { "*アイテム", "", "*メニューのアイテムで使うことができます。", "*戦闘中もコマンドから使えます。", "", "", "", "", "", "", "", "", "", "", "" },
		new string[] { "*セーブとロード", "", "*メニューのシステムからセーブできます。", "*タイトルのロードゲームで続きから遊べます。", "", "", "", "", "", "", "", "", "", "", "" },
		new string[] { "*設定", "", "*音量やメッセージの速さなどを変更できます。", "*タイトルやメニューの設定から開きます。", "", "", "", "", "", "", "", "", "", "", "" },
	};
	private static readonly string[][] e_help = {
		new string[] { "*Basic Controls", "", "*Tap the buttons on the screen.", "*Tap a chosen item again to confirm it.", "*BACK returns to the previous screen.", "", "", "", "", "", "", "", "", "", "" },
		new string[] { "*Moving", "", "*Tap where you want to go.", "*The options can switch moving to a pad.", "", "", "", "", "", "", "", "", "", "", "" },
		new string[] { "*Talk & Examine", "", "*Tap people or things in front of you.", "*Tap to advance messages.", "", "", "", "", "", "", "", "", "", "", "" },
		new string[] { "*Menu", "", "*The menu button opens the menu.", "*Check items, equipment, status and more.", "", "", "", "", "", "", "", "", "", "", "" },
		new string[] { "*Battle", "", "*Meeting enemies starts a battle.", "*Choose commands to defeat them.", "*Auto chooses the commands for you.", "", "", "", "", "", "", "", "", "", "" },
		new string[] { "*Skills", "", "*Use skills from the battle commands.", "*Skills use up MP.", "", "", "", "", "", "", "", "", "", "", "" },
		new string[] { "*Equipment", "", "*Change weapons and armor in the menu.", "*Good equipment makes your party stronger.", "", "", "", "", "", "", "", "", "", "", "" },
		new string[] { "*Items", "", "*Use items from the menu.", "*Items can also be used in battle.", "", "", "", "", "", "", "", "", "", "", "" },
		new string[] { "*Save & Load", "", "*Save from the system menu.", "*Load Game on the title continues a save.", "", "", "", "", "", "", "", "", "", "", "" },
		new string[] { "*Options", "", "*Change the volume, message speed and more.", "*Open them from the title or the menu.", "", "", "", "", "", "", "", "", "", "", "" },
	};

	//------------------------------------------------------------------------------
	// メニューの処理
	// @access private
	// @param  app  GameLibクラスのポインタ
	// @return なし
	//------------------------------------------------------------------------------
	void menu_help_ctrl(GameLib app)
	{
		int  i;
		int  jf = 0;
		int item = 0;

		// Input is ignored while a fade is running or a return to the caller has begun.
		if ((app.menu_act_time == 0) && (app.title_menu_end_flg == 0))
		{	//メニューが操作フェードイン、フェードアウト中ではない時
			if ((app.selGrp != 0) || (app.title_jump != 0))
			{	//オブジェクトがメニューの時（通常はメニューへ入った時）
				if (app.sys_menu_pha == 0)
				{
					// On release of a screen key (a bit in 0xffc000 and none in 0x04c9), tapping
					// the selected cell opens it through jf, while tapping another cell only moves
					// the cursor; item=1 stops that same frame from also opening it.
					if (((app.joyOldOffTrg & 0x04c9L) == 0) && ((app.joyOldOffTrg & 0xffc000L) != 0))
					{
						if ((i = get_sc_key_idx(app.joyOldOffTrg & 0xffc000L)) == app.help_sub_idx)
						{
							jf = 1;
						}
						else
						{
							snd_req_sub(app, KEY_DIR_9, 1);
							app.help_sub_idx = (sbyte)i;
							// The selection control is restarted at the tapped index so that later
							// sel_ctrl calls continue from that cell.
							sel_ctrl_sub_init(app, 2, app.help_sub_idx, 10, 2, 1);
							item = 1;
						}
					}

					if (item == 0)
					{
						if (((app.joyTrg & _KEY_DIR_SELECT) != 0) || (jf != 0))
						{
							snd_req_sub(app, KEY_DIR_10, 1);
							app.sys_menu_pha = 1;

							// A newly opened page starts at the top with no flick motion left over
							// from an earlier page.
							app.help_idx = 0;
							app.help_idx_sta = 0;
							app.help_idx_ana_spd = 0;

							image_ptn_set_name_png(app, "set", KEY_DIR_26, help_ptn, 1296, help_img_tbl[(app.help_sub_idx * 2) + 0], KEY_ALL_WORK_IDX);
							if (help_img_tbl[(app.help_sub_idx * 2) + 1] != -1) image_ptn_set_name_png(app, "set", KEY_DIR_27, help_ptn, 1356, help_img_tbl[(app.help_sub_idx * 2) + 1], KEY_ALL_WORK_IDX);
						}
						else
						{
							// With no confirm, the cursor follows sel_ctrl, which returns the
							// selected grid index.
							app.help_sub_idx = (sbyte)sel_ctrl(app);
						}
					}
				}
				else
				{
					// Triggers are turned into codes used below alongside the pad bits: 1 page up,
					// 2 page down, 3 line up, 4 line down, read only when no 0x04c9 bit is held.
					if ((app.joyCnt & 0x04c9L) == 0)
					{
						if ((app.joyTrg & _KEY_DIR_4) != 0)
						{
							jf = 1;
						}
						else if ((app.joyTrg & _KEY_DIR_5) != 0)
						{
							jf = 2;
						}
						else if ((app.joyCnt & _KEY_DIR_SC_UP) != 0)
						{
							jf = 3;
						}
						else if ((app.joyCnt & _KEY_DIR_SC_DN) != 0)
						{
							jf = 4;
						}
					}

                    int i_no;
					int drag_xx, drag_yy;
					int drag_last_x, drag_last_y;
					int drag_flick_x;

					// drag_ctrl on drag area 0 returns the vertical drag distance in drag_yy and a
					// code in i_no that sets the flick speed on release.
					i_no = drag_ctrl(0, out drag_xx, out drag_yy, out drag_last_x, out drag_last_y, out drag_flick_x, true, 7, 8 - 2);
					if ((drag_yy != 0) || (app.help_idx_ana_spd != 0))
					{
						if (app.help_idx_ana_spd != 0)
						{	//指を離してフリック中
							// A new touch during a flick stops the motion and takes the current
							// offset as the base for the new drag.
							if (drag_start_y[0] != -1)
							{	//もう一度ドラッグを開始したら
								app.help_idx_ana_y     = 0;
								app.help_idx_sta_bk    = app.help_idx_sta;
								app.help_idx_ana_spd   = 0;
							}
							else
							{
								// Flick speed is fixed point scaled by 0xffff; each frame moves
								// the offset by -speed/0xffff and keeps 85% of the speed. Example:
								// 20*0xffff lowers the offset by 20, becomes 17*0xffff, then moves
								// 17, then 14, and it stops once the whole part is within ±5.
								app.help_idx_sta      += (short)((app.help_idx_ana_spd * -1) / 0xffff);
								app.help_idx_ana_spd   = (app.help_idx_ana_spd * 85) / 100;

								if (((app.help_idx_ana_spd / 0xffff) <=  5) && ((app.help_idx_ana_spd / 0xffff) >= -5))
								{	//スピードが０付近だったら止める
									app.help_idx_ana_spd = 0;
								}
							}
						}
						else
						{
							drag_yy *= -1;
							
							// A help_idx_ana_y of -1 marks the first frame of a drag, which only
							// stores the base offset. Later frames set the offset to base plus the
							// flipped distance, so the drag is absolute, not cumulative.
							if (app.help_idx_ana_y == -1)
							{
								app.help_idx_ana_y     = 0;
								app.help_idx_sta_bk    = app.help_idx_sta;
								app.help_idx_ana_spd   = 0;
							}
							else
							{
								app.help_idx_sta  = (short)(app.help_idx_sta_bk + drag_yy);

								// i_no 6 to 9 give a negative speed, which raises the offset, and
								// 14 to 17 a positive one; the size steps by KEY_DIR_1 from
								// KEY_DIR_6. For example, i_no 8 gives
								// -(KEY_DIR_6+2*KEY_DIR_1)*0xffff.
								if ((i_no >= 6) && (i_no <= 9))
								{
									app.help_idx_ana_spd = -(KEY_DIR_6 + (i_no - 6) * KEY_DIR_1) * 0xffff;
								}
								else if ((i_no >= 14) && (i_no <= 17))
								{
									app.help_idx_ana_spd = (KEY_DIR_6 + (i_no - 14) * KEY_DIR_1) * 0xffff;
								}
							}
						}

						// The drag and the flick are held between 0 and
						// (Length-KEY_DIR_1)*KEY_DIR_16; at either edge the base, the speed and
						// the drag start are reset, so a drag that goes on does not pull past the
						// edge.
						if (app.help_idx_sta < 0)
						{
							app.help_idx_sta     = 0;
							app.help_idx_sta_bk  = app.help_idx_sta;
							app.help_idx_ana_spd = 0;
							drag_ctrl_start_pos_set(0, 0, 0);
						}
						else if (((japan) && (app.help_idx_sta > ((help[app.help_sub_idx].Length - KEY_DIR_1) * KEY_DIR_16))) || ((japan == false) && (app.help_idx_sta > ((e_help[app.help_sub_idx].Length - KEY_DIR_1) * KEY_DIR_16))))
						{
							if (japan == true ) app.help_idx_sta = (short)((help  [app.help_sub_idx].Length - KEY_DIR_1) * KEY_DIR_16);
							else                app.help_idx_sta = (short)((e_help[app.help_sub_idx].Length - KEY_DIR_1) * KEY_DIR_16);

							app.help_idx_sta_bk  = app.help_idx_sta;
							app.help_idx_ana_spd = 0;
							drag_ctrl_start_pos_set(0, 0, 0);
						}
					}
					else
					{
						// With no drag this frame the marker is set back to -1, so the next drag
						// takes a fresh base.
						app.help_idx_ana_y = -1;

						if ((app.joy & (_KEY_DIR_ANA_ALL3)) != 0)
						{
							// The bar cursor position (0 to 372) is scaled to a 0 to 0xffff
							// fraction and applied to the highest offset; for example, i=186 gives
							// jf=32767, about half way.
							i  = get_analog_item_bar_cur_pos   (app,  82, 362 + 10,   0, 2);
							jf = (i * 0xffff) / (362 + 10);

							if (japan == true ) app.help_idx_sta = (short)((help[app.help_sub_idx].Length - KEY_DIR_1) * KEY_DIR_16 * jf / 0xffff);
							else                app.help_idx_sta = (short)((e_help[app.help_sub_idx].Length - KEY_DIR_1) * KEY_DIR_16 * jf / 0xffff);

						}
						else if (((app.joyCnt & 0x0001L) != 0) || (jf == 3))
						{	//上
							// Holding up accelerates: genCnt grows by 2 per frame up to
							// KEY_DIR_14, so the steps are 12, 24, 36 and so on. Up at offset 0
							// wraps to the bottom limit.
							app.genCnt += 2;
							if (app.genCnt > KEY_DIR_14) app.genCnt = KEY_DIR_14;

							if (app.help_idx_sta > 0)
							{
								app.help_idx_sta -= (short)(6 * app.genCnt);
								if (app.help_idx_sta < 0) app.help_idx_sta = 0;
							}
							else
							{
								if (japan == true ) app.help_idx_sta = (short)((help[app.help_sub_idx].Length - KEY_DIR_1) * KEY_DIR_16);
								else                app.help_idx_sta = (short)((e_help[app.help_sub_idx].Length - KEY_DIR_1) * KEY_DIR_16);

								if (app.help_idx_sta < 0) app.help_idx_sta = 0;
							}
						}
						else if (((app.joyCnt & 0x0008L) != 0) || (jf == 4))
						{	//下
							app.genCnt += 2;
							if (app.genCnt > KEY_DIR_14) app.genCnt = KEY_DIR_14;

							// Down at the exact end (offset+450 equal to Length*KEY_DIR_16) wraps
							// to 0. Otherwise the offset steps forward and is clamped so that
							// offset+450 stays within the page height.
							if (((japan == true)	&& ((app.help_idx_sta + (30 * 15)) == (help  [app.help_sub_idx].Length * KEY_DIR_16))) ||
								((japan == false)	&& ((app.help_idx_sta + (30 * 15)) == (e_help[app.help_sub_idx].Length * KEY_DIR_16))))
							{
								app.help_idx_sta = 0;
							}
							else
							{
								app.help_idx_sta += (short)(6 * app.genCnt);

								if (japan == true)
								{
									if ((app.help_idx_sta + (30 * 15)) > (help[app.help_sub_idx].Length * KEY_DIR_16))
									{
										app.help_idx_sta = (short)((help[app.help_sub_idx].Length * KEY_DIR_16) - (30 * 15));
									}
								}
								else
								{
									if ((app.help_idx_sta + (30 * 15)) > (e_help[app.help_sub_idx].Length * KEY_DIR_16))
									{
										app.help_idx_sta = (short)((e_help[app.help_sub_idx].Length * KEY_DIR_16) - (30 * 15));
									}
								}
							}
						}
						else if (((app.joyCnt & 0x0080L) != 0) || (jf == 1))
						{	//左
							// Page up moves 210 units per press with no acceleration, and wraps
							// from 0 to the bottom limit.
							if (app.help_idx_sta > 0)
							{
								app.help_idx_sta -= (7 * 6 * 5);
								if (app.help_idx_sta < 0) app.help_idx_sta = 0;
							}
							else
							{
								if (japan == true ) app.help_idx_sta = (short)((help[app.help_sub_idx].Length - KEY_DIR_1) * KEY_DIR_16);
								else                app.help_idx_sta = (short)((e_help[app.help_sub_idx].Length - KEY_DIR_1) * KEY_DIR_16);

								if (app.help_idx_sta < 0) app.help_idx_sta = 0;
							}
						}
						else if (((app.joyCnt & 0x0040L) != 0) || (jf == 2))
						{	//右
							// Page down moves 210 units, is clamped like line down, and wraps to 0
							// only from the exact end.
							if (japan == true)
							{
								if ((app.help_idx_sta + (30 * 15)) == (help[app.help_sub_idx].Length * KEY_DIR_16))
								{
									app.help_idx_sta = 0;
								}
								else
								{
									app.help_idx_sta += (7 * 6 * 5);
									if ((app.help_idx_sta + (30 * 15)) > (help[app.help_sub_idx].Length * KEY_DIR_16))
									{
										app.help_idx_sta = (short)((help[app.help_sub_idx].Length * KEY_DIR_16) - (30 * 15));
									}
								}
							}
							else
							{
								if ((app.help_idx_sta + (30 * 15)) == (e_help[app.help_sub_idx].Length * KEY_DIR_16))
								{
									app.help_idx_sta = 0;
								}
								else
								{
									app.help_idx_sta += (7 * 6 * 5);

									if ((app.help_idx_sta + (30 * 15)) > (e_help[app.help_sub_idx].Length * KEY_DIR_16))
									{
										app.help_idx_sta = (short)((e_help[app.help_sub_idx].Length * KEY_DIR_16) - (30 * 15));
									}
								}
							}
						}

						// Acceleration restarts once neither the up bit nor the down bit is held
						// in joy.
						if ((app.joy & (0x0001L | 0x0008L)) == 0)
						{
							app.genCnt = 0;
						}
					}
				}
			}
		}

		if ((app.title_jump != 0) && (app.menu_act_time == 0))
		{
			if (app.title_menu_end_flg != 0)
			{	//戻り開始
				// Finishes the return started by a cancel: it restores the saved phase and BGM,
				// resets the soft keys and the system menu selection, clears the help flags and
				// requests a resource unload.
				app.gamPha = app.bk_gamPha;

				bgm_req(app, app.bk_bgm);
				app.sftKeyChg = 3;
				app.sftKeyChg2 = 0;
				app.not_flip_cnt = 1;

				if (app.title_jump != 0)
				{
					app.sftKeyChg2 = 0;
					app.sftKeyChg2 = 7;
				}

				sel_ctrl_sub_init(app, 2, app.selSys, 7, 4, 1);

				app.title_jump = 0;
				app.sys_menu_pha = 0;

				app.title_menu_end_flg = 0;
				GSYS.res_unload_req_flg = 1;
			}
			else if ((app.joyOldOffTrg & _KEY_DIR_SOFT1) != 0)
			{	//キャンセル
				snd_req_sub(app, KEY_DIR_10, 0x1);
				// Inside this branch the second test is false, so sys_menu_pha decides: on the
				// grid the return starts, while on a page both image slots are freed and control
				// goes back to the grid.
				if ((app.sys_menu_pha == 0) || ((app.joyOldOffTrg & _KEY_DIR_SOFT1) == 0))
				{	//戻り開始
					app.title_menu_end_flg = 1;
					app.sftKeyChg = 0;
				}
				else
				{
					image_delete(app, KEY_DIR_26);
					image_delete(app, KEY_DIR_27);
					app.sys_menu_pha = 0;
				}
			}
		}
	}

	//------------------------------------------------------------------------------
	// メニューの描画
	// @access private
	// @param  app  GameLibクラスのポインタ
	// @return なし
	//------------------------------------------------------------------------------
	void menu_help_draw(GameLib app)
	{
		// Left-aligned text starts at x 463. The value is kept in xx because "$N$" offsets move x
		// for one line only.
		int x = 383 + 80;
		int y, oy = KEY_DIR_30;
		// Colours for "@D" line prefixes, where D is a single digit that must be 0 to 5.
		int[] col_br_tbl = 
		{
			0xffe700,
			0x9cff00,
			0xff97d4,
			0x45fffd,
			0x4becff,
			0x4becff,
		};

		int i, j, k, n;
		int yy2;
		int xx;
		int pd_yy;
		int ax, bx, by;
		int sp;
		int j2;
		StringBuilder s  = new StringBuilder();
		StringBuilder s2 = new StringBuilder();
		StringBuilder s3 = new StringBuilder();
		StringBuilder s4 = new StringBuilder();

		if (app.sys_menu_pha == 0)
		{
			window_draw(app, 0, 0, 960, 58 + 20, KEY_DIR_18, 0, 100, 100);
			window_draw(app, 0, 80, 960, 480 + 80, 1 + 0, 0, 100, 100);

			for (i = 0; i < 10; i++)
			{
				// Two columns by five rows; for example, cell 3 sits at x 89+394=483 and y
				// 115+105=220.
				x = 89 + ((i % 2) * 394);
				y = 115 + ((i / 2) * 105);

				ax = 4;
				bx = 1;
				by = 1;

				__setColor(app, 0xffffff);
				setHutiColor(app, 0x000000);

				// The selected cell gets flag 0x4000 for its frame, flag 4 for its text and yellow
				// text.
				if (i == app.help_sub_idx)
				{
					ax |= 0x4000;
					by |= 4;
		
					__setColor(app, 0xffff00);
					setHutiColor(app, 0x000000);
				}

				draw_win_cur_area(app, x, y, 376, 70, ax, bx, 100, 14 + i);

				if (japan == true) drawString_sub_key(app, get_pname_chg(app, help_head[i]),   x + 200 - 12, y + KEY_DIR_4, by, 14 + i);	//文字
				else               drawString_sub_key(app, get_pname_chg(app, e_help_head[i]), x + 200 - 12, y + KEY_DIR_4, by, 14 + i);	//英語
			}

			__setColor(app, 0xffffff);
			setShadowColor(app, 0x000000);

			for (i = 0; i < 2; i++)
			{
				if (japan == true) drawString_sub(app, get_pname_chg(app, help_head_setumei[(app.help_sub_idx * 2) + i]),   480, 7 + (i * KEY_DIR_17), 9);
				else               drawString_sub(app, get_pname_chg(app, e_help_head_setumei[(app.help_sub_idx * 2) + i]), 480, 7 + (i * KEY_DIR_17), 9);
			}

		}
		else
		{
			window_draw(app, 5, oy - 5, 950, 459, KEY_DIR_18, 0, 100, 100);

			// The scroll offset is split into the first line n and a remainder y that shifts every
			// line up. For example, an offset of 2*KEY_DIR_16+5 gives n=2 and y=5, and sp adds one
			// line so the partly shown bottom line is filled.
			n    = app.help_idx_sta / KEY_DIR_16;
			y    = app.help_idx_sta % KEY_DIR_16;
			pd_yy = 0;
				
			// Registers drag area 0 each frame; menu_help_ctrl reads that area through drag_ctrl.
			drag_area_set(0, 4, KEY_DIR_22, 864 - 1, 516, 0, 0, 0, 0, 0, 0, 0, 0);

			// Clips drawing to the 450-high text area so that lines shifted by y do not spill
			// outside it; the pop below restores the previous clip.
			setClipPush();
			setClip(0, oy, 960, 450);

			sp = KEY_DIR_1;

			if (y != 0) sp++;

			setFont(0, KEY_DIR_10);
			xx = x;
			
			for (i = 0; i < sp; i++)
			{
				if ((japan == true ) && (i >= help  [app.help_sub_idx].Length)) break;
				if ((japan == false) && (i >= e_help[app.help_sub_idx].Length)) break;

				j  = 0;
				x  = xx;

				// Empty strings draw nothing but still take a line, because oy advances for them
				// too.
				if (((japan == true )  && (help  [app.help_sub_idx][i + pd_yy + n].Length > 0)) ||
					((japan == false)  && (e_help[app.help_sub_idx][i + pd_yy + n].Length > 0)))
				{
					__setColor(app, 0xffffff);
					
					// Leading "#NNN" markers draw icons: the hundreds digit adds 60 per step to
					// the pattern and the last two digits pick the help_ptn_tbl row. For example,
					// "#100" picks row 0 with +60, but row 0 holds -1, so nothing is drawn.
					while (((japan == true ) && (help  [app.help_sub_idx][i + pd_yy + n][j] == '#')) ||
						   ((japan == false) && (e_help[app.help_sub_idx][i + pd_yy + n][j] == '#')))
					{	//記号
						if (japan == true) k = int.Parse(help  [app.help_sub_idx][i + pd_yy + n].Substring(j + 1, 3));
						else               k = int.Parse(e_help[app.help_sub_idx][i + pd_yy + n].Substring(j + 1, 3));

						j2 = k / 100;
						k  = k - (j2 * 100);

						if (help_ptn_tbl[k][0] >= 0)
						{
							draw_ptn(app, help_ptn_tbl[k][0] + (j2 * 60), help_ptn_tbl[k][1], oy + help_ptn_tbl[k][2] - y);
						}

						j += 4;
					}

					// A "$N$" marker shifts x by N. For "$40$text", yy2 stops at 3, Substring(1,
					// 2) gives 40, x grows by 40 and j moves to 4, the 't'.
					if (((japan == true ) && (help  [app.help_sub_idx][i + pd_yy + n][j] == '$')) ||
						((japan == false) && (e_help[app.help_sub_idx][i + pd_yy + n][j] == '$')))
					{	//文字の副作用(スペース)
						yy2 = 1;
						while (((japan == true ) && (help  [app.help_sub_idx][i + pd_yy + n][j + yy2] != '$')) ||
							   ((japan == false) && (e_help[app.help_sub_idx][i + pd_yy + n][j + yy2] != '$')))
						{
							yy2++;
							if ((japan == true  ) && ((j + yy2) >= help  [app.help_sub_idx][i + pd_yy + n].Length)) break;
							if ((japan == false ) && ((j + yy2) >= e_help[app.help_sub_idx][i + pd_yy + n].Length)) break;
						}

						if (japan == true ) k = int.Parse(help  [app.help_sub_idx][i + pd_yy + n].Substring(j + 1, yy2 - 1));
						else                k = int.Parse(e_help[app.help_sub_idx][i + pd_yy + n].Substring(j + 1, yy2 - 1));

						x += k;
						j += yy2 + 1;
					}

					// An "@D" marker sets the text colour to col_br_tbl[D] and skips two
					// characters.
					if (((japan == true ) && (help  [app.help_sub_idx][i + pd_yy + n][j] == '@')) ||
						((japan == false) && (e_help[app.help_sub_idx][i + pd_yy + n][j] == '@')))
					{	//色指定
						if (japan == true ) k = int.Parse(help  [app.help_sub_idx][i + pd_yy + n].Substring(j + 1, 1));
						else                k = int.Parse(e_help[app.help_sub_idx][i + pd_yy + n].Substring(j + 1, 1));

						__setColor(app, col_br_tbl[k]);
						j += 2;
					}

					// A '*' line is centred on x 479, so any "$N$" shift is ignored; colour and
					// icon markers before it still apply.
					if ((japan == true ) && (help[app.help_sub_idx][i + pd_yy + n][j] == '*'))
					{	//中央寄せ
						drawStringCenter(get_pname_chg(app, help[app.help_sub_idx][i + pd_yy + n].Substring(j + 1)),        479, oy - y);
					}
					else if ((japan == false) && (e_help[app.help_sub_idx][i + pd_yy + n][j] == '*'))
					{
						drawStringCenter(get_pname_chg(app, e_help[app.help_sub_idx][i + pd_yy + n].Substring(j + 1)), 479, oy - y);
					}
					else if (((japan == true )  && (help[app.help_sub_idx][i + pd_yy + n][j] == '&')) ||
							 ((japan == false) && (e_help[app.help_sub_idx][i + pd_yy + n][j] == '&')))
					{
						// A '&' line is centred by the width of its text after del_com_str strips
						// the commands into s2. The text is then drawn in runs split at "%Cd": for
						// "&ab%C1cd", "ab" is drawn, the colour becomes col_tbl[1], and "cd"
						// follows at the advanced x.
						k      = j + 1;
						s.Length = 0;
						s2.Length= 0;
						s3.Length= 0; s4.Length= 0;
						if (japan == true) s4.Append(help[app.help_sub_idx][i + pd_yy + n]);
						else               s4.Append(e_help[app.help_sub_idx][i + pd_yy + n]);
						del_com_str(app, s2, s3, s4);
						j2     = (short)get_str_width(s2.ToString());
						x      = 479 - (j2 / 2);

						while (((japan == true ) && (k < help  [app.help_sub_idx][i + pd_yy + n].Length)) ||
							   ((japan == false) && (k < e_help[app.help_sub_idx][i + pd_yy + n].Length)))
						{
							if (japan == true)
							{
								if ((help[app.help_sub_idx][i + pd_yy + n][k] == '%') && (help[app.help_sub_idx][i + pd_yy + n][k + 1] == 'C'))
								{	//色指定
									_drawString(get_pname_chg(app, s.ToString()), x, oy - y);
									x += get_str_width(s.ToString());
									s.Length = 0;

									j2 = int.Parse(help[app.help_sub_idx][i + pd_yy + n].Substring(k + 2, 1));
									__setColor(app, col_tbl[j2]);
									// This step plus the loop's k++ skips all three characters of
									// "%Cd".
									k += 2;
								}
								else s.Append(help[app.help_sub_idx][i + pd_yy + n][k]);
							}
							else
							{
								if ((e_help[app.help_sub_idx][i + pd_yy + n][k] == '%') && (e_help[app.help_sub_idx][i + pd_yy + n][k + 1] == 'C'))
								{	//色指定
									_drawString(get_pname_chg(app, s.ToString()), x, oy - y);
									x += get_str_width(s.ToString());
									s.Length = 0;

									j2 = int.Parse(e_help[app.help_sub_idx][i + pd_yy + n].Substring(k + 2, 1));
									__setColor(app, col_tbl[j2]);
									k += 2;
								}
								else s.Append(e_help[app.help_sub_idx][i + pd_yy + n][k]);
							}
							k++;
						}

						if (s.Length > 0) _drawString(get_pname_chg(app, s.ToString()), x, oy - y);

					}
					else
					{
						// A plain line is drawn from j, after its markers, at x including any
						// "$N$" shift.
						if (japan == true)	_drawString(get_pname_chg(app, help[app.help_sub_idx][i + pd_yy + n].Substring(j)),   x, oy - y);
						else				_drawString(get_pname_chg(app, e_help[app.help_sub_idx][i + pd_yy + n].Substring(j)), x, oy - y);
					}
				}
				
				oy += KEY_DIR_16;
			}

			setFont(0, KEY_DIR_16);
			setClipPop();
			// The bar uses the same total height (Length*KEY_DIR_16), visible height (450) and
			// offset that menu_help_ctrl clamps against.
			if (japan == true) draw_item_bar_analog(app, 910, 82, 362 + 20, (help  [app.help_sub_idx].Length * KEY_DIR_16), (30 * 15), app.help_idx_sta);
			else               draw_item_bar_analog(app, 910, 82, 362 + 20, (e_help[app.help_sub_idx].Length * KEY_DIR_16), (30 * 15), app.help_idx_sta);
		}
	}

	//------------------------------------------------------------------------------
	// メニューの制御を戻す
	// @access private
	// @param  app  GameLibクラスのポインタ
	// @return なし
	//------------------------------------------------------------------------------
	void menu_help_ret(GameLib app)
	{
		// On the grid it leaves help: the system menu is reselected and kill_menu removes this
		// screen. On a page it frees both image slots and returns to the grid.
		if (app.sys_menu_pha == 0)
		{
			app.selMnu = 7;
			sel_ctrl_sub_init(app, 2, app.selSys, 7, 4, 1);

			app.sub_cock_draw_cancel_flg = 0;
			app.genCnt = 0;

			kill_menu();
		}
		else
		{
			image_delete(app, KEY_DIR_26);
			image_delete(app, KEY_DIR_27);

			app.sys_menu_pha = 0;
		}
	}

	//------------------------------------------------------------------------------
	// アイテム画面初期化
	// @access private
	// @param  app  GameLibクラスのポインタ
	// @return なし
	//------------------------------------------------------------------------------
	void menu_item_init(GameLib app)
	{
		app.sftKeyChg   = 3;
		app.sftKeyChg2  = 0;

		app.have_item_list_max = 0;
		app.show_item_sel   = 0;

		app.selGrp     = 0;
		app.selSys     = 0;
		app.itemIdx    = 0;
		app.itemIdxSta = 0;
		app.player_max = (sbyte)player_num_get(app);
		// item_list_make sets have_item_list_max, so the test below must come after it.
		item_list_make(app, 0);

		if (app.have_item_list_max > 0)
		{
			// selSys starts at 1 only when at least one item is listed.
			app.selSys  = 1;
		}

		sel_ctrl_init(app, 1, app.selGrp, 4);
		GSYS.res_unload_req_flg = 1;
		app.genCnt = 0;

		menu_flick_init(app);
		page_window_touch_init(app);

		app.item_dust_flg = 0;
		app.genFlg = 0;

		// Registers the item screen's control, draw and return handlers last, after all of its
		// state is reset.
		add_menu(menu_item_ctrl, menu_item_draw, menu_item_ret);
	}
}

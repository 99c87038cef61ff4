/*
 * Draws and drives the paid-currency shop screens and the monster and companion picture books. The
 * point-shop button works by request: requestDrawButtonKakinPointShop raises
 * isDrawButtonKakinPointShop and handles the press, and drawButtonKakinPointShop draws once and
 * lowers the flag. The purchase thank-you dialog is a small state machine held in
 * codeThanksDialog, timerThanksDialog and phaThanksDialog; checkRequestThanksDialog starts it and
 * ctrlThanksDialog advances it each frame. menu_kakin_init and menu_zukan_init reset selection
 * state and register ctrl, draw and return delegates through add_menu. zukan_data_touroku fills
 * app.have_item_list, menu_one_page_data and shop_price_list with the rows the picture-book list
 * shows.
 */
using System;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public partial class gameSystem
{
	//天星石購入ボタン [0: キー操作, 1: タッチ操作]{位置, 枠(キー KEY_DIR_30), 天星石アイコン, ＋}（日英共通なので文字は＋のみ）
	private LayoutItem[][] layoutItemButtonKakinPointShop = {
		new LayoutItem[] { new LayoutItem(706, 460, 100, 100, 100, 100), new LayoutItem(4, 0, 0, 200, 60, 100, KEY_DIR_30), new LayoutItem(192, 60, 14, 100, 100, 100, 100, 0), new LayoutItem("＋", 130, 14, 30, 0xffffff, 0, 1) },
		new LayoutItem[] { new LayoutItem(706, 460, 100, 100, 100, 100), new LayoutItem(4, 0, 0, 200, 60, 100, KEY_DIR_30), new LayoutItem(192, 60, 14, 100, 100, 100, 100, 0), new LayoutItem("＋", 130, 14, 30, 0xffffff, 0, 1) },
	};
	/// <summary>
	/// Index of the shop line shown by drawSaveChar; changeSaveCharMsg keeps it in 0..Length-3 of
	/// the message tables.
	/// </summary>
	private int idxSaveCharMsg;
	/// <summary>
	/// Layout drawn by drawThanksDialog; it is not assigned in this code.
	/// </summary>
	private LayoutItem[] layoutItemThanksDialog;
	private short[] mon_zukan_narabi_tbl2 = { -2, 0 };	//モンスター図鑑の並び: -2-n は生息地点 n の見出し、0以上はモンスター番号
	/// <summary>
	/// Indexed by app.otomon_zukan_sort_type in zukan_data_touroku, except for sort type 2, which
	/// walks companion numbers 0..107 directly.
	/// </summary>
	private short[][] otomon_zukan_narabi_tbl = make_otomon_zukan_narabi_tbl();	//仲間図鑑の並び [並び順] (-2以下は見出し)
	private float[,] zukan_cam_tbl = { { 0.0f, 1.0f, -6.0f, 5.0f, 0.0f, 0.0f, 30.0f } };	//{位置x,y,z, 角度x,y,z, 画角}
	// Shopkeeper's words; the last two are not in the rotation.
	private string[] fukidasiShopMessageTable = { "いらっしゃいませ！", "ごゆっくりどうぞ。", "何かお探しですか？", "ありがとうございました！", "またのお越しをお待ちしております。" };
	/// <summary>
	/// Shares idxSaveCharMsg with the Japanese table, so both tables must keep the same length and
	/// order.
	/// </summary>
	private string[] e_fukidasiShopMessageTable = { "Welcome!", "Take your time.", "Looking for something?", "Thank you very much!", "Please come again." };
	// Point purchase message [0: with ad reward, 1: without, 2: point shop].
	private string[] shopPointInMessageTable = { "天星石を購入できます。", "天星石を購入できます。", "天星石でアイテムを購入できます。" };
	/// <summary>
	/// Indexed by the type argument of drawPointIn, so type must stay within 0..2.
	/// </summary>
	private string[] e_shopPointInMessageTable = { "You can buy ALP.", "You can buy ALP.", "You can buy items with ALP." };

	private void drawNotifySaveNow(GameLib app, ImgCtrl ictrl)
	{
		// ictrl carries the animated position, scale and alpha that all three parts of the notice
		// follow.
		if (ictrl != null)
		{
			int draw_pos_x;
			int draw_pos_y;
			int alp;
			int lum;
			int pos1_tbl_num = 0;
			int pos2_tbl_num = 1;
			int pos3_tbl_num = 2;
			Pos2Int pos;
			Pos2Int pos_b;
			Pos2Int[] pos_tbl = new Pos2Int[]
			{
				new Pos2Int(60, 20),
				new Pos2Int(0, 0),
				new Pos2Int(234, -8)
			};
			draw_pos_x = ictrl.pos.x;
			draw_pos_y = ictrl.pos.y;
			pos_b = ictrl.sca;
			alp = ictrl.alp;
			lum = 100;
			pos = pos_tbl[pos1_tbl_num];
			draw_ptn_sub2(app, 367, draw_pos_x + pos.x, draw_pos_y + pos.y, pos_b.x, pos_b.y, 0, alp, lum, 0, 0, 0, 0, 0, 0);
			pos = pos_tbl[pos2_tbl_num];
			// The middle part gets an argument that steps 0, 20, … 340 and wraps every 18 sysTim
			// ticks, so it changes over time while the other two parts stay still.
			draw_ptn_sub2(app, 368, draw_pos_x + pos.x, draw_pos_y + pos.y, pos_b.x, pos_b.y, 0, alp, lum, 0, 0, 0, 0, (app.sysTim % 18) * 20, 0);
			pos = pos_tbl[pos3_tbl_num];
			draw_ptn_sub2(app, 369, draw_pos_x + pos.x, draw_pos_y + pos.y, pos_b.x, pos_b.y, 0, alp, lum, 0, 0, 0, 0, 0, 0);
		}
	}

	private void drawFillRect(ImgCtrl bctrl)
	{
		fillRectRGB(bctrl.pos.x, bctrl.pos.y, bctrl.sca.x, bctrl.sca.y, bctrl.GetRGBA(), 0, 1);
	}

	private void requestDrawButtonKakinPointShop(GameLib app, int mode)
	{
		// The flag must be raised on every frame the button should appear, because
		// drawButtonKakinPointShop clears it after each draw.
		isDrawButtonKakinPointShop = true;
		// A press counts only while kakin_dat_get is below 15000, the same limit that
		// drawButtonKakinPointShop uses to draw the button at full alpha.
		if (kakin_dat_get(app) < 15000 && isKeyOnLayoutItem(app.joyOldOffTrg, layoutItemButtonKakinPointShop[mode]))
		{
			snd_req_sub(app, 24, 1);
			changePhasePointShop(app);
		}
	}

	private void drawButtonKakinPointShop(GameLib app, bool active = false, int mode = 0)
	{
		if (isDrawButtonKakinPointShop)
		{
			int transX = 100;
			int transY = 100;
			int transA = 50;
			int transRGBA = 16777215;
			bool isAvailable = false;
			// At 15000 or more the button is still drawn, but at alpha 50 with isAvailable false.
			if (kakin_dat_get(app) < 15000)
			{
				isAvailable = true;
				transA = (int)100;
			}
			if (active)
			{
				// The highlight scales the alpha by the blink percentage: with transA 100 and
				// icade_col_par_get returning 60, the button is drawn at 60. The color also
				// changes from 0xFFFFFF to 0xFFFF00.
				transA = transA * icade_col_par_get() / 100;
				transRGBA = 16776960;
			}
			drawLayoutItem(app, layoutItemButtonKakinPointShop[mode], isAvailable, transX, transY, transA, transRGBA, 0, 0, false, true);
			isDrawButtonKakinPointShop = false;
		}
	}
	
	private void setupSaveChar(GameLib app)
	{
		changeSaveCharMsg(app);
		changeSaveCharHyo(app);
	}

	private void changeSaveCharMsg(GameLib app)
	{
		if (japan)
		{
			// The last two messages are skipped by taking the modulus over Length-2 = 3: index 2
			// steps to (2+1)%3 = 0.
			idxSaveCharMsg = (idxSaveCharMsg + 1) % (fukidasiShopMessageTable.Length - 2);
		}
		else
		{
			idxSaveCharMsg = (idxSaveCharMsg + 1) % (e_fukidasiShopMessageTable.Length - 2);
		}
	}

	private void changeSaveCharHyo(GameLib app)
	{
		int[] idxTbl = new int[] { 0, 1, 2, 3, 4 };
		int idxHoldValue = idxSaveCharHyo;
		// Draws again until the expression index differs from the previous one, so each call
		// visibly changes it. With previous 3, a draw of 3 repeats the loop and a draw of 1 ends
		// it.
		while (idxHoldValue == idxSaveCharHyo)
		{
			idxSaveCharHyo = srnd(app) % idxTbl.Length;
		}
	}

	private void freeSaveChar(GameLib app)
	{

	}

	private void drawSaveChar(GameLib app, int x, int y, RectInt win, int fukidashi_ofs_y, int keyMsg)
	{
		int draw_pos_y;
		int put_flg;
		int fontSize;
		Pos2Int pos;
		int pos1_tbl_num = 0;
		int pos2_tbl_num = 1;
		Pos2Int[] pos_tbl = new Pos2Int[]
		{
			new Pos2Int(72, 18),
			new Pos2Int(315, 13),
			new Pos2Int(698, 0),
			new Pos2Int(842, 396)
		};
		// アクションボタン
		if (keyMsg != 0 && (app.joyTrg & (1L << keyMsg)) != 0)
		{
			snd_req_sub(app, 24, 1);
			changeSaveCharMsg(app);
		}
		fontSize = font_size;
		pos = pos_tbl[pos1_tbl_num];
		draw_pos_y = y + pos.y + fukidashi_ofs_y;
		window_draw(app, 16, 8, 928, 92, 32, 0, 100, 100);
		pos = pos_tbl[pos2_tbl_num];
		int RGBA;
		int keyCode;
		RGBA = 65535;
		// idxSaveCharMsg picks the line from whichever language table applies.
		keyCode = idxSaveCharMsg;
		int fontSpace;
		setFont(0, 30);
		fontSpace = font_size + 6;
		put_flg = get_put_flg(1, 0, 0, 0);
		if (japan)
		{
			_code_drawString(app, fukidasiShopMessageTable[keyCode], 0, 65535, 480, draw_pos_y + pos.y, put_flg, 65535, fontSpace, RGBA);
		}
		else
		{
			_code_drawString(app, e_fukidasiShopMessageTable[keyCode], 0, 65535, 480, draw_pos_y + pos.y, put_flg, 65535, fontSpace, RGBA);
		}
		// Restores the caller's font size, which was saved in fontSize before setFont(0, 30).
		setFont(0, fontSize);
	}

	private void drawShopChar(GameLib app, int x, int y, RectInt win, int b_ptn, int keyMsg)
	{
		int keyHyo = 24;
		// Bit 24 of app.joyTrg cycles the expression; the same key number goes to
		// menu_bup_draw_sub only when keyMsg is nonzero.
		if ((app.joyTrg & (1L << keyHyo)) != 0)
		{
			snd_req_sub(app, 24, 1);
			changeSaveCharHyo(app);
		}

		int id = 4;
		int bup_ptn = b_ptn;
		int eye_ptn = idxSaveCharHyo;
		int mouth_ptn = 0;
		if (keyMsg != 0)
		{
			menu_bup_draw_sub(app, x, y, id, bup_ptn, eye_ptn, mouth_ptn, 0, -1, keyHyo, 0, 0, 0);
		}
		else
		{
			menu_bup_draw_sub(app, x, y, id, bup_ptn, eye_ptn, mouth_ptn, 0, -1, 0, 0, 0, 0);
		}
	}

	private void drawPointIn(GameLib app, int type)
	{
		string str;
		Pos2Int pos;
		int ctrDialogPosX;
		int ctrDialogPosY;
		int fontSize;
		int winPosX;
		int winPosY;
		int buttonX;
		int buttonY;
		int buttonStep;

		RectInt rectWindow1;
		rectWindow1 = new RectInt(36, 152, 888, 336);
		RectInt rectWindow2;
		rectWindow2 = new RectInt(232, 176, 676, 272);
		Pos2Int[] pos_tbl = new Pos2Int[]
		{
			new Pos2Int(16, 90),
			new Pos2Int(338, 20)
		};
		int pos1_tbl_num = 0;
		int pos2_tbl_num = 1;
		window_draw(app, rectWindow1.x, rectWindow1.y, rectWindow1.width, rectWindow1.height, 1, 0, 100, 100);
		window_draw(app, rectWindow2.x, rectWindow2.y, rectWindow2.width, rectWindow2.height, 1, 0, 100, 100);
		// The message is placed at rectWindow2 plus (338, 20), which is (570, 196).
		pos = pos_tbl[pos2_tbl_num];
		ctrDialogPosX = rectWindow2.x + pos.x;
		ctrDialogPosY = rectWindow2.y + pos.y;
		int put_flg;
		put_flg = get_put_flg(1, 0, 0, 0);
		fontSize = 30;
		if (japan)
		{
			str = shopPointInMessageTable[type];
		}
		else
		{
			str = e_shopPointInMessageTable[type];
		}
		setFont(0, 30);
		_code_drawString(app, str, 0, 65535, ctrDialogPosX, ctrDialogPosY, put_flg, 65535, fontSize, 0);
		pos = pos_tbl[pos1_tbl_num];
		winPosX = rectWindow1.x + pos.x;
		winPosY = rectWindow1.y + pos.y;
		// The portrait frame is at rectWindow1 plus (16, 90), which is (52, 242), and is 168 by
		// 140 in size.
		window_draw(app, winPosX, winPosY, 168, 140, 32, 0, 100, 100);
		menu_bup_draw_sub(app, winPosX + 4, winPosY + 6, 3, 10, 0, 100, 0, -1, 0, 0, 0, 0);

		buttonX = 184;
		buttonY = 456;
		buttonStep = 312;
		// 「はい」 0
		// 「いいえ」 1
		for (int i = 0; i < 2; i++)
		{
			int col_par = 100;
			if (app.selAsk == i && app.sys_save[31] != 0)
			{
				col_par = icade_col_par_get();
			}

			if (japan)
			{
				str = ask_str[i];
			}
			else
			{
				str = e_ask_str[i];
			}

			menu_button_draw(app, buttonX, buttonY, 280, 60, (app.selAsk != i) ? 0 : 1, col_par, 14 + i, 0, str, 0, 16777215);
			buttonX += buttonStep;
		}
	}

	private void drawKakinShopBack(GameLib app, int mode)
	{
		int[] wide_ptn = new int[] { 544, 543, 545 };
		RectInt rect = new RectInt(0, 0, 960, 640);
		int tmpX = rect.x + 2;
		int tmpY = rect.y + 2;
		int ptn;
		int ctrWide;
		int ctrTurn;
		int ctrBrightness;
		int ctrAnotherAlpha;
		ctrWide = 100;
		ctrBrightness = 100;
		ctrAnotherAlpha = 100;
		// Mode 0 tiles patterns 544, 543 and 545 left to right from x = 2, each one moved right by
		// the width of the one before it.
		if (mode == 0)
		{
			for (int i = 0; i < wide_ptn.Length; i++)
			{
				ptn = wide_ptn[i];
				ctrTurn = get_ptn_width(app, ptn);
				draw_ptn_sub2(app, ptn, tmpX, tmpY, ctrWide, ctrWide, 0, ctrBrightness, ctrAnotherAlpha, 0, 0, 0, 0, 0, 0);
				tmpX += ctrTurn;
			}
		}
		else
		{
			// Any other mode draws a single window frame 3 pixels outside the 960 by 640 screen
			// rectangle on the top and left, and 1 on the right and bottom.
			window_draw(app, rect.x - 3, rect.y - 3, rect.width + 4, rect.height + 4, SYS_KEY_BUTTON_OFF, 11, 100, 100);
		}
	}

	private void initThanksDialog(GameLib app)
	{
		// An empty codeThanksDialog is what isDrawThanksDialog reads as "no dialog".
		codeThanksDialog = string.Empty;
		timerThanksDialog = 0.0f;
	}
	
	private void requestThanksDialog(GameLib app)
	{
		Pos2Int pos_dest_for_background = new Pos2Int(480, 320);
		Pos2Int pos_dest_for_layoutitem = new Pos2Int(0, 0);
		Pos2Int sca_dest_for_layoutitem = new Pos2Int(100, 100);
		int alp_dest_for_background = 0;
		int alp_dest_for_layoutitem = 50;
		int lum_dest = 0;
		codeThanksDialog = "ThanksDialog";
		// The two requests share one ImgCtrl key. The first uses duration 0.0 with scale (0, 0)
		// and alpha 0; the second eases to scale (100, 100) and alpha 50 over 0.5 s.
		reqImgCtrl(codeThanksDialog, pos_dest_for_background, pos_dest_for_layoutitem, alp_dest_for_background, lum_dest, 0.0f, "easeOutExpo");
		reqImgCtrl(codeThanksDialog, pos_dest_for_background, sca_dest_for_layoutitem, alp_dest_for_layoutitem, lum_dest, 0.5f, "easeOutExpo");
		// The dialog stays in phase 0 for 1.25 s before ctrlThanksDialog starts closing it.
		setTimer(ref timerThanksDialog, 1.25f);
		phaThanksDialog = 0;
	}

	private void checkRequestThanksDialog(GameLib app)
	{
		// Fires only when no dialog is showing, so a second purchase seen during the animation
		// waits until the first dialog ends. isCheckKakinPoint is cleared before the request.
		if (!isDrawThanksDialog() && isBuyKakinPoint(app))
		{
			isCheckKakinPoint = false;
			requestThanksDialog(app);
		}
	}

	private bool isDrawThanksDialog()
	{
		return !codeThanksDialog.Equals(string.Empty);
	}

	private void ctrlThanksDialog(GameLib app)
	{
		if (isDrawThanksDialog())
		{
			// Must run every frame while the dialog is up, because both phase changes wait on this
			// timer.
			countdownTimer(ref timerThanksDialog);
			ImgCtrl ictrl = getClassImgCtrl(codeThanksDialog);
			if (ictrl != null)
			{
				drawThanksDialog(app, ictrl);
			}
			// Phase 0 to 1: eases scale and alpha back to 0 over 0.5 s from the current position
			// and color. Phase 1 then waits that 0.5 s before it releases the ImgCtrl and clears
			// the code, about 1.75 s after the request in total.
			if (phaThanksDialog == 0 && isCompletedTimer(ref timerThanksDialog))
			{
				Pos2Int pos_dest = new Pos2Int(0, 0);
				int alp_dest = 0;
				reqImgCtrl(codeThanksDialog, ictrl.pos, pos_dest, alp_dest, ictrl.rgb, 0.5f, "easeOutExpo");
				setTimer(ref timerThanksDialog, 0.5f);
				phaThanksDialog = 1;
			}
			else if (phaThanksDialog == 1 && isCompletedTimer(ref timerThanksDialog))
			{
				offImgCtrl(codeThanksDialog);
				codeThanksDialog = string.Empty;
				timerThanksDialog = 0.0f;
			}
		}
	}
	
	private void drawThanksDialog(GameLib app, ImgCtrl ictrl)
	{
		if (ictrl != null)
		{
			// Starting at minus the screen offset makes the fill cover the whole visible screen
			// whatever the offset is; the fill color comes from the animated ImgCtrl.
			int draw_pos_x = -screen_ofx;
			int draw_pos_y = -screen_ofy;
			int draw_width = screen_width;
			int draw_height = screen_height;
			fillRectRGB(draw_pos_x, draw_pos_y, draw_width, draw_height, ictrl.GetRGBA(), 0, 1);

			// ictrl.sca.x is passed as the layout's x scale percentage, so the opening and closing
			// scale animation drives the layout size.
			drawLayoutItem(app, layoutItemThanksDialog, true, ictrl.sca.x, 100, 100, 16777215, 0, 0, false, false);
		}
	}

	private void menu_kakin_init(GameLib app)
	{
		// Saves the current selSys so that menu_kakin_ret can restore it when the shop closes.
		app.selOptSta = app.selSys;
		app.selGrp = 0;
		app.selSys = 0;
		app.selOdr = 0;
		app.selCurSubPos = 0;
		app.itemIdx = 0;
		app.itemIdxSta = 0;
		app.sftKeyChg = 4;
		app.sftKeyChg2 = 0;
		app.player_max = (sbyte)player_num_get(app);
		kakin_sel_ctrl_init(app, 0);
		app.kakin_shop_flg = 1;
		app.gatya_event_flg = 0;
		// Sets bit 26 (67108864) of cptDrw; menu_kakin_draw sets it again every frame and
		// menu_kakin_ret clears it.
		app.cptDrw |= 67108864;
		app.kakin_img_read = true;
		// The shop's ctrl, draw and return delegates are registered last, after all selection
		// state is reset.
		add_menu(new Delegate(this.menu_kakin_ctrl), new Delegate(this.menu_kakin_draw), new Delegate(this.menu_kakin_ret));
		app.selEqu = 0;
		app.sub_cock_draw_cancel_flg = 1;
	}

	private void menu_kakin_ctrl(GameLib app)
	{
		kakin_chk_ctrl(app);
	}

	private void menu_kakin_draw(GameLib app)
	{
		app.cptDrw |= 67108864;
		// While the shop is open and the top entry is selected, the soft-key layout is set to 3
		// instead of the 4 chosen at init.
		if (app.kakin_shop_flg == 1 && app.selSys == 0)
		{
			app.sftKeyChg = 3;
		}
	}

	private void menu_kakin_ret(GameLib app)
	{
		// kakin_chk_ctrl also runs on return, so the shop logic can set kakin_shop_flg to 99
		// before the exit check below.
		kakin_chk_ctrl(app);
		this.menu_ret_snd_cancel_flg = 1;
		// 99 is the value that closes the shop. The state is restored before kill_menu and
		// exitKakinShop run.
		if (app.kakin_shop_flg == 99)
		{
			app.selOpt = 1;
			app.kakin_shop_flg = 0;
			app.selSys = app.selOptSta;
			sel_ctrl_sub_init(app, 2, app.selMnu, 10, 5, 1);
			app.sub_cock_draw_cancel_flg = 0;
			// The shop layer bit (set by menu_kakin_init and every shop frame) goes with the shop,
			// as in the event-draw exit, so the main menu draws again.
			app.cptDrw &= -67108865;
			kill_menu();
			exitKakinShop(app);
		}
	}

	// コンボ関係
	private void bcombo_data_init(GameLib app)
	{}

	// 追加変更のコンボ名をセット
	private void bcom_name_set(GameLib app, int chr_no, int bcom_idx)
	{}

	// 追加または変更されたコンボ数
	private int bcom_set_max_get(GameLib app, int chr)
	{
		int ret = 0;
		return ret;
	}

	// 追加または変更された顔パーツのコンボ数
	private int bcom_parts_set_max_get(GameLib app, int chr, int combo_no)
	{
		int ret = 0;
		return ret;
	}

	private void bcname_data_get(GameLib app, int chr_no, int bcon_idx)
	{}

	private void bskill_data_chk(GameLib app)
	{}

	private int combo_cost_get(GameLib app, int chr, int combo_sel)
	{
		int cost = 0;
		return cost;
	}

	private void combo_setumei_draw(GameLib app, int chr, int combo_sel, int x, int y)
	{}

	private void magic_list_set(GameLib app, int mag_chr, int zoku, int mode)
	{
		// Resets the list count to zero.
		app.have_item_list_max = 0;
		for (int i = 0; i < 0; i++)
		{
			if (sint_bit_get(app, app.scr_hensu, 763 + mag_chr * 15, 15, i + 1) != 0 && (skill_data_tbl[i][3] < 12 || mode != 0) && (((skill_data_tbl[i][2] & (1 << zoku - 1)) != 0 && i < 0) || (zoku == 3 && i >= 0)) && (i >= 0 || mode == 1 || (zoku == app.scr_hensu[1025 + mag_chr * 4] && app.scr_hensu[1001 + mag_chr] >= skill_data_tbl[i][7]) || (zoku == app.scr_hensu[1026 + mag_chr * 4] && app.scr_hensu[1009 + mag_chr] >= skill_data_tbl[i][7]) || (zoku == app.scr_hensu[1027 + mag_chr * 4] && app.scr_hensu[1017 + mag_chr] >= skill_data_tbl[i][7])))
			{
				app.have_item_list[(int)app.have_item_list_max] = (short)i;
				app.have_item_list_max += 1;
			}
		}
	}

	private void zukan_data_touroku(GameLib app)
	{
		// Each number n uses two flag bits in its range: 2n and 2n+1. For n = 5 these are bits 10
		// and 11.
		app.have_item_list_max = 0;
		int tbl_len;
		if (app.otomon_zukan_flg)
		{
			if (app.otomon_zukan_sort_type != 2)
			{
				tbl_len = otomon_zukan_narabi_tbl[(int)app.otomon_zukan_sort_type].Length;
			}
			else
			{
				tbl_len = 108;
			}
		}
		else
		{
			tbl_len = mon_zukan_narabi_tbl2.Length;
		}
		int seisoku_len;
		int found;
		if (japan)
		{
			seisoku_len = seisoku_point_name.Length;
		}
		else
		{
			seisoku_len = e_seisoku_point_name.Length;
		}
		int over_cnt = 0;
		app.zukan_page_ofs = 0;
		app.zukan_taisuu_max = 0;
		// Sort type 2 lists companions by number: a -2 heading, the registered ones, then (when
		// not all 108 are registered) a -3 heading, then 300+n for numbers set only in the second
		// bit range, then -1 blanks.
		if (app.otomon_zukan_flg && app.otomon_zukan_sort_type == 2)
		{
			app.have_item_list[(int)app.have_item_list_max] = -2;
			app.have_item_list_max += 1;
			for (int i = 0; i < tbl_len; i++)
			{
				// shop_price_list serves here as a per-row marker: it is set to 1 when the entry's
				// flag bit in scr_flg is still 0.
				app.shop_price_list[(int)app.have_item_list_max] = 0;
				if (sint_bit_get(app, app.scr_hensu, 3751, 8, i + 1) != 0)
				{
					app.have_item_list[(int)app.have_item_list_max] = (short)i;
					if (japan)
					{
						app.menu_one_page_data[(int)app.have_item_list_max] = get_pname_chg(app, otomon_name[i]);
					}
					else
					{
						app.menu_one_page_data[(int)app.have_item_list_max] = get_pname_chg(app, e_otomon_name[i]);
					}
					if (byte_bit_get(app, app.scr_flg, 1531, 28, (i << 1) + 1) == 0)
					{
						app.shop_price_list[(int)app.have_item_list_max] = 1;
					}
					app.zukan_taisuu_max += 1;
					app.have_item_list_max += 1;
				}
			}
			if (nakama_kanyuu_kazu_get(app) != 108)
			{
				app.have_item_list[(int)app.have_item_list_max] = -3;
				app.have_item_list_max += 1;
				found = 0;
				for (int i = 0; i < tbl_len; i++)
				{
					app.shop_price_list[(int)app.have_item_list_max] = 0;
					if (sint_bit_get(app, app.scr_hensu, 3751, 8, i + 1) == 0 && sint_bit_get(app, app.scr_hensu, 4297, 8, i + 1) != 0)
					{
						app.have_item_list[(int)app.have_item_list_max] = (short)(300 + i);
						if (japan)
						{
							app.menu_one_page_data[(int)app.have_item_list_max] = get_pname_chg(app, otomon_name[i]);
						}
						else
						{
							app.menu_one_page_data[(int)app.have_item_list_max] = get_pname_chg(app, e_otomon_name[i]);
						}
						if (byte_bit_get(app, app.scr_flg, 1531, 28, i << 1) == 0)
						{
							app.shop_price_list[(int)app.have_item_list_max] = 1;
						}
						app.zukan_taisuu_max += 1;
						app.have_item_list_max += 1;
						found = 1;
					}
				}
				for (int i = 0; i < tbl_len; i++)
				{
					if (sint_bit_get(app, app.scr_hensu, 3751, 8, i + 1) == 0 && sint_bit_get(app, app.scr_hensu, 4297, 8, i + 1) == 0)
					{
						app.have_item_list[(int)app.have_item_list_max] = -1;
						// Blanks are kept only for numbers up to 99. For higher numbers the -1 is
						// written but the count does not advance, so the next entry overwrites it.
						if (i <= 99)
						{
							app.zukan_taisuu_max += 1;
							app.have_item_list_max += 1;
							found = 1;
						}
					}
				}
			}
		}
		else
		{
			for (int i = 0; i < tbl_len; i++)
			{
				app.have_item_list[(int)app.have_item_list_max] = -1;
				app.shop_price_list[(int)app.have_item_list_max] = 0;
				if (app.otomon_zukan_flg)
				{
					found = 0;
					// Negative table values are headings and are copied unchanged. A number is
					// shown plainly if set in the 3751 range, as 300+n if set only in the 4297
					// range, and otherwise stays -1.
					if ((int)otomon_zukan_narabi_tbl[(int)app.otomon_zukan_sort_type][i] >= 0)
					{
						if (sint_bit_get(app, app.scr_hensu, 3751, 8, (int)(otomon_zukan_narabi_tbl[(int)app.otomon_zukan_sort_type][i] + 1)) != 0)
						{
							app.have_item_list[(int)app.have_item_list_max] = otomon_zukan_narabi_tbl[(int)app.otomon_zukan_sort_type][i];
							if (japan)
							{
								app.menu_one_page_data[(int)app.have_item_list_max] = get_pname_chg(app, otomon_name[(int)otomon_zukan_narabi_tbl[(int)app.otomon_zukan_sort_type][i]]);
							}
							else
							{
								app.menu_one_page_data[(int)app.have_item_list_max] = get_pname_chg(app, e_otomon_name[(int)otomon_zukan_narabi_tbl[(int)app.otomon_zukan_sort_type][i]]);
							}
							if (byte_bit_get(app, app.scr_flg, 1531, 28, ((int)otomon_zukan_narabi_tbl[(int)app.otomon_zukan_sort_type][i] << 1) + 1) == 0)
							{
								app.shop_price_list[(int)app.have_item_list_max] = 1;
							}
							found++;

						}
						else if (sint_bit_get(app, app.scr_hensu, 4297, 8, (int)(otomon_zukan_narabi_tbl[(int)app.otomon_zukan_sort_type][i] + 1)) != 0)
						{
							app.have_item_list[(int)app.have_item_list_max] = (short)(300 + otomon_zukan_narabi_tbl[(int)app.otomon_zukan_sort_type][i]);
							if (japan)
							{
								app.menu_one_page_data[(int)app.have_item_list_max] = get_pname_chg(app, otomon_name[(int)otomon_zukan_narabi_tbl[(int)app.otomon_zukan_sort_type][i]]);
							}
							else
							{
								app.menu_one_page_data[(int)app.have_item_list_max] = get_pname_chg(app, e_otomon_name[(int)otomon_zukan_narabi_tbl[(int)app.otomon_zukan_sort_type][i]]);
							}
							if (byte_bit_get(app, app.scr_flg, 1531, 28, ((int)otomon_zukan_narabi_tbl[(int)app.otomon_zukan_sort_type][i] << 1) + 0) == 0)
							{
								app.shop_price_list[(int)app.have_item_list_max] = 1;
							}
							found = 1;
						}
						// Numbers above 99 take a row only if found; over_cnt counts such rows.
						if (found == 1 || (int)otomon_zukan_narabi_tbl[(int)app.otomon_zukan_sort_type][i] <= 99)
						{
							app.zukan_taisuu_max += 1;
							if ((int)otomon_zukan_narabi_tbl[(int)app.otomon_zukan_sort_type][i] > 99)
							{
								over_cnt++;
							}
						}
					}
					else
					{
						app.have_item_list[(int)app.have_item_list_max] = (short)((int)otomon_zukan_narabi_tbl[(int)app.otomon_zukan_sort_type][i]);
					}
					if (found == 1 || (int)otomon_zukan_narabi_tbl[(int)app.otomon_zukan_sort_type][i] <= 99)
					{
						app.have_item_list_max += 1;
					}
				}
				else
				{
					// Heading -37 ends the monster list while item 239 is not held, and
					// zukan_page_ofs becomes 1.
					if ((int)mon_zukan_narabi_tbl2[i] == -37 && get_have_item_num(app, 239, 0) == 0)
					{
						app.zukan_page_ofs = 1;
						break;
					}
					// A monster row keeps its number only if it is a heading or its bit 2n is set;
					// otherwise it stays -1, but it still takes a row and counts toward the total.
					if ((int)mon_zukan_narabi_tbl2[i] < -1 || byte_bit_get(app, app.scr_flg, 1441, 90, (int)mon_zukan_narabi_tbl2[i] << 1) != 0)
					{
						app.have_item_list[(int)app.have_item_list_max] = (short)((int)mon_zukan_narabi_tbl2[i]);
						if ((int)mon_zukan_narabi_tbl2[i] >= 0)
						{
							if (japan)
							{
								app.menu_one_page_data[(int)app.have_item_list_max] = get_pname_chg(app, monster_name_tbl[(int)mon_zukan_narabi_tbl2[i]]);
							}
							else
							{
								app.menu_one_page_data[(int)app.have_item_list_max] = get_pname_chg(app, e_monster_name_tbl[(int)mon_zukan_narabi_tbl2[i]]);
							}
							if (byte_bit_get(app, app.scr_flg, 1441, 90, ((int)mon_zukan_narabi_tbl2[i] << 1) + 1) == 0)
							{
								app.shop_price_list[(int)app.have_item_list_max] = 1;
							}
						}
					}
					app.have_item_list_max += 1;
					if ((int)mon_zukan_narabi_tbl2[i] >= 0)
					{
						app.zukan_taisuu_max += 1;
					}
				}
			}
		}
		// When no companion above 99 was listed in a sorted view, the last row is dropped.
		if (app.otomon_zukan_flg && over_cnt == 0 && app.otomon_zukan_sort_type != 2)
		{
			app.have_item_list_max -= 1;
		}
		// The list is handed to the drag-scroll control with 6 rows per page, starting at
		// itemIdxSta.
		drag_button_init(0, 1, 373, 61, app.have_item_list_max, 6, 1, app.itemIdxSta);
	}

	private void menu_zukan_init(GameLib app)
	{
		int i;
		int otomon_no = -1;
		app.itemIdx = 0;
		app.itemIdxSta = 0;
		app.have_item_list_max = 0;
		app.genCnt = 0;
		app.selAsk = 0;
		app.selGrp = 0;
		app.selUse = 0;
		app.selOdr = 0;
		app.selSubMnu = 0;
		app.zukan_draw_chg_time = 0;
		app.zukan_narabi_mode = (byte)app.scr_hensu[3480];
		// The second of the current time is mapped to 0..9, one step behind the last digit: second
		// 40 gives -1, which wraps to 9, and second 17 gives 6.
		app.genCnt2 = DateTime.Now.Second % 10 - 1;
		if (app.genCnt2 < 0)
		{
			app.genCnt2 += 10;
		}
		app.genFlg2 = 0;
		for (i = 0; i < 4; i++)
		{
			app.now_monster_group_tbl[i] = -1;
		}
		zukan_data_touroku(app);
		app.sub_cock_draw_cancel_flg = 1;
		if (app.otomon_zukan_flg)
		{
			if (app.otomon_labo_flg)
			{
				// The companion to open comes from the lab slot, or otherwise from the party slot
				// that selCurPos and selPos choose. In the all-companions view none is
				// preselected.
				otomon_no = app.scr_hensu[3483 + app.selCurPos];
			}
			else if (!app.otomon_zukan_all_flg)
			{
				otomon_no = app.scr_hensu[4365 + app.selCurPos * 9 + app.scr_hensu[1211 + app.selPos / 3] * 3 + app.selPos % 3];
			}
			app.hard_key_x_kp = app.hard_key_x;
			app.hard_key_y_kp = app.hard_key_y;
			if (!app.otomon_zukan_all_flg)
			{
				if (otomon_no != -1)
				{
					nakama_image_get(app, (int)otomon_no, 1);
					for (i = 0; i < (int)app.have_item_list_max; i++)
					{
						// Only rows stored as the plain number match; rows stored as 300+n or -1
						// never match.
						if ((int)otomon_no == (int)app.have_item_list[i])
						{
							app.itemIdx = i;
							app.itemIdxSta = app.itemIdx;
							// Moves the page start back so that a full page of 6 fits. With 20
							// rows and a match at 17, the start becomes 14.
							if (app.itemIdxSta + 6 > (int)app.have_item_list_max)
							{
								app.itemIdxSta = app.have_item_list_max - 6;
							}
							drag_button_init(0, 1, 408, 72, app.have_item_list_max, 6, 1, app.itemIdxSta);
							app.not_flip_cnt = 2;
							if (byte_bit_get(app, app.scr_flg, 1531, 28, ((int)app.have_item_list[app.itemIdx] << 1) + 1) == 0)
							{
								// Opening a companion sets its bit 2n+1, the same bit
								// zukan_data_touroku tests to mark a row.
								byte_bit_set(app, app.scr_flg, 1531, 28, ((int)app.have_item_list[app.itemIdx] << 1) + 1, 1);
							}
							break;
						}
					}
				}
				// Hard-key mode is 10 when a companion other than the first row is preselected and
				// 12 otherwise; the monster book uses 16.
				if (app.itemIdx != 0)
				{
					hard_key_init(app, 10, 0, 0, 0, 0);
				}
				else
				{
					hard_key_init(app, 12, 0, 0, 0, 0);
				}
			}
			else
			{
				hard_key_init(app, 12, 0, 0, 0, 0);
			}
		}
		else
		{
			hard_key_init(app, 16, 0, 0, 0, 0);
		}
		// The camera position, rotation and field of view come from the single row of
		// zukan_cam_tbl.
		this._cam = new Vector3((float)zukan_cam_tbl[0, 0], (float)zukan_cam_tbl[0, 1], (float)zukan_cam_tbl[0, 2]);
		this._rot = Quaternion.Euler((float)zukan_cam_tbl[0, 3], (float)zukan_cam_tbl[0, 4], (float)zukan_cam_tbl[0, 5]);
		this.field_of_view = (float)zukan_cam_tbl[0, 6];
		add_menu(new Delegate(this.menu_zukan_ctrl), new Delegate(this.menu_zukan_draw), new Delegate(this.menu_zukan_ret));
	}

}

public partial class gameSystem
{
	//ステータス画面 STR, VIT, INT, SPD: scr_hensu の {基本値, 増加分, 道具での増加分} の先頭 (chr_para_get のモード 2, 3, 4, 5 と同じ)
	private int[][] stat_hen_idx = {
		new int[] { 635, 723, 1097 },
		new int[] { 651, 731, 1105 },
		new int[] { 659, 747, 1121 },
		new int[] { 667, 739, 1113 },
	};
	/// <summary>
	/// Built once by make_hard_key_tbl, but not fixed: menu_stat_init rewrites row 1 of table 4 or
	/// 5 on every opening of the status screen, so later readers see the buttons from the last
	/// opening.
	/// </summary>
	private short[][][] hard_key_tbl = make_hard_key_tbl();	//キー操作のボタン配置 [画面][行][列] = ボタン番号 (タッチキー番号-14)
	//ステータス画面の人物紹介: 項目名 (personal_data の列 0〜2)
	private string[] personal_data_idx = { "年齢", "出身", "特技" };
	/// <summary>
	/// English labels in the same order as personal_data_idx, so index idx names column idx of
	/// e_personal_data.
	/// </summary>
	private string[] e_personal_data_idx = { "Age", "Home", "Skill" };
	//[キャラ番号 (chr_name_tbl と同じ 6 人)][0〜2: 項目, 3: 名前の上の肩書き]
	private string[,] personal_data = {
		{ "？？？", "？？？", "？？？", "冒険者" }, { "？？？", "？？？", "？？？", "冒険者" }, { "？？？", "？？？", "？？？", "冒険者" },
		{ "？？？", "？？？", "？？？", "冒険者" }, { "？？？", "？？？", "？？？", "冒険者" }, { "？？？", "？？？", "？？？", "冒険者" },
	};
	/// <summary>
	/// Must stay row-for-row parallel to personal_data; menu_stat_draw picks one table or the other
	/// by gameSystem.japan and indexes both by chrId, including row 3 for the companion overlay.
	/// </summary>
	private string[,] e_personal_data = {
		{ "???", "???", "???", "Adventurer" }, { "???", "???", "???", "Adventurer" }, { "???", "???", "???", "Adventurer" },
		{ "???", "???", "???", "Adventurer" }, { "???", "???", "???", "Adventurer" }, { "???", "???", "???", "Adventurer" },
	};

	/// <summary>
	/// mode 0 applies the pending level, EXP and per-slot gains to the weapon picked by itemIdx.
	/// Any other mode edits its slots from the row under menu_csr: 9999 deletes a slot, any other
	/// item copies slots from that weapon. Every path consumes the material items, rebuilds the
	/// weapon list, then clamps two character values and the list scroll.
	/// </summary>
	private void custom_end(GameLib app, int mode)
	{
		int slot = new int();
		int value = new int();
		int add = new int();
		int kind = new int();
		int wepIdx = new int();
		int srcWepIdx = new int();
		int equipWepIdx = 0;
		int equipCode = 0;
		// Finds the weapon record: item numbers below 180 take the high byte of scr_hensu[1860 +
		// item], numbers from 180 read scr_hensu[1855 + item - 180]; e.g. item 182 reads
		// scr_hensu[1857].
		wepIdx = ((app.have_item_list[app.itemIdx] < 180) ? (((app.scr_hensu[1860 + app.have_item_list[app.itemIdx]] >> 8) & 0xFF)&-1) : (((int)app.scr_hensu[1855 + (app.have_item_list[app.itemIdx] - 180)])&-1));
		if (mode == 0)
		{
			// For items from 180 the equip code and weapon index are saved before the
			// item_soubi_sub call with 9999; they are packed and passed back at 82, so both calls
			// bracket the parameter edits.
			if (app.have_item_list[app.itemIdx] >= 180)
			{
				equipCode = app.scr_hensu[675 + (app.have_item_list[app.itemIdx] - 180)];
				equipWepIdx = app.scr_hensu[1855 + (app.have_item_list[app.itemIdx] - 180)];
				item_soubi_sub(app, 0, 9999, app.have_item_list[app.itemIdx] - 180, -1, 1, 1);
			}
			// Once the total level reaches 999, all three EXP parts are zeroed, so the EXP written
			// on 51 becomes 0.
			if (app.custom_base_lv + app.custom_add_lv >= 999)
			{
				app.custom_base_exp = 0;
				app.custom_add_exp = 0;
				app.custom_sub_exp = 0;
			}
			set_wep_param(app, wepIdx, 1, app.custom_base_lv + app.custom_add_lv);
			// Stored EXP is base + added - subtracted; e.g. 120 + 30 - 50 stores 100.
			set_wep_param(app, wepIdx, 0, app.custom_base_exp + app.custom_add_exp - app.custom_sub_exp);
			// scr_hensu[1239] keeps the highest weapon level reached; trophy_data_chk runs only
			// when it rises.
			if ((int)app.scr_hensu[1239] < app.custom_base_lv + app.custom_add_lv)
			{
				app.scr_hensu[1239] = (short)(app.custom_base_lv + app.custom_add_lv);
				trophy_data_chk(app, 1239);
			}
			// Each of the 4 slots keeps its level in parameter 2+slot and its kind in 10+slot.
			for (slot = 0; slot < 4; slot++)
			{
				value = get_wep_param(app, wepIdx, 2 + slot);
				kind = get_wep_param(app, wepIdx, 10 + slot);
				int maxLv = 100;
				// Kinds 8 and 21 cap at 25, all others at 100.
				if (kind == 8 || kind == 21)
				{
					maxLv = 25;
				}
				// Slots already at or over the cap, or with no pending gain, are left alone.
				if (app.slot_param_lv[slot] > 0 && value < maxLv)
				{
					// Gain is clipped to the cap; e.g. value 20, cap 25, pending 10 gives add 5
					// and stores 25.
					if (value + app.slot_param_lv[slot] > maxLv)
					{
						add = maxLv - value;
					}
					else
					{
						add = app.slot_param_lv[slot];
					}
					set_wep_param(app, wepIdx, 2 + slot, value + add);
				}
			}
			if (app.have_item_list[app.itemIdx] >= 180)
			{
				// Packs the saved weapon index's low byte into bits 16-23 and the equip code's low
				// 16 bits below; e.g. index 3, code 200 gives 196808. It goes to the character in
				// scr_hensu[430 + show_chr].
				equipCode = (((int)equipWepIdx & 0xFF) << 16 | (equipCode & 0xFFFF));
				item_soubi_sub(app, 0, equipCode, app.scr_hensu[430 + (int)app.show_chr], -1, 1, 1);
			}
			value = 0;
			// Every shop row with a nonzero buy count is a material: numbers below 180 are removed
			// with del_have_wep_item_list, and for numbers from 180 value keeps the last one
			// found, which alone is passed to item_soubi_sub on 101.
			for (slot = 0; slot < (int)app.mnuMax; slot++)
			{
				if (app.shop_buy_num_list[slot] != 0)
				{
					if (app.shop_item_list[slot] < 180)
					{
						del_have_wep_item_list(app, app.shop_item_list[slot], 0);
					}
					else
					{
						value = app.shop_item_list[slot];
					}
				}
			}
			if (value >= 180)
			{
				item_soubi_sub(app, 0, 9999, value - 180, -1, 0, 2);
			}
			// Called once with -1 after the per-item removals.
			del_have_wep_item_list(app, -1, 1);
			app.selEqu = 1;
			app.selOpt = 0;
			// Rebuilds the weapon list for the shown character so the edited weapon and removed
			// materials are reflected.
			wep_list_set(app, (int)app.scr_hensu[430 + app.show_chr]);
		}
		else
		{
			// 9999 under the cursor means slot deletion: the slots after slot_param_lv[0] shift
			// down one and the last used position is cleared.
			if (app.shop_item_list[(int)app.menu_csr] == 9999)
			{
				if (app.have_item_list[app.itemIdx] >= 180)
				{
					equipCode = app.scr_hensu[675 + (app.have_item_list[app.itemIdx] - 180)];
					equipWepIdx = app.scr_hensu[1855 + (app.have_item_list[app.itemIdx] - 180)];
					item_soubi_sub(app, 0, 9999, app.have_item_list[app.itemIdx] - 180, -1, 1, 1);
				}
				// E.g. slot_param_lv[0] = 1 copies slot 2 to 1 and slot 3 to 2, leaves slot at 3,
				// and 125-126 clear slot 3. A start of 3 skips the loop and clears only slot 3.
				for (slot = (int)app.slot_param_lv[0]; slot < 3; slot++)
				{
					value = get_wep_param(app, wepIdx, 10 + slot + 1);
					set_wep_param(app, wepIdx, 10 + slot, value);
					value = get_wep_param(app, wepIdx, 2 + slot + 1);
					set_wep_param(app, wepIdx, 2 + slot, value);
				}
				set_wep_param(app, wepIdx, 10 + slot, 0);
				set_wep_param(app, wepIdx, 2 + slot, 0);
				if (app.have_item_list[app.itemIdx] >= 180)
				{
					equipCode = (((int)equipWepIdx & 0xFF) << 16 | (equipCode & 0xFFFF));
					item_soubi_sub(app, 0, equipCode, app.scr_hensu[430 + (int)app.show_chr], -1, 1, 1);
				}
				// Runs only on the deletion path.
				item_chk(app, 246, 0);
			}
			else
			{
				if (app.have_item_list[app.itemIdx] >= 180)
				{
					equipCode = app.scr_hensu[675 + (app.have_item_list[app.itemIdx] - 180)];
					equipWepIdx = app.scr_hensu[1855 + (app.have_item_list[app.itemIdx] - 180)];
					item_soubi_sub(app, 0, 9999, app.have_item_list[app.itemIdx] - 180, -1, 1, 1);
				}
				// Source weapon record from the cursor row, by the same two rules as wepIdx; the
				// high-byte form is computed first and replaced for numbers from 180.
				srcWepIdx = (app.scr_hensu[1860 + app.shop_item_list[(int)app.menu_csr]] >> 8) & 0xFF;
				if (app.shop_item_list[(int)app.menu_csr] >= 180)
				{
					srcWepIdx = app.scr_hensu[1855 + (app.shop_item_list[(int)app.menu_csr] - 180)];
				}
				add = 0;
				// Slots with a negative slot_param_lv are skipped; the others copy source slot
				// slot_param_lv[slot] into consecutive target slots starting at shop_all_price.
				// E.g. shop_all_price 2 and {0, -1, 3, -1} copy source 0 to slot 2 and source 3 to
				// slot 3.
				for (slot = 0; slot < 4; slot++)
				{
					if (app.slot_param_lv[slot] >= 0)
					{
						value = get_wep_param(app, (int)srcWepIdx, 10 + (int)app.slot_param_lv[slot]);
						set_wep_param(app, wepIdx, 10 + (int)app.shop_all_price + add, value);
						value = get_wep_param(app, (int)srcWepIdx, 2 + (int)app.slot_param_lv[slot]);
						set_wep_param(app, wepIdx, 2 + (int)app.shop_all_price + add, value);
						add++;
					}
				}
				if (app.have_item_list[app.itemIdx] >= 180)
				{
					equipCode = (((int)equipWepIdx & 0xFF) << 16 | (equipCode & 0xFFFF));
					item_soubi_sub(app, 0, equipCode, app.scr_hensu[430 + (int)app.show_chr], -1, 1, 1);
				}
				value = 0;
				// The source weapon is consumed like the materials in mode 0: removed from the
				// list below 180, passed to item_soubi_sub from 180.
				if (app.shop_item_list[(int)app.menu_csr] < 180)
				{
					del_have_wep_item_list(app, app.shop_item_list[(int)app.menu_csr], 0);
				}
				else
				{
					value = app.shop_item_list[(int)app.menu_csr];
				}
				if (value >= 180)
				{
					item_soubi_sub(app, 0, 9999, value - 180, -1, 0, 2);
				}
				del_have_wep_item_list(app, -1, 1);
				wep_list_set(app, (int)app.scr_hensu[430 + app.show_chr]);
			}
		}
		// slot now holds the character number of the shown party member for the clamps below.
		slot = (int)app.scr_hensu[430 + (int)app.show_chr];
		// If the value drawn as HP (chr_para_get 8) is below chr_para_get 6, it is written through
		// sint_set2 into scr_hensu 555+slot and 1276+slot.
		if (chr_para_get(app, slot, 8) < chr_para_get(app, slot, 6))
		{
			sint_set2(app, app.scr_hensu, 555 + slot, 1276 + slot, chr_para_get(app, slot, 8));
		}
		// scr_hensu[571+slot] is capped at the sum of entries 579, 715 and 891 for that character.
		if ((int)app.scr_hensu[579 + slot] + (int)app.scr_hensu[715 + slot] + (int)app.scr_hensu[891 + slot] < (int)app.scr_hensu[571 + slot])
		{
			app.scr_hensu[571 + slot] = (short)((int)app.scr_hensu[579 + slot] + (int)app.scr_hensu[715 + slot] + (int)app.scr_hensu[891 + slot]);
		}
		// The list shows 6 rows per page; with 6 items or fewer the page start is 0.
		if (app.have_item_list_max <= 6)
		{
			app.itemIdxSta = 0;
		}
		else if ((int)app.itemIdxSta + 6 > (int)app.have_item_list_max)
		{
			// Page start rounds the count down to a multiple of 6; e.g. 13 items gives 12. With 12
			// items that equals the count, so the start steps back to 6 and the cursor moves up
			// one.
			app.itemIdxSta = (short)((int)app.have_item_list_max / 6 * 6);
			if ((int)app.itemIdxSta == (int)app.have_item_list_max)
			{
				app.itemIdxSta = (short)(app.itemIdxSta - 6);
				app.itemIdx = (short)((int)app.itemIdx - 1);
			}
		}
		// Pulls the cursor onto the last remaining item when removals shortened the list.
		while (app.have_item_list_max > 0 && (int)app.itemIdx >= (int)app.have_item_list_max)
		{
			app.itemIdx = (short)((int)app.itemIdx - 1);
		}
	}

	/// <summary>
	/// Opens on the first party member with the companion overlay closed and registers the status
	/// ctrl/draw/ret handlers. Character 0 uses key table 4, others table 5.
	/// </summary>
	private void menu_stat_init(GameLib app)
	{
		app.sftKeyChg = 3;
		app.sftKeyChg2 = 0;
		app.show_chr_sel = 1;
		app.show_chr = 0;
		int chrId = app.scr_hensu[1211+app.show_chr];
		app.selGrp = 0;
		app.selSys = 0;
		app.selOpt = 0;
		app.genFlg = 0;
		app.sub_cock_draw_cancel_flg = 1;
		menu_stat_img_set(app, chrId);
		int keyTbl = 5;
		if (chrId == 0) {
			keyTbl = 4;
		}
		int playerNum = player_num_get(app);
		int i = 0;
		int keyIdx = 3;
		// Fills row 1 with buttons 3-5 but stops advancing past the party size; e.g. 2 members
		// gives 3, 4, 4 and 1 member gives 3, 3, 3, so absent members map to an existing button.
		for (i = 0; i < 3; i = i + 1) {
			hard_key_tbl[keyTbl][1][i] = (short) keyIdx;
			if (i + 1 < playerNum) {
				keyIdx = keyIdx + 1;
			}
		}
		hard_key_init(app, keyTbl, 0, 0, 0, 0);
		add_menu(new Delegate(this.menu_stat_ctrl), new Delegate(this.menu_stat_draw), new Delegate(this.menu_stat_ret));
	}

	/// <summary>
	/// Input does nothing while scr_hensu[466] is 1. Held-key navigation is handled first and ends
	/// the frame; otherwise a touch release selects a command or switches the character.
	/// </summary>
	private void menu_stat_ctrl(GameLib app)
	{
		int action = 0;
		if (app.scr_hensu[466] == 1) {
			return;
		}
		if ((app.joyCnt & 201L) != 0L) {
			hard_key_ctrl(app);
			// Moving onto buttons 3-5 switches the shown character to 0-2 straight away, without
			// the sound or image reload of action 2.
			if (app.hard_key_now >= 3 && app.hard_key_now <= 5) {
				app.show_chr = (sbyte)(app.hard_key_now - 3);
			}
			return;
		}
		int saved_chr = app.show_chr;
		// Converts the current hard key into its sc_key_tbl bit on joyOldOffTrg, so key presses
		// and touch releases share the checks below.
		if ((app.joyTrg & 1024L) != 0L) {
			app.joyOldOffTrg = app.joyOldOffTrg | sc_key_tbl[app.hard_key_now];
		}
		if ((app.joyOldOffTrg & 14680064L) != 0L) {
			// Command buttons map to selSys 0-2 after subtracting 7: name change, skill list,
			// companion overlay.
			app.selSys = get_sc_key_idx(app.joyOldOffTrg & 14680064L) - 7;
			sel_ctrl_init(app, 0, app.selSys, 1);
			action = 1;
		} else if ((app.joyOldOffTrg & 917504L) != 0L) {
			// Character buttons map to party positions 0-2 after subtracting 3; selecting the
			// current member does nothing.
			int chr = get_sc_key_idx(app.joyOldOffTrg & 917504L) - 3;
			if (chr != app.show_chr) {
				app.show_chr = (sbyte) chr;
				action = 2;
			}
		}
		if (action == 2) {
			if (saved_chr != app.show_chr) {
				snd_req_sub(app, 23, 1);
				int chrId = app.scr_hensu[1211 + app.show_chr];
				menu_stat_img_set(app, chrId);
			}
		} else if (action == 1) {
			snd_req_sub(app, 24, 1);
			switch (app.selSys) {
				case 0:
					// With the overlay open the name input is for character 3 instead of the shown
					// member.
					if (app.genFlg == 0) {
						menu_name_input_init(app, app.scr_hensu[1211 + app.show_chr]);
					} else {
						menu_name_input_init(app, 3);
					}
					return;
				case 1:
					app.selSys = 0;
					menu_stat_skill_init(app);
					return;
				case 2:
					// Opening the overlay swaps to key table 6; menu_stat_ret restores table 4.
					hard_key_init(app, 6, 0, 0, 0, 0);
					app.genFlg = 1;
					return;
				default:
					return;
			}
		}
	}

	/// <summary>
	/// Draws the status screen from scr_hensu each frame; when genFlg is set, a second profile
	/// panel for character 3 is drawn over it.
	/// </summary>
	private void menu_stat_draw(GameLib app)
	{
		string[] statLabels = new string[] { "STR", "VIT", "INT", "SPD" };
		string[] jpButtonLabels = new string[] { "名前変更", "スキル" };
		string[] enButtonLabels = new string[] { "Change Name", "Skill" };
		window_draw(app, 0, 0, 960, 464, 1, 0, 100, 100);
		window_draw(app, 36, 8, 168, 140, 32, 0, 100, 100);
		window_draw(app, 212, 8, 712, 140, 32, 0, 100, 100);
		window_draw(app, 36, 156, 296, 72, 1, 0, 100, 100);
		window_draw(app, 36, 236, 296, 72, 1, 0, 100, 100);
		window_draw(app, 36, 316, 296, 72, 1, 0, 100, 100);
		window_draw(app, 340, 156, 584, 268, 1, 0, 100, 100);
		int chrId = app.scr_hensu[1211 + app.show_chr];
		menu_bup_draw_sub(app, 40, 12, chrId, 10, 0, 100, 0, -1, 0, 0, 0, 0);
		int idx = 0;
		for (idx = 0; idx < 2; idx = idx + 1) {
			int alpha = 100;
			int flags = 0;
			// Only when sys_save[31] is set does the button under hard keys 7 or 8 get the pulsing
			// alpha from icade_col_par_get.
			if (app.sys_save[31] != 0 && app.hard_key_now == 7 + idx) {
				alpha = icade_col_par_get();
				flags = 1;
			}
			if (gameSystem.japan) {
				// Button ids 21 and 22 are passed only while the overlay is closed; with it open 0
				// is passed.
				menu_button_draw(app, 436+idx*204, 392, 0, 0, flags, alpha, app.genFlg != 0 ? 0 : 21+idx, 0, jpButtonLabels[idx], 0, 16777215);
			} else if (idx != 0) {
				menu_button_draw(app, 436+idx*204/2, 392, 0, 0, flags, alpha, app.genFlg != 0 ? 0 : 21+idx, 0, enButtonLabels[idx], 0, 16777215);
			}
		}
		// The companion button appears only for character 0 and when flag 74 or 37 is set. Its
		// touch area is registered only while the overlay is closed.
		if (chrId == 0 && (app.scr_flg[74] != 0 || app.scr_flg[37] != 0)) {
			int alpha = 100;
			int flags = 4;
			if (app.sys_save[31] != 0 && app.hard_key_now == 9 && app.genFlg == 0) {
				flags = flags | 8192*2;
			}
			window_draw(app, 860, 376, 80, 80, flags, 0, alpha, 100);
			if (app.genFlg == 0) {
				sys_key_req(23, 860, 376, 80, 80, 1, 2);
			}
			int pat = chr_pat_get(app, 5, 3, (int)(app.sysTim % 40));
			gchr_draw_chr(app, 0, 872, 400, (short) pat, 100, 100, 0, 0);
		}
		int baseX = 212;
		int baseY = 8;
		__setColor(app, 16777215);
		if (gameSystem.japan) {
			drawString_sub(app, get_pname_chg(app, personal_data[chrId, 3]), baseX+164, baseY+34, 1);
			drawString_sub(app, get_chr_name(app, chrId), baseX+164, baseY+76, 1);
		} else {
			drawString_sub(app, get_pname_chg(app, e_personal_data[chrId, 3]), baseX+164, baseY+34, 1);
			drawString_sub(app, get_chr_name(app, chrId), baseX+164, baseY+76, 1);
		}
		for (idx = 0; idx < 3; idx = idx + 1) {
			if (gameSystem.japan) {
				drawString(personal_data_idx[idx], baseX+368, (baseY+14)+idx*40);
				drawString(get_pname_chg(app, personal_data[chrId, idx]), baseX+368+90, (baseY+14)+idx*40);
			} else {
				drawString(e_personal_data_idx[idx], baseX+368, (baseY+14)+idx*40);
				drawString(get_pname_chg(app, e_personal_data[chrId, idx]), baseX+368+90, (baseY+14)+idx*40);
			}
		}
		baseX = 340;
		baseY = 156;
		if (gameSystem.japan) {
			drawString_sub(app, "LV", baseX+120, baseY+22, 1);
			drawString("Next EXP", baseX+220, baseY+22);
			// Level is stored zero-based and shown +1.
			draw_kazu_img(app, (short) app.scr_hensu[899 + chrId]+1, 1, baseX+184, baseY+28, 0, 1, 0);
		} else {
			drawString_sub(app, "Lv. ", baseX+120, baseY+22, 1);
			drawString("Next EXP", baseX+220, baseY+22);
			draw_kazu_img(app, (short) app.scr_hensu[899 + chrId]+1, 1, baseX+184, baseY+28, 0, 1, 0);
		}
		// Next EXP is shown only below stored level 98; from 98 a minus image replaces the number.
		if (app.scr_hensu[899 + chrId] < 98) {
			int nextExp = sint_get(app, app.scr_hensu, 907 + chrId*2);
			draw_kazu_img(app, nextExp, 1, baseX+448+12, baseY+28, 0, 1, 0);
		} else {
			minus_draw_img(app, baseX+448+12, baseY+28, 7, 0, 14);
		}
		drawString_sub(app, "HP", baseX+120, baseY+22+40, 1);
		draw_kazu_img(app, (short) chr_para_get(app, chrId, 8), 1, baseX+184+32, baseY+28+40, 0, 1, 0);
		drawString_sub(app, "ATK", baseX+120, baseY+22+80, 1);
		draw_kazu_img(app, get_equ_wep_atk(app, chrId, 0), 1, baseX+184+32, baseY+28+80, 0, 1, 0);
		drawString_sub(app, "DEF", baseX+120, baseY+22+120, 1);
		// DEF uses the same base, gain and item entries as the VIT row of stat_hen_idx. Each of
		// two equipment codes from 140 adds amr_def_tbl[code - 140]; e.g. 143 adds entry 3.
		int def = app.scr_hensu[651 + chrId] + app.scr_hensu[731 + chrId] + app.scr_hensu[1105 + chrId];
		if (app.scr_hensu[683 + chrId] >= 140) {
			def = def + amr_def_tbl[app.scr_hensu[683 + chrId] - 140];
		}
		if (app.scr_hensu[691 + chrId] >= 140) {
			def = def + amr_def_tbl[app.scr_hensu[691 + chrId] - 140];
		}
		draw_kazu_img(app, def, 1, baseX+184+32, baseY+28+120, 0, 1, 0);
		for (idx = 0; idx < 4; idx = idx + 1) {
			drawString_sub(app, statLabels[idx], baseX+120+232, baseY+22+40+idx*40, 1);
			int stat = app.scr_hensu[stat_hen_idx[idx][0] + chrId] + app.scr_hensu[stat_hen_idx[idx][1] + chrId] + app.scr_hensu[stat_hen_idx[idx][2] + chrId];
			// Displayed stats are clipped to 999.
			if (stat > 999) {
				stat = 999;
			}
			draw_kazu_img(app, stat, 1, baseX+184+32+232, baseY+28+40+idx*40, 0, 1, 0);
		}
		setFont(0, 24);
		for (idx = 0; idx < 3; idx = idx + 1) {
			baseX = 36;
			baseY = 156+idx*80;
			// Companion assignments hold 9 entries per set chosen by scr_hensu[4455], 3 per
			// character; -1 means the position is empty.
			int otomonIdx = app.scr_hensu[4365 + app.scr_hensu[4455]*9 + chrId*3 + idx];
			if (otomonIdx == -1) {
				if (gameSystem.japan) {
					drawString_sub(app, "仲間未設定", baseX+148, baseY+20, 1);
				} else {
					drawString_sub(app, "Companion not set.", baseX+148, baseY+20, 1);
				}
			} else {
				if (gameSystem.japan) {
					drawString_sub(app, otomon_name[otomonIdx], baseX+176, baseY+34, 1);
					drawString_sub(app, "LV", baseX+90, baseY+8, 1);
					draw_kazu_img(app, (short) app.scr_hensu[3759 + otomonIdx]+1, 1, baseX+132, baseY+15, 0, 1, 0);
				} else {
					drawString_sub(app, e_otomon_name[otomonIdx], baseX+176, baseY+34, 1);
					drawString_sub(app, "Lv.", baseX+90, baseY+8, 1);
					draw_kazu_img(app, (short) app.scr_hensu[3759 + otomonIdx]+1, 1, baseX+132, baseY+15, 0, 1, 0);
				}
				draw_ptn(app, 291+otomon_para_get(app, otomonIdx, 20, -1), baseX+8, baseY+12);
				nakama_star_draw(app, baseX+156, baseY+12, otomon_para_get(app, otomonIdx, 6, -1), 1);
			}
		}
		setFont(0, 30);
		menu_time_gold_draw(app, 0, 470, 0);
		party_stat_draw(app, app.show_chr, (sbyte) app.show_chr, 0, app.genFlg != 0 ? 0 : 17, 0, 1, app.hard_key_now >= 3 && app.hard_key_now <= 5 ? 0 : 1);
		if (app.genFlg != 0) {
			// The overlay always shows character 3, whatever member is selected.
			chrId = 3;
			back_mesh_draw(app);
			window_draw(app, 0, 184, 960, 272, 1, 0, 100, 100);
			window_draw(app, 36, 196, 168, 140, 1, 0, 100, 100);
			window_draw(app, 212, 196, 712, 140, 1, 0, 100, 100);
			menu_bup_draw_sub(app, 40, 200, chrId, 10, 0, 100, 0, -1, 0, 0, 0, 0);
			baseX = 212;
			baseY = 196;
			__setColor(app, 16777215);
			if (gameSystem.japan) {
				drawString_sub(app, get_pname_chg(app, personal_data[chrId, 3]), baseX+164, baseY+34, 1);
				drawString_sub(app, get_chr_name(app, chrId), baseX+164, baseY+76, 1);
			} else {
				drawString_sub(app, get_pname_chg(app, e_personal_data[chrId, 3]), baseX+164, baseY+34, 1);
				drawString_sub(app, get_chr_name(app, chrId), baseX+164, baseY+76, 1);
			}
			for (idx = 0; idx < 3; idx = idx + 1) {
				if (gameSystem.japan) {
					drawString(personal_data_idx[idx], baseX+368, (baseY+14)+idx*40);
					drawString(get_pname_chg(app, personal_data[chrId, idx]), baseX+368+90, (baseY+14)+idx*40);
				} else {
					drawString(e_personal_data_idx[idx], baseX+368, (baseY+14)+idx*40);
					drawString(get_pname_chg(app, e_personal_data[chrId, idx]), baseX+368+90, (baseY+14)+idx*40);
				}
			}
			for (idx = 0; idx < 2; idx = idx + 1) {
				int alpha = 100;
				int flags = 0;
				if (app.sys_save[31] != 0 && app.hard_key_now == 7 + idx) {
					alpha = icade_col_par_get();
					flags = 1;
				}
				if (gameSystem.japan) {
					menu_button_draw(app, 284 + idx * 204, 384, 0, 0, flags, alpha, 21 + idx, 0, jpButtonLabels[idx], 0, 16777215);
				} else if (idx != 0) {
					menu_button_draw(app, 284 + idx * 102, 384, 0, 0, flags, alpha, 21 + idx, 0, enButtonLabels[idx], 0, 16777215);
				}
			}
		}
	}

	/// <summary>
	/// Back first closes the overlay if open. Otherwise it restores the main-menu cursor at entry
	/// 2, frees image slot 4 and removes this menu.
	/// </summary>
	private void menu_stat_ret(GameLib app)
	{
		if (app.genFlg != 0) {
			app.genFlg = 0;
			hard_key_init(app, 4, 0, 0, 0, 0);
			return;
		} else {
			app.sftKeyChg2 = 0;
			app.selOpt = 0;
			app.show_chr_sel = 0;
			app.selMnu = 2;
			sel_ctrl_sub_init(app, 2, app.selMnu, 10, 5, 1);
			image_delete(app, 4);
			app.sub_cock_draw_cancel_flg = 0;
			app.genCnt = 0;
			kill_menu();
			return;
		}
	}

	/// <summary>
	/// Builds the skill list from one of three sources: a companion (in selMnu 20 or the three
	/// companion flags), the overlay character when genFlg is set, or the shown party member.
	/// </summary>
	private void menu_stat_skill_init(GameLib app)
	{
		if (app.selMnu == 20 || app.otomon_zukan_flg || app.otomon_haken_flg || app.otomon_otachidai_flg) {
			// Companion contexts save the list position and the held entry so the previous list
			// can be restored.
			app.itemIdxKeep = app.itemIdx;
			app.itemIdxStaKeep = app.itemIdxSta;
			app.otomon_keep_idx = app.have_item_list[app.itemIdx];
		} else {
			app.have_item_list_max = 0;
		}
		app.itemIdx = 0;
		app.itemIdxSta = 0;
		app.selUse = 0;
		// The previous selGrp survives in selEqu and the shown member in selOpt before both are
		// reset.
		app.selEqu = app.selGrp;
		app.selGrp = 0;
		app.selOpt = app.show_chr;
		menu_flick_init(app);
		page_window_touch_init(app);
		if (app.otomon_zukan_flg) {
			app.selCurSubPos = app.selPos;
		}
		app.selPos = 0;
		int i = 0;
		int selCount = 0;
		int target = 0;
		if (app.selMnu == 20 || app.otomon_zukan_flg || app.otomon_haken_flg || app.otomon_otachidai_flg) {
			target = app.have_item_list[app.itemIdxKeep];
			// Entries from 300 are reduced by 300 to get the companion number.
			if (target >= 300) {
				target = target - 300;
			}
			app.have_item_list_max2 = 0;
			// Companion parameters 7-12 give six skills. A skill counts as unlocked when present
			// and when companion level + 1 reaches otomon_skill_kaihou_lv_tbl; the others get +500
			// (a missing one stores 499).
			for (i = 7; i <= 12; i = i + 1) {
				if (otomon_para_get(app, target, i, 0) != -1 && app.scr_hensu[3759 + target] + 1 >= otomon_skill_kaihou_lv_tbl[i - 7]) {
					short[] list = app.have_item_list2;
					short pos = (short) app.have_item_list_max2;
					app.have_item_list_max2 = (short)(pos + 1);
					list[pos] = (short) otomon_para_get(app, target, i, 0);
				} else {
					short[] list1 = app.have_item_list2;
					short pos1 = (short) app.have_item_list_max2;
					app.have_item_list_max2 = (short)(pos1 + 1);
					list1[pos1] = (short) (otomon_para_get(app, target, i, 0) + 500);
				}
			}
			app.use_zoku_max = 0;
			app.selPos = 1;
		}else if(app.genFlg != 0){
			app.have_item_list_max2 = 0;
			target = eru_skill_kaihou_kazu_get(app);
			// Skills 21-26: the first eru_skill_kaihou_kazu_get are listed plainly, the rest +500;
			// e.g. 2 gives 21, 22, 523, 524, 525, 526.
			for(i=21;i<27;i=i+1){
				if(i - 21 < target){
					short[] list = app.have_item_list;
					short pos = (short) app.have_item_list_max;
					app.have_item_list_max = (short)(pos + 1);
					list[pos] = (short)i;
				}else{
					short[] list1 = app.have_item_list;
					short pos1 = (short) app.have_item_list_max;
					app.have_item_list_max = (short)(pos1 + 1);
					list1[pos1] = (short) (i +  500);
				}
			}
			app.use_zoku_max = 0;
			app.selPos = 1;
		}else{
			// Selection count is use_zoku_max + 1 plus the companion count, with one more once
			// scr_hensu[1] reaches 90.
			selCount = app.use_zoku_max + 1 + nakama_kazu_get(app, (int)app.scr_hensu[1211+app.show_chr]);
			if(app.scr_hensu[1] >= 90){
				selCount = selCount + 1;
			}
			use_skill_list_set(app, app.scr_hensu[1211+app.show_chr], app.scr_hensu[1211+app.show_chr], 18);
			sel_ctrl_init(app, 1, app.selGrp, selCount);
			// The cursor starts on the list only when it has entries.
			if(app.have_item_list_max > 0){
				app.selPos = 1;
			}
		}
		add_menu(new Delegate(this.menu_stat_skill_ctrl), new Delegate(this.menu_stat_skill_draw), new Delegate(this.menu_stat_skill_ret));
	}
}

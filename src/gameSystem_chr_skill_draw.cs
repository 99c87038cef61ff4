public partial class gameSystem{

	private int[] top_msg_col_tbl;
	//{icon pattern, first skill, end skill (not included)}: every skill without its own icon uses the first skill icon (75)
	private int[,]    skill_icon_idx_tbl = { { 75, 0, 124 } };


	private static readonly string[] skill_name_tbl = {
		"[秘伝]獄炎舞", "[秘伝]火炎鳥", "竜の息吹", "[秘伝]大獄炎舞", "[秘伝]真・獄炎舞", "[秘伝]大獄炎", "火炎鳥", "[秘伝]真・大獄炎",
		"[秘伝]真・火炎鳥", "[秘伝]真・龍の息吹", "[秘伝]大龍の息吹", "[秘伝]真・大龍の息吹", "[秘伝]真・獄炎舞", "[秘伝]獄炎舞", "[秘伝]火炎鳥", "[魔法]物理系2",
		"[魔法]物理系", "[秘伝]真・大火炎鳥", "回復魔法", "中回復魔法", "究極の回復魔法", "[魔法]物理系", "[魔法]物理系2", "【真】究極の回復魔法",
		"[秘伝]物理系2", "[秘伝]全体回復", "[秘伝]スリープ", "[秘伝]死語の舞い", "[秘伝]禁断の死語の舞い", "霧の息吹", "[秘伝]真・分身の術", "暖かい香り",
		"[秘伝]全体回復", "魔王の眼差し", "弩・獄炎舞", "[秘伝]根回し", "ぶんどる", "占いババのお告げ", "占いババのお告げ【究極】", "[秘伝]物理系",
		"[秘伝]闇の獄炎舞", "[秘伝]闇の大獄炎舞", "[秘伝]闇の真・獄炎舞", "[秘伝]闇の真・大獄炎舞", "闇の火炎鳥", "[秘伝]闇の真・火炎鳥", "[秘伝]闇の龍の息吹", "[秘伝]真・闇の龍の息吹",
		"[秘伝]闇の大龍の息吹", "[秘伝]真・闇の大龍の息吹", "技50", "技51", "技52", "技53", "技54", "技55",
		"技56", "技57", "技58", "技59", "技60", "技61", "技62", "技63",
		"技64", "技65", "技66", "技67", "技68", "技69", "技70", "技71",
		"技72", "技73", "技74", "技75", "技76", "技77", "技78", "技79",
		"技80", "技81", "技82", "技83", "技84", "技85", "技86", "技87",
		"技88", "技89", "技90", "技91", "技92", "技93", "技94", "技95",
		"技96", "技97", "技98", "技99", "技100", "技101", "技102", "技103",
		"技104", "技105", "技106", "技107", "技108", "技109", "技110", "技111",
		"技112", "技113", "技114", "技115", "技116", "技117", "技118", "技119",
		"技120", "技121", "技122", "技123",
	};
	private static readonly string[] e_skill_name_tbl = {
		"Skill 0", "Skill 1", "Skill 2", "Skill 3", "Skill 4", "Skill 5", "Skill 6", "Skill 7",
		"Skill 8", "Skill 9", "Skill 10", "Skill 11", "Skill 12", "Skill 13", "Skill 14", "Skill 15",
		"Skill 16", "Skill 17", "Skill 18", "Skill 19", "Skill 20", "Skill 21", "Skill 22", "Skill 23",
		"Skill 24", "Skill 25", "Skill 26", "Skill 27", "Skill 28", "Skill 29", "Skill 30", "Skill 31",
		"Skill 32", "Skill 33", "Skill 34", "Skill 35", "Skill 36", "Skill 37", "Skill 38", "Skill 39",
		"Skill 40", "Skill 41", "Skill 42", "Skill 43", "Skill 44", "Skill 45", "Skill 46", "Skill 47",
		"Skill 48", "Skill 49", "Skill 50", "Skill 51", "Skill 52", "Skill 53", "Skill 54", "Skill 55",
		"Skill 56", "Skill 57", "Skill 58", "Skill 59", "Skill 60", "Skill 61", "Skill 62", "Skill 63",
		"Skill 64", "Skill 65", "Skill 66", "Skill 67", "Skill 68", "Skill 69", "Skill 70", "Skill 71",
		"Skill 72", "Skill 73", "Skill 74", "Skill 75", "Skill 76", "Skill 77", "Skill 78", "Skill 79",
		"Skill 80", "Skill 81", "Skill 82", "Skill 83", "Skill 84", "Skill 85", "Skill 86", "Skill 87",
		"Skill 88", "Skill 89", "Skill 90", "Skill 91", "Skill 92", "Skill 93", "Skill 94", "Skill 95",
		"Skill 96", "Skill 97", "Skill 98", "Skill 99", "Skill 100", "Skill 101", "Skill 102", "Skill 103",
		"Skill 104", "Skill 105", "Skill 106", "Skill 107", "Skill 108", "Skill 109", "Skill 110", "Skill 111",
		"Skill 112", "Skill 113", "Skill 114", "Skill 115", "Skill 116", "Skill 117", "Skill 118", "Skill 119",
		"Skill 120", "Skill 121", "Skill 122", "Skill 123",
	};
	// Two description lines per skill (skl_no * 2 and skl_no * 2 + 1): its name and its cost, skill_data_tbl column 0.
	private static readonly string[] skill_setumei_tbl = {
		"[秘伝]獄炎舞", "コスト 2", "[秘伝]火炎鳥", "コスト 2", "竜の息吹", "コスト 2", "[秘伝]大獄炎舞", "コスト 2",
		"[秘伝]真・獄炎舞", "コスト 3", "[秘伝]大獄炎", "コスト 2", "火炎鳥", "コスト 0", "[秘伝]真・大獄炎", "コスト 3",
		"[秘伝]真・火炎鳥", "コスト 3", "[秘伝]真・龍の息吹", "コスト 3", "[秘伝]大龍の息吹", "コスト 2", "[秘伝]真・大龍の息吹", "コスト 3",
		"[秘伝]真・獄炎舞", "コスト 3", "[秘伝]獄炎舞", "コスト 2", "[秘伝]火炎鳥", "コスト 2", "[魔法]物理系2", "コスト 2",
		"[魔法]物理系", "コスト 0", "[秘伝]真・大火炎鳥", "コスト 2", "回復魔法", "コスト 0", "中回復魔法", "コスト 0",
		"究極の回復魔法", "コスト 3", "[魔法]物理系", "コスト 0", "[魔法]物理系2", "コスト 2", "【真】究極の回復魔法", "コスト 3",
		"[秘伝]物理系2", "コスト 0", "[秘伝]全体回復", "コスト 1", "[秘伝]スリープ", "コスト 2", "[秘伝]死語の舞い", "コスト 2",
		"[秘伝]禁断の死語の舞い", "コスト 3", "霧の息吹", "コスト 2", "[秘伝]真・分身の術", "コスト 3", "暖かい香り", "コスト 2",
		"[秘伝]全体回復", "コスト 2", "魔王の眼差し", "コスト 2", "弩・獄炎舞", "コスト 3", "[秘伝]根回し", "コスト 2",
		"ぶんどる", "コスト 0", "占いババのお告げ", "コスト 2", "占いババのお告げ【究極】", "コスト 2", "[秘伝]物理系", "コスト 2",
		"[秘伝]闇の獄炎舞", "コスト 2", "[秘伝]闇の大獄炎舞", "コスト 2", "[秘伝]闇の真・獄炎舞", "コスト 3", "[秘伝]闇の真・大獄炎舞", "コスト 3",
		"闇の火炎鳥", "コスト 2", "[秘伝]闇の真・火炎鳥", "コスト 3", "[秘伝]闇の龍の息吹", "コスト 2", "[秘伝]真・闇の龍の息吹", "コスト 3",
		"[秘伝]闇の大龍の息吹", "コスト 0", "[秘伝]真・闇の大龍の息吹", "コスト 3", "技50", "コスト 0", "技51", "コスト 0",
		"技52", "コスト 0", "技53", "コスト 0", "技54", "コスト 0", "技55", "コスト 0",
		"技56", "コスト 0", "技57", "コスト 0", "技58", "コスト 0", "技59", "コスト 0",
		"技60", "コスト 0", "技61", "コスト 0", "技62", "コスト 0", "技63", "コスト 0",
		"技64", "コスト 0", "技65", "コスト 0", "技66", "コスト 0", "技67", "コスト 0",
		"技68", "コスト 0", "技69", "コスト 0", "技70", "コスト 0", "技71", "コスト 0",
		"技72", "コスト 0", "技73", "コスト 0", "技74", "コスト 0", "技75", "コスト 0",
		"技76", "コスト 0", "技77", "コスト 0", "技78", "コスト 0", "技79", "コスト 0",
		"技80", "コスト 0", "技81", "コスト 0", "技82", "コスト 0", "技83", "コスト 0",
		"技84", "コスト 0", "技85", "コスト 0", "技86", "コスト 0", "技87", "コスト 0",
		"技88", "コスト 0", "技89", "コスト 0", "技90", "コスト 0", "技91", "コスト 0",
		"技92", "コスト 0", "技93", "コスト 0", "技94", "コスト 0", "技95", "コスト 0",
		"技96", "コスト 0", "技97", "コスト 0", "技98", "コスト 0", "技99", "コスト 0",
		"技100", "コスト 0", "技101", "コスト 0", "技102", "コスト 0", "技103", "コスト 0",
		"技104", "コスト 0", "技105", "コスト 0", "技106", "コスト 0", "技107", "コスト 0",
		"技108", "コスト 0", "技109", "コスト 0", "技110", "コスト 0", "技111", "コスト 0",
		"技112", "コスト 0", "技113", "コスト 0", "技114", "コスト 0", "技115", "コスト 0",
		"技116", "コスト 0", "技117", "コスト 0", "技118", "コスト 0", "技119", "コスト 0",
		"技120", "コスト 0", "技121", "コスト 0", "技122", "コスト 0", "技123", "コスト 0",
	};
	private static readonly string[] e_skill_setumei_tbl = {
		"Skill 0", "Cost 2", "Skill 1", "Cost 2", "Skill 2", "Cost 2", "Skill 3", "Cost 2",
		"Skill 4", "Cost 3", "Skill 5", "Cost 2", "Skill 6", "Cost 0", "Skill 7", "Cost 3",
		"Skill 8", "Cost 3", "Skill 9", "Cost 3", "Skill 10", "Cost 2", "Skill 11", "Cost 3",
		"Skill 12", "Cost 3", "Skill 13", "Cost 2", "Skill 14", "Cost 2", "Skill 15", "Cost 2",
		"Skill 16", "Cost 0", "Skill 17", "Cost 2", "Skill 18", "Cost 0", "Skill 19", "Cost 0",
		"Skill 20", "Cost 3", "Skill 21", "Cost 0", "Skill 22", "Cost 2", "Skill 23", "Cost 3",
		"Skill 24", "Cost 0", "Skill 25", "Cost 1", "Skill 26", "Cost 2", "Skill 27", "Cost 2",
		"Skill 28", "Cost 3", "Skill 29", "Cost 2", "Skill 30", "Cost 3", "Skill 31", "Cost 2",
		"Skill 32", "Cost 2", "Skill 33", "Cost 2", "Skill 34", "Cost 3", "Skill 35", "Cost 2",
		"Skill 36", "Cost 0", "Skill 37", "Cost 2", "Skill 38", "Cost 2", "Skill 39", "Cost 2",
		"Skill 40", "Cost 2", "Skill 41", "Cost 2", "Skill 42", "Cost 3", "Skill 43", "Cost 3",
		"Skill 44", "Cost 2", "Skill 45", "Cost 3", "Skill 46", "Cost 2", "Skill 47", "Cost 3",
		"Skill 48", "Cost 0", "Skill 49", "Cost 3", "Skill 50", "Cost 0", "Skill 51", "Cost 0",
		"Skill 52", "Cost 0", "Skill 53", "Cost 0", "Skill 54", "Cost 0", "Skill 55", "Cost 0",
		"Skill 56", "Cost 0", "Skill 57", "Cost 0", "Skill 58", "Cost 0", "Skill 59", "Cost 0",
		"Skill 60", "Cost 0", "Skill 61", "Cost 0", "Skill 62", "Cost 0", "Skill 63", "Cost 0",
		"Skill 64", "Cost 0", "Skill 65", "Cost 0", "Skill 66", "Cost 0", "Skill 67", "Cost 0",
		"Skill 68", "Cost 0", "Skill 69", "Cost 0", "Skill 70", "Cost 0", "Skill 71", "Cost 0",
		"Skill 72", "Cost 0", "Skill 73", "Cost 0", "Skill 74", "Cost 0", "Skill 75", "Cost 0",
		"Skill 76", "Cost 0", "Skill 77", "Cost 0", "Skill 78", "Cost 0", "Skill 79", "Cost 0",
		"Skill 80", "Cost 0", "Skill 81", "Cost 0", "Skill 82", "Cost 0", "Skill 83", "Cost 0",
		"Skill 84", "Cost 0", "Skill 85", "Cost 0", "Skill 86", "Cost 0", "Skill 87", "Cost 0",
		"Skill 88", "Cost 0", "Skill 89", "Cost 0", "Skill 90", "Cost 0", "Skill 91", "Cost 0",
		"Skill 92", "Cost 0", "Skill 93", "Cost 0", "Skill 94", "Cost 0", "Skill 95", "Cost 0",
		"Skill 96", "Cost 0", "Skill 97", "Cost 0", "Skill 98", "Cost 0", "Skill 99", "Cost 0",
		"Skill 100", "Cost 0", "Skill 101", "Cost 0", "Skill 102", "Cost 0", "Skill 103", "Cost 0",
		"Skill 104", "Cost 0", "Skill 105", "Cost 0", "Skill 106", "Cost 0", "Skill 107", "Cost 0",
		"Skill 108", "Cost 0", "Skill 109", "Cost 0", "Skill 110", "Cost 0", "Skill 111", "Cost 0",
		"Skill 112", "Cost 0", "Skill 113", "Cost 0", "Skill 114", "Cost 0", "Skill 115", "Cost 0",
		"Skill 116", "Cost 0", "Skill 117", "Cost 0", "Skill 118", "Cost 0", "Skill 119", "Cost 0",
		"Skill 120", "Cost 0", "Skill 121", "Cost 0", "Skill 122", "Cost 0", "Skill 123", "Cost 0",
	};

	/// <summary>
	/// Walks all KEY_DIR_16 slots of top_msg_tbl once per call, drawing each live message and
	/// counting down its timers. Columns as used here: 0 x (9999 marks a free slot), 1 y, 2 index
	/// into top_msg, 3 index into top_msg_col_tbl, 4 style flags, 5 start delay, 6 frames left, 7
	/// total frames, 8 font size (0 means KEY_DIR_16). While rireki_disp_flg is nonzero, both
	/// countdowns are frozen but the message is still drawn.
	/// </summary>
	void top_msg_draw(GameLib app)
	{
		int i, j, col_chg, rd, gr, bl, cnt;

		// Every call resets these counters to their short values; a message expiring further down
		// raises not_key_zero_cnt_time to 300 for that frame.
		app.not_key_zero_cnt_time = 3;
		app.key_zero_cnt_time = 0;
		app.scr_msg_draw_cnt_old = app.scr_msg_draw_cnt = 0;
		for(i = 0; i < KEY_DIR_16; i++){
			// A slot is skipped only by this sentinel, which the expiry branch writes back when it
			// frees the slot.
			if(app.top_msg_tbl[i][0] != 9999){
				// While the start delay in column 5 is positive, nothing is drawn and the expiry
				// test is not reached.
				if	  (app.top_msg_tbl[i][5] > 0)	{
					if(app.rireki_disp_flg == 0) app.top_msg_tbl[i][5]--;
				}
				else{
					if(app.top_msg_tbl[i][6] > 0){
						// cnt is the style passed to drawString_sub: it starts at 4, flag bit 2
						// clears it to 0 and flag bit 1 then ORs in 1. For example, flags 0 give
						// 4, flags 1 give 5, and flags 3 give 1.
						cnt = 4;
						setHutiColor(app, 0);
						if((app.top_msg_tbl[i][4] & 2) != 0) cnt = 0;
						if((app.top_msg_tbl[i][4] & 1) == 1){
							cnt |= 1;
							setHutiColor(app, 0);
						}

						// gr is reused after the colour is set as the byte placed at shift
						// KEY_DIR_10 in the backing bar's colour: 96 normally, KEY_DIR_17 or 63 in
						// the fade bands.
						gr = 96;
						// The first band covers the first three frames shown (elapsed = column 7 -
						// column 6 is 0..2) or the last three (3 or fewer left) and scales the
						// colour to KEY_DIR_19 percent. The next band covers elapsed 3..5 or 4..6
						// left, at 66 percent. Example: total 60 with 5 left gives elapsed 55,
						// 55/3 = 18, so it lands in the 66 percent band.
						if((app.top_msg_tbl[i][7] - app.top_msg_tbl[i][6]) / 3 == 0 || app.top_msg_tbl[i][6] <= 3){
							// top_msg_col_tbl packs red in the byte at shift KEY_DIR_2, green in
							// bits 8..15 and blue in the low byte; each channel is scaled
							// separately and repacked the same way.
							rd = (top_msg_col_tbl[(int)app.top_msg_tbl[i][3]] >> KEY_DIR_2 & 0xff) * KEY_DIR_19 / 100;
							gr = (top_msg_col_tbl[(int)app.top_msg_tbl[i][3]] >> 8 & 0xff) * KEY_DIR_19 / 100;
							bl = (top_msg_col_tbl[(int)app.top_msg_tbl[i][3]] & 0xff) * KEY_DIR_19 / 100;
							__setColor(app, rd << KEY_DIR_2 | gr << 8 | bl);
							gr = KEY_DIR_17;
						}
						else if((app.top_msg_tbl[i][7] - app.top_msg_tbl[i][6]) / 3 == 1 || app.top_msg_tbl[i][6] <= 6){
							rd = (top_msg_col_tbl[(int)app.top_msg_tbl[i][3]] >> KEY_DIR_2 & 0xff) * 66 / 100;
							gr = (top_msg_col_tbl[(int)app.top_msg_tbl[i][3]] >> 8 & 0xff) * 66 / 100;
							bl = (top_msg_col_tbl[(int)app.top_msg_tbl[i][3]] & 0xff) * 66 / 100;
							__setColor(app, rd << KEY_DIR_2 | gr << 8 | bl);
							gr = 63;
						}
						else{
							// Outside the two fade bands, the table colour is used unscaled.
							__setColor(app, top_msg_col_tbl[(int)app.top_msg_tbl[i][3]]);
						}
						// With scr_flg[179] set, a full-width bar is filled behind the message
						// before the text is drawn.
						if(app.scr_flg[179] == 1)
						{
							// When the screen is offset, the bar starts at -screen_ofx and spans
							// screen_width, so it still covers the whole visible width; otherwise
							// it spans 0..960.
							col_chg = 0;
							rd = 960;
							if(screen_ofx != 0){
								col_chg = screen_ofx;
								rd = screen_width;
							}
							// The bar is KEY_DIR_30 tall, plus the extra font height beyond
							// KEY_DIR_16 when column 8 sets a custom size.
							fillRectRGB(-col_chg, app.top_msg_tbl[i][1] - 4, rd, KEY_DIR_30 + ((app.top_msg_tbl[i][8] == 0)? 0 : (app.top_msg_tbl[i][8] - KEY_DIR_16)),
										0 | (gr & 0xff) << KEY_DIR_10 | 0, 0, 1);
						}
						// The font is restored to KEY_DIR_16 right after the text, so later
						// drawing is unaffected by a custom size.
						if(app.top_msg_tbl[i][8] == 0) setFont(0, KEY_DIR_16);
						else setFont(0, app.top_msg_tbl[i][8]);
						// The text goes through get_pname_chg before drawing, with the style bits
						// computed above.
						drawString_sub(app, get_pname_chg(app, app.top_msg[(int)app.top_msg_tbl[i][2]]), (int)app.top_msg_tbl[i][0], (int)app.top_msg_tbl[i][1], cnt);
						setFont(0, KEY_DIR_16);

						if(app.rireki_disp_flg == 0) app.top_msg_tbl[i][6]--;
					}

					// This test also runs when column 6 was already 0 on entry, so a slot created
					// with no frames is freed in the same call without being drawn.
					if(app.top_msg_tbl[i][6] == 0)
					{
					   	app.keep_scr_name = string.Empty; app.keep_scr_name_idx = -1;
					   	app.save_now_scr_msg[0] = string.Empty;
					   	app.save_now_scr_msg[1] = get_pname_chg(app, app.top_msg[i]);
					   	for(j = 2; j < 4; j++){
					   		app.save_now_scr_msg[j] = string.Empty;
					   	}

						// 履歴保存
						msg_rireki_set(app);

						app.not_key_zero_cnt_time = 300;
						app.key_zero_cnt_time = 0;
						// Freeing the slot and decrementing top_msg_tbl_cnt keep that counter
						// equal to the number of slots whose column 0 is not 9999.
						app.top_msg_tbl[i][0] = 9999;
						app.top_msg[i] = string.Empty;
						app.top_msg_tbl_cnt--;
					}
				}
			}
		}
	}

	/// <summary>
	/// Linear search of the six entries scr_hensu[430..435] for chr, returning the first matching
	/// position. A miss also returns 0, which cannot be told apart from a match at position 0;
	/// btl_narabi_idx_get2 returns -1 instead.
	/// </summary>
	int  btl_narabi_idx_get(GameLib app, int chr)
	{
		int idx, ret_idx;

		ret_idx = 0;
		for(idx = 0; idx < 6; idx++){
			if(app.scr_hensu[430 + idx] == chr){
				{
					ret_idx = idx;
					break;
				}
			}
		}
		return ret_idx;
	}

	/// <summary>
	/// Same search as btl_narabi_idx_get, but it returns -1 when chr is not among the six entries.
	/// </summary>
	int  btl_narabi_idx_get2(GameLib app, int chr)
	{
		int idx, ret_idx;

		ret_idx = -1;
		for(idx = 0; idx < 6; idx++){
			if(app.scr_hensu[430 + idx] == chr){
				{
					ret_idx = idx;
					break;
				}
			}
		}
		return ret_idx;
	}

	/// <summary>
	/// Searches the six order entries scr_hensu[1211..1216] for chr and returns the first matching
	/// position, or 0 on a miss (ambiguous with position 0).
	/// </summary>
	int  btl_tairetu_idx_get(GameLib app, int chr)
	{
		int idx, ret_idx;

		ret_idx = 0;
		for(idx = 0; idx < 6; idx++){
			if(app.scr_hensu[1211 + idx] == chr){
				ret_idx = idx;
				break;
			}
		}

		return ret_idx;
	}

	/// <summary>
	/// Same search over scr_hensu[1211..1216], returning -1 when chr is absent.
	/// </summary>
	int  btl_tairetu_idx_get2(GameLib app, int chr)
	{
		int idx, ret_idx;

		ret_idx = -1;
		for(idx = 0; idx < 6; idx++){
			if(app.scr_hensu[1211 + idx] == chr){
				ret_idx = idx;
				break;
			}
		}

		return ret_idx;
	}

	/// <summary>
	/// idx is a position in the order table; the character number stored there is the offset for
	/// both writes. For example, position 2 holding character 4 writes scr_hensu[1149] and
	/// scr_hensu[1157]. The position must hold a character, because its value is used directly as
	/// the offset. Both values are narrowed to short.
	/// </summary>
	void semi_auto_dat_set(GameLib app, int idx, int koudou, int dat)
	{
		app.scr_hensu[1145 + app.scr_hensu[1211 + idx]] = (short)koudou;
		app.scr_hensu[1153 + app.scr_hensu[1211 + idx]] = (short)dat;
	}

	/// <summary>
	/// Stores the list entry (945 + character) and the group (937 + character) that skl_pos_dat_get
	/// later reads back to rebuild the menu at the same place.
	/// </summary>
	void skl_pos_dat_set(GameLib app, int idx, int itemidx, int c_idx)
	{
		app.scr_hensu[945 + app.scr_hensu[1211 + idx]] = (short)itemidx;
		app.scr_hensu[937 + app.scr_hensu[1211 + idx]] = (short)c_idx;
	}

	/// <summary>
	/// Rebuilds the skill list and cursor from the values skl_pos_dat_set stored. The saved item
	/// picks the button group and list. If the item is no longer in the list, it falls back to the
	/// first group. It then sets up the selection control for all buttons and moves the cursor and
	/// page start onto the saved item when it can be found.
	/// </summary>
	void skl_pos_dat_get(GameLib app, int idx, int mode)
	{
		int koudou, zoku, s;

		// From here idx is the character number rather than the position, so every 945/937 lookup
		// below is keyed by character.
		idx = app.scr_hensu[1211 + idx];
		app.selGrp = 0;
		koudou = app.scr_hensu[945 + idx];
		zoku = app.scr_hensu[937 + idx];
		// Items below KEY_DIR_4 belong to the character's own list (mode 5), and selGrp becomes
		// use_zoku_max, the system button in chr_skill_draw's layout.
		if(koudou < KEY_DIR_4){
			use_skill_list_set(app, 0, idx, 5);
			app.selGrp = app.use_zoku_max;
			app.item_show_mode = 3;
		}
		else if(koudou < KEY_DIR_7){
			// Items in KEY_DIR_4..KEY_DIR_7-1 get a one-entry list, KEY_DIR_4 + character, and the
			// button just past the partner buttons.
			app.have_item_list_max = 0;
			app.have_item_list[app.have_item_list_max++] = (short)(KEY_DIR_4 + idx);
			app.selGrp = app.use_zoku_max + nakama_kazu_get(app, idx) + 1;
			app.item_show_mode = 3;
		}
		else{
			// Any other item uses the saved group: zoku is 1-based, so the list is built for zoku
			// - 1 in mode 14 and selGrp is use_zoku_max + zoku.
			use_skill_list_set(app, zoku - 1, idx, 14);  
			app.selGrp = app.use_zoku_max + zoku;
		}

		// If the remembered item is missing from the rebuilt list, it falls back to item 0 and
		// group 0. With no groups, that means the own list and selSys 1; otherwise the list for
		// the first entry of use_zoku_tbl, passed as a one-bit mask.
		if(have_item_list_idx_get(app, app.scr_hensu[945 + idx]) == -1){
			koudou = 0;
			app.selGrp = 0;
			if(app.use_zoku_max == 0){
				app.selSys = 1;
				use_skill_list_set(app, 0, idx, 5);
				app.item_show_mode = 3;
			}
			else{
				use_skill_list_set(app, 1 << app.use_zoku_tbl[0], idx, 1);
				app.item_show_mode = 2;
			}
		}

		// zoku is reused as the number of extra buttons: 1 plus the partner count of the character
		// at the front of btl_act_que_tbl, plus one more for the remote device. sel_ctrl_init gets
		// use_zoku_max + zoku as the total.
		zoku = 1 + nakama_kazu_get(app, app.scr_hensu[1211 + app.btl_act_que_tbl[0]]);
		if(app.scr_hensu[1] >= 90){ // [遠隔操作機構]持ち仲間をくわえる
			zoku++;
		}
		sel_ctrl_init(app, 1, app.selGrp, app.use_zoku_max + zoku);

		// itemIdx must be set before bitem_idx_start_get, which derives the page start from it.
		// When the item is not found, the cursor is left unchanged.
		s = have_item_list_idx_get(app, koudou);
		if(s != -1){
			app.itemIdx    = s;
			app.itemIdxSta = bitem_idx_start_get(app, app.selBtl);
		}
	}

	void ace_soubi_hensu_chk(GameLib app)
	{
	}

	/// <summary>
	/// Rounds itemIdx down to a multiple of 8 to get the first entry of its page. For example, 13
	/// gives 8 and 7 gives 0.
	/// </summary>
	int  bitem_idx_start_get(GameLib app, int mode)
	{
		int ret = 0;
		int pages = 8;

		if(app.itemIdx >= pages){
			ret = (app.itemIdx / pages) * pages;
		}
		return ret;
	}

	/// <summary>
	/// The heal amount is the skill's power from skill_data_tbl column 8, adjusted, times
	/// use_chr_mnd / 100, with integer truncation. In battle, for a party position below
	/// btl_ply_max, power goes through bskill_pw_get and then rises by the equipment effect 231 and
	/// formation percentages. For n_idx &gt; 0, partner n_idx - 1's parameter KEY_DIR_5 replaces
	/// mnd when bcombo_ply_flg2 is set, or adds a tenth of it otherwise. A battle position at or
	/// beyond btl_ply_max uses the unadjusted power.
	/// </summary>
	int  heel_hp_damage_get(GameLib app, int use_chr_mnd, int skl_no, int idx, int n_idx = 0 /* 0:初回 1:2回目 */)
	{
		int dmg, sub_value, kouka;
		int skl_pw, n_chr;


		skl_pw = skill_data_tbl[skl_no][8];

		sub_value = 0;
		if(app.battle_flg == true && idx < app.btl_ply_max){
			n_chr = app.scr_hensu[1211 + idx];
			skl_pw = bskill_pw_get(app, n_chr, skl_no, skl_pw, 0);

			if(n_idx != 0){
				if(app.bcombo_ply_flg2 == true){ // バーストストライク覚知済み
					use_chr_mnd = otomon_para_get(app, nakama_no_get(app, n_chr, n_idx - 1, 0), KEY_DIR_5, 0);
				}
				else{
					use_chr_mnd += otomon_para_get(app, nakama_no_get(app, n_chr, n_idx - 1, 0), KEY_DIR_5, 0) / 10;
				}
			}

			kouka = soubi_kouka_chk(app, idx, 231); // 基本回復力
			// Each bonus is a percentage of the power at that step and compounds with the next
			// one. For example, power 50 with 20 becomes 60, and then 10 more gives 66.
			if(kouka != 0) skl_pw += skl_pw * kouka / 100;
			
			kouka = jinkei_kouka_chk(app, idx, 1, 0); // 回復量＋
			if(kouka != 0) skl_pw += skl_pw * kouka / 100;
		}
		else if(app.battle_flg == false){ // E_SET
			// Outside battle, idx is first mapped through btl_tidx_get2, so the order table must
			// already hold the party.
			n_chr = app.scr_hensu[1211 + btl_tidx_get2(app, idx)]; // E_SETを行う前に必ずtairetu構築されている前提
			skl_pw = bskill_pw_get(app, n_chr, skl_no, skl_pw, 0);
		}
		
		// Example: power 66 and mnd 120 give 7920 / 100 = 79.
		dmg = (skl_pw * use_chr_mnd) / 100;
		// Because sub_value stays 0, this only lifts a negative result to 0, and only for skills
		// whose KEY_DIR_SC_UP column is not -1.
		if(skill_data_tbl[skl_no][KEY_DIR_SC_UP] != -1 && dmg < sub_value) dmg = sub_value; // 固定値
		
		return dmg;
	}

	/// <summary>
	/// Runs the marker expansion twice. Each pass of skl_setumei_chk_sub expands only the first
	/// '&amp;' marker it meets, so the second pass, working on the first pass's output, catches a
	/// second marker. If either pass throws, the input is logged and a single pass runs on the
	/// original string outside the try.
	/// </summary>
	string skl_setumei_chk(GameLib app, int chr, string str, int skl_no)
	{
		string skl_setumei;

		try
		{
			skl_setumei = skl_setumei_chk_sub(app, chr, str, skl_no);
			return (skl_setumei_chk_sub(app, chr, skl_setumei, skl_no));
		}
		catch(System.Exception e)
		{
			UnityEngine.Debug.LogError("#### skl_setumei_chk=" + str);
		}

		return (skl_setumei_chk_sub(app, chr, str, skl_no));
	}

	/// <summary>
	/// Replaces an '&amp;' followed by a digit, plus the digits up to the next '&amp;' or the end
	/// of the string, with a number. With chr -1 the number is used as written; otherwise it is
	/// scaled by bskill_pw_get for that character and skill. The closing '&amp;' is dropped, the
	/// rest of the text is kept, and the result goes through get_pname_chg.
	/// </summary>
	string skl_setumei_chk_sub(GameLib app, int chr, string str, int skl_no)
	{
		int	i,		/* 次 */
			mark_idx,	/* 変数指定マーク「&」初期化 */
			len;		/* 文字列長 */
		string org_strng;	/* 元の文字列 */
		string after_str;
		int	p1;

		// 変数文字列 ⇒ 数値
		org_strng = string.Empty;
		// mark_idx is the start of the text not yet copied to org_strng; inside a marker it is
		// briefly reused as the marker's length.
		mark_idx = 0;
		len = str.Length;
		// A marker is recognised only while org_strng is still empty, which limits each pass to
		// its first marker. The leading text, if any, is copied first.
		for (i = 0; i < len; i++) {
			/* 渡された文字が'&'で居れば */
			if (str[i] == '&' && org_strng == string.Empty && i + 1 < len && (str[i + 1] >= '0' && str[i + 1] <= '9'))
			{
				/* 取得した文字列レングス数をゼロでないならば結合 */
				if (mark_idx != 0) org_strng += str.Substring(mark_idx, i - mark_idx);
				else if(i != 0) org_strng = str.Substring(0, i);
				// Counting on from 1 stops at the next '&' or at the end, so the digits are the
				// mark_idx - 1 characters after the '&'.
				mark_idx = 1;
				/* 文字列の長さが取得位置を超えず次の'&'またはEOFであれば */
				for (; i + mark_idx < len && str[i + mark_idx] != '&';) mark_idx++;
				/* 変数の数値化 */
				if(chr == -1) p1 = int.Parse(str.Substring(i + 1, mark_idx - 1)); // 特殊
				else          p1 = bskill_pw_get(app, chr, skl_no, int.Parse(str.Substring(i + 1, mark_idx - 1)), 0);

				// The value is formatted by get_str_large_num and appended in place of the marker.
				org_strng += get_str_large_num(app, p1, 1); // ロングビットへ変換
				// Skips past the marker and its closing '&'. Example: in "Dmg &150& up" with chr
				// -1, the '&' is at 4, the length count stops at 4, "150" is read, and i and
				// mark_idx become 9. The final copy then appends " up", giving "Dmg 150 up".
				i += (mark_idx + 1);
				mark_idx = i;
			}
		}
		/* 固定文字列の長さが取得位置を超えていなければ結合 */
		if (mark_idx < len) org_strng += str.Substring(mark_idx, i - mark_idx);

		// A string without markers is copied whole (mark_idx 0); an empty string yields
		// get_pname_chg of an empty string.
		after_str = get_pname_chg(app, org_strng);
		return (after_str);
	}

	/// <summary>
	/// Draws the skill menu for one character. m_mode picks the variant: 0, 1 and KEY_DIR_3 are the
	/// Z, B and Wiki selections, KEY_DIR_2 the partner list, which is backed by have_item_list2, 4
	/// the skill swap, and 14 a mode without a button row. The method first sets layout parameters,
	/// then draws the windows and the row of group buttons, the page indicator, the two description
	/// lines for the entry under the cursor, the list itself, and finally the scroll arrow. Button
	/// touch areas are registered through sys_key_req.
	/// </summary>
	void chr_skill_draw(GameLib app, int m_mode)
	{
		int i, col, sx, sy, chr, item_idx, char_pos, col_max, soubi_chk_mode, skl_no;
		int rgn_x = 0, rgn_y = 0;
		int jp_max = 6;
		int col_fuhei4 = 1, p_view_mode = 0, m_add_x = 0;
		int hutiCol;

		// chr is the character at position show_chr; where it indexes the five-entry sysIcon
		// table, it must lie in 0..4.
		chr = app.scr_hensu[1211 + app.show_chr];

		item_idx    = app.itemIdxSta; // 開始項目コマ

		// col_fuhei4, p_view_mode and m_add_x are only passed on to item_list_draw2, and
		// p_view_mode 0 later sets col_max to 2. In modes 0, KEY_DIR_2 and 4, mnuFlg bit 8192
		// clears p_view_mode.
		if(m_mode == 0 || m_mode == 1 || m_mode == KEY_DIR_3)
		{  // Ｚボタン選択、Ｂボタン選択、Ｗｉｋｉ選択時のみＺ選択
			p_view_mode = 1;
			if	  (m_mode == 0){ // Ｚ選択時
				col_fuhei4 = 2;
				if((app.mnuFlg & 8192) != 0) p_view_mode = 0;
			}
			else if(m_mode == 1){ // Ｂ選択時
				m_add_x = 1;
				if(app.selGrp < app.use_zoku_max) col_fuhei4 = 2;
			}
			else if(m_mode == KEY_DIR_3){ // Ｗｉｋｉ選択時
				col_fuhei4 = KEY_DIR_6;
			}
		}
		else if(m_mode == KEY_DIR_2){ // 調合アイテムリスト表示
			jp_max = 6;
			col_fuhei4 = 3;
			p_view_mode = 1;
			if((app.mnuFlg & 8192) != 0) p_view_mode = 0;
		}
		else if(m_mode == 4){ // スキル付け替え
			jp_max = 6;
			col_fuhei4 = 3;
			p_view_mode = 1;
			if((app.mnuFlg & 8192) != 0) p_view_mode = 0;
		}

		if(app.scr_hensu[1] >= 90){ // [遠隔操作機構]持ち仲間をくわえる
			// Selecting the remote device's button, or group 1 during a burst in battle, moves the
			// list by (216, 110) and shows one entry per page. Since jp_max also divides the page
			// counts below, this changes the page indicator too.
			if(app.selGrp == app.use_zoku_max + 1 + nakama_kazu_get(app, chr) || (app.battle_flg == true && app.bcombo_ply_flg2 == true  && app.selGrp == 1)){ // 遠隔操作機構選択時ウインドサイズ変更
				rgn_x = 216;
				rgn_y = 110;
				jp_max = 1;
			}
		}

		// The full-screen backdrop is drawn only outside battle.
		if(app.battle_flg == false){
			window_draw(app, 0, 0, 960, 640, 1, 0, 100, 100);
		}

		// 一番大きいウインドウ表示
		window_draw(app, KEY_DIR_2, 8, 928, 92, KEY_DIR_18, 0, 100, 100);
		window_draw(app, KEY_DIR_30, 104, 868, 368, 1, 0, 100, 100);
		// The drag area covers the whole screen, shifted by the screen offsets.
		drag_area_set(0, -screen_ofx, -screen_ofy, screen_width, screen_height, 0, 0, 0, 0, 0, 0, 0, 0);

		// 伝心ボタン表示
		// 仲魔を使えるかどうかの判定は危ういかも。
		if(m_mode == 1){
			// In mode 1 the button row has groups, one system button and the partners, plus the
			// device button when scr_hensu[1] >= 90. During a burst it collapses to one button, or
			// two when the inputting slot equals the partner count and the device is held. When
			// that slot differs, the single button widens to 332 and shows that partner's icon and
			// name.
			int chr_box_wx;
			int max;
			chr_box_wx = 156;
			max = 1 + app.use_zoku_max + nakama_kazu_get(app, chr);

			// バーストストライク発動中は意思の疎通が得られるのは、劔巻、遠隔操作機構、他の怪魔のうち一種類のみ
			if(app.bcombo_ply_flg2 == true) {
				max = 1;
				if(nakama_kazu_get(app, chr) != app.koudou_nyuuryoku_idx) { // 意思疎通コマンド入力キャラが自分以外
					chr_box_wx = 332;
				} else {
					if(app.scr_hensu[1] >= 90){ // 仲魔を持っていた場合
						max++;
					}
				}
			}
			else if(app.scr_hensu[1] >= 90){ // 仲魔を持っていた場合
				max++;
			}

			for(i = 0; i < max; i++){ // max = FBシステム分 + 1キャラ分 + 仲魔人数
				col = 100;
				hutiCol = USER_KEY_BUTTON_MAX;
				// Centres the row on x = 480 with a 16-pixel gap. For example, three 156-wide
				// buttons start at 230, 402 and 574.
				sx = 480 - chr_box_wx / 2 - ((max - 1) * (chr_box_wx + 16)) / 2 + i * (chr_box_wx + 16);
				sy = 468;
				if(i == app.selGrp){
					// The selected button gets frame bit 16384 when sys_save[31] is nonzero and
					// selSys is 0, and bit 33554432 otherwise.
					if(app.sys_save[31] != 0 && app.selSys == 0) hutiCol |= 16384;
					else hutiCol |= 33554432;
				}
				window_draw(app, sx, sy, chr_box_wx, 56, hutiCol, 0, col, 100);
				if(chr_box_wx == 332){
					var nakama_idx = nakama_no_get(app, chr, app.koudou_nyuuryoku_idx, 0);
					int name_len;
					// name_len centres the icon and name together: the name width plus 53 for the
					// icon and gap is halved against half the button width.
					if(japan) name_len = chr_box_wx / 2 - (str_getWidth(otomon_name[nakama_idx]) + 53) / 2;
					else      name_len = chr_box_wx / 2 - (str_getWidth(e_otomon_name[nakama_idx]) + 53) / 2;
					draw_ptn_sub2(app, 370 + nakama_idx, sx + name_len, sy + 4, 100, 100, 0, 100, col, 0, 0, 0, 0, 0, 0);
					__setColor(app, 0xffffff);
					if(japan) _drawString(otomon_name[nakama_idx], sx + name_len + 53, sy + 13);
					else      _drawString(e_otomon_name[nakama_idx], sx + name_len + 53, sy + 13);
				}
				else if(app.use_zoku_max == i){ // 最後の１つはBSシステム
					// sysIcon has an entry for each character 0..4; 3 and 4 have no icon of their own and
					// use the first (27).
					var sysIcon = new int[]{27, 29, 28, 27, 27}; draw_ptn_sub2(app, sysIcon[chr], sx + 54, sy + 4, 100, 100, 0, 100, col, 0, 0, 0, 0, 0, 0);
				}
				else{
					if(app.scr_hensu[1] >= 90 && (i == app.use_zoku_max + 1 + nakama_kazu_get(app, chr) || app.bcombo_ply_flg2 == true)){ // 遠隔操作機構ボタン作成時
						draw_ptn_sub2(app, 320 + chr, sx + 54, sy + 4, 100, 100, 0, 100, col, 0, 0, 0, 0, 0, 0);
					}
					else{
						draw_ptn_sub2(app, 370 + nakama_no_get(app, chr, i - (app.use_zoku_max + 1), 0), sx + 54, sy + 4, 100, 100, 0, 100, col, 0, 0, 0, 0, 0, 0);
					}
				}

				// Each button registers touch id 14 + i, so ids follow the on-screen order.
				sys_key_req(14 + i, sx, sy, chr_box_wx, 56, 1, 2);
			}

			if(app.have_item_list_max != 0) soubi_chk_mode = app.have_item_list[app.itemIdx];

			draw_ptn(app, KEY_DIR_30, 24, 560);
		}

		// 意思疎通ボタン表示
		else if(m_mode == KEY_DIR_2){
			// In mode KEY_DIR_2 a single frame at x = 402 (centred on 480) shows the kept
			// partner's icon, with no touch area registered.
			int chr_box_wx = 156;
			col = 100;
			hutiCol = 16448;
			sx = 402;
			sy = 468;
			window_draw(app, sx, sy, chr_box_wx, 56, hutiCol, 0, col, 100);
			draw_ptn_sub2(app, 370 + app.otomon_keep_idx, sx + 54, sy + 4, 100, 100, 0, 100, col, 0, 0, 0, 0, 0, 0);
			draw_ptn(app, KEY_DIR_30, 24, 560);
		}

		// 付け替え画面の左上のボタン表示。キャラ数分表示。
		else if(m_mode == 4 && app.selSys >= 2){ // 入力順変更時非表示
		}
		else if(m_mode == 14 || m_mode == KEY_DIR_3){
		}
		else {
			// For the remaining modes, max is the group count. Mode 4 adds the system, partner and
			// device buttons, or uses a single button when genFlg is set; mode 0 adds only the
			// device button.
			int chr_box_wx = 156;
			int max = app.use_zoku_max;
			if(m_mode == 4){
				if (app.genFlg != 0) max = 1;
				else {
					max = app.use_zoku_max + 1 + nakama_kazu_get(app, chr);
					if(app.scr_hensu[1] >= 90) max++; // 仲魔を持っていた場合
				}
			}
			else if(m_mode == 0){
				max = app.use_zoku_max;
				if(app.scr_hensu[1] >= 90){ // 仲魔を持っていた場合
					max++;
				}
			}

			if(chr < 5){
				for(i = 0; i < max; i++){ // max = 属性数 + 1キャラ0体目分 + 仲魔人数
					col = 100;
					hutiCol = USER_KEY_BUTTON_MAX;
					// 4体分を最大として、そこから先は同じ幅でずらして置いていると思われる。
					sx = 402 - ((max - 1) * 86) + i * 172; // 属性0がidx0となるように
					sy = 468;

					if(i == app.selGrp){
						if(app.sys_save[31] != 0){
							if((m_mode != 4 && app.selSys == 0) || (m_mode == 4 && app.selPos == 2)) hutiCol |= 16384;
							else 															          hutiCol |= 33554432;
						}
						else{
							hutiCol |= 33554432;
						}
					}

					window_draw(app, sx, sy, chr_box_wx, 56, hutiCol, 0, col, 100);
					// With genFlg set, every button shows icon 323 and registers its touch area.
					if				(app.genFlg != 0){ // 付け替え画面中、ジョーカーアイコン表示
						draw_ptn_sub2(app, 323, sx + 54, sy + 4, 100, 100, 0, 100, col, 0, 0, 0, 0, 0, 0);
					}
					else if		(i < app.use_zoku_max){ // 自分のスキル０
						continue;
					}
					else{
						if        (i == app.use_zoku_max){ // 最後の１つはBSシステム
							var sysIcon = new int[]{27, 29, 28, 27, 27}; draw_ptn_sub2(app, sysIcon[chr], sx + 54, sy + 4, 100, 100, 0, 100, col, 0, 0, 0, 0, 0, 0);
						}
						else if(app.scr_hensu[1] >= 90 && i == app.use_zoku_max + 1 + nakama_kazu_get(app, chr)){ // 遠隔操作機構ボタン作成時
							draw_ptn_sub2(app, 320 + chr, sx + 54, sy + 4, 100, 100, 0, 100, col, 0, 0, 0, 0, 0, 0);
						}
						else{ // スキル１のボタン表示
							draw_ptn_sub2(app, 370 + nakama_no_get(app, chr, i - (app.use_zoku_max + 1), 0), sx + 54, sy + 4, 100, 100, 0, 100, col, 0, 0, 0, 0, 0, 0);
						}
						// Touch areas are registered only when none of mnuFlg's bits 0x08102080
						// are set, no dialog is open, and there is no horizontal scroll.
						if((app.mnuFlg & 0x08102080) == 0 && app.dialogFlg == 0 && app.menu_pos_spd_x == 0){
							sys_key_req(14 + i, sx, sy, chr_box_wx, 56, 1, 2);
						}
					}
				}
			}
			draw_ptn(app, KEY_DIR_30, 24, 560);
		}

		// 意思疎通の時のみ
		if(m_mode == KEY_DIR_2){
			if(app.menu_flick_jump_idx >= 0){
				// Pages are the ceiling of entries / jp_max: for example, 13 entries with jp_max 6
				// give 3. A pending flick jump picks the current page with zero offset; otherwise
				// the page comes from itemIdxSta with the current scroll offset.
				page_window_draw(app, 480, 442, 22, 36, (app.have_item_list_max2 + jp_max - 1) / jp_max, app.menu_flick_jump_idx / jp_max, 0, 960);
			}
			else{
				page_window_draw(app, 480, 442, 22, 36, (app.have_item_list_max2 + jp_max - 1) / jp_max, app.itemIdxSta / jp_max, app.menu_pos_add_x, 960);
			}

		}
		else if(m_mode == 4 && app.selSys >= 2){ // 入力順変更時非表示
		}
		else if(m_mode != 14){
			// バースト選択時も同様に	"item_list_max2" から "item_list_max" に変更
			if(!(m_mode == 1 && app.selBtl == 99)) // エインヘリアルが死亡した時はボタン項目が残っているので
			{
				if(m_mode == 1){
					if(app.menu_flick_jump_idx >= 0){
						page_window_draw(app, 480, 442, 22, 36, (app.have_item_list_max + jp_max - 1) / jp_max, app.menu_flick_jump_idx / jp_max, 0, 960);
					}
					else{
						page_window_draw(app, 480, 442, 22, 36, (app.have_item_list_max + jp_max - 1) / jp_max, app.itemIdxSta / jp_max, app.menu_pos_add_x, 960);
					}
				}
				else{
					if(app.menu_flick_jump_idx >= 0){
						page_window_draw(app, 480, 442, 22, 36, (app.have_item_list_max + jp_max - 1) / jp_max, app.menu_flick_jump_idx / jp_max, 0, 960);
					}
					else{
						page_window_draw(app, 480, 442, 22, 36, (app.have_item_list_max + jp_max - 1) / jp_max, app.itemIdxSta / jp_max, app.menu_pos_add_x, 960);
					}
				}
			}
		}

		// 意思疎通の時のみ
		if(m_mode == KEY_DIR_2){
			__setColor(app, 0xffffff);
			setShadowColor(app, 0);
			// Group 1 always describes entry 0; the range checks below still read the entry at
			// itemIdx.
			if(app.selGrp != 1)item_idx = app.itemIdx;
			else						  item_idx = 0;
			if		(app.have_item_list2[app.itemIdx] < 0){ // カーソル位置が「はい」
			}
			else if(app.have_item_list2[app.itemIdx] >= 500){ // 未把握項目
				if(japan) drawString_sub(app, "？？？？？？？？？？？？", 480, KEY_DIR_25, 1);
				else      drawString_sub(app, "???", 480, KEY_DIR_25, 1);
			}
			else{
				// Each skill has two description lines at skl_no * 2 and skl_no * 2 + 1; for
				// example, skill 3 uses entries 6 and 7, which are expanded by skl_setumei_chk.
				if(japan) for(i = 0; i < 2; i++) drawString_sub(app, skl_setumei_chk(app, chr, skill_setumei_tbl[(int)app.have_item_list2[item_idx] * 2 + i], app.have_item_list2[item_idx]), 480, KEY_DIR_6 + i * KEY_DIR_24, 1); 
				else      for(i = 0; i < 2; i++) drawString_sub(app, skl_setumei_chk(app, chr, e_skill_setumei_tbl[(int)app.have_item_list2[item_idx] * 2 + i], app.have_item_list2[item_idx]), 480, KEY_DIR_6 + i * KEY_DIR_24, 1);  
			}
		}
		else if(app.have_item_list_max > 0 && app.menu_pos_spd_x == 0){
			// The description is drawn only while the cursor is inside the list: selSys 1, or
			// selPos 1 in mode 4.
			if((m_mode != 4 && app.selSys == 1) || (m_mode == 4 && app.selPos == 1)){
				__setColor(app, 0xffffff);
				setShadowColor(app, 0);
				if       (app.have_item_list[app.itemIdx] < 500){ //  500：不把握スキル     501：特殊不把握スキル(キャラ)                    502：〃     (悪魔)
					skl_no = app.have_item_list[app.itemIdx];
					if(skl_no >= 0 && skl_no < 0 && app.scr_hensu[4238 + skl_no] == 0){ // 未把握システムスキル表示チェック
						if(japan) drawString_sub(app, "？？？？？？？？？？？？", 480, KEY_DIR_25, 1);
						else      drawString_sub(app, "???", 480, KEY_DIR_25, 1);
					}
					else if(japan){
						// Skills in KEY_DIR_4..KEY_DIR_7-1 chosen in battle without an active
						// burst show a notice instead of their description.
						if(app.battle_flg == true && skl_no >= KEY_DIR_4 && skl_no < KEY_DIR_7 && app.bcombo_ply_flg2 != true){
							drawString_sub(app, "このスキルはバーストストライク発動時専用です。", 480, KEY_DIR_25, 1);
						}
						else{
							for(i = 0; i < 2; i++) drawString_sub(app, skl_setumei_chk(app, chr, skill_setumei_tbl[(int)skl_no * 2 + i], skl_no), 480, KEY_DIR_6 + i * KEY_DIR_24, 1); 
						}
					}
		            else{
						if(app.battle_flg == true && skl_no >= KEY_DIR_4 && skl_no < KEY_DIR_7 && app.bcombo_ply_flg2 != true){
							drawString_sub(app, "This skill is only usable during a burst strike.", 480, KEY_DIR_25, 1);
						}
						else{
							for(i = 0; i < 2; i++) drawString_sub(app, skl_setumei_chk(app, chr, e_skill_setumei_tbl[(int)skl_no * 2 + i], skl_no), 480, KEY_DIR_6 + i * KEY_DIR_24, 1);  
						}
					}
				}
				else{
					// In Wiki mode, entries of 500 and above show no description at all.
					if(m_mode == KEY_DIR_3);
					else if        (japan) drawString_sub(app, "？？？？？？？？？？？？", 480, KEY_DIR_25, 1);
					else				   drawString_sub(app, "???", 480, KEY_DIR_25, 1);
				}
			}
		}



		// col_max is 2 when p_view_mode is 0. It is 1 when the mode's own selector shows the
		// cursor outside the list (selSys, selPos or selOptSta, depending on m_mode). Otherwise it
		// stays 0.
		col_max = 0;

		// 戦闘選択、キーワード選択時（Ｚ・Ｂボタン選択）、Ｗｉｋｉ選択時のみ
		if(p_view_mode == 0) // 星を表示しない
		{
		    col_max = 2;
		}
		else{
			if((m_mode != 4 && m_mode != 14 && app.selSys != 1) || (m_mode == 4 && app.selPos != 1) || (m_mode == 14 && app.selOptSta != 0)){
			    col_max = 1;  // 星を表示する
			}
		}

		// 意思疎通の時のみ
		if(m_mode == KEY_DIR_2){
			// In mode KEY_DIR_2 a highlight is passed only when selPos is nonzero; -1 means no
			// highlighted row.
			char_pos = (app.selPos != 0) ? app.itemIdx : -1;
						
			if(japan) item_list_draw2(app, 60 + rgn_x, 114 + rgn_y, 408, 104, 432, 110, app.have_item_list2, skill_name_tbl, app.itemIdxSta, jp_max, app.have_item_list_max2, 2, char_pos, 0, col_fuhei4, m_add_x, KEY_DIR_7);
			else      item_list_draw2(app, 60 + rgn_x, 114 + rgn_y, 408, 104, 432, 110, app.have_item_list2, e_skill_name_tbl, app.itemIdxSta, jp_max, app.have_item_list_max2, 2, char_pos, 0, col_fuhei4, m_add_x, KEY_DIR_7);
		}
		else if(m_mode == 1 && app.selBtl == 99){ // エインヘリアルが死亡した時
			if(japan) item_list_draw2(app, 60 + rgn_x, 114 + rgn_y, 408, 104, 432, 110, app.have_item_list, skill_name_tbl, app.itemIdxSta, jp_max, app.have_item_list_max, 2, app.itemIdx, col_max, col_fuhei4, m_add_x, KEY_DIR_7);
			else      item_list_draw2(app, 60 + rgn_x, 114 + rgn_y, 408, 104, 432, 110, app.have_item_list, e_skill_name_tbl, app.itemIdxSta, jp_max, app.have_item_list_max, 2, app.itemIdx, col_max, col_fuhei4, m_add_x, KEY_DIR_7);
		}
		else{ // E_SKIL
			// Names come from skill_name_tbl or e_skill_name_tbl by the japan flag, indexed by
			// each list value, so list values below 500 must stay under the table length of 124.
			if(japan) item_list_draw2(app, 60 + rgn_x, 114 + rgn_y, 408, 104, 432, 110, app.have_item_list, skill_name_tbl, app.itemIdxSta, jp_max, app.have_item_list_max, 2, app.itemIdx, col_max, col_fuhei4, m_add_x, KEY_DIR_7);
			else      item_list_draw2(app, 60 + rgn_x, 114 + rgn_y, 408, 104, 432, 110, app.have_item_list, e_skill_name_tbl, app.itemIdxSta, jp_max, app.have_item_list_max, 2, app.itemIdx, col_max, col_fuhei4, m_add_x, KEY_DIR_7);
		}


		// 意思疎通の時のみ
		if(m_mode == KEY_DIR_2 && app.have_item_list_max2 > jp_max || m_mode != KEY_DIR_2 && app.have_item_list_max > jp_max){
			// The outer test reads as (KEY_DIR_2 and have_item_list_max2 > jp_max) or (another
			// mode and have_item_list_max > jp_max), since && binds tighter than ||. The arrow
			// then appears only when the cursor is in the list for that mode, or always in
			// KEY_DIR_2 and KEY_DIR_3.
			if(((m_mode == 14) && (app.selAsk != 0 || app.selEqu != 0)) || 
				((m_mode == 0) && app.selSys == 1) || 
				((m_mode == 4) && app.selPos == 1) || 
				((m_mode == 1) && app.selSys == 1) || m_mode == KEY_DIR_2 || m_mode == KEY_DIR_3)
			{ // 意思疎通システム選択(bSystemCtrl=1)、攻撃指定
				menu_allow_draw(app, KEY_DIR_2, 920, 256);
			}
		}
	}

	/// <summary>
	/// Picks a skill's icon. Column 2 of skill_data_tbl is checked first: 1, 2, 8 and 4 give 75,
	/// 76, 78 and 77. Then command type 2 outside KEY_DIR_4..KEY_DIR_7-1 gives 348, and command
	/// type 9 at or above KEY_DIR_7 gives 65. Anything else falls back to the range table, and -1
	/// is returned when no range holds the number.
	/// </summary>
	int  get_skill_icon(GameLib app, int skill_no)
	{
		int i, icon;
		icon = -1;
		if(skill_data_tbl[skill_no][2] == 1){ icon = 75; }
		else if(skill_data_tbl[skill_no][2] == 2){ icon = 76; }
		else if(skill_data_tbl[skill_no][2] == 8){ icon = 78; }
		else if(skill_data_tbl[skill_no][2] == 4){ icon = 77; }
		else if(btl_com_dat_get(app, skill_no) == 2 && !(skill_no >= KEY_DIR_4 && skill_no < KEY_DIR_7))
		{
			icon = 348;
		}
		else if(btl_com_dat_get(app, skill_no) == 9 && skill_no >= KEY_DIR_7)
		{
			icon = 65;
		}
		else
		{
			// Each row covers [start, end); for example, skill 10 falls in {75, 0, 124} and gets
			// 75, while skill 124 matches no row.
			for (i = 0; i < skill_icon_idx_tbl.GetLength(0); i++){
				if(skill_no >= skill_icon_idx_tbl[i, 1] && skill_no < skill_icon_idx_tbl[i, 2]){
					icon = skill_icon_idx_tbl[i, 0];
					break;
				}
			}
		}

		return icon;
	}

	/// <summary>
	/// Counts the non-negative entries among scr_hensu[430..435], giving 0..6.
	/// </summary>
	int  player_num_get(GameLib app)
	{
		int i, cnt;
		cnt = 0;
		for (i = 0; i < 6; i++){
			if(app.scr_hensu[430 + i] >= 0) cnt++;
		}
		return cnt; // 6体埋まっているかどうか
	}

	/// <summary>
	/// Counts the non-negative entries among the six order positions scr_hensu[1211..1216].
	/// </summary>
	int  tairetu_num_get(GameLib app)
	{
		int i, cnt;
		cnt = 0;
		for (i = 0; i < 6; i++){
			if(app.scr_hensu[1211 + i] >= 0) cnt++;
		}
		return cnt; // 6体埋まっているかどうか
	}

	/// <summary>
	/// Counts the first three order positions whose value is not -1, so unlike tairetu_num_get, any
	/// other negative value is counted.
	/// </summary>
	int  leader_num_get(GameLib app)
	{
		int i, cnt;
		cnt = 0;
		for (i = 0; i < 3; i++){
			if(app.scr_hensu[1211 + i] != -1) cnt++;
		}
		return cnt;
	}

	/// <summary>
	/// Returns 0 on every call.
	/// </summary>
	int  sub_num_get(GameLib app)
	{
		int cnt = 0;
		return cnt; // フォメーション機能削除のため常時０
	}
}

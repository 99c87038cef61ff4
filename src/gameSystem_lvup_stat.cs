public partial class gameSystem {
	/// <summary>
	/// Percentage applied to a level-table stat, chosen by a growth rank from chr_up_rank; rank 0
	/// gives 80%, rank 2 gives 100%.
	/// </summary>
	private int[] lvup_par_tbl = { 80, 90, 100, 110, 120 };	//[growth rank] rate (%)
	/// <summary>
	/// Every member currently uses rank 2 for every stat, so lv_base_data_get returns the
	/// level-table value unchanged, plus any chr_stat_hosei.
	/// </summary>
	private int[][] chr_up_rank = {	//[member 0..4][stat] growth rank (lvup_par_tbl index)
		new int[] { 2, 2, 2, 2, 2, 2 },
		new int[] { 2, 2, 2, 2, 2, 2 },
		new int[] { 2, 2, 2, 2, 2, 2 },
		new int[] { 2, 2, 2, 2, 2, 2 },
		new int[] { 2, 2, 2, 2, 2, 2 },
	};
	/// <summary>
	/// Flat amount added after the percentage scaling in lv_base_data_get.
	/// </summary>
	private int[][] chr_stat_hosei = make_int_tbl( 5, 6 );	//[member 0..4][stat] correction
	/// <summary>
	/// Rows are level indices 0 to 98, and levels at or above 99 reuse row 98. The stored level in
	/// scr_hensu[899 + member] is used directly as the row.
	/// </summary>
	private short[][] stat_tbl = make_lv_stat_tbl( 99 );	//[level 0..98][hp, sp, atk, def, spd, mgc]
	/// <summary>
	/// Holds a single entry, so only area 0 has a level. monster_lv_chk returns 1 and
	/// monster_lv_chk_sub returns 0 for any higher area.
	/// </summary>
	private short[] map_monster_lv_tbl = { 1 };	//[encounter area] monster level of the area
	/// <summary>
	/// One row per monster group. Entry 0 is the fixed pick and entries 1 onward form the random
	/// pool used by haichi_kibako_idx.
	/// </summary>
	private short[][] metal_set_tbl;
	/// <summary>
	/// Percentage scaling of the area level, selected by scr_flg[140] in monster_lv_chk and
	/// monster_lv_chk_sub.
	/// </summary>
	private int[] slv_late = { 100, 100, 100, 100 };
	/// <summary>
	/// Rows cover item numbers 80 to 219. The eight columns line up with per[0..7] in all_stat_add.
	/// </summary>
	private short[][] equ_up_stat_tbl = make_short_tbl( 140, 8 );	//[アイテム番号-80][能力] 装備の能力補正(%)
	/// <summary>
	/// all_stat_add reads column 0 as the effect code and column 2 as the value it adds.
	/// </summary>
	private int[][] soubi_kouka_tbl = make_int_tbl( 140, 4 );	//[アイテム番号-80] {効果, 0, 値, 値2}
	/// <summary>
	/// Same cell lookup as drawImageNum, but it writes through drawAtPointMapBuff_Write_id instead.
	/// </summary>
	private void id_drawImageNum(gameSystem.GameLib app, int idx, int x, int y) {
		// Cell numbers of 256 or more draw nothing.
		if(idx >= 256) {
			return;
		}
		// The sheet is map_cel_line_x cells wide. For example, idx 37 with 16 cells per line and
		// 16-pixel cells gives src_x = 5 * 16 = 80 and src_y = 2 * 16 = 32.
		int src_x = idx % app.map_cel_line_x * app.map_cel_size;
		int src_y = idx / app.map_cel_line_x * app.map_cel_size;
		this.drawAtPointMapBuff_Write_id(this.shared_data.map_write_texture, x, y, src_x, src_y, app.map_cel_size, app.map_cel_size, 1);
	}
	/// <summary>
	/// Returns the base value of stat get_stat (0 to 5, ordered as in stat_tbl) for member idx at
	/// stored level lv.
	/// </summary>
	private int lv_base_data_get(gameSystem.GameLib app, int get_stat, int idx, int lv) {
		int result;
		if(lv < 99) {
			// The table value is scaled by the growth-rank percentage and then corrected. For
			// example, a table value of 50 at rank 0 gives 50 * 80 / 100 = 40, plus
			// chr_stat_hosei.
			result = (int)this.stat_tbl[lv][get_stat] * this.lvup_par_tbl[this.chr_up_rank[idx][get_stat]] / 100 + this.chr_stat_hosei[idx][get_stat];
		}
		else {
			// Beyond the table, the level-98 row is extended linearly. For lv 100, stat 0 gains
			// (100 + 1 - 99) * 50 = 100, stat 1 gains 2 * 7 = 14, and the other stats gain 2 * 2 =
			// 4.
			result = (int)this.stat_tbl[98][get_stat] * this.lvup_par_tbl[this.chr_up_rank[idx][get_stat]] / 100 + this.chr_stat_hosei[idx][get_stat];
			if(get_stat == 0) {
				result += (lv + 1 - 99) * 50;
			}
			else if(get_stat == 1) {
				result += (lv + 1 - 99) * 7;
			}
			else {
				result += (lv + 1 - 99) * 2;
			}
		}
		return result;
	}
	/// <summary>
	/// Rebuilds a member's six base stats from its stored level, refills current HP and SP to their
	/// new maximums, and updates the experience counter. exp_flg 0 adds the next requirement, 2
	/// overwrites it, and any other value leaves it alone.
	/// </summary>
	private void lvup_dat_set(gameSystem.GameLib app, int idx, int exp_flg) {
		// Stat 0 is kept through sint_set2 over two slots, while the other five stats fit in one
		// short slot each.
		this.sint_set2(app, app.scr_hensu, 563 + idx, 1284 + idx, this.lv_base_data_get(app, 0, idx, (int)app.scr_hensu[899 + idx]));
		// Mode 1 with num 0 adds nothing to the add value. It still clamps to the cap and makes
		// all_stat_add recompute every percentage bonus from the new base.
		this.stat_add_set(app, idx, 0, 0, 1);
		app.scr_hensu[579 + idx] = (short)this.lv_base_data_get(app, 1, idx, (int)app.scr_hensu[899 + idx]);
		this.stat_add_set(app, idx, 1, 0, 1);
		app.scr_hensu[635 + idx] = (short)this.lv_base_data_get(app, 2, idx, (int)app.scr_hensu[899 + idx]);
		this.stat_add_set(app, idx, 2, 0, 1);
		app.scr_hensu[651 + idx] = (short)this.lv_base_data_get(app, 3, idx, (int)app.scr_hensu[899 + idx]);
		this.stat_add_set(app, idx, 3, 0, 1);
		app.scr_hensu[659 + idx] = (short)this.lv_base_data_get(app, 4, idx, (int)app.scr_hensu[899 + idx]);
		this.stat_add_set(app, idx, 4, 0, 1);
		app.scr_hensu[667 + idx] = (short)this.lv_base_data_get(app, 5, idx, (int)app.scr_hensu[899 + idx]);
		this.stat_add_set(app, idx, 5, 0, 1);
		// Current HP is set to chr_para_get(..., 8), the same value all_stat_add compares against
		// current HP.
		this.sint_set2(app, app.scr_hensu, 555 + idx, 1276 + idx, this.chr_para_get(app, idx, 8));
		// Current SP becomes the full base + add + bonus total, which stat_add_set and
		// all_stat_add treat as the SP maximum.
		app.scr_hensu[571 + idx] = (short)((int)app.scr_hensu[579 + idx] + (int)app.scr_hensu[715 + idx] + (int)app.scr_hensu[891 + idx]);
		// Stored levels below 98 take the per-level requirement from ply_next_lv, indexed by the
		// stored level.
		if((int)app.scr_hensu[899 + idx] < 98) {
			if(exp_flg == 0) {
				this.sint_add(app, app.scr_hensu, 907 + idx * 2, this.ply_next_lv[(int)app.scr_hensu[899 + idx]]);
			}
			else if(exp_flg == 2) {
				this.sint_set(app, app.scr_hensu, 907 + idx * 2, this.ply_next_lv[(int)app.scr_hensu[899 + idx]]);
			}
		}
		else if((int)app.scr_hensu[899 + idx] >= 99) {
			// At 99 and above, the requirement changes every 100 levels. For example, level 250
			// gives (250 - 99) / 100 = 1, and the index is clamped into ply_next_lv2.
			int next_idx = ((int)app.scr_hensu[899 + idx] - 99) / 100;
			if(next_idx < 0) {
				next_idx = 0;
			}
			else if(next_idx >= this.ply_next_lv2.Length) {
				next_idx = this.ply_next_lv2.Length - 1;
			}
			if(exp_flg == 0) {
				this.sint_add(app, app.scr_hensu, 907 + idx * 2, this.ply_next_lv2[next_idx]);
			}
			else if(exp_flg == 2) {
				this.sint_set(app, app.scr_hensu, 907 + idx * 2, this.ply_next_lv2[next_idx]);
			}
		}
		else {
			// At level 98 the next-level experience is cleared.
			this.sint_set(app, app.scr_hensu, 907 + idx * 2, 0);
		}
	}
	/// <summary>
	/// Recomputes a member's percentage bonuses from equipment and get_nakama_per_up, then caps
	/// totals. With hp_mode 0 it also lowers current HP or SP when they exceed the new maximums.
	/// </summary>
	private void all_stat_add(gameSystem.GameLib app, int chr, int hp_mode) {
		int slot_num = 3;
		int add_val;
		int total;
		// per[0..5] are percentages for the six stats, and per[6] and per[7] scale the attack and
		// defence totals that include equipment.
		int[] per = new int[8];
		int[] bonus_idx = new int[]
		{
			883,
			891,
			1097,
			1105,
			1121,
			1113
		};
		int[] add_idx = new int[]
		{
			707,
			715,
			723,
			731,
			747,
			739,
			1129,
			1137
		};
		int[] base_idx = new int[]
		{
			563,
			579,
			635,
			651,
			659,
			667
		};
		// Three equipment slots are read via soubi_idx_tbl. Slot 0 only accepts item numbers 80 to
		// 139, while the other slots accept 80 to 219.
		slot_num = 3;
		for(int i = 0; i < 8; i++) {
			per[i] = 0;
		}
		for(int i = 0; i < slot_num; i++) {
			if(i == 0) {
				if(app.scr_hensu[this.soubi_idx_tbl[i] + chr] >= 80 && app.scr_hensu[this.soubi_idx_tbl[i] + chr] < 140) {
					for(int j = 0; j < 8; j++) {
						per[j] += (int)this.equ_up_stat_tbl[app.scr_hensu[this.soubi_idx_tbl[i] + chr] - 80][j];
					}
					int wep_kind = (int)app.scr_hensu[1855 + chr];
					// Each of four weapon parameter pairs names a target stat in parameter 10 + j
					// and an amount in parameter 2 + j. Codes 1 to 4 feed per[2] to per[5], code 5
					// feeds per[0], and other codes are ignored.
					for(int j = 0; j < 4; j++) {
						switch(this.get_wep_param(app, wep_kind, 10 + j)) {
						case 1:
							add_val = this.get_wep_param(app, wep_kind, 2 + j);
							per[2] += add_val;
							break;
						case 2:
							add_val = this.get_wep_param(app, wep_kind, 2 + j);
							per[3] += add_val;
							break;
						case 3:
							add_val = this.get_wep_param(app, wep_kind, 2 + j);
							per[4] += add_val;
							break;
						case 4:
							add_val = this.get_wep_param(app, wep_kind, 2 + j);
							per[5] += add_val;
							break;
						case 5:
							add_val = this.get_wep_param(app, wep_kind, 2 + j);
							per[0] += add_val;
							break;
						}
					}
				}
			}
			else if(app.scr_hensu[this.soubi_idx_tbl[i] + chr] >= 80 && app.scr_hensu[this.soubi_idx_tbl[i] + chr] < 220) {
				for(int j = 0; j < 8; j++) {
					// Effect 257 on member 0 and effect 259 on member 2 replace the table
					// percentage for stats 2 and 4 with the item's value from soubi_kouka_tbl.
					if(j == 2 && this.soubi_kouka_tbl[(int)(app.scr_hensu[this.soubi_idx_tbl[i] + chr] - 80)][0] == 257 && chr == 0) {
						per[j] += this.soubi_kouka_tbl[(int)(app.scr_hensu[this.soubi_idx_tbl[i] + chr] - 80)][2];
					}
					else if(j == 4 && this.soubi_kouka_tbl[(int)(app.scr_hensu[this.soubi_idx_tbl[i] + chr] - 80)][0] == 259 && chr == 2) {
						per[j] += this.soubi_kouka_tbl[(int)(app.scr_hensu[this.soubi_idx_tbl[i] + chr] - 80)][2];
					}
					else if(j == 5 && this.soubi_kouka_tbl[(int)(app.scr_hensu[this.soubi_idx_tbl[i] + chr] - 80)][0] == 258 && chr == 1) {
					}
					else {
						per[j] += (int)this.equ_up_stat_tbl[app.scr_hensu[this.soubi_idx_tbl[i] + chr] - 80][j];
					}
				}
			}
		}
		// Percentages from get_nakama_per_up are added only after equipment has been summed, so
		// the clamp below applies to the combined value.
		this.get_nakama_per_up(app, chr, per);
		for(int i = 0; i < 8; i++) {
			// Clamping at -100 means a penalty can at most cancel the whole stat, leaving the
			// bonus no lower than -(base + add).
			if(per[i] < -100) {
				per[i] = -100;
			}
			if(i < 6) {
				if(i == 0) {
					total = (int)(this.sint_get2(app, app.scr_hensu, base_idx[i] + chr, 1284 + chr) + this.sint_get2(app, app.scr_hensu, add_idx[i] + chr, 1292 + chr));
					// Bonus = (base + add) * per / 100, truncated. For example, 220 * 15 / 100 =
					// 33.
					this.sint_set2(app, app.scr_hensu, bonus_idx[i] + chr, 1300 + chr, total * per[i] / 100);
				}
				else {
					total = (int)app.scr_hensu[base_idx[i] + chr] + (int)app.scr_hensu[add_idx[i] + chr];
					app.scr_hensu[bonus_idx[i] + chr] = (short)(total * per[i] / 100);
				}
				if(i == 0) {
					total = this.chr_para_get(app, chr, 8);
					// When the HP maximum reaches 9999, the bonus is reduced so that base + add +
					// bonus is exactly 9999.
					if(total >= 9999) {
						this.sint_set2(app, app.scr_hensu, bonus_idx[i] + chr, 1300 + chr, 9999 - (this.sint_get2(app, app.scr_hensu, base_idx[i] + chr, 1284 + chr) + this.sint_get2(app, app.scr_hensu, add_idx[i] + chr, 1292 + chr)));
					}
					// With hp_mode 0, current HP is lowered to the new maximum; it is never raised
					// here.
					if(hp_mode == 0 && this.chr_para_get(app, chr, 8) < this.chr_para_get(app, chr, 6)) {
						this.sint_set2(app, app.scr_hensu, 555 + chr, 1276 + chr, this.chr_para_get(app, chr, 8));
					}
				}
				else if(i == 1) {
					total = (int)(app.scr_hensu[base_idx[i] + chr] + app.scr_hensu[add_idx[i] + chr] + app.scr_hensu[bonus_idx[i] + chr]);
					// Non-HP stats cap at 999, and only the bonus part is cut to fit.
					if(total > 999) {
						app.scr_hensu[bonus_idx[i] + chr] = (short)(999 - ((int)app.scr_hensu[base_idx[i] + chr] + (int)app.scr_hensu[add_idx[i] + chr]));
					}
					if(hp_mode == 0 && (int)(app.scr_hensu[base_idx[i] + chr] + app.scr_hensu[add_idx[i] + chr] + app.scr_hensu[bonus_idx[i] + chr]) < (int)app.scr_hensu[571 + chr]) {
						app.scr_hensu[571 + chr] = (short)((int)app.scr_hensu[base_idx[i] + chr] + (int)app.scr_hensu[add_idx[i] + chr] + (int)app.scr_hensu[bonus_idx[i] + chr]);
					}
				}
				else {
					total = (int)(app.scr_hensu[base_idx[i] + chr] + app.scr_hensu[add_idx[i] + chr] + app.scr_hensu[bonus_idx[i] + chr]);
					if(total > 999) {
						app.scr_hensu[bonus_idx[i] + chr] = (short)(999 - ((int)app.scr_hensu[base_idx[i] + chr] + (int)app.scr_hensu[add_idx[i] + chr]));
					}
				}
			}
			else {
				// For i = 6 and 7, this works on stats 2 and 3. Their bonus_idx entries were
				// already filled earlier in this same loop, so the order of i matters.
				total = (int)(app.scr_hensu[base_idx[2 + (i - 6)] + chr] + app.scr_hensu[add_idx[2 + (i - 6)] + chr] + app.scr_hensu[bonus_idx[2 + (i - 6)] + chr]);
				if(app.scr_hensu[this.soubi_idx_tbl[i - 6] + chr] >= 80 && (int)app.scr_hensu[this.soubi_idx_tbl[i - 6] + chr] < 220) {
					if(i == 6) {
						// The attack total also includes the equipped weapon's attack from
						// get_equ_wep_atk.
						total += this.get_equ_wep_atk(app, chr, 3);
					}
					else {
						// The defence total adds the armour values from amr_def_tbl for slots 1
						// and 2, with item numbers offset by 140.
						total += (int)this.amr_def_tbl[(int)(app.scr_hensu[this.soubi_idx_tbl[i - 6] + chr] - 140)];
						if((int)app.scr_hensu[this.soubi_idx_tbl[i - 6 + 1] + chr] >= 140 && (int)app.scr_hensu[this.soubi_idx_tbl[i - 6 + 1] + chr] < 220) {
							total += (int)this.amr_def_tbl[(int)(app.scr_hensu[this.soubi_idx_tbl[i - 6 + 1] + chr] - 140)];
						}
					}
				}
				// The scaled equipment total is stored in add_idx[6] or add_idx[7].
				app.scr_hensu[add_idx[i] + chr] = (short)(total * per[i] / 100);
			}
		}
	}
	/// <summary>
	/// Changes a member's add value for stat idx (0 to 5; larger indices return at once), then
	/// reclamps base so the total stays within 9999 for HP or 999 otherwise. It also lowers current
	/// HP or SP to the maximum.
	/// </summary>
	private void stat_add_set(gameSystem.GameLib app, int chr, int idx, int num, int mode) {
		int total;
		int[] bonus_idx = new int[]
		{
			883,
			891,
			1097,
			1105,
			1121,
			1113
		};
		int[] add_idx = new int[]
		{
			707,
			715,
			723,
			731,
			747,
			739
		};
		int[] base_idx = new int[]
		{
			563,
			579,
			635,
			651,
			659,
			667
		};
		if(idx >= 6) {
			return;
		}
		// Mode 0 overwrites the add value and does not recompute bonuses.
		if(mode == 0) {
			if(idx == 0) {
				this.sint_set2(app, app.scr_hensu, add_idx[idx] + chr, 1292 + chr, num);
			}
			else {
				app.scr_hensu[add_idx[idx] + chr] = (short)num;
			}
		}
		else if(mode == 1) {
			if(idx == 0) {
				this.sint_add2(app, app.scr_hensu, add_idx[idx] + chr, 1292 + chr, num);
				total = this.sint_get2(app, app.scr_hensu, base_idx[idx] + chr, 1284 + chr) + this.sint_get2(app, app.scr_hensu, add_idx[idx] + chr, 1292 + chr);
				// Mode 1 keeps base + add within the cap by lowering base. For example, base 990,
				// add 0 and num 20 give add 20 and base 979.
				if(total > 9999) {
					this.sint_set2(app, app.scr_hensu, base_idx[idx] + chr, 1284 + chr, 9999 - this.sint_get2(app, app.scr_hensu, add_idx[idx] + chr, 1292 + chr));
				}
			}
			else {
				app.scr_hensu[add_idx[idx] + chr] += (short)num;
				total = (int)(app.scr_hensu[base_idx[idx] + chr] + app.scr_hensu[add_idx[idx] + chr]);
				if(total > 999) {
					app.scr_hensu[base_idx[idx] + chr] = (short)(999 - (int)app.scr_hensu[add_idx[idx] + chr]);
				}
			}
			// Because bonuses depend on base + add, they are recomputed after every mode-1 change.
			this.all_stat_add(app, chr, 0);
		}
		else {
			// Other modes rebuild base from the level table, but only for stats 2 to 5.
			if(idx > 1) {
				app.scr_hensu[base_idx[idx] + chr] = (short)this.lv_base_data_get(app, idx, chr, (int)app.scr_hensu[899 + chr]);
			}
		}
		if(idx == 0) {
			// The final clamp counts the bonus and again trims only base, so add and bonus are
			// kept as stored.
			total = (int)(this.sint_get2(app, app.scr_hensu, base_idx[idx] + chr, 1284 + chr) + this.sint_get2(app, app.scr_hensu, add_idx[idx] + chr, 1292 + chr) + this.sint_get2(app, app.scr_hensu, bonus_idx[idx] + chr, 1300 + chr));
			if(total > 9999) {
				this.sint_set2(app, app.scr_hensu, base_idx[idx] + chr, 1284 + chr, 9999 - (this.sint_get2(app, app.scr_hensu, add_idx[idx] + chr, 1292 + chr) + this.sint_get2(app, app.scr_hensu, bonus_idx[idx] + chr, 1300 + chr)));
			}
			// Current HP is only lowered, never raised, to the new total.
			if(this.sint_get2(app, app.scr_hensu, base_idx[idx] + chr, 1284 + chr) + this.sint_get2(app, app.scr_hensu, add_idx[idx] + chr, 1292 + chr) + this.sint_get2(app, app.scr_hensu, bonus_idx[idx] + chr, 1300 + chr) < this.sint_get2(app, app.scr_hensu, 555 + chr, 1276 + chr)) {
				this.sint_set2(app, app.scr_hensu, 555 + chr, 1276 + chr, this.sint_get2(app, app.scr_hensu, base_idx[idx] + chr, 1284 + chr) + this.sint_get2(app, app.scr_hensu, add_idx[idx] + chr, 1292 + chr) + this.sint_get2(app, app.scr_hensu, bonus_idx[idx] + chr, 1300 + chr));
			}
		}
		else if(idx == 1) {
			total = (int)(app.scr_hensu[base_idx[idx] + chr] + app.scr_hensu[add_idx[idx] + chr] + app.scr_hensu[bonus_idx[idx] + chr]);
			if(total > 999) {
				app.scr_hensu[base_idx[idx] + chr] = (short)(999 - ((int)app.scr_hensu[add_idx[idx] + chr] + (int)app.scr_hensu[bonus_idx[idx] + chr]));
			}
			if((int)(app.scr_hensu[base_idx[idx] + chr] + app.scr_hensu[add_idx[idx] + chr] + app.scr_hensu[bonus_idx[idx] + chr]) < (int)app.scr_hensu[571 + chr]) {
				app.scr_hensu[571 + chr] = (short)((int)app.scr_hensu[base_idx[idx] + chr] + (int)app.scr_hensu[add_idx[idx] + chr] + (int)app.scr_hensu[bonus_idx[idx] + chr]);
			}
		}
		else {
			total = (int)(app.scr_hensu[base_idx[idx] + chr] + app.scr_hensu[add_idx[idx] + chr] + app.scr_hensu[bonus_idx[idx] + chr]);
			if(total > 999) {
				app.scr_hensu[base_idx[idx] + chr] = (short)(999 - ((int)app.scr_hensu[add_idx[idx] + chr] + (int)app.scr_hensu[bonus_idx[idx] + chr]));
			}
		}
	}
	/// <summary>
	/// Reads stat idx for member chr. Mode 0 gives base + add + bonus, mode 2 gives base + add, and
	/// other modes give the level-table base + add. Other modes ignore the stored base and the
	/// bonus.
	/// </summary>
	private int get_stat(gameSystem.GameLib app, int chr, int idx, int mode) {
		int[] bonus_idx = new int[]
		{
			883,
			891,
			1097,
			1105,
			1121,
			1113
		};
		int[] add_idx = new int[]
		{
			707,
			715,
			723,
			731,
			747,
			739
		};
		int[] base_idx = new int[]
		{
			563,
			579,
			635,
			651,
			659,
			667
		};
		int result;
		if(mode == 0) {
			if(idx == 0) {
				result = this.sint_get2(app, app.scr_hensu, base_idx[idx] + chr, 1284 + chr) + this.sint_get2(app, app.scr_hensu, add_idx[idx] + chr, 1292 + chr) + this.sint_get2(app, app.scr_hensu, bonus_idx[idx] + chr, 1300 + chr);
			}
			else {
				result = (int)(app.scr_hensu[base_idx[idx] + chr] + app.scr_hensu[add_idx[idx] + chr] + app.scr_hensu[bonus_idx[idx] + chr]);
			}
		}
		else if(mode == 2) {
			int total;
			if(idx == 0) {
				total = this.sint_get2(app, app.scr_hensu, base_idx[idx] + chr, 1284 + chr) + this.sint_get2(app, app.scr_hensu, add_idx[idx] + chr, 1292 + chr);
			}
			else {
				total = (int)app.scr_hensu[base_idx[idx] + chr] + (int)app.scr_hensu[add_idx[idx] + chr];
			}
			result = total;
		}
		else if(idx == 0) {
			result = this.lv_base_data_get(app, idx, chr, (int)app.scr_hensu[899 + chr]) + this.sint_get2(app, app.scr_hensu, add_idx[idx] + chr, 1292 + chr);
		}
		else {
			result = this.lv_base_data_get(app, idx, chr, (int)app.scr_hensu[899 + chr]) + (int)app.scr_hensu[add_idx[idx] + chr];
		}
		return result;
	}
	/// <summary>
	/// Picks an entry from metal_set_tbl for the player's current tile group. get_mode 0 returns
	/// entry 0, and any other mode returns a random entry from index 1 onward.
	/// </summary>
	private int haichi_kibako_idx(gameSystem.GameLib app, int get_mode) {
		int result = -1;
		int x = app.gchr_x[app.plyIdx] / app.map_cel_size;
		int y = app.gchr_y[app.plyIdx] / app.map_cel_size;
		int group = this.monster_group_get(app, x, y, 0);
		// At sea (scr_flg[37] == 1), the sea group is used even when the map has no group there.
		// Otherwise -1 is returned for a negative group.
		if(group >= 0 || app.scr_flg[37] == 1) {
			if(app.scr_flg[37] == 1) {
				group = this.sea_monster_group_get(app, x, y);
			}
			if(get_mode == 0) {
				result = (int)this.metal_set_tbl[group][0];
			}
			else {
				int tbl_len = this.metal_set_tbl[group].Length;
				// Taking srnd modulo (length - 1) and adding 1 skips entry 0. For example, a row
				// of length 4 picks index 1, 2 or 3.
				result = (int)this.metal_set_tbl[group][1 + (int)((long)this.srnd(app) % (long)(tbl_len - 1))];
			}
		}
		return result;
	}
	/// <summary>
	/// Returns a count drawn from the group's pair in rock_tbl, and stores the pair's second value
	/// in app.emy_iwa_num. Returns -1 when there is no group.
	/// </summary>
	private int haichi_iwa_idx(gameSystem.GameLib app) {
		int iwa_num = -1;
		sbyte[] rock_tbl = new sbyte[]
		{
			-1,
			-1,
			-1,
			-1,
			-1,
			-1,
			0,
			1,
			0,
			1,
			0,
			1,
			0,
			1,
			0,
			1,
			0,
			1,
			1,
			1,
			1,
			1,
			1,
			1,
			1,
			1,
			1,
			1,
			2,
			1,
			2,
			1,
			2,
			1,
			2,
			1,
			2,
			1,
			3,
			1,
			3,
			1,
			3,
			1,
			3,
			1,
			3,
			1,
			3,
			1,
			4,
			1,
			4,
			1,
			4,
			1,
			4,
			1,
			4,
			1,
			4,
			1,
			5,
			1,
			5,
			1,
			5,
			1,
			2,
			1,
			5,
			1,
			5,
			1,
			2,
			1,
			5,
			1,
			5,
			1,
			5,
			1,
			5,
			1,
			5,
			1,
			5,
			1,
			1,
			1,
			4,
			1,
			5,
			1,
			-1,
			1,
			-1,
			1,
			-1,
			1,
			-1,
			1,
			-1,
			1,
			-1,
			1,
			-1,
			1,
			-1,
			1,
			-1,
			1,
			-1,
			1,
			-1,
			1,
			-1,
			1
		};
		int x = app.gchr_x[app.plyIdx] / app.map_cel_size;
		int dcd_y = app.gchr_y[app.plyIdx] / app.map_cel_size;
		int group = (int)app.map_emy_data[x][dcd_y];
		if(group >= 0 || app.scr_flg[37] == 1) {
			if(app.scr_flg[37] == 1) {
				group = this.sea_monster_group_get(app, x, dcd_y);
			}
			// Each group owns two entries, group * 2 and group * 2 + 1.
			iwa_num = (int)rock_tbl[group * 2];
			int tries = (int)rock_tbl[group * 2];
			app.emy_iwa_num = (sbyte)((int)rock_tbl[group * 2 + 1]);
			// Each pass stops with 75% odds, otherwise lowering the count by one, and it stops at
			// 0. A starting value of 3 stays 3 with 75% odds and drops to 2 with about 19% odds.
			for(int i = 0; i < tries; i++) {
				if(this.srnd(app) % 100 < 75 || iwa_num == 0) {
					break;
				}
				iwa_num--;
			}
		}
		return iwa_num;
	}
	/// <summary>
	/// Returns 0 when the party's average level reaches the area level scaled by slv_late, and 1
	/// otherwise.
	/// </summary>
	private int monster_lv_chk(gameSystem.GameLib app, int area) {
		int result = 1;
		int lv_sum = 0;
		int party_num = 0;
		// At sea with scr_hensu[460] at 0 or below, the given area is replaced by the sea group of
		// the player's tile.
		if(app.scr_flg[37] == 1 && app.scr_hensu[460] <= 0) {
			area = this.sea_monster_group_get(app, app.gchr_x[app.plyIdx] / app.map_cel_size, app.gchr_y[app.plyIdx] / app.map_cel_size);
		}
		if(area >= 0) {
			for(int i = 0; i < 6; i++) {
				// Party slots 430 to 435 hold member numbers, and negative entries are skipped.
				// Stored levels are 0-based, hence the + 1.
				if(app.scr_hensu[430 + i] >= 0) {
					lv_sum += (int)(app.scr_hensu[899 + (int)app.scr_hensu[430 + i]] + 1);
					party_num++;
				}
			}
			lv_sum /= party_num;
			// For example, area level 20 with a rate of 100 needs an integer average of at least
			// 20. An area outside the table keeps result 1.
			if(area < this.map_monster_lv_tbl.Length && lv_sum >= (int)this.map_monster_lv_tbl[area] * this.slv_late[(int)app.scr_flg[140]] / 100) {
				result = 0;
			}
		}
		return result;
	}
	/// <summary>
	/// Returns twice the integer gap between the party's average level and the scaled area level.
	/// The gap is negative when the party is below it, and 0 for an out-of-range area.
	/// </summary>
	private int monster_lv_chk_sub(gameSystem.GameLib app, int area) {
		int result = 0;
		int lv_sum = 0;
		int party_num = 0;
		if(app.scr_flg[37] == 1 && app.scr_hensu[460] <= 0) {
			area = this.sea_monster_group_get(app, app.gchr_x[app.plyIdx] / app.map_cel_size, app.gchr_y[app.plyIdx] / app.map_cel_size);
		}
		if(area >= 0) {
			for(int i = 0; i < 6; i++) {
				if(app.scr_hensu[430 + i] >= 0) {
					lv_sum += (int)(app.scr_hensu[899 + (int)app.scr_hensu[430 + i]] + 1);
					party_num++;
				}
			}
			lv_sum /= party_num;
			if(area < this.map_monster_lv_tbl.Length) {
				result = lv_sum - (int)this.map_monster_lv_tbl[area] * this.slv_late[(int)app.scr_flg[140]] / 100;
			}
		}
		return result * 2;
	}
	private int sea_monster_group_get(gameSystem.GameLib app, int emx, int emy) {
		int[] group_tbl = new int[]
		{
			50,
			50,
			50
		};
		// The base group is 49, since every table entry is 50 and one is subtracted. A tile inside
		// x 11 to 38 and y 7 to 36 overrides it with 51. Otherwise scr_hensu[2] at 230 or more
		// gives 50.
		int group = group_tbl[(int)app.scr_hensu[460]] - 1;
		if(emx >= 11 && emx <= 38 && emy >= 7 && emy <= 36) {
			group = 51;
		}
		else if(app.scr_hensu[2] >= 230) {
			group = 50;
		}
		return group;
	}
	/// <summary>
	/// Any non-zero mode returns -1 unless the player's tile lies inside the map_emy_data start and
	/// end bounds. The lookup itself still uses emx and emy, not the player's tile.
	/// </summary>
	private int monster_group_get(gameSystem.GameLib app, int emx, int emy, int mode = 0) {
		int result;
		if(mode != 0) {
			int ply_x = app.gchr_x[app.plyIdx] / app.map_cel_size;
			int ply_y = app.gchr_y[app.plyIdx] / app.map_cel_size;
			result = -1;
			if(app.map_emy_data_x_st <= ply_x && ply_x <= app.map_emy_data_x_ed && app.map_emy_data_y_st <= ply_y && ply_y <= app.map_emy_data_y_ed) {
				result = (int)app.map_emy_data[emx][emy];
			}
		}
		else {
			result = (int)app.map_emy_data[emx][emy];
		}
		return result;
	}
	private int abs(int num) {
		if(num < 0) {
			num *= -1;
		}
		return num;
	}
	private float absf(float num) {
		if(num < 0f) {
			num *= -1f;
		}
		return num;
	}
	/// <summary>
	/// Multiplies 16.16 fixed-point values. For example, 98304 (1.5) times 131072 (2.0), shifted
	/// right by 16, gives 196608 (3.0).
	/// </summary>
	private int fixmul(gameSystem.GameLib app, long x, long y) {
		return (int)(x * y >> 16);
	}
	/// <summary>
	/// Divides 16.16 values by pre-shifting the dividend. For example, (196608 &lt;&lt; 16) /
	/// 131072 = 98304, which is 1.5.
	/// </summary>
	private int fixdiv(gameSystem.GameLib app, long x, long y) {
		return (int)((x << 16) / y);
	}
	private void j_drawString(gameSystem.GameLib app, string str, int x, int y, int flg) {
		// Bit 1 of flg selects the centred draw.
		if((flg & 1) != 0) {
			this._drawStringWidthCenter(str, x, y);
		}
		else {
			this._drawStringWidth(str, x, y);
		}
	}
	private void drawString_sub_key(gameSystem.GameLib app, string str, int x, int y, int type, int key_req) {
		// Masking with -13 clears bits 4 and 8, so outline and shadow styles are dropped while
		// bits 1 and 2 remain.
		type &= -13;
		this.drawString_sub(app, str, x, y, type);
	}
	private void drawString_sub_font(gameSystem.GameLib app, string str, int x, int y, int type, int f_size) {
		// Scales the font by f_size percent, rounding up. For example, size 24 at 70 gives (1680 +
		// 99) / 100 = 17. The returned size is restored after drawing.
		int old_size = this.setFont(0, (this.font_size * f_size + 99) / 100);
		if(!japan) {
			int num2 = this.setFont(0, 999);
			// Outside japan, y moves down by a tenth, rounded up, of the value returned by
			// setFont(0, 999).
			y += (num2 + 9) / 10;
		}
		this.drawString_sub(app, str, x, y, type);
		this.setFont(0, old_size);
	}
	/// <summary>
	/// Type bit 1 centres the text, bit 2 draws it twice one pixel apart, bit 4 outlines it in
	/// huti_col, and bit 8 adds a drop shadow in shadow_col. Only the first of bits 2, 4 and 8
	/// takes effect, and app.fonty is always added to y.
	/// </summary>
	private void drawString_sub(gameSystem.GameLib app, string str, int x, int y, int type) {
		int flg = 0;
		if((type & 1) != 0) {
			flg |= 1;
		}
		if((type & 2) != 0) {
			this.j_drawString(app, str, x, y + app.fonty, flg);
			this.j_drawString(app, str, x + 1, y + app.fonty, flg);
		}
		else if((type & 4) != 0) {
			this._setColor(app.huti_col);
			this.j_drawString(app, str, x - 1, y + app.fonty, flg);
			this.j_drawString(app, str, x, y + app.fonty - 1, flg);
			this.j_drawString(app, str, x + 1, y + app.fonty, flg);
			this.j_drawString(app, str, x, y + app.fonty + 1, flg);
			// Restoring from shared_data.now_col is why colours should be set through __setColor,
			// which records it.
			this.__setColor(app, this.shared_data.now_col);
			this.j_drawString(app, str, x, y + app.fonty, flg);
		}
		else if((type & 8) != 0) {
			this._setColor(app.shadow_col);
			this.j_drawString(app, str, x + 1, y + 1 + app.fonty, flg);
			this.__setColor(app, this.shared_data.now_col);
			this.j_drawString(app, str, x, y + app.fonty, flg);
		}
		else {
			this.j_drawString(app, str, x, y + app.fonty, flg);
		}
	}
	/// <summary>
	/// Draws one character at a time, advancing x by ofx. Centring is done here by shifting x left
	/// by half the total width, for example 4 characters at ofx 10 move x by 20, so j_drawString
	/// always receives flag 0.
	/// </summary>
	private void drawString_sub(gameSystem.GameLib app, string str, int x, int y, int type, int ofx) {
		if((type & 1) != 0) {
			x -= str.Length * ofx / 2;
		}
		for(int i = 0; i < str.Length; i++) {
			int flg = 0;
			if((type & 2) != 0) {
				this.j_drawString(app, str.Substring(i, 1), x, y + app.fonty, flg);
				this.j_drawString(app, str.Substring(i, 1), x + 1, y + app.fonty, flg);
			}
			else if((type & 4) != 0) {
				this._setColor(app.huti_col);
				// This per-character outline uses a 2-pixel offset, while the whole-string version
				// uses 1.
				this.j_drawString(app, str.Substring(i, 1), x - 2, y + app.fonty, flg);
				this.j_drawString(app, str.Substring(i, 1), x, y + app.fonty - 2, flg);
				this.j_drawString(app, str.Substring(i, 1), x + 2, y + app.fonty, flg);
				this.j_drawString(app, str.Substring(i, 1), x, y + app.fonty + 2, flg);
				this.__setColor(app, this.shared_data.now_col);
				this.j_drawString(app, str.Substring(i, 1), x, y + app.fonty, flg);
			}
			else if((type & 8) != 0) {
				this._setColor(app.shadow_col);
				this.j_drawString(app, str.Substring(i, 1), x + 1, y + 1 + app.fonty, flg);
				this.__setColor(app, this.shared_data.now_col);
				this.j_drawString(app, str.Substring(i, 1), x, y + app.fonty, flg);
			}
			else {
				this.j_drawString(app, str.Substring(i, 1), x, y + app.fonty, flg);
			}
			x += ofx;
		}
	}
	private void drawImageNum(gameSystem.GameLib app, int idx, int x, int y) {
		if(idx >= 256) {
			return;
		}
		int src_x = idx % app.map_cel_line_x * app.map_cel_size;
		int src_y = idx / app.map_cel_line_x * app.map_cel_size;
		this.drawAtPointMapBuff_Write(this.shared_data.map_write_texture, x, y, src_x, src_y, app.map_cel_size, app.map_cel_size, 1);
	}
	private void _drawImageNum(gameSystem.GameLib app, int idx, int x, int y) {
		this.java__drawImageNum(idx, x, y);
	}
	private void fillCircle(gameSystem.GameLib app, int x, int y, int rx, int ry) {
		// Corner diameters equal the full width and height, so the rounded rectangle becomes an
		// ellipse with radii rx and ry around (x, y).
		this.fillRoundRect(x - rx, y - ry, rx * 2, ry * 2, rx * 2, ry * 2);
	}
	private void fillRectHalf(gameSystem.GameLib app, int x, int y, int z, int wh, int ht, int color) {
		// alpha_mode 0 maps to draw flag 1, mode 1 maps to 2, and any other value maps to 3.
		if(this.shared_data.alpha_mode == 0) {
			this.fillRectPoly(x, y, z, wh, ht, color, 1);
		}
		else if(this.shared_data.alpha_mode == 1) {
			this.fillRectPoly(x, y, z, wh, ht, color, 2);
		}
		else {
			this.fillRectPoly(x, y, z, wh, ht, color, 3);
		}
	}
	private void fillRectPoly(int x, int y, int z, int wh, int ht, int color, int flg) {
		int[] col_one = new int[]
		{
			color
		};
		this.drawPoly_col(x, y, wh, ht, 0, col_one, col_one.Length, flg);
	}
	private void fillTriangleHalf(gameSystem.GameLib app, int x1, int y1, int x2, int y2, int x3, int y3, int z, int color) {
		if(this.shared_data.alpha_mode == 0) {
			this.fillTrianglePoly(x1, y1, x2, y2, x3, y3, z, color, 1);
		}
		else if(this.shared_data.alpha_mode == 1) {
			this.fillTrianglePoly(x1, y1, x2, y2, x3, y3, z, color, 2);
		}
		else {
			this.fillTrianglePoly(x1, y1, x2, y2, x3, y3, z, color, 3);
		}
	}
	private void fillTrianglePoly(int x1, int y1, int x2, int y2, int x3, int y3, int z, int color, int flg) {
		int[] col_one = new int[]
		{
			color
		};
		int[] pos_tbl = new int[]
		{
			x1,
			y1,
			x2,
			y2,
			x3,
			y3
		};
		this.drawTriangle_col(pos_tbl, pos_tbl.Length, 0, col_one, col_one.Length, flg);
	}
	private void drawLinePoly(int x, int y, int x2, int y2, int z, int color, int flg) {
		// Colour is 0xRRGGBB split into channels. Only the colour and the endpoints reach the line
		// draw.
		this.setColor((color >> 16) & 255, (color >> 8) & 255, (color >> 0) & 255, 0);
		this._drawLine(x, y, x2, y2);
	}
	private void drawCirclePoly(int rx, int ry, int cen_x, int cen_y, int z, int color, int fast_angle, int angle_max, int flg) {
		// Segments start every 18 degrees from fast_angle while the start is at most angle_max.
		// cos_get and sin_get results are divided by 65536, so each segment ends 18 degrees after
		// its start and the last may pass angle_max.
		for(int i = fast_angle; i <= angle_max; i += 18) {
			int next_angle = i + 18;
			int x1 = (int)(this.cos_get(i) * (long)rx / 65536L);
			int y1 = (int)(this.sin_get(i) * (long)ry / 65536L);
			int x2 = (int)(this.cos_get(next_angle) * (long)rx / 65536L);
			int y2 = (int)(this.sin_get(next_angle) * (long)ry / 65536L);
			this.drawLinePoly(x1 + cen_x, y1 + cen_y, x2 + cen_x, y2 + cen_y, z, color, flg);
		}
	}
	private void fillCirclePoly2(int rx, int ry, int cen_x, int cen_y, int z, int col, int col2, float fast_angle, float angle_max, int flg) {
		int r1 = (col >> 16) & 255;
		int g1 = (col >> 8) & 255;
		int b1 = col & 255;
		int r2 = (col2 >> 16) & 255;
		int g2 = (col2 >> 8) & 255;
		int b2 = col2 & 255;
		// Both angles are moved back 90 degrees before stepping.
		fast_angle -= 90f;
		angle_max -= 90f;
		// The sweep is split into 20 equal steps, and an empty or reversed range draws nothing.
		// For example, 0 to 360 becomes -90 to 270 in 18-degree slices.
		float ang_step = (angle_max - fast_angle) / 20f;
		if(ang_step <= 0f) {
			return;
		}
		float ang = fast_angle;
		int step = 0;
		while(ang <= angle_max) {
			float next_angle = ang + ang_step;
			if(next_angle > angle_max) {
				next_angle = angle_max;
			}
			// Each slice's colour moves from col toward col2 by step / 20. Step 10 is the
			// midpoint, and the last clamped slice can reach step 20, which is col2.
			int red = r1 + (r2 - r1) * step / 20;
			int green = g1 + (g2 - g1) * step / 20;
			int blue = b1 + (b2 - b1) * step / 20;
			int x = (int)(this.cos_get((int)ang) * (long)rx / 65536L);
			int y = (int)(this.sin_get((int)ang) * (long)ry / 65536L);
			int x2 = (int)(this.cos_get((int)next_angle) * (long)rx / 65536L);
			int y2 = (int)(this.sin_get((int)next_angle) * (long)ry / 65536L);
			// Each slice is a triangle from two rim points to the centre.
			this.fillTrianglePoly(x + cen_x, y + cen_y, x2 + cen_x, y2 + cen_y, cen_x, cen_y, z, (red << 16) + (green << 8) + blue, flg);
			ang += ang_step;
			step++;
		}
	}
	private void __setColor(gameSystem.GameLib app, int col) {
		this._setColor(col);
		// Recording now_col and a full alpha of 100 lets drawString_sub return to this colour
		// after drawing outlines or shadows.
		this.shared_data.now_col = col;
		this.shared_data.now_alpha = 100;
	}
	private void __setColor(gameSystem.GameLib app, int col, int a) {
		this._setColor(col, a);
		this.shared_data.now_col = col;
		this.shared_data.now_alpha = a;
	}
	private void setHutiColor(gameSystem.GameLib app, int col) {
		app.huti_col = col;
	}
	private void setShadowColor(gameSystem.GameLib app, int col) {
		app.shadow_col = col;
	}
	private void draw_ptn_key2(gameSystem.GameLib app, string str, int x, int y, int key, int idx, int csr, int sel) {
		// Outside japan, the last argument passed is 70 instead of 100.
		if(japan) {
			this.draw_ptn_key_sub(app, str, x, y, 226, 64, key, idx, csr, sel, 0, 0, 100);
		}
		else {
			this.draw_ptn_key_sub(app, str, x, y, 226, 64, key, idx, csr, sel, 0, 0, 70);
		}
	}
}

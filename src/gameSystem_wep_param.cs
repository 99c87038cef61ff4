/*
 * Reads, writes, lists, sorts and draws weapon data kept in the short array app.scr_hensu. Each
 * weapon's parameters are an 8-short record that get_wep_param and set_wep_param pack and unpack
 * by field. Records are found through 1-based record numbers stored in the high byte of held-list
 * entries at 1860 (the low byte is weapon id minus 80, and -1 marks an empty entry), or at
 * 1855+chr for the weapon a character has equipped at 675+chr. The attack, count, slot, sort and
 * menu helpers decode these entries, and list indexes of 180 or more stand for the weapon equipped
 * by character index-180.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Xml.Serialization;
using System.Timers;

public partial class gameSystem
{
	/// <summary>
	/// Icon pattern per slot type, indexed by slot type minus 1 when slot icons are drawn.
	/// </summary>
	private int[] para_icon_tbl;
	/// <summary>
	/// One row per character index; wep_list_set and get_have_wep_num treat a row as met unless
	/// scr_hensu[row[0]] is below row[1], and a row whose first field is 0 never blocks or
	/// subtracts.
	/// </summary>
	private int[][] soubi_wep_chk_tbl = { new int[] { 0, 0, 0 }, new int[] { 0, 0, 0 }, new int[] { 0, 0, 0 } };	//{scr_hensu番号, 値, 武器番号} 0:条件なし
	/// <summary>
	/// Base attack per weapon id; index is id minus 80, so the 60 entries cover ids 80 to 139, the
	/// range every attack helper checks first.
	/// </summary>
	private short[] wep_str_tbl = make_wep_str_tbl( 60 );	//[武器番号-80] 武器の攻撃力
	
	
	/// <summary>
	/// Returns field `mode` of record `param_idx` (1-based), or -1 for a number outside 1..180 or
	/// an unknown mode; byte fields come back sign-extended.
	/// </summary>
	private int get_wep_param(GameLib app, int param_idx, int mode)
	{
		int addr;
		int ret = -1;
		// The decrement makes the index 0-based in place; numbers 151 to 180 land at 3240 and up,
		// the area that shop_wep_data_set fills.
		if((param_idx-=1) >= 0 && param_idx < 180)
		{
			// Record n starts at 2040+(n-1)*8, e.g. record 3 at 2056.
			addr = 2040 + (param_idx * 8);
			
			switch(mode)
			{
				case 0: ret = app.scr_hensu[addr];					break;
				// Word 1 is split: the low 12 bits (mode 1, 0..4095) hold the value added to
				// attack, and mode 14 gives the top 4 bits.
				case 1: ret = app.scr_hensu[addr+1] & 0x0fff;		break;
				case 14: ret = (app.scr_hensu[addr+1] & 0xf000) >> 12;			break;
				// Modes 2 to 5 are the high bytes of words 2 to 5 (slot values for slots 0 to 3),
				// modes 6 to 9 their low bytes, and modes 10 to 13 the high and low bytes of words
				// 6 and 7 (slot types). The sbyte cast maps byte 0xFF to -1.
				case 2: ret = (sbyte)((app.scr_hensu[addr+2]>>8)& 0xff);	break;
				case 6: ret = (sbyte)(app.scr_hensu[addr+2] & 0xff);		break;
				case 3: ret = (sbyte)((app.scr_hensu[addr+3]>>8)& 0xff);	break;
				case 7: ret = (sbyte)(app.scr_hensu[addr+3] & 0xff);		break;
				case 4: ret = (sbyte)((app.scr_hensu[addr+4]>>8)& 0xff);	break;
				case 8: ret = (sbyte)(app.scr_hensu[addr+4] & 0xff);		break;
				case 5: ret = (sbyte)((app.scr_hensu[addr+5]>>8)& 0xff);	break;
				case 9: ret = (sbyte)(app.scr_hensu[addr+5] & 0xff);		break;
				case 10: ret = (sbyte)((app.scr_hensu[addr+6]>>8)& 0xff);	break;
				case 11: ret = (sbyte)(app.scr_hensu[addr+6] & 0xff);	break;	
				case 12: ret = (sbyte)((app.scr_hensu[addr+7]>>8)& 0xff);	break;
				case 13: ret = (sbyte)(app.scr_hensu[addr+7] & 0xff);	break;
			}
		}
		return ret;
	}
	/// <summary>
	/// Writes one field with the same mode layout as get_wep_param, leaving the other half of a
	/// shared word untouched.
	/// </summary>
	private void set_wep_param(GameLib app, int param_idx, int mode, int value)
	{
		int addr;
		
		if((param_idx-=1) >= 0)
		{
			addr = 2040 + (param_idx * 8);
			
			switch(mode)
			{
				case 0: app.scr_hensu[addr] = (short)value;  break;
				// Modes 1 and 14 mask in their own bits and keep the other part of word 1.
				case 1: app.scr_hensu[addr+1] = (short)((value & 0x0fff) | (app.scr_hensu[addr+1] & 0xf000));	break;
				case 14: app.scr_hensu[addr+1] = (short)(((value & 0x0f) << 12) | (app.scr_hensu[addr+1] & 0x0fff));	break;
				// The value is truncated to a signed byte, so 200 is stored as 0xC8 and read back
				// as -56; the low byte is rewritten unchanged.
				case 2: app.scr_hensu[addr+2] = (short)(((((sbyte)value) & 0xff) << 8) | (((sbyte)(app.scr_hensu[addr+2] & 0xff)) & 0xff)); break;
				case 6: app.scr_hensu[addr+2] = (short)(((((sbyte)((app.scr_hensu[addr+2]>>8)& 0xff)) & 0xff) << 8) | (((sbyte)value) & 0xff)); break;
				case 3: app.scr_hensu[addr+3] = (short)(((((sbyte)value) & 0xff) << 8) | (((sbyte)(app.scr_hensu[addr+3] & 0xff)) & 0xff)); break;
				case 7: app.scr_hensu[addr+3] = (short)(((((sbyte)((app.scr_hensu[addr+3]>>8)& 0xff)) & 0xff) << 8) | (((sbyte)value) & 0xff)); break;
				case 4: app.scr_hensu[addr+4] = (short)(((((sbyte)value) & 0xff) << 8) | (((sbyte)(app.scr_hensu[addr+4] & 0xff)) & 0xff)); break;
				case 8: app.scr_hensu[addr+4] = (short)(((((sbyte)((app.scr_hensu[addr+4]>>8)& 0xff)) & 0xff) << 8) | (((sbyte)value) & 0xff)); break;
				case 5: app.scr_hensu[addr+5] = (short)(((((sbyte)value) & 0xff) << 8) | (((sbyte)(app.scr_hensu[addr+5] & 0xff)) & 0xff)); break;
				case 9: app.scr_hensu[addr+5] = (short)(((((sbyte)((app.scr_hensu[addr+5]>>8)& 0xff)) & 0xff) << 8) | (((sbyte)value) & 0xff)); break;
				case 10: app.scr_hensu[addr+6] = (short)(((((sbyte)value) & 0xff) << 8) | (((sbyte)(app.scr_hensu[addr+6] & 0xff)) & 0xff)); break;
				case 11: app.scr_hensu[addr+6] = (short)(((((sbyte)((app.scr_hensu[addr+6]>>8)& 0xff)) & 0xff) << 8) | (((sbyte)value) & 0xff));  break;
				case 12: app.scr_hensu[addr+7] = (short)(((((sbyte)value) & 0xff) << 8) | (((sbyte)(app.scr_hensu[addr+7] & 0xff)) & 0xff)); break;
				case 13: app.scr_hensu[addr+7] = (short)(((((sbyte)((app.scr_hensu[addr+7]>>8)& 0xff)) & 0xff) << 8) | (((sbyte)value) & 0xff));  break;
			}
		}
	}
	/// <summary>
	/// Mode 1 gives base attack only, mode 2 only the record's word-1 value, mode 3 their sum, and
	/// mode 0 that sum plus four other per-character values; ids outside 80..139 contribute 0. With
	/// base 30 and word 1 of 12, mode 3 yields 42.
	/// </summary>
	private int get_equ_wep_atk(GameLib app, int chr, int mode)
	{
		int work;int wep_param;
		int ret = 0;
		work = app.scr_hensu[675+chr];
		if(work >= 80 && work < 140)
		{
			if(mode != 2)
			{
				ret +=wep_str_tbl[work - 80];
			}
			// A record number of 0 or less means the weapon has no record, so only the base value
			// counts.
			if(app.scr_hensu[1855+chr]>0 && mode != 1)
			{
				wep_param = get_wep_param(app,app.scr_hensu[1855+chr],1);
				if(mode == 2)
				{
					// Mode 2 replaces rather than adds, so the base value never reaches the
					// result.
					ret = wep_param;
				}else{
					ret += wep_param;
				}
			}
		}
		if(mode==0)
		{
			ret = ret + app.scr_hensu[635+chr]+app.scr_hensu[723+chr]+app.scr_hensu[1097+chr]+app.scr_hensu[1129+chr];
		}
		return ret;
	}
	/// <summary>
	/// Same as the three-argument form, but add_lv is added to the word-1 value first, giving a
	/// result for a weapon add_lv levels higher.
	/// </summary>
	private int get_equ_wep_atk(GameLib app, int chr, int mode,int add_lv)
	{
		int work;int wep_param;
		int ret = 0;
		work = app.scr_hensu[675+chr];
		if(work >= 80 && work < 140)
		{
			if(mode != 2)
			{
				ret +=wep_str_tbl[work - 80];
			}
			if(app.scr_hensu[1855+chr]>0 && mode != 1)
			{
				wep_param = get_wep_param(app,app.scr_hensu[1855+chr],1);
				wep_param += add_lv;
				if(mode == 2)
				{
					ret = wep_param;
				}else{
					ret += wep_param;
				}
			}
		}
		if(mode==0)
		{
			ret = ret + app.scr_hensu[635+chr]+app.scr_hensu[723+chr]+app.scr_hensu[1097+chr]+app.scr_hensu[1129+chr];
		}
		return ret;
	}
	/// <summary>
	/// Same computation as get_equ_wep_atk without the mode-0 extras, for a weapon id and record
	/// number passed in directly.
	/// </summary>
	private int get_wep_atk(GameLib app, int wep, int param, int mode, int add_lv)
	{
		int ret = 0;
		int wep_param;
		if(wep >= 80 && wep < 140)
		{
			if(mode != 2)
			{
				ret += wep_str_tbl[wep - 80];
			}
			if(param > 0 && mode != 1)
			{
				wep_param = get_wep_param(app,param,1);
				wep_param += add_lv;
				if(mode == 2)
				{
					ret = wep_param;
				}else{
					ret += wep_param;
				}
			}
		}
		return ret;
	}
	/// <summary>
	/// Identical arithmetic to get_wep_atk.
	/// </summary>
	private int shop_wep_atk(GameLib app, int wep, int param, int mode, int add_lv)
	{
		int ret = 0;
		int wep_param;
		if(wep >= 80 && wep < 140)
		{
			if(mode != 2)
			{
				ret += wep_str_tbl[wep - 80];
			}
			if(param > 0 && mode != 1)
			{
				wep_param = get_wep_param(app,param,1);
				wep_param += add_lv;
				if(mode == 2)
				{
					ret = wep_param;
				}else{
					ret += wep_param;
				}
			}
		}
		return ret;
	}
	/// <summary>
	/// Decodes a list index into weapon id and record number, then computes attack through
	/// get_wep_atk with no added level.
	/// </summary>
	private int get_have_wep_atk(GameLib app, int list_idx, int mode)
	{
		int id;int kind;
		int ret = 0;
		if(list_idx >= 180)
		{
			id = app.scr_hensu[675 + list_idx - 180];
			kind = app.scr_hensu[1855+list_idx - 180];
		}else{
				// Entry 0x050F gives id 15+80=95 and, from the high byte, record 5.
				id = (short)(app.scr_hensu[1860+list_idx] & 0xff) + 80;
				kind = (short)((app.scr_hensu[1860+list_idx]>>8) & 0xff);
		}
		ret = get_wep_atk(app,id,kind,mode,0);
		return ret;
	}
	/// <summary>
	/// Decodes the held-list entry at 1860+list_idx and passes it to shop_wep_atk; there is no
	/// branch for indexes of 180 or more.
	/// </summary>
	private int get_shop_wep_atk(GameLib app, int list_idx, int mode)
	{
		int id;int kind;
		int ret = 0;
		id = (short)(app.scr_hensu[1860+list_idx] & 0xff) + 80;
		kind = (short)((app.scr_hensu[1860+list_idx]>>8) & 0xff);
		ret = shop_wep_atk(app,id,kind,mode,0);
		return ret;
	}
	
	private int get_have_wep_atk(GameLib app, int list_idx, int mode,int add_lv)
	{
		int id;int kind;
		int ret = 0;
		if(list_idx >= 180)
		{
			id = app.scr_hensu[675 + list_idx - 180];
			kind = app.scr_hensu[1855+list_idx - 180];
		}else{
				id = (short)(app.scr_hensu[1860+list_idx] & 0xff) + 80;
				kind = (short)((app.scr_hensu[1860+list_idx]>>8) & 0xff);
		}
		ret = get_wep_atk(app,id,kind,mode,add_lv);
		return ret;
	}
	/// <summary>
	/// Counts equipped weapons with a record across six characters plus held entries, then
	/// subtracts one for each unmet condition row.
	/// </summary>
	private int get_have_wep_num(GameLib app)
	{
		int i;
		int ret = 0;
		for(i = 0;i < 6;i++)
		{
			if(app.scr_hensu[675+i] != -1 && app.scr_hensu[1855+i]>0)
			{
				ret++;
			}
		}
		// The held list is kept packed, so the first -1 ends the count.
		for(i = 0;i < 150;i++)
		{
			if(app.scr_hensu[1860+i] == -1)
			{
				break;
			}
			ret ++;
		}
		for(i=0;i<3;i++)
		{
			if(soubi_wep_chk_tbl[i][0] != 0 && app.scr_hensu[soubi_wep_chk_tbl[i][0]] < soubi_wep_chk_tbl[i][1])
			{
				ret--;
			}
		}
		return ret;
	}
	/// <summary>
	/// Counts copies of weapon id item_no; mode 0 also counts the six equipped weapons that have a
	/// record, other modes only the held list.
	/// </summary>
	private int get_have_wep_num(GameLib app, int item_no,int mode)
	{
		int i;
		int ret = 0;
		if(mode == 0)
		{
			for(i = 0;i < 6;i++)
			{
				if(app.scr_hensu[675+i] == item_no && app.scr_hensu[1855+i]>0)
				{
					ret++;
				}
			}
		}
		for(i = 0;i < 150;i++)
		{
			if(app.scr_hensu[1860+i] == -1)
			{
				break;
			}
			// Held entries store the id minus 80 in the low byte.
			if((short)(app.scr_hensu[1860+i] & 0xff) == (item_no - 80))
			{
				ret ++;
			}
		}
		return ret;
	}
	/// <summary>
	/// True when any of the weapon's four slot types equals slot_type and lies between 1 and
	/// KEY_DIR_8-1; indexes must be an occupied held entry or 180 and above.
	/// </summary>
	private bool chk_have_wep_slot(GameLib app, int idx, int slot_type)
	{
		int i;
		int param=-1,kind;
		bool ret = false;
		if(idx < get_have_wep_list_top(app) || idx >= 180)
		{
			if(idx >= 180)
			{
				kind = app.scr_hensu[1855+idx - 180];
			}else{
					kind = (short)((app.scr_hensu[1860+idx]>>8) & 0xff);
			}
			for(i = 0;i < 4;i++)
			{
				// Modes 10 to 13 are the slot types of slots 0 to 3.
				param = get_wep_param(app,kind,10+i);
				if(param > 0 && param < KEY_DIR_8 && param == slot_type)
				{
					ret = true;
					break;
				}
			}
		}
		return ret;
	}
	/// <summary>
	/// Like chk_have_wep_slot but returns the first matching slot number 0 to 3 or -1, and a slot
	/// type of 0 can match.
	/// </summary>
	private int chk_have_wep_slot_pos(GameLib app, int idx, int slot_type)
	{
		int i;
		int param=-1,kind;
		int ret = -1;
		if(idx < get_have_wep_list_top(app) || idx >= 180)
		{
			if(idx >= 180)
			{
				kind = app.scr_hensu[1855+idx - 180];
			}else{
					kind = (short)((app.scr_hensu[1860+idx]>>8) & 0xff);
			}
			for(i = 0;i < 4;i++)
			{
				param = get_wep_param(app,kind,10+i);
				if(param >= 0 && param < KEY_DIR_8 && param == slot_type)
				{
					ret = i;
					break;
				}
			}
		}
		return ret;
	}
	/// <summary>
	/// Position of the first empty held entry, which with the packed list is both the count and
	/// where the next entry goes; 150 when full.
	/// </summary>
	private int get_have_wep_list_top(GameLib app)
	{
		int i;
		int ret = 150;
		for(i = 0;i < 150;i++)
		{
			if(app.scr_hensu[1860+i] == -1)
			{
				ret = i;
				break;
			}
		}
		return ret;
	}
	/// <summary>
	/// Finds a held entry equal to the whole packed value, so item must carry both record number
	/// and id.
	/// </summary>
	private int get_have_wep_list_idx(GameLib app, int item)
	{
		int i;
		int ret = -1;
		for(i = 0;i < 150;i++)
		{
			// The mask reads the entry as unsigned, so a record number of 128 or more compares as
			// a positive value.
			if(app.scr_hensu[1860+i] != -1 && (app.scr_hensu[1860+i] & 0xffff) == item)
			{
				ret = i;
				break;
			}
		}
		return ret;
	}
	/// <summary>
	/// Appends a weapon to the held list and returns its list index, or -1 when the list is at
	/// capacity or no free record is found. Mode 0 builds a new record from para; other modes take
	/// the record number from bits 16 to 31 of item.
	/// </summary>
	private int add_have_wep_item(GameLib app, int item,int mode,params short[] para)
	{
		int list_top;
		int param_top;
		int item_wep;
		int ret = -1;
		int i;
		short[] wep_work = new short[8];
		if(mode == 0)
		{
			wep_work_err_chk(app);
		}
		// Capacity uses get_have_wep_num, so equipped weapons with a record and unmet condition
		// rows also count.
		if(get_have_wep_num(app)+1 <= get_now_wep_have_max(app))
		{
			list_top = get_have_wep_list_top(app);
			if(mode == 0)
			{
				item_wep = item & 0xffff;
				
				// get_empty_wep_work returns a 0-based record position; below 0 nothing is
				// written.
				param_top = get_empty_wep_work(app);
				
				if(param_top >= 0 && list_top >= 0)
				{
					for(i = 0;i < 8;i++)
					{
						wep_work[i] = 0;
					}
					
					// para[0] goes to word 1, then pairs (type, value) fill slots 0 to 3: para[1]
					// and para[2] for slot 0, para[3] and para[4] for slot 1, and so on.
					if(para.Length > 0)
					{
						wep_work[1] = (short)(para[0] & 0x0fff);
						if(para.Length > 1)
						{
							wep_work[2] = (short)((((sbyte)para[2]) & 0xff) << 8);
							wep_work[6] = (short)((((sbyte)para[1]) & 0xff) << 8);
						}
						if(para.Length > 3)
						{
							wep_work[3] = (short)((((sbyte)para[4]) & 0xff) << 8);
							wep_work[6] |= (sbyte)(para[3] & 0xff);
						}
						if(para.Length > 5)
						{
							wep_work[4] = (short)((((sbyte)para[6]) & 0xff) << 8);
							wep_work[7] = (short)((((sbyte)para[5]) & 0xff) << 8);
						}
						if(para.Length > 7)
						{
							wep_work[5] = (short)((((sbyte)para[8]) & 0xff) << 8);
							wep_work[7] |= (sbyte)(para[7] & 0xff);
						}
					}
					
					// The record is written before the list entry that points at it.
					Array.Copy(wep_work,0,app.scr_hensu,2040+param_top*8,wep_work.Length);
					
					param_top++;
					// Position 4 becomes record number 5, so weapon 95 is stored as (5<<8)|15.
					app.scr_hensu[1860+list_top] = (short)(((param_top & 0xff) << 8) | ((item_wep-80) & 0xff));
					ret = list_top;
				}
			}else{
				item_wep = item & 0xffff;
				
				// Here the record number is already 1-based, so it is stored without incrementing.
				param_top = (item >> 16) & 0xffff;
				
				app.scr_hensu[1860+list_top] = (short)(((param_top & 0xff) << 8) | ((item_wep-80) & 0xff));
				ret = list_top;
			}
		}
		return ret;
	}
	/// <summary>
	/// Writes a shop weapon's record at 3240+param_idx*8 and its entry at 2010+param_idx, using the
	/// same para layout as add_have_wep_item; returns param_idx, or -1 when it is negative.
	/// </summary>
	private int shop_wep_data_set(GameLib app, int item, int param_idx,params short[] para)
	{
		int param_top;
		int item_wep;
		int ret = -1;
		int i;
		short[] wep_work = new short[8];
		param_top = param_idx;
		item_wep = item & 0xffff;
		
		if(param_top >= 0)
		{
			for(i = 0;i < 8;i++)
			{
				wep_work[i] = 0;
			}
			
			if(para.Length > 0)
			{
				wep_work[1] = (short)(para[0] & 0x0fff);
				if(para.Length > 1)
				{
					wep_work[2] = (short)((((sbyte)para[2]) & 0xff) << 8);
					wep_work[6] = (short)((((sbyte)para[1]) & 0xff) << 8);
				}
				if(para.Length > 3)
				{
					wep_work[3] = (short)((((sbyte)para[4]) & 0xff) << 8);
					wep_work[6] |= (sbyte)(para[3] & 0xff);
				}
				if(para.Length > 5)
				{
					wep_work[4] = (short)((((sbyte)para[6]) & 0xff) << 8);
					wep_work[7] = (short)((((sbyte)para[5]) & 0xff) << 8);
				}
				if(para.Length > 7)
				{
					wep_work[5] = (short)((((sbyte)para[8]) & 0xff) << 8);
					wep_work[7] |= (sbyte)(para[7] & 0xff);
				}
			}
			
			Array.Copy(wep_work,0,app.scr_hensu,3240+param_top*8,wep_work.Length);
			
			param_idx++;
			// The stored record number is param_idx+151, e.g. 153 for index 2, which get_wep_param
			// resolves to 2040+152*8 = 3256, the same record.
			app.scr_hensu[2010+param_top] = (short)(((((param_idx + 150) & 0xff) << 8) | ((item_wep - 80) & 0xff)));
			ret = param_top;
		}
		return ret;
	}
	/// <summary>
	/// Collects every weapon id 80..139 whose shop bitmask in item_shop_tbl shares a bit with
	/// shop_id into have_item_list.
	/// </summary>
	private void shop_wep_list_init(GameLib app, int shop_id)
	{
		int i;
		app.have_item_list_max = 0;
		
		for(i = 80;i < 140;i++)
		{
			if((item_shop_tbl[i] & shop_id) != 0)
			{
				app.have_item_list[app.have_item_list_max++] = (short)i;
			}
		}
	}
	/// <summary>
	/// For each of eight shops, rolls three random weapons from that shop's list into shop
	/// positions passed as -1 to -24, then zeroes scr_hensu[4320..4329].
	/// </summary>
	private void shop_random_wep_reset(GameLib app)
	{
       	int	i,j,r;	
		int rlLV;
		for(i = 0;i < 8;i++)
		{
			rlLV = (int)app.scr_hensu[899];
			// The level is capped at i*15 and at 100, e.g. shop 2 caps a level of 50 to 30; shop 0
			// caps it to 0.
			r = i * 15;
			if(r > 100)
			{
				r = 100;
			}
			if(rlLV > r)
			{
				rlLV = r;
			}
			shop_wep_list_init(app,1 << i);
			for(j = 0;j < 3;j++)
			{
				// Shop i slot j is passed as -(i*3+j+1), so shop 2 slot 0 is -7.
				btl_wep_get(app,app.have_item_list[(srnd(app) % app.have_item_list_max)],
							rlLV,1,((i*3)+j+1)*-1,0);
			}		
		}
		for(i = 0;i < 10;i++)
		{
			app.scr_hensu[4320+i] = 0;
		}
	}
	/// <summary>
	/// Empties a held entry and packs the list, keeping the order of the rest; mode 0 also clears
	/// the record the entry points at.
	/// </summary>
	private void del_have_wep_item(GameLib app, int list_idx, int mode)
	{
		int i;int j;int k;
		
		if(list_idx >= 0 && app.scr_hensu[1860+list_idx] != -1)
		{
			if(mode == 0)
			{
				// Record number 1..150 maps to an offset 0..1192; other numbers, such as shop
				// records, leave storage untouched.
				int addr = (((app.scr_hensu[1860+(list_idx)] >> 8) & 0xff) - 1) * 8;
				if(addr >= 0 && addr < 150*8)
				{
					// Word 0 of -1 marks the record as cleared.
					app.scr_hensu[2040+addr] = -1;
					for(j = 1;j < 8;j++)
					{
						app.scr_hensu[2040+addr+j] = 0;
					}
				}
			}
			app.scr_hensu[1860+list_idx] = -1;
			// Each empty position takes the next later occupied entry by swapping, so occupied
			// entries move up in their original order.
			for(i = list_idx;i < 150;i++)
			{
				if(app.scr_hensu[1860+i] == -1)
				{
					for(j = (i + 1);j < 150;j++)
					{
						if(app.scr_hensu[1860+j] != -1)
						{
							k = app.scr_hensu[1860+i];
							app.scr_hensu[1860+i] = app.scr_hensu[1860+j];
							app.scr_hensu[1860+j] = (short)k;
							break;
						}
					}
				}
			}
		}
	}
	/// <summary>
	/// Mode 0 clears one entry and its record without packing; any other mode only packs the whole
	/// list, so several deletions can be followed by one pack.
	/// </summary>
	private void del_have_wep_item_list(GameLib app, int list_idx, int mode)
	{
		int i;int j;int func_work_2;
		if(mode == 0)
		{
			if(list_idx >= 0 && app.scr_hensu[1860+list_idx] != -1)
			{
				int addr;
				addr = (((app.scr_hensu[1860+(list_idx)] >> 8) & 0xff) - 1) * 8;
				if(addr >= 0 && addr < 150*8)
				{
					app.scr_hensu[2040+addr] = -1;
					for(j = 1;j < 8;j++)
					{
						app.scr_hensu[2040+addr+j] = 0;
					}
				}
				app.scr_hensu[1860+list_idx] = -1;
			}
		}else{
			for(i = 0;i < 150;i++)
			{
				if(app.scr_hensu[1860+i] == -1)
				{
					for(j = (i + 1);j < 150;j++)
					{
						if(app.scr_hensu[1860+j] != -1)
						{
							func_work_2 = app.scr_hensu[1860+i];
							app.scr_hensu[1860+i] = app.scr_hensu[1860+j];
							app.scr_hensu[1860+j] = (short)func_work_2;
							break;
						}
					}
				}
			}
		}
	}
	/// <summary>
	/// Draws up to four slots of record param_idx at x,y, restoring font and colour afterward; rgb
	/// 50 draws in grey. Mode 1 boxes slots 168 px apart with a level-up preview, mode 2 also shows
	/// empty slots, mode 3 boxes without preview, and other modes draw a compact row 74 px apart.
	/// </summary>
	private void wep_option_draw(GameLib app, int x, int y, int param_idx, int mode,int rgb=100)
	{
		int i;int j;
		
		int func_work,func_work_2,func_work_3,func_work_4,func_work_6,func_work_8,func_work_9;
		
		func_work_8 = setFont(0,30);
		func_work_9 = shared_data.now_col;
		__setColor(app,0xffffff);
		if(rgb == 50)
		{
			__setColor(app,0x949494);
		}
		func_work_6 = font_size / 2;
		for(i = 0;i < 4;i++)
		{
			j = get_wep_param(app,param_idx,10+i);
			// Drawing stops at the first slot with type 0 or below (except in mode 2) or type 22,
			// so later slots are never shown.
			if(mode == 2||j > 0)
			{
				if(j != 22)
				{
					func_work_2 = x + (i * 168);
					func_work_3 = y;
					if(mode == 1)
					{
						window_draw(app,func_work_2,func_work_3,160,76,32);
						draw_ptn_sub(app,para_icon_tbl[j-1],func_work_2+48,func_work_3+44,100,100);
						
						__setColor(app,0xffffff);
						if(japan)
						{
							drawString_sub(app,"スロット" + get_str_large_num(app,i+1,1),func_work_2+80,func_work_3+8,1);
						} else {
							drawString_sub(app,"Slot " + get_str_large_num(app,i+1,1),func_work_2+80,func_work_3+8,1);
						}
						
						// Slot values cap at 100, or 25 for types 8 and 21.
						func_work_4 = 100;
						if(j == 8||j == 21)
						{
							func_work_4 = 25;
						}
						
						func_work = get_wep_param(app,param_idx,2+i);
						
						draw_kazu_img(app,func_work,1,func_work_2+100,func_work_3+46,0,1);
						
						// The preview shows how much slot_param_lv would add without passing the
						// cap: value 90 with 15 pending and cap 100 shows 10.
						if(app.slot_param_lv[i] > 0 && func_work < func_work_4)
						{
							if(app.slot_param_lv[i] + func_work > func_work_4)
							{
								func_work = func_work_4 - func_work;
							}else{
								func_work = app.slot_param_lv[i];
							}
							draw_ptn_sub_rgb(app,10,func_work_2+100+14,func_work_3+46,100,100,100,0xffff);
							draw_kazu_img_sub(app,func_work,1,func_work_2+100+42,func_work_3+46,100,100,6,1,0,0,0);
						}
					}else if(mode == 2){
						window_draw(app,func_work_2,func_work_3,160,76,32);
						
						__setColor(app,0xffffff);
						
						if(japan)
						{
							drawString_sub(app,"スロット" + get_str_large_num(app,i+1,1),func_work_2+80,func_work_3+8,1);
						} else {
							drawString_sub(app,"Slot " + get_str_large_num(app,i+1,1),func_work_2+80,func_work_3+8,1);
						}
						if(j > 0)
						{
							draw_ptn_sub(app,para_icon_tbl[j-1],func_work_2+48,func_work_3+44,100,100);
							
							func_work = get_wep_param(app,param_idx,2+i);
							
							draw_kazu_img(app,func_work,1,func_work_2+100,func_work_3+46,0,1);
						}else{
							if(japan)
							{
								drawString_sub(app,"空き",func_work_2+80,func_work_3+8+32,1);
							}else{
								drawString_sub(app,"Empty",func_work_2+80,func_work_3+8+32,1);
							}
						}
					} else if(mode == 3){
						window_draw(app,func_work_2,func_work_3,160,76,32);
						
						__setColor(app,0xffffff);
						
						if(japan)
						{
							drawString_sub(app,"スロット" + get_str_large_num(app,i+1,1),func_work_2+80,func_work_3+8,1);
						} else {
							drawString_sub(app,"Slot " + get_str_large_num(app,i+1,1),func_work_2+80,func_work_3+8,1);
						}
						draw_ptn_sub(app,para_icon_tbl[j-1],func_work_2+48,func_work_3+44,100,100);
						
						func_work = get_wep_param(app,param_idx,2+i);
						draw_kazu_img(app,func_work,1,func_work_2+100,func_work_3+46,0,1);
					}else{
						// Icon index is slot type minus 1, so a type of 0 would index -1; modes 1
						// and 3 do the same.
						draw_ptn_sub2(app,para_icon_tbl[j - 1],x+i*74,y,
									  100,100,0,100,rgb,0,0,0,0,
									  0,0);
						draw_kazu_img(app,get_wep_param(app,param_idx,2+i),1,x+((i*74)+53),y+1,0,1);
					}
				}else{
					break;
				}
			}else{
				break;
			}
		}
		// Restores the colour and font saved at entry.
		__setColor(app,func_work_9);
		setFont(0,func_work_8);
	}
	/// <summary>
	/// Fills shop_item_list with weapons to choose for character chr: 9999 first when item 246 is
	/// held and mode is at least 0, then the equipped weapon as 180+chr, then usable held entries
	/// except sel_list_idx; a negative mode skips chk_wep_slot_lv.
	/// </summary>
	private void wep_list_set2(GameLib app, int chr, int sel_list_idx, int mode)
	{
		int i;int j;
		int ret = 0;
		app.mnuMax = 0;
		
		if(mode >= 0 && get_have_item_num(app,246,0) > 0)
		{
			app.shop_price_list[app.mnuMax] = 0;
			app.shop_item_list[app.mnuMax++] = (short)(9999);
			ret = app.mnuMax;
		}
		if(sel_list_idx < 150 && app.scr_hensu[675 + chr] >= 80 && app.scr_hensu[675 + chr] < 140)
		{
			if(mode < 0 || chk_wep_slot_lv(app,180 + chr,mode,30, sel_list_idx))
			{
				app.shop_price_list[app.mnuMax] = 0;
				app.shop_item_list[app.mnuMax++] = (short)(180 + chr);
				ret = app.mnuMax;
			}
		}
		for(i = 0;i < 150;i++)
		{
			// When sel_list_idx is an equipped index, no held entry is excluded.
			if(sel_list_idx >= 180 || sel_list_idx != i)
			{
				if(app.scr_hensu[1860 + i] != -1)
				{
					if(mode < 0 || chk_wep_slot_lv(app,i,mode,30,sel_list_idx))
					{
						j = (short)(app.scr_hensu[1860+i] & 0xff) + 80;
						if((item_dat_tbl[j][3] & (1 << chr)) != 0)
						{
							app.shop_price_list[app.mnuMax] = 0;
							app.shop_item_list[app.mnuMax++] = (short)i;
						}
					}
				}
			}
		}
		// ret counts the fixed leading entries, so only held entries are sorted.
		wep_sort_list(app,app.shop_item_list,ret,app.mnuMax);
	}
	/// <summary>
	/// Lists the weapons character chr can use in have_item_list: the equipped one first when its
	/// condition row is met, then every held entry whose item_dat_tbl bitmask includes chr.
	/// </summary>
	private void wep_list_set(GameLib app, int chr)
	{
		int i;int id;
		int ret = 0;
		app.have_item_list_max = 0;
		if(app.scr_hensu[675 + chr] >= 80 && app.scr_hensu[675 + chr] < 140)
		{
			if(soubi_wep_chk_tbl[chr][0] == 0 || app.scr_hensu[soubi_wep_chk_tbl[chr][0]] >= soubi_wep_chk_tbl[chr][1])
			{
				app.have_item_list[app.have_item_list_max++] = (short)(180 + chr);
				ret = 1;
			}
		}
		for(i = 0;i < 150;i++)
		{
			if(app.scr_hensu[1860+i] != -1)
			{
				id = (short)(app.scr_hensu[1860 + i] & 0xff) + 80;
				if((item_dat_tbl[id][3] & (1 << chr)) != 0)
				{
					app.have_item_list[app.have_item_list_max++] = (short)i;
				}
			}
		}
		// The equipped entry stays first because sorting starts after it.
		wep_sort_list(app,app.have_item_list,ret,app.have_item_list_max);
	}
	/// <summary>
	/// Sorts list[start_idx..sort_max) in place by weapon id, then within one id by slot count and
	/// word-1 value, both ascending; every entry in that range must be a held index below 150.
	/// </summary>
	private void wep_sort_list(GameLib app, short[] list, int start_idx, int sort_max)
	{
		int 	i,j,k;
		int f;
		int wep_lv;
		int item_num=0;
		
		int item;
		
		int[]	item_no_tbl = new int[150];
		
		List<short>		wait_list = new List<short>(150);
		f = start_idx;
		// Collects the distinct weapon ids, each once.
		while(f < sort_max)
		{
			for(k = 0;k < 150;k++)
			{
				if(k == item_num || item_no_tbl[k] == (short)(app.scr_hensu[1860 + list[f]] & 0xff))
				{
					if(k == item_num)
					{
						item_no_tbl[k] = (short)(app.scr_hensu[1860+list[f]] & 0xff);
						item_num++;
					}
					break;
				}
			}
			f++;
		}
		f = 0;
		// Sorts the distinct ids ascending by pairwise swaps.
		while(f < item_num)
		{
			for(k = (f + 1);k < item_num;k++)
			{
				if(item_no_tbl[f] > item_no_tbl[k])
				{
					j = item_no_tbl[f];
					item_no_tbl[f] = item_no_tbl[k];
					item_no_tbl[k] = j;
				}
			}
			f++;
		}

		
		f = start_idx;
		// Builds wait_list with each id's entries adjacent; the first of an id is appended.
		while(f < sort_max)
		{
			item = (short)(app.scr_hensu[1860 + list[f]] & 0xff);
			
			j = wait_list.FindLastIndex((short list_idx)=>{
				return (short)(app.scr_hensu[1860 + list_idx] & 0xff) == item;
			});
			if(j == -1)
			{
				wait_list.Add(list[f]);
			}else{
				wep_lv = get_wep_slot_num(app,(int)((short)((app.scr_hensu[1860+list[f]] >> 8) & 0xff)));
				k = get_wep_param(app,(int)((short)((app.scr_hensu[1860+list[f]] >> 8) & 0xff)),1);
				int query = wait_list.FindIndex((short list_idx)=>{
					return (short)(app.scr_hensu[1860 + list_idx] & 0xff) == item;
				});
				// Scans the group from its end for the first entry the new one beats (more slots,
				// or equal slots and higher word 1) and inserts after it. With group values 3 and
				// 5, a new 5 goes between them.
				for(i = j;i >= query;i--)
				{
					
					if(wep_lv > get_wep_slot_num(app,(int)((short)((app.scr_hensu[1860+wait_list[i]] >> 8) & 0xff))) ||
					   (wep_lv == get_wep_slot_num(app,(int)((short)((app.scr_hensu[1860+wait_list[i]] >> 8) & 0xff))) &&
					   k > get_wep_param(app,(int)((short)((app.scr_hensu[1860+wait_list[i]] >> 8) & 0xff)),1)))
					{
						wait_list.Insert(i + 1,list[f]);
						break;
					}
				}
				// A new entry that beats none goes to the front of its group.
				if(i < query)
				{
					wait_list.Insert(query,list[f]);
				}
			}
			f++;
		}
		i = 0;
		f = 0;
		// Copies the groups back in ascending id order from start_idx.
		while(f < item_num)
		{
			
			j = wait_list.FindIndex((short list_idx)=>{
				return (short)(app.scr_hensu[1860 + list_idx] & 0xff) == item_no_tbl[f];
			});
			if(j >= 0)
			{
				while(wait_list.Count > j && (short)(app.scr_hensu[1860+wait_list[j]] & 0xff) == item_no_tbl[f])
				{
					list[start_idx + i] = wait_list[j];
					j++;
					i++;
				}
			}
			f++;
		}
	}
	private void custom_item_list_set(GameLib app, int mode)
	{
		app.mnuMax = 0;
		if(mode == 0)
		{
			
		}else if(mode == 1){
			
		}
	}
	/// <summary>
	/// Experience needed for the next level: atk*(KEY_DIR_ANA_ALL+atk/2)*2/100 with integer
	/// division, capped at 999; atk 41 uses atk/2 = 20.
	/// </summary>
	private int get_wep_next_exp(int atk)
	{
		int data = KEY_DIR_ANA_ALL + atk / 2;
		int ret = ((atk*data) * 2) / 100;
		
		if(ret > 999)
		{
			ret = 999;
		}
		return ret;
	}
	/// <summary>
	/// Uses mode 3, base attack plus the record value, without the four per-character extras of
	/// mode 0.
	/// </summary>
	private int get_equ_wep_next_exp(GameLib app, int chr)
	{
		int atk = get_equ_wep_atk(app,chr,3);
		return get_wep_next_exp(atk);
	}
	private int get_equ_wep_next_exp(GameLib app, int chr, int add_lv)
	{
		int atk = get_equ_wep_atk(app,chr,3,add_lv);
		return get_wep_next_exp(atk);
	}
	private int get_have_wep_next_exp(GameLib app, int list_idx)
	{
		int atk = get_have_wep_atk(app,list_idx,3);
		return get_wep_next_exp(atk);
	}
	private int get_have_wep_next_exp(GameLib app, int list_idx,int add_lv)
	{
		int atk = get_have_wep_atk(app,list_idx,3,add_lv);
		return get_wep_next_exp(atk);
	}
	/// <summary>
	/// Mode 1 reports whether the weapon's word-1 value has reached 999; other modes return false.
	/// </summary>
	private bool chk_wep_lv_max(GameLib app, int list_idx, int mode)
	{
		int kind;
		bool ret = false;
		if(list_idx >= 180)
		{
			// Indexes of 180 and above read the equipped record number of character list_idx-180.
			kind = app.scr_hensu[1855+list_idx - 180];
		}else{
				kind = (short)((app.scr_hensu[1860+list_idx]>>8) & 0xff);
		}
		if(mode == 1)
		{
			if(get_wep_param(app,kind,1) >= 999)
			{
				ret = true;
			}
		}else if(mode >= 2 && mode <= 5){
			
		}
		return ret;
	}
}

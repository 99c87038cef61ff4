/*
 * Splits a direction code and speed into x and y components, and adds a character-pair check and a
 * mode-to-button check.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Xml.Serialization;
using UnityStandardAssets.ImageEffects;

public partial class gameSystem
{
	private int muki_spd_x_get(GameLib app, int muki, int spd){
		int res = 0;
		
		switch(muki) {
		case 0:
			res = spd;
			break;
		case 2:
			res = -spd;
			break;
		case 4:
		case 7:
			// Diagonals scale by 49152/65536 = 0.75, so spd 100 gives 75; unlisted codes return 0.
			res = spd * 49152 / 65536;
			break;
		case 5:
		case 6:
			res = -(spd * 49152 / 65536);
			break;
		default:
			break;
		}
		
		return res;
	}
	
	private int muki_spd_y_get(GameLib app, int muki, int spd){
		int res = 0;
		
		switch(muki) {
		case 3:
			res = spd;
			break;
		case 1:
			res = -spd;
			break;
		case 6:
		case 7:
			res = spd * 49152 / 65536;
			break;
		// Code 4 gives positive x but negative y.
		case 4:
		case 5:
			res = -(spd * 49152 / 65536);
			break;
		}
		
		return res;
	}
	
	private int swt_on_off_chr_chk(GameLib app, int talk_id, int bk_talk_id){
		int ret = 0;

		// -1 marks no character; ret becomes 1 only when image numbers 124 and 125 meet at the
		// same x and y, in either order.
		if (talk_id != -1 && bk_talk_id != -1) {
			if ((app.gchr_image_num[talk_id] == 124 && app.gchr_image_num[bk_talk_id] == 125)
				|| (app.gchr_image_num[talk_id] == 125 && app.gchr_image_num[bk_talk_id] == 124)) {
				if (app.gchr_x[talk_id] == app.gchr_x[bk_talk_id] && app.gchr_y[talk_id] == app.gchr_y[bk_talk_id]) {
					ret = 1;
				}
			}
		}

		return ret;
	}
	
	private bool hp_history_btn_chk(int mode) {
		bool result = false;
		// Any mode other than 0, 1 or 2 returns false.
		if (mode == 0) {
			result = Input_GetButtonDown(8);
		} else if (mode == 1) {
			result = Input_GetButtonDown(9);
		} else if (mode == 2) {
			result = Input_GetButtonDown(5);
		}
		return result;
	}
}

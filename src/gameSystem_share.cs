using UnityEngine;
using System;

/// <summary>
/// Share (post) and reward requests: the game's state machines behind twitter_req_stat and
/// reward_req_stat. What is handed to an outside service goes to the stand-ins Share.Post and
/// Reward.Request (stubs/Services.cs); a device without the service answers false, and the
/// request ends with a "not available" dialog where the player asked for it.
/// </summary>
public partial class gameSystem
{
	/// <summary>
	/// Post texts by request mode: 0 the field menu share button, 1 / 2 a rare / super rare from
	/// the gacha, 4..7 the achievements flagged in scr_flg[223..226] (each posted once, then marked
	/// in sys_save[77..80]).
	/// </summary>
	private string[] twitter_msg_tbl = {
		"冒険を楽しんでいます！",
		"ガチャでレアを手に入れました！",
		"ガチャで超レアを手に入れました！",
		"",
		"実績を達成しました！（１）",
		"実績を達成しました！（２）",
		"実績を達成しました！（３）",
		"実績を達成しました！（４）",
	};
	private string[] e_twitter_msg_tbl = {
		"Enjoying my adventure!",
		"Got a rare from the gacha!",
		"Got a super rare from the gacha!",
		"",
		"Achievement unlocked! (1)",
		"Achievement unlocked! (2)",
		"Achievement unlocked! (3)",
		"Achievement unlocked! (4)",
	};

	/// <summary>Starts a post request of the given mode, unless one is already running.</summary>
	private void twitter_req(GameLib app, int mode)
	{
		if (twitter_req_stat != 0) {
			return;
		}
		twitter_req_mode = mode;
		twitter_req_stat = 1;
		twitter_req_time = 0;
		twitter_sel_idx = 0;
	}

	/// <summary>
	/// Runs the post request, one step per frame: 1 hands the text to the share service,
	/// 2 records an achievement post as done, 3 tells the player the service is not available (only
	/// for the share button; automatic posts end quietly and are tried again later). A back key
	/// press while a request runs arrives as soft key 1 and cancels it.
	/// </summary>
	private void twitter_ctrl(GameLib app)
	{
		twitter_req_time++;
		switch (twitter_req_stat) {
		case 1:
			if ((app.joyTrg & _KEY_DIR_SOFT1) != 0) {
				twitter_req_stat = 0;
				break;
			}
			string text = "";
			if (twitter_req_mode >= 0 && twitter_req_mode < twitter_msg_tbl.Length) {
				text = japan ? twitter_msg_tbl[twitter_req_mode] : e_twitter_msg_tbl[twitter_req_mode];
			}
			twitter_req_stat = Share.Post(text) ? 2 : 3;
			break;
		case 2:
			if (twitter_req_mode >= 4 && twitter_req_mode <= 7) {
				app.sys_save[77 + twitter_req_mode - 4] = 1;
				data_idx_save(app, app.sys_save, 0, 0, 356);
			}
			twitter_req_stat = 0;
			break;
		case 3:
			if (twitter_req_mode == 0 && app.dialogFlg == 0) {
				dialog(app, japan ? "この端末では投稿機能を利用できません。" : "Posting is not available on this device.");
			}
			twitter_req_stat = 0;
			break;
		default:
			twitter_req_stat = 0;
			break;
		}
	}

	/// <summary>
	/// Starts a reward request, unless one is already running: the daily present of the field menu,
	/// or with app.tbox_reward set the opening of a treasure chest without keys.
	/// </summary>
	private void reward_req(GameLib app)
	{
		if (reward_req_stat != 0) {
			return;
		}
		reward_req_stat = 1;
		reward_req_time = 0;
		reward_sel_idx = 0;
	}

	/// <summary>
	/// Runs the reward request, one step per frame: 1 asks the reward service, 2 gives the reward
	/// (the chest opens without using keys, or one daily present: a stamp, at most 6 a day),
	/// 3 tells the player rewards are not available and releases the chest dialog.
	/// </summary>
	private void reward_ctrl(GameLib app)
	{
		reward_req_time++;
		switch (reward_req_stat) {
		case 1:
			reward_req_stat = Reward.Request(app.tbox_reward ? "tbox" : "daily_bonus") ? 2 : 3;
			break;
		case 2:
			if (app.tbox_reward) {
				app.tbox_rewardCheck = true;
				tbox_OpenBox(app);
				app.tbox_dialogFlg = 2;
				app.tbox_rewardErrFlg = false;
			} else if (app.sys_save[194] < 6) {
				app.sys_save[194]++;
				daily_stamp_add(app);
				data_idx_save(app, app.sys_save, 0, 0, 356);
			}
			reward_req_stat = 0;
			break;
		case 3:
			if (app.tbox_reward) {
				app.tbox_reward = false;
				app.tbox_rewardErrFlg = false;
			}
			if (app.dialogFlg == 0) {
				dialog(app, japan ? "現在、報酬を受け取ることができません。" : "Rewards are not available right now.");
			}
			reward_req_stat = 0;
			break;
		default:
			reward_req_stat = 0;
			break;
		}
	}

	/// <summary>
	/// Daily present check at title start: on a new day (UTC, counted in days and kept in
	/// sys_save[195..198]) the count of presents received today, sys_save[194], starts again from 0.
	/// While the device clock is flagged unreliable (utc_time_err) the presents are not offered.
	/// </summary>
	private void reward_daily_bonus_chk(GameLib app)
	{
		reward_daily_bonus_err = utc_time_err;
		if (reward_daily_bonus_err) {
			return;
		}
		int today = (int)(DateTime.UtcNow - new DateTime(2000, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalDays;
		int last = bdat_get(app, app.sys_save, 195, 4);
		if (today != last) {
			app.sys_save[194] = 0;
			bdat_set(app, app.sys_save, 195, today, 4);
			data_idx_save(app, app.sys_save, 0, 0, 356);
		}
	}
}

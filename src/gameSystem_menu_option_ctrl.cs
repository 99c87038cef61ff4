/*
 * Runs the options screen. menu_option_init resets cursor, paging and EULA-button state, then
 * either registers menu_option_ctrl as a menu handler or, when entered from the title, sets gamPha
 * instead. Each frame menu_option_ctrl first lets ctrlButtonEula take the EULA key. It then
 * handles page flicks and touches, cursor moves, volume bars and value cycling, writes results
 * into app.sys_save and stores them with data_idx_save. The three tables turn a screen row into a
 * save slot and a value count. drawButtonEula and menu_time_gold_draw draw the EULA button and the
 * play-time and totals windows, either live or from a stored save record.
 */
using UnityEngine;

public partial class gameSystem
{
	// Options, one entry per option number: the sys_save slot (-1: none), the number of values, and
	// the option numbers in screen order (row 3 difficulty, rows 5/6 volumes, row 8 movement, row 9 more
	// settings). The volume rows are options 0 and 1, the sound channels snd_vol_chg_idx takes.
	short[]				sys_sav_tbl = { 2, 26, 45, 25, 31, 6, 22, 55, 28, -1 };
	/// <summary>
	/// Value counts are indexed by option number. Cycling in menu_option_ctrl keeps values in
	/// 0..count-1, so the two 101 entries give the volume rows the range 0..100 that the clamps
	/// there expect. The entry of 1 always wraps back to 0.
	/// </summary>
	sbyte[]				opt_idx_cnt = { 101, 101, 2, 4, 2, 3, 2, 2, 4, 1 };
	sbyte[]				opt_dat_idx = { 5, 6, 2, 3, 4, 0, 1, 7, 8, 9 };
	/// <summary>
	/// Text used when japan is set; e_eula_pp_str is used otherwise. In this file only element 0 is
	/// read, as the EULA button label and for its width.
	/// </summary>
	private string[] eula_pp_str = {
		"EULA",
		"End-User License Agreement (“ EULA ”)",
		"Please read this EULA carefully before clicking the \"I Agree\" button.\nBy clicking on the \"I Agree\" button, you indicate that you have read this EULA on behalf of yourself and on behalf of any system administrator or designee of the end user.\nIf you do not have authority to bind the end user to the terms of this EULA, you should obtain the appropriate acceptance of this EULA from the appropriate individual or group within the end user’s company. This EULA shall not take effect unless either you or the person that obtains your acceptance of this EULA has the legal authority to agree to the terms of this EULA on the end user’s behalf.",
		"1.	Applications.",
		"1.1	License. Garvetra Corporation (“ Garvetra ”) hereby grants to the end user and the end user accepts a non-exclusive, non-transferable license, without right of sub-license, to (i) install the executable software for the application(s) (the “ Application ”), (ii) access the executable software that is stored on a central server for access by multiple concurrent users, and/or (iii) internally use the user documentation that accompanies the Application.",
		"1.2	License Usage. The end user must purchase an individual user license for each individual authorized to use the Application. That license cannot be shared or used concurrently by different individuals. The end user may replace the individual to whom part or all of the Application has been licensed providing that:",
		"a. The end user deletes the Application from the computer or computers of the person being replaced; and",
		"b. The end user replaces all such individuals with individuals who are full time employees, consultants, suppliers and/or agents of the end user or its affiliates and who are authorized bynthis EULA to access and/or use the Application.",
		"1.3	Usage Restrictions. The licensor retains all ownership, copyright, trade secret, proprietary and other rights in the Application. The end user must not, and must not allow any third party to, do any of the following:",
		"a. Except as permitted by law despite this limitation, reverse engineer, decompile, disassemble or otherwise attempt to discover the source code, underlying algorithm or file layout of the Application;",
		"b. Decode or reverse engineer, in whole or in part, any applets or any other keys or algorithms used in the processing of any data files;",
		"c. Modify any portion of the Application without Garvetra’s prior written consent saved for the normal function of the Application; and/or",
		"d. Distribute, sell, rent, lease, transfer, assign, time share or sub-license, use or share the Application, or otherwise permit any other person to use or access the Application except as permitted by this EULA.",
		"1.4	Backup Copies. Nothing in this EULA prevents you from making copies of the Application as may be necessary for backup and archival purposes.",
		"2.	Data.",
		"2.1	Customer Data. In connection with the end user’s use of the Application the end user may provide data and information, including but not limited to customer documentation, which may be confidential to and proprietary to the end user (“ Customer Data ”); provided that the Customer Data is not pornographic, obscene, fraudulent, slanderous, political sensitive, inflammatory, unlawful, harmful, threatening, abusive or otherwise objectionable or encouraging the use and/or creation of such content or conduct that would be a criminal offence or give rise to civil liability (“ Content Standards ”), as solely determined by Garvetra.",
		"2.2	Ownership of Customer Data. The end user acknowledges and agrees that all right, title and interest in and to any and all Customer Data will at all times remain the sole and exclusive property of the end user.",
		"2.3	Access to Customer Data. If the level of the end user’s license in respect to the Application provides visibility of the Customer Data the end user may from time to time request information and data in various tabular and chart formats, including but not limited to, aggregated reports pertaining to the Customer Data.",
		"2.3.1	Such information and data may include:",
		"a.	Application usage information, which may include but is not limited to data regarding the number of searches conducted, number of players, markets and languages that use the Application; and/or",
		"b.	Player information, which may include but is not limited to age, gender, race, preferred computer language, salutation, player source, and such other information as may be collected by Garvetra from time to time.",
		"2.3.2	Garvetra may also gather and use aggregated, non-Personally Identifiable information, which by itself does not identify any specific individual and which may include, but is not limited to, IP information. This NON-Personally Identifiable information may be shared with third parties.",
		"3.	Applicable Law.",
		"3.1	The respective user and Garvetra hereby:",
		"a. agrees that the use of internet information and communications services (“ internet service ”) is governed by this EULA and all applicable laws;",
		"b.	comply with Garvetra’s Console’s Code of Conduct for the Application (if any). Notwithstanding the foregoing, Garvetra reserves the right to modify the supplementary Garvetra Console’s Code of Conduct for Players, the Content Standards for the Customer Data, and this EULA, at any time without prior notice or liability to the respective user of the Application.",
		"4.	Warranty, Disclaimers and Remedies.",
		"4.1	Error Free. Garvetra strive to constantly improve the Application for the end user, but there are no guarantees that the Application \r\nwill be without errors. IN THE ABSENCE OF A WRITTEN AGREEMENT BETWEEN Garvetra AND THE END USER TO THE CONTRARY, THE APPLICATION IS PROVIDED “AS IS” WITH ALL FAULTS. TO THE FULLEST EXTENT PERMISSIBLE PURSUANT TO APPLICABLE LAW, Garvetra DISCLAIMS ALL WARRANTIES UNDER APPLICABLE LAW, EITHER EXPRESS OR IMPLIED (INCLUDING, WITHOUT LIMITATION, THE IMPLIED WARRANTIES OF MERCHANTABILITY, FITNESS FOR A PARTICULAR PURPOSE, TITLE, NON-INFRINGEMENT, ACCURACY, OR THAT THE USE OF THE APPLICATION WILL BE UNINTERRUPTED AND/OR ERROR FREE) WITH REGARD TO THE APPLICATION AND THE USER DOCUMENTATION.",
		"4.2	NOTWITHSTANDING ANYTHING TO THE CONTRARY, THE END USER UNDERSTANDS AND AGREES THAT THE APPLICATIONS MAY NOT:",
		"a.	BE ABLE TO BE ACCESSED OR FUNCTION PROPERLY ON ANY OR ALL OPERATING SYSTEMS OR INFRASTRUCTURE; OR",
		"b.	OPERATE WITHOUT TECHNICAL OUTAGES.",
		"4.3	THE END USER ACKNOWLEDGES AND AGREES THAT Garvetra AND GARVETRA AFFILIATES WILL NOT, IN THE NORMAL COURSE OF OPERATION, HAVE ANY ABILITY TO VIEW THE CUSTOMER DATA. TO THE EXTENT GARVETRA DOES VIEW THE CUSTOMER DATA, THE END USER ACKNOWLEDGES AND AGREES THAT Garvetra HAS THE RIGHT TO DERIVE DATA AND INFORMATION, INCLUDING, BUT NOT LIMITED TO, AGGREGATED DATA REPORTS PERTAINING TO THE CUSTOMER DATA. Garvetra AND/OR Garvetra AFFILIATES MAY BILL FOR ADDITIONAL FEES IF THE END USER REQUESTS GARVETRA ASSISTANCE WITH TROUBLESHOOTING VIEWING",
		"4.4	Garvetra AND Garvetra AFFILIATES MAY FROM TIME TO TIME AND IN ITS SOLE DISCRETION, REMOTELY ACCESS THE END USER’S COMPUTER ENVIRONMENT OVER THE INTERNET WHICH MAY INCLUDE CUSTOMER DATA, BY WAY OF A TECHNICAL TOOL SUCH AS, BUT NOT LIMITED TO, REMOTE DESKTOP CONNECTION TO DESKTOPS OR SERVERS IN ORDER TO PROVIDE TECHNICAL ASSISTANCE FOR THE APPLICATION, WITH THE END USER’S EXPRESSED CONSENT.",
		"5.	Limitation of Liability. In the absence of a written agreement between Garvetra and the end user to the contrary, Garvetra AND GARVETRA AFFILIATES ARE NOT RESPONSIBLE FOR ANY DIRECT, INDIRECT, PUNITIVE, SPECIAL, EXEMPLARY, INCIDENTAL OR CONSEQUENTIAL, OR ANY OTHER DAMAGES WHATSOEVER, INCLUDING, BUT NOT LIMITED TO, DAMAGES FOR LOSS OF PROFITS, ARISING OUT OF THE USE OR INABILITY TO USE THE APPLICATION OR THE USER DOCUMENTATION OR ANY CUSTOMER DATA, EVEN IF Garvetra AND/OR THE GARVETRA AFFILIATE, AS THE CASE MAY BE, HAVE BEEN ADVISED OF THE POSSIBILITY OF SUCH DAMAGES OR IF Garvetra AND/OR THE GARVETRA AFFILIATE, AS THE CASE MAY BE, KNEW OR SHOULD HAVE KNOWN OF THE POSSIBILITY OF THOSE DAMAGES.",
		"6.	Termination of the EULA.",
		"6.1	The end user shall be responsible for surrendering to Garvetra or for destroying (at Garvetra’s instruction) on the termination of this EULA:",
		"a. The Application and all copies of any part of the Application held by the end user or any other person to whom the end user has supplied them in accordance with this EULA;",
		"b. The end user’s copies of any confidential information belonging to Garvetra or disclosed to the end user (with the prior written consent of Garvetra) for the purpose of the EULA.",
		"6.2	Upon termination of this EULA for any reason, the end user will immediately stop all use of the Application and will promptly return all copies of the user documentation and any other Garvetra Confidential Information (as defined below) to Garvetra.",
		"6.3	The end user may also cancel this EULA at any time by deleting the Application from its computer and by returning all copies of the user documentation, if any.",
		"7.	Miscellaneous.",
		"7.1	Entire Agreement. In the absence of a written agreement between Garvetra and the end user to the contrary, this EULA and the platform’s usage terms and conditions and privacy policy constitute the entire agreement between the parties relating to its subject matter (excluding any written agreement between Garvetra and the end user for the purchase of the Application to the extent that there is any inconsistency between the terms of such agreement and the terms of this EULA, the terms of such agreement shall prevail).",
		"7.2	Governing law. In the absence of a written agreement between Garvetra and the end user to the contrary, this EULA shall be governed by and construed in accordance with the laws of Japan (without giving effect to any conflict of law principles that require the application of the law of a different jurisdiction) and shall be subject to the exclusive jurisdiction of the competent Japanese courts. Both Garvetra and the end user agree to submit to the personal jurisdiction of the Tokyo District Court, Japan.",
		"7.3	Severability. The parties agree that if any provision is found by any competent tribunal to be unenforceable in any circumstances, this shall not affect the enforceability of any other provision of this EULA, or (without prejudice to a party’s right to indemnity under this EULA) the application of that provision in any other circumstances.",
		"7.4	Third Party Rights. No third party is entitled to enforce any term of this EULA.",
		"7.5	Execution Of Agreement In Writing. In the absence of a written agreement between Garvetra and the end user to the contrary, the submission of this EULA for approval by the end user and receipt of the executed copy of this EULA by Garvetra is not an offer to license the Products by Garvetra. ACCEPTED AND AGREED:"
	};

	/// <summary>
	/// Counterpart of eula_pp_str, chosen when japan is false. Only element 0 is read here, so the
	/// two arrays may differ in length.
	/// </summary>
	private string[] e_eula_pp_str = {
		"EULA",
		"End-User License Agreement (“EULA”)",
		"Please read this EULA carefully before clicking the \"I Agree\" button.\nBy clicking on the \"I Agree\" button, you indicate that you have read this EULA on behalf of yourself and on behalf of any system administrator or designee of the end user.\nIf you do not have authority to bind the end user to the terms of this EULA, you should obtain the appropriate acceptance of this EULA from the appropriate individual or group within the end user’s company. This EULA shall not take effect unless either you or the person that obtains your acceptance of this EULA has the legal authority to agree to the terms of this EULA on the end user’s behalf.",
		"1. Applications.",
		"1.1 License. Garvetra Corporation (“Garvetra”) hereby grants to the end user and the end user accepts a non-exclusive, non-transferable license, without right of sub-license, to (i) install the executable software for the application(s) (the “Application”), (ii) access the executable software that is stored on a central server for access by multiple concurrent users, and/or (iii) internally use the user documentation that accompanies the Application.",
		"1.2 License Usage. The end user must purchase an individual user license for each individual authorized to use the Application. That license cannot be shared or used concurrently by different individuals. The end user may replace the individual to whom part or all of the Application has been licensed providing that:",
		"a. The end user deletes the Application from the computer or computers of the person being replaced; and",
		"b. The end user replaces all such individuals with individuals who are full time employees, consultants, suppliers and/or agents of the end user or its affiliates and who are authorized by this EULA to access and/or use the Application.",
		"1.3 Usage Restrictions. The licensor retains all ownership, copyright, trade secret, proprietary and other rights in the Application. The end user must not, and must not allow any third party to, do any of the following:",
		"a. Except as permitted by law despite this limitation, reverse engineer, decompile, disassemble or otherwise attempt to discover the source code, underlying algorithm or file layout of the Application;",
		"b. Decode or reverse engineer, in whole or in part, any applets or any other keys or algorithms used in the processing of any data files;",
		"c. Modify any portion of the Application without Garvetra’s prior written consent saved for the normal function of the Application; and/or",
		"d. Distribute, sell, rent, lease, transfer, assign, time share or sub-license, use or share the Application, or otherwise permit any other person to use or access the Application except as permitted by this EULA.",
		"1.4 Backup Copies. Nothing in this EULA prevents you from making copies of the Application as may be necessary for backup and archival purposes.",
		"2. Data.",
		"2.1 Customer Data. In connection with the end user’s use of the Application the end user may provide data and information, including but not limited to customer documentation, which may be confidential to and proprietary to the end user (“Customer Data”); provided that the Customer Data is not pornographic, obscene, fraudulent, slanderous, political sensitive, inflammatory, unlawful, harmful, threatening, abusive or otherwise objectionable or encouraging the use and/or creation of such content or conduct that would be a criminal offence or give rise to civil liability (“Content Standards”), as solely determined by Garvetra.",
		"2.2 Ownership of Customer Data. The end user acknowledges and agrees that all right, title and interest in and to any and all Customer Data will at all times remain the sole and exclusive property of the end user.",
		"2.3 Access to Customer Data. If the level of the end user’s license in respect to the Application provides visibility of the Customer Data the end user may from time to time request information and data in various tabular and chart formats, including but not limited to, aggregated reports pertaining to the Customer Data.",
		"2.3.1 Such information and data may include:",
		"a. Application usage information, which may include but is not limited to data regarding the number of searches conducted, number of players, markets and languages that use the Application; and/or",
		"b. Player information, which may include but is not limited to age, gender, race, preferred computer language, salutation, player source, and such other information as may be collected by Garvetra from time to time.",
		"2.3.2 Garvetra may also gather and use aggregated, non-Personally Identifiable information, which by itself does not identify any specific individual and which may include, but is not limited to, IP information. This NON-Personally Identifiable information may be shared with third parties.",
		"3. Applicable Law.",
		"3.1 The respective user and Garvetra hereby:",
		"a. agrees that the use of internet information and communications services (“internet service”) is governed by this EULA and all applicable laws;",
		"b. comply with Garvetra’s Console’s Code of Conduct for the Application (if any). Notwithstanding the foregoing, Garvetra reserves the right to modify the supplementary Garvetra Console’s Code of Conduct for Players, the Content Standards for the Customer Data, and this EULA, at any time without prior notice or liability to the respective user of the Application.",
		"4. Warranty, Disclaimers and Remedies.",
		"4.1 Error Free. Garvetra strive to constantly improve the Application for the end user, but there are no guarantees that the Application will be without errors. IN THE ABSENCE OF A WRITTEN AGREEMENT BETWEEN Garvetra AND THE END USER TO THE CONTRARY, THE APPLICATION IS PROVIDED “AS IS” WITH ALL FAULTS. TO THE FULLEST EXTENT PERMISSIBLE PURSUANT TO APPLICABLE LAW, Garvetra DISCLAIMS ALL WARRANTIES UNDER APPLICABLE LAW, EITHER EXPRESS OR IMPLIED (INCLUDING, WITHOUT LIMITATION, THE IMPLIED WARRANTIES OF MERCHANTABILITY, FITNESS FOR A PARTICULAR PURPOSE, TITLE, NON-INFRINGEMENT, ACCURACY, OR THAT THE USE OF THE APPLICATION WILL BE UNINTERRUPTED AND/OR ERROR FREE) WITH REGARD TO THE APPLICATION AND THE USER DOCUMENTATION.",
		"4.2 NOTWITHSTANDING ANYTHING TO THE CONTRARY, THE END USER UNDERSTANDS AND AGREES THAT THE APPLICATIONS MAY NOT:",
		"a. BE ABLE TO BE ACCESSED OR FUNCTION PROPERLY ON ANY OR ALL OPERATING SYSTEMS OR INFRASTRUCTURE; OR",
		"b. OPERATE WITHOUT TECHNICAL OUTAGES.",
		"4.3 THE END USER ACKNOWLEDGES AND AGREES THAT Garvetra AND GARVETRA AFFILIATES WILL NOT, IN THE NORMAL COURSE OF OPERATION, HAVE ANY ABILITY TO VIEW THE CUSTOMER DATA. TO THE EXTENT GARVETRA DOES VIEW THE CUSTOMER DATA, THE END USER ACKNOWLEDGES AND AGREES THAT Garvetra HAS THE RIGHT TO DERIVE DATA AND INFORMATION, INCLUDING, BUT NOT LIMITED TO, AGGREGATED DATA REPORTS PERTAINING TO THE CUSTOMER DATA. Garvetra AND/OR Garvetra AFFILIATES MAY BILL FOR ADDITIONAL FEES IF THE END USER REQUESTS GARVETRA ASSISTANCE WITH TROUBLESHOOTING VIEWING",
		"4.4 Garvetra AND Garvetra AFFILIATES MAY FROM TIME TO TIME AND IN ITS SOLE DISCRETION, REMOTELY ACCESS THE END USER’S COMPUTER ENVIRONMENT OVER THE INTERNET WHICH MAY INCLUDE CUSTOMER DATA, BY WAY OF A TECHNICAL TOOL SUCH AS, BUT NOT LIMITED TO, REMOTE DESKTOP CONNECTION TO DESKTOPS OR SERVERS IN ORDER TO PROVIDE TECHNICAL ASSISTANCE FOR THE APPLICATION, WITH THE END USER’S EXPRESSED CONSENT.",
		"5. Limitation of Liability. In the absence of a written agreement between Garvetra and the end user to the contrary, Garvetra AND GARVETRA AFFILIATES ARE NOT RESPONSIBLE FOR ANY DIRECT, INDIRECT, PUNITIVE, SPECIAL, EXEMPLARY, INCIDENTAL OR CONSEQUENTIAL, OR ANY OTHER DAMAGES WHATSOEVER, INCLUDING, BUT NOT LIMITED TO, DAMAGES FOR LOSS OF PROFITS, ARISING OUT OF THE USE OR INABILITY TO USE THE APPLICATION OR THE USER DOCUMENTATION OR ANY CUSTOMER DATA, EVEN IF Garvetra AND/OR THE GARVETRA AFFILIATE, AS THE CASE MAY BE, HAVE BEEN ADVISED OF THE POSSIBILITY OF SUCH DAMAGES OR IF Garvetra AND/OR THE GARVETRA AFFILIATE, AS THE CASE MAY BE, KNEW OR SHOULD HAVE KNOWN OF THE POSSIBILITY OF THOSE DAMAGES.",
		"6. Termination of the EULA.",
		"6.1 The end user shall be responsible for surrendering to Garvetra or for destroying (at Garvetra’s instruction) on the termination of this EULA:",
		"a. The Application and all copies of any part of the Application held by the end user or any other person to whom the end user has supplied them in accordance with this EULA;",
		"b. The end user’s copies of any confidential information belonging to Garvetra or disclosed to the end user (with the prior written consent of Garvetra) for the purpose of the EULA.",
		"6.2 Upon termination of this EULA for any reason, the end user will immediately stop all use of the Application and will promptly return all copies of the user documentation and any other Garvetra Confidential Information (as defined below) to Garvetra.",
		"6.3 The end user may also cancel this EULA at any time by deleting the Application from its computer and by returning all copies of the user documentation, if any.",
		"7. Miscellaneous.",
		"7.1 Entire Agreement. In the absence of a written agreement between Garvetra and the end user to the contrary, this EULA and the platform’s usage terms and conditions and privacy policy constitute the entire agreement between the parties relating to its subject matter (excluding any written agreement between Garvetra and the end user for the purchase of the Application to the extent that there is any inconsistency between the terms of such agreement and the terms of this EULA, the terms of such agreement shall prevail).",
		"7.2 Governing law. In the absence of a written agreement between Garvetra and the end user to the contrary, this EULA shall be governed by and construed in accordance with the laws of Japan (without giving effect to any conflict of law principles that require the application of the law of a different jurisdiction) and shall be subject to the exclusive jurisdiction of the competent Japanese courts. Both Garvetra and the end user agree to submit to the personal jurisdiction of the Tokyo District Court, Japan.",
		"7.3 Severability. The parties agree that if any provision is found by any competent tribunal to be unenforceable in any circumstances, this shall not affect the enforceability of any other provision of this EULA, or (without prejudice to a party’s right to indemnity under this EULA) the application of that provision in any other circumstances.",
		"7.4 Third Party Rights. No third party is entitled to enforce any term of this EULA.",
		"7.5 Execution Of Agreement In Writing. In the absence of a written agreement between Garvetra and the end user to the contrary, the submission of this EULA for approval by the end user and receipt of the executed copy of this EULA by Garvetra is not an offer to license the Products by Garvetra.",
		"\r\nACCEPTED AND AGREED:",
		"Please either sign below and fax to Garvetra to the number noted above, or click “I Agree” below for Garvetra’s approval and acceptance.",
		"©2014 GARVETRA Corporation. All rights reserved. – Released June 2014"
	};


	/// <summary>
	/// Draws five framed windows in one row, offset from x and all at y. Mode 1 shows placeholder
	/// time and zero totals, mode 2 and above read save record sav_tmp_dat[mode-2], and any other
	/// mode reads live game state.
	/// </summary>
	void menu_time_gold_draw(GameLib app, int x, int y, int mode)
	{
		// fsize is derived but never read afterwards. max keeps what setFont returned so the font
		// can be set back to it before returning.
		int i, j, k, work, fsize, max;
		long play_time;

		// Mode 1 sets hours, minutes and seconds to -1. The i == -1 checks below then draw
		// placeholder pattern 283 instead of digits for all three fields, because only i is
		// tested.
		if(mode == 1){
			work = -1;
			j = work;
			i = work;
			play_time = work;
		}else if(mode >= 2){
			// A save record keeps hours whole in word 2 and packs minutes into bits 8..15 and
			// seconds into bits 0..7 of word 3. For example, word 3 = 0x0A05 gives 10 minutes and
			// 5 seconds.
			i = app.sav_tmp_dat[mode-2][2];
			j = (app.sav_tmp_dat[mode-2][3] >> 8) & 0xFF;
			play_time = app.sav_tmp_dat[mode-2][3] & 0xFF;
		} else {
			// Live time arrives in milliseconds and is split by integer division. For example,
			// 3,725,000 ms gives 3725 s, so 1 hour with 125 s left, so 2 minutes and 5 seconds.
			play_time = now_get_game_time(app);
			play_time /= 1000;
			i = (int)(play_time / 3600);
			play_time %= 3600;
			j = (int)(play_time / 60);
			play_time %= 60;
		}
		// Time window: every digit group is placed relative to the right edge at work+196. Seconds
		// sit at that edge, minutes 51 px left of it and hours 102 px left, with pattern 155
		// separators at 34 and 85.
		work = x+716;
		window_draw(app, work, y, 236, 60, 1, 2, 100, 100);
		draw_ptn(app, 17, work+22, y+(14));
		__setColor(app, 0xFFFFFF);
		max = setFont(0,24);
		fsize = max/2-1;
		if(i == -1){
			// Placeholders step 17 px apart. Three are drawn for hours, at offsets 102, 119 and
			// 136, and two each for minutes and seconds, matching the offsets of the digits they
			// replace.
			for(k = 0; k < 3; k++){
				draw_ptn(app, 283, work+196-17*(6+k), y+(20));
			}
		} else {
			draw_kazu_img(app, i, 2, work+196-(102), y+(20), 0, 0, 0);
		}
		draw_ptn(app, 155, work+196-(85), y+(20));
		if(i == -1){
			for(k = 0; k < 2; k++){
				draw_ptn(app, 283, work+196-17*(3+k), y+(20));
			}
		} else {
			draw_kazu_img(app, j, 2, work+196-(51), y+(20), 0, 0, 0);
		}
		draw_ptn(app, 155, work+196-(34), y+(20));
		if(i == -1){
			for(k = 0; k < 2; k++){
				draw_ptn(app, 283, work+196-17*k, y+(20));
			}
		} else {
			draw_kazu_img(app, play_time, 2, work+196, y+(20), 0, 0, 0);
		}
		// Window at x+8. Mode 1 shows 0, a save record joins two 16-bit words, and live mode reads
		// script variable 469.
		work = x+8;
		window_draw(app, work, y, 220, 60, 1, 2, 100, 100);
		draw_ptn(app, 190, work+22, y+(16));
		if(mode == 1){
			draw_kazu_img(app, 0, 1, work+208-28, y+(20), 0, 0, 0);	/* 6 */
		}else if(mode >= 2){
			// Word 7 is the high half and word 6 the low half of a 32-bit value. & binds tighter
			// than |, so each half is masked before being combined; for example, words 7 = 1 and 6
			// = 5 give 65541.
			draw_kazu_img(app, (app.sav_tmp_dat[mode-2][7] & 0xFFFF) << 16 | app.sav_tmp_dat[mode-2][6] & 0xFFFF,
						  1, work+208-28, y+(20), 0, 0, 0);	/* 6 */
		} else {
			draw_kazu_img(app, sint_get(app, app.scr_hensu, 469), 1, work+208-28, y+(20), 0, 0, 0);	/* 6 */
		}
		work = x+414;
		window_draw(app, work, y, 160, 60, 1, 2, 100, 100);
		draw_ptn(app, 192, work+18, y+(16));
		// This window reads kakin_dat_get in every mode, so a save record preview still shows the
		// current value rather than one stored in the record.
		draw_kazu_img(app, kakin_dat_get(app), 1, work+152-30, y+(20), 0, 0, 0);			/* 7 */
		work = x+242;
		window_draw(app, work, y, 158, 60, 1, 2, 100, 100);
		draw_ptn(app, 191, work+22, y+(16));
		if(mode == 1) {
			draw_kazu_img(app, 0, 1, work+153-30, y+(20), 0, 0, 0);				/* 7 */
		}else if(mode >= 2) {
			// Same 16+16 joining as the x+8 window, using words 126 (high) and 125 (low) of the
			// record. Live mode reads script variable 416.
			draw_kazu_img(app, (app.sav_tmp_dat[mode-2][126] & 0xFFFF) << 16 | app.sav_tmp_dat[mode-2][125] & 0xFFFF,
						  1, work+153-30, y+(20), 0, 0, 0);	/* 7 */
		} else {
			draw_kazu_img(app, sint_get(app, app.scr_hensu, 416), 1, work+153-30, y+(20), 0, 0, 0);	/* 7 */
		}
		work = x+588;
		window_draw(app, work, y, 114, 60, 1, 2, 100, 100);
		draw_ptn(app, 207, work+18, y+(20));
		// Mode 1 does not reach the save-record branch, so the placeholder preview still shows the
		// live count of item 242.
		if(mode >= 2){
			draw_kazu_img(app, app.sav_tmp_dat[mode-2][107] & 0xFFFF, 1, work+76, y+(20), 0, 0, 0); /* 6 */
		} else {
			draw_kazu_img(app, get_have_item_num(app, 242, 0), 1, work+76, y+(20), 0, 0, 0); /* 6 */
		}
		// Both paths restore the font size and return, so mode -1 ends the same way as every other
		// mode.
		if(mode == -1){
			setFont(0, max);
			return;
		}
		setFont(0, max);
		return;
	}

	/// <summary>
	/// Must run before ctrlButtonEula or drawButtonEula are used. A zero wait lets the button be
	/// drawn and pressed, and keyButtonEula sets which key bit activates it.
	/// </summary>
	void initButtonEula(GameLib app)
	{
		eula_wait = 0;
		keyButtonEula = KEY_DIR_13;
	}

	/// <summary>
	/// True while the 8-frame cooldown started by opening the EULA is still counting down.
	/// </summary>
	bool isActiveButtonEula(){
		bool ret = false;
		if(eula_wait > 0){
			ret = true;
		}
		return ret;
	}

	/// <summary>
	/// Pads the label width by the same 40 px that drawButtonEula adds, plus 20 more. get_str_width
	/// measures with whatever font is current, so the result depends on the font set by the caller,
	/// unlike drawButtonEula, which sets size 30 first.
	/// </summary>
	int getWidthButtonEula()
	{
		return get_str_width(japan ? eula_pp_str[0] : e_eula_pp_str[0]) + 40 + 20;
	}

	/// <summary>
	/// Called first in menu_option_ctrl so that it acts before any other input handling that frame.
	/// When idle, releasing the configured key opens the EULA and starts an 8-frame cooldown.
	/// </summary>
	void ctrlButtonEula(GameLib app)
	{
		if(eula_wait == 0){
			if((app.joyOldOffTrg & (1L << keyButtonEula)) != 0){
				eula_wait = 8;
				GSYS.eulaView();
			}
		}else{
			// During the cooldown joyTrg is cleared every frame. The checks that menu_option_ctrl
			// runs afterwards then see no fresh presses, so the key that closed the EULA view
			// cannot also select an option.
			eula_wait--;;
			app.joyTrg = 0;
		}
	}

	/// <summary>
	/// Draws nothing during the cooldown. Otherwise it centres the button on a 960-px-wide screen
	/// and puts its bottom 28 px above y = 640. With a 60-px label: width 100, x = (960-100)/2 =
	/// 430; with font_size 30: height 52, y = 640-80 = 560.
	/// </summary>
	void drawButtonEula(GameLib app, int eula_cur)
	{
		if(eula_wait == 0) {
			int width;
			int height;
			int x;
			int y;
			int fl;
			int ad;
			int alpha;
			int id;
			int key;
			string str = japan ? eula_pp_str[0] : e_eula_pp_str[0];
			int save_font_size;
			// The font size is saved before switching to size 30 and restored at the end, so
			// callers keep their own font.
			save_font_size = font_size;
			setFont(0, 30);
			width = get_str_width(str) + 40;
			height = font_size + 22;
			// fl and ad stay 0, so they leave the position and area unchanged.
			fl = 0;
			ad = 0;
			alpha = 100;
			__setColor(app, 0xFFFFFF);
			x = (960-(width+ad))/2+fl;
			y = 640-(height+28);
			id = 4;
			// The highlighted look (id flag 0x4000 and yellow text) needs both a nonzero eula_cur
			// and a nonzero sys_save[31]. Slot 31 is the value that option row 4 cycles between 0
			// and 1.
			if(eula_cur != 0 && app.sys_save[31] != 0){
				id |= 0x4000;
				__setColor(app, 0xFFFF00);
			}
			key = keyButtonEula;
			draw_win_cur_area(app, x, y, width, height, id, ad, alpha, key);
			drawString_sub_key(app, str, x + width / 2, y + (height - font_size) / 2, 1, key);
			setFont(0, save_font_size);
			return;
		}
	}

	/// <summary>
	/// sel_ctrl_init gets the row count 10 from opt_dat_idx. Selection, paging, acceleration,
	/// extra-toggle and EULA-focus state are all reset so the screen always opens on page 0, row 0.
	/// </summary>
	void menu_option_init(GameLib app)
	{
		sel_ctrl_init(app, 0, 0, opt_dat_idx.Length);
		app.selOptSta = 0;
		app.selOpt = 0;
		app.sftKeyChg = 3;
		app.sftKeyChg2 = 0;
		app.selGrp = 4;
		app.selSubMnu = 0;
		app.genCnt = 0;
		app.selEqu = 0;
		app.selEula = 0;
		// The current BGM number is kept so the title route can resume it with bgm_req when the
		// menu closes.
		app.bk_bgm = shared_data.bgm_no;
		// One flag per volume row. A set flag means the analog bar changed that volume and a
		// preview is still due on release.
		for(int i = 0; i < 2; i++){
			app.opt_sound_chg_flg[i] = 0;
		}
		// From in-game the menu is pushed with its control, draw and return handlers. From the
		// title route no handlers are pushed; gamPha 19 is set instead, and menu_option_ctrl
		// finishes that route itself.
		if(app.title_jump == 0) {
			add_menu(new Delegate(menu_option_ctrl), new Delegate(menu_option_draw), new Delegate(menu_option_ret));
			app.sub_cock_draw_cancel_flg = 1;
		} else {
			app.sftKeyChg2 = 0;
			app.gamPha = 19;
		}
		
		// Flick, page-touch and EULA-button state are reset on both routes, because
		// menu_option_ctrl uses all three every frame.
		menu_flick_init(app);
		page_window_touch_init(app);
		initButtonEula(app);
	}

	void menu_option_ctrl(GameLib app)
	{
		int i, j;
		int exitFlag=0;
		int acIdx;
		int itemCnt;
		int menu_cnt;
		int drawMax;
		int acTmps;
		int analogFlg=0;
		// Analog bar masks: entry 0 goes with row 5 and entry 1 with row 6. Only the first two
		// entries are read, because both loops stop at j = 2.
		long[] analogMask = {_KEY_DIR_ANA_ALL2 , _KEY_DIR_ANA_ALL3,_KEY_DIR_ANA_ALL4};

		// Runs before everything else so its joyTrg clearing during the cooldown applies to this
		// whole frame.
		ctrlButtonEula(app);

		// Rows are paged four at a time. With 10 rows, acTmps = 10/4*4 = 8, the start of the last
		// page. If the count were a multiple of 4, such as 8, acTmps would drop one page to 4.
		drawMax = 4;
		itemCnt = opt_dat_idx.Length;
		menu_cnt = opt_dat_idx.Length ;
		acTmps = menu_cnt / drawMax * drawMax;
		// Rows visible on the current page: 4 normally, 10 % 4 = 2 on the last page (start 8), and
		// 3 when the page starts at 4. The cursor and EULA-focus checks use this as the last
		// visible row.
		if(acTmps == menu_cnt) acTmps -= drawMax; else if(app.selOptSta >= acTmps) drawMax = menu_cnt % drawMax;
		if(app.selOptSta == 4) drawMax = 3;
		switch(app.menu_act_time) {
		case 0:
			// Input is only read while the close flag is clear and either the group is nonzero or
			// the menu came from the title.
			if(app.title_menu_end_flg == 0 && (app.selGrp != 0 || app.title_jump != 0))
			{
				if(app.vib_time_cnt == 0){
					// If the cursor is on a volume row and that row's analog bar is held, the loop
					// breaks with j < 2. That skips flick and page-touch checks so dragging the
					// bar cannot also turn the page.
					for(j = 0; j < 2; j++){
						if(app.selOpt == (5 + j) &&
							(app.joy & analogMask[j]) != 0) break;
					}
					int ret = 0;
					if(j >= 2){
						// A flick result of 0 means no flick, so page-index touches are tried
						// next. Results 2 and 3 jump to the first or last page respectively.
						ret=menu_flick_chk(app,app.selOptSta,acTmps);
						if(ret==0){
							// Page count is (10+3)/4 = 3 and the current page is selOptSta/4. A
							// positive return is a 1-based page, so ret-1 is compared with the
							// current page.
							ret=page_window_touch_ctrl(app, 480, 488, 22, 36, (itemCnt+4-1)/4, app.selOptSta/4);
							if(ret>0){
								if(ret-1!=app.selOptSta/4){
									snd_req_sub(app, 24,1);
									menu_flick_set(app, ret-1, app.selOptSta, 4, 0);
								}else{
									page_window_touch_init(app);
								}
								app.selEula=0;
							}
						}else if(ret==2){
							menu_flick_set(app, 0, app.selOptSta, 4, 1);
						}else if(ret==3){
							menu_flick_set(app, acTmps/4, app.selOptSta, 4, 1);
						}
					}
					// Everything below runs only on frames with no flick or page touch.
					if(ret==0){
						// Touch and confirm keys are read only while none of the 0x4C9 bits are
						// held, so held keys take priority.
						if((app.joyCnt & 0x4C9L) == 0) {
							if(app.selSubMnu == 0){
								acIdx = app.selOpt;
								for(j = 0; j < 2; j++){
									// A new analog press on a volume bar moves the cursor straight
									// to that row. analogFlg stops the bar itself from being read
									// again this frame.
									if((app.joyTrg & analogMask[j]) != 0){
										if(app.selOpt != (5 + j)) {
											analogFlg = 1;
											app.selOpt = 5 + j;
											snd_req_sub(app, 23,1);
										}
										break;
									}
								}
								if(j >= 2 && (app.joyOldOffTrg & 0x7F0000L) != 0) {
									// The released touch key index is offset by -2 from the page
									// start, so index 2 picks the first row on the page. For
									// example, with selOptSta 4, index 3 gives row 5. Tapping the
									// row already selected confirms it through exitFlag.
									acIdx = app.selOptSta + get_sc_key_idx(app.joyOldOffTrg & 0x7F0000L) - 2;
									if(app.selOpt == acIdx) exitFlag=1;
									else {
										app.selOpt = acIdx;
										snd_req_sub(app, 23, 1);
									}
									app.selEula = 0;
								}
							}else if(app.selSubMnu == 1) {
								if((app.joyOldOffTrg & 0xC000L) != 0) {
									// In the ask submenu the touch key index becomes the yes/no
									// answer and confirms at once.
									app.selAsk = get_sc_key_idx(app.joyOldOffTrg & 0xC000L);
									exitFlag = 1;
								}
							}else if((app.joyOldOffTrg & _KEY_DIR_6) != 0) {
								exitFlag=1;
							}
						}
						if(app.selSubMnu == 0){
							if((app.joyTrg & 0x2000000L) != 0) {
								snd_req_sub(app, 24, 1);
								// Toggles selEqu between 0 and 1; the & 1 keeps it in that range.
								app.selEqu = (app.selEqu + 1) & 1;
							}else if((app.joyCnt & 9L) != 0) {
								// The EULA button acts as a stop beyond both ends of the visible
								// rows. Bit 1 on the first row, or bit 8 on the last visible row
								// (drawMax-1), moves focus to it. The opposite bit from there
								// returns, and any other cursor move clears the focus.
								if(app.selEula == 0 && (app.selOpt-app.selOptSta) == 0 && (app.joyCnt & 1L) != 0||
									app.selEula == 0 && (app.selOpt-app.selOptSta) == (drawMax-1) && (app.joyCnt & 8L) != 0){
									snd_req_sub(app, 23, 1);
									app.selEula = 1;
								}else if(app.selEula!=0 && (app.selOpt-app.selOptSta) == 0 && (app.joyCnt & 8L) != 0||
									app.selEula!=0 && (app.selOpt-app.selOptSta) == (drawMax-1) && (app.joyCnt & 1L) != 0){
									snd_req_sub(app, 23, 1);
									app.selEula=0;
								}else{
									opt_csr_ctrl(app, 4, drawMax);
									app.genCnt = 0;
									app.selEula = 0;
								}
							}else if(app.selOpt >= 5 && app.selOpt <= 6 && app.selEula == 0
								&& (app.joyCnt & 0xC0L) != 0) {
								// Rows 5 and 6 map to options 0 and 1, whose save slots are 2 and
								// 26. genCnt speeds up the change by 1 per frame held, up to 20
								// per frame.
								acIdx = opt_dat_idx[app.selOpt];
								app.genCnt++;
								if(app.genCnt >= 20) app.genCnt = 20;
								if((app.joyCnt & 0x80L) != 0) {						// 左押し
									// Decreasing wraps 0 to 100 and otherwise clamps at 0. For
									// example, from 10 while held: 9, 7, 4, 0, then 100 on the
									// fifth frame.
									if(app.sys_save[sys_sav_tbl[acIdx]] == 0) app.sys_save[sys_sav_tbl[acIdx]] = 100;
									else {
										app.sys_save[sys_sav_tbl[acIdx]] -= (sbyte)app.genCnt;
										if(app.sys_save[sys_sav_tbl[acIdx]] < 0) app.sys_save[sys_sav_tbl[acIdx]] = 0;
									}
								}else {
									// Increasing mirrors this: 100 wraps to 0 and otherwise the
									// value clamps at 100.
									if(app.sys_save[sys_sav_tbl[acIdx]] == 100) app.sys_save[sys_sav_tbl[acIdx]] = 0;
									else {
										app.sys_save[sys_sav_tbl[acIdx]] += (sbyte)app.genCnt;
										if(app.sys_save[sys_sav_tbl[acIdx]] > 100) app.sys_save[sys_sav_tbl[acIdx]] = 100;
								}	}
								// The new level is applied to the sound channel straight away so
								// the player hears it while adjusting.
								snd_vol_chg_idx(acIdx, app.sys_save[sys_sav_tbl[acIdx]]);
							}else {
								// On the first page, up wraps to the last page (acTmps/4 = 2).
								// Otherwise it starts a scroll by setting a speed, which leaves
								// selOptSta for the scroll code to change.
								if((app.joyCnt & 0x80L) != 0 || (app.joyTrg & _KEY_DIR_SC_UP) != 0)		// up
								{
									if(app.selEula == 0)
									{
										if(app.selOptSta > 0){
											snd_req_sub(app, 23,1);
											app.menu_pos_add_x = 0;
											app.menu_pos_spd_x = 1;
										}else{
											snd_req_sub(app, 23,1);
											menu_flick_set(app, acTmps/4, app.selOptSta, 4, 1);
										}
									}
								}else if((app.joyCnt & 0x40L) != 0 || (app.joyTrg & _KEY_DIR_SC_DN) != 0) {		// down
									if(app.selEula == 0)
									{
										// Down mirrors up: past the last page start it wraps to
										// page 0, otherwise it starts a scroll in the opposite
										// direction.
										if(app.selOptSta < acTmps){
											snd_req_sub(app, 23,1);
											app.menu_pos_add_x = 0;
											app.menu_pos_spd_x = -1;
										}else{
											snd_req_sub(app, 23,1);
											menu_flick_set(app, 0, app.selOptSta, 4, 1);
										}
									}
								}
							}
							// Confirming while the EULA button has focus opens the EULA the same
							// way ctrlButtonEula does, including the 8-frame cooldown.
							if(app.selEula != 0 && (app.joyTrg & _KEY_DIR_SELECT) != 0) {
								snd_req_sub(app, 24, 1);
								eula_wait = 8;
								GSYS.eulaView();
							} else if(app.selEula == 0){
								// Letting go of both adjust bits resets the acceleration, so the
								// next press starts again at a step of 1.
								if(app.selOpt >= 5 && app.selOpt <= 6 && (app.joy & 0xC0L) == 0) app.genCnt = 0;
								for(j = 0; j < 2; j++){
									if(analogFlg == 0 && app.selOpt == (5 + j)){
										if((app.joy & analogMask[j]) != 0){
											// The bar position is scaled to 0..100 with integer
											// division. For example, 218 gives 218*65535/436 =
											// 32767, then *100/65535 = 49, and 436 gives exactly
											// 100. The sound is updated only when the stored value
											// actually changes.
											i = get_analog_item_bar_cur_pos(app, 476, 436, 1, j + 1);
											acIdx = i * 65535 / 436 * 100 / 65535;
											i = app.sys_save[sys_sav_tbl[opt_dat_idx[5 + j]]];
											app.sys_save[sys_sav_tbl[opt_dat_idx[5 + j]]] = (sbyte)acIdx;
											if(i != app.sys_save[sys_sav_tbl[opt_dat_idx[5 + j]]]) {
												snd_vol_chg_idx(j,acIdx);
												app.opt_sound_chg_flg[j] = 1;
											}
											analogFlg = 1;
										}else{
											// When the bar is released after a change, row 6 plays
											// effect 23 as a preview of the new level. The flag is
											// cleared for both rows.
											if(app.opt_sound_chg_flg[j] != 0)
											{
												if(j == 1)snd_req_sub(app, 23,1);	// SE
												else if(j == 2)voice_req_trans("voi", 1);		// voice
												app.opt_sound_chg_flg[j] = 0;
										}	}
								}	}
								// Volume rows take no confirm action. Every other row either opens
								// a submenu or cycles its value.
								if(app.selOpt < 5 || app.selOpt > 6)
								{
									if((app.joyTrg & (_KEY_DIR_SELECT)) != 0 || exitFlag != 0) {
										int idx = app.sys_save[22];
										// Row 3 (difficulty) gives no sound and no change while
										// btl_jump or title_jump is set.
										if(app.selOpt != 3 ||
											(app.btl_jump == 0) &&
											(app.title_jump == 0)
											)snd_req_sub(app, 24, 1);
										// Row 9 has save slot -1, so it must be handled here
										// before the generic code below indexes sys_save with
										// sys_sav_tbl.
										if(app.selOpt == 9){
											menu_setting_init(app);
										}else if(app.selOpt == 99){
											app.selSubMnu = 1;
											app.selAsk = 0;
										}else if(app.selOpt != 3 ||
											(app.btl_jump == 0) &&
											(app.title_jump == 0)
											) {
											// Values cycle upward and wrap to 0 after the last
											// one. For example, row 8 maps to option 8 with 4
											// values in slot 28, so 3 becomes 0. Row 0 maps to
											// option 5 with 3 values in slot 6.
											j = opt_dat_idx[app.selOpt];
											i = app.sys_save[sys_sav_tbl[j]];
											if(i < (opt_idx_cnt[j] - 1)) {
												i++;
												if(app.selOpt == 19){
													app.sys_save[sys_sav_tbl[j]] = (sbyte)i;
													vib_time_set(app, 3);
												}
											}else {
												i = 0;
												if(app.selOpt == 19){
													app.sys_save[sys_sav_tbl[j]] = (sbyte)i;
													vib_time_set(app, 99);
												}
											}
											// Row 8 also resets player movement targets. A new
											// value of 3 pulls the on-screen key image back if its
											// scaled size would cross the limits (470 px right,
											// 610 px down), then stores the position.
											if(app.selOpt == 8){
												ply_next_pos_init(app);
												if(i == 3) {
													acIdx = get_sys_image_size(2, 0) * KEY_ALL_WORK_IDX / 100;
													acTmps = get_sys_image_size(2, 1) * KEY_ALL_WORK_IDX / 100;
													if((44 + shared_data.key_disp_ofs[0].ofsX + acIdx) > 480 - 10) key_pos_chg(426 - acIdx, 9999);
													if((340 + shared_data.key_disp_ofs[0].ofsY + acTmps) > 480 + 130) key_pos_chg(9999, 270 - acTmps);
													key_pos_save(app, shared_data.key_disp_ofs[0].ofsX, shared_data.key_disp_ofs[0].ofsY);
												}
												// Values 2 and 3 also set slot 42 to 0 or 1. Values
												// 0 and 1 copy themselves into slot 62.
												if(i > 1)app.sys_save[42] = (sbyte)(i - 2);
												else app.sys_save[62] = (sbyte)i;
											}
											app.sys_save[sys_sav_tbl[j]] = (sbyte)i;
											// The whole sys_save array is stored with the same
											// arguments at every save point in this file, so a
											// changed option persists at once.
											data_idx_save(app, app.sys_save, 0, 0, 356);
										}
									}
								}
							}
						}else if(app.selSubMnu == 1 && app.selEula == 0) {
							if((app.joyTrg & (_KEY_DIR_SELECT)) != 0 || exitFlag != 0) {
								snd_req_sub(app, 24,1);
								app.selSubMnu = 0;
								// Answer 0 restores both volumes to their defaults (40 for slot 2
								// and 60 for slot 26) and applies them, then saves. Answer 1 only
								// closes the submenu and keeps the current values.
								if(app.selAsk == 0) {
									app.sys_save[2] = 40;
									app.sys_save[26] = 60;
									app.sys_save[27] = 0;
									for(i = 0; i < 2; i++){
										snd_vol_chg_idx(i,app.sys_save[sys_sav_tbl[opt_dat_idx[5+i]]]);
									}
									// The full reset also restores many other slots and zeroes
									// slots 200..243, then resets the key image position to 0,0.
									if(app.selOpt == 99){
										app.sys_save[3] = 1;
										app.sys_save[18] = 0;
										app.sys_save[28] = 0;
										app.sys_save[30] = 0;
										app.sys_save[45] = 0;
										app.sys_save[22] = 1;
										app.sys_save[44] = 100;
										app.sys_save[141] = 100;
										app.sys_save[46] = 1;
										app.sys_save[42] = 0;
										app.sys_save[29] = 0;
										app.sys_save[51] = 0;
										app.sys_save[53] = 0;
										app.sys_save[54] = 2;
										app.sys_save[55] = 1;
										app.sys_save[56] = 1;
										app.sys_save[62] = 0;
										app.sys_save[63] = 0;
										app.sys_save[64] = 1;
										app.sys_save[65] = 1;
										app.sys_save[67] = 0;
										app.sys_save[6] = 1;
										for(i = 200; i < 244; i++){
											app.sys_save[i] = 0;
										}
										key_pos_chg(0, 0);
									}
									data_idx_save(app, app.sys_save, 0, 0, 356);
								}
							}else if((app.joyCnt & 0xC0L) != 0) {
								snd_req_sub(app, 23, 1);
								// Held left/right toggles between the two answers; & 1 keeps
								// selAsk at 0 or 1.
								app.selAsk = (app.selAsk + 1) & 1;
							}
						}else if((app.joyTrg & (_KEY_DIR_SELECT)) != 0 || exitFlag != 0) {
							snd_req_sub(app, 24, 1);
							app.selSubMnu = 0;
						}
					}
					// menu_flick_ctrl updates selOptSta through ref. A nonzero result means the
					// page changed, so the cursor moves to the new page start, or to
					// menu_flick_jump_idx if one was set, and -1 marks that index as used.
					j = menu_flick_ctrl(app,ref app.selOptSta,4);
					if(j != 0){
						if(app.menu_flick_jump_idx>=0){
							app.selOpt=app.selOptSta=app.menu_flick_jump_idx;
							app.menu_flick_jump_idx=-1;
						}else{
							app.selOpt=app.selOptSta;
						}
						app.genCnt = 0;
						app.selEula = 0;
					}
				}else {
					// While vib_time_cnt is nonzero, input is ignored and sysTim counts down
					// instead. curTim cycles 0..2 from it.
					app.sysTim--;
					app.curTim = app.sysTim % 3;
				}
			}
			break;
		default:
			break;
		}
		// Only the title route closes the menu here. SOFT1 first sets title_menu_end_flg, which
		// blocks input above; the restore then runs on a later frame with menu_act_time 0.
		if(app.title_jump != 0 && app.menu_act_time == 0) {
			if(app.title_menu_end_flg != 0) {
				// Restores the phase and the BGM saved at entry, softkey state (sftKeyChg2 ends at
				// 7), selection and vibration. scr_flg[140] takes slot 25, the difficulty value,
				// and the options are saved before the route flags clear.
				app.gamPha = app.bk_gamPha;
				bgm_req(app, app.bk_bgm);
				app.sftKeyChg = 3;
				app.sftKeyChg2 = 0;
				if(app.title_jump != 0) {
					app.sftKeyChg2 = 0;
					app.sftKeyChg2 = 7;
				}
				sel_ctrl_sub_init(app, 1, app.selSys, 7, 1, 1);
				vib_time_set(app, 99);
				txt_spd_chg(app);
				app.scr_flg[140] = app.sys_save[25];
				app.title_jump = 0;
				data_idx_save(app, app.sys_save, 0, 0, 356);
				app.title_menu_end_flg = 0;
			}else if(app.selSubMnu == 0 && (app.joyTrg & _KEY_DIR_SOFT1) != 0) {
				snd_req_sub(app, 24,1);
				app.title_menu_end_flg = 1;
				app.sftKeyChg = 0;
			}else if(app.selSubMnu != 0 && (app.joyTrg & _KEY_DIR_SOFT1) != 0) {
				snd_req_sub(app, 24,1);
				app.selSubMnu = 0;
			}
		}
	}

}

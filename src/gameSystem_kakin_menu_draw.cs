/*
 * Draws one frame of the paid-currency shop menu, choosing what to show from the app's selection
 * state (selSys, selGrp, selItm) plus several shop and gacha flags. When title_jump is 0 it may
 * draw a ticket and currency count panel, and it returns early in some shop states. It then
 * branches on selSys: 0 draws an intro message or the shop top page, and 1 routes by selGrp to the
 * gacha screens, point purchase, web view or review prompt. The gacha screens share GatyaObject,
 * which some paths destroy and null. Drag animation opens a zoom layer with req_flush and
 * g2d_req_init before the page loop and closes it after.
 */
using System;

public partial class gameSystem
{
	//課金メニュー
	void kakin_menu_draw( GameLib app, int flg )
	{
		// Scratch locals are reused with different meanings in each branch; cnt, tmp, num and sub
		// serve as counters, cell positions, key ids or colour values depending on the screen
		// being drawn.
		int		loop, sub, tmp, num, cnt, gx, gy;
		int		ofsx, ofsy, ofsx1, ofsy1, save_itm_idx, catIdx;
		int		loopCnt;
		// loopMax starts at one pass and becomes 2 while a page drag is in progress, so the
		// neighbouring page is drawn as well. loopVal turns to -1 when dragging right (positive
		// menu_pos_add_x), so the second pass shows the previous page instead of the next.
		int		loopVal = 1;
		int		loopMax = 1;
		String	str;

		// Explanation lines taken in pairs by selGrp: index selGrp*2 is the first line and
		// selGrp*2+1 the second, e.g. selGrp 3 gives entries 6 and 7.
		string[] toppageExplain =
		{
    		"天星石と便利アイテムを",		"交換できます。",
    		"ギフトチケットや天星石を使用して、強力な武具や",				"仲間を召喚することができます。",
    		"天星石の購入はこちらから行えます。",							"天星石の購入は有料コンテンツです。",
    		"天星石購入後にアプリに反映されない場合、このボタンを",			"押して通信し情報取得を行うと、アプリに反映されます。",
    		"Google Playにアクセスします。",									"",
    		""
		};
		
		// English counterpart of toppageExplain with the same pair layout, so both arrays must
		// keep matching indexes.
		string[] e_toppageExplain =
		{
			"Use ALP to purchase an item.", "",
			"Various weapons and companions can be won", "through the use of Tickets or ALP.",
			"Purchase ALP.", "These are paid download content.",
			"If a purchase is not reflected, tapping this will", "transmit the information for it to be listed.",
			"Accesses Google Play.", "",
			""
		};
		
		// Labels for the two review-prompt buttons, picked by the button loop index 0 and 1.
		string[] yohyou = {
			"レビューを書く",
			"戻る"
		};
		
		string[] e_yohyou = {
			"Write a Review",
			"Return"
		};
		
		// Labels for the gacha top-page buttons; the button loop reads entries 0 and 1 by loop
		// index, while index 2 draws the currency purchase button instead.
		string[] gacya_help =
		{
			"説明",
			"リスト",
			"ギフトチケット１枚で１回挑戦！",
			"ギフトチケット１０枚で１０回挑戦！",
		};
		
		string[] e_gacya_help =
		{
			"Rules",
			"List ",
			"Use 1 Ticket and play Pillar Killers once!",
			"Use 10 Tickets and play Pillar Killers 11 times!",
		};
		
		// Headline text in two pairs: cnt 0 picks the first pair, and cnt 2 (page category 2)
		// picks the second.
		string[] gacya_6_help = 
		{
			"ここでしか手に入らない特殊な武器や",				"レアな仲間を手に入れることができます。",
			"ギフトチケットを消費して、武器を入手できます",	"時々レアな武器も・・・！？",
		};

		string[] e_gacya_6_help =
		{
			"Certain special weapons and rare companions can",	"only be obtained here.",
			"Using Tickets weapons can be obtained as well as",	"rare ones from time to time!",
		};
		
		
		// Setting bit 0x1000 in flg suppresses everything, including the background and the final
		// shop overlay.
		if( ( flg & 0x1000 ) != 0 ) 
		{	//スキップ
			return;
		}
		
		// Background first, then a full 960x640 window that every later element is layered on.
		draw_menu_back( app );
		window_draw( app, 0, 0, 960, 640, 1, 0, 100, 100 );
		
		// The count panel and the early-return test only apply when title_jump is 0; otherwise
		// drawing goes straight to the selSys dispatch.
		if( app.title_jump == 0 )
		{
			// When scr_hensu[438] is 9 the count panel is skipped, but the early-return test below
			// still runs.
			if( app.scr_hensu[ 438 ] != 9 )
			{
				// Panel shown in two cases. First, shop flag 1 with no gacha active, or a gacha
				// screen in group 1 other than help (3) or item list (4) while selSys is nonzero.
				// Second, shop flag 0 with no menu open.
				if( ( app.kakin_shop_flg == 1 && ( app.kakin_gatya_flg == 0 ||
					  ( app.selGrp == 1 && app.selItm != 4 && app.selItm != 3 && app.selSys != 0 ) ) ) ||
					( app.kakin_shop_flg == 0 && app.mnuFlg == 0 ) )
				{
					// Only the gacha group with an active gacha actually draws the panel; other
					// states that passed the test above draw nothing here.
					if( app.selGrp == 1 && app.kakin_gatya_flg != 0 )
					{
						//チケット・ポイント枠の表示
						window_draw(app,KEY_DIR_30,104,872,432,1,0   ,100,100);
						// The panel is left out while a page is being dragged, since
						// menu_pos_add_x is then nonzero.
						if( app.menu_pos_add_x == 0 )
						{
							__setColor( app, 0x00ffffff );
							
							// The result screen (selItm 5) gets no headline window. Other screens
							// show two lines chosen by the category of the current page.
							if( app.selItm != 5 ) {
								window_draw( app, KEY_DIR_2, 8, 928, 92, KEY_DIR_18, 0, 100, 100 );
								catIdx = 1;
								cnt = 0;
								// Row catIdx of gatya_category_tbl, indexed by the current page
								// itemIdxSta, decides which headline pair is used.
								if(gatya_category_tbl[catIdx, app.itemIdxSta] == 2)	cnt = 2;
								
								if(japan)
								{
									drawString_sub( app, gacya_6_help[cnt+0], 480, KEY_DIR_6, 1 );	//題
									drawString_sub( app, gacya_6_help[cnt+1], 480, KEY_DIR_ANA_ALL, 1 );
								}
								else
								{
									drawString_sub( app, e_gacya_6_help[cnt+0], 480, KEY_DIR_6, 1 );	//題
									drawString_sub( app, e_gacya_6_help[cnt+1], 480, KEY_DIR_ANA_ALL, 1 );
								}
							}
							// The content frame is drawn again after the headline window and
							// before the count boxes.
							window_draw(app,KEY_DIR_30,104,872,432,1,0   ,100,100);
							
							//枚数の表示
							catIdx = 1;
							// Category 0 shows the ticket icon with the GetTicket count. Any other
							// category shows the gift-ticket icon with get_have_item_num(app, 244,
							// 0).
							if(gatya_category_tbl[catIdx, app.itemIdxSta] == 0)
							{
								window_draw(app,270,460,152,60,1,0   ,100,100);
								draw_ptn( app, 193, 216+72, 476);	//チケットアイコン
								if(japan)
								{
									// A negative GetTicket result is shown as 0. On the result
									// screen the snapshot in app.gatya_ticket_num is shown; this
									// method refreshes that snapshot when it draws the continue
									// dialog.
									if( app.selItm != 5 )	draw_kazu_img( app, ( GetTicket( app ) >= 0 ) ? GetTicket( app ) : 0, 1,290+62, 480, 0, 0, 0 );
									else					draw_kazu_img( app, app.gatya_ticket_num, 1,290+62, 480, 0, 0, 0 );
									// Japanese puts the number at x 352 followed by a counter
									// character at 374. English has no suffix and moves the number
									// 10 px right to 362.
									drawString_sub( app, "枚", 374, 476, 0 );
								}
								else
								{
									if( app.selItm != 5 )	draw_kazu_img( app, ( GetTicket( app ) >= 0 ) ? GetTicket( app ) : 0, 1,290+72, 480, 0, 0, 0 );
									else					draw_kazu_img( app, app.gatya_ticket_num, 1,290+72, 480, 0, 0, 0 );
								}
							}
							else
							{
								window_draw(app,270,460,152,60,1,0   ,100,100);
								draw_ptn( app, 277, 216+72, 476);	//ギフトチケットアイコン
								
								if(japan)
								{
									draw_kazu_img( app, get_have_item_num(app, 244, 0), 1,290+62, 480, 0, 0, 0 );
									drawString_sub( app, "枚", 374, 476, 0 );
								}
								else
								{
									draw_kazu_img( app,  get_have_item_num(app, 244, 0), 1,290+72, 480, 0, 0, 0 );
								}
							}
							// The currency box sits at x 104+122+232+28 = 486, with the
							// kakin_dat_get amount drawn at x 638.
							window_draw(app,104+122+232+28,460,204,60,1,0   ,100,100);
							draw_ptn( app, 192,480+24,476);	// 天星石アイコン
							draw_kazu_img( app, kakin_dat_get( app ), 1,638, 480, 0, 0, 0 );
						}
					}
				}
			}
			
			// Screens whose content is drawn elsewhere stop here. These are shop flag 0 with a
			// menu open, shop flags 2 and 3, and the gacha top item with selSys 0 while a gacha is
			// active. Returning here also skips the shop overlay at the end.
			if( ( app.kakin_shop_flg == 0 && app.mnuFlg != 0 ) ||
				( app.kakin_shop_flg == 2 || app.kakin_shop_flg == 3 ||
				  ( app.selGrp == 1 && app.selItm == 0 && app.selSys == 0 && app.kakin_gatya_flg > 0 ) ) )
			{
				return;
			}
		}
        
        // ☆★☆ 課金説明 ☆★☆
		if( app.selSys == 0 )
		{
			// A zero sys_save[KEY_DIR_ASTER] shows the intro message with an OK button (key 14);
			// any other value draws the shop top page.
			if( app.sys_save[KEY_DIR_ASTER] == 0 )
			{
				__setColor( app, 0x00ffffff );
				setShadowColor( app, 0x00000000 );
				int check;
				check = 0xffff;
				// Lines are centred on x 480 and spaced diff apart, where diff is three line
				// heights plus 10. For example, font_size 20 gives gx 22 and diff 76, so the lines
				// sit at y 100, 176 and 252.
				cnt = 480;
				gy = 100;
				gx = font_size+2;
				int diff = gx*3 + 10;
				int eee;
				eee = get_put_flg( 1, 0, 0, 0 );
				if( japan == true )
				{
					_code_drawString( app,kakinShopMessageTable[0], 0, 65535		, cnt, gy+diff*0, eee, 65535, gx, check );
					_code_drawString( app,kakinShopMessageTable[1], 0, 65535		, cnt, gy+diff*1, eee, 65535, gx, check );
					_code_drawString( app,kakinShopMessageTable[2], 0, 65535		, cnt, gy+diff*2, eee, 65535, gx, check );
				}
				else
				{
					_code_drawString( app,e_kakinShopMessageTable[0], 0, 65535		, cnt, gy+diff*0, eee, 65535, gx, check );
					_code_drawString( app,e_kakinShopMessageTable[1], 0, 65535		, cnt, gy+diff*1, eee, 65535, gx, check );
					_code_drawString( app,e_kakinShopMessageTable[2], 0, 65535		, cnt, gy+diff*2, eee, 65535, gx, check );
				}
                
				// The OK button uses colour value 100 normally, and the icade_col_par_get value
				// when sys_save[KEY_DIR_17] is nonzero. Other highlighted buttons in this method
				// follow the same pattern.
				draw_win_cur_area(	app,
									137+1, 420, 684, 80,
									SYS_KEY_BUTTON_OFF,
									3,
									app.sys_save[KEY_DIR_17] == 0 ? 100 : icade_col_par_get(),
									14
								);

				// OK label in yellow over the button area registered as key 14.
				__setColor( app, 0x00ffff00 );
				setHutiColor( app, 0x00000000 );
				if(japan) drawString_sub_key( app, "ＯＫ", 480, 448, 5, 14);
				else drawString_sub_key( app, "OK", 480, 448, 5, 14);
			}
			else
			{
                // 画面枠
                window_draw( app, KEY_DIR_2, 8, 928, 92, KEY_DIR_18, 0, 100, 100 );

				// Top-page frame, then the time and currency panel, then the menu layout.
				window_draw(app,KEY_DIR_30,104,868,356,1,0   ,100,100);
                
				// 所持アイテム（時間、天星石、表示枠はここで描画）
                menu_time_gold_draw( app,0, 470, 0);
				
				// 説明表示
				int flk;
				// The layout variant is 0 when isActiveKoukoku is true and 1 otherwise; selGrp 2
				// under selSys 1 makes the same choice for drawPointIn.
				if( isActiveKoukoku(app) == true )	flk = 0;
				else								flk = 1;
				drawLayoutKakinMenuTop( app, flk );
				__setColor( app, 0x00ffffff );
				setShadowColor( app, 0x00000000 );
				setFont( 0, KEY_DIR_16 );
				// On the purchase group, holding 15000 or more currency replaces the normal
				// explanation with a warning to spend some first.
				if( app.selGrp == 2 && kakin_dat_get( app ) >= 15000 ) {
					if( japan ) {
						drawString_sub( app, "天星石の所持制限を超えています。天星石を", 480, KEY_DIR_6, 1 );
						drawString_sub( app, "消費した後、新たに天星石をご購入下さい。", 480, KEY_DIR_MAX, 1 );
					}
					else {
						drawString_sub( app, "Too many ALP!", 480, KEY_DIR_6, 1 );
						drawString_sub( app, "Please use some before trying to purchase more.", 480, KEY_DIR_MAX, 1 );
					}
				}
				else {
					if( japan == true ) {
						// (selGrp<<1)|0 is simply 2*selGrp, the first line of the pair.
						drawString_sub( app, toppageExplain[(app.selGrp<<1)|0],480,KEY_DIR_6,1 );
					}
					else {
						drawString_sub( app, e_toppageExplain[(app.selGrp<<1)|0],480,KEY_DIR_6,1 );
					}
					// Only the purchase group tints its second line; that colour stays set for the
					// rest of the frame unless changed.
					if( app.selGrp == 2 ) {
						__setColor( app, 0x00fff787 );
					}
					if( japan == true ) {
						drawString_sub( app, toppageExplain[(app.selGrp<<1)|1],480,KEY_DIR_MAX,1 );
					}
					else {
						drawString_sub( app, e_toppageExplain[(app.selGrp<<1)|1],480,KEY_DIR_MAX,1 );
					}
				}
				
			}
		}
		else if( app.selSys == 1 )
		{
			// Under selSys 1, selGrp 1 holds the gacha screens chosen by selItm; selItm 8 draws
			// nothing here.
			if( app.selGrp == 1 )
			{
				if( app.selItm != 8 )
				{
					// Every gacha screen reads row 1 of gatya_category_tbl.
					catIdx = 1;
					// The help screen uses one of two layouts. Pages not in category 1 show
					// sectioned text from gatya_help_str; category 1 shows a flat list from
					// gatya_ace_help.
					if( app.selItm == 3 )
					{	//説明
						__setColor(app,0);
						setShadowColor(app,0xFFFFFF);
						// The page category comes from itemIdxSta, the page currently selected.
						if(gatya_category_tbl[catIdx, app.itemIdxSta] != 1){
							setShadowColor(app,0xFFFFFF);
							// The foreach runs once per element of extaY, so four sections are
							// drawn, with crazy as the section index; the element values are not
							// read.
							int[] extaY= {KEY_DIR_2, 108, 228, 488};
							int crazy = 0;
							int ext = KEY_DIR_16;
							// With the event flag set, text starts higher (y 10) to leave room for
							// the first-service notice drawn after the sections.
							if(app.gatya_event_flg != 0){
								ext = 10;
							}
							foreach( var entry in extaY){
								__setColor(app,0x00ffff00);
								setFont(0,KEY_DIR_16);
								if(japan){
									// Each section is a yellow heading in the large font followed
									// by white body lines in the small font. ext grows by
									// KEY_DIR_22 per line and keeps growing across sections.
									drawString_sub(app,gatya_help_str[crazy][0],480,ext,1);
									if(japan) ext = ext + KEY_DIR_22;
									__setColor(app,0xffffff);
									setFont(0,KEY_DIR_10);
									for(int j=1;j<gatya_help_str[crazy].Length;++j){
										drawString_sub(app,gatya_help_str[crazy][j],480,ext,1);
										if(japan) ext = ext + KEY_DIR_22;
									}
								}else{
									drawString_sub(app,e_gatya_help_str[crazy][0],480,ext,1);
									if(japan == false)	ext = ext + KEY_DIR_22;
									__setColor(app,0xffffff);
									setFont(0,KEY_DIR_10);
									for(int j=1;j<e_gatya_help_str[crazy].Length;++j){
										drawString_sub(app,e_gatya_help_str[crazy][j],480,ext,1);
										if(japan == false)	ext = ext + KEY_DIR_22;
									}
								}
								crazy = crazy + 1;
							}
							if(app.gatya_event_flg != 0){
								__setColor(app,0xffff00);
								if(japan){
									drawString_sub(app, "初回サービスの召喚ではレアのアイテムしか当たりません。",480, ext, 1);
								}else{
									drawString_sub(app, "When first playing, only rare items are received.",480,ext,1);
								}
							}
						}else{
							// a is the number of list lines to draw. With the event flag the last
							// four are dropped and a notice is drawn at fixed y 449 instead.
							int a;
							if(japan)
								a = gatya_ace_help.Length;
							else
								a = e_gatya_ace_help.Length;
							window_draw(app, 104,114,762,334,SYS_KEY_BUTTON_OFF,0,100,100);
							
							// The list is drawn at y 76 + i*KEY_DIR_16, so a must not exceed the
							// array length after the event adjustment.
							if(app.gatya_event_flg != 0) a = a - 4;
							for(int i=0;i<a;++i){
								if(japan)
									drawString_sub(app,gatya_ace_help[i],480,76+i*KEY_DIR_16, 1);
								else
									drawString_sub(app,e_gatya_ace_help[i],480,76+i*KEY_DIR_16,1);
							}
							if( app.gatya_event_flg!=0 ) {
								__setColor(app,0xffff00);
								if(japan){
									drawString_sub(app, "初回サービスの召喚ではレアのアイテムしか当たりません。",480,449, 1);
								}else{
									drawString_sub(app, "When first playing, only rare items are received.", 480,449,1);
								}
							}
						}
						// Shadow colour reset after both help variants, since the sectioned layout
						// sets it to white.
						setShadowColor(app,0x00000000);
					}
					else if( app.selItm == 4 )
					{	//アイテムリスト閲覧
						// Item-list screen: odds and possible items, paged horizontally.
						string item_word;
						int S_ColGr, S_col;
						
						S_ColGr = 0xFFFFFF;
						S_col = 0;
						
						window_draw(app,KEY_DIR_2,8,928,92,KEY_DIR_18,0,100,100);
						window_draw(app,KEY_DIR_30,104,872,516,1,0   ,100,100);
						// The page indicator gets mnuMax as the page count. It shows the flick
						// target page when menu_flick_jump_idx is 0 or more, otherwise the current
						// page with the drag offset.
						cnt = app.mnuMax;
						drag_area_set(0,
										-screen_ofx, -screen_ofy,
										screen_width, screen_height,
										0, 0, 0, 0,
										0, 0, 0, 0
									);
						if (app.menu_flick_jump_idx >= 0) {	// ジャンプ
							page_window_draw(app, 480, 588, KEY_DIR_8, KEY_DIR_22, cnt, app.menu_flick_jump_idx, 0, 960);
						} else {
							page_window_draw(app,480,588,KEY_DIR_8,KEY_DIR_22,cnt,app.itemIdxSta,app.menu_pos_add_x,960);
						}
						//画面ずらし
						ofsx1 = ofsx = 0;
						ofsy1 = ofsy = 0;
				
						// While dragging, queued drawing is flushed and a zoomed layer is opened
						// over the content frame so pages are clipped to it.
						if( app.menu_pos_add_x != 0 ) {	// ドラッグ演出
							req_flush( 1 );
							g2d_req_init( layer_zoom[cam_layer],
											(float)(ofsx + KEY_DIR_30 + screen_ofx),
											(float)((ofsy + 104) - screen_ofy),
											(float)(868),
											512,
											(float)(434),
											(float)(256)
										);
							// After this, ofsx equals -(KEY_DIR_30 + screen_ofx), because x minus
							// (x + k) is -k. Page drawing is therefore shifted into the layer's
							// own coordinates.
							ofsx -= ofsx + KEY_DIR_30 + screen_ofx;
							ofsy -= ofsy + 104 + screen_ofy;
							// Two passes draw the current page and its neighbour during the drag.
							loopMax = 2;
						}
						
						
						__setColor( app, 0x00ffffff );
						setShadowColor( app, 0x00000000 );
						
						// save_itm_idx tracks which page each pass draws, starting at the current
						// one.
						save_itm_idx = app.itemIdxSta;
						for( loopCnt = 0; loopCnt < loopMax; loopCnt++ )
						{
							// Pass 0 draws the current page at the drag offset, and pass 1 draws
							// the neighbour one screen width away. For example, page 2 dragged by
							// -300 draws page 2 at -300 and page 3 at 660. A drag of +300 draws
							// page 1 at -660 instead.
							ofsx1 = ofsx + app.menu_pos_add_x;
							if( loopCnt != 0 && app.menu_pos_add_x > 0 ) loopVal = -1;
							if( app.menu_flick_jump_idx >= 0 && loopCnt > 0 ) {
								save_itm_idx = app.menu_flick_jump_idx;
							} else {
							// This adds 0 on pass 0 and loopVal on pass 1.
							save_itm_idx += ( loopCnt * loopVal );
							}
							// The x shift is ±960 on pass 1, matching the screen width.
							ofsx1 += ( 960 * ( loopCnt * loopVal ) );

							// Top of page content inside the frame.
							ofsy1 = ofsy + 86 + KEY_DIR_8;
							// Here the category comes from app.selEqu, not from the page. Category
							// 1 gets the accessory layout; others split pages by save_itm_idx
							// against gatya_item_page.
							if(gatya_category_tbl[catIdx, app.selEqu] != 1){
							// Pages below gatya_item_page list rarities with their items. The page
							// equal to it lists weapon effects, and later pages show strength and
							// rate tables.
							if( save_itm_idx < gatya_item_page ) {
								setFont(0,KEY_DIR_16);
								//行の始まり
								__setColor( app, 0x00ffffff );
								if( japan ) {
									if(gatya_category_tbl[catIdx, app.selEqu] == 0)	drawString_sub( app, "出現する武具と仲間", ofsx1+480, ofsy1+KEY_DIR_4, 1 );
									else	drawString_sub( app, "出現する武具", ofsx1+480, ofsy1+KEY_DIR_4, 1 );
								}else{
									if(gatya_category_tbl[catIdx, app.selEqu] == 0)	drawString_sub( app, "Weapon/Companion: ", ofsx1+480, ofsy1+KEY_DIR_4, 1 );
									else	drawString_sub( app, "Weapon: ", ofsx1+480, ofsy1+KEY_DIR_4, 1 );
								}
								// The first rarity slot of this page is page * gatya_item_page;
								// the loop then covers gatya_item_draw_cnt slots from there.
								cnt = save_itm_idx * gatya_item_page;
								
								// tmp counts cells in rows of four: row is tmp/4 and column is
								// tmp%4, with columns 210 px apart. A heading takes a whole row
								// and each item one cell. For example, a heading plus 5 items
								// gives tmp 9, which rounds up to 12 and gains a blank row to 16,
								// so the next heading falls on row 4.
								tmp = 0;
								for(loop=0;loop<gatya_item_draw_cnt;++loop){
									int idx = cnt + loop;
									// shop_price_list[idx] is the item count for rarity slot idx,
									// and zero skips the slot. Items sit at
									// have_item_list[idx*KEY_DIR_6 + sub], so each slot has
									// KEY_DIR_6 entries and a count above that reads the next
									// slot's items.
									if(app.shop_price_list[idx] > 0)
									{
										setFont(0,KEY_DIR_16);
										str = gatya_rare_str_tbl[idx];
										// Category 0 labels use the next rarity string (idx+1).
										// The bottom page and the result screen apply the same
										// one-step shift for that case.
										if(gatya_category_tbl[catIdx, app.selEqu] == 0)
										{
											str = gatya_rare_str_tbl[idx+1];
										}
										__setColor( app, 0x00ffff00 );
										if(japan){
											// The rate comes from gatya_rare_tbl[0][selOpt][idx],
											// formatted with get_str_large_num.
											drawString_sub( app, str+"出現確率【"+get_str_large_num( app, gatya_rare_tbl[0][app.selOpt][idx],1 )+"％】", ofsx1+480 , ofsy1+60+tmp/4*KEY_DIR_16, 1 );
										}else{
											drawString_sub( app, str+" Rate: 【"+get_str_large_num( app, gatya_rare_tbl[0][app.selOpt][idx],1 )+"％】", ofsx1+480 , ofsy1+60+tmp/4*KEY_DIR_16, 1 );	
										}
										__setColor( app, 0x00ffffff );
										tmp += 4;
										// Item names use a smaller font in Japanese (KEY_DIR_4)
										// than in English (KEY_DIR_6).
										if(japan)	setFont(0,KEY_DIR_4);
										else		setFont(0,KEY_DIR_6);
										for(sub=0;sub<app.shop_price_list[idx];++sub)
										{
											// Items for which tex_fbx_chg_soubi_chk is nonzero get
											// a leading ideographic space, with marker pattern
											// KEY_DIR_20 drawn in the gap; the footnote text later
											// starts with the same space and marker.
											if(tex_fbx_chg_soubi_chk(app.have_item_list[idx*KEY_DIR_6+sub]) != 0)
											{
												if(japan){
													drawString_sub( app, "\u3000"+item_nam_tbl[app.have_item_list[idx*KEY_DIR_6+sub]], ofsx1+KEY_DIR_6+KEY_DIR_ANA_ALL+tmp%4*210, ofsy1+74+tmp/4*KEY_DIR_16, 0);
												}else{
													drawString_sub( app, "\u3000"+e_item_nam_tbl[app.have_item_list[idx*KEY_DIR_6+sub]], 14+ofsx1+KEY_DIR_6+KEY_DIR_ANA_ALL+tmp%4*210, ofsy1+74+tmp/4*KEY_DIR_16, 0);
												}
												draw_ptn_sub2( app, KEY_DIR_20, ofsx1+KEY_DIR_6+KEY_DIR_ANA_ALL+tmp%4*210, ofsy1+74+tmp/4*KEY_DIR_16+1,70, 70, 0, 100 ,100 ,0 ,0 ,0 ,0 ,0 ,0);
											}
											else
											{
												if(japan)
													drawString_sub( app, item_nam_tbl[app.have_item_list[idx*KEY_DIR_6+sub]], ofsx1+KEY_DIR_6+KEY_DIR_ANA_ALL+tmp%4*210, ofsy1+74+tmp/4*KEY_DIR_16, 0 );
												else
													drawString_sub( app, e_item_nam_tbl[app.have_item_list[idx*KEY_DIR_6+sub]], ofsx1+KEY_DIR_6+KEY_DIR_ANA_ALL+tmp%4*210, ofsy1+74+tmp/4*KEY_DIR_16, 0 );
											}
											tmp += 1;
										}
										// This rounds tmp up to the next full row, e.g. 9 becomes
										// 12.
										tmp = (tmp + 3) / 4 * 4;
										// One blank row separates rarity groups.
										tmp = tmp + 4;
									}	
								}
								setFont(0,KEY_DIR_16);
								
							} else if( save_itm_idx == gatya_item_page ) {
								//武器に付与される効果
								setFont(0,KEY_DIR_16);
								// Effects page: each effect group has a rate heading and its
								// effect names, laid out in rows of three cells with KEY_DIR_19
								// row height.
								__setColor( app, 0x00ffffff );
								
								if( japan )	drawString_sub( app, "武器に付与される効果",
									ofsx1+480, ofsy1+KEY_DIR_4, 1 );
								else	drawString_sub( app, "Effects: ",
									ofsx1+480, ofsy1+KEY_DIR_4, 1
								);
								
								// gy keeps the heading's cell so the names line up beneath it, and
								// each three names add KEY_DIR_9 to y.
								tmp = 0;
								// One group per entry of gatya_op_tbl[selOpt], with its rate at
								// the same index in gatya_rare_tbl[1][selOpt].
								for( loop=0; loop<gatya_op_tbl[app.selOpt].Length; ++loop ){
									
									setFont(0,KEY_DIR_16);
									__setColor( app, 0x00ffff00 );
									
									if(japan)
									{
										drawString_sub( app, "付与確率【"+
											get_str_large_num( app, gatya_rare_tbl[1][app.selOpt][loop],1 ) +
											"％】", ofsx1+480 , ofsy1+60+tmp/3*KEY_DIR_19, 1 );
									}
									else
									{
										drawString_sub( app, " Rate: 【"+
											get_str_large_num( app, gatya_rare_tbl[1][app.selOpt][loop],1 ) +
											"％】", ofsx1+480 , ofsy1+60+tmp/3*KEY_DIR_19, 1 );
									}
									
									__setColor( app, 0x00ffffff );
									gy = tmp;
									tmp +=	3;
									
									if(japan)	setFont(0,KEY_DIR_4);
									else		setFont(0,KEY_DIR_6);
									
									for( sub = 0; sub < gatya_op_tbl[app.selOpt][loop].Length; ++sub ){
						                if(japan) {
										    // Values in gatya_op_tbl are 1-based indexes into
										    // add_para_name and e_add_para_name, so each must be
										    // at least 1.
										    drawString_sub( app,
						                        add_para_name[ gatya_op_tbl[app.selOpt][loop][sub] -1 ],
		      				                    ofsx1 + 536 - KEY_DIR_MAX - 200+tmp%3*200,
		      							        ofsy1 + 60+KEY_DIR_22 + gy/3*KEY_DIR_19 + sub/3*KEY_DIR_9, 1 );
						                }
						                else {
						                	drawString_sub( app,
						                        e_add_para_name[ gatya_op_tbl[app.selOpt][loop][sub] -1 ],
		      				                    ofsx1 + 536 - KEY_DIR_MAX - 200+tmp%3*200,
		      							        ofsy1 + 60+KEY_DIR_22 + gy/3*KEY_DIR_19 + sub/3*KEY_DIR_9, 1 );
						                }
										tmp =	tmp+1;
									}
									
									// This rounds tmp up to a multiple of 3 so the next group
									// starts on a fresh row.
									tmp = ( tmp +3- 1 ) / 3 * 3;
									
								}
								
								setFont(0,KEY_DIR_16);
								
							} else {
								//最下部
								setFont(0,KEY_DIR_16);
								// Last page: the left column has strengths and effect values, the
								// right column rarities and rates. The headings sit at y
								// KEY_DIR_22 and 226.
								__setColor( app, 0x00ffff00 );
								
								if(japan)
								{
									drawString_sub( app, "付与される強さ",      ofsx1+KEY_DIR_30+214, ofsy1+KEY_DIR_22, 1 );
									drawString_sub( app, "付与されるレア度",    ofsx1+KEY_DIR_30+214+432, ofsy1+KEY_DIR_22, 1 );
									
									drawString_sub( app, "武器に付与される効果の数値",ofsx1+KEY_DIR_30+214, ofsy1+226, 1 );
									drawString_sub( app, "付与確率",      ofsx1+KEY_DIR_30+214+432, ofsy1+226, 1 );
								}
								else
								{
									drawString_sub( app, "Strength: ",      ofsx1+KEY_DIR_30+214, ofsy1+KEY_DIR_22, 1 );
									drawString_sub( app, "Rarity: ",    ofsx1+KEY_DIR_30+214+432, ofsy1+KEY_DIR_22, 1 );
									
									drawString_sub( app, "Effects' values: ",ofsx1+KEY_DIR_30+214, ofsy1+226, 1 );
									drawString_sub( app, "Rate: ",      ofsx1+KEY_DIR_30+214+432, ofsy1+226, 1 );
								}
							
								__setColor( app, 0x00ffffff );
								
								sub = 0;
								// The rarity labels here use the same one-step shift as the
								// listing when the category is 0.
								if(gatya_category_tbl[catIdx, app.selEqu] == 0)	sub =	1;	//行がふえたので調整
								setFont(0,KEY_DIR_4);
								// One row per gatya_atk_tbl[selOpt] entry, each pairing a "+value"
								// with the rarity label at KEY_DIR_20 spacing.
								for( loop = 0; loop < gatya_atk_tbl[app.selOpt].Length; ++loop )
								{
									drawString_sub( app, gatya_rare_str_tbl[ loop + sub ],
										ofsx1+KEY_DIR_30+214+432, ofsy1+80 + loop * KEY_DIR_20, 1
									);
								
									//文字列整形
									if(japan){
										drawString_sub( app, String.Format("＋{0}", get_str_large_num( app, gatya_atk_tbl[ app.selOpt ][ loop ],1 )), ofsx1+KEY_DIR_30+214,
										ofsy1+80 + loop * KEY_DIR_20, 1 );
									}else{
										drawString_sub( app, String.Format("+{0}", get_str_large_num( app, gatya_atk_tbl[ app.selOpt ][ loop ],1 )), ofsx1+KEY_DIR_30+214,
										ofsy1+80 + loop * KEY_DIR_20, 1 );
									}
								}
								
								// The rate rows loop over gatya_rare_tbl[2][selOpt], and the same
								// index reads gatya_op_lv_tbl[selOpt], so that row must be at
								// least as long.
								for( loop = 0; loop < gatya_rare_tbl[2][app.selOpt].Length; ++loop )
								{
									drawString_sub( app,
										get_str_large_num( app, gatya_rare_tbl[2][ app.selOpt ][ loop ], 1 )+ "％",
										ofsx1+KEY_DIR_30+214+432,
										ofsy1+270 + loop * KEY_DIR_20, 1 );
									
									drawString_sub( app,
									   String.Format( "{0}", get_str_large_num( app, gatya_op_lv_tbl[ app.selOpt ][ loop ], 1 ) ),
									   ofsx1+KEY_DIR_30+214,
									   ofsy1+270 + loop * KEY_DIR_20, 1 );
								}
								
								setFont(0,KEY_DIR_16);
							}
							}
							else
							{
								// Accessory page: a fixed four rarities read from
								// shop_price_list[0..3], with cnt kept at 0 and columns 220 px
								// apart.
								cnt = 0;
								tmp = 0;
								num = 0;
								setFont(0,KEY_DIR_16);
								__setColor( app, 0x00ffffff );
								if(japan){
									drawString_sub( app, "出現するアクセサリ",
									ofsx1+480, ofsy1+KEY_DIR_4, 1 );
								}else{
									drawString_sub( app, "Accessory: ",
									ofsx1+480, ofsy1+KEY_DIR_4, 1 );
								}
								// num counts the items already listed in earlier rarities, which
								// gives the start of each rarity in have_item_list.
								for(loop=0;loop<4;++loop)
								{
									if(app.shop_price_list[cnt+loop] > 0)
									{
										setFont(0,KEY_DIR_16);
										if(japan){
											// Labels are taken from gatya_rare_str_tbl at
											// selOpt+loop, and rates from
											// gatya_rare_tbl[3][selOpt][loop].
											str = gatya_rare_str_tbl[app.selOpt+loop];

											drawString_sub( app, str+"の出現確率【"+get_str_large_num( app, gatya_rare_tbl[3][app.selOpt][loop],1 )+"％】", ofsx1+480 , ofsy1+60+tmp/4*KEY_DIR_16, 1 );
										}else{
											str = e_gatya_rare_str_tbl[app.selOpt+loop];

											drawString_sub( app, str+" Rate: 【"+get_str_large_num( app, gatya_rare_tbl[3][app.selOpt][loop],1 )+"％】", ofsx1+480 , ofsy1+60+tmp/4*KEY_DIR_16, 1 );
										}
										gy = tmp;
										tmp += 4;
										if(japan)	setFont(0,KEY_DIR_4);
										else		setFont(0,KEY_DIR_6);
										// Items are read at have_item_list[(num + sub)*7], a
										// stride of 7 per item. For example, counts 2 then 3 put
										// the second rarity's items at 14, 21 and 28.
										for(sub=0;sub<app.shop_price_list[cnt+loop];++sub)
										{
										if(japan){
											drawString_sub( app, item_nam_tbl[app.have_item_list[num*7+sub*7]], ofsx1+KEY_DIR_6+KEY_DIR_16+tmp%4*220, ofsy1+60+KEY_DIR_22+gy/4*KEY_DIR_16+sub/4*KEY_DIR_9, 0 );
										}else{
											drawString_sub( app, e_item_nam_tbl[app.have_item_list[num*7+sub*7]], ofsx1+KEY_DIR_6+KEY_DIR_16+tmp%4*220, ofsy1+60+KEY_DIR_22+gy/4*KEY_DIR_16+sub/4*KEY_DIR_9, 0 );
										}
										
											if( tex_fbx_chg_soubi_chk(app.have_item_list[num*7+sub*7]) != 0 )
											{
												draw_ptn_sub2(app, KEY_DIR_20, ofsx1+KEY_DIR_6+KEY_DIR_16+tmp%4*220-KEY_DIR_6,ofsy1+60+KEY_DIR_22+gy/4*KEY_DIR_16+sub/4*KEY_DIR_9+1,70, 70, 0, 100 ,100 ,0 ,0 ,0 ,0 ,0 ,0);
											}
											
											tmp +=	1;
										}
										// After the inner loop, sub equals the count, so num moves
										// past this rarity's items.
										num += sub;
										// Unlike the rarity page, this rounds up to a full row but
										// adds no blank row.
										tmp = (tmp + 4 -1) / 4*4;
									}
								}
								setFont(0,KEY_DIR_16);
							}
						}
						// This closes the zoom layer opened before the page loop and restores the
						// default layer, so the footers below are drawn in screen coordinates.
						if( app.menu_pos_add_x != 0 ) {
							req_flush( 1 );
							g2d_req_init( layer_zoom[cam_layer] );
						}
						
						// Footers are drawn outside the drag layer at fixed positions.
						__setColor( app, S_ColGr );				//テキスト色
						setShadowColor( app, S_col );			//シャドウ色
						// The footnote begins with an ideographic space so the marker pattern can
						// be drawn over its start.
						if(japan) item_word = "\u3000付きのものは、装備時に戦闘中のキャラの見た目が変わります。"; 
						else item_word = "-marked equipment will change appearance.";
						
						// Non-accessory categories show the status-effect note at the top and the
						// side arrows; the accessory category only shows the footnote, at a lower
						// position.
						if(gatya_category_tbl[catIdx, app.selEqu] != 1)
						{
							__setColor( app, S_ColGr );
							if(japan) drawString_sub( app, "「気絶・ＨＰ自動回復」は「効果が４分の１」になります。", 480, KEY_DIR_6, 1 );
							else drawString_sub( app, "Swoon/Auto-Restore effect value will be reduced to 1/4.", 480, KEY_DIR_6, 1 );
							
							// Only category 0 adds the appearance footnote under the status-effect
							// note.
							if(gatya_category_tbl[catIdx, app.selEqu] == 0)
							{
								__setColor( app, S_ColGr );
								setShadowColor( app, S_col );
								drawString_sub( app, item_word, 480, KEY_DIR_MAX, 1 );
								// The marker is placed left of the centred text: 480 minus half
								// the text width, less 7 in Japanese or KEY_DIR_18 in English.
								if(japan) draw_ptn_sub2( app, KEY_DIR_20, 480 -get_str_width( item_word )/2-7,60,100, 100, 0, 100 ,100 ,0 ,0 ,0 ,0 ,0 ,0);
								else draw_ptn_sub2( app, KEY_DIR_20, 480 -get_str_width( item_word )/2-KEY_DIR_18,60,100, 100, 0, 100 ,100 ,0 ,0 ,0 ,0 ,0 ,0);
							}
							menu_allow_draw(app, KEY_DIR_2, 920, 302);
						}
						else
						{
							__setColor( app, S_ColGr );
							drawString_sub( app, item_word, 480 ,KEY_DIR_1, 9 );
							if(japan) draw_ptn_sub2( app, KEY_DIR_20, 480 -get_str_width( item_word )/2-7,KEY_DIR_SC_DN,100, 100, 0, 100 ,100 ,0 ,0 ,0 ,0 ,0 ,0);
							else draw_ptn_sub2( app, KEY_DIR_20, 480 -get_str_width( item_word )/2-KEY_DIR_18,KEY_DIR_SC_DN,100, 100, 0, 100 ,100 ,0 ,0 ,0 ,0 ,0 ,0);
						}
						setShadowColor( app, 0x00000000 );
					}
					else if( app.selItm == 5 || app.selItm == 6 )
					{	//ガチャリザルト表示
						
						// Result screens: selItm 6 is the full-inventory stop, and selItm 5 runs
						// through genCnt phases of animation, result and continue prompt.
						setHutiColor( app, 0x00000000 );
						
						// Inventory full: a message dialog, and the gacha object is destroyed and
						// cleared so later phases see null.
						if( app.selItm == 6 )
						{
							back_mesh_draw(app);
							
							if(japan)
							{
								if( app.kakin_gatya_flg == 1 )
								dialog_style_msg_draw(app, "武器がいっぱいなのでチケット召喚を終了します。", KEY_DIR_20);
								else
								dialog_style_msg_draw(app, "武器がいっぱいなので武具と仲間召喚を終了します。", KEY_DIR_20);
							}
							else
							{
								if( app.kakin_gatya_flg == 1 )
								dialog_style_msg_draw(app, "Carrying too many weapons to continue.", KEY_DIR_20);
								else
								dialog_style_msg_draw(app, "Carrying too many weapons to continue.", KEY_DIR_20);
							}
							// GatyaObject is destroyed once and nulled, so later frames skip this.
							if( GatyaObject != null ){
								GatyaObject.Destroy();
								GatyaObject = null;
							}
						} else {
						// Phase 0 is the animation in progress, with a Skip button registered
						// under KEY_DIR_4.
						if( app.genCnt == 0 )
						{
							window_draw(app,378,KEY_DIR_6,204,USER_KEY_BUTTON_MAX,SYS_KEY_BUTTON_OFF,0,100,100);
							
							__setColor( app, 0x00ffffff);
							if(japan) drawString_sub( app, "召喚中････",480, KEY_DIR_22, 1 );
							else drawString_sub( app, "Playing...",480, KEY_DIR_22, 1 );
							
							// The value passed to draw_win_cur_area is 128, plus bit 0x4000 with a
							// yellow label when sys_save[KEY_DIR_17] is set; the review buttons
							// use the same combination.
							num = 128;
							setShadowColor( app, 0x00000000 );
							if( app.sys_save[KEY_DIR_17] != 0 ) {
								__setColor( app, 0x00ffff00 );
								num |= 0x4000;
							}
							draw_win_cur_area(	app, 386+1, 550, 186, USER_KEY_BUTTON_MAX,
														num,
														3,
														100,
														KEY_DIR_4
									);

							if(japan) drawString_sub_key( app, "スキップ", 480, 566, 1, KEY_DIR_4 );
							else drawString_sub_key( app, "Skip", 480, 566, 1, KEY_DIR_4 );
							
							// Phase 1 is only reached through GatyaObject: either a skip input or
							// the animation reporting its end.
							if( GatyaObject != null ){
								// A skip input ends the animation and clears the camera shake
								// state, so no shake carries into the result display.
								if((app.joyTrg & 1280L)!=0 || (app.joyOldOffTrg & _KEY_DIR_4)!=0){
									app.genCnt = 1;
									cam_shake_set_id = -1;
									cam_shake_flg = false;
									cam_shake_time = 0;
									GatyaObject.EndAnimation();
								}
								// An animation that finishes by itself also advances to phase 1.
								if(GatyaObject.endAnimation){
									app.genCnt = 1;
								}
							}
						}
						else if( app.genCnt == 1) {	//リザルト表示
							
	                        string str0 = string.Empty;
							
							// Phase 1 draws the result panel. A null GatyaObject means a single
							// stored result; otherwise the object's list of results is shown as a
							// grid.
							back_mesh_draw(app);
							window_draw(app,8,205,944,220,SYS_KEY_BUTTON_OFF,0,100,100);
							

							// The single result uses app.gatya_rare, code_put_work_str and
							// generate_data filled in elsewhere.
							if( GatyaObject == null ) {
							
							loop = 0;
							// This is the same one-step rarity shift as the listing, applied
							// unless kakin_gatya_flg is 1.
							if( app.kakin_gatya_flg != 1 ) loop = 1;
							
							__setColor( app, 0x00ffff00 );
							if(japan){
								drawString_sub( app, "【"+gatya_rare_str_tbl[app.gatya_rare+loop]+"】",480, 227, 5 );
							}else{
								drawString_sub( app, "【"+e_gatya_rare_str_tbl[app.gatya_rare+loop]+"】",480, 227, 5 );
							}
							
							draw_ptn( app, 486 + app.gatya_rare + loop, 448, KEY_ALL_WORK_IDX );

							window_draw(app,KEY_DIR_2,8,928,92,KEY_DIR_18,0,100,100);
							__setColor( app, 0x00ffffff );
							// Mode 0 shows one named item with a description. Other modes list
							// generate_data[0] received items.
							if( app.kakin_gatya_mode == 0 )
							{
	                            // Items numbered 140 and above are not equipment. Their text moves
	                            // KEY_DIR_6 down and their icon 4 px left, and in English also 4
	                            // px up.
	                            int iconOfs = (app.generate_data[0] < 140)? 0: -4;
	                            int sumi = (app.generate_data[0] < 140)? 0: KEY_DIR_6;
	                            int yakiniku = 0;
	                            if(japan == false){
	                               yakiniku = (app.generate_data[0] < 140)? 0 : -4;
	                            }
	                            app.fontHeight = KEY_DIR_22;
								// _code_drawString2 returns the drawn width, which is used to
								// place the icon left of the centred name. fontHeight is set to
								// KEY_DIR_22 for this call only and then reset.
								int kalpy = _code_drawString2( app, app.code_put_work_str[0], 480, 279 + sumi, 0, 1, 0 );
								app.fontHeight = KEY_DIR_1;
								draw_ptn_sub(app,177,912, 367 + ((app.sysTim / 4) %5),80,80,0);//ゴールド

								// 入手した装備を呼ぶ
								if( app.generate_data[0] >= 140 ) {	// 装備じゃない
									// Non-equipment items use generate_data[0] directly as the
									// description index.
									num = app.generate_data[0];
								} else {
	                                
									// Equipment data in scr_hensu[1860+selUse] is packed. Bits
									// 8-15 go to get_wep_slot_num and wep_option_draw, and the low
									// byte plus 80 is the item number; for example, 0x0305 gives
									// option value 3 and item 85.
									loop = get_wep_slot_num( app,(short)( ((app.scr_hensu[ 1860+app.selUse]) >>8)&255) );
									if(loop > 0)
									{
										// This centres the option slots: n slots start at 480 -
										// (n-1)*84 - 84, e.g. 3 slots start at x 228.
										int test3 = 480-(loop-1)*84-84;
										wep_option_draw(app,test3,330,(short)( ((app.scr_hensu[1860+app.selUse]) >>8)&255),3,100);
									}
									num = (short)(( app.scr_hensu[ 1860+app.selUse ] ) &255) + 80;
	                            }

	                            __setColor( app, 0x00ffffff );
								// Descriptions are two lines per item, at item_setumei_tbl[num*2]
								// and [num*2+1].
								for(sub=0;sub<2;++sub)
								{
	                                if(japan){
									    drawString_sub( app,get_quest_setumei_chg(app, item_setumei_tbl[(num<<1)+sub] ),480,
									     KEY_DIR_1+sub*KEY_DIR_24,9 );
	                                }else{
	                                	drawString_sub( app,get_quest_setumei_chg(app, e_item_setumei_tbl[(num<<1)+sub] ),480,
									     KEY_DIR_1+sub*KEY_DIR_24,9 );
	                                }
								}

								// The icon is drawn only when gatya_icon_show_flg[0] is set.
								if( app.gatya_icon_show_flg[0] ) {
									if(japan)
									{
										draw_ptn_sub2( app, get_item_icon(num),480 - kalpy/2 - KEY_DIR_SHARP + iconOfs, 279 + sumi - 2 + yakiniku, 100, 100, 0, 100 ,100 ,0 ,0 ,0 ,0 ,0 ,0);
									} else {
										draw_ptn_sub2( app, get_item_icon(num),480 - kalpy/2 - 60 + iconOfs, 274 + sumi - 2 + yakiniku, 100, 100, 0, 100 ,100 ,0 ,0 ,0 ,0 ,0 ,0);
									}
								}
							}
							else
							{
								// The list block moves up KEY_DIR_2 for each extra line and places
								// lines KEY_DIR_18 apart.
								for(loop=0;loop<app.generate_data[0];++loop)
								{
									if(japan) str0 = app.code_put_work_str[loop]+"を手に入れました！";
									else str0 = app.code_put_work_str[loop]+" received!";
									// The icon and description after this loop use
									// renzoku_wep_idx_save[0], and the icon's x is worked out from
									// the str0 left by the final iteration.
									drawString_sub( app,str0,480, 311-(app.generate_data[0]-1)*KEY_DIR_2+ loop*KEY_DIR_18+10 ,1 );
								}
								draw_ptn_sub( app, 177,912, 367 + ((app.sysTim / 4) %5),80,80,0);//ゴールド
								draw_ptn_sub2( app, get_item_icon(app.renzoku_wep_idx_save[0]) ,
									480 - get_str_width( str0 )/2-KEY_DIR_SHARP,311-(app.generate_data[0]-1)*KEY_DIR_2+10-2, 100, 100, 0, 100 ,100 ,0 ,0 ,0 ,0 ,0 ,0
								);
								
								__setColor( app, 0x00ffffff );
								
								for(sub=0;sub<2;++sub)
								{
									if(japan){
									drawString_sub( app,get_quest_setumei_chg(app, item_setumei_tbl[ (app.renzoku_wep_idx_save[0]<<1) +sub ]),480,
									     KEY_DIR_1+sub*KEY_DIR_24,9 );
									}else{
										drawString_sub( app,get_quest_setumei_chg(app, e_item_setumei_tbl[ (app.renzoku_wep_idx_save[0]<<1) +sub ]),480,
									     KEY_DIR_1+sub*KEY_DIR_24,9 );
									}
								}
							}
							// Key 14 covers the whole screen, so any tap on the single result
							// counts.
							sys_key_req(14, -screen_ofx, -screen_ofy, screen_width, screen_height, 1, 2);
							} else {
							
							// Results are laid out in two rows of listCount, the rounded-up half
							// of the count; for example, 11 items give 6 per row.
							System.Collections.Generic.List<Gatya.Item> lst;
							lst  = GatyaObject.GetList();
							int listCount;
							listCount = lst.Count/2+lst.Count%2;
					        // A direct tile press selects get_sc_key_idx minus one, matching the
					        // KEY_DIR_1+i ids registered for the tiles.
					        if((app.joyTrg & 0x3FF8000L)!=0)
	        				{
	                        	snd_req_sub( app, KEY_DIR_9, 1 );
	                            // Sound plays on every selection change.
	                            GatyaObject.select = ( get_sc_key_idx(app.joyTrg & 0x3FF8000L) - 1 );
					        }
					        if((app.joyTrg&128)!=0)
					        {
					        	snd_req_sub( app, KEY_DIR_9, 1 );
					        	GatyaObject.select--;
					        }else if((app.joyTrg&64)!=0){
					        	snd_req_sub(app,KEY_DIR_9,1);
					            GatyaObject.select++;
					        }else if((app.joyTrg&1)!=0 && GatyaObject.select>=listCount){
				        		snd_req_sub(app,KEY_DIR_9,1);
				        		GatyaObject.select-=listCount;
					        }else if((app.joyTrg&8)!=0 && GatyaObject.select < listCount){
				        		snd_req_sub(app,KEY_DIR_9,1);
				        		GatyaObject.select+=listCount;
					        }
	                        int sumo;
							sumo = 0;
							int suso;
							suso = KEY_DIR_23;
	                		int radi;
	                		radi = 78; 
	                		
							int topos;
							topos = GatyaObject.select;
							// Tile positions come from GatyaObject around the centre (480, 320).
							for(int i=0;i<lst.Count;++i){
								int posx;
								int posy;
								posx = GatyaObject.GetResultPosX(i, 480)+KEY_DIR_1;
								posy = GatyaObject.GetResultPosY(i, 320)+KEY_DIR_SC_DN;
								// The selected tile bobs by sysTim/4%4 px and uses the
								// icade_col_par_get value. It is not registered as a key, while
								// every other tile gets key KEY_DIR_1+i.
								if(topos == i){
									draw_ptn_sub2( app, 486 + lst[i].Rarity, posx, posy+app.sysTim/4%4, 100, 100, 0, 100 ,icade_col_par_get() ,0 ,0 ,0 ,0 ,0 ,0);
									draw_ptn_sub2( app, 828 + lst[i].Rarity, posx+suso+sumo , posy+radi+app.sysTim/4%4, 100, 100, 0, 100, icade_col_par_get(), 0, 0, 0, 0, 0, 0);
								}else{
									draw_ptn( app, 486 + lst[i].Rarity, posx, posy);
									draw_ptn_sub2( app, 828+lst[i].Rarity,posx+suso+sumo,posy+radi,100,100,0,100,100,0,0,0,0,0,0);
									sys_key_req(KEY_DIR_1+i,posx, posy, USER_KEY_BUTTON_MAX, USER_KEY_BUTTON_MAX,1,2 );
								}
							}
							
		
							// The selected result drives the shared panel: rarity picture, label
							// and text.
							draw_ptn( app, 486 + lst[ topos ].Rarity , 448, KEY_ALL_WORK_IDX );
							// The selected item's text is copied into code_put_work_str[0], so the
							// name drawing below matches the single-result path.
							app.code_put_work_str[0] = lst[ topos ].text;
							
							__setColor( app, 0x00ffff00 );
							
							if(japan){
								drawString_sub( app, "【"+gatya_rare_str_tbl[lst[topos].Rarity]+"】",480, 227, 5 );
							}else{
								drawString_sub( app, "【"+e_gatya_rare_str_tbl[lst[topos].Rarity]+"】",480, 227, 5 );
							}
							window_draw(app,KEY_DIR_2,8,928,92,KEY_DIR_18, 0, 100, 100);
							if( app.kakin_gatya_mode == 0 )
							{
								// ItemID below 140 is equipment and is decoded from
								// scr_hensu[1860+ItemID] the same way as the single result; 140
								// and above is used directly.
								int gx2 = (lst[topos].ItemID < 140 )?0:KEY_DIR_6;
								app.fontHeight = KEY_DIR_22;
								int kalpy = _code_drawString2( app, app.code_put_work_str[0], 480, 270 + gx2, 0, 1, 0 );
								app.fontHeight = KEY_DIR_1;
								if( lst[topos].ItemID >= 140 )	num = lst[topos].ItemID;
								else
								{
									// The option value in bits 8-15 sets the slot count and the
									// option icons.
									loop = get_wep_slot_num( app,(short)( ((app.scr_hensu[ 1860+lst[topos].ItemID]) >>8)&255) );
									if(loop > 0)
									{
										int radi2 = 480-(loop-1)*84-84;
										wep_option_draw(app,radi2,330,(short)( ((app.scr_hensu[1860+lst[topos].ItemID])>>8)&255)  ,3,100);
									}
									num = (short)(( app.scr_hensu[ 1860+lst[topos].ItemID ] ) &255) + 80;
								}
								// ここで装備の説明を表示
								__setColor( app, 0x00ffffff );
								for(sub=0;sub<2;++sub)
								{
	                                if(japan){
									    drawString_sub( app,get_quest_setumei_chg(app, item_setumei_tbl[(num<<1)+sub] ),480,
									     KEY_DIR_1+sub*KEY_DIR_24,9 );
									}else{
										drawString_sub( app,get_quest_setumei_chg(app,  e_item_setumei_tbl[(num<<1)+sub] ),480,
									     KEY_DIR_1+sub*KEY_DIR_24,9 );
									}
								}

								// The per-tile flag gatya_icon_show_flg[topos] decides whether
								// this item's icon is shown.
								if( app.gatya_icon_show_flg[topos] ){
									if(japan){
										draw_ptn_sub2( app, get_item_icon(num),480 - kalpy/2 - KEY_DIR_SHARP,259 + gx2 - 2 + 4, 100, 100, 0, 100 ,100 ,0 ,0 ,0 ,0 ,0 ,0);
									} else {
										draw_ptn_sub2( app, get_item_icon(num),480 - kalpy/2 - 60,259 + gx2 - 2 + 4, 100, 100, 0, 100 ,100 ,0 ,0 ,0 ,0 ,0 ,0);
									}
								}
							}
							else
							{
								// Other modes show a "received" line and descriptions indexed by
								// ItemID directly, with no equipment decoding.
								__setColor( app, 0x00ffffff );
								if(japan)	str0 = lst[ topos ].text+"を手に入れました！";
								else str0 = lst[ topos ].text+" received!";
								drawString_sub( app, str0, 480, 311-(app.generate_data[0]-1)*KEY_DIR_2, 1 );
								draw_ptn_sub2( app, get_item_icon( lst[ topos ].ItemID), 480 - get_str_width( str0 )/2-KEY_DIR_SHARP,311-(app.generate_data[0]-1)*KEY_DIR_2 - 2, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
					
								
								__setColor( app, 0x00ffffff );
								
								for(sub=0;sub<2;++sub){
									if(japan){
										drawString_sub( app,get_quest_setumei_chg(app, item_setumei_tbl[(lst[topos].ItemID<<1)+sub ]),480,
										KEY_DIR_1+sub*KEY_DIR_24,9 );
									}else{
										drawString_sub( app,get_quest_setumei_chg(app,  e_item_setumei_tbl[(lst[topos].ItemID<<1)+sub ]),480,
										KEY_DIR_1+sub*KEY_DIR_24,9 );
									}
								}
							}
							
							}
						}
						else if( app.dialogFlg == 0 )
						{
							// Any other phase, with no dialog open, is the continue prompt. The
							// ticket count is snapshotted for the panel, and the gacha object is
							// released.
							app.gatya_ticket_num = GetTicket(app);
							if( GatyaObject != null ){
								GatyaObject.Destroy();
								GatyaObject = null;
							}
							
							// When tickets have run out, the prompt is skipped and selItm goes
							// back to the top page.
							if(ticket_zero == true){
								app.selItm = 0;
							} else {
								back_mesh_draw(app);

								if(japan)
								{
									sel_window_draw(app, 5,220, menu_sel_str_tbl[KEY_DIR_26],  menu_sel_ans_str_tbl[KEY_DIR_26],  2, app.selPos, KEY_DIR_20, 0);
								}
								else
								{
									sel_window_draw(app, 5,220, e_menu_sel_str_tbl[KEY_DIR_26],  e_menu_sel_ans_str_tbl[KEY_DIR_26],  2, app.selPos, KEY_DIR_20, 0);
								}
								__setColor( app, 0x00ffffff );
								if(japan)	drawString_sub( app, "続けて、挑戦しますか？", 480, 242, 1 );	//注意文
								else		drawString_sub( app, "Continue playing?", 480, 242, 1 );	//注意文
								__setColor( app, 0x00fff787 );
								// The cost line uses this priority: gift tickets (kakin_gatya_flg
								// 1); then one ticket for a single pull while tickets remain; then
								// currency by mode 0 prices; then the other prices. The confirm
								// dialog below uses the same price tables.
								if( app.kakin_gatya_flg == 1 ) {
									if(japan) {
										if( app.gatya_renzoku_flg != 0 )
											drawString_sub( app, String.Format("ギフトチケット{0}枚消費",
											get_str_large_num( app, gatya_10_price_tbl[0] ,1 )), 480,
											242 + 32, 5 );
										else	drawString_sub( app, "ギフトチケット１枚消費", 480, 242 + 32, 5 );
									} else {
										if( app.gatya_renzoku_flg != 0 )
											drawString_sub( app, String.Format("Cost: {0} Tickets",
											get_str_large_num( app, gatya_10_price_tbl[0] ,1 )), 480,
											242 + 32, 5 );
										else	drawString_sub( app, "Cost: 1 Ticket", 480, 242 + 32, 5 );
									}
								} else if( GetTicket( app ) > 0 && app.gatya_renzoku_flg == 0 ) {
									// Normal tickets only cover single pulls; a 10-pull falls
									// through to the currency cost.
									if(japan)	drawString_sub( app, "チケット１枚消費", 480, 242 + 32, 5 );
									else		drawString_sub( app, "Cost: 1 Ticket", 480, 242 + 32, 5 );
								} else if( app.kakin_gatya_mode == 0 ) {
									if(japan) {
										if( app.gatya_renzoku_flg != 0 )
											drawString_sub( app, String.Format("天星石{0}個消費",get_str_large_num(app, gatya_10_price_tbl[1] ,1 )), 480, 242 + 32, 5 );
										else	drawString_sub( app, String.Format("天星石{0}個消費",get_str_large_num(app, gatya_price_tbl[app.selOpt] ,1 )), 480, 242 + 32, 5 );
									} else {
										if( app.gatya_renzoku_flg != 0 )
											drawString_sub( app, String.Format("Cost: {0} ALP",get_str_large_num(app, gatya_10_price_tbl[1] ,1 )), 480, 242 + 32, 5 );
										else	drawString_sub( app, String.Format("Cost: {0} ALP",get_str_large_num(app, gatya_price_tbl[app.selOpt] ,1 )), 480, 242 + 32, 5 );
									}
								} else {
									if(japan) {
										if( app.gatya_renzoku_flg != 0 )
											drawString_sub( app, String.Format("天星石{0}個消費", get_str_large_num(app, gatya_10_price_tbl[2] ,1 )), 480, 242 + 32, 5 );
										else	drawString_sub( app, String.Format("天星石{0}個消費",  get_str_large_num( app,gatya_price_tbl[3] ,1 )), 480, 242 + 32, 5 );
									} else {
										if( app.gatya_renzoku_flg != 0 )
											drawString_sub( app, String.Format("Cost: {0} ALP", get_str_large_num(app, gatya_10_price_tbl[2] ,1 )), 480, 242 + 32, 5 );
										else	drawString_sub( app, String.Format("Cost: {0} ALP",  get_str_large_num( app,gatya_price_tbl[3] ,1 )), 480, 242 + 32, 5 );
									}
								}
							}
						}
						// Queued 2D requests for both result screens are drawn here, after all
						// phase drawing.
						draw_2d_req_draw(app);
						}
					}
					else
					{
						// Gacha top page: three bottom buttons, the ticket pages with two pull
						// buttons each, and confirm dialogs for selItm 1 and 9.
						catIdx = 1;
						//画面ずらし
						ofsx1 = ofsx = 0;
						ofsy1 = ofsy = 0;
						// Bottom buttons are drawn only when not dragging.
						if( app.menu_pos_add_x == 0 )
						{
							for( loop = 0; loop < 3 ; loop++ )
							{
								sub = 0;
								// With the event flag, only button 0 is drawn, shifted 90 px
								// right, with offset KEY_DIR_28 instead of 92.
								if( app.gatya_event_flg != 0 ) {
									if( loop != 0 ) {
										break;
									}
									sub = 90;
								}
								bool selected = false;
								tmp = 100;
								// A button is highlighted when its index is selBtl, the cursor row
								// (selCurSubPos) is 3 and sys_save[KEY_DIR_17] is set.
								if( app.selBtl == loop && app.selCurSubPos == 3 && app.sys_save[KEY_DIR_17] != 0 ) {
									tmp = icade_col_par_get();
									selected = true;
								}
								num = 0;
								// Buttons get key ids KEY_DIR_2+loop only on the idle top page
								// (selItm 0, no dialog); a 0 id leaves them inactive.
								if( app.selItm == 0 && app.dialogFlg == 0 ) {
									num = KEY_DIR_2 + loop;
								}
								if(	loop == 2 ){
									int pointflag;
									pointflag = kakin_dat_get(app);
									// The currency purchase button is also deactivated when the
									// held amount is 99999 or more.
									if(pointflag>=99999){
										num = 0;
									}
									draw_win_cur_area(	app, KEY_DIR_28, 560, 224, USER_KEY_BUTTON_MAX,
														selected ? 0x4080 : 0x80,
														num
									);
									if( selected ) {
										__setColor( app, 0x00ffff00 );
									} else {
										__setColor( app, 0x00ffffff );
									}
									
									// Inactive buttons are greyed: 0xa0a0a0, or 0xa0a000 when
									// highlighted.
									if( num == 0 ) {
										if( selected ) {
											__setColor( app, 0x00a0a000 );
										} else {
											__setColor( app, 0x00a0a0a0 );
										}
									}
									
									if(japan) drawString_sub( app, "\u3000天星石購入", 156, 576, 1 );
									else drawString_sub( app, "\u3000Buy ALP", 156, 576, 1 );
									draw_ptn( app, 192, 156-98 , 576 );
								}
								else
								{
									int buttonWord;
									buttonWord = 92;
									if(app.gatya_event_flg != 0){
										buttonWord = KEY_DIR_28;
									}
									// Button x is SYS_KEY_BUTTON_ON + loop*236 + sub + buttonWord.
									if(japan) menu_button_draw(app, SYS_KEY_BUTTON_ON + loop * 236 + sub + buttonWord, 564, 0, 0, (( ((app.selBtl == loop) && (app.selCurSubPos == 3)))?(1):(0)), tmp, num, 0, gacya_help[loop], 0, 0xffffff );
									else menu_button_draw(app, SYS_KEY_BUTTON_ON + loop * 236 + sub + buttonWord, 564, 0, 0, (( ((app.selBtl == loop) && (app.selCurSubPos == 3)))?(1):(0)), tmp, num, 0, e_gacya_help[loop], 0, 0xffffff );
								}
							}
						}
						
						// The drag area covers the whole screen for page flicks.
						drag_area_set(0,
										-screen_ofx, -screen_ofy,
										screen_width, screen_height,
										0, 0, 0, 0,
										0, 0, 0, 0
									);
						// This is the same layer setup and two-pass paging as the item list; see
						// there for the offset arithmetic.
						if( app.menu_pos_add_x != 0 ) {
							req_flush( 1 );
							g2d_req_init( layer_zoom[cam_layer],
											(float)(ofsx + KEY_DIR_30 + screen_ofx),
											(float)((ofsy + 104) - screen_ofy),
											(float)(868),
											512,
											(float)(434),
											(float)(256)
										);
							ofsx -= ofsx + KEY_DIR_30 + screen_ofx;
							ofsy -= ofsy + 104 + screen_ofy;
							loopMax = 2;
						}
						
						
						__setColor( app, 0x00ffffff );
						setShadowColor( app, 0x00000000 );
						
						save_itm_idx = app.itemIdxSta;
						for( loopCnt = 0; loopCnt < loopMax; loopCnt++ )
						{
							ofsx1 = ofsx + app.menu_pos_add_x;
							if( loopCnt != 0 && app.menu_pos_add_x > 0 ) loopVal = -1;
							if( app.menu_flick_jump_idx >= 0 && loopCnt > 0 ) {
								save_itm_idx = app.menu_flick_jump_idx;
							} else {
							save_itm_idx += ( loopCnt * loopVal );
							}
							ofsx1 += ( 960 * ( loopCnt * loopVal ) );
							
							ofsy1 = ofsy;
														
							// Here the page category comes from save_itm_idx, so each drawn page
							// picks its own banner (479 or 478) and button patterns.
							cnt = gatya_category_tbl[catIdx, save_itm_idx];
							int pictGaTiChiKetNumber = ( cnt != 0 )?479:478;
							// The banner is drawn twice: first with colour value 0, then normally
							// at the same spot.
							draw_ptn_sub2( app, pictGaTiChiKetNumber, ofsx1 + KEY_DIR_30 + 70, ofsy1 + 104 + KEY_DIR_2, 100, 100, 0, 100 ,0           ,0 ,0 ,0 ,0 ,0 ,0);//影
							draw_ptn( app, pictGaTiChiKetNumber, ofsx1 + KEY_DIR_30 + 70, ofsy1 + 104 + KEY_DIR_2);
							// Each page has two pull buttons 90 px apart. Patterns are 480/481 for
							// category 0 and 482/483 otherwise, with the highlighted one using the
							// icade_col_par_get value.
							for(loop=0;loop<2;++loop)
							{
								sub = 100;
								if( app.selCurSubPos == loop && app.sys_save[KEY_DIR_17] != 0 ) {
									sub = icade_col_par_get();
								}
								// With the event flag, button 1 is drawn with colour value
								// KEY_DIR_16 and gets no key.
								if( loop == 1 && app.gatya_event_flg != 0 ) {
									sub = KEY_DIR_16;
								}
								
								// In category 0, holding tickets switches button 0 to pattern 485
								// unless the event flag is set.
								tmp = ( cnt != 0 ) ? 482 + loop : 480 + loop;
								if( cnt == 0 && GetTicket( app ) > 0 && loop == 0 && app.gatya_event_flg == 0 ) {
									tmp = 485;
								}
								
								draw_ptn_sub2( app, tmp, ofsx1 + KEY_DIR_30 + 70, ofsy1 + 104 + 184 + loop*90, 100, 100, 0, 100 ,sub ,0 ,0 ,0 ,0 ,0 ,0);
								// Pattern 484 is drawn beside button 0 while the event flag is
								// set.
								if( loop == 0 && app.gatya_event_flg != 0 ) {
									draw_ptn_sub2( app, 484 , ofsx1 + KEY_DIR_30 + 70 + 536 - 2, ofsy1 - 2 + 104 + 184 + loop*90 + KEY_DIR_2, 100, 100, 0, 100 ,sub ,0 ,0 ,0 ,0 ,0 ,0);
								}
								// Keys 14 and 15 are registered only on the idle, undragged top
								// page; while the event flag is set only key 14 is.
								if( app.selItm == 0 && app.menu_pos_add_x == 0 && app.dialogFlg == 0 ) {
									if(( loop == 0 ) || ( app.gatya_event_flg == 0 )) {
										sys_key_req( 14 + loop, ofsx1 + KEY_DIR_30 + 70, ofsy1 + 104 + 184 + loop*90, 736, 82, 1, 2);
									}
								}
							}
						}

						if( app.menu_pos_add_x != 0 ) {
							req_flush( 1 );
							g2d_req_init( layer_zoom[cam_layer] );
						}
						
						// Without the event flag, arrows are shown. Idle uses menu_allow_draw;
						// otherwise two arrows move in opposite directions by sysTim/4%4 and are
						// drawn with value 70.
						if(app.gatya_event_flg == 0){
							if( app.selItm == 0 && app.menu_pos_add_x == 0 && app.dialogFlg == 0 ){
						    	menu_allow_draw(app,KEY_DIR_2,920,300);
						    }else{
						        // Arrow patterns 187 and 188 sit at the left and right edges, both
						        // at y 300.
						        draw_ptn_sub2( app, 187, KEY_DIR_2 - (app.sysTim/4)%4, 300, 100, 100, 0, 70,100,0,0,0,0,0,0);
						        draw_ptn_sub2( app, 188, 920 + (app.sysTim/4)%4, 300, 100, 100, 0, 70,100,0,0,0,0,0,0);
						    }
						}

						setHutiColor( app, 0x00000000 );
						// Confirm dialogs for selItm 1 or 9, shown only while no other dialog is
						// open.
						if( app.selItm == 1 || app.selItm == 9 )
						{
							if( app.dialogFlg == 0 )
							{
								// A nonzero genFlg takes priority and shows the gift-ticket
								// confirmation only when kakin_gatya_flg is 1; otherwise just the
								// mesh is drawn. The selItm 9 dialog is reached only when genFlg
								// is 0.
								if( app.genFlg != 0 ) {
									back_mesh_draw(app);
									
									// Selection tables KEY_DIR_ASTER are used here, with selEqu as
									// the highlighted answer.
									if( app.kakin_gatya_flg == 1 )
									{ 
									
									if(japan)
									{
										sel_window_draw(app, 5,220, menu_sel_str_tbl[KEY_DIR_ASTER],  menu_sel_ans_str_tbl[KEY_DIR_ASTER],  2, app.selEqu, KEY_DIR_6, 0);
										__setColor( app, 0x00ffffff );
										drawString_sub( app, "ギフトチケットを消費して挑戦します。", 480, 242, 1 );	//注意文
										__setColor( app, 0xffff00 );
										drawString_sub( app, "（挑戦するを選択するとギフトチケットを消費します。）", 480, 274, 5 );	//注意文
									}
									else
									{
										sel_window_draw(app, 5,220, e_menu_sel_str_tbl[KEY_DIR_ASTER],  e_menu_sel_ans_str_tbl[KEY_DIR_ASTER],  2, app.selEqu, KEY_DIR_6, 0);
										__setColor( app, 0x00ffffff );
										drawString_sub( app, "Use a Ticket and do some pillar killing?", 480, 242, 1 );	//注意文
										__setColor( app, 0xffff00 );
										drawString_sub( app, "(Selecting ”Play” uses a Ticket.)", 480, 274, 5 );	//注意文
									}
									
									}
								} else if( app.selItm == 9 ) {
									// The selItm 9 dialog uses tables KEY_DIR_SHARP, and its
									// message follows the same priority as the continue prompt's
									// cost line.
									back_mesh_draw(app);
									if(japan)
									{
										sel_window_draw(app, 5,220, menu_sel_str_tbl[KEY_DIR_SHARP],  menu_sel_ans_str_tbl[KEY_DIR_SHARP],  2, app.selEqu, KEY_DIR_6, 0);
									}
									else
									{
										sel_window_draw(app, 5,220, e_menu_sel_str_tbl[KEY_DIR_SHARP],  e_menu_sel_ans_str_tbl[KEY_DIR_SHARP],  2, app.selEqu, KEY_DIR_6, 0);
									}
									
									if( app.kakin_gatya_flg == 1 )
									{
										if(japan)
										{
											__setColor( app, 0x00ffffff );
									        drawString_sub( app, "ギフトチケットを消費して挑戦します。", 480, 242, 1 );	//注意文
									        __setColor( app, 0xffff00 );
									        drawString_sub( app, "（挑戦するを選択するとチケットを消費します。）", 480, 274, 5 );	//注意文
										}
										else
										{
											__setColor( app, 0x00ffffff );
									        drawString_sub( app, "Use a Ticket and do some pillar killing?", 480, 242, 1 );	//注意文
									        __setColor( app, 0xffff00 );
									        drawString_sub( app, "(Selecting ”Play” uses a Ticket.)", 480, 274, 5 );	//注意文
										}
									}
									else
									{
										__setColor( app, 0x00ffffff );
										// During an event, only a plain question is shown, with no
										// cost.
										if( app.gatya_event_flg == 0 ) {
											// A single pull with tickets held costs a ticket.
											// Otherwise the currency price comes from
											// gatya_price_tbl[selOpt] or gatya_10_price_tbl[1] in
											// mode 0, or gatya_price_tbl[3] or
											// gatya_10_price_tbl[2] in other modes.
											if( GetTicket( app ) > 0 && app.gatya_renzoku_flg == 0 ) {
												if(japan)
												{
													str = "チケットを消費して１回挑戦します。";
													drawString_sub( app, str, 480, 242, 1 );	//注意文
													__setColor( app, 0xffff00 );
													drawString_sub( app, "（挑戦するを選択するとチケットを消費します。）", 480, 274, 5 );	//注意文
												}
												else
												{
											        str = "Use a Ticket and play Pillar Killers once?";
											        drawString_sub( app, str, 480, 242, 1 );	//注意文
											        __setColor( app, 0xffff00 );
													drawString_sub( app, "(Selecting ”Play” uses a Ticket.)", 480, 274, 5 );	//注意文
												}
											} else {
												if( app.kakin_gatya_mode == 0 ) {
													if(japan)
													{
														// The multi-pull text states 11 tries for the
														// gatya_10_price_tbl price.
														if( app.gatya_renzoku_flg == 0 )	str = String.Format("天星石{0}個を消費して１回挑戦します。",
															get_str_large_num( app, gatya_price_tbl[app.selOpt],1 ));
														else	str = String.Format("天星石{0}個を消費して{1}回挑戦します。",
															get_str_large_num( app, gatya_10_price_tbl[1],1 ),get_str_large_num( app, 11,1 ));
													}
													else
													{
														if( app.gatya_renzoku_flg == 0 )	str = String.Format("Use {0} ALP and play Pillar Killers once?",
															get_str_large_num( app, gatya_price_tbl[app.selOpt],1 ));
														else	str = String.Format("Use {0} ALP and play Pillar Killers {1} times?",
															get_str_large_num( app, gatya_10_price_tbl[1],1 ),get_str_large_num( app, 11,1 ));
													}
												} else {
													if(japan)
													{
														if( app.gatya_renzoku_flg == 0 )	str =
															String.Format("天星石{0}個を消費して１回挑戦します。",
															get_str_large_num( app, gatya_price_tbl[3],1 ));
														else	str =
															String.Format("天星石{0}個を消費して{1}回挑戦します。",
															get_str_large_num( app, gatya_10_price_tbl[2],1 ),get_str_large_num( app, 11,1 ));
													}
													else
													{
														if( app.gatya_renzoku_flg == 0 )
															str = String.Format("Use {0} ALP and play Pillar Killers once?",
															get_str_large_num( app, gatya_price_tbl[3],1 ));
														else
															str = String.Format("Use {0} ALP and play Pillar Killers {1} times?",
															get_str_large_num( app, gatya_10_price_tbl[2],1 ),get_str_large_num( app, 11,1 ));
													}
												}
												drawString_sub( app, str, 480, 242, 1 );	//注意文
												__setColor( app, 0xffff00 );
												if(japan)
												{
													drawString_sub( app, "（挑戦するを選択すると天星石を消費します。）", 480, 274, 5 );	//注意文
												}
												else
												{
											        drawString_sub( app, "(Selecting ”Play” uses ALP.)", 480, 274, 5 );	//注意文
												}
											}
										} else {
											if(japan)	drawString_sub( app, "挑戦しますか？", 480, 258, 1 );	//注意文
											else	drawString_sub( app, "Play Pillar Killers?", 480, 258, 1 );	//注意文
										}
									}
								}
							}
						}
						// The point shop button is drawn when not dragging, and highlighted when
						// the cursor row is 2.
						if( app.menu_pos_add_x == 0 ) {
							if( app.selCurSubPos == 2 ) {
								drawButtonKakinPointShop(app, true,0);
							} else {
								drawButtonKakinPointShop(app, false,0);
							}
						}
						
					}
				}
			}
			else if( app.selGrp == 2 )
			{
	            int asianWasYellow, eu;
	            // Both variables get the same value, 0 when isActiveKoukoku is true and 1
	            // otherwise, so both languages call drawPointIn with the same argument.
	            if( isActiveKoukoku(app) == true )	asianWasYellow = 0;
				else	asianWasYellow = 1;
				if( isActiveKoukoku(app) == true )	eu = 0;
				else	eu = 1;
				if(japan){
					drawPointIn(app,asianWasYellow);
				}else{
					drawPointIn(app,eu);
				}
			}
			else if( app.selGrp == 3 ) {
				// selGrp 3 reuses drawPointIn with variant 2, and selGrp 4 hands drawing to the
				// web view control.
				drawPointIn(app,2);
			}
			else if( app.selGrp == 4 ) {
				web_view_ctrl_draw( app );
			}
	        else if( app.selGrp == 5 )
			{
				if( app.title_jump == 0 ) {
					// The review window is drawn the same way whether or not the screen was
					// reached from the title.
					window_draw( app, 6, 130, 948, 372, 1, 1, 100, 100 );
				} else {	// ショップからタイトルに戻った時描画する
	                window_draw( app, 6, 130, 948, 372, 1, 1, 100, 100 );
				}
				
				__setColor( app, 0x00ffffff );
				if(japan){
					drawStringCenter( "このアプリのレビューを書いてみませんか？", 480, 138);
					drawStringCenter( "あなたのご意見・ご感想はゲームの発展に役立てられます！", 480, 138+34);
				} else {
					drawStringCenter( "Come write a review!", 480, 138);
					drawStringCenter( "Your ideas will help make our games even better!", 480, 172);
				}
				
				// The note about saving before transmitting is shown only when title_jump is 0.
				if( app.title_jump == 0 )
				{
					if(japan){
						drawStringCenter( "｢レビューを書く｣を選択すると､セーブ画面に", 480,274 );	//注意
						drawStringCenter( "移行し､セーブ完了後に通信を行います。",480, 308);	//注意文
					} else {
						drawStringCenter( "Selecting ”Write a Review” will take you to the save", 480,274 );	//注意
						drawStringCenter( "screen and after saving a transmission will occur.",480, 308);	//注意文
					}
				}
				// Two buttons, keys 14 and 15, stacked 90 px apart at y 322 and 412.
				for(loop=0;loop<2;++loop)
				{
					__setColor( app, 0x00ffffff );
					
					num = 4;
					sub = 0;
					int tblnum = 1;
					// The highlighted button gets a yellow label, bit 0x4000 in num, bit 4 in
					// tblnum and sub 3; otherwise num is 4, tblnum 1 and sub 0.
					if( app.selAsk == loop && app.sys_save[KEY_DIR_17] != 0 ) {
						__setColor( app, 0x00ffff00 );
						setHutiColor( app, 0x00000000 );
						num |= 0x4000;
						tblnum |= 4;
						sub = 3;
					}
					// Button boxes are 513 wide starting at x 224, centred near x 480 where the
					// labels are drawn.
					draw_win_cur_area(	app, 324-100, 322+loop*90,513,60,
										num,
										sub,
										100,
										14+loop
								);
					if(japan) drawString_sub_key( app, yohyou[loop], 480, 340+loop*90-5, tblnum, 14+loop );
					else drawString_sub_key( app, e_yohyou[loop], 480, 340+loop*90-5, tblnum, 14+loop );
				}
			}
		}
		// The shop overlay is drawn last, over everything else, and is skipped by either early
		// return.
		if(isKakinShop(app))
		{
			drawKakinShopBack(app, 1);
		}
	}
}

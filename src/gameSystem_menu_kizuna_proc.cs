/*
 * Lists the bond areas on each tab, works out how far each one is from being unlocked, and draws
 * the result. jinkei_list_set asks jinkei_kaihou_chk about every area on a tab and stores one code
 * per row in have_item_list: 9999 for the remove row, -1 for locked, 500+n when every requirement
 * is met, 900+n when only some are met, and plain n when already unlocked. menu_kizuna_draw
 * decodes these codes to pick description lines and a recipe built by jinkei_recipe_str_get into
 * sys_msg[0] and sys_msg[1], and at selSys 2 it draws a confirm window. menu_kizuna_ret steps back
 * from that window or closes the menu, and menu_skill_init sets up and registers a separate skill
 * menu.
 */
using System;
using System.Text;

public partial class gameSystem
{
    //[絆エリア番号] 解放に必要な仲間 (0〜: 仲間番号, 110〜: 職業, 130〜: 種族, 137: 四天王)。最大 4 つ
    private short[][] jinkei_kumiawase_tbl = {
        new short[] { 0 }, new short[] { 1 }, new short[] { 2 }, new short[] { 3 },
    };
    //[タブ] 並べる絆エリア番号。タブ 4 (荒野) は空なので表示されない
    private byte[][] jinkei_narabi_tbl = {
        new byte[] { 0 }, new byte[] { 1 }, new byte[] { 2 }, new byte[] { 3 }, new byte[] { },
    };
    //[タブ] 名前 (jinkei_type_max = 5)
    private string[] jinkei_type_name = { "絆1", "絆2", "絆3", "絆4", "荒野" };
    /// <summary>
    /// English tab labels, used instead of jinkei_type_name when japan is false; menu_kizuna_draw
    /// indexes both arrays with the same tab index.
    /// </summary>
    private string[] e_jinkei_type_name = { "Bond 1", "Bond 2", "Bond 3", "Bond 4", "Wilds" };

	/// <summary>
	/// Redraws the whole bond menu each frame from GameLib state; the row codes it decodes must
	/// already have been written by jinkei_list_set.
	/// </summary>
	void menu_kizuna_draw(GameLib app)
	{
        int i;
        int j;

		// 全体ウインドウ
		window_draw(app, 0, 0, 960, 640, 1, 0, 100, 100);
		// 上部ウィンドウ
		window_draw(app, 16, 8, 928, 92, 32, 0,100,100);
		// 文章ウインドウ
		window_draw(app, 97, 533, 762, 92, 32, 0,100,100);
		// 説明用選択枠
		window_draw(app, 44, 104, 868, 368, 1, 0,100,100);

		drag_area_set(0, -screen_ofx, -screen_ofy, screen_width, screen_height, 0, 0, 0, 0,  0,0, 0, 0);

 		for(i=0;i<app.jinkei_type_max;i++)
		{
			int window_col=64;
			// Tabs are 172 apart and centred on 480; with jinkei_type_max 5 the left edges are 58,
			// 230, 402, 574 and 746, so the middle tab spans 402 to 558 with its label drawn at
			// 480.
			int now_pos_x=402-(app.jinkei_type_max-1)*86+i*172;
			int now_pos_y=468;
			__setColor(app,0xffffff);
			// The selected tab gets the 16384 window flag and yellow text only while
			// sys_save[KEY_DIR_17] is set and focus is on the tabs (selSys 0); otherwise it gets
			// the 1<<25 flag.
			if( app.selGrp==i )
			{
				if( app.sys_save[KEY_DIR_17]!=0 && app.selSys==0)
				{
					window_col|=16384;	// ハイライトウインドウ
					__setColor(app,0xffff00);
				}
				else
				{
					window_col|=(1<<25);
				}
			}
			window_draw(app,now_pos_x,now_pos_y,156,56,window_col,0,100,100);
			if(japan)	drawString_sub(app,jinkei_type_name[i],now_pos_x+78,now_pos_y+12,1);
			else drawString_sub(app,e_jinkei_type_name[i],now_pos_x+78,now_pos_y+12,1);
			// Tab touch regions are keyed 14+i and are not registered while the confirm window or
			// a dialog is open.
			if( app.selSys!=2 && app.dialogFlg==0 )
			{
				sys_key_req(14+i, now_pos_x,now_pos_y, 156, 56, 1, 2);
			}
		}
		
		// The page count rounds up to six rows per page, so 7 rows give (7+5)/6 = 2 pages; during
		// a flick jump the target index sets the page instead of itemIdxSta.
		if(app.menu_flick_jump_idx<0)
		{
			page_window_draw(app, 480, 442, 22, 36, (app.have_item_list_max+ 6-1)/6, app.itemIdxSta/6, app.menu_pos_add_x, 960);
		}
		else
		{
			page_window_draw(app, 480, 442, 22, 36, (app.have_item_list_max+ 6-1)/6, app.menu_flick_jump_idx/6, 0, 960);
		}
		// Text for the selected row is drawn only if the list has rows and is not scrolling
		// sideways.
		if( app.have_item_list_max>0 && app.menu_pos_spd_x==0)
		{
			__setColor(app,0xffffff);
			if( app.selSys==1 )
			{
				// The top description shows only while focus is on the list (selSys 1).
				if(app.have_item_list[app.itemIdx]==9999)
				{
					if(japan)	drawString_sub(app, "使用中の絆エリアを外す。",480, 20, 1);
					else drawString_sub(app, "Removes the bond being used.",480, 20, 1);
				}
				else
				if( app.have_item_list[app.itemIdx]>=0 && app.have_item_list[app.itemIdx]<900 )//有効型
				{
					for(i=0;i<2;i++)
					{
						if(japan)
						{
							if(app.have_item_list[app.itemIdx]>=500) drawString_sub(app, get_quest_setumei_chg(app,jinkei_setumei_list[(app.have_item_list[app.itemIdx]-500)*2+i]),480, 20+i*38, 1);
							else drawString_sub(app, get_quest_setumei_chg(app,jinkei_setumei_list[app.have_item_list[app.itemIdx]*2+i]),480, 20+i*38, 1);
						}
						else
						{
							if(app.have_item_list[app.itemIdx]>=500) drawString_sub(app, get_quest_setumei_chg(app,e_jinkei_setumei_list[(app.have_item_list[app.itemIdx]-500)*2+i]),480, 20+i*38, 1);
							else drawString_sub(app, get_quest_setumei_chg(app,e_jinkei_setumei_list[app.have_item_list[app.itemIdx]*2+i]),480, 20+i*38, 1);
						}
					}
				}
				else
				{
					if(japan)drawString_sub(app,"？？？？？？？？？？？？？",480, 39,1);
					else drawString_sub(app,"???",480, 39,1);
				}
			}
			// 文書作成
			if(app.have_item_list[app.itemIdx]!=9999)
			{
				if( app.have_item_list[app.itemIdx]>=0 )//有効型
				{
					// Partly met rows (900+n) use chk_mode 1, which hides requirements not yet
					// met; the other rows list every requirement.
					if( app.have_item_list[app.itemIdx]>=900 )
					{
						jinkei_recipe_str_get(app,app.have_item_list[app.itemIdx]-900,1);
					}
					else if( app.have_item_list[app.itemIdx]>=500 )
					{
						jinkei_recipe_str_get(app,app.have_item_list[app.itemIdx]-500,0);
					}
					else
					{
						jinkei_recipe_str_get(app,app.have_item_list[app.itemIdx],0);
					}
					// An empty second line means at most two requirements, so the closing phrase
					// gets its own line; otherwise it follows the third and fourth requirements.
					if(app.sys_msg[1]==string.Empty) 
					{
						if(japan)
						{
							drawString_sub(app,app.sys_msg[0],480, 545, 1);
							drawString_sub(app,"が加入で解放出来る",480, 583,1);
						}
						else
						{
							drawString_sub(app,app.sys_msg[0],480, 545, 1);
							drawString_sub(app," must join to unlock.",480, 583,1);
						}
					}
					else
					{
						if(japan)
						{
							drawString_sub(app,app.sys_msg[0],480, 545, 1);
							drawString_sub(app,app.sys_msg[1]+"が加入で解放出来る",480, 583,1);
						}
						else
						{
							drawString_sub(app,app.sys_msg[0],480, 545, 1);
							drawString_sub(app,app.sys_msg[1]+ " must join to unlock.",480, 583,1);
						}
					}
				}
				else
				{
					if(japan)drawString_sub(app,"？？？？？？？？？？？？？",480, 564,1);
					else drawString_sub(app,"???",480, 564, 1);
				}
			}
		}
		// Draws the six visible rows from have_item_list, with names from jinkei_name_list or
		// e_jinkei_name_list; the last argument is -1 while the confirm window is open.
		if(japan)item_list_draw2(app,72,116,300,100,420,110,
						app.have_item_list,jinkei_name_list,app.itemIdxSta,6,app.have_item_list_max,2,app.itemIdx,(app.selSys==1)?0:1,21,0,(app.selSys==2)?-1:21);
		else item_list_draw2(app,72,116,300,100,420,110,
						app.have_item_list,e_jinkei_name_list,app.itemIdxSta,6,app.have_item_list_max,2,app.itemIdx,(app.selSys==1)?0:1,21,0,(app.selSys==2)?-1:21);

		// プレート所持数
		window_draw(app, 12, 544, 80, 80, 1, 0,100,100);
		__setColor(app,0xffffff);
		if(japan)drawString_sub(app,"現在",52, 554,1);
		else drawString_sub(app,"Total",52, 554,1);
		draw_ptn(app,207, 24,591);
		// Shows the count of item 242, which is also drawn again in the confirm window.
		draw_kazu_img(app,get_have_item_num(app,242,0),1, 66, 593, 0, 1,1);
		if(app.selSys==1 && app.dialogFlg==0)
			menu_allow_draw(app,16, 920, 256);
		// The confirm window dims the menu and redraws the top window over it. Every table lookup
		// here subtracts 500, so it expects the selected row to hold a 500+n code.
		if(app.selSys==2)
		{
			back_mesh_draw(app);
			if(japan)sel_window_draw(app,5,220,menu_sel_str_tbl[23],menu_sel_ans_str_tbl[23],2,app.selAsk,29,0);
			else sel_window_draw(app,5,220,e_menu_sel_str_tbl[23],e_menu_sel_ans_str_tbl[23],2,app.selAsk,29,0);
			
			__setColor(app,0xffffff);
			// 上部ウィンドウ
			window_draw(app, 16, 8, 928, 92, 32, 0,100,100);
			
			for(j=0;j<2;j++)
			{
				if(japan)	drawString_sub(app,get_quest_setumei_chg(app,jinkei_setumei_list[(app.have_item_list[app.itemIdx]-500)*2+j]),480, 20+j*38,1);
				else drawString_sub(app,get_quest_setumei_chg(app,e_jinkei_setumei_list[(app.have_item_list[app.itemIdx]-500)*2+j]),480, 20+j*38,1);
			}
			
			window_draw(app, 282, 116, 300, 100, 4, 1,100,100);
			window_draw(app, 586, 116, 92, 100, 4, 1,100,100);

			if(japan)drawString_sub(app, "解放",632, 132, 1);
			else drawString_sub(app,"Unlock",632, 132, 1);
			
			draw_ptn(app,207, 602,177);
			// Column 0 of the area's jinkei_data_tbl row is drawn as a number beside pattern 207,
			// and column 1 is doubled before being passed to draw_star_ptn.
			draw_kazu_img(app,jinkei_data_tbl[app.have_item_list[app.itemIdx]-500][0],1, 647, 180, 0, 1,1);
			
			if(japan)drawString_sub(app,jinkei_name_list[app.have_item_list[app.itemIdx]-500],432, 132, 1);
			else drawString_sub(app,e_jinkei_name_list[app.have_item_list[app.itemIdx]-500],432, 132, 1);
			
			draw_ptn(app,289, 326,178);
			draw_ptn(app,KEY_ALL_WORK_IDX, 290,168);
			// The row number shown is itemIdx+1, so the first row reads 1.
			draw_kazu_img(app,app.itemIdx+1,2, 374, 178, 0, 1,0);
			draw_star_ptn(app,394,174,jinkei_data_tbl[app.have_item_list[app.itemIdx]-500][1]*2,6,0);

			//プレート表示
			window_draw(app, 360, 440, 240, 80, 1, 0,100,100);
			__setColor(app,0xffffff);
			if(japan)	drawString_sub(app,"現在の所持数",480, 450,1);
			else drawString_sub(app,"Inventory: ",480, 450,1);
			draw_ptn(app,207, 452, 486);
			draw_kazu_img(app,get_have_item_num(app,242,0),1, 489, 488, 0, 1,1);
		}

		// The chart overlay is drawn last, so it sits on top of everything else.
		if(menu_chart_check(app,3))
		{
			menu_chart_draw(app);
		}
	}
	//------
	void menu_kizuna_ret(GameLib g)
	{
		// Back handler: from the confirm window it returns to the list and keeps the menu open.
		g.sftKeyChg2  =  0;
		if(g.selSys==2)
		{
			g.selSys	=  1;
		}
		else
		{
			// When the menu was reached by a jump, the parent selection is rebuilt with selMnu 7
			// and selSys 2; the call reads selSys before it is cleared to 0 below.
			if(!g.sys_menu_jump_flg)
			{
				sel_ctrl_sub_init(g,2, g.selMnu, 10,5, 1);
			}
			else
			{
				g.selSys  =  2;
				g.sys_menu_jump_flg  =  false;
				g.selMnu  =  7;
				sel_ctrl_sub_init(g,2, g.selSys, 7,4, 1);
			}

			// Both paths clear the jump flag and focus before kill_menu closes this menu.
			g.nakama_jump_flg	= false;
			g.selSys=0;
			this.kill_menu();
		}
	}
	//------
	void jinkei_list_set(GameLib g,int jinkei_type_idx)
	{
		// Rebuilds have_item_list for one tab, resetting the count first so rows are never
		// appended to an earlier tab's list.
		int i,t;
		g.have_item_list_max=0;
		// The remove row (9999) leads the list only after a jump and only when the scr_hensu slot
		// for the current position and member is not -1.
		if(g.nakama_jump_flg==true && g.scr_hensu[4675+g.selCurPos*3+g.scr_hensu[1211+g.selOdr]]!=-1)
		{
			g.have_item_list[g.have_item_list_max++]=9999;
		}
		int chk;
		for(i=0,t=jinkei_narabi_tbl[jinkei_type_idx].Length;i<t;i++)
		{
			chk=jinkei_kaihou_chk(g,jinkei_narabi_tbl[jinkei_type_idx][i],-1);
			if(chk==-1)
			{
				// Locked areas on tab 4 are left out instead of showing as -1 rows.
				if(jinkei_type_idx!=4)//荒野なら未開放表示無し
				{
					g.have_item_list[g.have_item_list_max++]=-1;
				}
			}
			else if(chk==0)
			{
				// The area number is stored plus an offset of 500 or 900 so that menu_kizuna_draw
				// can recover both the area and its state.
				g.have_item_list[g.have_item_list_max++]=(short)(500+jinkei_narabi_tbl[jinkei_type_idx][i]);
			}
			else if(chk==2)
			{
				g.have_item_list[g.have_item_list_max++]=(short)(900+jinkei_narabi_tbl[jinkei_type_idx][i]);
			}
			else
			{
				g.have_item_list[g.have_item_list_max++]=(short)(jinkei_narabi_tbl[jinkei_type_idx][i]);
			}
		}
		// A list holding only the remove row is treated as empty.
		if(g.have_item_list_max==1 && g.have_item_list[0]==9999)
		{
			g.have_item_list_max=0;
		}
	}
	//------
	int jinkei_kaihou_chk(GameLib g,int jinkei_no,int chk_no)
	{
		// Returns 1 if the area's unlocked flag is set, 0 if every requirement is met by a
		// distinct companion, 2 if the first requirement is met but a later one is not, and -1 if
		// the first one is not met. For the table entry {0}, area 0 returns 0 once companion 0's
		// flag is set, and -1 before that.
		int i,j,k;
		int sta=0;
		int hit_min=jinkei_kumiawase_tbl[jinkei_no].Length;
		int max=otomon_para_tbl.Length;
		// One slot per requirement, so an area can list at most four; a companion already held in
		// saved cannot fill a second requirement.
		int[] saved=new int[]{-1,-1,-1,-1,};
		int type=-1;
		if(sint_bit_get(g,g.scr_hensu,1162,4,jinkei_no+1)==0)
		{
			// With chk_no set, only that one requirement is tested, giving 0 if met and -1 if not;
			// other slots are not filled, so sharing one companion with another requirement goes
			// unchecked.
			if(chk_no!=-1)
			{
				sta=chk_no;
				hit_min=chk_no+1;
			}
			for(j=sta;j<hit_min;j++)//必解放数・配列の空きが無くなったら終了
			{
				// Code 137 is met by the first of companions 95 to 98 whose flag is set and who is
				// not already in saved.
				if(jinkei_kumiawase_tbl[jinkei_no][j]==137)//四天王
				{
					for(i=0;i<4;i++)
					{
						if(sint_bit_get(g,g.scr_hensu,3751,8,95+i+1)!=0)
						{
							for(k=0;k<4;k++)
							{
								if(saved[k]==95+i)break;
							}
							if(k==4)
							{
								saved[j]=95+i;
								if(j==sta)type=0;
								break;
							}
						}
					}
					// The search ran through all four without a match; a result of 0 from earlier
					// slots drops to 2, and otherwise -1 stays.
					if(i==4)//一匹も開放されていない
					{
						if(type==0)type=2;
						break;
					}
				}
				else if(jinkei_kumiawase_tbl[jinkei_no][j]>=130)
				{
					// Tribe codes match column 6 of otomon_para_tbl against code minus 130; job
					// codes below match column 14 against code minus 110.
					for(i=0;i<max;i++)
					{
						if(sint_bit_get(g,g.scr_hensu,3751,8,i+1)!=0
							&& jinkei_kumiawase_tbl[jinkei_no][j]-130==otomon_para_tbl[i][6])
						{
							for(k=0;k<4;k++)
							{
								if(saved[k]==i)break;
							}
							if(k==4)
							{
								saved[j]=i;
								if(j==sta)type=0;
								break;
							}
						}
					}
					if(i==max)
					{
						if(type==0)type=2;
						break;
					}
				}
				else if(jinkei_kumiawase_tbl[jinkei_no][j]>=110)//職業
				{
					for(i=0;i<max;i++)
					{
						if(sint_bit_get(g,g.scr_hensu,3751,8,i+1)!=0
							&& jinkei_kumiawase_tbl[jinkei_no][j]-110==otomon_para_tbl[i][14])
						{
							for(k=0;k<4;k++)
							{
								if(saved[k]==i)break;
							}
							if(k==4)
							{
								saved[j]=i;
								if(j==sta)type=0;
								break;
							}
						}
					}
					if(i==max)
					{
						if(type==0)type=2;
						break;
					}
				}
				else if(sint_bit_get(g,g.scr_hensu,3751,8,jinkei_kumiawase_tbl[jinkei_no][j]+1)!=0
					&& Array.IndexOf(saved,(int)jinkei_kumiawase_tbl[jinkei_no][j])<0)//単体指定
				{
					// A single companion code counts only if that companion's flag is set and it
					// is not already in saved.
					saved[j]=jinkei_kumiawase_tbl[jinkei_no][j];
					if(j==sta)type=0;
				}
				else
				{
					// The first unmet requirement stops the loop, so later requirements are never
					// tested.
					if(type==0)type=2;
					break;
				}
			}
		}
		else
		{
			type=1;
		}
		return type;
	}
	//------
	void jinkei_recipe_str_get(GameLib g,int jinkei_no,int chk_mode)
	{
		// Builds the requirement text into two lines: requirements 0 and 1 go to sys_msg[0], and 2
		// and 3 go to sys_msg[1].
		StringBuilder str0=new StringBuilder();
		StringBuilder str1=new StringBuilder();
		StringBuilder[] str_list=new StringBuilder[]{str0,str1};
		int i,j;
		int type=0;
		g.sys_msg[0]=string.Empty;
		g.sys_msg[1]=string.Empty;
		for(i=0;i<jinkei_kumiawase_tbl[jinkei_no].Length;i++)
		{
			// The separator is added before the line switch, so four requirements A, B, C and D
			// give "A + B + " and "C + D", and the first line ends with the joiner.
			if(str_list[type].Length!=0)str_list[type].Append(" + ");
			if(i==2)type++;
			if(chk_mode==0)
			{
				if(japan)
				{
					if(jinkei_kumiawase_tbl[jinkei_no][i]==137)//四天王
					{
						str_list[type].Append("四天王");
					}
					else	if(jinkei_kumiawase_tbl[jinkei_no][i]>=130)
					{
						str_list[type].Append("種族:"+otomon_zukan_kasira_str[jinkei_kumiawase_tbl[jinkei_no][i]-130]);
					}
					else	if(jinkei_kumiawase_tbl[jinkei_no][i]>=110)
					{
						str_list[type].Append("職業："+nakama_job_name[jinkei_kumiawase_tbl[jinkei_no][i]-110]);
					}
					else
					{
						str_list[type].Append(otomon_name[jinkei_kumiawase_tbl[jinkei_no][i]]);
					}
				}
				else
				{
					if(jinkei_kumiawase_tbl[jinkei_no][i]==137)//四天王
					{
						str_list[type].Append("Tetrarch");
					}
					else	if(jinkei_kumiawase_tbl[jinkei_no][i]>=130)
					{
						str_list[type].Append("Tribe: "+e_otomon_zukan_kasira_str[jinkei_kumiawase_tbl[jinkei_no][i]-130]);
					}
					else	if(jinkei_kumiawase_tbl[jinkei_no][i]>=110)
					{
						str_list[type].Append("Job: "+e_nakama_job_name[jinkei_kumiawase_tbl[jinkei_no][i]-110]);
					}
					else
					{
						str_list[type].Append(e_otomon_name[jinkei_kumiawase_tbl[jinkei_no][i]]);
					}
				}
			}
			else
			{
				// In chk_mode 1 each slot is tested alone, and names of requirements not yet met
				// are replaced by question marks.
				j=jinkei_kaihou_chk(g,jinkei_no,i);
				if(j==-1)
				{
					if(japan)	str_list[type].Append("？？？？？");
					else	str_list[type].Append("???");
				}
				else
				{
					if(japan)
					{
						if(jinkei_kumiawase_tbl[jinkei_no][i]==137)//四天王
						{
							str_list[type].Append("四天王");
						}
						else	if(jinkei_kumiawase_tbl[jinkei_no][i]>=130)
						{
							str_list[type].Append("種族:"+otomon_zukan_kasira_str[jinkei_kumiawase_tbl[jinkei_no][i]-130]);
						}
						else	if(jinkei_kumiawase_tbl[jinkei_no][i]>=110)
						{
							str_list[type].Append("職業："+nakama_job_name[jinkei_kumiawase_tbl[jinkei_no][i]-110]);
						}
						else
						{
							str_list[type].Append(otomon_name[jinkei_kumiawase_tbl[jinkei_no][i]]);
						}
					}
					else
					{
						if(jinkei_kumiawase_tbl[jinkei_no][i]==137)//四天王
						{
							str_list[type].Append("Tetrarch");
						}
						else	if(jinkei_kumiawase_tbl[jinkei_no][i]>=130)
						{
							str_list[type].Append("Tribe: "+e_otomon_zukan_kasira_str[jinkei_kumiawase_tbl[jinkei_no][i]-130]);
						}
						else	if(jinkei_kumiawase_tbl[jinkei_no][i]>=110)
						{
							str_list[type].Append("Job: "+e_nakama_job_name[jinkei_kumiawase_tbl[jinkei_no][i]-110]);
						}
						else
						{
							str_list[type].Append(e_otomon_name[jinkei_kumiawase_tbl[jinkei_no][i]]);
						}
					}
				}
			}
		}
		g.sys_msg[0]=str0.ToString();
		g.sys_msg[1]=str1.ToString();
	}
	//====================
	//絆登録部分
	//====================
	void menu_skill_init(GameLib g)
	{
		// Resets the cursor and list state, builds the skill list for the character in
		// scr_hensu[1211], and then registers the control, draw and back handlers.
		g.sftKeyChg  =  3;
		g.sftKeyChg2	=0;
		g.show_chr_sel=1;
		g.show_chr=0;
		int show_chr=g.scr_hensu[1211+g.show_chr];
		g.selPos  =  0;
		g.selGrp = 0;
		g.selSys  =  0;
		g.itemIdx=0;
		g.itemIdxSta=0;
		g.selSubMnu  =  0;
		g.sftKeyChg2  =  0;

		// 使用族を見る
		use_zoku_set(g, show_chr, 2);
		// Only the first entry of use_zoku_tbl is turned into a one-bit mask for the first list.
		use_skill_list_set(g, (1<<g.use_zoku_tbl[0]), show_chr, 0);
		
		menu_flick_init(g);
		page_window_touch_init(g);
		g.selSys	=0;
		// Focus starts on the list only if it has rows, and on the groups otherwise.
		if(g.have_item_list_max>0)
		{
			g.selSys	=	1;
		}
		// When entered with selMnu 99 and scr_hensu[1] at 90 or more, the group selector gets one
		// extra position.
		if( g.selMnu==99 )
		{
			int max=0;
			if( g.scr_hensu[1]>=90 )max++;
			sel_ctrl_init(g,1,g.selGrp,g.use_zoku_max+max);
		}
		else
		{
			sel_ctrl_init(g,1,g.selGrp,g.use_zoku_max);
		}
		add_menu(new Delegate(menu_skill_ctrl),
			new Delegate(menu_skill_draw),new Delegate(menu_skill_ret));
	}
}

using UnityEngine;
using System;
#if UNITY_IPHONE

#endif
using UnityEngine.UI;

public partial class gameSystem{
	
	void menu_stat_skill_ctrl(GameLib app){
		int i,j,equ,keep;
		int chg_flg=0,tmp;
		int x,xm;
		int scrl_max=6;
		int touch_flg=0;
		
		//キャラ情報表示している者
		equ=app.scr_hensu[1211+app.show_chr];
		keep = app.show_chr;
		if(((app.joyCnt & 0x000004c9l)==0) && (app.menu_pos_add_x==0)){
			if((app.joyTrg & 507904L)!=0
				&& app.selSys==0){
				i=get_sc_key_idx(app.joyTrg & 507904L);
				if(app.selGrp!=i){
					snd_req_sub(app,KEY_DIR_9,1);
					app.selGrp=i;
					app.itemIdx=0;
					app.itemIdxSta=0;
					if(app.genFlg==0){
						if(app.selSys==0){
							if((app.selMnu!=KEY_DIR_6)&&(!app.otomon_zukan_flg)&&(!app.otomon_haken_flg)&&(!app.otomon_otachidai_flg)){
								if(app.selGrp == app.use_zoku_max+1+nakama_kazu_get(app,equ)){	// 「ならぶ」
									app.have_item_list_max=0;
									app.have_item_list[(int)(app.have_item_list_max++)]=(short)(KEY_DIR_4+equ);
								}else if(app.selGrp == app.use_zoku_max){	// トルネコ
									use_skill_list_set(app,equ,equ,KEY_DIR_4);
								}else{
									use_skill_list_set(app,(app.selGrp-app.use_zoku_max-1),equ,KEY_DIR_7);
								}
							}else{
								if(app.selGrp == 1){
									app.selOtomo = app.have_item_list2[0];
									app.have_item_list2[0] = (short)(app.have_item_list[app.itemIdxKeep]+KEY_DIR_4);
								}else if(app.selGrp == 0){
									app.have_item_list2[0] = (short)app.selOtomo;
								}
							}
							j=app.use_zoku_max+1+nakama_kazu_get(app,equ);
							if(app.scr_hensu[1]>=90){
								j++;
							}
							sel_ctrl_init(app,1,app.selGrp,j);
						}else{
							use_skill_list_set(app,0,equ,(9+app.selGrp));
							sel_ctrl_init(app,1,app.selGrp,5);
						}
					}
					app.selPos=2;
					if(app.have_item_list_max>0){
						app.selPos=1;
					}
				}else if(app.selPos==0 && app.have_item_list_max>0){
					app.selPos=1;
				}
				touch_flg=1;
			}else if((app.joyTrg & 534773760L)!=0){
				i=get_sc_key_idx(app.joyTrg & 534773760L)-7+app.itemIdxSta;
				if(app.itemIdx!=i){
					snd_req_sub(app,KEY_DIR_9,1);
					app.itemIdx=i;
				}else{
					touch_flg=1;
				}
				app.selPos=1;
			}else if((app.joyTrg & 33822867456L)!=0){
				i=get_sc_key_idx(app.joyTrg & 33822867456L)-KEY_DIR_1;
				if(app.show_chr!=i){
					app.show_chr=(sbyte)i;
					chg_flg=2;
					app.selPos=1;
				}
			}
		}
		
		if(touch_flg==0){
			//アイテム・スキル最大数設定
			if((app.selMnu==KEY_DIR_6)||(app.otomon_zukan_flg)||(app.otomon_haken_flg)||(app.otomon_otachidai_flg)){
				if(app.selPos==0){
					app.selMax=2;
				}else{
					if(app.selGrp==1){
						app.selMax=1;
					}else{
						app.selMax=app.have_item_list_max2;
					}
				}
				//カーソル移動
				i=sel_ctrl(app);
				if((app.selPos==0)||(app.selGrp==1)){
					if((app.joyCnt & 192L)!=0){
						snd_req_sub(app,KEY_DIR_9,1);
						app.selGrp=(app.selGrp==0 ? 1 : 0);
						if(app.selGrp==1){
							app.selOtomo = app.have_item_list2[0];
							app.have_item_list2[0] = (short)(app.have_item_list[app.itemIdxKeep]+KEY_DIR_4);
						}else if(app.selGrp == 0){
							app.have_item_list2[0] = (short)app.selOtomo;
						}
						app.selPos=0;
					}else if((app.joyCnt & 8L)!=0 && (app.selGrp!=1)){
						snd_req_sub(app,KEY_DIR_9,1);
						app.itemIdx=0;
						app.selPos=1;
					}
				}else{
					xm = app.have_item_list_max2 / scrl_max * scrl_max;
					if(xm == app.have_item_list_max2){
						xm -= scrl_max;
					}
					
					i=menu_flick_chk(app,app.itemIdxSta,xm);
					if(i==0){
						i=page_window_touch_ctrl(app ,480 ,442 ,KEY_DIR_8 ,KEY_DIR_22 ,((app.have_item_list_max2+scrl_max-1)/scrl_max) ,app.itemIdxSta/scrl_max);
						if(i>0){
							if(i-1!=app.itemIdxSta/scrl_max){
								snd_req_sub(app,KEY_DIR_10,1);
								menu_flick_set(app,i-1,app.itemIdxSta,scrl_max,0);
							}else{
								page_window_touch_init(app);
							}
						}
					}else if(i==2){
						menu_flick_set(app,0,app.itemIdxSta,scrl_max,1);
					}else if(i==3){
						menu_flick_set(app,xm/scrl_max,app.itemIdxSta,scrl_max,1);
					}
					
					if(i==0){
						if(((app.joyTrg & _KEY_DIR_SELECT)==0)
							&& (chg_flg==0)){
							i=app.itemIdx;
							item_csr_ctrl3(app ,3 ,app.have_item_list_max2 ,2 ,ref app.itemIdx ,ref app.itemIdxSta );
							if(i==app.itemIdx){
								if((app.joyCnt & 1L)!=0){
									snd_req_sub(app,KEY_DIR_9,1);
									app.itemIdx=app.itemIdx+scrl_max-2;
									while(app.itemIdx>=app.have_item_list_max2){
										app.itemIdx-=2;
									}
								}else if((app.joyCnt & 8L)!=0){
									snd_req_sub(app,KEY_DIR_9,1);
									app.itemIdx=app.itemIdx%2;
								}
							}
						}
					}
					
					i=app.itemIdxSta;
					tmp=menu_flick_ctrl(app, ref app.itemIdxSta ,scrl_max);
					if(tmp!=0){
						if(app.menu_flick_jump_idx>=0){
							app.itemIdx=app.itemIdxSta=app.menu_flick_jump_idx;
							if(app.menu_flick_jump_csr>=0){
								app.itemIdx=app.menu_flick_jump_csr;
							}
							app.menu_flick_jump_idx=-1;
							app.menu_flick_jump_csr=-1;
						}else{
							app.itemIdx += app.itemIdxSta-i;
						}
						if(app.itemIdx>=app.have_item_list_max2){
							app.itemIdx=app.have_item_list_max2-1;
						}
					}
				}
			}else{
				//キャラ選択
				if((app.genFlg==0)){
					if((app.selSys==0) && (app.selPos==2) && (app.menu_pos_add_x==0)){
						i=sel_ctrl(app);
						if(i!=app.selGrp){
							app.selGrp=i;
							app.itemIdx=0;
							app.itemIdxSta=0;
							if(app.selSys==0){
								if(app.selGrp == app.use_zoku_max+1+nakama_kazu_get(app,equ)){	// 「ならぶ」
									app.have_item_list_max=0;
									app.have_item_list[(int)(app.have_item_list_max++)]=(short)(KEY_DIR_4+equ);
								}else if(app.selGrp < app.use_zoku_max+1){
									use_skill_list_set(app,equ,equ,KEY_DIR_4);
								}else{
									use_skill_list_set(app,(app.selGrp-app.use_zoku_max-1),equ,KEY_DIR_7);
								}
							}else{
								use_skill_list_set(app,0,equ,(9+app.selGrp));
							}
						}else{
							if(app.have_item_list_max>0){
								if((app.joyTrg & 1L)!=0){
									snd_req_sub(app,KEY_DIR_9,1);
									app.selPos=1;
									i=app.have_item_list_max-1-app.itemIdxSta;
									i=(i/2)*2;
									app.itemIdx=i;
								}else if((app.joyTrg & 8L)!=0){
									snd_req_sub(app,KEY_DIR_9,1);
									app.selPos=0;
									app.itemIdx=app.itemIdxSta;
								}
							}else if((app.joyTrg & 9L)!=0){
								snd_req_sub(app,KEY_DIR_9,1);
								app.selPos=0;
							}
						}
					}else{
						if((app.selPos==0)||(chg_flg==2)){
							if(app.menu_pos_add_x==0){
								tmp=leader_num_get(app);
								if((app.joyTrg & 128L)!=0){
									x=app.show_chr/(int)tmp;
									app.show_chr-=(sbyte)(x*tmp);
									app.show_chr--;
									if(app.show_chr<0){
										app.show_chr+=(sbyte)tmp;
									}
									app.show_chr+=(sbyte)(x*tmp);
								}else if((app.joyTrg & 64L)!=0){
									x=app.show_chr/(int)tmp;
									app.show_chr-=(sbyte)(x*tmp);
									app.show_chr++;
									if(app.show_chr>=tmp){
										app.show_chr=0;
									}
									app.show_chr+=(sbyte)(x*tmp);
								}else if((app.joyTrg & 1L)!=0){
									snd_req_sub(app,KEY_DIR_9,1);
									app.selPos=2;
								}else if((app.joyTrg & 8L)!=0){
									if(app.have_item_list_max>0){
										snd_req_sub(app,KEY_DIR_9,1);
										app.selPos=1;
									}else if(app.selSys==0){
										snd_req_sub(app,KEY_DIR_9,1);
										app.selPos=2;
									}
								}
								if(keep!=app.show_chr){
									snd_req_sub(app,KEY_DIR_9,1);
									menu_flick_init(app);
									page_window_touch_init(app);
									app.itemIdx=0;
									app.itemIdxSta=0;
									app.have_item_list_max=0;
									if(app.selSys==0){
										//スキル表示
										app.selGrp=0;
										equ=app.scr_hensu[1211+app.show_chr];
										use_zoku_set(app,equ,0);
										j=app.use_zoku_max+1+nakama_kazu_get(app,equ);
										if(app.scr_hensu[1]>=90){
											j++;
										}
										use_skill_list_set(app,equ,equ,KEY_DIR_4);
										sel_ctrl_init(app,1,app.selGrp,j);
									}else if(app.selSys==1){
										use_skill_list_set(app,0,app.scr_hensu[1211+app.show_chr],KEY_DIR_4);
									}else{
										use_skill_list_set(app ,0 ,app.scr_hensu[1211+app.show_chr] ,KEY_DIR_2);
									}
									if(chg_flg==2){
										//パーティ切り替え⇒スキル
										app.selPos=2;
										if(app.have_item_list_max>0){
											app.selPos=1;
										}
										
									}
								}
								goto j0;
							}
						}
						
						xm = app.have_item_list_max / scrl_max * scrl_max;
						if(xm == app.have_item_list_max){
							xm -= scrl_max;
						}
						
						i=menu_flick_chk(app,app.itemIdxSta,xm);
						if(i==0){
							i=page_window_touch_ctrl(app ,480 ,442 ,KEY_DIR_8 ,KEY_DIR_22 ,((app.have_item_list_max+scrl_max-1)/scrl_max) ,app.itemIdxSta/scrl_max);
							if(i>0){
								if(i-1!=app.itemIdxSta/scrl_max){
									snd_req_sub(app,KEY_DIR_10,1);
									menu_flick_set(app,i-1,app.itemIdxSta,scrl_max,0);
								}else{
									page_window_touch_init(app);
								}
							}
						}else if(i==2){
							menu_flick_set(app,0,app.itemIdxSta,scrl_max,1);
						}else if(i==3){
							menu_flick_set(app,xm/scrl_max,app.itemIdxSta,scrl_max,1);
						}
						
						if(i==0){
							if(((app.joyTrg & _KEY_DIR_SELECT)==0)
								&& (chg_flg==0)){
								i=app.itemIdx;
								item_csr_ctrl3(app ,3 ,app.have_item_list_max ,2 ,ref app.itemIdx ,ref app.itemIdxSta );
								if((i==app.itemIdx) && !app.battle_flg){
									if((app.joyCnt & 1L)!=0){
										snd_req_sub(app,KEY_DIR_9,1);
										if(app.selSys==0){
											app.selPos=0;
										}else{
											app.selPos=2;
										}
									}else if((app.joyCnt & 8L)!=0){
										snd_req_sub(app,KEY_DIR_9,1);
										if(app.have_item_list_max > 0){
											app.selPos=2;
										}else{
											app.selPos=0;
										}
									}
								}
							}
						}
						i=app.itemIdxSta;
						tmp=menu_flick_ctrl(app, ref app.itemIdxSta ,scrl_max);
						if(tmp!=0){
							if(app.menu_flick_jump_idx>=0){
								app.itemIdx=app.itemIdxSta=app.menu_flick_jump_idx;
								if(app.menu_flick_jump_csr>=0){
									app.itemIdx=app.menu_flick_jump_csr;
								}
								app.menu_flick_jump_idx=-1;
								app.menu_flick_jump_csr=-1;
							}else{
								app.itemIdx += app.itemIdxSta-i;
							}
							if(app.itemIdx>=app.have_item_list_max){
								app.itemIdx=app.have_item_list_max-1;
							}
						}
					}
					j0:;
				}else{
					item_csr_ctrl3(app ,3 ,app.have_item_list_max ,2 ,ref app.itemIdx ,ref app.itemIdxSta );
				}
			}
		}
	}

	void menu_stat_skill_draw(GameLib app){
		if(app.battle_flg){
			chr_skill_draw(app ,1 );
		}else if((app.selMnu==KEY_DIR_6)||(app.otomon_zukan_flg)||(app.otomon_haken_flg)||(app.otomon_otachidai_flg)){
			chr_skill_draw(app, KEY_DIR_2 );
		}else{
			chr_skill_draw(app,4);
			if((app.mnuFlg & 0x00002000)==0){
				int x,paet_start;
				x=app.show_chr;
				if((app.selPos!=0)||(app.sys_save[KEY_DIR_17]==0)){
					paet_start=1;	//指定パーティより順に左詰めで表示
				}else{
					paet_start=0;	//指定パーティをセンターで表示
					
				}
				if(app.genFlg!=0){
					x=paet_start=-1;
				}
				party_stat_draw(app,x ,x ,0 ,2 ,0 ,1 ,paet_start);
			}
		}
	}

	void menu_stat_skill_ret(GameLib app){
		if((app.selMnu==KEY_DIR_6)||(app.otomon_zukan_flg)||(app.otomon_haken_flg)||(app.otomon_otachidai_flg)){
			app.selPos = app.selCurSubPos;
			app.itemIdx = app.itemIdxKeep;
			app.itemIdxSta = app.itemIdxStaKeep;
			if(app.sys_save[KEY_DIR_17]!=0){
				app.selGrp=1;
			}
			app.selOptSta=1;
			app.selOpt=2;
		}else{
			app.selPos=0;
			app.selGrp=app.selEqu;
			sel_ctrl_init(app,0,app.selSys,1);
			
			if(app.scr_hensu[1211+app.show_chr]>=5){
				app.show_chr=0;
			}else{
				app.show_chr=(sbyte)btl_tairetu_idx_get(app,app.scr_hensu[1211+app.show_chr]);
			}
			if(app.selOpt!=app.show_chr){
				menu_stat_img_set(app,app.scr_hensu[1211+app.show_chr]);
			}
		}
		kill_menu();
	}

	void menu_tactics_init(GameLib app){
		app.sftKeyChg=3;
		app.selSys=0;
		app.selGrp=0;
		app.selCurPos=-1;
		app.selPos = app.selPosIdxX = app.selPosIdxY = 0;
		app.sub_cock_draw_cancel_flg=1;
		sel_ctrl_sub_init(app,0,app.selSys,app.player_max+1,1,1);
		
		// アイテム項目の最大値
		app.have_item_list_max=0;
		for(int i=0;i<5;++i){
			app.have_item_list[(int)(app.have_item_list_max++)]=(short)i;
		}
		app.list_camera_cancel=0;
	}

	void menu_tactics_ctrl(GameLib app){
		int i,j;
		int chg_flg=0;
		if((app.joyCnt & 0x000004c9l)==0){
			if((app.joyOldOffTrg & 66060288L)!=0){
				i=get_sc_key_idx(app.joyOldOffTrg & 66060288L)-6;
				if(app.selSys!=i){
					app.selSys=i;
					sel_ctrl_sub_init(app,0,app.selSys,app.player_max+1,1,1);
					snd_req_sub(app,KEY_DIR_9,1);
					chg_flg=2;
				}else{
					chg_flg=1;
				}
			}
		}
		if(chg_flg==2){
			tactics_cur_init(app);
		}
		if(app.selGrp==0){
			if((chg_flg!=2) &&
				(((app.joyTrg & _KEY_DIR_SELECT)!=0) || (chg_flg==1)
					)
			){
				snd_req_sub(app,KEY_DIR_10,1);
				app.selGrp=1;
				tactics_cur_init(app);
			}else if(chg_flg==0){
				i=app.selSys;
				app.selSys=sel_ctrl(app);
				if(i!=app.selSys){
					if( (i==0 && app.selSys==app.player_max && (app.joyTrg & 1L)!=0)
						|| (i==app.player_max && app.selSys==0 && (app.joyTrg & 8L)!=0)
					){
						app.selOptSta=0;
						app.selOpt=1;
					}else{
						tactics_cur_init(app);
					}
				}
			}
		}else if(chg_flg==0){
			app.itemIdx=item_list_ctrl(app ,app.itemIdx ,app.itemIdxSta ,0 ,5 ,0);
			if((app.joyTrg & _KEY_DIR_SELECT)!=0){
				snd_req_sub(app,KEY_DIR_10,1);
				if(app.selSys==0){
					for(i=0;i<app.player_max;++i){
						j=app.scr_hensu[430+i];
						app.scr_hensu[1174+j]=(short)app.itemIdx;
					}
				}else{
					j=app.scr_hensu[430+app.selSys-1];
					app.scr_hensu[1174+j]=(short)app.itemIdx;
				}
				app.selGrp=0;
			}else{
				item_csr_ctrl(app ,5 ,app.have_item_list_max ,1);
				drag_button_idx_chk(0,app.itemIdxSta);
			}
		}
	}

	void menu_tactics_draw(GameLib app){
		int i,j,k,rbx,rby,m;
		string[] info={
			"ガシガシ戦え","スキルを多用し戦う。","通常攻撃：○　スキル：◎　アイテム：×",
			"みんないい感じに","攻守バランス良く戦う。","通常攻撃：○　スキル：○　アイテム：○",
			"通常攻撃させろ","通常攻撃のみで戦う。","通常攻撃：◎　スキル：×　アイテム：×",
			"いのちが一番","ＨＰをよくみて戦う。","通常攻撃：△　スキル：○　アイテム：○",
			"守りを大事に","防御・回復に徹する。","通常攻撃：×　スキル：○　アイテム：○"
		};
		string[] info_en={
			"Onslaught","Goes all out using skills.    ","Attack: ○　Skill: ◎　Item: ×",
			"Balanced Strike","Balances attack and defense.  ","Attack: ○　Skill: ○　Item: ○",
			"Pulverize","Uses only physical attacks.   ","Attack: ◎　Skill: ×　Item: ×",
			"Life Watcher","Fights while watching HP.     ","Attack: △　Skill: ○　Item: ○",
			"Defender","Covers recovery and defense.  ","Attack: ×　Skill: ○　Item: ○"
		};
		int[] col={ 2 ,3 ,4 };
		int[] ptn_step={ KEY_DIR_13 ,KEY_DIR_15 ,KEY_DIR_14 };
		window_draw(app ,KEY_DIR_2 ,8 ,928 ,92 ,(KEY_DIR_18 ),2 ,100 ,100);
		__setColor(app ,0x00ffffff );
		_fillRect(KEY_DIR_2 ,196 ,240 ,4 );
		_fillRect(268 ,104 ,4 ,412 );
		m=100;
		for(i=0;i<app.player_max+1;++i){
			rbx=4;
			rby=4;
			j=4;
			__setColor(app ,0x00ffffff );
			m=100;
			if((i==app.selSys) && (app.selOptSta!=0)){
				j|=0x02000000;
				if(app.sys_save[KEY_DIR_17]!=0){
					m=icade_col_par_get();
				}
				__setColor(app ,255*65536+255*256+0 );
			}
			if(i==0){
				window_draw(app ,10 ,108 ,252 ,72 ,j ,0 ,m ,100 );
				sys_key_req(KEY_DIR_6+i ,8 ,108 ,252 ,72 ,1 ,2);
				if(japan){
					drawString_sub(app ,"一括設定" ,128 ,128 ,1 );
				}else{
					drawString_sub(app ,"Party Settings" ,128 ,128 ,1 );
				}
			}else{
				rbx=10;
				rby=216+(i-1)*104;
				window_draw(app ,rbx ,rby ,252 ,95 ,j ,0 ,m ,100 );
				sys_key_req(KEY_DIR_6+i ,rbx ,rby ,252 ,95 ,1 ,2);
				k=app.scr_hensu[430+(i-1)];
				drawString_sub_key(app ,get_chr_name(app ,k) ,rbx+154 ,rby+14 ,1 ,KEY_DIR_6+i );
				setFont(0 ,KEY_DIR_10 );
				if(japan){
					drawString_sub_key(app ,info[app.scr_hensu[1174+k]*3] ,rbx+126 ,rby+KEY_DIR_MAX ,1 ,KEY_DIR_6+i );
				}else{
					drawString_sub_key(app ,info_en[app.scr_hensu[1174+k]*3] ,rbx+126 ,rby+KEY_DIR_MAX ,1 ,KEY_DIR_6+i );
				}
				setFont(0 ,KEY_DIR_16 );
				draw_ptn_sub2(app ,ptn_step[k] ,rbx+14 ,rby+6 ,100 ,100 ,0 ,100 ,100 ,0 ,0 ,0 ,0 ,0 ,0 );
			}
		}
		__setColor(app ,0x00ffffff );
		setHutiColor(app,0);
		if(japan){
			if(app.selGrp==0){
				drawString_sub(app ,"作戦を変更するキャラを選んでください。" ,480 ,KEY_DIR_6 ,1 );
			}else{
				drawString_sub(app ,"設定する作戦を選んでください。" ,480 ,KEY_DIR_6 ,1 );
			}
			drawString_sub(app ,"行動率　◎：高い　〇：普通　△：低い　×：しない" ,480 ,58 ,1 );
		}else{
			if(app.selGrp==0){
				drawString_sub(app ,"Choose a tactic for a character." ,480 ,KEY_DIR_6 ,1 );
			}else{
				drawString_sub(app ,"Select tactics." ,480 ,KEY_DIR_6 ,1 );
			}
			drawString_sub(app ,"Action rate: ◎High　○Normal　△Low　×None" ,480 ,58 ,1 );
		}
		drag_area_set(0 ,278 ,104 ,672 ,520 ,0 ,0 ,5 ,1 ,672 ,80 ,0 ,84 );
		i=-1;
		if(app.selGrp==0){
			i=-2;
		}
		if(japan){
			item_list_draw(app ,278 ,104 ,672 ,80 ,0 ,84 ,app.have_item_list ,info ,ref app.itemIdxSta ,5 ,app.have_item_list_max ,1 ,app.itemIdx ,i ,0 ,-1 );
		}else{
			item_list_draw(app ,278 ,104 ,672 ,80 ,0 ,84 ,app.have_item_list ,info_en ,ref app.itemIdxSta ,5 ,app.have_item_list_max ,1 ,app.itemIdx ,i ,0 ,-1 );
		}
	}

	void menu_tactics_ret(GameLib app){
		
		if(app.selGrp!=0){
			app.selGrp=0;
			sel_ctrl_sub_init(app,0,app.selSys,app.player_max+1,1,1);
		}else{
			app.selSys=1;
			app.sftKeyChg2=0;
			app.sub_cock_draw_cancel_flg=0;
			app.selMnu=3;
			sel_ctrl_sub_init(app,1,app.selSys,2,1,1);
			kill_menu();
		}
	}


	void tactics_cur_init(GameLib app){
		if(app.selSys==0){
			app.itemIdx=0;
		}else{
			app.itemIdx=app.scr_hensu[1174+app.scr_hensu[430+app.selSys-1]];
		}
		if(app.itemIdx >= app.itemIdxSta + 5){
			app.itemIdxSta = app.itemIdx - 5 + 1;
		}else if(app.itemIdx < app.itemIdxSta){
			app.itemIdxSta = app.itemIdx;
		}
		drag_button_init(0,1,524,100,app.have_item_list_max,5,1,app.itemIdxSta);
	}
	
	void menu_soubi_init(GameLib app){
		app.sftKeyChg=3;
		app.sftKeyChg2=0;

		app.show_chr_sel=1;
		app.show_chr=0;
		app.show_equ_sel=0;
		app.selEqu=0;
		app.selAsk=0;
		app.genCnt=0;
		app.selOptSta=1;
		
		app.sub_cock_draw_cancel_flg=1;
		
		
		app.itemIdx=0;
		app.itemIdxSta=0;
		//アイテム一覧設定
		soubi_list_set(app,app.scr_hensu[1211+app.show_chr],app.selEqu);
		
		
		int i,j=0;

		for(i=0;i<6;++i){
			app.keep_chr_narabi[i] = app.scr_hensu[430+i];
			if(app.scr_hensu[430+i] == -1 && btl_tairetu_idx_get2(app,5+j) != -1){
				app.scr_hensu[430+i] = (short)(5+j);
				j++;
			}
		}
		
		app.player_max = (sbyte)player_num_get(app);
		
		add_menu((gameSystem.Delegate)menu_soubi_ctrl,(gameSystem.Delegate)menu_soubi_draw,(gameSystem.Delegate)menu_soubi_ret);
	}
}

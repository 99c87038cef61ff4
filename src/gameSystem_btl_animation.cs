/*
 * Animation and placement helpers for battle models. Characters are addressed by a battle index
 * but drawn as scene objects. Player idx maps to object scr_hensu[1211+idx], except that idx 3
 * uses object 3. Enemy idx maps to object 8+idx-btl_ply_max, and companions of character chr use
 * objects 27+chr*3+0..2. Scale tweens (btl_chr_scale_req2), delayed animation starts
 * (btl_obj_ani_req) and delayed animation ends (chr_ani_end_req) are held in fixed slot tables.
 * They advance only when btl_chr_scale_req_chk2, btl_obj_animation_chk and obj_ani_end_chk are
 * called, and those calls run the tween or fire the Animator call.
 */
using UnityEngine;
using System.Text;
using System;
using System.Xml.Serialization;
using UnityEngine.UI;

public partial class gameSystem {
	/// <summary>
	/// Steps every active scale tween by one call. The tween waits out its delay, then eases from
	/// the start scale to the target scale. On the call that reaches the target, it stores the
	/// final scale and frees the slot.
	/// </summary>
	private void btl_chr_scale_req_chk2(GameLib app){
		int i,j,k;
		int chr;
		
		chr = 0;
		for(i=0; i<KEY_DIR_16; i++){
			// Slot columns: 0 is the character index (-1 means free), 1 is the duration, 2 is the
			// delay countdown and 3 is the elapsed count. Any active slot, even one still delayed,
			// sets chr_move_flg.
			if(app.btl_chr_scale_req2[i, 0] != -1){
				app.chr_move_flg = true;
				if(app.btl_chr_scale_req2[i, 2] <= 0){
					k = app.btl_chr_scale_req2[i, 0];
					// Player indices resolve through scr_hensu and enemies to object 8 onward,
					// using the same object layout as the rest of the battle code.
					if(k < app.btl_ply_max){
						chr = app.scr_hensu[1211+k];
					}else{
						chr = 8+k-app.btl_ply_max;
					}
					
					// Over a full duration d the terms (2(d-j)-1) add up to d², so f_num reaches
					// exactly 1 when the elapsed count equals the duration.
					float spd = 1.0f/app.btl_chr_scale_req2[i, 1];
					float f_num = 0;
					// The step shrinks linearly with j, so the scale eases out. With a duration of
					// 4 and 2 frames elapsed, f_num = 0.4375 + 0.3125 = 0.75.
					for(j=0; j<app.btl_chr_scale_req2[i, 3]; j++){
						f_num += spd*(2*(app.btl_chr_scale_req2[i, 1]-j)-1)/app.btl_chr_scale_req2[i, 1];
					}
					// req2f[i,1] is the start scale and req2f[i,0] the target. The scale is
					// computed before the finish check, so the finishing call still applies the
					// full target.
					Vector3 scale = Vector3.Lerp(app.btl_chr_scale_req2f[i, 1], app.btl_chr_scale_req2f[i, 0], f_num);
					if(app.btl_chr_scale_req2[i, 3] >=  app.btl_chr_scale_req2[i, 1]){
						// Only the magnitude of x is kept; the sign of the target x is dropped in
						// the stored scale.
						app.btl_chr_scale[k, 0] = Mathf.Abs(app.btl_chr_scale_req2f[i, 0].x);
						app.btl_chr_scale[k, 1] = app.btl_chr_scale_req2f[i, 0].y;
						f_num = 0;
						app.btl_chr_scale_req2[i, 0] = -1;
						app.btl_chr_scale_req2[i, 1] = -1;
						app.btl_chr_scale_req2[i, 2] = -1;
						app.btl_chr_scale_req2[i, 3] = -1;
						app.btl_chr_scale_req2f[i, 0] = Vector3.zero;
						app.btl_chr_scale_req2f[i, 1] = Vector3.zero;
					}else{
						// Elapsed advances by ply_speed and is clamped to the duration. That keeps
						// f_num at most 1 and makes the next call take the finishing branch. For
						// example, with duration 4, ply_speed 3 and elapsed 3, the count becomes 6
						// and is clamped to 4.
						app.btl_chr_scale_req2[i, 3] += (short)(1*ply_speed);
						if(app.btl_chr_scale_req2[i, 3] >=  app.btl_chr_scale_req2[i, 1]){
							app.btl_chr_scale_req2[i, 3] = app.btl_chr_scale_req2[i, 1];
						}
					}
					// The z scale is not tweened; it always comes from btl_chr_scale[k,2].
					M_postScale(chr, scale.x, scale.y, app.btl_chr_scale[k, 2]);
				}else{
					// The delay also counts down by ply_speed, so a larger ply_speed starts the
					// tween sooner.
					app.btl_chr_scale_req2[i, 2] -= (short)(1*ply_speed);
				}
			}
		}
	}
	
	/// <summary>
	/// Looks up the enemy's size code from column 1 of its monster_dat_tbl row, then resolves one
	/// position component through emy_pos_get_sub.
	/// </summary>
	private float emy_pos_get(GameLib app, int emy_idx, int area, int pos){
		float base_pos;
				
		base_pos = emy_pos_get_sub(app, emy_idx, area, pos, app.monster_dat_tbl[(emy_idx-app.btl_ply_max)][1]);
		
		return base_pos;
	}
	
	/// <summary>
	/// Size codes 1, 4, 3, 2 and 8 select their own rows of btl_mon_pos_dat, but only for areas
	/// below 9. Any other size, or an area of 9 or more, uses the base row.
	/// </summary>
	private float emy_pos_get_sub(GameLib app, int emy_idx, int area, int pos, int size){
		float base_pos;
		
		base_pos = btl_mon_pos_dat[area, pos];
		if(size == 1 && area < 9){
			base_pos = btl_mon_pos_dat[area+9, pos];
		}else if(size == 4 && area < 9){
			// For example, size 4 in area 2 reads row 16, and size 8 in area 2 reads row 43.
			base_pos = btl_mon_pos_dat[area+14, pos];
		}else if(size == 3 && area < 9){
			base_pos = btl_mon_pos_dat[area+23, pos];
		}else if(size == 2 && area < 9){
			base_pos = btl_mon_pos_dat[area+32, pos];
		}else if(size == 8 && area < 9){
			base_pos = btl_mon_pos_dat[area+41, pos];
		}
		// The per-image correction from monster_pos_hosei applies only to components 0 to 2; any
		// higher pos index is returned uncorrected.
		if(pos < 3){
			base_pos += monster_pos_hosei[app.btl_chr_img_no[emy_idx]][pos];
		}
		
		return base_pos;
	}
	
	/// <summary>
	/// With mode 0, a nonzero soubi_kouka_chk_sub result for effect 124 diverts to dam_draw_req
	/// instead of the flag and counter. Any nonzero mode skips the check, so the flag and counter
	/// are always set.
	/// </summary>
	private void dcount_dat_set(GameLib app, int idx, int num, int wait, int mode=0){
		if(mode == 0 && soubi_kouka_chk_sub(app, idx, 124, 1) != 0){
			dam_draw_req(app, idx, 0, 0, 20, wait);
		}else{
			btl_chr_flg_set(app, idx, 0x4000000);
			stat_counter_set(app, idx, 2, num, num);
		}
	}

	private void btl_chr_material_load(){
	}
	
	/// <summary>
	/// Lowers visible players, object 3 and, unless btl_short_cut_num is 2 or more, every enemy, to
	/// 60 units below their battle positions. btl_end_fbx_mov_reset writes the same positions
	/// without the offset.
	/// </summary>
	private void btl_end_fbx_mov(GameLib app){
		int i;

		for(i=0; i<app.btl_ply_max; i++){
			if(app.btl_chr_alpha[i] != 0){
				// x comes from btl_chr_pos_dat alone, because the btl_chr_pos term is multiplied
				// by zero. Players with zero alpha are left where they are.
				M_postTranslate2(app.scr_hensu[1211+i], app.btl_chr_pos_dat[i, 0]+app.btl_chr_pos[i]*0, app.btl_chr_pos_dat[i, 1]-60, app.btl_chr_pos_dat[i, 2]);
			}
		}
		M_postTranslate2(3, app.btl_chr_pos_dat[3, 0], app.btl_chr_pos_dat[3, 1]-60, app.btl_chr_pos_dat[3, 2]);
		
		if(app.btl_short_cut_num < 2){			
			for(i=app.btl_ply_max; i<app.btl_chr_max; i++){
				M_postTranslate2(8+i-app.btl_ply_max, emy_pos_get(app, i, app.btl_chr_area[i]-6, 0), emy_pos_get(app, i, app.btl_chr_area[i]-6, 1)-60, emy_pos_get(app, i, app.btl_chr_area[i]-6, 2)+app.btl_chr_pos_ofsz[i]);
			}
		}
	}

	/// <summary>
	/// Moves the same objects back to their unshifted battle positions. Enemies are moved here
	/// whatever btl_short_cut_num holds.
	/// </summary>
	private void btl_end_fbx_mov_reset(GameLib app){
		int i;
		
		for(i=0; i<app.btl_ply_max; i++){
			if(app.btl_chr_alpha[i] != 0){
				M_postTranslate2(app.scr_hensu[1211+i], app.btl_chr_pos_dat[i, 0]+app.btl_chr_pos[i]*0, app.btl_chr_pos_dat[i, 1], app.btl_chr_pos_dat[i, 2]);
			}
		}
		M_postTranslate2(3, app.btl_chr_pos_dat[3, 0], app.btl_chr_pos_dat[3, 1], app.btl_chr_pos_dat[3, 2]);
		
		for(i=app.btl_ply_max; i<app.btl_chr_max; i++){
			M_postTranslate2(8+i-app.btl_ply_max, emy_pos_get(app, i, app.btl_chr_area[i]-6, 0), emy_pos_get(app, i, app.btl_chr_area[i]-6, 1), emy_pos_get(app, i, app.btl_chr_area[i]-6, 2)+app.btl_chr_pos_ofsz[i]);
		}
	}	
	
	private void btl_3d_map_read(int field_num, int mode){
		
	}
	
	/// <summary>
	/// Loads the background pattern for field numbers 0 to 20; any other value loads nothing. The
	/// sixth argument runs 41 to 48 for fields 0 to 7 and 57 to 69 for fields 8 to 20.
	/// </summary>
	private void btl_map_png_set(GameLib app, int field_num){
		if(field_num == 0){
			image_ptn_set_name_png(app, "set", 18, btbg00_ptn, 1266, 41, -1);
		}else if(field_num == 1){
			image_ptn_set_name_png(app, "set", 18, btbg01_ptn, 1266, 42, -1);
		}else if(field_num == 2){
			image_ptn_set_name_png(app, "set", 18, btbg02_ptn, 1266, 43, -1);
		}else if(field_num == 3){
			image_ptn_set_name_png(app, "set", 18, btbg03_ptn, 1266, 44, -1);
		}else if(field_num == 4){
			image_ptn_set_name_png(app, "set", 18, btbg04_ptn, 1266, 45, -1);
		}else if(field_num == 5){
			image_ptn_set_name_png(app, "set", 18, btbg05_ptn, 1266, 46, -1);
		}else if(field_num == 6){
			image_ptn_set_name_png(app, "set", 18, btbg06_ptn, 1266, 47, -1);
		}else if(field_num == 7){
			image_ptn_set_name_png(app, "set", 18, btbg07_ptn, 1266, 48, -1);
		}else if(field_num == 8){
			image_ptn_set_name_png(app, "set", 18, btbg08_ptn, 1266, 57, -1);
		}else if(field_num == 9){
			image_ptn_set_name_png(app, "set", 18, btbg09_ptn, 1266, 58, -1);
		}else if(field_num == 10){
			image_ptn_set_name_png(app, "set", 18, btbg10_ptn, 1266, 59, -1);
		}else if(field_num == 11){
			image_ptn_set_name_png(app, "set", 18, btbg11_ptn, 1266, 60, -1);
		}else if(field_num == 12){
			image_ptn_set_name_png(app, "set", 18, btbg12_ptn, 1266, 61, -1);
		}else if(field_num == 13){
			image_ptn_set_name_png(app, "set", 18, btbg13_ptn, 1266, 62, -1);
		}else if(field_num == 14){
			image_ptn_set_name_png(app, "set", 18, btbg14_ptn, 1266, 63, -1);
		}else if(field_num == 15){
			image_ptn_set_name_png(app, "set", 18, btbg15_ptn, 1266, 64, -1);
		}else if(field_num == 16){
			image_ptn_set_name_png(app, "set", 18, btbg16_ptn, 1266, 65, -1);
		}else if(field_num == 17){
			image_ptn_set_name_png(app, "set", 18, btbg17_ptn, 1266, 66, -1);
		}else if(field_num == 18){
			image_ptn_set_name_png(app, "set", 18, btbg18_ptn, 1266, 67, -1);
		}else if(field_num == 19){
			image_ptn_set_name_png(app, "set", 18, btbg19_ptn, 1266, 68, -1);
		}else if(field_num == 20){
			image_ptn_set_name_png(app, "set", 18, btbg20_ptn, 1266, 69, -1);
		}
	}

	/// <summary>
	/// Picks the battle background for a map. The default is btl_btbg_tbl[map_num], overridden when
	/// the player stands inside a scr_stop rectangle listed in btl_btbg_chg_tbl[map_num].
	/// </summary>
	private int btl_map_num_set(GameLib app, int map_num){
		int i,j;
		int map_num_keep;
		int ret_num;
		int ret = 9999;
		
		ret_num = btl_btbg_tbl[map_num];
		// A negative first entry means the map has no overrides, so the default is returned.
		if(btl_btbg_chg_tbl[map_num][0] >= 0){
			for(i=0; i<app.scr_stop_cnt; i++){
				// Rectangles are half-open, from [0],[1] inclusive to [2],[3] exclusive, and the
				// first rectangle containing the player wins.
				if(app.gchr_x[app.plyIdx] >= app.scr_stop[i][0] && app.gchr_x[app.plyIdx] < app.scr_stop[i][2]
				&& app.gchr_y[app.plyIdx] >= app.scr_stop[i][1] && app.gchr_y[app.plyIdx] < app.scr_stop[i][3]){
					ret = i;
					break;
				}
			}
			// ret is still 9999 when no rectangle matched, which skips the table search.
			if(ret < app.scr_stop_cnt){
				i=0;
				j=0;
				// The table is a run of groups, each holding a background number, rectangle
				// indices and then -1 or -2. For example, with {5,0,2,-1,7,3,-2}, rectangle 2
				// yields 5 and rectangle 3 yields 7. The for loop's i++ steps past each group's
				// terminator.
				for(; i < btl_btbg_chg_tbl[map_num].Length; i++){
					map_num_keep = btl_btbg_chg_tbl[map_num][i++];
					// The while loop has no length check, so every group must end in -1 or -2.
					while(btl_btbg_chg_tbl[map_num][i] != -1 && btl_btbg_chg_tbl[map_num][i] != -2){
						i++;
						
						if(btl_btbg_chg_tbl[map_num][i-1] == ret){
							j = -1;
							break;
						}
					}
					if(j == -1){
						ret_num = map_num_keep;
						break;
					}
				}
			}
		}
		
		return ret_num;
	}
	
	/// <summary>
	/// Returns the requested motion mode unchanged.
	/// </summary>
	private int motion_chg_chk(GameLib app, int idx, int mmode){
		return mmode;
	}
	
	/// <summary>
	/// Immediately clears a bool-type animation on an object. Objects below 8 or from 27 use the
	/// player and companion tables, and objects 8 to 26 use the enemy tables. Trigger-type entries
	/// are left alone.
	/// </summary>
	private void obj_ani_end_set(GameLib app, int obj_idx, string ani_name){
		Animator my_animator;
		int ani_idx;
		
		if(GSYS.cobj_data_obj[obj_idx] != null){
			if(obj_idx < 8 || obj_idx >= 27){
				ani_idx = btl_chr_ani_name_idx_get(ani_name);
				// An unknown name resolves to entry 0, because the lookup returns 0 when nothing
				// matches.
				if(anime_type_tbl[ani_idx] == 1){
					my_animator = GSYS.cobj_data_obj[obj_idx].GetComponent<Animator>();
					my_animator.SetBool(anime_name_tbl[ani_idx], false);
				}
			}else{
				ani_idx = btl_emy_ani_name_idx_get(ani_name);
				if(emy_anime_type_tbl[ani_idx] == 1){
					my_animator = GSYS.cobj_data_obj[obj_idx].GetComponent<Animator>();
					my_animator.SetBool(emy_anime_name_tbl[ani_idx], false);
				}
			}
		}
	}
	
	/// <summary>
	/// Counts down each queued animation end and clears the animation when its wait is 0, so a wait
	/// of w takes effect on call w+1. The wait drops by 1 per call, not by ply_speed.
	/// </summary>
	private void obj_ani_end_chk(GameLib app){
		int i;
		
		for(i=0; i<10; i++){
			if(app.chr_ani_end_req[i, 0] != -1){
				if(app.chr_ani_end_req[i, 2] == 0){
					// The stored number is always read through anime_name_tbl. obj_ani_end_set
					// then looks that name up again in the table that fits the object's index
					// range.
					obj_ani_end_set(app, app.chr_ani_end_req[i, 1], anime_name_tbl[app.chr_ani_end_req[i, 0]]);
					app.chr_ani_end_req[i, 0] = -1;
					app.chr_ani_end_req[i, 1] = app.chr_ani_end_req[i, 2] = 0;
				}else{
					app.chr_ani_end_req[i, 2] -= 1;
				}
			}
		}
	}
	
	/// <summary>
	/// Queues an animation end in the first free of the 10 slots. All three values are stored as
	/// sbyte, so they must fit in -128 to 127.
	/// </summary>
	private void obj_ani_end_set(GameLib app, int no, int obj_idx, int wait){
		int i;
		
		for(i=0; i<10; i++){
			if(app.chr_ani_end_req[i, 0] == -1){
				app.chr_ani_end_req[i, 0] = (sbyte)no;
				app.chr_ani_end_req[i, 1] = (sbyte)obj_idx;
				app.chr_ani_end_req[i, 2] =(sbyte) wait;
				// If this animation is the object's recorded bool animation, the record is cleared
				// now, before the queued end fires.
				if(cobj_ani_type[obj_idx] == no){
					cobj_ani_type[obj_idx] = 0;
				}
				// When all 10 slots are busy, the request is dropped without notice.
				break;
			}
		}
	}
	
	/// <summary>
	/// Queues the same animation end for each existing companion object of character chr.
	/// </summary>
	private void obj_nakama_ani_end_set(GameLib app, int no, int chr, int wait){
		int i;
		
		for(i=0; i<3; i++){
			if(GSYS.cobj_data_obj[27+chr*3+i] != null){
				obj_ani_end_set(app, no, 27+chr*3+i, wait);
			}
		}
	}
	
	/// <summary>
	/// Clears the named animation right away on each existing companion object of character chr.
	/// </summary>
	private void obj_nakama_ani_end_set(GameLib app, int chr, string ani_name){
		int i;
		
		for(i=0; i<3; i++){
			if(GSYS.cobj_data_obj[27+chr*3+i] != null){
				obj_ani_end_set(app, 27+chr*3+i, ani_name);
			}
		}
	}
	
	/// <summary>
	/// Puts a character back at its battle position, shifted by ofsx in x, with the given scale.
	/// Its mini and float offsets are cleared.
	/// </summary>
	private void btl_chr_pos_reset(GameLib app, int idx, int mode, float ofsx, float sx, float sy, float sz, int n_mode){
		int chr;
		int i;
		
		chr = app.scr_hensu[1211+idx];
		// Battle index 3 always uses object 3 rather than its scr_hensu entry.
		if(idx == 3){
			chr = 3;
		}
		
		M_postTranslate2(chr, app.btl_chr_pos_dat[idx, 0]+ofsx, app.btl_chr_pos_dat[idx, 1], app.btl_chr_pos_dat[idx, 2]);
		// A nonzero direction flag mirrors the model by negating the x scale.
		if(btl_vector_flg_chk(app, idx) != 0){
			M_postScale(chr, sx*-1f, sy, sz);
		}else{
			M_postScale(chr, sx, sy, sz);
		}
		app.kp_add_mini_ofs_x[idx] = 0;
		app.kp_add_fuyuu_ofs_y[idx] = 0;
		if(n_mode != 0){
			for(i=0; i<3; i++ ){
				// The companion objects here are found from chr, the resolved object index, while
				// their placement is taken from idx's battle position.
				if(GSYS.cobj_data_obj[27+chr*3+i] != null){
					btl_nakama_pos_reset(app, chr*3+i, idx, sx, sy, sz);
				}
			}
		}
	}
		
	/// <summary>
	/// Places companion object 27+nakama_idx relative to its owner's battle position and then
	/// applies the owner's facing to its scale.
	/// </summary>
	private void btl_nakama_pos_reset(GameLib app, int nakama_idx, int c_idx, float sx, float sy, float sz){
		// nakama_idx%3 is the companion's slot within its trio, and each slot has its own offset
		// row in btl_nakama_pos_dat_sub.
		M_postTranslate2(27+nakama_idx, app.btl_chr_pos_dat[c_idx, 0]+app.btl_chr_pos[c_idx]*0+btl_nakama_pos_dat_sub[nakama_idx%3][0], app.btl_chr_pos_dat[c_idx, 1]+btl_nakama_pos_dat_sub[nakama_idx%3][1], app.btl_chr_pos_dat[c_idx, 2]+btl_nakama_pos_dat_sub[nakama_idx%3][2]);
		btl_nakama_scale_reset(app, nakama_idx, c_idx, sx, sy, sz);
	}

	/// <summary>
	/// Mirrors the companion the same way as its owner when the owner's direction flag is set.
	/// </summary>
	private void btl_nakama_scale_reset(GameLib app, int nakama_idx, int c_idx, float sx, float sy, float sz){
		if(btl_vector_flg_chk(app, c_idx) != 0){
			M_postScale(27+nakama_idx, sx*-1f, sy, sz);
		}else{
			M_postScale(27+nakama_idx, sx, sy, sz);
		}
	}
	
	/// <summary>
	/// Frees every one of the 20 queued animation starts for the object, not just the first one
	/// found.
	/// </summary>
	private void btl_obj_animation_req_clear(GameLib app, int obj_idx){
		int i;
		
		for(i=0; i<20; i++){
			if(app.btl_obj_ani_req[i].obj_idx == obj_idx){
				app.btl_obj_ani_req[i].obj_idx = -1;
				app.btl_obj_ani_req[i].mode = 0;
				app.btl_obj_ani_req[i].wait = 0;
				app.btl_obj_ani_req[i].fade_time = 0;
				app.btl_obj_ani_req[i].ani_name = string.Empty;
			}
		}
	}

	/// <summary>
	/// Stores a delayed animation start in the first free slot of 20; when none is free, the
	/// request is dropped.
	/// </summary>
	private void btl_obj_animation_req2(GameLib app, int obj_idx, string ani_name, float fade_time, int mode, int wait){
		int i;
		
		for(i=0; i<20; i++){
			if(app.btl_obj_ani_req[i].obj_idx == -1){
				app.btl_obj_ani_req[i].obj_idx = obj_idx;
				app.btl_obj_ani_req[i].mode = mode;
				app.btl_obj_ani_req[i].wait = wait;
				app.btl_obj_ani_req[i].fade_time = fade_time;
				app.btl_obj_ani_req[i].ani_name = ani_name;
				break;
			}
		}
	}
	
	/// <summary>
	/// Counts down each queued animation start and plays it when its wait reaches 0. A wait of 0
	/// fires on the next call, and a wait of n fires on call n+1.
	/// </summary>
	private void btl_obj_animation_chk(GameLib app){
		int i;
		
		for(i=0; i<20; i++){
			if(app.btl_obj_ani_req[i].obj_idx != -1){
				if(app.btl_obj_ani_req[i].wait == 0){
					btl_obj_animation_req(app.btl_obj_ani_req[i].obj_idx, app.btl_obj_ani_req[i].ani_name, app.btl_obj_ani_req[i].fade_time, app.btl_obj_ani_req[i].mode);
					app.btl_obj_ani_req[i].obj_idx = -1;
					app.btl_obj_ani_req[i].mode = 0;
					app.btl_obj_ani_req[i].wait = 0;
					app.btl_obj_ani_req[i].fade_time = 0;
					app.btl_obj_ani_req[i].ani_name = string.Empty;
				}else{
					app.btl_obj_ani_req[i].wait--;
				}
			}
		}
	}
		
	/// <summary>
	/// Returns the index of the first anime_name_tbl entry that matches the name. It returns 0 when
	/// nothing matches, which cannot be told apart from a real match at 0.
	/// </summary>
	public int btl_chr_ani_name_idx_get(string ani_name){
		int i,j;
		int ret = 0;
		StringBuilder my_sb = new StringBuilder();
		
		my_sb.Length = 0;
		my_sb.Append(ani_name);
		j = anime_name_tbl.Length;
		for(i=0; i<j; i++){
			StringBuilder sb = new StringBuilder();
			sb.Append(anime_name_tbl[i]);
			if(my_sb.Equals(sb)){
				ret = i;
				break;
			}
		}
	
		return ret;
	}
	
	/// <summary>
	/// Same search as btl_chr_ani_name_idx_get, except that no match returns -1, so a missing name
	/// can be detected.
	/// </summary>
	public int btl_chr_ani_name_idx_get2(string ani_name){
		int i,j;
		int ret = -1;
		StringBuilder my_sb = new StringBuilder();
		
		my_sb.Length = 0;
		my_sb.Append(ani_name);
		j = anime_name_tbl.Length;
		for(i=0; i<j; i++){
			StringBuilder sb = new StringBuilder();
			sb.Append(anime_name_tbl[i]);
			if(my_sb.Equals(sb)){
				ret = i;
				break;
			}
		}
	
		return ret;
	}
	
	/// <summary>
	/// Searches emy_anime_name_tbl instead, and returns 0 when nothing matches.
	/// </summary>
	public int btl_emy_ani_name_idx_get(string ani_name){
		int i,j;
		int ret = 0;
		StringBuilder my_sb = new StringBuilder();
		
		my_sb.Length = 0;
		my_sb.Append(ani_name);
		j = emy_anime_name_tbl.Length;
		for(i=0; i<j; i++){
			StringBuilder sb = new StringBuilder();
			sb.Append(emy_anime_name_tbl[i]);
			if(my_sb.Equals(sb)){
				ret = i;
				break;
			}
		}
	
		return ret;
	}

	/// <summary>
	/// Starts an animation at once on an existing object. The object's index picks the player or
	/// enemy tables, as in obj_ani_end_set.
	/// </summary>
	private void btl_obj_animation_req(int obj_idx, string ani_name, float fade_time, int mode){
		Animator my_animator;
		int ani_idx;

		if(GSYS.cobj_data_obj[obj_idx] != null){
			if(obj_idx < 8 || obj_idx >= 27){
				my_animator = GSYS.cobj_data_obj[obj_idx].GetComponent<Animator>();
				ani_idx = btl_chr_ani_name_idx_get(ani_name);
				// Type 0 entries fire a trigger and type 1 entries set a bool to true; any other
				// type makes no Animator call.
				if(anime_type_tbl[ani_idx] == 0){
					my_animator.SetTrigger(Glb.Wk.game_system.anime_name_tbl[ani_idx]);
				}else if(anime_type_tbl[ani_idx] == 1){
					my_animator.SetBool(Glb.Wk.game_system.anime_name_tbl[ani_idx], true);
				}
			}else{
				my_animator = GSYS.cobj_data_obj[obj_idx].GetComponent<Animator>();
				ani_idx = btl_emy_ani_name_idx_get(ani_name);
				if(emy_anime_type_tbl[ani_idx] == 0){
					my_animator.SetTrigger(Glb.Wk.game_system.emy_anime_name_tbl[ani_idx]);
				}else if(emy_anime_type_tbl[ani_idx] == 1){
					my_animator.SetBool(Glb.Wk.game_system.emy_anime_name_tbl[ani_idx], true);
				}
			}
			// The name is recorded as the object's current motion whenever the object exists, even
			// if no Animator call was made.
			GSYS.cobj_ply_motion_name[obj_idx] = ani_name;
		}
	}

	/// <summary>
	/// Sets every bool-type player animation on object chr to false, except index non_ani_idx.
	/// Passing -1 clears them all.
	/// </summary>
	private void chr_btl_animation_all_stop(GameLib app, int chr, int non_ani_idx){
		Animator my_animator;
		int i,len;
		
		if(GSYS.cobj_data_obj[chr] != null){
			len = anime_name_tbl.Length;
			my_animator = GSYS.cobj_data_obj[chr].GetComponent<Animator>();
			for(i=0; i<len; i++){
				if(anime_type_tbl[i] == 1){
					if(non_ani_idx == -1 || non_ani_idx != i){
						my_animator.SetBool(anime_name_tbl[i], false);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Same as chr_btl_animation_all_stop, but acts on object 27+chr.
	/// </summary>
	private void nakama_btl_animation_all_stop(GameLib app, int chr, int non_ani_idx){
		Animator my_animator;
		int i,len;
		
		if(GSYS.cobj_data_obj[27+chr] != null){
			len = anime_name_tbl.Length;
			my_animator = GSYS.cobj_data_obj[27+chr].GetComponent<Animator>();
			for(i=0; i<len; i++){
				if(anime_type_tbl[i] == 1){
					if(non_ani_idx == -1 || non_ani_idx != i){
						my_animator.SetBool(anime_name_tbl[i], false);
					}
				}
			}
		}
	}

	/// <summary>
	/// Queues a delayed start for object obj_base+chr. It records the animation as the object's
	/// bool animation now, before the queued start has played.
	/// </summary>
	private void btl_animation_req2(GameLib app, int chr, int ani_idx, float fade_time, int mode, int wait, int obj_base = 0){
		btl_obj_animation_req2(app, obj_base+chr, anime_name_tbl[ani_idx], fade_time, mode, wait);
		
		// Only bool-type animations other than index 6 are recorded in cobj_ani_type.
		if(GSYS.cobj_data_obj[obj_base+chr] != null
		&& anime_type_tbl[ani_idx] == 1
		&& ani_idx != 6){
			cobj_ani_type[obj_base+chr] = (byte)ani_idx;
		}
	}
	
	/// <summary>
	/// Plays the animation on object obj_base+chr at once and records it in cobj_ani_type under the
	/// same rule as btl_animation_req2.
	/// </summary>
	private void btl_animation_req(int chr, int ani_idx, float fade_time, int mode, int obj_base = 0){
		btl_obj_animation_req(obj_base+chr, anime_name_tbl[ani_idx], fade_time, mode);
		
		if(GSYS.cobj_data_obj[obj_base+chr] != null
		&& anime_type_tbl[ani_idx] == 1
		&& ani_idx != 6){
			cobj_ani_type[obj_base+chr] = (byte)ani_idx;
		}
	}

	/// <summary>
	/// Plays an animation on all three companions of chr. When idx is given, it plays only on the
	/// slot nakama_btl_narabi_get returns for it.
	/// </summary>
	private void btl_n_animation_req(GameLib app, int chr, int ani_idx, float fade_time, int mode, int idx = -1){
		int i;
		int s_cnt, e_cnt;
		
		s_cnt = 0;
		e_cnt = 3;
		if(idx != -1){
			idx = nakama_btl_narabi_get(app, chr, idx);
			s_cnt = idx;
			e_cnt = s_cnt+1;
		}
		
		for(i=s_cnt; i<e_cnt; i++){
			if(GSYS.cobj_data_obj[27+chr*3+i] != null){
				// Passing chr*3+i with base 27 addresses object 27+chr*3+i, the same object that
				// was null-checked.
				btl_animation_req(chr*3+i, ani_idx, fade_time, mode, 27);
			}
		}
	}
	
	/// <summary>
	/// Delayed form of btl_n_animation_req, with the same slot selection.
	/// </summary>
	private void btl_n_animation_req2(GameLib app, int chr, int ani_idx, float fade_time, int mode, int wait, int idx = -1){
		int i;
		int s_cnt, e_cnt;
		
		s_cnt = 0;
		e_cnt = 3;
		if(idx != -1){
			idx = nakama_btl_narabi_get(app, chr, idx);
			s_cnt = idx;
			e_cnt = s_cnt+1;
		}
		
		for(i=s_cnt; i<e_cnt; i++){
			if(GSYS.cobj_data_obj[27+chr*3+i] != null){
				btl_animation_req2(app, chr*3+i, ani_idx, fade_time, mode, wait, 27);
			}
		}
	}
	
	/// <summary>
	/// Plays an enemy animation on object 8+chr. A bool type other than index 6 is recorded in
	/// cobj_ani_type.
	/// </summary>
	private void btl_emy_animation_req(int chr, int ani_idx, float fade_time, int mode){
		btl_obj_animation_req(8+chr, emy_anime_name_tbl[ani_idx], fade_time, mode);
		if(GSYS.cobj_data_obj[8+chr] != null && emy_anime_type_tbl[ani_idx] == 1 && ani_idx != 6){
			cobj_ani_type[8+chr] = (byte)ani_idx;
		}
	}

	/// <summary>
	/// Delayed enemy animation. Unlike btl_emy_animation_req, index 6 is recorded here too.
	/// </summary>
	private void btl_emy_animation_req2(GameLib app, int chr, int ani_idx, float fade_time, int mode, int wait){
		btl_obj_animation_req2(app, 8+chr, emy_anime_name_tbl[ani_idx], fade_time, mode, wait);
		if(GSYS.cobj_data_obj[8+chr] != null && emy_anime_type_tbl[ani_idx] == 1){
			cobj_ani_type[8+chr] = (byte)ani_idx;
		}
	}
	
	/// <summary>
	/// Writes an effect anchor into efe_pos in hundredths, truncated toward zero; for example,
	/// 1.234 becomes 123 and -0.567 becomes -56. idx 100 selects battle entry 3.
	/// </summary>
	private void efe_pos_set(GameLib app, int idx, int mode){
		if(idx < app.btl_ply_max || idx == 100){
			if(idx == 100){
				app.efe_pos[0] = (int)(app.btl_chr_pos_dat[3, 0]*100);
				app.efe_pos[1] = (int)(app.btl_chr_pos_dat[3, 1]*100);
				app.efe_pos[2] = (int)(app.btl_chr_pos_dat[3, 2]*100);
			}else{
				app.efe_pos[0] = (int)((app.btl_chr_pos_dat[idx, 0]+app.btl_chr_pos[idx]*0)*100f);
				app.efe_pos[1] = (int)(app.btl_chr_pos_dat[idx, 1]*100f);
				app.efe_pos[2] = (int)(app.btl_chr_pos_dat[idx, 2]*100f);
				// Mode 2 takes the model's live transform position instead of the stored battle
				// position when the object exists.
				if(mode == 2 && GSYS.cobj_data_obj[(int)app.scr_hensu[1211+idx]] != null){
					app.efe_pos[0] = (int)(GSYS.cobj_data_obj[(int)app.scr_hensu[1211+idx]].transform.position.x*100f);
					app.efe_pos[1] = (int)(GSYS.cobj_data_obj[(int)app.scr_hensu[1211+idx]].transform.position.y*100f);
					app.efe_pos[2] = (int)(GSYS.cobj_data_obj[(int)app.scr_hensu[1211+idx]].transform.position.z*100f);
				}
			}
		}else{
			// Enemies use their computed area position plus their z offset.
			app.efe_pos[0] = (int)(emy_pos_get(app, idx, app.btl_chr_area[idx]-6, 0)*100);
			app.efe_pos[1] = (int)(emy_pos_get(app, idx, app.btl_chr_area[idx]-6, 1)*100);
			app.efe_pos[2] = (int)((emy_pos_get(app, idx, app.btl_chr_area[idx]-6, 2)+app.btl_chr_pos_ofsz[idx])*100);
		}
	}
	
	/// <summary>
	/// Finds, for each battle index, which child transform of its model is the centre bone and
	/// stores that child's position in the GetComponentsInChildren array. -1 means not found.
	/// </summary>
	private void efe_pos_hosei_data_init(GameLib app, int chr_idx){
		int i,j,k;
		int my_start;
		int my_last;
		StringBuilder my_sb = new StringBuilder();
		StringBuilder sb = new StringBuilder();
				
		Transform[] allChildren;

		my_start = 0;
		// By default the range covers every battle index plus one extra pass at btl_chr_max, which
		// handles object 3. A chr_idx other than -1 limits the work to that index.
		my_last = app.btl_chr_max+1;

		if(chr_idx != -1){
			my_start = chr_idx;
			my_last = chr_idx+1;
		}
		
		for(j=my_start; j<my_last; j++){
			app.center_trans_idx_keep[j] = -1;
			// Enemies search for the bone named for their image in btl_mon_cen_bone_tbl; player
			// indices and the extra pass look for "center".
			if((j >= app.btl_ply_max && j < app.btl_chr_max)){
				if(GSYS.cobj_data_obj[8+j-app.btl_ply_max] != null){
					my_sb.Length = 0;
					my_sb.Append(btl_mon_cen_bone_tbl[app.btl_chr_img_no[j]]);
					// GetComponentsInChildren includes the object's own transform at position 0,
					// so the stored index is only meaningful while the hierarchy keeps that order.
					allChildren = GSYS.cobj_data_obj[8+j-app.btl_ply_max].GetComponentsInChildren<Transform>();
					k = allChildren.Length;
					for(i=0; i<k; i++){
		        		sb.Length = 0;
		        		sb.Append(allChildren[i].gameObject.name);
		        		if(my_sb.Equals(sb)){
		        			app.center_trans_idx_keep[j] = (short)i;
		        			break;
		        		}
		        	}
				}
			}else{
				if(j == app.btl_chr_max){
					k = 3;
					// j is set to 100 so the result for object 3 is kept at
					// center_trans_idx_keep[100], the number efe_pos_set also uses for object 3.
					j = 100;
				}else{
					k = app.scr_hensu[1211+j];
				}
				if(GSYS.cobj_data_obj[k] != null){
					my_sb.Length = 0;
					my_sb.Append("center");
					allChildren = GSYS.cobj_data_obj[k].GetComponentsInChildren<Transform>();
					k = allChildren.Length;
					for(i=0; i<k; i++){
		        		sb.Length = 0;
		        		sb.Append(allChildren[i].gameObject.name);
		        		if(my_sb.Equals(sb)){
		        			app.center_trans_idx_keep[j] = (short)i;
		        			break;
		        		}
		        	}
				}
			}
		}
	}
}

/*
 * Runs collision, landing and placement checks for characters on a grid of 60-unit map cells,
 * reading and writing the per-character arrays, map arrays and script variables held in GameLib.
 * chr_throw_chk_sub steps a thrown character forward from its thrower, cell by cell. It tests map
 * bounds, tile attributes, other characters and height changes, then stores the last reachable
 * point in throw_chk_pos. chr_hit_chk and chr_hit_chk_throw both go through chr_hit_chk_sub, which
 * scans the character list and returns the first index whose box holds a point, or -1. Other
 * methods test box overlap, centre distance, falling, moving floors and sliding, and keep a small
 * table of character positions in scr_hensu that sp_chr_save_chk compares against live state.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public partial class gameSystem{
    // One row per map (KEY_DIR_19 maps; the clear data starts on map KEY_DIR_15 or KEY_DIR_17): no floors.
    private sbyte[][] map_flo_max_tbl = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Repeat(new sbyte[] { 0 }, KEY_DIR_19));
    /// <summary>
    /// Indexed by a character's gchr_think_val in sp_chr_save_chk, which adds element 1 of the row
    /// to flo_start_idx; that lookup runs only when the current map's entry in map_flo_max_tbl is
    /// above zero.
    /// </summary>
    private short[][] flo_thk_tbl = { new short[] { -1 } };
// player・chr相互チェックサブ
	private int chr_throw_chk_sub(GameLib app,int num,int masu,int ofsy,int oya)
	{
		// Finds where character num lands when oya throws it masu cells along oya's facing a. It
		// returns 1 with throw_chk_pos set, -1 when the path leaves the map at once, -4 when a
		// one-level rise cuts the throw short, or -5 when it moves less than a cell. l and m are
		// num's box size minus one, the offsets to its far corners.
		int		a,b,c,d,e,f,g,h,i,l,m,n,o,p,r,t,u,v,w,x,y,z,ad,ah;
		int[]	as_cs=new int[2];
		int[]	aw=new int[2];
		int[]	bg=new int[2];
		int[]	by=new int[2];
		
		f = g = 0;
		u = w = 0;
		p = y = r = ah = ad = 0;
		a = app.gchr_muki[oya];
		l = app.gchr_atr_size_x[num] - 1;
		m = app.gchr_atr_size_y[num] - 1;
		
		int ax,ay,ox,oy,sx,sy;
		sx = app.gchr_object_x[oya];
		sy = app.gchr_object_y[oya];
		int dx = KEY_DIR_16;
		if(num == app.ply_sub_num){
			dx = KEY_DIR_16;
		}
		// The thrower's object position is snapped to whichever multiple of dx is nearer, so the
		// path starts on the grid. For example, sx = 5*dx + 1 snaps down to 5*dx. h and i then
		// hold the last accepted position.
		ax = sx - (sx/dx*dx);
		if(ax < 0) ax *= -1;						// 背景外周との差 
		ox = (sx/dx+1)*dx - sx;
		if(ox < 0) ox *= -1;						// 背景外周との差 
		if(ax < ox){
			if(ax < dx){
				sx = sx/dx*dx;
			}
		}else{
			if(ox < dx){
				sx = (sx+dx-1)/dx*dx;
			}
		}
		h = sx;
		sy += ofsy;
		oy = sy - (sy/dx*dx);
		if(oy < 0) oy *= -1;						// 背景外周との差 
		ay = (sy/dx+1)*dx - sy;
		if(ay < 0) ay *= -1;						// 背景外周との差 
		if(oy < ay){
			if(oy < dx){
				sy = sy/dx*dx;
			}
		}else{
			if(ay < dx){
				sy = (sy+dx-1)/dx*dx;
			}
		}
		i = sy;

		// A zero-cell throw by character 0 or 1 lands on the thrower's current position with no
		// map checks.
		if(masu == 0 && num < 2){
			app.throw_chk_pos[0] = app.gchr_x[oya];
			app.throw_chk_pos[1] = app.gchr_y[oya];
			return(1);
		}
		
		// The loop runs masu*6+2 sub-steps of 60/cel_move_cnt units, capped at masu*60. If
		// cel_move_cnt were 6, masu 2 gives z = 14, and v reaches 120 at x = 12 and stays there.
		// Setting z = x inside the loop ends it after the current step.
		z = masu*6+2;
		for(x=0;x<z;++x){
			v = 60/cel_move_cnt*(x+r);
			if(v >= masu*60){
				v = masu*60;
			}
			f = muki_pos_get(app, 0, (short)sx,(sbyte)a, v);
			g = muki_pos_get(app, 1, (short)sy,(sbyte)a, v);
			by[0] = by[1] = ah = 0;
			// Each step tests the two leading corners given by move_point_tbl[a]: 0 is the
			// top-left, 1 adds l to x, 2 adds m to y, and 3 adds both. b and c are the candidate
			// corner, and d and e are the same corner at the last accepted position.
			for(t=0;t<2;++t){
				b = f;
				c = g;
				d = h;
				e = i;
				switch(move_point_tbl[a][t]){
					case 1:
						b+=l;
						d+=l;
						break;
					case 2:
						c+=m;
						e+=m;
						break;
					case 3:
						b+=l;
						c+=m;
						d+=l;
						e+=m;
						break;
				}
				n=b/60;
				o=c/60;
				// Off the map on the first pass, with r still 0, the t loop breaks and the method
				// returns -1 through the check after the loop. Once r has grown, it only ends the
				// walk.
				if(b<0||c<0||map_over_chk(app, num,n,o)){
					if(r==0){
						by[t]=w=-1;
						break;
					}else{
						z=x;
					}
					ah = -1;
					continue;
				}
				bg[t]=app.map_data[n][o]&0xFFF;
				// Tiles above atrWlk[KEY_DIR_6] block the path unless they fall in one of the
				// three ranges whose shape test (hedge, L or block) reports no contact.
				if(bg[t]>app.atrWlk[KEY_DIR_6]){
					by[t]=-2;	// wait1
					if(bg[t]>app.atrWlk[KEY_DIR_8]) {
						if(bg[t]<=app.atrWlk[11]) {
							if(hedge_hit_chk(app, bg[t], move_point_tbl[a][t], d, e, b, c, n, o)<0) {
								by[t]=0;	// OK
							}
						}else if(bg[t]<=app.atrWlk[KEY_DIR_1]){ // index 15
							if(L_hit_chk(app, bg[t], move_point_tbl[a][t], d, e, b, c, n, o)<0) {
								by[t]=0;	// OK
							}
						}else if(bg[t]<=app.atrWlk[KEY_DIR_5]){ // index 19
							if(blk_hit_chk(app, bg[t], move_point_tbl[a][t], f, g, l, m, n, o)<0) {
								by[t]=0;	// OK
							}
						}
					}
					if(by[t]<0){
						z=x;
						ah = -1;
					}
				}
				// Characters are checked only from the second step on. For num >= 2, the thrower,
				// ply_sub_num and characters of type 1 do not stop the path.
				if(num >= 2){
					if(x > 0){
						int ev = chr_hit_chk_throw(app, num,(short)b,(short)c,1);
						if(ev >=0 && ev != oya && ev != app.ply_sub_num && app.gchr_char_type[ev] != 1){ // PC（プレイヤー側）
							z=x;
							ah = -2;
						}
					}
				}else if(x > 0 && chr_hit_chk_throw(app, num,(short)b,(short)c,1) >= 0){	// PC（プレイヤー側）
					z=x;
					ah = -2;
				}
				as_cs[t]=app.map_dat_height[n][o]&KEY_DIR_1;
				// Heights are compared per corner against the thrower's stored corner height,
				// which chr_height_set fills in the same corner order.
				if(as_cs[t] != app.gchr_height[oya][move_point_tbl[a][t]] && ad != 888 && by[t] >= 0 && ah >= 0){
					ad = as_cs[t]-app.gchr_height[oya][move_point_tbl[a][t]];
					// On a rise over tiles in the walkable range, an odd facing with six or more
					// steps left marks 99, which lets the walk extend. A rise of exactly 1 marks
					// 888 and ends the throw with -4. It may still stop earlier, except on the
					// first two steps.
					if(ad > 0) {	// 高い
						if(bg[t] >= app.atrWlk[1]&&bg[t] <= app.atrWlk[KEY_DIR_6]){
							if(z - x >= 6 && (a&1) == 1){
								by[t]=99;
							}else{
								z=x;
								ah = -3;
							}
						}else if(x > 1 || ad != 1){
							z=x;
							ah = -4;
						}
						if(ad == 1){
							by[t] = 888;
						}
					}else{ // 低い
						// oldMapX and oldMapY live in GameLib and keep each corner's last cell
						// between calls; ply_status_init clears them. A height change on entering
						// a new cell within the last 6 steps stops the walk.
						if(app.oldMapX[t]!=n || app.oldMapY[t]!=o){
							if(aw[t] != as_cs[t] && z - x < 6){
								z=x;
								ah = -5;
							}
							app.oldMapX[t]=n;
							app.oldMapY[t]=o;
							aw[t] = as_cs[t];
							y=0;
						}
						by[t] = 999;
					}
				}
			}//for(t)
			
			// t is below 2 only after the off-map break, so this returns -1.
			if(t < 2){
				// ブレイク
				f = h;
				g = i;
				return(by[t]);
			}
			p = app.atrWlk[KEY_DIR_9];
			if(ah >= 0){
				if(bg[0] < app.atrWlk[KEY_DIR_9] || bg[1] < app.atrWlk[KEY_DIR_9]){
					p = app.atrWlk[KEY_DIR_9]-1;
				}
			}
			if(ah >= 0){
				if(by[0] == 888 || by[1] == 888){
					ad = 888;
				}
			}
			if(by[0] == 999 || by[1] == 999){
				y++;
			}
			// If the two corners end up at different heights, the walk stops at the last accepted
			// point. The exception is a step that was not rejected and has a corner below
			// atrWlk[KEY_DIR_9], with no pending 888.
			if(as_cs[0] != as_cs[1] && (z - x < 6 || bg[0] < app.atrWlk[KEY_DIR_9] && bg[1] < app.atrWlk[KEY_DIR_9])){
				if(p == app.atrWlk[KEY_DIR_9] || ad == 888){
					// ブレイク
					f = h;
					g = i;
					if(ad == 888){
						w=-4;
					}
					break;
				}
			}else if(ah < 0){
				f = h;
				g = i;
				if(ad == 888){
					ad = 0;
					w=-4;
					break;
				}
			}else{
				// A level step is committed as the new accepted point. On lower ground it is
				// committed only once y, which counts lowered steps since the last cell change,
				// reaches 6.
				if(as_cs[0] == as_cs[1] && by[0] != 99 && by[1] != 99){
					if(y == 0 || y >= 6){
						h = f;
						i = g;
					}
				}
			}
			if(by[0] == 99 || by[1] == 99){
				// For facing 1 or 3, a 99 step advances r, so later steps reach further. x is held
				// back and the step budget z shrinks by one.
				if(a == 1 || a == 3){
					r++;
					z--;
					x--;
				}
			}else if(ad == 888){
				// A pending one-level rise caps the walk at 7 steps.
				z=7;
			}
		}//for(x)
		if(w < 0){
			return(w);
		}
		// Fewer than a cell's worth of steps, or a result equal to the start, means no usable
		// landing spot.
		if(z*(60/cel_move_cnt) < 60){
			return(-5);
		}
		if(f == app.gchr_object_x[oya] && g == app.gchr_object_y[oya]){
			return(-5);
		}
		app.throw_chk_pos[0]=(short)f;
		app.throw_chk_pos[1]=(short)g;
		return(1);
	}

	/// <summary>
	/// Clears the two per-corner cell memories used by chr_throw_chk_sub and six ply_act_mov_sub
	/// entries; run it before throws that must not see stale cells.
	/// </summary>
	private void ply_status_init(GameLib app)
	{
		int	a=0;
		for(a=0;a<2;++a){
			app.oldMapX[a]=app.oldMapY[a]=0;
		}
		for(a=0;a<6;++a){
			app.ply_act_mov_sub[a]=0;
		}
	}
	/// <summary>
	/// Returns true for every input.
	/// </summary>
	private bool psh_chk(GameLib app, int num){
		return(true);
	}

// プレイヤーとＮＰＣの敵味方の判定をする
	public int chr_hit_chk(GameLib app,int num,short x,short y,int mod)
	{
		// Mode 0 scans upward from index 0 and skips no extra index.
		return chr_hit_chk_sub(app, num,x,y,mod,0,-1);
	}
	private int chr_hit_chk_throw(GameLib app,int num,short x,short y,int mod)
	{
		// Mode 1 scans downward from the last character and also ignores characters of move type
		// 9.
		return chr_hit_chk_sub(app, num,x,y,mod,1,-1);
	}
	/// <summary>
	/// Returns the first character index a whose box, [gchr_x, gchr_x+size), holds point (x,y) for
	/// mover num, or -1. The order of the scan decides which one wins when several overlap.
	/// </summary>
	private int chr_hit_chk_sub(GameLib app, int num,short x,short y,int mod,int chk_mode,int not_chk)
	{
		int		a,b,c,d,e,f,g;
		int		knd_ck;

		knd_ck = 1;
		if(chk_mode == 1){
			knd_ck = 0;
		}

		if(knd_ck == 0){
		e = app.eveChrCnt-1;
		f = 0;
		g = -1;
		d = e;
		}else{
		e = 0;
		f = app.eveChrCnt-1;
		g = 1;
		d = f;
		}


		// Move type 11 limits the scan to index 1, then index 0.
		if(app.gchr_move_type[num] == 11){
			e = 1;
			f = 0;
			g = -1;
			d = e;
		}
		
		
		// One loop serves both directions: g is the step, and f is the last index visited.
		for(a=e;(g > 0 && a <= f) || (g < 0 && a >= f);a+=g){
			if(a == not_chk){
				continue;
			}
			if(app.gchr_move_type[a] == 9 && chk_mode != 0){
				continue;
			}
			if(a == num || a == app.ply_act_num || ((num == app.ply_sub_num) && a == app.plyIdx) || ((ply_npc_chk(app) != 0) && (ply_npc_get(app) == a) && (num == app.plyIdx)) || app.gchr_char_type[a] == 14){
				continue;
			}
			// ply_sub_num can be hit only when num has move type 5 or character type 4. Otherwise
			// mod must be neither 0 nor 2, and bit value 2 of scr_hensu[4084] must be set.
			if(a == app.ply_sub_num && app.gchr_move_type[num] != 5			 && app.gchr_char_type[num] != 4
			){
				bool	pass = false;
				switch(mod){
					case 0:
						break;
					case 2:
						break;
					default:
						if((app.scr_hensu[4084]&2) != 0){
							pass = true;
						}
						break;
				}
				if(!pass){
					continue;
				}
			}
			if((app.gchr_flg [num]&131072) != 0 && app.gchr_bur_chr[num]==a){
				continue;
			}
			// エフェクト
			if((app.gchr_flg2[num]&128) != 0){
				continue;
			}
			// d equals eveChrCnt-1, or 1 under move type 11. When it is 1, the screen-area, life
			// and flag filters are skipped.
			if(d != 1){
				if(chk_scr_area(app, a,(int)app.gchr_x[a],(int)app.gchr_y[a],KEY_ALL_WORK_IDX,0) == false){
					continue;
				}
				if(gchr_chk_life(app, a) == false){
					continue;
				}
				if((app.gchr_flg [a]&KEY_DIR_18) != 0){
					continue;
				}
				// エフェクト
				if((app.gchr_flg2[a]&128) != 0){
					continue;
				}
			}
			b = c = 0;
			// For a move type 9 mover, bos_correc_pos moves the point back 60 on one axis, and a
			// hit there counts at once.
			if(app.gchr_move_type[num] == 9){
				b = bos_correc_pos(app, num,0,x);
				c = bos_correc_pos(app, num,1,y);
				if(b != 0){
					if(b >= app.gchr_x[a] && b < (app.gchr_x[a]+app.gchr_atr_size_x[a]) && y >= app.gchr_y[a] && y < (app.gchr_y[a]+app.gchr_atr_size_y[a])){
						break;
					}
				}else if(c != 0){
					if(x >= app.gchr_x[a] && x < (app.gchr_x[a]+app.gchr_atr_size_x[a]) && c >= app.gchr_y[a] && c < (app.gchr_y[a]+app.gchr_atr_size_y[a])){
						break;
					}
				}
			}
			if(app.gchr_char_type[a] != 2 && app.gchr_char_type[a] != 9 && app.gchr_char_type[a] != 11 && app.gchr_char_type[a] != KEY_DIR_SC_UP){
				if(x >= app.gchr_x[a] && x < (app.gchr_x[a]+app.gchr_atr_size_x[a]) && 
				y >= app.gchr_y[a] && y < (app.gchr_y[a]+app.gchr_atr_size_y[a])){
					bool  height_ok;
										height_ok= false;
										// If either character has the SYS_KEY_BUTTON_OFF bit, they
										// collide only if any of the four corner heights match.
										if((app.gchr_flg2[num]&SYS_KEY_BUTTON_OFF) != 0 || (app.gchr_flg2[a]&SYS_KEY_BUTTON_OFF) != 0){
											for(int ia=0;ia<4;ia++){
												for(int jb=0;jb<4;jb++){
													if(app.gchr_height[num][ia]==app.gchr_height[a][jb]){
														height_ok=true;
													}
												}
											}
										}else{
											height_ok=true;
										}
					if(height_ok){
						// An overlap counts only if the target has an image, is of type 3 or 10,
						// or stands on a tile that nul_floor_chk accepts.
						if(app.gchr_image_num[a] != 0 || app.gchr_char_type[a] == 3 || app.gchr_char_type[a] == 10 || nul_floor_chk(app, app.gchr_x[a],app.gchr_y[a])){
							break;
						}
					}
				}
			}else if(app.gchr_char_type[num] == 1 && mod == 2){	// PC（プレイヤー側）
				// Types 2, 9, 11 and KEY_DIR_SC_UP, excluded above, can still be hit by a type 1
				// mover in mod 2.
				if((app.gchr_char_type[a] == 2 || app.gchr_char_type[a] == 9 || app.gchr_char_type[a] == 11 || app.gchr_char_type[a] == KEY_DIR_SC_UP) &&
					(x >= app.gchr_x[a] && x < (app.gchr_x[a]+app.gchr_atr_size_x[a]) && 
					y >= app.gchr_y[a] && y < (app.gchr_y[a]+app.gchr_atr_size_y[a]))){
					break;
				}
			}
		}
		
		
		// An upward scan with no hit ends at f+1, for example 5 when eveChrCnt is 5, so it is
		// turned into -1. A downward scan already ends at -1 when f is 0.
		if(g>0 && a>f){
			a=-1;
		}		
		
		// With the airship offset active for the player, only a type 10 hit is reported.
		if(app.air_ship_ofy > 0 && num == app.plyIdx && app.scr_flg[KEY_DIR_23] == 2){
			if(a >= 0 && app.gchr_char_type[a] == 10){
				return(a);
			}
			return(-1);
		}
		return(a);
	}

	/// <summary>
	/// Tests num's box placed at (x,y) against every other live, unflagged character, scanning
	/// downward. Strict comparisons mean boxes that only touch do not overlap. It returns -1 when
	/// the loop runs out.
	/// </summary>
	private int chr_hit_chk2(GameLib app,int num,int x,int y)
	{
		int		a;
		int		ex = x + app.gchr_atr_size_x[num];
		int		ey = y + app.gchr_atr_size_y[num];
		for(a=app.eveChrCnt-1;a>=0;--a){
			if(a == num || a == app.ply_act_num || a == app.ply_sub_num || app.gchr_char_type[a] == 14){
				continue;
			}
			int exx = ex;
			int eyy = ey;
			if(gchr_chk_life(app, a) == false){
				continue;
			}
			if((app.gchr_flg [a]&KEY_DIR_18) != 0){
				continue;
			}
			if(app.gchr_char_type[a] != 2 && app.gchr_char_type[a] != 9 && app.gchr_char_type[a] != 11 && app.gchr_char_type[a] != KEY_DIR_SC_UP){
				int		fx = app.gchr_x[a] + app.gchr_atr_size_x[a];
				int		fy = app.gchr_y[a] + app.gchr_atr_size_y[a];
				if(x < fx && exx > app.gchr_x[a] && y < fy && eyy > app.gchr_y[a]){
					break;
				}
			}
		}
		return(a);
	}

	/// <summary>
	/// Like chr_hit_chk2, but both boxes are fixed at 60 units and only characters with image
	/// numbers 110–113, 124 or 125 are tested.
	/// </summary>
	public int chr_box_hit_chk(GameLib app, int num,int x,int y)
	{
		const int	BOX_SIZE = 60;
		int		a;
		int		flg;
		flg = 0;
		int		ex = x + BOX_SIZE;
		int		ey = y + BOX_SIZE;
		for(a=app.eveChrCnt-1;a>=0;--a){
			if(a == num || a == app.ply_act_num || a == app.ply_sub_num || app.gchr_char_type[a] == 14){
				continue;
			}
			flg = 0;
			int		exx = ex;
			int		eyy = ey;
			if(gchr_chk_life(app, a)){
				switch(app.gchr_image_num[a]){
					case 110:
						flg = 1;
						break;
					case 111:
						flg = 1;
						break;
					case 112:
						flg = 1;
						break;
					case 113:
						flg = 1;
						break;
					case 124:
						flg = 1;
						break;
					case 125:
						flg = 1;
						break;
				}
				if(flg != 0){
					int		fx = app.gchr_x[a] + BOX_SIZE;
					int		fy = app.gchr_y[a] + BOX_SIZE;
					if(x < fx && exx > app.gchr_x[a] && y < fy && eyy > app.gchr_y[a]){
						return(a);
					}
				}
			}
		}
		return(-1);
	}

// プレイヤーとＮＰＣの判定 ME-PLAYERの判定で行う
	public int chr_hit_chk3(GameLib app, int num,int x,int y)
	{
		int		a;
		const int BOX_SIZE = 60;
		int		ex = x + BOX_SIZE;
		int		ey = y + BOX_SIZE;
		// Same as chr_hit_chk2 with both boxes fixed at 60 units; a completed loop leaves a at -1.
		for(a=app.eveChrCnt-1;a>=0;--a){
			if(a == num || a == app.ply_act_num || a == app.ply_sub_num || app.gchr_char_type[a] == 14){
				continue;
			}
			int exx = ex;
			int eyy = ey;
			if(gchr_chk_life(app, a)){
				if((app.gchr_flg [a]&KEY_DIR_18) == 0){
					if (app.gchr_char_type[a] != 2 && app.gchr_char_type[a] != 9 && app.gchr_char_type[a] != 11 && app.gchr_char_type[a] != KEY_DIR_SC_UP)
					{
						int		fx = app.gchr_x[a] + BOX_SIZE;
						int		fy = app.gchr_y[a] + BOX_SIZE;
						if(x < fx && exx > app.gchr_x[a] && y < fy && eyy > app.gchr_y[a]){
							break;
						}
					}
				}
			}
		}
		return(a);
	}

// あるchrに対し、指定したキャラのchr_numから、ある値以内にいるかどうか
	private int chr_area_hit_chk(GameLib app, int num,int x,int y,int chk,int par)
	{
		// Returns chk when the distance between the two box centres is within par percent of the
		// mean of the two widths, and -1 otherwise. For example, widths 60 and 40 with par 80 give
		// a limit of 40.
		int		a,b,c,d,e,f;
		int		ret;
		ret = -1;
		if(gchr_chk_life(app, chk) == false){
			return(ret);
		}
		if((app.gchr_flg [chk]&KEY_DIR_18) != 0){
			return(ret);
		}
		if(app.gchr_char_type[chk] == 2 || app.gchr_char_type[chk] == 9 || app.gchr_char_type[chk] == 11 || app.gchr_char_type[chk] == KEY_DIR_SC_UP){
			return(ret);
		}
		f = (app.gchr_atr_size_x[num]+app.gchr_atr_size_x[chk])/2;
		f = (f * par)/100;
		a = x + app.gchr_atr_size_x[num]/2;
		b = y + app.gchr_atr_size_y[num]/2;
		c = app.gchr_x[chk] + app.gchr_atr_size_x[chk]/2;
		d = app.gchr_y[chk] + app.gchr_atr_size_y[chk]/2;
		e = sub_dis_get(app, a,b,c,d);
		if (e <= f)
		{
			ret = chk;
		}
		return(ret);
	}
	/// <summary>
	/// scr_flg[6] keeps bits 1&lt;&lt;1 and 1&lt;&lt;2 for characters 0 and 1 touching num. ok
	/// stays 6, and nothing happens, unless the player's ply_fmov position equals gchr_x and gchr_y
	/// scaled by 65536.
	/// </summary>
	private void switch_on_chr_chk(GameLib app, int num)
	{
		int		a,c;
		int		idx,flg,ok;
		const int	SW_WORK_IDX = 6;
		int		idx2;
		int		sxx,syy;
		flg = 0;
		ok = 6;
		idx2 = app.scr_hensu[430+app.ply_sub_num];
		sxx = app.gchr_x[app.plyIdx]*65536;
		syy = app.gchr_y[app.plyIdx]*65536;
		if(app.ply_fmov_x[app.plyIdx] == sxx && app.ply_fmov_y[app.plyIdx] == syy){
			for(a=0;a<2;a++){
				if(a == app.plyIdx || (idx2 >= 0 && idx2 <= 1) && (app.scr_hensu[4084]&2) != 0){
					idx = KEY_DIR_ANA_ALL;
					// A character already touching is tested with radius percent 80 instead of
					// KEY_DIR_ANA_ALL.
					if((app.scr_flg[SW_WORK_IDX]&(1<<(1+a))) != 0){
						idx = 80;
					}
					if(chr_area_hit_chk(app, num, app.gchr_x[num], app.gchr_y[num], a, idx) != -1){
						flg |= (1<<(1+a));
					}
					ok = 1;
				}
			}
		}
		if(ok == 1){
			c = -1;
			// The event fires only when the set goes from empty to non-empty or back. Going from
			// bit 2 to bit 4 updates the flags silently.
			if(app.scr_flg[SW_WORK_IDX] == 0){
				if(flg != 0){
					c = num;
				}
			}else if(flg == 0){
				c = num;
			}
			app.scr_flg[SW_WORK_IDX] = (sbyte)(flg);
			if(c != -1){
				app.scr_hensu[264] = 1;
				Scr_event_go_chk(app, (short)num);
			}
		}
	}
	private void tbox_tmp_think(GameLib app, int num)
	{
		// Counts down gchr_think_cnt until KEY_DIR_2 is set. On even counts below 6 it sets
		// KEY_DIR_18, which makes the hit checks here skip the character. Bit 32 is cleared on
		// each tick.
		if((app.gchr_flg [num]&KEY_DIR_2) == 0){
			if(app.gchr_think_cnt[num] > 0){
				app.gchr_think_cnt[num]--;
				app.gchr_flg [num]&= ~32;
				if(app.gchr_think_cnt[num] < 6 && ((app.gchr_think_cnt[num]&1) == 0)){
					app.gchr_flg [num] |= KEY_DIR_18;
				}
				if(app.gchr_think_cnt[num] == 0){	// 終わった
					app.gchr_flg [num]|=KEY_DIR_2;
				}
			}
		}
	}
	/// <summary>
	/// Returns false only for tiles whose attribute lies in atrWlk[KEY_DIR_7]..atrWlk[3].
	/// </summary>
	private bool nul_floor_chk(GameLib app, int x,int y)
	{
		int		a;
		int		idx_x,idx_y;
		idx_x = x/60;
		idx_y = y/60;
		a = app.map_data[idx_x][idx_y]&0xFFF;
		if(a >= app.atrWlk[KEY_DIR_7] && a <= app.atrWlk[3]){
			return(false);
		}
		return(true);
	}
	/// <summary>
	/// Looks for a live move-type-5 character under a probe point. The point is num's centre x plus
	/// ofsx; its y is the top plus ofsy when ofsy &lt; 0, otherwise one step above the bottom plus
	/// ofsy. It returns the index, or -1.
	/// </summary>
	private int mov_flo_dis_chk(GameLib app, int num,int ofsx,int ofsy)
	{
		int		a;
		int		idx_x,idx_y,idx_y2;
		idx_x = app.gchr_x[num] + app.gchr_atr_size_x[num]/2 + ofsx;
		if(ofsy < 0){
			idx_y = app.gchr_y[num] + ofsy;
			idx_y2 = -1;
		}else{
			idx_y = app.gchr_y[num] + (app.gchr_atr_size_y[num] - 60/cel_move_cnt) + ofsy;
			idx_y2 = app.gchr_y[num] + app.gchr_atr_size_y[num];
		}
		for(a=app.eveChrCnt-1;a>=0;--a){
			if(app.gchr_move_type[a] != 5){
				continue;
			}
			if(gchr_chk_life(app, a) == false){
				continue;
			}
			int		sxx,eyy;
			if(app.plyIdx == num){
				sxx = app.gchr_atr_size_x[a];
				eyy = app.gchr_atr_size_y[a];
				if(idx_x >= app.gchr_x[a] && idx_x <= app.gchr_x[a]+sxx && idx_y >= app.gchr_y[a] && idx_y <= app.gchr_y[a]+eyy){
					if(app.now_mov_flg == 0){
						// num's bottom edge must also lie within 3 steps below the platform, or 1
						// step while now_mov_flg is set. With ofsy < 0, idx_y2 is -1 and always
						// passes.
						if(idx_y2 <= app.gchr_y[a]+eyy+60/cel_move_cnt*3){
							return(a);
						}
					}else{
						if(idx_y2 <= app.gchr_y[a]+eyy+60/cel_move_cnt*1){
							return(a);
						}
					}
				}
			}else{
				// While lif_thw_flg is set, only a type 0 num is tested, against the platform's
				// strict interior; any other num gets -1 at once.
				if(app.lif_thw_flg == 0){
					sxx = app.gchr_atr_size_x[a];
					eyy = app.gchr_atr_size_y[a];
					if(idx_x >= app.gchr_x[a] && idx_x <= app.gchr_x[a]+sxx){
						if(num == app.plyIdx || num == app.ply_sub_num){
							if(ofsy == 0 && ofsx == 0){
								if(idx_y <= app.gchr_y[a]+eyy/2){
									if((idx_y+60/cel_move_cnt) >= app.gchr_y[a] && (idx_y+60/cel_move_cnt) <= app.gchr_y[a]+eyy){
										return(a);
									}
								}else{
									if((idx_y-60/cel_move_cnt) >= app.gchr_y[a] && (idx_y-60/cel_move_cnt) <= (app.gchr_y[a]+eyy/2+60/cel_move_cnt*2)){
										return(a);
									}
								}
							}else{
								if((idx_y+60/cel_move_cnt) >= app.gchr_y[a] && (idx_y+60/cel_move_cnt) <= app.gchr_y[a]+eyy){
									return(a);
								}
							}
						}else{
							if((idx_y+60/cel_move_cnt) >= app.gchr_y[a] && (idx_y+60/cel_move_cnt) <= app.gchr_y[a]+eyy){
								return(a);
							}
						}
					}
				}else if(app.gchr_char_type[num] == 0){
					sxx = app.gchr_atr_size_x[a];
					eyy = app.gchr_atr_size_y[a];
					if(idx_x > app.gchr_x[a] && idx_x < (app.gchr_x[a]+sxx) && idx_y > app.gchr_y[a] && idx_y < (app.gchr_y[a]+eyy)){
						return(a);
					}
				}else{
					return(-1);
				}
			}
		}
		return(a);
	}
	/// <summary>
	/// Returns 1 when the tiles at num's centre and at three quarters of its height both lie in
	/// atrWlk[KEY_DIR_7]..atrWlk[3]. It returns 0 in the menu state or while ply_ent_flg is set.
	/// </summary>
	private int map_fal_chk(GameLib app, int num)
	{
		if(app.scr_hensu[254] == KEY_DIR_MENU || app.ply_ent_flg != 0){
			return(0);
		}
		int		c;
		int		idx_x,idx_y;
		int		idx_y2;
		idx_x = (app.gchr_x[num] + app.gchr_atr_size_x[num]/2)/60;
		idx_y = (app.gchr_y[num] + app.gchr_atr_size_y[num]/2)/60;
		c = map_hit_get(app, num,idx_x,idx_y,0);
		if(c >= app.atrWlk[KEY_DIR_7] && c <= app.atrWlk[3]){
			idx_y2 = (app.gchr_y[num] + app.gchr_atr_size_y[num]*3/4)/60;
			c = map_hit_get(app, num,idx_x,idx_y2,0);
			if(c < app.atrWlk[KEY_DIR_7] || c > app.atrWlk[3]){
				return(0);
			}
			return(1);
		}
		return(0);
	}
	/// <summary>
	/// mod 0 probes the centre one step along the move direction and returns spd on tiles in
	/// (atrWlk[3], atrWlk[5]], or spd/2 elsewhere.
	/// </summary>
	private int mov_srp_chk(GameLib app, int num,int spd,int mod)
	{
		int		a;
		int		idx_x,idx_y;
		int		muki;
		muki = mod!=0?app.gchr_muki[num]:app.gchr_move_muki[num];
		// 指定方向分の計算
		idx_x = muki_pos_get2(app, 0, app.gchr_x[num],(sbyte)muki,spd);
		idx_y = muki_pos_get2(app, 1, app.gchr_y[num],(sbyte)muki,spd);
		if(mod == 0){
			switch(muki){
				case 1:
				case 5:
				case 4:
					idx_y--;
					break;
			}
			switch(muki){
				case 2:
				case 5:
				case 6:
					idx_x--;
					break;
			}
			if(muki == 4){
				idx_x++;
			}
			idx_x+=app.gchr_atr_size_x[num]/2;
			idx_y+=app.gchr_atr_size_y[num]/2;
		}else{
			if((muki&1) == 0){
				idx_y+=app.gchr_atr_size_y[num]/2;
			}else{
				idx_x+=app.gchr_atr_size_x[num]/2;
			}
			if(muki == 0){
				idx_x+=app.gchr_atr_size_x[num] - 1;
			}
			if(muki == 3){
				idx_y+=app.gchr_atr_size_y[num] - 1;
			}
		}
		idx_x/=60;
		idx_y/=60;
		a = app.map_data[idx_x][idx_y]&0x20FF;
		if(mod == 0){
			if(a > app.atrWlk[3] && a <= app.atrWlk[5]){
				return(spd);
			}
		}else{
			// Above atrWlk[3], spd becomes the offset to the cell edge. For example, x = 130 with
			// an even facing gives 10, and facing 0 turns that into 60 - 10 = 50.
			if(a > app.atrWlk[3]){
				if((muki&1) == 0){
					spd = app.gchr_x[num]/60*60-app.gchr_x[num];
				}else{
					spd = app.gchr_y[num]/60*60-app.gchr_y[num];
				}
				if(spd < 0){
					spd*=-1;
				}
				if(muki == 0 || muki == 3){
					if(spd > 0){
						spd = 60 - spd;
					}
				}
			}
			return(spd);
		}
		return(spd/2);
	}
	/// <summary>
	/// Returns pos-60 when pos lies past the character on the axis matching its move-direction
	/// parity, else 0. chr_hit_chk_sub reads 0 as no correction.
	/// </summary>
	private int bos_correc_pos(GameLib app, int num,int cod,int pos)
	{
		int		a=0;
		if(cod == 0 && (app.gchr_move_muki[num]&1) == 1){
			if(pos-app.gchr_x[num] > 0){
				a=pos-60;
			}
		}else if(cod == 1 && (app.gchr_move_muki[num]&1) == 0){
			if(pos-app.gchr_y[num] > 0){
				a=pos-60;
			}
		}
		return(a);
	}
	private void chr_height_set(GameLib app, int num)
	{
		if((app.gchr_flg2[num]&SYS_KEY_BUTTON_MOVE_END) != 0){
			return;
		}
		int		a,b,c;
		int		x,y;
		x = app.gchr_atr_size_x[num] - 1;
		y = app.gchr_atr_size_y[num] - 1;
		// Corner order is 0 top-left, 1 top-right, 2 bottom-left, 3 bottom-right. A corner off the
		// map keeps its previous height.
		for(a=0;a<4;a++){
			b = app.gchr_object_x[num];
			c = app.gchr_object_y[num];
			switch(a){
				case 1:
					b += x;
					break;
				case 2:
					c += y;
					break;
				case 3:
					b += x;
					c += y;
					break;
			}
			int		fx = (b/60);
			int		fy = (c/60);
			if(fx >= 0 && fx < app.map_size_x && fy >= 0 && fy < app.map_size_y){
				app.gchr_height[num][a] = (sbyte)((app.map_dat_height[fx][fy]&KEY_DIR_1));
			}
		}
	}
	/// <summary>
	/// Sums the first pla entries of row map; any mod other than 0 gives 0.
	/// </summary>
	private int get_map_item_num2(GameLib app, int map,int pla,int mod)
	{
		int		i,hit;

		hit = 0;
		for(i=0;i<pla;i++){
			if(mod == 0){
				hit += map_flo_max_tbl[map][i];
			}
		}
		return(hit);
	}
	private void sp_chr_init(GameLib app)
	{
		int		a;
		for(a=0;a<KEY_DIR_6;a++){
			app.scr_hensu[3940+a] = 0;
		}
		app.scr_hensu[3896] = 0;
	}
	/// <summary>
	/// The table keeps its count in slot 3896. For entry i it stores the id at 3940+i, x at 3900+i,
	/// y at 3920+i, image at 3960+i and facing at 3980+i. A recorded id restores its saved values;
	/// an unseen id is appended while fewer than KEY_DIR_6 entries exist.
	/// </summary>
	private void sp_chr_req(GameLib app, int num)
	{
		int		hit;
		int		max = app.scr_hensu[3896];
		int		i;
		for(i=0;i<max;i++){
			hit = i;
			if(app.scr_hensu[3940+hit] == num){
				app.gchr_x[num] = app.gchr_object_x[num] = app.scr_hensu[3900+hit];
				app.gchr_y[num] = app.gchr_object_y[num] = app.scr_hensu[3920+hit];
				app.gchr_image_num[num] = (short)(app.scr_hensu[3960+hit]&0xFF);
				// The facing was stored masked to a byte, so -1 is saved as 255 and cast back to
				// -1 here.
				app.gchr_move_muki[num] = app.gchr_muki[num] = (sbyte)((app.scr_hensu[3980+hit]&0xFF));
				break;
			}
		}
		if(i == max && i <KEY_DIR_6){
			hit = i;
			app.scr_hensu[3940+hit] = (short)num;
			app.scr_hensu[3900+hit] = app.gchr_object_x[num];
			app.scr_hensu[3920+hit] = app.gchr_object_y[num];
			app.scr_hensu[3960+hit] =(short)(app.gchr_image_num[num]&0xFF);
			app.scr_hensu[3980+hit] =(short)( (app.gchr_muki[num]&0xFF));
			app.scr_hensu[3896]++;
		}
	}
	private int sp_chr_idx_get(GameLib app, int num)
	{
		int		i,hit;
		hit = -1;
		{
			int		max;
			max =app.scr_hensu[3896];
			for(i=0;i<max;i++){
				int		idx;
				idx = app.scr_hensu[3940+i];
				// Unlike sp_chr_req, this ignores id 0, so character 0 is never found.
				if(idx != 0 && idx == num){
					hit = i;
					break;
				}
			}
		}
		return(hit);
	}
	private void sp_chr_hensu_set(GameLib app, int num)
	{
		// Refreshes a recorded entry from the live gchr position; no new entry is added.
		int hit = sp_chr_idx_get(app, num);
		if(hit >= 0){
			app.scr_hensu[3900+hit] = app.gchr_x[num];
			app.scr_hensu[3920+hit] = app.gchr_y[num];
			app.scr_hensu[3960+hit] = (short)(app.gchr_image_num[num]&0xFF);
			app.scr_hensu[3980+hit] = (short)((app.gchr_muki[num]&0xFF));
		}
	}
// 変数チェック サブ
	private int sp_chr_save_chk(GameLib app)
	{
		// Returns 1 as soon as any recorded value differs from live state, else 0. Moving floors,
		// from index 2 on, are compared as three slots per floor: x, y and spd<<8 | move_muki.
		// Only the first flo_idx_max of them are checked.
		int i;
		int ret = 0;
		int mapIdx;
		int		a;
		int		num;
		mapIdx = app.scr_hensu[460];
		int		b;
		b = app.scr_hensu[461];
		int c = map_flo_max_tbl[mapIdx][b];
		if(c > 0){
			a=2;
			for(;a<app.eveChrCnt;a++){
				if(app.gchr_move_type[a] != 5){
					continue;
				}
				if(gchr_chk_life(app, a) == false){
					continue;
				}
				if(ret == app.flo_idx_max){
					continue;
				}
				int		idx;
				idx = app.flo_start_idx + flo_thk_tbl[(int)app.gchr_think_val[a]][1];
				if(app.scr_hensu[3897 + idx] != app.gchr_x[a]
				 || app.scr_hensu[3898 + idx] != app.gchr_y[a]
				 || app.scr_hensu[3899 + idx] != (short)(app.gchr_spd[a]<<8 | app.gchr_move_muki[a])){
					return(1);
				}
				ret++;
			}
		}
		int		max;
		max = app.scr_hensu[3896];	// SP_CHR_HENSU_TOTAL
		for( i = 0;i < max;++i){
			int		hit;
			hit = i;
			num = app.scr_hensu[3940+hit];
			if(num <= 0){
				continue;
			}
			if(app.scr_hensu[3900+hit] != app.gchr_x[num] || app.scr_hensu[3920+hit] !=app.gchr_y[num]
			|| app.scr_hensu[3960+hit] != (short)(app.gchr_image_num[num]&0xFF) || app.scr_hensu[3980+hit] != (short)((app.gchr_muki[num]&0xFF) )){
				return(1);
			}
		}
		return(0);
	}
}

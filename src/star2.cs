/*
 * Controls one delayed, scaled particle effect and drives camera flash and shake through shared
 * Glb.Wk.game_system state. Awake copies the requested size, index and delay; Start scales every
 * particle system in the hierarchy, finds the shake child and up to three flush children, and
 * pauses everything if delayed. Each LateUpdate reports flashes and shakes that have started, then
 * either waits out the delay or destroys the object once the main system dies or stalls.
 */
using UnityEngine;
public class star2 : MonoBehaviour {
	ParticleSystem ps;
	ParticleSystem ps2;
	/// <summary>
	/// Index read at Awake; it marks which effect owns the camera shake.
	/// </summary>
	int pr_id;
	float e_delay;
	float now_time;
	float d_time;
	float e_size;
	bool  shake_dat_set_flg;
	/// <summary>
	/// Counts consecutive frames in which the main system's time did not change.
	/// </summary>
	byte non_mov_time_cnt;
	bool  t_render_flg;
	ParticleSystem[] psf = new ParticleSystem[3];
	bool [] flush_dat_set_flg = new bool[3];
	//=========================================
	void Awake( ) {
		e_size  = Glb.Wk.game_system.req_efe_size;
		pr_id   = Glb.Wk.game_system.req_efe_idx;
		e_delay = Glb.Wk.game_system.req_efe_delay;
	}
	void Start() {
		ps          = (ParticleSystem)GetComponent("ParticleSystem");
		shake_dat_set_flg = false;
		flush_dat_set_flg[0] = false;
		flush_dat_set_flg[1] = false;
		flush_dat_set_flg[2] = false;
		Transform[] childs = gameObject.GetComponentsInChildren<Transform>();

		// GetComponentsInChildren includes this object's own transform.
		foreach( Transform child in childs ) {
			if( string.Compare(child.gameObject.name,"shake") == 0 ) {
				ps2          = (ParticleSystem)child.gameObject.GetComponent("ParticleSystem");
				shake_dat_set_flg = true;
			} else if( string.Compare(child.gameObject.name,"flush") == 0 ) {
				// A flush child fills the first free slot; flush children beyond three are
				// ignored.
				for( int i = 0 ; i < 3 ; i++  ) {
					if( flush_dat_set_flg[i] == false ) {
						psf[i] = (ParticleSystem)child.gameObject.GetComponent("ParticleSystem");
						flush_dat_set_flg[i] = true;
						break;
					}
				}
			}
			ParticleSystem chi_ps = (ParticleSystem)child.gameObject.GetComponent("ParticleSystem");
			if( chi_ps != null ) {
				chi_ps.playbackSpeed *= Glb.Wk.game_system.ply_speed;
				chi_ps.startSize *= e_size;
				if( e_delay != 0f ) {
					chi_ps.Pause();		//starttime は無視されるのでPauseしておく
				}
			}
		}
		now_time  = d_time = 0f;
		non_mov_time_cnt = 0;
		t_render_flg = false;
		if( e_delay != 0f ) {
			ps.Pause();
		}
	}
	//======================================================
	void flash_chk( ) {
		for( int i = 0 ; i < 3 ; i++ ) {
			if( flush_dat_set_flg[i] == true && 0 != psf[i].time ) {	//particleが生成される時間が０以外
				Glb.Wk.game_system.cam_flush_col[i] = psf[i].startColor;
				// startSize is truncated to a byte count and raised to at least 1, e.g. 2.7
				// becomes 2 and 0.5 becomes 1.
				Glb.Wk.game_system.cam_flush_num[i] = (byte)psf[i].startSize;
				if( Glb.Wk.game_system.cam_flush_num[i] <= 0 )	Glb.Wk.game_system.cam_flush_num[i] = 1;
				Glb.Wk.game_system.cam_flush_tim[i] = 0;
				Glb.Wk.game_system.cam_flush_flg[i] = true;
				// Cleared so each flush is reported only once.
				flush_dat_set_flg[i] = false;
			}
		}
	}
	//======================================================
	void shake_chk( ) {
		if( shake_dat_set_flg == true && 0 != ps2.time ) {	//particleが生成される時間が０以外
			Glb.Wk.game_system.cam_shake_set_id = pr_id;
			Glb.Wk.game_system.cam_shake_flg    = true;		//カメラシェイクのセット
			Glb.Wk.game_system.cam_shake_time   = 0;		//カメラシェイクのセット
			shake_dat_set_flg = false;
		}
		//自動キャンセルモード
		if( ps2 != null && ps2.IsAlive() == false && Glb.Wk.game_system.cam_shake_set_id == pr_id ) {	//生存していない
			Glb.Wk.game_system.cam_shake_set_id = -1;
			Glb.Wk.game_system.cam_shake_flg    = false;
			Glb.Wk.game_system.cam_shake_time   = 0;
		}
	}
	//=========================================
	void LateUpdate() {
		flash_chk( );
		shake_chk( );

		// Once d_time reaches the delay, every child system plays, trails are enabled and e_delay
		// is zeroed, so later frames take the lifetime branch.
		if( e_delay != 0f ) {
			if( d_time >= e_delay ) {
				ParticleSystem p;			//パーティクルシステム
				TrailRenderer t_render;		//トレイルレンダラー
				Transform[] childs = gameObject.GetComponentsInChildren<Transform>();
				foreach( Transform child in childs ) {
					p = (ParticleSystem)child.gameObject.GetComponent("ParticleSystem");
					if( p != null ) {
						p.Play();
					}
					if( t_render_flg == false ) {
						t_render = (TrailRenderer)child.gameObject.GetComponent("TrailRenderer");
						if( t_render != null ) {
							t_render.enabled = true;
						}
					}
				}
				t_render_flg = true;
				e_delay = d_time = 0f;
				ps.Play();
			}
			d_time += Time.deltaTime;
		} else {
			if( now_time != ps.time ) {
				now_time = ps.time;
				non_mov_time_cnt = 0;
			} else {
				non_mov_time_cnt++;
			}
			if( ps != null ) {
				if( ps.IsAlive() == false || 75 <= non_mov_time_cnt ) {				//生存していないか 75frame(1.25秒)経過
					if( Glb.Wk.game_system.cam_shake_set_id == pr_id ) {	//生存していない
						Glb.Wk.game_system.cam_shake_set_id = -1;
						Glb.Wk.game_system.cam_shake_flg    = false;	//カメラシェイク解除
						Glb.Wk.game_system.cam_shake_time   = 0;		//カメラシェイク解除
					}
					// Decrements the shared req_efe_idx that Awake read into pr_id, then destroys
					// the object.
					Glb.Wk.game_system.req_efe_idx--;
					Destroy( gameObject );
					GSYS.res_unload_req_flg = 1;			//リソースのアンロード指示
				}
			}
		}
	}

}

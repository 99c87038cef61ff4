/*
 * Moves the target object stored in game_system.now_tag_obj through the steps in mv_dat. Each step
 * starts once act_time, which advances by deltaTime scaled by ply_speed, reaches its wait, then
 * lerps from the position captured at that moment to (x, y, z) over time. Steps run independently,
 * so where several are active the highest index writes last.
 */
using UnityEngine;
using System;

[Serializable]
public class TMoveData {
	public int mode;
	public float x,y,z;
	public float wait;
	public float time;
}

[Serializable]
public class tag_mov : MonoBehaviour {
	public TMoveData[] mv_dat;

	GameObject kp_act_obj;				//座標を取得した時のtarget
	Vector3 kp_pos;
	Vector3 now_pos;
	float act_time = 0f;				//フェードの基準時間
	int tbl_len = 0;
	bool [] fset_flg;
	bool [] end_flg;
	//=============================================
	void Awake( ) {
		kp_act_obj = Glb.Wk.game_system.now_tag_obj;
		kp_pos     = Glb.Wk.game_system.now_tag_pos;
		tbl_len    = mv_dat.Length;
		for( int i = 0 ; i < tbl_len ; i++ ) {
			// The effect delay is added to every wait here, so only with zero delay does a wait of
			// 0 use the position saved at entry.
			mv_dat[i].wait += Glb.Wk.game_system.req_efe_delay;
		}
	}

	void Start( ) {
		act_time  = 0f;
		fset_flg  = new bool[tbl_len];
		end_flg   = new bool[tbl_len];
	}

	void Update( ) {
		int i;
		float fnow;
		float fval = 1f;
		for( i = 0 ; i < tbl_len ; i++ ) {
			if( mv_dat[i].wait <= act_time ) {			//移動の開始
				if( fset_flg[i] == false ) {
					if( mv_dat[i].wait == 0f ) {		//wait==0時は、エントリ時の座標を使う
						now_pos = kp_pos;
					} else {
						now_pos = kp_act_obj.transform.position;
					}
					fset_flg[i] = true;
				}
				fnow = act_time - mv_dat[i].wait;
				if( end_flg[i] == false ) {
					if( mv_dat[i].time != 0f ) {
						fval = ((act_time - mv_dat[i].wait) / mv_dat[i].time);	//変化比率
					}
					if( 1f <= fval || mv_dat[i].time == 0f ) {
						fval = 1f;									//これを超えたら丸めること
						end_flg[i] = true;
					}
					kp_act_obj.transform.position = Vector3.Lerp( now_pos , new Vector3(mv_dat[i].x,mv_dat[i].y,mv_dat[i].z) , fval );
				}
			}
		}
		act_time += Time.deltaTime * Glb.Wk.game_system.ply_speed;
	}
}

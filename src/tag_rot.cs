/*
 * Rotates the target object stored in game_system.now_tag_obj through the steps in r_dat, each
 * starting once act_time (deltaTime scaled by ply_speed) reaches its wait, which Awake offsets by
 * the effect delay. A zero-axis step eases the rotation back to kp_qua. A step with an axis turns
 * by angle, in place when the axis is y alone, otherwise around a child matched by name against
 * body. Positive time spreads the angle over that many seconds; otherwise the full angle is
 * applied each frame for -time frames, one when time is 0.
 */
using UnityEngine;
using System.Text;
using System;

[Serializable]
public class TRotData {
	public float x,y,z;
	public float angle;
	public float time;
	public float wait;
}

[Serializable]
public class tag_rot : MonoBehaviour {
	public TRotData[] r_dat;

	GameObject kp_act_obj;				//座標を取得した時のtarget
	Quaternion kp_qua;
	Quaternion now_qua;
	Vector3 kp_pos;
	Vector3 now_pos;
	Vector3 body_pos;
	float act_time = 0f;				//フェードの基準時間
	int tbl_len = 0;
	bool [] fset_flg;
	bool [] end_flg;
	/// <summary>
	/// Frames applied so far for steps whose time is zero or negative.
	/// </summary>
	byte [] plus_cnt;
	bool body_pos_get_flg;
	Transform[] trans;
	StringBuilder sb = new StringBuilder();
	//=============================================
	void Awake( ) {
		kp_act_obj = Glb.Wk.game_system.now_tag_obj;
		tbl_len    = r_dat.Length;
		for( int i = 0 ; i < tbl_len ; i++ ) {
			r_dat[i].wait += Glb.Wk.game_system.req_efe_delay;
		}
		sb.Length = 0;
		sb.Append("body");
	}

	void Start( ) {
		act_time  = 0f;
		body_pos_get_flg = false;
		kp_qua   = kp_act_obj.transform.rotation;
		trans    = kp_act_obj.GetComponentsInChildren<Transform>();
		fset_flg = new bool[tbl_len];
		end_flg  = new bool[tbl_len];
		plus_cnt = new byte[tbl_len];
	}

	void Update( ) {
		float angle_val;
		for( int i = 0 ; i < tbl_len ; i++ ) {
			if( r_dat[i].wait <= act_time ) {			//回転の開始
				if( end_flg[i] == false ) {
					int j,len;
					float rot_ratio;
					if( r_dat[i].x == 0f && r_dat[i].y == 0f && r_dat[i].z == 0f ) {
						if( fset_flg[i] == false ) {
							if( r_dat[i].wait == 0f ) {	//wait==0時は、エントリ時の角度を使う
								now_qua = kp_qua;
							} else {
								now_qua = kp_act_obj.transform.rotation;
							}
							fset_flg[i] = true;
						}
						// E.g. wait 0, time 0.5 and act_time 0.25 give 0.5, halfway from the
						// captured rotation to kp_qua.
						rot_ratio = ( r_dat[i].time != 0f ) ? (( act_time - r_dat[i].wait ) / r_dat[i].time ) : 1f;			//0.0～1.0に余計な部分をカットして渡す
						if( 1f <= rot_ratio ) {
							rot_ratio = 1f;										//これを超えたら丸めること
							kp_act_obj.transform.rotation = kp_qua;
							end_flg[i] = true;
						} else {
							kp_act_obj.transform.rotation = Quaternion.Lerp( now_qua , kp_qua , rot_ratio );
						}
					} else {
						// Children are re-read every frame and each name is compared with sb
						// through StringBuilder.Equals; without a match, body_pos keeps its
						// previous value, zero at first.
						trans = kp_act_obj.GetComponentsInChildren<Transform>();
						for( len = trans.Length,j = 0 ; j < len ; j++ ) {
							StringBuilder sb_ = new StringBuilder();
							sb_.Append(trans[j].gameObject.name);
							if (sb.Equals(sb_)) {
								body_pos = trans[j].position;
								break;
							}
						}
						if( body_pos_get_flg == false ) {
							body_pos_get_flg = true;
							// The base rotation and position are taken once, on the first axis step,
							// and each later frame rotates from them.
							kp_qua = kp_act_obj.transform.rotation;
							kp_pos = kp_act_obj.transform.position;
						}
						angle_val = r_dat[i].angle;
						if( r_dat[i].time > 0f ) {
							// Each frame resets to the base rotation before applying angle times
							// ratio, so the turn is not cumulative: wait 0, time 2, angle 90 and
							// act_time 1 give 45 degrees.
							rot_ratio = ((act_time - r_dat[i].wait) / r_dat[i].time);	//変化比率
							if( 1f <= rot_ratio ) {
								rot_ratio = 1f;											//これを超えたら丸めること
								kp_act_obj.transform.rotation = kp_qua;
								end_flg[i] = true;
							} else {
								angle_val = r_dat[i].angle * rot_ratio;
							}
							// A pure y-axis turn leaves the position alone; other axes restore it
							// before RotateAround.
							if( !(r_dat[i].x == 0f && r_dat[i].y != 0f && r_dat[i].z == 0f) ) {
								kp_act_obj.transform.position = kp_pos;
							}
							kp_act_obj.transform.rotation = kp_qua;
						}
						if( r_dat[i].x == 0f && r_dat[i].y != 0f && r_dat[i].z == 0f ) {
							kp_act_obj.transform.Rotate( new Vector3(r_dat[i].x,r_dat[i].y,r_dat[i].z) , angle_val );
						} else {
							kp_act_obj.transform.RotateAround( body_pos , new Vector3(r_dat[i].x,r_dat[i].y,r_dat[i].z) , angle_val );	//一定の速度でキャラクタを中心に回転する
						}
						if( r_dat[i].time > 0f ) {
							if( (r_dat[i].wait+r_dat[i].time) < act_time ) {		//時間が過ぎたら終了
								end_flg[i] = true;
							}
						} else {
							// Without the reset above, each frame adds the full angle to the
							// current orientation.
							plus_cnt[i]++;
							if( (r_dat[i].time*-1f) <= plus_cnt[i] ) {				//回数が来たら終了
								end_flg[i] = true;
							}
						}
					}
				}
			}
		}
		act_time += Time.deltaTime * Glb.Wk.game_system.ply_speed;
	}

}

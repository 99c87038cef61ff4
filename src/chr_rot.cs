/*
 * Turns the acting object through a table of timed rotation entries, on a clock scaled by
 * ply_speed. An entry with a nonzero axis turns the object by angle about that axis, around the
 * world position of its child named "body", or in place for a pure Y axis. The first such entry
 * keeps the object's pose as the base that later entries work from. An entry with an all-zero axis
 * eases the rotation back to that base.
 */
using UnityEngine;

[System.Serializable]
public class RotData
{
	public float x;
	public float y;
	public float z;
	public float angle;
	public float time;
	public float wait;
}
[System.Serializable]
public class chr_rot : MonoBehaviour {
	public RotData[]			r_dat;

	private GameObject			kp_act_obj;				//保持用
	private Quaternion			kp_qua;					//保持用
	private Quaternion			now_qua;				//今の座標

	private Vector3				kp_pos;					//保持用
	private Vector3				now_pos;				//今の座標
	private Vector3				body_pos;				//保持用
	private float				act_time;				//動作時間
	private int					tbl_len;				//動作テーブル数

	private bool[]				fset_flg;				//初期値設定フラグ
	private bool[]				end_flg;				//動作フラグ
	private byte[]				plus_cnt;				//プラス減算テーブル

	private bool				body_pos_get_flg;		//最初に一回だけ取得する用

	private Transform[]			trans;

	void Awake ()
	{
		kp_act_obj = Glb.Wk.game_system.now_act_ply_obj;

		tbl_len = r_dat.Length;

		for (int i = 0; i < tbl_len; i++) { r_dat[i].wait += Glb.Wk.game_system.req_efe_delay; }
	}

	void Start () {

		act_time = 0;
		body_pos_get_flg = false;
		
		trans = kp_act_obj.GetComponentsInChildren<Transform>();

		fset_flg = new bool[tbl_len];
		end_flg = new bool[tbl_len];
		plus_cnt = new byte[tbl_len];
	}

	void Update () {

		int			i, j;
		
		for (i = 0; i < tbl_len; ++i) {
			if (r_dat[i].wait <= act_time) {

				if (end_flg[i] == false) {
					float minus_rate = 1.0f;

					if (r_dat[i].x == 0 && r_dat[i].y == 0 && r_dat[i].z == 0) {
					
						if (fset_flg[i] == false) { 	//初期値設定

							if (r_dat[i].wait == 0) {	//最初の処理
								now_qua = kp_qua;
							
							} else { 					//2回目以降
								now_qua = kp_act_obj.transform.rotation;
							
							}

							fset_flg[i] = true;
						}

						minus_rate = ((act_time - r_dat[i].wait) / r_dat[i].time);
						if (r_dat[i].time <= 0 || minus_rate >= 1.0f) {	//すでに最終位置に到達した場合
							minus_rate = 1.0f;
							kp_act_obj.transform.rotation = kp_qua;
							end_flg[i] = true;
						} else { 					//最終位置に達してい無い場合
							kp_act_obj.transform.rotation = Quaternion.Lerp(now_qua, kp_qua, minus_rate);
						}
					} else {
					
						//役者がスケールを掛けていた時に、本体の位置がロードされない様に
						trans = kp_act_obj.GetComponentsInChildren<Transform>();
						// Searches the whole hierarchy, including the object itself, every frame;
						// if no "body" is found, body_pos keeps its last value.
						for (j = 0; j < trans.Length; j++) {
							if (string.Compare(trans[j].gameObject.name, "body") == 0) {
								
								body_pos = trans[j].position;
								
								break;
							}
						}

						if(body_pos_get_flg == false){
							body_pos_get_flg = true;

							kp_qua = kp_act_obj.transform.rotation;
							kp_pos = kp_act_obj.transform.position;
						}

						float	r_angle = r_dat[i].angle;
						if (r_dat[i].time > 0) {
							minus_rate = ((act_time - r_dat[i].wait) / r_dat[i].time);

							if (minus_rate >= 1.0f) {	//すでに最終位置に到達した場合
								minus_rate = 1.0f;
								kp_act_obj.transform.rotation = kp_qua;
								end_flg[i] = true;
							} else { 					//最終位置に達してい無い場合
								// The angle grows with progress: angle 90, time 2 and 1 second
								// elapsed give 45 degrees.
								r_angle = r_dat[i].angle * minus_rate;
							}
							// Resetting to the kept pose each frame makes the turn absolute rather
							// than cumulative; a pure Y turn keeps its position because it rotates
							// in place.
							if (!(r_dat[i].x == 0 && r_dat[i].y != 0 && r_dat[i].z == 0)) { kp_act_obj.transform.position = kp_pos; }

							kp_act_obj.transform.rotation = kp_qua;
							
						}

						if (r_dat[i].x == 0 && r_dat[i].y != 0 && r_dat[i].z == 0) {	//Y軸に回す場合
							// Transform.Rotate uses the object's local axes here.
							kp_act_obj.transform.Rotate(new Vector3(r_dat[i].x, r_dat[i].y, r_dat[i].z), r_angle);
							
						} else {
							kp_act_obj.transform.RotateAround(body_pos, new Vector3(r_dat[i].x, r_dat[i].y, r_dat[i].z), r_angle);
						}
						
						if (r_dat[i].time > 0) {
							if (r_dat[i].wait + r_dat[i].time < act_time) { end_flg[i] = true; }
						} else {
							// With time 0 or below, the pose reset is skipped, so the full angle
							// is added every frame for -time frames: time -3 with angle 10 turns
							// 30 degrees, and time 0 turns once. The count is a byte, so only
							// counts up to 255 can end the entry.
							plus_cnt[i]++;
							if (r_dat[i].time * -1 <= plus_cnt[i]) { end_flg[i] = true; }
						}
					}
				}
			}
		}
		
		act_time += (Time.deltaTime * Glb.Wk.game_system.ply_speed);
	}
}

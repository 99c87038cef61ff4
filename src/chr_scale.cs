/*
 * Scales the acting object through a table of timed targets, interpolating localScale linearly
 * from the kept or current scale. Targets are multiplied by the kept scale in Awake, so they are
 * relative to it, and act_time is scaled by ply_speed.
 */
using UnityEngine;

[System.Serializable]
public class ScaleData
{
	public float x = 0;
	public float y = 0;
	public float z = 0;
	public float wait = 0;
	public float time = 0;
}

[System.Serializable]
public class chr_scale : MonoBehaviour {
	public ScaleData[]			sc_dat;

	private GameObject			kp_act_obj;				//保持用
	private Vector3				kp_scale;				//保持用
	private Vector3				now_scale;				//今の座標

	private float				act_time;				//動作時間
	private int					tbl_len;				//動作テーブル数
	private bool[]				fset_flg;				//初期値設定フラグ
	private bool[]				end_flg;				//動作フラグ


	void Awake ()
	{
		kp_act_obj = Glb.Wk.game_system.now_act_ply_obj;
		kp_scale = Glb.Wk.game_system.now_act_ply_scale;

		tbl_len = sc_dat.Length;

		for (int i = 0; i < tbl_len; i++) {
			sc_dat[i].wait += Glb.Wk.game_system.req_efe_delay;  
			// For example x 2 with a kept x scale of 0.5 gives an absolute target of 1.
			sc_dat[i].x *= kp_scale.x;
			sc_dat[i].y *= kp_scale.y;
			sc_dat[i].z *= kp_scale.z;
		}
	}

	void Start () {

		act_time = 0;
		
		fset_flg = new bool[tbl_len];
		end_flg = new bool[tbl_len];
	}

	void Update () {

		int			i;

		float		rate = 1.0f;

		for (i = 0; i < tbl_len; ++i) {
			if (sc_dat[i].wait <= act_time) {
				
				if (fset_flg[i] == false) { 	//初期値設定
					// Only an entry whose delay-shifted wait is zero starts from the kept scale;
					// later ones start from the object's current localScale.
					if (sc_dat[i].wait == 0) {	//最初の処理
						now_scale = kp_scale;
					} else { 					//2回目以降
						if (kp_act_obj != null) { now_scale = kp_act_obj.transform.localScale; }
					}

					fset_flg[i] = true;

				}

				if (end_flg[i] == false) {
					if (sc_dat[i].time != 0) {
						rate = ((act_time - sc_dat[i].wait) / sc_dat[i].time);
					}

					if (rate >= 1.0f || sc_dat[i].time == 0) {
						rate = 1.0f;
						end_flg[i] = true;
					}

					if (kp_act_obj != null) { kp_act_obj.transform.localScale = Vector3.Lerp(now_scale, new Vector3(sc_dat[i].x, sc_dat[i].y, sc_dat[i].z), rate); }
				}
			}
		}

		act_time += (Time.deltaTime * Glb.Wk.game_system.ply_speed);
	}
}

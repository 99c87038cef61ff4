/*
 * Moves the current acting object, taken from game_system in Awake, through a table of timed
 * position targets. Each due entry starts from the kept position or the object's current one and
 * interpolates linearly to its x, y, z. act_time is scaled by ply_speed, so timing follows play
 * speed.
 */
using UnityEngine;

[System.Serializable] 
public class MoveData
{
	public int mode = 0;
	public float x;
	public float y;
	public float z;
	public float wait;
	public float time;
}
[System.Serializable] 
public class chr_mov : MonoBehaviour {
	public MoveData[]			mv_dat;

	private GameObject			kp_act_obj;				//保持用
	private Vector3				kp_pos;					//保持用
	private Vector3				now_pos;				//今の座標
	private float				act_time;				//動作時間
	private int					tbl_len;				//動作テーブル数
	private bool[]				fset_flg;				//初期値設定フラグ
	private bool[]				end_flg;				//動作フラグ

	void Awake ()
	{
		kp_act_obj = Glb.Wk.game_system.now_act_ply_obj;
		kp_pos = Glb.Wk.game_system.now_act_ply_pos;

		tbl_len = mv_dat.Length;

		for (int i = 0; i < tbl_len; i++) { mv_dat[i].wait += Glb.Wk.game_system.req_efe_delay; }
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
			if (mv_dat[i].wait <= act_time) {
				if (fset_flg[i] == false) { 	//初期値設定
					if (mv_dat[i].wait == 0) {	//最初の処理
						now_pos = kp_pos;
					} else { 					//2回目以降
						if (kp_act_obj != null) { now_pos = kp_act_obj.transform.position; }
					}

					fset_flg[i] = true;

				}

				if (end_flg[i] == false) {
					// A time of 0 leaves rate as it is, but the next test forces it to 1, so the
					// entry snaps to its target in one frame.
					if (mv_dat[i].time != 0) { rate = ((act_time - mv_dat[i].wait) / mv_dat[i].time); }

					if (rate >= 1.0f || mv_dat[i].time == 0) {	//すでに最終位置に到達した場合
						rate = 1.0f;
						end_flg[i] = true;
					}

					// With no acting object the entry still advances and ends, but nothing moves.
					if (kp_act_obj != null) { kp_act_obj.transform.position = Vector3.Lerp(now_pos, new Vector3(mv_dat[i].x, mv_dat[i].y, mv_dat[i].z), rate); }

				}
			}
		}
		
		act_time += (Time.deltaTime * Glb.Wk.game_system.ply_speed);
	}
}

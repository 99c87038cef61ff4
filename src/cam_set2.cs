/*
 * Plays a timed table of CamData2 entries on the camera, where each look target is a set of Euler
 * angles, so rotation is blended as a quaternion rather than re-aimed at a point. Awake keeps the
 * default pose and field of view and delays every entry. Start adds act_ver or tag_ver to
 * positions only. Update runs due entries in array order, writing Glb.Wk.game_system's camera
 * state and, outside "end" mode, the camera object as well.
 */
using UnityEngine;

[System.Serializable]
public class CamData2
{
	public float camPosX = 0;
	public float camPosY = 0;
	public float camPosZ = 0;
	/// <summary>
	/// The "end" branch ignores this value and always returns toward the kept field of view.
	/// </summary>
	public float camFov = 20;
	public string PosMode;
	/// <summary>
	/// Euler angles in degrees, passed to Quaternion.Euler, not a point to look at.
	/// </summary>
	public float LookAngX = 0;
	public float LookAngY = 0;
	public float LookAngZ = 0;
	public string LookMode;
	public float wait = 0;
	public float moveTime = 1.0f;
}
[System.Serializable]
public class cam_set2 : MonoBehaviour {
	public CamData2[]			c_dat;

	public GameObject			now_cam_obj;		//カメラオブジェクト

	public Vector3				act_ver;		//動作時の座標へ変換
	public Vector3				tag_ver;		//設定時の座標へ変換

	private Vector3				kp_pos;			//保持用
	private Vector3				now_pos;
	
	private Quaternion			kp_rot;			//保持用
	private Quaternion			now_rot;

	private float				kp_fov;			//保持用
	private float				now_fov;

	private float				act_time;		//動作時間

	private int					tbl_len;		//動作テーブル数
	private bool[]				end_flg;		//動作フラグ
	private bool[]				fset_flg;		//初期値設定フラグ

	void Awake ()
	{
		kp_pos = Glb.Wk.game_system.def_cam_pos;
		kp_rot = Glb.Wk.game_system.def_cam_rot;
		kp_fov = Glb.Wk.game_system.field_of_view;
		
		tbl_len = c_dat.Length;
		// The delay is added to wait itself, so Update's wait == 0 test sees the shifted value.
		for (int i = 0; i < tbl_len; i++) { c_dat[i].wait += Glb.Wk.game_system.req_efe_delay; }
	}

	void Start () {
		for (int i = 0; i < tbl_len; i++) {
			if (c_dat[i].PosMode == "act") {
			
				c_dat[i].camPosX += act_ver.x;
				c_dat[i].camPosY += act_ver.y;
				c_dat[i].camPosZ += act_ver.z;

			} else if (c_dat[i].PosMode == "tag") {
			
				c_dat[i].camPosX += tag_ver.x;
				c_dat[i].camPosY += tag_ver.y;
				c_dat[i].camPosZ += tag_ver.z;

			}
		}

		act_time = 0;
		end_flg = new bool[tbl_len];
		fset_flg = new bool[tbl_len];
	}

	void Update () {

		int				i;
		float			rate;
		
		Ray				camRay = now_cam_obj.GetComponent<Camera>().ViewportPointToRay(new Vector3(0.5f, 0.5f, 0));
		
		for (i = 0; i < tbl_len; i++) {
			if (c_dat[i].wait <= act_time)
			{
				if (end_flg[i] == false) {

				
					// The start values are shared fields, so a newly started entry replaces those
					// of one still moving.
					if (fset_flg[i] == false) { 	//初期値設定
						if (c_dat[i].wait == 0) {	//最初の処理
							now_pos = kp_pos;
							now_rot = kp_rot;
							now_fov = kp_fov;

						} else {					//2回目以降
							// Later entries start from game_system's current camera, which earlier
							// entries have been writing.
							now_pos = Glb.Wk.game_system._cam;
							now_rot = Glb.Wk.game_system._rot;
							now_fov = Glb.Wk.game_system.field_of_view;

						}

						fset_flg[i] = true;
					}

					if (c_dat[i].PosMode == "end" || c_dat[i].LookMode == "end") { 	//最後に戻る場合

						if (c_dat[i].moveTime != 0) {
							// For example wait 1, moveTime 0.5 and act_time 1.25 give rate 0.5; a
							// moveTime of 0 finishes on the first due frame.
							rate = (act_time - c_dat[i].wait) / c_dat[i].moveTime;
						} else {
							rate = 1.0f;
						}

						if (rate >= 1.0f) { 	//すでに最終位置に到達した場合
							rate = 1.0f;
							if (c_dat[i].LookMode != "off") {
								Glb.Wk.game_system._rot = kp_rot;
							}
							if (c_dat[i].PosMode != "off") {
								Glb.Wk.game_system._cam = kp_pos;
							}
							// Field of view returns to the kept value only if the entry's start
							// value differed from it.
							if (kp_fov != now_fov) {
								Glb.Wk.game_system.field_of_view = kp_fov;
							}

							end_flg[i] = true;

						} else { 				//最終位置に達してない場合
							if (c_dat[i].LookMode != "off") {
								Glb.Wk.game_system._rot = Quaternion.Lerp(now_rot, kp_rot, rate);
							}
							if (c_dat[i].PosMode != "off") {
								Glb.Wk.game_system._cam = Vector3.Lerp(now_pos, kp_pos, rate);
							}
							if (kp_fov != now_fov) {
								Glb.Wk.game_system.field_of_view = Mathf.Lerp(now_fov, kp_fov, rate);
							}
						}
					} else { 										//指定の位置に行く場合

						if (c_dat[i].moveTime != 0) {
							rate = (act_time - c_dat[i].wait) / c_dat[i].moveTime;
						} else {
							rate = 1.0f;
						}
						
						if (rate >= 1.0f) { 	//すでに最終位置に到達した場合
						
							if (c_dat[i].PosMode != "off") {
								Glb.Wk.game_system._cam = new Vector3(c_dat[i].camPosX, c_dat[i].camPosY, c_dat[i].camPosZ);
								// Mathf.Lerp clamps its factor, so with rate at or above 1 this
								// yields exactly camFov.
								Glb.Wk.game_system.field_of_view = Mathf.Lerp(now_fov, c_dat[i].camFov, rate);

								now_cam_obj.transform.position = Glb.Wk.game_system._cam;
								now_cam_obj.GetComponent<Camera>().fieldOfView = Glb.Wk.game_system.field_of_view;

							}
							if (c_dat[i].LookMode != "off") {
								Glb.Wk.game_system._rot = Quaternion.Euler(new Vector3(c_dat[i].LookAngX, c_dat[i].LookAngY, c_dat[i].LookAngZ));
								now_cam_obj.transform.rotation = Glb.Wk.game_system._rot;
							}

							rate = 1.0f;
							end_flg[i] = true;

						} else { 				//最終位置に達してない場合
						
							if (c_dat[i].PosMode != "off") {
								Vector3		n2_pos = new Vector3(c_dat[i].camPosX, c_dat[i].camPosY, c_dat[i].camPosZ);
								Glb.Wk.game_system._cam = Vector3.Lerp(now_pos, n2_pos, rate);
								Glb.Wk.game_system.field_of_view = Mathf.Lerp(now_fov, c_dat[i].camFov, rate);

								now_cam_obj.transform.position = Glb.Wk.game_system._cam;
								now_cam_obj.GetComponent<Camera>().fieldOfView = Glb.Wk.game_system.field_of_view;
							}
							if (c_dat[i].LookMode != "off") {
								// Quaternion.Lerp blends from the entry's start rotation to the
								// target angles; game_system and the transform get the same value.
								Glb.Wk.game_system._rot = Quaternion.Lerp(now_rot, Quaternion.Euler(new Vector3(c_dat[i].LookAngX, c_dat[i].LookAngY, c_dat[i].LookAngZ)), rate);
								now_cam_obj.transform.rotation = Glb.Wk.game_system._rot;
							}
						}
					}
				}
			}
		}
		
		// The clock uses plain Time.deltaTime, so ply_speed does not affect camera timing.
		act_time += Time.deltaTime;
	}
}

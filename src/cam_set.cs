/*
 * Plays a timed table of CamData entries on the camera, writing each frame's result into
 * Glb.Wk.game_system's camera state and, when moving to a target, onto the camera object too.
 * Awake keeps the default pose and field of view and delays every entry by the request delay.
 * Start turns relative targets into absolute ones. Update runs each due entry once per frame on an
 * elapsed clock, either toward the entry's own position and look point or, in "end" mode, back to
 * the kept pose. Entries run in array order, so when two are active in one frame the later one's
 * writes win.
 */
using UnityEngine;

[System.Serializable]
public class CamData
{
	public float camPosX = 0;
	public float camPosY = 0;
	public float camPosZ = 0;
	/// <summary>
	/// The "end" branch treats 0 or 20 as no request and then returns toward the kept field of view
	/// instead.
	/// </summary>
	public float camFov = 20;
	/// <summary>
	/// "act" or "tag" adds an offset in Start, "end" returns to the kept pose and "off" skips
	/// position writes; any other value is used as absolute coordinates.
	/// </summary>
	public string PosMode;
	public float LookPosX = 0;
	public float LookPosY = 0;
	public float LookPosZ = 0;
	public string LookMode;
	public float wait = 0;
	public float moveTime = 1.0f;
}
[System.Serializable]
public class cam_set : MonoBehaviour {
	public CamData[]			c_dat;

	public GameObject			now_cam_obj;		//カメラオブジェクト

	public Vector3				act_ver;		//動作時の座標へ変換
	public Vector3				tag_ver;		//設定時の座標へ変換

	private Vector3				kp_pos;			//保持用
	private Vector3				now_pos;

	private Vector3				now_look_pos;
	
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
		// The wait == 0 test in Update sees this shifted value, not the configured one.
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
			if (c_dat[i].LookMode == "act") {
			
				c_dat[i].LookPosX += act_ver.x;
				c_dat[i].LookPosY += act_ver.y;
				c_dat[i].LookPosZ += act_ver.z;

			} else if (c_dat[i].LookMode == "tag") {
			
				c_dat[i].LookPosX += tag_ver.x;
				c_dat[i].LookPosY += tag_ver.y;
				c_dat[i].LookPosZ += tag_ver.z;

			}
		}

		act_time = 0;
		end_flg = new bool[tbl_len];
		fset_flg = new bool[tbl_len];
	}

	void Update () {

		int				i;
		float			rate;

		Vector3			n2_pos;

		// Ray through the centre of the view, rebuilt each frame; the point 10 units along it
		// becomes an entry's starting look point.
		Ray				camRay = now_cam_obj.GetComponent<Camera>().ViewportPointToRay(new Vector3(0.5f, 0.5f, 0));
		
		for (i = 0; i < tbl_len; i++) {
			if (c_dat[i].wait <= act_time)
			{
				if (end_flg[i] == false) {

				
					// now_pos, now_rot, now_fov and now_look_pos are shared by all entries, so
					// starting one entry replaces the start values of any entry still moving.
					if (fset_flg[i] == false) { 	//初期値設定
						if (c_dat[i].wait == 0) {	//最初の処理
							now_pos = kp_pos;
							now_rot = kp_rot;
							now_fov = kp_fov;

						} else {					//2回目以降
							now_pos = Glb.Wk.game_system._cam;
							now_rot = Glb.Wk.game_system._rot;
							now_fov = Glb.Wk.game_system.field_of_view;

						}

						now_look_pos = camRay.GetPoint(10.0f);

						fset_flg[i] = true;
					}

					if (c_dat[i].PosMode == "end" || c_dat[i].LookMode == "end") { 	//最後に戻る場合
						if (c_dat[i].moveTime != 0) {
							// With wait 0.5, moveTime 2 and act_time 1.5, rate is 0.5; a moveTime
							// of 0 jumps straight to the end.
							rate = (act_time - c_dat[i].wait) / c_dat[i].moveTime;
						} else {
							rate = 1.0f;
						}

						if (rate >= 1.0f) { 	//すでに最終位置に到達した場合
							rate = 1.0f;
							if (c_dat[i].LookMode != "off") {
								// The "end" branch writes only game_system's pose, not
								// now_cam_obj's transform.
								Glb.Wk.game_system._rot = kp_rot;
							}
							if (c_dat[i].PosMode != "off") {
								Glb.Wk.game_system._cam = kp_pos;
							}
							if (c_dat[i].camFov != 0 && c_dat[i].camFov != 20) {
								Glb.Wk.game_system.field_of_view = c_dat[i].camFov;

								now_cam_obj.GetComponent<Camera>().fieldOfView = Glb.Wk.game_system.field_of_view;
							} else if (kp_fov != now_fov) {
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
							if (c_dat[i].camFov != 0 && c_dat[i].camFov != 20) {
								Glb.Wk.game_system.field_of_view = Mathf.Lerp(now_fov, c_dat[i].camFov, rate);

								now_cam_obj.GetComponent<Camera>().fieldOfView = Glb.Wk.game_system.field_of_view;

							} else {
								if (kp_fov != now_fov) {
									Glb.Wk.game_system.field_of_view = Mathf.Lerp(now_fov, kp_fov, rate);
								}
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
								// Field of view is set here only when PosMode is not "off".
								Glb.Wk.game_system.field_of_view = c_dat[i].camFov;

								now_cam_obj.transform.position = Glb.Wk.game_system._cam;
								now_cam_obj.GetComponent<Camera>().fieldOfView = Glb.Wk.game_system.field_of_view;

							}
							if (c_dat[i].LookMode != "off") {
								now_cam_obj.transform.LookAt(new Vector3(c_dat[i].LookPosX, c_dat[i].LookPosY, c_dat[i].LookPosZ));
								Glb.Wk.game_system._rot = now_cam_obj.transform.rotation;
							}
							
							rate = 1.0f;

							end_flg[i] = true;

						} else { 				//最終位置に達してない場合
						
							if (c_dat[i].PosMode != "off") {
								n2_pos = new Vector3(c_dat[i].camPosX, c_dat[i].camPosY, c_dat[i].camPosZ); 
						
								Glb.Wk.game_system._cam = Vector3.Lerp(now_pos, n2_pos, rate);
								Glb.Wk.game_system.field_of_view = Mathf.Lerp(now_fov, c_dat[i].camFov, rate);

								now_cam_obj.transform.position = Glb.Wk.game_system._cam;
								now_cam_obj.GetComponent<Camera>().fieldOfView = Glb.Wk.game_system.field_of_view;
							}
							if (c_dat[i].LookMode != "off") {
								// The look point, not the rotation, is interpolated from the start
								// view toward the target, and the camera is re-aimed at it with
								// LookAt each frame.
								Vector3		now_look_target = Vector3.Lerp(now_look_pos, new Vector3(c_dat[i].LookPosX, c_dat[i].LookPosY, c_dat[i].LookPosZ), rate);
								now_cam_obj.transform.LookAt(now_look_target);

								Glb.Wk.game_system._rot = now_cam_obj.transform.rotation;
							}
						}
					}
				}
			}
		}
		
		// Time advances after the entries run, so the first Update sees act_time 0.
		act_time += Time.deltaTime;
	}
}

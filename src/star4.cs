/*
 * Multiplies the playback speed of each particle system in this hierarchy by ply_speed, and
 * destroys the object when its own system stops being alive.
 */
using UnityEngine;
public class star4 : MonoBehaviour {
	ParticleSystem ps;
	//=========================================
	void Start() {
		ps = (ParticleSystem)GetComponent("ParticleSystem");
		Transform[] childs = gameObject.GetComponentsInChildren<Transform>();
		foreach( Transform child in childs ) {
			ParticleSystem chi_ps = (ParticleSystem)child.gameObject.GetComponent("ParticleSystem");
			if( chi_ps != null ) {
				chi_ps.playbackSpeed *= Glb.Wk.game_system.ply_speed;
			}
		}
	}

	void Update() {
		if( ps != null ) {
			if( ps.IsAlive() == false ) {
				// Lowers the shared req_efe_idx2 as the object goes away.
				Glb.Wk.game_system.req_efe_idx2--;
				Destroy( gameObject );
				GSYS.res_unload_req_flg = 1;			//リソースのアンロード指示
			}
		}
	}
}

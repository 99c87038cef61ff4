/*
 * Each Update, while GSYS.pause_draw_cnt is positive, clears colour and depth to opaque black.
 */
using UnityEngine;

public class clear : MonoBehaviour
{
	// Use this for initialization
	void Start () { }

	void OnPreRender(){ }

	void Update () {
		if (GSYS.pause_draw_cnt > 0) {
			Color col = new Color(0.0f, 0.0f, 0.0f, 1.0f);

			GL.Clear(true, true, col, 1.0f);
		}
	}

	void OnApplicationQuit() { }
	void OnApplicationPause(bool pause) { }
}

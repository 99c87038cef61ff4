/*
 * Create instantiates a prefab, loaded from a Resources path or given directly, at the origin with
 * no rotation, and returns component T of the copy; EaseInOut blends two vectors with a smoothstep
 * curve.
 */
using UnityEngine;
using System;

/// <summary>
/// uGUIオブジェクトの基底クラス
/// Create と EaseInOut 関数を定義
/// </summary>
public class uGUIObject : MonoBehaviour
{
	
	//オブジェクトを生成するヘルパー関数
	public static T Create<T>(string path) where T : Component
	{
		GameObject obj = Resources.Load (path) as GameObject;
		GameObject _child = UnityEngine.Object.Instantiate (obj, Vector3.zero, Quaternion.identity) as GameObject;
		
		return _child.GetComponent<T> ();
	}
	public static T Create<T>(GameObject obj) where T : Component
	{
		GameObject _child = UnityEngine.Object.Instantiate (obj, Vector3.zero, Quaternion.identity) as GameObject;

		return _child.GetComponent<T> ();
	}
	
	// Easing In Out 関数
	public static Vector3 EaseInOut(Vector3 start, Vector3 end, float count, float time)
	{
		float t = (count / time);
		if (t > 1f) t = 1f;
		// E.g. t 0.25 gives f 0.15625.
		float f = t * t * (3f - 2f * t); // Ease in/out
		return start * (1f - f) + end * f;
	}
	
}

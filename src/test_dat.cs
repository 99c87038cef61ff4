/*
 * Component holding public int and float arrays; its Start and Update do nothing.
 */
using UnityEngine;
using System;

[Serializable]		//json形式として読み込める
public class test_dat : MonoBehaviour {
	public int [] data;
	public float [] f_data;
	//=====================================
	void Start () {
	}
	//=====================================
	void Update () {
	}
}

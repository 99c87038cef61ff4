/*
 * Em turns an integer's decimal digits into full-width digits.
 */
using UnityEngine;

public static class uGUIObjectUtility {

	//全角で表示する変換関数
	public static string Em(this int num)
	{
		return Em (num.ToString (), (num < 0) ? true : false);
	}
	
	public static string Em(string str, bool minus)
	{
		string[] em_num	= { "０", "１", "２", "３", "４", "５", "６", "７", "８", "９" };
		var t = (minus == true)? "-": string.Empty;
		// For negatives the leading minus is skipped and an ASCII hyphen prepended, e.g. for -12.
		var s = (minus == true)? 1: 0;
		for (var i=s; i<str.Length; i++) {
			t += em_num [ (char)(str [i] - '0') ];
		}
		return t;
	}
	

}

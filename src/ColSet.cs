/*
 * Serializable record of integer r, g, b, a values with time and wait.
 */
using System;

[Serializable]
public class ColSet
{
	public int r;
	public int g;
	public int b;
	public int a;
	public float time;
	public float wait;
}

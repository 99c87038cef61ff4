// Stand-in for the tween library iTween (the members the game calls: Hash, MoveTo, ScaleTo, ColorTo; used by
// the save notice, gameSystem.ImgCtrl.Req). Each call adds an iTween component to the target GameObject; the
// player loop calls its Update once per frame, which moves it toward the target over "time" seconds
// (Time.deltaTime) and then removes the component, leaving the exact target values.
//   Hash("key", value, ...)        Hashtable of the pairs.
//   MoveTo(go, args)               transform.position; keys "x", "y", "z" (missing axes stay).
//   ScaleTo(go, args)              transform.localScale; keys "x", "y", "z".
//   ColorTo(go, args)              GUITexture.color (else the colour of the Renderer's materials); key "color".
// Common keys: "time" (seconds, default 1), "easetype" ("easeOutExpo" (the default) or "linear"; other names
// run linear). Keys are read ignoring case. A new tween of the same kind on an object replaces the running one.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	enum Kind { Move, Scale, Color }

	Kind m_kind;
	float m_time, m_elapsed;
	string m_ease;
	Vector3 m_from, m_to;
	Color m_colFrom, m_colTo;
	bool m_done;

	public static Hashtable Hash(params object[] args)
	{
		Hashtable h = new Hashtable(args.Length / 2);
		for (int i = 0; i + 1 < args.Length; i += 2) h[args[i]] = args[i + 1];
		return h;
	}

	public static void MoveTo(GameObject target, Hashtable args)
	{
		Vector3 p = target.transform.position;
		iTween t = Begin(target, Kind.Move, args);
		t.m_from = p;
		t.m_to = new Vector3(GetFloat(args, "x", p.x), GetFloat(args, "y", p.y), GetFloat(args, "z", p.z));
	}

	public static void ScaleTo(GameObject target, Hashtable args)
	{
		Vector3 s = target.transform.localScale;
		iTween t = Begin(target, Kind.Scale, args);
		t.m_from = s;
		t.m_to = new Vector3(GetFloat(args, "x", s.x), GetFloat(args, "y", s.y), GetFloat(args, "z", s.z));
	}

	public static void ColorTo(GameObject target, Hashtable args)
	{
		Color c = ReadColor(target);
		iTween t = Begin(target, Kind.Color, args);
		t.m_colFrom = c;
		object v = Get(args, "color");
		t.m_colTo = v is Color ? (Color)v : c;
	}

	static iTween Begin(GameObject target, Kind kind, Hashtable args)
	{
		foreach (iTween old in target.GetComponentsInChildren<iTween>())
		{
			if (old.gameObject != target || old.m_kind != kind || old.m_done) continue;
			old.m_done = true;
			Destroy(old);
		}
		iTween t = target.AddComponent<iTween>();
		t.m_kind = kind;
		t.m_time = GetFloat(args, "time", 1f);
		object e = Get(args, "easetype");
		t.m_ease = e != null ? e.ToString() : "easeOutExpo";
		return t;
	}

	void Update()
	{
		if (m_done) return;
		m_elapsed += Time.deltaTime;
		float p = m_time <= 0f ? 1f : Mathf.Clamp01(m_elapsed / m_time);
		float k = p >= 1f ? 1f : Ease(m_ease, p);
		switch (m_kind)
		{
			case Kind.Move: transform.position = Lerp(m_from, m_to, k); break;
			case Kind.Scale: transform.localScale = Lerp(m_from, m_to, k); break;
			case Kind.Color:
				WriteColor(gameObject, new Color(m_colFrom.r + (m_colTo.r - m_colFrom.r) * k, m_colFrom.g + (m_colTo.g - m_colFrom.g) * k,
					m_colFrom.b + (m_colTo.b - m_colFrom.b) * k, m_colFrom.a + (m_colTo.a - m_colFrom.a) * k));
				break;
		}
		if (p >= 1f)
		{
			m_done = true;
			Destroy(this);
		}
	}

	static float Ease(string name, float p)
	{
		if (string.Equals(name, "easeOutExpo", StringComparison.OrdinalIgnoreCase)) return 1f - (float)Math.Pow(2.0, -10.0 * p);
		return p;
	}

	static Vector3 Lerp(Vector3 a, Vector3 b, float k)
	{
		return new Vector3(a.x + (b.x - a.x) * k, a.y + (b.y - a.y) * k, a.z + (b.z - a.z) * k);
	}

	static Color ReadColor(GameObject go)
	{
		GUITexture g = go.GetComponent<GUITexture>();
		if (g != null) return g.color;
		Renderer r = go.GetComponent<Renderer>();
		if (r != null && r.materials.Length > 0) return r.materials[0].color;
		return Color.white;
	}

	static void WriteColor(GameObject go, Color c)
	{
		GUITexture g = go.GetComponent<GUITexture>();
		if (g != null) { g.color = c; return; }
		Renderer r = go.GetComponent<Renderer>();
		if (r == null) return;
		foreach (Material m in r.materials) m.color = c;
	}

	static object Get(Hashtable args, string key)
	{
		foreach (DictionaryEntry e in args)
			if (string.Equals(e.Key as string, key, StringComparison.OrdinalIgnoreCase)) return e.Value;
		return null;
	}

	static float GetFloat(Hashtable args, string key, float dflt)
	{
		object v = Get(args, key);
		return v == null ? dflt : Convert.ToSingle(v);
	}
}

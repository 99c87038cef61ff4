// Stand-in for Unity's engine (what the screen would show). Nothing is rasterised: at the end of each
// PlayerLoopStandIn.Frame() the stand-in walks what the cameras would render - every enabled MeshRenderer with a
// MeshFilter on an active object, seen by the highest-depth enabled camera whose cullingMask holds its layer -
// and records each quad of each submesh with the texture of the submesh's material. After a frame read:
//   FrameCapture.Quads         every quad drawn: screen rectangle (pixels, origin top-left), texture name
//                              (null = untextured), colour, layer, and for glyphs the character
//   FrameCapture.Strings       glyph quads joined into the strings drawn (outline/shadow copies merged)
//   FrameCapture.TextureNames  the non-font textures drawn, in draw order, each once
// Glyph quads are those whose material texture is a Font's atlas; the character comes back from the uv
// (see Font in Rendering.cs).
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
	public sealed class DrawnQuad
	{
		public int Layer;
		public string Texture;
		public bool IsGlyph;
		public char Char;
		public float X, Y, Width, Height;
		public Color Color;
		public override string ToString()
		{
			return string.Format("{0} [{1:F0},{2:F0} {3:F0}x{4:F0}] layer {5}", IsGlyph ? "'" + Char + "'" : (Texture ?? "(fill)"), X, Y, Width, Height, Layer);
		}
	}

	public sealed class DrawnString
	{
		public string Text;
		public float X, Y, Height;
		public Color Color;
		public int Layer;
		public override string ToString() { return string.Format("\"{0}\" at {1:F0},{2:F0}", Text, X, Y); }
	}

	public static class FrameCapture
	{
		public static readonly List<DrawnQuad> Quads = new List<DrawnQuad>();
		public static readonly List<DrawnString> Strings = new List<DrawnString>();
		public static readonly List<string> TextureNames = new List<string>();

		internal static void Clear() { Quads.Clear(); Strings.Clear(); TextureNames.Clear(); }

		internal static void Capture()
		{
			Clear();
			List<Camera> cameras = new List<Camera>();
			List<MeshRenderer> renderers = new List<MeshRenderer>();
			foreach (GameObject g in GameObject.s_all.ToArray())
			{
				if (g.m_destroyed || !g.activeInHierarchy) continue;
				foreach (Component c in g.m_components)
				{
					if (c.m_destroyed) continue;
					Camera cam = c as Camera;
					if (cam != null && cam.enabled) cameras.Add(cam);
					MeshRenderer r = c as MeshRenderer;
					if (r != null && r.enabled) renderers.Add(r);
				}
			}
			List<Camera> byDepth = new List<Camera>(cameras);
			byDepth.Sort((a, b) => a.depth.CompareTo(b.depth));
			// Cameras draw in depth order, each its own layers.
			foreach (Camera cam in byDepth)
				foreach (MeshRenderer r in renderers)
				{
					int bit = 1 << (r.gameObject.layer & 31);
					if ((cam.cullingMask & bit) == 0 || SeenByLaterCamera(r, cam, byDepth)) continue;
					DrawRenderer(cam, r);
				}
			JoinStrings();
			foreach (DrawnQuad q in Quads)
				if (!q.IsGlyph && q.Texture != null && !TextureNames.Contains(q.Texture)) TextureNames.Add(q.Texture);
		}

		static bool SeenByLaterCamera(MeshRenderer r, Camera cam, List<Camera> byDepth)
		{
			int bit = 1 << (r.gameObject.layer & 31);
			for (int i = byDepth.IndexOf(cam) + 1; i < byDepth.Count; i++)
				if ((byDepth[i].cullingMask & bit) != 0) return true;
			return false;
		}

		static void DrawRenderer(Camera cam, MeshRenderer r)
		{
			MeshFilter f = r.GetComponent<MeshFilter>();
			Mesh mesh = f != null ? f.SharedMesh : null;
			if (mesh == null) return;
			Material[] mats = r.SharedMaterials;
			Vector3[] v = mesh.m_vertices;
			for (int s = 0; s < mesh.m_submeshes.Count && s < mats.Length; s++)
			{
				Material mat = mats[s];
				if (mat == null) continue;
				Texture tex = mat.mainTexture;
				Texture2D t2 = tex as Texture2D;
				bool glyph = t2 != null && t2.m_font != null;
				int[] tris = mesh.m_submeshes[s];
				int group = tris.Length % 6 == 0 ? 6 : 3;
				for (int i = 0; i + group <= tris.Length; i += group)
				{
					float x0 = float.MaxValue, y0 = float.MaxValue, x1 = float.MinValue, y1 = float.MinValue, us = 0f, vs = 0f;
					int n = 0, first = tris[i];
					bool bad = false;
					for (int k = i; k < i + group; k++)
					{
						int idx = tris[k];
						if (idx < 0 || idx >= v.Length) { bad = true; break; }
						Vector3 vp = cam.WorldToViewportPoint(r.transform.TransformPoint(v[idx]));
						Rect cr = cam.rect;
						float sx = (cr.x + vp.x * cr.width) * Screen.width;
						float sy = Screen.height - (cr.y + vp.y * cr.height) * Screen.height;
						x0 = Math.Min(x0, sx); x1 = Math.Max(x1, sx); y0 = Math.Min(y0, sy); y1 = Math.Max(y1, sy);
						if (idx < mesh.m_uv.Length) { us += mesh.m_uv[idx].x; vs += mesh.m_uv[idx].y; n++; }
					}
					if (bad) continue;
					DrawnQuad q = new DrawnQuad
					{
						Layer = r.gameObject.layer,
						Texture = tex != null ? tex.name : null,
						IsGlyph = glyph,
						X = x0, Y = y0, Width = x1 - x0, Height = y1 - y0,
						Color = first < mesh.m_colors.Length ? mesh.m_colors[first] : mat.color,
					};
					if (glyph && n > 0) q.Char = Font.CharAt(us / n, vs / n);
					Quads.Add(q);
				}
			}
		}

		/// <summary>Consecutive glyphs on one line, each starting where the last ended, make one string.</summary>
		static void JoinStrings()
		{
			StringBuilder sb = new StringBuilder();
			DrawnQuad start = null, last = null;
			foreach (DrawnQuad q in Quads)
			{
				if (!q.IsGlyph) continue;
				bool cont = last != null && q.Layer == last.Layer && q.Texture == last.Texture
					&& Math.Abs(q.Y - last.Y) <= 0.3f * Math.Max(1f, last.Height)
					&& q.X >= last.X + last.Width * 0.5f && q.X <= last.X + last.Width + 0.35f * last.Height;
				if (!cont) { Flush(sb, start); start = q; }
				sb.Append(q.Char);
				last = q;
			}
			Flush(sb, start);
		}

		static void Flush(StringBuilder sb, DrawnQuad start)
		{
			if (start == null || sb.Length == 0) { sb.Clear(); return; }
			DrawnString s = new DrawnString { Text = sb.ToString(), X = start.X, Y = start.Y, Height = start.Height, Color = start.Color, Layer = start.Layer };
			sb.Clear();
			// Outline and shadow draw the same string again a pixel or two away: keep one, at the last position.
			foreach (DrawnString e in Strings)
				if (e.Text == s.Text && e.Layer == s.Layer && Math.Abs(e.X - s.X) <= 2.5f && Math.Abs(e.Y - s.Y) <= 2.5f)
				{
					e.X = s.X; e.Y = s.Y; e.Color = s.Color;
					return;
				}
			Strings.Add(s);
		}
	}
}

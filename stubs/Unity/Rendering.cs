// Stand-in for Unity's engine (rendering data, no pixels): Mesh, MeshFilter, Renderer, MeshRenderer,
// TrailRenderer, Material, Shader, Texture, Texture2D, Font/CharacterInfo, GL, RenderSettings, GUITexture.
// Textures keep their names and sizes (LoadImage reads a PNG's or JPEG's size, no pixels are decoded).
// A Font gives every character a glyph on a virtual 8192x8192 atlas of 256x256 cells of 32 px: the glyph of
// character c sits in cell (c % 256, c / 256), so a drawn quad's uv gives its character back (FrameCapture).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
	public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }

	public class Mesh : Object
	{
		internal Vector3[] m_vertices = new Vector3[0];
		internal Vector2[] m_uv = new Vector2[0];
		internal Color[] m_colors = new Color[0];
		internal List<int[]> m_submeshes = new List<int[]> { new int[0] };

		public void Clear()
		{
			m_vertices = new Vector3[0];
			m_uv = new Vector2[0];
			m_colors = new Color[0];
			for (int i = 0; i < m_submeshes.Count; i++) m_submeshes[i] = new int[0];
		}
		public int subMeshCount
		{
			get { return m_submeshes.Count; }
			set
			{
				while (m_submeshes.Count < value) m_submeshes.Add(new int[0]);
				if (value >= 1 && m_submeshes.Count > value) m_submeshes.RemoveRange(value, m_submeshes.Count - value);
			}
		}
		public Vector3[] vertices { get { return (Vector3[])m_vertices.Clone(); } set { m_vertices = value == null ? new Vector3[0] : (Vector3[])value.Clone(); } }
		public Vector2[] uv { get { return (Vector2[])m_uv.Clone(); } set { m_uv = value == null ? new Vector2[0] : (Vector2[])value.Clone(); } }
		public Color[] colors { get { return (Color[])m_colors.Clone(); } set { m_colors = value == null ? new Color[0] : (Color[])value.Clone(); } }
		public void SetTriangles(int[] triangles, int submesh)
		{
			if (submesh < 0 || submesh >= m_submeshes.Count) throw new ArgumentOutOfRangeException("submesh");
			m_submeshes[submesh] = (int[])triangles.Clone();
		}
	}

	public class MeshFilter : Component
	{
		Mesh m_mesh;
		/// <summary>Unity creates a mesh on first read when none is set.</summary>
		public Mesh mesh
		{
			get { if ((object)m_mesh == null) m_mesh = new Mesh { name = gameObject.name + " Instance" }; return m_mesh; }
			set { m_mesh = value; }
		}
		internal Mesh SharedMesh { get { return m_mesh; } }
	}

	public class Renderer : Component
	{
		Material[] m_materials = new Material[0];
		bool[] m_instanced = new bool[0];
		bool m_enabled = true;

		public bool enabled { get { return m_enabled; } set { m_enabled = value; } }
		/// <summary>Unity's materials getter makes the renderer's own copies ("name (Instance)") on first use.</summary>
		public Material[] materials
		{
			get
			{
				for (int i = 0; i < m_materials.Length; i++)
				{
					if (m_instanced[i] || (object)m_materials[i] == null) continue;
					m_materials[i] = new Material(m_materials[i]) { name = m_materials[i].name + " (Instance)" };
					m_instanced[i] = true;
				}
				return (Material[])m_materials.Clone();
			}
			set
			{
				m_materials = value == null ? new Material[0] : (Material[])value.Clone();
				m_instanced = new bool[m_materials.Length];
			}
		}
		internal Material[] SharedMaterials { get { return m_materials; } }
		internal override void OnCloned() { m_materials = (Material[])m_materials.Clone(); m_instanced = new bool[m_materials.Length]; }

		public bool receiveShadows { get; set; }
		[Obsolete] public bool castShadows { get; set; }
		[Obsolete] public bool useLightProbes { get; set; }
		[Obsolete] public bool motionVectors { get; set; }
		public UnityEngine.Rendering.LightProbeUsage lightProbeUsage { get; set; }
		public UnityEngine.Rendering.ReflectionProbeUsage reflectionProbeUsage { get; set; }
	}

	public class MeshRenderer : Renderer { }
	public class TrailRenderer : Renderer { }

	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> s_shaders = new Dictionary<string, Shader>();
		static readonly System.Text.RegularExpressions.Regex s_gameFamily =
			new System.Text.RegularExpressions.Regex(@"^(zw0)?db\d+bi(0|1(co\d+)?)$");
		static readonly string[] s_builtIn = { "Standard", "Unlit/Texture", "Unlit/Transparent", "Unlit/Color", "Sprites/Default", "UI/Default", "GUI/Text Shader" };

		/// <summary>The game's 2D shaders ("[zw0]db{n}bi0", "[zw0]db{n}bi1co{c}") and a few built-ins; other names give null, as in Unity.</summary>
		public static Shader Find(string name)
		{
			if (name == null) return null;
			Shader s;
			if (s_shaders.TryGetValue(name, out s)) return s;
			if (!s_gameFamily.IsMatch(name) && Array.IndexOf(s_builtIn, name) < 0) return null;
			s = new Shader { name = name };
			s_shaders[name] = s;
			return s;
		}
	}

	public class Material : Object
	{
		Shader m_shader;
		public Material(Shader shader) { m_shader = shader; name = ""; renderQueue = -1; color = Color.white; }
		public Material(Material source)
		{
			m_shader = source.m_shader; name = source.name; color = source.color;
			mainTexture = source.mainTexture; m_renderQueue = source.m_renderQueue;
		}
		public Shader shader { get { return m_shader; } set { m_shader = value; } }
		public Color color { get; set; }
		public Texture mainTexture { get; set; }
		/// <summary>
		/// Here every material with no queue of its own reports 2000. In Unity, a material reports
		/// its shader's queue, which is 3000 for the transparent built-ins listed in Shader, such
		/// as Unlit/Transparent, Sprites/Default, UI/Default and GUI/Text Shader.
		/// </summary>
		int m_renderQueue = -1;
		/// <summary>-1 means the shader's own queue (2000 here).</summary>
		public int renderQueue { get { return m_renderQueue < 0 ? 2000 : m_renderQueue; } set { m_renderQueue = value; } }
	}

	public class Texture : Object
	{
		internal int m_width, m_height;
		public int width { get { return m_width; } set { m_width = value; } }
		public int height { get { return m_height; } set { m_height = value; } }
		public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
	}

	public class Texture2D : Texture
	{
		/// <summary>Set on a font's atlas texture.</summary>
		internal Font m_font;

		/// <summary>
		/// The textureFormat and mipChain arguments are ignored and no pixel storage is made, only
		/// the size is kept; Unity keeps the format and allocates the pixels, with mip levels when
		/// asked.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
		{
			m_width = width; m_height = height;
		}

		/// <summary>Takes the size from PNG or JPEG bytes; other data gives Unity's 8x8 error image and false.</summary>
		public bool LoadImage(byte[] data)
		{
			int w, h;
			if (ImageSize(data, out w, out h)) { m_width = w; m_height = h; return true; }
			m_width = 8; m_height = 8;
			return false;
		}

		internal static bool ImageSize(byte[] d, out int w, out int h)
		{
			w = h = 0;
			if (d == null) return false;
			if (d.Length >= 24 && d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G' && d[12] == 'I' && d[13] == 'H' && d[14] == 'D' && d[15] == 'R')
			{
				w = (d[16] << 24) | (d[17] << 16) | (d[18] << 8) | d[19];
				h = (d[20] << 24) | (d[21] << 16) | (d[22] << 8) | d[23];
				return w > 0 && h > 0;
			}
			if (d.Length >= 4 && d[0] == 0xFF && d[1] == 0xD8)
			{
				int i = 2;
				while (i + 9 < d.Length)
				{
					if (d[i] != 0xFF) { i++; continue; }
					int marker = d[i + 1];
					int len = (d[i + 2] << 8) | d[i + 3];
					if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
					{
						h = (d[i + 5] << 8) | d[i + 6];
						w = (d[i + 7] << 8) | d[i + 8];
						return w > 0 && h > 0;
					}
					i += 2 + len;
				}
			}
			return false;
		}

		/// <summary>No framebuffer here: the texture keeps its size and content.</summary>
		public void ReadPixels(Rect source, int destX, int destY) { }
		/// <summary>
		/// Apply does nothing in this stub; Unity uploads the changed pixels to the GPU.
		/// </summary>
		public void Apply() { }
	}

	/// <summary>Legacy glyph fields as the game reads them (uv and vert as Rects, vert.height negative).</summary>
	public struct CharacterInfo
	{
		public int index;
		public Rect uv;
		public Rect vert;
		public float width;
		public bool flipped;
	}

	public sealed class Font : Object
	{
		internal const int AtlasSize = 8192, Cells = 256, CellPx = 32, GlyphHeight = 30, Ascent = 27;
		Material m_material;

		public Font() { }
		public Font(string name) { this.name = name; }

		public Material material
		{
			get
			{
				if ((object)m_material == null)
				{
					Texture2D atlas = new Texture2D(AtlasSize, AtlasSize, TextureFormat.Alpha8, false) { name = "Font Texture", m_font = this };
					m_material = new Material(Shader.Find("GUI/Text Shader")) { name = "Font Material", mainTexture = atlas };
				}
				return m_material;
			}
			set { m_material = value; }
		}

		/// <summary>Full-width (30) for CJK and symbols from U+2000 on, half-width (15) otherwise.</summary>
		internal static int Advance(char c)
		{
			if (c < 0x2000) return GlyphHeight / 2;
			if ((c >= 0xFF61 && c <= 0xFFDC) || (c >= 0xFFE8 && c <= 0xFFEE)) return GlyphHeight / 2;
			return GlyphHeight;
		}

		/// <summary>
		/// HasCharacter always answers true and RequestCharactersInTexture renders nothing, because
		/// every character already owns a fixed atlas cell here; Unity answers false for characters
		/// the font lacks and draws requested glyphs into the font texture.
		/// </summary>
		public bool HasCharacter(char c) { return true; }
		public void RequestCharactersInTexture(string characters) { }

		public bool GetCharacterInfo(char ch, out CharacterInfo info)
		{
			int adv = Advance(ch);
			int col = ch % Cells, row = ch / Cells;
			info = new CharacterInfo
			{
				index = ch,
				width = adv,
				flipped = false,
				vert = new Rect(0f, Ascent, adv, -GlyphHeight),
				uv = new Rect((col * CellPx + 1f) / AtlasSize, (row * CellPx + 1f) / AtlasSize, (float)adv / AtlasSize, (float)GlyphHeight / AtlasSize),
			};
			// Always true in this stub, while Unity returns false for a character whose glyph is
			// not in the font texture (for a dynamic font, until RequestCharactersInTexture has
			// added it).
			return true;
		}

		/// <summary>The character whose glyph cell holds this uv point (inverse of GetCharacterInfo).</summary>
		internal static char CharAt(float u, float v)
		{
			int col = (int)Math.Floor(u * Cells), row = (int)Math.Floor(v * Cells);
			if (col < 0 || col >= Cells || row < 0 || row >= Cells) return '\uFFFD';
			return (char)(row * Cells + col);
		}
	}

	public sealed class GL
	{
		/// <summary>Last colour cleared to (no framebuffer here).</summary>
		public static Color LastClearColor { get; private set; }
		public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor, float depth)
		{
			if (clearColor) LastClearColor = backgroundColor;
		}
	}

	public sealed class RenderSettings : Object
	{
		public static Material skybox { get; set; }
	}

	public class GUIElement : Behaviour { }

	public sealed class GUITexture : GUIElement
	{
		public Color color { get; set; } = new Color(0.5f, 0.5f, 0.5f, 0.5f);
	}

	public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

	/// <summary>Camera looking along its transform's forward (+z); pixel size from Screen and rect.</summary>
	public sealed class Camera : Behaviour
	{
		public float fieldOfView { get; set; } = 60f;
		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5f;
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000f;
		[Obsolete] public float near { get { return nearClipPlane; } set { nearClipPlane = value; } }
		[Obsolete] public float far { get { return farClipPlane; } set { farClipPlane = value; } }
		public float depth { get; set; }
		public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
		public int cullingMask { get; set; } = -1;
		public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
		public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
		public bool allowHDR { get; set; }
		public bool allowMSAA { get; set; }
		public bool useOcclusionCulling { get; set; } = true;

		bool m_customView;
		Matrix4x4 m_worldToCamera;
		/// <summary>Once set, replaces the transform as the view (camera space looks along -z, as in Unity).</summary>
		public Matrix4x4 worldToCameraMatrix { get { return m_worldToCamera; } set { m_worldToCamera = value; m_customView = true; } }
		public void ResetWorldToCameraMatrix() { m_customView = false; }

		Rect PixelRect
		{
			get
			{
				Rect r = rect;
				float x0 = Clamp01(r.x), y0 = Clamp01(r.y), x1 = Clamp01(r.x + r.width), y1 = Clamp01(r.y + r.height);
				return new Rect(x0 * Screen.width, y0 * Screen.height, (x1 - x0) * Screen.width, (y1 - y0) * Screen.height);
			}
		}
		static float Clamp01(float v) { return Mathf.Clamp01(v); }
		public int pixelWidth { get { return (int)Math.Round(PixelRect.width); } }
		public int pixelHeight { get { return (int)Math.Round(PixelRect.height); } }
		public float aspect { get { return pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f; } }

		/// <summary>World point to camera space with +z in front of the camera.</summary>
		Vector3 ToView(Vector3 p)
		{
			if (m_customView) { Vector3 v = m_worldToCamera.MultiplyPoint3x4(p); return new Vector3(v.x, v.y, -v.z); }
			return transform.rotation.Inverse() * (p - transform.position);
		}
		Vector3 FromView(Vector3 v)
		{
			if (m_customView)
			{
				// invert the affine matrix (rotation part assumed orthonormal, as a view matrix is)
				Matrix4x4 m = m_worldToCamera;
				Vector3 c = new Vector3(v.x - m.m03, v.y - m.m13, -v.z - m.m23);
				return new Vector3(m.m00 * c.x + m.m10 * c.y + m.m20 * c.z, m.m01 * c.x + m.m11 * c.y + m.m21 * c.z, m.m02 * c.x + m.m12 * c.y + m.m22 * c.z);
			}
			return transform.rotation * v + transform.position;
		}
		float HalfHeightAt(float z) { return orthographic ? orthographicSize : z * (float)Math.Tan(fieldOfView * Math.PI / 360.0); }

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 v = ToView(position);
			float hh = HalfHeightAt(v.z), hw = hh * aspect;
			if (hh == 0f) return new Vector3(0.5f, 0.5f, v.z);
			return new Vector3(0.5f + v.x / (2f * hw), 0.5f + v.y / (2f * hh), v.z);
		}
		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			float hh = HalfHeightAt(position.z), hw = hh * aspect;
			return FromView(new Vector3((position.x - 0.5f) * 2f * hw, (position.y - 0.5f) * 2f * hh, position.z));
		}
		public Ray ViewportPointToRay(Vector3 pos)
		{
			Vector3 origin = ViewportToWorldPoint(new Vector3(pos.x, pos.y, nearClipPlane));
			Vector3 dir = orthographic ? FromView(new Vector3(0f, 0f, 1f)) - FromView(Vector3.zero) : origin - FromView(Vector3.zero);
			return new Ray(origin, dir);
		}
	}
}

namespace UnityEngine.Rendering
{
	public enum LightProbeUsage { Off = 0, BlendProbes = 1 }
	public enum ReflectionProbeUsage { Off = 0, BlendProbes = 1 }
}

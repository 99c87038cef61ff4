// Stand-in for Unity's engine (assets): Resources, ResourceRequest, TextAsset, AssetBundle, WWW.
// Resources reads the game's data folder, set by the player program:  Resources.DataPath = ".../src/Resources";
// A name is looked up without regard to case, as given (e.g. "ver.txt") or with any extension (e.g. "mstr_000"
// finds mstr_000.bytes). What the file becomes depends on its extension:
//   .png .jpg .jpeg            -> Texture2D named after the file (size from the image header)
//   .ttf .otf .fontsettings    -> Font (every character has a glyph, see Rendering.cs)
//   .prefab                    -> GameObject built from a text placeholder, one object a line:
//                                   <two spaces per depth><object name>[: <Component type> <Component type> ...]
//                                 e.g. "TextInputMenu: Canvas TextInput" / "  Field: InputField" / "    Label: Text".
//                                 A "<property>=<value>" after a type sets what the inspector would on that component.
//                                 Component fields left null (public or [SerializeField]) get the first
//                                 component of their type in the prefab, as the inspector would have wired them.
//   .controller                -> RuntimeAnimatorController (optional lines "<state> <seconds>"; the first
//                                 number is the state length)
//   anything else              -> TextAsset with the file's bytes
// A name with no file gives null, as in Unity. Loaded assets are kept until UnloadAsset.
// AssetBundle.LoadFromFile opens any existing file and serves LoadAsset from the same data folder.
// WWW: there is no network here, so every request is done at once with an error (WWW.RequestedUrls records it).
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		internal byte[] m_bytes = new byte[0];
		public TextAsset() { }
		public TextAsset(string text) { m_bytes = Encoding.UTF8.GetBytes(text ?? ""); }
		public byte[] bytes { get { return (byte[])m_bytes.Clone(); } }
		public string text { get { return Encoding.UTF8.GetString(m_bytes); } }
	}

	public class ResourceRequest : AsyncOperation
	{
		internal Object m_asset;
		public Object asset { get { return m_asset; } }
	}

	public static class Resources
	{
		internal static bool s_buildingAsset;
		static string s_dataPath;
		static Dictionary<string, List<string>> s_index;
		static readonly Dictionary<string, Object> s_cache = new Dictionary<string, Object>();
		static readonly string[] s_extOrder = { ".png", ".jpg", ".jpeg", ".prefab", ".controller", ".ttf", ".otf", ".fontsettings", ".bytes", ".txt" };

		/// <summary>The game's data folder (Unity's Assets/Resources).</summary>
		public static string DataPath
		{
			get { return s_dataPath; }
			set { s_dataPath = value; ClearCache(); }
		}

		internal static void ClearCache() { s_index = null; s_cache.Clear(); }

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
		public static Object Load(string path, Type systemTypeInstance)
		{
			if (path == null || s_dataPath == null) return null;
			string key = path.Replace('\\', '/').Trim('/').ToLowerInvariant();
			List<string> files;
			if (!Index().TryGetValue(key, out files)) return null;
			foreach (string file in files)
			{
				Type kind = KindOf(file);
				if (!systemTypeInstance.IsAssignableFrom(kind)) continue;
				Object cached;
				if (s_cache.TryGetValue(file, out cached)) return cached;
				Object asset = Read(file, kind);
				s_cache[file] = asset;
				return asset;
			}
			return null;
		}

		public static ResourceRequest LoadAsync<T>(string path) where T : Object
		{
			return new ResourceRequest { m_asset = Load<T>(path) };
		}

		public static void UnloadAsset(Object assetToUnload)
		{
			string found = null;
			foreach (KeyValuePair<string, Object> kv in s_cache) if (ReferenceEquals(kv.Value, assetToUnload)) found = kv.Key;
			if (found != null) s_cache.Remove(found);
		}

		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }

		static Dictionary<string, List<string>> Index()
		{
			if (s_index != null) return s_index;
			s_index = new Dictionary<string, List<string>>();
			if (!Directory.Exists(s_dataPath)) return s_index;
			foreach (string file in Directory.GetFiles(s_dataPath, "*", SearchOption.AllDirectories))
			{
				if (file.EndsWith(".meta", StringComparison.OrdinalIgnoreCase)) continue;
				string rel = Path.GetRelativePath(s_dataPath, file).Replace('\\', '/').ToLowerInvariant();
				Add(rel, file);
				string ext = Path.GetExtension(rel);
				if (ext.Length > 0) Add(rel.Substring(0, rel.Length - ext.Length), file);
			}
			foreach (List<string> list in s_index.Values) list.Sort((a, b) => Rank(a).CompareTo(Rank(b)));
			return s_index;
		}
		static void Add(string key, string file)
		{
			List<string> list;
			if (!s_index.TryGetValue(key, out list)) s_index[key] = list = new List<string>();
			if (!list.Contains(file)) list.Add(file);
		}
		static int Rank(string file)
		{
			int i = Array.IndexOf(s_extOrder, Path.GetExtension(file).ToLowerInvariant());
			return i < 0 ? s_extOrder.Length : i;
		}

		static Type KindOf(string file)
		{
			switch (Path.GetExtension(file).ToLowerInvariant())
			{
				case ".png": case ".jpg": case ".jpeg": return typeof(Texture2D);
				case ".ttf": case ".otf": case ".fontsettings": return typeof(Font);
				case ".prefab": return typeof(GameObject);
				case ".controller": return typeof(RuntimeAnimatorController);
				default: return typeof(TextAsset);
			}
		}

		static Object Read(string file, Type kind)
		{
			string name = Path.GetFileNameWithoutExtension(file);
			if (kind == typeof(Texture2D))
			{
				Texture2D t = new Texture2D(4, 4, TextureFormat.ARGB32, false) { name = name };
				t.LoadImage(File.ReadAllBytes(file));
				return t;
			}
			if (kind == typeof(Font)) return new Font(name);
			if (kind == typeof(GameObject)) return ReadPrefab(file, name);
			if (kind == typeof(RuntimeAnimatorController))
			{
				RuntimeAnimatorController c = new RuntimeAnimatorController { name = name };
				foreach (string line in File.ReadAllLines(file))
				{
					string[] parts = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
					float len;
					if (parts.Length >= 2 && float.TryParse(parts[1], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out len)) { c.m_defaultLength = len; break; }
				}
				return c;
			}
			return new TextAsset { name = name, m_bytes = File.ReadAllBytes(file) };
		}

		static GameObject ReadPrefab(string file, string name)
		{
			s_buildingAsset = true;
			try
			{
				GameObject root = null;
				List<Transform> stack = new List<Transform>();
				foreach (string raw in File.ReadAllLines(file))
				{
					string line = raw.TrimEnd();
					if (line.Trim().Length == 0 || line.TrimStart().StartsWith("#")) continue;
					int depth = (line.Length - line.TrimStart(' ').Length) / 2;
					string[] parts = line.Trim().Split(new[] { ':' }, 2);
					GameObject go = new GameObject(parts[0].Trim());
					go.m_isAsset = true;
					if (root == null) { root = go; depth = 0; }
					else
					{
						if (depth < 1) depth = 1;
						if (depth > stack.Count) depth = stack.Count;
						go.transform.SetParentInternal(stack[depth - 1]);
					}
					if (stack.Count > depth) stack.RemoveRange(depth, stack.Count - depth);
					stack.Add(go.transform);
					if (parts.Length > 1)
						foreach (string typeName in parts[1].Split((char[])null, StringSplitOptions.RemoveEmptyEntries))
						{
							string[] set = typeName.Split(new[] { '=' }, 2);
							if (set.Length == 2)
							{
								Component last = go.m_components[go.m_components.Count - 1];
								PropertyInfo p = last.GetType().GetProperty(set[0]);
								if (p == null) throw new InvalidDataException("Unknown property '" + typeName + "' in " + file);
								p.SetValue(last, Convert.ChangeType(set[1], p.PropertyType, System.Globalization.CultureInfo.InvariantCulture));
								continue;
							}
							Type t = FindComponentType(typeName);
							if (t == null) throw new InvalidDataException("Unknown component '" + typeName + "' in " + file);
							go.AddComponent(t);
						}
				}
				if (root == null) return null;
				root.name = name;
				WireFields(root);
				return root;
			}
			finally { s_buildingAsset = false; }
		}

		static Type FindComponentType(string typeName)
		{
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type[] types;
				try { types = a.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types; }
				foreach (Type t in types)
					if (t != null && (t.Name == typeName || t.FullName == typeName) && typeof(Component).IsAssignableFrom(t)) return t;
			}
			return null;
		}

		/// <summary>Fills null component fields (public or [SerializeField]) with the first component of that type in the prefab.</summary>
		static void WireFields(GameObject root)
		{
			List<Component> all = new List<Component>();
			foreach (Transform t in root.transform.SelfAndDescendants()) all.AddRange(t.gameObject.m_components);
			foreach (Component c in all)
				for (Type t = c.GetType(); t != null && t != typeof(Component); t = t.BaseType)
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if (!typeof(Component).IsAssignableFrom(f.FieldType) || f.GetValue(c) != null) continue;
						if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
						Component match = all.Find(x => x != c && f.FieldType.IsInstanceOfType(x));
						if (match != null) f.SetValue(c, match);
					}
		}
	}

	public class AssetBundle : Object
	{
		public static AssetBundle LoadFromFile(string path)
		{
			if (path == null || !File.Exists(path)) return null;
			return new AssetBundle { name = Path.GetFileNameWithoutExtension(path) };
		}
		public Object LoadAsset(string name)
		{
			Object o = Resources.Load(name);
			if ((object)o == null && name != null)
			{
				string n = name.Replace('\\', '/');
				int dot = n.LastIndexOf('.');
				if (dot > n.LastIndexOf('/')) n = n.Substring(0, dot);
				o = Resources.Load(n);
				if ((object)o == null) o = Resources.Load(n.Substring(n.LastIndexOf('/') + 1));
			}
			return o;
		}
		public void Unload(bool unloadAllLoadedObjects) { m_destroyed = true; }
	}

	public class WWW : CustomYieldInstruction, IDisposable
	{
		/// <summary>Every URL asked for, oldest first.</summary>
		public static readonly List<string> RequestedUrls = new List<string>();
		readonly string m_url;
		public WWW(string url) { m_url = url; RequestedUrls.Add(url); }
		public string url { get { return m_url; } }
		public bool isDone { get { return true; } }
		public float progress { get { return 1f; } }
		public string error { get { return "Cannot resolve destination host"; } }
		public byte[] bytes { get { return new byte[0]; } }
		public string text { get { return ""; } }
		public int bytesDownloaded { get { return 0; } }
		public override bool keepWaiting { get { return !isDone; } }
		public void Dispose() { }
	}
}

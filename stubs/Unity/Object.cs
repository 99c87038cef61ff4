// Stand-in for Unity's engine (UnityEngine core objects): Object, GameObject, Component, Transform,
// Behaviour, MonoBehaviour, Debug, SerializeField. Destroyed objects compare equal to null; Destroy is
// carried out at the end of the frame (PlayerLoopStandIn.Frame); Instantiate deep-copies a GameObject
// hierarchy as "<name>(Clone)" and points references inside the copy at the copied parts, as Unity does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		static int s_nextId = 1;
		int m_id = s_nextId++;
		internal bool m_destroyed;
		string m_name = "";

		public string name { get { return GetName(); } set { SetName(value); } }
		internal virtual string GetName() { return m_name; }
		internal virtual void SetName(string value) { m_name = value ?? ""; }
		public int GetInstanceID() { return m_id; }

		internal static bool Alive(Object o) { return (object)o != null && !o.m_destroyed; }

		public static bool operator ==(Object x, Object y)
		{
			bool xNull = (object)x == null, yNull = (object)y == null;
			if (xNull && yNull) return true;
			if (yNull) return !Alive(x);
			if (xNull) return !Alive(y);
			return ReferenceEquals(x, y);
		}
		public static bool operator !=(Object x, Object y) { return !(x == y); }
		public override bool Equals(object other) { Object o = other as Object; return (other == null || o != null) && this == o; }
		public override int GetHashCode() { return m_id; }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		/// <summary>Marks the object for destruction at the end of the current frame, as Unity does.</summary>
		public static void Destroy(Object obj)
		{
			if ((object)obj == null) return;
			PlayerLoopStandIn.s_pendingDestroy.Add(obj);
		}

		/// <summary>Marks the object for destruction at the end of the frame t seconds from now, as Unity does.</summary>
		public static void Destroy(Object obj, float t)
		{
			if ((object)obj == null) return;
			PlayerLoopStandIn.s_timedDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
		}

		/// <summary>Every live component of type T on an active scene object, in creation order.</summary>
		public static T[] FindObjectsOfType<T>() where T : Object
		{
			List<T> list = new List<T>();
			foreach (GameObject g in GameObject.s_all)
				if (!g.m_destroyed && g.activeInHierarchy) foreach (Component c in g.m_components) if (!c.m_destroyed && c is T) list.Add((T)(object)c);
			return list.ToArray();
		}

		/// <summary>Destroys now (used at the end of the frame).</summary>
		internal virtual void DestroyNow() { m_destroyed = true; }

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			if ((object)original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject go = original as GameObject;
			if (go != null)
			{
				GameObject copy = GameObject.CloneHierarchy(go);
				copy.transform.position = position;
				copy.transform.rotation = rotation;
				copy.AwakeTree();
				return copy as T;
			}
			// A non-GameObject original is copied alone. A component clone still points at the
			// original's GameObject and is not added to its component list, and position and
			// rotation are ignored. Unity instead clones the component's whole GameObject and
			// returns the matching component on the copy.
			Object o = original.CloneObject();
			o.name = original.name + "(Clone)";
			return (T)o;
		}

		internal virtual Object CloneObject()
		{
			// MemberwiseClone copies every field, private and non-serialized ones included, and
			// shares referenced lists and objects with the original. Unity's Instantiate copies
			// serialized fields only, so the other fields start from their initializers.
			Object o = (Object)MemberwiseClone();
			o.m_id = s_nextId++;
			o.m_destroyed = false;
			return o;
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }

	public static class Debug
	{
		public static void Log(object message) { Console.Error.WriteLine(message); }
		public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
		public static void LogException(Exception exception) { Console.Error.WriteLine("Exception: " + exception); }
	}

	public class GameObject : Object
	{
		/// <summary>Every live scene GameObject, in creation order (prefab assets are not in it).</summary>
		internal static readonly List<GameObject> s_all = new List<GameObject>();
		internal readonly List<Component> m_components = new List<Component>();
		internal bool m_activeSelf = true;
		internal bool m_isAsset;
		Transform m_transform;
		int m_layer;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name)
		{
			this.name = name;
			m_isAsset = Resources.s_buildingAsset;
			if (!m_isAsset) s_all.Add(this);
			m_transform = new Transform();
			m_transform.Bind(this);
			m_components.Add(m_transform);
		}

		public Transform transform { get { return m_transform; } }
		public GameObject gameObject { get { return this; } }
		public int layer { get { return m_layer; } set { m_layer = value; } }
		public bool activeSelf { get { return m_activeSelf; } }
		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = m_transform; t != null; t = t.m_parent)
					if (!t.gameObject.m_activeSelf) return false;
				return true;
			}
		}
		[Obsolete] public bool active { get { return activeInHierarchy; } set { SetActive(value); } }

		public void SetActive(bool value)
		{
			m_activeSelf = value;
			if (value && activeInHierarchy) AwakeTree();
		}
		[Obsolete]
		public void SetActiveRecursively(bool state)
		{
			foreach (Transform t in m_transform.SelfAndDescendants()) t.gameObject.m_activeSelf = state;
			if (state && activeInHierarchy) AwakeTree();
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type, true);
			c.Bind(this);
			m_components.Add(c);
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null && !m_isAsset)
			{
				PlayerLoopStandIn.s_behaviours.Add(mb);
				if (activeInHierarchy) PlayerLoopStandIn.SendAwake(mb);
			}
			return c;
		}

		public T GetComponent<T>()
		{
			foreach (Component c in m_components) if (!c.m_destroyed && c is T) return (T)(object)c;
			return default(T);
		}
		public Component GetComponent(Type type)
		{
			foreach (Component c in m_components) if (!c.m_destroyed && type.IsInstanceOfType(c)) return c;
			return null;
		}
		/// <summary>By type name, as Unity's GetComponent(string).</summary>
		public Component GetComponent(string type)
		{
			foreach (Component c in m_components)
				if (!c.m_destroyed && (c.GetType().Name == type || c.GetType().FullName == type)) return c;
			return null;
		}
		/// <summary>Components on this object and its active descendants (Unity's includeInactive = false).</summary>
		public T[] GetComponentsInChildren<T>()
		{
			List<T> list = new List<T>();
			if (!activeInHierarchy) return list.ToArray();
			foreach (Transform t in m_transform.SelfAndDescendants())
			{
				if (!t.gameObject.activeInHierarchy) continue;
				foreach (Component c in t.gameObject.m_components) if (!c.m_destroyed && c is T) list.Add((T)(object)c);
			}
			return list.ToArray();
		}

		public static GameObject Find(string name)
		{
			foreach (GameObject g in s_all)
				if (!g.m_destroyed && g.name == name && g.activeInHierarchy) return g;
			return null;
		}

		/// <summary>Sends Awake to every behaviour of an active object in this hierarchy that has not had it.</summary>
		internal void AwakeTree()
		{
			if (m_isAsset) return;
			foreach (Transform t in m_transform.SelfAndDescendants())
			{
				if (!t.gameObject.activeInHierarchy) continue;
				foreach (Component c in t.gameObject.m_components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb != null && !mb.m_destroyed) PlayerLoopStandIn.SendAwake(mb);
				}
			}
		}

		internal override void DestroyNow()
		{
			if (m_destroyed) return;
			foreach (Transform child in m_transform.m_children.ToArray()) child.gameObject.DestroyNow();
			foreach (Component c in m_components) c.m_destroyed = true;
			if (m_transform.m_parent != null) m_transform.m_parent.m_children.Remove(m_transform);
			m_destroyed = true;
			s_all.Remove(this);
		}

		internal override Object CloneObject() { return CloneHierarchy(this); }

		/// <summary>Deep copy of a hierarchy named "(Clone)" at its root; references inside are redirected to the copies.</summary>
		internal static GameObject CloneHierarchy(GameObject src)
		{
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			GameObject copy = CopyTree(src, null, map);
			copy.name = src.name + "(Clone)";
			foreach (Object o in map.Values)
			{
				Component c = o as Component;
				if (c != null && !(c is Transform)) c.Remap(map);
			}
			return copy;
		}

		static GameObject CopyTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
		{
			bool saved = Resources.s_buildingAsset;
			Resources.s_buildingAsset = false;
			GameObject go = new GameObject(src.name);
			Resources.s_buildingAsset = saved;
			go.m_activeSelf = src.m_activeSelf;
			go.m_layer = src.m_layer;
			map[src] = go;
			map[src.m_transform] = go.m_transform;
			go.m_transform.CopyLocal(src.m_transform);
			if (parent != null) go.m_transform.SetParentInternal(parent);
			foreach (Component c in src.m_components)
			{
				if (c is Transform || c.m_destroyed) continue;
				Component nc = (Component)c.CloneObject();
				nc.Bind(go);
				go.m_components.Add(nc);
				map[c] = nc;
				MonoBehaviour mb = nc as MonoBehaviour;
				if (mb != null) PlayerLoopStandIn.s_behaviours.Add(mb);
			}
			foreach (Transform child in src.m_transform.m_children) CopyTree(child.gameObject, go.m_transform, map);
			return go;
		}
	}

	public class Component : Object
	{
		GameObject m_gameObject;
		internal void Bind(GameObject go) { m_gameObject = go; }

		public GameObject gameObject { get { return m_gameObject; } }
		public Transform transform { get { return m_gameObject.transform; } }
		internal override string GetName() { return m_gameObject != null ? m_gameObject.name : base.GetName(); }
		internal override void SetName(string value) { if (m_gameObject != null) m_gameObject.name = value; else base.SetName(value); }

		public T GetComponent<T>() { return m_gameObject.GetComponent<T>(); }
		public Component GetComponent(string type) { return m_gameObject.GetComponent(type); }
		public T[] GetComponentsInChildren<T>() { return m_gameObject.GetComponentsInChildren<T>(); }

		internal override void DestroyNow()
		{
			m_destroyed = true;
			if (m_gameObject != null) m_gameObject.m_components.Remove(this);
		}

		internal override Object CloneObject()
		{
			Component c = (Component)base.CloneObject();
			c.OnCloned();
			return c;
		}
		/// <summary>Resets per-instance engine state after a memberwise copy.</summary>
		internal virtual void OnCloned() { }

		/// <summary>Points fields that referred into the original hierarchy at their copies (as Unity's Instantiate does).</summary>
		internal void Remap(Dictionary<Object, Object> map)
		{
			for (Type t = GetType(); t != null && t != typeof(Component); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					object v = f.GetValue(this);
					Object o = v as Object;
					Object to;
					if (o != null && map.TryGetValue(o, out to)) { f.SetValue(this, to); continue; }
					Array arr = v as Array;
					// Only single Object fields and Object arrays are redirected, so a List of
					// Objects in the copy keeps pointing into the original, while Unity also
					// redirects serialized lists.
					if (arr != null && typeof(Object).IsAssignableFrom(f.FieldType.GetElementType()))
					{
						Array na = (Array)arr.Clone();
						for (int i = 0; i < na.Length; i++)
						{
							Object e = na.GetValue(i) as Object;
							if (e != null && map.TryGetValue(e, out to)) na.SetValue(to, i);
						}
						f.SetValue(this, na);
					}
				}
			}
		}
	}

	public class Transform : Component
	{
		internal Transform m_parent;
		internal readonly List<Transform> m_children = new List<Transform>();
		Vector3 m_localPosition = Vector3.zero;
		Quaternion m_localRotation = Quaternion.identity;
		Vector3 m_localScale = Vector3.one;

		internal IEnumerable<Transform> SelfAndDescendants()
		{
			yield return this;
			foreach (Transform c in m_children.ToArray())
				foreach (Transform d in c.SelfAndDescendants()) yield return d;
		}
		internal void CopyLocal(Transform src) { m_localPosition = src.m_localPosition; m_localRotation = src.m_localRotation; m_localScale = src.m_localScale; }
		internal void SetParentInternal(Transform parent)
		{
			if (m_parent != null) m_parent.m_children.Remove(this);
			m_parent = parent;
			if (parent != null) parent.m_children.Add(this);
		}
		public Transform parent { get { return m_parent; } }
		/// <summary>
		/// Local position, rotation and scale are kept, so the world placement changes. Unity's
		/// SetParent(parent) keeps the world placement instead, because worldPositionStays defaults
		/// to true.
		/// </summary>
		public void SetParent(Transform parent) { SetParentInternal(parent); }

		public Transform root { get { Transform t = this; while (t.m_parent != null) t = t.m_parent; return t; } }

		Vector3 LossyScale { get { return m_parent == null ? m_localScale : Vector3.Scale(m_parent.LossyScale, m_localScale); } }

		public Vector3 localPosition { get { return m_localPosition; } set { m_localPosition = value; } }
		public Quaternion localRotation { get { return m_localRotation; } set { m_localRotation = value; } }
		public Vector3 localScale { get { return m_localScale; } set { m_localScale = value; } }

		public Vector3 position
		{
			get { return m_parent == null ? m_localPosition : m_parent.TransformPoint(m_localPosition); }
			set { m_localPosition = m_parent == null ? value : m_parent.InverseTransformPoint(value); }
		}
		public Quaternion rotation
		{
			get { return m_parent == null ? m_localRotation : m_parent.rotation * m_localRotation; }
			set { m_localRotation = m_parent == null ? value : m_parent.rotation.Inverse() * value; }
		}
		public Vector3 up
		{
			get { return rotation * Vector3.up; }
			set { rotation = Quaternion.FromToRotation(Vector3.up, value); }
		}
		public Vector3 forward { get { return rotation * Vector3.forward; } }

		public Vector3 TransformPoint(Vector3 p) { return position + rotation * Vector3.Scale(LossyScale, p); }
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 l = rotation.Inverse() * (p - position);
			Vector3 s = LossyScale;
			return new Vector3(s.x != 0f ? l.x / s.x : 0f, s.y != 0f ? l.y / s.y : 0f, s.z != 0f ? l.z / s.z : 0f);
		}

		public void LookAt(Vector3 worldPosition) { rotation = Quaternion.LookRotation(worldPosition - position, Vector3.up); }
		/// <summary>Rotation by Euler angles in local space (Space.Self).</summary>
		public void Rotate(Vector3 eulers) { m_localRotation = m_localRotation * Quaternion.Euler(eulers); }
		/// <summary>Rotation about a local axis (Space.Self).</summary>
		public void Rotate(Vector3 axis, float angle) { m_localRotation = m_localRotation * Quaternion.AngleAxis(angle, axis); }
		public void RotateAround(Vector3 point, Vector3 axis, float angle)
		{
			Quaternion q = Quaternion.AngleAxis(angle, axis);
			position = point + q * (position - point);
			rotation = (q * rotation).Norm();
		}
	}

	public class Behaviour : Component
	{
		bool m_enabled = true;
		/// <summary>
		/// Only the flag changes here; Unity sends OnEnable or OnDisable when enabled changes.
		/// </summary>
		public bool enabled { get { return m_enabled; } set { m_enabled = value; } }
		public bool isActiveAndEnabled { get { return m_enabled && Alive(this) && gameObject.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool m_awoken, m_started;

		internal override void OnCloned() { m_awoken = false; m_started = false; }

		/// <summary>Runs the routine now up to its first yield, then each frame (see PlayerLoopStandIn).</summary>
		public Coroutine StartCoroutine(IEnumerator routine) { return PlayerLoopStandIn.StartCoroutine(this, routine); }

		/// <summary>Starts the IEnumerator method of that name (any access level), found by reflection; a missing one is reported and gives null.</summary>
		public Coroutine StartCoroutine(string methodName)
		{
			MethodInfo m = PlayerLoopStandIn.FindMethod(GetType(), methodName, 0);
			if (m == null) { PlayerLoopStandIn.Report(new MissingMethodException("Coroutine '" + methodName + "' couldn't be started!")); return null; }
			return StartCoroutine((IEnumerator)m.Invoke(this, null));
		}
	}

	/// <summary>Base of yield values.</summary>
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_seconds;
		public WaitForSeconds(float seconds) { m_seconds = seconds; }
	}

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public void Reset() { }
	}

	public class AsyncOperation : YieldInstruction
	{
		/// <summary>
		/// This is always done, with progress 1, whereas a Unity AsyncOperation reports isDone
		/// false and partial progress until its work finishes.
		/// </summary>
		internal bool m_done = true;
		public bool isDone { get { return m_done; } }
		public float progress { get { return m_done ? 1f : 0f; } }
	}
}

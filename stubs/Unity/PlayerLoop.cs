// Stand-in for Unity's engine (the player loop). Unity itself calls the scripts; here the player program
// (or a test) does, through the static class UnityEngine.PlayerLoopStandIn:
//   PlayerLoopStandIn.Frame()                 one frame: Awake (for objects not yet awake), Start (once, before
//                                             a behaviour's first Update), Update, coroutines, LateUpdate,
//                                             end-of-frame Destroy, OnPreRender, then FrameCapture records what
//                                             the cameras see; Time advances by PlayerLoopStandIn.DeltaTime.
//   PlayerLoopStandIn.ApplicationPause(bool) / ApplicationFocus(bool) / ApplicationQuit()
//                                             send OnApplicationPause / OnApplicationFocus / OnApplicationQuit.
//   PlayerLoopStandIn.Reset()                 forgets every object, coroutine, input and the clock.
//   PlayerLoopStandIn.Errors                  exceptions thrown by scripts (Unity logs them and goes on; so
//                                             does this loop, writing each to stderr).
// Messages are found by reflection, private methods included; one that returns IEnumerator runs as a coroutine.
// As in Unity, AddComponent / Instantiate / SetActive(true) send Awake at once to behaviours on active objects:
// to set a component's fields before its Awake (as a scene would), add it to an inactive GameObject, set the
// fields, then SetActive(true). A coroutine stops when its object is destroyed or deactivated.
// Coroutines accept yield null / any number (next frame), WaitForSeconds, a nested IEnumerator or Coroutine
// (waits for it), a CustomYieldInstruction such as WWW, and an AsyncOperation.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_owner;
		internal IEnumerator m_routine;
		internal bool m_done, m_hasWait;
		internal object m_wait;
		internal int m_waitFrame;
		internal float m_waitUntil;
		internal Coroutine m_waiter;
	}

	public static class PlayerLoopStandIn
	{
		internal static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
		internal static readonly List<Object> s_pendingDestroy = new List<Object>();
		internal static readonly List<KeyValuePair<Object, float>> s_timedDestroy = new List<KeyValuePair<Object, float>>();
		static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
		static readonly Dictionary<string, MethodInfo> s_methods = new Dictionary<string, MethodInfo>();

		/// <summary>Seconds per frame used by Frame() (default 1/60).</summary>
		public static float DeltaTime = 1f / 60f;
		/// <summary>Exceptions thrown by script code during messages and coroutines, oldest first.</summary>
		public static readonly List<Exception> Errors = new List<Exception>();

		/// <summary>Runs one frame.</summary>
		public static void Frame()
		{
			Time.Advance(DeltaTime);
			foreach (MonoBehaviour mb in s_behaviours.ToArray())
				if (Object.Alive(mb) && mb.gameObject.activeInHierarchy) SendAwake(mb);
			RunStarts();
			foreach (MonoBehaviour mb in s_behaviours.ToArray())
				if (mb.m_started && mb.isActiveAndEnabled) Send(mb, "Update");
			RunCoroutines();
			foreach (MonoBehaviour mb in s_behaviours.ToArray())
				if (mb.m_started && mb.isActiveAndEnabled) Send(mb, "LateUpdate");
			ParticleSystem.Tick(Time.deltaTime);
			DestroyPending();
			foreach (MonoBehaviour mb in s_behaviours.ToArray())
				if (mb.isActiveAndEnabled && mb.GetComponent<Camera>() != null) Send(mb, "OnPreRender");
			FrameCapture.Capture();
			Input.EndFrame();
		}

		public static void ApplicationPause(bool pause) { Broadcast("OnApplicationPause", pause); }
		public static void ApplicationFocus(bool focus) { Broadcast("OnApplicationFocus", focus); }
		public static void ApplicationQuit() { Broadcast("OnApplicationQuit", null); }

		/// <summary>Forgets every object, coroutine, loaded asset, recorded output and input; the clock starts again.</summary>
		public static void Reset()
		{
			foreach (GameObject g in GameObject.s_all.ToArray()) g.DestroyNow();
			GameObject.s_all.Clear();
			s_behaviours.Clear();
			s_pendingDestroy.Clear();
			s_timedDestroy.Clear();
			s_coroutines.Clear();
			Errors.Clear();
			Time.ResetClock();
			Input.ResetAll();
			Resources.ClearCache();
			ParticleSystem.s_all.Clear();
			FrameCapture.Clear();
			Application.ResetRecords();
			Handheld.ResetRecords();
		}

		static void Broadcast(string message, object arg)
		{
			foreach (MonoBehaviour mb in s_behaviours.ToArray())
				if (Object.Alive(mb) && mb.gameObject.activeInHierarchy) Send(mb, message, arg);
		}

		static void RunStarts()
		{
			bool again = true;
			while (again)
			{
				again = false;
				foreach (MonoBehaviour mb in s_behaviours.ToArray())
				{
					if (mb.m_started || !mb.m_awoken || !mb.isActiveAndEnabled) continue;
					mb.m_started = true;
					Send(mb, "Start");
					again = true;
				}
			}
		}

		static void DestroyPending()
		{
			foreach (KeyValuePair<Object, float> d in s_timedDestroy) if (d.Value <= Time.time) s_pendingDestroy.Add(d.Key);
			s_timedDestroy.RemoveAll(d => d.Value <= Time.time);
			while (s_pendingDestroy.Count > 0)
			{
				Object[] list = s_pendingDestroy.ToArray();
				s_pendingDestroy.Clear();
				foreach (Object o in list) o.DestroyNow();
			}
			s_behaviours.RemoveAll(mb => mb.m_destroyed);
		}

		internal static void SendAwake(MonoBehaviour mb)
		{
			if (mb.m_awoken) return;
			mb.m_awoken = true;
			Send(mb, "Awake");
		}

		internal static MethodInfo FindMethod(Type type, string name, int argCount)
		{
			string key = type.FullName + "::" + name + "/" + argCount;
			MethodInfo found;
			if (s_methods.TryGetValue(key, out found)) return found;
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && m.GetParameters().Length == argCount && !m.IsGenericMethodDefinition) { found = m; break; }
			s_methods[key] = found;
			return found;
		}

		static void Send(MonoBehaviour mb, string message, object arg = null)
		{
			int argCount = arg == null ? 0 : 1;
			MethodInfo m = FindMethod(mb.GetType(), message, argCount);
			if (m == null) return;
			object result;
			try { result = m.Invoke(mb, argCount == 0 ? null : new object[] { arg }); }
			catch (TargetInvocationException e) { Report(e.InnerException ?? e); return; }
			IEnumerator routine = result as IEnumerator;
			if (routine != null) StartCoroutine(mb, routine);
		}

		internal static void Report(Exception e)
		{
			Errors.Add(e);
			Debug.LogException(e);
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine == null) throw new NullReferenceException("routine is null");
			Coroutine c = new Coroutine { m_owner = owner, m_routine = routine };
			s_coroutines.Add(c);
			Step(c);
			return c;
		}

		static void RunCoroutines()
		{
			foreach (Coroutine c in s_coroutines.ToArray()) Step(c);
			s_coroutines.RemoveAll(c => c.m_done);
		}

		/// <summary>Resumes the coroutine as long as what it waits for is over.</summary>
		static void Step(Coroutine c)
		{
			while (!c.m_done)
			{
				if (!Object.Alive(c.m_owner) || !c.m_owner.gameObject.activeInHierarchy) { Finish(c); return; }
				if (c.m_hasWait && !WaitOver(c)) return;
				bool more;
				try { more = c.m_routine.MoveNext(); }
				catch (Exception e) { Report(e); Finish(c); return; }
				if (!more) { Finish(c); return; }
				object cur = c.m_routine.Current;
				IEnumerator nested = cur as IEnumerator;
				if (nested != null && !(cur is CustomYieldInstruction)) cur = StartCoroutine(c.m_owner, nested);
				Coroutine child = cur as Coroutine;
				if (child != null) child.m_waiter = c;
				WaitForSeconds ws = cur as WaitForSeconds;
				if (ws != null) c.m_waitUntil = Time.time + ws.m_seconds;
				c.m_wait = cur;
				c.m_waitFrame = Time.frameCount;
				c.m_hasWait = true;
			}
		}

		static bool WaitOver(Coroutine c)
		{
			object w = c.m_wait;
			if (w is Coroutine) return ((Coroutine)w).m_done;
			if (w is CustomYieldInstruction) return !((CustomYieldInstruction)w).keepWaiting;
			if (w is AsyncOperation) return ((AsyncOperation)w).isDone;
			if (w is WaitForSeconds) return Time.time >= c.m_waitUntil;
			return Time.frameCount > c.m_waitFrame;
		}

		static void Finish(Coroutine c)
		{
			c.m_done = true;
			Coroutine waiter = c.m_waiter;
			c.m_waiter = null;
			if (waiter != null && !waiter.m_done && waiter.m_wait == c) Step(waiter);
		}
	}
}

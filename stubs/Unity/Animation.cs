// Stand-in for Unity's engine (animation and particles): Animator, AnimatorStateInfo, RuntimeAnimatorController,
// ParticleSystem. No clips are played: the Animator keeps the parameters and state it is given; a
// ParticleSystem keeps play/pause state and a clock that the player loop advances.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum AnimatorCullingMode { AlwaysAnimate = 0, CullUpdateTransforms = 1, CullCompletely = 2 }

	/// <summary>A controller asset; a placeholder file may list "state seconds" lines giving clip lengths.</summary>
	public class RuntimeAnimatorController : Object
	{
		internal float m_defaultLength = 1f;
	}

	public struct AnimatorStateInfo
	{
		internal float m_length;
		internal int m_hash;
		public float length { get { return m_length; } }
		public int fullPathHash { get { return m_hash; } }
	}

	public class Animator : Behaviour
	{
		Dictionary<string, bool> m_bools = new Dictionary<string, bool>();
		HashSet<string> m_triggers = new HashSet<string>();
		int m_stateHash;
		float m_stateTime;

		public RuntimeAnimatorController runtimeAnimatorController { get; set; }
		public float speed { get; set; } = 1f;
		public AnimatorCullingMode cullingMode { get; set; }

		public void SetBool(string name, bool value) { m_bools[name] = value; }
		public bool GetBool(string name) { bool v; return m_bools.TryGetValue(name, out v) && v; }
		public void SetTrigger(string name) { m_triggers.Add(name); }
		public void PlayInFixedTime(int stateNameHash, int layer, float fixedTime) { m_stateHash = stateNameHash; m_stateTime = fixedTime; }
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			RuntimeAnimatorController c = runtimeAnimatorController;
			return new AnimatorStateInfo { m_length = c != null ? c.m_defaultLength : 0f, m_hash = m_stateHash };
		}
		internal override void OnCloned() { m_bools = new Dictionary<string, bool>(m_bools); m_triggers = new HashSet<string>(m_triggers); }
	}

	public class ParticleSystem : Component
	{
		internal static readonly List<ParticleSystem> s_all = new List<ParticleSystem>();
		bool m_playing = true, m_paused;
		float m_time;

		public ParticleSystem() { s_all.Add(this); }
		internal override void OnCloned() { s_all.Add(this); }

		/// <summary>Seconds one cycle lasts (Unity's default 5); a system stops when its time passes it.</summary>
		public float duration { get; set; } = 5f;
		public float time { get { return m_time; } set { m_time = value; } }
		[Obsolete] public float playbackSpeed { get; set; } = 1f;
		[Obsolete] public float startSize { get; set; } = 1f;
		[Obsolete] public Color startColor { get; set; } = Color.white;

		public void Play() { if (!m_playing) m_time = 0f; m_playing = true; m_paused = false; }
		public void Pause() { m_paused = true; }
		public bool IsAlive() { return m_playing; }

		internal static void Tick(float dt)
		{
			s_all.RemoveAll(p => p.m_destroyed);
			foreach (ParticleSystem p in s_all.ToArray())
			{
				if (!p.m_playing || p.m_paused || p.gameObject == null || p.gameObject.m_isAsset || !p.gameObject.activeInHierarchy) continue;
				p.m_time += dt * p.playbackSpeed;
				if (p.m_time >= p.duration) { p.m_time = p.duration; p.m_playing = false; }
			}
		}
	}
}

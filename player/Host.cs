// The host: plays Unity's part for the game. It creates what the scene would hold (the main camera,
// "camera 1" with its image effects, "Particle2", the touch particle with its effect prefab and the gameSystem object), then runs
// the engine stand-in's player loop one frame at a time, feeding taps and keys.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityStandardAssets.ImageEffects;

public sealed class Host
{
	public readonly gameSystem Game;
	public int FrameNo { get; private set; }
	readonly List<(int frame, Action act)> script = new List<(int, Action)>();

	public Host(string dataDir = null, string saveDir = null)
	{
		PlayerLoopStandIn.Reset();
		Resources.DataPath = dataDir ?? Path.Combine(AppContext.BaseDirectory, "Resources");
		saveDir = saveDir ?? Path.Combine(Directory.GetCurrentDirectory(), "saves");
		Binding.mem_path = saveDir.EndsWith("/") ? saveDir : saveDir + "/";
		Screen.SetResolution(960, 640, false);

		GameObject main = new GameObject("Main Camera");
		Camera mainCam = main.AddComponent<Camera>();
		GameObject cam1 = new GameObject("camera 1");
		cam1.AddComponent<Camera>();
		cam1.AddComponent<Twirl>().enabled = false;
		cam1.AddComponent<Vortex>().enabled = false;
		cam1.AddComponent<Bloom>().enabled = false;
		cam1.AddComponent<SepiaTone>().enabled = false;
		cam1.AddComponent<VignetteAndChromaticAberration>().enabled = false;
		new GameObject("Particle2").AddComponent<ParticleScript2>();
		Glb.Wk.touch_particle = new GameObject("TouchParticle").AddComponent<ParticleScript2>();
		Glb.Wk.touch_particle.touch_effect = Resources.Load<GameObject>("touch_effect");

		// As in a scene, the inspector field is set before Awake runs.
		GameObject sys = new GameObject("gameSystem");
		sys.SetActive(false);
		Game = sys.AddComponent<gameSystem>();
		Game.camera = mainCam;
		sys.SetActive(true);
	}

	/// <summary>The game's phase (gamPha).</summary>
	public int Phase => Game.gameLibWork.gamPha;

	/// <summary>Taps logical (x, y) of the 960x640 layout: finger down at frame `at`, lifted five frames later
	/// (a short finger tap; the game skips input on up to four frames after some screen changes).</summary>
	public void TapAt(int at, float x, float y)
	{
		Vector2 p = new Vector2(x, 640 - y);
		script.Add((at, () => Input.SetTouches(new Touch { fingerId = 0, position = p, phase = TouchPhase.Began })));
		for (int i = 1; i < 5; i++)
			script.Add((at + i, () => Input.SetTouches(new Touch { fingerId = 0, position = p, phase = TouchPhase.Stationary })));
		script.Add((at + 5, () => Input.SetTouches(new Touch { fingerId = 0, position = p, phase = TouchPhase.Ended })));
		script.Add((at + 6, () => Input.SetTouches()));
	}

	/// <summary>Holds a key from frame `at` for `hold` frames.</summary>
	public void KeyAt(int at, KeyCode key, int hold = 1)
	{
		script.Add((at, () => Input.SetKey(key, true)));
		script.Add((at + hold, () => Input.SetKey(key, false)));
	}

	/// <summary>Types `text` at frame `at` into the focused input field, as a keyboard would ('\b' is Backspace; the Return key ends the edit).</summary>
	public void TypeAt(int at, string text)
	{
		script.Add((at, () => UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject?.GetComponent<UnityEngine.UI.InputField>()?.Type(text)));
	}

	/// <summary>Runs one frame of the player loop, applying the input due at this frame first.</summary>
	public void Frame()
	{
		foreach (var s in script.Where(s => s.frame == FrameNo).ToList()) s.act();
		PlayerLoopStandIn.Frame();
		FrameNo++;
	}

	public void Run(int frames) { for (int i = 0; i < frames; i++) Frame(); }

	/// <summary>Taps (x, y) now and runs until the tap is released and `after` more frames passed.</summary>
	public void Tap(float x, float y, int after = 10) { TapAt(FrameNo, x, y); Run(7 + after); }

	/// <summary>Runs frames until `until` holds or `max` frames passed; returns whether it held.</summary>
	public bool RunUntil(Func<bool> until, int max = 600)
	{
		for (int i = 0; i < max; i++) { if (until()) return true; Frame(); }
		return until();
	}

	public List<string> Strings => FrameCapture.Strings.Select(s => s.Text).ToList();
	public List<string> Textures => FrameCapture.TextureNames.ToList();

	/// <summary>Where a drawn string containing `text` is (its centre), or null.</summary>
	public Vector2? Find(string text)
	{
		var s = FrameCapture.Strings.FirstOrDefault(d => d.Text == text) ?? FrameCapture.Strings.FirstOrDefault(d => d.Text.Contains(text));
		if (s == null) return null;
		// Full-width characters are as wide as the line is high, the others half as wide.
		float w = s.Text.Sum(c => c < 0x100 ? s.Height / 2 : s.Height);
		return new Vector2(s.X + w / 2, s.Y + s.Height / 2);
	}

	public string Report()
	{
		string r = $"frame {FrameNo} gamPha {Phase}\n  strings: {string.Join(" | ", Strings.Distinct())}\n  textures: {string.Join(", ", Textures)}";
		var fx = TouchEffects;
		return fx.Length == 0 ? r : r + $"\n  touch effects: {fx.Length}, last at ({fx[^1].position.x}, {fx[^1].position.y})";
	}

	/// <summary>The touch effects the touch particle spawned that are still in the scene, oldest first.</summary>
	public Transform[] TouchEffects => UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.name == "touch_effect(Clone)").ToArray();
}

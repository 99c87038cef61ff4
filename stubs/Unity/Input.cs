// Stand-in for Unity's engine (input): Input, Touch, TouchPhase, KeyCode (Unity's numeric values).
// The player program feeds the state before each PlayerLoopStandIn.Frame():
//   Input.SetKey(KeyCode, bool held)            keyboard; GetKeyDown/GetKeyUp report the change for one frame
//   Input.SetMouse(Vector3 position, bool held) mouse position (pixels, origin bottom-left) and button 0
//   Input.SetMouseButton(int button, bool held)
//   Input.SetTouches(params Touch[] touches)    the touches of the coming frames (position in pixels, origin
//                                               bottom-left as in Unity; phase; fingerId)
//   Input.SetAxis(string name, float value) / Input.SetButton(string name, bool held)
// "Down"/"Up" compare with the state at the end of the previous frame.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Delete = 127,
		UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
		Insert = 277, Home = 278, End = 279, PageUp = 280, PageDown = 281,
		F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
		RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306, RightAlt = 307, LeftAlt = 308,
		Menu = 319,
		Mouse0 = 323, Mouse1, Mouse2,
		JoystickButton0 = 330, JoystickButton1, JoystickButton2, JoystickButton3, JoystickButton4, JoystickButton5,
		JoystickButton6, JoystickButton7, JoystickButton8, JoystickButton9, JoystickButton10, JoystickButton11,
	}

	public static class Input
	{
		static readonly HashSet<KeyCode> s_keys = new HashSet<KeyCode>(), s_prevKeys = new HashSet<KeyCode>();
		static readonly bool[] s_mouse = new bool[3], s_prevMouse = new bool[3];
		static readonly Dictionary<string, float> s_axes = new Dictionary<string, float>();
		static readonly HashSet<string> s_buttons = new HashSet<string>(), s_prevButtons = new HashSet<string>();
		static Touch[] s_touches = new Touch[0];
		static Vector3 s_mousePosition;

		// ---- fed by the player ----
		public static void SetKey(KeyCode key, bool held) { if (held) s_keys.Add(key); else s_keys.Remove(key); }
		public static void SetMouse(Vector3 position, bool held) { s_mousePosition = position; s_mouse[0] = held; }
		public static void SetMouseButton(int button, bool held) { s_mouse[button] = held; }
		public static void SetTouches(params Touch[] touches) { s_touches = touches == null ? new Touch[0] : (Touch[])touches.Clone(); }
		public static void SetAxis(string axisName, float value) { s_axes[axisName] = value; }
		public static void SetButton(string buttonName, bool held) { if (held) s_buttons.Add(buttonName); else s_buttons.Remove(buttonName); }

		internal static void EndFrame()
		{
			s_prevKeys.Clear(); s_prevKeys.UnionWith(s_keys);
			Array.Copy(s_mouse, s_prevMouse, s_mouse.Length);
			s_prevButtons.Clear(); s_prevButtons.UnionWith(s_buttons);
		}
		internal static void ResetAll()
		{
			s_keys.Clear(); s_prevKeys.Clear(); s_axes.Clear(); s_buttons.Clear(); s_prevButtons.Clear();
			Array.Clear(s_mouse, 0, 3); Array.Clear(s_prevMouse, 0, 3);
			s_touches = new Touch[0]; s_mousePosition = Vector3.zero;
		}

		// ---- read by the game ----
		public static bool GetKey(KeyCode key) { return s_keys.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return s_keys.Contains(key) && !s_prevKeys.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return !s_keys.Contains(key) && s_prevKeys.Contains(key); }

		public static bool GetMouseButton(int button) { return s_mouse[button]; }
		public static bool GetMouseButtonDown(int button) { return s_mouse[button] && !s_prevMouse[button]; }
		public static bool GetMouseButtonUp(int button) { return !s_mouse[button] && s_prevMouse[button]; }
		public static Vector3 mousePosition { get { return s_mousePosition; } }

		public static int touchCount { get { return s_touches.Length; } }
		public static Touch GetTouch(int index)
		{
			if (index < 0 || index >= s_touches.Length) throw new ArgumentException("Index out of bounds.");
			return s_touches[index];
		}

		public static float GetAxisRaw(string axisName) { float v; return s_axes.TryGetValue(axisName, out v) ? v : 0f; }
		public static bool GetButton(string buttonName) { return s_buttons.Contains(buttonName); }
		public static bool GetButtonDown(string buttonName) { return s_buttons.Contains(buttonName) && !s_prevButtons.Contains(buttonName); }
		public static bool GetButtonUp(string buttonName) { return !s_buttons.Contains(buttonName) && s_prevButtons.Contains(buttonName); }
	}
}

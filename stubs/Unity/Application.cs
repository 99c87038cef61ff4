// Stand-in for Unity's engine (time, application, screen, device): Time, Application, RuntimePlatform, Screen,
// SystemInfo, Handheld. The platform is a desktop player; Quit, OpenURL, Vibrate and PlayFullScreenMovie are
// only recorded (Application.QuitRequested, Application.OpenedUrls, Handheld.VibrateCount, Handheld.Movies).
// Time is the loop's clock: each PlayerLoopStandIn.Frame() advances time and realtimeSinceStartup by
// deltaTime, so a headless run behaves as if it ran in real time.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11,
		LinuxPlayer = 13, LinuxEditor = 16,
	}

	public static class Time
	{
		static float s_time, s_delta;
		static int s_frame;
		public static float deltaTime { get { return s_delta; } }
		public static float time { get { return s_time; } }
		public static float realtimeSinceStartup { get { return s_time; } }
		public static int frameCount { get { return s_frame; } }
		internal static void Advance(float dt) { s_delta = dt; s_time += dt; s_frame++; }
		internal static void ResetClock() { s_time = 0f; s_delta = 0f; s_frame = 0; }
	}

	public static class Application
	{
		public static RuntimePlatform platform { get { return RuntimePlatform.WindowsPlayer; } }
		public static int targetFrameRate { get; set; } = -1;
		/// <summary>Set by Quit(); the player program ends its run when it sees it.</summary>
		public static bool QuitRequested { get; private set; }
		public static readonly List<string> OpenedUrls = new List<string>();
		public static void Quit() { QuitRequested = true; }
		public static void OpenURL(string url) { OpenedUrls.Add(url); }
		internal static void ResetRecords() { QuitRequested = false; OpenedUrls.Clear(); }
	}

	public static class Screen
	{
		static int s_width = 960, s_height = 640;
		public static int width { get { return s_width; } }
		public static int height { get { return s_height; } }
		/// <summary>Sets the size the player's window has (default 960x640).</summary>
		public static void SetResolution(int width, int height, bool fullscreen) { s_width = width; s_height = height; }
	}

	public static class SystemInfo
	{
		public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
		public static string graphicsDeviceName { get { return "Null Device"; } }
	}

	public enum FullScreenMovieControlMode { Full = 0, Minimal = 1, CancelOnInput = 2, Hidden = 3 }
	public enum FullScreenMovieScalingMode { None = 0, AspectFit = 1, AspectFill = 2, Fill = 3 }

	public static class Handheld
	{
		public static int VibrateCount { get; private set; }
		public static readonly List<string> Movies = new List<string>();
		public static void Vibrate() { VibrateCount++; }
		public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode)
		{
			Movies.Add(path);
			return true;
		}
		internal static void ResetRecords() { VibrateCount = 0; Movies.Clear(); }
	}
}

// Stand-in for the device's outside services behind GSYS and the share / reward screens: Google Play Games
// sign-in and achievements (what GSYS.gpg_* hands on to), the native web view (GSYS.webViewReq / webViewExit /
// webViewPageUp / webViewPageDown, and the agreement page of GSYS.eulaView), posting to a social network (the
// twitter_* state machine) and the reward service (the reward_* state machine). None of these services exists
// here: this file answers as a device without them and records what was asked, so a run can show it.
//
// API (all static, global namespace):
//   SignIn.Authenticate()              -> false: signing in is refused (no sign-in service). Counts Attempts.
//   SignIn.IsSignedIn                  false, always.     SignIn.SignOut(): recorded (SignOuts), no effect.
//   SignIn.Attempts, SignIn.SignOuts   counters.
//   Achievements.Report(id, percent)   records (id, percent) in Achievements.Reported (percent defaults to 100).
//   Achievements.Show()                no achievement screen here; counts Achievements.ShowCount.
//   WebView.Open(url, l, t, r, b)      opens the (invisible) view with margins in pixels: IsOpen = true,
//                                      CurrentUrl/Margins set, url added to WebView.Opened.
//   WebView.Close()                    IsOpen = false.
//   WebView.PageUp() / PageDown()      scroll by a page while open: WebView.Page -1 / +1 (not below 0).
//   WebView.Show(url)                  a full-screen page the user closes himself (the agreement text): only
//                                      recorded in WebView.Opened; no view stays open.
//   Share.Post(text)                   -> false: no share service; the text is recorded in Share.Posted.
//   Reward.Request(what)               -> false: no reward service; `what` is recorded in Reward.Requested.
using System.Collections.Generic;

public static class SignIn
{
	public static int Attempts, SignOuts;
	public static bool IsSignedIn { get { return false; } }

	/// <summary>Signing in is refused: there is no sign-in service.</summary>
	public static bool Authenticate() { Attempts++; return false; }
	public static void SignOut() { SignOuts++; }
}

public static class Achievements
{
	public static readonly List<KeyValuePair<string, float>> Reported = new List<KeyValuePair<string, float>>();
	public static int ShowCount;

	public static void Report(string id, float percent = 100f) { Reported.Add(new KeyValuePair<string, float>(id, percent)); }
	public static void Show() { ShowCount++; }
}

public static class WebView
{
	public static readonly List<string> Opened = new List<string>();
	public static bool IsOpen;
	public static string CurrentUrl;
	/// <summary>Left, top, right, bottom margins of the open view, in device pixels.</summary>
	public static int[] Margins = new int[4];
	public static int Page;

	public static void Open(string url, int marginLeft, int marginTop, int marginRight, int marginBottom)
	{
		Opened.Add(url);
		IsOpen = true;
		CurrentUrl = url;
		Margins = new int[] { marginLeft, marginTop, marginRight, marginBottom };
		Page = 0;
	}

	public static void Close() { IsOpen = false; }

	public static void PageUp() { if (IsOpen && Page > 0) Page--; }
	public static void PageDown() { if (IsOpen) Page++; }

	/// <summary>A full-screen page the user closes himself: recorded only.</summary>
	public static void Show(string url) { Opened.Add(url); }
}

public static class Share
{
	public static readonly List<string> Posted = new List<string>();

	/// <summary>No share service: records the text and answers false.</summary>
	public static bool Post(string text) { Posted.Add(text); return false; }
}

public static class Reward
{
	public static readonly List<string> Requested = new List<string>();

	/// <summary>No reward service: records the request and answers false.</summary>
	public static bool Request(string what) { Requested.Add(what); return false; }
}

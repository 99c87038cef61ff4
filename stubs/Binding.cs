// Stand-in for `Binding`, the native device plugin bridge the game calls (billing "priritec" points, crack
// check, Xperia Play check, network check, browser, inquiry form, news banner, push notifications (GCM),
// version / model / package name, and the app's writable folder `mem_path`). There is no device plugin here.
//
// What it answers (members and signatures as the callers in src/ use them):
//   billing      priritec_point_dialog() finishes at once (-1); user_priritec_point_add_get() reports 0 points
//                added: buying never adds points. Only a test may set `paid` (and `paid_points`); nothing
//                outside the tests sets it.
//   checks       crack_chk() 0 = not cracked; netWorkCheck() false = no network; xplay_chk()/xplay_key_chk()
//                0 = no controller.
//   settings     mem_path: a real writable folder ending in '/' (the player sets it; setting it creates the
//                folder and adds the '/'); package_name, model_name, ver_str: plain values.
//   records      jump_web_page2, otoiawase_req, news_req/news_release, gcm_*, user_priritec_point_update and
//                the billing calls are recorded in `requests` (one line each, oldest first) and in the
//                fields below, so a run can show what was asked. gcm_stat_get() returns the state last set
//                by gcm_add (true) / gcm_delete (false).
//   exe_plugin_init/end: no-ops.
using System.Collections.Generic;
using System.IO;

public static class Binding
{
	// ---- settings (the player / a test sets these) ----
	static string s_mem_path;

	/// <summary>Writable folder for saves and bundles, always ending in '/'. Setting it creates the folder.
	/// Until the player sets it, a folder "game_mem" under the system temp folder.</summary>
	public static string mem_path
	{
		get
		{
			if (s_mem_path == null) mem_path = Path.Combine(Path.GetTempPath(), "game_mem");
			return s_mem_path;
		}
		set
		{
			string p = value.Replace('\\', '/');
			if (!p.EndsWith("/")) p += "/";
			Directory.CreateDirectory(p);
			s_mem_path = p;
		}
	}

	/// <summary>Application id (used for the store page URL).</summary>
	public static string package_name = "jp.example.rpg";
	/// <summary>Value of model_name_get().</summary>
	public static string model_name = "PC";
	/// <summary>Value of ver_str_get().</summary>
	public static string ver_str = "1.0.0";

	// ---- billing: unpaid unless a test says otherwise ----
	/// <summary>False: no purchase is ever paid. Only a test may set it to true.</summary>
	public static bool paid = false;
	/// <summary>Points a paid purchase adds (read only while `paid` is true).</summary>
	public static int paid_points = 0;

	// ---- records ----
	/// <summary>Every recorded call, oldest first, e.g. "jump_web_page2 http://a http://b".</summary>
	public static readonly List<string> requests = new List<string>();
	/// <summary>Open billing sessions (plugin_init / plugin_reset add one, plugin_end closes one).</summary>
	public static int priritec_session;
	public static int priritec_point_max;
	/// <summary>Balance last reported by the game through user_priritec_point_update.</summary>
	public static int priritec_point_reported;
	/// <summary>Purchases asked for (priritec_point_buy) and balance checks (priritec_point_chk).</summary>
	public static int priritec_buy_count, priritec_chk_count;
	public static string last_web_url, last_web_err_url, otoiawase_app_id;
	public static bool news_shown;
	public static int news_x, news_y;
	public static bool gcm_started, gcm_stat;
	public static int gcm_alarm_count;

	static int s_points_pending;   // points the last finished dialog adds (0 unless paid)

	static void Record(string line) { requests.Add(line); }

	public static void exe_plugin_init() { }
	public static void exe_plugin_end() { }

	public static void priritec_plugin_init() { priritec_session++; }
	public static void priritec_plugin_reset() { priritec_session++; }
	public static void priritec_plugin_end() { if (priritec_session > 0) priritec_session--; }

	public static void priritec_point_max_set(int max) { priritec_point_max = max; Record("priritec_point_max_set " + max); }

	public static void priritec_point_buy()
	{
		priritec_buy_count++;
		s_points_pending = paid ? paid_points : 0;
		Record("priritec_point_buy" + (paid ? " paid" : " unpaid"));
	}

	public static void priritec_point_chk()
	{
		priritec_chk_count++;
		s_points_pending = 0;
		Record("priritec_point_chk");
	}

	/// <summary>-1 = the dialog has finished (no dialog is shown here).</summary>
	public static int priritec_point_dialog() { return -1; }

	/// <summary>Points added by the finished dialog: 0 unless a test set `paid`.</summary>
	public static int user_priritec_point_add_get()
	{
		int n = s_points_pending;
		s_points_pending = 0;
		return n;
	}

	public static void user_priritec_point_update(int points) { priritec_point_reported = points; Record("user_priritec_point_update " + points); }

	/// <summary>0 = not cracked.</summary>
	public static int crack_chk() { return 0; }
	/// <summary>0 = no Xperia Play controller.</summary>
	public static int xplay_chk() { return 0; }
	public static int xplay_key_chk() { return 0; }
	/// <summary>No network here.</summary>
	public static bool netWorkCheck() { return false; }

	/// <summary>Records the page; no browser is opened here, so it answers -1.</summary>
	public static int jump_web_page2(string url, string errUrl)
	{
		last_web_url = url;
		last_web_err_url = errUrl;
		Record("jump_web_page2 " + url + " " + errUrl);
		return -1;
	}

	public static void otoiawase_req(string appId) { otoiawase_app_id = appId; Record("otoiawase_req " + appId); }

	public static void news_req(int x, int y) { news_shown = true; news_x = x; news_y = y; Record("news_req " + x + " " + y); }
	public static void news_release() { news_shown = false; Record("news_release"); }

	public static void gcm_start() { gcm_started = true; Record("gcm_start"); }
	public static void gcm_add() { gcm_stat = true; Record("gcm_add"); }
	public static void gcm_delete() { gcm_stat = false; Record("gcm_delete"); }
	public static void gcm_alarm() { gcm_alarm_count++; Record("gcm_alarm"); }
	/// <summary>Push opt-in state last set by gcm_add / gcm_delete (false at first).</summary>
	public static bool gcm_stat_get() { return gcm_stat; }

	public static string ver_str_get() { return ver_str; }
	public static string model_name_get() { return model_name; }
}

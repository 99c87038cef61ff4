// Stand-in for the sound driver library `Slb` (namespace; `Slb.SndDrv`, `Slb.AudioTable`). There is no audio
// device and no sound data here: the driver keeps the state a real one would, so what the game reads back
// (last_snd_no) and what a run or test inspects is right.
//
// Channels (from the callers): 0 = music (AudioTable.CH_BGM; bgm_req, se_stop(0)), 1 = sound effects,
// 3 = jingle (fanfares such as the item-get sound, scr_snd_req tracks 2+). A jingle holds the music until it
// ends; jingle_play_chk ends it after `jingle_time` seconds and lets the music go on. Other sound effects end
// after `se_time` seconds. Time is counted by snd_drv_ctrl (once per frame, UnityEngine.Time.deltaTime).
//
// State a run / test can read (or set):
//   SndDrv.bgm_no          music playing now (-1 none); SndDrv.bgm_hold true while a jingle holds it
//   SndDrv.last_snd_no     number of the last music requested (-1 before any)
//   SndDrv.ch_snd_no[ch]   sound on each channel (-1 none; [0] mirrors bgm_no)
//   SndDrv.bgm_vol, se_vol, voice_vol   volumes 0..1 from vol_set (-1 there keeps a value)
//   SndDrv.jingle_time, se_time         settings: seconds a jingle / sound effect lasts
//   SndDrv.req_count       number of bgm_req + se_req calls
using UnityEngine;

namespace Slb
{
	public static class AudioTable
	{
		/// <summary>Music channel.</summary>
		public const int CH_BGM = 0;
	}

	public static class SndDrv
	{
		const int CH_JINGLE = 3;
		const int CH_MAX = 4;

		public static int last_snd_no = -1;
		public static int bgm_no = -1;
		public static bool bgm_hold;
		public static readonly int[] ch_snd_no = { -1, -1, -1, -1 };
		public static float bgm_vol = 1f, se_vol = 1f, voice_vol = 1f;
		public static float jingle_time = 3f;
		public static float se_time = 1f;
		public static int req_count;

		static readonly float[] s_ch_left = new float[CH_MAX];   // seconds left per channel

		/// <summary>Once per frame: counts down the sounds on channels 1.. ; an ended sound effect frees its
		/// channel. A jingle is ended by jingle_play_chk.</summary>
		public static void snd_drv_ctrl()
		{
			float dt = Time.deltaTime;
			for (int ch = 1; ch < CH_MAX; ch++)
			{
				if (ch_snd_no[ch] < 0) continue;
				s_ch_left[ch] -= dt;
				if (s_ch_left[ch] <= 0f && ch != CH_JINGLE) ch_snd_no[ch] = -1;
			}
		}

		/// <summary>Plays music `no` (looping); a negative number stops the music.</summary>
		public static void bgm_req(int no)
		{
			req_count++;
			if (no < 0) { se_stop(AudioTable.CH_BGM); return; }
			bgm_no = no;
			ch_snd_no[AudioTable.CH_BGM] = no;
			last_snd_no = no;
		}

		/// <summary>Plays sound `no` on channel `ch` (CH_BGM = music, 3 = jingle).</summary>
		public static void se_req(int no, int ch)
		{
			if (ch == AudioTable.CH_BGM) { bgm_req(no); return; }
			if (ch < 0 || ch >= CH_MAX) return;
			req_count++;
			ch_snd_no[ch] = no;
			if (ch == CH_JINGLE)
			{
				s_ch_left[ch] = jingle_time;
				bgm_hold = true;
			}
			else
			{
				s_ch_left[ch] = se_time;
			}
		}

		/// <summary>Stops channel `ch` (CH_BGM = the music; last_snd_no is kept).</summary>
		public static void se_stop(int ch)
		{
			if (ch < 0 || ch >= CH_MAX) return;
			ch_snd_no[ch] = -1;
			s_ch_left[ch] = 0f;
			if (ch == AudioTable.CH_BGM) bgm_no = -1;
		}

		/// <summary>Music, sound effect and third (voice) volume, 0..1; a negative value keeps the old one.</summary>
		public static void vol_set(float bgm, float se, float third)
		{
			if (bgm >= 0f) bgm_vol = bgm;
			if (se >= 0f) se_vol = se;
			if (third >= 0f) voice_vol = third;
		}

		/// <summary>Ends a jingle whose time is up and lets the held music go on.</summary>
		public static void jingle_play_chk()
		{
			if (ch_snd_no[CH_JINGLE] >= 0 && s_ch_left[CH_JINGLE] <= 0f) ch_snd_no[CH_JINGLE] = -1;
			if (ch_snd_no[CH_JINGLE] < 0) bgm_hold = false;
		}
	}
}

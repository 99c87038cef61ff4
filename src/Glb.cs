using UnityEngine;

/// <summary>
/// Global work area and constants shared by gameSystem, the scripts on spawned effect prefabs
/// (star2-4, cam_set, chr_*, tag_*), sysFile and the host that starts the game.
/// </summary>
public static class Glb
{
	/// <summary>
	/// Objects and flags set by the host at start-up (Glb.Wk.game_system = the running gameSystem)
	/// and read by the game. Nothing in the game assigns game_system, main_camear or touch_particle.
	/// </summary>
	public static class Wk
	{
		/// <summary>The running gameSystem. Effect scripts read the request fields through it.</summary>
		public static gameSystem game_system;
		/// <summary>The main camera; set_screen_size reads its pixel size and sets its clear flags.</summary>
		public static Camera main_camear;
		/// <summary>Spawns the touch effect at a touch point while the touch-effect option is on.</summary>
		public static ParticleScript2 touch_particle;
		/// <summary>Folder prefix of sysFile.fwrite ("" = current folder).</summary>
		public static string app_dir = string.Empty;
		/// <summary>Set to 1 by play_movie when a movie has been requested.</summary>
		public static int mv_req_flg;
		/// <summary>0: movies keep their aspect and fill the screen (AspectFill); other values stretch (Fill).</summary>
		public static int mv_nexus_flg;
	}

	/// <summary>Global constants.</summary>
	public static class Def
	{
		/// <summary>Plain alpha blending. Stored as-is in req_flg, so it must be 0.</summary>
		public const int SPR_BLEND_NORMAL = 0;
		/// <summary>Additive blending; the sprite code turns it into req_flg bit 16.</summary>
		public const int SPR_BLEND_ADD = 1;
		/// <summary>Horizontal gradient in fill_gradation (alpha_mode 3).</summary>
		public const int SPR_BLEND_YOKO = 2;
		/// <summary>Frame rate outside battle. star2 counts 75 frames as 1.25 seconds, i.e. 60 per second.</summary>
		public const int FPS = 60;
		/// <summary>Frame rate in battle. The battle effects (star2) count frames at the same 60 per second.</summary>
		public const int BFPS = 60;
		/// <summary>Steps of map_img_set, compared with map_img_set_cnt: load the font.</summary>
		public const int IMG_MAP_SET_FONT = 0;
		/// <summary>map_img_set step: the images every map uses.</summary>
		public const int IMG_MAP_SET_JYOU = 1;
		/// <summary>map_img_set step: the images only ground maps use.</summary>
		public const int IMG_MAP_SET_HIJYOU = 2;
	}
}

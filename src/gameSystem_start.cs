using UnityEngine;

//==========================================================================
//
//    起動とフレーム処理 (Unity のメッセージ)
//
//==========================================================================
public partial class gameSystem
{
	//==================================================
	//   起動: 共有ワークと描画用カメラの設定
	//==================================================
	void Awake()
	{
		// Effect scripts and sysFile reach the game through Glb.Wk.game_system. The camera field is
		// set in the scene (inspector) and is also the main camera whose pixel size set_screen_size
		// reads.
		Glb.Wk.game_system = this;
		Glb.Wk.main_camear = camera;
		Glb.Wk.app_dir = Binding.mem_path;
		gameWork = new GameWork();
		// onTouchEventSub divides touch positions by this, so 1 keeps them as they are.
		canvas_scale = 1f;
	}

	void Start()
	{
		// The screen size must be known first: appCanvas passes it to g2d_init.
		set_screen_size();
		game_sys_init();
		// The font and the images every screen uses (system patterns set_005) load once, step by step.
		for (map_img_set_cnt = Glb.Def.IMG_MAP_SET_FONT; map_img_set_cnt <= Glb.Def.IMG_MAP_SET_JYOU; map_img_set_cnt++)
			map_img_set(gameLibWork);
	}

	//==================================================
	//   1フレームの処理
	//==================================================
	void Update()
	{
		not_flip_cnt_ctrl();
		// Layers 1..7 are hidden and drawing starts again at layer 1; paint flushes a layer and
		// opens the next itself, and the last open layer is flushed here.
		req_init();
		g2d_req_init(layer_zoom[1]);
		game_exec();
		req_flush(0);
		req_end();

		// コルーチンの起動要求
		// 1: new map (coroutine_pha 1 reloads the map parts; loader step 8 waits while it is 1).
		// 2: the same map again, without reloading the parts (the coroutine skips its phase 1
		//    block, and phase 12 waits until it has set coroutine_pha back to 0).
		// 5: download of app.download_file_name ("ver.txt"), which sets data_download_end_flg.
		switch (coroutine_make_flg)
		{
		case 1:
			coroutine_make_flg = 0;
			coroutine_pha = 1;
			StartCoroutine(coroutine_map_res_read(gameLibWork));
			break;
		case 2:
			coroutine_make_flg = 0;
			coroutine_pha = 2;
			StartCoroutine(coroutine_map_res_read(gameLibWork));
			break;
		case 5:
			coroutine_make_flg = 0;
			StartCoroutine(coroutine_ver_download(gameLibWork));
			break;
		}

		// リソースのアンロード指示
		if (GSYS.res_unload_req_flg != 0)
		{
			GSYS.res_unload_req_flg = 0;
			Resources.UnloadUnusedAssets();
		}
	}

	//==================================================
	//   中断と再開
	//==================================================
	void OnApplicationPause(bool pause)
	{
		if (pause)
		{
			// paint moves startGameTime on by the time spent suspended.
			gameLibWork.suspendTime = currentTimeMillis();
		}
		else
		{
			// The first frame after the pause shows black, asks for a map redraw and waits for input.
			gameLibWork.Pause_flg = 1;
		}
	}
}

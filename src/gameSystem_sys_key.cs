/*
 * Maps keyboard keys or platform-prefixed controller buttons and axes to button numbers 0–12,
 * registers rectangular touch areas for system keys, and turns touches on those areas into
 * per-frame key bit masks, alongside screen-size, vibration, language and save-flag helpers.
 * game_sys_init resets state, then calls sys_key_init and sys_key_req_init, so the slot tables are
 * filled with -1 before any area is registered. sys_key_req_sub writes each slot's rectangle into
 * sys_button_key (x, y, width, height in columns 0–3), and touch_posi_key_chk and
 * sys_key_button_on hit-test against it. A hit sets the key's bit in the current half of the
 * double-buffered on/off masks; sys_key_ctrl then merges both halves, drops released keys and
 * empties the off and up masks, and sys_key_ctrl_end strips keys that were pressed and released in
 * the same window. The three Input_GetButton methods share the lazily set ama_key_str prefix and
 * the sys_key_clr_time block.
 */
using UnityEngine;
using UnityEngine.UI;
using static UnityEngine.Input;


//==========================================================================
//
//    システム
//
//==========================================================================
public partial class gameSystem
{
    /// <summary>
    /// Three flags that game_sys_init sets to false.
    /// </summary>
    public bool[] cam_flush_flg = new bool[3];
    // ゲームデータを消したかどうか
    public bool[] cobj_data_del_flg = new bool[GSYS.COBJ_MAX];
    // テクスチャを消したかどうか
    public bool[] cobj_tex_del_flg = new bool[510];





    /// <summary>
    /// Indexed by button number (4 and up) and appended to ama_key_str to form the Input button or
    /// axis name read in the controller branch of the Input_GetButton methods.
    /// </summary>
    static string[] ama_key;
    /// <summary>
    /// While positive, the controller branch reports every button as not held and not newly
    /// pressed, and Input_GetButtonUp reports every button as released. The keyboard branch ignores
    /// it.
    /// </summary>
    static int sys_key_clr_time;
    /// <summary>
    /// One bit per button number. Input_GetButtonDown reports trigger 10 only while bit 10 is
    /// clear, and Input_GetButtonUp reports its release only while the bit is set, clearing the bit
    /// when it does.
    /// </summary>
    static long l2r2_flg;

    /// <summary>
    /// Number of touch_posi_work rows that touch_ctrl_init marks free.
    /// </summary>
    public static readonly int TOUCH_CTRL_MAX = 10;
    public static GameWork gameWork;

    /// <summary>
    /// One pending-release flag per key slot. Key_dir -2 in sys_key_req_sub marks slots 0 to
    /// KEY_DIR_MAX-1, and -3 unregisters each marked slot and clears its flag. Any registration of
    /// a slot also clears that slot's flag.
    /// </summary>
    public static long[] sys_req_release_req = new long[KEY_ALL_WORK_IDX];
    /// <summary>
    /// The row is the value from touch_posi_idx_chk (0 for a touch on the move key, 1 otherwise).
    /// Columns hold the press x, the press y, and the slot that was hit (-1 if no slot was hit).
    /// </summary>
    public static int[,] sys_buton_old_posi = new int[2, 3];
    public static long old_ev_time;

    /// <summary>
    /// Turns a pending not_flip_cnt request into a countdown. With not_flip_cnt 3, the countdown
    /// becomes 4 and the request is cleared; this call and the next three each decrement it and set
    /// not_render_flg to 1, and the fifth call leaves the flag at 0.
    /// </summary>
    public void not_flip_cnt_ctrl()
    {
        // Reset on every call, so the flag is 1 only while the countdown is still running.
        not_render_flg = 0;
        if (gameLibWork.not_flip_cnt > 0)
        {
            gameLibWork.not_flip_cnt_w = (short)(gameLibWork.not_flip_cnt + 1);
            gameLibWork.not_flip_cnt = 0;
        }
        if (gameLibWork.not_flip_cnt_w > 0)
        {
            gameLibWork.not_flip_cnt_w -= 1;
            not_render_flg = 1;
        }
    }

    //==================================================
    //   最後に設定されたタッチ位置を初期化
    //==================================================
    void key_old_posi_work_init()
    {
        for (int i = 0; i < 3; i++)
        {
            // All three stored move positions are set to -1.
            old_mv_x[i] = old_mv_y[i] = -1;
        }
        old_ev_time = 0;
        // touch_posi_ctrl treats only a count of 0 as having no touch, so the -1 set here makes
        // its next call report a touch.
        sys_key_old_cnt = -1;

        last_mv_x = last_mv_y = -1;
        last_mv_timer = 0;
    }

    //==================================================
    //   obj データ、テクスチャを削除するかどうかを初期化する
    //==================================================
    void obj_del_flg_ini()
    {
        for (int i = 0; i < (int)KEY_DIR_21; i++)
        {
            cobj_data_del_flg[i] = false;
        }
        for (int i = 0; i < 200; i++)
        {
            cobj_tex_del_flg[i] = false;
        }
        GSYS.btl_release_tex_flg = false;
        GSYS.btl_release_tex_flg2 = false;
        GSYS.game_btl_flg = false;
    }

    /// <summary>
    /// The order matters. Key and menu triggers, effect requests, camera shake and flash, and touch
    /// history are reset first. The key tables are then rebuilt, followed by the delete flags,
    /// vibration, the text table, the canvas and the menu.
    /// </summary>
    public void game_sys_init()
    {
        backKeyTrg = backKeyChk = 0;
        backKeyOnFlg = backKeyPadFlg = 0;
        touch_time = 0;

        req_efe_idx = 0;
	    req_efe_idx2 = 0;
        req_star3_efe_delete = false;

        cam_shake_time = 0;
        cam_shake_time2 = 0;
        cam_shake_set_id = -1;
        cam_shake_flg = false;

        cam_flush_flg[0] = false;
        cam_flush_flg[1] = false;
        cam_flush_flg[2] = false;

        menuKeyTrg = 0;
        shared_data.menuKeyChk = 0;
        key_old_posi_work_init();

        // sys_key_init clears every slot's columns 0–7 to -1. The sys_key_req_init call that
        // follows therefore finds no registered slot to send an OFF to; it only resets the key
        // buffers and the wait counter.
        sys_key_init(640, 960);
        sys_key_req_init();

        // ゲームデータ削除フラグの初期化
        obj_del_flg_ini();

        // Zeroing the count stops any vibration that vib_ctrl still has queued.
        gameLibWork.vib_cnt = 0;
        sjis_tbl_set();

        appCanvas(gameLibWork);
        menu_init();

        pinch_flg = 0;
    }

    /// <summary>
    /// Vibrates once per call while vib_cnt is positive, so a count of 3 gives one vibration on
    /// each of the next three calls.
    /// </summary>
    public void vib_ctrl()
    {
        if (gameLibWork.vib_cnt > 0)
        {
            Handheld.Vibrate();
            gameLibWork.vib_cnt--;
        }
    }

    /// <summary>
    /// Fits the 960x640 layout to the camera's aspect ratio. For a 4:3 camera, the height grows to
    /// 720 with a 40-pixel top offset. At 16:9 or wider, the width is fixed at 1136 with an
    /// 88-pixel side offset. Between 3:2 and 16:9, the width follows the aspect. The chosen offset
    /// is passed to set_draw_ofs, and disp_size_ofs copies any side offset.
    /// </summary>
    void set_screen_size()
    {
        float drat;

        bool aspectFixFlg = false;
        screen_width = 960;
        screen_height = 640;
        screen_ofx = 0;
        screen_ofy = 0;
        screen_rotate = 0;
        disp_size_ofs = 0;
        set_draw_ofs(0, 0);

        // Width-to-height ratio of the main camera in pixels, for example 1.333 for 4:3 and about
        // 1.778 for 16:9.
        drat = (float)Glb.Wk.main_camear.pixelWidth / (float)Glb.Wk.main_camear.pixelHeight;
        float sz2 = 640 * drat;
        // Narrower than 3:2: sz2 for 4:3 is 640 × 1.333 ≈ 853, so the height becomes 960 / 1.333 =
        // 720 and screen_ofy = (720 - 640) / 2 = 40.
        if (sz2 < 960)
        {
            //画面が4:3より小さいかったら上を足して下に黒を表示する
            float sz3 = (float)960 / drat;
            screen_width = 960;
            screen_height = (int)sz3;
            screen_ofy = (screen_height - 640)/2;
            set_draw_ofs(0, screen_ofy);
        }
        else if (drat >= ((float)16 / (float)9))
        {
            // This branch is reached at 16:9 or wider, where the width is always 1136 and
            // screen_ofx = (1136 - 960) / 2 = 88. From an aspect of 2.0 upward, the flag is also
            // set so that the camera's clear settings below are left alone.
            if (drat >= 2.0f)
            {
                aspectFixFlg = true;
            }
            screen_width = 1136;
            screen_height = 640;
            screen_ofx = (screen_width - 960) / 2;
            disp_size_ofs = screen_ofx;
            set_draw_ofs(screen_ofx, 0);
        }
        else
        {
            //黒い部分を付けないで表示する
            screen_width = (int)sz2;
            screen_height = 640;
            // This branch covers aspects from 3:2 up to below 16:9. With drat 1.6, sz2 is 1024 and
            // screen_ofx is 32. At exactly 3:2, sz2 is 960, which misses the first branch and
            // lands here with an offset of 0.
            screen_ofx = (screen_width - 960) / 2;
            disp_size_ofs = screen_ofx;
            set_draw_ofs(screen_ofx, 0);
        }

        // Below an aspect of 2.0, the camera clears to a solid colour and the skybox is removed.
        // At 2.0 or wider, both are kept as they are.
        if (!aspectFixFlg)
        {
            Glb.Wk.main_camear.clearFlags = CameraClearFlags.SolidColor;
            RenderSettings.skybox = null;
        }
    }

    /// <summary>
    /// Loads saved data index 0 into any_buff and returns one element of it. Returns 0 when the
    /// load reports 0 or less.
    /// </summary>
    public int auto_sign_in_chk()
    {
        int set_flg = 0;
        if (data_idx_load(gameLibWork, gameLibWork.any_buff, 0, 356) > 0) {
            set_flg = gameLibWork.any_buff[66];     // かなり強引だけどしょうがない
        }
        return set_flg;
    }

    //==============================================================
    //  xplayのキーの処理
    //==============================================================
    void xplay_ctrl_init()
    {
        xplay_flg = xplay_chk();
        xplay_chk_cnt = 0;
    }

    /// <summary>
    /// When xplay_flg is set, xplay_key_chk is polled once every 31 calls: a poll resets the
    /// counter to 30, and the next 30 calls count it down to 0. Otherwise, the KEY_DIR_17 save flag
    /// mirrors whether icade_btn_on_cnt is positive, and it is checked on every call.
    /// </summary>
    void xplay_ctrl()
    {
        if (xplay_flg != 0)
        {
            if (xplay_chk_cnt == 0)
            {
                int input = xplay_key_chk();
                if (input != 0) 
                {
                    if (gameLibWork.sys_save[KEY_DIR_17] == 0) {
                        gameLibWork.sys_save[KEY_DIR_17] = 1;
                    }
                    // A large count keeps the value positive. sys_key_button_on lowers it to at
                    // most 2 when a touch area is pressed.
                    icade_btn_on_cnt = 99999;
                }
                else
                {
                    if (gameLibWork.sys_save[KEY_DIR_17] != 0) {
                        gameLibWork.sys_save[KEY_DIR_17] = 0;
                    }
                    icade_btn_on_cnt = 0;
                }

                xplay_chk_cnt = 30;
            }
            else
            {
                xplay_chk_cnt--;
            }
        }
        else
        {
            if (icade_btn_on_cnt > 0) {
                if (gameLibWork.sys_save[KEY_DIR_17] == 0) {
                    gameLibWork.sys_save[KEY_DIR_17] = 1;
                }
            }
            else
            {
                if (gameLibWork.sys_save[KEY_DIR_17] != 0) {
                    gameLibWork.sys_save[KEY_DIR_17] = 0;
                }
            }
        }
    }

    bool xplay_key_down_chk(KeyCode keycode)
    {
        bool ret = false;
        ret = Input.GetKeyDown(keycode);
        return ret;
    }


    // ゲーム内言語取得
    //     < 0:内部言語未設定
    //     = 0:日本語
    //     = 1:英語
    public int game_language_get() {
        int setting = 0;
        if (data_idx_load(gameLibWork, gameLibWork.any_buff, 0, 356) > 0) {
            setting = gameLibWork.any_buff[KEY_DIR_27];     // かなり強引だけどしょうがない
        } else {
            setting = -1;
        }
        return setting;
    }

    // ゲーム内言語セット＆セーブ
    //     = 0:日本語
    //     = 1:英語
    public void game_language_set() {
        if (japan) {
            gameLibWork.any_buff[KEY_DIR_27] = 0;
        } else {
            gameLibWork.any_buff[KEY_DIR_27] = 1;
        }
        gameLibWork.sys_save[KEY_DIR_27] = gameLibWork.any_buff[KEY_DIR_27];
        data_idx_save(gameLibWork, gameLibWork.sys_save, 0, 0, 356);

    }

    //==============================================================
    //  iphoneのゲームコントローラーの処理
    //==============================================================
    private int iphone_game_controller_ctrl()
    {
        // Always returns -1.
        int puresu = -1;
        return puresu;
    }

    /// <summary>
    /// A non-null result becomes the prefix of every controller input name. Editor, Windows and
    /// unlisted platforms return null, which selects the keyboard branch. Because null is never
    /// cached, those platforms call this again each time an input method runs. Unlisted platforms
    /// also record their platform name in ama_key_str_back the first time.
    /// </summary>
    private string GetPlatformPrefix()
    {
        switch (Application.platform)
        {
        case RuntimePlatform.Android:
            return "Android";
        case RuntimePlatform.OSXEditor:
        case RuntimePlatform.WindowsPlayer:
        case RuntimePlatform.WindowsEditor:
            return null;
        default:
            if (ama_key_str_back == null)
                ama_key_str_back = string.Empty + Application.platform;
            return null;
        }
    }

    /// <summary>
    /// Button numbers 0–3 are the directions and 4–12 are the keys in the keyboard switch below. In
    /// the controller branch, the directions come from the sign of the D-pad axes. Button 10 is an
    /// analog trigger, button 11 never reads as held, and the rest use Input.GetButton.
    /// </summary>
    bool Input_GetButton(int no)
    {
        if (ama_key_str == null)
        {
            ama_key_str = GetPlatformPrefix();
        }
        if (ama_key_str == null)
        {
            //windows?
            switch (no)
            {
            case 0:
                if (GetKey(KeyCode.UpArrow)) return true; else return false;
            case 1:
                if (GetKey(KeyCode.DownArrow)) return true; else return false;
            case 2:
                if (GetKey(KeyCode.RightArrow)) return true; else return false;
            case 3:
                if (GetKey(KeyCode.LeftArrow)) return true; else return false;
            case 4:
                if (GetKey(KeyCode.A)) return true; else return false;
            case 5:
                if (GetKey(KeyCode.B)) return true; else return false;
            case 6:
                if (GetKey(KeyCode.X)) return true; else return false;
            case 7:
                if (GetKey(KeyCode.Y)) return true; else return false;
            case 8:
                if (GetKey(KeyCode.R)) return true; else return false;
            case 9:
                if (GetKey(KeyCode.L)) return true; else return false;
            case 10:
                if (GetKey(KeyCode.P)) return true; else return false;
            case 11:
                if (GetKey(KeyCode.M)) return true; else return false;
            case 12:
                if (GetKey(KeyCode.H)) return true; else return false;
            default:
                return false;
            }
        }
        else
        {
            // A pending key-clear time makes every controller button read as not held.
            if (sys_key_clr_time > 0) 
            {
                return false;
            }
            if (no < 4)
            {
                // Any non-zero axis value counts as a press; for example, DpadY 1 means up and -1
                // means down.
                float LeftStickX = Input.GetAxisRaw(ama_key_str + "DpadX");//左スティックの横値を取得
                float LeftStickY = Input.GetAxisRaw(ama_key_str + "DpadY");//左スティックの縦値を取得
                switch (no)
                {
                case 0:
                    if(LeftStickY > 0 ) return true;
                    else return false;
                case 1:
                    if(LeftStickY < 0 ) return true;
                    else return false;
                case 2:
                    if(LeftStickX > 0 ) return true;
                    else return false;
                case 3:
                    if(LeftStickX < 0 ) return true;
                    else return false;
                default:
                    return false;
                }
            }
            else
            {
                if (no != 11 && no != 10)
                {
                    if(Input.GetButton(ama_key_str+ama_key[no])) return true;
                }
                else
                {
                    if (no == 10)
                    {
                        // The absolute axis value is scaled to 0–100 and compared with 20. An axis
                        // of -0.35 becomes 35 and reads as held; 0.15 becomes 15 and does not.
                        float tri = Input.GetAxisRaw(ama_key_str+ama_key[no]);
                        if (tri < 0) tri *= -1;
                        tri *= 100;
                        if (tri >= 20) return true;
                    }
                }
                return false;
            }
        }
    }

    /// <summary>
    /// Works like Input_GetButton with edge detection for keys. In the controller branch, the
    /// directions read the raw D-pad axes with no previous-state check, so a held direction is
    /// reported on every call.
    /// </summary>
    bool Input_GetButtonDown(int no)
    {
        if (ama_key_str == null)
        {
            ama_key_str = GetPlatformPrefix();
        }
        if (ama_key_str == null)
        {
            //windows?
            switch (no)
            {
            case 0:
                if (GetKeyDown(KeyCode.UpArrow)) return true; else return false;
            case 1:
                if (GetKeyDown(KeyCode.DownArrow)) return true; else return false;
            case 2:
                if (GetKeyDown(KeyCode.RightArrow)) return true; else return false;
            case 3:
                if (GetKeyDown(KeyCode.LeftArrow)) return true; else return false;
            case 4:
                if (GetKeyDown(KeyCode.A)) return true; else return false;
            case 5:
                if (GetKeyDown(KeyCode.B)) return true; else return false;
            case 6:
                if (GetKeyDown(KeyCode.X)) return true; else return false;
            case 7:
                if (GetKeyDown(KeyCode.Y)) return true; else return false;
            case 8:
                if (GetKeyDown(KeyCode.R)) return true; else return false;
            case 9:
                if (GetKeyDown(KeyCode.L)) return true; else return false;
            case 10:
                if (GetKeyDown(KeyCode.P)) return true; else return false;
            case 11:
                if (GetKeyDown(KeyCode.M)) return true; else return false;
            case 12:
                if (GetKeyDown(KeyCode.H)) return true; else return false;
            default:
                return false;
            }
        }
        else
        {
            if (sys_key_clr_time > 0) 
            {
                return false;
            }
            if (no < 4)
            {
                float LeftStickX = Input.GetAxisRaw(ama_key_str + "DpadX");//左スティックの横値を取得
                float LeftStickY = Input.GetAxisRaw(ama_key_str + "DpadY");//左スティックの縦値を取得
                switch (no)
                {
                case 0:
                    if(LeftStickY > 0 ) return true;
                    else return false;
                case 1:
                    if(LeftStickY < 0 ) return true;
                    else return false;
                case 2:
                    if(LeftStickX > 0 ) return true;
                    else return false;
                case 3:
                    if(LeftStickX < 0 ) return true;
                    else return false;
                default:
                    return false;
                }
            }
            else
            {
                if (no != 11 && no != 10)
                {
                    if(Input.GetButtonDown(ama_key_str+ama_key[no])) return true;
                }
                else
                {
                    if (no == 10)
                    {
                        float tri = Input.GetAxisRaw(ama_key_str+ama_key[no]);
                        if (tri < 0) tri *= -1;
                        tri *= 100;
                        // The trigger counts as newly pressed only while bit 10 of l2r2_flg is
                        // clear.
                        if (tri >= 20 && (l2r2_flg &(1 << no)) == 0) return true;
                    }
                }
                return false;
            }
        }
    }

    /// <summary>
    /// In the controller branch, directions 0–3 and button 11 never report a release. A pending
    /// key-clear time reports every button as released.
    /// </summary>
    bool Input_GetButtonUp(int no)
    {
        if (ama_key_str == null)
        {
            ama_key_str = GetPlatformPrefix();
        }
        if (ama_key_str == null)
        {
            //windows?
            switch (no)
            {
            case 0:
                if (GetKeyUp(KeyCode.UpArrow)) return true; else return false;
            case 1:
                if (GetKeyUp(KeyCode.DownArrow)) return true; else return false;
            case 2:
                if (GetKeyUp(KeyCode.RightArrow)) return true; else return false;
            case 3:
                if (GetKeyUp(KeyCode.LeftArrow)) return true; else return false;
            case 4:
                if (GetKeyUp(KeyCode.A)) return true; else return false;
            case 5:
                if (GetKeyUp(KeyCode.B)) return true; else return false;
            case 6:
                if (GetKeyUp(KeyCode.X)) return true; else return false;
            case 7:
                if (GetKeyUp(KeyCode.Y)) return true; else return false;
            case 8:
                if (GetKeyUp(KeyCode.R)) return true; else return false;
            case 9:
                if (GetKeyUp(KeyCode.L)) return true; else return false;
            case 10:
                if (GetKeyUp(KeyCode.P)) return true; else return false;
            case 11:
                if (GetKeyUp(KeyCode.M)) return true; else return false;
            case 12:
                if (GetKeyUp(KeyCode.H)) return true; else return false;
            default:
                return false;
            }
        }
        else
        {
            if (sys_key_clr_time > 0) 
            {
                return true;
            }
            if (no >= 4)
            {
                if (no != 11 && no != 10)
                {
                    if(Input.GetButtonUp(ama_key_str+ama_key[no])) return true;
                }
                else
                {
                    if (no == 10)
                    {
                        float tri = Input.GetAxisRaw(ama_key_str + ama_key[no]);
                        if (tri < 0) tri *= -1;
                        tri *= 100;
                        // A trigger release needs the scaled value below 20 and bit 10 set.
                        // Clearing the bit lets Input_GetButtonDown report the next press again.
                        if (tri < 20 && (l2r2_flg &(1 << no)) != 0)
                        {
                            l2r2_flg &= ~(1 << no);
                            return true;
                        }
                    }
                }
                return false;
            }

            return false;
        }
    }

    /// <summary>
    /// Returns the raw left-stick axis, or 0 on platforms without a controller prefix.
    /// get_ana_key_y works the same way for the vertical axis.
    /// </summary>
    float get_ana_key_x()
    {
        if (ama_key_str == null)
        {
            ama_key_str = GetPlatformPrefix();
        }
        if (ama_key_str == null)
        {
            return 0;
        }
        float tri = Input.GetAxisRaw(ama_key_str + "LeftStickX");
        return tri;
    }
    float get_ana_key_y()
    {
        if (ama_key_str == null)
        {
            ama_key_str = GetPlatformPrefix();
        }
        if (ama_key_str == null)
        {
            return 0;
        }
        float tri = Input.GetAxisRaw(ama_key_str + "LeftStickY");
        return tri;
    }

    //*******************************************************
    //    タッチスクリーンのフリック範囲初期化
    //*******************************************************
    public void touch_ctrl_init()
    {
        for (int i = 0; i < TOUCH_CTRL_MAX; i++)
        {
            // Only column 0 is set to -1 here; touch_posi_idx_free clears all five columns.
            touch_posi_work[i, 0] = -1;
        }
        touch_time = 0;
        end_off_key = 0;
        gameLibWork.next_key_trg = 0;
        for(int i=0;i<4;i++)
        {
            flick_start_x[i] = flick_start_y[i] = -1;
            flick_time[i] = 0;
        }
        double_touch_init(false);
    }

    //===============================================
    //   指定した座標がキー上にあるかどうかをチェックし
    //   ＫＥＹ＿ＤＩＲのインデックスを返す
    //   指定した座標がキー上になかったら－１を返す
    //===============================================
    public int touch_posi_key_chk(int xw, int yw)
    {
        for (int i = 0; i < KEY_ALL_WORK_IDX; i++)
        {
            if (sys_button_key[i,0] != -1
        	&& sys_button_key[i,0] <= xw
        	&& xw <= sys_button_key[i,0] + sys_button_key[i,2]
        	&& sys_button_key[i,1] <= yw
        	&& yw <= sys_button_key[i,1] + sys_button_key[i,3]) {
                return i;
            }
        }
        return -1;
    }

    //=============================================
    //  TOUCH_POSI_WORK で最後に上げたインデックスを返す
    //=============================================
    public int touch_posi_idx_chk(int x, int y, int mode)
    {
        int key_dir = touch_posi_key_chk(x, y);
        if (key_dir == (int)KEY_DIR_MOVE) {
            return 0;
        }
        else {
            return 1;
        }
    }

    public void touch_posi_idx_free(int idx)
    {
        touch_posi_work[idx,0] = -1;
        touch_posi_work[idx,1] = -1;
        touch_posi_work[idx,2] = -1;
        touch_posi_work[idx,3] = -1;
        touch_posi_work[idx,4] = -1;
    }

    /// <summary>
    /// Returns 0 only when sys_key_old_cnt is 0 on this call and was 0 on the previous one. Counts
    /// of 2, 0, 0 give 1, 1, 0.
    /// </summary>
    public int touch_posi_ctrl()
    {
        int get_touch = 1;

        //取得できてるか、押し続けているタッチポイントが有るかを取得している
        if (sys_key_old_cnt_w == 0 && sys_key_old_cnt == 0)
        {
            get_touch = 0;
        }
        sys_key_old_cnt_w = sys_key_old_cnt;
        touch_time++;

        return get_touch;
    }

    //===================================================
    //   sys_key_work のカレントバッファを切り替える
    //===================================================
    public int sys_key_buff_idx_chg()
    {
        int bak = (int)sys_key_buff_idx;
        // The mask keeps the index at 0 or 1; the previous index is returned so the caller can
        // still address the half that was just filled.
        sys_key_buff_idx = (sys_key_buff_idx + 1) & 1;
        return bak;
    }


    public int chk_key_req_ana ()
    {
        if (sys_button_key [KEY_DIR_MOVE, 0] != -1) {
            return 1;
        }
        return 0;
    }

    //==============================================
    //   キースキャン
    //   on_keyの値を返す
    //   取得できなかったら -1 を返す
    //==============================================
    public long sys_key_ctrl(int idx, out long up_key)
    {
        // After two calls in a row with no touch count, the analog direction state and both on
        // buffers are wiped.
        if (touch_posi_ctrl() == 0) {
            shared_data.analog_key_dir_flg = 0;
            shared_data.analog_key_dir_flg_old = 0;
            shared_data.analog_key_dir_idx_old = 0;
            for (int i = 0; i < 2; i++) {
                sys_on_key_buff [i] = 0;
            }
        }
        long key_data = 0;
        long off_data = 0;
        long up_data = 0;
        for (int i = 0; i < 2; i++) {
            key_data |= sys_on_key_buff [i];
            off_data |= sys_off_key_buff [i];
            up_data |= up_sys_key_buff [i];
        }
        end_off_key = key_data & off_data;
        off_data &= ~end_off_key;
        key_data &= ~off_data;
        // Up events are reported only for keys that are still on after the merge.
        up_key = key_data & up_data;
        for (int i = 0; i < 2; i++) {
            sys_on_key_buff [i] &= ~off_data;
            sys_off_key_buff [i] = 0;
            up_sys_key_buff [i] = 0;
        }

        // The buffers are maintained above even while waiting. While the wait counter is positive,
        // it is decremented and -1 is returned in place of key data.
        if (shared_data.sys_key_req_wait > 0) {
            shared_data.sys_key_req_wait--;
            return -1;
        }
        return key_data;
    }

    /// <summary>
    /// Call this after the result of sys_key_ctrl has been used, to remove the keys that were
    /// pressed and released in the same window.
    /// </summary>
    public void sys_key_ctrl_end()
    {
        for (int i = 0; i < 2; i++) {
            sys_on_key_buff [i] &= ~end_off_key;
        }
    }

    //===============================================
    //   フレーム開始時の初期化処理
    //===============================================
    public void sys_key_work_init()
    {
        touch_ctrl_init();
        sys_on_key_buff[(int)0] = 0;
        // Every off bit starts set, so no key reads as held until sys_key_button_on clears its off
        // bit in both halves.
        sys_off_key_buff[(int)0] = (long)-1;
        sys_on_key_buff[(int)1] = 0;
        sys_off_key_buff[(int)1] = (long)-1;
        last_sys_key_buff[0] = 0;
        last_sys_key_buff[1] = 0;
        up_sys_key_buff[0] = 0;
        up_sys_key_buff[1] = 0;
        sys_key_buff_idx = 0;
        for (int i = 0; i < KEY_ALL_WORK_IDX; i++) {
            for (int k = 0; k < 8; k++) {
                sys_button_key [i, k] = -1;
            }
            sys_key_ana [i, 0] = 0;
            sys_key_ana [i, 1] = 0;
            for (int j = 0; j < 3; j++) {
                for (int h = 0; h < 2; h++) {
                    sys_button_set_move [i, j, h] = -1;
                }
            }
            sys_key_proc [i] = 0;
            sys_key_draw_proc [i] = 0;
            sys_button_set_idx [i] = -1;
            // This clears the KEY_DIR_SC_UP column, which sys_key_req_sub fills with the request
            // number.
            sys_button_key [i, (int)KEY_DIR_SC_UP] = -1;
        }
        sys_key_req_num_tag(-1, 0);
        check_dim_key_init();
        check_dim_key_csr_init();
    }

    //========================================
    //   システムキーの初期化
    //========================================
    public void sys_key_init(int sx, int sy)
    {
        dim_key_work_init();
        icade_init();
        touch_ctrl_init();
        SysScreenSizeX = sx;
        SysScreenSizeY = sy;
        sys_key_work_init();
        drag_area_init();
        sys_key_spd_x = sys_key_spd_y = 0;
        sys_katamuki_init(11, 9);
    }

    //========================================
    //   システムキーのマークの描画
    //========================================
    public void sys_key_all_draw_proc()
    {
        for (int i = 0; i < KEY_ALL_WORK_IDX; i++) {
            switch (sys_key_draw_proc [i]) {
                case 0:     //　何もしない
                    break;
                case 1:     //　10キー
                    break;
                case 2:    //　ボタン
                    break;
            }
        }
    }

    //=======================================
    //   システムキーの登録
    //=======================================
    public void sys_key_req(int key_dir, int x, int y, int szx, int szy, int draw_prog, int proc_prog)
    {
        // When the enlargement flag is set, any positive size below 60 is widened to 60 around its
        // centre; for example, x 100 and width 40 become x 90 and width 60. A size of -1, as used
        // for a release, is left unchanged.
        if (gameLibWork.sys_key_req_hosei_flg != 0) {
            int hosei_size = 60;
            if (szx > 0 && szx < (int)hosei_size) {
                x -= ((int)hosei_size - szx) / 2;
                szx = (int)hosei_size;
            }
            if (szy > 0 && szy < (int)hosei_size) {
                y -= ((int)hosei_size - szy) / 2;
                szy = (int)hosei_size;
            }
        }
        sys_key_req_sub(key_dir, x, y, szx, szy, 0, 0, draw_prog, proc_prog);
    }

    public void sys_key_reqS(int key_dir, int x, int y, int szx, int szy, int draw_prog, int proc_prog)
    {
        // Takes half-scale coordinates and doubles them all, so (10, 20, 30, 40) is registered as
        // (20, 40, 60, 80).
        sys_key_req(key_dir, x * 2, y * 2, szx * 2, szy * 2, draw_prog, proc_prog);
    }

    public void sys_key_req_ana(int key_dir, int x, int y, int szx, int szy, int ana_x, int ana_y, int draw_prog,
                                int proc_prog)
    {
        // Unlike sys_key_req, small sizes are not enlarged, and the analog values are stored with
        // the area.
        sys_key_req_sub(key_dir, x, y, szx, szy, ana_x, ana_y, draw_prog, proc_prog);
    }

    // キーのリリースエリア確保処理
    // イベントドリブンで待ってても必ず release が来るとは限らないので追加
    public void sys_key_req_sub(int key_dir, int x, int y, int szx, int szy, int ana_x, int ana_y, int draw_prog,                                int proc_prog)
    {
        int j;
        int key_dir_start;
        int key_dir_end;
        int shift_n = 0;
        int shift_m = 0;
        
        int keep_x = x;
        int keep_y = y;
        int keep_szx = szx;
        int keep_szy = szy;
        int keep_ana_x = ana_x;
        int keep_ana_y = ana_y;

        // リリースエリアの登録
        if (key_dir < 0) {
            key_dir_start = 0;
            key_dir_end = (int)KEY_DIR_MAX;

            switch (key_dir) {
                // -1, -5 and any other negative value not listed fall through to the loop over all
                // slots.
                case -5: 
                case -1:
					break;
                case -2: 
                    for (int i = key_dir_start; i < key_dir_end; i++) {
                        sys_req_release_req[i] = 1;
                    }
                    return;
                case -3:
                    for (int i = key_dir_start; i < key_dir_end; i++) {
                        if (sys_req_release_req[i] != 0) {

                            // システムキーの登録解除要求
                            sys_key_req(i, -1, -1, -1, -1, 0, 0);
                            
                            sys_req_release_req[i] = 0;
                        }
                    }
                    return;
            }
        } else {
            // The offset is skipped for a release request with all values -1, so the release check
            // below still sees -1.
            if (x != -1 || y != -1 || szx != -1 || szy != -1) {
                x += (int)draw_ofx;
                y += (int)draw_ofy;
            }
            
            keep_x = x;
            keep_y = y;

            key_dir_start = key_dir;
            key_dir_end = key_dir + 1;
        }
        for (int i = key_dir_start; i < key_dir_end; i++) {

            shift_n = shift_m = 0;

            x = keep_x;
            y = keep_y;
            szx = keep_szx;
            szy = keep_szy;
            ana_x = keep_ana_x;
            ana_y = keep_ana_y;

            sys_req_release_req[i] = 0;
            j = 0;
            // Records whether the slot was free before this call. Only a newly registered slot has
            // its pressed state reset, so re-registering a pressed key keeps it pressed.
            if (sys_button_key [i, (int)0] == -1) {
                j = 1;
            }

            if (x != -1 || y != -1 || szx != -1	|| szy != -1) {
                // Clips an area that starts left of or above the visible edge. With screen_ofx 88
                // and x -100, the width loses 12, x becomes -88, and column 8 stores 12.
                if (x < -screen_ofx) {
                    szx += x - -screen_ofx;
                    shift_n = x - -screen_ofx;
                    x = -screen_ofx;
                }
                if (y < -screen_ofy) {
                    szy += y - -screen_ofy;
                    shift_m = y - -screen_ofy;
                    y = -screen_ofy;
                }
            } else {
                // On release, analog slots reset their gauges and start position, and the move
                // slot resets its direction state.
                if (i >= (int)KEY_DIR_ANA_ALL
                    && i <= (int)KEY_DIR_ANA_ALL4) {

                    int w = i - (int)KEY_DIR_ANA_ALL;
                    
                    gameWork.analog_gage_x = 0;
                    shared_data.analog_gage_y = 0;

                    shared_data.analog_gage_x_w[w] = 0;
                    shared_data.analog_gage_y_w[w] = 0;
                    sys_button_set_move [i, 2, 0] = -1;
                    sys_button_set_move [i, 2, 1] = -1;

                } else if (i == (int)KEY_DIR_MOVE) {
					shared_data.analog_key_dir_flg = 0;
					shared_data.analog_key_dir_flg_old = 0;
					shared_data.analog_key_dir_idx_old = 0;
                }

                // Except for -5, a released key's bit is forced off in both halves, so the next
                // sys_key_ctrl reports it released. A -5 request frees the area without changing
                // the key's bit state.
                if (key_dir != -5) {
					sys_off_key_buff [0] |= key_idx_flg_tbl [i];
					sys_off_key_buff [1] |= key_idx_flg_tbl [i];
					sys_on_key_buff [0] &= ~key_idx_flg_tbl [i];
					sys_on_key_buff [1] &= ~key_idx_flg_tbl [i];
                }
            }
            // Columns 4–7 keep a copy of the clipped rectangle; columns 0–3 are the ones used for
            // hit tests.
            sys_button_key [i, 4] = x;
            sys_button_key [i, 5] = y;
            sys_button_key [i, 6] = szx;
            sys_button_key [i, 7] = szy;
            sys_button_key [i, 8] = -shift_n;
            sys_button_key [i, 9] = -shift_m;
            sys_button_key [i, 0] = x;
            sys_button_key [i, 1] = y;
            sys_key_ana [i, 0] = ana_x;
            sys_key_ana [i, 1] = ana_y;
            sys_button_key [i, 2] = szx;
            sys_button_key [i, 3] = szy;
            if (j != 0) {
                sys_button_set_idx [i] = -1;
            }
            sys_key_proc [i] = proc_prog;
            sys_key_draw_proc [i] = draw_prog;
            // Stores the requested key_dir, which is negative for requests that apply to all
            // slots, together with the current request number and tag.
            sys_button_key [i, (int)11] = key_dir;
            sys_button_key [i, (int)KEY_DIR_SC_UP] = sys_key_req_num;
            sys_button_key [i, (int)KEY_DIR_SC_DN] = sys_key_req_tag;
            sys_button_key [i, 14] = 2;
        }
        // Called after every request, including requests that apply to all slots.
        sys_key_req_num_tag(-1, 0);
    }

    /// <summary>
    /// Sends OFF to the handler of each registered slot, chosen by sys_key_proc: 1 for the menu, 2
    /// for a button and 3 for analog. It then resets both buffer halves and the wait counter. The
    /// areas themselves stay registered.
    /// </summary>
    public void sys_key_req_init()
    {
        touch_ctrl_init();
        for (int i = 0; i < KEY_ALL_WORK_IDX; i++) {
            if (sys_button_key [i, 0] == -1) {
			} else {
                switch (sys_key_proc [i]) {
                    case 0:     //　何もしない
                        break;
                    case 1:     //　10キー
                        key_on_proc_menu(i, SYS_KEY_BUTTON_OFF);
                        break;
                    case 2:    //　ボタン
                        key_on_proc(i, SYS_KEY_BUTTON_OFF);
                        break;
                    case 3:     //  アナログスティック
                        key_on_proc_ana(i, SYS_KEY_BUTTON_OFF);
                        break;
                }
            }
        }
        sys_on_key_buff [0] = 0;
        sys_off_key_buff [0] = (long)-1;
        sys_on_key_buff [1] = 0;
        sys_off_key_buff [1] = (long)-1;
        last_sys_key_buff [0] = 0;
        last_sys_key_buff [1] = 0;
        up_sys_key_buff [0] = 0;
        up_sys_key_buff [1] = 0;
        shared_data.sys_key_req_wait = 0;
    }

    //=======================================
    //   システムキーの解除
    //=======================================
    public void sys_key_release(int key_dir)
    {
        int key_dir_n = key_dir;
        if (key_dir_n >= 0	&& key_dir_n < KEY_ALL_WORK_IDX) {
            for (int k = 0; k < 8; k++) {
                sys_button_key [key_dir_n, k] = -1;
            }
            for (int i = 0; i < 3; i++) {
                for (int j = 0; j < 2; j++) {
                    sys_button_set_move [key_dir_n, i, j] = -1;
                }
            }
            sys_key_proc [key_dir_n] = 0;
        }
    }
    //*********************************************************
    //    すべてのボタンを実際にＯＮにする
    //
    //    mode 0:オンを確認する  1:ワークにオンの情報を登録する
    //*********************************************************
    public void sys_key_button_on(int x, int y, int mode)
    {
        int i, j, k;

        int item = touch_posi_idx_chk(x, y, mode);
        
        if (item == -1) {
            return;
        }

        // Touches are ignored while a key-request wait is pending.
        if (shared_data.sys_key_req_wait != 0) {
            return;
        }
        j = x;
        k = y;

        if (item != -1) {
            if (mode != 0) {
                sys_buton_old_posi[item, 0] = j;
                sys_buton_old_posi[item, 1] = k;
                sys_buton_old_posi[item, 2] = -1;
                // A touch lowers a large controller-button count to 2, which still keeps the
                // KEY_DIR_17 save flag set in xplay_ctrl while the count stays positive.
                if (icade_btn_on_cnt > 2) {
                    icade_btn_on_cnt = 2;
                }
            }
            for (i = 0; i < KEY_ALL_WORK_IDX; i++) {
                if (sys_button_key[i,0] != -1
                    && sys_button_key[i,0] <= j
                    && j <= sys_button_key[i,0] + sys_button_key[i,2]
                    && sys_button_key[i,1] <= k
                    && k <= sys_button_key[i,1] + sys_button_key[i,3]) {
                    if (mode != 0) {
                        sys_buton_old_posi[item, 2] = i;
                        sys_button_set_move[i, 0, 0] = x;
                        sys_button_set_move[i, 0, 1] = y;
                        sys_button_set_move[i, 1, 0] = -1;
                        sys_button_set_move[i, 1, 1] = -1;
                        // The start position in move row 2 is taken only on the first press, so a
                        // slot that is already pressed keeps its original start point.
                        if (sys_button_set_idx[i] == -1) {
                            sys_button_set_move[i, 2, 0] = x;
                            sys_button_set_move[i, 2, 1] = y;
                        }
                        switch (sys_key_proc[i]) {
                            case 0:     //　何もしない
                                break;
                            case 1:     //　10キー
                                key_on_proc_menu(i, (int)SYS_KEY_BUTTON_ON);
                                break;
                            case 2:   //　ボタン
                                key_on_proc(i, (int)SYS_KEY_BUTTON_ON);
                                break;
                            case 3:   //　アナログ
                                key_on_proc_ana(i, (int)SYS_KEY_BUTTON_ON);
                                break;
                        }
                        // The off bit is cleared in both halves, so an older release in the other
                        // half cannot cancel this press in sys_key_ctrl. The on bit goes only into
                        // the current half.
                        sys_off_key_buff[(int)sys_key_buff_idx] &= ~key_idx_flg_tbl[i];
                        sys_off_key_buff[(int)((sys_key_buff_idx + 1) & 1)] &= ~key_idx_flg_tbl[i];
                        sys_on_key_buff[(int)sys_key_buff_idx] |= key_idx_flg_tbl[i];
                        last_sys_key_buff[item] = key_idx_flg_tbl[i];
                        sys_button_set_idx[i] = (int)SYS_KEY_BUTTON_ON;
                        return;
                    }
                    in_key_work |= key_idx_flg_tbl[i];
                }
            }
        }
    }
}

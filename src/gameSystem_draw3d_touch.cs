/*
 * Handles per-frame input, camera and object helpers for a Unity game class. game_exec is the
 * frame entry: it calls onTouchEvent, which maps touches to view coordinates, gives each contact
 * one of three slots and sends down, move and up events to onTouchEventSub. onTouchEventSub
 * converts each event to canvas coordinates and writes it into the sys_touch_on_buff ring.
 * Per-slot state in old_mv_x/old_mv_y, where -1 means the slot is up, and the count
 * sys_key_old_cnt carry the touch passes across frames. game_exec then steps the kakin_req_flg and
 * gameMode states, paints, and registers on-screen key areas, while the camera and object helpers
 * set the Unity camera and recolor, move, turn or scale objects held in GSYS.cobj_data_obj.
 */
using System;
using UnityEngine;

public partial class gameSystem
{
    /// <summary>
    /// Tints one battle character. The color is the current field's row of
    /// btl_chr_amb_light_col_tbl multiplied channel by channel by r, g, b and a, so r = g = b = a =
    /// 1 gives the table color itself. With an empty ren_name every renderer under the object is
    /// tinted; otherwise only renderers with that name are. When max_ofs is 0 the shadow object is
    /// also updated and the raw a is stored in btl_chr_alpha_now.
    /// </summary>
    private void g3d_col_set_chr_sub(gameSystem.GameLib app, int chr_idx, float r, float g, float b, float a, int max_ofs, int hako_idx, string ren_name)
    {
        int gobj_idx;
        int shadow_idx;
        int chr_no;
        float alpha = a;
        // chr_no is needed by the else branch and by the alpha record at the end, so it is read
        // whether or not chr_idx falls in the first range.
        chr_no = btl_area_chr_get(app, chr_idx);
        // Indices below 6 + max_ofs take their object index from scr_hensu at 0x4bb + chr_idx. The
        // rest are placed 8 past the first slot, offset by chr_no minus btl_ply_max, e.g. chr_no 5
        // with btl_ply_max 4 gives object 9.
        if (chr_idx < (6 + max_ofs))
        {
            gobj_idx = app.scr_hensu[0x4bb + chr_idx];
            if (ren_name == string.Empty)
            {
                this.g3d_col_set(gobj_idx, new Color(btl_chr_amb_light_col_tbl[app.keep_btl_field][0] * r, btl_chr_amb_light_col_tbl[app.keep_btl_field][1] * g, btl_chr_amb_light_col_tbl[app.keep_btl_field][2] * b, btl_chr_amb_light_col_tbl[app.keep_btl_field][3] * a));
            }
            else
            {
                this.g3d_col_set2(gobj_idx, new Color(btl_chr_amb_light_col_tbl[app.keep_btl_field][0] * r, btl_chr_amb_light_col_tbl[app.keep_btl_field][1] * g, btl_chr_amb_light_col_tbl[app.keep_btl_field][2] * b, btl_chr_amb_light_col_tbl[app.keep_btl_field][3] * a), ren_name);
            }
        }
        else
        {
            gobj_idx = 8 + (chr_no - app.btl_ply_max);
            if (ren_name == string.Empty)
            {
                this.g3d_col_set(gobj_idx, new Color(btl_chr_amb_light_col_tbl[app.keep_btl_field][0] * r, btl_chr_amb_light_col_tbl[app.keep_btl_field][1] * g, btl_chr_amb_light_col_tbl[app.keep_btl_field][2] * b, btl_chr_amb_light_col_tbl[app.keep_btl_field][3] * a));
            }
            else
            {
                this.g3d_col_set2(gobj_idx, new Color(btl_chr_amb_light_col_tbl[app.keep_btl_field][0] * r, btl_chr_amb_light_col_tbl[app.keep_btl_field][1] * g, btl_chr_amb_light_col_tbl[app.keep_btl_field][2] * b, btl_chr_amb_light_col_tbl[app.keep_btl_field][3] * a), ren_name);
            }
        }
        // The shadow is set only when max_ofs is 0 and shadow_use_flg is off. It stays white and
        // takes 70% of the requested alpha, e.g. a = 0.5 gives 0.35. Its index follows the same
        // two ranges as the body object, shifted by KEY_DIR_28 or starting at 0x3b.
        if ((max_ofs == 0) && !app.shadow_use_flg)
        {
            if (chr_idx < (6 + max_ofs))
            {
                shadow_idx = KEY_DIR_28 + app.scr_hensu[0x4bb + chr_idx];
            }
            else
            {
                shadow_idx = 0x3b + (chr_no - app.btl_ply_max);
            }
            this.g3d_col_set(shadow_idx, new Color(1f, 1f, 1f, a * 0.7f));
        }
        // alpha holds the caller's a before any table scaling, so btl_chr_alpha_now keeps the
        // requested value, not the tinted one.
        if (max_ofs == 0)
        {
            app.btl_chr_alpha_now[chr_no] = alpha;
        }
    }

    /// <summary>
    /// Null slots in GSYS.cobj_data_obj are tolerated because g3d_col_set_sub checks for null.
    /// </summary>
    private void g3d_col_set(int gobj_idx, Color col)
    {
        this.g3d_col_set_sub(GSYS.cobj_data_obj[gobj_idx], col);
    }

    /// <summary>
    /// Sets col on every material of every Renderer found by GetComponentsInChildren, which
    /// includes obj itself. In Unity, reading Renderer.materials gives instances owned by that
    /// renderer, so the shared material asset is left unchanged.
    /// </summary>
    private void g3d_col_set_sub(GameObject obj, Color col)
    {
        if (obj != null)
        {
            int ren_idx;
            int mat_idx;
            int ren_cnt;
            int mat_cnt;
            Renderer[] componentsInChildren = obj.GetComponentsInChildren<Renderer>();
            ren_cnt = componentsInChildren.Length;
            for (ren_idx = 0; ren_idx < ren_cnt; ren_idx++)
            {
                mat_cnt = componentsInChildren[ren_idx].materials.Length;
                for (mat_idx = 0; mat_idx < mat_cnt; mat_idx++)
                {
                    componentsInChildren[ren_idx].materials[mat_idx].color = col;
                }
            }
        }
    }

    private void g3d_col_set2(int gobj_idx, Color col, string ren_name)
    {
        this.g3d_col_set_sub2(GSYS.cobj_data_obj[gobj_idx], col, ren_name);
    }

    /// <summary>
    /// Same walk as g3d_col_set_sub, but a renderer is changed only when its GameObject name equals
    /// ren_name exactly. If no renderer matches, nothing changes.
    /// </summary>
    private void g3d_col_set_sub2(GameObject obj, Color col, string ren_name)
    {
        if (obj != null)
        {
            int ren_idx;
            int mat_idx;
            int ren_cnt;
            int mat_cnt;
            Renderer[] componentsInChildren = obj.GetComponentsInChildren<Renderer>();
            ren_cnt = componentsInChildren.Length;
            for (ren_idx = 0; ren_idx < ren_cnt; ren_idx++)
            {
                if (ren_name == componentsInChildren[ren_idx].name)
                {
                    mat_cnt = componentsInChildren[ren_idx].materials.Length;
                    for (mat_idx = 0; mat_idx < mat_cnt; mat_idx++)
                    {
                        componentsInChildren[ren_idx].materials[mat_idx].color = col;
                    }
                }
            }
        }
    }

    /// <summary>
    /// req_flush(1) comes before g3d_req_init, so any requests still queued are flushed before the
    /// new view rectangle and clip range are set.
    /// </summary>
    private void draw3d_start_sub(int x, int y, int w, int h, float c_near, float c_far)
    {
        this.req_flush(1);
        this.g3d_req_init(x, y, w, h, c_near, c_far);
    }

    private void draw3d_start(int x, int y, int w, int h)
    {
        // The default clip range is near -50 to far 1000.
        this.draw3d_start_sub(x, y, w, h, -50f, 1000f);
    }

    /// <summary>
    /// Pairs with draw3d_start: requests made between the two are flushed here before
    /// g2d_req_init(1f) runs.
    /// </summary>
    private void draw3d_end()
    {
        this.req_flush(1);
        this.g2d_req_init(1f);
    }

    private Vector3 draw3d_camera_pos_get()
    {
        Camera component = this.gcam.GetComponent<Camera>();
        return component.transform.position;
    }

    private Quaternion draw3d_camera_rot_get()
    {
        Camera component = this.gcam.GetComponent<Camera>();
        return component.transform.rotation;
    }

    /// <summary>
    /// Returns cam_vec with a per-call offset and advances a shake counter, so each call counts as
    /// one step. While cam_shake_flg is set, (cam_shake_time / 2) &amp; 3 repeats every 8 calls:
    /// counts 0-1 lift y by 0.1, counts 4-5 move x by 0.2 and y down by 0.1, and the rest add
    /// nothing. cam_shake_time2 takes over only when cam_shake_flg is off, and it counts down to 0.
    /// </summary>
    private Vector3 shake_cam_chk(Vector3 cam_vec)
    {
        int phase;
        if (this.cam_shake_flg)
        {
            phase = (this.cam_shake_time / 2) & 3;
            if (phase == 0)
            {
                cam_vec.y += 0.1f;
            }
            else if (phase == 2)
            {
                cam_vec.x += 0.2f;
                cam_vec.y -= 0.1f;
            }
            this.cam_shake_time++;
        }
        else if (this.cam_shake_time2 != 0)
        {
            // The & 2 test reads bit 1 of the counter, so the +0.01 nudge is applied on counts
            // whose bit 1 is clear, e.g. 5 and 4 but not 7 and 6.
            phase = this.cam_shake_time2 & 2;
            if (phase == 0)
            {
                cam_vec.y += 0.01f;
                cam_vec.x += 0.01f;
            }
            else if (phase == 1)
            {
                cam_vec.x -= 0.01f;
                cam_vec.y -= 0.01f;
            }
            this.cam_shake_time2--;
        }
        return cam_vec;
    }

    /// <summary>
    /// Fits the game's screen_width x screen_height aspect into the camera by shrinking Camera.rect
    /// and centering it. The rect is reset to full first so that pixelHeight and pixelWidth report
    /// the whole output. Example: a 960x640 game (ratio 0.667) on 2400x1080 output (ratio 0.45) has
    /// the larger game ratio, so view_frac = 0.45 / 0.667 = 0.675 and the rect starts at x = 0.1625
    /// with width 0.675, leaving equal side bars.
    /// </summary>
    private void cam_aspect_chk()
    {
        float target_ratio = ((float)this.screen_height) / ((float)this.screen_width);
        Camera component = this.gcam.GetComponent<Camera>();
        component.rect = new Rect(0f, 0f, 1f, 1f);
        float device_ratio = ((float)this.gcam.GetComponent<Camera>().pixelHeight) / ((float)this.gcam.GetComponent<Camera>().pixelWidth);
        float view_frac = 0f;
        if (target_ratio > device_ratio)
        {
            view_frac = device_ratio / target_ratio;
            component = this.gcam.GetComponent<Camera>();
            component.rect = new Rect((1f - view_frac) * 0.5f, 0f, view_frac, 1f);
        }
        else
        {
            // Here the output is relatively taller, so the bars go at top and bottom instead.
            // Equal ratios give view_frac 1 and the full rect.
            view_frac = target_ratio / device_ratio;
            component = this.gcam.GetComponent<Camera>();
            component.rect = new Rect(0f, (1f - view_frac) * 0.5f, 1f, view_frac);
        }
    }

    /// <summary>
    /// Of the three camera setters here, only this one applies shake_cam_chk and cam_aspect_chk.
    /// Each call advances the shake counter once.
    /// </summary>
    private void draw3d_camera2(Vector3 cam, Quaternion rot, Vector3 up, float fov)
    {
        Camera component = this.gcam.GetComponent<Camera>();
        component.transform.position = this.shake_cam_chk(cam);
        component.transform.up = up;
        component.transform.rotation = rot;
        component.fieldOfView = fov;
        this.cam_aspect_chk();
    }

    /// <summary>
    /// Places the camera at cam and turns it to face look; no shake or aspect change is applied.
    /// </summary>
    private void draw3d_camera(Vector3 cam, Vector3 look, Vector3 up)
    {
        Camera component = this.gcam.GetComponent<Camera>();
        component.transform.position = cam;
        component.transform.up = up;
        component.transform.LookAt(look);
    }

    /// <summary>
    /// In Unity, setting worldToCameraMatrix overrides the view built from the transform until the
    /// matrix is reset, so transform-based setters no longer affect the view.
    /// </summary>
    private void draw3d_camera(Matrix4x4 mat)
    {
        this.gcam.GetComponent<Camera>().worldToCameraMatrix = mat;
    }

    /// <summary>
    /// Sets the absolute world position; empty slots are skipped.
    /// </summary>
    private void M_postTranslate2(int cobj_num, float x, float y, float z)
    {
        if (GSYS.cobj_data_obj[cobj_num] != null)
        {
            GSYS.cobj_data_obj[cobj_num].transform.position = new Vector3(x, y, z);
        }
    }

    /// <summary>
    /// Transform.Rotate adds the Euler angles, in degrees and about local axes by default, to the
    /// current rotation. Repeated calls therefore accumulate, unlike M_postRotate.
    /// </summary>
    private void M_postRotate2(int cobj_num, float x, float y, float z)
    {
        Vector3 eulers = new Vector3(x, y, z);
        if (GSYS.cobj_data_obj[cobj_num] != null)
        {
            GSYS.cobj_data_obj[cobj_num].transform.Rotate(eulers);
        }
    }

    /// <summary>
    /// Replaces the rotation outright with Quaternion.Euler in degrees, so two calls with the same
    /// angles give the same result.
    /// </summary>
    private void M_postRotate(int cobj_num, float x, float y, float z)
    {
        Vector3 euler = new Vector3(x, y, z);
        if (GSYS.cobj_data_obj[cobj_num] != null)
        {
            GSYS.cobj_data_obj[cobj_num].transform.rotation = Quaternion.Euler(euler);
        }
    }

    /// <summary>
    /// localScale is relative to the parent, so the visible size also depends on any parent scale.
    /// </summary>
    private void M_postScale(int cobj_num, float x, float y, float z)
    {
        Vector3 scale = new Vector3(x, y, z);
        if (GSYS.cobj_data_obj[cobj_num] != null)
        {
            GSYS.cobj_data_obj[cobj_num].transform.localScale = scale;
        }
    }

    /// <summary>
    /// Clears all 200 entries of keep_read_tex_name to the empty string.
    /// </summary>
    private void keep_read_tex_name_reset()
    {
        for (int i = 0; i < 200; i++)
        {
            this.keep_read_tex_name[i] = string.Empty;
        }
    }

    /// <summary>
    /// For mode 0 the OS name and the graphics device name are matched against several substrings.
    /// Any other mode skips the checks and returns 0.
    /// </summary>
    private int hard_shadow_chk(int mode)
    {
        string str;
        int ret = 0;
        if (mode == 0)
        {
            str = SystemInfo.operatingSystem;
            if (str.Contains("OS 2"))
            {
                ret = 0;
            }
            str = SystemInfo.graphicsDeviceName;
            if (str.Contains("Tegra"))
            {
                ret = 0;
            }
            if (str.Contains("Adreno (TM) 205") || str.Contains("Adreno (TM) 220"))
            {
                ret = 0;
            }
            if (str.Contains("PowerVR"))
            {
                ret = 0;
            }
        }
        return ret;
    }

    /// <summary>
    /// Runs once per frame from game_exec. It turns Unity touches into down (0), up (1) and move
    /// (2) calls to onTouchEventSub, and it has a separate path for the left mouse button. Up to
    /// three contacts are handled: each is mapped to game coordinates in key_newx/key_newy and to a
    /// slot 0-2 in key_newidx. A slot counts as held while old_mv_x[slot] is not -1. The touch
    /// positions are cleared at the start, so they hold only this frame's values.
    /// </summary>
    public void onTouchEvent()
    {
        int x = 0;
        int y = 0;
        int num3 = 0;
        int j = -1;
        int ofs_add;
        int slot;
        int ofs;
        int changed_idx;
        int touchCount;
        this.touch_pos_clr();
        this.flick_end_flg = 0;
        // Exactly one of the back-key, menu-key and other-key handlers runs each frame.
        if (Input.GetKeyDown((KeyCode)KEY_DIR_13))
        {
            this.onKeyEventBack(0);
        }
        else if (Input.GetKeyDown(KeyCode.Menu))
        {
            this.onKeyEventMenu();
        }
        else
        {
            this.icade_key_event_chk();
        }
        int i = 0;
        if (num3 == 0)
        {
            touchCount = Input.touchCount;
            // touchCount is capped at 3 for the event passes, and the mapping loop below also
            // stops at 3, so any further fingers are ignored.
            if (touchCount > 3)
            {
                touchCount = 3;
            }
            for (i = 0; i < Input.touchCount; i++)
            {
                if (i < 3)
                {
                    Touch touch = Input.GetTouch(i);
                    changed_idx = i;
                    Vector2 position = touch.position;
                    x = (int)position.x;
                    y = (int)touch.position.y;
                    // Unity reports touch y from the bottom, so subtracting it from pixelHeight
                    // makes y grow downward. With screen_rotate set, both axes are mirrored again,
                    // which gives a 180-degree turn.
                    y = this.camera.pixelHeight - y;
                    if (this.screen_rotate != 0)
                    {
                        x = this.camera.pixelWidth - x;
                        y = this.camera.pixelHeight - y;
                    }
                    // Converts screen pixels to view units, e.g. x = 440 with view_x 40 and
                    // view_scale 2 gives 200.
                    this.key_newx[i] = (int)((x - this.view_x) / this.view_scale);
                    this.key_newy[i] = (int)((y - this.view_y) / this.view_scale);
                    ofs = 0;
                    // Moving touches pass 0 and 80 to getPointerId, and other phases pass
                    // KEY_DIR_12 for both values.
                    ofs_add = 80;
                    if (touch.phase != TouchPhase.Moved)
                    {
                        ofs = KEY_DIR_12;
                        ofs_add = KEY_DIR_12;
                    }
                    // With sys_save[KEY_DIR_4] at 0, the fingerId is used as the slot when it is
                    // 0-2. A larger fingerId is looked up with getPointerId, first with the
                    // offsets and then with twice the offsets. If both lookups fail, the touch
                    // goes to slot 2, e.g. fingerId 4 with both lookups returning -1 ends in slot
                    // 2.
                    if (this.gameLibWork.sys_save[KEY_DIR_4] == 0)
                    {
                        this.key_newidx[i] = touch.fingerId;
                        if (this.key_newidx[i] >= 3)
                        {
                            this.key_newidx[i] = -1;
                            int k = 1;
                            while ((this.key_newidx[i] == -1) && (k < 3))
                            {
                                this.key_newidx[i] = this.getPointerId(this.key_newx[i], this.key_newy[i], ofs * k, ofs_add * k);
                                k++;
                            }
                        }
                        if (this.key_newidx[i] == -1)
                        {
                            this.key_newidx[i] = 2;
                        }
                    }
                    else
                    {
                        // Otherwise the slot always comes from getPointerId, which may return -1.
                        // Touches with slot -1 are skipped by the event passes.
                        this.key_newidx[i] = this.getPointerId(this.key_newx[i], this.key_newy[i], ofs, ofs_add);
                    }
                }
            }
            // In the event pass, each touch's phase decides whether down or up events are sent,
            // and then a move check runs over all touches.
            for (i = 0; i < touchCount; i++)
            {
                changed_idx = i;
                Touch touch2 = Input.GetTouch(i);
                TouchPhase phase = touch2.phase;
                switch (phase)
                {
                    case TouchPhase.Began:
                    case TouchPhase.Stationary:
                        {
                            // key_flgp is rebuilt from scratch, with one entry set for each touch
                            // that has a slot. A down event goes out only for slots not already
                            // held (old_mv_x is -1), so a Stationary touch does not send a second
                            // down.
                            for (j = 0; j < 3; j++)
                            {
                                this.key_flgp[j] = 0;
                            }
                            for (j = 0; j < touchCount; j++)
                            {
                                x = this.key_newx[j];
                                y = this.key_newy[j];
                                slot = this.key_newidx[j];
                                if (slot != -1)
                                {
                                    this.key_flgp[j] = 1;
                                }
                            }
                            // sys_key_old_cnt counts contacts taken to be down. It is raised back
                            // to 0 if negative before new downs are added.
                            if (sys_key_old_cnt < 0L)
                            {
                                sys_key_old_cnt = 0L;
                            }
                            for (j = 0; j < 3; j++)
                            {
                                if ((this.key_flgp[j] != 0) && (this.old_mv_x[this.key_newidx[j]] == -1))
                                {
                                    this.onTouchEventSub(this.key_newidx[j], this.key_newx[j], this.key_newy[j], 0);
                                    sys_key_old_cnt += 1L;
                                }
                            }
                            // Particles and the current and first positions are kept only for the
                            // first two touches.
                            if ((i < 2) && (this.gameLibWork.sys_save[KEY_DIR_MENU] != 0))
                            {
                                Glb.Wk.touch_particle.make_particle(x, y);
                            }
                            if (i < 2)
                            {
                                this.set_touch_pos(this.key_newidx[i], this.key_newx[i], this.key_newy[i]);
                                if (touch2.phase == TouchPhase.Began)
                                {
                                    this.set_first_touch_pos(this.key_newidx[i], this.key_newx[i], this.key_newy[i]);
                                }
                            }
                            break;
                        }
                    case TouchPhase.Ended:
                    case TouchPhase.Canceled:
                        {
                            // touchCount is lowered once for each up sent below and restored
                            // afterwards. The lowered value goes into sys_key_old_cnt, while the
                            // move pass still walks every touch. E.g. 2 held contacts with one up
                            // sent leave sys_key_old_cnt at 1.
                            int touch_cnt_save = touchCount;
                            // When the recorded contacts number at least the touches now reported,
                            // every index whose flag is still set and whose slot is held gets an
                            // up at its last stored point. Otherwise only the ending touch's slot
                            // is released.
                            if (sys_key_old_cnt >= touchCount)
                            {
                                for (j = 0; j < 3; j++)
                                {
                                    this.key_flgp[j] = 1;
                                }
                                for (j = 0; j < touchCount; j++)
                                {
                                    x = this.key_newx[j];
                                    y = this.key_newy[j];
                                    slot = this.key_newidx[j];
                                    if (slot != -1)
                                    {
                                        this.key_flgp[j] = 0;
                                    }
                                }
                                if (this.key_newidx[changed_idx] != -1)
                                {
                                    this.key_flgp[this.key_newidx[changed_idx]] = 1;
                                }
                                for (j = 0; j < 3; j++)
                                {
                                    if (((this.key_flgp[j] != 0) && (this.key_newidx[j] != -1)) && (this.old_mv_x[this.key_newidx[j]] != -1))
                                    {
                                        this.onTouchEventSub(this.key_newidx[j], this.old_mv_x[this.key_newidx[j]], this.old_mv_y[this.key_newidx[j]], 1);
                                        touchCount--;
                                    }
                                }
                            }
                            else
                            {
                                slot = this.key_newidx[changed_idx];
                                if ((slot != -1) && (this.old_mv_x[slot] != -1))
                                {
                                    this.onTouchEventSub(slot, this.old_mv_x[slot], this.old_mv_y[slot], 1);
                                }
                            }
                            // The last position uses this frame's mapped point, clamped to the
                            // display by set_last_touch_pos.
                            this.set_last_touch_pos(this.key_newidx[i], this.key_newx[i], this.key_newy[i]);
                            sys_key_old_cnt = touchCount;
                            touchCount = touch_cnt_save;
                            break;
                        }
                }
                // changed_idx keeps the touch that just changed phase out of the move pass. A Moved
                // touch keeps none out.
                if (touch2.phase == TouchPhase.Moved)
                {
                    changed_idx = -1;
                }
                // In the move pass, a touch that is already held sends a move when its point
                // differs from old_mv or its phase is Moved. onTouchEventSub then drops moves
                // under 3 pixels on both axes.
                for (j = 0; j < touchCount; j++)
                {
                    if (this.key_newidx[j] != -1)
                    {
                        x = this.key_newx[j];
                        y = this.key_newy[j];
                        slot = this.key_newidx[j];
                        if ((j != changed_idx) && (this.old_mv_x[slot] != -1))
                        {
                            if (((this.old_mv_x[slot] != x) || (this.old_mv_y[slot] != y)) || (touch2.phase == TouchPhase.Moved))
                            {
                                this.onTouchEventSub(slot, x, y, 2);
                                if (j < 2)
                                {
                                    if (this.gameLibWork.sys_save[KEY_DIR_MENU] != 0)
                                    {
                                        Glb.Wk.touch_particle.make_particle(x, y);
                                    }
                                    this.set_touch_pos(this.key_newidx[j], this.key_newx[j], this.key_newy[j]);
                                }
                            }
                        }
                    }
                }
            }
            // The pinch uses the raw pixel distance between the first two touches. A
            // pinch_old_dist of 9999 means there is no earlier reading.
            if (Input.touchCount >= 2)
            {
                Touch touch3 = Input.GetTouch(0);
                Touch touch4 = Input.GetTouch(1);
                this.pinch_dist = Vector2.Distance(touch3.position, touch4.position);
                if (this.pinch_old_dist != 9999f)
                {
                    float dist_diff = this.pinch_dist - this.pinch_old_dist;
                    // Before a pinch starts the baseline is not updated, so the 50-pixel threshold
                    // is measured from the first reading. E.g. readings of 200, then 230 (change
                    // 30, no pinch), then 260 (change 60) start the pinch and clear the touch
                    // positions.
                    if (this.pinch_flg == 0)
                    {
                        if (dist_diff < 0f)
                        {
                            dist_diff *= -1f;
                        }
                        if (dist_diff > 50f)
                        {
                            this.pinch_flg = 1;
                            this.touch_pos_clr();
                        }
                    }
                    else if (dist_diff > 3f)
                    {
                        // Once pinching, the baseline follows each frame: growth over 3 pixels
                        // sets 3, shrinking over 3 pixels sets 2, and any smaller change keeps 1.
                        this.pinch_flg = 3;
                    }
                    else if (dist_diff < -3f)
                    {
                        this.pinch_flg = 2;
                    }
                    else
                    {
                        this.pinch_flg = 1;
                    }
                }
                if ((this.pinch_flg != 0) || (this.pinch_old_dist == 9999f))
                {
                    this.pinch_old_dist = this.pinch_dist;
                }
            }
            else
            {
                // Fewer than two touches end any pinch. Positions are cleared if a pinch was
                // active, and the baseline returns to 9999.
                if (this.pinch_flg != 0)
                {
                    this.touch_pos_clr();
                }
                this.pinch_flg = 0;
                this.pinch_old_dist = 9999f;
            }
        }
        else if (Input.GetMouseButtonDown(0) || (Input.GetMouseButtonUp(0) || Input.GetMouseButton(0)))
        {
            // In the mouse path the left button acts as a single contact at index 0. A held button
            // gets the same getPointerId offsets as a Moved touch.
            changed_idx = i = 0;
            touchCount = 1;
            ofs = 0;
            ofs_add = 80;
            if (!Input.GetMouseButton(0))
            {
                ofs = KEY_DIR_12;
                ofs_add = KEY_DIR_12;
            }
            Vector3 mousePosition = Input.mousePosition;
            x = (int)mousePosition.x;
            y = (int)Input.mousePosition.y;
            y = this.camera.pixelHeight - y;
            if (this.screen_rotate != 0)
            {
                x = this.camera.pixelWidth - x;
                y = this.camera.pixelHeight - y;
            }
            this.key_newx[i] = (int)((x - this.view_x) / this.view_scale);
            this.key_newy[i] = (int)((y - this.view_y) / this.view_scale);
            // With sys_save[KEY_DIR_4] at 0 the mouse always takes slot 0; otherwise getPointerId
            // chooses the slot.
            if (this.gameLibWork.sys_save[KEY_DIR_4] == 0)
            {
                this.key_newidx[i] = 0;
                if (this.key_newidx[i] >= 3)
                {
                    this.key_newidx[i] = this.getPointerId(this.key_newx[i], this.key_newy[i], ofs, ofs_add);
                }
            }
            else
            {
                this.key_newidx[i] = this.getPointerId(this.key_newx[i], this.key_newy[i], ofs, ofs_add);
            }
            // On press or hold, flags are set by slot, and a down is sent for any slot that is
            // flagged but not yet held.
            if (Input.GetMouseButtonDown(0) || Input.GetMouseButton(0))
            {
                i = 0;
                while (i < 3)
                {
                    this.key_flgp[i] = 0;
                    i++;
                }
                for (j = 0; j < touchCount; j++)
                {
                    x = this.key_newx[j];
                    y = this.key_newy[j];
                    slot = this.key_newidx[j];
                    if (slot != -1)
                    {
                        this.key_flgp[slot] = 1;
                    }
                }
                if (sys_key_old_cnt < 0L)
                {
                    sys_key_old_cnt = 0L;
                }
                for (i = 0; i < 3; i++)
                {
                    if ((this.key_flgp[i] != 0) && (this.old_mv_x[i] == -1))
                    {
                        this.onTouchEventSub(i, this.key_newx[i], this.key_newy[i], 0);
                        sys_key_old_cnt += 1L;
                    }
                }
                if (this.gameLibWork.sys_save[KEY_DIR_MENU] != 0)
                {
                    Glb.Wk.touch_particle.make_particle(x, y);
                }
                this.set_touch_pos(this.key_newidx[0], this.key_newx[0], this.key_newy[0]);
                if (Input.GetMouseButtonDown(0))
                {
                    this.set_first_touch_pos(this.key_newidx[0], this.key_newx[0], this.key_newy[0]);
                }
            }
            else if (Input.GetMouseButtonUp(0))
            {
                // A release follows the same up logic as an ended touch, with index 0 as the
                // changed contact.
                int touch_cnt_save = touchCount;
                if (sys_key_old_cnt >= touchCount)
                {
                    i = 0;
                    while (i < 3)
                    {
                        this.key_flgp[i] = 1;
                        i++;
                    }
                    for (j = 0; j < touchCount; j++)
                    {
                        x = this.key_newx[j];
                        y = this.key_newy[j];
                        slot = this.key_newidx[j];
                        if (slot != -1)
                        {
                            this.key_flgp[slot] = 0;
                        }
                    }
                    if (this.key_newidx[changed_idx] != -1)
                    {
                        this.key_flgp[this.key_newidx[changed_idx]] = 1;
                    }
                    for (i = 0; i < 3; i++)
                    {
                        if ((this.key_flgp[i] != 0) && (this.old_mv_x[i] != -1))
                        {
                            this.onTouchEventSub(i, this.old_mv_x[i], this.old_mv_y[i], 1);
                            touchCount--;
                        }
                    }
                }
                else
                {
                    slot = this.key_newidx[changed_idx];
                    if ((slot != -1) && (this.old_mv_x[slot] != -1))
                    {
                        this.onTouchEventSub(slot, this.old_mv_x[slot], this.old_mv_y[slot], 1);
                    }
                }
                this.set_last_touch_pos(this.key_newidx[0], this.key_newx[0], this.key_newy[0]);
                sys_key_old_cnt = touchCount;
                touchCount = touch_cnt_save;
            }
            // While the button is held nothing is excluded from the move pass. On release index 0
            // is excluded, because its up was already sent.
            if (Input.GetMouseButton(0))
            {
                changed_idx = -1;
            }
            for (i = 0; i < touchCount; i++)
            {
                if (this.key_newidx[i] != -1)
                {
                    x = this.key_newx[i];
                    y = this.key_newy[i];
                    slot = this.key_newidx[i];
                    if ((i != changed_idx) && (this.old_mv_x[slot] != -1))
                    {
                        if ((this.old_mv_x[slot] != x) || (this.old_mv_y[slot] != y))
                        {
                            this.onTouchEventSub(slot, x, y, 2);
                        }
                    }
                    // Index 0 gets its particle and clamped position every frame it has a slot,
                    // even when no move was sent.
                    if (i == 0)
                    {
                        if (this.gameLibWork.sys_save[KEY_DIR_MENU] != 0)
                        {
                            Glb.Wk.touch_particle.make_particle(x, y);
                        }
                        this.set_touch_pos(this.key_newidx[i], this.key_newx[i], this.key_newy[i]);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Converts one event for slot idx into canvas coordinates and appends it to the current bank
    /// of sys_touch_on_buff. ev 0 is a down, 1 an up and 2 a move. The buffer stores these as codes
    /// 0, 2 and 1 in element 0, with x and y in elements 1 and 2.
    /// </summary>
    public void onTouchEventSub(int idx, int x, int y, int ev)
    {
        int dx;
        int dy;
        // Moves within 2 pixels of the last stored point on both axes are dropped without changing
        // any state. From (100,100), a move to (102,98) is dropped but (103,100) goes through.
        if (ev == 2)
        {
            dx = this.old_mv_x[idx] - x;
            dy = this.old_mv_y[idx] - y;
            if (dx < 0)
            {
                dx *= -1;
            }
            if (dy < 0)
            {
                dy *= -1;
            }
            if ((dx < 3) && (dy < 3))
            {
                return;
            }
        }
        // old_mv keeps the raw view-space point, which the up path and the move threshold compare
        // against.
        this.old_mv_x[idx] = x;
        this.old_mv_y[idx] = y;
        // With the canvas turned 180 degrees, the point is shifted by the touch area's far-side
        // margin and mirrored inside touch_screen_width x touch_screen_height. calac_key_x is
        // worked out once, on first use while it holds -9999. Example: sys_width 1000,
        // touch_offwidth 20 and touch_screen_width 960 give calac_key_x 20, so x = 500 becomes 960
        // - 480 = 480.
        if (this.canvas_rotate == 180f)
        {
            if (this.calac_key_x == -9999)
            {
                this.calac_key_x = this.sys_width - (this.touch_offwidth + this.touch_screen_width);
                this.calac_key_y = this.sys_height - (this.touch_offheight + this.touch_screen_height);
            }
            x -= this.calac_key_x;
            y -= this.calac_key_y;
            x = this.touch_screen_width - x;
            y = this.touch_screen_height - y;
        }
        else
        {
            x -= this.touch_offwidth;
            y -= this.touch_offheight;
        }
        // Divides by canvas_scale and truncates to int, e.g. 301 / 1.5 becomes 200.
        x = (int)(x / this.canvas_scale);
        y = (int)(y / this.canvas_scale);
        this.old_mv_x2[idx] = x;
        this.old_mv_y2[idx] = y;
        // buf_idx is the write position for this bank. The counter wraps at SYS_TOUCH_MAX, so
        // after a wrap the entries from earlier in the cycle are written over.
        int buf_idx = sys_touch_on_cnt[sys_touch_swap];
        sys_touch_on_cnt[sys_touch_swap] = (sys_touch_on_cnt[sys_touch_swap] + 1) % SYS_TOUCH_MAX;
        switch (ev)
        {
            case 0:
                // A down also raises shared_data.touch_sensor_flg.
                this.shared_data.touch_sensor_flg = 1;
                sys_touch_on_buff[sys_touch_swap, buf_idx, 0] = 0;
                sys_touch_on_buff[sys_touch_swap, buf_idx, 1] = x;
                sys_touch_on_buff[sys_touch_swap, buf_idx, 2] = y;
                break;

            case 1:
                sys_touch_on_buff[sys_touch_swap, buf_idx, 0] = 2;
                sys_touch_on_buff[sys_touch_swap, buf_idx, 1] = x;
                sys_touch_on_buff[sys_touch_swap, buf_idx, 2] = y;
                // An up marks the slot free by setting both position pairs to -1, so the next
                // contact in this slot starts with a down.
                this.old_mv_x[idx] = -1;
                this.old_mv_y[idx] = -1;
                this.old_mv_x2[idx] = -1;
                this.old_mv_y2[idx] = -1;
                break;

            case 2:
                sys_touch_on_buff[sys_touch_swap, buf_idx, 0] = 1;
                sys_touch_on_buff[sys_touch_swap, buf_idx, 1] = x;
                sys_touch_on_buff[sys_touch_swap, buf_idx, 2] = y;
                break;
        }
    }

    /// <summary>
    /// Stores the point clamped to 0..disp_width and 0..disp_height, e.g. (700, -3) on a 640-wide
    /// display becomes (640, 0). Because of the clamp, -1 can only come from touch_pos_clr, so it
    /// keeps meaning no touch.
    /// </summary>
    public void set_touch_pos(int idx, int x, int y)
    {
        this.touch_pos_x[idx] = x;
        this.touch_pos_y[idx] = y;
        if (this.touch_pos_x[idx] < 0)
        {
            this.touch_pos_x[idx] = 0;
        }
        else if (this.touch_pos_x[idx] > this.disp_width)
        {
            this.touch_pos_x[idx] = this.disp_width;
        }
        if (this.touch_pos_y[idx] < 0)
        {
            this.touch_pos_y[idx] = 0;
        }
        else if (this.touch_pos_y[idx] > this.disp_height)
        {
            this.touch_pos_y[idx] = this.disp_height;
        }
    }

    /// <summary>
    /// Applies the same clamping as set_touch_pos to the position where a contact ended.
    /// </summary>
    public void set_last_touch_pos(int idx, int x, int y)
    {
        this.last_touch_pos_x[idx] = x;
        this.last_touch_pos_y[idx] = y;
        if (this.last_touch_pos_x[idx] < 0)
        {
            this.last_touch_pos_x[idx] = 0;
        }
        else if (this.last_touch_pos_x[idx] > this.disp_width)
        {
            this.last_touch_pos_x[idx] = this.disp_width;
        }
        if (this.last_touch_pos_y[idx] < 0)
        {
            this.last_touch_pos_y[idx] = 0;
        }
        else if (this.last_touch_pos_y[idx] > this.disp_height)
        {
            this.last_touch_pos_y[idx] = this.disp_height;
        }
    }

    /// <summary>
    /// Applies the same clamping to the position where a contact began.
    /// </summary>
    public void set_first_touch_pos(int idx, int x, int y)
    {
        this.first_touch_pos_x[idx] = x;
        this.first_touch_pos_y[idx] = y;
        if (this.first_touch_pos_x[idx] < 0)
        {
            this.first_touch_pos_x[idx] = 0;
        }
        else if (this.first_touch_pos_x[idx] > this.disp_width)
        {
            this.first_touch_pos_x[idx] = this.disp_width;
        }
        if (this.first_touch_pos_y[idx] < 0)
        {
            this.first_touch_pos_y[idx] = 0;
        }
        else if (this.first_touch_pos_y[idx] > this.disp_height)
        {
            this.first_touch_pos_y[idx] = this.disp_height;
        }
    }

    /// <summary>
    /// Sets every slot's current, first and last positions to -1, the no-touch value. It runs at
    /// the start of each onTouchEvent and when a pinch starts or ends.
    /// </summary>
    public void touch_pos_clr()
    {
        for (int i = 0; i < 3; i++)
        {
            this.touch_pos_x[i] = -1;
            this.touch_pos_y[i] = -1;
            this.last_touch_pos_x[i] = -1;
            this.last_touch_pos_y[i] = -1;
            this.first_touch_pos_x[i] = -1;
            this.first_touch_pos_y[i] = -1;
        }
    }

    /// <summary>
    /// Passes a fixed value to Binding.priritec_point_max_set; it runs once, in startup mode 0.
    /// </summary>
    public void priritec_kakin_init()
    {
        Binding.priritec_point_max_set(0x3a97);
    }

    /// <summary>
    /// Runs one frame of the game. Input is read first (unless not_render_flg is set), followed by
    /// sound, key and touch control, the kakin_req_flg states, painting and the gameMode step. Key
    /// areas are registered between sys_key_req(-2, ...) here and sys_key_req(-3, ...) near the
    /// end. sys_key_ctrl_end and drag_area_clr then close the frame.
    /// </summary>
    public void game_exec()
    {
        int num;
        int lang;
        int keep_key_deg = 0;
        if (this.not_render_flg == 0)
        {
            this.onTouchEvent();
            this.double_touch_ctrl();
        }
        Slb.SndDrv.snd_drv_ctrl();
        this.sys_touch_ctrl();
        this.key_ctrl();
        this.icade_key_ctrl();
        this.sys_key_req(-2, -1, -1, -1, -1, 0, 0);
        this.drag_area_reset();
        // State 8 waits for the Binding dialog: while priritec_point_dialog is not -1, the frame
        // returns here and nothing below runs, painting included. When it returns -1, the added
        // points are stored, first_exec_flg becomes 2, the plugin ends and the flag goes back to
        // 0, so this same frame can paint.
        if (this.kakin_req_flg == 8)
        {
            if ((GSYS.next_pause_wait == 0) && (GSYS.next_pause_on == 0))
            {
                if (Binding.priritec_point_dialog() != -1)
                {
                    return;
                }
                num = Binding.user_priritec_point_add_get();
                this.kakin_point_set(this.gameLibWork, num);
                this.first_exec_flg = 2;
                Binding.priritec_plugin_end();
                this.kakin_req_flg = 0;
            }
            else
            {
                // While a pause is pending or on, the screen rect is filled and the frame ends
                // without polling the dialog.
                this.fillRectRGB(0, 0, this.screen_width, this.screen_height, -16777216, -1, 1);
                return;
            }
        }
        // paint runs when no request is pending or when kakin_ans_flg or kakin_cancel_flg is set.
        // Otherwise request 6 or 7 starts the plugin and moves to state 8, and any other value
        // ends the plugin and resets the flag to 0.
        if (((this.kakin_req_flg == 0) || (this.kakin_ans_flg != 0)) || (this.kakin_cancel_flg != 0))
        {
            this.paint(this.gameLibWork);
        }
        else if (this.kakin_req_flg == 6)
        {
            this.kakin_req_flg = 8;
            Binding.priritec_plugin_init();
            Binding.priritec_point_buy();
        }
        else if (this.kakin_req_flg == 7)
        {
            this.kakin_req_flg = 8;
            Binding.priritec_plugin_init();
            Binding.priritec_point_chk();
        }
        else if (this.kakin_req_flg != 0)
        {
            Binding.priritec_plugin_end();
            this.kakin_req_flg = 0;
        }
        this.vib_ctrl();
        this.jingle_play_chk();
        // gameMode steps through startup one value per frame, from 0 to 1, 1 to 3 and 3 to 4, so
        // the main branch first runs on the fourth call. A mode of 2 also jumps to 3.
        switch (gameWork.gameMode)
        {
            case 0:
                {
                    // The language is read once. A result of 0 sets japan, any other non-negative
                    // value clears it, and a negative result leaves japan unchanged.
                    if (!this.lang_flg)
                    {
                        this.lang_flg = true;
                        lang = this.game_language_get();
                        if (lang >= 0)
                        {
                            if (lang == 0)
                            {
                                japan = true;
                            }
                            else
                            {
                                japan = false;
                            }
                        }
                    }
                    this.shared_data.sys_window_flg = KEY_DIR_18;
                    this.shared_data.syswindow_key_on_wait = 0;
                    this.shared_data.crack_flg = this.crack_chk();
                    this.model_name = Binding.model_name_get();
                    this.xplay_ctrl_init();
                    this.notify_ctrl_init();
                    this.priritec_kakin_init();
                    gameWork.gameMode = 1;
                    break;
                }
            case 1:
            case 2:
                gameWork.gameMode = 3;
                break;

            case 3:
                // not_flip_cnt is set to 2 just before the switch to mode 4.
                this.gameLibWork.not_flip_cnt = 2;
                gameWork.gameMode = 4;
                break;

            default:
                {
                    // In the main mode keep_key_deg starts at 0, so key_deg is reset after the
                    // switch unless the pad is registered below.
                    keep_key_deg = 0;
                    this.xplay_ctrl();
                    int arg = -1;
                    int mode = -1;
                    if (this.shared_data.key_spr_not_draw == 0)
                    {
                        bool key_set = false;
                        // Any of the bits in 0x221 clears the on-screen key wait at once.
                        if ((this.shared_data.sys_window_flg & 0x221) != 0)
                        {
                            this.shared_data.syswindow_key_on_wait = 0;
                        }
                        // Key areas are registered when heal_auto_pha is 0 and either the wait
                        // counter is still running or the window flags allow it. key_set records
                        // this so that the full-screen fallback below is skipped.
                        if ((this.gameLibWork.heal_auto_pha == 0) && ((this.shared_data.syswindow_key_on_wait > 0) || (((this.shared_data.sys_window_flg & 0x101) == 0) && ((((this.shared_data.sys_window_flg & KEY_DIR_18) == 0) && ((this.shared_data.sys_window_flg & KEY_DIR_2) != 0)) || ((this.shared_data.sys_window_flg & KEY_DIR_ASTER) == 0)))))
                        {
                            int scale_pct;
                            int x;
                            int y;
                            key_set = true;
                            if (this.select_btn_typ_get(this.gameLibWork) != 0)
                            {
                                scale_pct = 100;
                                x = 0x2d6 + this.disp_size_ofs;
                                y = 0x1c0 + this.screen_ofy;
                                // The size is the system image's size plus KEY_DIR_26, times
                                // scale_pct / 100 with integer division; at 100 the factor changes
                                // nothing.
                                this.sys_key_req(10, x, y, ((this.get_sys_image_size(0, 0) + KEY_DIR_26) * scale_pct) / 100, ((this.get_sys_image_size(0, 1) + KEY_DIR_26) * scale_pct) / 100, 1, 2);
                            }
                            if ((this.gameLibWork.sys_save[KEY_DIR_14] > 1) && (this.gameLibWork.sys_save[KEY_DIR_17] == 0))
                            {
                                // Keeps the wait at KEY_DIR_SC_DN or more while the KEY_DIR_2 bit
                                // is set. Since the wait drops by one per main-mode frame, the
                                // keys stay for that many frames after the bit clears.
                                if (((this.shared_data.sys_window_flg & KEY_DIR_2) != 0) && (this.shared_data.syswindow_key_on_wait < KEY_DIR_SC_DN))
                                {
                                    this.shared_data.syswindow_key_on_wait = KEY_DIR_SC_DN;
                                }
                                scale_pct = 100;
                                x = 0xac;
                                y = 0x7f;
                                // With no DEF_KEY_MOVE bits set in joy, the direction is reset to
                                // -1.
                                if ((this.gameLibWork.joy & DEF_KEY_MOVE) == 0L)
                                {
                                    this.shared_data.key_deg = -1;
                                }
                                x = (KEY_DIR_30 + this.shared_data.key_disp_ofs[0].ofsX) - this.disp_size_ofs;
                                y = (340 + this.shared_data.key_disp_ofs[0].ofsY) + this.screen_ofy;
                                // The pad's touch area is widened by half the margin on each side.
                                // With margin 180 and a 100 x 100 image, the area starts 90 left
                                // and 90 up and measures 280 x 280.
                                int margin = 180;
                                int w = this.get_sys_image_size(2, 0);
                                int h = this.get_sys_image_size(2, 1);
                                w = (w * 100) / 100;
                                h = (h * 100) / 100;
                                // A sys_save[KEY_DIR_14] of 3 scales the pad image size by
                                // KEY_ALL_WORK_IDX percent before the margin is added.
                                if (this.gameLibWork.sys_save[KEY_DIR_14] == 3)
                                {
                                    w = (w * KEY_ALL_WORK_IDX) / 100;
                                    h = (h * KEY_ALL_WORK_IDX) / 100;
                                }
                                // keep_key_deg = 1 keeps key_deg from being forced to -1 after the switch.
                                keep_key_deg = 1;
                                this.sys_key_req_num_tag(0, 6);
                                this.sys_key_req(KEY_DIR_MOVE, x - (margin / 2), y - (margin / 2), w + margin, h + margin, 1, 3);
                                if (this.shared_data.key_deg != -1)
                                {
                                    long[] numArray = new long[] { 0x40L, 0x41L, 1L, 0x81L, 0x80L, 0x88L, 8L, 0x48L };
                                    for (num = 0; num < 8; num++)
                                    {
                                        if (this.shared_data.analog_key_dir_flg == numArray[num])
                                        {
                                            break;
                                        }
                                    }
                                }
                                if (this.gameLibWork.menu_return[0] == 0)
                                {
                                    arg = 14;
                                    mode = 8;
                                    this.shared_data.menuKeyChk = _KEY_DIR_SOFT1;
                                }
                            }
                        }
                        // If no key areas were set and bit 0 of sys_window_flg is on, one area
                        // covers the whole screen. It is shifted by the negative screen offsets so
                        // that it starts at the screen's corner.
                        if (!key_set && ((this.shared_data.sys_window_flg & 1) != 0))
                        {
                            this.sys_key_req(10, -this.screen_ofx, -this.screen_ofy, this.screen_width, this.screen_height, 2, 2);
                        }
                        if (this.gameLibWork.menu_return[0] == 1)
                        {
                            arg = KEY_DIR_SC_DN;
                            mode = 8;
                            this.shared_data.menuKeyChk = _KEY_DIR_SOFT1;
                        }
                    }
                    else
                    {
                        mode = 8;
                        this.shared_data.menuKeyChk = _KEY_DIR_SOFT1;
                    }
                    // -914 is the complement of 0x391, so bits 0, 4, 7, 8 and 9 are cleared every
                    // frame and must be set again to last.
                    this.shared_data.sys_window_flg &= -914;
                    // The wait counts down by one per main-mode frame and stops at 0.
                    if (this.shared_data.syswindow_key_on_wait > 0)
                    {
                        this.shared_data.syswindow_key_on_wait--;
                    }
                    break;
                }
        }
        this.notify_ctrl();
        // key_deg survives only in frames where the pad was registered.
        if (keep_key_deg == 0)
        {
            this.shared_data.key_deg = -1;
        }
        // While key_off_stop_cnt is above 0 it counts down, and the sys_key_req(-3, ...) call is
        // skipped for that frame.
        if (this.shared_data.key_off_stop_cnt > 0)
        {
            this.shared_data.key_off_stop_cnt--;
        }
        else
        {
            this.sys_key_req(-3, -1, -1, -1, -1, 0, 0);
        }
        this.sys_key_ctrl_end();
        this.drag_area_clr();
    }
}

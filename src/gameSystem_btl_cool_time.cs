/*
 * Works out a skill's cool time and places a battle character on screen. Cool time starts from the
 * skill table, adds formation and equipment effects under set conditions, can be zeroed by a
 * script flag, and is clamped to 0..99. Screen position comes from the character's object via the
 * camera, or else from cpos_tbl, then becomes pixel coordinates.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
#pragma warning disable 0219

public partial class gameSystem {
  // Viewport positions as x,y pairs: cpos_tbl[2*idx], cpos_tbl[2*idx+1].
  private float[] cpos_tbl = {
    0.25f, 0.55f, 0.15f, 0.45f, 0.15f, 0.65f,
    0.65f, 0.45f, 0.80f, 0.45f, 0.95f, 0.45f,
    0.65f, 0.65f, 0.80f, 0.65f, 0.95f, 0.65f,
  };

  /// <summary>
  /// The mode parameter is not read.
  /// </summary>
  private int get_cool_time(GameLib app, int use_idx, int skl_idx, int mode)
  {
    int cool_time;

    cool_time = skill_data_tbl[skl_idx][1];
    if(skill_data_tbl[skl_idx][3] == 10
    || skill_data_tbl[skl_idx][9] == 75) {
      int kouka_val;
      kouka_val = jinkei_kouka_chk(app, use_idx, 14, 0);
      if(kouka_val != 0) {
        cool_time += kouka_val;
      }
    }

    if(btl_com_dat_get(app, skl_idx) == 2) {
      if(skl_idx < 18) {
        int kouka_val;
        kouka_val = soubi_kouka_chk(app, use_idx, 244);
        if(kouka_val != 0) {
          cool_time += kouka_val;
        }
      }
    } else if(btl_com_dat_get(app, skl_idx) == 9) {

    }

    {
      int kouka_val;
      kouka_val = soubi_kouka_chk(app, use_idx, 263);
      // This equipment amount applies only when nakama_kazu_get returns 0 for scr_hensu[1211 +
      // use_idx].
      if(kouka_val != 0 && nakama_kazu_get(app, app.scr_hensu[1211 + use_idx]) == 0) {
        cool_time += kouka_val;
      }
    }

    if(skill_data_tbl[skl_idx][9] == 66 && app.scr_hensu[440] != 0) {
      cool_time = 0;
    }

    // For example, a base of 3 plus an effect of -5 gives -2, which is stored as 0.
    if(cool_time < 0) {
      cool_time = 0;
    } else if(cool_time > 99) {
      cool_time = 99;
    }

    return cool_time;
  }

  private void btl_chr_2d_pos_set(GameLib app, int idx, int obj_idx, int mode = 0)
  {
    Vector3 pos_b = new Vector3(0f, 0f, 0f);
    if(GSYS.cobj_data_obj[obj_idx] != null) {
      pos_b = gcam.GetComponent<Camera>().WorldToViewportPoint(
        GSYS.cobj_data_obj[obj_idx].transform.position);
    } else if(idx < app.btl_ply_max) {
      pos_b.x = cpos_tbl[idx * 2];
      pos_b.y = cpos_tbl[idx * 2 + 1];
    } else {
      // Area 6 maps to pair 0, giving (0.25, 0.55).
      pos_b.x = cpos_tbl[(app.btl_chr_area[idx] - 6) * 2];
      pos_b.y = cpos_tbl[(app.btl_chr_area[idx] - 6) * 2 + 1];
    }
    app.btl_chr_down_x[idx] = (Int16)(pos_b.x * screen_width);
    // Viewport y grows upward and screen y grows downward, so y is flipped.
    app.btl_chr_down_y[idx] = (Int16)((1f - pos_b.y) * screen_height);
    app.btl_chr_cen_x[idx] = app.btl_chr_down_x[idx];
    // The centre sits half the character's height above its foot point.
    app.btl_chr_cen_y[idx] = (Int16)(app.btl_chr_down_y[idx] - (app.btl_chr_height[idx] >> 1));
    if(app.btl_pha == 1 || mode != 0) {
      app.btl_chr_cen_xd[idx] = app.btl_chr_cen_x[idx];
    }
  }
}

using System;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;



public partial class gameSystem
{
    // システム処理用共有エリア

    private int _code_drawString2(gameSystem.GameLib app, string base_str, int x, int y, int col_num, int cen_flg, int bold_num)
    {
        StringBuilder go_str = new StringBuilder();
        StringBuilder msg_draw_str = new StringBuilder();
        StringBuilder base_str_work = new StringBuilder();

        int r_len;
        int ret;
        int old_col_num = shared_data.now_col;
        int old_huti_col = app.huti_col;

        if (col_num > 9) { col_num = 9; }


        base_str_work.Length = 0;
        base_str_work.Append(base_str);

        del_com_str(app, go_str, msg_draw_str, base_str_work);

        // The returned width is measured before the icon widening below, so only app.cur_msg_len
        // includes the icon.
        ret = app.cur_msg_len = (short)get_str_width(go_str.ToString());

        // Searches the raw string because del_com_str strips these codes from go_str.
        if (
            (base_str.IndexOf("%C7") >= 0) ||
            (base_str.IndexOf("%Y") >= 0)
            )
        {
            app.cur_msg_len += (short)getItemIconSize();
        }

        // Only bit 0 of cen_flg is kept, and the colour starts at bit 8.
        r_len = _code_drawString(app, msg_draw_str.ToString(), 0, 65535, x, y, bold_num << gameSystem.KEY_DIR_SC_UP | col_num << 8 | cen_flg & 1, 65535, 0, 0);

        // Restores the colours captured before drawing, so later text keeps them.
        __setColor(app, old_col_num);
        setHutiColor(app, old_huti_col);

        return ret;
    }

     	private int get_put_flg(int cen_flg, int col_num = 0, int bold_num = 0, int put_flg = 0) {
     		return
     		(((put_flg & 1) << gameSystem.KEY_DIR_1) | 
     		(bold_num << gameSystem.KEY_DIR_SC_UP) | 
     		((col_num << 8)) | 
     		(cen_flg & 1));
     	}
     
}

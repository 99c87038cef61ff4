public partial class gameSystem {
    /// <summary>
    /// Draws the four-button top menu of the paid-content screen: each button's layout rows are
    /// looked up through an index table and passed to drawLayoutItem. Colour, scale and draw type
    /// are worked out per button, from app.selGrp, app.dialogFlg, a saved setting at
    /// sys_save[KEY_DIR_17] and the value of kakin_dat_get. The japan flag chooses between the
    /// Japanese and English layout tables, which share the same geometry.
    /// </summary>
    public const int KEY_DIR_17 = 31;
    //[0: 広告あり, 1: 広告なし][ボタン番号 = selGrp] → layoutItemKakinTopMenu の番号（kakin_sel_ctrl_init の項目数 4）
    private int[][]                 layoutItemKakinTopMenuIdxTbl = { new int[] { 0, 1, 2, 3 }, new int[] { 0, 1, 2, 3 } };
    //課金トップのボタン [番号]{位置, 枠(キー 14 + selGrp), 文字}
    private gameSystem.LayoutItem[][]    layoutItemKakinTopMenu = {
        new LayoutItem[] { new LayoutItem(240, 120, 100, 100, 100, 100), new LayoutItem(4, 0, 0, 480, 56, 100, 14), new LayoutItem("アイテムショップ", 240, 14, 26, 0xffffff, 0, 1) },
        new LayoutItem[] { new LayoutItem(240, 188, 100, 100, 100, 100), new LayoutItem(4, 0, 0, 480, 56, 100, 15), new LayoutItem("武具と仲間召喚", 240, 14, 26, 0xffffff, 0, 1) },
        new LayoutItem[] { new LayoutItem(240, 256, 100, 100, 100, 100), new LayoutItem(4, 0, 0, 480, 56, 100, 16), new LayoutItem("天星石購入", 240, 14, 26, 0xffffff, 0, 1) },
        new LayoutItem[] { new LayoutItem(240, 324, 100, 100, 100, 100), new LayoutItem(4, 0, 0, 480, 56, 100, 17), new LayoutItem("購入情報の取得", 240, 14, 26, 0xffffff, 0, 1) },
    };
    /// <summary>
    /// English counterpart of layoutItemKakinTopMenu, used when japan is false; positions, frames
    /// and keys match row for row, so only the text differs.
    /// </summary>
    private gameSystem.LayoutItem[][]  e_layoutItemKakinTopMenu = {
        new LayoutItem[] { new LayoutItem(240, 120, 100, 100, 100, 100), new LayoutItem(4, 0, 0, 480, 56, 100, 14), new LayoutItem("Item Shop", 240, 14, 26, 0xffffff, 0, 1) },
        new LayoutItem[] { new LayoutItem(240, 188, 100, 100, 100, 100), new LayoutItem(4, 0, 0, 480, 56, 100, 15), new LayoutItem("Summon", 240, 14, 26, 0xffffff, 0, 1) },
        new LayoutItem[] { new LayoutItem(240, 256, 100, 100, 100, 100), new LayoutItem(4, 0, 0, 480, 56, 100, 16), new LayoutItem("Buy ALP", 240, 14, 26, 0xffffff, 0, 1) },
        new LayoutItem[] { new LayoutItem(240, 324, 100, 100, 100, 100), new LayoutItem(4, 0, 0, 480, 56, 100, 17), new LayoutItem("Restore Purchases", 240, 14, 26, 0xffffff, 0, 1) },
    };
    
    // 課金（課金[普通はここ]）
    private void drawLayoutKakinMenuTop(gameSystem.GameLib app, int idx)
    {
        int dcNumIdx, itemNum, layoutItemIdx;
        const int NEED_DC = 15000;
        int dst_color, dst_m, dst_scale;
        int dtype, base_align;
        bool isSel, isSelFlag;
        // Once kakin_dat_get reaches 15000, button 2 is greyed out (see below).
        bool isGot = (kakin_dat_get(app) >= NEED_DC);

        // A nonzero dialogFlg draws every button as not selectable.
        isSel = (app.dialogFlg == 0);       // 選択できるか

        dst_m = base_align = 100;       // 表示位置
        // Both branches take the count from the row chosen by idx, so idx must be 0 or 1; either
        // row gives 4 buttons.
        if (japan) {
            itemNum = layoutItemKakinTopMenuIdxTbl[idx].Length;
        }
        else {
            itemNum = layoutItemKakinTopMenuIdxTbl[idx].Length;
        }

        for (dcNumIdx = 0; dcNumIdx < itemNum; dcNumIdx++) {
            dst_color = 16777215;          // dst_color == ffffff(白)
            dst_scale = 100;
            dtype = 1;
            isSelFlag = false;

            // The disabled check comes before the selection check, so button 2 is never
            // highlighted while isGot holds, even when selGrp is 2; its scale drops from 100 to
            // 50.
            if ((dcNumIdx == 2) && (isGot != false)) {
                dst_color = 9737364;        // dst_color == 949494(灰)
                dst_scale /= 2;
            }
            else if (dcNumIdx == app.selGrp) {
                dst_color = 16776960;       // dst_color == ffff00(黄)
                // Adds bit 4 to the base type, so a selected button draws with dtype 5 and the
                // others with 1.
                dtype |= 4;
                isSelFlag = true;        // isSelFlag == true

                // While sys_save[31] is nonzero, the selected button's scale comes from
                // icade_col_par_get instead of staying at 100.
                if (app.sys_save[KEY_DIR_17] != 0) {
                    dst_scale = icade_col_par_get();
                }
            }

            if (japan) {
                // Both index rows are { 0, 1, 2, 3 }, so layoutItemIdx currently equals dcNumIdx.
                layoutItemIdx = layoutItemKakinTopMenuIdxTbl[idx][dcNumIdx];
                drawLayoutItem(app, layoutItemKakinTopMenu[layoutItemIdx], isSel,
                                    dst_m, base_align, dst_scale, dst_color, 0, dtype, isSelFlag, false);
            }
            else {
                layoutItemIdx = layoutItemKakinTopMenuIdxTbl[idx][dcNumIdx];
                drawLayoutItem(app, e_layoutItemKakinTopMenu[layoutItemIdx], isSel,
                                    dst_m, base_align, dst_scale, dst_color, 0, dtype, isSelFlag, false);
            }
        }
    }

}

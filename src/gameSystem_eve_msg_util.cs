/// <summary>
/// EVENTメイン
/// </summary>
public partial class gameSystem {
    // 定数
    public const int KEY_DIR_16 = 30; // とりあえず30

    /// <summary>
    /// Index into scr_flg: mes_worp_chk plays the landing effect only when this flag holds 2, then
    /// resets it to 0 so the effect plays once.
    /// </summary>
    public const int KEY_DIR_ANA_ALL4 = 53; // 着地ビジョンイベント

    // キャラメイク用

    // キャラメイク用

    // イベントでセットしないフラグ番号の一覧
    private short[] flg_eve_sys_set_cancel_tbl = { };

    // 課金商品リスト 0・・・商品価格 1・・・サポートアイテム標準個数 2・・・サポートアイテム個数|（サポートアイテムレア度ビットシフト+サポートアイテムレア度）

    // ************************************************
    // キャラメイク表示チェック
    // ************************************************
    private void mes_chr_make_chk (GameLib app) {
        // Runs only while chrMakChk is set and scr_hensu[252] is nonzero; chrMakChk is cleared
        // whichever way the action check goes, so each request is checked once.
        if (app.chrMakChk && app.scr_hensu [252] != 0) { // 一部セーブオブジェクトを使用する際は、プレイヤーステータスでチェック
            // キャラメイクキャンセルチェック
            if (scr_action_chk (app, app.scr_hensu[252], tbl_make_base[0], tbl_make_makFlg[0]) >= 0) {
                // Only reached when scr_action_chk returns a non-negative value for scr_hensu[252]
                // against the first base and flag entries.
                char_make_ctrl(app);
            }
            app.chrMakChk = false;
        }
    }

    // ************************************************
    // ワープ処理
    // ************************************************
    private void mes_worp_chk(GameLib app) {
        // A nonzero mes_worp_flg means a warp is pending; it is cleared at the end of this block,
        // so each warp is handled on one call only.
        if (app.mes_worp_flg != 0) {
            // Map 207 or the current map counts as a same-map warp. Only then, and only with
            // scr_flg[1440] at 0, is the character moved in place.
            if (app.worpMap == 207 || app.worpMap == app.mapNum) {
                if ( app.scr_flg[ 1440 ] == 0 ) {
                    chara_worp (app, (short)app.worpPosX, (short)app.worpPosY, app.worpMuki);

                    // 着地ビジョン
                    if (app.scr_flg[KEY_DIR_ANA_ALL4] == 2) {
                        // The effect is placed at 480, 320.
                        efe_set(app, 11, 4, 480, 320, 0);
                        app.scr_flg[KEY_DIR_ANA_ALL4] = 0;
                    }

                    // ワープ先マップにBGMが設定されていたら
                    if (app.scr_hensu[271] != -1) {
                        // A value of -1 in scr_hensu[271] means the destination sets no BGM, so no
                        // BGM request is made.
                        map_bgm_req_set(app);
                    }
                }
                else {
                    // Same steps as the other-map branch below. It positions by scr_hensu[421],
                    // sets scr_hensu[257] to 6 and resets both warp backups to -1.
                    set_map_pos(app, app.scr_hensu[421]);
                    app.scr_hensu[ 257 ] = 6;

                    if ( app.scr_flg[ 71 ] == 0 )
                        app.map_name_cancel = 1;	// マップネーム非表示指示

                    // Both backups are reset to -1 on each path that goes through set_map_pos.
                    app.worp_name_bk = -1;
                    app.worp_bit_bk = -1;
                }
            }
            else {
                set_map_pos(app, app.scr_hensu[421]);
                app.scr_hensu[ 257 ] = 6;

                if ( app.scr_flg[ 71 ] == 0 )
                    app.map_name_cancel = 1;	// マップネーム非表示指示

                app.worp_name_bk = -1;
                app.worp_bit_bk = -1;
            }
            app.mes_worp_flg = 0;
        }
    }

    // ************************************************
    // フラグ[230][229+番号分]配列にセットするか判定
    // ************************************************
    private bool flg_eve_sys_set_chk(GameLib app, int eve) {
        int i;
        bool result = true;
        // Only event numbers 0 to 169 pass, which keeps the flag index 230 + eve within 230 to
        // 399. Any number listed in the cancel table is rejected as well.
        if (eve >= 0 && eve < 170) {
            for (i = 0; i < flg_eve_sys_set_cancel_tbl.Length; i++) {
                if (eve == flg_eve_sys_set_cancel_tbl[i]) {
                    result = false;
                    break;
                }
            }
        }
        else {
            result = false;
        }

        return result;
    }

    // ************************************************
    // フラグ[230][229+番号分]を立てる
    // ************************************************
    private void flg_eve_sys_set (GameLib app, int eve) {
        if (flg_eve_sys_set_chk(app, eve)) {
            // Example: eve 5 sets scr_flg[235]. eve 170 or -1 sets nothing.
            app.scr_flg[230 + eve] = 1;
        }
    }

    private void txt_spd_chg(GameLib app) {
        // A setting of 1 gives an add of 10 and 0 gives 5. Any other value leaves scr_msg_cnt_add
        // unchanged.
        if (app.sys_save[6] == 1) {
            // メッセージが早く流れるようにする
            app.scr_msg_cnt_add = 10;
        }
        else if (app.sys_save[6] == 0) {
            app.scr_msg_cnt_add = 5;
        }
    }

    private int get_top_msg_idx(GameLib app) {
        int i;
        int idx = -1;

        // topメッセージの配列から、探しているメッセージ番号が見つかったら位置を記憶しておく
        for (i = 0; i < KEY_DIR_16; i++) {
            // Returns the first of the KEY_DIR_16 (30) rows whose first element equals 9999, or -1
            // if no row does.
            if (app.top_msg_tbl[i][0] == 9999) {
                idx = i;
                break;
            }
        }

        return idx;
    }

    private int get_top_msg_idx2(GameLib app) {
        int i;
        int idx = -1;

        // topメッセージの配列から、探しているメッセージ番号が見つかったら位置を記憶しておく
        for (i = 0; i < KEY_DIR_16; i++) {
            // Returns the first top_msg slot that holds an empty string, or -1 if all 30 are
            // filled.
            if (app.top_msg[i].Length <= 0) {
                idx = i;
                break;
            }
        }

        return idx;
    }

    private void del_msg_com(GameLib app, string msg) {
        int i, len;
        int idx;
        int msg_len; 
        int chk_flg;
        string work_str;

        work_str = msg; 
        msg_len = msg.Length;

        // 追加で表示する文字列チェック
        for (i = 0; i < msg_len; i++) {
            // Leaves i at the first "T(" in the message. If there is none, i ends at msg_len and
            // the next loop stores nothing.
            if (work_str[i] == 'T' && i + 1 < msg_len && work_str[i + 1] == '(') {
                break;
            }
        }

        // T()をチェック
        chk_flg = 0;
        len = msg_len;
        for (; i < len; i++) {
            // chk_flg makes only the first ')' at or after the T count. Example: "abcT(x)def"
            // stores "def".
            if (chk_flg == 0 && work_str[i] == ')') {

                if (i < len) {
                    idx = get_top_msg_idx2(app);

                    if (idx >= 0) {
                        // If no top_msg slot is free, the text after ')' is dropped.
                        app.top_msg[idx] = msg.Substring(i + 1);
                    }
                }
                chk_flg = 1;
            }
        }
    }

    // ************************************************
    // メッセージから%T以降をカットする
    // ************************************************
    private void del_msg_str(GameLib app, System.Text.StringBuilder ret_msg, string msg) {
        int idx = msg.IndexOf("%T");

        // 登録してある文字列があるなら
        if (idx >= 0) {
            // Example: "ab%T(1)cd" appends "ab%T(1)". "ab%T(1" has no ')', so only "ab" is
            // appended. Text without "%T" is appended whole.
            int work = msg.IndexOf(")", idx);

            if (work >= 0) {
                ret_msg.Append(msg.Substring(0, work + 1));
            }
            else {
                ret_msg.Append(msg.Substring(0, idx));
            }
        }
        else {
            ret_msg.Append(msg);
        }
    }

    // ************************************************
    // メッセージからパラメータ関連のコマンドを抜き出す
    // ************************************************
    private void del_com_str(GameLib app, System.Text.StringBuilder ret_msg, System.Text.StringBuilder ret_msg2, System.Text.StringBuilder msg) {
        int j;

        int msg_cnt_max = msg.Length;

        // 追加で表示する文字列チェック
        for (int i = 0; i < msg_cnt_max; i++) {
            // A '%' starts a command. The command goes to ret_msg2 only, from '%' up to but not
            // including the next '%'. That closing '%' is dropped from both outputs.
            if (msg[i] == '%') {
                ret_msg2.Append(msg[i]);
                i++;
                for (j = i; j < msg_cnt_max; j++) {
                    if (msg[j] == '%') {
                        break;
                    }
                    else {
                        ret_msg2.Append(msg[j]);
                    }
                }
                // j is at the closing '%', and the loop's i++ skips it. Example: "a%Xb%c" gives
                // ret_msg "ac" and ret_msg2 "a%Xbc". An unclosed command runs to the end of
                // ret_msg2.
                i = j;
            }
            else {
                ret_msg.Append(msg[i]);
                ret_msg2.Append(msg[i]);
            }
        }
    }

    // ************************************************
    // ショップチートチェック
    // ************************************************
    private bool ShopCheatCheck( GameLib app ) {
        // 商品の正しい合計金額を計算
        int shop_all_price = 0;
        if ( app.tap_key_select ) {
            for ( int i = 0; i < app.shop_buy_num_list.Length; i++ ) {
                if (app.shop_buy_num_list[i] > 0) {
                    // Counts are divided by column 3 with integer division before pricing.
                    // Example: price 100, column 3 of 10, 25 bought gives 100 * 2 = 200.
                    shop_all_price += kakin_item_para[i, 0] * (app.shop_buy_num_list[i] / kakin_item_para[i, 3]);
                }
            }
        }
        else {
            for ( int i = 0; i < app.shop_buy_num_list.Length; i++ ) {
                shop_all_price += app.shop_price_list[i] * app.shop_buy_num_list[i];
            }
        }

        // True means the stored app.shop_all_price differs from the total recomputed here.
        return !( app.shop_all_price == shop_all_price );
    }
}

/*
 * Holds battle and script helpers that share the gameSystem object's fields. Battle rewards
 * (experience, gold and the points returned by emy_sp_get) are scaled by the party's average level
 * and by scr_flg[140]. Formation effects and companion slots are read from tables and from the
 * scr_hensu work array. Bust-up portrait slots are assigned through charBusupPosion and three
 * shared position fields, and script bytes are scanned into itemNumTbxTbl. Message-wait conditions
 * are collected and then checked, and the file also has frame-time timers, layout drawing, a pool
 * of image controllers, input locking, a version table and a fixed-point arctangent. The pools
 * imgCtrl and ver_data and the message-wait entries are null until their init methods run, so
 * those run before the methods that read them.
 */
using UnityEngine;

using System;

public partial class gameSystem {

  /// <summary>
  /// Indexed by character number. The value -1 means that character has no stored slot, and
  /// clearUpdateBustupPosition writes -1 to every entry.
  /// </summary>
  private int[] charBusupPosion = new int[100];	//個別バストアポジション設定

  //アイテム入手欄のアイテム名番号テーブル
  private int[] itemNumTbxTbl = new int[KEY_DIR_18];

  #region MESSAGEGameWait
  /// <summary>
  /// Two condition slots, filled in order by setParaMessageGameWait; messageGameWaitParaCnt counts
  /// how many are in use.
  /// </summary>
  private MessageGameWaitPara[] messageGameWaitPara = new MessageGameWaitPara[2];
  #endregion

  //画像制御
  private ImgCtrl[] imgCtrl = new ImgCtrl[8];

  /// <summary>
  /// Sixteen entries created by version_data_init; get_VersionData returns the first entry whose
  /// label matches.
  /// </summary>
  private VersionData[] ver_data = new VersionData[16];

  /// <summary>
  /// One row per companion slot 0..2, holding x, y and z offsets that efe_pos_n_hosei_set
  /// multiplies by 100 before adding them to app.efe_pos.
  /// </summary>
  private float[][] btl_nakama_pos_dat_sub = { new float[] { 0f, 0f, 0f }, new float[] { 0f, 0f, 0f }, new float[] { 0f, 0f, 0f } };
  /// <summary>
  /// Rows are chosen by companion effect number. Columns 0..2 are picked at random for most skills,
  /// and columns 2..3 for skill types 10 and 11.
  /// </summary>
  short[][] kakegoe_efe_tbl;
  //[絆エリア番号] {効果番号1, 効果番号2, 値1, 値2}。効果番号 -1 = 効果なし (jinkei_name_list の 4 エリア)
  int[][] jinkei_kouka_tbl = {
    new int[] { -1, -1, 0, 0 }, new int[] { -1, -1, 0, 0 }, new int[] { -1, -1, 0, 0 }, new int[] { -1, -1, 0, 0 },
  };

  /// <summary>
  /// Searched in order by getClassItemTbxPicChangeTbl, and the first matching entry wins.
  /// </summary>
  private ItemTbxPicChangeTbl[] itemTbxPicChangeTbl;

  public static long BFIXED = _KEY_DIR_SC_UP;	// 1.0 in the 4096 fixed point of fix_mul / fix_div

  /// <summary>
  /// Experience starts from btl_emy_stat_get on monster column 14. When scr_flg[140] is 2 or 3, the
  /// enemy's level counts 7 or 14 higher in the level gap and the reward is raised by 125% or 150%.
  /// Each level by which the party average exceeds the adjusted enemy level removes 10%, down to
  /// KEY_DIR_ANA_ALL. Example: average 20, enemy level 10, flag 2: 20 - 17 = 3, so per_tbl is 70.
  /// The result is never below 1.
  /// </summary>
  private int emy_exp_get(GameLib app, int idx) {
    int ctg_sub = 0;
    if (app.scr_flg[140] == 2) {
      ctg_sub = 7;
    } else if (app.scr_flg[140] == 3) {
      ctg_sub = 14;
    }

    int per_tbl = 100;
    if (app.btl_chr_lv_ave > app.btl_chr_lv[idx] + ctg_sub) {
      per_tbl -= 10 * (app.btl_chr_lv_ave - (app.btl_chr_lv[idx] + ctg_sub));
      if (per_tbl < KEY_DIR_ANA_ALL) {
        per_tbl = KEY_DIR_ANA_ALL;
      }
    }

    // Monster rows are indexed from zero at the first enemy, so idx must be at least btl_ply_max.
    int ret = btl_emy_stat_get(app.monster_dat_tbl[idx - app.btl_ply_max][14] * 100 / 100, app.btl_chr_lv[idx], 6);
    if (app.btl_esc_flg) {
      // When btl_esc_flg is set, an enemy with bit 0x400000 in btl_chr_flg2 gives four times the
      // amount.
      if ((app.btl_chr_flg2[idx] & 0x400000) != 0) {
        ret = ret * 400 / 100;
      }
    }

    if (app.scr_flg[140] == 2) {
      ret = ret * 125 / 100;
    } else if (app.scr_flg[140] == 3) {
      ret = ret * 150 / 100;
    }
    ret = ret * per_tbl / 100;
    if (ret == 0) {
      ret = 1;
    }
    return ret;
  }

  /// <summary>
  /// Works the same way as emy_exp_get but reads monster column KEY_DIR_1 with stat mode 7. Unlike
  /// experience, gold can come out as 0 after the percentage cut.
  /// </summary>
  private int emy_gold_get(GameLib app, int idx) {
    int ctg_sub = 0;
    if (app.scr_flg[140] == 2) {
      ctg_sub = 7;
    } else if (app.scr_flg[140] == 3) {
      ctg_sub = 14;
    }

    int per_tbl = 100;
    if (app.btl_chr_lv_ave > app.btl_chr_lv[idx] + ctg_sub) {
      per_tbl -= 10 * (app.btl_chr_lv_ave - (app.btl_chr_lv[idx] + ctg_sub));
      if (per_tbl < KEY_DIR_ANA_ALL) {
        per_tbl = KEY_DIR_ANA_ALL;
      }
    }

    int ret = btl_emy_stat_get(app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_1] * 100 / 100, app.btl_chr_lv[idx], 7);
    if (app.btl_esc_flg) {
      if ((app.btl_chr_flg2[idx] & 0x400000) != 0) {
        ret = ret * 400 / 100;
      }
    }

    if (app.scr_flg[140] == 2) {
      ret = ret * 125 / 100;
    } else if (app.scr_flg[140] == 3) {
      ret = ret * 150 / 100;
    }
    ret = ret * per_tbl / 100;
    return ret;
  }

  /// <summary>
  /// The base comes from the first bit found among bits 1, 2 and 4 of monster column KEY_DIR_7,
  /// with a quarter of the enemy level added. Example: level 20 with bit 2 gives 10 + 5 = 15. The
  /// bit 0x400000 multiplier and the scr_flg[140] bonus are applied afterwards.
  /// </summary>
  private int emy_sp_get(GameLib app, int idx) {
    int ret;
    if ((app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_7] & 1) != 0) {
      ret = 5 + app.btl_chr_lv[idx] / 4;
    } else if ((app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_7] & 2) != 0) {
      ret = 10 + app.btl_chr_lv[idx] / 4;
    } else if ((app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_7] & 4) != 0) {
      ret = KEY_DIR_16 + app.btl_chr_lv[idx] / 4;
    } else {
      if (!app.btl_esc_flg) {
        ret = KEY_DIR_1 + app.btl_chr_lv[idx] / 4;
      } else {
        // With btl_esc_flg and none of the bits set, the base is 1 plus a tenth of the level. It
        // is tripled for sizes 3, 4 and 6 and multiplied by five for size 2.
        ret = 1 + app.btl_chr_lv[idx] / 10;
        if (app.btl_chr_size[idx] == 4 || app.btl_chr_size[idx] == 3 || app.btl_chr_size[idx] == 6) {
          ret *= 3;
        } else if (app.btl_chr_size[idx] == 2) {
          ret *= 5;
        }
      }
    }

    if (app.btl_esc_flg) {
      if ((app.btl_chr_flg2[idx] & 0x400000) != 0) {
        ret *= 8;
      }
    }

    if (app.scr_flg[140] == 2) {
      ret = ret * 125 / 100;
    } else if (app.scr_flg[140] == 3) {
      ret = ret * 150 / 100;
    }
    return ret * 100 / 100;
  }

  /// <summary>
  /// Splits the game time into hours, minutes and seconds, treating the value as milliseconds
  /// because it is divided by 1000. These go into scr_hensu[4305..4307], and scr_hensu[4308] = 1
  /// marks the timer as running.
  /// </summary>
  private void drop_item_use_time_save(GameLib app) {
    int h;
    int m;
    int s;
    long ti;

    ti = now_get_game_time(app);
    ti /= 1000;
    h = (int)(ti / 60 / 60);	//時
    ti %= (60 * 60);
    m = (int)(ti / 60);	//分
    ti %= 60;
    s = (int)(ti);	//秒
    app.scr_hensu[4305] = (short)h;
    app.scr_hensu[4306] = (short)m;
    app.scr_hensu[4307] = (short)s;
    app.scr_hensu[4308] = 1;
  }

  /// <summary>
  /// Returns 1 while fewer than 3600 seconds have passed since drop_item_use_time_save. Example:
  /// saved at 1:00:00 (3600 s) and now 4800 s gives a difference of 1200, so the result is 1. Once
  /// the hour is reached, the running flag is cleared and 0 is returned from then on.
  /// </summary>
  private int drop_item_use_time_chk(GameLib app) {
    int ret = 0;
    if (app.scr_hensu[4308] != 0) {
      long now;
      long id_t;

      now = now_get_game_time(app);
      now /= 1000;
      id_t = app.scr_hensu[4305] * 60 * 60 + app.scr_hensu[4306] * 60 + app.scr_hensu[4307];
      ret = 1;
      if (now - id_t >= (60 * 60)) {
        app.scr_hensu[4308] = 0;
        ret = 0;
      }
    }
    return ret;
  }

  #region jinkei_kouka
  /// <summary>
  /// Returns the value of the current formation's effect whose number equals chk_kokuka, or 0 if
  /// none matches. A stored value of 0 becomes 1, so any match gives a nonzero result, and slot 1
  /// overrides slot 0 if both match. Formation type -1 means no formation. Otherwise the actor must
  /// be a player or init_chk must be set, and the actor must be in area 0 unless the effect number
  /// is at least KEY_DIR_29 or act_idx is -1.
  /// </summary>
  private int jinkei_kouka_chk(GameLib app, int act_idx, int chk_kokuka, int init_chk = 0) {
    int ret = 0;

    if (app.btl_jinkei_type != -1) {
      if (init_chk != 0 || act_idx < app.btl_ply_max) {
        if (chk_kokuka >= KEY_DIR_29 || act_idx == -1 || app.btl_chr_area[act_idx] == 0) {
          if (jinkei_kouka_tbl[app.btl_jinkei_type][0] == chk_kokuka) {
            ret = jinkei_kouka_tbl[app.btl_jinkei_type][2];
            if (ret == 0) {
              ret = 1;
            }
          }

          if (jinkei_kouka_tbl[app.btl_jinkei_type][1] == chk_kokuka) {
            ret = jinkei_kouka_tbl[app.btl_jinkei_type][3];
            if (ret == 0) {
              ret = 1;
            }
          }
        }
      }
    }

    return ret;
  }
  #endregion

  #region Otomon
  //仲間のターン用
  private int cock_only_chk(GameLib app, int chr) {
    // Companions sit in scr_hensu starting at 4365, with 9 entries per set (chosen by
    // scr_hensu[4455]) and 3 per character; -1 marks an empty slot. Returns 1 only when at least
    // one slot is filled and every filled slot has parameter 14 equal to 6. The loop breaks at the
    // first other value, which leaves i below 3.
    int i, ctg = 0;
    for (i = 0; i < 3; i++) {
      if (app.scr_hensu[4365 + app.scr_hensu[4455] * 9 + chr * 3 + i] != -1) {
        if (otomon_para_get(app, app.scr_hensu[4365 + app.scr_hensu[4455] * 9 + chr * 3 + i], 14, -1) != 6) {
          break;
        }
        ctg = 1;
      }
    }

    if (i == 3 && ctg == 1) {
      return 1;
    } else {
      return 0;
    }
  }

  //仲間のターン用
  private int nakama_btl_narabi_get(GameLib app, int chr, int nakama_idx) {
    // Turns the nakama_idx-th filled companion into its slot number by skipping empty slots.
    // Example: slots {-1, 5, 7} with nakama_idx 1 give 2. When there are too few filled slots the
    // loop ends and 3 is returned.
    int com_cnt = 0;
    int i = 0;
    for (; i < 3; i++) {
      if (app.scr_hensu[4365 + app.scr_hensu[4455] * 9 + chr * 3 + i] != -1) {
        if (com_cnt == nakama_idx) {
          break;
        }
        com_cnt++;
      }
    }
    return i;
  }

  //仲間ターン用
  //仲間のポジションに合わせてエフェクトのポジションを補正
  private void efe_pos_n_hosei_set(GameLib app, int chr, int nakama_idx) {
    // Reads the row for the companion's slot, so it follows the same skipping of empty slots as
    // nakama_btl_narabi_get.
    int i;
    i = nakama_btl_narabi_get(app, chr, nakama_idx);
    app.efe_pos[0] += (int)(btl_nakama_pos_dat_sub[i][0] * 100);
    app.efe_pos[1] += (int)(btl_nakama_pos_dat_sub[i][1] * 100);
    app.efe_pos[2] += (int)(btl_nakama_pos_dat_sub[i][2] * 100);
  }

  //仲間ターン用
  private int nakama_kaiwa_efe_get(GameLib app, int chr, int nakama_idx) {
    // The effect row comes from companion parameter KEY_DIR_7. srnd picks a column, and skill
    // types 10 and 11 share column 2 with the other skills.
    int efe_no = otomon_para_get(app, nakama_no_get(app, chr, nakama_idx, 0), KEY_DIR_7, 0);
    int efeNum, i;
    if (skill_data_tbl[app.skillIdxSta][3] == 11 ||
        skill_data_tbl[app.skillIdxSta][3] == 10) {
      i = srnd(app) % 2;
      efeNum = kakegoe_efe_tbl[efe_no][2 + i];
    } else {
      i = srnd(app) % 3;
      efeNum = kakegoe_efe_tbl[efe_no][i];
    }
    return efeNum;
  }
  #endregion

  #region BustupPosition
  //バストアップ位置の初期化(男衆用)
  private void initBustupPosition(GameLib app) {
    // Bust-up state lives in charBusupPosion plus updateBustupPosion (last automatic slot),
    // firstBustupPosion (first automatic slot) and defBustupPosion (fallback slot).
    clearUpdateBustupPosition();
  }
  //バストアップ位置をクリア(男衆用)
  private void clearCharBustupPosition(int chrNum) {
    charBusupPosion[chrNum] = -1;
  }
  //バストアップ位置の男衆設定を全クリアする(男衆用)
  private void clearUpdateBustupPosition() {
    // Resets every stored character slot, and the default slot goes back to 2.
    for (int i = 0; i < charBusupPosion.Length; i++) {
      clearCharBustupPosition(i);
    }
    updateBustupPosion = -1;
    firstBustupPosion = -1;
    defBustupPosion = 2;
  }
  //バストアップ位置を自動設定する(男衆用)
  private void setUpdateBustupPosition(GameLib app, int chrNum, int pos) {
    // Stores pos for the character. The automatic position becomes the other side: pos 1 gives 2
    // and pos 2 gives 1, by pos % 2 + 1. The first automatic position seen after a reset also
    // fixes defBustupPosion. Example: the first call with pos 1 sets first = 2, def = 1 and update
    // = 2. A pos of 0 or less is stored without touching the shared fields.
    charBusupPosion[chrNum] = pos;
    if (pos > 0) {
      int tmpPos = (((pos-1)+1) % 2) + 1;	//位置の交代
      if (firstBustupPosion == -1) {
        firstBustupPosion = tmpPos;
        if (tmpPos == 1) {
          defBustupPosion = 2;
        } else {
          defBustupPosion = 1;
        }
      }
      updateBustupPosion = tmpPos;
    }
  }
  //バストアップ位置を自動取得する(男衆用)
  private int getUpdateBustupPosition(GameLib app, int chrNum) {
    // A stored slot is returned unchanged. Otherwise, once an automatic slot exists, the slot
    // opposite firstBustupPosion is used; before that, defBustupPosion is used. The choice is then
    // stored through setUpdateBustupPosition, so later calls for this character return the same
    // slot.
    int ret;
    if (charBusupPosion[chrNum] != -1) {
      ret = charBusupPosion[chrNum];
    } else {
      if (updateBustupPosion > 0) {
        //出力先を逆の場所に指定
        if (firstBustupPosion == 2) {
          ret = 1;
        } else {
          ret = 2;
        }
      } else {
        if (updateBustupPosion <= 0) {
          ret = defBustupPosion;
        } else {
          ret = updateBustupPosion;
        }
      }
      setUpdateBustupPosition(app, chrNum, ret);
    }
    return ret;
  }
  //指定位置が他の男衆に使用されているかを取得(男衆用)
  private bool isUseCharBustupPosition(int chrNum, int pos) {
    // True when the character already holds pos or when no character holds it; false when pos
    // belongs to someone else.
    bool ret = false;
    if (charBusupPosion[chrNum] == pos) {
      ret = true;
    } else {
      ret = true;
      var length = charBusupPosion.Length;
      for (int i = 0; i < length; i++) {
        if (charBusupPosion[i] == pos) {
          ret = false;
          break;
        }
      }
    }
    return ret;
  }
  //バストアップ位置の取得(男衆用)
  private int getBustupPosition(GameLib app, int chrNum, bool make) {
    // Scans app.bupImg from the top index down to 1, so slot 0 is never chosen. An entry equal to
    // chrNum is that character's current slot and stops the scan. toBusupNothing2 keeps the
    // highest empty slot, and toBusupNothing keeps the highest empty slot not claimed by another
    // character.
    int i, toBusupNothing, toBusupNothing2;
    int ret = -1;

    toBusupNothing = toBusupNothing2 = -1;
    int length = app.bupImg.Length;
    for (i = length - 1; i >= 1; i--) {
      //空きポジション位置確認
      if (toBusupNothing2 == -1) {
        //マスク除くバストアップ位置
        if (app.bupImg[i] == 0) {
          toBusupNothing2 = i;
        }
      }

      if (toBusupNothing == -1 && app.bupImg[i] == 0) {
        //他の人との位置が重なっていない
        if (isUseCharBustupPosition(chrNum, i)) {
          toBusupNothing = i;
        }
      } else if (app.bupImg[i] == chrNum) {
        //該当キャラの立ち絵ポジションを探索
        ret = i;
        break;
      }
    }

    // With make set and the character not on screen, the order of choice is: its stored slot when
    // some free slot exists, then the unclaimed free slot, then any empty slot, and last the
    // alternating automatic slot. Without make, -1 means the character is not shown.
    if (make) {
      if (ret == -1) {
        if (toBusupNothing != -1) {
          if (charBusupPosion[chrNum] != -1) {
            ret = charBusupPosion[chrNum];
          } else {
            ret = toBusupNothing;
            setUpdateBustupPosition(app, chrNum, ret);	//バストアップ位置の自動設定
          }
        } else if (toBusupNothing2 != -1) {	//Bupが完全に使用していない場合
          ret = toBusupNothing2;
          setUpdateBustupPosition(app, chrNum, ret);	//バストアップ位置の自動設定
        } else {
          ret = getUpdateBustupPosition(app, chrNum);	//バストアップ位置の自動設定
        }
      }
    }
    return ret;
  }

  //位置自動計算
  private void changeBustupPosition(GameLib app, string str, int idx, ref int pos, ref int chr) {
    // Only the length of sido (3) is used, as the modulus of the offset below.
    int[] sido = new int[]{ 0, 4, 7 };
    int i;

    char c = str[idx];
    // The command letter is at idx and the two-digit character number follows it; int.Parse throws
    // FormatException if those two characters are not digits.
    chr = int.Parse(str.Substring(idx + 1, 2));
    pos = -1;
    if (c >= '0' && c <= '9') {
      // A digit gives a fixed slot directly. Slot 3 with character 0 also resets the automatic
      // position state.
      pos = c - KEY_DIR_SHARP;
      if (pos == 3 && chr == 0) {
        if (updateBustupPosion != -1) {
          clearUpdateBustupPosition();
        }
      }
    } else if (c == 'w') {
      // 'w' finds the character's current slot without allocating one and drops its stored slot.
      // chr is changed to 0 when the portrait in that slot is this character, and the caller
      // receives that through the ref parameter.
      pos = getBustupPosition(app, chr, false);
      if (pos != -1) {
        clearCharBustupPosition(chr);
        if (app.bupImg[pos] == chr) {
          chr = 0;
        }
      }
    } else {
      // Any other letter allocates or finds a slot and adds an offset of 0..2 taken from the
      // letter.
      i = (c - KEY_ALL_WORK_IDX) % sido.Length;
      pos = getBustupPosition(app, chr, true);
      pos += i;
    }
  }
  #endregion

  #region TbxPicChange
  /// <summary>
  /// Runs through initScrSub along with the other script work resets.
  /// </summary>
  private void initTbxPicChange(GameLib app) {
    clearTbxPicChange();
  }

  /// <summary>
  /// Empties the item-number table; itemNumTbxTblMax 0 means no entries have been read.
  /// </summary>
  private void clearTbxPicChange() {
    for (int i = 0; i < KEY_DIR_18; i++) {
      itemNumTbxTbl[i] = 0;
    }
    itemNumTbxTblMax = 0;
  }

  //アイテム名番号を専用スクリプトから取得する
  private void makeItemNumTbxTbl(GameLib app) {
    int idx;	//専用スクリプト場所のスクリプトコード
    int pos;	//名前あつかいすのポジション

    int num;
    int val;

    bool tblNumSameFlg = false;

    pos = 0;

    // The scan starts at the script index held in the low 16 bits of scr_hensu[266]. It stops when
    // getIdxScrCode reaches the 0xFE end byte. When the byte after a 255 code equals
    // KEY_DIR_SC_DN, the next 236 code is found and the item number after it is recorded. At most
    // KEY_DIR_18 numbers are kept; later matches are still scanned but dropped.
    idx = app.scr_hensu[266] & 0xffff;
    for (; ; ) {
      idx = getIdxScrCode(app, idx, 255);	//SCRCODE_BTL_INIT
      if (idx == -1) {
        break;
      }
      num = get_byte_code(app, idx);
      if (num == KEY_DIR_SC_DN) {
        idx = getIdxScrCode(app, idx, 236);	//SCRCODE_SYS_BATTLE_SET
        if (idx == -1) {
          break;
        }
        if (pos < KEY_DIR_18) {
          val = getItemNumScrData(app, idx);
          itemNumTbxTbl[pos] = val;
          pos++;
          itemNumTbxTblMax = pos;
        }
      }
    }
  }

  //専用スクリプトからアイテム名番号を取得する
  private int getItemNumScrData(GameLib app, int scrIdx) {
    // Reads three bytes: a category code, a number within it, and a third byte that is not used.
    // Codes 0x05, 0x06 and 0x0a map to the fixed values 10000, 11000 and 12000. Other codes add
    // the number to item_base_tbl for that code.
    int ret;
    int code_c;
    int r_no;
    int g_r_no;
    code_c = get_byte_code(app, scrIdx);
    scrIdx++;
    r_no = get_byte_code(app, scrIdx);
    scrIdx++;
    g_r_no = get_byte_code(app, scrIdx);

    if (code_c == 0x05) {
      ret = 10000;
    } else if (code_c == 0x06) {
      ret = 11000;
    } else if (code_c == 0x0a) {
      ret = 12000;
    } else {
      ret = item_base_tbl[code_c] + r_no;
    }
    return ret;
  }

  /// <summary>
  /// Returns the first table entry that covers the item number, or null. With itemEd 0 an entry
  /// matches only itemSt; otherwise it covers the half-open range itemSt &lt;= value &lt; itemEd.
  /// </summary>
  private ItemTbxPicChangeTbl getClassItemTbxPicChangeTbl(GameLib app, int num, int mode = 0) {
    ItemTbxPicChangeTbl ret = null;
    int len = itemTbxPicChangeTbl.Length;

    int i, val;
    // Mode 0 turns num into an index relative to app.tboxIdx (when it is not -1) and reads
    // itemNumTbxTbl. Mode 1 takes num as the item number itself. Any other mode reads the table at
    // num without the offset.
    if (mode == 0) {
      if (app.tboxIdx != -1) {
        num = num - app.tboxIdx;
      }
      val = itemNumTbxTbl[num];
    } else if (mode == 1) {
      val = num;
    } else {
      val = itemNumTbxTbl[num];
    }
    for (i = 0; i < len; i++) {
      bool ctg = false;
      ItemTbxPicChangeTbl d = itemTbxPicChangeTbl[i];
      if (d.itemEd == 0) {
        if (val == d.itemSt) {
          ctg = true;
        }
      } else {
        if (val >= d.itemSt && val < d.itemEd) {
          ctg = true;
        }
      }
      if (ctg) {
        ret = d;
        break;
      }
    }
    return ret;
  }

  /// <summary>
  /// Returns -1 when no entry covers the item.
  /// </summary>
  private int getColIdxItemTbxPicChangeTbl(GameLib app, int itemNum, int mode = 0) {
    var ret = -1;
    var tbl = getClassItemTbxPicChangeTbl(app, itemNum, mode);
    if (tbl != null) {
      ret = tbl.colIdx;
    }
    return ret;
  }

  #endregion

  //　専用スクリプトで使用するワークの初期化を行う
  private void initScrSub(GameLib app) {
    // Must run before the bust-up, item-table and message-wait helpers are used, because those
    // read the arrays and counters reset here.
    initBustupPosition(app);
    initTbxPicChange(app);
    initMessageGameWait(app);
  }

  /// <summary>
  /// Gives 0 for null and for any string int.Parse rejects, so a failed parse cannot be told apart
  /// from the text "0".
  /// </summary>
  private int int_Parse(string numStr) {
    if (numStr == null) {
      return 0;
    }
    try {
      return int.Parse(numStr);
    } catch (Exception) {
      return 0;
    }
  }

  /// <summary>
  /// Returns the index just past the first byte equal to code, or -1 if a 0xFE byte comes first.
  /// Example: for bytes {3, 255, 9} starting at 0 with code 255, the result is 2, which points at
  /// the 9. If code is 0xFE itself, the index past it is returned.
  /// </summary>
  private int getIdxScrCode(GameLib app, int scrIdx, int code) {
    while (true) {
      int ret = get_byte_code(app, scrIdx);
      scrIdx++;
      if (ret == code) {
        break;
      }

      if (ret == 0xFE) {
        scrIdx = -1;
        break;
      }
    }
    return scrIdx;
  }

  #region MESSAGEGameWait
  //GAME_MESSAGE_WAIT_INIT評価の初期化
  private void initMessageGameWait(GameLib app) {
    // Creates the two entries only once and then reuses them; the count and both flags are reset
    // on every call.
    for (int i = 0; i < 2; i++) {
      if (messageGameWaitPara[i] == null) {
        messageGameWaitPara[i] = new MessageGameWaitPara(string.Empty, 0, 0);
      }
    }
    messageGameWaitParaCnt = 0;
    actMessageGameWait = false;
    isHideWindowMessageGameWait = false;
  }
  //GAME_MESSAGE_WAIT_INIT評価のフラグをセットする
  private void setParaMessageGameWait(GameLib app, string cmd, int dat) {
    // Each comparison command appends an entry with its index. "WIN" with 0 marks the window as
    // hidden. Any other command sets dat on the most recent entry, so it must come after a
    // comparison command. Only two comparisons fit between calls to initMessageGameWait.
    if (cmd == "FON" ||
      cmd == "FOF" ||
      cmd == "FEQ" ||
      cmd == "FDE" ||
      cmd == "FSE" ||
      cmd == "HEQ" ||
      cmd == "HNE" ||
      cmd == "HDE" ||
      cmd == "HSE") {
      int i = messageGameWaitParaCnt;
      messageGameWaitPara[i].cmd = cmd;
      messageGameWaitPara[i].idx = dat;
      messageGameWaitParaCnt++;
    } else if (cmd == "WIN") {
      isHideWindowMessageGameWait = (dat == 0);
    } else {
      int i = messageGameWaitParaCnt - 1;
      messageGameWaitPara[i].dat = dat;
    }
  }

  //GAME_MESSAGE_WAIT_INIT評価フラグをスクリプトワークへセット
  private void procMessageGameWait(GameLib app) {
    int i;
    string cmd;
    int idx;
    int dat;

    // Every stored condition is checked even after one fails. Any failure sets scr_hensu[437] to
    // 1, and success leaves it as it was.
    bool ret = true;
    actMessageGameWait = true;

    for (i = 0; i < messageGameWaitParaCnt; i++) {
      cmd = messageGameWaitPara[i].cmd;
      idx = messageGameWaitPara[i].idx;
      dat = messageGameWaitPara[i].dat;

      if (!checkScrFlgScrHensu(app, cmd, idx, dat)) {
        ret = false;
      }
    }

    if (!ret) {
      app.scr_hensu[437] = 1;
    }

  }

  //GAME_MESSAGE_WAIT_INIT評価フラグをスクリプトワークへセット後の後処理
  private void exitMessageGameWait(GameLib app) {
    // Does nothing unless procMessageGameWait ran. If the window was not hidden, bit 8 of
    // app.cptDrw is set; then all entries are reset for the next use.
    if (actMessageGameWait) {
      if (!isHideWindowMessageGameWait) {
        app.cptDrw |= 8;
      }
      initMessageGameWait(app);
    }
  }

  //ウインドウを強制的に非表示にしたかどうか
  private bool isHideMessageWindow(GameLib app) {
    // Reports the hidden-window flag only while a wait evaluated by procMessageGameWait is active.
    bool ret = false;
    if (actMessageGameWait) {
      ret = isHideWindowMessageGameWait;
    }
    return ret;
  }

  /// <summary>
  /// FON and FOF test bit 0 of the flag value. FEQ tests equality, FDE requires at least dat and
  /// FSE at most dat. The H commands make the same comparisons on script variables, with HNE
  /// requiring inequality. Unknown commands pass.
  /// </summary>
  private bool checkScrFlgScrHensu(GameLib app, string cmd, int idx, int dat) {
    bool ret = true;
    if (cmd == "FON") {
      if ((flg_chk_data_get(app, idx, dat) & 1) == 0) {
        ret = false;
      }
    } else if (cmd == "FOF") {
      if ((flg_chk_data_get(app, idx, dat) & 1) != 0) {
        ret = false;
      }
    } else if (cmd == "FEQ") {
      if (flg_chk_data_get(app, idx, dat) != dat) {
        ret = false;
      }
    } else if (cmd == "FDE") {
      if (flg_chk_data_get(app, idx, dat) < dat) {
        ret = false;
      }
    } else if (cmd == "FSE") {
      if (flg_chk_data_get(app, idx, dat) > dat) {
        ret = false;
      }
    } else if (cmd == "HEQ") {
      if (hensu_chk_data_get(app, idx, dat) != dat) {
        ret = false;
      }
    } else if (cmd == "HNE") {
      if (hensu_chk_data_get(app, idx, dat) == dat) {
        ret = false;
      }
    } else if (cmd == "HDE") {
      if (hensu_chk_data_get(app, idx, dat) < dat) {
        ret = false;
      }
    } else if (cmd == "HSE") {
      if (hensu_chk_data_get(app, idx, dat) > dat) {
        ret = false;
      }
    }

    return ret;
  }

  #endregion

  #region 時間制御対応(フレームレート調整が不要になります)
  /// <summary>
  /// 制御したい時間に変更(デフォルトは無効)
  /// </summary>
  /// <param name='tim'>時間変数</param>
  /// <param name='sec'>Sec.</param>
  private void setTimer(ref float tim, float sec) {
    // Negative durations are stored as 0, so the timer counts as already finished.
    if (sec < 0) {
      sec = 0.0f;
    }
    tim = sec;
  }
  /// <summary>
  /// デクリメント処理
  /// </summary>
  /// <param name='tim'>時間変数</param>
  private void countdownTimer(ref float tim) {
    // Subtracts the frame's deltaTime in seconds and clamps at 0. Example: 0.01 with deltaTime
    // 0.016 becomes 0, not -0.006. A timer already at 0 is left alone.
    if (tim > 0) {
      tim -= UnityEngine.Time.deltaTime;
      if (tim < 0) {
        tim = 0.0f;
      }
    }
  }
  /// <summary>
  /// デクリメント処理 && 完了状態判定
  /// </summary>
  /// <param name='tim'>時間変数</param>
  private bool isCompletedCountdownTimer(ref float tim) {
    // Counts down before testing, so it must be called once per frame to follow real time.
    countdownTimer(ref tim);
    return isCompletedTimer(ref tim);
  }
  /// <summary>
  /// 完了状態判定
  /// </summary>
  /// <param name='tim'>時間変数</param>
  private bool isCompletedTimer(ref float tim) {
    return tim <= 0.0f;
  }
  #endregion

  #region POSITION, RECT

  //位置(描画用)の初期化
  private void getPosision(ref Pos2Int[] pos, Pos2Int[] ptbl) {
    // Copies as many entries as both arrays have, leaving the rest of pos unchanged.
    for (int i = 0; i < pos.Length && i < ptbl.Length; i++) {
      pos[i] = ptbl[i];
    }
  }

  //矩形(描画,タッチ判定用)の初期化
  /// <summary>
  /// Gets the rect. (出力専用)
  /// </summary>
  /// <param name='rect'>Rect.</param>
  /// <param name='rtbl'>Rtbl.</param>
  private void getRect(ref RectInt[] rect, RectInt[] rtbl) {
    // Same shortened copy as getPosision, for rectangles.
    for (int i = 0; i < rect.Length && i < rtbl.Length; i++) {
      rect[i] = rtbl[i];
    }
  }
  #endregion

  #region IMGCTRL
  /// <summary>
  /// Inits the image ctrl.
  /// </summary>
  private void initImgCtrl() {
    // Fills all eight slots; execImgCtrl and getIdxImgCtrl read e.act on every slot, so this must
    // run first.
    for (int i = 0; i < imgCtrl.Length; i++) {
      if (imgCtrl[i] != null) {
        imgCtrl[i].Exit();
      }
      imgCtrl[i] = new ImgCtrl();
    }
  }

  /// <summary>
  /// Gets the index image ctrl.
  /// </summary>
  /// <returns>The index image ctrl.</returns>
  /// <param name="name">Name.</param>
  /// <param name="mode">Mode.</param>
  private int getIdxImgCtrl(string name, int mode) {
    // Mode 1 returns only an active entry with this name. Mode 0 remembers the first inactive slot
    // but prefers an active entry with the same name, so a repeated request updates that entry
    // instead of taking a new slot. -1 means no match, or in mode 0 a full pool.
    ImgCtrl e;
    int i;
    int ret = -1;
    for (i = 0; i < imgCtrl.Length; i++) {
      e = imgCtrl[i];
      if (mode == 0 && ret == -1 && !e.act) {
        ret = i;
      } else if (e.act && e.name.Equals(name)) {
        ret = i;
        break;
      }
    }
    return ret;
  }

  /// <summary>
  /// Gets the class image ctrl.
  /// </summary>
  /// <returns>The class image ctrl.</returns>
  /// <param name="name">Name.</param>
  private ImgCtrl getClassImgCtrl(string name) {
    ImgCtrl ret = null;
    int i = getIdxImgCtrl(name, 1);
    if (i != -1) {
      ret = imgCtrl[i];
    }
    return ret;
  }

  /// <summary>
  /// Reqs image ctrl.
  /// </summary>
  /// <param name="name">Name.</param>
  /// <param name="pos">Position.</param>
  /// <param name="sca">Scr.</param>
  /// <param name="alp">Alp.</param>
  /// <param name="rgb">Rgb.</param>
  /// <param name="time">Time.</param>
  /// <param name="easeType">Ease type.</param>
  private void reqImgCtrl(string name, Pos2Int pos, Pos2Int sca = null, int alp = 100, int rgb = 0xffffff, float time = 0.0f, string easeType = "easeOutExpo") {
    // When all eight slots are busy with other names, the request is ignored.
    int i = getIdxImgCtrl(name, 0);
    if (i != -1) {
      imgCtrl[i].Req(name, pos, sca, alp, rgb, time, easeType);
    }
  }

  /// <summary>
  /// Offs image ctrl.
  /// </summary>
  /// <param name="name">Name.</param>
  private void offImgCtrl(string name) {
    // Exits the controller and replaces it with a new one, which frees the slot for mode 0
    // searches.
    int i = getIdxImgCtrl(name, 1);
    if (i != -1) {
      imgCtrl[i].Exit();
      imgCtrl[i] = new ImgCtrl();
    }
  }

  /// <summary>
  /// Execs the image ctrl.
  /// </summary>
  private void execImgCtrl() {
    // Advances every active controller by one MoveCalc step; call it once per frame.
    for (int i = 0; i < imgCtrl.Length; i++) {
      ImgCtrl e = imgCtrl[i];
      if (e.act) {
        calcImgCtrl(i);
      }
    }
  }

  /// <summary>
  /// Calculates the image ctrl.
  /// </summary>
  /// <param name="name">Name.</param>
  private void calcImgCtrl(string name) {
    int i = getIdxImgCtrl(name, 1);
    if (i != -1) {
      calcImgCtrl(i);
    }
  }

  /// <summary>
  /// Calculates the image ctrl.
  /// </summary>
  /// <param name="idx">Index.</param>
  private void calcImgCtrl(int idx) {
    ImgCtrl e = imgCtrl[idx];
    if (e.act) {
      e.MoveCalc();
    }
  }
  #endregion

  #region LayoutItem
  /// <summary>
  /// RGBの色計算
  /// </summary>
  /// <returns>The RGBA color calc.</returns>
  /// <param name="col">Col.</param>
  /// <param name="rgb">Rgb.</param>
  private int getRGBColorCalc(int col, int rgb) {
    // Multiplies each 8-bit channel by rgb percent and forces the top byte to 0xFF. Example: green
    // 0xFF at rgb 50 becomes 255 * 50 / 100 = 127.
    int r = ((col >> KEY_DIR_2) & 0xFF) * rgb / 100;
    int g = ((col >> 8) & 0xFF) * rgb / 100;
    int b = ((col >> 0) & 0xFF) * rgb / 100;
    return ((b & 0xFF) << 0) | ((g & 0xFF) << 8) | ((r & 0xFF) << KEY_DIR_2) | unchecked((int)0xFF000000);
  }
  /// <summary>
  /// LayoutItem描画用メソッド
  /// </summary>
  /// <param name='app'>アプリケーションクラス</param>
  /// <param name='layout'>描画ユニットリスト</param>
  /// <param name='act'>タッチ判定を有効にするかのフラグ</param>
  /// <param name='sca'>拡大縮小率</param>
  /// <param name='alp'>アルファ値</param>
  /// <param name='rgb'>RGBのA値</param>
  /// <param name='col'>RGBの色を指定可能(パレット色も上書き可能)</param>
  /// <param name='cols'>影の色 0⇒反映無し, ちなみに0は黒でRGBを指定する色はパレットに依存しない</param>
  /// <param name='dtype'>フォント描画スタイル, 0 = 左寄せ, 1 = 中央寄せ, 2 = 右寄せ</param>
  /// <param name='active_flg'>アクティブ状態なら0以外</param>
  /// <param name='dkey_flg'>Defaultキー対応する場合0以外にする(app.joy_no != 0なら常に反映されない設計)</param>
  private void drawLayoutItem(GameLib app, LayoutItem[] layout,
    bool act = true, int sca = 100, int alp = 100, int rgb = 100, int col = 0xffffff, int cols = 0, int dtype = 0,
    bool active_flg = false, bool dkey_flg = false) {

    // Items are processed in array order. A Pos item becomes the origin lir for the items after
    // it, and rect is shared so that a keyed item can give later centered items their frame.
    int i, ofsx=0, ofsy=0;
    LayoutItem li;
    LayoutItem lir = new LayoutItem();
    RectInt rect = new RectInt(0, 0, 0, 0);
    ofsy = ofsx = 0;
    for (i = 0; i < layout.Length; i++) {
      li = layout[i];
      switch (li.type) {
      case LayoutItem.LayoutItemType.Pos:
        lir = li;
        break;
      case LayoutItem.LayoutItemType.Ptn:
        // The scale returned for a tap icon replaces sca for this item and for every item after
        // it, and the zoom offsets carry forward in the same way.
        if (dkey_flg) {
          int def = sca;
          sca = get_tap_icon_scale(app, def, li.key);
          if (sca != def) {
            set_ptn_zoom_ofs(app, li.key, def, sca);
            ofsx = app.zoom_ofs[0];
            ofsy = app.zoom_ofs[1];
          }
        }
        drawLayoutPtn(app, li, lir, ref rect, act, sca, alp, rgb, ofsx, ofsy);
        break;
      case LayoutItem.LayoutItemType.Str:
        // Text color and shadow are dimmed by rgb; a shadow of 0 stays 0 so drawLayoutStr uses the
        // item's own shadow color.
        int colStr = getRGBColorCalc(col, rgb);
        int colsStr = (cols != 0) ? getRGBColorCalc(cols, rgb) : 0;
        drawLayoutStr(app, li, lir, ref rect, sca, colStr, colsStr, dtype, ofsx);
        break;
      case LayoutItem.LayoutItemType.Win:
        // active_flg sets bit 16384 of the window pattern; the touch area is registered at the
        // position without the zoom offset.
        window_draw(app, lir.x + li.x + ofsx, lir.y + li.y + ofsy, li.scax, li.scay,
          (!active_flg ? li.ptn : li.ptn | 16384), 2, li.rgb * rgb / 100, 100);
        if (li.key != 0) {
          if (act) {
            sys_key_req(li.key, lir.x + li.x, lir.y + li.y, li.scax, li.scay, 1, 2);
          }
        }
        break;
      default:
        break;
      }

    }

  }

  /// <summary>
  /// LayoutItem内の画像描画用
  /// </summary>
  /// <param name='app'>アプリケーションクラス</param>
  /// <param name='li'>描画ユニット</param>
  /// <param name='lir'>座標設定する描画ユニット</param>
  /// <param name='rect'>親がwin属性の場合のみ扱うので気にしない</param>
  /// <param name='act'>タッチ判定を有効にするかのフラグ</param>
  /// <param name='sca'>拡大縮小率</param>
  /// <param name='alp'>アルファ値</param>
  /// <param name='rgb'>RGBのA値</param>
  /// <param name='ofsx'>ズーム時x座標の補正値</param>
  /// <param name='ofsy'>ズーム時y座標の補正値</param>
  private void drawLayoutPtn(GameLib app, LayoutItem li, LayoutItem lir, ref RectInt rect,
    bool act = true, int sca = 100, int alp = 100, int rgb = 100, int ofsx = 0, int ofsy = 0) {

    // Scales are percentages: lir scale times li scale times sca, divided by 10000. Example: 100,
    // 50 and 100 give 50, so a 64-pixel pattern draws 32 wide.
    int x, y, w, h, tw, th, alps, rgbs;

    //初期化
    int pofx = 0;
    int pofy = 0;

    //デフォルトキー対応
    {
      //デフォルトキーONの場合の調整
      if (li.key != 0 && (app.joy & key_idx_flg_tbl[li.key]) != 0) {
        // While the item's key is held, it is drawn at 120% and shifted back by half the growth so
        // it stays centered. Example: width 100 gives pofx = (100 - 120) / 2 = -10.
        sca = 120;
        //比率で中心補正
        int ptn_w = get_ptn_width(app, li.ptn);
        int ptn_h = get_ptn_height(app, li.ptn);
        pofx = (ptn_w - ptn_w * sca / 100) / 2;
        pofy = (ptn_h - ptn_h * sca / 100) / 2;
      }
    }

    //描画位置の計算
    tw = lir.scax * li.scax * sca / 10000;
    th = lir.scay * li.scay * sca / 10000;
    w = get_ptn_width(app, li.ptn) * tw / 100;
    h = get_ptn_height(app, li.ptn) * th / 100;
    // -99999 means centered: inside rect when an earlier keyed item has set it, otherwise around
    // the lir origin.
    if (li.x == -99999) {
      if (rect.width > 0) {
        //矩形選択状態
        x = rect.x + (rect.width - w) / 2;
      } else {
        x = lir.x - w / 2;
      }
    } else {
      x = lir.x + li.x * tw / 100;
    }
    if (li.y == -99999) {
      if (rect.height > 0) {
        //矩形選択状態
        y = rect.y + (rect.height - h) / 2;
      } else {
        y = lir.y - h / 2;
      }
    } else {
      y = lir.y + li.y * th / 100;
    }

    // Alpha and tint combine the same way as the scale, as three percentages divided by 10000.
    alps = lir.alp * li.alp * alp / 10000;
    rgbs = lir.rgb * li.rgb * rgb / 10000;//変更するとズレが生じるので新規ワークで処理

    x += pofx;
    y += pofy;

    draw_ptn_sub2(app, li.ptn, x, y, tw, th, 0, alps, rgbs, 0, 0, 0, 0, 0, 0);

    // Keyed patterns store their drawn rectangle in rect even when act is false, so later centered
    // items still line up; only the touch registration depends on act.
    if (li.key != 0) {
      rect = new RectInt(x, y, w, h);
      if (act) {
        sys_key_req(li.key, x, y, w, h, 1, 2);
      }
    }
  }

  /// <summary>
  /// LayoutItem内の文字列描画用
  /// </summary>
  /// <param name='app'>アプリケーションクラス</param>
  /// <param name='li'>描画ユニット</param>
  /// <param name='lir'>座標設定する描画ユニット</param>
  /// <param name='rect'>親がwin属性の場合のみ扱うので気にしない</param>
  /// <param name='sca'>拡大縮小率</param>
  /// <param name='col'>RGBの色を指定可能(パレット色も上書き可能)</param>
  /// <param name='cols'>影の色 0⇒反映無し, ちなみに0は黒でRGBを指定する色はパレットに依存しない</param>
  /// <param name='dtype'>フォント描画スタイル, 0 = 左寄せ, 1 = 中央寄せ, 2 = 右寄せ</param>
  /// <param name='ofs'>ズーム時の補正値</param>
  private void drawLayoutStr(GameLib app, LayoutItem li, LayoutItem lir, ref RectInt rect,
    int sca = 100, int col = 0xffffff, int cols = 0, int dtype = 0, int ofs = 0) {

    // Scales only by the origin's scale and sca, not by the item's own scale, and restores the
    // previous font size at the end.
    int x, y, tw, th, fontSize;

    //修正前の値を保存しておく
    int fonto = font_size;

    //描画位置の計算
    th = lir.scay * sca / 100;
    tw = lir.scax * sca / 100;
    fontSize = li.fsize * tw / 100;
    setFont(0, fontSize);
    // -99999 on x uses the middle of rect; on y it centers one line using font_size as read after
    // setFont.
    if (li.x == -99999) {
      x = rect.x + rect.width / 2;
    } else {
      x = lir.x + li.x * tw / 100;
    }
    if (li.y == -99999) {
      y = rect.y + (rect.height - font_size) / 2;
    } else {
      y = lir.y + li.y * th / 100;
    }

    // A color of 0xffffff or -1 means no override, so the item's own color is used.
    col = (col != 0xffffff && col != -1) ? col : li.col;	//通常の色上書き
    __setColor(app, col);

    cols = (cols != 0) ? cols : li.cols;	//被シャドウの色上書き
    setShadowColor(app, cols);

    dtype = (dtype != 0) ? dtype : li.dtype;	//drawString_subの描画スタイルパターンを上書き
    drawString_sub(app, li.str, x + ofs, y + ofs, dtype);

    setFont(0, fonto);

  }

  /// <summary>
  /// LayoutItem内の枠(Win)描画に用いられるメソッド
  /// </summary>
  /// <param name='app'>アプリケーションクラス</param>
  /// <param name='li'>描画ユニット</param>
  /// <param name='lir'>親がポジション設定している場合の座標位置</param>
  /// <param name='rect'>タッチ範囲を確認に用いる矩形</param>
  /// <param name='act'>タッチ判定を有効にするかのフラグ</param>
  /// <param name='sca'>拡大縮小率</param>
  /// <param name='alp'>アルファ値</param>
  /// <param name='rgb'>RGBのA値</param>
  /// <param name='sel'>通常枠の場合0, 選択状態にするなら0以外</param>
  private void drawLayoutWin(GameLib app, LayoutItem li, LayoutItem lir, ref RectInt rect,
    bool act = true, int sca = 100, int alp = 100, int rgb = 100, int sel = 0) {

    int x, y, w, h, ptn, col, alps, rgbs;

    //初期化
    int pofx = 0;
    int pofy = 0;

    //描画位置の計算
    w = lir.scax * li.scax * sca / 10000;
    // Window width and height come straight from the combined scales; offsets are added without
    // scaling, unlike drawLayoutPtn.
    h = lir.scay * li.scay * sca / 10000;
    if (li.x == -99999) {
      if (rect.width > 0) {
        //矩形選択状態
        x = rect.x + (rect.width - w) / 2;
      } else {
        x = lir.x - w / 2;
      }
    } else {
      x = lir.x + li.x;
    }
    if (li.y == -99999) {
      if (rect.height > 0) {
        //矩形選択状態
        y = rect.y + (rect.height - h) / 2;
      } else {
        y = lir.y - h / 2;
      }
    } else {
      y = lir.y + li.y;
    }

    alps = lir.alp * li.alp * alp / 10000;
    rgbs = lir.rgb * li.rgb * rgb / 10000;//変更するとズレが生じるので新規ワークで処理

    x += pofx;
    y += pofy;

    col = li.col;
    ptn = li.ptn;
    // sel sets the selected pattern bit 16384, switches to the cols color and uses full
    // brightness. When act is false the bit is cleared again and brightness drops to 50.
    if (sel != 0) {
      ptn |= 16384;
      col = li.cols;
      rgbs = 100;
      if (!act) {
        ptn &= ~16384;
        rgbs = 50;	//操作不能時の暗めの状態
      }
    }
    window_draw(app, x, y, w, h, ptn, col, rgbs, 100);

    if (li.key != 0) {
      rect = new RectInt(x, y, w, h);
      if (act) {
        sys_key_req(li.key, x, y, w, h, 1, 2);
      }
    }
  }

  /// <summary>
  /// 層内のタッチ作成ルールを取得
  /// </summary>
  /// <returns>タッチ用のレイヤー管理番号を返す</returns>
  /// <param name="layout">Layout.</param>
  private int getKeyLayoutItem(LayoutItem[] layout) {
    // Returns the first nonzero key among Ptn and Win items, or 0 if none has one.
    int i;
    int ret = 0;
    for (i = 0; i < layout.Length; i++) {
      LayoutItem d = layout[i];
      switch (d.type) {
      case LayoutItem.LayoutItemType.Ptn:
      case LayoutItem.LayoutItemType.Win:
        ret = d.key;
        break;
      default:
        break;
      }
      if (ret != 0) {
        break;
      }
    }
    return ret;
  }

  /// <summary>
  /// レイヤーのキー操作取得
  /// </summary>
  /// <returns><c>true</c>, if key on layout item was ised, <c>false</c> otherwise.</returns>
  /// <param name="keyOn">ビットON指定された装置番号.</param>
  /// <param name="layout">レイヤー</param>
  private bool isKeyOnLayoutItem(long keyOn, LayoutItem[] layout) {
    // keyOn has one bit per key number, and key 0 or less never matches.
    bool ret = false;
    int key = getKeyLayoutItem(layout);
    if (key > 0) {
      if ((keyOn & (1L << key)) != 0) {
        ret = true;
      }
    }
    return ret;
  }
  #endregion

  #region LockJoy
  //操作ロックの初期化
  private void initLockJoy() {
    // Starts with no lock and empty saved input.
    isJoyLock = false;
    memJoy = 0;
    memJoyTrg = 0;
    memJoyCnt = 0;
  }
  //操作ロック状態をセット
  private void checkLockJoy(GameLib app, bool isLock) {
    // Locking saves the input state and zeroes it for the frame. Calling it with true again while
    // locked saves those zeros over the stored state. Calling it with false only clears the flag
    // and restores nothing.
    isJoyLock = isLock;
    if (isLock) {
      memJoy = app.joy;
      memJoyTrg = app.joyTrg;
      memJoyCnt = app.joyCnt;
      app.joy = 0;
      app.joyTrg = 0;
      app.joyCnt = 0;
    }
  }
  //操作を元に戻す
  private void returnLockJoy(GameLib app) {
    // Restores the saved input only if a lock is in place, so calling it twice has no further
    // effect.
    if (isJoyLock) {
      isJoyLock = false;
      app.joy = memJoy;
      app.joyTrg = memJoyTrg;
      app.joyCnt = memJoyCnt;
    }
  }
  #endregion

  #region OTHER
  //文字列の幅が長い文字列の幅取得(描画の際のフォントサイズはこの実装では固定長下に置く)
  private int getStringsWidth(string[] str) {
    // Returns the widest string as measured by get_str_width, and 0 for an empty array.
    int w = 0;
    int tmp;
    for (int i = 0; i < str.Length; i++) {
      tmp = get_str_width(str[i]);
      if (w < tmp) {
        w = tmp;
      }
    }
    return w;
  }
  #endregion

  #region Version
  /// <summary>
  /// Must run before version_data_clear or get_VersionData, which use every entry.
  /// </summary>
  private void version_data_init() {
    for (int i = 0; i < ver_data.Length; i++) {
      ver_data[i] = new VersionData();
    }
  }

  private void version_data_clear() {
    for (int i = 0; i < ver_data.Length; i++) {
      ver_data[i].clear();
    }
  }

  /// <summary>
  /// Returns null when no entry has the label.
  /// </summary>
  public VersionData get_VersionData(string label) {
    for (int i = 0; i < ver_data.Length; i++) {
      if (label == ver_data[i].label) {
        return ver_data[i];
      }
    }
    return null;
  }
  #endregion

  #region CriAtan
  /// <summary>
  /// Fixed-point division: scales x up by one unit before dividing. y of 0 throws
  /// DivideByZeroException.
  /// </summary>
  public int fix_div(int x, int y) {
    return (int)(x * _KEY_DIR_SC_UP / y);
  }

  /// <summary>
  /// The product is formed in 64 bits before dividing by BFIXED, so two values up to 32767.0 in
  /// fixed point do not overflow in the middle of the calculation.
  /// </summary>
  public int fix_mul(int x, int y) {
    return (int)(((long)x * (long)y) / BFIXED);
  }

  /// <summary>
  /// Returns the arctangent of a fixed-point value in 4096-unit radians. For |x| above 1.0 it uses
  /// atan(x) = ±pi/2 - atan(1/x), with x replaced by its reciprocal. j records which sign of pi/2
  /// to add back.
  /// </summary>
  public int _atan(int x) {
    int i, j, x2, a, f1, f2;
    int PI_BY_2 = 12867;
    int _int_16 = 4096;

    if (x > _int_16) {
      j = 1;
      x = fix_div(_int_16, x);
    } else if (x < -(_int_16)) {
      j = -1;
      x = fix_div(_int_16, x);
    } else {
      j = 0;
    }
    x2 = 0;
    // Evaluates the continued fraction atan x = x / (1 + x²/(3 + 4x²/(5 + 9x²/7))) from the inside
    // out, with i running 3, 2, 1 and f2 = 2i + 1 + the previous term.
    for (i = 3; i >= 1; i--) {
      f1 = fix_mul(i << 12, i << 12);
      f1 = fix_mul(f1, x);
      f1 = fix_mul(f1, x);
      f2 = fix_mul(2 << 12, i << 12) + _int_16 + x2;
      x2 = fix_div(f1, f2);
    }
    // With the 4096 scale, fix_div(12867, 8192) gives 6433, which is the pi/2 term added back for
    // large inputs.
    if (j > 0) {
      a = fix_div(PI_BY_2, 1 << 13);
    } else if (j < 0) {
      a = -fix_div(PI_BY_2, 1 << 13);
    } else {
      return fix_div(x, _int_16 + x2);
    }
    return a - fix_div(x, _int_16 + x2);
  }
  #endregion
}

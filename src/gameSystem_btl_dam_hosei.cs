/*
 * Computes the final damage of one hit by passing a base value through a long chain of percentage
 * and multiplier steps, each chosen by battle state held on the GameLib object. That state
 * includes buff arrays, status and flag bit fields, equipment effects read through soubi_kouka_chk
 * and soubi_kouka_chk_sub, and formation effects read through jinkei_kouka_chk. Which steps run
 * depends on the current skill row skill_data_tbl[app.skillIdxSta], the command value btl_com_dat,
 * and which side the user and target are on. Because some steps read or write shared counters and
 * flags, two calls with the same arguments can return different values, so callers must set
 * skillIdxSta and btl_com_dat before each call. otachidai_cnt_get supplies the slot count that
 * scales equipment effect 216.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Xml.XPath;

public partial class gameSystem
{

    /// <summary>
    /// Applies every damage modifier to dam in a fixed order and returns the result. Each step
    /// works on the value left by the previous one, so effects compound rather than add: 100 with
    /// +20% then -20% gives 120, then 96, not 100. Integer division truncates at every step. Mode 0
    /// uses the str/def stats, mode 1 uses mnd/mdef, and any other mode skips both of those blocks.
    /// Indices below btl_ply_max are party members; indices at or above it are monsters, whose
    /// tables are indexed by idx - btl_ply_max. The method also changes battle state: it clears a
    /// flg2 bit and advances dam_req_num.
    /// </summary>
    private long add_para_hosei_dam_get(GameLib app, int use_idx, int target_idx, long dam, int mode)
    {
        // target_chr first holds a slot index from btl_main_chr_get. Further down it is reused as
        // a loop counter, as effective agility and as a clamped combo count. hemi_chr and
        // hemi_type carry resistance values, or in one case a lookup result.
        int i, loop, target_chr;
        int hemi_type, hemi_chr;
        int zoku;
        // idx is seeded with use_idx, but every read of it follows a reset to 0, so here it acts
        // only as a per-block match counter.
        int idx = use_idx;
        long hosei;
        // dam2 receives dam only at the very end; nothing reads it before that.
        long dam2 = 0;

        // ループは 1 回だけに
        for (loop = 1, i = 0; i < loop; i++)
        {
            // The mode blocks run before the side checks that follow. Mode also matters once more
            // further down, where mode 0 halves damage against monsters with bit 128 set.
            if (mode == 0)
            {
                // btl_main_chr_get converts the battle index into the index used by the
                // btl_chr_add_* arrays. The user's value is taken here and the target's is taken
                // after the attack buff is applied.
                target_chr = btl_main_chr_get(app, use_idx);
                if (app.btl_chr_add_str[target_chr] + app.btl_chr_add_str2[target_chr] != 0)
                {
                    // A positive buff counts the first component twice; a negative one is applied
                    // at face value. With dam 200, add_str 10 and add_str2 5, damage rises by
                    // 200*25/100 = 50. With add_str -10 and add_str2 0, it falls by 20.
                    if ((app.btl_chr_add_str[target_chr] + app.btl_chr_add_str2[target_chr]) > 0)
                        dam += (dam * ((app.btl_chr_add_str[target_chr] << 1) + app.btl_chr_add_str2[target_chr]) / 100);
                    else
                        dam += (dam * (app.btl_chr_add_str[target_chr] + app.btl_chr_add_str2[target_chr]) / 100);
                }

                // From here target_chr refers to the target, so the defense arrays are read for
                // the defender, not the attacker.
                target_chr = btl_main_chr_get(app, target_idx);
                // When column 9 is 174, positive defense buffs are ignored, but negative ones
                // still raise damage.
                if (skill_data_tbl[app.skillIdxSta][9] != 174 || (app.btl_chr_add_def[target_chr] + app.btl_chr_add_def2[target_chr] < 0))
                {
                    // A zero sum skips the step. When column 9 is 174, only negative sums get this
                    // far, so for such skills defense can only add damage.
                    if (app.btl_chr_add_def[target_chr] + app.btl_chr_add_def2[target_chr] != 0)
                    {
                        // A negative sum subtracts a negative amount, so debuffed defense
                        // increases damage.
                        dam -= (dam * (app.btl_chr_add_def[target_chr] + app.btl_chr_add_def2[target_chr]) / 100);
                    }
                }

                // These equipment bonuses need both btl_com_dat 9 and a party-member user. Monster
                // users and other commands skip the whole group.
                if (app.btl_com_dat == 9 && use_idx < app.btl_ply_max)
                {
                    // The target-side checks below use soubi_kouka_chk_sub with a trailing 1. Here
                    // the same call reads the user's effect 165.
                    hosei = soubi_kouka_chk_sub(app, use_idx, 165, 1);
                    // Equipment effect 165 counts only when the first action row has flag 1 and
                    // its command also resolves to 9.
                    if (hosei != 0 && app.main_koudou_data[0, 1] == 1 && btl_com_dat_get(app, app.main_koudou_data[0, 3]) == 9)
                    {
                        dam += (dam * hosei / 100);
                    }

                    // Effect 69 is unconditional within this group. With 15 on dam 200, dam
                    // becomes 230.
                    hosei = soubi_kouka_chk(app, use_idx, 69);
                    if (hosei != 0)
                    {
                        dam += (dam * hosei / 100);
                    }

                    // The threshold uses integer division, so a max HP of 99 triggers at 19 HP or
                    // less.
                    if (btl_chr_hp_get(app, use_idx) <= btl_chr_hpmax_get(app, use_idx) / 5)
                    {
                        hosei = soubi_kouka_chk(app, use_idx, 173);
                        if (hosei != 0)
                        {
                            // Any nonzero effect 173 doubles damage here; its magnitude is
                            // ignored.
                            dam += dam;
                        }
                    }
                }

                // The remaining mode 0 steps run for any user and target. The target's effect 113
                // cuts damage: 30 on dam 200 gives 140.
                hosei = soubi_kouka_chk_sub(app, target_idx, 113, 1);
                if (hosei != 0)
                {
                    dam -= (dam * hosei / 100);
                }
                // The user's effect 66 raises damage after the target's 113 cut, so with 113 at 30
                // and 66 at 20, 200 becomes 140 and then 168.
                hosei = soubi_kouka_chk(app, use_idx, 66);
                if (hosei != 0)
                {
                    dam += (dam * hosei / 100);
                }
                // The target's effect 146 is a second reduction applied to the already reduced
                // value. With 10 on 168, the result is 152 after truncation of 16.8 to 16.
                hosei = soubi_kouka_chk_sub(app, target_idx, 146, 1);
                if (hosei != 0)
                {
                    dam -= (dam * hosei / 100);
                }

                // The per-mille effect 208 and formation effect 9 apply only when the user is a
                // party member.
                if (use_idx < app.btl_ply_max)
                {
                    hosei = soubi_kouka_chk(app, use_idx, 208);
                    if (hosei != 0)
                    {
                        // Scaled per mille, not percent. Effect 5 with 4 recruits on dam 200 adds
                        // 200*20/1000 = 4.
                        dam += (dam * (hosei * nakama_kanyuu_kazu_get(app)) / 1000);
                    }

                    hosei = jinkei_kouka_chk(app, use_idx, 9, 0);
                    if (hosei != 0)
                    {
                        dam += (dam * hosei / 100);
                    }
                }

                // A party-member target reduces damage through formation effect KEY_DIR_2, read
                // from the target's own formation.
                if (target_idx < app.btl_ply_max)
                {
                    hosei = jinkei_kouka_chk(app, target_idx, KEY_DIR_2, 0);
                    if (hosei != 0)
                    {
                        dam -= (dam * hosei / 100);
                    }
                }
            }
            else if (mode == 1)
            {
                // Mirrors the mode 0 strength step with mnd buffs. With mnd 5 and mnd2 5, the
                // positive sum gives (10+5) = 15%, so 200 becomes 230.
                target_chr = btl_main_chr_get(app, use_idx);
                if (app.btl_chr_add_mnd[target_chr] + app.btl_chr_add_mnd2[target_chr] != 0)
                {
                    if ((app.btl_chr_add_mnd[target_chr] + app.btl_chr_add_mnd2[target_chr]) > 0)
                        dam += (dam * ((app.btl_chr_add_mnd[target_chr] << 1) + app.btl_chr_add_mnd2[target_chr]) / 100);
                    else
                        dam += (dam * (app.btl_chr_add_mnd[target_chr] + app.btl_chr_add_mnd2[target_chr]) / 100);
                }

                // The zero check comes before the column 9 test here, which is the reverse of the
                // mode 0 defense order. The outcome for any input is the same.
                target_chr = btl_main_chr_get(app, target_idx);
                if (app.btl_chr_add_mdef[target_chr] + app.btl_chr_add_mdef2[target_chr] != 0)
                {
                    // When column 9 is 220, positive mdef is ignored; negative mdef still applies.
                    if (skill_data_tbl[app.skillIdxSta][9] != 220 || (app.btl_chr_add_mdef[target_chr] + app.btl_chr_add_mdef2[target_chr] < 0))
                    {
                        // Here the doubling is on the negative side, the reverse of the attacker
                        // buff. With mdef -10, mdef2 0 and dam 200, the result is 200 -
                        // 200*(-20)/100 = 240.
                        if ((app.btl_chr_add_mdef[target_chr] + app.btl_chr_add_mdef2[target_chr]) < 0)
                            dam -= (dam * ((app.btl_chr_add_mdef[target_chr] << 1) + app.btl_chr_add_mdef2[target_chr]) / 100);
                        else
                            dam -= (dam * (app.btl_chr_add_mdef[target_chr] + app.btl_chr_add_mdef2[target_chr]) / 100);
                    }
                }

                // With btl_com_dat 3, everything up to the effect 145 checks is skipped, including
                // the category and status bonuses.
                if (app.btl_com_dat != 3)
                {
                    // Effect 245 counts only for command 2. The category bonuses that follow run
                    // for any command other than 3.
                    if (app.btl_com_dat == 2)
                    {
                        hosei = soubi_kouka_chk(app, use_idx, 245);
                        if (hosei != 0)
                        {
                            dam += (dam * hosei / 100);
                        }
                    }

                    // Column 2 of the skill row selects one category bonus: 1 uses effect 117 plus
                    // the target's 121, 2 uses 118, and 4 uses 119. Any other value adds nothing
                    // here.
                    if (skill_data_tbl[app.skillIdxSta][2] == 1)
                    {
                        hosei = soubi_kouka_chk(app, use_idx, 117);
                        if (hosei != 0)
                        {
                            dam += (dam * hosei / 100);
                        }

                        // Only category 1 has a matching defensive effect on the target in this
                        // block, read through soubi_kouka_chk rather than the _sub variant.
                        hosei = soubi_kouka_chk(app, target_idx, 121);
                        if (hosei != 0)
                        {
                            dam -= (dam * hosei / 100);
                        }
                    }
                    else if (skill_data_tbl[app.skillIdxSta][2] == 2)
                    {
                        hosei = soubi_kouka_chk(app, use_idx, 118);
                        if (hosei != 0)
                        {
                            dam += (dam * hosei / 100);
                        }
                    }
                    else if (skill_data_tbl[app.skillIdxSta][2] == 4)
                    {
                        hosei = soubi_kouka_chk(app, use_idx, 119);
                        if (hosei != 0)
                        {
                            dam += (dam * hosei / 100);
                        }
                    }

                    // Effect KEY_DIR_9 applies for every category once the command is not 3.
                    hosei = soubi_kouka_chk(app, use_idx, KEY_DIR_9);
                    if (hosei != 0)
                    {
                        dam += (dam * hosei / 100);
                    }

                    // Effect 229 needs the user to meet any one of three conditions: the status
                    // mask 7680 or either of the two btl_flg_chk tests.
                    if (btl_stat_chk(app, use_idx, 7680) != 0 || btl_flg_chk(app, use_idx, 0x04000000, 1) != 0 || btl_flg_chk(app, use_idx, 0x02000000, 2) != 0)
                    {
                        hosei = soubi_kouka_chk(app, use_idx, 229);
                        if (hosei != 0)
                        {
                            dam += (dam * hosei / 100);
                        }
                    }
                }

                // The user's own effect 145 lowers the damage it deals. The target's 145 read
                // through _sub also lowers it, so both stack: 10 and 10 turn 200 into 180 and then
                // 162.
                hosei = soubi_kouka_chk(app, use_idx, 145);
                if (hosei != 0)
                {
                    dam -= (dam * hosei / 100);
                }

                hosei = soubi_kouka_chk_sub(app, target_idx, 145, 1);
                if (hosei != 0)
                {
                    dam -= (dam * hosei / 100);
                }
                // The target's effect 192 is a third reduction in a row, each taken from the value
                // left by the previous one.
                hosei = soubi_kouka_chk_sub(app, target_idx, 192, 1);
                if (hosei != 0)
                {
                    dam -= (dam * hosei / 100);
                }

                // Formation effect 0 boosts a party-member user, and formation effect KEY_DIR_MENU
                // protects a party-member target.
                if (use_idx < app.btl_ply_max)
                {
                    hosei = jinkei_kouka_chk(app, use_idx, 0, 0);
                    if (hosei != 0)
                    {
                        dam += (dam * hosei / 100);
                    }
                }

                if (target_idx < app.btl_ply_max)
                {
                    hosei = jinkei_kouka_chk(app, target_idx, KEY_DIR_MENU, 0);
                    if (hosei != 0)
                    {
                        dam -= (dam * hosei / 100);
                    }
                }
            }
            
            // Monster targets only. btl_mst_zoku and monster_dat_tbl are indexed from 0 for the
            // first monster.
            if (target_idx >= app.btl_ply_max)
            {
                // btl_mst_zoku holds a single value per monster, so at most one of the blocks for
                // 1, 2 and 3 fires. Effect 173 then stacks with it for any nonzero value.
                hosei = soubi_kouka_chk(app, use_idx, KEY_DIR_2);
                if (hosei != 0 && app.btl_mst_zoku[target_idx - app.btl_ply_max] == 1)
                {
                    dam += (dam * hosei / 100);
                }
                
                hosei = soubi_kouka_chk(app, use_idx, KEY_DIR_3);
                if (hosei != 0 && app.btl_mst_zoku[target_idx - app.btl_ply_max] == 2)
                {
                    dam += (dam * hosei / 100);
                }
                
                hosei = soubi_kouka_chk(app, use_idx, 172);
                if (hosei != 0 && app.btl_mst_zoku[target_idx - app.btl_ply_max] == 3)
                {
                    dam += (dam * hosei / 100);
                }
                
                hosei = soubi_kouka_chk(app, use_idx, 173);
                if (hosei != 0 && app.btl_mst_zoku[target_idx - app.btl_ply_max] != 0)
                {
                    dam += (dam * hosei / 100);
                }

                // A zoku of 0 gets effect KEY_DIR_1 instead. Column 10 equal to 270 then adds a
                // quarter: 200 becomes 250.
                if (app.btl_mst_zoku[target_idx - app.btl_ply_max] == 0)
                {
                    hosei = soubi_kouka_chk(app, use_idx, KEY_DIR_1);
                    if (hosei != 0)
                    {
                        dam += (dam * hosei / 100);
                    }

                    if (skill_data_tbl[app.skillIdxSta][10] == 270)
                    {
                        dam += dam / 4;
                    }
                }

                // Tests a bit of the monster's KEY_DIR_7 column. The same column is tested against
                // 128 below, and both blocks can apply to one monster.
                if ((app.monster_dat_tbl[target_idx - app.btl_ply_max][KEY_DIR_7] & SYS_KEY_BUTTON_MOVE_END) != 0)
                {
                    hosei = soubi_kouka_chk(app, use_idx, 136);
                    if (hosei != 0)
                    {
                        dam += (dam * hosei / 100);
                    }

                    if (skill_data_tbl[app.skillIdxSta][9] == KEY_DIR_29)
                    {
                        // Adds half of the value left after effect 136: with 136 at 20, 200
                        // becomes 240 and then 360.
                        dam += dam / 2;
                    }
                }

                if ((app.monster_dat_tbl[target_idx - app.btl_ply_max][KEY_DIR_7] & 128) != 0)
                {
                    hosei = soubi_kouka_chk(app, use_idx, 137);
                    if (hosei != 0)
                    {
                        dam += (dam * hosei / 100);
                    }

                    // This halving comes after the effect-137 bonus, so that bonus is halved as
                    // well.
                    if (mode == 0)
                    {
                        dam /= 2;
                    }

                    // Runs after the mode 0 halving, so with no effect 137 and mode 0, 200 becomes
                    // 100 and then 150.
                    if (skill_data_tbl[app.skillIdxSta][9] == KEY_DIR_25)
                    {
                        dam += dam / 2;
                    }
                }

                // The literal 0x80000000 does not fit in int, so the cast must be unchecked to
                // compile as a constant.
                if ((app.btl_chr_flg2[target_idx] & unchecked((int)0x80000000)) != 0)
                {
                    hosei = soubi_kouka_chk(app, use_idx, 184);
                    if (hosei != 0)
                    {
                        dam += (dam * hosei / 100);
                    }
                }

                // A set user bit in flg3 doubles whatever has accumulated so far against this
                // monster.
                if ((app.btl_chr_flg3[use_idx] & (int)0x08000000) != 0)
                {
                    dam += dam;
                }
            }
            else
            {
                // The target is a party member. Resistances are looked up only when its slot value
                // is below 5.
                if (app.btl_com_dat == 9 || app.btl_com_dat == 2)
                {
                    // zoku here is the element from btl_emy_skill_zoku_get. Only 1, 2, 4 and 8
                    // have branches below; any other value leaves dam unchanged.
                    zoku = btl_emy_skill_zoku_get(app, use_idx, app.skillIdxSta);
                    // scr_hensu[1211 + target_idx] acts as the target's slot number. Slots below 5
                    // index scr_hensu[1855 + slot], whose value is passed to get_wep_param_chk.
                    if (app.scr_hensu[1211 + target_idx] < 5)
                    {
                        if (app.btl_com_dat == 9 || app.btl_com_dat == 2)
                        {
                            if (zoku == 1)
                            {
                                hemi_chr = get_wep_param_chk(app, app.scr_hensu[1855 + app.scr_hensu[1211 + target_idx]], KEY_DIR_1);
                                // For category 1 only positive values reduce damage. Categories 2,
                                // 4 and 8 accept any value except -1, so a negative value raises
                                // damage.
                                if (hemi_chr > 0)
                                {
                                    dam -= (dam * hemi_chr / 100);
                                }
                            }
                            else if (zoku == 2)
                            {
                                // A result of -1 is treated as no entry. With 25, dam 200 becomes
                                // 150; with -25 it becomes 250.
                                hemi_chr = get_wep_param_chk(app, app.scr_hensu[1855 + app.scr_hensu[1211 + target_idx]], KEY_DIR_2);
                                if (hemi_chr != -1)
                                {
                                    dam -= (dam * hemi_chr / 100);
                                }
                            }
                            else if (zoku == 4)
                            {
                                hemi_chr = get_wep_param_chk(app, app.scr_hensu[1855 + app.scr_hensu[1211 + target_idx]], KEY_DIR_3);
                                // The entry at slot +3 is merged with the first one. The sum is
                                // capped at 100 only on this path: 60 + 50 becomes 100, which
                                // reduces dam to 0.
                                if (app.scr_hensu[1211 + target_idx + 3] != -1 && app.scr_hensu[1211 + target_idx + 3] < 5)
                                {
                                    // The second entry, three slots on, must itself be a valid
                                    // slot below 5 and not -1 before its value is read.
                                    hemi_type = get_wep_param_chk(app, app.scr_hensu[1855 + app.scr_hensu[1211 + target_idx + 3]], KEY_DIR_3);
                                    if (hemi_type != -1)
                                    {
                                        // If the first entry was absent, the second stands alone;
                                        // otherwise the two are summed, so 30 and 20 become 50.
                                        if (hemi_chr == -1)
                                        {
                                            hemi_chr = hemi_type;
                                        }
                                        else
                                        {
                                            hemi_chr += hemi_type;
                                        }
                                    }
                                    if (hemi_chr > 100)
                                    {
                                        hemi_chr = 100;
                                    }
                                }
                                if (hemi_chr != -1)
                                {
                                    dam -= (dam * hemi_chr / 100);
                                }
                            }
                            else if (zoku == 8)
                            {
                                // The zoku 8 branch repeats the zoku 4 merge and cap logic, using
                                // column KEY_DIR_4 instead of KEY_DIR_3.
                                hemi_chr = get_wep_param_chk(app, app.scr_hensu[1855 + app.scr_hensu[1211 + target_idx]], KEY_DIR_4);
                                if (app.scr_hensu[1211 + target_idx + 3] != -1 && app.scr_hensu[1211 + target_idx + 3] < 5)
                                {
                                    hemi_type = get_wep_param_chk(app, app.scr_hensu[1855 + app.scr_hensu[1211 + target_idx + 3]], KEY_DIR_4);
                                    if (hemi_type != -1)
                                    {
                                        if (hemi_chr == -1)
                                        {
                                            hemi_chr = hemi_type;
                                        }
                                        else
                                        {
                                            hemi_chr += hemi_type;
                                        }
                                    }
                                    if (hemi_chr > 100)
                                    {
                                        hemi_chr = 100;
                                    }
                                }
                                if (hemi_chr != -1)
                                {
                                    dam -= (dam * hemi_chr / 100);
                                }
                            }
                        }
                    }
                }

                // The target's effect 250 scales with the number of matching entries in the
                // target's own three-entry block.
                hosei = soubi_kouka_chk(app, target_idx, 250);
                if (hosei != 0)
                {
                    idx = 0;
                    // The table holds 9 entries per set and 3 per slot; -1 marks an empty entry.
                    // Each matching entry adds another hosei percent of reduction: 10 with 2
                    // matches gives -20%.
                    for (target_chr = 0; target_chr < 3; target_chr++)
                    {
                        // The index is 4365 + scr_hensu[4455]*9 + slot*3 + k. An entry of -1 is
                        // rejected before otomon_para_get is called, and only entries whose
                        // KEY_DIR_6 value is 5 are counted.
                        if (app.scr_hensu[4365 + app.scr_hensu[4455] * 9 + app.scr_hensu[1211 + target_idx] * 3 + target_chr] != -1 && otomon_para_get(app, app.scr_hensu[4365 + app.scr_hensu[4455] * 9 + app.scr_hensu[1211 + target_idx] * 3 + target_chr], KEY_DIR_6, -1) == 5)
                        {
                            idx++;
                        }
                    }
                    // With hosei 10 and 3 matches, 30% is taken off: 200 becomes 140. With no
                    // matches, dam is unchanged.
                    dam -= (dam * (hosei * idx) / 100);
                }

                // Effect 189 protects the target only when nakama_kazu_get returns 0 for the
                // target's slot.
                hosei = soubi_kouka_chk(app, target_idx, 189);
                if (hosei != 0)
                {
                    if (nakama_kazu_get(app, app.scr_hensu[1211 + target_idx]) == 0)
                    {
                        dam -= (dam * hosei / 100);
                    }
                }

                // The target's effect 75 raises damage taken. The same effect id on a party-member
                // user raises damage dealt further down.
                hosei = soubi_kouka_chk_sub(app, target_idx, 75, 1);
                if (hosei != 0)
                {
                    dam += (dam * hosei / 100);
                }
                
                // Column 2 maps categories 1, 2, 4 and 8 to the target's effects 253 to 256. Each
                // applies only its own reduction.
                if (skill_data_tbl[app.skillIdxSta][2] == 1)
                {
                    hosei = soubi_kouka_chk_sub(app, target_idx, 253, 1);
                    if (hosei != 0)
                    {
                        dam -= (dam * hosei / 100);
                    }
                }
                else if (skill_data_tbl[app.skillIdxSta][2] == 2)
                {
                    hosei = soubi_kouka_chk_sub(app, target_idx, 254, 1);
                    if (hosei != 0)
                    {
                        dam -= (dam * hosei / 100);
                    }
                }
                else if (skill_data_tbl[app.skillIdxSta][2] == 4)
                {
                    hosei = soubi_kouka_chk_sub(app, target_idx, 255, 1);
                    if (hosei != 0)
                    {
                        dam -= (dam * hosei / 100);
                    }
                }
                else if (skill_data_tbl[app.skillIdxSta][2] == 8)
                {
                    hosei = soubi_kouka_chk_sub(app, target_idx, 256, 1);
                    if (hosei != 0)
                    {
                        dam -= (dam * hosei / 100);
                    }
                }
            }

            // Monster users get only the skl_count bonus. The else branch holds every party-user
            // bonus.
            if (use_idx >= app.btl_ply_max)
            {
                if (skill_data_tbl[app.skillIdxSta][10] == 297)
                {
                    // Each counted use adds KEY_DIR_1 percent.
                    dam += (dam * (app.skl_count[use_idx] * KEY_DIR_1) / 100);
                }
            }
            else
            {
                // Columns 209 and 210 split on btl_chr_area being zero or nonzero. Each adds half:
                // 200 becomes 300.
                if (skill_data_tbl[app.skillIdxSta][9] == 209)
                {
                    if (app.btl_chr_area[use_idx] == 0)
                    {
                        dam += (dam / 2);
                    }
                }
                else if (skill_data_tbl[app.skillIdxSta][9] == 210)
                {
                    if (app.btl_chr_area[use_idx] != 0)
                    {
                        dam += (dam / 2);
                    }
                }
                else if (skill_data_tbl[app.skillIdxSta][9] == 71)
                {
                    // btl_chr_skill_nakama is 1-based, hence the -1.
                    hemi_chr = nakama_no_get(app, app.scr_hensu[1211 + use_idx], app.btl_chr_skill_nakama[use_idx] - 1, 0);
                    // hemi_chr now holds a lookup result from nakama_no_get, used as an offset
                    // into scr_hensu from 4567. The value stored there is the percent added.
                    dam += dam * app.scr_hensu[4567 + hemi_chr] / 100;
                }

                hosei = soubi_kouka_chk_sub(app, use_idx, 75, 1);
                if (hosei != 0)
                {
                    dam += (dam * hosei / 100);
                }

                // The skill index range is half-open: KEY_DIR_4 is included and KEY_DIR_7 is
                // excluded.
                if (app.skillIdxSta >= KEY_DIR_4 && app.skillIdxSta < KEY_DIR_7)
                {
                    hosei = soubi_kouka_chk_sub(app, use_idx, 138, 1);
                    if (hosei != 0)
                    {
                        dam += (dam * hosei / 100);
                    }

                    hosei = soubi_kouka_chk_sub(app, use_idx, 161, 1);
                    // This is the one bonus here without a zero check; a zero value adds nothing,
                    // so the result is the same.
                    dam += dam * hosei / 100;
                }

                // The four blocks below differ only in effect id (239–242) and in the type counted
                // (0–3). Each counted entry adds hosei percent.
                hosei = soubi_kouka_chk(app, use_idx, 239);
                if (hosei != 0)
                {
                    idx = 0;
                    for (target_chr = 0; target_chr < 3; target_chr++)
                    {
                        if (app.scr_hensu[4365 + app.scr_hensu[4455] * 9 + app.scr_hensu[1211 + use_idx] * 3 + target_chr] != -1 && otomon_para_get(app, app.scr_hensu[4365 + app.scr_hensu[4455] * 9 + app.scr_hensu[1211 + use_idx] * 3 + target_chr], KEY_DIR_6, -1) == 0)
                        {
                            idx++;
                        }
                    }
                    // Effect 10 with two entries of type 0 gives +20%: 200 becomes 240.
                    dam += (dam * (hosei * idx) / 100);
                }

                hosei = soubi_kouka_chk(app, use_idx, 240);
                if (hosei != 0)
                {
                    idx = 0;
                    for (target_chr = 0; target_chr < 3; target_chr++)
                    {
                        if (app.scr_hensu[4365 + app.scr_hensu[4455] * 9 + app.scr_hensu[1211 + use_idx] * 3 + target_chr] != -1 && otomon_para_get(app, app.scr_hensu[4365 + app.scr_hensu[4455] * 9 + app.scr_hensu[1211 + use_idx] * 3 + target_chr], KEY_DIR_6, -1) == 1)
                        {
                            idx++;
                        }
                    }
                    dam += (dam * (hosei * idx) / 100);
                }

                hosei = soubi_kouka_chk(app, use_idx, 241);
                if (hosei != 0)
                {
                    idx = 0;
                    for (target_chr = 0; target_chr < 3; target_chr++)
                    {
                        if (app.scr_hensu[4365 + app.scr_hensu[4455] * 9 + app.scr_hensu[1211 + use_idx] * 3 + target_chr] != -1 && otomon_para_get(app, app.scr_hensu[4365 + app.scr_hensu[4455] * 9 + app.scr_hensu[1211 + use_idx] * 3 + target_chr], KEY_DIR_6, -1) == 2)
                        {
                            idx++;
                        }
                    }
                    dam += (dam * (hosei * idx) / 100);
                }

                hosei = soubi_kouka_chk(app, use_idx, 242);
                if (hosei != 0)
                {
                    idx = 0;
                    for (target_chr = 0; target_chr < 3; target_chr++)
                    {
                        if (app.scr_hensu[4365 + app.scr_hensu[4455] * 9 + app.scr_hensu[1211 + use_idx] * 3 + target_chr] != -1 && otomon_para_get(app, app.scr_hensu[4365 + app.scr_hensu[4455] * 9 + app.scr_hensu[1211 + use_idx] * 3 + target_chr], KEY_DIR_6, -1) == 3)
                        {
                            idx++;
                        }
                    }
                    dam += (dam * (hosei * idx) / 100);
                }

                // Mirrors effect 189 on the attacking side. Effect 193 adds damage only when
                // nakama_kazu_get returns 0 for the user's slot.
                hosei = soubi_kouka_chk(app, use_idx, 193);
                if (hosei != 0)
                {
                    if (nakama_kazu_get(app, app.scr_hensu[1211 + use_idx]) == 0)
                    {
                        dam += (dam * hosei / 100);
                    }
                }

                // Formation effect 8 is gated by bcombo_ply_flg2; formation effect 10 and
                // KEY_DIR_31 have no gate.
                if (app.bcombo_ply_flg2)
                {
                    hosei = jinkei_kouka_chk(app, use_idx, 8, 0);
                    if (hosei != 0)
                    {
                        dam += (dam * hosei / 100);
                    }
                }

                hosei = jinkei_kouka_chk(app, use_idx, 10, 0);
                if (hosei != 0)
                {
                    // Scales with the number of defeated monsters, so it has no effect until one
                    // has fallen.
                    dam += (dam * (hosei * app.btl_mst_death_cnt) / 100);
                }

                // Formation effect 11 applies only while the user's status has bit 0x8000 set.
                if ((app.btl_chr_stat[use_idx] & 0x00008000) != 0)
                {
                    hosei = jinkei_kouka_chk(app, use_idx, 11, 0);
                    if (hosei != 0)
                    {
                        dam += (dam * hosei / 100);
                    }
                }

                hosei = jinkei_kouka_chk(app, use_idx, KEY_DIR_31, 0);
                if (hosei != 0)
                {
                    dam += (dam * hosei / 100);
                }
            }

            if (skill_data_tbl[app.skillIdxSta][9] == 73)
            {
                // The mask covers several status bits; any one of them is enough.
                if ((app.btl_chr_stat[target_idx] & 0x0000BE00) != 0)
                {
                    // 200 becomes 300; an odd value such as 201 gains 100.
                    dam += (dam / 2);
                }
            }

            if (skill_data_tbl[app.skillIdxSta][9] == 68)
            {
                // Item count times a per-item percent, both taken from the skill row.
                dam += (dam * (get_have_item_num(app, skill_data_tbl[app.skillIdxSta][KEY_DIR_SC_UP], 0) * skill_data_tbl[app.skillIdxSta][KEY_DIR_SC_DN]) / 100);
            }

            if (skill_data_tbl[app.skillIdxSta][9] == 278)
            {
                // The skill's sub-value selects which flg2 bit of the user doubles damage.
                if (skill_data_tbl[app.skillIdxSta][KEY_DIR_SC_UP] == 0 && (app.btl_chr_flg2[use_idx] & (int)0x00000020) != 0)
                {
                    dam += dam;
                }
                else if (skill_data_tbl[app.skillIdxSta][KEY_DIR_SC_UP] == 1 && (app.btl_chr_flg2[use_idx] & 0x00001000) != 0)
                {
                    dam += dam;
                }
                else if (skill_data_tbl[app.skillIdxSta][KEY_DIR_SC_UP] == 2 && (app.btl_chr_flg2[use_idx] & 0x00800000) != 0)
                {
                    dam += dam;
                }
            }

            // Halving truncates, so 201 becomes 100. It runs for any user and target whose flg3
            // matches the mask.
            if ((app.btl_chr_flg3[target_idx] & (int)(USER_KEY_BUTTON_MAX)) != 0)
            {
                dam = dam / 2;
            }

            if (skill_data_tbl[app.skillIdxSta][9] == 190)
            {
                // target_chr is reused here as effective agility: base + agl2 + base*buff%/100.
                // Damage is then scaled by agility/200, so 200 leaves it unchanged and 100 halves
                // it.
                target_chr = app.btl_chr_agl[use_idx] + app.btl_chr_agl2[use_idx] + app.btl_chr_agl[use_idx] * (app.btl_chr_add_agl[use_idx] + app.btl_chr_add_agl2[use_idx]) / 100;
                // With agl 100, agl2 20 and a 10% buff, agility is 100+20+10 = 130, so dam 200
                // becomes 200*130/200 = 130.
                dam = (dam * target_chr) / 200;
            }

            // A user flg2 bit 0x0800 adds a flat 30%: 200 becomes 260.
            if ((app.btl_chr_flg2[use_idx] & 0x0800) != 0)
            {
                dam += (dam * 30) / 100;
            }

            // The user's effect KEY_DIR_23 applies only against a target with flg2 bit 0x00400000
            // set.
            if ((app.btl_chr_flg2[target_idx] & 0x00400000) != 0)
            {
                hosei = soubi_kouka_chk(app, use_idx, KEY_DIR_23);
                if (hosei != 0)
                {
                    dam += (dam * hosei / 100);
                }
            }

            // The target's effect KEY_DIR_7, read through _sub, raises damage taken.
            hosei = soubi_kouka_chk_sub(app, target_idx, KEY_DIR_7, 1);
            if (hosei != 0)
            {
                dam += (dam * hosei / 100);
            }

            hosei = soubi_kouka_chk(app, use_idx, 233);
            // Only an exact value of 2 counts; other nonzero values do nothing here. The same
            // holds for the two checks below.
            if (hosei == 2)
            {
                // 200 becomes 220. If the target also has value 2, the next step takes a tenth of
                // 220 and gives 198.
                dam += dam / 10;
            }

            hosei = soubi_kouka_chk(app, target_idx, 233);
            if (hosei == 2)
            {
                dam -= dam / 10;
            }

            hosei = soubi_kouka_chk_sub(app, target_idx, 233, 4);
            if (hosei == 2)
            {
                dam -= dam / 10;
            }

            hosei = soubi_kouka_chk(app, use_idx, 216);
            if (hosei != 0)
            {
                // Multiplication comes before the single division: hosei 10 with a count of 3
                // gives 30%, so 200 becomes 260.
                dam += (dam * hosei * otachidai_cnt_get(app)) / 100;
            }

            // This is a one-shot boost. The bit is cleared after use, so calling this method
            // consumes it.
            if ((app.btl_chr_flg2[use_idx] & 0x20000000) != 0)
            {
                // Scales by KEY_MANUVA tenths; the bit is cleared on the next line.
                dam = (dam * KEY_MANUVA) / 10;
                app.btl_chr_flg2[use_idx] &= (int)~0x20000000;
            }

            // User status bit 0x10000 takes priority, so a user with both bits set gets +30% and
            // no quarter cut.
            if ((app.btl_chr_stat[use_idx] & 0x00010000) != 0)
            {
                dam += (dam * 30) / 100;
            }
            else if ((app.btl_chr_stat[use_idx] & 0x00000100) != 0)
            {
                // Only applies when the 0x10000 bonus does not. A right shift takes a quarter but
                // rounds toward negative infinity for negative values.
                dam -= (dam >> 2);
            }

            // This checks the target, so it can stack with the user's +30%: 200 becomes 260 and
            // then 338.
            if ((app.btl_chr_stat[target_idx] & 0x00010000) != 0)
            {
                dam += (dam * 30) / 100;
            }

            // Only applies when attacker and target are on opposite sides.
            if (target_idx < app.btl_ply_max && use_idx >= app.btl_ply_max || target_idx >= app.btl_ply_max && use_idx < app.btl_ply_max)
            {
                // A nonzero btl_chr_vector on the target doubles damage by a left shift, but only
                // for cross-side hits.
                if (app.btl_chr_vector[target_idx] != 0)
                {
                    dam <<= 1;
                }
            }

            // zoku is reused for the combo count. It is capped at 200, so zoku/5 is at most 40. A
            // combo of 73 gives 14.
            if (app.skl_combo_num > 0)
            {
                zoku = app.skl_combo_num;
                if (zoku >= 200)
                {
                    zoku = 200;
                }
                // The divisor is KEY_MANUVA rather than 100.
                dam += (dam * (zoku / 5)) / KEY_MANUVA;
            }

            // The halving or +50% from column 10 values 160 and 161 and the effect 206 or 207
            // bonus all need command 9 or 2.
            if (app.btl_com_dat == 9 || app.btl_com_dat == 2)
            {
                if (!app.btl_esc_flg)
                {
                    // Skipped while btl_esc_flg is set.
                    if (skill_data_tbl[app.skillIdxSta][10] == 160)
                    {
                        dam >>= 1;
                    }
                    else if (skill_data_tbl[app.skillIdxSta][10] == 161)
                    {
                        dam += (dam >> 1);
                    }
                }

                // Column 4 equal to KEY_DIR_SC_DN or column 3 equal to 1 or 2 selects the 206
                // path. Every other skill gets effect 207 instead.
                if (skill_data_tbl[app.skillIdxSta][4] == KEY_DIR_SC_DN || skill_data_tbl[app.skillIdxSta][3] == 2 || skill_data_tbl[app.skillIdxSta][3] == 1)
                {
                    hosei = soubi_kouka_chk(app, use_idx, 206);
                    // Equipment 206 and formation 7 add together before they are applied.
                    hosei += jinkei_kouka_chk(app, use_idx, 7, 0);
                    if (hosei != 0)
                    {
                        dam += (dam * hosei / 100);
                    }
                }
                else
                {
                    hosei = soubi_kouka_chk(app, use_idx, 207);
                    if (hosei != 0)
                    {
                        dam += (dam * hosei / 100);
                    }
                }
            }

            // Either column 9 or column 10 equal to 189 is enough. The halving applies when the
            // target's btl_chr_pos is nonzero.
            if (skill_data_tbl[app.skillIdxSta][9] == 189 || skill_data_tbl[app.skillIdxSta][10] == 189)
            {
                if (app.btl_chr_pos[target_idx] != 0)
                {
                    dam >>= 1;
                }
            }

            // Reads the first entry of the action queue rather than use_idx, and only when that
            // entry is a party member.
            if (skill_data_tbl[app.skillIdxSta][10] == 284 && app.btl_act_que_tbl[0] < app.btl_ply_max)
            {
                // Column 14 must equal that member's slot value. A value of 6 instead matches any
                // slot of 5 or more. A match adds half.
                if (app.scr_hensu[1211 + app.btl_act_que_tbl[0]] == skill_data_tbl[app.skillIdxSta][14] || skill_data_tbl[app.skillIdxSta][14] == 6 && app.scr_hensu[1211 + app.btl_act_que_tbl[0]] >= 5)
                {
                    dam += (dam >> 1);
                }
            }

            if ((app.btl_chr_flg[use_idx] & (int)0x00800000) != 0)
            {
                dam += dam;
            }

            // The same flag halves on the user and doubles on the target, so with both set, 200
            // becomes 100 and then 200.
            if (btl_flg_chk(app, use_idx, 0x02000000, 2) != 0)
            {
                dam = dam / 2;
            }
            if (btl_flg_chk(app, target_idx, 0x02000000, 2) != 0)
            {
                dam = dam * 2;
            }

            if (app.btl_up_damage[use_idx] != 0)
            {
                // btl_up_damage holds a direct percent: 25 on 200 gives 250.
                dam += (dam * app.btl_up_damage[use_idx]) / 100;
            }

            // Effect 80's value only enables the bonus; the percent comes from skl_combo_num. A
            // combo of 50 turns 200 into 300.
            if (soubi_kouka_chk(app, use_idx, 80) != 0)
            {
                // Capped at 400, so the bonus is at most +400%.
                target_chr = app.skl_combo_num;
                if (target_chr > 400)
                    target_chr = 400;
                
                dam += (dam * target_chr / 100);
            }

            // The target's effect 115 is a plain percent cut. Effect 162 below uses a threshold
            // instead.
            hosei = soubi_kouka_chk_sub(app, target_idx, 115, 1);
            if (hosei != 0)
            {
                dam -= (dam * hosei / 100);
            }
            
            hosei = soubi_kouka_chk_sub(app, target_idx, 162, 1);
            // Any value of 2 or more removes a fixed quarter, whatever its size.
            if (hosei >= 2)
            {
                dam -= dam / 4;
            }

            if (app.btl_com_dat == 9)
            {
                // Effect KEY_DIR_14 adds its percent only for command 9.
                hosei = soubi_kouka_chk(app, use_idx, KEY_DIR_14);
                if (hosei != 0)
                {
                    dam += (dam * hosei / 100);
                }
            }

            // ouen_flg 1 gives x1.5 and 6 gives x2; other values have no effect.
            if (app.ouen_flg == 1)
            {
                dam += dam / 2;
            }
            else if (app.ouen_flg == 6)
            {
                dam += dam;
            }
        }

        // This runs outside the loop and changes dam_req_num, so the result depends on how many
        // times it has been called.
        if (skill_data_tbl[app.skillIdxSta][9] == 187 || skill_data_tbl[app.skillIdxSta][10] == 187)
        {
            // Column 4 equal to any of five values, or column 3 equal to 1 or 2, enables the
            // counter logic. Other skills with 187 are left unchanged here.
            if (skill_data_tbl[app.skillIdxSta][4] == KEY_DIR_SC_DN || skill_data_tbl[app.skillIdxSta][4] == KEY_DIR_1 || skill_data_tbl[app.skillIdxSta][4] == 11 || skill_data_tbl[app.skillIdxSta][4] == 6 || skill_data_tbl[app.skillIdxSta][4] == 8 || skill_data_tbl[app.skillIdxSta][3] == 2 || skill_data_tbl[app.skillIdxSta][3] == 1)
            {
                if (skill_data_tbl[app.skillIdxSta][10] == 226)
                {
                    // Each request after the first adds half of dam: with dam_req_num 3, 100
                    // becomes 200. With 1, nothing is added.
                    dam += (dam >> 1) * (app.dam_req_num - 1);
                }
                else
                {
                    // Each call increments the counter, so every later hit loses 5 more percent.
                    // The second request takes off 10%.
                    dam -= (dam * (app.dam_req_num * 5) / 100);
                    // Column 10 equal to 197, or column 3 equal to 1 or 2 with a nonzero column 4,
                    // selects counting on hits against dam_req_idx only. Every other skill counts
                    // on every call.
                    if (skill_data_tbl[app.skillIdxSta][10] == 197 || (skill_data_tbl[app.skillIdxSta][3] == 2 || skill_data_tbl[app.skillIdxSta][3] == 1) && skill_data_tbl[app.skillIdxSta][4] != 0)
                    {
                        // For these skills, the count advances only on hits against dam_req_idx.
                        if (app.dam_req_idx == target_idx)
                        {
                            app.dam_req_num++;
                        }
                    }
                    else
                    {
                        app.dam_req_num++;
                    }
                }
            }
        }

        // Applied last so it sees the fully modified value.
        dam = damage_counter_stop(app, dam, 0);
        // dam2 is a plain copy; the return value is exactly what damage_counter_stop produced.
        dam2 = dam;

        return dam2;
    }

    /// <summary>
    /// Counts those of the six slots whose first value is positive and whose paired value is 2.
    /// Effect 216 adds hosei percent per counted slot.
    /// </summary>
    private int otachidai_cnt_get(GameLib app)
    {
        int i, cnt = 0;
        // Slot i's first value is at scr_hensu[3696 + i] and its paired value at scr_hensu[3690 +
        // i]. If slot 0 has 5 and 2 and slot 2 has 3 and 1, only slot 0 counts.
        for (i = 0; i < 6; i++)
        {
            if (app.scr_hensu[3696 + i] > 0 && app.scr_hensu[3690 + i] == 2)
            {
                cnt++;
            }
        }
        // The result ranges from 0 to 6; zero makes effect 216 add nothing.
        return cnt;
    }
}

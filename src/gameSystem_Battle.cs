/*
 * Applies the results of battle actions and rolls the random side effects around them, with all
 * battle state held on the GameLib object passed into each method. Character indices below
 * btl_ply_max are the player side. Enemy arrays such as btl_emy_no and takara_item_idx are indexed
 * by character index minus btl_ply_max. btl_act_end drains the queued requests in req_dam_tbl into
 * HP and SP, clamps the results, handles deaths and then passes one chosen target to
 * btl_tuigeki_chk. get_kibako_item_set rolls an enemy's two drop items and caches them per koutai
 * column, and get_takara_set later reports and grants them. btl_target_set_sub appends each chosen
 * target to btl_tag_set_tbl and may redirect it back to the actor.
 */
using UnityEngine;
using System;

public partial class gameSystem : MonoBehaviour
{
	/// <summary>
	/// Entry 4 ("weak") is the one btl_act_end passes to the animation-end calls for healthy
	/// players, so the order of these keywords matters.
	/// </summary>
	public	string[] anime_name_tbl = { "wait", "damage", "down", "guard", "weak", "attack", "skill", "burst", "win", "escape", "item", "auto" };	//	アニメーションキーワードテーブル
	/// <summary>
	/// Indexed by the table number j from get_kibako_item_set; the equipment value from effect 175
	/// is added before comparing with a 0..99 roll to set takara_kara_flg.
	/// </summary>
	short[]	kara_percent;							//	空率

	/// <summary>
	/// Indexed by the rolled weapon slot i; a value below 3 picks from two variants, otherwise from
	/// three, giving item id 80 + value + KEY_DIR_6 * variant.
	/// </summary>
	byte[]	wep_atk_upper_idx;
	/// <summary>
	/// Per table j, the number of weapon slots to roll over; it is used as a modulus, so each entry
	/// used must be above zero.
	/// </summary>
	byte[]	wep_takara_max;

	
	/// <summary>
	/// Item names indexed directly by item id and used when japan is true; e_item_nam_tbl is the
	/// parallel list for the other case. Empty strings mark ids with no name, and any id passed in
	/// must lie within the array.
	/// </summary>
	static string[] item_nam_tbl = new string[]{	"粘液",			"糸",				"光る糸",			"骨",				"巨大な骨",			//	0〜4
													"サソリの毒針",		"虫の粘液",			"ケイブワームの殻",	"魔物の翼",			"魔物の羽根",		//	5〜9
													"大きな牙",			"牙",				"鋭利な牙",			"ゴブリンの牙",		"魔物の瘤",			//	10〜14
													"ヴァリュオスの被毛",	"魔物の蹄",			"輝く魔物の蹄",		"棘付きの爪",		"猛毒の爪",			//	15〜19
													"吹き出す紫毒",		"魔獣の爪",			"巨大な毒針",		"快癒草",			"月光草",			//	20〜24
													"月の光",			"沈黙の毒虫",		"鋭い魔角",			"岩石の欠片",		"ゴブリンの角",		//	25〜29
													"グロウレイスの顎",		"軟らかい毒針",		"果実の種",			"生命の毒針",		"魔獣の体毛",		//	30〜34
													"巨大な魔牙",			"吸血植物の種",		"吸血植物の蔓",		"吸血植物の花",		"赤く輝く花",		//	35〜39
													"素早い猛毒針",		"鋭い剛爪",			"魔虫の触角",		"アイズベリルの殻",	"ゴブリンの体毛",	//	40〜44
													"影鼠の長槍",			"グロウレイスの燃えない背骨",	"燃える骨",	"輝く魔牙",	"天色の魔角",		//	45〜49
													"岩石巨人の爪",			"石英の槍",			"加速の猛毒針",		"闇虫の甲殻",		"ゴブリンの蹄",		//	50〜54
													"親父の汗",				"辛い汗",			"チャームベリルの殻", "短いゴブリンの角", "大きなゴブリンの角",//	55〜59	
													"魔狼の体毛",			"魔虫の牙",			"魔鳥の軟結晶",		"魔鳥の結晶",		"魔鳥の光結晶",		//	60〜64
													"雷光の魔角",			"灼熱の魔角",		"岩石巨人の硬皮",	"猛進者の剛爪",		"猛進者の大角",			//	65〜69	
													"暴走する蹄",		"アイズベリルの弱点",	"小さな黄金",		"大きな黄金",		"腐敗の花弁",			//	70〜74
													"新雪の白い花",		"新緑の黔い雑草",	"猛毒を含む牙",		"粘液滴る毒牙",		"ボアズ細工の兜",		//	75〜79
													"リパートの鉢",			"ゴブリン木製の大盾",	"ゴブリンの粗い短剣", "ミスリト製の槍",	"毒の短剣",				//	80〜84
													"ゴブリン石製の大盾",	"ゴブリンの短剣",	"ゴブリン鉄製の大盾", "光る短槍",		"ダークストーカーの猛毒針",		//	85〜89	
													"冒険者の地図",			"メイジベリルの羽飾り",	"ゴブリンの粗い毛皮", "魔狼の長槍",	"マジックストーカーの触角",				//	90〜94	
													"ゴブリンの戦槌",			"ディアベリルの角",	"ゴブリン鉄製の戦槌", "ゴブリン石製の戦槌", "鉱石の牙",			//	95〜99
													"鉱石のハサミ",				"ストーントレントの幹",			"石英の針",			"マジックストーカーのハサミ", "白と黒のグロウレイスの頭蓋骨",			//	100〜104
													"赤と青のグロウレイスの頭蓋骨",	"二つの頭蓋骨",			"ダークストーカーのハサミ",	"闇虫の拳",		"魔虫の猛牙",					//	105〜109	
													"グロウレイスの素材",	"巨大な牙",			"鋭い牙",			"グロウレイスの素材",		"魔狼の剛爪",			//	110〜114
													"大きな毒針",			"毒針",				"白化したボール",	"ゴブリンの鋭爪",	"魔鳥の包む光",		//	115〜119
													"鉱石の剛爪",			"岩の息吹",			"雷光の煌く光",		"灼熱の息吹",		"マジックストーカーの弱点",		//	120〜124	
													"ストーカーの背鰭",		"冒険の書：表紙",		"冒険の書：1P",		"冒険の書：2P",		"冒険の書：3P",			//	125〜129
													"冒険の書：4P",			"冒険の書：5P",			"冒険の書：6P",		"冒険の書：7P",		"冒険の書：8P",			//	130〜134
													"冒険の書：9P",			"ゴブリン製作の木製の大盾",	"ゴブリン製作の鉄の大盾",	"ゴブリン作石製の大盾", "ゴブリン作の粗い短剣",			//	135〜139
													"ゴブリン作ミスリトの槍","ゴブリン作の戦槌",	"ゴブリン作の鉄槌",		"ゴブリン作の石槌",	"粗削の毛皮",	"冒険者の短剣",					//	140〜145
													"猛毒の短剣", "魔狼の長槍", "ゴブリンの戦槌", "ミスリト製の槍",	"鉄の大盾",													//	146〜150
													"石の大盾", "ゴブリンの木盾", "ボアズ細工の兜", "リパートの鉢",	"毛皮",														//	151〜155
													"", "", "", "", "",																//	156〜160
													"", "", "", "", "",																//	161〜165
													"", "", "", "", "",																//	166〜170
													"", "", "", "", "",																//	171〜175
													"", "", "", "", "",																//	176〜180
													"", "", "", "", "",																//	181〜185
													"", "", "", "", "",																//	186〜190
													"朝日のレイピア", "ミスト鋼の大盾", "刺客の剣",	"イディバ製の軍刀", "深淵の極光",		//	191〜195
													"深淵の雷電魔剣", "ミスリトの短剣", "炎獄のミスリト槍", "冒険者の剣", "虹色の傘",			//	196〜200
													"影渡りの秘球", "エインシュラ・オフショット", "白と黒のエインシュラ", "赤と青のエインシュラ", "エインシュラの頭蓋骨",	//	201〜205
													"虹色の玉",	"ボアズ鋼の槍", "鋼の大盾", "紅蓮の破翼刃", "寂寞の魔眼", 					//	206〜210
													"斧槍",	"黒の洞窟マップ", "緑の草原マップ", "次元洞マップ", "雷光洞マップ",					//	211〜215
													"常夜の塔マップ", "炎獄の塔マップ", "帝都マップ", "世界地図", "ライセンス", 		//	216〜220
													"ドリカの証", "王家のスタンプ", "", "", "",									//	221〜225
													"", "", "", "", "",																//	226〜230
													"", "", "", "", "",																//	231〜235
													"", "", "", "", "",																//	236〜240
													"", "希望石", "古の鍵", "", "ギフトチケット",																//	241〜245
													"", "", "", "", "",																//	246〜250
													"", "", "", "", "",																//	251〜255
													"終末の肺呼吸	",	"世界線の破断界	",	"虚淵の闇渦巻き岩	",	"天日のまばゆい光	",	"時辰のマント	",		//	256〜260
													"源獣の素材	",		"裂け目の素材	",	"ネクスランド	",	"秤の守り人の防具	",	"秤の守り人の頭飾り	",	//	261〜265
													"始原の流石		",	"破滅の回転砲身	",	"古びたブラシ	",	"焔の龍の爪	",	"炎熱の狼の牙	",		//	267〜270
													"グリフォンの羽根	","旧漁道の魚		",	"時詠みの書	",	"精緻の円盤	",	"永劫の剣	",			//	271〜275
													"天邪鬼の刃	",	"時の荒波	",	"空渦の岩石	",	"零攻めの盾	",	"冥府の折鶴	",	"魔神の盾	",	//	276〜281
													"破滅の方舟	",	"宇宙の中心	",	"秤の守り人の足	"											//	282
													};
	//282まで
	static string[] e_item_nam_tbl = new string[]{	"Ichor",				"Thread",				"Shiny Cocoon Silk",		"Bone",					"Enormous Bone",			//	0〜4
													"Scorpion Sting",		"Slime",				"Egg Shell",				"Demon Wing",				"Demon Feather",		//	5〜9
													"Large Fang",			"Fang",					"Sharp Fang",				"Goblin Fang",				"Vile Tumor",			//	10〜14
													"Millin Soft Down",		"Demon Hoof",			"Shining Demon Hoof",		"Thorned Claw",				"Lethal Claw",			//	15〜19
													"Acid",					"Beast Claw",			"Sting",					"Revival Sprig",			"Moonlight Sprig",		//	20〜24
													"Moonlight",			"Eyeless Worm",			"Sharp Demon Horn",			"Stone Chip",				"Goblin Horn",			//	25〜29
													"Grawlax Onyx Jaw",		"Electric Sting",		"Plant Seed",				"Toxic Sting",				"Beast Mane",			//	30〜34
													"Grawrax Jewel Fang",	"Vampire Plant Seeds",	"Vampire Plant Vine",		"Vampire Plant Blossom",	"Glittering Red Flower","Toxic Gas Sting",	//	35〜40
													"Destroyer Claw",		"Demon Beetle Antennae",			"Aquamarine Carapace",		"Goblin Fur",			//	41〜44
													"Shadow Beast Mace",	"Toxic Bone Fin",		"Blazing Bone Fin",			"Sharper Demon Fang",		"Glowing Demon Horn",	//	45〜49
													"Stone Golem Claw",		"Quartz Soldier Spear",	"Fire Origin Incinerator",	"Vile Beetle Carapace",		"Hooligan's Hoof",		//	50〜54
													"Crafty Man's Sweat",	"Cold Sweat",			"Charm Beryl Carapace",		"Smaller Goblin Horn",		"Larger Goblin Horn",	//	55〜59	
													"Wolf Mane",			"Demon Beetle Fang",	"Sharp Demon Down",			"Demon Down",				"Sharpen Demon Down",	//	60〜64
													"Shocking Demon Horn",	"Heated Demon Horn",	"Stone Golem Claw",			"Fastest Claw",				"Fastest Horn",			//	65〜69	
													"Reckless Hoof",		"Beryl War Monument",	"Small Bag of Artoe",		"Large Bag of Artoe",		"Frail Petals",			//	70〜74
													"Snowy White Flower","Verdant Green Weed",	"Beetle Armor",				"Gobrin Poison",			"Treasure Hunter's Helmet",	//	75〜79
													"Repairt Armor",		"Gobrin Shield",		"Gobrin Sword",				"Mythril Spear",			"Poison Dagger",		//	80〜84
													"Gobrin Stone Saber",	"Gobrin Stone Dagger",	"Gobrin Stone Shield",		"Glowing Short Spear",		"Dark Stalker Venom",	//	85〜89	
													"Light Map",			"Mage Beryl Armor",		"Gobrin Fur",				"Wolf's Sniper Spear",		"Magic Steal Antennae",	//	90〜94	
													"Destroyer Hammer",		"Discorrsion Beetle Tip","Gobrin Iron Hammer",		"Goblin Stone Sledgehammer","Mineral Fang",			//	95〜99
													"Ore Pincer",			"Stone Trent Sapling",	"Rock Quartz Stinger",		"Magic Steal Pincer",		"Shadow Reaper Skull",	//	100〜104
													"White&Black Reaper Skull","Red&Blue Reaper Skull","Dark Steal Pincer",		"Vile Beetle Fist",			"Beetle Fang",			//	105〜109	
													"Ghast Material",		"Ghast Large Fang",		"Ghast Sharp Fang",			"Ghast Fang",				"Fine Fang",			//	110〜114
													"Ghast Venom",			"Ghast Poison",			"Germ-Free Ball",			"Goblin Claw",				"Laser Beak",			//	115〜119
													"Demolisher Blade Claw","Earth Dragon Bracelet","Voltic Dragon Bracelet",	"Flame Dragon Bracelet",	"Blind Dragon Bracelet",//	120〜124	
													"Reaper Back Fin",		"Record of Miketos: Title",				"Page 1 of Miketos",		"Page 2 of Miketos",		"Page 3 of Miketos",	//	125〜129
													"Page 4 of Miketos",	"Page 5 of Miketos",	"Page 6 of Miketos",		"Page 7 of Miketos",		"Page 8 of Miketos",	//	130〜134
													"Page 9 of Miketos",	"Gobrin Wooden Shield",	"Gobrin Iron Shield",		"Gobrin Stone Shield",	"Gobrin Rusty Sword",				//	135〜139
													"Gobrin Myth Sniper",	"Gobrin Iron Hammer",	"Gobrin Hammer",			"Gobrin Stone Sledghammer","Fine Fur",	"Treasure Hunter's Dagger",					//	140〜145
													"Poison Dagger",		"Wolft Sniper Spear",	"Destroyer Hammer",		"Myth Spear",	"Iron Shield",													//	146〜150
													"Stone Shield",			"Gobrin Wooden Shield",	"Boarz Helmet",			"Repairt Pot",	"Fur",															//	151〜155
													"", "", "", "", "",																//	156〜160
													"", "", "", "", "",																//	161〜165
													"", "", "", "", "",																//	166〜170
													"", "", "", "", "",																//	171〜175
													"", "", "", "", "",																//	176〜180
													"", "", "", "", "",																//	181〜185
													"", "", "", "", "",																//	186〜190
													"Dawn Rapier",			"Myth Steal Shield",	"Assassin's Sword",			"Idbah Cavalry Blade",		"Polaris Edge",			//	191〜195
													"Abyss Shocking Edge",	"Mythril Dagger",		"Inferno Mythril Spear",	"Adventurer's Sword",		"Prism Cover",			//	196〜200
													"Orb of Shadows Step",	"Art of Enslaving",		"White & Black Art",		"Red and Blue Art",			"Art Skull",			//	201〜205
													"Prism Orb",			"Boarz Steel Spear",	"Steel Shield",				"Crimson Wing Blade",		"Wrath Demon Eye",		//	206〜210
													"Halberd",				"Cave Map",				"Plains Map",				"Dimensional Cave Map",		"Lightning Cave Map",	//	211〜215
													"Night Tower Cave Map",	"Inferno Tower Map",	"Imperian Map",				"World Map",				"License",				//	216〜220
													"Voucher for Dolka",	"Royal Stamp",			"", "", "",																//	221〜225
													"", "", "", "", "",																//	226〜230
													"", "", "", "", "",																//	231〜235
													"", "", "", "", "",																//	236〜240
													"", "Hope Stone", "Old Key", "", "Ticket",																//	241〜245
													"", "", "", "", "",																//	246〜250
													"", "", "", "", "",																//	251〜255
													"Apocalyptic Respiration",		"World-Line Debris",		"Void Dark-Heart Boulder",		"Alluring Dawn's Shine",		"Niji Cloak",		//	256〜260
													"Ma-vera Material",				"Magaras Material",			"Neckland",						"Scales Keeper Armor",			"Scales Keeper Headgear",	//	261〜265
													"Birth Wind",					"Exterminator Revolver",	"Rusty Brush",					"Flare Dragon Claw",			"Bloom Wolf Fang",	//	267〜270
													"Hawk Gigant Feather",			"The Old Fishery Screw",	"Chronicle of Time",			"Perfect Frisbee",				"Blade of Eternity",//	271〜275
													"Dare Devil Blade",				"Time Turbulence Image",	"Skyside's Eye",				"Zero Aegis",					"Sworder of the Sky","",//	276〜281
													"Break Rewind",					"Universal Point of Other",	"Scales Keeper Armor"	//	282
													};
	//282まで
	void btl_act_end( GameLib app, int mode )
	{
		int				i, j;
		// Index handed to btl_tuigeki_chk after all requests are applied; -1 means no request
		// qualified, and the check is skipped.
		int				temp = -1;
		// Becomes 1 once temp has been chosen, so only the first qualifying request in this pass
		// picks the target.
		sbyte			tuigeki_flg = 0;
		sbyte			death_flg = 0;
		
		// The cleanup near the end runs only while btl_pha is still 5, so a phase change made by
		// any call in between skips that cleanup.
		app.btl_pha = 5;
		// While a combo is still running (bcombo_num_idx below bcombo_num_max with bcombo_ply_flg
		// set), nothing is applied and the requests stay queued for a later call.
		if( app.bcombo_num_idx < app.bcombo_num_max && app.bcombo_ply_flg == true )
		{
		}
		else
		{
			// Requests are applied when bcombo_ply_flg2 is off, or once every entered action has
			// been used (koudou_use_idx has reached koudou_nyuuryoku_idx).
			if( app.bcombo_ply_flg2 == false || app.koudou_use_idx >= app.koudou_nyuuryoku_idx )
			{
				// Scans all 3000 slots instead of stopping at dam_req_idx_max. A free slot has -1
				// in column 0, and each applied slot is freed at the bottom of this loop.
				for( i = 0 ; i < 3000 ; i++ )
				{
					// Column 0 is the character index, column 2 the request kind, and
					// req_dam_tbl_num the signed amount added to HP or SP.
					if( app.req_dam_tbl[i][0] != -1 )
					{
						// HP before this request; the survive-at-1 equipment check further down
						// only applies if this was above 1.
						int	temp_hp = app.btl_chr_hp[app.req_dam_tbl[i][0]];
						// The sum of HP and the amount is formed in 64 bits and then narrowed back
						// to int.
						long	temp_dam;

						// Only living characters without flag bit 131072 are touched here. Kinds
						// KEY_DIR_6, KEY_DIR_14 and KEY_DIR_17 are excluded, and KEY_DIR_6 is
						// handled by the else-if below.
						if( app.btl_chr_hp[app.req_dam_tbl[i][0]] > 0 && ( app.btl_chr_flg[app.req_dam_tbl[i][0]] & 131072 ) == 0 &&
							app.req_dam_tbl[i][2] != KEY_DIR_6 && app.req_dam_tbl[i][2] != KEY_DIR_14 && app.req_dam_tbl[i][2] != KEY_DIR_17 )
						{
							// Kinds 1, KEY_DIR_13, KEY_DIR_15, KEY_DIR_16 and KEY_DIR_18 go to the
							// SP branch; every other kind changes HP.
							if( app.req_dam_tbl[i][2] != 1 && app.req_dam_tbl[i][2] != KEY_DIR_13 && app.req_dam_tbl[i][2] != KEY_DIR_16 &&
								app.req_dam_tbl[i][2] != KEY_DIR_15 && app.req_dam_tbl[i][2] != KEY_DIR_18 )
							{
								// Enemy slots always take the change; player slots take it only
								// when scr_hensu[478] is not 999.
								if( app.req_dam_tbl[i][0] > app.btl_ply_max - 1 || app.scr_hensu[478] != 999 )		//	配下はダメージ受けない 2011/12/25
								{
									temp_dam = app.btl_chr_hp[app.req_dam_tbl[i][0]];
									temp_dam += app.req_dam_tbl_num[i];
									app.btl_chr_hp[app.req_dam_tbl[i][0]] = (int)temp_dam;
								}

								// Clamps HP to 0..max. With HP 40 and max 100, an amount of +80
								// gives 120 and is cut to 100, while -70 gives -30 and is raised
								// to 0.
								if( app.btl_chr_hp[app.req_dam_tbl[i][0]] > app.btl_chr_hp_max[app.req_dam_tbl[i][0]] )
								{
									app.btl_chr_hp[app.req_dam_tbl[i][0]] = app.btl_chr_hp_max[app.req_dam_tbl[i][0]];
								}
								if( app.btl_chr_hp[app.req_dam_tbl[i][0]] < 0 )
								{
									app.btl_chr_hp[app.req_dam_tbl[i][0]] = 0;
								}
								if( app.req_dam_tbl[i][0] >= app.btl_ply_max )
								{
									// btl_emy_no is indexed by the character index minus
									// btl_ply_max.
									if( app.scr_hensu[478] == 179 || app.btl_emy_no[app.req_dam_tbl[i][0] - app.btl_ply_max] == 999 ||
										app.btl_emy_no[app.req_dam_tbl[i][0] - app.btl_ply_max] == 999 || app.btl_emy_no[app.req_dam_tbl[i][0] - app.btl_ply_max] == 999 ||
										app.btl_emy_no[app.req_dam_tbl[i][0] - app.btl_ply_max] == 999 )

									{
										app.btl_chr_hp[app.req_dam_tbl[i][0]] = app.btl_chr_hp_max[app.req_dam_tbl[i][0]];//	装備したら強制的にHP回復
									}
								}
								// Negative amounts (HP loss) reset the model's scale and may
								// trigger the box check.
								if( app.req_dam_tbl_num[i] < 0 )
								{
									// Needs other_flg without the USER_KEY_BUTTON_MAX bits, flag
									// 32768 clear, a displayed HP above 0 and a non-zero vector.
									// Zeroing the vector makes the rescale happen once until it
									// changes again.
									if( ( app.other_flg & USER_KEY_BUTTON_MAX ) == 0 && ( app.btl_chr_flg[app.req_dam_tbl[i][0]] & 32768 ) == 0 && app.btl_chr_hp_write[app.req_dam_tbl[i][0]] > 0 &&
										app.btl_chr_vector[app.req_dam_tbl[i][0]] != 0 )
									{
										app.btl_chr_vector[app.req_dam_tbl[i][0]] = 0;
										// A player's model number comes from scr_hensu[1211 +
										// index], and up to three companion objects sit at
										// KEY_DIR_19 + model * 3 + j. An enemy uses object 8 +
										// enemy index.
										if( app.req_dam_tbl[i][0] < app.btl_ply_max )
										{
											M_postScale( app.scr_hensu[1211 + app.req_dam_tbl[i][0]], app.btl_chr_scale[app.req_dam_tbl[i][0], 0], app.btl_chr_scale[app.req_dam_tbl[i][0], 1], app.btl_chr_scale[app.req_dam_tbl[i][0], 2] );
											for( j = 0 ; j < 3 ; j++ )
											{
												if( GSYS.cobj_data_obj[KEY_DIR_19 + ( app.scr_hensu[1211 + app.req_dam_tbl[i][0]] * 3 + j )] != null )
												{
													btl_nakama_scale_reset( app, app.scr_hensu[1211 + app.req_dam_tbl[i][0]] * 3 + j, app.req_dam_tbl[i][0], app.btl_chr_scale[app.req_dam_tbl[i][0], 0], app.btl_chr_scale[app.req_dam_tbl[i][0], 1], app.btl_chr_scale[app.req_dam_tbl[i][0], 2] );
												}
											}
										}
										else
										{
											M_postScale( 8 + ( app.req_dam_tbl[i][0] - app.btl_ply_max ), app.btl_chr_scale[app.req_dam_tbl[i][0], 0], app.btl_chr_scale[app.req_dam_tbl[i][0], 1], app.btl_chr_scale[app.req_dam_tbl[i][0], 2] );
										}

									}
									
									// Only for enemy slots whose monster data column KEY_DIR_7 has
									// the SYS_KEY_BUTTON_ON bit and that are not yet opened; kind
									// 8 is excluded.
									if( app.req_dam_tbl[i][2] != 8 && app.req_dam_tbl[i][0] >= app.btl_ply_max && ( app.monster_dat_tbl[app.req_dam_tbl[i][0] - app.btl_ply_max][KEY_DIR_7] & SYS_KEY_BUTTON_ON ) != 0 &&
										app.kibako_open_chr_flg[app.req_dam_tbl[i][0] - app.btl_ply_max] == false )
									{
										hako_break_chk( app, app.req_dam_tbl[i][0] );
									}
								}
								// The written HP copy follows the clamped value; the animation
								// loop below and the vector test above read this copy rather than
								// btl_chr_hp.
								app.btl_chr_hp_write[app.req_dam_tbl[i][0]] = app.btl_chr_hp[app.req_dam_tbl[i][0]];
							}
							else
							{
								// Kinds KEY_DIR_13, KEY_DIR_16 and KEY_DIR_18 change nothing here,
								// so only kinds 1 and KEY_DIR_15 add to SP, clamped to 0..sp_max.
								if( app.req_dam_tbl[i][2] != KEY_DIR_13 && 
									app.req_dam_tbl[i][2] != KEY_DIR_16 && 
									app.req_dam_tbl[i][2] != KEY_DIR_18 )
								{
									temp_dam = app.btl_chr_sp[app.req_dam_tbl[i][0]];
									temp_dam += app.req_dam_tbl_num[i];
									app.btl_chr_sp[app.req_dam_tbl[i][0]] = (int)temp_dam;
									
									if( app.btl_chr_sp[app.req_dam_tbl[i][0]] > app.btl_chr_sp_max[app.req_dam_tbl[i][0]] )
									{
										app.btl_chr_sp[app.req_dam_tbl[i][0]] = app.btl_chr_sp_max[app.req_dam_tbl[i][0]];
									}
									if( app.btl_chr_sp[app.req_dam_tbl[i][0]] < 0 )
									{
										app.btl_chr_sp[app.req_dam_tbl[i][0]] = 0;
									}
	
									app.btl_chr_sp_write[app.req_dam_tbl[i][0]] = app.btl_chr_sp[app.req_dam_tbl[i][0]];
								}

							}
							// Runs after either branch. Example: HP 30 takes 50 and drops to 0. If
							// non_death_chk is non-zero, or the earlier HP of 30 is above 1 and
							// equipment effect 116 is present, HP is held at 1; otherwise
							// btl_death_set is called.
							if( app.btl_chr_hp[app.req_dam_tbl[i][0]] <= 0 )
							{										//	死んだらフラグセット
								if( app.req_dam_tbl[i][2] == 8 )	//	リターンビーコンはHPが０にならない
								{
									app.btl_chr_hp[app.req_dam_tbl[i][0]] = 1;
									app.btl_chr_hp_write[app.req_dam_tbl[i][0]] = 1;
								}
								else if( non_death_chk( app, app.req_dam_tbl[i][0] ) != 0 || ( temp_hp > 1 && soubi_kouka_chk_sub( app, app.req_dam_tbl[i][0],116, 1 ) != 0 ) )
								{
									app.btl_chr_hp[app.req_dam_tbl[i][0]] = 1;
									app.btl_chr_hp_write[app.req_dam_tbl[i][0]] = 1;
								}
								else
								{
									btl_death_set( app, app.req_dam_tbl[i][0], 0 );
									if( app.req_dam_tbl[i][0] >= app.btl_ply_max )
									{
										death_flg = 1;
									}
								}
							}

							if( app.req_dam_tbl[i][0] < app.btl_ply_max )
							{
								// The slot is 571 plus the model number from scr_hensu[1211 +
								// index], so the value follows the model rather than the battle
								// slot.
								app.scr_hensu[571+app.scr_hensu[1211 + app.req_dam_tbl[i][0]]] = (short)app.btl_chr_sp[app.req_dam_tbl[i][0]];	//	EPを保存
							}
						}
						else if( app.req_dam_tbl[i][2] == KEY_DIR_6 )
						{
							// KEY_DIR_6 adds to SP whether or not the character is alive or
							// flagged, and the result is clamped only at 0, not at sp_max.
							temp_dam = app.btl_chr_sp[app.req_dam_tbl[i][0]];
							temp_dam += app.req_dam_tbl_num[i];
							app.btl_chr_sp[app.req_dam_tbl[i][0]] = (int)temp_dam;
							if( app.btl_chr_sp[app.req_dam_tbl[i][0]] < 0 )
							{
								app.btl_chr_sp[app.req_dam_tbl[i][0]] = 0;
							}
							if( app.req_dam_tbl[i][0] < app.btl_ply_max )
							{
								app.scr_hensu[571+app.scr_hensu[1211 + app.req_dam_tbl[i][0]]] = (short)app.btl_chr_sp[app.req_dam_tbl[i][0]];	//	EPを保存
							}
						}
						// Kinds 2 and 6, or a pending nor_atk_heel_flg, may select the target for
						// btl_tuigeki_chk. This happens only for command 1 when the actor
						// (btl_act_que_tbl[0]) and the target are on opposite sides, or when
						// atk_tuigeki_flg is already set.
						if( app.req_dam_tbl[i][2] == 2 || app.nor_atk_heel_flg == true || app.req_dam_tbl[i][2] == 6 )
						{
							if( app.btl_com_dat == 1 )
							{
								if( ( app.btl_act_que_tbl[0] < app.btl_ply_max && app.req_dam_tbl[i][0] >= app.btl_ply_max ) ||
									( app.btl_act_que_tbl[0] >= app.btl_ply_max && app.req_dam_tbl[i][0] < app.btl_ply_max ) || app.atk_tuigeki_flg == true )
								{
									// When atk_hani_chg_soubi_chk is non-zero, the choice is
									// deferred. Each downed target is collected once into
									// tuigeki_tag_keep, the last one is kept in keep_tuigeki_idx,
									// and atk_tuigeki_flg is raised. A later request that sees the
									// flag uses the kept index as temp.
									if( atk_hani_chg_soubi_chk( app, app.btl_act_que_tbl[0], -1 ) != 0 )
									{
										if( tuigeki_flg == 0 && app.atk_tuigeki_flg == true )//装備が範囲の場合は後で追加
										{
											temp = app.keep_tuigeki_idx;
											app.other_flg &= ~32;
											tuigeki_flg = 1;
											app.atk_tuigeki_flg = false;
										}
										else if( app.btl_chr_hp[app.req_dam_tbl[i][0]] <= 0 || ( app.btl_chr_flg[app.req_dam_tbl[i][0]] & 131072 ) != 0 )
										{
											if( tuigeki_flg == 0 )
											{
												temp = app.req_dam_tbl[i][0];
												app.other_flg &= ~32;
												tuigeki_flg = 1;
											}

											app.keep_tuigeki_idx = (sbyte)app.req_dam_tbl[i][0];

											// Linear search for a duplicate; j ends equal to
											// tuigeki_tag_keep_idx only when the index is not yet
											// listed, and only then is it appended.
											for( j = 0 ; j < app.tuigeki_tag_keep_idx ; j++ )
											{
												if( app.tuigeki_tag_keep[j] == app.req_dam_tbl[i][0] )
												{
													break;
												}
											}
											if( j == app.tuigeki_tag_keep_idx )
											{
												app.tuigeki_tag_keep[app.tuigeki_tag_keep_idx++] = app.req_dam_tbl[i][0];
											}

											app.atk_tuigeki_flg = true;//装備が範囲の場合は後で追加
										}
									}
									else
									{
										// Without the deferral, the first matching target is used
										// whether or not it is down; btl_tuigeki_chk makes its own
										// HP test.
										if( tuigeki_flg == 0 )
										{
											temp = app.req_dam_tbl[i][0];
											app.other_flg &= ~32;
											tuigeki_flg = 1;
										}
									}
								}
							}
							// Cleared so the flag applies to one request only.
							app.nor_atk_heel_flg = false;
						}
						// Frees the slot so the next scan treats it as empty.
						app.req_dam_tbl[i][0] = -1;
						app.req_dam_tbl[i][1] =  0;
						app.req_dam_tbl_num[i] =  0;
						app.req_dam_tbl[i][2] =  0;
					}
				}

				// btl_tuigeki_chk is called once, after every request is applied, so it sees final
				// HP values.
				app.dam_req_idx_max = 0;
				app.stan_chk_dam_idx = -1;
				app.tuigeki_set_flg = false;
				if( temp != -1 )
				{
					btl_tuigeki_chk( app, temp );
				}

				// For living players that are neither flagged 16777216 nor in area 3 or above, the
				// animation tracks status and HP. Example: with max HP 250 the threshold is 250 /
				// 5 = 50, so HP 49 requests animation 4 and HP 50 ends the "weak" animation unless
				// a listed status bit is set.
				for( i = 0 ; i < app.btl_chr_max ; i++ )
				{
					if( app.btl_chr_hp_write[i] > 0 && i < app.btl_ply_max )//デス以外（プレイヤー）
					{
						if( ( app.btl_chr_flg[i] & 16777216 ) == 0 && app.btl_chr_area[i] < 3 )	//	戦闘不能、退場じゃなくて逃走完了じゃない
						{
							if( ( app.btl_chr_stat[i] & ( 4096 + 2048 + 32768 + 8192 + 1024 + 512 + 256 ) ) != 0 || app.btl_chr_hp[i] < app.btl_chr_hp_max[i] / 5 )
							{
								btl_animation_req( app.scr_hensu[1211 + i], 4, 0, 0 , 0 );
								btl_n_animation_req( app, app.scr_hensu[1211 + i], 4, 0, 0, -1 );
							}
							if( ( app.btl_chr_stat[i] & ( 4096 + 2048 + 32768 + 8192 + 1024 + 512 + 256 ) ) == 0 && app.btl_chr_hp[i] >= app.btl_chr_hp_max[i] / 5 )
							{
								obj_ani_end_set( app, app.scr_hensu[1211 + i], anime_name_tbl[4] );
								obj_nakama_ani_end_set( app, app.scr_hensu[1211 + i], anime_name_tbl[4] );
							}
						}
					}
				}
			}
		}
		// Mode 1 skips the flag cleanup, as does any change to btl_pha made since it was set to 5.
		if( mode != 1 && app.btl_pha == 5 )
		{
			// Bit 4 of the actor's flag is kept while other_flg has KEY_DIR_2.
			if( ( app.other_flg & KEY_DIR_2 ) == 0 )
			{
				app.btl_chr_flg[app.btl_act_que_tbl[0]] &= ~4;
			}
			for( i = 0 ; i < app.btl_chr_max ; i++ )
			{
				// Clears these bits in every character's flags, not only the actor's.
				app.btl_chr_flg[i] &= ~268435458;
				app.btl_chr_flg2[i] &= ~524288;
			}
			app.other_flg &= ~256;
			nor_atk_flg_reset( app );

			// The request count is kept while a combo is still running, matching the early branch
			// at the top.
			if( app.bcombo_num_idx >= app.bcombo_num_max || app.bcombo_ply_flg != true )
			{
				app.dam_req_idx_max = 0;
			}
		}
		// Set on every path through the method.
		app.ply_stat_draw_flg = 1;
	}
	/// <summary>
	/// Always returns 0.
	/// </summary>
	int skl_stan_chk_sub( GameLib app )
	{
		int			ret_num = 0;
		int[]		temp_stan = new int[KEY_DIR_SC_UP];			//	きぜつしないスキルは113、114
		return ret_num;
	}
	/// <summary>
	/// Returns 1 on a random roll, and only when a skill is in use, the actor and target are on
	/// opposite sides, and the skill's column 3 is neither 10 nor 11.
	/// </summary>
	int skl_stan_chk( GameLib app, int act_idx, int tag_idx, long dam )
	{
		int		ret_num = 0;
		bool	karyoku_flg = false;
		if(	skill_use_chk( app ) != 0 && chr_grp_chk( app, act_idx, tag_idx ) == 0 &&
			skill_data_tbl[app.skillIdxSta][3] != 11 && skill_data_tbl[app.skillIdxSta][3] != 10 )
		{
			long	rand_num;
			// The chance grows with damage as a share of the target's max HP. Example: damage 3000
			// on max HP 2000 with one hit gives 3000 / 15 = 200, times 100 = 20000, / 2000 = 10%.
			// Damage is divided first, so a single hit under 15 contributes 0, and the result is
			// capped at 15.
			if( app.dam_draw_num <= 1 )
			{
				rand_num = ( dam / 15 ) * 100 / btl_chr_hpmax_get( app, tag_idx );
				if( rand_num > 15 )
				{
					rand_num = 15;
				}
			}
			else
			{
				rand_num = ( dam / 20 ) * 100 / btl_chr_hpmax_get( app, tag_idx );
				if( rand_num > 15 )
				{
					rand_num = 15;
				}
			}
			// Skills with column 9 equal to 211 add their KEY_DIR_SC_UP column, which can lift the
			// chance past the cap of 15.
			if( skill_data_tbl[app.skillIdxSta][9] == 211 )
			{
				rand_num += skill_data_tbl[app.skillIdxSta][KEY_DIR_SC_UP];
			}

			if( act_idx < app.btl_ply_max )
			{
				// A player actor adds 8 per renzoku_koudou_cnt. An enemy actor uses add_tbl
				// indexed by scr_flg[140], so that flag must stay within 0..3.
				rand_num += app.renzoku_koudou_cnt * 8 ;//	連続行動回
			}
			else
			{
				int [] add_tbl = new int[4]{ 0, 4, 6, 8 };

				rand_num += app.renzoku_koudou_cnt * add_tbl[(int)app.scr_flg[140]] ;//	連続行動回
			}
			//	タグが挑発
			if( ( app.btl_chr_stat[tag_idx] & 4096 ) != 0 )
			{
				rand_num += KEY_MANUVA;
			}

			// Player targets are halved unless scr_flg[140] is 3; enemy targets are halved while
			// btl_esc_flg is false.
			if( tag_idx < app.btl_ply_max )
			{
				if( app.scr_flg[140] != 3 )
				{
					rand_num = rand_num >> 1;
				}
	
			}
			else if( app.btl_esc_flg == false && tag_idx >= app.btl_ply_max )
			{
				rand_num = rand_num >> 1;
			}

			// Gives at least 1% here; the player-side overrides below can still set it to 0.
			if( rand_num == 0 )
			{
				rand_num = 1;
			}

			if( tag_idx < app.btl_ply_max )
			{
				// karyoku_flg is false at this point, so this zeroes the chance when fewer than 3
				// players are present or when scr_flg[140] is 0.
				if( player_num_get( app ) < 3 || app.scr_flg[140] == 0 && karyoku_flg == false )
				{
					rand_num = 0;
				}
				// Equipment effect 234 on the target also zeroes the chance.
				if( soubi_kouka_chk_sub( app, tag_idx, 234, 1 ) != 0 )
				{
					rand_num = 0;
				}
			}
			// The roll lands on 0..99, so a chance of 10 succeeds on 10 of the 100 values and any
			// chance of 100 or more always succeeds.
			if( srnd( app) % 100 < rand_num )
			{
				ret_num = 1;
			}
		}
		return ( ret_num );
	}
	/// <summary>
	/// Returns 1 for a skill action. A player actor is tested by main_koudou_data[0, 1] == 1, and
	/// an enemy actor by command 9 or 2.
	/// </summary>
	int skill_use_chk( GameLib app )
	{
		int		ret_num = 0;
		
		if( app.btl_act_que_tbl[0] < app.btl_ply_max )
		{
			if( app.main_koudou_data[0, 1] == 1 )
			{
				ret_num = 1;
			}
		}
		else
		{
			if( app.btl_com_dat == 9 || app.btl_com_dat == 2 )
			{
				ret_num = 1;
			}
		}

		return (ret_num);
	}
	/// <summary>
	/// Returns 1 when both indices are on the same side. With btl_ply_max 4, indices 2 and 3 give
	/// 1, while 2 and 5 give 0.
	/// </summary>
	int chr_grp_chk( GameLib app, int idx, int idx2 )
	{
		int		ret_num = 0;
		if( ( idx < app.btl_ply_max && idx2 < app.btl_ply_max ) || 
			( idx >= app.btl_ply_max && idx2 >= app.btl_ply_max ) )
		{
			ret_num = 1;
		}

		return (ret_num);
	}
	/// <summary>
	/// idx here is an enemy slot (0-based), unlike get_takara_set, which takes a character index.
	/// The method rolls two items and the empty flag, then either stores them in the cache column
	/// or restores the cached roll.
	/// </summary>
	void get_kibako_item_set( GameLib app, int idx )
	{
		int			i, j, k;
		int			rand_num = 0;
		int			soubi_kouka;
		int			add_num = 0;
		int			koutai_idx = 0;

		// The cache column is 0 unless mayose_btl_flg is set, in which case mayose_btl_chk selects
		// it.
		if( app.mayose_btl_flg == true ){ koutai_idx = app.mayose_btl_chk;}

		// Equipment effect 175 is added to the empty chance below.
		soubi_kouka = soubi_kouka_chk( app, -1, 175 );

		// Defaults of -1 and false remain if no item is chosen.
		app.takara_item_idx[idx, 0] = -1;
		app.takara_item_idx[idx, 1] = -1;
		app.takara_kara_flg[idx] = false;

		if( app.btl_emy_no[idx] >= 999 && app.btl_emy_no[idx] < 999 )
		{
			// Table number j is the enemy number minus 999.
			j = app.btl_emy_no[idx] - 999;
			// Roll of 0..999. It is doubled when flag 4194304 is set, raised by equipment effect
			// 151 and then capped at 999.
			rand_num = srnd( app ) % 1000;
			
			if( ( app.btl_chr_flg2[idx + app.btl_ply_max] & 4194304 ) != 0 )
			{
				rand_num = rand_num * 2;
			}
			rand_num += soubi_kouka_chk( app, -1, 151 );
			
			if( rand_num >= 1000 )
			{
				rand_num = 999;
			}

			// A 10% chance of a weapon drop, taken only while the player has room for more
			// weapons.
			if( srnd( app ) % 100 < 10 && get_have_wep_num( app ) < get_now_wep_have_max( app ) )
			{
				while( true )
				{
					// Rejection sampling: i = 0 is accepted at once and any other i is accepted
					// when another roll is divisible by i, so low slots are favoured. Slot 4, for
					// example, is kept on about 1 roll in 4.
					i = srnd( app ) % wep_takara_max[j];
					
					if( i == 0 || srnd( app ) % i == 0 )
					{
						break;
					}
				}
				// Slots below 3 choose variant 0 or 1; others choose 0, 1 or 2.
				if( wep_atk_upper_idx[i] < 3 )
				{
					app.takara_item_idx[idx, 0] = (short)( 80 + wep_atk_upper_idx[i] + ( KEY_DIR_6 * ( srnd( app ) % 2 ) ) );
				}
				else
				{
					app.takara_item_idx[idx, 0] = (short)( 80 + wep_atk_upper_idx[i] + ( KEY_DIR_6 * ( srnd( app ) % 3 ) ) );
				}

				// The second item comes from the next slot, held at the last slot when i runs past
				// the end.
				i++;
				if( i >= wep_takara_max[j] )
				{
					i = wep_takara_max[j] - 1;
				}
				if( wep_atk_upper_idx[i] < 3 )
				{
					app.takara_item_idx[idx, 1] = (short)( 80 + wep_atk_upper_idx[i] + ( KEY_DIR_6 * ( srnd( app ) % 2 ) ) );
				}
				else
				{
					app.takara_item_idx[idx, 1] = (short)( 80 + wep_atk_upper_idx[i] + ( KEY_DIR_6 * ( srnd( app ) % 3 ) ) );
				}
			}
			else
			{
				// takara_tbl[j] holds flat (item, weight) pairs, and the cumulative weight is
				// compared with the roll. Example: (12,600),(5,300),(30,100) with roll 650 misses
				// 600, hits at 900, and gives item 5 with item 30 as the second. If the last pair
				// matches, both items are the same. If the total weight never exceeds the roll,
				// both stay -1.
				k = takara_tbl[j].Length / 2;
				for( i = 0 ; i < k ; i++ )
				{
					add_num += takara_tbl[j][i * 2 + 1];
					if( rand_num < add_num )
					{
						app.takara_item_idx[idx, 0] = takara_tbl[j][i*2];
						i++;

						if( i >= k )
						{
							i = k - 1;
						}

						app.takara_item_idx[idx, 1] = takara_tbl[j][i*2];
						break;
					}

				}
			}
		

			if( srnd( app ) % 100 < kara_percent[j] + soubi_kouka )//カラになる確率
			{
				app.takara_kara_flg[idx] = true;
			}
		}

		//（発動保留時または発動保留行動をする時に引き直さない）
		if( app.btl_retry_flg == 0 && ( app.mayose_btl_retry_flg == false || app.mayose_btl_chk_keep < app.mayose_btl_chk ) )
		{
			
			// On the first roll the result is saved in the cache column. On a retry (btl_retry_flg
			// set, or a mayose retry without mayose_btl_chk moving past mayose_btl_chk_keep) the
			// saved roll replaces the fresh one, so retrying cannot change the drop.
			app.takara_item_idx_kp[idx, koutai_idx] = app.takara_item_idx[idx, 0];
			app.takara_item_idx_kp2[idx, koutai_idx] = app.takara_item_idx[idx, 1];
			app.takara_kara_flg_kp[idx, koutai_idx] = app.takara_kara_flg[idx];
		}
		else
		{
			app.takara_item_idx[idx, 0] = app.takara_item_idx_kp[idx, koutai_idx];
			app.takara_item_idx[idx, 1] = app.takara_item_idx_kp2[idx, koutai_idx];
			app.takara_kara_flg[idx] = app.takara_kara_flg_kp[idx, koutai_idx];
		}
	}
	/// <summary>
	/// Mode 0 only sets flag bit 131072 on the character. Any other mode writes a log message and
	/// grants the rolled item. idx is a character index, so the enemy tables use idx - btl_ply_max.
	/// </summary>
	void get_takara_set( GameLib app, int idx, int mode )
	{
		int			mode_num = 0;
		// With takara_rare_lv_up_flg set, there is a KEY_DIR_26 percent chance that the second
		// rolled item is used instead of the first (mode 0 never uses it).
		if( app.takara_rare_lv_up_flg == true && srnd( app ) % 100 < KEY_DIR_26 && mode != 0 )
		{
			mode_num = 1;
		}

		// When the enemy's takara_kara_flg or turuhasi_flg is set, the item branch runs; otherwise
		// the empty messages below are shown.
		if( app.takara_kara_flg[idx - app.btl_ply_max] == true || app.turuhasi_flg == true )
		{
			if( mode == 0 )
			{
				app.btl_chr_flg[idx] |= 131072;
			}
			else
			{
				// Item 248 adds 1 to btl_shouhi_agp_num, capped so that kakin_dat_get plus the
				// count stays at most 99999. Example: 99990 + 12 becomes 99990 + 9.
				if( app.takara_item_idx[idx- app.btl_ply_max,mode_num] == 248 )
				{
					int		temp = 1;
					int		rand_num3;

					rand_num3 = srnd( app ) % ( app.btl_emy_no[idx - app.btl_ply_max] - 999 + 1 );

					if( japan == true )
					{
						btl_msg_log_set( app, item_nam_tbl[(int)app.takara_item_idx[idx - app.btl_ply_max, mode_num]], "を発見した！", 80 );
					}
					else
					{
						btl_msg_log_set( app, e_item_nam_tbl[(int)app.takara_item_idx[idx - app.btl_ply_max, mode_num]], " discovered!", 80 );
					}
					app.btl_shouhi_agp_num += temp;

					if( kakin_dat_get( app ) + app.btl_shouhi_agp_num > 99999 )
					{
						app.btl_shouhi_agp_num = 99999 - kakin_dat_get( app );
					}

				}
				else if( app.takara_item_idx[idx - app.btl_ply_max,mode_num] >= 80 && app.takara_item_idx[idx - app.btl_ply_max,mode_num] < 140 )
				{
					int temp = btl_wep_get( app, app.takara_item_idx[idx - app.btl_ply_max,mode_num], (int)app.scr_hensu[899], 1, 0, 0 );

					if( japan == true )
					{
						btl_msg_log_set( app, get_have_wep_name_code( app, temp, 2 ), "を発見した！", 80 );
					}
					else
					{
						btl_msg_log_set( app, get_have_wep_name_code( app, temp, 2 ), " discovered!", 80 );
					}
				}
				else
				{
					if( japan == true )
					{
						// Enemy numbers of 999 and above get the "discovered" wording; others get
						// the found/obtained wording.
						if( app.btl_emy_no[idx - app.btl_ply_max] >= 999 )
						{
							btl_msg_log_set( app, item_nam_tbl[(int)app.takara_item_idx[idx- app.btl_ply_max,mode_num]], "を発見した！", 80 );
						}
						else
						{
							btl_msg_log_set( app, item_nam_tbl[(int)app.takara_item_idx[idx- app.btl_ply_max,mode_num]], "を手に入れた！", 80 );
						}
					}
					else
					{
						if( app.btl_emy_no[idx - app.btl_ply_max] >= 999 )
						{
							btl_msg_log_set( app, e_item_nam_tbl[(int)app.takara_item_idx[idx- app.btl_ply_max,mode_num]], " discovered!", 80 );
						}
						else
						{
							btl_msg_log_set( app, e_item_nam_tbl[(int)app.takara_item_idx[idx- app.btl_ply_max,mode_num]], " found!", 80 );
						}
					}
					// The item is added only when the id is not -1 and fewer than 99 are held; at
					// 99 the message still appears but nothing is added.
					if( app.takara_item_idx[idx - app.btl_ply_max,mode_num] != -1 && get_have_item_num( app, app.takara_item_idx[idx- app.btl_ply_max,mode_num], 0 ) < 99 )
					{
						item_chk( app, app.takara_item_idx[idx- app.btl_ply_max,mode_num], 1 );
					}
				}
				// 80 matches the display time passed with the message above.
				app.moji_time = 80;
				app.kaiwa_flg = true;
			}
		}
		else
		{
			if( mode == 0 )
			{
				app.btl_chr_flg[idx] |= 131072;
			}
			else
			{
				if( japan == true )
				{
					if( app.btl_emy_no[idx - app.btl_ply_max] >= 999 )
					{
						btl_msg_log_set2( app, "何も発見できなかった・・・", 80 );
					}
					else
					{
						btl_msg_log_set2( app, "からっぽだった・・・", 80 );
					}
				}
				else
				{
					if( app.btl_emy_no[idx - app.btl_ply_max] >= 999 )
					{
						btl_msg_log_set2( app, "Nothing discovered...", 80 );
					}
					else
					{
						btl_msg_log_set2( app, "Empty...", 80 );
					}
				}

				// The empty case uses KEY_DIR_ANA_ALL as the message time instead of 80.
				app.moji_time = KEY_DIR_ANA_ALL;
				app.kaiwa_flg = true;
			}
		}
	}
	/// <summary>
	/// Clears the status bits in flg through btl_stat_flg_set, then resets the counter matching
	/// each cleared bit. The pairs are SYS_KEY_BUTTON_OFF→1, SYS_KEY_BUTTON_MOVE_END→2, 4096→6,
	/// 8192→KEY_DIR_18, 2048→4 and 32768→5. Bit 8192 also sets animator speed back to ply_speed.
	/// </summary>
	void btl_statu_reset( GameLib app, int idx, int flg )
	{
		btl_stat_flg_set( app, idx, flg, 1 );
		
		if( ( flg & SYS_KEY_BUTTON_OFF ) != 0 )
		{
			stat_counter_set( app, idx, 1, 0, 0 );
		}

		if( ( flg & SYS_KEY_BUTTON_MOVE_END ) != 0 )
		{
			stat_counter_set( app, idx, 2, 0, 0 );
		}

		if( ( flg & 4096 ) != 0 )
		{
			stat_counter_set( app, idx, 6, 0, 0 );
		}

		if( ( flg & 8192 ) != 0 )
		{
			if( idx < app.btl_ply_max )
			{
				// Player models come from scr_hensu[1211 + idx], plus up to three companion
				// objects at KEY_DIR_19 + model * 3 + i; enemies use object 8 + enemy index. Null
				// objects are skipped.
				if( GSYS.cobj_data_obj[(int)app.scr_hensu[1211 + idx]] != null )
				{
					Animator	animator = GSYS.cobj_data_obj[(int)app.scr_hensu[1211 + idx]].GetComponent<Animator>();
					animator.speed = 1f * ply_speed;
				}
				for( int i = 0 ; i < 3 ; i++ )
				{
					if( GSYS.cobj_data_obj[KEY_DIR_19 + app.scr_hensu[1211 + idx] * 3 + i] != null )
					{
						Animator	animator = GSYS.cobj_data_obj[KEY_DIR_19 + app.scr_hensu[1211 + idx] * 3 + i].GetComponent<Animator>();
						animator.speed = 1f * ply_speed;
					}
				}
			}
			else
			{
				if( GSYS.cobj_data_obj[8 + idx - app.btl_ply_max] != null )
				{
					Animator	animator = GSYS.cobj_data_obj[8 + idx - app.btl_ply_max].GetComponent<Animator>();
					animator.speed = 1f * ply_speed;
				}
			}
			stat_counter_set( app, idx, KEY_DIR_18, 0, 0 );
		}

		if( ( flg & 2048 ) != 0 )
		{
			stat_counter_set( app, idx, 4, 0, 0 );
		}

		if( ( flg & 32768 ) != 0 )
		{
			stat_counter_set( app, idx, 5, 0, 0 );
		}

		if( ( flg & KEY_DIR_3 ) != 0 )
		{
			app.btl_chr_add_agl[idx] = 0;
		}
		if( ( flg & KEY_DIR_20 ) != 0 )
		{
			app.btl_chr_add_str[idx] = 0;
		}

		
		// 68 is bits 64 and 4, so either bit resets the defense bonus; 136 is bits 128 and 8, and
		// either resets both mind bonuses.
		if( ( flg & 68 ) != 0 )
		{
			app.btl_chr_add_def[idx] = 0;
		}

		if( ( flg & 136 ) != 0 )
		{
			app.btl_chr_add_mnd[idx] = 0;
			app.btl_chr_add_mdef[idx] = 0;
		}
	}
	/// <summary>
	/// A follow-up happens only if the target is down or flagged 131072, other_flg lacks
	/// KEY_DIR_SHARP, and a 0..99 roll falls below the actor's datk_rand_get value.
	/// </summary>
	void btl_tuigeki_chk( GameLib app, int idx )
	{
		int				i;
		int				living_num = 0;
		int				temp_idx = 0;
		
		if( app.btl_chr_hp[idx] <= 0 || ( app.btl_chr_flg[idx] & 131072 ) != 0 )
		{
			if( ( app.other_flg & KEY_DIR_SHARP ) == 0 && srnd( app ) % 100 < datk_rand_get( app, app.btl_act_que_tbl[0] ) )//追撃率は100%にならない
			{
				// Enemies with kibako_open_chr_flg set are taken off the living count, subject to
				// the inner test on btl_emy_no and agility. If none remain, no follow-up starts.
				living_num = living_chr_get( app, 1 );
				
				if( app.kibako_open_flg == true )
				{
					for( i = app.btl_ply_max ; i < app.btl_chr_max ; i++ )
					{
						if( app.kibako_open_chr_flg[i - app.btl_ply_max] == true )
						{
							if( app.btl_emy_no[i - app.btl_ply_max] >= 999 && app.btl_emy_no[i - app.btl_ply_max] < 999 )
							{
								if( app.btl_chr_agl[i] == 0 )
								{
									living_num -= 1;
								}
							}
							else
							{
								living_num -= 1;
							}
						}
					}
				}

				if( living_num != 0 )
				{
					// Every kept target is faded out and rescaled over KEY_DIR_28 using twice its
					// scale column 1; if nothing was kept, only idx is.
					if( app.tuigeki_tag_keep_idx != 0 )
					{
						for( i = 0 ; i < app.tuigeki_tag_keep_idx ; i++ )
						{
							btl_chr_alpha_req_set( app, app.tuigeki_tag_keep[i], 0, KEY_DIR_28, 0 );
							btl_chr_scale_req_set2( app, app.tuigeki_tag_keep[i], 0, app.btl_chr_scale[app.tuigeki_tag_keep[i],1] * 2, app.btl_chr_scale[app.tuigeki_tag_keep[i],2], KEY_DIR_28, 0 );
						}
					}
					else
					{
						btl_chr_alpha_req_set( app, idx, 0, KEY_DIR_28, 0 );
						btl_chr_scale_req_set2( app, idx, 0, app.btl_chr_scale[idx,1] * 2, app.btl_chr_scale[idx,2], KEY_DIR_28, 0 );
					}
					// The kept list and the per-character damage tallies are cleared so the
					// follow-up starts from zero.
					app.tuigeki_tag_keep_idx = 0;
					app.btl_chr_flg3[idx] |= KEY_DIR_18;
					for( i = 0 ; i < app.btl_chr_max ; i++ )
					{
						app.dam_keep_tbl[i] = 0;
						app.over_kill_num[i] = 0;
						app.renkei_atk_chr_idx[i] = 0;
						app.btl_chr_flg2[i] &= ~524288;
					}
					app.other_flg |= KEY_DIR_18;
					app.other_flg &= ~8;
					app.atk_tuigeki_flg = false;
					// A pending keep_Target replaces idx, and is then cleared so it is used once.
					if( app.keep_Target != -1 )
					{
						idx = (int)app.keep_Target;
					}
					app.atk_btl_wait = 0;
					app.damage_wait = 0;
					app.keep_Target = -1;
					temp_idx = idx;

					// If the target is still down, a new one is picked from selUse, offset by
					// btl_ply_max on the enemy side. On that side the command is recorded twice,
					// first as attack command 2 and then as 99, before the attack data is built.
					if( app.btl_chr_hp[idx] <= 0 || ( app.btl_chr_flg[idx] & 131072 ) != 0 )
					{
						item_kouka_msg_set( app, app.kouka_hatudou_soubi, 0 );
						if( idx < app.btl_ply_max )
						{
							fast_tag_set( app, 0 );
							app.Attack_Target = (short)app.selUse;
							btl_attack_dat_set( app );
							app.Attack_Target = (short)nor_atk_tag_set( app, app.btl_act_que_tbl[0], app.Attack_Target );
						}
						else
						{
							fast_tag_set( app, 1 );
							app.Attack_Target = (short)( app.selUse + app.btl_ply_max );
							app.koudou_nyuuryoku_idx = 0;
							app.selBtl = 2;																					//	コマンドの初期化（攻撃）
							btl_main_char_cmd_keep( app, app.btl_act_que_tbl[0], app.selBtl, 0, app.selUse + app.btl_ply_max, 0, 0 );
							app.selBtl = 99;
							btl_main_char_cmd_keep( app, app.btl_act_que_tbl[0], app.selBtl, 0, app.selUse + app.btl_ply_max, 0, 0 );
							btl_attack_dat_set( app );
							app.Attack_Target = (short)nor_atk_tag_set( app, app.btl_act_que_tbl[0], app.Attack_Target );
						}
					}
				}
			}
		}
	}
	/// <summary>
	/// Mode 0 records the target without playing the reflect effect.
	/// </summary>
	short btl_target_set( GameLib app, int idx )
	{
		return ( btl_target_set_sub( app, idx, 0 ) );
	}
	/// <summary>
	/// Writes idx into the first free (-1) slot of btl_tag_set_tbl and returns the target actually
	/// recorded. If all 3000 slots are in use, nothing is recorded and idx comes back unchanged.
	/// </summary>
	short btl_target_set_sub( GameLib app, int idx, int mode )
	{
		int		i, j;
		bool	ref_flg = false;
		
		// Uses the target before any reflect, so a player hitting an enemy sets emy_attack_flg
		// even if the hit is turned back.
		if( idx >= app.btl_ply_max && app.btl_act_que_tbl[0] < app.btl_ply_max )
		{
			app.emy_attack_flg = true;
		}

		for( i = 0 ; i < 3000 ; i++ )
		{
			if( app.btl_tag_set_tbl[i] == -1 )
			{
				// Reflect is checked outside phases 6, 7 and KEY_DIR_8, and only when the target
				// is not the actor itself.
				if( app.btl_pha != 7 && app.btl_pha != 6 && app.btl_pha != KEY_DIR_8 )
				{
					if( idx < app.btl_ply_max && idx != app.btl_act_que_tbl[0] )
					{
						if( app.btl_com_dat == 9 || app.btl_com_dat == 2 || app.btl_com_dat == 1 )
						{
							if( app.btl_com_dat == 1 || skill_data_tbl[app.skillIdxSta][3] < 10 )
							{
								j = idx;
							}
						}
					}
					if( idx != app.btl_act_que_tbl[0] )
					{
						// On reflect, the recorded target becomes the actor, reflect_cnt grows by
						// 10 and btl_ref_draw_time is set to 6. Effect 73 plays only in nonzero
						// mode.
						if( reflect_chk( app, idx ) != 0 )
						{
							if( mode != 0 )
							{
								efe_pos_set( app, idx, 0 );
								if( idx < app.btl_ply_max )
								{
									effect_request( 73, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], idx + 1, 0, btl_efe_size_get( app, idx ),
														tag_pos_vec_get( app, idx ), tag_pos_vec_get( app, idx ), 0, 1 );
								}
								else
								{
									effect_request( 73, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], idx + 1, 0, btl_efe_size_get( app, idx ),
														tag_pos_vec_get( app, idx ), tag_pos_vec_get( app, idx ), 0, 1 );
								}
							}
							app.btl_ref_draw_time[idx] = 6;
							idx = app.btl_act_que_tbl[0];
							app.reflect_cnt += 10;
							ref_flg = true;
						}
					}
				}
				app.btl_tag_set_tbl[i] = (short)idx;
				// tag_set_idx_max tracks one past the highest slot ever filled, so slot 4 raises
				// it to at least 5.
				if( app.tag_set_idx_max < ( i + 1 ) )
				{
					app.tag_set_idx_max = (short)(i + 1);
				}

				// top_tag_idx keeps the target with the smallest (area - 6) % 3. Example: area 9
				// gives 0 and replaces a target in area 7, which gives 1.
				if( app.top_tag_idx == -1 || ( (int)( app.btl_chr_area[(int)idx] - 6 ) % 3 < (int)( app.btl_chr_area[(int)app.top_tag_idx] - 6 ) % 3 ) )
				{
					app.top_tag_idx = (sbyte)idx;
				}
				break;
			}
		}

		return ( (short)idx );
	}
}

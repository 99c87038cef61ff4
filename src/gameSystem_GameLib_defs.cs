/// <summary>
/// Enums and constants of the nested types GameLib, SHARED_DATA and LayoutItem that their users read
/// and no declaration had. The values come from the code that uses the same numbers directly
/// (noted at each one).
/// </summary>
public partial class gameSystem
{
	public partial class GameLib
	{
		/// <summary>Modes compared with item_use_mode and shop_mode.</summary>
		public enum systemID
		{
			/// <summary>shop_mode 0: buying for gold (scr_hensu[464] equipment shop flag, have_item_list 150+ caps at 1).</summary>
			SHOPBUY = 0,
			/// <summary>shop_mode 1: selling (with shop_sell_type 0).</summary>
			SHOPUSE = 1,
			/// <summary>shop_mode 4: the shop paid in scr_hensu[416].</summary>
			SHOPARMS = 4,
			/// <summary>shop_mode 8: the premium (kakin) shop.</summary>
			SHOPKAKIN = 8,
			/// <summary>item_use_mode 2: the yes / no question before using an item.</summary>
			ITEMUSE = 2,
			/// <summary>item_use_mode 6: the two-option question of a skill used on the party.</summary>
			ITEMUSE_TEAM = 6,
			/// <summary>item_use_mode 3: an item used up (no other code uses 3).</summary>
			USEDUST = 3,
		}

		/// <summary>Columns of item_dat_tbl rows.</summary>
		public enum itmdat_pos
		{
			/// <summary>[0]: flags (bit 1 weapon, bit 2 usable from the menu, ...).</summary>
			STATUS = 0,
			/// <summary>[2]: the effect code.</summary>
			TKSEI = 2,
		}

		/// <summary>Indexes into scr_hensu.</summary>
		public enum scrHensu
		{
			/// <summary>Overlay colour of the layer command (sint pair, set with scr_flg[KEY_DIR_MAX]).</summary>
			BTLWINDOW_COLOR = 423,
			/// <summary>Premium shop: something bought before.</summary>
			KAKIN_TOTAL_BUY_NUM = 371,
			/// <summary>Character of party slot 0 (1211 + slot).</summary>
			PLAYER1_PTN = 1211,
			/// <summary>Non-zero hides the mini map.</summary>
			RADAR_VOID = 462,
			/// <summary>Money of shop_mode 4 (sint pair).</summary>
			SHOP_ARMS_USING_KIRYOKU = 416,
			/// <summary>1 = the gold shop sells equipment.</summary>
			SHOP_SOUBI_FLAG = 464,
			/// <summary>Gold (sint pair).</summary>
			SHOP_TOTAL_PRICE = 469,
		}

		/// <summary>Indexes into scr_flg.</summary>
		public enum scrFlg
		{
			/// <summary>Counts of items 220 and up (600 + item - 220).</summary>
			ARMS = 600,
			/// <summary>Field fill flag (2 black, 4 white in cock_wrt); the field drawer reads scr_flg[101].</summary>
			FIELDWIN = 101,
			/// <summary>Counts of items below 220 (720 + item).</summary>
			ITEM = 720,
			/// <summary>Overlay layer mode of the layer command (scr_flg[KEY_DIR_MAX] = 56).</summary>
			MVWLAYER = 56,
			/// <summary>Overlay layer opacity in percent (scr_flg[USER_KEY_BUTTON_MAX] = 64).</summary>
			MVWLAYER_PER = 64,
		}

		/// <summary>sys_save option that shows the selection cursor in yellow (sys_save[KEY_DIR_17]).</summary>
		public const int SYS_DAT_CHOICE_RNAGE = KEY_DIR_17;
		/// <summary>get_stat mode 0: the current value.</summary>
		public const int PARA_NOW = 0;
		/// <summary>Font size of messages (the size most setFont calls use).</summary>
		public const int MSG_SIZE = KEY_DIR_16;
		/// <summary>gamPha of battle (34). This port runs the whole battle, skills and sub-battles
		/// included, in that one phase (sub-states in btl_pha).</summary>
		public const int GMPHA_BATTLE_MAIN = 34;
		public const int GMPHA_BATTLE_WAZA = 34;
		public const int GMPHA_SUB_BATTLE = 34;
		/// <summary>Item numbers below this are items with a description (item_setumei_tbl).</summary>
		public const int CHRLIMITFULY = 220;
		/// <summary>Bit positions in a packed colour: red 16, green 8, blue 0, alpha 24 (fillRectRGB).</summary>
		public const int RGBI_R = 16;
		public const int RGBI_G = 8;
		public const int RGBI_B = 0;
		public const int RGBI_A = KEY_DIR_10;
		/// <summary>shop_sel_flg below this is a selection step (11 and up the confirm question);
		/// from here up the finish codes.</summary>
		public const int MAIN_MODE_CNT_MAX = KEY_DIR_7;
		/// <summary>Most of one item that can be held.</summary>
		public const int ITEMHAVEMAX = 99;
		/// <summary>Description lines per item (item_setumei_tbl rows item*2, item*2+1).</summary>
		public const int ITEM_SETUMEI_LEN = 2;
		/// <summary>Effect codes in item_dat_tbl[...][TKSEI] (the item code compares some of them
		/// halved): 6..8 heal the whole party, 17..23 raise a stat, 71 / 74 / 75 special stat items.</summary>
		public const int SKIL_DAT_SEI_FIELD = 24;
		public const int SKIL_DAT_SEI_TP_FIELD = 12;
		public const int SKIL_DAT_SEI_SPL_ALL_FIELD = 18;
		public const int SKIL_DAT_SEI_MAXHP_UP = 34;
		public const int SKIL_DAT_SEI_MAXAGL_UP = 46;
		public const int SKIL_DAT_SEI_SPL_SORCERESS = 71;
		public const int SKIL_DAT_SEI_SPL_SUPER = 74;
		public const int SKIL_DAT_SEI_SPL_HERO = 75;
		public const int SKIL_DAT_SEI_SPL_SOUL_POINT = 62;
		/// <summary>Screen effects (efe_draw_flg &amp; 0x7f) during which the message window stays
		/// closed. FLASH is the blink (1); this port draws none of the others, so they have ids of
		/// their own that efe_set is never given.</summary>
		public const int EFE_DRAW_FLASH = 1;
		public const int EFE_DRAW_SHAKE = 0x70;
		public const int EFE_DRAW_REVERSE = 0x71;
		public const int EFE_DRAW_RAIN_3 = 0x72;
		public const int EFE_DRAW_SNOW = 0x73;
		public const int EFE_DRAW_RAIN = 0x74;
		public const int EFE_DRAW_SAKURA = 0x75;
		/// <summary>shop_sel_flg finish codes (set by the shop control): bought for gold (KEY_DIR_7),
		/// sold (KEY_DIR_8), exchanged in shop 4 or refused (KEY_DIR_10), exchanged in the premium
		/// shop (KEY_DIR_14).</summary>
		public const int SHOP_SELL_DATA_LOAD = KEY_DIR_7;
		public const int SHOP_SELL_FINISH = KEY_DIR_8;
		public const int SHOP_BUY_FINISH = KEY_DIR_10;
		public const int SHOP_KAKIN_FINISH = KEY_DIR_14;
	}

	private partial class SHARED_DATA
	{
		/// <summary>otomon_para_tbl columns of the five stats a companion raises (1..5), by equipment
		/// slot name; get_nakama_per_up reads them into its per-stat table.</summary>
		public class EqType
		{
			public readonly int bukiA = 1;
			public readonly int atama = 2;
			public readonly int karada = 3;
			public readonly int tekubi = 4;
			public readonly int accessory = 5;
		}

		public readonly EqType get_eq_type = new EqType();
	}

	private partial class LayoutItem
	{
		/// <summary>Values of LayoutItem.type, as the constructors set them (0 = empty item).</summary>
		public static class LayoutItemType
		{
			/// <summary>Origin for the items after it.</summary>
			public const int Pos = 1;
			/// <summary>Texture pattern.</summary>
			public const int Ptn = 2;
			/// <summary>Text.</summary>
			public const int Str = 3;
			/// <summary>Coloured rectangle / window.</summary>
			public const int Win = 4;
		}
	}
}

using System.Collections.Generic;
using UnityEngine;

public partial class gameSystem
{
	/// <summary>
	/// Presentation of a multi-draw of the gacha (gatya_play with gatya_renzoku_flg): the results
	/// collected with SetItemList, the opening effect played by StartAnimation, and the result grid the
	/// result screen (kakin_menu_draw, genCnt 1) lays out with GetResultPosX/Y and browses with select.
	/// Nested in gameSystem because the effect goes through the game's own 2D effect queue
	/// (draw_2d_req / draw_2d_req_init); the callers name it Gatya.Object and Gatya.Item.
	/// </summary>
	public static class Gatya
	{
		/// <summary>One result: rank (pattern offsets 486 + Rarity, 828 + Rarity), weapon slot or item id
		/// (below 140 a weapon slot, from 140 an armour / item id) and the message shown for it.</summary>
		public class Item
		{
			public int Rarity;
			public int ItemID;
			public string text = string.Empty;

			public Item(int rarity, int itemId)
			{
				Rarity = rarity;
				ItemID = itemId;
			}
		}

		public class Object
		{
			/// <summary>Horizontal distance between result columns.</summary>
			const int RESULT_STEP_X = 140;
			/// <summary>Width of a result cell; the caller adds 15 to reach the 64-pixel icon inside it.</summary>
			const int RESULT_CELL_W = 94;
			/// <summary>Top of the first result row below the centre: under the name window (205-425).</summary>
			const int RESULT_ROW_OFS_Y = 108;
			/// <summary>Distance between the two rows: icon (64) plus its rank label (at +78).</summary>
			const int RESULT_STEP_Y = 96;
			/// <summary>Effect numbers from here up are chains (anime_link_tbl rows), which count
			/// req_efe_idx themselves in draw_2d_req.</summary>
			const int EFE_CHAIN_START = 5100;

			int center_x;
			int center_y;
			int effect_no;
			readonly List<Item> list = new List<Item>();
			int sel;
			bool started;
			bool ended;

			/// <summary>Prepares the presentation around the screen point (cx, cy) with the opening effect
			/// effectNo; nothing is shown before StartAnimation.</summary>
			public static Object Init(int cx, int cy, int effectNo)
			{
				Object obj = new Object();
				obj.center_x = cx;
				obj.center_y = cy;
				obj.effect_no = effectNo;
				return obj;
			}

			/// <summary>Selected result. Stepping past either end wraps round the list.</summary>
			public int select
			{
				get { return sel; }
				set
				{
					int n = list.Count;
					sel = n > 0 ? ((value % n) + n) % n : 0;
				}
			}

			/// <summary>True once the opening effect has finished (its scripts gave back req_efe_idx)
			/// or EndAnimation skipped it.</summary>
			public bool endAnimation
			{
				get { return ended || (started && Glb.Wk.game_system.req_efe_idx <= 0); }
			}

			/// <summary>Appends one result.</summary>
			public void SetItemList(Item it)
			{
				list.Add(it);
			}

			public List<Item> GetList()
			{
				return list;
			}

			/// <summary>Requests the opening effect at the centre through the 2D effect queue; a
			/// single effect is counted in req_efe_idx as the other 2D requests do. A second call
			/// while it runs changes nothing.</summary>
			public void StartAnimation()
			{
				if (started)
				{
					return;
				}
				started = true;
				gameSystem gs = Glb.Wk.game_system;
				gs.draw_2d_req(gs.gameLibWork, effect_no, center_x, center_y, 0, 1);
				if (effect_no < EFE_CHAIN_START)
				{
					gs.req_efe_idx++;
				}
			}

			/// <summary>Skips to the end: drops the queued effect requests (draw_2d_req_init, as the
			/// skip in kakin_chk_ctrl does) and removes the effect objects already shown.</summary>
			public void EndAnimation()
			{
				if (ended)
				{
					return;
				}
				ended = true;
				gameSystem gs = Glb.Wk.game_system;
				gs.draw_2d_req_init(gs.gameLibWork);
				DestroyEffects();
			}

			/// <summary>Releases the Unity objects of the presentation (effect objects still shown).</summary>
			public void Destroy()
			{
				DestroyEffects();
			}

			/// <summary>Left edge of the cell of result index. The first half of the list (rounded up)
			/// is the top row, the rest the bottom row; both rows share the same columns, centred on cx,
			/// so up / down (select -= / += listCount) stays in the column.</summary>
			public int GetResultPosX(int index, int cx)
			{
				int cols = ListCount();
				int col = index < cols ? index : index - cols;
				return cx + (col * 2 - (cols - 1)) * RESULT_STEP_X / 2 - RESULT_CELL_W / 2;
			}

			/// <summary>Top of the cell of result index: top row, or one row lower for the second half.</summary>
			public int GetResultPosY(int index, int cy)
			{
				int row = index < ListCount() ? 0 : 1;
				return cy + RESULT_ROW_OFS_Y + row * RESULT_STEP_Y;
			}

			/// <summary>Number of results on the top row, as the result screen counts it.</summary>
			int ListCount()
			{
				return list.Count / 2 + list.Count % 2;
			}

			/// <summary>Destroys the objects spawned for the opening effect: "efNNN(Clone)" of the
			/// effect, or of every step of its chain.</summary>
			void DestroyEffects()
			{
				if (!started)
				{
					return;
				}
				gameSystem gs = Glb.Wk.game_system;
				List<int> nos = new List<int>();
				if (effect_no < EFE_CHAIN_START)
				{
					nos.Add(effect_no);
				}
				else
				{
					int[] row = gs.anime_link_tbl[effect_no - EFE_CHAIN_START];
					for (int i = 0; row[i * 2] != -1; i++)
					{
						nos.Add(row[i * 2] < 0 ? -row[i * 2] : row[i * 2]);
					}
				}
				foreach (int no in nos)
				{
					GameObject g = GameObject.Find("ef" + string.Format("{0:D3}", no) + "(Clone)");
					if (g != null)
					{
						UnityEngine.Object.Destroy(g);
					}
				}
			}
		}
	}
}

// The field menu: each entry's screen opens through its own init/ctrl/draw and backs out to the main menu.
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using static Boot;

public class MenuTests
{
	static Host OpenMenu()
	{
		Host h = Boot.ToField();
		h.Run(200);
		h.KeyAt(h.FrameNo, KeyCode.Menu);
		h.Run(40);
		Assert.Equal(32, h.Game.gameLibWork.mnuFlg);
		return h;
	}

	static void Entry(Host h, int i) => h.Tap(138 + (i % 5) * 172, 146 + (i / 5) * 140, 40);

	/// <summary>Presses the key (a screen may skip input for a few frames after it changes) until `until` holds.</summary>
	static void PressUntil(Host h, KeyCode key, System.Func<bool> until, int tries = 4)
	{
		for (int i = 0; i < tries && !until(); i++) Press(h, key, 30);
		Assert.True(until(), h.Report());
	}

	static void TapSlot(Host h, int n, int after = 20) =>
		h.Tap(gameSystem.sys_button_key[n, 0] + gameSystem.sys_button_key[n, 2] / 2f,
			gameSystem.sys_button_key[n, 1] + gameSystem.sys_button_key[n, 3] / 2f, after);

	/// <summary>New game, two steps down to face the shopkeeper, then buys the first weapon offered `times` times.</summary>
	static Host BuyWeapons(int times)
	{
		Host h = Boot.ToField();
		Press(h, KeyCode.DownArrow);
		Press(h, KeyCode.DownArrow);
		for (int i = 0; i < times; i++)
		{
			// The greeting and Buy, then the row below the consumable (the first weapon).
			PressUntil(h, KeyCode.Return, () => h.Find("Gobrin Sword") != null, 6);
			Press(h, KeyCode.DownArrow);
			PressUntil(h, KeyCode.Return, () => h.Find("Buy this?") != null);
			StoryTests.Answer(h, "Yes", false);
			PressUntil(h, KeyCode.Return, () => h.Find("Made the purchase!") != null);
			Press(h, KeyCode.Return);
			Press(h, KeyCode.Escape, 40);
		}
		Assert.Equal(times, Enumerable.Range(1860, 150).Count(i => h.Game.gameLibWork.scr_hensu[i] != -1));
		return h;
	}

	/// <summary>New game, then the progress NPC (LAYOUT.md: Right, Down x5, face down, talk) opens the locked entries.</summary>
	internal static Host Progressed()
	{
		Host h = Boot.ToField();
		h.Run(30);
		Press(h, KeyCode.RightArrow);
		for (int i = 0; i < 6; i++) Press(h, KeyCode.DownArrow);
		Press(h, KeyCode.Return);
		Assert.True(h.RunUntil(() => h.Find("The way is open.") != null, 120), h.Report());
		for (int i = 0; i < 5 && h.Find("The way is open.") != null; i++) h.Tap(480, 320, 40);
		return h;
	}

	static Host MenuAfter(Host h)
	{
		h.Run(60);
		h.KeyAt(h.FrameNo, KeyCode.Menu);
		h.Run(40);
		Assert.Equal(32, h.Game.gameLibWork.mnuFlg);
		return h;
	}

	[Theory]
	[InlineData(0, "Items", "Key Item")]
	[InlineData(1, "Quests", "Main Quest")]
	[InlineData(2, "Status", "Adventurer")]
	[InlineData(3, "Tactics", "Formation")]
	[InlineData(4, "Customise", "Whose weapon will you upgrade?")]
	[InlineData(5, "Equip", "Choose a character and the part to change.")]
	[InlineData(7, "System", "Monsters")]
	public void EntryOpensItsScreenAndBacksOut(int entry, string tile, string shown)
	{
		Host h = OpenMenu();
		Assert.Equal(tile, h.Strings[entry]);       // the tiles are drawn in entry order
		Entry(h, entry);
		if (entry == 4) h.Tap(480, 300, 20);  // customisation opens on an explanation page first
		Assert.True(h.RunUntil(() => h.Find(shown) != null, 60), h.Report());
		h.KeyAt(h.FrameNo, KeyCode.Escape);
		h.Run(40);
		Assert.Null(h.Find(shown));
		Assert.Equal(32, h.Game.gameLibWork.mnuFlg);
		h.KeyAt(h.FrameNo, KeyCode.Escape);
		Assert.True(h.RunUntil(() => h.Game.gameLibWork.mnuFlg == 0, 60), h.Report());
		Assert.Equal(13, h.Phase);
		Assert.Empty(PlayerLoopStandIn.Errors);
	}

	[Theory]
	[InlineData(6, "Companions", "Place companions in the slots.", "Companion List")]
	[InlineData(8, "Strategy\nRoom", "Companions can be powered up here.", "Strategy Level:")]
	[InlineData(9, "Shop", "Here you can obtain items and ALP.", "Auto-save")]
	public void UnlockedEntryOpensItsScreenAndBacksOut(int entry, string tile, string first, string shown)
	{
		Host h = MenuAfter(Progressed());
		Assert.Equal(tile, h.Strings[entry]);
		Entry(h, entry);
		// The first visit explains the screen; the explanation takes OK.
		Assert.True(h.RunUntil(() => h.Find(first) != null, 60), h.Report());
		PressUntil(h, KeyCode.Return, () => h.Find(first) == null && h.Find(shown) != null);
		PressUntil(h, KeyCode.Escape, () => h.Game.gameLibWork.mnuFlg == 32 && h.Find(shown) == null);
		PressUntil(h, KeyCode.Escape, () => h.Game.gameLibWork.mnuFlg == 0);
		Assert.Equal(13, h.Phase);
		Assert.Empty(PlayerLoopStandIn.Errors);
	}

	[Theory]
	[InlineData("Monsters", "New Search")]
	[InlineData("Options", "Message Speed")]
	public void SystemSubmenuOpensAndBacksOutToTheSystemMenu(string item, string shown)
	{
		Host h = OpenMenu();
		Entry(h, 7);
		Boot.Tap(h, item, 20);
		Assert.True(h.RunUntil(() => h.Find(shown) != null, 60), h.Report());
		h.KeyAt(h.FrameNo, KeyCode.Escape);
		Assert.True(h.RunUntil(() => h.Find(shown) == null && h.Find(item) != null, 60), h.Report());
		Assert.Empty(PlayerLoopStandIn.Errors);
	}

	[Fact]
	public void SystemTitleAsksAndReturnsToTheTitle()
	{
		Host h = OpenMenu();
		Entry(h, 7);
		Boot.Tap(h, "Title");
		if (h.Find("Return to the title?") == null) Boot.Tap(h, "Title");
		Assert.True(h.RunUntil(() => h.Find("Return to the title?") != null, 60), h.Report());
		Boot.Tap(h, "Yes");
		if (h.Phase == 13 && h.Find("Yes") != null) Boot.Tap(h, "Yes");
		Assert.True(h.RunUntil(() => h.Phase == 7, 300), h.Report());
	}

	[Fact]
	public void AWeaponBoughtAtTheShopCanBeEquipped()
	{
		Host h = MenuAfter(BuyWeapons(1));
		var g = h.Game.gameLibWork;
		int bought = (g.scr_hensu[1860] & 0xff) + 80;
		Entry(h, 5);
		PressUntil(h, KeyCode.Return, () => h.Find("Choose a character and the part to change.") == null);  // the weapon row opens its list
		Assert.True(h.Find("ATK") != null, "the weapon list is empty: " + h.Report());
		// The list shows what equipping changes: the attack now and with the weapon.
		int atk = h.Strings.IndexOf("ATK");
		Assert.NotEqual(h.Strings[atk + 1], h.Strings[atk + 2]);
		Press(h, KeyCode.Return, 30);
		Assert.Equal(bought, g.scr_hensu[675 + g.scr_hensu[1211]]);
		Assert.Equal(-1, g.scr_hensu[1860]);   // out of the bag, into the hand
		Assert.True(h.RunUntil(() => h.Find("Choose a character and the part to change.") != null, 60), h.Report());
		Assert.Empty(PlayerLoopStandIn.Errors);
	}

	[Fact]
	public void CustomisationMergesAMaterialWeaponIntoTheBase()
	{
		Host h = MenuAfter(BuyWeapons(2));
		var g = h.Game.gameLibWork;
		Entry(h, 4);
		h.Tap(480, 300, 20);                   // the explanation page
		Assert.True(h.RunUntil(() => h.Find("Whose weapon will you upgrade?") != null, 60), h.Report());
		// The member, then the first visit's explanation of materials.
		PressUntil(h, KeyCode.Return, () => h.Find("Select a base weapon.") != null && h.Find("Weapons used as material are lost.") == null);
		PressUntil(h, KeyCode.Return, () => h.Find("Select material weapon(s) to be used.") != null);
		PressUntil(h, KeyCode.Return, () => g.shop_all_price > 0);   // marks the other weapon
		TapSlot(h, 20, 30);                    // Synthesize
		Assert.True(h.RunUntil(() => h.Find("Upgrade?") != null, 60), h.Report());
		Boot.Tap(h, "Yes");
		Assert.True(h.RunUntil(() => h.Find("Synthesized.") != null, 60), h.Report());
		// The material is used up and its experience goes to the base weapon.
		PressUntil(h, KeyCode.Return, () => Enumerable.Range(1860, 150).Count(i => g.scr_hensu[i] != -1) == 1);
		var param = typeof(gameSystem).GetMethod("get_wep_param", BindingFlags.NonPublic | BindingFlags.Instance);
		Assert.True((int)param.Invoke(h.Game, new object[] { g, (g.scr_hensu[1860] >> 8) & 0xff, 0 }) > 0);
		Assert.Empty(PlayerLoopStandIn.Errors);
	}

	/// <summary>Items, Weapon tab, by keys: a marked weapon is discarded on Yes; back closes "Discarded.", and the next
	/// discard asks again and keeps the weapon on No.</summary>
	[Fact]
	public void AfterBackOnDiscardedTheNextDiscardAsksAgain()
	{
		Host h = MenuAfter(BuyWeapons(2));
		var g = h.Game.gameLibWork;
		Entry(h, 0);
		h.Run(40);
		Press(h, KeyCode.RightArrow, 30);      // the Weapon tab
		Press(h, KeyCode.DownArrow, 30);       // its discard icon
		// Down into the list, mark the first row, Up to the icon and confirm.
		void AskDiscard()
		{
			foreach (var k in new[] { KeyCode.DownArrow, KeyCode.Return, KeyCode.UpArrow, KeyCode.Return }) Press(h, k, 30);
			Assert.True(h.Find("Discard the marked items?") != null, h.Report());
		}
		AskDiscard();
		StoryTests.Answer(h, "Yes", false);
		Assert.True(h.RunUntil(() => h.Find("Discarded.") != null, 60), h.Report());
		Press(h, KeyCode.Escape, 30);
		Assert.Null(h.Find("Discarded."));
		AskDiscard();
		StoryTests.Answer(h, "No", false);
		Assert.Null(h.Find("Discard the marked items?"));
		Assert.Equal(1, Enumerable.Range(1860, 150).Count(i => g.scr_hensu[i] != -1));
		Assert.Empty(PlayerLoopStandIn.Errors);
	}

	[Fact]
	public void WithNoWeaponTheBaseWeaponScreenBacksOut()
	{
		Host h = OpenMenu();
		Entry(h, 4);
		h.Tap(480, 300, 20);
		// The first visit explains materials first; the explanation takes OK, not back.
		PressUntil(h, KeyCode.Return, () => h.Find("Weapons used as material are lost.") != null);
		PressUntil(h, KeyCode.Return, () => h.Find("Weapons used as material are lost.") == null);
		Assert.NotNull(h.Find("Select a base weapon."));
		PressUntil(h, KeyCode.Escape, () => h.Find("Whose weapon will you upgrade?") != null);
		PressUntil(h, KeyCode.Escape, () => h.Game.gameLibWork.mnuFlg == 32);
		Assert.NotNull(h.Find("Customise"));
		Assert.Empty(PlayerLoopStandIn.Errors);
	}

	[Fact]
	public void TheFavoritesTabTappedKeepsTheCursorOnItsThreeChoices()
	{
		Host h = OpenMenu();
		var g = h.Game.gameLibWork;
		Entry(h, 4);
		h.Tap(480, 300, 20);
		Assert.True(h.RunUntil(() => h.Find("Whose weapon will you upgrade?") != null, 60), h.Report());
		Boot.Tap(h, "Favorites", 30);
		Assert.True(h.RunUntil(() => h.Find("Whose favorites will you set?") != null, 60), h.Report());
		// Member 1..3 are drawn; three steps right come round to Member 1, as after the tab is reached by keys.
		for (int i = 0; i < 3; i++) Press(h, KeyCode.RightArrow, 30);
		Assert.Equal(0, g.show_chr);
		Assert.Empty(PlayerLoopStandIn.Errors);
	}

	[Fact]
	public void AfterTheShopkeeperThePadAndTheItemBoxWork()
	{
		Host h = BuyWeapons(1);
		// The virtual pad (slot 49) shows while the last input was a touch; with it the item box (slot 9).
		h.Tap(480, 100, 20);
		Assert.True(h.RunUntil(() => gameSystem.sys_button_key[49, 0] != -1 && gameSystem.sys_button_key[9, 0] != -1, 120), "no pad or item box: " + h.Report());
		h.Run(10);
		TapSlot(h, 9, 10);                     // the item box opens the quick menu
		TapSlot(h, 36, 10);                    // quick save
		Assert.True(h.RunUntil(() => h.Find("Save") != null, 60), "quick save did not open: " + h.Report());
		Assert.Empty(PlayerLoopStandIn.Errors);
	}

	[Fact]
	public void AfterAGachaDrawTheFieldMenuDrawsItsTiles()
	{
		Host h = PointShopTests.ToShopTop();
		PointShopTests.SkipASingleDraw(h);
		Assert.True(h.RunUntil(() => h.Strings.Any(s => s.Contains("received!")), 300), h.Report());
		for (int i = 0; i < 6 && (h.Strings.Count > 0 || h.Game.gameLibWork.mnuFlg != 0); i++) Press(h, KeyCode.Escape, 60);
		Assert.Equal(13, h.Phase);
		MenuAfter(h);
		Assert.NotNull(h.Find("Customise"));
		Assert.Empty(PlayerLoopStandIn.Errors);
	}

	[Fact]
	public void BondsBacksOutToTheSystemMenuAndTheMainMenu()
	{
		Host h = MenuAfter(Progressed());
		Entry(h, 7);
		Boot.Tap(h, "Bonds", 20);
		// The first visit explains the screen first; the explanation takes OK, not back.
		Assert.True(h.RunUntil(() => h.Find("Place companions in bond areas.") != null, 60), h.Report());
		Press(h, KeyCode.Escape, 30);
		Assert.NotNull(h.Find("Place companions in bond areas."));
		PressUntil(h, KeyCode.Return, () => h.Find("Place companions in bond areas.") == null);
		Assert.NotNull(h.Find("Bond 1"));
		PressUntil(h, KeyCode.Escape, () => h.Find("Bond 1") == null && h.Find("Monsters") != null);
		PressUntil(h, KeyCode.Escape, () => h.Find("Customise") != null);
		Assert.Equal(32, h.Game.gameLibWork.mnuFlg);
		Assert.Empty(PlayerLoopStandIn.Errors);
	}

	[Fact]
	public void ContinueAfterASaveAndAWalkReturnsWhereTheWalkEnded()
	{
		Host h = OpenMenu();
		var g = h.Game.gameLibWork;
		Entry(h, 7);
		Boot.Tap(h, "Save", 20);
		if (h.Find("Save to File 1?") == null) Boot.Tap(h, "Save", 20);
		Assert.True(h.RunUntil(() => h.Find("Save to File 1?") != null, 60), h.Report());
		TapSlot(h, 21, 10);                    // Yes
		Assert.True(h.RunUntil(() => h.Find("Saved to File 1.") != null, 60), h.Report());
		PressUntil(h, KeyCode.Escape, () => g.mnuFlg == 0, 6);
		// Two tiles down; the walk's autosave (record 5) is what Continue reads.
		Press(h, KeyCode.DownArrow, 40);
		Press(h, KeyCode.DownArrow, 40);
		var walked = ((int)g.gchr_object_x[g.plyIdx], (int)g.gchr_object_y[g.plyIdx]);
		Assert.Equal((180, 300), walked);
		Host h2 = new Host(null, Binding.mem_path);
		Assert.True(h2.RunUntil(() => h2.Phase == 7 && h2.Find("Continue") != null, 1200), h2.Report());
		Boot.Tap(h2, "Continue");
		Assert.True(h2.RunUntil(() => h2.Phase == 13, 600), h2.Report());
		h2.Run(30);
		var g2 = h2.Game.gameLibWork;
		Assert.Equal(walked, ((int)g2.gchr_object_x[g2.plyIdx], (int)g2.gchr_object_y[g2.plyIdx]));
		Assert.Empty(PlayerLoopStandIn.Errors);
	}
}

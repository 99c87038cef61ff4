// Name entry: the name-entry NPC's talk opens the rename screen (message-game mode 4); a name typed into the
// text field and confirmed renames the party's first member.
using System.Linq;
using UnityEngine;
using Xunit;
using static Boot;

public class NameEntryTests
{
	static void Type(Host h, string text)
	{
		h.TypeAt(h.FrameNo, text);
		h.Run(3);
	}

	[Fact]
	public void ATypedNameRenamesTheCharacterAndARefusedOneIsTurnedAway()
	{
		Host h = Boot.ToField();
		var g = h.Game.gameLibWork;
		string before = g.ply_name_tbl[0];
		// The name-entry NPC at (5,9): Right, Down x5, Right, Down (to face it), Return; its line, then the screen.
		foreach (KeyCode k in new[] { KeyCode.RightArrow, KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.DownArrow,
			KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.RightArrow, KeyCode.DownArrow, KeyCode.Return }) Press(h, k);
		Assert.True(h.RunUntil(() => h.Find("Change your name?") != null, 120), h.Report());
		Press(h, KeyCode.Return, 30);
		Assert.True(h.RunUntil(() => h.Find("Please enter a name.") != null, 200), h.Report());
		var field = GameObject.Find("TextInputMenu(Clone)").GetComponentsInChildren<UnityEngine.UI.InputField>().Single();

		Press(h, KeyCode.Return);             // OK on the text field starts the edit
		Type(h, "\b");
		Press(h, KeyCode.Return);             // Return ends it: an empty name falls back to the old one
		Assert.Equal(before, field.text);

		Press(h, KeyCode.Return);
		Type(h, "Bo？");                       // the mark of a character the font lacks is refused
		Press(h, KeyCode.Return);
		Assert.True(h.RunUntil(() => h.Find("Uses unsupported characters.") != null, 10), h.Report());
		Press(h, KeyCode.DownArrow);
		Press(h, KeyCode.Return);             // Confirm does not take it
		Assert.Null(h.Find("Use this name?"));

		Press(h, KeyCode.UpArrow);
		Press(h, KeyCode.Return);
		Type(h, "Bob");
		Press(h, KeyCode.Return);
		Assert.True(h.RunUntil(() => h.Find("Please enter a name.") != null, 10), h.Report());
		Boot.Tap(h, "Confirm");
		Assert.True(h.RunUntil(() => h.Find("Use this name?") != null, 30), h.Report());
		Boot.Tap(h, "Confirm", 40);
		Assert.Null(h.Find("Use this name?"));

		// The status screen (the field menu's third entry) shows the new name.
		h.Run(100);
		h.KeyAt(h.FrameNo, KeyCode.Menu);
		h.Run(40);
		h.Tap(138 + 2 * 172, 146, 40);
		Assert.True(h.RunUntil(() => h.Find("Adventurer") != null, 60), h.Report());
		Assert.Contains("Bob", h.Strings);
		Assert.DoesNotContain(before, h.Strings);
		Assert.Empty(PlayerLoopStandIn.Errors);
	}
}

/*
 * Checks special blocks on the triple board. Lines of four and five and an L shape each create a
 * special, and swapping two specials triggers a colour clear, crosses or a missile. Boards are
 * built with Dead and Set from TripleGameTests, loaded through Start and driven by Commands.Drag.
 * Scores are checked against 100 per cleared block.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static TripleGameTests;
using static Host;

public class SpecialTests
{
	/// <summary>
	/// Waits, with a RunUntil limit of 30, for the swap, clears, drops and refills to settle, so
	/// the next drag sees a still board.
	/// </summary>
	static void Step(Logic logic, int x, int y, string dir)
	{
		Commands.Drag(logic, x, y, dir);
		Assert.True(Engine.RunUntil(() => !logic.ForbiddenInput, 30));
	}

	static void AssertSpecial(Logic logic, int x, int y, BlockType type, SpecialBlockType special)
	{
		// Coordinates are 1-based, with x across 8 columns and y rising through 9 rows; a higher y
		// is further up.
		Block b = logic.GetBlockWithPos(x, y);
		Assert.Equal(type, b.blockType);
		Assert.Equal(special, b.specialType);
	}

	[Fact]
	public void LinesOfFourAndFiveAndAnLMakeSpecialsAndTheColourBlockClearsItsPartnersColour()
	{
		// Column 1: four 1s once (2,3) moves left; column 4: five 1s once (5,3) moves left;
		// (8,2) moving up meets 2s to its left and above: an L.
		int[] cells = Dead();
		foreach (int[] c in new[] { new[] { 1, 1 }, new[] { 1, 2 }, new[] { 1, 4 }, new[] { 2, 3 }, new[] { 4, 1 }, new[] { 4, 2 }, new[] { 4, 4 }, new[] { 4, 5 }, new[] { 5, 3 } })
			Set(cells, c[0], c[1], 1);
		foreach (int[] c in new[] { new[] { 6, 3 }, new[] { 7, 3 }, new[] { 8, 4 }, new[] { 8, 5 }, new[] { 8, 2 } })
			Set(cells, c[0], c[1], 2);
		using (Host host = new Host())
		{
			Logic logic = Start(host, cells);
			// The moved 1 lands at (1,3), completing rows 1 to 4 of column 1. The special appears
			// at the bottom cell (1,1) as a blue horizontal cross, since type 1 is BT_BLOCK_BLUE.
			Step(logic, 2, 3, "left");
			AssertSpecial(logic, 1, 1, BlockType.BT_BLOCK_BLUE, SpecialBlockType.SBT_CROSS_H);
			// Five 1s in column 4 give a colour block at (4,1), whose blockType becomes
			// BT_BLOCK_COLOR.
			Step(logic, 5, 3, "left");
			AssertSpecial(logic, 4, 1, BlockType.BT_BLOCK_COLOR, SpecialBlockType.SBT_COLOR);
			// Moving to (8,3) joins (6,3) and (7,3) with (8,4) and (8,5). The green bomb appears
			// at the corner cell.
			Step(logic, 8, 2, "up");
			AssertSpecial(logic, 8, 3, BlockType.BT_BLOCK_GREEN, SpecialBlockType.SBT_BOOM_FIRST_3);

			// The block swapped with the colour block decides the colour. Every block of that
			// colour, the partner included, is listed before the swap.
			BlockType partner = logic.GetBlockWithPos(5, 1).blockType;
			Block[] ofColour = Enumerable.Range(0, 72).Select(i => logic.GetBlockWithPos(i % 8 + 1, i / 8 + 1)).Where(b => b.blockType == partner).ToArray();
			int score = logic._totalScore;
			Commands.Drag(logic, 4, 1, "right");
			// The first score change already equals the whole colour clear. For example, with 9
			// such blocks it would be 100 + 1800 = 1900.
			Assert.True(Engine.RunUntil(() => logic._totalScore != score, 2));
			// The colour block scores as a normal clear, each block of the colour double.
			Assert.Equal(score + 100 + 200 * ofColour.Length, logic._totalScore);
			Assert.True(Engine.RunUntil(() => !logic.ForbiddenInput, 30));
			Assert.All(ofColour, b => Assert.True(b == null));
			Assert.Empty(Engine.errors);
		}
	}

	[Fact]
	public void TwoCrossesClearTheFirstCellsRowAndColumn()
	{
		int[] cells = Dead();
		Set(cells, 1, 7, 3);
		Set(cells, 4, 5, 2, (int)SpecialBlockType.SBT_CROSS_H);
		Set(cells, 5, 5, 3, (int)SpecialBlockType.SBT_CROSS_V);
		using (Host host = new Host())
		{
			Logic logic = Start(host, cells);
			// Row 5 has 8 blocks and column 5 has 9. Distinct drops (5,5), which is counted twice,
			// leaving 16.
			Block[] cross = Enumerable.Range(1, 8).Select(x => logic.GetBlockWithPos(x, 5))
				.Concat(Enumerable.Range(1, 9).Select(y => logic.GetBlockWithPos(5, y))).Distinct().ToArray();
			Block corner = logic.GetBlockWithPos(1, 1), dropping = logic.GetBlockWithPos(1, 6);
			Commands.Drag(logic, 4, 5, "right");
			Assert.True(Engine.RunUntil(() => logic._totalScore != 0, 2));
			// 16 blocks at 100 each.
			Assert.Equal(16 * 100, logic._totalScore);
			Assert.True(Engine.RunUntil(() => !logic.ForbiddenInput, 30));
			Assert.All(cross, b => Assert.True(b == null));
			// (1,1) lies below row 5 and stays put, while (1,6) falls one cell into the emptied
			// row.
			Assert.Equal(new Vector2(1, 1), corner.pos);
			Assert.Equal(new Vector2(1, 5), dropping.pos);
			Assert.Empty(Engine.errors);
		}
	}

	[Fact]
	public void TwoBoomsChargeAMissileThatAdds5000AndEndsTheStep()
	{
		int[] cells = Dead();
		Set(cells, 1, 7, 3);
		Set(cells, 4, 5, 2, (int)SpecialBlockType.SBT_BOOM_FIRST_3);
		Set(cells, 5, 5, 3, (int)SpecialBlockType.SBT_BOOM_FIRST_3);
		using (Host host = new Host())
		{
			Logic logic = Start(host, cells);
			GameObject missile = logic.getUI().transform.Find("missile").gameObject;
			Commands.Drag(logic, 4, 5, "right");
			// Swapping the two bombs shows "missile launched" and spawns feidan(Clone), and input
			// stays blocked meanwhile.
			Assert.True(Engine.RunUntil(() => missile.activeSelf && missile.GetComponent<Text>().text == "missile launched", 20));
			Assert.NotNull(GameObject.Find("feidan(Clone)"));
			Assert.True(logic.ForbiddenInput);
			int score = logic._totalScore;
			Assert.True(Engine.RunUntil(() => !logic.ForbiddenInput, 5));
			// The 5000 arrives when the step ends. Then game_score in the Lua player matches the
			// total, and stamina falls from 100 to 99.
			Assert.Equal(score + 5000, logic._totalScore);
			Assert.False(missile.activeSelf);
			Assert.Equal(logic._totalScore, System.Convert.ToInt32(Player()["game_score"]));
			Assert.Equal(99, System.Convert.ToInt32(Player()["stamina"]));
			Assert.Empty(Engine.errors);
		}
	}
}

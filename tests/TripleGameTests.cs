/*
 * Shared helpers and tests for the triple board, an 8 by 9 grid stored row by row from the bottom
 * as 72 codes of type * 10000 + special * 100 + health. Start saves a board through Lua and
 * Commands before TripleScene.Load, so the scene opens on it. Board reads the live blocks back
 * into the same codes, and Line and HasMove check those codes for a run of three and for a swap
 * that would make one. The tests cover a fresh board, a clearing swap with its cascade and stamina
 * cost, a restored board with a bounced swap, and the shuffle of a board with no move.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using LuaInterface;
using LuaFramework;
using Xunit;
using static Host;

public class TripleGameTests
{
	/// <summary>A saved board with no line and no move: colour (x + y) % 6 + 1, cell codes type * 10000.</summary>
	public static int[] Dead()
	{
		// Cell i is x = i % 8 + 1, y = i / 8 + 1. Colours rise by one per step along rows and
		// columns and wrap after 6, so neighbours never match; row 1 reads 1 2 3 4 5 6 1 2.
		return Enumerable.Range(0, 72).Select(i => ((i % 8 + i / 8) % 6 + 1) * 10000).ToArray();
	}

	public static void Set(int[] cells, int x, int y, int type, int special = 0)
	{
		// Health is left at 0, and a special goes in the hundreds, so type 2 with special 3 gives
		// 20300.
		cells[(y - 1) * 8 + x - 1] = type * 10000 + special * 100;
	}

	/// <summary>
	/// Launches, saves the board (null: none) and stamina as a login would for a player past the guide, makes
	/// the monsters too strong to die (no chest in the way), seeds the refills, loads the triple scene and runs
	/// until the board is up.
	/// </summary>
	public static Logic Start(Host host, int[] cells, int stamina = 100)
	{
		host.Launch();
		Lua("local p = require('wrap.registry').player p.stamina = " + stamina + " p.guide_step = #require('tmpl.newbie')"
			+ " for _, m in pairs(require('tmpl.monster')) do m.score_limit = 1000000000 end");
		if (cells != null)
			Commands.SaveBoard(string.Join(" ", cells));
		// The seed is set just before the load so that the refills drawn after it repeat between
		// runs.
		UnityEngine.Random.InitState(7);
		Logic logic = TripleScene.Load();
		Engine.Step();
		Assert.True(Engine.RunUntil(() => !logic.ForbiddenInput, 10));
		return logic;
	}

	public static LuaTable Player()
	{
		LuaManager lua = AppFacade.Instance.GetManager<LuaManager>("LuaManager");
		// require returns a list of results, and the first is the registry table. Its player field
		// holds stamina, game_score and game_board.
		return (LuaTable)((LuaTable)lua.CallFunction("require", "wrap.registry")[0])["player"];
	}

	/// <summary>The blocks as saved-board codes; every block must stand still in its cell.</summary>
	public static int[] Board(Logic logic)
	{
		int[] cells = new int[72];
		for (int i = 0; i < 72; i++)
		{
			Block b = logic.GetBlockWithPos(i % 8 + 1, i / 8 + 1);
			// A block still falling fails here, because its transform is compared to its cell's
			// computed position.
			Assert.Equal(logic.CalculatePositonWithPos(b.pos), b.transform.localPosition);
			cells[i] = (int)b.blockType * 10000 + (int)b.specialType * 100 + b.Health;
		}
		return cells;
	}

	static bool Line(int[] t)
	{
		for (int i = 0; i < 72; i++)
			if (i % 8 < 6 && t[i] == t[i + 1] && t[i] == t[i + 2] || i < 56 && t[i] == t[i + 8] && t[i] == t[i + 16])
				return true;
		return false;
	}

	static bool HasMove(int[] t)
	{
		for (int i = 0; i < 72; i++)
			foreach (int j in new[] { i % 8 < 7 ? i + 1 : i, i < 64 ? i + 8 : i })
			{
				// The swap is made on a clone so t stays unchanged for the next pair.
				int[] s = (int[])t.Clone();
				s[i] = t[j];
				s[j] = t[i];
				if (j != i && Line(s))
					return true;
			}
		return false;
	}

	[Fact]
	public void NewBoardHasNoLineAndAMove()
	{
		using (Host host = new Host())
		{
			int[] board = Board(Start(host, null));
			Assert.False(Line(board));
			Assert.True(HasMove(board));
			Assert.Empty(Engine.errors);
		}
	}

	[Fact]
	public void ClearingSwapClearsDropsRefillsScoresAndReportsTheStep()
	{
		// Column 4: dragging (5,3) left makes 2-2-2 at rows 1..3; the 1 at (4,4) then drops between the 1s of row 1.
		int[] cells = Dead();
		Set(cells, 3, 1, 1); Set(cells, 5, 1, 1); Set(cells, 4, 4, 1);
		Set(cells, 4, 1, 2); Set(cells, 4, 2, 2); Set(cells, 5, 3, 2); Set(cells, 4, 3, 3);
		using (Host host = new Host())
		{
			Logic logic = Start(host, cells, 250);
			// With 250 stamina the rate is 2. Each clear scores 100 per block times this rate, so
			// the first clear gives 3 * 100 * 2 = 600, and the step costs 2 stamina, leaving 248.
			Assert.Equal(2, logic.GetStaminaRate());
			Block above = logic.GetBlockWithPos(4, 6);
			Commands.Drag(logic, 5, 3, "left");
			Assert.True(Engine.RunUntil(() => logic._totalScore != 0, 2));
			Assert.Equal(3 * 100 * 2, logic._totalScore);

			Assert.True(Engine.RunUntil(() => !logic.ForbiddenInput, 20));
			// The dropped 1 makes a second line of three in row 1, so the total reaches at least
			// 1200.
			Assert.True(logic._totalScore >= 2 * 3 * 100 * 2);
			Assert.StartsWith("Combo x", GameObject.Find("Canvas/TripleUI/TripleUI(Clone)/combo").GetComponent<Text>().text);
			// (4,6) falls three cells as column 4 loses rows 1 to 3, then one more when row 1's 1
			// is cleared, ending at (4,2).
			Assert.Equal(new Vector2(4, 2), above.pos);
			int[] board = Board(logic);
			Assert.False(Line(board));
			LuaTable player = Player();
			LuaTable saved = (LuaTable)player["game_board"];
			// The Lua table is 1-based, so saved[1] matches board[0].
			Assert.Equal(board, Enumerable.Range(1, 72).Select(i => Convert.ToInt32(saved[i])));
			Assert.Equal(logic._totalScore, Convert.ToInt32(player["game_score"]));
			Assert.Equal(248, Convert.ToInt32(player["stamina"]));
			Assert.Empty(Engine.errors);
		}
	}

	[Fact]
	public void SavedBoardComesBackAndABouncingSwapChangesNothing()
	{
		int[] cells = Dead();
		Set(cells, 1, 7, 3);
		using (Host host = new Host())
		{
			Logic logic = Start(host, cells);
			Assert.Equal(cells, Board(logic));
			TextWriter stdout = Console.Out;
			StringWriter log = new StringWriter();
			// Console output is captured and put back before the assertion, so a failure cannot
			// leave it redirected.
			Console.SetOut(log);
			logic.PrintBlockTypeMatrix("saved");
			Console.SetOut(stdout);
			// Rows print top first. Row 9 of the dead board is 3 4 5 6 1 2 3 4, each value padded
			// to six characters, and row 8 begins 2 3.
			Assert.StartsWith("saved\n3     4     5     6     1     2     3     4     \n2     3", log.ToString());
			// (4,4) and (5,4) make no line, so the swap bounces back. Input is blocked during the
			// animation, while the board, score and stamina stay unchanged.
			Commands.Drag(logic, 4, 4, "right");
			Assert.True(logic.ForbiddenInput);
			Assert.True(Engine.RunUntil(() => !logic.ForbiddenInput, 2));
			Assert.Equal(cells, Board(logic));
			Assert.Equal(0, logic._totalScore);
			Assert.Equal(100, Convert.ToInt32(Player()["stamina"]));
			Assert.Empty(Engine.errors);
		}
	}

	[Fact]
	public void DeadBoardIsShuffled()
	{
		using (Host host = new Host())
		{
			Logic logic = Start(host, Dead());
			// A board with no move gets shuffled within two seconds. The result has the same codes
			// in a different layout and at least one move.
			Engine.Run(2);
			int[] board = Board(logic);
			Assert.NotEqual(Dead(), board);
			Assert.Equal(Dead().OrderBy(c => c), board.OrderBy(c => c));
			Assert.True(HasMove(board));
			Assert.Empty(Engine.errors);
		}
	}
}

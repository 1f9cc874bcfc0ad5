using System;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using LuaInterface;
using LuaFramework;
using Xunit;
using static Host;

/// <summary>
/// The newbie guide (tmpl.newbie) from the start with a new player: its boards, guided swaps and
/// fixed scores, and its end kept in the var folder.
/// </summary>
public class GuideTests
{
	static Logic Start(string setup = "")
	{
		LaunchScene.Build();
		Assert.True(Frames(InitRan));
		Lua(setup);
		Logic logic = TripleScene.Load();
		Engine.Step();
		Assert.True(Engine.RunUntil(() => !logic.ForbiddenInput, 5));
		return logic;
	}

	static void Move(Logic logic, int x, int y, string dir)
	{
		Commands.Drag(logic, x, y, dir);
		Assert.True(Engine.RunUntil(() => !logic.ForbiddenInput, 10));
	}

	// Colours bottom-left first: of the board, and of a guide step's board.
	static string Board(Logic logic)
	{
		StringBuilder s = new StringBuilder();
		for (int y = 1; y <= 9; y++)
			for (int x = 1; x <= 8; x++)
				s.Append((int)logic.GetBlockWithPos(x, y).blockType);
		return s.ToString();
	}

	static string StepBoard(int step) =>
		(string)Lua("local b, s = require('tmpl.newbie')[" + step + "].board, '' for i = 1, 72 do s = s .. b[i] // 10000 end return s")[0];

	[Fact]
	public void OneStepGuideTakesOnlyTheNamedSwapAndScoresItsScore()
	{
		using (Host host = new Host())
		{
			host.PublishVersions("1.0.0");
			Logic logic = Start();
			Assert.Equal(StepBoard(1), Board(logic));
			Assert.True(logic.getUI().transform.Find("guideMask").gameObject.activeSelf);
			Assert.True(logic.GetBlockWithPos(5, 5).transform.Find("newbie").gameObject.activeSelf);

			Move(logic, 4, 1, "up");     // not named by the guide, though it would clear (4, 2..4)
			Assert.Equal(StepBoard(1), Board(logic));
			Move(logic, 5, 5, "left");   // the named swap: a line of three, scored 300 by the guide

			Assert.Equal(300, logic._totalScore);
			Assert.Equal(300, Num("require('wrap.registry').player.game_score"));
			Assert.Equal(1, Num("require('wrap.registry').player.guide_step"));
			Assert.Equal(StepBoard(2), Board(logic));
			Assert.True(logic.GetBlockWithPos(5, 7).transform.Find("newbie").gameObject.activeSelf);
			Assert.Empty(Engine.errors);
		}
	}

	[Fact]
	public void GuideEndsWithTheMonstersChestAndDoesNotComeBack()
	{
		using (Host host = new Host())
		{
			host.PublishVersions("1.0.0");
			// At step 3, the first monster having taken what steps 1 and 2 score.
			Logic logic = Start("require('wrap.registry').player.guide_step = 2 require('gameserver').state.start = 900");
			Assert.Equal(StepBoard(3), Board(logic));
			Move(logic, 3, 4, "left");
			// Column 2 cleared rows 2..4 and dropped; the scripted refills (1, 1, 2) fill rows 7..9.
			string board = Board(logic);
			Assert.Equal("513513112", string.Concat(Enumerable.Range(0, 9).Select(y => board[y * 8 + 1])));

			Move(logic, 2, 5, "up");     // step 4, any move: 1200 finishes the monster
			Assert.True(Engine.RunUntil(() => !logic.GetNewbieGuide().CheckGuideStatus() && !logic.CheckMonsterBoxOpen() && !logic.ForbiddenInput, 10));
			Assert.Equal(2100, logic._totalScore);
			Assert.Equal(4, Num("require('wrap.registry').player.guide_step"));
			Assert.False(logic.getUI().transform.Find("guideMask").gameObject.activeSelf);
			Assert.Empty(Engine.errors);

			Engine.Reset();
			File.Delete(Util.DataPath + "log/init.log");
			logic = Start();
			Assert.False(logic.GetNewbieGuide().CheckGuideStatus());
			Assert.Equal(4, Num("require('wrap.registry').player.guide_step"));
			Assert.Empty(Engine.errors);
		}
	}
}

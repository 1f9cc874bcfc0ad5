using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using LuaInterface;
using LuaFramework;
using Xunit;
using static Host;

/// <summary>
/// PVP as the PVP UI starts it: Lua sets the game type and players through CallLuaUtil as the triple game loads.
/// The game server stand-in's PVPStep is wrapped so the test sees each reported step.
/// </summary>
public class PvpTests
{
	static string Ui(string part) => Logic.Instance.getUI().transform.Find(part).GetComponent<Text>().text;

	/// <summary>The PVP UI loads the triple game and, before its first frame, tells it the game type and players.</summary>
	static Logic StartPvp(Host host)
	{
		host.Launch();
		Lua("require('wrap.registry').player.guide_step = 1000");
		Logic logic = TripleScene.Load();
		Lua("steps = {} local gs = require('gameserver') local f = gs.PVPStep " +
			"gs.PVPStep = function(s) steps[#steps + 1] = s f(s) end " +
			"CallLuaUtil.SetGameType({type = 2}) " +
			"CallLuaUtil.AddSelfUserPVP({data = {tid = 1, uid = 7, score = 100, name = 'me', icon = ''}}) " +
			"CallLuaUtil.AddEnemyUserPVP({data = {tid = 2, uid = 8, score = 50, name = 'foe', icon = ''}}) " +
			"CallLuaUtil.AddMonsterPVP({data = {blood = 10000, expiry = 60}})");
		Engine.Run(2);
		return logic;
	}

	/// <summary>Drags a block whose swap to the right or up makes a line of three.</summary>
	static void DragScoring(Logic logic)
	{
		for (int x = 1; x <= 8; x++)
			for (int y = 1; y <= 9; y++)
				foreach (var (dx, dy, dir) in new[] { (1, 0, "right"), (0, 1, "up") })
					if (x + dx <= 8 && y + dy <= 9 && Scores(logic, x, y, x + dx, y + dy))
					{
						Commands.Drag(logic, x, y, dir);
						return;
					}
		Assert.Fail("no scoring move");
	}

	static bool Scores(Logic logic, int ax, int ay, int bx, int by)
	{
		Func<int, int, int> type = (x, y) =>
		{
			if (x < 1 || x > 8 || y < 1 || y > 9) return -1;
			int cx = x == ax && y == ay ? bx : x == bx && y == by ? ax : x;
			int cy = x == ax && y == ay ? by : x == bx && y == by ? ay : y;
			return (int)logic.GetBlockWithPos(cx, cy).blockType;
		};
		foreach (var (x, y) in new[] { (ax, ay), (bx, by) })
		{
			int t = type(x, y);
			int h = 1, v = 1;
			for (int i = 1; type(x - i, y) == t; i++) h++;
			for (int i = 1; type(x + i, y) == t; i++) h++;
			for (int i = 1; type(x, y - i) == t; i++) v++;
			for (int i = 1; type(x, y + i) == t; i++) v++;
			if (h >= 3 || v >= 3) return true;
		}
		return false;
	}

	[Fact]
	public void PvpStepsScoreWithoutStaminaReportEachStepAndMoveTheBoss()
	{
		using (Host host = new Host())
		{
			Logic logic = StartPvp(host);
			Assert.Equal(GameType.GT_PVP, logic.GameType);
			Assert.True(logic.GetBlockWithPos(1, 1).gameObject.activeInHierarchy);
			Assert.Equal("PVP", Ui("gameType"));
			Assert.Equal("me 100", Ui("pvpSelf"));
			Assert.Equal("foe 50", Ui("pvpEnemy"));
			GameObject boss = logic.GetMonsterPVP();
			Transform bar = boss.transform.Find("bloodBar");
			Assert.False(bar.gameObject.activeSelf);
			int stamina = Num("require('wrap.registry').player.stamina");

			DragScoring(logic);
			Assert.True(Engine.RunUntil(() => Num("#steps") == 1, 20));
			Engine.Run(1);
			DragScoring(logic);
			Assert.True(Engine.RunUntil(() => Num("#steps") == 2, 20));
			Engine.Run(2);

			int self = 100 + Num("steps[1]") + Num("steps[2]"), enemy = Num("require('gameserver').state.enemy");
			Assert.True(Num("steps[1]") > 0 && Num("steps[2]") > 0);
			Assert.Equal("me " + self, Ui("pvpSelf"));
			Assert.Equal("foe " + enemy, Ui("pvpEnemy"));
			Assert.Equal(stamina, Num("require('wrap.registry').player.stamina"));
			Assert.True(bar.gameObject.activeSelf);
			float left = Mathf.Clamp01(1f - (self + enemy) / 10000f);
			Assert.Equal(0.208f * left - 0.208f, bar.Find("mask").localPosition.x, 3);
			Assert.Empty(Engine.errors);
		}
	}

	[Fact]
	public void ForbidAndTheEndBlockInputAndTheEndShowsWinOrLoss()
	{
		using (Host host = new Host())
		{
			Logic logic = StartPvp(host);
			Vector3 rest = logic.transform.localPosition;
			Lua("CallLuaUtil.TripleGameShake({})");
			Engine.Step();
			Assert.NotEqual(rest, logic.transform.localPosition);
			Engine.Run(1);

			Lua("CallLuaUtil.ForbidTripleGame({isForbid = true})");
			DragScoring(logic);
			Engine.Run(3);
			Assert.Equal(0, Num("#steps"));
			Lua("CallLuaUtil.ForbidTripleGame({isForbid = false})");
			DragScoring(logic);
			Assert.True(Engine.RunUntil(() => Num("#steps") == 1, 20));
			Engine.Run(1);

			Lua("CallLuaUtil.PVPend({isWin = true, count = 3})");
			Assert.Equal("WIN x3", Ui("pvpResult"));
			Assert.True(logic.getUI().transform.Find("pvpResult").gameObject.activeSelf);
			DragScoring(logic);
			Engine.Run(3);
			Assert.Equal(1, Num("#steps"));
			Lua("CallLuaUtil.PVPend({isWin = false})");
			Assert.Equal("LOSE", Ui("pvpResult"));
			Assert.Empty(Engine.errors);
		}
	}
}

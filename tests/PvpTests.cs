/*
 * Runs a PVP game driven from Lua. StartPvp launches, sets the guide step past its end, and loads
 * the triple game. It then wraps PVPStep to record each reported score, sends the game type, both
 * players and the boss through CallLuaUtil, and runs 2 s. DragScoring takes the move the game's
 * own hint finds, so the tests do not depend on the board's colours. The tests compare the UI
 * texts, stamina and the blood bar with the recorded steps.
 */
using System.IO;
using System.Reflection;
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
	/// <summary>
	/// Reads a Text under the triple UI through Logic.Instance.
	/// </summary>
	static string Ui(string part) => Logic.Instance.getUI().transform.Find(part).GetComponent<Text>().text;

	/// <summary>The PVP UI loads the triple game and, before its first frame, tells it the game type and players.</summary>
	static Logic StartPvp(Host host)
	{
		host.Launch();
		Lua("require('wrap.registry').player.guide_step = 1000");
		Logic logic = TripleScene.Load();
		// The wrapper records each step and then calls the original, so the server's own state
		// (state.enemy) still updates.
		Lua("steps = {} local gs = require('gameserver') local f = gs.PVPStep " +
			"gs.PVPStep = function(s) steps[#steps + 1] = s f(s) end " +
			"CallLuaUtil.SetGameType({type = 2}) " +
			"CallLuaUtil.AddSelfUserPVP({data = {tid = 1, uid = 7, score = 100, name = 'me', icon = ''}}) " +
			"CallLuaUtil.AddEnemyUserPVP({data = {tid = 2, uid = 8, score = 50, name = 'foe', icon = ''}}) " +
			"CallLuaUtil.AddMonsterPVP({data = {blood = 10000, expiry = 60}})");
		Engine.Run(2);
		return logic;
	}

	/// <summary>Drags the block of the move the game itself would hint (TripleGame.CheckDeadMatrix).</summary>
	static void DragScoring(Logic logic)
	{
		// _curGame is private, so it is read by reflection.
		TripleGame game = (TripleGame)typeof(Logic).GetField("_curGame", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(logic);
		Vector2 pos = Vector2.zero;
		EliminateDirection dir = EliminateDirection.ED_NODIRECTION;
		// CheckDeadMatrix returns false when a move exists and fills pos and dir; on true the
		// assert fails with this message.
		Assert.False(game.CheckDeadMatrix(ref pos, ref dir), "no scoring move");
		// The enum names carry a three-character prefix, e.g. ED_UP; Substring(3) and lowercasing
		// give "up" for Commands.Drag.
		Commands.Drag(logic, (int)pos.x, (int)pos.y, dir.ToString().Substring(3).ToLowerInvariant());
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

			// The self score is the starting 100 plus both reported steps; the enemy's comes from
			// the server's state.
			int self = 100 + Num("steps[1]") + Num("steps[2]"), enemy = Num("require('gameserver').state.enemy");
			Assert.True(Num("steps[1]") > 0 && Num("steps[2]") > 0);
			Assert.Equal("me " + self, Ui("pvpSelf"));
			Assert.Equal("foe " + enemy, Ui("pvpEnemy"));
			// PVP moves cost no stamina.
			Assert.Equal(stamina, Num("require('wrap.registry').player.stamina"));
			Assert.True(bar.gameObject.activeSelf);
			// left is the share of the boss's 10000 blood remaining after both scores: self 400
			// and enemy 200 give 0.94, and mask x = 0.208 × 0.94 − 0.208 = −0.01248. Full blood is
			// 0 and empty is −0.208.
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
			// The shake moves the board's transform away from its rest position on the next step.
			Lua("CallLuaUtil.TripleGameShake({})");
			Engine.Step();
			Assert.NotEqual(rest, logic.transform.localPosition);
			Engine.Run(1);

			Lua("CallLuaUtil.ForbidTripleGame({isForbid = true})");
			DragScoring(logic);
			// While the game is forbidden, the drag reports no step.
			Engine.Run(3);
			Assert.Equal(0, Num("#steps"));
			Lua("CallLuaUtil.ForbidTripleGame({isForbid = false})");
			DragScoring(logic);
			Assert.True(Engine.RunUntil(() => Num("#steps") == 1, 20));
			Engine.Run(1);

			Lua("CallLuaUtil.PVPend({isWin = true, count = 3})");
			Assert.Equal("WIN x3", Ui("pvpResult"));
			Assert.True(logic.getUI().transform.Find("pvpResult").gameObject.activeSelf);
			// After PVPend, drags report nothing more, and the result stays visible.
			DragScoring(logic);
			Engine.Run(3);
			Assert.Equal(1, Num("#steps"));
			// Without a count, a loss shows just LOSE.
			Lua("CallLuaUtil.PVPend({isWin = false})");
			Assert.Equal("LOSE", Ui("pvpResult"));
			Assert.Empty(Engine.errors);
		}
	}
}

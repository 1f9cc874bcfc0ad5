using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using LuaInterface;
using LuaFramework;
using Xunit;
using static Host;

/// <summary>
/// Monsters and chests in the stage game, from the start with the guide done. The tests set the
/// player table, the monster template and the game server stand-in's state in Lua before loading.
/// </summary>
public class MonsterTests
{
	static void Launch(Host host)
	{
		host.Launch();
		Lua("require('wrap.registry').player.guide_step = 1000");
	}

	[Fact]
	public void MonsterIsChosenByStaminaUsedAndSeed()
	{
		using (Host host = new Host())
		{
			Launch(host);
			// 600111 normal, 600112 boss (stamina used 20..60); the first boss's window is 5..15.
			foreach (var (used, firstBoss, prob, born) in new[] {
				(10, false, 100, 600111),  // below min: normal whatever the seed
				(30, false, 100, 600112),  // between: a seed (1..100) at or below prob, boss
				(30, false, 0, 600111),    // between: a seed above prob, normal
				(60, false, 0, 600112),    // at max: boss
				(15, true, 0, 600112) })   // the first boss's own window
			{
				Lua("require('wrap.registry').player.first_boss = " + (firstBoss ? "true" : "false") +
					" require('tmpl.monster')[600112].prob = " + prob +
					" local s = require('gameserver').state s.used = " + used + " s.mid = nil");
				TripleScene.Load();
				Engine.Step();
				Assert.Equal(born, Num("require('gameserver').state.mid"));
				Assert.Equal(firstBoss && born == 600111, (bool)Lua("return require('wrap.registry').player.first_boss")[0]);
				UnityEngine.Object.Destroy(GameObject.Find("HomeSpace"));
				UnityEngine.Object.Destroy(GameObject.Find("Canvas/TripleUI"));
				Engine.Step();
			}
			Assert.Empty(Engine.errors);
		}
	}

	[Fact]
	public void KilledMonsterDropsAChestThatOpensAndTheNextOneStands()
	{
		using (Host host = new Host())
		{
			Launch(host);
			// The monster standing has taken 2900 of its 3000; the board has a line of three at (5, 5) left.
			Lua("local s = require('gameserver') s.state.mid = 600111 s.state.start = 2900 " +
				"s.rewards = { { id = 1005, min = 40, max = 40 } } require('tmpl.monster')[600111].box_count = 2 " +
				"require('wrap.registry').player.game_board = require('tmpl.newbie')[1].board");
			Logic logic = TripleScene.Load();
			Engine.Run(3);
			Monster first = logic.GetMonster();
			Assert.True(first.transform.Find("bloodBar/mask").localPosition.x < -0.2f);

			Commands.Drag(logic, 5, 5, "left");
			Assert.True(Engine.RunUntil(() => Num("require('wrap.registry').player.gold") == 80 && !logic.ForbiddenInput, 20));
			Engine.Run(1);
			Assert.True(first == null);
			Assert.NotNull(logic.GetMonster());
			Assert.Equal(0, Num("require('gameserver').state.start"));
			Assert.Equal("1", logic.getUI().transform.Find("monsterNum").GetComponent<Text>().text);
			Assert.False(logic.CheckMonsterBoxOpen());
			Assert.Null(logic.transform.Find("xiang-1"));
			Assert.Empty(Engine.errors);
		}
	}

	[Fact]
	public void SavedChestsOpenAtStartPayTheirEventsAndUnlockTheBoard()
	{
		using (Host host = new Host())
		{
			Launch(host);
			Lua("local p = require('wrap.registry').player " +
				"p.monster_box = { open = true, events = { { id = 1004, value = 5 } } } " +
				"p.game_boxes = { { mid = 600111, events = { { id = 1005, value = 70 }, { id = 1006, value = 2 } } } } " +
				"require('gameserver').rewards = { { id = 1005, min = 40, max = 40 } }");
			Logic logic = TripleScene.Load();
			Engine.Step();
			Assert.True(logic.ForbiddenInput);
			// a chest dropped once the first is gone, while the second still waits, queues as the third
			Assert.True(Engine.RunUntil(() => Num("require('wrap.registry').player.stamina") == 105, 20));
			logic.CreateMonsterBox("box3", 1);
			Assert.True(Engine.RunUntil(() => Num("require('wrap.registry').player.gold") == 110, 20));
			Engine.Run(1);
			Assert.Equal(2, Num("require('wrap.registry').player.diamond"));
			Assert.Equal(0, Num("#require('wrap.registry').player.game_boxes"));
			Assert.False(logic.ForbiddenInput);
			Assert.False(logic.CheckMonsterBoxOpen());
			Assert.Null(logic.transform.Find("xiang-2"));
			Assert.Null(logic.transform.Find("xiang-3"));
			Assert.Empty(Engine.errors);
		}
	}
}

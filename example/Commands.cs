// The start's command loop: typed commands become pointer input on the triple game, as a player's finger would.
// `--board <file>` (9 lines of 8 cells, top row first, each type*10000 + specialType*100 + health) is stored as
// the player's saved board (wrap.registry player.game_board) before the game starts, as a login would.
//   drag <col> <row> <left|right|up|down>  press over the block, move 30 px that way, release; run until input unlocks
//   board                                  print the board (Logic.PrintBlockTypeMatrix)
//   wait <seconds>                         run frames
//   quit, or the end of the input
// After each command it prints the score, stamina and tips the TripleUI shows.
using System;
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using LuaInterface;
using LuaFramework;

public static class Commands
{
	public static void Run(TextReader input, string[] args)
	{
		int i = Array.IndexOf(args, "--board");
		if (i >= 0)
		{
			string[] rows = File.ReadAllLines(args[i + 1]);
			Array.Reverse(rows);
			SaveBoard(string.Join(" ", rows));
		}
		Logic logic = Logic.Instance;
		Engine.Step();
		Engine.RunUntil(() => !logic.ForbiddenInput, 10);
		logic.PrintBlockTypeMatrix("board");
		Status();
		string line;
		while ((line = input.ReadLine()) != null)
		{
			string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if (w.Length == 0)
				continue;
			if (w[0] == "quit")
				break;
			if (w[0] == "board")
				logic.PrintBlockTypeMatrix("board");
			else if (w[0] == "wait" && w.Length == 2)
				Program.Frames(() => false, float.Parse(w[1], CultureInfo.InvariantCulture));
			else if (w[0] == "drag" && w.Length == 4)
			{
				Drag(logic, int.Parse(w[1]), int.Parse(w[2]), w[3]);
				logic.PrintBlockTypeMatrix(Engine.RunUntil(() => !logic.ForbiddenInput, 30) ? "board" : "board (input still locked)");
			}
			else
				Console.WriteLine("commands: drag <col> <row> <left|right|up|down>, board, wait <seconds>, quit");
			Status();
		}
	}

	/// <summary>Presses over the block at (col, row), moves past the 20 px drag threshold and releases, a frame each.</summary>
	public static void Drag(Logic logic, int col, int row, string dir)
	{
		Vector3 move = dir == "left" ? new Vector3(-30, 0, 0) : dir == "right" ? new Vector3(30, 0, 0)
			: dir == "up" ? new Vector3(0, 30, 0) : new Vector3(0, -30, 0);
		Camera cam = logic.transform.parent.GetComponent<Camera>();
		Vector3 at = cam.WorldToScreenPoint(logic.transform.TransformPoint(logic.CalculatePositonWithPos(new Vector2(col, row))));
		Input.SetMousePosition(at);
		Input.SetMouseButton(0, true);
		Engine.Step();
		Input.SetMousePosition(at + move);
		Engine.Step();
		Input.SetMouseButton(0, false);
		Engine.Step();
	}

	/// <summary>Stores cells (bottom-left first, separated by spaces or commas) as the player's saved board.</summary>
	public static void SaveBoard(string cells)
	{
		string list = string.Join(",", cells.Split(new[] { ' ', ',', '\t' }, StringSplitOptions.RemoveEmptyEntries));
		LuaManager lua = AppFacade.Instance.GetManager<LuaManager>("LuaManager");
		((LuaFunction)lua.CallFunction("load", "require('wrap.registry').player.game_board = {" + list + "}")[0]).Call();
	}

	static void Status()
	{
		string line = string.Empty;
		foreach (string part in new[] { "score", "stamina", "combo", "staminaTip" })
		{
			GameObject go = GameObject.Find("Canvas/TripleUI/TripleUI(Clone)/" + part);
			if (go != null)
				line += part + " " + go.GetComponent<Text>().text + "  ";
		}
		Console.WriteLine(line.TrimEnd());
	}
}

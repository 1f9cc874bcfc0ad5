using System;
using System.Collections.Generic;
using UnityEngine;
using LuaInterface;
using LuaFramework;

/// <summary>
/// 新手引导: the guide's steps (Logic.NewbieConfig) come from the Lua template tmpl.newbie, an
/// array of rows { id, type (NewbieType), start = {x, y}, stop = {x, y}, score, guide, box_id,
/// board = {...} }. board holds 72 cells (type * 10000 + specialType * 100, row-major from the
/// bottom left) that replace the board when the step starts, then the scripted refill colours
/// (type * 10000) in the order they drop; a board of fewer than 72 cells is only refills. The
/// player's progress is player.guide_step (steps done) in wrap.registry, which keeps it between
/// starts. With no rows, or every step done, CheckGuide is false and the game runs normally.
/// </summary>
public class NewbieGuide {

	private const int _boardSize = 72;

	private List<Logic.NewbieConfig> _steps = new List<Logic.NewbieConfig>();
	private int _step;
	private bool _running;

	public NewbieGuide() {
	}

	public void Init() {
		_steps.Clear();
		_step = 0;
		_running = false;
	}

	public void LoadConfig() {
		LuaTable rows = Require("tmpl.newbie");
		for (int i = 1; rows != null && i <= rows.Length; i++) {
			LuaTable row = rows[i] as LuaTable;
			Logic.NewbieConfig config = new Logic.NewbieConfig();
			config.id = Convert.ToInt32(row["id"]);
			config.type = (NewbieType)Convert.ToInt32(row["type"]);
			config.startBlock = ReadPos(row["start"] as LuaTable);
			config.stopBlock = ReadPos(row["stop"] as LuaTable);
			config.startIndex = Logic.Instance.CalculateBlockID(config.startBlock);
			config.stopIndex = Logic.Instance.CalculateBlockID(config.stopBlock);
			config.score = Convert.ToInt32(row["score"]);
			config.guide = Convert.ToInt32(row["guide"]);
			config.boxID = Convert.ToInt32(row["box_id"]);
			config.board = new List<int>();
			LuaTable board = row["board"] as LuaTable;
			for (int j = 1; board != null && j <= board.Length; j++) {
				config.board.Add(Convert.ToInt32(board[j]));
			}
			_steps.Add(config);
		}
		CheckGuide();
	}

	/// <summary>
	/// Re-reads the player's progress; true while a step is left.
	/// </summary>
	public bool CheckGuide() {
		LuaTable player = GetPlayer();
		if (player != null && player["guide_step"] != null) {
			_step = Convert.ToInt32(player["guide_step"]);
		}
		if (_step >= _steps.Count) {
			_running = false;
		}
		return _step < _steps.Count;
	}

	//引导进行中
	public bool CheckGuideStatus() {
		return _running;
	}

	public bool CheckGuideType(NewbieType type) {
		return _running && _steps[_step].type == type;
	}

	//只有引导指定的两块可以选中和交换
	public bool CheckBlockIndex(int index) {
		return _running && (index == _steps[_step].startIndex || index == _steps[_step].stopIndex);
	}

	public int GetGuideScoreByStep() {
		return _running ? _steps[_step].score : 0;
	}

	/// <summary>
	/// The num-th (1-based) scripted refill colour of the step, BT_EMPTY when the script has no
	/// more.
	/// </summary>
	public BlockType GetNewBlockType(int num) {
		if (!_running) {
			return BlockType.BT_EMPTY;
		}
		List<int> board = _steps[_step].board;
		int index = (board.Count >= _boardSize ? _boardSize : 0) + num - 1;
		return index < board.Count ? (BlockType)(board[index] / 10000) : BlockType.BT_EMPTY;
	}

	public void StartGuide() {
		if (!CheckGuide()) {
			return;
		}
		_running = true;
		Debug.Log("newbie guide step " + _steps[_step].id);
		if (_steps[_step].board.Count >= _boardSize) {
			SetBoard(_steps[_step].board.GetRange(0, _boardSize));
		}
	}

	/// <summary>
	/// The step is done: progress goes into the player table and the registry saves it, and the
	/// next step starts (or the guide ends after the last).
	/// </summary>
	public void NextStep() {
		if (!_running) {
			return;
		}
		StopHint();
		_step++;
		LuaTable registry = Require("wrap.registry");
		(registry["player"] as LuaTable)["guide_step"] = _step;
		(registry["SaveGuideStep"] as LuaFunction).Call();
		_running = false;
		if (_step < _steps.Count) {
			StartGuide();
			PlayGuide();
		}
		else {
			Debug.Log("newbie guide finished");
		}
	}

	//提示: 指定的两块闪烁, 其余被遮罩
	public void PlayGuide() {
		if (!_running) {
			return;
		}
		Logic.Instance.getUI().RefreshGuideMask(true);
		foreach (Vector2 pos in new Vector2[] { _steps[_step].startBlock, _steps[_step].stopBlock }) {
			Block block = Logic.Instance.GetBlockWithPos(pos);
			if (block != null) {
				block.PlayNewbieEffect();
			}
		}
	}

	private void StopHint() {
		Logic.Instance.getUI().RefreshGuideMask(false);
		foreach (Vector2 pos in new Vector2[] { _steps[_step].startBlock, _steps[_step].stopBlock }) {
			Block block = Logic.Instance.GetBlockWithPos(pos);
			if (block != null) {
				block.StopNewbieEffect();
			}
		}
	}

	/// <summary>
	/// Logic.RecoverBoard clears the blocks Logic knows and builds the guide board; the current
	/// game's blocks are handed to Logic first, and the new ones are then put on the current
	/// game's board.
	/// </summary>
	private void SetBoard(List<int> board) {
		Logic logic = Logic.Instance;
		for (int y = 1; y <= logic.RowMax; y++) {
			for (int x = 1; x <= logic.ColumnMax; x++) {
				Block block = logic.GetBlockWithPos(x, y);
				if (block != null) {
					logic.SetData(block, block.blockID);
				}
			}
		}
		List<Block> old = new List<Block>(logic.GetComponentsInChildren<Block>());
		logic.RecoverBoard(board);
		foreach (Block block in logic.GetComponentsInChildren<Block>()) {
			if (!old.Contains(block)) {
				logic.SetData(block, block.blockID);
			}
		}
	}

	private Vector2 ReadPos(LuaTable pos) {
		return pos == null ? Vector2.zero : new Vector2(Convert.ToInt32(pos[1]), Convert.ToInt32(pos[2]));
	}

	private LuaTable GetPlayer() {
		LuaTable registry = Require("wrap.registry");
		return registry != null ? registry["player"] as LuaTable : null;
	}

	private LuaTable Require(string module) {
		object[] result = AppFacade.Instance.GetManager<LuaManager>("LuaManager").CallFunction("require", module);
		return result != null ? result[0] as LuaTable : null;
	}
}

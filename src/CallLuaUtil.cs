using System;
using System.Collections.Generic;
using LuaInterface;
using LuaFramework;

/// <summary>
/// The triple game's link to Lua. Request* call the Lua request module (triple.request), which
/// sends them to the game server; the answers come back from Lua through CallLuaUtilWrap into
/// the callbacks below, which Logic.Awake assigns.
/// </summary>
public class CallLuaUtil {

	private static CallLuaUtil _instance;

	public static CallLuaUtil GetInstance() {
		if (_instance == null) {
			_instance = new CallLuaUtil();
		}
		return _instance;
	}

	public Action<LuaTable> ResponseOpenBox;
	public Action<LuaTable> ForbidTripleGame;
	public Action<LuaTable> TripleGameShake;
	public Action<LuaTable> ResponseGameSeeds;
	public Action<LuaTable> ResponseQueryMonster;
	public Action<LuaTable> ResponseBornMonster;
	public Action<LuaTable> RefreshNewbieStatus;
	public Action<LuaTable> PlayGuide;
	public Action<LuaTable> ShowMask;
	public Action<LuaTable> SetGameType;
	public Action<LuaTable> AddSelfUserPVP;
	public Action<LuaTable> AddEnemyUserPVP;
	public Action<LuaTable> AddMonsterPVP;
	public Action<LuaTable> ResponsePVPStep;
	public Action<LuaTable> PVPend;

	public void RequestQueryMonster() {
		Request("QueryMonster");
	}

	public void RequestPVPStep(int score) {
		Request("PVPStep", score);
	}

	/// <summary>
	/// board is TripleGame.GetBoard(): 72 cells, row-major from the bottom left, each
	/// type * 10000 + specialType * 100 + health. Lists reach Lua as indexable (1-based) userdata,
	/// which the Lua side copies.
	/// </summary>
	public void RequestGameStep(List<int> board, int score, int gold, bool hasMissile) {
		Request("GameStep", board, score, gold, hasMissile);
	}

	public void RequestBornMonster(List<int> mids) {
		Request("BornMonster", mids);
	}

	public void RequestOpenBox(int boxType) {
		Request("OpenBox", boxType);
	}

	public void RequestGameProp() {
		Request("GameProp");
	}

	private void Request(string name, params object[] args) {
		LuaManager luaMgr = AppFacade.Instance.GetManager<LuaManager>("LuaManager");
		LuaTable request = luaMgr.CallFunction("require", "triple.request")[0] as LuaTable;
		(request[name] as LuaFunction).Call(args);
	}
}

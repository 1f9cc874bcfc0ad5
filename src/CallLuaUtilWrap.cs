/*
 * Registers native callbacks under the CallLuaUtil class on a Lua state; each one reads its
 * arguments straight off the Lua stack. The response callbacks read the matching Action field from
 * the CallLuaUtil singleton at call time, so a callback assigned after Register still gets used.
 * Every callback catches its own exceptions and hands them to toluaL_exception, so no exception
 * passes through the native boundary. Register must run on the state before any Lua code calls
 * these names.
 */
using System;

/// <summary>
/// tolua bindings for CallLuaUtil, so the Lua side can answer the triple game's requests:
/// CallLuaUtil.ResponseOpenBox(msg) (or CallLuaUtil.GetInstance():ResponseOpenBox(msg)) hands
/// msg to the callback Logic assigned. chestEventOver(bool) and removeChest() end a chest event
/// on Logic.Instance.
/// </summary>
public class CallLuaUtilWrap
{
	public CallLuaUtilWrap()
	{
	}

	public static void Register(LuaInterface.LuaState L)
	{
		// The functions registered between BeginClass and EndClass become members of CallLuaUtil's
		// Lua class, with System.Object as its base.
		L.BeginClass(typeof(CallLuaUtil), typeof(System.Object), null);
		// GetInstance gives Lua the singleton itself, which the colon form of the calls needs.
		L.RegFunction("GetInstance", new LuaInterface.LuaCSFunction(CallLuaUtilWrap.GetInstance));
		L.RegFunction("ResponseOpenBox", new LuaInterface.LuaCSFunction(CallLuaUtilWrap.ResponseOpenBox));
		L.RegFunction("ForbidTripleGame", new LuaInterface.LuaCSFunction(CallLuaUtilWrap.ForbidTripleGame));
		L.RegFunction("TripleGameShake", new LuaInterface.LuaCSFunction(CallLuaUtilWrap.TripleGameShake));
		L.RegFunction("ResponseGameSeeds", new LuaInterface.LuaCSFunction(CallLuaUtilWrap.ResponseGameSeeds));
		L.RegFunction("ResponseQueryMonster", new LuaInterface.LuaCSFunction(CallLuaUtilWrap.ResponseQueryMonster));
		L.RegFunction("ResponseBornMonster", new LuaInterface.LuaCSFunction(CallLuaUtilWrap.ResponseBornMonster));
		L.RegFunction("RefreshNewbieStatus", new LuaInterface.LuaCSFunction(CallLuaUtilWrap.RefreshNewbieStatus));
		L.RegFunction("PlayGuide", new LuaInterface.LuaCSFunction(CallLuaUtilWrap.PlayGuide));
		L.RegFunction("ShowMask", new LuaInterface.LuaCSFunction(CallLuaUtilWrap.ShowMask));
		L.RegFunction("SetGameType", new LuaInterface.LuaCSFunction(CallLuaUtilWrap.SetGameType));
		L.RegFunction("AddSelfUserPVP", new LuaInterface.LuaCSFunction(CallLuaUtilWrap.AddSelfUserPVP));
		L.RegFunction("AddEnemyUserPVP", new LuaInterface.LuaCSFunction(CallLuaUtilWrap.AddEnemyUserPVP));
		L.RegFunction("AddMonsterPVP", new LuaInterface.LuaCSFunction(CallLuaUtilWrap.AddMonsterPVP));
		L.RegFunction("ResponsePVPStep", new LuaInterface.LuaCSFunction(CallLuaUtilWrap.ResponsePVPStep));
		L.RegFunction("PVPend", new LuaInterface.LuaCSFunction(CallLuaUtilWrap.PVPend));
		L.RegFunction("chestEventOver", new LuaInterface.LuaCSFunction(CallLuaUtilWrap.chestEventOver));
		L.RegFunction("removeChest", new LuaInterface.LuaCSFunction(CallLuaUtilWrap.removeChest));
		L.EndClass();
	}

	/// <summary>
	/// A LuaCSFunction is called from native code, so each entry point is static, takes the raw
	/// state pointer and returns how many values it pushed.
	/// </summary>
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	private static int GetInstance(IntPtr L)
	{
		int result;
		try
		{
			LuaInterface.ToLua.PushObject(L, CallLuaUtil.GetInstance());
			// One value, the singleton, is left on the stack for Lua.
			result = 1;
		}
		catch (Exception e)
		{
			// Any failure becomes a Lua error, and the value from toluaL_exception is returned as
			// the function's result.
			result = LuaInterface.LuaDLL.toluaL_exception(L, e, null);
		}
		return result;
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	private static int ResponseOpenBox(IntPtr L)
	{
		// The field is read when Lua calls, not when Register runs; if Logic has not assigned it
		// yet, Invoke gets null and only checks the argument.
		return CallLuaUtilWrap.Invoke(L, CallLuaUtil.GetInstance().ResponseOpenBox);
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	private static int ForbidTripleGame(IntPtr L)
	{
		return CallLuaUtilWrap.Invoke(L, CallLuaUtil.GetInstance().ForbidTripleGame);
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	private static int TripleGameShake(IntPtr L)
	{
		return CallLuaUtilWrap.Invoke(L, CallLuaUtil.GetInstance().TripleGameShake);
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	private static int ResponseGameSeeds(IntPtr L)
	{
		return CallLuaUtilWrap.Invoke(L, CallLuaUtil.GetInstance().ResponseGameSeeds);
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	private static int ResponseQueryMonster(IntPtr L)
	{
		return CallLuaUtilWrap.Invoke(L, CallLuaUtil.GetInstance().ResponseQueryMonster);
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	private static int ResponseBornMonster(IntPtr L)
	{
		return CallLuaUtilWrap.Invoke(L, CallLuaUtil.GetInstance().ResponseBornMonster);
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	private static int RefreshNewbieStatus(IntPtr L)
	{
		return CallLuaUtilWrap.Invoke(L, CallLuaUtil.GetInstance().RefreshNewbieStatus);
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	private static int PlayGuide(IntPtr L)
	{
		return CallLuaUtilWrap.Invoke(L, CallLuaUtil.GetInstance().PlayGuide);
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	private static int ShowMask(IntPtr L)
	{
		return CallLuaUtilWrap.Invoke(L, CallLuaUtil.GetInstance().ShowMask);
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	private static int SetGameType(IntPtr L)
	{
		return CallLuaUtilWrap.Invoke(L, CallLuaUtil.GetInstance().SetGameType);
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	private static int AddSelfUserPVP(IntPtr L)
	{
		return CallLuaUtilWrap.Invoke(L, CallLuaUtil.GetInstance().AddSelfUserPVP);
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	private static int AddEnemyUserPVP(IntPtr L)
	{
		return CallLuaUtilWrap.Invoke(L, CallLuaUtil.GetInstance().AddEnemyUserPVP);
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	private static int AddMonsterPVP(IntPtr L)
	{
		return CallLuaUtilWrap.Invoke(L, CallLuaUtil.GetInstance().AddMonsterPVP);
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	private static int ResponsePVPStep(IntPtr L)
	{
		return CallLuaUtilWrap.Invoke(L, CallLuaUtil.GetInstance().ResponsePVPStep);
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	private static int PVPend(IntPtr L)
	{
		return CallLuaUtilWrap.Invoke(L, CallLuaUtil.GetInstance().PVPend);
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	private static int chestEventOver(IntPtr L)
	{
		int result;
		try
		{
			// ArgPos chooses slot 1 for CallLuaUtil.chestEventOver(true) and slot 2 for
			// CallLuaUtil.GetInstance():chestEventOver(true).
			bool checkNextChest = LuaInterface.LuaDLL.luaL_checkboolean(L, CallLuaUtilWrap.ArgPos(L));
			Logic.Instance.chestEventOver(checkNextChest);
			// Zero results: Lua gets nothing back.
			result = 0;
		}
		catch (Exception e)
		{
			result = LuaInterface.LuaDLL.toluaL_exception(L, e, null);
		}
		return result;
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	private static int removeChest(IntPtr L)
	{
		int result;
		try
		{
			// No argument is read, so a dot call and a colon call both work without ArgPos.
			Logic.Instance.removeChest();
			result = 0;
		}
		catch (Exception e)
		{
			result = LuaInterface.LuaDLL.toluaL_exception(L, e, null);
		}
		return result;
	}

	/// <summary>
	/// Calls a response callback with the table argument (nil → null). A callback nobody
	/// assigned is skipped.
	/// </summary>
	private static int Invoke(IntPtr L, Action<LuaInterface.LuaTable> callback)
	{
		int result;
		try
		{
			// The table is read before the callback is checked, so an argument of the wrong type
			// raises a Lua error even when no callback is assigned.
			LuaInterface.LuaTable arg = LuaInterface.ToLua.CheckLuaTable(L, CallLuaUtilWrap.ArgPos(L));
			if (callback != null)
			{
				callback(arg);
			}
			// Response callbacks return nothing to Lua, whatever the callback did.
			result = 0;
		}
		catch (Exception e)
		{
			result = LuaInterface.LuaDLL.toluaL_exception(L, e, null);
		}
		return result;
	}

	// A colon call (GetInstance():Name(x)) has the instance in slot 1 and the argument in slot 2.
	private static int ArgPos(IntPtr L)
	{
		// For CallLuaUtil.PVPend(t), slot 1 holds the table and this returns 1; for
		// CallLuaUtil.GetInstance():PVPend(t), slot 1 holds the singleton userdata and this
		// returns 2.
		return LuaInterface.LuaDLL.lua_type(L, 1) == LuaInterface.LuaTypes.LUA_TUSERDATA ? 2 : 1;
	}
}

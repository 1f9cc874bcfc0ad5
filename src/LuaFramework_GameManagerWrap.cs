/*
 * Exposes LuaFramework.GameManager to Lua through the ToLua binding layer. Register must run
 * against a LuaState to build the class table, which maps each Lua-visible name to one of the
 * static callbacks below and also adds the static tokenStr property and the LuaInitOver delegate
 * constructor. Each method callback takes the raw Lua state pointer, checks its arguments by stack
 * position, calls the C# method and returns how many values it pushed back. Slot 1 holds the
 * GameManager instance for instance methods. Exceptions are caught inside the callbacks and handed
 * to toluaL_exception, so they reach the Lua side instead of crossing the native boundary.
 */
using System;

public class LuaFramework_GameManagerWrap
{
	public LuaFramework_GameManagerWrap()
	{
	}

	/// <summary>
	/// Builds the Lua class table between BeginClass and EndClass, with Manager passed as the base
	/// type. The string keys are the names Lua scripts call, so renaming a key breaks those scripts
	/// even if the C# method stays the same.
	/// </summary>
	public static void Register(LuaInterface.LuaState L)
	{
		L.BeginClass(typeof(LuaFramework.GameManager), typeof(Manager), null);
		L.RegFunction("AddEvent", new LuaInterface.LuaCSFunction(LuaFramework_GameManagerWrap.AddEvent));
		L.RegFunction("CheckExtractResource", new LuaInterface.LuaCSFunction(LuaFramework_GameManagerWrap.CheckExtractResource));
		L.RegFunction("extralCallUpdate", new LuaInterface.LuaCSFunction(LuaFramework_GameManagerWrap.extralCallUpdate));
		L.RegFunction("extralCallCheckpackage", new LuaInterface.LuaCSFunction(LuaFramework_GameManagerWrap.extralCallCheckpackage));
		L.RegFunction("OnResourceInited", new LuaInterface.LuaCSFunction(LuaFramework_GameManagerWrap.OnResourceInited));
		L.RegFunction("Reload", new LuaInterface.LuaCSFunction(LuaFramework_GameManagerWrap.Reload));
		L.RegFunction("ShowSetInfo", new LuaInterface.LuaCSFunction(LuaFramework_GameManagerWrap.ShowSetInfo));
		L.RegFunction("OnInitialize", new LuaInterface.LuaCSFunction(LuaFramework_GameManagerWrap.OnInitialize));
		L.RegFunction("UnzipWithPath", new LuaInterface.LuaCSFunction(LuaFramework_GameManagerWrap.UnzipWithPath));
		// __eq and __tostring are Lua metamethod names, so == and tostring() on GameManager
		// userdata go to the callbacks below.
		L.RegFunction("__eq", new LuaInterface.LuaCSFunction(LuaFramework_GameManagerWrap.op_Equality));
		L.RegFunction("__tostring", new LuaInterface.LuaCSFunction(LuaFramework_GameManagerWrap.Lua_ToString));
		// Registered as a variable with both a getter and a setter, so Lua reads and assigns
		// tokenStr like a field.
		L.RegVar("tokenStr", new LuaInterface.LuaCSFunction(LuaFramework_GameManagerWrap.get_tokenStr), new LuaInterface.LuaCSFunction(LuaFramework_GameManagerWrap.set_tokenStr));
		// Lua calls this name with a function to get a LuaInitOver delegate, which it can then
		// pass on, for example to OnInitialize.
		L.RegFunction("LuaInitOver", new LuaInterface.LuaCSFunction(LuaFramework_GameManagerWrap.LuaFramework_GameManager_LuaInitOver));
		L.EndClass();
	}

	/// <summary>
	/// Expects exactly four arguments: the instance, a string id, a numeric step and a string
	/// description. The step arrives as a Lua number (a double), and the cast truncates toward
	/// zero, so 2.9 becomes 2 and -1.5 becomes -1. Returns 0 because nothing is pushed.
	/// </summary>
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	private static int AddEvent(IntPtr L)
	{
		int result;
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 4);
			LuaFramework.GameManager gameManager = (LuaFramework.GameManager)LuaInterface.ToLua.CheckObject(L, 1, typeof(LuaFramework.GameManager));
			string eventId = LuaInterface.ToLua.CheckString(L, 2);
			int step = (int)LuaInterface.LuaDLL.luaL_checknumber(L, 3);
			string des = LuaInterface.ToLua.CheckString(L, 4);
			gameManager.AddEvent(eventId, step, des);
			result = 0;
		}
		catch (Exception e)
		{
			// toluaL_exception turns the caught exception into a Lua error, and its return value
			// is passed straight back as the callback result. Every try/catch in this class
			// follows the same pattern.
			result = LuaInterface.LuaDLL.toluaL_exception(L, e, null);
		}
		return result;
	}

	/// <summary>
	/// This wrapper and the others down to ShowSetInfo take only the instance and forward to a
	/// parameterless method. Passing any extra Lua argument makes CheckArgsCount fail before the
	/// method runs.
	/// </summary>
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	private static int CheckExtractResource(IntPtr L)
	{
		int result;
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 1);
			LuaFramework.GameManager gameManager = (LuaFramework.GameManager)LuaInterface.ToLua.CheckObject(L, 1, typeof(LuaFramework.GameManager));
			gameManager.CheckExtractResource();
			result = 0;
		}
		catch (Exception e)
		{
			result = LuaInterface.LuaDLL.toluaL_exception(L, e, null);
		}
		return result;
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	private static int extralCallUpdate(IntPtr L)
	{
		int result;
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 1);
			LuaFramework.GameManager gameManager = (LuaFramework.GameManager)LuaInterface.ToLua.CheckObject(L, 1, typeof(LuaFramework.GameManager));
			gameManager.extralCallUpdate();
			result = 0;
		}
		catch (Exception e)
		{
			result = LuaInterface.LuaDLL.toluaL_exception(L, e, null);
		}
		return result;
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	private static int extralCallCheckpackage(IntPtr L)
	{
		int result;
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 1);
			LuaFramework.GameManager gameManager = (LuaFramework.GameManager)LuaInterface.ToLua.CheckObject(L, 1, typeof(LuaFramework.GameManager));
			gameManager.extralCallCheckpackage();
			result = 0;
		}
		catch (Exception e)
		{
			result = LuaInterface.LuaDLL.toluaL_exception(L, e, null);
		}
		return result;
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	private static int OnResourceInited(IntPtr L)
	{
		int result;
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 1);
			LuaFramework.GameManager gameManager = (LuaFramework.GameManager)LuaInterface.ToLua.CheckObject(L, 1, typeof(LuaFramework.GameManager));
			gameManager.OnResourceInited();
			result = 0;
		}
		catch (Exception e)
		{
			result = LuaInterface.LuaDLL.toluaL_exception(L, e, null);
		}
		return result;
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	private static int Reload(IntPtr L)
	{
		int result;
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 1);
			LuaFramework.GameManager gameManager = (LuaFramework.GameManager)LuaInterface.ToLua.CheckObject(L, 1, typeof(LuaFramework.GameManager));
			gameManager.Reload();
			result = 0;
		}
		catch (Exception e)
		{
			result = LuaInterface.LuaDLL.toluaL_exception(L, e, null);
		}
		return result;
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	private static int ShowSetInfo(IntPtr L)
	{
		int result;
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 1);
			LuaFramework.GameManager gameManager = (LuaFramework.GameManager)LuaInterface.ToLua.CheckObject(L, 1, typeof(LuaFramework.GameManager));
			gameManager.ShowSetInfo();
			result = 0;
		}
		catch (Exception e)
		{
			result = LuaInterface.LuaDLL.toluaL_exception(L, e, null);
		}
		return result;
	}

	/// <summary>
	/// Accepts the callback in two forms. A plain Lua function is wrapped by DelegateFactory into a
	/// LuaInitOver. Any other value must already be a LuaInitOver userdata, such as one made
	/// through the LuaInitOver constructor registered above, or CheckObject fails.
	/// </summary>
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	private static int OnInitialize(IntPtr L)
	{
		int result;
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 2);
			LuaFramework.GameManager gameManager = (LuaFramework.GameManager)LuaInterface.ToLua.CheckObject(L, 1, typeof(LuaFramework.GameManager));
			LuaFramework.GameManager.LuaInitOver onInit = null;
			LuaInterface.LuaTypes luaTypes = LuaInterface.LuaDLL.lua_type(L, 2);
			if (luaTypes != LuaInterface.LuaTypes.LUA_TFUNCTION)
			{
				onInit = (LuaFramework.GameManager.LuaInitOver)LuaInterface.ToLua.CheckObject(L, 2, typeof(LuaFramework.GameManager.LuaInitOver));
			}
			else
			{
				LuaInterface.LuaFunction func = LuaInterface.ToLua.ToLuaFunction(L, 2);
				onInit = (DelegateFactory.CreateDelegate(typeof(LuaFramework.GameManager.LuaInitOver), func) as LuaFramework.GameManager.LuaInitOver);
			}
			gameManager.OnInitialize(onInit);
			result = 0;
		}
		catch (Exception e)
		{
			result = LuaInterface.LuaDLL.toluaL_exception(L, e, null);
		}
		return result;
	}

	/// <summary>
	/// Takes the instance, two path strings and a byte buffer in slot 4, calls UnzipWithPath and
	/// pushes the returned IEnumerator as its single result. The enumerator is handed to Lua as it
	/// is and is not stepped here.
	/// </summary>
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	private static int UnzipWithPath(IntPtr L)
	{
		int result;
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 4);
			LuaFramework.GameManager gameManager = (LuaFramework.GameManager)LuaInterface.ToLua.CheckObject(L, 1, typeof(LuaFramework.GameManager));
			string zipPath = LuaInterface.ToLua.CheckString(L, 2);
			string dstPath = LuaInterface.ToLua.CheckString(L, 3);
			byte[] zipBytes = LuaInterface.ToLua.CheckByteBuffer(L, 4);
			System.Collections.IEnumerator o = gameManager.UnzipWithPath(zipPath, dstPath, zipBytes);
			LuaInterface.ToLua.Push(L, o);
			result = 1;
		}
		catch (Exception e)
		{
			result = LuaInterface.LuaDLL.toluaL_exception(L, e, null);
		}
		return result;
	}

	/// <summary>
	/// Compares with UnityEngine.Object's overloaded == rather than plain reference equality, so a
	/// destroyed object compares equal to a null reference. An argument that is not a
	/// UnityEngine.Object makes the cast throw, and the error is reported to Lua.
	/// </summary>
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	private static int op_Equality(IntPtr L)
	{
		int result;
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 2);
			UnityEngine.Object lhs = (UnityEngine.Object)LuaInterface.ToLua.ToObject(L, 1);
			UnityEngine.Object rhs = (UnityEngine.Object)LuaInterface.ToLua.ToObject(L, 2);
			bool b = lhs == rhs;
			LuaInterface.LuaDLL.lua_pushboolean(L, b);
			result = 1;
		}
		catch (Exception e)
		{
			result = LuaInterface.LuaDLL.toluaL_exception(L, e, null);
		}
		return result;
	}

	/// <summary>
	/// Unlike the other callbacks, this one has no try block. It pushes nil when the object is null
	/// and a string otherwise, so it always pushes exactly one value.
	/// </summary>
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	private static int Lua_ToString(IntPtr L)
	{
		object obj = LuaInterface.ToLua.ToObject(L, 1);
		if (obj != null)
		{
			LuaInterface.LuaDLL.lua_pushstring(L, obj.ToString());
		}
		else
		{
			LuaInterface.LuaDLL.lua_pushnil(L);
		}
		return 1;
	}

	/// <summary>
	/// tokenStr is static on GameManager, so the getter reads no instance from the stack and pushes
	/// the current string.
	/// </summary>
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	private static int get_tokenStr(IntPtr L)
	{
		int result;
		try
		{
			LuaInterface.LuaDLL.lua_pushstring(L, LuaFramework.GameManager.tokenStr);
			result = 1;
		}
		catch (Exception e)
		{
			result = LuaInterface.LuaDLL.toluaL_exception(L, e, null);
		}
		return result;
	}

	/// <summary>
	/// The new value is read from slot 2, not slot 1. A non-string value fails CheckString before
	/// the assignment, so the field is left unchanged.
	/// </summary>
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	private static int set_tokenStr(IntPtr L)
	{
		int result;
		try
		{
			string tokenStr = LuaInterface.ToLua.CheckString(L, 2);
			LuaFramework.GameManager.tokenStr = tokenStr;
			result = 0;
		}
		catch (Exception e)
		{
			result = LuaInterface.LuaDLL.toluaL_exception(L, e, null);
		}
		return result;
	}

	/// <summary>
	/// Requires a Lua function in slot 1, since CheckLuaFunction rejects anything else. It wraps
	/// the function with DelegateFactory as a LuaInitOver and pushes the delegate as one result.
	/// </summary>
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	private static int LuaFramework_GameManager_LuaInitOver(IntPtr L)
	{
		int result;
		try
		{
			LuaInterface.LuaFunction func = LuaInterface.ToLua.CheckLuaFunction(L, 1);
			Delegate d = DelegateFactory.CreateDelegate(typeof(LuaFramework.GameManager.LuaInitOver), func);
			LuaInterface.ToLua.Push(L, d);
			result = 1;
		}
		catch (Exception e)
		{
			result = LuaInterface.LuaDLL.toluaL_exception(L, e, null);
		}
		return result;
	}
}

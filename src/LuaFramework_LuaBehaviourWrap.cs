/*
 * Exposes LuaFramework.LuaBehaviour to Lua through ToLua. Register builds the class table with
 * View as its base type, binding the methods, the == and tostring metamethods, and the objs and
 * compnts array properties. Method callbacks check the argument count, take the instance from slot
 * 1, convert the remaining arguments and call the C# method, then return how many values they
 * pushed. Property accessors work differently: they read slot 1 without a type check and cast it,
 * so the catch block can tell a nil instance from other failures. Every failure is passed to
 * toluaL_exception rather than thrown into native code.
 */
using System;

public class LuaFramework_LuaBehaviourWrap
{
	public LuaFramework_LuaBehaviourWrap()
	{
	}

	/// <summary>
	/// Registrations must stay between BeginClass and EndClass. The string keys are the names Lua
	/// scripts use, so renaming one breaks callers.
	/// </summary>
	public static void Register(LuaInterface.LuaState L)
	{
		L.BeginClass(typeof(LuaFramework.LuaBehaviour), typeof(View), null);
		L.RegFunction("Initiate", new LuaInterface.LuaCSFunction(LuaFramework_LuaBehaviourWrap.Initiate));
		L.RegFunction("AddClick", new LuaInterface.LuaCSFunction(LuaFramework_LuaBehaviourWrap.AddClick));
		L.RegFunction("RemoveClick", new LuaInterface.LuaCSFunction(LuaFramework_LuaBehaviourWrap.RemoveClick));
		L.RegFunction("SetObjActive", new LuaInterface.LuaCSFunction(LuaFramework_LuaBehaviourWrap.SetObjActive));
		L.RegFunction("CombineToMesh", new LuaInterface.LuaCSFunction(LuaFramework_LuaBehaviourWrap.CombineToMesh));
		L.RegFunction("__eq", new LuaInterface.LuaCSFunction(LuaFramework_LuaBehaviourWrap.op_Equality));
		L.RegFunction("__tostring", new LuaInterface.LuaCSFunction(LuaFramework_LuaBehaviourWrap.Lua_ToString));
		L.RegVar("objs", new LuaInterface.LuaCSFunction(LuaFramework_LuaBehaviourWrap.get_objs), new LuaInterface.LuaCSFunction(LuaFramework_LuaBehaviourWrap.set_objs));
		L.RegVar("compnts", new LuaInterface.LuaCSFunction(LuaFramework_LuaBehaviourWrap.get_compnts), new LuaInterface.LuaCSFunction(LuaFramework_LuaBehaviourWrap.set_compnts));
		L.EndClass();
	}

	/// <summary>
	/// Binds the Lua table in slot 2 to the behaviour through Initiate. A non-table value fails
	/// CheckLuaTable before Initiate is called.
	/// </summary>
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	private static int Initiate(IntPtr L)
	{
		int result;
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 2);
			LuaFramework.LuaBehaviour luaBehaviour = (LuaFramework.LuaBehaviour)LuaInterface.ToLua.CheckObject(L, 1, typeof(LuaFramework.LuaBehaviour));
			LuaInterface.LuaTable luaTable = LuaInterface.ToLua.CheckLuaTable(L, 2);
			luaBehaviour.Initiate(luaTable);
			result = 0;
		}
		catch (Exception e)
		{
			result = LuaInterface.LuaDLL.toluaL_exception(L, e, null);
		}
		return result;
	}

	/// <summary>
	/// Needs a Lua function in slot 2, which is checked before AddClick runs. RemoveClick, below,
	/// takes only the instance.
	/// </summary>
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	private static int AddClick(IntPtr L)
	{
		int result;
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 2);
			LuaFramework.LuaBehaviour luaBehaviour = (LuaFramework.LuaBehaviour)LuaInterface.ToLua.CheckObject(L, 1, typeof(LuaFramework.LuaBehaviour));
			LuaInterface.LuaFunction func = LuaInterface.ToLua.CheckLuaFunction(L, 2);
			luaBehaviour.AddClick(func);
			result = 0;
		}
		catch (Exception e)
		{
			result = LuaInterface.LuaDLL.toluaL_exception(L, e, null);
		}
		return result;
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	private static int RemoveClick(IntPtr L)
	{
		int result;
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 1);
			LuaFramework.LuaBehaviour luaBehaviour = (LuaFramework.LuaBehaviour)LuaInterface.ToLua.CheckObject(L, 1, typeof(LuaFramework.LuaBehaviour));
			luaBehaviour.RemoveClick();
			result = 0;
		}
		catch (Exception e)
		{
			result = LuaInterface.LuaDLL.toluaL_exception(L, e, null);
		}
		return result;
	}

	/// <summary>
	/// luaL_checkboolean requires slot 2 to hold a boolean, so a number or string there raises an
	/// error instead of being converted.
	/// </summary>
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	private static int SetObjActive(IntPtr L)
	{
		int result;
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 2);
			LuaFramework.LuaBehaviour luaBehaviour = (LuaFramework.LuaBehaviour)LuaInterface.ToLua.CheckObject(L, 1, typeof(LuaFramework.LuaBehaviour));
			bool active = LuaInterface.LuaDLL.luaL_checkboolean(L, 2);
			luaBehaviour.SetObjActive(active);
			result = 0;
		}
		catch (Exception e)
		{
			result = LuaInterface.LuaDLL.toluaL_exception(L, e, null);
		}
		return result;
	}

	/// <summary>
	/// Slot 2 must be a GameObject. CheckUnityObject enforces that type before CombineToMesh runs.
	/// </summary>
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	private static int CombineToMesh(IntPtr L)
	{
		int result;
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 2);
			LuaFramework.LuaBehaviour luaBehaviour = (LuaFramework.LuaBehaviour)LuaInterface.ToLua.CheckObject(L, 1, typeof(LuaFramework.LuaBehaviour));
			UnityEngine.GameObject gameObject = (UnityEngine.GameObject)LuaInterface.ToLua.CheckUnityObject(L, 2, typeof(UnityEngine.GameObject));
			luaBehaviour.CombineToMesh(gameObject);
			result = 0;
		}
		catch (Exception e)
		{
			result = LuaInterface.LuaDLL.toluaL_exception(L, e, null);
		}
		return result;
	}

	/// <summary>
	/// Uses the same comparison as GameManager's __eq, UnityEngine.Object's overloaded ==, so a
	/// destroyed object equals a null reference.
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
	/// obj is declared outside the try so the catch can see whether ToObject returned null. A null
	/// instance gives the message "attempt to index objs on a nil value", and any other failure
	/// uses the exception's own message. The array is pushed as one result.
	/// </summary>
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	private static int get_objs(IntPtr L)
	{
		object obj = null;
		int result;
		try
		{
			obj = LuaInterface.ToLua.ToObject(L, 1);
			LuaFramework.LuaBehaviour luaBehaviour = (LuaFramework.LuaBehaviour)obj;
			LuaFramework.LuaBehaviour.NodePair[] array = luaBehaviour.objs;
			LuaInterface.ToLua.Push(L, array);
			result = 1;
		}
		catch (Exception e)
		{
			result = LuaInterface.LuaDLL.toluaL_exception(L, e, (obj != null) ? e.Message : "attempt to index objs on a nil value");
		}
		return result;
	}

	/// <summary>
	/// Follows the same pattern as get_objs, but for the Compnt array, and the nil-instance message
	/// names compnts.
	/// </summary>
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	private static int get_compnts(IntPtr L)
	{
		object obj = null;
		int result;
		try
		{
			obj = LuaInterface.ToLua.ToObject(L, 1);
			LuaFramework.LuaBehaviour luaBehaviour = (LuaFramework.LuaBehaviour)obj;
			LuaFramework.LuaBehaviour.Compnt[] array = luaBehaviour.compnts;
			LuaInterface.ToLua.Push(L, array);
			result = 1;
		}
		catch (Exception e)
		{
			result = LuaInterface.LuaDLL.toluaL_exception(L, e, (obj != null) ? e.Message : "attempt to index compnts on a nil value");
		}
		return result;
	}

	/// <summary>
	/// Takes the instance from slot 1 and the new array from slot 2. CheckObjectArray must succeed
	/// before the field is assigned, so a bad value leaves objs unchanged.
	/// </summary>
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	private static int set_objs(IntPtr L)
	{
		object obj = null;
		int result;
		try
		{
			obj = LuaInterface.ToLua.ToObject(L, 1);
			LuaFramework.LuaBehaviour luaBehaviour = (LuaFramework.LuaBehaviour)obj;
			LuaFramework.LuaBehaviour.NodePair[] objs = LuaInterface.ToLua.CheckObjectArray<LuaFramework.LuaBehaviour.NodePair>(L, 2);
			luaBehaviour.objs = objs;
			result = 0;
		}
		catch (Exception e)
		{
			result = LuaInterface.LuaDLL.toluaL_exception(L, e, (obj != null) ? e.Message : "attempt to index objs on a nil value");
		}
		return result;
	}

	/// <summary>
	/// Works the same way as set_objs, but for compnts; the nil-instance message names compnts.
	/// </summary>
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	private static int set_compnts(IntPtr L)
	{
		object obj = null;
		int result;
		try
		{
			obj = LuaInterface.ToLua.ToObject(L, 1);
			LuaFramework.LuaBehaviour luaBehaviour = (LuaFramework.LuaBehaviour)obj;
			LuaFramework.LuaBehaviour.Compnt[] compnts = LuaInterface.ToLua.CheckObjectArray<LuaFramework.LuaBehaviour.Compnt>(L, 2);
			luaBehaviour.compnts = compnts;
			result = 0;
		}
		catch (Exception e)
		{
			result = LuaInterface.LuaDLL.toluaL_exception(L, e, (obj != null) ? e.Message : "attempt to index compnts on a nil value");
		}
		return result;
	}
}

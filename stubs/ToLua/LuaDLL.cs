// Stand-in for the tolua# runtime (LuaInterface): LuaDLL, the raw stack calls the generated wraps make.
// The checks throw LuaException (the wraps' catch hands it to toluaL_exception); toluaL_exception records
// the error, and the trampoline around the wrap raises it in Lua once the wrap has returned.
using System;
using KeraLua;

namespace LuaInterface
{
	public static class LuaDLL
	{
		public static void lua_pushboolean(IntPtr luaState, bool value)
		{
			LuaState.Api(luaState).PushBoolean(value);
		}

		public static void lua_pushnil(IntPtr luaState)
		{
			LuaState.Api(luaState).PushNil();
		}

		public static void lua_pushstring(IntPtr luaState, string str)
		{
			LuaState.PushStr(LuaState.Api(luaState), str);
		}

		public static LuaTypes lua_type(IntPtr luaState, int index)
		{
			return (LuaTypes)(int)LuaState.Api(luaState).Type(index);
		}

		public static bool luaL_checkboolean(IntPtr luaState, int index)
		{
			Lua l = LuaState.Api(luaState);
			if (l.Type(index) != LuaType.Boolean) {
				throw ToLua.TypeError(luaState, index, "boolean");
			}
			return l.ToBoolean(index);
		}

		public static double luaL_checknumber(IntPtr luaState, int stackPos)
		{
			Lua l = LuaState.Api(luaState);
			if (!l.IsNumber(stackPos)) {
				throw ToLua.TypeError(luaState, stackPos, "number");
			}
			return l.ToNumber(stackPos);
		}

		// Records the error for the trampoline; msg (if given) replaces the exception's message.
		public static int toluaL_exception(IntPtr L, Exception e, string msg = null)
		{
			LuaException le = e as LuaException;
			LuaState.SetPendingError(msg ?? e.Message, le == null || !le.fromLua);
			return 0;
		}
	}
}

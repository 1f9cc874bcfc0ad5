// Stand-in for the tolua# runtime (LuaInterface): the small types the wraps and src name
// (LuaTypes, Lua_Debug, MonoPInvokeCallbackAttribute, LuaException).
using System;

namespace LuaInterface
{
	// Lua's basic type codes, as lua_type returns them.
	public enum LuaTypes
	{
		LUA_TNONE = -1,
		LUA_TNIL = 0,
		LUA_TBOOLEAN = 1,
		LUA_TLIGHTUSERDATA = 2,
		LUA_TNUMBER = 3,
		LUA_TSTRING = 4,
		LUA_TTABLE = 5,
		LUA_TFUNCTION = 6,
		LUA_TUSERDATA = 7,
		LUA_TTHREAD = 8,
	}

	// Activation record handed to a LuaHook (src only names it as a ref parameter).
	public struct Lua_Debug
	{
	}

	// Marks the static C# functions that Lua calls back (needed by AOT players; informational here).
	[AttributeUsage(AttributeTargets.Method)]
	public sealed class MonoPInvokeCallbackAttribute : Attribute
	{
		public MonoPInvokeCallbackAttribute(Type type)
		{
		}
	}

	// A Lua error seen from C#, or a failed argument check in a wrap.
	public class LuaException : Exception
	{
		// True when the message came from Lua (it already carries its position).
		internal bool fromLua;

		public LuaException(string message, Exception inner = null) : base(message, inner)
		{
		}
	}
}

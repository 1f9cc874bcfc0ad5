/*
 * Delegate signatures for native Lua callbacks and debug hooks, plus Lua thread status codes
 * numbered 1 to 5.
 */
using System;
using UnityEngine;

namespace LuaInterface
{
    public delegate int LuaCSFunction(IntPtr luaState);

    public delegate void LuaHook(IntPtr L, ref Lua_Debug ar);

    public enum LuaThreadStatus
    {
        LUA_YIELD = 1,
        LUA_ERRRUN = 2,
        LUA_ERRSYNTAX = 3,
        LUA_ERRMEM = 4,
        LUA_ERRERR = 5
    }
}

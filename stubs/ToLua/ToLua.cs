// Stand-in for the tolua# runtime (LuaInterface): ToLua, the argument checks and pushes the generated
// wraps call. Lua values map to C# as nil↔null, boolean↔bool, number→double, string↔string,
// table→LuaTable, function→LuaFunction; C# objects travel as userdata of their class's metatable.
using System;
using System.Collections;
using System.Globalization;
using KeraLua;

namespace LuaInterface
{
	public static class ToLua
	{
		public static void CheckArgsCount(IntPtr L, int count)
		{
			int n = LuaState.Api(L).GetTop();
			if (n != count) {
				throw new LuaException(string.Format("no overload for method takes '{0}' arguments", n));
			}
		}

		public static string CheckString(IntPtr L, int stackPos)
		{
			Lua l = LuaState.Api(L);
			switch (l.Type(stackPos)) {
			case LuaType.Nil:
			case LuaType.None:
				return null;
			case LuaType.String:
			case LuaType.Number:
				return LuaState.ToStr(l, stackPos);
			}
			throw TypeError(L, stackPos, "string");
		}

		// A Lua string's raw bytes.
		public static byte[] CheckByteBuffer(IntPtr L, int stackPos)
		{
			Lua l = LuaState.Api(L);
			switch (l.Type(stackPos)) {
			case LuaType.Nil:
			case LuaType.None:
				return null;
			case LuaType.String:
				return l.ToBuffer(stackPos, false);
			}
			throw TypeError(L, stackPos, "string");
		}

		public static LuaFunction CheckLuaFunction(IntPtr L, int stackPos)
		{
			return (LuaFunction)CheckType(L, stackPos, LuaType.Function, "function");
		}

		public static LuaTable CheckLuaTable(IntPtr L, int stackPos)
		{
			return (LuaTable)CheckType(L, stackPos, LuaType.Table, "table");
		}

		// nil → null; otherwise a C# object assignable to type.
		public static object CheckObject(IntPtr L, int stackPos, Type type)
		{
			Lua l = LuaState.Api(L);
			LuaType lt = l.Type(stackPos);
			if (lt == LuaType.Nil || lt == LuaType.None) {
				return null;
			}
			object o = lt == LuaType.UserData ? ToObject(L, stackPos) : null;
			if (o == null || !type.IsInstanceOfType(o)) {
				throw TypeError(L, stackPos, type.FullName);
			}
			return o;
		}

		public static object CheckUnityObject(IntPtr L, int stackPos, Type type)
		{
			return CheckObject(L, stackPos, type);
		}

		// Accepts a Lua table (1..#t) of convertible values, or an array pushed from C#.
		public static T[] CheckObjectArray<T>(IntPtr L, int stackPos)
		{
			Lua l = LuaState.Api(L);
			LuaType lt = l.Type(stackPos);
			if (lt == LuaType.Nil || lt == LuaType.None) {
				return null;
			}
			if (lt == LuaType.Table) {
				LuaState s = LuaState.Get(L);
				int pos = l.AbsIndex(stackPos);
				T[] array = new T[(int)l.RawLen(pos)];
				for (int i = 0; i < array.Length; i++) {
					l.RawGetInteger(pos, i + 1);
					object v = s.ToAny(l, -1);
					l.Pop(1);
					array[i] = (T)ChangeType(v, typeof(T));
				}
				return array;
			}
			T[] o = ToObject(L, stackPos) as T[];
			if (o == null) {
				throw TypeError(L, stackPos, typeof(T).FullName + "[]");
			}
			return o;
		}

		public static void Push(IntPtr L, Array array)
		{
			PushAny(L, array);
		}

		public static void Push(IntPtr L, Delegate ev)
		{
			PushAny(L, ev);
		}

		public static void Push(IntPtr L, IEnumerator iter)
		{
			PushAny(L, iter);
		}

		// A destroyed (== null) engine object goes to Lua as nil.
		public static void Push(IntPtr L, UnityEngine.Object obj)
		{
			PushAny(L, obj);
		}

		// Any C# value, marshalled as LuaFunction.Call marshals its arguments.
		public static void PushObject(IntPtr L, object o)
		{
			PushAny(L, o);
		}

		public static LuaFunction ToLuaFunction(IntPtr L, int stackPos)
		{
			return LuaState.Api(L).Type(stackPos) == LuaType.Function ? (LuaFunction)ToAny(L, stackPos) : null;
		}

		// The C# object behind a userdata; null for nil and any other Lua value (a wrap reading its
		// self from a class table sees nil).
		public static object ToObject(IntPtr L, int stackPos)
		{
			return LuaState.Api(L).Type(stackPos) == LuaType.UserData ? ToAny(L, stackPos) : null;
		}

		// Any Lua value as C# sees it (see the header).
		internal static object ToAny(IntPtr L, int stackPos)
		{
			return LuaState.Get(L).ToAny(LuaState.Api(L), stackPos);
		}

		internal static void PushAny(IntPtr L, object o)
		{
			LuaState.Get(L).Push(LuaState.Api(L), o);
		}

		// Converts a value read from Lua to a C# parameter/element type (numbers truncate like a cast).
		internal static object ChangeType(object v, Type t)
		{
			if (v == null) {
				return t.IsValueType ? Activator.CreateInstance(t) : null;
			}
			if (t.IsInstanceOfType(v)) {
				return v;
			}
			if (t.IsEnum && v is double) {
				return Enum.ToObject(t, (long)(double)v);
			}
			if (v is IConvertible && (t.IsPrimitive || t == typeof(string) || t == typeof(decimal))) {
				if (v is double && t != typeof(double) && t != typeof(float) && t != typeof(decimal) && t != typeof(string)) {
					v = Math.Truncate((double)v);
				}
				return Convert.ChangeType(v, t, CultureInfo.InvariantCulture);
			}
			throw new LuaException(string.Format("{0} expected, got {1}", t.FullName, v.GetType().FullName));
		}

		internal static LuaException TypeError(IntPtr L, int stackPos, string expected)
		{
			Lua l = LuaState.Api(L);
			object o = l.Type(stackPos) == LuaType.UserData ? ToObject(L, stackPos) : null;
			string got = o != null ? o.GetType().FullName : l.TypeName(l.Type(stackPos));
			return new LuaException(string.Format("bad argument #{0} ({1} expected, got {2})", stackPos, expected, got));
		}

		static object CheckType(IntPtr L, int stackPos, LuaType type, string name)
		{
			LuaType lt = LuaState.Api(L).Type(stackPos);
			if (lt == LuaType.Nil || lt == LuaType.None) {
				return null;
			}
			if (lt != type) {
				throw TypeError(L, stackPos, name);
			}
			return ToAny(L, stackPos);
		}
	}
}

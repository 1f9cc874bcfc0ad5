// Stand-in for the tolua# runtime (LuaInterface): LuaState over KeraLua (real Lua 5.4). Search paths,
// chunks, global lookups, class registration for the generated wraps, and the table of C# objects
// that Lua holds as userdata. No Lua error ever unwinds through a C# frame: C# functions reach Lua
// through a trampoline (the raw callback returns an error marker that a Lua wrapper turns into
// error()), and C# calls into Lua go through lua_pcall.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using KeraLua;

namespace LuaInterface
{
	public class LuaState : IDisposable
	{
		// Runs once per state with (MARK, raw print); returns the helper table kept in the registry.
		const string Bootstrap = @"
local MARK, cprint = ...
local error, rawget, rawset, getmetatable, setmetatable, tostring, select, type = error, rawget, rawset, getmetatable, setmetatable, tostring, select, type
local T = {}
local function check(first, ...)
	if first == MARK then
		local msg, level = ...
		error(msg, level)
	end
	return first, ...
end
function T.wrap(cf) return function(...) return check(cf(...)) end end
function T.get(t, k) return t[k] end
function T.set(t, k, v) t[k] = v end
T.cache = setmetatable({}, {__mode = 'v'})
local function index(obj, k)
	local m = getmetatable(obj)
	repeat
		local v = rawget(m, k)
		if v ~= nil then return v end
		local g = rawget(m, '.get')[k]
		if g ~= nil then return g(obj) end
		m = rawget(m, '.base')
	until m == nil
	error(""field or property '"" .. tostring(k) .. ""' does not exist"", 2)
end
local function newindex(obj, k, v)
	local m = getmetatable(obj)
	repeat
		local s = rawget(m, '.set')[k]
		if s ~= nil then return s(obj, v) end
		m = rawget(m, '.base')
	until m == nil
	error(""field or property '"" .. tostring(k) .. ""' does not exist"", 2)
end
local static = {
	__index = function(c, k)
		local m = c
		repeat
			local g = rawget(m, '.get')[k]
			if g ~= nil then return g(c) end
			m = rawget(m, '.base')
			if m == nil then return nil end
			local v = rawget(m, k)
			if v ~= nil then return v end
		until false
	end,
	__newindex = function(c, k, v)
		local m = c
		repeat
			local s = rawget(m, '.set')[k]
			if s ~= nil then return s(c, v) end
			m = rawget(m, '.base')
		until m == nil
		rawset(c, k, v)
	end,
}
function T.newclass(gc, name)
	return setmetatable({['.get'] = {}, ['.set'] = {}, ['.tolua'] = true, __index = index, __newindex = newindex, __gc = gc, __name = name}, static)
end
function T.publish(mt, name, ns)
	local t = _G
	rawset(t, name, mt)
	if ns then
		for part in ns:gmatch('[^%.]+') do
			local n = rawget(t, part)
			if n == nil then n = {} rawset(t, part, n) end
			t = n
		end
		rawset(t, name, mt)
	end
end
cprint = T.wrap(cprint)
print = function(...)
	local t = {}
	for i = 1, select('#', ...) do t[i] = tostring((select(i, ...))) end
	cprint(table.concat(t, '\t'))
end
local rawloadfile = loadfile
loadfile = function(name, ...)
	if type(name) == 'string' then
		local path = package.searchpath((name:gsub('%.lua$', '')), package.path)
		if path then return rawloadfile(path, ...) end
	end
	return rawloadfile(name, ...)
end
package.path = ''
package.cpath = ''
return T
";

		class ClassInfo
		{
			public Type type;
			public Type baseType;
			public string name;
			public int meta;
		}

		static readonly Dictionary<IntPtr, LuaState> states = new Dictionary<IntPtr, LuaState>();
		// Keeps every raw callback alive for as long as native code may call it.
		static readonly Dictionary<LuaCSFunction, KeraLua.LuaFunction> trampolines = new Dictionary<LuaCSFunction, KeraLua.LuaFunction>();
		static readonly IntPtr ErrorMark = new IntPtr(0x7010A);
		[ThreadStatic] static string pendingError;
		[ThreadStatic] static bool pendingWhere;
		[ThreadStatic] static IntPtr current;

		internal readonly ConcurrentQueue<int> deadRefs = new ConcurrentQueue<int>();
		internal bool disposed;
		readonly Lua lua;
		readonly IntPtr main;
		readonly int toluaRef, cacheRef, getRef, setRef, genericMeta, delegateMeta, listMeta;
		readonly List<string> searchPaths = new List<string>();
		readonly Dictionary<int, object> objects = new Dictionary<int, object>();
		readonly Dictionary<object, int> ids = new Dictionary<object, int>(ReferenceEqualityComparer.Instance);
		readonly Dictionary<Type, ClassInfo> classes = new Dictionary<Type, ClassInfo>();
		readonly Dictionary<Type, int> metaCache = new Dictionary<Type, int>();
		ClassInfo building;
		int nextId;

		public LuaState()
		{
			lua = new Lua(true);
			main = lua.Handle;
			lock (states) {
				states[main] = this;
			}
			if (lua.LoadString(Bootstrap, "tolua") != LuaStatus.OK) {
				throw new LuaException(ToStr(lua, -1));
			}
			lua.PushLightUserData(ErrorMark);
			lua.PushCFunction(Trampoline(Print));
			PCall(lua, 2, 1);
			toluaRef = lua.Ref(LuaRegistry.Index);
			cacheRef = RefHelper("cache");
			getRef = RefHelper("get");
			setRef = RefHelper("set");
			genericMeta = NewMeta("object");
			SetMetaFunc(genericMeta, "__tostring", ObjToString);
			SetMetaFunc(genericMeta, "__eq", ObjEquals);
			delegateMeta = NewMeta("delegate");
			SetMetaFunc(delegateMeta, "__tostring", ObjToString);
			SetMetaFunc(delegateMeta, "__eq", ObjEquals);
			listMeta = NewMeta("array");
			SetMetaFunc(listMeta, "__tostring", ObjToString);
			SetMetaFunc(listMeta, "__index", ListIndex);
			SetMetaFunc(listMeta, "__newindex", ListNewIndex);
			SetMetaFunc(listMeta, "__len", ListLen);
		}

		// Adds a folder searched by require (as <path>/?.lua) and by loadfile("name").
		public void AddSearchPath(string fullPath)
		{
			string path = fullPath.Replace('\\', '/');
			if (!path.EndsWith("/")) {
				path += "/";
			}
			if (searchPaths.Contains(path)) {
				return;
			}
			searchPaths.Add(path);
			lua.PushGlobalTable();
			PushStr(lua, "package");
			lua.RawGet(-2);
			PushStr(lua, "path");
			PushStr(lua, string.Join(";", searchPaths.ConvertAll(p => p + "?.lua")));
			lua.RawSet(-3);
			lua.Pop(2);
		}

		// Global function by (dotted) name, or null.
		public LuaFunction GetFunction(string name)
		{
			return GetGlobal(name, LuaType.Function) as LuaFunction;
		}

		public void BeginClass(Type t, Type baseType, string name = null)
		{
			building = new ClassInfo { type = t, baseType = baseType, name = name ?? t.Name };
			building.meta = NewMeta(building.name);
			classes[t] = building;
		}

		public void RegFunction(string name, LuaCSFunction func)
		{
			SetMetaFunc(building.meta, name, func);
		}

		public void RegVar(string name, LuaCSFunction get, LuaCSFunction set)
		{
			SetAccessor(".get", name, get);
			SetAccessor(".set", name, set);
		}

		// Publishes the class table as a global (short name, and namespace.Name) and links base classes.
		public void EndClass()
		{
			PushHelper("publish");
			lua.RawGetInteger(LuaRegistry.Index, building.meta);
			PushStr(lua, building.name);
			PushStr(lua, building.type.Namespace);
			PCall(lua, 3, 0);
			building = null;
			metaCache.Clear();
			foreach (ClassInfo c in classes.Values) {
				ClassInfo b = null;
				for (Type t = c.baseType; t != null && !classes.TryGetValue(t, out b); t = t.BaseType) {
				}
				lua.RawGetInteger(LuaRegistry.Index, c.meta);
				PushStr(lua, ".base");
				if (b != null) {
					lua.RawGetInteger(LuaRegistry.Index, b.meta);
				} else {
					lua.PushNil();
				}
				lua.RawSet(-3);
				lua.Pop(1);
			}
		}

		public void Dispose()
		{
			if (disposed) {
				return;
			}
			disposed = true;
			lua.Dispose();
			lock (states) {
				states.Remove(main);
			}
			objects.Clear();
			ids.Clear();
		}

		// ---- internals shared with ToLua, LuaDLL, LuaTable, LuaFunction ----

		internal static LuaState Get(IntPtr L)
		{
			LuaState s;
			lock (states) {
				if (states.TryGetValue(L, out s)) {
					return s;
				}
				Lua thread = Lua.FromIntPtr(L);
				if (thread != null && states.TryGetValue(thread.MainThread.Handle, out s)) {
					return s;
				}
			}
			throw new LuaException("no LuaState owns this lua_State");
		}

		internal static Lua Api(IntPtr L)
		{
			LuaState s = Get(L);
			return L == s.main ? s.lua : Lua.FromIntPtr(L);
		}

		internal static void SetPendingError(string msg, bool where)
		{
			pendingError = msg ?? "error";
			pendingWhere = where;
		}

		// The stack to use for a call from C#: the running callback's thread if inside one, else main.
		internal Lua Enter()
		{
			if (disposed) {
				throw new LuaException("LuaState is disposed");
			}
			int r;
			while (deadRefs.TryDequeue(out r)) {
				lua.Unref(LuaRegistry.Index, r);
			}
			IntPtr cur = current;
			if (cur != IntPtr.Zero && cur != main && Get(cur) == this) {
				return Lua.FromIntPtr(cur);
			}
			return lua;
		}

		internal void Unref(int reference)
		{
			if (!disposed) {
				lua.Unref(LuaRegistry.Index, reference);
			}
		}

		// Calls the value referenced by fn (a LuaFunction or a registry ref) with args under pcall.
		internal object[] CallRef(object fn, params object[] args)
		{
			Lua l = Enter();
			int top = l.GetTop();
			int n = args == null ? 0 : args.Length;
			l.CheckStack(n + 4);
			if (fn is LuaBaseRef) {
				l.RawGetInteger(LuaRegistry.Index, ((LuaBaseRef)fn).reference);
			} else if (fn is int) {
				l.RawGetInteger(LuaRegistry.Index, (int)fn);
			} else {
				l.PushNil();
			}
			for (int i = 0; i < n; i++) {
				Push(l, args[i]);
			}
			return PCallResults(l, top, n);
		}

		internal object[] CallGet(LuaTable t, object key)
		{
			return CallRef(getRef, t, key);
		}

		internal void CallSet(LuaTable t, object key, object value)
		{
			CallRef(setRef, t, key, value);
		}

		internal object[] PCallResults(Lua l, int top, int nargs)
		{
			PCall(l, nargs, -1);
			object[] results = new object[l.GetTop() - top];
			for (int i = 0; i < results.Length; i++) {
				results[i] = ToAny(l, top + 1 + i);
			}
			l.SetTop(top);
			return results;
		}

		static void PCall(Lua l, int nargs, int nresults)
		{
			if (l.PCall(nargs, nresults, 0) != LuaStatus.OK) {
				string msg = ToStr(l, -1) ?? "(error object is a " + l.TypeName(l.Type(-1)) + " value)";
				l.Pop(1);
				throw new LuaException(msg) { fromLua = true };
			}
		}

		internal static void PushStr(Lua l, string s)
		{
			if (s == null) {
				l.PushNil();
			} else {
				l.PushBuffer(Encoding.UTF8.GetBytes(s));
			}
		}

		internal static string ToStr(Lua l, int idx)
		{
			byte[] bytes = l.ToBuffer(idx, false);
			return bytes == null ? null : Encoding.UTF8.GetString(bytes);
		}

		internal void Push(Lua l, object o)
		{
			if (o == null || (o is UnityEngine.Object && (UnityEngine.Object)o == null)) {
				l.PushNil();
			} else if (o is bool) {
				l.PushBoolean((bool)o);
			} else if (o is string) {
				PushStr(l, (string)o);
			} else if (o is byte[]) {
				l.PushBuffer((byte[])o);
			} else if (o is int || o is long || o is short || o is byte || o is sbyte || o is ushort || o is uint || o is Enum) {
				l.PushInteger(Convert.ToInt64(o));
			} else if (o is double || o is float || o is decimal || o is ulong) {
				l.PushNumber(Convert.ToDouble(o));
			} else if (o is LuaBaseRef) {
				l.RawGetInteger(LuaRegistry.Index, ((LuaBaseRef)o).reference);
			} else {
				PushObject(l, o);
			}
		}

		internal object ToAny(Lua l, int idx)
		{
			idx = l.AbsIndex(idx);
			switch (l.Type(idx)) {
			case LuaType.Boolean:
				return l.ToBoolean(idx);
			case LuaType.Number:
				return l.ToNumber(idx);
			case LuaType.String:
				return ToStr(l, idx);
			case LuaType.Table:
				l.PushCopy(idx);
				return new LuaTable(this, l.Ref(LuaRegistry.Index));
			case LuaType.Function:
				l.PushCopy(idx);
				return new LuaFunction(this, l.Ref(LuaRegistry.Index));
			case LuaType.UserData:
				return ObjectAt(l, idx);
			default:
				return null;
			}
		}

		// C# object behind one of our userdata (null for any other userdata).
		object ObjectAt(Lua l, int idx)
		{
			if (!l.GetMetaTable(idx)) {
				return null;
			}
			PushStr(l, ".tolua");
			l.RawGet(-2);
			bool ours = l.ToBoolean(-1);
			l.Pop(2);
			object o = null;
			if (ours) {
				objects.TryGetValue(Marshal.ReadInt32(l.ToUserData(idx)), out o);
			}
			return o;
		}

		// Full userdata holding a handle; one live userdata per object, so identity holds in Lua.
		void PushObject(Lua l, object o)
		{
			int id;
			if (ids.TryGetValue(o, out id)) {
				l.RawGetInteger(LuaRegistry.Index, cacheRef);
				if (l.RawGetInteger(-1, id) == LuaType.UserData) {
					l.Remove(-2);
					return;
				}
				l.Pop(2);
			}
			id = ++nextId;
			objects[id] = o;
			ids[o] = id;
			Marshal.WriteInt32(l.NewUserData(sizeof(int)), id);
			l.RawGetInteger(LuaRegistry.Index, MetaFor(o.GetType()));
			l.SetMetaTable(-2);
			l.RawGetInteger(LuaRegistry.Index, cacheRef);
			l.PushCopy(-2);
			l.RawSetInteger(-2, id);
			l.Pop(1);
		}

		int MetaFor(Type type)
		{
			int meta;
			if (metaCache.TryGetValue(type, out meta)) {
				return meta;
			}
			meta = genericMeta;
			if (typeof(Delegate).IsAssignableFrom(type)) {
				meta = delegateMeta;
			} else if (typeof(IList).IsAssignableFrom(type)) {
				meta = listMeta;
			} else {
				ClassInfo c;
				for (Type t = type; t != null; t = t.BaseType) {
					if (classes.TryGetValue(t, out c)) {
						meta = c.meta;
						break;
					}
				}
			}
			metaCache[type] = meta;
			return meta;
		}

		object GetGlobal(string name, LuaType want)
		{
			Lua l = Enter();
			int top = l.GetTop();
			l.PushGlobalTable();
			foreach (string part in name.Split('.')) {
				if (l.Type(-1) != LuaType.Table) {
					l.SetTop(top);
					return null;
				}
				PushStr(l, part);
				l.RawGet(-2);
				l.Remove(-2);
			}
			object r = l.Type(-1) == want ? ToAny(l, -1) : null;
			l.SetTop(top);
			return r;
		}

		int RefHelper(string field)
		{
			PushHelper(field);
			return lua.Ref(LuaRegistry.Index);
		}

		void PushHelper(string field)
		{
			lua.RawGetInteger(LuaRegistry.Index, toluaRef);
			PushStr(lua, field);
			lua.RawGet(-2);
			lua.Remove(-2);
		}

		int NewMeta(string name)
		{
			PushHelper("newclass");
			PushFunction(Gc);
			PushStr(lua, name);
			PCall(lua, 2, 1);
			return lua.Ref(LuaRegistry.Index);
		}

		void SetMetaFunc(int meta, string name, LuaCSFunction func)
		{
			lua.RawGetInteger(LuaRegistry.Index, meta);
			PushStr(lua, name);
			PushFunction(func);
			lua.RawSet(-3);
			lua.Pop(1);
		}

		void SetAccessor(string table, string name, LuaCSFunction func)
		{
			if (func == null) {
				return;
			}
			lua.RawGetInteger(LuaRegistry.Index, building.meta);
			PushStr(lua, table);
			lua.RawGet(-2);
			PushStr(lua, name);
			PushFunction(func);
			lua.RawSet(-3);
			lua.Pop(2);
		}

		// Pushes a Lua function that calls func through the trampoline.
		void PushFunction(LuaCSFunction func)
		{
			PushHelper("wrap");
			lua.PushCFunction(Trampoline(func));
			PCall(lua, 1, 1);
		}

		static KeraLua.LuaFunction Trampoline(LuaCSFunction func)
		{
			lock (trampolines) {
				KeraLua.LuaFunction raw;
				if (!trampolines.TryGetValue(func, out raw)) {
					raw = L => Invoke(func, L);
					trampolines[func] = raw;
				}
				return raw;
			}
		}

		// Never lets an exception or a Lua error cross: errors come back as (MARK, message, level).
		static int Invoke(LuaCSFunction func, IntPtr L)
		{
			IntPtr saved = current;
			current = L;
			pendingError = null;
			int n;
			try {
				n = func(L);
			} catch (Exception e) {
				n = LuaDLL.toluaL_exception(L, e);
			} finally {
				current = saved;
			}
			string err = pendingError;
			if (err == null) {
				return n;
			}
			pendingError = null;
			try {
				Lua l = Api(L);
				l.PushLightUserData(ErrorMark);
				PushStr(l, err);
				l.PushInteger(pendingWhere ? 2 : 0);
				return 3;
			} catch (Exception) {
				return 0;
			}
		}

		// ---- C# functions behind the built-in metatables ----

		static int Gc(IntPtr L)
		{
			LuaState s = Get(L);
			int id = Marshal.ReadInt32(Api(L).ToUserData(1));
			object o;
			if (s.objects.Remove(id, out o)) {
				int last;
				if (s.ids.TryGetValue(o, out last) && last == id) {
					s.ids.Remove(o);
				}
			}
			return 0;
		}

		static int Print(IntPtr L)
		{
			Console.WriteLine(ToStr(Api(L), 1));
			return 0;
		}

		static int ObjToString(IntPtr L)
		{
			object o = ToLua.ToObject(L, 1);
			PushStr(Api(L), o == null ? null : o.ToString());
			return 1;
		}

		static int ObjEquals(IntPtr L)
		{
			Api(L).PushBoolean(Equals(ToLua.ToObject(L, 1), ToLua.ToObject(L, 2)));
			return 1;
		}

		/// <summary>
		/// A number key counts from 1 here, so a[1] reads element 0, and 0 or a key past Count
		/// reads nil, unlike tolua#, where Lua indexes a C# array from 0.
		/// </summary>
		static int ListIndex(IntPtr L)
		{
			Lua l = Api(L);
			IList list = (IList)ToLua.ToObject(L, 1);
			if (l.Type(2) == LuaType.Number) {
				long i = (long)l.ToNumber(2);
				Get(L).Push(l, i >= 1 && i <= list.Count ? list[(int)i - 1] : null);
			} else if (ToStr(l, 2) == "Length") {
				l.PushInteger(list.Count);
			} else {
				throw new LuaException("field or property '" + ToStr(l, 2) + "' does not exist");
			}
			return 1;
		}

		/// <summary>
		/// Writes take the same 1-based index, so a[1] = v sets element 0.
		/// </summary>
		static int ListNewIndex(IntPtr L)
		{
			Lua l = Api(L);
			IList list = (IList)ToLua.ToObject(L, 1);
			Type t = list.GetType();
			Type element = t.IsArray ? t.GetElementType() : (t.IsGenericType ? t.GetGenericArguments()[0] : typeof(object));
			list[(int)LuaDLL.luaL_checknumber(L, 2) - 1] = ToLua.ChangeType(ToLua.ToAny(L, 3), element);
			return 0;
		}

		static int ListLen(IntPtr L)
		{
			Api(L).PushInteger(((IList)ToLua.ToObject(L, 1)).Count);
			return 1;
		}
	}
}

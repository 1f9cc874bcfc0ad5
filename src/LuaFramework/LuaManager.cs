using System.Collections.Generic;
using LuaInterface;

namespace LuaFramework {
	/// <summary>
	/// Owns the Lua state: search paths (the extracted lua folder, then any the host adds), the
	/// registered wraps, and calls into global Lua functions such as require and loadfile.
	/// </summary>
	public class LuaManager : Manager {
		/// <summary>
		/// Extra folders searched after Util.DataPath + "lua/" (set by the host before InitStart).
		/// </summary>
		public static List<string> extraSearchPaths = new List<string>();

		private LuaState lua;

		/// <summary>
		/// Creates the state on first use; later calls (a reload) keep it.
		/// </summary>
		public void InitStart() {
			if (lua != null) {
				return;
			}
			lua = new LuaState();
			lua.AddSearchPath(Util.DataPath + "lua/");
			foreach (string path in extraSearchPaths) {
				lua.AddSearchPath(path);
			}
			LuaBinder.Bind(lua);
		}

		/// <summary>
		/// Calls the global Lua function funcName; null while Lua is not started or no such function.
		/// </summary>
		public object[] CallFunction(string funcName, params object[] args) {
			if (lua == null) {
				return null;
			}
			LuaFunction func = lua.GetFunction(funcName);
			if (func == null) {
				return null;
			}
			object[] result = func.Call(args);
			func.Dispose();
			return result;
		}

		public void Close() {
			if (lua != null) {
				lua.Dispose();
				lua = null;
			}
		}

		void OnDestroy() {
			Close();
		}
	}
}

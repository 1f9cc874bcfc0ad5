/// <summary>
/// Exposes LaunchController to Lua through the LuaInterface binding. Register declares the class
/// with UnityEngine.MonoBehaviour as its base, then attaches one static callback per method, two
/// metamethods, and a getter/setter pair for each of five fields. Each callback reads its arguments
/// from the Lua stack, where the controller instance sits at index 1, checks their count and types,
/// forwards the call to the instance, and returns how many results it pushed. Exceptions inside a
/// try block become Lua errors through toluaL_exception instead of escaping into native code. No
/// state is kept here, and Lua can reach these private callbacks only after Register has run on a
/// state.
/// </summary>
public class LaunchControllerWrap
{
	public static void Register(LuaInterface.LuaState L)
	{
		// Every registration must sit between BeginClass and EndClass. The string keys are the
		// names Lua scripts call, so renaming a key changes the Lua-facing API without touching
		// the C# method.
		L.BeginClass(typeof(LaunchController), typeof(UnityEngine.MonoBehaviour));
		L.RegFunction("Initiate", new LuaInterface.LuaCSFunction(Initiate));
		L.RegFunction("LogDetail", new LuaInterface.LuaCSFunction(LogDetail));
		L.RegFunction("TryDeal", new LuaInterface.LuaCSFunction(TryDeal));
		L.RegFunction("TryConnectDeal", new LuaInterface.LuaCSFunction(TryConnectDeal));
		L.RegFunction("UpdateProgress", new LuaInterface.LuaCSFunction(UpdateProgress));
		L.RegFunction("StopProgessSequence", new LuaInterface.LuaCSFunction(StopProgessSequence));
		L.RegFunction("SimulationProgressBegin", new LuaInterface.LuaCSFunction(SimulationProgressBegin));
		L.RegFunction("SimulationProgressEnd", new LuaInterface.LuaCSFunction(SimulationProgressEnd));
		L.RegFunction("SetActiveDeal", new LuaInterface.LuaCSFunction(SetActiveDeal));
		L.RegFunction("ShowUI", new LuaInterface.LuaCSFunction(ShowUI));
		L.RegFunction("getShowDes", new LuaInterface.LuaCSFunction(getShowDes));
		L.RegFunction("getUpdateDes", new LuaInterface.LuaCSFunction(getUpdateDes));
		// __eq is Lua's equality metamethod, so == between two wrapped objects in Lua runs
		// op_Equality instead of comparing raw userdata.
		L.RegFunction("__eq", new LuaInterface.LuaCSFunction(op_Equality));
		// __tostring is used by Lua's tostring() and print on a wrapped controller.
		L.RegFunction("__tostring", new LuaInterface.LuaCSFunction(Lua_ToString));
		// Each RegVar pairs a getter with a setter, so Lua reads and assigns the field as
		// obj.detail. The same pattern follows for the other four fields.
		L.RegVar("detail", new LuaInterface.LuaCSFunction(get_detail), new LuaInterface.LuaCSFunction(set_detail));
		L.RegVar("progMsg", new LuaInterface.LuaCSFunction(get_progMsg), new LuaInterface.LuaCSFunction(set_progMsg));
		L.RegVar("progMax", new LuaInterface.LuaCSFunction(get_progMax), new LuaInterface.LuaCSFunction(set_progMax));
		L.RegVar("progCurr", new LuaInterface.LuaCSFunction(get_progCurr), new LuaInterface.LuaCSFunction(set_progCurr));
		L.RegVar("tryObj", new LuaInterface.LuaCSFunction(get_tryObj), new LuaInterface.LuaCSFunction(set_tryObj));
		L.EndClass();
	}

	/// <summary>
	/// MonoPInvokeCallback marks the static method as callable from native Lua code, which
	/// ahead-of-time compiled builds require. Every callback below carries it.
	/// </summary>
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int Initiate(System.IntPtr L)
	{
		try
		{
			// The count includes the instance, so four means self plus three arguments. Any other
			// count throws, and the catch turns that into a Lua error.
			LuaInterface.ToLua.CheckArgsCount(L, 4);
			// Lua's colon syntax, controller:Initiate(...), places the instance at index 1.
			// CheckObject fails the call when that value is not a LaunchController.
			LaunchController obj = (LaunchController)LuaInterface.ToLua.CheckObject(L, 1, typeof(LaunchController));
			System.String arg0 = LuaInterface.ToLua.CheckString(L, 2);
			// Lua numbers arrive as double, and the cast truncates toward zero, so 2.9 becomes 2
			// and -1.5 becomes -1.
			System.Int32 arg1 = (System.Int32)LuaInterface.LuaDLL.luaL_checknumber(L, 3);
			System.Int32 arg2 = (System.Int32)LuaInterface.LuaDLL.luaL_checknumber(L, 4);
			obj.Initiate(arg0, arg1, arg2);
			return 0;
		}
		catch (System.Exception e)
		{
			// The result returned here comes from toluaL_exception and is not a count of pushed
			// values.
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int LogDetail(System.IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 3);
			LaunchController obj = (LaunchController)LuaInterface.ToLua.CheckObject(L, 1, typeof(LaunchController));
			System.String arg0 = LuaInterface.ToLua.CheckString(L, 2);
			System.Boolean arg1 = LuaInterface.LuaDLL.luaL_checkboolean(L, 3);
			obj.LogDetail(arg0, arg1);
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int TryDeal(System.IntPtr L)
	{
		try
		{
			// A method without parameters still checks for one argument, because the instance slot
			// is counted.
			LuaInterface.ToLua.CheckArgsCount(L, 1);
			LaunchController obj = (LaunchController)LuaInterface.ToLua.CheckObject(L, 1, typeof(LaunchController));
			obj.TryDeal();
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int TryConnectDeal(System.IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 1);
			LaunchController obj = (LaunchController)LuaInterface.ToLua.CheckObject(L, 1, typeof(LaunchController));
			obj.TryConnectDeal();
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int UpdateProgress(System.IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 2);
			LaunchController obj = (LaunchController)LuaInterface.ToLua.CheckObject(L, 1, typeof(LaunchController));
			// The same truncation applies here: a progress value of 42.7 passed from Lua reaches
			// UpdateProgress as 42.
			System.Int32 arg0 = (System.Int32)LuaInterface.LuaDLL.luaL_checknumber(L, 2);
			obj.UpdateProgress(arg0);
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int StopProgessSequence(System.IntPtr L)
	{
		try
		{
			// StopProgessSequence is both the registered Lua key and the C# method name, so a Lua
			// caller must use this exact spelling.
			LuaInterface.ToLua.CheckArgsCount(L, 1);
			LaunchController obj = (LaunchController)LuaInterface.ToLua.CheckObject(L, 1, typeof(LaunchController));
			obj.StopProgessSequence();
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int SimulationProgressBegin(System.IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 2);
			LaunchController obj = (LaunchController)LuaInterface.ToLua.CheckObject(L, 1, typeof(LaunchController));
			// The value passed in is truncated to an integer before SimulationProgressBegin sees
			// it.
			System.Int32 arg0 = (System.Int32)LuaInterface.LuaDLL.luaL_checknumber(L, 2);
			obj.SimulationProgressBegin(arg0);
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int SimulationProgressEnd(System.IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 1);
			LaunchController obj = (LaunchController)LuaInterface.ToLua.CheckObject(L, 1, typeof(LaunchController));
			obj.SimulationProgressEnd();
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int SetActiveDeal(System.IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 2);
			LaunchController obj = (LaunchController)LuaInterface.ToLua.CheckObject(L, 1, typeof(LaunchController));
			// The flag must be a Lua boolean at index 2. It is checked before SetActiveDeal is
			// called, so a failed check leaves the controller untouched.
			System.Boolean arg0 = LuaInterface.LuaDLL.luaL_checkboolean(L, 2);
			obj.SetActiveDeal(arg0);
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int ShowUI(System.IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 1);
			LaunchController obj = (LaunchController)LuaInterface.ToLua.CheckObject(L, 1, typeof(LaunchController));
			obj.ShowUI();
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int getShowDes(System.IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 1);
			LaunchController obj = (LaunchController)LuaInterface.ToLua.CheckObject(L, 1, typeof(LaunchController));
			System.String o = obj.getShowDes();
			LuaInterface.LuaDLL.lua_pushstring(L, o);
			// Returning 1 tells Lua that the single string pushed above is the call's result.
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int getUpdateDes(System.IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 3);
			LaunchController obj = (LaunchController)LuaInterface.ToLua.CheckObject(L, 1, typeof(LaunchController));
			System.String arg0 = LuaInterface.ToLua.CheckString(L, 2);
			System.String arg1 = LuaInterface.ToLua.CheckString(L, 3);
			// Both strings are checked before the call, in stack order, so the first Lua argument
			// after self becomes arg0.
			System.String o = obj.getUpdateDes(arg0, arg1);
			LuaInterface.LuaDLL.lua_pushstring(L, o);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int op_Equality(System.IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 2);
			// ToObject is used instead of CheckObject so that either operand may be nil, which
			// arrives as null. A non-null value that is not a UnityEngine.Object makes the cast
			// throw, which becomes a Lua error.
			UnityEngine.Object arg0 = (UnityEngine.Object)LuaInterface.ToLua.ToObject(L, 1);
			UnityEngine.Object arg1 = (UnityEngine.Object)LuaInterface.ToLua.ToObject(L, 2);
			// This uses UnityEngine.Object's overloaded ==, which also treats a destroyed object
			// as equal to null, so the result can differ from a plain reference comparison.
			bool o = arg0 == arg1;
			LuaInterface.LuaDLL.lua_pushboolean(L, o);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int Lua_ToString(System.IntPtr L)
	{
		// There is no try block here. A null object yields nil instead of the text from ToString.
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

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int get_detail(System.IntPtr L)
	{
		// o is declared outside the try so the catch can tell whether the instance itself was nil.
		object o = null;

		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			// If index 1 held nil, this cast yields null and the field access on the next line
			// throws. If it held another type, the cast itself throws InvalidCastException.
			LaunchController obj = (LaunchController)o;
			UnityEngine.UI.Text ret = obj.detail;
			LuaInterface.ToLua.Push(L, ret);
			return 1;
		}
		catch (System.Exception e)
		{
			// When the instance was nil, the error carries the fixed message "attempt to index
			// detail on a nil value". Other failures keep the exception's own message.
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index detail on a nil value" : e.Message);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int get_progMsg(System.IntPtr L)
	{
		object o = null;

		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			LaunchController obj = (LaunchController)o;
			UnityEngine.UI.Text ret = obj.progMsg;
			// Getters push the field's current value and report one result. They do not check the
			// argument count.
			LuaInterface.ToLua.Push(L, ret);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index progMsg on a nil value" : e.Message);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int get_progMax(System.IntPtr L)
	{
		object o = null;

		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			LaunchController obj = (LaunchController)o;
			// progMax and progCurr are both RectTransform fields, handled with the same getter
			// pattern as the Text fields.
			UnityEngine.RectTransform ret = obj.progMax;
			LuaInterface.ToLua.Push(L, ret);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index progMax on a nil value" : e.Message);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int get_progCurr(System.IntPtr L)
	{
		object o = null;

		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			LaunchController obj = (LaunchController)o;
			UnityEngine.RectTransform ret = obj.progCurr;
			LuaInterface.ToLua.Push(L, ret);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index progCurr on a nil value" : e.Message);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int get_tryObj(System.IntPtr L)
	{
		object o = null;

		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			LaunchController obj = (LaunchController)o;
			// tryObj is a whole GameObject rather than a component, and is pushed the same way.
			UnityEngine.GameObject ret = obj.tryObj;
			LuaInterface.ToLua.Push(L, ret);
			return 1;
		}
		catch (System.Exception e)
		{
			// The same nil-instance message scheme applies, with the field name in the text.
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index tryObj on a nil value" : e.Message);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int set_detail(System.IntPtr L)
	{
		object o = null;

		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			LaunchController obj = (LaunchController)o;
			// The value at index 2 must be a UnityEngine.UI.Text before assignment. A value of
			// another type makes the call fail, and the field is then left unchanged.
			UnityEngine.UI.Text arg0 = (UnityEngine.UI.Text)LuaInterface.ToLua.CheckUnityObject(L, 2, typeof(UnityEngine.UI.Text));
			obj.detail = arg0;
			// A setter returns 0 because an assignment from Lua produces no results.
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index detail on a nil value" : e.Message);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int set_progMsg(System.IntPtr L)
	{
		object o = null;

		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			LaunchController obj = (LaunchController)o;
			UnityEngine.UI.Text arg0 = (UnityEngine.UI.Text)LuaInterface.ToLua.CheckUnityObject(L, 2, typeof(UnityEngine.UI.Text));
			obj.progMsg = arg0;
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index progMsg on a nil value" : e.Message);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int set_progMax(System.IntPtr L)
	{
		object o = null;

		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			LaunchController obj = (LaunchController)o;
			// RectTransform setters follow the same check-then-assign order, so a failed type
			// check never touches progMax.
			UnityEngine.RectTransform arg0 = (UnityEngine.RectTransform)LuaInterface.ToLua.CheckUnityObject(L, 2, typeof(UnityEngine.RectTransform));
			obj.progMax = arg0;
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index progMax on a nil value" : e.Message);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int set_progCurr(System.IntPtr L)
	{
		object o = null;

		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			LaunchController obj = (LaunchController)o;
			UnityEngine.RectTransform arg0 = (UnityEngine.RectTransform)LuaInterface.ToLua.CheckUnityObject(L, 2, typeof(UnityEngine.RectTransform));
			obj.progCurr = arg0;
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index progCurr on a nil value" : e.Message);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int set_tryObj(System.IntPtr L)
	{
		object o = null;

		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			LaunchController obj = (LaunchController)o;
			// Here index 2 must hold a GameObject instead of a component.
			UnityEngine.GameObject arg0 = (UnityEngine.GameObject)LuaInterface.ToLua.CheckUnityObject(L, 2, typeof(UnityEngine.GameObject));
			obj.tryObj = arg0;
			return 0;
		}
		catch (System.Exception e)
		{
			// As with the getters, a nil instance is reported with a fixed message that names the
			// field being assigned.
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index tryObj on a nil value" : e.Message);
		}
	}
}

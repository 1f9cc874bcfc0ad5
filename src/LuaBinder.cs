using LuaInterface;

/// <summary>
/// Registers every generated wrap with a LuaState (tolua's LuaBinder).
/// </summary>
public static class LuaBinder
{
	public static void Bind(LuaState L)
	{
		LaunchControllerWrap.Register(L);
		LuaFramework_GameManagerWrap.Register(L);
		LuaFramework_LuaBehaviourWrap.Register(L);
		CallLuaUtilWrap.Register(L);
	}
}

// Stand-in for the tolua# runtime (LuaInterface): LuaFunction, a Lua function called from C# under
// pcall; a Lua error comes back as a LuaException with the Lua message.
namespace LuaInterface
{
	public class LuaFunction : LuaBaseRef
	{
		internal LuaFunction(LuaState state, int reference) : base(state, reference)
		{
		}

		// Returns every value the function returned (nil → null, numbers as double, tables as LuaTable).
		public object[] Call(params object[] args)
		{
			return State.CallRef(this, args);
		}
	}
}

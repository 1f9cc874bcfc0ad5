// Stand-in for the tolua# runtime (LuaInterface): LuaTable, a Lua table read and written from C#
// (indexing honours metatables and runs under pcall; Length is the raw border, like #t).
using KeraLua;

namespace LuaInterface
{
	public class LuaTable : LuaBaseRef
	{
		internal LuaTable(LuaState state, int reference) : base(state, reference)
		{
		}

		public object this[string key]
		{
			get { return State.CallGet(this, key)[0]; }
			set { State.CallSet(this, key, value); }
		}

		public object this[int key]
		{
			get { return State.CallGet(this, key)[0]; }
			set { State.CallSet(this, key, value); }
		}

		public int Length
		{
			get {
				Lua l = State.Enter();
				l.RawGetInteger(LuaRegistry.Index, reference);
				int n = (int)l.RawLen(-1);
				l.Pop(1);
				return n;
			}
		}
	}
}

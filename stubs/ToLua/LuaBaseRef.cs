// Stand-in for the tolua# runtime (LuaInterface): LuaBaseRef, a registry reference to a Lua value
// held from C#. Released by Dispose, or later by the state when the finalizer ran.
using System;

namespace LuaInterface
{
	public abstract class LuaBaseRef : IDisposable
	{
		internal readonly int reference;
		internal LuaState luaState;

		internal LuaBaseRef(LuaState state, int reference)
		{
			luaState = state;
			this.reference = reference;
		}

		~LuaBaseRef()
		{
			if (luaState != null && !luaState.disposed) {
				luaState.deadRefs.Enqueue(reference);
			}
		}

		public void Dispose()
		{
			if (luaState != null) {
				luaState.Unref(reference);
				luaState = null;
			}
			GC.SuppressFinalize(this);
		}

		// False once disposed or once its LuaState is closed.
		public bool IsAlive
		{
			get { return luaState != null && !luaState.disposed; }
		}

		internal LuaState State
		{
			get {
				if (luaState == null) {
					throw new LuaException("the Lua reference was disposed");
				}
				return luaState;
			}
		}
	}
}

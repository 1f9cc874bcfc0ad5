namespace LuaFramework {
	/// <summary>
	/// Values the Java side hands over; mToken is the login token given back to Lua on reload.
	/// </summary>
	public class MessageJni {
		public static string mToken = string.Empty;
	}
}

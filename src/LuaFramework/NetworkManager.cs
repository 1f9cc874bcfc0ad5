namespace LuaFramework {
	/// <summary>
	/// 网络管理: the long-lived object that downloads run their coroutines on.
	/// </summary>
	public class NetworkManager : Manager {
	}
}

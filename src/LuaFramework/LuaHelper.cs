/*
 * Fetches the ResourceManager and NetworkManager from AppFacade.Instance, each looked up under a
 * string key matching its class name.
 */
namespace LuaFramework {
	public static class LuaHelper {
		public static ResourceManager GetResManager() {
			return AppFacade.Instance.GetManager<ResourceManager>("ResourceManager");
		}

		public static NetworkManager GetNetManager() {
			return AppFacade.Instance.GetManager<NetworkManager>("NetworkManager");
		}
	}
}

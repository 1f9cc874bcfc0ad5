using LuaFramework;

public class AppFacade : Facade {
	private static AppFacade _instance;

	public static AppFacade Instance {
		get {
			if (_instance == null) _instance = new AppFacade();
			return _instance;
		}
	}

	/// <summary>
	/// 启动框架: puts the managers on the "GameManager" object; GameManager last, so the others
	/// are there when it starts the launch.
	/// </summary>
	public void StartUp() {
		AddManager<LuaManager>("LuaManager");
		AddManager<ResourceManager>("ResourceManager");
		AddManager<NetworkManager>("NetworkManager");
		AddManager<GameManager>("GameManager");
	}
}

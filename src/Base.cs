/*
 * Gives scripts the facade and the Lua and resource managers, fetching each manager by name on
 * first use and keeping it.
 */
using LuaFramework;
using UnityEngine;

public class Base : MonoBehaviour {
	private LuaManager m_LuaMgr;
	private ResourceManager m_ResMgr;

	protected AppFacade facade {
		get { return AppFacade.Instance; }
	}

	protected LuaManager LuaManager {
		get {
			if (m_LuaMgr == null) m_LuaMgr = facade.GetManager<LuaManager>("LuaManager");
			return m_LuaMgr;
		}
	}

	protected ResourceManager ResManager {
		get {
			if (m_ResMgr == null) m_ResMgr = facade.GetManager<ResourceManager>("ResourceManager");
			return m_ResMgr;
		}
	}
}

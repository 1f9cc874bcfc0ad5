using System;
using UnityEngine;

namespace LuaFramework {
	/// <summary>
	/// 资源管理: no asset bundles here, the prefabs come from Resources under the bundle's path.
	/// </summary>
	public class ResourceManager : Manager {
		public void Initialize(string manifestName, Action initOK) {
			if (initOK != null) initOK();
		}

		/// <summary>
		/// abName is the bundle path, e.g. "effects/dun" with asset "dun-po1".
		/// </summary>
		public GameObject LoadPrefabSync(string abName, string assetName) {
			return Resources.Load(abName + "/" + assetName) as GameObject;
		}
	}
}

// Stand-in for UnityEngine.Component and UnityEngine.Behaviour (Unity engine): the owning GameObject, name
// passthrough, component lookups, enabled (OnEnable/OnDisable on MonoBehaviours).
using System;

namespace UnityEngine {
	public class Component : Object {
		[NonSerialized] internal GameObject go;

		public GameObject gameObject => go;
		public Transform transform => go?.transform;
		public override string name { get => go?.name; set => go.name = value; }

		public T GetComponent<T>() => go.GetComponent<T>();
		public Component GetComponent(string type) => go.GetComponent(type);
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
	}

	public class Behaviour : Component {
		bool m_Enabled = true;

		public bool enabled {
			get => m_Enabled;
			set {
				if (m_Enabled == value) return;
				m_Enabled = value;
				if (this is MonoBehaviour m && !destroyed && (object)go != null && go.activeInHierarchy) {
					if (value) m.Activate();
					else m.Disable();
				}
			}
		}

		public bool isActiveAndEnabled => m_Enabled && (object)go != null && go.activeInHierarchy;
	}
}

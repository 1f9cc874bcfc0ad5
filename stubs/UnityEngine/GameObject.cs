// Stand-in for UnityEngine.GameObject (Unity engine): name, tag, layer, active state, components, the scene
// registry (Find by path, by tag). Objects built by Resources are prefabs: not in the scene, no lifecycle calls.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public sealed class GameObject : Object {
		internal readonly List<Component> components = new List<Component>();
		internal bool scene, active = true;
		Transform tr;

		public GameObject(string name) : this(name, true) { }
		public GameObject(string name, params Type[] components) : this(name, true) {
			foreach (Type t in components) AddComponent(t);
		}

		internal GameObject(string name, bool inScene) {
			this.name = name;
			tr = new Transform();
			Attach(tr);
			if (inScene) EnterScene();
		}

		public Transform transform => tr;
		public GameObject gameObject => this;
		/// <summary>
		/// Any string is accepted as a tag here, unlike Unity, which throws when the tag is not
		/// defined.
		/// </summary>
		public string tag { get; set; } = "Untagged";
		/// <summary>
		/// Any int is kept here, unlike Unity, which accepts only layers 0 to 31.
		/// </summary>
		public int layer { get; set; }
		public bool activeSelf => active;
		public bool activeInHierarchy => scene && active && ((object)tr.p == null || tr.p.gameObject.activeInHierarchy);

		public void SetActive(bool value) {
			if (active != value) Engine.Activation(this, () => active = value);
		}

		internal void EnterScene() {
			scene = true;
			Engine.objects.Add(this);
			foreach (Component c in components) if (c is MonoBehaviour m) Engine.behaviours.Add(m);
		}

		internal void Attach(Component c) {
			c.go = this;
			components.Add(c);
			if (scene && c is MonoBehaviour m) Engine.behaviours.Add(m);
		}

		// Pre-order list of this object and every object below it.
		internal void Collect(List<GameObject> list) {
			list.Add(this);
			foreach (Transform k in tr.kids) k.gameObject.Collect(list);
		}

		internal void Activated() {
			foreach (Component c in components.ToArray())
				if (c is MonoBehaviour m && !m.destroyed && activeInHierarchy) m.Activate();
		}

		internal void Deactivated() {
			foreach (Component c in components.ToArray())
				if (c is MonoBehaviour m) {
					m.Disable();
					m.StopAllCoroutines();
				}
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

		public Component AddComponent(Type componentType) {
			if (typeof(Transform).IsAssignableFrom(componentType)) {
				if (componentType == typeof(RectTransform) && !(tr is RectTransform)) {
					RectTransform r = new RectTransform();
					r.CopyFrom(tr);
					components[0] = r;
					r.go = this;
					tr.destroyed = true;
					tr = r;
				}
				return tr;
			}
			Component c = (Component)Activator.CreateInstance(componentType, true);
			Attach(c);
			if (c is MonoBehaviour m && activeInHierarchy) m.Activate();
			return c;
		}

		public T GetComponent<T>() {
			foreach (Component c in components) if (c is T t) return t;
			return default;
		}
		public Component GetComponent(Type type) {
			foreach (Component c in components) if (type.IsInstanceOfType(c)) return c;
			return null;
		}
		public Component GetComponent(string type) {
			foreach (Component c in components) if (c.GetType().Name == type || c.GetType().FullName == type) return c;
			return null;
		}
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) {
			List<T> list = new List<T>();
			CollectComponents(list, includeInactive);
			return list.ToArray();
		}
		void CollectComponents<T>(List<T> list, bool includeInactive) {
			if (!active && !includeInactive) return;
			foreach (Component c in components) if (c is T t) list.Add(t);
			foreach (Transform k in tr.kids) k.gameObject.CollectComponents(list, includeInactive);
		}

		// Active scene object whose name and whose parents' names end the path ("/a/b": a must be a root).
		public static GameObject Find(string name) {
			string[] parts = name.Trim('/').Split('/');
			foreach (GameObject g in Engine.objects) {
				if (g.destroyed || g.name != parts[parts.Length - 1] || !g.activeInHierarchy) continue;
				Transform t = g.tr;
				int i = parts.Length - 2;
				for (; i >= 0; i--) {
					t = t.p;
					if ((object)t == null || t.name != parts[i]) break;
				}
				if (i < 0 && (!name.StartsWith("/") || (object)t.p == null)) return g;
			}
			return null;
		}

		/// <summary>
		/// A tag that is not defined gives null in this stub, unlike Unity, which throws.
		/// </summary>
		public static GameObject FindGameObjectWithTag(string tag) {
			foreach (GameObject g in Engine.objects) if (!g.destroyed && g.tag == tag && g.activeInHierarchy) return g;
			return null;
		}
	}
}

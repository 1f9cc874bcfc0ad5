// Stand-in for UnityEngine.Object (Unity engine): names, Unity's null semantics for destroyed
// objects, Destroy at the end of the frame, and Instantiate (deep copy of a GameObject tree with the references
// inside the tree remapped to the copies).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.Events;

namespace UnityEngine {
#pragma warning disable 660, 661
	public class Object {
		[NonSerialized] string m_name = "";
		[NonSerialized] internal bool destroyed;

		public virtual string name { get => m_name; set => m_name = value; }
		public override string ToString() => name + " (" + GetType().FullName + ")";

		static bool Dead(Object o) => (object)o == null || o.destroyed;
		public static bool operator ==(Object x, Object y) => Dead(x) || Dead(y) ? Dead(x) && Dead(y) : ReferenceEquals(x, y);
		public static bool operator !=(Object x, Object y) => !(x == y);
		public static implicit operator bool(Object exists) => !Dead(exists);

		public static void Destroy(Object obj) {
			if (!Dead(obj)) Engine.pendingDestroy.Add(obj);
		}
		/// <summary>
		/// Does nothing in this stub; in Unity it keeps the object alive when a new scene is
		/// loaded.
		/// </summary>
		public static void DontDestroyOnLoad(Object target) { }

		public static T[] FindObjectsOfType<T>() where T : Object {
			List<T> list = new List<T>();
			foreach (GameObject go in Engine.objects.ToArray()) {
				if (go.destroyed || !go.activeInHierarchy) continue;
				if (go is T g) list.Add(g);
				foreach (Component c in go.components) if (c is T t) list.Add(t);
			}
			return list.ToArray();
		}

		public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);

		public static Object Instantiate(Object original) {
			if (Dead(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject src = original as GameObject ?? (original as Component)?.gameObject;
			if (src == null) {
				Object o = (Object)original.MemberwiseClone();
				o.destroyed = false;
				o.name = original.name + "(Clone)";
				return o;
			}
			GameObject root = CloneTree(src, null, map);
			root.name = src.name + "(Clone)";
			root.transform.localPosition = src.transform.position;
			root.transform.localRotation = src.transform.rotation;
			foreach (KeyValuePair<Object, Object> kv in map)
				if (kv.Key is Component c && !(c is Transform)) CopyFields(c, kv.Value, map);
			List<GameObject> all = new List<GameObject>();
			root.Collect(all);
			foreach (GameObject g in all) g.EnterScene();
			foreach (GameObject g in all) if (g.activeInHierarchy) g.Activated();
			return map[original];
		}

		static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map) {
			GameObject g = new GameObject(src.name, false) { tag = src.tag, layer = src.layer };
			g.active = src.activeSelf;
			if (src.transform is RectTransform sr) {
				RectTransform r = (RectTransform)g.AddComponent(typeof(RectTransform));
				r.sizeDelta = sr.sizeDelta;
			}
			Transform t = g.transform;
			t.localPosition = src.transform.localPosition;
			t.localRotation = src.transform.localRotation;
			t.localScale = src.transform.localScale;
			map[src] = g;
			map[src.transform] = t;
			if ((object)parent != null) {
				t.p = parent;
				parent.kids.Add(t);
			}
			foreach (Component c in src.components) {
				if (c is Transform) continue;
				Component n = (Component)Activator.CreateInstance(c.GetType(), true);
				g.Attach(n);
				map[c] = n;
			}
			foreach (Transform k in src.transform.kids) CloneTree(k.gameObject, t, map);
			return g;
		}

		const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		// Every instance field below Object (the engine's own bookkeeping fields are [NonSerialized]); delegates
		// keep the copy's own (constructor) value, as Unity does not serialize them.
		static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth = 0) {
			for (Type t = from.GetType(); t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(Fields))
					if (!f.IsDefined(typeof(NonSerializedAttribute), false) && !typeof(Delegate).IsAssignableFrom(f.FieldType))
						f.SetValue(to, CloneValue(f.GetValue(from), map, depth));
		}

		static object CloneValue(object v, Dictionary<Object, Object> map, int depth) {
			switch (v) {
				case null: return null;
				case Object o: return map.TryGetValue(o, out Object m) ? m : o;
				case string: return v;
				// Every event field comes out as a new, empty event, so the clone loses even the
				// listeners saved with the original; Unity keeps those persistent listeners in the
				// clone and drops only the ones added from code.
				case UnityEventBase: return Activator.CreateInstance(v.GetType(), true);
				case Array a when a.Rank == 1: {
					Array c = (Array)a.Clone();
					if (!a.GetType().GetElementType().IsPrimitive)
						for (int i = 0; i < a.Length; i++) c.SetValue(CloneValue(a.GetValue(i), map, depth + 1), i);
					return c;
				}
				case IList l when v.GetType().IsGenericType: {
					IList c = (IList)Activator.CreateInstance(v.GetType());
					foreach (object e in l) c.Add(CloneValue(e, map, depth + 1));
					return c;
				}
				// Dictionaries are copied entry by entry, with keys shared and values cloned;
				// Unity does not serialize dictionaries, so its clone keeps whatever its own field
				// initializer or constructor set.
				case IDictionary d when v.GetType().IsGenericType: {
					IDictionary c = (IDictionary)Activator.CreateInstance(v.GetType());
					foreach (DictionaryEntry e in d) c[e.Key] = CloneValue(e.Value, map, depth + 1);
					return c;
				}
			}
			Type t = v.GetType();
			if (t.IsValueType || depth > 6 || t.IsArray || (t.Namespace ?? "").StartsWith("System")
				|| !(t.IsDefined(typeof(SerializableAttribute), false) || t.Assembly == typeof(Object).Assembly)) return v;
			object copy = RuntimeHelpers.GetUninitializedObject(t);
			CopyFields(v, copy, map, depth + 1);
			return copy;
		}
	}
#pragma warning restore 660, 661
}

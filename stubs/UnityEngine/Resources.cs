// Stand-in for UnityEngine.Resources (Unity engine): Load(path) builds, once per path, the placeholder prefab that
// <AppContext.BaseDirectory>/Resources/<path>.prefab.json describes, else a blank GameObject named after the path
// (missing art). Prefabs are not in the scene; Object.Instantiate copies them into it. Placeholder format:
//   {"name":"boss2","tag":"Untagged","layer":0,"active":true,"localPosition":[0,0,0],"localScale":[1,1,1],
//    "components":[{"type":"BloodBar","fields":{"_mask":"@mask","speed":2,"clips":["stand"],"size":[1,1,1]}}],
//    "children":[{"name":"mask"}]}
// "type" is a Component type's Name or FullName in any loaded assembly; "fields" sets fields (any visibility)
// or settable properties; "@a/b" refers to the object at that path below the root ("@" = the root) as a
// GameObject, Transform or the component of the member's type; JSON objects fill [Serializable] class values.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine {
	public static class Resources {
		internal static readonly Dictionary<string, GameObject> cache = new Dictionary<string, GameObject>();
		static Dictionary<string, Type> types = new Dictionary<string, Type>();
		const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		public static Object Load(string path) => Load(path, typeof(Object));
		public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

		static Object Load(string path, Type type) {
			if (!cache.TryGetValue(path, out GameObject go) || go == null) cache[path] = go = Build(path);
			if (typeof(Component).IsAssignableFrom(type)) return go.GetComponent(type);
			// Only prefabs come from here, so loading a texture, text or other asset type gives
			// null, where Unity would load that asset from the Resources folder.
			return type.IsInstanceOfType(go) ? go : null;
		}

		static GameObject Build(string path) {
			string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".prefab.json");
			// A GameObject load therefore never gives null here, while Unity's Resources.Load
			// gives null for a path with no asset behind it.
			if (!File.Exists(file)) return new GameObject(Path.GetFileName(path), false);
			using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file))) {
				List<(object, JsonElement)> fields = new List<(object, JsonElement)>();
				GameObject root = Node(doc.RootElement, null, Path.GetFileName(path), fields, path);
				foreach ((object target, JsonElement values) in fields) SetMembers(target, values, root.transform);
				return root;
			}
		}

		static GameObject Node(JsonElement e, Transform parent, string defaultName, List<(object, JsonElement)> fields, string path) {
			GameObject g = new GameObject(e.TryGetProperty("name", out JsonElement v) ? v.GetString() : defaultName, false);
			if (e.TryGetProperty("tag", out v)) g.tag = v.GetString();
			if (e.TryGetProperty("layer", out v)) g.layer = v.GetInt32();
			if (e.TryGetProperty("active", out v)) g.active = v.GetBoolean();
			if ((object)parent != null) g.transform.SetParent(parent, false);
			if (e.TryGetProperty("localPosition", out v)) g.transform.localPosition = (Vector3)Value(v, typeof(Vector3), null);
			if (e.TryGetProperty("localScale", out v)) g.transform.localScale = (Vector3)Value(v, typeof(Vector3), null);
			if (e.TryGetProperty("components", out v))
				foreach (JsonElement c in v.EnumerateArray()) {
					string name = c.GetProperty("type").GetString();
					Type t = FindType(name);
					if (t == null) {
						Debug.LogWarning("Resources " + path + ": no component type " + name);
						continue;
					}
					Component comp = g.AddComponent(t);
					if (c.TryGetProperty("fields", out JsonElement f)) fields.Add((comp, f));
				}
			if (e.TryGetProperty("children", out v))
				foreach (JsonElement c in v.EnumerateArray()) Node(c, g.transform, "GameObject", fields, path);
			return g;
		}

		static Type FindType(string name) {
			if (!types.ContainsKey(name))
				foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies()) {
					Type[] all;
					try {
						all = a.GetTypes();
					} catch (ReflectionTypeLoadException ex) {
						all = ex.Types;
					}
					foreach (Type t in all)
						if (t != null && typeof(Component).IsAssignableFrom(t)) {
							types.TryAdd(t.FullName, t);
							types.TryAdd(t.Name, t);
						}
				}
			return types.TryGetValue(name, out Type found) ? found : null;
		}

		static void SetMembers(object target, JsonElement values, Transform root) {
			foreach (JsonProperty p in values.EnumerateObject()) {
				try {
					MemberInfo m = null;
					for (Type t = target.GetType(); t != null && m == null; t = t.BaseType)
						m = (MemberInfo)t.GetField(p.Name, Members) ?? t.GetProperty(p.Name, Members);
					if (m is FieldInfo f) f.SetValue(target, Value(p.Value, f.FieldType, root));
					else if (m is PropertyInfo pi && pi.CanWrite) pi.SetValue(target, Value(p.Value, pi.PropertyType, root));
					else Debug.LogWarning("Resources: " + target.GetType().Name + " has no settable member " + p.Name);
				} catch (Exception e) {
					Debug.LogWarning("Resources: cannot set " + target.GetType().Name + "." + p.Name + ": " + e.Message);
				}
			}
		}

		static object Value(JsonElement v, Type t, Transform root) {
			switch (v.ValueKind) {
				case JsonValueKind.True:
				case JsonValueKind.False:
					return v.GetBoolean();
				case JsonValueKind.String:
					string s = v.GetString();
					if (s.StartsWith("@") && typeof(Object).IsAssignableFrom(t)) return Ref(s.Substring(1), t, root);
					return t.IsEnum ? Enum.Parse(t, s) : s;
				case JsonValueKind.Number:
					if (t.IsEnum) return Enum.ToObject(t, v.GetInt64());
					return Convert.ChangeType(v.GetDouble(), t == typeof(object) ? typeof(double) : t, CultureInfo.InvariantCulture);
				case JsonValueKind.Array:
					if (t == typeof(Vector2) || t == typeof(Vector3) || t == typeof(Color)) {
						float[] f = v.EnumerateArray().Select(x => x.GetSingle()).Concat(new float[] { 0, 0, 0 }).ToArray();
						if (t == typeof(Vector2)) return new Vector2(f[0], f[1]);
						if (t == typeof(Vector3)) return new Vector3(f[0], f[1], f[2]);
						return new Color(f[0], f[1], f[2], v.GetArrayLength() > 3 ? f[3] : 1);
					}
					Type et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
					List<object> items = v.EnumerateArray().Select(x => Value(x, et, root)).ToList();
					if (t.IsArray) {
						Array a = Array.CreateInstance(et, items.Count);
						for (int i = 0; i < items.Count; i++) a.SetValue(items[i], i);
						return a;
					}
					IList l = (IList)Activator.CreateInstance(t);
					foreach (object o in items) l.Add(o);
					return l;
				case JsonValueKind.Object:
					object obj = Activator.CreateInstance(t, true);
					SetMembers(obj, v, root);
					return obj;
			}
			return null;
		}

		static object Ref(string path, Type t, Transform root) {
			Transform tr = path.Length == 0 ? root : root.Find(path);
			if ((object)tr == null) throw new ArgumentException("no object at @" + path);
			if (t.IsAssignableFrom(typeof(GameObject))) return tr.gameObject;
			if (t.IsInstanceOfType(tr)) return tr;
			return tr.gameObject.GetComponent(t);
		}
	}
}

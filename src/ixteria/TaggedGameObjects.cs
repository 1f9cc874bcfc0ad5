using System.Collections.Generic;
using UnityEngine;

namespace ixteria
{
	/// <summary>
	/// Remembers the tagged scene objects while they are active, so they can still be found after
	/// they have been hidden (GameObject.FindGameObjectWithTag only sees active objects).
	/// </summary>
	public class TaggedGameObjects {
		private static Dictionary<string, GameObject> objects = new Dictionary<string, GameObject>();

		public static void StoreTaggedObjects() {
			objects.Clear();
			foreach (GameObject go in Object.FindObjectsOfType<GameObject>()) {
				if (go.tag != "Untagged" && !objects.ContainsKey(go.tag)) objects.Add(go.tag, go);
			}
		}

		/// <summary>
		/// The remembered object if it still exists, else the active one with that tag (remembered).
		/// </summary>
		public static GameObject FindGameObjectWithTag(string tag) {
			GameObject go;
			if (objects.TryGetValue(tag, out go) && go != null) return go;
			go = GameObject.FindGameObjectWithTag(tag);
			if (go != null) objects[tag] = go;
			return go;
		}
	}
}

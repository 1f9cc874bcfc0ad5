// Stand-in for small Unity engine types: SerializeField, ScriptableObject, UnityEngine.Events (UnityAction,
// UnityEvent), UnityEngine.EventSystems.UIBehaviour (base of the UI stand-ins) and
// UnityEngine.SceneManagement.SceneManager (records the scene asked for; nothing is unloaded).
using System;
using System.Collections.Generic;

namespace UnityEngine {
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }

	public class ScriptableObject : Object { }
}

namespace UnityEngine.Events {
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	public abstract class UnityEventBase {
		internal readonly List<Delegate> calls = new List<Delegate>();
		public void RemoveAllListeners() => calls.Clear();
	}

	public class UnityEvent : UnityEventBase {
		public void AddListener(UnityAction call) => calls.Add(call);
		public void RemoveListener(UnityAction call) => calls.Remove(call);
		public void Invoke() {
			foreach (Delegate d in calls.ToArray()) ((UnityAction)d)();
		}
	}

	public abstract class UnityEvent<T0> : UnityEventBase {
		public void AddListener(UnityAction<T0> call) => calls.Add(call);
		public void RemoveListener(UnityAction<T0> call) => calls.Remove(call);
		public void Invoke(T0 arg0) {
			foreach (Delegate d in calls.ToArray()) ((UnityAction<T0>)d)(arg0);
		}
	}
}

namespace UnityEngine.EventSystems {
	public abstract class UIBehaviour : MonoBehaviour {
		protected virtual void OnEnable() { }
		protected virtual void OnRectTransformDimensionsChange() { }
	}
}

namespace UnityEngine.SceneManagement {
	public class SceneManager {
		public static string loadedScene { get; private set; }

		/// <summary>
		/// Only the name is stored and logged, and no objects are unloaded or loaded, unlike Unity,
		/// which replaces the open scenes on the next frame.
		/// </summary>
		public static void LoadScene(string sceneName) {
			loadedScene = sceneName;
			Debug.Log("SceneManager.LoadScene: " + sceneName);
		}
	}
}

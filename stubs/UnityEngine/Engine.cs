// Stand-in for Unity's player loop (Unity engine) and UnityEngine.Time: the host calls Engine.Step/Run/RunUntil
// to run frames and Engine.Reset between tests. Frame order: Time, Start, FixedUpdate, Update,
// coroutines, LateUpdate, OnGUI, WaitForEndOfFrame coroutines, pending Destroy.
// Errors thrown by lifecycle messages and coroutines are printed as Unity does and kept in `Engine.errors`.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public static class Engine {
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> routines = new List<Coroutine>();
		internal static readonly List<Object> pendingDestroy = new List<Object>();
		public static readonly List<Exception> errors = new List<Exception>();

		public static void Step(float deltaTime = 1f / 60f) {
			Time.Advance(deltaTime);
			MonoBehaviour[] all = behaviours.ToArray();
			foreach (MonoBehaviour b in all)
				if (!b.started && b.awoken && !b.destroyed && b.isActiveAndEnabled) {
					b.started = true;
					b.Call(MonoBehaviour.Msg.Start);
				}
			// FixedUpdate runs exactly once per Step with the frame's deltaTime, unlike Unity,
			// which calls it zero or more times per frame at its fixed timestep.
			Phase(all, MonoBehaviour.Msg.FixedUpdate);
			Phase(all, MonoBehaviour.Msg.Update);
			Resume(false);
			Phase(all, MonoBehaviour.Msg.LateUpdate);
			Phase(all, MonoBehaviour.Msg.OnGUI);
			Resume(true);
			FlushDestroy();
		}

		public static void Run(float seconds, float deltaTime = 1f / 60f) {
			double end = Time.t + seconds - 1e-6;
			while (Time.t < end) Step(deltaTime);
		}

		public static bool RunUntil(Func<bool> done, float maxSeconds, float deltaTime = 1f / 60f) {
			double end = Time.t + maxSeconds - 1e-6;
			while (!done()) {
				if (Time.t >= end) return false;
				Step(deltaTime);
			}
			return true;
		}

		public static void Reset() {
			foreach (GameObject g in objects.ToArray()) DestroyNow(g);
			FlushDestroy();
			objects.Clear();
			behaviours.Clear();
			routines.Clear();
			pendingDestroy.Clear();
			errors.Clear();
			Time.Reset();
			PlayerPrefs.DeleteAll();
			Input.Reset();
			Resources.cache.Clear();
			Application.openedUrls.Clear();
			Application.quitRequested = false;
		}

		internal static void Report(Exception e) {
			errors.Add(e);
			Debug.LogException(e);
		}

		static void Phase(MonoBehaviour[] all, MonoBehaviour.Msg message) {
			foreach (MonoBehaviour b in all) if (b.started && !b.destroyed && b.isActiveAndEnabled) b.Call(message);
		}

		static void Resume(bool endOfFrame) {
			foreach (Coroutine c in routines.ToArray()) {
				MonoBehaviour o = c.owner;
				if (o.destroyed || ((object)o.go != null && !o.go.activeInHierarchy)) c.Stop();
				else if (c.Ready(endOfFrame)) c.Advance();
			}
		}

		static void FlushDestroy() {
			while (pendingDestroy.Count > 0) {
				Object[] list = pendingDestroy.ToArray();
				pendingDestroy.Clear();
				foreach (Object o in list) DestroyNow(o);
			}
		}

		// Runs `change` and sends Awake/OnEnable or OnDisable to the objects below root whose activeInHierarchy changed.
		internal static void Activation(GameObject root, Action change) {
			List<GameObject> list = new List<GameObject>();
			root.Collect(list);
			bool[] was = list.ConvertAll(g => g.activeInHierarchy).ToArray();
			change();
			for (int i = 0; i < list.Count; i++) {
				bool now = list[i].activeInHierarchy;
				if (now && !was[i]) list[i].Activated();
				else if (!now && was[i]) list[i].Deactivated();
			}
		}

		internal static void DestroyNow(Object o) {
			if ((object)o == null || o.destroyed) return;
			if (o is GameObject g) {
				List<GameObject> all = new List<GameObject>();
				g.Collect(all);
				foreach (GameObject x in all) {
					foreach (Component c in x.components.ToArray()) Teardown(c);
					x.destroyed = true;
				}
				Transform t = g.transform;
				t.p?.kids.Remove(t);
			} else if (o is Transform) {
				Debug.LogError("Destroying the transform component is not allowed.");
			} else if (o is Component c) {
				Teardown(c);
				c.gameObject?.components.Remove(c);
			} else {
				o.destroyed = true;
			}
			objects.RemoveAll(x => x.destroyed);
			behaviours.RemoveAll(b => b.destroyed);
		}

		static void Teardown(Component c) {
			if (c.destroyed) return;
			if (c is MonoBehaviour m) {
				m.Disable();
				m.StopAllCoroutines();
				if (m.awoken) m.Call(MonoBehaviour.Msg.OnDestroy);
			}
			c.destroyed = true;
		}
	}

	public static class Time {
		internal static double t;
		public static float time => (float)t;
		public static float deltaTime { get; private set; }
		/// <summary>
		/// This is the simulated clock, the same value as time, unlike Unity, where
		/// realtimeSinceStartup follows real elapsed time.
		/// </summary>
		public static float realtimeSinceStartup => (float)t;
		public static int frameCount { get; private set; }

		internal static void Advance(float dt) {
			t += dt;
			deltaTime = dt;
			frameCount++;
		}

		internal static void Reset() {
			t = 0;
			deltaTime = 0;
			frameCount = 0;
		}
	}
}

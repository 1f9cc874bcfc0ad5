// Stand-in for UnityEngine.MonoBehaviour and coroutines (Unity engine): the lifecycle messages found by name
// (Awake, OnEnable, Start, FixedUpdate, Update, LateUpdate, OnGUI, OnDisable, OnDestroy; an IEnumerator Start
// runs as a coroutine), StartCoroutine/StopAllCoroutines and the yield instructions.
// A coroutine may yield null (next frame), WaitForSeconds, WaitForEndOfFrame, a Coroutine or an IEnumerator
// (nested; waits until it finishes) or a CustomYieldInstruction (waits while keepWaiting is true).
// WWW (periphery) is yieldable by deriving from CustomYieldInstruction: `public override bool keepWaiting => !isDone;`.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
	public class MonoBehaviour : Behaviour {
		internal enum Msg { Awake, OnEnable, Start, FixedUpdate, Update, LateUpdate, OnGUI, OnDisable, OnDestroy }
		static readonly string[] messages = Enum.GetNames(typeof(Msg));
		static readonly Dictionary<Type, MethodInfo[]> methods = new Dictionary<Type, MethodInfo[]>();

		[NonSerialized] internal bool awoken, started, enableCalled;

		public static void print(object message) => Debug.Log(message);

		internal void Call(Msg message) {
			if (!methods.TryGetValue(GetType(), out MethodInfo[] found)) {
				found = new MethodInfo[messages.Length];
				for (int i = 0; i < messages.Length; i++)
					for (Type t = GetType(); found[i] == null && t != typeof(MonoBehaviour); t = t.BaseType)
						found[i] = t.GetMethod(messages[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
				methods[GetType()] = found;
			}
			if (found[(int)message] == null) return;
			try {
				if (found[(int)message].Invoke(this, BindingFlags.DoNotWrapExceptions, null, null, null) is IEnumerator e) StartCoroutine(e);
			} catch (Exception e) {
				Engine.Report(e);
			}
		}

		internal void Activate() {
			if (!awoken) {
				awoken = true;
				Call(Msg.Awake);
			}
			if (enabled && !enableCalled && !destroyed && go.activeInHierarchy) {
				enableCalled = true;
				Call(Msg.OnEnable);
			}
		}

		internal void Disable() {
			if (!enableCalled) return;
			enableCalled = false;
			Call(Msg.OnDisable);
		}

		public Coroutine StartCoroutine(IEnumerator routine) {
			if (routine == null) throw new NullReferenceException("routine is null");
			if ((object)go != null && !go.activeInHierarchy) {
				Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine { owner = this, routine = routine };
			Engine.routines.Add(c);
			c.Advance();
			return c;
		}

		public void StopAllCoroutines() {
			foreach (Coroutine c in Engine.routines.ToArray()) if ((object)c.owner == this) c.Stop();
		}
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction {
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public abstract class CustomYieldInstruction : IEnumerator {
		public abstract bool keepWaiting { get; }
		public object Current => null;
		public bool MoveNext() => keepWaiting;
		public void Reset() { }
	}

	public sealed class Coroutine : YieldInstruction {
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal object wait;
		internal int frame;
		internal double until;
		internal bool done;
		readonly List<Coroutine> waiters = new List<Coroutine>();

		internal Coroutine() { }

		internal void Stop() {
			done = true;
			Engine.routines.Remove(this);
		}

		// Whether the routine may go on in the coroutine phase of this frame (end of frame: WaitForEndOfFrame only).
		internal bool Ready(bool endOfFrame) {
			if (done || wait is Coroutine) return false;
			if (wait is WaitForEndOfFrame) return endOfFrame;
			if (endOfFrame || frame >= Time.frameCount) return false;
			if (wait is WaitForSeconds) return Time.t + 1e-5 >= until;
			if (wait is CustomYieldInstruction y) return !y.keepWaiting;
			return true;
		}

		// Runs the routine up to its next yield.
		internal void Advance() {
			while (!done) {
				bool more;
				try {
					more = routine.MoveNext();
				} catch (Exception e) {
					Engine.Report(e);
					more = false;
				}
				if (done) return;
				if (!more) {
					Stop();
					foreach (Coroutine w in waiters.ToArray()) if (w.wait == this) w.Advance();
					return;
				}
				wait = routine.Current;
				frame = Time.frameCount;
				if (wait is IEnumerator nested && !(wait is CustomYieldInstruction))
					wait = owner.StartCoroutine(nested);
				if (wait is Coroutine child) {
					if (!child.done) {
						child.waiters.Add(this);
						return;
					}
					continue;
				}
				if (wait is WaitForSeconds s) until = Time.t + s.seconds;
				return;
			}
		}
	}
}

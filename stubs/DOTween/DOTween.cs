// Stand-in for DG.Tweening.DOTween (DOTween plugin): creates sequences, kills tweens by target, and keeps the
// tween list that a hidden "[DOTween]" GameObject advances by Time.deltaTime in its Update.
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
	public class DOTween
	{
		public static Sequence Sequence()
		{
			return new Sequence();
		}

		public static int Kill(object targetOrId, bool complete = false)
		{
			return TweenManager.Kill(t => Equals(t.target, targetOrId), complete);
		}

		public static int KillAll(bool complete = false)
		{
			return TweenManager.Kill(t => true, complete);
		}
	}

	// The hidden driver object: one per run, re-created when destroyed; dropping it (Engine.Reset) drops every tween.
	internal sealed class DOTweenComponent : MonoBehaviour
	{
		void Update()
		{
			TweenManager.Update(Time.deltaTime);
		}

		void OnDestroy()
		{
			TweenManager.Destroyed(this);
		}
	}

	internal static class TweenManager
	{
		static readonly List<Tween> active = new List<Tween>();
		// New tweens wait here until the next driver update, so a callback may create tweens while tweens update.
		static readonly List<Tween> pending = new List<Tween>();
		static DOTweenComponent driver;

		internal static void Add(Tween t)
		{
			if (driver == null)
			{
				var go = new GameObject("[DOTween]");
				Object.DontDestroyOnLoad(go);
				driver = go.AddComponent<DOTweenComponent>();
			}
			pending.Add(t);
		}

		internal static void Update(float deltaTime)
		{
			active.AddRange(pending);
			pending.Clear();
			int count = active.Count;
			for (int i = 0; i < count && i < active.Count; i++)
			{
				Tween t = active[i];
				if (t.killed || t.sequenced) continue;
				if (t.target is Object o && o == null) t.MarkKilled();
				else t.Goto(t.Elapsed + deltaTime, true);
				if (t.completed) t.MarkKilled();
			}
			active.RemoveAll(t => t.killed || t.sequenced);
		}

		internal static int Kill(System.Predicate<Tween> match, bool complete)
		{
			var found = new List<Tween>();
			foreach (Tween t in active) if (!t.killed && !t.sequenced && match(t)) found.Add(t);
			foreach (Tween t in pending) if (!t.killed && !t.sequenced && match(t)) found.Add(t);
			foreach (Tween t in found) t.Kill(complete);
			return found.Count;
		}

		internal static void Destroyed(DOTweenComponent component)
		{
			if (!ReferenceEquals(component, driver)) return;
			foreach (Tween t in active) t.MarkKilled();
			foreach (Tween t in pending) t.MarkKilled();
			active.Clear();
			pending.Clear();
			driver = null;
		}
	}
}

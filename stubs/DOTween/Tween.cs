// Stand-in for DOTween's tween types (DG.Tweening.Tween, Tweener, Sequence, TweenCallback, Ease, PathType, PathMode,
// RotateMode): tweens play on a timeline of their own (delay, then loops of their duration, Restart loops),
// are advanced by the "[DOTween]" driver each frame and fire their callbacks in timeline order.
using System;
using System.Collections.Generic;

namespace DG.Tweening
{
	public delegate void TweenCallback();

	public enum Ease { Linear, InQuart, OutQuad }

	public enum PathType { Linear, CatmullRom }

	public enum PathMode { Full3D }

	public enum RotateMode { Fast }

	public abstract class Tween
	{
		internal const double Eps = 1e-5;
		internal object target;
		internal float delay;
		internal int loops = 1;
		internal Ease ease = Ease.OutQuad;
		internal TweenCallback onComplete;
		internal bool killed, completed, sequenced;
		bool started;
		double elapsed, loopPos;
		int doneLoops;

		internal Tween()
		{
			TweenManager.Add(this);
		}

		// Length of one loop.
		internal abstract double Duration { get; }
		// Captures start values when the tween first plays (after its delay).
		internal abstract void Startup();
		// Moves the playhead inside the current loop from 'from' to 'to' (to >= from).
		internal abstract void Render(double from, double to, bool callbacks);
		// Back to the start of a loop (Restart loops).
		internal abstract void Rewind();

		internal bool Infinite => loops < 0 && Duration > 0 && !sequenced;
		internal double FullLength => delay + Math.Max(1, loops) * Duration;
		internal double Elapsed => elapsed;

		// Plays the tween up to time t of its own timeline (delay included); t only grows.
		internal void Goto(double t, bool callbacks)
		{
			if (killed || completed) return;
			elapsed = t;
			if (t < delay - Eps) return;
			if (!started)
			{
				started = true;
				Startup();
			}
			double d = Duration, p = Math.Max(0, t - delay);
			if (double.IsPositiveInfinity(d))
			{
				// An endless loop is never passed: nothing after it plays, and the playhead stays finite.
				double end = Math.Max(loopPos, Math.Min(p, double.MaxValue));
				Render(loopPos, end, callbacks);
				loopPos = end;
				return;
			}
			while (!killed)
			{
				if (p < (doneLoops + 1) * d - Eps)
				{
					double to = Math.Max(loopPos, p - doneLoops * d);
					Render(loopPos, to, callbacks);
					loopPos = to;
					return;
				}
				Render(loopPos, d, callbacks);
				if (killed) return;
				doneLoops++;
				if (!Infinite && doneLoops >= Math.Max(1, loops))
				{
					completed = true;
					onComplete?.Invoke();
					return;
				}
				Rewind();
				loopPos = 0;
			}
		}

		// Back to the state before playing (start values stay captured), for a parent Sequence's next loop.
		internal void Reset()
		{
			if (started) Rewind();
			elapsed = loopPos = 0;
			doneLoops = 0;
			completed = false;
		}

		internal virtual void MarkKilled()
		{
			killed = true;
		}

		internal void Kill(bool complete)
		{
			if (killed) return;
			if (complete && !completed && !Infinite) Goto(FullLength, false);
			MarkKilled();
		}
	}

	public sealed class Tweener : Tween
	{
		readonly UnityEngine.Object owner;
		readonly double duration;
		readonly Func<Action<float>> startup;
		Action<float> setter;

		// startup captures the start value and returns the setter for an eased fraction (exactly 1 at the end).
		internal Tweener(UnityEngine.Object owner, float duration, Func<Action<float>> startup)
		{
			this.owner = owner;
			target = owner;
			this.duration = Math.Max(0, duration);
			this.startup = startup;
		}

		internal override double Duration => duration;

		internal override void Startup()
		{
			if (owner != null) setter = startup();
		}

		internal override void Render(double from, double to, bool callbacks)
		{
			if (setter == null || owner == null) return;
			setter(to >= duration ? 1f : EaseValue((float)(to / duration)));
		}

		internal override void Rewind()
		{
			if (setter != null && owner != null) setter(0f);
		}

		float EaseValue(float f)
		{
			switch (ease)
			{
				case Ease.Linear: return f;
				case Ease.InQuart: return f * f * f * f;
				default: return 1 - (1 - f) * (1 - f);
			}
		}
	}

	public sealed class Sequence : Tween
	{
		sealed class Item
		{
			public double start, length;
			public Tween tween;
			public TweenCallback callback;
			public bool done;
		}

		readonly List<Item> items = new List<Item>();
		double duration;

		internal override double Duration => duration;

		internal override void Startup()
		{
		}

		public Sequence Append(Tween t)
		{
			return Put(duration, t);
		}

		public Sequence AppendInterval(float interval)
		{
			duration += interval;
			return this;
		}

		public Sequence AppendCallback(TweenCallback callback)
		{
			return Add(new Item { start = duration, callback = callback });
		}

		public Sequence Insert(float atPosition, Tween t)
		{
			return Put(atPosition, t);
		}

		Sequence Put(double atPosition, Tween t)
		{
			t.sequenced = true;
			double length = t.FullLength;
			duration = Math.Max(duration, atPosition + length);
			return Add(new Item { start = atPosition, length = length, tween = t });
		}

		Sequence Add(Item item)
		{
			// Items stay sorted by start time; equal starts keep the order they were added in.
			int i = items.Count;
			while (i > 0 && items[i - 1].start > item.start) i--;
			items.Insert(i, item);
			return this;
		}

		internal override void Render(double from, double to, bool callbacks)
		{
			// Stop at every item boundary crossed so a big step plays the items in timeline order.
			var stops = new List<double>();
			foreach (Item it in items)
			{
				if (it.start > from && it.start < to) stops.Add(it.start);
				double end = it.start + it.length;
				if (it.tween != null && end > from && end < to) stops.Add(end);
			}
			stops.Sort();
			stops.Add(to);
			foreach (double s in stops)
			{
				for (int i = 0; i < items.Count; i++)
				{
					Item it = items[i];
					if (it.done || s < it.start - Eps) continue;
					if (it.callback != null)
					{
						it.done = true;
						if (callbacks) it.callback();
					}
					else
					{
						it.tween.Goto(Math.Min(s - it.start, it.length), callbacks);
						it.done = s >= it.start + it.length - Eps;
					}
					if (killed) return;
				}
			}
		}

		internal override void Rewind()
		{
			for (int i = items.Count - 1; i >= 0; i--)
			{
				items[i].done = false;
				items[i].tween?.Reset();
			}
		}

		internal override void MarkKilled()
		{
			base.MarkKilled();
			foreach (Item it in items) it.tween?.MarkKilled();
		}
	}
}

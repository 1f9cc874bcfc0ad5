// Stand-in for DOTween's extension methods (DG.Tweening.TweenSettingsExtensions, TweenExtensions, ShortcutExtensions,
// ShortcutExtensions46): settings chain on any tween; shortcuts tween a component's value from the value it has
// when the tween starts to the end value, setting exactly the end value when they complete.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
	public static class TweenSettingsExtensions
	{
		public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
		{
			t.onComplete = action;
			return t;
		}

		public static T SetDelay<T>(this T t, float delay) where T : Tween
		{
			t.delay = delay;
			return t;
		}

		public static T SetEase<T>(this T t, Ease ease) where T : Tween
		{
			t.ease = ease;
			return t;
		}

		// -1 loops forever; 0 counts as 1.
		public static T SetLoops<T>(this T t, int loops) where T : Tween
		{
			t.loops = loops < 0 ? -1 : Math.Max(1, loops);
			return t;
		}

		public static T SetTarget<T>(this T t, object target) where T : Tween
		{
			t.target = target;
			return t;
		}
	}

	public static class TweenExtensions
	{
		// complete = true first jumps to the end (skipping sequence callbacks) and fires OnComplete.
		public static void Kill(this Tween t, bool complete = false)
		{
			t.Kill(complete);
		}
	}

	public static class ShortcutExtensions
	{
		static float L(float a, float b, float f)
		{
			return f >= 1 ? b : a + (b - a) * f;
		}

		static Vector3 L(Vector3 a, Vector3 b, float f)
		{
			return f >= 1 ? b : new Vector3(L(a.x, b.x, f), L(a.y, b.y, f), L(a.z, b.z, f));
		}

		static Vector3 Scaled(Vector3 a, Vector3 v, float k)
		{
			return new Vector3(a.x + v.x * k, a.y + v.y * k, a.z + v.z * k);
		}

		internal static Tweener Fade(UnityEngine.Object target, Func<Color> get, Action<Color> set, float endValue, float duration)
		{
			return new Tweener(target, duration, () =>
			{
				float a = get().a;
				return f => { Color c = get(); c.a = L(a, endValue, f); set(c); };
			});
		}

		public static Tweener DOFade(this Material target, float endValue, float duration)
		{
			return Fade(target, () => target.color, c => target.color = c, endValue, duration);
		}

		public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration)
		{
			return Fade(target, () => target.color, c => target.color = c, endValue, duration);
		}

		public static int DOKill(this Component target, bool complete = false)
		{
			return DOTween.Kill(target, complete);
		}

		public static int DOKill(this Material target, bool complete = false)
		{
			return DOTween.Kill(target, complete);
		}

		// One arc per jump (height jumpPower, up and down as a parabola) while moving linearly to endValue.
		public static Sequence DOLocalJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration, bool snapping = false)
		{
			int jumps = Math.Max(1, numJumps);
			Sequence s = DOTween.Sequence().SetTarget(target);
			s.Append(new Tweener(target, duration, () =>
			{
				Vector3 a = target.localPosition;
				return f =>
				{
					float u = f * jumps % 1f;
					Vector3 p = L(a, endValue, f);
					if (f < 1) p.y += 4 * jumpPower * u * (1 - u);
					target.localPosition = p;
				};
			}).SetEase(Ease.Linear));
			return s;
		}

		/// <summary>
		/// snapping is ignored here and in every other shortcut that takes it, so values always
		/// move smoothly; in DOTween, snapping set to true rounds the tweened values to whole
		/// numbers.
		/// </summary>
		public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
		{
			return new Tweener(target, duration, () =>
			{
				Vector3 a = target.localPosition;
				return f => target.localPosition = L(a, endValue, f);
			});
		}

		public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
		{
			return new Tweener(target, duration, () =>
			{
				float a = target.localPosition.y;
				return f => { Vector3 p = target.localPosition; p.y = L(a, endValue, f); target.localPosition = p; };
			});
		}

		// The path starts at the position the target has when the tween starts, then runs through the points,
		// each stretch taking time in proportion to its length; CatmullRom curves through the points.
		public static Tweener DOLocalPath(this Transform target, Vector3[] path, float duration, PathType pathType = PathType.Linear, PathMode pathMode = PathMode.Full3D, int resolution = 10, Color? gizmoColor = null)
		{
			// resolution, pathMode and gizmoColor are ignored. Each stretch's share of the time
			// comes from the straight distance between its two points, even for CatmullRom,
			// whereas DOTween measures the length of the curve itself.
			return new Tweener(target, duration, () =>
			{
				var pts = new Vector3[path.Length + 1];
				pts[0] = target.localPosition;
				path.CopyTo(pts, 1);
				var cum = new float[pts.Length];
				for (int i = 1; i < pts.Length; i++) cum[i] = cum[i - 1] + Vector3.Distance(pts[i - 1], pts[i]);
				float total = cum[pts.Length - 1];
				return f =>
				{
					if (f >= 1 || total <= 0) { target.localPosition = pts[pts.Length - 1]; return; }
					float d = f * total;
					int i = 1;
					while (i < pts.Length - 1 && cum[i] < d) i++;
					float u = cum[i] > cum[i - 1] ? (d - cum[i - 1]) / (cum[i] - cum[i - 1]) : 1;
					if (pathType == PathType.Linear) { target.localPosition = L(pts[i - 1], pts[i], u); return; }
					Vector3 p0 = pts[Math.Max(0, i - 2)], p1 = pts[i - 1], p2 = pts[i], p3 = pts[Math.Min(pts.Length - 1, i + 1)];
					float u2 = u * u, u3 = u2 * u;
					Func<float, float, float, float, float> cr = (a, b, c, e) => 0.5f * (2 * b + (c - a) * u + (2 * a - 5 * b + 4 * c - e) * u2 + (3 * b - a - 3 * c + e) * u3);
					target.localPosition = new Vector3(cr(p0.x, p1.x, p2.x, p3.x), cr(p0.y, p1.y, p2.y, p3.y), cr(p0.z, p1.z, p2.z, p3.z));
				};
			});
		}

		// Fast: each axis turns the short way (at most 180 degrees) from the start angles.
		public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
		{
			return new Tweener(target, duration, () =>
			{
				Vector3 a = target.localEulerAngles;
				Func<float, float, float> near = (from, to) => from + ((to - from) % 360 + 540) % 360 - 180;
				Vector3 b = new Vector3(near(a.x, endValue.x), near(a.y, endValue.y), near(a.z, endValue.z));
				return f => target.localEulerAngles = f >= 1 ? endValue : L(a, b, f);
			});
		}

		public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
		{
			return new Tweener(target, duration, () =>
			{
				Vector3 a = target.position;
				return f => target.position = L(a, endValue, f);
			});
		}

		// Pushes out towards punch and springs back (the back swings scaled by elasticity), fading to the start.
		public static Tweener DOPunchPosition(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1, bool snapping = false)
		{
			return new Tweener(target, duration, () =>
			{
				Vector3 a = target.localPosition;
				return f =>
				{
					float k = f >= 1 ? 0 : (1 - f) * (float)Math.Sin(Math.PI * Math.Max(1, vibrato) * f);
					target.localPosition = Scaled(a, punch, k < 0 ? k * elasticity : k);
				};
			});
		}

		// Oscillates the scale around its start value by up to strength, vibrato half-swings, back to the start.
		public static Tweener DOShakeScale(this Transform target, float duration, Vector3 strength, int vibrato = 10, float randomness = 90, bool fadeOut = true)
		{
			// randomness is ignored, so the scale swings along strength the same way on every run;
			// DOTween picks random shake directions within randomness.
			return new Tweener(target, duration, () =>
			{
				Vector3 a = target.localScale;
				return f =>
				{
					float k = f >= 1 ? 0 : (fadeOut ? 1 - f : 1) * (float)Math.Sin(Math.PI * Math.Max(1, vibrato) * f);
					target.localScale = Scaled(a, strength, k);
				};
			});
		}

		public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
		{
			return new Tweener(target, duration, () =>
			{
				Vector3 a = target.localScale;
				return f => target.localScale = L(a, endValue, f);
			});
		}

		public static Tweener DOScale(this Transform target, float endValue, float duration)
		{
			return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
		}

		public static Tweener DOScaleX(this Transform target, float endValue, float duration)
		{
			return new Tweener(target, duration, () =>
			{
				float a = target.localScale.x;
				return f => { Vector3 s = target.localScale; s.x = L(a, endValue, f); target.localScale = s; };
			});
		}

		public static Tweener DOScaleY(this Transform target, float endValue, float duration)
		{
			return new Tweener(target, duration, () =>
			{
				float a = target.localScale.y;
				return f => { Vector3 s = target.localScale; s.y = L(a, endValue, f); target.localScale = s; };
			});
		}
	}

	public static class ShortcutExtensions46
	{
		public static Tweener DOFade(this Image target, float endValue, float duration)
		{
			return ShortcutExtensions.Fade(target, () => target.color, c => target.color = c, endValue, duration);
		}
	}
}

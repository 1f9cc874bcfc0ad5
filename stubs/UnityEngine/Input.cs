// Stand-in for UnityEngine.Input, Touch, TouchPhase and KeyCode (Unity engine): the host sets mouse, keys and touches;
// a press or release set between frames shows as Down/Up during the next frame only (compared through Time.frameCount).
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Only these two key codes exist here; their values are the same as Unity's.
	/// </summary>
	public enum KeyCode
	{
		Escape = 27, Mouse0 = 323
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	/// <summary>
	/// Only position and phase are kept here; Unity's Touch also carries fingerId, deltaPosition
	/// and more.
	/// </summary>
	public struct Touch
	{
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
		static readonly Dictionary<KeyCode, int> downFrame = new Dictionary<KeyCode, int>(), upFrame = new Dictionary<KeyCode, int>();
		static Touch[] _touches = new Touch[0];

		public static Vector3 mousePosition { get; private set; }
		public static Touch[] touches { get { return (Touch[])_touches.Clone(); } }
		public static bool GetMouseButton(int button) { return held.Contains(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonDown(int button) { return InFrame(downFrame, KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonUp(int button) { return InFrame(upFrame, KeyCode.Mouse0 + button); }
		public static bool GetKeyDown(KeyCode key) { return InFrame(downFrame, key); }

		// Host side.
		public static void SetMousePosition(Vector3 position) { mousePosition = position; }
		public static void SetMouseButton(int button, bool down) { SetKey(KeyCode.Mouse0 + button, down); }
		public static void SetTouches(params Touch[] touches) { _touches = touches ?? new Touch[0]; }

		public static void SetKey(KeyCode key, bool down)
		{
			if (down ? !held.Add(key) : !held.Remove(key)) return;
			(down ? downFrame : upFrame)[key] = Time.frameCount + 1;
		}

		internal static void Reset()
		{
			held.Clear(); downFrame.Clear(); upFrame.Clear();
			_touches = new Touch[0];
			mousePosition = Vector3.zero;
		}

		static bool InFrame(Dictionary<KeyCode, int> frames, KeyCode key) { int f; return frames.TryGetValue(key, out f) && f == Time.frameCount; }
	}
}

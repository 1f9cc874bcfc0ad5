// Stand-in for Unity's animation and effect components (Animation, AnimationState, Animator, ParticleSystem, AudioSource):
// they keep their state (clip playing and queued, speed, paused); nothing is animated or heard.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public sealed class Animation : Behaviour
	{
		const float ClipLength = 1f;
		public List<string> clips = new List<string>();
		string _clip;
		float _start;
		string[] _queue = new string[0];

		public bool Play(string animation)
		{
			if (!clips.Contains(animation)) return false;
			_clip = animation; _start = Time.time; _queue = new string[0];
			return true;
		}

		public AnimationState PlayQueued(string animation)
		{
			if (!clips.Contains(animation)) return null;
			if (!isPlaying) { _clip = animation; _start = Time.time; }
			else _queue = _queue.Append(animation).ToArray();
			return new AnimationState { name = animation };
		}

		public bool IsPlaying(string name) { return isPlaying && _clip == name; }

		// A clip plays for ClipLength seconds of game time, then the next queued one starts.
		public bool isPlaying
		{
			get
			{
				while (_clip != null && Time.time - _start >= ClipLength)
				{
					_start += ClipLength;
					_clip = _queue.FirstOrDefault();
					_queue = _queue.Skip(1).ToArray();
				}
				return _clip != null;
			}
		}
	}

	public sealed class AnimationState
	{
		public string name { get; internal set; }
	}

	public class Animator : Behaviour
	{
		public float speed { get; set; } = 1f;
	}

	public sealed class ParticleSystem : Component
	{
		// Particles are drawn by the renderer; there is nothing here to play or pause.
		public void Play() { }
		public void Pause() { }
	}

	public sealed class AudioSource : Behaviour { }
}

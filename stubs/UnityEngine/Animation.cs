// Stand-in for the Unity engine's animation, audio and particle components: they keep the values set on them and play nothing.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Animation : Behaviour, IEnumerable
	{
		readonly List<AnimationState> _states = new List<AnimationState>();

		public AnimationState this[string name] { get { return _states.Find(s => s.name == name); } }

		public IEnumerator GetEnumerator()
		{
			return _states.ToArray().GetEnumerator();
		}

		public bool Play()
		{
			return _states.Count > 0 && Play(_states[0].name);
		}

		public bool Play(string name)
		{
			AnimationState state = this[name];
			if (state == null)
				return false;
			foreach (AnimationState s in _states)
				s.playing = s == state;
			return true;
		}

		/// <summary>
		/// Switches at once here; Unity blends over fadeLength, 0.3 seconds by default.
		/// </summary>
		public void CrossFade(string name)
		{
			Play(name);
		}

		public void CrossFade(string name, float fadeLength)
		{
			Play(name);
		}

		public void Stop()
		{
			foreach (AnimationState s in _states)
				s.playing = false;
		}

		public void Stop(string name)
		{
			AnimationState state = this[name];
			if (state != null)
				state.playing = false;
		}
	}

	public class AnimationClip : Object
	{
		public float length { get; internal set; }
	}

	public class AnimationState
	{
		internal AnimationClip clip;
		internal bool playing;

		public string name { get; set; }
		public float speed { get; set; } = 1f;
		public float normalizedSpeed { get { return clip.length == 0f ? 0f : speed / clip.length; } set { speed = value * clip.length; } }
	}

	public class AudioSource : Behaviour
	{
		bool _playing;
		float _startedAt;

		public AudioClip clip { get; set; }
		public bool loop { get; set; }
		public bool mute { get; set; }
		public float volume { get; set; } = 1f;
		public float time { get; set; }
		public bool isPlaying { get { return _playing && clip != null && (loop || Time.realtimeSinceStartup - _startedAt < clip.length - time); } }

		public void Play()
		{
			_playing = true;
			_startedAt = Time.realtimeSinceStartup;
		}

		public void Stop()
		{
			_playing = false;
		}
	}

	public class AudioClip : Object
	{
		internal float length;
	}

	public class ParticleSystem : Component
	{
		public bool isPlaying { get; private set; }
		public bool enableEmission { get; set; } = true;

		public void Play()
		{
			isPlaying = true;
		}

		public void Stop()
		{
			isPlaying = false;
		}

		public void Clear()
		{
		}

		public bool IsAlive()
		{
			return isPlaying;
		}
	}
}

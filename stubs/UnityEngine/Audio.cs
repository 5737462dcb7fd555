// Stand-in for the engine's audio (not the engine's code): nothing sounds; a source is a clock that runs while it plays.
using System;
using System.Collections.Generic;

namespace UnityEngine
{

	public class AudioClip : Object
	{
		public float length;
		/// <summary>
		/// This stub takes the length in seconds, unlike Unity's AudioClip.Create, which takes a
		/// sample count, channels and frequency.
		/// </summary>
		public static AudioClip Create(string name, float length) { return new AudioClip { name = name, length = length }; }
	}

	public class AudioListener : Behaviour
	{
		public static float volume = 1f;
	}

	public class AudioSource : Behaviour
	{
		[NonSerialized] static readonly List<AudioSource> playing = new List<AudioSource>();

		public AudioClip clip;
		public float volume = 1f, pitch = 1f, minDistance = 1f, maxDistance = 500f;
		public bool loop;
		[NonSerialized] bool isOn, paused;
		[NonSerialized] float clock;

		public bool isPlaying { get { return isOn; } }
		public float time { get { return clock; } set { clock = value; } }

		public void Play()
		{
			if (clip == null) return;
			if (!paused) clock = 0;
			paused = false;
			isOn = true;
			if (!playing.Contains(this)) playing.Add(this);
		}

		public void Stop()
		{
			isOn = paused = false;
			clock = 0;
			playing.Remove(this);
		}

		public void Pause()
		{
			if (!isOn) return;
			isOn = false;
			paused = true;
			playing.Remove(this);
		}

		public static void PlayClipAtPoint(AudioClip clip, Vector3 position)
		{
			if (clip == null) return;
			var go = new GameObject("One shot audio");
			go.transform.position = position;
			var s = go.AddComponent<AudioSource>();
			s.clip = clip;
			s.Play();
			Destroy(go, clip.length);
		}

		public static void Advance(float dt)
		{
			for (int i = playing.Count - 1; i >= 0; i--)
			{
				AudioSource s = playing[i];
				if (s == null || s.clip == null || !s.enabled || !s.gameObject.activeInHierarchy) { s.Stop(); continue; }
				s.clock += dt * s.pitch;
				float len = s.clip.length;
				if (s.clock < len) continue;
				if (s.loop && len > 0) s.clock %= len;
				else s.Stop();
			}
		}
	}
}

// Stand-in for UnityEngine audio (engine replacement; silent): a source plays its clip for the clip's length, in real time, unless it loops.
using System;

namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length = 1f;
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		public bool loop;
		public bool playOnAwake = true;

		bool playing, paused;
		float time, oneShotLeft;

		public bool isPlaying { get { return !paused && ((playing && clip != null) || oneShotLeft > 0f); } }

		public void Play()
		{
			playing = clip != null;
			paused = false;
			time = 0f;
		}

		public void Pause() { paused = true; }

		public void UnPause() { paused = false; }

		public void Stop()
		{
			playing = paused = false;
			time = 0f;
			oneShotLeft = 0f;
		}

		/// <summary>
		/// In this stub only the clip's length is tracked, for isPlaying, and volumeScale is
		/// ignored, unlike Unity, which plays the clip at the volume scaled by it.
		/// </summary>
		public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
		{
			if (clip != null)
				oneShotLeft = Math.Max(oneShotLeft, clip.length);
		}

		void OnEnable()
		{
			if (playOnAwake && clip != null)
				Play();
		}

		void OnDisable() { Stop(); }

		void Update()
		{
			if (paused)
				return;
			float dt = Time.unscaledDeltaTime * Math.Abs(pitch);
			oneShotLeft = Math.Max(0f, oneShotLeft - dt);
			if (!playing || clip == null)
				return;
			time += dt;
			if (time < clip.length)
				return;
			if (loop && clip.length > 0f)
				time %= clip.length;
			else
				playing = false;
		}
	}
}

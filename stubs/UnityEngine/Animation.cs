// Stand-in for UnityEngine legacy Animation (engine replacement; no rendering): clips with a length, states by layer, queues, and clip events sent by name to the object's scripts.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

	public enum PlayMode { StopSameLayer = 0, StopAll = 4 }

	public enum QueueMode { CompleteOthers = 0, PlayNow = 2 }

	public class AnimationEvent
	{
		public string functionName = "";
		public float time;
	}

	public class AnimationClip : Object
	{
		/// <summary>
		/// Here length is a plain field that defaults to 1 second, whereas in Unity
		/// AnimationClip.length is read-only and comes from the clip's keyframes.
		/// </summary>
		public float length = 1f;
		readonly List<AnimationEvent> eventList = new List<AnimationEvent>();

		public AnimationEvent[] events { get { return eventList.ToArray(); } }

		public void AddEvent(AnimationEvent evt)
		{
			int i = eventList.Count;
			while (i > 0 && eventList[i - 1].time > evt.time)
				i--;
			eventList.Insert(i, evt);
		}
	}

	public class AnimationState
	{
		public string name;
		public AnimationClip clip;
		public float time;
		public float speed = 1f;
		public int layer;
		public WrapMode wrapMode = WrapMode.Default;
		public bool enabled;
		internal Animation owner;
		internal string queuedFrom;
		internal PlayMode queuedMode;
		internal bool fresh;

		public float length { get { return clip.length; } }

		public float normalizedTime
		{
			get { return clip.length > 0f ? time / clip.length : 0f; }
			set { time = value * clip.length; }
		}

		internal WrapMode Wrap { get { return wrapMode != WrapMode.Default ? wrapMode : owner.wrapMode != WrapMode.Default ? owner.wrapMode : WrapMode.Once; } }
	}

	public class Animation : Behaviour, IEnumerable
	{
		[SerializeField] List<AnimationClip> clips = new List<AnimationClip>();
		[SerializeField] List<string> clipNames = new List<string>();
		public AnimationClip clip;
		public bool playAutomatically = true;
		public WrapMode wrapMode = WrapMode.Default;

		List<AnimationState> states = new List<AnimationState>();
		readonly List<AnimationState> pending = new List<AnimationState>();

		public void AddClip(AnimationClip clip, string newName)
		{
			int i = clipNames.IndexOf(newName);
			if (i >= 0)
				clips[i] = clip;
			else
			{
				clips.Add(clip);
				clipNames.Add(newName);
			}
			AnimationState s = Find(newName);
			if (s != null)
				s.clip = clip;
		}

		public AnimationClip GetClip(string name)
		{
			int i = clipNames.IndexOf(name);
			return i >= 0 ? clips[i] : null;
		}

		// States are made on first use from the serialized clips (a copy made by Instantiate starts fresh).
		AnimationState Find(string name)
		{
			for (int i = 0; i < clips.Count; i++)
				if (!states.Exists(s => s.name == clipNames[i] && s.queuedFrom == null))
					states.Add(new AnimationState { name = clipNames[i], clip = clips[i], owner = this });
			return states.Find(s => s.name == name);
		}

		public AnimationState this[string name] { get { return Find(name); } }

		public IEnumerator GetEnumerator()
		{
			Find(null);
			return states.ToArray().GetEnumerator();
		}

		public bool isPlaying { get { return states.Exists(s => s.enabled); } }

		public bool IsPlaying(string name) { return states.Exists(s => s.enabled && (s.name == name || s.queuedFrom == name)); }

		public bool Play() { return Play(PlayMode.StopSameLayer); }

		public bool Play(PlayMode mode)
		{
			int i = clips.IndexOf(clip);
			return clip != null && Play(i >= 0 ? clipNames[i] : clip.name, mode);
		}

		public bool Play(string animation, PlayMode mode = PlayMode.StopSameLayer)
		{
			AnimationState s = Find(animation);
			if (s == null)
				return false;
			Begin(s, mode, true);
			return true;
		}

		/// <summary>
		/// In this stub fadeLength is ignored and the clip starts at once, the same as Play, unlike
		/// Unity, which blends it in over fadeLength seconds.
		/// </summary>
		public void CrossFade(string animation, float fadeLength = 0.3f, PlayMode mode = PlayMode.StopSameLayer) { Play(animation, mode); }

		// Plays a copy of the state after the states on its layer end, or now with PlayNow.
		public AnimationState CrossFadeQueued(string animation, float fadeLength = 0.3f, QueueMode queue = QueueMode.CompleteOthers, PlayMode mode = PlayMode.StopSameLayer)
		{
			AnimationState s = Find(animation);
			if (s == null)
				return null;
			AnimationState q = new AnimationState { name = animation + " - Queued Clone", clip = s.clip, speed = s.speed, layer = s.layer, wrapMode = s.wrapMode, owner = this, queuedFrom = animation, queuedMode = mode };
			states.Add(q);
			if (queue == QueueMode.PlayNow)
				Begin(q, mode, true);
			else
				pending.Add(q);
			return q;
		}

		void Begin(AnimationState s, PlayMode mode, bool dropQueued)
		{
			foreach (AnimationState o in states.ToArray())
				if (o != s && (mode == PlayMode.StopAll || o.layer == s.layer) && (dropQueued || !pending.Contains(o)))
					StopState(o);
			if (!s.enabled)
			{
				s.time = 0f;
				s.fresh = true;
			}
			s.enabled = true;
		}

		void StopState(AnimationState s)
		{
			s.enabled = false;
			s.time = 0f;
			pending.Remove(s);
			if (s.queuedFrom != null)
				states.Remove(s);
		}

		public void Stop()
		{
			foreach (AnimationState s in states.ToArray())
				StopState(s);
		}

		public void Stop(string name)
		{
			foreach (AnimationState s in states.ToArray())
				if (s.name == name || s.queuedFrom == name)
					StopState(s);
		}

		/// <summary>
		/// Has an empty body in this stub, so layer timing is left as it is, unlike Unity, which
		/// keeps the playback of all animations on the layer in step.
		/// </summary>
		public void SyncLayer(int layer) { }

		void OnEnable()
		{
			if (playAutomatically && clip != null)
				Play();
		}

		void Update()
		{
			foreach (AnimationState s in states.ToArray())
				if (s.enabled)
					Advance(s, Time.deltaTime * s.speed);
			foreach (AnimationState q in pending.ToArray())
				if (pending.Contains(q) && !states.Exists(s => s.enabled && s.layer == q.layer))
				{
					pending.Remove(q);
					Begin(q, q.queuedMode, false);
				}
		}

		// Moves a playing state on by dt and calls the events whose time it passes (each loop for Loop).
		void Advance(AnimationState s, float dt)
		{
			float len = s.length, from = s.fresh ? -1e-6f : s.time, to = s.time + dt;
			WrapMode wrap = s.Wrap;
			bool loops = wrap == WrapMode.Loop || wrap == WrapMode.PingPong;
			s.fresh = false;
			s.time = to;
			AnimationEvent[] events = s.clip.events;
			if (events.Length > 0 && len > 0f)
			{
				int k0 = loops ? Math.Max(0, (int)Math.Floor(from / len)) : 0;
				int k1 = loops ? Math.Min((int)Math.Floor(to / len), k0 + 1000) : 0;
				for (int k = k0; k <= k1; k++)
					foreach (AnimationEvent e in events)
					{
						float at = k * len + e.time;
						if (at > from && at <= to && (loops || at <= len))
						{
							gameObject.SendMessage(e.functionName, null, SendMessageOptions.DontRequireReceiver);
							if (!s.enabled || s.time != to)
								return;
						}
					}
			}
			if (!loops && wrap != WrapMode.ClampForever && to >= len)
				StopState(s);
		}
	}
}

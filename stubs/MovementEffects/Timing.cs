// Stand-in for MovementEffects.Timing (the More Effective Coroutines plugin): float-yielding coroutines stepped once a frame.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MovementEffects
{
	// A default handle names no coroutine, so killing it does nothing.
	public struct CoroutineHandle
	{
		internal readonly int id;

		internal CoroutineHandle(int id)
		{
			this.id = id;
		}
	}

	// A coroutine yields the scaled time (Time.time) at which it resumes: WaitForSeconds(s) gives
	// Time.time + s, and WaitForOneFrame resumes on the next frame. So a pause (timeScale 0) holds
	// WaitForSeconds while WaitForOneFrame loops still step. The first segment runs inside
	// RunCoroutine, and a coroutine is never stepped twice in one frame.
	public class Timing : MonoBehaviour
	{
		public const float WaitForOneFrame = float.NegativeInfinity;

		class Routine
		{
			public int id;
			public IEnumerator<float> body;
			public float resumeAt;
			public int frame;
			public bool dead;
		}

		static Timing instance;
		static int lastId;
		static readonly Dictionary<int, Routine> live = new Dictionary<int, Routine>();
		readonly List<Routine> routines = new List<Routine>();
		bool updating;

		public static Timing Instance
		{
			get
			{
				if (instance == null)
				{
					GameObject go = new GameObject("Timing");
					DontDestroyOnLoad(go);
					instance = go.AddComponent<Timing>();
				}
				return instance;
			}
		}

		public static float WaitForSeconds(float seconds)
		{
			return Time.time + seconds;
		}

		public static CoroutineHandle RunCoroutine(IEnumerator<float> coroutine)
		{
			return Instance.RunCoroutineOnInstance(coroutine);
		}

		public CoroutineHandle RunCoroutineOnInstance(IEnumerator<float> coroutine)
		{
			if (coroutine == null) return default(CoroutineHandle);
			Routine r = new Routine { id = ++lastId, body = coroutine };
			live[r.id] = r;
			routines.Add(r);
			Step(r);
			if (r.dead && !updating) routines.Remove(r);
			return new CoroutineHandle(r.id);
		}

		// Killing the running coroutine from inside it stops it at its current yield.
		public static void KillCoroutines(CoroutineHandle handle)
		{
			Routine r;
			if (live.TryGetValue(handle.id, out r)) Kill(r);
		}

		// All coroutines of the global instance, as MEC does (not those run on other instances).
		public static void KillCoroutines()
		{
			if (instance != null) instance.KillCoroutinesOnInstance();
		}

		public void KillCoroutinesOnInstance()
		{
			foreach (Routine r in routines) Kill(r);
			if (!updating) routines.Clear();
		}

		static void Kill(Routine r)
		{
			r.dead = true;
			live.Remove(r.id);
		}

		static void Step(Routine r)
		{
			r.frame = Time.frameCount;
			bool more;
			try
			{
				more = r.body.MoveNext();
			}
			catch (Exception e)
			{
				Debug.LogError(e);
				more = false;
			}
			if (r.dead) return;
			if (more) r.resumeAt = r.body.Current;
			else Kill(r);
		}

		void Update()
		{
			updating = true;
			float now = Time.time;
			int frame = Time.frameCount;
			// Coroutines started during this loop are appended and skipped: they already ran this frame.
			for (int i = 0; i < routines.Count; i++)
			{
				Routine r = routines[i];
				if (!r.dead && r.frame != frame && r.resumeAt <= now) Step(r);
			}
			updating = false;
			routines.RemoveAll(r => r.dead);
		}

		void OnDestroy()
		{
			foreach (Routine r in routines) Kill(r);
			routines.Clear();
		}
	}
}

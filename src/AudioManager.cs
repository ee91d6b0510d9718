/*
 * Keeps a fixed pool of AudioSources and a name-keyed clip cache, and plays music and sound
 * effects by name through them. Each play call checks the music or sound setting in GameData,
 * fetches the clip (loading and caching it on first use), claims a source with GetAudioSource, and
 * may queue an AudioEvent that describes a timed effect. Events live in activeAudioEvent and are
 * recycled through inactiveAudioEvent, and Update advances fade-in and fade-out events each frame
 * unless paused. Awake builds the pool and cache, so it must run before any play call, and Start
 * applies the saved volume.
 */
using UnityEngine;
using System.Collections.Generic;

public class AudioManager : Singleton<AudioManager>
{
	/// <summary>
	/// Its clip is loaded from the music folder in InitClip, while other names that are not
	/// preloaded are loaded from the sfx folder on first request.
	/// </summary>
	public static readonly string GAME_OVER = "gameover";
	public static readonly string BUTTON = "s_button";
	
	public static readonly string TANK = "s_tank";
	public static readonly string ROCKET = "s_rocket";
	
	public static readonly string BOOM = "s_boom";
	public static readonly string BURN = "s_burn";
	public static readonly string[] BUILDING = {"s_building", "s_elecboom", "s_conboom"};

	public static readonly string JUMP = "s_jump";
	public static readonly string ATTACK = "s_attack";
	/// <summary>
	/// Indexed by GameData.current in PlayerAnimation.PlayWalkSound; the first two entries name the
	/// same clip.
	/// </summary>
	public static readonly string[] WALK = {"s_2walk", "s_2walk", "s_4walk", "s_swing"};

	public static readonly string[] HOWL = {"s_kingkang1", "s_godzzila1", "s_horn1", "s_dragon1"};
	public static readonly string[] FURY = {"s_kingkang2", "s_godzzila2", "s_horn2", "s_dragon2"};
	
	public static readonly string GS_FIRE = "s_fireatk";
	public static readonly string DG_ICE = "s_iceatk";
	
	public enum AudioEventType
	{
		FadeOut,         // 代表 淡出并且停止声音
		FadeIn,          // 代表 淡入
		DelayIn,
		DelayOut,
		Clock,
		PitchOut,
		CycleOut
	}
	
	/// <summary>
	/// Pooled record of one timed effect, reused through GetAudioEvent. What the fields mean
	/// depends on type: for FadeIn currentTime counts up from 0 to time, for FadeOut it counts down
	/// to 0, and PitchOut keeps its start and end pitch in fadeIn and fadeOut.
	/// </summary>
	public class AudioEvent
	{
		public string name;
		public AudioSource targetSource;
		
		public float delay;
		public float fadeIn;
		public float fadeOut;
		public float time;
		public float currentTime;
		
		public AudioEventType type;
		
		public bool isLoop;
		public bool isMusic;
		
		public float volume = 1f;
	}
	
	public AudioClip[] preLoadClip;           // 预加载声音列表
	
	/// <summary>
	/// Built once in InitSource with maxAudio entries; mAudioSourceState runs parallel to it, one
	/// flag per source index.
	/// </summary>
	private List<AudioSource> mAudioSourceList = new List<AudioSource>();
	private List<bool> mAudioSourceState = new List<bool>();         // 存储暂停时 谁在播放
	
	/// <summary>
	/// Events being timed; finished or cancelled ones move to inactiveAudioEvent so that
	/// GetAudioEvent can reuse them instead of allocating.
	/// </summary>
	private List<AudioEvent> activeAudioEvent = new List<AudioEvent>();
	private List<AudioEvent> inactiveAudioEvent = new List<AudioEvent>();
	
	/// <summary>
	/// Clip cache keyed by name; preloaded clips use their asset name, so playing that name skips
	/// loading.
	/// </summary>
	private Dictionary<string, AudioClip> loadedAudioClipDict = new Dictionary<string, AudioClip>();

	private bool isPaused = false;
	/// <summary>
	/// Multiplier for every volume this class sets; SetVolumeScale only stores it, so sources
	/// already playing keep their volume until a fade step rewrites it.
	/// </summary>
	private float volumeScale = 1f;
	private int maxAudio = 10;              // 同时播放声音的个数

	protected override void Awake()
	{
		base.Awake();
		// maxAudio must be settled before InitSource, because GetAudioSource indexes the pool by
		// maxAudio - 1.
		if(Performance.IsLowPhone)
		{
			maxAudio = 3;
		}
		InitSource();
		InitClip();
	}

	private void InitSource()
	{
		// init source
		for(int i = 0; i < maxAudio; i++)
		{
			// Each source gets its own new GameObject named Audio_0, Audio_1 and so on;
			// playOnAwake is off, so a source only sounds when played.
			GameObject obj = new GameObject();
			obj.name = "Audio_" + i;
			AudioSource source = obj.AddComponent<AudioSource>();
			source.playOnAwake = false;
			
			this.mAudioSourceList.Add(source);
			this.mAudioSourceState.Add(false);
		}
	}
	
	private void InitClip()
	{
		// Loaded first, so a preloaded clip with the same name is skipped by the ContainsKey check
		// below instead of throwing on a duplicate key.
		AudioClip gameOver = Resources.Load("Audio/music/gameover") as AudioClip;
		this.loadedAudioClipDict.Add(GAME_OVER, gameOver);
		for(int i = 0; i < this.preLoadClip.Length; i++)
		{
			string clipName = this.preLoadClip[i].name;
			// Among preloaded clips that share a name, the first one wins.
			if (!loadedAudioClipDict.ContainsKey(clipName))
			{
				loadedAudioClipDict.Add(clipName, this.preLoadClip[i]);
			}
		}
	}

	private void Start()
	{
		// Play calls made before this Start still use the default scale of 1.
		this.SetVolumeScale(GameData.GetSoundVolume());
	}

	public void SetVolumeScale(float volumeScale)
	{
		this.volumeScale = volumeScale;
	}
	
	#region Source & Clip
	
	/// <summary>
	/// Scans the pool in order and returns the first idle source; for example, with sources 0 to 2
	/// busy and 3 idle it returns 3.
	/// </summary>
	public AudioSource GetAudioSource()
	{
		AudioSource source = null;
		int length = mAudioSourceList.Count;
		int i = 0;
		for (i = 0; i < length; i++)
		{
			if(!mAudioSourceList[i].isPlaying)
			{
				source = mAudioSourceList[i];
				break;
			}
		}
		// 如果所有的AudioSource都在使用 就使用列表中的最后一个对象
		if (source == null)
		{
			// With every source busy, the last one is cut off and reused, so a burst of sounds
			// keeps replacing that same source while the others finish.
			source = mAudioSourceList[maxAudio - 1];
			source.Stop();
		}
		// 如果此Source正在执行Delete Event 将它Cancel掉
		DeleteFadeOut(source);
		// Reset because PlaySoundOneShot may have left another pitch on this source.
		source.pitch = 1f;
		return source;
	}
	
	public AudioClip GetAudioClip(string audioName)
	{
		if (string.IsNullOrEmpty(audioName))
			return null;
		
		AudioClip clip = null;
		if (!loadedAudioClipDict.TryGetValue(audioName, out clip))
		{
			// A failed load is cached as null, so later calls with that name return null without
			// trying Resources.Load again.
			clip = LoadAsset(audioName);
			loadedAudioClipDict.Add(audioName, clip);
		}
		return clip;
	}
	
	private AudioClip LoadAsset(string assetName)
	{
		return Resources.Load("Audio/sfx/" + assetName) as AudioClip;
	}
	
	#endregion
	
	#region Play	
	
	/// <summary>
	/// The shorter overloads pass 0 for the missing fade and delay values, which skips those
	/// branches.
	/// </summary>
	public void PlayMusic(string audioName)
	{
		PlayMusic(audioName, false, 0, 0, 0);
	}
	
	public void PlayMusic(string audioName, bool isLoop)
	{
		PlayMusic(audioName, isLoop, 0, 0, 0);
	}
	
	public void PlayMusic(string audioName, bool isLoop, float fadeIn)
	{
		PlayMusic(audioName, isLoop, fadeIn, 0, 0);
	}
	
	public void PlayMusic(string audioName, bool isLoop, float fadeIn, float fadeOut)
	{
		PlayMusic(audioName, isLoop, fadeIn, fadeOut, 0);
	}
	
	public void PlayMusic(string audioName, bool isLoop, float fadeIn, float fadeOut, float delay)
	{
		// Returns before claiming a source when music is off, the name is empty or no clip is
		// found, so no playing sound is cut off.
		if (!GameData.GetMusic() || string.IsNullOrEmpty(audioName))
			return;
		
		AudioClip clip = this.GetAudioClip(audioName);
		if (clip == null)
			return;
		
		AudioSource source = this.GetAudioSource();
		source.clip = clip;
		// Music and sound share the one volumeScale.
		source.volume = volumeScale;
		source.loop = isLoop;
		
		// 如果设置延时
		if(delay > 0)
		{
			// A DelayIn event gets no target source, while the source above is already claimed but
			// not played; Update only handles FadeOut and FadeIn, so the delay does nothing yet.
			AudioEvent evt = this.GetAudioEvent();
			evt.delay = delay;
			evt.currentTime = delay;
			evt.name = audioName;
			evt.fadeIn = fadeIn;
			evt.fadeOut = fadeOut;
			evt.isMusic = true;
			evt.isLoop = isLoop;
			evt.type = AudioEventType.DelayIn;
			this.activeAudioEvent.Add(evt);
		}
		else
		{
			if(fadeIn > 0)
			{
				// 如果设置了Fade in
				source.volume = 0f;
				// The source starts silent and Update raises it; for example, fadeIn 2 reaches
				// half of volumeScale after 1 s.
				AudioEvent soundEvent = this.GetAudioEvent();
				soundEvent.delay = 0f;
				soundEvent.time = fadeIn;
				soundEvent.currentTime = 0f;
				soundEvent.type = AudioEventType.FadeIn;
				soundEvent.targetSource = source;
				soundEvent.isMusic = true;
				soundEvent.isLoop = isLoop;
				this.activeAudioEvent.Add(soundEvent);
			}
			// When both fades are set, two events target this source: FadeIn is added first and so
			// runs first each frame, and FadeOut only writes the volume during the clip's last
			// fadeOut seconds.
			if(fadeOut > 0)
			{
				// 如果设置了Fade out
				float length = clip.length;
				// Counts down the clip's length and fades over its last fadeOut seconds. Example: a
				// 10 s clip with fadeOut 3 plays 7 s at full volume, then falls linearly over 3 s.
				fadeOut = Mathf.Clamp(fadeOut, 0f, length);
				AudioEvent soundEvent = this.GetAudioEvent();
				soundEvent.delay = 0f;
				soundEvent.time = fadeOut;
				soundEvent.currentTime = length;
				soundEvent.type = AudioEventType.FadeOut;
				soundEvent.targetSource = source;
				soundEvent.isMusic = true;
				soundEvent.isLoop = isLoop;
				this.activeAudioEvent.Add(soundEvent);
			}
			source.Play();
		}
	}
	
	public void PlaySound(string audioName)
	{
		PlaySound(audioName, false, 0f, 0f, 0f);
	}
	
	public void PlaySound(string audioName, bool isLoop)
	{
		PlaySound(audioName, isLoop, 0f, 0f, 0f);
	}
	
	public void PlaySound(string audioName, float delay)
	{
		PlaySound(audioName, false, 0f, 0f, delay);
	}
	
	public void PlaySound(string audioName, float fadeIn, float fadeOut)
	{
		PlaySound(audioName, false, fadeIn, fadeOut, 0f);
	}

	/// <summary>
	/// The pitch stays on the source until GetAudioSource hands it out again and resets it to 1.
	/// </summary>
	public void PlaySoundOneShot(string audioName, float pitch, float volumeScale)
	{
		if (!GameData.GetSound() || string.IsNullOrEmpty(audioName))
			return;
		
		AudioClip clip = this.GetAudioClip(audioName);
		if (clip == null)
			return;
		
		AudioSource source = this.GetAudioSource();
		source.clip = clip;
		// The user's volume; PlayOneShot scales it by the volumeScale parameter.
		source.volume = this.volumeScale;
		source.loop = false;
		source.pitch = pitch;
		
		source.PlayOneShot(clip, volumeScale);
	}
	
	/// <summary>
	/// Same flow as the five-argument PlayMusic, but gated by GameData.GetSound and with isMusic
	/// false on its events.
	/// </summary>
	public void PlaySound(string audioName, bool isLoop, float fadeIn, float fadeOut, float delay)
	{
		if (!GameData.GetSound() || string.IsNullOrEmpty(audioName))
			return;
		
		AudioClip clip = this.GetAudioClip(audioName);
		if (clip == null)
			return;
		
		AudioSource source = this.GetAudioSource();
		source.clip = clip;
		source.volume = volumeScale;
		source.loop = isLoop;
		
		// 如果设置延时
		if(delay > 0)
		{
			// The DelayIn event holds the name and fade settings without a target source; only
			// StopAll, StopAll(float) and CancelDelay take it out of the active list.
			AudioEvent evt = this.GetAudioEvent();
			evt.delay = delay;
			evt.currentTime = delay;
			evt.name = audioName;
			evt.fadeIn = fadeIn;
			evt.fadeOut = fadeOut;
			evt.isMusic = false;
			evt.isLoop = isLoop;
			evt.type = AudioEventType.DelayIn;
			this.activeAudioEvent.Add(evt);
		}
		else
		{
			if(fadeIn > 0)
			{
				// 如果设置了Fade in
				source.volume = 0f;
				AudioEvent soundEvent = this.GetAudioEvent();
				soundEvent.delay = 0f;
				soundEvent.time = fadeIn;
				soundEvent.currentTime = 0f;
				soundEvent.type = AudioEventType.FadeIn;
				soundEvent.targetSource = source;
				soundEvent.isMusic = false;
				soundEvent.isLoop = isLoop;
				this.activeAudioEvent.Add(soundEvent);
			}
			if(fadeOut > 0)
			{
				// 如果设置了Fade out
				float length = clip.length;
				// Clamping caps the fade at the clip length: fadeOut 15 on a 10 s clip becomes 10,
				// so the fade spans the whole clip. Even with isLoop, the event stops the source
				// once one clip length has passed.
				fadeOut = Mathf.Clamp(fadeOut, 0f, length);
				AudioEvent soundEvent = this.GetAudioEvent();
				soundEvent.delay = 0f;
				soundEvent.time = fadeOut;
				soundEvent.currentTime = length;
				soundEvent.type = AudioEventType.FadeOut;
				soundEvent.targetSource = source;
				soundEvent.isMusic = false;
				soundEvent.isLoop = isLoop;
				this.activeAudioEvent.Add(soundEvent);
			}
			source.Play();
		}
	}
	
	#region audio event
	
	/// <summary>
	/// Takes the oldest recycled event when one exists; its fields keep the values from its last
	/// use, so callers set every field they rely on.
	/// </summary>
	public AudioEvent GetAudioEvent()
	{
		AudioEvent evt = null;
		if (inactiveAudioEvent.Count > 0)
		{
			evt = inactiveAudioEvent[0];
			inactiveAudioEvent.RemoveAt(0);
		}
		else
		{
			evt = new AudioEvent();
		}
		return evt;
	}
	// 如果有声音执行 fade out effect 将此effect cancel掉
	public void DeleteFadeOut(AudioSource source)
	{
		// 便利所有的Event 如果有执行此AudioSource的Event 执行remove操作
		// 因为此AudioSource已经要被使用 就不在执行此Event 必须remove 否则如果
		// 执行，将会打断此操作
		for (int i = 0; i < activeAudioEvent.Count; i++)
		{
			// 找到要删除的effcet
			if ((activeAudioEvent[i].type == AudioEventType.FadeOut) && (source == activeAudioEvent[i].targetSource))
			{
				// Only the first matching FadeOut is removed; FadeIn and other events aimed at the
				// same source stay active.
				inactiveAudioEvent.Add(activeAudioEvent[i]);
				activeAudioEvent.RemoveAt(i);
				break;
			}
		}
	}
	
	#endregion
	
	#endregion
	
	#region audio event
	/// <summary>
	/// Plays the clip in a loop and, when time is positive, adds a CycleOut event whose countdown
	/// is time minus fadeOut and whose time is fadeOut; for example, time 5 and fadeOut 1 give
	/// currentTime 4 and time 1. With time 0 or less, the clip loops until stopped.
	/// </summary>
	public void PlaySoundCycleOut(string audioName, float fadeOut, float time)
	{
		if (!GameData.GetSound() || string.IsNullOrEmpty(audioName))
			return;
		
		AudioClip clip = GetAudioClip(audioName);
		if (clip == null)
			return;
		
		AudioSource source = GetAudioSource();
		source.clip = clip;
		source.volume = this.volumeScale;
		source.loop = true;
		
		if(time > 0)
		{
			AudioEvent evt = this.GetAudioEvent();
			evt.currentTime = time - fadeOut;
			evt.fadeOut = fadeOut;
			evt.name = audioName;
			evt.time = fadeOut;
			evt.isMusic = false;
			evt.isLoop = true;
			evt.targetSource = source;
			evt.type = AudioEventType.CycleOut;
			this.activeAudioEvent.Add(evt);
		}
		source.Play();
	}
	
	/// <summary>
	/// Reuses the fade fields for pitch: fadeIn holds startPitch and fadeOut holds endPitch, with
	/// time as the span and currentTime starting at 0; the source itself starts at pitch 1 from
	/// GetAudioSource.
	/// </summary>
	public void PlaySoundAdjustPitch(string audioName, float startPitch, float endPitch, float time)
	{
		if (!GameData.GetSound() || string.IsNullOrEmpty(audioName))
			return;
		
		AudioClip clip = GetAudioClip(audioName);
		if (clip == null)
			return;
		
		AudioSource source = GetAudioSource();
		source.clip = clip;
		source.volume = this.volumeScale;
		source.loop = false;
		
		if(time > 0)
		{
			AudioEvent evt = GetAudioEvent();
			evt.time = time;
			evt.currentTime = 0;
			evt.name = audioName;
			evt.fadeIn = startPitch;
			evt.fadeOut = endPitch;
			evt.isMusic = false;
			evt.targetSource = source;
			evt.type = AudioEventType.PitchOut;
			activeAudioEvent.Add(evt);
		}
		source.Play();
	}

	/// <summary>
	/// Only records a Clock event, with currentTime set to delay; no clip is loaded, no source is
	/// claimed and the name is not checked for empty.
	/// </summary>
	public void PlayMusicClock(string audioName, float fadeIn, float fadeOut, float delay, float time)
	{
		if (!GameData.GetMusic())
			return;

		AudioEvent evt = GetAudioEvent();
		evt.time = time;
		evt.currentTime = delay;
		evt.fadeIn = fadeIn;
		evt.fadeOut = fadeOut;
		evt.type = AudioEventType.Clock;
		evt.name = audioName;
		evt.isMusic = true;
		evt.isLoop = false;
		this.activeAudioEvent.Add(evt);
	}
	
	#endregion
	
	#region stop & pause
	
	/// <summary>
	/// Only looping sources that are playing get flagged, so one-shot sounds are paused here but
	/// not resumed by Resume; isPaused also freezes every event timer in Update.
	/// </summary>
	public void Pause()
	{
		this.isPaused = true;
		for (int i = 0; i < mAudioSourceList.Count; i++)
		{
			// 此Source正在播放
			if (mAudioSourceList[i].isPlaying && mAudioSourceList[i].loop)
			{
				mAudioSourceState[i] = true;            // 保存状态
			}
			mAudioSourceList[i].Pause();
		}
	}
	
	/// <summary>
	/// Plays each flagged source and clears its flag; only Pause ever sets the flags.
	/// </summary>
	public void Resume()
	{
		isPaused = false;
		for (int i = 0; i < mAudioSourceState.Count; i++)
		{
			if (mAudioSourceState[i])
			{
				// 此Source停止了 播放
				mAudioSourceList[i].Play();
				mAudioSourceState[i] = false;
			}
		}
	}
	
	/// <summary>
	/// Stops every source at once and recycles all events, including pending delays and fades.
	/// </summary>
	public void StopAll()
	{
		for (int i = 0; i < mAudioSourceList.Count; i++)
		{
			mAudioSourceList[i].Stop();
		}
		for (int j = 0; j < activeAudioEvent.Count; j++)
		{
			AudioEvent soundEvent = activeAudioEvent[j];
			inactiveAudioEvent.Add(soundEvent);
		}
		activeAudioEvent.Clear();
	}
	
	/// <summary>
	/// Replaces all current events with one FadeOut per playing source, each starting at full
	/// remaining time, so volume falls from volumeScale to 0 over time seconds before Stop; for
	/// example, time 2 gives 0.75 of volumeScale after 0.5 s. With time 0, the first Update stops
	/// the source without dividing, since 0 &lt; 0 is false.
	/// </summary>
	public void StopAll(float time)
	{
		for (int i = 0; i < activeAudioEvent.Count; i++)
		{
			AudioEvent soundEvent = activeAudioEvent[i];
			inactiveAudioEvent.Add(soundEvent);
		}
		activeAudioEvent.Clear();
		for (int j = 0; j < mAudioSourceList.Count; j++)
		{
			if (mAudioSourceList[j].isPlaying)
			{
				AudioEvent soundEvent = this.GetAudioEvent();
				soundEvent.delay = 0f;
				soundEvent.time = time;
				soundEvent.currentTime = time;
				soundEvent.type = AudioEventType.FadeOut;
				soundEvent.targetSource = mAudioSourceList[j];
				this.activeAudioEvent.Add(soundEvent);
			}
		}
	}
	
	/// <summary>
	/// Stops only the first playing source whose clip has this name; the same clip on other sources
	/// keeps playing.
	/// </summary>
	public void Stop(string audioName)
	{
		for (int i = 0; i < mAudioSourceList.Count; i++)
		{
			if (mAudioSourceList[i].isPlaying && mAudioSourceList[i].clip.name.Equals(audioName))
			{
				mAudioSourceList[i].Stop();
				break;
			}
		}
	}
	
	public void Stop(string audioName,float fadeOut)
	{
		// A fade of zero or less falls back to stopping at once.
		if (fadeOut <= 0)
		{
			Stop(audioName);
			return;
		}
		for (int i = 0; i < mAudioSourceList.Count; i++)
		{
			if ((mAudioSourceList[i].isPlaying) && (mAudioSourceList[i].clip.name == audioName))
			{
				// Fades the first match from volumeScale to 0 over fadeOut seconds, with the same
				// math as StopAll(float).
				AudioEvent evt = GetAudioEvent();
				evt.name = audioName;
				evt.delay = 0f;
				evt.time = fadeOut;
				evt.currentTime = fadeOut;
				evt.type = AudioEventType.FadeOut;
				evt.targetSource = mAudioSourceList[i];
				activeAudioEvent.Add(evt);
				break;
			}
		}
	}

	public void CancelDelay()
	{
		// The index only advances when nothing was removed, so after a RemoveAt the next event,
		// now at index i, is still checked.
		int i = 0;
		while(i < activeAudioEvent.Count)
		{
			AudioEvent sEvent = activeAudioEvent[i];
			if(sEvent.type == AudioEventType.DelayIn)
			{
				activeAudioEvent.RemoveAt(i);
				inactiveAudioEvent.Add(sEvent);
			}
			else
			{
				i++;
			}
		}
	}
	
	#endregion
	
	#region internal update
	
	/// <summary>
	/// Events of other types are passed over each frame and leave the list only through StopAll,
	/// StopAll(float) or, for DelayIn, CancelDelay.
	/// </summary>
	private void Update()
	{
		// While paused, no event advances, so fades continue where they stopped after Resume.
		if(isPaused)
		{
			return;
		}
		if (activeAudioEvent.Count > 0)
		{
			for (int i = 0; i < activeAudioEvent.Count; i++)
			{
				if (activeAudioEvent[i].type == AudioEventType.FadeOut)
				{
					// Volume tracks remaining time over total time, and is left alone (to a fade in)
					// until the remaining time falls below it.
					if (activeAudioEvent[i].currentTime < activeAudioEvent[i].time)
						activeAudioEvent[i].targetSource.volume = Mathf.Clamp01(activeAudioEvent[i].currentTime / activeAudioEvent[i].time) * this.volumeScale;
					activeAudioEvent[i].currentTime -= Time.deltaTime;
					if (activeAudioEvent[i].currentTime <= 0)
					{
						// The source is stopped even when it loops, so a FadeOut always ends the
						// sound.
						activeAudioEvent[i].targetSource.Stop();
						AudioEvent soundEvent = activeAudioEvent[i];
						// Step back so the next event is still handled this frame.
						activeAudioEvent.RemoveAt(i--);
						inactiveAudioEvent.Add(soundEvent);
					}
				}
				else if (activeAudioEvent[i].type == AudioEventType.FadeIn)
				{
					// Volume rises with elapsed time over total time; the event ends at full volume.
					activeAudioEvent[i].currentTime += Time.deltaTime;
					// time is above 0 here, because callers only add FadeIn when fadeIn > 0.
					activeAudioEvent[i].targetSource.volume = Mathf.Clamp01(activeAudioEvent[i].currentTime / activeAudioEvent[i].time) * this.volumeScale;
					if (activeAudioEvent[i].currentTime >= activeAudioEvent[i].time)
					{
						inactiveAudioEvent.Add(activeAudioEvent[i]);
						activeAudioEvent.RemoveAt(i--);
					}
				}
			}
		}
	}
	
	#endregion
}

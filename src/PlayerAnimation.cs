/*
 * Drives the player model's Animation component for one of four character variants, chosen by
 * GameController.current (0 to 3). Init sets wrap modes, layers and speeds and attaches animation
 * events to clips by function name; the public methods then cross-fade to walk, idle, attack,
 * crit, fury or death. When playback reaches an event, Unity calls the named method here, which
 * forwards to the PlayerController, CharacterStatus or AudioManager singletons. Fury queues its
 * clips and schedules CheckFuryStatus after their total length as a fallback end to fury. Init
 * must run before any other call, since it sets mAnimation.
 */
using UnityEngine;
using MovementEffects;
using System.Collections;
using System.Collections.Generic;

public class PlayerAnimation : Singleton<PlayerAnimation>
{
	/// <summary>
	/// Variant index copied from GameController.current in Init; it picks the clip layers, events,
	/// crit clip and fury pattern.
	/// </summary>
	int current;
	private Animation mAnimation;
	private string walkAnim = "zou";
	private string idleAnim = "yuandi";
	private string idleLongAnim = "yuandi2";

	/// <summary>
	/// attackAnimIndex records which one was last cross-faded, and IsAtkFinished checks that one.
	/// </summary>
	private string[] attackAnim = new string[]{"gongji1","gongji2","gongji3"};
	private string[] skillAnim = new string[]{"jineng1","jineng2","jineng3"};
	/// <summary>
	/// Indexed by current: variant 0 uses the third skill clip as its crit, and variants 1 to 3
	/// share one clip, so setting critAnim[1] in Init covers all three.
	/// </summary>
	private string[] critAnim = new string[]{"jineng3", "baoji", "baoji","baoji"};
	private string deadAnim = "siwang";
	private string furyAnim = "bisha";

	private int attackAnimIndex = 0;

	/// <summary>
	/// AddFuryCount raises furyCount during fury, and ResetCountFuryStatus ends fury once it equals
	/// maxFuryCount, which Fury sets per variant.
	/// </summary>
	private int furyCount = 0;
	private int maxFuryCount = 2;

	public void Init()
	{
		this.current = GameController.current;
		this.attackAnimIndex = 0;
		this.mAnimation = base.GetComponent<Animation>();
		// Once is the default for every clip; only idle and walk loop, and SyncLayer(0) keeps the
		// layer 0 clips in step while they blend.
		this.mAnimation.wrapMode = WrapMode.Once;
		this.mAnimation[this.idleAnim].wrapMode = WrapMode.Loop;
		this.mAnimation[this.walkAnim].wrapMode = WrapMode.Loop;
		this.mAnimation.SyncLayer(0);
		// Higher layers override lower ones: idle-long 1, attack and crit 3, variant 0 skills 4,
		// fury 5 and death 6, so Dead wins over everything.
		this.mAnimation[this.idleLongAnim].layer = 1;
		if (this.current == 0)
		{
			this.mAnimation[skillAnim[0]].layer = 4;
			this.mAnimation[skillAnim[1]].layer = 4;
			this.mAnimation[skillAnim[2]].layer = 4;
		}
		else
		{
				// Variants 1 to 3 put the shared crit clip on the attack layer and a dedicated
				// fury clip above it.
				this.mAnimation[this.critAnim[1]].layer = 3;
				this.mAnimation[this.furyAnim].layer = 5;
		}



		// Only the first two attack clips are configured here; the third gets layer and speed only
		// for variants 2 and 3, the ones that play it.
		for (int i = 0; i < 2; i++) {
			this.mAnimation[this.attackAnim[i]].layer = 3;
			this.mAnimation[this.attackAnim[i]].speed = SkillManager.atkAnimSpeed[this.current];
		}

		if (this.current == 2 || this.current == 3) {
			this.mAnimation[this.attackAnim[2]].layer = 3;
			this.mAnimation[this.attackAnim[2]].speed = SkillManager.atkAnimSpeed[this.current];
			this.mAnimation[this.furyAnim].speed = SkillManager.furyAnimSpeed[this.current];
		}


		// ClampForever holds the last frame of the death clip instead of snapping back.
		this.mAnimation[this.deadAnim].wrapMode = WrapMode.ClampForever;
		this.mAnimation[this.deadAnim].layer = 6;
		
		// Each Init call appends these events to the clips rather than replacing them; Idle then
		// starts the looping idle.
		this.InitAnimEvent();
		this.Idle();
	}
	
	private void InitAnimEvent()
	{
		// Event times are seconds into each clip. For variant 0, the third skill clip adds a fury
		// count at 0 s and checks it at 1.133 s, and its Rotate30 at 0.667 s turns only while the
		// count is still below the maximum.
		switch(this.current)
		{
		case 0:
			this.AddEvent(this.walkAnim, "PlayWalkSound", 0.1f);
			this.AddEvent(this.walkAnim, "PlayWalkSound", 600f / 1000);
			this.AddEvent(this.skillAnim[0], "DisableMove", 0f);
			this.AddEvent(this.skillAnim[0], "Shake", 1.96667f);
			this.AddEvent(this.skillAnim[1], "EnableMove", 0f);
			this.AddEvent(this.skillAnim[1], "EnableMove", 0.533333f);
			this.AddEvent(this.skillAnim[1], "EnableMove", 1.033333f);
			this.AddEvent(this.skillAnim[2], "DisableMove", 0f);
			this.AddEvent(this.skillAnim[2], "AddFuryCount", 0f);
			this.AddEvent(this.skillAnim[2], "Shake", 0.63333f);
			this.AddEvent(this.skillAnim[0], "PlayCritFX", 1.96667f);
			this.AddEvent(this.skillAnim[2], "PlayCritFX", 0.66667f);
			this.AddEvent(this.skillAnim[2], "Rotate30", 0.66667f);
			this.AddEvent(this.skillAnim[2], "ResetCountFuryStatus", 1.133333f);
			break;
		case 1:
			this.AddEvent(this.walkAnim, "PlayWalkSound", 0.16666f);
			this.AddEvent(this.walkAnim, "PlayWalkSound", 0.76666f);
			// Low-end phones skip the attack effect event.
			if(!Performance.IsLowPhone)
			{
				this.AddEvent(this.attackAnim[0], "PlayAtkFX", 0.4f);
			}
			this.AddEvent(this.critAnim[1], "PlayCritFX", 0.5f);
			this.AddEvent(this.furyAnim, "DisableMove", 0f);
			this.AddEvent(this.furyAnim, "ResetFuryStatus", 3.13333f);
			break;
		case 2:
			this.AddEvent(this.walkAnim, "PlayWalkSound", 0.43333f);
			this.AddEvent(this.walkAnim, "PlayWalkSound", 0.93333f);
			this.AddEvent(this.critAnim[1], "PlayCritFX", 1.16667f);
			this.AddEvent(this.furyAnim, "EnableMove", 0f);
			this.AddEvent(this.furyAnim, "AddFuryCount", 0f);
			this.AddEvent(this.furyAnim, "ResetCountFuryStatus", 0.7f);
			break;
		case 3:
			this.AddEvent(this.walkAnim, "PlayWalkSound", 0.33333f);
			this.AddEvent(this.walkAnim, "PlayWalkSound", 1.56667f);
			this.AddEvent(this.critAnim[1], "PlayCritFX", 1.36667f);
			this.AddEvent(this.furyAnim, "EnableMove", 0f);
			this.AddEvent(this.furyAnim, "AddFuryCount", 0f);
			this.AddEvent(this.furyAnim, "ResetCountFuryStatus", 3.46667f);
			break;
		}
	}
	
	/// <summary>
	/// Looks the clip up by name on this Animation and adds the event at the given time; the clip
	/// must exist under that name.
	/// </summary>
	private void AddEvent(string clipName, string funcName, float time)
	{
		AnimationEvent animEvent = new AnimationEvent();
		animEvent.functionName = funcName;
		animEvent.time = time;
		AnimationClip clip = this.mAnimation.GetClip(clipName);
		clip.AddEvent(animEvent);
	}
	
	public void Dead()
	{
		// PlayMode.StopAll ends every other playing state.
		this.mAnimation.Play(this.deadAnim, PlayMode.StopAll);
	}
	
	/// <summary>
	/// Reapplies SkillManager's attack and fury speeds, which OnPauseGame(false) overwrites with 1,
	/// then cross-fades to idle over 0.3 s, stopping every layer.
	/// </summary>
	public void ResetData()
	{
		for (int i = 0; i < 2; i++) {
			this.mAnimation[attackAnim[i]].speed = SkillManager.atkAnimSpeed[this.current];
		}
		if (this.current == 2 || this.current == 3) {
			this.mAnimation[attackAnim[2]].speed = SkillManager.atkAnimSpeed[this.current];
			this.mAnimation[furyAnim].speed = SkillManager.furyAnimSpeed[this.current];
		}
		this.mAnimation.CrossFade(this.idleAnim, 0.3f, PlayMode.StopAll);
	}

	public void Idle()
	{
		this.mAnimation.CrossFade(this.idleAnim);
	}

	public void IdleLong()
	{
		this.mAnimation.CrossFade(this.idleLongAnim);
	}

	public void Run()
	{
		// Run and WalkNow stop all layers while fading into walk over 0.3 s; Walk uses CrossFade's
		// defaults, which also fade for 0.3 s but stop only clips on the same layer.
		this.mAnimation.CrossFade(this.walkAnim, 0.3f, PlayMode.StopAll);
	}

	public void Walk()
	{
		this.mAnimation.CrossFade(this.walkAnim);
	}

	public void WalkNow()
	{
		this.mAnimation.CrossFade(this.walkAnim, 0.3f, PlayMode.StopAll);
	}

	private void PlayWalkSound()
	{
		// Walk events make a sound only while the player is not attacking, and pick the clip by
		// GameData.current rather than this.current.
		if(Singleton<PlayerController>.Instance.IsNotAtk)
		{
			Singleton<AudioManager>.Instance.PlaySound(AudioManager.WALK[GameData.current]);
		}
	}

	public void Attack(bool isRandom)
	{
		// normal atk
		if (isRandom) {
			// Variant 0 picks attack 0 or 1 at random and variant 3 any of 0 to 2; variants 1 and
			// 2 keep the last index. For example, Random.value 0.7 gives index 0 for variant 0.
			int current = GameController.current;
			if (current == 0) {
				this.attackAnimIndex = Random.value > 0.5f ? 0 : 1; 
			} else if (current == 3) {
				this.attackAnimIndex = Random.Range(0, 3); 
			}
		}
		// execute
		else {
			this.attackAnimIndex = 0;
		}

		this.mAnimation.CrossFade(this.attackAnim[attackAnimIndex]);
	}

	public void Attack(int index)
	{
		// There is no range check; attackAnim has three entries, and for variants 0 and 1 only the
		// first two get a layer and speed.
		this.attackAnimIndex = index;
		this.mAnimation.CrossFade(this.attackAnim[attackAnimIndex]);
	}

	public void Crit()
	{
		this.mAnimation.CrossFade(this.critAnim[this.current]);
	}

	public bool IsAtkFinished()
	{
		// Counts as finished once the clip is 98% through, so the next action can start without
		// waiting for the last frames, or when the clip is no longer playing.
		return !this.mAnimation.IsPlaying(this.attackAnim[attackAnimIndex]) || this.mAnimation[this.attackAnim[attackAnimIndex]].normalizedTime >= 0.98f;
	}

	public bool IsCritFinished()
	{
		return !this.mAnimation.IsPlaying(this.critAnim[this.current]) || this.mAnimation[this.critAnim[this.current]].normalizedTime >= 0.98f;
	}

	public void Fury()
	{
		float time = 0f;
		switch(this.current)
		{
		case 0:
			this.furyCount = 0;
			// Random.Range with ints excludes the upper bound, so 2 or 3 rounds follow the opening
			// skill clip.
			this.maxFuryCount = Random.Range(2,4);
			this.mAnimation.CrossFadeQueued(skillAnim[0], 0.2f, QueueMode.PlayNow, PlayMode.StopAll);
			for (int i = 0; i < this.maxFuryCount; i++) 
			{
				this.mAnimation.CrossFadeQueued(skillAnim[1], 0.1f);
				this.mAnimation.CrossFadeQueued(skillAnim[1], 0.1f);
				this.mAnimation.CrossFadeQueued(skillAnim[2], 0.1f);
			}
			// The timer adds the opening clip, each round's two short clips and one closing clip,
			// one more closing-clip length and 0.3 s; for example, lengths 2, 0.5 and 1.2 with 2
			// rounds give 2 + 2.2 × 2 + 1.2 + 0.3 = 7.9 s.
			time = mAnimation[skillAnim[0]].length + (mAnimation[skillAnim[2]].length + mAnimation[skillAnim[1]].length*2f) * maxFuryCount + mAnimation[skillAnim[2]].length + 0.3f;
			Timing.RunCoroutine(MyAction.PluginDelay(time,CheckFuryStatus));
			break;
		case 1:
			this.mAnimation.CrossFade(this.furyAnim, 0.2f, PlayMode.StopAll);
			// This single clip's ResetFuryStatus event at 3.133 s normally ends fury, and the
			// timer serves as a fallback.
			Timing.RunCoroutine(MyAction.PluginDelay(this.mAnimation[this.furyAnim].length + 0.3f,CheckFuryStatus));
			break;
		case 2:
			this.furyCount = 0;
			this.maxFuryCount = 4;
			if(SkillManager.IsSkillUnlocked("Dex Lv52"))
			{
				this.maxFuryCount = 6;
			}
			this.mAnimation.CrossFadeQueued(this.furyAnim, 0.2f, QueueMode.PlayNow, PlayMode.StopAll);
			// Starts at 1 because the first play was queued with PlayNow above; maxFuryCount 4
			// gives four plays in total.
			for (int i = 1; i < this.maxFuryCount; i++) 
			{
				this.mAnimation.CrossFadeQueued(this.furyAnim, 0.1f);
			}
			time = this.mAnimation[this.furyAnim].length*this.maxFuryCount + 0.3f;
			Timing.RunCoroutine(MyAction.PluginDelay(time,CheckFuryStatus));
			break;
		case 3:
			this.furyCount = 0;
			this.maxFuryCount = 2;

			this.mAnimation.CrossFadeQueued(this.furyAnim, 0.2f, QueueMode.PlayNow, PlayMode.StopAll);
			this.mAnimation.CrossFadeQueued(this.furyAnim, 0.1f);
			// Two plays of the fury clip plus 0.3 s.
			time = mAnimation[furyAnim].length * 2f + 0.3f;
			Timing.RunCoroutine(MyAction.PluginDelay(time,CheckFuryStatus));
			break;
		}
	}

	public void Stop()
	{
		this.mAnimation.Stop();
	}

	private void EnableMove()
	{
		Singleton<PlayerController>.Instance.Move(true);
	}

	private void DisableMove()
	{
		Singleton<PlayerController>.Instance.Move(false);
	}

	public void Shake()
	{
		if (Singleton<CharacterStatus>.Instance.IsFury) {
			Singleton<PlayerController>.Instance.Shake();
		}
	}

	void AddFuryCount()
	{
		if (Singleton<CharacterStatus>.Instance.IsFury) {
			this.furyCount += 1;
		}
	}

	void ResetCountFuryStatus()
	{
		// The match must be exact: with maxFuryCount 3, the third counted fury clip ends fury at
		// its reset event, and earlier ones do nothing.
		if(this.furyCount == this.maxFuryCount)
		{
			this.ResetFuryStatus();
		}
	}

	private void ResetFuryStatus()
	{
		Singleton<PlayerController>.Instance.ResetFuryStatus();
	}

	public void CheckFuryStatus()
	{
		if (Singleton<CharacterStatus>.Instance.IsFury) {
			this.ResetFuryStatus();
		}
	}

	public void OnPauseGame(bool isPaused)
	{
		// Resuming sets every state's speed to 1, replacing the SkillManager speeds until
		// ResetData or Init sets them again.
		float speed = isPaused ? 0f : 1f;
		foreach (AnimationState state in this.mAnimation) {
			state.speed = speed;
		}
	}

	public void PlayCritFX()
	{
		Singleton<PlayerController>.Instance.PlayCritFX();
	}

	public void Rotate30()
	{
		// Skipped once furyCount has reached the maximum, so the last round of variant 0 does not
		// turn.
		if(Singleton<CharacterStatus>.Instance.IsFury && this.furyCount < this.maxFuryCount)
		{
			Timing.RunCoroutine(this.Rotate30Coroutine());
		}
	}

	IEnumerator<float> Rotate30Coroutine()
	{
		Transform instTrans = Singleton<PlayerController>.Instance.character;
		// Turns the character 30 degrees left or right about the vertical axis; the Euler target
		// also sets the other two angles to 0.
		int dir = (Random.value < 0.5f ? 1 : -1);
		Quaternion fromRot = instTrans.rotation;
		Quaternion toRot = Quaternion.Euler(0f, instTrans.eulerAngles.y + dir * 30f, 0f);
		// At speed 0.8, countTime reaches 1 after 1.25 s, and Quaternion.Lerp clamps the last
		// overshoot to the target.
		float speed = 0.8f;
		float countTime = 0f;
		while( countTime < 1f )
		{
			countTime += Time.deltaTime * speed;
			instTrans.rotation = Quaternion.Lerp(fromRot,toRot,countTime);
			yield return Timing.WaitForOneFrame;
		}
	}

	public void PlayAtkFX()
	{
		Singleton<PlayerController>.Instance.PlayAtkFX();
	}

	public void SpeedUpWalkAnim(bool state)
	{
		if(state)
		{
			// For example, fastScaler 5 makes the walk clip play at 1.5 times speed.
			mAnimation[walkAnim].speed = 1 + Singleton<PlayerController>.Instance.fastScaler / 10f;
		}
		else
		{
			mAnimation[walkAnim].speed = 1f;
		}
	}

	public void PlayGameOverAnim()
	{
		// Fury is reset before the idle-long clip replaces everything with a 0.1 s fade.
		Singleton<PlayerController>.Instance.ResetFuryStatus();
		this.mAnimation.CrossFade(this.idleLongAnim, 0.1f, PlayMode.StopAll);
	}

	public void OnApplicationQuit () 
	{
		mAnimation.Stop();
	}
}

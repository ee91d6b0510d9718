/*
 * Keeps the game-wide state that other managers read through static members: the pause flag, the
 * current and previous GameState, whether escape and pause are allowed, and which monster is
 * selected. Awake loads GameData first, so Start can read the saved camera mode, monster index and
 * per-monster levels. Start then spawns the saved monster's prefab, starts the online-time timer
 * and caps experience for monsters at their level limit. SetMonster swaps the spawned prefab and
 * banks the time played with the old monster through UpdateOnlineTime, which turns the accumulated
 * time into achievement progress.
 */
using UnityEngine;
using System;
using PreviewLabs;

public class GameController : Singleton<GameController>
{
	/// <summary>
	/// Copied from GameData in Start; SkyboxManager reads it every frame to decide whether its
	/// skybox follows the character.
	/// </summary>
	public static bool isTps = true;
	
	GameObject monster;
	
	/// <summary>
	/// Starts true, so ShadowManager and SkyboxManager hold still until SetState switches to
	/// Playing.
	/// </summary>
	static bool isPaused = true;
	
	static bool isEscapeEnable = true;
	
	static bool isPauseEnable = true;

	static GameState curState;
	static GameState prevState;
	
	/// <summary>
	/// Index of the monster left by the last successful SetMonster call; Start sets it to 0.
	/// </summary>
	public static int previous
	{
		get;
		private set;
	}
	
	/// <summary>
	/// Index into monsterName and the other four-entry per-monster tables; Start keeps it within 0
	/// to 3.
	/// </summary>
	public static int current
	{
		get;
		private set;
	}

	public static bool IsStageMode
	{
		get;
		set;
	}
	
	string MONSTER_INDEX = "mstind";
	
	public static readonly string[] monsterName = new string[]{ "King Kang", "Godzzila", "Phantom", "Frostina" };
	
	public static class Chapter
	{
		public const int ForestRocky = (int)ConstDefine.Monster.Robort, Glacier = (int)ConstDefine.Monster.Floor;
	}
	
	/// <summary>
	/// Init reads entry maxLevel[i] - 1 as the experience value to pin a capped monster at, so no
	/// maxLevel entry may exceed this table's 20 entries.
	/// </summary>
	public static readonly int[] levelExp = new int[]{
		0,
		200,
		600,
		1400,
		3000,
		8375,
		13875,
		21125,
		43000,
		60900,
		81000,
		104000,
		129000,
		156000,
		185000,
		216000,
		249000,
		284000,
		321000,
		360000
	};
	
	/// <summary>
	/// One level cap per monster index, in the same order as monsterName.
	/// </summary>
	public static readonly int[] maxLevel = new int[]{ 10, 12, 15, 20 };
	
	public static readonly int[,] evolutionLevel = new int[,]
	{
		{ 5, 20 },
		{ 6, 20 },
		{ 7, 20 },
		{ 8, 14 }
	};

	/// <summary>
	/// Sum of the timer's ElapsedTime divided by 60 over every UpdateOnlineTime call.
	/// ResetOnlineTime clears it on each monster switch, so it only covers the current monster.
	/// </summary>
	private static float onlineTimeSinceStartup = 0.0f;
	public static Timer onlineTimer = new Timer();


	public static bool IsPaused
	{
		get
		{
			return isPaused;
		}
	}
	
	public static GameState CurState
	{
		get
		{
			return curState;
		}
	}
	
	public static GameState PrevState
	{
		get
		{
			return prevState;
		}
	}

	public static bool IsEscapeEnable
	{
		get
		{
			return isEscapeEnable;
		}
	}
	
	public static void EnableEscape( bool state )
	{
		if( isEscapeEnable != state )
		{
			isEscapeEnable = state;
		}
	}

	public static bool IsPauseEnable
	{
		get
		{
			return isPauseEnable;
		}
	}
	
	public static void EnablePause( bool state )
	{
		if( isPauseEnable != state )
		{
			isPauseEnable = state;
		}
	}
	
	protected override void Awake()
	{
		base.Awake();

		GameData.LoadData();

		IsStageMode = true;
	}
	
	public void ResetData()
	{
		Singleton<TileManager>.Instance.ResetData();
		Singleton<CharacterStatus>.Instance.Init();
		Singleton<PlayerController>.Instance.ResetData();
		Singleton<VehicleManager>.Instance.ResetData();

		Singleton<CameraManager>.Instance.ResetData();
	}


	void Start()
	{
		isTps = GameData.isTps;
		curState = GameState.Paused;

		current = PreviewLabs.PlayerPrefs.GetInt( MONSTER_INDEX, 0 );
		// The saved index is used directly to index monsterName, so any value outside 0 to 3 falls
		// back to monster 0.
		if ( current < 0 || current > 3 )
		{
			current = 0;
		}
		
		previous = 0;

		GameData.current = current;
		monster = Instantiate( Resources.Load( "Character/" + monsterName[ current ] ) ) as GameObject;

		//// Reset timer
		onlineTimeSinceStartup = 0f;
		onlineTimer.StartTimer();

		Init();
	}

	void Init()
	{

		if (Performance.IsLowPhone)
		{
			SkillManager.speedScaler = 0.8f;
		}


		for ( int i = 0; i < 4; ++i )
		{
			SkillManager.UpdateMonsterData( i );

			// For example, monster 0 has cap 10; at level 10 or above, its exp is forced to
			// levelExp[9] = 60900 and saved only when it differs.
			if( GameData.level[ i ] >= maxLevel[ i ] )
			{
				int exp = levelExp[ maxLevel[ i ] - 1 ];
				if( GameData.exp[ i ] != exp )
				{
					GameData.exp[ i ] = exp;
					GameData.SetExp( i, exp );
				}
			}
		}

		SkillManager.Init();
	}

	public void SetMonster( int index )
	{
		// A switch happens only when the index changes and GameData does not report that monster
		// as locked; otherwise the call does nothing.
		if ( current != index && !GameData.GetLock( index ) )
		{
			Singleton<CameraManager>.Instance.ReparentCamera();

			if( !Performance.IsLowPhone )
				CharacterFXManager.Instance.Destroy();


			DestroyImmediate( monster );
			
			// previous must take the old index before current changes, so that UpdateOnlineTime
			// below credits the banked time to the monster being left; the counter is then cleared
			// for the new one.
			previous = current;
			current = index;
			
			GameData.current = current;
			
			
			PreviewLabs.PlayerPrefs.SetInt( MONSTER_INDEX, current );
			
			monster = Instantiate( Resources.Load( "Character/" + monsterName[ index ] ) ) as GameObject;

			// Online Achievement Progress
			UpdateOnlineTime(previous, true);	// saving progress
			ResetOnlineTime();
		}
	}

	public static void UpdateOnlineTime(int index, bool isSaving)
	{
		onlineTimer.EndTimer();
		onlineTimeSinceStartup += onlineTimer.ElapsedTime / 60f;

		// Find a unseen online achievement progress
		int progressIndex = -1;
		int dailyIndex = -1;
		
		// When several of the ten entries share a No value, the last one scanned wins.
		for (int i = 0; i < 10; i++)
		{
			if (GameData.achievementProgress[index][i].No == 0)
				progressIndex = i;
			else if (GameData.achievementProgress[index][i].No == 1)
				dailyIndex = i;
		}
		
		// Availability is judged from the stored progress before this call adds anything, so a
		// goal already at 1 is never rewritten.
		bool isAvailableProgress = GameData.achievementProgress[index][progressIndex].Progress < 1.0f;
		bool isAvailableDaily = GameData.achievementProgress[index][dailyIndex].Progress < 1.0f;
		
		// only count for unclaimed achievement progress
		if (isAvailableProgress)
		{
			// Count for the online time progress
			float prog = onlineTimeSinceStartup / UIAchievement.achievementThreshold[index][0, 0];
			if (prog > 1.0f)
				prog = 1.0f;
			
			// The value is written only when it is higher than the stored one. Because the
			// accumulator restarts on each monster switch, a short session never lowers saved
			// progress.
			if (prog > GameData.achievementProgress[index][progressIndex].Progress) { // progress increase
				if (prog >= 1f && !UIAchievementNotify.IsNotify && !GameData.achievementProgress[index][progressIndex].Claimed) 
					UIAchievementNotify.IsNotify = true;	// completed but not claimed
				if (isSaving) {
					GameData.SetAchievementProgress(index, progressIndex, prog);			// save progress
				} else {
					GameData.achievementProgress[index][progressIndex].Progress = prog;		// not saving, but update progress
				}
			}
		}
		
		if (isAvailableDaily)
		{
			// Count for daily online time progress
			float daily = onlineTimeSinceStartup / UIAchievement.achievementThreshold[index][1, 0] + GameData.lastDailyOnlineProgress[index];
			if (daily > 1.0f)
				daily = 1.0f;

			if (daily >= 1f && !UIAchievementNotify.IsNotify && !GameData.achievementProgress[index][dailyIndex].Claimed) 
				UIAchievementNotify.IsNotify = true;	// completed but not claimed

			// Save data
			if (isSaving) {
				GameData.lastDailyOnlineProgress[index] = daily;
				GameData.SetAchievementProgress(index, dailyIndex, daily);
			} else {
				GameData.achievementProgress[index][dailyIndex].Progress = daily;
			}
		}
		
		if (isAvailableProgress || isAvailableDaily)
			UIAchievement.RefreshSequence(index);

		// The timer was ended above and is restarted here, so the next call's ElapsedTime adds
		// only time after this point.
		onlineTimer.StartTimer();
	}

	private static void ResetOnlineTime()
	{
		onlineTimeSinceStartup = 0.0f;
	}

	public static void Pause( bool state )
	{
		if( isPaused != state )
		{
			isPaused = state;
		}
	}
	
	public static void SetState( GameState target )
	{
		if( curState != target )
		{
			// prevState changes only when the requested state differs from the current one;
			// calling with the same state leaves both untouched.
			prevState = curState;
			
			switch( target )
			{
			case GameState.Playing:
				curState = GameState.Playing;
				isPaused = false;
				break;
			case GameState.GameOver:
				curState = GameState.GameOver;
				isPaused = true;
				break;
			case GameState.Paused:
				curState = GameState.Paused;
				isPaused = true;
				break;
			}
		}
	}
	
	public static void SetTimeScale( float timeScale )
	{
		Time.timeScale = timeScale;
	}
}

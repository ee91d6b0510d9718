/*
 * Tracks two stage numbers, both 1-based: CurStage, the highest unlocked stage, and Current, the
 * stage being played. Init loads the StageInfo for Current from DataManager and builds a list of
 * up to three targets. Gameplay then calls SetTargetFinished once per destroyed target, and
 * finishing the last one starts GameOver. GameOver turns off input and guides, then runs a Timing
 * coroutine. The coroutine waits for any close-up guide or fury mode to end, pauses the game
 * through GameController, plays the end animation and, after two seconds, opens the game-over UI.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MovementEffects;

public class StageManager : Singleton<StageManager>
{
	public const int maxStage = 60;
	
	const int maxTarget = 3;
	
	int[] targetID = new int[ maxTarget ] { -1, -1, -1 };
	
	float[] targetHP = new float[ maxTarget ];

	bool[] targetState = new bool[ maxTarget ];	
	
	public StageInfo CurStageData
	{
		get;
		private set;
	}
	
	public int CurStage
	{
		get;
		private set;
	}
	
	public int Current
	{
		get;
		private set;
	}
	
	public int hostileLevel
	{
		get;
		private set;
	}
	
	public int targetCount
	{
		get;
		private set;
	}
	
	public int targetIndex
	{
		get;
		private set;
	}
	
	public bool IsAllTargetFinished
	{
		get;
		private set;
	}

	public static bool IsFirstGenerated = false;

	/// <summary>
	/// Both stage numbers start at the saved unlocked stage, so play resumes at the newest stage.
	/// </summary>
	void Start()
	{
		CurStage = GameData.curStage;		// get the latest stage #
		Current = CurStage;
	}

	public void Init()
	{
		Init( Current );
	}
	
	public void Init( int index )
	{
		if( index > maxStage )
		{
			index = maxStage;
		}
		
		Current = index;
		// Integer division gives steps of five per ten stages: stage 37 gives 37 / 10 * 5 = 15,
		// and stages 1 to 9 give 0.
		hostileLevel = Current / 10 * 5;

		Platform.FlurrySend("Level", "LevelStart", Current.ToString());
		// Stage numbers are 1-based, while the GameData arrays are 0-based, hence Current - 1.
		if (!GameData.stageEnter[Current - 1])
		{
			GameData.SetStageEnter(Current - 1);
			Platform.FlurrySend("Level", "LevelEnter", Current.ToString());
		}

		CurStageData = DataManager.stageDict[ Current ];
	
		IsAllTargetFinished = false;
		IsFirstGenerated = true;
		targetIndex = 0;
		targetCount = 0;

		TileManager.destroyedTargetNum = 0;
		
		// Target 1 is always added; targets 2 and 3 are added only when their IDs are 0 or higher,
		// so targetCount ends between 1 and 3.
		targetID[ targetCount ] = CurStageData.target1ID;
		targetHP[ targetCount ] = CurStageData.target1HP;
		targetState[ targetCount ] = false;
		++targetCount;
		
		if( CurStageData.target2ID >= 0 )
		{		
			targetID[ targetCount ] = CurStageData.target2ID;
			targetHP[ targetCount ] = CurStageData.target2HP;
			targetState[ targetCount ] = false;
			++targetCount;
		}
		
		if( CurStageData.target3ID >= 0 )
		{
			targetID[ targetCount ] = CurStageData.target3ID;
			targetHP[ targetCount ] = CurStageData.target3HP;
			targetState[ targetCount ] = false;
			++targetCount;
		}
	}
	
	public bool IsNotEnoughForUnlockNextStage()
	{
		if( Current == maxStage )
		{
			return false;
		}
		
		// Returns true only when the player is on or past the highest unlocked stage and that
		// stage is already cleared; at maxStage it always returns false.
		if( Current >= CurStage && GameData.stageState[ Current - 1 ] )
		{
			return true;
		}
		
		return false;
	}

	public void UpdateCurrent()
	{
		// Steps one stage forward, but never past CurStage: with CurStage 5, a Current of 4
		// becomes 5, while 5 stays 5.
		if( Current < CurStage )
		{
			++Current;	
		}
		
		if( Current > maxStage )
		{
			Current = maxStage;
		}
	}
	
	public bool UpdateStage()
	{		
		// Example: with CurStage 12 and stage 12 cleared, stage 13 unlocks only if stageStar is at
		// least stageDict[13].unlockStar; the new value is then saved.
		if( CurStage < maxStage && GameData.stageState[ CurStage - 1 ] )
		{
			int index = CurStage + 1;
			if( GameData.stageStar >= DataManager.stageDict[ index ].unlockStar )
			{
				CurStage = index;

				GameData.SetCurStage( CurStage );
				return true;
			}
		}
		
		return false;
	}
	
	public int GetTargetID( int index )
	{
		// Indexes at or above targetCount return -1 (-1.0f for HP), which also covers slots left
		// over from an earlier stage's larger target list.
		if( index < targetCount )
		{
			return targetID[ index ];
		}
		
		return -1;
	}
	
	public float GetTargetHp( int index )
	{
		if( index < targetCount )
		{
			return targetHP[ index ];
		}
		
		return -1.0f;
	}
	
	public float GetCurTargetHp()
	{
		return GetTargetHp( targetIndex );
	}

	public int GetCurTargetID()
	{
		return GetTargetID( targetIndex );
	}
	
	public int GetNextTarget()
	{
		if( IsAllTargetFinished )
		{
			return -1;
		}
		
		// Returns -1 when the target at targetIndex is already marked finished.
		if( !targetState[ targetIndex ] )
		{
			return targetID[ targetIndex ];
		}
		
		return -1;
	}

	public void SetTargetFinished()
	{		
		if( !IsAllTargetFinished )
		{
			targetState[ targetIndex ] = true;
			++targetIndex;

			TileManager.destroyedTargetNum = 0;
			IsFirstGenerated = true;
				
			// targetIndex passes the last valid slot here, and the IsAllTargetFinished flag stops
			// GetNextTarget and later calls from using it.
			if( targetIndex >= targetCount )
			{
				IsAllTargetFinished = true;

				GameOver();			// need to call after all targets are destroyed
			}
		}
	}
		
	void GameOver()
	{
		UIGuideManager.EnableGuide(false);
		GameController.EnablePause(false);
		Singleton<CharacterStatus>.Instance.isInvincible = true;
		Singleton<InputManager>.Instance.DisableControl();
		Singleton<InputManager>.Instance.DisableJoystick();
		Singleton<InputManager>.Instance.ResetNGUIJoystick();
		if( !Performance.IsLowPhone )
			Singleton<TileManager>.Instance.DespawnTurret();
		
		// In fury mode, the end sequence waits for fury to finish and adds the fourth-node guide
		// before the game-over UI.
		if (!Singleton<CharacterStatus>.Instance.IsFury)
			Timing.RunCoroutine( GameOverCoroutineForGuide() );
		else Timing.RunCoroutine( GameOverCoroutineForFury() );
	}
	
	IEnumerator<float> GameOverCoroutineForGuide()
	{
		// Checks again every frame, so the pause and animation start on the first frame after the
		// close-up guide ends.
		while( Singleton<VehicleManager>.Instance.IsCloseUpGuideNow )
		{
			yield return Timing.WaitForOneFrame;
		}
		GameController.SetState( GameState.Paused );
    	Singleton<PlayerAnimation>.Instance.PlayGameOverAnim();
		if ( Singleton<UIGuideManager>.Instance )
			Singleton<UIGuideManager>.Instance.StopAllGuides();

		yield return Timing.WaitForSeconds(2f);
		Singleton<UIMain>.Instance.GameOver();
	}

	IEnumerator<float> GameOverCoroutineForFury()
	{
		while (Singleton<CharacterStatus>.Instance.IsFury)	// wait fury mode end
		{
			yield return Timing.WaitForOneFrame;
		}
		GameController.SetState( GameState.Paused );
    	Singleton<PlayerAnimation>.Instance.PlayGameOverAnim();
		if ( Singleton<UIGuideManager>.Instance )
			Singleton<UIGuideManager>.Instance.StopAllGuides();

		yield return Timing.WaitForSeconds(2f);
		if ( Singleton<UIGuideManager>.Instance )
			Singleton<UIGuideManager>.Instance.StartFourthNodeGuide();
		Singleton<UIMain>.Instance.GameOver();
	}

	/// <summary>
	/// Each mission getter builds a new three-entry array from CurStageData, so it needs Init to
	/// have run first.
	/// </summary>
	public int[] GetMissionNo()
	{
		return new int[3] { CurStageData.mission1ID, 
								  CurStageData.mission2ID,
								  CurStageData.mission3ID
			};
	}
	
	public int[] GetMissionType()
	{
		return new int[3] { CurStageData.mission1Type, 
								  CurStageData.mission2Type,
								  CurStageData.mission3Type
			};
	}
	
	public int[] GetMissionReward()
	{
		return new int[3] { CurStageData.mission1Reward, 
								  CurStageData.mission2Reward,
								  CurStageData.mission3Reward
			};
	}
}

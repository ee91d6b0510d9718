/*
 * Tests of the paused time kept for a round. One plays a scripted survival round in StartProgram
 * around the pause menu; the other runs a timed tutorial step on its own and reads PauseTimer.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// The paused time that the survival mission (mission 9) leaves out of a round's time.
	public class PauseTests
	{
		/// <summary>
		/// Marks tutorial steps 0 to 15 finished so that none shows during the round, then appends
		/// the given lines.
		/// </summary>
		static string Save(params string[] lines)
		{
			string s = "";
			for (int i = 0; i < 16; i++)
				s += "gdfd_" + i + "\tTrue\n";
			return s + string.Join("\n", lines) + "\n";
		}

		[Fact]
		public void TheSurvivalMissionCountsTheTimePlayedAroundThePauseMenu()
		{
			StartProgram start = new StartProgram();
			// Stage 15 opens with "Survive for 1 minutes."
			File.WriteAllText(start.PrefsPath, Save("sled\tTrue", "curStg\t15", "stgSta\t40"));
			// 35 s played, 30 s paused and 30 s more makes 65 s of play, past the 60 s the mission
			// asks for.
			string output = start.Run("wait 3", "tap stageModeButton", "wait 3", "tap item2", "wait 35", "tap pauseButton", "wait 30",
				"tap resumeButtonOnPause", "wait 30", "tap missionButton", "wait 1", "show", "quit");
			Assert.Contains("playWindow/mission/missionLabel0 = Survive for 1 minutes.", output);
			Assert.Contains("playWindow/mission/pgLabel0 = 1/1", output);
		}

		[Fact]
		public void ATimedTutorialStepAddsTheSpanItPausedTheRoundToThePausedTime()
		{
			PreviewLabs.PlayerPrefs.FilePath = Path.Combine(Path.GetTempPath(), "game-pause-" + Guid.NewGuid().ToString("N") + ".txt");
			GameObject target = new GameObject("target");
			target.AddComponent<BoxCollider>();
			GameObject step = new GameObject("step");
			step.SetActive(false);
			UIGuideTap tap = step.AddComponent<UIGuideTap>();
			tap.current = 14;
			tap.isEnableNext = false;
			tap.isTiming = true;
			tap.target = new[] { target };
			tap.guide = new UIGuide[0];
			// Reset so that ElapsedTime holds only this step's span.
			PauseTimer.ResetTimer();

			step.SetActive(true);
			EngineLoop.Run(5f, 0.1f);
			Assert.True(GameController.IsPaused);
			Assert.True(UICamera.Tap(target));

			Assert.False(GameController.IsPaused);
			// The step paused the round for the 5 s run; the range allows for the 0.1 s steps.
			Assert.InRange(PauseTimer.ElapsedTime, 4.8f, 5.2f);
			UnityEngine.Object.DestroyImmediate(target);
		}
	}
}

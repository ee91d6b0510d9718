using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static Game.Tests.StartProgram;

namespace Game.Tests
{
	public class GuideTests
	{
		// A save with the tutorial steps 0 to last finished, and the given extra lines.
		static string Finished(int last, params string[] lines)
		{
			string save = "rate\tTrue\n";
			for (int i = 0; i <= last; i++)
				save += "gdfd_" + i + "\tTrue\n";
			return save + string.Join("\n", lines) + "\n";
		}

		// The first round from an empty save, to its results: the five steps, the view back, a walk up to
		// stage 1's target, a blow that fills the fury gauge and the rage (step 5) that smashes it.
		static readonly string[] FirstRound = { "wait 3", "drag joystick 0 50", "tap attackButton", "tap critButton", "tap runButton",
			"tap viewButton", "wait 2", "tap viewButton", "wait 10", "joystick -89 -45 2", "joystick -90 -44 1.6", "tap attackButton", "wait 4",
			"tap furyButton", "wait 12", "show" };

		[Fact]
		public void AFreshSavePlaysTheFirstRoundStepByStepSavesEachStepAndTheNextLaunchOpensHome()
		{
			StartProgram start = new StartProgram();
			string output = start.Run("wait 3", "show", "tap attackButton", "show", "drag joystick 0 50", "show", "tap attackButton", "show",
				"tap critButton", "show", "tap runButton", "show", "tap viewButton", "wait 2", "show", "quit");
			string[] shows = Shows(output);
			// A tap beside the highlighted joystick leaves the first step shown.
			string[] hints = { "Drag the joystick to walk", "Drag the joystick to walk", "Tap to attack", "Tap for a critical strike", "Tap to run",
				"Tap to change the view" };
			for (int i = 0; i < hints.Length; i++)
			{
				Assert.Contains("ui: Playing (1 open)", shows[i]);
				Assert.Contains("/hint = " + hints[i], shows[i]);
				Assert.Equal(2, shows[i].Split("/hint = ").Length);
			}
			Assert.DoesNotContain("/hint = ", shows[6]);
			string save = File.ReadAllText(start.PrefsPath);
			for (int i = 0; i < 5; i++)
				Assert.Contains("gdfd_" + i + "\tTrue", save);
			Assert.DoesNotContain("gdfd_5", save);

			string again = start.Run("wait 3", "show", "quit");
			Assert.Contains("ui: Home (1 open)", again);
			Assert.DoesNotContain("/hint = ", again);
		}

		[Fact]
		public void OnStageTenTheMissionPanelClosingShowsItsStepUntilTheMissionButtonIsTapped()
		{
			StartProgram start = new StartProgram();
			File.WriteAllText(start.PrefsPath, Finished(11, "curStg\t10"));
			string output = start.Run("wait 3", "tap stageModeButton", "wait 2", "show", "tap item2", "wait 4", "show", "tap missionButton", "wait 1",
				"show", "quit");
			string[] shows = Shows(output);
			Assert.Contains("item2/ST = 10", shows[0]);
			Assert.Contains("ui: Playing (1 open)", shows[1]);
			Assert.Contains("guide/step15/hint = Check your missions", shows[1]);
			Assert.Contains("ui: Mission (2 open)", shows[2]);
			Assert.DoesNotContain("/hint = ", shows[2]);
			Assert.Contains("gdfd_15\tTrue", File.ReadAllText(start.PrefsPath));
		}

		// The first round's results show the rating window; either of its buttons closes it and leaves
		// the results on top, which the coin shop then returns to.
		[Fact]
		public void TheFirstResultsRatingWindowClosesByEitherButtonBackToTheResults()
		{
			foreach (string button in new[] { "rateButton", "laterButton" })
			{
				string output = new StartProgram().Run(FirstRound.Concat(new[] { "tap " + button, "show", "tap gameOverCoinButton", "wait 2",
					"tap coinReturnButton", "wait 2", "show", "tap " + button, "quit" }).ToArray());
				string[] shows = Shows(output);
				Assert.Contains("ui: Rating (2 open)", shows[0]);
				Assert.Contains("gameOverWindow/titleLabel = STAGE 1 CLEAR", shows[0]);
				Assert.Contains("ui: GameOver (1 open)", shows[1]);
				Assert.Contains("ui: GameOver (1 open)", shows[2]);
				Assert.DoesNotContain("homeWindow/", shows[2]);
				Assert.Contains("cannot tap " + button, output);
			}
		}

		// At step 7 a drag of the store's card leaves King Kang shown and the upgrade button opens the
		// upgrade screen with step 8; once the tutorial is over, the card drags to the next monster.
		[Fact]
		public void AtStepSevenTheStoreStaysOnKingKangAndDragsAgainAfterTheTutorial()
		{
			string[] shows = Shows(new StartProgram().Run(FirstRound.Concat(new[] { "tap monsterButtonOnGameOver", "wait 3", "drag card0 -300 0",
				"wait 1", "show", "tap upgradeButton", "wait 3", "show", "tap buyButton", "wait 2", "tap guideTarget9", "wait 3", "tap stageReturnButton",
				"wait 2", "tap monsterButton", "wait 3", "drag card0 -300 0", "wait 1", "show", "quit" }).ToArray()));
			Assert.Contains("guide/step7/hint = Upgrade your monster", shows[1]);
			Assert.Contains("monsterWindow/nameLabel = KING KANG", shows[1]);
			Assert.Contains("ui: Upgrade (3 open)", shows[2]);
			Assert.Contains("guide/step8/hint = Buy a skill", shows[2]);
			Assert.DoesNotContain("/hint = ", shows[3]);
			Assert.Contains("monsterWindow/nameLabel = GODZZILRA", shows[3]);
		}

		// The node starters, in one process: a node starts only while guides are enabled, no step is
		// shown or waiting and its last step is unsaved; the game-over node starts when the game-over
		// window enables guides once the first node is done; a delayed step is current at once.
		[Fact]
		public void NodesStartOnlyWhenEnabledIdleAndUnfinished()
		{
			PreviewLabs.PlayerPrefs.FilePath = Path.Combine(Path.GetTempPath(), "guide-rules-" + Guid.NewGuid().ToString("N") + ".txt");
			GameData.LoadData();
			GameObject root = new GameObject("guide");
			UIGuideManager manager = root.AddComponent<UIGuideManager>();
			manager.guideTaps = new UIGuideTap[16];
			for (int i = 0; i < 16; i++)
			{
				GameObject step = new GameObject("step" + i);
				step.transform.parent = root.transform;
				step.SetActive(false);
				UIGuideTap tap = step.AddComponent<UIGuideTap>();
				tap.current = i;
				GameObject target = new GameObject("target" + i);
				target.AddComponent<BoxCollider>();
				tap.target = new GameObject[] { target };
				tap.guide = new UIGuide[] { new GameObject("highlight" + i).AddComponent<UIGuide>() };
				manager.guideTaps[i] = tap;
			}
			try
			{
				UIGuideManager.EnableGuide(false);
				manager.StartFirstNodeGuide();
				Assert.Equal(-1, UIGuideManager.Current);
				UIGuideManager.EnableGuide(true);
				Assert.Equal(-1, UIGuideManager.Current);

				manager.StartFirstNodeGuide();
				Assert.Equal(0, UIGuideManager.Current);
				Assert.True(UIGuideManager.IsGuiding);
				Assert.True(manager.guideTaps[0].gameObject.activeSelf);
				manager.StartSecondNodeGuide();
				Assert.Equal(0, UIGuideManager.Current);

				manager.StopAllGuides();
				Assert.Equal(-1, UIGuideManager.Current);
				Assert.False(UIGuideManager.IsGuiding);
				Assert.False(manager.guideTaps[0].gameObject.activeSelf);

				GameData.SetGuideFinished(4);
				manager.StartFirstNodeGuide();
				Assert.Equal(-1, UIGuideManager.Current);
				UIGuideManager.EnableGuide(true);
				Assert.Equal(6, UIGuideManager.Current);
				manager.StopAllGuides();
				GameData.SetGuideFinished(9);
				UIGuideManager.EnableGuide(true);
				Assert.Equal(-1, UIGuideManager.Current);

				manager.GuideStart(7, 1f);
				Assert.Equal(7, UIGuideManager.Current);
				Assert.False(manager.guideTaps[7].gameObject.activeSelf);
				EngineLoop.Run(1.1f, 1f / 30f);
				Assert.True(manager.guideTaps[7].gameObject.activeSelf);
				Assert.Equal(7, UIGuideManager.Current);
			}
			finally
			{
				manager.StopAllGuides();
				UnityEngine.Object.DestroyImmediate(root);
			}
		}
	}
}

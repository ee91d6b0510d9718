/*
 * Tests the achievement screen in two ways: by calling UIAchievement.RefreshSequence directly, and
 * by scripted runs of the game on a prepared prefs file. One test checks the goal order
 * RefreshSequence produces and the acheNo keys it stores. Another starts from a save whose
 * achieveTime is five days old and checks that the daily goals reopen once, then stay claimed on a
 * second launch. The last test pages to the next monster.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using PreviewLabs;
using Xunit;

namespace Game.Tests
{
	public class AchievementTests
	{
		static AchievementProgress A(int no, float progress, bool claimed)
		{
			return new AchievementProgress { No = no, Progress = progress, Claimed = claimed };
		}

		[Fact]
		public void RefreshSequencePutsFinishedUnclaimedFirstThenTheMostAdvancedAndClaimedLastAndStoresTheOrder()
		{
			// A fresh temp prefs file for each run keeps the stored acheNo keys apart from other
			// saves.
			PlayerPrefs.FilePath = Path.Combine(Path.GetTempPath(), "game-achievement-" + Guid.NewGuid().ToString("N") + ".txt");
			GameData.achievementProgress[1] = new[]
			{
				A(0, 0.5f, false), A(1, 1f, true), A(2, 1f, false), A(3, 0.2f, false), A(4, 0.5f, false),
				A(5, 1f, true), A(6, 0f, false), A(7, 1f, false), A(8, 0.9f, false), A(9, 0f, false),
			};

			UIAchievement.RefreshSequence(1);

			// Worked order: finished and unclaimed goals 2 and 7 come first in index order, then
			// the unfinished ones by falling progress: 8 (0.9), 0 and 4 (0.5, index order), 3
			// (0.2), 6 and 9 (0). Claimed goals 1 and 5 come last.
			int[] expected = { 2, 7, 8, 0, 4, 3, 6, 9, 1, 5 };
			for (int j = 0; j < 10; j++)
			{
				Assert.Equal(expected[j], GameData.achievementProgress[1][j].No);
				Assert.Equal(expected[j], PlayerPrefs.GetInt("acheNo_1_" + j, -1));
			}
		}

		[Fact]
		public void AfterDaysAwayTheDailyAchievementsResetOnceAndNotAgainAtTheNextLaunchThatDay()
		{
			StartProgram start = new StartProgram();
			// Save lines are key, tab, value. achieveTime holds the ticks of five days earlier, so
			// this launch counts as a new day.
			string save = "sled\tTrue\nisFirstAchieve\tFalse\nachieveTime\t" + DateTime.Now.AddDays(-5).Ticks + "\n";
			for (int i = 0; i < 16; i++)
				save += "gdfd_" + i + "\tTrue\n";
			for (int j = 0; j < 10; j++)
				save += "achePg_0_" + j + "\t1\nacheClam_0_" + j + "\tTrue\n";
			File.WriteAllText(start.PrefsPath, save);
			string[] look = { "wait 3", "tap achievementButton", "wait 3", "show", "quit" };

			string first = start.Run(look);
			// The five daily ones of King Kang's ten are open to claim again.
			Assert.Equal(5, Regex.Matches(first, "claimLabel\\d = CLAIMED").Count);
			Assert.Equal(5, Regex.Matches(first, "claimLabel\\d = CLAIM\n").Count);

			// They are finished and claimed again the same day.
			string saved = File.ReadAllText(start.PrefsPath);
			// This rewrites each reset progress of 0 back to 1 and each False claim back to True.
			// The second run, on the same day, must then leave all ten claimed.
			saved = Regex.Replace(saved, "(achePg_0_\\d)\t0\n", "$1\t1\n");
			saved = Regex.Replace(saved, "(acheClam_0_\\d)\tFalse\n", "$1\tTrue\n");
			File.WriteAllText(start.PrefsPath, saved);

			string second = start.Run(look);
			Assert.Equal(10, Regex.Matches(second, "claimLabel\\d = CLAIMED").Count);
		}

		[Fact]
		public void BrowsingToAnotherMonsterShowsThatMonstersGoals()
		{
			string output = StartProgram.Saved(new int[0]).Run("wait 3", "tap achievementButton", "wait 2", "tap nextButton", "wait 2", "show", "quit");
			Assert.Contains("achievementWindow/nameLabel = GODZZILRA", output);
			Assert.Contains(" = Keep online for 4 minutes.", output);
			Assert.DoesNotContain(" = Keep online for 3 minutes.", output);
		}
	}
}

using System;
using System.IO;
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
			PlayerPrefs.FilePath = Path.Combine(Path.GetTempPath(), "game-achievement-" + Guid.NewGuid().ToString("N") + ".txt");
			GameData.achievementProgress[1] = new[]
			{
				A(0, 0.5f, false), A(1, 1f, true), A(2, 1f, false), A(3, 0.2f, false), A(4, 0.5f, false),
				A(5, 1f, true), A(6, 0f, false), A(7, 1f, false), A(8, 0.9f, false), A(9, 0f, false),
			};

			UIAchievement.RefreshSequence(1);

			int[] expected = { 2, 7, 8, 0, 4, 3, 6, 9, 1, 5 };
			for (int j = 0; j < 10; j++)
			{
				Assert.Equal(expected[j], GameData.achievementProgress[1][j].No);
				Assert.Equal(expected[j], PlayerPrefs.GetInt("acheNo_1_" + j, -1));
			}
		}
	}
}

/*
 * Drives the start program through command scripts and checks its printed output. An empty save
 * runs into the tutorial round. A written save opens the home screen, and what changes there
 * carries over to a second run.
 */
using System.IO;
using System.Text;
using Xunit;

namespace Game.Tests
{
	// The start program, run in its own process with a command script.
	public class StartTests
	{
		[Fact]
		public void AnEmptySaveLaunchesThroughLoadingIntoTheTutorialRound()
		{
			string output = new StartProgram().Run("wait 3", "show", "quit");
			Assert.Contains("ui: Playing (1 open), game: Playing", output);
			Assert.Contains("guide/step0/hint = Drag the joystick to walk", output);
			Assert.Contains("monster: King Kang at (0.0, 0.0, 0.0), hp 100/100", output);
		}

		[Fact]
		public void ASavedGameOpensOnTheHomeScreenAndKeepsTheCoinsAndTheMonsterChosen()
		{
			StartProgram start = new StartProgram();
			StringBuilder save = new StringBuilder("cNN\t50000\nsled\tTrue\n");
			for (int i = 0; i < 16; i++)
				save.Append("gdfd_" + i + "\tTrue\n");
			// The save goes to this program's own PrefsPath before the first run, so the home
			// screen starts at 50000 coins.
			File.WriteAllText(start.PrefsPath, save.ToString());
			string first = start.Run("wait 3", "show", "tap monsterButton", "wait 1", "tap nextButton", "wait 1", "tap upgradeButton", "tap monsterReturnButton", "wait 2", "quit");
			Assert.Contains("ui: Home (1 open), game: Paused", first);
			Assert.Contains("homeWindow/homeCoinLabel = 50000", first);
			// This reruns the same StartProgram, so it reads the save the first run left: 50000
			// less the 18000 the taps took is 32000.
			string next = start.Run("wait 3", "show", "quit");
			Assert.Contains("homeWindow/homeCoinLabel = 32000", next);
			Assert.Contains("monster: Godzzila", next);
		}
	}
}

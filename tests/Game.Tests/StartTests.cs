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
	}
}

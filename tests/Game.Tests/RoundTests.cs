using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests
{
	// Whole rounds played in the start program, steered by the radar: the monster walks to the
	// target it names and smashes it, from a saved game past the tutorial, the offer and the
	// rating prompt. The routes were found for seed 1 (StartProgram's), by reading the target and
	// the monster's position from `show` between moves.
	public class RoundTests
	{
		// A save past the tutorial (but for the steps named), plus any more lines (key, tab, value).
		static StartProgram Saved(int[] stepsLeft, params string[] more)
		{
			StartProgram start = new StartProgram();
			List<string> lines = new List<string> { "ftLn\tFalse", "sled\tTrue", "rate\tTrue" };
			for (int i = 0; i < 16; i++)
				if (!stepsLeft.Contains(i))
					lines.Add("gdfd_" + i + "\tTrue");
			lines.AddRange(more);
			File.WriteAllText(start.PrefsPath, string.Join("\n", lines) + "\n");
			return start;
		}

		// What each show printed, in order.
		static string[] Shows(string output)
		{
			return output.Split("> show\n").Skip(1).Select(p => p.Split("\n> ")[0]).ToArray();
		}

		static string Label(string show, string name)
		{
			return Regex.Match(show, "/" + name + " = ([^\n]*)").Groups[1].Value;
		}

		static string[] Repeat(int times, params string[] commands)
		{
			return Enumerable.Repeat(commands, times).SelectMany(c => c).ToArray();
		}

		// Stage 11 has two targets, a government building and then a nuclear plant. The monster
		// walks up to each as the radar names it and hits it until it falls; the second one's fall
		// wins the stage. The results are those of the round (no damage or coins were counted
		// before it): the stage's 700 exp with a millionth of the damage, its first-clear coins,
		// and the target mission's star, which opens stage 12, where restart then leads.
		[Fact]
		public void AStageRoundGetsItsTargetsInTurnAndSmashingTheLastWinsItAndOpensTheNextStage()
		{
			List<string> script = new List<string> { "wait 3", "tap stageModeButton", "wait 2", "tap item2", "wait 2", "show",
				"joystick -89 -45 2", "joystick -90 -44 1.6" };
			script.AddRange(Repeat(16, "tap attackButton", "wait 1"));
			script.AddRange(new[] { "show", "joystick 91 -42 2", "joystick 90 -43 2", "joystick 91 -42 0.9" });
			script.AddRange(Repeat(15, "tap attackButton", "wait 1"));
			script.AddRange(new[] { "show", "wait 3", "show", "tap restartButtonOnGameOver", "wait 4", "show", "quit" });
			StartProgram start = Saved(new int[0], "curStg\t11", "stgSta\t10");
			string output = start.Run(script.ToArray());
			string[] shows = Shows(output);
			string save = File.ReadAllText(start.PrefsPath);

			Assert.Contains("game: Playing", shows[0]);
			Assert.Contains("radarLabel = Target at (225, -75)", shows[0]);
			Assert.Contains("game: Playing", shows[1]);
			Assert.Contains("radarLabel = Target at (75, 225)", shows[1]);
			Assert.Contains("radarLabel = No target", shows[2]);
			Assert.Contains("ui: GameOver", shows[3]);
			Assert.Equal("STAGE 11 CLEAR", Label(shows[3], "titleLabel"));
			Assert.Equal("1/3", Label(shows[3], "starLabel"));
			ulong damage = ulong.Parse(Label(shows[3], "damageLabel"));
			int coins = int.Parse(Label(shows[3], "coinLabel"));
			Assert.True(damage > 0 && coins >= 700, shows[3]);
			Assert.Equal((700 + damage / 1000000).ToString(), Label(shows[3], "expLabel"));
			Assert.Contains("\ndagRcd\t" + damage + "\n", save);
			Assert.Contains("\ncNN\t" + (100 + coins) + "\n", save);
			Assert.Contains("\nstgStt_10\tTrue\n", save);
			Assert.Contains("ui: Stage (2 open)", shows[4]);
			Assert.Contains("stageWindow/list/item2/ST = 12\n", shows[4]);
			Assert.DoesNotContain("item2/UK", shows[4]);
			Assert.DoesNotContain("cannot tap", output);
		}
	}
}

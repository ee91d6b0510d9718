using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;
using static Game.Tests.StartProgram;

namespace Game.Tests
{
	// Whole rounds played in the start program, steered by the radar: the monster walks to the
	// target it names and smashes it, from a saved game past the tutorial, the offer and the
	// rating prompt. The routes were found for seed 1 (StartProgram's), by reading the target and
	// the monster's position from `show` between moves.
	public class RoundTests
	{
		// StartProgram's save, past the rating prompt too.
		static StartProgram Saved(int[] stepsLeft, params string[] more)
		{
			return StartProgram.Saved(stepsLeft, more.Prepend("rate\tTrue").ToArray());
		}

		static string Label(string show, string name)
		{
			return Regex.Match(show, "/" + name + " = ([^\n]*)").Groups[1].Value;
		}

		// Walks (the joystick moves given), then hits what stands in front that many times.
		static void Smash(List<string> script, int hits, params string[] moves)
		{
			script.AddRange(moves);
			script.AddRange(Repeat(hits, "tap attackButton", "wait 1"));
		}

		// Stage 11 has two targets, a government building and then a nuclear plant. The monster
		// walks up to each as the radar names it and hits it until it falls; the second one's fall
		// wins the stage. The results are those of the round (no damage or coins were counted
		// before it): the stage's 700 exp with a millionth of the damage, its 700 first-clear
		// coins, and one mission's star (five apartment blocks fell on the way), the eleventh,
		// which stage 12 needs to open; restart then leads to the stage list, where it is open.
		[Fact]
		public void AStageRoundGetsItsTargetsInTurnAndSmashingTheLastWinsItAndOpensTheNextStage()
		{
			List<string> script = new List<string> { "wait 3", "tap stageModeButton", "wait 2", "tap item2", "wait 2", "show" };
			Smash(script, 16, "joystick -89 -45 2", "joystick -90 -44 1.6");
			script.Add("show");
			Smash(script, 16, "joystick 91 -42 2", "joystick 90 -43 2", "joystick 91 -42 0.9");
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
			Assert.Contains("\nstgSta\t11\n", save);
			Assert.Contains("ui: Stage (2 open)", shows[4]);
			Assert.Contains("stageWindow/list/item2/ST = 12\n", shows[4]);
			Assert.DoesNotContain("item2/UK", shows[4]);
			Assert.DoesNotContain("cannot tap", output);
		}

		// In endless mode the radar names a playground first, whose three stands must all fall;
		// as the last one falls, it names the next target, an oil depot further on.
		[Fact]
		public void InEndlessModeANewTargetFollowsTheOneSmashed()
		{
			List<string> script = new List<string> { "wait 3", "tap endlessModeButton", "wait 4", "show" };
			Smash(script, 3, "joystick 100 0 2", "joystick 100 0 2", "joystick 100 0 2", "joystick 100 0 2", "joystick 100 0 1.3");
			Smash(script, 4, "joystick 100 0 0.4");
			script.AddRange(new[] { "wait 2", "show", "quit" });
			string[] shows = Shows(Saved(new int[0], "stgSta\t30").Run(script.ToArray()));

			Assert.Contains("game: Playing", shows[0]);
			Assert.Contains("radarLabel = Target at (-375, 375)", shows[0]);
			Assert.Contains("game: Playing", shows[1]);
			Assert.Contains("radarLabel = Target at (75, 225)", shows[1]);
			Assert.Contains("monster: King Kang at (-360.6, 0.0, 360.6)", shows[1]);
		}

		// Home pressed as the monster walks off the first tiles, while the next ones still load:
		// the city loads afresh from the start under the loading screen, and home shows only then.
		[Fact]
		public void HomeWhileTilesLoadWaitsUnderTheLoadingScreenForTheFreshCity()
		{
			string[] shows = Shows(Saved(new int[0], "stgSta\t30").Run("wait 3", "tap endlessModeButton", "wait 4", "joystick 100 0 6.35",
				"tap pauseButton", "tap homeButtonOnPause", "wait 1", "show", "wait 3", "show", "quit"));

			Assert.Contains("game: Paused", shows[0]);
			Assert.DoesNotContain("ui: Home", shows[0]);
			Assert.Contains("ui: Home (1 open)", shows[1]);
		}

		// An endless round lost: the monster smashes what it walks up to, rages twice (the first
		// time on the fury guide, step 5 left undone, which fills the gauge at the first fall),
		// then stands where the second rage left it, with the police, the rocket trucks and the
		// army after it, until they wear it down (about 240 s of play in all). The results are
		// those of the round: no damage, coins or deaths were counted before it, and an endless
		// round earns a millionth of its damage in exp and leaves the stages alone. The home
		// button leads home, with the coins.
		[Fact]
		public void ALostEndlessRoundEndsOnResultsFromThatRoundAndTheHomeButtonLeadsHome()
		{
			List<string> script = new List<string> { "wait 3", "tap endlessModeButton", "wait 2" };
			Smash(script, 3, "joystick 15 -99 1");
			Smash(script, 3, "joystick -15 -99 0.3");
			Smash(script, 3, "joystick -38 -93 0.2");
			script.AddRange(new[] { "joystick 73 -68 2", "tap furyButton", "wait 10" });
			Smash(script, 6, "joystick 27 96 2", "joystick 26 96 0.9");
			Smash(script, 6, "joystick 58 82 1.1");
			Smash(script, 6, "joystick 67 74 1.4");
			Smash(script, 10, "joystick -39 92 2", "joystick -39 92 0.9");
			Smash(script, 6, "joystick -65 76 2", "joystick -64 77 0.8");
			Smash(script, 7, "joystick -18 -98 2");
			Smash(script, 6, "joystick -52 -85 1.2");
			Smash(script, 10, "joystick 38 -92 0.7");
			script.AddRange(new[] { "wait 1", "tap furyButton", "wait 14", "show", "wait 100", "show", "tap homeButtonOnGameOver", "wait 3", "show", "quit" });
			StartProgram start = Saved(new[] { 5 }, "stgSta\t30");
			string output = start.Run(script.ToArray());
			string[] shows = Shows(output);
			string save = File.ReadAllText(start.PrefsPath);

			Assert.Contains("game: Playing", shows[0]);
			Assert.Matches(@"hp \d{1,2}(\.\d+)?/100", shows[0]);
			Assert.Contains("ui: GameOver", shows[1]);
			Assert.Matches(@"monster: .*, hp (0|-\d+(\.\d+)?)/100", shows[1]);
			Assert.Equal("GAME OVER", Label(shows[1], "titleLabel"));
			ulong damage = ulong.Parse(Label(shows[1], "damageLabel"));
			int coins = int.Parse(Label(shows[1], "coinLabel"));
			Assert.True(damage > 0 && coins > 0, shows[1]);
			Assert.Equal((damage / 1000000).ToString(), Label(shows[1], "expLabel"));
			Assert.Contains("\ndagRcd\t" + damage + "\n", save);
			Assert.Contains("\ncNN\t" + (100 + coins) + "\n", save);
			Assert.Contains("\ndeathCNT\t1\n", save);
			Assert.Contains("\nstgSta\t30\n", save);
			Assert.DoesNotContain("stgStt_", save);
			Assert.Contains("ui: Home (1 open)", shows[2]);
			Assert.Contains("homeWindow/homeCoinLabel = " + (100 + coins) + "\n", shows[2]);
			Assert.DoesNotContain("cannot tap", output);
		}
	}
}

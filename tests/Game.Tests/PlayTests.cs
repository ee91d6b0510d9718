using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;
using static Game.Tests.StartProgram;

namespace Game.Tests
{
	// Rounds played in the start program, from a saved game past the tutorial.
	public class PlayTests
	{
		static ulong Damage(string show)
		{
			string line = show.Split('\n').First(l => l.Contains("playWindow/status/damageTween = "));
			return ulong.Parse(line.Substring(line.IndexOf('=') + 2).Replace(",", ""));
		}

		// The monster starts at a tile centre, between the blocks of its four quadrants. The screen's
		// down is world (+x, +z) through the camera's 225° yaw: a slow walk that way turns the monster
		// to face the quadrant's building, which stands within reach of its attack rays from the
		// first stop (any common building or mall) or the second (a special building at the corner).
		// Guide step 1 is left undone, so the vehicles it runs over score nothing (Vehicle.Explode):
		// the damage on the HUD comes from buildings alone, and at level 1 no building falls at a
		// touch.
		[Fact]
		public void ARoundWalksWhereTheJoystickPointsAndTheAttackButtonSmashesTheBuildingInFront()
		{
			List<string> script = new List<string> { "wait 3", "tap stageModeButton", "wait 1", "tap item0", "wait 2", "show", "joystick 0 -20 2.2", "show" };
			script.AddRange(Repeat(12, "tap attackButton", "wait 1"));
			script.Add("joystick 0 -20 1.2");
			script.AddRange(Repeat(14, "tap attackButton", "wait 1"));
			script.AddRange(new[] { "wait 2", "show", "joystick 100 0 0.5", "show", "quit" });
			string output = Saved(new[] { 1 }).Run(script.ToArray());
			string[] shows = Shows(output);

			Assert.Contains("ui: Playing (1 open), game: Playing", shows[0]);
			Assert.Contains("monster: King Kang at (0.0, 0.0, 0.0), hp 100/100", shows[0]);
			Assert.Contains("monster: King Kang at (16.1, 0.0, 16.1)", shows[1]);
			Assert.Equal(0UL, Damage(shows[1]));
			Assert.True(Damage(shows[2]) >= 2880000UL, output);
			Assert.Contains("monster: King Kang at (4.5, 0.0, 45.7)", shows[3]);
		}

		// Stage 9 counts haste and critical hits among its missions; the mission button refreshes
		// them. A sprint covers three times the ground; a second press of either button inside its
		// cooldown does nothing. The view button then switches to the first-person view, where the
		// stick's up is the monster's own forward, and the choice is saved.
		[Fact]
		public void CritAndRunWorkThenWaitOutTheirCooldownsAndTheViewButtonSwitchesToFirstPerson()
		{
			StartProgram start = Saved(new int[0], "curStg\t9");
			string output = start.Run("wait 3", "tap stageModeButton", "wait 1", "tap item2", "wait 2",
				"tap runButton", "joystick 0 -100 1", "show",
				"tap critButton", "wait 1.5", "tap critButton", "tap missionButton", "show", "tap missionButton",
				"wait 5", "joystick 0 -100 1", "tap runButton", "joystick 0 -100 1", "show",
				"wait 25", "tap runButton", "joystick 0 -100 1", "tap critButton", "wait 1.5", "tap missionButton", "show", "tap missionButton",
				"wait 5", "tap viewButton", "wait 1", "joystick 0 100 1", "show", "quit");
			string[] shows = Shows(output);

			Assert.Contains("missionLabel2 = Execute Critical Hit 2 times", shows[0]);
			Assert.Contains("monster: King Kang at (114.9, 0.0, 114.9)", shows[0]);
			Assert.Contains("pgLabel0 = 1/1", shows[1]);
			Assert.Contains("pgLabel2 = 1/2", shows[1]);
			Assert.Contains("monster: King Kang at (191.5, 0.0, 191.5)", shows[2]);
			Assert.Contains("pgLabel2 = 2/2", shows[3]);
			Assert.Contains("monster: King Kang at (306.4, 0.0, 306.4)", shows[3]);
			Assert.Contains("monster: King Kang at (344.4, 0.0, 345.0)", shows[4]);
			Assert.Contains("tps\tFalse", File.ReadAllText(start.PrefsPath));
		}

		// Stage 54 starts at wanted level 2: police, rocket trucks and soldiers come. The first
		// police car brings the close-up guide, which a tap ends; then the hostiles' fire wears the
		// monster down.
		[Fact]
		public void AtAHighWantedLevelThePoliceComeAndTheHostilesFireOnTheMonster()
		{
			string output = Saved(new[] { 10 }, "curStg\t54").Run("wait 3", "tap stageModeButton", "wait 1", "tap item2", "wait 10", "show",
				"tap guideTarget10", "wait 1", "show", "wait 30", "show", "quit");
			string[] shows = Shows(output);

			Assert.Contains("guide/step10/hint = The police are here: tap", shows[0]);
			Assert.Contains("game: Paused", shows[0]);
			Assert.Contains("game: Playing", shows[1]);
			Assert.DoesNotContain("step10", shows[1]);
			Assert.Matches(@"hp \d{1,2}(\.\d)?/100", shows[2]);
		}

		// Guide step 5 is left undone: once the first node is done, a building that falls while the
		// gauge holds some fury fills it, and the fury button shows with its hint. A critical hit
		// first smashes the traffic around for that fury. Tapping the button starts fury: the
		// monster rampages forward on its own, moved by its animation's events.
		[Fact]
		public void AFullFuryGaugeShowsTheFuryButtonAndTappingItStartsFury()
		{
			List<string> script = new List<string> { "wait 3", "tap stageModeButton", "wait 1", "tap item0", "wait 1", "tap furyButton",
				"wait 9", "tap critButton", "wait 2", "joystick 0 -20 2.2" };
			script.AddRange(Repeat(12, "tap attackButton", "wait 1"));
			script.Add("joystick 0 -20 1.2");
			script.AddRange(Repeat(14, "tap attackButton", "wait 1"));
			script.AddRange(new[] { "wait 2", "show", "tap furyButton", "wait 6", "show", "quit" });
			string output = Saved(new[] { 5 }).Run(script.ToArray());
			string[] shows = Shows(output);

			Assert.Single(output.Split('\n'), l => l == "cannot tap furyButton");
			Assert.Contains("guide/step5/hint = Fury is full: tap to rage", shows[0]);
			Assert.Matches(@"monster: King Kang at \((16\.1|25\.1), 0\.0, \1\)", shows[0]);
			Assert.DoesNotContain("step5", shows[1]);
			Assert.Matches(@"monster: King Kang at \(\d{3,}\.\d, 0\.0, \d{3,}\.\d\)", shows[1]);
			Assert.True(Damage(shows[1]) > Damage(shows[0]));
		}
	}
}

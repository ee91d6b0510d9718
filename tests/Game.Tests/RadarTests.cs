using System.IO;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class RadarTests
	{
		// A stage round from the stage list: the radar names the target it chose and counts the
		// hospitals and nukes around; back home it goes blank.
		[Fact]
		public void AStageRoundShowsItsTargetOnTheRadar()
		{
			StartProgram start = new StartProgram();
			string save = "rate\tTrue\ncurStg\t10\n";
			for (int i = 0; i < 12; i++)
				save += "gdfd_" + i + "\tTrue\n";
			File.WriteAllText(start.PrefsPath, save);
			string output = start.Run("wait 3", "tap stageModeButton", "wait 2", "tap item2", "wait 5", "show", "joystick 0 100 6", "show",
				"tap pauseButton", "wait 1", "tap homeButtonOnPause", "wait 3", "show", "quit");
			string[] shows = output.Split("> show\n")[1..];
			Assert.Contains("ui: Playing (1 open)", shows[0]);
			Assert.Matches(@"radarLabel = Target at \(-?\d+, -?\d+\)  hospitals \d+, nukes \d+, police \d+", shows[0] + shows[1]);
			Assert.Contains("ui: Home (1 open)", shows[2]);
			Assert.DoesNotContain("radarLabel", shows[2]);
		}

		// Stage 5 wants a nuclear plant and none stands far enough off, so one is raised as the
		// target in place of another building. Walking off until that tile unloads takes its
		// notice along: one nuke is left, the one the radar names next.
		[Fact]
		public void ATargetRaisedInPlaceOfABuildingLeavesTheRadarWithItsTile()
		{
			string output = StartProgram.Saved(new int[0], "rate\tTrue", "curStg\t5").Run("wait 3", "tap stageModeButton", "wait 2", "tap item2",
				"wait 5", "show", "joystick 100 0 6", "joystick 100 0 6", "joystick 100 0 4", "show", "quit");
			string[] shows = StartProgram.Shows(output);
			Assert.Contains("radarLabel = Target at (225, -75)  hospitals 2, nukes 1,", shows[0]);
			Assert.Contains("radarLabel = Target at (75, 75)  hospitals 1, nukes 1,", shows[1]);
		}

		// Notices are kept by their tile corner on the ground: TileManager raises them at y 0 and
		// moves them with building positions at y 0.5. Police warnings count each car once.
		[Fact]
		public void NoticesMatchTheirCornerOnTheGroundAndPoliceCountEachCarOnce()
		{
			GameObject tiles = new GameObject("tiles");
			tiles.AddComponent<TileManager>();
			GameObject go = new GameObject("radar");
			UIRadar radar = go.AddComponent<UIRadar>();
			radar.radarLabel = new GameObject("radarLabel").AddComponent<UILabel>();
			Transform car = new GameObject("car").transform;
			try
			{
				radar.Init();
				radar.ActivateHospitalNotice(new Vector3(75f, 0f, 225f));
				radar.ActivateHospitalNotice(new Vector3(75f, 0.5f, 225f));
				radar.ActivateNukeNotice(new Vector3(-75f, 0f, 75f));
				Assert.Equal("No target  hospitals 1, nukes 1, police 0", radar.radarLabel.text);
				radar.UpdateHospitalPosition(new Vector3(75f, 0.5f, 225f), new Vector3(375f, 0.5f, 225f));
				radar.DeactivateHospitalNotice(new Vector3(75f, 0f, 225f));
				Assert.Equal("No target  hospitals 1, nukes 1, police 0", radar.radarLabel.text);
				radar.DeactivateHospitalNotice(new Vector3(375f, 0f, 225f));
				radar.DeactivateNukeNotice(new Vector3(-75f, 0.5f, 75f));
				radar.ActivatePoliceWarning(car);
				radar.ActivatePoliceWarning(car);
				Assert.Equal("No target  hospitals 0, nukes 0, police 1", radar.radarLabel.text);
				radar.DeactivatePoliceWarning(car);
				Assert.Equal("No target  hospitals 0, nukes 0, police 0", radar.radarLabel.text);
				UIRadar.ResetData();
				Assert.False(UIRadar.IsInit);
				Assert.Equal("", radar.radarLabel.text);
			}
			finally
			{
				Object.DestroyImmediate(go);
				Object.DestroyImmediate(tiles);
			}
		}
	}
}

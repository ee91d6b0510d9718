using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using PreviewLabs;
using Xunit;

namespace Game.Tests
{
	// GameData's storage rules, in process, with a save file of the test's own.
	public class StorageTests
	{
		public StorageTests() { CultureInfo.CurrentCulture = CultureInfo.InvariantCulture; }

		[Fact]
		public void MonsterProgressSavedByGameDataIsReadBackWhenTheFileIsLoadedAgain()
		{
			string path = Path.Combine(Path.GetTempPath(), "game-storage-" + Guid.NewGuid().ToString("N") + ".txt");
			PlayerPrefs.FilePath = path;
			GameData.current = 2;
			GameData.SetLevel(7);
			GameData.SetExp(2, 350);
			GameData.SetSP(2, 4);
			GameData.SetLock(2, false);
			GameData.SetLock(0, true);
			GameData.SaveData();

			// Memory goes back to what a new process starts with, and the file is loaded again.
			typeof(GameData).GetField("isInit", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
			GameData.level[2] = 1;
			GameData.exp[2] = 0;
			GameData.sp[2] = 1;
			PlayerPrefs.FilePath = path;
			GameData.LoadData();

			Assert.Equal(new[] { 1, 1, 7, 1 }, GameData.level);
			Assert.Equal(new[] { 0, 0, 350, 0 }, GameData.exp);
			// Unwritten skill points: 0 for monster 0, 1 for the others.
			Assert.Equal(new[] { 0, 1, 4, 1 }, GameData.sp);
			Assert.False(GameData.GetLock(2));
			Assert.True(GameData.GetLock(1));
			// Monster 0 is stored as locked but always loads unlocked.
			Assert.False(GameData.GetLock(0));
			File.Delete(path);
		}
	}
}

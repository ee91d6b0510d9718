/*
 * Buys Atk Lv1, resets the points and buys it again in one run, reading the monster store's attack
 * figure after each of the three steps.
 */
using System.Linq;
using Xunit;

namespace Game.Tests
{
	// Skills bought in the upgrade screen, seen in the monster store's figures.
	public class SkillTests
	{
		[Fact]
		public void ASkillBoughtAgainAfterThePointsAreResetAppliesAgain()
		{
			string[] buy = { "tap upgradeButton", "wait 1", "tap Atk Lv1", "tap buyButton", "tap upgradeReturnButton", "wait 2", "show" };
			string[] reset = { "tap upgradeButton", "wait 1", "tap restoreSpButton", "wait 1", "tap restoreSpYesButton", "wait 1", "tap upgradeReturnButton", "wait 2", "show" };
			string output = StartProgram.Saved(new int[0], "cNN\t50000", "skp_0\t1").Run(new[] { "wait 3", "tap monsterButton", "wait 1" }
				.Concat(buy).Concat(reset).Concat(buy).Append("quit").ToArray());
			// The attack label's text from each show, cut at its line end: one per show, so three
			// here.
			string[] attack = StartProgram.Shows(output).Select(s => s.Split("monsterWindow/atkLabel = ")[1].Split('\n')[0]).ToArray();
			// Base 20 plus the skill's +1 in colour markup; the reset takes it back to plain 20.
			Assert.Equal(new[] { "21([00FF00]+1[FFFFFF])", "20", "21([00FF00]+1[FFFFFF])" }, attack);
		}
	}
}

using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests
{
	// The screens, in the start from a saved game whose tutorial is done, so that it opens on the
	// home screen.
	public class ScreenTests
	{
		static StartProgram Home(string save = "")
		{
			StartProgram start = new StartProgram();
			for (int i = 0; i < 16; i++)
				save += "gdfd_" + i + "\tTrue\n";
			File.WriteAllText(start.PrefsPath, save);
			return start;
		}

		// The UI states that `show` printed, in order.
		static string States(string output)
		{
			return string.Join(",", Regex.Matches(output, @"^ui: (\w+ \(\d+) open\)", RegexOptions.Multiline).Select(m => m.Groups[1].Value.Replace(" (", "/")));
		}

		[Fact]
		public void EachHomeButtonOpensItsScreenAndItsReturnButtonClosesIt()
		{
			string output = Home().Run("wait 3", "show",
				"tap stageModeButton", "wait 2", "show", "tap stageReturnButton", "wait 2", "show",
				"tap monsterButton", "wait 2", "show", "tap monsterReturnButton", "wait 2", "show",
				"tap achievementButton", "wait 2", "show", "tap statisticButton", "wait 1", "show",
				"tap statisticReturnButton", "wait 1", "show", "tap achievementReturnButton", "wait 2", "show",
				"tap homeSettingButton", "wait 1", "show", "tap settingReturnButton", "wait 1", "show",
				"tap homeCoinButton", "wait 2", "show", "tap coinReturnButton", "wait 2", "show", "quit");
			Assert.Equal("Home/1,Stage/2,Home/1,Monster/2,Home/1,Achievement/2,Statistic/3,Achievement/2,Home/1,Setting/2,Home/1,Coin/2,Home/1", States(output));
			Assert.Contains("stageWindow/list/item0/ST = 1", output);
			Assert.Contains("monsterWindow/nameLabel = KING KANG", output);
			Assert.Contains("achievementWindow/description2 = Destory 25 buildings in 1 round.", output);
			Assert.Contains("statisticWindow/death = 0", output);
			Assert.Contains("settingPanel/settingWindow/notificationLabel = ON", output);
			Assert.Contains("coinWindow/coinPriceLabel0 = $ 5000", output);
			Assert.DoesNotContain("cannot tap", output);
		}

		[Fact]
		public void TheStageListShowsItsStagesWithTheirLocksAndScrollsWhenAnItemIsDragged()
		{
			string output = Home("stgStt_0\tTrue\nstgStt_1\tTrue\ncurStg\t3\nstgSta\t1\n").Run(
				"wait 3", "tap stageModeButton", "wait 2", "show", "drag item2 -450 0", "show", "quit");
			string[] shows = output.Split("> drag");
			// Stages 1 to 3 are open; 4, 5 and 6 show the stars they need.
			Assert.Matches(@"item0/ST = 1\s+\S+item1/ST = 2\s+\S+item2/ST = 3\s+\S+item3/ST = 4\s+\S+item3/UK/LA = 3\s+\S+item4/ST = 5\s+\S+item4/UK/LA = 4\s+\S+item5/ST = 6\s+\S+item5/UK/LA = 5\s", shows[0]);
			// Dragged left past two items, the two on the left come round on the right as 7 and 8.
			Assert.Matches(@"item0/ST = 7\s+\S+item0/UK/LA = 6\s+\S+item1/ST = 8\s+\S+item1/UK/LA = 7\s+\S+item2/ST = 3\s", shows[1]);
			Assert.DoesNotContain("ST = 1\n", shows[1]);
		}

		[Fact]
		public void TheOfferOpensAndClosesFromHomeAndABuyTapGrantsNothing()
		{
			string output = Home().Run("wait 3", "show", "tap saleButton", "wait 2", "show", "tap buyButton0", "wait 1", "show",
				"tap saleReturnButton", "wait 2", "show", "quit");
			Assert.Equal("Home/1,Sale/2,Sale/2,Home/1", States(output));
			Assert.Contains("saleWindow/itemLabel0 = Godzzila + 8 SP\n", output);
			Assert.DoesNotContain("(owned)", output);
			Assert.Contains("homeWindow/homeCoinLabel = 100", output);
			Assert.DoesNotContain("cannot tap", output);
		}

		[Fact]
		public void TheOfferPopsOnceALaunchFromTheSecondLaunchOnAndNeverOnceItHasEnded()
		{
			StartProgram start = Home();
			string first = start.Run("wait 3", "show", "quit");
			string second = start.Run("wait 3", "show", "tap saleReturnButton", "wait 2", "tap stageModeButton", "wait 2",
				"tap stageReturnButton", "wait 2", "show", "quit");
			string ended = Home("ftLn\tFalse\nsled\tTrue\n").Run("wait 3", "show", "tap saleButton", "quit");
			// The tutorial not yet past the monster store (step 9 not done): no pop.
			StartProgram tutorial = new StartProgram();
			File.WriteAllText(tutorial.PrefsPath, "ftLn\tFalse\ngdfd_0\tTrue\ngdfd_1\tTrue\ngdfd_2\tTrue\ngdfd_3\tTrue\ngdfd_4\tTrue\n");
			string early = tutorial.Run("wait 3", "show", "quit");
			Assert.Equal("Home/1", States(first));
			Assert.Equal("Sale/2,Home/1", States(second));
			Assert.Equal("Home/1", States(ended));
			Assert.Contains("cannot tap saleButton", ended);
			Assert.StartsWith("Home/", States(early));
		}
	
		// Stage 60 starts at a wanted level that brings the army and the armoured police; the
		// monster stands still until they wear it down (in 1.5 to 4.5 minutes of play in the runs
		// seen).
		[Fact]
		public void ALostRoundEndsOnResultsFromThatRoundWhichTheStatisticsShowAfterwards()
		{
			string output = Home("curStg\t60\nrate\tTrue\n").Run("wait 3", "tap stageModeButton", "wait 2", "tap item5", "wait 2", "show",
				"wait 130", "show", "tap monsterButtonOnGameOver", "wait 3", "show", "tap monsterReturnButton", "wait 2",
				"tap achievementButton", "wait 2", "tap statisticButton", "wait 1", "show", "quit");
			Assert.StartsWith("Playing/1,GameOver/1,Monster/2,Statistic/3", States(output));
			Assert.Contains("gameOverWindow/titleLabel = STAGE 60 FAILED", output);
			Assert.Contains("gameOverWindow/starLabel = 0/3", output);
			string damage = Regex.Match(output, @"gameOverWindow/damageLabel = (\d+)").Groups[1].Value;
			string coins = Regex.Match(output, @"gameOverWindow/coinLabel = (\d+)").Groups[1].Value;
			Assert.NotEqual("0", damage);
			Assert.Contains("gameOverWindow/expLabel = " + ulong.Parse(damage) / 1000000 + "\n", output);
			Assert.Contains("statisticWindow/damage = " + damage + "\n", output);
			Assert.Contains("statisticWindow/gain = " + coins + "\n", output);
			Assert.Contains("statisticWindow/death = 1\n", output);
			Assert.DoesNotContain("radarLabel", output.Split("> wait 130")[1]);
			Assert.DoesNotContain("cannot tap", output);
		}

		// The back key at home opens the quit dialog every time, not only the first (the dialog's
		// own back-key check must not see the press that opened it); Yes quits, saving.
		[Fact]
		public void TheBackKeyOpensTheQuitDialogEachTimeAndYesQuitsSaving()
		{
			StartProgram start = Home();
			string output = start.Run("wait 3", "escape", "show", "escape", "escape", "show", "tap quitGameNoButton",
				"escape", "show", "tap quitGameYesButton", "show");
			Assert.Equal(new[] { "Quit/2", "Quit/2", "Quit/2" }, States(output).Split(','));
			Assert.DoesNotContain("cannot tap", output);
			Assert.Contains("acheNo_0_0\t0", File.ReadAllText(start.PrefsPath));
		}

		// Atk Lv2 needs Atk Lv1: its buy button is off until Atk Lv1 is bought (100 and 500 coins).
		[Fact]
		public void ASkillCanBeBoughtOnlyOnceItsPriorSkillIs()
		{
			StartProgram start = StartProgram.Saved(new int[0], "cNN\t1000", "skp_0\t2");
			string output = start.Run("wait 3", "tap monsterButton", "wait 2", "tap upgradeButton", "wait 2",
				"tap Atk Lv2", "tap buyButton", "wait 1", "show", "tap Atk Lv1", "tap buyButton", "wait 1", "tap Atk Lv2", "tap buyButton", "wait 1", "show", "quit");
			string[] shows = StartProgram.Shows(output);
			string save = File.ReadAllText(start.PrefsPath);
			Assert.Single(Regex.Matches(output, "cannot tap buyButton"));
			Assert.Contains("upgradeWindow/coinUpdateLabel = 1000\n", shows[0]);
			Assert.Contains("upgradeWindow/coinUpdateLabel = 400\n", shows[1]);
			Assert.Contains("\nAtk Lv10\tTrue\n", save);
			Assert.Contains("\nAtk Lv20\tTrue\n", save);
		}

		// Without 30 stage stars the endless button shows a notice, which slides away; again on the next tap.
		[Fact]
		public void TheEndlessLocksNoticeGoesAwayAfterItsSlideEachTime()
		{
			string[] shows = StartProgram.Shows(StartProgram.Saved(new int[0]).Run(
				StartProgram.Repeat(2, "tap endlessModeButton", "wait 0.2", "show", "wait 3", "show").Prepend("wait 3").Append("quit").ToArray()));
			for (int i = 0; i < 4; i += 2)
			{
				Assert.Contains("endlessNotifyWindow/notice/itemLabel = Get 30 stars in stage mode to unlock", shows[i]);
				Assert.DoesNotContain("Get 30 stars", shows[i + 1]);
			}
		}

		// A slider is 100 units long: a drag of 25 moves it by a quarter, from 0.5 at first. The next
		// launch's sliders start at the values saved.
		[Fact]
		public void TheSettingsSlidersMoveWithADragAndKeepTheirValuesForTheNextLaunch()
		{
			StartProgram start = StartProgram.Saved(new int[0]);
			start.Run("wait 3", "tap homeSettingButton", "wait 1", "drag soundSlider 25 0", "drag musicSlider -50 0", "quit");
			string first = File.ReadAllText(start.PrefsPath);
			start.Run("wait 3", "tap homeSettingButton", "wait 1", "drag soundSlider -50 0", "drag musicSlider 25 0", "quit");
			string second = File.ReadAllText(start.PrefsPath);
			Assert.Contains("\nSound\t0.75\n", first);
			Assert.Contains("\nMusic\t0\n", first);
			Assert.Contains("\nSound\t0.25\n", second);
			Assert.Contains("\nMusic\t0.25\n", second);
		}
	}
}

using System;
using System.Globalization;
using System.IO;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// The main scene loaded in this process (the only test class that does so: one scene a process),
	// from a saved game at its second launch, on the home screen with the offer running, stage 1
	// cleared with two of its missions and 30 stars (endless mode open). Each test starts from home,
	// closing the offer that pops at launch if it is still open, and ends there.
	public class ScreenRuleTests : IClassFixture<ScreenRuleTests.Scene>
	{
		const float Frame = 1f / 30f;

		public sealed class Scene
		{
			public readonly string PrefsPath = Path.Combine(Path.GetTempPath(), "game-rule-" + Guid.NewGuid().ToString("N") + ".txt");

			public Scene()
			{
				CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
				string save = "ftLn\tFalse\nrate\tTrue\nstgStt_0\tTrue\nstgMsn_0_0\tTrue\nstgMsn_0_2\tTrue\nstgSta\t30\ncurStg\t2\n";
				for (int i = 0; i < 16; i++)
					save += "gdfd_" + i + "\tTrue\n";
				File.WriteAllText(PrefsPath, save);
				PreviewLabs.PlayerPrefs.FilePath = PrefsPath;
				MainScene.Load();
				EngineLoop.Run(3f, Frame);
			}
		}

		readonly Scene scene;

		public ScreenRuleTests(Scene scene)
		{
			this.scene = scene;
			if (UIManager.Peek() == UIState.Sale)
				Tap("saleReturnButton");
			Assert.Equal(UIState.Home, UIManager.Peek());
		}

		static GameObject Find(string name)
		{
			foreach (Transform t in UnityEngine.Object.FindObjectsOfType<Transform>())
				if (t.name == name && t.GetComponent<Collider>() != null)
					return t.gameObject;
			return null;
		}

		static void Tap(string name)
		{
			Assert.True(UICamera.Tap(Find(name)), "cannot tap " + name);
			EngineLoop.Run(2f, Frame);
		}

		[Fact]
		public void ASalePurchaseUnlocksItsMonsterEndsTheOfferAndRemovesTheSaleButtons()
		{
			Tap("saleButton");
			Assert.Equal(UIState.Sale, UIManager.Peek());
			Assert.True(GameData.GetLock(2));
			int sp = GameData.sp[2];
			int coins = GameData.coinNum;

			Platform.Instance.OnPurchaseSuccess("sale_999");
			EngineLoop.Run(2f, Frame);

			Assert.False(GameData.GetLock(2));
			Assert.Equal(sp + 12, GameData.sp[2]);
			Assert.Equal(coins, GameData.coinNum);
			Assert.True(GameData.IsSaleEnd);
			Assert.Contains("sled\tTrue", File.ReadAllText(scene.PrefsPath));
			Assert.Equal(UIState.Home, UIManager.Peek());
			Assert.Null(Find("saleButton"));
			Assert.Null(Find("gameOverSaleButton"));
			Assert.Null(Find("saleWindow"));
			// The offer never pops again, even when a pop is set up.
			UISalePop.Instance.AddSalePop();
			Assert.False(UISalePop.Instance.IsPopOnStore());
		}

		[Fact]
		public void TheStageListShowsTheStarsOfTheMissionsDoneAndTheStarsNeededForALockedStage()
		{
			Tap("stageModeButton");
			Transform first = StageItem(1), locked = StageItem(6);
			Transform stars = first.Find("CD");
			Assert.True(stars.gameObject.activeSelf);
			Assert.False(first.Find("UK").gameObject.activeSelf);
			Assert.Equal(new[] { "ui_star_2", "ui_star_1", "ui_star_2" }, new[] { Sprite(stars, "S1"), Sprite(stars, "S2"), Sprite(stars, "S3") });
			Assert.False(locked.Find("CD").gameObject.activeSelf);
			Assert.Equal("5", locked.Find("UK/LA").GetComponent<UILabel>().text);
			Tap("stageReturnButton");
		}

		// A stage won: its target, once it has come up, smashed by the monster's blows (as its
		// attack strikes a building in reach), each round ending on the results screen.
		[Fact]
		public void AWonStageIsSettledOnTheResultsScreenAndOpensTheNextStageOnTheStageList()
		{
			int coins = GameData.coinNum;
			Tap("stageModeButton");
			Play(2);
			Assert.Equal("STAGE 2 CLEAR", Label("titleLabel"));
			// The target mission's star; the stage's first clear pays 250 and the mission 50.
			Assert.Equal("1/3", Label("starLabel"));
			Assert.True(GameData.stageState[1]);
			Assert.True(GameData.stageMissionState[1, 0]);
			Assert.True(int.Parse(Label("coinLabel")) >= 300);
			Assert.Equal(coins + int.Parse(Label("coinLabel")), GameData.coinNum);
			Assert.Equal(250 + (int)(CharacterStatus.Instance.Damage / 1000000), int.Parse(Label("expLabel")));

			// Restart after the latest stage leads to the stage list, where stage 3 has opened.
			Tap("restartButtonOnGameOver");
			Until(() => UIManager.Peek() == UIState.Stage);
			Assert.Equal(UIState.Stage, UIManager.Peek());
			Assert.Equal(3, GameData.curStage);
			Assert.False(StageItem(3).Find("UK").gameObject.activeSelf);
			Play(3);
			Assert.Equal("STAGE 3 CLEAR", Label("titleLabel"));
			Tap("homeButtonOnGameOver");
			Until(() => UIManager.Peek() == UIState.Home);
			Assert.Equal(UIState.Home, UIManager.Peek());
		}

		// An endless round lost: the monster smashes the buildings nearest to it until the wanted
		// level brings the police and the army, then stands until they wear it down (about three
		// minutes of play in the runs seen).
		[Fact]
		public void ALostEndlessRoundIsSettledOnTheResultsScreenWithoutTouchingTheStages()
		{
			ulong damage = GameData.damage;
			int deaths = GameData.deathCount, buildings = GameData.destroyedBuilding, stars = GameData.stageStar, coins = GameData.coinNum;
			Tap("endlessModeButton");
			Assert.Equal(UIState.Playing, UIManager.Peek());
			Assert.False(GameController.IsStageMode);
			CharacterStatus cs = CharacterStatus.Instance;
			Vector3 at = PlayerController.Instance.character.position;
			Building[] near = UnityEngine.Object.FindObjectsOfType<Building>();
			Array.Sort(near, (a, b) => (a.transform.position - at).sqrMagnitude.CompareTo((b.transform.position - at).sqrMagnitude));
			for (int i = 0, smashed = 0; i < near.Length && (cs.WantedLevel < 1 || smashed < 30); i++)
			{
				if (near[i].IsBuilding && near[i].Attack(true))
					smashed++;
				EngineLoop.Step(Frame);
			}
			for (int i = 0; i < 60 && UIManager.Peek() != UIState.GameOver; i++)
				EngineLoop.Run(10f, Frame);
			EngineLoop.Run(2f, Frame);

			Assert.Equal(UIState.GameOver, UIManager.Peek());
			Assert.Equal("GAME OVER", Label("titleLabel"));
			// The figures of the round, added to the totals (the fight may go on a moment after).
			ulong roundDamage = ulong.Parse(Label("damageLabel"));
			Assert.True(roundDamage > 0 && roundDamage <= cs.Damage);
			Assert.Equal((roundDamage / 1000000).ToString(), Label("expLabel"));
			Assert.Equal(coins + int.Parse(Label("coinLabel")), GameData.coinNum);
			Assert.Equal(damage + roundDamage, GameData.damage);
			Assert.Equal(deaths + 1, GameData.deathCount);
			Assert.True(GameData.destroyedBuilding - buildings >= 30);
			Assert.Equal(stars, GameData.stageStar);
			// 25 buildings in one round: King Kang's achievement No 2 is complete.
			Assert.True(Array.Find(GameData.achievementProgress[0], p => p.No == 2).Progress >= 1f);

			Tap("homeButtonOnGameOver");
			Until(() => UIManager.Peek() == UIState.Home);
			Tap("achievementButton");
			Tap("statisticButton");
			Assert.Equal(GameData.damage.ToString(), Label("damage"));
			Assert.Equal(GameData.deathCount.ToString(), Label("death"));
			Tap("statisticReturnButton");
			Tap("achievementReturnButton");
		}

		static void Play(int stage)
		{
			Tap(StageItem(stage).name);
			Assert.Equal(UIState.Playing, UIManager.Peek());
			Building target = null;
			Until(() => (target = Array.Find(UnityEngine.Object.FindObjectsOfType<Building>(), b => b.IsTarget)) != null);
			Assert.NotNull(target);
			for (int i = 0; i < 100 && !StageManager.Instance.IsAllTargetFinished; i++)
			{
				target.Attack(CharacterStatus.Instance.Attack);
				EngineLoop.Step(Frame);
			}
			Until(() => UIManager.Peek() == UIState.GameOver);
			EngineLoop.Run(2f, Frame);
			Assert.Equal(UIState.GameOver, UIManager.Peek());
		}

		// Lets the game run until the condition holds, 10 s at most.
		static void Until(Func<bool> condition)
		{
			for (int i = 0; i < 300 && !condition(); i++)
				EngineLoop.Step(Frame);
		}

		// The stage list's item that shows that stage.
		static Transform StageItem(int stage)
		{
			foreach (UILabel label in UnityEngine.Object.FindObjectsOfType<UILabel>())
				if (label.name == "ST" && label.text == stage.ToString())
					return label.transform.parent;
			return null;
		}

		static string Label(string name)
		{
			foreach (UILabel label in UnityEngine.Object.FindObjectsOfType<UILabel>())
				if (label.name == name)
					return label.text;
			return null;
		}

		static string Sprite(Transform parent, string name)
		{
			return parent.Find(name).GetComponent<UISprite>().spriteName;
		}
	}
}

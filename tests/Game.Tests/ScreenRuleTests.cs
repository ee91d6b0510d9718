using System;
using System.Globalization;
using System.IO;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// The main scene loaded in this process (the only test class that does so: one scene a process),
	// from a saved game at its second launch, on the home screen with the offer running, stage 1
	// cleared with two of its missions. Each test starts from home, closing the offer that pops at
	// launch if it is still open.
	public class ScreenRuleTests : IClassFixture<ScreenRuleTests.Scene>
	{
		const float Frame = 1f / 30f;

		public sealed class Scene
		{
			public readonly string PrefsPath = Path.Combine(Path.GetTempPath(), "game-rule-" + Guid.NewGuid().ToString("N") + ".txt");

			public Scene()
			{
				CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
				string save = "ftLn\tFalse\nstgStt_0\tTrue\nstgMsn_0_0\tTrue\nstgMsn_0_2\tTrue\nstgSta\t2\ncurStg\t2\n";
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
			Transform[] items = new Transform[3];
			foreach (UILabel label in UnityEngine.Object.FindObjectsOfType<UILabel>())
				if (label.name == "ST" && int.Parse(label.text) <= 3)
					items[int.Parse(label.text) - 1] = label.transform.parent;

			string[] Stars(Transform item)
			{
				Transform cd = item.Find("CD");
				return cd.gameObject.activeSelf ? new[] { Sprite(cd, "S1"), Sprite(cd, "S2"), Sprite(cd, "S3") } : null;
			}
			Assert.Equal(new[] { "ui_star_2", "ui_star_1", "ui_star_2" }, Stars(items[0]));
			Assert.Equal(new[] { "ui_star_1", "ui_star_1", "ui_star_1" }, Stars(items[1]));
			Assert.False(items[1].Find("UK").gameObject.activeSelf);
			Assert.Null(Stars(items[2]));
			Assert.Equal("2", items[2].Find("UK/LA").GetComponent<UILabel>().text);
			Tap("stageReturnButton");
		}

		static string Sprite(Transform parent, string name)
		{
			return parent.Find(name).GetComponent<UISprite>().spriteName;
		}
	}
}

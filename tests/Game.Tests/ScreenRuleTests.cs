using System;
using System.Collections;
using System.Collections.Generic;
using System.Dynamic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.Loader;
using Xunit;

namespace Game.Tests
{
	// The main scene loaded in this process, but in a load context of its own (fresh copies of the
	// game and the stand-ins, so that their statics and singletons stay apart from the other tests'),
	// from a saved game at its second launch, on the home screen with the offer running, stage 1
	// cleared with two of its missions and 30 stars (endless mode open). The game's types are
	// reached by name and its objects through `dynamic`. Each test starts from home, closing the
	// offer that pops at launch if it is still open, and ends there.
	public class ScreenRuleTests : IClassFixture<ScreenRuleTests.Scene>
	{
		const float Frame = 1f / 30f;

		public sealed class Scene : IDisposable
		{
			sealed class Context : AssemblyLoadContext
			{
				public Context() : base("screens", true) { }

				protected override Assembly Load(AssemblyName name)
				{
					if (name.Name != "Game" && name.Name != "Stubs")
						return null;
					return LoadFromAssemblyPath(Path.Combine(AppContext.BaseDirectory, name.Name + ".dll"));
				}
			}

			readonly Context context = new Context();
			readonly Assembly game, stubs;
			public readonly string PrefsPath = Path.Combine(Path.GetTempPath(), "game-rule-" + Guid.NewGuid().ToString("N") + ".txt");

			public Scene()
			{
				CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
				stubs = context.LoadFromAssemblyName(new AssemblyName("Stubs"));
				game = context.LoadFromAssemblyName(new AssemblyName("Game"));
				string save = "ftLn\tFalse\nrate\tTrue\nstgStt_0\tTrue\nstgMsn_0_0\tTrue\nstgMsn_0_2\tTrue\nstgSta\t30\ncurStg\t2\n";
				for (int i = 0; i < 16; i++)
					save += "gdfd_" + i + "\tTrue\n";
				File.WriteAllText(PrefsPath, save);
				Static("PreviewLabs.PlayerPrefs").FilePath = PrefsPath;
				Static("UnityEngine.Random").InitState(1);
				Static("MainScene").Load();
				Static("UnityEngine.EngineLoop").Run(3f, Frame);
			}

			public Type Type(string name)
			{
				return game.GetType(name) ?? stubs.GetType(name) ?? throw new ArgumentException(name);
			}

			public dynamic Static(string name)
			{
				return new StaticMembers(Type(name));
			}

			public void Dispose()
			{
				context.Unload();
			}
		}

		// A type's public static members, as `dynamic`.
		sealed class StaticMembers : DynamicObject
		{
			const BindingFlags Flags = BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy;
			readonly Type type;

			public StaticMembers(Type type) { this.type = type; }

			public override bool TryGetMember(GetMemberBinder binder, out object result)
			{
				PropertyInfo p = type.GetProperty(binder.Name, Flags);
				FieldInfo f = type.GetField(binder.Name, Flags);
				result = p != null ? p.GetValue(null) : f?.GetValue(null);
				return p != null || f != null;
			}

			public override bool TrySetMember(SetMemberBinder binder, object value)
			{
				type.GetProperty(binder.Name, Flags).SetValue(null, value);
				return true;
			}

			public override bool TryInvokeMember(InvokeMemberBinder binder, object[] args, out object result)
			{
				foreach (MethodInfo m in type.GetMethods(Flags))
					if (m.Name == binder.Name && !m.IsGenericMethod && m.GetParameters().Length == args.Length)
					{
						result = m.Invoke(null, args);
						return true;
					}
				result = null;
				return false;
			}
		}

		readonly Scene scene;
		readonly dynamic GameData, UIManager, EngineLoop;

		public ScreenRuleTests(Scene scene)
		{
			this.scene = scene;
			GameData = scene.Static("GameData");
			UIManager = scene.Static("UIManager");
			EngineLoop = scene.Static("UnityEngine.EngineLoop");
			if (State() == "Sale")
				Tap("saleReturnButton");
			Assert.Equal("Home", State());
		}

		string State()
		{
			return UIManager.Peek().ToString();
		}

		IEnumerable All(string type)
		{
			return (IEnumerable)scene.Static("UnityEngine.Object").FindObjectsOfType(scene.Type(type));
		}

		// The active object of that name that can be tapped, or null.
		dynamic Find(string name)
		{
			foreach (dynamic t in All("UnityEngine.Transform"))
				if (t.name == name && t.GetComponent(scene.Type("UnityEngine.Collider")) != null)
					return t.gameObject;
			return null;
		}

		void Tap(string name)
		{
			Assert.True((bool)scene.Static("UICamera").Tap(Find(name)), "cannot tap " + name);
			EngineLoop.Run(2f, Frame);
		}

		// Lets the game run until the condition holds, 10 s at most.
		void Until(Func<bool> condition)
		{
			for (int i = 0; i < 300 && !condition(); i++)
				EngineLoop.Step(Frame);
		}

		string Label(string name)
		{
			foreach (dynamic label in All("UILabel"))
				if (label.name == name)
					return label.text;
			return null;
		}

		// The stage list's item that shows that stage.
		dynamic StageItem(int stage)
		{
			foreach (dynamic label in All("UILabel"))
				if (label.name == "ST" && label.text == stage.ToString())
					return label.transform.parent;
			return null;
		}

		string Sprite(dynamic parent, string name)
		{
			return parent.Find(name).GetComponent(scene.Type("UISprite")).spriteName;
		}

		[Fact]
		public void ASalePurchaseUnlocksItsMonsterEndsTheOfferAndRemovesTheSaleButtons()
		{
			// While the offer runs, it pops over the monster store and its return button goes back
			// to the store.
			scene.Static("UISalePop").Instance.AddSalePop();
			Tap("monsterButton");
			Assert.Equal("Sale", State());
			Tap("saleReturnButton");
			Assert.Equal("Monster", State());
			Assert.True((bool)scene.Static("UIMain").Instance.monsterWindow.activeSelf);
			Tap("monsterReturnButton");

			Tap("saleButton");
			Assert.Equal("Sale", State());
			Assert.True((bool)GameData.GetLock(2));
			int sp = GameData.sp[2];
			int coins = GameData.coinNum;

			scene.Static("Platform").Instance.OnPurchaseSuccess("sale_999");
			EngineLoop.Run(2f, Frame);

			Assert.False((bool)GameData.GetLock(2));
			Assert.Equal(sp + 12, (int)GameData.sp[2]);
			Assert.Equal(coins, (int)GameData.coinNum);
			Assert.True((bool)GameData.IsSaleEnd);
			Assert.Contains("sled\tTrue", File.ReadAllText(scene.PrefsPath));
			Assert.Equal("Home", State());
			Assert.Null(Find("saleButton"));
			Assert.Null(Find("gameOverSaleButton"));
			Assert.Null(Find("saleWindow"));
			// The offer never pops again, even when a pop is set up.
			dynamic pop = scene.Static("UISalePop").Instance;
			pop.AddSalePop();
			Assert.False((bool)pop.IsPopOnStore());
		}

		[Fact]
		public void TheStageListShowsTheStarsOfTheMissionsDoneAndTheStarsNeededForALockedStage()
		{
			Tap("stageModeButton");
			dynamic first = StageItem(1), locked = StageItem(6);
			dynamic stars = first.Find("CD");
			Assert.True((bool)stars.gameObject.activeSelf);
			Assert.False((bool)first.Find("UK").gameObject.activeSelf);
			Assert.Equal(new[] { "ui_star_2", "ui_star_1", "ui_star_2" }, new[] { Sprite(stars, "S1"), Sprite(stars, "S2"), Sprite(stars, "S3") });
			Assert.False((bool)locked.Find("CD").gameObject.activeSelf);
			Assert.Equal("5", (string)locked.Find("UK/LA").GetComponent(scene.Type("UILabel")).text);
			Tap("stageReturnButton");
		}

		// The daily bonus's third day gives Godzzila and leads to the store on its card (the
		// claim needs the server's day, so the test closes the bonus as the claim does).
		[Fact]
		public void TheBonusMonsterOpensTheStoreOnThatMonster()
		{
			Tap("bonusButton");
			Assert.Equal("Bonus", State());
			scene.Static("UIMain").Instance.CloseBonusWindow(true);
			EngineLoop.Run(2f, Frame);
			if (State() == "Sale")
				Tap("saleReturnButton");
			Assert.Equal("Monster", State());
			Assert.Equal(1, (int)scene.Static("UIMain").Instance.monsterController.Current);
			Assert.Equal("GODZZILRA", Label("nameLabel"));
			Assert.NotNull(Find("prevButton"));
			Tap("monsterReturnButton");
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
			Assert.True((bool)GameData.stageState[1]);
			Assert.True((bool)GameData.stageMissionState[1, 0]);
			Assert.True(int.Parse(Label("coinLabel")) >= 300);
			Assert.Equal(coins + int.Parse(Label("coinLabel")), (int)GameData.coinNum);
			Assert.Equal(250 + ulong.Parse(Label("damageLabel")) / 1000000, ulong.Parse(Label("expLabel")));

			// Restart after the latest stage leads to the stage list, where stage 3 has opened.
			Tap("restartButtonOnGameOver");
			Until(() => State() == "Stage");
			Assert.Equal("Stage", State());
			Assert.Equal(3, (int)GameData.curStage);
			Assert.False((bool)StageItem(3).Find("UK").gameObject.activeSelf);
			Play(3);
			Assert.Equal("STAGE 3 CLEAR", Label("titleLabel"));
			Tap("homeButtonOnGameOver");
			Until(() => State() == "Home");
			Assert.Equal("Home", State());
		}

		void Play(int stage)
		{
			Tap((string)StageItem(stage).name);
			Assert.Equal("Playing", State());
			dynamic target = null;
			Until(() =>
			{
				foreach (dynamic b in All("Building"))
					if (b.IsTarget)
						target = b;
				return target != null;
			});
			Assert.NotNull(target);
			dynamic stages = scene.Static("StageManager").Instance;
			for (int i = 0; i < 100 && !stages.IsAllTargetFinished; i++)
			{
				target.Attack(scene.Static("CharacterStatus").Instance.Attack);
				EngineLoop.Step(Frame);
			}
			Until(() => State() == "GameOver");
			EngineLoop.Run(2f, Frame);
			Assert.Equal("GameOver", State());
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
			Assert.Equal("Playing", State());
			Assert.False((bool)scene.Static("GameController").IsStageMode);
			dynamic cs = scene.Static("CharacterStatus").Instance;
			dynamic at = scene.Static("PlayerController").Instance.character.position;
			List<dynamic> near = new List<dynamic>();
			foreach (dynamic b in All("Building"))
				near.Add(b);
			near.Sort((a, b) => ((float)(a.transform.position - at).sqrMagnitude).CompareTo((float)(b.transform.position - at).sqrMagnitude));
			for (int i = 0, smashed = 0; i < near.Count && (cs.WantedLevel < 1 || smashed < 30); i++)
			{
				if (near[i].IsBuilding && near[i].Attack(true))
					smashed++;
				EngineLoop.Step(Frame);
			}
			for (int i = 0; i < 60 && State() != "GameOver"; i++)
				EngineLoop.Run(10f, Frame);
			EngineLoop.Run(2f, Frame);

			Assert.Equal("GameOver", State());
			Assert.Equal("GAME OVER", Label("titleLabel"));
			// The figures of the round, added to the totals (the fight may go on a moment after).
			ulong roundDamage = ulong.Parse(Label("damageLabel"));
			Assert.True(roundDamage > 0 && roundDamage <= (ulong)cs.Damage);
			Assert.Equal((roundDamage / 1000000).ToString(), Label("expLabel"));
			Assert.Equal(coins + int.Parse(Label("coinLabel")), (int)GameData.coinNum);
			Assert.Equal(damage + roundDamage, (ulong)GameData.damage);
			Assert.Equal(deaths + 1, (int)GameData.deathCount);
			Assert.True(GameData.destroyedBuilding - buildings >= 30);
			Assert.Equal(stars, (int)GameData.stageStar);
			// 25 buildings in one round: King Kang's achievement No 2 is complete.
			foreach (dynamic p in GameData.achievementProgress[0])
				if (p.No == 2)
					Assert.True(p.Progress >= 1f);

			Tap("homeButtonOnGameOver");
			Until(() => State() == "Home");
			Tap("achievementButton");
			Tap("statisticButton");
			Assert.Equal(GameData.damage.ToString(), Label("damage"));
			Assert.Equal(GameData.deathCount.ToString(), Label("death"));
			Tap("statisticReturnButton");
			Tap("achievementReturnButton");
		}
	}
}

using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
	// The monster's animation and its shadow on objects of their own in this process; the loop is
	// stepped for their updates.
	public class PlayerTests
	{
		const float Frame = 1f / 30f;

		// Frostina (variant 3) draws her attack from all three clips. The third, like the other two,
		// plays over the idle on the attack layer, at her attack speed (here raised by Dex Lv33).
		[Fact]
		public void FrostinasThirdAttackPlaysOverTheIdleAtHerAttackSpeed()
		{
			var current = typeof(GameController).GetProperty("current");
			int was = GameController.current;
			float speed = SkillManager.atkAnimSpeed[3];
			GameObject model = new GameObject("model");
			try
			{
				current.SetValue(null, 3);
				SkillManager.atkAnimSpeed[3] = 1.2f;
				Animation anim = model.AddComponent<Animation>();
				foreach (string clip in new[] { "zou", "yuandi", "yuandi2", "gongji1", "gongji2", "gongji3", "baoji", "bisha", "siwang" })
					anim.AddClip(new AnimationClip { name = clip, length = 0.8f }, clip);
				PlayerAnimation player = model.AddComponent<PlayerAnimation>();
				player.Init();
				Random.InitState(1);
				for (int i = 0; i < 64 && !anim.IsPlaying("gongji3"); i++)
					player.Attack(true);

				Assert.True(anim.IsPlaying("gongji3"));
				Assert.True(anim.IsPlaying("yuandi"));
				EngineLoop.Run(0.7f, Frame);
				Assert.True(player.IsAtkFinished());
			}
			finally
			{
				current.SetValue(null, was);
				SkillManager.atkAnimSpeed[3] = speed;
				Object.DestroyImmediate(model);
			}
		}

		// The shadow keeps the place beside the monster that it starts at, wherever the monster starts.
		[Fact]
		public void TheShadowStaysWhereItStartsBesideAMonsterAwayFromTheOrigin()
		{
			bool paused = GameController.IsPaused;
			GameObject monster = new GameObject("monster");
			GameObject shadow = new GameObject("shadow");
			try
			{
				GameController.Pause(false);
				monster.transform.position = new Vector3(300f, 0f, 150f);
				shadow.transform.position = new Vector3(300f, 0.5f, 150f);
				shadow.AddComponent<ShadowManager>().character = monster.transform;
				EngineLoop.Run(1f, Frame);

				Assert.True(Vector3.Distance(new Vector3(300f, 0.5f, 150f), shadow.transform.position) < 0.01f, shadow.transform.position.ToString());
			}
			finally
			{
				GameController.Pause(paused);
				Object.DestroyImmediate(shadow);
				Object.DestroyImmediate(monster);
			}
		}
	}
}

using UnityEngine;
using System.Collections.Generic;
using MovementEffects;

/// <summary>
/// Results screen of a round (on the game-over window). HandleStatics settles the round into
/// GameData (stage, missions, statistics, exp, achievements) at once and shows its figures,
/// counting them up unless an ad or the rating prompt covers the screen.
/// </summary>
public class UIGameOver : Singleton<UIGameOver>
{
	public UILabel titleLabel;
	public UILabel damageLabel;
	public UILabel coinLabel;
	public UILabel expLabel;
	public UILabel levelLabel;
	public UILabel starLabel;

	const float countTime = 1f;

	CoroutineHandle countHandle;

	/// <summary>
	/// A stage round whose targets are all smashed. Read at the end of the round: StageManager
	/// keeps IsAllTargetFinished until the next StageManager.Init.
	/// </summary>
	public static bool isStageSuccess
	{
		get { return GameController.IsStageMode && Singleton<StageManager>.Instance.IsAllTargetFinished; }
	}

	/// <summary>
	/// Set by HandleStatics while the monster has skill points to spend; UIMonster then shows its
	/// tip when the store is entered from the game-over screen.
	/// </summary>
	public static bool IsSpTip
	{
		get;
		private set;
	}

	public static void SetSpTip(bool state)
	{
		IsSpTip = state;
	}

	public void KillCoroutines()
	{
		Timing.KillCoroutines(countHandle);
	}

	/// <param name="isCovered">An ad or the rating prompt covers the screen: show the figures at once.</param>
	public void HandleStatics(bool isCovered)
	{
		CharacterStatus cs = Singleton<CharacterStatus>.Instance;
		StageManager sm = Singleton<StageManager>.Instance;
		int monster = GameController.current;
		bool isStage = GameController.IsStageMode;
		bool isSuccess = isStageSuccess;
		int stage = sm.Current - 1;

		// Missions: a last check, since UIMission polls only every 10 s. A stage mission done once
		// keeps its star and pays nothing again (UIMission zeroes its reward).
		int bonus = 0;
		int stars = 0;
		for (int i = 0; i < UIMission.missionNum; ++i)
		{
			UIMission.UpdateState(i);
			if (UIMission.missionState[i])
			{
				++stars;
				bonus += UIMission.GetReward(i);
				if (isStage && !GameData.stageMissionState[stage, i])
				{
					GameData.SetStageMission(stage, i);
					GameData.SetStageStar();
				}
			}
		}

		// Stage: cleared; its coin reward on the first clear only, its exp on every clear.
		int exp = cs.GetIncreasedExp();
		if (isSuccess)
		{
			if (!GameData.stageState[stage])
				bonus += sm.CurStageData.stageReward;
			exp += sm.CurStageData.exp;
			GameData.SetStageState(stage);
			Platform.FlurrySend(GameData.flurryLevel, GameData.flurryLevelWin, sm.Current.ToString());
		}
		else if (isStage)
			Platform.FlurrySend(GameData.flurryLevel, GameData.flurryLevelFail, sm.Current.ToString());

		// Pickups reached the coins during play; rewards are added here.
		if (bonus > 0)
			GameData.SetCoin(GameData.coinNum + bonus);
		int coins = cs.coinGain + bonus;

		GameData.damage += cs.Damage;
		GameData.destroyedBuilding += cs.destroyedBuilding;
		GameData.destroyedCar += cs.destroyedCar;
		GameData.destroyedChariot += cs.destroyedChariot;
		GameData.destroyedAirplane += cs.destroyedAirplane;
		GameData.collectedCoin += coins;
		if (cs.Hp <= 0f)
			++GameData.deathCount;
		GameData.SetStatistic();

		// Exp stops at max level, as GameController.Init caps it there.
		if (cs.Level < GameController.maxLevel[monster])
		{
			cs.UpdateExp(exp);
			while (cs.LevelUp()) { }
		}
		else
			exp = 0;
		SetSpTip(GameData.sp[monster] > 0);

		// Achievements 2..9 of this monster; thresholds are UIAchievement's goals.
		int[,] goal = UIAchievement.achievementThreshold[monster];
		int army = cs.destroyedChariot + cs.destroyedAirplane;
		SetProgress(monster, 2, (float)cs.destroyedBuilding / goal[2, 0], false);
		SetProgress(monster, 3, (float)cs.destroyedBuilding / goal[3, 0], true);
		SetProgress(monster, 4, (float)army / goal[4, 0], false);
		SetProgress(monster, 5, (float)army / goal[5, 0], true);
		SetProgress(monster, 6, (float)coins / goal[6, 0], false);
		SetProgress(monster, 7, (float)coins / goal[7, 0], true);
		SetProgress(monster, 8, (float)GameData.level[monster] / goal[8, 0], false);
		SetProgress(monster, 9, (float)GameData.level[monster] / goal[9, 0], false);
		UIAchievement.RefreshSequence(monster);

		GameData.SaveData();
		Platform.Instance.UpdateUI();

		if (!isStage)
			titleLabel.text = "GAME OVER";
		else
			titleLabel.text = "STAGE " + sm.Current + (isSuccess ? " CLEAR" : " FAILED");
		levelLabel.text = "Lv " + GameData.level[monster];
		starLabel.text = stars + "/" + UIMission.missionNum;
		KillCoroutines();
		if (isCovered)
			ShowFigures(cs.Damage, coins, exp, 1f);
		else
			countHandle = Timing.RunCoroutine(CountUp(cs.Damage, coins, exp));
	}

	/// <summary>
	/// A round figure only raises progress (max); a total adds to it. Claimed or complete
	/// achievements are left alone.
	/// </summary>
	static void SetProgress(int monster, int no, float value, bool isAdded)
	{
		AchievementProgress[] list = GameData.achievementProgress[monster];
		for (int j = 0; j < list.Length; ++j)
		{
			if (list[j].No == no)
			{
				if (list[j].Claimed || list[j].Progress >= 1f)
					return;
				float progress = isAdded ? list[j].Progress + value : Mathf.Max(list[j].Progress, value);
				GameData.SetAchievementProgress(monster, j, progress);
				if (progress >= 1f)
					UIAchievementNotify.IsNotify = true;
				return;
			}
		}
	}

	IEnumerator<float> CountUp(ulong damage, int coins, int exp)
	{
		// Unscaled: the game-over tween runs at time scale 2.
		for (float t = 0f; t < countTime; t += Time.unscaledDeltaTime)
		{
			ShowFigures(damage, coins, exp, t / countTime);
			yield return Timing.WaitForOneFrame;
		}
		ShowFigures(damage, coins, exp, 1f);
	}

	void ShowFigures(ulong damage, int coins, int exp, float ratio)
	{
		damageLabel.text = ((ulong)(damage * (double)ratio)).ToString();
		coinLabel.text = ((int)(coins * ratio)).ToString();
		expLabel.text = ((int)(exp * ratio)).ToString();
	}
}

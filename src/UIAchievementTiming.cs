/*
 * Runs the daily reset for repeatable achievements. The next reset time is kept in ticks in
 * limitedTime and saved to PlayerPrefs. On the very first run the deadline is set and no refresh
 * happens. Later runs load the saved deadline and call RefreshAchievement, which moves the
 * deadline forward and zeroes the repeatable entries once it has passed.
 */
using System;
using UnityEngine;

public class UIAchievementTiming : Singleton<UIAchievementTiming>
{
	private const long FIXED_POINT_TICKS = 288000000000L;
	private bool isInit = false;
	private bool isFirst = true;
	
	private string IS_FIRST = "isFirstAchieve";
	
	private static long limitedTime;
	private static string LIMITED_TIME = "achieveTime";
	
	private void Start()
	{
		Init();
	}
	
	public void Init()
	{
		// Start and outside callers may both reach this, so the flag keeps the setup to once.
		if(isInit)
			return;
		isInit = true;
		isFirst = PreviewLabs.PlayerPrefs.GetBool(IS_FIRST, true);
		if(isFirst)
			SetLimitedTime();
		else if(GetLimitedTime())
			RefreshAchievement();
	}
	
	public static void RefreshAchievement()
	{
		bool isResetDue = (GetTimeLeft() < 0);
		if(isResetDue)
			AddLimitedTime();
			
		int[] targetIndex = new int[]{ -1, -1 };
		for(int ci=0; ci<4; ++ci)
		{
			for(int j=0; j<UIAchievement.achievementNum; ++j)
			{
				if(GameData.achievementProgress[ci][j].No == 0)
				{
					targetIndex[0] = j;
					continue;
				}
				if(GameData.achievementProgress[ci][j].No == 1)
				{
					targetIndex[1] = j;
					continue;	
				}
			}
			
			if(isResetDue)
			{
				GameData.SetAchievementProgress(ci, targetIndex[0], 0);
				GameData.SetAchievementClaim(ci, targetIndex[0], false);
				
				GameData.SetAchievementProgress(ci, targetIndex[1], 0);
				GameData.SetAchievementClaim(ci, targetIndex[1], false);
			}
			else
				GameData.lastDailyOnlineProgress[ci] = GameData.achievementProgress[ci][targetIndex[1]].Progress;
			
			AchievementProgress[] p = GameData.achievementProgress[ci];
			
			for(int i=0; i<UIAchievement.achievementNum; ++i)
			{
				if(isResetDue && UIAchievement.isRefreshable[p[i].No])
				{
					if(p[i].Claimed)
						GameData.SetAchievementClaim(ci, i, false);
					GameData.SetAchievementProgress(ci, i, 0);
				}
			}
			UIAchievement.RefreshSequence(ci);
			GameData.SetAchievement(ci);
		}
		GameData.SaveData();
	}
	
	private bool GetLimitedTime()
	{
		UIAchievementTiming.limitedTime = PreviewLabs.PlayerPrefs.GetLong(LIMITED_TIME, -1);
		if(UIAchievementTiming.limitedTime < 0)
			return false;
		return true;
	}
	
	private void SetLimitedTime()
	{
		// First deadline: today's midnight plus the fixed offset plus one day.
		UIAchievementTiming.limitedTime = System.DateTime.Today.Ticks + FIXED_POINT_TICKS + TimeSpan.TicksPerDay;
		PreviewLabs.PlayerPrefs.SetLong(LIMITED_TIME, UIAchievementTiming.limitedTime);
		if(isFirst)
		{
			isFirst = false;
			PreviewLabs.PlayerPrefs.SetBool(IS_FIRST, isFirst);
		}
	}
	
	private static void AddLimitedTime()
	{
		// Moves forward by whole days until the deadline is in the future. Example: 1.5 days
		// overdue gives 1 + 1 = 2 days added, leaving half a day.
		UIAchievementTiming.limitedTime += ((System.DateTime.Now.Ticks - UIAchievementTiming.limitedTime) / TimeSpan.TicksPerDay + 1) * TimeSpan.TicksPerDay;
		PreviewLabs.PlayerPrefs.SetLong(LIMITED_TIME, UIAchievementTiming.limitedTime);
	}
	
	private static int GetTimeLeft()
	{
		// Seconds remaining; a negative value means the deadline has passed.
		return (int)((limitedTime - System.DateTime.Now.Ticks) / TimeSpan.TicksPerSecond);
	}
}

/*
 * Holds the global flag for an unclaimed finished achievement; Notify hides this object when the
 * flag is false and never shows it.
 */
using UnityEngine;

public class UIAchievementNotify : Singleton<UIAchievementNotify>
{
	private static bool isNotify = false;
	public static bool IsNotify{
		get{ return UIAchievementNotify.isNotify; }
		set{ UIAchievementNotify.isNotify = value; }
	}
	public void Notify()
	{
		if(!IsNotify)
			NGUITools.SetActive(gameObject, false);
	}
}

/*
 * Seven-day login bonus window. Init reads the claimable day (-1 for none) and the claim count
 * from Platform, then shows the "Got" marks for the days already taken. The button first claims
 * and then acts as the close button. On close, it reports whether the day-3 monster was unlocked.
 */
using UnityEngine;

public class UIBonus : MonoBehaviour
{
	private const int maxNum = 7;
	
	public GameObject claimButton;
	public UILabel claimLabel;
	public GameObject day3Monster;
	public GameObject day3Gold;
	
	GameObject[] claimedGo = new GameObject[maxNum];
	
	int bonusDay = -1;
	bool isCanClaim = false;
	bool isGotMonster = false;
	
	readonly string[] claimStr = new string[2] { "CLAIM", "CLOSE" };
	/// <summary>
	/// Coins per day index; for example, bonusDay 1 pays 2500.
	/// </summary>
	static readonly int[] reward = new int[7] { 200, 2500, 10000, 1500, 2000, 2500, 20000 };
	
	void Awake()
	{
		for(int i=0; i<maxNum; ++i)
			claimedGo[i] = transform.FindChild(i + "/Got").gameObject;
		UIEventListener.Get(claimButton).onClick += OnClickClaimButton;
	}
	
	public void Init()
	{
		isGotMonster = false;
		long time = Platform.GetServerTime();
		bonusDay = Platform.GetBonusDayCount();
		// Wrapped to the seven-day cycle, so 9 claims show as 2.
		int claimed = Platform.GetBonusAlreadyGet() % maxNum;
		
		// While monster lock 1 is set, day 3 offers the monster instead of gold.
		if(GameData.GetLock(1))
		{
			NGUITools.SetActive(day3Gold, false);
			NGUITools.SetActive(day3Monster, true);
		}
		else
		{
			NGUITools.SetActive(day3Monster, false);
			NGUITools.SetActive(day3Gold, true);
		}
		if(bonusDay != -1)
		{
			isCanClaim = true;
			int i=0;
			for(; i<bonusDay; ++i)
				NGUITools.SetActive(claimedGo[i], true);
			claimLabel.text = claimStr[0];
			NGUITools.SetActive(claimedGo[i], false);
			++i;
			for(; i<maxNum; ++i)
				NGUITools.SetActive(claimedGo[i], false);
		}
		else
		{
			isCanClaim = false;
			int i=0;
			for(; i<claimed; ++i)
				NGUITools.SetActive(claimedGo[i], true);
			claimLabel.text = claimStr[1];
			if(time == -1)
				NGUITools.SetActive(claimedGo[i], false);
			else
				NGUITools.SetActive(claimedGo[i], true);
			++i;
			for(; i<maxNum; ++i)
				NGUITools.SetActive(claimedGo[i], false);
		}
	}
	
	void OnClickClaimButton(GameObject button)
	{
		AudioManager.Instance.PlaySound(AudioManager.BUTTON);
		if(isCanClaim)
		{
			isCanClaim = false;
			claimLabel.text = claimStr[1];
			Platform.SetBonusDay();
			// Day index 2 unlocks the monster instead of paying coins, and only while it is still
			// locked.
			if(bonusDay == 2 && GameData.GetLock(1)) // day 3
			{
				GameData.SetLock(1, false);
				GameData.SaveData();
				isGotMonster = true;
				Platform.FlurrySend("DailyBonus", "DailyBonus", "gesila");
			}
			else
			{
				GameData.SetCoin(GameData.coinNum + reward[bonusDay]);
				Platform.FlurrySend("DailyBonus", "DailyBonus", bonusDay.ToString());
			}
			NGUITools.SetActive(claimedGo[bonusDay], true);
		}
		else
			UIMain.Instance.CloseBonusWindow(isGotMonster);
	}
}

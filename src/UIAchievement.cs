/*
 * Shows one monster's ten achievements and lets the player claim finished ones. Each monster has
 * its own array of AchievementProgress entries in GameData. A display slot i shows the entry at
 * position i, and its No picks the achievement kind, which sets the description, icon, target and
 * reward. Claiming pays the reward, re-sorts that monster's entries and redraws every slot.
 * Because slots can then hold different kinds, every lookup goes through No. After each claim the
 * shared notify flag is recomputed over all four monsters.
 */
using UnityEngine;

public class UIAchievement : UISelection
{
	public GameObject monsterSelectionWindow;
	public UIScrollView achievementItemScrollView;
	public const int achievementNum = 10;
	
	public UILabel nameLabel;
	public GameObject[] claimButton;
    public UILabel[] claimLabel;
	public UILabel[] description;
	public UISprite[] logo;
	public UIProgressBar[] progress;
	public UISprite[] rewardSprite;
	public UILabel[] rewardLabel;
	
	/// <summary>
	/// Icons indexed by achievement No, not by display slot.
	/// </summary>
	private string[] spriteName = new []{ "ui_achieve_time1", "ui_achieve_time2",
										  "ui_achieve_building1", "ui_achieve_building2",
										  "ui_achieve_weapon1", "ui_achieve_weapon2",
										  "ui_achieve_cash2", "ui_achieve_cash2",
										  "ui_achieve_lv1", "ui_achieve_lv2" };
	
	private string[] rewardSpriteName = new []{ "ui_achieve_cash2", "ui_skill" };
	
	private UIButton[] claimUIButton = new UIButton[achievementNum];
	
	/// <summary>
	/// Indexed by achievement No; the RefreshAchievement routine in UIAchievementTiming zeroes the
	/// true kinds when the daily deadline passes.
	/// </summary>
	public static readonly bool[] isRefreshable = new []{ true, true, true, false, true, false, true, false, false, false };
	
	/// <summary>
	/// One table per monster index. Row No holds { target, reward }, and a reward of exactly 1 is
	/// paid as one skill point rather than coins; for example, row 3 of table 0 is { 3000, 1 },
	/// giving 1 SP for 3000 buildings.
	/// </summary>
	public static int[][,] achievementThreshold = new []{
		new [,] { { 3, 200 }, { 12, 1200 }, { 25, 500 }, { 3000, 1 }, { 30, 500 }, { 6000, 1 }, { 500, 500 }, { 25000, 1 }, { 5, 1000 }, { 10, 1 } },
		new [,] { { 4, 400 }, { 13, 1400 }, { 30, 600 }, { 3300, 1 }, { 35, 600 }, { 6600, 1 }, { 600, 600 }, { 30000, 1 }, { 6, 2000 }, { 12, 1 } },
		new [,] { { 5, 600 }, { 14, 1600 }, { 35, 750 }, { 3750, 1 }, { 40, 750 }, { 7500, 1 }, { 750, 750 }, { 37500, 1 }, { 7, 3000 }, { 15, 1 } },
		new [,] { { 6, 800 }, { 15, 1800 }, { 40, 1000 }, { 4500, 1 }, { 45, 1000 }, { 9000, 1 }, { 1000, 1000 }, { 50000, 1 }, { 8, 5000 }, { 20, 1 } }
	};
	
	/// <summary>
	/// Indexed by No; kinds 0 to 7 embed the current monster's targets, so they are rebuilt
	/// whenever current changes.
	/// </summary>
	private string[] achievementDescription = new string[achievementNum];
	
	private string CLAIM_STR = "CLAIM";
	private string CLAIMED_STR = "CLAIMED";
	
	protected override void Awake()
	{
		base.Awake();
		
		// Runs before any monster switch, so the texts use whatever current holds at Awake;
		// UpdateDetail rebuilds them for the shown monster.
		RefreshDescription();
		
		for(int i=0; i<achievementNum; ++i)
		{
			claimUIButton[i] = claimButton[i].GetComponent<UIButton>();
		}
		
		UIEventListener.Get(claimButton[0]).onClick += OnClickClaim0Button;
		UIEventListener.Get(claimButton[1]).onClick += OnClickClaim1Button;
		UIEventListener.Get(claimButton[2]).onClick += OnClickClaim2Button;
		UIEventListener.Get(claimButton[3]).onClick += OnClickClaim3Button;
		UIEventListener.Get(claimButton[4]).onClick += OnClickClaim4Button;
		UIEventListener.Get(claimButton[5]).onClick += OnClickClaim5Button;
		UIEventListener.Get(claimButton[6]).onClick += OnClickClaim6Button;
		UIEventListener.Get(claimButton[7]).onClick += OnClickClaim7Button;
		UIEventListener.Get(claimButton[8]).onClick += OnClickClaim8Button;
		UIEventListener.Get(claimButton[9]).onClick += OnClickClaim9Button;
	}
	
	void RefreshDescription()
	{       
		RefreshSpecDescription();
		achievementDescription[8] = "Complete the 1st evolution.";
		achievementDescription[9] = "Full level.";
	}
	
	void RefreshSpecDescription()
	{
		achievementDescription[0] = string.Format("Keep online for {0} minutes.", achievementThreshold[current][0, 0]);
		achievementDescription[1] = string.Format("Daily online for {0} minutes.", achievementThreshold[current][1, 0]);
		achievementDescription[2] = string.Format("Destory {0} buildings in 1 round.", achievementThreshold[current][2, 0]);
		achievementDescription[3] = string.Format("Destory {0} buildings in total.", achievementThreshold[current][3, 0]);
		achievementDescription[4] = string.Format("Destory {0} army weapon in 1 round.", achievementThreshold[current][4, 0]);
		achievementDescription[5] = string.Format("Destory {0} army weapon in total.", achievementThreshold[current][5, 0]);
		achievementDescription[6] = string.Format("Gain {0} cash in 1 round.", achievementThreshold[current][6, 0]);
		achievementDescription[7] = string.Format("Gain {0} cash in total.", achievementThreshold[current][7, 0]);
	}
	
	/// <summary>
	/// Online time is brought up to date before the base selection logic runs, so the progress
	/// values it shows are fresh.
	/// </summary>
	public override void Init(bool isResetIndex, int target = -1)
	{
		GameController.UpdateOnlineTime(GameController.current, false);
		if(isResetIndex)
			current = GameController.current;
		base.Init(isResetIndex, target);
	}
	
	void OnDisable()
	{
		NGUITools.SetActive(monsterSelectionWindow, false);
	}
	
	/// <summary>
	/// One handler per button, because the click callback passes only the GameObject and not the
	/// slot index.
	/// </summary>
	void OnClickClaim0Button(GameObject go)
	{
		OnClickClaimButton(0);
	}
	
	void OnClickClaim1Button(GameObject go)
	{
		OnClickClaimButton(1);
	}
	
	void OnClickClaim2Button(GameObject go)
	{
		OnClickClaimButton(2);
	}
	
	void OnClickClaim3Button(GameObject go)
	{
		OnClickClaimButton(3);
	}
	
	void OnClickClaim4Button(GameObject go)
	{
		OnClickClaimButton(4);
	}
	
	void OnClickClaim5Button(GameObject go)
	{
		OnClickClaimButton(5);
	}
	
	void OnClickClaim6Button(GameObject go)
	{
		OnClickClaimButton(6);
	}
	
	void OnClickClaim7Button(GameObject go)
	{
		OnClickClaimButton(7);
	}
	
	void OnClickClaim8Button(GameObject go)
	{
		OnClickClaimButton(8);
	}
	
	void OnClickClaim9Button(GameObject go)
	{
		OnClickClaimButton(9);
	}
	
	/// <summary>
	/// The button is disabled first, so a second click cannot pay the same reward twice.
	/// </summary>
	void OnClickClaimButton(int index)
	{
		claimUIButton[index].isEnabled = false;
		claimLabel[index].text = CLAIMED_STR;
		// Slot index and achievement No differ; the No selects the reward row. Example: current 0,
		// a slot holding No 2 pays 500 coins.
		int achievementIndex = GameData.achievementProgress[current][index].No;
		int rewardAmount = achievementThreshold[current][achievementIndex, 1];
		if(rewardAmount == 1)
			GameData.SetSP(current, GameData.sp[current] + rewardAmount);
		else
		{
			GameData.SetCoin(GameData.coinNum + rewardAmount);
			Platform.Instance.UpdateUI();
		}
		Platform.FlurrySend("Level", GameController.monsterName[GameData.current] + "Achieve", achievementIndex.ToString());
		// The claim flag is written by slot index before the sort, which may move this entry to
		// another slot.
		GameData.SetAchievementClaim(current, index, true);
		// After the re-sort, UpdateDetail redraws every slot from the new order.
		RefreshSequence(current);
		UpdateDetail();
		UpdateAchievementNotify();
		GameData.SaveData();
	}
	
	/// <summary>
	/// Re-sorts one monster's entries with BubbleSort and writes the result back through
	/// SetAchievement.
	/// </summary>
	public static void RefreshSequence(int index)
	{
		Algorithm.BubbleSort<AchievementProgress>(GameData.achievementProgress[index]);
		GameData.SetAchievement(index);
	}
	
	public override void InitAnim()
	{
		UIViewportSelection.Instance.anim[current].Play();
	}
	
	protected override void UpdateAnim()
	{
		UIViewportSelection.Instance.StopAnim(previous);
		UIViewportSelection.Instance.PlayAnim(current);
	}
	
	protected override void UpdateDetail()
	{
		nameLabel.text = monsterName[current];
		// Descriptions 0 to 7 depend on current, so they are rebuilt before the slots are filled.
		RefreshSpecDescription();
		
		AchievementProgress[] achievementProgress = GameData.achievementProgress[current];
		
		int achievementIndex = 0;
		int rewardAmount = 0;
		
		for(int i=0; i<achievementNum; ++i)
		{
			if(achievementProgress[i].Claimed)
			{
				claimUIButton[i].isEnabled = false;
				claimLabel[i].text = CLAIMED_STR;
			}
			else
			{
				// Progress is a fraction of the target, so 1 or more means the achievement is
				// complete.
				if(achievementProgress[i].Progress >= 1)
					claimUIButton[i].isEnabled = true;
				else
					claimUIButton[i].isEnabled = false;
		        claimLabel[i].text = CLAIM_STR;
			}
			
			progress[i].value = achievementProgress[i].Progress;
			
			achievementIndex = achievementProgress[i].No;
			description[i].text = achievementDescription[achievementIndex];
			rewardAmount = achievementThreshold[current][achievementIndex, 1];
			rewardLabel[i].text = rewardAmount.ToString();
			logo[i].spriteName = spriteName[achievementIndex];
			// Same reward rule as the claim: an amount of 1 gets the skill icon, any other amount
			// gets the cash icon.
			if(rewardAmount == 1)
				rewardSprite[i].spriteName = rewardSpriteName[1];
			else
				rewardSprite[i].spriteName = rewardSpriteName[0];
		}
	}
	
	protected override void OnDragFinished()
	{
		achievementItemScrollView.ResetPosition();
	}
	
	/// <summary>
	/// Raised if any of the four monsters has a completed, unclaimed entry, and cleared otherwise;
	/// the scan stops at the first match.
	/// </summary>
	void UpdateAchievementNotify()
	{
		UIAchievementNotify.IsNotify = false;
		for(int i=0; i<4; ++i)
		{
			for(int j=0; j<achievementNum; ++j)
			{
				if(GameData.achievementProgress[i][j].Progress >= 1 && !GameData.achievementProgress[i][j].Claimed)
				{
					UIAchievementNotify.IsNotify = true;
					return;
				}
			}
		}
	}
}

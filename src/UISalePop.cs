/// <summary>
/// When the offer window pops up by itself: from the second launch on, once the tutorial has
/// passed the monster store (third guide node), at most once a launch, at the first occasion
/// UIMain asks about (launch, back home, monster store, end of a stage). Never once the offer
/// has ended, since UIMain then has no sale window left.
/// </summary>
public class UISalePop
{
	const string LAUNCH_COUNT = "slLnch";

	static UISalePop instance;

	public static UISalePop Instance
	{
		get
		{
			if (instance == null)
				instance = new UISalePop();
			return instance;
		}
	}

	bool isCounted;
	int launchCount;
	bool isPopped;

	/// <summary>
	/// Counts this launch (UIMain's loading calls it once).
	/// </summary>
	public void AddSalePop()
	{
		if (isCounted)
			return;
		isCounted = true;
		launchCount = PreviewLabs.PlayerPrefs.GetInt(LAUNCH_COUNT, 0) + 1;
		PreviewLabs.PlayerPrefs.SetInt(LAUNCH_COUNT, launchCount);
		GameData.SaveData();
	}

	bool Pop()
	{
		if (GameData.IsSaleEnd || isPopped || launchCount < 2 || !GameData.IsThirdNodeGuideFinished())
			return false;
		isPopped = true;
		return true;
	}

	public bool IsPopSale()
	{
		return Pop();
	}

	public bool IsPopOnMain()
	{
		return Pop();
	}

	public bool IsPopOnStore()
	{
		return Pop();
	}

	/// <summary>
	/// Not while the rating prompt is due: it takes the game-over screen, and UIMain opens the
	/// sale only over GameOver.
	/// </summary>
	public bool IsPopOnStageSuccess()
	{
		return GameData.IsRated && Pop();
	}

	public bool IsPopOnStageFail()
	{
		return GameData.IsRated && Pop();
	}
}

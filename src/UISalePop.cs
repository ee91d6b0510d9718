/// <summary>
/// When the offer window pops up by itself. UIMain's loading calls AddSalePop once a launch
/// (unless the daily bonus takes the start), which sets up one pop from the second launch on; the
/// first occasion UIMain then asks about (the start itself, back home, the monster store, the end
/// of a stage) once the tutorial has passed the monster store (its third node) takes it. Never once
/// the offer has ended, since UIMain then has no sale window left.
/// </summary>
public class UISalePop
{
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

	bool isPending;

	public void AddSalePop()
	{
		isPending = !GameData.IsFirstLogin;
	}

	bool Pop()
	{
		if (!isPending || GameData.IsSaleEnd || !GameData.IsThirdNodeGuideFinished())
			return false;
		isPending = false;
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

	public bool IsPopOnStageSuccess()
	{
		return Pop();
	}

	public bool IsPopOnStageFail()
	{
		return Pop();
	}
}

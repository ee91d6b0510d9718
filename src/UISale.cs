using UnityEngine;

/// <summary>
/// The limited-time offer window: one pack per locked-by-default monster (1..3), each that monster
/// plus skill points, sold as Platform's sale items 6..8. A buy tap only starts the purchase; the
/// pack is granted in Platform.OnPurchaseSuccess, which then ends the offer (SetFinished).
/// </summary>
public class UISale : MonoBehaviour
{
	const int firstItem = 6;

	public GameObject[] buyButton;
	public UILabel[] itemLabel;
	public UITexture banner;
	public string bannerPath = "UI/Sale";

	void Start()
	{
		for (int i = 0; i < buyButton.Length; ++i)
			UIEventListener.Get(buyButton[i]).onClick += OnClickBuyButton;
	}

	void OnEnable()
	{
		UpdateUI();
	}

	/// <summary>
	/// Loads the banner once; the window keeps it while closed.
	/// </summary>
	public void LoadTexture()
	{
		if (banner.mainTexture == null)
			banner.mainTexture = Resources.Load(bannerPath) as Texture;
	}

	public void UpdateUI()
	{
		LoadTexture();
		for (int i = 0; i < itemLabel.Length; ++i)
		{
			int monster = i + 1;
			itemLabel[i].text = GameController.monsterName[monster] + " + " + Platform.coinNum[firstItem + i] + " SP"
				+ (GameData.GetLock(monster) ? string.Empty : " (owned)");
		}
	}

	void OnClickBuyButton(GameObject go)
	{
		Singleton<AudioManager>.Instance.PlaySound(AudioManager.BUTTON);
		int item = firstItem + System.Array.IndexOf(buyButton, go);
		Platform.FlurrySend(GameData.flurryLTO, GameData.flurryLTOPurchase, item.ToString());
		Platform.Instance.Billing(item);
	}

	/// <summary>
	/// Ends the offer for good and hides both sale buttons at once; UIMain.DestroySaleButton
	/// removes the window and buttons the next time it runs.
	/// </summary>
	public static void SetFinished()
	{
		GameData.SetSaleState();
		GameData.SaveData();
		UIMain main = Singleton<UIMain>.Instance;
		NGUITools.SetActive(main.saleButton, false);
		NGUITools.SetActive(main.gameOverSaleButton, false);
	}
}

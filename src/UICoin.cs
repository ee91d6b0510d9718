/*
 * Six coin-pack buttons. Each one forwards its index to Platform billing, and the labels show
 * Platform.coinNum entries prefixed with "$ ".
 */
using UnityEngine;

public class UICoin : MonoBehaviour
{
	public GameObject[] coinBuyButton;
	public UILabel[] coinPriceLabel;

	void Start()
	{
		UIEventListener.Get(coinBuyButton[0]).onClick += OnClickCoinBuyZeroButton;
		UIEventListener.Get(coinBuyButton[1]).onClick += OnClickCoinBuyOneButton;
		UIEventListener.Get(coinBuyButton[2]).onClick += OnClickCoinBuyTwoButton;
		UIEventListener.Get(coinBuyButton[3]).onClick += OnClickCoinBuyThreeButton;
		UIEventListener.Get(coinBuyButton[4]).onClick += OnClickCoinBuyFourButton;
		UIEventListener.Get(coinBuyButton[5]).onClick += OnClickCoinBuyFiveButton;
		
		for(int i=0; i<6; ++i)
        	coinPriceLabel[i].text = "$ " + Platform.coinNum[i].ToString();
	}
	
	void OnClickCoinBuyZeroButton(GameObject go)
	{
		BuyCoin(0);
	}
	
	void OnClickCoinBuyOneButton(GameObject go)
	{
		BuyCoin(1);
	}
	
	void OnClickCoinBuyTwoButton(GameObject go)
	{
		BuyCoin(2);
	}
	
	void OnClickCoinBuyThreeButton(GameObject go)
	{
		BuyCoin(3);
	}
	
	void OnClickCoinBuyFourButton(GameObject go)
	{
		BuyCoin(4);
	}
	
	void OnClickCoinBuyFiveButton(GameObject go)
	{
		BuyCoin(5);
	}
	
	void BuyCoin(int index)
	{
		AudioManager.Instance.PlaySound(AudioManager.BUTTON);
		Platform.Instance.Billing(index);
	}
}

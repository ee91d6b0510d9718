/*
 * Credit panel. Closing it pops the UI state, plays the settings window's open tween again and
 * turns escape handling back on only when that tween finishes.
 */
using UnityEngine;

public class UICredit : MonoBehaviour
{
	private GameObject creditWindow;
	public GameObject settingWindow;
	public UITweener settingTween;
	
	public GameObject creditCloseButton;
	
	void Start()
	{
		creditWindow = gameObject;
		
		UIEventListener.Get(creditCloseButton).onClick += OnClickCreditCloseButton;
	}
	
	void OnClickCreditCloseButton(GameObject button)
	{
		UIManager.Pop();
		GameController.EnableEscape(false);
		AudioManager.Instance.PlaySound(AudioManager.BUTTON);
		NGUITools.SetActive(creditWindow, false);
        NGUITools.SetActive(settingWindow, true);
		settingTween.ResetToBeginning();
		settingTween.SetOnFinished(delegate {
			GameController.EnableEscape(true);
		});
		settingTween.PlayForward();
	}
	
	void Update()
	{
		// GetKey is true on every frame the key is held, so the Peek check limits this to frames
		// where Credit is on top.
		if(Input.GetKey(KeyCode.Escape) && UIManager.Peek() == UIState.Credit)
			OnClickCreditCloseButton(creditCloseButton);
	}
}

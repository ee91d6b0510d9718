/*
 * Endless-mode button that becomes enabled at 30 stage stars. The static flag can be read
 * elsewhere. The texture is swapped only when the flag changes, and clicking while locked shows a
 * notice.
 */
using UnityEngine;

public class UIEndlessLock : MonoBehaviour
{
	public static bool isEnabled { get; private set; }
	
	public Texture enabledTexture;
	public Texture disabledTexutre;
	public UITexture uiTexture;
	public UINotify notify;
	
	public GameObject endlessButton;
	
	void Awake()
	{
		// Starts true so that the first Init call shows the disabled texture if the stars fall
		// short.
		isEnabled = true;
		UIEventListener.Get(endlessButton).onClick += OnClickEndlessModeButton;
	}
	
	void OnEnable()
	{
		Init();
	}
	
	void Init()
	{
		bool isUnlocked = GameData.stageStar >= 30;
		if(isEnabled)
		{
			if(!isUnlocked)
			{
				isEnabled = false;
		        uiTexture.mainTexture = disabledTexutre;
			}
		}
		else
		{
			if(isUnlocked)
			{
				isEnabled = true;
				uiTexture.mainTexture = enabledTexture;
			}
		}
	}
	
	void OnClickEndlessModeButton(GameObject go)
	{
		AudioManager.Instance.PlaySound(AudioManager.BUTTON);
		if(!isEnabled)	
			notify.Notify();
	}
}

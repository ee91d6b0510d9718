/*
 * Fury gauge and button. Play animates the gauge, and when an animation ends at full (Current at
 * or above 1) the button fades in. A click asks CharacterStatus to start fury; on success the
 * gauge is reset to 0 and the button is hidden.
 */
using UnityEngine;

public class UIFury : Singleton<UIFury>
{
	public GameObject furyButton;
	private UIEventListener furyListener;
	public TweenProgress furyTween;
	private UITweener furyAlphaTween;
	
	protected override void Awake()
	{
		base.Awake();
		
		furyListener = UIEventListener.Get(furyButton);
		furyListener.onClick += ApplyFury;
		furyAlphaTween = furyButton.GetComponent<UITweener>();
	}
	
	void Start()
	{
		furyTween.onFinished += OnFinished;
	}
	
	public void Init()
	{
		Recover();
		// The maximum is set before Init(0), so the gauge starts empty on a 100 scale.
		furyTween.SetMaxValue(100);
		furyTween.Init(0);
	}
	
	public void Recover()
	{
		if(!CharacterStatus.Instance.IsFury)
			NGUITools.SetActive(furyButton, false);
	}
	
	private void ApplyFury(GameObject go)
	{
		if(CharacterStatus.Instance.Fury())
		{	
			furyTween.Init(0);
			NGUITools.SetActive(furyButton, false);
		}
	}
	
	private void OnFinished()
	{
		if(furyTween.Current >= 1)
		{
			NGUITools.SetActive(furyButton, true);
			furyAlphaTween.PlayForward();
		}
	}
	
	public void Play(int from, int to)
	{
		furyTween.Play(from, to);
	}
	
	public void DisableFuryButton()
	{
		NGUITools.SetActive(furyButton, false);
	}
}

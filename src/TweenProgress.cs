using UnityEngine;

// A bar that counts to a value: the value over SetMaxValue's maximum is the fill of the sprite on
// this object. Current is that fraction, so a full bar reads 1.
[RequireComponent(typeof(UISprite))]
public class TweenProgress : TweenFNumber
{
	private UISprite bar;
	private float maxValue = 1f;
	private float number;

	public new float Current
	{
		get { return number / maxValue; }
	}

	void Awake()
	{
		bar = GetComponent<UISprite>();
	}

	public void SetMaxValue(float max)
	{
		maxValue = max;
	}

	protected override void HandleNumber(float val)
	{
		number = val;
		bar.fillAmount = Current;
	}
}

using UnityEngine;

// A ulong count-up shown on the UILabel of this object, with thousands separators.
[RequireComponent(typeof(UILabel))]
public class TweenULLabel : TweenULNumber
{
	private UILabel label;

	void Awake()
	{
		label = GetComponent<UILabel>();
	}

	protected override void HandleNumber(ulong val)
	{
		label.text = FormatString.GetFormatNumber(val);
	}
}

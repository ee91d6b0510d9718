/*
 * Sets the widget width to the 800-unit base scaled by UIScreen.Scale, rounded up; for example,
 * 1.2 gives 960.
 */
using UnityEngine;

[RequireComponent(typeof(UIWidget))]
public class UIFullScreenAdapter : MonoBehaviour
{
	UIWidget widget;
	
	void Awake()
	{
		Init();
	}
	
	void Init()
	{
		widget = GetComponent<UIWidget>();
		widget.width = Mathf.CeilToInt(UIScreen.Scale * 800f);
	}
}

/*
 * Scales the TweenPosition start point by UIScreen.Scale once, at Awake.
 */
using UnityEngine;

public class UIFixTweenPosition : MonoBehaviour
{
	private TweenPosition tweener;
	
	void Awake()
	{
		Init();
	}
	
	void Init()
	{
		tweener = GetComponent<TweenPosition>();
		tweener.from = UIScreen.Scale * tweener.from;
	}
}

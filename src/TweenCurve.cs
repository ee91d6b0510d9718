using UnityEngine;

// A one-shot flash on the widget of this object: Play raises its alpha along a half sine wave,
// from 0 up to 1 at the middle of duration and back to 0, so it always ends hidden. It runs on
// unscaled time like the NGUI tweens, so a flash caught by the pause menu still fades out.
[RequireComponent(typeof(UIWidget))]
public class TweenCurve : MonoBehaviour
{
	public float duration = 0.5f;
	private UIWidget widget;
	private float countTime;
	private bool isAnim;

	void Awake()
	{
		widget = GetComponent<UIWidget>();
	}

	// Stops a flash and hides the widget.
	public void ResetState()
	{
		isAnim = false;
		widget.alpha = 0f;
	}

	// A new hit restarts the flash from the beginning.
	public void Play()
	{
		countTime = 0f;
		isAnim = true;
	}

	void Update()
	{
		if (isAnim)
		{
			countTime += Time.unscaledDeltaTime;
			if (countTime < duration)
			{
				widget.alpha = Mathf.Sin(Mathf.PI * countTime / duration);
			}
			else
			{
				ResetState();
			}
		}
	}
}

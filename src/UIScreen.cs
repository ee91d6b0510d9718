using UnityEngine;

// The UI's width scale against the 800-wide layout. The UI root is 480 high, so the screen is
// 480 * width / height UI units wide.
public static class UIScreen
{
	public static float Scale
	{
		get { return (480f * Screen.width / Screen.height) / 800f; }
	}
}

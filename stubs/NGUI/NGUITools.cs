// Stand-in for NGUI's NGUITools (the members the game calls).
using UnityEngine;

public static class NGUITools
{
	// Null-safe; activation runs Awake/OnEnable before it returns.
	public static void SetActive(GameObject go, bool state)
	{
		if (go != null)
			go.SetActive(state);
	}

	public static bool GetActive(GameObject go) { return go != null && go.activeInHierarchy; }
}

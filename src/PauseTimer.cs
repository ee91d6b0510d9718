using UnityEngine;

// The paused time of a round, on real time because a pause sets the time scale to 0.
public static class PauseTimer
{
	static float startTime;

	public static float ElapsedTime { get; private set; }

	public static void StartTimer()
	{
		startTime = Time.realtimeSinceStartup;
	}

	public static void EndTimer()
	{
		ElapsedTime += Time.realtimeSinceStartup - startTime;
	}

	public static void ResetTimer()
	{
		ElapsedTime = 0f;
	}
}

using UnityEngine;

// The paused time of a round, on the scaled time that UIStatus counts the round's time on: a pause
// that sets the time scale to 0 adds nothing, as the round's time stood still too.
public static class PauseTimer
{
	static float startTime;

	public static float ElapsedTime { get; private set; }

	public static void StartTimer()
	{
		startTime = Time.time;
	}

	public static void EndTimer()
	{
		ElapsedTime += Time.time - startTime;
	}

	public static void ResetTimer()
	{
		ElapsedTime = 0f;
	}
}

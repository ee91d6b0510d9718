/*
 * Measures game time (Time.time) between StartTimer and EndTimer; ElapsedTime holds only once both
 * have run.
 */
using UnityEngine;

public class Timer
{
    private float startTime;
    private float endTime;

    public float ElapsedTime
    {
        get { return endTime - startTime; }
    }

    public void StartTimer()
    {
        startTime = Time.time;
    }

    public void EndTimer()
    {
        endTime = Time.time;
    }

}

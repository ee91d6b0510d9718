/*
 * Measures milliseconds between StartTimer and EndTimer using Environment.TickCount and logs them
 * through Debug.Log; EndTimer must follow StartTimer, and its no-argument form always prints.
 */
using UnityEngine;
using System;

public class PrecisionTimer {
	private int startTime;
	private int endTime;
	private int elapsedTime;

	public PrecisionTimer() {
	}

	/// <summary>
	/// 開始計時.
	/// </summary>
	public void StartTimer() {
		startTime = Environment.TickCount;
	}

	/// <summary>
	/// 結束計時.
	/// </summary>
	public void EndTimer() {
		EndTimer(true);
	}

	public void EndTimer(bool isPrint) {
		endTime = Environment.TickCount;
		elapsedTime = endTime - startTime;
		if(isPrint) {
			PrintTimer();
		}
	}

	/// <summary>
	/// 顯示時間.
	/// </summary>
	public void PrintTimer() {
		Debug.Log("====== Time elapsed: " + elapsedTime + " ======");
	}
}

using UnityEngine;
using System.Collections.Generic;
using MovementEffects;

public class ShakeCamera : Singleton<ShakeCamera> {
	private float shakeAmount = 1f;
	private float shakeTime = 1f;

	private bool isShaking;
	private Transform mTrans;
	private Vector3 originPosition;

	void Start() {
		mTrans = transform;
	}
	
	public void Shake() {
		Shake(15f, 0.3f);
	}

	/// <summary>
	/// A call made while a shake is already running is ignored, not queued or merged.
	/// </summary>
	public void Shake(float shakeAmount, float shakeTime) {
		if (!isShaking) {
			isShaking = true;
			this.shakeAmount = shakeAmount;
			this.shakeTime = shakeTime;

			Timing.RunCoroutine(ShakeCoroutine());
		}
	}

	private IEnumerator<float> ShakeCoroutine() {
		// Captured at start and used as the centre of the shake. The last frame, with countTime at
		// or below 0, lands on this position.
		originPosition = mTrans.localPosition;
		Vector3 shakeVal = Vector3.zero;
		float countTime = shakeTime;
		
		while (countTime > 0f) {
			countTime -= Time.deltaTime;
			// The offset is scaled by the time left, so the shake fades linearly. With amount 15
			// and time 0.3, the offset is up to 7.5 at 0.15 s left.
			shakeVal = originPosition + UnityEngine.Random.insideUnitSphere * shakeAmount * Mathf.Max(countTime, 0f);
			mTrans.localPosition = shakeVal;
			yield return Timing.WaitForOneFrame;
		}

		isShaking = false;
	}
}

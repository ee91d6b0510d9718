/*
 * Coroutine bodies that run a callback after a delay or once a condition holds; PluginDelay yields
 * to the MovementEffects timing system, the others to Unity coroutines.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;


public class MyAction : MonoBehaviour {

	public static IEnumerator<float> PluginDelay(float delayTime, Action callback) {
		yield return MovementEffects.Timing.WaitForSeconds(delayTime);
		callback();
	}

	public static IEnumerator InnerDelay(float delayTime, Action callback) {
		yield return new WaitForSeconds(delayTime);
		callback();
	}

	public static IEnumerator InnerCondition(Func<bool> satisfied, Action callback) {
		while(!satisfied()) {
			yield return null;
		}
		callback();
	}
}

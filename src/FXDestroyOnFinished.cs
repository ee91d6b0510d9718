/*
 * Destroys its game object once its particle system stops. Each enable starts a coroutine that
 * waits the system's start delay plus 0.2 seconds and then polls IsAlive every frame. Disabling
 * kills that coroutine, so the wait starts over on the next enable.
 */
using UnityEngine;
using System.Collections.Generic;

public class FXDestroyOnFinished : MonoBehaviour {
	public ParticleSystem particle;

	protected bool isInit;

	protected MovementEffects.CoroutineHandle listenCoroutine;

	void Awake() {
		if (!isInit) {
			Init();
		}
	}

	protected void Init() {
		isInit = true;
		if (particle == null) {
			particle = this.GetComponent<ParticleSystem>();
		}
	}

	void OnEnable() {
		listenCoroutine = MovementEffects.Timing.RunCoroutine(ListenForParticleSystemDespawn());
	}

	void OnDisable() {
		MovementEffects.Timing.KillCoroutines(listenCoroutine);
	}

	IEnumerator<float> ListenForParticleSystemDespawn() {
		if (!isInit) {
			Init();
		}
		yield return MovementEffects.Timing.WaitForSeconds(particle.startDelay + 0.2f);
		while (particle.IsAlive()) {
			yield return MovementEffects.Timing.WaitForOneFrame;
		}
		Destroy(gameObject);
	}
}

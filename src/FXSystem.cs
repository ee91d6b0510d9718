/*
 * Returns a pooled particle effect to its manager once it finishes. On enable, a coroutine polls
 * IsFinished every frame and then calls Despawn, which sends the transform to FXManager or, when
 * isCommonFX is false, to CharacterFXManager. isDespawned limits this to once per activation. An
 * object whose exact type is Missile gets no coroutine.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FXSystem : MonoBehaviour {
	public ParticleSystem particle;

	protected bool isInit;

	protected bool isDespawned;

	public bool isCommonFX = true;

	MovementEffects.CoroutineHandle listenCoroutine;

	public Transform mTrans {
		get; private set;
	}

	void Awake() {
		if (!isInit) {
			Init();
		}
	}

	protected void Init() {
		isInit = true;
		mTrans = transform;
		if (particle == null) {
			particle = this.GetComponent<ParticleSystem>();
		}
	}

	protected virtual bool IsFinished() {
		return !particle.IsAlive();
	}

	void OnEnable() {
        if (GetType() != typeof(Missile))
        {
            isDespawned = false;
            listenCoroutine = MovementEffects.Timing.RunCoroutine(ListenForParticleSystemDespawn());
        }
	}

	void OnDisable() {
        if (GetType() != typeof(Missile))
        {
            MovementEffects.Timing.KillCoroutines(listenCoroutine);
        }
	}

	IEnumerator<float> ListenForParticleSystemDespawn() {
		if (!isInit) {
			Init();
		}
		while (!IsFinished()) {
			yield return MovementEffects.Timing.WaitForOneFrame;
		}
		Despawn();
	}

	void Despawn() {
		if (!isDespawned) {
			isDespawned = true;
			if (isCommonFX) {
				FXManager.Instance.Despawn(mTrans);
			} else {
				// On low-end phones CharacterFXManager destroys itself in Start and clears
				// Instance, so this call is skipped there.
				if (!Performance.IsLowPhone) {
					CharacterFXManager.Instance.Despawn(mTrans);
				}
			}
		}
	}
}

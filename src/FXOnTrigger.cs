/*
 * Turns building contacts into hit feedback. OnTriggerEnter only sets a flag when the player-state
 * checks pass, and LateUpdate then spawns one atkFX, calls RandomShake and plays the attack sound
 * unless one is marked as playing. The static isPlayingAudio is shared by every instance, so
 * overlapping hits play one sound. Update clears it after 0.3 seconds, but only while isTiming is
 * set.
 */
using UnityEngine;

public class FXOnTrigger : MonoBehaviour {
	int BuildingLayer;

	Transform mTrans;

	bool isGenerated;
	static bool isPlayingAudio = false;

	PlayerController player;

	bool isInit = false;

	void Start() {
		if (Performance.IsLowPhone) {
			Destroy(gameObject);
			return;
		}
		mTrans = transform;
		BuildingLayer = LayerMask.NameToLayer("Building");
		player = Singleton<PlayerController>.Instance;
		if (player) {
			isInit = true;
		}
		isPlayingAudio = false;
		countTime = 0;
	}

	void OnTriggerEnter(Collider other) {
		if (!isInit) {
			Start();
		}
		if (!GameController.IsPaused &&
			player != null &&
			!player.IsNotOnCollision &&
			!player.IsCanAtk &&
			other.gameObject.layer == BuildingLayer) {
			isGenerated = true;
		}
	}

	public bool isTiming = false;
	float countTime = 0;
	float maxTime = 0.3f;

	void Update() {
		if (isPlayingAudio && isTiming) {
			countTime += Time.deltaTime;
			if (countTime > maxTime) {
				countTime = 0;
				isPlayingAudio = false;
			}
		}
	}

	void LateUpdate() {
		if (isGenerated) {
			isGenerated = false;
			Singleton<PlayerController>.Instance.RandomShake();
			FXManager.Instance.Spawn(FXManager.atkFX, mTrans.position);
			if (!isPlayingAudio) {
				isPlayingAudio = true;
				Singleton<PlayerController>.Instance.PlayAtkSound();
			}   
		}
	}
}

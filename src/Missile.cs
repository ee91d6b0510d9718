/*
 * Moves a pooled missile along a line or a raised Bezier curve and ends it on hitting buildings,
 * the player or the ground, or on reaching the end. The public Init must run for each launch to
 * set the path and timing. Each unpaused Update advances countTime and checks IsFinished. Despawn
 * hands the missile back to MissileManager once per activation.
 */
using UnityEngine;

public class Missile : FXSystem {
	float damage = 1f;

	public float speed = 40f;

	bool isLinear = true;

	// Pos of the parabolic FX
	Vector3 startPoint;
	Vector3 endPoint;
	Vector3 midPoint;
	float normalizedSpeed;

	public float countTime = 0;

	Quaternion targetRotation;

	int count;

	bool isTrackable;

	public int fxType = 0;

	/// <summary>
	/// Checks run in priority order and have side effects, so each call can deal damage. A building
	/// within 3 units makes every building within 6 take an attack, and targets are spared when
	/// fxType is 4.
	/// </summary>
	protected override bool IsFinished() {
		if (Physics.CheckSphere(mTrans.position, 3f, PlayerController.buildingLayerMask)) {
			Collider[] cols = Physics.OverlapSphere(mTrans.position, 6f, PlayerController.buildingLayerMask);
			for (int i = 0; i < cols.Length; i++) {
				Building building = cols[i].GetComponent<Building>();
				if (building != null) {
					if (building.IsTarget) {
						if (fxType != 4) {
							building.Attack(damage, false, false);
						}
					} else {
						building.Attack(false, false);
					}
				}
			}
			return true;
		}
		if (Physics.CheckSphere(mTrans.position, 5f, PlayerController.playerLayerMask)) {
			Singleton<AudioManager>.Instance.PlaySound(AudioManager.BOOM);
			Singleton<CharacterStatus>.Instance.UpdateHp(-damage);
			if (!Performance.IsLowPhone) {
				FXManager.Instance.Spawn(FXManager.woundFX, mTrans.position);
			}
			return true;
		}
		if (mTrans.position.y < 0f) {
			mTrans.position = new Vector3(mTrans.position.x, 3f, mTrans.position.z);
			return true;
		}
		if (countTime >= 1) {
			if (!isTrackable) {
				return true;
			}
			// Each retarget increments count, so with a threshold of 2 the missile flies two extra
			// legs and explodes when the third leg ends.
			if (count < Singleton<CharacterStatus>.Instance.GetMissileThres()) {
				ResetTarget();
				return false;
			} else {
				FXManager.Instance.Spawn(FXManager.carExplosionFX, mTrans.position);
				return true;
			}
		}
		return false;
	}

	void Update() {
		if (!GameController.IsPaused) {
			if (!IsFinished()) {
				// countTime runs from 0 to 1 per leg, and normalizedSpeed is the leg length over
				// speed, so an 80-unit leg at speed 40 takes 2 seconds.
				countTime += Time.deltaTime / normalizedSpeed;
				if (isLinear) {
					mTrans.position = Vector3.Lerp(startPoint, endPoint, countTime);
				} else {
					mTrans.position = Algorithm.GetBezier(startPoint, midPoint, endPoint, countTime);
				}
				mTrans.rotation = Quaternion.Lerp(mTrans.rotation, targetRotation, Time.deltaTime * 10);
			} else {
				Despawn();
			}
		}
	}

	public void Init(Vector3 startPoint, Vector3 endPoint, float speed, float damage, bool isTrackable, bool isLinear = true) {
		if (!isInit) {
			Init();
		}
		isDespawned = false;
		count = 0;
		countTime = 0;
		this.speed = speed;
		this.damage = damage;
		this.startPoint = startPoint;
		this.endPoint = endPoint;
		// Get the middle point of fire and hit
		midPoint = (startPoint + endPoint) / 2 + new Vector3(0f, 30f, 0f);
		this.isTrackable = isTrackable;
		this.isLinear = isLinear;
		// Get the rotation of fbx which follows the parabolic route: start point->mid->end point
		targetRotation = Quaternion.Euler(0, GetTargetRotation(), 0);
		// If start and end coincide this is zero, so Update's division makes countTime infinite
		// and the following check treats the leg as complete.
		normalizedSpeed = (startPoint - endPoint).magnitude / speed;
	}

	void ResetTarget() {
		if (!isInit) {
			Init();
		}
		countTime = 0;
		startPoint = mTrans.position;
		endPoint = Vehicle.GetTargetPos(Singleton<PlayerController>.Instance.character.position);
		midPoint = (startPoint + endPoint) / 2 + new Vector3(0f, 30f, 0f);
		count++;
		targetRotation = Quaternion.Euler(0, GetTargetRotation(), 0);
		normalizedSpeed = (startPoint - endPoint).magnitude / speed;
	}

	private float GetTargetRotation() {
		// Yaw in degrees of the curve's last leg, mid to end; Atan2(x, z) gives 0 along +z and 90
		// along +x.
		Vector3 lastLeg = endPoint - midPoint;
		return Mathf.Atan2(lastLeg.x, lastLeg.z) * Mathf.Rad2Deg;
	}

	void Despawn() {
		if (!isDespawned) {
			isDespawned = true;
			Singleton<MissileManager>.Instance.Despawn(this, fxType);
		}
	}

	/// <summary>
	/// The isDespawned guard, reset by Init, keeps each of these from returning the missile twice.
	/// </summary>
	public void Despawn(int index) {
		if (!isDespawned) {
			isDespawned = true;
			Singleton<MissileManager>.Instance.Despawn(index, fxType);
		}
	}

	void DespawnWithFX() {
		if (!isDespawned) {
			isDespawned = true;
			Singleton<MissileManager>.Instance.Despawn(this, fxType);
			FXManager.Instance.Spawn(FXManager.carExplosionFX, mTrans.position);
		}
	}

	public void DespawnWithFX(int index) {
		if (!isDespawned) {
			isDespawned = true;
			Singleton<MissileManager>.Instance.Despawn(index, fxType);
			FXManager.Instance.Spawn(FXManager.carExplosionFX, mTrans.position);
		}
	}
}

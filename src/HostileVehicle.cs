/*
 * HostileVehicle drives the tile grid toward the player, picking each next tile with
 * GetNextBestDirection. Once the player comes within range it switches for good into chase mode.
 * Ranged vehicles stop and fire a missile of their kind every 4 s. Melee vehicles need line of
 * sight before switching, then steer around obstacles and ram. Crashes are checked every frame,
 * and a melee crash from behind the player's forward side also costs hp. The vehicle despawns when
 * stuck, when the next tile is missing, or when a reversal is refused.
 */
using System;
using UnityEngine;
using MovementEffects;
using Random = UnityEngine.Random;

public class HostileVehicle : Vehicle
{
/// <summary>
/// shootTime starts at this value, so the first shot comes on the first frame of the stop-and-shoot
/// state.
/// </summary>
const float shootInterval = 4f;

	#region Cached members
	float sqrRange;
	float sqrSlowDownRange;
	/// <summary>
	/// Latches true and is cleared only by Reset, so a vehicle never drops back to roaming the
	/// grid.
	/// </summary>
	bool isInRange;
	/// <summary>
	/// Melee steering look-ahead: half the collider depth plus 10, scaled by speed/maxSpeed when
	/// used.
	/// </summary>
	float MAX_SEE_AHEAD;
	#endregion

	#region On-Game members
	public float damage = 1f;
	public float normalSpeed = 40f;
	public bool isCanTurnAround = true;
	public bool isRanged = true;
	public int hostileType;
	
	public float range = 150f;
	
	float shootTime = shootInterval;
	Vector3 dir = Vector3.zero;
	Vector3 localPos = Vector3.zero;
	
	string goName;
	int fxType;
	float sqrMagnitude;
	#endregion
	
	#region Unity functions
	protected override void Awake() {
		base.Awake();
		isHostile = true;
		sqrRange = range*range;
		// A quarter of the squared range is the squared half range, e.g. range 150 slows it down
		// inside 75 units.
		sqrSlowDownRange = sqrRange/4f;
		MAX_SEE_AHEAD = mBoxCollider.size.z/2f + 10f;
		
		//remove "(Clone)"
		goName = gameObject.name;
		// Drops everything from the first '(' on, so pooled clones are matched by their prefab
		// name.
		int i = goName.IndexOf('(');
		if (i >= 0) goName = goName.Substring(0, i);
		// "huojianche2" is tested before "huojianche1"; a name matching none keeps fxType at its
		// default 0.
		if (goName.Contains("huojianche2")) fxType = 0;
		else if (goName.Contains("huojianche1")) fxType = 1;
		else if (goName.Contains("tank")) fxType = 2;
	}

	void Update() {
		if (GameController.IsPaused) return;
		
		playerPos = PlayerController.Instance.character.position;
		//it should only care about the player in the x and z axes
		playerPos.y = 0;
	
		//check if crashed
		if (!isCrashed) {
			// Player-local position of this vehicle; a negative z means it is behind the player.
			localPos = PlayerController.Instance.character.InverseTransformPoint(mTrans.position);
			
			if (isBigCheckExplode) {
				isCrashed = CheckExplode(playerPos, PlayerController.sqrExplodeRadius);
				//check to explode
				if (isCrashed) {
					Explode(true);
					Despawn(true);
					return;
				}
			} else {
				isCrashed = CheckExplode(playerPos);
				//check to explode
				if (isCrashed) {
					// Only melee vehicles hitting from behind the player cost hp; other crashes
					// just explode.
					if (!isRanged && localPos.z < 0) CharacterStatus.Instance.UpdateHp(-damage);
					Explode(true);
					Despawn(true);
					return;
				}
			}
		}
		
		if (!isCrashed) {
			dir = playerPos - mTrans.position;
			sqrMagnitude = dir.x * dir.x + dir.z * dir.z;
			
			if (isInRange) {
				//check if should stop and shoot
				if (isRanged && sqrMagnitude < sqrRange && (sqrMagnitude < sqrSlowDownRange || !IsBlockInFront(false, 4f))) {
					shootTime += Time.deltaTime;
					if (shootTime > shootInterval) {
						shootTime = 0;
						ShootMissile(playerPos);
					}
					
					if (isCanTurnAround && !IsBlockInFront(true, 4f)) {
						LookAt(dir);
					}
				} else {
					// Speeds up by 100 units per second each second; the last step can overshoot
					// maxSpeed by one frame's gain.
					if (speed < maxSpeed) speed += Time.deltaTime * 100;
					
					if (isRanged){
						if (!IsBlockInFront(true, 6f)) {
							LookAt(dir);
							mTrans.Translate(0, 0, speed * Time.deltaTime);
						}
					} else {
						
						RaycastHit hit;
						Vector3 origin = mTrans.position;
						origin.y = 1;
						
						// At half of maxSpeed the look-ahead is half of MAX_SEE_AHEAD, so slow
						// vehicles react later.
						float distance = MAX_SEE_AHEAD * speed/maxSpeed;
						
						if (IsBlockInFront(true, out hit, distance)) {
							//steer
							Vector3 ahead = origin + mTrans.forward * distance;
							// Points from the obstacle's centre to the look-ahead point; since it
							// is not normalized, the push grows with that gap.
							Vector3 avoidance = ahead - hit.collider.transform.position;
							avoidance.y = 0;
							LookAt(avoidance);
							
							mTrans.position += avoidance * Time.deltaTime;
						}
						else if (!IsBlockInFront(true, 4f)) {
							LookAt(dir);
							mTrans.Translate(0, 0, speed * Time.deltaTime);
						}
					}
				}
			} else if (!isTurning) {
				
				if (sqrMagnitude < sqrRange) {
					// Ranged vehicles switch as soon as they are in range; melee ones also need
					// CanSeePlayer.
					if (isRanged || CanSeePlayer(playerPos)) isInRange = true;
				}
				
				if (IsBlockInFront(false, 4f)) {
					speed = 0;
					
					stuckTime += Time.deltaTime;
					// 10000 is 100 squared, so a stuck vehicle despawns only after more than 5 s
					// and when farther than 100 units from the player.
					if (stuckTime > 5 && sqrMagnitude > 10000f) {
						stuckTime = 0;
						Despawn(false);
						return;
					}
				} else {
					stuckTime = 0;
					if (speed < normalSpeed) speed += Time.deltaTime * 100;
					
					mTrans.Translate(0, 0, speed * Time.deltaTime);
				
					if (curTile != null) {
						switch (curDirection) {
							// Each case checks the coordinate along the travel axis against the
							// tile centre offset by turnOffset, with the sign set by direction,
							// and then picks the next tile.
							case Direction.FORWARD: if (mTrans.position.z < curTile.position.z + turnOffset) UpdateDirection(playerPos); break;
							case Direction.LEFT: if (mTrans.position.x < curTile.position.x + turnOffset) UpdateDirection(playerPos); break;
							case Direction.BACKWARD: if (mTrans.position.z > curTile.position.z - turnOffset) UpdateDirection(playerPos); break;
							case Direction.RIGHT: if (mTrans.position.x > curTile.position.x - turnOffset) UpdateDirection(playerPos); break;
						}
					}
				}
			}
		}
	}
	#endregion

	void UpdateDirection(Vector3 playerPos) {
		prevDirection = curDirection;
		prevTile = curTile;
		curDirection = GetNextBestDirection(mTrans.position, playerPos, curTile);
		// A direction change of 2 is handled as a reversal: if the tile's tag for that direction
		// is set it keeps the old direction, otherwise it despawns.
		if (Mathf.Abs(curDirection - prevDirection) == 2) {
			if (curTile.tileTag[curDirection]) curDirection = prevDirection;
			else {
				Despawn(false);
				return;
			}
		}
		curTile = GetNextTile(curTile, curDirection);
		if (curTile == null) {
			Despawn(false);
			return;
		}
		if (curDirection != prevDirection) {
			isTurning = true;
			// isTurning stays set while the turn runs, which skips the roaming branch above.
			turnCoroutine = Timing.RunCoroutine(TurnVehicle(15f));
		}
	}

	/// <summary>
	/// Init must follow pooling. Reset sets maxSpeed, and the first direction is chosen before the
	/// position offset and the next tile; a missing tile despawns at once.
	/// </summary>
	public void Init(Tile startTile, Vector3 playerPos) {
		Reset();
		speed = normalSpeed;
		curTile = startTile;
		curDirection = GetNextBestDirection(mTrans.position, playerPos, curTile);
		SetInitPositionOffset(curDirection);
		prevTile = curTile;
		curTile = GetNextTile(curTile, curDirection);
		if (curTile == null) {
			Despawn(false);
			return;
		}
	}
	
	protected override void Reset() {
		base.Reset();
		shootTime = shootInterval;
		isInRange = false;
		
		// Recomputed from the current mode's speed table times 1.2 at each spawn; missiles and the
		// chase speed use it.
		maxSpeed = SkillManager.speed[GameController.current] * 1.2f;
	}
	
	void ShootMissile(Vector3 playerPos) {
		Vector3 targetPos = GetTargetPos(playerPos);
		bool isAccurate = false;
		if (GameController.current == 0) {
			if (SkillManager.IsSkillUnlocked("Dex Lv20") && Random.value <= 0.5f) isAccurate = true;
		} else if (GameController.current == 3) {
			if (SkillManager.IsSkillUnlocked("Dex Lv23") && Random.value <= 0.15f) isAccurate = true;
		}
		if (isAccurate) {
			float rand = Random.Range(15f, 30f);
			targetPos += new Vector3(rand, 0, rand);
		}
		
		Vector3 pos;
		Missile m = null;
		// fxType picks the sound, muzzle offset and missile flags. Cases 0 and 1 pitch -45 along
		// the vehicle's yaw; case 2 uses a fixed yaw of 90 and double speed.
		switch (fxType) {
			case 0:
				AudioManager.Instance.PlaySound(AudioManager.ROCKET);
				pos = mTrans.position + mTrans.rotation * new Vector3(0, 1.2f * 15f, 0.2f);
				m = MissileManager.Instance.Spawn(fxType, pos, Quaternion.Euler(-45, mTrans.eulerAngles.y, 0));
				m.Init(pos, targetPos, maxSpeed, damage, true, false);
				
				break;
				
			case 1:
				AudioManager.Instance.PlaySound(AudioManager.TANK);
				pos = mTrans.position + mTrans.rotation * new Vector3(0, 1.2f * 15f, -0.1f*10f);
				m = MissileManager.Instance.Spawn(fxType, pos, Quaternion.Euler(-45, mTrans.eulerAngles.y, 0));
				m.Init(pos, targetPos, maxSpeed, damage, false, true);
				
				break;
				
			case 2:
				AudioManager.Instance.PlaySound(AudioManager.TANK);
				pos = mTrans.position + mTrans.rotation * new Vector3(0, 0.7f*10f, 1.5f*10f);
				m = MissileManager.Instance.Spawn(fxType, pos, Quaternion.Euler(-45, 90, 0));
				m.Init(pos, targetPos, maxSpeed * 2f, damage, false, true);
				
				break;
		}
	}
	
	public override void Despawn(bool isFromPlayer) {
		if (!isDespawned) {
			isDespawned = true;
			// Stops a turn still running so it cannot move the pooled object after it returns.
			Timing.KillCoroutines(turnCoroutine);
			if (isFromPlayer) {
				CharacterStatus.Instance.destroyedChariot++;
				
				// hostileType 0 counts as police; any other type is counted per fxType.
				if (hostileType == 0) CharacterStatus.Instance.destroyedPolice++;
				else CharacterStatus.Instance.destroyedHostile[fxType]++;
			}
			VehicleManager.Instance.DespawnHostile(this);
		}
	}
	
	public override void ResetData() {
		if (!isDespawned) {
			isDespawned = true;
			Timing.KillCoroutines(turnCoroutine);
			VehicleManager.Instance.ResetHostile(this);
		}
	}
}

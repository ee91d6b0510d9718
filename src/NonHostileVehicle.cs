/*
 * NonHostileVehicle is traffic that roams the tile grid, picking each next direction at random and
 * waiting behind vehicles in front. It explodes and credits the player when CheckExplode reports a
 * crash. It despawns when the grid runs out or when it has been blocked for over 5 s by a vehicle
 * still close after the halfLength re-check.
 */
using System;
using UnityEngine;
using MovementEffects;
using Random = UnityEngine.Random;

public class NonHostileVehicle : Vehicle
{
	#region On-Game members
	public bool isMilitary;
	#endregion
	
	#region Unity functions
	void Update() {
		if (GameController.IsPaused) return;
		
		playerPos = PlayerController.Instance.character.position;
		//it should only care about the player in the x and z axes
		playerPos.y = 0;
		
		if (!isCrashed) {
			// Runs every frame until crashed; once crashed the vehicle has already despawned.
			if (isBigCheckExplode) isCrashed = CheckExplode(playerPos, PlayerController.sqrExplodeRadius);
			else isCrashed = CheckExplode(playerPos);
			//check to explode
			if (isCrashed) {
				Explode(true);
				Despawn(true);
				return;
			}
		}
		
		if (!isTurning) {
			if (!IsVehicleInFront()) {
				stuckTime = 0;
				// Runs at the constant speed set in Init; only waits are taken while blocked, with
				// no acceleration.
				mTrans.Translate(0, 0, speed * Time.deltaTime);
				if (curTile != null) {
					switch (curDirection) {
						case Direction.FORWARD: if (mTrans.position.z < curTile.position.z + turnOffset) UpdateDirection(); break;
						case Direction.LEFT: if (mTrans.position.x < curTile.position.x + turnOffset) UpdateDirection(); break;
						case Direction.BACKWARD: if (mTrans.position.z > curTile.position.z - turnOffset) UpdateDirection(); break;
						case Direction.RIGHT: if (mTrans.position.x > curTile.position.x - turnOffset) UpdateDirection(); break;
					}
				}
			} else {
				stuckTime += Time.deltaTime;
				// After 5 s blocked, it checks again at halfLength range, so it only despawns when
				// the blocker is still close.
				if (stuckTime > 5 && IsVehicleInFront(halfLength)) {
					stuckTime = 0;
					Despawn(false);
					return;
				}
			}
		}
	}
	#endregion
	
	#region Public functions
	public void Init(Tile startTile, Vector3 playerPos) {
		Reset();
		speed = maxSpeed;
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
	
	void UpdateDirection () {
		prevDirection = curDirection;
		// Unlike HostileVehicle, reversals are not checked here; direction comes only from
		// GetRandomNextDirection.
		curDirection = GetRandomNextDirection(curDirection);
		prevTile = curTile;
		curTile = GetNextTile(curTile, curDirection);
		if (curTile == null) {
			Despawn(false);
			return;
		}
		if (curDirection != prevDirection) {
			isTurning = true;
			// Uses 20 where HostileVehicle uses 15 for the turn coroutine.
			turnCoroutine = Timing.RunCoroutine(TurnVehicle(20f));
		}
	}
	
	public override void Despawn(bool isFromPlayer ) {
		if (!isDespawned) {
			isDespawned = true;
			Timing.KillCoroutines(turnCoroutine);
			if (isFromPlayer) {
				// A military kill also counts as a car.
				if (isMilitary) CharacterStatus.Instance.destroyedMilitary++;
				CharacterStatus.Instance.destroyedCar++;
			}
			VehicleManager.Instance.DespawnNonHostile(this);
		}
	}
	
	public override void ResetData() {
		if (!isDespawned) {
			isDespawned = true;
			Timing.KillCoroutines(turnCoroutine);
			VehicleManager.Instance.ResetNonHostile(this);
		}
	}
	#endregion
}

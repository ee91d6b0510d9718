/*
 * Helicopter keeps its rotor spinning and, while the game is not paused, chases the player on the
 * x/z plane. Within range it strafes left unless blocked, faces the player, turns on its shooting
 * effects and takes one hp from the player for each shootInterval spent there. Out of range it
 * flies forward and steers with three raycasts: straight ahead, 20 degrees left and 20 degrees
 * right. It turns right first, then left. When all three are blocked it turns away from the player
 * and despawns once that has lasted more than 5 s. As with the other vehicles, Despawn and
 * ResetData run only once per spawn.
 */
using UnityEngine;

public class Helicopter : Vehicle
{
	#region Cached members
	/// <summary>
	/// range 40 gives 1600.
	/// </summary>
	float sqrRange;
	#endregion
	
	#region On-Game members
	public Transform rotorTrans;
	public GameObject[] fxGo;
	
	float shootInterval = 1f;
	float shootTime;
	bool isShooting;
	Vector3 dir = Vector3.zero;
	float sqrMagnitude;
	#endregion
	
	public float range = 40f;
	
	#region Unity functions
	protected override void Awake() {
		base.Awake();
		sqrRange = range*range;
		// Falls back to a child named "Rotor" when none is assigned in the inspector.
		if (rotorTrans == null) rotorTrans = mTrans.Find("Rotor");
	}
	
	void Update() {
		if (isCrashed) return;
		
		//spin rotors
		rotorTrans.Rotate(0,Time.deltaTime * 360 * 3, 0);
		
		// Placed after the rotor spin, so the rotor keeps turning while the game is paused.
		if (GameController.IsPaused) return;
		
		playerPos = PlayerController.Instance.character.position;
		//it should only care about the player in the x and z axes
		playerPos.y = 0;
		
				//check if crashed
		if (sqrMagnitude < sqrRange) {
			//check again with a more radical explosion
			if (isBigCheckExplode) isCrashed = CheckExplode(playerPos, PlayerController.sqrExplodeRadius);
			else isCrashed = CheckExplode(playerPos);
			if (isCrashed) {
				Explode(true);
				Despawn(true);
				return;
			}
		}
		
		dir = playerPos - mTrans.position;
		sqrMagnitude = dir.x * dir.x + dir.z * dir.z;
		
		if (sqrMagnitude < sqrRange) {
			// A negative local x moves it sideways to the left while it keeps facing the player,
			// so it circles instead of closing in.
			if (!IsBlockToLeft()) mTrans.Translate(-maxSpeed * Time.deltaTime, 0, 0);
			
			LookAt(dir);
			
			if (!isShooting) Shoot();
			shootTime += Time.deltaTime;
			// The damage goes straight to CharacterStatus with no projectile, one hp per interval
			// of more than 1 s.
			if (shootTime > shootInterval) {
				shootTime = 0;
				CharacterStatus.Instance.UpdateHp(-1);
			}
		}
		else
		{
			bool isFrontBlocked = IsBlockInFront(false, 10);
			bool isFrontLBlocked = IsBlockInFrontLeft();
			bool isFrontRBlocked = IsBlockInFrontRight();
			
			if (isFrontBlocked)
			{
				//check to turn
				if (!isFrontRBlocked)
				{
					//turn right
					mTrans.localRotation = Quaternion.Euler(0, Mathf.Lerp(mTrans.localEulerAngles.y, mTrans.localEulerAngles.y + 10, Time.deltaTime * turnSpeed), 0);
				}
				else if (!isFrontLBlocked)
				{
					//turn left
					mTrans.localRotation = Quaternion.Euler(0, Mathf.Lerp(mTrans.localEulerAngles.y, mTrans.localEulerAngles.y - 10, Time.deltaTime * turnSpeed), 0);
				}
				else
				{
					//turn away from the player
					LookAt(dir, true);
					
					//still check stuck
					stuckTime += Time.deltaTime;
					// stuckTime only grows while all three rays are blocked; when it passes 5 s
					// the helicopter leaves with no kill credit.
					if (stuckTime > 5) {
						stuckTime = 0;
						Despawn(false);
						return;
					}
				}
				
			}
			else
			{
				//regular checking
				if (!isFrontLBlocked && !isFrontRBlocked) {
					// The helicopter only re-aims at the player when both diagonals are clear;
					// otherwise it keeps its heading and still moves forward.
					LookAt(dir);
				}
				mTrans.Translate(0, 0, maxSpeed * Time.deltaTime);
			}
		}
	}
	#endregion
	
	bool IsBlockInFrontLeft() {
		Vector3 origin = mTrans.position;
		float distance = 25f;
		Vector3 dir = Quaternion.Euler(0, mTrans.localEulerAngles.y - 20, 0) * Vector3.forward * distance;
		// A 25-unit ray toward the blocking layers, rotated 20 degrees left of the local yaw.
		return Physics.Raycast(origin, dir, distance, Vehicle.blockLayerMask);
	}
	
	bool IsBlockInFrontRight() {
		Vector3 origin = mTrans.position;
		float distance = 25f;
		Vector3 dir = Quaternion.Euler(0, mTrans.localEulerAngles.y + 20, 0) * Vector3.forward * distance;
		return Physics.Raycast(origin, dir, distance, Vehicle.blockLayerMask);
	}
	
	bool IsBlockToLeft() {
		Vector3 origin = mTrans.position;
		// The reach is 6 units beyond half the collider's z size, which keeps the strafe from
		// sliding into walls.
		float distance = 6f + mBoxCollider.size.z/2;
		Vector3 dir = mTrans.rotation * Vector3.left * distance;
		return Physics.Raycast(origin, dir, distance, Vehicle.blockLayerMask);
	}
	
	protected override void Reset() {
		base.Reset();
		
		shootTime = 0f;
		isShooting = false;
	}
	
	#region Public functions
	
	Vector3 GetRandomTargetPosition(Vector3 playerPos) {
		return playerPos + new Vector3(Random.Range(-10, 10), 0 , Random.Range(-10, 10));
	}
	
	public void Init(Vector3 playerPos) {
		Reset();
		
		Vector3 toPlayer = playerPos - mTrans.position;
		mTrans.rotation = Quaternion.Euler(0, Mathf.Atan2(toPlayer.x, toPlayer.z) * Mathf.Rad2Deg, 0);
		
		// Index 0 and 1 are used, so fxGo needs at least two entries; both start hidden until the
		// first in-range frame.
		fxGo[0].SetActive(false);
		fxGo[1].SetActive(false);
	}
	
	void Shoot() {
		for (int i = 0; i < 2; i++) {
			if (!fxGo[i].activeSelf) fxGo[i].SetActive(true);
		}
	}
	
	public override void Despawn(bool isFromPlayer) {
		if (!isDespawned) {
			isDespawned = true;
			if (isFromPlayer) {
				// A helicopter kill counts toward both the airplane and the helicopter totals.
				CharacterStatus.Instance.destroyedAirplane++;
				CharacterStatus.Instance.destroyedHelicopter++;
			}
			VehicleManager.Instance.DespawnHelicopter(this);
		}
	}
	
	public override void ResetData() {
		if (!isDespawned) {
			isDespawned = true;
			VehicleManager.Instance.ResetHelicopter(this);
		}
	}
	
	#endregion
}

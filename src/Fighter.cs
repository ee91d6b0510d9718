/*
 * Fighter flies straight ahead at maxSpeed on the heading that Init aims at the player's position
 * at spawn. It fires a missile about every 0.9 s while the player is within minRange and in front
 * of it. Distances are squared and use only x and z, so no square root is taken and height is
 * ignored. Leaving maxRange despawns it without credit. A crash with the player explodes it and
 * credits the kill, and Despawn and ResetData each hand it back to VehicleManager only once.
 */
using UnityEngine;
using MovementEffects;

public class Fighter : Vehicle
{
	//cached variables
	float sqrMinRange, sqrMaxRange;
	public int damage = 1;
	
	public float minRange = 80f;
	public float maxRange = 200f;

	float shootInterval = 0.9f;
	float shootTime;
	
	Vector3 dir = Vector3.zero;
	/// <summary>
	/// The crash check at the top of Update reads this before it is recomputed, so that check uses
	/// the previous frame's distance.
	/// </summary>
	float sqrMagnitude;
	
	/// <summary>
	/// Index handed to MissileManager.Spawn to choose the missile kind.
	/// </summary>
	int fxType = 3;

protected override void Awake() {
		base.Awake();
		sqrMinRange = minRange*minRange;
		sqrMaxRange = maxRange*maxRange;
	}

	void Update() {
		if (isCrashed || GameController.IsPaused) return;
		
		playerPos = PlayerController.Instance.character.position;
		//it should only care about the player in the x and z axes
		playerPos.y = 0;
	
		//check if crashed
		if (sqrMagnitude < sqrMinRange) {
			//check again with a more radical explosion
			if (isBigCheckExplode) isCrashed = CheckExplode(playerPos, PlayerController.sqrExplodeRadius);
				//check to explode
			if (isCrashed) {
				Explode(true);
				Despawn(true);
				return;
			}
		}
		
		dir = playerPos - mTrans.position;
		sqrMagnitude = dir.x * dir.x + dir.z * dir.z;
		if (sqrMagnitude < sqrMinRange) {
			// A non-negative local z means the player is level with or ahead of the nose, so the
			// fighter never fires backwards.
			if (mTrans.InverseTransformPoint(playerPos).z >= 0) {
				shootTime += Time.deltaTime;
				// shootTime only grows on frames that pass both checks, so the first shot comes
				// after more than 0.9 s of such frames.
				if (shootTime > shootInterval) {
					shootTime = 0;
					ShootMissile(playerPos);
				}
			} 
		} else if (sqrMagnitude > sqrMaxRange) Despawn(false);
		// Moves along its own local z, so the heading set in Init never changes after spawn.
		mTrans.Translate(0, 0, maxSpeed * Time.deltaTime);
	}
	
	protected override void Reset() {
		base.Reset();
		shootTime = 0f;
	}
	
	public void Init(Vector3 playerPos) {
		Reset();
		dir = playerPos - mTrans.position;
		// Atan2(x, z) gives the yaw that faces along dir, e.g. dir (1, 0, 1) gives 45 degrees.
		mTrans.rotation = Quaternion.Euler(0, Mathf.Atan2(dir.x, dir.z) * Mathf.Rad2Deg, 0);
	}
	
	void ShootMissile(Vector3 playerPos) {
		Vector3 targetPos = GetTargetPos(playerPos);
		bool isAccurate = false;
		if (GameController.current == 0) {
			if (SkillManager.IsSkillUnlocked("Dex Lv20") && Random.value <= 0.5f) isAccurate = true;
		} else if (GameController.current == 3) {
			if (SkillManager.IsSkillUnlocked("Dex Lv23") && Random.value <= 0.15f) isAccurate = true;
		}
		// When the skill roll succeeds, the same random 15 to 30 is added to both x and z of the
		// target.
		if (isAccurate) {
			float rand = Random.Range(15f, 30f);
			targetPos += new Vector3(rand, 0, rand);
		}
		
		AudioManager.Instance.PlaySound(AudioManager.TANK);
		Vector3 _pos = mTrans.position;
		//move missile under
		_pos.y -= 0.5f*10;
		// Spawned 5 units below the fighter, with pitch and roll cleared so only its yaw is used.
		Missile missile = MissileManager.Instance.Spawn(fxType, _pos, Quaternion.Euler(0, mTrans.eulerAngles.y, 0));
		missile.Init(_pos, targetPos, SkillManager.speed[GameController.current] * 1.2f, damage, true, false);
	}
	
	public override void Despawn(bool isFromPlayer) {
		if (!isDespawned) {
			isDespawned = true;
			// Only a player kill adds to destroyedAirplane; a range despawn passes false.
			if (isFromPlayer) CharacterStatus.Instance.destroyedAirplane++;
			VehicleManager.Instance.DespawnFighter(this);
		}
	}
	
	public override void ResetData() {
		if (!isDespawned) {
			isDespawned = true;
			VehicleManager.Instance.ResetFighter(this);
		}
	}
}

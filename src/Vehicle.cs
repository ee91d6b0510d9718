/*
 * Drives a road vehicle over a grid of tiles and supplies the sensing and steering helpers that
 * derived vehicle classes build on. Static helpers map world positions to tiles, step to
 * neighbouring tiles and score the open sides of a crossing, either at random or toward the
 * player. Awake derives the ray lengths, the explode radius and the headstock point from the box
 * collider, so every raycast helper depends on Awake having run first. The TurnVehicle coroutine
 * moves the car along a curve through an intersection, and Explode and the empty virtual Despawn
 * and ResetData are the hooks that subclasses extend.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Vehicle : MonoBehaviour {
    protected float tileOffset = 75;    // half tile size
    protected float turnWidth = 20;     // tile center distance to turn position
    /// <summary>
    /// Set in Awake to turnWidth + halfLength + 10; for example, a collider 4 long gives 20 + 4 +
    /// 10 = 34.
    /// </summary>
    protected float turnOffset;         // turn threshold 
    [HideInInspector]
    public float roadOffset = 6.0f;     // half road width (6)
    protected float width = 4.0f;       // vehicle width + 2.0f
    protected float halfLength;         // vehicle length/2 + 2.0f
    private float rayLength = 5.0f;     // side ray length from car
    protected float rayDistance;        // raycast forward distance from car

    protected float stuckTime;          // time since car become static
    public float speed;                 // current speed to force back off
    public float maxSpeed = 20;         // maximum speed vehicle can reach
    public float turnSpeed = 10;        // speed at which car rotate
    protected float value = 0.01f;

    public static int vehicleLayerMask = 1 << 11;               // layer value of vehicle
    public static int armyLayerMask = 1 << 16;                  // layer value of army
    public static int livingLayerMask = vehicleLayerMask | armyLayerMask;   // any living layer mask
    /// <summary>
    /// Forward checks stop for buildings and ornaments as well as for other vehicles.
    /// </summary>
    public static int blockLayerMask = PlayerController.buildingOrnamentLayerMask | vehicleLayerMask;
    protected bool isHostile = false;

    protected Tile prevTile;
    protected Tile curTile;
    protected int prevDirection = Direction.FRONT;
    protected int curDirection = Direction.FRONT;
    protected bool isCrashed = false;                   // if car was crashed by missile from player first time
    protected bool isTurning = false;                   // if vehicle is turning
    protected Vector3 headstockPos;                     // raycast source position of vehicle
    protected float sqrExplodeDistance = 0;             // explode distance to player (square)
    protected bool isDespawned = false;
    protected float raycastMaxTime = 0.2f;              // time between raycasting in order to reduce consumption
    protected float raycastCountTime = 0;
    protected Vector3 playerPos = Vector3.zero;

    public Transform mTrans { get; private set; }
    public BoxCollider mBoxCollider { get; private set; }
    protected BuildingInfo carInfo;
    protected bool isBigCheckExplode = false;
    protected MovementEffects.CoroutineHandle turnCoroutine;

    // get tile from position
    public static Tile GetTile(Vector3 pos) {
        // Divides world x and z by the tile size and rounds to the nearest grid index, so y of the
        // result holds the z index; Mathf.RoundToInt sends an exact .5 to the even integer.
        Vector2 tilePos = new Vector2(Mathf.RoundToInt(pos.x / TileManager.tileSize), Mathf.RoundToInt(pos.z / TileManager.tileSize));
        return TileManager.Instance.GetTile(tilePos);
    }

    // get neighbour tile
    public static Tile GetNextTile(Tile curTile, int direction) {
        // With no current tile there is nothing to step from, so the lookup is skipped.
        if (curTile == null) {
            return null;
        }
        
        Vector2 tilePos = new Vector2(Mathf.RoundToInt(curTile.position.x / TileManager.tileSize), Mathf.RoundToInt(curTile.position.z / TileManager.tileSize));
        // Grid steps: BACK is z index - 1, RIGHT is x index + 1, FRONT is z index + 1 and LEFT is
        // x index - 1; any other value leaves the position unchanged and returns the same tile.
        switch (direction) {
            case Direction.BACK:
                tilePos.y--;
                break;
            case Direction.RIGHT:
                tilePos.x++;
                break;
            case Direction.FRONT:
                tilePos.y++;
                break;
            case Direction.LEFT:
                tilePos.x--;
                break;
        }

        return TileManager.Instance.GetTile(tilePos);
    }

    // at crossing point, pick a random open direction without turning back
    protected int GetRandomNextDirection(int curDirection) {
        Quad<int> possibleDirections = new Quad<int>(0, 0, 0, 0);
        int index = 0;

        // The x, y, z and w components mark the BACK, RIGHT, FRONT and LEFT sides as open; each
        // check skips the side opposite the current heading so the car never makes a U-turn.
        Quad<bool> tileTag = curTile.tileTag;
        if (tileTag.x && curDirection != Direction.FRONT) {
            possibleDirections[index++] = Direction.BACK;
        }
        if (tileTag.y && curDirection != Direction.LEFT) {
            possibleDirections[index++] = Direction.RIGHT;
        }
        if (tileTag.z && curDirection != Direction.BACK) {
            possibleDirections[index++] = Direction.FRONT;
        }
        if (tileTag.w && curDirection != Direction.RIGHT) {
            possibleDirections[index++] = Direction.LEFT;
        }

        // Random.Range with ints excludes its maximum, so each collected side is equally likely;
        // heading FRONT on a four-way crossing picks RIGHT, FRONT or LEFT. With no side collected,
        // Range(0, 0) gives 0 and the result is the initial 0.
        return possibleDirections[UnityEngine.Random.Range(0, index)];
    }

    // find the open direction leading best toward the player
    public static int GetNextBestDirection(Vector3 pos, Vector3 playerPos, Tile curTile) {
        Vector2 dist = (playerPos - pos).ToVector2xz();
        Quad<bool> tileTag = new Quad<bool>(curTile.tileTag);
        Quad<int> directionTags = new Quad<int>(0, 0, 0, 0);
        for (int i = 0; i < 4; i++) {
            directionTags[i] = 0;
        }

        // True when the x gap is no larger than the z gap; the FRONT/BACK sides then earn the
        // third point, so the car favours the axis along which the player is farther away.
        bool horizontalIsCloser = Math.Abs(dist.x) <= Math.Abs(dist.y);
        // Each open side scores 1, plus 1 if it points toward the player on its axis (zero counts
        // for both ways), plus 1 if it lies on the dominant axis. For dist (10, -30): BACK 3,
        // RIGHT 2, FRONT 1, LEFT 1.
        if (tileTag.x) {
            directionTags.x++;
            if (dist.y <= 0) {
                directionTags.x++;
                if (horizontalIsCloser) {
                    directionTags.x++;
                }
            }
        }

        if (tileTag.y) {
            directionTags.y++;
            if (dist.x >= 0) {
                directionTags.y++;
                if (!horizontalIsCloser) {
                    directionTags.y++;
                }
            }
        }

        if (tileTag.z) {
            directionTags.z++;
            if (dist.y >= 0) {
                directionTags.z++;
                if (horizontalIsCloser) {
                    directionTags.z++;
                }
            }
        }

        if (tileTag.w) {
            directionTags.w++;
            if (dist.x <= 0) {
                directionTags.w++;
                if (!horizontalIsCloser) {
                    directionTags.w++;
                }
            }
        }

        int max = Mathf.Max(directionTags.x, Mathf.Max(directionTags.y, Mathf.Max(directionTags.z, directionTags.w)));
        for (int i = 0; i < 4; i++) {
            // Returns the index i of the first component that reaches the maximum, so ties go to
            // the earlier side; a zero score never wins.
            if (directionTags[i] > 0 && directionTags[i] == max) {
                return i;
            }
        }

        int index = 0;
        if (tileTag.x) {
            directionTags[index++] = Direction.BACK;
        }
        if (tileTag.y) {
            directionTags[index++] = Direction.RIGHT;
        }
        if (tileTag.z) {
            directionTags[index++] = Direction.FRONT;
        }
        if (tileTag.w) {
            directionTags[index++] = Direction.LEFT;
        }

        return directionTags[UnityEngine.Random.Range(0, index)];
    }

    // check whether it can see player
    protected bool CanSeePlayer(Vector3 playerPos) {
        // The ray starts at the headstock point, 1 up and halfLength ahead in local space, and
        // runs exactly as far as the player, so a building behind the player does not count.
        Vector3 startPos = mTrans.TransformPoint(headstockPos);
        Vector3 direction = playerPos - startPos;
        float length = direction.magnitude;
        return !(Physics.Raycast(startPos, direction, length, PlayerController.buildingLayerMask));
    }

    // Is building in front of vehicle
    protected bool IsBlockInFront(bool isCheckSide, float range) {
        Vector3 pos = mTrans.position;
        pos.y++;
        // Reaches range past the front of the collider; a collider 4 long with range 10 casts 12
        // from the centre, 1 unit above the pivot.
        float distance = range + mBoxCollider.size.z / 2;
        Vector3 forward = mTrans.forward * distance;

        if (Physics.Raycast(pos, forward, distance, blockLayerMask)) {
            return true;
        }

        if (!isCheckSide) {
            return false;
        }

        // The two side rays start at the front corners of the collider and run rayLength (5)
        // straight ahead, catching blocks that the centre ray would pass beside.
        pos = mTrans.TransformPoint(new Vector3(-mBoxCollider.size.x / 2, 1, mBoxCollider.size.z / 2));
        forward = mTrans.rotation * new Vector3(0, 0, rayLength);
        distance = rayLength;
        if (Physics.Raycast(pos, forward, distance, blockLayerMask)) {
            return true;
        }
        pos = mTrans.TransformPoint(new Vector3(mBoxCollider.size.x / 2, 1, mBoxCollider.size.z / 2));
        return Physics.Raycast(pos, forward, distance, blockLayerMask);
    }

    protected bool IsBlockInFront(out RaycastHit hit, float range) {
        Vector3 pos = mTrans.position;
        // Unlike the other overloads, this one casts from a fixed world height of 1 rather than 1
        // above the pivot.
        pos.y = 1;
        float distance = range + mBoxCollider.size.z / 2;
        Vector3 forward = mTrans.forward * distance;

        if (Physics.Raycast(pos, forward, out hit, distance, blockLayerMask)) {
            return true;
        }
        return false;
    }

    // side check is added, and out raycasthit
    protected bool IsBlockInFront(bool isCheckSide, out RaycastHit hit, float distance) {
        Vector3 pos = mTrans.position;
        pos.y++;

        // Here distance is measured from the centre, with no collider half-length added.
        if (Physics.Raycast(pos, mTrans.forward, out hit, distance, blockLayerMask)) {
            return true;
        }

        if (!isCheckSide) {
            return false;
        }

        pos = mTrans.TransformPoint(new Vector3(-mBoxCollider.size.x / 2, 1, mBoxCollider.size.z / 2));
        Vector3 forward = mTrans.rotation * new Vector3(0, 0, rayLength);
        distance = rayLength;
        // The side rays reuse hit, so a hit from a corner ray replaces any earlier data; on a
        // false return hit holds the last miss.
        if (Physics.Raycast(pos, forward, out hit, distance, blockLayerMask)) {
            return true;
        }
        pos = mTrans.TransformPoint(new Vector3(mBoxCollider.size.x / 2, 1, mBoxCollider.size.z / 2));
        return Physics.Raycast(pos, forward, out hit, distance, blockLayerMask);
    }

    // Is vehicle in front of this vehicle
    protected bool IsVehicleInFront() {
        Vector3 pos = mTrans.position;
        pos.y = 1;
        // rayDistance is halfLength + rayLength from Awake; a collider 4 long gives 4 + 5 = 9.
        Vector3 forward = mTrans.forward * rayDistance;
        return Physics.Raycast(pos, forward, rayDistance, vehicleLayerMask);
    }

    protected bool IsVehicleInFront(float dist) {
        Vector3 pos = mTrans.position;
        pos.y = 1;
        Vector3 forward = mTrans.forward * dist;
        return Physics.Raycast(pos, forward, dist, vehicleLayerMask);
    }

    // Is vehicle in position within raidus
    protected bool IsVehicleInPosition(Vector3 pos, float radius) {
        // True if any vehicle-layer collider overlaps the sphere; a car inside the sphere counts
        // itself.
        return Physics.CheckSphere(pos, radius, vehicleLayerMask);
    }

    // Check whether player is within explode distance of vehicle
    protected bool CheckExplode(Vector3 playerPos) {
        // Compares squared lengths so no square root is taken; with halfLength 4, the limit is 19
        // squared = 361.
        return (mTrans.position - playerPos).ToVector2xz().sqrMagnitude <= sqrExplodeDistance;
    }

    protected bool CheckExplode(Vector3 playerPos, float sqrExplodeDistance) {
        return (mTrans.position - playerPos).ToVector2xz().sqrMagnitude <= sqrExplodeDistance;
    }

    // Explode car with boom fx
    public void Explode(bool isFromPlayer) {
        // Rewards are paid only when the player caused the blast, after guide step 1 is finished
        // and once Start has loaded carInfo.
        if (carInfo != null && isFromPlayer && GameData.GetGuideFinished(1)) {
            CharacterStatus.Instance.UpdateFp(carInfo.fury);
            CharacterStatus.Instance.UpdateDamage(carInfo.value);
            CharacterStatus.Instance.UpdateWantedValue(carInfo.wantedLv);
        }
        AudioManager.Instance.PlaySound(AudioManager.BOOM);
        if (!Performance.IsLowPhone) {
            // The effect is lifted by halfLength above the car and is skipped on low-end phones,
            // while the sound always plays.
            FXManager.Instance.Spawn("carExplosionFX", mTrans.position + new Vector3(0, halfLength, 0));
        }
    }

    // Check angle according to localEulerAngles to reduce rotation turn angle near 180
    protected float GetTargetDirectionAngle(Vector3 direction) {
        float curRotatAngleY = mTrans.localEulerAngles.y;
        // Atan2(x, z) gives the yaw with 0 along +z and 90 along +x; direction (1, 0, 0) gives 90.
        // Algorithm.ClampAngle then sets it relative to the current yaw.
        float targetRotatAngleY = Mathf.Atan2(direction.x, direction.z) * Mathf.Rad2Deg;
        targetRotatAngleY = Algorithm.ClampAngle(curRotatAngleY, targetRotatAngleY);
        return targetRotatAngleY;
    }

    // Lerp rotate from current rotation to target rotation in reverse drive
    protected void LookAt(Vector3 direction, bool isReverse) {
        float curRotatAngleY = mTrans.localEulerAngles.y;
        float targetRotatAngleY = Mathf.Atan2(direction.x, direction.z) * Mathf.Rad2Deg;
        targetRotatAngleY = Algorithm.ClampAngle(curRotatAngleY, targetRotatAngleY);
        if (isReverse) {
            // Reversing along the direction, the car faces away from it: the target is turned by
            // 180 and clamped again, so the lerp still takes the short way around.
            targetRotatAngleY = Algorithm.ClampAngle(curRotatAngleY, targetRotatAngleY + 180);
        }
        // Lerps by the fraction deltaTime * turnSpeed each frame, so the car eases toward the
        // target; at 60 fps with turnSpeed 10 it covers about 17% of the remaining angle.
        // Mathf.Lerp clamps the fraction at 1, so a long frame snaps to the target.
        mTrans.localRotation = Quaternion.Euler(0, Mathf.Lerp(curRotatAngleY, targetRotatAngleY, Time.deltaTime * turnSpeed), 0);
    }

    // Lerp rotate from current rotation to target rotation
    public void LookAt(Vector3 direction) {
        LookAt(direction, false);
    }

    // Turn vehicle
    protected virtual IEnumerator<float> TurnVehicle(float radius) {
        Vector3 startPos = mTrans.position;
        Vector3 targetPos = Vector3.zero;
        Vector3 midPos = Vector3.zero;
        // The crossing centre is prevTile, kept at the car's current height so the curve stays
        // level.
        Vector3 intersectionPos = prevTile.position + new Vector3(0, startPos.y, 0);
        float startRotation = mTrans.localEulerAngles.y;
        float targetRotation = 0;
        bool isGiveWay = false;

        // Each target lies turnWidth past the centre in the new direction, shifted roadOffset into
        // the lane on the right of the car. Left turns (from LEFT to BACK, BACK to RIGHT, RIGHT to
        // FRONT and FRONT to LEFT) cross the oncoming lane. For these the crossing centre serves
        // as the curve's middle point and the car must give way; other turns use a corner point of
        // the lane.
        switch (curDirection) {
            case Direction.BACK:
                targetPos = intersectionPos + new Vector3(-roadOffset, 0, -turnWidth);
                targetRotation = 180;
                if (prevDirection == Direction.LEFT) {
                    isGiveWay = true;
                    midPos = intersectionPos;
                } else {
                    midPos = intersectionPos + new Vector3(-roadOffset, 0, -roadOffset);
                }
                break;

            case Direction.RIGHT:
                targetPos = intersectionPos + new Vector3(turnWidth, 0, -roadOffset);
                targetRotation = 90;
                if (prevDirection == Direction.BACK) {
                    isGiveWay = true;
                    midPos = intersectionPos;
                } else {
                    midPos = intersectionPos + new Vector3(roadOffset, 0, -roadOffset);
                }
                break;

            case Direction.FRONT:
                targetPos = intersectionPos + new Vector3(roadOffset, 0, turnWidth);
                targetRotation = 0;
                if (prevDirection == Direction.RIGHT) {
                    isGiveWay = true;
                    midPos = intersectionPos;
                } else {
                    midPos = intersectionPos + new Vector3(roadOffset, 0, roadOffset);
                }
                break;

            case Direction.LEFT:
                targetPos = intersectionPos + new Vector3(-turnWidth, 0, roadOffset);
                targetRotation = 270;

                if (prevDirection == Direction.FRONT) {
                    isGiveWay = true;
                    midPos = intersectionPos;
                } else {
                    midPos = intersectionPos + new Vector3(-roadOffset, 0, roadOffset);
                }
                break;
        }
        targetRotation = Algorithm.ClampAngle(startRotation, targetRotation);

        // This local value shadows the rotation-speed field and starts from maxSpeed; a give-way
        // turn divides it by 1.5 and caps it at 30, so maxSpeed 20 becomes about 13.3.
        float turnSpeed = this.maxSpeed;
        if (isGiveWay) {
            turnSpeed /= 1.5f;
            if (turnSpeed >= 30) {
                turnSpeed = 30;
            }

            // Checks again every 0.3 s until no vehicle overlaps the sphere at the crossing
            // centre.
            while (IsVehicleInPosition(intersectionPos, radius)) {
                yield return MovementEffects.Timing.WaitForSeconds(0.3f);
            }
        } 
        float turnTime = 0;
        float waitingTime = 0;

        while (turnTime < 1) {
            if (!IsVehicleInFront(rayDistance + 10)) {

                // Progress grows by deltaTime * speed / 20, so at speed 20 the turn takes 1 s and
                // at 13.3 about 1.5 s. Position follows Algorithm.GetBezier through midPos, and
                // yaw lerps alongside it.
                turnTime += (Time.deltaTime * turnSpeed / 20);
                mTrans.position = Algorithm.GetBezier(startPos, midPos, targetPos, turnTime);
                mTrans.rotation = Quaternion.Euler(0, Mathf.Lerp(startRotation, targetRotation, turnTime), 0);

            } else {
                // The car freezes while another vehicle is within rayDistance + 10 ahead; waiting
                // time adds up across stops, and past 5 s the car explodes without rewards and
                // calls Despawn.
                waitingTime += Time.deltaTime;
                if (waitingTime > 5) {
                    Explode(false);
                    Despawn(false);
                }
            }
            yield return MovementEffects.Timing.WaitForOneFrame;
        }
        // Cleared only when the curve has finished.
        isTurning = false;
    }

    protected virtual void Awake() {
        mTrans = transform;
        mBoxCollider = GetComponent<BoxCollider>();
        // Worked values for a collider of size x 2 and z 4: halfLength 4, rayDistance 9, explode
        // radius 19, width 4, headstock (0, 1, 4).
        halfLength = mBoxCollider.size.z / 2 + 2;
        turnOffset = turnWidth + halfLength + 10;
        rayDistance = halfLength + rayLength;
        float explodeDistance = halfLength + 15;
        sqrExplodeDistance = explodeDistance * explodeDistance;
        width = mBoxCollider.size.x + 2;
        headstockPos = new Vector3(0, 1, halfLength);

        // Forces the object onto the vehicle layer whatever layer the prefab has.
        if (gameObject.layer != (int)Layer.VEHICLE) {
            gameObject.layer = (int)Layer.VEHICLE;
        }
    }

    protected virtual void Start() {
        // Until Start runs, carInfo stays null and Explode pays no rewards.
        carInfo = DataManager.buildingDict["Car"];
    }
    
    // set initial rotation and position offset according to its direction
    protected virtual void SetInitPositionOffset(int direction) {
        Vector3 offset = Vector3.zero;
        float rotation = 0;

        // Sets the heading's yaw and shifts the car by roadOffset to the right of the tile centre;
        // FRONT gives yaw 0 and +6 on x.
        switch (direction) {
            case Direction.BACK:
                offset = new Vector3(-roadOffset, 0, 0);
                rotation = 180;
                break;

            case Direction.RIGHT:
                offset = new Vector3(0, 0, -roadOffset);
                rotation = 90;
                break;

            case Direction.FRONT:
                offset = new Vector3(roadOffset, 0, 0);
                rotation = 0;
                break;

            case Direction.LEFT:
                offset = new Vector3(0, 0, roadOffset);
                rotation = 270;
                break;
        }
        mTrans.rotation = Quaternion.Euler(0, rotation, 0);
        mTrans.position += offset;
    }

    protected void SetInitPositionOffset(int direction, int index) {
        SetInitPositionOffset(direction);
        // Spaces cars in a row 5 apart along their heading: index 0 moves 5 ahead, index 1 stays
        // in place and index 2 moves 5 behind.
        mTrans.position += mTrans.rotation * new Vector3(0, 0, (1 - index) * 5.0f);
    }

    // reset this car
    protected virtual void Reset() {
        isDespawned = false;
        isTurning = false;
        isCrashed = false;
        stuckTime = 0;
        raycastCountTime = 0;
        isBigCheckExplode = false;

        // Because && binds tighter than ||, this reads as a 20% chance in game mode 1 with its
        // skill, or a 30% chance in mode 3 with its skill.
        if (GameController.current == 1 && SkillManager.IsMonster1LivingSmashy && UnityEngine.Random.value <= 0.2f
            || GameController.current == 3 && SkillManager.IsMonster3LivingSmashy && UnityEngine.Random.value <= 0.3f) {
            isBigCheckExplode = true;
        }
    }

    public virtual void Despawn(bool isFromPlayer) { }

    public virtual void ResetData() { }

    /// <summary>
    /// Indexed by GameController.current, so only the values 0 to 3 are valid.
    /// </summary>
    public static readonly float[] missileHeight = new float[] { 38, 56, 38, 90 };

    // get missile target position
    public static Vector3 GetTargetPos(Vector3 playerPos) {
        // Drops the player's height and uses the table height for the current mode; mode 3 gives y
        // 90, or 100 with an increase of 10.
        playerPos.y = 0;
        return playerPos + new Vector3(0, missileHeight[GameController.current], 0);
    }

    // get missile target position
    public static Vector3 GetTargetPos(Vector3 playerPos, float increase) {
        playerPos.y = 0;
        return playerPos + new Vector3(0, missileHeight[GameController.current] + increase, 0);
    }
}

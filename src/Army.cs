/*
 * Drives one enemy ground unit that follows the road grid toward the player, turns at crossings
 * along curved paths, and once the player is within range leaves the road to close in, steer
 * around blocks and shoot. Each frame Update first checks for a crash with the player, then either
 * chases the player (in-range branch) or drives along the road and calls UpdateDirection near each
 * crossing. ArmyManager holds the direction and crossing chosen by the master unit, which the
 * other units copy, and is told when this unit first comes into range. Init resets the unit and
 * places it on its first road segment; Despawn and ResetData hand it back to VehicleManager.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MovementEffects;

public class Army : Vehicle
{
    public float normalSpeed = 20.0f;

    public float range = 150.0f;    
    /// <summary>
    /// Squared distances, so Update can compare them against dir.x² + dir.z² without a square root;
    /// both are set once in Awake from range.
    /// </summary>
    private float sqrRange;
    /// <summary>
    /// One ninth of sqrRange, i.e. one third of range: range 150 gives 50, squared 2500. Inside it
    /// the unit stops moving and shoots.
    /// </summary>
    private float sqrSlowDownRange;
    /// <summary>
    /// Switches Update from road following to chasing the player; set by this unit on first entry
    /// or by ArmyManager.SetInRange for the whole squad, cleared by Reset.
    /// </summary>
    [HideInInspector]
    public bool isInRange;

    private Vector3 dir = Vector3.zero;
    /// <summary>
    /// Longest obstacle probe, half the collider depth plus 10; Update scales it by speed /
    /// maxSpeed, so at half max speed the probe is half as long.
    /// </summary>
    private float MAX_SEE_AHEAD;

    private string walkAnim = "pao";    //节点动画名称 走路！
    private string shootAnim = "sheji"; //节点动画名称 开炮！
    /// <summary>
    /// Last animation started, so Walk and Shoot are only called on a change and the cross-fade is
    /// not restarted every frame.
    /// </summary>
    private AIState state;

    /// <summary>
    /// Set by ArmyManager on the first unit in its list; only the master picks a new direction at
    /// crossings.
    /// </summary>
    [HideInInspector]
    public bool isMaster;

    public GameObject fx;
    /// <summary>
    /// Keeps fx from being switched on more than once; Reset clears it.
    /// </summary>
    private bool isFxGenerated;

    public Animation mAnimation;

    private bool isCanTurnAround = true;

    //初始化
    protected override void Awake()
    {
        base.Awake();

        roadOffset = 14f;
        isHostile = true;
        // range is read only here, so changing it later leaves both squared thresholds unchanged.
        sqrRange = range * range;
        sqrSlowDownRange = sqrRange / 9.0f;
        MAX_SEE_AHEAD = mBoxCollider.size.z / 2 + 10;

        // blockLayerMask is static, so once any Army wakes, every block check that uses this mask
        // also hits the army layer.
        Vehicle.blockLayerMask |= Vehicle.armyLayerMask;//设置碰撞层

        //设置动画模式
        mAnimation[walkAnim].wrapMode = WrapMode.Loop;  //Loop
        // ClampForever holds the last frame of the shot after it finishes.
        mAnimation[shootAnim].wrapMode = WrapMode.ClampForever; //ClampForever
        mAnimation[shootAnim].layer = 1;
    }

    void Update()
    {
        if (GameController.IsPaused) {
            return;
        }
        playerPos = Singleton<PlayerController>.Instance.character.position;
        // Height is dropped so distances and headings below lie in the ground plane.
        playerPos.y = 0;

        if (!isCrashed) {
            // isBigCheckExplode selects the overload that also takes the player's explode radius;
            // a hit despawns the unit as destroyed by the player and ends this frame.
            isCrashed = isBigCheckExplode ? CheckExplode(playerPos, PlayerController.sqrExplodeRadius) : CheckExplode(playerPos);
            if (isCrashed) {
                Despawn(true);
                return;
            }
        }

        dir = playerPos - mTrans.position;
		float sqrDis = dir.x * dir.x + dir.z * dir.z;
		if (isInRange) {
            // Within range / 3: face the player and start shooting, with no movement this frame.
            if (sqrDis < sqrSlowDownRange) {
                if (isCanTurnAround) {
                    LookAt(dir);
                }
                if (state != AIState.Shooting) {
                    Shoot();
                }
            } else {
                // Speeds up by 20 units per second each second until maxSpeed.
                if (speed < maxSpeed) {
					speed += Time.deltaTime * 20.0f;
				}
                //路障躲避
                RaycastHit hit;
                Vector3 pos = mTrans.position;
                pos.y = 1.0f;
                // e.g. MAX_SEE_AHEAD 30 at half of maxSpeed gives a probe of 15.
                float see_ahead = (MAX_SEE_AHEAD * speed / maxSpeed);
                if (IsBlockInFront(false, out hit, see_ahead)) {
                    Vector3 posAhead = pos + mTrans.forward * (see_ahead);
                    // Steers away from the blocking collider's centre: the flattened vector from
                    // that centre to the probe point sets both the new heading and the step, so
                    // the step grows with that distance, not with speed.
                    Vector3 avoidance = posAhead - hit.collider.transform.position;
                    avoidance.y = 0.0f;
                    LookAt(avoidance);
                    if (state != AIState.Walking) {
                        Walk();
                    }
                    mTrans.position += avoidance * Time.deltaTime;
                } else {
                    // With nothing found within see_ahead, the unit advances only if the fixed
                    // 10-unit probe is also clear; otherwise it stands still this frame.
                    if (!IsBlockInFront(false, 10)) {
                        LookAt(dir);
                        if (state != AIState.Walking) {
                            Walk();
                        }
                        mTrans.Translate(0.0f, 0.0f, speed * Time.deltaTime);
                    }
                }
            }
        } else {
            // While the TurnVehicle coroutine owns the position, road movement is skipped.
            if (isTurning) {
                return;
            }
            // First entry into range flags the whole squad through ArmyManager and fans the other
            // units out around the player 10 degrees apart.
            if (!isInRange && sqrDis < sqrRange) {
                isInRange = true;
                Singleton<ArmyManager>.Instance.SetInRange();
                Singleton<ArmyManager>.Instance.Queue(10.0f);
            }
            if (speed < normalSpeed) {
                speed += Time.deltaTime * 20.0f;
            }
            if (state != AIState.Walking) {
                Walk();
            }
            mTrans.Translate(0.0f, 0.0f, speed * Time.deltaTime);//跟随主角运动
            
            // Each case fires once the unit is within turnOffset of the crossing along its heading
            // (Up runs toward lower z, Down higher z, Right higher x, Left lower x, matching
            // TurnVehicle's rotations); UpdateDirection advances curTile, so the test stops
            // holding.
            if (curTile != null) {
                switch (curDirection) {
				case (int)DirType.Up:
	                if (mTrans.position.z < curTile.position.z + turnOffset) {
	                    UpdateDirection(playerPos);
	                }
	                break;
				case (int)DirType.Right:
	                if (mTrans.position.x > curTile.position.x - turnOffset) {
	                    UpdateDirection(playerPos);
	                }                                                                           
	                break;
				case (int)DirType.Down:
	                if (mTrans.position.z > curTile.position.z - turnOffset) {
	                    UpdateDirection(playerPos);
	                }                                                                           
	                break;
				case (int)DirType.Left:
	                if (mTrans.position.x < curTile.position.x + turnOffset) {
	                    UpdateDirection(playerPos);
	                }
	                break;
				}
            }
        }
    }

    //设置方向,开始循环
    public void Init(Tile startTile, Tile nextTile, int currentDirection)
    {
        // Reset clears isInRange, isFxGenerated and the fx object before the route is set.
        this.Reset();
                
        this.speed = normalSpeed;
        // prevTile is the crossing just left and curTile the one ahead; UpdateDirection and
        // TurnVehicle rely on this pair.
        this.prevTile = startTile;
        this.curTile = nextTile;        
        this.curDirection = currentDirection;

        this.Walk();
    }

    protected override void Reset()
    {
        base.Reset();

        isInRange = false;
        isFxGenerated = false;
        fx.SetActive(false);
    }

    /// <summary>
    /// Updates the direction.
    /// </summary>
    private void UpdateDirection(Vector3 playerPos)
    {
        // The heading and crossing before the turn are kept; TurnVehicle builds its curve around
        // prevTile.
        prevDirection = curDirection;               //转向前的运动方向
        prevTile = curTile;

        // Only the master chooses a route. The others copy the manager's direction and the crossing
        // the master turned at, so the squad stays on one path.
        if (isMaster) {
            curDirection = Vehicle.GetNextBestDirection(mTrans.position, playerPos, curTile);
            Singleton<ArmyManager>.Instance.UpdateDirection(curDirection);
            // The manager receives the crossing before GetNextTile advances it, so followers start
            // from the same crossing and each advances on its own.
            Singleton<ArmyManager>.Instance.UpdateTile(curTile);
        } else {
            curDirection =  Singleton<ArmyManager>.Instance.curDirection;
            curTile =  Singleton<ArmyManager>.Instance.curTile;
        }

        //如果选择反向行驶
        if (curTile != null && Mathf.Abs(curDirection - prevDirection) == 2) {
            if (curTile.tileTag[curDirection]) {    //如果是下一个路口不能走的方向
                curDirection = prevDirection;
            } else {
                Despawn(false);            
                return; 
            }
        }

        curTile = Vehicle.GetNextTile(curTile, curDirection);        //下一个路口

        if (curTile == null) {  //无路可走，死亡
            Despawn(false);
            return;
        }
                
        // Only a change of heading starts a curved turn; going straight needs no coroutine.
        if (curDirection != prevDirection) {        //如果当前方向不等于转向前方向，开启转向
            isTurning = true;
            turnCoroutine = Timing.RunCoroutine(TurnVehicle(15f));
        }        
    }

    /// <summary>
    /// 转向
    /// </summary>
    protected override IEnumerator<float> TurnVehicle(float radius)
    {
        // Moves the unit along a quadratic Bezier from its position through midPos to a point
        // turnWidth past the crossing on the new road, while yaw lerps to the new heading.
        Vector3 startPos = mTrans.position;     //转向起始位置
        Vector3 targetPos = Vector3.zero;       //转向终止位置
        Vector3 midPos = Vector3.zero;          //转向中间位置
        // The crossing is lifted to the unit's current height so the curve stays level.
        Vector3 intersectionPos = prevTile.position + new Vector3(0.0f, startPos.y, 0.0f);     //转向前路口位置
        float startRotation = mTrans.localEulerAngles.y;        //转向起始旋转值
        float targetRotation = 0.0f;        //转向终止旋转值

        // In each case midPos is the crossing itself for one incoming direction and otherwise a
        // corner offset by roadOffset on both axes.
        switch (curDirection) {
        case (int)DirType.Up:           //向上
            targetPos = intersectionPos + new Vector3(-roadOffset, 0.0f, -turnWidth);
            targetRotation = 180.0f;
            if ((int)DirType.Left == prevDirection) {
                midPos = intersectionPos;
            } else {
                midPos = intersectionPos + new Vector3(-roadOffset, 0.0f, -roadOffset);
            }                                                                            
            break;
        case (int)DirType.Right:           //向右
            targetPos = intersectionPos + new Vector3(turnWidth, 0.0f, -roadOffset);
            targetRotation = 90.0f;
            if ((int)DirType.Up == prevDirection) {
                midPos = intersectionPos;
            } else {
                midPos = intersectionPos + new Vector3(roadOffset, 0.0f, -roadOffset);
            }                                                                            
            break;
        case (int)DirType.Down:                                //向下
            targetPos = intersectionPos + new Vector3(roadOffset, 0.0f, turnWidth);
            targetRotation = 0.0f;
            if ((int)DirType.Right == prevDirection) {
                midPos = intersectionPos;
            } else {
                midPos = intersectionPos + new Vector3(roadOffset, 0.0f, roadOffset);
            }
            break;
        case (int)DirType.Left:
            targetPos = intersectionPos + new Vector3(-turnWidth, 0.0f, roadOffset);
            targetRotation = 270.0f;
            if ((int)DirType.Down == prevDirection) {
                midPos = intersectionPos;
            } else {
                midPos = intersectionPos + new Vector3(-roadOffset, 0.0f, roadOffset);
            }
            break;
        }

        // Algorithm.ClampAngle adjusts the target relative to the start angle before Mathf.Lerp
        // interpolates between them.
        targetRotation = Algorithm.ClampAngle(startRotation, targetRotation);

        float turnSpeed = maxSpeed;
        float turnTime = 0.0f;
        while (turnTime < 1.0f) {
            // turnTime grows by maxSpeed / 20 per second, so a turn lasts about 20 / maxSpeed
            // seconds: 0.5 s at maxSpeed 40.
            turnTime += Time.deltaTime * turnSpeed / 20.0f;
            mTrans.position = Algorithm.GetBezier(startPos, midPos, targetPos, turnTime);
            mTrans.rotation = Quaternion.Euler(0.0f, Mathf.Lerp(startRotation, targetRotation, turnTime), 0.0f);
            yield return Timing.WaitForOneFrame;
        }

        // Hands control back to Update's road movement.
        isTurning = false;
    }

    private void Walk()
    {
        state = AIState.Walking;
        // StopAll with a 0.2 s cross-fade replaces whatever clip was playing.
        mAnimation.CrossFade(walkAnim, 0.2f, PlayMode.StopAll);   //CrossFade，淡出淡入
    }

    private void Shoot()
    {
        state = AIState.Shooting;
        mAnimation.CrossFade(shootAnim, 0.2f, PlayMode.StopAll);
        // Low-end phones skip the effect; otherwise it is switched on once and stays on until
        // Reset.
        if (!Performance.IsLowPhone) {
            if (!isFxGenerated) {
                isFxGenerated = true;
                fx.SetActive(true);
            }
        }
    }

    public override void Despawn(bool isFromPlayer)
    {
        // isDespawned makes repeat calls do nothing, so the counter and DespawnArmy run at most
        // once until the flag is cleared.
        if (!isDespawned) {
            isDespawned = true;
            // Stopping the turn coroutine keeps it from moving the unit after despawn.
            Timing.KillCoroutines(turnCoroutine);
            if (isFromPlayer) {
                // Only player-caused despawns count toward destroyedArmy; dead ends and refused
                // reversals do not.
                Singleton<CharacterStatus>.Instance.destroyedArmy++;
            }
            Singleton<VehicleManager>.Instance.DespawnArmy(this);
        }    
    }

    public override void ResetData()
    {
        // Same guard as Despawn, but the unit goes back through ResetArmy and no kill is counted.
        if (!isDespawned) {
            isDespawned = true;
            Timing.KillCoroutines(turnCoroutine);
            Singleton<VehicleManager>.Instance.ResetArmy(this);
        }
    }
}

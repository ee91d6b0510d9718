/*
 * Drives a Unity character from joystick and button input. Each frame, Update reads the animation
 * state and the joystick and picks idle, walking or attacking. It casts short rays ahead to find
 * buildings, then moves the CharacterController. The button handlers (Attack, Crit, Run, Fury)
 * only set flags or start timed coroutines, and Update acts on the attack and crit flags on its
 * next ray pass. Speed, fury and cooldown state is shared by all these paths, and Awake must run
 * before Init because Init and ResetFuryStatus read the cached CharacterStatus and animation
 * script.
 */
using UnityEngine;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using MovementEffects;

/// <summary>
/// Control how player moves, turns, animates, and attack
/// </summary>
public class PlayerController : Singleton<PlayerController>
{
    /// <summary>
    /// Single-bit masks for layers 9, 10 and 12; the combined mask lets one physics query match
    /// either building or ornament colliders.
    /// </summary>
    public const int buildingLayerMask = 1 << 9;
    public const int ornamentLayerMask = 1 << 10;
    public const int buildingOrnamentLayerMask = buildingLayerMask | ornamentLayerMask;
    public const int playerLayerMask = 1 << 12;
    /// <summary>
    /// A sprint lasts runMaxTime seconds and then waits runIntervalTime; crit is locked for
    /// critIntervalTime after each use.
    /// </summary>
    public const float runMaxTime = 5f;
    public const float runIntervalTime = 30f;
    public const float critIntervalTime = 30f;

    public Transform character { get; private set; }              // locomotion character
    private CharacterStatus characterStatus;                      // reference to the status instance of the current controlled character
    private CharacterController characterController;              // reference to the character controller in the unity package
    private float speed;                                           // speed of movement
    /// <summary>
    /// Multiplier applied to maxSpeed while running or in fury; with maxSpeed 50 and the default 3,
    /// movement reaches 150 units per second.
    /// </summary>
    public float fastScaler = 3f;
    private float maxSpeed = 50f;
    /// <summary>
    /// Written by Attack(Transform, bool) and read right after by Update to decide whether the
    /// character walks on or plays an attack.
    /// </summary>
    private bool isWeak;                                           // determine whether current attacking building is weak or not
    private Vector3 moveDirection = Vector3.zero;                  // move direction of the character in 3d space
    private PlayerState curState;                                 // reference to the current state of the character
    private int current;                                          // reference to the current selected character
    private PlayerAnimation playerAnim;                           // reference to the script carrying animation of the character
    private Vector3 startPos = new Vector3(0, 2, 0);                 // start position used to call raycast for attacking buildings
    /// <summary>
    /// Cache of the last transform hit by the attack rays and its Building component, so repeated
    /// hits on the same object skip GetComponent; RandomShake also reads the building.
    /// </summary>
    private Transform curAttackTrans; 
    private Building curAttackBuilding;
    
    /// <summary>
    /// turnSpeed is recomputed by SetTurnSpeed and used by LookAt as a per-second lerp rate.
    /// </summary>
    public float normalTurnSpeed = 1f, turnSpeedScaler = 0.5f, turnSpeed = 1f;
    private Vector3 screenMovementForward;                        // from Standard Assets's third person controller
	private Vector3 screenMovementRight; 
	/// <summary>
	/// A 225 degree yaw that turns joystick axes into world axes for the third-person camera; Start
	/// bakes it into the two basis vectors.
	/// </summary>
	private Quaternion screenMovementSpace = Quaternion.Euler(0, 225, 0);
	private Vector2 joystickAxis = Vector2.zero;
    private float joystickSqrMagnitude;

    /// <summary>
    /// isRun is true only during the sprint itself; isRunReady stays false from the press until the
    /// cooldown ends.
    /// </summary>
    private bool isRun, isRunReady = true;
    
    private bool isCritEnabled = true;
    private bool isIdleLongPlaying;
    /// <summary>
    /// Seconds spent idle; after idleLongMaxTime the long idle animation plays, and the skill heal
    /// counter below ticks once per idleSkillMaxTime.
    /// </summary>
    private float idleLongCountTime;
    private float idleLongMaxTime = 3f;
    private float idleSkillCountTime;
    private float idleSkillMaxTime = 1f;
    /// <summary>
    /// Outside fury, rays are cast at most every rayIntervalTime seconds (0.1 s, or 0.2 s on low
    /// phones); in fury isRaycast is forced on each frame.
    /// </summary>
    private float rayCountTime;
    private float rayIntervalTime = 0.1f;
    private bool isRaycast;
    /// <summary>
    /// Shared by the three attack rays in Update and read afterwards for the collider they hit.
    /// </summary>
    private RaycastHit hit;
    /// <summary>
    /// Gates the CharacterController move in Update; only Move(bool) changes it.
    /// </summary>
    private bool isMoving;

    public GameObject[] equip;
    public Transform headTrans, tailTrans;
    private Transform furyFX, eyeFX, critHeadFX;

    /// <summary>
    /// Handles kept so KillCoroutines can stop these coroutines; the idle-long delay started in
    /// Update is not stored.
    /// </summary>
    private CoroutineHandle runCoroutine, critCoroutine, idleCoroutine, critFXCoroutine, buildingCoroutine, gsFuryFireCoroutine;

    /// <summary>
    /// Squared distances set by Init; being static, they are shared and readable without the
    /// instance.
    /// </summary>
    public static float sqrExplodeRadius = 0;
    public static float sqrPredictExplodeRadius;

    public PlayerState CurState
    {
        get { return curState; }
    }

    /// <summary>
    /// Refreshed on each unpaused frame from the animation script: IsCanAtk and IsCanCrit mean the
    /// attack or crit animation has finished, and IsNotAtk needs both. IsAtk and IsCrit are
    /// one-shot requests set by Attack() and Crit() and cleared when Update acts on them.
    /// </summary>
    public bool IsCanAtk { get; private set; }
    public bool IsAtk { get; private set; }
    public bool IsCanCrit { get; private set; }
    public bool IsCrit { get; private set; }
    public bool IsNotAtk { get; private set; }
    /// <summary>
    /// True when none of the three attack rays hit a building on the last ray pass.
    /// </summary>
    public bool IsNotOnCollision { get; private set; }

    /// <summary>
    /// Caches the components that Init and the rest of the class depend on, after running the base
    /// class setup.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        character = transform;
        characterStatus = GetComponent<CharacterStatus>();
        characterController = GetComponent<CharacterController>();
    }

    private void Start()
    {
        // Computed once, since screenMovementSpace is not changed after construction.
        screenMovementForward = screenMovementSpace * Vector3.forward;
        screenMovementRight = screenMovementSpace * Vector3.right;
        // Low phones cast the attack rays half as often.
        if (Performance.IsLowPhone)
        {
            rayIntervalTime = 0.2f;
        }
        Init();
    }

    /// <summary>
    /// Show only the equipment the current character has evolved to
    /// </summary>
    private void InitEquip()
    {
        // Equipment piece i is shown once the character's level reaches evolutionLevel[current,
        // i]; for example, level 5 against thresholds 1, 5 and 10 shows the first two pieces.
        for (int index = equip.Length - 1; index >= 0; index--)
        {
            equip[index].SetActive(GameData.level[current] >= GameController.evolutionLevel[current, index]);
        }
    }

    private void Init()
    {
        // Reads the selected character from GameController and rebuilds all per-run state;
        // ResetFuryStatus comes last because it uses playerAnim and characterStatus, which must
        // already be set.
        current = GameController.current;
        SetMaxSpeed(SkillManager.speed[current]);
        InitEquip();
        IsNotOnCollision = true;
        isRun = false;
        isRunReady = true;
        IsCrit = false;
        isCritEnabled = true;
        isIdleLongPlaying = false;
        idleLongCountTime = 0f;
        idleSkillCountTime = 0f;
        rayCountTime = 0f;
        isRaycast = false;
        IsCanAtk = false;
        IsCanCrit = false;
        Move(false);
        playerAnim = Singleton<PlayerAnimation>.Instance;
        playerAnim.Init();
        curState = PlayerState.Idle;
        joystickSqrMagnitude = 0f;
        ResetFuryStatus();
        sqrExplodeRadius = 2025f;
        sqrPredictExplodeRadius = 3600f;
    }

    /// <summary>
    /// Put the character back to its starting position and state
    /// </summary>
    public void ResetData()
    {
        // Like Init, but it also moves the character back to the origin and keeps the cached
        // selection. It calls playerAnim.ResetData instead of Init and leaves the squared radii as
        // they are.
        character.position = Vector3.zero;
        character.rotation = Quaternion.identity;
        InitEquip();
        SetMaxSpeed(SkillManager.speed[current]);
        IsNotOnCollision = true;
        isRunReady = true;
        isRun = false;
        IsCrit = false;
        isCritEnabled = true;
        isIdleLongPlaying = false;
        idleLongCountTime = 0f;
        idleSkillCountTime = 0f;
        rayCountTime = 0f;
        isRaycast = false;
        IsCanAtk = false;
        IsCanCrit = false;
        Move(false);
        curState = PlayerState.Idle;
        playerAnim = Singleton<PlayerAnimation>.Instance;
        playerAnim.ResetData();
        joystickSqrMagnitude = 0f;
        ResetFuryStatus();
    }

    public void SetMaxSpeed(float spd)
    {
        // Stores the base speed and applies it at once; running and fury later scale from this
        // value.
        maxSpeed = spd;
        SetSpeed(maxSpeed);
    }

    private void SetSpeed(float spd)
    {
        speed = spd;
        // For character index 3 with the skill unlocked, attack grows with speed: at speed 50 it
        // gains 20 over the base attack, and at a 150 sprint it gains 60. A speed of zero leaves
        // attack unchanged.
        if (current == 3 && speed > 0f && SkillManager.IsSkillUnlocked("Dex Lv53"))
        {
            characterStatus.Attack = SkillManager.attack[current] + speed * 0.4f;
        }
    }
    
    /// <summary>
    /// Validation and call attack action
    /// When attack button is pressed
    /// </summary>
    public void Attack()
    {
        // Only queues the attack; Update starts the animation on its next ray pass. A press while
        // the previous attack animation is still playing is ignored, and clearing IsCrit lets the
        // latest press win.
        if (IsCanAtk)
        {
            IsAtk = true;
            IsCrit = false;
        }
    }

    public void Run()
    {
        if (isRunReady)
        {
            runCoroutine = Timing.RunCoroutine(RunCoroutine());
        }
    }

    private IEnumerator<float> RunCoroutine()
    {
        // Run starts this only when a sprint is ready, so a press while sprinting or on cooldown
        // does nothing and keeps the live sprint's handle. A full cycle is 5 s of sprint plus a
        // 30 s wait, so the next sprint is ready 35 s after the press.
        if (!isRun && isRunReady)
        {
            isRun = true;
            isRunReady = false;
            SetSpeed(maxSpeed * fastScaler);
            playerAnim.SpeedUpWalkAnim(true);
            Singleton<InputManager>.Instance.EnableRunTicking();
            // skillNum[0] counts sprints, [1] crits and [2] furies.
            characterStatus.skillNum[0]++;
            
            yield return Timing.WaitForSeconds(runMaxTime);
            isRun = false;
            // Restores the current maxSpeed instead of dividing, so a SetMaxSpeed call during the
            // sprint takes effect here.
            SetSpeed(maxSpeed);
            playerAnim.SpeedUpWalkAnim(false);

            yield return Timing.WaitForSeconds(runIntervalTime);
            isRunReady = true;
        }
    }

    public void Crit()
    {
        // Unlike Attack, a crit request does not wait for animations; it drops any pending attack
        // and starts the 30 s lockout at once.
        if (isCritEnabled)
        {
            IsCrit = true;
            IsAtk = false;
            characterStatus.skillNum[1]++;
            critCoroutine = Timing.RunCoroutine(CritCoroutine());
        }
    }
    
    private IEnumerator<float> CritCoroutine()
    {
        isCritEnabled = false;
        // Character index 1 with the skill heals 5% of max HP per crit, for example 10 HP at a max
        // of 200.
        if (current == 1 && SkillManager.IsSkillUnlocked("Atk Lv41"))
        {
            characterStatus.UpdateHp(characterStatus.MaxHp * 0.05f);
        }
        Singleton<InputManager>.Instance.EnableCritTicking();
        // Uses GameController.current rather than the cached current.
        if (!Performance.IsLowPhone && GameController.current == 2)
        {
            GenCritHeadFX();
        }
        yield return Timing.WaitForSeconds(critIntervalTime);
        isCritEnabled = true;
    }

    private void GenCritHeadFX()
    {
        // Reuses a head effect that is still spawned, so repeated crits do not stack copies.
        if (critHeadFX != null && CharacterFXManager.Instance.IsSpawned(critHeadFX))
        {
            return;
        }
        critHeadFX = CharacterFXManager.Instance.Spawn("maCritHeadFX", headTrans.position, character.rotation);
        critHeadFX.parent = headTrans;

    }
    
    private void Update()
    {
        // idle long counting
        if (curState == PlayerState.Idle && !characterStatus.IsFury && !isIdleLongPlaying)
        {
            // Counts only while idle, outside fury and when no long idle is playing. After 3 s the
            // long idle plays and a 2 s delay clears the flag, so it repeats about every 5 s of
            // continued idling.
            idleLongCountTime += Time.deltaTime;
            if (idleLongCountTime > idleLongMaxTime)
            {
                playerAnim.IdleLong();
                idleLongCountTime = 0f;
                isIdleLongPlaying = true;
                Timing.RunCoroutine(MyAction.PluginDelay(2f, () => isIdleLongPlaying = false));

                // Character index 2 with the skill heals 1% of its current HP, not max, on each
                // long idle; for example 1 HP at 100.
                if (current == 2 && !GameController.IsPaused && SkillManager.IsSkillUnlocked("Def Lv22"))
                {
                    characterStatus.UpdateHp(characterStatus.Hp * 0.01f);
                }
            }
        }

        // A paused or dead character skips all attack and movement logic below; only the idle-long
        // counter above still runs.
        if (!GameController.IsPaused && characterStatus.Hp > 0)
        {
            IsCanAtk = playerAnim.IsAtkFinished();
            IsCanCrit = playerAnim.IsCritFinished();
            IsNotAtk = IsCanAtk && IsCanCrit;
            // GetMoveDirection may switch the state between Idle and Walking before the rays are
            // cast.
            GetMoveDirection();

            // In fury the ray test runs each frame; otherwise the timer turns it on once per
            // interval.
            isRaycast = characterStatus.IsFury;
            rayCountTime += Time.deltaTime;
            if (rayCountTime > rayIntervalTime)
            {
                rayCountTime = 0f;
                if (!isRaycast)
                {
                    isRaycast = true;
                }
            }

            if (isRaycast)
            {
                // The side rays point AtkRange forward and 25 units sideways in local space, so
                // with AtkRange 50 they fan out about 27 degrees to each side. All three start at
                // the character's position raised to height 2 and stop at AtkRange.
                Vector3 centerDirection = character.forward * characterStatus.AtkRange;
                Vector3 leftDirection = (character.rotation * new Vector3(-25, 0, characterStatus.AtkRange));
                Vector3 rightDirection = character.rotation * new Vector3(25, 0, characterStatus.AtkRange);	
                
                startPos = character.position;
                startPos.y = 2f;

                // The && stops at the first ray that hits, so hit holds that ray's result whenever
                // IsNotOnCollision is false.
                IsNotOnCollision = !Physics.Raycast(startPos, centerDirection, out hit, characterStatus.AtkRange, buildingLayerMask) &&
                !Physics.Raycast(startPos, leftDirection, out hit, characterStatus.AtkRange, buildingLayerMask) &&
                !Physics.Raycast(startPos, rightDirection, out hit, characterStatus.AtkRange, buildingLayerMask);

                if (IsNotOnCollision)
                {
                    if (!characterStatus.IsFury && curState != PlayerState.Attacking)
                    {
                        // With nothing in front, a queued attack plays animation 0 or 1, since
                        // Random.Range's integer upper bound is exclusive. IsAtk is cleared even
                        // if the animation has not finished, so that press is dropped.
                        if (IsAtk)
                        {
                            IsAtk = false;
                            if (IsCanAtk)
                            {
                                Move(false);
                                curState = PlayerState.Attacking;
                                playerAnim.Attack(Random.Range(0, 2));
                                
                            }
                        }
                        else if (IsCrit)
                        {
                            IsCrit = false;
                            Move(false);
                            curState = PlayerState.Attacking;
                            playerAnim.Crit();
                        }
                    }
                }
                else
                {
                    // Damage is dealt before the queued flags are cleared below, so a pending
                    // attack or crit hits a strong building on the same pass its animation starts.
                    Building hitBuilding = Attack(hit.collider.transform, characterStatus.IsFury);
                    // Weak buildings and fury hits do not stop the character; outside fury it is
                    // switched to walking so it pushes on through.
                    if (isWeak)
                    {
                        if (!characterStatus.IsFury && curState != PlayerState.Walking)
                        {
                            Move(true);
                            curState = PlayerState.Walking;
                            playerAnim.Walk();
                        }
                    }
                    else if (curState != PlayerState.Attacking)
                    {
                        if (IsAtk)
                        {
                            IsAtk = false;
                            if (IsCanAtk)
                            {
                                Move(false);
                                curState = PlayerState.Attacking;
                                // Buildings under 40 high get animation 0, except for character
                                // index 1. Otherwise index 2 picks 1 or 2 at random and the others
                                // pick 0 or 1.
                                if (hitBuilding != null && hitBuilding.Height < 40f && current != 1)
                                {
                                    playerAnim.Attack(0);
                                }
                                else if (current != 2)
                                {
                                    playerAnim.Attack(Random.value <= 0.5 ? 0 : 1);
                                }
                                else
                                {
                                    playerAnim.Attack(Random.value <= 0.5 ? 1 : 2);
                                }
                                // For character index 0 on other phones, the attack sound is left
                                // to PlayAtkSound.
                                if (current != 0 || Performance.IsLowPhone)
                                {
                                    Singleton<AudioManager>.Instance.PlaySound(AudioManager.ATTACK);
                                }
                            }
                        }
                        else if (IsCrit)
                        {
                            IsCrit = false;
                            Move(false);
                            curState = PlayerState.Attacking;
                            playerAnim.Crit();
                            // The crit sound is indexed by GameData.current, not the cached
                            // current.
                            Singleton<AudioManager>.Instance.PlaySound(AudioManager.HOWL[GameData.current]);
                        }
                    }
                }
            }

            if (curState == PlayerState.Idle)
            {
                // Character index 3 with the skill heals 1% of current HP for each full second
                // spent idle outside fury.
                if (!characterStatus.IsFury && current == 3 && SkillManager.IsSkillUnlocked("Def Lv43"))
                {
                    idleSkillCountTime += Time.deltaTime;
                    if (idleSkillCountTime > idleSkillMaxTime)
                    {
                        idleSkillCountTime = 0f;
                        characterStatus.UpdateHp(characterStatus.Hp * 0.01f);
                    }
                }
            }
            else if (curState == PlayerState.Walking)
            {
				LookAt(moveDirection);
                
                // GetMoveDirection rebuilt moveDirection this frame, so scaling it by speed does
                // not compound across frames.
                if (isMoving)
                {
                    //Act move the character
                    if (characterStatus.IsFury && speed <= maxSpeed)
                    {
                        if (GameController.current == 2 && SkillManager.IsSkillUnlocked("Dex Lv32"))
                        {
                            SetSpeed(maxSpeed * fastScaler * SkillManager.furyAnimSpeed[2]);
                        }
                        else
                        {
                            SetSpeed(maxSpeed * fastScaler);
                        }
                    }
                    
                    if (speed <= 0) SetSpeed(maxSpeed);
                    moveDirection *= speed;
                    // The joystick's length carries through in both camera modes, so half
                    // deflection at speed 50 moves about 25 units per second.
                    characterController.Move(moveDirection * Time.deltaTime);
                    // Ornaments within attack range around the ray origin are hit while walking,
                    // without any button press.
                    Collider[] cols = Physics.OverlapSphere(startPos, characterStatus.AtkRange, ornamentLayerMask);
                    foreach (Collider col in cols)
                    {
                        Building building = col.GetComponent<Building>();
                        if (building != null)
                        {
                            building.Attack(true, characterStatus.IsFury);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Forces idle when the joystick is released, even mid-attack, and restarts both idle timers.
    /// </summary>
    public void OnJoystickMoveEnd(Joystick joystick)
    {
        Move(false);
        curState = PlayerState.Idle;
        playerAnim.Idle();
        idleLongCountTime = 0f;
        idleSkillCountTime = 0f;
        isIdleLongPlaying = false;
    }

    /// <summary>
    /// Read the joystick, switch between idle and walking,
    /// and work out the move direction for the current camera mode
    /// </summary>
    private void GetMoveDirection()
    {
        joystickAxis = Vector2.zero;
        joystickSqrMagnitude = 0f;
        // In fury the joystick is ignored and the character stays in Walking, moving straight
        // ahead.
        if (!characterStatus.IsFury)
        {
            joystickAxis = Singleton<InputManager>.Instance.JoystickAxis;
            joystickSqrMagnitude = joystickAxis.sqrMagnitude;
            // Dead zone: a squared magnitude of 0.01 is an axis length of 0.1.
            if (joystickSqrMagnitude > 0.01f)
            {
                // IsNotAtk blocks walking until both attack animations finish, so input does not
                // cut an attack short.
                if (IsNotAtk && curState != PlayerState.Walking)
                {
                    Move(true);
                    curState = PlayerState.Walking;
                    // WalkNow is used when leaving the long idle, Run while a sprint is active and
                    // Walk otherwise.
                    if (isIdleLongPlaying)
                    {
                        isIdleLongPlaying = false;
                        idleLongCountTime = 0f;
                        playerAnim.WalkNow();
                    }
                    else if (isRun)
                    {
                        playerAnim.Run();
                    }
                    else
                    {
                        playerAnim.Walk();
                    }
                }
            }
            else if (curState != PlayerState.Idle && IsNotAtk)
            {
                curState = PlayerState.Idle;
                playerAnim.Idle();
                idleLongCountTime = 0f;
                idleSkillCountTime = 0f;
            }
        }
        else if (curState != PlayerState.Walking)
        {
            curState = PlayerState.Walking;
        }

        if (characterStatus.IsFury)
        {
            moveDirection = character.forward;
        }
        else if (Singleton<CameraManager>.Instance.IsTps)
        {
            // In third-person mode the axes map to fixed screen-aligned world directions;
            // otherwise they are taken relative to the character's own facing.
            moveDirection = joystickAxis.x * screenMovementRight + joystickAxis.y * screenMovementForward;
        }
        else
        {
            moveDirection = character.TransformDirection(Extensions.ToVector3xz(joystickAxis));
        }
    }
    
    /// <summary>
    /// Reset the state of the character
    /// </summary>
    public void ResetFuryStatus()
    {
        // The fury teardown runs only if fury is active. The rest resets speed, state and the idle
        // and ray timers for any caller, and re-enables the pausing that Fury disabled.
        if (characterStatus.IsFury)
        {
            characterStatus.ResetFuryStatus();
            Singleton<InputManager>.Instance.EnableControl();
            // PlayFuryFX has no case for index 0, so it creates no effect to stop.
            if (current >= 1)
            {
                StopFuryFX();
            }
            if (!Performance.IsLowPhone)
            {
                StopEyeFX();
            }
        }
        SetSpeed(maxSpeed);
        Move(false);
        curState = PlayerState.Idle;
        playerAnim.Idle();
        idleLongCountTime = 0f;
        idleSkillCountTime = 0f;
        isIdleLongPlaying = false;
        rayCountTime = 0f;
        isRaycast = false;
        GameController.EnablePause(true);
    }

    public void SetTurnSpeed()
    {
        // For example, normalTurnSpeed 1 and a skill scaler of 2 give 2 in third-person mode and 1
        // otherwise.
        turnSpeed = normalTurnSpeed * SkillManager.turnScaler[current];
        if (!Singleton<CameraManager>.Instance.IsTps)
        {
            turnSpeed *= turnSpeedScaler;
        }
    }
    
    /// <summary>
    /// Act as 'turning', smoothly turn character
    /// to a specified xz-axis direction
    /// </summary>
	private void LookAt(Vector3 direction)
    {
        // Tiny directions are skipped, since Atan2 of a near-zero vector gives an unstable angle.
        if (direction.sqrMagnitude > 0.01f)
        {
            float curAngle = character.localEulerAngles.y;
            // Atan2(x, z) measures yaw from +Z toward +X, matching Unity's rotation about Y.
            float targetAngle = Mathf.Atan2(direction.x, direction.z) * Mathf.Rad2Deg;
            targetAngle = ClampAngle(curAngle, targetAngle);
			// Lerping by deltaTime times turnSpeed closes that fraction of the remaining gap each
			// frame, so turning eases out: at 60 fps and turnSpeed 1, about 1/60 per frame.
			character.localRotation = Quaternion.Euler(0, Mathf.Lerp (curAngle, targetAngle, Time.deltaTime * turnSpeed), 0);
		}
    }
    
    private float ClampAngle(float curAngle, float targetAngle)
    {
        // Shifts the target by 360 so the lerp takes the short way. With current 350 and target 10
        // the difference is -340, so the target becomes 370 and the turn passes through 360
        // instead of back through 180.
        float dif = targetAngle - curAngle;
        if (dif > 180) targetAngle -= 360;
        if (dif < -180) targetAngle += 360;
        return targetAngle;
    }

    private float AngleAroundAxisUp(Vector3 dirA, Vector3 dirB)
    {
        // Unsigned angle, 0 to 180, between the two directions flattened onto the ground plane.
        dirA.y = 0; dirB.y = 0;
        return Vector3.Angle(dirA, dirB);
    }

    public void PlayCritFX()
    {
        // The effect and vehicle smash are centred 20 units ahead at height 1. In fury, buildings
        // within 100 are also smashed; outside fury, missiles around the character are cleared on
        // non-low phones.
        Vector3 pos = character.position + character.forward * 20f;
        pos.y = 1;
        if (!Performance.IsLowPhone)
        {
            CharacterFXManager.Instance.Spawn(CharacterFXManager.critFX[current], pos);
        }
        if (characterStatus.IsFury)
        {
            SmashyBuilding(pos, 100);
            critFXCoroutine = Singleton<VehicleManager>.Instance.SmashyVehicle(pos, characterStatus.CritRange);
        }
        else
        {
            critFXCoroutine = Singleton<VehicleManager>.Instance.SmashyVehicle(pos, characterStatus.CritRange);
            if (!Performance.IsLowPhone)
            {
                Singleton<MissileManager>.Instance.Clear(character.position);
            }
        }
    }

    public IEnumerator<float> SmashyBuildingCoroutine(Vector3 pos, float range)
    {
        pos.y = 1f;
        // Colliders are collected once at the start and then hit one per frame, spreading the
        // work. Inactive ones and those without a Building are skipped but still take a frame.
        Collider[] ornamentCollider = Physics.OverlapSphere(pos, range, buildingOrnamentLayerMask);
        {
            Building otherBuilding = null;
            for (int i = 0; i < ornamentCollider.Length; i++)
            {
                otherBuilding = ornamentCollider[i].GetComponent<Building>();
                if (otherBuilding != null && Utils.GetActive(ornamentCollider[i].gameObject))
                {
                    otherBuilding.Attack(true, false);
                }
                yield return Timing.WaitForOneFrame;
            }
        }
    }

    public void SmashyBuilding(Vector3 pos, float range)
    {
        // Only the latest handle is kept, so KillCoroutines stops just the most recent smash.
        buildingCoroutine = Timing.RunCoroutine(SmashyBuildingCoroutine(pos, range));
    }

    public void PlayAtkFX()
    {
        Vector3 pos = headTrans.position;
        // Spawned at the head's ground position, 45 high, tilted 45 degrees about X and turned to
        // the character's yaw.
        pos.y = 45;
        CharacterFXManager.Instance.Spawn("gsAtkFX", pos, Quaternion.Euler(45, character.eulerAngles.y, 0));
    }

    private void PlayEyeFX()
    {
        if (!Performance.IsLowPhone)
        {
            eyeFX = CharacterFXManager.Instance.Spawn(CharacterFXManager.eyeFX[current]);
            // Parented to the head with a zero local transform so it follows the head exactly;
            // StopEyeFX despawns it.
            eyeFX.parent = headTrans;
            eyeFX.localPosition = Vector3.zero;
            eyeFX.localRotation = Quaternion.identity;
            eyeFX.localScale = Vector3.one;
        }
    }

    private void StopEyeFX()
    {
        if (!Performance.IsLowPhone && eyeFX != null)
        {
            CharacterFXManager.Instance.Despawn(eyeFX);
            eyeFX = null;
        }
    }

    public void PlayFuryFX()
    {
        // There is no case for index 0, and Fury only calls this for index 1 and up.
        switch (current)
        {
            case 1:
                Vector3 pos = headTrans.position;
                // pos keeps the head's x and z at height 2 and is the fixed origin of the fire
                // rays and the vehicle smash; the effect itself spawns at the head.
                pos.y = 2f;
                if (!Performance.IsLowPhone)
                {
                    furyFX = CharacterFXManager.Instance.Spawn(CharacterFXManager.furyFX[current], headTrans.position, character.rotation);
                }
                else
                {
                    // On low phones an empty GameObject supplies the transform whose forward
                    // GsFuryFireAtk reads; StopFuryFX destroys it instead of despawning it.
                    furyFX = new GameObject().transform;
                    furyFX.position = headTrans.position;
                    furyFX.rotation = character.rotation;
                }
                furyFX.parent = headTrans;
                gsFuryFireCoroutine = Timing.RunCoroutine(GsFuryFireAtk(pos));
                if (GameController.isTps)
                {
                    Timing.RunCoroutine(Singleton<CameraManager>.Instance.AnimCameraFarly());
                }
                // Vehicles get a range 100 larger than a normal crit.
                Singleton<VehicleManager>.Instance.SmashyVehicle(pos, characterStatus.CritRange + 100);
                break;
            case 2:
                if (!Performance.IsLowPhone)
                {
                    furyFX = CharacterFXManager.Instance.Spawn(CharacterFXManager.furyFX[current], tailTrans.position);
                    furyFX.parent = tailTrans;
                }
                break;
            case 3:
                if (!Performance.IsLowPhone)
                {
                    furyFX = CharacterFXManager.Instance.Spawn(CharacterFXManager.furyFX[current], tailTrans.position);
                    furyFX.parent = tailTrans;
                }
                break;
        }
    }

    private IEnumerator<float> GsFuryFireAtk(Vector3 startPos)
    {
        float countTime = 0;
        Building otherBuilding = null;
        // For about 3 seconds, each frame casts a 350-unit ray from the fixed origin along the
        // effect's flattened forward and hits the first building or ornament. Because the effect
        // is parented to the head, the beam sweeps as the head turns.
        while (countTime <= 3f)
        {
            countTime += Time.deltaTime;
            Vector3 direction = furyFX.forward;
            direction.y = 0;
            RaycastHit hit;
            if (Physics.Raycast(startPos, direction, out hit,
                350f, buildingOrnamentLayerMask))
            {
                otherBuilding = hit.collider.GetComponent<Building>();
                if (otherBuilding != null)
                {
                    otherBuilding.Attack(true, true);
                }
            }
            yield return Timing.WaitForOneFrame;
        }
    }

    private void StopFuryFX()
    {
        if (furyFX != null)
        {
            // Mirrors PlayFuryFX: pooled effects are despawned and the low-phone object is
            // destroyed.
            if (!Performance.IsLowPhone)
            {
                CharacterFXManager.Instance.Despawn(furyFX);
            }
            else
            {
                Destroy(furyFX.gameObject);
            }
            furyFX = null;
        }
    }
    
    /// <summary>
    /// Hits the building carried by the given transform,
    /// with full attack damage when a strong building is attacked
    /// </summary>
    /// <param name="trans">transform hit by the attack raycast</param>
    /// <returns>the building that was hit, or null when there is none</returns>
    private Building Attack(Transform trans, bool isFury)
    {
        Building building = null;
        isWeak = false;
        // GetComponent runs only when the hit transform changes; a null result is cached too.
        if (curAttackTrans != trans)
        {
            curAttackTrans = trans;
            building = trans.GetComponent<Building>();
            curAttackBuilding = building;
        }
        else
        {
            building = curAttackBuilding;
        }

        if (building != null)
        {
            // A strong building outside fury takes characterStatus.Attack damage only while an
            // attack or crit is queued; merely touching it does nothing.
            if (!isFury && building.IsBuilding && !building.IsWeak)
            {
                isWeak = false;
                if (IsAtk || IsCrit)
                {
                    building.Attack(characterStatus.Attack, true, isFury);
                }
            }
            else
            {
                // Weak buildings, ornaments and any hit in fury go to building.Attack(true,
                // isFury), and isWeak tells Update to keep walking.
                isWeak = true;
                building.Attack(true, isFury);
            }
            return building;
        }
        return null;
    }
    
    public void Shake()
    {
        // Default shake of 15 for 0.3 s.
        Shake(15, 0.3f);
    }
    
    public void Shake(float amplitude, float duration)
    {
        // Stops movement without changing curState.
        Move(false);
        Singleton<ShakeCamera>.Instance.Shake(amplitude, duration);
        Singleton<AudioManager>.Instance.PlaySound(AudioManager.JUMP);
    }
    
    public void OnApplicationQuit()
    {
        Move(false);
    }
    
    public void RandomShake()
    {
        if (curAttackBuilding != null)
        {
            // Shakes the building most recently hit by the attack rays, if any.
            Timing.RunCoroutine(curAttackBuilding.RandomShake());
        }
    }

    public void PlayAtkSound()
    {
        // Only index 0 plays its attack sound here; Update plays it for the others.
        if (current == 0)
        {
            Singleton<AudioManager>.Instance.PlaySound(AudioManager.ATTACK);
        }
    }

    public void Stop()
    {
        Move(false);
        curState = PlayerState.Idle;
        playerAnim.Idle();
    }

    public void Move(bool state)
    {
        // Only the flag changes here; no physics runs.
        if (isMoving != state)
        {
            isMoving = state;
        }
    }

    public void Fury()
    {
        // Disables pausing and player control, which ResetFuryStatus turns back on. The eye effect
        // plays for every index, but fury effects only play for index 1 and up.
        GameController.EnablePause(false);
        Singleton<InputManager>.Instance.DisableControl();
        Singleton<AudioManager>.Instance.PlaySound(AudioManager.FURY[GameData.current]);
        characterStatus.skillNum[2]++;
        playerAnim.Fury();
        if (current >= 1)
        {
            PlayFuryFX();
        }
        PlayEyeFX();
    }

    public void KillCoroutines()
    {
        Timing.KillCoroutines(runCoroutine);
        Timing.KillCoroutines(critCoroutine);
        Timing.KillCoroutines(critFXCoroutine);
        Timing.KillCoroutines(buildingCoroutine);
        Timing.KillCoroutines(gsFuryFireCoroutine);
    }
}

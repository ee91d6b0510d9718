/*
 * Models a destructible scene object. It reads its hit points from DataManager.buildingDict using
 * its trimmed name. Attack lowers hp and spawns smoke and fire as damage grows, then calls
 * FallDown, which picks a destroy type: sinking, tipping over or swapping in a fractured model.
 * Every path ends in OnFinished, which pays coins, updates player status and resolves radar or
 * tile targets. The flags isFalling, isMoving and isDespawned keep each building to one fall per
 * enable, and OnEnable resets them when the object is reused.
 */
using UnityEngine;
using System.Collections.Generic;
using MovementEffects;

public class Building : MonoBehaviour
{
    public delegate void CallbackOnFinished();
    /// <summary>
    /// Raised from OnFinished only for buildings that are not isSingle, right after the object has
    /// been moved below ground.
    /// </summary>
    public event CallbackOnFinished callbackOnFinished;

    private enum DestroyType
    {
        VerticleDown = 0,
        Fractured = 1,
        SlopeDown = 2
    }

    /// <summary>
    /// OnEnable does not reset this field, so a type picked in FallDown stays in effect for later
    /// falls of the same object. VerticleDown is used unless FallDown picks another type.
    /// </summary>
    private DestroyType destroyType = DestroyType.VerticleDown;

    /// <summary>
    /// isSingle buildings are children of a parent transform that OnEnable and ResetData position.
    /// When they finish they are removed through TileManager by tile and quadrant instead of being
    /// moved below ground.
    /// </summary>
    public bool isSingle = false;
    public int debrisType = 3;
    public int buildingType = -1;

    /// <summary>
    /// Both stay -1 until InitFxAudioType runs on the first fall; -1 means no fall effect or no
    /// sound.
    /// </summary>
    private int fxType = -1;
    private int audioType = -1;

    /// <summary>
    /// Squared 75-unit radius, compared in OnFinished with a squared XZ distance so no square root
    /// is needed.
    /// </summary>
    private static float sqrMagnitude = 75 * 75;
	private BoxCollider mCollider;
	protected Transform mTrans;
	private Transform parentTrans;

    private BuildingInfo buildingInfo;
    private float maxHp = 0, hp = 0;
    /// <summary>
    /// hp value at the last reset. Attack takes its smoke and fire thresholds as fractions of this
    /// value, so they do not shift as hp drops.
    /// </summary>
    private float fxHp;

    private bool isFalling = false;
    private bool isSmoking = false, isFiring = false;
    private bool isInit = false;
    private bool isDespawned = false;
    private bool isShaking = false;

    private Transform smokeFX;
    private Transform fireFX;
    /// <summary>
    /// Offset from the building's position where smoke and fire are placed; Init rescales it from
    /// Height.
    /// </summary>
    private Vector3 fxPos = new Vector3(0, 10, 0);
    private float shakeAmount = 15f;

    public bool IsTarget { get; private set; }
    public bool IsWeak { get; private set; }
    public bool IsBuilding { get; private set; }
    public float Height { get; private set; }
	
	private string goName;
    
    void Awake()
    {
        mTrans = transform;
        // The parent is cached so ResetData can move it after an isSingle building falls.
        if (isSingle) parentTrans = mTrans.parent;
		goName = gameObject.name;
		// Cuts the name at the first '(' so a pooled copy named "Hospital2(Clone)" becomes
		// "Hospital2". That key is used for buildingDict and FracturedManager, and OnFinished
		// reads its last digit.
		int index = goName.IndexOf('(');
		if (index >= 0) goName = goName.Substring(0, index);
        Init();
    }

    private void Init()
    {
        // Defaults for objects whose name is not in buildingDict: they keep hp 0 and IsBuilding
        // false, so OnFinished skips all rewards for them.
        IsBuilding = false;
        IsTarget = false;
        
        InitBuildingInfo(goName);
        
        mCollider = GetComponent<BoxCollider>();
        // Worked example: a collider height of 48 gives Height 50, targetYPos -50 and speed about
        // -41.7 per second, so Shake sinks a building from y=0 past -50 in about 1.2 seconds.
        // Height 50 is not above 50, so fxPos becomes (0, 5, 0).
        Height = mCollider.size.y + 2f;
        targetYPos = -Height;
        speed = targetYPos / 1.2f;
        if (Height > 100) fxPos = new Vector3(0, Height / 8f, 0);
        else if (Height > 50) fxPos = new Vector3(0, Height / 5f, 0);
        else fxPos = new Vector3(0, Height / 10f, 0);

    }

    private void InitBuildingInfo(string name)
    {
        if (DataManager.buildingDict.ContainsKey(name))
        {
            IsBuilding = true;
            IsTarget = false;
            buildingInfo = DataManager.buildingDict[name];
            maxHp = buildingInfo.hp;
            hp = maxHp;
            fxHp = hp;
            // IsWeak is computed against the player's attack at load time; SetTargetHp and
            // OnEnable recompute it.
            SetWeakState();
        }
        else
        {
            IsBuilding = false;
        }
    }

    void OnEnable()
    {
        // Pooled reuse puts isSingle objects back at their parent's origin, re-enables the
        // collider and restores full hp so the building can be attacked and fall again.
        if (isSingle)
        {
            mTrans.localPosition = Vector3.zero;
            mTrans.localRotation = Quaternion.identity;
        }
        isFalling = false;
        isSmoking = isFiring = isDespawned = false;
        mCollider.enabled = true;
        if (IsBuilding)
        {
            hp = maxHp;
            fxHp = hp;
            SetWeakState();
            IsTarget = false;
        }
        
    }

    void OnDisable()
    {
        DespawnSmoke();
    }

    private void DespawnSmoke()
    {
        // Setting isDespawned stops the visibility callbacks and the motion coroutines from
        // touching the effects. This is skipped on low-end phones, where Attack never spawns them.
        if (!Performance.IsLowPhone)
        {
            isDespawned = true;
            if (isSmoking && smokeFX != null && FXManager.Instance && FXManager.Instance.IsSpawned(smokeFX))
            {
                FXManager.Instance.Despawn(smokeFX);
                smokeFX = null;
            }
            if (isFiring && fireFX != null && FXManager.Instance && FXManager.Instance.IsSpawned(fireFX))
            {
                FXManager.Instance.Despawn(fireFX);
                fireFX = null;
            }
        }
    }

    void OnBecameVisible()
    {
        // Shows the effects again when the building comes back on screen, unless they have already
        // been despawned; OnBecameInvisible hides them.
        if (!Performance.IsLowPhone)
        {
            if (isSmoking && !isDespawned && smokeFX != null)
            {
                NGUITools.SetActive(smokeFX.gameObject, true);
            }
            if (isFiring && !isDespawned && fireFX != null)
            {
                NGUITools.SetActive(fireFX.gameObject, true);
            }
        }
    }

    void OnBecameInvisible()
    {
        if (!Performance.IsLowPhone)
        {
            if (isSmoking && !isDespawned && smokeFX != null)
            {
                NGUITools.SetActive(smokeFX.gameObject, false);
            }
            if (isFiring && !isDespawned && fireFX != null)
            {
                NGUITools.SetActive(fireFX.gameObject, false);
            }
        }
    }

    /// <summary>
    /// Sets the target hp. (hospital only)
    /// </summary>
    /// <param name='hp'>
    /// Hp.
    /// </param>
    public void SetTargetHp(float hp)
    {
        // fxHp is reset too, so smoke appears below 90% and fire below 40% of the new value rather
        // than of maxHp.
        this.hp = hp;
        fxHp = hp;
        SetWeakState();
        IsTarget = true;
    }

    public void SetTarget()
    {
        IsTarget = true;
    }

    private void SetWeakState()
    {
        // A weak building falls on any single Attack call regardless of damage, for example hp 80
        // against an attack of 100.
        IsWeak = hp < Singleton<CharacterStatus>.Instance.Attack;
    }

    private void InitFxAudioType()
    {
        // Buildings default to effect 0 and sound 0, and the switch then overrides by
        // buildingType. Type 15 changes only the effect and keeps the sound set above, which is -1
        // for objects that are not buildings.
        if (IsBuilding)
        {
            fxType = 0;
            audioType = 0;
        }
        switch (buildingType)
        {
            case 6:
                fxType = 1;
                audioType = 2;
                break;
            case 9:
                fxType = 2;
                audioType = 1;
                break;
            case 14:
                fxType = 4;
                audioType = 0;
                break;
            case 15:
                fxType = 3;
                break;
        }

        // Low-end phones keep the fall sound but get no fall effect.
        if (Performance.IsLowPhone) fxType = -1;
    }

    /// <summary>
    /// Returns true only when this hit starts a fall. Otherwise the attack is subtracted: with fxHp
    /// 1000, smoke spawns once hp drops below 900 and fire below 400.
    /// </summary>
    public bool Attack(float attack, bool isFromPlayer = true, bool isFury = false)
    {
        // A target hit before the second guide step is finished does no damage. It starts that
        // guide instead, unless a guide is already running or the player is in fury.
        if (IsTarget && !Performance.IsLowPhone && !GameData.IsSecondNodeGuideFinished())
        {
            if (Singleton<UIGuideManager>.Instance && !UIGuideManager.IsGuiding && !Singleton<CharacterStatus>.Instance.IsFury)
            {
                Singleton<CharacterStatus>.Instance.UpdateFp(100);
                Singleton<UIGuideManager>.Instance.StartSecondNodeGuide();
            }
            return false;
        }
        // isFalling rejects hits during the 0.5 s delay and during the fall itself.
        if (isFalling) return false;
        if (IsWeak)
        {
            hp = 0;
            isFalling = true;
            mCollider.enabled = false;
            FallDown(IsWeak, isFromPlayer, isFury);
        }
        else
        {
            hp -= attack;

            if (!Performance.IsLowPhone)
            {
                if (!isSmoking && hp < fxHp * 0.9f)
                {
                    smokeFX = FXManager.Instance.Spawn("buildingSmokeFX", mTrans.position + fxPos);
                    // The flag is set only when Spawn returned a transform, so a failed spawn is
                    // tried again on the next hit.
                    if (smokeFX != null) isSmoking = true;
                }
                if (!isFiring && hp < fxHp * 0.4f)
                {
                    fireFX = FXManager.Instance.Spawn("buildingFireFX", mTrans.position + fxPos);
                    if (fireFX != null) isFiring = true;
                }
            }
            
            if (hp <= 0)
            {
                isFalling = true;
                mCollider.enabled = false;
                // The collider is disabled at once, but FallDown runs 0.5 s later.
                Timing.RunCoroutine(MyAction.PluginDelay(0.5f, () =>
                {
                    FallDown(IsWeak, isFromPlayer, isFury);
                }));
            }
            else return false;
        }
        return true;
    }

    /// <summary>
    /// Destroys the building regardless of hp, behind the same guide gate as the other overload.
    /// isWeak is passed as false, so FracturedManager buildings break only half the time.
    /// </summary>
    public bool Attack(bool isFromPlayer, bool isFury = false)
    {
        if (IsTarget && !Performance.IsLowPhone && !GameData.IsSecondNodeGuideFinished())
        {
            if (Singleton<UIGuideManager>.Instance && !UIGuideManager.IsGuiding && !Singleton<CharacterStatus>.Instance.IsFury)
            {
                Singleton<CharacterStatus>.Instance.UpdateFp(100);
                Singleton<UIGuideManager>.Instance.StartSecondNodeGuide();
            }
            return false;
        }
        if (isFalling) return false;
        hp = 0;
        isFalling = true;
        mCollider.enabled = false;
        FallDown(false, isFromPlayer, isFury);
        return true;
    }

    private void CheckFallDown()
    {
        if (IsTarget && GameController.IsStageMode
            && !Singleton<VehicleManager>.Instance.IsCloseUpGuideFinished
            && Singleton<StageManager>.Instance.targetIndex + 1 >= Singleton<StageManager>.Instance.targetCount
            && TileManager.destroyedTargetNum + 1 >= TileManager.maxTargetNum)
        {
        }
    }

    private void FallDown(bool isWeak, bool isFromPlayer, bool isFury = false)
    {
        // Effect and sound types are resolved once, on the first fall, so buildingType must be set
        // before then.
        if (!isInit)
        {
            isInit = true;
            InitFxAudioType();
        }
        // Stops a running RandomShake and returns the building to its rest position before
        // mTrans.position is read below.
        if (isShaking) ResetRandomShake();

        if (IsBuilding) Singleton<CharacterStatus>.Instance.destroyedBuilding++;
        if (audioType >= 0)
        {
			// Sound types 0 and 1 play with default arguments; type 2 passes extra arguments to
			// PlaySound.
			if (audioType < 2)
			{
            	Singleton<AudioManager>.Instance.PlaySound(AudioManager.BUILDING[audioType]);
			}
			else
			{
				Singleton<AudioManager>.Instance.PlaySound(AudioManager.BUILDING[audioType], 0, 0.2f);
			}
        }
        // destroyedMissionBuilding is indexed only for buildingType 0 to 7, and only when the
        // player destroyed the building.
        if (isFromPlayer && buildingType >= 0 && buildingType< 8) Singleton<CharacterStatus>.Instance.destroyedMissionBuilding[buildingType]++;
        hp = 0;
        if (IsBuilding)
        {
            // Type 0 slopes half the time, type 1 always fractures, and types 8 and 16 always
            // slope. Names known to FracturedManager fracture when weak and otherwise half the
            // time. Every other case, and every low-end phone, keeps the current destroyType.
            if (!Performance.IsLowPhone)
            {
                if (buildingType == 0)
                {
                    if (Random.value <= 0.5f) destroyType = DestroyType.SlopeDown;
                }
                else if (buildingType == 1)
                {
                    destroyType = DestroyType.Fractured;
                }
                else if (buildingType == 8) destroyType = DestroyType.SlopeDown;
                else if (buildingType == 16) destroyType = DestroyType.SlopeDown;
                else if (FracturedManager.Instance.Contains(goName))
                {
                    if (isWeak) destroyType = DestroyType.Fractured;
                    else if (Random.value <= 0.5f) destroyType = DestroyType.Fractured;
                }
            }
        }
        // Captured before any motion so effects, rewards and the parent reset use the standing
        // position.
        Vector3 orgPos = mTrans.position;
        if (destroyType == DestroyType.VerticleDown)
        {
            VerticleDown(orgPos, isFromPlayer, isFury);
            if (fxType >= 0) Timing.RunCoroutine(MyAction.PluginDelay(0.5f, () =>
            {
                GetBuildingFX(orgPos);
            }));
            // A sinking buildingType 20, outside fury, can start the second guide step.
            if (buildingType == 20 && !GameData.IsSecondNodeGuideFinished() && !isFury) TriggerGuide();
        }
        else if (destroyType == DestroyType.SlopeDown)
        {
            SlopeDown(orgPos, isFromPlayer, isFury);
        }
        else
        {
            // The fractured path has no motion coroutine: it swaps in the fractured model in place
            // and finishes at once.
            FracturedManager.Instance.Spawn(goName, orgPos);
            if (!Performance.IsLowPhone) GetBuildingFX(orgPos);
            OnFinished(orgPos, isFromPlayer, isFury);
        }
    }

    private void GetBuildingFX(Vector3 pos)
    {
        // Type 1 also shakes the camera, clears missiles near pos on non-low phones, and calls the
        // building and vehicle smash methods with 200 and 150.
        switch (fxType)
        {
            case 0: FXManager.Instance.Spawn("buildingExplosionFX", pos + new Vector3(0, 10, 0)); break;
            case 1:
                FXManager.Instance.Spawn("nukeFX", pos + new Vector3(0, 10, 0));
                Singleton<ShakeCamera>.Instance.Shake(15, 1);
                if (!Performance.IsLowPhone) Singleton<MissileManager>.Instance.Clear(pos);
                Singleton<PlayerController>.Instance.SmashyBuilding(pos, 200f);
                Singleton<VehicleManager>.Instance.SmashyVehicle(pos, 150f);
                break;
            case 2: FXManager.Instance.Spawn("lightningFX", pos + new Vector3(0, 60, 0)); break;
            case 3: FXManager.Instance.Spawn("fountainFX", pos + new Vector3(0, 2, 0)); break;
            case 4: FXManager.Instance.Spawn("buildingExplosionFX", pos + new Vector3(0, 10, 0)); break;
        }
    }

    /// <summary>
    /// Shakes in place for 0.3 s. The offset is scaled by the remaining time, so it decays to zero;
    /// with shakeAmount 15 the first frame can move the building up to about 4.5 units. A call
    /// while a shake is running does nothing.
    /// </summary>
    public IEnumerator<float> RandomShake()
    {
        if (!isShaking)
        {
            isShaking = true;
            // Shared with ResetRandomShake as the rest position the building returns to.
            originPos = mTrans.position;
            float countTime = 0.3f;
            while (countTime > 0)
            {
                countTime -= Time.deltaTime;
                mTrans.position = originPos + Random.insideUnitSphere * shakeAmount * countTime;
                if (isSmoking && !isDespawned && smokeFX != null)
                {
                    smokeFX.position = mTrans.position + fxPos;
                }
                if (isFiring && !isDespawned && fireFX != null)
                {
                    fireFX.position = mTrans.position + fxPos;
                }
                yield return Timing.WaitForOneFrame;
            }

            ResetRandomShake();
        }
    }

    private void ResetRandomShake()
    {
        isShaking = false;
        mTrans.position = originPos;
    }

    private void VerticleDown(Vector3 orgPos, bool isFromPlayer, bool isFury = false)
    {
        // isMoving allows only one motion coroutine at a time; ResetData clears it.
        if (!isMoving)
        {
            isMoving = true;
            Timing.RunCoroutine(Shake(orgPos, isFromPlayer, isFury));
        }
    }

    private bool isMoving = false;
    private float amplitude = 2.0f;
    private Vector3 originPos = Vector3.zero;
    private float targetYPos;
    private float speed;

	static float furyScaler = 1.0f / 10.0f;
    /// <summary>
    /// Sinks at constant speed with up to 2 units of random jitter each frame until y reaches
    /// targetYPos. newPos follows the path without jitter, so the jitter does not build up.
    /// </summary>
    private IEnumerator<float> Shake(Vector3 orgPos, bool isFromPlayer, bool isFury = false)
    {
        Vector3 newPos = orgPos;
        while (mTrans.position.y > targetYPos)
        {
            newPos += new Vector3(0, speed * Time.deltaTime, 0);
            mTrans.position = newPos + Random.insideUnitSphere * amplitude;
            if (isSmoking && !isDespawned && smokeFX != null)
            {
                smokeFX.position = mTrans.position + fxPos;
            }
            if (isFiring && !isDespawned && fireFX != null)
            {
                fireFX.position = mTrans.position + fxPos;
            }
            yield return Timing.WaitForOneFrame;
        }
        ResetData(orgPos, isFromPlayer, isFury);
    }

    private void ResetData(Vector3 orgPos, bool isFromPlayer, bool isFury = false)
    {
        if (isMoving)
        {
            isMoving = false;
            // Moves the parent of an isSingle building to the standing XZ at y -0.5 before
            // finishing.
            if (isSingle) parentTrans.position = new Vector3(orgPos.x, -0.5f, orgPos.z);
            OnFinished(orgPos, isFromPlayer, isFury);
        }
    }

    private void SlopeDown(Vector3 orgPos, bool isFromPlayer, bool isFury = false)
    {
        if (!isMoving)
        {
            isMoving = true;
            Timing.RunCoroutine(Slope(orgPos, isFromPlayer, isFury));
        }
    }

    private IEnumerator<float> Slope(Vector3 orgPos, bool isFromPlayer, bool isFury = false)
    {
        // The fall direction lies within 80 degrees either side of the player character's forward.
        // The fractured model goes 10 units back against that direction and 10 down, and the dust
        // spot goes Height/3 along it and 10 up.
        Vector3 targetDir = Quaternion.Euler(0, Random.Range(-80.0f, 80.0f), 0) * Singleton<PlayerController>.Instance.character.forward;
        Vector3 newPos = orgPos - targetDir * 10 + Vector3.down * 10;
        Vector3 dustPos = orgPos + targetDir * (Height / 3.0f) + new Vector3(0, 10, 0);
        // Raising y before FromToRotation makes the building lean partway toward targetDir instead
        // of matching it fully.
        targetDir.y = 0.85f;
        Quaternion targetRot = Quaternion.FromToRotation(Vector3.up, targetDir);
        // Lerping by 3 times deltaTime slows the approach each frame, and the loop stops within 10
        // degrees of targetRot. ResetData therefore gets newPos rather than the current position,
        // and the fractured model spawns there.
        while (Quaternion.Angle(targetRot, mTrans.rotation) > 10)
        {
            mTrans.position = Vector3.Lerp(mTrans.position, newPos, 3 * Time.deltaTime);
            mTrans.rotation = Quaternion.Lerp(mTrans.rotation, targetRot, 3 * Time.deltaTime);
            Vector3 fxPosition = mTrans.rotation * fxPos + mTrans.position;
            if (isSmoking && !isDespawned && smokeFX != null)
            {
                smokeFX.position = fxPosition;
                smokeFX.rotation = mTrans.rotation;
            }
            if (isFiring && !isDespawned && fireFX != null)
            {
                fireFX.position = fxPosition;
                fireFX.rotation = mTrans.rotation;
            }
            yield return Timing.WaitForOneFrame;
        }
        ResetData(orgPos, newPos, dustPos, mTrans.rotation, isFromPlayer, isFury);
    }
    
    private void ResetData(Vector3 orgPos, Vector3 curPos, Vector3 dustPos, Quaternion rot, bool isFromPlayer, bool isFury = false)
    {
        if (isMoving)
        {
            isMoving = false;
            if (isSingle) parentTrans.position = new Vector3(orgPos.x, -0.5f, orgPos.z);
            OnFractured(orgPos, curPos, dustPos, rot, isFromPlayer, isFury);
        }
    }

    private void OnFractured(Vector3 orgPos, Vector3 newPos, Vector3 fxPos, Quaternion rotation, bool isFromPlayer, bool isFury = false)
    {
        // This fxPos parameter hides the field and carries the dust position computed in Slope.
        FracturedManager.Instance.Spawn(goName, newPos, rotation);
        FXManager.Instance.Spawn("buildingExplosionFX", fxPos);
        OnFinished(orgPos, isFromPlayer, isFury);
    }

	/// <summary>
	/// Player kills outside fury add full fury, damage and wanted level; in fury they add no fury.
	/// Other kills add a tenth of fury, truncated, so fury 25 gives 2.
	/// </summary>
	private void UpdateStatus(bool isFromPlayer, bool isFury = false)
	{
		if (isFromPlayer)
		{
			if (!isFury)
			{
				Singleton<CharacterStatus>.Instance.UpdateFp(buildingInfo.fury);
				Singleton<CharacterStatus>.Instance.UpdateDamage(buildingInfo.value);
				Singleton<CharacterStatus>.Instance.UpdateWantedValue(buildingInfo.wantedLv);
			}
			else
			{
				Singleton<CharacterStatus>.Instance.UpdateDamage(buildingInfo.value);
				Singleton<CharacterStatus>.Instance.UpdateWantedValue(buildingInfo.wantedLv);
			}
		}
		else
		{
			Singleton<CharacterStatus>.Instance.UpdateFp((int)(buildingInfo.fury * furyScaler));
			Singleton<CharacterStatus>.Instance.UpdateDamage(buildingInfo.value);
			Singleton<CharacterStatus>.Instance.UpdateWantedValue(buildingInfo.wantedLv);
		}
        DespawnSmoke();
	}

    private void CheckGuide()
    {
        // Unlike TriggerGuide, this also requires Fp to be at least 10 and below 100.
        if (!GameData.IsSecondNodeGuideFinished() && GameData.IsFirstNodeGuideFinished()
            && GameController.CurState == GameState.Playing && !UIGuideManager.IsGuiding)     //第2階段新手引導
        {
            CharacterStatus status = Singleton<CharacterStatus>.Instance;
            if (!status.IsFury && status.Fp >= 10 && status.Fp < 100)
            {
                status.UpdateFp(100);
                Singleton<UIGuideManager>.Instance.StartSecondNodeGuide();
            }
        }
    }

    private void TriggerGuide()
    {
        if (!GameData.IsSecondNodeGuideFinished() && GameData.IsFirstNodeGuideFinished()
            && GameController.CurState == GameState.Playing && !UIGuideManager.IsGuiding && !Singleton<CharacterStatus>.Instance.IsFury)     //第2階段新手引導
        {
            Singleton<CharacterStatus>.Instance.UpdateFp(100);
            Singleton<UIGuideManager>.Instance.StartSecondNodeGuide();
        }
    }

    private void TargetFinished()
    {
        Singleton<CharacterStatus>.Instance.destroyedTargetBuilding++;
        Singleton<UIRadar>.Instance.RemoveMissionFX();
        if (GameController.IsStageMode)
        {
            Singleton<StageManager>.Instance.SetTargetFinished();
            // In stage mode a new target is generated only while some remain; other modes always
            // generate one.
            if (!Singleton<StageManager>.Instance.IsAllTargetFinished) Singleton<UIRadar>.Instance.GenTarget();
        }
        else
        {
            Singleton<UIRadar>.Instance.GenTarget();
        }
    }

    private void TargetCoinReward(bool isCashDroped, Vector3 position)
    {
        // Skipped when OnFinished already dropped cash, so one kill pays 100 coins once (200 with
        // the chapter skill), not twice.
        if (!isCashDroped)
        {
            //coin status
            GameData.SetCoin(GameData.coinNum + 100);
            Singleton<CharacterStatus>.Instance.coinGain += 100;
            if (GameController.current == GameController.Chapter.ForestRocky && SkillManager.IsSkillUnlocked("Atk Lv43"))
            {
                GameData.SetCoin(GameData.coinNum + 100);
                Singleton<CharacterStatus>.Instance.coinGain += 100;
            }
            Singleton<UIStatus>.Instance.UpdateCoinLabel();

            if (!Performance.IsLowPhone)
            {
                FXManager.Instance.Spawn("coinFX", position + new Vector3(0, 10, 0));
            }
        }
    }

    /// <summary>
    /// On finished, if IsBuilding is true applies rewards, targets and status.
    /// </summary>
    /// <param name='pos'>
    /// Position.
    /// </param>
    /// <param name='isFromPlayer'>
    /// Is from player.
    /// </param>
    /// <param name='isFury'>
    /// Is fury.
    /// </param>
    protected virtual void OnFinished(Vector3 pos, bool isFromPlayer, bool isFury = false)
    {
        bool isCashDroped = false;

        if (IsBuilding)
        {
            //random cash
            if (buildingInfo.cashDrop >= Random.value)
            {
                isCashDroped = true;
                //coin status
                GameData.SetCoin(GameData.coinNum + 100);
                Singleton<CharacterStatus>.Instance.coinGain += 100;
                if (GameController.current == GameController.Chapter.ForestRocky && SkillManager.IsSkillUnlocked("Atk Lv43"))
                {
                    GameData.SetCoin(GameData.coinNum + 100);
                    Singleton<CharacterStatus>.Instance.coinGain += 100;
                }
                Singleton<UIStatus>.Instance.UpdateCoinLabel();

                if (!Performance.IsLowPhone)
                {
                    FXManager.Instance.Spawn("coinFX", pos + new Vector3(0, 10, 0));
                }
            }

            if (isSingle)
            {
                //hospital fx & status
                if (buildingType == 4)
                {
                    float maxHp = Singleton<CharacterStatus>.Instance.MaxHp;
                    float rate = 0;
                    // Subtracting 48 ('0') turns the last character into its digit: a name ending
                    // in "2" gives rate 0.15, so MaxHp 1000 heals 150. Any other character leaves
                    // rate 0 unless the chapter skill adds 0.1.
                    switch (goName[goName.Length - 1] - 48)
                    {
                        case 1: rate = 0.25f; break;
                        case 2: rate = 0.15f; break;
                        case 3: rate = 0.10f; break;
                    }
                    if (GameController.current == GameController.Chapter.Glacier && SkillManager.IsSkillUnlocked("Vit Lv30")) rate += 0.1f;
                    Singleton<CharacterStatus>.Instance.UpdateHp(maxHp * rate);
                    if (!Performance.IsLowPhone)
                    {
                        FXManager.Instance.Spawn("jiaxueFX", Vehicle.GetTargetPos(Singleton<PlayerController>.Instance.character.position));
                    }
                }

                // Converts world XZ into tile units. target is the nearest tile and t1, t2 are the
                // offsets from it. For example, tileX 3.7 gives target.x 4 and t1 -0.3, and tileY
                // 5.2 gives target.y 5 and t2 0.2, so index becomes 2.
                Vector2 flatPos = pos.ToVector2xz();
                float tileX = flatPos.x / TileManager.tileSize;
                float tileY = flatPos.y / TileManager.tileSize;

                Vector2 target = new Vector2(Mathf.FloorToInt(tileX + 0.5f), Mathf.FloorToInt(tileY + 0.5f));

                float t1 = tileX - target.x;
                float t2 = tileY - target.y;

                int index = 0;
                // index is 1 when both offsets are positive, 0 when only t1 is, 2 when only t2 is,
                // and 3 when neither is. The innermost branch steps target back one tile and uses
                // 1.
                if (t1 > 0) { if (t2 > 0) index = 1; }
                else { if (t2 > 0) index = 2; else { index = 3; if (t1 <= -0.5f && t2 <= -0.5f) { target.x--; target.y--; index = 1;

                    if (Singleton<UIRadar>.Instance.IsThereTarget && target == Singleton<TileManager>.Instance.curTargetIndex)
                    {
                        if (!Performance.IsLowPhone)
                        {
                            Singleton<TileManager>.Instance.DespawnTurret();
                        }
                        TargetFinished();
                        TargetCoinReward(isCashDroped, pos);
                        if (UIRadar.IsInit)
                        {
                            if (buildingType == 4)
                                Singleton<UIRadar>.Instance.DeactivateHospitalNotice(pos);
                            else if (buildingType == 6)
                                Singleton<UIRadar>.Instance.DeactivateNukeNotice(pos);
                        }
                    }
                    else
                    {
                        Singleton<TileManager>.Instance.RemoveSpecBuilding(target);
                    }
                }}}

                if (!Performance.IsLowPhone)
                {
                    // SpawnDebris and DespawnBuildingOnly use the same tile and index.
                    Singleton<TileManager>.Instance.SpawnDebris(debrisType, target, index, pos);
                }

                CheckGuide();
                UpdateStatus(isFromPlayer, isFury);

                // A false result is only logged; the building stays in place.
                bool succeedDespawned = Singleton<TileManager>.Instance.DespawnBuildingOnly(target, index);
                if (!succeedDespawned)
                {
                    Debug.LogWarning("!!!!!!!!!!!!!! error: failed despawned building " + gameObject.name + " int tile= "
                        + target + " index= " + index);
                }
            }
            else
            {
                // Buildings that are not isSingle are hidden by moving them to y -150 rather than
                // being despawned.
                mTrans.position = new Vector3(pos.x, -150, pos.z);
                if (callbackOnFinished != null) callbackOnFinished();

                if (Singleton<UIRadar>.Instance.IsThereTarget)
                {
                    int id = 0;
                    if (GameController.IsStageMode) id = Singleton<StageManager>.Instance.GetCurTargetID();
                    else id = Singleton<TileManager>.Instance.curTargetID;

                    // Measured after the move, so only the XZ distance to the current target
                    // matters, within 75 units.
                    bool within = (Singleton<TileManager>.Instance.curTargetPosition - mTrans.position).ToVector2xz().sqrMagnitude < sqrMagnitude;

                    // buildingType 5 with id 5, and 14 with id 3, count toward maxTargetNum and
                    // finish only when it is reached. buildingType 14 with id 1 finishes at once.
                    if (id >= 0 && within)
                    {
                        if (buildingType == 5)
                        {
                            if (id == 5)
                            {
                                TileManager.destroyedTargetNum++;
                                if (TileManager.destroyedTargetNum >= TileManager.maxTargetNum)
                                {
                                    if (!Performance.IsLowPhone)
                                    {
                                        Singleton<TileManager>.Instance.DespawnTurret();
                                    }
                                    TargetFinished();
                                    TargetCoinReward(isCashDroped, pos);
                                }
                            }
                        }
                        else if (buildingType == 14)
                        {
                            if (id == 1)
                            {
                                if (!Performance.IsLowPhone)
                                {
                                    Singleton<TileManager>.Instance.DespawnTurret();
                                }
                                TargetFinished();
                                TargetCoinReward(isCashDroped, pos);
                            }
                            else if (id == 3)
                            {
                                TileManager.destroyedTargetNum++;
                                if (TileManager.destroyedTargetNum >= TileManager.maxTargetNum)
                                {
                                    if (!Performance.IsLowPhone)
                                    {
                                        Singleton<TileManager>.Instance.DespawnTurret();
                                    }
                                    TargetFinished();
                                    TargetCoinReward(isCashDroped, pos);
                                }
                            }
                        }
                    }
                }

                CheckGuide();
                UpdateStatus(isFromPlayer, isFury);
            }
        }
    }
}

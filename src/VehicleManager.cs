/*
 * Spawns, pools and removes the traffic, police and military vehicles around the player according
 * to the wanted level. Each kind keeps an active and an inactive list: spawning takes a pooled
 * instance or instantiates the prefab under this transform, and the Despawn methods move instances
 * back to the pool. Init must run before Update does anything. Update then refreshes the cached
 * player pose, clears far vehicles every two seconds and runs one countdown timer per kind.
 * Low-end phones only get type-0 hostiles, capped by wanted level, while other devices also get
 * traffic, aircraft and an army column.
 */
using UnityEngine;
using MovementEffects;
using System.Collections.Generic;

public partial class VehicleManager : Singleton<VehicleManager> {
  /// <summary>
  /// True from the first type-0 hostile spawn until activePolice becomes empty again.
  /// </summary>
  public bool IsTherePolice { get; private set; }
  /// <summary>
  /// Set by Init and cleared by ResetData; Update does nothing while it is false.
  /// </summary>
  private bool IsInit { get; set; }

  public bool IsCloseUpGuideFinished { get; private set; }
  public bool IsCloseUpGuideNow { get; set; }

  /// <summary>
  /// Seconds between spawns of each kind. Helicopter and fighter timers restart on every attempt;
  /// the other kinds restart only after a successful spawn.
  /// </summary>
  private const float nonHostileIntervalTime = 0.2f;
  private const float hostileIntervalTime = 0.5f;
  private const float helicopterIntervalTime = 0.5f;
  private const float fighterIntervalTime = 1f;
  private const float armyIntervalTime = 2f;

  #region PREFAB
  private Transform vehicleRoot;

  public NonHostileVehicle[] nonHostilePrefab;
  private int activeNonHostileCount = 0;
  /// <summary>
  /// Traffic and hostiles share this cap: traffic may fill what the current hostile count leaves,
  /// further limited by maxNonHostile.
  /// </summary>
  private int maxLandVehicle = 60;
  private int maxNonHostile = 30;
  private float nonHostileTime = 0f;
  private List<NonHostileVehicle> activeNonHostile = new List<NonHostileVehicle>();
  private List<NonHostileVehicle> inactiveNonHostile = new List<NonHostileVehicle>();

  public HostileVehicle[] hostilePrefab;
  private int activeHostileCount = 0;
  private int maxHostile = 30;
  private float hostileTime = 0f;
  private List<HostileVehicle> activeHostile = new List<HostileVehicle>();
  private List<HostileVehicle> inactiveHostile = new List<HostileVehicle>();
  private List<Transform> activePolice = new List<Transform>();

  public Helicopter helicopterPrefab;
  private int activeHelicopterCount = 0;
  private int maxHelicopter = 3;
  private float helicopterTime = 0f;
  private List<Helicopter> activeHelicopter = new List<Helicopter>();
  private List<Helicopter> inactiveHelicopter = new List<Helicopter>();

  public Fighter fighterPrefab;
  private int activeFighterCount = 0;
  private int maxFighter = 2;
  private float fighterTime = 0f;
  private List<Fighter> activeFighter = new List<Fighter>();
  private List<Fighter> inactiveFighter = new List<Fighter>();

  public Army armyPrefab;
  /// <summary>
  /// Only one army column exists at a time, and this stays true until its last unit is despawned.
  /// </summary>
  private bool isThereArmy = false;
  private int armyCount = 0;
  private int maxArmyCount = 8;
  private float armyTime = 0f;
  private List<Army> activeArmy = new List<Army>();
  private List<Army> inactiveArmy = new List<Army>();

  public Transform deadArmyPrefab;
  private List<Transform> activeDeadArmy = new List<Transform>();
  private List<Transform> inactiveDeadArmy = new List<Transform>();

  // for temp data
  private int WantedLevel;
  private int hostileNum;
  private int nonHostileNum;
  private Vector3 playerForward = Vector3.forward;
  private Vector3 playerPos = Vector3.zero;
  private float clearCountTime = 0f;
  #endregion

  /// <summary>
  /// Police cap on low-end phones, indexed by wanted level; for example, level 3 allows 5 cars.
  /// </summary>
  private int[] lowPhonePoliceNum = { 2, 2, 4, 5, 6, 6 };

  /// <summary>
  /// World yaw angles, so fighters arrive along one of the four axes whatever way the player faces.
  /// </summary>
  private float[] fighterAng = new float[] { 0f, 90f, 180f, 270f };

  /// <summary>
  /// Manhattan distance on the XZ plane beyond which Clear despawns a vehicle.
  /// </summary>
  protected float removeDistance = 525f;
  private float clearMaxTime = 2f;

  void Start() {
    vehicleRoot = transform;

    IsCloseUpGuideFinished = GameData.IsFourthNodeGuideFinished();
    IsCloseUpGuideNow = false;

    // Medium-memory devices halve the land vehicle caps.
    if (Performance.memLevel == MemLevel.Media) {
      maxLandVehicle = 30;
      maxNonHostile = 15;
      maxHostile = 15;
    }
  }

  public void Init() {
    IsInit = false;
    IsTherePolice = false;
    isThereArmy = false;
    hostileTime = 0f;
    // The pose is cached before spawning because every spawn is placed relative to playerPos and
    // playerForward.
    playerPos = PlayerController.Instance.character.position;
    playerForward = PlayerController.Instance.character.forward;
    if (!Performance.IsLowPhone) {
      // Ten attempts, each of which can fail on a missing tile or a nearby vehicle, so fewer cars
      // may appear.
      InitNonHostile();
    }
    IsInit = true;
  }

  void InitNonHostile() {
    for (int i = 0; i < 10; i++) {
      SpawnNonHostile(true);
    }
  }

  public void ResetData() {
    IsInit = false;

    IsCloseUpGuideNow = false;

    clearCountTime = 0f;

    // Each vehicle resets first, and then the list is cleared and the counter zeroed. The Reset*
    // methods below return an instance to its pool without touching these lists or counts.
    for (int i = 0; i < activeHostile.Count; i++) {
      activeHostile[i].ResetData();
    }
    activeHostile.Clear();
    activeHostileCount = 0;

    // Only hostiles spawn on low-end phones, so the other kinds are reset only on other devices.
    if (!Performance.IsLowPhone) {
      for (int i = 0; i < activeArmy.Count; i++) {
        activeArmy[i].ResetData();
      }
      activeArmy.Clear();
      ArmyManager.Instance.ResetData();
      armyCount = 0;
      isThereArmy = false;

      // Corpses still waiting for their five-second delayed despawn are pooled here. When the
      // delay later fires, DespawnDeadArmy no longer finds them and does nothing.
      for (int i = activeDeadArmy.Count - 1; i >= 0; i--) {
        ResetDeadArmy(activeDeadArmy[i]);
      }
      activeDeadArmy.Clear();

      for (int i = 0; i < activeNonHostile.Count; i++) {
        activeNonHostile[i].ResetData();
      }
      activeNonHostile.Clear();
      activeNonHostileCount = 0;

      for (int i = 0; i < activeHelicopter.Count; i++) {
        activeHelicopter[i].ResetData();
      }
      activeHelicopter.Clear();
      activeHelicopterCount = 0;

      for (int i = 0; i < activeFighter.Count; i++) {
        activeFighter[i].ResetData();
      }
      activeFighter.Clear();
      activeFighterCount = 0;
    }
  }

  public void SetMaxHelicopter(int num) {
    maxHelicopter = num;
  }

  public void SetMaxFighter(int num) {
    maxFighter = num;
  }

  void Update() {
    if (!GameController.IsPaused && IsInit) {
      WantedLevel = CharacterStatus.Instance.WantedLevel;
      playerPos = PlayerController.Instance.character.position;
      playerForward = PlayerController.Instance.character.forward;

      // Far vehicles are culled every clearMaxTime seconds rather than every frame.
      clearCountTime += Time.deltaTime;
      if (clearCountTime > clearMaxTime) {
        clearCountTime = 0f;
        Clear(playerPos);
      }

      if (Performance.IsLowPhone) {
        if (WantedLevel >= 1) {
          hostileNum = lowPhonePoliceNum[WantedLevel];
          if (activeHostileCount < hostileNum) {
            // The timer restarts only after a successful spawn, so a failed attempt is retried on
            // the next frame.
            hostileTime -= Time.deltaTime;
            if (hostileTime < 0f) {
              if (SpawnHostile(0)) {
                hostileTime = 1f;
              }
            }
          }
        }
      } else {
        hostileNum = CharacterStatus.Instance.HostileNum;
        // Example: with HostileNum 12, traffic may reach 48, but maxNonHostile caps it at 30 (15
        // on medium memory).
        nonHostileNum = maxLandVehicle - hostileNum;

        if (activeNonHostileCount < maxNonHostile && activeNonHostileCount < nonHostileNum) {
          nonHostileTime -= Time.deltaTime;
          if (nonHostileTime < 0f) {
            if (SpawnNonHostile(false)) {
              nonHostileTime = nonHostileIntervalTime;
            }
          }
        }

        if (WantedLevel >= 1 && activeHostileCount < maxHostile && activeHostileCount < hostileNum) {
          hostileTime -= Time.deltaTime;
          if (hostileTime < 0f) {
            bool isSuccess = false;
            int hostileType = 0;
            // Hostile type by wanted level: level 1 gives 0, level 2 gives 0 with 67% chance and
            // otherwise 1, level 3 gives 1 or 2 the same way, and level 4 and up always gives 2.
            if (WantedLevel >= 2 && WantedLevel < 4) {
              hostileType = Random.value < 0.67 ? WantedLevel - 2 : WantedLevel - 1;
            } else if (WantedLevel >= 4) {
              hostileType = 2;
            }
            isSuccess = SpawnHostile(hostileType);
            if (isSuccess) {
              hostileTime = hostileIntervalTime;
            }
          }
        }

        if (WantedLevel >= 4) {
          if (activeHelicopterCount < maxHelicopter) {
            helicopterTime -= Time.deltaTime;
            if (helicopterTime < 0f) {
              helicopterTime = helicopterIntervalTime;
              SpawnHelicopter();
            }
          }

          if (activeFighterCount < maxFighter) {
            fighterTime -= Time.deltaTime;
            if (fighterTime < 0f) {
              fighterTime = fighterIntervalTime;
              SpawnFighter();
            }
          }
        }

        // armyTime counts down only while no army exists, so after a column is wiped out the next
        // one waits at least two seconds.
        if (!isThereArmy && WantedLevel >= 1) {
          armyTime -= Time.deltaTime;
          if (armyTime < 0f) {
            if (SpawnArmy()) {
              isThereArmy = true;
              armyTime = armyIntervalTime;
            }
          }
        }
      }
    }
  }

  /// <summary>
  /// Despawns inst when its XZ Manhattan distance from the cached player position exceeds
  /// removeDistance; for example, an offset of (300, 0, 250) gives 550 &gt; 525.
  /// </summary>
  private void CheckForDespawn(Vehicle inst) {
    Vector3 offset = playerPos - inst.mTrans.position;
    if (offset.ToVector2xz().Manhattan() > removeDistance) {
      inst.Despawn(false);
    }
  }

  bool SpawnNonHostile(bool isFirst) {
    // Initial traffic may appear closer to the player (200–300 units) than later traffic
    // (250–300).
    float radius = isFirst ? Random.Range(200f, 300f) : Random.Range(250f, 300f);
    Vector3 position = playerPos + radius * OnUnitCircle(playerForward, false);
    Tile tile = Vehicle.GetTile(position);
    // When the point has no tile, this retries Vehicle.GetNextTile with directions 0 to 3 while
    // tile is still null. Tiles of type 0 are rejected next.
    for (int j = 0; tile == null && j < 4; tile = Vehicle.GetNextTile(tile, j), j++) {
    }
    if (tile != null && tile.tileType != 0) {
      position = tile.position;
      // The second argument is a squared distance, so 100 keeps new traffic at least 10 units from
      // every tracked vehicle.
      if (!IsVehicleInPosition(position, 100f)) {
        int index = Random.Range(0, nonHostilePrefab.Length);
        Transform instance = null;
        NonHostileVehicle inst = null;
        // Reuses the last pooled instance; a new instance gets a random prefab and is parented
        // under vehicleRoot.
        if (inactiveNonHostile.Count > 0) {
          int last = inactiveNonHostile.Count - 1;
          inst = inactiveNonHostile[last];
          activeNonHostile.Add(inst);
          instance = inst.mTrans;
          instance.gameObject.SetActive(true);
          inactiveNonHostile.RemoveAt(last);
        } else {
          inst = Instantiate(nonHostilePrefab[index]) as NonHostileVehicle;
          activeNonHostile.Add(inst);
          instance = inst.transform;
          instance.parent = vehicleRoot;
        }
        instance.position = position;
        activeNonHostileCount++;
        inst.Init(tile, playerPos);
        return true;
      }
    }
    return false;
  }

  bool SpawnHostile(int hostileType) {
    float radius = Random.Range(250f, 300f);
    // Hostiles come from within 80 degrees of the player's facing, 250–300 units away, and need
    // about 13.4 units (180 squared) of clearance.
    Vector3 position = playerPos + radius * OnUnitCircle(playerForward, true);
    Tile tile = Vehicle.GetTile(position);
    for (int j = 0; tile == null && j < 4; tile = Vehicle.GetNextTile(tile, j), j++) {
    }
    if (tile != null && tile.tileType != 0) {
      position = tile.position;
      if (!IsVehicleInPosition(position, 180f)) {
        bool isFindOnPool = false;
        Transform instance = null;
        HostileVehicle inst = null;
        // A pooled hostile is reused only when its hostileType matches, because each type has its
        // own prefabs.
        for (int i = 0; i < inactiveHostile.Count; i++) {
          if (inactiveHostile[i].hostileType == hostileType) {
            inst = inactiveHostile[i];
            activeHostile.Add(inst);
            instance = inst.mTrans;
            instance.gameObject.SetActive(true);
            inactiveHostile.RemoveAt(i);
            isFindOnPool = true;
            break;
          }
        }

        if (!isFindOnPool) {
          int index = 0;
          // Integer Random.Range excludes the upper bound, so type 0 uses prefab 0, type 1 uses
          // prefab 1 or 2, and type 2 uses prefab 3 or 4.
          switch (hostileType) {
            case 1:
              index = Random.Range(1, 3);
              break;
            case 2:
              index = Random.Range(3, 5);
              break;
          }
          inst = Instantiate(hostilePrefab[index]) as HostileVehicle;
          activeHostile.Add(inst);
          instance = inst.transform;
          instance.parent = vehicleRoot;
        }
        instance.position = position;
        activeHostileCount++;
        inst.Init(tile, playerPos);

        // Only type 0 counts as police for the radar warning and IsTherePolice.
        if (hostileType == 0) {
          activePolice.Add(instance);
          UIRadar.Instance.ActivatePoliceWarning(instance);
          if (!IsTherePolice) {
            IsTherePolice = true;
          }

          // The close-up guide runs once, for the first police car spawned during normal play
          // outside fury. It pauses the game, disables input and animates the camera toward that
          // car.
          if (!IsCloseUpGuideFinished && !UIGuideManager.IsGuiding && GameController.CurState == GameState.Playing && !CharacterStatus.Instance.IsFury) {
            IsCloseUpGuideFinished = true;
            IsCloseUpGuideNow = true;
            GameController.EnableEscape(false);
            GameController.SetState(GameState.Paused);
            UIGuideManager.SetGuideState(true);
            InputManager.Instance.DisableControl();
            InputManager.Instance.ResetNGUIJoystick();
            // Camera guide animation
            Timing.RunCoroutine(CameraManager.Instance.AnimCameraNearly(inst.mTrans.position));
          }
        }
        return true;
      }
    }
    return false;
  }

  bool SpawnArmy() {
    float distance = Random.Range(200f, 210f);
    // Army columns start 200–210 units ahead, within 45 degrees of the player's facing.
    Vector3 position = playerPos + Quaternion.Euler(0, Random.Range(-45f, 45f), 0) * playerForward * distance;
    position.y = 0;
    Tile tile = Vehicle.GetTile(position);
    for (int j = 0; tile == null && j < 4; tile = Vehicle.GetNextTile(tile, j), j++) {
    }
    if (tile != null && tile.tileType != 0) {
      position = tile.position + new Vector3(0f, 0.2f, 0f);
      Tile startTile = null;
      int curDirection = -1;
      int headingSign = -1;
      // The column heads from the spawn tile toward the player. Without a neighbouring tile in
      // that direction the spawn fails and the timer retries on the next frame.
      curDirection = Vehicle.GetNextBestDirection(position, playerPos, tile);
      startTile = Vehicle.GetNextTile(tile, curDirection);
      if (startTile == null) {
        return false;
      }

      // ArmyManager gets the route before any unit is added.
      ArmyManager.Instance.UpdateTile(startTile);
      ArmyManager.Instance.UpdateDirection(curDirection);

      Army inst = null;
      int count;
      float rotation = 0;
      Vector3 offset = Vector3.zero;
      Vector3 armyPosition = Vector3.zero;
      bool isAnormalRotation = false;
      // Spawns maxArmyCount units in a line, and unit 0 is the master.
      for (count = 0; count < maxArmyCount; count++) {
        if (count == 0) {
          GetArmyInitPositionOffset(curDirection, out offset, out rotation, out headingSign);
          // The expression is 0 for rotations of 0 or 180, which lines the units up along Z; for
          // 90 or 270 they line up along X.
          if (((rotation / 90f) % 2f) == 0f) {
            isAnormalRotation = true;
          }
        }
        if (isAnormalRotation) {
          // Units are spaced 8 units apart starting one slot ahead of the offset; for example with
          // headingSign=1, unit 0 is at +8, unit 1 at 0 and unit 2 at -8.
          armyPosition = position + offset + new Vector3(0f, 0f, headingSign * (1 - count) * 8f);
        } else {
          armyPosition = position + offset + new Vector3(headingSign * (1 - count) * 8f, 0f, 0f);
        }

        // The spawn tile is passed as startTile, and the next tile toward the player is passed as
        // nextTile.
        inst = SpawnArmyInstance(armyPosition, rotation, tile, startTile, curDirection);
        ArmyManager.Instance.Add(inst);
        if (count == 0) {
          inst.isMaster = true;
        } else {
          inst.isMaster = false;
        }
      }
      return true;
    }
    return false;
  }

  /// <summary>
  /// Pools units like the other kinds. armyCount counts every unit of the column so DespawnArmy can
  /// tell when the last one is gone.
  /// </summary>
  Army SpawnArmyInstance(Vector3 spawnPos, float rotation, Tile startTile, Tile nextTile, int curDirection) {
    Transform instance = null;
    Army inst = null;
    if (inactiveArmy.Count > 0) {
      int last = inactiveArmy.Count - 1;
      inst = inactiveArmy[last];
      activeArmy.Add(inst);
      instance = inst.mTrans;
      instance.gameObject.SetActive(true);
      inactiveArmy.RemoveAt(last);
    } else {
      inst = Instantiate(armyPrefab) as Army;
      activeArmy.Add(inst);
      instance = inst.transform;
      instance.parent = vehicleRoot;
    }
    instance.position = spawnPos;
    instance.rotation = Quaternion.Euler(0f, rotation, 0f);
    inst.Init(startTile, nextTile, curDirection);
    armyCount++;
    return inst;
  }

  /// <summary>
  /// The corpse copies the given pose and is tracked in activeDeadArmy until DespawnDeadArmy or
  /// ResetData returns it.
  /// </summary>
  public Transform SpawnDeadArmy(Vector3 pos, Quaternion rot) {
    Transform instance;
    if (inactiveDeadArmy.Count > 0) {
      int last = inactiveDeadArmy.Count - 1;
      instance = inactiveDeadArmy[last];
      instance.gameObject.SetActive(true);
      inactiveDeadArmy.RemoveAt(last);
    } else {
      instance = Instantiate(deadArmyPrefab) as Transform;
    }
    instance.parent = vehicleRoot;
    instance.position = pos;
    instance.rotation = rot;
    activeDeadArmy.Add(instance);
    return instance;
  }

  void SpawnHelicopter() {
    float distance = Random.Range(300f, 400f);
    // Helicopters appear at any world angle 300–400 units away, at a height of 62 or 130 depending
    // on GameController.current.
    Vector3 position = playerPos + Quaternion.Euler(0, Random.Range(0f, 360f), 0) * new Vector3(0f, 0f, distance);
    if (GameController.current < 3) {
      position.y = 62f;
    } else {
      position.y = 130f;
    }
    Transform instance = null;
    Helicopter inst = null;
    if (inactiveHelicopter.Count > 0) {
      int last = inactiveHelicopter.Count - 1;
      inst = inactiveHelicopter[last];
      activeHelicopter.Add(inst);
      instance = inst.mTrans;
      instance.gameObject.SetActive(true);
      inactiveHelicopter.RemoveAt(last);
    } else {
      inst = Instantiate(helicopterPrefab) as Helicopter;
      activeHelicopter.Add(inst);
      instance = inst.transform;
      instance.parent = vehicleRoot;
    }
    instance.position = position;
    activeHelicopterCount++;
    inst.Init(playerPos);
  }

  void SpawnFighter() {
    float distance = Random.Range(400f, 450f);
    // Fighters come from one of four world axes 400–450 units out, at a height of 80 or 200.
    Vector3 position = playerPos + Quaternion.Euler(0, fighterAng[Random.Range(0, 4)], 0) * new Vector3(0f, 0f, distance);
    if (GameController.current < 3) {
      position.y = 80f;
    } else {
      position.y = 200f;
    }
    Transform instance = null;
    Fighter inst = null;
    if (inactiveFighter.Count > 0) {
      int last = inactiveFighter.Count - 1;
      inst = inactiveFighter[last];
      activeFighter.Add(inst);
      instance = inst.mTrans;
      instance.gameObject.SetActive(true);
      inactiveFighter.RemoveAt(last);
    } else {
      inst = Instantiate(fighterPrefab) as Fighter;
      activeFighter.Add(inst);
      instance = inst.transform;
    }
    instance.parent = vehicleRoot;
    instance.position = position;
    activeFighterCount++;
    inst.Init(playerPos);
  }

  public void DespawnNonHostile(NonHostileVehicle instVehicle) {
    int index = activeNonHostile.IndexOf(instVehicle);
    if (index >= 0) {
      inactiveNonHostile.Add(instVehicle);
      instVehicle.gameObject.SetActive(false);
      activeNonHostile.RemoveAt(index);
      activeNonHostileCount--;
    } else {
      Debug.LogWarning(instVehicle.name + " out of index = " + index);
    }
  }

  /// <summary>
  /// Unlike DespawnNonHostile, this leaves the instance in activeNonHostile and the count
  /// unchanged; ResetData clears both itself.
  /// </summary>
  public void ResetNonHostile(NonHostileVehicle instVehicle) {
    int index = activeNonHostile.IndexOf(instVehicle);
    if (index >= 0) {
      inactiveNonHostile.Add(instVehicle);
      instVehicle.gameObject.SetActive(false);
    } else {
      Debug.LogWarning(instVehicle.name + " out of index = " + index);
    }
  }

  public void DespawnHostile(HostileVehicle instVehicle) {
    int index = activeHostile.IndexOf(instVehicle);
    if (index >= 0) {
      inactiveHostile.Add(instVehicle);
      instVehicle.gameObject.SetActive(false);
      // Removing the last police car clears IsTherePolice; each car's radar warning is removed
      // with it.
      if (instVehicle.hostileType == 0) {
        Transform tf = instVehicle.transform;
        UIRadar.Instance.DeactivatePoliceWarning(tf);
        activePolice.Remove(tf);
        if (activePolice.Count == 0) {
          IsTherePolice = false;
        }
      }
      activeHostile.RemoveAt(index);
      activeHostileCount--;
    } else {
      Debug.LogWarning(instVehicle.name + " out of index = " + index);
    }
  }

  public void ResetHostile(HostileVehicle instVehicle) {
    int index = activeHostile.IndexOf(instVehicle);
    if (index >= 0) {
      inactiveHostile.Add(instVehicle);
      instVehicle.gameObject.SetActive(false);
      if (instVehicle.hostileType == 0) {
        Transform tf = instVehicle.transform;
        UIRadar.Instance.DeactivatePoliceWarning(tf);
        activePolice.Remove(tf);
        if (activePolice.Count == 0) {
          IsTherePolice = false;
        }
      }
    } else {
      Debug.LogWarning(instVehicle.name + " out of index = " + index);
    }
  }

  public void DespawnHelicopter(Helicopter instVehicle) {
    int index = activeHelicopter.IndexOf(instVehicle);
    if (index >= 0) {
      inactiveHelicopter.Add(instVehicle);
      instVehicle.gameObject.SetActive(false);
      activeHelicopter.RemoveAt(index);
      activeHelicopterCount--;
    } else {
      Debug.LogWarning(instVehicle.name + " out of index = " + index);
    }
  }

  public void ResetHelicopter(Helicopter instVehicle) {
    int index = activeHelicopter.IndexOf(instVehicle);
    if (index >= 0) {
      inactiveHelicopter.Add(instVehicle);
      instVehicle.gameObject.SetActive(false);
    } else {
      Debug.LogWarning(instVehicle.name + " out of index = " + index);
    }
  }

  public void DespawnFighter(Fighter instVehicle) {
    int index = activeFighter.IndexOf(instVehicle);
    if (index >= 0) {
      inactiveFighter.Add(instVehicle);
      instVehicle.gameObject.SetActive(false);
      activeFighter.RemoveAt(index);
      activeFighterCount--;
    } else {
      Debug.LogWarning(instVehicle.name + " out of index = " + index);
    }
  }

  public void ResetFighter(Fighter instVehicle) {
    int index = activeFighter.IndexOf(instVehicle);
    if (index >= 0) {
      inactiveFighter.Add(instVehicle);
      instVehicle.gameObject.SetActive(false);
    } else {
      Debug.LogWarning(instVehicle.name + " out of index = " + index);
    }
  }

  /// <summary>
  /// Removes the unit from ArmyManager, pools it, and leaves a corpse at its pose for five seconds.
  /// </summary>
  public void DespawnArmy(Army instVehicle) {
    int index = activeArmy.IndexOf(instVehicle);
    if (index >= 0) {
      ArmyManager.Instance.Remove(instVehicle);

      inactiveArmy.Add(instVehicle);
      instVehicle.gameObject.SetActive(false);
      activeArmy.RemoveAt(index);
      armyCount--;

      Transform instDeadArmy = SpawnDeadArmy(instVehicle.mTrans.position, instVehicle.mTrans.rotation);
      Timing.RunCoroutine(MyAction.PluginDelay(5.0f, () => {
        DespawnDeadArmy(instDeadArmy);
      }));

      // Once the last unit is gone the column is over, and a new army may spawn when armyTime runs
      // out.
      if (armyCount == 0) {
        isThereArmy = false;
        ArmyManager.Instance.ResetData();
      }
    } else {
      Debug.LogWarning(instVehicle.name + " out of index = " + index);
    }
  }

  public void ResetArmy(Army instVehicle) {
    int index = activeArmy.IndexOf(instVehicle);
    if (index >= 0) {
      ArmyManager.Instance.Remove(instVehicle);

      inactiveArmy.Add(instVehicle);
      instVehicle.gameObject.SetActive(false);
    } else {
      Debug.LogWarning(instVehicle.name + " out of index = " + index);
    }
  }

  public void DespawnDeadArmy(Transform instVehicle) {
    int index = activeDeadArmy.IndexOf(instVehicle);
    if (index >= 0) {
      inactiveDeadArmy.Add(instVehicle);
      activeDeadArmy.RemoveAt(index);
      instVehicle.gameObject.SetActive(false);
    }
  }

  /// <summary>
  /// Does not remove the corpse from activeDeadArmy; ResetData clears that list after calling this
  /// for each entry.
  /// </summary>
  public void ResetDeadArmy(Transform instVehicle) {
    inactiveDeadArmy.Add(instVehicle);
    instVehicle.gameObject.SetActive(false);
  }

  /// <summary>
  /// sqrDistance is compared with squared magnitudes, so pass the radius squared. Traffic is
  /// checked only on devices that are not low-end phones, since none spawns there.
  /// </summary>
  private bool IsVehicleInPosition(Vector3 pos, float sqrDistance) {
    int count = activeHostile.Count;
    for (int i = 0; i < count; i++) {
      if ((pos - activeHostile[i].mTrans.position).sqrMagnitude < sqrDistance) {
        return true;
      }
    }
    if (!Performance.IsLowPhone) {
      count = activeNonHostile.Count;
      for (int i = 0; i < count; i++) {
        if ((pos - activeNonHostile[i].mTrans.position).sqrMagnitude < sqrDistance) {
          return true;
        }
      }
    }
    return false;
  }

  /// <summary>
  /// Returns characterForward turned about Y. Forward-only picks within ±80 degrees. Otherwise it
  /// picks within ±90 degrees 70% of the time and behind the player 30% of the time, using the
  /// integer overload, so the rear angle is a whole 90 to 269 degrees.
  /// </summary>
  private Vector3 OnUnitCircle(Vector3 characterForward, bool isOnlyForward) {
    Vector3 position = Vector3.zero;
    if (isOnlyForward) {
      position = Quaternion.Euler(0, Random.Range(-80f, 80f), 0) * characterForward;
    } else {
      position = (Random.value < 0.7f ? Quaternion.Euler(0, Random.Range(-90f, 90f), 0) : Quaternion.Euler(0, Random.Range(90, 270), 0)) * characterForward;
    }
    return position;
  }

  /// <summary>
  /// Picks the direction toward the player and hands it and the next tile to ArmyManager;
  /// curDirection comes back through ref.
  /// </summary>
  void GetInitData(Tile curTile, Tile nextTile, ref int curDirection, Vector3 pos, Vector3 playerPos) {
    curDirection = Vehicle.GetNextBestDirection(pos, playerPos, curTile);
    ArmyManager.Instance.UpdateDirection(curDirection);
    nextTile = Vehicle.GetNextTile(curTile, curDirection);
    ArmyManager.Instance.UpdateTile(nextTile);
  }

  public void Clear(Vector3 pos) {
    // Lists are walked from the end so that, if Despawn removes the vehicle from its list, the
    // indices still to be visited stay valid.
    for (int i = activeHostile.Count - 1; i >= 0; i--) {
      // Uses >=, so a vehicle exactly 525 away is removed.
      if (activeHostile[i].mTrans.position.Vector2xzManhattan(pos) >= removeDistance) {
        activeHostile[i].Despawn(false);
      }
    }

    if (!Performance.IsLowPhone) {
      for (int i = activeNonHostile.Count - 1; i >= 0; i--) {
        if (activeNonHostile[i].mTrans.position.Vector2xzManhattan(pos) >= removeDistance) {
          activeNonHostile[i].Despawn(false);
        }
      }

      for (int i = activeHelicopter.Count - 1; i >= 0; i--) {
        if (activeHelicopter[i].mTrans.position.Vector2xzManhattan(pos) >= removeDistance) {
          activeHelicopter[i].Despawn(false);
        }
      }

      for (int i = activeFighter.Count - 1; i >= 0; i--) {
        if (activeFighter[i].mTrans.position.Vector2xzManhattan(pos) >= removeDistance) {
          activeFighter[i].Despawn(false);
        }
      }

      for (int i = activeArmy.Count - 1; i >= 0; i--) {
        if (activeArmy[i].mTrans.position.Vector2xzManhattan(pos) >= removeDistance) {
          activeArmy[i].Despawn(false);
        }
      }
    }
  }

  IEnumerator<float> SmashyVehicleCoroutine(Vector3 pos, float distance) {
    // Flattens the centre to ground level before the overlap test.
    pos.y = 0;
    Collider[] tmpVehicle = Physics.OverlapSphere(pos, distance, Vehicle.livingLayerMask);
    Vehicle otherVehicle = null;
    // Handles one collider per frame, spreading the explosions out. A collider without a Vehicle
    // still costs a frame.
    for (int i = 0; i < tmpVehicle.Length; i++) {
      otherVehicle = tmpVehicle[i].GetComponent<Vehicle>();
      if (otherVehicle != null) {
        // Army units skip Explode and are only despawned.
        if (otherVehicle is Army) {
          otherVehicle.Despawn(true);
        } else {
          otherVehicle.Explode(true);
          otherVehicle.Despawn(true);
        }
      }
      yield return Timing.WaitForOneFrame;
    }
  }

  /// <summary>
  /// Returns the handle so callers can track the staggered destruction.
  /// </summary>
  public CoroutineHandle SmashyVehicle(Vector3 pos, float distance) {
    return Timing.RunCoroutine(SmashyVehicleCoroutine(pos, distance));
  }
}

/*
 * Streams a square grid of 150-unit tiles around the player, fills each tile with edge tags,
 * buildings and props spawned through BuildingPool, and places special buildings that can become
 * radar targets. Update checks once per maxTime, and when the player has left centerRect,
 * UpdateTile starts the LoadTile coroutine. LoadTile creates the missing tiles, then special and
 * common buildings, then unloads far tiles, spreading the work over frames. Tile creation runs
 * CheckTile, CheckBuilding/PatchBuilding and GenTile in that order, sharing the tileTag and
 * buildingTag scratch fields so that each new tile agrees with the neighbours already in tileDict.
 * Specials sit on the corner shared by four tiles and are listed in activeSpecDict, from which
 * GenTarget picks the next target for endless or stage mode.
 */
using UnityEngine;
using MovementEffects;
using System.Collections.Generic;

/// <summary>
/// Only one LoadTile runs at a time: IsUpdating is set before it starts and cleared at its end, and
/// UpdateTile starts no load while it is set.
/// </summary>
public class TileManager : Singleton<TileManager>
{
    const int tileTypeNum = 5;
    const int buildingTypeNum = 4;
    /// <summary>
    /// Tile index (x, y) maps to world position (x * 150, 0, y * 150), and the corner used by
    /// specials maps to ((x + 0.5) * 150, 0, (y + 0.5) * 150).
    /// </summary>
    public const float tileSize = 150f;
    /// <summary>
    /// Four quadrants per tile and four rotation steps of 90 degrees; PatchBuilding also treats
    /// reaching this count as every quadrant having a faction.
    /// </summary>
    const int rotSize = 4;
    const float regionMinOffset = 37.5f;
    const float regionMaxOffset = 47.5f;
    /// <summary>
    /// Half of tileSize; GenComBuilding adds it on x and z to reach the tile's +x +z corner.
    /// </summary>
    const float tileHalfOffset = 75f;
    const float deltaDistance = 150f;

    /// <summary>
    /// World xz area around the current tile center, tileUpdateDistance wide on each axis; once the
    /// player's position is outside it, UpdateTile starts a new load.
    /// </summary>
    Rect centerRect;
    /// <summary>
    /// Scratch edge tags written by CheckTile for the tile being created and passed to Tile.Init by
    /// GenTile; each true side adds one to the tile type.
    /// </summary>
    Quad<bool> tileTag;
    /// <summary>
    /// Scratch faction per quadrant for the tile being created, -1 while unset; filled by
    /// CheckBuilding and PatchBuilding, then handed to Tile.Init.
    /// </summary>
    Quad<int> buildingTag;
    float tileOffset;
    float tileUpdateDistance;
    /// <summary>
    /// Tiles whose Manhattan distance from the new center exceeds this are unloaded; Start sets it
    /// to 2 * tileRange + 1.
    /// </summary>
    int removeDistance;

    /// <summary>
    /// Indexed by tile type 0..4, the number of true edge tags that CheckTile settles on.
    /// </summary>
    public Transform[] tilePrefab;
    /// <summary>
    /// Each faction's prefabs; Start stores every array's length in numBuildingPrefab, and
    /// GenComBuilding picks one at random per quadrant.
    /// </summary>
    public Transform[] gaolouPrefab;
    public Transform[] gongyuPrefab;
    public Transform[] bieshuPrefab;
    public Transform[] shangchangPrefab;
    /// <summary>
    /// Indexed by special ID, the same index used by specBuildingType and activeSpecDict; its
    /// length becomes specCount.
    /// </summary>
    public Transform[] specPrefab;

    /// <summary>
    /// Loaded from Resources in Start only when Performance.IsLowPhone is false, so each use of
    /// them sits behind that same check.
    /// </summary>
    Transform[] lawnPrefab;
    Transform[] debrisPrefab;
    Transform[] ornamentPrefab;
    /// <summary>
    /// One turret instance created in Start (not on low phones), kept inactive and moved onto the
    /// current target by SpawnTurret.
    /// </summary>
    Transform turretTrans;
    GameObject turretGo;
    BuildingPool buildingManager;
    float countTime;
    /// <summary>
    /// True while LoadTile or ResetData is removing tiles; GenTarget returns false for that time.
    /// </summary>
    bool isUnloading;
    /// <summary>
    /// Half-width of the loaded square in tiles: 3 gives 7 by 7 tiles, 2 on low phones gives 5 by
    /// 5.
    /// </summary>
    int tileRange = 3;
    /// <summary>
    /// Every loaded tile, keyed by its integer grid index stored as a Vector2.
    /// </summary>
    Dictionary<Vector2, Tile> tileDict = new Dictionary<Vector2, Tile>();

    /// <summary>
    /// Block number of each quadrant, indexed [tileType, rotation / 90]; quadrants with the same
    /// number form one block and PatchBuilding gives them one faction. For type 1 at rotation 0,
    /// {0, 0, 1, 1} joins quadrants 0 and 1, and 2 and 3. Types 0 and 4 fill only the rotation-0
    /// entry because GetTileRotation returns 0 for them.
    /// </summary>
    int[,][] buildingTagNode = new int[,][]
    {
        { new int[4], new int[0], new int[0], new int[0] },
        { new int[] { 0, 0, 1, 1 }, new int[] { 0, 1, 1, 0 }, new int[] { 0, 0, 1, 1 }, new int[] { 0, 1, 1, 0 } },
        { new int[] { 0, 1, 1, 1 }, new int[] { 0, 0, 0, 1 }, new int[] { 0, 0, 1, 0 }, new int[] { 0, 1, 0, 0 } },
        { new int[] { 0, 1, 2, 2 }, new int[] { 0, 1, 1, 2 }, new int[] { 0, 0, 1, 2 }, new int[] { 0, 1, 2, 0 } },
        { new int[] { 0, 1, 2, 3 }, new int[0], new int[0], new int[0] },
    };

    /// <summary>
    /// Offset of each quadrant's building from the tile center, indexed like buildingTagNode. In
    /// the type 0 row quadrant 0 lies at +x -z, 1 at +x +z, 2 at -x +z and 3 at -x -z; the corners
    /// GenSpecBuilding clears follow this order.
    /// </summary>
    Vector3[,][] regionOffsetNode = new Vector3[,][]
    {
        {
            new Vector3[] { new Vector3(37.5f, 0f, -37.5f), new Vector3(37.5f, 0f, 37.5f), new Vector3(-37.5f, 0f, 37.5f), new Vector3(-37.5f, 0f, -37.5f) },
            new Vector3[0], new Vector3[0], new Vector3[0]
        },
        {
            new Vector3[] { new Vector3(47.5f, 0f, -37.5f), new Vector3(47.5f, 0f, 37.5f), new Vector3(-47.5f, 0f, 37.5f), new Vector3(-47.5f, 0f, -37.5f) },
            new Vector3[] { new Vector3(37.5f, 0f, -47.5f), new Vector3(37.5f, 0f, 47.5f), new Vector3(-37.5f, 0f, 47.5f), new Vector3(-37.5f, 0f, -47.5f) },
            new Vector3[] { new Vector3(47.5f, 0f, -37.5f), new Vector3(47.5f, 0f, 37.5f), new Vector3(-47.5f, 0f, 37.5f), new Vector3(-47.5f, 0f, -37.5f) },
            new Vector3[] { new Vector3(37.5f, 0f, -47.5f), new Vector3(37.5f, 0f, 47.5f), new Vector3(-37.5f, 0f, 47.5f), new Vector3(-37.5f, 0f, -47.5f) }
        },
        {
            new Vector3[] { new Vector3(47.5f, 0f, -47.5f), new Vector3(27.5f, 0f, 47.5f), new Vector3(-47.5f, 0f, 47.5f), new Vector3(-47.5f, 0f, -27.5f) },
            new Vector3[] { new Vector3(47.5f, 0f, -27.5f), new Vector3(47.5f, 0f, 47.5f), new Vector3(-27.5f, 0f, 47.5f), new Vector3(-47.5f, 0f, -47.5f) },
            new Vector3[] { new Vector3(47.5f, 0f, -47.5f), new Vector3(47.5f, 0f, 27.5f), new Vector3(-47.5f, 0f, 47.5f), new Vector3(-27.5f, 0f, -47.5f) },
            new Vector3[] { new Vector3(27.5f, 0f, -47.5f), new Vector3(47.5f, 0f, 47.5f), new Vector3(-47.5f, 0f, 27.5f), new Vector3(-47.5f, 0f, -47.5f) }
        },
        {
            new Vector3[] { new Vector3(47.5f, 0f, -47.5f), new Vector3(47.5f, 0f, 47.5f), new Vector3(-47.5f, 0f, 37.5f), new Vector3(-47.5f, 0f, -37.5f) },
            new Vector3[] { new Vector3(47.5f, 0f, -47.5f), new Vector3(37.5f, 0f, 47.5f), new Vector3(-37.5f, 0f, 47.5f), new Vector3(-47.5f, 0f, -47.5f) },
            new Vector3[] { new Vector3(47.5f, 0f, -37.5f), new Vector3(47.5f, 0f, 37.5f), new Vector3(-47.5f, 0f, 47.5f), new Vector3(-47.5f, 0f, -47.5f) },
            new Vector3[] { new Vector3(37.5f, 0f, -47.5f), new Vector3(47.5f, 0f, 47.5f), new Vector3(-47.5f, 0f, 47.5f), new Vector3(-37.5f, 0f, -47.5f) }
        },
        {
            new Vector3[] { new Vector3(47.5f, 0f, -47.5f), new Vector3(47.5f, 0f, 47.5f), new Vector3(-47.5f, 0f, 47.5f), new Vector3(-47.5f, 0f, -47.5f) },
            new Vector3[0], new Vector3[0], new Vector3[0]
        },
    };

    /// <summary>
    /// Lawn prefab index (x) and yaw in degrees (y) per quadrant, indexed like buildingTagNode;
    /// read only for Radiation and Nuclear quadrants off low phones.
    /// </summary>
    IntPoint[,][] grassArray = new IntPoint[,][]
    {
        {
            new IntPoint[] { new IntPoint(2, 0), new IntPoint(2, 0), new IntPoint(2, 0), new IntPoint(2, 0) },
            new IntPoint[0], new IntPoint[0], new IntPoint[0]
        },
        {
            new IntPoint[] { new IntPoint(1, 90), new IntPoint(1, 90), new IntPoint(1, 90), new IntPoint(1, 90) },
            new IntPoint[] { new IntPoint(1, 0), new IntPoint(1, 0), new IntPoint(1, 0), new IntPoint(1, 0) },
            new IntPoint[] { new IntPoint(1, 90), new IntPoint(1, 90), new IntPoint(1, 90), new IntPoint(1, 90) },
            new IntPoint[] { new IntPoint(1, 0), new IntPoint(1, 0), new IntPoint(1, 0), new IntPoint(3, 0) }
        },
        {
            new IntPoint[] { IntPoint.Zero, new IntPoint(3, 0), IntPoint.Zero, new IntPoint(3, 90) },
            new IntPoint[] { new IntPoint(3, 90), IntPoint.Zero, new IntPoint(3, 0), IntPoint.Zero },
            new IntPoint[] { IntPoint.Zero, new IntPoint(3, 90), IntPoint.Zero, new IntPoint(3, 0) },
            new IntPoint[] { new IntPoint(3, 0), IntPoint.Zero, new IntPoint(3, 90), IntPoint.Zero }
        },
        {
            new IntPoint[] { IntPoint.Zero, IntPoint.Zero, new IntPoint(1, 90), new IntPoint(1, 90) },
            new IntPoint[] { IntPoint.Zero, new IntPoint(1, 0), new IntPoint(1, 0), IntPoint.Zero },
            new IntPoint[] { new IntPoint(1, 90), new IntPoint(1, 90), IntPoint.Zero, IntPoint.Zero },
            new IntPoint[] { new IntPoint(1, 0), IntPoint.Zero, IntPoint.Zero, new IntPoint(1, 0) }
        },
        {
            new IntPoint[] { IntPoint.Zero, IntPoint.Zero, IntPoint.Zero, IntPoint.Zero },
            new IntPoint[0], new IntPoint[0], new IntPoint[0]
        },
    };

    /// <summary>
    /// Fire plug offset per [tileType, rotation / 90]; a coordinate of 75 puts it on the tile edge.
    /// Type 0 never gets a fire plug, so its zero row is not read.
    /// </summary>
    Vector3[,] firePlugNode = new Vector3[,]
    {
        { Vector3.zero, Vector3.zero, Vector3.zero, Vector3.zero },
        { new Vector3(18.5f, 0f, 75f), new Vector3(75f, 0f, 18.5f), new Vector3(-18.5f, 0f, -75f), new Vector3(-75f, 0f, 18.5f) },
        { new Vector3(75f, 0f, 18.5f), new Vector3(18.5f, 0f, -75f), new Vector3(-75f, 0f, -18.5f), new Vector3(-18.5f, 0f, 75f) },
        { new Vector3(75f, 0f, 18.5f), new Vector3(18.5f, 0f, -75f), new Vector3(-75f, 0f, -18.5f), new Vector3(-18.5f, 0f, 75f) },
        { new Vector3(75f, 0f, 18.5f), Vector3.zero, Vector3.zero, Vector3.zero },
    };

    /// <summary>
    /// Trash offset per [tileType, rotation / 90]; spawned for every type, and for types 0 and 4
    /// only the rotation-0 entry is reached.
    /// </summary>
    Vector3[,] trashNode = new Vector3[,]
    {
        { new Vector3(75f, 0f, 47.5f), Vector3.zero, Vector3.zero, Vector3.zero },
        { new Vector3(75f, 0f, 47.5f), new Vector3(47.5f, 0f, -75f), new Vector3(-75f, 0f, -47.5f), new Vector3(-47.5f, 0f, 75f) },
        { new Vector3(-47.5f, 0f, -75f), new Vector3(-47.5f, 0f, 75f), new Vector3(75f, 0f, 47.5f), new Vector3(75f, 0f, -47.5f) },
        { new Vector3(-47.5f, 0f, -75f), new Vector3(-47.5f, 0f, 75f), new Vector3(75f, 0f, 47.5f), new Vector3(75f, 0f, -47.5f) },
        { new Vector3(47.5f, 0f, -75f), Vector3.zero, Vector3.zero, Vector3.zero },
    };

    /// <summary>
    /// Bench offset per [tileType, rotation / 90]; type 4 never gets a bench, and the bench yaw is
    /// the tile rotation minus 90 degrees.
    /// </summary>
    Vector3[,] benchNode = new Vector3[,]
    {
        { new Vector3(-47.5f, 0f, 0f), Vector3.zero, Vector3.zero, Vector3.zero },
        { new Vector3(-47.5f, 0f, 0f), new Vector3(0f, 0f, 47.5f), new Vector3(47.5f, 0f, 0f), new Vector3(0f, 0f, -47.5f) },
        { new Vector3(-47.5f, 0f, 0f), new Vector3(0f, 0f, 47.5f), new Vector3(47.5f, 0f, 0f), new Vector3(0f, 0f, -47.5f) },
        { new Vector3(-47.5f, 0f, 0f), new Vector3(0f, 0f, 47.5f), new Vector3(47.5f, 0f, 0f), new Vector3(0f, 0f, -47.5f) },
        { Vector3.zero, Vector3.zero, Vector3.zero, Vector3.zero },
    };

    /// <summary>
    /// Chance that a qualifying corner gets the next special from specPrefab rather than the
    /// faction-3 fallback.
    /// </summary>
    float specProbability = 0.8f;
    /// <summary>
    /// Whether special IDs 0 and 13 are already placed; each is placed once until Init clears the
    /// flags.
    /// </summary>
    bool[] isUltimateGenerated = new bool[2];
    string[] lawnName = new string[] { "Lawn0", "Lawn1", "Lawn2", "Lawn3" };
    string[] debrisName = new string[] { "feixu1", "feixu2", "feixu3", "feixu4" };
    string[] ornamentName = new string[] { "Orna1", "Orna2", "xiaofangshuan", "Orna4", "Orna5" };
    /// <summary>
    /// Prefab count per faction, used as the exclusive upper bound of Random.Range.
    /// </summary>
    int[] numBuildingPrefab = new int[4];
    /// <summary>
    /// Seconds between UpdateTile checks in Update, and also the lifetime of DrawRect's lines.
    /// </summary>
    float maxTime = 1f;
    /// <summary>
    /// Keys gathered while enumerating tileDict and removed only afterwards, so the dictionary is
    /// not changed during enumeration.
    /// </summary>
    List<Vector2> rem = new List<Vector2>();
    /// <summary>
    /// Anchor tile index to special ID for placed specials that can still become targets; IDs 7 and
    /// 9 are never added, and GenTarget removes an entry once it becomes the target.
    /// </summary>
    Dictionary<Vector2, int> activeSpecDict = new Dictionary<Vector2, int>();
    /// <summary>
    /// Minimum Vector2xzManhattan distance from the player for a special to be chosen as target;
    /// Start sets 300, or 225 on low phones.
    /// </summary>
    float targetOffset = 2f;
    /// <summary>
    /// Per side, whether CheckTile took the tag from a loaded neighbour; PatchTile changes only
    /// sides not fixed this way.
    /// </summary>
    bool[] tagFlag = new bool[4];
    /// <summary>
    /// Per quadrant, whether buildingTag already has a faction in the current CheckBuilding run.
    /// </summary>
    bool[] colorFlag = new bool[4];
    /// <summary>
    /// Factions already used by the tile during PatchBuilding; only the first existNum entries are
    /// read.
    /// </summary>
    int[] existType = new int[] { -1, -1, -1, -1 };
    /// <summary>
    /// Factions newly picked by PatchBuilding for quadrants that no neighbour decided.
    /// </summary>
    int[] randomType = new int[4];

    /// <summary>
    /// True from the start of a load until LoadTile reaches its end; UpdateTile waits on it.
    /// </summary>
    public bool IsUpdating { get; private set; }

    /// <summary>
    /// Timing component on this GameObject, fetched in Start, that runs and kills LoadTile.
    /// </summary>
    public MovementEffects.Timing TileCoroutineManager { get; private set; }

    /// <summary>
    /// Coroutine for one update around tileCenter, in three passes: create every missing tile of
    /// the (2 * tileRange + 1) square, place special and common buildings, then unload far tiles
    /// unless this is the first run after Init. The first pass must finish before the second
    /// because GenSpecBuilding reads the tiles at +1 on x and y, and GenComBuilding reads
    /// neighbours' isSpec.
    /// </summary>
    IEnumerator<float> LoadTile(Vector2 tileCenter, Vector2 movementDirection)
    {
        // An axis with negative movement scans from its other side; with components of -1, 0 or 1
        // the covered square stays the same. Example: movementDirection (-1, 0) gives dir (-1, 1),
        // so i = -3 visits tileCenter.x + 3 first.
        Vector2 dir = Vector2.one;
        if (Mathf.Abs(movementDirection.x) > 0.1f)
        {
            dir.x = movementDirection.x;
        }
        if (Mathf.Abs(movementDirection.y) > 0.1f)
        {
            dir.y = movementDirection.y;
        }
        Vector2 curTile;
        for (int j = -tileRange; j <= tileRange; j++)
        {
            for (int i = -tileRange; i <= tileRange; i++)
            {
                curTile = new Vector2(tileCenter.x + i * dir.x, tileCenter.y + j * dir.y);
                if (!tileDict.ContainsKey(curTile))
                {
                    CreateTile(curTile);
                }
            }
            // One frame per row of tiles created.
            yield return Timing.WaitForOneFrame;
        }
        for (int j = -tileRange; j <= tileRange; j++)
        {
            for (int i = -tileRange; i <= tileRange; i++)
            {
                curTile = new Vector2(tileCenter.x + i * dir.x, tileCenter.y + j * dir.y);
                if (tileDict.ContainsKey(curTile))
                {
                    // Tiles without a special are tried again on every load, since a neighbour
                    // that was missing before may now exist and the roll is repeated.
                    if (!tileDict[curTile].isSpec)
                    {
                        GenSpecBuilding(curTile);
                    }
                    // isInitBuilding keeps tiles kept from an earlier load from getting their
                    // buildings twice; a frame is yielded only after a tile that did get
                    // buildings.
                    if (!tileDict[curTile].isInitBuilding)
                    {
                        GenComBuilding(curTile);
                        tileDict[curTile].isInitBuilding = true;
                        yield return Timing.WaitForOneFrame;
                    }
                }
            }
        }

        // The first load after Init has nothing far to unload and only sets IsInit.
        if (IsInit)
        {
            isUnloading = true;
            rem.Clear();
            foreach (var item in tileDict)
            {
                curTile = item.Key;
                // With tileRange 3 the limit is 7, so a tile at (8, 0) tiles from the new center
                // is unloaded and one at (4, 3) is kept.
                if (Extensions.Manhattan(curTile, tileCenter) > removeDistance)
                {
                    rem.Add(curTile);
                    for (int idx = 0; idx < 4; idx++)
                    {
                        UnloadBuilding(curTile, idx);
                    }
                    buildingManager.Despawn(tileDict[curTile].mTrans);
                    // Yields one frame per unloaded tile while tileDict is still being enumerated,
                    // so the dictionary must stay unchanged until the loop ends; the removal below
                    // waits for that.
                    yield return Timing.WaitForOneFrame;
                }
            }
            // RemoveSpecBuilding clears any target or radar notice tied to the tile before its
            // entry is dropped.
            for (int i = 0; i < rem.Count; i++)
            {
                RemoveSpecBuilding(rem[i]);
                tileDict.Remove(rem[i]);
            }
            isUnloading = false;
        }
        else
        {
            IsInit = true;
        }

        // Lets UpdateTile start the next load.
        IsUpdating = false;
    }

    /// <summary>
    /// Returns true only when the tile is loaded and the quadrant held a building; debris, grass
    /// and props stay, unlike UnloadBuilding.
    /// </summary>
    public bool DespawnBuildingOnly(Vector2 key, int index)
    {
        if (tileDict.ContainsKey(key)
            && tileDict[key].buildingTrans[index] != null)
        {
            buildingManager.Despawn(tileDict[key].buildingTrans[index]);
            tileDict[key].buildingTrans[index] = null;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Despawns one quadrant's building and, off low phones, that quadrant's debris, grass and tree
    /// plus the tile-wide fire plug, trash and bench. The tile-wide props go on the first call for
    /// any index, so GenSpecBuilding also removes them from all four tiles around its corner. The
    /// key must be in tileDict.
    /// </summary>
    void UnloadBuilding(Vector2 key, int index)
    {
        if (tileDict[key].buildingTrans[index] != null)
        {
            buildingManager.Despawn(tileDict[key].buildingTrans[index]);
            tileDict[key].buildingTrans[index] = null;
        }
        if (!Performance.IsLowPhone)
        {
            if (tileDict[key].debrisTrans[index] != null)
            {
                buildingManager.Despawn(tileDict[key].debrisTrans[index]);
                tileDict[key].debrisTrans[index] = null;
            }
            if (tileDict[key].grassTrans[index] != null)
            {
                buildingManager.Despawn(tileDict[key].grassTrans[index]);
                tileDict[key].grassTrans[index] = null;
                // The tree is looked at only when grass exists, because GenComBuilding spawns the
                // two together.
                if (tileDict[key].treeTrans[index] != null)
                {
                    buildingManager.Despawn(tileDict[key].treeTrans[index]);
                    tileDict[key].treeTrans[index] = null;
                }
            }
            if (tileDict[key].firePlugTrans != null)
            {
                buildingManager.Despawn(tileDict[key].firePlugTrans);
                tileDict[key].firePlugTrans = null;
            }
            if (tileDict[key].trashTrans != null)
            {
                buildingManager.Despawn(tileDict[key].trashTrans);
                tileDict[key].trashTrans = null;
            }
            if (tileDict[key].benchTrans != null)
            {
                buildingManager.Despawn(tileDict[key].benchTrans);
                tileDict[key].benchTrans = null;
            }
        }
    }

    /// <summary>
    /// Draws centerRect in red at height 2, each line lasting maxTime seconds.
    /// </summary>
    void DrawRect()
    {
        Debug.DrawLine(new Vector3(centerRect.xMin, 2f, centerRect.yMin), new Vector3(centerRect.xMin, 2f, centerRect.yMax), Color.red, maxTime);
        Debug.DrawLine(new Vector3(centerRect.xMin, 2f, centerRect.yMax), new Vector3(centerRect.xMax, 2f, centerRect.yMax), Color.red, maxTime);
        Debug.DrawLine(new Vector3(centerRect.xMax, 2f, centerRect.yMax), new Vector3(centerRect.xMax, 2f, centerRect.yMin), Color.red, maxTime);
        Debug.DrawLine(new Vector3(centerRect.xMax, 2f, centerRect.yMin), new Vector3(centerRect.xMin, 2f, centerRect.yMin), Color.red, maxTime);
    }
    /// <summary>
    /// Reads the pool and prefab counts, sets the tile range and derived distances for the device
    /// class, and only then lets Init start the first load.
    /// </summary>
    void Start()
    {
        TileCoroutineManager = GetComponent<MovementEffects.Timing>();

        buildingManager = BuildingPool.Instance;

        // Each faction's count comes from the array GenComBuilding uses for it: Radiation from
        // gongyuPrefab, Nuclear from bieshuPrefab, Goverment from shangchangPrefab.
        numBuildingPrefab[(int)Faction.GaoLou] = gaolouPrefab.Length;
        numBuildingPrefab[(int)Faction.Radiation] = gongyuPrefab.Length;
        numBuildingPrefab[(int)Faction.Nuclear] = bieshuPrefab.Length;
        numBuildingPrefab[(int)Faction.Goverment] = shangchangPrefab.Length;

        if (Performance.IsLowPhone)
        {
            // Low phone: tileRange 2 gives removeDistance 5, tileOffset 150 and tileUpdateDistance
            // 225, and no lawn, debris, ornament or turret resources are loaded.
            tileRange = 2;
            removeDistance = 2 * tileRange + 1;
            tileOffset = tileRange * tileSize / 2;
            tileUpdateDistance = (tileRange - 0.5f) * tileSize;
            targetOffset = 225f;
        }
        else
        {
            // tileRange 3 gives removeDistance 7, tileOffset 225 and tileUpdateDistance (3 - 0.5)
            // * 150 = 375.
            tileRange = 3;
            removeDistance = 2 * tileRange + 1;
            tileOffset = tileRange * tileSize / 2;
            tileUpdateDistance = (tileRange - 0.5f) * tileSize;
            targetOffset = 300f;
            lawnPrefab = new Transform[rotSize];
            GameObject go;
            for (int i = 0; i < rotSize; i++)
            {
                go = Resources.Load("Lawn/" + lawnName[i]) as GameObject;
                lawnPrefab[i] = go.transform;
            }
            debrisPrefab = new Transform[rotSize];
            for (int i = 0; i < rotSize; i++)
            {
                go = Resources.Load("Debris/" + debrisName[i]) as GameObject;
                debrisPrefab[i] = go.transform;
            }
            ornamentPrefab = new Transform[5];
            for (int i = 0; i < 5; i++)
            {
                go = Resources.Load("Ornament/" + ornamentName[i]) as GameObject;
                ornamentPrefab[i] = go.transform;
            }
            // Created once and hidden; SpawnTurret and DespawnTurret only toggle and move it.
            turretGo = Object.Instantiate(Resources.Load("Npc/fangyu")) as GameObject;
            turretTrans = turretGo.transform;
            turretGo.SetActive(false);
        }
        // The corner given here is replaced when Init sets the center, so only the size lasts;
        // with 375 and center (0, 0) the rect spans -187.5 to 187.5 on both axes.
        centerRect = new Rect(-tileOffset, -tileOffset, tileUpdateDistance, tileUpdateDistance);
        // Must be set before Init, because GenSpecBuilding wraps specIndex against it.
        specCount = specPrefab.Length;
        Init();
    }

    /// <summary>
    /// Clears the special cycle and one-off flags and starts LoadTile at tile (0, 0); direction (0,
    /// 1) leaves both scan axes in their default order. With IsInit false, that load skips
    /// unloading and then sets IsInit.
    /// </summary>
    void Init()
    {
        IsInit = false;
        IsUpdating = true;
        countTime = 0f;
        specIndex = 0;
        isUltimateGenerated[0] = false;
        isUltimateGenerated[1] = false;
        Vector2 tileCenter = Vector2.zero;
        centerRect.center = tileCenter;
        TileCoroutineManager.RunCoroutineOnInstance(LoadTile(tileCenter, new Vector2(0, 1)));
    }

    void OnDisable()
    {
        // Stops any LoadTile running on this instance's Timing.
        TileCoroutineManager.KillCoroutinesOnInstance();
    }

    /// <summary>
    /// Unloads every tile, hides the turret, clears target candidates and radar data, then calls
    /// Init to rebuild around the origin. IsUpdating is set at once so UpdateTile starts no load
    /// during the reset.
    /// </summary>
    public void ResetData()
    {
        // A LoadTile still running would go on over the cleared tiles beside the new one.
        TileCoroutineManager.KillCoroutinesOnInstance();
        IsInit = false;
        IsUpdating = true;
        // Keeps GenTarget out while tiles are being removed.
        isUnloading = true;
        rem.Clear();
        foreach (var item in tileDict)
        {
            Vector2 curTile = item.Key;
            rem.Add(curTile);
            for (int idx = 0; idx < 4; idx++)
            {
                UnloadBuilding(curTile, idx);
            }
            buildingManager.Despawn(tileDict[curTile].mTrans);
        }
        for (int i = 0; i < rem.Count; i++)
        {
            tileDict.Remove(rem[i]);
        }
        if (!Performance.IsLowPhone)
        {
            // The turret exists only off low phones.
            DespawnTurret();
        }
        activeSpecDict.Clear();
        UIRadar.ResetData();

        isUnloading = false;
        Init();
    }

    /// <summary>
    /// Adds unpaused frame time and, once the total passes maxTime, resets it and runs the checks;
    /// with maxTime 1 that is about once per second of play.
    /// </summary>
    void Update()
    {
        if (!GameController.IsPaused)
        {
            countTime += Time.deltaTime;
            if (countTime > maxTime)
            {
                countTime = 0f;
                UpdateTile();
                // A new radar target is requested only while a round is played and none exists; in stage
                // mode, only while stage targets remain.
                if ((GameController.CurState == GameState.Playing) && !Singleton<UIRadar>.Instance.IsThereTarget)
                {
                    if (GameController.IsStageMode)
                    {
                        if (!Singleton<StageManager>.Instance.IsAllTargetFinished)
                        {
                            Singleton<UIRadar>.Instance.GenTarget();
                        }
                    }
                    else
                    {
                        Singleton<UIRadar>.Instance.GenTarget();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Starts a LoadTile when the player's xz position is outside centerRect and no load is
    /// running. GetMovementDirection must run before Centralize, because Centralize moves
    /// centerRect to the new center.
    /// </summary>
    void UpdateTile()
    {
        Vector2 curPos = Singleton<PlayerController>.Instance.character.position.ToVector2xz();
        if (!GameController.IsPaused && (!IsUpdating) && (!centerRect.Contains(curPos)))
        {
            IsUpdating = true;
            Vector2 movDir = GetMovementDirection(curPos);
            Vector2 tileCenter = Centralize(curPos);
            TileCoroutineManager.RunCoroutineOnInstance(LoadTile(tileCenter, movDir));
        }
    }

    /// <summary>
    /// Rounds each world coordinate up to a tile index and recenters centerRect on that tile.
    /// Example: (200, -10) gives (ceil 1.33, ceil -0.07) = (2, 0), and the rect center becomes
    /// (300, 0).
    /// </summary>
    Vector2 Centralize(Vector2 pos)
    {
        Vector2 result = new Vector2(Mathf.CeilToInt(pos.x / tileSize), Mathf.CeilToInt(pos.y / tileSize));
        centerRect.center = result * tileSize;
        return result;
    }

    /// <summary>
    /// Gives -1, 0 or 1 per axis from where the player is in centerRect. With the rect spanning
    /// -187.5 to 187.5, x = 200 is above xMax - 150 = 37.5 and gives 1, while y = 10 lies between
    /// -37.5 and 37.5 and gives 0.
    /// </summary>
    Vector2 GetMovementDirection(Vector2 pos)
    {
        Vector2 dir = Vector2.zero;

        if (pos.x < centerRect.xMin + tileSize)
        {
            dir.x = -1;
        }
        else if (pos.x > centerRect.xMax - tileSize)
        {
            dir.x = 1;
        }

        if (pos.y < centerRect.yMin + tileSize)
        {
            dir.y = -1;
        }
        else if (pos.y > centerRect.yMax - tileSize)
        {
            dir.y = 1;
        }
        return dir;
    }

    #region void CreateTile(Vector2 tileCenter)
    /// <summary>
    /// Order matters: CheckTile sets tileTag, type and rotation, CheckBuilding needs type and
    /// rotation to fill buildingTag, and GenTile reads both scratch fields when it registers the
    /// tile.
    /// </summary>
    void CreateTile(Vector2 tileCenter)
    {
        int type = 0;
        int rot = 0;
        CheckTile(tileCenter, ref type, ref rot);
        CheckBuilding(tileCenter, type, rot);
        GenTile(tileCenter, type, rot);
    }

    /// <summary>
    /// Takes each side's tag from the touching side of a loaded neighbour, or at random with a 60
    /// percent chance of true, and counts true sides as the type. Neighbours at -1 and +1 on y give
    /// the N and S tags. A single tag gets one to three more on free sides; two opposite tags
    /// become type 1; two adjacent tags get a third 70 percent of the time if a side is free.
    /// </summary>
    void CheckTile(Vector2 tileCenter, ref int type, ref int rotation)
    {
        // W
        Vector2 key = tileCenter + new Vector2(-1, 0);
        if (tileDict.ContainsKey(key))
        {
            // The west tag copies the west neighbour's y tag, so both tiles agree on their shared
            // edge.
            tileTag.w = tileDict[key].tileTag.y;
            tagFlag[(int)Buildings.West] = true;
        }
        else
        {
            tileTag.w = Random.value < 0.6f ? true : false;
            tagFlag[(int)Buildings.West] = false;
        }
        if (tileTag.w)
        {
            type++;
        }
        // N
        key = tileCenter + new Vector2(0, -1);
        if (tileDict.ContainsKey(key))
        {
            tileTag.x = tileDict[key].tileTag.z;
            tagFlag[(int)Buildings.North] = true;
        }
        else
        {
            tileTag.x = Random.value < 0.6f ? true : false;
            tagFlag[(int)Buildings.North] = false;
        }
        if (tileTag.x)
        {
            type++;
        }
        // E
        key = tileCenter + new Vector2(1, 0);
        if (tileDict.ContainsKey(key))
        {
            tileTag.y = tileDict[key].tileTag.w;
            tagFlag[(int)Buildings.East] = true;
        }
        else
        {
            tileTag.y = Random.value < 0.6f ? true : false;
            tagFlag[(int)Buildings.East] = false;
        }
        if (tileTag.y)
        {
            type++;
        }
        // S
        key = tileCenter + new Vector2(0, 1);
        if (tileDict.ContainsKey(key))
        {
            tileTag.z = tileDict[key].tileTag.x;
            tagFlag[(int)Buildings.South] = true;
        }
        else
        {
            tileTag.z = Random.value < 0.6f ? true : false;
            tagFlag[(int)Buildings.South] = false;
        }
        if (tileTag.z)
        {
            type++;
        }


        if (type == 1)
        {
            // Int Random.Range excludes the maximum, so 1 to 3 more sides. A type-1 tile that
            // gains exactly one side then also passes through the type-2 check below.
            int maxCount = Random.Range(1, 4);
            type = PatchTile(maxCount, type);
        }

        if (type == 2)
        {
            // Opposite sides: x and z both true, or both false so w and y are true; type 1 then
            // covers both axes and the rotation tells them apart.
            if (tileTag.x == tileTag.z)
            {
                type = 1;
            }
            else
            {
                // Random.Range(1, 2) is always 1, so 70 percent of adjacent pairs try for one more
                // side.
                int maxCount = Random.value < 0.7f ? Random.Range(1, 2) : 0;
                type = PatchTile(maxCount, type);
            }
        }

        rotation = GetTileRotation(type);
    }

    /// <summary>
    /// Turns up to maxCount sides true in index order 0..3, skipping sides fixed by a neighbour or
    /// already true, and returns the type plus the sides added. Example: type 1, maxCount 2, only
    /// index 3 free and false: one side is added and 2 is returned.
    /// </summary>
    int PatchTile(int maxCount, int tileType)
    {
        int count = 0;
        for (int i = 0; i < 4; i++)
        {
            if ((!tagFlag[i]) && (count < maxCount) && (!tileTag[i]))
            {
                tileTag[i] = true;
                tileType++;
                count++;
            }
        }
        return tileType;
    }

    /// <summary>
    /// Maps the tag pattern to a yaw in steps of 90. Type 1: 0 when x is true, else 90. Type 2: x
    /// with y gives 0, x with w 90, z with w 180, y with z 270. Type 3 goes by the missing side: x
    /// 270, y 180, z 90, w 0.
    /// </summary>
    int GetTileRotation(int tileType)
    {
        int rot = 0;
        if ((tileType == 0) || (tileType == 4))
        {
            return rot;
        }
        if (tileType == 1)
        {
            if (!tileTag.x)
            {
                rot = 90;
            }
            else
            {
                rot = 0;
            }
        }
        else if (tileType == 2)
        {
            if (tileTag.x)
            {
                if (tileTag.y)
                {
                    rot = 0;
                }
                else
                {
                    rot = 90;
                }
            }
            else
            {
                rot = tileTag.y ? 270 : 180;
            }
        }
        else
        {
            if (!tileTag.x)
            {
                rot = 270;
            }
            else if (!tileTag.y)
            {
                rot = 180;
            }
            else if (!tileTag.z)
            {
                rot = 90;
            }
            else
            {
                rot = 0;
            }
        }
        return rot;
    }

    /// <summary>
    /// Resets all quadrants to unset, then copies factions from the bordering quadrants of loaded
    /// neighbours so touching quadrants across a tile edge share a faction; a quadrant already set
    /// by an earlier neighbour is not overwritten. PatchBuilding fills the rest.
    /// </summary>
    void CheckBuilding(Vector2 tileCenter, int tileType, int rotation)
    {
        for (int i = 0; i < 4; i++)
        {
            colorFlag[i] = false;
            buildingTag[i] = -1;
        }

        Vector2 key = tileCenter + new Vector2(0, -1);
        if (tileDict.ContainsKey(key))
        {
            if (buildingTag[(int)Buildings.West] < 0)
            {
                buildingTag[(int)Buildings.West] = tileDict[key].buildingTag[(int)Buildings.South];
                colorFlag[(int)Buildings.West] = true;
            }
            if (buildingTag[(int)Buildings.North] < 0)
            {
                buildingTag[(int)Buildings.North] = tileDict[key].buildingTag[(int)Buildings.East];
                colorFlag[(int)Buildings.North] = true;
            }
        }
        key = tileCenter + new Vector2(-1, 0);
        if (tileDict.ContainsKey(key))
        {
            if (buildingTag[(int)Buildings.South] < 0)
            {
                buildingTag[(int)Buildings.South] = tileDict[key].buildingTag[(int)Buildings.East];
                colorFlag[(int)Buildings.South] = true;
            }
            if (buildingTag[(int)Buildings.West] < 0)
            {
                buildingTag[(int)Buildings.West] = tileDict[key].buildingTag[(int)Buildings.North];
                colorFlag[(int)Buildings.West] = true;
            }
        }
        key = tileCenter + new Vector2(1, 0);
        if (tileDict.ContainsKey(key))
        {
            if (buildingTag[(int)Buildings.North] < 0)
            {
                buildingTag[(int)Buildings.North] = tileDict[key].buildingTag[(int)Buildings.West];
                colorFlag[(int)Buildings.North] = true;
            }
            if (buildingTag[(int)Buildings.East] < 0)
            {
                buildingTag[(int)Buildings.East] = tileDict[key].buildingTag[(int)Buildings.South];
                colorFlag[(int)Buildings.East] = true;
            }
        }
        key = tileCenter + new Vector2(0, 1);
        if (tileDict.ContainsKey(key))
        {
            if (buildingTag[(int)Buildings.East] < 0)
            {
                buildingTag[(int)Buildings.East] = tileDict[key].buildingTag[(int)Buildings.North];
                colorFlag[(int)Buildings.East] = true;
            }
            if (buildingTag[(int)Buildings.South] < 0)
            {
                buildingTag[(int)Buildings.South] = tileDict[key].buildingTag[(int)Buildings.West];
                colorFlag[(int)Buildings.South] = true;
            }
        }

        PatchBuilding(tileCenter, tileType, rotation);
    }

    /// <summary>
    /// Gives every quadrant a faction so that quadrants of one block match, using at most
    /// existTypeNum factions: 1 for type 0, 2 for type 1, and the type itself for 2 to 4. Neighbour
    /// factions spread through their blocks first; new ones are the lowest of 0..3 not yet used.
    /// Example: type 4 with no neighbours gets 0, 1, 2 and 3; type 0 gets 0 everywhere.
    /// </summary>
    void PatchBuilding(Vector2 tileCenter, int tileType, int rotation)
    {
        int existTypeNum = 0;
        if (tileType < 2)
        {
            existTypeNum = tileType + 1;
        }
        else
        {
            existTypeNum = tileType;
        }
        int coloredNum = 0;
        int rotType = rotation / 90;
        int existNum = 0;
        for (int i = 0; i < 4; i++)
        {
            if (colorFlag[i])
            {
                coloredNum++;
                // Reaching the fourth set quadrant means all are set; the loop stops before
                // recording it in existType, which is not read afterwards.
                if (coloredNum == rotSize)
                {
                    break;
                }
                bool isExist = true;
                for (int j = 0; j < existNum; j++)
                {
                    if (buildingTag[i] == existType[j])
                    {
                        isExist = false;
                        break;
                    }
                }
                if (isExist)
                {
                    existType[existNum++] = buildingTag[i];
                }
                for (int j = 0; j < 4; j++)
                {
                    // Spreads this quadrant's faction to the other unset quadrants of its block.
                    if (j != i && !colorFlag[j] && buildingTagNode[tileType, rotType][j] == buildingTagNode[tileType, rotType][i])
                    {
                        buildingTag[j] = buildingTag[i];
                        colorFlag[j] = true;
                        // Quadrants after i are counted when the outer loop reaches them with
                        // colorFlag now true; only earlier ones are counted here.
                        if (j < i)
                        {
                            coloredNum++;
                            if (coloredNum == rotSize)
                            {
                                break;
                            }
                        }
                    }
                }
            }
        }
        int randomIndex = 0;
        if (coloredNum < rotSize)
        {
            // New factions are picked only while fewer than existTypeNum are in use, in rising
            // order from 0.
            if (existNum < existTypeNum)
            {
                for (int i = 0; i < rotSize; i++)
                {
                    bool isExist = true;
                    for (int j = 0; j < existNum; j++)
                    {
                        if (i == existType[j])
                        {
                            isExist = false;
                            break;
                        }
                    }
                    if (isExist)
                    {
                        existType[existNum++] = i;
                        randomType[randomIndex++] = i;
                        if (existNum == existTypeNum)
                        {
                            break;
                        }
                    }
                }
            }
            randomIndex = 0;
            for (int i = 0; i < rotSize; i++)
            {
                if (!colorFlag[i])
                {
                    buildingTag[i] = randomType[randomIndex++];
                    colorFlag[i] = true;
                    coloredNum++;

                    for (int j = 0; j < rotSize; j++)
                    {
                        if (j != i && buildingTagNode[tileType, rotType][j] == buildingTagNode[tileType, rotType][i])
                        {
                            buildingTag[j] = buildingTag[i];
                            colorFlag[j] = true;
                            coloredNum++;
                            if (coloredNum == rotSize)
                            {
                                break;
                            }
                        }
                    }
                }
                if (coloredNum == rotSize)
                {
                    break;
                }
            }
        }
        if (coloredNum < rotSize)
        {
            Debug.LogWarning("building init error===coloredNum= " + coloredNum);
        }
    }

    /// <summary>
    /// Spawns the prefab for the tile type at its grid position and yaw, passes the scratch tags to
    /// Tile.Init, then registers the tile. Dictionary.Add throws on a duplicate key, so LoadTile
    /// checks ContainsKey first.
    /// </summary>
    void GenTile(Vector2 tileCenter, int tileType, int rotation)
    {
        Vector3 pos = new Vector3(tileCenter.x * tileSize, 0, tileCenter.y * tileSize);
        Transform trans = buildingManager.Spawn(tilePrefab[tileType], pos, Quaternion.Euler(0f, rotation, 0f));
        Tile tile = trans.GetComponent<Tile>();
        tile.Init(tileType, rotation, pos, tileTag, buildingTag);
        tileDict.Add(tileCenter, tile);
    }

    /// <summary>
    /// Places a special if the tile has none, then the common buildings, in one call: the steps
    /// LoadTile's second pass spreads over frames.
    /// </summary>
    void GenSpecAndComBuilding(Vector2 tileCenter)
    {
        if (!tileDict[tileCenter].isSpec)
        {
            GenSpecBuilding(tileCenter);
        }
        GenComBuilding(tileCenter);
        tileDict[tileCenter].isInitBuilding = true;
    }

    /// <summary>
    /// Tries to place a special on the corner shared by this tile and the tiles at +1 on x, on y
    /// and on both. All four must be loaded, and the quadrant each turns to the corner must hold
    /// one shared faction. Then 80 percent of the time the next special in specPrefab is placed;
    /// otherwise a faction-3 corner gets a random shangchang prefab and any other gets nothing.
    /// </summary>
    void GenSpecBuilding(Vector2 tileCenter)
    {
        // Tile i is the one whose quadrant i faces the corner.
        Vector2[] corners = new Vector2[] {
            new Vector2(tileCenter.x, tileCenter.y+1),
            tileCenter,
            new Vector2(tileCenter.x+1, tileCenter.y),
            new Vector2(tileCenter.x+1, tileCenter.y+1),
        };
        int colorType = -1;
        int cur = 0;
        Quad<int> tag;
        if (tileDict.ContainsKey(corners[0]))
        {
            tag = tileDict[corners[0]].buildingTag;
            // The first tile's corner quadrant must differ from both its quadrants 3 and 1, or no
            // special is placed.
            if (tag[0] == tag[3] || tag[0] == tag[1])
            {
                return;
            }
            colorType = tag[0];
            cur = 1;
        }
        // cur counts tiles passed in order; each later tile's corner quadrant must equal colorType
        // and differ from its quadrant cur - 1. If tile 0 is missing, colorType stays -1, which a
        // fully patched quadrant never holds, so the loop stops at once.
        while (cur < 4)
        {
            if (tileDict.ContainsKey(corners[cur]))
            {
                tag = tileDict[corners[cur]].buildingTag;
                if (tag[cur] == colorType && tileDict[corners[cur]].buildingTag[cur - 1] != colorType)
                {
                    cur++;
                }
                else
                {
                    break;
                }
            }
            else
            {
                break;
            }
        }
        //4 color patched
        bool isUltimate = false;
        Transform trans;
        if (cur >= 4)
        {
            if (Random.value < specProbability)
            {
                isUltimate = true;
                tileDict[tileCenter].isSpec = true;
                // IDs 0 and 13 are placed once per run; when that one is already out, specIndex
                // moves on by one, wrapping at specCount.
                if (specIndex == 0)
                {
                    if (!isUltimateGenerated[0])
                    {
                        isUltimateGenerated[0] = true;
                    }
                    else
                    {
                        specIndex++;
                        if (specIndex >= specCount)
                        {
                            specIndex = 0;
                        }
                    }
                }
                else
                {
                    if (specIndex == 13)
                    {
                        if (!isUltimateGenerated[1])
                        {
                            isUltimateGenerated[1] = true;
                        }
                        else
                        {
                            specIndex++;
                            if (specIndex >= specCount)
                            {
                                specIndex = 0;
                            }
                        }
                    }
                }

                trans = specPrefab[specIndex];
                // IDs 7 and 9 are placed but never become target candidates.
                if (specIndex != 7 && specIndex != 9)
                {
                    activeSpecDict.Add(tileCenter, specIndex);
                }
            }
            else
            {
                if (colorType == 3)
                {
                    tileDict[tileCenter].isSpec = true;
                    int index = Random.Range(0, numBuildingPrefab[(int)Faction.Goverment]);
                    trans = shangchangPrefab[index];
                }
                else
                {
                    return;
                }
            }


            // Clears each tile's corner quadrant and flags it, so GenComBuilding leaves it empty.
            for (int i = 0; i < 4; i++)
            {
                UnloadBuilding(corners[i], i);
                tileDict[corners[i]].isBuilding[i] = true;
            }
            Vector3 pos = new Vector3((tileCenter.x + 0.5f) * tileSize, 0, (tileCenter.y + 0.5f) * tileSize);
            Transform bTrans = buildingManager.Spawn(trans, pos + new Vector3(0f, 0.5f, 0f));
            // Kept in quadrant slot 1 of the anchor tile, the slot facing its +x +z corner;
            // SwitchSpecBuilding and DespawnBuildingOnly use slot 1.
            tileDict[tileCenter].buildingTrans[1] = bTrans;
            if (isUltimate)
            {
                // Notices for types 4 and 6 are raised only while UIRadar is ready;
                // InitHospitalAndNuke raises them later for specials already placed.
                if (UIRadar.IsInit)
                {
                    if (specBuildingType[specIndex] == 4)
                    {
                        Singleton<UIRadar>.Instance.ActivateHospitalNotice(pos);
                    }
                    else if (specBuildingType[specIndex] == 6)
                    {
                        Singleton<UIRadar>.Instance.ActivateNukeNotice(pos);
                    }
                }
                // Specials cycle through specPrefab in order, one step per placed special.
                specIndex++;
                if (specIndex >= specCount)
                {
                    specIndex = 0;
                }
            }
        }
    }

    /// <summary>
    /// Building type of each special ID; target setup matches Building.buildingType against it, and
    /// types 4 and 6 drive the hospital and nuke notices.
    /// </summary>
    public static readonly int[] specBuildingType = new int[] { 8, 14, 4, 14, 4, 5, 9, 11, 10, 13, 12, 4, 6, 16 };
    //for endless mode target

    int specCount;
    /// <summary>
    /// Next special ID to place; Init resets it to 0.
    /// </summary>
    int specIndex;

    /// <summary>
    /// maxTargetNum holds the count of buildings marked for the current target and is recounted by
    /// each Set...Target call; destroyedTargetNum is zeroed when an endless target is chosen.
    /// </summary>
    public static int destroyedTargetNum = 0;
    public static int maxTargetNum = 1;

    /// <summary>
    /// Anchor tile, special ID and corner position of the current target.
    /// </summary>
    public Vector2 curTargetIndex { get; private set; }
    public int curTargetID { get; private set; }
    public Vector3 curTargetPosition { get; private set; }

    //for target detect
    public bool IsThereNuke { get; private set; }
    public Vector2 nearestNukeIndex { get; private set; }

    /// <summary>
    /// Spawns a faction building in each free quadrant at regionOffsetNode offsets, plus lawn, tree
    /// and street props off low phones. First flags quadrants touched by a neighbour's special: a
    /// special sits on its anchor's +x +z corner, so anchors at -1 on y, -1 on x and -1 on both
    /// reach this tile.
    /// </summary>
    void GenComBuilding(Vector2 tileCenter)
    {
        tileDict[tileCenter].isInitBuilding = true;
        Vector2 key;
        if (!tileDict[tileCenter].isBuilding[(int)Buildings.North])
        {
            key = tileCenter + new Vector2(0, -1);
            if (tileDict.ContainsKey(key) && tileDict[key].isSpec)
            {
                tileDict[tileCenter].isBuilding[(int)Buildings.North] = true;
            }
        }
        if (!tileDict[tileCenter].isBuilding[(int)Buildings.South])
        {
            key = tileCenter + new Vector2(-1, 0);
            if (tileDict.ContainsKey(key) && tileDict[key].isSpec)
            {
                tileDict[tileCenter].isBuilding[(int)Buildings.South] = true;
            }
        }
        if (!tileDict[tileCenter].isBuilding[(int)Buildings.West])
        {
            key = tileCenter + new Vector2(-1, -1);
            if (tileDict.ContainsKey(key) && tileDict[key].isSpec)
            {
                tileDict[tileCenter].isBuilding[(int)Buildings.West] = true;
            }
        }

        int rotation = tileDict[tileCenter].rotation;
        // Rotations are multiples of 90, giving table columns 0..3.
        int rotType = rotation / 90;
        int tileType = tileDict[tileCenter].tileType;

        Vector3 pos = new Vector3(tileCenter.x * tileSize, 0, tileCenter.y * tileSize);

        Transform trans = null;
        for (int i = 0; i < 4; i++)
        {
            if (!tileDict[tileCenter].isBuilding[i])
            {
                int type = tileDict[tileCenter].buildingTag[i];
                int index = 0;
                switch (type)
                {
                    case (int)Faction.GaoLou:
                        index = Random.Range(0, numBuildingPrefab[(int)Faction.GaoLou]);
                        trans = gaolouPrefab[index];
                        break;
                    case (int)Faction.Radiation:
                        index = Random.Range(0, numBuildingPrefab[(int)Faction.Radiation]);
                        trans = gongyuPrefab[index];
                        break;
                    case (int)Faction.Nuclear:
                        index = Random.Range(0, numBuildingPrefab[(int)Faction.Nuclear]);
                        trans = bieshuPrefab[index];
                        break;
                    case (int)Faction.Goverment:
                        index = Random.Range(0, numBuildingPrefab[(int)Faction.Goverment]);
                        trans = shangchangPrefab[index];
                        break;
                }
                // Offset is looked up by the tile's type and rotation, since quadrant positions
                // shift with the block layout.
                Vector3 bpos = pos + regionOffsetNode[tileType, rotType][i];
                // A Goverment block uses a single prefab: the East quadrant spawns it at the
                // tile's +x +z corner and its other quadrants get null.
                if (type != (int)Faction.Goverment)
                {
                    Transform bTrans = buildingManager.Spawn(trans, bpos + new Vector3(0f, 0.5f, 0f));
                    tileDict[tileCenter].buildingTrans[i] = bTrans;
                }
                else
                {
                    if (i == (int)Buildings.East)
                    {
                        bpos = pos + new Vector3(tileHalfOffset, 0.5f, tileHalfOffset);
                        Transform bTrans = buildingManager.Spawn(trans, bpos, Quaternion.identity);
                        tileDict[tileCenter].buildingTrans[i] = bTrans;
                    }
                    else
                    {
                        tileDict[tileCenter].buildingTrans[i] = null;
                    }
                }

                if (!Performance.IsLowPhone)
                {
                    // Radiation and Nuclear quadrants also get a lawn from grassArray and one of
                    // ornament prefabs 0 or 1 at equal odds, 21 units toward -x.
                    if (type == (int)Faction.Radiation || type == (int)Faction.Nuclear)
                    {
                        IntPoint p = grassArray[tileType, rotType][i];
                        Transform grassTrans = buildingManager.Spawn(lawnPrefab[p.x], bpos + new Vector3(0f, 0.2f, 0f), Quaternion.Euler(0f, p.y, 0f));
                        tileDict[tileCenter].grassTrans[i] = grassTrans;
                        int treeIndex = Random.value <= 0.5f ? 0 : 1;
                        Transform tree = buildingManager.Spawn(ornamentPrefab[treeIndex], bpos + new Vector3(-21f, 0.5f, 0f));
                        tileDict[tileCenter].treeTrans[i] = tree;
                    }
                }
            }
        }
        if (!Performance.IsLowPhone)
        {
            // 35 percent of tiles get props: a fire plug unless type 0, trash always, and a bench
            // unless type 4, all at table offsets for the tile's type and rotation.
            if (Random.value <= 0.35f)
            {
                if (tileType > 0)
                {
                    Transform firePlug = buildingManager.Spawn(ornamentPrefab[2], pos + firePlugNode[tileType, rotType]);
                    tileDict[tileCenter].firePlugTrans = firePlug;
                }
                Transform trash = buildingManager.Spawn(ornamentPrefab[3], pos + trashNode[tileType, rotType]);
                tileDict[tileCenter].trashTrans = trash;
                if (tileType < 4)
                {
                    Transform bench = buildingManager.Spawn(ornamentPrefab[4], pos + benchNode[tileType, rotType], Quaternion.Euler(0f, rotation - 90, 0f));
                    tileDict[tileCenter].benchTrans = bench;
                }
            }
        }
    }

    /// <summary>
    /// Stores the debris in debrisTrans[seq] so UnloadBuilding removes it with the tile; the
    /// dictionary indexer throws if tilePos is not loaded.
    /// </summary>
    public void SpawnDebris(int index, Vector2 tilePos, int seq, Vector3 pos)
    {
        Transform trans = buildingManager.Spawn(debrisPrefab[index], pos, Quaternion.identity);
        tileDict[tilePos].debrisTrans[seq] = trans;
    }

    /// <summary>
    /// Moves the single turret instance onto the target and shows it.
    /// </summary>
    void SpawnTurret(Vector3 pos)
    {
        turretGo.SetActive(true);
        turretTrans.position = pos;
    }

    public void DespawnTurret()
    {
        turretGo.SetActive(false);
    }

    /// <summary>
    /// Returns null for a tile index that is not loaded.
    /// </summary>
    public Tile GetTile(Vector2 tileCenter)
    {
        if (tileDict.ContainsKey(tileCenter))
        {
            return tileDict[tileCenter];
        }
        return null;
    }

    /// <summary>
    /// False until the first LoadTile after Init has placed buildings; it decides whether a load
    /// unloads far tiles.
    /// </summary>
    public bool IsInit { get; private set; }

    /// <summary>
    /// Picks the next target from activeSpecDict and marks its buildings, returning true only when
    /// a target was set. Candidates must be at least targetOffset from the player. Endless mode
    /// takes the first such special in dictionary order; stage mode asks StageManager for the
    /// wanted ID and may swap or replace specials so that ID ends up ahead of the player.
    /// </summary>
    public bool GenTarget()
    {
        // Tiles and specials may be halfway through removal.
        if (isUnloading)
        {
            return false;
        }
        bool result = false;
        if (activeSpecDict.Count > 0)
        {
            Vector3 curPos = Singleton<PlayerController>.Instance.character.position;
            if (!GameController.IsStageMode)
            {
                foreach (Vector2 key in activeSpecDict.Keys)
                {

                    if (curPos.Vector2xzManhattan(tileDict[key].position) >= targetOffset)
                    {
                        curTargetIndex = key;
                        curTargetID = activeSpecDict[curTargetIndex];
                        // The loop breaks right after this Remove, so the enumerator is not moved
                        // on over the changed dictionary.
                        activeSpecDict.Remove(key);
                        curTargetPosition = new Vector3((curTargetIndex.x + 0.5f) * tileSize, 0, (curTargetIndex.y + 0.5f) * tileSize);
                        destroyedTargetNum = 0;
                        result = SetEndlessTarget(curTargetID);
                        if (!Performance.IsLowPhone && result)
                        {
                            SpawnTurret(curTargetPosition);
                        }
                        break;
                    }
                }
            }
            else
            {
                int stageTargetID = Singleton<StageManager>.Instance.GetNextTarget();
                int stageTargetIndex = Singleton<StageManager>.Instance.targetIndex;
                bool isFirstGenerated = StageManager.IsFirstGenerated;
                // A negative ID means StageManager has no target to give.
                if (stageTargetID >= 0)
                {
                    Vector2 initDirection = Singleton<UIRadar>.Instance.initDirection;
                    bool isMajorFound = false;
                    Vector2 majorLoc = Vector2.zero;
                    bool isChosenFound = false;
                    Vector2 chosenLoc = Vector2.zero;
                    foreach (Vector2 key in activeSpecDict.Keys)
                    {
                        if (curPos.Vector2xzManhattan(tileDict[key].position) >= targetOffset)
                        {
                            // Major: first far special that is not type 4 and, except for the
                            // first target, lies within 30 degrees of the radar's initDirection as
                            // seen from the player.
                            if (!isMajorFound && specBuildingType[activeSpecDict[key]] != 4/*healthy*/)
                            {
                                if (isFirstGenerated || Vector2.Angle(initDirection,(tileDict[key].position - curPos).ToVector2xz()) <= 30f)
                                {
                                    isMajorFound = true;
                                    majorLoc = key;
                                }
                            }
                            // Chosen: first far special whose ID is the wanted one, with no angle
                            // limit.
                            if (!isChosenFound && stageTargetID == activeSpecDict[key])
                            {
                                isChosenFound = true;
                                chosenLoc = key;
                            }
                        }
                    }
                    if (isMajorFound)
                    {
                        if (isChosenFound)
                        {
                            // A wanted special ahead of the player, or any for the first target,
                            // is used where it stands.
                            if (isFirstGenerated || Vector2.Angle(initDirection, (tileDict[chosenLoc].position - curPos).ToVector2xz()) <= 30f)
                            {
                                curTargetIndex = chosenLoc;
                                curTargetID = activeSpecDict[curTargetIndex];
                                activeSpecDict.Remove(curTargetIndex);
                                curTargetPosition = new Vector3((curTargetIndex.x + 0.5f) * tileSize, 0, (curTargetIndex.y + 0.5f) * tileSize);
                                result = SetStageTarget(stageTargetIndex, stageTargetID);
                                if (!Performance.IsLowPhone && result)
                                {
                                    SpawnTurret(curTargetPosition);
                                }
                            }
                            else
                            {
                                // Otherwise it trades places with the major special, so the wanted
                                // ID now sits at majorLoc, inside the angle.
                                SwitchSpecBuilding(majorLoc, chosenLoc);
                                curTargetIndex = majorLoc;
                                curTargetID = activeSpecDict[curTargetIndex];
                                activeSpecDict.Remove(curTargetIndex);
                                curTargetPosition = new Vector3((curTargetIndex.x + 0.5f) * tileSize, 0, (curTargetIndex.y + 0.5f) * tileSize);
                                result = SetStageTarget(stageTargetIndex, stageTargetID);
                                if (!Performance.IsLowPhone && result)
                                {
                                    SpawnTurret(curTargetPosition);
                                }
                            }
                        }
                        else
                        {
                            // && binds tighter than ||: gives up when the wanted ID is 0 or 13 and
                            // that one-off special is already listed, even if too close to be
                            // picked.
                            if (stageTargetID == 0 && activeSpecDict.ContainsValue(0) || stageTargetID == 13 && activeSpecDict.ContainsValue(13))
                            {
                                return false;
                            }
                            else
                            {
                                // Replaces the major building in place. GenSpecBuilding reads the
                                // old ID from activeSpecDict to clear its notice, so it must run
                                // before the Remove below.
                                DespawnBuildingOnly(majorLoc, 1);
                                GenSpecBuilding(majorLoc, 1, stageTargetID);

                                curTargetIndex = majorLoc;
                                // Reads stageTargetID, which GenSpecBuilding just wrote into
                                // activeSpecDict.
                                curTargetID = activeSpecDict[curTargetIndex];
                                activeSpecDict.Remove(curTargetIndex);
                                curTargetPosition = new Vector3((curTargetIndex.x + 0.5f) * tileSize, 0, (curTargetIndex.y + 0.5f) * tileSize);
                                result = SetStageTarget(stageTargetIndex, stageTargetID);
                                if (!Performance.IsLowPhone && result)
                                {
                                    SpawnTurret(curTargetPosition);
                                }
                            }
                        }
                    }
                }
            }
        }
        // Stays false when no major special was found.
        return result;
    }

    /// <summary>
    /// Marks every building of the target's buildingType within 80 units of a point 20 units above
    /// the target, on the building layer only. maxTargetNum counts only for
    /// the two SpecId values named below; a count of zero drops the special and returns false.
    /// </summary>
    bool SetEndlessTarget(int targetID)
    {
        Vector3 sphereCenter = curTargetPosition + new Vector3(0f, 20f, 0f);
        Collider[] neighbours = Physics.OverlapSphere(sphereCenter, 80f, PlayerController.buildingLayerMask);
        // RemoveSpecBuilding also drops the mission effect and notice here, since curTargetIndex
        // was just set to this tile.
        if (neighbours.Length == 0)
        {
            RemoveSpecBuilding(curTargetIndex);
            return false;
        }
        Building building = null;
        maxTargetNum = 0;
        for (int i = 0; i < neighbours.Length; i++)
        {
            building = neighbours[i].GetComponent<Building>();
            if (building != null && building.buildingType == specBuildingType[targetID])
            {
                building.SetTarget();
                if (curTargetID == (int)SpecId.SportCollege || curTargetID == (int)SpecId.OilFurnace)
                {
                    maxTargetNum++;
                }
            }
        }
        if (maxTargetNum == 0)
        {
            RemoveSpecBuilding(curTargetIndex);
            return false;
        }
        return true;
    }

    /// <summary>
    /// Same search as SetEndlessTarget, but each matching building gets StageManager's hp for this
    /// target index and every match is counted; with no match the special is dropped and false
    /// returned.
    /// </summary>
    bool SetStageTarget(int targetIndex, int targetID)
    {
        Vector3 sphereCenter = curTargetPosition + new Vector3(0f, 20f, 0f);
        Collider[] neighbours = Physics.OverlapSphere(sphereCenter, 80f, PlayerController.buildingLayerMask);
        if (neighbours.Length == 0)
        {
            RemoveSpecBuilding(curTargetIndex);
            return false;
        }
        Building building = null;
        float totalHp = Singleton<StageManager>.Instance.GetTargetHp(targetIndex);
        maxTargetNum = 0;
        for (int i = 0; i < neighbours.Length; i++)
        {
            building = neighbours[i].GetComponent<Building>();
            if (building != null && building.buildingType == specBuildingType[targetID])
            {
                building.SetTargetHp(totalHp);
                maxTargetNum++;
            }
        }
        if (maxTargetNum == 0)
        {
            RemoveSpecBuilding(curTargetIndex);
            return false;
        }
        return true;
    }

    /// <summary>
    /// Swaps two specials: their IDs in activeSpecDict, their world positions, then their slot-1
    /// references, so each tile's slot again holds the building on its own corner. Each radar
    /// notice moves from the position now read through the other tile to the new one. Both keys
    /// must be in activeSpecDict and tileDict.
    /// </summary>
    void SwitchSpecBuilding(Vector2 pos, Vector2 otherPos)
    {
        int t = activeSpecDict[pos];
        activeSpecDict[pos] = activeSpecDict[otherPos];
        activeSpecDict[otherPos] = t;
        Vector3 tp = tileDict[pos].buildingTrans[1].position;
        tileDict[pos].buildingTrans[1].position = tileDict[otherPos].buildingTrans[1].position;
        tileDict[otherPos].buildingTrans[1].position = tp;
        Transform trans = tileDict[pos].buildingTrans[1];
        tileDict[pos].buildingTrans[1] = tileDict[otherPos].buildingTrans[1];
        tileDict[otherPos].buildingTrans[1] = trans;
        if (specBuildingType[activeSpecDict[pos]] == 4)
        {
            Singleton<UIRadar>.Instance.UpdateHospitalPosition(tileDict[otherPos].buildingTrans[1].position, tileDict[pos].buildingTrans[1].position);
        }
        else if (specBuildingType[activeSpecDict[pos]] == 6)
        {
            Singleton<UIRadar>.Instance.UpdateNukePosition(tileDict[otherPos].buildingTrans[1].position, tileDict[pos].buildingTrans[1].position);
        }
        if (specBuildingType[activeSpecDict[otherPos]] == 4)
        {
            Singleton<UIRadar>.Instance.UpdateHospitalPosition(tileDict[pos].buildingTrans[1].position, tileDict[otherPos].buildingTrans[1].position);
        }
        else if (specBuildingType[activeSpecDict[otherPos]] == 6)
        {
            Singleton<UIRadar>.Instance.UpdateNukePosition(tileDict[pos].buildingTrans[1].position, tileDict[otherPos].buildingTrans[1].position);
        }
    }

    /// <summary>
    /// Places special targetID on the tile's corner in the given slot and replaces the radar notice
    /// of the special recorded there. It reads activeSpecDict[tileIndex] before overwriting it, so
    /// the key must already exist. It neither advances specIndex nor sets isSpec.
    /// </summary>
    void GenSpecBuilding(Vector2 tileIndex, int index, int targetID)
    {
        if (targetID == 0)
        {
            if (!isUltimateGenerated[0])
            {
                isUltimateGenerated[0] = true;
            }
        }
        else
        {
            if (targetID == 13)
            {
                if (!isUltimateGenerated[1])
                {
                    isUltimateGenerated[1] = true;
                }
            }
        }

        Vector3 pos = new Vector3((tileIndex.x + 0.5f) * tileSize, 0, (tileIndex.y + 0.5f) * tileSize);
        Transform bTrans = buildingManager.Spawn(specPrefab[targetID], pos + new Vector3(0f, 0.5f, 0f), Quaternion.identity);
        tileDict[tileIndex].buildingTrans[index] = bTrans;

        if (UIRadar.IsInit)
        {
            if (specBuildingType[activeSpecDict[tileIndex]] == 4)
            {
                Singleton<UIRadar>.Instance.DeactivateHospitalNotice(pos);
            }
            else if (specBuildingType[activeSpecDict[tileIndex]] == 6)
            {
                Singleton<UIRadar>.Instance.DeactivateNukeNotice(pos);
            }
            if (specBuildingType[targetID] == 4)
            {
                Singleton<UIRadar>.Instance.ActivateHospitalNotice(pos);
            }
            else if (specBuildingType[targetID] == 6)
            {
                Singleton<UIRadar>.Instance.ActivateNukeNotice(pos);
            }
        }

        // Written last, after the old ID was read for its notice.
        activeSpecDict[tileIndex] = targetID;
    }

    /// <summary>
    /// Drops a tile's special from the candidates and clears its notice; for the current target it
    /// also removes the mission effect. LoadTile calls it for every unloaded tile, and tiles
    /// without a special only go through the current-target check.
    /// </summary>
    public void RemoveSpecBuilding(Vector2 v)
    {
        if (v == curTargetIndex)
        {
            Singleton<UIRadar>.Instance.RemoveMissionFX();
            if (UIRadar.IsInit)
            {
                if (specBuildingType[curTargetID] == 4)
                {
                    Vector3 pos = new Vector3((v.x + 0.5f) * tileSize, 0, (v.y + 0.5f) * tileSize);
                    Singleton<UIRadar>.Instance.DeactivateHospitalNotice(pos);
                }
                else if (specBuildingType[curTargetID] == 6)
                {
                    Vector3 pos = new Vector3((v.x + 0.5f) * tileSize, 0, (v.y + 0.5f) * tileSize);
                    Singleton<UIRadar>.Instance.DeactivateNukeNotice(pos);
                }
            }
        }
        if (activeSpecDict.ContainsKey(v))
        {
            if (UIRadar.IsInit)
            {
                if (specBuildingType[activeSpecDict[v]] == 4)
                {
                    Vector3 pos = new Vector3((v.x + 0.5f) * tileSize, 0, (v.y + 0.5f) * tileSize);
                    Singleton<UIRadar>.Instance.DeactivateHospitalNotice(pos);
                }
                else if (specBuildingType[activeSpecDict[v]] == 6)
                {
                    Vector3 pos = new Vector3((v.x + 0.5f) * tileSize, 0, (v.y + 0.5f) * tileSize);
                    Singleton<UIRadar>.Instance.DeactivateNukeNotice(pos);
                }
            }
            activeSpecDict.Remove(v);
        }
    }

    /// <summary>
    /// Raises notices for every listed type 4 or 6 special; GenSpecBuilding skips them while
    /// UIRadar.IsInit is false, so this covers specials placed before the radar was ready.
    /// </summary>
    public void InitHospitalAndNuke()
    {
        foreach (Vector2 key in activeSpecDict.Keys)
        {
            if (specBuildingType[activeSpecDict[key]] == 4)
            {
                Vector3 pos = new Vector3((key.x + 0.5f) * tileSize, 0, (key.y + 0.5f) * tileSize);
                Singleton<UIRadar>.Instance.ActivateHospitalNotice(pos);
            }
            else if (specBuildingType[activeSpecDict[key]] == 6)
            {
                Vector3 pos = new Vector3((key.x + 0.5f) * tileSize, 0, (key.y + 0.5f) * tileSize);
                Singleton<UIRadar>.Instance.ActivateNukeNotice(pos);
            }
        }
    }
    #endregion
}

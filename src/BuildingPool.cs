/*
 * Keeps one BuildingPool: the first to Awake becomes Instance, later copies destroy their
 * GameObject, and OnDestroy clears it.
 */
using UnityEngine;

public class BuildingPool : ObjectSpawnPool
{
    void OnDestroy()
    {
        if (_instance == this) _instance = null;
    }

    private static BuildingPool _instance = null;
    public static BuildingPool Instance { get { return _instance; } }
    public override void Awake()
    {
        base.Awake();
        if (_instance == null) _instance = this;
        else
        {
            Destroy(gameObject);
            return;
        }
    }
}

using PathologicalGames;
using UnityEngine;

/// <summary>
/// 雜項物件池,舊的版本,後來才用 ObjectPool
/// </summary>
public class ObjectSpawnPool : MonoBehaviour {
	public string poolName = string.Empty;
	protected SpawnPool pool;


	public SpawnPool Pool { get { return pool; } }

	public virtual void Awake() {
		if(string.IsNullOrEmpty(poolName)) {
			// An empty name falls back to the runtime type name, so each subclass gets its own
			// pool name by default.
			poolName = GetType().Name;
		}
		// Every other member reads pool, so Awake must have run before any of them is called.
		pool = PoolManager.Pools.Create(poolName);
	}

	public void CreatePrefabPool(Transform prefab) {
		PrefabPool newPoolPrefab = new PrefabPool(prefab);
		pool.CreatePrefabPool(newPoolPrefab);
	}

	public void CreatePrefabPool(Transform prefab, int preloadAmount) {
		PrefabPool newPoolPrefab = new PrefabPool(prefab);
		newPoolPrefab.preloadAmount = preloadAmount;
		pool.CreatePrefabPool(newPoolPrefab);
	}

	public void CreatePrefabPool(Transform prefab, int preloadAmount, int limitAmount) {
		PrefabPool newPoolPrefab = new PrefabPool(prefab);
		newPoolPrefab.preloadAmount = preloadAmount;
		// limitAmount only takes effect because limitInstances is set to true here.
		newPoolPrefab.limitInstances = true;
		newPoolPrefab.limitAmount = limitAmount;
		pool.CreatePrefabPool(newPoolPrefab);
	}

	/// <summary>
	/// Number of objects currently spawned in this pool.
	/// </summary>
	/// <value>The count.</value>
	public int Count { get { return pool.Count; } }

	/// <summary>
	/// Indexer access to the list of currently spawned objects.
	/// </summary>
	/// <param name="index"></param>
	/// <returns></returns>
	public Transform this[int index] { get { return pool[index]; } }

	/// <summary>
	/// Check to see if an instance has been spawned from this pool.
	/// </summary>
	/// <param name="inst"></param>
	public bool IsSpawned(Transform inst) { return pool.IsSpawned(inst); }

	/// <summary>
	/// Instantiates a prefab NOT at the position/rotation of the passed transform.
	/// </summary>
	/// <param name="prefab"></param>
	/// <param name="pos"></param>
	/// <param name="rot"></param>
	public Transform Spawn(Transform prefab, Vector3 pos, Quaternion rot) {
		return pool.Spawn(prefab, pos, rot);
	}

	/// <summary>
	/// Instantiates a prefab at a position. Will use prefab's rotation.
	/// </summary>
	/// <param name="prefab"></param>
	/// <param name="pos"></param>
	public Transform Spawn(Transform prefab, Vector3 pos) {
		// Uses the prefab's own rotation.
		return pool.Spawn(prefab, pos, prefab.rotation);
	}

	/// <summary>
	/// Instantiates a prefab at a position and rotation. Use instead of Unity Instantiate()
	/// </summary>
	/// <param name="prefab"></param>
	public Transform Spawn(Transform prefab) {
		return pool.Spawn(prefab);
	}

	public void Despawn(Transform inst) {
		pool.Despawn(inst);
	}

	public void Clear() {
		while(pool.Count > 0) {
			// Despawns from the end so the index stays valid as Count shrinks. The loop ends when
			// nothing is spawned.
			Transform last = pool[pool.Count - 1];
			pool.Despawn(last);
		}
	}

	public void DestroyPool() {
		// Destroys the GameObject of the pool's group transform, along with its children.
		Destroy(pool.group.gameObject);
	}

	/// <summary>
	/// Replace the current parent of a transform with the calling SpawnPool.
	/// </summary>
	/// <param name="inst"></param>
	public void Reparent(Transform inst) {
		// Puts the instance under the pool's group transform.
		inst.parent = pool.group;
	}

}

using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Keeps in-use instances in _spawned (what Count and the indexer read) and idle ones in
/// _despawned.
/// </summary>
public class ObjectPool<T> : MonoBehaviour where T : MonoBehaviour {
	private T prefab;
	private List<T> _spawned;
	private List<T> _despawned;

	/// <summary>
	/// Must be called before any other member, because the lists are created here. Preloaded
	/// instances are made inactive and go to the idle list.
	/// </summary>
	public void Init(T prefab, int initialSize) {
		this.prefab = prefab;
		_spawned = new List<T>();
		_despawned = new List<T>();
		for(int i = 0; i < initialSize; ++i) {
			AllocateInstance();
		}
	}

	/// <summary>
	/// Called when we need to allocate a new instance that is not in the pool. You can override this
	/// to do custom allocation (maybe it is fetched from some other pool, or because you want to use
	/// AddComponent instead of Instantiate).
	/// </summary>
	/// <returns></returns>
	protected virtual T AllocateInstance() {
		T inst = Instantiate(prefab) as T;
		inst.gameObject.SetActive(false);
		_despawned.Add(inst);
		return inst;
	}

	public int Count {
		get { return _spawned.Count; }
	}

	/// <summary>
	/// Indexes only the spawned list. Positions shift whenever an earlier entry is despawned.
	/// </summary>
	public T this[int index] {
		get {
			return _spawned[index];
		}
		set {
			throw new NotImplementedException("Read-only.");
		}
	}

	/// <summary>
	/// Check whether an instance has been spawned by this pool.
	/// </summary>
	/// <param name="inst"></param>
	/// <returns></returns>
	public bool IsSpawned(T inst) {
		return _spawned.Contains(inst);
	}

	/// <summary>
	/// Spawn an instance without a position or rotation.
	/// </summary>
	/// <returns></returns>
	public T Spawn() {
		T ret = null;
		// Reuses the most recently idled instance, made active again, otherwise instantiates from
		// the prefab.
		if(_despawned.Count > 0) {
			int last = _despawned.Count - 1;
			ret = _despawned[last];
			_despawned.RemoveAt(last);
			ret.gameObject.SetActive(true);
		} else {
			ret = Instantiate(prefab) as T;
		}
		_spawned.Add(ret);
		return ret;
	}

	/// <summary>
	/// Spawn an instance with a position.
	/// </summary>
	/// <param name="pos"></param>
	/// <returns></returns>
	public T Spawn(Vector3 pos) {
		return Spawn(pos, Quaternion.identity);
	}

	/// <summary>
	/// Spawn an instance with a position and rotation. The instance will be moved to be exactly at
	/// the given position/rotation.
	/// </summary>
	/// <param name="pos"></param>
	/// <param name="rot"></param>
	/// <returns></returns>
	public T Spawn(Vector3 pos, Quaternion rot) {
		T ret = null;
		if(_despawned.Count > 0) {
			int last = _despawned.Count - 1;
			ret = _despawned[last];
			_despawned.RemoveAt(last);
			// Only reused instances are moved here. New ones get pos and rot from Instantiate.
			ret.transform.position = pos;
			ret.transform.rotation = rot;
			ret.gameObject.SetActive(true);
		} else {
			ret = Instantiate(prefab, pos, rot) as T;
		}
		_spawned.Add(ret);
		return ret;
	}

	/// <summary>
	/// Return the specified instance to the pool.
	/// </summary>
	/// <param name="inst"></param>
	/// <returns></returns>
	public int Despawn(T inst) {
		// Returns the instance's former index in the spawned list, or -1 when it is not spawned
		// here, in which case nothing changes.
		int i = _spawned.IndexOf(inst);
		if(i != -1) {
			inst.gameObject.SetActive(false);
			_despawned.Add(inst);
			_spawned.RemoveAt(i);
		}
		return i;
	}

	/// <summary>
	/// Return instance with the given position in internal list to the pool.
	/// </summary>
	/// <param name="index"></param>
	public void Despawn(int index) {
		// index must be below Count. A negative index is ignored.
		if(index >= 0) {
			T inst = _spawned[index];
			inst.gameObject.SetActive(false);
			_despawned.Add(inst);
			_spawned.RemoveAt(index);
		}
	}

	/// <summary>
	/// Despawn everything at once.
	/// </summary>
	public void Clear() {
		// Goes from last to first, so the first-spawned instance ends up last in the idle list and
		// is reused first.
		for(int i = _spawned.Count - 1; i >= 0; --i) {
			_spawned[i].gameObject.SetActive(false);
			_despawned.Add(_spawned[i]);
		}
		_spawned.Clear();
	}

	/// <summary>
	/// Delete instances that are not being used to free memory.
	/// </summary>
	public void Release(int index) {
		// Destroys and removes the last index idle entries. With 5 idle and index 1, delIdx is 3, so
		// entry 4 goes. An index at or above the idle count removes all of them.
		int delIdx = _despawned.Count - 1 - index;
		if(delIdx < 0) delIdx = -1;
		for(int i = _despawned.Count - 1; i > delIdx; --i) {
			Destroy(_despawned[i].gameObject);
			_despawned.RemoveAt(i);
		}
	}

}

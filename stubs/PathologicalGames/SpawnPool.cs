// Stand-in for PathologicalGames.SpawnPool (PoolManager plugin replacement): reuses deactivated instances of prefabs.
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
	// Instances live under group (this object's transform) and are named like their prefab up to
	// any '('. Spawn places, then activates; Despawn returns to group, then deactivates.
	public class SpawnPool : MonoBehaviour
	{
		public string poolName = "";
		public readonly Dictionary<string, Transform> prefabs = new Dictionary<string, Transform>();
		readonly List<PrefabPool> prefabPools = new List<PrefabPool>();
		readonly List<Transform> spawned = new List<Transform>();

		public Transform group { get { return transform; } }

		public int Count { get { return spawned.Count; } }

		public Transform this[int index] { get { return spawned[index]; } }

		public bool IsSpawned(Transform inst)
		{
			return IndexOf(spawned, inst) >= 0;
		}

		// A second pool for the same prefab is ignored. Preloaded instances are made inactive.
		public void CreatePrefabPool(PrefabPool prefabPool)
		{
			if (GetPrefabPool(prefabPool.prefab) != null) return;
			prefabPools.Add(prefabPool);
			prefabs[prefabPool.prefab.name] = prefabPool.prefab;
			for (int i = 0; i < prefabPool.preloadAmount && !prefabPool.AtLimit; i++)
			{
				Transform inst = NewInstance(prefabPool);
				inst.gameObject.SetActive(false);
				prefabPool.despawned.Add(inst);
			}
		}

		public Transform Spawn(Transform prefab)
		{
			return Spawn(prefab, prefab.position, prefab.rotation);
		}

		// An unknown prefab gets a PrefabPool of its own. Gives null when the prefab's pool has
		// limitInstances set and limitAmount instances exist, none of them despawned.
		public Transform Spawn(Transform prefab, Vector3 pos, Quaternion rot)
		{
			PrefabPool pp = GetPrefabPool(prefab);
			if (pp == null)
			{
				pp = new PrefabPool(prefab);
				CreatePrefabPool(pp);
			}
			pp.despawned.RemoveAll(t => t == null);
			Transform inst;
			if (pp.despawned.Count > 0)
			{
				inst = pp.despawned[0];
				pp.despawned.RemoveAt(0);
			}
			else if (pp.AtLimit) return null;
			else inst = NewInstance(pp);
			pp.spawned.Add(inst);
			spawned.Add(inst);
			inst.position = pos;
			inst.rotation = rot;
			inst.gameObject.SetActive(true);
			return inst;
		}

		// The instance counts as despawned before it is deactivated, so its OnDisable sees that.
		public void Despawn(Transform inst)
		{
			foreach (PrefabPool pp in prefabPools)
			{
				int i = IndexOf(pp.spawned, inst);
				if (i < 0) continue;
				pp.spawned.RemoveAt(i);
				spawned.RemoveAt(IndexOf(spawned, inst));
				if (inst == null) return;
				pp.despawned.Add(inst);
				inst.parent = group;
				inst.gameObject.SetActive(false);
				return;
			}
			Debug.LogWarning("SpawnPool " + poolName + ": " + (inst == null ? "null" : inst.name) + " was not spawned by this pool");
		}

		PrefabPool GetPrefabPool(Transform prefab)
		{
			foreach (PrefabPool pp in prefabPools)
			{
				if (ReferenceEquals(pp.prefab, prefab)) return pp;
			}
			return null;
		}

		Transform NewInstance(PrefabPool pp)
		{
			GameObject go = (GameObject)Instantiate(pp.prefab.gameObject);
			string name = pp.prefab.name;
			int cut = name.IndexOf('(');
			go.name = cut >= 0 ? name.Substring(0, cut) : name;
			go.transform.parent = group;
			return go.transform;
		}

		// By reference, since a destroyed instance compares equal to null.
		static int IndexOf(List<Transform> list, Transform inst)
		{
			for (int i = 0; i < list.Count; i++)
			{
				if (ReferenceEquals(list[i], inst)) return i;
			}
			return -1;
		}
	}
}

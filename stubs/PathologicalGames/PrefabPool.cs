// Stand-in for PathologicalGames.PrefabPool (PoolManager plugin replacement): the instances of one prefab in a SpawnPool.
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
	public class PrefabPool
	{
		public Transform prefab;
		public int preloadAmount = 1;
		public bool limitInstances;
		public int limitAmount = 100;

		internal readonly List<Transform> spawned = new List<Transform>();
		internal readonly List<Transform> despawned = new List<Transform>();

		public PrefabPool(Transform prefab)
		{
			this.prefab = prefab;
		}

		internal bool AtLimit
		{
			get { return limitInstances && spawned.Count + despawned.Count >= limitAmount; }
		}
	}
}

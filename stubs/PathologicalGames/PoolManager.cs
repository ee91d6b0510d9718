// Stand-in for PathologicalGames.PoolManager (PoolManager plugin replacement): makes spawn pools.
using UnityEngine;

namespace PathologicalGames
{
	public static class PoolManager
	{
		public static readonly SpawnPoolsDict Pools = new SpawnPoolsDict();
	}

	public class SpawnPoolsDict
	{
		// The pool is a SpawnPool component on a new object named poolName + "Pool"; its transform
		// is the group that holds the pool's instances.
		public SpawnPool Create(string poolName)
		{
			GameObject owner = new GameObject(poolName + "Pool");
			SpawnPool pool = owner.AddComponent<SpawnPool>();
			pool.poolName = poolName;
			return pool;
		}
	}
}

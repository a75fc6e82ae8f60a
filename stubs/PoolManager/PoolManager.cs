// Stand-in for PoolManager (Path-o-logical Games' object pooling for Unity): PoolManager and its pool table. Plain working replacement.
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
	public static class PoolManager
	{
		public static readonly SpawnPoolsDict Pools = new SpawnPoolsDict();
	}

	// The SpawnPools of the world by name. A pool registers itself when it wakes; asking for a missing
	// name creates that pool (on a new GameObject of that name) instead of failing.
	public class SpawnPoolsDict
	{
		readonly Dictionary<string, SpawnPool> mPools = new Dictionary<string, SpawnPool>();

		public SpawnPool this[string poolName]
		{
			get
			{
				SpawnPool pool;
				return mPools.TryGetValue(poolName, out pool) && pool != null ? pool : Create(poolName);
			}
		}

		public bool ContainsKey(string poolName)
		{
			SpawnPool pool;
			return mPools.TryGetValue(poolName, out pool) && pool != null;
		}

		public SpawnPool Create(string poolName)
		{
			SpawnPool pool = new GameObject(poolName).AddComponent<SpawnPool>();
			pool.poolName = poolName;
			Add(pool);
			return pool;
		}

		internal void Add(SpawnPool pool) { mPools[pool.poolName] = pool; }

		internal void Remove(SpawnPool pool)
		{
			SpawnPool known;
			if (mPools.TryGetValue(pool.poolName, out known) && ReferenceEquals(known, pool)) mPools.Remove(pool.poolName);
		}
	}
}

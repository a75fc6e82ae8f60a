// Stand-in for PoolManager (Path-o-logical Games' object pooling for Unity): PrefabPool, the clones of one prefab in a SpawnPool.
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
		// Kept as set; despawned clones are not culled.
		public bool cullDespawned;
		public int cullAbove = 50;
		public int cullDelay = 60;
		public int cullMaxPerPass = 5;

		internal readonly List<Transform> mSpawned = new List<Transform>();
		internal readonly List<Transform> mDespawned = new List<Transform>();

		public PrefabPool(Transform prefab) { this.prefab = prefab; }

		// Clones destroyed by others (e.g. with a parent they were put under) drop out of the lists.
		internal List<Transform> Spawned { get { mSpawned.RemoveAll(t => t == null); return mSpawned; } }
		internal List<Transform> Despawned { get { mDespawned.RemoveAll(t => t == null); return mDespawned; } }
		internal int TotalCount { get { return Spawned.Count + Despawned.Count; } }
	}
}

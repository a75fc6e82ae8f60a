// Stand-in for PoolManager (Path-o-logical Games' object pooling for Unity): SpawnPool, real pooling of clones.
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
	public class SpawnPool : MonoBehaviour
	{
		// Name in PoolManager.Pools; the GameObject's name when left empty.
		public string poolName = "";

		readonly List<PrefabPool> mPrefabPools = new List<PrefabPool>();

		public Transform group { get { return transform; } }

		void Awake()
		{
			if (string.IsNullOrEmpty(poolName)) poolName = gameObject.name;
			PoolManager.Pools.Add(this);
		}

		void OnDestroy() { PoolManager.Pools.Remove(this); }

		public PrefabPool GetPrefabPool(Transform prefab)
		{
			foreach (PrefabPool pp in mPrefabPools)
				if (pp.prefab == prefab) return pp;
			return null;
		}

		// Adds the pool and preloads its clones (inactive, under the pool).
		public void CreatePrefabPool(PrefabPool prefabPool)
		{
			if (GetPrefabPool(prefabPool.prefab) != null) return;
			mPrefabPools.Add(prefabPool);
			while (prefabPool.TotalCount < prefabPool.preloadAmount)
			{
				Transform inst = NewInstance(prefabPool);
				inst.gameObject.SetActive(false);
				prefabPool.mDespawned.Add(inst);
			}
		}

		// A despawned clone is reused, else a new one is made (null when the pool's limit is reached).
		public Transform Spawn(Transform prefab, Vector3 pos, Quaternion rot)
		{
			PrefabPool pp = GetPrefabPool(prefab);
			if (pp == null)
			{
				pp = new PrefabPool(prefab) { preloadAmount = 0 };
				CreatePrefabPool(pp);
			}
			Transform inst;
			if (pp.Despawned.Count > 0)
			{
				inst = pp.mDespawned[0];
				pp.mDespawned.RemoveAt(0);
			}
			else if (pp.limitInstances && pp.TotalCount >= pp.limitAmount) return null;
			else inst = NewInstance(pp);
			pp.mSpawned.Add(inst);
			inst.position = pos;
			inst.rotation = rot;
			inst.gameObject.SetActive(true);
			inst.gameObject.SendMessage("OnSpawned", null, SendMessageOptions.DontRequireReceiver);
			return inst;
		}

		public void Despawn(Transform instance)
		{
			foreach (PrefabPool pp in mPrefabPools)
			{
				if (!pp.mSpawned.Remove(instance)) continue;
				pp.mDespawned.Add(instance);
				instance.gameObject.SendMessage("OnDespawned", null, SendMessageOptions.DontRequireReceiver);
				instance.gameObject.SetActive(false);
				instance.SetParent(group, false);
				return;
			}
			Debug.LogWarning("SpawnPool " + poolName + ": " + (instance == null ? "null" : instance.name) + " was not spawned by this pool");
		}

		public void DespawnAll()
		{
			foreach (PrefabPool pp in mPrefabPools)
				foreach (Transform inst in pp.Spawned.ToArray()) Despawn(inst);
		}

		Transform NewInstance(PrefabPool pp)
		{
			Transform inst = Object.Instantiate(pp.prefab);
			inst.SetParent(group, false);
			return inst;
		}
	}
}

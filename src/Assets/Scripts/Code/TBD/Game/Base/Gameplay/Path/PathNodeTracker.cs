/*
 * Keeps PathNode components in the slots of an LbManagedArray, switching each node on when it is
 * tracked and off when it is untracked or cleared. CountActive and CountVisible are cached tallies
 * of nodes that are on and of those not hibernated; only ActivateAll and the Sync methods
 * recompute them. CurrentNode and NextNode share the mNextIndex cursor to hand out usable nodes in
 * round-robin order.
 */
using UnityEngine;

[AddComponentMenu("GamePlay Systems/TBDEngine/Path/Path Node Tracker")]
public class PathNodeTracker<T> : LbManagedArray<T> where T : PathNode, new()
{
	protected int mActiveCount;

	protected int mVisibleCount;

	/// <summary>
	/// Round-robin cursor into mList. It wraps modulo mCount, the tracked count, not modulo the
	/// array length.
	/// </summary>
	protected int mNextIndex;

	public int CountActive
	{
		get
		{
			return mActiveCount;
		}
		protected set
		{
			mActiveCount = value;
		}
	}

	public int CountVisible
	{
		get
		{
			return mVisibleCount;
		}
		protected set
		{
			mVisibleCount = value;
		}
	}

	/// <summary>
	/// Switches off every tracked node before dropping it, then zeroes all counters and the cursor.
	/// </summary>
	public void Clear()
	{
		for (int i = 0; i < mList.Length; i++)
		{
			if (mList[i] != null)
			{
				mList[i].NodeOn(isOn: false);
				mList[i] = null;
			}
		}
		Count = 0;
		CountActive = 0;
		mVisibleCount = 0;
		mNextIndex = 0;
	}

	public void ActivateAll()
	{
		mActiveCount = 0;
		mVisibleCount = 0;
		for (int i = 0; i < mList.Length; i++)
		{
			if (mList[i] != null)
			{
				mList[i].NodeOn(isOn: true);
				mActiveCount++;
				if (!mList[i].IsNodeHibernated())
				{
					mVisibleCount++;
				}
			}
		}
		mNextIndex = 0;
	}

	public void SyncActive(bool resetNext = false)
	{
		mActiveCount = 0;
		mVisibleCount = 0;
		for (int i = 0; i < mList.Length; i++)
		{
			if (mList[i] != null && mList[i].IsNodeOn())
			{
				mActiveCount++;
				if (!mList[i].IsNodeHibernated())
				{
					mVisibleCount++;
				}
			}
		}
		if (resetNext)
		{
			mNextIndex = 0;
		}
	}

	/// <summary>
	/// Switches each node on or off according to whether LevelData lists its spawner for the wave.
	/// Only nodes that NodeOn reports as on are counted.
	/// </summary>
	public void SyncActiveBySpawnWave(Game.SpawnWaveID waveID, bool resetNext = false)
	{
		mActiveCount = 0;
		mVisibleCount = 0;
		for (int i = 0; i < mList.Length; i++)
		{
			if (mList[i] != null)
			{
				bool isOn = MonoSingleton<LevelData>.Instance.IsSpawnerActiveForWave(mList[i].mSpawnerID, waveID);
				if (mList[i].NodeOn(isOn))
				{
					mActiveCount++;
					if (!mList[i].IsNodeHibernated())
					{
						mVisibleCount++;
					}
				}
			}
		}
		if (resetNext)
		{
			mNextIndex = 0;
		}
	}

	/// <summary>
	/// Peeks without consuming: the cursor moves only past null, off or hibernated nodes and stops
	/// on the first usable one. Returns null after mCount skips.
	/// </summary>
	public virtual T CurrentNode()
	{
		if (mCount > 0)
		{
			T node = mList[mNextIndex];
			int nodesChecked = 0;
			while (nodesChecked < mCount && (node == null || !node.IsNodeOn() || node.IsNodeHibernated()))
			{
				mNextIndex = ++mNextIndex % mCount;
				node = mList[mNextIndex];
				nodesChecked++;
			}
			if (nodesChecked >= mCount)
			{
				return null;
			}
			return node;
		}
		return null;
	}

	/// <summary>
	/// Unlike CurrentNode, this advances the cursor past the node it returns, so repeated calls
	/// cycle through the usable nodes.
	/// </summary>
	public T NextNode()
	{
		if (mCount > 0)
		{
			T node = mList[mNextIndex];
			mNextIndex = ++mNextIndex % mCount;
			int nodesChecked = 0;
			while (nodesChecked < mCount && (node == null || !node.IsNodeOn() || node.IsNodeHibernated()))
			{
				node = mList[mNextIndex];
				mNextIndex = ++mNextIndex % mCount;
				nodesChecked++;
			}
			if (nodesChecked >= mCount)
			{
				return null;
			}
			return node;
		}
		return null;
	}

	/// <summary>
	/// Returns the next non-null slot after location's slot, wrapping over the whole array and
	/// ignoring on and hibernated state. With 4 slots and location at 3, slot 0 is checked first.
	/// If location is the only node, it is returned itself.
	/// </summary>
	public virtual PathNode NextAfter(PathNode location)
	{
		if (mCount > 0)
		{
			for (int i = 0; i < mList.Length; i++)
			{
				if (mList[i] == location)
				{
					for (int j = 1; j <= mList.Length; j++)
					{
						int candidateIndex = (i + j) % mList.Length;
						if (mList[candidateIndex] != null)
						{
							return mList[candidateIndex];
						}
					}
					return null;
				}
			}
		}
		return null;
	}

	public PathNode FindActiveNode(PathNode node)
	{
		foreach (T trackedNode in mList)
		{
			if (trackedNode != null && trackedNode.IsNodeOn() && trackedNode == node)
			{
				return trackedNode;
			}
		}
		return null;
	}

	public int TrackNode(T location)
	{
		if (location != null)
		{
			int slotIndex = AddItem(location);
			if (slotIndex != -1)
			{
				mList[slotIndex].NodeOn(isOn: true);
				return slotIndex;
			}
		}
		return -1;
	}

	/// <summary>
	/// Fills an empty slot directly rather than through AddItem, so Count is bumped by hand. An
	/// occupied or out-of-range index returns -1.
	/// </summary>
	public virtual int TrackNodeAtIndex(T location, int index)
	{
		if (location != null && LbUtil.INRANGE(index, 0, mList.Length - 1) && mList[index] == null)
		{
			Count++;
			mList[index] = location;
			mList[index].NodeOn(isOn: true);
			return index;
		}
		return -1;
	}

	public int UntrackNode(T location)
	{
		if (location != null)
		{
			int slotIndex = RemoveItem(location);
			if (slotIndex != -1)
			{
				mList[slotIndex].NodeOn(isOn: false);
				return slotIndex;
			}
		}
		return -1;
	}
}

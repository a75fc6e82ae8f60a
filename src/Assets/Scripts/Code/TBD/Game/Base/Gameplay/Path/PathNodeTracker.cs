using UnityEngine;

[AddComponentMenu("GamePlay Systems/TBDEngine/Path/Path Node Tracker")]
public class PathNodeTracker<T> : LbManagedArray<T> where T : PathNode, new()
{
	protected int mActiveCount;

	protected int mVisibleCount;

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

	public virtual T CurrentNode()
	{
		if (mCount > 0)
		{
			T val = mList[mNextIndex];
			int num = 0;
			while (num < mCount && (val == null || !val.IsNodeOn() || val.IsNodeHibernated()))
			{
				mNextIndex = ++mNextIndex % mCount;
				val = mList[mNextIndex];
				num++;
			}
			if (num >= mCount)
			{
				return null;
			}
			return val;
		}
		return null;
	}

	public T NextNode()
	{
		if (mCount > 0)
		{
			T val = mList[mNextIndex];
			mNextIndex = ++mNextIndex % mCount;
			int num = 0;
			while (num < mCount && (val == null || !val.IsNodeOn() || val.IsNodeHibernated()))
			{
				val = mList[mNextIndex];
				mNextIndex = ++mNextIndex % mCount;
				num++;
			}
			if (num >= mCount)
			{
				return null;
			}
			return val;
		}
		return null;
	}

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
						int num = (i + j) % mList.Length;
						if (mList[num] != null)
						{
							return mList[num];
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
		T[] array = mList;
		foreach (T val in array)
		{
			if (val != null && val.IsNodeOn() && val == node)
			{
				return val;
			}
		}
		return null;
	}

	public int TrackNode(T location)
	{
		if (location != null)
		{
			int num = AddItem(location);
			if (num != -1)
			{
				mList[num].NodeOn(isOn: true);
				return num;
			}
		}
		return -1;
	}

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
			int num = RemoveItem(location);
			if (num != -1)
			{
				mList[num].NodeOn(isOn: false);
				return num;
			}
		}
		return -1;
	}
}

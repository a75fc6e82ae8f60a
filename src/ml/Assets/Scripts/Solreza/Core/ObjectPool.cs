using System;
using System.Collections.Generic;

//---------------------------------------------------------------------------
// Reuses objects made by a factory. Retrieve hands out a released object or
// makes a new one (null once maxCount objects exist, when maxCount > 0);
// Release takes it back. ToList is every object the pool has made.
//---------------------------------------------------------------------------
public class ObjectPool<T> where T : class
{
	protected Func<T>	mCreate;
	protected List<T>	mAll;
	protected Stack<T>	mFree;
	protected uint		mMaxCount;

	public ObjectPool(Func<T> create, uint capacity, uint preallocate = 0, uint maxCount = 0)
	{
		mCreate = create;
		mAll = new List<T>((int)capacity);
		mFree = new Stack<T>((int)capacity);
		mMaxCount = maxCount;

		for (uint i = 0; i < preallocate; i++)
		{
			T item = Create();
			if (item != null)
				mFree.Push(item);
		}
	}

	public List<T> ToList
	{
		get { return new List<T>(mAll); }
	}

	public T Retrieve()
	{
		while (mFree.Count > 0)
		{
			T item = mFree.Pop();
			if (IsAlive(item))
				return item;
			mAll.Remove(item);
		}
		return Create();
	}

	public void Release(T item)
	{
		if (IsAlive(item) && !mFree.Contains(item))
			mFree.Push(item);
	}

	//------------------------------------------------------
	protected T Create()
	{
		if (mCreate == null || (mMaxCount > 0 && mAll.Count >= mMaxCount))
			return null;

		T item = mCreate();
		if (IsAlive(item))
			mAll.Add(item);
		return item;
	}

	// Destroyed Unity objects are not handed out again.
	protected static bool IsAlive(T item)
	{
		UnityEngine.Object unityObject = item as UnityEngine.Object;
		if ((object)unityObject != null)
			return unityObject != null;
		return item != null;
	}
}

using System.Collections.Generic;
using UnityEngine;

//---------------------------------------------------------------------------
// Random draws without repeats: every item (as many times as its weight)
// comes out once, in random order, before the bag refills itself.
//---------------------------------------------------------------------------
public class LbRNGShuffleBag<T>
{
	protected List<T>	mItems;
	protected int		mCursor = -1;	// items at or below the cursor are still in the bag

	public LbRNGShuffleBag(int capacity)
	{
		mItems = new List<T>(capacity);
	}

	public int Count
	{
		get { return mItems.Count; }
	}

	public void Clear()
	{
		mItems.Clear();
		mCursor = -1;
	}

	public void Add(T item, int weight = 1)
	{
		for (int i = 0; i < weight; i++)
			mItems.Add(item);
		mCursor = mItems.Count - 1;
	}

	public T NextItem()
	{
		if (mItems.Count == 0)
			return default(T);

		if (mCursor < 1)
		{
			mCursor = mItems.Count - 1;
			return mItems[0];
		}

		int pick = Random.Range(0, mCursor + 1);
		T item = mItems[pick];
		mItems[pick] = mItems[mCursor];
		mItems[mCursor] = item;
		mCursor--;
		return item;
	}
}

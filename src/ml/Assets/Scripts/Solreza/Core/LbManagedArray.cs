/*
 * Stores items in slots. AddItem fills the first free slot and doubles the array when none is
 * left, RemoveItem invalidates a slot in place, and the indexer and both paths keep mCount in step
 * with the used slots. A slot's freeness depends on the mode. Without preallocation a slot is free
 * when it holds a null reference. With preallocation a slot is free when IsItemValid rejects its
 * instance. FirstItem and NextItem share the mIndexSearch cursor, so two interleaved walks disturb
 * each other, while foreach keeps its own position.
 */
using System;
using System.Collections;
using System.Collections.Generic;

//---------------------------------------------------------------------------
// Fixed-capacity array of items with free slots. Items are found through
// IsItemValid, so subclasses decide what counts as a live item. A preallocated
// array owns one item per slot and copies added items into them (CopyItem);
// otherwise slots hold references and a free slot is an empty one.
// Optionally laid out as columns x rows (index = col + columns * row).
// AddItem grows the array when every slot is in use.
//---------------------------------------------------------------------------
public class LbManagedArray<T> : IEnumerable<T>
{
	/// <summary>
	/// Also the smallest size AddItem grows to, so an array built with zero capacity gets 16 slots
	/// on its first add.
	/// </summary>
	public const int	mcDefaultCapacity = 16;

	protected T[]		mList;
	protected int		mCount;			// slots in use
	protected int		mCountMax;		// capacity
	/// <summary>
	/// Index just past the item NextItem last returned; 0 restarts from the beginning.
	/// </summary>
	protected int		mIndexSearch;	// cursor of FirstItem/NextItem
	protected int		mColumns;
	protected int		mRows;
	protected bool		mPreallocated;

	public LbManagedArray() : this(mcDefaultCapacity, 1, false) {}
	public LbManagedArray(int countMax) : this(countMax, 1, false) {}
	public LbManagedArray(int countMax, bool preallocate) : this(countMax, 1, preallocate) {}
	/// <summary>
	/// Capacity is columns * rows, each clamped at 0; for example 4 x 3 gives 12 slots, and the
	/// one-argument constructors use a single row.
	/// </summary>
	public LbManagedArray(int columns, int rows, bool preallocate)
	{
		mColumns = Math.Max(columns, 0);
		mRows = Math.Max(rows, 0);
		mCountMax = mColumns * mRows;
		mList = new T[mCountMax];
		mPreallocated = preallocate;
		if (mPreallocated)
		{
			for (int index = 0; index < mCountMax; index++)
			{
				// Needs a parameterless constructor; each slot owns its own instance, which
				// InvalidateItem must mark invalid for the slot to start out free.
				mList[index] = Activator.CreateInstance<T>();
				InvalidateItem(ref mList[index]);
			}
		}
	}

	//------------------------------------------------------
	// Item hooks
	//------------------------------------------------------
	public virtual void ValidateItem(ref T item) {}

	/// <summary>
	/// In preallocated mode the instance stays in the slot for reuse; only the validity hooks
	/// decide that it is gone.
	/// </summary>
	public virtual void InvalidateItem(ref T item)
	{
		if (!mPreallocated)
			item = default(T);
	}

	/// <summary>
	/// A destroyed Unity object is not null as an object reference, but it compares equal to null
	/// through Unity's == operator.
	/// </summary>
	public virtual bool IsItemValid(T item)
	{
		UnityEngine.Object unityObject = item as UnityEngine.Object;
		if ((object)unityObject != null)
			return unityObject != null;
		return item != null;
	}

	public virtual void CopyItem(ref T itemSource, ref T itemDestination)
	{
		itemDestination = itemSource;
	}

	//------------------------------------------------------
	// Size
	//------------------------------------------------------
	public int Count
	{
		get { return mCount; }
		// Overwrites the counter without looking at any slots.
		set { mCount = value; }
	}

	public int Length
	{
		get { return mList.Length; }
	}

	/// <summary>
	/// Reserve only ever grows the array, so fewer columns change how GetItem maps indexes but
	/// never shrink the storage.
	/// </summary>
	public void SetColumns(int columns)
	{
		mColumns = Math.Max(columns, 0);
		Reserve(mColumns * mRows);
	}

	public void SetRows(int rows)
	{
		mRows = Math.Max(rows, 0);
		Reserve(mColumns * mRows);
	}

	//------------------------------------------------------
	// Access
	//------------------------------------------------------
	public T this[int index]
	{
		get { return mList[index]; }
		set
		{
			// mCount changes only when a slot switches between used and free; replacing one item
			// with another leaves it as it was.
			bool wasUsed = !IsSlotFree(index);
			mList[index] = value;
			bool isUsed = !IsSlotFree(index);
			if (wasUsed != isUsed)
				mCount += isUsed ? 1 : -1;
		}
	}

	public T GetItem(int column, int row)
	{
		if (column < 0 || row < 0 || column >= mColumns || row >= mRows)
			return default(T);

		// Row-major mapping: with 3 columns, column 1 of row 2 is index 7.
		int index = column + mColumns * row;
		return index < mList.Length ? mList[index] : default(T);
	}

	public bool IsValidItemIndex(int index)
	{
		return LbUtil.INRANGE(index, 0, mList.Length - 1) && IsItemValid(mList[index]);
	}

	public bool FindItem(T item)
	{
		return IndexOf(item) != -1;
	}

	//------------------------------------------------------
	// Add / remove: return the slot index, or -1.
	//------------------------------------------------------
	public int AddItem(T item)
	{
		// A null reference would leave the slot free, so it is refused; in preallocated mode the
		// item is copied instead, and null can be passed on.
		if (!mPreallocated && (object)item == null)
			return -1;

		for (int index = 0; index < mList.Length; index++)
		{
			if (!IsSlotFree(index))
				continue;

			if (mPreallocated)
				CopyItem(ref item, ref mList[index]);
			else
				mList[index] = item;
			ValidateItem(ref mList[index]);
			mCount++;
			return index;
		}

		// Full: make room and take the first new slot.
		Reserve(Math.Max(mList.Length * 2, mcDefaultCapacity));
		return AddItem(item);
	}

	public int RemoveItem(T item)
	{
		int index = IndexOf(item);
		if (index != -1)
		{
			InvalidateItem(ref mList[index]);
			// Clamped so that the count never goes below zero.
			mCount = Math.Max(mCount - 1, 0);
		}
		return index;
	}

	public void RemoveAllItems()
	{
		for (int index = 0; index < mList.Length; index++)
		{
			if (!IsSlotFree(index))
				InvalidateItem(ref mList[index]);
		}
		mCount = 0;
		mIndexSearch = 0;
	}

	//------------------------------------------------------
	// Iteration over valid items
	//------------------------------------------------------
	public int FirstItemIndex()
	{
		return NextItemIndex(-1);
	}

	public int NextItemIndex(int index)
	{
		// Clamping lets -1 start the scan at index 0.
		for (int next = Math.Max(index + 1, 0); next < mList.Length; next++)
		{
			if (IsItemValid(mList[next]))
				return next;
		}
		return -1;
	}

	public T FirstItem()
	{
		mIndexSearch = 0;
		return NextItem();
	}

	public T NextItem()
	{
		// After returning the item at 5, the cursor is 6; at the end it resets to 0 and returns
		// default(T), which ends a caller's loop.
		int index = NextItemIndex(mIndexSearch - 1);
		if (index == -1)
		{
			mIndexSearch = 0;
			return default(T);
		}
		mIndexSearch = index + 1;
		return mList[index];
	}

	public IEnumerator<T> GetEnumerator()
	{
		for (int index = 0; index < mList.Length; index++)
		{
			if (IsItemValid(mList[index]))
				yield return mList[index];
		}
	}

	IEnumerator IEnumerable.GetEnumerator()
	{
		return GetEnumerator();
	}

	//------------------------------------------------------
	// Internal
	//------------------------------------------------------
	protected bool IsSlotFree(int index)
	{
		return mPreallocated ? !IsItemValid(mList[index]) : (object)mList[index] == null;
	}

	protected int IndexOf(T item)
	{
		for (int index = 0; index < mList.Length; index++)
		{
			// Only used slots are compared, so a default value in a free slot never matches.
			if (!IsSlotFree(index) && EqualityComparer<T>.Default.Equals(mList[index], item))
				return index;
		}
		return -1;
	}

	protected void Reserve(int countMax)
	{
		if (countMax <= mList.Length)
			return;

		int oldLength = mList.Length;
		// Existing items keep their indexes; only the new tail needs filling.
		Array.Resize(ref mList, countMax);
		if (mPreallocated)
		{
			for (int index = oldLength; index < countMax; index++)
			{
				mList[index] = Activator.CreateInstance<T>();
				InvalidateItem(ref mList[index]);
			}
		}
		mCountMax = countMax;
	}
}

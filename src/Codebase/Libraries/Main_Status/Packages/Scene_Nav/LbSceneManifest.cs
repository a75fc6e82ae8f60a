using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

//--------------------------------------------------------------------
// LbSceneManifest<T>
// generic class used for storing and indexing a set of string names
// Scene manifest class is how we store a set of scene 
//		indices.
//--------------------------------------------------------------------
public class LbSceneManifest<T> : IEnumerable, IEnumerable<LbSceneEntry>
{
	// Number of scene entries that can be stored.
	public static int mcMaxSize = 20;

	//////////////////////////////////////////////////////////////////////
	// protected data
	//////////////////////////////////////////////////////////////////////
	protected int					mCount;
	protected LbSceneEntry[] 		mList = new LbSceneEntry[mcMaxSize];

	//////////////////////////////////////////////////////////////////////
	// public functions
	//////////////////////////////////////////////////////////////////////
	public LbSceneManifest()
	{
		// initialize the instances for this list
		for (int i = 0; i < mcMaxSize; ++i)
		{
			mList[i] = new LbSceneEntry();
		}
	}

	public LbSceneManifest(LbSceneEntry[] entryArray)
	{
		if (entryArray != null)
		{
			for (int i = 0; i < mcMaxSize && i < entryArray.Length; ++i)
			{
				mList[i] = new LbSceneEntry(entryArray[i]);
				++Count;
			}
		}

		// initialize the rest of the array
		for (int i = Count; i < mcMaxSize; ++i)
		{
			mList[i] = new LbSceneEntry();
		}
	}


	//-----------------------------------------------------------------------
	// Enumeration method #1
	//-----------------------------------------------------------------------
	System.Collections.IEnumerator IEnumerable.GetEnumerator()
	{
		// Return instances of entries that have names
		foreach (LbSceneEntry instance in mList)
		{
			if (instance != null && !string.IsNullOrEmpty(instance.sceneName))
			{
				yield return instance;
			}
		}
	}

	//////////////////////////////////////////////////////////////////////
	// property accessors / modifiers
	//////////////////////////////////////////////////////////////////////
	public int Length					
	{ 
		get 
		{ 
			return mcMaxSize; 
		} 
		
		// read-only property
		protected set
		{
		}
	}
	
	public int Count					
	{ 
		get 
		{ 
			return mCount;
		} 
		
		protected set
		{
			mCount = value;
		}
	}

	//////////////////////////////////////////////////////////////////////
	// functions
	//////////////////////////////////////////////////////////////////////
	public LbSceneEntry[] ToArray()
	{
		return mList;
	}

	public LbSceneEntry this[int index]   // indexer declaration
	{              
		get 
		{
			return mList[index];
		}
		
		// really read-only
		set 
		{
			throw new NotImplementedException("Read-only.");
		}
	}    

	public bool AddSceneEntry(string sceneName)
	{
		// try to find in list first
		if (GetSceneEntryByName(sceneName) == null)
		{
			for (int i = 0; i < mList.Length; ++i)
			{
				if (string.IsNullOrEmpty(mList[i].sceneName))
				{
					Count++;
					mList[i].sceneName = sceneName;
					return true;
				}
			}
		}
		return false;
	}

	public bool RemoveSceneEntry(string sceneName)
	{
		for (int i = 0; i < mList.Length; ++i)
		{
			if (mList[i].sceneName == sceneName)
			{
				Count--;
				mList[i].Clear();
				return true;
			}
		}
		return false;
	}

	public void RemoveAll()
	{
		for (int i = 0; i < mList.Length; ++i)
		{
			mList[i] = new LbSceneEntry();
		}
		Count = 0;
	}

	public LbSceneEntry GetSceneEntryByName(string name)
	{
		foreach (LbSceneEntry instance in mList)
		{
			if (instance != null && instance.sceneName == name)
			{
				return instance;
			}
		}
		return null;
	}

	//-----------------------------------------------------------------------
	// Enumeration method #2 (this one needs to be typed)
	//-----------------------------------------------------------------------
	public IEnumerator<LbSceneEntry> GetEnumerator()
	{
		// Return instances of entries that have names
		foreach (LbSceneEntry instance in mList)
		{
			if (instance != null && !string.IsNullOrEmpty(instance.sceneName))
			{
				yield return instance;
			}
		}
	}
}

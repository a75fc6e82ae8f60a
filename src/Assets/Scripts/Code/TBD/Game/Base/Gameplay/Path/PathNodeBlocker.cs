/*
 * Tracks a blocking tile and actor for a path node; either one being non-null counts as blocked,
 * and Reset clears both.
 */
using System;
using UnityEngine;

public class PathNodeBlocker
{
	[NonSerialized]
	public GameTile mGameTile;

	[NonSerialized]
	public Actor mActor;

	public void Reset()
	{
		mGameTile = null;
		mActor = null;
	}

	public bool HasBlockages()
	{
		if (mGameTile != null)
		{
			return true;
		}
		if (mActor != null)
		{
			return true;
		}
		return false;
	}
}

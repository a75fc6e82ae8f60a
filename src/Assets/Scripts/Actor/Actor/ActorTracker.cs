/*
 * Holds actors in a managed array and counts how many there were at the start, how many died and
 * how many escaped. The killed and escaped counts are public and are not incremented here, so
 * callers update them. RecordInitialCount must run after the array is filled, so that the all-dead
 * and all-escaped checks compare against the right total. The DeadOrAlive pair walks every slot
 * with a shared cursor and includes dead actors that the normal validity test skips.
 */
using UnityEngine;

// ====================================================================================================================
public class ActorTracker : LbManagedArray<Actor>
{
// ---- VARS ---------------------------------------------------------------------------------------------------------
	[System.NonSerialized]
	public	int		initialCount;
	[System.NonSerialized]
	public	int		killedCount;
	[System.NonSerialized]
	public	int		escapedCount;

// ---- METHODS ---------------------------------------------------------------------------------------------------------
	public void ResetStatistics() 
	{	
		initialCount = 0;
		killedCount = 0;
		escapedCount = 0;
	}
	
	// ----------------------------------------------------------------------------------------------------------------
	public void RecordInitialCount() 
	{
		initialCount = Count;
	}
	public bool AllEscaped() 
	{
		// At least one escape is needed, so an empty tracker (0 of 0) is not all escaped, while 3
		// of 3 is.
		return (escapedCount > 0) && (escapedCount == initialCount);
	}
	
	// ----------------------------------------------------------------------------------------------------------------
	public int Dead() 
	{
		return killedCount;
	}
	public bool AllDead() 
	{
		return (killedCount > 0) && (killedCount == initialCount);
	}
	
	// ----------------------------------------------------------------------------------------------------------------
	public override bool IsItemValid(Actor actor)
	{
		// A valid actor is non-null, active in the hierarchy, alive and not in limbo.
		return	( actor != null) && actor.gameObject.activeInHierarchy && actor.IsAlive() && !actor.inLimbo;
	}
	
	// ----------------------------------------------------------------------------------------------------------------
	public Actor FirstActorDeadOrAlive()
	{
		Actor returnActor = null;
		
		mIndexSearch = 0;
		if (mCount > 0)
		{
			for (int index = 0; index < mCountMax; index++)
			{
				// Accepts valid actors plus any non-null dead ones; a live actor that is inactive
				// or in limbo is still skipped. The cursor is left one past the hit so
				// NextActorDeadOrAlive continues from there.
				if ( IsItemValid(mList[index]) || ( mList[index] != null && !mList[index].IsAlive() ) )
				{
					mIndexSearch = index + 1;
					returnActor = mList[index];
					break;
				}
			}
		}

		return	( returnActor );
	}
	public Actor NextActorDeadOrAlive()
	{
		Actor returnActor = null;
		
		for (int index = mIndexSearch; index < mCountMax; index++)
		{
			if ( IsItemValid(mList[index]) || ( mList[index] != null && !mList[index].IsAlive() ) ) 
			{
				mIndexSearch = index + 1;
				returnActor = mList[index];
				break;
			}
		}
		
		// Once the slots are exhausted, the cursor resets to 0.
		if (returnActor == null)
			mIndexSearch = 0;
		
		return	( returnActor );
	}
}

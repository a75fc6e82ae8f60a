/*
 * Base class for states run by an LbStateMachine, holding an option flag set and int, float and
 * event-ID parameters that are filled from a serializable StateDef or ParamDef or copied from
 * another state. Definitions keep enum names as string hash codes, and the apply methods turn them
 * back into enum values by matching against the enum's names. Queue helpers forward events and
 * state changes to the parent machine. Subclasses react through the virtual enter, update, exit
 * and NotifyEvent hooks.
 */
using UnityEngine;
using System;

public abstract class LbState : ILbEventListener
{
	[System.NonSerialized]
	public int			mCode;
	[System.NonSerialized]
	public float		mTimeOnEnter = 0.0f;
	[System.NonSerialized]
	public LbStateMachine	mParentMachine;
	[System.NonSerialized]
	protected LbStateOptions	mOptions; // Options specific to this state.
	[System.NonSerialized]
	public int			mParamInt; // Parameter that gets set when transitioning to the state.
	[System.NonSerialized]
	public float		mParamFloat;
	[System.NonSerialized]
	public LbEventID	mParamEventID;

	[System.Serializable]
	public class ParamDef
	{
		public ParamDef() { }

		public string stringParam;
		public int intParam;
		public float floatParam;
		public int eventIDParam;

		public void Clear()
		{
			stringParam = string.Empty;
			intParam = 0;
			floatParam = 0.0f;
			// The event is stored as the hash of its enum name, so clearing writes the hash of
			// NULL rather than zero.
			eventIDParam = LbEventID.NULL.ToString().GetHashCode();
		}

		public bool HasCustomSettings()
		{
			// Only a non-empty string, a positive int or float, or an event other than NULL counts
			// as custom; negative numbers do not.
			return (stringParam != null && stringParam != string.Empty) ||
				(intParam > 0 || floatParam > 0.0f) ||
				(eventIDParam != LbEventID.NULL.ToString().GetHashCode());
		}
	}

	[System.Serializable]
	public class StateDef
	{
		public StateDef() { }

		public StateDef(string name) 
		{
			// Only the hash of the name is kept, so the name can be found later only by hashing
			// candidate names and comparing.
			nameHashCode = name.GetHashCode(); 
		}

		// Hashcodes, used to recover the actual names or information from lookups.
		public int nameHashCode;
		
		// Flags for options of the state
		public int stateOptionsHashCode;

		[System.NonSerialized]
		public bool bShowParams;
		public ParamDef defaultParams = new ParamDef();

		public void Clear()
		{
			stateOptionsHashCode = LbStateOptions.None.ToString().GetHashCode();

			defaultParams.Clear();
		}

		public bool HasCustomSettings()
		{
			if (stateOptionsHashCode != LbStateOptions.None.ToString().GetHashCode())
				return true;

			return defaultParams.HasCustomSettings();
		}
	}

	/// <summary>
	/// mCode is the hash of ToString(), which by default is the type's full name, so instances of
	/// one state type share the same code and hash.
	/// </summary>
	public LbState() { mCode = ToString().GetHashCode(); }
	public LbState(LbStateMachine parent) { mCode = ToString().GetHashCode(); mParentMachine = parent; }

	/// <summary>
	/// True when any bit of flagOption is also set in mOptions.
	/// </summary>
	public bool					HasOption(LbStateOptions flagOption) { return (mOptions & flagOption) != 0; }
	public void					CopyFromState(LbState otherState) 
	{ 
		mOptions = otherState.mOptions; 
		mParamInt = otherState.mParamInt; 
		mParamFloat = otherState.mParamFloat; 
		mParamEventID = otherState.mParamEventID;
	}

	public void ApplyStateDef( StateDef stateDef )
	{
		// The position of the matching name in the enum's name list is cast to LbStateOptions, and
		// no match gives 0.
		int stateOptionIndex = LbUtil.FindIndexFromHashCodeInList( stateDef.stateOptionsHashCode, LbStateOptions.GetNames( typeof(LbStateOptions) ) );
		mOptions = (LbStateOptions)(stateOptionIndex == -1 ? 0 : stateOptionIndex);

		ApplyStateParamDef( stateDef.defaultParams );
	}

	public void ApplyStateParamDef( LbState.ParamDef paramDef )
	{
		mParamInt = paramDef.intParam;
		mParamFloat = paramDef.floatParam;
		// As with the options, the matched name position becomes the event ID, and no match gives
		// value 0.
		int eventIDIndex = LbUtil.FindIndexFromHashCodeInList( paramDef.eventIDParam, LbEventID.GetNames(typeof(LbEventID)) );
		mParamEventID = (LbEventID)(eventIDIndex == -1 ? 0 : eventIDIndex);
	}

	public void					SetParentMachine(LbStateMachine parent) { mParentMachine = parent; }

	public void					Clear() { mTimeOnEnter = 0.0f; }
	/// <summary>
	/// ElapsedTime then returns the seconds since this call, while after Clear it returns Time.time
	/// itself.
	/// </summary>
	public void					ResetElapsedTime() { mTimeOnEnter = Time.time; }
	public float				ElapsedTime() { return Time.time - mTimeOnEnter; }

	/// <summary>
	/// Queues the internal event.
	/// </summary>
	/// <returns><c>true</c>, if internal event was queued, <c>false</c> otherwise.</returns>
	/// <param name="eventID">Event ID.</param>
	/// <param name="data">Data.</param>
	public bool	QueueInternalEvent(LbEventID eventID, LbEventData data = null)
	{
		// Without a parent machine the event is dropped and false is returned.
		if (mParentMachine != null)
			return mParentMachine.QueueInternalEvent(eventID, data);

		return false;
	}

	/// <summary>
	/// Queues the high priority internal event.
	/// </summary>
	/// <returns><c>true</c>, if internal event was queued, <c>false</c> otherwise.</returns>
	/// <param name="eventID">Event ID.</param>
	/// <param name="data">Data.</param>
	public bool QueueHighPriorityInternalEvent(LbEventID eventID, LbEventData data = null)
	{
		if (mParentMachine != null)
			return mParentMachine.QueueHighPriorityInternalEvent(eventID, data);

		return false;
	}

	public void ClearEventQueue()
	{
		// Clears the parent's transition queue and does nothing when there is no parent.
		if (mParentMachine != null)
			mParentMachine.ClearTransitionQueue();
	}

	public bool QueueStateChangeTo(string stateName, LbEventData data = null)
	{
		if (mParentMachine != null)
			return mParentMachine.QueueChangeStateTo(stateName, data);

		return false;
	}

	public override int			GetHashCode() { return mCode; }
	public string				GetNameDebug() { return String.Empty; }

#region ILbEventListener implementation

	public virtual void			OnStateInitialize() {}
	public virtual void			OnStateEnter(LbEventID eventID = LbEventID.NULL, LbEventData data = null) {}
	public virtual void			OnStateUpdate() {}
	public virtual void			OnStateExit(LbEventID eventID = LbEventID.NULL, LbEventData data = null) {}

	/// <summary>
	/// By default every event is ignored and false is returned, and subclasses override this to
	/// react.
	/// </summary>
	public virtual bool			NotifyEvent(LbEventID eventID, LbEventData data = null) {return false; }

#endregion
}

using System;
using System.Collections.Generic;
using UnityEngine;

//---------------------------------------------------------------------------
// Runs LbState subclasses named by class name. The transition table is set
// up in the inspector: on an event, the current state (or StateAny) moves to
// the state the table names; events without a transition go to the current
// state's NotifyEvent. States can also queue events or state changes, which
// are handled at the start of the next Update.
//---------------------------------------------------------------------------
public class LbStateMachine : MonoBehaviour
{
	public const string		mcAnyState = "StateAny";

	[Serializable]
	public class Transition
	{
		public string		mFromState;		// "" or "StateAny": from any state
		public LbEventID	mEvent;
		public string		mToState;

		public Transition() {}
		public Transition(string fromState, LbEventID eventID, string toState)
		{
			mFromState = fromState;
			mEvent = eventID;
			mToState = toState;
		}
	}

	// Inspector
	public string					mInitialState;
	public List<Transition>			mTransitions = new List<Transition>();
	public List<LbState.StateDef>	mStateDefs = new List<LbState.StateDef>();

	[NonSerialized]
	public bool						mIsInitialized;

	protected class QueuedItem
	{
		public LbEventID	mEvent;
		public string		mStateName;	// set for a queued state change
		public LbEventData	mData;
	}

	protected GameObject						mOwnerGameObject;
	protected LbState							mCurrentState;
	protected Dictionary<string, LbState>		mStates = new Dictionary<string, LbState>();
	protected LinkedList<QueuedItem>			mQueue = new LinkedList<QueuedItem>();

	protected static Dictionary<string, Type>	msStateTypes = new Dictionary<string, Type>();

	//------------------------------------------------------
	// Setup
	//------------------------------------------------------
	// Creates the states the table names and calls their OnStateInitialize.
	public void InitStateMachine()
	{
		if (mIsInitialized)
			return;
		mIsInitialized = true;

		GetState(mInitialState);
		foreach (Transition transition in mTransitions)
		{
			if (!IsAnyState(transition.mFromState))
				GetState(transition.mFromState);
			GetState(transition.mToState);
		}
	}

	public void SetOwnerGameObject(GameObject owner)
	{
		mOwnerGameObject = owner;
	}

	// Drops queued events and starts over in the initial state.
	public void ResetCurrentState()
	{
		if (!mIsInitialized)
			InitStateMachine();

		mQueue.Clear();
		// the state left behind is exited first (a tutorial state lifts its input limit as it goes)
		LbState left = mCurrentState;
		mCurrentState = null;
		if (left != null)
			left.OnStateExit(LbEventID.NULL, null);
		EnterInitialState();
	}

	//------------------------------------------------------
	// Queries
	//------------------------------------------------------
	public bool CurrentStateIs(int stateNameHashCode)
	{
		return mCurrentState != null && mCurrentState.GetHashCode() == stateNameHashCode;
	}

	public string CurrentStateName()
	{
		return mCurrentState != null ? mCurrentState.GetType().Name : string.Empty;
	}

	//------------------------------------------------------
	// Events
	//------------------------------------------------------
	// An event from outside: handled right away.
	public bool NotifyEvent(LbEventID eventID, LbEventData data = null)
	{
		return HandleEvent(eventID, data);
	}

	public bool SendInternalEventImmediate(LbEventID eventID, LbEventData data = null)
	{
		return HandleEvent(eventID, data);
	}

	public bool QueueInternalEvent(LbEventID eventID, LbEventData data = null)
	{
		mQueue.AddLast(new QueuedItem { mEvent = eventID, mData = data });
		return true;
	}

	public bool QueueHighPriorityInternalEvent(LbEventID eventID, LbEventData data = null)
	{
		mQueue.AddFirst(new QueuedItem { mEvent = eventID, mData = data });
		return true;
	}

	public bool QueueChangeStateTo(string stateName, LbEventData data = null)
	{
		if (FindStateType(stateName) == null)
		{
			Debug.LogError("LbStateMachine: no state class named '" + stateName + "'");
			return false;
		}
		mQueue.AddLast(new QueuedItem { mEvent = LbEventID.NULL, mStateName = stateName, mData = data });
		return true;
	}

	public void ClearTransitionQueue()
	{
		mQueue.Clear();
	}

	public bool ChangeStateTo(string stateName, LbEventData data = null)
	{
		EnsureStarted();

		LbState next = GetState(stateName);
		if (next == null)
			return false;

		ChangeState(next, LbEventID.NULL, data);
		return true;
	}

	//------------------------------------------------------
	// MonoBehaviour
	//------------------------------------------------------
	void Start()
	{
		EnsureStarted();
	}

	void Update()
	{
		EnsureStarted();

		// Only what was queued before this frame; what the states queue now waits for the next one.
		for (int count = mQueue.Count; count > 0 && mQueue.Count > 0; --count)
		{
			QueuedItem item = mQueue.First.Value;
			mQueue.RemoveFirst();

			if (item.mStateName != null)
				ChangeStateTo(item.mStateName, item.mData);
			else
				HandleEvent(item.mEvent, item.mData);
		}

		// a transition above can despawn the owner (a pooled tile): its new state waits until it is active again
		if (mCurrentState != null && gameObject.activeInHierarchy)
			mCurrentState.OnStateUpdate();
	}

	//------------------------------------------------------
	// Internal
	//------------------------------------------------------
	protected void EnsureStarted()
	{
		if (!mIsInitialized)
			InitStateMachine();
		if (mCurrentState == null)
			EnterInitialState();
	}

	protected void EnterInitialState()
	{
		LbState initial = GetState(mInitialState);
		if (initial != null)
			EnterState(initial, LbEventID.NULL, null);
	}

	protected bool HandleEvent(LbEventID eventID, LbEventData data)
	{
		EnsureStarted();

		Transition transition = FindTransition(eventID);
		if (transition != null)
		{
			LbState next = GetState(transition.mToState);
			if (next != null)
			{
				ChangeState(next, eventID, data);
				return true;
			}
		}

		if (mCurrentState != null)
			return mCurrentState.NotifyEvent(eventID, data);

		return false;
	}

	protected Transition FindTransition(LbEventID eventID)
	{
		string current = CurrentStateName();
		Transition fromAny = null;
		foreach (Transition transition in mTransitions)
		{
			if (transition.mEvent != eventID)
				continue;
			if (transition.mFromState == current)
				return transition;
			if (fromAny == null && IsAnyState(transition.mFromState))
				fromAny = transition;
		}
		return fromAny;
	}

	protected void ChangeState(LbState next, LbEventID eventID, LbEventData data)
	{
		if (mCurrentState != null)
			mCurrentState.OnStateExit(eventID, data);

		EnterState(next, eventID, data);
	}

	protected void EnterState(LbState state, LbEventID eventID, LbEventData data)
	{
		mCurrentState = state;
		state.ResetElapsedTime();
		state.OnStateEnter(eventID, data);
	}

	protected static bool IsAnyState(string stateName)
	{
		return string.IsNullOrEmpty(stateName) || stateName == mcAnyState;
	}

	// One instance per state class and machine, initialized once when created.
	protected LbState GetState(string stateName)
	{
		if (string.IsNullOrEmpty(stateName))
			return null;

		LbState state;
		if (mStates.TryGetValue(stateName, out state))
			return state;

		Type stateType = FindStateType(stateName);
		if (stateType == null)
		{
			Debug.LogError("LbStateMachine: no state class named '" + stateName + "'");
			return null;
		}

		state = (LbState)Activator.CreateInstance(stateType);
		state.SetParentMachine(this);
		int nameHashCode = stateName.GetHashCode();
		foreach (LbState.StateDef stateDef in mStateDefs)
		{
			if (stateDef != null && stateDef.nameHashCode == nameHashCode)
			{
				if (stateDef.defaultParams == null)
				{
					stateDef.defaultParams = new LbState.ParamDef();
					stateDef.defaultParams.Clear();
				}
				state.ApplyStateDef(stateDef);
			}
		}
		mStates[stateName] = state;

		state.OnStateInitialize();
		return state;
	}

	protected static Type FindStateType(string stateName)
	{
		if (string.IsNullOrEmpty(stateName))
			return null;

		Type stateType;
		lock (msStateTypes)
		{
			if (msStateTypes.TryGetValue(stateName, out stateType))
				return stateType;

			foreach (System.Reflection.Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type[] types;
				try { types = assembly.GetTypes(); }
				catch (System.Reflection.ReflectionTypeLoadException e) { types = e.Types; }

				foreach (Type type in types)
				{
					if (type != null && (type.Name == stateName || type.FullName == stateName)
						&& !type.IsAbstract && typeof(LbState).IsAssignableFrom(type))
					{
						stateType = type;
						break;
					}
				}
				if (stateType != null)
					break;
			}
			msStateTypes[stateName] = stateType;
		}
		return stateType;
	}
}

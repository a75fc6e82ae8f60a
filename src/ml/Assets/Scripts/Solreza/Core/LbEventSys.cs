using System;
using System.Collections.Generic;
using UnityEngine;

//---------------------------------------------------------------------------
// The game's event hub: listeners subscribe per event id, Broadcast reaches
// every listener of that id, SendTo reaches one listener directly.
//---------------------------------------------------------------------------
public class LbEventSys : MonoSingleton<LbEventSys>
{
	// Shared scratch payload for senders that do not want to allocate.
	public static LbEventData		msDataBuffer = new LbEventData();

	protected Dictionary<LbEventID, List<ILbEventListener>>	mListeners = new Dictionary<LbEventID, List<ILbEventListener>>();

	//------------------------------------------------------
	public void AddListener(ILbEventListener listener, LbEventID eventID)
	{
		if (listener == null)
			return;

		List<ILbEventListener> list;
		if (!mListeners.TryGetValue(eventID, out list))
		{
			list = new List<ILbEventListener>();
			mListeners[eventID] = list;
		}
		if (!list.Contains(listener))
			list.Add(listener);
	}

	public void RemoveListener(ILbEventListener listener, LbEventID eventID)
	{
		List<ILbEventListener> list;
		if (mListeners.TryGetValue(eventID, out list))
			list.Remove(listener);
	}

	//------------------------------------------------------
	// Returns true when at least one listener handled the event.
	public bool Broadcast(LbEventID eventID, LbEventData data = null)
	{
		List<ILbEventListener> list;
		if (!mListeners.TryGetValue(eventID, out list) || list.Count == 0)
			return false;

		bool handled = false;
		foreach (ILbEventListener listener in list.ToArray())
		{
			if (IsGone(listener))
			{
				list.Remove(listener);
				continue;
			}
			// Skip listeners an earlier one removed during this broadcast.
			if (list.Contains(listener))
				handled |= listener.NotifyEvent(eventID, data);
		}
		return handled;
	}

	public bool Broadcast<T>(LbEventID eventID, T param0 = default(T))
	{
		return Broadcast(eventID, MakeData(param0));
	}

	public bool Broadcast<T>(LbEventID eventID, T param0, T param1)
	{
		return Broadcast(eventID, MakeData(param0, param1));
	}

	//------------------------------------------------------
	public bool SendTo(ILbEventListener listener, LbEventID eventID, LbEventData data = null)
	{
		if (listener == null || IsGone(listener))
			return false;

		return listener.NotifyEvent(eventID, data);
	}

	public bool SendTo<T>(ILbEventListener listener, LbEventID eventID, T param0)
	{
		return SendTo(listener, eventID, MakeData(param0));
	}

	//------------------------------------------------------
	// Internal
	//------------------------------------------------------
	// Wraps plain values: ints go to miParam0/miParam1, floats to mfParam, vectors to mvParam.
	protected static LbEventData MakeData(params object[] values)
	{
		if (values.Length == 1 && values[0] is LbEventData)
			return (LbEventData)values[0];

		LbEventData data = new LbEventData();
		int intIndex = 0;
		foreach (object value in values)
		{
			if (value is float)
				data.mfParam = (float)value;
			else if (value is Vector3)
				data.mvParam = (Vector3)value;
			else if (value is Vector2)
				data.mvParam = (Vector2)value;
			else if (value is IConvertible && !(value is string))
			{
				int intValue = Convert.ToInt32(value);
				if (intIndex++ == 0)
					data.miParam0 = intValue;
				else
					data.miParam1 = intValue;
			}
		}
		return data;
	}

	// Listeners that are destroyed Unity objects are dropped instead of called.
	protected static bool IsGone(ILbEventListener listener)
	{
		UnityEngine.Object unityObject = listener as UnityEngine.Object;
		return ((object)unityObject != null) && unityObject == null;
	}
}

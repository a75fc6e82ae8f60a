using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

//---------------------------------------------------------------------------
// Runs actions on the main thread: Run can be called from any thread (e.g.
// task continuations); the actions run in order in the runner's next Update.
// The runner lives in the boot scene and survives scene loads; if none exists
// when Run is called from a non-pool thread, one is created.
//---------------------------------------------------------------------------
public class UnityMainThreadRunner : MonoBehaviour
{
	protected static UnityMainThreadRunner	msInstance;
	protected static readonly Queue<Action>	msActions = new Queue<Action>();

	public static void Run(Action action)
	{
		if (action == null)
			return;

		lock (msActions)
			msActions.Enqueue(action);

		// Only the main thread may create objects, so thread-pool threads just enqueue and rely on
		// an existing runner.
		if (msInstance == null && !Thread.CurrentThread.IsThreadPoolThread)
		{
			GameObject go = new GameObject("UnityMainThreadRunner");
			go.AddComponent<UnityMainThreadRunner>();
		}
	}

	//------------------------------------------------------
	void Awake()
	{
		if (msInstance != null && msInstance != this)
		{
			// Only the duplicate component goes. Its OnDestroy returns early, so the queue is
			// kept.
			Destroy(this);
			return;
		}
		msInstance = this;
		DontDestroyOnLoad(gameObject);
	}

	// The pending actions belong to the world being torn down.
	void OnDestroy()
	{
		if (msInstance != this)
			return;
		msInstance = null;
		lock (msActions)
			msActions.Clear();
	}

	void Update()
	{
		int count;
		lock (msActions)
			count = msActions.Count;

		// Only actions queued before this loop run now. Ones they queue wait for the next frame.
		while (count-- > 0)
		{
			Action action;
			lock (msActions)
			{
				if (msActions.Count == 0)
					break;
				action = msActions.Dequeue();
			}

			// Runs outside the lock so other threads can still enqueue. A throwing action is
			// logged and the rest still run.
			try { action(); }
			catch (Exception e) { Debug.LogException(e); }
		}
	}
}

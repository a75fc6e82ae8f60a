// Stand-in for Unity's engine: MonoBehaviour, coroutines and the yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float mSeconds;
		public WaitForSeconds(float seconds) { mSeconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal readonly Stack<IEnumerator> mStack = new Stack<IEnumerator>();
		internal readonly MonoBehaviour mOwner;
		internal bool mDone;
		internal object mWait;        // what the top of the stack yielded last
		internal float mResumeTime;
		internal int mStepFrame;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine) { mOwner = owner; mStack.Push(routine); }

		// Runs until the next yield that has to wait. Returns when waiting or done.
		internal void Step()
		{
			mWait = null;
			mStepFrame = Time.frameCount;
			while (mStack.Count > 0)
			{
				IEnumerator top = mStack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); mStack.Clear(); break; }
				if (mDone) return;   // stopped from inside
				if (!more) { mStack.Pop(); continue; }
				object y = top.Current;
				if (y is IEnumerator nested) { mStack.Push(nested); continue; }
				if (y is Coroutine c && c.mDone) continue;
				mWait = y;
				if (y is WaitForSeconds w) mResumeTime = Time.time + w.mSeconds;
				return;
			}
			mDone = true;
		}

		internal bool ReadyInUpdate()
		{
			if (mWait is WaitForEndOfFrame) return false;
			if (mWait is WaitForSeconds) return Time.time >= mResumeTime;
			if (mWait is Coroutine c) return c.mDone;
			return true;
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool mAwoken, mStarted, mLive;
		internal readonly List<Coroutine> mCoroutines = new List<Coroutine>();

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (routine == null) return null;
			var c = new Coroutine(this, routine);
			if (!gameObject.activeInHierarchy)
			{
				Debug.LogWarning("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
				c.mDone = true;
				return c;
			}
			mCoroutines.Add(c);
			EngineLoop.sCoroutines.Add(c);
			c.Step();
			return c;
		}
		public void StopAllCoroutines() { foreach (Coroutine c in mCoroutines.ToArray()) Stop(c); }
		void Stop(Coroutine c) { c.mDone = true; c.mStack.Clear(); mCoroutines.Remove(c); }

		// Called by the frame loop: the Unity messages, found by name on the script's class.
		internal void Message(string methodName)
		{
			MethodInfo m = EngineLoop.Lifecycle(GetType(), methodName);
			if (m == null) return;
			try
			{
				object result = m.Invoke(this, null);
				// Unlike this stub, which starts a coroutine for any message that returns an
				// IEnumerator, Unity runs only certain messages such as Start as coroutines and
				// reports an error for an Update declared that way.
				if (result is IEnumerator routine) StartCoroutine(routine);
			}
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
		}
	}
}

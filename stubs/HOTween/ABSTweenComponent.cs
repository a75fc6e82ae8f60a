// Stand-in for HOTween (Holoville's tween engine for Unity): ABSTweenComponent, the timing shared by Tweener and Sequence.
using System;

namespace Holoville.HOTween.Core
{
	public abstract class ABSTweenComponent
	{
		internal float mDuration;
		internal int mLoops = 1;
		internal LoopType mLoopType = LoopType.Restart;
		internal float mDelayLeft;
		internal TweenDelegate.TweenCallback mOnComplete;
		internal TweenDelegate.TweenCallbackWParms mOnUpdate;
		internal object[] mOnUpdateParms;
		internal bool mPlaying = true;
		bool mStarted;
		float mFullElapsed;
		int mCompletedLoops;

		public float duration { get { return mDuration; } }
		// Time inside the current loop.
		public float position { get; private set; }
		public bool isComplete { get; private set; }
		public bool destroyed { get; private set; }

		public void Play()
		{
			mPlaying = true;
			if (!destroyed && !isComplete) HOTween.Add(this);
		}

		public void Kill()
		{
			destroyed = true;
			HOTween.Remove(this);
		}

		// Captures the start values (first frame the tween runs).
		protected virtual void Startup() { }
		// Shows the state at time t of one loop (t already mirrored for the backward half of a yoyo).
		protected abstract void Render(float t, int loop, bool backwards);

		// Advances by dt; true when the tween is finished or dead.
		internal bool Update(float dt)
		{
			if (destroyed) return true;
			if (!mPlaying) return false;
			if (mDelayLeft > 0f)
			{
				mDelayLeft -= dt;
				if (mDelayLeft > 0f) return false;
				dt = -mDelayLeft;
				mDelayLeft = 0f;
			}
			EnsureStarted();
			mFullElapsed += dt;
			int loopsTotal = mLoops < 0 ? int.MaxValue : Math.Max(mLoops, 1);
			int loop = 0;
			float pos = mDuration;
			bool done = mDuration <= 0f;
			if (!done)
			{
				loop = (int)Math.Min(mFullElapsed / mDuration, int.MaxValue - 1);
				done = loop >= loopsTotal;
				if (done) loop = loopsTotal - 1;
				else pos = mFullElapsed - loop * mDuration;
			}
			while (mCompletedLoops < loop && !destroyed)
			{
				RenderLoop(mDuration, mCompletedLoops);
				mCompletedLoops++;
			}
			if (!destroyed) RenderLoop(pos, loop);
			if (destroyed) return true;
			if (mOnUpdate != null) mOnUpdate(new TweenEvent(this, mOnUpdateParms));
			if (done)
			{
				isComplete = true;
				FireComplete();
				return true;
			}
			return false;
		}

		// Used by a Sequence that owns this tween: show time t of its first loop.
		internal void Goto(float t)
		{
			EnsureStarted();
			RenderLoop(t, 0);
		}

		internal void FireComplete()
		{
			if (mOnComplete != null) mOnComplete();
		}

		internal void EnsureStarted()
		{
			if (mStarted) return;
			mStarted = true;
			Startup();
		}

		void RenderLoop(float pos, int loop)
		{
			position = pos;
			bool backwards = mLoopType == LoopType.Yoyo && (loop & 1) == 1;
			Render(backwards ? mDuration - pos : pos, loop, backwards);
		}
	}
}

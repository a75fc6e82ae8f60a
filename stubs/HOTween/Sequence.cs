// Stand-in for HOTween (Holoville's tween engine for Unity): Sequence, tweens, intervals and callbacks played one after another.
using System;
using System.Collections.Generic;
using Holoville.HOTween.Core;

namespace Holoville.HOTween
{
	public class Sequence : ABSTweenComponent
	{
		class Item
		{
			public float start;
			public ABSTweenComponent tween;
			public TweenDelegate.TweenCallbackWParms callback;
			public object[] parms;
			public bool passed;
		}

		readonly List<Item> mItems = new List<Item>();
		int mRenderedLoop = -1;
		float mPrevTime;

		// A sequence waits for Play().
		public Sequence(SequenceParms parms)
		{
			if (parms != null) parms.ApplyTo(this);
			mPlaying = false;
		}

		public float AppendInterval(float duration)
		{
			mDuration += duration;
			return mDuration;
		}

		// The tween leaves the engine's own list: the sequence plays it.
		public float Append(ABSTweenComponent tween)
		{
			HOTween.Remove(tween);
			mItems.Add(new Item { start = mDuration, tween = tween });
			mDuration += tween.duration;
			return mDuration;
		}

		public float AppendCallback(TweenDelegate.TweenCallbackWParms callback, params object[] callbackParms)
		{
			mItems.Add(new Item { start = mDuration, callback = callback, parms = callbackParms });
			return mDuration;
		}

		protected override void Render(float t, int loop, bool backwards)
		{
			if (loop != mRenderedLoop)
			{
				mRenderedLoop = loop;
				mPrevTime = backwards ? float.MaxValue : -1f;
				foreach (Item item in mItems) item.passed = false;
			}
			foreach (Item item in mItems)
			{
				if (destroyed) return;
				if (item.tween != null)
				{
					if (item.tween.destroyed || t < item.start) continue;
					item.tween.Goto(Math.Min(t - item.start, item.tween.duration));
					if (!item.passed && t >= item.start + item.tween.duration)
					{
						item.passed = true;
						item.tween.FireComplete();
					}
				}
				else
				{
					bool crossed = backwards ? (item.start >= t && item.start < mPrevTime) : (item.start <= t && item.start > mPrevTime);
					if (crossed) item.callback(new TweenEvent(this, item.parms));
				}
			}
			mPrevTime = t;
		}
	}
}

// Stand-in for HOTween (Holoville's tween engine for Unity): TweenParms, the chained settings of one tween.
using System.Collections.Generic;
using Holoville.HOTween.Core;

namespace Holoville.HOTween
{
	public class TweenParms : ABSTweenParms
	{
		internal struct PropValue
		{
			public string name;
			public object value;
			public bool relative;
		}

		internal readonly List<PropValue> mProps = new List<PropValue>();
		internal EaseType mEase = EaseType.EaseOutQuad;

		public TweenParms Prop(string propName, object endValue) { return Prop(propName, endValue, false); }
		public TweenParms Prop(string propName, object endValue, bool isRelative)
		{
			mProps.Add(new PropValue { name = propName, value = endValue, relative = isRelative });
			return this;
		}
		public TweenParms Ease(EaseType easeType) { mEase = easeType; return this; }
		public TweenParms Delay(float delay) { mDelay = delay; return this; }
		public TweenParms Loops(int loops, LoopType loopType) { mLoops = loops; mLoopType = loopType; return this; }
		public TweenParms OnComplete(TweenDelegate.TweenCallback function) { mOnComplete = function; return this; }
		public TweenParms OnUpdate(TweenDelegate.TweenCallbackWParms function, params object[] funcParms)
		{
			mOnUpdate = function;
			mOnUpdateParms = funcParms;
			return this;
		}
	}
}

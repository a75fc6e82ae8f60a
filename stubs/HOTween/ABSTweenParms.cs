// Stand-in for HOTween (Holoville's tween engine for Unity): ABSTweenParms, what TweenParms and SequenceParms share.
namespace Holoville.HOTween.Core
{
	public abstract class ABSTweenParms
	{
		internal int mLoops = 1;
		internal LoopType mLoopType = LoopType.Restart;
		internal float mDelay;
		internal TweenDelegate.TweenCallback mOnComplete;
		internal TweenDelegate.TweenCallbackWParms mOnUpdate;
		internal object[] mOnUpdateParms;

		internal void ApplyTo(ABSTweenComponent tween)
		{
			tween.mLoops = mLoops;
			tween.mLoopType = mLoopType;
			tween.mDelayLeft = mDelay;
			tween.mOnComplete = mOnComplete;
			tween.mOnUpdate = mOnUpdate;
			tween.mOnUpdateParms = mOnUpdateParms;
		}
	}
}

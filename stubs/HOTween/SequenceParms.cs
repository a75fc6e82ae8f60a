// Stand-in for HOTween (Holoville's tween engine for Unity): SequenceParms, the chained settings of a Sequence.
using Holoville.HOTween.Core;

namespace Holoville.HOTween
{
	public class SequenceParms : ABSTweenParms
	{
		public SequenceParms Loops(int loops, LoopType loopType) { mLoops = loops; mLoopType = loopType; return this; }
		public SequenceParms OnComplete(TweenDelegate.TweenCallback function) { mOnComplete = function; return this; }
	}
}

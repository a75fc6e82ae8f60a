// Stand-in for HOTween (Holoville's tween engine for Unity): TweenEvent, the data handed to callbacks.
using Holoville.HOTween.Core;

namespace Holoville.HOTween
{
	public class TweenEvent
	{
		public readonly ABSTweenComponent tween;
		public readonly object[] parms;

		public TweenEvent(ABSTweenComponent tween, object[] parms)
		{
			this.tween = tween;
			this.parms = parms;
		}
	}
}

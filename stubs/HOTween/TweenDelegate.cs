// Stand-in for HOTween (Holoville's tween engine for Unity): TweenDelegate, the callback types.
namespace Holoville.HOTween.Core
{
	public class TweenDelegate
	{
		public delegate void TweenCallback();
		public delegate void TweenCallbackWParms(TweenEvent callbackData);
	}
}

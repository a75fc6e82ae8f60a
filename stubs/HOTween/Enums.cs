// Stand-in for HOTween (Holoville's tween engine for Unity): EaseType and LoopType.
namespace Holoville.HOTween
{
	public enum EaseType
	{
		Linear,
		EaseOutQuad,
		EaseInCubic,
		EaseOutCubic,
		EaseInOutCubic,
		EaseInOutSine,
		EaseInQuint,
		EaseInBack,
		EaseOutBack,
		EaseInOutCirc,
	}

	public enum LoopType
	{
		Restart,
		Yoyo,
		Incremental,
	}
}

/*
 * Two options: DoNothing (0) or EnableThenPlay (1), numbered implicitly.
 */
namespace AnimationOrTween
{
	public enum EnableCondition
	{
		DoNothing = 0,
		EnableThenPlay,
	}
}

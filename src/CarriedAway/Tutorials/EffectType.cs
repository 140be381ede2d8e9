/*
 * Transition effects with implicit values, from Fade (0) to SlideToFromBottom (4).
 */
namespace CarriedAway.Tutorials
{
	public enum EffectType
	{
		Fade,
		SlideToFromRight,
		SlideToFromLeft,
		SlideToFromTop,
		SlideToFromBottom
	}
}

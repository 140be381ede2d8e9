/*
 * Anti-aliasing settings; Disabled is implicitly 0, and x4 and x8 equal their sample counts.
 */
namespace CarriedAway.Options
{
	public enum AntiAliasing
	{
		Disabled,
		MultiSamplingx2 = 1,
		MultiSamplingx4 = 4,
		MultiSamplingx8 = 8,
	}
}

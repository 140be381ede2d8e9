/*
 * Slope point kinds: Curve is 0 and Hard is 1.
 */
namespace CarriedAway.Sandbox
{
	public enum SlopePointType
	{
		Curve,
		Hard
	}
}

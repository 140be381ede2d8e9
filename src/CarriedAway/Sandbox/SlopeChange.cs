/*
 * Slope direction changes: UpToDown is 0 and DownToUp is 1.
 */
namespace CarriedAway.Sandbox
{
	public enum SlopeChange
	{
		UpToDown,
		DownToUp
	}
}

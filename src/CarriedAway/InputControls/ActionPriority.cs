/*
 * Action priorities where a lower number means higher priority: High is 0.
 */
namespace CarriedAway.InputControls
{
	public enum ActionPriority
	{
		High = 0,
		Medium = 1,
		Low = 2,
	}
}

/*
 * Objective states, starting at Pending (0), then Complete and Failed.
 */
namespace CarriedAway.Objectives
{
	public enum ObjectiveStatus
	{
		Pending = 0,
		Complete = 1,
		Failed = 2
	}
}

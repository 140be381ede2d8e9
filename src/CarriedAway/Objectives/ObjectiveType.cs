/*
 * Objective kinds, numbered explicitly from Budget (0) to Trophy (5).
 */
namespace CarriedAway.Objectives
{
	public enum ObjectiveType
	{
		Budget = 0,
		RiderToTop = 1,
		RiderDeath = 2,
		Structure = 3,
		Stars = 4,
		Trophy = 5
	}
}

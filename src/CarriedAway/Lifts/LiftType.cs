/*
 * Lift kinds with implicit values: Chair 0, Drag 1, Gondola 2.
 */
namespace CarriedAway.Lifts
{
	public enum LiftType
	{
		Chair,
		Drag,
		Gondola
	}
}

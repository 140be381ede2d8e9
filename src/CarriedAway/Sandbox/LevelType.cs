/*
 * Level kinds with implicit values 0 to 5; unknown is last.
 */
namespace CarriedAway.Sandbox
{
	public enum LevelType
	{
		chair,
		drag,
		gondola,
		jump,
		combo,
		unknown
	}
}

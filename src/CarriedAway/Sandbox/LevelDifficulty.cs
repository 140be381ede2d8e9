/*
 * Level difficulties in rising order, Green (0) through Black (3).
 */
namespace CarriedAway.Sandbox
{
	public enum LevelDifficulty
	{
		Green,
		Blue,
		Red,
		Black
	}
}

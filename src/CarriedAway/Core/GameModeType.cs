/*
 * Game modes numbered 0 to 4, with None as the last, 4.
 */
namespace CarriedAway.Core
{
	public enum GameModeType
	{
		MapEditor = 0,
		Builder = 1,
		Simulation = 2,
		MainMenu = 3,
		None = 4
	}
}

/*
 * Main menu modes: homescreen is 0 and workshop is 1.
 */
namespace CarriedAway.MainMenu
{
	public enum mainMenuMode
	{
		homescreen = 0,
		workshop = 1
	}
}

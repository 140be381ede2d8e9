/*
 * Item placement modes with implicit values: GameItem 0, Scenery 1, Load 2.
 */
namespace CarriedAway.Sandbox
{
	public enum ItemPlaceMode
	{
		GameItem,
		Scenery,
		Load
	}
}

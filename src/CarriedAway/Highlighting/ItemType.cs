/*
 * Highlightable item kinds: mapItem 0, graphItem 1, and empty 2.
 */
namespace CarriedAway.Highlighting
{
	public enum ItemType
	{
		mapItem = 0,
		graphItem = 1,
		empty = 2
	}
}

/*
 * Mouse buttons: 0–2 match Unity's button indices, and NONE (-1) means no button.
 */
namespace CarriedAway.InputControls
{
	public enum MouseButton
	{
		NONE = 	-1,
		LEFT = 	0,
		RIGHT = 	1,
		MIDDLE = 	2
	}
}

/*
 * Input event kinds, one bit each from 17 to 22, above every InputControl value.
 */
namespace CarriedAway.InputControls
{
	public enum InputEventType
	{
		DOWN = 1 << 17,
		HOLDPAUSE = 1 << 18,
		UP = 1 << 19,
		HOLDUP = 1 << 20,
		CLICK = 1 << 21,
		HOLD = 1 << 22
	}
}

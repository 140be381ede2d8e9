namespace CarriedAway.InputControls
{
	/// <summary>
	/// SHOULD ONLY ATTACH TO ITEM CONTROLS!
	/// </summary>
	public enum InputType
	{
		KEYBOARD = 1 << 15,
		MOUSE = 1 << 16,
		/// <summary>
		/// BOTH sets both bits: 32768 | 65536 = 98304.
		/// </summary>
		BOTH = KEYBOARD | MOUSE
	}
}

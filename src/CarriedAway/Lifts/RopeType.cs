namespace CarriedAway.Lifts
{
	/// <summary>
	/// Manual sets slack position manually (requires user input after creating).
	/// Automatic sets position after creation.
	/// </summary>
	public enum RopeType
	{
		/// <summary>
		/// Manual is 0, so an unset rope type is manual.
		/// </summary>
		Manual,
		Automatic
	}
}

namespace CarriedAway.Builder
{
	public enum GraphType
	{
		Tower = 0,
		Jump = 1,
		/// <summary>
		/// None is 2, not zero, so the default value is Tower.
		/// </summary>
		None = 2 // no graph being edited.
	}
}

namespace CarriedAway.Sandbox
{
    /// <summary>
    /// Pairs a limited map item type with how many of it may be placed in the builder.
    /// </summary>
    [System.Serializable]
    public class MapItemResourcePair
    {
        public MapItemType type;
        public int amount;

        public MapItemResourcePair(MapItemType type, int amount)
        {
            this.type = type;
            this.amount = amount;
        }
    }
}

using CarriedAway.Builder;

namespace CarriedAway.Sandbox
{
    /// <summary>
    /// Pairs a buildable part type with the most of that type that may be placed; -1 means no cap.
    /// </summary>
    [System.Serializable]
    public class ResourceMaxPair
    {
        public GraphItemType type;
        public int amount;

        public ResourceMaxPair(GraphItemType type, int amount)
        {
            this.type = type;
            this.amount = amount;
        }
    }
}

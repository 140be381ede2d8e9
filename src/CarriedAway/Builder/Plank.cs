namespace CarriedAway.Builder
{
    /// <summary>
    /// A wooden beam: a link that is saved with its length and collides with the map while it is
    /// built. Jump extends it.
    /// </summary>
    public class Plank : Link
    {
    }
}

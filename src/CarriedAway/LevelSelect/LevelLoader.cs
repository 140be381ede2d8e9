using CarriedAway.Steam.Workshop;

namespace CarriedAway.LevelSelect
{
    /// <summary>
    /// Hands a map to the next scene: the workshop browser leaves the level the player chose here.
    /// </summary>
    public static class LevelLoader
    {
        public static bool fromWorkshop;
        public static WorkshopSave workShopMapSave;
    }
}

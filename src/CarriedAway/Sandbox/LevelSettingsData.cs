using System.Collections.Generic;
using CarriedAway.Environment;

namespace CarriedAway.Sandbox
{
    /// <summary>
    /// The per-level settings saved with a map: name, budget, terrain and style presets, and the
    /// caps on buildable parts and map items.
    /// </summary>
    [System.Serializable]
    public class LevelSettingsData
    {
        public string levelName;
        public int budget;
        public SceneMeshSettings meshSettings;
        public StyleSettings styleSettings;
        public List<ResourceMaxPair> maxResources;
        public List<MapItemResourcePair> maxMapItemResources;
    }
}

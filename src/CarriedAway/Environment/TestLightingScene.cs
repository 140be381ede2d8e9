/*
 * Marks the environment as a test scene on start, then applies the assigned scene lighting
 * settings.
 */
using UnityEngine;

namespace CarriedAway.Environment
{
    public class TestLightingScene : MonoBehaviour
    {
        public SceneLightingSettings sceneLightSettings;

        private void Start()
        {
            EnvironmentPS.testScene = true;

            sceneLightSettings.Apply();
        }

    }
}

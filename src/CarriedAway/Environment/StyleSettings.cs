/*
 * A style asset that, on Apply, gives its mountain style to both the foreground and background
 * mountains, applies its lighting, then regenerates both meshes.
 */
using UnityEngine;
using CarriedAway.Lang;
using CarriedAway.Sandbox;

namespace CarriedAway.Environment
{
    [CreateAssetMenu(menuName = "Style Settings")]
    public class StyleSettings : ScriptableObject
    {
        public CarriedAway.Lang.StringSet.LanguageKey label;
        public bool enabled;

        public MountainStyleSettings styleSettings;
        public SceneLightingSettings environmentStyle;

        public void Apply()
        {
            MapEditor.instance.foreground.styleSettings = this.styleSettings;
            MapEditor.instance.backgroundMountains.styleSettings = this.styleSettings;
            this.environmentStyle.Apply();

            // Regeneration comes after the assignments so both meshes are rebuilt with the new
            // style.
            MapEditor.instance.foreground.Generate(false);
            MapEditor.instance.backgroundMountains.GenerateMesh(false);
        }
    }
}

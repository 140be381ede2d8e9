/*
 * Gives static access to the terrain editor's state. It finds the single TerrainEditMode in the
 * scene on first use and passes Clear, Save and Load to its TerrainAdjustmentBlock. It also adds
 * the background mountains' seed pair to the saved record and restores it after a load.
 */
using CarriedAway.TerrainGeneration;
using UnityEngine;

namespace CarriedAway.Sandbox
{
    public class TerrainEditMode : MapEditorMode
    {
        private static TerrainEditMode terrainEditMode;

        /// <summary>
        /// Cached after the first successful FindObjectOfType. If none is found, it logs an error
        /// on every access and returns null, and callers then throw when they touch members.
        /// </summary>
        public static TerrainEditMode instance
        {
            get
            {
                if (terrainEditMode == null)
                {
                    terrainEditMode = FindObjectOfType<TerrainEditMode>();
                }
                if (terrainEditMode == null)
                {
                    Debug.LogError("TerrainEditMode script not attached to any gameobject");
                }
                return terrainEditMode;
            }
        }

        public TerrainAdjustmentBlock terrain;
        public MountainGenerator backgroundMountains;

        /// <summary>
        /// Left empty because the end handles take input through their own InputManager
        /// subscriptions.
        /// </summary>
        protected override void inputHandler()
        { }

        public static void Clear()
        {
            instance.terrain.Clear();
        }

        public static TerrainDataOnDisk Save()
        {
            TerrainDataOnDisk save = instance.terrain.Save();
            save.bgPerlinOffset = new Vector2S(instance.backgroundMountains.xSeed, instance.backgroundMountains.zSeed);
            return save;
        }

        /// <summary>
        /// The background mountains get only their seed pair here; it is set after the terrain has
        /// loaded and redrawn.
        /// </summary>
        public static void Load(TerrainDataOnDisk load, bool slopeEditOn = false)
        {
            instance.terrain.Load(load, slopeEditOn);
            instance.backgroundMountains.xSeed = load.bgPerlinOffset.x;
            instance.backgroundMountains.zSeed = load.bgPerlinOffset.y;
        }
    }
}

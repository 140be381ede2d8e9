/*
 * Serializable record of one placed map item: its type, scale, rotation, floating flag, position
 * and whether the builder created it. MapItem.Load reads these values back. MapItemsSave groups
 * such records into two lists.
 */
using UnityEngine;
using System.Collections.Generic;
using CarriedAway.Builder;

namespace CarriedAway.Sandbox
{
    [System.Serializable]
    public class MapItemOnDisk
    {
        public MapItemType type2;
        public Vector3S scale;
        public Vector4S rotation;
        public bool isFloating;
        public Vector3S position;
        public bool isThisAMapItemThatWasCreatedInBuilderInsteadOfMapEditor;

        public MapItemOnDisk() { }

        /// <summary>
        /// Scale is taken as the local scale, but rotation and position are taken in world space
        /// from the item.
        /// </summary>
        public MapItemOnDisk(MapItem item)
        {
            type2 = item.type;
            scale = item.transform.localScale;
            rotation = item.transform.rotation;
            isFloating = item.isFloating;
            position = item.position;
            isThisAMapItemThatWasCreatedInBuilderInsteadOfMapEditor = item.isThisAMapItemThatWasCreatedInBuilderInsteadOfMapEditor;
        }
    }

    [System.Serializable]
    public class MapItemsSave
    {
        public List<MapItemOnDisk> mapItemsOnDisk = new List<MapItemOnDisk>();
        public List<MapItemOnDisk> hutItemsOnDisk = new List<MapItemOnDisk>();
    }
}

/*
 * Holds the catalogue of limited-stock map items and a stock amount for each type, both static so
 * callers reach them without the instance. Init loads every MapItem from Resources and, for each
 * limited one, registers its prefab, its icon and a stock entry starting at 0. The amount methods
 * look the type up in maxResources and log and fall back when it is missing. After a change they
 * raise MapEditorSettingsUpdated so listeners refresh.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CarriedAway.Sandbox
{
    public class MapItemResourceManager : SingletonA<MapItemResourceManager>
    {
        /// <summary>
        /// Stock per limited type, null until Init runs; every amount method reads it.
        /// </summary>
        public static List<MapItemResourcePair> maxResources;
        /// <summary>
        /// Icon per limited type, which the editor iterates to build its buttons.
        /// </summary>
        public static Dictionary<MapItemType, Sprite> limitedResourceTypeSprites = new Dictionary<MapItemType, Sprite>();

        /// <summary>
        /// Prefabs of the limited types, searched by GetMapItem.
        /// </summary>
        private List<MapItem> limitedResourceItems;

        public static MapItem GetMapItem(MapItemType type)
        {
            MapItem item = SingletonA<MapItemResourceManager>.instance.limitedResourceItems.Find( delegate(MapItem e) { return e.type == type;  } );

            if(item == null)
            {
                Debug.Log("There is no map item resource of this type!");
                return null;
            }

            return item;
        }

        /// <summary>
        /// True only when the type exists and has a positive amount; a missing type gives false.
        /// </summary>
        public static bool CheckResource(MapItemType type)
        {
            MapItemResourcePair res = maxResources.Find(
                delegate (MapItemResourcePair e) { return e.type == type; }
            );

            if (res == null)
            {
                Debug.Log("There is no map item resource of this type!");
                return false;
            }

            if (res.amount > 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// A missing type reads as 0, so it shows no stock.
        /// </summary>
        public static int GetResourceAmount(MapItemType type)
        {
            MapItemResourcePair res = maxResources.Find(
                delegate (MapItemResourcePair e) { return e.type == type; }
            );

            if (res == null)
            {
                Debug.Log("There is no map item resource of this type!");
                return 0;
            }

            return res.amount;
        }

        /// <summary>
        /// No bounds are checked, so a negative amount is stored as given.
        /// </summary>
        public static void SetResourceAmount(MapItemType type, int amount)
        {
            MapItemResourcePair res = maxResources.Find(
                delegate (MapItemResourcePair e) { return e.type == type; }
            );

            if (res == null)
            {
                Debug.Log("There is no map item resource of this type!");
                return;
            }

            res.amount = amount;
            EventManager.TriggerEvent(GameEvent.MapEditorSettingsUpdated);
        }


        public static void IncreaseResource(MapItemType type)
        {
            MapItemResourcePair res = maxResources.Find(
                delegate (MapItemResourcePair e) { return e.type == type; }
            );

            if (res == null)
            {
                Debug.Log("There is no map item resource of this type!");
                return;
            }

            res.amount += 1;
            EventManager.TriggerEvent(GameEvent.MapEditorSettingsUpdated);
        }

        public static void DecreaseResource(MapItemType type)
        {
            MapItemResourcePair res = maxResources.Find(
                delegate (MapItemResourcePair e) { return e.type == type; }
            );

            if (res == null)
            {
                Debug.Log("There is no map item resource of this type!");
                return;
            }

            // Clamps at zero: 3 becomes 2, and 0 stays 0.
            res.amount = (res.amount < 1 ? 0 : res.amount - 1);
            EventManager.TriggerEvent(GameEvent.MapEditorSettingsUpdated);
        }

        public static void Init()
        {
            SingletonA<MapItemResourceManager>.instance.initResources();
        }

        void initResources()
        {
            maxResources = new List<MapItemResourcePair>();
            limitedResourceItems = new List<MapItem>();
            // The statics are reassigned, so a second Init resets every amount to 0.
            limitedResourceTypeSprites = new Dictionary<MapItemType, Sprite>();

            // An empty path loads MapItem assets from every Resources folder.
            MapItem[] items = Resources.LoadAll<MapItem>(string.Empty);

            foreach (MapItem item in items)
            {
                if (item.limitedResource)
                {
                    maxResources.Add(new MapItemResourcePair(item.type, 0));
                    // Each limited type may appear on only one prefab, because Dictionary.Add
                    // throws on a repeated key.
                    limitedResourceTypeSprites.Add(item.type, item.icon);
                    limitedResourceItems.Add(item);
                }
            }
        }
    }
}

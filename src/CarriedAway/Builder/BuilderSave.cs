/*
 * Holds a graph save and map-item save as one serializable record, and tells two records apart by
 * graph or by item counts.
 */
using System;
using CarriedAway.Sandbox;

namespace CarriedAway.Builder
{
    [Serializable]
    public class BuilderSave
    {
        public int id;
        public GraphSave graphSave;
        public MapItemsSave mapItems;
        public BuilderSave(GraphSave graphSave, MapItemsSave mapItems)
        {
            this.mapItems = mapItems;
            this.graphSave = graphSave;
        }

        public bool NotSameAs(BuilderSave otherSave)
        {
            // Item lists are compared by count only, so same-length lists with different contents
            // read as unchanged.
            if (otherSave.graphSave.NotSameAs(graphSave)
                || otherSave.mapItems.mapItemsOnDisk.Count != mapItems.mapItemsOnDisk.Count
                 || otherSave.mapItems.hutItemsOnDisk.Count != mapItems.hutItemsOnDisk.Count)
            {
                return true;
            }
            else return false;

        }
    }
}

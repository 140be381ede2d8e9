/*
 * Serializable snapshot of a built graph: an id and label plus node, link and wheel save lists. It
 * offers a list-copying constructor and a change check against another snapshot.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace CarriedAway.Builder
{
    [Serializable]
    public class GraphSave
    {
        public int id;
        public string label;
        public List<NodeSave> nodes = new List<NodeSave>();
        public List<LinkSave> links = new List<LinkSave>();
        public List<WheelSave> wheels = new List<WheelSave>();

        public GraphSave() { }

        /// <summary>
        /// Builds new lists, so adding or removing entries does not affect the source. The save
        /// entries themselves are shared between both snapshots.
        /// </summary>
        public GraphSave(GraphSave other)
        {
            id = other.id;
            nodes = new List<NodeSave>(other.nodes);

            links = new List<LinkSave>(other.links);

            wheels = new List<WheelSave>(other.wheels);
        }

        /// <summary>
        /// Returns true for null. Otherwise it compares counts of each of the five link kinds, then
        /// node and wheel counts, then node positions by index within 0.01. For example, one extra
        /// Rope link returns true at the Rope check. Two graphs with the same nodes in a different
        /// order also count as different.
        /// </summary>
        public bool NotSameAs(GraphSave otherGraphSave)
        {
            if (otherGraphSave == null) { return true; }

            if (links.FindAll(e => e.graphItemType == GraphItemType.Plank).Count != otherGraphSave.links.FindAll(e => e.graphItemType == GraphItemType.Plank).Count) { return true; }
            if (links.FindAll(e => e.graphItemType == GraphItemType.Log).Count != otherGraphSave.links.FindAll(e => e.graphItemType == GraphItemType.Log).Count) { return true; }
            if (links.FindAll(e => e.graphItemType == GraphItemType.Rope).Count != otherGraphSave.links.FindAll(e => e.graphItemType == GraphItemType.Rope).Count) { return true; }
            if (links.FindAll(e => e.graphItemType == GraphItemType.Jump).Count != otherGraphSave.links.FindAll(e => e.graphItemType == GraphItemType.Jump).Count) { return true; }
            if (links.FindAll(e => e.graphItemType == GraphItemType.Support).Count != otherGraphSave.links.FindAll(e => e.graphItemType == GraphItemType.Support).Count) { return true; }

            if (nodes.Count != otherGraphSave.nodes.Count || wheels.Count != otherGraphSave.wheels.Count) { return true; }
            // Node counts were already found equal above, so indexing the other list stays in
            // range.
            for (var i = 0; i < nodes.Count; ++i)
            {
                if (!nodes[i].position.Approx(otherGraphSave.nodes[i].position, 0.01f))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Identifies the snapshot by its id alone.
        /// </summary>
        public override string ToString()
        {
            return id.ToString();
        }
    }
}

/*
 * Serializable base record holding an item's kind and graph type.
 */
using System;
using UnityEngine;

namespace CarriedAway.Builder
{
    [Serializable]
    public class GraphItemSave
    {
        public GraphItemType graphItemType;
        public GraphType graphType;
    }
}

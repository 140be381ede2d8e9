using System;
using UnityEngine;

namespace CarriedAway.Builder
{
    /// <summary>
    /// A saved joint: where it is. Links and entities find or make their joints from it on load.
    /// </summary>
    [Serializable]
    public class NodeSave : GraphItemSave
    {
        public Vector2 position;
    }
}

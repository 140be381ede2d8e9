using System;

namespace CarriedAway.Builder
{
    /// <summary>
    /// A saved entity: the joint it sits on.
    /// </summary>
    [Serializable]
    public class EntitySave : GraphItemSave
    {
        public NodeSave node;
    }
}

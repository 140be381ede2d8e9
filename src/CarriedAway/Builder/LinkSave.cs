/*
 * Serializable record of a link: its type, graph type and both ends' node saves.
 */
using System;
using UnityEngine;

namespace CarriedAway.Builder
{
    [System.Serializable]
    public class LinkSave : GraphItemSave
    {
        public NodeSave node1;
        public NodeSave node2;

        public LinkSave(){}
    }
}

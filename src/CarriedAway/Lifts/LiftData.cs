/*
 * Serializable container holding saved lift items and per-type lift limits.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CarriedAway.Lifts
{
    [System.Serializable]
    public class LiftData
    {
        public List<LiftItemOnDisk> liftItems;
        public List<LiftResourcePair> liftResources;
    }
}

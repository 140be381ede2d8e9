/*
 * Serializable record of how many lifts of one type are allowed; the constructor stores amount as
 * maxAmount.
 */
using UnityEngine;

namespace CarriedAway.Lifts
{
    [System.Serializable]
    public class LiftResourcePair
    {
        public LiftType type;
        public int maxAmount;

        public LiftResourcePair(LiftType type, int amount)
        {
            this.type = type;
            maxAmount = amount;
        }
    }
}

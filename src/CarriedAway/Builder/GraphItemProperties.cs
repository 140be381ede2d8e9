/*
 * Asset of per-type tuning for graph items: cost, break force, rigidbody values, pool size, link
 * dimensions and a settle-time force ramp. Its save name comes from the item type, and its disk
 * record is created on first access.
 */
using System;
using UnityEngine;

namespace CarriedAway.Builder
{
    [CreateAssetMenu]
    public class GraphItemProperties : UnlockableObject
    {
        public GraphItemType type;

        [Header("All")]
        public int baseCost;
        public int breakForce;
        public float mass;
        public float linearDrag;
        public float angularDrag;
        [Range(0, 1)] public float gravityScale;
        public int poolSize;
        public bool limitedResource;

        [Header("Links")]
        public int additionalCostPerUnit;
        public float maxLength;
        public float width;

        [Header("Entities")]
        public bool updateRope;

        [Header("Additional")]
        public float forceMultiplier;
        public float startForceIncrease;
        public float timeTakenToSettle;

        [Header("Rope")]
        [Range(1, 10)]
        public float stretchFactorBeforeBreak = 1.5f; //Stretch before breaking, must be greater than 1 (original length)

        public override string saveName
        {
            get
            {
                return type.ToString();
            }
        }

        public override ObjectOnDisk onDisk
        {
            get
            {
                // Created lazily, so onDisk never returns null.
                if (mOnDisk == null)
                {
                    mOnDisk = new UnlockableObjectSave();
                }
                return mOnDisk;
            }
        }
    }
}

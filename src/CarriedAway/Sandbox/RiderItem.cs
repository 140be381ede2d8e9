/*
 * Map item for a rider: placing it registers its RiderController with RiderManager, destroying it
 * removes the controller again, and flipping turns the rider rather than the item.
 */
using CarriedAway.Riders;
using UnityEngine;

namespace CarriedAway.Sandbox
{
    public class RiderItem : MapItem
    {
        public float hutSnapDistance = 20f;
        private bool mInQueue = false;

        private RiderController mRiderCont;

        protected override void Awake()
        {
            base.Awake();

            mRiderCont = GetComponent<RiderController>();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            // Any exception from the removal is swallowed so the rest of teardown carries on.
            try
            {
                RiderManager.RemoveRider(mRiderCont);
            }
            catch { }
        }

        public override void OnBeingPlaced(bool loaded = false)
        {
            base.OnBeingPlaced(false);

            RiderManager.AddRider(mRiderCont);

            // Items placed while loading stay silent; only fresh placements play the build sound.
            if (!loaded)
            {
                AkSoundEngine.PostEvent("Play_Build_NPC", gameObject);
            }
        }

        public override void FlipX()
        {
            mRiderCont.FlipDirection();
        }
    }
}

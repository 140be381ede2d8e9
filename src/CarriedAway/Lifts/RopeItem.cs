/*
 * Base for objects on a lift rope that carry riders; subclasses define how they join a rope link,
 * leave it and switch kinematic physics. Attaching links chair and rider both ways and puts the
 * rider in the lift's riding pose. Detaching undoes those links.
 */
using UnityEngine;
using CarriedAway.Builder;
using CarriedAway.Riders;
namespace CarriedAway.Lifts
{
    public abstract class RopeItem : MonoBehaviour
    {
        [HideInInspector]
        public Lift lift;

        public HingeJoint2D[] ropeHingeJoints;

        public HingeJoint2D[] riderConnections;

        protected RiderController mCurrentRider;

        public abstract bool RopeConnect(Rope rope, int linkIndex);

        public abstract void RopeDisconnect();

        public abstract void SetKinematic(bool isKinematic);

        // Attaches a rider to this chair
        public virtual bool AttachRiderToChair(RiderController rider)
        {
            // Refuses when the chair is occupied, the rider already sits on another item, the
            // rider cannot connect, or the lift's rope has snapped.
            if (mCurrentRider != null || rider.ropeItem != null || !rider.canConnect || lift.rope.Snapped)
                return false;

            AkSoundEngine.PostEvent("Play_NPC_Pickup", gameObject);

            mCurrentRider = rider;
            // The pose is stored as restingPose as well as applied now; ResetRiderPose later sets
            // it back to resting.
            mCurrentRider.restingPose = lift.settings.poseOnLift;
            mCurrentRider.GotoPose(lift.settings.poseOnLift);

            rider.ropeItem = this;
            mCurrentRider.connected = true;
            rider.Connect();

            return true;
        }


        // Detaches the rider from the chair
        public virtual void DetachRider()
        {
            AkSoundEngine.PostEvent("Play_NPC_Release", gameObject);

            // Expects a rider to be attached. Clears both sides of the link after telling the
            // rider to disconnect.
            mCurrentRider.Disconnect();
            mCurrentRider.ropeItem = null;
            mCurrentRider.connected = false;
            mCurrentRider = null;
        }

        public void SetLift(Lift lift)
        {
            this.lift = lift;
        }

        // Resets the resting pose to "Resting"
        public void ResetRiderPose()
        {
            if (mCurrentRider == null)
                return;

            mCurrentRider.restingPose = RiderPose.resting;
        }
    }
}

/*
 * A trigger zone that, in simulation mode only, detaches an entering rider from its rope and then
 * either flips its facing or sets the pose it rests in. Lean poses are adjusted for facing: a zone
 * set to leanBackwards gives a backward-facing rider leanForwards, matching how the lean controls
 * swap for that facing. The new resting pose takes effect when a later GotoPose(restingPose) call
 * runs.
 */
using CarriedAway.Core;
using CarriedAway.Lifts;
using CarriedAway.Riders;
using UnityEngine;

namespace CarriedAway.Riders
{
    public class RiderPoseSetter : MonoBehaviour
    {
        public RiderPose pose;
        public bool flip;

        private void OnTriggerEnter2D(Collider2D collision)
        {
            if (GameModeManager.CurrentGameModeType != GameModeType.Simulation)
                return;
            if (collision.gameObject.CompareTag("rider"))
            {
                RiderController controller = collision.gameObject.GetComponent<RiderController>();
                if (controller.ropeItem != null)
                    controller.ropeItem.DetachRider();

                if (flip)
                {
                    controller.FlipDirection();
                }
                else
                {
                    if (pose == RiderPose.leanBackwards)
                    {
                        if (controller.CurrentDirection == RiderController.FacingDirection.Forward)
                            controller.restingPose = pose;
                        else
                            controller.restingPose = RiderPose.leanForwards;
                    }
                    else if (pose == RiderPose.leanForwards)
                    {
                        if (controller.CurrentDirection == RiderController.FacingDirection.Forward)
                            controller.restingPose = pose;
                        else
                            controller.restingPose = RiderPose.leanBackwards;
                    }
                    else
                    {
                        controller.restingPose = pose;
                    }
                }
            }
        }
    }
}

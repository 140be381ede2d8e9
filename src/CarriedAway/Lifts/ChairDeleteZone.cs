/*
 * Removes rope items that reach this zone, but only while the simulation runs. The ready flag
 * follows the simulation enter and exit events, which are subscribed only while the object is
 * enabled.
 */
using UnityEngine;

namespace CarriedAway.Lifts
{
    public class ChairDeleteZone : MonoBehaviour
    {
        private bool mReady;

        private void OnEnable()
        {
            EventManager.StartListening(GameEvent.SimulationModeEntering, onSimModeEnter);
            EventManager.StartListening(GameEvent.SimulationModeExiting, onSimModeExit);
        }

        private void OnDisable()
        {
            EventManager.StopListening(GameEvent.SimulationModeEntering, onSimModeEnter);
            EventManager.StopListening(GameEvent.SimulationModeExiting, onSimModeExit);
        }

        private void onSimModeEnter()
        {
            mReady = true;
        }

        private void onSimModeExit()
        {
            mReady = false;
        }

        private void OnTriggerEnter2D(Collider2D col)
        {
            if (!mReady)
            {
                return;
            }

            // The rider pose is reset and the item is unhooked from its rope, which detaches its
            // rider, before the owning lift deletes the item.
            if (col.CompareTag("ropeItem"))
            {
                RopeItem chair = col.GetComponent<RopeItem>();
                chair.ResetRiderPose();
                chair.RopeDisconnect();
                chair.lift.DeleteRopeItem(chair);
            }
        }
    }

}

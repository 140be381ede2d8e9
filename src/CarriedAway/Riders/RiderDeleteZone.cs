/*
 * A trigger zone that reports each entering rider to RiderController.PassedThroughGate, using its
 * own GameObject name as the gate name, so only zones named gate1 or gate2 have an effect. It
 * reacts only between the simulation-entering and simulation-exiting events, and it listens for
 * them only while enabled.
 */
using CarriedAway.Riders;
using UnityEngine;

namespace CarriedAway.Riders
{
    public class RiderDeleteZone : MonoBehaviour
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
                return;
            if (col.CompareTag("rider"))
            {
                RiderController rider = col.GetComponent<RiderController>();
                rider.PassedThroughGate(gameObject.name);
            }
        }
    }
}

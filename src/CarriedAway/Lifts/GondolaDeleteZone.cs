/*
 * Ends a gondola ride when the cabin enters this zone during simulation. The cabin is unhooked
 * from the rope, its riders are unloaded at the configured unload point, and the lift deletes it.
 * The ready flag follows the simulation enter and exit events.
 */
using UnityEngine;

namespace CarriedAway.Lifts
{
    public class GondolaDeleteZone : MonoBehaviour
    {
        public Transform unloadPosition;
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

            if (col.CompareTag("ropeItem"))
            {
                GondolaController gondola = col.GetComponent<GondolaController>();
                // Other rope items with the same tag but no GondolaController are ignored here.
                if (gondola == null)
                {
                    return;
                }

                gondola.RopeDisconnect();
                gondola.RemoveRidersFromGondola(unloadPosition.position);
                gondola.lift.DeleteRopeItem(gondola);
            }
        }
    }
}

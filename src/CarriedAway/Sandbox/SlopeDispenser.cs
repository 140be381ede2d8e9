/*
 * Teleports riders that enter this trigger to the out gate, but only while simulation mode is
 * active. mReady is set by the simulation-entering event and cleared by the exiting event. A
 * dispensed rider is placed above the gate, given a leftward x velocity, reset to its resting
 * pose, allowed to connect and turned around.
 */
using UnityEngine;

namespace CarriedAway.Sandbox
{
    public class SlopeDispenser : MonoBehaviour
    {
        public GameObject outGate;
        public SlopeChange slopeChange;
        public float riderHeight;

        bool mReady;

        void OnEnable()
        {
            EventManager.StartListening(GameEvent.SimulationModeEntering, onSimModeEnter);
            EventManager.StartListening(GameEvent.SimulationModeExiting, onSimModeExit);
        }

        void OnDisable()
        {
            EventManager.StopListening(GameEvent.SimulationModeEntering, onSimModeEnter);
            EventManager.StopListening(GameEvent.SimulationModeExiting, onSimModeExit);
        }

        void onSimModeEnter()
        {
            mReady = true;
        }

        void onSimModeExit()
        {
            mReady = false;
        }

        void dispenseRider(Riders.RiderController rc)
        {
            // Only y is offset, by riderHeight; x and z are taken straight from the gate.
            rc.transform.position = new Vector3(outGate.transform.position.x, outGate.transform.position.y + riderHeight, outGate.transform.position.z);
            rc.SetVelocityX(rc, -1f);
            rc.restingPose = RiderPose.resting;
            rc.canConnect = true;
            rc.FlipDirection();
            // An UpToDown change puts the rider on the downSlope layer. Any other value, including
            // DownToUp, puts it on the rider layer, and only DownToUp also clears isComplete.
            rc.SetLayer(slopeChange == SlopeChange.UpToDown ? "downSlope" : "rider");
            if (slopeChange == SlopeChange.DownToUp)
                rc.isComplete = false;
        }

        void OnTriggerEnter2D(Collider2D collision)
        {
            if (!mReady)
                return;
            if (collision.tag == "rider")
            {
                AkSoundEngine.PostEvent("Play_NPC_Teleport", gameObject);
                dispenseRider(collision.gameObject.GetComponent<Riders.RiderController>());
            }
        }
    }
}

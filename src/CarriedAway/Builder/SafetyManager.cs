using UnityEngine;

namespace CarriedAway.Builder
{
    /// <summary>
    /// Keeps the highest rope force of the current simulation run, as a percentage of the force
    /// that breaks the rope; it starts again at 0 with each run.
    /// </summary>
    public class SafetyManager : MonoBehaviour
    {
        public static int maxForceOverallPercentage { get; private set; }

        void OnEnable()
        {
            EventManager.StartListening(GameEvent.SimulationModeEntering, resetForce);
        }

        void OnDisable()
        {
            EventManager.StopListening(GameEvent.SimulationModeEntering, resetForce);
        }

        void resetForce()
        {
            maxForceOverallPercentage = 0;
        }

        /// <summary>
        /// Takes the rope's force as a share of its breaking force, where 1 breaks it.
        /// </summary>
        public static void ReportRopeForce(float force)
        {
            maxForceOverallPercentage = Mathf.Max(maxForceOverallPercentage, Mathf.RoundToInt(force * 100));
        }
    }
}

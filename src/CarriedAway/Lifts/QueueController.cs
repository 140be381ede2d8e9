using CarriedAway.Sandbox;
using UnityEngine;

namespace CarriedAway.Lifts
{
    /// <summary>
    /// The controller of the 'conveyor belt'
    /// NOTE - not a conveyor belt any more
    /// </summary>
    public class QueueController : MonoBehaviour
    {
        public ConveyorBeltLiftSystem conveyorSystem;

        public float conveyorBeltSpeed;
        public bool personInLoadingArea;

        /// <summary>
        /// Unused here; derived from the world scale sign, so a mirrored parent gives -1.
        /// </summary>
        private int direction
        {
            get { return (transform.lossyScale.x > 0) ? 1 : -1; }
        }
        
        void Update()
        {
            // The belt halts while anyone stands in the loading area and otherwise runs at
            // conveyorBeltSpeed.
            if (personInLoadingArea)
            {
                conveyorSystem.SetSpeed(0f);
            }
            else
            {
                conveyorSystem.SetSpeed(conveyorBeltSpeed);
            }
        }
    }
}

/*
 * Each physics step clears the controller's flag, and any rider-layer collider staying in the
 * trigger sets it again, so it stays true only while a rider is inside.
 */
using UnityEngine;

namespace CarriedAway.Lifts
{
    public class QueueLoadingArea : MonoBehaviour
    {
        public QueueController queueController;

		void FixedUpdate() {
            queueController.personInLoadingArea = false;
        }

        void OnTriggerStay2D(Collider2D collision)
        {
            if (collision.gameObject.layer == LayerMask.NameToLayer("rider"))
            {
                queueController.personInLoadingArea = true;
            }
        }
    }
}

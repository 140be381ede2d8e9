/*
 * While simulation mode is on, any collider tagged "rider" entering the trigger has its rider
 * physics ended, is added to the queue, is hidden, and gets an icon under imageParent. Icons and
 * riders live in two separate collections: RemoveRiderFromQueue drops only the oldest icon, so
 * they stay aligned only if each Dequeue from riders is paired with one call to it. Leaving
 * simulation mode destroys every icon and empties the queue.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using CarriedAway.Sandbox;
using CarriedAway.Riders;

namespace CarriedAway.Lifts
{
    public class GondolaQueue : MonoBehaviour
    {
        public Transform imageParent;
        public GameObject imagePrefab;

        /// <summary>
        /// True only between the SimulationModeEntering and SimulationModeExiting events.
        /// </summary>
        private bool mReady;

        private List<GameObject> imagePrefabs = new List<GameObject>();

        public Queue<RiderController> riders = new Queue<RiderController>();

        private void OnEnable()
        {
            EventManager.StartListening(GameEvent.SimulationModeEntering, onSimEnter);
            EventManager.StartListening(GameEvent.SimulationModeExiting, onSimExit);
        }

        private void OnDisable()
        {
            EventManager.StopListening(GameEvent.SimulationModeEntering, onSimEnter);
            EventManager.StopListening(GameEvent.SimulationModeExiting, onSimExit);
        }

        private void OnTriggerEnter2D(Collider2D collision)
        {
            // Riders touching the trigger outside simulation mode are ignored.
            if (!mReady)
            {
                return;
            }

            if (collision.CompareTag("rider"))
            {
                RiderController rider = collision.GetComponent<RiderController>();

                // remove physics
                rider.SimulationRiderEnd();

                // deactive and move into queue
                addRiderToQueue(rider);

                // The hidden rider stays referenced by the queue, so it can be used later.
                rider.gameObject.SetActive(false);
            }
        }

        private void addRiderToQueue(RiderController rider)
        {
            GameObject image = Instantiate(imagePrefab, imageParent, false);
            // The rider object must carry a RiderItem, whose icon is what the queue shows.
            image.GetComponent<Image>().sprite = rider.gameObject.GetComponent<RiderItem>().icon;

            imagePrefabs.Add(image);

            // add "dynamic" rider to queue
            riders.Enqueue(rider);
        }
        
        /// <summary>
        /// Removes the oldest icon only and leaves riders untouched; an empty icon list makes
        /// RemoveAt(0) throw.
        /// </summary>
        public void RemoveRiderFromQueue()
        {
            Destroy(imagePrefabs[0]);
            imagePrefabs.RemoveAt(0);
        }

        private void onSimEnter()
        {
            mReady = true;
        }

        private void onSimExit()
        {
            mReady = false;

            // destroy any images

            for (int i = imagePrefabs.Count - 1; i >= 0; --i)
            {
                Destroy(imagePrefabs[i]);
            }

            imagePrefabs.Clear();

            // empty the rider queue

            riders.Clear();
        }
    }
}

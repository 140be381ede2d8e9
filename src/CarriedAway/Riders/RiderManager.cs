/*
 * Keeps the placed riders and, on entering simulation, swaps each one for a live clone. The clone
 * gets physics, starts its run and is registered with RiderMovement, while the original is hidden.
 * On exiting, the clones are ended, unregistered and destroyed, and the originals are shown again.
 * Clones are stored in the same order as their originals, and FindOriginalRider relies on that to
 * map one to the other by index.
 */
using System.Collections.Generic;
using CarriedAway.Riders;
using UnityEngine;

namespace CarriedAway.Riders
{
    public class RiderManager : SingletonA<RiderManager>
    {
        private List<RiderController> mRiders = new List<RiderController>();
        private List<RiderController> mSpawnedRiders = new List<RiderController>();

        private void Awake()
        {
            EventManager.StartListening(GameEvent.SimulationModeEntering, spawnRiders);
            EventManager.StartListening(GameEvent.SimulationModeExiting, unSpawnRiders);
        }

        public static void AddRider(RiderController rc)
        {
            instance.addRider(rc);
        }

        private void addRider(RiderController rc)
        {
            mRiders.Add(rc);
        }

        public static void RemoveRider(RiderController rc)
        {
            instance.removeRider(rc);
        }

        private void removeRider(RiderController rc)
        {
            mRiders.Remove(rc);
        }

        private void spawnRiders()
        {
            foreach (RiderController rider in mRiders)
            {
                RiderController newRC = Instantiate(rider, rider.transform.parent);
                newRC.SetBodyKinematic(false);
                newRC.SimulationRiderBegin();
                mSpawnedRiders.Add(newRC);
                RiderMovement.AddRider(newRC);
                rider.gameObject.SetActive(false);
            }
        }

        private void unSpawnRiders()
        {
            foreach (RiderController newRC in mSpawnedRiders)
            {
                newRC.SimulationRiderEnd();
                RiderMovement.RemoveRider(newRC);
                Destroy(newRC.gameObject);
            }

            foreach (RiderController rider in mRiders)
            {
                rider.gameObject.SetActive(true);
            }

            mSpawnedRiders.Clear();
        }

        public static RiderController FindOriginalRider(RiderController rider)
        {
            int i = instance.mSpawnedRiders.IndexOf(rider);
            // -1 means the rider is not a clone; an index past the end of the originals list also
            // returns null.
            if (i == -1 || i >= instance.mRiders.Count)
            {
                Debug.Log("Original rider not found");
                return null;
            }

            return instance.mRiders[i];
        }
    }
}

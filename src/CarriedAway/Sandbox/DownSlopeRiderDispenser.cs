/*
 * Swaps riders between up-slope and down-slope copies during simulation. A down-slope dispense
 * clones the given rider's original template onto the slope surface at the down-slope block's mid
 * depth, faces it backward and hides the given rider. An up-slope dispense clones that template
 * again at this object's position with a random depth, and destroys the down-slope copy. A
 * dictionary maps each spawned copy to the rider it replaced. When simulation mode exits, the
 * copies are destroyed and the dictionary is emptied.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CarriedAway.Sandbox
{
    public class DownSlopeRiderDispenser : SingletonA<DownSlopeRiderDispenser>
    {
        public float minZ;
        public float maxZ;

        private DownSlopeTerrainBlock mDownSlope;
        private Dictionary<Riders.RiderController, Riders.RiderController> mRiderLookUp = new Dictionary<Riders.RiderController, Riders.RiderController>();

        private void OnEnable()
        {
            EventManager.StartListening(GameEvent.SimulationModeExiting, cleanUp);

            // Looked up on each enable; the result is null when no down-slope block is in the
            // list.
            mDownSlope = SingletonA<PlayTerrainBlock>.instance.terrainBlocks.Find(e => e is DownSlopeTerrainBlock) as DownSlopeTerrainBlock;
        }

        private void OnDisable()
        {
            EventManager.StopListening(GameEvent.SimulationModeExiting, cleanUp);
        }

        public static void DispenseDownSlopeRider(Riders.RiderController rc)
        {
            instance.dispenseDownSlopeRider(rc);
        }

        private void dispenseDownSlopeRider(Riders.RiderController rc)
        {
            Riders.RiderController original = Riders.RiderManager.FindOriginalRider(rc);

            Riders.RiderController downslope = Object.Instantiate(original, this.transform);
            Vector3 downSlopePosition;
            TerrainUtility.GetPointOnSlope(rc.transform.position, out downSlopePosition, "map");
            downslope.transform.position = new Vector3(downSlopePosition.x, downSlopePosition.y, mDownSlope.thisBlockMidZ);

            downslope.name = "Downskier";
            downslope.gameObject.SetActive(true);
            downslope.restingPose = RiderPose.resting;
            downslope.SetDirection(Riders.RiderController.FacingDirection.Backward);
            downslope.SimulationRiderBegin();
            downslope.SetLayer("downSlope");
            // The copy maps to the hidden source rider, so later swaps keep cloning from that
            // rider's template.
            mRiderLookUp.Add(downslope, rc);
            rc.gameObject.SetActive(false);
        }

        public static void DispenseUpSlopeRider(Riders.RiderController rc)
        {
            instance.dispenseUpSlopeRider(rc);
        }

        private void dispenseUpSlopeRider(Riders.RiderController downslope)
        {
            // The given rider must be a copy made here, because the dictionary indexer throws
            // KeyNotFoundException for unknown keys.
            Riders.RiderController original = Riders.RiderManager.FindOriginalRider(mRiderLookUp[downslope]);

            Riders.RiderController upslope = Object.Instantiate(original, this.transform);
            Vector3 position = this.transform.position;
            // Unity's float Random.Range includes both ends, so the depth lies in minZ..maxZ.
            position.z = Random.Range(minZ, maxZ);
            upslope.transform.position = position;

            upslope.name = "UpSkier";
            upslope.gameObject.SetActive(true);
            upslope.restingPose = RiderPose.resting;
            upslope.SetDirection(Riders.RiderController.FacingDirection.Forward);
            upslope.SimulationRiderBegin();
            // The new copy takes over the same source rider before the old entry is removed, so a
            // rider can cycle down and up repeatedly with a single entry in the lookup.
            mRiderLookUp.Add(upslope, mRiderLookUp[downslope]);
            downslope.SimulationRiderEnd();
            mRiderLookUp.Remove(downslope);
            Object.Destroy(downslope.gameObject);
        }

        private void cleanUp()
        {
            // Only the copies are ended and destroyed; the source riders hidden during dispensing
            // stay inactive.
            foreach (KeyValuePair<Riders.RiderController, Riders.RiderController> kvp in mRiderLookUp)
            {
                kvp.Key.SimulationRiderEnd();
                Object.Destroy(kvp.Key.gameObject);
            }
            mRiderLookUp.Clear();
        }
    }

}

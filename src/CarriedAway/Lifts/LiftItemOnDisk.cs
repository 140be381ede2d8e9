/*
 * Serializable snapshot of one lift: its type, the pose and scale of both huts, a rope save passed
 * in, and whether the user created it. The capturing constructor reads the huts' transforms at the
 * moment it is called. The parameterless constructor leaves every field at its default, so a
 * deserializer can fill them.
 */
using UnityEngine;
using CarriedAway.Builder;
namespace CarriedAway.Lifts
{
    [System.Serializable]
    public class LiftItemOnDisk
    {
        public LiftType type;
        public Vector3S startHutPosition;
        public Vector3S endHutPosition;
        public Vector4S startHutRotation;
        public Vector4S endHutRotation;
        public Vector3S startHutScale;
        public Vector3S endHutScale;
        public ManualRopeSave manualRopeSave;
        public bool userCreated;

        /// <summary>
        /// Leaves all fields unset; nothing is read from a scene.
        /// </summary>
        public LiftItemOnDisk()
        {

        }

        public LiftItemOnDisk(Lift lift, ManualRopeSave manualRopeSave)
        {
            type = lift.liftype;
            startHutPosition = lift.startHut.transform.position;
            endHutPosition = lift.endHut.transform.position;
            startHutRotation = lift.startHut.transform.rotation;
            endHutRotation = lift.endHut.transform.rotation;
            // Position and rotation are world-space but scale is localScale, so a hut under a
            // scaled parent stores only its own scale.
            startHutScale = lift.startHut.transform.localScale;
            endHutScale = lift.endHut.transform.localScale;
            userCreated = lift.userCreated;
            this.manualRopeSave = manualRopeSave;
        }
    }
}//end of namespace

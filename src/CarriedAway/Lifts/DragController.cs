/*
 * Drives a drag lift whose handle grabs riders. When a rider-tagged object touches the trigger,
 * AttachRiderToChair joins the rider's lower arms to the first rider connection, moves the handle
 * onto the arms, disables the handle's box collider and marks the rider as dragging. The rider is
 * released when this object collides with something tagged upSlope, or when the rope disconnects.
 * Both paths go through DetachRider, which undoes each of those steps. RopeConnect places the item
 * so that its hinge anchor sits on the chosen rope link.
 */
using UnityEngine;
using CarriedAway.Riders;

namespace CarriedAway.Lifts
{
    public class DragController : RopeItem
    {
        #region PublicVariables
        public GameObject handle;
        public GameObject slider;

        #endregion

        #region PrivateVariables
        private Rigidbody2D mRB;
        private PolygonCollider2D polyCollider;
        #endregion


        #region MonoBehaviorFunctions
        private void Awake()
        {
            mRB = GetComponent<Rigidbody2D>();
            polyCollider = GetComponent<PolygonCollider2D>();
        }

        #endregion
        #region PublicMethods

        /// <summary>
        /// Unlike the chair, there is no canConnect check here. The handle is moved onto the arms
        /// with z forced to 0, so the handle and the arms coincide in the 2D plane.
        /// </summary>
        public override bool AttachRiderToChair(RiderController rider)
        {
            if (!base.AttachRiderToChair(rider))
            {
                return false;
            }
            riderConnections[0].enabled = true;
            riderConnections[0].connectedBody = rider.lowerArms.rigidbody;

            Vector3 connect = rider.lowerArms.transform.position;
            connect.z = 0;
            handle.transform.position = connect;

            handle.GetComponent<BoxCollider2D>().enabled = false;

            rider.isDragging = true;
            return true;
        }

        /// <summary>
        /// Unlike the chair, this detach has no canDisconnect check and does not cut power. It
        /// resets the rider's pose, clears the joint, clears isDragging and turns the handle
        /// collider back on.
        /// </summary>
        public override void DetachRider()
        {
            if (mCurrentRider == null)
            {
                return;
            }

            ResetRiderPose();

            //Remove hinge joints and un-halt rider pose
            riderConnections[0].connectedBody = null;
            riderConnections[0].enabled = false;

            mCurrentRider.isDragging = false;
            handle.GetComponent<BoxCollider2D>().enabled = true;
            base.DetachRider();
        }

        public override bool RopeConnect(Builder.Rope rope, int linkIndex)
        {
            GameObject link = rope.GetLinkAt(linkIndex);
            // The hinge anchor is subtracted without scaling. No grip is shown and no link
            // velocity is copied, and the method always returns true.
            Vector3 targetPos = link.transform.position - (Vector3)ropeHingeJoints[0].anchor;
            this.gameObject.transform.position = targetPos;
            ropeHingeJoints[0].connectedBody = link.GetComponent<Rigidbody2D>();
            ropeHingeJoints[0].enabled = true;
            return true;
        }

        public override void RopeDisconnect()
        {
            DetachRider();

            ropeHingeJoints[0].connectedBody = null;
            ropeHingeJoints[0].enabled = false;
        }

        public override void SetKinematic(bool isKinematic)
        {
            Rigidbody2D[] bodies = GetComponentsInChildren<Rigidbody2D>();
            foreach (Rigidbody2D body in bodies)
            {
                body.isKinematic = isKinematic;
            }
        }
        #endregion
        #region PrivateMethods

        // The handle's grab collider picks up a rider, as a chair's trigger does.
        private void OnTriggerEnter2D(Collider2D collision)
        {
            if (collision.gameObject.CompareTag("rider"))
            {
                AttachRiderToChair(collision.gameObject.GetComponent<RiderController>());
            }
        }

        private void OnCollisionEnter2D(Collision2D collision)
        {
            // Hitting anything tagged upSlope releases the rider.
            if (collision.gameObject.CompareTag("upSlope"))
            {
                DetachRider();
            }
        }
        #endregion
    }
}

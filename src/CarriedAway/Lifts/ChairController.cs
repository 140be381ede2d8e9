/*
 * Seats riders on a chair that hangs from a rope link, and releases them again. The trigger
 * callbacks pick up any rider-tagged object whose canConnect flag is set. AttachRiderToChair wires
 * two rider connections, one to the rider's body and one to its upper legs, then holds the chair's
 * own body kinematic for a few physics steps. RopeConnect places the chair under a rope link and
 * copies the link's velocity. RopeDisconnect blocks the rider from reconnecting, detaches it, and
 * then frees the rope hinge. Detaching needs the rider's canDisconnect flag and cuts the rider's
 * power.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CarriedAway.Riders;

namespace CarriedAway.Lifts
{
    public class ChairController : RopeItem
    {
        #region PrivateVariables

        private Rigidbody2D mRB;
        private PolygonCollider2D polyCollider;
        #endregion

        #region MonoBehaviorFunctions
        private void Awake()
        {
            mRB = this.GetComponent<Rigidbody2D>();
            polyCollider = this.GetComponent<PolygonCollider2D>();

        }
        #endregion

        #region PublicMethods

        /// <summary>
        /// The joints are wired only when the base class accepts the rider; on a false result the
        /// chair is left untouched. Afterwards the chair body is held kinematic for five physics
        /// steps while both new connections take hold.
        /// </summary>
        public override bool AttachRiderToChair(RiderController rider)
        {
            if (!base.AttachRiderToChair(rider))
            {
                return false;
            }

            riderConnections[0].connectedBody = rider.rigidBody;
            riderConnections[0].enabled = true;

            riderConnections[1].connectedBody = rider.upperLegs.rigidbody;
            riderConnections[1].enabled = true;

            StartCoroutine(makeKinematicForXFrames(5));

            return true;
        }

        /// <summary>
        /// Sets the chair body kinematic, waits the given number of fixed-update steps, then
        /// returns it to physics; with 5, the chair ignores forces for five physics steps. A count
        /// of zero or less switches kinematic on and straight back off without yielding.
        /// </summary>
        private IEnumerator makeKinematicForXFrames(int frames)
        {
            mRB.isKinematic = true;

            for (int i = 0; i < frames; i++)
            {
                yield return new WaitForFixedUpdate();
            }

            mRB.isKinematic = false;
        }

        /// <summary>
        /// Returns without doing anything when no rider is seated or the rider's canDisconnect flag
        /// is off. Power is cut first, both connections are cleared and disabled next, and the base
        /// call comes last.
        /// </summary>
        public override void DetachRider()
        {
            if (mCurrentRider == null)
            {
                return;
            }

            if (!mCurrentRider.canDisconnect)
            {
                return;
            }

            mCurrentRider.LosePower();

            riderConnections[0].connectedBody = null;
            riderConnections[0].enabled = false;

            riderConnections[1].connectedBody = null;
            riderConnections[1].enabled = false;

            base.DetachRider();
        }

        /// <summary>
        /// The hinge anchor is scaled by the chair's vertical scale so that it lands on the link;
        /// for an anchor of (0, 1.5) and a y scale of 2, the chair origin sits 3 units below the
        /// link. The link's grip is shown, the link's velocity is copied onto the chair, and the
        /// method always returns true.
        /// </summary>
        public override bool RopeConnect(Builder.Rope rope, int linkIndex)
        {

            GameObject link = rope.GetLinkAt(linkIndex);
            link.GetComponent<Builder.RopeLink>().chairGrip.SetActive(true);
            Vector3 targetPos = link.transform.position - (Vector3)ropeHingeJoints[0].anchor * transform.localScale.y;
            this.gameObject.transform.position = targetPos;
            Rigidbody2D linkRB = link.GetComponent<Rigidbody2D>();

            ropeHingeJoints[0].connectedBody = linkRB;
            ropeHingeJoints[0].enabled = true;

            this.mRB.velocity = linkRB.velocity;
            return true;
        }

        /// <summary>
        /// canConnect is cleared before DetachRider so the trigger callbacks cannot seat the same
        /// rider again while the chair still overlaps it.
        /// </summary>
        public override void RopeDisconnect()
        {
            if (mCurrentRider != null)
            {
                mCurrentRider.canConnect = false;
            }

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
        /// <summary>
        /// Runs on each physics step while a collider overlaps the trigger, so a rider whose
        /// canConnect turns true while it is already inside still gets seated; an occupied chair
        /// ignores everything.
        /// </summary>
        private void OnTriggerStay2D(Collider2D collision)
        {
            if (mCurrentRider != null)
            {
                return;
            }

            if(collision.gameObject.CompareTag("rider"))
            {
                RiderController rc = collision.gameObject.GetComponent<RiderController>();

                if(rc.canConnect)
                {
                    AttachRiderToChair(rc);
                }
            }
        }
        
        private void OnTriggerEnter2D(Collider2D collision)
        {
            if (mCurrentRider != null)
            {
                return;
            }

            if (collision.gameObject.CompareTag("rider"))
            {
                RiderController rc = collision.gameObject.GetComponent<RiderController>();

                if (rc.canConnect)
                {
                    AttachRiderToChair(rc);
                    // chairInRange is set for any rider that could connect, whether or not the
                    // attach succeeded; OnTriggerStay2D never sets it.
                    rc.chairInRange = true;
                }
            }

        }

        /// <summary>
        /// Any rider that leaves the trigger, seated or not, goes back to the resting pose, is
        /// flagged as out of range and gets its power back.
        /// </summary>
        private void OnTriggerExit2D(Collider2D collision)
        {
            if (collision.gameObject.CompareTag("rider"))
            {
                RiderController rc = collision.gameObject.GetComponent<RiderController>();
                rc.restingPose = RiderPose.resting;
                rc.chairInRange = false;
                rc.GainPower();
            }

        }
        #endregion

    }
}

/*
 * Runs a gondola cabin that carries queued riders along a rope. Connecting to a rope link takes up
 * to passengerLimit riders from the lift's GondolaQueue and spawns a copy of each one inside the
 * cabin. Each queued rider and its copy are kept at the same index in two lists. Unloading
 * destroys the copies and reactivates the queued riders at an unload point, while leaving
 * simulation mode only destroys the copies. After the grace period, a hard enough contact with
 * anything that is not a rider breaks the cabin off the rope, and a timer then unloads and deletes
 * it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace CarriedAway.Lifts
{
    public class GondolaController : RopeItem
    {
        #region PublicVariables
        /// <summary>
        /// Peak contact normal impulse above which the cabin breaks away from the rope.
        /// </summary>
        public float breakForce = 1000f;
        /// <summary>
        /// Grace period, in seconds after RopeConnect, during which collisions never break the
        /// cabin off.
        /// </summary>
        public float timeBeforeDisconnect = 2f;
        public Transform SpawnPoint;
        public Vector2 riderSpawnSpacing;
        public int passengerLimit = 2;
        #endregion

        #region PrivateVariables
        /// <summary>
        /// Time.time recorded at RopeConnect; the grace period starts here.
        /// </summary>
        private float connectionTime;
        private Rigidbody2D mRB;
        private BoxCollider2D boxCollider;
        private int riderLayer;
        private float riderSpacing = 2f;

        /// <summary>
        /// gondolaRiders[i] is the cabin copy spawned for originalRiders[i]. Both lists are filled
        /// and cleared together, so their indices stay paired.
        /// </summary>
        private List<Riders.RiderController> gondolaRiders = new List<Riders.RiderController>();
        private List<Riders.RiderController> originalRiders = new List<Riders.RiderController>();

        #endregion
        #region MonoBehavior

        private void Awake()
        {
            mRB = GetComponent<Rigidbody2D>();
            boxCollider = GetComponent<BoxCollider2D>();
            riderLayer = LayerMask.NameToLayer("rider");
        }

     
        private void OnEnable()
        {
            EventManager.StartListening(GameEvent.SimulationModeExiting, onSimExit);
        }

        private void OnDisable()
        {
            EventManager.StopListening(GameEvent.SimulationModeExiting, onSimExit);
        }

        #endregion
        #region PublicMethods

        public override bool RopeConnect(Builder.Rope rope, int linkIndex)
        {
            GameObject link = rope.GetLinkAt(linkIndex);
            link.GetComponent<Builder.RopeLink>().chairGrip.SetActive(true);
            // The cabin origin is placed right on the link, with no anchor offset. Riders are
            // loaded before the grace timer starts.
            Vector3 targetPos = link.transform.position;
            this.gameObject.transform.position = targetPos;
            ropeHingeJoints[0].connectedBody = link.GetComponent<Rigidbody2D>();
            ropeHingeJoints[0].enabled = true;

            AddRidersToGondola();
            connectionTime = Time.time;
            return true;
        }

        public override void RopeDisconnect()
        {
            ropeHingeJoints[0].connectedBody = null;
            ropeHingeJoints[0].enabled = false;

            // Unloading and deletion are put off by four seconds of frame time. Calling this again
            // before then starts a second timer.
            StartCoroutine(gondolaDestroyer(4f));
        }

        public override void SetKinematic(bool isKinematic)
        {
            mRB.isKinematic = isKinematic;
        }


        /// <summary>
        /// Loading stops early when the queue empties. Each copy is cloned from the template found
        /// for its rider, parented to the lift, and placed at SpawnPoint plus riderSpawnSpacing
        /// times its slot, at z = 0. For example, with a spacing of (0.8, 0), the second rider (i =
        /// 1) lands 0.8 units right of SpawnPoint. The copy is given SetBodyPartMasses(500), made
        /// non-kinematic and stripped of skis. Its tag is removed, so the chair triggers, which
        /// check for the rider tag, ignore it.
        /// </summary>
        private void AddRidersToGondola()
        {
            GondolaQueue gq = lift.queue.GetComponent<GondolaQueue>();

            for (int i = 0; i < passengerLimit; i++)
            {
                if (gq.riders.Count < 1)
                {
                    break;
                }

                Riders.RiderController rider = gq.riders.Dequeue();

                Riders.RiderController template = Riders.RiderManager.FindOriginalRider(rider);
                Riders.RiderController copy = Object.Instantiate(template, lift.transform, false);
                Vector3 pos = SpawnPoint.position + (Vector3)riderSpawnSpacing * i;
                pos.z = 0f;
                copy.transform.position = pos;
                copy.gameObject.SetActive(true);
                copy.SetBodyPartMasses(500f);
                copy.name = "Gondola Rider";
                copy.tag = "Untagged";
                copy.SetBodyKinematic(false);
                copy.RemoveSkis();
                gondolaRiders.Add(copy);
                originalRiders.Add(rider);
                gq.RemoveRiderFromQueue();
            }

        }

        public void RemoveRidersFromGondola()
        {
            RemoveRidersFromGondola(transform.position);
        }

        /// <summary>
        /// Walks the pairs from the last index down. Each copy is destroyed, and its queued rider
        /// is reactivated in the resting pose and restarted, spread along x by riderSpacing; with a
        /// spacing of 2, index 1 lands 2 units right of the unload point and index 0 lands on it.
        /// Both lists are emptied at the end, so a second call does nothing.
        /// </summary>
        public void RemoveRidersFromGondola(Vector3 unloadPosition)
        {
            int originalCount = gondolaRiders.Count;
            for (int i = originalCount-1; i >= 0; i--)
            {
                Object.Destroy(gondolaRiders[i].gameObject);
                originalRiders[i].transform.position = unloadPosition + new Vector3(i * riderSpacing, 0, 0);
                originalRiders[i].gameObject.SetActive(true);
                originalRiders[i].restingPose = RiderPose.resting;
                originalRiders[i].SimulationRiderBegin();
            }

            gondolaRiders.Clear();
            originalRiders.Clear();
        }

        #endregion
        #region PrivateMethods
        /// <summary>
        /// Leaving simulation mode destroys the copies without reactivating the queued riders.
        /// </summary>
        private void onSimExit()
        {
            foreach (Riders.RiderController rc in gondolaRiders)
            {
                Destroy(rc.gameObject);
            }
            gondolaRiders.Clear();
            originalRiders.Clear();
        }

        /// <summary>
        /// Runs on each physics step during a contact. Contacts within the grace window, or with
        /// any object on the rider layer, never break the cabin. Otherwise the largest normal
        /// impulse among up to 20 contact points decides: with a breakForce of 1000, an impulse of
        /// 1200 disconnects and 900 does not.
        /// </summary>
        private void OnCollisionStay2D(Collision2D collision)
        {
            if(Time.time - connectionTime < timeBeforeDisconnect)
            {
                return;
            }

            if(collision.gameObject.layer == riderLayer)
            {
                return;
            }

            ContactPoint2D[] contactPoints = new ContactPoint2D[20];
            int numContactPoints = collision.GetContacts(contactPoints);
            float maxImpulse = 0f;
            for (int i = 0; i < numContactPoints; i++)
            {
                maxImpulse = contactPoints[i].normalImpulse > maxImpulse ? contactPoints[i].normalImpulse : maxImpulse;
            }

            if(maxImpulse > breakForce)
            {
                RopeDisconnect();
            }
        }

        /// <summary>
        /// Counts frame deltaTime, so the wait scales with the time scale and stands still while it
        /// is zero. The riders are unloaded at the cabin's own position.
        /// </summary>
        private IEnumerator gondolaDestroyer(float time)
        {
            float elapsedTime = 0f;

            while (elapsedTime < time)
            {
                elapsedTime += Time.deltaTime;
                yield return null;
            }

            if (this.gameObject != null)
            {
                RemoveRidersFromGondola();
                lift.DeleteRopeItem(this);
            }
        }
        #endregion

        private void OnCollisionEnter2D(Collision2D collision)
        {
            ContactPoint2D[] contactPoints = new ContactPoint2D[20];
            int numContactPoints = mRB.GetContacts(contactPoints);
            float maxImpulse = 0f;
            for (int i = 0; i < numContactPoints; i++)
            {
                maxImpulse = contactPoints[i].normalImpulse > maxImpulse ? contactPoints[i].normalImpulse : maxImpulse;
            }

            if (maxImpulse > breakForce/2f)
            {
            }
        }
    }
}

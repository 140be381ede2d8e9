/*
 * Models one physical segment of a rope, joined to its neighbour by a HingeJoint2D that is
 * disabled to snap the link. While the rope's settings allow it, each physics step of contact with
 * a map or game-item collider compares the hinge's squared reaction force with a threshold, breaks
 * the link and tells the owning Rope which kind of break happened. A swing sound can be started
 * that feeds the link's speed to the sound engine every frame for a fixed time.
 */
using UnityEngine;
using System.Collections;
using CarriedAway.Highlighting;
using CarriedAway.Riders;

namespace CarriedAway.Builder
{
    public class RopeLink : MonoBehaviour
    {

        
        public float contactDamageAmount = 20f;

        ObjectInteraction mObjectInteraction;

        public GameObject chairGrip;

        public Transform p1, p2;

        [HideInInspector]
        public Rope rope;

        float mInitStrength;
        float mStrength;
        bool mBroken;

        /// <summary>
        /// Writing the initial strength also resets the current strength, so the link starts again
        /// at full strength.
        /// </summary>
        public float initStrength { set { mInitStrength = value; mStrength = value; } }

        public bool isBroken { get { return mBroken; } }

        HingeJoint2D mHinge;
        [HideInInspector]
        public Renderer Renderer;

        int gameObjectLayer;
        int mapLayer;

        public HingeJoint2D hinge { get { return mHinge; } }

        //sounds
        public float timePlayingSwingSFX = 4f;
        float topSpeed = 25f;

        public ObjectInteraction objectInteraction
        {
            get
            {
                return mObjectInteraction;
            }
        }

        void Awake()
        {
            mObjectInteraction = GetComponent<ObjectInteraction>();
            gameObjectLayer = LayerMask.NameToLayer("gameCollisionItems");
            mapLayer = LayerMask.NameToLayer("map");

            mHinge = GetComponent<HingeJoint2D>();
            Renderer = GetComponentInChildren<Renderer>();
        }

        void OnDestroy()
        {
            // Stops any swing loop still playing before the object is unregistered from the sound
            // engine.
            AkSoundEngine.PostEvent("Stop_Rope_Swing", gameObject);
            AkSoundEngine.UnregisterGameObj(gameObject);
        }

        // Snaps the link due to contact
        public void BreakLinkDueToContact()
        {
            // Disables the hinge joint
            breakLink();

            // breakLink runs first, so the hinge is already off and isBroken is true by the time
            // the rope reacts.
            rope.RopeLinkBrokenDueToContact();
        }

        // Snaps the link due to tension
        public void BreakLinkDueToTension()
        {
            // Disables the hinge joint
            breakLink();

            rope.RopeLinkBrokenDueToTension();
        }

        public void ReportLinkSpeed()
        {
            AkSoundEngine.PostEvent("Play_Rope_Swing", gameObject);
            //gets velocity every frame for time and sets RTPC
            StartCoroutine(ropeSpeedReport(timePlayingSwingSFX));
        }

        IEnumerator ropeSpeedReport (float time)
        {
            var body = GetComponent<Rigidbody2D>();

            float elapsedTime = 0;

            float speed = body.velocity.x + body.velocity.y;

            while (elapsedTime < time)
            {
                elapsedTime += Time.deltaTime;

                speed = body.velocity.x + body.velocity.y;

                // Sums the x and y velocity components, takes the absolute value and scales it by
                // topSpeed into 0–1. A velocity of (10, 5) gives 15 / 25 = 0.6, and anything at or
                // over 25 clamps to 1.
                speed = Mathf.Clamp01(Mathf.Abs(speed) / topSpeed);

                AkSoundEngine.SetRTPCValue("rope_speed", speed, gameObject);

                // One RTPC update per rendered frame until the time runs out, after which the
                // swing event is stopped.
                yield return new WaitForEndOfFrame();
            }

            AkSoundEngine.PostEvent("Stop_Rope_Swing", gameObject);
        }

        void breakLink()
        {
            hinge.enabled = false;
            mBroken = true;
        }

        void fixLink()
        {
            hinge.enabled = true;
            mBroken = false;
            mStrength = mInitStrength;
            chairGrip.SetActive(false);
        }

        void OnCollisionStay2D(Collision2D collision)
        {
            if (rope.ropeSettings.breakOnObjects)
            {
                if (collision.gameObject.layer == gameObjectLayer || mapLayer == collision.gameObject.layer)
                {
                    // Compares the squared reaction force with breakForceOnObjects, so a reaction
                    // force of 5 counts as 25.
                    if (hinge.reactionForce.sqrMagnitude > rope.ropeSettings.breakForceOnObjects)
                        BreakLinkDueToContact();
                    
                }
            }
        }

        public void SetColour(Color col)
        {
            Renderer.material.SetColor("_EmissionColor", col);

        }

        public void SetSortingOrder(int sortingOrder)
        {
            Renderer.sortingOrder = sortingOrder;
        }

        public int GetSortingOrder()
        {
            return Renderer.sortingOrder;
        }
    }

}

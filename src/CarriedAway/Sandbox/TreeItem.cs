/*
 * A placed tree whose 2D rigidbody takes part in simulation unless the tree is scenery. Entering
 * simulation records its position and rotation and zeroes its motion. Leaving simulation restores
 * them and makes the body kinematic again. Collisions faster than velocityThreshold post an impact
 * sound, except with the rope and entities layers, and a realtime timer limits how often it plays.
 */
using System.Collections;
using UnityEngine;

namespace CarriedAway.Sandbox
{
    public class TreeItem : MapItem
    {
        public float velocityThreshold = 1f;

        LayerMask ropeLayer;
        LayerMask wheels;
        bool canPlaySFX = true;
        float minTimeBetweenSFX = 0.5f;
        Rigidbody2D mRB;
        Vector3 positionBeforeSimulation;
        Quaternion rotationBeforeSimulation;

        protected override void Awake()
        {
            base.Awake();
            // NameToLayer gives a layer index, not a bit mask, so it is compared with
            // gameObject.layer directly; it is -1 if the name does not exist.
            ropeLayer = LayerMask.NameToLayer("rope");
            wheels = LayerMask.NameToLayer("entities");
            mRB = GetComponentInChildren<Rigidbody2D>();
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            EventManager.StartListening(GameEvent.SimulationModeExiting, onSimExit);
            EventManager.StartListening(GameEvent.SimulationModeEntering, onSimEnter);
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            EventManager.StopListening(GameEvent.SimulationModeExiting, onSimExit);
            EventManager.StopListening(GameEvent.SimulationModeEntering, onSimEnter);
        }

        public override void OnBeingPlaced(bool loaded = false)
        {
            // The base always gets false; loaded only decides whether the build sound plays.
            base.OnBeingPlaced(false);
            if (!loaded)
            {
                AkSoundEngine.PostEvent("Play_Build_Tree", gameObject);
            }
        }

        protected override void physicsState()
        {
            base.physicsState();
            if (mRB != null)
            {
                // Scenery trees keep their body out of the physics step.
                mRB.simulated = !isScenery;
            }
        }

        protected override void onCam2D()
        {
            base.onCam2D();
            if (isScenery == true && snowLayer)
                snowLayer.enabled = false;
        }

        protected override void onCam3D()
        {
            base.onCam3D();
            if (isScenery == true && snowLayer)
                snowLayer.enabled = true;
        }

        void onSimEnter()
        {
            positionBeforeSimulation = position;
            rotationBeforeSimulation = Quaternion.Euler(transform.eulerAngles);
            mRB.velocity = Vector2.zero;
            mRB.angularVelocity = 0f;
            // Scenery trees stay out of the physics, as physicsState leaves them.
            mRB.isKinematic = isScenery;
            mRB.simulated = !isScenery;
        }

        void onSimExit()
        {
            position = positionBeforeSimulation;
            rotation = Quaternion.Euler(rotationBeforeSimulation.eulerAngles);
            mRB.velocity = Vector2.zero;
            mRB.angularVelocity = 0f;
            // After simulation the body is kinematic for every tree, scenery or not, so it stays
            // still while editing.
            mRB.isKinematic = true;
            mRB.simulated = !isScenery;
        }

        void OnCollisionEnter2D(Collision2D collision)
        {
            // Hits from rope or entities objects never play the impact sound.
            if (collision.gameObject.layer == ropeLayer || collision.gameObject.layer == wheels)
                return;
            if (collision.relativeVelocity.magnitude > velocityThreshold && canPlaySFX)
            {
                AkSoundEngine.PostEvent("Play_Tree_Impact", gameObject);
                StartCoroutine(timer());
            }
        }

        /// <summary>
        /// Blocks more impact sounds for minTimeBetweenSFX of unscaled time, so a second hit within
        /// 0.5 s is silent even if the time scale changes.
        /// </summary>
        IEnumerator timer()
        {
            canPlaySFX = false;
            yield return new WaitForSecondsRealtime(minTimeBetweenSFX);
            canPlaySFX = true;
        }
    }
}

/*
 * Drives the sound engine's skiing events for a rider from its physics state, but only in
 * simulation mode. Each physics step decides whether the rider is grounded and compares its
 * squared speed with the threshold from the rider settings. The sound starts when the rider is
 * fast and grounded, and stops when it is slow or airborne. makingSound keeps start and stop
 * events paired across steps. With impact sounds enabled, leaving the ground opens a two-second
 * window in which a landing also posts a land event.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections;

namespace CarriedAway.SFX
{
    public class SkiSFX : MonoBehaviour
    {
        bool makingSound;
        bool touchingFloor;
        bool dynamic;
        bool previouslySkiing;

        public Riders.RiderController riderController;

        Rigidbody2D mRB;
        Collider2D mCollider;
        Collider2D mUpSlopeCollider;
        Collider2D mDownSlopeCollider;
        int jumpLayer;

        float speedThreshold
        {
            // This is compared against velocity.sqrMagnitude, so it acts as a squared speed: a
            // setting of 4 triggers at a speed of 2.
            get { return riderController.settings.skiingSpeedSFXThreshold; }
        }

        void Awake()
        {
            mRB = GetComponent<Rigidbody2D>();
            mCollider = GetComponent<Collider2D>();
            jumpLayer = LayerMask.NameToLayer("road");

            // The slope colliders are fetched once, from the terrain block's static instance, so
            // that instance must already be set when this component wakes.
            getFloorCollider();
        }

        void OnEnable()
        {
            EventManager.StartListening(GameEvent.Paused, pause);

            // FixedUpdate does work only when dynamic is true, and nothing in this component sets
            // it back to false.
            if (CarriedAway.Core.GameModeManager.CurrentGameModeType == Core.GameModeType.Simulation)
            {
                dynamic = true;
            }
        }

        void OnDisable()
        {
            EventManager.StopListening(GameEvent.Paused, pause);

            // Clearing the flag lets FixedUpdate post a fresh start event once the rider is fast
            // and grounded again after re-enabling.
            makingSound = false;

            AkSoundEngine.PostEvent("Play_Skiing_Stop", gameObject);
        }

        private void OnDestroy()
        {
            AkSoundEngine.UnregisterGameObj(gameObject);
        }

        void FixedUpdate()
        {
            if (!dynamic)
                return;

            // The flag is reset each step and then ORed over three checks: the up-slope collider,
            // the down-slope collider and any collider on the road layer. Any one contact counts
            // as grounded.
            touchingFloor = false;
            touchingFloor |= mCollider.IsTouching(mUpSlopeCollider);
            touchingFloor |= mCollider.IsTouching(mDownSlopeCollider);
            // IsTouchingLayers takes a mask, so jumpLayer, a layer index from NameToLayer, is
            // passed as its bit.
            touchingFloor |= mCollider.IsTouchingLayers(1 << jumpLayer);

            if (makingSound)
            {
                //only for skiing sound 
                if (riderController.settings.impactSkiingSound)
                {
                    if (mRB.velocity.sqrMagnitude < speedThreshold)
                    {
                        makingSound = false;
                        AkSoundEngine.PostEvent("Play_Skiing_Stop", gameObject);
                    }

                    if (!touchingFloor)
                    {
                        // A new two-second window starts only if none is running, so repeated
                        // takeoffs inside a window do not start overlapping coroutines.
                        if (!previouslySkiing) 
                            StartCoroutine(airTimeWait());

                        AkSoundEngine.PostEvent("Play_Skiing_Stop", gameObject);
                        makingSound = false;
                    }
                }
                //For any other skiing sounds
                else
                {
                    if (mRB.velocity.sqrMagnitude < speedThreshold || !touchingFloor)
                    {
                        makingSound = false;
                        AkSoundEngine.PostEvent("Play_Skiing_Stop", gameObject);
                    }
                }
            }
            else
            {
                if (mRB.velocity.sqrMagnitude > speedThreshold && touchingFloor)
                {
                    // This is true only within two seconds of an impact-mode takeoff, so a quick
                    // return to the ground plays the landing sound before the skiing loop
                    // restarts.
                    if(previouslySkiing)
                    {
                        AkSoundEngine.PostEvent("Play_Skiing_Land", gameObject);
                        AkSoundEngine.PostEvent("Play_Skiing_Start", gameObject);
                    }
                    else
                    {
                        AkSoundEngine.PostEvent("Play_Skiing_Start", gameObject);
                    }

                    makingSound = true;
                }
            }
        }

        void getFloorCollider()
        {
            mUpSlopeCollider = Sandbox.PlayTerrainBlock.instance.GetUpSlopeCollider();
            mDownSlopeCollider = Sandbox.PlayTerrainBlock.instance.GetDownSlopeCollider();
        }

        IEnumerator airTimeWait()
        {
            previouslySkiing = true;
            yield return new WaitForSeconds(2);
            previouslySkiing = false;
        }

        void pause()
        {
            AkSoundEngine.PostEvent("Play_Skiing_Stop", gameObject);
        }
    }
}

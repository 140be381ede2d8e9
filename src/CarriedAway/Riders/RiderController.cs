/*
 * Drives one ragdoll skier made of a body rigidbody plus hinged body parts. It spreads mass,
 * friction and joint strengths from a RiderSettings asset onto the parts, turns pose requests into
 * target joint angles, and mirrors the ragdoll when its facing flips. A run starts with
 * SimulationRiderBegin, which resets health and gates and then applies the current pose.
 * Collisions reported by body parts drain health until die runs, while passing both gates runs
 * Endzoned; once isDead or isComplete is set, neither of those runs again. Pose changes are
 * limited to one per frame by a flag that LateUpdate sets again, and joint strengths are refreshed
 * every physics step.
 */
using System.Collections;
using System.Collections.Generic;
using CarriedAway.Core;
using CarriedAway.InputControls;
using CarriedAway.Lifts;
using CarriedAway.Sandbox;
using CarriedAway.Selection;
using CarriedAway.Steam;
using UnityEngine;
using UnityEngine.Events;

namespace CarriedAway.Riders
{
    public class RiderController : MonoBehaviour
    {
        #region Public Vars
        public RiderSettings settings;

        public float disconnectRadius = 1.0f;
        [HideInInspector] public bool connected;
        /// <summary>
        /// Cleared for settings.timeToReconnect seconds after Disconnect, then set again by the
        /// disconnect coroutine.
        /// </summary>
        [HideInInspector] public bool canConnect = true;
        /// <summary>
        /// While true, GotoPose ignores every pose request.
        /// </summary>
        [HideInInspector] public bool chairInRange;
        [HideInInspector] public bool isGrounded;
        /// <summary>
        /// The values are +1 and -1 so that, cast to int, they act as a sign: they mirror the local
        /// x scale, the hinge limits and the pose angles.
        /// </summary>
        public enum FacingDirection
        {
            Forward = 1,
            Backward = -1
        }

        public FacingDirection CurrentDirection = FacingDirection.Forward;

        public HealthBar healthBar;

        public RopeItem ropeItem;

        public BodyPartController head;
        public BodyPartController upperArms;
        public BodyPartController lowerArms;
        public BodyPartController upperLegs;
        public BodyPartController lowerLegs;
        public BodyPartController skis;
        public BodyPartController tail;

        /// <summary>
        /// Set by die; once true, further collisions, flips and GainPower calls are ignored.
        /// </summary>
        public bool isDead;

        /// <summary>
        /// Set by Endzoned; it stops both Endzoned and die from running again.
        /// </summary>
        public bool isComplete;
        /// <summary>
        /// While true, collisions do no damage and Update runs the off-floor release timer.
        /// </summary>
        public bool isDragging;

        public Transform camTransform;

        public GameObject centreOfMass;

        /// <summary>
        /// The pose used when no pose control is held; RiderPoseSetter zones can replace it.
        /// </summary>
        public RiderPose restingPose;

        public Rigidbody2D rigidBody
        {
            get { return mBodyRB; }
        }


        public RiderPose CurrentPose
        {
            get { return mCurrentPose; }
        }

        /// <summary>
        /// Remaining hit points, reset to settings.health by applySettings and clamped at zero
        /// after a fatal hit.
        /// </summary>
        private int mHealth;
        /// <summary>
        /// Allows one pose change per frame: GotoPose clears it and LateUpdate sets it again.
        /// </summary>
        private bool canChangePose = true;

        /// <summary>
        /// Cleared for settings.timeToDisconnectAfterConnecting seconds after Connect, then set
        /// again.
        /// </summary>
        [HideInInspector] public bool canDisconnect = true;

        private Rigidbody2D mBodyRB;

        private HingeJoint2D mBodyHinge;

        private ParticleSystem mParticles;

        private float timeSpentOffFloor;

        /// <summary>
        /// Holds the Time.time of the last accepted flip, so flips within 0.2 seconds of it are
        /// dropped.
        /// </summary>
        private float timeSinceLastFlip;

        /// <summary>
        /// Set when the rider reports a gate named gate1, as gate2 is for gate2; applySettings
        /// clears both.
        /// </summary>
        private bool gate1;

        private bool gate2;

        #endregion

        #region Private Vars
        //The angle limits we start with by default
        private List<float> startingAngleLimitsMin = new List<float>();
        /// <summary>
        /// Filled on first use in the order upper legs, lower legs, skis, upper arms, lower arms;
        /// setAngleLimits reads them by those indexes and treats an empty max list as not yet
        /// captured.
        /// </summary>
        private List<float> startingAngleLimitsMax = new List<float>();

        //Current pose settings
        private RiderPose mCurrentPose;

        #endregion

        #region MonoBehaviour functions
        /// <summary>
        /// Caches components and assigns friction materials, so settings must already be assigned.
        /// The flip timer starts at the current time, so a flip in the first 0.2 seconds is
        /// ignored.
        /// </summary>
        protected void Awake()
        {
            mBodyRB = GetComponent<Rigidbody2D>();
            mBodyHinge = GetComponent<HingeJoint2D>();
            mParticles = GetComponentInChildren<ParticleSystem>();
            setFriction();
            timeSinceLastFlip = Time.time;
        }
        /// <summary>
        /// Captures each hinge's current limits once; setAngleLimits multiplies these stored values
        /// by the facing sign, so they serve as the forward-facing limits.
        /// </summary>
        private void setStartingAngleLimits()
        {
            startingAngleLimitsMin.Add(upperLegs.hingeJoint.limits.min);
            startingAngleLimitsMin.Add(lowerLegs.hingeJoint.limits.min);
            startingAngleLimitsMin.Add(skis.hingeJoint.limits.min);
            startingAngleLimitsMin.Add(upperArms.hingeJoint.limits.min);
            startingAngleLimitsMin.Add(lowerArms.hingeJoint.limits.min);

            startingAngleLimitsMax.Add(upperLegs.hingeJoint.limits.max);
            startingAngleLimitsMax.Add(lowerLegs.hingeJoint.limits.max);
            startingAngleLimitsMax.Add(skis.hingeJoint.limits.max);
            startingAngleLimitsMax.Add(upperArms.hingeJoint.limits.max);
            startingAngleLimitsMax.Add(lowerArms.hingeJoint.limits.max);
        }


        #endregion

        #region Public Functions


        /// <summary>
        /// After the guard it records a stat, removes the rider's input subscription, raises
        /// RiderAtTop and plays the finish sound, then marks the rider complete.
        /// </summary>
        public void Endzoned()
        {
            if (isComplete || isDead)
                return;
            SteamMain.StatsAdd("RiderSafeCount", 1);
            SimulationRiderEnd();
            EventManager.TriggerEvent(GameEvent.RiderAtTop);
            AkSoundEngine.PostEvent("Play_NPC_Finish", gameObject);
            isComplete = true;
        }

        /// <summary>
        /// Only the names gate1 and gate2 count, in either order. After both are set, every later
        /// gate call reaches Endzoned, whose guard keeps completion to one.
        /// </summary>
        public void PassedThroughGate(string gate)
        {
            if (gate == "gate1")
                gate1 = true;
            if (gate == "gate2")
                gate2 = true;
            if (gate1 && gate2)
                Endzoned();
        }

        //this is called from within the BodyPart Collision Script


        //Main Collision Check method, called from the child script
        public void ReportBodyPartCollision(float normalForce, GameObject bodyPart)
        {
            if (isDead)
                return;
            //we don't have health if we're being dragged by snow
            if (isDragging)
                return;
            // The disconnect test runs before the damage threshold, so a hit can detach the rider
            // without hurting it: with the defaults, a force of 700 detaches but does no damage
            // because it is below 1000.
            if (normalForce > settings.disconnectForce && ropeItem != null)
                ropeItem.DetachRider();
            if (normalForce < settings.impactForceThreshold)
                return;
            // Above the threshold the whole force is subtracted, not just the excess: with 3000
            // health and a 1000 threshold, a 1500 hit leaves 1500.
            mHealth -= (int)(isDragging ? 0 : normalForce);
            if (mHealth <= 0)
            {
                // Clamped so the health bar never gets a negative fraction.
                mHealth = 0;
                die(bodyPart);
            }
            else
            {
                AkSoundEngine.PostEvent("Play_NPC_Impact", gameObject);
            }
            // The health bar shows what is left.
            healthBar.SetHealth((float)mHealth / settings.health);
        }

        //From our settings, apply the weight to all the body parts
        //Update our strength, passed to our hinge joints
        private void applySettings()
        {
            SetBodyPartMasses(settings.totalMass);
            upperLegs.jointStrength = settings.waistStrength;
            lowerLegs.jointStrength = settings.kneeStrength;
            skis.jointStrength = settings.skiStrength;

            // Resetting health and both gates here gives SimulationRiderBegin a fresh run each
            // time.
            mHealth = settings.health;

            gate1 = false;
            gate2 = false;
        }

        /// <summary>
        /// Nice wrappers for coroutines
        /// </summary>
        public void Disconnect()
        {
            StartCoroutine(disconnect());
        }

        public void Connect()
        {
            StartCoroutine(connect());
        }

        /// <summary>
        /// Blocks disconnecting for a set time right after a connection.
        /// </summary>
        IEnumerator connect()
        {
            //stops the rider from disconnecting straight after connecting
            canDisconnect = false;
            yield return new WaitForSeconds(settings.timeToDisconnectAfterConnecting);
            canDisconnect = true;
        }

        /// <summary>
        /// Blocks reconnection for settings.timeToReconnect seconds; WaitForSeconds counts scaled
        /// game time, so the wait stretches with Time.timeScale.
        /// </summary>
        IEnumerator disconnect()
        {
            canConnect = false;
            yield return new WaitForSeconds(settings.timeToReconnect);
            canConnect = true;
        }

        /// <summary>
        /// Moves the root and six body parts to the named layer; the tail is not included.
        /// </summary>
        public void SetLayer(string layer)
        {
            int layerIndex = LayerMask.NameToLayer(layer);
            gameObject.layer = layerIndex;
            head.SetLayer(layerIndex);
            lowerArms.SetLayer(layerIndex);
            upperArms.SetLayer(layerIndex);
            upperLegs.SetLayer(layerIndex);
            lowerLegs.SetLayer(layerIndex);
            skis.SetLayer(layerIndex);
        }

        #endregion

        #region private functions

        /// <summary>
        /// Guarded so a completed rider cannot die. isDead is set before LosePower relaxes the leg
        /// and ski joints, so GainPower refuses to restore them afterward.
        /// </summary>
        private void die(GameObject bodyPart)
        {
            if (isComplete || isDead)
                return;
            isDead = true;
            SteamMain.StatsAdd("RiderKillCount", 1);
            LosePower();
            mParticles.Play();
            AkSoundEngine.PostEvent("Play_NPC_Death", gameObject);
            EventManager.TriggerEvent(GameEvent.RiderDied);
        }


        public void SetBodyPartMasses(float mass)
        {
            // Each settings mass is a fraction, and dividing by their sum makes the parts add up
            // to the requested mass. With mass 10, fractions summing to 0.5 and headMass 0.1, the
            // scale is 20 and the head weighs 2. The tail keeps its own mass.
            float sizingScale = mass / settings.totalPercentageMass;
            mBodyRB.mass = sizingScale * settings.bodyMass;
            head.rigidbody.mass = sizingScale * settings.headMass;
            lowerArms.rigidbody.mass = sizingScale * settings.lowerArmsMass;
            upperArms.rigidbody.mass = sizingScale * settings.upperArmsMass;
            upperLegs.rigidbody.mass = sizingScale * settings.upperLegsMass;
            lowerLegs.rigidbody.mass = sizingScale * settings.lowerLegsMass;
            skis.rigidbody.mass = sizingScale * settings.skisMass;
        }


        /// <summary>
        /// Copies another rider's velocities part by part, scaling only the horizontal component
        /// and keeping vertical speed as it is; a multiplier of -1 reverses horizontal motion.
        /// </summary>
        public void SetVelocityX(RiderController rc, float multiplier)
        {
            mBodyRB.velocity = new Vector2(rc.mBodyRB.velocity.x * multiplier, rc.mBodyRB.velocity.y);
            head.rigidbody.velocity = new Vector2(rc.head.rigidbody.velocity.x * multiplier, rc.head.rigidbody.velocity.y);
            lowerArms.rigidbody.velocity = new Vector2(rc.lowerArms.rigidbody.velocity.x * multiplier, rc.lowerArms.rigidbody.velocity.y);
            upperArms.rigidbody.velocity = new Vector2(rc.upperArms.rigidbody.velocity.x * multiplier, rc.upperArms.rigidbody.velocity.y);
            upperLegs.rigidbody.velocity = new Vector2(rc.upperLegs.rigidbody.velocity.x * multiplier, rc.upperLegs.rigidbody.velocity.y);
            lowerLegs.rigidbody.velocity = new Vector2(rc.lowerLegs.rigidbody.velocity.x * multiplier, rc.lowerLegs.rigidbody.velocity.y);
            skis.rigidbody.velocity = new Vector2(rc.skis.rigidbody.velocity.x * multiplier, rc.skis.rigidbody.velocity.y);
        }


        /// <summary>
        /// The tail is optional and is skipped when absent.
        /// </summary>
        public void SetBodyKinematic(bool value)
        {
            mBodyRB.isKinematic = value;
            head.rigidbody.isKinematic = value;
            lowerArms.rigidbody.isKinematic = value;
            upperArms.rigidbody.isKinematic = value;
            upperLegs.rigidbody.isKinematic = value;
            lowerLegs.rigidbody.isKinematic = value;
            skis.rigidbody.isKinematic = value;
            if (tail != null)
                tail.rigidbody.isKinematic = value;
        }

        public void RemoveSkis()
        {
            skis.gameObject.SetActive(false);
        }

        /// <summary>
        /// Only the upper legs, lower legs and skis are affected; GainPower restores the same
        /// three, and FixedUpdate refreshes their strengths.
        /// </summary>
        public void LosePower()
        {
            upperLegs.losePower();
            lowerLegs.losePower();
            skis.losePower();

        }

        void losePower()
        {
        }

        public void GainPower()
        {
            if (isDead)
                return;
            upperLegs.gainPower();
            lowerLegs.gainPower();
            skis.gainPower();
        }

        void loseLimb(BodyPartController part)
        {
            part.hingeJoint.enabled = false;
            if (part.relativeJoint != null)
                part.relativeJoint.enabled = false;
        }

        void loseAllLimbs()
        {
            loseLimb(head);
            loseLimb(lowerArms);
            loseLimb(upperArms);
            loseLimb(upperLegs);
            loseLimb(lowerLegs);
            loseLimb(skis);
        }

        private void setCentreOfMass()
        {
            if (centreOfMass != null)
                mBodyRB.centerOfMass = centreOfMass.transform.localPosition;
        }

        /// <summary>
        /// The skis get their own material, while the root, head and leg colliders share the body
        /// material. The arms keep whatever material they already have.
        /// </summary>
        private void setFriction()
        {
            skis.GetComponent<Collider2D>().sharedMaterial = settings.skisFriction;
            GetComponent<Collider2D>().sharedMaterial = settings.bodyPartFriction;
            head.GetComponent<Collider2D>().sharedMaterial = settings.bodyPartFriction;
            upperLegs.GetComponent<Collider2D>().sharedMaterial = settings.bodyPartFriction;
            lowerLegs.GetComponent<Collider2D>().sharedMaterial = settings.bodyPartFriction;
        }

        /// <summary>
        /// Counts only continuous time off the floor, because any frame with the skis touching
        /// resets it. With the default of 2 seconds, the rider is released after 2 seconds in the
        /// air and the timer starts again.
        /// </summary>
        private void dragging()
        {
            if (skis.touchingFloor)
            {
                timeSpentOffFloor = 0.0f;
                return;
            }

            timeSpentOffFloor += Time.deltaTime;
            if (timeSpentOffFloor >= settings.timeBeforeReleaseWhenOffFloor)
            {
                timeSpentOffFloor = 0;
                ropeItem.DetachRider();
            }
        }

        //Receive our controller input
        //Any user input disables the resting pose 
        public void InputEvents()
        {
            // Controls are checked in a fixed order, so holding stand and sit together gives
            // standing. When facing backward, the two lean controls swap poses.
            if (InputManager.GetControl(InputControl.RiderStand, InputEventType.HOLD))
            {
                GotoPose(RiderPose.standing);
                EventManager.TriggerEvent(GameEvent.CharacterControlsUsed);
            }
            else if (InputManager.GetControl(InputControl.RiderSit, InputEventType.HOLD))
            {
                GotoPose(RiderPose.crouching);
                EventManager.TriggerEvent(GameEvent.CharacterControlsUsed);
            }
            else if (InputManager.GetControl(InputControl.RiderLeanForward, InputEventType.HOLD))
            {
                RiderPose pose;
                if (CurrentDirection == FacingDirection.Forward)
                    pose = RiderPose.leanForwards;
                else
                    pose = RiderPose.leanBackwards;

                GotoPose(pose);
                EventManager.TriggerEvent(GameEvent.CharacterControlsUsed);
            }
            else if (InputManager.GetControl(InputControl.RiderLeanBackward, InputEventType.HOLD))
            {
                RiderPose pose;
                if (CurrentDirection == FacingDirection.Forward)
                    pose = RiderPose.leanBackwards;
                else
                    pose = RiderPose.leanForwards;

                GotoPose(pose);
                EventManager.TriggerEvent(GameEvent.CharacterControlsUsed);
            }
            else
            {
                // Releasing all controls returns to restingPose without raising
                // CharacterControlsUsed.
                GotoPose(restingPose);
            }
        }
        #endregion

        private void Update()
        {
            if (isDragging)
                dragging();
        }

        //reset every frame so we can change pose again
        private void LateUpdate()
        {
            canChangePose = true;
        }



        /// <summary>
        /// Strengths are reapplied every physics step, only for the three powered joints.
        /// </summary>
        private void FixedUpdate()
        {
            upperLegs.UpdateJointStrength();
            lowerLegs.UpdateJointStrength();
            skis.UpdateJointStrength();
        }


        /// <summary>
        /// Helper methods for external
        /// </summary>
        #region External Functions


        public void SetDirection(FacingDirection newDirection)
        {
            // Mirrors the scale and limits first, then reapplies the pose so the target angles
            // pick up the new sign. This path does not go through GotoPose's once-per-frame check.
            CurrentDirection = newDirection;
            gotoCurrentDirection();
            setCurrentPose();
        }

        public void FlipDirection()
        {
            if (isDead)
                return;
            // Flips within 0.2 seconds of the last accepted one are dropped; multiplying the
            // enum's int value by -1 toggles between 1 and -1.
            if (Time.time - timeSinceLastFlip > 0.2f)
            {
                SetDirection((FacingDirection)((int)CurrentDirection * -1));
                timeSinceLastFlip = Time.time;
            }
        }

        public void GotoPose(RiderPose newPose)
        {
            // A request is ignored if it matches the current pose, if a pose already changed this
            // frame, or while a chair is in range, so only the first differing request in a frame
            // takes effect.
            if (newPose == mCurrentPose)
                return;
            if (!canChangePose || chairInRange)
                return;
            canChangePose = false;
            mCurrentPose = newPose;
            setCurrentPose();
        }


        #endregion

        #region Non-Public functions

        //Flip our direction and reset the joint angle limits
        private void gotoCurrentDirection()
        {
            Vector3 newScale = transform.localScale;
            // Using the absolute value gives the same result however often this runs: with x at
            // -2, Forward gives 2 and Backward gives -2.
            newScale.x = (int)CurrentDirection * Mathf.Abs(newScale.x);
            transform.localScale = newScale;
            setAngleLimits();
        }

        //Go through our body parts and modify the limits
        void setAngleLimits()
        {
            // Limits are captured lazily on the first call, before this method has rewritten any
            // of them.
            if (startingAngleLimitsMax.Count == 0)
                setStartingAngleLimits();
            var upperLegsBodyPart = upperLegs.hingeJoint;
            var lowerLegsBodyPart = lowerLegs.hingeJoint;
            var skisBodyPart = skis.hingeJoint;
            var upperArmsBodyPart = upperArms.hingeJoint;
            var lowerArmsBodyPart = lowerArms.hingeJoint;

            // JointAngleLimits2D is a struct, so the copy is edited and then written back.
            // useLimits is read first and restored after the write, leaving the limit switch as it
            // was.
            var upperLegLimits = upperLegsBodyPart.limits;
            var inUse = upperLegsBodyPart.useLimits;
            // Both bounds are scaled by the sign: stored limits of -30 and 45 become 30 and -45
            // when facing backward.
            upperLegLimits.max = startingAngleLimitsMax[0] * (int)CurrentDirection;
            upperLegLimits.min = startingAngleLimitsMin[0] * (int)CurrentDirection;
            upperLegsBodyPart.limits = upperLegLimits;
            upperLegsBodyPart.useLimits = inUse;


            var lowerLegsLimits = lowerLegsBodyPart.limits;
            inUse = lowerLegsBodyPart.useLimits;
            lowerLegsLimits.max = startingAngleLimitsMax[1] * (int)CurrentDirection;
            lowerLegsLimits.min = startingAngleLimitsMin[1] * (int)CurrentDirection;
            lowerLegsBodyPart.limits = lowerLegsLimits;
            lowerLegsBodyPart.useLimits = inUse;


            var skisLimits = skisBodyPart.limits;
            inUse = skisBodyPart.useLimits;
            skisLimits.max = startingAngleLimitsMax[2] * (int)CurrentDirection;
            skisLimits.min = startingAngleLimitsMin[2] * (int)CurrentDirection;
            skisBodyPart.limits = skisLimits;
            skisBodyPart.useLimits = inUse; ;


            var upperArmsLimits = upperArmsBodyPart.limits;
            inUse = upperArmsBodyPart.useLimits;
            upperArmsLimits.max = startingAngleLimitsMax[3] * (int)CurrentDirection;
            upperArmsLimits.min = startingAngleLimitsMin[3] * (int)CurrentDirection;
            upperArmsBodyPart.limits = upperArmsLimits;
            upperArmsBodyPart.useLimits = inUse;


            var lowerArmsLimits = lowerArmsBodyPart.limits;
            inUse = lowerArmsBodyPart.useLimits;
            lowerArmsLimits.max = startingAngleLimitsMax[4] * (int)CurrentDirection;
            lowerArmsLimits.min = startingAngleLimitsMin[4] * (int)CurrentDirection;
            lowerArmsBodyPart.limits = lowerArmsLimits;
            lowerArmsBodyPart.useLimits = inUse;
        }


        #region Pose functions

        //Load our pose & apply it to our settings
        private void setCurrentPose()
        {
            // GainPower runs before the lookup, so power returns even when no pose is found; a
            // null pose leaves the previous target angles in place.
            GainPower();
            Pose pose = PoseController.GetPose(mCurrentPose);
            if (pose == null)
                return;
            //Flip our direction if we are using reverse mode
            float upperLegAngleCorrection = pose.upperLegAngle * (int)CurrentDirection;
            float lowerLegAngleCorrection = pose.lowerLegAngle * (int)CurrentDirection;
            float skiAngleCorrection = pose.skiAngle * (int)CurrentDirection;


            // Apply the angle limits
            upperLegs.correctionScale = pose.upperLegCorrectionScale;
            lowerLegs.correctionScale = pose.lowerLegAngleCorrectionScale;
            skis.correctionScale = pose.skiAngleCorrectionScale;


            // Only the angles take the facing sign, while correction scales are copied unchanged:
            // a 40-degree upper leg pose becomes -40 when facing backward.
            upperLegs.jointAngle = upperLegAngleCorrection;
            lowerLegs.jointAngle = lowerLegAngleCorrection;
            skis.jointAngle = skiAngleCorrection;
        }

        #endregion

        #endregion

        #region Rider Spawning

        public void SimulationRiderBegin()
        {
            // Facing is read from the sign of the world scale, so mirroring by a parent counts
            // too; the scale itself is not rewritten here.
            CurrentDirection = transform.lossyScale.x < 0 ? FacingDirection.Backward : FacingDirection.Forward;
            
            SetBodyKinematic(false);
            
            // applySettings resets health and gates before the pose is applied.
            applySettings();
            setCurrentPose();
        }

        public void SimulationRiderEnd()
        {
            InputManager.UnSubscribe(InputEvents, ActionPriority.Medium);
        }

        #endregion

        #region Ragdoll lifetime

        public void ApplyLifeTime(float time, SkierSpawner skierSpawner)
        {
            StartCoroutine(lifeTime(time, skierSpawner));
        }


        /// <summary>
        /// Adds Time.deltaTime once per frame and removes the skier on the first check where the
        /// total has reached time. With a time of 0 or less, removal happens at once inside
        /// ApplyLifeTime.
        /// </summary>
        IEnumerator lifeTime(float time, SkierSpawner skierSpawner)
        {
            //standard timer
            var elapsedTime = 0f;
            while (elapsedTime < time)
            {
                elapsedTime += Time.deltaTime;
                yield return new WaitForEndOfFrame();
            }

            skierSpawner.RemoveSkier(this);
        }

        #endregion
    }
}

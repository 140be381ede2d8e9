using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using CarriedAway.Builder;
using CarriedAway.Highlighting;
using CarriedAway.Core;

namespace CarriedAway.Lifts
{
    /// <summary>
    /// Owns a rope, its two huts and the items hung on it, and drives the rope each physics step
    /// while the simulation runs.
    /// </summary>
    public class Lift : MonoBehaviour
    {
        // ---------------------- //
        // START: public members //
        // ---------------------- //

        public bool userCreated; // was it bought with coins or made by the player?

        public LiftType liftype; // gondola or chair lift?

        public static bool ropeCollidingWithFloor;

        public RopeType ropeType; // manual or procedural rope
        public MotorRope rope;
        public ManualRope manualRope; // manually created rope?
        public Hut startHut;
        public Hut endHut;

        // customisable
        public LiftSettings settings;

        public GameObject queue;

        // ---------------------- //
        // END: public members //
        // ---------------------- //

        private List<RopeItem> mAttachedObjects; // the items that are currently attached to the rope of the lift
        /// <summary>
        /// Links counted since the last item was added; an item is added when this reaches
        /// settings.spacing.
        /// </summary>
        private int mRopeLinkCount;
        private int mItemsAdded; // number of items added so far, capped by settings.maxNumberToAdd
        private bool mRopeNeedsUpdating;
        private bool mRopeItemsKinematic;

        private Wheel[] startWheels;
        private Wheel[] endWheels;

        private bool mIsDynamic;

        void OnEnable()
        {
            // Lifts without a rope register no handlers; the same guard in OnDisable keeps the two
            // balanced.
            if (rope == null)
            {
                return;
            }

            EventManager.StartListening(GameEvent.SimulationModeEntering, simModeEntering);
            EventManager.StartListening(GameEvent.SimulationModeExiting, simModeExiting);
            EventManager.StartListening(GameEvent.MapEditorTerrainChanged, LockHutPositionToFloor);
            EventManager.StartListening(GameEvent.Paused, turnEngineSoundOff);
            EventManager.StartListening(GameEvent.Resumed, turnEngineSoundOn);
        }

        // Unregister all handlers when behaviour is disabled
        void OnDisable()
        {
            if (rope == null)
            {
                return;
            }

            EventManager.StopListening(GameEvent.SimulationModeEntering, simModeEntering);
            EventManager.StopListening(GameEvent.SimulationModeExiting, simModeExiting);
            EventManager.StopListening(GameEvent.MapEditorTerrainChanged, LockHutPositionToFloor);
            EventManager.StopListening(GameEvent.Paused, turnEngineSoundOff);
            EventManager.StopListening(GameEvent.Resumed, turnEngineSoundOn);

            // Stops the motor sound too, so a disabled lift never leaves the loop playing.
            turnEngineSoundOff();
        }

        void Awake()
        {
            if (rope == null)
            {
                return;
            }
            // The rope calls back on each new link, which drives item placement.
            rope.ropeLinkAddedCallback = ropeLinkAdded;
        }

        void Start()
        {
            Init();
        }

        public void Init()
        {
            if (rope == null)
            {
                return;
            }

            mAttachedObjects = new List<RopeItem>();

            rope.transform.SetParent(transform);
        }

        private void ropeLinkAdded()
        {
            // add an item every x links
            int linkPos = 0;

            // A finished rope always attaches at link 0; a growing one attaches at its newest
            // link, and only when prePopulate is set.
            if (rope.GetRopeFinished())
            {
                // the rope is already finished, attach at the first link
            }
            else if (settings.prePopulate)
            {
                // the rope is still growing, we only want to add the last item
                linkPos = rope.GetLinkCount() - 1; 
            }
            else
            {
                // the rope does not want to prepopulate, so we want to ignore the callback
                return;
            }

            mRopeLinkCount++;

            // add objects
            if (mRopeLinkCount >= settings.spacing)
            {
                // make sure we dont exceed the number allowed
                if (settings.maxNumberToAdd == -1 || mItemsAdded < settings.maxNumberToAdd)
                {
                    addItem(linkPos);
                    mItemsAdded++;
                }

                mRopeLinkCount = 0;
            }
        }

        private void addItem(int linkPos)
        {
            RopeItem item = Instantiate(settings.ropeItem.gameObject.GetComponent<RopeItem>(), transform, false);
            item.SetLift(this);

            Vector3 itemScale = item.transform.localScale;
            itemScale.x = Mathf.Abs(itemScale.x);
            item.transform.localScale = itemScale;

            // can we attach to rope?
            bool success = item.RopeConnect(rope, linkPos);
            if (!success)
            {
                // no available spots? destroy
                Destroy(item.gameObject);
            }
            else
            {
                item.SetKinematic(mRopeItemsKinematic);
                mAttachedObjects.Add(item);
            }
        }

        private void simModeEntering()
        {
            // Items from the build preview are removed so simulation starts from a fresh set.
            clearItems();

            if (ropeType == RopeType.Automatic)
            {
                rope.attachedToMotor = true;
            }
            else
            {
                rope.attachedToMotor = manualRope.RopeHandle.attachedToMotor;

                // manual rope mode, pull positions from manual rope
                rope.SetPoints(manualRope.RopePositions);
            }

            // Drawing resets mRopeLinkCount to spacing, so the first link callback adds an item at
            // once.
            drawRope(false);

            // start rope moving
            if (rope.attachedToMotor)
            {
                rope.StartMotors(false);
            }

            rope.onSimEnter();

            // get velocity of rope nearest to item
            foreach (var ri in mAttachedObjects)
            {
                Vector2 vel = ri.ropeHingeJoints[0].connectedBody.velocity;
                ri.GetComponentInChildren<Rigidbody2D>().velocity = vel; // match rope velocity
            }

            // Sets the target to the current link count, fixing rope length at simulation start.
            rope.targetLinks = rope.LinkCount;
            turnEngineSoundOn();

            mIsDynamic = true;
        }

        private void simModeExiting()
        {
            turnEngineSoundOff();
            mIsDynamic = false;

            rope.ClearRope();
            clearItems();

            // Only the automatic rope is redrawn as a kinematic preview; a manual rope shows its
            // own handles.
            if (ropeType == RopeType.Automatic)
            {
                drawRope(true);
            }
        }

        private void FixedUpdate()
        {
            if (mIsDynamic)
            {
                rope.ManualUpdate();
            }
        }

        /// <summary>
        /// Draws the rope, based on the manual or procedural rope
        /// </summary>
        private void drawRope(bool isKinematic)
        {
            mRopeItemsKinematic = isKinematic;

            // An end hut is optional; without one the end direction defaults to 1.
            rope.Draw(isKinematic, rope.mStartHut.motorDirection, rope.mEndHut ? rope.mEndHut.motorDirection : 1);

            mRopeLinkCount = settings.spacing;
        }
                
        /// <summary>
        /// Removes all currently attached rope items
        /// </summary>
        private void clearItems()
        {
            foreach (RopeItem item in mAttachedObjects)
            {
                Destroy(item.gameObject);
            }
            mAttachedObjects.Clear();

            mRopeLinkCount = 0;
            mItemsAdded = 0;
        }

        public void DeleteRopeItem(RopeItem ri)
        {
            mAttachedObjects.Remove(ri);
            Destroy(ri.gameObject);
        }

        public void Clear()
        {
            mRopeNeedsUpdating = false;
            clearItems();
            rope.ClearRope();
        }

        public void ToggleManualAutomaticRope()
        {
            // Switching to manual drops the generated rope and its items; both modes flag the rope
            // for update.
            ropeType = (ropeType == RopeType.Automatic) ? RopeType.Manual : RopeType.Automatic;

            if (ropeType == RopeType.Manual)
            {
                manualRope.SetActive(true);
                clearItems();
                rope.ClearRope();
            }
            else
            {
                manualRope.SetActive(false);
            }

            mRopeNeedsUpdating = true;
        }

        public void LockHutPositionToFloor()
        {
        }

        public void FlipHut()
        {
            manualRope.FlipDirection();
        }

        void turnEngineSoundOn()
        {
            if (rope.attachedToMotor)
            {
                // Sound only plays when the rope is driven by a motor; the stop events are always
                // sent.
                AkSoundEngine.PostEvent("Play_Motor_Loop", this.gameObject);
                AkSoundEngine.PostEvent("Play_Rope_Stress", rope.gameObject);
            }
        }

        void turnEngineSoundOff()
        {
            AkSoundEngine.PostEvent("Stop_Motor_Loop", this.gameObject);
            AkSoundEngine.PostEvent("Stop_Rope_Stress", rope.gameObject);
        }
    }
}

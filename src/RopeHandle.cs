/*
 * A draggable marker for the free end of a manually placed rope, which snaps onto the exit point
 * of the nearest end hut. Each input frame, it follows the cursor while dragged, rechecks the
 * snap, tracks hover by overlapping the pointer circle with its own collider, and colours itself
 * by connection state. Snapping and unsnapping play a sound and raise RopeConnected or
 * RopeDisconnected only when the state changes. The end-hut list is refreshed whenever a lift is
 * edited.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using CarriedAway.Lifts;
using CarriedAway.InputControls;
using CarriedAway.Utilities;
using CarriedAway.Highlighting;
using CarriedAway.Cursors;
using CarriedAway.Tutorials;
using CarriedAway.Builder;


    public class RopeHandle : MonoBehaviour
    {

        public ManualRope manualRope;

        public List<EndHut> endHuts;

        /// <summary>
        /// Reads endHuts[0], which is the nearest hut only after CheckEndPositionLock has sorted
        /// the list.
        /// </summary>
        public List<Vector3> endPositions 
        {
            get
            {
                var pos = new List<Vector3>();
                pos.Add(endHuts[0].exitTransform.position);
                pos.Add(endHuts[0].motorTransform.position);
                return pos;
            }
        }

        public bool attachedToMotor;

        public Color connectedColour;

        public Color unconnectedColour;

        public Canvas canvas;

        public Button resetRopeButton;

        public float snapDistance = 10f;

        public float moveDistance = 2f;

        [HideInInspector]
        public bool dragging;

        float mRadius
        {
            get
            {
                // World-space radius for a uniformly scaled handle: a collider radius of 0.5 at
                // scale 2 gives 1.
                return mCollider.radius * transform.localScale.x;
            }
        }

        private bool hovering;

        private SpriteRenderer mSR;

        private CircleCollider2D mCollider;

        private Vector3 previousPosition;

        private bool hasMoved;

        void Awake()
        {
            canvas.enabled = true;
            mSR = GetComponentInChildren<SpriteRenderer>();
            mCollider = GetComponent<CircleCollider2D>();
        }

        void OnEnable()
        {
            InputManager.Subscribe(inputControls, ActionPriority.High);
            EventManager.StartListening(GameEvent.LiftEdited, findLifts);
           
            previousPosition = transform.position;
            // Runs once now so endHuts and the snap state are set before the first input frame,
            // not only after a lift edit.
            findLifts();

        }

        void OnDisable()
        {
            InputManager.UnSubscribe(inputControls, ActionPriority.High);
            EventManager.StopListening(GameEvent.LiftEdited, findLifts);
        }

        public void Init()
        {
            manualRope.Reset();

            previousPosition = transform.position;

            resetRopeButton.onClick.AddListener(() => {
            //disable while tutorials running
            if(TutorialManager.Active)
                return;
            

            manualRope.Reset();
        });
        }

        void inputControls()
        {
            if (dragging)
            {
                CursorManager.AddRopeCursor();

                // While dragging, the handle follows the pointer, and the snap test can pull it
                // straight onto a hut exit.
                transform.position = InputManager.worldPosition;
                CheckEndPositionLock();
            }

            if (hovering)
            {
                CursorManager.AddRopeCursor();

                // A press starts a drag only while hovering and unless the tutorial blocks it; the
                // control is then marked as used.
                if (InputManager.GetControl(InputControl.DrawAndBuild, InputEventType.DOWN) && !TutorialManager.BlockRopeHandleStartDrag())
                {
                    InputManager.UseControl(InputControl.DrawAndBuild);                  
                    dragging = true;
                }
            }
                

            // Release is checked even with modifier keys held or a UI panel in focus, so a drag can
            // never get stuck on.
            if (InputManager.GetControl(InputControl.DrawAndBuild, InputEventType.UP, ignoreModifiers: true, ignoreUI: true))
            {
                if (dragging)
                {
                    
                    // Releasing while unattached only plays an error sound. Releasing while
                    // attached lets the tutorial pass this step unless it blocks the end of the
                    // drag.
                    if(!attachedToMotor)
                        AkSoundEngine.PostEvent("Play_Rope_Error", gameObject);

                    if(attachedToMotor && !TutorialManager.BlockRopeHandleEndDrag())
                        TutorialManager.ActionPassed();

                    dragging = false;


                }
                    
            }

            // Hover is true when any collider within mouseRadius of the pointer is this handle's
            // own collider.
            var overlappingColliders = new List<Collider2D>(Physics2D.OverlapCircleAll(InputManager.worldPosition, InputManager.mouseRadius));

            if (overlappingColliders.Contains(mCollider))
            {
                hovering = true;
                if (!dragging)
                {
                    try
                    {
                        // Hands the highlighter a 20-point circle around the handle, sized by
                        // mRadius, on each frame the handle is hovered and not dragged.
                        ObjectHighlighter.TurnOnForOneFrame(highlightPositions());
                    }
                    catch { }
                }

            }

            else
                hovering = false;


            mSR.material.color = attachedToMotor ? connectedColour : unconnectedColour;

            // Once attached, the handle is pinned to the nearest hut's exit every frame, even
            // after the drag ends.
            if (attachedToMotor)
            {
                transform.position = endHuts[0].exitTransform.position;
            }

            previousPosition = transform.position;

        }

        public void CheckEndPositionLock ()
        {
            // With no end huts, the handle cannot be attached.
            if (endHuts.Count < 1)
            {
                attachedToMotor = false;
                return;
            }

            // Sorts by distance from the handle so endHuts[0] is the nearest exit. With
            // snapDistance 10, an exit 6 units away snaps and sets attachedToMotor, while one 12
            // units away detaches.
            endHuts.Sort((a, b) => Vector2.Distance(transform.position, a.exitTransform.position).CompareTo(Vector2.Distance(transform.position, b.exitTransform.position)));

            if (Vector2.Distance(transform.position, endHuts[0].exitTransform.position) < snapDistance)
            {
                transform.position = endHuts[0].exitTransform.position;


                // The sound and event fire only on the change from unattached to attached, not on
                // every frame spent snapped.
                if(!attachedToMotor)
                {
                   AkSoundEngine.PostEvent("Play_Rope_Attach", gameObject);
                    EventManager.TriggerEvent(GameEvent.RopeConnected);
                }
                    

                attachedToMotor = true;
                    
            }

            else
            {
                if(attachedToMotor)
                {
                    AkSoundEngine.PostEvent("Play_Rope_Disconnect", gameObject);
                    EventManager.TriggerEvent(GameEvent.RopeDisconnected);
                }

                attachedToMotor = false;
                    
            }
                
        }

        List<Vector3> highlightPositions()
        {
            return MathUtility.CircleAroundCentre(transform.position, mRadius, 1, numberOfPoints: 20).ConvertAll(e => (Vector3)e);
        }

        void findLifts()
        {
            endHuts = LiftManager.GetEndHuts();
           
            CheckEndPositionLock();
        }

        public void ResetPosition ()
        {
            // Places the handle at the second start position, offset by handleStartOffset along
            // the start hut's motor direction.
            transform.position = manualRope.startPositions[1] + manualRope.startHut.handleStartOffset * manualRope.startHut.motorDirection;
        }
    }

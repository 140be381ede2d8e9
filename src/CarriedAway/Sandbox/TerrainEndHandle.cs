/*
 * A draggable end marker for the terrain span. While editing is enabled it subscribes to
 * InputManager at high priority. On each input pass it checks whether the pointer's world position
 * is inside its collider, enlarges on hover, and on press starts a drag that records an undo point
 * and takes the editor lock. During a drag xPosition is clamped to minX..maxX, which the owner
 * keeps updated. Every xPosition write fires moveEvent, and release fires finishMoveEvent and
 * frees the lock.
 */
using CarriedAway.InputControls;
using UnityEngine;
using UnityEngine.Events;

namespace CarriedAway.Sandbox
{
    public class TerrainEndHandle : MonoBehaviour
    {
        [HideInInspector]
        public bool blockSFX;

        private Collider mCollider;

        /// <summary>
        /// Fetched once on first access and then reused.
        /// </summary>
        public Collider collider
        {
            get
            {
                if (mCollider == null)
                {
                    mCollider = GetComponent<Collider>();
                }
                return mCollider;
            }
        }

        public UnityEvent moveEvent;
        public UnityEvent finishMoveEvent;
        public float yPosition;

        private bool mDragging;
        private float mStartedDraggingAt;
        private bool mEnabled;
        private MeshRenderer mHandle;
        private float mLastSFXPosition;

        public Vector2 fullPosition
        {
            get { return transform.position; }
        }

        /// <summary>
        /// Also forces y to yPosition and keeps z. The edit sound plays once per more than one unit
        /// of travel: from a reference of 0, a move to 0.5 is silent, while 1.2 plays and moves the
        /// reference to 1.2. moveEvent fires on every set, even when x does not change.
        /// </summary>
        public float xPosition
        {
            get { return transform.position.x; }
            set
            {
                Vector3 v = transform.position;
                v.x = value;
                v.y = yPosition;
                transform.position = v;
                if (Mathf.Abs(value - mLastSFXPosition) > 1f)
                {
                    mLastSFXPosition = value;
                    if (!blockSFX)
                    {
                        AkSoundEngine.PostEvent("Play_edit_terrain", gameObject);
                    }
                }
                if (moveEvent != null)
                {
                    moveEvent.Invoke();
                }
            }
        }

        public float normalSize = 1f;
        public float hoverSize = 1.5f;

        /// <summary>
        /// Both limits default to 0 until the owner sets them, so a drag before that is clamped to
        /// x = 0.
        /// </summary>
        public float minX
        {
            get;
            set;
        }
        
        public float maxX
        {
            get;
            set;
        }

        void Awake()
        {
            mHandle = GetComponent<MeshRenderer>();
        }

        public void EnableEdit()
        {
            InputManager.Subscribe(inputEvents, ActionPriority.High);
            mEnabled = true;
            mHandle.enabled = true;
        }

        public void DisableEdit()
        {
            InputManager.UnSubscribe(inputEvents, ActionPriority.High);
            mEnabled = false;
            mHandle.enabled = false;
        }

        void mouseEnter()
        {
           transform.localScale = Vector3.one * hoverSize;
        }

        void mouseExit()
        {
            if (mDragging == true)
                return;
            transform.localScale = Vector3.one * normalSize;
        }

        /// <summary>
        /// Subscribes again only if editing was on, while OnDisable always unsubscribes, so a
        /// disabled object gets no input.
        /// </summary>
        void OnEnable()
        {
            if (mEnabled == true)
            {
                InputManager.Subscribe(inputEvents, ActionPriority.High);
            }
        }

        void OnDisable()
        {
            InputManager.UnSubscribe(inputEvents, ActionPriority.High);
        }

        void inputEvents()
        {
            // Input is ignored unless editing is on and the map editor lets TerrainEditMode act.
            if (mEnabled == false || !MapEditor.CanIDoStuff(TerrainEditMode.instance))
                return;
            Vector2 screenPosition = InputManager.screenPosition;
            Vector3 worldPosition = InputManager.ScreenToWorld(screenPosition, - transform.position.z, false);
            if (collider.bounds.Contains(worldPosition))
            {
                mouseEnter();
                if (InputManager.GetControl(InputControl.DrawAndBuild, InputEventType.DOWN, false, false))
                {
                    InputManager.UseControl(InputControl.DrawAndBuild);
                    mDragging = true;
                    UndoManager.AddUndoPoint();
                    MapEditor.StealLock(TerrainEditMode.instance);
                    // Keeps the grab offset so the handle does not jump to the pointer. Example:
                    // grabbed at 10.3 with the handle at 10 gives an offset of 0.3, and moving the
                    // pointer to 12.3 puts the handle at 12.
                    mStartedDraggingAt = worldPosition.x - xPosition;
                    mLastSFXPosition = xPosition;
                }
            }
            else
                mouseExit();
            // Checked outside the bounds test, so a drag goes on after the pointer leaves the
            // collider. mouseExit returns early while dragging, so the handle stays enlarged until
            // release.
            if (mDragging == true)
            {
                if(InputManager.GetControl(InputControl.DrawAndBuild, InputEventType.HOLDPAUSE, true, true))
                {
                    InputManager.UseControl(InputControl.DrawAndBuild);
                    xPosition = Mathf.Clamp(worldPosition.x - mStartedDraggingAt, minX, maxX);
                }
                if (InputManager.GetControl(InputControl.DrawAndBuild, InputEventType.UP, true, true))
                {
                    InputManager.UseControl(InputControl.DrawAndBuild);
                    mDragging = false;
                    MapEditor.UnLockMe(TerrainEditMode.instance);
                    mouseExit();
                    if (finishMoveEvent != null)
                    {
                        finishMoveEvent.Invoke();
                    }
                }
            }
        }
    }
}

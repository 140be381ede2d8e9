/*
 * Base Unity component for every buildable graph piece. Items join the Graph through Init or
 * FinishCopy and leave it through Delete or OnDestroy. While a build is being edited, NodeMoved
 * makes the item translucent. FinishMove then checks resources and map overlap, and either deletes
 * the item or restores full opacity and raises the edit and creation events. While enabled, the
 * item listens for simulation entry and exit. On entry it loads physics values from its
 * properties, remembers its pose, lets the rigidbody move, and drives onSimUpdate from
 * FixedUpdate. On exit it puts everything back.
 */
using System;
using UnityEngine;
using CarriedAway.Highlighting;
using CarriedAway.Lang;
using System.Collections.Generic;
using System.Collections;
using CarriedAway.Selection;

namespace CarriedAway.Builder
{
    public abstract class GraphItem : MonoBehaviour
    {
        private static Vector2Pair mFirstToBreak;
        public class Vector2Pair
        {
            public Vector2 p1;
            public Vector2 p2;
            public GraphType type;
            public Vector2Pair(Vector2 p1, Vector2 p2, GraphType type)
            {
                this.p1 = p1;
                this.p2 = p2;
                this.type = type;
            }
        }
        public static Vector2Pair firstToBreak
        {
            get
            {
                return mFirstToBreak;
            }
            // The first non-null value wins. Later non-null assignments are ignored until null is
            // assigned, which clears the slot so the next value can be stored.
            set
            {
                if (value == null)
                {
                    mFirstToBreak = null;
                }
                if (mFirstToBreak == null)
                {
                    mFirstToBreak = value;
                }
            }
        }

        public GraphItemType graphItemType;
        public GraphType graphType;

        public abstract int cost { get; }
        public abstract string costString { get; }
        public StringSet.LanguageKey label;

        public GameEvent onCreateEvent;
        public GraphItemProperties properties;
        public GameEvent breakEvent;

        public ObjectInteraction objectInteraction;

        protected Color simulationEmissionColour;

        public Rigidbody2D rigidbody { get { return mRB; } }

        public bool nonSelectable = false;

        /// <summary>
        /// Scales properties.mass in AssignProperties. For example, mSize 2 with mass 5 gives a
        /// rigidbody mass of 10.
        /// </summary>
        protected float mSize = 1;

        protected int mapLayer;

        public Sprite icon;

        protected List<Renderer> mNearRenderers;
        protected List<Renderer> mFarRenderers;
        /// <summary>
        /// Filled in FindComponents without particle renderers. All of them are re-enabled on
        /// simulation exit.
        /// </summary>
        protected List<Renderer> mRenderers;
        protected Rigidbody2D mRB;
        [HideInInspector] public Collider2D mCollider;

        /// <summary>
        /// Captured on simulation entry and written back on exit, so every run starts from the
        /// built layout.
        /// </summary>
        protected Vector2 mSimEnterPosition;
        protected Quaternion mSimEnterRotation;

        /// <summary>
        /// True only between simulation entry and exit. It gates onSimUpdate in FixedUpdate.
        /// </summary>
        protected bool mIsDynamic = false;
        protected bool mIsBroken = false;

        public float nearZPosition;
        public bool tutorialApproved = false;

        protected GraphItem() : base() { }

        /// <summary>
        /// Subscribing here and unsubscribing in OnDisable means disabled items ignore simulation
        /// mode changes.
        /// </summary>
        public virtual void OnEnable()
        {
            EventManager.StartListening(GameEvent.SimulationModeEntering, onSimEnter);
            EventManager.StartListening(GameEvent.SimulationModeExiting, onSimExit);
        }

        public virtual void OnDisable()
        {
            EventManager.StopListening(GameEvent.SimulationModeEntering, onSimEnter);
            EventManager.StopListening(GameEvent.SimulationModeExiting, onSimExit);
        }

        public virtual void Awake() { FindComponents(); }
        public virtual void Start() { }
        /// <summary>
        /// Delete also calls RemoveGraphItem before Destroy, so one item can be removed from the
        /// Graph twice.
        /// </summary>
        void OnDestroy()
        {
            Graph.RemoveGraphItem(this);
        }

        public virtual void FixedUpdate()
        {
            if (mIsDynamic)
            {
                onSimUpdate();
            }
        }

        /// <summary>
        /// Registers the item and reports the graph edited. The node argument is unused here, and
        /// null is returned so subclasses can return a node of their own.
        /// </summary>
        public virtual Node Init(Node node)
        {
            Graph.AddGraphItem(this);
            EventManager.TriggerEvent(GameEvent.EditedGraph);

            return null;
        }

        /// <summary>
        /// An invalid placement is deleted; the graph is then reported edited, but the item is not
        /// reported created.
        /// </summary>
        public virtual Node FinishMove()
        {
            // Clears any red collision tint from the move preview before deciding.
            ResetColour();

            if (!Valid())
            {
                AkSoundEngine.PostEvent("Play_ToolSelect_Error", gameObject);
                Delete();
                EventManager.TriggerEvent(GameEvent.EditedGraph);
                return null;
            }

            // Undoes the 0.3 transparency that NodeMoved applied during dragging.
            SetTransparency(1);
            EventManager.TriggerEvent(GameEvent.EditedGraph);
            EventManager.TriggerEvent(onCreateEvent);

            return null;
        }

        /// <summary>
        /// Registers only. Unlike Init, it raises no EditedGraph event.
        /// </summary>
        public virtual void FinishCopy()
        {
            Graph.AddGraphItem(this);
        }

        public abstract bool SameAsOtherItem(GraphItem item);

        public virtual void Delete()
        {
            // Deselects before destroying, so the selection box is not left holding a destroyed
            // object.
            SelectionBox.Deselect(objectInteraction);

            Graph.RemoveGraphItem(this);
            Destroy(gameObject);
        }

        public virtual void NodeMoved()
        {
            SetTransparency(0.3f);
        }

        /// <summary>
        /// The resource check runs first and raises OutOfResource on failure. The collision test
        /// passes false so validation never recolours the item.
        /// </summary>
        public virtual bool Valid()
        {
            if (!ResourceManager.EnoughResources(graphItemType))
            {
                EventManager.TriggerEvent(GameEvent.OutOfResource);
                return false;
            }

            if (MapCollision(false)) { return false; }
            return true;
        }

        public abstract GraphItem Copy(Dictionary<Node, Node> lookup);
        public abstract GraphItemSave ToSave();
        public abstract bool FromLoad(GraphItemSave save);

        public abstract List<Vector3> HighlightPositions();
        public abstract bool IsCollidingWithMap();

        /// <summary>
        /// Returns the collision result whatever setColour is. The flag decides only whether the
        /// item is tinted red or reset.
        /// </summary>
        public virtual bool MapCollision(bool setColour = true)
        {
            bool returnBool = IsCollidingWithMap();
            if (returnBool)
            {
                if (setColour)
                {
                    SetColour(Color.red);
                }
            }
            else if (setColour)
            {
                ResetColour();
            }

            return returnBool;
        }

        public virtual void ReplaceNode(Node existingNode, Node newNode)
        {
        }

        public virtual void AddMissingNodesToList(List<GraphItem> items)
        {
        }

        public virtual void SetColour(Color col)
        {
            objectInteraction.SetEmissionColour(col);
        }

        public virtual void InstantSimulationEmissionColour() { }

        public virtual void ResetColour()
        {
            objectInteraction.ResetColours();
        }

        public virtual void SetTransparency(float transparency)
        {
            objectInteraction.SetTransparency(transparency);
        }

        /// <summary>
        /// Called from Awake. mapLayer becomes -1 if no layer named "map" exists.
        /// </summary>
        protected virtual void FindComponents()
        {
            mRenderers = new List<Renderer>(GetComponentsInChildren<Renderer>());
            mRenderers.RemoveAll((Renderer e) => e is ParticleSystemRenderer);

            mRB = GetComponent<Rigidbody2D>();
            mCollider = GetComponent<Collider2D>();

            mapLayer = LayerMask.NameToLayer("map");
        }

        protected virtual void AssignProperties()
        {
            mRB.mass = mSize * properties.mass;
            mRB.drag = properties.linearDrag;
            mRB.angularDrag = properties.angularDrag;
            mRB.gravityScale = properties.gravityScale;
        }

        /// <summary>
        /// Properties are applied before the rigidbody is released, so the first physics step
        /// already uses them.
        /// </summary>
        protected virtual void onSimEnter()
        {
            AssignProperties();

            mSimEnterPosition = transform.position;
            mSimEnterRotation = transform.rotation;
            mRB.isKinematic = false;
            mRB.simulated = true;
            mIsDynamic = true;
            mIsBroken = false;
            SetTransparency(1);
            InstantSimulationEmissionColour();
            StartCoroutine(scaleStrengthOverTime());
        }

        protected virtual void onSimExit()
        {
            // Velocities are zeroed before the saved pose is restored, so the item does not carry
            // motion into build mode.
            mRB.isKinematic = true;
            mRB.simulated = true;
            mRB.velocity = Vector2.zero;
            mRB.angularVelocity = 0;
            transform.position = mSimEnterPosition;
            transform.rotation = mSimEnterRotation;

            mRenderers.ForEach((Renderer e) => e.enabled = true);

            mIsDynamic = false;
            ResetColour();

            // Ends the force ramp if the simulation stops early. It also stops any other coroutine
            // running on this component.
            StopAllCoroutines();
        }

        protected virtual void onSimUpdate() { }

        /// <summary>
        /// Bit-flag test: true when the two values share any set bit.
        /// </summary>
        public static bool CheckType(GraphItemType check, GraphItemType against)
        {
            return ((check & against) > 0);
        }

        /// <summary>
        /// Checks in the fixed order Node, Link, Entity and returns the first match. If none match,
        /// it logs and returns None.
        /// </summary>
        public static GraphItemType GetType(GraphItemType type)
        {
            if (CheckType(type, GraphItemType.Node)) { return GraphItemType.Node; }
            if (CheckType(type, GraphItemType.Link)) { return GraphItemType.Link; }
            if (CheckType(type, GraphItemType.Entity)) { return GraphItemType.Entity; }
          
            Debug.Log("ERROR: Type not found");
            return GraphItemType.None;
        }

        public void Highlight()
        {
            // Highlights only for one frame, so a caller must repeat this every frame to keep the
            // highlight on.
            if (objectInteraction != null)
            {
                ObjectHighlighter.TurnOnForOneFrame(HighlightPositions());
            }
        }
        public void HighlightSetActive(bool value)
        {
            objectInteraction.canBeSelected = value;
        }

        public virtual void ResetRotation() { }

        /// <summary>
        /// Runs steps+1 iterations with t going from 0 to 1, easing forceMultiplier from
        /// startForceIncrease down to 0. For example, timeTakenToSettle 3 and 30 steps give a 0.1 s
        /// wait per step, about 3.1 s in all. The value is written on the shared properties object,
        /// so every item using that object sees it.
        /// </summary>
        private IEnumerator scaleStrengthOverTime(int steps = 30)
        {
            var timeStep = properties.timeTakenToSettle / steps;
            for (var i = 0; i <= steps; ++i)
            {
                var t = i / ((float)steps);
                properties.forceMultiplier = Mathf.Lerp(properties.startForceIncrease, 0, t);

                yield return new WaitForSeconds(timeStep);
            }
        }

        public virtual void copyUpdate()
        {
           // The base copy-preview update runs the collision check with colouring off.
           MapCollision(false);
        }
    }
}

using System;
using System.Collections.Generic;
using UnityEngine;
using CarriedAway.Sandbox;
using CarriedAway.Utilities;

namespace CarriedAway.Builder
{
    /// <summary>
    /// A joint (bolt) that links and wheels hang on. It keeps the items attached to it, moves them
    /// with it, joins an existing joint it is dropped on, and removes itself once nothing is left
    /// attached.
    /// </summary>
    public class Node : GraphItem
    {
        [NonSerialized] public List<GraphItem> connectedItems = new List<GraphItem>();
        public bool isFixed;
        [HideInInspector] public bool isEditing;

        public Vector2 tempPosition { get; protected set; }

        protected float mRadius;
        protected bool firstFrame = true;

        private bool mDeleted;
        private bool mWasValid = true;

        /// <summary>
        /// Setting places the joint; while it is being edited the place is first limited by the
        /// attached links and the grid. The setter never calls the virtual moveTo, because
        /// subclass moveTo overrides set the position themselves.
        /// </summary>
        public virtual Vector2 position
        {
            get
            {
                return transform.position;
            }
            set
            {
                if (isEditing)
                {
                    dragTo(value);
                }
                else
                {
                    place(value);
                }
            }
        }

        public override int cost
        {
            get { return properties.baseCost; }
        }

        public override string costString
        {
            get { return properties.baseCost.ToString(); }
        }

        public override void Awake()
        {
            base.Awake();
            CircleCollider2D circle = GetComponent<CircleCollider2D>();
            if (circle != null)
            {
                mRadius = circle.radius * transform.lossyScale.x;
            }
        }

        public override void Start()
        {
            base.Start();
            firstFrame = false;
        }

        #region Connections
        public void Connect(GraphItem item)
        {
            if (connectedItems.Contains(item)) { return; }

            connectedItems.Add(item);
            item.NodeMoved();
        }

        /// <summary>
        /// A joint left with nothing attached is deleted, unless it is being deleted already.
        /// </summary>
        public void Disconnect(GraphItem item)
        {
            connectedItems.Remove(item);

            if (connectedItems.Count == 0 && !mDeleted)
            {
                Delete();
            }
        }

        public void UpdateConnectedItems()
        {
            foreach (GraphItem item in connectedItems)
            {
                item.NodeMoved();
            }
        }

        public void DeleteIfNothingConnected()
        {
            if (connectedItems.Count == 0)
            {
                Delete();
            }
        }

        public void DeleteEverythingAttached()
        {
            foreach (GraphItem item in new List<GraphItem>(connectedItems))
            {
                item.Delete();
            }
        }
        #endregion

        #region Initialize
        /// <summary>
        /// A new joint starts on the joint it is built from, registers with the graph and is
        /// returned as the one to drag.
        /// </summary>
        public override Node Init(Node node)
        {
            if (node != null && node != this)
            {
                place(node.position);
            }

            base.Init(node);
            return this;
        }
        #endregion

        #region Move
        protected virtual void moveTo(Vector2 position)
        {
            dragTo(position);
        }

        public void SetTempPosition(Vector2 position)
        {
            tempPosition = position;
        }

        /// <summary>
        /// Keeps the joint where every attached link still reaches it, snaps it to the grid, or
        /// onto a joint under the requested point, then colours what is wrong.
        /// </summary>
        private void dragTo(Vector2 requested)
        {
            List<Circle> circles = new List<Circle>();
            foreach (GraphItem item in connectedItems)
            {
                Link link = item as Link;
                if (link == null) { continue; }

                circles.Add(new Circle(link.properties.maxLength, link.GetOtherNode(this).position));
            }

            Vector2 locked = MathUtility.LockToMultipleCircles(circles, requested, transform.position);
            place(overlappingBuildPoint(locked, circles, locked, requested));

            if (!firstFrame)
            {
                MapCollision();
                foreach (GraphItem item in connectedItems)
                {
                    item.MapCollision();
                }
            }
            updateColoursAndSFX();
            Graph.HighlightInRangeBuildPoints(this);
        }

        private void place(Vector2 target)
        {
            transform.position = new Vector3(target.x, target.y, transform.position.z);
            UpdateConnectedItems();
        }

        /// <summary>
        /// When a registered joint lies under the requested point and every link reaches it, the
        /// joint snaps onto it, so that FinishMove joins the two. Otherwise gridPos is kept.
        /// </summary>
        protected Vector2 overlappingBuildPoint(Vector2 gridPos, List<Circle> circles, Vector2 groundPos, Vector2 requested)
        {
            Node other = Graph.GetNodeAtArea(requested, mRadius, graphType, this);

            if (other != null && MathUtility.IsPointInsideCircles(circles, other.position))
            {
                return other.position;
            }

            return gridPos;
        }

        /// <summary>
        /// Links stretched past their maximum length turn red, and the error sound plays when the
        /// joint or an attached item goes from a valid place to an invalid one.
        /// </summary>
        protected void updateColoursAndSFX()
        {
            bool valid = !MapCollision(false);

            foreach (GraphItem item in connectedItems)
            {
                Link link = item as Link;
                if (link != null && link.transform.localScale.y > link.properties.maxLength + 0.001f)
                {
                    link.SetColour(Color.red);
                    valid = false;
                }
                else if (item.MapCollision(false))
                {
                    valid = false;
                }
            }

            if (mWasValid && !valid)
            {
                AkSoundEngine.PostEvent("Play_ToolSelect_Error", gameObject);
            }
            mWasValid = valid;
        }

        /// <summary>
        /// Dropped on another joint, this joint hands its items over and is deleted; the other
        /// joint is returned. Every attached item is then finished, and an item that now repeats
        /// an existing one is deleted.
        /// </summary>
        public override Node FinishMove()
        {
            List<GraphItem> items = new List<GraphItem>(connectedItems);
            Node target = Graph.GetNodeAtArea(position, mRadius, graphType, this);

            if (target != null)
            {
                foreach (GraphItem item in items)
                {
                    item.ReplaceNode(this, target);
                }
                Delete();
            }
            else
            {
                base.FinishMove();
            }

            foreach (GraphItem item in items)
            {
                if (!Graph.instance.existsInGraph(item)) { continue; }

                if (Graph.GraphItemExists(item))
                {
                    item.Delete();
                    continue;
                }
                item.FinishMove();
            }

            return target != null ? target : this;
        }
        #endregion

        #region Valid
        public virtual bool IsPastePositionValid(out bool nodeAtPosition)
        {
            nodeAtPosition = Graph.GetNodeAtArea(tempPosition, mRadius, graphType, this) != null;
            return isTempPositionValid(new List<Link>());
        }

        public virtual bool IsMovePositionValid(List<Link> linksToIgnore, List<Node> nodesToIgnore)
        {
            List<Node> ignore = new List<Node>(nodesToIgnore);
            ignore.Add(this);

            if (Graph.GetNodeAtArea(tempPosition, mRadius, graphType, ignore) != null) { return false; }
            return isTempPositionValid(linksToIgnore);
        }

        /// <summary>
        /// The trial position must keep every link not ignored within its maximum length and stay
        /// out of the terrain.
        /// </summary>
        protected virtual bool isTempPositionValid(List<Link> linksToIgnore)
        {
            foreach (GraphItem item in connectedItems)
            {
                Link link = item as Link;
                if (link == null || linksToIgnore.Contains(link)) { continue; }

                if (Vector2.Distance(tempPosition, link.GetOtherNode(this).position) > link.properties.maxLength + 0.001f)
                {
                    return false;
                }
            }

            return Physics2D.OverlapCircle(tempPosition, mRadius, MapEditor.towerCollidersLayer) == null;
        }

        public override bool SameAsOtherItem(GraphItem item)
        {
            Node node = item as Node;
            if (node == null || node == this) { return false; }

            return node.graphType == graphType && Vector2.Distance(node.position, position) < 0.01f;
        }

        public override bool IsCollidingWithMap()
        {
            return Physics2D.OverlapCircle(position, mRadius, MapEditor.towerCollidersLayer) != null;
        }
        #endregion

        #region Delete
        /// <summary>
        /// Deletes the attached items with the joint, once.
        /// </summary>
        public override void Delete()
        {
            if (mDeleted) { return; }
            mDeleted = true;

            DeleteEverythingAttached();
            base.Delete();
        }
        #endregion

        #region Colour
        public virtual void SetBoltColour(Color col)
        {
            SetColour(col);
        }

        public override List<Vector3> HighlightPositions()
        {
            return MathUtility.CircleAroundCentre(position, mRadius, 1, 20).ConvertAll(e => new Vector3(e.x, e.y, nearZPosition));
        }
        #endregion

        #region Copy
        /// <summary>
        /// Each joint is copied once per lookup, as a bolt of the same graph, so copied links that
        /// share it stay joined.
        /// </summary>
        public override GraphItem Copy(Dictionary<Node, Node> lookup)
        {
            Node copy;
            if (lookup.TryGetValue(this, out copy)) { return copy; }

            copy = ResourceManager.GetResource<Node>(GraphItemType.Bolt, graphType);
            copy.place(position);
            copy.SetTransparency(0.3f);
            copy.objectInteraction.Init();
            lookup.Add(this, copy);
            return copy;
        }
        #endregion

        #region Save & Load
        public override GraphItemSave ToSave()
        {
            return new NodeSave
            {
                graphItemType = graphItemType,
                graphType = graphType,
                position = position
            };
        }

        public override bool FromLoad(GraphItemSave save)
        {
            NodeSave nodeSave = save as NodeSave;
            if (nodeSave == null) { return false; }

            place(nodeSave.position);
            return true;
        }
        #endregion
    }
}

/*
 * Anchor node for the builder graph. A Foundation can be pinned through isFixed, and then it
 * ignores position writes, deletion, and move or paste checks. An unfixed one moves only to grid
 * points that MathUtility.IsPointInsideCircles accepts against the reach circles of its links.
 * Position reads and writes keep tempPosition, which IsPastePositionValid uses for its overlap
 * test. When a move ends on another Foundation, the moved one removes itself through ForceDelete,
 * which skips the fixed guard. Bolt colouring goes through the second child renderer cached in
 * Awake, and is also passed on to an attached Wheel.
 */
using CarriedAway.InputControls;
using CarriedAway.Lang;
using CarriedAway.Selection;
using CarriedAway.Utilities;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace CarriedAway.Builder
{
    public class Foundation : Node
    {
        public override Vector2 position
        {
            get
            {
                // Every read copies the current position into tempPosition, so a read after a set
                // replaces the old position the setter stored there.
                tempPosition = base.position;
                return base.position;
            }
            set
            {
                if (isFixed) return;
                // The position from before the write is kept in tempPosition, so right after a set
                // it still holds where the node was.
                tempPosition = base.position;
                base.position = value;
            }
        }

        private Renderer boltRenderer;
        private Material boltMaterial;
        public Vector2 offset;

        public override void Awake()
        {
            // Index 1 is the second Renderer found under this object, counting its own; with fewer
            // than two renderers, or fewer than two materials on that one, this throws
            // IndexOutOfRangeException.
            boltRenderer = GetComponentsInChildren<Renderer>()[1];
            boltMaterial = boltRenderer.materials[1];

            base.Awake();
        }

        protected override void moveTo(Vector2 position)
        {
            var circles = new List<Circle>();
            // offset is added before snapping, so with offset (0.5, 0) a drag to (2.1, 3) snaps
            // from (2.6, 3).
            Vector2 pos = Grid.PointToGrid(position + offset);

            foreach (var connectedItem in connectedItems)
            {
                if (!(connectedItem is Link))
                    continue;

                var link = connectedItem as Link;

                // Each circle takes the link's maxLength as its radius and is centred on the node
                // at the link's far end.
                var connectedItemCircle = new Circle(link.properties.maxLength, link.GetOtherNode(this).position);
                circles.Add(connectedItemCircle);
            }

            if (MathUtility.IsPointInsideCircles(circles, pos))
                this.position = pos;
        }

        public override bool MapCollision(bool setColour = true)
        {
            return false;
        }

        public override void copyUpdate()
        {
        }

        public override void Delete()
        {
            if (isFixed) return;

            base.Delete();
        }

        public void ForceDelete()
        {
            base.Delete();
        }

        public override Node FinishMove()
        {
            // The as cast gives null for any node that is not a Foundation, so only landing on
            // another Foundation removes this one, and the caller then gets null instead of a
            // node.
            var possibleNodeAtPosition = Graph.GetNodeAt(position, graphType, this) as Foundation;

            if (possibleNodeAtPosition != null)
            {
                ForceDelete();
                return null;
            }

            return base.FinishMove();
        }

        public override bool IsPastePositionValid(out bool nodeAtPosition)
        {
            // For a fixed foundation this area test is the value the caller sees; for any other,
            // base.IsPastePositionValid overwrites nodeAtPosition.
            nodeAtPosition = Graph.GetNodeAtArea(tempPosition, mRadius, graphType, this) != null;

            if (isFixed) return false;
            return base.IsPastePositionValid(out nodeAtPosition);
        }

        public override void SetBoltColour(Color col)
        {
            //my turrible inheritance (sorry)
            var wheel = connectedItems.Find(e => e is Wheel) as Wheel;

            // The attached wheel is coloured first; the bolt then gets a black base colour with
            // col as its emission.
            if (wheel != null)
                wheel.SetBoltColour(col);

            boltMaterial.SetColor("_Color", Color.black);
            boltMaterial.EnableKeyword("_EMISSION");
            boltMaterial.SetColor("_EmissionColor", col);
        }

        public override void SetColour(Color col)
        {
            // Unlike SetBoltColour, this tints every material of the bolt renderer and leaves
            // attached wheels alone.
            foreach (var material in boltRenderer.materials)
            {
                material.SetColor("_Color", Color.black);
                material.EnableKeyword("_EMISSION");
                material.SetColor("_EmissionColor", col);
            }
        }

        public override bool IsMovePositionValid(List<Link> linksToIgnore, List<Node> nodesToIgnore)
        {
            if (isFixed) return false;
            return base.IsMovePositionValid(linksToIgnore, nodesToIgnore);
        }

        protected override bool isTempPositionValid(List<Link> linksToIgnore)
        {
            if (isFixed) return false;
            return base.isTempPositionValid(linksToIgnore);
        }

        public override void ResetRotation()
        {

        }

        protected override void onSimEnter()
        {
            SetTransparency(1f);
        }

        protected override void onSimExit()
        {
        }
    }
}

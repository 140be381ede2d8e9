/*
 * Node variant for jump pieces. Moving it clamps it within reach of every connected link, pins it
 * to the ground when it overlaps tower colliders, and snaps it to the grid when it is free. A
 * ground-lock indicator mirrors isFixed. During simulation a fixed node's rigidbody stays
 * kinematic, so it remains anchored.
 */
using UnityEngine;
using System.Collections.Generic;
using CarriedAway.Utilities;
using CarriedAway.Sandbox;

namespace CarriedAway.Builder
{
    public class JumpNode : Node
    {
        /// <summary>
        /// Set in Awake to 10% beyond the collider radius. For example, radius 0.5 gives 0.55.
        /// </summary>
        private float snapRange;
        public GameObject groundLockIndicator;

        public JumpNode() { }

        /// <summary>
        /// Setting the position routes through moveTo, then refreshes connected items and, while
        /// editing, highlights reachable build points.
        /// </summary>
        public override Vector2 position
        {
            get
            {
                return transform.position;
            }
            set
            {
                moveTo(value);
                UpdateConnectedItems();
                if (isEditing) { Graph.HighlightInRangeBuildPoints(this); }
            }
        }

        //Key: all bulk needs to go in MoveTo() function not position as the position variable is essentially "virtual" 
        public override void Awake()
        {
            base.Awake();
            // Requires a CircleCollider2D on the same object.
            snapRange = GetComponent<CircleCollider2D>().radius * 1.1f;
        }
        protected override void moveTo(Vector2 position)
        {
            //Set the maximum distance to search for free space
            List<Circle> searchCircles = new List<Circle>();
            // Adds one reach circle per connected link, centred on the link's far node with the
            // link's maxLength as radius. Items that are not links are skipped.
            foreach (GraphItem item in connectedItems)
            {
                if (!(item is Link))
                {
                    continue;
                }
                Link link = item as Link;
                Circle c = new Circle(link.properties.maxLength, link.GetOtherNode(this).position);
                searchCircles.Add(c);
            }

            //Get ground position of new Position, and attempt to lock in the ground
            Vector2 gridPos = position;
            // Centre of all reach circles. It is used later to resolve overlaps with build points.
            Vector2 groundPos = MathUtility.CentrePointOfCircles(searchCircles);
            // Taken from the surface builder's current place position, not from the requested
            // position.
            Vector2 surfaceBuilderPos = SurfaceBuilder.PushIntoGround(SurfaceBuilder.GetPlacePosition());

            //Can only lock in the ground when directly in contact with it
            bool touchingGround = (Physics2D.OverlapCircle(gridPos, mRadius, MapEditor.towerCollidersLayer)) ? true : false;
            // The node is fixed only if the requested point overlaps tower colliders within
            // mRadius.
            SetIsFixed(touchingGround);
            if (touchingGround)
            {
                // Only the first connected link decides how a grounded node is placed.
                Link connectedLink = (Link)connectedItems.Find((GraphItem e) => e is Link);
                if (connectedLink != null)
                {
                    Vector2 otherNodePos = connectedLink.GetOtherNode(this).position;
                    Vector3 hitPoint = Vector3.zero;
                    Quaternion hitRotation = Quaternion.identity;
                    bool otherTouchingGround = (Physics2D.OverlapCircle(otherNodePos, mRadius, MapEditor.towerCollidersLayer)) ? true : false;
                    // If the far node is also grounded, the surface position is used. Otherwise a
                    // ray cast from the far node toward the target, pushed inward by
                    // groundInsetAmount along the hit's rotation, is used, with the surface
                    // position as the fallback.
                    if (otherTouchingGround)
                    {
                        gridPos = surfaceBuilderPos;
                    }
                    else if (TerrainUtility.GetRaycastHit(otherNodePos, gridPos, out hitPoint, out hitRotation, "map"))
                    {
                        hitPoint += hitRotation * new Vector2(0, -SingletonA<SurfaceBuilder>.instance.groundInsetAmount);
                        gridPos = hitPoint;
                    }
                    else
                    {
                        gridPos = surfaceBuilderPos;
                    }
                }
            }

            //We need to find out if the ground position is valid i.e. only grid the node if it's not moving about in free space it must be ground locked
            Vector2 preMathUtilityPosition = gridPos;
            // Clamps the point to lie within every link's reach. The last argument depends on
            // whether the node is free.
            gridPos = MathUtility.LockToMultipleCircles(searchCircles, gridPos, gridPos, !isFixed);

            //Need to make sure the node isn't being allowed to freely move when it's ground locked
            if (isFixed)
            {
                // If clamping moved a grounded point, it is no longer on the ground, so the node
                // becomes free.
                SetIsFixed(gridPos == preMathUtilityPosition);
            }

            gridPos = overlappingBuildPoint(gridPos, searchCircles, groundPos, position);

            //Free node is snapped to the grid but basically free
            if (!isFixed)
            {
                gridPos = Grid.PointToGridClosestAvailable(gridPos, searchCircles, transform.position);
            }
            //Tutorial ground snap position override
            Tutorials.TutorialManager.RoundTerrainGroundPosition(gridPos, out gridPos);

            //Update position
            transform.position = gridPos;
            // Kept equal to the placed position, which Jump.copyUpdate measures link length from.
            tempPosition = transform.position;

            // Collision tinting is skipped on the first frame.
            if (!firstFrame)
            {
                MapCollision();
                foreach (GraphItem gameItem in connectedItems)
                {
                    gameItem.MapCollision();
                }
            }
            // Colours and sounds are refreshed on every move, including the first frame.
            updateColoursAndSFX();
        }

        public override Node FinishMove()
        {
            // Recomputes the ground lock from the final position before the base placement checks
            // run.
            GroundLockingCheck();
            return base.FinishMove();
        }

        /// <summary>
        /// Keeps the indicator in step with isFixed. Use this instead of assigning isFixed
        /// directly.
        /// </summary>
        public void SetIsFixed(bool value)
        {
            isFixed = value;
            groundLockIndicator.SetActive(value);
        }

        public void GroundLockingCheck()
        {
            // Same overlap test as moveTo, applied at the node's current position.
            isFixed = (Physics2D.OverlapCircle(position, mRadius, MapEditor.towerCollidersLayer)) ? true : false;
            groundLockIndicator.SetActive(isFixed);
        }

        public override bool FromLoad(GraphItemSave save)
        {
            groundLockIndicator.SetActive(isFixed);

            return base.FromLoad(save);
        }
        /// <summary>
        /// Uses a circle overlap against the game-item collision layer instead of
        /// IsCollidingWithMap.
        /// </summary>
        public override bool MapCollision(bool setColour = true)
        {
            Collider2D c = Physics2D.OverlapCircle(transform.position, mRadius, MapEditor.gameItemCollsionLayer);
            bool returnBool = (c)? true: false;
            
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

        protected override void onSimEnter()
        {
            base.onSimEnter();
            // The base entry has just made the body non-kinematic, so this leaves it kinematic
            // exactly when the node is fixed.
            mRB.isKinematic |= isFixed;
            groundLockIndicator.SetActive(false);
        }
        protected override void onSimExit()
        {
            base.onSimExit();
            // Shows the indicator again for fixed nodes after simulation.
            groundLockIndicator.SetActive(isFixed);
        }

        public override void copyUpdate()
        {
            // Refreshes the ground lock at the copy's current position before the base preview
            // update.
            SetIsFixed((Physics2D.OverlapCircle(transform.position, mRadius, MapEditor.towerCollidersLayer)) ? true : false);
            base.copyUpdate();
        }
    }
}

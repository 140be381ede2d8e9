/*
 * Guides the player to build one graph item of the configured type at given world positions. It
 * shows a tinted ghost of the item, an optional arrow pinned toward the target, and, for links, a
 * bolt that slides repeatedly from position1 to position2 while the link ghost stretches after it.
 * StartAction builds the ghosts and arrow, starts the coroutines on the tutorial manager, passes
 * the expected type and positions to the manager, and subscribes clearToProceed to
 * TutorialActionPassed. EndAction destroys the ghosts and arrow, stops the coroutines and
 * unsubscribes.
 */
using CarriedAway.Builder;

using System.Collections;
using UnityEngine;

namespace CarriedAway.Tutorials
{
    public class BuildAction : Action
    {
        // ----- Fields ------ 

        public GraphItemType type;
        public Vector2 position1;
        public Vector2 position2;
        /// <summary>
        /// Controls both whether the arrow is created and how long its coroutine runs; clearing it
        /// at runtime ends doArrowMovement on its next check.
        /// </summary>
        public bool arrow;

        /// <summary>
        /// World units per second of unscaled time, so the ghost moves regardless of
        /// Time.timeScale; at 1.5, a link of length 3 takes 2 seconds per sweep.
        /// </summary>
        public float ghostMoveSpeed = 1.5f;

        private GameObject mMainGhost;
        private GameObject mStaticNodeGhost;
        private GameObject mMovingNodeGhost;
        /// <summary>
        /// Copied from the item's properties before its GraphItem component is destroyed; scaleLink
        /// uses it as the link ghost's X scale during the sweep.
        /// </summary>
        private float mLinkWidth;
        private RectTransform mArrowRT;

        private Coroutine mArrowCoroutine;
        private Coroutine mGhostCoroutine;

        // ----- Functions ------ 

        public override bool canResize { get { return false; } }

        protected override void setDefaults()
        {
            base.setDefaults();
            
            width = 1;
            colour = Color.cyan;
        }

        public override void StartAction()
        {
            base.StartAction();

            createGhost();
            createArrow();
            startMovements();

            // Both positions are always sent as a two-element array, even for types that use only
            // position1.
            TutorialManager.SetNextExpectedBuildType(type, new Vector2[2] { position1, position2 });

            EventManager.StartListening(GameEvent.TutorialActionPassed, clearToProceed);
        }

        public override void EndAction()
        {
            base.EndAction();

            deleteGhost();
            deleteArrow();
            endMovements();

            EventManager.StopListening(GameEvent.TutorialActionPassed, clearToProceed);
        }

        #region Movement

        private IEnumerator doArrowMovement()
        {
            while (arrow) {
                Vector2 targetPosition;

                // A link aims at its midpoint, so position1 (0,0) and position2 (4,2) give (2,1);
                // any other type aims at position1.
                if (GraphItem.CheckType(type, GraphItemType.Link)) {
                    targetPosition = (position1 + position2) * 0.5f;
                } else {
                    targetPosition = position1;
                }
                // Converts the world point to viewport coordinates, where (0,0) to (1,1) spans the
                // screen, the same range the anchors use below.
                targetPosition = Camera.main.WorldToViewportPoint(targetPosition);

                // The angle is taken from the screen centre before clamping, so an off-screen
                // target is pointed at correctly while the arrow stays on the screen edge.
                Vector2 diff = targetPosition - (Vector2.one * 0.5f);
                float angle = Mathf.Atan2(diff.y, diff.x) * Mathf.Rad2Deg;

                targetPosition.x = Mathf.Clamp01(targetPosition.x);
                targetPosition.y = Mathf.Clamp01(targetPosition.y);

                mArrowRT.anchorMin = targetPosition;
                mArrowRT.anchorMax = targetPosition;
                mArrowRT.anchoredPosition3D = Vector3.zero;
                mArrowRT.rotation = Quaternion.Euler(0, 0, angle);

                yield return null;
            }
        }

        private IEnumerator doGhostMovement()
        {
            Vector2 start = position1;
            Vector2 end = position2;

            // Restarts a sweep from position1 after each arrival until readyToEnd is set;
            // EndAction also stops the coroutine outright.
            while (!readyToEnd) {
                Vector2 ghostNodePosition = start;

                // MoveTowards lands exactly on end once within one step, so this exact equality
                // ends the sweep. Each sweep takes at least one step, so it yields even when
                // position1 equals position2.
                do {
                    ghostNodePosition = Vector2.MoveTowards(ghostNodePosition, end, ghostMoveSpeed * Time.unscaledDeltaTime);

                    mMovingNodeGhost.transform.position = ghostNodePosition;
                    // The link ghost is re-stretched each frame from the fixed position1 to the
                    // moving node, so it appears to be drawn out.
                    scaleLink(position1, ghostNodePosition, mLinkWidth, mMainGhost);

                    yield return null;
                } while (ghostNodePosition != end);
            }
        }

        private void startMovements()
        {
            if (arrow) {
                mArrowCoroutine = TutorialManager.instance.StartCoroutine(doArrowMovement());
            }

            // Only links get the sliding ghost, because doGhostMovement writes to
            // mMovingNodeGhost, which createGhost makes only for links.
            if (GraphItem.CheckType(type, GraphItemType.Link)) {
                mGhostCoroutine = TutorialManager.instance.StartCoroutine(doGhostMovement());
            }
        }

        private void endMovements()
        {
            if (mArrowCoroutine != null) {
                TutorialManager.instance.StopCoroutine(mArrowCoroutine);
                mArrowCoroutine = null;
            }
            if (mGhostCoroutine != null) {
                TutorialManager.instance.StopCoroutine(mGhostCoroutine);
                mGhostCoroutine = null;
            }
        }

        #endregion

        #region Ghost

        private void createGhost()
        {
            // Fetches a real item of the requested type and tints it. Destroy then removes only
            // its GraphItem component, leaving the GameObject as a visual-only ghost.
            GraphType gt = ResourceManager.GetGraphTypeForItem(type);
            GraphItem gi = ResourceManager.GetResource<GraphItem>(type, gt);
            mMainGhost = gi.gameObject;

            gi.SetColour(TutorialManager.GhostColor);
            // Must be read before Destroy(gi) below, since that component holds the properties.
            mLinkWidth = gi.properties.width;

            Destroy(gi);

            if (GraphItem.CheckType(type, GraphItemType.Link)) {
                Vector2 diff = position2 - position1;
                float scaleY = diff.magnitude;
                // X scale uses this action's width, and Y scale is the segment length; positions
                // (0,0) and (3,4) give a length of 5.
                Vector3 scale = new Vector3(this.width, scaleY, mMainGhost.transform.localScale.z);
                Vector3 pos = (position1 + position2) * 0.5f;
                // The +90 offset lines the item's stretched local Y axis up with the segment
                // between the two positions.
                float angle = Mathf.Atan2(diff.y, diff.x) * Mathf.Rad2Deg + 90;

                mMainGhost.transform.rotation = Quaternion.Euler(0, 0, angle);
                mMainGhost.transform.localScale = scale;
                mMainGhost.transform.position = pos;

                // gi.graphType is still readable here because Unity performs Destroy at the end of
                // the frame.
                GraphItem startNode = ResourceManager.GetResource<GraphItem>(GraphItemType.Bolt, gi.graphType);
                GraphItem endNode = ResourceManager.GetResource<GraphItem>(GraphItemType.Bolt, gi.graphType);
                startNode.SetColour(TutorialManager.GhostColor);
                endNode.SetColour(TutorialManager.GhostColor);
                mStaticNodeGhost = startNode.gameObject;
                mMovingNodeGhost = endNode.gameObject;
                Destroy(startNode);
                Destroy(endNode);

                // Both node ghosts start at position2; the moving one is then driven by
                // doGhostMovement, and no bolt ghost is placed at position1.
                mStaticNodeGhost.transform.position = position2;
                mMovingNodeGhost.transform.position = position2;
            } else if (GraphItem.CheckType(type, GraphItemType.Entity)) {
                mMainGhost.transform.position = position1;

                // An entity gets one static Tower bolt beneath it whatever its own graph type; no
                // moving ghost is made, so no ghost coroutine starts.
                GraphItem bolt = ResourceManager.GetResource<GraphItem>(GraphItemType.Bolt, GraphType.Tower);
                bolt.SetColour(TutorialManager.GhostColor);
                mStaticNodeGhost = bolt.gameObject;
                Destroy(bolt);

                mStaticNodeGhost.transform.position = position1;
            }
        }

        private void deleteGhost()
        {
            // Each reference is cleared after Destroy, so a repeated call skips objects already
            // removed.
            if (mMainGhost != null) {
                Destroy(mMainGhost);
                mMainGhost = null;
            }
            if(mStaticNodeGhost != null) {
                Destroy(mStaticNodeGhost);
                mStaticNodeGhost = null;
            }
            if (mMovingNodeGhost != null) {
                Destroy(mMovingNodeGhost);
                mMovingNodeGhost = null;
            }
        }

        private void createArrow()
        {
            if(arrow) {
                mArrowRT = Instantiate(TutorialManager.arrowPoint, TutorialManager.upperCanvasParent);
            }
        }

        private void deleteArrow()
        {
            if (mArrowRT != null) {
                Destroy(mArrowRT.gameObject);
            }
        }

        /// <summary>
        /// Centres the object at the midpoint of p1 and p2, sets its Y scale to their distance and
        /// its X scale to width, and rotates its Y axis onto the segment. For example, p1 (0,0) and
        /// p2 (0,2) give position (0,1), Y scale 2 and angle 180.
        /// </summary>
        private void scaleLink(Vector2 p1, Vector2 p2, float width, GameObject gameObject)
        {
            Vector2 diff = p2 - p1;
            float scaleY = diff.magnitude;
            Vector3 scale = new Vector3(width, scaleY, gameObject.transform.localScale.z);
            Vector3 pos = (p1 + p2) * 0.5f;
            float angle = Mathf.Atan2(diff.y, diff.x) * Mathf.Rad2Deg + 90;

            gameObject.transform.rotation = Quaternion.Euler(0, 0, angle);
            gameObject.transform.localScale = scale;
            gameObject.transform.position = pos;
        }

        #endregion
    }
}

/*
 * Demonstrates moving a node from oldPosition to newPosition. Three translucent bolt ghosts mark
 * the start, the end and a moving copy, and a screen-space arrow travels with that copy. The
 * movement coroutine runs on the tutorial manager until readyToEnd is set or deleteGhost stops it.
 * StartAction also passes the expected move to the manager and waits for TutorialActionPassed.
 */
using CarriedAway.Builder;

using System.Collections;
using UnityEngine;

namespace CarriedAway.Tutorials
{
    public class MoveNodeAction : Action
    {
        // ----- Fields ------ 

        public float ghostMoveSpeed = 0.03f;
        public Vector2 oldPosition;
        public Vector2 newPosition;

        /// <summary>
        /// mGhostNode1 marks oldPosition, mGhostNode2 marks newPosition, and mGhostNode3 is the one
        /// doMovement slides between them.
        /// </summary>
        private GameObject mGhostNode1;
        private GameObject mGhostNode2;
        private GameObject mGhostNode3;
        /// <summary>
        /// A UI object on the upper canvas, so doMovement places it in screen pixels rather than
        /// world units.
        /// </summary>
        private GameObject mGhostArrow;
        private Coroutine mGhostMoveCoroutine;
        
        // ----- Functions ------ 

        public override bool canResize { get { return false; } }

        protected override void setDefaults()
        {
            base.setDefaults();

            width = 1;
            ghostMoveSpeed = 0.02f;
        }

        public override void StartAction()
        {
            base.StartAction();

            createGhost();
            TutorialManager.SetNextExpectedMoveNode(oldPosition, newPosition);

            EventManager.StartListening(GameEvent.TutorialActionPassed, clearToProceed);
        }

        public override void EndAction()
        {
            base.EndAction();

            deleteGhost();

            EventManager.StopListening(GameEvent.TutorialActionPassed, clearToProceed);
        }

        /// <summary>
        /// Loops the third ghost from oldPosition to newPosition. Each sweep takes at least one
        /// step, so it yields even when the two positions are equal.
        /// </summary>
        private IEnumerator doMovement()
        {
            while (!readyToEnd) {
                Vector2 ghostPosition = oldPosition;

                do {
                    ghostPosition = Vector2.MoveTowards(ghostPosition, newPosition, ghostMoveSpeed * Time.unscaledDeltaTime);

                    // The arrow follows the moving ghost's screen-pixel position, computed from
                    // the main camera every frame.
                    mGhostArrow.transform.position = Camera.main.WorldToScreenPoint(ghostPosition);
                    mGhostNode3.transform.position = ghostPosition;

                    yield return null;
                } while (ghostPosition != newPosition);
            }
        }

        private void createGhost()
        {            
            GraphItem bolt1 = ResourceManager.GetResource<GraphItem>(GraphItemType.Bolt, GraphType.Tower);
            GraphItem bolt2 = ResourceManager.GetResource<GraphItem>(GraphItemType.Bolt, GraphType.Tower);
            // Three separate instances are needed, since each ghost stays at its own position.
            GraphItem bolt3 = ResourceManager.GetResource<GraphItem>(GraphItemType.Bolt, GraphType.Tower);
            
            mGhostArrow = Instantiate(TutorialManager.arrowStatic, TutorialManager.upperCanvasParent).gameObject;
            mGhostNode1 = bolt1.gameObject;
            mGhostNode2 = bolt2.gameObject;
            mGhostNode3 = bolt3.gameObject;

            bolt1.SetTransparency(0.6f);
            bolt2.SetTransparency(0.6f);
            bolt3.SetTransparency(0.6f);
            // Only the GraphItem components are removed, leaving the GameObjects as visuals.
            Destroy(bolt1);
            Destroy(bolt2);
            Destroy(bolt3);

            mGhostNode1.transform.position = oldPosition;
            mGhostNode2.transform.position = newPosition;
            mGhostNode3.transform.position = oldPosition;
            
            // The arrow points along the move and is rotated only once, since the path is
            // straight; old (0,0) and new (0,2) give 90 degrees.
            Vector2 diff = newPosition - oldPosition;
            float angle = Mathf.Atan2(diff.y, diff.x) * Mathf.Rad2Deg;
            mGhostArrow.transform.rotation = Quaternion.Euler(0, 0, angle);

            // Started last, after every ghost exists, because its first frame writes to
            // mGhostArrow and mGhostNode3.
            mGhostMoveCoroutine = TutorialManager.instance.StartCoroutine(doMovement());
        }

        private void deleteGhost()
        {
            // The coroutine is stopped before the objects are destroyed, so no later frame writes
            // to a destroyed transform.
            if(mGhostMoveCoroutine != null) {
                TutorialManager.instance.StopCoroutine(mGhostMoveCoroutine);
                mGhostMoveCoroutine = null;
            }
            if (mGhostNode1 != null) {
                Destroy(mGhostNode1);
                mGhostNode1 = null;
            }
            if (mGhostNode2 != null) {
                Destroy(mGhostNode2);
                mGhostNode2 = null;
            }
            if (mGhostNode3 != null) {
                Destroy(mGhostNode3);
                mGhostNode3 = null;
            }
            if(mGhostArrow != null) {
                Destroy(mGhostArrow);
                mGhostArrow = null;
            }
        }
    }
}

/*
 * Guides the player to build two links of the configured type, joining position1 and position2 to
 * a shared node at position3. The ghosts are two tinted link items and two tinted bolts. A
 * coroutine on the tutorial manager slides the first bolt from the midpoint of position1 and
 * position2 to position3, while both link ghosts stretch from their fixed ends to it. The second
 * bolt waits at position3. The manager receives the expected type and the three positions, and
 * TutorialActionPassed calls clearToProceed until EndAction unsubscribes.
 */
using CarriedAway.Builder;

using System.Collections;
using UnityEngine;

namespace CarriedAway.Tutorials
{
    public class MultiBuildAction : Action
    {
        // ----- Fields ------ 

        public float ghostMoveSpeed = 0.03f;
        public GraphItemType type;
        public Vector2 position1;
        public Vector2 position2;
        public Vector2 position3;

        private GameObject mLinkGhost1;
        private GameObject mLinkGhost2;
        private GameObject mNodeGhost1;
        private GameObject mNodeGhost2;

        private Coroutine mGhostMoveCoroutine;

        /// <summary>
        /// Taken from the first link item before its component is destroyed and used for both link
        /// ghosts.
        /// </summary>
        private float mLinkWidth;

        // ----- Functions ------ 

        public override bool canResize { get { return false; } }

        protected override void setDefaults()
        {
            base.setDefaults();

            width = 1;
            colour = Color.gray;
        }

        public override void StartAction()
        {
            base.StartAction();

            createGhost();
            TutorialManager.SetNextExpectedMultiBuildType(type, position1, position2, position3);
            EventManager.StartListening(GameEvent.TutorialActionPassed, clearToProceed);
        }

        public override void EndAction()
        {
            base.EndAction();

            deleteGhost();
            EventManager.StopListening(GameEvent.TutorialActionPassed, clearToProceed);
        }

        private IEnumerator doMovement()
        {
            // Each sweep starts at the midpoint. For example, position1 (0,0) and position2 (4,0)
            // start it at (2,0), and with position3 (2,3) each sweep covers 3 units.
            Vector2 start = (position1 + position2) * 0.5f;
            Vector2 end = position3;

            while (!readyToEnd) {
                Vector2 ghostNodePosition = start;

                // This is an exact arrival test that relies on MoveTowards snapping to end. Each
                // sweep takes at least one step, so it yields even when start equals end.
                do {
                    ghostNodePosition = Vector2.MoveTowards(ghostNodePosition, end, ghostMoveSpeed * Time.unscaledDeltaTime);

                    mNodeGhost1.transform.position = ghostNodePosition;
                    // Each link ghost spans from its own fixed end to the moving node, so both
                    // appear to be drawn out toward position3.
                    scaleLink(position1, ghostNodePosition, mLinkWidth, mLinkGhost1);
                    scaleLink(position2, ghostNodePosition, mLinkWidth, mLinkGhost2);

                    yield return null;
                } while (ghostNodePosition != end);
            }
        }

        private void createGhost()
        {
            GraphType gt = ResourceManager.GetGraphTypeForItem(type);
            GraphItem gi1 = ResourceManager.GetResource<GraphItem>(type, gt);
            GraphItem gi2 = ResourceManager.GetResource<GraphItem>(type, gt);
            // Bolts always come from the Tower graph type, whatever graph type the links use.
            GraphItem bolt1 = ResourceManager.GetResource<GraphItem>(GraphItemType.Bolt, GraphType.Tower);
            GraphItem bolt2 = ResourceManager.GetResource<GraphItem>(GraphItemType.Bolt, GraphType.Tower);
            mLinkGhost1 = gi1.gameObject;
            mLinkGhost2 = gi2.gameObject;
            mNodeGhost1 = bolt1.gameObject;
            mNodeGhost2 = bolt2.gameObject;
            gi1.SetColour(TutorialManager.GhostColor);
            gi2.SetColour(TutorialManager.GhostColor);
            bolt1.SetColour(TutorialManager.GhostColor);
            bolt2.SetColour(TutorialManager.GhostColor);
            // Must be read before Destroy(gi1) below removes the component holding the properties.
            mLinkWidth = gi1.properties.width;
            // Destroy removes only the GraphItem components, so the GameObjects remain as visual
            // ghosts.
            Destroy(gi1);
            Destroy(gi2);
            Destroy(bolt1);
            Destroy(bolt2);

            // Only the second bolt is placed here; the first bolt and both links get their
            // positions on the coroutine's first frame.
            mNodeGhost2.transform.position = position3;

            // Started after all four ghost references are assigned, because its first frame uses
            // them.
            mGhostMoveCoroutine = TutorialManager.instance.StartCoroutine(doMovement());
        }

        /// <summary>
        /// Centres the object at the midpoint of p1 and p2, sets its Y scale to their distance and
        /// its X scale to width, and adds 90 degrees so the stretched Y axis lies along the
        /// segment. For example, p1 (0,0) and p2 (3,4) give position (1.5, 2) and Y scale 5.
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

        private void deleteGhost()
        {
            // The coroutine is stopped first so it cannot write to ghosts destroyed below; each
            // reference is then cleared, making repeat calls harmless.
            if (mGhostMoveCoroutine != null) {
                TutorialManager.instance.StopCoroutine(mGhostMoveCoroutine);
                mGhostMoveCoroutine = null;
            }
            if (mLinkGhost1 != null) {
                Destroy(mLinkGhost1);
                mLinkGhost1 = null;
            }
            if(mLinkGhost2 != null) {
                Destroy(mLinkGhost2);
                mLinkGhost2 = null;
            }
            if(mNodeGhost1 != null) {
                Destroy(mNodeGhost1);
                mNodeGhost1 = null;
            }
            if(mNodeGhost2 != null) {
                Destroy(mNodeGhost2);
                mNodeGhost2 = null;
            }
        }
    }
}

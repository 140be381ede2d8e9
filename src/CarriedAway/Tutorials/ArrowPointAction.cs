/*
 * Places a pointer arrow, made from the tutorial manager's arrowPoint prefab, on the upper canvas.
 * The arrow sits at the anchor position the manager returns for targetKey and is turned by the
 * fixed angle. When the manager reports that key as a world anchor, a coroutine on the manager
 * re-reads the position every frame. It clamps the position into the canvas and turns the arrow
 * toward it from the screen centre. EndAction destroys the arrow and stops that coroutine.
 */
using CarriedAway.Builder; 

using System.Collections;
using UnityEngine;

namespace CarriedAway.Tutorials
{
    public class ArrowPointAction : UIAction
    {
        // ----- Fields ------ 

        [Header("Arrow")]
        public string targetKey;
        /// <summary>
        /// Z rotation in degrees for a fixed target; for world targets doMovement replaces the
        /// rotation every frame with its own computed angle.
        /// </summary>
        public int angle;

        private RectTransform mArrowRT;
        /// <summary>
        /// Set only for world anchors, so EndAction stops a coroutine only when one was started.
        /// </summary>
        private Coroutine mMovementCoroutine;

        // ----- Functions ------ 

        protected override void setDefaults()
        {
            base.setDefaults();

            colour = Color.green;
        }

        public override void StartAction()
        {
            base.StartAction();

            mArrowRT = Instantiate(TutorialManager.arrowPoint, TutorialManager.upperCanvasParent);

            Vector2 anchorPosition = TutorialManager.GetUIAnchorPosition(targetKey);
            mArrowRT.anchorMin = anchorPosition;
            mArrowRT.anchorMax = anchorPosition;
            // Equal min and max anchors collapse the rect to a point, so a zero offset puts the
            // arrow's pivot exactly on the anchor.
            mArrowRT.anchoredPosition3D = Vector3.zero;
            mArrowRT.rotation = Quaternion.Euler(0, 0, angle);

            if(TutorialManager.GetUIAnchorIsWorld(targetKey)) {
                // Started on TutorialManager.instance, so EndAction must stop it through that same
                // instance.
                mMovementCoroutine = TutorialManager.instance.StartCoroutine(doMovement());
            }
        }

        public override void EndAction()
        {
            base.EndAction();

            if(mArrowRT != null) {
                Destroy(mArrowRT.gameObject);
            }
            if(mMovementCoroutine != null) {
                TutorialManager.instance.StopCoroutine(mMovementCoroutine);
                mMovementCoroutine = null;
            }
        }

        private IEnumerator doMovement()
        {
            while (true) {
                Vector2 targetPosition = TutorialManager.GetUIAnchorPosition(targetKey);

                // The direction is taken from the viewport centre (0.5, 0.5) before clamping, so
                // off-screen targets still get their true bearing. For example, target (1.5, 0.5)
                // gives diff (1, 0) and angle 0, and the clamped anchor becomes (1, 0.5) on the
                // right edge.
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
    }
}

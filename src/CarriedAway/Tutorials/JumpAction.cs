/*
 * Unconditional jump: on start it sets the tutorial manager's NextPosition to jumpToLine and calls
 * clearToProceed.
 */
using UnityEngine;

namespace CarriedAway.Tutorials
{
    public class JumpAction : Action
    {
        // ----- Fields ------ 

        public int jumpToLine;

        // ----- Functions ------ 

        public override bool canResize { get { return false; } }

        protected override void setDefaults()
        {
            base.setDefaults();

            width = 1;
        }

        public override void StartAction()
        {
            base.StartAction();

            TutorialManager.NextPosition = jumpToLine;
            clearToProceed();
        }
    }
}

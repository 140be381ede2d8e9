/*
 * Waits for the player to redo. StartAction calls notClearToProceed, tells the tutorial manager to
 * expect a Redo, and subscribes clearToProceed to TutorialActionPassed; EndAction removes that
 * listener.
 */
using UnityEngine;

namespace CarriedAway.Tutorials
{
    public class RedoAction : Action
    {
        // ----- Functions ------ 

        public override bool canResize { get { return false; } }

        protected override void setDefaults()
        {
            base.setDefaults();

            width = 1;
            colour = Color.blue;
        }

        public override void StartAction()
        {
            base.StartAction();

            notClearToProceed();
            TutorialManager.SetNextExpectedAction(TutorialAction.Redo);

            EventManager.StartListening(GameEvent.TutorialActionPassed, clearToProceed);
        }

        public override void EndAction()
        {
            base.EndAction();

            EventManager.StopListening(GameEvent.TutorialActionPassed, clearToProceed);
        }
    }
}

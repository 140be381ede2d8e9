/*
 * Waits for a designer-chosen GameEvent. StartAction calls notClearToProceed, tells the tutorial
 * manager to expect a Wait, and subscribes clearToProceed to listenForEvent.
 */
using UnityEngine;

namespace CarriedAway.Tutorials
{ 
    public class EventAction : Action
    {
        // ----- Fields ------ 

        [Header("Event Action")]
        public GameEvent listenForEvent;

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
            TutorialManager.SetNextExpectedAction(TutorialAction.Wait);

            EventManager.StartListening(listenForEvent, clearToProceed);
        }

        public override void EndAction()
        {
            base.EndAction();

            // Unsubscribes using the current listenForEvent, so that field must not change while
            // the action runs or the original subscription stays registered.
            EventManager.StopListening(listenForEvent, clearToProceed);
        }
    }
}

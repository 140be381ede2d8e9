/*
 * A tutorial step that waits for the player to undo. On start it holds the tutorial, sets Undo as
 * the expected action, and proceeds on the next TutorialActionPassed event; ending it stops
 * listening.
 */
using UnityEngine;
using System;

namespace CarriedAway.Tutorials
{
    public class UndoAction : Action
    {
        public override bool canResize
        {
            get
            {
                return false;
            }
        }

        protected override void setDefaults()
        {
            base.setDefaults();

            width = 1;
            colour = Color.blue;
        }

        public override void StartAction()
        {
            base.StartAction();

            // The step is held before listening starts, so it only proceeds once a pass event
            // arrives.
            notClearToProceed();
            TutorialManager.SetNextExpectedAction(TutorialAction.Undo);
            EventManager.StartListening(GameEvent.TutorialActionPassed, clearToProceed);
        }
        public override void EndAction()
        {
            base.EndAction();

            EventManager.StopListening(GameEvent.TutorialActionPassed, clearToProceed);
        }
    }
}

/*
 * Waits for the player to place a map item of the configured type. StartAction passes the expected
 * MapItemType to the tutorial manager and subscribes clearToProceed to TutorialActionPassed, and
 * EndAction removes that listener.
 */
using CarriedAway.Sandbox;

using UnityEngine;

namespace CarriedAway.Tutorials
{
    public class MapItemAction : Action
    {
        // ----- Fields ------ 

        public MapItemType type;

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
            
            TutorialManager.SetNextExpectedMapItemType(type);

            EventManager.StartListening(GameEvent.TutorialActionPassed, clearToProceed);
        }

        public override void EndAction()
        {
            base.EndAction();

            EventManager.StopListening(GameEvent.TutorialActionPassed, clearToProceed);
        }
    }
}

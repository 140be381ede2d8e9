/*
 * Branches the tutorial: on start it calls clearToProceed and sets the manager's NextPosition to
 * truePosition when checkValue is true, otherwise to falsePosition. checkValue is read once, at
 * start.
 */
using UnityEngine;

namespace CarriedAway.Tutorials
{
    public class IfAction : Action
    {
        // ----- Fields ------ 

        public int truePosition;
        public int falsePosition;
        public bool checkValue;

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

            clearToProceed();
            
            TutorialManager.NextPosition = checkValue ? truePosition : falsePosition;
        }
    }
}

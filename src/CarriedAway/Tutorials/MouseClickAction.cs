/*
 * Shows a text prompt and waits until AnyKeyDown calls clearToProceed; by default the prompt is
 * the generic click-to-continue key at viewport (0.5, 0.3). When pauseSimulationMode is set, time
 * is paused on start if the simulation mode is running, and unpaused on end only in that case.
 */
using CarriedAway.Core;

using UnityEngine;

namespace CarriedAway.Tutorials
{ 
    public class MouseClickAction : TextAction
    {
        // ----- Fields ------ 

        [Header("Mouse Cick")]
        public bool pauseSimulationMode;

        /// <summary>
        /// Records whether StartAction actually paused, so EndAction unpauses only what this action
        /// paused and never touches time in builder mode.
        /// </summary>
        private bool mSimulationRunning;

        // ----- Functions ------ 

        public override bool canResize { get { return false; } }

        protected override void setDefaults()
        {
            base.setDefaults();
            
            width = 1;
            colour = Color.blue;
            position = new Vector2(0.5f, 0.3f);

            textKey.category = "TutorialGeneric";
            textKey.key = "ClickToContinue";
        }

        public override void StartAction()
        {
            base.StartAction();

            notClearToProceed();

            if (pauseSimulationMode) {
                mSimulationRunning = GameModeManager.CurrentGameModeType == GameModeType.Simulation;

                if(mSimulationRunning) {
                    TimeManager.Pause();
                }
            }

            TutorialManager.SetNextExpectedAction(TutorialAction.Wait);

            EventManager.StartListening(GameEvent.AnyKeyDown, clearToProceed);
        }

        public override void EndAction()
        {
            base.EndAction();

            if(pauseSimulationMode && mSimulationRunning) {
                TimeManager.UnPause();
            }


            EventManager.StopListening(GameEvent.AnyKeyDown, clearToProceed);
        }
    }
}

/*
 * Asks the player to switch game mode, reusing ArrowPointAction's arrow to point at the matching
 * button. It then tells the manager which mode to expect and waits for TutorialActionPassed to
 * call clearToProceed.
 */
using CarriedAway.Core;

using UnityEngine;

namespace CarriedAway.Tutorials
{
    public class GameModeChangeAction : ArrowPointAction
    {
        // ----- Fields ----- 

        public GameModeType gameMode;

        // ----- Functions ------ 

        public override bool canResize { get { return false; } }

        protected override void setDefaults()
        {
            base.setDefaults();
            width = 1;
            colour = Color.blue;
            label = "Game Mode Change";
        }

        public override void StartAction()
        {
            // This must run before base.StartAction, which reads targetKey. Builder maps to
            // "StopButton" and Simulation to "StartButton". Any other mode is logged and
            // clearToProceed is called, after which execution still continues to the base call and
            // the lines below.
            switch(gameMode) {
                case GameModeType.Builder:
                    targetKey = "StopButton";
                    break;
                case GameModeType.Simulation:
                    targetKey = "StartButton";
                    break;
                default:
                    Debug.LogFormat("Game Mode Change to {0} not supported in tutorial!", gameMode);
                    clearToProceed();
                    break;
            }
            base.StartAction();

            notClearToProceed();
            EventManager.StartListening(GameEvent.TutorialActionPassed, clearToProceed);
            TutorialManager.SetNextExpectedGameMode(gameMode);
        }

        public override void EndAction()
        {
            base.EndAction();

            EventManager.StopListening(GameEvent.TutorialActionPassed, clearToProceed);
        }
    }
}

using UnityEngine;
using CarriedAway.Objectives;
using CarriedAway.Core;

namespace CarriedAway.Sandbox
{
    public class StarMapItem : MapItem
    {
        /// <summary>
        /// loaded is handed to the base as false even on load, so only this method knows whether
        /// the star came from a save.
        /// </summary>
        public override void OnBeingPlaced(bool loaded = false)
        {
            // Every placement, loaded or not, adds one star, and Delete subtracts one, so the star
            // count stays equal to the number of placed stars.
            CollectStars.IncreaseStarCount();
            if (!loaded)
            {
                AkSoundEngine.PostEvent("Play_Build_Star", this.gameObject);
            }
            base.OnBeingPlaced(false);
        }

        // Set when the star is collected; each run starts with it clear.
        bool collected;

        protected override void Awake()
        {
            base.Awake();
            EventManager.StartListening(GameEvent.SimulationModeEntering, simulationEntering);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            EventManager.StopListening(GameEvent.SimulationModeEntering, simulationEntering);
        }

        void simulationEntering()
        {
            collected = false;
        }

        // The first rider, or part of a rider, to touch the star in a run collects it.
        void OnTriggerEnter2D(Collider2D col)
        {
            if (!collected && GameModeManager.CurrentGameModeType == GameModeType.Simulation && col.CompareTag("rider"))
            {
                collected = true;
                CollectStars.StarCollected();
            }
        }

        public override void Delete()
        {
            CollectStars.DecreaseStarCount();
            base.Delete();
        }
    }
}

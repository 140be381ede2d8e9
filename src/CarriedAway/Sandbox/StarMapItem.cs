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

        // A rider touching the star in the run collects it (nothing else calls StarCollected).
        void OnTriggerEnter2D(Collider2D col)
        {
            if (GameModeManager.CurrentGameModeType == GameModeType.Simulation && col.CompareTag("rider"))
                CollectStars.StarCollected();
        }

        public override void Delete()
        {
            CollectStars.DecreaseStarCount();
            base.Delete();
        }
    }
}

using UnityEngine;
using CarriedAway.Objectives;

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

        public override void Delete()
        {
            CollectStars.DecreaseStarCount();
            base.Delete();
        }
    }
}

/*
 * Map item for a sign fence that plays a build sound on placement, except when it is placed while
 * loading.
 */
using UnityEngine;

namespace CarriedAway.Sandbox
{
    public class SignFenceItem : MapItem
    {
        public SignFenceItem() : base() { }

        public override void OnBeingPlaced(bool loaded = false)
        {
            base.OnBeingPlaced(loaded);

            if (!loaded)
            {
                AkSoundEngine.PostEvent("Play_Build_Sign_Fence", gameObject);
            }
        }
    }
}

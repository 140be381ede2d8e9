using UnityEngine;
using CarriedAway.Sandbox;

namespace CarriedAway.Builder
{
    /// <summary>
    /// The jump item class, has to extend Plank in script hierarchy because Plank is 
    /// currently the only working example of a saveable item with dynamic length 
    /// and coliding with the map in build mode.
    /// </summary>
    public class Jump : Plank
    {
        /// <summary>
        /// Turned off for the whole simulation run and turned back on when it ends.
        /// </summary>
        public Collider2D secondaryCollider; //The larger collider, is switched off during simulation mode so it doesn't act weird with player

        public Jump() { }

        public override void Awake()
        {
            base.Awake();
        }

        public override Node FinishMove()
        {
            AkSoundEngine.PostEvent("Play_Build_Jump", this.gameObject);
            return base.FinishMove();
        }

        protected override void onSimEnter()
        {
            base.onSimEnter();
            secondaryCollider.enabled = false;
        }
        protected override void onSimExit()
        {
            base.onSimExit();
            secondaryCollider.enabled = true;
        }

        public override bool MapCollision(bool setColour = true)
        {
            // The box uses the configured width, not the current length, across the scaled y
            // extent.
            Collider2D c = Physics2D.OverlapBox(transform.position, new Vector2(properties.width, transform.localScale.y), transform.localEulerAngles.z, MapEditor.gameItemCollsionLayer);
             
            bool returnBool = (c) ? true : false;
           
            if (returnBool)
            {
                if (setColour)
                {
                    SetColour(Color.red);
                }
            }
            else if (setColour)
            {
                ResetColour();
            }

            return returnBool;
        }

        private bool mapCollisionCopyUpdate()
        {
            // A thin strip three quarters of the length, tested against tower colliders rather
            // than game item colliders.
            Collider2D c = Physics2D.OverlapBox(transform.position, new Vector2(0.05f, transform.localScale.y * 0.75f), transform.localEulerAngles.z, MapEditor.towerCollidersLayer);
            return (c) ? true : false;
        }

        /// <summary>
        /// A copied jump shows red if it hits terrain, has an invalid end, or spans beyond
        /// maxLength plus a 0.001 tolerance for float error.
        /// </summary>
        public override void copyUpdate()
        {
            if (mapCollisionCopyUpdate() || !node1.Valid() || !node2.Valid())
            {
                SetColour(Color.red);
                return;
            }
            else if (Vector2.Distance(node1.tempPosition, node2.tempPosition) > properties.maxLength + 0.001f)
            {
                SetColour(Color.red);
            }
            else
            {
                ResetColour();
            }
        }
    }
}

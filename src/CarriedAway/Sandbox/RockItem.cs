using UnityEngine;

namespace CarriedAway.Sandbox
{
    /// <summary>
    /// Rock that shows a normal mesh as scenery and a long mesh otherwise, with the long one held
    /// at a fixed depth.
    /// </summary>
    public class RockItem : MapItem
    {
        [Header("References")]
        public MeshRenderer normalMesh;
        public MeshRenderer longMesh;
        protected float mInitDepth = 0f;

        [Header("Rock")]
        public float fixedDepth = 4f;

        protected override void Awake()
        {
            base.Awake();

            //Determine the inital depth of the long mesh for use later
            mInitDepth = longMesh.bounds.extents.z * 2f;
        }

        public override void OnBeingPlaced(bool loaded = false)
        {
            base.OnBeingPlaced(false);

            if (!loaded)
            {
                AkSoundEngine.PostEvent("Play_Build_Rock", gameObject);
            }
        }

        public override bool SetPosition(Vector3 surfacePosition, Vector3 worldPosition, ItemPlaceMode placeMode)
        {
            bool set = base.SetPosition(surfacePosition, worldPosition, placeMode);
            //Show correct mesh
            if (isScenery)
            {
                meshState(normalMesh, true);
                meshState(longMesh, false);
            }
            else
            {
                meshState(normalMesh, false);
                meshState(longMesh, true);
                //Set the scale of the long mesh (happens here in the case of errors with the mesh referce when in the base function
                SetScale(transform.localScale);
            }

            return set;
        }

        public override void SetScale(Vector3 scale)
        {
            base.SetScale(scale);
            //Change the Z scale inversly to match the required depth
            if (!isScenery)
            {
                Vector3 ls = transform.localScale;
                // Overrides any requested z scale: a fixedDepth of 4 with an initial depth of 2
                // gives a z scale of 2. An initial depth of zero would divide by zero.
                ls.z = fixedDepth / mInitDepth;
                transform.localScale = ls;
            }

        }

        private void meshState(MeshRenderer meshRenderer, bool enabled)
        {
            meshRenderer.gameObject.SetActive(enabled);
        }
    }
}

/*
 * Shows a sprite on a tutorial canvas at a normalised position, then proceeds immediately.
 * StartAction builds a new Image object, under the lower canvas when behindUI is set and the upper
 * one otherwise; EndAction destroys it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CarriedAway.Tutorials
{ 
    public class ImageAction : UIAction
    {
        // ----- Fields ------ 

        [Header("Image Action")]
        public Vector2 position;
        public Sprite image;
        public bool behindUI;

        private RectTransform mImageRT;

        // ----- Functions ------ 

        protected override void setDefaults()
        {
            base.setDefaults();

            position = Vector2.zero;
            colour = Color.green;
        }

        public override void StartAction()
        {
            base.StartAction();

            GameObject go = new GameObject("Image");
            Transform parent = behindUI ? TutorialManager.lowerCanvasParent : TutorialManager.upperCanvasParent;
            // Passing false keeps the new object's local values instead of preserving its world
            // transform under the canvas.
            go.transform.SetParent(parent, false);
            Image img = go.AddComponent<Image>();
            mImageRT = img.rectTransform;
            // Turning off raycasts keeps the image from catching pointer events meant for UI
            // underneath.
            img.raycastTarget = false;
            img.sprite = image;
            // Pivot at the bottom-left with point anchors: position (0.5, 0.5) puts the sprite's
            // lower-left corner at the canvas centre.
            mImageRT.pivot = Vector2.zero;
            mImageRT.anchorMin = position;
            mImageRT.anchorMax = position;
            mImageRT.anchoredPosition3D = Vector3.zero;
            // Sizes the rect to the sprite's own pixel dimensions.
            img.SetNativeSize();

            clearToProceed();
        }

        public override void EndAction()
        {
            base.EndAction();

            if(mImageRT != null) {
                Destroy(mImageRT.gameObject);
                mImageRT = null;
            }
        }
    }
}

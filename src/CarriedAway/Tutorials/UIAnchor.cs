/*
 * Tags a scene object with a string key so tutorial code can find it and read its position as a
 * fraction of the screen. An object without a RectTransform counts as a world object and is
 * projected through the main camera; a UI object's transform position is taken directly as screen
 * pixels.
 */
using UnityEngine;

namespace CarriedAway.Tutorials
{
    public class UIAnchor : MonoBehaviour
    {
        public string key;

        private bool mHaveWeCached;
        private bool mCachedWorld;

        public bool isWorld
        {
            get
            {
                // mHaveWeCached is never set, so the RectTransform check runs on
                // every read.
                if (mHaveWeCached)
                    return mCachedWorld;

                return GetComponent<RectTransform>() == null;
            }
        }
        public Vector2 screenPosition
        {
            get
            {
                Vector3 p = transform.position;
                if (isWorld)
                {
                    p = Camera.main.WorldToScreenPoint(p);
                }

                return p;
            }
        }
        public Vector2 normalisedScreenPosition
        {
            get
            {
                Vector2 p = screenPosition;
                // For example, on a 1920x1080 screen a point at (960, 270) pixels gives (0.5,
                // 0.25).
                return new Vector2(p.x/Screen.width, p.y/ Screen.height);
            }
        }
    }
}

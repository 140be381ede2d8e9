using System.Collections;
using UnityEngine;

namespace CarriedAway.Environment
{
    /// <summary>
    /// Fades the scene's fog in for the 3D view and out for the flat view. The fade runs on the
    /// fog density, in real time, so it keeps step with the camera moves and ignores pause.
    /// </summary>
    public class EnvironmentManager : SingletonA<EnvironmentManager>
    {
        /// <summary>
        /// The density the lighting settings asked for, restored once the fog is off so that the
        /// next fade in reaches it again.
        /// </summary>
        private float mFullDensity;
        private bool mFading;

        public static void SmoothFogOn(float seconds)
        {
            instance.fade(true, seconds);
        }

        public static void SmoothFogOff(float seconds)
        {
            instance.fade(false, seconds);
        }

        private void fade(bool fogOn, float seconds)
        {
            if (!mFading)
            {
                if (!RenderSettings.fog)
                {
                    if (!fogOn)
                    {
                        return;
                    }
                    mFullDensity = RenderSettings.fogDensity;
                    RenderSettings.fogDensity = 0f;
                    RenderSettings.fog = true;
                }
                else
                {
                    mFullDensity = RenderSettings.fogDensity;
                }
            }
            StopAllCoroutines();
            StartCoroutine(fadeFog(fogOn, seconds));
        }

        private IEnumerator fadeFog(bool fogOn, float seconds)
        {
            mFading = true;
            float startDensity = RenderSettings.fogDensity;
            float targetDensity = fogOn ? mFullDensity : 0f;
            float elapsed = 0f;
            while (elapsed < seconds)
            {
                elapsed += Time.unscaledDeltaTime;
                RenderSettings.fogDensity = Mathf.Lerp(startDensity, targetDensity, elapsed / seconds);
                yield return null;
            }
            RenderSettings.fog = fogOn;
            RenderSettings.fogDensity = mFullDensity;
            mFading = false;
        }
    }
}

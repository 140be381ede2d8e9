using System.Collections;
using UnityEngine;

namespace CarriedAway.Environment
{
    /// <summary>
    /// Fades the scene's fog in for the 3D view and out for the flat view, by moving the fog
    /// density between 0 and the density the lighting settings gave. The fade runs in real time,
    /// so it keeps step with the camera moves and ignores pause.
    /// </summary>
    public class EnvironmentManager : SingletonA<EnvironmentManager>
    {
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
            // Outside a fade a density above 0 is the full one, as the lighting settings wrote it.
            if (!mFading && RenderSettings.fogDensity > 0f)
            {
                mFullDensity = RenderSettings.fogDensity;
            }
            StopAllCoroutines();
            StartCoroutine(fadeFog(fogOn ? mFullDensity : 0f, seconds));
        }

        private IEnumerator fadeFog(float targetDensity, float seconds)
        {
            mFading = true;
            float startDensity = RenderSettings.fogDensity;
            float elapsed = 0f;
            while (elapsed < seconds)
            {
                elapsed += Time.unscaledDeltaTime;
                RenderSettings.fogDensity = Mathf.Lerp(startDensity, targetDensity, elapsed / seconds);
                yield return null;
            }
            RenderSettings.fogDensity = targetDensity;
            mFading = false;
        }
    }
}

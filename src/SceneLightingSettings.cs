using UnityEngine;

/// <summary>
/// Lighting preset asset that is copied into RenderSettings when applied. It also names the
/// ambient sound of the environment and turns its skybox.
/// </summary>
[CreateAssetMenu(menuName = "Lighting Settings")]
public class SceneLightingSettings : ScriptableObject
{
    public Material skybox;
    public float skyBoxRotationSpeed;

    public UnityEngine.Rendering.AmbientMode ambientSource;

    [Header("Ambient Source = TriColour (Gradient)")]
    [ColorUsage(false, true, 0f, 1f, 0.123f, 3f)]
    public Color skyColour;
    [ColorUsage(false, true, 0f, 1f, 0.123f, 3f)]
    public Color equatorColour;
    [ColorUsage(false, true, 0f, 1f, 0.123f, 3f)]
    public Color groundColour;

    [Header("Ambient Source = Skybox")]
    [Range(0, 8)]
    public float ambientIntensity;

    [Header("Ambient Source = Flat (Colour)")]
    public Color ambientColour;

    public UnityEngine.Rendering.DefaultReflectionMode reflectionSource;
    public ReflectionResolution reflectionResolution;
    [Range(0, 1)]
    public float reflectionIntensity;
    [Range(1, 5)]
    public int reflectionBounces;

    public bool fog;
    public Color fogColour;
    public FogMode fogMode;
    public float fogStartDistance;
    public float fogEndDistance;
    public float fogDensity;

    [Header("Ambient sound")]
    public string playSFXEvent;
    public string stopSFXEvent;

    public void Apply()
    {
        //Skybox
        RenderSettings.skybox = skybox;

        //Ambient
        RenderSettings.ambientMode = ambientSource;

        // Each ambient mode uses its own fields; the fields for the other modes are left as they
        // were.
        switch (ambientSource)
        {
            case UnityEngine.Rendering.AmbientMode.Skybox:
                RenderSettings.ambientIntensity = ambientIntensity;
                break;

            case UnityEngine.Rendering.AmbientMode.Trilight:
                RenderSettings.ambientSkyColor = skyColour;
                RenderSettings.ambientEquatorColor = equatorColour;
                RenderSettings.ambientGroundColor = groundColour;
                break;

            case UnityEngine.Rendering.AmbientMode.Flat:
                // In flat mode Unity takes the ambient colour from the sky colour slot.
                RenderSettings.ambientSkyColor = ambientColour;
                break;
        }

        //Reflection
        RenderSettings.defaultReflectionMode = reflectionSource;
        // The enum value is cast straight to a pixel size, so its values must match valid
        // reflection resolutions.
        RenderSettings.defaultReflectionResolution = (int)reflectionResolution;
        RenderSettings.reflectionIntensity = reflectionIntensity;
        RenderSettings.reflectionBounces = reflectionBounces;

        //Fog
        RenderSettings.fog = fog;
        RenderSettings.fogColor = fogColour;
        // All fog values are written whether fog is on or off.
        RenderSettings.fogMode = fogMode;
        RenderSettings.fogStartDistance = fogStartDistance;
        RenderSettings.fogEndDistance = fogEndDistance;
        RenderSettings.fogDensity = fogDensity;
    }

    /// <summary>
    /// Starts the ambient sound on the listening camera. A style without one stays silent.
    /// </summary>
    public void PlaySFX()
    {
        if (string.IsNullOrEmpty(playSFXEvent))
        {
            return;
        }
        AkSoundEngine.PostEvent(playSFXEvent, Camera.main.gameObject);
    }

    public void StopSFX()
    {
        if (string.IsNullOrEmpty(stopSFXEvent))
        {
            return;
        }
        AkSoundEngine.PostEvent(stopSFXEvent, Camera.main.gameObject);
    }

    /// <summary>
    /// Call every frame: turns the skybox about the vertical axis by skyBoxRotationSpeed degrees
    /// a second. A style without a skybox has nothing to turn.
    /// </summary>
    public void RotateSkyBox()
    {
        if (skybox == null)
        {
            return;
        }
        skybox.SetFloat("_Rotation", Time.time * skyBoxRotationSpeed % 360f);
    }
}

// Stands in for Unity's standard-assets image effects (UnityStandardAssets.ImageEffects): components the options switch on and off (nothing is rendered).
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class VignetteAndChromaticAberration : MonoBehaviour
    {
    }

    public class ContrastEnhance : MonoBehaviour
    {
    }

    public class Bloom : MonoBehaviour
    {
    }
}

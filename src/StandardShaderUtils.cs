/*
 * Switches a Standard-shader material between its four rendering modes. It writes the mode value,
 * the source and destination blend factors, depth writing, the three alpha keywords and the render
 * queue together, so the material matches the chosen mode. GetBlendMode turns a stored "_Mode"
 * float back into the enum.
 */
using UnityEngine;

/// <summary>
/// Switches a material of the Standard shader between its rendering modes at run time, setting
/// what the shader's inspector would set.
/// </summary>
public static class StandardShaderUtils
{
    /// <summary>
    /// In the order of the shader's "_Mode" values.
    /// </summary>
    public enum BlendMode
    {
        Opaque,
        Cutout,
        Fade,
        Transparent
    }

    // Values of UnityEngine.Rendering.BlendMode and RenderQueue. The shader reads the blend and
    // depth-write properties as floats.
    private const int blendZero = 0;
    private const int blendOne = 1;
    private const int blendSrcAlpha = 5;
    private const int blendOneMinusSrcAlpha = 10;
    private const int queueAlphaTest = 2450;
    private const int queueTransparent = 3000;

    public static BlendMode GetBlendMode(float modeProperty)
    {
        // Rounds rather than truncates, so a stored 1.9999 reads as Fade (2) and not as Cutout. A
        // value outside 0 to 3 casts to a BlendMode with no name.
        return (BlendMode)Mathf.RoundToInt(modeProperty);
    }

    public static void ChangeRenderMode(Material material, BlendMode blendMode)
    {
        // Stored as the enum's ordinal, which GetBlendMode reads back. A value matching none of
        // the cases below changes only "_Mode".
        material.SetFloat("_Mode", (float)blendMode);
        switch (blendMode)
        {
            case BlendMode.Opaque:
                material.SetFloat("_SrcBlend", blendOne);
                material.SetFloat("_DstBlend", blendZero);
                material.SetFloat("_ZWrite", 1);
                material.DisableKeyword("_ALPHATEST_ON");
                material.DisableKeyword("_ALPHABLEND_ON");
                material.DisableKeyword("_ALPHAPREMULTIPLY_ON");
                // -1 makes the material use the queue its shader declares.
                material.renderQueue = -1;
                break;
            case BlendMode.Cutout:
                material.SetFloat("_SrcBlend", blendOne);
                material.SetFloat("_DstBlend", blendZero);
                // Cutout still writes depth; only the alpha-test keyword and the later queue set
                // it apart from Opaque.
                material.SetFloat("_ZWrite", 1);
                material.EnableKeyword("_ALPHATEST_ON");
                material.DisableKeyword("_ALPHABLEND_ON");
                material.DisableKeyword("_ALPHAPREMULTIPLY_ON");
                material.renderQueue = queueAlphaTest;
                break;
            case BlendMode.Fade:
                // Fade weights the source by its alpha and the destination by one minus that
                // alpha. Transparent instead weights the source by one and turns on the
                // premultiply keyword.
                material.SetFloat("_SrcBlend", blendSrcAlpha);
                material.SetFloat("_DstBlend", blendOneMinusSrcAlpha);
                // Both blended modes turn depth writing off and draw in the transparent queue,
                // after the opaque geometry.
                material.SetFloat("_ZWrite", 0);
                material.DisableKeyword("_ALPHATEST_ON");
                material.EnableKeyword("_ALPHABLEND_ON");
                material.DisableKeyword("_ALPHAPREMULTIPLY_ON");
                material.renderQueue = queueTransparent;
                break;
            case BlendMode.Transparent:
                material.SetFloat("_SrcBlend", blendOne);
                material.SetFloat("_DstBlend", blendOneMinusSrcAlpha);
                material.SetFloat("_ZWrite", 0);
                material.DisableKeyword("_ALPHATEST_ON");
                material.DisableKeyword("_ALPHABLEND_ON");
                material.EnableKeyword("_ALPHAPREMULTIPLY_ON");
                material.renderQueue = queueTransparent;
                break;
        }
    }
}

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

    // Values of UnityEngine.Rendering.BlendMode and RenderQueue.
    private const int blendZero = 0;
    private const int blendOne = 1;
    private const int blendSrcAlpha = 5;
    private const int blendOneMinusSrcAlpha = 10;
    private const int queueAlphaTest = 2450;
    private const int queueTransparent = 3000;

    public static BlendMode GetBlendMode(float modeProperty)
    {
        return (BlendMode)Mathf.RoundToInt(modeProperty);
    }

    public static void ChangeRenderMode(Material material, BlendMode blendMode)
    {
        material.SetFloat("_Mode", (float)blendMode);
        switch (blendMode)
        {
            case BlendMode.Opaque:
                material.SetInt("_SrcBlend", blendOne);
                material.SetInt("_DstBlend", blendZero);
                material.SetInt("_ZWrite", 1);
                material.DisableKeyword("_ALPHATEST_ON");
                material.DisableKeyword("_ALPHABLEND_ON");
                material.DisableKeyword("_ALPHAPREMULTIPLY_ON");
                material.renderQueue = -1;
                break;
            case BlendMode.Cutout:
                material.SetInt("_SrcBlend", blendOne);
                material.SetInt("_DstBlend", blendZero);
                material.SetInt("_ZWrite", 1);
                material.EnableKeyword("_ALPHATEST_ON");
                material.DisableKeyword("_ALPHABLEND_ON");
                material.DisableKeyword("_ALPHAPREMULTIPLY_ON");
                material.renderQueue = queueAlphaTest;
                break;
            case BlendMode.Fade:
                material.SetInt("_SrcBlend", blendSrcAlpha);
                material.SetInt("_DstBlend", blendOneMinusSrcAlpha);
                material.SetInt("_ZWrite", 0);
                material.DisableKeyword("_ALPHATEST_ON");
                material.EnableKeyword("_ALPHABLEND_ON");
                material.DisableKeyword("_ALPHAPREMULTIPLY_ON");
                material.renderQueue = queueTransparent;
                break;
            case BlendMode.Transparent:
                material.SetInt("_SrcBlend", blendOne);
                material.SetInt("_DstBlend", blendOneMinusSrcAlpha);
                material.SetInt("_ZWrite", 0);
                material.DisableKeyword("_ALPHATEST_ON");
                material.DisableKeyword("_ALPHABLEND_ON");
                material.EnableKeyword("_ALPHAPREMULTIPLY_ON");
                material.renderQueue = queueTransparent;
                break;
        }
    }
}

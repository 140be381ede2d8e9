using UnityEngine;

/// <summary>
/// Screen rectangles for the selection box: drawing them with the immediate mode GUI and turning
/// them into viewport bounds.
/// </summary>
public static class ScreenUtility
{
    private static Texture2D mWhiteTexture;

    private static Texture2D whiteTexture
    {
        get
        {
            if (mWhiteTexture == null)
            {
                mWhiteTexture = new Texture2D(1, 1);
                mWhiteTexture.SetPixel(0, 0, Color.white);
                mWhiteTexture.Apply();
            }
            return mWhiteTexture;
        }
    }

    /// <summary>
    /// Takes two screen points (y up from the bottom) and gives the GUI rectangle between them
    /// (y down from the top).
    /// </summary>
    public static Rect GetScreenRect(Vector3 screenPosition1, Vector3 screenPosition2)
    {
        screenPosition1.y = Screen.height - screenPosition1.y;
        screenPosition2.y = Screen.height - screenPosition2.y;
        Vector3 topLeft = Vector3.Min(screenPosition1, screenPosition2);
        Vector3 bottomRight = Vector3.Max(screenPosition1, screenPosition2);
        return new Rect(topLeft.x, topLeft.y, bottomRight.x - topLeft.x, bottomRight.y - topLeft.y);
    }

    /// <summary>
    /// Call from OnGUI.
    /// </summary>
    public static void DrawScreenRect(Rect rect, Color color)
    {
        GUI.color = color;
        GUI.DrawTexture(rect, whiteTexture);
        GUI.color = Color.white;
    }

    /// <summary>
    /// Draws the four edges inside the rectangle, each thickness pixels wide.
    /// </summary>
    public static void DrawScreenRectBorder(Rect rect, float thickness, Color color)
    {
        DrawScreenRect(new Rect(rect.xMin, rect.yMin, rect.width, thickness), color);
        DrawScreenRect(new Rect(rect.xMin, rect.yMin, thickness, rect.height), color);
        DrawScreenRect(new Rect(rect.xMax - thickness, rect.yMin, thickness, rect.height), color);
        DrawScreenRect(new Rect(rect.xMin, rect.yMax - thickness, rect.width, thickness), color);
    }

    /// <summary>
    /// The viewport box between two screen points, reaching from the near to the far clip plane,
    /// so it contains the viewport point of every object seen inside the screen rectangle.
    /// </summary>
    public static Bounds GetBounds(Camera camera, Vector3 screenPosition1, Vector3 screenPosition2)
    {
        Vector3 viewportPosition1 = camera.ScreenToViewportPoint(screenPosition1);
        Vector3 viewportPosition2 = camera.ScreenToViewportPoint(screenPosition2);
        Vector3 min = Vector3.Min(viewportPosition1, viewportPosition2);
        Vector3 max = Vector3.Max(viewportPosition1, viewportPosition2);
        min.z = camera.nearClipPlane;
        max.z = camera.farClipPlane;

        Bounds bounds = new Bounds();
        bounds.SetMinMax(min, max);
        return bounds;
    }
}

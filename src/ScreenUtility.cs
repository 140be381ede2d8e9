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
        float left = Mathf.Min(screenPosition1.x, screenPosition2.x);
        float top = Mathf.Min(screenPosition1.y, screenPosition2.y);
        return new Rect(left, top, Mathf.Abs(screenPosition1.x - screenPosition2.x), Mathf.Abs(screenPosition1.y - screenPosition2.y));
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
        DrawScreenRect(new Rect(rect.x, rect.y, rect.width, thickness), color);
        DrawScreenRect(new Rect(rect.x, rect.y, thickness, rect.height), color);
        DrawScreenRect(new Rect(rect.x + rect.width - thickness, rect.y, thickness, rect.height), color);
        DrawScreenRect(new Rect(rect.x, rect.y + rect.height - thickness, rect.width, thickness), color);
    }

    /// <summary>
    /// The viewport box between two screen points, reaching from the near to the far clip plane,
    /// so it contains the viewport point of every object seen inside the screen rectangle. Viewport
    /// x and y run from 0 to 1 across the camera's pixels.
    /// </summary>
    public static Bounds GetBounds(Camera camera, Vector3 screenPosition1, Vector3 screenPosition2)
    {
        Vector3 min = new Vector3(Mathf.Min(screenPosition1.x, screenPosition2.x) / camera.pixelWidth, Mathf.Min(screenPosition1.y, screenPosition2.y) / camera.pixelHeight, camera.nearClipPlane);
        Vector3 max = new Vector3(Mathf.Max(screenPosition1.x, screenPosition2.x) / camera.pixelWidth, Mathf.Max(screenPosition1.y, screenPosition2.y) / camera.pixelHeight, camera.farClipPlane);
        return new Bounds((min + max) * 0.5f, max - min);
    }
}

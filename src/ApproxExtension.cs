using UnityEngine;

/// <summary>
/// Position comparisons that allow for rounding: two points match when every axis differs by no
/// more than the tolerance.
/// </summary>
public static class ApproxExtension
{
    public static bool Approx(this Vector2 a, Vector2 b, float tolerance = 0.01f)
    {
        return Mathf.Abs(a.x - b.x) <= tolerance && Mathf.Abs(a.y - b.y) <= tolerance;
    }

    public static bool Approx(this Vector3 a, Vector3 b, float tolerance)
    {
        return Mathf.Abs(a.x - b.x) <= tolerance && Mathf.Abs(a.y - b.y) <= tolerance && Mathf.Abs(a.z - b.z) <= tolerance;
    }

    public static bool Approx(this Vector2S a, Vector2 b, float tolerance)
    {
        return ((Vector2)a).Approx(b, tolerance);
    }
}

/*
 * Rotates a vector counterclockwise by the given degrees with the 2D rotation matrix; for example,
 * (1, 0) rotated by 90 gives about (0, 1).
 */
using UnityEngine;
 
public static class Vector2Extension
{
    public static Vector2 Rotate(this Vector2 v, float degrees) {
        float sinDegrees = Mathf.Sin(degrees * Mathf.Deg2Rad);
        float cosDegrees = Mathf.Cos(degrees * Mathf.Deg2Rad);
      
        float tx = v.x;
        float ty = v.y;
        v.x = (cosDegrees * tx) - (sinDegrees * ty);
        v.y = (sinDegrees * tx) + (cosDegrees * ty);
        return v;
    }
 
 }

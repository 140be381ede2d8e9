using UnityEngine;

/// <summary>
/// This class lets JsonUtility store Vector2 values as plain x and y fields.
/// </summary>
[System.Serializable]
public class Vector2S
{
    public float x;
    public float y;

    public Vector2S()
    {
    }

    public Vector2S(float x, float y)
    {
        this.x = x;
        this.y = y;
    }

    public static implicit operator Vector2S(Vector2 v)
    {
        return new Vector2S(v.x, v.y);
    }

    public static implicit operator Vector2(Vector2S v)
    {
        return new Vector2(v.x, v.y);
    }

    /// <summary>
    /// z is 0.
    /// </summary>
    public static implicit operator Vector3(Vector2S v)
    {
        return new Vector3(v.x, v.y, 0f);
    }
}

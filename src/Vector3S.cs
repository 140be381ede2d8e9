using UnityEngine;

/// <summary>
/// This class lets JsonUtility store Vector3 values as plain x, y and z fields.
/// </summary>
[System.Serializable]
public class Vector3S
{
    public float x;
    public float y;
    public float z;

    public Vector3S()
    {
    }

    public Vector3S(float x, float y, float z)
    {
        this.x = x;
        this.y = y;
        this.z = z;
    }

    public static implicit operator Vector3S(Vector3 v)
    {
        return new Vector3S(v.x, v.y, v.z);
    }

    public static implicit operator Vector3(Vector3S v)
    {
        return new Vector3(v.x, v.y, v.z);
    }
}

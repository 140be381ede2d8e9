/*
 * A serializable class with four float fields that converts implicitly to and from Vector4 and
 * Quaternion. Each conversion copies x, y, z and w in order, with no other change to the values.
 */
using UnityEngine;

[System.Serializable]
public class Vector4S
{
    public float x;
    public float y;
    public float z;
    public float w;

    public Vector4S()
    {
        x = 0f;
        y = 0f;
        z = 0f;
        w = 0f;
    }

    public Vector4S(float x, float y, float z, float w)
    {
        this.x = x;
        this.y = y;
        this.z = z;
        this.w = w;
    }

    public static implicit operator Vector4S(Vector4 v)
    {
        return new Vector4S(v.x, v.y, v.z, v.w);
    }

    public static implicit operator Vector4(Vector4S v)
    {
        return new Vector4(v.x, v.y, v.z, v.w);
    }

    public static implicit operator Vector4S(Quaternion q)
    {
        return new Vector4S(q.x, q.y, q.z, q.w);
    }

    public static implicit operator Quaternion(Vector4S v)
    {
        // The components are copied as they are, with no normalisation, so values that did not
        // come from a unit quaternion produce a non-unit rotation.
        return new Quaternion(v.x, v.y, v.z, v.w);
    }

    public override string ToString()
    {
        return string.Format("{0}, {1}, {2}, {3}", x, y, z, w);
    }
}

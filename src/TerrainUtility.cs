using UnityEngine;

/// <summary>
/// Finds points on the terrain through its 2D colliders. The terrain is a height profile, so
/// the slope under a point is the first surface met by a ray cast straight down from high above
/// it.
/// </summary>
public static class TerrainUtility
{
    private const float castHeight = 1000f;

    /// <summary>
    /// Gives the slope point below or above the position and the rotation that turns up into
    /// the slope's normal. With no terrain there, the position itself and no rotation are given.
    /// </summary>
    public static void GetPointOnSlope(Vector3 position, out Vector3 point, out Quaternion rotation, string layer = "map")
    {
        Vector2 from = new Vector2(position.x, position.y + castHeight);
        Vector2 to = new Vector2(position.x, position.y - castHeight);

        if (!GetRaycastHit(from, to, out point, out rotation, layer))
        {
            point = position;
        }
        point.z = position.z;
    }

    public static void GetPointOnSlope(Vector3 position, out Vector3 point, string layer)
    {
        Quaternion rotation;
        GetPointOnSlope(position, out point, out rotation, layer);
    }

    /// <summary>
    /// The first hit on the layer along the line from one point to the other, with the rotation
    /// that turns up into the surface normal there.
    /// </summary>
    public static bool GetRaycastHit(Vector2 from, Vector2 to, out Vector3 hit, out Quaternion rotation, string layer)
    {
        RaycastHit2D raycastHit = Physics2D.Linecast(from, to, 1 << LayerMask.NameToLayer(layer));

        if (raycastHit.collider == null)
        {
            hit = to;
            rotation = Quaternion.identity;
            return false;
        }

        hit = raycastHit.point;
        rotation = Quaternion.FromToRotation(Vector3.up, raycastHit.normal);
        return true;
    }
}

using UnityEngine;

namespace CarriedAway.Utilities
{
    /// <summary>
    /// A circle in the plane, such as the reach of a link around the joint at its other end.
    /// </summary>
    public class Circle
    {
        public float radius;
        public Vector2 position;

        public Circle(float radius, Vector2 position)
        {
            this.radius = radius;
            this.position = position;
        }
    }
}

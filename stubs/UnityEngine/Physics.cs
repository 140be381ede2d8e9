// Stand-in for the Unity engine: Physics. Plain implementations that let the game's scripts run here.
using System;
using System.Collections;
using System.Collections.Generic;
namespace UnityEngine
{
    public struct RaycastHit
    {
        public Vector3 point { get;
            internal set; }
        public Vector3 normal { get;
            internal set; }
        public float distance { get;
            internal set; }
        public Collider collider { get;
            internal set; }
    }
    public struct RaycastHit2D
    {
        public Collider2D collider { get;
            internal set; }
        public Vector2 point { get;
            internal set; }
        public Vector2 normal { get;
            internal set; }
        internal float distance;
    }
    public struct ContactPoint2D
    {
        public float normalImpulse { get;
            internal set; }
    }
    public struct ContactPoint
    {
        public Vector3 point { get;
            internal set; }
    }
    public struct LayerMask
    {
        int mask;
        // The project's layer table: Unity's built-in layers, then the game's own from 8 on.
        static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null, "entities", "gameCollisionItems", "highlight", "map", "mapItemCollider", "rider", "road", "rope", "downSlope" };
        public static int NameToLayer(string name) => name == null ? -1 : Array.IndexOf(names, name);
        public static implicit operator int(LayerMask m) => m.mask;
        public static implicit operator LayerMask(int m) => new LayerMask { mask = m };
    }
    public struct JointAngleLimits2D
    {
        public float min { get; set; }
        public float max { get; set; }
    }
    public struct JointMotor2D
    {
        public float motorSpeed { get; set; }
        public float maxMotorTorque { get; set; }
    }

    // 2D colliders: each gives its shape in world space (points, closed or open, grown by a radius).
    public class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }
        public Vector2 offset { get; set; }
        /// <summary>
        /// Only held here, and nothing in this stub reads it, so contacts get no friction or
        /// bounce. Unity uses the material's friction and bounciness.
        /// </summary>
        public PhysicsMaterial2D sharedMaterial { get; set; }
        public bool IsTouching(Collider2D other) => Physics2D.touching.ContainsKey((this, other));
        public bool IsTouchingLayers(int layerMask)
        {
            foreach (Contact2D c in Physics2D.touching.Values)
                if (((object)c.a == this && (layerMask & 1 << c.b.gameObject.layer) != 0) || ((object)c.b == this && (layerMask & 1 << c.a.gameObject.layer) != 0))
                    return true;
            return false;
        }
        internal virtual Shape2D WorldShape() => null;
        internal Vector2 World(Vector2 local) => transform.TransformPoint(local + offset);
    }
    public sealed class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;
        internal override Shape2D WorldShape()
        {
            Vector3 s = transform.lossyScale;
            return new Shape2D(new[] { World(Vector2.zero) }, false, radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y)));
        }
    }
    public sealed class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = new Vector2(1, 1);
        internal override Shape2D WorldShape()
        {
            float x = size.x / 2, y = size.y / 2;
            return new Shape2D(new[] { World(new Vector2(-x, -y)), World(new Vector2(x, -y)), World(new Vector2(x, y)), World(new Vector2(-x, y)) }, true, 0);
        }
    }
    public sealed class PolygonCollider2D : Collider2D
    {
        public Vector2[] points { get; set; }
        internal override Shape2D WorldShape() => points == null || points.Length < 3 ? null : new Shape2D(Array.ConvertAll(points, World), true, 0);
    }
    public sealed class EdgeCollider2D : Collider2D
    {
        public Vector2[] points { get; set; } = { new Vector2(-0.5f, 0), new Vector2(0.5f, 0) };
        internal override Shape2D WorldShape() => points == null || points.Length == 0 ? null : new Shape2D(Array.ConvertAll(points, World), false, 0);
    }
    internal sealed class Shape2D
    {
        internal readonly Vector2[] points;
        internal readonly bool closed;
        internal readonly float radius;
        internal Vector2 min, max;
        internal Shape2D(Vector2[] points, bool closed, float radius)
        {
            this.points = points;
            this.closed = closed;
            this.radius = radius;
            min = max = points[0];
            foreach (Vector2 p in points)
            {
                min = new Vector2(Mathf.Min(min.x, p.x), Mathf.Min(min.y, p.y));
                max = new Vector2(Mathf.Max(max.x, p.x), Mathf.Max(max.y, p.y));
            }
            min -= new Vector2(radius, radius);
            max += new Vector2(radius, radius);
        }
        int Segments => closed ? points.Length : Math.Max(points.Length - 1, 1);
        Vector2 End(int i) => points[(i + 1) % points.Length];
        internal bool Overlaps(Shape2D o)
        {
            if (min.x > o.max.x || o.min.x > max.x || min.y > o.max.y || o.min.y > max.y)
                return false;
            for (int i = 0; i < Segments; i++)
                for (int j = 0; j < o.Segments; j++)
                    if (SegmentDistance(points[i], End(i), o.points[j], o.End(j)) <= radius + o.radius)
                        return true;
            return (o.closed && o.Contains(points[0])) || (closed && Contains(o.points[0]));
        }
        internal bool Contains(Vector2 p)
        {
            bool inside = false;
            for (int i = 0, j = points.Length - 1; i < points.Length; j = i++)
                if ((points[i].y > p.y) != (points[j].y > p.y) && p.x < (points[j].x - points[i].x) * (p.y - points[i].y) / (points[j].y - points[i].y) + points[i].x)
                    inside = !inside;
            return inside;
        }
        // The point on the shape's outline nearest to p.
        internal Vector2 Closest(Vector2 p)
        {
            Vector2 best = points[0];
            for (int i = 0; i < Segments; i++)
            {
                Vector2 c = ClosestOnSegment(p, points[i], End(i));
                if ((c - p).sqrMagnitude < (best - p).sqrMagnitude)
                    best = c;
            }
            return best + (p - best).normalized * radius;
        }
        // The outward normal at a point on the outline: across the nearest segment (from the centre for a circle), facing against the cast.
        internal Vector2 Normal(Vector2 p, Vector2 direction)
        {
            int nearest = 0;
            for (int i = 1; i < Segments; i++)
                if ((ClosestOnSegment(p, points[i], End(i)) - p).sqrMagnitude < (ClosestOnSegment(p, points[nearest], End(nearest)) - p).sqrMagnitude)
                    nearest = i;
            Vector2 a = points[nearest], b = End(nearest), n = a == b ? p - a : new Vector2(a.y - b.y, b.x - a.x);
            n = n.normalized;
            return Vector2.Dot(n, direction) > 0 ? -n : n;
        }
        internal Vector2 Centre()
        {
            Vector2 sum = Vector2.zero;
            foreach (Vector2 p in points)
                sum += p;
            return sum / points.Length;
        }
        static Vector2 ClosestOnSegment(Vector2 p, Vector2 a, Vector2 b)
        {
            Vector2 ab = b - a;
            float l = Vector2.Dot(ab, ab);
            return l > 0 ? a + ab * Mathf.Clamp01(Vector2.Dot(p - a, ab) / l) : a;
        }
        static float Cross(Vector2 a, Vector2 b) => a.x * b.y - a.y * b.x;
        static float SegmentDistance(Vector2 a, Vector2 b, Vector2 c, Vector2 d)
        {
            if (Cross(b - a, c - a) * Cross(b - a, d - a) < 0 && Cross(d - c, a - c) * Cross(d - c, b - c) < 0)
                return 0;
            return Mathf.Min(Mathf.Min(Vector2.Distance(a, ClosestOnSegment(a, c, d)), Vector2.Distance(b, ClosestOnSegment(b, c, d))), Mathf.Min(Vector2.Distance(c, ClosestOnSegment(c, a, b)), Vector2.Distance(d, ClosestOnSegment(d, a, b))));
        }
    }

    // 3D colliders: bounds, ray hits (distance along a unit direction) and sphere overlap from their shapes in world space.
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public Bounds bounds
        {
            get
            {
                List<Vector3> p = Corners();
                var b = new Bounds(p[0], Vector3.zero);
                foreach (Vector3 q in p)
                    b.Encapsulate(q);
                return b;
            }
        }
        internal virtual List<Vector3> Corners() => new List<Vector3> { transform.position };
        internal virtual bool Raycast(Vector3 origin, Vector3 direction, out float distance, out Vector3 normal)
        {
            distance = 0;
            normal = Vector3.zero;
            return false;
        }
        internal virtual bool OverlapsSphere(Vector3 centre, float radius) => false;
        internal static float SegmentDistance(Vector3 p, Vector3 a, Vector3 b)
        {
            Vector3 ab = b - a;
            float l = Vector3.Dot(ab, ab);
            return Vector3.Distance(p, l > 0 ? a + ab * Mathf.Clamp01(Vector3.Dot(p - a, ab) / l) : a);
        }
    }
    public sealed class MeshCollider : Collider
    {
        public Mesh sharedMesh { get; set; }
        Vector3[] WorldVertices() => sharedMesh == null || sharedMesh.vertices == null ? new Vector3[0] : Array.ConvertAll(sharedMesh.vertices, v => transform.TransformPoint(v));
        internal override List<Vector3> Corners()
        {
            Vector3[] w = WorldVertices();
            return w.Length == 0 ? base.Corners() : new List<Vector3>(w);
        }
        // Like Unity, only front faces (clockwise seen from the ray) are hit.
        internal override bool Raycast(Vector3 origin, Vector3 direction, out float distance, out Vector3 normal)
        {
            distance = float.PositiveInfinity;
            normal = Vector3.zero;
            Vector3[] w = WorldVertices();
            int[] t = sharedMesh?.triangles ?? new int[0];
            for (int i = 0; i + 2 < t.Length && w.Length > 0; i += 3)
            {
                Vector3 a = w[t[i]], e1 = w[t[i + 1]] - a, e2 = w[t[i + 2]] - a, n = Vector3.Cross(e1, e2);
                if (Vector3.Dot(n, direction) >= 0)
                    continue;
                Vector3 p = Vector3.Cross(direction, e2), s = origin - a, q = Vector3.Cross(s, e1);
                float det = Vector3.Dot(e1, p);
                float u = Vector3.Dot(s, p) / det, v = Vector3.Dot(direction, q) / det, d = Vector3.Dot(e2, q) / det;
                if (u >= 0 && v >= 0 && u + v <= 1 && d >= 0 && d < distance)
                {
                    distance = d;
                    normal = Vector3.Normalize(n);
                }
            }
            return distance < float.PositiveInfinity;
        }
        internal override bool OverlapsSphere(Vector3 centre, float radius)
        {
            Vector3[] w = WorldVertices();
            int[] t = sharedMesh?.triangles ?? new int[0];
            for (int i = 0; i + 2 < t.Length && w.Length > 0; i += 3)
            {
                Vector3 a = w[t[i]], b = w[t[i + 1]], c = w[t[i + 2]], n = Vector3.Cross(b - a, c - a);
                if (n.sqrMagnitude > 1e-12f)
                {
                    n = Vector3.Normalize(n);
                    float h = Vector3.Dot(centre - a, n);
                    Vector3 p = centre - n * h;
                    if (Mathf.Abs(h) <= radius && Vector3.Dot(Vector3.Cross(b - a, p - a), n) >= 0 && Vector3.Dot(Vector3.Cross(c - b, p - b), n) >= 0 && Vector3.Dot(Vector3.Cross(a - c, p - c), n) >= 0)
                        return true;
                }
                if (SegmentDistance(centre, a, b) <= radius || SegmentDistance(centre, b, c) <= radius || SegmentDistance(centre, c, a) <= radius)
                    return true;
            }
            return false;
        }
    }
    public sealed class BoxCollider : Collider
    {
        public Vector3 size { get; set; } = new Vector3(1, 1, 1);
        public Vector3 center { get; set; }
        internal override List<Vector3> Corners()
        {
            var corners = new List<Vector3>();
            for (int i = 0; i < 8; i++)
                corners.Add(transform.TransformPoint(center + new Vector3(size.x * ((i & 1) - 0.5f), size.y * ((i & 2) / 2 - 0.5f), size.z * ((i & 4) / 4 - 0.5f))));
            return corners;
        }
        // Slab test in the box's own space; a ray starting inside the box does not hit it, as in Unity.
        internal override bool Raycast(Vector3 origin, Vector3 direction, out float distance, out Vector3 normal)
        {
            Vector3 local = transform.InverseTransformPoint(origin), along = transform.InverseTransformPoint(origin + direction) - local, lowCorner = center - size / 2, highCorner = center + size / 2;
            float[] o = { local.x, local.y, local.z }, d = { along.x, along.y, along.z }, low = { lowCorner.x, lowCorner.y, lowCorner.z }, high = { highCorner.x, highCorner.y, highCorner.z }, n = new float[3];
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            int axis = 0;
            distance = 0;
            normal = Vector3.zero;
            for (int i = 0; i < 3; i++)
            {
                if (d[i] == 0)
                {
                    if (o[i] < low[i] || o[i] > high[i])
                        return false;
                    continue;
                }
                float t1 = (low[i] - o[i]) / d[i], t2 = (high[i] - o[i]) / d[i];
                if (Mathf.Min(t1, t2) > near)
                {
                    near = Mathf.Min(t1, t2);
                    axis = i;
                }
                far = Mathf.Min(far, Mathf.Max(t1, t2));
            }
            if (near > far || near < 0)
                return false;
            n[axis] = -Mathf.Sign(d[axis]);
            distance = near;
            normal = Vector3.Normalize(transform.TransformDirection(new Vector3(n[0], n[1], n[2])));
            return true;
        }
        internal override bool OverlapsSphere(Vector3 centre, float radius)
        {
            Vector3 p = transform.InverseTransformPoint(centre), low = center - size / 2, high = center + size / 2;
            return Vector3.Distance(transform.TransformPoint(new Vector3(Mathf.Clamp(p.x, low.x, high.x), Mathf.Clamp(p.y, low.y, high.y), Mathf.Clamp(p.z, low.z, high.z))), centre) <= radius;
        }
    }
    public sealed class SphereCollider : Collider
    {
        public float radius { get; set; } = 0.5f;
        public Vector3 center { get; set; }
        Vector3 WorldCentre => transform.TransformPoint(center);
        float WorldRadius
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
            }
        }
        internal override List<Vector3> Corners() => new List<Vector3> { WorldCentre - Vector3.one * WorldRadius, WorldCentre + Vector3.one * WorldRadius };
        internal override bool Raycast(Vector3 origin, Vector3 direction, out float distance, out Vector3 normal)
        {
            Vector3 m = origin - WorldCentre;
            float b = Vector3.Dot(m, direction), c = Vector3.Dot(m, m) - WorldRadius * WorldRadius;
            distance = -b - Mathf.Sqrt(Mathf.Max(b * b - c, 0));
            normal = Vector3.Normalize(origin + direction * distance - WorldCentre);
            return c > 0 && b < 0 && b * b >= c;
        }
        internal override bool OverlapsSphere(Vector3 centre, float radius) => Vector3.Distance(centre, WorldCentre) <= radius + WorldRadius;
    }

    public enum ForceMode2D
    {
        Force, Impulse
    }
    public sealed class Rigidbody2D : Component
    {
        public Vector2 velocity { get; set; }
        public float angularVelocity { get; set; }
        public float mass { get; set; } = 1;
        public float drag { get; set; }
        public float angularDrag { get; set; } = 0.05f;
        public float gravityScale { get; set; } = 1;
        public bool isKinematic { get; set; }
        public bool simulated { get; set; } = true;
        /// <summary>
        /// Only held here, and the step turns a body about its transform position. Unity rotates a
        /// body about its centre of mass.
        /// </summary>
        public Vector2 centerOfMass { get; set; }
        public bool useFullKinematicContacts { get; set; }
        internal Vector2 force, stepPosition;
        internal Vector3 stepStart;
        internal Quaternion stepRotation;
        internal float stepTurn;
        internal int stepNumber;
        public void AddForce(Vector2 force, ForceMode2D mode)
        {
            if (isKinematic)
                return;
            if (mode == ForceMode2D.Impulse)
                velocity += force * InverseMass;
            else
                this.force += force;
        }
        /// <summary>
        /// Each touching pair that is not a trigger gives one entry from the last step, with only
        /// normalImpulse set. Unity reports the real contact points, each with its point, normal
        /// and impulse, and may give several per pair.
        /// </summary>
        public int GetContacts(ContactPoint2D[] contacts)
        {
            int count = 0;
            foreach (Contact2D c in Physics2D.touching.Values)
                if (!c.trigger && count < contacts.Length && ((object)c.bodyA == this || (object)c.bodyB == this))
                    contacts[count++] = new ContactPoint2D { normalImpulse = c.impulse };
            return count;
        }
        internal float InverseMass => isKinematic ? 0 : 1 / Mathf.Max(mass, 0.0001f);
        // Where a point that was at worldAtStart (fixed to this body) is during the current step.
        internal Vector2 StepPoint(Vector3 worldAtStart) => stepPosition + Physics2D.Rotate(worldAtStart - stepStart, stepTurn);
        internal void Shift(Vector2 delta, float dt)
        {
            stepPosition += delta;
            velocity += delta / dt;
        }
    }

    // Joints hold their settings; in the step a joint moves its bodies (shared by inverse mass) so that its anchor lies on
    // the connected anchor (a plain positional constraint), and reports the correction as a force.
    public class Joint2D : Behaviour
    {
        public Rigidbody2D connectedBody { get; set; }
        public Vector2 reactionForce => enabled ? reaction : Vector2.zero;
        internal Vector2 reaction;
        internal Rigidbody2D body;
        internal virtual void Drive(float dt)
        {
        }
        internal virtual void Solve(float dt)
        {
        }
        internal void Apply(Vector2 error, float dt)
        {
            float a = body.InverseMass, b = connectedBody == null ? 0 : connectedBody.InverseMass;
            if (a + b == 0)
                return;
            body.Shift(error * (a / (a + b)), dt);
            if (connectedBody != null)
                connectedBody.Shift(-error * (b / (a + b)), dt);
            reaction += error / ((a + b) * dt * dt);
        }
    }
    public class AnchoredJoint2D : Joint2D
    {
        public Vector2 anchor { get; set; }
        public Vector2 connectedAnchor { get; set; }
        internal Vector2 Error() => (connectedBody == null ? connectedAnchor : connectedBody.StepPoint(connectedBody.transform.TransformPoint(connectedAnchor))) - body.StepPoint(transform.TransformPoint(anchor));
        internal override void Solve(float dt) => Apply(Error(), dt);
    }
    public sealed class HingeJoint2D : AnchoredJoint2D
    {
        /// <summary>
        /// limits and useLimits are only held in this stub, and the step never clamps the hinge
        /// angle. Unity keeps the angle within the limits when useLimits is set.
        /// </summary>
        public JointAngleLimits2D limits { get; set; }
        public bool useLimits { get; set; }
        public JointMotor2D motor { get; set; }
        public bool useMotor { get; set; }
        /// <summary>
        /// In this stub the motor sets the body's angular velocity directly to the connected body's
        /// angular velocity plus motorSpeed, and maxMotorTorque is ignored. Unity's hinge motor can
        /// apply no more than that torque.
        /// </summary>
        internal override void Drive(float dt)
        {
            if (useMotor && !body.isKinematic)
                body.angularVelocity = (connectedBody == null ? 0 : connectedBody.angularVelocity) + motor.motorSpeed;
        }
    }
    // The slide axis is the body's x axis; the motor drives the connected body along it at motorSpeed, with at most maxMotorTorque as force.
    public sealed class SliderJoint2D : AnchoredJoint2D
    {
        public JointMotor2D motor { get; set; }
        public bool useMotor { get; set; }
        internal override void Drive(float dt)
        {
            float a = body.InverseMass, b = connectedBody == null ? 0 : connectedBody.InverseMass;
            if (!useMotor || a + b == 0)
                return;
            Vector2 axis = transform.rotation * Vector3.right, other = connectedBody == null ? Vector2.zero : connectedBody.velocity;
            float impulse = Mathf.Clamp((motor.motorSpeed - Vector2.Dot(other - body.velocity, axis)) / (a + b), -motor.maxMotorTorque * dt, motor.maxMotorTorque * dt);
            body.velocity -= axis * impulse * a;
            if (connectedBody != null)
                connectedBody.velocity += axis * impulse * b;
        }
        internal override void Solve(float dt)
        {
            Vector2 axis = Physics2D.Rotate(transform.rotation * Vector3.right, body.stepTurn), error = Error();
            Apply(error - axis * Vector2.Dot(error, axis), dt);
        }
    }
    /// <summary>
    /// Drive and Solve stay empty from Joint2D, so this joint never moves its bodies and its
    /// reactionForce stays zero. Its only effect is that the two bodies are put in the jointed set
    /// and so never touch. Unity drives the body to keep the relative offset and angle.
    /// </summary>
    public sealed class RelativeJoint2D : Joint2D
    {
        public float angularOffset { get; set; }
        public float correctionScale { get; set; } = 0.3f;
        public float maxTorque { get; set; } = 10000;
    }
    public class Effector2D : Behaviour
    {
    }
    /// <summary>
    /// forceMagnitude is only held in this stub, and the step applies no effector force. Unity
    /// pushes or pulls the bodies inside the effector's collider.
    /// </summary>
    public sealed class PointEffector2D : Effector2D
    {
        public float forceMagnitude { get; set; }
    }
    public sealed class PhysicsMaterial2D : Object
    {
    }
    public class Collision2D
    {
        public GameObject gameObject { get;
            internal set; }
        public Vector2 relativeVelocity { get;
            internal set; }
        internal float impulse;
        // The touching pair's one contact, with the impulse of the last step.
        public int GetContacts(ContactPoint2D[] contacts)
        {
            if (contacts.Length == 0)
                return 0;
            // Only normalImpulse is set here, and point, normal and the other fields keep their
            // defaults. Unity fills them from the real contact and may report several contacts.
            contacts[0] = new ContactPoint2D { normalImpulse = impulse };
            return 1;
        }
    }
    public class Collision
    {
        public ContactPoint[] contacts { get;
            internal set; }
    }

    // A touching pair of colliders found in the last step.
    internal sealed class Contact2D
    {
        internal Collider2D a, b;
        internal Rigidbody2D bodyA, bodyB;
        internal GameObject objectA, objectB;
        internal bool trigger;
        internal float impulse;
        internal Vector2 velocityA, velocityB;
    }
    internal sealed class PairComparer<T> : IEqualityComparer<(T, T)> where T : class
    {
        public bool Equals((T, T) x, (T, T) y) => (ReferenceEquals(x.Item1, y.Item1) && ReferenceEquals(x.Item2, y.Item2)) || (ReferenceEquals(x.Item1, y.Item2) && ReferenceEquals(x.Item2, y.Item1));
        public int GetHashCode((T, T) p) => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(p.Item1) ^ System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(p.Item2);
    }

    public class Physics2D
    {
        const int DefaultRaycastLayers = -5;
        static readonly Vector2 gravity = new Vector2(0, -9.81f);
        static int stepCount;
        internal static Dictionary<(Collider2D, Collider2D), Contact2D> touching = new Dictionary<(Collider2D, Collider2D), Contact2D>(new PairComparer<Collider2D>());

        // Host hook: the frame loop calls this once per fixed step, after FixedUpdate.
        internal static void Step(float dt)
        {
            stepCount++;
            var bodies = new List<Rigidbody2D>();
            foreach (Rigidbody2D rb in Object.FindObjectsOfType<Rigidbody2D>())
            {
                if (!rb.simulated)
                    continue;
                if (!rb.isKinematic)
                {
                    rb.velocity = (rb.velocity + (gravity * rb.gravityScale + rb.force * rb.InverseMass) * dt) / (1 + rb.drag * dt);
                    rb.angularVelocity /= 1 + rb.angularDrag * dt;
                }
                rb.force = Vector2.zero;
                rb.stepNumber = stepCount;
                bodies.Add(rb);
            }
            var joints = new List<Joint2D>();
            var jointed = new HashSet<(Rigidbody2D, Rigidbody2D)>(new PairComparer<Rigidbody2D>());
            foreach (Joint2D j in Object.FindObjectsOfType<Joint2D>())
            {
                j.reaction = Vector2.zero;
                j.body = j.GetComponent<Rigidbody2D>();
                if (!j.enabled || j.body == null || j.body.stepNumber != stepCount || ((object)j.connectedBody != null && j.connectedBody.stepNumber != stepCount))
                    continue;
                joints.Add(j);
                jointed.Add((j.body, j.connectedBody));
                j.Drive(dt);
            }
            foreach (Rigidbody2D rb in bodies)
            {
                rb.stepStart = rb.transform.position;
                rb.stepRotation = rb.transform.rotation;
                rb.stepPosition = (Vector2)rb.stepStart + rb.velocity * dt;
                rb.stepTurn = rb.angularVelocity * dt;
            }
            for (int i = 0; i < 4; i++)
                foreach (Joint2D j in joints)
                    j.Solve(dt);
            // Parents first, so each body ends at its own place even when it is the child of another body.
            bodies.Sort((x, y) => Depth(x.transform).CompareTo(Depth(y.transform)));
            foreach (Rigidbody2D rb in bodies)
                if (rb.stepTurn != 0 || rb.stepPosition.x != rb.stepStart.x || rb.stepPosition.y != rb.stepStart.y || !rb.transform.position.Equals(rb.stepStart))
                {
                    rb.transform.position = new Vector3(rb.stepPosition.x, rb.stepPosition.y, rb.stepStart.z);
                    rb.transform.rotation = Quaternion.Euler(0, 0, rb.stepTurn) * rb.stepRotation;
                }
            // Contacts are only found and reported after the bodies have moved. The step never
            // pushes overlapping solid bodies apart or changes their velocities, and the impulse
            // it computes is never applied. Unity resolves solid contacts.
            FindContacts(jointed);
        }
        static int Depth(Transform t)
        {
            int depth = 0;
            for (Transform p = t.parent; p != null; p = p.parent)
                depth++;
            return depth;
        }
        internal static Vector2 Rotate(Vector2 v, float degrees)
        {
            float r = degrees * Mathf.Deg2Rad, c = Mathf.Cos(r), s = Mathf.Sin(r);
            return new Vector2(v.x * c - v.y * s, v.x * s + v.y * c);
        }

        // Pairs touch when their shapes overlap and at least one has a body; a solid pair also needs a dynamic body or a
        // kinematic one with full kinematic contacts. Colliders of one body, or of two jointed bodies, never touch.
        static void FindContacts(HashSet<(Rigidbody2D, Rigidbody2D)> jointed)
        {
            var list = Colliders();
            var previous = touching;
            var current = new Dictionary<(Collider2D, Collider2D), Contact2D>(new PairComparer<Collider2D>());
            for (int i = 0; i < list.Count; i++)
                for (int j = i + 1; j < list.Count; j++)
                {
                    var (a, sa, ra) = list[i];
                    var (b, sb, rb) = list[j];
                    if ((ra == null && rb == null) || (object)ra == rb)
                        continue;
                    bool trigger = a.isTrigger || b.isTrigger;
                    if (!trigger && !(ra != null && (!ra.isKinematic || ra.useFullKinematicContacts)) && !(rb != null && (!rb.isKinematic || rb.useFullKinematicContacts)))
                        continue;
                    if ((ra != null && rb != null && jointed.Contains((ra, rb))) || !sa.Overlaps(sb))
                        continue;
                    var c = new Contact2D
                    {
                        a = a,
                        b = b,
                        bodyA = ra,
                        bodyB = rb,
                        objectA = ra != null ? ra.gameObject : a.gameObject,
                        objectB = rb != null ? rb.gameObject : b.gameObject,
                        trigger = trigger,
                        velocityA = ra != null ? ra.velocity : Vector2.zero,
                        velocityB = rb != null ? rb.velocity : Vector2.zero
                    };
                    float wa = ra != null ? ra.InverseMass : 0, wb = rb != null ? rb.InverseMass : 0;
                    if (!trigger && wa + wb > 0)
                        c.impulse = Mathf.Max(0, Vector2.Dot(c.velocityA - c.velocityB, Normal(sa, sb))) / (wa + wb);
                    current[(a, b)] = c;
                }
            touching = current;
            foreach (var pair in current)
                Send(pair.Value, previous.ContainsKey(pair.Key) ? "Stay" : "Enter");
            foreach (var pair in previous)
                if (!current.ContainsKey(pair.Key))
                    Send(pair.Value, "Exit");
        }
        // Approximate contact normal from a to b: from the smaller shape's centre to the nearest point of the larger one's outline.
        static Vector2 Normal(Shape2D a, Shape2D b)
        {
            bool aSmaller = (a.max - a.min).sqrMagnitude < (b.max - b.min).sqrMagnitude;
            Shape2D small = aSmaller ? a : b, large = aSmaller ? b : a;
            Vector2 from = small.Centre(), to = large.Closest(from);
            bool inside = (large.closed && large.Contains(from)) || Vector2.Distance(from, to) < large.radius && large.radius > 0;
            Vector2 n = (inside ? from - to : to - from).normalized;
            return aSmaller ? n : -n;
        }
        static void Send(Contact2D c, string phase)
        {
            if (c.trigger)
            {
                Deliver(c.a, c.bodyA, "OnTrigger" + phase + "2D", c.b);
                Deliver(c.b, c.bodyB, "OnTrigger" + phase + "2D", c.a);
                return;
            }
            Deliver(c.a, c.bodyA, "OnCollision" + phase + "2D", new Collision2D { gameObject = c.objectB, relativeVelocity = c.velocityB - c.velocityA, impulse = c.impulse });
            Deliver(c.b, c.bodyB, "OnCollision" + phase + "2D", new Collision2D { gameObject = c.objectA, relativeVelocity = c.velocityA - c.velocityB, impulse = c.impulse });
        }
        // Messages go to the collider's object and to its body's object when that is another one.
        static void Deliver(Collider2D to, Rigidbody2D body, string message, object argument)
        {
            if (!to)
                return;
            Messages.Send(to.gameObject, message, argument);
            if (body && body.gameObject != to.gameObject)
                Messages.Send(body.gameObject, message, argument);
        }
        static List<(Collider2D, Shape2D, Rigidbody2D)> Colliders()
        {
            var list = new List<(Collider2D, Shape2D, Rigidbody2D)>();
            foreach (Collider2D c in Object.FindObjectsOfType<Collider2D>())
            {
                if (!c.enabled)
                    continue;
                Rigidbody2D rb = c.GetComponentInParent<Rigidbody2D>();
                Shape2D shape;
                if ((rb == null || rb.simulated) && (shape = c.WorldShape()) != null)
                    list.Add((c, shape, rb));
            }
            return list;
        }

        static List<Collider2D> Overlapping(Shape2D query, int layerMask)
        {
            var found = new List<Collider2D>();
            foreach (var (c, shape, _) in Colliders())
                if ((layerMask & 1 << c.gameObject.layer) != 0 && query.Overlaps(shape))
                    found.Add(c);
            return found;
        }
        // Sweeps a circle (radius 0: a point) from origin; a zero direction or distance gives the shapes at the origin.
        // Each hit's distance is where the sweep first meets the shape, found by halving.
        static RaycastHit2D[] Cast(Vector2 origin, float radius, Vector2 direction, float distance, int layerMask)
        {
            // This stub cuts an infinite distance to 100000 units, so shapes farther along the ray
            // are missed. Unity's infinite casts have no such limit.
            Vector2 end = origin + direction.normalized * Mathf.Min(distance, 100000f);
            float length = Vector2.Distance(origin, end);
            var hits = new List<RaycastHit2D>();
            foreach (var (c, shape, _) in Colliders())
            {
                if ((layerMask & 1 << c.gameObject.layer) == 0 || !Sweep(origin, end, 1, radius).Overlaps(shape))
                    continue;
                float low = 0, high = 1;
                if (Sweep(origin, end, 0, radius).Overlaps(shape))
                    high = 0;
                else
                    for (int i = 0; i < 30; i++)
                    {
                        float middle = (low + high) / 2;
                        if (Sweep(origin, end, middle, radius).Overlaps(shape))
                            high = middle;
                        else
                            low = middle;
                    }
                Vector2 point = origin + (end - origin) * high;
                hits.Add(new RaycastHit2D { collider = c, distance = high * length, point = point, normal = shape.Normal(point, end - origin) });
            }
            hits.Sort((x, y) => x.distance.CompareTo(y.distance));
            return hits.ToArray();
        }
        static Shape2D Sweep(Vector2 origin, Vector2 end, float fraction, float radius) => new Shape2D(new[] { origin, origin + (end - origin) * fraction }, false, radius);
        static Collider2D First(List<Collider2D> found) => found.Count > 0 ? found[0] : null;

        public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask) => First(Overlapping(new Shape2D(new[] { point }, false, radius), layerMask));
        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius) => OverlapCircleAll(point, radius, DefaultRaycastLayers);
        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask) => Overlapping(new Shape2D(new[] { point }, false, radius), layerMask).ToArray();
        public static Collider2D OverlapBox(Vector2 point, Vector2 size, float angle, int layerMask)
        {
            Vector2 x = Rotate(new Vector2(size.x / 2, 0), angle), y = Rotate(new Vector2(0, size.y / 2), angle);
            return First(Overlapping(new Shape2D(new[] { point - x - y, point + x - y, point + x + y, point - x + y }, true, 0), layerMask));
        }
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction) => Cast(origin, 0, direction, Mathf.Infinity, DefaultRaycastLayers);
        public static RaycastHit2D[] CircleCastAll(Vector2 origin, float radius, Vector2 direction) => Cast(origin, radius, direction, Mathf.Infinity, DefaultRaycastLayers);
        public static RaycastHit2D[] LinecastAll(Vector2 start, Vector2 end, int layerMask) => Cast(start, 0, end - start, Vector2.Distance(start, end), layerMask);
        public static RaycastHit2D Linecast(Vector2 start, Vector2 end, int layerMask)
        {
            RaycastHit2D[] hits = LinecastAll(start, end, layerMask);
            return hits.Length > 0 ? hits[0] : default;
        }
    }

    public class Physics
    {
        const int DefaultRaycastLayers = -5;
        static IEnumerable<Collider> Colliders(int layerMask)
        {
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
                if (c.enabled && (layerMask & 1 << c.gameObject.layer) != 0)
                    yield return c;
        }
        // All hits of the ray within maxDistance, nearest first.
        static List<RaycastHit> Hits(Vector3 origin, Vector3 direction, float maxDistance, int layerMask)
        {
            var hits = new List<RaycastHit>();
            direction = Vector3.Normalize(direction);
            foreach (Collider c in Colliders(layerMask))
                if (c.Raycast(origin, direction, out float distance, out Vector3 normal) && distance <= maxDistance)
                    hits.Add(new RaycastHit { collider = c, distance = distance, point = origin + direction * distance, normal = normal });
            hits.Sort((x, y) => x.distance.CompareTo(y.distance));
            return hits;
        }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            var hits = Hits(ray.origin, ray.direction, maxDistance, layerMask);
            hitInfo = hits.Count > 0 ? hits[0] : default;
            return hits.Count > 0;
        }
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance, int layerMask) => Hits(ray.origin, ray.direction, maxDistance, layerMask).ToArray();
        public static int RaycastNonAlloc(Ray ray, RaycastHit[] results, float maxDistance, int layerMask)
        {
            var hits = Hits(ray.origin, ray.direction, maxDistance, layerMask);
            int count = Math.Min(hits.Count, results.Length);
            hits.CopyTo(0, results, 0, count);
            return count;
        }
        public static bool CheckSphere(Vector3 position, float radius)
        {
            foreach (Collider c in Colliders(DefaultRaycastLayers))
                if (c.OverlapsSphere(position, radius))
                    return true;
            return false;
        }
        // The sweep follows the sphere's centre line (the radius is not added to the shapes); the caller does not read the result.
        public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction) => Hits(origin, direction, Mathf.Infinity, DefaultRaycastLayers).ToArray();
    }

}

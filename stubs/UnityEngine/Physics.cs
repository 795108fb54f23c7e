// Stand-in for the Unity engine's physics (UnityEngine), plain: colliders in world space from their transforms,
// rigidbodies moved by their velocity each fixed step (bodies on wheel colliders driven by their torques, riders carried by the kinematic body they touch), and trigger and collision messages for pairs that begin,
// go on or stop overlapping. No solver: bodies pass through each other.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

    public enum RigidbodyInterpolation { None, Interpolate, Extrapolate }

    public class Rigidbody : Component
    {
        public RigidbodyInterpolation interpolation { get; set; }
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public float mass { get; set; } = 1f;
        public float drag { get; set; }
        public float angularDrag { get; set; } = 0.05f;
        public bool useGravity { get; set; } = true;
        public bool isKinematic { get; set; }
        public Vector3 centerOfMass { get; set; }
        public Vector3 position { get { return transform.position; } set { transform.position = value; } }
        public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }
        /// <summary>
        /// Sets the transform at once, whereas Unity applies a MovePosition during the next physics
        /// step.
        /// </summary>
        public void MovePosition(Vector3 p) { transform.position = p; }
        public void MoveRotation(Quaternion r) { transform.rotation = r; }
        public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }
        public void AddForce(Vector3 force, ForceMode mode)
        {
            if (isKinematic) return;
            // Velocity changes at the call itself in this stub, whereas Unity applies added forces
            // during the next simulation step, so velocity read straight after the call still
            // shows the old value there.
            switch (mode)
            {
                case ForceMode.Force: velocity += force / mass * Time.fixedDeltaTime; break;
                case ForceMode.Acceleration: velocity += force * Time.fixedDeltaTime; break;
                case ForceMode.Impulse: velocity += force / mass; break;
                default: velocity += force; break;
            }
        }
        public void Sleep() { velocity = Vector3.zero; angularVelocity = Vector3.zero; }
        /// <summary>
        /// Does nothing in this stub, unlike Unity, where it wakes a sleeping body.
        /// </summary>
        public void WakeUp() { }
    }

    public abstract class Collider : Component
    {
        bool m_Enabled = true;
        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        public bool isTrigger { get; set; }
        public Rigidbody attachedRigidbody { get { return gameObject.GetComponentInParent<Rigidbody>(); } }
        public abstract Bounds bounds { get; }
        internal bool Live { get { return m_Enabled && !m_Destroyed && gameObject.activeInHierarchy; } }
        /// <summary>
        /// Overlap here compares axis-aligned world boxes, so a rotated box meets others sooner
        /// than in Unity, which tests the real shapes.
        /// </summary>
        internal virtual bool Overlaps(Collider other) { return bounds.Intersects(other.bounds); }
        // Where the ray enters the collider's box (slab test); a ray starting inside hits at 0.
        internal virtual bool IntersectRay(Ray ray, out float distance, float inflate = 0f)
        {
            Bounds b = bounds;
            b.Expand(inflate * 2f);
            float near = 0f, far = float.MaxValue;
            distance = 0f;
            for (int i = 0; i < 3; i++)
            {
                float o = ray.origin[i], d = ray.direction[i], min = b.min[i], max = b.max[i];
                if (Mathf.Abs(d) < 1E-8f) { if (o < min || o > max) return false; continue; }
                float t1 = (min - o) / d, t2 = (max - o) / d;
                near = Mathf.Max(near, Mathf.Min(t1, t2)); far = Mathf.Min(far, Mathf.Max(t1, t2));
                if (near > far) return false;
            }
            distance = near;
            return true;
        }
        public Vector3 ClosestPoint(Vector3 p) { return bounds.ClosestPoint(p); }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        // The world box's corners, enclosed by an axis-aligned box.
        public override Bounds bounds { get { return new Bounds(center, size).Mapped(transform.TransformPoint); } }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        internal float WorldRadius
        {
            get { Vector3 s = transform.lossyScale; return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z))); }
        }
        public override Bounds bounds { get { float r = WorldRadius * 2f; return new Bounds(transform.TransformPoint(center), new Vector3(r, r, r)); } }
        internal override bool IntersectRay(Ray ray, out float distance, float inflate = 0f)
        {
            Vector3 oc = ray.origin - transform.TransformPoint(center);
            float r = WorldRadius + inflate, b = Vector3.Dot(oc, ray.direction), c = oc.sqrMagnitude - r * r, disc = b * b - c;
            distance = disc < 0f ? 0f : Mathf.Max(0f, -b - Mathf.Sqrt(disc));
            return disc >= 0f && -b + Mathf.Sqrt(disc) >= 0f;
        }
        internal override bool Overlaps(Collider other)
        {
            Vector3 c = transform.TransformPoint(center);
            if (other is SphereCollider s) return (s.transform.TransformPoint(s.center) - c).sqrMagnitude <= Mathf.Pow(WorldRadius + s.WorldRadius, 2f);
            return other.bounds.SqrDistance(c) <= WorldRadius * WorldRadius;
        }
    }

    public struct ContactPoint
    {
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
        public Collider thisCollider { get; internal set; }
        public Collider otherCollider { get; internal set; }
    }

    public class Collision
    {
        public Collider collider { get; internal set; }
        public Rigidbody rigidbody { get { return collider.attachedRigidbody; } }
        public GameObject gameObject { get { return collider.gameObject; } }
        public Transform transform { get { return collider.transform; } }
        public Vector3 relativeVelocity { get; internal set; }
        public ContactPoint[] contacts { get; internal set; }
    }

    public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
        public float distance { get; internal set; }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
        public Rigidbody rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);

        public static bool Raycast(Ray ray, out RaycastHit hitInfo) { return Raycast(ray, out hitInfo, Mathf.Infinity, DefaultRaycastLayers); }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) { return Raycast(ray, out hitInfo, maxDistance, DefaultRaycastLayers); }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask, QueryTriggerInteraction query = QueryTriggerInteraction.UseGlobal)
        {
            RaycastHit[] hits = RaycastAll(ray, maxDistance, layerMask, query);
            hitInfo = hits.Length > 0 ? hits[0] : default(RaycastHit);
            return hits.Length > 0;
        }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            return Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask);
        }
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            return Raycast(new Ray(origin, direction), out RaycastHit hit, maxDistance, layerMask);
        }

        /// <summary>Every collider the ray crosses within maxDistance, nearest first.</summary>
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            return RaycastAll(new Ray(origin, direction), maxDistance, layerMask);
        }
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction query = QueryTriggerInteraction.UseGlobal)
        {
            var hits = new List<RaycastHit>();
            foreach (Collider c in LiveColliders())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0 || c.isTrigger && query == QueryTriggerInteraction.Ignore) continue;
                // As in Unity, a collider the ray starts inside is not hit.
                if (c.IntersectRay(ray, out float distance) && distance > 0f && distance <= maxDistance)
                {
                    Vector3 point = ray.GetPoint(distance);
                    // The normal points from the collider box's centre to the hit point, unlike
                    // Unity, which gives the surface normal there.
                    hits.Add(new RaycastHit { collider = c, point = point, distance = distance, normal = (point - c.bounds.center).normalized });
                }
            }
            return hits.OrderBy(h => h.distance).ToArray();
        }

        static readonly HashSet<(Collider, Collider)> s_Touching = new HashSet<(Collider, Collider)>();
        static readonly Dictionary<Rigidbody, Vector3> s_Kinematic = new Dictionary<Rigidbody, Vector3>();

        // Wheel colliders are the wheels' own business: they take no part in contacts and queries.
        internal static List<Collider> LiveColliders() { return StandIn.FindAll(typeof(Collider)).Cast<Collider>().Where(c => c.Live && !(c is WheelCollider)).ToList(); }

        /// <summary>The colliders whose boxes meet the box (its corners turned by orientation, then boxed along the axes).</summary>
        public static int OverlapBoxNonAlloc(Vector3 center, Vector3 halfExtents, Collider[] results, Quaternion orientation, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction query = QueryTriggerInteraction.UseGlobal)
        {
            Bounds box = new Bounds(Vector3.zero, halfExtents * 2f).Mapped(p => center + orientation * p);
            int n = 0;
            foreach (Collider c in LiveColliders())
            {
                if (n == results.Length || (layerMask & (1 << c.gameObject.layer)) == 0 || c.isTrigger && query == QueryTriggerInteraction.Ignore) continue;
                if (c.bounds.Intersects(box)) results[n++] = c;
            }
            return n;
        }

        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction query = QueryTriggerInteraction.UseGlobal)
        {
            RaycastHit[] hits = SphereCastAll(new Ray(origin, direction), radius, maxDistance, layerMask, query);
            hitInfo = hits.Length > 0 ? hits[0] : default(RaycastHit);
            return hits.Length > 0;
        }
        public static int SphereCastNonAlloc(Vector3 origin, float radius, Vector3 direction, RaycastHit[] results, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction query = QueryTriggerInteraction.UseGlobal)
        {
            RaycastHit[] hits = SphereCastAll(new Ray(origin, direction), radius, maxDistance, layerMask, query);
            int n = Mathf.Min(hits.Length, results.Length);
            System.Array.Copy(hits, results, n);
            return n;
        }
        /// <summary>The colliders a sphere swept along the ray meets, nearest first; those it overlaps at the start are left out, as in Unity.</summary>
        public static RaycastHit[] SphereCastAll(Ray ray, float radius, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction query = QueryTriggerInteraction.UseGlobal)
        {
            var hits = new List<RaycastHit>();
            foreach (Collider c in LiveColliders())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0 || c.isTrigger && query == QueryTriggerInteraction.Ignore) continue;
                if (c.IntersectRay(ray, out float distance, radius) && distance > 0f && distance <= maxDistance)
                {
                    Vector3 point = c.ClosestPoint(ray.GetPoint(distance));
                    hits.Add(new RaycastHit { collider = c, point = point, distance = distance, normal = (ray.GetPoint(distance) - point).normalized });
                }
            }
            return hits.OrderBy(h => h.distance).ToArray();
        }

        // One fixed step: move the bodies, then send the contact messages.
        internal static void Simulate(float dt)
        {
            List<Rigidbody> bodies = StandIn.FindAll(typeof(Rigidbody)).Cast<Rigidbody>().ToList();
            CarryRiders(bodies);
            foreach (Rigidbody rb in bodies)
            {
                if (rb.isKinematic) continue;
                DriveOnWheels(rb, dt);
                // No gravity is added in this stub, and angularDrag, interpolation and
                // centerOfMass go unused, whereas Unity accelerates bodies with useGravity by
                // Physics.gravity.
                if (rb.drag > 0f) rb.velocity *= Mathf.Clamp01(1f - rb.drag * dt);
                rb.transform.position += rb.velocity * dt;
                if (rb.angularVelocity.sqrMagnitude > 0f)
                    rb.transform.rotation = Quaternion.AngleAxis(rb.angularVelocity.magnitude * dt * Mathf.Rad2Deg, rb.angularVelocity) * rb.transform.rotation;
            }
            List<Collider> all = LiveColliders();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < all.Count; i++)
                for (int j = i + 1; j < all.Count; j++)
                {
                    Collider a = all[i], b = all[j];
                    Rigidbody ra = a.attachedRigidbody, rbB = b.attachedRigidbody;
                    // A pair is kept when either side has a rigidbody, so a kinematic body against
                    // a static collider gets OnCollision messages here, which Unity sends only
                    // when a non-kinematic body is involved.
                    if (ra == null && rbB == null || ra != null && ra == rbB) continue;
                    if (a.Overlaps(b)) now.Add((a, b));
                }
            foreach (var p in now) Send(p.Item1, p.Item2, s_Touching.Contains(p) ? "Stay" : "Enter");
            foreach (var p in s_Touching.Where(p => !now.Contains(p)).ToList())
                if (p.Item1 && p.Item2) Send(p.Item1, p.Item2, "Exit");
            s_Touching.Clear();
            s_Touching.UnionWith(now);
        }

        // A body under gravity that touches a kinematic body's solid colliders, where the body stood before its move
        // or where it stands now, moves with it, as standing on a lift platform would carry it.
        static void CarryRiders(List<Rigidbody> bodies)
        {
            foreach (Rigidbody k in bodies.Where(b => b.isKinematic))
            {
                if (s_Kinematic.TryGetValue(k, out Vector3 last) && last != k.position)
                {
                    Vector3 moved = k.position - last;
                    List<Collider> platform = k.GetComponentsInChildren<Collider>().Where(c => c.Live && !c.isTrigger && c.attachedRigidbody == k).ToList();
                    List<Rigidbody> riders = bodies.Where(b => !b.isKinematic && b.useGravity).ToList();
                    Func<Rigidbody, bool> touches = rider => rider.GetComponentsInChildren<Collider>().Any(c => c.Live && !c.isTrigger && platform.Any(p => p.Overlaps(c)));
                    k.position = last;
                    List<Rigidbody> before = riders.Where(touches).ToList();
                    k.position = last + moved;
                    foreach (Rigidbody rider in riders.Where(r => before.Contains(r) || touches(r)).ToList())
                        rider.transform.position += moved;
                }
                s_Kinematic[k] = k.position;
            }
        }

        // A body on wheel colliders: their motor torques push it along its heading, their brake torques stop
        // it, and the front wheels' steer angle turns it by the bicycle model. No suspension or grip.
        static void DriveOnWheels(Rigidbody rb, float dt)
        {
            List<WheelCollider> wheels = rb.gameObject.GetComponentsInChildren<WheelCollider>().Where(w => w.enabled && w.attachedRigidbody == rb).ToList();
            if (wheels.Count == 0) return;
            Transform t = rb.transform;
            float mass = Mathf.Max(rb.mass, 1E-3f), speed = Vector3.Dot(rb.velocity, t.forward);
            speed += wheels.Sum(w => w.motorTorque / Mathf.Max(w.radius, 0.05f)) / mass * dt;
            speed = Mathf.MoveTowards(speed, 0f, wheels.Sum(w => w.brakeTorque / Mathf.Max(w.radius, 0.05f)) / mass * dt);
            float frontZ = wheels.Max(w => t.InverseTransformPoint(w.transform.position).z), rearZ = wheels.Min(w => t.InverseTransformPoint(w.transform.position).z);
            List<WheelCollider> front = wheels.Where(w => t.InverseTransformPoint(w.transform.position).z > (frontZ + rearZ) / 2f).ToList();
            float steer = front.Count > 0 ? front.Average(w => w.steerAngle) : 0f, wheelBase = frontZ - rearZ;
            if (wheelBase > 0.1f && Mathf.Abs(steer) > 1E-3f)
                t.Rotate(0f, speed / wheelBase * Mathf.Tan(steer * Mathf.Deg2Rad) * Mathf.Rad2Deg * dt, 0f, Space.World);
            rb.velocity = t.forward * speed + Vector3.up * rb.velocity.y;
        }

        static void Send(Collider a, Collider b, string phase)
        {
            bool trigger = a.isTrigger || b.isTrigger;
            foreach (var (self, other) in new[] { (a, b), (b, a) })
            {
                if (!self || !other) continue;
                object arg = trigger ? (object)other : MakeCollision(self, other);
                var targets = new List<GameObject> { self.gameObject };
                Rigidbody body = self.attachedRigidbody;
                if (body != null && body.gameObject != self.gameObject) targets.Add(body.gameObject);
                foreach (GameObject g in targets)
                    foreach (Component c in g.m_Components.ToList())
                        if (c is MonoBehaviour mb && mb.m_Awoken && !mb.m_Destroyed && (phase != "Stay" || mb.m_LiveEnabled))
                            Messages.Call(c, (trigger ? "OnTrigger" : "OnCollision") + phase, arg);
            }
        }

        static Collision MakeCollision(Collider self, Collider other)
        {
            Rigidbody rs = self.attachedRigidbody, ro = other.attachedRigidbody;
            Vector3 rel = (rs != null ? rs.velocity : Vector3.zero) - (ro != null ? ro.velocity : Vector3.zero);
            Vector3 point = other.ClosestPoint(self.bounds.center);
            Vector3 normal = (self.bounds.center - point).normalized;
            return new Collision
            {
                collider = other, relativeVelocity = rel,
                contacts = new[] { new ContactPoint { point = point, normal = normal, thisCollider = self, otherCollider = other } }
            };
        }

        internal static void Reset() { s_Touching.Clear(); s_Kinematic.Clear(); }
    }
}
